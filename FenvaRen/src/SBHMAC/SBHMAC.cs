/*
 * Computes HMAC codes over MD5, SHA-1, SHA-224, SHA-256, SHA-384 and SHA-512, with every call
 * taking the caller's context struct by ref so state carries across calls. The MD5 and SHA-1 paths
 * keep their own chaining registers, a 64-byte block buffer and both pads in the context and feed
 * whole blocks to the compression routines. The SHA-2 paths keep only the outer pad and leave
 * buffering to an SBSHA2 context, finishing with a separate outer hash in their Finalize methods.
 * Each Initialize method turns the key into a block-sized, zero-padded value, hashes key XOR 0x36
 * into the inner state and keeps key XOR 0x5C for the outer pass, so it must run before any Hash
 * call on that context.
 */
using System;
using SBSHA;
using SBMD;
using SBTypes;
using SBUtils;

namespace SBHMAC
{
    [System.Runtime.InteropServices.ComVisible(true)]
	public partial class __Global
	{
        /// <summary>
        /// Resets the context and prepares HMAC-MD5 for Key. Arrays that already have the expected
        /// length are reused, with Buffer and NKey zeroed, and others are reallocated, so a default
        /// struct works without Initialize. It ends with A to D holding MD5 of the 64-byte inner
        /// pad block, and Size counting only message bytes fed afterwards.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void InitializeMACMD5(ref TMACMD5Context Context, byte[] Key)
		{
            Context.Size = 0;
            if (Context.iKey == null || Context.iKey.Length != 64)
                Context.iKey = new byte[64]; 
            if (Context.oKey == null || Context.oKey.Length != 80)
                Context.oKey = new byte[80]; 
            if (Context.Buffer == null || Context.Buffer.Length != 64)
                Context.Buffer = new byte[64]; 
            else 
                SBUtils.__Global.ZeroMemory(Context.Buffer, 0, Context.Buffer.Length); 
            Context.BufSize = 0;
            if (Context.NKey == null || Context.NKey.Length != 64)
                Context.NKey = new byte[64]; 
            else 
                SBUtils.__Global.ZeroMemory(Context.NKey, 0, Context.NKey.Length); 
            // A null key is treated like an empty one, so NKey stays zeroed.
            int keyLength = Key != null ? Key.Length : 0;
            // Keys longer than the 64-byte block are replaced by their 16-byte MD5 digest and the
            // rest of NKey stays zero; a 100-byte key becomes 16 digest bytes followed by 48
            // zeros.
            if (keyLength > 64)
            {
                TMessageDigest128 Result = SBMD.__Global.HashMD5(Key, (uint) keyLength);
                byte[] digestBytes = SBUtils.__Global.DigestToByteArray128(Result);
                SBUtils.__Global.SBMove(digestBytes, 0, Context.NKey, 0, digestBytes != null ? digestBytes.Length : 0);
                SBUtils.__Global.ReleaseArray(ref digestBytes);
            }
            else 
                SBUtils.__Global.SBMove(Key, 0, Context.NKey, 0, keyLength); 
            {
                // Builds the inner (0x36) and outer (0x5C) HMAC pads over all 64 NKey bytes; oKey
                // is 80 long, but only its first 64 bytes are written here, and the other 16 match
                // the MD5 digest length.
                int stop1 = Context.NKey.Length - 1;
                for (int i = 0; i <= stop1; i++)
                {
                    Context.iKey[i] = (byte) (Context.NKey[i] ^ 54);
                    Context.oKey[i] = (byte) (Context.NKey[i] ^ 92);
                }
            }

            // Standard MD5 initial chaining values, which must be in place before the inner pad
            // block is compressed.
            Context.A = 1732584193u;
            Context.B = 4023233417u;
            Context.C = 2562383102u;
            Context.D = 271733878u;
            uint[] tmpBuffer = new uint [16]; 
            // Packs the 64 inner-pad bytes into the sixteen words InternalMD5 takes and compresses
            // them, so message data hashed later follows the pad as HMAC requires.
            SBUtils.__Global.SBMove((Array) Context.iKey, 0, (Array) tmpBuffer, 0, 64);
            SBMD.__Global.InternalMD5(tmpBuffer, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
            SBUtils.__Global.ReleaseArray(ref tmpBuffer);
        }
        /// <summary>
        /// Feeds Chunk into the inner MD5 hash, keeping at most 63 unprocessed bytes in Buffer
        /// between calls; null or empty chunks change nothing. Example: with BufSize 10 and a
        /// 100-byte chunk, 54 bytes complete and compress the buffer, and the remaining 46 are
        /// under 64, so they go to Buffer[0..45] and BufSize becomes 46.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void HashMACMD5(ref TMACMD5Context Context, byte[] Chunk)
		{
            uint Size = (uint) (Chunk != null ? Chunk.Length : 0);
            if (Size == 0)
                return;
            // Size grows by the full chunk length before either later return, so it counts every
            // message byte accepted.
            Context.Size = Context.Size + Size;
            uint iOffset = 0;
            uint[] TmpBuffer = new uint [16]; 
            if (Context.BufSize > 0)
            {
                uint Gap = 64 - Context.BufSize;
                // When the chunk exactly fills the gap, the else branch runs, so a full 64-byte
                // buffer is compressed at once and never left pending.
                if (Gap > Size)
                {
                    SBUtils.__Global.SBMove(Chunk, 0, Context.Buffer, (int) Context.BufSize, (int) Size);
                    Context.BufSize = Context.BufSize + Size;
                    return;
                }
                else 
                {
                    SBUtils.__Global.SBMove(Chunk, 0, Context.Buffer, (int) Context.BufSize, (int) Gap);
                    // iOffset marks where unconsumed chunk data starts, and Size now counts only
                    // those remaining bytes.
                    iOffset = iOffset + Gap;
                    Size = Size - Gap;
                    SBUtils.__Global.SBMove((Array) Context.Buffer, 0, (Array) TmpBuffer, 0, 64);
                    SBMD.__Global.InternalMD5(TmpBuffer, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
                    Context.BufSize = 0;
                }
            }
            uint Index = 0;
            uint Complete;
            while (true)
            {
                if (Size < 64)
                    break;
                // Offset in Chunk of the next whole block: bytes spent filling the buffer plus
                // blocks already processed.
                Complete = Index + iOffset;
                SBUtils.__Global.SBMove((Array) Chunk, (int) Complete, (Array) TmpBuffer, 0, 64);
                SBMD.__Global.InternalMD5(TmpBuffer, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
                Index = Index + 64;
                Size = Size - 64;
            }
            // A tail shorter than a block is saved at the start of Buffer; BufSize is zero here
            // because it was either zero on entry or the filled buffer was just compressed.
            if (Size > 0)
            {
                Complete = Index + iOffset;
                SBUtils.__Global.SBMove(Chunk, (int) Complete, Context.Buffer, 0, (int) Size);
                Context.BufSize = Size;
            }
        }
        /// <summary>
        /// Hashes Count bytes of Chunk from Offset by copying them into a temporary array and
        /// passing it to the whole-array overload, so buffering and Size behave the same.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void HashMACMD5(ref TMACMD5Context Context, byte[] Chunk, int Offset, int Count)
		{
            byte[] tmpBuffer = null; 
            SBUtils.__Global.SetLength(ref tmpBuffer, Count);
            SBUtils.__Global.SBMove(Chunk, Offset, tmpBuffer, 0, Count);
            __Global.HashMACMD5(ref Context, tmpBuffer);
            SBUtils.__Global.ReleaseArray(ref tmpBuffer);
        }
        /// <summary>
        /// SHA-1 counterpart of InitializeMACMD5, with the same reuse-or-allocate handling of the
        /// context arrays, the same 64-byte block and pads, and the inner pad block processed
        /// through BlockMACSHA1.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void InitializeMACSHA1(ref TMACSHA1Context Context, byte[] Key)
		{
            Context.Size = 0;
            if (Context.Buffer == null || Context.Buffer.Length != 64)
                Context.Buffer = new byte[64]; 
            else 
                SBUtils.__Global.ZeroMemory(Context.Buffer, 0, Context.Buffer.Length); 
            if (Context.NKey == null || Context.NKey.Length != 64)
                Context.NKey = new byte[64]; 
            else 
                SBUtils.__Global.ZeroMemory(Context.NKey, 0, Context.NKey.Length); 
            if (Context.iKey == null || Context.iKey.Length != 64)
                Context.iKey = new byte[64]; 
            // oKey has 84 bytes, 64 for the pad plus 20, the SHA-1 digest length; the pad loop
            // below writes only the first 64.
            if (Context.oKey == null || Context.oKey.Length != 84)
                Context.oKey = new byte[84]; 
            Context.BufSize = 0;
            int keyLength = Key != null ? Key.Length : 0;
            // Keys over 64 bytes are replaced by their 20-byte SHA-1 digest, filling NKey[0..19]
            // and leaving 44 zero bytes.
            if (keyLength > 64)
            {
                TMessageDigest160 Result = SBSHA.__Global.HashSHA1(Key, (uint) keyLength);
                byte[] digestBytes = SBUtils.__Global.DigestToByteArray160(Result);
                SBUtils.__Global.SBMove(digestBytes, 0, Context.NKey, 0, digestBytes != null ? digestBytes.Length : 0);
                SBUtils.__Global.ReleaseArray(ref digestBytes);
            }
            else 
                SBUtils.__Global.SBMove((Array) Key, 0, (Array) Context.NKey, 0, keyLength); 
            {
                int stop1 = Context.NKey.Length - 1;
                for (int i = 0; i <= stop1; i++)
                {
                    Context.iKey[i] = (byte) (Context.NKey[i] ^ 54);
                    Context.oKey[i] = (byte) (Context.NKey[i] ^ 92);
                }
            }
            // Standard SHA-1 initial chaining values A to E, set before the inner pad block is
            // processed.
            Context.A = 1732584193u;
            Context.B = 4023233417u;
            Context.C = 2562383102u;
            Context.D = 271733878u;
            Context.E = 3285377520u;
            __Global.BlockMACSHA1(Context.iKey, ref Context); 
        }
        /// <summary>
        /// Feeds Size bytes of Chunk into the inner SHA-1 hash with the same buffering as
        /// HashMACMD5: top up and process any partial Buffer, process whole 64-byte blocks, keep
        /// the tail. Size is taken as given rather than from Chunk.Length, and a Size of 0 returns
        /// without touching the context.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void HashMACSHA1(ref TMACSHA1Context Context, byte[] Chunk, uint Size)
		{
            // Count becomes the number of chunk bytes spent topping up Buffer, which is where
            // whole-block processing starts.
            uint Count = 0;
            if (Size == 0)
                return;
            Context.Size = Context.Size + Size;
            if (Context.BufSize > 0)
            {
                uint Gap = 64 - Context.BufSize;
                if (Gap > Size)
                {
                    SBUtils.__Global.SBMove(Chunk, 0, Context.Buffer, (int) Context.BufSize, (int) Size);
                    Context.BufSize = Context.BufSize + Size;
                    return;
                }
                else 
                {
                    SBUtils.__Global.SBMove(Chunk, 0, Context.Buffer, (int) Context.BufSize, (int) Gap);
                    Count += Gap;
                    Size -= Gap;
                    __Global.BlockMACSHA1(Context.Buffer, ref Context);
                    Context.BufSize = 0;
                }
            }
            uint Complete = 0;
            byte[] TmpBuffer = null; 
            // Each whole block is copied into this 64-byte scratch array so BlockMACSHA1 sees it
            // starting at index 0.
            SBUtils.__Global.SetLength(ref TmpBuffer, 64);
            while (true)
            {
                if (Size < 64)
                    break;
                SBUtils.__Global.SBMove(Chunk, (int) (Count + Complete), TmpBuffer, 0, 64);
                __Global.BlockMACSHA1(TmpBuffer, ref Context);
                Complete = Complete + 64;
                Size = Size - 64;
            }
            SBUtils.__Global.ReleaseArray(ref TmpBuffer);
            // Example: Size 150 with an empty buffer processes blocks at offsets 0 and 64, then
            // stores the 22 bytes from offset 128 in Buffer with BufSize 22.
            if (Size > 0)
            {
                SBUtils.__Global.SBMove(Chunk, (int) (Count + Complete), Context.Buffer, 0, (int) Size);
                Context.BufSize = Size;
            }
        }
        /// <summary>
        /// Copies the Offset/Count slice with CloneArray and hashes the copy using its own length
        /// as Size; a null copy hashes nothing.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void HashMACSHA1(ref TMACSHA1Context Context, byte[] Chunk, int Offset, int Count)
		{
            byte[] tmpBuffer = SBUtils.__Global.CloneArray(Chunk, Offset, Count); 
            __Global.HashMACSHA1(ref Context, tmpBuffer, (uint) (tmpBuffer != null ? tmpBuffer.Length : 0));
            SBUtils.__Global.ReleaseArray(ref tmpBuffer);
        }
        /// <summary>
        /// Prepares HMAC-SHA-256 on an SBSHA2 context: the key is zero-padded to the 64-byte block,
        /// or first replaced by its 32-byte SHA-256 digest when longer. The inner pad block is
        /// hashed into Context.Ctx and the outer pad kept in oKey for FinalizeMACSHA256, while
        /// HashMACSHA256 passes message data straight to Ctx, which does its own buffering.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void InitializeMACSHA256(ref TMACSHA256Context Context, byte[] Key)
		{
            byte[] tmpKey = new byte[64]; 
            byte[] Buffer = new byte[64]; 
            Context.Ctx.Initialize();
            if (Context.oKey == null || Context.oKey.Length != 64)
                Context.oKey = new byte[64]; 
            SBUtils.__Global.ZeroMemory(tmpKey, 0, tmpKey.Length);
            int keyLength = Key != null ? Key.Length : 0;
            if (keyLength > 64)
            {
                TMessageDigest256 Result = SBSHA2.__Global.HashSHA256(Key, 0, (uint) keyLength);
                byte[] digestBytes = SBUtils.__Global.DigestToByteArray256(Result);
                SBUtils.__Global.SBMove(digestBytes, 0, tmpKey, 0, digestBytes != null ? digestBytes.Length : 0);
                SBUtils.__Global.ReleaseArray(ref digestBytes);
            }
            else 
                SBUtils.__Global.SBMove(Key, 0, tmpKey, 0, keyLength); 
            {
                // Both pads span the whole 64-byte block; 0x36 and 0x5C are the HMAC inner and
                // outer pad bytes.
                int stop1 = 63;
                for (int i = 0; i <= stop1; i++)
                {
                    Buffer[i] = (byte) (0x36 ^ tmpKey[i]);
                    Context.oKey[i] = (byte) (0x5C ^ tmpKey[i]);
                }
            }
            // The context is initialized just before the pad is hashed, so the pad is the first
            // block of the inner hash.
            SBSHA2.__Global.InitializeSHA256(ref Context.Ctx);
            SBSHA2.__Global.HashSHA256(ref Context.Ctx, Buffer, 0, (uint) Buffer.Length);
        }
        /// <summary>
        /// Finishes the inner hash, then computes SHA-256 of oKey followed by the inner digest in a
        /// fresh local context and returns it. Context.Ctx is left finalized and oKey unchanged, so
        /// another MAC starts with InitializeMACSHA256.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static TMessageDigest256 FinalizeMACSHA256(ref TMACSHA256Context Context)
		{
            SBSHA2.TSHA256Context emptyCtx; 
            emptyCtx = new SBSHA2.TSHA256Context();
            SBSHA2.TSHA256Context Ctx = emptyCtx;
            TMessageDigest256 Result = SBSHA2.__Global.FinalizeSHA256(ref Context.Ctx);
            SBSHA2.__Global.InitializeSHA256(ref Ctx);
            SBSHA2.__Global.HashSHA256(ref Ctx, Context.oKey, 0, (uint) (Context.oKey != null ? Context.oKey.Length : 0));
            // The inner SHA-256 digest is 32 bytes, hence the fixed length.
            SBSHA2.__Global.HashSHA256(ref Ctx, SBUtils.__Global.DigestToByteArray256(Result), 0, 32);
            return SBSHA2.__Global.FinalizeSHA256(ref Ctx);
        }
        /// <summary>
        /// Adds Size bytes from StartIndex straight to the inner hash; Size is cast to uint, so
        /// callers pass a non-negative value.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void HashMACSHA256(ref TMACSHA256Context Context, byte[] Chunk, int StartIndex, int Size)
		{
            SBSHA2.__Global.HashSHA256(ref Context.Ctx, Chunk, StartIndex, (uint) Size);
        }
        /// <summary>
        /// SHA-512 variant of InitializeMACSHA256 using a 128-byte block: longer keys become their
        /// 64-byte SHA-512 digest, shorter ones are zero-padded to 128 bytes, and both pads span
        /// all 128 bytes.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void InitializeMACSHA512(ref TMACSHA512Context Context, byte[] Key)
		{
            byte[] tmpKey = new byte[128]; 
            byte[] Buffer = new byte[128]; 
            Context.Ctx.Initialize();
            if (Context.oKey == null || Context.oKey.Length != 128)
                Context.oKey = new byte[128]; 
            SBUtils.__Global.ZeroMemory(tmpKey, 0, tmpKey.Length);
            int keyLength = Key != null ? Key.Length : 0;
            if (keyLength > 128)
            {
                TMessageDigest512 Result = SBSHA2.__Global.HashSHA512(Key, 0, (uint) keyLength);
                byte[] digestBytes = SBUtils.__Global.DigestToByteArray512(Result);
                SBUtils.__Global.SBMove(digestBytes, 0, tmpKey, 0, digestBytes != null ? digestBytes.Length : 0);
                SBUtils.__Global.ReleaseArray(ref digestBytes);
            }
            else 
                SBUtils.__Global.SBMove(Key, 0, tmpKey, 0, keyLength); 
            {
                int stop1 = 127;
                for (int i = 0; i <= stop1; i++)
                {
                    Buffer[i] = (byte) (0x36 ^ tmpKey[i]);
                    Context.oKey[i] = (byte) (0x5C ^ tmpKey[i]);
                }
            }
            SBSHA2.__Global.InitializeSHA512(ref Context.Ctx);
            SBSHA2.__Global.HashSHA512(ref Context.Ctx, Buffer, 0, (uint) Buffer.Length);
        }
        /// <summary>
        /// Same outer pass as FinalizeMACSHA256, but with the 128-byte oKey and a 64-byte inner
        /// digest.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static TMessageDigest512 FinalizeMACSHA512(ref TMACSHA512Context Context)
		{
            SBSHA2.TSHA512Context emptyCtx; 
            emptyCtx = new SBSHA2.TSHA512Context();
            SBSHA2.TSHA512Context Ctx = emptyCtx;
            TMessageDigest512 Result = SBSHA2.__Global.FinalizeSHA512(ref Context.Ctx);
            SBSHA2.__Global.InitializeSHA512(ref Ctx);
            SBSHA2.__Global.HashSHA512(ref Ctx, Context.oKey, 0, (uint) (Context.oKey != null ? Context.oKey.Length : 0));
            SBSHA2.__Global.HashSHA512(ref Ctx, SBUtils.__Global.DigestToByteArray512(Result), 0, 64);
            return SBSHA2.__Global.FinalizeSHA512(ref Ctx);
        }
        /// <summary>
        /// Adds Size bytes from StartIndex directly to the inner SHA-512 context.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void HashMACSHA512(ref TMACSHA512Context Context, byte[] Chunk, int StartIndex, int Size)
		{
            SBSHA2.__Global.HashSHA512(ref Context.Ctx, Chunk, StartIndex, (uint) Size);
        }
        /// <summary>
        /// SHA-224 reuses the SHA-256 context type and its 64-byte block, with only the hash
        /// routines changed; a key over 64 bytes becomes a 28-byte SHA-224 digest followed by 36
        /// zeros.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void InitializeMACSHA224(ref TMACSHA256Context Context, byte[] Key)
		{
            byte[] tmpKey = new byte[64]; 
            byte[] Buffer = new byte[64]; 
            Context.Ctx.Initialize();
            if (Context.oKey == null || Context.oKey.Length != 64)
                Context.oKey = new byte[64]; 
            SBUtils.__Global.ZeroMemory(tmpKey, 0, tmpKey.Length);
            int keyLength = Key != null ? Key.Length : 0;
            if (keyLength > 64)
            {
                TMessageDigest224 Result = SBSHA2.__Global.HashSHA224(Key, 0, (uint) keyLength);
                byte[] digestBytes = SBUtils.__Global.DigestToByteArray224(Result);
                SBUtils.__Global.SBMove(digestBytes, 0, tmpKey, 0, digestBytes != null ? digestBytes.Length : 0);
                SBUtils.__Global.ReleaseArray(ref digestBytes);
            }
            else 
                SBUtils.__Global.SBMove(Key, 0, tmpKey, 0, keyLength); 
            {
                int stop1 = 63;
                for (int i = 0; i <= stop1; i++)
                {
                    Buffer[i] = (byte) (0x36 ^ tmpKey[i]);
                    Context.oKey[i] = (byte) (0x5C ^ tmpKey[i]);
                }
            }
            SBSHA2.__Global.InitializeSHA224(ref Context.Ctx);
            SBSHA2.__Global.HashSHA224(ref Context.Ctx, Buffer, 0, (uint) Buffer.Length);
        }
        /// <summary>
        /// Outer pass for HMAC-SHA-224: the inner digest fed after oKey is 28 bytes, and the result
        /// is a 224-bit digest.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static TMessageDigest224 FinalizeMACSHA224(ref TMACSHA256Context Context)
		{
            SBSHA2.TSHA256Context emptyCtx; 
            emptyCtx = new SBSHA2.TSHA256Context();
            SBSHA2.TSHA256Context Ctx = emptyCtx;
            TMessageDigest224 Result = SBSHA2.__Global.FinalizeSHA224(ref Context.Ctx);
            SBSHA2.__Global.InitializeSHA224(ref Ctx);
            SBSHA2.__Global.HashSHA224(ref Ctx, Context.oKey, 0, (uint) (Context.oKey != null ? Context.oKey.Length : 0));
            SBSHA2.__Global.HashSHA224(ref Ctx, SBUtils.__Global.DigestToByteArray224(Result), 0, 28);
            return SBSHA2.__Global.FinalizeSHA224(ref Ctx);
        }
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void HashMACSHA224(ref TMACSHA256Context Context, byte[] Chunk, int StartIndex, int Size)
		{
            SBSHA2.__Global.HashSHA224(ref Context.Ctx, Chunk, StartIndex, (uint) Size);
        }
        /// <summary>
        /// SHA-384 shares the SHA-512 context type and 128-byte block; a key over 128 bytes becomes
        /// a 48-byte SHA-384 digest followed by 80 zeros.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void InitializeMACSHA384(ref TMACSHA512Context Context, byte[] Key)
		{
            byte[] tmpKey = new byte[128]; 
            byte[] Buffer = new byte[128]; 
            Context.Ctx.Initialize();
            if (Context.oKey == null || Context.oKey.Length != 128)
                Context.oKey = new byte[128]; 
            SBUtils.__Global.ZeroMemory(tmpKey, 0, tmpKey.Length);
            int keyLength = Key != null ? Key.Length : 0;
            if (keyLength > 128)
            {
                TMessageDigest384 Result = SBSHA2.__Global.HashSHA384(Key, 0, (uint) keyLength);
                byte[] digestBytes = SBUtils.__Global.DigestToByteArray384(Result);
                SBUtils.__Global.SBMove(digestBytes, 0, tmpKey, 0, digestBytes != null ? digestBytes.Length : 0);
                SBUtils.__Global.ReleaseArray(ref digestBytes);
            }
            else 
                SBUtils.__Global.SBMove(Key, 0, tmpKey, 0, keyLength); 
            {
                int stop1 = 127;
                for (int i = 0; i <= stop1; i++)
                {
                    Buffer[i] = (byte) (0x36 ^ tmpKey[i]);
                    Context.oKey[i] = (byte) (0x5C ^ tmpKey[i]);
                }
            }
            SBSHA2.__Global.InitializeSHA384(ref Context.Ctx);
            SBSHA2.__Global.HashSHA384(ref Context.Ctx, Buffer, 0, (uint) Buffer.Length);
        }
        /// <summary>
        /// Outer pass for HMAC-SHA-384 over the 128-byte oKey and a 48-byte inner digest.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public static TMessageDigest384 FinalizeMACSHA384(ref TMACSHA512Context Context)
		{
            SBSHA2.TSHA512Context emptyCtx; 
            emptyCtx = new SBSHA2.TSHA512Context();
            SBSHA2.TSHA512Context Ctx = emptyCtx;
            TMessageDigest384 Result = SBSHA2.__Global.FinalizeSHA384(ref Context.Ctx);
            SBSHA2.__Global.InitializeSHA384(ref Ctx);
            SBSHA2.__Global.HashSHA384(ref Ctx, Context.oKey, 0, (uint) (Context.oKey != null ? Context.oKey.Length : 0));
            SBSHA2.__Global.HashSHA384(ref Ctx, SBUtils.__Global.DigestToByteArray384(Result), 0, 48);
            return SBSHA2.__Global.FinalizeSHA384(ref Ctx);
        }
        [System.Runtime.InteropServices.ComVisible(true)]
		public static void HashMACSHA384(ref TMACSHA512Context Context, byte[] Chunk, int StartIndex, int Size)
		{
            SBSHA2.__Global.HashSHA384(ref Context.Ctx, Chunk, StartIndex, (uint) Size);
        }
    }

    /// <summary>
    /// COM-visible class deriving from __Global that adds no members of its own.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}

    /// <summary>
    /// Running state for HMAC-MD5: NKey is the block-sized key, iKey and oKey its inner and outer
    /// pads, A to D the MD5 chaining registers, Buffer with BufSize (0 to 63) the pending partial
    /// block, and Size the count of message bytes fed.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
	public struct TMACMD5Context
	{
        public byte[] NKey;
        public byte[] iKey;
        public byte[] oKey;
        public uint Size;
        public byte[] Buffer;
        public uint BufSize;
        public uint A;
        public uint B;
        public uint C;
        public uint D;

        /// <summary>
        /// Allocates the arrays at the lengths InitializeMACMD5 checks, so that method reuses them;
        /// registers and counters are not reset here.
        /// </summary>
        public void Initialize()
        {
            NKey = new byte[64];
            iKey = new byte[64];
            oKey = new byte[80];
            Buffer = new byte[64];
        }
    }

    /// <summary>
    /// Running state for HMAC-SHA-1, laid out like TMACMD5Context but with a fifth chaining
    /// register E and an 84-byte oKey.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
	public struct TMACSHA1Context
	{
        public byte[] NKey;
        public byte[] iKey;
        public byte[] oKey;
        public uint Size;
        public byte[] Buffer;
        public uint BufSize;
        public uint A;
        public uint B;
        public uint C;
        public uint D;
        public uint E;

        /// <summary>
        /// Pre-sizes the arrays to the lengths InitializeMACSHA1 checks; chaining values are set
        /// only by that method.
        /// </summary>
        public void Initialize()
        {
            NKey = new byte[64];
            iKey = new byte[64];
            oKey = new byte[84];
            Buffer = new byte[64];
        }
    }

    /// <summary>
    /// HMAC state for SHA-256 and SHA-224: the 64-byte outer pad plus the SBSHA2 context carrying
    /// the inner hash.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
	public struct TMACSHA256Context
	{
        public byte[] oKey;
        public SBSHA2.TSHA256Context Ctx;

        public void Initialize()
        {
            oKey = new byte[64];
            Ctx.Initialize();
        }
    }

    /// <summary>
    /// HMAC state for SHA-512 and SHA-384: the 128-byte outer pad plus the inner SBSHA2 context.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
	public struct TMACSHA512Context
	{
        public byte[] oKey;
        public SBSHA2.TSHA512Context Ctx;

        public void Initialize()
        {
            oKey = new byte[128];
            Ctx.Initialize();
        }
    }
}
