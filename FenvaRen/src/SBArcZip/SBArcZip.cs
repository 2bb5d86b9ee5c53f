/*
 * Declares fixed numbers and texts for the ZIP layer: error codes, entry result codes, event
 * codes, action codes and internal message strings, all as constants on one holder class.
 * SB_ZIP_ERROR_BASE equals ERROR_FACILITY_ZIP plus ERROR_ZIP_ERROR_FLAG, 122880 + 2048 = 124928,
 * and each specific error is that base plus a small offset, from +1 for the internal error up to
 * +40 for a cancelled operation. Event codes run from 4097 to 4103 and action codes from 4097 to
 * 4100, so the same number means different things depending on which set a caller expects. Public
 * const values are copied into callers when they compile, so changing one here needs those callers
 * rebuilt.
 */
namespace SBArcZip
{
    using System.Runtime.InteropServices;

    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="__Global"]/*'/>
    [ComVisible(true)]
    public class __Global
    {
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ERROR_FACILITY_ZIP"]/*'/>
        public const int ERROR_FACILITY_ZIP = 122880;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ERROR_ZIP_ERROR_FLAG"]/*'/>
        public const int ERROR_ZIP_ERROR_FLAG = 2048;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_BASE"]/*'/>
        public const int SB_ZIP_ERROR_BASE = 124928;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INTERNAL_ERROR"]/*'/>
        public const int SB_ZIP_ERROR_INTERNAL_ERROR = 124929;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_NO_OUTPUT_STREAM"]/*'/>
        public const int SB_ZIP_ERROR_NO_OUTPUT_STREAM = 124930;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_PROPERTY_VALUE"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_PROPERTY_VALUE = 124931;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_ENC_METHOD_NOT_SUPPORTED"]/*'/>
        public const int SB_ZIP_ERROR_ENC_METHOD_NOT_SUPPORTED = 124932;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_COMP_ALG_NOT_SUPPORTED"]/*'/>
        public const int SB_ZIP_ERROR_COMP_ALG_NOT_SUPPORTED = 124933;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_STRUCTURE"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_STRUCTURE = 124934;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_NO_INPUT"]/*'/>
        public const int SB_ZIP_ERROR_NO_INPUT = 124935;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_PATH"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_PATH = 124936;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_PASSWORD"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_PASSWORD = 124937;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_RECIPIENT_KEY"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_RECIPIENT_KEY = 124938;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_NO_ENC_INFO"]/*'/>
        public const int SB_ZIP_ERROR_NO_ENC_INFO = 124939;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_NO_DEC_PASSWORD"]/*'/>
        public const int SB_ZIP_ERROR_NO_DEC_PASSWORD = 124940;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_NO_DEC_CERT"]/*'/>
        public const int SB_ZIP_ERROR_NO_DEC_CERT = 124941;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INV_KEY_SIZE"]/*'/>
        public const int SB_ZIP_ERROR_INV_KEY_SIZE = 124942;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_DEC_FAILED"]/*'/>
        public const int SB_ZIP_ERROR_DEC_FAILED = 124943;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_PARAMS"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_PARAMS = 124944;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_ACTION"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_ACTION = 124945;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_FILE_EXISTS"]/*'/>
        public const int SB_ZIP_ERROR_FILE_EXISTS = 124946;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_CANT_CREATE_FILE"]/*'/>
        public const int SB_ZIP_ERROR_CANT_CREATE_FILE = 124947;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_MAC"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_MAC = 124948;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_NO_SIGNER_CERT"]/*'/>
        public const int SB_ZIP_ERROR_NO_SIGNER_CERT = 124949;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_INDEX"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_INDEX = 124950;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_DIRECTORY_EXISTS"]/*'/>
        public const int SB_ZIP_ERROR_DIRECTORY_EXISTS = 124951;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_ARCHIVE_NOT_OPENED"]/*'/>
        public const int SB_ZIP_ERROR_ARCHIVE_NOT_OPENED = 124952;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_FILE_ALREADY_IN_ARCHIVE"]/*'/>
        public const int SB_ZIP_ERROR_FILE_ALREADY_IN_ARCHIVE = 124953;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_PARENT_NOT_DIRECTORY"]/*'/>
        public const int SB_ZIP_ERROR_PARENT_NOT_DIRECTORY = 124954;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_METHOD_SEQUENCE"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_METHOD_SEQUENCE = 124955;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_NO_OLD_ENC_IN_FIPS"]/*'/>
        public const int SB_ZIP_ERROR_NO_OLD_ENC_IN_FIPS = 124956;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_PARAMETER"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_PARAMETER = 124957;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_CANT_ADD_MIME_ENTRY"]/*'/>
        public const int SB_ZIP_ERROR_CANT_ADD_MIME_ENTRY = 124958;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_SIGNATURE_DATA"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_SIGNATURE_DATA = 124959;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_INVALID_ENCRYPTED_DATA"]/*'/>
        public const int SB_ZIP_ERROR_INVALID_ENCRYPTED_DATA = 124960;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="SB_ZIP_ERROR_OPERATION_CANCELLED"]/*'/>
        public const int SB_ZIP_ERROR_OPERATION_CANCELLED = 124968;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="aerAdded"]/*'/>
        public const short aerAdded = 0;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="aerReplaced"]/*'/>
        public const short aerReplaced = 1;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="aerUpdated"]/*'/>
        public const short aerUpdated = 2;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="aerSkipped"]/*'/>
        public const short aerSkipped = 3;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_EVENT_EXTRACTION_FAILED"]/*'/>
        public const int ZIP_EVENT_EXTRACTION_FAILED = 4097;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_EVENT_CRC_MISMATCH"]/*'/>
        public const int ZIP_EVENT_CRC_MISMATCH = 4098;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_EVENT_INVALID_PASSWORD"]/*'/>
        public const int ZIP_EVENT_INVALID_PASSWORD = 4099;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_EVENT_FILE_ALREADY_EXISTS"]/*'/>
        public const int ZIP_EVENT_FILE_ALREADY_EXISTS = 4100;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_EVENT_CANNOT_CREATE_FILE"]/*'/>
        public const int ZIP_EVENT_CANNOT_CREATE_FILE = 4101;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_EVENT_DIR_ALREADY_EXISTS"]/*'/>
        public const int ZIP_EVENT_DIR_ALREADY_EXISTS = 4102;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_EVENT_FILE_ALREADY_ADDED"]/*'/>
        public const int ZIP_EVENT_FILE_ALREADY_ADDED = 4103;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_ACTION_IGNORE"]/*'/>
        public const int ZIP_ACTION_IGNORE = 4097;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_ACTION_ABORT"]/*'/>
        public const int ZIP_ACTION_ABORT = 4098;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_ACTION_RETRY"]/*'/>
        public const int ZIP_ACTION_RETRY = 4099;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/na[@name="ZIP_ACTION_SKIP"]/*'/>
        public const int ZIP_ACTION_SKIP = 4100;

        /// <summary>
        /// The message texts from here on are internal const, so only this assembly can use them,
        /// and each use gets the text copied in at compile time.
        /// </summary>
        internal const string SInvalidClassOwner = "Invalid class owner";
        internal const string SInternalError = "Internal error";
        internal const string SNoOutputStream = "No output stream";
        internal const string SEncryptionMethodNotSupported = "Encryption method is not supported";
        internal const string SCompressionAlgorithmNotSupported = "Compression algorithm is not supported";
        /// <summary>
        /// The texts hold no format placeholders, so a message built from one of them reads the
        /// same for every entry or file it concerns.
        /// </summary>
        internal const string SInvalidLocalFileHeader = "Invalid local file header";
        internal const string SInvalidFileDataOffset = "Invalid file data offset";
        /// <summary>
        /// Entry-level problems such as a CRC mismatch also have event codes above; the string and
        /// the event number are separate constants, and changing one does not change the other.
        /// </summary>
        internal const string SCRCMismatch = "CRC mismatch";
        internal const string SUnsupportedCompressionAlgorithm = "Unsupported compression algorithm";
        internal const string SNoInputForCompression = "No input for compression";
        internal const string SInvalidPath = "Invalid path";
        internal const string SInvalidPassword = "Invalid password";
        internal const string SInvalidRecipientKey = "Invalid recipient key";
        internal const string SNoStrongEncryptionInfoAvailable = "No strong encryption info available";
        /// <summary>
        /// This text and the next begin with the same words as SDecryptionFailed, so code or tests
        /// that match messages by prefix cannot tell the three apart.
        /// </summary>
        internal const string SNoPasswordForDecryption = "Decryption failed : no password specified";
        internal const string SNoCertificateForDecryption = "Decryption failed : no certificate";
        internal const string SInvalidKeySize = "Invalid key size";
        internal const string SInvalidEncryptedData = "Invalid encrypted data";
        internal const string SDecryptionFailed = "Decryption failed";
        internal const string SAuthenticationCodeCheckFailed = "Authentication code check failed";
        internal const string SFileAlreadyExists = "File already exists";
        internal const string SCannotCreateFile = "Cannot create file";
        internal const string SInvalidActionRequested = "Invalid action requested";
        /// <summary>
        /// SInvalidPropertyValue and the texts just after it name a setting or algorithm kind; of
        /// these, only the property-value text has a public code with the same words,
        /// SB_ZIP_ERROR_INVALID_PROPERTY_VALUE.
        /// </summary>
        internal const string SInvalidPropertyValue = "Invalid property value";
        internal const string SInvalidCompressionLevel = "Invalid compression level";
        internal const string SInvalidCertificateStorage = "Invalid certificate storage";
        internal const string SInvalidCertificateAlgorithm = "Invalid certificate algorithm";
        internal const string SInvalidSignatureData = "Invalid signature data";
        internal const string SInvalidHashAlgorithm = "Invalid hash algorithm";
        internal const string SInvalidEncryptionAlgorithm = "Invalid encryption algorithm";
        internal const string SSignerCertificateNotFound = "Signer certificate not found";
        internal const string SHashNotCalculated = "Hash not calculated";
        /// <summary>
        /// These texts share their wording with public codes SB_ZIP_ERROR_INVALID_INDEX through
        /// SB_ZIP_ERROR_INVALID_METHOD_SEQUENCE, so a change to one wording may need the matching
        /// code name reviewed.
        /// </summary>
        internal const string SInvalidIndex = "Invalid index";
        internal const string SDirectoryAlreadyExists = "Directory already exists";
        internal const string SArchiveNotOpened = "Archive is not opened";
        internal const string SFileAlreadyInArchive = "File is already in archive";
        internal const string SParentIsNotDirectory = "Parent is not a directory";
        internal const string SInvalidMethodSequence = "Invalid method sequence";
        /// <summary>
        /// The only text that mentions FIPS mode; the public code with the closest name is
        /// SB_ZIP_ERROR_NO_OLD_ENC_IN_FIPS.
        /// </summary>
        internal const string SOldStyleEncryptionIsNotAvailable = "Old-style encryption is not available in FIPS mode";
        internal const string SInvalidParameter = "Invalid parameter";
        /// <summary>
        /// The only text here that states an ordering rule; the public code with the closest name
        /// is SB_ZIP_ERROR_CANT_ADD_MIME_ENTRY.
        /// </summary>
        internal const string SCannotAddMimeTypeEntry = "Cannot add mimetype entry : it should be the first item in archive";
    }

    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="Unit"]/*'/>
    [ComVisible(true)]
    public class Unit : __Global
    {
        /// <summary>
        /// Adds no members; C# lets inherited const members be named through a derived class, so
        /// Unit.SB_ZIP_ERROR_BASE is the same 124928 as __Global.SB_ZIP_ERROR_BASE.
        /// </summary>
        public Unit()
            : base()
        {

        }
    }
}
