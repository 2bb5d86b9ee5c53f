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

		// Resizes the array held in Arr, keeping its element type and leading elements.
		public static void SetLength(ref object Arr, int Length)
		{
			Array Old = Arr as Array;
			Array New = Array.CreateInstance((Old != null) ? Old.GetType().GetElementType() : typeof(byte), Length);
			if (Old != null)
				Array.Copy(Old, New, Math.Min(Old.Length, Length));
			Arr = New;
		}
	}
}
