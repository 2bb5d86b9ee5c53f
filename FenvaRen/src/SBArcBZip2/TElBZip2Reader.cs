/*
 * Reads one bzip2-compressed stream and decompresses it into a single output. The source is either
 * a file opened through a file-system adapter or a caller-supplied stream. Open records the source
 * and takes its full length as the compressed size. Extract chooses the output: a path, a given
 * stream, a stream from the OnExtractionStreamNeeded handler, or none when output is discarded. It
 * then runs InternalExtract, which rewinds the source, builds one decompressing unit, feeds it 64
 * KiB chunks until the whole length is consumed, and finalizes it. After a failure, the
 * OnUserActionNeeded handler can ask for the whole pass to be retried.
 */
using System;
using System.Runtime.InteropServices;
using SBCustomFSAdapter;
using SBUtils;
using SBArcBase;
using SBDiskFSAdapter;
using SBTypes;
using System.ComponentModel;

namespace SBArcBZip2
{
	[ComVisibleAttribute(true)]
	[ToolboxItemAttribute(true)]
	[PopulateAsyncMethodsAttribute(true)]
	public class TElBZip2Reader : TElBaseArchive
	{
		
		#region Protected fields
		/// <summary>
		/// Blocks both Extract overloads when set; nothing in this class sets it.
		/// </summary>
		protected internal bool FNewArchive;
		
		/// <summary>
		/// Source length captured by Open; extraction reads exactly this many bytes starting at
		/// offset 0.
		/// </summary>
		protected internal long FCompressedSize;
		protected internal byte[] FBuffer;
		/// <summary>
		/// Count of compressed bytes consumed in the current pass; reset by InternalBeginExtraction
		/// so a retry restarts from zero.
		/// </summary>
		protected internal ulong FProcessed;
		protected internal bool FDiscardOutput;
		protected internal bool FIgnoreArchiveErrors;
		/// <summary>
		/// True only when the output stream was created here from FExtractionPath, so the
		/// extraction loop closes it in its finally block.
		/// </summary>
		protected internal bool FOwnExtractionStream;
		protected internal string FExtractionPath;
		protected internal System.IO.Stream FExtractionStream;
		/// <summary>
		/// Set when the user chooses to skip creating the output file; every stage then stops
		/// without raising an error.
		/// </summary>
		protected internal bool FEndExtract;
		/// <summary>
		/// Read only by InternalExtract, which returns at once when both this and FCheckingArchive
		/// are set.
		/// </summary>
		protected internal bool FArchiveCheckFailed;
		protected internal bool FCheckingArchive;
		protected internal uint FVerbosity;
		protected internal bool FSmall;
		protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
		/// <summary>
		/// Caller-assigned adapter; CurrentFSAdapter prefers it over the disk adapter built in the
		/// constructor.
		/// </summary>
		protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
		
		protected internal TSBBzip2ProgressEvent FOnProgress;
		protected internal TSBBZip2ExtractionStreamNeededEvent FOnExtractionStreamNeeded;
		protected internal TSBBzip2UserActionNeededEvent FOnUserActionNeeded;
		protected internal TSBBZip2ArchiveErrorEvent FOnArchiveError;
		#endregion
		
		#region Protected methods
		// shortcut to use the default if no event handler set and fill-in the parameter
		protected internal void Bzip2ArchiveError(
			System.Object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue)
		{
			// Without a handler, the IgnoreArchiveErrors setting (true by default) decides whether
			// processing continues.
			if (FOnArchiveError != null)
				FOnArchiveError(Sender, ErrorCode, ErrorMessage, ref TryContinue);
			else
				TryContinue = FIgnoreArchiveErrors;
		}

		protected internal void ClearProcessingUnits()
		{
			FProcessingUnits.Clear();
		}

		/// <summary>
		/// Rebuilds the unit list from scratch, so units from an earlier pass or a failed retry are
		/// never reused.
		/// </summary>
		protected internal void CreateExtractionProcessingUnits()
		{
			ClearProcessingUnits();
			// continue with decompression activities
			FProcessingUnits.Add(null);
			
			// Verbosity and Small are copied here, so property changes take effect on the next
			// extraction, not one already running.
			FProcessingUnits[0] = new TElBZip2DecompressingUnit();
			(FProcessingUnits[0] as TElBZip2DecompressingUnit).OutputStream = FExtractionStream;
			(FProcessingUnits[0] as TElBZip2DecompressingUnit).Verbosity = FVerbosity;
			(FProcessingUnits[0] as TElBZip2DecompressingUnit).Small = FSmall;
			// The list was cleared and given one entry above, so this loop initializes just that
			// unit.
			int dcnt = FProcessingUnits.Count - 1;
			for (int i = 0; i <= dcnt; i++)
				(FProcessingUnits[i] as TElBZip2DecompressingUnit).InitializeProcessing();
		}

