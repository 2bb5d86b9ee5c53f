/*
 * Reads a gzip file. Open gets a work stream from the file-system adapter or from the caller, and
 * InternalOpen parses the header and the 8-byte trailer into FAttributes. Extract or CheckArchive
 * then run InternalExtract, which feeds the compressed body in 64 KiB blocks through one
 * decompressing unit and compares the CRC32 it produces with the trailer value. Output goes to a
 * file created through the adapter, to a caller stream, to a stream from OnExtractionStreamNeeded,
 * or nowhere when output is discarded. An existing target file, a failed file creation, a CRC
 * mismatch and other errors are passed to OnUserActionNeeded, and its numeric answer decides
 * whether to retry, skip, accept or fail. Open must run before extraction, because every later
 * step reads the body position, sizes and attributes it records.
 */
namespace SBArcGZip
{
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using SBUtils;
using SBStrUtils;
using SBTypes;
using SBArcBase;
using SBArcCommon;
using SBTar;
using SBChSConv;
using SBCustomFSAdapter;
using SBDiskFSAdapter;

    /// <summary>
    /// Only one entry is handled: the body starts at FBodyPos and runs up to the 8-byte trailer,
    /// and extraction state lives in fields that InternalExtract resets on each run.
    /// </summary>
    [ToolboxItem(true)]
    [PopulateAsyncMethods(true)]
    [ComVisible(true)]
    public class TElGZipReader : TElBaseArchive
    {
        protected internal bool FNewArchive;
        /// <summary>
        /// Offset of the first compressed byte, just past the variable-length header;
        /// InternalBeginExtraction seeks here before each pass.
        /// </summary>
        protected internal long FBodyPos;
        /// <summary>
        /// Stream length minus the header and the 8-byte trailer, e.g. a 100-byte file with a
        /// 20-byte header gives 72. It can be negative for a truncated file, which makes the
        /// extraction loop do nothing.
        /// </summary>
        protected internal long FCompressedSize;
        protected internal TElGZipFileAttributes FAttributes;

        protected internal byte[] FBuffer;
        /// <summary>
        /// Count of compressed bytes already fed to the decompressor; it is reset to 0 at the start
        /// of each pass and compared against FCompressedSize to end the loop.
        /// </summary>
        protected internal ulong FProcessed;
        protected internal bool FDiscardOutput;
        protected internal bool FIgnoreArchiveErrors;

        /// <summary>
        /// True only when the extraction stream was created here from FExtractionPath, so only such
        /// a stream is closed and freed after extraction.
        /// </summary>
        protected internal bool FOwnExtractionStream;
        protected internal string FExtractionPath;
        protected internal Stream FExtractionStream;
        protected internal uint FExtractionCRC;
        /// <summary>
        /// Set when the user chose to skip creating the output file; InternalExtract then leaves
        /// its loop without decompressing.
        /// </summary>
        protected internal bool FEndExtract;
        /// <summary>
        /// Set during CheckArchive when the computed CRC differs from the trailer; once set,
        /// further InternalExtract calls in the same check return at once.
        /// </summary>
        protected internal bool FArchiveCheckFailed;
        protected internal bool FCheckingArchive;

        protected internal string FFilenamesCharset;
        protected internal TPlConverter FFilenameToArchiveConverter;
        protected internal TPlConverter FFilenameFromArchiveConverter;

        protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
        protected internal TElCustomFileSystemAdapter FFileSystemAdapter;

        protected internal TSBGZipProgressEvent FOnProgress;
        protected internal TSBGZipExtractionStreamNeededEvent FOnExtractionStreamNeeded;
        protected internal TSBGZipUserActionNeededEvent FOnUserActionNeeded;
        protected internal TSBGZipArchiveErrorEvent FOnArchiveError;


        /// <summary>
        /// A null or empty value is ignored, so the previous charset and both converters stay as
        /// they were.
        /// </summary>
        protected internal void SetFilenamesCharset(string Value)
        {
            if (Value != null && Value.Length > 0)
            {
                FFilenamesCharset = Value;

                // Two converters are kept in opposite directions: names are encoded from UTF-16
                // into the archive charset on the way in, and decoded back on the way out.
                FFilenameToArchiveConverter.SrcCharsetName = "unicode";
                FFilenameToArchiveConverter.DstCharsetName = Value;

                FFilenameFromArchiveConverter.SrcCharsetName = Value;
                FFilenameFromArchiveConverter.DstCharsetName = "unicode";
            }
        }

