// Replacement for the lost functions of the crypto library's SBRIPEMD unit: RIPEMD-160 over the
// context record whose fields its callers copy (Buffer, BufSize, the 64-bit message size, h1..h5).
// Digest words are read big-endian from the digest, as DigestToByteArray160 writes them back.
using System;
using System.Runtime.InteropServices;
using SBTypes;

namespace SBRIPEMD
{
	[ComVisible(true)]
	public struct TRMD160Context
	{
		public byte[] Buffer;
		public uint BufSize;
		public uint MessageSizeLo;
		public uint MessageSizeHi;
		public uint h1, h2, h3, h4, h5;
	}

	[ComVisible(true)]
	public class __Global
	{
		static readonly int[] RL = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 7, 4, 13, 1, 10, 6, 15, 3, 12, 0, 9, 5, 2, 14, 11, 8,
			3, 10, 14, 4, 9, 15, 8, 1, 2, 7, 0, 6, 13, 11, 5, 12, 1, 9, 11, 10, 0, 8, 12, 4, 13, 3, 7, 15, 14, 5, 6, 2,
			4, 0, 5, 9, 7, 12, 2, 10, 14, 1, 3, 8, 11, 6, 15, 13 };
		static readonly int[] RR = { 5, 14, 7, 0, 9, 2, 11, 4, 13, 6, 15, 8, 1, 10, 3, 12, 6, 11, 3, 7, 0, 13, 5, 10, 14, 15, 8, 12, 4, 9, 1, 2,
			15, 5, 1, 3, 7, 14, 6, 9, 11, 8, 12, 2, 10, 0, 4, 13, 8, 6, 4, 1, 3, 11, 15, 0, 5, 12, 2, 13, 9, 7, 10, 14,
			12, 15, 10, 4, 1, 5, 8, 7, 6, 2, 13, 14, 0, 3, 9, 11 };
		static readonly int[] SL = { 11, 14, 15, 12, 5, 8, 7, 9, 11, 13, 14, 15, 6, 7, 9, 8, 7, 6, 8, 13, 11, 9, 7, 15, 7, 12, 15, 9, 11, 7, 13, 12,
			11, 13, 6, 7, 14, 9, 13, 15, 14, 8, 13, 6, 5, 12, 7, 5, 11, 12, 14, 15, 14, 15, 9, 8, 9, 14, 5, 6, 8, 6, 5, 12,
			9, 15, 5, 11, 6, 8, 13, 12, 5, 12, 13, 14, 11, 8, 5, 6 };
		static readonly int[] SR = { 8, 9, 9, 11, 13, 15, 15, 5, 7, 7, 8, 11, 14, 14, 12, 6, 9, 13, 15, 7, 12, 8, 9, 11, 7, 7, 12, 7, 6, 15, 13, 11,
			9, 7, 15, 11, 8, 6, 6, 14, 12, 13, 5, 14, 13, 13, 7, 5, 15, 5, 8, 11, 14, 14, 6, 14, 6, 9, 12, 9, 12, 5, 15, 8,
			8, 5, 12, 9, 12, 5, 14, 6, 8, 13, 6, 5, 15, 13, 11, 11 };
		static readonly uint[] KL = { 0x00000000, 0x5A827999, 0x6ED9EBA1, 0x8F1BBCDC, 0xA953FD4E };
		static readonly uint[] KR = { 0x50A28BE6, 0x5C4DD124, 0x6D703EF3, 0x7A6D76E9, 0x00000000 };

		static uint Rol(uint X, int N) { return (X << N) | (X >> (32 - N)); }

		static uint F(int j, uint x, uint y, uint z)
		{
			switch (j >> 4)
			{
				case 0: return x ^ y ^ z;
				case 1: return (x & y) | (~x & z);
				case 2: return (x | ~y) ^ z;
				case 3: return (x & z) | (y & ~z);
				default: return x ^ (y | ~z);
			}
		}

