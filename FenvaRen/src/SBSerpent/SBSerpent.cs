/*
 * Holds shared byte arrays for the key and the buffer, and a two-dimensional uint array for the
 * expanded key, all null until assigned.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBSerpent
{
    internal static class TSerpentKey
    {
        public static byte[] Value;
    }

    internal static class TSerpentBuffer
    {
        public static byte[] Value;
    }

    internal static class TSerpentExpandedKey
    {
        public static uint[,] Value;
    }
}
