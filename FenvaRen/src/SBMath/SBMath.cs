/*
 * Holds a shared ulong slot, which is unsigned despite its name, and a TLInt slot.
 */
using System.Security.Cryptography;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBMath
{
    internal static class TSBInt64
    {
        public static ulong Value;
    }

    internal static class PLInt
    {
        public static TLInt Value;
    }
}
