/*
 * Defines the shared constants for custom file-system adapters: open-mode flags, attribute bits,
 * entry-info selectors and VFS error codes. It also provides two helpers that turn an error code
 * and a path into a thrown EElVFSAdapterError. Within each group the flags are distinct bits that
 * combine with OR, except entryInfoAllFileDate, which is already the OR of the three date
 * selectors. Both helpers always throw, so a call to either ends the caller's failure branch.
 */
namespace SBCustomFSAdapter {
    using System.IO;
    using SBConstants;
    using SBStrUtils;
    using SBUtils;

    [System.Runtime.InteropServices.ComVisible(true)]
    public class __Global
    {
        public const int fileOpenRead = 0x1;
        public const int fileOpenWrite = 0x2;
        public const int fileOpenCreate = 0x4;
        public const int fileOpenAppend = 0x8;
        public const int fileOpenTruncate = 0x10;
        public const int fileAttributeReadonly = 0x1;
        public const int fileAttributeHidden = 0x2;
        public const int fileAttributeSystem = 0x4;
        public const int fileAttributeArchive = 0x20;
        public const int fileAttributeSymlink = 0x40;
        public const int entryInfoAttributes = 0x1;
        public const int entryInfoModifyDate = 0x2;
        public const int entryInfoCreateDate = 0x4;
        public const int entryInfoAccessDate = 0x8;
        /// <summary>
        /// 0xE is 0x2 | 0x4 | 0x8, so this one value selects the modify, create and access dates
        /// together, without the attributes bit.
        /// </summary>
        public const int entryInfoAllFileDate = 0xE;
        public const int ERROR_FACILITY_VFS = 102400;
        public const int ERROR_VFS_ERROR_FLAG = 1024;
        public const int ERROR_VFS_CUSTOM_ERROR_FLAG = 2048;
        /// <summary>
        /// Every nonzero code below is built from the facility and flag values above, e.g. 103426 =
        /// 102400 + 1024 + 2 (facility plus error flag plus a small code).
        /// </summary>
        public const int SB_VFS_ERROR_NO_ERROR = 0;
        public const int SB_VFS_ERROR_FILE_NOT_FOUND = 103426;
        public const int SB_VFS_ERROR_PATH_NOT_FOUND = 103427;
        public const int SB_VFS_ERROR_ACCESS_DENIED = 103429;
        public const int SB_VFS_ERROR_WRITE_PROTECT = 103443;
        public const int SB_VFS_ERROR_ERROR_CRC = 103447;
        public const int SB_VFS_ERROR_READ_FAILED = 103454;
        public const int SB_VFS_ERROR_WRITE_FAILED = 103455;
        public const int SB_VFS_ERROR_WRITE_QUOTA_EXCEEDED = 103456;
        public const int SB_VFS_ERROR_NOT_SUPPORTED = 103474;
        public const int SB_VFS_ERROR_INVALID_PARAMETER = 103511;
        public const int SB_VFS_ERROR_NO_MEDIA = 104536;
        /// <summary>
        /// 104448 is 102400 + 2048, the facility with the custom flag and no error flag;
        /// SB_VFS_ERROR_NO_MEDIA (104536) sits 88 above it.
        /// </summary>
        public const int SB_VFS_UNSPECIFIED_ERROR = 104448;
        /// <summary>
        /// Used as a prefix with the path concatenated straight after it; these helpers leave the
        /// %d untouched and pass the code separately as the exception's error code.
        /// </summary>
        public const string SFileSystemOperationFailed = "File system operation failed with error %d. Requested path is ";
        /// <summary>
        /// Always throws; the message is the prefix followed by FileName, with FileName not quoted
        /// or escaped.
        /// </summary>
        public static void RaiseVFSAdapterError(int ErrorCode, string FileName) {
            throw new EElVFSAdapterError(ErrorCode, SFileSystemOperationFailed + FileName, ErrorCode);
        }

        /// <summary>
        /// Same as RaiseVFSAdapterError, but if the adapter carries a non-empty
        /// OpenFileFailureMessage, that text is appended after a CRLF and a label; a null adapter
        /// falls back to the plain message.
        /// </summary>
        public static void RaiseVFSAdapterErrorEx(TElCustomFileSystemAdapter Adapter, int ErrorCode, string FileName) {
            if (Adapter == null || SBStrUtils.__Global.StringIsEmpty(Adapter.OpenFileFailureMessage)) {
                throw new EElVFSAdapterError(ErrorCode, SFileSystemOperationFailed + FileName, ErrorCode);
            } else {
                throw new EElVFSAdapterError(ErrorCode, SFileSystemOperationFailed + FileName + "\r\nOriginal error message: " + Adapter.OpenFileFailureMessage, ErrorCode);
            }
        }
    }

    /// <summary>
    /// Exposes the same static members under the name Unit by inheriting __Global.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Unit : __Global {
    }
}