        /// <summary>
        /// Returns an empty array for a null or empty name; otherwise the name's UTF-16 bytes are
        /// run through the to-archive converter.
        /// </summary>
        protected internal byte[] FilenameToBytes(string Filename)
        {
            if (Filename == null || Filename.Length == 0)
            {
                return SBUtils.__Global.EmptyArray();
            }
            else
            {
				byte[] UnicodeFilename = System.Text.Encoding.Unicode.GetBytes(Filename);
                byte[] ConvertedFilename;
                FFilenameToArchiveConverter.Convert(UnicodeFilename, out ConvertedFilename, 0);
				byte[] result = SBUtils.__Global.BytesOfAnsiString(ConvertedFilename);
                SBUtils.__Global.ReleaseString(ref ConvertedFilename);
                SBUtils.__Global.ReleaseString(ref UnicodeFilename);
                return result;
            }
        }

        /// <summary>
        /// Reverses FilenameToBytes: the raw archive bytes go through the from-archive converter
        /// and the output is decoded as UTF-16. It is used for both the stored file name and the
        /// comment.
        /// </summary>
        protected internal string FilenameFromBytes(byte[] Filename)
        {
			byte[] ConvertedFilename = null;

            if (Filename == null || Filename.Length == 0)
            {
                return "";
            }
            else
            {
                FFilenameFromArchiveConverter.Convert(SBUtils.__Global.AnsiStringOfBytes(Filename), out ConvertedFilename, 0);
                string result = Encoding.Unicode.GetString(SBUtils.__Global.BytesOfAnsiString(ConvertedFilename), 0, ConvertedFilename == null ? 0 : ConvertedFilename.Length);
                SBUtils.__Global.ReleaseString(ref ConvertedFilename);
                SBUtils.__Global.ReleaseString(ref ConvertedFilename);
                return result;
            }
        }

        /// <summary>
        /// With a handler attached, the handler alone decides TryContinue; otherwise the
        /// IgnoreArchiveErrors setting is used, which the constructor sets to true.
        /// </summary>
        protected internal void GZipArchiveError(Object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue)
        {
            if (FOnArchiveError != null)
            {
                FOnArchiveError(Sender, ErrorCode, ErrorMessage, ref TryContinue);
            }
            else
            {
                TryContinue = FIgnoreArchiveErrors;
            }
        }

