// Lost functions of SBECMath, written anew: prime-field addition, subtraction and halving, and
// binary-field (polynomial basis) multiplication, squaring, division by x and the reductions
// for the NIST B-curve fields. Results are padded to the digits of P, like the unit's other
// field functions.
using System.Numerics;
using SBMath;

namespace SBECMath
{
	public partial class __Global
	{
		static void SetPadded(TLInt C, BigInteger Value, int Length)
		{
			SBMath.__Global.LFromBig(C, Value);
			if (C.Length < Length)
				C.Length = Length;
		}

		public static void FpAdd(TLInt A, TLInt B, TLInt P, ref TLInt C)
		{
			BigInteger Mod = SBMath.__Global.LToBig(P);
			SetPadded(C, (SBMath.__Global.LToBig(A) + SBMath.__Global.LToBig(B)) % Mod, P.Length);
		}

		public static void FpSub(TLInt A, TLInt B, TLInt P, ref TLInt C)
		{
			BigInteger Mod = SBMath.__Global.LToBig(P);
			BigInteger R = (SBMath.__Global.LToBig(A) - SBMath.__Global.LToBig(B)) % Mod;
			if (R.Sign < 0)
				R += Mod;
			SetPadded(C, R, P.Length);
		}

		/// <summary>C = A / 2 modulo the odd prime P.</summary>
		public static void FpDiv2(TLInt A, TLInt P, ref TLInt C)
		{
			BigInteger V = SBMath.__Global.LToBig(A);
			if (!V.IsEven)
				V += SBMath.__Global.LToBig(P);
			SetPadded(C, V >> 1, P.Length);
		}

		public static void NISTP521MOD(ref TLInt A, TLInt P, TLInt T1, TLInt T2)
		{
			SetPadded(A, SBMath.__Global.LToBig(A) % SBMath.__Global.LToBig(P), P.Length);
		}

		static int BitLength(BigInteger V)
		{
			int Result = 0;
			byte[] Bytes = V.ToByteArray();
			int Top = Bytes.Length - 1;
			while (Top > 0 && Bytes[Top] == 0)
				Top--;
			for (int b = Bytes[Top]; b != 0; b >>= 1)
				Result++;
			return (Result == 0) ? 0 : Top * 8 + Result;
		}

		static BigInteger PolyMod(BigInteger A, BigInteger P)
		{
			int PBits = BitLength(P);
			for (int ABits = BitLength(A); ABits >= PBits; ABits = BitLength(A))
				A ^= P << (ABits - PBits);
			return A;
		}

		static BigInteger PolyMul(BigInteger A, BigInteger B)
		{
			BigInteger Result = BigInteger.Zero;
			for (int i = 0; !B.IsZero; i++, B >>= 1)
				if (!B.IsEven)
					Result ^= A << i;
			return Result;
		}

		static void ReduceBy(ref TLInt A, int M, params int[] K)
		{
			BigInteger Poly = (BigInteger.One << M) | BigInteger.One;
			foreach (int k in K)
				Poly |= BigInteger.One << k;
			SetPadded(A, PolyMod(SBMath.__Global.LToBig(A), Poly), M / 32 + 1);
		}

		public static void NISTB163Reduce(ref TLInt A) { ReduceBy(ref A, 163, 7, 6, 3); }

		public static void NISTB233Reduce(ref TLInt A) { ReduceBy(ref A, 233, 74); }

		public static void NISTB283Reduce(ref TLInt A) { ReduceBy(ref A, 283, 12, 7, 5); }

		public static void NISTB409Reduce(ref TLInt A) { ReduceBy(ref A, 409, 87); }

		public static void NISTB571Reduce(ref TLInt A) { ReduceBy(ref A, 571, 10, 5, 2); }

		/// <summary>C = A * B reduced by the field polynomial P; T is scratch.</summary>
		public static void F2mPMul(TLInt A, TLInt B, TLInt P, ref TLInt T, ref TLInt C, int Field)
		{
			SBMath.__Global.LFromBig(C, PolyMul(SBMath.__Global.LToBig(A), SBMath.__Global.LToBig(B)));
			F2mPReduce(ref C, P, Field);
			if (C.Length < P.Length)
				C.Length = P.Length;
		}

		public static void F2mPSqr(TLInt A, TLInt P, ref TLInt C, int Field)
		{
			BigInteger V = SBMath.__Global.LToBig(A);
			SBMath.__Global.LFromBig(C, PolyMul(V, V));
			F2mPReduce(ref C, P, Field);
			if (C.Length < P.Length)
				C.Length = P.Length;
		}

		/// <summary>C = A / x modulo the field polynomial P.</summary>
		public static void F2mPDivX(TLInt A, TLInt P, ref TLInt C)
		{
			BigInteger V = SBMath.__Global.LToBig(A);
			if (!V.IsEven)
				V ^= SBMath.__Global.LToBig(P);
			SetPadded(C, V >> 1, P.Length);
		}
	}
}
