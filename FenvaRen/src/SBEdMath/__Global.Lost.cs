// Lost functions of SBEdMath, written anew: field-element encoding for Curve25519 (ten limbs of
// 26/25 bits) and Curve448 (sixteen limbs of 28 bits), point encoding (RFC 8032), fixed-base scalar
// multiplication on edwards25519, scalar arithmetic modulo the group order L, the sliding-window
// recoding of a scalar and the signed-window recoding of a Curve448 scalar.
using System.Numerics;

namespace SBEdMath
{
	public partial class __Global
	{
		static readonly BigInteger P25519 = BigInteger.Pow(2, 255) - 19;
		static readonly BigInteger P448 = BigInteger.Pow(2, 448) - BigInteger.Pow(2, 224) - 1;
		static readonly BigInteger L25519 = BigInteger.Pow(2, 252) + BigInteger.Parse("27742317777372353535851937790883648493");
		static readonly int[] Pos25519 = { 0, 26, 51, 77, 102, 128, 153, 179, 204, 230 };

		static BigInteger FromLE(byte[] S, int Offset, int Count)
		{
			byte[] Le = new byte[Count + 1];
			System.Array.Copy(S, Offset, Le, 0, Count);
			return new BigInteger(Le);
		}

		static void ToLE(BigInteger V, byte[] S, int Offset, int Count)
		{
			byte[] Le = V.ToByteArray();
			for (int i = 0; i < Count; i++)
				S[Offset + i] = (i < Le.Length) ? Le[i] : (byte)0;
		}

		static BigInteger Mod(BigInteger V, BigInteger M)
		{
			V %= M;
			return V.Sign < 0 ? V + M : V;
		}

		static int[] Limbs25519(TSBFieldElement25519 f)
		{
			return new int[] { f.V0, f.V1, f.V2, f.V3, f.V4, f.V5, f.V6, f.V7, f.V8, f.V9 };
		}

		static BigInteger Value25519(TSBFieldElement25519 f)
		{
			int[] L = Limbs25519(f);
			BigInteger V = BigInteger.Zero;
			for (int i = 0; i < 10; i++)
				V += new BigInteger(L[i]) << Pos25519[i];
			return Mod(V, P25519);
		}

		static TSBFieldElement25519 Element25519(BigInteger V)
		{
			int[] L = new int[10];
			for (int i = 0; i < 10; i++)
			{
				int Bits = (i % 2 == 0) ? 26 : 25;
				L[i] = (int)((V >> Pos25519[i]) & ((BigInteger.One << Bits) - 1));
			}
			TSBFieldElement25519 h = new TSBFieldElement25519();
			h.V0 = L[0]; h.V1 = L[1]; h.V2 = L[2]; h.V3 = L[3]; h.V4 = L[4];
			h.V5 = L[5]; h.V6 = L[6]; h.V7 = L[7]; h.V8 = L[8]; h.V9 = L[9];
			return h;
		}

		internal static void FE25519_FromBytes(ref TSBFieldElement25519 h, byte[] s)
		{
			h = Element25519(FromLE(s, 0, 32) & ((BigInteger.One << 255) - 1));
		}

		internal static void FE25519_ToBytes(byte[] s, TSBFieldElement25519 h)
		{
			ToLE(Value25519(h), s, 0, 32);
		}

		static BigInteger Value448(TSBFieldElement448 f)
		{
			uint[] L = { f.L0, f.L1, f.L2, f.L3, f.L4, f.L5, f.L6, f.L7, f.L8, f.L9, f.L10, f.L11, f.L12, f.L13, f.L14, f.L15 };
			BigInteger V = BigInteger.Zero;
			for (int i = 0; i < 16; i++)
				V += new BigInteger(L[i]) << (28 * i);
			return Mod(V, P448);
		}

		/// <summary>Reads a 56-byte little-endian element; false when it is not below p.</summary>
		internal static bool FE448_FromBytes(ref TSBFieldElement448 h, byte[] s)
		{
			BigInteger V = FromLE(s, 0, 56);
			uint[] L = new uint[16];
			for (int i = 0; i < 16; i++)
				L[i] = (uint)((V >> (28 * i)) & 0xFFFFFFF);
			h.L0 = L[0]; h.L1 = L[1]; h.L2 = L[2]; h.L3 = L[3]; h.L4 = L[4]; h.L5 = L[5]; h.L6 = L[6]; h.L7 = L[7];
			h.L8 = L[8]; h.L9 = L[9]; h.L10 = L[10]; h.L11 = L[11]; h.L12 = L[12]; h.L13 = L[13]; h.L14 = L[14]; h.L15 = L[15];
			return V < P448;
		}

		internal static void FE448_ToBytes(byte[] s, TSBFieldElement448 h)
		{
			ToLE(Value448(h), s, 0, 56);
		}

		static void Encode25519(byte[] s, TSBFieldElement25519 X, TSBFieldElement25519 Y, TSBFieldElement25519 Z)
		{
			BigInteger ZInv = BigInteger.ModPow(Value25519(Z), P25519 - 2, P25519);
			BigInteger x = Mod(Value25519(X) * ZInv, P25519), y = Mod(Value25519(Y) * ZInv, P25519);
			ToLE(y, s, 0, 32);
			s[31] ^= (byte)((x.IsEven ? 0 : 1) << 7);
		}

