/*
 * Performs point and scalar arithmetic over the 25519 and 448 field elements. It provides
 * scalar-multiplication entry points with a fixed-base shortcut, point decoding with square-root
 * checks, and point doubling, addition and equality in several coordinate forms. It also provides
 * little-endian multiword reduction and negation modulo a prime described by TSBBarrettPrime.
 * Field routines take the destination first by ref, and many steps reuse an output or temporary as
 * scratch, so the order of calls within each method matters. The public scalar wrappers share
 * G_Curve448_PrimeOrder, initializing it when its PrimeLow array is null or empty, then delegate
 * to internal overloads that take the prime explicitly.
 */
using System.Runtime.InteropServices;

namespace SBEdMath
{
	[ComVisible(true)]
	public partial class __Global {
		internal const string SEDIncorrectParamLength = "Incorrect parameter length";
		internal const string SEDAbortAllZeroResult = "All-zero result should be aborted";
		/// <summary>
		/// Only the top bit of a long is set: -2^31 shifted left by 32 gives 0x8000000000000000.
		/// </summary>
		internal const long SignMaskInt64 = -2147483648L << 32;
		internal const int SignMaskInt	  = -2147483648;
		/// <summary>
		/// The high 39 bits are set and the low 25 are clear; Top38Bits leaves the low 26 clear,
		/// the complements of Bottom25Bits and Bottom26Bits.
		/// </summary>
		internal const long Top39Bits = unchecked((long)0xfffffffffe000000UL);
		internal const long Top38Bits = unchecked((long)0xfffffffffc000000UL);
		internal const int Bottom25Bits = 0x01ffffff;
		internal const int Bottom26Bits = 0x03ffffff;
		internal const uint POINT448_MASK  = unchecked((uint)0x0fffffff);
		/// <summary>
		/// The 28-bit mask shifted left once, so bits 1 to 28 are set and bit 0 is clear
		/// (0x1ffffffe).
		/// </summary>
		internal const uint POINT448_MASK2 = unchecked((uint)0x0fffffff << 1);
		internal const int SCALAR448_BITS = 446;
		/// <summary>
		/// 14 words of 32 bits give 448 bits, enough for a SCALAR448_BITS-bit scalar;
		/// CryptoScalarMult448 sizes its word buffer with this count.
		/// </summary>
		internal const int SCALAR448_WORDS = 14;

		// D.
		internal static readonly TSBFieldElement25519 FE25519_D;

		// D2.
		internal static readonly TSBFieldElement25519 FE25519_D2;
		// SQRT(-1).
		internal static readonly TSBFieldElement25519 FE25519_SQRTM1;

		internal static readonly TSBFieldElement448 BASE_POINT448_X;
		internal static readonly TSBFieldElement448 BASE_POINT448_Y;
		internal static readonly TSBFieldElement448 BASE_POINT448_GOLDILOCKS_X;
		// D_SQRTM1.
		internal static readonly TSBFieldElement448 FE448_D_SQRTM1;

		public static readonly uint[] SCALARMUL448_FIXED_WINDOW_ADJUSTMENT;

		public static readonly uint[] CURVE448_PRIME_ORDER_LOW;

		public static readonly int[] GE25519_PRECOMP_TABLE_RAW;

		/// <summary>
		/// GE25519_Double_ScalarMult_Vartime indexes this table by half of an odd digit, so entry k
		/// is added for digit 2k+1 and subtracted for -(2k+1).
		/// </summary>
		public static readonly TSBGroupElement25519_Precomp[] GE25519_PRECOMP_TABLE2;

		/// <summary>
		/// Read through the public SC448_Barrett* wrappers, which call InitializeCurve448Order
		/// first when PrimeLow is null or empty.
		/// </summary>
		internal static TSBBarrettPrime G_Curve448_PrimeOrder;
		internal static TElFixedBaseTable448 G_FixedBaseTable448;
		internal static TElFixedBaseTable448 G_FixedBaseTable448_Goldilocks;

