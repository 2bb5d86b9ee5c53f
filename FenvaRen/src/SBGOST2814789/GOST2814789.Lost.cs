// Lost parts of SBGOST2814789, written anew: the CryptoPro KEK diversification (RFC 4357, 6.5)
// and the names of the cipher modes.
namespace SBGOST2814789
{
	public partial class __Global
	{
		/// <summary>
		/// Derives the 32-byte key KEK_Diver from KEK and the 8-byte UKM in eight CFB steps; each
		/// step's IV sums the key words whose UKM bit is set and, separately, those whose bit is
		/// clear.
		/// </summary>
		internal static bool KeyDiversifyCryptoPro(byte[] UKM, byte[] KEK, ref byte[] KEK_Diver, ref int KEK_DiverSize)
		{
			if (((UKM == null) ? 0 : UKM.Length) != 8 || ((KEK == null) ? 0 : KEK.Length) != 32)
				return false;
			if (KEK_DiverSize < 32)
			{
				KEK_DiverSize = 32;
				return false;
			}
			byte[] K = SBUtils.__Global.CloneArray(KEK);
			for (int i = 0; i < 8; i++)
			{
				uint S1 = 0, S2 = 0;
				for (int j = 0; j < 8; j++)
				{
					uint W = (uint)(K[4 * j] | (K[4 * j + 1] << 8) | (K[4 * j + 2] << 16) | (K[4 * j + 3] << 24));
					if (((UKM[i] >> j) & 1) != 0)
						S1 += W;
					else
						S2 += W;
				}
				byte[] IV = new byte[8];
				for (int b = 0; b < 4; b++)
				{
					IV[b] = (byte)(S1 >> (8 * b));
					IV[4 + b] = (byte)(S2 >> (8 * b));
				}
				K = EncryptCFB(IV, K, K);
			}
			SBUtils.__Global.SBMove(K, 0, KEK_Diver, 0, 32);
			KEK_DiverSize = 32;
			return true;
		}
	}

	/// <summary>The modes of TElGOST.Mode (the GOSTMode_* codes).</summary>
	public static class TSBGOSTMode
	{
		public const int gmECB = 0;
		public const int gmOFB = 1;
		public const int gmCFB = 2;
		public const int gmCBC = 3;
	}
}
