/*
 * Holds one shared static slot whose declared type is TSHA512Context.
 */
using SBTypes;

namespace SBSHA2
{
	internal static class TSHA384Context
	{
		public static TSHA512Context Value;
	}
}
