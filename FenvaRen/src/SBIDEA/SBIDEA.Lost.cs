// Lost functions of SBIDEA (encryption key schedule and the block function), written anew after
// the IDEA specification; decryption runs Encrypt with the key from ExpandKeyForDecryption.
namespace SBIDEA
{
	public partial class __Global
	{
		public static void ExpandKeyForEncryption(byte[] Key, ref ushort[] ExpandedKey)
		{
			if ((ExpandedKey == null ? 0 : ExpandedKey.Length) != TIDEAExpandedKeyLength)
				ExpandedKey = new ushort[TIDEAExpandedKeyLength];
			for (int i = 0; i < 8; i++)
				ExpandedKey[i] = (ushort)((Key[2 * i] << 8) | Key[2 * i + 1]);
			for (int i = 8; i < TIDEAExpandedKeyLength; i++)
			{
				int Base = (i & ~7) - 8;
				ExpandedKey[i] = (ushort)((ExpandedKey[Base + ((i + 1) & 7)] << 9) | (ExpandedKey[Base + ((i + 2) & 7)] >> 7));
			}
		}

		static ushort Mul(ushort A, ushort B)
		{
			long X = (A == 0) ? 65536 : A;
			long Y = (B == 0) ? 65536 : B;
			return (ushort)((X * Y) % 65537);
		}

		/// <summary>Runs the eight IDEA rounds and the output transform over the block B0, B1.</summary>
		public static void Encrypt(ref uint B0, ref uint B1, ushort[] Key)
		{
			ushort X1 = (ushort)(((B0 & 0xFF) << 8) | ((B0 >> 8) & 0xFF));
			ushort X2 = (ushort)((((B0 >> 16) & 0xFF) << 8) | (B0 >> 24));
			ushort X3 = (ushort)(((B1 & 0xFF) << 8) | ((B1 >> 8) & 0xFF));
			ushort X4 = (ushort)((((B1 >> 16) & 0xFF) << 8) | (B1 >> 24));
			int K = 0;
			for (int Round = 0; Round < 8; Round++)
			{
				X1 = Mul(X1, Key[K++]);
				X2 = (ushort)(X2 + Key[K++]);
				X3 = (ushort)(X3 + Key[K++]);
				X4 = Mul(X4, Key[K++]);
				ushort T0 = Mul((ushort)(X1 ^ X3), Key[K++]);
				ushort T1 = Mul((ushort)(T0 + (X2 ^ X4)), Key[K++]);
				T0 = (ushort)(T0 + T1);
				X1 ^= T1;
				X4 ^= T0;
				ushort T = (ushort)(X2 ^ T0);
				X2 = (ushort)(X3 ^ T1);
				X3 = T;
			}
			ushort Y1 = Mul(X1, Key[K++]);
			ushort Y2 = (ushort)(X3 + Key[K++]);
			ushort Y3 = (ushort)(X2 + Key[K++]);
			ushort Y4 = Mul(X4, Key[K++]);
			B0 = (uint)((Y1 >> 8) | ((Y1 & 0xFF) << 8) | ((Y2 >> 8) << 16) | ((Y2 & 0xFF) << 24));
			B1 = (uint)((Y3 >> 8) | ((Y3 & 0xFF) << 8) | ((Y4 >> 8) << 16) | ((Y4 & 0xFF) << 24));
		}
	}
}