        /// <summary>
        /// Computes Q from scalar N and point P, all 32 bytes. A P whose first byte is 9 and whose
        /// other bytes are zero takes the fixed-base table. Any other P goes to
        /// CryptoScalarMultGeneric25519.
        /// </summary>
        public static void CryptoScalarMult25519(byte[] N, byte[] P, byte[] Q)
        {
            TSBGroupElement25519_P3 b_Renamed = new TSBGroupElement25519_P3();
            TSBFieldElement25519 zplusy = new TSBFieldElement25519();
            TSBFieldElement25519 zminusy = new TSBFieldElement25519();
            TSBFieldElement25519 zminusyredinv = new TSBFieldElement25519();
            byte[] NCopy = null;

            // A null or wrongly sized buffer throws before anything is written to Q.
            if ((N == null) || (N.Length != 32) || (P == null) || (P.Length != 32) || (Q == null) || (Q.Length != 32))
                throw new SBUtils.EElBasicCryptoError(SEDIncorrectParamLength);

            // ORs bytes 1 to 31 together, so tailBits is zero only when every one of them is zero.
            byte tailBits = 0;
            for (int i = 1; i <= 31; i++)
                tailBits |= P[i];

            if ((P[0] == 9) && (tailBits == 0))
            {
                // Clamping works on a copy, so the caller's N is not changed.
                SBUtils.__Global.SetLength(ref NCopy, 32);
                SBUtils.__Global.SBMove(N, 0, NCopy, 0, NCopy.Length);

                // Clears the low three bits and the top bit, and sets bit 254. For example, a last
                // byte of 0x00 becomes 0x40 and 0xFF becomes 0x7F.
                NCopy[0] &= 248;
                NCopy[31] = (byte)((NCopy[31] & 127) | 64);

                GE25519_ScalarMultFixedBase(ref b_Renamed, NCopy);

                // With affine y = Y/Z, (Z+Y)/(Z-Y) equals (1+y)/(1-y), so one inversion gives the
                // result without first dividing by Z.
                FE25519_Add(ref zplusy, b_Renamed.Z, b_Renamed.Y);  /* z +y */
                FE25519_Sub(ref zminusy, b_Renamed.Z, b_Renamed.Y);  /* z -y */

                FE25519_Invert(ref zminusyredinv, zminusy);  /* 1/(z-y) */
                FE25519_Mul(ref zplusy, zplusy, zminusyredinv);  /* (z+y)/(z-y) */

                FE25519_ToBytes(Q, zplusy);
            }
            else
            {
                CryptoScalarMultGeneric25519(N, P, Q);
            }
        }

		/// <summary>
		/// Decodes y from s, derives x with one exponentiation and at most one extra multiplication
		/// by sqrt(-1), and sets Z = 1 and T = X*Y. It returns false when no square root exists,
		/// and h is then partly overwritten.
		/// </summary>
		public static bool GE25519_FromBytes_Negative_Vartime(ref TSBGroupElement25519_P3 h, byte[] s)
		{
			TSBFieldElement25519 u = new TSBFieldElement25519();
			TSBFieldElement25519 v = new TSBFieldElement25519();
			TSBFieldElement25519 v3 = new TSBFieldElement25519();
			TSBFieldElement25519 vxx = new TSBFieldElement25519();
			TSBFieldElement25519 check = new TSBFieldElement25519();
			FE25519_FromBytes(ref h.Y, s);
			FE25519_One(ref h.Z);
			FE25519_Sq(ref u, h.Y); /* y^2 */
			FE25519_Mul(ref v, u, FE25519_D); /*	d * y^2 */
			FE25519_Sub(ref u, u, h.Z); /* u = y^2-1 */
			FE25519_Add(ref v, v, h.Z); /* v = d * y^2 + 1. */

			FE25519_Sq(ref v3, v);
			FE25519_Mul(ref v3, v3, v); /*   v3 = v^3 */
			FE25519_Sq(ref h.X, v3);
			FE25519_Mul(ref h.X, h.X, v);
			FE25519_Mul(ref h.X, h.X, u); /* x = u * v^7 */

			// Together with the two multiplications below, this gives x = u*v^3*(u*v^7)^((q-5)/8),
			// a candidate root of u/v.
			FE25519_Pow22523(ref h.X, h.X); /* x = (u * v^7) ^ ((q - 5) / 8) */
			FE25519_Mul(ref h.X, h.X, v3);
			FE25519_Mul(ref h.X, h.X, u);

			FE25519_Sq(ref vxx, h.X);
			FE25519_Mul(ref vxx, vxx, v);
			FE25519_Sub(ref check, vxx, u); /* vx^2-u */
			// When v*x^2 differs from u but equals -u, x times sqrt(-1) is the root, because
			// (x*i)^2 = -x^2. When it matches neither, the input is not a point.
			if (FE25519_IsNonZero(check))
			{
				FE25519_Add(ref check, vxx, u); /* vx^2+u */
				if (FE25519_IsNonZero(check))
				{
					return false;
				}
				FE25519_Mul(ref h.X, h.X, FE25519_SQRTM1);
			}

			// Negation happens when the sign already equals the top bit of s[31], so the result
			// has the opposite sign: the negation of the encoded point.
			if (FE25519_IsNegative(h.X) == (s[31] >> 7))
			{
				FE25519_Neg(ref h.X, h.X);
			}

			FE25519_Mul(ref h.T, h.X, h.Y);

			return true;
		}

