// Lost functions of SBHMAC, written anew: one SHA-1 compression of a 64-byte block into the
// HMAC-SHA1 context's chaining words; the HMAC-MD5 finalization (RFC 2104 over MD5, RFC 1321)
// and the one-shot HMAC-MD5 of a buffer that SBSASL's CRAM-MD5 calls.
namespace SBHMAC
{
	public partial class __Global
	{
		internal static void BlockMACSHA1(byte[] Block, ref TMACSHA1Context Context)
		{
			SBSHA.__Global.BlockSHA1(Block, 0, ref Context.A, ref Context.B, ref Context.C, ref Context.D, ref Context.E);
		}

		/// <summary>
		/// Completes the inner MD5 (the 64-byte inner pad plus Size bytes of data), writes the
		/// 16-byte inner digest after the 64-byte outer pad in oKey and returns MD5 of those 80
		/// bytes. The context must be initialized again before reuse.
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(true)]
		public static SBTypes.TMessageDigest128 FinalizeMACMD5(ref TMACMD5Context Context)
		{
			// The inner pad block was absorbed by InitializeMACMD5, so it counts in the length.
			ulong Bits = ((ulong) Context.Size + 64) << 3;
			byte[] Tail = new byte[Context.BufSize < 56 ? 64 : 128];
			SBUtils.__Global.SBMove(Context.Buffer, 0, Tail, 0, (int) Context.BufSize);
			Tail[Context.BufSize] = 0x80;
			for (int i = 0; i < 8; i++)
				Tail[Tail.Length - 8 + i] = (byte) (Bits >> (8 * i));
			uint[] TmpBuffer = new uint [16];
			for (int Offset = 0; Offset < Tail.Length; Offset += 64)
			{
				SBUtils.__Global.SBMove((System.Array) Tail, Offset, (System.Array) TmpBuffer, 0, 64);
				SBMD.__Global.InternalMD5(TmpBuffer, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
			}
			SBTypes.TMessageDigest128 Inner = new SBTypes.TMessageDigest128();
			Inner.A = Context.A;
			Inner.B = Context.B;
			Inner.C = Context.C;
			Inner.D = Context.D;
			byte[] InnerBytes = SBUtils.__Global.DigestToByteArray128(Inner);
			SBUtils.__Global.SBMove(InnerBytes, 0, Context.oKey, 64, 16);
			SBUtils.__Global.ReleaseArray(ref InnerBytes);
			SBUtils.__Global.ZeroMemory(Context.Buffer, 0, Context.Buffer.Length);
			Context.BufSize = 0;
			return SBMD.__Global.HashMD5(Context.oKey, 80);
		}

		/// <summary>
		/// HMAC-MD5 of the first Size bytes of Buffer under Key, in one call.
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(true)]
		public static SBTypes.TMessageDigest128 HashMACMD5(byte[] Buffer, uint Size, byte[] Key)
		{
			TMACMD5Context Context = new TMACMD5Context();
			__Global.InitializeMACMD5(ref Context, Key);
			if (Size > 0)
				__Global.HashMACMD5(ref Context, Buffer, 0, (int) Size);
			return __Global.FinalizeMACMD5(ref Context);
		}
	}
}
