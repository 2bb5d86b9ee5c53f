// Replacement for the lost functions of the crypto library's SBCamellia unit; the block work is
// handed on to BouncyCastle's Camellia engine. The expanded-key record carries the packed raw key
// and its direction in K[0].
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto.Engines;
using E = SBBlockEngines.__Global;

namespace SBCamellia
{
	[ComVisible(true)]
	public class __Global
	{
		public static void ExpandKeyForEncryption(byte[] Key, out TSBCamelliaExpandedKey ExpandedKey)
		{
			ExpandedKey = new TSBCamelliaExpandedKey();
			ExpandedKey.K = new uint[][] { E.PackKey(SBUtils.__Global.CloneArray(Key), false) };
		}

		public static void ExpandKeyForDecryption(byte[] Key, out TSBCamelliaExpandedKey ExpandedKey)
		{
			ExpandedKey = new TSBCamelliaExpandedKey();
			ExpandedKey.K = new uint[][] { E.PackKey(SBUtils.__Global.CloneArray(Key), true) };
		}

		public static void EncryptBlock(ref uint B0, ref uint B1, ref uint B2, ref uint B3, TSBCamelliaExpandedKey Key, bool LongKey)
		{
			E.Packed16(Key.K[0], ref B0, ref B1, ref B2, ref B3, () => new CamelliaEngine());
		}
	}
}
