/*
 * Declares shared static slots: a byte array that is null until set, a block_state byte that
 * starts at zero, a config_s slot, and three classes that each hold internal_state_s.
 */
using SBTypes;
using SBZCommonUnit;
using System.Runtime.CompilerServices;

namespace SBZCompressUnit
{
    internal static class charf
    {
        public static byte[] Value;
    }

    internal static class block_state
    {

        public static byte Value;
    }

    internal static class internal_state
    {
        public static internal_state_s Value;
    }

    /// <summary>
    /// internal_state, deflate_state and internal_state_p share the type internal_state_s but keep
    /// independent fields.
    /// </summary>
    internal static class deflate_state
    {
        public static internal_state_s Value;
    }

    internal static class internal_state_p
    {
        public static internal_state_s Value;
    }

    internal static class config
    {
        public static config_s Value;
    }
}
