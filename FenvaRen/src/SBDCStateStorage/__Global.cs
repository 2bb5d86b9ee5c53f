/*
 * Declares the state storage error codes as public int constants and the matching message texts as
 * internal strings. The codes let callers test numerically, while the texts stay inside this
 * assembly. Messages containing {0} need a formatting call to insert their detail.
 */
using System.Runtime.InteropServices;


using SBConstants;
using System.IO;
using SBUtils;

using SBConstants = SBConstants;
using SBUtils = SBUtils;


namespace SBDCStateStorage
{
  [ComVisible(true)]
  public static class __Global
  {
    /// <summary>
    /// Each specific code is this facility base plus a small offset from 1 to 9. For example,
    /// 0x00020040 + 9 = 0x00020049 for SB_DC_ERROR_STORAGE_COULD_NOT_OPEN_STATE_FILE, so a new code
    /// must take an unused offset to stay distinct.
    /// </summary>
    public const int ERROR_FACILITY_DC_STORAGE = 0x00020040;
    public const int SB_DC_ERROR_STORAGE_FEATURE_NOT_IMPLEMENTED = 0x00020041;
    public const int SB_DC_ERROR_STORAGE_COULD_NOT_PICK_RANDOM_NAME = 0x00020042;
    public const int SB_DC_ERROR_STORAGE_COULD_NOT_CREATE_TEMP_STREAM = 0x00020043;
    public const int SB_DC_ERROR_STORAGE_BAD_TEMP_STREAM = 0x00020044;
    public const int SB_DC_ERROR_STORAGE_FAILED_TO_RENAME_FILE = 0x00020045;
    public const int SB_DC_ERROR_STORAGE_FILE_ALREADY_EXISTS = 0x00020046;
    public const int SB_DC_ERROR_STORAGE_FAILED_TO_DELETE_FILE = 0x00020047;
    public const int SB_DC_ERROR_STORAGE_FILE_NOT_FOUND = 0x00020048;
    public const int SB_DC_ERROR_STORAGE_COULD_NOT_OPEN_STATE_FILE = 0x00020049;
    /// <summary>
    /// The texts without {0} are complete messages. The four with {0} expect one detail argument,
    /// such as a file name or a reason.
    /// </summary>
    internal const string SFeatureNotImplemented = "Feature is not implemented";
    internal const string SCouldNotPickRandomName = "Could not pick a random name for temporary file";
    internal const string SBadTempStream = "Bad temporary stream object";
    internal const string SFileAlreadyExists = "File already exists";
    internal const string SFileNotFound = "File not found";
    internal const string SCouldNotCreateTempStream = "Could not create a temporary stream: {0}";
    internal const string SFailedToRenameFile = "Failed to rename file: {0}";
    internal const string SFailedToDeleteFile = "Failed to delete file: {0}";
    internal const string SCouldNotOpenStateFile = "Could not open state file: {0}";
  }
}
