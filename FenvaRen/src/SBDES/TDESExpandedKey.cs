/*
 * Holds one shared static uint array for the expanded key, null until assigned.
 */
using System.Net.Sockets;
using SBUtils;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBDES
{
    internal static class TDESExpandedKey
    {
        public static uint[] Value;
    }
}
