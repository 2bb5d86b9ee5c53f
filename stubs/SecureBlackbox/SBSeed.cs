// Replacement for the lost functions of the crypto library's SBSeed unit; the block work is handed
// on to BouncyCastle's SEED engine.
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto.Engines;
using E = SBBlockEngines.__Global;

namespace SBSeed
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>Encrypts (Mode 0) or decrypts (Mode 1) one block with the raw 16-byte Key.</summary>
		public static void SeedCoding(ref uint B0, ref uint B1, ref uint B2, ref uint B3, byte[] Key, int Mode)
		{
			E.Process16(E.GetEngine(Key, Key, Mode != 0, () => new SeedEngine()), ref B0, ref B1, ref B2, ref B3);
		}
	}
}
