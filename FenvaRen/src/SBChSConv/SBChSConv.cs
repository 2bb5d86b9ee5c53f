/*
 * Declares holder classes for the charset converter. Each class exposes one shared, process-wide
 * static Value of the type it fixes, and no class here reads or writes any other.
 */
using System;
using SBUtils;

using SBChSConvBase;
using integer = System.Int32;
using word = System.UInt16;
namespace SBChSConv
{
	internal static class TPlConvertOption
	{
		public static short Value;
	}

	internal static class TPlConvertOptions
	{
		public static short Value;
	}

	internal static class TPlConverterLineStates
	{
		public static TElSet Value;
	}

	internal static class TUserData
	{
		public static System.Object Value;
	}

	internal static class PBytes
	{
		public static byte[] Value;
	}

	internal static class PAnsiString
	{
		public static byte[] Value;
	}

	internal static class PUnicodeString
	{
		public static string Value;
	}

	internal static class TDataPtr
	{
		public static byte[] Value;
	}
}
