// The SBMath overloads that take a 32-bit cardinal as the second operand (LAdd(A, B: cardinal, C),
// LSub(A, B: cardinal, C)), which the GOST R 34.10-94 code of crypto library part 3 calls.
using System.Runtime.InteropServices;

namespace SBMath
{
	public partial class __Global
	{
		/// <summary>C = A + B for a cardinal B; C may be A itself.</summary>
		public static void LAdd(TLInt A, uint B, ref TLInt C)
		{
			LFromBig(C, LToBig(A) + B);
		}

		/// <summary>C = A - B for a cardinal B; C may be A itself.</summary>
		public static void LSub(TLInt A, uint B, ref TLInt C)
		{
			LFromBig(C, LToBig(A) - B);
		}
	}
}
