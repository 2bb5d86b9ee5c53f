/*
 * Holds shared GZip settings and helpers: a 64 KiB buffer size, user-event and action codes, error
 * message texts, and conversions between little-endian byte arrays and 64-bit integers. Three
 * exception classes form a hierarchy under EElGZipError, and their constructors only forward to
 * the base error type. TElGZipDecompressingUnit inflates compressed blocks through a zlib context,
 * choosing plain Deflate or Deflate64 at initialization. It passes each decompressed piece to
 * DoOutputData while keeping a running CRC-32, which is final only after FinalizeProcessing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using SBTypes;
using SBUtils;
using SBConstants;
using SBArcBase;

using SBStrUtils;
using SBStreams;
using SBCustomFSAdapter;

namespace SBArcGZip
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Size of one I/O chunk, 65536 bytes.
		/// </summary>
		public const int GZIP_BUFFER_SIZE = 64 * 1024;

		/// <summary>
		/// Event codes for the user-action handler, numbered from 0x1001 upward. They share numbers
		/// with the action codes below, so a value alone does not tell an event from an action.
		/// </summary>
		public const int GZIP_EVENT_EXTRACTION_FAILED = 0x1001;
		public const int GZIP_EVENT_FILE_ALREADY_EXISTS = 0x1002;
		public const int GZIP_EVENT_CANNOT_CREATE_FILE = 0x1003;
		public const int GZIP_EVENT_DIR_ALREADY_EXISTS = 0x1004;
		public const int GZIP_EVENT_FILE_ALREADY_ADDED = 0x1005;
		public const int GZIP_EVENT_CRC_MISMATCH = 0x1006;

		/// <summary>
		/// Answers a handler can give for an event.
		/// </summary>
		public const int GZIP_ACTION_IGNORE = 0x1001;
		public const int GZIP_ACTION_ABORT = 0x1002;
		public const int GZIP_ACTION_RETRY = 0x1003;
		public const int GZIP_ACTION_SKIP = 0x1004;

		
		/// <summary>
		/// Message texts for GZip errors.
		/// </summary>
		public const string SErrorCorrupted = "Corrupted data";
		public const string SInvalidPath = "Invalid path";
		public const string SInvalidHeader = "Invalid gzip header";
		public const string SFileAlreadyExists = "File already exists";
		public const string SCannotCreateFile = "Cannot create file";
		public const string SCRCMismatch = "CRC mismatch";
		public const string SNotExtractNewArchive = "Can't extract from new archive";
		public const string SInvalidActionRequested = "Invalid action requested";
		public const string SInvalidOutputFile = "Not correctly set output file";
		public const string SNoOutputStream = "No output stream";
		public const string SInvalidCompressionLevel = "Invalid compression level";
		public const string SInvalidWorkFactor = "Invalid work factor";
		public const string SArchiveAlreadyHaveFile = "Archive already contain a file";
		public const string SNoInputForCompression = "No input for compression";
		public const string SArchiveNotOpened = "Archive is not opened";
        public const string SArchiveNotAssign = "For the new archive must be specified file or stream";
		/// <summary>
		/// Drops trailing zero bytes into a new array, so {1, 2, 0, 0} gives {1, 2}; a null input
		/// is treated as length 0.
		/// </summary>
		internal static byte[] TruncArray(byte[] B)
		{
			int L = ((B != null) ? B.Length : 0);
			while ((L > 0) && (B[L - 1] == 0))
				--L;
			byte[] Result = default(byte[]);
			SBUtils.__Global.SetLength(ref Result, L);
			SBUtils.__Global.SBMove(B, 0, Result, 0, L);
			return Result;
		}
		/// <summary>
		/// Reads B as a little-endian unsigned number with the first byte lowest. For example,
		/// {0x34, 0x12} gives 0x34 + 0x12 * 256 = 4660, and null gives 0.
		/// </summary>
		internal static Int64 BytesToDec(byte[] B)
		{
			Int64 Result = 0;
			Int64 Mult = 1;
			for (int I = 0; I <= ((B != null) ? B.Length : 0) - 1; I++)
			{
				Result = Result + (int)(unchecked((byte)((B[I]))))*Mult;
				Mult *= 256;
			}
			return Result;
		}
		
		/// <summary>
		/// Inverse of BytesToDec for Size bytes. Mult starts at 256^(Size-1), and the loop fills
		/// from the last byte down: 4660 with Size 2 puts 4660 / 256 = 18 at index 1, then the
		/// remainder 52 at index 0, giving {52, 18}. Value should be non-negative and below
		/// 256^Size to read back unchanged.
		/// </summary>
		internal static byte[] DecToBytes(Int64 Value, int Size)
		{
			Int64 V1 = Value;
			byte[] Result = default(byte[]);
			SBUtils.__Global.SetLength(ref Result, Size);
	        
			Int64 Mult = 1;
			for (int I = 2; I <= Size; I++)
				Mult *= 256;
	        
			for (int I = Size - 1; I >= 0; I--)
			{
				Result[I] = (byte)((unchecked(V1 / Mult)));
				V1 %= Mult;
				Mult /= 256;
			}
			return Result;
	        
		}
	}

	/// <summary>
	/// Makes the __Global members reachable under the name Unit as well.
	/// </summary>
	[ComVisible(true)]
	public class Unit : SBArcGZip.__Global
	{		
	}

    /// <summary>
    /// Base GZip error. Every constructor passes its arguments unchanged to ESecureBlackboxError,
    /// and the class is internal because it has no access modifier.
    /// </summary>
    class EElGZipError : ESecureBlackboxError
    {
        /// <summary>
        /// Overloads with a supplementary code pass it next to the main error code, followed by a
        /// format and one or two string or int parameters.
        /// </summary>
        public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        { }
        
        public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        { }
        
        /// <summary>
        /// Overloads without a supplementary code take the error code, a format and up to four
        /// parameters.
        /// </summary>
        public EElGZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        { }
        
        public EElGZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        { }
        
        public EElGZipError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        { }
        
        public EElGZipError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        { }
        
        public EElGZipError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        { }
        
        /// <summary>
        /// Takes a plain message, with a flag for putting the error code into the text.
        /// </summary>
        public EElGZipError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        { }
        
        /// <summary>
        /// Keeps the exception that caused this one as InnerException.
        /// </summary>
        public EElGZipError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        { }
        
        /// <summary>
        /// Takes an error code, a supplementary code and a finished message.
        /// </summary>
        public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        { }
        
        public EElGZipError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        { }
        
        /// <summary>
        /// Takes only a message, with no error code.
        /// </summary>
        public EElGZipError(string AMessage)
            : base(AMessage)
        { }
    }
    
    /// <summary>
    /// Subtype for errors that stop the whole operation. A handler catching EElGZipError also
    /// catches it, and its overloads mirror EElGZipError's.
    /// </summary>
    class EElGZipFatalError : EElGZipError
    {
        public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        { }
        
        public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        { }
        
        public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        { }
        
        public EElGZipFatalError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        { }
        
        public EElGZipFatalError(string AMessage)
            : base(AMessage)
        { }
    }
    
    /// <summary>
    /// Subtype for an operation ended by cancellation. It is also caught as EElGZipError and has
    /// the same overload set.
    /// </summary>
    class EElGZipOperationCancelledError : EElGZipError
    {
        public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        { }
        
        public EElGZipOperationCancelledError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        { }
        
        public EElGZipOperationCancelledError(string AMessage)
            : base(AMessage)
        { }
    }

    /// <summary>
    /// Decompression step in the archive processing chain: input blocks go to zlib, and each
    /// decompressed piece is added to the CRC before being handed to DoOutputData.
    /// </summary>
    [ComVisible(true)]
    public class TElGZipDecompressingUnit : TElArcProcessingUnit
    {
        /// <summary>
        /// zlib state kept across ProcessBlock calls, so one compressed stream can be split over
        /// many blocks.
        /// </summary>
        protected SBZlib.TZlibContext FZLibCtx;
        /// <summary>
        /// Selects Deflate64 instead of plain Deflate. It is read only in InitializeProcessing, so
        /// it must be set before that call.
        /// </summary>
        protected bool FDeflate64;
        /// <summary>
        /// Running CRC-32, held in its inverted working form until FinalizeCRC32.
        /// </summary>
        protected uint FCRC32;
		protected virtual void InitializeCRC32()
		{
			// Standard CRC-32 start value of all ones; FinalizeCRC32 inverts the result again at
			// the end.
			FCRC32 = unchecked(0xFFFFFFFF);
		}
		/// <summary>
		/// Folds the bytes from Index to Index + Size - 1 into the running value.
		/// </summary>
		protected virtual void UpdateCRC32(byte[] Buffer, int Index, int Size)
		{
			FCRC32 = SBCRC.__Global.CRC32(Buffer, Index, Size, FCRC32);
		}
		
		protected virtual void FinalizeCRC32()
		{
			FCRC32 = unchecked(FCRC32 ^ 0xFFFFFFFF);
		}
		
		/// <summary>
		/// Output callback for DecompressEx. The CRC covers exactly the bytes passed on to
		/// DoOutputData, taken from index 0 of the buffer zlib supplies.
		/// </summary>
		protected bool DecomprOutput(byte[] Buffer, int Size, object Param)
		{
			UpdateCRC32(Buffer, 0, Size);
			DoOutputData(Buffer, 0, Size);
			return true;
		}

	    /// <summary>
	    /// Plain Deflate is the default.
	    /// </summary>
	    public TElGZipDecompressingUnit() : base()
	    {
		    FDeflate64 = false;
	    }
	    /// <summary>
	    /// The CRC is reset before the zlib context is set up, so a reused unit starts a fresh
	    /// checksum.
	    /// </summary>
	    public override void InitializeProcessing()
	    {
		    InitializeCRC32();
		    base.InitializeProcessing();
		    
			if (FDeflate64)
			    SBZlib.__Global.InitializeDecompressionEx64(ref FZLibCtx, false);
		    else
			    SBZlib.__Global.InitializeDecompressionEx(ref FZLibCtx, false);
	    }
        /// <summary>
        /// Size is never changed, and a Size of 0 or less does nothing. DecompressEx takes the
        /// array from its start, so data at a non-zero Index is first copied into a new array; at
        /// Index 0, Buffer is passed directly.
        /// </summary>
        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
	    {
			if (Size > 0)
			{
                if (Index > 0)
				{
					byte[] LocalBuffer = SBStrUtils.__Global.Copy(Buffer, Index, Size);
					SBZlib.__Global.DecompressEx(ref FZLibCtx, LocalBuffer, (uint)(Size), new SBZlib.TSBZLibOutputFunc(DecomprOutput), null);
					SBUtils.__Global.ReleaseArray(ref LocalBuffer);
				}
				else
				    SBZlib.__Global.DecompressEx(ref FZLibCtx, Buffer, (uint)(Size), new SBZlib.TSBZLibOutputFunc(DecomprOutput), null);
			}
	    }
	    /// <summary>
	    /// The CRC is finalized after the zlib context, so CRC32 holds the finished value once this
	    /// returns.
	    /// </summary>
	    public override void FinalizeProcessing()
	    {
			SBZlib.__Global.FinalizeDecompressionEx(ref FZLibCtx);

		    FinalizeCRC32();

		    base.FinalizeProcessing();
	    }
		/// <summary>
		/// Reads as the finished checksum only after FinalizeProcessing; before that it holds the
		/// inverted running value.
		/// </summary>
		public uint CRC32 { get { return FCRC32; } }

	}
}