        /// <summary>
        /// Parses the gzip header in field order and then reads the trailer from the end of the
        /// stream. It leaves the position at 0, so callers must not assume the stream is positioned
        /// at the body.
        /// </summary>
        protected internal void InternalOpen()
        {
            TElGZipReader Self = this;
            byte[] Header = new byte[4];

            FWorkStream.Position = 0;

            SBUtils.__Global.SetLength(ref Header, 4);
            FWorkStream.Read(Header, 0, 4);

            // These are the two gzip magic bytes; any other start aborts the open with a fatal
            // error before FAttributes is created.
            if ((Header[0] != 0x1F) || (Header[1] != 0x8B))
            {
                throw new EElGZipFatalError("Invalid gzip header");
            }

            FAttributes = new TElGZipFileAttributes();
			
            // The fourth header byte holds the flag bits that the Has* checks below rely on, so it
            // must be stored before any optional field is read.
            FAttributes.Flag = Header[3];

            FWorkStream.Read(Header, 0, 4);
            // The next four bytes are the modification time, read as Unix seconds.
            FAttributes.ModifyTime = SBUtils.__Global.UnixTimeToDateTime(SBArcCommon.__Global.BytesToDec(SBArcCommon.__Global.TruncArray(Header)));

            SBUtils.__Global.SetLength(ref Header, 2);
            FWorkStream.Read(Header, 0, 2);
            // The extra-flags byte and the operating-system byte follow the time.
            FAttributes.ExtraFlag = Header[0];
            FAttributes.FileSystemCode = Header[1];

            // An optional extra field is stored as a 2-byte length followed by that many bytes,
            // and the buffer is resized to the length before it is read.
            if (FAttributes.HasExtra)
            {
                SBUtils.__Global.SetLength(ref Header, 2);
                FWorkStream.Read(Header, 0, 2);
            
                long Len = SBArcCommon.__Global.BytesToDec(SBArcCommon.__Global.TruncArray(Header));

                SBUtils.__Global.SetLength(ref Header, (int)Len);
                FWorkStream.Read(Header, 0, (int)Len);
                FAttributes.ExtraField = SBUtils.__Global.CloneArray(Header);
            }

            // The file name is zero-terminated of unknown length, so it is read one byte at a
            // time, growing the buffer, until a 0 byte arrives.
            if (FAttributes.HasName)
            {
                SBUtils.__Global.SetLength(ref Header, 0);
                do
                {
                    SBUtils.__Global.SetLength(ref Header, SBUtils.__Global.GetLength(Header) + 1);
                    FWorkStream.Read(Header, SBUtils.__Global.GetLength(Header) - 1, 1);
                } 
                while (!(Header[SBUtils.__Global.GetLength(Header) - 1] == 0));

                FAttributes.FileName = FilenameFromBytes(SBArcCommon.__Global.TruncArray(Header));
            }

            // The comment uses the same zero-terminated layout as the name and is decoded with the
            // same converter.
            if (FAttributes.HasComment)
            {
                SBUtils.__Global.SetLength(ref Header, 0);
                do
                {
                    SBUtils.__Global.SetLength(ref Header, SBUtils.__Global.GetLength(Header) + 1);
                    FWorkStream.Read(Header, SBUtils.__Global.GetLength(Header) - 1, 1);
                } 
                while (!(Header[SBUtils.__Global.GetLength(Header) - 1] == 0));

                FAttributes.Comment = FilenameFromBytes(SBArcCommon.__Global.TruncArray(Header));
            }

            // An optional 2-byte header CRC is the last header field, so after it the stream sits
            // at the first compressed byte.
            if (FAttributes.HasCRC)
            {
                SBUtils.__Global.SetLength(ref Header, 2);
                FWorkStream.Read(Header, 0, 2);
                FAttributes.CRC16 = (uint)SBArcCommon.__Global.BytesToDec(SBArcCommon.__Global.TruncArray(Header));
            }

            FBodyPos = FWorkStream.Position;
            // The 8 bytes subtracted are the trailer, which gzip defines as a 4-byte CRC32
            // followed by the 4-byte uncompressed size.
            FCompressedSize = FWorkStream.Length - FWorkStream.Position - 8;

            // Seeking relative to the end requires a seekable work stream.
            FWorkStream.Seek(-8L, SeekOrigin.End);

            SBUtils.__Global.SetLength(ref Header, 4);
            FWorkStream.Read(Header, 0, 4);
            FAttributes.CRC32 = (uint)SBArcCommon.__Global.BytesToDec(SBArcCommon.__Global.TruncArray(Header));

            FWorkStream.Read(Header, 0, 4);
            // Per gzip, this size is the uncompressed length modulo 2^32, so inputs of 4 GiB or
            // more report a wrapped value.
            FAttributes.FileSize = SBArcCommon.__Global.BytesToDec(SBArcCommon.__Global.TruncArray(Header));

            FWorkStream.Position = 0;
        }

        protected internal void ClearProcessingUnits()
        {
            FProcessingUnits.Clear();
        }

        /// <summary>
        /// Builds the single decompressing unit and points it at the current extraction stream; it
        /// must run after the stream has been chosen.
        /// </summary>
        protected internal void CreateExtractionProcessingUnits()
        {
            TElGZipReader Self = this;
            Self.ClearProcessingUnits();
			FProcessingUnits.Add(null);
            FProcessingUnits[0] = new TElGZipDecompressingUnit();
            (FProcessingUnits[0] as TElGZipDecompressingUnit).OutputStream = FExtractionStream;
            // Each unit is initialized after all units are in place, so every unit starts with its
            // output already set.
            for (int i = 0; i < FProcessingUnits.Count; i++)
            {
                (FProcessingUnits[i] as TElGZipDecompressingUnit).InitializeProcessing();
            }
        }

        /// <summary>
        /// The output stream is resolved first, because the user may choose to skip the file. In
        /// that case FEndExtract is set and nothing is seeked or created.
        /// </summary>
        protected internal void InternalBeginExtraction(bool Discard)
        {
            TElGZipReader Self = this;

            if (!Discard)
            {
                Self.DoExtractionStreamNeeded(ref FExtractionStream);
                if (FEndExtract)
                {
                    return;
                }
                if (FExtractionStream == null)
                {
                    throw new EElGZipError("No output stream");
                }
            }

            FWorkStream.Position = FBodyPos;
            Self.CreateExtractionProcessingUnits();
            // When discarding, the unit's output is cleared after creation, so data is still
            // decompressed and checksummed but not written.
            if (Discard)
            {
                (FProcessingUnits[FProcessingUnits.Count - 1] as TElGZipDecompressingUnit).OutputStream = null;
            }
            FProcessed = 0;

            // Matches the largest block InternalUpdateExtraction reads.
            SBUtils.__Global.SetLength(ref FBuffer, 65536);
        }

