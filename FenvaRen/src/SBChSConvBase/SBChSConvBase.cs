/*
 * Declares static holder classes for the charset conversion layer. Each exposes one public static
 * Value field of a fixed type, so all code that reads or writes a given holder shares one
 * process-wide slot.
 */
using System;
using SBUtils;
using System.IO;
using SBStrUtils;
using cardinal = System.UInt32;
using integer = System.Int32;
using word = System.UInt16;
using SBTypes;
namespace SBChSConvBase
{
	internal static class UCS
	{
		public static uint Value;
	}
	
	internal static class EPlConvResError
	{
		public static SBUtils.ESecureBlackboxError Value;
	}
	internal static class TElNativeStream
	{
		public static System.IO.Stream Value;
	}
	internal static class ElStreamException
	{
		public static System.Exception Value;
	}
	internal static class TPlCharsetClass
	{
		public static TPlCharset.MetaClass Value;
	}
	
	/// <summary>
	/// TPlPrefixes and PPlPrefixes have the same BitArray type but are separate static fields, so
	/// assigning one leaves the other unchanged; the same holds for each T/P pair below.
	/// </summary>
	internal static class TPlPrefixes
	{
		public static System.Collections.BitArray Value;
	}
	internal static class PPlPrefixes
	{
		public static System.Collections.BitArray Value;
	}
	internal static class TPlHiBytes
	{
		public static byte[] Value;
	}
	internal static class PPlHiBytes
	{
		public static byte[] Value;
	}
	internal static class TPlChars
	{
		public static ushort[] Value;
	}
	internal static class PPlChars
	{
		public static ushort[] Value;
	}
	internal static class PPlConversionPage
	{
		public static TPlConversionPage Value;
	}
	internal static class TPlConversionPages
	{
		public static TPlConversionPage[] Value;
	}
	internal static class PPlConversionPages
	{
		public static TPlConversionPage[] Value;
	}
	
	/// <summary>
	/// The single-byte table is a plain byte array, while the multi-byte table holds
	/// TPlUCSToMultiByteItem entries; both stay null until something assigns them.
	/// </summary>
	internal static class TPlUCSToSingleByteTable
	{
		public static byte[] Value;
	}
	internal static class PPlUCSToSingleByteTable
	{
		public static byte[] Value;
	}
	internal static class TPlUCSToMultiByteTable
	{
		public static TPlUCSToMultiByteItem[] Value;
	}
	internal static class PPlUCSToMultiByteTable
	{
		public static TPlUCSToMultiByteItem[] Value;
	}
	internal static class PPlConversionTable
	{
		public static TPlConversionTable Value;
	}
	internal static class PStaticBytes
	{
		public static byte[] Value;
	}
	internal static class TPlCharsetClassPtr
	{
		public static TPlCharset.MetaClass Value;
	}
}
