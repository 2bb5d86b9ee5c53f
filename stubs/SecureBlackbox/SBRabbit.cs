// Replacement for the lost functions of the crypto library's SBRabbit unit: the Rabbit stream
// cipher (RFC 4503) over the unit's context (a keyed master instance and the working instance).
using System.Runtime.InteropServices;

namespace SBRabbit
{
	[ComVisible(true)]
	public class __Global
	{
		static readonly uint[] A = { 0x4D34D34D, 0xD34D34D3, 0x34D34D34, 0x4D34D34D, 0xD34D34D3, 0x34D34D34, 0x4D34D34D, 0xD34D34D3 };

		static uint Rotl(uint X, int N) { return (X << N) | (X >> (32 - N)); }

		static uint G(uint X)
		{
			ulong Square = (ulong)X * X;
			return (uint)(Square ^ (Square >> 32));
		}

		static void NextState(ref Rabbit_Instance I)
		{
			uint Carry = I.Carry;
			for (int j = 0; j < 8; j++)
			{
				uint Old = I.C[j];
				I.C[j] = Old + A[j] + Carry;
				Carry = (I.C[j] < Old || (Carry != 0 && I.C[j] == Old)) ? 1u : 0u;
			}
			I.Carry = (byte)Carry;
			uint[] g = new uint[8];
			for (int j = 0; j < 8; j++)
				g[j] = G(I.X[j] + I.C[j]);
			I.X[0] = g[0] + Rotl(g[7], 16) + Rotl(g[6], 16);
			I.X[1] = g[1] + Rotl(g[0], 8) + g[7];
			I.X[2] = g[2] + Rotl(g[1], 16) + Rotl(g[0], 16);
			I.X[3] = g[3] + Rotl(g[2], 8) + g[1];
			I.X[4] = g[4] + Rotl(g[3], 16) + Rotl(g[2], 16);
			I.X[5] = g[5] + Rotl(g[4], 8) + g[3];
			I.X[6] = g[6] + Rotl(g[5], 16) + Rotl(g[4], 16);
			I.X[7] = g[7] + Rotl(g[6], 8) + g[5];
		}

		static Rabbit_Instance Copy(Rabbit_Instance I)
		{
			Rabbit_Instance R = new Rabbit_Instance();
			R.X = (uint[])I.X.Clone();
			R.C = (uint[])I.C.Clone();
			R.K = (I.K != null) ? (uint[])I.K.Clone() : null;
			R.Carry = I.Carry;
			return R;
		}

		static uint Word(byte[] B, int Offset)
		{
			return (uint)(B[Offset] | (B[Offset + 1] << 8) | (B[Offset + 2] << 16) | (B[Offset + 3] << 24));
		}

		/// <summary>Key setup with the 16-byte Key; the keyed state is kept as the master instance.</summary>
		public static void Rabbit_Init(ref Rabbit_Context Context, byte[] Key)
		{
			uint k0 = Word(Key, 0), k1 = Word(Key, 4), k2 = Word(Key, 8), k3 = Word(Key, 12);
			Rabbit_Instance I = new Rabbit_Instance();
			I.K = new uint[] { k0, k1, k2, k3 };
			I.X = new uint[] { k0, (k3 << 16) | (k2 >> 16), k1, (k0 << 16) | (k3 >> 16), k2, (k1 << 16) | (k0 >> 16), k3, (k2 << 16) | (k1 >> 16) };
			I.C = new uint[] { Rotl(k2, 16), (k0 & 0xFFFF0000) | (k1 & 0xFFFF), Rotl(k3, 16), (k1 & 0xFFFF0000) | (k2 & 0xFFFF),
				Rotl(k0, 16), (k2 & 0xFFFF0000) | (k3 & 0xFFFF), Rotl(k1, 16), (k3 & 0xFFFF0000) | (k0 & 0xFFFF) };
			I.Carry = 0;
			for (int n = 0; n < 4; n++)
				NextState(ref I);
			for (int j = 0; j < 8; j++)
				I.C[j] ^= I.X[(j + 4) & 7];
			Context.Rabbit_Master = I;
			Context.Rabbit = Copy(I);
		}

		/// <summary>IV setup with the 8-byte IV, starting again from the master instance.</summary>
		public static void Rabbit_IVInit(ref Rabbit_Context Context, byte[] IV)
		{
			uint i0 = Word(IV, 0), i2 = Word(IV, 4);
			uint i1 = (i0 >> 16) | (i2 & 0xFFFF0000), i3 = (i2 << 16) | (i0 & 0xFFFF);
			Rabbit_Instance I = Copy(Context.Rabbit_Master);
			uint[] V = { i0, i1, i2, i3, i0, i1, i2, i3 };
			for (int j = 0; j < 8; j++)
				I.C[j] ^= V[j];
			for (int n = 0; n < 4; n++)
				NextState(ref I);
			Context.Rabbit = I;
		}

		/// <summary>XORs the 16-byte Input with the next 16 keystream bytes into Output.</summary>
		public static void Rabbit_Cipher(ref Rabbit_Context Context, byte[] Input, ref byte[] Output)
		{
			NextState(ref Context.Rabbit);
			uint[] X = Context.Rabbit.X;
			uint[] S = { X[0] ^ (X[5] >> 16) ^ (X[3] << 16), X[2] ^ (X[7] >> 16) ^ (X[5] << 16), X[4] ^ (X[1] >> 16) ^ (X[7] << 16), X[6] ^ (X[3] >> 16) ^ (X[1] << 16) };
			if (Output == null || Output.Length < 16)
				Output = new byte[16];
			for (int i = 0; i < 16; i++)
				Output[i] = (byte)(Input[i] ^ (byte)(S[i >> 2] >> (8 * (i & 3))));
		}
	}
}