        /// <summary>
        /// Processes one block. The read size is capped at the remaining compressed bytes, e.g.
        /// with 100000 compressed and 65536 processed it reads 34464.
        /// </summary>
        protected internal void InternalUpdateExtraction()
        {
            TElGZipReader Self = this;
            bool Cancel = false;
            int Size = 65536;
            if (Size > FCompressedSize - (long)FProcessed)
            {
                Size = (int)(FCompressedSize - (long)FProcessed);
            }

            // Read may return fewer bytes than asked, so Size is replaced by the actual count.
            // Zero bytes before FCompressedSize is reached means the body is truncated.
            Size = FWorkStream.Read(FBuffer, 0, Size);
            if (Size == 0)
                throw new EElGZipFatalError("Unexpected end of file data");
            // Size is passed by reference, and the value left after ProcessBlock is what is added
            // to FProcessed.
            try
            {
                (FProcessingUnits[0] as TElGZipDecompressingUnit).ProcessBlock(FBuffer, 0, ref Size);
            }
            catch (Exception)
            {
                throw;
            }
            FProcessed = (ulong)((long)FProcessed + Size);
            // Progress is reported in compressed bytes against FCompressedSize; a handler that
            // sets Cancel aborts with a cancellation error.
            Self.DoProgress(FProcessed, (ulong)FCompressedSize, ref Cancel);
            if (Cancel)
            {
                throw new EElGZipOperationCancelledError("Synchronous operation has been cancelled");
            }
        }

        /// <summary>
        /// Finalizing flushes the decompressor, and only after that is the unit's CRC32 complete
        /// and copied for comparison with the trailer.
        /// </summary>
        protected internal void InternalFinishExtraction()
        {
            (FProcessingUnits[0] as TElGZipDecompressingUnit).FinalizeProcessing();
            FExtractionCRC = (FProcessingUnits[0] as TElGZipDecompressingUnit).CRC32;
        }


        /// <summary>
        /// Runs one full pass, repeated while Retry is true: begin, feed blocks until FProcessed
        /// reaches FCompressedSize, finish, then compare CRCs. Cancellation and fatal errors always
        /// propagate. Other exceptions go to DefaultExceptionHandler and then to the user, where
        /// 4099 retries, 4097 stops quietly, and anything else, including the default 4098,
        /// rethrows.
        /// </summary>
        protected internal void InternalExtract()
        {
            TElGZipReader Self = this;
            bool Cancel = false;
            int Action = 0;
            FEndExtract = false;

            // Keeps a check that has already failed from decompressing again.
            if (FCheckingArchive && FArchiveCheckFailed)
            {
                return;
            }

            bool Retry;
            do
            {
				try
                {
                    // Retry starts true so that an exception caught below can fall through to
                    // another pass when the user asks for one.
                    Retry = true;
                    try
                    {
                        Self.InternalBeginExtraction(FDiscardOutput);
                        if (FEndExtract)
                        {
                            // The user skipped the output file; breaking here still runs the
                            // finally block, which clears the units.
                            break;
                        }
                        while (FCompressedSize >= 0 && FProcessed < (ulong)FCompressedSize)
                        {
                            Self.InternalUpdateExtraction();
                        }
                        Self.InternalFinishExtraction();
                        
                    }
                    finally
                    {
                        {
                            // Units are cleared and an owned output file is closed even when
                            // decompression fails, so a retry starts from a fresh unit and a new
                            // stream.
                            Self.ClearProcessingUnits();
                            if (FOwnExtractionStream && (FExtractionStream != null))
                            {
                                FExtractionStream.Close();
                                object __tempObject26 = FExtractionStream;
                                SBUtils.__Global.FreeAndNil(ref __tempObject26);
                                FExtractionStream = (Stream)__tempObject26;
                            }

                        }
                    }

                    Retry = false;
                    // On a mismatch during CheckArchive the failure is recorded without asking the
                    // user. Otherwise 4099 runs the whole pass again, 4097 accepts the data, and
                    // any other answer, including the default 4098, raises a fatal error.
                    if (true && ((FExtractionCRC != FAttributes.CRC32)))
                    {
                        if (FCheckingArchive)
                        {
                            FArchiveCheckFailed = true;
                            break;
                        }
                        else
                        {
                            Self.DoUserActionNeeded(4102, "CRC mismatch", ref Action);
                            if (Action == 4099)
                            {
                                Retry = true;
                            }
                            else if (Action != 4097)
                            {
                                throw new EElGZipFatalError("CRC mismatch");
                            }

                        }
                    }
                }
                catch (EElGZipOperationCancelledError)
                {
                    throw;
                }
                catch (EElGZipFatalError)
                {
                    throw;
                }
                catch (Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                    {
                        throw;
                    }
                    else
					{
						{
							Self.DoUserActionNeeded(4097, E.Message, ref Action);
							if (Action == 4099)
							{
								Retry = true;
							}
							else if (Action == 4097)
							{
								Retry = false;
							}
							else
							{
								throw;
							}
						}
                    }
                }
            } 
            while (Retry);

        }