		protected internal void InternalBeginExtraction(bool Discard)
		{
			if (!Discard)
			{
				// Passes the field itself by reference, so the handler or file creation fills
				// FExtractionStream directly.
				DoExtractionStreamNeeded(ref FExtractionStream);
				if (FEndExtract)
					return;
				
				// Reached when no path, no caller stream and no handler produced a stream.
				if (FExtractionStream == null)
					throw new EElBZip2Error("No output stream");
			}
			
			// Extraction always reads from the start of the source, so Open(Stream) needs a
			// seekable stream whose data begins at offset 0.
			FWorkStream.Position = 0;
			
			CreateExtractionProcessingUnits();
			
			// In discard mode the unit gets no output stream, so data is decoded and checked but
			// not written.
			if (Discard)
			{
				(FProcessingUnits[FProcessingUnits.Count - 1] as TElBZip2DecompressingUnit).OutputStream = null;
			}
			
			FProcessed = 0;
			SBUtils.__Global.SetLength(ref FBuffer, 64 * 1024);
		}

		protected internal void InternalUpdateExtraction()
		{
			bool Cancel = false;
			int ChunkSize = 65536;
			// Caps the read at the bytes still left; e.g. size 100000 with 65536 processed gives
			// 34464.
			if (ChunkSize > FCompressedSize - (long) FProcessed)
			{
				ChunkSize = (int) (FCompressedSize - (long) FProcessed);
			}
			// Read can return fewer bytes than asked; zero before the size is reached means the
			// source is shorter than its recorded length.
			ChunkSize = FWorkStream.Read(FBuffer, 0, ChunkSize);
			if (ChunkSize == 0)
				throw new EElBZip2FatalError("Unexpected end of file data");
			
			try
			{
				(FProcessingUnits[0] as TElBZip2DecompressingUnit).ProcessBlock(FBuffer, 0, ref ChunkSize);
			}
			catch (System.Exception)
			{
				throw;
			}
			
			// Advances by ChunkSize as ProcessBlock leaves it, since the unit receives the count
			// by reference.
			FProcessed = (ulong) ( (long) FProcessed + ChunkSize);
			
			DoProgress(FProcessed, (ulong) FCompressedSize, ref Cancel);
			
			// Cancellation comes only from the progress handler and is raised as an exception so
			// InternalExtract passes it straight up.
			if (Cancel)
				throw new EElBZip2OperationCancelledError("Synchronous operation has been cancelled");
			
		}

		protected internal void InternalFinishExtraction()
		{
			int dcnt = FProcessingUnits.Count - 1;
			for (int i = 0; i <= dcnt; i++)
				(FProcessingUnits[i] as TElBZip2DecompressingUnit).FinalizeProcessing();
		}

		/// <summary>
		/// Each pass of the outer loop is one complete extraction attempt; CPTO stays true only
		/// when the user asks for a retry.
		/// </summary>
		protected internal void InternalExtract()
		{
			bool CPTO = false;
			int ua = 0;
			
			FEndExtract = false;
			
			if (FCheckingArchive && FArchiveCheckFailed)
				return;

			// CPTO is set at the start of each pass so an exception escaping mid-pass leaves the
			// loop primed to repeat unless the handler decides otherwise.
			do
			{
				try
				{
					CPTO = true;
					try
					{
						InternalBeginExtraction(FDiscardOutput);
						// The user skipped the output file; break leaves the loop, but the finally
						// block still clears the units.
						if (FEndExtract)
							break;

						while ((long)FProcessed < FCompressedSize)
							InternalUpdateExtraction();

						InternalFinishExtraction();
					}
					finally
					{
						// release all the resources needed for extraction
						ClearProcessingUnits();
						
						// Runs even when extraction throws, so a file created here is closed
						// before any retry creates it again; a caller's stream stays open.
						if (FOwnExtractionStream && FExtractionStream != null)
						{
							FExtractionStream.Close();
							object ExtractionStreamObj = FExtractionStream;
							SBUtils.__Global.FreeAndNil(ref ExtractionStreamObj);
							FExtractionStream = (System.IO.Stream) ExtractionStreamObj;
						}
					}
					CPTO = false;
				}
				catch (EElBZip2OperationCancelledError)
				{
					// Cancellation and fatal errors skip the user prompt and always propagate.
					throw;
				}
				catch (EElBZip2FatalError)
				{
					throw;
				}
				catch (System.Exception E)
				{
					// When the global handler returns true, the exception is rethrown without
					// asking the user.
					if ( SBUtils.__Global.DefaultExceptionHandler ( E ) )
						throw;
					
					// With no handler the action stays abort, so the exception is rethrown; retry
					// repeats the whole pass, ignore ends it silently.
					DoUserActionNeeded((int) SBArcBase.TSBArchiveOperationKind.aokExtractFail, E.Message, ref ua);
					if (ua == (int) SBUtils.TSBSuppressedCustomErrorType.cetRetry)
						CPTO = true;
					else if (ua == (int) SBUtils.TSBSuppressedCustomErrorType.cetIgnore)
						CPTO = false;
					else
						throw;
				}
			}
			while (CPTO);
		}