		/// <summary>
		/// Computes R = a*A + b*B in variable time, with signed sliding-window digits of both
		/// scalars. A uses odd multiples built here, and B uses GE25519_PRECOMP_TABLE2.
		/// </summary>
		public static void GE25519_Double_ScalarMult_Vartime(ref TSBGroupElement25519_P2 R, byte[] BufA, TSBGroupElement25519_P3 A, byte[] BufB)
		{
			TSBGroupElement25519_Cached[] Ai = new TSBGroupElement25519_Cached[8]; /* A,3A,5A,7A,9A,11A,13A,15A */
			TSBGroupElement25519_P1P1 t = new TSBGroupElement25519_P1P1();
			TSBGroupElement25519_P3 u = new TSBGroupElement25519_P3();
			TSBGroupElement25519_P3 A2 = new TSBGroupElement25519_P3();

			sbyte[] aslide = new sbyte[256];
			sbyte[] bslide = new sbyte[256];

			int i;

			slide(ref aslide, BufA);
			slide(ref bslide, BufB);

			// Ai[0] = A and A2 = 2A, and each later Ai[k] = A2 + Ai[k-1] = (2k+1)A. For example,
			// Ai[3] = 2A + 5A = 7A.
			GE25519_P3_to_Cached(ref Ai[0], A);
			GE25519_P3_Double(ref t, A);
			GE25519_P1P1_to_P3(ref A2, t);
			GE25519_Add(ref t, A2, Ai[0]);
			GE25519_P1P1_to_P3(ref u, t);
			GE25519_P3_to_Cached(ref Ai[1], u);
			GE25519_Add(ref t, A2, Ai[1]);
			GE25519_P1P1_to_P3(ref u, t);
			GE25519_P3_to_Cached(ref Ai[2], u);
			GE25519_Add(ref t, A2, Ai[2]);
			GE25519_P1P1_to_P3(ref u, t);
			GE25519_P3_to_Cached(ref Ai[3], u);
			GE25519_Add(ref t, A2, Ai[3]);
			GE25519_P1P1_to_P3(ref u, t);
			GE25519_P3_to_Cached(ref Ai[4], u);
			GE25519_Add(ref t, A2, Ai[4]);
			GE25519_P1P1_to_P3(ref u, t);
			GE25519_P3_to_Cached(ref Ai[5], u);
			GE25519_Add(ref t, A2, Ai[5]);
			GE25519_P1P1_to_P3(ref u, t);
			GE25519_P3_to_Cached(ref Ai[6], u);
			GE25519_Add(ref t, A2, Ai[6]);
			GE25519_P1P1_to_P3(ref u, t);
			GE25519_P3_to_Cached(ref Ai[7], u);

			GE25519_P2_Zero(ref R);

			// Skips leading positions where both digits are zero; when both scalars are zero, i
			// ends at -1 and R stays the zero point.
			for (i = 255; i >= 0; --i)
			{
				if ((aslide[i] != 0) || (bslide[i] != 0)) break;
			}

			for (; i >= 0; --i)
			{
				GE25519_P2_Double(ref t, R);

				if (aslide[i] > 0)
				{
					GE25519_P1P1_to_P3(ref u, t);
					// Integer division truncates, so digit 5 selects Ai[2] = 5A and digit -5
					// subtracts the same entry.
					GE25519_Add(ref t, u, Ai[aslide[i] / 2]);
				}
				else if (aslide[i] < 0)
				{
					GE25519_P1P1_to_P3(ref u, t);
					GE25519_Sub(ref t, u, Ai[(-aslide[i]) / 2]);
				}

				if (bslide[i] > 0)
				{
					GE25519_P1P1_to_P3(ref u, t);
					GE25519_MAdd(ref t, u, GE25519_PRECOMP_TABLE2[bslide[i] / 2]);
				}
				else if (bslide[i] < 0)
				{
					GE25519_P1P1_to_P3(ref u, t);
					GE25519_MSub(ref t, u, GE25519_PRECOMP_TABLE2[(-bslide[i]) / 2]);
				}

				// R stays in P2 form between iterations; a conversion to P3 happens only when an
				// addition follows the doubling.
				GE25519_P1P1_to_P2(ref R, t);
			}
		}

        /// <summary>
        /// Computes Q from 56-byte N and P. A P whose first byte is 5 and whose other bytes are
        /// zero takes the fixed-base table; any other P goes to CryptoScalarMultGeneric448.
        /// </summary>
        public static void CryptoScalarMult448(byte[] N, byte[] P, byte[] Q)
        {
            TSBGroupElement448_Extensible b = new TSBGroupElement448_Extensible();
            TSBFieldElement448 zminusy = new TSBFieldElement448();
            TSBFieldElement448 zplusy = new TSBFieldElement448();
            TSBFieldElement448 zminusyzplusyinv = new TSBFieldElement448();
            uint[] nwords = null;
            byte[] NCopy = null;

            if ((N == null) || (N.Length != 56) || (P == null) || (P.Length != 56) || (Q == null) || (Q.Length != 56))
                throw new SBUtils.EElBasicCryptoError(SEDIncorrectParamLength);

            byte tailBits = 0;
            for (int i = 1; i <= 55; i++)
                tailBits |= P[i];

            if ((P[0] == 5) && (tailBits == 0))
            {
                SBUtils.__Global.SetLength(ref NCopy, 56);
                SBUtils.__Global.SBMove(N, 0, NCopy, 0, NCopy.Length);

                // Clears the low two bits and sets the top bit of the copy. For example, a first
                // byte of 0x07 becomes 0x04.
                NCopy[0] &= 252;
                NCopy[55] |= 128;

                SBUtils.__Global.SetLength(ref nwords, SCALAR448_WORDS);
                // Turns the 56 clamped bytes into SCALAR448_WORDS little-endian words for the
                // fixed-base multiply.
                SC448_BarrettDeserialize(ref nwords, NCopy);
                GE448_ScalarMultFixedBase(ref b, nwords, TElFixedBaseTable448.GetInstance());

                // The output is b.Y^2 divided by b.X^2, with one inversion, encoded into Q.
                FE448_Sq(ref zminusy, b.Y);
                FE448_Sq(ref zplusy, b.X);

                FE448_Invert(ref zminusyzplusyinv, zplusy);
                FE448_Mul(ref zplusy, zminusy, zminusyzplusyinv);

                FE448_ToBytes(Q, zplusy);
            }
            else
            {
                CryptoScalarMultGeneric448(N, P, Q);
            }
        }

