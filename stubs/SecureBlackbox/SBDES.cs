// Replacement for the lost functions of the crypto library's SBDES unit; the block work is handed
// on to BouncyCastle's DES engine. An expanded key holds the raw key and its direction.
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto.Engines;
using E = SBBlockEngines.__Global;

namespace SBDES
{
	[ComVisible(true)]
	public class __Global
	{
		public static void ExpandKeyForEncryption(byte[] Key, ref uint[] ExpandedKey)
		{
			ExpandedKey = E.PackKey(SBUtils.__Global.CloneArray(Key, 0, 8), false);
		}

		public static void ExpandKeyForDecryption(byte[] Key, ref uint[] ExpandedKey)
		{
			ExpandedKey = E.PackKey(SBUtils.__Global.CloneArray(Key, 0, 8), true);
		}

		public static void Encrypt(ref uint B0, ref uint B1, uint[] Key)
		{
			E.Packed8(Key, false, ref B0, ref B1, () => new DesEngine());
		}

		/// <summary>
		/// Triple DES: Key1, Key2, Key3, each in the direction it was expanded for (the caller expands
		/// the middle key the other way, and for decryption passes the keys in reverse order).
		/// </summary>
		public static void EncryptEDE(ref uint B0, ref uint B1, uint[] Key1, uint[] Key2, uint[] Key3)
		{
			E.Packed8(Key1, false, ref B0, ref B1, () => new DesEngine());
			E.Packed8(Key2, false, ref B0, ref B1, () => new DesEngine());
			E.Packed8(Key3, false, ref B0, ref B1, () => new DesEngine());
		}
	}
}
