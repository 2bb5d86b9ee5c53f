/*
 * Declares static holder classes with five int slots, all starting at zero, and one slot typed as
 * SBX509Ext.TElCustomExtension.
 */
using SBX509Ext;
using SBUtils;
using SBX509;
using SBTypes;

namespace SBCRL
{
    internal static class TSBCRLFileFormat
    {
        public static int Value;
    }

    /// <summary>
    /// The fully qualified type name pins this field to the SBX509Ext class even though several
    /// namespaces are imported above.
    /// </summary>
    internal static class TElCRLExtension
    {
        public static SBX509Ext.TElCustomExtension Value;
    }

    internal static class TSBCRLExtension
    {
        public static int Value;
    }

    internal static class TSBCRLExtensions
    {
        public static int Value;
    }

    internal static class TSBCRLEntryExtension
    {
        public static int Value;
    }

    internal static class TSBCRLEntryExtensions
    {
        public static int Value;
    }
}
