/*
 * COM-visible types for a tar archive. Per-entry events let a handler decide through ref Compress
 * or ref Extract, supply a stream through ref Stream, and see completion or directory creation.
 * Archive-wide start and finish events cover wrapping the tar in GZip or BZip2 and unwrapping it.
 * A compression method enum, a file type enum and progress and user action callbacks are also
 * declared.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace SBArcTar
{
    [ComVisible(true)]
    public enum TSBTarCompressMethod
    {
        /// <summary>
        /// cmNone is 0, so the default is no outer compression.
        /// </summary>
        cmNone = 0,
        cmGZip = 1,
        cmBZip2 = 2
    }

    [ComVisible(true)]
    public delegate void TSBTarCompressionFinishedEvent(object Sender, TElTarArchiveDirectoryEntry Entry);

    /// <summary>
    /// Setting Compress to false lets a handler decline one entry without stopping the others.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBTarCompressionStartEvent(object Sender, TElTarArchiveDirectoryEntry Entry, ref bool Compress);

    [ComVisible(true)]
    public delegate void TSBTarCompressionStreamNeededEvent(object Sender, TElTarArchiveDirectoryEntry Entry, ref Stream Stream);

    [ComVisible(true)]
    public delegate void TSBTarCompressionTarToBZip2FinishedEvent(object Sender);

    [ComVisible(true)]
    public delegate void TSBTarCompressionTarToBZip2StartEvent(object Sender, ref bool Compress);

    [ComVisible(true)]
    public delegate void TSBTarCompressionTarToGZipFinishedEvent(object Sender);

    [ComVisible(true)]
    public delegate void TSBTarCompressionTarToGZipStartEvent(object Sender, ref bool Compress);

    [ComVisible(true)]
    public delegate void TSBTarExtractionFinishedEvent(object Sender, TElTarArchiveDirectoryEntry Entry);

    [ComVisible(true)]
    public delegate void TSBTarExtractionMakeDirectoryEvent(object Sender, TElTarArchiveDirectoryEntry Entry);

    [ComVisible(true)]
    public delegate void TSBTarExtractionStartEvent(object Sender, TElTarArchiveDirectoryEntry Entry, ref bool Extract);

    [ComVisible(true)]
    public delegate void TSBTarExtractionStreamNeededEvent(object Sender, TElTarArchiveDirectoryEntry Entry, ref Stream Stream);

    /// <summary>
    /// File types numbered 0–5, with regular files as 4.
    /// </summary>
    [ComVisible(true)]
    public enum TSBTarFileType
    {
        uftFIFOSpecial = 0,
        uftCharacterSpecial = 1,
        uftDirectory = 2,
        uftBlockSpecial = 3,
        uftRegularFile = 4,
        uftSymbolicLink = 5
    }

    /// <summary>
    /// Carries the current item's Processed and Total alongside OverallProcessed and OverallTotal,
    /// all ulong; Cancel stops the operation.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBTarProgressEvent(object Sender, ulong Processed, ulong Total, ulong OverallProcessed, ulong OverallTotal, ref bool Cancel);

    [ComVisible(true)]
    public delegate void TSBTarUnCompressionTarFromBZip2FinishedEvent(object Sender);

    /// <summary>
    /// The uncompression start events also name their flag Compress.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBTarUnCompressionTarFromBZip2StartEvent(object Sender, ref bool Compress);

    [ComVisible(true)]
    public delegate void TSBTarUnCompressionTarFromGZipFinishedEvent(object Sender);

    [ComVisible(true)]
    public delegate void TSBTarUnCompressionTarFromGZipStartEvent(object Sender, ref bool Compress);

    /// <summary>
    /// Param is typed object here, unlike the Zip user-action delegate.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBTarUserActionNeededEvent(object Sender, int ForEvent, string Description, object Param, ref int UserAction);
}
