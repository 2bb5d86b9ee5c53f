/*
 * Implements the keyed hashing core of a UMAC-style message authentication code built on AES-128.
 * KDF derives key bytes from AES counter blocks; NH_Init and PDF_Init must run before NH_Update
 * and PDF_gen_XOR. NH_Update buffers input into 64-byte blocks and passes them to one of four
 * NH_Aux variants, which keep one 64-bit sum per 4 output bytes in the context's State. Poly_Hash
 * folds 64-bit values into Poly_Accum modulo p64. IP_Short or IP_Long then reduce each stream to
 * 32 bits using IP_Keys, p36 and IP_Trans, and PDF_gen_XOR XORs an AES-derived pad into the tag.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Formatters.Binary;

namespace SBUMAC {
	[ComVisible(true)]
	public partial class __Global {
		public const int AES_BLOCK_LEN			  = 16;
		public const int UMAC_KEY_LEN		    	= 16;
		public const int L1_KEY_LEN				     = 1024;	/* Internal key bytes  */
		/// <summary>
		/// The shown NH_Aux variants apply the same 16-byte shift in practice: each extra stream
		/// reads its key starting 4 words (16 bytes) further on.
		/// </summary>
		public const int L1_KEY_SHIFT			     = 16;		/* Toeplitz key shift  */
		public const int L1_PAD_BOUNDARY		    = 32;		/* pad message to boundary multiple  */
		public const int HASH_BUF_BYTES			   = 64;		/* nh_aux_hb buffer multiple */
		internal const int sizeof_UINT64		      = 8;
		internal const int sizeof_UINT32		      = 4;
		internal const ulong p36				          = 0x0000000FFFFFFFFB;	/* 2^36 -  5 */
		internal const ulong m36				          = 0x0000000FFFFFFFFF;	/* A mask for the bottom 36 bits. */
		internal const ulong p64				          = 0xFFFFFFFFFFFFFFC5;	/*  2^64 - 59 */
		/// <summary>
		/// Idx counts 32-bit words, not bytes, and V is stored little-endian; for example Idx 2 and
		/// V 0x11223344 write 44 33 22 11 into bytes 8 to 11.
		/// </summary>
		internal static void Save_UINT32(ref byte[] Res, int Idx, uint V) {
			Idx *= sizeof_UINT32;
			Res[Idx + 0] = (byte)((V) & 0xFF);
			Res[Idx + 1] = (byte)(((V) & 0x0000FF00) >> 8);
			Res[Idx + 2] = (byte)(((V) & 0x00FF0000) >> 16);
			Res[Idx + 3] = (byte)(((V) & 0xFF000000) >> 24);
		}
		/// <summary>
		/// Writes the same little-endian layout as Save_UINT32 and is used to store the cached
		/// nonce words into Ctx.Nonce.
		/// </summary>
		internal static void csh(ref byte[] Res, int Idx, uint V) {
			Idx *= sizeof_UINT32;
			Res[Idx + 0] = (byte)((V) & 0xFF);
			Res[Idx + 1] = (byte)(((V) & 0x0000FF00) >> 8);
			Res[Idx + 2] = (byte)(((V) & 0x00FF0000) >> 16);
			Res[Idx + 3] = (byte)(((V) & 0xFF000000) >> 24);
		}
		/// <summary>
		/// Idx counts 8-byte words and V is stored little-endian; L1_PAD_BOUNDARY is used as a
		/// shift only because it equals 32.
		/// </summary>
		internal static void Save_UINT64(ref byte[] Res, int Idx, ulong V) {
			Idx *= sizeof_UINT64;
			Res[Idx + 0] = (byte)((V) & 0xFF);
			Res[Idx + 1] = (byte)(((V) & 0x000000000000FF00) >> 8);
			Res[Idx + 2] = (byte)(((V) & 0x0000000000FF0000) >> 16);
			Res[Idx + 3] = (byte)(((V) & 0x00000000FF000000) >> 24);
			Res[Idx + 4] = (byte)(((V) & 0x000000FF00000000) >> L1_PAD_BOUNDARY);
			Res[Idx + 5] = (byte)(((V) & 0x0000FF0000000000) >> 40);
			Res[Idx + 6] = (byte)(((V) & 0x00FF000000000000) >> 48);
			Res[Idx + 7] = (byte)(((V) & 0xFF00000000000000) >> 56);
		}
		internal static uint CRC32(byte[] Arr) {
			// A null array is treated as zero bytes long.
			return SBCRC.__Global.CRC32(Arr, 0, (Arr != null) ? (Arr.Length) : (0));
		}
		/// <summary>
		/// Serializes each element little-endian into a temporary buffer of 8 bytes per element,
		/// takes the CRC of that buffer, then releases it.
		/// </summary>
		internal static uint CRC32(ulong[]  Arr) {
			byte[] TmpArr = null;
			int N = ((Arr != null) ? (Arr.Length) : (0)) * sizeof_UINT64;
			SBUtils.__Global.SetLength(ref TmpArr, N);
			for (int i = 0, stop_ = (Arr != null) ? (Arr.Length) - 1 : -1; i <= stop_; i++)
				Save_UINT64(ref TmpArr, i, Arr[i]);
			uint Result = SBCRC.__Global.CRC32(TmpArr, 0, N);
			SBUtils.__Global.ReleaseArray(ref TmpArr);
			return Result;
		}
		/// <summary>
		/// Same approach as the ulong overload, using 4 bytes per element.
		/// </summary>
		internal static uint CRC32(uint[]  Arr) {
			byte[] TmpArr = null;
			int N = ((Arr != null) ? (Arr.Length) : (0)) * sizeof_UINT32;
			SBUtils.__Global.SetLength(ref TmpArr, N);
			for (int i = 0, stop_ = (Arr != null) ? (Arr.Length) - 1 : -1; i <= stop_; i++)
				Save_UINT32(ref TmpArr, i, Arr[i]);
			uint Result = SBCRC.__Global.CRC32(TmpArr, 0, N);
			SBUtils.__Global.ReleaseArray(ref TmpArr);
			return Result;
		}
		/// <summary>
		/// Unlike Save_UINT32, StartIndex is a byte offset and the value is stored big-endian;
		/// 0x11223344 becomes 11 22 33 44.
		/// </summary>
		internal static void STORE_UINT32_REVERSED(ref byte[] Arr, int StartIndex, uint V) {
			Arr[StartIndex + 3] = (byte)((V) & 0xFF);
			Arr[StartIndex + 2] = (byte)(((V) & 0x0000FF00) >> 8);
			Arr[StartIndex + 1] = (byte)(((V) & 0x00FF0000) >> 16);
			Arr[StartIndex + 0] = (byte)(((V) & 0xFF000000) >> 24);
		}
		/// <summary>
		/// The comparison is unsigned, so values above 2^63 sort as large rather than negative.
		/// </summary>
		internal static int Cmp64(ulong V1, ulong V2) {
			if (V1 > V2) return 1;
			if (V1 == V2) return 0;
			return -1;
		}
		/// <summary>
		/// Dst must already be at least as long as Src, because nothing is resized; a null Src
		/// copies nothing.
		/// </summary>
		internal static void Copy_Array(ref byte[] Dst, byte[] Src) {
			for (int i = 0, stop_ = (Src != null) ? (Src.Length) - 1 : -1; i <= stop_; i++) Dst[i] = Src[i];
		}
		internal static void Copy_Array(ref byte[] Dst, int StartIndex, byte[] Src, int Qnt) {
			for (int i = 0, stop_ = Qnt - 1; i <= stop_; i++) Dst[StartIndex + i] = Src[i];
		}
		/// <summary>
		/// Copies Qnt bytes between the two offsets; both ranges must already lie inside their
		/// arrays.
		/// </summary>
		internal static void Copy_Array(ref byte[] Dst, int OffsetDst, byte[] Src, int OffsetSrc, int Qnt) {
			for (int i = 0, stop_ = Qnt - 1; i <= stop_; i++) Dst[OffsetDst + i] = Src[OffsetSrc + i];
		}
		internal static void Copy_Array(ref ulong[] Dst, ulong[] Src) {
			for (int i = 0, stop_ = (Src != null) ? (Src.Length) - 1 : -1; i <= stop_; i++) Dst[i] = Src[i];
		}
		/// <summary>
		/// Zeroes nBytes bytes starting at OffsetDst; a count of zero or less does nothing.
		/// </summary>
		internal static void Clear_Array(ref byte[] Dst, int OffsetDst, int nBytes) {
			for (int i = 0, stop_ = nBytes - 1; i <= stop_; i++)
				Dst[i + OffsetDst] = 0;
		}
		internal static void Clear_Array(ref byte[] Dst) {
			for (int i = 0, stop_ = ((Dst != null) ? (Dst.Length) : (0)) - 1; i <= stop_; i++)
				Dst[i] = 0;
		}
		/// <summary>
		/// Both factors are widened before the multiply, so the full product is kept; 0xFFFFFFFF
		/// times 0xFFFFFFFF gives 0xFFFFFFFE00000001.
		/// </summary>
		internal static ulong Mult64(uint V1, uint V2) {
			return (ulong)V1 * (ulong)V2;
		}
		/// <summary>
		/// Produces nBytes of output by AES-encrypting counter blocks under the expanded Key.
		/// OutBuf must already hold nBytes, because Copy_Array does not grow it.
		/// </summary>
		internal static void KDF(ref byte[] OutBuf, uint[] Key, int Idx, int nBytes) {
			byte[] Key_Buf = new byte[UMAC_KEY_LEN];
			byte[] Out_Buf = new byte[UMAC_KEY_LEN];
			for (int i = 0; i <= 15; i++) Key_Buf[i] = 0;
			int Dst_Offset = 0;
			uint Ctr = 1;
			int Ctr_Pos = UMAC_KEY_LEN - 1;
			// Block layout: byte 7 holds the derivation index (0 for the pad key, 1 for the NH
			// key), byte 15 holds the counter starting at 1, and all other bytes are zero.
			Key_Buf[7] = (byte)(Idx);
			Key_Buf[Ctr_Pos] = (byte)(Ctr);
			// Each full 16-byte piece uses one encryption and then bumps the counter; for nBytes
			// 40, counters 1 and 2 fill bytes 0 to 31.
			while (nBytes >= UMAC_KEY_LEN) {
				SBAES.__Global.Encrypt128(Key_Buf, Key, out Out_Buf);
				Copy_Array(ref OutBuf, Dst_Offset, Out_Buf, UMAC_KEY_LEN);
				Ctr++;
				Dst_Offset += UMAC_KEY_LEN;
				Key_Buf[Ctr_Pos] = (byte)(Ctr);
				nBytes -= UMAC_KEY_LEN;
			}
			
			// The tail uses the next counter value and keeps only the first nBytes bytes of that
			// block, so with 40 requested, 8 bytes come from counter 3.
			if (nBytes > 0) {
				SBAES.__Global.Encrypt128(Key_Buf, Key, out Out_Buf);
				Copy_Array(ref OutBuf, Dst_Offset, Out_Buf, nBytes);
			}
		}
		/// <summary>
		/// Derives a 16-byte pad key with KDF index 0, expands it into Ctx.PRF_Key, and primes the
		/// nonce cache. Ctx.Nonce must already be a 16-byte array.
		/// </summary>
		internal static void PDF_Init(ref TPDFContext Ctx, uint[] PRF_Key) {
			byte[] Ctx_PRF_Key = null;
			byte[] PRF_Key_Swapped = new byte[UMAC_KEY_LEN];
			SBUtils.__Global.SetLength(ref Ctx_PRF_Key, UMAC_KEY_LEN);
			KDF(ref Ctx_PRF_Key, PRF_Key, 0, UMAC_KEY_LEN);
			for (int i = 0, stop_ = (Ctx_PRF_Key != null) ? (Ctx_PRF_Key.Length) - 1 : -1; i <= stop_; i++)
				PRF_Key_Swapped[i] = Ctx_PRF_Key[i];
			
			SBAES.__Global.ExpandKeyForEncryption128(PRF_Key_Swapped, out Ctx.PRF_Key);
			// An all-zero nonce with Cache set to its encryption keeps the pair consistent, so the
			// comparison in PDF_gen_XOR is valid on the first call.
			for (int i = 0; i <= 15; i++) Ctx.Nonce[i] = 0;
			SBAES.__Global.Encrypt128(Ctx.Nonce, Ctx.PRF_Key, out Ctx.Cache);
			SBUtils.__Global.ReleaseArray(ref Ctx_PRF_Key);
		}
		
		/// <summary>
		/// XORs UMAC_OutputLen bytes of pad into Buf. The pad comes from Ctx.Cache, which is
		/// re-encrypted only when the relevant nonce bits differ from the ones last used.
		/// </summary>
		internal static void PDF_gen_XOR(ref TPDFContext Ctx, byte[] Nonce, ref byte[] Buf, int UMAC_OutputLen) {
			byte[]  Nonce_Copy = null;
			byte[]  Tmp_B = null;
			SBUtils.__Global.SetLength(ref Nonce_Copy, sizeof_UINT32);
			SBUtils.__Global.SetLength(ref Tmp_B, sizeof_UINT64);
			Clear_Array(ref Tmp_B);
			// Copies up to 8 nonce bytes; a shorter nonce leaves the rest of Tmp_B zero, and a
			// longer one is cut at 8 bytes.
			int Sz1 = (int)SBUtils.__Global.Min(Tmp_B != null ? Tmp_B.Length : 0, Nonce != null ? Nonce.Length : 0) - 1;
			
			for (int i = 0; i <= Sz1; i++)
				Tmp_B[i] = Nonce[i];
			byte VL;
			// Picks a mask of low nonce bits that choose a slice of the cached block: 3 for 4-byte
			// tags, 1 for 8-byte tags, and 0 for longer tags, which use the whole block.
			Sz1 = (0 >= 0 && UMAC_OutputLen == 4) ? (3) :
					(0 >= 0 && UMAC_OutputLen == 8) ? (1) :
					(0 >= 0 && UMAC_OutputLen > 8) ?
					(0) :
					(0 < 0 && UMAC_OutputLen > 8) ?
					(0) : 0;
			VL = (byte)(Sz1);
			// ExtIdx selects which 4- or 8-byte word of Cache is used. For a 4-byte tag and a last
			// nonce byte of 0x0E, ExtIdx is 0x0E & 3 = 2.
			int ExtIdx = (0 >= 0 && VL == 0) ? (0) :
					(0 >= 0) ? (Tmp_B[7] & VL) : 0;
			
			// The nonce's second 32-bit word is copied, and the selector bits are cleared in its
			// last byte. Continuing the example, 0x0E becomes 0x0C, so nonces ending 0x0C to 0x0F
			// share one AES block.
			Save_UINT32(ref Nonce_Copy, 0, Get_UINT32(Tmp_B, 1));
			Nonce_Copy[3] = (byte)((uint)Nonce_Copy[3] & ~VL);      /* Zero out the lowest bits of Nonce */
			// Comparing both words against the stored nonce skips AES when consecutive nonces
			// differ only in the selector bits; bytes 8 to 15 of Ctx.Nonce stay zero from
			// PDF_Init.
			if (Get_UINT32(Nonce_Copy, 0) != Get_UINT32(Ctx.Nonce, 1) || Get_UINT32(Tmp_B, 0) != Get_UINT32(Ctx.Nonce, 0)) {
				csh(ref Ctx.Nonce, 0, Get_UINT32(Tmp_B, 0));
				csh(ref Ctx.Nonce, 1, Get_UINT32(Nonce_Copy, 0));
				SBAES.__Global.Encrypt128(Ctx.Nonce, Ctx.PRF_Key, out Ctx.Cache);
			}
			// Four- and eight-byte tags XOR one word chosen by ExtIdx; other lengths not listed
			// here leave Buf untouched.
			if (UMAC_OutputLen == 4)
				Save_UINT32(ref Buf, 0, (Get_UINT32(Buf, 0)) ^ (Get_UINT32(Ctx.Cache, ExtIdx)));
			else if (UMAC_OutputLen == 8)
				Save_UINT64(ref Buf, 0, (Get_UINT64(Buf, 0)) ^ (Get_UINT64(Ctx.Cache, ExtIdx)));
			else if (UMAC_OutputLen == 12) {
				// Longer tags always start at word 0 of the cache, since ExtIdx is 0 for them.
				Save_UINT64(ref Buf, 0, Get_UINT64(Buf, 0) ^ Get_UINT64(Ctx.Cache, 0));
				Save_UINT32(ref Buf, 2, Get_UINT32(Buf, 2) ^ Get_UINT32(Ctx.Cache, 2));
			}
			else if (UMAC_OutputLen == 16) {
				Save_UINT64(ref Buf, 0, Get_UINT64(Buf, 0) ^ Get_UINT64(Ctx.Cache, 0));
				Save_UINT64(ref Buf, 1, Get_UINT64(Buf, 1) ^ Get_UINT64(Ctx.Cache, 1));
			}
			SBUtils.__Global.ReleaseArrays(ref Nonce_Copy, ref Tmp_B);
		}
		/// <summary>
		/// Clears the counters and zeroes the buffers in place, keeping the derived NH_Key.
		/// </summary>
		internal static void NH_Reset(ref TNHContext Ctx) {
			Ctx.Bytes_Hashed = 0;
			Ctx.Next_Data_Empty = 0;
			for (int i = 0, stop_ = ((Ctx.Data != null) ? (Ctx.Data.Length) : (0)) - 1; i <= stop_; i++)
				Ctx.Data[i] = 0;
			for (int i = 0, stop_ = ((Ctx.State != null) ? (Ctx.State.Length) : (0)) - 1; i <= stop_; i++)
				Ctx.State[i] = 0;
		}
		/// <summary>
		/// Idx and Num_Items count 32-bit words; each word is read, passed through SwapUInt32 and
		/// written back in place.
		/// </summary>
		internal static void Endian_Convert_if_LE_4(ref byte[] Buf, int Idx, int Num_Items) {
			for (int i = 0, stop_ = Num_Items - 1; i <= stop_; i++) {
				Save_UINT32(ref Buf, Idx + i, SBUtils.__Global.SwapUInt32(Get_UINT32(Buf, Idx + i)));
			}
		}
		/// <summary>
		/// Passes each ulong in the range through SwapUInt64 in place.
		/// </summary>
		internal static void Endian_Convert_if_LE_8(ref ulong[] Buf, int Idx, int Num_Items) {
			for (int i = 0, stop_ = Num_Items - 1; i <= stop_; i++) {
				Buf[Idx + i] = SwapUInt64(Buf[Idx + i]);
			}
		}
		/// <summary>
		/// NH_Key must already be allocated, because its current length decides how many bytes KDF
		/// (index 1) derives. The words are then converted before the buffers are reset.
		/// </summary>
		internal static void NH_Init(ref TNHContext Ctx, uint[] PRF_Key) {
			KDF(ref Ctx.NH_Key, PRF_Key, 1, (Ctx.NH_Key != null) ? (Ctx.NH_Key.Length) : (0));
			Endian_Convert_if_LE_4(ref Ctx.NH_Key, 0, ((Ctx.NH_Key != null) ? (Ctx.NH_Key.Length) : (0)) >> 2);
			NH_Reset(ref Ctx);
		}
		/// <summary>
		/// One-stream NH: each pass takes 32 data bytes and 8 key words, pairing word j with word
		/// j+4 of each, and adds (key+data) products into State[0].
		/// </summary>
		internal static void NH_Aux4(byte[] NH_Key, uint Key_Offset, byte[] Buf, uint BufOffset, ref ulong[] State, uint nBytes) {
			const int HALF_NH_STEP = 64;
			const int HALF_NH_STEP8 = HALF_NH_STEP / sizeof_UINT64;
			int i;
			uint Kx, Dx, K, D;
			ulong h0;
			Kx = Key_Offset;
			K = 0;
			Dx = BufOffset;
			D = 0;
			h0 = State[0];
			// Runs nBytes/32 passes, and any remainder below 32 bytes is ignored; NH_Update always
			// passes multiples of 64.
			for (i = (int)(nBytes / (sizeof_UINT32 * HALF_NH_STEP8)); i > 0; i--) {
				uint a0 = Get_UINT32(Buf, (int)Dx, (int)(D + 0)), b0 = Get_UINT32(Buf, (int)Dx, (int)(D + 1)), c0 = Get_UINT32(Buf, (int)Dx, (int)(D + 2)), d0 = Get_UINT32(Buf, (int)Dx, (int)(D + 3));
				uint e0 = Get_UINT32(Buf, (int)Dx, (int)(D + 4)), f0 = Get_UINT32(Buf, (int)Dx, (int)(D + 5)), g0 = Get_UINT32(Buf, (int)Dx, (int)(D + 6)), h = Get_UINT32(Buf, (int)Dx, (int)(D + 7));
				uint k0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 0)), l0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 1)), m0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 2)), n0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 3));
				uint o0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 4)), p0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 5)), q0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 6)), r0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 7));
				// The 32-bit sums wrap modulo 2^32 and the accumulator wraps modulo 2^64.
				h0 += Mult64((k0 + a0), (o0 + e0));
				h0 += Mult64((l0 + b0), (p0 + f0));
				h0 += Mult64((m0 + c0), (q0 + g0));
				h0 += Mult64((n0 + d0), (r0 + h));
				D += HALF_NH_STEP8;
				K += HALF_NH_STEP8;
			}
			State[0] = h0;
		}
		/// <summary>
		/// Two-stream NH: stream 1 uses the same data with the key shifted 4 words (16 bytes)
		/// later, so one pass reads key words K+0 to K+11.
		/// </summary>
		internal static void NH_Aux8(byte[] NH_Key, uint Key_Offset, byte[] Buf, uint BufOffset, ref ulong[] State, uint nBytes) {
			const int HALF_NH_STEP = 64;
			const int HALF_NH_STEP8 = HALF_NH_STEP / sizeof_UINT64;
			int i;
			uint Kx, Dx, K, D;
			uint a0, b0, c0, d0, a1, b1, c1, d1, k0, l0, m0, n0, k1, l1, m1, n1;
			ulong h0, h1;
			Kx = Key_Offset;
			K = 0;
			Dx = BufOffset;
			D = 0;
			h0 = State[0]; h1 = State[1];
			// Key words K+0 to K+3 are loaded once here; later passes get them from the previous
			// pass's K+8 to K+11, because K advances by 8.
			k0 = Get_UINT32(NH_Key, (int)Kx,  (int)(K + 0));
			l0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 1));
			m0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 2));
			n0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 3));
			for (i = (int)(nBytes / (sizeof_UINT32 * HALF_NH_STEP8)); i > 0; i--) {
				a0 = Get_UINT32(Buf, (int)Dx, (int)(D + 0));
				b0 = Get_UINT32(Buf, (int)Dx, (int)(D + 1));
				c0 = Get_UINT32(Buf, (int)Dx, (int)(D + 2));
				d0 = Get_UINT32(Buf, (int)Dx, (int)(D + 3));
				a1 = Get_UINT32(Buf, (int)Dx, (int)(D + 4));
				b1 = Get_UINT32(Buf, (int)Dx, (int)(D + 5));
				c1 = Get_UINT32(Buf, (int)Dx, (int)(D + 6));
				d1 = Get_UINT32(Buf, (int)Dx, (int)(D + 7));
				k1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 4));
				l1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 5));
				m1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 6));
				n1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 7));
				
				h0 += Mult64(k0 + a0, k1 + a1);
				h0 += Mult64(l0 + b0, l1 + b1);
				h0 += Mult64(m0 + c0, m1 + c1);
				h0 += Mult64(n0 + d0, n1 + d1);
				
				uint k2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 8));
				uint l2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 9));
				uint m2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 10));
				uint n2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 11));
				
				// The second stream reuses the data words, with each key pair moved 4 words along
				// compared with h0.
				h1 += Mult64(k1 + a0, k2 + a1);
				h1 += Mult64(l1 + b0, l2 + b1);
				h1 += Mult64(m1 + c0, m2 + c1);
				h1 += Mult64(n1 + d0, n2 + d1);
				
				// Carries the upper key words forward so they become the next pass's first four
				// words without being read again.
				k0 = k2;
				l0 = l2;
				m0 = m2;
				n0 = n2;
				
				D += HALF_NH_STEP8;
				K += HALF_NH_STEP8;
			}
			State[0] = h0; State[1] = h1;
		}
		/// <summary>
		/// Three-stream NH: the same scheme as NH_Aux8, where each stream's key starts 4 words
		/// after the previous one, so a pass reads key words K+0 to K+15.
		/// </summary>
		internal static void NH_Aux12(byte[] NH_Key, uint Key_Offset, byte[] Buf, uint BufOffset, ref ulong[] State, uint nBytes) {
			const int HALF_NH_STEP = 64;
			const int HALF_NH_STEP8 = HALF_NH_STEP / sizeof_UINT64;
			int i;
			uint Kx, Dx, K, D;
			ulong h0, h1, h2;
			Kx = Key_Offset;
			K = 0;
			Dx = BufOffset;
			D = 0;
			h0 = State[0]; h1 = State[1]; h2 = State[2];
			uint k0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 0));
			uint l0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 1));
			uint m0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 2));
			uint n0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 3));
			uint k1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 4));
			uint l1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 5));
			uint m1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 6));
			uint n1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 7));
			for (i = (int)(nBytes / (sizeof_UINT32 * HALF_NH_STEP8)); i > 0; i--) {
				uint a0 = Get_UINT32(Buf, (int)Dx, (int)(D + 0));
				uint b0 = Get_UINT32(Buf, (int)Dx, (int)(D + 1));
				uint c0 = Get_UINT32(Buf, (int)Dx, (int)(D + 2));
				uint d0 = Get_UINT32(Buf, (int)Dx, (int)(D + 3));
				uint a1 = Get_UINT32(Buf, (int)Dx, (int)(D + 4));
				uint b1 = Get_UINT32(Buf, (int)Dx, (int)(D + 5));
				uint c1 = Get_UINT32(Buf, (int)Dx, (int)(D + 6));
				uint d1 = Get_UINT32(Buf, (int)Dx, (int)(D + 7));
				uint k2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 8));
				uint l2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 9));
				uint m2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 10));
				uint n2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 11));
				uint k3 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 12));
				uint l3 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 13));
				uint m3 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 14));
				uint n3 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 15));
				h0 += Mult64(k0 + a0, k1 + a1);
				h1 += Mult64(k1 + a0, k2 + a1);
				h2 += Mult64(k2 + a0, k3 + a1);
				h0 += Mult64(l0 + b0, l1 + b1);
				h1 += Mult64(l1 + b0, l2 + b1);
				h2 += Mult64(l2 + b0, l3 + b1);
				h0 += Mult64(m0 + c0, m1 + c1);
				h1 += Mult64(m1 + c0, m2 + c1);
				h2 += Mult64(m2 + c0, m3 + c1);
				h0 += Mult64(n0 + d0, n1 + d1);
				h1 += Mult64(n1 + d0, n2 + d1);
				h2 += Mult64(n2 + d0, n3 + d1);
				k0 = k2;
				l0 = l2;
				m0 = m2;
				n0 = n2;
				k1 = k3;
				l1 = l3;
				m1 = m3;
				n1 = n3;
				D += HALF_NH_STEP8;
				K += HALF_NH_STEP8;
			}
			State[0] = h0; State[1] = h1; State[2] = h2;
		}
		/// <summary>
		/// Four-stream NH: a pass reads key words K+0 to K+19, so the key must extend 48 bytes
		/// beyond the data it covers.
		/// </summary>
		internal static void NH_Aux16(byte[] NH_Key, uint Key_Offset, byte[] Buf, uint BufOffset, ref ulong[] State, uint nBytes) {
			const int HALF_NH_STEP = 64;
			const int HALF_NH_STEP8 = HALF_NH_STEP / sizeof_UINT64;
			int i;
			uint Kx, Dx, K, D;
			ulong h0, h1, h2, h3;
			Kx = Key_Offset;
			K = 0;
			Dx = BufOffset;
			D = 0;
			h0 = State[0]; h1 = State[1]; h2 = State[2]; h3 = State[3];
			uint k0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 0));
			uint l0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 1));
			uint m0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 2));
			uint n0 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 3));
			uint k1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 4));
			uint l1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 5));
			uint m1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 6));
			uint n1 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 7));
			uint k2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 8));
			uint l2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 9));
			uint m2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 10));
			uint n2 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 11));
			for (i = (int)(nBytes / (sizeof_UINT32 * HALF_NH_STEP8)); i > 0; i--) {
				uint a0 = Get_UINT32(Buf, (int)Dx, (int)(D + 0));
				uint b0 = Get_UINT32(Buf, (int)Dx, (int)(D + 1));
				uint c0 = Get_UINT32(Buf, (int)Dx, (int)(D + 2));
				uint d0 = Get_UINT32(Buf, (int)Dx, (int)(D + 3));
				uint a1 = Get_UINT32(Buf, (int)Dx, (int)(D + 4));
				uint b1 = Get_UINT32(Buf, (int)Dx, (int)(D + 5));
				uint c1 = Get_UINT32(Buf, (int)Dx, (int)(D + 6));
				uint d1 = Get_UINT32(Buf, (int)Dx, (int)(D + 7));
				uint k3 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 12));
				uint l3 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 13));
				uint m3 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 14));
				uint n3 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 15));
				uint k4 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 16));
				uint l4 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 17));
				uint m4 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 18));
				uint n4 = Get_UINT32(NH_Key, (int)Kx, (int)(K + 19));
				h0 += Mult64(k0 + a0, k1 + a1);
				h1 += Mult64(k1 + a0, k2 + a1);
				h2 += Mult64(k2 + a0, k3 + a1);
				h3 += Mult64(k3 + a0, k4 + a1);
				h0 += Mult64(l0 + b0, l1 + b1);
				h1 += Mult64(l1 + b0, l2 + b1);
				h2 += Mult64(l2 + b0, l3 + b1);
				h3 += Mult64(l3 + b0, l4 + b1);
				h0 += Mult64(m0 + c0, m1 + c1);
				h1 += Mult64(m1 + c0, m2 + c1);
				h2 += Mult64(m2 + c0, m3 + c1);
				h3 += Mult64(m3 + c0, m4 + c1);
				h0 += Mult64(n0 + d0, n1 + d1);
				h1 += Mult64(n1 + d0, n2 + d1);
				h2 += Mult64(n2 + d0, n3 + d1);
				h3 += Mult64(n3 + d0, n4 + d1);
				k0 = k2;
				l0 = l2;
				m0 = m2;
				n0 = n2;
				k1 = k3;
				l1 = l3;
				m1 = m3;
				n1 = n3;
				k2 = k4;
				l2 = l4;
				m2 = m4;
				n2 = n4;
				D += HALF_NH_STEP8;
				K += HALF_NH_STEP8;
			}
			State[0] = h0; State[1] = h1; State[2] = h2; State[3] = h3;
		}
		
		
		/// <summary>
		/// Selects the stream count from the tag length (4, 8, 12 or 16 bytes); any other length
		/// leaves State unchanged.
		/// </summary>
		internal static void NH_Aux(byte[] NH_Key, uint Key_Offset, byte[] Buf, uint BufOffset, ref ulong[] State, uint nBytes, int UMAC_OutputLen) {
			if (UMAC_OutputLen == 4) {
				NH_Aux4(NH_Key, Key_Offset, Buf, BufOffset, ref State, nBytes);
			} else if (UMAC_OutputLen == 8) {
				NH_Aux8(NH_Key, Key_Offset, Buf, BufOffset, ref State, nBytes);
			} else if (UMAC_OutputLen == 12) {
				NH_Aux12(NH_Key, Key_Offset, Buf, BufOffset, ref State, nBytes);
			} else if (UMAC_OutputLen == 16) {
				NH_Aux16(NH_Key, Key_Offset, Buf, BufOffset, ref State, nBytes);
			}
		}
		internal static void NH_Transform(ref TNHContext HC, byte[] Buf, uint BufOffset, uint nBytes, uint UMAC_OutputLen) {
			// The key offset passed is the number of bytes hashed so far, so each 64-byte block is
			// paired with a different slice of NH_Key.
			NH_Aux(HC.NH_Key, (uint)HC.Bytes_Hashed, Buf, BufOffset, ref HC.State, nBytes, (int)UMAC_OutputLen);
		}
		/// <summary>
		/// Appends nBytes from Buf to the 64-byte Data buffer and hashes each full block. Example:
		/// with 40 bytes buffered and 100 new, 24 bytes complete the buffer, the next 64 are hashed
		/// directly, and 12 remain buffered.
		/// </summary>
		internal static void NH_Update(ref TNHContext HC, byte[] Buf, uint StartIndex, uint nBytes, uint UMAC_OutputLen)
