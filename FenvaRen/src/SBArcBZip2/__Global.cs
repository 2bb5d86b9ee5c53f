using SBUtils;
using SBArcBase;
using SBBzip2;

namespace SBArcBZip2
{
	/// <summary>
	///  Unit global class
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global 
	{
		/// <summary>
		///  Constant for default buffer size
		/// </summary>
		public const int BZIP2_BUFFER_SIZE = (64 * 1024);


		/// <summary>
		///  The unpacking is failed
		/// </summary>
		public const int BZIP_EVENT_EXTRACTION_FAILED = 4097;

		/// <summary>
		///  Try to unpack the file and was detected that it already exists
		/// </summary>
		public const int BZIP_EVENT_FILE_ALREADY_EXISTS = 4098;

		/// <summary>
		///  When unpacking and writing file, then was detected that for this 
		///  file can't create the stream
		/// </summary>
		public const int BZIP_EVENT_CANNOT_CREATE_FILE = 4099;

		/// <summary>
		///  Try to unpack the file and was detected that it already exists 
		///  directory. This event is generated when the extracting type is set 
		///  to extract items without directory information
		/// </summary>
		public const int BZIP_EVENT_DIR_ALREADY_EXISTS = 4100;

		/// <summary>
		///  Try to add the file to the archive and was detected that it 
		///  already exists
		/// </summary>
		public const int BZIP_EVENT_FILE_ALREADY_ADDED = 4101;

		/// <summary>
		///  While unpacking was detected that calculated CRC of unpacking 
		///  data don't equal the one from archive
		/// </summary>
		public const int BZIP_EVENT_CRC_MISMATCH = 4102;


		/// <summary>
		///  'Ignore' action code. It means that event is ignored and 
		///  operation continues
		/// </summary>
		public const int BZIP_ACTION_IGNORE = 4097;

		/// <summary>
		///  'Abort' action code. It means that event isn't ignored and 
		///  operation aborts
		/// </summary>
		public const int BZIP_ACTION_ABORT = 4098;

		/// <summary>
		///  'Retry' action code. It means that event isn't ignored, but 
		///  operation must retries
		/// </summary>
		public const int BZIP_ACTION_RETRY = 4099;

		/// <summary>
		///  'Skip' action code. It means that event isn't ignored, and 
		///  operation continues but item is skipped
		/// </summary>
		public const int BZIP_ACTION_SKIP = 4100;

		/// <summary>
		///  Error message
		/// </summary>
		public const string SFileAlreadyExists = "File already exists";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SInvalidPath = "Invalid path";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SNotExtractNewArchive = "Can't extract from new archive";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SCannotCreateFile = "Cannot create file";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SInvalidActionRequested = "Invalid action requested";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SInvalidOutputFile = "Not correctly set output file";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SNoOutputStream = "No output stream";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SInvalidCompressionLevel = "Invalid compression level";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SInvalidWorkFactor = "Invalid work factor";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SArchiveAlreadyHaveFile = "Archive already contain a file";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SNoInputForCompression = "No input for compression";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SArchiveNotOpened = "Archive is not opened";

		/// <summary>
		///  Error message
		/// </summary>
		public const string SArchiveNotAssign = "For the new archive must be specified file or stream";
	}
}