		public static void GE25519_P3_ToBytes(byte[] s, TSBGroupElement25519_P3 h)
		{
			Encode25519(s, h.X, h.Y, h.Z);
		}

		public static void GE25519_ToBytes(byte[] s, TSBGroupElement25519_P2 h)
		{
			Encode25519(s, h.X, h.Y, h.Z);
		}

		static readonly BigInteger D25519 = Mod(-121665 * BigInteger.ModPow(121666, P25519 - 2, P25519), P25519);

		static BigInteger Inv25519(BigInteger V)
		{
			return BigInteger.ModPow(V, P25519 - 2, P25519);
		}

		static void Add25519(BigInteger x1, BigInteger y1, BigInteger x2, BigInteger y2, out BigInteger x3, out BigInteger y3)
		{
			BigInteger T = Mod(D25519 * x1 * x2 * y1 * y2, P25519);
			x3 = Mod((x1 * y2 + y1 * x2) * Inv25519(1 + T), P25519);
			y3 = Mod((y1 * y2 + x1 * x2) * Inv25519(Mod(1 - T, P25519)), P25519);
		}

		/// <summary>h = a * B, B the base point of edwards25519 (RFC 8032), a a 32-byte little-endian scalar.</summary>
		public static void GE25519_ScalarMultFixedBase(ref TSBGroupElement25519_P3 h, byte[] a)
		{
			BigInteger Bx, By;
			BasePoint25519(out Bx, out By);
			BigInteger Scalar = FromLE(a, 0, 32), Rx = 0, Ry = 1;
			for (int i = 255; i >= 0; i--)
			{
				Add25519(Rx, Ry, Rx, Ry, out Rx, out Ry);
				if (!((Scalar >> i) & 1).IsZero)
					Add25519(Rx, Ry, Bx, By, out Rx, out Ry);
			}
			h.X = Element25519(Rx);
			h.Y = Element25519(Ry);
			h.Z = Element25519(1);
			h.T = Element25519(Mod(Rx * Ry, P25519));
		}

		static TSBFieldElement448 Element448(BigInteger V)
		{
			TSBFieldElement448 h = new TSBFieldElement448();
			byte[] S = new byte[56];
			ToLE(Mod(V, P448), S, 0, 56);
			FE448_FromBytes(ref h, S);
			return h;
		}

		static uint[] Words32(BigInteger V, int Count)
		{
			uint[] W = new uint[Count];
			for (int i = 0; i < Count; i++)
				W[i] = (uint)((V >> (32 * i)) & uint.MaxValue);
			return W;
		}

		/// <summary>
		/// The unit's constants, derived from their definitions: d = -121665/121666 and sqrt(-1) of
		/// edwards25519 with the odd multiples B..15B of its base point (RFC 8032); the base points
		/// of edwards448 (RFC 8032) and of Goldilocks (y = 19, the even root for x); the low words
		/// of the Curve448 group order q = 2^446 - lo; and the two halves of the fixed-window
		/// adjustment (2^450 - 1) mod q, the even one first, the odd one (adding q) second, as
		/// SC448_ConvertToSignedWindowForm picks them by the scalar's parity.
		/// </summary>
		static __Global()
		{
			FE25519_D = Element25519(D25519);
			FE25519_D2 = Element25519(Mod(2 * D25519, P25519));
			FE25519_SQRTM1 = Element25519(BigInteger.ModPow(2, (P25519 - 1) / 4, P25519));

			BigInteger Bx, By;
			BasePoint25519(out Bx, out By);
			BigInteger B2x, B2y, Px = Bx, Py = By;
			Add25519(Bx, By, Bx, By, out B2x, out B2y);
			GE25519_PRECOMP_TABLE2 = new TSBGroupElement25519_Precomp[8];
			for (int i = 0; i < 8; i++)
			{
				GE25519_PRECOMP_TABLE2[i].YplusX = Element25519(Mod(Py + Px, P25519));
				GE25519_PRECOMP_TABLE2[i].YminusX = Element25519(Mod(Py - Px, P25519));
				GE25519_PRECOMP_TABLE2[i].xy2d = Element25519(Mod(2 * D25519 * Px * Py, P25519));
				Add25519(Px, Py, B2x, B2y, out Px, out Py);
			}

			BASE_POINT448_X = Element448(BigInteger.Parse("224580040295924300187604334099896036246789641632564134246125461686950415467406032909029192869357953282578032075146446173674602635247710"));
			BASE_POINT448_Y = Element448(BigInteger.Parse("298819210078481492676017930443930673437544040154080242095928241372331506189835876003536878655418784733982303233503462500531545062832660"));
			BigInteger D448 = P448 - 39081, Y = 19;
			BigInteger X2 = Mod((1 - Y * Y) * BigInteger.ModPow(Mod(1 - D448 * Y * Y, P448), P448 - 2, P448), P448);
			BigInteger X = BigInteger.ModPow(X2, (P448 + 1) / 4, P448);
			if (!X.IsEven)
				X = P448 - X;
			BASE_POINT448_GOLDILOCKS_X = Element448(X);

			BigInteger Lo = BigInteger.Parse("13818066809895115352007386748515426880336692474882178609894547503885");
			BigInteger Q = BigInteger.Pow(2, 446) - Lo;
			CURVE448_PRIME_ORDER_LOW = Words32(Lo, 7);
			BigInteger Adj = Mod(BigInteger.Pow(2, 450) - 1, Q);
			BigInteger AdjEven = Adj.IsEven ? Adj : Adj + Q, AdjOdd = Adj.IsEven ? Adj + Q : Adj;
			SCALARMUL448_FIXED_WINDOW_ADJUSTMENT = new uint[28];
			System.Array.Copy(Words32(AdjEven, 14), 0, SCALARMUL448_FIXED_WINDOW_ADJUSTMENT, 0, 14);
			System.Array.Copy(Words32(AdjOdd, 14), 0, SCALARMUL448_FIXED_WINDOW_ADJUSTMENT, 14, 14);
		}

