/*
 * Builds the IDEA decryption subkey schedule from the 52-entry encryption schedule, taking subkey
 * blocks in reverse round order. Multiplication keys are replaced by their inverses modulo 65537
 * through Invert, and addition keys by 65536 minus the key.
 */
using System.Runtime.InteropServices;
using SBUtils;
using SBHMAC;
using SBRandom;
using SBSHA;
using SBSHA2;
using SBSHA3;
using SBDES;
using SBBlowfish;
using SBCAST128;
using SBStrUtils;
using SBAES;
using SBRC2;
using SBIDEA;
using SBRC4;
using SBWhirlpool;


namespace SBIDEA
{
	[ComVisible(true)]
	public partial class __Global
	{
		public static bool IdeaEnabled = true;
		public const int TIDEAExpandedKeyLength = 52;
		public const int TIDEAExpandedKeySize = 104;

		/// <summary>
		/// CipherKey needs at least 52 entries, since the last read is index 51; DecipherKey is
		/// reallocated only when its length is not 52.
		/// </summary>
		public static void ExpandKeyForDecryption(ushort[] CipherKey, ref ushort[] DecipherKey)
		{
			SBUtils.__Global.IntCheckA();
			if ((DecipherKey == null ? 0 : (DecipherKey.Length)) != TIDEAExpandedKeyLength)
			{
				DecipherKey = new ushort[TIDEAExpandedKeyLength];
			}
			ushort Dst = Invert(CipherKey[0]);
			ushort Src1 = (ushort)((uint)65536 - CipherKey[1]);
			ushort Src2 = (ushort)((uint)65536 - CipherKey[2]);
			DecipherKey[51] = Invert(CipherKey[3]);
			DecipherKey[50] = Src2;
			DecipherKey[49] = Src1;
			DecipherKey[48] = Dst;
			// Eight passes fill blocks from j = 42 down to 0, copying the two MA keys unchanged
			// and swapping the two additive inverses; the swap after the loop undoes this for
			// block 0, matching the unswapped output block at 48..51.
			int i = 4;
			int j = 48;
			int TempBuf;
			int Finish = TempBuf = 7;
			int CycleCounter = 0;
			if (0 <= TempBuf)
			{
				Finish++;
				do
				{
					j = j - 6;
					Dst = CipherKey[i];
					DecipherKey[j + 5] = CipherKey[i + 1];
					DecipherKey[j + 4] = Dst;
					Dst = Invert(CipherKey[i + 2]);
					Src1 = (ushort)((uint)65536 - CipherKey[i + 3]);
					Src2 = (ushort)((uint)65536 - CipherKey[i + 4]);
					DecipherKey[j + 3] = Invert(CipherKey[i + 5]);
					DecipherKey[j + 2] = Src1;
					DecipherKey[j + 1] = Src2;
					DecipherKey[j] = Dst;
					i = i + 6;
					CycleCounter++;
				}
				while (CycleCounter != Finish);
			}
			Dst = DecipherKey[j + 2];
			DecipherKey[j + 2] = DecipherKey[j + 1];
			DecipherKey[j + 1] = Dst;
		}

		/// <summary>
		/// Uses the extended Euclidean algorithm modulo 65537 and returns 0 and 1 unchanged. For
		/// example, Invert(2) gives Temp2 = 32768 and V = 1, so the loop is skipped and 1 − 32768
		/// wraps to 32769; 2 × 32769 = 65538 ≡ 1.
		/// </summary>
		static internal ushort Invert(ushort X)
		{
			ushort Result;
			if (X <= 1)
			{
				Result = X;
			}
			else
			{
				ushort Temp1 = 1;
				ushort Temp2 = (ushort)((uint)65537 / X);
				ushort V = (ushort)((uint)65537 % X);
				while (V != 1)
				{
					ushort Quotient = (ushort)((uint)X / (uint)V);
					X = (ushort)((uint)X % (uint)V);
					Temp1 = (ushort)(Temp1 + (uint)Temp2 * (uint)Quotient);
					if (X == 1)
					{
						Result = Temp1;
						return Result;
					}
					Quotient = (ushort)((uint)V / (uint)X);
					V = (ushort)((uint)V % (uint)X);
					Temp2 = (ushort)(Temp2 + (uint)Temp1 * (uint)Quotient);
				}
				Result = (ushort)((uint)1 - (uint)Temp2);
			}
			return Result;
		}
	}


	//
	//  Unit SBIDEA
	//
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}
