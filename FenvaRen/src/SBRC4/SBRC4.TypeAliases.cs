/*
 * Holds two shared byte arrays, the key and the expanded key, both null until assigned.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBRC4
{
    internal static class TRC4Key
    {
        public static byte[] Value;
    }

    internal static class TRC4ExpandedKey
    {
        public static byte[] Value;
    }
}
