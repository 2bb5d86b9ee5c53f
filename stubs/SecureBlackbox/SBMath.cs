// Replacement for the lost functions of the crypto library's SBMath unit (the unit's own types,
// TLInt and EElMathException, are in FenvaRen/src/SBMath). TLInt holds little-endian 32-bit
// digits, Digits[0] lowest, Length digits in use; Sign true means not negative. The arithmetic is
// handed on to System.Numerics.BigInteger, prime tests and prime generation to BouncyCastle.
using System;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace SBMath
{
	[ComVisible(true)]
	public delegate bool TSBMathProgressFunc(object Data);

	[ComVisible(true)]
	public partial class __Global
	{
		public const int MAXDIGIT = 768;

		static readonly RandomNumberGenerator FRandom = RandomNumberGenerator.Create();

		internal static BigInteger LToBig(TLInt A)
		{
			int Len = Math.Min(Math.Max(A.Length, 0), MAXDIGIT);
			byte[] Buf = new byte[Len * 4 + 1];
			for (int i = 0; i < Len; i++)
			{
				uint D = A.Digits[i];
				Buf[i * 4] = (byte)D;
				Buf[i * 4 + 1] = (byte)(D >> 8);
				Buf[i * 4 + 2] = (byte)(D >> 16);
				Buf[i * 4 + 3] = (byte)(D >> 24);
			}
			return new BigInteger(Buf);
		}

		internal static void LFromBig(TLInt A, BigInteger Value)
		{
			A.Sign = Value.Sign >= 0;
			byte[] Buf = BigInteger.Abs(Value).ToByteArray();
			int Len = (Buf.Length + 3) / 4;
			while (Len > 1 && (Len - 1) * 4 < Buf.Length && AllZero(Buf, (Len - 1) * 4))
				Len--;
			if (Len > MAXDIGIT)
				throw new EElMathException("Number is too large");
			Array.Clear(A.Digits, 0, A.Digits.Length);
			for (int i = 0; i < Buf.Length; i++)
				A.Digits[i / 4] |= (uint)Buf[i] << (8 * (i % 4));
			A.Length = Math.Max(Len, 1);
		}

		static bool AllZero(byte[] Buf, int From)
		{
			for (int i = From; i < Buf.Length; i++)
				if (Buf[i] != 0)
					return false;
			return true;
		}

		static Org.BouncyCastle.Math.BigInteger ToBC(BigInteger Value)
		{
			return new Org.BouncyCastle.Math.BigInteger(Value.ToString());
		}

		static BigInteger FromBC(Org.BouncyCastle.Math.BigInteger Value)
		{
			return BigInteger.Parse(Value.ToString());
		}

		static void CheckProgress(TSBMathProgressFunc ProgressFunc, object Data, bool RaiseExceptionOnCancel)
		{
			if (ProgressFunc != null && !ProgressFunc(Data) && RaiseExceptionOnCancel)
				throw new EElMathException("Operation cancelled");
		}

		// A new value holds 1: callers take fresh values as one (e.g. P = Q*B + one, p - one, a
		// 2^k built by shifting a fresh value) and set zero with LZero where they need it.
		public static void LCreate(out TLInt A)
		{
			A = new TLInt();
			A.Length = 1;
			A.Digits[0] = 1;
			A.Sign = true;
		}

		public static void LDestroy(ref TLInt A)
		{
			if (A != null)
			{
				Array.Clear(A.Digits, 0, A.Digits.Length);
				A.Disposed = true;
			}
			A = null;
		}

		public static void LCopy(ref TLInt P, TLInt A)
		{
			if (ReferenceEquals(P, A))
				return;
			Array.Copy(A.Digits, P.Digits, MAXDIGIT);
			P.Length = A.Length;
			P.Sign = A.Sign;
		}

		public static void LCopy2(TLInt P, TLInt A)
		{
			LCopy(ref P, A);
		}

		public static void LZero(ref TLInt A)
		{
			LFromBig(A, BigInteger.Zero);
		}

		public static bool LNull(TLInt A)
		{
			return LToBig(A).IsZero;
		}

		public static bool LEven(TLInt A)
		{
			return (A.Length < 1) || ((A.Digits[0] & 1) == 0);
		}

		public static bool LEqual(TLInt A, TLInt B)
		{
			return LToBig(A) == LToBig(B);
		}

		public static bool LGreater(TLInt A, TLInt B)
		{
			return LToBig(A) > LToBig(B);
		}

		public static void LAdd(TLInt A, TLInt B, ref TLInt C)
		{
			LFromBig(C, LToBig(A) + LToBig(B));
		}

		public static void LAdd(TLInt A, uint B, ref TLInt C)
		{
			LFromBig(C, LToBig(A) + B);
		}

		/// <summary>C = A - B; a negative difference is stored as its magnitude with Sign false.</summary>
		public static void LSub(TLInt A, TLInt B, ref TLInt C)
		{
			LFromBig(C, LToBig(A) - LToBig(B));
		}

		public static void LSub(TLInt A, uint B, ref TLInt C)
		{
			LFromBig(C, LToBig(A) - B);
		}

		public static void LInc(ref TLInt A)
		{
			LFromBig(A, LToBig(A) + 1);
		}

		public static void LDec(ref TLInt A)
		{
			LFromBig(A, LToBig(A) - 1);
		}

		public static void LMult(TLInt A, TLInt B, ref TLInt C)
		{
			LFromBig(C, LToBig(A) * LToBig(B));
		}

		public static void LDiv(TLInt A, TLInt B, ref TLInt C, ref TLInt D)
		{
			BigInteger Rem;
			BigInteger Quot = BigInteger.DivRem(LToBig(A), LToBig(B), out Rem);
			LFromBig(C, Quot);
			LFromBig(D, Rem);
		}

		/// <summary>Divides A by a small number: Q gets the quotient, R the remainder.</summary>
		public static void LDivSh(TLInt A, int B, TLInt Q, TLInt R)
		{
			BigInteger Rem;
			BigInteger Quot = BigInteger.DivRem(LToBig(A), (uint)B, out Rem);
			LFromBig(Q, Quot);
			LFromBig(R, Rem);
		}

		public static void LMod(TLInt A, TLInt N, ref TLInt D)
		{
			LFromBig(D, BigInteger.Remainder(LToBig(A), LToBig(N)));
		}

		public static void LModEx(TLInt A, TLInt N, ref TLInt D)
		{
			LMod(A, N, ref D);
		}

		public static void LMModPower(TLInt X, TLInt E, TLInt N, ref TLInt Res, TSBMathProgressFunc ProgressFunc, object Data, bool RaiseExceptionOnCancel)
		{
			CheckProgress(ProgressFunc, Data, RaiseExceptionOnCancel);
			BigInteger R = BigInteger.ModPow(LToBig(X), LToBig(E), LToBig(N));
			CheckProgress(ProgressFunc, Data, RaiseExceptionOnCancel);
			LFromBig(Res, R);
		}

		/// <summary>
		/// C gets gcd(A, B); D gets the inverse of A modulo B when the two are coprime.
		/// </summary>
		public static void LGCD(TLInt A, TLInt B, ref TLInt C, ref TLInt D)
		{
			BigInteger BA = LToBig(A), BB = LToBig(B);
			BigInteger G = BigInteger.GreatestCommonDivisor(BA, BB);
			BigInteger Inv = BigInteger.Zero;
			if (G.IsOne && !BB.IsZero)
			{
				BigInteger R0 = BB, R1 = BigInteger.Remainder(BA, BB), T0 = 0, T1 = 1;
				while (!R1.IsZero)
				{
					BigInteger Q = BigInteger.Divide(R0, R1);
					BigInteger Tmp = R0 - Q * R1; R0 = R1; R1 = Tmp;
					Tmp = T0 - Q * T1; T0 = T1; T1 = Tmp;
				}
				Inv = T0.Sign < 0 ? T0 + BB : T0;
			}
			LFromBig(C, G);
			LFromBig(D, Inv);
		}

		public static int LBitCount(TLInt A)
		{
			BigInteger V = LToBig(A);
			int Result = 0;
			while (!V.IsZero)
			{
				V >>= 1;
				Result++;
			}
			return Result;
		}

		public static bool LBitSet(TLInt A, int Bit)
		{
			int Index = Bit >> 5;
			if (Bit < 0 || Index >= A.Length || Index >= MAXDIGIT)
				return false;
			return ((A.Digits[Index] >> (Bit & 31)) & 1) != 0;
		}

		public static void LSetBit(ref TLInt A, int Bit, bool Value)
		{
			int Index = Bit >> 5;
			if (Index >= MAXDIGIT)
				throw new EElMathException("Number is too large");
			for (int i = Math.Max(A.Length, 0); i <= Index; i++)
				A.Digits[i] = 0;
			if (Value)
				A.Digits[Index] |= 1u << (Bit & 31);
			else
				A.Digits[Index] &= ~(1u << (Bit & 31));
			if (A.Length < Index + 1)
				A.Length = Index + 1;
		}

		public static void LShr(ref TLInt A)
		{
			LShrEx(ref A, 1);
		}

		public static void LShrEx(ref TLInt A, int Bits)
		{
			LFromBig(A, LToBig(A) >> Bits);
		}

		public static void LShlEx(ref TLInt A, int Bits)
		{
			LFromBig(A, LToBig(A) << Bits);
		}

		/// <summary>B = A shifted left by Bits.</summary>
		public static void LShlNum(TLInt A, TLInt B, int Bits)
		{
			LFromBig(B, LToBig(A) << Bits);
		}

		/// <summary>Reads a hexadecimal number.</summary>
		public static void LInit(ref TLInt A, string Value)
		{
			LFromBig(A, BigInteger.Parse("0" + (Value ?? "").Trim(), System.Globalization.NumberStyles.HexNumber));
		}

		/// <summary>Writes the number in hexadecimal, upper case, without leading zeros.</summary>
		public static string LToStr(TLInt A)
		{
			string Result = BigInteger.Abs(LToBig(A)).ToString("X").TrimStart('0');
			return Result.Length == 0 ? "0" : Result;
		}

		/// <summary>Fills A with Digits random 32-bit digits.</summary>
		public static void LGenerate(ref TLInt A, int Digits)
		{
			if (Digits > MAXDIGIT)
				throw new EElMathException("Number is too large");
			byte[] Buf = new byte[4];
			Array.Clear(A.Digits, 0, A.Digits.Length);
			for (int i = 0; i < Digits; i++)
			{
				FRandom.GetBytes(Buf);
				A.Digits[i] = BitConverter.ToUInt32(Buf, 0);
			}
			A.Length = Math.Max(Digits, 1);
			A.Sign = true;
		}

		public static bool LIsPrime(TLInt P, TSBMathProgressFunc ProgressFunc, object Data, bool RaiseExceptionOnCancel)
		{
			CheckProgress(ProgressFunc, Data, RaiseExceptionOnCancel);
			return ToBC(LToBig(P)).IsProbablePrime(100);
		}

		/// <summary>
		/// Makes P a random prime of Digits 32-bit digits; with RSAPrime its two top bits are set, so
		/// the product of two such primes has exactly twice as many bits.
		/// </summary>
		public static void LGenPrime(TLInt P, int Digits, bool RSAPrime, TSBMathProgressFunc ProgressFunc, object Data, bool RaiseExceptionOnCancel)
		{
			int Bits = Digits * 32;
			Org.BouncyCastle.Security.SecureRandom Rnd = new Org.BouncyCastle.Security.SecureRandom();
			Org.BouncyCastle.Math.BigInteger Prime;
			do
			{
				CheckProgress(ProgressFunc, Data, RaiseExceptionOnCancel);
				Prime = new Org.BouncyCastle.Math.BigInteger(Bits, 100, Rnd);
			}
			while (RSAPrime && !Prime.TestBit(Bits - 2));
			LFromBig(P, FromBC(Prime));
		}
	}
}
