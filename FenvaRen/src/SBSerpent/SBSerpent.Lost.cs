// Lost functions of SBSerpent (key setup and block functions), written anew: the block work is
// handed on to BouncyCastle's Serpent engine; the key array carries the packed raw key in row 0.
using Org.BouncyCastle.Crypto.Engines;
using E = SBBlockEngines.__Global;

namespace SBSerpent
{
	public partial class __Global
	{
		public static void ExpandKey(byte[] Key, ref uint[,] ExpandedKey)
		{
			uint[] Packed = E.PackKey(SBUtils.__Global.CloneArray(Key), false);
			ExpandedKey = new uint[1, Packed.Length];
			for (int i = 0; i < Packed.Length; i++)
				ExpandedKey[0, i] = Packed[i];
		}

		static void Run(uint[,] Key, bool Decrypt, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			uint[] Packed = new uint[Key.GetLength(1)];
			for (int i = 0; i < Packed.Length; i++)
				Packed[i] = Key[0, i];
			bool Dummy;
			E.Process16(E.GetEngine(Key, E.UnpackKey(Packed, out Dummy), Decrypt, () => new SerpentEngine()), ref B0, ref B1, ref B2, ref B3);
		}

		public static void EncryptBlock(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[,] Key) { Run(Key, false, ref B0, ref B1, ref B2, ref B3); }

		public static void DecryptBlock(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[,] Key) { Run(Key, true, ref B0, ref B1, ref B2, ref B3); }
	}
}
