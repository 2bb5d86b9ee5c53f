/*
 * Builds tar archives from files, directories, streams and byte buffers, optionally wrapped in
 * gzip or bzip2, and can rewrite an archive that the inherited reader opened. The Add,
 * AddDirContents and MakeDir overloads only build the entry tree; file and caller data are copied
 * into a memory stream owned by each entry, and nothing reaches the output until a compression
 * pass runs. A pass renders the whole uncompressed tar image into the memory stream
 * FOutputTempStream. It first copies entries already stored in the source archive, then encodes
 * pending entries, and only at the finish writes that image, wrapped if requested, to the output
 * at the recorded start offset. FCompressing enforces call order: Compress and BeginCompression
 * refuse to start while it is set, and UpdateCompression and EndCompression require it. Events let
 * the host supply entry data, skip stored entries, or decline the gzip or bzip2 wrapping.
 */
using System;

namespace SBArcTar
{
    [SBTypes.PopulateAsyncMethodsAttribute(true)]
    [System.ComponentModel.ToolboxItem(true)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class TElTarWriter : SBArcTar.TElTarReader
    {
        /// <summary>
        /// Set while a compression pass is open. Compress clears it in a finally block,
        /// BeginCompression clears it only when setup throws, and EndCompression clears it last.
        /// Destroy, CreateArchive and Close call EndCompression when it is still set.
        /// </summary>
        protected internal bool FCompressing;
        /// <summary>
        /// True from CreateArchive until Close. A new archive has no source stream, so a null or
        /// in-place destination is rejected for it.
        /// </summary>
        protected internal bool FNewArchive;
        /// <summary>
        /// True when the output is the reader's own input stream. The image is then written from
        /// offset 0 instead of the stream's current position, and EndCompression does not close the
        /// stream.
        /// </summary>
        protected internal bool FSameArchive;
        /// <summary>
        /// Decides what Add does when the parent already has a child with the same name. The
        /// constructor sets armNever, which returns the existing entry untouched.
        /// </summary>
        protected internal SBArcBase.TSBArcReplaceMode FReplaceMode;
        /// <summary>
        /// Destination of the finished image. It is borrowed from the caller or the reader unless
        /// FOwnOutputStream is set.
        /// </summary>
        protected internal System.IO.Stream FOutputStream;
        /// <summary>
        /// Memory stream that holds the uncompressed tar image for one whole pass.
        /// InternalBeginCompression creates it and InternalFinishCompression frees it.
        /// </summary>
        protected internal System.IO.Stream FOutputTempStream;
        /// <summary>
        /// Set only when the writer opened the output file from a path itself, which makes it close
        /// and free that stream afterwards.
        /// </summary>
        protected internal bool FOwnOutputStream;
        /// <summary>
        /// Offset in FOutputStream where the image is copied at the finish. It is the stream's
        /// position when the pass began, or 0 for in-place writing.
        /// </summary>
        protected internal ulong FOutputStreamBeginOffset;
        /// <summary>
        /// Source of the entry being encoded, obtained through DoCompressionStreamNeeded.
        /// </summary>
        protected internal System.IO.Stream FCompressionStream;
        /// <summary>
        /// When set, InternalFinishCompression(Entry) closes and frees FCompressionStream.
        /// DoCompressionStreamNeeded clears it for an entry's own stream and for a handler-supplied
        /// stream alike.
        /// </summary>
        protected internal bool FOwnCompressionStream;
        /// <summary>
        /// Reset to zero by the constructor and at the start of every pass.
        /// </summary>
        protected internal uint FEntryCounter;
        /// <summary>
        /// Owner id stamped on entries created by Add. A value of 0 leaves the entry's own UID as
        /// it is.
        /// </summary>
        protected internal int FTarUID;
        /// <summary>
        /// Group id for new entries, with the same zero rule as FTarUID.
        /// </summary>
        protected internal int FTarGID;
        /// <summary>
        /// Handed to the gzip or bzip2 writer. It must lie in 1..9 whenever a method other than
        /// cmNone is chosen, and that is checked when a pass begins. It defaults to 6.
        /// </summary>
        protected internal uint FCompressionLevel;
        /// <summary>
        /// Asked for the data of an entry that has no InputStream of its own.
        /// </summary>
        protected internal SBArcTar.TSBTarCompressionStreamNeededEvent FOnCompressionStreamNeeded;
        /// <summary>
        /// Asked, for each stored entry being carried into a rewritten image, whether to copy it.
        /// </summary>
        protected internal SBArcTar.TSBTarCompressionStartEvent FOnCompressionStart;
        protected internal SBArcTar.TSBTarCompressionFinishedEvent FOnCompressionFinished;
        /// <summary>
        /// Lets the host decline the gzip wrap; the plain image is then written instead.
        /// </summary>
        protected internal SBArcTar.TSBTarCompressionTarToGZipStartEvent FOnCompressionTarToGZipStart;
        protected internal SBArcTar.TSBTarCompressionTarToGZipFinishedEvent FOnCompressionTarToGZipFinished;
        /// <summary>
        /// Lets the host decline the bzip2 wrap, in the same way as the gzip event.
        /// </summary>
        protected internal SBArcTar.TSBTarCompressionTarToBZip2StartEvent FOnCompressionTarToBZip2Start;
        protected internal SBArcTar.TSBTarCompressionTarToBZip2FinishedEvent FOnCompressionTarToBZip2Finished;
        /// <summary>
        /// Relays progress from the inner gzip or bzip2 writer to this component's OnProgress
        /// handler, with the two extra counters fixed at 0. Cancel is reset to false before the
        /// handler runs, so only the handler's answer flows back by reference to the inner writer.
        /// With no handler attached, Cancel keeps whatever value the inner writer passed in.
        /// </summary>
        protected internal void DoCompressProgress(object Sender, ulong Processed, ulong Total, ref bool Cancel)
        {
            if (this.FOnProgress != null)
            {
                {
                    Cancel = false;
                    this.FOnProgress(this, Processed, Total, ((ulong)(0)), ((ulong)(0)), ref Cancel);
                }
            }
        }

        /// <summary>
        /// Wraps the entire uncompressed tar image held in FOutputTempStream into Stream as one
        /// gzip item. The inner writer is freed in finally even if compression throws. The finished
        /// event fires only after a successful wrap, and not when a handler declines.
        /// </summary>
        protected internal void CompressGZip(ref System.IO.Stream Stream)
        {
            bool DoCompress = false;
            {
                {
                    // DoCompressionTarToGZipStart sets DoCompress to true before the handler runs,
                    // so the wrap is declined only when a handler clears it.
                    this.DoCompressionTarToGZipStart(ref DoCompress);
                    if (!DoCompress)
                    {
                        // A handler declining gzip makes the caller copy the plain tar image
                        // instead. The temp stream is copied into Stream so that the following
                        // copy still has data.
                        SBArcTar.__Global.CopyStreamPart(this.FOutputTempStream, ((long)(0)), Stream, ((long)(0)), this.FOutputTempStream.Length);
                        return;
                    }

                    // The inner writer is created without an owner and freed explicitly in the
                    // finally block below.
                    SBArcGZip.TElGZipWriter Writer = new SBArcGZip.TElGZipWriter((SBUtils.TSBComponentBase) (null));
                    try
                    {
                        // Forwarding inner progress lets the host watch and cancel the gzip phase
                        // as well.
                        Writer.OnProgress += this.DoCompressProgress;
                        Writer.CreateArchive();
                        Writer.Add(this.FOutputTempStream, "");
                        // The level is set after the image is added and before Compress runs,
                        // which is where it takes effect.
                        Writer.CompressionLevel = this.FCompressionLevel;
                        Writer.Compress(Stream);
                        Writer.Close();
                    }
                    finally
                    {
                        object __tempobject0 = Writer;
                        SBUtils.__Global.FreeAndNil(ref __tempobject0);
                        Writer = (SBArcGZip.TElGZipWriter)(__tempobject0);
                    }

                    // Reached only after a wrap that was not declined and that did not throw.
                    this.DoCompressionTarToGZipFinished();
                }
            }
        }

        /// <summary>
        /// Same flow as CompressGZip but with a bzip2 writer. A declining handler causes the plain
        /// image to be copied into Stream. Otherwise the tar image is compressed at
        /// FCompressionLevel, and the finished event fires after the inner writer is freed.
        /// </summary>
        protected internal void CompressBZip2(ref System.IO.Stream Stream)
        {
            bool DoCompress = false;
            {
                {
                    this.DoCompressionTarToBZip2Start(ref DoCompress);
                    if (!DoCompress)
                    {
                        // Declining still fills Stream with the raw tar image, so
                        // InternalFinishCompression has bytes to move into the output.
                        SBArcTar.__Global.CopyStreamPart(this.FOutputTempStream, ((long)(0)), Stream, ((long)(0)), this.FOutputTempStream.Length);
                        return;
                    }

                    SBArcBZip2.TElBZip2Writer Writer = new SBArcBZip2.TElBZip2Writer((SBUtils.TSBComponentBase) (null));
                    try
                    {
                        Writer.CreateArchive();
                        Writer.Add(this.FOutputTempStream);
                        // Inner bzip2 progress is routed through DoCompressProgress, like the gzip
                        // path.
                        Writer.OnProgress += this.DoCompressProgress;
                        Writer.CompressionLevel = this.FCompressionLevel;
                        Writer.Compress(Stream);
                        Writer.Close();
                    }
                    finally
                    {
                        object __tempobject1 = Writer;
                        SBUtils.__Global.FreeAndNil(ref __tempobject1);
                        Writer = (SBArcBZip2.TElBZip2Writer)(__tempobject1);
                    }

                    this.DoCompressionTarToBZip2Finished();
                }
            }
        }

        /// <summary>
        /// Sums FileSize over every non-directory entry to seed the overall progress total.
        /// Example: files of 1000 and 24 bytes plus one directory give 1024. The ulong sum is not
        /// checked for overflow.
        /// </summary>
        protected internal ulong CalculateTotalCompressionSize()
        {
            ulong Total = ((ulong)(0));
            {
                int __stop1 = this.FArchiveEntries.Count - 1;
                for (int i = 0; i <= __stop1; i++)
                {
                    if (!(((SBArcTar.TElTarArchiveDirectoryEntry)(this.FArchiveEntries[i])).IsDirectory))
                    {
                        Total = Total + ((SBArcTar.TElTarArchiveDirectoryEntry)(this.FArchiveEntries[i])).FileSize;
                    }
                }
            }

            return Total;
        }

        /// <summary>
        /// Resets the processing chain to a single unit that writes Entry into FOutputTempStream,
        /// then initializes every unit. InternalUpdateCompression(Entry) feeds unit 0, and
        /// InternalFinishCompression(Entry) reads the written size from the last unit. With one
        /// unit, both are the same object.
        /// </summary>
        protected internal virtual void CreateCompressionProcessingUnits(SBArcTar.TElTarArchiveDirectoryEntry Entry)
        {
            {
                this.ClearProcessingUnits();
                // The slot is added as null first so that index 0 exists before it is assigned.
                this.FProcessingUnits.Add(((object)(null)));
                this.FProcessingUnits[((int)(0))] = ((object)(new SBArcTar.TElTarProcessingUnit()));
                ((SBArcTar.TElTarProcessingUnit)(this.FProcessingUnits[((int)(0))])).OutputStream = this.FOutputTempStream;
                ((SBArcTar.TElTarProcessingUnit)(this.FProcessingUnits[((int)(0))])).ProcessingEntry = Entry;
                for (int i = 0, __stop1 = this.FProcessingUnits.Count - 1; i <= __stop1; i++)
                {
                    ((SBArcTar.TElTarProcessingUnit)(this.FProcessingUnits[i])).InitializeProcessing();
                }
            }
        }

        /// <summary>
        /// Runs a whole pass in one call. The begin step sets up the temp image and copies stored
        /// entries, the update step encodes every pending entry, and the finish step writes the
        /// image out. Callers must set FCompressing and FOutputStream first.
        /// </summary>
        protected internal virtual void InternalCompress()
        {
            {
                this.InternalBeginCompression();
                this.InternalUpdateCompression();
                this.InternalFinishCompression();
            }
        }

        /// <summary>
        /// Prepares a pass. It validates the level, creates a fresh temp image, resets the
        /// counters, seeds the progress total, sizes the copy buffer, records where the output
        /// starts, and for an existing archive copies the entries already stored there.
        /// </summary>
        protected internal void InternalBeginCompression()
        {
            {
                // Fails with a license error before any stream is touched when the package check
                // does not pass.
                SBUtils.__Global.CheckLicenseKey(11);
                if (!SBUtils.__Global.SwSPackageIncluded(6))
                {
                    throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
                }

                // The level is checked only when a compression method is chosen. Example: level 0
                // with cmGZip throws, while level 0 with cmNone passes because a plain tar never
                // uses it.
                if (((this.FCompressionMethod != SBArcTar.TSBTarCompressMethod.cmNone) && ((this.FCompressionLevel < 1) || (this.FCompressionLevel > 9))))
                {
                    throw new SBTarUtils.EElTarError("Invalid compression level");
                }

                // A new temp stream for each pass, so images from earlier passes never mix.
                this.FOutputTempStream = new System.IO.MemoryStream();
                this.FEntryCounter = 0;
                this.FOverallTotal = this.CalculateTotalCompressionSize();
                this.FOverallProcessed = 0;
                // 10240 bytes matches the chunk limit in InternalUpdateCompression(Entry), so one
                // read never overruns the buffer.
                SBUtils.__Global.SetLength(ref this.FBuffer, 10240);
                // In-place writing rewinds the source so the new image replaces it from the start.
                // Otherwise the image lands at the destination's current position and bytes before
                // it stay as they were.
                if (this.FSameArchive)
                {
                    this.FOutputStreamBeginOffset = 0;
                    this.FOutputStream.Seek(((long)(0)), System.IO.SeekOrigin.Begin);
                }
                else
                {
                    this.FOutputStreamBeginOffset = ((ulong)(this.FOutputStream.Position));
                }

                // Only an archive read from a source can hold stored entries, so a new archive
                // skips the copy.
                if (!this.NewArchive)
                {
                    this.CopyCompressedEntries();
                }
            }
        }

        /// <summary>
        /// Starts encoding one entry. It obtains the source stream, measures the bytes left from
        /// its position, and swaps the entry's old FileSize for that figure in the overall total.
        /// Example: an entry recorded as 100 bytes whose stream has 120 bytes left raises
        /// FOverallTotal by 20 and sets FileSize to 120. CompressedSize stays 0 until the finish
        /// step, and FProcessed restarts at 0.
        /// </summary>
        protected internal void InternalBeginCompression(SBArcTar.TElTarArchiveDirectoryEntry Entry)
        {
            {
                this.DoCompressionStreamNeeded(Entry, ref this.FCompressionStream);
                // Neither the entry's own stream nor a handler supplied data, so the entry cannot
                // be written.
                if (this.FCompressionStream == null)
                {
                    throw new SBTarUtils.EElTarError("No input for compression");
                }

                // Only the unread part is counted. A stream rewound by DoCompressionStreamNeeded
                // therefore counts at its full length.
                ulong Total = ((ulong)((this.FCompressionStream.Length - this.FCompressionStream.Position)));
                this.FOverallTotal = (this.FOverallTotal - Entry.FileSize) + Total;
                Entry.FileSize = Total;
                Entry.CompressedSize = 0;
                this.CreateCompressionProcessingUnits(Entry);
                this.FProcessed = 0;
            }
        }

        /// <summary>
        /// Encodes the entries that are still pending; see CompressEntries for which ones are
        /// visited.
        /// </summary>
        protected internal void InternalUpdateCompression()
        {
            {
                this.CompressEntries();
            }
        }

        /// <summary>
        /// Moves one chunk of at most 10240 bytes from FCompressionStream through processing unit
        /// 0, then reports progress for the entry. A handler that sets Cancel aborts the operation
        /// with a cancelled error.
        /// </summary>
        protected internal void InternalUpdateCompression(SBArcTar.TElTarArchiveDirectoryEntry Entry)
        {
            {
                bool Cancel = false;
                int Count = ((int)(10240));
                // Clamps the last chunk to the bytes still expected. Example: FileSize 25000 with
                // 20480 already processed asks for 4520 bytes.
                if (((ulong)(Count)) > (Entry.FileSize - this.FProcessed))
                {
                    Count = ((int)((Entry.FileSize - this.FProcessed)));
                }

                // Read may return fewer bytes than asked, so Count is replaced with the real
                // figure before the unit sees it.
                Count = this.FCompressionStream.Read(this.FBuffer, 0, Count);
                ((SBArcTar.TElTarProcessingUnit)(this.FProcessingUnits[((int)(0))])).ProcessBlock(this.FBuffer, 0, ref Count);
                // ProcessBlock takes Count by reference, so FProcessed advances by whatever value
                // the unit leaves there.
                this.FProcessed = this.FProcessed + ((ulong)(Count));
                this.DoProgress(this.FProcessed, Entry.FileSize, ref Cancel);
                if (Cancel)
                {
                    throw new SBTarUtils.EElTarOperationCancelledError("Synchronous operation has been cancelled");
                }
            }
        }

        /// <summary>
        /// Writes the finished image to the output, optionally through a gzip or bzip2 wrap, and
        /// then releases the temp image.
        /// </summary>
        protected internal void InternalFinishCompression()
        {
            {
                if (this.FCompressionMethod == SBArcTar.TSBTarCompressMethod.cmNone)
                {
                    // Plain tar: the temp image is copied unchanged to the recorded start offset.
                    SBArcTar.__Global.CopyStreamPart(this.FOutputTempStream, ((long)(0)), this.FOutputStream, ((long)(this.FOutputStreamBeginOffset)), this.FOutputTempStream.Length);
                }
                else
                {
                    // The wrapped form is built in its own memory stream, so FOutputTempStream
                    // stays intact as the source for the wrapper.
                    System.IO.Stream OutputStream = new System.IO.MemoryStream();
                    try
                    {
                        {
                            // Any method other than cmNone or cmGZip goes down the bzip2 path.
                            if (this.FCompressionMethod == SBArcTar.TSBTarCompressMethod.cmGZip)
                            {
                                this.CompressGZip(ref OutputStream);
                            }
                            else
                            {
                                this.CompressBZip2(ref OutputStream);
                            }

                            // The whole wrapped result is copied, whether it was compressed or
                            // passed through by a declining handler.
                            SBArcTar.__Global.CopyStreamPart(OutputStream, ((long)(0)), this.FOutputStream, ((long)(this.FOutputStreamBeginOffset)), OutputStream.Length);
                        }
                    }
                    finally
                    {
                        // The intermediate buffer is freed even if the wrap or the copy throws.
                        object __tempobject2 = OutputStream;
                        SBUtils.__Global.FreeAndNil(ref __tempobject2);
                        OutputStream = (System.IO.Stream)(__tempobject2);
                    }
                }

                if (this.FSameArchive)
                {
                    // For in-place writing, the uncompressed image is also copied into FWorkStream
                    // from offset 0, and that stream is truncated at its position.
                    SBArcTar.__Global.CopyStreamPart(this.FOutputTempStream, ((long)(0)), this.FWorkStream, ((long)(0)), this.FOutputTempStream.Length);
                    this.FWorkStream.SetLength(this.FWorkStream.Position);
                }

                object __tempobject3 = this.FOutputTempStream;
                // The temp image is released here, so each new pass must go through
                // InternalBeginCompression to get a fresh one.
                SBUtils.__Global.FreeAndNil(ref __tempobject3);
                this.FOutputTempStream = (System.IO.Stream)(__tempobject3);
                // Truncating at the current position drops any bytes beyond it, such as the tail
                // of a longer archive that was overwritten in place.
                this.FOutputStream.SetLength(this.FOutputStream.Position);
            }
        }

        /// <summary>
        /// Ends one entry. It finalizes every unit, stores the last unit's written byte count as
        /// the entry's CompressedSize, and clears the units. The source stream is closed and freed
        /// only when the writer owns it.
        /// </summary>
        protected internal virtual void InternalFinishCompression(SBArcTar.TElTarArchiveDirectoryEntry Entry)
        {
            {
                // The count is captured first because it selects the last unit after finalizing,
                // before ClearProcessingUnits empties the list.
                int UnitCount = this.FProcessingUnits.Count;
                for (int i = 0, __stop4 = UnitCount - 1; i <= __stop4; i++)
                {
                    ((SBArcTar.TElTarProcessingUnit)(this.FProcessingUnits[i])).FinalizeProcessing();
                }

                // The size is read after finalizing, so data flushed during finalization is
                // included.
                Entry.CompressedSize = ((SBArcTar.TElTarProcessingUnit)(this.FProcessingUnits[UnitCount - 1])).WrittenData;
                this.ClearProcessingUnits();
                if ((this.FOwnCompressionStream && (this.FCompressionStream != null)))
                {
                    this.FCompressionStream.Close();
                    object __tempobject5 = this.FCompressionStream;
                    SBUtils.__Global.FreeAndNil(ref __tempobject5);
                    this.FCompressionStream = (System.IO.Stream)(__tempobject5);
                }
            }
        }

        /// <summary>
        /// Calls InternalCompressEntry for entries not yet flagged FAlreadyCompressed. While
        /// FCompressing is set, the scan starts at the first entry of the trailing run of pending
        /// entries. Example: flags [done, done, pending, pending] give i = 2, so indices 2 and 3
        /// are encoded. With [pending, done, pending], i = 2 as well, so the pending entry at 0 is
        /// not visited. With FCompressing clear, the scan starts at 0.
        /// </summary>
        protected internal void CompressEntries()
        {
            {
                int i;
                if (this.FCompressing)
                {
                    i = this.FArchiveEntries.Count;
                    // Walks back from the end while the previous entry is still pending, stopping
                    // just after the last stored entry.
                    while (((i > 0) && !(((SBArcTar.TElTarArchiveDirectoryEntry)(this.FArchiveEntries[i - 1])).FAlreadyCompressed)))
                    {
                        i--;
                    }
                }
                else
                {
                    i = 0;
                }

                for (int __stop2 = this.FArchiveEntries.Count - 1; i <= __stop2; i++)
                {
                    // The flag is rechecked so a stored entry inside the scanned range is never
                    // encoded twice.
                    if (!(((SBArcTar.TElTarArchiveDirectoryEntry)(this.FArchiveEntries[i])).FAlreadyCompressed))
                    {
                        this.InternalCompressEntry(((SBArcTar.TElTarArchiveDirectoryEntry)(this.FArchiveEntries[i])));
                    }
                }
            }
        }

        /// <summary>
        /// Reorders FArchiveEntries so entries flagged FAlreadyCompressed come first, sorted by
        /// TElTarArchiveDirectoryEntryComparer, followed by all others in their original order. It
        /// then copies each stored entry still marked Process from FWorkStream into the temp image
        /// and moves its LocalHeaderOffset to the new place.
        /// </summary>
        protected internal void CopyCompressedEntries()
        {
            bool NeedsCancel = false;
            bool DoCompress = false;
            System.Collections.ArrayList AlreadyCompressed = new System.Collections.ArrayList();
            // Entries receives the entries flagged FAlreadyCompressed and AlreadyCompressed
            // receives all the others; only Entries is sorted.
            System.Collections.ArrayList Entries = new System.Collections.ArrayList();
            {
                try
                {
                    for (int i = 0, __stop5 = this.FArchiveEntries.Count - 1; i <= __stop5; i++)
                    {
                        if (((SBArcTar.TElTarArchiveDirectoryEntry)(this.FArchiveEntries[i])).FAlreadyCompressed)
                        {
                            Entries.Add(this.FArchiveEntries[i]);
                        }
                        else
                        {
                            AlreadyCompressed.Add(this.FArchiveEntries[i]);
                        }
                    }

                    SBArcTar.TElTarArchiveDirectoryEntryComparer Comparer = new SBArcTar.TElTarArchiveDirectoryEntryComparer();
                    try
                    {
                        // The comparer is freed in its own finally block, even if sorting throws.
                        Entries.Sort(Comparer);
                    }
                    finally
                    {
                        object __tempobject6 = Comparer;
                        SBUtils.__Global.FreeAndNil(ref __tempobject6);
                        Comparer = (SBArcTar.TElTarArchiveDirectoryEntryComparer)(__tempobject6);
                    }

                    // The rebuilt order leaves every pending entry in the trailing run that
                    // CompressEntries looks for.
                    this.FArchiveEntries.Clear();
                    for (int i = 0, __stop6 = Entries.Count - 1; i <= __stop6; i++)
                    {
                        this.FArchiveEntries.Add(((object)(Entries[i])));
                    }

                    for (int i = 0, __stop7 = AlreadyCompressed.Count - 1; i <= __stop7; i++)
                    {
                        this.FArchiveEntries.Add(((object)(AlreadyCompressed[i])));
                    }
                }
                finally
                {
                    // Both temporary lists are freed even if the reorder throws. FArchiveEntries
                    // keeps the entry objects themselves.
                    object __tempobject7 = AlreadyCompressed;
                    SBUtils.__Global.FreeAndNil(ref __tempobject7);
                    AlreadyCompressed = (System.Collections.ArrayList)(__tempobject7);
                    object __tempobject8 = Entries;
                    SBUtils.__Global.FreeAndNil(ref __tempobject8);
                    Entries = (System.Collections.ArrayList)(__tempobject8);
                }

                for (int i = 0, __stop9 = this.FArchiveEntries.Count - 1; i <= __stop9; i++)
                {
                    if (((SBArcTar.TElTarArchiveDirectoryEntry)(this.FArchiveEntries[i])).FAlreadyCompressed)
                    {
                        SBArcTar.TElTarArchiveDirectoryEntry Entry = (this.FArchiveEntries[i] as SBArcTar.TElTarArchiveDirectoryEntry);
                        // Entries with Process cleared are not copied, so they are absent from the
                        // rewritten image and raise no events.
                        if (!Entry.Process)
                        {
                            continue;
                        }

                        this.DoCompressionStart(Entry, ref DoCompress);
                        // A declining handler marks the entry as not processed and still counts
                        // its size as done, so overall progress can reach the total.
                        if (!DoCompress)
                        {
                            Entry.Process = false;
                            this.FOverallProcessed += Entry.FileSize;
                            continue;
                        }

                        // The old offset is read from the entry before it is replaced further
                        // down; the new one is wherever the temp image currently ends.
                        long Old = Entry.LocalHeaderOffset;
                        long New = this.FOutputTempStream.Position;
                        this.FWorkStream.Seek(Old, System.IO.SeekOrigin.Begin);
                        // Copies the 512-byte header plus the data rounded up to whole 512-byte
                        // blocks. Example: FileSize 1000 gives 512 + 1024 = 1536 bytes, and
                        // FileSize 0 gives just 512.
                        long Total = ((long)(512 + ((long)((((Entry.FileSize + 511) / 512) * 512))) ));
                        SBArcTar.__Global.CopyStreamPart(this.FWorkStream, Old, this.FOutputTempStream, New, Total);
                        // Directories copy only their header and add nothing to progress.
                        if (!Entry.IsDirectory)
                        {
                            // A copied entry is reported complete in a single step, and the host
                            // may cancel here.
                            this.DoProgress(Entry.FileSize, Entry.FileSize, ref NeedsCancel);
                            if (NeedsCancel)
                            {
                                throw new SBTarUtils.EElTarOperationCancelledError("Synchronous operation has been cancelled");
                            }

                            this.FOverallProcessed += Entry.FileSize;
                        }

                        // Updated only after the copy, because the old offset was needed to read
                        // from FWorkStream.
                        Entry.LocalHeaderOffset = New;
                        this.DoCompressionFinished(Entry);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the data for Entry. The entry's own InputStream, rewound to 0, takes priority;
        /// otherwise the OnCompressionStreamNeeded handler may supply a stream. With neither,
        /// Stream stays null and InternalBeginCompression(Entry) throws. Both supply paths clear
        /// FOwnCompressionStream, so the writer leaves that stream open afterwards.
        /// </summary>
        protected internal void DoCompressionStreamNeeded(SBArcTar.TElTarArchiveDirectoryEntry Entry, ref System.IO.Stream Stream)
        {
            {
                SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = this.CurrentFSAdapter();
                Stream = null;
                if (Entry.InputStream != null)
                {
                    this.FOwnCompressionStream = false;
                    Stream = Entry.InputStream;
                    // Rewinding matters because InternalBeginCompression(Entry) measures the size
                    // from the current position, and an earlier pass may have left the stream at
                    // its end.
                    Stream.Position = 0;
                }
                else if (this.FOnCompressionStreamNeeded != null)
                {
                    this.FOwnCompressionStream = false;
                    this.FOnCompressionStreamNeeded(this, Entry, ref Stream);
                }
            }
        }

        /// <summary>
        /// DoCompress defaults to true, so with no handler every stored entry still marked Process
        /// is copied.
        /// </summary>
        protected internal void DoCompressionStart(SBArcTar.TElTarArchiveDirectoryEntry Entry, ref bool DoCompress)
        {
            {
                DoCompress = true;
                if (this.FOnCompressionStart != null)
                {
                    {
                        this.FOnCompressionStart(this, Entry, ref DoCompress);
                    }
                }
            }
        }

        /// <summary>
        /// Called after a stored entry has been copied and its offset updated.
        /// </summary>
        protected internal void DoCompressionFinished(SBArcTar.TElTarArchiveDirectoryEntry Entry)
        {
            {
                if (this.FOnCompressionFinished != null)
                {
                    {
                        this.FOnCompressionFinished(this, Entry);
                    }
                }
            }
        }

        /// <summary>
        /// Without a handler, DoCompress stays true, so cmGZip always wraps the image.
        /// </summary>
        protected internal void DoCompressionTarToGZipStart(ref bool DoCompress)
        {
            {
                DoCompress = true;
                if (this.FOnCompressionTarToGZipStart != null)
                {
                    {
                        this.FOnCompressionTarToGZipStart(this, ref DoCompress);
                    }
                }
            }
        }

        /// <summary>
        /// Fires only after a gzip wrap that was not declined.
        /// </summary>
        protected internal void DoCompressionTarToGZipFinished()
        {
            {
                if (this.FOnCompressionTarToGZipFinished != null)
                {
                    {
                        this.FOnCompressionTarToGZipFinished(this);
                    }
                }
            }
        }

        /// <summary>
        /// Without a handler, DoCompress stays true, so the bzip2 path always wraps the image.
        /// </summary>
        protected internal void DoCompressionTarToBZip2Start(ref bool DoCompress)
        {
            {
                DoCompress = true;
                if (this.FOnCompressionTarToBZip2Start != null)
                {
                    {
                        this.FOnCompressionTarToBZip2Start(this, ref DoCompress);
                    }
                }
            }
        }

        /// <summary>
        /// Fires only after a bzip2 wrap that was not declined.
        /// </summary>
        protected internal void DoCompressionTarToBZip2Finished()
        {
            {
                if (this.FOnCompressionTarToBZip2Finished != null)
                {
                    {
                        this.FOnCompressionTarToBZip2Finished(this);
                    }
                }
            }
        }

        /// <summary>
        /// Defers to the reader's handling with no extra work.
        /// </summary>
        protected internal override void DoEntryAdded(SBArcTar.TElTarArchiveDirectoryEntry Entry)
        {
            {
                base.DoEntryAdded(Entry);
            }
        }

        /// <summary>
        /// Defers to the reader's handling with no extra work.
        /// </summary>
        protected internal override void DoEntryRemoved(SBArcTar.TElTarArchiveDirectoryEntry Entry)
        {
            {
                base.DoEntryRemoved(Entry);
            }
        }

        /// <summary>
        /// Starts with no streams and no handlers, armNever replacement, ids of 0 so entries keep
        /// their own values, and compression level 6. FOpened is not changed here.
        /// </summary>
        public TElTarWriter(SBUtils.TSBComponentBase AOwner) : base(AOwner)
        {
            this.FNewArchive = false;
            this.FCompressing = false;
            this.FOutputStream = ((System.IO.Stream)(null));
            this.FOutputTempStream = ((System.IO.Stream)(null));
            this.FOwnOutputStream = false;
            this.FCompressionStream = ((System.IO.Stream)(null));
            this.FOwnCompressionStream = false;
            this.FOnCompressionStreamNeeded = ((SBArcTar.TSBTarCompressionStreamNeededEvent)(null));
            this.FOnCompressionStart = ((SBArcTar.TSBTarCompressionStartEvent)(null));
            this.FOnCompressionFinished = ((SBArcTar.TSBTarCompressionFinishedEvent)(null));
            this.FOnCompressionTarToGZipStart = ((SBArcTar.TSBTarCompressionTarToGZipStartEvent)(null));
            this.FOnCompressionTarToGZipFinished = ((SBArcTar.TSBTarCompressionTarToGZipFinishedEvent)(null));
            this.FOnCompressionTarToBZip2Start = ((SBArcTar.TSBTarCompressionTarToBZip2StartEvent)(null));
            this.FOnCompressionTarToBZip2Finished = ((SBArcTar.TSBTarCompressionTarToBZip2FinishedEvent)(null));
            this.FEntryCounter = 0;
            this.FReplaceMode = SBArcBase.TSBArcReplaceMode.armNever;
            this.FTarUID = 0;
            this.FTarGID = 0;
            this.FCompressionLevel = 6;
        }

        /// <summary>
        /// Parameterless form that creates a writer with no owner.
        /// </summary>
        public TElTarWriter() : this(((SBUtils.TSBComponentBase)(null)))
        {
        }

#pragma warning disable 672
        /// <summary>
        /// Finishes an open pass first, so the image is written before the stream references are
        /// dropped. The references are only set to null here, not closed.
        /// </summary>
        public override void Destroy()
        {
            {
                if (this.FCompressing)
                {
                    this.EndCompression();
                }

                this.FOutputStream = ((System.IO.Stream)(null));
                this.FOutputTempStream = ((System.IO.Stream)(null));
                this.FCompressionStream = ((System.IO.Stream)(null));
                base.Destroy();
            }
        }
#pragma warning restore 672

        /// <summary>
        /// Starts a new, empty archive. It ends any open pass, marks the archive new and opened,
        /// clears both the entry tree and the flat entry list, and forgets the output stream.
        /// Because the archive is new, later compression needs an explicit destination.
        /// </summary>
        public virtual void CreateArchive()
        {
            {
                SBUtils.__Global.CheckLicenseKey(11);
                if (!SBUtils.__Global.SwSPackageIncluded(6))
                {
                    throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
                }

                if ((1 - ((int)(SBUtils.__Global.GetTimeLen()))) != 0)
                {
                    SBArcBase.__Global.TickCounter();
                }

                // An open pass is completed before its entries are cleared below.
                if (this.FCompressing)
                {
                    this.EndCompression();
                }

                this.FNewArchive = true;
                this.FOpened = true;
                // The tree and the flat list are cleared together, since Add works on the tree
                // while Remove and the compression steps read FArchiveEntries.
                this.Directory.Clear();
                this.FArchiveEntries.Clear();
                this.FOwnOutputStream = false;
                this.FOutputStream = ((System.IO.Stream)(null));
                this.FOutputTempStream = ((System.IO.Stream)(null));
            }
        }

        /// <summary>
        /// Adds a file or directory read through the file system adapter under Parent, recursing
        /// into directories, and applies FReplaceMode to same-named children. A path with a mask
        /// sets FFileMask and FDirectoryMask for the whole recursion and adds the matches straight
        /// into Parent. A plain directory gets its own entry with its children beneath it. A file
        /// is read fully into a memory stream on its entry. The result is the new or kept entry, or
        /// null when filtered out.
        /// </summary>
        public SBArcTar.TElTarArchiveDirectoryEntry Add(SBArcTar.TElTarArchiveDirectoryEntry Parent, string Path, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            SBArcTar.TElTarArchiveDirectoryEntry ResEntry = null;
            string FileName = null;
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = this.CurrentFSAdapter();
            ResEntry = null;
            bool IsMask = false;
            // Parent must be a directory entry, or the call fails with a fatal error before
            // anything is touched.
            if (!Parent.IsDirectory)
            {
                throw new SBTarUtils.EElTarFatalError("Parent is not a directory");
            }

            string FilePath;
            // For a masked path, the file part becomes FFileMask and the folder part
            // FDirectoryMask. FilePath becomes the part returned by ExtractPathFromMask, or "."
            // when that is empty.
            if (SBStrUtils.__Global.IsFileMask(Path))
            {
                this.FFileMask = SBStrUtils.__Global.SBExtractFileName(Path);
                this.FDirectoryMask = SBStrUtils.__Global.SBExtractFilePath(Path);
                FilePath = SBStrUtils.__Global.ExtractPathFromMask(Path);
                if (SBUtils.__Global.Length(FilePath) == 0)
                {
                    FilePath = ".";
                }

                IsMask = true;
            }
            else
            {
                FilePath = SBStrUtils.__Global.ZipPathTrim(Path);
            }

            try
            {
                if (FSAdapter.DirectoryExists(FilePath))
                {
                    // Only an explicitly named directory gets its own entry; for a mask, ResEntry
                    // stays Parent and the matches go straight into it.
                    if (!IsMask)
                    {
                        // During a masked recursion, subdirectories that fail FDirectoryMask are
                        // skipped and null is returned.
                        if ((SBUtils.__Global.Length(this.FDirectoryMask) > 0) && !FSAdapter.NameMatchesMask(FilePath, this.FDirectoryMask))
                        {
                            return ResEntry;
                        }

                        FileName = SBStrUtils.__Global.PathLastComponent(FilePath);
                        // An existing child with the same last path component triggers the replace
                        // rules below.
                        ResEntry = Parent.EntryWithName(FileName);
                        if (ResEntry != null)
                        {
                            switch (this.FReplaceMode)
                            {
                                case SBArcBase.TSBArcReplaceMode.armAlways:
                                {
                                    // armAlways drops the old entry so a fresh one is built from
                                    // the disk below.
                                    Parent.RemoveEntry(ResEntry);
                                    break;
                                }

                                case SBArcBase.TSBArcReplaceMode.armNever:
                                {
                                    return ResEntry;
                                }

                                case SBArcBase.TSBArcReplaceMode.armNewer:
                                {
                                    {
                                        SBCustomFSAdapter.TElVFSEntryInformation SearchRec = new SBCustomFSAdapter.TElVFSEntryInformation();
                                        try
                                        {
                                            if ((FSAdapter.GetEntryInformation(FilePath, SearchRec) != 0))
                                            {
                                                throw new SBTarUtils.EElTarError("Invalid path");
                                            }

                                            // With armNewer, the archive copy is kept when
                                            // it is not older than the file on disk.
                                            if ((ResEntry.Attributes.ModifyTime >= SearchRec.DateModified))
                                            {
                                                return ResEntry;
                                            }
                                        }
                                        finally
                                        {
                                            object __tempobject9 = SearchRec;
                                            SBUtils.__Global.FreeAndNil(ref __tempobject9);
                                            SearchRec = (SBCustomFSAdapter.TElVFSEntryInformation)(__tempobject9);
                                        }

                                        Parent.RemoveEntry(ResEntry);
                                        break;
                                    }
                                }

                                default:
                                {
                                    // Action starts at 4097, which returns the existing entry, so
                                    // a handler that leaves it unchanged keeps the archive copy.
                                    // 4099 removes the old entry and continues, 4098 throws, and
                                    // any other value is rejected.
                                    int Action = 4097;
                                    this.DoUserActionNeeded(4101, "File is already in archive", ResEntry, ref Action);
                                    if (Action == 4098)
                                    {
                                        throw new SBTarUtils.EElTarFatalError("File is already in archive");
                                    }
                                    else if (Action == 4097)
                                    {
                                        return ResEntry;
                                    }
                                    else if (Action == 4099)
                                    {
                                        Parent.RemoveEntry(ResEntry);
                                    }
                                    else 
                                    {
                                        throw new SBTarUtils.EElTarFatalError("Invalid action requested");
                                    }

                                    break;
                                }
                            }
                        }

                        // The adapter's information supplies the modification time stamped on the
                        // new entry.
                        SBCustomFSAdapter.TElVFSEntryInformation SearchRec_1 = new SBCustomFSAdapter.TElVFSEntryInformation();
                        try
                        {
                            if ((FSAdapter.GetEntryInformation(FilePath, SearchRec_1) != 0))
                            {
                                throw new SBTarUtils.EElTarError("Invalid path");
                            }

                            // A directory entry gets no FileSize or InputStream; only mode, ids,
                            // time and, when given, the USTAR text fields are set.
                            ResEntry = Parent.AddNewEntry(SBStrUtils.__Global.PathLastComponent(FilePath));
                            ResEntry.IsDirectory = true;
                            if ((this.FTarUID != 0))
                            {
                                ResEntry.Attributes.UID = ((uint)(this.FTarUID));
                            }

                            if ((this.FTarGID != 0))
                            {
                                ResEntry.Attributes.GID = ((uint)(this.FTarGID));
                            }

                            ResEntry.Attributes.Mode = ((uint)(Mode));
                            ResEntry.Attributes.ModifyTime = SearchRec_1.DateModified;
                            if (USTAR != null)
                            {
                                // Each USTAR field goes through TruncArray, then StringOfBytes,
                                // then StringTrim before it is stored on the entry.
                                ResEntry.Attributes.UName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.UName)));
                                ResEntry.Attributes.GName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.GName)));
                                ResEntry.Attributes.DevMajor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.DevMajor)));
                                ResEntry.Attributes.DevMinor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.DevMinor)));
                                ResEntry.Attributes.Prefix = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.Prefix)));
                            }
                        }
                        finally
                        {
                            object __tempobject10 = SearchRec_1;
                            SBUtils.__Global.FreeAndNil(ref __tempobject10);
                            SearchRec_1 = (SBCustomFSAdapter.TElVFSEntryInformation)(__tempobject10);
                        }
                    }
                    else
                    {
                        ResEntry = Parent;
                    }

                    bool NeedsAdd = false;
                    SBCustomFSAdapter.TElVFSEntryInformationList FilesList;
                    // Every child is enumerated with "*". File filtering against FFileMask happens
                    // in the loop, so subdirectories always recurse.
                    if ((FSAdapter.EnumDirectoryEntries(FilePath, "*", false, out FilesList) != 0))
                    {
                        throw new SBTarUtils.EElTarError("Invalid path");
                    }

                    try
                    {
                        for (int i = 0, __stop10 = FilesList.Count - 1; i <= __stop10; i++)
                        {
                            // Only files are tested against FFileMask; directories pass through to
                            // the recursive call.
                            if ((SBUtils.__Global.Length(this.FFileMask) > 0) && ((FilesList[i].FileType == SBCustomFSAdapter.TSBFileType.sftFile) && !FSAdapter.NameMatchesMask(FilesList[i].Name, this.FFileMask)))
                            {
                                continue;
                            }

                            // The recursion passes the same Mode and USTAR down. NeedsAdd records
                            // whether any child produced an entry.
                            if ((this.Add(ResEntry, SBStrUtils.__Global.PathConcatenate(FilePath, FilesList[i].Name), Mode, USTAR) != null))
                            {
                                NeedsAdd = true;
                            }
                        }
                    }
                    finally
                    {
                        object __tempobject11 = FilesList;
                        SBUtils.__Global.FreeAndNil(ref __tempobject11);
                        FilesList = (SBCustomFSAdapter.TElVFSEntryInformationList)(__tempobject11);
                    }

                    // With a mask active, a directory whose recursion added nothing is removed,
                    // and null is returned.
                    if ((SBUtils.__Global.Length(this.FFileMask) > 0) && !NeedsAdd)
                    {
                        Parent.RemoveEntry(ResEntry);
                        ResEntry = null;
                    }
                }
                else if (FSAdapter.FileExists(FilePath))
                {
                    // A file is skipped with a null result when its name fails FFileMask or its
                    // folder fails FDirectoryMask.
                    if ((SBUtils.__Global.Length(this.FFileMask) > 0) && !FSAdapter.NameMatchesMask(FilePath, this.FFileMask))
                    {
                        return ResEntry;
                    }

                    if ((SBUtils.__Global.Length(this.FDirectoryMask) > 0) && !FSAdapter.NameMatchesMask(SBStrUtils.__Global.SBExtractFilePath(FilePath), this.FDirectoryMask))
                    {
                        return ResEntry;
                    }

                    FileName = SBStrUtils.__Global.PathLastComponent(FilePath);
                    ResEntry = Parent.EntryWithName(FileName);
                    if (ResEntry != null)
                    {
                        switch (this.FReplaceMode)
                        {
                            case SBArcBase.TSBArcReplaceMode.armAlways:
                            {
                                Parent.RemoveEntry(ResEntry);
                                break;
                            }

                            case SBArcBase.TSBArcReplaceMode.armNever:
                            {
                                return ResEntry;
                            }

                            case SBArcBase.TSBArcReplaceMode.armNewer:
                            {
                                {
                                    SBCustomFSAdapter.TElVFSEntryInformation SearchRec = new SBCustomFSAdapter.TElVFSEntryInformation();
                                    try
                                    {
                                        if ((FSAdapter.GetEntryInformation(FilePath, SearchRec) != 0))
                                        {
                                            throw new SBTarUtils.EElTarError("Invalid path");
                                        }

                                        // Same armNewer rule as for directories: the archive copy
                                        // stays when it is at least as new as the file.
                                        if ((ResEntry.Attributes.ModifyTime >= SearchRec.DateModified))
                                        {
                                            return ResEntry;
                                        }
                                    }
                                    finally
                                    {
                                        object __tempobject12 = SearchRec;
                                        SBUtils.__Global.FreeAndNil(ref __tempobject12);
                                        SearchRec = (SBCustomFSAdapter.TElVFSEntryInformation)(__tempobject12);
                                    }

                                    Parent.RemoveEntry(ResEntry);
                                    break;
                                }
                            }

                            default:
                            {
                                // Same action codes as for directories: unchanged keeps the entry,
                                // 4099 replaces it, 4098 throws, and anything else is rejected.
                                int Action = 4097;
                                this.DoUserActionNeeded(4101, "File is already in archive", ResEntry, ref Action);
                                if (Action == 4098)
                                {
                                    throw new SBTarUtils.EElTarFatalError("File is already in archive");
                                }
                                else if (Action == 4097)
                                {
                                    return ResEntry;
                                }
                                else if (Action == 4099)
                                {
                                    Parent.RemoveEntry(ResEntry);
                                }
                                else 
                                {
                                    throw new SBTarUtils.EElTarFatalError("Invalid action requested");
                                }

                                break;
                            }
                        }
                    }

                    SBCustomFSAdapter.TElVFSEntryInformation SearchRec_1 = new SBCustomFSAdapter.TElVFSEntryInformation();
                    try
                    {
                        if ((FSAdapter.GetEntryInformation(FilePath, SearchRec_1) != 0))
                        {
                            throw new SBTarUtils.EElTarError("Invalid path");
                        }

                        // FileName is the last path component computed above, reused for the new
                        // entry's name.
                        ResEntry = Parent.AddNewEntry(FileName);
                        ResEntry.IsDirectory = false;
                        if ((this.FTarUID != 0))
                        {
                            ResEntry.Attributes.UID = ((uint)(this.FTarUID));
                        }

                        if ((this.FTarGID != 0))
                        {
                            ResEntry.Attributes.GID = ((uint)(this.FTarGID));
                        }

                        ResEntry.Attributes.Mode = ((uint)(Mode));
                        ResEntry.Attributes.ModifyTime = SearchRec_1.DateModified;
                        // The on-disk size for now. InternalBeginCompression(Entry) later replaces
                        // it with the length of the stored stream.
                        ResEntry.FileSize = ((ulong)(SearchRec_1.Size));
                        if (USTAR != null)
                        {
                            // Unlike the directory branch, file entries also get HasUStar set when
                            // a header is given.
                            ResEntry.Attributes.HasUStar = true;
                            ResEntry.Attributes.UName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.UName)));
                            ResEntry.Attributes.GName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.GName)));
                            ResEntry.Attributes.DevMajor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.DevMajor)));
                            ResEntry.Attributes.DevMinor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.DevMinor)));
                            ResEntry.Attributes.Prefix = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.Prefix)));
                        }
                    }
                    finally
                    {
                        object __tempobject13 = SearchRec_1;
                        SBUtils.__Global.FreeAndNil(ref __tempobject13);
                        SearchRec_1 = (SBCustomFSAdapter.TElVFSEntryInformation)(__tempobject13);
                    }

                    // The file is opened with writing denied to others and copied whole into a new
                    // memory stream owned by the entry. The adapter's stream is then freed, so the
                    // file is not held open until compression.
                    System.IO.Stream InputStream = new System.IO.MemoryStream();
                    int Result;
                    try
                    {
                        Result = FSAdapter.GetFileStream(FilePath, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref InputStream);
                        if ((Result == 0))
                        {
                            ResEntry.InputStream = new System.IO.MemoryStream();
                            SBStreams.__Global.CopyStream(InputStream, ResEntry.InputStream, 0, InputStream.Length, true);
                            ResEntry.InputStream.Position = 0;
                        }
                    }
                    finally
                    {
                        object __tempobject14 = InputStream;
                        SBUtils.__Global.FreeAndNil(ref __tempobject14);
                        InputStream = (System.IO.Stream)(__tempobject14);
                    }

                    // A failed open is raised only after the temporary stream is freed. By then
                    // the entry has already been added to Parent.
                    if ((Result != 0))
                    {
                        SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Result, FilePath);
                    }
                }
                else
                {
                    throw new SBTarUtils.EElTarError("Invalid path");
                }
            }
            finally
            {
                // Masks are reset only by the call whose own Path is a mask, so nested recursive
                // calls keep the outer filter in force.
                if (SBStrUtils.__Global.IsFileMask(Path))
                {
                    this.FFileMask = "";
                    this.FDirectoryMask = "";
                }

                SBUtils.__Global.ReleaseString(ref FilePath);
                SBUtils.__Global.ReleaseString(ref FileName);
            }

            return ResEntry;
        }

        public SBArcTar.TElTarArchiveDirectoryEntry Add(string Path, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            // Adds under the root directory entry.
            return this.Add(this.Directory, Path, Mode, USTAR);
        }

        /// <summary>
        /// Adds one file entry from a stream. The whole stream, from offset 0, is copied into a new
        /// memory stream owned by the entry, so the entry keeps no reference to the caller's
        /// stream. An empty name becomes "entry" plus the parent's EntriesCount, read after the
        /// placeholder was added; if that count reads 3, the name is entry3.
        /// </summary>
        public SBArcTar.TElTarArchiveDirectoryEntry Add(SBArcTar.TElTarArchiveDirectoryEntry Parent, System.IO.Stream Stream, string FileName, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            SBArcTar.TElTarArchiveDirectoryEntry ResEntry = Parent.AddNewEntry("entry");
            if (SBStrUtils.__Global.StringIsEmpty(FileName))
            {
                ResEntry.FileName = "entry" + SBStrUtils.__Global.IntToStr(Parent.EntriesCount);
            }
            else
            {
                ResEntry.FileName = FileName;
            }

            ResEntry.IsDirectory = false;
            if ((this.FTarUID != 0))
            {
                ResEntry.Attributes.UID = ((uint)(this.FTarUID));
            }

            if ((this.FTarGID != 0))
            {
                ResEntry.Attributes.GID = ((uint)(this.FTarGID));
            }

            ResEntry.Attributes.Mode = ((uint)(Mode));
            // A global setting chooses between local time and UTC for the timestamp.
            if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
            {
                ResEntry.Attributes.ModifyTime = SBUtils.__Global.DateTimeNow();
            }
            else
            {
                ResEntry.Attributes.ModifyTime = SBUtils.__Global.DateTimeUtcNow();
            }

            // FileSize is the full stream length regardless of the stream's position, matching the
            // copy from offset 0.
            ResEntry.FileSize = ((ulong)(Stream.Length));
            if (USTAR != null)
            {
                ResEntry.Attributes.HasUStar = true;
                ResEntry.Attributes.UName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.UName)));
                ResEntry.Attributes.GName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.GName)));
                ResEntry.Attributes.DevMajor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.DevMajor)));
                ResEntry.Attributes.DevMinor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.DevMinor)));
                ResEntry.Attributes.Prefix = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.Prefix)));
            }

            ResEntry.InputStream = new System.IO.MemoryStream();
            SBStreams.__Global.CopyStream(Stream, ResEntry.InputStream, 0, Stream.Length, true);
            // Rewound so DoCompressionStreamNeeded and later reads start at the first byte.
            ResEntry.InputStream.Position = 0;
            return ResEntry;
        }

        public SBArcTar.TElTarArchiveDirectoryEntry Add(SBArcTar.TElTarArchiveDirectoryEntry Parent, System.IO.Stream Stream, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            return this.Add(Parent, Stream, "", Mode, USTAR);
        }

        public SBArcTar.TElTarArchiveDirectoryEntry Add(System.IO.Stream Stream, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            return this.Add(this.Directory, Stream, "", Mode, USTAR);
        }

        public SBArcTar.TElTarArchiveDirectoryEntry Add(System.IO.Stream Stream, string FileName, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            return this.Add(this.Directory, Stream, FileName, Mode, USTAR);
        }

        /// <summary>
        /// Same as the stream overload, but the data is Count bytes of Buf starting at StartIndex.
        /// The bytes are written into a new memory stream owned by the entry, so later changes to
        /// Buf do not reach it.
        /// </summary>
        public SBArcTar.TElTarArchiveDirectoryEntry Add(SBArcTar.TElTarArchiveDirectoryEntry Parent, byte[] Buf, int StartIndex, int Count, string FileName, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            byte[] Temp = SBUtils.__Global.CloneArray(Buf, StartIndex, Count);
            SBArcTar.TElTarArchiveDirectoryEntry ResEntry = Parent.AddNewEntry("entry");
            if (SBStrUtils.__Global.StringIsEmpty(FileName))
            {
                ResEntry.FileName = "entry" + SBStrUtils.__Global.IntToStr(Parent.EntriesCount);
            }
            else
            {
                ResEntry.FileName = FileName;
            }

            ResEntry.IsDirectory = false;
            if ((this.FTarUID != 0))
            {
                ResEntry.Attributes.UID = ((uint)(this.FTarUID));
            }

            if ((this.FTarGID != 0))
            {
                ResEntry.Attributes.GID = ((uint)(this.FTarGID));
            }

            ResEntry.Attributes.Mode = ((uint)(Mode));
            if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
            {
                ResEntry.Attributes.ModifyTime = SBUtils.__Global.DateTimeNow();
            }
            else
            {
                ResEntry.Attributes.ModifyTime = SBUtils.__Global.DateTimeUtcNow();
            }

            // The size comes from the cloned array, so it equals the number of bytes actually
            // stored.
            ResEntry.FileSize = ((ulong)(SBUtils.__Global.Length(Temp)));
            if (USTAR != null)
            {
                ResEntry.Attributes.HasUStar = true;
                ResEntry.Attributes.UName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.UName)));
                ResEntry.Attributes.GName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.GName)));
                ResEntry.Attributes.DevMajor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.DevMajor)));
                ResEntry.Attributes.DevMinor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.DevMinor)));
                ResEntry.Attributes.Prefix = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(USTAR.Prefix)));
            }

            ResEntry.InputStream = new System.IO.MemoryStream();
            ResEntry.InputStream.Position = 0;
            ResEntry.InputStream.Write(Temp, 0, SBUtils.__Global.Length(Temp));
            ResEntry.InputStream.Position = 0;
            return ResEntry;
        }

        public SBArcTar.TElTarArchiveDirectoryEntry Add(byte[] Buf, int StartIndex, int Count, string FileName, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            return this.Add(this.Directory, Buf, StartIndex, Count, FileName, Mode, USTAR);
        }

        public void AddDirContents(SBArcTar.TElTarArchiveDirectoryEntry Parent, string Path, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            // Uses the *.* mask to take every child.
            this.AddDirContents(Parent, Path, "*.*", Mode, USTAR);
        }

        public void AddDirContents(string Path, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            this.AddDirContents(this.Directory, Path, "*.*", Mode, USTAR);
        }

        /// <summary>
        /// Adds each child of a directory that matches Mask directly under Parent, using the root
        /// when Parent is null. No entry is made for the directory itself. Each child goes through
        /// Add, so subfolders recurse and FReplaceMode applies.
        /// </summary>
        public void AddDirContents(SBArcTar.TElTarArchiveDirectoryEntry Parent, string Path, string Mask, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = this.CurrentFSAdapter();
            string FilePath = SBStrUtils.__Global.ZipPathTrim(Path);
            try
            {
                // The path must name an existing directory, checked before Parent is defaulted.
                if (!FSAdapter.DirectoryExists(FilePath))
                {
                    throw new SBTarUtils.EElTarError("Invalid path");
                }

                if (Parent == null)
                {
                    Parent = this.Directory;
                }

                SBCustomFSAdapter.TElVFSEntryInformationList FilesList;
                // Here the adapter applies Mask during enumeration, unlike Add, which filters
                // against FFileMask itself.
                if ((FSAdapter.EnumDirectoryEntries(FilePath, Mask, false, out FilesList) != 0))
                {
                    throw new SBTarUtils.EElTarError("Invalid path");
                }

                try
                {
                    for (int i = 0, __stop11 = FilesList.Count - 1; i <= __stop11; i++)
                    {
                        // Child paths are built from each item's FullName joined to the trimmed
                        // directory path.
                        this.Add(Parent, SBStrUtils.__Global.PathConcatenate(FilePath, FilesList[i].FullName), Mode, USTAR);
                    }
                }
                finally
                {
                    object __tempobject15 = FilesList;
                    SBUtils.__Global.FreeAndNil(ref __tempobject15);
                    FilesList = (SBCustomFSAdapter.TElVFSEntryInformationList)(__tempobject15);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref FilePath);
            }
        }

        public void AddDirContents(string Path, string Mask, int Mode = 0, SBTarEntities.TElUStarTarHeader USTAR = null)
        {
            this.AddDirContents(this.Directory, Path, Mask, Mode, USTAR);
        }

        public SBArcTar.TElTarArchiveDirectoryEntry MakeDir(string Path)
        {
            return this.MakeDir(this.Directory, Path);
        }

        /// <summary>
        /// Adds a directory entry by passing the trimmed path with a trailing backslash to
        /// AddEntry. A null Parent means the root.
        /// </summary>
        public SBArcTar.TElTarArchiveDirectoryEntry MakeDir(SBArcTar.TElTarArchiveDirectoryEntry Parent, string Path)
        {
            if (Parent == null)
            {
                Parent = this.Directory;
            }

            return Parent.AddEntry(SBStrUtils.__Global.ZipPathTrim(Path) + "\\");
        }

        /// <summary>
        /// Removes every entry whose Path matches Mask, honoring FCaseSensitiveFilenames. The index
        /// advances only on a non-match, so after a removal the same slot is examined again.
        /// </summary>
        public void Remove(string Mask)
        {
            {
                for (int i = 0; i < this.FArchiveEntries.Count; )
                {
                    SBArcTar.TElTarArchiveDirectoryEntry Entry = (this.FArchiveEntries[i] as SBArcTar.TElTarArchiveDirectoryEntry);
                    if (SBStrUtils.__Global.PathMatchesMask(Entry.Path, Mask, this.FCaseSensitiveFilenames))
                    {
                        Entry.Parent.RemoveEntry(Entry);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Opens an incremental pass. A null destination rewrites the reader's input stream in
        /// place, which needs an opened archive that is not new. Otherwise the image goes to
        /// Destination, which stays owned by the caller. Setup and InternalUpdateCompression run
        /// immediately; UpdateCompression encodes entries added later, and EndCompression writes
        /// the image.
        /// </summary>
        public void BeginCompression(System.IO.Stream Destination)
        {
            if (this.FCompressing)
            {
                throw new SBTarUtils.EElTarError("Invalid method sequence");
            }

            if (Destination == null)
            {
                if (!this.FOpened)
                {
                    throw new SBTarUtils.EElTarFatalError("Archive is not opened");
                }
                else if (this.NewArchive)
                {
                    throw new SBTarUtils.EElTarFatalError("For the new archive must be specified file or stream");
                }

                this.FSameArchive = true;
                // In-place output is never closed at the end, because EndCompression skips the
                // close when FSameArchive is set.
                this.FOutputStream = this.FInputStream;
            }
            else
            {
                this.FSameArchive = false;
                this.FOutputStream = Destination;
                this.FOwnOutputStream = false;
            }

            try
            {
                {
                    this.FCompressing = true;
                    this.InternalBeginCompression();
                    this.InternalUpdateCompression();
                }
            }
            catch
            {
                // A failure during setup clears the flag, so BeginCompression may be called again.
                this.FCompressing = false;
                throw;
            }
        }

        /// <summary>
        /// Opens the named file through the adapter, which the writer then owns. A blank or
        /// whitespace-only name falls back to in-place writing. For an existing file, the
        /// user-action event decides: 4097 overwrites, 4098 throws, and any other value is
        /// rejected. Action starts at 0, so a missing or silent handler makes the call throw.
        /// </summary>
        public void BeginCompression(string Destination)
        {
            int Action = 0;
            if (this.FCompressing)
            {
                throw new SBTarUtils.EElTarError("Invalid method sequence");
            }

            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = this.CurrentFSAdapter();
            if ((SBUtils.__Global.Length(SBStrUtils.__Global.StringTrim(Destination)) == 0))
            {
                this.BeginCompression((System.IO.Stream) (null));
            }
            else
            {
                this.FSameArchive = false;
                if (FSAdapter.FileExists(Destination))
                {
                    this.DoUserActionNeeded(4098, "File already exists", null, ref Action);
                    if (Action == 4098)
                    {
                        throw new SBTarUtils.EElTarFatalError("File already exists");
                    }
                    else if (Action != 4097)
                    {
                        throw new SBTarUtils.EElTarFatalError("Invalid action requested");
                    }
                }

                // The opened file is stored straight into FOutputStream through the ref argument.
                int Result = FSAdapter.GetFileStream(Destination, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref this.FOutputStream);
                if ((Result != 0))
                {
                    SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Result, Destination);
                }

                this.FOwnOutputStream = true;
                this.FCompressing = true;
                this.InternalBeginCompression();
                this.InternalUpdateCompression();
            }
        }

        /// <summary>
        /// Adds the sizes of newly added files to the progress total, walking back from the end
        /// until the first stored entry, then encodes them. Example: a total of 1000 with two new
        /// files of 200 and 300 becomes 1500.
        /// </summary>
        public void UpdateCompression()
        {
            if (!this.FCompressing)
            {
                throw new SBTarUtils.EElTarError("Invalid method sequence");
            }

            {
                for (int i = this.FArchiveEntries.Count - 1; i >= 0; i--)
                {
                    if ((this.FArchiveEntries[i] as SBArcTar.TElTarArchiveDirectoryEntry).FAlreadyCompressed)
                    {
                        break;
                    }

                    if (!(this.FArchiveEntries[i] as SBArcTar.TElTarArchiveDirectoryEntry).IsDirectory)
                    {
                        this.FOverallTotal = this.FOverallTotal + (this.FArchiveEntries[i] as SBArcTar.TElTarArchiveDirectoryEntry).FileSize;
                    }
                }
            }

            this.InternalUpdateCompression();
        }

        /// <summary>
        /// Encodes any entries still pending, writes the image, and closes the output only when the
        /// writer opened it and it is not the source archive.
        /// </summary>
        public void EndCompression()
        {
            if (!this.FCompressing)
            {
                throw new SBTarUtils.EElTarError("Invalid method sequence");
            }

            // Entries added since the last update are encoded before the image is written.
            this.InternalUpdateCompression();
            this.InternalFinishCompression();
            if ((this.FOwnOutputStream && !this.FSameArchive))
            {
                this.FOutputStream.Close();
                object __tempobject16 = this.FOutputStream;
                SBUtils.__Global.FreeAndNil(ref __tempobject16);
                this.FOutputStream = (System.IO.Stream)(__tempobject16);
            }

            // The reference is dropped in every case; only an owned stream was closed above.
            this.FOutputStream = ((System.IO.Stream)(null));
            this.FCompressing = false;
        }

        /// <summary>
        /// Runs a complete pass in one call. A null destination, or the reader's own input stream,
        /// means in-place rewriting, which is allowed only for an opened archive that is not new.
        /// Afterwards the output reference is dropped but the stream is not closed, and
        /// FCompressing is cleared even when the pass throws.
        /// </summary>
        public virtual void Compress(System.IO.Stream Destination)
        {
            {
                if ((1 - ((int)(SBUtils.__Global.GetTimeLen()))) != 0)
                {
                    SBArcBase.__Global.TickCounter();
                }

                if (this.FCompressing)
                {
                    throw new SBTarUtils.EElTarError("Invalid method sequence");
                }

                // Passing the reader's own input stream is treated the same as null, so the offset
                // rules for in-place writing apply.
                if ((Destination == null) || (this.FInputStream == Destination))
                {
                    if (!this.FOpened)
                    {
                        throw new SBTarUtils.EElTarFatalError("Archive is not opened");
                    }
                    else if (this.NewArchive)
                    {
                        throw new SBTarUtils.EElTarFatalError("For the new archive must be specified file or stream");
                    }

                    this.FSameArchive = true;
                    this.FOutputStream = this.FInputStream;
                }
                else
                {
                    this.FSameArchive = false;
                    this.FOutputStream = Destination;
                    this.FOwnOutputStream = false;
                }

                this.FCompressing = true;
                try
                {
                    this.InternalCompress();
                }
                finally
                {
                    this.FCompressing = false;
                    this.FOutputStream = ((System.IO.Stream)(null));
                }
            }
        }

        /// <summary>
        /// Writes a complete pass into a file the writer opens, after the same overwrite prompt as
        /// BeginCompression(string). The file is closed and freed in finally even if compression
        /// fails. Only an empty string, not whitespace, falls back to in-place rewriting.
        /// </summary>
        public virtual void Compress(string Destination)
        {
            int Action = 0;
            if ((1 - ((int)(SBUtils.__Global.GetTimeLen()))) != 0)
            {
                SBArcBase.__Global.TickCounter();
            }

            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = this.CurrentFSAdapter();
            if (this.FCompressing)
            {
                throw new SBTarUtils.EElTarError("Invalid method sequence");
            }

            if ((SBUtils.__Global.Length(Destination) == 0))
            {
                this.Compress((System.IO.Stream) (null));
            }
            else
            {
                this.FSameArchive = false;
                if (FSAdapter.FileExists(Destination))
                {
                    this.DoUserActionNeeded(4098, "File already exists", null, ref Action);
                    if (Action == 4098)
                    {
                        throw new SBTarUtils.EElTarFatalError("File already exists");
                    }
                    else if (Action != 4097)
                    {
                        throw new SBTarUtils.EElTarFatalError("Invalid action requested");
                    }
                }

                // Failure to open is raised before FCompressing is set, so no pass is left open.
                int Result = FSAdapter.GetFileStream(Destination, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref this.FOutputStream);
                if ((Result != 0))
                {
                    SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Result, Destination);
                }

                this.FOwnOutputStream = true;
                this.FCompressing = true;
                try
                {
                    this.InternalCompress();
                }
                finally
                {
                    this.FCompressing = false;
                    this.FOutputStream.Close();
                    object __tempobject17 = this.FOutputStream;
                    SBUtils.__Global.FreeAndNil(ref __tempobject17);
                    this.FOutputStream = (System.IO.Stream)(__tempobject17);
                }
            }
        }

        /// <summary>
        /// Rewrites the opened archive in place.
        /// </summary>
        public virtual void Compress()
        {
            this.Compress((System.IO.Stream) (null));
        }

        /// <summary>
        /// Closes the reading side first, then finishes any open pass. For a new archive, it also
        /// discards the entry tree and the list and clears FNewArchive. An archive read from a
        /// source keeps its entries.
        /// </summary>
        public override void Close()
        {
            {
                base.Close();
                if (this.FCompressing)
                {
                    this.EndCompression();
                }

                // Only a new archive's entries are discarded here; an archive read from a source
                // keeps them.
                if (!this.FNewArchive)
                {
                    return;
                }

                this.Directory.Clear();
                this.FArchiveEntries.Clear();
                this.FNewArchive = false;
            }
        }

        /// <summary>
        /// Owner id applied by Add; 0 leaves new entries' UID unchanged.
        /// </summary>
        public int UID
        {
            get
            {
                return this.FTarUID;
            }

            set
            {
                this.FTarUID = value;
            }
        }

        /// <summary>
        /// Group id applied by Add; 0 leaves new entries' GID unchanged.
        /// </summary>
        public int GID
        {
            get
            {
                return this.FTarGID;
            }

            set
            {
                this.FTarGID = value;
            }
        }

        /// <summary>
        /// Read by every Add overload that builds from a path when a same-named child already
        /// exists.
        /// </summary>
        public SBArcBase.TSBArcReplaceMode ReplaceMode
        {
            get
            {
                return this.FReplaceMode;
            }

            set
            {
                this.FReplaceMode = value;
            }
        }

        /// <summary>
        /// Read-only. Set by CreateArchive and cleared by Close.
        /// </summary>
        public bool NewArchive
        {
            get
            {
                return this.FNewArchive;
            }
        }

        /// <summary>
        /// Not validated here. An out-of-range value is rejected when a compressed pass begins, not
        /// when it is set.
        /// </summary>
        public uint CompressionLevel
        {
            get
            {
                return this.FCompressionLevel;
            }

            set
            {
                this.FCompressionLevel = value;
            }
        }

        /// <summary>
        /// Consulted only for entries whose InputStream is null.
        /// </summary>
        public event SBArcTar.TSBTarCompressionStreamNeededEvent OnCompressionStreamNeeded
        {
            add
            {
                this.FOnCompressionStreamNeeded = ((SBArcTar.TSBTarCompressionStreamNeededEvent)(System.Delegate.Combine(this.FOnCompressionStreamNeeded, value)));
            }

            remove
            {
                this.FOnCompressionStreamNeeded = ((SBArcTar.TSBTarCompressionStreamNeededEvent)(System.Delegate.Remove(this.FOnCompressionStreamNeeded, value)));
            }
        }

        /// <summary>
        /// A handler may clear DoCompress to leave a stored entry out of the rewritten image.
        /// </summary>
        public event SBArcTar.TSBTarCompressionStartEvent OnCompressionStart
        {
            add
            {
                this.FOnCompressionStart = ((SBArcTar.TSBTarCompressionStartEvent)(System.Delegate.Combine(this.FOnCompressionStart, value)));
            }

            remove
            {
                this.FOnCompressionStart = ((SBArcTar.TSBTarCompressionStartEvent)(System.Delegate.Remove(this.FOnCompressionStart, value)));
            }
        }

        /// <summary>
        /// Raised after each stored entry is copied.
        /// </summary>
        public event SBArcTar.TSBTarCompressionFinishedEvent OnCompressionFinished
        {
            add
            {
                this.FOnCompressionFinished = ((SBArcTar.TSBTarCompressionFinishedEvent)(System.Delegate.Combine(this.FOnCompressionFinished, value)));
            }

            remove
            {
                this.FOnCompressionFinished = ((SBArcTar.TSBTarCompressionFinishedEvent)(System.Delegate.Remove(this.FOnCompressionFinished, value)));
            }
        }

        public event SBArcTar.TSBTarCompressionTarToGZipStartEvent OnCompressionTarToGZipStart
        {
            add
            {
                this.FOnCompressionTarToGZipStart = ((SBArcTar.TSBTarCompressionTarToGZipStartEvent)(System.Delegate.Combine(this.FOnCompressionTarToGZipStart, value)));
            }

            remove
            {
                this.FOnCompressionTarToGZipStart = ((SBArcTar.TSBTarCompressionTarToGZipStartEvent)(System.Delegate.Remove(this.FOnCompressionTarToGZipStart, value)));
            }
        }

        public event SBArcTar.TSBTarCompressionTarToGZipFinishedEvent OnCompressionTarToGZipFinished
        {
            add
            {
                this.FOnCompressionTarToGZipFinished = ((SBArcTar.TSBTarCompressionTarToGZipFinishedEvent)(System.Delegate.Combine(this.FOnCompressionTarToGZipFinished, value)));
            }

            remove
            {
                this.FOnCompressionTarToGZipFinished = ((SBArcTar.TSBTarCompressionTarToGZipFinishedEvent)(System.Delegate.Remove(this.FOnCompressionTarToGZipFinished, value)));
            }
        }

        public event SBArcTar.TSBTarCompressionTarToBZip2StartEvent OnCompressionTarToBZip2Start
        {
            add
            {
                this.FOnCompressionTarToBZip2Start = ((SBArcTar.TSBTarCompressionTarToBZip2StartEvent)(System.Delegate.Combine(this.FOnCompressionTarToBZip2Start, value)));
            }

            remove
            {
                this.FOnCompressionTarToBZip2Start = ((SBArcTar.TSBTarCompressionTarToBZip2StartEvent)(System.Delegate.Remove(this.FOnCompressionTarToBZip2Start, value)));
            }
        }

        public event SBArcTar.TSBTarCompressionTarToBZip2FinishedEvent OnCompressionTarToBZip2Finished
        {
            add
            {
                this.FOnCompressionTarToBZip2Finished = ((SBArcTar.TSBTarCompressionTarToBZip2FinishedEvent)(System.Delegate.Combine(this.FOnCompressionTarToBZip2Finished, value)));
            }

            remove
            {
                this.FOnCompressionTarToBZip2Finished = ((SBArcTar.TSBTarCompressionTarToBZip2FinishedEvent)(System.Delegate.Remove(this.FOnCompressionTarToBZip2Finished, value)));
            }
        }

        /// <summary>
        /// Factory descriptor, so code holding a base archive MetaClass can create writers. The
        /// single shared instance is built by the static constructor.
        /// </summary>
        public class MetaClass : SBArcTar.TElTarReader.MetaClass
        {
            internal static readonly SBArcTar.TElTarWriter.MetaClass fInstance;
            public MetaClass() : base()
            {
            }

            public static new SBArcTar.TElTarWriter.MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            /// <summary>
            /// Reports the writer type, not the reader type that the base descriptor describes.
            /// </summary>
            public override System.Type ActualType
            {
                get
                {
                    return typeof(SBArcTar.TElTarWriter);
                }
            }

            static MetaClass()
            {
                fInstance = new SBArcTar.TElTarWriter.MetaClass();
            }

            /// <summary>
            /// Creates a writer with the given owner.
            /// </summary>
            public override object @new(SBUtils.TSBComponentBase AOwner)
            {
                return new SBArcTar.TElTarWriter(AOwner);
            }

            /// <summary>
            /// Creates a writer with no owner.
            /// </summary>
            public object @new()
            {
                return new SBArcTar.TElTarWriter();
            }
        }

        /// <summary>
        /// Returns the shared descriptor instead of a new object on each call.
        /// </summary>
        public override SBArcBase.TElBaseArchive.MetaClass GetMetaClass()
        {
            return TElTarWriter.MetaClass.Instance;
        }
    }
}
