// Replacement for the lost functions of the crypto library's SBAES unit; the block work is handed
// on to BouncyCastle's AES engine. An expanded key holds the raw key and its direction.
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto.Engines;
using E = SBBlockEngines.__Global;

namespace SBAES
{
	[ComVisible(true)]
	public class __Global
	{
		public static void ExpandKeyForEncryption128(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandedKey = E.PackKey(SBUtils.__Global.CloneArray(Key, 0, 16), false);
		}

		public static void ExpandKeyForEncryption192(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandedKey = E.PackKey(SBUtils.__Global.CloneArray(Key, 0, 24), false);
		}

		public static void ExpandKeyForEncryption256(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandedKey = E.PackKey(SBUtils.__Global.CloneArray(Key, 0, 32), false);
		}

		static void ForDecryption(ref uint[] ExpandedKey)
		{
			bool Decrypt;
			ExpandedKey = E.PackKey(E.UnpackKey(ExpandedKey, out Decrypt), true);
		}

		public static void ExpandKeyForDecryption128(ref uint[] ExpandedKey) { ForDecryption(ref ExpandedKey); }

		public static void ExpandKeyForDecryption192(ref uint[] ExpandedKey) { ForDecryption(ref ExpandedKey); }

		public static void ExpandKeyForDecryption256(ref uint[] ExpandedKey) { ForDecryption(ref ExpandedKey); }

		static void Run(uint[] Key, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			E.Packed16(Key, ref B0, ref B1, ref B2, ref B3, () => new AesEngine());
		}

		public static void Encrypt128(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Run(Key, ref B0, ref B1, ref B2, ref B3); }

		public static void Encrypt192(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Run(Key, ref B0, ref B1, ref B2, ref B3); }

		public static void Encrypt256(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Run(Key, ref B0, ref B1, ref B2, ref B3); }

		public static void Decrypt128(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Run(Key, ref B0, ref B1, ref B2, ref B3); }

		public static void Decrypt192(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Run(Key, ref B0, ref B1, ref B2, ref B3); }

		public static void Decrypt256(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Run(Key, ref B0, ref B1, ref B2, ref B3); }

		/// <summary>Encrypts the 16-byte block InBuf into a new OutBuf.</summary>
		public static void Encrypt128(byte[] InBuf, uint[] Key, out byte[] OutBuf)
		{
			uint B0 = E.GetWord(InBuf, 0), B1 = E.GetWord(InBuf, 4), B2 = E.GetWord(InBuf, 8), B3 = E.GetWord(InBuf, 12);
			Run(Key, ref B0, ref B1, ref B2, ref B3);
			OutBuf = new byte[16];
			E.PutWord(B0, OutBuf, 0);
			E.PutWord(B1, OutBuf, 4);
			E.PutWord(B2, OutBuf, 8);
			E.PutWord(B3, OutBuf, 12);
		}
	}
}