        /// <summary>
        /// Reducing copies of both inputs first lets different representations of the same value
        /// compare equal. The result is FE448_IsZero of their difference.
        /// </summary>
        public static uint FE448_Equal(TSBFieldElement448 a, TSBFieldElement448 b)
        {
            TSBFieldElement448 ac = new TSBFieldElement448();
            TSBFieldElement448 bc = new TSBFieldElement448();

            FE448_Copy(ref ac, a);
            FE448_Copy(ref bc, b);
            FE448_Reduce(ref ac);
            FE448_Reduce(ref bc);
            FE448_Sub(ref ac, ac, bc);
            return FE448_IsZero(ac);
        }

        /// <summary>
        /// Doubles a in place: U = X^2+Y^2, T = 2XY, d = Y^2-X^2, then Z = d*(2Z^2-d), X =
        /// (2Z^2-d)*T and Y = d*U.
        /// </summary>
        public static void GE448_DoubleTwistedExtensible(ref TSBGroupElement448_TwistedExtensible a)
        {
            TSBFieldElement448 b = new TSBFieldElement448();
            TSBFieldElement448 d = new TSBFieldElement448();
            TSBFieldElement448 c = new TSBFieldElement448();

            FE448_Sq(ref c, a.X);
            FE448_Sq(ref b, a.Y);
            FE448_Add(ref a.U, c, b);
            FE448_Add(ref a.T, a.Y, a.X);
            FE448_Sq(ref d, a.T);
            FE448_Sub(ref a.T, d, a.U);
            FE448_Sub(ref d, b, c);
            // a.X is reused as scratch for Z^2 only after X^2 has been saved in c.
            FE448_Sq(ref a.X, a.Z);
            FE448_Add(ref a.Z, a.X, a.X);
            FE448_Sub(ref b, a.Z, d);
            FE448_Mul(ref a.Z, d, b);
            FE448_Mul(ref a.X, b, a.T);
            FE448_Mul(ref a.Y, d, a.U);
        }

		/// <summary>
		/// Doubles a in place with B = X^2+Y^2, T = 2XY, U = Y^2-X^2 and AA = 2Z^2-B, giving Z =
		/// B*AA, X = AA*T and Y = B*U.
		/// </summary>
		public static void GE448_DoubleExtensible(ref TSBGroupElement448_Extensible a)
		{
			TSBFieldElement448 XX = new TSBFieldElement448();
			TSBFieldElement448 YY = new TSBFieldElement448();
			TSBFieldElement448 B = new TSBFieldElement448();
			TSBFieldElement448 AA = new TSBFieldElement448();

			FE448_Sq(ref XX, a.X);
			FE448_Sq(ref YY, a.Y);
			FE448_Add(ref B, XX, YY);
			FE448_Add(ref a.T, a.Y, a.X);
			FE448_Sq(ref a.U, a.T);
			FE448_Sub(ref a.T, a.U, B);
			FE448_Sub(ref a.U, YY, XX);
			// a.X becomes scratch only after XX holds its square, and a.U is overwritten only
			// after its square went into a.T.
			FE448_Sq(ref a.X, a.Z);
			FE448_Add(ref a.Z, a.X, a.X);
			FE448_Sub(ref AA, a.Z, B);
			FE448_Mul(ref a.Z, B, AA);
			FE448_Mul(ref a.X, AA, a.T);
			FE448_Mul(ref a.Y, B, a.U);
		}

		/// <summary>
		/// Fills b with A = Y-X and B = X+Y, C = -(78164*U*T) and Z = 2Z; a is only read.
		/// </summary>
		public static void GE448_TwistedExtensibleToTwistedPNiels(ref TSBGroupElement448_TwistedProjectiveNiels b, TSBGroupElement448_TwistedExtensible a)
		{
			TSBFieldElement448 a448iTimesT = new TSBFieldElement448();
			FE448_Sub(ref b.N.A, a.Y, a.X);
			FE448_Add(ref b.N.B, a.X, a.Y);
			FE448_Mul(ref b.N.C, a.U, a.T);
			FE448_MulW(ref a448iTimesT, b.N.C, 78164);
			FE448_Neg(ref b.N.C, a448iTimesT);
			FE448_Add(ref b.Z, a.Z, a.Z);
		}

