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
			// The inner MD5 is finished by SBMD's own padding; the inner pad block absorbed by
			// InitializeMACMD5 counts in its length.
			SBMD.TMD5Context Inner = new SBMD.TMD5Context();
			Inner.Size = (long) Context.Size + 64;
			Inner.Buffer = Context.Buffer;
			Inner.BufSize = Context.BufSize;
			Inner.A = Context.A;
			Inner.B = Context.B;
			Inner.C = Context.C;
			Inner.D = Context.D;
			byte[] InnerBytes = SBUtils.__Global.DigestToByteArray128(SBMD.__Global.FinalizeMD5(ref Inner));
			SBUtils.__Global.SBMove(InnerBytes, 0, Context.oKey, 64, 16);
			SBUtils.__Global.ReleaseArray(ref InnerBytes);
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
