// Replacement for SBUtils functions that only the PGP and SSH units of the crypto library call.
using System;

namespace SBUtils
{
	public partial class __Global
	{
		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, bool Zeroize)
		{
			ReleaseArray(ref A1, Zeroize);
			ReleaseArray(ref A2, Zeroize);
		}
	}
}