		/// <summary>
		/// Scales e.Z by the cached Z first, so the Niels addition that follows works against the
		/// combined denominator.
		/// </summary>
		public static void GE448_AddTwistedPNielsToTwistedExtensible(ref TSBGroupElement448_TwistedExtensible e, TSBGroupElement448_TwistedProjectiveNiels a)
		{
			TSBFieldElement448 newZ = new TSBFieldElement448();
			FE448_Mul(ref newZ, e.Z, a.Z);
			FE448_Copy(ref e.Z, newZ);
			GE448_AddTwistedNielsToTwistedExtensible(ref e, a.N);
		}

        /// <summary>
        /// Writes only b and only reads a. aTc = X*Y and b starts as (Y+X)^2 - 2XY = X^2+Y^2, then
        /// scaled products of Z^4 feed one FE448_Isr, and the final b is c*aTc.
        /// </summary>
        public static void GE448_UntwistAndDoubleAndSerialize(ref TSBFieldElement448 b, TSBGroupElement448_TwistedExtensible a)
        {
            TSBFieldElement448 aTc = new TSBFieldElement448();
            TSBFieldElement448 c = new TSBFieldElement448();
            TSBFieldElement448 d = new TSBFieldElement448();
            TSBFieldElement448 e = new TSBFieldElement448();

            FE448_Mul(ref aTc, a.Y, a.X);
            FE448_Add(ref b, a.Y, a.X);
            FE448_Sq(ref c, b);
            FE448_Add(ref d, aTc, aTc);
            FE448_Sub(ref b, c, d);
            FE448_Sq(ref d, a.Z);
            FE448_Sq(ref c, d);
            FE448_Add(ref d, b, b);
            FE448_MulW(ref b, d, 39082);
            FE448_Neg(ref d, b);
            FE448_MulW(ref e, d, 39082);
            FE448_Neg(ref b, e);
            FE448_Mul(ref e, d, c);
            FE448_Mul(ref d, b, e);
            // This inverse square root is the only exponentiation here; everything else is
            // multiplications, squarings and small-constant scalings.
            FE448_Isr(ref e, d);
            FE448_Mul(ref c, b, e);
            FE448_Sq(ref b, e);
            FE448_Mul(ref e, d, b);
            FE448_Mul(ref b, c, aTc);
        }

        public static uint GE448_DeserializeAndTwistApprox(ref TSBGroupElement448_TwistedExtensible a, TSBFieldElement448 sz)
        {
            return GE448_DeserializeAndTwistApprox(ref a, FE448_D_SQRTM1, sz);
        }

        /// <summary>
        /// Squares sz into a.Z and builds a candidate point from it and sdm1 with one inverse
        /// square root. It returns FE448_IsZero of the check value a.T minus one, and on both
        /// outcomes it sets Z = 1, T = X and U = Y, so callers must test the flag.
        /// </summary>
        internal static uint GE448_DeserializeAndTwistApprox(ref TSBGroupElement448_TwistedExtensible a, TSBFieldElement448 sdm1, TSBFieldElement448 sz)
        {
            TSBFieldElement448 b = new TSBFieldElement448();
            TSBFieldElement448 c = new TSBFieldElement448();

            FE448_Sq(ref a.Z, sz);
            FE448_Copy(ref a.Y, a.Z);
            FE448_AddW(ref a.Y, 1);
            FE448_Sq(ref a.X, a.Y);
            FE448_MulW(ref a.Y, a.X, 39082);
            FE448_Neg(ref a.X, a.Y);
            FE448_Add(ref a.Y, a.Z, a.Z);
            FE448_Add(ref a.U, a.Y, a.Y);
            FE448_Add(ref a.Y, a.U, a.X);
            FE448_Sq(ref a.X, a.Z);
            FE448_SubW(ref a.X, 1);
            FE448_Neg(ref a.U, a.X);
            FE448_Mul(ref a.X, sdm1, a.U);
            FE448_Mul(ref b, a.X, a.Y);
            FE448_Mul(ref a.T, b, a.Y);
            FE448_Mul(ref a.U, a.X, a.T);
            FE448_Mul(ref a.T, a.U, b);
            FE448_Mul(ref a.Y, a.X, a.T);
            FE448_Isr(ref b, a.Y);
            FE448_Mul(ref a.Y, a.U, b);
            FE448_Sq(ref c, b);
            FE448_Mul(ref a.U, a.T, c);
            FE448_Mul(ref a.T, a.X, a.U);

            FE448_Add(ref a.X, sz, sz);
            FE448_Mul(ref b, a.U, a.X);
            FE448_Copy(ref a.X, a.Z);
            FE448_SubW(ref a.X, 1);
            FE448_Neg(ref c, a.X);

            FE448_Mul(ref a.X, c, b);
            FE448_Mul(ref b, a.U, a.Y);
            FE448_AddW(ref a.Z, 1);
            FE448_Mul(ref a.Y, a.Z, b);
            FE448_SubW(ref a.T, 1);
            // The flag is taken before a.T is overwritten by the normalization below.
            uint ret = FE448_IsZero(a.T);
            FE448_One(ref a.Z);
            FE448_Copy(ref a.T, a.X);
            FE448_Copy(ref a.U, a.Y);
            return ret;
        }

