// Replacement for the lost functions of the crypto library's SBBLAKE2 unit: BLAKE2s and BLAKE2b
// (RFC 7693), keyed or not, over the context records declared in the unit.
using System;
using System.Runtime.InteropServices;

namespace SBBLAKE2
{
	[ComVisible(true)]
	public class __Global
	{
		static readonly byte[,] Sigma = {
			{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
			{ 14, 10, 4, 8, 9, 15, 13, 6, 1, 12, 0, 2, 11, 7, 5, 3 },
			{ 11, 8, 12, 0, 5, 2, 15, 13, 10, 14, 3, 6, 7, 1, 9, 4 },
			{ 7, 9, 3, 1, 13, 12, 11, 14, 2, 6, 5, 10, 4, 0, 15, 8 },
			{ 9, 0, 5, 7, 2, 4, 10, 15, 14, 1, 11, 12, 6, 8, 3, 13 },
			{ 2, 12, 6, 10, 0, 11, 8, 3, 4, 13, 7, 5, 15, 14, 1, 9 },
			{ 12, 5, 1, 15, 14, 13, 4, 10, 0, 7, 6, 3, 9, 2, 8, 11 },
			{ 13, 11, 7, 14, 12, 1, 3, 9, 5, 0, 15, 4, 8, 6, 2, 10 },
			{ 6, 15, 14, 9, 11, 3, 0, 8, 12, 2, 13, 7, 1, 4, 10, 5 },
			{ 10, 2, 8, 4, 7, 6, 1, 5, 15, 11, 9, 14, 3, 12, 13, 0 } };

		static readonly uint[] IV32 = { 0x6A09E667, 0xBB67AE85, 0x3C6EF372, 0xA54FF53A, 0x510E527F, 0x9B05688C, 0x1F83D9AB, 0x5BE0CD19 };

		static readonly ulong[] IV64 = { 0x6A09E667F3BCC908, 0xBB67AE8584CAA73B, 0x3C6EF372FE94F82B, 0xA54FF53A5F1D36F1,
			0x510E527FADE682D1, 0x9B05688C2B3E6C1F, 0x1F83D9ABFB41BD6B, 0x5BE0CD19137E2179 };

		static uint Ror(uint X, int N) { return (X >> N) | (X << (32 - N)); }

		static ulong Ror(ulong X, int N) { return (X >> N) | (X << (64 - N)); }

		static void CompressS(ref TBlake2SContext Context, bool Last)
		{
			uint[] M = new uint[16];
			for (int i = 0; i < 16; i++)
				M[i] = BitConverter.ToUInt32(Context.Buffer, i * 4);
			uint[] V = new uint[16];
			Array.Copy(Context.H, V, 8);
			Array.Copy(IV32, 0, V, 8, 8);
			V[12] ^= Context.T[0];
			V[13] ^= Context.T[1];
			if (Last)
				V[14] = ~V[14];
			for (int r = 0; r < 10; r++)
				for (int i = 0; i < 8; i++)
				{
					int a = i < 4 ? i : (i - 4), b = i < 4 ? i + 4 : 4 + ((i - 3) & 3), c = i < 4 ? i + 8 : 8 + ((i - 2) & 3), d = i < 4 ? i + 12 : 12 + ((i - 1) & 3);
					uint X = M[Sigma[r, 2 * i]], Y = M[Sigma[r, 2 * i + 1]];
					V[a] += V[b] + X; V[d] = Ror(V[d] ^ V[a], 16);
					V[c] += V[d]; V[b] = Ror(V[b] ^ V[c], 12);
					V[a] += V[b] + Y; V[d] = Ror(V[d] ^ V[a], 8);
					V[c] += V[d]; V[b] = Ror(V[b] ^ V[c], 7);
				}
			for (int i = 0; i < 8; i++)
				Context.H[i] ^= V[i] ^ V[i + 8];
		}

		static void CompressB(ref TBlake2BContext Context, bool Last)
		{
			ulong[] M = new ulong[16];
			for (int i = 0; i < 16; i++)
				M[i] = BitConverter.ToUInt64(Context.Buffer, i * 8);
			ulong[] V = new ulong[16];
			Array.Copy(Context.H, V, 8);
			Array.Copy(IV64, 0, V, 8, 8);
			V[12] ^= Context.T[0];
			V[13] ^= Context.T[1];
			if (Last)
				V[14] = ~V[14];
			for (int r = 0; r < 12; r++)
				for (int i = 0; i < 8; i++)
				{
					int a = i < 4 ? i : (i - 4), b = i < 4 ? i + 4 : 4 + ((i - 3) & 3), c = i < 4 ? i + 8 : 8 + ((i - 2) & 3), d = i < 4 ? i + 12 : 12 + ((i - 1) & 3);
					ulong X = M[Sigma[r % 10, 2 * i]], Y = M[Sigma[r % 10, 2 * i + 1]];
					V[a] += V[b] + X; V[d] = Ror(V[d] ^ V[a], 32);
					V[c] += V[d]; V[b] = Ror(V[b] ^ V[c], 24);
					V[a] += V[b] + Y; V[d] = Ror(V[d] ^ V[a], 16);
					V[c] += V[d]; V[b] = Ror(V[b] ^ V[c], 63);
				}
			for (int i = 0; i < 8; i++)
				Context.H[i] ^= V[i] ^ V[i + 8];
		}

		public static void InitializeBlake2S(ref TBlake2SContext Context, int HashLength, byte[] Key)
		{
			int KeyLen = (Key != null) ? Key.Length : 0;
			if (HashLength < 1 || HashLength > 32 || KeyLen > 32)
				throw new ArgumentException("Invalid BLAKE2s parameters");
			Context.Initialize();
			Array.Copy(IV32, Context.H, 8);
			Context.H[0] ^= 0x01010000u ^ ((uint)KeyLen << 8) ^ (uint)HashLength;
			Context.HashLength = HashLength;
			Context.BlockLen = 64;
			Context.BufSize = 0;
			if (KeyLen > 0)
			{
				Array.Copy(Key, Context.Buffer, KeyLen);
				Context.BufSize = 64;
			}
		}

		public static void HashBlake2S(ref TBlake2SContext Context, byte[] Buffer, int StartIndex, uint Count)
		{
			while (Count > 0)
			{
				if (Context.BufSize == 64)
				{
					Context.T[0] += 64;
					if (Context.T[0] < 64)
						Context.T[1]++;
					CompressS(ref Context, false);
					Context.BufSize = 0;
				}
				int N = (int)Math.Min(Count, (uint)(64 - Context.BufSize));
				Array.Copy(Buffer, StartIndex, Context.Buffer, Context.BufSize, N);
				Context.BufSize += N;
				StartIndex += N;
				Count -= (uint)N;
			}
		}

		public static byte[] FinalizeBlake2S(ref TBlake2SContext Context)
		{
			Context.T[0] += (uint)Context.BufSize;
			if (Context.T[0] < (uint)Context.BufSize)
				Context.T[1]++;
			Array.Clear(Context.Buffer, Context.BufSize, 64 - Context.BufSize);
			CompressS(ref Context, true);
			byte[] Result = new byte[Context.HashLength];
			for (int i = 0; i < Context.HashLength; i++)
				Result[i] = (byte)(Context.H[i / 4] >> (8 * (i % 4)));
			return Result;
		}

		public static void InitializeBlake2B(ref TBlake2BContext Context, int HashLength, byte[] Key)
		{
			int KeyLen = (Key != null) ? Key.Length : 0;
			if (HashLength < 1 || HashLength > 64 || KeyLen > 64)
				throw new ArgumentException("Invalid BLAKE2b parameters");
			Context.Initialize();
			Array.Copy(IV64, Context.H, 8);
			Context.H[0] ^= 0x01010000ul ^ ((ulong)KeyLen << 8) ^ (ulong)HashLength;
			Context.HashLength = HashLength;
			Context.BlockLen = 128;
			Context.BufSize = 0;
			if (KeyLen > 0)
			{
				Array.Copy(Key, Context.Buffer, KeyLen);
				Context.BufSize = 128;
			}
		}

		public static void HashBlake2B(ref TBlake2BContext Context, byte[] Buffer, int StartIndex, ulong Count)
		{
			while (Count > 0)
			{
				if (Context.BufSize == 128)
				{
					Context.T[0] += 128;
					if (Context.T[0] < 128)
						Context.T[1]++;
					CompressB(ref Context, false);
					Context.BufSize = 0;
				}
				int N = (int)Math.Min(Count, (ulong)(128 - Context.BufSize));
				Array.Copy(Buffer, StartIndex, Context.Buffer, Context.BufSize, N);
				Context.BufSize += N;
				StartIndex += N;
				Count -= (ulong)N;
			}
		}

		public static byte[] FinalizeBlake2B(ref TBlake2BContext Context)
		{
			Context.T[0] += (ulong)Context.BufSize;
			if (Context.T[0] < (ulong)Context.BufSize)
				Context.T[1]++;
			Array.Clear(Context.Buffer, Context.BufSize, 128 - Context.BufSize);
			CompressB(ref Context, true);
			byte[] Result = new byte[Context.HashLength];
			for (int i = 0; i < Context.HashLength; i++)
				Result[i] = (byte)(Context.H[i / 8] >> (8 * (i % 8)));
			return Result;
		}
	}
}