		static void Block(ref TRMD160Context C, byte[] Data, int Offset)
		{
			uint[] X = new uint[16];
			for (int i = 0; i < 16; i++)
				X[i] = BitConverter.ToUInt32(Data, Offset + i * 4);
			uint al = C.h1, bl = C.h2, cl = C.h3, dl = C.h4, el = C.h5;
			uint ar = al, br = bl, cr = cl, dr = dl, er = el;
			for (int j = 0; j < 80; j++)
			{
				uint t = Rol(al + F(j, bl, cl, dl) + X[RL[j]] + KL[j >> 4], SL[j]) + el;
				al = el; el = dl; dl = Rol(cl, 10); cl = bl; bl = t;
				t = Rol(ar + F(79 - j, br, cr, dr) + X[RR[j]] + KR[j >> 4], SR[j]) + er;
				ar = er; er = dr; dr = Rol(cr, 10); cr = br; br = t;
			}
			uint T = C.h2 + cl + dr;
			C.h2 = C.h3 + dl + er;
			C.h3 = C.h4 + el + ar;
			C.h4 = C.h5 + al + br;
			C.h5 = C.h1 + bl + cr;
			C.h1 = T;
		}

		public static void InitializeRMD160(ref TRMD160Context Context)
		{
			Context.Buffer = new byte[64];
			Context.BufSize = 0;
			Context.MessageSizeLo = 0;
			Context.MessageSizeHi = 0;
			Context.h1 = 0x67452301;
			Context.h2 = 0xEFCDAB89;
			Context.h3 = 0x98BADCFE;
			Context.h4 = 0x10325476;
			Context.h5 = 0xC3D2E1F0;
		}

		public static void HashRMD160(ref TRMD160Context Context, byte[] Chunk, uint Size)
		{
			uint Lo = Context.MessageSizeLo + Size;
			if (Lo < Context.MessageSizeLo)
				Context.MessageSizeHi++;
			Context.MessageSizeLo = Lo;
			int Index = 0;
			while (Size > 0)
			{
				uint N = Math.Min(Size, 64 - Context.BufSize);
				Array.Copy(Chunk, Index, Context.Buffer, (int)Context.BufSize, (int)N);
				Context.BufSize += N;
				Index += (int)N;
				Size -= N;
				if (Context.BufSize == 64)
				{
					Block(ref Context, Context.Buffer, 0);
					Context.BufSize = 0;
				}
			}
		}

		public static TMessageDigest160 FinalizeRMD160(ref TRMD160Context Context)
		{
			ulong Bits = (((ulong)Context.MessageSizeHi << 32) | Context.MessageSizeLo) << 3;
			byte[] Tail = new byte[Context.BufSize < 56 ? 64 : 128];
			Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufSize);
			Tail[Context.BufSize] = 0x80;
			for (int i = 0; i < 8; i++)
				Tail[Tail.Length - 8 + i] = (byte)(Bits >> (8 * i));
			for (int Offset = 0; Offset < Tail.Length; Offset += 64)
				Block(ref Context, Tail, Offset);
			uint[] H = { Context.h1, Context.h2, Context.h3, Context.h4, Context.h5 };
			for (int i = 0; i < 5; i++)
				H[i] = (H[i] >> 24) | ((H[i] >> 8) & 0xFF00) | ((H[i] << 8) & 0xFF0000) | (H[i] << 24);
			TMessageDigest160 Result = new TMessageDigest160();
			Result.A = H[0]; Result.B = H[1]; Result.C = H[2]; Result.D = H[3]; Result.E = H[4];
			return Result;
		}

		public static TMessageDigest160 HashRMD160(byte[] Buffer, uint Size)
		{
			TRMD160Context Context = new TRMD160Context();
			InitializeRMD160(ref Context);
			HashRMD160(ref Context, Buffer, Size);
			return FinalizeRMD160(ref Context);
		}
	}
}
