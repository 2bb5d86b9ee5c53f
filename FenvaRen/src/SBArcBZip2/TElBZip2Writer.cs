/*
 * Builds a single-entry BZip2 archive on top of the reader. Add buffers one source, from a file
 * through the file-system adapter or from a caller stream, into an in-memory stream and records
 * its length in FFileSize. Compress then picks an output: the archive's own work stream rewritten
 * from offset 0, a caller stream, or a newly created file. It then runs InternalCompress, whose
 * begin, update and finish steps take the source from the buffered input or from the
 * OnCompressionStreamNeeded handler and feed it in chunks of up to 64 KiB to one compressing unit.
 * FFileSize, FProcessed and FOutputStream carry state between these steps, so a source must be
 * added or supplied by the event before Compress, or it throws "No input for compression".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SBStrUtils;
using SBConstants;
using SBSharedResource;
using SBUtils;
using SBCustomFSAdapter;
using SBStreams;
using SBTypes;

namespace SBArcBZip2
{
	[PopulateAsyncMethods(true)]
	[ToolboxItem(true)]
	[ComVisible(true)]
	public class TElBZip2Writer : TElBZip2Reader
	{
		
		/// <summary>
		/// Defaults are compression level 6 and work factor 30. Both lie inside the ranges that
		/// CreateCompressionProcessingUnits accepts: a level of 1 to 9 and a work factor of at most
		/// 250.
		/// </summary>
		public TElBZip2Writer(TSBComponentBase AOwner)
			: base(AOwner)
		{
			FNewArchive = false;
			FinputStream = null;
			FOutputStream = null;
			FOwnOutputStream = false;
			FCompressionStream = null;
			FOwnCompressionStream = false;
			FOnCompressionStreamNeeded = null;
			FFileSize = 0;
			FCompressionLevel = 6;
			FWorkFactor = 30;
		}
		
		public TElBZip2Writer()
			: this(null)
		{
			;
		}
		
		
		/// <summary>
		/// Only drops the output and compression stream references before the base teardown;
		/// neither stream is closed here.
		/// </summary>
		public override void Destroy()
		{
			FOutputStream = null;
			FCompressionStream = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Starts an empty archive with no work stream behind it. Because NewArchive is now true,
		/// Compress refuses to write in place and needs a destination stream or file name.
		/// </summary>
		public void CreateArchive()
		{
			SBUtils.__Global.CheckLicenseKey(11);
            if (!SBUtils.__Global.SwSPackageIncluded(6))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
			FNewArchive = true;
			FOpened = true;
			FOwnOutputStream = false;
			FOutputStream = null;
			FinputStream = null;
		}
		
		/// <summary>
		/// Clears any input buffered by an earlier Add so it is not compressed into the newly
		/// opened archive; the old stream is dropped, not freed.
		/// </summary>
		public override void Open(string FileName, bool ReadOnly)
		{
			base.Open(FileName, ReadOnly);
			FinputStream = null;
		}
		
		public override void Open(Stream Stream)
		{
			base.Open(Stream);
			FinputStream = null;
		}

	    /// <summary>
	    /// Buffers the whole file in memory. If input is already held or an archive is open, the
	    /// user-action handler decides: 4098 throws, 4097 (the default) returns false and keeps the
	    /// current input, 4099 goes on and replaces it, and any other value throws. A missing file
	    /// throws "Invalid path"; otherwise the method returns true.
	    /// </summary>
	    public bool Add(string FileName)
		{
			Stream MemStr = null;
			bool result = false;
            if ((FinputStream != null) || (FWorkStream != null))
			{
				int action = 4097;
				DoUserActionNeeded(4101, "Archive already contain a file", ref action);
				if (action == 4098)
				{
					throw new EElBZip2Error("Archive already contain a file");
				}
				else
                    if (action == 4097)
                    {
                        return result;
					}
					else if (action != 4099)
					    {
						    throw new EElBZip2Error("Invalid action requested");
					    }
			}
			TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			
			if (FSAdapter.FileExists(FileName))
			{
				MemStr = new MemoryStream();
				int fileResult;
				try
				{
					// The adapter stream is copied into a fresh MemoryStream and freed in the
					// finally block, so the file is closed before compression and FinputStream can
					// be rewound to 0 later.
					fileResult = FSAdapter.GetFileStream(FileName, 1u, TSBFileShareMode.ssmDenyWrite, ref MemStr);
					if (fileResult == 0)
					{
						FinputStream = new MemoryStream();
						SBStreams.__Global.CopyStream(MemStr, FinputStream, 0, MemStr.Length, true);
						FinputStream.Position = 0;
					}
				}
				finally
				{
					object streamToFree = MemStr;
					SBUtils.__Global.FreeAndNil(ref streamToFree);
					MemStr = (Stream)streamToFree;
				}
				// The adapter error is raised only after the temporary stream has been freed.
				if (fileResult != 0)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(fileResult, FileName);
				}
				// FFileSize is the number of bytes Compress will read. A 100000-byte file, for
				// example, is read as two chunks of 65536 and 34464 bytes.
				FFileSize = FinputStream.Length;
			}
			else
			{
				throw new EElBZip2Error("Invalid path");
			}
			return true;
		}
		
		/// <summary>
		/// Uses the same decision on existing input as the file overload. The byte count comes from
		/// Stream.Length, so the stream must support Length.
		/// </summary>
		public bool Add(Stream Stream)
		{
			bool result = false;
            if ((FinputStream != null) || (FWorkStream != null))
			{
				int action = 4097;
				DoUserActionNeeded(4101, "Archive already contain a file", ref action);
				if (action == 4098)
				{
					throw new EElBZip2Error("Archive already contain a file");
				}
				else
                    if (action == 4097)
                    {
                        return result;
					}
					else if (action != 4099)
					    {
						    throw new EElBZip2Error("Invalid action requested");
					    }
			}
			FinputStream = new MemoryStream();
			SBStreams.__Global.CopyStream(Stream, FinputStream, 0, Stream.Length, true);
			FinputStream.Position = 0;
			FFileSize = FinputStream.Length;
			// Returns true when the stream was accepted, like the file overload.
			return true;
		}
		
		/// <summary>
		/// A null Destination, or the archive's own work stream, rewrites the open archive in place
		/// and requires an opened archive that is not new. Any other stream is written without
		/// being owned: FOutputStream is cleared afterwards, but the caller's stream stays open.
		/// </summary>
		public virtual void Compress(Stream Destination)
		{
			
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
            if ((Destination == null) || (FWorkStream == Destination))
			{
				if (!FOpened)
				{
					throw new EElBZip2FatalError("Archive is not opened");
				}
				if (NewArchive)
				{
					throw new EElBZip2FatalError("For the new archive must be specified file or stream");
				}
				FSameArchive = true;
				FOutputStream = FWorkStream;
			}
			else
			{
				FSameArchive = false;
				FOutputStream = Destination;
				FOwnOutputStream = false;
			}
			try
			{
				InternalCompress();
			}
			finally
			{
				FOutputStream = null;
			}
		}

		/// <summary>
		/// An empty name rewrites the open archive in place, as in the stream overload. Otherwise
		/// the file is created exclusively through the adapter and owned here, then closed and
		/// freed in the finally block even when compression fails.
		/// </summary>
		public virtual void Compress(string Destination)
		{
			int action = 0;
			
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
			TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			
			if (string.IsNullOrEmpty(Destination))
			{
				if (!FOpened)
				{
					throw new EElBZip2FatalError("Archive is not opened");
				}
				if (NewArchive)
				{
					throw new EElBZip2FatalError("For the new archive must be specified file or stream");
				}
				FSameArchive = true;
				FOutputStream = FWorkStream;
			}
			else
			{
				FSameArchive = false;
				if (FSAdapter.FileExists(Destination))
				{
					// If the file exists, the handler must set action to 4097 to overwrite it.
					// 4098 throws "File already exists", and any other value, including the
					// initial 0, throws an invalid-action error.
					DoUserActionNeeded(4098, "File already exists", ref action);
					if (action == 4098)
					{
						throw new EElBZip2FatalError("File already exists");
					}
					else
                        if (action != 4097)
                        {
							throw new EElBZip2FatalError("Invalid action requested");
						}
				}
				int fileResult = FSAdapter.GetFileStream(Destination, 4u, TSBFileShareMode.ssmExclusive, ref FOutputStream);
				if (fileResult != 0)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(fileResult, Destination);
				}
				FOwnOutputStream = true;
			}
			try
			{
				InternalCompress();
			}
			finally
			{
			    // In-place output is the work stream, which the archive still uses, so only a file
			    // created here is closed.
			    if (!FSameArchive)
			    {
			        FOutputStream.Close();
			        object streamToFree = FOutputStream;
			        SBUtils.__Global.FreeAndNil(ref streamToFree);
			        FOutputStream = (Stream)streamToFree;
			    }
            }
		}
		
		/// <summary>
		/// Same as passing a null stream, so it rewrites the opened archive in place.
		/// </summary>
		public virtual void Compress()
		{
			Compress((Stream)null);
		}

		/// <summary>
		/// The buffered input is freed after the base close, so the next archive starts without a
		/// pending entry.
		/// </summary>
		public override void Close()
		{
			base.Close();
			FNewArchive = false;
			if (FinputStream != null)
			{
				object streamToFree = FinputStream;
				SBUtils.__Global.FreeAndNil(ref streamToFree);
				FinputStream = (Stream)streamToFree;
			}
		}

	    /// <summary>
	    /// Builds the single compressing unit that writes to FOutputStream. Both settings are
	    /// unsigned, so 0 is the only low level rejected, and any work factor from 0 to 250 passes.
	    /// The loop initialises every unit in the list, which here is the one just added.
	    /// </summary>
	    protected internal void CreateCompressionProcessingUnits()
		{
			ClearProcessingUnits();
	        
			if (FCompressionLevel == 0 || FCompressionLevel > 9)
			{
				throw new EElBZip2Error("Invalid compression level");
			}
            if (FWorkFactor > 250)
			{
				throw new EElBZip2Error("Invalid work factor");
			}
			FProcessingUnits.Add(null);
			
			FProcessingUnits[0] = new TElBZip2CompressingUnit();
			((TElBZip2CompressingUnit)(FProcessingUnits[0])).OutputStream = FOutputStream;
			((TElBZip2CompressingUnit)(FProcessingUnits[0])).CompressionLevel = FCompressionLevel;
			((TElBZip2CompressingUnit)(FProcessingUnits[0])).Verbosity = FVerbosity;
			((TElBZip2CompressingUnit)(FProcessingUnits[0])).WorkFactor = FWorkFactor;
			for (int lastIndex = FProcessingUnits.Count - 1, i = 0; i <= lastIndex; ++i)
			{
				((TElBZip2CompressingUnit)(FProcessingUnits[i])).InitializeProcessing();
			}
		}
		
		/// <summary>
		/// The source is resolved first, so a missing input throws before any unit is created.
		/// FProcessed is then reset so that progress starts from 0.
		/// </summary>
		protected internal void InternalBeginCompression()
		{
			DoCompressionStreamNeeded(ref FCompressionStream);
			if (FCompressionStream == null)
			{
				throw new EElBZip2Error("No input for compression");
			}
			CreateCompressionProcessingUnits();
			FProcessed = 0;
		}
		
		/// <summary>
		/// Reads one chunk of at most 65536 bytes (the size of FBuffer) or what is left of
		/// FFileSize, whichever is smaller. With FFileSize 100000 and FProcessed 65536, the chunk
		/// is 34464 bytes.
		/// </summary>
		protected internal void InternalUpdateCompression()
		{
			bool cancel = false;
			
			int BytesCount = 65536;
			
			if (BytesCount > (FFileSize - (long)FProcessed))
			{
				BytesCount = (int)(FFileSize - (long)FProcessed);
			}
			// If the source ends early, Read returns fewer bytes. A return of 0 trims the size to
			// the bytes already read, so the outer loop ends.
			BytesCount = FCompressionStream.Read(FBuffer, 0, BytesCount);
			if (BytesCount == 0)
			{
				FFileSize = (long)FProcessed;
			}
			((TElBZip2CompressingUnit)(FProcessingUnits[0])).ProcessBlock(FBuffer, 0, ref BytesCount);
			FProcessed = FProcessed + (ulong)BytesCount;
			DoProgress(FProcessed, (ulong)FFileSize, ref cancel);
			// Cancelling from the progress handler throws, and InternalCompress still finalizes
			// the unit in its finally block.
			if (cancel)
			{
				throw new EElBZip2OperationCancelledError("Synchronous operation has been cancelled");
			}
		}
		
		/// <summary>
		/// Flushes every unit, then records the byte count written by the last one as
		/// FCompressedSize before the units are cleared. The source stream is closed only when this
		/// class owns it.
		/// </summary>
		protected internal void InternalFinishCompression()
		{
			int unitCount = FProcessingUnits.Count;
			
			for (int lastIndex = unitCount - 1, i = 0; i <= lastIndex; ++i)
			{
				((TElBZip2CompressingUnit)(FProcessingUnits[i])).FinalizeProcessing();
			}
			FCompressedSize = (long)((TElBZip2CompressingUnit)(FProcessingUnits[unitCount - 1])).WrittenData;
			
			ClearProcessingUnits();
			if (FOwnCompressionStream && FCompressionStream != null)
			{
				FCompressionStream.Close();
				object streamToFree = FCompressionStream;
				SBUtils.__Global.FreeAndNil(ref streamToFree);
				FCompressionStream = (Stream)streamToFree;
			}
		}
		
		protected internal void InternalCompress()
		{
			SBUtils.__Global.CheckLicenseKey(11);
            if (!SBUtils.__Global.SwSPackageIncluded(6))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			// FBuffer is sized to the same 65536 bytes that InternalUpdateCompression reads per
			// chunk.
			SBUtils.__Global.SetLength(ref FBuffer, 65536);
			
			// In-place output overwrites the archive from byte 0. Other output starts at the
			// stream's current position, which is kept in FOutputStreamBeginOffset.
			if (FSameArchive)
			{
				FOutputStreamBeginOffset = 0;
				FOutputStream.Seek(0, SeekOrigin.Begin);
			}
			else
			{
				FOutputStreamBeginOffset = (ulong)(FOutputStream.Position);
			}
			InternalBeginCompression();
	        
			try
			{
				// The loop ends once FProcessed reaches FFileSize, or after a zero-byte read trims
				// FFileSize to the bytes already read. With FFileSize 0, no chunk is read at all.
				while (FFileSize >= 0 && FProcessed < (ulong)FFileSize)
				{
					InternalUpdateCompression();
				}
			}
			finally
			{
				InternalFinishCompression();
			}
			
			// Cutting the stream at its final position removes old bytes left past the new data,
			// as when an archive rewritten in place gets shorter. This step is skipped if
			// compression threw.
			FOutputStream.SetLength(FOutputStream.Position);
		}
		
		public bool NewArchive { get { return FNewArchive; } }
		/// <summary>
		/// The buffered input from Add takes priority and is rewound to 0; only when there is none
		/// is the OnCompressionStreamNeeded handler asked. Stream stays null when neither source
		/// exists, and neither source is marked as owned.
		/// </summary>
		protected internal void DoCompressionStreamNeeded(ref Stream Stream)
		{
			TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
	        Stream = null;
            if (FinputStream != null)
			{
				FOwnCompressionStream = false;
				Stream = FinputStream;
				Stream.Position = 0;
			}
            else if (FOnCompressionStreamNeeded != null)
			{
				FOwnCompressionStream = false;
				FOnCompressionStreamNeeded(this, ref Stream);
			}
		}
	    
		public long FileSize { get { return FFileSize; } }
		/// <summary>
		/// Number of bytes to compress. Add sets it, and a zero-byte read during compression lowers
		/// it.
		/// </summary>
		protected internal long FFileSize;
		protected internal bool FSameArchive;
		protected internal Stream FinputStream;
		protected internal Stream FOutputStream;
		protected internal bool FOwnOutputStream;
	    /// <summary>
	    /// Output position where this compression began: 0 in place, otherwise the output stream's
	    /// position at the start.
	    /// </summary>
	    protected internal ulong FOutputStreamBeginOffset;
		protected internal uint FCompressionLevel;
	    protected internal Stream FCompressionStream;
		protected internal bool FOwnCompressionStream;
		protected internal uint FWorkFactor;
		protected internal TSBBZip2CompressionStreamNeededEvent FOnCompressionStreamNeeded;
		public uint CompressionLevel { get { return FCompressionLevel; } set { FCompressionLevel = value; } }
		public uint WorkFactor { get { return FWorkFactor; } set { FWorkFactor = value; } }
		/// <summary>
		/// The event keeps a combined delegate, so several handlers can subscribe. With the Stream
		/// passed by reference, the value left by the last handler invoked is the one used.
		/// </summary>
		public event TSBBZip2CompressionStreamNeededEvent OnCompressionStreamNeeded {add{ var tmp = Delegate.Combine(FOnCompressionStreamNeeded, value); FOnCompressionStreamNeeded = (TSBBZip2CompressionStreamNeededEvent)(tmp);} remove { var tmp = Delegate.Remove(FOnCompressionStreamNeeded, value); FOnCompressionStreamNeeded = (TSBBZip2CompressionStreamNeededEvent)(tmp);} }
		
		public override SBArcBase.TElBaseArchive.MetaClass GetMetaClass() { return MetaClass.Instance; }
		public new class MetaClass : TElBZip2Reader.MetaClass
		{
			public MetaClass()
				: base()
			{
			}
			
			
			internal static readonly MetaClass fInstance = new MetaClass();
			new public static MetaClass Instance { get { return fInstance; } }
			public override Type ActualType { get { return typeof(TElBZip2Writer); } }
			public override Object @new(TSBComponentBase AOwner)
			{
				return new TElBZip2Writer( AOwner );
			}
			
			public Object @new()
			{
				return new TElBZip2Writer();
			}
		}
	}
}
