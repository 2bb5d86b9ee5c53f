/*
 * Implements elliptic-curve arithmetic on multi-word TLInt values, both over a prime P and over
 * binary polynomials reduced by P. The Fp and F2mP helpers keep every result padded to P.Length
 * words so that comparisons and word loops read a fixed width. The Field integer chooses a
 * reduction routine, and the point routines pass it straight through to every multiply or square.
 * A point with x.Length == 0 is the point at infinity. Scalar multiplication runs double-and-add
 * either on affine points or on (X,Y,Z) accumulators, which are converted back at the end.
 * Decompression rebuilds y from x by a field square root or by solving a quadratic over GF(2^m).
 * Every temporary comes from LCreate and is handed back with LDestroy.
 */
using System;
using System.Runtime.InteropServices;
using SBMath;

namespace SBECMath
{
	[ComVisible(true)]
	public partial class __Global
	{
		/// <summary>
		/// readonly fixes only the array reference; the elements themselves stay writable, so any
		/// code that indexes this table has to treat its entries as constants.
		/// </summary>
		public static readonly uint[] F2M_SQR_TABLE = {

													  0, 1, 4, 5, 16, 17, 20, 21, 64, 65, 68, 69,
													  80, 81, 84, 85, 256, 257, 260, 261, 272, 273, 276, 277, 320,
													  321, 324, 325, 336, 337, 340, 341, 1024, 1025, 1028, 1029, 1040,
													  1041, 1044, 1045, 1088, 1089, 1092, 1093, 1104, 1105, 1108, 1109,
													  1280, 1281, 1284, 1285, 1296, 1297, 1300, 1301, 1344, 1345, 1348,
													  1349, 1360, 1361, 1364, 1365, 4096, 4097, 4100, 4101, 4112, 4113,
													  4116, 4117, 4160, 4161, 4164, 4165, 4176, 4177, 4180, 4181, 4352,
													  4353, 4356, 4357, 4368, 4369, 4372, 4373, 4416, 4417, 4420, 4421,
													  4432, 4433, 4436, 4437, 5120, 5121, 5124, 5125, 5136, 5137, 5140,
													  5141, 5184, 5185, 5188, 5189, 5200, 5201, 5204, 5205, 5376, 5377,
													  5380, 5381, 5392, 5393, 5396, 5397, 5440, 5441, 5444, 5445, 5456,
													  5457, 5460, 5461, 16384, 16385, 16388, 16389, 16400, 16401, 16404,
													  16405, 16448, 16449, 16452, 16453, 16464, 16465, 16468, 16469, 16640,
													  16641, 16644, 16645, 16656, 16657, 16660, 16661, 16704, 16705,
													  16708, 16709, 16720, 16721, 16724, 16725, 17408, 17409, 17412, 17413,
													  17424, 17425, 17428, 17429, 17472, 17473, 17476, 17477, 17488,
													  17489, 17492, 17493, 17664, 17665, 17668, 17669, 17680, 17681, 17684,
													  17685, 17728, 17729, 17732, 17733, 17744, 17745, 17748, 17749,
													  20480, 20481, 20484, 20485, 20496, 20497, 20500, 20501, 20544, 20545,
													  20548, 20549, 20560, 20561, 20564, 20565, 20736, 20737, 20740,
													  20741, 20752, 20753, 20756, 20757, 20800, 20801, 20804, 20805, 20816,
													  20817, 20820, 20821, 21504, 21505, 21508, 21509, 21520, 21521,
													  21524, 21525, 21568, 21569, 21572, 21573, 21584, 21585, 21588, 21589,
													  21760, 21761, 21764, 21765, 21776, 21777, 21780, 21781, 21824,
													  21825, 21828, 21829, 21840, 21841, 21844, 21845
												  };


		/// <summary>
		/// Writes two fixed codes into Field and FldType and never reads P. 24832 matches none of
		/// the special cases in FpReduce or F2mPReduce, so a Field value taken from here sends both
		/// reducers down their generic path.
		/// </summary>
		public static void GetFieldByP(ref TLInt P, ref int Field, ref int FldType)
		{
			Field = 24832;
			FldType = 24576;
		}

		/// <summary>
		/// Splits a reduction polynomial into its degree M and its middle exponents, in ascending
		/// order. For example, if P has bits 0, 3, 6, 7 and 163 set, then M = 163, K1 = 3, K2 = 6
		/// and K3 = 7. A K that no scan finds keeps the value the caller passed in, because the
		/// parameters are ref.
		/// </summary>
		public static void GetBinaryFieldK(TLInt P, ref int M, ref int K1, ref int K2, ref int K3)
		{
			int i = 0;

			// The bit count minus one is the index of the top set bit, which is the degree of the
			// polynomial.
			M = (int)(SBMath.__Global.LBitCount(P) - 1);

			Int32 stop = M - 1;
			// The scans run from bit 1 up to M-1, so the constant term and the top term are never
			// reported as a K.
			for (int index = 1; index <= stop; index++)
			{
				if (SBMath.__Global.LBitSet(P, index))
				{
					K1 = index;
					// The next scan starts just above the bit that was found, so each K comes out
					// strictly larger than the one before it.
					i = index + 1;
					break;
				}
			}

			stop = M - 1;
			for (int index = i; index <= stop; index++)
			{
				if (SBMath.__Global.LBitSet(P, index))
				{
					K2 = index;
					i = index + 1;
					break;
				}
			}

			stop = M - 1;
			for (int index = i; index <= stop; index++)
			{
				if (SBMath.__Global.LBitSet(P, index))
				{
					K3 = index;
					break;
				}
			}

		}

		/// <summary>
		/// Does the same scan as the three-K overload, with one extra pass for a fourth middle
		/// term. If P has bits 0, 2, 5, 9, 11 and 17 set, this gives M = 17 and K1..K4 = 2, 5, 9,
		/// 11.
		/// </summary>
		public static void GetBinaryFieldK(TLInt P, ref int M, ref int K1, ref int K2, ref int K3, ref int K4)
		{
			int i = 0;

			M = (int)(SBMath.__Global.LBitCount(P) - 1);

			Int32 stop = M - 1;
			for (int index = 1; index <= stop; index++)
			{
				if (SBMath.__Global.LBitSet(P, index))
				{
					K1 = index;
					i = index + 1;
					break;
				}
			}

			stop = M - 1;
			for (int index = i; index <= stop; index++)
			{
				if (SBMath.__Global.LBitSet(P, index))
				{
					K2 = index;
					i = index + 1;
					break;
				}
			}

			stop = M - 1;
			for (int index = i; index <= stop; index++)
			{
				if (SBMath.__Global.LBitSet(P, index))
				{
					K3 = index;
					i = index + 1;
					break;
				}
			}

			stop = M - 1;
			for (int index = i; index <= stop; index++)
			{
				if (SBMath.__Global.LBitSet(P, index))
				{
					K4 = index;
					break;
				}
			}
		}

		/// <summary>
		/// Builds P as x^M + x^K1 + x^K2 + x^K3 + 1 and is the reverse of GetBinaryFieldK. Digits
		/// must already have room for the computed word count, because only Length is assigned
		/// here.
		/// </summary>
		public static void SetBinaryFieldK(ref TLInt P, int M, int K1, int K2, int K3)
		{
			// Gives the number of 32-bit words needed to hold bit M. For M = 163 it is (163 + 32)
			// >> 5 = 6 words, which is 192 bits.
			P.Length = (M + 32) >> 5;
			Int32 stop = P.Length;
			for (int index = 1; index <= stop; index++)
			{
				P.Digits[index - 1] = 0;
			}

			SBMath.__Global.LSetBit(ref P, M, true);
			SBMath.__Global.LSetBit(ref P, 0, true);

			// A K of zero or less is skipped, so callers pass 0 for terms that are not used. The
			// constant term is always set at bit 0.
			if (K1 > 0)
			{
				SBMath.__Global.LSetBit(ref P, K1, true);
			}

			if (K2 > 0)
			{
				SBMath.__Global.LSetBit(ref P, K2, true);
			}

			if (K3 > 0)
			{
				SBMath.__Global.LSetBit(ref P, K3, true);
			}

		}

		/// <summary>
		/// Same as the three-K overload, with a fourth middle term.
		/// </summary>
		public static void SetBinaryFieldK(ref TLInt P, int M, int K1, int K2, int K3, int K4)
		{
			P.Length = (M + 32) >> 5;
			Int32 stop = P.Length;
			for (int index = 1; index <= stop; index++)
			{
				P.Digits[index - 1] = 0;
			}

			SBMath.__Global.LSetBit(ref P, M, true);
			SBMath.__Global.LSetBit(ref P, 0, true);

			if (K1 > 0)
			{
				SBMath.__Global.LSetBit(ref P, K1, true);
			}

			if (K2 > 0)
			{
				SBMath.__Global.LSetBit(ref P, K2, true);
			}

			if (K3 > 0)
			{
				SBMath.__Global.LSetBit(ref P, K3, true);
			}

			if (K4 > 0)
			{
				SBMath.__Global.LSetBit(ref P, K4, true);
			}

		}

		/// <summary>
		/// Recovers y on y^2 = x^3 + A·x + B mod P from X and the parity bit yp. Returns false and
		/// leaves Y unchanged when the right-hand side has no square root.
		/// </summary>
		public static bool ECPFpDecompress(int yp, TLInt X, TLInt A, TLInt B, TLInt P, ref TLInt Y, int Field)
		{
			TLInt Tmp1 = default(TLInt);
			TLInt Tmp2 = default(TLInt);
			TLInt Tmp3 = default(TLInt);
			TLInt Tmp4 = default(TLInt);
			TLInt Tmp5 = default(TLInt);
			SBMath.__Global.LCreate(out Tmp1);
			SBMath.__Global.LCreate(out Tmp2);
			SBMath.__Global.LCreate(out Tmp3);
			SBMath.__Global.LCreate(out Tmp4);
			SBMath.__Global.LCreate(out Tmp5);

			// These lines build Tmp5 = X^3 + A·X + B, using Tmp1 for X^2 and later for A·X.
			FpMul(X, X, P, Tmp2, Tmp3, ref Tmp1, Field);
			FpMul(Tmp1, X, P, Tmp2, Tmp3, ref Tmp5, Field);
			FpMul(A, X, P, Tmp2, Tmp3, ref Tmp1, Field);
			FpAdd(Tmp5, Tmp1, P, ref Tmp5);
			FpAdd(Tmp5, B, P, ref Tmp5);

			// FpSqrt returns one root in Tmp1. The other root is P minus that root.
			var result = FpSqrt(Tmp5, P, ref Tmp1, Field);
			if (result)
			{
				// For odd P, the two roots r and P - r have opposite low bits, so the root whose
				// parity matches yp is kept. With P = 7, root 3 and yp = 0, Y becomes 7 - 3 = 4.
				if ((int)(Tmp1.Digits[0] & 1) != yp)
				{
					FpSub(P, Tmp1, P, ref Y);
				}
				else
				{
					SBMath.__Global.LCopy(ref Y, Tmp1);
				}
			}

			SBMath.__Global.LDestroy(ref Tmp5);
			SBMath.__Global.LDestroy(ref Tmp4);
			SBMath.__Global.LDestroy(ref Tmp3);
			SBMath.__Global.LDestroy(ref Tmp2);
			SBMath.__Global.LDestroy(ref Tmp1);

			return result;
		}

		/// <summary>
		/// Recovers y on y^2 + x·y = x^3 + A·x^2 + B over the binary field given by P, the curve
		/// that ECPF2mPPointOnCurve checks. yp selects between the two solutions.
		/// </summary>
		public static bool ECPF2mPDecompress(int yp, TLInt X, TLInt A, TLInt B, TLInt P, ref TLInt Y, int Field)
		{
			// When x is zero the equation reduces to y^2 = B. Y is then B raised to the power held
			// in Tmp1 after it is shifted left by bitcount(P) - 1 bits. This branch always returns
			// true.
			if (F2mPIsZero(X, P))
			{
				TLInt Tmp1 = default(TLInt);
				SBMath.__Global.LCreate(out Tmp1);
				try
				{
					SBMath.__Global.LShlEx(ref Tmp1, (int)(SBMath.__Global.LBitCount(P) - 1));
					F2mPExp(B, Tmp1, P, ref Y, Field);
					return true;
				}
				finally
				{
					SBMath.__Global.LDestroy(ref Tmp1);
				}
			}
			else
			{
				TLInt Tmp1 = default(TLInt);
				TLInt Tmp2 = default(TLInt);
				TLInt Tmp3 = default(TLInt);
				TLInt Tmp4 = default(TLInt);
				SBMath.__Global.LCreate(out Tmp1);
				SBMath.__Global.LCreate(out Tmp2);
				SBMath.__Global.LCreate(out Tmp3);
				SBMath.__Global.LCreate(out Tmp4);
				try
				{
					// Substituting y = x·z turns the curve equation into z^2 + z = x + A + B/x^2.
					// The next lines build that right-hand side in Tmp1.
					F2mPInv(X, P, ref Tmp1);
					F2mPSqr(Tmp1, P, ref Tmp2, Field);
					F2mPMul(Tmp2, B, P, ref Tmp3, ref Tmp1, Field);
					F2mPAdd(Tmp1, A, P, ref Tmp1);
					F2mPAdd(Tmp1, X, P, ref Tmp1);
					// If the quadratic has no solution, there is no point with this x, and the
					// method returns false with Y unchanged.
					var result = F2mPSolveQE(Tmp1, P, ref Tmp2, Field);
					if (result)
					{
						// The two solutions are z and z + 1, which differ only in their low bit.
						// The one whose low bit equals yp is multiplied by x to give y.
						if ((int)(Tmp2.Digits[0] & 1) == yp)
						{
							F2mPMul(Tmp2, X, P, ref Tmp3, ref Y, Field);
						}
						else
						{
							F2mPOne(ref Tmp1, P);
							F2mPAdd(Tmp2, Tmp1, P, ref Tmp2);
							F2mPMul(Tmp2, X, P, ref Tmp3, ref Y, Field);
						}
					}
					return result;
				}
				finally
				{
					SBMath.__Global.LDestroy(ref Tmp4);
					SBMath.__Global.LDestroy(ref Tmp3);
					SBMath.__Global.LDestroy(ref Tmp2);
					SBMath.__Global.LDestroy(ref Tmp1);
				}
			}
		}

