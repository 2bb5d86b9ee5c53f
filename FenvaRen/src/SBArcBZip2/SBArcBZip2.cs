/*
 * COM-visible callback types for a BZip2 archive. Handlers can ask to continue after an error,
 * supply a stream through ref Stream, cancel during progress or set a user action code.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace SBArcBZip2
{
    [ComVisible(true)]
    public delegate void TSBBZip2ArchiveErrorEvent(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue);

    [ComVisible(true)]
    public delegate void TSBBZip2CompressionStreamNeededEvent(object Sender, ref Stream Stream);

    [ComVisible(true)]
    public delegate void TSBBZip2ExtractionStreamNeededEvent(object Sender, ref Stream Stream);

    /// <summary>
    /// Processed and Total are ulong, so progress does not overflow on very large data.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBBzip2ProgressEvent(object Sender, ulong Processed, ulong Total, ref bool Cancel);

    [ComVisible(true)]
    public delegate void TSBBzip2UserActionNeededEvent(object Sender, int ForEvent, string Description, ref int UserAction);
}
