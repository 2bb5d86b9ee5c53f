/*
 * Declares shared static slots: byte arrays for the key, part and tag, and a uint array in
 * TSBPoly1305MultRes, each null until assigned.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBPoly1305
{
    internal static class TSBPoly1305Key
    {
        public static byte[] Value;
    }

    internal static class TSBPoly1305Part
    {
        public static byte[] Value;
    }

    internal static class TSBPoly1305MultRes
    {
        public static uint[] Value;
    }

    internal static class TSBPoly1305Tag
    {
        public static byte[] Value;
    }
}
