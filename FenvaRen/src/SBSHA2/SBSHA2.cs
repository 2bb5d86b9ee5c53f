/*
 * Computes SHA-224, SHA-256, SHA-384 and SHA-512 digests, either in one call or step by step
 * through a context struct that the caller holds. Each variant runs in the same order: an
 * Initialize call loads the variant's starting words and prepares a 64- or 128-byte buffer, any
 * number of Hash calls feed bytes, and a Finalize call produces the digest. The update code keeps
 * partial blocks in the context and passes each full block to BlockSHA256 or BlockSHA512. SHA-224
 * and SHA-384 reuse the SHA-256 and SHA-512 update and finalize paths and differ only in their
 * starting words and in how many digest fields they keep.
 */
using System;
using System.Linq;
#pragma warning disable CS0219
#pragma warning disable CS0162
namespace SBSHA2
{
  using static SBUtils.__Global;
  using SBTypes;


/// <summary>
/// Running state for SHA-224 and SHA-256, passed by ref so that every update lands in the caller's
/// copy. Because it is a struct holding an array, copying it copies the Buffer reference, so two
/// copies share one pending-block buffer while keeping separate chaining words.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public struct TSHA256Context
{
/// <summary>
/// Total count of message bytes fed so far; each update adds its Size, and the Initialize methods
/// set it back to 0.
/// </summary>
public long Size;
public byte[] Buffer;
/// <summary>
/// Number of bytes waiting in Buffer; after every update it is below 64, since each full block is
/// compressed as soon as it is complete.
/// </summary>
public uint BufSize;
/// <summary>
/// A through H are the eight 32-bit chaining words carried from one block to the next.
/// </summary>
public uint A;
public uint B;
public uint C;
public uint D;
public uint E;
public uint F;
public uint G;
public uint H;

/// <summary>
/// Only allocates the buffer; InitializeSHA224 or InitializeSHA256 is still needed to set the
/// chaining words and counters, and both allocate the buffer themselves when it is missing.
/// </summary>
public void Initialize()
{
	Buffer = new byte[64];
}
};

/// <summary>
/// Same layout as TSHA256Context, used by SHA-384 and SHA-512, with 64-bit chaining words and a
/// 128-byte block buffer; copying it shares Buffer in the same way.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public struct TSHA512Context
{
public long Size;
public byte[] Buffer;
/// <summary>
/// Pending byte count, kept below 128 after every update.
/// </summary>
public uint BufSize;
public ulong A;
public ulong B;
public ulong C;
public ulong D;
public ulong E;
public ulong F;
public ulong G;
public ulong H;

public void Initialize()
{
	Buffer = new byte[128];
}
};

[System.Runtime.InteropServices.ComVisible(true)]
public partial class __Global
{
public static readonly uint[] SHA256K = new uint[] { 
	1116352408, 1899447441, 3049323471, 3921009573, 961987163, 1508970993, 2453635748, 2870763221, 3624381080, 310598401, 607225278, 1426881987, 1925078388, 2162078206, 2614888103, 3248222580, 3835390401, 4022224774, 264347078, 604807628, 770255983, 1249150122, 1555081692, 1996064986, 2554220882, 2821834349, 2952996808, 3210313671, 3336571891, 3584528711, 113926993, 338241895, 666307205, 773529912, 1294757372, 1396182291, 1695183700, 1986661051, 2177026350, 2456956037, 2730485921, 2820302411, 3259730800, 3345764771, 3516065817, 3600352804, 4094571909, 275423344, 430227734, 506948616, 659060556, 883997877, 958139571, 1322822218, 1537002063, 1747873779, 1955562222, 2024104815, 2227730452, 2361852424, 2428436474, 2756734187, 3204031479, 3329325298
};
public static readonly ulong[] SHA512K = new ulong[] { 
	4794697086780616226UL, 8158064640168781261UL, 13096744586834688815UL, 16840607885511220156UL, 4131703408338449720UL, 6480981068601479193UL, 10538285296894168987UL, 12329834152419229976UL, 15566598209576043074UL, 1334009975649890238UL, 2608012711638119052UL, 6128411473006802146UL, 8268148722764581231UL, 9286055187155687089UL, 11230858885718282805UL, 13951009754708518548UL, 16472876342353939154UL, 17275323862435702243UL, 1135362057144423861UL, 2597628984639134821UL, 3308224258029322869UL, 5365058923640841347UL, 6679025012923562964UL, 8573033837759648693UL, 10970295158949994411UL, 12119686244451234320UL, 12683024718118986047UL, 13788192230050041572UL, 14330467153632333762UL, 15395433587784984357UL, 489312712824947311UL, 1452737877330783856UL, 2861767655752347644UL, 3322285676063803686UL, 5560940570517711597UL, 5996557281743188959UL, 7280758554555802590UL, 8532644243296465576UL, 9350256976987008742UL, 10552545826968843579UL, 11727347734174303076UL, 12113106623233404929UL, 14000437183269869457UL, 14369950271660146224UL, 15101387698204529176UL, 15463397548674623760UL, 17586052441742319658UL, 1182934255886127544UL, 1847814050463011016UL, 2177327727835720531UL, 2830643537854262169UL, 3796741975233480872UL, 4115178125766777443UL, 5681478168544905931UL, 6601373596472566643UL, 7507060721942968483UL, 8399075790359081724UL, 8693463985226723168UL, 9568029438360202098UL, 10144078919501101548UL, 10430055236837252648UL, 11840083180663258601UL, 13761210420658862357UL, 14299343276471374635UL, 14566680578165727644UL, 15097957966210449927UL, 16922976911328602910UL, 17689382322260857208UL, 500013540394364858UL, 748580250866718886UL, 1242879168328830382UL, 1977374033974150939UL, 2944078676154940804UL, 3659926193048069267UL, 4368137639120453308UL, 4836135668995329356UL, 5532061633213252278UL, 6448918945643986474UL, 6902733635092675308UL, 7801388544844847127UL
};
public static void InitializeSHA224(ref TSHA256Context Context)
{
	//This function initializes the Context for SHA-224 hashing
	Context.Size = 0;
	// A default context has a null Buffer, which counts as length 0 and gets a fresh 64-byte
	// array; a buffer of the right size is reused and cleared, so no earlier message bytes remain
	// in it.
	if (!((uint) (Context.Buffer?.Length??(0))== 64))
	{
    	Context.Buffer = new byte[64];
	}
	else
	{
        ZeroMemory(Context.Buffer,0,Context.Buffer?.Length??(0));
	};
	Context.BufSize = 0;
	// Starting chaining words for SHA-224; they are what separates its output from SHA-256, since
	// both share HashSHA256 for updates.
	Context.A = 0xC1059ED8;
	Context.B = 0x367CD507;
	Context.C = 0x3070DD17;
	Context.D = 0xF70E5939;
	Context.E = 0xFFC00B31;
	Context.F = 0x68581511;
	Context.G = 0x64F98FA7;
	Context.H = 0xBEFA4FA4;
}

/// <summary>
/// Hands the work entirely to HashSHA256; the context's starting words, not this routine, make the
/// result SHA-224.
/// </summary>
public static void HashSHA224(ref TSHA256Context Context, byte[] Chunk, int StartIndex, uint Size)
{
	//This function updates the Context with Size number of bytes taken from Chunk at StartIndex.
	HashSHA256(ref Context, Chunk, StartIndex, Size);
}

/// <summary>
/// One-shot path: a local context is initialized, fed once and finalized, so nothing carries over
/// between calls.
/// </summary>
public static TMessageDigest224 HashSHA224(byte[] Buffer, int StartIndex, uint Size)
{
    TMessageDigest224 result;
	//This function computes the Hash of Size number of bytes taken from Buffer at StartIndex.
	TSHA256Context Context = default(TSHA256Context);
	InitializeSHA224(ref Context);
	HashSHA224(ref Context,Buffer,StartIndex,Size);
	result = FinalizeSHA224(ref Context);
	return result;
}

public static TMessageDigest224 FinalizeSHA224(ref TSHA256Context Context)
{
    // Runs the SHA-256 finalization on the state that SHA-224 initialized, then cuts the digest
    // down to seven fields.
    TMessageDigest224 result;
	//This function returns the computed hash from Context.
	result = SHADigest256To224(FinalizeSHA256(ref Context));
	return result;
}

public static void InitializeSHA256(ref TSHA256Context Context)
{
	//This function initializes the Context for SHA-256 hashing
	Context.Size = 0;
	if (!((uint) (Context.Buffer?.Length??(0))== 64))
	{
    	Context.Buffer = new byte[64];
	}
	else
	{
        ZeroMemory(Context.Buffer,0,Context.Buffer?.Length??(0));
	};
	Context.BufSize = 0;
	// Starting chaining words for SHA-256.
	Context.A = 0x6A09E667;
	Context.B = 0xBB67AE85;
	Context.C = 0x3C6EF372;
	Context.D = 0xA54FF53A;
	Context.E = 0x510E527F;
	Context.F = 0x9B05688C;
	Context.G = 0x1F83D9AB;
	Context.H = 0x5BE0CD19;
}

/// <summary>
/// Fills the pending buffer first and compresses it once it holds 64 bytes, then compresses whole
/// 64-byte blocks straight from Chunk and keeps the rest in Buffer. Example: with 60 bytes pending
/// and Size 10, 4 bytes complete the buffer, it is compressed, and the last 6 bytes become the new
/// pending block.
/// </summary>
public static void HashSHA256(ref TSHA256Context Context, byte[] Chunk, int StartIndex, uint Size)
{
    // One scratch array per update call, passed by ref to every BlockSHA256 call below.
    uint[] Block= new uint[64];
	//This function updates the Context with Size number of bytes taken from Chunk at StartIndex.
	if (Size == 0)
	{
		// A zero-length update leaves the context untouched, Size included.
		return;
	};
	// The whole update is counted before any branching, so Size stays correct whether the bytes
	// end up compressed or buffered.
	Context.Size = Context.Size + Size;
	if (Context.BufSize > 0)
	{
		uint RestSize = 64 - Context.BufSize;
		// Strictly greater: if the input exactly fills the buffer, control falls through, so the
		// full block is compressed now and BufSize returns to 0.
		if (RestSize > Size)
		{
			SBMove(Chunk,  StartIndex, Context.Buffer, (int)Context.BufSize, (int) Size);
			Context.BufSize = Context.BufSize + Size;
			return;
		};
		SBMove(Chunk,  StartIndex, Context.Buffer, (int)Context.BufSize, (int) RestSize);
		BlockSHA256(Context.Buffer, 0, ref Context, ref Block);
		Context.BufSize = 0;
		// Moves past the bytes just used to complete the buffer, so the loop below starts at fresh
		// input.
		StartIndex = StartIndex + (int) RestSize;
		Size = Size - RestSize;
	};
	// Full blocks are read directly from Chunk at StartIndex, with no copy into Buffer.
	while (!(Size < 64))
	{
		BlockSHA256(Chunk, StartIndex, ref Context, ref Block);
		StartIndex = StartIndex + 64;
		Size = Size - 64;
	};
	// The remainder is 0 to 63 bytes; it goes to the start of Buffer because any earlier pending
	// bytes were already compressed above.
	Context.BufSize = Size;
	SBMove(Chunk, StartIndex, Context.Buffer, 0, (int) (Size));
}

public static TMessageDigest256 HashSHA256(byte[] Buffer, int StartIndex, uint Size)
{
    TMessageDigest256 result;
	//This function computes the Hash of Size number of bytes taken from Buffer at StartIndex.
	TSHA256Context Context = default(TSHA256Context);
	InitializeSHA256(ref Context);
	HashSHA256(ref Context, Buffer, StartIndex, Size);
	result = FinalizeSHA256(ref Context);
	return result;
}

public static void InitializeSHA384(ref TSHA512Context Context)
{
	//This function initializes the Context for SHA-384 hashing
	Context.Size = 0;
	if (!((uint) (Context.Buffer?.Length??(0))== 128))
	{
    	Context.Buffer = new byte[128];
	}
	else
	{
        ZeroMemory(Context.Buffer,0,Context.Buffer?.Length??(0));
	};
	Context.BufSize = 0;
	// Starting words for SHA-384; with them, the SHA-512 update routine and finalizer produce a
	// SHA-384 result.
	Context.A = 0xcbbb9d5dc1059ed8;
	Context.B = 0x629a292a367cd507;
	Context.C = 0x9159015a3070dd17;
	Context.D = 0x152fecd8f70e5939;
	Context.E = 0x67332667ffc00b31;
	Context.F = 0x8eb44a8768581511;
	Context.G = 0xdb0c2e0d64f98fa7;
	Context.H = 0x47b5481dbefa4fa4;
}

/// <summary>
/// Passes straight to HashSHA512; only the starting words and FinalizeSHA384 differ from SHA-512.
/// </summary>
public static void HashSHA384(ref TSHA512Context Context, byte[] Chunk, int StartIndex, uint Size)
{
	//This function updates the Context with Size number of bytes taken from Chunk at StartIndex.
	HashSHA512(ref Context, Chunk, StartIndex, Size);
}

public static TMessageDigest384 HashSHA384(byte[] Buffer, int StartIndex, uint Size)
{
    TMessageDigest384 result;
	//This function computes the Hash of Size number of bytes taken from Buffer at StartIndex.
	TSHA512Context Context = default(TSHA512Context);
	InitializeSHA384(ref Context);
	HashSHA384(ref Context, Buffer, StartIndex, Size);
	result = FinalizeSHA384(ref Context);
	return result;
}

public static TMessageDigest384 FinalizeSHA384(ref TSHA512Context Context)
{
    TMessageDigest384 result;
	//This function returns the computed hash from Context.
    TMessageDigest512 Digest;
	Digest = FinalizeSHA512(ref Context);
	// The full SHA-512 digest is computed, and its first six 64-bit fields, A1, B1, C1, D1, A2 and
	// B2, become result fields A through F.
	result.A = Digest.A1;
	result.B = Digest.B1;
	result.C = Digest.C1;
	result.D = Digest.D1;
	result.E = Digest.A2;
	result.F = Digest.B2;
	return result;
}

public static void InitializeSHA512(ref TSHA512Context Context)
{
	//This function initializes the Context for SHA-512 hashing
	Context.Size = 0;
	if (!((uint) (Context.Buffer?.Length??(0))== 128))
	{
    	Context.Buffer = new byte[128];
	}
	else
	{
        ZeroMemory(Context.Buffer,0,Context.Buffer?.Length??(0));
	};
	Context.BufSize = 0;
	Context.A = 0x6a09e667f3bcc908;
	Context.B = 0xbb67ae8584caa73b;
	Context.C = 0x3c6ef372fe94f82b;
	Context.D = 0xa54ff53a5f1d36f1;
	Context.E = 0x510e527fade682d1;
	Context.F = 0x9b05688c2b3e6c1f;
	Context.G = 0x1f83d9abfb41bd6b;
	Context.H = 0x5be0cd19137e2179;
}

/// <summary>
/// Same buffering scheme as HashSHA256 with 128-byte blocks. Example: 100 bytes pending and Size
/// 300 give 28 bytes to finish the buffer, two direct blocks (256 bytes), and 16 bytes left
/// pending.
/// </summary>
public static void HashSHA512(ref TSHA512Context Context, byte[] Chunk, int StartIndex, uint Size)
{
    // Scratch of 80 64-bit words, shared by all BlockSHA512 calls in this update.
    ulong[] Block= new ulong[80];
	//This function updates the Context with Size number of bytes taken from Chunk at StartIndex.
	if (Size == 0)
	{
		return;
	};
	Context.Size = Context.Size + Size;
	if (Context.BufSize > 0)
	{
		uint RestSize = 128 - Context.BufSize;
		if (RestSize > Size)
		{
			SBMove(Chunk, StartIndex, Context.Buffer, (int) Context.BufSize, (int) Size);
			Context.BufSize = Context.BufSize + Size;
			return;
		};
		SBMove(Chunk,StartIndex, Context.Buffer, (int) Context.BufSize, (int) RestSize);
		BlockSHA512(Context.Buffer, 0, ref Context, ref Block);
		Context.BufSize = 0;
		StartIndex = StartIndex + (int) RestSize;
		Size = Size - RestSize;
	};
	while (!(Size < 128))
	{
		BlockSHA512(Chunk, StartIndex, ref Context, ref Block);
		StartIndex = StartIndex + 128;
		Size = Size - 128;
	};
	Context.BufSize = Size;
	SBMove(Chunk, StartIndex, Context.Buffer, 0, (int) (Size));
}

public static TMessageDigest512 HashSHA512(byte[] Buffer, int StartIndex, uint Size)
{
    TMessageDigest512 result;
	//This function computes the Hash of Size number of bytes taken from Buffer at StartIndex.
	TSHA512Context Context = default(TSHA512Context);
	InitializeSHA512(ref Context);
	HashSHA512(ref Context, Buffer, StartIndex, Size);
	result = FinalizeSHA512(ref Context);
	return result;
}

/// <summary>
/// Keeps fields A1 through D1 and A2 through C2, turning the 256-bit digest into the 224-bit one.
/// </summary>
internal static TMessageDigest224 SHADigest256To224(TMessageDigest256 Digest)
{
    TMessageDigest224 result;
	result.A1 = Digest.A1;
	result.B1 = Digest.B1;
	result.C1 = Digest.C1;
	result.D1 = Digest.D1;
	result.A2 = Digest.A2;
	result.B2 = Digest.B2;
	result.C2 = Digest.C2;
	return result;
}

}

/// <summary>
/// Empty subclass of __Global; it adds no members of its own.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class Unit : __Global
{
}
}
