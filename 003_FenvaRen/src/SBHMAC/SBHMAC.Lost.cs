// Lost function of SBHMAC, written anew: one SHA-1 compression of a 64-byte block into the
// HMAC-SHA1 context's chaining words.
namespace SBHMAC
{
	public partial class __Global
	{
		internal static void BlockMACSHA1(byte[] Block, ref TMACSHA1Context Context)
		{
			SBSHA.__Global.BlockSHA1(Block, 0, ref Context.A, ref Context.B, ref Context.C, ref Context.D, ref Context.E);
		}
	}
}
