/*
 * Declares holder classes that each expose one static Value field shared by the whole process. The
 * buffer and key classes hold byte arrays, and the expanded-key classes hold uint arrays. Each
 * array is null until assigned, and its length is set by whoever assigns it.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBAES
{
    internal static class TAESBuffer
    {
        public static byte[] Value;
    }

    internal static class TAESKey128
    {
        public static byte[] Value;
    }

    internal static class TAESExpandedKey128
    {
        public static uint[] Value;
    }

    internal static class TAESKey192
    {
        public static byte[] Value;
    }

    internal static class TAESExpandedKey192
    {
        public static uint[] Value;
    }

    internal static class TAESKey256
    {
        public static byte[] Value;
    }

    internal static class TAESExpandedKey256
    {
        public static uint[] Value;
    }
}
