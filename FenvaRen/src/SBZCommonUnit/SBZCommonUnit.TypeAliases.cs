/*
 * Holds five shared static slots, each typed by a companion type such as ct_data_s or TZStreamRec,
 * so whether a slot starts null depends on that type.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBZCommonUnit
{
    internal static class ct_data
    {
        public static ct_data_s Value;
    }

    internal static class PZStreamRec
    {
        public static TZStreamRec Value;
    }
    
    internal static class static_tree_desc
    {
        public static static_tree_desc_s Value;
    }

    internal static class tree_desc
    {
        public static tree_desc_s Value;
    }

    internal static class ptr_table
    {
        public static ptr_table_s Value;
    }
}