		/// <summary>
		/// Returns the low bit of y/x, which is the parity that ECPF2mPDecompress compares against
		/// yp. It returns 0 when x is zero.
		/// </summary>
		public static int ECPF2mPGetYpBit(TLInt X, TLInt Y, TLInt P, int Field)
		{
			TLInt Tmp1 = default(TLInt);
			TLInt Tmp2 = default(TLInt);
			TLInt Tmp3 = default(TLInt);
			SBMath.__Global.LCreate(out Tmp1);
			SBMath.__Global.LCreate(out Tmp2);
			SBMath.__Global.LCreate(out Tmp3);

			if (F2mPIsZero(X, P))
			{
				return 0;
			}

			F2mPInv(X, P, ref Tmp1);
			F2mPMul(Y, Tmp1, P, ref Tmp2, ref Tmp3, Field);
			var result = (int)(Tmp3.Digits[0] & 1);
			SBMath.__Global.LDestroy(ref Tmp3);
			SBMath.__Global.LDestroy(ref Tmp2);
			SBMath.__Global.LDestroy(ref Tmp1);

			return result;
		}

		/// <summary>
		/// Sets A to zero at the width P.Length. Only Length is changed, so Digits must already
		/// hold that many words.
		/// </summary>
		public static void FpZero(ref TLInt A, TLInt P)
		{
			A.Length = P.Length;

			Int32 stop = A.Length;
			for (int index = 1; index <= stop; index++)
			{
				A.Digits[index - 1] = 0;
			}
		}

		/// <summary>
		/// Word 0 is written last and every word above it is cleared, so no stale high words
		/// remain.
		/// </summary>
		public static void FpOne(ref TLInt A, TLInt P)
		{
			A.Length = P.Length;

			Int32 stop = A.Length;
			for (int index = 2; index <= stop; index++)
			{
				A.Digits[index - 1] = 0;
			}

			A.Digits[0] = 1;
		}

		/// <summary>
		/// Puts the single-word constant C in the low word, with all other words zero. ECPFpExpJA
		/// uses this to load 3.
		/// </summary>
		public static void FpInt(ref TLInt A, TLInt P, uint C)
		{
			A.Length = P.Length;
			Int32 stop = A.Length;
			for (int index = 2; index <= stop; index++)
			{
				A.Digits[index - 1] = 0;
			}

			A.Digits[0] = C;
		}

		/// <summary>
		/// Compares the words from the top down over exactly P.Length words, ignoring each
		/// operand's own Length. Both operands must therefore be padded to that width. Any word at
		/// or above P.Length is never consulted.
		/// </summary>
		public static int FpCmp(TLInt A, TLInt B, TLInt P)
		{
			Int32 stop1 = 1;
			for (int i = P.Length; i >= stop1; i--)
			{
				if (A.Digits[i - 1] < B.Digits[i - 1])
				{
					return -1;
				}

				if (A.Digits[i - 1] > B.Digits[i - 1])
				{
					return 1;
				}
			}

			return 0;
		}

		/// <summary>
		/// Reads P.Length words no matter what A.Length is, so a value that is one but was not
		/// padded with zeros can still test false.
		/// </summary>
		public static bool FpIsOne(TLInt A, TLInt P)
		{
			bool Result = false;
			if (A.Digits[0] != 1)
			{
				return Result;
			}

			Int32 stop = P.Length;
			for (int i = 2; i <= stop; i++)
			{
				if (A.Digits[i - 1] != 0)
				{
					return Result;
				}
			}

			return true;
		}

		/// <summary>
		/// Like FpIsOne, this reads exactly P.Length words of A.
		/// </summary>
		public static bool FpIsZero(TLInt A, TLInt P)
		{
			bool Result = false;

			Int32 stop = P.Length;
			for (int i = 1; i <= stop; i++)
			{
				if (A.Digits[i - 1] != 0)
				{
					return Result;
				}
			}

			return true;
		}

		/// <summary>
		/// Reduces A modulo P, either with a word-rearranging reducer chosen by Field or with a
		/// generic remainder. The result is then left padded to exactly P.Length words.
		/// </summary>
		public static void FpReduce(ref TLInt A, TLInt P, TLInt T1, TLInt T2, int Field)
		{
			switch (Field)
			{
				// Each Field code from 24833 to 24837 maps to one reducer below. Every other value
				// goes to the default branch.
				case 24833:
					NISTP192MOD(ref A, P, T1, T2);
					break;
				case 24834:
					NISTP224MOD(ref A, P, T1, T2);
					break;
				case 24835:
					NISTP256MOD(ref A, P, T1, T2);
					break;
				case 24836:
					NISTP384MOD(ref A, P, T1, T2);
					break;
				case 24837:
					NISTP521MOD(ref A, P, T1, T2);
					break;
				default:
					// The remainder is written to T1 and copied back, so T1 must be a different
					// TLInt from A.
					SBMath.__Global.LModEx(A, P, ref T1);

					SBMath.__Global.LCopy(ref A, T1);
					break;
			}

			// Zero-filling the words above the reduced length keeps FpCmp and the IsZero/IsOne
			// helpers from reading leftovers of the unreduced product.
			int stop = P.Length;
			for (int index = A.Length + 1; index <= stop; index++)
			{
				A.Digits[index - 1] = 0;
			}

			A.Length = P.Length;
		}

		/// <summary>
		/// Forms the full double-width product with LMult and then reduces it. T1 and T2 are only
		/// scratch for the reducer and must not alias C.
		/// </summary>
		public static void FpMul(TLInt A, TLInt B, TLInt P, TLInt T1, TLInt T2, ref TLInt C, int Field)
		{
			SBMath.__Global.LMult(A, B, ref C);
			FpReduce(ref C, P, T1, T2, Field);
		}

		public static void FpSqr(TLInt A, TLInt P, TLInt T1, TLInt T2, ref TLInt C, int Field)
		{
			FpMul(A, A, P, T1, T2, ref C, Field);
		}

		/// <summary>
		/// Uses binary inversion. The loop keeps X·A ≡ U and Y·A ≡ V (mod P) and shrinks U and V
		/// until one of them is 1. Example with A = 3 and P = 7: V becomes 4 with Y = 6, halving
		/// gives V = 2, Y = 3 and then V = 1, Y = 5, so C = 5 and 3·5 = 15 ≡ 1.
		/// </summary>
		public static void FpInv(TLInt A, TLInt P, ref TLInt C, int Field)
		{
			TLInt U = default(TLInt);
			TLInt V = default(TLInt);
			TLInt X = default(TLInt);
			TLInt Y = default(TLInt);
			SBMath.__Global.LCreate(out U);
			SBMath.__Global.LCreate(out V);
			SBMath.__Global.LCreate(out X);
			SBMath.__Global.LCreate(out Y);

			SBMath.__Global.LCopy(ref U, A);
			SBMath.__Global.LCopy(ref V, P);
			FpOne(ref X, P);
			FpZero(ref Y, P);

			// Stopping as soon as either U or V is one is enough, because the partner of that one
			// is the inverse.
			while (!FpIsOne(U, P) && !FpIsOne(V, P))
			{
				while ((U.Digits[0] & 1) == 0)
				{
					FpDiv2(U, P, ref U);
					FpDiv2(X, P, ref X);
				}

				while ((V.Digits[0] & 1) == 0)
				{
					FpDiv2(V, P, ref V);
					FpDiv2(Y, P, ref Y);
				}

				// Both U and V are odd at this point, so subtracting the smaller from the larger
				// gives an even number that the next pass halves. Doing the same subtraction on X
				// and Y keeps the invariants.
				if (FpCmp(U, V, P) >= 0)
				{
					FpSub(U, V, P, ref U);
					FpSub(X, Y, P, ref X);
				}
				else
				{
					FpSub(V, U, P, ref V);
					FpSub(Y, X, P, ref Y);
				}
			}

			if (FpIsOne(U, P))
			{
				SBMath.__Global.LCopy(ref C, X);
			}
			else
			{
				SBMath.__Global.LCopy(ref C, Y);
			}

			// The length is forced back to P.Length after the copy, so callers always get a result
			// at the fixed field width.
			C.Length = P.Length;
			SBMath.__Global.LDestroy(ref Y);
			SBMath.__Global.LDestroy(ref X);
			SBMath.__Global.LDestroy(ref V);
			SBMath.__Global.LDestroy(ref U);


		}

		/// <summary>
		/// Computes A/B mod P with the same loop as FpInv, but X starts at A instead of 1. The
		/// invariants become X·B ≡ A·U and Y·B ≡ A·V, so whichever of U or V reaches one leaves
		/// A·B^-1 in its partner. With A = 2, B = 3 and P = 7 the result is 3, since 3·3 = 9 ≡ 2.
		/// </summary>
		public static void FpDiv(TLInt A, TLInt B, TLInt P, ref TLInt C, int Field)
		{
			TLInt U = default(TLInt);
			TLInt V = default(TLInt);
			TLInt X = default(TLInt);
			TLInt Y = default(TLInt);
			SBMath.__Global.LCreate(out U);
			SBMath.__Global.LCreate(out V);
			SBMath.__Global.LCreate(out X);
			SBMath.__Global.LCreate(out Y);

			SBMath.__Global.LCopy(ref U, B);
			SBMath.__Global.LCopy(ref V, P);
			SBMath.__Global.LCopy(ref X, A);
			FpZero(ref Y, P);

			while (!FpIsOne(U, P) && !FpIsOne(V, P))
			{
				while ((U.Digits[0] & 1) == 0)
				{
					FpDiv2(U, P, ref U);
					FpDiv2(X, P, ref X);
				}

				while ((V.Digits[0] & 1) == 0)
				{
					FpDiv2(V, P, ref V);
					FpDiv2(Y, P, ref Y);
				}

				if (FpCmp(U, V, P) >= 0)
				{
					FpSub(U, V, P, ref U);
					FpSub(X, Y, P, ref X);
				}
				else
				{
					FpSub(V, U, P, ref V);
					FpSub(Y, X, P, ref Y);
				}
			}

			if (FpIsOne(U, P))
			{
				SBMath.__Global.LCopy(ref C, X);
			}
			else
			{
				SBMath.__Global.LCopy(ref C, Y);
			}

			C.Length = P.Length;
			SBMath.__Global.LDestroy(ref Y);
			SBMath.__Global.LDestroy(ref X);
			SBMath.__Global.LDestroy(ref V);
			SBMath.__Global.LDestroy(ref U);


		}

		/// <summary>
		/// Sets A to the zero polynomial at width P.Length.
		/// </summary>
		public static void F2mPZero(ref TLInt A, TLInt P)
		{
			A.Length = P.Length;

			Int32 stop = A.Length;
			for (int index = 1; index <= stop; index++)
			{
				A.Digits[index - 1] = 0;
			}
		}

		/// <summary>
		/// Word 0 is set to 1 and the words above it are cleared, which gives the constant
		/// polynomial 1 at width P.Length.
		/// </summary>
		public static void F2mPOne(ref TLInt A, TLInt P)
		{
			A.Length = P.Length;
			A.Digits[0] = 1;

			Int32 stop = A.Length;
			for (int index = 2; index <= stop; index++)
			{
				A.Digits[index - 1] = 0;
			}
		}

		/// <summary>
		/// Reads exactly P.Length words, so A has to be padded to that width.
		/// </summary>
		public static bool F2mPIsZero(TLInt A, TLInt P)
		{
			bool Result = false;

			Int32 stop = P.Length;
			for (int i = 1; i <= stop; i++)
			{
				if (A.Digits[i - 1] != 0)
				{
					return Result;
				}
			}

			return true;
		}

		public static bool F2mPIsOne(TLInt A, TLInt P)
		{
			bool Result = false;
			if (A.Digits[0] != 1)
			{
				return Result;
			}

			Int32 stop = P.Length;
			for (int i = 2; i <= stop; i++)
			{
				if (A.Digits[i - 1] != 0)
				{
					return Result;
				}
			}

			return true;
		}

		/// <summary>
		/// Compares the bit patterns as unsigned integers. F2mPDiv and F2mPInv use this only as an
		/// ordering to decide which value to fold into the other.
		/// </summary>
		public static int F2mPCmp(TLInt A, TLInt B, TLInt P)
		{
			Int32 stop1 = 1;
			for (int i = P.Length; i >= stop1; i--)
			{
				if (A.Digits[i - 1] < B.Digits[i - 1])
				{
					return -1;
				}

				if (A.Digits[i - 1] > B.Digits[i - 1])
				{
					return 1;
				}
			}

			return 0;
		}

		/// <summary>
		/// In characteristic 2, addition and subtraction are both a word-wise XOR. C may be the
		/// same TLInt as A or B, because each word is read before it is written.
		/// </summary>
		public static void F2mPAdd(TLInt A, TLInt B, TLInt P, ref TLInt C)
		{
			C.Length = P.Length;
			Int32 stop = C.Length;
			for (int index = 1; index <= stop; index++)
			{
				C.Digits[index - 1] = (uint)(A.Digits[index - 1] ^ B.Digits[index - 1]);
			}
		}

