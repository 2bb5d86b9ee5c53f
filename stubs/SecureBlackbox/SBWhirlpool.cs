// Replacement for the lost functions of the crypto library's SBWhirlpool unit: Whirlpool over the
// context record whose fields its callers copy (State, Buffer, BufferSize, the 256-bit BitsHashed
// counter). The round tables C0..C7 are taken from BouncyCastle's Whirlpool digest. Digest words
// are the state words, written big-endian by DigestToByteArray512.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using SBTypes;

namespace SBWhirlpool
{
	[ComVisible(true)]
	public struct TWhirlpoolContext
	{
		public ulong[] State;
		public byte[] Buffer;
		public int BufferSize;
		public byte[] BitsHashed;
	}

	[ComVisible(true)]
	public class __Global
	{
		static ulong[] Table(string Name)
		{
			return (ulong[])typeof(Org.BouncyCastle.Crypto.Digests.WhirlpoolDigest).GetField(Name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		static readonly ulong[][] C = { Table("C0"), Table("C1"), Table("C2"), Table("C3"), Table("C4"), Table("C5"), Table("C6"), Table("C7") };
		static readonly ulong[] RC = BuildRC();

		static ulong[] BuildRC()
		{
			ulong[] Result = new ulong[11];
			for (int r = 1; r <= 10; r++)
			{
				int i = 8 * (r - 1);
				for (int j = 0; j < 8; j++)
					Result[r] ^= C[j][i + j] & (0xFF00000000000000UL >> (8 * j));
			}
			return Result;
		}

		static ulong[] Rho(ulong[] X, ulong[] Key)
		{
			ulong[] Result = new ulong[8];
			for (int i = 0; i < 8; i++)
			{
				ulong V = Key[i];
				for (int j = 0; j < 8; j++)
					V ^= C[j][(int)(X[(i - j) & 7] >> (56 - 8 * j)) & 0xFF];
				Result[i] = V;
			}
			return Result;
		}

		static void Block(ref TWhirlpoolContext Context, byte[] Data, int Offset)
		{
			ulong[] M = new ulong[8];
			for (int i = 0; i < 8; i++)
				for (int b = 0; b < 8; b++)
					M[i] = (M[i] << 8) | Data[Offset + i * 8 + b];
			ulong[] K = (ulong[])Context.State.Clone();
			ulong[] S = new ulong[8];
			for (int i = 0; i < 8; i++)
				S[i] = M[i] ^ K[i];
			for (int r = 1; r <= 10; r++)
			{
				ulong[] RK = new ulong[8];
				RK[0] = RC[r];
				K = Rho(K, RK);
				S = Rho(S, K);
			}
			for (int i = 0; i < 8; i++)
				Context.State[i] ^= S[i] ^ M[i];
		}

		public static void InitializeWhirlpool(ref TWhirlpoolContext Context)
		{
			Context.State = new ulong[8];
			Context.Buffer = new byte[64];
			Context.BufferSize = 0;
			Context.BitsHashed = new byte[32];
		}

		// Adds Bytes * 8 to the 256-bit big-endian bit counter.
		static void Count(ref TWhirlpoolContext Context, ulong Bytes)
		{
			ulong Carry = Bytes << 3;
			ulong High = Bytes >> 61;
			for (int i = 31; i >= 0 && (Carry != 0 || High != 0); i--)
			{
				ulong V = Context.BitsHashed[i] + (Carry & 0xFF);
				Context.BitsHashed[i] = (byte)V;
				Carry = (Carry >> 8) | (High << 56);
				High >>= 8;
				Carry += V >> 8;
			}
		}

		public static void HashWhirlpool(ref TWhirlpoolContext Context, byte[] Chunk, uint StartIndex, uint Size)
		{
			Count(ref Context, Size);
			int Index = (int)StartIndex;
			while (Size > 0)
			{
				int N = (int)Math.Min(Size, (uint)(64 - Context.BufferSize));
				Array.Copy(Chunk, Index, Context.Buffer, Context.BufferSize, N);
				Context.BufferSize += N;
				Index += N;
				Size -= (uint)N;
				if (Context.BufferSize == 64)
				{
					Block(ref Context, Context.Buffer, 0);
					Context.BufferSize = 0;
				}
			}
		}

		public static TMessageDigest512 FinalizeWhirlpool(ref TWhirlpoolContext Context)
		{
			byte[] Tail = new byte[Context.BufferSize < 32 ? 64 : 128];
			Array.Copy(Context.Buffer, 0, Tail, 0, Context.BufferSize);
			Tail[Context.BufferSize] = 0x80;
			Array.Copy(Context.BitsHashed, 0, Tail, Tail.Length - 32, 32);
			for (int Offset = 0; Offset < Tail.Length; Offset += 64)
				Block(ref Context, Tail, Offset);
			TMessageDigest512 Result = new TMessageDigest512();
			Result.A1 = Context.State[0]; Result.B1 = Context.State[1]; Result.C1 = Context.State[2]; Result.D1 = Context.State[3];
			Result.A2 = Context.State[4]; Result.B2 = Context.State[5]; Result.C2 = Context.State[6]; Result.D2 = Context.State[7];
			return Result;
		}
	}
}
