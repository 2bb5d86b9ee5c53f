// Replacement for the lost functions of the crypto library's SBRIPEMD unit: RIPEMD-160, handed on
// to BouncyCastle. Digest words are read big-endian from the digest, as DigestToByteArray160
// writes them back.
using System.Runtime.InteropServices;
using SBTypes;

namespace SBRIPEMD
{
	[ComVisible(true)]
	public struct TRMD160Context
	{
		public Org.BouncyCastle.Crypto.Digests.RipeMD160Digest Digest;
	}

	[ComVisible(true)]
	public class __Global
	{
		public static void InitializeRMD160(ref TRMD160Context Context)
		{
			Context.Digest = new Org.BouncyCastle.Crypto.Digests.RipeMD160Digest();
		}

		public static void HashRMD160(ref TRMD160Context Context, byte[] Chunk, uint Size)
		{
			Context.Digest.BlockUpdate(Chunk, 0, (int)Size);
		}

		public static TMessageDigest160 FinalizeRMD160(ref TRMD160Context Context)
		{
			byte[] Digest = new byte[20];
			Context.Digest.DoFinal(Digest, 0);
			TMessageDigest160 Result = new TMessageDigest160();
			Result.A = SBUtils.__Global.GetDWordBEFromByteArray(Digest, 0);
			Result.B = SBUtils.__Global.GetDWordBEFromByteArray(Digest, 4);
			Result.C = SBUtils.__Global.GetDWordBEFromByteArray(Digest, 8);
			Result.D = SBUtils.__Global.GetDWordBEFromByteArray(Digest, 12);
			Result.E = SBUtils.__Global.GetDWordBEFromByteArray(Digest, 16);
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