        /// <summary>
        /// Opens the output file through the current adapter and asks the user when the file exists
        /// or cannot be created. A null result with FEndExtract set means skip.
        /// </summary>
        protected internal Stream CreateExtractionFile(string Path)
        {
            TElGZipReader Self = this;
            int Action = 0;
            TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();

            if (FSAdapter.FileExists(Path))
            {
                // For an existing file, the default answer 4098 cancels the operation, 4097 or
                // 4100 skips it, 4099 goes on to open the file, and any other value is fatal.
                Self.DoUserActionNeeded(4098, "File already exists", ref Action);
                if (Action == 4098)
                {
                    throw new EElGZipOperationCancelledError("File already exists");
                }
                else if ((Action == 4097) || (Action == 4100))
                {
                    FEndExtract = true;
                    return null;
                }
                else if (Action != 4099)
                {
                    throw new EElGZipFatalError("Invalid action requested");
                }
            }

            {
                Stream Result = null;
                bool OldRetry = false;
                bool Retry;
                do
                {
                    try
                    {
                        // The adapter reports failure through a nonzero code, which is turned into
                        // an exception so that the catch below asks the user.
                        int Code = FSAdapter.GetFileStream(Path, 4u, TSBFileShareMode.ssmExclusive, ref Result);
                        if (Code != 0)
                        {
                            SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Code, Path);
                        }
                    }
                    catch (Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                        {
                            throw;
                        }
                        else
                        {
                            // After a failed open, 4098 (the default) sets OldRetry, 4097 or 4100
                            // skips the file, 4099 leaves OldRetry false, and other values are
                            // fatal.
                            Self.DoUserActionNeeded(4099, "Cannot create file", ref Action);
                            if (Action == 4098)
                            {
                                OldRetry = true;
                            }
                            else if ((Action == 4097) || (Action == 4100))
                            {
                                FEndExtract = true;
                                return null;
                            }
                            else if (Action != 4099)
                            {
                                throw new EElGZipFatalError("Invalid action requested");
                            }
                        }
                    }

                    
					// The loop repeats while Retry is false, that is, while no stream was obtained
					// and OldRetry is false. So answer 4099 tries the open again, and 4098 leaves
					// the loop with a null result that raises the fatal error below.
					Retry = (Result == null ? OldRetry : true);
                }
				while (!Retry);



                if (Result == null)
                {
                    throw new EElGZipFatalError("Cannot create file");
                }

                return Result;
            }
        }

