/*
 * COM-visible types for a Zip archive. These include per-entry compression and extraction events
 * with ref flags and ref Stream, and password and private key requests. There are also stub stream
 * and stub source types, a filename origin preference, progress with item and overall ulong
 * counts, a Unix file type enum and a user action callback.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace SBArcZip
{
    /// <summary>
    /// Unlike the other callbacks, this one receives no Sender.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBLzmaOnProgressFunc(ulong Processed, ulong Total, ref bool Cancel);

    /// <summary>
    /// Because both are out parameters, every handler must assign Stream and FreeStub on each
    /// return path.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBZIPGetStubStreamEvent(object Sender, out Stream Stream, out bool FreeStub);

    [ComVisible(true)]
    public enum TSBZIPStubSource
    {
        ssStream = 0,
        ssFile = 1,
        ssResource = 2
    }

    [ComVisible(true)]
    public delegate void TSBZipCompressionFinishedEvent(object Sender, TElZipArchiveDirectoryEntry Entry);

    [ComVisible(true)]
    public delegate void TSBZipCompressionStartEvent(object Sender, TElZipArchiveDirectoryEntry Entry, ref bool Compress);

    [ComVisible(true)]
    public delegate void TSBZipCompressionStreamNeededEvent(object Sender, TElZipArchiveDirectoryEntry Entry, ref Stream Stream);

    [ComVisible(true)]
    public delegate void TSBZipExtractionFinishedEvent(object Sender, TElZipArchiveDirectoryEntry Entry);

    [ComVisible(true)]
    public delegate void TSBZipExtractionMakeDirectoryEvent(object Sender, TElZipArchiveDirectoryEntry Entry);

    [ComVisible(true)]
    public delegate void TSBZipExtractionStartEvent(object Sender, TElZipArchiveDirectoryEntry Entry, ref bool Extract);

    [ComVisible(true)]
    public delegate void TSBZipExtractionStreamNeededEvent(object Sender, TElZipArchiveDirectoryEntry Entry, ref Stream Stream);

    [ComVisible(true)]
    public enum TSBZipFilenameOriginPreference
    {
        fopHeader = 0,
        fopExtension = 1,
        fopAuto = 2
    }

    /// <summary>
    /// The handler returns a password through ref Password, or sets Cancel to abandon the request.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBZipPasswordNeededEvent(object Sender, object Param, ref string Password, ref bool Cancel);

    /// <summary>
    /// Passes the certificate whose private key is requested, with no ref result.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBZipPrivateKeyNeededEvent(object Sender, object Param, SBX509.TElX509Certificate Certificate);

    [ComVisible(true)]
    public delegate void TSBZipProgressEvent(object Sender, ulong Processed, ulong Total, ulong OverallProcessed, ulong OverallTotal, ref bool Cancel);

    /// <summary>
    /// Shares values 1–5 with TSBTarFileType, but 0 is uftNamedPipe and it adds uftSocket as 6.
    /// </summary>
    [ComVisible(true)]
    public enum TSBZipUnixFileType
    {
        uftNamedPipe = 0,
        uftCharacterSpecial = 1,
        uftDirectory = 2,
        uftBlockSpecial = 3,
        uftRegularFile = 4,
        uftSymbolicLink = 5,
        uftSocket = 6
    }

    /// <summary>
    /// Param is a TElZipArchiveDirectoryEntry here, where the tar version takes an object.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBZipUserActionNeededEvent(object Sender, int ForEvent, string Description, TElZipArchiveDirectoryEntry Param, ref int UserAction);
}
