/*
 * Reads a ZIP archive from a stream as a step-by-step state machine, raising events for each local
 * file header, file data block, data descriptor and central directory header it meets. Process
 * sets up the stream reader and the start state, then runs DataAvailable, which performs one step
 * per call; a caller keeps calling DataAvailable until Processed is true. With the central
 * directory enabled, it first scans the stream tail for the end-of-central-directory record and
 * follows a Zip64 locator when the classic record holds overflow markers. When those records are
 * missing and the error handler lets it continue, it scans backwards for central headers, or walks
 * local headers from the start. All reads go through the swappable FOnRead delegate and the byte
 * spool FInputSpool, so a handler can decode a compressed or encrypted central directory without
 * the header parsers knowing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using SBUtils;
using SBZipUtils;
using SBZipEntities;
using PInvoke = SBUtils.__Global;
using ZipUtils = SBZipUtils.__Global;

namespace SBZipEntities
{
  [ComVisible(true)]
  public class TElZipProcessor : TSBDisposableBase
  {
    /// <summary>
    /// The reader that ReadUInt32 and ReadDataToSpool use and that records loaded during the walk
    /// are given; it is the stream reader normally and OnCentralDirectoryRead while a compressed or
    /// encrypted central directory is read.
    /// </summary>
    protected TSBZipReadEvent FOnRead = null;
    /// <summary>
    /// Holds the raw stream reader while FOnRead is swapped for OnCentralDirectoryRead, which pulls
    /// undecoded bytes through it; state 2 restores FOnRead from it once all central headers are
    /// read.
    /// </summary>
    protected TSBZipReadEvent FOriginalOnRead = null;

    /// <summary>
    /// Target that OnEventRead forwards to; Process and ProcessLocalHeader set it to the stream
    /// reader.
    /// </summary>
    protected TSBZipReadEvent FExternalReadEvent;
    protected TSBZipLocalFileHeaderLoadedEvent FOnLocalFileHeaderLoaded = null;

    protected TSBZipCentralFileHeaderLoadedEvent FOnCentralFileHeaderLoaded = null;

    protected TSBZipDataDescriptorLoadedEvent FOnDataDescriptorLoaded;
    protected TSBZipFileDataEvent FOnFileData = null;

    protected TNotifyEvent FOnFileHeadersLoaded = null;

    protected TNotifyEvent FOnCentralDirectoryFound;

    protected TNotifyEvent FOnCentralDirectoryProcessed = null;

    protected TSBZipCentralDirectoryProcessEvent FOnProcessCentralDirectory;
    protected TSBZipArchiveErrorEvent FOnArchiveError = null;

    /// <summary>
    /// Source of all archive bytes; the processor seeks and reads it directly, and Destroy only
    /// drops the reference.
    /// </summary>
    protected Stream FInputStream;

    /// <summary>
    /// Bytes read but not yet consumed. Tail reading prepends to it so it mirrors the last bytes of
    /// the stream; ReadUInt32 fills it to four bytes and then empties it.
    /// </summary>
    protected byte[] FInputSpool = null;
    /// <summary>
    /// Read offset into FInputSpool for OnSpoolRead; set just past a found end-of-central-directory
    /// signature so the record body is parsed straight from the spool.
    /// </summary>
    protected int FInputSpoolPosition = 0;

    /// <summary>
    /// During the backward scan, the distance from the stream end to the earliest central header
    /// signature seen so far, -1 before any; once the scan stops it becomes an absolute offset.
    /// </summary>
    protected long FLastCentralHeaderPosition;

    /// <summary>
    /// Decoded central directory bytes produced by the OnProcessCentralDirectory handler but not
    /// yet handed to a reader; OnCentralDirectoryRead serves them from the front.
    /// </summary>
    protected byte[] FCentralDirSpool = null;
    /// <summary>
    /// In tail reading, how many bytes at the end of FInputSpool were already scanned, so the next
    /// pass scans only newly prepended bytes plus a three-byte overlap.
    /// </summary>
    protected int FProcessedTailData = 0;
    /// <summary>
    /// In the backward scan, how many bytes at the stream end were scanned and dropped from the
    /// spool; the next chunk is read just before them.
    /// </summary>
    protected int FDroppedTailData;

    /// <summary>
    /// Raw central directory bytes already pulled through FOriginalOnRead, bounded by the Zip64
    /// record's CompressedSize.
    /// </summary>
    protected ulong FProcessedCentralDirData = 0;

    /// <summary>
    /// Set once the walk is complete; DataAvailable then returns at once.
    /// </summary>
    protected bool FProcessed = false;
    /// <summary>
    /// True after a read that asked for bytes and got none, or after the external reader reports
    /// Last; ReadUInt32 turns a short read into an error only when this is set.
    /// </summary>
    protected bool FEndOfData = false;

    /// <summary>
    /// Process throws when this is set, so it must be false before processing.
    /// </summary>
    protected bool FOnePass = false;
    protected bool FUseCentralDirectory = true;

    protected bool FCentralDirectoryAvailable = false;

    protected bool FAsyncMode;

    /// <summary>
    /// Current step of DataAvailable: 1 reads the tail, 2 central headers, 3 local headers, 4 file
    /// data, 5 data descriptors, 6 the Zip64 end record, 7 the first record of a decoded central
    /// directory, 8 the directory signature, 9 scans backwards for central headers.
    /// </summary>
    protected int FProcessingState = 0;

    protected TElZipEndOfCentralDirectory FEndOfCentralDir = null;

    protected TElZip64EndOfCentralDirectory FZip64EndOfCentralDir = null;

    protected TElZipArchiveExtraData FArchiveExtraData = null;
    protected TElZipLocalFileHeader FCurrentLocalHeader = null;

    protected TElZipCentralFileHeader FCurrentCentralHeader = null;

    protected TElZipCentralDirectorySignature FCentralDirectorySignature = null;

    protected TElZipEntity FCurrentEntity = null;
    /// <summary>
    /// Last four-byte signature read by ReadUInt32, compared in each state to decide which record
    /// follows.
    /// </summary>
    protected uint FCurrentEntitySignature = 0;

    /// <summary>
    /// True once the current record's signature is consumed but the record is not yet fully loaded,
    /// so the next DataAvailable call resumes loading instead of reading a new signature; state 7
    /// leaves it set when it hands a started central header to state 2.
    /// </summary>
    protected bool FSignatureRead = false;
    /// <summary>
    /// Central headers loaded so far; state 2 finishes when this equals
    /// CentralDirectoryEntriesCount.
    /// </summary>
    protected ulong FFileEntriesFound = 0;
    /// <summary>
    /// Central header signatures counted by the backward scan, used as the entry count of the
    /// records it builds.
    /// </summary>
    protected long FCentralDirectoryEntriesFound = 0;

    /// <summary>
    /// Set when the end records were built by the backward scan, whose directory size is unknown
    /// and left 0, so state 2 skips the end-position check and finishes without looking for a
    /// directory signature.
    /// </summary>
    protected bool FNoCentralDirectorySize;
    /// <summary>
    /// Chooses whether the CentralDirectory getters read the classic end record or the Zip64 one.
    /// </summary>
    protected bool FZip64Format = false;

    /// <summary>
    /// Flags end of data only when a positive request returns nothing, so a zero-size request never
    /// sets it.
    /// </summary>
    protected int ReadFromStream(ref byte[] Buffer, int Index, int Size)
    {
      int ReadCount = FInputStream.Read(Buffer, Index, Size);

      if ((ReadCount == 0) && (Size > 0))
        FEndOfData = true;
      else
        FEndOfData = false;

      return ReadCount;
    }

    /// <summary>
    /// Pulls up to Size bytes through FOnRead and adds them to FInputSpool, at the front when
    /// ToBegin is set and at the end otherwise; returns the count actually read. Prepending lets
    /// the tail scan read chunks that move back from the stream end while the spool stays in stream
    /// order.
    /// </summary>
    protected int ReadDataToSpool(int Size, bool ToBegin)
    {
      bool Last = false;
      byte[] Buffer = null;
      int ActuallyWritten = 0;

      PInvoke.SetLength(ref Buffer, Size);

      FOnRead(this, null, ref Buffer, 0, Size, ref ActuallyWritten, ref Last);

      PInvoke.SetLength(ref Buffer, ActuallyWritten);
      if ((ActuallyWritten == 0) && (Size > 0))
        FEndOfData = true;
      else
        FEndOfData = false;

      if (ActuallyWritten > 0)
      {
        // Size is reused here as the old spool length.
        Size = FInputSpool != null ? FInputSpool.Length : 0;

        PInvoke.SetLength(ref FInputSpool, Size + ActuallyWritten);
        // Example: with 1024 bytes spooled and 1024 new ones, the spool grows to 2048, the old
        // bytes move to offset 1024 and the new ones fill offsets 0 to 1023.
        if (ToBegin)
        {
          PInvoke.SBMove(FInputSpool, 0, FInputSpool, ActuallyWritten, Size);
          PInvoke.SBMove(Buffer, 0, FInputSpool, 0, ActuallyWritten);
        }
        else
          PInvoke.SBMove(Buffer, 0, FInputSpool, Size, ActuallyWritten);
      }

      PInvoke.ReleaseArray(ref Buffer);

      return ActuallyWritten;
    }

    /// <summary>
    /// Switches to the backward scan for central header signatures, used when the end records are
    /// missing or damaged and the error handler lets processing go on; resets the scan counters so
    /// it starts again from the stream end.
    /// </summary>
    protected void SeekForCentralDirectory()
    {
      FProcessingState = 9;  // psCDScSeeking
      FLastCentralHeaderPosition = -1;

      FProcessedTailData = 0;
      FDroppedTailData = 0;

      FCentralDirectoryEntriesFound = 0;
    }

    /// <summary>
    /// Reader over FInputStream that asks for no more than remains in the stream; Last is set when
    /// nothing is left or a read returns no bytes. With no stream it reports zero bytes and Last.
    /// </summary>
    protected void OnStreamRead(object Sender, object UserData, ref byte[] Buffer, int Index, int NeededSize,
      ref int Written, ref bool Last)
    {
      if (FInputStream == null)
      {

        Written = 0;
        Last = true;
        return;
      }

      // Example: 100 bytes needed with 30 left gives a 30-byte read.
      int ActuallyWritten = NeededSize;
      if (ActuallyWritten > (FInputStream.Length - FInputStream.Position))
        ActuallyWritten = (int)(FInputStream.Length - FInputStream.Position);

      Last = false;
      if (ActuallyWritten > 0)
      {
        Written = ReadFromStream(ref Buffer, Index, ActuallyWritten);
        if (Written == 0)
          Last = true;
      }
      else
      {
        Written = 0;
        Last = FInputStream.Position >= FInputStream.Length;
      }
    }

    /// <summary>
    /// Reader over FInputSpool from FInputSpoolPosition, advancing that position; Last is set once
    /// the spool is used up, which can be in the same call that hands out its final bytes.
    /// </summary>
    protected void OnSpoolRead(object Sender, object UserData, ref byte[] Buffer, int Index, int NeededSize,
      ref int Written, ref bool Last)
    {
      int ActuallyWritten = (FInputSpool != null ? FInputSpool.Length : 0) - FInputSpoolPosition;
      if (ActuallyWritten > NeededSize)
        ActuallyWritten = NeededSize;

      if (ActuallyWritten > 0)
      {
        PInvoke.SBMove(FInputSpool, FInputSpoolPosition, Buffer, Index, ActuallyWritten);
        Written = ActuallyWritten;
        FInputSpoolPosition += ActuallyWritten;
      }
      else
        Written = 0;

      Last = FInputSpoolPosition >= (FInputSpool != null ? FInputSpool.Length : 0);
    }

    /// <summary>
    /// Forwards to FExternalReadEvent and marks end of data when it reports Last; with no target it
    /// reports zero bytes and Last.
    /// </summary>
    protected void OnEventRead(object Sender, object UserData, ref byte[] Buffer, int Index, int NeededSize,
      ref int Written, ref bool Last)
    {
      if (FExternalReadEvent == null)
      {
        Written = 0;
        Last = true;
        return;
      }

      FExternalReadEvent(Sender, UserData, ref Buffer, Index, NeededSize, ref Written, ref Last);
      if (Last)
        FEndOfData = true;

    }

    /// <summary>
    /// Yields decoded central directory bytes. Raw chunks of up to 65536 bytes come through
    /// FOriginalOnRead, each goes to the OnProcessCentralDirectory handler, and the output is
    /// appended to FCentralDirSpool until the spool holds NeededSize bytes or all CompressedSize
    /// raw bytes are used. When raw data ends, the handler is called with empty input until it
    /// returns no output, flushing what it held back. Up to NeededSize bytes are then handed out
    /// from the front of the spool. Throws if no handler is attached.
    /// </summary>
    protected void OnCentralDirectoryRead(object Sender, object UserData, ref byte[] Buffer, int Index, int NeededSize,
      ref int Written, ref bool Last)
    {
      byte[] Buf = null;

      byte[] TempSpool = null;
      int BytesOut = 0;
      int BufSize;
      int SpoolSize;

      if (this.FOnProcessCentralDirectory == null)
        throw new EElZipError("Central directory processing failed");

      // Stays true if the loop does not run, so once all raw data is consumed Last depends only on
      // the spool being empty.
      bool TmpLast = true;

      while ((FCentralDirSpool != null ? FCentralDirSpool.Length : 0) < NeededSize
        && FProcessedCentralDirData < FZip64EndOfCentralDir.CompressedSize)
      {
        // Example: with CompressedSize 100000 and 65536 already processed, this chunk is 34464
        // bytes.
        BytesOut = (int)PInvoke.Min(65536L/*RBUFSIZE*/, (long)(FZip64EndOfCentralDir.CompressedSize - FProcessedCentralDirData));
        PInvoke.SetLength(ref Buf, BytesOut);
        FOriginalOnRead(this, null, ref Buf, 0, BytesOut, ref BytesOut, ref TmpLast);
        if (BytesOut > 0)
        {
          // Output room is the input size plus 65536, and the handler reports through BufSize how
          // much it wrote.
          BufSize = BytesOut + 65536/*RBUFSIZE*/;
          PInvoke.SetLength(ref TempSpool, BufSize);
          FOnProcessCentralDirectory(this, Buf, 0, BytesOut, ref TempSpool, 0, ref BufSize);
          if (BufSize > 0)
          {
            SpoolSize = FCentralDirSpool != null ? FCentralDirSpool.Length : 0;
            PInvoke.SetLength(ref FCentralDirSpool, SpoolSize + BufSize);
            PInvoke.SBMove(TempSpool, 0, FCentralDirSpool, SpoolSize, BufSize);
          }
        }
        // BytesOut now holds the count actually read, as written back by FOriginalOnRead.
        FProcessedCentralDirData += (ulong)BytesOut;
        if (TmpLast || (FProcessedCentralDirData == FZip64EndOfCentralDir.CompressedSize))
        {
          BufSize = 65536/*RBUFSIZE*/;
          PInvoke.SetLength(ref TempSpool, BufSize);
          do
          {
            FOnProcessCentralDirectory(this, Buf, 0, 0, ref TempSpool, 0, ref BufSize);
            if (BufSize > 0)
            {
              SpoolSize = FCentralDirSpool != null ? FCentralDirSpool.Length : 0;
              PInvoke.SetLength(ref FCentralDirSpool, SpoolSize + BufSize);
              PInvoke.SBMove(TempSpool, 0, FCentralDirSpool, SpoolSize, BufSize);
            }
          }
          while (BufSize != 0);
        }
        // A source that has ended gives no more raw bytes, so the loop stops here.
        if (TmpLast)
          break;
      }

      // Example: 46 bytes needed with 100 spooled copies 46 and shifts the other 54 to the front.
      Written = (int)PInvoke.Min(NeededSize, FCentralDirSpool != null ? FCentralDirSpool.Length : 0);

      if (Written > 0)
      {
        PInvoke.SBMove(FCentralDirSpool, 0, Buffer, Index, Written);
        PInvoke.SBMove(FCentralDirSpool, Written, FCentralDirSpool, 0,
          (FCentralDirSpool != null ? FCentralDirSpool.Length : 0) - Written);
        PInvoke.SetLength(ref FCentralDirSpool, (FCentralDirSpool != null ? FCentralDirSpool.Length : 0) - Written);
      }
      // Last only when raw input has ended and every decoded byte has been handed out.
      Last = (TmpLast) && ((FCentralDirSpool != null ? FCentralDirSpool.Length : 0) == 0);

      PInvoke.ReleaseArrays(ref Buf, ref TempSpool);
    }

    /// <summary>
    /// Fills FInputSpool to four bytes through FOnRead, decodes them with BufferToUINT32, then
    /// empties the spool. When fewer than four arrive and data has not ended it returns false and
    /// keeps the partial bytes, so a later call completes them; at end of data it throws; with no
    /// reader it returns false.
    /// </summary>
    protected bool ReadUInt32(ref uint Res)
    {
      bool Result = false;
      if (FOnRead == null)
        return Result;

      int BytesNeeded = FInputSpool != null ? FInputSpool.Length : 0;
      if (BytesNeeded < 4)
        this.ReadDataToSpool(4 - BytesNeeded, false);

      BytesNeeded = FInputSpool != null ? FInputSpool.Length : 0;
      if (BytesNeeded >= 4)
      {
        Res = ZipUtils.BufferToUINT32(FInputSpool, 0);
        PInvoke.SetLength(ref FInputSpool, 0);
        Result = true;
      }
      else
        if (FEndOfData)
          throw new EElZipError("Unexpected end of data");

      return Result;
    }

    /// <summary>
    /// The directory counts as encrypted only if a loaded Zip64 end record of structure version 2
    /// names a nonzero algorithm; a classic end record alone never makes it so.
    /// </summary>
    protected bool GetCentralDirectoryEncrypted()
    {
      return (FZip64EndOfCentralDir != null) && FZip64EndOfCentralDir.Loaded
          && (FZip64EndOfCentralDir.StructureVersion == 2) && (FZip64EndOfCentralDir.EncryptionAlgorithm > 0);
    }

    /// <summary>
    /// Same test as for encryption, with the compression method.
    /// </summary>
    protected bool GetCentralDirectoryCompressed()
    {
      return (FZip64EndOfCentralDir != null) && FZip64EndOfCentralDir.Loaded
          && (FZip64EndOfCentralDir.StructureVersion == 2) && (FZip64EndOfCentralDir.CompressionMethod > 0);
    }

    /// <summary>
    /// These three getters read the Zip64 end record in Zip64 format and the classic one otherwise,
    /// returning -1 while that record does not exist.
    /// </summary>
    protected long GetCentralDirectoryEntriesCount()
    {
      long Result;
      if (!FZip64Format && (FEndOfCentralDir != null))
        Result = (long)FEndOfCentralDir.EntriesCount;
      else if (FZip64Format && (FZip64EndOfCentralDir != null))
        Result = (long)FZip64EndOfCentralDir.EntriesCount;
      else
        Result = -1;

      return Result;
    }

    protected long GetCentralDirectoryPosition()
    {
      long Result;
      if (!FZip64Format && (FEndOfCentralDir != null))
        Result = (long)FEndOfCentralDir.CentralDirOffset;
      else if (FZip64Format && (FZip64EndOfCentralDir != null))
        Result = (long)FZip64EndOfCentralDir.CentralDirOffset;
      else
        Result = -1;

      return Result;
    }

    protected long GetCentralDirectorySize()
    {
      long Result;
      if (!FZip64Format && (FEndOfCentralDir != null))
        Result = (long)FEndOfCentralDir.CentralDirSize;
      else if (FZip64Format && (FZip64EndOfCentralDir != null))
        Result = (long)FZip64EndOfCentralDir.CentralDirSize;
      else
        Result = -1;

      return Result;
    }

    protected void DoLocalFileHeaderLoaded(TElZipLocalFileHeader Header)
    {
      if (FOnLocalFileHeaderLoaded != null)
        FOnLocalFileHeaderLoaded(this, Header);
    }

    protected void DoDataDescriptorLoaded(TElZipLocalFileHeader Header)
    {
      if (FOnDataDescriptorLoaded != null)
        FOnDataDescriptorLoaded(this, Header);
    }

    protected void DoCentralFileHeaderLoaded(TElZipCentralFileHeader Header)
    {
      if (FOnCentralFileHeaderLoaded != null)
        FOnCentralFileHeaderLoaded(this, Header);
    }

    /// <summary>
    /// With no data handler attached, the data is skipped by seeking past the compressed size
    /// from the current position, the data offset.
    /// </summary>
    protected void DoFileData(TElZipLocalFileHeader Header)
    {
      if (FOnFileData != null)
        FOnFileData(this, Header);
      else
        FInputStream.Seek((long)Header.CompressedSize, SeekOrigin.Current);
    }

    protected void DoFileHeadersLoaded()
    {
      if (FOnFileHeadersLoaded != null)
        FOnFileHeadersLoaded(this);
    }

    protected void DoCentralDirectoryFound()
    {
      if (FOnCentralDirectoryFound != null)
        FOnCentralDirectoryFound(this);
    }

    protected void DoCentralDirectoryProcessed()
    {
      if (FOnCentralDirectoryProcessed != null)
        FOnCentralDirectoryProcessed(this);
    }

    /// <summary>
    /// TryContinue is set true before the handler runs, so processing continues unless a handler
    /// clears it, and always continues with none attached; the callers' initial false never takes
    /// effect.
    /// </summary>
    protected void DoArchiveError(int ErrorCode, string ErrorMessage, ref bool TryContinue)
    {
      if (FOnArchiveError != null)
      {
        TryContinue = true;
        FOnArchiveError(this, ErrorCode, ErrorMessage, ref TryContinue);
      }
      else
        TryContinue = true;
    }

    /// <summary>
    /// Starts in state 0, where DataAvailable does nothing, so Process must run first; the central
    /// directory spool starts as an empty array, not null.
    /// </summary>
    public TElZipProcessor()
    {
          
      this.FOnRead = null;
      this.FOriginalOnRead = null;
      this.FOnLocalFileHeaderLoaded = null;
      this.FOnCentralFileHeaderLoaded = null;
      this.FOnFileData = null;
      this.FEndOfData = false;

      this.FInputStream = null;

      this.FOnePass = false;
      this.FUseCentralDirectory = true;
      this.FCentralDirectoryAvailable = false;

      this.FProcessingState = 0;
      this.FProcessedTailData = 0;

      this.FEndOfCentralDir = null;
      this.FZip64EndOfCentralDir = null;
      this.FArchiveExtraData = null;
      this.FCurrentLocalHeader = null;

      this.FCurrentCentralHeader = null;

      this.FCurrentEntity = null;

      this.FOnFileHeadersLoaded = null;

      this.FOnCentralDirectoryProcessed = null;

      this.FProcessed = false;

      this.FCentralDirSpool = new byte[0];
      this.FProcessedCentralDirData = 0;
      this.FCentralDirectorySignature = null;
      
      this.FZip64Format = false;
    }

    /// <summary>
    /// Frees the end records, the archive extra data and the directory signature, only drops the
    /// references to the stream and the current header and entity objects, then releases both
    /// spools.
    /// </summary>
    public override void Destroy()
    {
      object TempObj;

      if (FEndOfCentralDir != null)
      {
        TempObj = FEndOfCentralDir;
        PInvoke.FreeAndNil(ref TempObj);
        FEndOfCentralDir = (TElZipEndOfCentralDirectory)TempObj;
      }
      if (FZip64EndOfCentralDir != null)
      {
        TempObj = FZip64EndOfCentralDir;
        PInvoke.FreeAndNil(ref TempObj);
        FZip64EndOfCentralDir = (TElZip64EndOfCentralDirectory)TempObj;
      }
      if (FArchiveExtraData != null)
      {
        TempObj = FArchiveExtraData;
        PInvoke.FreeAndNil(ref TempObj);
        FArchiveExtraData = (TElZipArchiveExtraData)TempObj;
      }

      if (FCentralDirectorySignature != null)
      {
        TempObj = FCentralDirectorySignature;
        PInvoke.FreeAndNil(ref TempObj);
        FCentralDirectorySignature = (TElZipCentralDirectorySignature)TempObj;
      }
      FInputStream = null;
      FCurrentLocalHeader = null;
      FCurrentCentralHeader = null;
      FCurrentEntity = null;
      PInvoke.ReleaseArray(ref FInputSpool);
      PInvoke.ReleaseArray(ref FCentralDirSpool);

      base.Destroy();
    }

    /// <summary>
    /// Installs the stream reader and picks the tail read (state 1) when UseCentralDirectory is set
    /// or the local-header walk (state 3) otherwise, resets per-run state and runs the first step.
    /// Without the central directory the walk starts at the stream's current position. The caller
    /// then calls DataAvailable until Processed is true. Throws in one-pass mode.
    /// </summary>
    public void Process(Stream Stream)
    {
      FInputStream = Stream;

      FOnRead = new TSBZipReadEvent(OnStreamRead);
      FExternalReadEvent = FOnRead;

      if (FUseCentralDirectory)
      {
        if (FOnePass)
          throw new EElZipError("Operation not supported in one-pass mode");
        FProcessingState = 1;    // psReadingTail;
        FProcessedTailData = 0;
        FInputSpoolPosition = 0;
      }
      else
        FProcessingState = 3;    // psReadingLocalHeader;

      if (FOnePass)
        throw new EElZipError("Operation not supported in one-pass mode");

      FFileEntriesFound = 0;

      FCurrentEntity = null;
      FCurrentEntitySignature = 0;
      FCurrentLocalHeader = null;
      FCentralDirectoryAvailable = false;
      FSignatureRead = false;
      FEndOfData = false;
      PInvoke.SetLength(ref FInputSpool, 0);
      FInputSpoolPosition = 0;
      FProcessed = false;

      FZip64Format = false;
      DataAvailable();
    }

    /// <summary>
    /// Loads one local file header at the stream's current position fully into the caller's Header,
    /// leaving FProcessingState alone. Returns false if no signature could be read or it is not a
    /// local header signature, with those four bytes already consumed. On success DataOffset is the
    /// stream position right after the header, where file data starts. Errors go to
    /// DefaultExceptionHandler: rethrown if it returns true, otherwise the method returns false.
    /// </summary>
    public bool ProcessLocalHeader(Stream Stream, ref TElZipLocalFileHeader Header)
    {
      bool Result = false;

      FInputStream = Stream;
      FOnRead = new TSBZipReadEvent(OnStreamRead);
      FExternalReadEvent = FOnRead;

      FCurrentLocalHeader = Header;
      if (!ReadUInt32(ref FCurrentEntitySignature))
        return Result;

      if (FCurrentEntitySignature != 0x04034B50)
        return Result;

      // Position points at the signature, four bytes back.
      FCurrentLocalHeader.Position = (ulong)(FInputStream.Position - 4);
      FCurrentLocalHeader.OnRead = FOnRead;

      FCurrentLocalHeader.Load(null);
      try
      {
        while (!FCurrentLocalHeader.Loaded)
          FCurrentLocalHeader.DataAvailable();

        FCurrentLocalHeader.DataOffset = (ulong)FInputStream.Position;
        Result = true;
      }
      catch (Exception e)
      {
        if (SBUtils.Unit.SBUtilsCore.DefaultExceptionHandler(e))
        {
          throw;
        }
      }
      // Cleared so the processor keeps no reference to the caller's header after a load or a
      // caught error.
      FCurrentLocalHeader = null;

      return Result;
    }

    /// <summary>
    /// Runs one step of the state machine chosen by FProcessingState and returns at once when
    /// Processed is set. A step that cannot finish with the data at hand returns early and resumes
    /// on the next call.
    /// </summary>
    public void DataAvailable()
    {
      if (FProcessed)
        return;

      int BytesNeeded;
      if (FProcessingState == /*psReadingTail*/1)
      {
        // 22 bytes is the minimum size of a ZIP end-of-central-directory record, so a shorter
        // stream cannot hold one.
        if (FInputStream.Length < 22)
          throw new EElZipFatalError("Invalid input block size");

        // Each pass widens the tail window by 1024 bytes, capped at the stream length, and
        // prepends only the bytes not yet spooled, so the spool holds the last BytesNeeded bytes
        // of the stream.
        BytesNeeded = 1024 + (FInputSpool != null ? FInputSpool.Length : 0);
        if (BytesNeeded > FInputStream.Length)
          BytesNeeded = (int)FInputStream.Length;

        if (BytesNeeded > (FInputSpool != null ? FInputSpool.Length : 0))
        {
          FInputStream.Seek(-BytesNeeded, SeekOrigin.End);
          ReadDataToSpool(BytesNeeded - (FInputSpool != null ? FInputSpool.Length : 0), true);
        }

        BytesNeeded = FInputSpool != null ? FInputSpool.Length : 0;

        // Scans backwards so the signature nearest the stream end wins. i is the last byte of a
        // four-byte window, and EndPos drops to 2 so windows are checked down to i = 3. Example:
        // after a fruitless first pass over 1024 bytes, FProcessedTailData is 1021; the next pass
        // holds 2048 bytes and starts at i = 1026, covering the 1024 new bytes plus three old
        // ones, so a signature across the boundary is still found.
        int EndPos = 3;
        int i = BytesNeeded - FProcessedTailData - 1;
        if (i >= EndPos)
        {
          EndPos--;
          do
          {
            uint temp = ZipUtils.BufferToUINT32(FInputSpool, i - 3);
            if (temp == 0x06054B50)
            {
              // The record body is parsed from the spool, starting just past the signature.
              FInputSpoolPosition = i + 1;
              FEndOfCentralDir = new TElZipEndOfCentralDirectory();
              FEndOfCentralDir.OnRead = new TSBZipReadEvent(OnSpoolRead);
              try
              {
                FEndOfCentralDir.Load(null);
                do
                  FEndOfCentralDir.DataAvailable();
                while (!FEndOfCentralDir.Loaded);
              }
              catch (Exception e)
              {
                // A true result from DefaultExceptionHandler means rethrow at once; otherwise the
                // half-loaded record is freed and error 1 lets the handler choose the backward
                // scan or a rethrow.
                if (SBUtils.Unit.SBUtilsCore.DefaultExceptionHandler(e))
                {
                  throw;
                }
                Object TempObj = FEndOfCentralDir;
                PInvoke.FreeAndNil(ref TempObj);
                FEndOfCentralDir = (TElZipEndOfCentralDirectory)TempObj;

                bool TryContinue = false;
                DoArchiveError(1, "Central directory locator corrupted or not found", ref TryContinue);
                if (TryContinue)
                {
                  SeekForCentralDirectory();
                  return;
                }

                throw;
              }
              // Position is computed from the stream end minus the record's BodySize.
              FEndOfCentralDir.Position = (ulong)(FInputStream.Length - (long)FEndOfCentralDir.BodySize);

              FCentralDirectoryAvailable = true;
              FNoCentralDirectorySize = false;

              // These all-ones values mark, in the ZIP format, that the real offset or count lives
              // in the Zip64 end record.
              if (FEndOfCentralDir.CentralDirOffset == 0xFFFFFFFF ||
                  FEndOfCentralDir.EntriesCount == 0xFFFF)
              {
                // The Zip64 locator is 20 bytes long and sits right before the end record, so at
                // least 20 bytes must precede it.
                if (FEndOfCentralDir.Position < 20)
                  throw new EElZipError("Invalid ZIP packet");

                // The spool is emptied so ReadUInt32 reads fresh bytes at the locator position
                // instead of leftover tail bytes.
                PInvoke.SetLength(ref FInputSpool, 0);
                FInputSpoolPosition = 0;
                FInputStream.Position = (long)(FEndOfCentralDir.Position - 20);
                ReadUInt32(ref FCurrentEntitySignature);
                if (FCurrentEntitySignature != 0x07064B50)
                {
                  bool TryContinue = false;
                  DoArchiveError(2, "Zip64 end of central directory locator record corrupted or not found", ref TryContinue);
                  if (TryContinue)
                  {
                    SeekForCentralDirectory();
                    return;
                  }

                  throw new EElZipFatalError("Unexpected packet signature");
                }

                TElZip64EndOfCentralDirectoryLocator Zip64EOCDL = new TElZip64EndOfCentralDirectoryLocator();
                Zip64EOCDL.OnRead = new TSBZipReadEvent(OnStreamRead);
                try
                {
                  Zip64EOCDL.Load(null);
                  do
                    Zip64EOCDL.DataAvailable();
                  while (!Zip64EOCDL.Loaded);

                  // The locator gives the Zip64 end record's offset; state 6 reads its signature
                  // there.
                  FInputStream.Position = (long)Zip64EOCDL.Offset;

                  object TempObj = Zip64EOCDL;
                  PInvoke.FreeAndNil(ref TempObj);
                  Zip64EOCDL = (TElZip64EndOfCentralDirectoryLocator)TempObj;
                }
                catch (Exception e)
                {
                  if (SBUtils.Unit.SBUtilsCore.DefaultExceptionHandler(e))
                  {
                    throw;
                  }
                  bool TryContinue = false;
                  DoArchiveError(2, "Zip64 end of central directory locator record corrupted or not found", ref TryContinue);
                  if (TryContinue)
                  {
                    SeekForCentralDirectory();
                    return;
                  }
                  throw new EElZipFatalError("Unexpected packet signature");
                }

                FProcessingState = 6;  // psReadingZip64EOCD;
                FZip64Format = true;
              }
              else
              {
                // Classic path: the central directory starts at the end record's offset, and the
                // spool is emptied so header reads start there.
                DoCentralDirectoryFound();

                FProcessingState = 2;  // psReadingCDHeader
                FZip64Format = false;

                FInputStream.Position = FEndOfCentralDir.CentralDirOffset;

                PInvoke.SetLength(ref FInputSpool, 0);
                FInputSpoolPosition = 0;
              }

              return;
            }

            i--;
          }
          while (i != EndPos);
        }
        
        // Marks all but the first three spooled bytes as scanned; those three are rescanned with
        // the next prepended chunk.
        FProcessedTailData = (FInputSpool != null ? FInputSpool.Length : 0) - 3;
        
        // Widening stops once the window is past 4096 bytes, which is the fifth pass at 5120, or
        // covers the whole stream; the handler then picks the backward scan or a fatal error.
        if (BytesNeeded > 4096 || BytesNeeded >= FInputStream.Length)
        {
          bool TryContinue = false;
          DoArchiveError(1, "Central directory locator corrupted or not found", ref TryContinue);
          if (TryContinue)
          {
            SeekForCentralDirectory();
            return;
          }
          throw new EElZipFatalError("Central directory locator corrupted or not found");
        }
      }
      
      else if (FProcessingState == /*psCDScSeeking*/9)
      {
        // Reads the next 4096 bytes before the FDroppedTailData already scanned, clamped so it
        // does not seek before the stream start.
        BytesNeeded = 4096 + (FInputSpool != null ? FInputSpool.Length : 0);
        if ((BytesNeeded + FDroppedTailData) > FInputStream.Length)
          BytesNeeded = (int)(FInputStream.Length - FDroppedTailData);

        if (BytesNeeded > (FInputSpool != null ? FInputSpool.Length : 0))
        {
          FInputStream.Seek(-BytesNeeded - FDroppedTailData, SeekOrigin.End);
          ReadDataToSpool(BytesNeeded - (FInputSpool != null ? FInputSpool.Length : 0), true);
        }

        BytesNeeded = FInputSpool != null ? FInputSpool.Length : 0;

        // Every central header signature in the spool is counted; as the scan runs backwards, the
        // last one recorded is the earliest in the stream. Its distance from the stream end is
        // FDroppedTailData + BytesNeeded - i + 3, because the spool starts that many bytes before
        // the end and the signature starts at spool index i - 3.
        int EndPos = 3;
        int i = BytesNeeded - 1;
        if (i >= EndPos)
        {
          EndPos--;
          do
          {
            uint temp = ZipUtils.BufferToUINT32(FInputSpool, i - 3);
            if (temp == 0x02014B50)
            {
              FLastCentralHeaderPosition = FDroppedTailData + BytesNeeded - i + 3;
              FCentralDirectoryEntriesFound++;
            }
            i--;
          }
          while (i != EndPos);
        }

        // The scan stops once it reaches more than 65541 bytes before the earliest header found,
        // or the stream start. With no header found the position is -1, so the limit becomes
        // 65540.
        bool Flag = (FDroppedTailData + BytesNeeded - 3 > FLastCentralHeaderPosition + 65541L) ||
          (BytesNeeded + FDroppedTailData >= FInputStream.Length);
        
        if (Flag)
        {
          if (FCentralDirectoryEntriesFound > 0)
          {
            // Turns the distance into the absolute offset of the earliest central header, used as
            // the directory start.
            FLastCentralHeaderPosition = FInputStream.Length - FLastCentralHeaderPosition;
            // More entries or a larger offset than the classic record holds switches to Zip64 with
            // built records; their directory size is left 0 and FNoCentralDirectorySize tells
            // state 2 to ignore it.
            FZip64Format = (FCentralDirectoryEntriesFound >= 65535 || FLastCentralHeaderPosition >= 4294967295);
            FEndOfCentralDir = new TElZipEndOfCentralDirectory();
            FNoCentralDirectorySize = true;
            if (!FZip64Format)
            {
              FEndOfCentralDir.EntriesCount = (uint)FCentralDirectoryEntriesFound;
              FEndOfCentralDir.CentralDirOffset = (uint)FLastCentralHeaderPosition;
              FEndOfCentralDir.CentralDirSize = 0;
            }
            else
            {
              FEndOfCentralDir.EntriesCount = 0xFFFF;
              FEndOfCentralDir.CentralDirOffset = 0xFFFFFFFF;
              FEndOfCentralDir.CentralDirSize = 0xFFFFFFFF;
              FZip64EndOfCentralDir = new TElZip64EndOfCentralDirectory();
              FZip64EndOfCentralDir.EntriesCount = (ulong)FCentralDirectoryEntriesFound;
              FZip64EndOfCentralDir.CentralDirOffset = (ulong)FLastCentralHeaderPosition;
              FZip64EndOfCentralDir.CentralDirSize = 0;
            }

            DoCentralDirectoryFound();

            FProcessingState = 2;  // psReadingCDHeader
            FInputStream.Position = FLastCentralHeaderPosition;
            PInvoke.SetLength(ref FInputSpool, 0);
            FInputSpoolPosition = 0;
            return;
          }
          else
          {
            // With no header found, continuing falls back to walking local headers from the stream
            // start.
            bool TryContinue = false;
            DoArchiveError(5, "Central directory not found", ref TryContinue);
            if (TryContinue)
            {
              FCentralDirectoryAvailable = false;
              PInvoke.SetLength(ref FInputSpool, 0);
              FInputSpoolPosition = 0;
              FInputStream.Seek(0, SeekOrigin.Begin);
              FProcessedTailData = 0;
              FProcessingState = 3; // psReadingLocalHeader
              return;
            }
            else
              throw new EElZipFatalError("Central directory not found");
          }
        }
        // Only the first three bytes stay, so a signature split between this chunk and the next
        // earlier one is still found, and no whole signature is counted twice.
        FDroppedTailData += (FInputSpool != null ? FInputSpool.Length : 0) - 3;
        PInvoke.SetLength(ref FInputSpool, 3);
      }
      
      else if (FProcessingState == /*psReadingCDHeader*/2)
      {
        // All expected central headers are read. For a compressed or encrypted directory the raw
        // reader comes back; the walk then ends if the directory size is unknown or the stream
        // sits exactly at the directory's end, and otherwise a directory signature record is
        // expected next.
        if ((this.CentralDirectoryEntriesCount >= 0) && ((long)FFileEntriesFound == this.CentralDirectoryEntriesCount))
        {
          if (this.CentralDirectoryCompressed || this.CentralDirectoryEncrypted)
          {
            FOnRead = FOriginalOnRead;
          }
          DoFileHeadersLoaded();
          if (FNoCentralDirectorySize || (FInputStream.Position == this.CentralDirectoryPosition + this.CentralDirectorySize))
          {
            FProcessed = true;
            DoCentralDirectoryProcessed();
          }
          else
          {
            FProcessingState = 8;   // psReadingCDSignature
            FSignatureRead = false;
          }
        }
        else
        {
          // Signature and header loading can span calls: a short read returns early and
          // FSignatureRead keeps the progress.
          if (!FSignatureRead)
          {
            if (!ReadUInt32(ref FCurrentEntitySignature))
              return;

            FSignatureRead = true;

            if (FCurrentEntitySignature != 0x02014B50)
              throw new EElZipError("Unexpected packet signature");


            FCurrentCentralHeader = new TElZipCentralFileHeader();
            // Decoded directory bytes have no stream offset, so Position is 0 there.
            if (!this.CentralDirectoryCompressed && !this.CentralDirectoryEncrypted)
            {
              FCurrentCentralHeader.Position = (ulong)(FInputStream.Position - 4);
            }
            else
            {
              FCurrentCentralHeader.Position = 0;
            }
            FCurrentCentralHeader.OnRead = FOnRead;
            FCurrentCentralHeader.Load(null);
          }

          FCurrentCentralHeader.DataAvailable();

          // The header is freed right after its event, so handlers should not keep the object.
          if (FCurrentCentralHeader.Loaded)
          {
            DoCentralFileHeaderLoaded(FCurrentCentralHeader);
            Object TempObj = FCurrentCentralHeader;
            PInvoke.FreeAndNil(ref TempObj);
            FCurrentCentralHeader = (TElZipCentralFileHeader)TempObj;
            FSignatureRead = false;

            FFileEntriesFound++;
          }
        }
      }
      
      else if (FProcessingState == /*psReadingLocalHeader*/3)
      {
        // Any signature other than a local file header, such as the start of the central
        // directory, ends the walk.
        if (!FSignatureRead)
        {
          if (!ReadUInt32(ref FCurrentEntitySignature))
            return;


          FSignatureRead = true;
          if (FCurrentEntitySignature != 0x04034B50)
          {
            DoFileHeadersLoaded();
            FProcessed = true;
            return;
          }

          FCurrentLocalHeader = new TElZipLocalFileHeader();
          FCurrentLocalHeader.Position = (ulong)(FInputStream.Position - 4);
          FCurrentLocalHeader.OnRead = FOnRead;

          FCurrentLocalHeader.Load(null);
        }

        FCurrentLocalHeader.DataAvailable();

        if (FCurrentLocalHeader.Loaded)
        {
          FCurrentLocalHeader.DataOffset = (ulong)FInputStream.Position;
          DoLocalFileHeaderLoaded(FCurrentLocalHeader);
          FProcessingState = 4; //psReadingData
          FSignatureRead = false;
        }
      }
      
      else if (FProcessingState == /*psReadingData*/4)
      {
        // The next signature is read from wherever the stream is left, so a data handler has to
        // leave it just past the file data.
        if (FCurrentLocalHeader == null)
          throw new EElZipError("Invalid data sequence");

        DoFileData(FCurrentLocalHeader);
        // A data descriptor, when the header says one follows, is loaded next through the same
        // reader; otherwise the header is freed and the next local header is read.
        if (FCurrentLocalHeader.DataDescriptorUsed)
        {
          FProcessingState = 5; //psReadingDataDescriptor
          FCurrentLocalHeader.DataDescriptor = new TElZipDataDescriptor();
          FCurrentLocalHeader.DataDescriptor.OnRead = FOnRead;
          FCurrentLocalHeader.DataDescriptor.Load(null);
        }
        else
        {
          FProcessingState = 3; //psReadingLocalHeader;
          FSignatureRead = false;
          Object TempObj = FCurrentLocalHeader;
          PInvoke.FreeAndNil(ref TempObj);
          FCurrentLocalHeader = (TElZipLocalFileHeader)TempObj;
        }
      }
      
      else if (FProcessingState == /*psReadingDataDescriptor*/5)
      {
        if (FCurrentLocalHeader == null)
          throw new EElZipError("Invalid data sequence");

        FCurrentLocalHeader.DataDescriptor.DataAvailable();
        if (FCurrentLocalHeader.DataDescriptor.Loaded)
        {
          DoDataDescriptorLoaded(FCurrentLocalHeader);
          FProcessingState = 3; //psReadingLocalHeader;
          FSignatureRead = false;
          Object TempObj = FCurrentLocalHeader;
          PInvoke.FreeAndNil(ref TempObj);
          FCurrentLocalHeader = (TElZipLocalFileHeader)TempObj;
        }
      }
      
      else if (FProcessingState == /*psReadingZip64EOCD*/6)
      {
        // The stream sits at the offset taken from the Zip64 locator.
        if (!FSignatureRead)
        {
          if (!ReadUInt32(ref FCurrentEntitySignature))
            return;

          FSignatureRead = true;

          if (FCurrentEntitySignature != 0x06064B50)
          {
            bool TryContinue = false;
            DoArchiveError(3, "Zip64 end of central directory record corrupted or not found", ref TryContinue);
            if (TryContinue)
            {
              SeekForCentralDirectory();
              return;
            }
            throw new EElZipError("Unexpected packet signature");
          }

          FZip64EndOfCentralDir = new TElZip64EndOfCentralDirectory();
          FZip64EndOfCentralDir.Position = (ulong)(FInputStream.Position - 4);
          FZip64EndOfCentralDir.OnRead = FOnRead;
          FZip64EndOfCentralDir.Load(null);
        }

        // Load errors are treated like a missing record: error 3, then the backward scan or a
        // rethrow.
        try
        {
          FZip64EndOfCentralDir.DataAvailable();
        }
        catch (Exception e)
        {
          if (SBUtils.Unit.SBUtilsCore.DefaultExceptionHandler(e))
          {
            throw;
          }
          bool TryContinue = false;
          DoArchiveError(3, "Zip64 end of central directory record corrupted or not found", ref TryContinue);
          if (TryContinue)
          {
            SeekForCentralDirectory();
            return;
          }
          throw;
        }

        if (FZip64EndOfCentralDir.Loaded)
        {
          DoCentralDirectoryFound();

          FInputStream.Position = (long)FZip64EndOfCentralDir.CentralDirOffset;
          FSignatureRead = false;
          // A compressed or encrypted directory is read through OnCentralDirectoryRead, with the
          // raw reader saved for it; the raw counter and decoded spool start empty.
          if (this.CentralDirectoryCompressed || this.CentralDirectoryEncrypted)
          {
            FOriginalOnRead = FOnRead;
            FOnRead = new TSBZipReadEvent(OnCentralDirectoryRead);
            FProcessedCentralDirData = 0;
            PInvoke.SetLength(ref FCentralDirSpool, 0);
            FProcessingState = 7; //  psProcessingCentralDirectory;
          }
          else
          {
            FProcessingState = 2; // psReadingCDHeader;
          }
        }
      }
      
      else if (FProcessingState == /*psProcessingCentralDirectory*/7)
      {
        // A central header found here is handed to state 2 with FSignatureRead still set, so state
        // 2 goes on loading it; an archive extra data record is loaded here first, then state 2
        // reads headers from scratch.
        if (!FSignatureRead)
        {
          if (!ReadUInt32(ref FCurrentEntitySignature))
            return;

          FSignatureRead = true;

          if (FCurrentEntitySignature == 0x02014B50)
          {
            FCurrentCentralHeader = new TElZipCentralFileHeader();
            FCurrentCentralHeader.Position = 0;
            FCurrentCentralHeader.OnRead = FOnRead;
            FCurrentCentralHeader.Load(null);
            FProcessingState = 2; // psReadingCDHeader;
            return;
          }
          else if (FCurrentEntitySignature != 0x08064B50)
            throw new EElZipError("Unexpected packet signature");

          FArchiveExtraData = new TElZipArchiveExtraData();
          FArchiveExtraData.Position = 0;
          FArchiveExtraData.OnRead = FOnRead;
          FArchiveExtraData.Load(null);
        }

        FArchiveExtraData.DataAvailable();

        if (FArchiveExtraData.Loaded)
        {
          FSignatureRead = false;
          FProcessingState = 2; // psReadingCDHeader;
        }
      }
      
      else if (FProcessingState == /*psReadingCDSignature*/8)
      {
        if (!FSignatureRead)
        {
          if (!ReadUInt32(ref FCurrentEntitySignature))
            return;

          FSignatureRead = true;
          if (FCurrentEntitySignature != 0x05054B50)
            throw new EElZipError("Unexpected packet signature");

          FCentralDirectorySignature = new TElZipCentralDirectorySignature();
          // Position is the stream position after the four signature bytes.
          FCentralDirectorySignature.Position = (ulong)FInputStream.Position;
          FCentralDirectorySignature.OnRead = FOnRead;
          FCentralDirectorySignature.Load(null);
        }

        FCentralDirectorySignature.DataAvailable();

        if (FCentralDirectorySignature.Loaded)
        {
          FProcessed = true;
          DoCentralDirectoryProcessed();
        }
      }
    }

    /// <summary>
    /// Each accessor combines or removes delegates on its backing field, so several handlers can
    /// attach; the Do methods call them in attach order, and OnArchiveError handlers all share one
    /// TryContinue, so the last handler's value counts.
    /// </summary>
    public event TSBZipLocalFileHeaderLoadedEvent OnLocalFileHeaderLoaded
    {
        add {
             this.FOnLocalFileHeaderLoaded
               = Delegate.Combine(this.FOnLocalFileHeaderLoaded, value)
                 as TSBZipLocalFileHeaderLoadedEvent;
          }
        remove {
             this.FOnLocalFileHeaderLoaded
               = Delegate.Remove(this.FOnLocalFileHeaderLoaded, value)
                 as TSBZipLocalFileHeaderLoadedEvent;
          }
    }

    public event TSBZipDataDescriptorLoadedEvent OnDataDescriptorLoaded
    {
      add {
           this.FOnDataDescriptorLoaded
             = Delegate.Combine(this.FOnDataDescriptorLoaded, value)
               as TSBZipDataDescriptorLoadedEvent;
        }
      remove {
           this.FOnDataDescriptorLoaded
             = Delegate.Remove(this.FOnDataDescriptorLoaded, value)
               as TSBZipDataDescriptorLoadedEvent;
        }
    }

    public event TSBZipCentralFileHeaderLoadedEvent OnCentralFileHeaderLoaded
    {
      add {
           this.FOnCentralFileHeaderLoaded
             = Delegate.Combine(this.FOnCentralFileHeaderLoaded, value)
               as TSBZipCentralFileHeaderLoadedEvent;
        }
      remove {
           this.FOnCentralFileHeaderLoaded
             = Delegate.Remove(this.FOnCentralFileHeaderLoaded, value)
               as TSBZipCentralFileHeaderLoadedEvent;
        }
    }

    public event TSBZipFileDataEvent OnFileData
    {
      add {
           this.FOnFileData
             = Delegate.Combine(this.FOnFileData, value)
               as TSBZipFileDataEvent;
        }
      remove {
           this.FOnFileData
             = Delegate.Remove(this.FOnFileData, value)
               as TSBZipFileDataEvent;
        }
    }

    public event TNotifyEvent OnFileHeadersLoaded
    {
      add {
           this.FOnFileHeadersLoaded
             = Delegate.Combine(this.FOnFileHeadersLoaded, value)
               as TNotifyEvent;
      }
      remove {
           this.FOnFileHeadersLoaded
             = Delegate.Remove(this.FOnFileHeadersLoaded, value)
               as TNotifyEvent;
      }
    }

    public event TNotifyEvent OnCentralDirectoryFound
    {
      add {
           this.FOnCentralDirectoryFound
             = Delegate.Combine(this.FOnCentralDirectoryFound, value)
               as TNotifyEvent;
      }
      remove {
           this.FOnCentralDirectoryFound
             = Delegate.Remove(this.FOnCentralDirectoryFound, value)
               as TNotifyEvent;
      }
    }

    public event TSBZipCentralDirectoryProcessEvent OnProcessCentralDirectory
    {
      add {
           this.FOnProcessCentralDirectory
             = Delegate.Combine(this.FOnProcessCentralDirectory, value)
               as TSBZipCentralDirectoryProcessEvent;
      }
      remove {
           this.FOnProcessCentralDirectory
             = Delegate.Remove(this.FOnProcessCentralDirectory, value)
               as TSBZipCentralDirectoryProcessEvent;
      }
    }

    public event TNotifyEvent OnCentralDirectoryProcessed
    {
      add {
           this.FOnCentralDirectoryProcessed
             = Delegate.Combine(this.FOnCentralDirectoryProcessed, value)
               as TNotifyEvent;
      }
      remove {
           this.FOnCentralDirectoryProcessed
             = Delegate.Remove(this.FOnCentralDirectoryProcessed, value)
               as TNotifyEvent;
      }
    }

    public event TSBZipArchiveErrorEvent OnArchiveError
    {
      add {
           this.FOnArchiveError
             = Delegate.Combine(this.FOnArchiveError, value)
               as TSBZipArchiveErrorEvent;
        }
      remove {
           this.FOnArchiveError
             = Delegate.Remove(this.FOnArchiveError, value)
               as TSBZipArchiveErrorEvent;
        }
    }

    /// <summary>
    /// Becomes true when the walk is complete, which is when DataAvailable calls can stop.
    /// </summary>
    public bool Processed
    {
      get
      {
        return FProcessed;
      }
    }

    public bool EndOfData
    {
      get
      {
        return FEndOfData;
      }
    }

    public bool CentralDirectoryCompressed
    {
      get { return GetCentralDirectoryCompressed(); }
    }

    public bool CentralDirectoryEncrypted
    {
      get { return GetCentralDirectoryEncrypted(); }
    }

    /// <summary>
    /// Read by Process, so a change affects only later runs.
    /// </summary>
    public bool UseCentralDirectory
    {
      get
      {
        return FUseCentralDirectory;
      }
      set
      {
        FUseCentralDirectory = value;
      }
    }

    public bool OnePass
    {
      get
      {
        return FOnePass;
      }
      set
      {
        FOnePass = value;
      }
    }

    public bool Zip64Format
    {
      get
      {
        return FZip64Format;
      }
    }

    public TElZipEndOfCentralDirectory EndOfCentralDir
    {
      get
      {
        return FEndOfCentralDir;
      }
    }

    public TElZip64EndOfCentralDirectory Zip64EndOfCentralDir
    {
      get
      {
        return FZip64EndOfCentralDir;
      }
    }

    public TElZipCentralDirectorySignature CentralDirectorySignature
    {
      get
      {
        return FCentralDirectorySignature;
      }
    }

    /// <summary>
    /// -1 until an end record exists; state 2 compares FFileEntriesFound against it.
    /// </summary>
    public long CentralDirectoryEntriesCount
    {
      get { return GetCentralDirectoryEntriesCount(); }
    }

    public long CentralDirectorySize
    {
      get { return GetCentralDirectorySize(); }
    }

    public long CentralDirectoryPosition
    {
      get { return GetCentralDirectoryPosition(); }
    }

    public TElZipArchiveExtraData ArchiveExtraData
    {
      get
      {
        return FArchiveExtraData;
      }
    }
  }
}