/* Incrementally input bytes to hash     */
		{
			uint Bytes_Hashed = 0;
			uint DI = (uint)HC.Next_Data_Empty;
			uint Rem = DI + nBytes;
			// Below a full block the bytes are only appended; Data must hold at least
			// HASH_BUF_BYTES bytes.
			if (Rem >= HASH_BUF_BYTES) {
				uint Extent;
				if (DI > 0) {
					Extent = HASH_BUF_BYTES - DI;
					Copy_Array(ref HC.Data, (int)DI, Buf, (int)StartIndex, (int)Extent);
					NH_Transform(ref HC, HC.Data, 0U, HASH_BUF_BYTES, UMAC_OutputLen);
					nBytes -= Extent;
					HC.Bytes_Hashed += HASH_BUF_BYTES;
					Bytes_Hashed += Extent;
				}
				if (nBytes >= HASH_BUF_BYTES) {
					// Rounds down to a multiple of 64, so 150 bytes give an Extent of 128; this
					// relies on HASH_BUF_BYTES being a power of two.
					Extent = nBytes & ~(uint)(HASH_BUF_BYTES - 1);
					NH_Transform(ref HC, Buf, StartIndex + Bytes_Hashed, Extent, UMAC_OutputLen);
					nBytes -= Extent;
					HC.Bytes_Hashed += (int)Extent;
					Bytes_Hashed += Extent;
				}
				DI = 0;
			}
			// Bytes_Hashed here is the number of input bytes already consumed, so the leftover
			// tail is stored starting at the current fill position.
			Copy_Array(ref HC.Data, (int)DI, Buf, (int)(StartIndex + Bytes_Hashed), (int)nBytes);
			HC.Next_Data_Empty = (int)(DI + nBytes);
		}
		/// <summary>
		/// Folds the first Streams 64-bit words of Data_In into each stream's Poly_Accum with that
		/// stream's key.
		/// </summary>
		internal static void Poly_Hash(ref TUHASHContext Ctx, ref byte[] Data_In, int Streams) {
			#region MODIFICATIONS
			int Streams1 = Streams - 1;
			for (int i = 0; i <= Streams1; i++) {
				// Every value at or above p64 has its upper 32 bits all set. Such words are fed as
				// two inputs, p64-1 and then the word minus 59.
				if ((Get_UINT64(Data_In, i) >> L1_PAD_BOUNDARY) == 0xffffffff) {
				   Ctx.Poly_Accum[i] = Poly64(Ctx.Poly_Accum[i], Ctx.Poly_Key_8[i], p64 - 1);
				   Ctx.Poly_Accum[i] = Poly64(Ctx.Poly_Accum[i], Ctx.Poly_Key_8[i], Get_UINT64(Data_In, i) - 59);
				}
				else
				   Ctx.Poly_Accum[i] = Poly64(Ctx.Poly_Accum[i], Ctx.Poly_Key_8[i], Get_UINT64(Data_In, i));
			}
			#endregion
		}
		/// <summary>
		/// Splits data into four 16-bit pieces, high piece first, and adds each piece times the
		/// matching key word to t, with wraparound modulo 2^64.
		/// </summary>
		internal static ulong IP_Aux(ulong t, ulong[] ipkp, int StartIndex, ulong data) {
			t += ipkp[StartIndex + 0] * (ushort)(data >> 48);
			t += ipkp[StartIndex + 1] * (ushort)(data >> 32);
			t += ipkp[StartIndex + 2] * (ushort)(data >> 16);
			t += ipkp[StartIndex + 3] * (ushort)(data);
			return t;
		}
		/// <summary>
		/// Uses 2^36 ≡ 5 mod p36: for t below 2^64 the sum is below 2^36 + 2^31, so one subtraction
		/// suffices; for example, t = 2^36 reduces to 5. The cast keeps the low 32 bits.
		/// </summary>
		internal static uint IP_Reduce_P36(ulong t) {
			/* Divisionless modular reduction */
			ulong ret_t = (t & m36) + 5 * (t >> 36);
			if (ret_t >= p36)
				ret_t -= p36;
			return (uint)(ret_t);
		}
		/// <summary>
		/// Runs one stream per 4 tag bytes, so an 8-byte tag gives 2 passes. Pass i uses
		/// IP_Keys[4i..4i+3], the 64-bit NH result word i and IP_Trans word i.
		/// </summary>
		internal static void IP_Short(ref TUHASHContext Ctx, byte[] NH_Res, ref byte[] Res, int UMAC_OutputLen) {
			#region MODIFICATIONS
			uint uI = (uint)((UMAC_OutputLen >> 2) - 1);
			for (uint i = 0; i <= uI; i++) {
				ulong h = IP_Aux(0, Ctx.IP_Keys, (int)(i * 4), Get_UINT64(NH_Res, (int)i));
				// The result is written big-endian at byte 4i of Res.
				STORE_UINT32_REVERSED(ref Res, (int)(i * 4), IP_Reduce_P36(h) ^ Get_UINT32(Ctx.IP_Trans, (int)i));
			}
			#endregion
		}
		/// <summary>
		/// Like IP_Short, but the input for each stream is its polynomial accumulator instead of an
		/// NH result.
		/// </summary>
		internal static void IP_Long(ref TUHASHContext Ctx, ref byte[] Res, int Streams) {
			#region MODIFICATIONS
			int Streams1 = Streams - 1;
			for (int i = 0; i <= Streams1; i++) {
				// The accumulator can sit at or above p64 but below 2^64, so one subtraction
				// brings it into the range 0 to p64-1.
				if (Cmp64(Ctx.Poly_Accum[i], p64) >= 0)
					Ctx.Poly_Accum[i] -= p64;
				ulong h = IP_Aux(0, Ctx.IP_Keys, i * 4, Ctx.Poly_Accum[i]);
				STORE_UINT32_REVERSED(ref Res, i * 4, IP_Reduce_P36(h) ^ Get_UINT32(Ctx.IP_Trans, i));
			}
			#endregion
		}
	}
	[ComVisible(true)]
	public class Unit : __Global {
	}
	/// <summary>
	/// NH buffering state for one message, shared by NH_Update and the NH_Aux variants through ref
	/// parameters.
	/// </summary>
	internal struct TNHContext {
		internal byte[] NH_Key; /* NH Hashing state     */
		internal byte[] Data;   /* Incoming data buffer */
		internal int Next_Data_Empty;   /* Bookmark in data buffer */
		internal int Bytes_Hashed;      /* Bytes (out of L1_KEY_LEN) incorporated */
		/// <summary>
		/// One 64-bit NH accumulator per stream, so State needs at least UMAC_OutputLen/4 elements.
		/// </summary>
		internal ulong[] State;
		/// <summary>
		/// Frees all three arrays through the SBUtils helpers.
		/// </summary>
		internal void Release() {
			SBUtils.__Global.ReleaseArrays(ref NH_Key, ref Data);
			SBUtils.__Global.ReleaseArray(ref State);
		}
	}
	/// <summary>
	/// Full hashing context: the NH state plus per-stream polynomial and inner-product keys and
	/// accumulators. Release frees all of its arrays.
	/// </summary>
	[ComVisible(true)]
	public struct TUHASHContext {
		internal SBUMAC.TNHContext Hash;
		internal ulong[] Poly_Key_8; /* p64                  */
		/// <summary>
		/// One accumulator per stream, updated by Poly_Hash and finalized in place by IP_Long.
		/// </summary>
		internal ulong[] Poly_Accum;
		/// <summary>
		/// Four keys per stream, read at index 4i by IP_Short and IP_Long.
		/// </summary>
		internal ulong[] IP_Keys;    /* p36 */
		/* IP_Keys and IP_Trans are used only in NH-based hashes */
		internal byte[] IP_Trans;   /* Toeplitz extension */
		internal uint Msg_Len;      /* Total length of data passed */
								/* to uhash                   */
		internal void Release() {
			// The nested NH context is released first, then the context's own arrays.
			Hash.Release();
			SBUtils.__Global.ReleaseArray(ref Poly_Key_8);
			SBUtils.__Global.ReleaseArray(ref Poly_Accum);
			SBUtils.__Global.ReleaseArray(ref IP_Keys);
			SBUtils.__Global.ReleaseArray(ref IP_Trans);
		}
	} /* Our context */
}