		static void BasePoint25519(out BigInteger Bx, out BigInteger By)
		{
			By = Mod(4 * Inv25519(5), P25519);
			BigInteger U = Mod((By * By - 1) * Inv25519(Mod(D25519 * By * By + 1, P25519)), P25519);
			Bx = BigInteger.ModPow(U, (P25519 + 3) / 8, P25519);
			if (Mod(Bx * Bx - U, P25519) != 0)
				Bx = Mod(Bx * BigInteger.ModPow(2, (P25519 - 1) / 4, P25519), P25519);
			if (!Bx.IsEven)
				Bx = P25519 - Bx;
		}

		/// <summary>Reduces the 64-byte little-endian s modulo L into its first 32 bytes.</summary>
		public static void SC25519_Reduce(byte[] s)
		{
			ToLE(Mod(FromLE(s, 0, 64), L25519), s, 0, 64);
		}

		/// <summary>s[Offset..Offset+31] = (a * b + c) mod L, all 32-byte little-endian.</summary>
		public static void SC25519_MulAdd(byte[] s, int Offset, byte[] a, byte[] b, byte[] c)
		{
			ToLE(Mod(FromLE(a, 0, 32) * FromLE(b, 0, 32) + FromLE(c, 0, 32), L25519), s, Offset, 32);
		}

		/// <summary>Recodes the 256-bit scalar a into sliding-window digits (odd, |r| at most 15).</summary>
		internal static void slide(ref sbyte[] r, byte[] a)
		{
			for (int i = 0; i < 256; i++)
				r[i] = (sbyte)(1 & (a[i >> 3] >> (i & 7)));
			for (int i = 0; i < 256; i++)
			{
				if (r[i] == 0)
					continue;
				for (int b = 1; b <= 6 && i + b < 256; b++)
				{
					if (r[i + b] == 0)
						continue;
					if (r[i] + (r[i + b] << b) <= 15)
					{
						r[i] = (sbyte)(r[i] + (r[i + b] << b));
						r[i + b] = 0;
					}
					else if (r[i] - (r[i + b] << b) >= -15)
					{
						r[i] = (sbyte)(r[i] - (r[i + b] << b));
						for (int k = i + b; k < 256; k++)
						{
							if (r[k] == 0)
							{
								r[k] = 1;
								break;
							}
							r[k] = 0;
						}
					}
					else
						break;
				}
			}
		}

		public static void GE448_Extensible_ToBytes(byte[] s, TSBGroupElement448_Extensible p)
		{
			BigInteger ZInv = BigInteger.ModPow(Value448(p.Z), P448 - 2, P448);
			BigInteger x = Mod(Value448(p.X) * ZInv, P448), y = Mod(Value448(p.Y) * ZInv, P448);
			ToLE(y, s, 0, 56);
			s[56] = (byte)((x.IsEven ? 0 : 1) << 7);
		}

		/// <summary>
		/// Adds the adjustment (its first or second half, by the scalar's parity) to the scalar and
		/// halves the sum, giving the signed-window form of the scalar.
		/// </summary>
		internal static void SC448_ConvertToSignedWindowForm(ref uint[] outV, uint[] scalar, int nwords_scalar, uint[] prepared_data, int nwords_pd)
		{
			uint Mask = (uint)-(int)(scalar[0] & 1);
			uint Carry = SC448_AddNrExtPacked(ref outV, scalar, nwords_scalar, prepared_data, 0, nwords_pd, ~Mask);
			Carry += SC448_AddNrExtPacked(ref outV, outV, nwords_scalar, prepared_data, nwords_pd, nwords_pd, Mask);
			for (int i = 0; i < nwords_scalar; i++)
			{
				outV[i] >>= 1;
				if (i < nwords_scalar - 1)
					outV[i] |= outV[i + 1] << 31;
				else
					outV[i] |= Carry << 31;
			}
		}
	}
}
