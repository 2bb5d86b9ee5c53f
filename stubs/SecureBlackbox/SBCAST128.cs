// Replacement for the lost functions of the crypto library's SBCAST128 unit; the block work is
// handed on to BouncyCastle's CAST5 engine. An expanded key holds the raw key.
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto.Engines;
using E = SBBlockEngines.__Global;

namespace SBCAST128
{
	[ComVisible(true)]
	public class __Global
	{
		public static void ExpandKey(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandedKey = E.PackKey(SBUtils.__Global.CloneArray(Key), false);
		}

		public static void Encrypt16(ref uint B0, ref uint B1, ref uint[] Key)
		{
			E.Packed8(Key, false, ref B0, ref B1, () => new Cast5Engine());
		}

		public static void Decrypt16(ref uint B0, ref uint B1, ref uint[] Key)
		{
			E.Packed8(Key, true, ref B0, ref B1, () => new Cast5Engine());
		}
	}
}
