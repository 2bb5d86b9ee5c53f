// Replacement for the lost functions of the crypto library's SBBlowfish unit: Blowfish over the
// unit's context record, with the expensive key schedule of bcrypt (EksBlowfish) and of
// bcrypt_pbkdf. The initial P-array and S-boxes (digits of pi) are taken from BouncyCastle's
// Blowfish engine.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SBBlowfish
{
	[ComVisible(true)]
	public class __Global
	{
		static uint[] Table(string Name)
		{
			return (uint[])typeof(Org.BouncyCastle.Crypto.Engines.BlowfishEngine).GetField(Name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		static readonly uint[] KP = Table("KP");
		static readonly uint[][] KS = { Table("KS0"), Table("KS1"), Table("KS2"), Table("KS3") };

		static uint GetP(ref TSBBlowfishContext C, int i)
		{
			switch (i)
			{
				case 0: return C.P0; case 1: return C.P1; case 2: return C.P2; case 3: return C.P3;
				case 4: return C.P4; case 5: return C.P5; case 6: return C.P6; case 7: return C.P7;
				case 8: return C.P8; case 9: return C.P9; case 10: return C.P10; case 11: return C.P11;
				case 12: return C.P12; case 13: return C.P13; case 14: return C.P14; case 15: return C.P15;
				case 16: return C.P16; default: return C.P17;
			}
		}

		static void SetP(ref TSBBlowfishContext C, int i, uint V)
		{
			switch (i)
			{
				case 0: C.P0 = V; break; case 1: C.P1 = V; break; case 2: C.P2 = V; break; case 3: C.P3 = V; break;
				case 4: C.P4 = V; break; case 5: C.P5 = V; break; case 6: C.P6 = V; break; case 7: C.P7 = V; break;
				case 8: C.P8 = V; break; case 9: C.P9 = V; break; case 10: C.P10 = V; break; case 11: C.P11 = V; break;
				case 12: C.P12 = V; break; case 13: C.P13 = V; break; case 14: C.P14 = V; break; case 15: C.P15 = V; break;
				case 16: C.P16 = V; break; default: C.P17 = V; break;
			}
		}

		static uint[] SBox(ref TSBBlowfishContext C, int i)
		{
			return i == 0 ? C.S0 : i == 1 ? C.S1 : i == 2 ? C.S2 : C.S3;
		}

		static uint F(ref TSBBlowfishContext C, uint X)
		{
			return ((C.S0[X >> 24] + C.S1[(X >> 16) & 255]) ^ C.S2[(X >> 8) & 255]) + C.S3[X & 255];
		}

		/// <summary>Encrypts the block whose left and right halves are L and R.</summary>
		public static void EncryptBlock(ref TSBBlowfishContext Context, ref uint L, ref uint R)
		{
			uint XL = L, XR = R;
			for (int i = 0; i < 16; i++)
			{
				XL ^= GetP(ref Context, i);
				XR ^= F(ref Context, XL);
				uint T = XL; XL = XR; XR = T;
			}
			uint T2 = XL; XL = XR; XR = T2;
			XR ^= Context.P16;
			XL ^= Context.P17;
			L = XL;
			R = XR;
		}

		public static void DecryptBlock(ref TSBBlowfishContext Context, ref uint L, ref uint R)
		{
			uint XL = L, XR = R;
			for (int i = 17; i > 1; i--)
			{
				XL ^= GetP(ref Context, i);
				XR ^= F(ref Context, XL);
				uint T = XL; XL = XR; XR = T;
			}
			uint T2 = XL; XL = XR; XR = T2;
			XR ^= Context.P1;
			XL ^= Context.P0;
			L = XL;
			R = XR;
		}

		static void InitState(ref TSBBlowfishContext Context)
		{
			Context.Initialize();
			for (int i = 0; i < 18; i++)
				SetP(ref Context, i, KP[i]);
			for (int s = 0; s < 4; s++)
				Array.Copy(KS[s], SBox(ref Context, s), 256);
		}

		// Reads the next big-endian word from Data, wrapping around at its end.
		static uint StreamWord(byte[] Data, ref int Pos)
		{
			uint W = 0;
			for (int i = 0; i < 4; i++)
			{
				W = (W << 8) | Data[Pos];
				Pos = (Pos + 1) % Data.Length;
			}
			return W;
		}

		// Mixes Key into the P-array, then re-encrypts the whole state, folding in Data when given.
		static void ExpandState(ref TSBBlowfishContext Context, byte[] Data, byte[] Key)
		{
			int KeyPos = 0, DataPos = 0;
			for (int i = 0; i < 18; i++)
				SetP(ref Context, i, GetP(ref Context, i) ^ StreamWord(Key, ref KeyPos));
			uint L = 0, R = 0;
			for (int i = 0; i < 18; i += 2)
			{
				if (Data != null)
				{
					L ^= StreamWord(Data, ref DataPos);
					R ^= StreamWord(Data, ref DataPos);
				}
				EncryptBlock(ref Context, ref L, ref R);
				SetP(ref Context, i, L);
				SetP(ref Context, i + 1, R);
			}
			for (int s = 0; s < 4; s++)
			{
				uint[] S = SBox(ref Context, s);
				for (int i = 0; i < 256; i += 2)
				{
					if (Data != null)
					{
						L ^= StreamWord(Data, ref DataPos);
						R ^= StreamWord(Data, ref DataPos);
					}
					EncryptBlock(ref Context, ref L, ref R);
					S[i] = L;
					S[i + 1] = R;
				}
			}
		}

		/// <summary>The standard Blowfish key schedule.</summary>
		public static void Initialize(ref TSBBlowfishContext Context, byte[] Key)
		{
			InitState(ref Context);
			ExpandState(ref Context, null, Key);
		}

		/// <summary>EksBlowfishSetup of bcrypt: 2^Rounds alternating expansions with key and salt.</summary>
		public static void EksInitialize(ref TSBBlowfishContext Context, int Rounds, byte[] Salt, byte[] Key)
		{
			InitState(ref Context);
			ExpandState(ref Context, Salt, Key);
			long Count = 1L << Rounds;
			for (long i = 0; i < Count; i++)
			{
				ExpandState(ref Context, null, Key);
				ExpandState(ref Context, null, Salt);
			}
		}

		/// <summary>Initial state expanded with Salt and Key (the first step of bcrypt_pbkdf's hash).</summary>
		public static void EksInitializeEx(ref TSBBlowfishContext Context, byte[] Salt, byte[] Key)
		{
			InitState(ref Context);
			ExpandState(ref Context, Salt, Key);
		}

		/// <summary>One expansion of the state with Key alone.</summary>
		public static void EksInitializeEx0(ref TSBBlowfishContext Context, byte[] Key)
		{
			ExpandState(ref Context, null, Key);
		}
	}
}