		/// <summary>
		/// Returns null with FEndExtract set when the user skips the file; otherwise returns a new
		/// exclusive stream or throws.
		/// </summary>
		protected internal System.IO.Stream CreateExtractionFile(string Path)
		{
			System.IO.Stream Result = null;
			
			int ua = 0;
			TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			
			// check if file already exists
			if (FSAdapter.FileExists(Path))
			{
				// Abort, the default, cancels; ignore or silent retry skips the file; retry goes
				// on and recreates it, since it is opened with create mode.
				DoUserActionNeeded((int)SBArcBase.TSBArchiveOperationKind.aokFileExists, "File already exists", ref ua);
				if (ua == (int)SBUtils.TSBSuppressedCustomErrorType.cetAbort)
					throw new EElBZip2OperationCancelledError("File already exists");
				
				else if (ua == (int) SBUtils.TSBSuppressedCustomErrorType.cetIgnore || ua == (int) SBUtils.TSBSuppressedCustomErrorType.cetRetryNoUI)
				{
					Result = null;
					FEndExtract = true;
					return Result;
				}
				else if (ua != (int) SBUtils.TSBSuppressedCustomErrorType.cetRetry)
					throw new EElBZip2FatalError("Invalid action requested");
			}
			
			// now try to create file
			Result = null;
			bool OverwriteExisting = false;
			bool CPTO;
			int err;
			do
			{
				try
				{
					// An error code from the adapter is turned into an exception so it reaches the
					// catch below and the user prompt.
					err = FSAdapter.GetFileStream(Path, (uint) TSBFileAccessMode.fmCreate, TSBFileShareMode.ssmExclusive, ref Result);
					if (err != 0)
						SBCustomFSAdapter.__Global.RaiseVFSAdapterError ( err, Path);
				}
				catch (System.Exception E)
				{
					if ( SBUtils.__Global.DefaultExceptionHandler ( E ) )
						throw;
					
					DoUserActionNeeded((int)SBArcBase.TSBArchiveOperationKind.aokFileCreateFail, "Cannot create file", ref ua);
					// Abort ends the loop with Result still null, so the check after the loop
					// raises a fatal error.
					if (ua == (int) SBUtils.TSBSuppressedCustomErrorType.cetAbort)
						OverwriteExisting = true;
					else if (ua == (int) SBUtils.TSBSuppressedCustomErrorType.cetIgnore || ua == (int) SBUtils.TSBSuppressedCustomErrorType.cetRetryNoUI)
					{
						Result = null;
						FEndExtract = true;
						return Result;
					}
					else if (ua != (int) SBUtils.TSBSuppressedCustomErrorType.cetRetry)
						throw new EElBZip2FatalError("Invalid action requested");
				}
			}
			while (!(Result != null || OverwriteExisting));
			
			if (Result == null)
			{
				throw new EElBZip2FatalError("Cannot create file");
			}
			
			return Result;
		}

		protected internal void DoExtractionStreamNeeded(ref System.IO.Stream Stream)
		{
			// Discard mode never needs an output stream.
			if (FDiscardOutput)
				return;

			// A stream given to Extract(Stream), or kept from an earlier pass, is used as is and
			// never closed here.
			if (FExtractionStream != null)
				FOwnExtractionStream = false;
			else
			{
				Stream = null;
				// A path takes priority over the handler; the handler is asked only when Extract
				// was given no path.
				if ((FExtractionPath != null?FExtractionPath.Length:0) > 0)
				{
					FExtractionStream = CreateExtractionFile(FExtractionPath);
					if (FEndExtract)
						return;

					FOwnExtractionStream = true;
				}
				else if (FOnExtractionStreamNeeded != null)
				{
					FOwnExtractionStream = false;
					FOnExtractionStreamNeeded(this, ref Stream);
					FExtractionStream = Stream;
				}
			}
		}

