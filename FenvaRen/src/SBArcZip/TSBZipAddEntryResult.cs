using SBUtils;

namespace SBArcZip
{
    /// <summary>
	/// Holds the result of entry addition to the archive.
	/// </summary>
    internal static class TSBZipAddEntryResult
    {
        /// <summary>
        /// The field is static, so one result code is shared by every caller and thread.
        /// </summary>
        public static short Code;
    }
}