        /// <summary>
        /// Decodes y, then finds x with x^2 = (y^2-1)/(-(39081*y^2+1)) by taking X = Z*Isr(Z). It
        /// returns false when FE448_FromBytes fails or X^2 differs from Z, and h is then partly
        /// overwritten.
        /// </summary>
        public static bool GE448_Extensible_FromBytes(ref TSBGroupElement448_Extensible h, byte[] s)
        {
            bool ret = false;

            // At least 57 bytes are required, because the sign is read from byte 56.
            if ((s == null) || (s.Length < 57))
                throw new SBUtils.EElBasicCryptoError(SEDIncorrectParamLength);

            if (!FE448_FromBytes(ref h.Y, s))
                return ret;

            FE448_Sq(ref h.T, h.Y);
            FE448_MulW(ref h.U, h.T, 39081);
            FE448_AddW(ref h.U, 1);
            FE448_Neg(ref h.U, h.U);
            FE448_SubW(ref h.T, 1);
            FE448_Invert(ref h.U, h.U);
            FE448_Mul(ref h.Z, h.T, h.U);
            FE448_Isr(ref h.T, h.Z);
            FE448_Mul(ref h.X, h.Z, h.T);

            // Rejects y values for which x^2 has no square root.
            FE448_Sq(ref h.T, h.X);
            if (FE448_Equal(h.T, h.Z) == 0)
                return ret;

            // Negates when the sign differs, so the sign of X matches the top bit of s[56].
            if (FE448_IsNegative(h.X) != (s[56] >> 7))
                FE448_Neg(ref h.X, h.X);

            // The affine result has Z = 1 and T*U = X*Y.
            FE448_One(ref h.Z);
            FE448_Copy(ref h.T, h.X);
            FE448_Copy(ref h.U, h.Y);
            return true;
        }

        /// <summary>
        /// Adds b into a in place: X = T*((aX+aY)(bX+bY)-A-B), Y = U*(B-A) and Z = F*G, where F and
        /// G are C^2 plus and minus 39081*A*B.
        /// </summary>
        public static void GE448_AddExtensible(ref TSBGroupElement448_Extensible a, TSBGroupElement448_Extensible b)
        {
            TSBFieldElement448 A = new TSBFieldElement448();
            TSBFieldElement448 B = new TSBFieldElement448();
            TSBFieldElement448 C = new TSBFieldElement448();
            TSBFieldElement448 D = new TSBFieldElement448();
            TSBFieldElement448 E = new TSBFieldElement448();
            TSBFieldElement448 F = new TSBFieldElement448();
            TSBFieldElement448 G = new TSBFieldElement448();

            FE448_Mul(ref A, a.X, b.X);
            FE448_Mul(ref B, a.Y, b.Y);
            FE448_Mul(ref C, a.Z, b.Z);
            FE448_Mul(ref D, A, B);
            FE448_MulW(ref E, D, 39081);
            FE448_Sq(ref D, C);
            FE448_Add(ref F, D, E);
            FE448_Sub(ref G, D, E);
            FE448_Mul(ref a.T, C, F);
            FE448_Mul(ref a.U, C, G);
            FE448_Mul(ref a.Z, F, G);
            FE448_Sub(ref D, B, A);
            // The sum a.X + a.Y is taken before a.Y is overwritten in the next step and a.X at the
            // end; reading either later would mix in new coordinates.
            FE448_Add(ref E, a.X, a.Y);
            FE448_Mul(ref a.Y, a.U, D);
            FE448_Add(ref D, b.X, b.Y);
            FE448_Mul(ref C, E, D);
            FE448_Sub(ref F, C, A);
            FE448_Sub(ref C, F, B);
            FE448_Mul(ref a.X, a.T, C);
        }

		/// <summary>
		/// Compares projectively without inverting: aX*bZ against bX*aZ and aY*bZ against bY*aZ.
		/// For example, (2,4,Z=2) equals (1,2,Z=1). Both flags are computed and combined with
		/// bitwise AND, with no early exit.
		/// </summary>
		public static bool GE448_EqualExtensible(TSBGroupElement448_Extensible a, TSBGroupElement448_Extensible b)
		{
			TSBFieldElement448 t0 = new TSBFieldElement448();
			TSBFieldElement448 t1 = new TSBFieldElement448();
			TSBFieldElement448 t2 = new TSBFieldElement448();

			FE448_Mul(ref t2, b.Z, a.X);
			FE448_Mul(ref t1, a.Z, b.X);
			FE448_Sub(ref t0, t2, t1);
			uint ret1 = FE448_IsZero(t0);

			FE448_Mul(ref t2, b.Z, a.Y);
			FE448_Mul(ref t1, a.Z, b.Y);
			FE448_Sub(ref t0, t2, t1);
			uint ret2 = FE448_IsZero(t0);

			return ((ret1 & ret2) != 0);
		}