		protected internal void DoProgress(ulong Processed, ulong Total, ref bool Cancel)
		{
			// Reset first so a missing handler means continue.
			Cancel = false;
			
			if (FOnProgress != null)
				FOnProgress(this, Processed, Total, ref Cancel);
		}

		protected internal void DoUserActionNeeded(int ForEvent, string Description, ref int UserAction)
		{
			// Abort is the default, so without a handler every prompt leads to cancellation or a
			// rethrow.
			UserAction = (int) SBUtils.TSBSuppressedCustomErrorType.cetAbort;
			
			if (FOnUserActionNeeded != null)
				FOnUserActionNeeded(this, ForEvent, Description, ref UserAction);
		}

		protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			return (FFileSystemAdapter == null)?FDefaultFSAdapter:FFileSystemAdapter;
		}

		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}
		#endregion
		#region Public methods
		public TElBZip2Reader(TSBComponentBase AOwner)
			: base(AOwner)
		{
			FFileSystemAdapter = null;
			
			FWorkStream = null;
			FDiscardOutput = false;
			FOwnStream = false;
			FOpened = false;
			FIsReadOnly = false;
			
			FOnProgress = null;
			FProcessingUnits = new TSBDisposableObjectList();
			
			// The disk adapter is owned here and freed in Destroy.
			FDefaultFSAdapter = new TElDiskFileSystemAdapter();
			
			int VerbosityDef = 0;
			FCompressedSize = 0;
			FVerbosity = (uint) VerbosityDef;
			FSmall = false;
			// With no OnArchiveError handler, archive errors are passed over by default.
			FIgnoreArchiveErrors = true;
			FExtractionPath = "";
			FExtractionStream = null;
			
			FOnExtractionStreamNeeded = null;
			FOnUserActionNeeded = null;
			
			FCheckingArchive = false;
			FArchiveCheckFailed = false;
		}
		public TElBZip2Reader() : this((SBUtils.TSBComponentBase)null)
		{
		}
		
		public override void Destroy()
		{
			// Closing first releases a source stream this reader opened before its resources are
			// freed.
			if (Opened)
				Close();
			
			object Obj = FProcessingUnits;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FProcessingUnits = (SBUtils.TSBDisposableObjectList) Obj;
			Obj = FDefaultFSAdapter;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDefaultFSAdapter = (TElCustomFileSystemAdapter) Obj;
			
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			
			SBUtils.__Global.ReleaseString(ref FExtractionPath);
			// A caller-assigned adapter stays owned by the caller; only the reference is dropped.
			FFileSystemAdapter = null;
			
			FExtractionStream = null;
			
			base.Destroy();
		}
		
		public override void Open(string FileName, bool ReadOnly)
		{
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded(6))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use." );
			// Same call in both Open overloads.
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
				SBArcBase.__Global.TickCounter();
			
			TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			int err;
			// Read-only mode lets other readers share the file; otherwise the file is opened for
			// read and write with exclusive access.
			if (ReadOnly)
			{
				err = FSAdapter.GetFileStream(FileName, (uint) TSBFileAccessMode.fmOpenRead, TSBFileShareMode.ssmDenyWrite, ref FWorkStream);
				if (err != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError ( err, FileName);
			}
			else
			{
				err = FSAdapter.GetFileStream(FileName, (uint) (TSBFileAccessMode.fmOpenReadWrite | TSBFileAccessMode.fmOpenRead | TSBFileAccessMode.fmOpenWrite), TSBFileShareMode.ssmExclusive, ref FWorkStream);
				if (err != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError ( err, FileName);
			}
			
			// The whole file length is treated as compressed data.
			FCompressedSize = FWorkStream.Length;
			
			FIsReadOnly = ReadOnly;
			// The reader opened this stream, so Close will close it.
			FOwnStream = true;
			FOpened = true;
		}
		public override void Open(System.IO.Stream Stream)
		{
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded(6))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use." );
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
				SBArcBase.__Global.TickCounter();
			
			// The caller keeps ownership; Close only forgets it and never closes it.
			FWorkStream = Stream;
			FCompressedSize = FWorkStream.Length;
			
			FIsReadOnly = false;
			FOwnStream = false;
			FOpened = true;
		}
		
		public override void Close()
		{
			if (!FOpened)
				return;
			
			if (FOwnStream)
			{
				FWorkStream.Close();
				FWorkStream = null;
				FOwnStream = false;
			}
			
			FOpened = false;
			
			// Runs even when the source was a caller stream, since the adapter may still hold
			// files opened for output.
			CurrentFSAdapter().CloseAllFiles();
		}
		
		public void Extract(string OutputFile = "")
		{
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded(6))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use." );
			
			if (FNewArchive)
				throw new EElBZip2Error("Can't extract from new archive");
			
			// Any stream left from an earlier call is dropped, so the path or the handler supplies
			// the output.
			FExtractionStream = null;
			if ((OutputFile != null?OutputFile.Length:0) > 0)
			{
				FExtractionPath = OutputFile;
				// A directory path is rejected because the output is a single file.
				if (SBStrUtils.__Global.PathIsDirectory(FExtractionPath))
					throw new EElBZip2FatalError("Not correctly set output file");
			}
			else
				FExtractionPath = "";
			
			InternalExtract();
		}
		
		public void Extract(System.IO.Stream Stream)
		{
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded(6))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use." );
			
			if (FNewArchive)
				throw new EElBZip2Error("Can't extract from new archive");
			
			// Null here with an empty path makes DoExtractionStreamNeeded fall back to the
			// handler.
			FExtractionStream = Stream;
			FExtractionPath = "";
			
			InternalExtract();
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Zero until Open is called.
		/// </summary>
		public long CompressedSize
		{
			get
			{
				return FCompressedSize;
			}
		}

		/// <summary>
		/// Passed to the decompressing unit when a new extraction starts.
		/// </summary>
		public bool Small
		{
			get
			{
				return FSmall;
			}
			set
			{
				FSmall = value;
			}
		}

		public bool IgnoreArchiveErrors
		{
			get
			{
				return FIgnoreArchiveErrors;
			}
			set
			{
				FIgnoreArchiveErrors = value;
			}
		}

		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}
			set
			{
				SetFileSystemAdapter(value);
			}
		}
		#endregion
		/// <summary>
		/// Occurs when output stream needed to write extracted data.
		/// </summary>
		public event TSBBZip2ExtractionStreamNeededEvent OnExtractionStreamNeeded
		{
			add
			{
				// If several handlers are attached, they run in order on the same by-reference
				// stream, and the last one to set it wins.
				FOnExtractionStreamNeeded += value;
			}
			remove
			{
				FOnExtractionStreamNeeded -= value;
			}
		}
		
		/// <summary>
		/// Occurs to report progress of any time-consuming operation.
		/// </summary>
		public event TSBBzip2ProgressEvent OnProgress
		{
			add
			{
				FOnProgress += value;
			}
			remove
			{
				FOnProgress -= value;
			}
		}
		
		/// <summary>
		/// Occurs when user input is required to make user decision.
		/// </summary>
		public event TSBBzip2UserActionNeededEvent OnUserActionNeeded
		{
			add
			{
				// Several handlers share one by-reference action value, so the last handler's
				// choice decides.
				FOnUserActionNeeded += value;
			}
			remove
			{
				FOnUserActionNeeded -= value;
			}
		}
		
		/// <summary>
		/// Occurs when unrecoverable archive error found.
		/// </summary>
		public event TSBBZip2ArchiveErrorEvent OnArchiveError
		{
			add
			{
				FOnArchiveError += value;
			}
			remove
			{
				FOnArchiveError -= value;
			}
		}
		
		#region MetaClass and Meta
		public class MetaClass : SBArcBase.TElBaseArchive.MetaClass
		{
			/// <summary>
			/// Single shared instance created by the static constructor below and returned by
			/// GetMetaClass.
			/// </summary>
			internal static readonly TElBZip2Reader.MetaClass fInstance;
			public static new TElBZip2Reader.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TElBZip2Reader);
				}
			}
			
			// class constructor
			static MetaClass()
			{
				fInstance = new TElBZip2Reader.MetaClass ( ) ;
			}
			
			/// <summary>
			/// Factory used through the base metaclass to create a reader without naming this type.
			/// </summary>
			public override System.Object @new(TSBComponentBase AOwner)
			{
				return new TElBZip2Reader(AOwner);
			}
			public System.Object @new()
			{
				return new TElBZip2Reader();
			}
		}
		
		public override SBArcBase.TElBaseArchive.MetaClass GetMetaClass()
		{
			return TElBZip2Reader.MetaClass.fInstance;
		}
		#endregion // MetaClass and Meta
	} // class
} // namespace
