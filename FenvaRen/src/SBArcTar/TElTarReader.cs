/*
 * Reads a tar archive, optionally gzip- or bzip2-compressed, into a tree of directory entries and
 * extracts chosen entries to disk, to caller-supplied streams or to a byte array. Open selects the
 * input stream, and InternalOpen then either uses that stream directly or decompresses the whole
 * input into a MemoryStream. A TElTarProcessor then reads headers, and TarFileHeaderLoaded builds
 * the Directory tree from them. The Extract overloads set the output path, masks and overall byte
 * totals, then InternalExtract walks the tree recursively. For each file it runs the begin, update
 * and finish steps through one processing unit that writes to the output stream. Events let
 * callers veto steps, supply streams and answer errors with skip, retry or cancel. Per-entry state
 * lives in shared fields, and each entry overwrites it.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Collections;

using SBTypes;
using SBUtils;
using SBConstants;
using SBArcBase;
using SBArcGZip;
using SBArcBZip2;
using SBCustomFSAdapter;
using SBChSConv;
using SBStrUtils;
using SBTarUtils;
using SBTarEntities;
using SBDiskFSAdapter;

namespace SBArcTar
{
	/// <summary>
	/// Tar archive reader component; the archive must be opened with one of the Open overloads
	/// before Directory holds entries or any Extract call can work.
	/// </summary>
	[PopulateAsyncMethods(true)]
	[ToolboxItem(true)]
	[ComVisible(true)]
	public class TElTarReader : TElBaseArchive
	{
		/// <summary>
		/// Class-level factory that reports TElTarReader as the actual type and builds new readers
		/// with or without an owner.
		/// </summary>
		public class MetaClass : TElBaseArchive.MetaClass
		{
			/// <summary>
			/// Single shared instance, created once by the static constructor and returned by
			/// Instance.
			/// </summary>
			internal static readonly TElTarReader.MetaClass fInstance;

			public	 MetaClass() : base() {}
			
			public static TElTarReader.MetaClass Instance { get { return fInstance; } }
			
			public override System.Type ActualType { get { return typeof(TElTarReader); } }

			static MetaClass()
			{
				fInstance = new TElTarReader.MetaClass();
			}
			
			/// <summary>
			/// Builds a reader bound to the given owner component; the parameterless overload below
			/// passes no owner.
			/// </summary>
			public override object @new(TSBComponentBase AOwner) { return new TElTarReader(AOwner);}
			public object @new() { return new TElTarReader();}
		}

		/// <summary>
		/// Returns the shared MetaClass so base-class code can create further readers of this type.
		/// </summary>
		public override TElBaseArchive.MetaClass GetMetaClass() { return TElTarReader.MetaClass.Instance;}

		/// <summary>
		/// Codes passed as ForEvent to OnUserActionNeeded to say which situation needs an answer.
		/// They share numbers with the UserAction codes below but have a different meaning.
		/// </summary>
		private const int ActionNeededExceptionOccurred = 4097;
		private const int ActionNeededFileAlreadyExists = 4098;
		private const int ActionNeededCreatingFileFailed = 4099;

		/// <summary>
		/// Answers a handler may return in UserAction. DoUserActionNeeded presets Cancel, so
		/// without a handler every prompt ends as Cancel.
		/// </summary>
		private const int UserActionSkip = 4097;
		private const int UserActionCancel = 4098;
		private const int UserActionRetry = 4099;
		private const int UserActionSkipAll = 4100;
		
		#region Constructor/Destructor

		/// <summary>
		/// Sets up empty state and a root directory entry with an empty name. The empty name is
		/// what InternalExtract and CalculateEntries test to tell the root from real directories.
		/// Archive errors are ignored by default and compression is off.
		/// </summary>
		public TElTarReader(TSBComponentBase AOwner) : base(AOwner)
		{
			TElTarReader self = this;
			FFileSystemAdapter = null;
			FInputStream = null;
			FWorkStream = null;
			FOwnStream = false;
			FOpened = false;
			FIsReadOnly = false;
			FOnProgress = null;
			FProcessingUnits = new TSBDisposableObjectList();
			FDefaultFSAdapter = new TElDiskFileSystemAdapter();
			FDirectory = new TElTarArchiveDirectoryEntry(this);
			FDirectory.FileName = "";
			FDirectory.IsDirectory = true;
			FIgnoreArchiveErrors = true;
			FFileMask = "";
			FDirectoryMask = "";
			FExtractionPath = "";
			FExtractingToPath = false;
			FExtractionStream = null;
			FOnExtractionStreamNeeded = null;
			FOnExtractionStart = null;
			FOnExtractionFinished = null;
			FOnUserActionNeeded = null;
			FCaseSensitiveFilenames = false;
			FDiscardOutput = false;
			FCheckingArchive = false;
			FArchiveCheckFailed = false;
			FArchiveEntries = new ArrayList();
			FFilenameToArchiveConverter = new TPlConverter();
			FFilenameFromArchiveConverter = new TPlConverter();
			// Goes through the property rather than the field so SetFilenamesCharset also
			// configures both filename converters; setting only the field would leave them without
			// charsets.
			self.FilenamesCharset = "Windows-1251";
			FCompressionMethod = TSBTarCompressMethod.cmNone;
		}
		
		public TElTarReader() : this(null) { }

		/// <summary>
		/// Closes an open archive first so streams and the tar processor are released before the
		/// helper objects they use are freed.
		/// </summary>
		public override void Destroy()
		{
			TElTarReader self = this;
			if (self.Opened)
				self.Close();
			FreeObject(ref FProcessingUnits);
			FreeObject(ref FDefaultFSAdapter);
			FreeObject(ref FFilenameToArchiveConverter);
			FreeObject(ref FFilenameFromArchiveConverter);
			FreeObject(ref FDirectory);
			FreeObject(ref FArchiveEntries);
			SBUtils.__Global.ReleaseString(ref FFileMask);
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			SBUtils.__Global.ReleaseString(ref FDirectoryMask);
			SBUtils.__Global.ReleaseString(ref FExtractionPath);
			SBUtils.__Global.ReleaseString(ref FExtractionMask);
			SBUtils.__Global.ReleaseString(ref FFilenamesCharset);
			FFileSystemAdapter = null;
			FExtractionStream = null;
			base.Destroy();
		}
		#endregion

		/// <summary>
		/// The stream given to or opened by Open. FWorkStream is either this same stream or a
		/// decompressed in-memory copy of it.
		/// </summary>
		protected internal Stream FInputStream;
		protected internal string FFileMask;
		protected internal string FDirectoryMask;
		protected internal TElTarProcessor FTarProcessor;
		/// <summary>
		/// Bytes of the current entry handed to the processing unit so far; the read loop in
		/// InternalExtract runs until this reaches the entry's FileSize.
		/// </summary>
		protected internal ulong FProcessed;
		/// <summary>
		/// FOverallProcessed sums sizes of finished files. FOverallTotal starts as the planned
		/// total and shrinks whenever an entry is vetoed or skipped, so progress still ends at the
		/// total.
		/// </summary>
		protected internal ulong FOverallProcessed;
		protected internal ulong FOverallTotal;
		/// <summary>
		/// True when the reader created FExtractionStream itself (a file it opened), so it must
		/// close and free that stream after the entry; caller streams are left open.
		/// </summary>
		protected internal bool FOwnExtractionStream;
		protected internal ArrayList FArchiveEntries;
		protected internal bool FIgnoreArchiveErrors;
		/// <summary>
		/// Set when a user answer chose to skip the entry while its output file was being created;
		/// InternalExtract then drops the entry without writing.
		/// </summary>
		protected internal bool FSkipCurrentEntry;
		/// <summary>
		/// Read buffer sized to 10240 bytes in InternalBeginExtraction, matching the chunk size of
		/// InternalUpdateExtraction.
		/// </summary>
		protected internal byte[] FBuffer;
		protected internal string FExtractionPath;
		protected internal string FExtractionMask;
		/// <summary>
		/// True while extracting under FExtractionPath. It makes children inherit joined extraction
		/// paths and turns on the path-segment check.
		/// </summary>
		protected internal bool FExtractingToPath;
		protected internal Stream FExtractionStream;
		protected internal bool FCaseSensitiveFilenames;
		/// <summary>
		/// When true, entries are read and passed through the processing unit with no output
		/// stream, and no files or directories are created.
		/// </summary>
		protected internal bool FDiscardOutput;
		/// <summary>
		/// InternalExtract returns immediately for every entry when both FCheckingArchive and
		/// FArchiveCheckFailed are set.
		/// </summary>
		protected internal bool FArchiveCheckFailed;
		protected internal bool FCheckingArchive;
		protected internal string FFilenamesCharset;
		protected internal TPlConverter FFilenameToArchiveConverter;
		protected internal TPlConverter FFilenameFromArchiveConverter;
		protected internal TSBTarCompressMethod FCompressionMethod;
		/// <summary>
		/// Disk adapter used whenever no custom FFileSystemAdapter is assigned; see
		/// CurrentFSAdapter.
		/// </summary>
		protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
		protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
		protected internal TSBTarProgressEvent FOnProgress;	
		protected internal TSBTarExtractionStreamNeededEvent FOnExtractionStreamNeeded;
		protected internal TSBTarExtractionStartEvent FOnExtractionStart;
		protected internal TSBTarExtractionFinishedEvent FOnExtractionFinished;
		protected internal TSBTarExtractionMakeDirectoryEvent FOnExtractionMakeDirectory;
		protected internal TSBTarUserActionNeededEvent FOnUserActionNeeded;
		protected internal TSBTarArchiveErrorEvent FOnArchiveError;
		protected internal TSBTarUnCompressionTarFromGZipStartEvent FOnUnCompressionTarFromGZipStart;
		protected internal TSBTarUnCompressionTarFromGZipFinishedEvent FOnUnCompressionTarFromGZipFinished;
		protected internal TSBTarUnCompressionTarFromBZip2StartEvent FOnUnCompressionTarFromBZip2Start;
		protected internal TSBTarUnCompressionTarFromBZip2FinishedEvent FOnUnCompressionTarFromBZip2Finished;

		/// <summary>
		/// Passes the reference through an object variable so FreeAndNil can free it and set it to
		/// null, then writes that null back into the caller's typed field.
		/// </summary>
		private static void FreeObject<T>(ref T Value) where T : class
		{
			object Obj = Value;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Value = (T)Obj;
		}

		/// <summary>
		/// Defaults to decompressing; a handler may set DoUnCompress to false, and then the
		/// unpacking method leaves FWorkStream null.
		/// </summary>
		protected internal void DoUnCompressionTarFromGZipStart(ref bool DoUnCompress)
		{
			DoUnCompress = true;
			if (FOnUnCompressionTarFromGZipStart != null)
				FOnUnCompressionTarFromGZipStart(this, ref DoUnCompress);
		}
		
		protected internal void DoUnCompressionTarFromGZipFinished()
		{
			if (FOnUnCompressionTarFromGZipFinished != null)
				FOnUnCompressionTarFromGZipFinished(this);
		}

		protected internal void DoUnCompressionTarFromBZip2Start(ref bool DoUnCompress)
		{
			DoUnCompress = true;
			if (FOnUnCompressionTarFromBZip2Start != null)
				FOnUnCompressionTarFromBZip2Start(this, ref DoUnCompress);
		}
		
		protected internal void DoUnCompressionTarFromBZip2Finished()
		{
			if (FOnUnCompressionTarFromBZip2Finished != null)
				FOnUnCompressionTarFromBZip2Finished(this);
		}

		/// <summary>
		/// Forwards decompression progress as per-item values with zero overall counts. Cancel is
		/// reset only when a handler exists and is passed back to the decompressor.
		/// </summary>
		protected internal void DoUnCompressProgress(object Sender, ulong Processed, ulong Total, ref bool Cancel)
		{
			if (FOnProgress != null)
			{
				Cancel = false;
				FOnProgress(this, Processed, Total, 0, 0, ref Cancel);
			}
		}

		/// <summary>
		/// Decompresses the entire gzip input into a MemoryStream held in FWorkStream, giving later
		/// entry reads a stream that can be positioned at any header offset. The finished event
		/// fires from finally, so it also fires on failure, but not when the start handler
		/// declined.
		/// </summary>
		protected internal void UnCompressGZip()
		{
			
			TElTarReader self = this;
			bool DoUnCompress = false;
			self.DoUnCompressionTarFromGZipStart(ref DoUnCompress);
			if (!DoUnCompress)
			{
				FWorkStream = null;
				return;
			}

			TElGZipReader GzipReader = new TElGZipReader(null);
			try
			{
				GzipReader.OnProgress += DoUnCompressProgress;
				try
				{
					GzipReader.Open(FInputStream);
					// Assigned before extraction so the decompressor writes straight into the work
					// stream; the catch below resets it to null when anything fails.
					FWorkStream = new MemoryStream();
					GzipReader.Extract(FWorkStream);
					GzipReader.Close();
				}
				catch
				{
					FWorkStream = null;
					throw;
				}
			}
			finally
			{
				FreeObject(ref GzipReader);
				self.DoUnCompressionTarFromGZipFinished();
			}
		}
		
		/// <summary>
		/// Same flow as UnCompressGZip with the bzip2 reader: optional veto, full decompression
		/// into a MemoryStream, and the finished event from finally.
		/// </summary>
		protected internal void UnCompressBZip2()
		{   
			TElTarReader self = this;
			bool DoUnCompress = false;
			self.DoUnCompressionTarFromBZip2Start(ref DoUnCompress);
			if (!DoUnCompress)
			{
				FWorkStream = null;
				return;
			}

			TElBZip2Reader Bzip2Reader = new TElBZip2Reader(null);
			try
			{
				Bzip2Reader.OnProgress += DoUnCompressProgress;
				try
				{
					Bzip2Reader.Open(FInputStream);
					FWorkStream = new MemoryStream();
					Bzip2Reader.Extract(FWorkStream);
					Bzip2Reader.Close();
				}
				catch
				{
					FWorkStream = null;
					throw;
				}
			}
			finally
			{
				FreeObject(ref Bzip2Reader);
				self.DoUnCompressionTarFromBZip2Finished();
			}
		}

		/// <summary>
		/// A null or empty value is ignored and the previous charset is kept. For example, "UTF-8"
		/// makes names go from Unicode to UTF-8 when written to the archive and from UTF-8 back to
		/// Unicode when read from it.
		/// </summary>
		protected internal void SetFilenamesCharset(string Value)
		{
			if ((Value != null ? Value.Length : 0) > 0)
			{
				FFilenamesCharset = Value;
				FFilenameToArchiveConverter.SrcCharsetName = "unicode";
				FFilenameToArchiveConverter.DstCharsetName = Value;
				FFilenameFromArchiveConverter.SrcCharsetName = Value;
				FFilenameFromArchiveConverter.DstCharsetName = "unicode";
			}
		}
		
		/// <summary>
		/// Converts a name to UTF-16 bytes, runs them through the to-archive converter into the
		/// configured charset and returns the result as bytes; an empty or null name gives an empty
		/// array.
		/// </summary>
		protected internal byte[] FilenameToBytes(string Filename)
		{
			if ((Filename != null ? Filename.Length : 0) == 0)

				return SBUtils.__Global.EmptyArray();

			byte[] Buffer = System.Text.Encoding.Unicode.GetBytes(Filename);
			byte[] TempBuffer;
			FFilenameToArchiveConverter.Convert(Buffer, out TempBuffer, 0);
			byte[] Result = SBUtils.__Global.BytesOfAnsiString(TempBuffer);
			SBUtils.__Global.ReleaseString(ref TempBuffer);
			SBUtils.__Global.ReleaseString(ref Buffer);
			return Result;
		}
		
		/// <summary>
		/// Reverse of FilenameToBytes: archive-charset bytes are converted to Unicode and decoded
		/// as UTF-16. Null or empty input gives an empty string.
		/// </summary>
		protected internal string FilenameFromBytes(byte[] Filename)
		{
			byte[] Buffer = null;
			if ((Filename != null ? Filename.Length : 0) == 0)
				return "";
			byte[] TempBuffer;
			FFilenameFromArchiveConverter.Convert(SBUtils.__Global.AnsiStringOfBytes(Filename), out TempBuffer, 0);
			string Result = System.Text.Encoding.Unicode.GetString(SBUtils.__Global.BytesOfAnsiString(TempBuffer), 0, TempBuffer != null ? TempBuffer.Length : 0);
			SBUtils.__Global.ReleaseString(ref TempBuffer);
			SBUtils.__Global.ReleaseString(ref Buffer);
			return Result;
		}

		/// <summary>
		/// Prepares FWorkStream according to CompressionMethod, rebuilds the entry tree from
		/// scratch and drives the tar processor until it reports every header processed. FOpened is
		/// set only after a full pass. On any exception the processor is freed, the tree and entry
		/// list are emptied and the exception propagates.
		/// </summary>
		protected internal void InternalOpen()
		{
			TElTarReader self = this;
			// Any method other than cmNone and cmGZip is treated as bzip2.
			if (FCompressionMethod == TSBTarCompressMethod.cmNone)
				FWorkStream = FInputStream;
			else if (FCompressionMethod == TSBTarCompressMethod.cmGZip)
				self.UnCompressGZip();
			else
				self.UnCompressBZip2();
			
			self.Directory.Clear();
			FArchiveEntries.Clear();
			FTarProcessor = new TElTarProcessor();
			FTarProcessor.OnTarFileHeaderLoaded += TarFileHeaderLoaded;
			FTarProcessor.OnArchiveError += TarArchiveError;
			try
			{
				FTarProcessor.Process(FWorkStream);
				// Process starts parsing, and each DataAvailable call advances it; headers arrive
				// through TarFileHeaderLoaded while this loop runs.
				while (!FTarProcessor.Processed)
				{
					FTarProcessor.DataAvailable();
				}
				FOpened = true;
			}
			catch
			{
				FreeObject(ref FTarProcessor);
				self.Directory.Clear();
				FArchiveEntries.Clear();
				throw;
			}
		}
		
		protected internal void ClearProcessingUnits()
		{
			FProcessingUnits.Clear();
		}

		/// <summary>
		/// Called once per header. The raw name field is trimmed by TruncArray, decoded with the
		/// archive charset and added to the tree as a path. AddNewEntry returning null is treated
		/// as fatal. FAlreadyCompressed marks the entry's data as living in FWorkStream at its
		/// header offset, which SeekToEntryData relies on.
		/// </summary>
		protected internal void TarFileHeaderLoaded(object Sender, TElTarFileHeader Header)
		{
			TElTarReader self = this;
			string Filename = self.FilenameFromBytes(SBTarUtils.__Global.TruncArray(Header.Base.Name));
			TElTarArchiveDirectoryEntry pathEntry = self.Directory.AddNewEntry(Filename);
			if (pathEntry != null)
			{
				pathEntry.LoadFromTarFileHeader(Header);
			}
			else
				throw new EElTarFatalError("Internal error");
			
			pathEntry.FAlreadyCompressed = true;
		}
		
		/// <summary>
		/// A registered OnArchiveError handler decides whether parsing continues; without one,
		/// IgnoreArchiveErrors (true by default) decides.
		/// </summary>
		protected internal void TarArchiveError(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue)
		{
			if (FOnArchiveError != null)
				FOnArchiveError(Sender, ErrorCode, ErrorMessage, ref TryContinue);
			else
			    TryContinue = FIgnoreArchiveErrors;
		}
		
		/// <summary>
		/// Keeps FArchiveEntries as a flat list in step with entries added to or removed from the
		/// tree.
		/// </summary>
		protected internal virtual void DoEntryAdded(TElTarArchiveDirectoryEntry Entry)
		{
			FArchiveEntries.Add(Entry);
		}

		protected internal virtual void DoEntryRemoved(TElTarArchiveDirectoryEntry Entry)
		{
			FArchiveEntries.Remove(Entry);
		}

		/// <summary>
		/// Positions reading at the entry's data, which follows its 512-byte header. For example, a
		/// header at offset 1024 puts data at 1536, and that must lie inside FWorkStream or the
		/// entry is rejected as fatal. Entries not marked FAlreadyCompressed read from their own
		/// InputStream, rewound to 0.
		/// </summary>
		protected internal void SeekToEntryData(TElTarArchiveDirectoryEntry Entry)
		{
			
			if (Entry.FAlreadyCompressed)
			{
				long DataStart = Entry.LocalHeaderOffset + 512L;
				if ((DataStart < 0) || (DataStart >= FWorkStream.Length))
					throw new EElTarFatalError("Invalid file data position");
				var NewPosition = FWorkStream.Seek(DataStart, SeekOrigin.Begin);
				if (NewPosition != DataStart)
					throw new EElTarFatalError("Invalid gzip header");
			}
			else
			{
				if (Entry.InputStream == null)
					throw new EElTarFatalError("Invalid file data");
				Entry.InputStream.Position = 0;
			}
		}
		
		/// <summary>
		/// Creates the output file for an entry. If it already exists the user is asked: Cancel
		/// throws, Skip or SkipAll return null with FSkipCurrentEntry set, and Retry goes on to
		/// create the file anyway. Creation failures are retried as the user answers until a stream
		/// exists or the user cancels.
		/// </summary>
		protected internal Stream CreateExtractionFile(TElTarArchiveDirectoryEntry Entry, string Path)
		{
			TElTarReader self = this;
			int UserAction = 0;
			TElCustomFileSystemAdapter FSAdapter = self.CurrentFSAdapter();
			if (FSAdapter.FileExists(Path))
			{
				self.DoUserActionNeeded(ActionNeededFileAlreadyExists, "File already exists", Entry, ref UserAction);
				if (UserAction == UserActionCancel)
					throw new EElTarOperationCancelledError("File already exists");
				else if ((UserAction == UserActionSkip) || (UserAction == UserActionSkipAll))
				{
					FSkipCurrentEntry = true;
					return null;
				}
				else if (UserAction != UserActionRetry)
					throw new EElTarFatalError("Invalid action requested");
			}
			Stream Result = null;
			bool Cancel = false;
			do
			{
				try
				{
					var ret = FSAdapter.GetFileStream(Path, (uint)TSBFileAccessKind.saCreation, TSBFileShareMode.ssmExclusive, ref Result);
					if (ret != 0)
					    SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ret, Path);
					
				}
				catch (Exception E)
				{
					// Exceptions for which DefaultExceptionHandler returns true are rethrown
					// without prompting the user.
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
					self.DoUserActionNeeded(ActionNeededCreatingFileFailed, "Cannot create file", Entry, ref UserAction);
					if (UserAction == UserActionCancel)
					{
						Cancel = true;
						// The continue jumps to the loop condition, which ends the loop because
						// Cancel is true; the null Result then raises "Cannot create file".
						continue;
					}
					else if ((UserAction == UserActionSkip) || (UserAction == UserActionSkipAll))
					{
						Result = null;
						FSkipCurrentEntry = true;
						return Result;
					}
					else if (UserAction != UserActionRetry)
						throw new EElTarFatalError("Invalid action requested");
				}
			}
			while (! ((Result != null) || (Cancel)));
			if (Result == null)
				throw new EElTarFatalError("Cannot create file");

			return Result;
		}
		
		/// <summary>
		/// Builds a single processing unit that writes into FExtractionStream for this entry, then
		/// initializes every unit in the list.
		/// </summary>
		protected internal virtual void CreateExtractionProcessingUnits(TElTarArchiveDirectoryEntry Entry)
		{
			TElTarReader self = this;
			self.ClearProcessingUnits();
			FProcessingUnits.Add(null);
			FProcessingUnits[0] = new TElTarProcessingUnit();
			(FProcessingUnits[0] as TElTarProcessingUnit).OutputStream = FExtractionStream;
			(FProcessingUnits[0] as TElTarProcessingUnit).ProcessingEntry = Entry;
			int stop = FProcessingUnits.Count - 1;
			for (int index = 0; index <= stop; index++)
				(FProcessingUnits[index] as TElTarProcessingUnit).InitializeProcessing();
		}
		
		/// <summary>
		/// Gets the output stream unless discarding. A skip answer returns before any seeking, and
		/// a missing stream is an error. It then seeks to the entry data, builds the unit and, when
		/// discarding, removes the last unit's output stream. Finally it resets the byte counter
		/// and sizes the buffer.
		/// </summary>
		protected internal void InternalBeginExtraction(TElTarArchiveDirectoryEntry Entry, bool Discard)
		{
			TElTarReader self = this;
			if (!Discard)
			{
				self.DoExtractionStreamNeeded(Entry, ref FExtractionStream);
				if (FSkipCurrentEntry)
					return;
				if (FExtractionStream == null)
					throw new EElTarError("No output stream");
			}
			self.SeekToEntryData(Entry);
			CreateExtractionProcessingUnits(Entry);
			if (Discard)
				(FProcessingUnits[FProcessingUnits.Count-1] as TElTarProcessingUnit).OutputStream = null;
			FProcessed = 0;
			SBUtils.__Global.SetLength(ref FBuffer, 10240);
		}

		/// <summary>
		/// Moves one chunk of at most 10240 bytes. For a 25000-byte file the reads are 10240, 10240
		/// and 4520. A read that returns 0 before FileSize is reached means the data is truncated
		/// and is fatal. ProcessBlock gets ToProcess by reference, and whatever value it leaves is
		/// what counts toward FProcessed.
		/// </summary>
		protected internal void InternalUpdateExtraction(TElTarArchiveDirectoryEntry Entry)
		{
			TElTarReader self = this;
			bool Cancel = false;

			int ToProcess = 10240;
			// Compared as ulong, so the cast back to int only happens when the remainder is below
			// 10240.
			if ((ulong)ToProcess > Entry.FileSize - FProcessed)
				ToProcess = (int)(Entry.FileSize - FProcessed);

			if (Entry.FAlreadyCompressed)
				ToProcess = FWorkStream.Read(FBuffer, 0, ToProcess);
			else
				ToProcess = Entry.FInputStream.Read(FBuffer, 0, ToProcess);
			if (ToProcess == 0)
				throw new EElTarFatalError("Unexpected end of file data");
			try
			{
				(FProcessingUnits[0] as TElTarProcessingUnit).ProcessBlock(FBuffer, 0, ref ToProcess);
			}
			catch
			{
				throw;
			}
			FProcessed += (ulong)ToProcess;
			self.DoProgress(FProcessed, Entry.FileSize, ref Cancel);
			if (Cancel)
				throw new EElTarOperationCancelledError("Synchronous operation has been cancelled");
		}
		
		/// <summary>
		/// Lets each unit flush and complete its output after all of the entry's bytes were
		/// processed.
		/// </summary>
		protected internal virtual void InternalFinishExtraction(TElTarArchiveDirectoryEntry Entry)
		{
			int stop = FProcessingUnits.Count - 1;
			for (int index = 0; index <= stop; index++)
				(FProcessingUnits[index] as TElTarProcessingUnit).FinalizeProcessing();
		}
		
		/// <summary>
		/// Recursive extraction of one entry. Named directories go through the start event, the
		/// mask test and directory creation, then each child is visited. Files are streamed chunk
		/// by chunk. Vetoed or skipped work is subtracted from FOverallTotal so overall progress
		/// still reaches the total.
		/// </summary>
		protected internal virtual void InternalExtract(TElTarArchiveDirectoryEntry Entry)
		{
			TElTarReader self = this;
			int UserAction = 0;
			bool TryAgain = false;

			FSkipCurrentEntry = false;
			if (FCheckingArchive && FArchiveCheckFailed)
				return;

			if (Entry.IsDirectory)
			{
				// The root has an empty name, so it creates no directory and raises no events;
				// only its children are visited.
				if ((Entry.FileName != null ? Entry.FileName.Length : 0) > 0)
				{
					do
					{
						try
						{
							self.DoExtractionStart(Entry, ref TryAgain);
							if (!TryAgain)
							{
								// Vetoing a directory drops its whole subtree, so the sizes
								// counted for that subtree are subtracted from the overall total.
								FOverallTotal -= self.CalculateTotalExtractionSize(Entry);
								return;
							}
							// Creates the directory when no masks are set, when it matches the
							// directory mask, or when any descendant matches. Otherwise it returns
							// without visiting its children.
							if ((FDirectoryMask != null ? FDirectoryMask.Length : 0) == 0 && (FFileMask != null ? FFileMask.Length : 0) == 0  || (FDirectoryMask != null ? FDirectoryMask.Length : 0) > 0 && SBStrUtils.__Global.PathMatchesMask(Entry.Path, FDirectoryMask, FCaseSensitiveFilenames) || self.SubentriesMatchingExtractionMask(Entry))
							{
								self.DoExtractionMakeDirectory(Entry);
								self.DoExtractionFinished(Entry);
								TryAgain = false;
							}
							else
							{
								return;
							}
						}
						catch (EElTarOperationCancelledError)
						{
							throw;
						}
						catch (Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
								throw;
							// A Skip answer only ends the retry loop, so the children below are
							// still visited; SkipAll drops the whole subtree, and any other answer
							// rethrows.
							self.DoUserActionNeeded(ActionNeededExceptionOccurred, E.Message, Entry, ref UserAction);
							if (UserAction == UserActionRetry)
								TryAgain = true;
							else if (UserAction == UserActionSkip)
								TryAgain = false;
							else if (UserAction == UserActionSkipAll)
							{
								FOverallTotal -= self.CalculateTotalExtractionSize(Entry);
								return;
							}
							else
								throw;
						}
					}
					while (TryAgain);
				}

				// Children of a path extraction get their own ExtractionPath joined from the
				// parent's before recursion. Subdirectories are always visited; files only when no
				// file mask is set or they match the combined masks.
				for (int i = 0, stop = Entry.EntriesCount - 1;
					 i <= stop; i++)
				{
					if (FExtractingToPath)
						Entry[i].ExtractionPath = SBStrUtils.__Global.PathConcatenate(Entry.ExtractionPath, Entry[i].FileName);
					if (Entry[i].IsDirectory || (FFileMask != null ? FFileMask.Length : 0) == 0 || (FFileMask != null ? FFileMask.Length : 0) > 0 && SBStrUtils.__Global.PathMatchesMask(Entry[i].Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames))
						InternalExtract(Entry[i]);
				}
			}
			else
			{
				do
				{
					try
					{
						self.DoExtractionStart(Entry, ref TryAgain);
						if (!TryAgain)
						{
							FOverallTotal -= Entry.FileSize;
							break;
						}
						try
						{
							self.InternalBeginExtraction(Entry, FDiscardOutput);
							if (FSkipCurrentEntry)
							{
								FOverallTotal -= Entry.FileSize;
								break;
							}
							// InternalBeginExtraction reset FProcessed to 0, so this reads the
							// entry's bytes chunk by chunk until FileSize is reached.
							while (FProcessed < Entry.FileSize)
							{
								self.InternalUpdateExtraction(Entry);
							}
							InternalFinishExtraction(Entry);
						}
						finally
						{
							// Runs on success and failure alike: units are dropped, and a stream
							// the reader opened itself is closed and freed so a retry opens a
							// fresh one.
							self.ClearProcessingUnits();
							if (FOwnExtractionStream && FExtractionStream != null)
							{
								FExtractionStream.Close();
								FreeObject(ref FExtractionStream);
							}
						}
						TryAgain = false;
						self.DoExtractionFinished(Entry);
						FOverallProcessed += Entry.FileSize;
					}
					catch (EElTarOperationCancelledError)
					{
						throw;
					}
					catch (EElTarFatalError)
					{
						throw;
					}
					catch (Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
							throw;
						self.DoUserActionNeeded(ActionNeededExceptionOccurred, E.Message, Entry, ref UserAction);
						if (UserAction == UserActionRetry)
							TryAgain = true;
						else if (UserAction == UserActionSkip)
						{
							FOverallTotal -= Entry.FileSize;
							TryAgain = false;
						}
						else
							throw;
					}
				}
				while (TryAgain);
			}
		}
		
		/// <summary>
		/// Sums FileSize over all files under the entry. Directories add nothing of their own. When
		/// a mask is set, a file counts only if its path matches the directory mask joined with the
		/// file mask, and contributes 0 otherwise.
		/// </summary>
		protected internal ulong CalculateTotalExtractionSize(TElTarArchiveDirectoryEntry Entry)
		{
			TElTarReader self = this;
			if (Entry.IsDirectory)
			{
				ulong Result = 0;
				for (int index = 0, stop = Entry.EntriesCount - 1; index <= stop; index++)
					Result += self.CalculateTotalExtractionSize(Entry[index]);
				return Result;
			}
			else
			{
				if ((FFileMask != null ? FFileMask.Length : 0) > 0 || (FDirectoryMask != null ? FDirectoryMask.Length : 0) > 0)
				{
					if (SBStrUtils.__Global.PathMatchesMask(Entry.Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames))
						return Entry.FileSize;
					else
						return 0;
				}
				else
					return Entry.FileSize;
			}
		}
		
		/// <summary>
		/// Counts entries marked Process: each named directory counts 1 and each file counts 1,
		/// while the root counts 0. For example, a root holding directory "a" with two files inside
		/// gives 3. An unmarked directory excludes its whole subtree.
		/// </summary>
		protected internal ulong CalculateEntries(TElTarArchiveDirectoryEntry Entry)
		{
			TElTarReader self = this;
			if (!Entry.Process)
				return 0;
			if (Entry.IsDirectory)
			{
				ulong Result;
				if ((Entry.FileName != null ? Entry.FileName.Length : 0) > 0)
					Result = 1UL;
				else
					Result = 0;
				for (int index = 0, stop = Entry.EntriesCount - 1; index <= stop; index++)
					Result += self.CalculateEntries(Entry[index]);
				return Result;
			}
			else
				return 1;
		}
		
		/// <summary>
		/// Output path for an entry: the extraction root joined with the entry's path inside the
		/// archive.
		/// </summary>
		protected internal string GetExtractionPathForEntry(TElTarArchiveDirectoryEntry Entry)
		{
			return SBStrUtils.__Global.PathConcatenate(FExtractionPath, Entry.Path);
		}

		/// <summary>
		/// Splits the entry path on both slash kinds and rejects it when any segment is ".." or
		/// begins with a letter and a colon. For example, "a/../b" and "C:/x" both throw, while an
		/// empty path passes.
		/// </summary>
		private static void CheckEntryPathInsideFolder(TElTarArchiveDirectoryEntry Entry)
		{
			string EntryPath = Entry.Path;
			if ((EntryPath != null ? EntryPath.Length : 0) == 0)
				return;
			foreach (string Part in EntryPath.Split('/', '\\'))
			{
				if (Part == ".." || (Part.Length >= 2 && Part[1] == ':' && char.IsLetter(Part[0])))
					throw new EElTarError("Invalid file name");
			}
		}
		
		/// <summary>
		/// Depth-first search that stops at the first match. Subdirectories match against the
		/// directory mask and are searched further only when they don't match. Files match against
		/// the directory mask joined with the file mask. A non-directory parent gives false.
		/// </summary>
		protected internal bool SubentriesMatchingExtractionMask(TElTarArchiveDirectoryEntry Parent)
		{
			TElTarReader self = this;
			bool Result = false;
			
			if (Parent.IsDirectory)
			{
				for (int i = 0, stop = Parent.EntriesCount - 1; i <= stop; i++)
				{
					if (Parent[i].IsDirectory)
					{					
						Result = Result || SBStrUtils.__Global.PathMatchesMask(Parent[i].Path, FDirectoryMask, FCaseSensitiveFilenames);
						if (!Result)
							Result = Result || self.SubentriesMatchingExtractionMask(Parent[i]);
					}
					else
						Result = Result || SBStrUtils.__Global.PathMatchesMask(Parent[i].Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames);
						
					if (Result)
						return Result;
				}
			}
			else
				Result = false;

			return Result;
		}

		/// <summary>
		/// Chooses the output stream in a fixed order: none when discarding; the entry's own
		/// ExtractionStream, which the reader does not own; a file at the entry's ExtractionPath; a
		/// file under the extraction root; or the handler's stream, stored back on the entry. If
		/// none of these applies the stream stays null. Because callers pass FExtractionStream by
		/// reference, Stream and FExtractionStream are the same field here.
		/// </summary>
		protected internal void DoExtractionStreamNeeded(TElTarArchiveDirectoryEntry Entry, ref Stream Stream)
		{
			TElTarReader self = this;
			Stream = null;
			if (FDiscardOutput)
				return;

			if (Entry.ExtractionStream != null)
			{
				FOwnExtractionStream = false;
				Stream = Entry.ExtractionStream;
			}
			else if ((Entry.ExtractionPath != null ? Entry.ExtractionPath.Length : 0) > 0)
			{
				if (FExtractingToPath)
					CheckEntryPathInsideFolder(Entry);
				FExtractionStream = self.CreateExtractionFile(Entry, Entry.ExtractionPath);
				if (FSkipCurrentEntry)
					return;
				FOwnExtractionStream = true;
			}
			else if (FExtractingToPath)
			{
				CheckEntryPathInsideFolder(Entry);
				FExtractionStream = self.CreateExtractionFile(Entry, self.GetExtractionPathForEntry(Entry));
				if (FSkipCurrentEntry)
					return;
				FOwnExtractionStream = true;
			}
			else if (FOnExtractionStreamNeeded != null)
			{
				FOwnExtractionStream = false;
				FOnExtractionStreamNeeded(this, Entry, ref Stream);
				Entry.ExtractionStream = Stream;
			}
		}
		
		/// <summary>
		/// When extracting to a path, an existing directory raises a plain Exception, which
		/// InternalExtract turns into a user prompt. Otherwise directory creation is left to the
		/// OnExtractionMakeDirectory handler; nothing happens when discarding output.
		/// </summary>
		protected internal void DoExtractionMakeDirectory(TElTarArchiveDirectoryEntry Entry)
		{
			TElTarReader self = this;
			if (FDiscardOutput)
				return;
			if (FExtractingToPath)
			{
				CheckEntryPathInsideFolder(Entry);
				string Path = Entry.ExtractionPath;
				if (self.CurrentFSAdapter().DirectoryExists(Path))
					throw new Exception("Directory already exists");
				self.CurrentFSAdapter().DirectoryMake(Path);
			}
			else if (FOnExtractionMakeDirectory != null)
				FOnExtractionMakeDirectory(this, Entry);
		}
		
		/// <summary>
		/// Reports per-entry and overall progress. For example, 30000 bytes of earlier files plus
		/// 5000 of the current entry report 35000 out of FOverallTotal.
		/// </summary>
		protected internal void DoProgress(ulong Processed, ulong Total, ref bool Cancel)
		{
			Cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Processed, Total, FOverallProcessed + Processed, FOverallTotal, ref Cancel);
		}
		
		protected internal void DoExtractionStart(TElTarArchiveDirectoryEntry Entry, ref bool DoExtract)
		{
			DoExtract = true;
			if (FOnExtractionStart != null)
				FOnExtractionStart(this, Entry, ref DoExtract);
		}
		
		protected internal void DoExtractionFinished(TElTarArchiveDirectoryEntry Entry)
		{
			if (FOnExtractionFinished != null)
				FOnExtractionFinished(this, Entry);
		}

		/// <summary>
		/// Presets Cancel so that, with no handler, every situation that needs an answer ends as a
		/// cancellation or a rethrow.
		/// </summary>
		protected internal void DoUserActionNeeded(int ForEvent, string Description, object Param, ref int UserAction)
		{
			UserAction = UserActionCancel;
			if (FOnUserActionNeeded != null)
				FOnUserActionNeeded(this, ForEvent, Description, Param, ref UserAction);
		}
		
		/// <summary>
		/// A caller-assigned adapter takes precedence; otherwise the built-in disk adapter is used.
		/// </summary>
		protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			TElCustomFileSystemAdapter Result;
			if (FFileSystemAdapter == null)
				Result = FDefaultFSAdapter;
			else
				Result = FFileSystemAdapter;

			return Result;
		}
		
		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}

		/// <summary>
		/// The root entry is stored in the base-class field and cast back to the tar entry type
		/// here.
		/// </summary>
		protected internal TElTarArchiveDirectoryEntry GetDirectory()
		{
			return FDirectory as TElTarArchiveDirectoryEntry;
		}

				/// <summary>
				/// Explicit event accessors combine and remove delegates on the backing fields that
				/// the Do methods above invoke.
				/// </summary>
				public event TSBTarExtractionStreamNeededEvent OnExtractionStreamNeeded
                {
                    add { FOnExtractionStreamNeeded = Delegate.Combine(FOnExtractionStreamNeeded, value) as TSBTarExtractionStreamNeededEvent; }
                    remove { FOnExtractionStreamNeeded = Delegate.Remove(FOnExtractionStreamNeeded, value) as TSBTarExtractionStreamNeededEvent; }
                }

				public event TSBTarExtractionMakeDirectoryEvent OnExtractionMakeDirectory
                {
                    add { FOnExtractionMakeDirectory = Delegate.Combine(FOnExtractionMakeDirectory, value) as TSBTarExtractionMakeDirectoryEvent; }
                    remove { FOnExtractionMakeDirectory = Delegate.Remove(FOnExtractionMakeDirectory, value) as TSBTarExtractionMakeDirectoryEvent; }
                }

				public event TSBTarProgressEvent OnProgress
                {
                    add { FOnProgress = Delegate.Combine(FOnProgress, value) as TSBTarProgressEvent; }
                    remove { FOnProgress = Delegate.Remove(FOnProgress, value) as TSBTarProgressEvent; }
                }	

				public event TSBTarExtractionStartEvent OnExtractionStart
                {
                    add { FOnExtractionStart = Delegate.Combine(FOnExtractionStart, value) as TSBTarExtractionStartEvent; }
                    remove { FOnExtractionStart = Delegate.Remove(FOnExtractionStart, value) as TSBTarExtractionStartEvent; }
                }

				public event TSBTarExtractionFinishedEvent OnExtractionFinished
                {
                    add { FOnExtractionFinished = Delegate.Combine(FOnExtractionFinished, value) as TSBTarExtractionFinishedEvent; }
                    remove { FOnExtractionFinished = Delegate.Remove(FOnExtractionFinished, value) as TSBTarExtractionFinishedEvent; }
                }

				public event TSBTarUserActionNeededEvent OnUserActionNeeded
                {
                    add { FOnUserActionNeeded = Delegate.Combine(FOnUserActionNeeded, value) as TSBTarUserActionNeededEvent; }
                    remove { FOnUserActionNeeded = Delegate.Remove(FOnUserActionNeeded, value) as TSBTarUserActionNeededEvent; }
                }	

				public event TSBTarArchiveErrorEvent OnArchiveError
                {
                    add { FOnArchiveError = Delegate.Combine(FOnArchiveError, value) as TSBTarArchiveErrorEvent; }
                    remove { FOnArchiveError = Delegate.Remove(FOnArchiveError, value) as TSBTarArchiveErrorEvent; }
                }	

				/// <summary>
				/// Decompression events: the start events may veto unpacking, and the finished
				/// events fire after the unpacking attempt.
				/// </summary>
				public event TSBTarUnCompressionTarFromGZipStartEvent OnUnCompressionTarFromGZipStart
                {
                    add { FOnUnCompressionTarFromGZipStart = Delegate.Combine(FOnUnCompressionTarFromGZipStart, value) as TSBTarUnCompressionTarFromGZipStartEvent; }
                    remove { FOnUnCompressionTarFromGZipStart = Delegate.Remove(FOnUnCompressionTarFromGZipStart, value) as TSBTarUnCompressionTarFromGZipStartEvent; }
                }

				public event TSBTarUnCompressionTarFromGZipFinishedEvent OnUnCompressionTarFromGZipFinished
                {
                    add { FOnUnCompressionTarFromGZipFinished = Delegate.Combine(FOnUnCompressionTarFromGZipFinished, value) as TSBTarUnCompressionTarFromGZipFinishedEvent; }
                    remove { FOnUnCompressionTarFromGZipFinished = Delegate.Remove(FOnUnCompressionTarFromGZipFinished, value) as TSBTarUnCompressionTarFromGZipFinishedEvent; }
                }

				public event TSBTarUnCompressionTarFromBZip2StartEvent OnUnCompressionTarFromBZip2Start
                {
                    add { FOnUnCompressionTarFromBZip2Start = Delegate.Combine(FOnUnCompressionTarFromBZip2Start, value) as TSBTarUnCompressionTarFromBZip2StartEvent; }
                    remove { FOnUnCompressionTarFromBZip2Start = Delegate.Remove(FOnUnCompressionTarFromBZip2Start, value) as TSBTarUnCompressionTarFromBZip2StartEvent; }
                }

				public event TSBTarUnCompressionTarFromBZip2FinishedEvent OnUnCompressionTarFromBZip2Finished
                {
                    add { FOnUnCompressionTarFromBZip2Finished = Delegate.Combine(FOnUnCompressionTarFromBZip2Finished, value) as TSBTarUnCompressionTarFromBZip2FinishedEvent; }
                    remove { FOnUnCompressionTarFromBZip2Finished = Delegate.Remove(FOnUnCompressionTarFromBZip2Finished, value) as TSBTarUnCompressionTarFromBZip2FinishedEvent; }
                }	

		#region Properties
		// Public class methods
		public override void Open(string FileName, bool ReadOnly)
		{
			// Opens the file through the current adapter: read-only with writes denied to others,
			// or exclusive otherwise. The reader owns the stream and closes it itself if parsing
			// fails.
			TElTarReader self = this;
			
			// Checks the license and its archiver package before anything else; a missing package
			// throws EElLicenseError.
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded((int)(TSBPackageKind.pkArchiver)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (SBUtils.__Global.GetTimeLen() != 1U)
				SBArcBase.__Global.TickCounter();

			TElCustomFileSystemAdapter FSAdapter = self.CurrentFSAdapter();
			var ret = 0;
			if (ReadOnly)
			{
				ret = FSAdapter.GetFileStream(FileName, (uint)TSBFileAccessKind.saReadOnly, TSBFileShareMode.ssmDenyWrite, ref FInputStream);
				if (ret != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ret, FileName);
			}
			else
			{
				ret = FSAdapter.GetFileStream(FileName, 3U, TSBFileShareMode.ssmExclusive, ref FInputStream);
				if (ret != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ret, FileName);
			}
			// FOwnStream makes Close close this file stream later.
			FIsReadOnly = ReadOnly;
			FOwnStream = true;
			try
			{
				self.InternalOpen();
			}
			catch
			{
				FInputStream.Close();
				FreeObject(ref FInputStream);
				throw;
			}
		}
		
		/// <summary>
		/// The caller keeps ownership of the stream: Close does not close it, and it is left open
		/// when parsing fails.
		/// </summary>
		public override void Open(Stream Stream)
		{
			TElTarReader self = this;
			
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded((int)(TSBPackageKind.pkArchiver)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (SBUtils.__Global.GetTimeLen() != 1U)
				SBArcBase.__Global.TickCounter();

			FInputStream = Stream;
			FIsReadOnly = false;
			FOwnStream = false;
			self.InternalOpen();
		}
		
		/// <summary>
		/// Does nothing unless open. Closes the input only when the reader opened it, and the work
		/// stream only when it is a separate decompressed copy, because without compression both
		/// fields hold the same stream. It then empties the tree and asks the adapter to close its
		/// files.
		/// </summary>
		public override void Close()
		{
			TElTarReader self = this;
			if (!FOpened)
				return;
			FreeObject(ref FTarProcessor);
			if (FOwnStream)
			{
				FInputStream.Close();
				FInputStream = null;
				FOwnStream = false;
			}
			if (FCompressionMethod != TSBTarCompressMethod.cmNone)
			{
				FWorkStream.Close();
				FWorkStream = null;
			}
			FOpened = false;
			self.Directory.Clear();
			FArchiveEntries.Clear();
			self.CurrentFSAdapter().CloseAllFiles();
		}
		
		/// <summary>
		/// Extracts one entry, a file or a whole subtree. With an output path only this top entry
		/// gets its ExtractionPath here, and InternalExtract derives the paths of its descendants.
		/// </summary>
		public void Extract(TElTarArchiveDirectoryEntry Entry, string OutputPath = "")
		{
			TElTarReader self = this;
			
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded((int)(TSBPackageKind.pkArchiver)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if ((OutputPath != null ? OutputPath.Length : 0) > 0)
			{
				FExtractingToPath = true;
				FExtractionPath = OutputPath;
				Entry.ExtractionPath = SBStrUtils.__Global.PathConcatenate(FExtractionPath, Entry.FileName);
			}
			else
				FExtractingToPath = false;
			FOverallProcessed = 0;
			FOverallTotal = self.CalculateTotalExtractionSize(Entry);
			InternalExtract(Entry);
		}
		
		/// <summary>
		/// All sizes are summed before anything is extracted, so progress covers the whole list;
		/// each top entry's path is then joined under the output path.
		/// </summary>
		public void Extract(ArrayList Entries, string OutputPath = "")
		{
			TElTarReader self = this;
			
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded((int)(TSBPackageKind.pkArchiver)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if ((OutputPath != null ? OutputPath.Length : 0) > 0)
			{
				FExtractingToPath = true;
				FExtractionPath = OutputPath;
			}
			else
				FExtractingToPath = false;
			FOverallProcessed = 0;
			FOverallTotal = 0;
			for (int i = 0, stop = Entries.Count - 1; i <= stop; i++)
				FOverallTotal += self.CalculateTotalExtractionSize(Entries[i] as TElTarArchiveDirectoryEntry);
			for (int i = 0, stop = Entries.Count - 1; i <= stop; i++)
			{
				if (FExtractingToPath)
					(Entries[i] as TElTarArchiveDirectoryEntry).ExtractionPath = SBStrUtils.__Global.PathConcatenate(FExtractionPath, (Entries[i] as TElTarArchiveDirectoryEntry).FileName);
				InternalExtract(Entries[i] as TElTarArchiveDirectoryEntry);
			}
		}
		
		/// <summary>
		/// Splits the mask into a file-name part and a directory part, sets the root's
		/// ExtractionPath to the output path and extracts from the root. The masks are cleared in
		/// finally so later Extract calls run unfiltered.
		/// </summary>
		public void Extract(string Mask, string OutputPath = "")
		{
			TElTarReader self = this;
			
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded((int)(TSBPackageKind.pkArchiver)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if ((OutputPath != null ? OutputPath.Length : 0) > 0)
			{
				FExtractingToPath = true;
				FExtractionPath = OutputPath;
				self.Directory.ExtractionPath = FExtractionPath;
			}
			else
				FExtractingToPath = false;

			FFileMask = SBStrUtils.__Global.SBExtractFileName(Mask);
			FDirectoryMask = SBStrUtils.__Global.SBExtractFilePath(Mask);
			FOverallProcessed = 0;
			FOverallTotal = self.CalculateTotalExtractionSize(self.Directory);
			try
			{
				InternalExtract(self.Directory);
			}
			finally
			{	
				FFileMask = "";
				FDirectoryMask = "";
			}
		}
		
		/// <summary>
		/// Extracts a single file into memory by attaching a temporary MemoryStream to the entry,
		/// which DoExtractionStreamNeeded then uses without taking ownership. The bytes are copied
		/// out afterwards, and the stream is detached and freed even on failure. Directories are
		/// rejected.
		/// </summary>
		public byte[] ExtractContents(TElTarArchiveDirectoryEntry Entry)
		{
			TElTarReader self = this;
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded((int)(TSBPackageKind.pkArchiver)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (Entry.IsDirectory)
				throw new EElTarError("Invalid parameter");
			FExtractingToPath = false;
			FOverallProcessed = 0;
			FOverallTotal = self.CalculateTotalExtractionSize(Entry);
			var ExtractionStream = new MemoryStream();
			Entry.ExtractionStream = ExtractionStream;
			byte[] Result = null;
			try
			{
				InternalExtract(Entry);
				ExtractionStream.Position = 0;
				SBUtils.__Global.SetLength(ref Result, (int)ExtractionStream.Length);
				ExtractionStream.Read(Result, 0, Result != null ? Result.Length : 0);
			}
			finally
			{
				Entry.ExtractionStream = null;
				FreeObject(ref ExtractionStream);
			}
			return Result;
		}
		#endregion
		#region Properties Implementation
		
		/// <summary>
		/// Root of the entry tree built by Open; its empty name marks it as the root.
		/// </summary>
		public TElTarArchiveDirectoryEntry Directory
		{
			get
			{
				TElTarReader self = this;
				return self.GetDirectory();
			}
		}
		
		/// <summary>
		/// Consulted only when no OnArchiveError handler is assigned; true lets parsing continue
		/// past archive errors.
		/// </summary>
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
		
		/// <summary>
		/// Applies to every mask comparison made during extraction and size calculation.
		/// </summary>
		public bool CaseSensitiveFilenames
		{
			get
			{
				return FCaseSensitiveFilenames;
			}
			set
			{
				FCaseSensitiveFilenames = value;
			}
		}
		
		/// <summary>
		/// Charset used to decode names read from headers. The setter ignores null or empty values,
		/// and the constructor default is Windows-1251.
		/// </summary>
		public string FilenamesCharset
		{
			get
			{
				return FFilenamesCharset;
			}
			set
			{
				TElTarReader self = this;
				self.SetFilenamesCharset(value);
			}
		}
		
		/// <summary>
		/// The getter returns only an assigned adapter, so it is null while the built-in disk
		/// adapter is in use.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}
			set
			{
				TElTarReader self = this;
				self.SetFileSystemAdapter(value);
			}
		}
		
		/// <summary>
		/// Read by Open to pick the decompression path and by Close to decide whether FWorkStream
		/// is a separate copy, so it should stay unchanged between those calls.
		/// </summary>
		public TSBTarCompressMethod CompressionMethod
		{
			get
			{
				return FCompressionMethod;
			}
			set
			{
				FCompressionMethod = value;
			}
		}
		#endregion
	}
}
