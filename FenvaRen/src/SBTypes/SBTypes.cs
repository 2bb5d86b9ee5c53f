/*
 * Declares static holder classes that give named, process-wide slots for common scalar, string,
 * array and stream types, using the aliases above (ansichar for byte, cardinal and dword for
 * UInt32, smallint for Int16, shortint for SByte). Each class has one public static Value. Classes
 * with the same element type, such as IntegerArray and Int32Array or CharArray and WideCharArray,
 * still hold separate fields.
 */
using System;
using System.IO;
using System.Security;
using cardinal = System.UInt32;
using ansichar = System.Byte;
using dword = System.UInt32;
using integer = System.Int32;
using smallint = System.Int16;
using word = System.UInt16;
using shortint = System.SByte;
using SBUtils;

namespace SBTypes
{
	internal static class UnicodeString
	{
		public static string Value;
	}
	internal static class ByteArray
	{
		public static byte[] Value;
	}
	internal static class AnsiString
	{
		public static byte[] Value;
	}
	internal static class AnsiChar
	{
		public static ansichar Value;
	}
	/// <summary>
	/// Marked unsafe because Value is a raw byte pointer: any code touching it must compile with
	/// unsafe enabled, and the garbage collector neither tracks nor updates what it points to.
	/// </summary>
	internal static unsafe class PAnsiChar
	{
		public static ansichar* Value;
	}
	internal static class PByteArray
	{
		public static byte[] Value;
	}
	internal static class LongWordArray
	{
		public static cardinal[] Value;
	}
	internal static class WordArray
	{
		public static word[] Value;
	}
	internal static class CharArray
	{
		public static char[] Value;
	}
	internal static class WideCharArray
	{
		public static char[] Value;
	}
	internal static class IntegerArray
	{
		public static integer[] Value;
	}
	internal static class Int32Array
	{
		public static integer[] Value;
	}
	internal static class UInt32Array
	{
		public static cardinal[] Value;
	}
	internal static class Int64Array
	{
		public static long[] Value;
	}
	internal static class UInt64Array
	{
		public static ulong[] Value;
	}
	internal static class ArrayOfByteArray
	{
		public static byte[][] Value;
	}
	internal static class ShortIntArray
	{
		public static shortint[] Value;
	}
	internal static class SmallIntArray
	{
		public static smallint[] Value;
	}
	internal static class BooleanArray
	{
		public static bool[] Value;
	}
	internal static class StringArray
	{
		public static string[] Value;
	}
	internal static class WideStringArray
	{
		public static string[] Value;
	}
	internal static class IntPtrArray
	{
		public static IntPtr[] Value;
	}
	internal static class ObjectArray
	{
		public static object[] Value;
	}
	/// <summary>
	/// UTF32, UTF16 and UTF8 each hold one unsigned value of 32, 16 and 8 bits respectively.
	/// </summary>
	internal static class UTF32
	{
		public static cardinal Value;
	}
	internal static class UTF16
	{
		public static word Value;
	}
	internal static class UTF8
	{
		public static byte Value;
	}
	internal static class TElInputStream
	{
		public static System.IO.Stream Value;
	}
}
