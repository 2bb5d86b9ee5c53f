// Replacement for the crypto library's lost SBSHA unit: SHA-1 with the streaming context whose
// fields its callers read. Digest words are the state words, written big-endian by
// DigestToByteArray160.
using System;
using System.Runtime.InteropServices;
using SBTypes;

namespace SBSHA
{
	[ComVisible(true)]
	public struct TSHA1Context
	{
		public long Size;
		public byte[] Buffer;
		public uint BufSize;
		public uint A;
		public uint B;
		public uint C;
		public uint D;
		public uint E;
	}

	[ComVisible(true)]
	public class __Global
	{
		static uint Rol(uint X, int N)
		{
			return (X << N) | (X >> (32 - N));
		}

		/// <summary>Compresses one 64-byte block taken from Chunk at Offset into A..E.</summary>
		public static void BlockSHA1(byte[] Chunk, int Offset, ref uint A, ref uint B, ref uint C, ref uint D, ref uint E)
		{
			uint[] W = new uint[80];
			for (int i = 0; i < 16; i++)
				W[i] = ((uint)Chunk[Offset + i * 4] << 24) | ((uint)Chunk[Offset + i * 4 + 1] << 16) | ((uint)Chunk[Offset + i * 4 + 2] << 8) | Chunk[Offset + i * 4 + 3];
			for (int i = 16; i < 80; i++)
				W[i] = Rol(W[i - 3] ^ W[i - 8] ^ W[i - 14] ^ W[i - 16], 1);
			uint a = A, b = B, c = C, d = D, e = E;
			for (int i = 0; i < 80; i++)
			{
				uint F, K;
				if (i < 20) { F = (b & c) | (~b & d); K = 0x5A827999; }
				else if (i < 40) { F = b ^ c ^ d; K = 0x6ED9EBA1; }
				else if (i < 60) { F = (b & c) | (b & d) | (c & d); K = 0x8F1BBCDC; }
				else { F = b ^ c ^ d; K = 0xCA62C1D6; }
				uint T = Rol(a, 5) + F + e + K + W[i];
				e = d; d = c; c = Rol(b, 30); b = a; a = T;
			}
			A += a; B += b; C += c; D += d; E += e;
		}

		public static void InitializeSHA1(out TSHA1Context Context)
		{
			Context = new TSHA1Context();
			Context.Buffer = new byte[64];
			Context.Size = 0;
			Context.BufSize = 0;
			Context.A = 0x67452301;
			Context.B = 0xEFCDAB89;
			Context.C = 0x98BADCFE;
			Context.D = 0x10325476;
			Context.E = 0xC3D2E1F0;
		}

		public static void HashSHA1(ref TSHA1Context Context, byte[] Chunk, uint Size)
		{
			HashSHA1(ref Context, Chunk, 0, Size);
		}

		public static void HashSHA1(ref TSHA1Context Context, byte[] Chunk, uint StartIndex, uint Size)
		{
			if (Size == 0)
				return;
			int Index = (int)StartIndex;
			Context.Size += Size;
			if (Context.BufSize > 0)
			{
				uint Rest = 64 - Context.BufSize;
				if (Rest > Size)
				{
					Array.Copy(Chunk, Index, Context.Buffer, (int)Context.BufSize, (int)Size);
					Context.BufSize += Size;
					return;
				}
				Array.Copy(Chunk, Index, Context.Buffer, (int)Context.BufSize, (int)Rest);
				BlockSHA1(Context.Buffer, 0, ref Context.A, ref Context.B, ref Context.C, ref Context.D, ref Context.E);
				Context.BufSize = 0;
				Index += (int)Rest;
				Size -= Rest;
			}
			while (Size >= 64)
			{
				BlockSHA1(Chunk, Index, ref Context.A, ref Context.B, ref Context.C, ref Context.D, ref Context.E);
				Index += 64;
				Size -= 64;
			}
			Array.Copy(Chunk, Index, Context.Buffer, 0, (int)Size);
			Context.BufSize = Size;
		}

		public static TMessageDigest160 FinalizeSHA1(ref TSHA1Context Context)
		{
			byte[] Tail = new byte[Context.BufSize < 56 ? 64 : 128];
			Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufSize);
			Tail[Context.BufSize] = 0x80;
			ulong Bits = (ulong)Context.Size << 3;
			for (int i = 0; i < 8; i++)
				Tail[Tail.Length - 1 - i] = (byte)(Bits >> (8 * i));
			for (int Offset = 0; Offset < Tail.Length; Offset += 64)
				BlockSHA1(Tail, Offset, ref Context.A, ref Context.B, ref Context.C, ref Context.D, ref Context.E);
			TMessageDigest160 Result = new TMessageDigest160();
			Result.A = Context.A;
			Result.B = Context.B;
			Result.C = Context.C;
			Result.D = Context.D;
			Result.E = Context.E;
			Array.Clear(Context.Buffer, 0, Context.Buffer.Length);
			Context.BufSize = 0;
			return Result;
		}

		public static TMessageDigest160 HashSHA1(byte[] Buffer, uint StartIndex, uint Size)
		{
			TSHA1Context Context;
			InitializeSHA1(out Context);
			HashSHA1(ref Context, Buffer, StartIndex, Size);
			return FinalizeSHA1(ref Context);
		}

		public static TMessageDigest160 HashSHA1(byte[] Buffer, uint Size)
		{
			return HashSHA1(Buffer, 0, Size);
		}

		public static TMessageDigest160 HashSHA1(byte[] Buffer)
		{
			return HashSHA1(Buffer, 0, (uint)(Buffer != null ? Buffer.Length : 0));
		}
	}
}
