/*
 * COM-visible callback types for a GZip archive that mirror the BZip2 set. They cover an error
 * callback with ref TryContinue, stream-needed callbacks through ref Stream, progress with ulong
 * counts and ref Cancel, and a user action answered through ref int. A file-system enum is also
 * declared.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace SBArcGZip
{
    [ComVisible(true)]
    public delegate void TSBGZipArchiveErrorEvent(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue);

    [ComVisible(true)]
    public delegate void TSBGZipCompressionStreamNeededEvent(object Sender, ref Stream Stream);

    [ComVisible(true)]
    public delegate void TSBGZipExtractionStreamNeededEvent(object Sender, ref Stream Stream);

    /// <summary>
    /// Members are numbered 0–14 in a fixed order with fsUnknown last; the names fmVMCMS and
    /// fdZSystem are kept as they stand.
    /// </summary>
    [ComVisible(true)]
    public enum TSBGZipFileSystem
    {
        fsFAT = 0,
        fsAmiga = 1,
        fsVMS = 2,
        fsUnix = 3,
        fmVMCMS = 4,
        fsAtariTOS = 5,
        fsHPFS = 6,
        fsMacintosh = 7,
        fdZSystem = 8,
        fsCPM = 9,
        fsTOPS20 = 10,
        fsNTFS = 11,
        fsQDOS = 12,
        fsAcornRISCOS = 13,
        fsUnknown = 14
    }

    [ComVisible(true)]
    public delegate void TSBGZipProgressEvent(object Sender, ulong Processed, ulong Total, ref bool Cancel);

    [ComVisible(true)]
    public delegate void TSBGZipUserActionNeededEvent(object Sender, int ForEvent, string Description, ref int UserAction);
}
