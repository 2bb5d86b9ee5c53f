// Replacement for the crypto library's lost SBMD unit: MD5 and MD2 with streaming contexts (the
// MD2 substitution table is taken from BouncyCastle's MD2 digest).
// Digest words hold the digest bytes in memory order (little-endian words), as the
// DigestToByteArray128 callers expect.
using System;
using System.Runtime.InteropServices;
using SBTypes;

namespace SBMD
{
	[ComVisible(true)]
	public struct TMD5Context
	{
		public long Size;
		public byte[] Buffer;
		public uint BufSize;
		public uint A;
		public uint B;
		public uint C;
		public uint D;
	}

	[ComVisible(true)]
	public struct TMD2Context
	{
		public long Size;
		public byte[] Buffer;
		public int BufSize;
		public byte[] Checksum;
		public byte[] State;
	}

	[ComVisible(true)]
	public class __Global
	{
		static readonly int[] MD5S = { 7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21 };

		static readonly uint[] MD5K = BuildMD5K();

		static uint[] BuildMD5K()
		{
			uint[] K = new uint[64];
			for (int i = 0; i < 64; i++)
				K[i] = (uint)(long)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
			return K;
		}

		static uint Rol(uint X, int N)
		{
			return (X << N) | (X >> (32 - N));
		}

		/// <summary>Compresses one block given as sixteen little-endian words into A..D.</summary>
		public static void InternalMD5(uint[] Block, ref uint A, ref uint B, ref uint C, ref uint D)
		{
			uint a = A, b = B, c = C, d = D;
			for (int i = 0; i < 64; i++)
			{
				uint F;
				int G;
				if (i < 16) { F = (b & c) | (~b & d); G = i; }
				else if (i < 32) { F = (d & b) | (~d & c); G = (5 * i + 1) & 15; }
				else if (i < 48) { F = b ^ c ^ d; G = (3 * i + 5) & 15; }
				else { F = c ^ (b | ~d); G = (7 * i) & 15; }
				uint T = d;
				d = c;
				c = b;
				b = b + Rol(a + F + MD5K[i] + Block[G], MD5S[(i >> 4) * 4 + (i & 3)]);
				a = T;
			}
			A += a; B += b; C += c; D += d;
		}

		static void BlockMD5(byte[] Chunk, int Offset, ref TMD5Context Context)
		{
			uint[] Block = new uint[16];
			for (int i = 0; i < 16; i++)
				Block[i] = BitConverter.ToUInt32(Chunk, Offset + i * 4);
			InternalMD5(Block, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
		}

		public static void InitializeMD5(ref TMD5Context Context)
		{
			Context.Buffer = new byte[64];
			Context.Size = 0;
			Context.BufSize = 0;
			Context.A = 0x67452301;
			Context.B = 0xEFCDAB89;
			Context.C = 0x98BADCFE;
			Context.D = 0x10325476;
		}

		public static void HashMD5(ref TMD5Context Context, byte[] Chunk, uint Size)
		{
			if (Size == 0)
				return;
			int Index = 0;
			Context.Size += Size;
			if (Context.BufSize > 0)
			{
				uint Rest = 64 - Context.BufSize;
				if (Rest > Size)
				{
					Array.Copy(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)Size);
					Context.BufSize += Size;
					return;
				}
				Array.Copy(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)Rest);
				BlockMD5(Context.Buffer, 0, ref Context);
				Context.BufSize = 0;
				Index += (int)Rest;
				Size -= Rest;
			}
			while (Size >= 64)
			{
				BlockMD5(Chunk, Index, ref Context);
				Index += 64;
				Size -= 64;
			}
			Array.Copy(Chunk, Index, Context.Buffer, 0, (int)Size);
			Context.BufSize = Size;
		}

		public static TMessageDigest128 FinalizeMD5(ref TMD5Context Context)
		{
			byte[] Tail = new byte[Context.BufSize < 56 ? 64 : 128];
			Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufSize);
			Tail[Context.BufSize] = 0x80;
			ulong Bits = (ulong)Context.Size << 3;
			for (int i = 0; i < 8; i++)
				Tail[Tail.Length - 8 + i] = (byte)(Bits >> (8 * i));
			for (int Offset = 0; Offset < Tail.Length; Offset += 64)
				BlockMD5(Tail, Offset, ref Context);
			TMessageDigest128 Result = new TMessageDigest128();
			Result.A = Context.A;
			Result.B = Context.B;
			Result.C = Context.C;
			Result.D = Context.D;
			Array.Clear(Context.Buffer, 0, Context.Buffer.Length);
			Context.BufSize = 0;
			return Result;
		}

		public static TMessageDigest128 HashMD5(byte[] Buffer, uint Size)
		{
			TMD5Context Context = new TMD5Context();
			InitializeMD5(ref Context);
			HashMD5(ref Context, Buffer, Size);
			return FinalizeMD5(ref Context);
		}

		public static TMessageDigest128 HashMD5(byte[] Buffer)
		{
			return HashMD5(Buffer, (uint)(Buffer != null ? Buffer.Length : 0));
		}

		static readonly byte[] MD2S = (byte[])typeof(Org.BouncyCastle.Crypto.Digests.MD2Digest).GetField("S", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

		static void BlockMD2(ref TMD2Context Context, byte[] Block)
		{
			byte[] X = new byte[48];
			Array.Copy(Context.State, X, 16);
			for (int i = 0; i < 16; i++)
			{
				X[16 + i] = Block[i];
				X[32 + i] = (byte)(Block[i] ^ X[i]);
			}
			int T = 0;
			for (int j = 0; j < 18; j++)
			{
				for (int k = 0; k < 48; k++)
				{
					X[k] ^= MD2S[T];
					T = X[k];
				}
				T = (T + j) & 0xFF;
			}
			Array.Copy(X, Context.State, 16);
			int L = Context.Checksum[15];
			for (int i = 0; i < 16; i++)
			{
				Context.Checksum[i] ^= MD2S[Block[i] ^ L];
				L = Context.Checksum[i];
			}
		}

		public static void InitializeMD2(ref TMD2Context Context)
		{
			Context.Size = 0;
			Context.Buffer = new byte[16];
			Context.BufSize = 0;
			Context.Checksum = new byte[16];
			Context.State = new byte[16];
		}

		public static void HashMD2(ref TMD2Context Context, byte[] Chunk, int StartIndex, int Count)
		{
			Context.Size += Count;
			for (int i = 0; i < Count; i++)
			{
				Context.Buffer[Context.BufSize++] = Chunk[StartIndex + i];
				if (Context.BufSize == 16)
				{
					BlockMD2(ref Context, Context.Buffer);
					Context.BufSize = 0;
				}
			}
		}

		public static TMessageDigest128 FinalizeMD2(ref TMD2Context Context)
		{
			byte[] Last = new byte[16];
			int Pad = 16 - Context.BufSize;
			Array.Copy(Context.Buffer, Last, Context.BufSize);
			for (int i = Context.BufSize; i < 16; i++)
				Last[i] = (byte)Pad;
			BlockMD2(ref Context, Last);
			BlockMD2(ref Context, (byte[])Context.Checksum.Clone());
			TMessageDigest128 Result = new TMessageDigest128();
			Result.A = BitConverter.ToUInt32(Context.State, 0);
			Result.B = BitConverter.ToUInt32(Context.State, 4);
			Result.C = BitConverter.ToUInt32(Context.State, 8);
			Result.D = BitConverter.ToUInt32(Context.State, 12);
			Context.BufSize = 0;
			return Result;
		}
	}
}
