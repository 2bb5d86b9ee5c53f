// Lost unit functions of SBRabbit: the Rabbit stream cipher (RFC 4503) over Rabbit_Context.
// Callers: TElBuiltInRabbitSymmetricCrypto (key setup, IV setup, 16-byte block keystream XOR).
using System;
using System.Runtime.InteropServices;

namespace SBRabbit
{
	[ComVisible(true)]
	public class __Global
	{
		static uint RotL(uint X, int N)
		{
			return (X << N) | (X >> (32 - N));
		}

		static uint GFunc(uint X)
		{
			ulong H = (ulong)X * X;
			return (uint)(H ^ (H >> 32));
		}

		static void NewInstance(ref Rabbit_Instance I)
		{
			if (I.X == null || I.X.Length != 8)
				I.X = new uint[8];
			if (I.C == null || I.C.Length != 8)
				I.C = new uint[8];
			if (I.K == null || I.K.Length != 4)
				I.K = new uint[4];
		}

		static void CopyInstance(ref Rabbit_Instance Dest, Rabbit_Instance Source)
		{
			NewInstance(ref Dest);
			Array.Copy(Source.X, Dest.X, 8);
			Array.Copy(Source.C, Dest.C, 8);
			Array.Copy(Source.K, Dest.K, 4);
			Dest.Carry = Source.Carry;
		}

		// The next-state function: counter update with carry, then the g-function mix.
		static void NextState(ref Rabbit_Instance I)
		{
			uint[] C = I.C, X = I.X;
			uint[] Old = (uint[])C.Clone();
			uint[] G = new uint[8];
			C[0] = unchecked(C[0] + 0x4D34D34D + I.Carry);
			C[1] = unchecked(C[1] + 0xD34D34D3 + (C[0] < Old[0] ? 1u : 0u));
			C[2] = unchecked(C[2] + 0x34D34D34 + (C[1] < Old[1] ? 1u : 0u));
			C[3] = unchecked(C[3] + 0x4D34D34D + (C[2] < Old[2] ? 1u : 0u));
			C[4] = unchecked(C[4] + 0xD34D34D3 + (C[3] < Old[3] ? 1u : 0u));
			C[5] = unchecked(C[5] + 0x34D34D34 + (C[4] < Old[4] ? 1u : 0u));
			C[6] = unchecked(C[6] + 0x4D34D34D + (C[5] < Old[5] ? 1u : 0u));
			C[7] = unchecked(C[7] + 0xD34D34D3 + (C[6] < Old[6] ? 1u : 0u));
			I.Carry = (byte)(C[7] < Old[7] ? 1 : 0);
			for (int J = 0; J < 8; J++)
				G[J] = GFunc(unchecked(X[J] + C[J]));
			unchecked
			{
				X[0] = G[0] + RotL(G[7], 16) + RotL(G[6], 16);
				X[1] = G[1] + RotL(G[0], 8) + G[7];
				X[2] = G[2] + RotL(G[1], 16) + RotL(G[0], 16);
				X[3] = G[3] + RotL(G[2], 8) + G[1];
				X[4] = G[4] + RotL(G[3], 16) + RotL(G[2], 16);
				X[5] = G[5] + RotL(G[4], 8) + G[3];
				X[6] = G[6] + RotL(G[5], 16) + RotL(G[4], 16);
				X[7] = G[7] + RotL(G[6], 8) + G[5];
			}
		}

		static uint ReadLE(byte[] B, int Offset)
		{
			return (uint)(B[Offset] | (B[Offset + 1] << 8) | (B[Offset + 2] << 16) | (B[Offset + 3] << 24));
		}

