/*
 * Provides three shared static slots: byte arrays for the key and the buffer, and a uint array for
 * the expanded key, each null until assigned.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBCAST128
{
    internal static class TCAST128Key
    {
        public static byte[] Value;
    }

    internal static class TCAST128ExpandedKey
    {
        public static uint[] Value;
    }

    internal static class TCAST128Buffer
    {
        public static byte[] Value;
    }
}
