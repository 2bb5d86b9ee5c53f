/*
 * Holds a shared byte array key and a ushort array expanded key, both null initially.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBRC2
{
    internal static class TRC2Key
    {
        public static byte[] Value;
    }

    internal static class TRC2ExpandedKey
    {
        public static ushort[] Value;
    }
}
