/*
 * Computes SHA-3 digests and SHAKE128/SHAKE256 output through a TSHA3Context that the caller
 * holds. InitializeSHA3 derives the block length from the digest length and clears the state.
 * HashSHA3 gathers input in Buffer; each time a full block is ready, BlockSHA3 XORs it into the
 * 25-lane state A and runs 24 permutation rounds. FinalizeSHA3 or FinalizeSHAKE pads the last
 * partial block, absorbs it, reads the output bytes out of A and then clears A, while B, C and D
 * hold scratch values within a round.
 */
using System;
using System.Linq;
#pragma warning disable CS0219
#pragma warning disable CS0162
namespace SBSHA3
{
  using static SBUtils.__Global;


/// <summary>
/// State for one SHA-3 or SHAKE computation: A is the 5x5 grid of 64-bit lanes, indexed x + 5*y
/// through agx, and B, C and D are per-round scratch.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public struct TSHA3Context
{
public long Size;
/// <summary>
/// Digest length in bytes; it also fixes BlockLen.
/// </summary>
public int HashLength;
/// <summary>
/// Bytes absorbed per block: 200 minus twice HashLength.
/// </summary>
public int BlockLen;
public byte[] Buffer;
public uint BufSize;
public long[] A;
public long[] B;
public long[] C;
public long[] D;

/// <summary>
/// Sizes the buffer for a 144-byte block only; InitializeSHA3 resizes Buffer to the actual BlockLen
/// and replaces any lane array of the wrong length.
/// </summary>
public void Initialize()
{
	SetLength(ref Buffer,144);
	A = new long[25];
	B = new long[25];
	C = new long[5];
	D = new long[5];
}
};

[System.Runtime.InteropServices.ComVisible(true)]
public class __Global
{
/// <summary>
/// Rotation amounts for the Rho step, indexed by agx(x, y) in the same way as the lanes.
/// </summary>
public static readonly int[] RO = new int[] { 
	0, 1, 62, 28, 27, 36, 44, 6, 55, 20, 3, 10, 43, 25, 39, 41, 45, 15, 21, 8, 18, 2, 61, 56, 14
};
/// <summary>
/// Twenty-four constants, one per round, XORed into lane 0 at the Iota step.
/// </summary>
public static readonly ulong[] RC = new ulong[] { 
	0x1UL, 0x8082UL, 0x800000000000808AUL, 0x8000000080008000UL, 0x808BUL, 0x80000001UL, 0x8000000080008081UL, 0x8000000000008009UL, 0x8AUL, 0x88UL, 
	0x80008009UL, 0x8000000AUL, 0x8000808BUL, 0x800000000000008BUL, 0x8000000000008089UL, 0x8000000000008003UL, 0x8000000000008002UL, 
	0x8000000000000080UL, 0x800AUL, 0x800000008000000AUL, 0x8000000080008081UL, 0x8000000000008080UL, 0x80000001UL, 0x8000000080008008UL
};
/// <summary>
/// HashLength is in bytes: 32 gives BlockLen 136 and 16 gives 168. BlockSHA3 reads Buffer in 8-byte
/// lanes, so HashLength is expected to keep BlockLen a multiple of 8.
/// </summary>
public static void InitializeSHA3(ref TSHA3Context Context, int HashLength)
{
    int i;
	//This function initializes the Context for SHA-3 hashing with a digest of HashLength bytes.
	Context.Size = 0;
	Context.HashLength = HashLength;
	Context.BlockLen = 200 - 2 * HashLength;
	SetLength(ref Context.Buffer, Context.BlockLen);
	Context.BufSize = 0;
	
	// Arrays of the right size are reused and zeroed below; null or wrongly sized ones are
	// replaced.
	if ((Context.A?.Length ?? (0)) != 25)
	{
    	Context.A = new long[25];
	}
;
	
	if ((Context.B?.Length ?? (0)) != 25)
	{
    	Context.B = new long[25];
	}
; 
	
	if ((Context.C?.Length ?? (0)) != 5)
	{
    	Context.C = new long[5];
	}
;
	
	if ((Context.D?.Length ?? (0)) != 5)
	{
    	Context.D = new long[5];
	}
	;
	for (i = 0; i <= 25 - 1;i++)
	{
		Context.A[i] = 0;
		Context.B[i] = 0;
	};
	for (i = 0; i <= 5 - 1; i++)
	{
		Context.C[i] = 0;
		Context.D[i] = 0;
	};
}

/// <summary>
/// Copies input into Buffer up to BlockLen bytes at a time and absorbs each full block; a partial
/// tail stays in Buffer, with BufSize giving its length.
/// </summary>
public static void HashSHA3(ref TSHA3Context Context, byte[] Chunk, int StartIndex, uint Size)
{
	//This function updates the Context with Size number of bytes taken from Chunk at StartIndex.
	if (Size == 0)
	{
		return;
	};
	Context.Size = Context.Size + Size;
	while (!(Size <= 0))
	{
		// Takes the smaller of the room left in Buffer and the input still unread. Example:
		// BlockLen 136, 100 bytes pending and Size 50 means 36 bytes fill the block, it is
		// absorbed, and the next pass copies 14.
		uint ToCopy = Min((uint) Context.BlockLen - Context.BufSize, Size);
		SBMove(Chunk, StartIndex, Context.Buffer, (int) Context.BufSize, (int) ToCopy);
		Context.BufSize = Context.BufSize + ToCopy;
		Size = Size - ToCopy;
		if (Context.BufSize == (uint) Context.BlockLen)
		{
			BlockSHA3(ref Context);
			Context.BufSize = 0;
			// StartIndex only needs to move when the loop runs again, which happens only after a
			// full block; a partial copy ends the loop because Size reaches 0.
			StartIndex = StartIndex + (int) ToCopy;
		}
	}
}

public static byte[] HashSHA3(byte[] Buffer, int StartIndex, uint Size, int HashLength)
{
    byte[] result = default;
	//This function computes the Hash of Size number of bytes taken from Buffer at StartIndex.
	TSHA3Context Context = default(TSHA3Context);
	InitializeSHA3(ref Context, HashLength);
	HashSHA3(ref Context, Buffer, StartIndex, Size);
	result = FinalizeSHA3(ref Context);
	return result;
}

/// <summary>
/// Reuses the SHA-3 setup with HashLength 16 only to get a 168-byte block; the output length comes
/// from OutSize.
/// </summary>
public static byte[] SHAKE128(byte[] Buffer, int StartIndex, int Count, int OutSize)
{
    byte[] result = default;
    TSHA3Context Context = default(TSHA3Context);
	InitializeSHA3(ref Context, 16);
	HashSHA3(ref Context, Buffer, StartIndex, (uint) Count);
	result = FinalizeSHAKE(ref Context, OutSize);
	return result;
}

public static byte[] SHAKE256(byte[] Buffer, int StartIndex, int Count, int OutSize)
{
    byte[] result = default;
    TSHA3Context Context = default(TSHA3Context);
	InitializeSHA3(ref Context, 32);
	HashSHA3(ref Context, Buffer, StartIndex, (uint) Count);
	result = FinalizeSHAKE(ref Context, OutSize);
	return result;
}

public static byte[] FinalizeSHA3(ref TSHA3Context Context)
{
    byte[] result = default;
	//This function returns the message digest computed from Context.
    byte[] Hash = default;
    int c;
    
	// When just one byte is free, the opening and closing padding bits share it as 0x86; otherwise
	// 0x06 opens the padding, zeros fill the gap, and 0x80 ends the block.
	if (Context.BufSize == (uint) Context.BlockLen - 1)
	{
		Context.Buffer[(int) Context.BufSize] = 0x86;
	}
	else
	{
		Context.Buffer[(int) Context.BufSize] = 6;
		for (c = (int) (Context.BufSize + 1); c <= Context.BlockLen - 2;c++)
		{
			Context.Buffer[c] = 0;
		};
		Context.Buffer[Context.BlockLen - 1] = 0x80;
	};
    BlockSHA3(ref Context);
	// Eight bytes are written per lane, so the temporary holds whole lanes. Example: HashLength 28
	// writes lanes 0 to 3 (32 bytes), and only the first 28 are returned.
	SetLength(ref Hash, Context.HashLength * 8);
	c = 0;
	while (!(c >= Context.HashLength))
	{
		GetByteArrayFromInt64LE(Context.A[c >> 3],Hash, c);
		c = c + 8;
	};
    int d;
	// Clears the lanes after output; Size and BlockLen keep their values.
	for (d = 0; d <= 25 - 1;d++)
	{
		Context.A[d] = 0;
	};
	Context.BufSize = 0;
	SetLength(ref result, Context.HashLength);
	SBMove(Hash, 0, result, 0, Context.HashLength);	
	return result;
}

public static byte[] FinalizeSHAKE(ref TSHA3Context Context, int OutSize)
{
    byte[] result = default;
	//This function returns the SHAKE output of OutSize bytes computed from Context.
    byte[] Temp = null;
    int e;
    int c;
	// SHAKE padding: 0x1F opens it and 0x80 closes the block, merged into 0x9F when only one byte
	// is free.
	if (Context.BufSize == (uint) Context.BlockLen - 1)
	{
		Context.Buffer[(int) Context.BufSize] = 0x9F;
	}
	else
	{
		Context.Buffer[(int) Context.BufSize] = 0x1F;
		for (c = (int) (Context.BufSize + 1); c <= Context.BlockLen - 2; c++)
		{
			Context.Buffer[c] = 0;
		};
		Context.Buffer[Context.BlockLen - 1] = 0x80;
	};
	BlockSHA3(ref Context);
    // BlockSHA3 always XORs Buffer into A first, so zeroing Buffer makes each later call in the
    // squeeze loop a pure permutation.
    ZeroMemory(Context.Buffer);
	SetLength(ref Temp, Context.BlockLen);
	SetLength(ref result, OutSize);
	e = 0;
	// Each pass emits up to BlockLen bytes from the state and permutes between passes. Example:
	// OutSize 200 with BlockLen 168 copies 168 bytes, permutes, then copies 32; OutSize 0 copies
	// nothing and returns an empty array.
	while (true)
	{
		for (c = 0; c <= Context.BlockLen - 1; c += 8)
		{
			GetByteArrayFromInt64LE(Context.A[c >> 3], Temp, c);
		};
        int f = (int) (Min((long) OutSize, (long) Context.BlockLen));
		SBMove(Temp, 0, result, e, f);
		OutSize = OutSize - f;
		e = e + f;
		if (OutSize <= 0)
		{
			break;
		};
		BlockSHA3(ref Context);
	};
	for (c = 0; c <= 25 - 1; c++)
	{
		Context.A[c] = 0;
	};
	Context.BufSize = 0;
	return result;
}

/// <summary>
/// Rotates left by N using unsigned shifts. For N 0, C# takes the right shift by 64 modulo 64, so
/// the result is Value unchanged, which Rho relies on for lane 0.
/// </summary>
internal static long LRol(long Value, int N)
{
	long R1 =  (long) ((ulong) Value << (int) N);
	long R2 = (long) ((ulong) Value >> (int) (64 - N));
	return R1 | R2;
}

/// <summary>
/// Absorbs Buffer into the first BlockLen/8 lanes, then applies 24 rounds of Theta, Rho, Pi, Chi
/// and Iota to A.
/// </summary>
internal static void BlockSHA3(ref TSHA3Context Context)
{
	//This function is the core processing function for the algorithm.
	//Making A
    int i;
    int r;
	for (i = 0; i <= Context.BlockLen - 1; i += 8)
	{
		Context.A[i >> 3] = (long) ((ulong) Context.A[i >> 3] ^ (ulong) GetInt64LEFromByteArray(Context.Buffer, i));
	};

	    int Round;

	for (Round = 0; Round <=24 - 1;Round ++)
	{
        
		//Theta step
		for (i = 0; i <= 5 - 1; i++)
		{
			// Column parity: C[x] is the XOR of the five lanes in column x.
			Context.C[i] = Context.A[agx(i, 0)] ^ Context.A[agx(i, 1)] ^ Context.A[agx(i, 2)] ^ Context.A[agx(i, 3)] ^ Context.A[agx(i, 4)];
		};
		for (i = 0; i <= 5 - 1; i++)
		{	
			// agw wraps i-1 and i+1 into 0 to 4, so column 0 mixes in columns 4 and 1.
			Context.D[i] = Context.C[agw(i-1)] ^ LRol(Context.C[agw(i+1)], 1);
			for (r = 0; r <= 5 - 1; r++)
			{
				Context.A[agx(i, r)] = (long) Context.A[agx(i, r)] ^ (long) Context.D[i];
			};
		};
		
		//Rho & Pi steps
		for (i = 0; i <= 5 - 1; i++)
		{
			for (r = 0; r <= 5 - 1; r++)
			{
				// Rotates each lane and moves it from (i, r) to (r, 2i+3r mod 5). Example: lane
				// (1, 0) goes to index 10, rotated by RO[1].
				Context.B[agx(r, i * 2 + 3 * r)] = LRol(Context.A[agx(i, r)],RO[agx(i, r)]);
			};
		};
		
		//Chi step
		for (i = 0; i <= 5 - 1; i++)
		{
			for (r = 0; r <= 5 - 1; r++)
			{
				// Each lane is XORed with the complement of its x+1 neighbour ANDed with its x+2
				// neighbour, all read from B so that writes to A in this row don't feed back.
				Context.A[agx(i, r)] = Context.B[agx(i, r)] ^ ((~Context.B[agx(i + 1, r)]) & Context.B[agx(i + 2, r)]);
			};
		};
		//Iota step
		Context.A[0] = (long) (Context.A[0] ^ (long) RC[Round]);
	};
	// BufSize is reset here as well as by the callers.
	Context.BufSize = 0;

}

/// <summary>
/// Maps any int into 0 to 4; a negative value gets 5 added until it is non-negative, so -1 gives 4.
/// </summary>
private static int agw(int x)
{
	int result;
	if (x < 0)
	{	
		result = agw(x + 5);
	}
	else
	{
		result = x % 5;
	};
	return result;
}

/// <summary>
/// Flat lane index x + 5*y after wrapping both coordinates. Example: (6, -1) gives 1 + 20 = 21.
/// </summary>
private static int agx(int x, int y)
{
	return agw(x) + 5 * agw(y);
}

}

/// <summary>
/// Empty subclass of __Global with no members of its own.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class Unit : __Global
{
}
}