        /// <summary>
        /// When called from InternalBeginExtraction the parameter is FExtractionStream itself, so
        /// assigning null clears the field. The stream comes from, in order, the one already set by
        /// Extract(Stream), a file at FExtractionPath, or the OnExtractionStreamNeeded handler; if
        /// none applies it stays null and the caller raises "No output stream".
        /// </summary>
        protected internal void DoExtractionStreamNeeded(ref Stream Stream)
        {
            TElGZipReader Self = this;
            if (FDiscardOutput)
            {
                return;
            }
            if (FExtractionStream != null)
            {
                FOwnExtractionStream = false;
            }
            else
            {
                Stream = null;

				if (FExtractionPath != null && FExtractionPath.Length > 0)
                {
                    FExtractionStream = Self.CreateExtractionFile(FExtractionPath);
                    if (FEndExtract)
                    {
                        return;
                    }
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
            // Cancel is reset on each call, so only the current handler's answer counts.
            Cancel = false;
            if (FOnProgress != null)
            {
                FOnProgress(this, Processed, Total, ref Cancel);
            }
        }

        protected internal void DoUserActionNeeded(int ForEvent, string Description, ref int UserAction)
        {
            // Without a handler the answer is 4098, which the callers treat as cancel at an
            // existing file and as failure elsewhere.
            UserAction = 4098;
            if (FOnUserActionNeeded != null)
            {
                FOnUserActionNeeded(this, ForEvent, Description, ref UserAction);
            }
        }


// -------------------------- VFS implementation ---------------------------------

        protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
        {
            // A user-assigned adapter takes precedence; otherwise the disk adapter created in the
            // constructor is used.
            if (FFileSystemAdapter == null)
            {
                return FDefaultFSAdapter;
            }
            else
            {
                return FFileSystemAdapter;
            }
        }
        
        protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
        {
            // The adapter is only stored; Destroy drops the reference without freeing it.
            FFileSystemAdapter = Value;
        }


        /// <summary>
        /// Sets defaults: archive errors are ignored, the output is not discarded, a disk adapter
        /// serves file access, and file names use the Windows-1251 charset.
        /// </summary>
        public TElGZipReader(TSBComponentBase AOwner)
            : base(AOwner)
        {
            TElGZipReader Self = this;
            FFileSystemAdapter = null;

            FWorkStream = null;
            FDiscardOutput = false;
            FOwnStream = false;
            FOpened = false;
            FIsReadOnly = false;
            FOnProgress = null;

            FProcessingUnits = new TSBDisposableObjectList();

            FDefaultFSAdapter = new TElDiskFileSystemAdapter();

            FAttributes = null;
            FCompressedSize = 0;
            FIgnoreArchiveErrors = true;

            FExtractionPath = "";
            FExtractionStream = null;
            FOnExtractionStreamNeeded = null;
            FOnUserActionNeeded = null;

            FCheckingArchive = false;
            FArchiveCheckFailed = false;

            FFilenameToArchiveConverter = new TPlConverter();
            FFilenameFromArchiveConverter = new TPlConverter();

            // Set through the property so that both converters receive their charset names.
            Self.FilenamesCharset = "Windows-1251";
        }

        public TElGZipReader()
            :this(null)
        {}

        /// <summary>
        /// Closes an open archive first, then frees the units, the default adapter and both
        /// converters. The extraction stream is only dropped here, not closed.
        /// </summary>
        public override void Destroy()
        {
            TElGZipReader Self = this;
            if (Self.Opened)
            {
                Close();
            }


                        object __tempObject27 = FProcessingUnits;
            SBUtils.__Global.FreeAndNil(ref __tempObject27);
            FProcessingUnits = (TSBDisposableObjectList)__tempObject27;


                        __tempObject27 = FDefaultFSAdapter;
            SBUtils.__Global.FreeAndNil(ref __tempObject27);
            FDefaultFSAdapter = (TElCustomFileSystemAdapter)__tempObject27;


            __tempObject27 = FFilenameToArchiveConverter;
            SBUtils.__Global.FreeAndNil(ref __tempObject27);
            FFilenameToArchiveConverter = (TPlConverter)__tempObject27;


            __tempObject27 = FFilenameFromArchiveConverter;
            SBUtils.__Global.FreeAndNil(ref __tempObject27);
            FFilenameFromArchiveConverter = (TPlConverter)__tempObject27;


            SBUtils.__Global.ReleaseString(ref FFilenamesCharset);
            SBUtils.__Global.ReleaseArray(ref FBuffer);
            SBUtils.__Global.ReleaseString(ref FExtractionPath);
            

            FFileSystemAdapter = null;


            FExtractionStream = null;
            base.Destroy();
        }

        /// <summary>
        /// The license key and package are checked before any file access.
        /// </summary>
        public override void Open(string FileName, bool ReadOnly)
        {
            TElGZipReader Self = this;
            SBUtils.__Global.CheckLicenseKey(11);
            if (!(SBUtils.__Global.SwSPackageIncluded(6)))
            {
                throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            if ((1 - SBUtils.__Global.GetTimeLen()) != 0)
            {
                SBArcBase.__Global.TickCounter();
            }


            TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            int Code;
            // A read-only open and a writable open ask the adapter for different access modes and
            // share modes; a nonzero code becomes an exception.
            if (ReadOnly)
            {
                Code = FSAdapter.GetFileStream(FileName, 1u, TSBFileShareMode.ssmDenyWrite, ref FWorkStream);
                if (Code != 0)
                {
                    SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Code, FileName);
                }

            }
            else
            {
                Code = FSAdapter.GetFileStream(FileName, 3u, TSBFileShareMode.ssmExclusive, ref FWorkStream);
                if (Code != 0)
                {
                    SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Code, FileName);
                }

            }

            FIsReadOnly = ReadOnly;
            FOwnStream = true;

            // If header parsing fails, the stream just opened is closed and freed before
            // rethrowing, and the reader stays not opened.
            try
            {
                Self.InternalOpen();
                FOpened = true;
            }
            catch (Exception)
            {
                FWorkStream.Close();
                object __tempObject28 = FWorkStream;
                SBUtils.__Global.FreeAndNil(ref __tempObject28);
                FWorkStream = (Stream)__tempObject28;
                throw;
            }
        }

        /// <summary>
        /// The caller keeps ownership of this stream: FOwnStream is false, so Close will not close
        /// it, and it is not released if InternalOpen throws.
        /// </summary>
        public override void Open(Stream Stream)
        {
            TElGZipReader Self = this;
            SBUtils.__Global.CheckLicenseKey(11);
            if (!(SBUtils.__Global.SwSPackageIncluded(6)))
            {
                throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            if ((1 - SBUtils.__Global.GetTimeLen()) != 0)
            {
                SBArcBase.__Global.TickCounter();
            }
            FWorkStream = Stream;
            FIsReadOnly = false;
            FOwnStream = false;

            Self.InternalOpen();
            FOpened = true;
        }

        /// <summary>
        /// Does nothing unless opened. It closes the work stream only when this reader opened it,
        /// frees the parsed attributes, and asks the adapter to close every file it holds.
        /// </summary>
        public override void Close()
        {
            TElGZipReader Self = this;
            if (!(FOpened))
            {
                return;
            }

            if (FOwnStream)
            {
                FWorkStream.Close();
                FWorkStream = null;
                FOwnStream = false;
            }



            object __tempObject29 = FAttributes;
            SBUtils.__Global.FreeAndNil(ref __tempObject29);
            FAttributes = (TElGZipFileAttributes)__tempObject29;

            FOpened = false;

            Self.CurrentFSAdapter().CloseAllFiles();
        }

        /// <summary>
        /// Builds FExtractionPath from the two arguments before running InternalExtract. With only
        /// OutputPath, the name stored in the archive is appended and must stay inside OutputPath.
        /// With neither argument, the path is empty and output comes from the event or is
        /// discarded.
        /// </summary>
        public void Extract(string OutputPath = "", string OutputFile = "")
        {
            TElGZipReader Self = this;
            SBUtils.__Global.CheckLicenseKey(11);
            if (!(SBUtils.__Global.SwSPackageIncluded(6)))
            {
                throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            if (FNewArchive)
            {
                throw new EElGZipError("Can't extract from new archive");
            }
            
            // A stream left from an earlier Extract(Stream) call is cleared so it is not reused as
            // the output.
            FExtractionStream = null;


			if (OutputPath != null && OutputPath.Length > 0)
            {
								if (OutputFile != null && OutputFile.Length > 0)
                {
                    FExtractionPath = SBStrUtils.__Global.PathConcatenate(OutputPath, OutputFile);
                }
                else
                {
                    FExtractionPath = SBStrUtils.__Global.PathConcatenate(OutputPath, FAttributes.FileName);
                    // A stored name that resolves outside OutputPath, for example through ".."
                    // segments, is rejected before any file is created.
                    if (!IsPathInsideFolder(OutputPath, FExtractionPath))
                    {
                        throw new EElGZipFatalError("Invalid file name in archive");
                    }
                }

                // The result must name a file, not an existing directory.
                if (SBStrUtils.__Global.PathIsDirectory(FExtractionPath))
                {
                    throw new EElGZipFatalError("Not correctly set output file");
                }
            }
            else
            {
				if (OutputFile != null && OutputFile.Length > 0)
                {
                    FExtractionPath = OutputFile;
                    if (SBStrUtils.__Global.PathIsDirectory(FExtractionPath))
                    {
                        throw new EElGZipFatalError("Not correctly set output file");
                    }
                }
                else
                {
                    FExtractionPath = "";
                }
            }

            Self.InternalExtract();
        }

        /// <summary>
        /// Both paths are made absolute and the base is given a trailing separator before a
        /// case-insensitive prefix test. For example, base "out" would otherwise match "out2\x",
        /// but "…\out\" does not.
        /// </summary>
        private static bool IsPathInsideFolder(string BasePath, string TargetPath)
        {
            string FullBase = Path.GetFullPath(BasePath);
            string FullTarget = Path.GetFullPath(TargetPath);
            if (!FullBase.EndsWith(Path.DirectorySeparatorChar.ToString()) && !FullBase.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                FullBase += Path.DirectorySeparatorChar;
            }
            return FullTarget.StartsWith(FullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The given stream is used as output and is not owned, so it is not closed after
        /// extraction.
        /// </summary>
        public void Extract(Stream Stream)
        {
            TElGZipReader Self = this;
            SBUtils.__Global.CheckLicenseKey(11);
            if (!(SBUtils.__Global.SwSPackageIncluded(6)))
            {
                throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            
            if (FNewArchive)
            {
                throw new EElGZipError("Can't extract from new archive");
            }

            FExtractionStream = Stream;
            FExtractionPath = "";

            Self.InternalExtract();
        }

        /// <summary>
        /// Runs a discarding extraction and returns false on a CRC mismatch or on an exception that
        /// DefaultExceptionHandler does not rethrow. The finally block restores the caller's
        /// discard setting and ends check mode on every path.
        /// </summary>
        public bool CheckArchive()
        {
            TElGZipReader Self = this;
            FCheckingArchive = true;
            FArchiveCheckFailed = false;

            bool SavedDiscardOutput = FDiscardOutput;
            FDiscardOutput = true;

            bool Result;
            try
            {
                // Empty arguments leave FExtractionPath empty, and with discard on, no output
                // stream is requested.
                Self.Extract("", "");
                Result = !(FArchiveCheckFailed);
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                {
                    throw;
                }
                Result = false;
            }
            finally
            {
                FCheckingArchive = false;
                FDiscardOutput = SavedDiscardOutput;
            }

            return Result;
        }

		public long CompressedSize { get { return FCompressedSize; } }
        public TElGZipFileAttributes Attributes { get { return FAttributes; } }

        public bool IgnoreArchiveErrors { get { return FIgnoreArchiveErrors; } set { FIgnoreArchiveErrors = value; } }
        /// <summary>
        /// The setter routes through SetFilenamesCharset, so assigning an empty string leaves the
        /// current charset in place.
        /// </summary>
        public string FilenamesCharset { get { return FFilenamesCharset; } set { TElGZipReader Self = this; Self.SetFilenamesCharset(value); } }

        public event TSBGZipExtractionStreamNeededEvent OnExtractionStreamNeeded 
        { 
            add
            {
                // Handlers are combined, so several subscribers may attach. For ref-parameter
                // events, the value left by the last handler is the one the reader sees.
                FOnExtractionStreamNeeded = (TSBGZipExtractionStreamNeededEvent)(TSBGZipExtractionStreamNeededEvent) Delegate.Combine(FOnExtractionStreamNeeded, value); 
            }
            remove
            {
                FOnExtractionStreamNeeded = (TSBGZipExtractionStreamNeededEvent)(TSBGZipExtractionStreamNeededEvent) Delegate.Remove(FOnExtractionStreamNeeded, value); 
            }

		}
        public event TSBGZipProgressEvent OnProgress       
        { 
            add
            {
                FOnProgress = (TSBGZipProgressEvent)(TSBGZipProgressEvent) Delegate.Combine(FOnProgress, value); 
            }
            remove
            {
                FOnProgress = (TSBGZipProgressEvent)(TSBGZipProgressEvent) Delegate.Remove(FOnProgress, value); 
            }

		}
		public TElCustomFileSystemAdapter FileSystemAdapter { get { return FFileSystemAdapter; } set { TElGZipReader Self = this; Self.SetFileSystemAdapter(value); } }
        public event TSBGZipUserActionNeededEvent OnUserActionNeeded 
        { 
            add
            {
                FOnUserActionNeeded = (TSBGZipUserActionNeededEvent)(TSBGZipUserActionNeededEvent) Delegate.Combine(FOnUserActionNeeded, value); 
            }
            remove
            {
                FOnUserActionNeeded = (TSBGZipUserActionNeededEvent)(TSBGZipUserActionNeededEvent) Delegate.Remove(FOnUserActionNeeded, value); 
            }

		}
        public event TSBGZipArchiveErrorEvent OnArchiveError 
        { 
            add
            {
                FOnArchiveError = (TSBGZipArchiveErrorEvent)(TSBGZipArchiveErrorEvent) Delegate.Combine(FOnArchiveError, value); 
            }
            remove
            {
                FOnArchiveError = (TSBGZipArchiveErrorEvent)(TSBGZipArchiveErrorEvent) Delegate.Remove(FOnArchiveError, value); 
            }

        }
		
		/// <summary>
		/// Returns the shared MetaClass instance that describes and creates this reader type.
		/// </summary>
		public override TElBaseArchive.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }
        public class MetaClass : TElBaseArchive.MetaClass
        {
            /// <summary>
            /// A single static instance is shared by all readers and exposed through Instance.
            /// </summary>
            internal static readonly MetaClass fInstance = new MetaClass();

            public MetaClass()
                :base()
            {}

            public static MetaClass Instance { get { return fInstance; } }
            public override Type ActualType { get { return typeof(TElGZipReader); } }

            #region Constructors

			/// <summary>
			/// Creates a reader with the given owner, through the same constructor as direct
			/// construction.
			/// </summary>
			public override object @new(TSBComponentBase AOwner)
			{
				return new TElGZipReader(AOwner);
			}

            public object @new()
            {
                return new TElGZipReader();
            }


            #endregion

        }
	}
}