		/// <summary>
		/// Field codes 24838 to 24842 go to reducers that take only A. Any other code falls back to
		/// F2mPReduceCustom, which reduces by the P that is passed in.
		/// </summary>
		public static void F2mPReduce(ref TLInt A, TLInt P, int Field)
		{
			switch (Field)
			{
				case 24838:
					NISTB163Reduce(ref A);
					break;
				case 24839:
					NISTB233Reduce(ref A);
					break;
				case 24840:
					NISTB283Reduce(ref A);
					break;
				case 24841:
					NISTB409Reduce(ref A);
					break;
				case 24842:
					NISTB571Reduce(ref A);
					break;
				default:
					F2mPReduceCustom(ref A, P);
					break;
			}
		}

		/// <summary>
		/// Computes A/B modulo P with the binary method for polynomials. F2mPDivX acts on U and on
		/// its partner together, and XOR stands in for subtraction. The invariants X·B ≡ A·U and
		/// Y·B ≡ A·V hold throughout, so the partner of whichever of U or V reaches one is the
		/// quotient.
		/// </summary>
		public static void F2mPDiv(TLInt A, TLInt B, TLInt P, ref TLInt C)
		{
			TLInt U = default(TLInt);
			TLInt V = default(TLInt);
			TLInt X = default(TLInt);
			TLInt Y = default(TLInt);
			SBMath.__Global.LCreate(out U);
			SBMath.__Global.LCreate(out V);
			SBMath.__Global.LCreate(out X);
			SBMath.__Global.LCreate(out Y);

			SBMath.__Global.LCopy(ref U, B);
			SBMath.__Global.LCopy(ref V, P);
			SBMath.__Global.LCopy(ref X, A);
			// A may be shorter than P, so X is widened to P.Length. This way F2mPAdd and the bit-0
			// tests only read defined words.
			X.Length = P.Length;
			F2mPZero(ref Y, P);

			while (!F2mPIsOne(U, P) && !F2mPIsOne(V, P))
			{
				while ((U.Digits[0] & 1) == 0)
				{
					F2mPDivX(U, P, ref U);
					F2mPDivX(X, P, ref X);
				}

				while ((V.Digits[0] & 1) == 0)
				{
					F2mPDivX(V, P, ref V);
					F2mPDivX(Y, P, ref Y);
				}

				// Both values have their constant term set here. XOR-ing the larger into the
				// smaller clears bit 0, which makes the next pass shift again.
				if (F2mPCmp(U, V, P) == 1)
				{
					F2mPAdd(U, V, P, ref U);
					F2mPAdd(X, Y, P, ref X);
				}
				else
				{
					F2mPAdd(V, U, P, ref V);
					F2mPAdd(Y, X, P, ref Y);
				}
			}

			if (F2mPIsOne(U, P))
			{
				SBMath.__Global.LCopy(ref C, X);
			}
			else
			{
				SBMath.__Global.LCopy(ref C, Y);
			}

			SBMath.__Global.LDestroy(ref Y);
			SBMath.__Global.LDestroy(ref X);
			SBMath.__Global.LDestroy(ref V);
			SBMath.__Global.LDestroy(ref U);
		}

		/// <summary>
		/// Same loop as F2mPDiv, but X starts at 1, so the result is the inverse of A modulo P.
		/// </summary>
		public static void F2mPInv(TLInt A, TLInt P, ref TLInt C)
		{
			TLInt U = default(TLInt);
			TLInt V = default(TLInt);
			TLInt X = default(TLInt);
			TLInt Y = default(TLInt);
			SBMath.__Global.LCreate(out U);
			SBMath.__Global.LCreate(out V);
			SBMath.__Global.LCreate(out X);
			SBMath.__Global.LCreate(out Y);

			SBMath.__Global.LCopy(ref U, A);
			SBMath.__Global.LCopy(ref V, P);
			F2mPOne(ref X, P);
			F2mPZero(ref Y, P);

			while (!F2mPIsOne(U, P) && !F2mPIsOne(V, P))
			{
				while ((U.Digits[0] & 1) == 0)
				{
					F2mPDivX(U, P, ref U);
					F2mPDivX(X, P, ref X);
				}

				while ((V.Digits[0] & 1) == 0)
				{
					F2mPDivX(V, P, ref V);
					F2mPDivX(Y, P, ref Y);
				}

				if (F2mPCmp(U, V, P) == 1)
				{
					F2mPAdd(U, V, P, ref U);
					F2mPAdd(X, Y, P, ref X);
				}
				else
				{
					F2mPAdd(V, U, P, ref V);
					F2mPAdd(Y, X, P, ref Y);
				}
			}

			if (F2mPIsOne(U, P))
			{
				SBMath.__Global.LCopy(ref C, X);
			}
			else
			{
				SBMath.__Global.LCopy(ref C, Y);
			}

			SBMath.__Global.LDestroy(ref Y);
			SBMath.__Global.LDestroy(ref X);
			SBMath.__Global.LDestroy(ref V);
			SBMath.__Global.LDestroy(ref U);
		}

		/// <summary>
		/// Doubles an affine point on y^2 = x^3 + A·x + B using λ = (3x^2 + A)/(2y), x3 = λ^2 - 2x
		/// and y3 = λ(x - x3) - y. If the input is infinity or y is zero, the tangent is vertical,
		/// so the result is infinity and y3 is left as it was.
		/// </summary>
		public static void ECPFpDouble(TLInt x1, TLInt y1, TLInt P, TLInt A, ref TLInt x3, ref TLInt y3, int Field)
		{
			if (x1.Length == 0 || FpIsZero(y1, P))
			{
				x3.Length = 0;
				return;
			}


			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt T3 = default(TLInt);
			TLInt R1 = default(TLInt);
			TLInt R2 = default(TLInt);
			TLInt R3 = default(TLInt);
			TLInt R4 = default(TLInt);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out T3);
			SBMath.__Global.LCreate(out R1);
			SBMath.__Global.LCreate(out R2);
			SBMath.__Global.LCreate(out R3);
			SBMath.__Global.LCreate(out R4);

			// 3·x^2 + A is built from additions, not from a multiplication by 3.
			FpSqr(x1, P, R2, R3, ref T1, Field);
			FpAdd(T1, T1, P, ref T2);
			FpAdd(T2, T1, P, ref T3);
			FpAdd(T3, A, P, ref T2);
			FpAdd(y1, y1, P, ref T1);

			// The division comes from FpDiv directly, so no separate inverse of 2y is formed.
			FpDiv(T2, T1, P, ref T3, Field);
			FpSqr(T3, P, R2, R3, ref T1, Field);
			FpAdd(x1, x1, P, ref T2);
			FpSub(T1, T2, P, ref x3);

			FpSub(x1, x3, P, ref T1);
			FpMul(T3, T1, P, R2, R3, ref T2, Field);
			FpSub(T2, y1, P, ref y3);

			SBMath.__Global.LDestroy(ref T1);
			SBMath.__Global.LDestroy(ref T2);
			SBMath.__Global.LDestroy(ref T3);
			SBMath.__Global.LDestroy(ref R1);
			SBMath.__Global.LDestroy(ref R2);
			SBMath.__Global.LDestroy(ref R3);
			SBMath.__Global.LDestroy(ref R4);
		}

		/// <summary>
		/// Adds two distinct affine points with λ = (y2 - y1)/(x2 - x1), x3 = λ^2 - x1 - x2 and y3
		/// = λ(x1 - x3) - y1. If either input is infinity, the other one is copied to the output.
		/// </summary>
		public static void ECPFpAdd(TLInt x1, TLInt y1, TLInt x2, TLInt y2, TLInt P, TLInt A, ref TLInt x3, ref TLInt y3, int Field)
		{
			if (x1.Length == 0)
			{
				SBMath.__Global.LCopy(ref x3, x2);
				SBMath.__Global.LCopy(ref y3, y2);
				return;
			}
			if (x2.Length == 0)
			{
				SBMath.__Global.LCopy(ref x3, x1);
				SBMath.__Global.LCopy(ref y3, y1);
				return;
			}

			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt T3 = default(TLInt);
			TLInt R1 = default(TLInt);
			TLInt R2 = default(TLInt);
			TLInt R3 = default(TLInt);
			TLInt R4 = default(TLInt);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out T3);
			SBMath.__Global.LCreate(out R1);
			SBMath.__Global.LCreate(out R2);
			SBMath.__Global.LCreate(out R3);
			SBMath.__Global.LCreate(out R4);

			FpSub(x2, x1, P, ref T2);
			FpSub(y2, y1, P, ref T3);
			// When the x values are equal, equal y values mean the two points are the same and are
			// doubled. Otherwise the points are negatives of each other and the sum is infinity.
			if (FpIsZero(T2, P))
			{
				if (FpIsZero(T3, P))
				{
					ECPFpDouble(x1, y1, P, A, ref x3, ref y3, Field);
				}
				else
				{
					x3.Length = 0;
				}
			}
			else
			{
				FpDiv(T3, T2, P, ref T1, Field);
				FpSqr(T1, P, R2, R3, ref T2, Field);
				FpSub(T2, x1, P, ref T3);
				FpSub(T3, x2, P, ref x3);

				FpSub(x1, x3, P, ref T2);
				FpMul(T1, T2, P, R2, R3, ref T3, Field);
				FpSub(T3, y1, P, ref y3);
			}

