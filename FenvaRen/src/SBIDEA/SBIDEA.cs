/*
 * Holds the key as bytes and the expanded key as 16-bit words, each in its own static field.
 */
using SBStrUtils;
using SBUtils;
using integer = System.Int32;
using word = System.UInt16;
using dword = System.UInt32;
using SBTypes;
namespace SBIDEA
{
	internal static class TIDEAKey
	{
		public static byte[] Value;
	}
	internal static class TIDEAExpandedKey
	{
		public static ushort[] Value;
	}
}
