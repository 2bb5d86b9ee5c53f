/*
 * Holds shared static slots for the key, nonce and state arrays, each null until assigned, plus a
 * uint counter that starts at zero.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBChaCha20
{
    internal static class TSBChaCha20Key
    {
        public static byte[] Value;
    }

    internal static class TSBChaCha20Nonce
    {
        public static byte[] Value;
    }

    internal static class TSBChaCha20Counter
    {
        /// <summary>
        /// Incrementing past uint.MaxValue wraps to 0 unless the arithmetic runs in a checked
        /// context.
        /// </summary>
        public static uint Value;
    }

    internal static class TSBChaCha20State
    {
        public static uint[] Value;
    }
}
