/*
 * Declares four shared static slots: two uint arrays and two byte arrays, each null until
 * assigned, with lengths chosen by whoever assigns them.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBCamellia
{
    internal static class TCmInt64
    {
        public static uint[] Value;
    }

    internal static class TCmInt128
    {
        public static uint[] Value;
    }

    internal static class TSBCamelliaBuffer
    {
        public static byte[] Value;
    }

    internal static class TSBCamelliaKey
    {
        public static byte[] Value;
    }
}
