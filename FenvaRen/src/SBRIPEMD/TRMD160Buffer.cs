/*
 * Holds one shared static uint array buffer, null until assigned.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBRIPEMD
{
    internal static class TRMD160Buffer
    {
        public static uint[] Value;
    }
}
