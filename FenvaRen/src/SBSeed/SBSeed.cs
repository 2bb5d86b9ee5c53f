/*
 * Holds two shared static byte arrays, the key and the buffer, both null until assigned.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBSeed
{
    internal static class TSEEDKey
    {
        public static byte[] Value;
    }

    internal static class TSEEDBuffer
    {
        public static byte[] Value;
    }
}
