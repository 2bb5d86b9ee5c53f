/*
 * Holds one shared static slot whose declared type is GSSBufferDesc.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBGSSAPI
{
    internal static class GSSOIDDesc
    {
        public static GSSBufferDesc Value;
    }
}
