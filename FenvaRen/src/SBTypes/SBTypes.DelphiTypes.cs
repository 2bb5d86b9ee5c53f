/*
 * Declares static holder classes for basic values, each with a single static Value field that the
 * whole process shares. Fields holding streams, arrays, strings and objects start null, while
 * numeric and char fields start at zero. Several classes share a declared type but keep separate
 * fields, so writing DWORD.Value leaves ULONG.Value and UINT.Value unchanged.
 */
using System;
using System.IO;


namespace SBTypes

{
    internal static class TElOutputStream
    {
        public static System.IO.Stream Value;
    }

    internal static class TElDateTime
    {
        /// <summary>
        /// This field starts at default(DateTime), the smallest DateTime value, until assigned.
        /// </summary>
        public static System.DateTime Value;
    }

    internal static class TBytes
    {
        public static byte[] Value;
    }

    internal static class TObject
    {
        /// <summary>
        /// The field is typed object, so it accepts any reference or a boxed value type.
        /// </summary>
        public static object Value;
    }

    internal static class TInterfacedObject
    {
        public static object Value;
    }

    internal static class TByteArray
    {
        public static byte[] Value;
    }

    internal static class TWordArray
    {
        public static ushort[] Value;
    }

    internal static class TLongWordArray
    {
        public static uint[] Value;
    }

    internal static class TUInt32Array
    {
        public static uint[] Value;
    }

    internal static class TInt64Array
    {
        public static long[] Value;
    }

    internal static class TAnsiCharArray
    {
        public static byte[] Value;
    }

    internal static class TWideString
    {
        public static string Value;
    }

    internal static class TWideChar
    {

        /// <summary>
        /// The field starts as the null character '\0', as does WCHAR.Value.
        /// </summary>
        public static char Value;
    }

    internal static class WCHAR
    {

        public static char Value;
    }

    internal static class DWORD
    {

        public static uint Value;
    }

    internal static class BOOL
    {

        /// <summary>
        /// The field is declared uint rather than bool, so it can hold any 32-bit unsigned number,
        /// not only 0 and 1.
        /// </summary>
        public static uint Value;
    }

    internal static class UCHAR
    {

        public static byte Value;
    }

    internal static class SHORT
    {

        public static short Value;
    }

    internal static class INT
    {

        public static int Value;
    }

    internal static class UINT
    {

        public static uint Value;
    }

    internal static class ULONG
    {

        public static uint Value;
    }

    internal static class USHORT
    {
        public static ushort Value;
    }

    internal static class LCID
    {

        public static uint Value;
    }

    internal static class LANGID
    {

        public static ushort Value;
    }

    internal static class THandle
    {

        public static long Value;
    }

    internal static class HModule
    {
        public static long Value;
    }

    internal static class PtrInt
    {

        /// <summary>
        /// PtrInt and PtrUInt are fixed 32-bit types whatever the process bitness, unlike
        /// System.IntPtr.
        /// </summary>
        public static int Value;
    }

    internal static class PtrUInt
    {

        public static uint Value;
    }

    internal static class PtrInt64
    {
        public static long Value;
    }

    internal static class PtrUInt64
    {
        /// <summary>
        /// The field is a signed long despite its name, so its range runs from long.MinValue to
        /// long.MaxValue.
        /// </summary>
        public static long Value;
    }

    internal static class TPtrHandle
    {

        public static long Value;
    }

    internal static class TSBArrayOfPairs
    {
        /// <summary>
        /// The field is an array of TSBUInt32Pair and stays null until assigned.
        /// </summary>
        public static TSBUInt32Pair[] Value;
    }

    internal static class TSBInteger
    {

        public static int Value;
    }

    internal static class TSBLong
    {

        public static long Value;
    }

    internal static class TSBString
    {

        public static string Value;
    }

    internal static class TSBObject
    {
        public static object Value;
    }

    internal static class imparrtypeut1
    {
        public static byte[] Value;
    }
}
