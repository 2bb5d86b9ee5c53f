// Lost functions of SBSHA2 (block compression and finalization), written anew: digest words are
// the state words, written big-endian by DigestToByteArray256/512.
using System;
namespace SBSHA2
{
  using SBTypes;

public partial class __Global
{
/// <summary>
/// Every call here passes N from 2 to 25, so neither shift reaches 32 bits.
/// </summary>
static uint Ror32(uint X, int N)
{
	return (X >> N) | (X << (32 - N));
}

/// <summary>
/// Callers pass N from 1 to 61, which keeps both shifts below 64 bits.
/// </summary>
static ulong Ror64(ulong X, int N)
{
	return (X >> N) | (X << (64 - N));
}

/// <summary>
/// Compresses the 64-byte block at Chunk[StartIndex] into the context; W is the caller's 64-word
/// message schedule.
/// </summary>
public static void BlockSHA256(byte[] Chunk, int StartIndex, ref TSHA256Context Context, ref uint[] W)
{
	// The first 16 schedule words are the block's bytes read big-endian, four bytes to a word.
	for (int i = 0; i < 16; i++)
		W[i] = ((uint)Chunk[StartIndex + i * 4] << 24) | ((uint)Chunk[StartIndex + i * 4 + 1] << 16) | ((uint)Chunk[StartIndex + i * 4 + 2] << 8) | Chunk[StartIndex + i * 4 + 3];
	// The other 48 words are built from earlier ones; the uint sums wrap modulo 2^32.
	for (int i = 16; i < 64; i++)
	{
		uint S0 = Ror32(W[i - 15], 7) ^ Ror32(W[i - 15], 18) ^ (W[i - 15] >> 3);
		uint S1 = Ror32(W[i - 2], 17) ^ Ror32(W[i - 2], 19) ^ (W[i - 2] >> 10);
		W[i] = W[i - 16] + S0 + W[i - 7] + S1;
	}
	uint A = Context.A, B = Context.B, C = Context.C, D = Context.D, E = Context.E, F = Context.F, G = Context.G, H = Context.H;
	for (int i = 0; i < 64; i++)
	{
		uint T1 = H + (Ror32(E, 6) ^ Ror32(E, 11) ^ Ror32(E, 25)) + ((E & F) ^ (~E & G)) + SHA256K[i] + W[i];
		uint T2 = (Ror32(A, 2) ^ Ror32(A, 13) ^ Ror32(A, 22)) + ((A & B) ^ (A & C) ^ (B & C));
		H = G; G = F; F = E; E = D + T1; D = C; C = B; B = A; A = T1 + T2;
	}
	Context.A += A; Context.B += B; Context.C += C; Context.D += D;
	Context.E += E; Context.F += F; Context.G += G; Context.H += H;
}

/// <summary>
/// Same steps with 64-bit words: a 128-byte block, and W must hold 80 words.
/// </summary>
public static void BlockSHA512(byte[] Chunk, int StartIndex, ref TSHA512Context Context, ref ulong[] W)
{
	for (int i = 0; i < 16; i++)
	{
		ulong V = 0;
		for (int j = 0; j < 8; j++)
			V = (V << 8) | Chunk[StartIndex + i * 8 + j];
		W[i] = V;
	}
	for (int i = 16; i < 80; i++)
	{
		ulong S0 = Ror64(W[i - 15], 1) ^ Ror64(W[i - 15], 8) ^ (W[i - 15] >> 7);
		ulong S1 = Ror64(W[i - 2], 19) ^ Ror64(W[i - 2], 61) ^ (W[i - 2] >> 6);
		W[i] = W[i - 16] + S0 + W[i - 7] + S1;
	}
	ulong A = Context.A, B = Context.B, C = Context.C, D = Context.D, E = Context.E, F = Context.F, G = Context.G, H = Context.H;
	for (int i = 0; i < 80; i++)
	{
		ulong T1 = H + (Ror64(E, 14) ^ Ror64(E, 18) ^ Ror64(E, 41)) + ((E & F) ^ (~E & G)) + SHA512K[i] + W[i];
		ulong T2 = (Ror64(A, 28) ^ Ror64(A, 34) ^ Ror64(A, 39)) + ((A & B) ^ (A & C) ^ (B & C));
		H = G; G = F; F = E; E = D + T1; D = C; C = B; B = A; A = T1 + T2;
	}
	Context.A += A; Context.B += B; Context.C += C; Context.D += D;
	Context.E += E; Context.F += F; Context.G += G; Context.H += H;
}

public static TMessageDigest256 FinalizeSHA256(ref TSHA256Context Context)
{
	uint[] W = new uint[64];
	// Padding is 0x80, then zeros, then the bit count in the last 8 bytes. BufSize 55 fits one
	// block (0x80 at 55, length at 56–63); BufSize 56 needs 128 bytes.
	byte[] Tail = new byte[Context.BufSize < 56 ? 64 : 128];
	Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufSize);
	Tail[Context.BufSize] = 0x80;
	// Size counts bytes, and shifting by 3 turns it into a bit count.
	ulong Bits = (ulong)Context.Size << 3;
	for (int i = 0; i < 8; i++)
		Tail[Tail.Length - 1 - i] = (byte)(Bits >> (8 * i));
	// Each 64-byte piece of Tail is compressed like any full block.
	for (int Offset = 0; Offset < Tail.Length; Offset += 64)
		BlockSHA256(Tail, Offset, ref Context, ref W);
	TMessageDigest256 Result = new TMessageDigest256();
	// E to H go into the A2–D2 fields, which DigestToByteArray256 writes out after A1–D1.
	Result.A1 = Context.A;
	Result.B1 = Context.B;
	Result.C1 = Context.C;
	Result.D1 = Context.D;
	Result.A2 = Context.E;
	Result.B2 = Context.F;
	Result.C2 = Context.G;
	Result.D2 = Context.H;
	// Only BufSize is cleared; the chaining words keep the final state.
	Context.BufSize = 0;
	return Result;
}

public static TMessageDigest512 FinalizeSHA512(ref TSHA512Context Context)
{
	ulong[] W = new ulong[80];
	// The SHA-512 length field is 16 bytes, so below 112 buffered bytes the 0x80 and the length
	// fit in one 128-byte block.
	byte[] Tail = new byte[Context.BufSize < 112 ? 128 : 256];
	Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufSize);
	Tail[Context.BufSize] = 0x80;
	ulong Bits = (ulong)Context.Size << 3;
	for (int i = 0; i < 8; i++)
		Tail[Tail.Length - 1 - i] = (byte)(Bits >> (8 * i));
	// The three top bits of Size, which the shift by 3 drops, go into the byte just before the low
	// 8 length bytes.
	Tail[Tail.Length - 9] = (byte)((ulong)Context.Size >> 61);
	for (int Offset = 0; Offset < Tail.Length; Offset += 128)
		BlockSHA512(Tail, Offset, ref Context, ref W);
	TMessageDigest512 Result = new TMessageDigest512();
	Result.A1 = Context.A;
	Result.B1 = Context.B;
	Result.C1 = Context.C;
	Result.D1 = Context.D;
	Result.A2 = Context.E;
	Result.B2 = Context.F;
	Result.C2 = Context.G;
	Result.D2 = Context.H;
	Context.BufSize = 0;
	return Result;
}
}
}