		/// <summary>
		/// Same cross-multiplied test as GE448_EqualExtensible; T and U are not compared.
		/// </summary>
		public static bool GE448_EqualTwistedExtensible(TSBGroupElement448_TwistedExtensible a, TSBGroupElement448_TwistedExtensible b)
		{
			TSBFieldElement448 t0 = new TSBFieldElement448();
			TSBFieldElement448 t1 = new TSBFieldElement448();
			TSBFieldElement448 t2 = new TSBFieldElement448();

			FE448_Mul(ref t2, b.Z, a.X);
			FE448_Mul(ref t1, a.Z, b.X);
			FE448_Sub(ref t0, t2, t1);
			uint ret1 = FE448_IsZero(t0);

			FE448_Mul(ref t2, b.Z, a.Y);
			FE448_Mul(ref t1, a.Z, b.Y);
			FE448_Sub(ref t0, t2, t1);
			uint ret2 = FE448_IsZero(t0);

			return ((ret1 & ret2) != 0);
		}

        /// <summary>
        /// Converts a into twisted form in b with one FE448_Isr. b.Z serves as scratch, and last
        /// holds a.Z - a.Y, which decides the final adjustment of b.Y.
        /// </summary>
        public static void GE448_TwistEven(ref TSBGroupElement448_TwistedExtensible b, TSBGroupElement448_Extensible a)
        {
            FE448_Sq(ref b.Y, a.Z);
            FE448_Sq(ref b.Z, a.X);
            FE448_Sub(ref b.U, b.Y, b.Z);
            FE448_Sub(ref b.Z, a.Z, a.X);
            FE448_Mul(ref b.Y, b.Z, a.Y);
            FE448_Sub(ref b.Z, a.Z, a.Y);
            FE448_Mul(ref b.X, b.Z, b.Y);
            FE448_Mul(ref b.T, b.X, b.U);
            FE448_Mul(ref b.Y, b.X, b.T);
            FE448_Isr(ref b.T, b.Y);
            FE448_Mul(ref b.U, b.X, b.T);
            FE448_Sq(ref b.X, b.T);
            FE448_Mul(ref b.T, b.Y, b.X);
            FE448_Mul(ref b.X, a.X, b.U);
            FE448_Mul(ref b.Y, a.Y, b.U);
            uint negate = FE448_IsZero(b.Z);
            // A flag of 1 becomes 0xFFFFFFFF and 0 stays 0; that word is passed to FE448_AddW.
            uint conditionalNegate = (uint)(-(int)negate);
            FE448_AddW(ref b.Y, conditionalNegate);
            FE448_One(ref b.Z);
            FE448_Copy(ref b.T, b.X);
            FE448_Copy(ref b.U, b.Y);
        }

		/// <summary>
		/// Adds a (nwords_a words) and masked words of c from idx_c on (nwords_c words), and
		/// returns the carry out. It needs nwords_c &lt;= nwords_a. outRes may be a, because each
		/// word is read before it is written. For example, a[0] = 0xFFFFFFFF plus 1 stores 0 and
		/// carries 1.
		/// </summary>
		public static uint SC448_AddNrExtPacked(ref uint[] outRes, uint[] a, int nwords_a, uint[] c, int idx_c, int nwords_c, uint mask)
		{
			ulong l = 0;

			for (int i = 0; i < nwords_c; ++i)
			{
				l += a[i];
				l += c[i + idx_c] & mask;
				outRes[i] = (uint)l;
				l >>= 32;
			}
			// Above nwords_c only a and the running carry contribute; a mask of 0 turns the first
			// loop into the same copy-with-carry.
			for (int i = nwords_c; i < nwords_a; ++i)
			{
				l += a[i];
				outRes[i] = (uint)l;
				l >>= 32;
			}
			return (uint)l;
		}

		/// <summary>
		/// Writes each word as four little-endian bytes for nserial&gt;&gt;2 words; for example,
		/// nserial = 56 writes 14 words. Leftover bytes when nserial is not a multiple of 4 are
		/// left untouched.
		/// </summary>
		public static void SC448_BarrettSerialize(ref byte[] serial, uint[] x, int nserial)
		{
			for (int i = 0; i <= (nserial >> 2) - 1; ++i)
			{
				for (int j = 0; j <= 4 - 1; ++j)
					serial[4 * i + j] = (byte)(x[i] >> (8 * j));
			}
		}

		public static void SC448_BarrettDeserializeAndReduce(ref uint[] x, byte[] serial, int nserial)
		{
			// Initializes the shared prime on first use, so the explicit-prime overload always
			// receives filled PrimeLow words.
			if (G_Curve448_PrimeOrder.PrimeLow == null || G_Curve448_PrimeOrder.PrimeLow.Length == 0)
				InitializeCurve448Order();

			SC448_BarrettDeserializeAndReduce(ref x, serial, nserial, G_Curve448_PrimeOrder);
		}

