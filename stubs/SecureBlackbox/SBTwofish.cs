// Replacement for the lost functions of the crypto library's SBTwofish unit; the block work is
// handed on to BouncyCastle's Twofish engine. The expanded-key record carries the packed raw key
// in ExpandedKey and its length in KeyLen.
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto.Engines;
using E = SBBlockEngines.__Global;

namespace SBTwofish
{
	[ComVisible(true)]
	public class __Global
	{
		public static void ExpandKey(byte[] Key, ref TTwofishExpandedKey ExpandedKey)
		{
			ExpandedKey.ExpandedKey = E.PackKey(SBUtils.__Global.CloneArray(Key), false);
			ExpandedKey.KeyLen = (Key != null) ? Key.Length : 0;
		}

		static void Run(TTwofishExpandedKey Key, bool Decrypt, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			bool Dummy;
			byte[] Raw = E.UnpackKey(Key.ExpandedKey, out Dummy);
			E.Process16(E.GetEngine(Key.ExpandedKey, Raw, Decrypt, () => new TwofishEngine()), ref B0, ref B1, ref B2, ref B3);
		}

		public static void EncryptBlock(TTwofishExpandedKey Key, ref uint B0, ref uint B1, ref uint B2, ref uint B3) { Run(Key, false, ref B0, ref B1, ref B2, ref B3); }

		public static void DecryptBlock(TTwofishExpandedKey Key, ref uint B0, ref uint B1, ref uint B2, ref uint B3) { Run(Key, true, ref B0, ref B1, ref B2, ref B3); }
	}
}