			SBMath.__Global.LDestroy(ref T1);
			SBMath.__Global.LDestroy(ref T2);
			SBMath.__Global.LDestroy(ref T3);
			SBMath.__Global.LDestroy(ref R1);
			SBMath.__Global.LDestroy(ref R2);
			SBMath.__Global.LDestroy(ref R3);
			SBMath.__Global.LDestroy(ref R4);
		}

		/// <summary>
		/// Doubles (X1,Y1,Z1), where x = X/Z^2 and y = Y/Z^3 as ECPFpJ2A shows. This overload takes
		/// no A: it uses M = 3(X - Z^2)(X + Z^2), which equals 3X^2 + A·Z^4 only when A ≡ -3. The
		/// rest is Z3 = 2YZ, S = 4XY^2, X3 = M^2 - 2S and Y3 = M(S - X3) - 8Y^4.
		/// </summary>
		public static void ECPFpJDouble(TLInt X1, TLInt Y1, TLInt Z1, TLInt P, ref TLInt X3, ref TLInt Y3, ref TLInt Z3, int Field)
		{
			if (X1.Length == 0)
			{
				X3.Length = 0;
				return;
			}

			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt T3 = default(TLInt);
			TLInt R1 = default(TLInt);
			TLInt R2 = default(TLInt);
			TLInt R3 = default(TLInt);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out T3);
			SBMath.__Global.LCreate(out R1);
			SBMath.__Global.LCreate(out R2);
			SBMath.__Global.LCreate(out R3);

			FpSqr(Z1, P, R2, R3, ref T1, Field);
			FpSub(X1, T1, P, ref T3);
			FpAdd(X1, T1, P, ref T2);
			FpMul(T2, T3, P, R2, R3, ref T1, Field);
			// R2 holds 2·T1 only until T3 = 3·T1 is formed. After that it goes back to being
			// scratch for the reductions inside FpMul.
			FpAdd(T1, T1, P, ref R2);
			FpAdd(R2, T1, P, ref T3);

			FpAdd(Y1, Y1, P, ref T1);
			FpMul(T1, Z1, P, R2, R3, ref Z3, Field);
			FpSqr(T1, P, R2, R3, ref Y3, Field);
			FpMul(Y3, X1, P, R2, R3, ref R1, Field);
			FpSqr(Y3, P, R2, R3, ref T1, Field);
			// T1 holds 16Y^4, and halving it gives the 8Y^4 that is subtracted at the end.
			FpDiv2(T1, P, ref Y3);
			FpSqr(T3, P, R2, R3, ref T1, Field);
			FpAdd(R1, R1, P, ref T2);
			FpSub(T1, T2, P, ref X3);

			FpSub(R1, X3, P, ref T1);
			FpMul(T1, T3, P, R2, R3, ref T2, Field);
			FpSub(T2, Y3, P, ref T1);
			// The result is built in T1 and then copied, because Y3 still holds 8Y^4, which is one
			// of the inputs to that subtraction.
			SBMath.__Global.LCopy(ref Y3, T1);

			SBMath.__Global.LDestroy(ref T1);
			SBMath.__Global.LDestroy(ref T2);
			SBMath.__Global.LDestroy(ref T3);
			SBMath.__Global.LDestroy(ref R1);
			SBMath.__Global.LDestroy(ref R2);
			SBMath.__Global.LDestroy(ref R3);

		}

		/// <summary>
		/// Same doubling as the overload above, but with M = 3X^2 + A·Z^4 for any A. When A is
		/// zero, the Z^4 term is skipped and T1 is simply cleared.
		/// </summary>
		public static void ECPFpJDouble(TLInt X1, TLInt Y1, TLInt Z1, TLInt P, TLInt A, ref TLInt X3, ref TLInt Y3, ref TLInt Z3, int Field)
		{
			if (X1.Length == 0)
			{
				X3.Length = 0;
				return;
			}

			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt T3 = default(TLInt);
			TLInt R1 = default(TLInt);
			TLInt R2 = default(TLInt);
			TLInt R3 = default(TLInt);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out T3);
			SBMath.__Global.LCreate(out R1);
			SBMath.__Global.LCreate(out R2);
			SBMath.__Global.LCreate(out R3);

			if (!FpIsZero(A, P))
			{
				FpSqr(Z1, P, R2, R3, ref T1, Field);
				FpSqr(T1, P, R2, R3, ref T3, Field);
				FpMul(A, T3, P, R2, R3, ref T1, Field);
			}
			else
			{
				FpZero(ref T1, P);
			}
			FpSqr(X1, P, R2, R3, ref T2, Field);
			FpAdd(T2, T2, P, ref T3);
			FpAdd(T3, T2, P, ref T2);
			FpAdd(T1, T2, P, ref T3);

			FpAdd(Y1, Y1, P, ref T1);
			FpMul(T1, Z1, P, R2, R3, ref Z3, Field);
			FpSqr(T1, P, R2, R3, ref Y3, Field);
			FpMul(Y3, X1, P, R2, R3, ref R1, Field);
			FpSqr(Y3, P, R2, R3, ref T1, Field);
			FpDiv2(T1, P, ref Y3);
			FpSqr(T3, P, R2, R3, ref T1, Field);
			FpAdd(R1, R1, P, ref T2);
			FpSub(T1, T2, P, ref X3);

			FpSub(R1, X3, P, ref T1);
			FpMul(T1, T3, P, R2, R3, ref T2, Field);
			FpSub(T2, Y3, P, ref T1);
			SBMath.__Global.LCopy(ref Y3, T1);

			SBMath.__Global.LDestroy(ref T1);
			SBMath.__Global.LDestroy(ref T2);
			SBMath.__Global.LDestroy(ref T3);
			SBMath.__Global.LDestroy(ref R1);
			SBMath.__Global.LDestroy(ref R2);
			SBMath.__Global.LDestroy(ref R3);

		}

		/// <summary>
		/// Adds a projective (X1,Y1,Z1) and an affine (x2,y2) with H = x2·Z1^2 - X1 and r = y2·Z1^3
		/// - Y1. Infinity on either side returns the other input, and an affine input gets Z = 1.
		/// </summary>
		public static void ECPFpJAAdd(TLInt X1, TLInt Y1, TLInt Z1, TLInt x2, TLInt y2, TLInt P, ref TLInt X3, ref TLInt Y3, ref TLInt Z3, int Field)
		{
			if (x2.Length == 0)
			{
				SBMath.__Global.LCopy(ref X3, X1);
				SBMath.__Global.LCopy(ref Y3, Y1);
				SBMath.__Global.LCopy(ref Z3, Z1);
				return;
			}
			if (X1.Length == 0)
			{
				SBMath.__Global.LCopy(ref X3, x2);
				SBMath.__Global.LCopy(ref Y3, y2);
				FpOne(ref Z3, P);
				return;
			}

			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt T3 = default(TLInt);
			TLInt R1 = default(TLInt);
			TLInt R2 = default(TLInt);
			TLInt R3 = default(TLInt);
			TLInt R4 = default(TLInt);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out T3);
			SBMath.__Global.LCreate(out R1);
			SBMath.__Global.LCreate(out R2);
			SBMath.__Global.LCreate(out R3);
			SBMath.__Global.LCreate(out R4);

			FpSqr(Z1, P, R3, R4, ref T2, Field);
			FpMul(T2, Z1, P, R3, R4, ref T3, Field);
			FpMul(T2, x2, P, R3, R4, ref T1, Field);
			FpSub(T1, X1, P, ref T2);
			FpMul(T3, y2, P, R3, R4, ref T1, Field);
			FpSub(T1, Y1, P, ref T3);


			// H = 0 means the two points have the same x. If r is also 0 the points are equal, so
			// (x2, y2, 1) is doubled with the overload that takes no A. Otherwise the sum is
			// infinity.
			if (FpIsZero(T2, P))
			{
				if (FpIsZero(T3, P))
				{
					FpOne(ref T1, P);
					ECPFpJDouble(x2, y2, T1, P, ref X3, ref Y3, ref Z3, Field);
				}
				else
				{
					X3.Length = 0;
				}
			}
			else
			{
				// Z3 = Z1·H, X3 = r^2 - 2·X1·H^2 - H^3 and Y3 = r(X1·H^2 - X3) - Y1·H^3. R1
				// carries X1·H^2 and R2 carries H^3.
				FpMul(Z1, T2, P, R3, R4, ref Z3, Field);
				FpSqr(T2, P, R3, R4, ref R1, Field);
				FpMul(R1, T2, P, R3, R4, ref R2, Field);
				FpMul(R1, X1, P, R3, R4, ref T1, Field);
				SBMath.__Global.LCopy(ref R1, T1);
				FpAdd(R1, R1, P, ref T2);
				FpSqr(T3, P, R3, R4, ref X3, Field);
				FpSub(X3, T2, P, ref T1);
				FpSub(T1, R2, P, ref X3);


				FpSub(R1, X3, P, ref T1);
				FpMul(T1, T3, P, R3, R4, ref R1, Field);
				FpMul(R2, Y1, P, R3, R4, ref T1, Field);
				FpSub(R1, T1, P, ref Y3);
			}

			SBMath.__Global.LDestroy(ref T1);
			SBMath.__Global.LDestroy(ref T2);
			SBMath.__Global.LDestroy(ref T3);
			SBMath.__Global.LDestroy(ref R1);
			SBMath.__Global.LDestroy(ref R2);
			SBMath.__Global.LDestroy(ref R3);
			SBMath.__Global.LDestroy(ref R4);
		}

		/// <summary>
		/// Computes n·(x1,y1) from left to right with a projective accumulator (U,V,W) and converts
		/// it to affine at the end. For n = 5 (binary 101): bit 2 adds and doubles to 2P, bit 1
		/// only doubles to 4P, and bit 0 adds to give 5P. For n = 0 the loop does nothing and the
		/// result is infinity.
		/// </summary>
		public static void ECPFpExpJA(TLInt x1, TLInt y1, TLInt P, TLInt A, TLInt n, ref TLInt xr, ref TLInt yr, int Field)
		{
			TLInt U = default(TLInt);
			TLInt V = default(TLInt);
			TLInt W = default(TLInt);
			TLInt R1 = default(TLInt);
			TLInt R2 = default(TLInt);
			TLInt R3 = default(TLInt);
			SBMath.__Global.LCreate(out U);
			SBMath.__Global.LCreate(out V);
			SBMath.__Global.LCreate(out W);
			SBMath.__Global.LCreate(out R1);
			SBMath.__Global.LCreate(out R2);
			SBMath.__Global.LCreate(out R3);

			// Computes A + 3 and checks it for zero, so a4l is true exactly when A ≡ -3 mod P. In
			// that case the doubling without A is used.
			FpInt(ref U, P, 3);
			FpAdd(A, U, P, ref U);
			var a4l = FpIsZero(U, P);
			// U starts with Length 0, so the accumulator begins at infinity. V and W are not read
			// until the first addition copies in the base point.
			U.Length = 0;

			// Each bit from the top down to bit 1 is added if set and then followed by a doubling.
			// Bit 0 is handled after the loop, so no extra doubling comes after the last addition.
			for (var i = (int)(SBMath.__Global.LBitCount(n) - 1); i >= 1; i--)
			{
				if (SBMath.__Global.LBitSet(n, i))
				{
					ECPFpJAAdd(U, V, W, x1, y1, P, ref R1, ref R2, ref R3, Field);
				}
				else
				{
					SBMath.__Global.LCopy(ref R1, U);
					SBMath.__Global.LCopy(ref R2, V);
					SBMath.__Global.LCopy(ref R3, W);
				}

				if (a4l)
				{
					ECPFpJDouble(R1, R2, R3, P, ref U, ref V, ref W, Field);
				}
				else
				{
					ECPFpJDouble(R1, R2, R3, P, A, ref U, ref V, ref W, Field);
				}
			}

			if (SBMath.__Global.LBitSet(n, 0))
			{
				ECPFpJAAdd(U, V, W, x1, y1, P, ref R1, ref R2, ref R3, Field);
				SBMath.__Global.LCopy(ref U, R1);
				SBMath.__Global.LCopy(ref V, R2);
				SBMath.__Global.LCopy(ref W, R3);
			}


			// Infinity is reported as xr with Length 0 and yr set to zero. Any other result goes
			// through one inversion in ECPFpJ2A.
			if (U.Length == 0 || FpIsZero(W, P))
			{
				xr.Length = 0;
				FpZero(ref yr, P);
				return;
			}
			else
			{
				ECPFpJ2A(U, V, W, P, ref xr, ref yr, Field);
			}

			SBMath.__Global.LDestroy(ref U);
			SBMath.__Global.LDestroy(ref V);
			SBMath.__Global.LDestroy(ref W);
			SBMath.__Global.LDestroy(ref R1);
			SBMath.__Global.LDestroy(ref R2);
			SBMath.__Global.LDestroy(ref R3);


		}

		/// <summary>
		/// Uses the same double-and-add schedule as ECPFpExpJA, but on affine points, so every step
		/// pays for a field division. An infinite result comes back as xr with Length 0, carried
		/// over from U.
		/// </summary>
		public static void ECPFpExp(TLInt x1, TLInt y1, TLInt P, TLInt A, TLInt n, ref TLInt xr, ref TLInt yr, int Field)
		{
			TLInt U = default(TLInt);
			TLInt V = default(TLInt);
			TLInt R1 = default(TLInt);
			TLInt R2 = default(TLInt);
			SBMath.__Global.LCreate(out U);
			SBMath.__Global.LCreate(out V);
			SBMath.__Global.LCreate(out R1);
			SBMath.__Global.LCreate(out R2);

			U.Length = 0;

			for (var i = (int)(SBMath.__Global.LBitCount(n) - 1); i >= 1; i--)
			{
				if (SBMath.__Global.LBitSet(n, i))
				{
					ECPFpAdd(U, V, x1, y1, P, A, ref R1, ref R2, Field);
				}
				else
				{
					SBMath.__Global.LCopy(ref R1, U);
					SBMath.__Global.LCopy(ref R2, V);
				}
				ECPFpDouble(R1, R2, P, A, ref U, ref V, Field);
			}

			if (SBMath.__Global.LBitSet(n, 0))
			{
				ECPFpAdd(U, V, x1, y1, P, A, ref R1, ref R2, Field);
				SBMath.__Global.LCopy(ref U, R1);
				SBMath.__Global.LCopy(ref V, R2);
			}
			SBMath.__Global.LCopy(ref xr, U);
			SBMath.__Global.LCopy(ref yr, V);

			SBMath.__Global.LDestroy(ref U);
			SBMath.__Global.LDestroy(ref V);
			SBMath.__Global.LDestroy(ref R1);
			SBMath.__Global.LDestroy(ref R2);
		}

		/// <summary>
		/// Converts (X,Y,Z) to x = X/Z^2 and y = Y/Z^3 with a single inversion.
		/// </summary>
		public static void ECPFpJ2A(TLInt X, TLInt Y, TLInt Z, TLInt P, ref TLInt xr, ref TLInt yr, int Field)
		{
			TLInt U = default(TLInt);
			TLInt V = default(TLInt);
			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			SBMath.__Global.LCreate(out U);
			SBMath.__Global.LCreate(out V);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);

			FpInv(Z, P, ref U, Field);
			FpSqr(U, P, T1, T2, ref V, Field);
			// xr briefly holds Z^-3 for computing yr. It must be overwritten with X·Z^-2 only
			// after yr is done, so these lines cannot be reordered.
			FpMul(U, V, P, T1, T2, ref xr, Field);
			FpMul(Y, xr, P, T1, T2, ref yr, Field);
			FpMul(X, V, P, T1, T2, ref xr, Field);

			SBMath.__Global.LDestroy(ref U);
			SBMath.__Global.LDestroy(ref V);
			SBMath.__Global.LDestroy(ref T1);
			SBMath.__Global.LDestroy(ref T2);
		}

		/// <summary>
		/// Both sides are reduced and padded before FpCmp, which compares P.Length words. X and Y
		/// have to be given at that same width.
		/// </summary>
		public static bool ECPFpPointOnCurve(TLInt X, TLInt Y, TLInt A, TLInt B, TLInt P, int Field)
		{
			TLInt Tmp1 = default(TLInt);
			TLInt Tmp2 = default(TLInt);
			TLInt Tmp3 = default(TLInt);
			TLInt Tmp4 = default(TLInt);
			SBMath.__Global.LCreate(out Tmp1);
			SBMath.__Global.LCreate(out Tmp2);
			SBMath.__Global.LCreate(out Tmp3);
			SBMath.__Global.LCreate(out Tmp4);

			/// compute value1 = X^3 + A*x + B mod P ---------------------------------------------------

			try
			{
				FpSqr(X, P, Tmp2, Tmp3, ref Tmp1, Field);
				FpMul(Tmp1, X, P, Tmp2, Tmp3, ref Tmp4, Field);
				FpMul(X, A, P, Tmp2, Tmp3, ref Tmp1, Field);
				FpAdd(Tmp1, Tmp4, P, ref Tmp1);
				FpAdd(Tmp1, B, P, ref Tmp1);

				/// compute value2 = Y^2 mod P ---------------------------------------------------------------

				FpSqr(Y, P, Tmp2, Tmp3, ref Tmp4, Field);

				/// both values must be equal --------------------------------------------------------------

				return __Global.FpCmp(Tmp1, Tmp4, P) == 0;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Tmp1);
				SBMath.__Global.LDestroy(ref Tmp2);
				SBMath.__Global.LDestroy(ref Tmp3);
				SBMath.__Global.LDestroy(ref Tmp4);
			}
		}

		/// <summary>
		/// Doubles an affine point on y^2 + xy = x^3 + a·x^2 + b using λ = x + y/x, x3 = λ^2 + λ +
		/// a and y3 = x^2 + λ·x3 + x3. A zero x gives a vertical tangent, so the result is
		/// infinity.
		/// </summary>
		public static void ECPF2mPDouble(TLInt x1, TLInt y1, TLInt a, TLInt b, TLInt P, ref TLInt x3, ref TLInt y3, int Field)
		{
			if (x1.Length == 0 || F2mPIsZero(x1, P))
			{
				x3.Length = 0;
				return;
			}

			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt T3 = default(TLInt);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out T3);

			F2mPDiv(y1, x1, P, ref T1);
			F2mPAdd(x1, T1, P, ref T1);
			F2mPSqr(T1, P, ref T2, Field);
			F2mPAdd(T1, T2, P, ref x3);
			F2mPAdd(x3, a, P, ref x3);
			F2mPSqr(x1, P, ref y3, Field);
			F2mPMul(T1, x3, P, ref T3, ref T2, Field);
			F2mPAdd(y3, T2, P, ref y3);
			F2mPAdd(y3, x3, P, ref y3);

			SBMath.__Global.LDestroy(ref T1);
			SBMath.__Global.LDestroy(ref T2);
			SBMath.__Global.LDestroy(ref T3);
		}

		/// <summary>
		/// Adds distinct affine binary-curve points with λ = (y1 + y2)/(x1 + x2), x3 = λ^2 + λ + x1
		/// + x2 + a and y3 = λ(x1 + x3) + x3 + y1. Infinity on either side returns the other point.
		/// </summary>
		public static void ECPF2mPAdd(TLInt x1, TLInt y1, TLInt x2, TLInt y2, TLInt a, TLInt b, TLInt P, ref TLInt x3, ref TLInt y3, int Field)
		{
			if (x2.Length == 0)
			{
				SBMath.__Global.LCopy(ref x3, x1);
				SBMath.__Global.LCopy(ref y3, y1);
				return;
			}
			if (x1.Length == 0)
			{
				SBMath.__Global.LCopy(ref x3, x2);
				SBMath.__Global.LCopy(ref y3, y2);
				return;
			}

			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt T3 = default(TLInt);
			TLInt T4 = default(TLInt);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out T3);
			SBMath.__Global.LCreate(out T4);

			// On this curve the negative of (x, y) is (x, x + y). So equal x with a different y is
			// treated as P + (-P), which is infinity.
			if (F2mPCmp(x1, x2, P) == 0)
			{
				if (F2mPCmp(y1, y2, P) == 0)
				{
					ECPF2mPDouble(x1, y1, a, b, P, ref x3, ref y3, Field);
				}
				else
				{
					x3.Length = 0;
				}
			}
			else
			{
				F2mPAdd(x1, x2, P, ref T1);
				F2mPAdd(y1, y2, P, ref T2);
				F2mPDiv(T2, T1, P, ref T3);
				F2mPSqr(T3, P, ref x3, Field);
				F2mPAdd(x3, T3, P, ref x3);
				F2mPAdd(x3, T1, P, ref x3);
				F2mPAdd(x3, a, P, ref x3);
				F2mPAdd(x1, x3, P, ref T1);
				F2mPMul(T3, T1, P, ref T4, ref y3, Field);
				F2mPAdd(y3, x3, P, ref y3);
				F2mPAdd(y3, y1, P, ref y3);
			}

			SBMath.__Global.LDestroy(ref T1);
			SBMath.__Global.LDestroy(ref T2);
			SBMath.__Global.LDestroy(ref T3);
			SBMath.__Global.LDestroy(ref T4);
		}

		/// <summary>
		/// Doubles (X1,Y1,Z1), where x = X/Z and y = Y/Z^2 as ECPF2mPLD2A shows. Z3 = X^2·Z^2, X3 =
		/// X^4 + b·Z^4 and Y3 = b·Z^4·Z3 + X3(a·Z3 + Y^2 + b·Z^4).
		/// </summary>
		public static void ECPF2mPLDDouble(TLInt X1, TLInt Y1, TLInt Z1, TLInt a, TLInt b, TLInt P, ref TLInt X3, ref TLInt Y3, ref TLInt Z3, int Field)
		{
			if (X1.Length == 0)
			{
				X3.Length = 0;
				return;
			}

			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt T3 = default(TLInt);
			TLInt T4 = default(TLInt);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out T3);
			SBMath.__Global.LCreate(out T4);

			F2mPSqr(Z1, P, ref T2, Field);
			F2mPSqr(X1, P, ref T3, Field);
			F2mPMul(T2, T3, P, ref T4, ref Z3, Field);
			F2mPSqr(T3, P, ref X3, Field);
			F2mPSqr(T2, P, ref T1, Field);
			F2mPMul(b, T1, P, ref T4, ref T3, Field);
			F2mPAdd(X3, T3, P, ref X3);
			F2mPSqr(Y1, P, ref T2, Field);
			// For a = 1 the multiplication by a is replaced by a plain addition, and for a = 0 the
			// term is dropped.
			if (F2mPIsOne(a, P))
			{
				F2mPAdd(T2, Z3, P, ref T2);
			}
			else if (!F2mPIsZero(a, P))
			{
				F2mPMul(a, Z3, P, ref T4, ref T1, Field);
				F2mPAdd(T2, T1, P, ref T2);
			}
			F2mPAdd(T2, T3, P, ref T2);
			F2mPMul(X3, T2, P, ref T4, ref Y3, Field);
			F2mPMul(T3, Z3, P, ref T4, ref T2, Field);
			F2mPAdd(Y3, T2, P, ref Y3);

			SBMath.__Global.LDestroy(ref T1);
			SBMath.__Global.LDestroy(ref T2);
			SBMath.__Global.LDestroy(ref T3);
			SBMath.__Global.LDestroy(ref T4);
		}

		/// <summary>
		/// Adds a projective point and an affine point. It builds B = X1 + x2·Z1, C = Z1·B and A =
		/// Y1 + y2·Z1^2, then Z3 = C^2, X3 = A^2 + C·A + B^2(C + a·Z1^2) and Y3 = (x2·Z3 + X3)(C·A
		/// + Z3) + (x2 + y2)·Z3^2.
		/// </summary>
		public static void ECPF2mPLDAAdd(TLInt X1, TLInt Y1, TLInt Z1, TLInt x2, TLInt y2, TLInt a, TLInt b, TLInt P, ref TLInt X3, ref TLInt Y3, ref TLInt Z3, int Field)
		{
			if (x2.Length == 0)
			{
				SBMath.__Global.LCopy(ref X3, X1);
				SBMath.__Global.LCopy(ref Y3, Y1);
				SBMath.__Global.LCopy(ref Z3, Z1);
				return;
			}
			if (X1.Length == 0)
			{
				SBMath.__Global.LCopy(ref X3, x2);
				SBMath.__Global.LCopy(ref Y3, y2);
				F2mPOne(ref Z3, P);
				return;
			}

			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt T3 = default(TLInt);
			TLInt T4 = default(TLInt);
			TLInt T5 = default(TLInt);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out T3);
			SBMath.__Global.LCreate(out T4);
			SBMath.__Global.LCreate(out T5);

			F2mPMul(x2, Z1, P, ref T5, ref T1, Field);
			F2mPSqr(Z1, P, ref T2, Field);
			F2mPAdd(T1, X1, P, ref X3);

			F2mPMul(Z1, X3, P, ref T5, ref T1, Field);
			F2mPMul(T2, y2, P, ref T5, ref T3, Field);
			F2mPAdd(Y1, T3, P, ref Y3);
			// B = 0 means the x values are equal. With A = 0 as well the points are equal, and
			// (x2, y2, 1) is doubled. Otherwise the sum is infinity.
			if (F2mPIsZero(X3, P))
			{
				if (F2mPIsZero(Y3, P))
				{
					F2mPOne(ref T1, P);
					ECPF2mPLDDouble(x2, y2, T1, a, b, P, ref X3, ref Y3, ref Z3, Field);

				}
				else
				{
					X3.Length = 0;
				}
			}
			else
			{
				F2mPSqr(T1, P, ref Z3, Field);
				F2mPMul(T1, Y3, P, ref T5, ref T3, Field);

				// For a = 1 the multiplication by a is replaced by a plain addition, and for a = 0
				// the term is dropped.
				if (F2mPIsOne(a, P))
				{
					F2mPAdd(T1, T2, P, ref T1);
				}
				else if (!F2mPIsZero(a, P))
				{
					F2mPMul(T2, a, P, ref T5, ref T4, Field);
					F2mPAdd(T1, T4, P, ref T1);
				}

				F2mPSqr(X3, P, ref T2, Field);
				F2mPMul(T1, T2, P, ref T5, ref X3, Field);
				F2mPSqr(Y3, P, ref T2, Field);
				F2mPAdd(X3, T2, P, ref X3);
				F2mPAdd(X3, T3, P, ref X3);
				F2mPMul(x2, Z3, P, ref T5, ref T2, Field);
				F2mPAdd(T2, X3, P, ref T2);
				F2mPSqr(Z3, P, ref T1, Field);
				F2mPAdd(T3, Z3, P, ref T3);
				F2mPMul(T2, T3, P, ref T5, ref Y3, Field);
				F2mPAdd(x2, y2, P, ref T2);
				F2mPMul(T1, T2, P, ref T5, ref T3, Field);
				F2mPAdd(Y3, T3, P, ref Y3);
			}

			SBMath.__Global.LDestroy(ref T1);
			SBMath.__Global.LDestroy(ref T2);
			SBMath.__Global.LDestroy(ref T3);
			SBMath.__Global.LDestroy(ref T4);
			SBMath.__Global.LDestroy(ref T5);
		}

		/// <summary>
		/// Binary-field counterpart of ECPFpExpJA. It uses the same bit schedule, starts the
		/// accumulator at infinity, and makes one conversion to affine at the end.
		/// </summary>
		public static void ECPF2mPExpLDA(TLInt x1, TLInt y1, TLInt a, TLInt b, TLInt P, TLInt n, ref TLInt xr, ref TLInt yr, int Field)
		{
			TLInt X = default(TLInt);
			TLInt Y = default(TLInt);
			TLInt Z = default(TLInt);
			TLInt R1 = default(TLInt);
			TLInt R2 = default(TLInt);
			TLInt R3 = default(TLInt);
			SBMath.__Global.LCreate(out X);
			SBMath.__Global.LCreate(out Y);
			SBMath.__Global.LCreate(out Z);
			SBMath.__Global.LCreate(out R1);
			SBMath.__Global.LCreate(out R2);
			SBMath.__Global.LCreate(out R3);

			X.Length = 0;

			for (var i = (int)(SBMath.__Global.LBitCount(n) - 1); i >= 1; i--)
			{
				if (SBMath.__Global.LBitSet(n, i))
				{
					ECPF2mPLDAAdd(X, Y, Z, x1, y1, a, b, P, ref R1, ref R2, ref R3, Field);
				}
				else
				{
					SBMath.__Global.LCopy(ref R1, X);
					SBMath.__Global.LCopy(ref R2, Y);
					SBMath.__Global.LCopy(ref R3, Z);
				}

				ECPF2mPLDDouble(R1, R2, R3, a, b, P, ref X, ref Y, ref Z, Field);

			}

			if (SBMath.__Global.LBitSet(n, 0))
			{
				ECPF2mPLDAAdd(X, Y, Z, x1, y1, a, b, P, ref R1, ref R2, ref R3, Field);
				SBMath.__Global.LCopy(ref X, R1);
				SBMath.__Global.LCopy(ref Y, R2);
				SBMath.__Global.LCopy(ref Z, R3);
			}


			// Infinity is reported as xr with Length 0 and yr cleared, so no inversion of a zero Z
			// is attempted.
			if (X.Length == 0 || FpIsZero(Z, P))
			{
				xr.Length = 0;
				F2mPZero(ref yr, P);
				return;
			}
			else
			{
				ECPF2mPLD2A(X, Y, Z, P, ref xr, ref yr, Field);
			}


			SBMath.__Global.LDestroy(ref X);
			SBMath.__Global.LDestroy(ref Y);
			SBMath.__Global.LDestroy(ref Z);
			SBMath.__Global.LDestroy(ref R1);
			SBMath.__Global.LDestroy(ref R2);
			SBMath.__Global.LDestroy(ref R3);
		}

		/// <summary>
		/// Affine double-and-add on the binary curve, with one division in every add and every
		/// double. Bit 0 is added after the loop, so no doubling follows it.
		/// </summary>
		public static void ECPF2mPExp(TLInt x1, TLInt y1, TLInt a, TLInt b, TLInt P, TLInt n, ref TLInt xr, ref TLInt yr, int Field)
		{
			TLInt X = default(TLInt);
			TLInt Y = default(TLInt);
			TLInt R1 = default(TLInt);
			TLInt R2 = default(TLInt);
			SBMath.__Global.LCreate(out X);
			SBMath.__Global.LCreate(out Y);
			SBMath.__Global.LCreate(out R1);
			SBMath.__Global.LCreate(out R2);

			X.Length = 0;

			for (var i = (int)(SBMath.__Global.LBitCount(n) - 1); i >= 1; i--)
			{
				if (SBMath.__Global.LBitSet(n, i))
				{
					ECPF2mPAdd(X, Y, x1, y1, a, b, P, ref R1, ref R2, Field);
				}
				else
				{
					SBMath.__Global.LCopy(ref R1, X);
					SBMath.__Global.LCopy(ref R2, Y);
				}

				ECPF2mPDouble(R1, R2, a, b, P, ref X, ref Y, Field);

			}
			if (SBMath.__Global.LBitSet(n, 0))
			{
				ECPF2mPAdd(X, Y, x1, y1, a, b, P, ref R1, ref R2, Field);
				SBMath.__Global.LCopy(ref X, R1);
				SBMath.__Global.LCopy(ref Y, R2);
			}

			SBMath.__Global.LCopy(ref xr, X);
			SBMath.__Global.LCopy(ref yr, Y);

			SBMath.__Global.LDestroy(ref X);
			SBMath.__Global.LDestroy(ref Y);
			SBMath.__Global.LDestroy(ref R1);
			SBMath.__Global.LDestroy(ref R2);
		}

		/// <summary>
		/// Converts (X,Y,Z) to x = X/Z and y = Y/Z^2, using one inversion and one squaring of that
		/// inverse.
		/// </summary>
		public static void ECPF2mPLD2A(TLInt X, TLInt Y, TLInt Z, TLInt P, ref TLInt xr, ref TLInt yr, int Field)
		{
			TLInt Tmp1 = default(TLInt);
			TLInt Tmp2 = default(TLInt);
			TLInt Tmp3 = default(TLInt);
			SBMath.__Global.LCreate(out Tmp1);
			SBMath.__Global.LCreate(out Tmp2);
			SBMath.__Global.LCreate(out Tmp3);

			F2mPInv(Z, P, ref Tmp1);
			F2mPSqr(Tmp1, P, ref Tmp2, Field);
			F2mPMul(X, Tmp1, P, ref Tmp3, ref xr, Field);
			F2mPMul(Y, Tmp2, P, ref Tmp3, ref yr, Field);

			SBMath.__Global.LDestroy(ref Tmp1);
			SBMath.__Global.LDestroy(ref Tmp2);
			SBMath.__Global.LDestroy(ref Tmp3);

		}

		/// <summary>
		/// Uses F2mPCmp over P.Length words, so X and Y must already be reduced and padded to that
		/// width.
		/// </summary>
		public static bool ECPF2mPPointOnCurve(TLInt X, TLInt Y, TLInt A, TLInt B, TLInt P, int Field)
		{
			TLInt Tmp1 = default(TLInt);
			TLInt Tmp2 = default(TLInt);
			TLInt Tmp3 = default(TLInt);
			TLInt Tmp4 = default(TLInt);
			SBMath.__Global.LCreate(out Tmp1);
			SBMath.__Global.LCreate(out Tmp2);
			SBMath.__Global.LCreate(out Tmp3);
			SBMath.__Global.LCreate(out Tmp4);

			/// compute value1 = X^3 + A*X^2 + B mod P
			/// ---------------------------------------

			try
			{
				F2mPSqr(X, P, ref Tmp1, Field);
				F2mPMul(Tmp1, A, P, ref Tmp2, ref Tmp3, Field);
				F2mPMul(Tmp1, X, P, ref Tmp2, ref Tmp4, Field);
				F2mPAdd(Tmp3, Tmp4, P, ref Tmp1);
				F2mPAdd(Tmp1, B, P, ref Tmp1);

				/// compute value2 = Y^2 + X*Y mod P
				/// --------------------------------

				F2mPSqr(Y, P, ref Tmp4, Field);
				F2mPMul(Y, X, P, ref Tmp2, ref Tmp3, Field);
				F2mPAdd(Tmp3, Tmp4, P, ref Tmp4);

				/// both values must be equal --------------------------------------------------------------

				return F2mPCmp(Tmp1, Tmp4, P) == 0;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Tmp1);
				SBMath.__Global.LDestroy(ref Tmp2);
				SBMath.__Global.LDestroy(ref Tmp3);
				SBMath.__Global.LDestroy(ref Tmp4);
			}
		}

		/// <summary>
		/// Reduces a product of up to 12 words by adding the low six words to three terms made from
		/// repeated high words. The result is then brought below P by subtraction. The words from
		/// A.Length up to word 11 are zeroed first, so a short product reads zeros for its missing
		/// words.
		/// </summary>
		internal static void NISTP192MOD(ref TLInt A, TLInt P, TLInt Tmp1, TLInt Tmp2)
		{
			{
				var stop = 12;
				for (var i = A.Length + 1; i <= stop; i++)
				{
					A.Digits[i - 1] = 0;
				}
			}
			Tmp1.Digits[0] = A.Digits[0];
			Tmp1.Digits[1] = A.Digits[1];
			Tmp1.Digits[2] = A.Digits[2];
			Tmp1.Digits[3] = A.Digits[3];
			Tmp1.Digits[4] = A.Digits[4];
			Tmp1.Digits[5] = A.Digits[5];
			Tmp1.Length = 6;

			Tmp2.Digits[0] = A.Digits[6];
			Tmp2.Digits[1] = A.Digits[7];
			Tmp2.Digits[2] = A.Digits[6];
			Tmp2.Digits[3] = A.Digits[7];
			Tmp2.Length = 4;
			// Each addition can carry into a seventh word. The trimming below removes any top
			// words that are zero.
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = A.Digits[8];
			Tmp2.Digits[3] = A.Digits[9];
			Tmp2.Digits[4] = A.Digits[8];
			Tmp2.Digits[5] = A.Digits[9];
			Tmp2.Length = 6;
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[10];
			Tmp2.Digits[1] = A.Digits[11];
			Tmp2.Digits[2] = A.Digits[10];
			Tmp2.Digits[3] = A.Digits[11];
			Tmp2.Digits[4] = A.Digits[10];
			Tmp2.Digits[5] = A.Digits[11];
			Tmp2.Length = 6;
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			{
				// Dropping top words that are zero lets LGreater compare actual magnitudes against
				// P.
				var index = Tmp1.Length;
				while (index > 0 && Tmp1.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp1.Length = index;
			}
			while (SBMath.__Global.LGreater(Tmp1, P))
			{
				SBMath.__Global.LSub(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LCopy(ref A, Tmp1);
		}

		/// <summary>
		/// Works on 14 words: the low seven, plus two terms built from words 7 to 13, minus two
		/// further terms. Before each subtraction P is added if the term is larger, so the unsigned
		/// LSub never goes below zero.
		/// </summary>
		internal static void NISTP224MOD(ref TLInt A, TLInt P, TLInt Tmp1, TLInt Tmp2)
		{
			{
				var stop = 14;
				for (var i = A.Length + 1; i <= stop; i++)
				{
					A.Digits[i - 1] = 0;
				}
			}
			Tmp1.Length = 7;
			Tmp2.Length = 7;

			Tmp1.Digits[0] = A.Digits[0];
			Tmp1.Digits[1] = A.Digits[1];
			Tmp1.Digits[2] = A.Digits[2];
			Tmp1.Digits[3] = A.Digits[3];
			Tmp1.Digits[4] = A.Digits[4];
			Tmp1.Digits[5] = A.Digits[5];
			Tmp1.Digits[6] = A.Digits[6];

			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[7];
			Tmp2.Digits[4] = A.Digits[8];
			Tmp2.Digits[5] = A.Digits[9];
			Tmp2.Digits[6] = A.Digits[10];

			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			// Words 0 to 2 of Tmp2 are still zero from the first term, so only words 3 to 6 need
			// to be rewritten.
			Tmp2.Digits[3] = A.Digits[11];
			Tmp2.Digits[4] = A.Digits[12];
			Tmp2.Digits[5] = A.Digits[13];
			Tmp2.Digits[6] = 0;

			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[7];
			Tmp2.Digits[1] = A.Digits[8];
			Tmp2.Digits[2] = A.Digits[9];
			Tmp2.Digits[3] = A.Digits[10];
			Tmp2.Digits[4] = A.Digits[11];
			Tmp2.Digits[5] = A.Digits[12];
			Tmp2.Digits[6] = A.Digits[13];

			{
				var index = Tmp2.Length;
				while (index > 0 && Tmp2.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp2.Length = index;
			}
			if (SBMath.__Global.LGreater(Tmp2, Tmp1))
			{
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[11];
			Tmp2.Digits[1] = A.Digits[12];
			Tmp2.Digits[2] = A.Digits[13];
			Tmp2.Digits[3] = 0;
			Tmp2.Digits[4] = 0;
			Tmp2.Digits[5] = 0;
			Tmp2.Digits[6] = 0;

			{
				// Only the first three words of this term can be non-zero, so the trimming starts
				// at word 3 instead of word 7.
				var index = 3;
				while (index > 0 && Tmp2.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp2.Length = index;
			}
			if (SBMath.__Global.LGreater(Tmp2, Tmp1))
			{
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);


			{
				var index = Tmp1.Length;
				while (index > 0 && Tmp1.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp1.Length = index;
			}
			while (SBMath.__Global.LGreater(Tmp1, P))
			{
				SBMath.__Global.LSub(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LCopy(ref A, Tmp1);
		}

		/// <summary>
		/// Works on 16 words: the low eight, plus two high-word terms that are each added twice,
		/// plus two more added terms, minus four terms. Each subtraction is preceded by adding P
		/// when the term is larger than the running sum.
		/// </summary>
		internal static void NISTP256MOD(ref TLInt A, TLInt P, TLInt Tmp1, TLInt Tmp2)
		{
			{
				var stop = 16;
				for (var i = A.Length + 1; i <= stop; i++)
				{
					A.Digits[i - 1] = 0;
				}
			}
			Tmp1.Length = 8;
			Tmp2.Length = 8;

			Tmp1.Digits[0] = A.Digits[0];
			Tmp1.Digits[1] = A.Digits[1];
			Tmp1.Digits[2] = A.Digits[2];
			Tmp1.Digits[3] = A.Digits[3];
			Tmp1.Digits[4] = A.Digits[4];
			Tmp1.Digits[5] = A.Digits[5];
			Tmp1.Digits[6] = A.Digits[6];
			Tmp1.Digits[7] = A.Digits[7];

			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[11];
			Tmp2.Digits[4] = A.Digits[12];
			Tmp2.Digits[5] = A.Digits[13];
			Tmp2.Digits[6] = A.Digits[14];
			Tmp2.Digits[7] = A.Digits[15];

			// Adding the same Tmp2 twice adds two times that term.
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			// Words 0 to 2 are still zero from the previous term.
			Tmp2.Digits[3] = A.Digits[12];
			Tmp2.Digits[4] = A.Digits[13];
			Tmp2.Digits[5] = A.Digits[14];
			Tmp2.Digits[6] = A.Digits[15];
			Tmp2.Digits[7] = 0;

			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[8];
			Tmp2.Digits[1] = A.Digits[9];
			Tmp2.Digits[2] = A.Digits[10];
			Tmp2.Digits[3] = 0;
			Tmp2.Digits[4] = 0;
			Tmp2.Digits[5] = 0;
			Tmp2.Digits[6] = A.Digits[14];
			Tmp2.Digits[7] = A.Digits[15];

			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[9];
			Tmp2.Digits[1] = A.Digits[10];
			Tmp2.Digits[2] = A.Digits[11];
			Tmp2.Digits[3] = A.Digits[13];
			Tmp2.Digits[4] = A.Digits[14];
			Tmp2.Digits[5] = A.Digits[15];
			Tmp2.Digits[6] = A.Digits[13];
			Tmp2.Digits[7] = A.Digits[8];

			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[11];
			Tmp2.Digits[1] = A.Digits[12];
			Tmp2.Digits[2] = A.Digits[13];
			Tmp2.Digits[3] = 0;
			Tmp2.Digits[4] = 0;
			Tmp2.Digits[5] = 0;
			Tmp2.Digits[6] = A.Digits[8];
			Tmp2.Digits[7] = A.Digits[10];

			{
				var index = 8;
				while (index > 0 && Tmp2.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp2.Length = index;
			}
			if (SBMath.__Global.LGreater(Tmp2, Tmp1))
			{
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[12];
			Tmp2.Digits[1] = A.Digits[13];
			Tmp2.Digits[2] = A.Digits[14];
			Tmp2.Digits[3] = A.Digits[15];
			Tmp2.Digits[4] = 0;
			Tmp2.Digits[5] = 0;
			Tmp2.Digits[6] = A.Digits[9];
			Tmp2.Digits[7] = A.Digits[11];

			{
				var index = 8;
				while (index > 0 && Tmp2.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp2.Length = index;
			}
			if (SBMath.__Global.LGreater(Tmp2, Tmp1))
			{
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[13];
			Tmp2.Digits[1] = A.Digits[14];
			Tmp2.Digits[2] = A.Digits[15];
			Tmp2.Digits[3] = A.Digits[8];
			Tmp2.Digits[4] = A.Digits[9];
			Tmp2.Digits[5] = A.Digits[10];
			Tmp2.Digits[6] = 0;
			Tmp2.Digits[7] = A.Digits[12];

			{
				var index = 8;
				while (index > 0 && Tmp2.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp2.Length = index;
			}
			if (SBMath.__Global.LGreater(Tmp2, Tmp1))
			{
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[14];
			Tmp2.Digits[1] = A.Digits[15];
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[9];
			Tmp2.Digits[4] = A.Digits[10];
			Tmp2.Digits[5] = A.Digits[11];
			Tmp2.Digits[6] = 0;
			Tmp2.Digits[7] = A.Digits[13];

			{
				var index = 8;
				while (index > 0 && Tmp2.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp2.Length = index;
			}
			if (SBMath.__Global.LGreater(Tmp2, Tmp1))
			{
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			{
				var index = Tmp1.Length;
				while (index > 0 && Tmp1.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp1.Length = index;
			}
			while (SBMath.__Global.LGreater(Tmp1, P))
			{
				SBMath.__Global.LSub(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LCopy(ref A, Tmp1);
		}

		/// <summary>
		/// Works on 24 words: the low twelve, plus one term added twice and five more added terms,
		/// minus three terms. Each subtraction adds P first when needed so that the unsigned
		/// subtraction stays non-negative.
		/// </summary>
		internal static void NISTP384MOD(ref TLInt A, TLInt P, TLInt Tmp1, TLInt Tmp2)
		{
			{
				var stop = 24;
				for (var i = A.Length + 1; i <= stop; i++)
				{
					A.Digits[i - 1] = 0;
				}
			}
			Tmp1.Length = 12;
			Tmp2.Length = 12;

			Tmp1.Digits[0] = A.Digits[0];
			Tmp1.Digits[1] = A.Digits[1];
			Tmp1.Digits[2] = A.Digits[2];
			Tmp1.Digits[3] = A.Digits[3];
			Tmp1.Digits[4] = A.Digits[4];
			Tmp1.Digits[5] = A.Digits[5];
			Tmp1.Digits[6] = A.Digits[6];
			Tmp1.Digits[7] = A.Digits[7];
			Tmp1.Digits[8] = A.Digits[8];
			Tmp1.Digits[9] = A.Digits[9];
			Tmp1.Digits[10] = A.Digits[10];
			Tmp1.Digits[11] = A.Digits[11];

			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = 0;
			Tmp2.Digits[4] = A.Digits[21];
			Tmp2.Digits[5] = A.Digits[22];
			Tmp2.Digits[6] = A.Digits[23];
			Tmp2.Digits[7] = 0;
			Tmp2.Digits[8] = 0;
			Tmp2.Digits[9] = 0;
			Tmp2.Digits[10] = 0;
			Tmp2.Digits[11] = 0;
			// Adding the same term twice gives twice its value.
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[12];
			Tmp2.Digits[1] = A.Digits[13];
			Tmp2.Digits[2] = A.Digits[14];
			Tmp2.Digits[3] = A.Digits[15];
			Tmp2.Digits[4] = A.Digits[16];
			Tmp2.Digits[5] = A.Digits[17];
			Tmp2.Digits[6] = A.Digits[18];
			Tmp2.Digits[7] = A.Digits[19];
			Tmp2.Digits[8] = A.Digits[20];
			Tmp2.Digits[9] = A.Digits[21];
			Tmp2.Digits[10] = A.Digits[22];
			Tmp2.Digits[11] = A.Digits[23];

			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[21];
			Tmp2.Digits[1] = A.Digits[22];
			Tmp2.Digits[2] = A.Digits[23];
			Tmp2.Digits[3] = A.Digits[12];
			Tmp2.Digits[4] = A.Digits[13];
			Tmp2.Digits[5] = A.Digits[14];
			Tmp2.Digits[6] = A.Digits[15];
			Tmp2.Digits[7] = A.Digits[16];
			Tmp2.Digits[8] = A.Digits[17];
			Tmp2.Digits[9] = A.Digits[18];
			Tmp2.Digits[10] = A.Digits[19];
			Tmp2.Digits[11] = A.Digits[20];

			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);


			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = A.Digits[23];
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[20];
			Tmp2.Digits[4] = A.Digits[12];
			Tmp2.Digits[5] = A.Digits[13];
			Tmp2.Digits[6] = A.Digits[14];
			Tmp2.Digits[7] = A.Digits[15];
			Tmp2.Digits[8] = A.Digits[16];
			Tmp2.Digits[9] = A.Digits[17];
			Tmp2.Digits[10] = A.Digits[18];
			Tmp2.Digits[11] = A.Digits[19];

			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);


			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = 0;
			Tmp2.Digits[4] = A.Digits[20];
			Tmp2.Digits[5] = A.Digits[21];
			Tmp2.Digits[6] = A.Digits[22];
			Tmp2.Digits[7] = A.Digits[23];
			Tmp2.Digits[8] = 0;
			Tmp2.Digits[9] = 0;
			Tmp2.Digits[10] = 0;
			Tmp2.Digits[11] = 0;
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			// Only words 0 to 7 are written here. Words 8 to 11 are still zero from the term
			// before this one.
			Tmp2.Digits[0] = A.Digits[20];
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[21];
			Tmp2.Digits[4] = A.Digits[22];
			Tmp2.Digits[5] = A.Digits[23];
			Tmp2.Digits[6] = 0;
			Tmp2.Digits[7] = 0;

			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = A.Digits[23];
			Tmp2.Digits[1] = A.Digits[12];
			Tmp2.Digits[2] = A.Digits[13];
			Tmp2.Digits[3] = A.Digits[14];
			Tmp2.Digits[4] = A.Digits[15];
			Tmp2.Digits[5] = A.Digits[16];
			Tmp2.Digits[6] = A.Digits[17];
			Tmp2.Digits[7] = A.Digits[18];
			Tmp2.Digits[8] = A.Digits[19];
			Tmp2.Digits[9] = A.Digits[20];
			Tmp2.Digits[10] = A.Digits[21];
			Tmp2.Digits[11] = A.Digits[22];

			{
				var index = 12;
				while (index > 0 && Tmp2.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp2.Length = index;
			}
			if (SBMath.__Global.LGreater(Tmp2, Tmp1))
			{
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = A.Digits[20];
			Tmp2.Digits[2] = A.Digits[21];
			Tmp2.Digits[3] = A.Digits[22];
			Tmp2.Digits[4] = A.Digits[23];
			Tmp2.Digits[5] = 0;
			Tmp2.Digits[6] = 0;
			Tmp2.Digits[7] = 0;
			Tmp2.Digits[8] = 0;
			Tmp2.Digits[9] = 0;
			Tmp2.Digits[10] = 0;
			Tmp2.Digits[11] = 0;
			{
				var index = 12;
				while (index > 0 && Tmp2.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp2.Length = index;
			}
			if (SBMath.__Global.LGreater(Tmp2, Tmp1))
			{
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			// Word 0 is still zero and word 4 still holds A.Digits[23] from the term before. After
			// words 1 to 3 are rewritten, this term has A.Digits[23] in words 3 and 4 and zero
			// elsewhere.
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[23];
			{
				var index = 12;
				while (index > 0 && Tmp2.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp2.Length = index;
			}
			if (SBMath.__Global.LGreater(Tmp2, Tmp1))
			{
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			{
				var index = Tmp1.Length;
				while (index > 0 && Tmp1.Digits[index - 1] == 0)
				{
					index--;
				}

				Tmp1.Length = index;
			}
			while (SBMath.__Global.LGreater(Tmp1, P))
			{
				SBMath.__Global.LSub(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LCopy(ref A, Tmp1);
		}

		/// <summary>
		/// Uses LMModPower for A^E mod P, then pads the result to P.Length so the other Fp helpers
		/// can read it.
		/// </summary>
		internal static void FpExp(TLInt A, TLInt E, TLInt P, ref TLInt C)
		{
			SBMath.__Global.LMModPower(A, E, P, ref C, null, null, false);

			{
				var stop = P.Length;
				for (var i = C.Length + 1; i <= stop; i++)
				{
					C.Digits[i - 1] = 0;
				}
			}

			C.Length = P.Length;
		}

		/// <summary>
		/// Steps the sequences U(k+1) = SP·U(k) - SQ·U(k-1) and V(k+1) = SP·V(k) - SQ·V(k-1) from
		/// U(0) = 0, U(1) = 1, V(0) = 2, V(1) = SP. Only the low word of K is read. For K = 2 the
		/// result is U = SP and V = SP^2 - 2·SQ.
		/// </summary>
		internal static void FpSlowLucasSequence(TLInt K, TLInt SP, TLInt SQ, TLInt P, ref TLInt U, ref TLInt V, int Field)
		{
			TLInt X1 = default(TLInt);
			TLInt X2 = default(TLInt);
			TLInt U2 = default(TLInt);
			TLInt V2 = default(TLInt);
			TLInt Tmp1 = default(TLInt);
			TLInt Tmp2 = default(TLInt);
			TLInt T3 = default(TLInt);
			TLInt T4 = default(TLInt);
			TLInt T5 = default(TLInt);
			SBMath.__Global.LCreate(out X1);
			SBMath.__Global.LCreate(out X2);
			SBMath.__Global.LCreate(out U2);
			SBMath.__Global.LCreate(out V2);
			SBMath.__Global.LCreate(out Tmp1);
			SBMath.__Global.LCreate(out Tmp2);
			SBMath.__Global.LCreate(out T3);
			SBMath.__Global.LCreate(out T4);
			SBMath.__Global.LCreate(out T5);

			FpZero(ref X1, P);
			FpOne(ref X2, P);
			FpOne(ref U2, P);
			FpAdd(U2, U2, P, ref U2);
			SBMath.__Global.LCopy(ref V2, SP);
			try
			{
				var stop = (int)K.Digits[0];

				for (var i = 2; i <= stop; i++)
				{
					FpMul(SP, X2, P, T4, T5, ref Tmp1, Field);
					FpMul(SQ, X1, P, T4, T5, ref T3, Field);
					FpSub(Tmp1, T3, P, ref Tmp1);
					FpMul(SP, V2, P, T4, T5, ref Tmp2, Field);
					FpMul(SQ, U2, P, T4, T5, ref T3, Field);
					FpSub(Tmp2, T3, P, ref Tmp2);
					SBMath.__Global.LCopy(ref X1, X2);
					SBMath.__Global.LCopy(ref X2, Tmp1);
					SBMath.__Global.LCopy(ref U2, V2);
					SBMath.__Global.LCopy(ref V2, Tmp2);
				}

				SBMath.__Global.LCopy(ref U, X2);
				SBMath.__Global.LCopy(ref V, V2);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Tmp1);
				SBMath.__Global.LDestroy(ref Tmp2);
				SBMath.__Global.LDestroy(ref X1);
				SBMath.__Global.LDestroy(ref X2);
				SBMath.__Global.LDestroy(ref U2);
				SBMath.__Global.LDestroy(ref V2);
				SBMath.__Global.LDestroy(ref T3);
				SBMath.__Global.LDestroy(ref T4);
				SBMath.__Global.LDestroy(ref T5);
			}
		}

		/// <summary>
		/// Computes U(K) and V(K) of the same sequences by binary doubling over the bits of K,
		/// starting from U(1) = 1 and V(1) = SP. Returns false when the discriminant SP^2 - 4·SQ is
		/// zero, leaving U = 1 and V = SP.
		/// </summary>
		internal static bool FpLucasSequence(TLInt K, TLInt SP, TLInt SQ, TLInt P, ref TLInt U, ref TLInt V, int Field)
		{
			var Result = false;
			TLInt D = default(TLInt);
			TLInt Tmp1 = default(TLInt);
			TLInt Tmp2 = default(TLInt);
			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			SBMath.__Global.LCreate(out D);
			SBMath.__Global.LCreate(out Tmp1);
			SBMath.__Global.LCreate(out Tmp2);
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			try
			{
				FpOne(ref U, P);
				SBMath.__Global.LCopy(ref V, SP);


				// Tmp1 holds the discriminant for the whole loop. The local variable named D is
				// only scratch space.
				FpSqr(SP, P, T1, T2, ref Tmp1, Field);
				FpAdd(SQ, SQ, P, ref T1);
				FpAdd(T1, T1, P, ref T1);
				FpSub(Tmp1, T1, P, ref Tmp1);
				if (FpIsZero(Tmp1, P))
				{
					return Result;
				}

				// The top bit of K is already covered by the starting values. Each lower bit
				// doubles the index, and a set bit then adds one more.
				for (var i = (int)(SBMath.__Global.LBitCount(K) - 2); i >= 0; --i)
				{
					// Doubling step: U(2k) = U·V and V(2k) = (V^2 + D·U^2)/2.
					FpSqr(U, P, T1, T2, ref Tmp2, Field);
					FpMul(Tmp2, Tmp1, P, T1, T2, ref D, Field);
					FpSqr(V, P, T1, T2, ref Tmp2, Field);
					FpAdd(Tmp2, D, P, ref T1);
					FpDiv2(T1, P, ref Tmp2);
					FpMul(U, V, P, T1, T2, ref D, Field);
					SBMath.__Global.LCopy(ref U, D);
					SBMath.__Global.LCopy(ref V, Tmp2);

					if (SBMath.__Global.LBitSet(K, i))
					{
						// Increment step: U(k+1) = (SP·U + V)/2 and V(k+1) = (D·U + SP·V)/2, with
						// D taken from Tmp1.
						FpMul(Tmp1, U, P, T1, T2, ref Tmp2, Field);
						FpMul(SP, V, P, T1, T2, ref D, Field);
						FpAdd(D, Tmp2, P, ref T1);
						FpDiv2(T1, P, ref D);
						FpMul(SP, U, P, T1, T2, ref Tmp2, Field);
						FpAdd(Tmp2, V, P, ref T1);
						FpDiv2(T1, P, ref Tmp2);
						SBMath.__Global.LCopy(ref U, Tmp2);
						SBMath.__Global.LCopy(ref V, D);
					}
				}
				Result = true;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref D);
				SBMath.__Global.LDestroy(ref Tmp1);
				SBMath.__Global.LDestroy(ref Tmp2);
				SBMath.__Global.LDestroy(ref T1);
				SBMath.__Global.LDestroy(ref T2);
			}
			return Result;

		}

		/// <summary>
		/// Returns true with one square root of A in C, or false with C unchanged. The method is
		/// chosen by P mod 4 or P mod 8, and each branch squares its candidate to check it. An even
		/// P matches no branch and gives false.
		/// </summary>
		internal static bool FpSqrt(TLInt A, TLInt P, ref TLInt C, int Field)
		{
			bool result = false;

			if ((P.Digits[0] & 3) == 3)
			{
				TLInt T1 = default(TLInt);
				TLInt T2 = default(TLInt);
				TLInt T3 = default(TLInt);
				TLInt T4 = default(TLInt);
				TLInt T5 = default(TLInt);
				SBMath.__Global.LCreate(out T1);
				SBMath.__Global.LCreate(out T2);
				SBMath.__Global.LCreate(out T3);
				SBMath.__Global.LCreate(out T4);
				SBMath.__Global.LCreate(out T5);

				try
				{
					SBMath.__Global.LCopy(ref T5, P);
					// For P ≡ 3 mod 4, P >> 2 is (P - 3)/4, so adding one gives the exponent (P +
					// 1)/4. With P = 7 and A = 2: 2^2 = 4, and 4^2 = 16 ≡ 2.
					SBMath.__Global.LShrEx(ref T5, 2);
					SBMath.__Global.LInc(ref T5);
					FpExp(A, T5, P, ref T1);
					FpSqr(T1, P, T2, T3, ref T4, Field);
					result = __Global.FpCmp(A, T4, P) == 0;
					if (result)
					{
						SBMath.__Global.LCopy(ref C, T1);
					}
				}
				finally
				{
					SBMath.__Global.LDestroy(ref T5);
					SBMath.__Global.LDestroy(ref T4);
					SBMath.__Global.LDestroy(ref T3);
					SBMath.__Global.LDestroy(ref T2);
					SBMath.__Global.LDestroy(ref T1);
				}
			}
			else if ((P.Digits[0] & 7) == 5)
			{
				TLInt T1 = default(TLInt);
				TLInt T2 = default(TLInt);
				TLInt T3 = default(TLInt);
				TLInt T4 = default(TLInt);
				TLInt T5 = default(TLInt);
				TLInt Tmp1 = default(TLInt);
				TLInt Tmp2 = default(TLInt);
				SBMath.__Global.LCreate(out T1);
				SBMath.__Global.LCreate(out T2);
				SBMath.__Global.LCreate(out T3);
				SBMath.__Global.LCreate(out T4);
				SBMath.__Global.LCreate(out T5);
				SBMath.__Global.LCreate(out Tmp1);
				SBMath.__Global.LCreate(out Tmp2);

				try
				{
					SBMath.__Global.LCopy(ref T5, P);
					// For P ≡ 5 mod 8, P >> 3 is (P - 5)/8. With P = 13 and A = 10: v = 20^1 ≡ 7,
					// i = 2A·v^2 ≡ 5, and the root is A·v·(i - 1) ≡ 7, since 7^2 = 49 ≡ 10.
					SBMath.__Global.LShrEx(ref T5, 3);
					FpAdd(A, A, P, ref Tmp1);
					FpExp(Tmp1, T5, P, ref T4);
					FpSqr(T4, P, T2, T3, ref T5, Field);
					FpMul(Tmp1, T5, P, T2, T3, ref Tmp2, Field);
					FpOne(ref T2, P);
					FpSub(Tmp2, T2, P, ref Tmp2);
					FpMul(Tmp2, T4, P, T2, T3, ref T5, Field);
					FpMul(T5, A, P, T2, T3, ref T4, Field);
					FpSqr(T4, P, T2, T3, ref T5, Field);
					result = __Global.FpCmp(T5, A, P) == 0;
					if (result)
					{
						SBMath.__Global.LCopy(ref C, T4);
					}
				}
				finally
				{
					SBMath.__Global.LDestroy(ref Tmp2);
					SBMath.__Global.LDestroy(ref Tmp1);
					SBMath.__Global.LDestroy(ref T5);
					SBMath.__Global.LDestroy(ref T4);
					SBMath.__Global.LDestroy(ref T3);
					SBMath.__Global.LDestroy(ref T2);
					SBMath.__Global.LDestroy(ref T1);
				}
			}
			else if ((P.Digits[0] & 3) == 1)
			{
				TLInt T1 = default(TLInt);
				TLInt T2 = default(TLInt);
				TLInt T3 = default(TLInt);
				TLInt T4 = default(TLInt);
				TLInt T5 = default(TLInt);
				TLInt Rs = default(TLInt);
				TLInt V = default(TLInt);
				TLInt S = default(TLInt);
				TLInt TmpS = default(TLInt);
				TLInt Tmp = default(TLInt);
				SBMath.__Global.LCreate(out T1);
				SBMath.__Global.LCreate(out T2);
				SBMath.__Global.LCreate(out T3);
				SBMath.__Global.LCreate(out T4);
				SBMath.__Global.LCreate(out T5);
				SBMath.__Global.LCreate(out Rs);
				SBMath.__Global.LCreate(out V);
				SBMath.__Global.LCreate(out S);
				SBMath.__Global.LCreate(out TmpS);
				SBMath.__Global.LCreate(out Tmp);

				try
				{
					// The remaining case is P ≡ 1 mod 8. Each pass takes a fresh S from LGenerate,
					// reduces it, and runs the Lucas sequences with SP = S, SQ = A and index (P +
					// 1)/2.
					do
					{
						SBMath.__Global.LGenerate(ref S, P.Length);
						FpReduce(ref S, P, T4, T5, Field);
						SBMath.__Global.LCopy(ref TmpS, A);
						SBMath.__Global.LCopy(ref Tmp, P);
						SBMath.__Global.LShr(ref Tmp);
						SBMath.__Global.LInc(ref Tmp);
						if (!FpLucasSequence(Tmp, S, TmpS, P, ref Rs, ref V, Field))
						{
							continue;
						}

						FpSqr(V, P, T4, T5, ref T1, Field);
						FpAdd(TmpS, TmpS, P, ref T3);
						FpAdd(T3, T3, P, ref T3);

						// V^2 ≡ 4A means that V/2 is a square root of A.
						if (FpCmp(T1, T3, P) == 0)
						{
							result = true;
							FpDiv2(V, P, ref C);
							break;
						}
						// U = 1 or U = -1 gives no answer, so another S is tried. Any other U
						// shows that A has no root, and the method returns false.
						if (FpIsOne(Rs, P))
						{
							continue;
						}

						FpOne(ref T4, P);
						FpAdd(Rs, T4, P, ref T3);
						if (!FpIsZero(T3, P))
						{
							result = false;
							break;
						}

					} while (true);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref T1);
					SBMath.__Global.LDestroy(ref T2);
					SBMath.__Global.LDestroy(ref T3);
					SBMath.__Global.LDestroy(ref T4);
					SBMath.__Global.LDestroy(ref T5);
					SBMath.__Global.LDestroy(ref Rs);
					SBMath.__Global.LDestroy(ref V);
					SBMath.__Global.LDestroy(ref S);
					SBMath.__Global.LDestroy(ref TmpS);
					SBMath.__Global.LDestroy(ref Tmp);
				}
			}

			return result;
		}

		/// <summary>
		/// Reduces A modulo the polynomial P in place. A copy of P shifted left is aligned with
		/// each high bit of A and XOR-ed in to clear it. With P = 1011 (k = 4) and A = 100000, the
		/// steps XOR in 101100 and then 1011, which leaves 0111, so x^5 ≡ x^2 + x + 1.
		/// </summary>
		internal static void F2mPReduceCustom(ref TLInt A, TLInt P)
		{
			TLInt T1 = default(TLInt);
			SBMath.__Global.LCreate(out T1);

			var k = (int)SBMath.__Global.LBitCount(P);

			var j = (int)SBMath.__Global.LBitCount(A) - k;
			// When A has fewer bits than P it is already reduced, and only its length is set to
			// the field width.
			if (j < 0)
			{
				A.Length = P.Length;
				return;
			}

			SBMath.__Global.LShlNum(P, T1, j);

			var stop = 1;
			// Each step clears bit index + k - 1 of A if it is set, and then shifts the aligned
			// copy of P down by one.
			for (int index = j; index >= stop; --index)
			{
				if (SBMath.__Global.LBitSet(A, index + k - 1))
				{
					var stop1 = T1.Length;
					for (var i = 1; i <= stop1; i++)
					{
						A.Digits[i - 1] = (uint)(A.Digits[i - 1] ^ T1.Digits[i - 1]);
					}
				}
				SBMath.__Global.LShrEx(ref T1, 1);
			}
			// The last alignment is P itself, which clears bit k - 1.
			if (SBMath.__Global.LBitSet(A, k - 1))
			{
				var stop1 = T1.Length;
				for (var i = 1; i <= stop1; i++)
				{
					A.Digits[i - 1] = (uint)(A.Digits[i - 1] ^ T1.Digits[i - 1]);
				}
			}
			A.Length = P.Length;
			SBMath.__Global.LDestroy(ref T1);
		}

		/// <summary>
		/// Computes the half-trace: it starts from C = A and repeats C = C^4 + A for (k - 1)
		/// &gt;&gt; 1 rounds. For a degree-163 P, k = 164 and there are 81 rounds.
		/// </summary>
		internal static void F2mPHalfTrace(TLInt A, TLInt P, ref TLInt C, int Field)
		{
			var k = (int)SBMath.__Global.LBitCount(P);
			TLInt T1 = default(TLInt);
			SBMath.__Global.LCreate(out T1);

			SBMath.__Global.LCopy(ref C, A);

			var stop = (k - 1) >> 1;
			for (int index = 1; index <= stop; index++)
			{
				F2mPSqr(C, P, ref T1, Field);
				F2mPSqr(T1, P, ref C, Field);
				F2mPAdd(C, A, P, ref C);
			}
			SBMath.__Global.LDestroy(ref T1);
		}

		/// <summary>
		/// Square-and-multiply from the left, where starting at C = A uses up the top bit of E. For
		/// E = 5 (binary 101): A, then A^2, then A^4·A = A^5. An E of 0 or 1 returns A unchanged.
		/// </summary>
		internal static void F2mPExp(TLInt A, TLInt E, TLInt P, ref TLInt C, int Field)
		{
			TLInt Tmp1 = default(TLInt);
			TLInt Tmp2 = default(TLInt);
			SBMath.__Global.LCreate(out Tmp1);
			SBMath.__Global.LCreate(out Tmp2);

			try
			{
				SBMath.__Global.LCopy(ref C, A);
				for (var i = (int)(SBMath.__Global.LBitCount(E) - 2); i >= 0; --i)
				{
					F2mPSqr(C, P, ref Tmp1, Field);
					if (SBMath.__Global.LBitSet(E, i))
					{
						F2mPMul(Tmp1, A, P, ref Tmp2, ref C, Field);
					}
					else
					{
						SBMath.__Global.LCopy(ref C, Tmp1);
					}

				}
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Tmp1);
				SBMath.__Global.LDestroy(ref Tmp2);
			}
		}

		/// <summary>
		/// Solves z^2 + z = A over GF(2^m), with m = bitcount(P) - 1. Odd m uses the half-trace and
		/// even m uses a search with random multipliers. The other solution is always z + 1.
		/// </summary>
		internal static bool F2mPSolveQE(TLInt A, TLInt P, ref TLInt C, int Field)
		{
			bool result = false;
			var index = (int)(SBMath.__Global.LBitCount(P) - 1);
			if ((index & 1) == 1)
			{
				TLInt Tmp1 = default(TLInt);
				TLInt Tmp2 = default(TLInt);
				SBMath.__Global.LCreate(out Tmp1);
				SBMath.__Global.LCreate(out Tmp2);


				try
				{
					F2mPHalfTrace(A, P, ref Tmp1, Field);
					F2mPSqr(Tmp1, P, ref Tmp2, Field);
					F2mPAdd(Tmp2, Tmp1, P, ref Tmp2);
					// The half-trace solves the equation only when A has trace zero. Squaring the
					// candidate and checking z^2 + z == A rejects every other A.
					if (F2mPCmp(A, Tmp2, P) == 0)
					{
						SBMath.__Global.LCopy(ref C, Tmp1);
						result = true;
					}
				}
				finally
				{
					SBMath.__Global.LDestroy(ref Tmp2);
					SBMath.__Global.LDestroy(ref Tmp1);
				}

			}
			else
			{
				TLInt Tmp = default(TLInt);
				SBMath.__Global.LCreate(out Tmp);

				TLInt Tmp1 = default(TLInt);
				TLInt Tmp2 = default(TLInt);
				TLInt Tmp3 = default(TLInt);
				TLInt Tmp4 = default(TLInt);
				TLInt T2 = default(TLInt);
				SBMath.__Global.LCreate(out Tmp1);
				SBMath.__Global.LCreate(out Tmp2);
				SBMath.__Global.LCreate(out Tmp3);
				SBMath.__Global.LCreate(out Tmp4);
				SBMath.__Global.LCreate(out T2);

				try
				{
					do
					{
						// Tmp is a fresh multiplier from LGenerate, reduced modulo P, and each
						// failed attempt draws a new one.
						SBMath.__Global.LGenerate(ref Tmp, P.Length);
						F2mPReduce(ref Tmp, P, Field);
						F2mPZero(ref Tmp1, P);
						SBMath.__Global.LCopy(ref T2, A);
						var stop = index - 1;
						// Over m - 1 rounds, Tmp1 becomes Tmp1^2 + Tmp·T2^2 and T2 becomes T2^2 +
						// A. At the end, T2 holds the trace of A.
						for (int i = 1; i <= stop; i++)
						{
							F2mPSqr(T2, P, ref Tmp2, Field);
							F2mPMul(Tmp, Tmp2, P, ref Tmp3, ref Tmp4, Field);
							F2mPSqr(Tmp1, P, ref Tmp3, Field);
							F2mPAdd(Tmp4, Tmp3, P, ref Tmp1);
							F2mPAdd(Tmp2, A, P, ref T2);
						}
						// A non-zero trace means the equation has no solution, so the method
						// leaves with result false.
						if (!F2mPIsZero(T2, P))
						{
							break;
						}
						F2mPSqr(Tmp1, P, ref Tmp3, Field);
						F2mPAdd(Tmp3, Tmp1, P, ref Tmp3);
						// If z^2 + z is zero, z is only 0 or 1 and gives no answer, so another
						// multiplier is tried.
						if (!F2mPIsZero(Tmp3, P))
						{
							SBMath.__Global.LCopy(ref C, Tmp1);
							result = true;
							break;
						}

					} while (true);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref T2);
					SBMath.__Global.LDestroy(ref Tmp1);
					SBMath.__Global.LDestroy(ref Tmp4);
					SBMath.__Global.LDestroy(ref Tmp3);
					SBMath.__Global.LDestroy(ref Tmp2);
					SBMath.__Global.LDestroy(ref Tmp);
				}
			}

			return result;
		}
	}
}