		/// <summary>
		/// Key setup from a 16-byte key. Both the master and the working instance get the keyed
		/// state, so a context with no IV set encrypts with the key alone.
		/// </summary>
		public static void Rabbit_Init(ref Rabbit_Context Context, byte[] Key)
		{
			if (Key == null || Key.Length < 16)
				throw new ArgumentException("Rabbit key must be 16 bytes");
			NewInstance(ref Context.Rabbit_Master);
			Rabbit_Instance M = Context.Rabbit_Master;
			uint K0 = ReadLE(Key, 0), K1 = ReadLE(Key, 4), K2 = ReadLE(Key, 8), K3 = ReadLE(Key, 12);
			M.K[0] = K0; M.K[1] = K1; M.K[2] = K2; M.K[3] = K3;
			M.X[0] = K0;
			M.X[2] = K1;
			M.X[4] = K2;
			M.X[6] = K3;
			M.X[1] = (K3 << 16) | (K2 >> 16);
			M.X[3] = (K0 << 16) | (K3 >> 16);
			M.X[5] = (K1 << 16) | (K0 >> 16);
			M.X[7] = (K2 << 16) | (K1 >> 16);
			M.C[0] = RotL(K2, 16);
			M.C[2] = RotL(K3, 16);
			M.C[4] = RotL(K0, 16);
			M.C[6] = RotL(K1, 16);
			M.C[1] = (K0 & 0xFFFF0000) | (K1 & 0xFFFF);
			M.C[3] = (K1 & 0xFFFF0000) | (K2 & 0xFFFF);
			M.C[5] = (K2 & 0xFFFF0000) | (K3 & 0xFFFF);
			M.C[7] = (K3 & 0xFFFF0000) | (K0 & 0xFFFF);
			M.Carry = 0;
			for (int J = 0; J < 4; J++)
				NextState(ref M);
			for (int J = 0; J < 8; J++)
				M.C[J] ^= M.X[(J + 4) & 7];
			Context.Rabbit_Master = M;
			CopyInstance(ref Context.Rabbit, M);
		}

		/// <summary>
		/// IV setup: the working instance is rebuilt from the keyed master state and the first
		/// 8 bytes of IV (the 64-bit Rabbit IV).
		/// </summary>
		public static void Rabbit_IVInit(ref Rabbit_Context Context, byte[] IV)
		{
			if (IV == null || IV.Length < 8)
				throw new ArgumentException("Rabbit IV must be at least 8 bytes");
			uint I0 = ReadLE(IV, 0), I2 = ReadLE(IV, 4);
			uint I1 = (I0 >> 16) | (I2 & 0xFFFF0000);
			uint I3 = (I2 << 16) | (I0 & 0x0000FFFF);
			CopyInstance(ref Context.Rabbit, Context.Rabbit_Master);
			Rabbit_Instance W = Context.Rabbit;
			W.C[0] ^= I0; W.C[1] ^= I1; W.C[2] ^= I2; W.C[3] ^= I3;
			W.C[4] ^= I0; W.C[5] ^= I1; W.C[6] ^= I2; W.C[7] ^= I3;
			for (int J = 0; J < 4; J++)
				NextState(ref W);
			Context.Rabbit = W;
		}

		/// <summary>
		/// XORs Input with the keystream into Output (grown to the input length when shorter).
		/// Each 16 bytes, or a final shorter piece, consume one keystream block.
		/// </summary>
		public static void Rabbit_Cipher(ref Rabbit_Context Context, byte[] Input, ref byte[] Output)
		{
			int Len = (Input != null) ? Input.Length : 0;
			if (Output == null || Output.Length < Len)
				Array.Resize(ref Output, Len);
			Rabbit_Instance W = Context.Rabbit;
			byte[] S = new byte[16];
			for (int Pos = 0; Pos < Len; Pos += 16)
			{
				NextState(ref W);
				uint[] X = W.X;
				uint[] Words =
				{
					X[0] ^ (X[5] >> 16) ^ (X[3] << 16),
					X[2] ^ (X[7] >> 16) ^ (X[5] << 16),
					X[4] ^ (X[1] >> 16) ^ (X[7] << 16),
					X[6] ^ (X[3] >> 16) ^ (X[1] << 16)
				};
				for (int J = 0; J < 4; J++)
				{
					S[J * 4] = (byte)Words[J];
					S[J * 4 + 1] = (byte)(Words[J] >> 8);
					S[J * 4 + 2] = (byte)(Words[J] >> 16);
					S[J * 4 + 3] = (byte)(Words[J] >> 24);
				}
				int N = Math.Min(16, Len - Pos);
				for (int J = 0; J < N; J++)
					Output[Pos + J] = (byte)(Input[Pos + J] ^ S[J]);
			}
			Context.Rabbit = W;
		}
	}
}
