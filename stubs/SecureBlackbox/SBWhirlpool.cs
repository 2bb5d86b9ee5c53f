// Replacement for the lost functions of the crypto library's SBWhirlpool unit, handed on to
// BouncyCastle. Digest words are read big-endian from the digest, as DigestToByteArray512 writes
// them back.
using System.Runtime.InteropServices;
using SBTypes;

namespace SBWhirlpool
{
	[ComVisible(true)]
	public struct TWhirlpoolContext
	{
		public Org.BouncyCastle.Crypto.Digests.WhirlpoolDigest Digest;
	}

	[ComVisible(true)]
	public class __Global
	{
		public static void InitializeWhirlpool(ref TWhirlpoolContext Context)
		{
			Context.Digest = new Org.BouncyCastle.Crypto.Digests.WhirlpoolDigest();
		}

		public static void HashWhirlpool(ref TWhirlpoolContext Context, byte[] Chunk, uint StartIndex, uint Size)
		{
			Context.Digest.BlockUpdate(Chunk, (int)StartIndex, (int)Size);
		}

		public static TMessageDigest512 FinalizeWhirlpool(ref TWhirlpoolContext Context)
		{
			byte[] D = new byte[64];
			Context.Digest.DoFinal(D, 0);
			TMessageDigest512 Result = new TMessageDigest512();
			Result.A1 = (ulong)SBUtils.__Global.GetInt64BEFromByteArray(D, 0);
			Result.B1 = (ulong)SBUtils.__Global.GetInt64BEFromByteArray(D, 8);
			Result.C1 = (ulong)SBUtils.__Global.GetInt64BEFromByteArray(D, 16);
			Result.D1 = (ulong)SBUtils.__Global.GetInt64BEFromByteArray(D, 24);
			Result.A2 = (ulong)SBUtils.__Global.GetInt64BEFromByteArray(D, 32);
			Result.B2 = (ulong)SBUtils.__Global.GetInt64BEFromByteArray(D, 40);
			Result.C2 = (ulong)SBUtils.__Global.GetInt64BEFromByteArray(D, 48);
			Result.D2 = (ulong)SBUtils.__Global.GetInt64BEFromByteArray(D, 56);
			return Result;
		}
	}
}