		/// <summary>
		/// Packs serial into little-endian words, reduces them and copies prime.WordsCount words
		/// into x, which must be at least that long.
		/// </summary>
		internal static void SC448_BarrettDeserializeAndReduce(ref uint[] x, byte[] serial, int nserial, TSBBarrettPrime prime)
		{
			int i, j;
			uint[] arx = null;

			// Rounds up: nserial = 57 gives 15 words, and word 14 holds only byte 56. It is never
			// fewer than WordsCount, so short inputs are zero-padded.
			int nwords = (nserial + 4 - 1) / 4;
			if (nwords < prime.WordsCount)
				nwords = prime.WordsCount;

			SBUtils.__Global.SetLength(ref arx, nwords);
			for (i = 0; i <= nwords - 1; ++i)
			{
				uint word = 0;
				// The j bound stops at nserial, so bytes past the input read as zero.
				for (j = 0; j < 4 && 4 * i + j < nserial; ++j)
					word |= (uint)serial[(4 * i) + j] << (8 * j);
				arx[i] = word;
			}

			SC448_BarrettReduce(ref arx, nwords, 0, prime);
			for (i = 0; i < prime.WordsCount; ++i)
				x[i] = arx[i];
		}

		public static void SC448_BarrettReduce(ref uint[] a, int nwords_a, uint a_carry)
		{
			if (G_Curve448_PrimeOrder.PrimeLow == null || G_Curve448_PrimeOrder.PrimeLow.Length == 0)
				InitializeCurve448Order();

			SC448_BarrettReduce(ref a, nwords_a, a_carry, G_Curve448_PrimeOrder);
		}

		/// <summary>
		/// From the top word down to WordsCount, each position is folded twice. The bits of a[i-1]
		/// above PrimeShift become carry and are masked off, and the second pass also takes the
		/// bits of a[i], or a_carry at the top. SC448_WideMac then adds carry times PrimeLow into a
		/// at i-WordsCount.
		/// </summary>
		internal static void SC448_BarrettReduce(ref uint[] a, int nwords_a, uint a_carry, TSBBarrettPrime prime)
		{
			int i, j;
			uint carry, carry2;

			for (i = nwords_a; i >= prime.WordsCount; --i)
			{
				for (j = 0; j <= 2 - 1; ++j)
				{
					carry = a[i - 1] >> (int)(prime.PrimeShift);
					a[i - 1] &= ((1U << (int)(prime.PrimeShift))) - 1;
					if (prime.PrimeShift > 0 && j > 0)
					{
						// This guard keeps a[i] from being read past nwords_a; at the top, the
						// extra bits come from a_carry instead.
						if (i < nwords_a)
						{
							carry |= a[i] << (int)(32 - prime.PrimeShift);
							a[i] = 0;
						}
						else
							carry |= a_carry << (int)(32 - prime.PrimeShift);
					}
					carry2 = SC448_WideMac(ref a, i - prime.WordsCount, prime.WordsCount, prime.PrimeLow, prime.LowWordsCount, carry, 0);
				}
			}

			// Adds PrimeLow to the folded value, then gathers the carry and the bits above
			// PrimeShift into carry for the final conditional step.
			carry = SC448_AddNrExtPacked(ref a, a, prime.WordsCount, prime.PrimeLow, 0, prime.LowWordsCount, 0xffffffff);
			if (prime.PrimeShift > 0)
			{
				carry = (carry << (32 - (int)prime.PrimeShift)) + (a[prime.WordsCount - 1] >> (int)prime.PrimeShift);
				a[prime.WordsCount - 1] &= ((1U << (int)prime.PrimeShift)) - 1;
			}
			// carry - 1 is the mask: a carry of 0 gives 0xFFFFFFFF and a carry of 1 gives 0.
			SC448_SubNrExtPacked(ref a, 0, a, prime.WordsCount, prime.PrimeLow, prime.LowWordsCount, carry - 1);
		}

		public static void SC448_BarrettNegate(ref uint[] a, int nwords_a)
		{
			if (G_Curve448_PrimeOrder.PrimeLow == null || G_Curve448_PrimeOrder.PrimeLow.Length == 0)
				InitializeCurve448Order();

			SC448_BarrettNegate(ref a, nwords_a, G_Curve448_PrimeOrder);
		}

		/// <summary>
		/// Reduces a, then computes 2^(32*(WordsCount-1)+PrimeShift) - PrimeLow - a across the
		/// words with a signed borrow. An arithmetic shift of l keeps a borrow of -1 between words.
		/// </summary>
		internal static void SC448_BarrettNegate(ref uint[] a, int nwords_a, TSBBarrettPrime prime)
		{
			int i;
			long l = 0;

			SC448_BarrettReduce(ref a, nwords_a, 0, prime);

			for (i = 0; i < prime.LowWordsCount; ++i)
			{
				l -= prime.PrimeLow[i];
				l -= a[i];
				a[i] = (uint)l;
				l >>= 32;
			}
			for (; i < prime.WordsCount; ++i)
			{
				l -= a[i];
				a[i] = (uint)l;
                // The top word is not shifted, so adding 1 << PrimeShift below applies to the
                // value still held in l before truncation.
                if (i < prime.WordsCount - 1)
				    l >>= 32;
			}

			l += (uint)(1 << (int)(prime.PrimeShift));
			a[prime.WordsCount - 1] = (uint)l;
		}
	}
}
