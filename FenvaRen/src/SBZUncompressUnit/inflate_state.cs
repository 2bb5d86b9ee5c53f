/*
 * Holds one shared static slot typed inflate_state_s.
 */
using SBTypes;
using SBZCommonUnit;
using System.Runtime.CompilerServices;

namespace SBZUncompressUnit
{
    internal static class inflate_state
    {
        public static inflate_state_s Value;
    }
}
