/*
 * Wraps streams so data can be transformed in chunks while it is read or written.
 * TElCustomCompressingStream pulls from the source only when a caller reads. It reads the source
 * in 32 KB chunks, passes each through the overridable CompressNextChunk hook, and parks any
 * output that does not fit the caller's buffer in a spool for the next Read. When the source runs
 * out, the output of FinalizeCompression is emitted. TElCustomDecompressingStream works the other
 * way: each Write goes through DecompressNextChunk straight to the destination, and FinalizeOutput
 * must be called to write the trailing bytes from FinalizeDecompression. The default hooks copy
 * bytes unchanged, so subclasses supply the actual transform, and in both classes the Initialize
 * hook runs on the first Read or Write.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBComprStream;

namespace SBComprStream
{
    [ComVisible(true)]
    public class __Global
    {
        /// <summary>
        /// Message texts for stream errors; SStreamNotReadable is the message the decompressing
        /// stream's Read throws with.
        /// </summary>
        internal const string
                  SNonZeroOffsetsNotSupported = "Non-zero offsets are not supported",
                  SStreamNotReadable = "Stream does not support reading"; 
    }

    [ComVisible(true)]
    public class Unit : __Global
    {
    }

    [ComVisible(true)]
    public class TElCustomCompressingStream : Stream, IDisposable
    {
        /// <summary>
        /// FRead counts source bytes consumed so far, and FWritten counts transformed bytes handed
        /// to callers, which Position reports.
        /// </summary>
        private Stream FSourceStream;
        private long FRead, FWritten;
        /// <summary>
        /// Holds transformed bytes that were produced but did not fit into an earlier caller
        /// buffer; they are delivered first on the next Read.
        /// </summary>
        private byte[] FSpool;
#pragma warning disable 219
        /// <summary>
        /// FTotalIn is the number of source bytes this stream will consume, fixed in the
        /// constructor. FTotalOut is set to -1 there, and Length returns it.
        /// </summary>
        private long FTotalIn, FTotalOut;
        /// <summary>
        /// FFinalized ensures FinalizeCompression runs at most once, whether from Read or Destroy.
        /// </summary>
        private bool FInitialized, FFinalized;
        private bool FReleaseSourceStream;
        /// <summary>
        /// Takes bytes from the front of the spool and shifts the rest down. For example, with a
        /// 10-byte spool and Size 4 it copies 4 bytes, moves the other 6 to index 0 and shrinks the
        /// spool to 6. It returns 0 when the spool is empty.
        /// </summary>
        int ReadFromSpool(byte[] Buffer, int StartIndex, int Size)
        {
            int Result = (int)SBUtils.__Global.Min(Size, SBUtils.__Global.GetLength(FSpool));
            SBUtils.__Global.SBMove(FSpool, 0, Buffer, StartIndex, Result);
            SBUtils.__Global.SBMove(FSpool, Result, FSpool, 0, SBUtils.__Global.GetLength(FSpool) - Result);
            SBUtils.__Global.SetLength(ref FSpool, SBUtils.__Global.GetLength(FSpool) - Result);
            return Result;
        }
        /// <summary>
        /// Appends to the end of the spool, so leftover output keeps its original order across
        /// Reads.
        /// </summary>
        void WriteToSpool(byte[] Buffer, int StartIndex, int Size)
        {
            int OldSize = SBUtils.__Global.GetLength(FSpool);
            SBUtils.__Global.SetLength(ref FSpool, OldSize + Size);
            SBUtils.__Global.SBMove(Buffer, StartIndex, FSpool, OldSize, Size);
        }
        /// <summary>
        /// Called once, just before the first chunk is transformed.
        /// </summary>
        protected virtual void InitializeCompression()
        {
        }
        /// <summary>
        /// Returns the transformed form of Size bytes from Buffer; the result may be longer or
        /// shorter than the input, and Read spools any excess.
        /// </summary>
        protected virtual byte[] CompressNextChunk(byte[] Buffer, int StartIndex, int Size)
        {
            return SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
        }
        /// <summary>
        /// Returns any trailing output after the last chunk. Read calls it when the source yields
        /// no more bytes. Destroy also calls it if reading began but never reached the end, and
        /// discards what it returns.
        /// </summary>
        protected virtual byte[] FinalizeCompression()
        {
            return SBUtils.__Global.EmptyArray();
        }
        /// <summary>
        /// Routes managed disposal to Destroy, so releasing the source and closing finalization
        /// happen on Dispose.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            if (Disposing)
                Destroy();
                        
            base.Dispose(Disposing);
        }
        /// <summary>
        /// Reads the source's Length and Position here, so the source must report both. Count 0
        /// means everything from the current position; otherwise Count is capped to what remains.
        /// For example, with Length 1000 and Position 200, Count 500 gives FTotalIn 500, while
        /// Count 2000 gives 800.
        /// </summary>
        public TElCustomCompressingStream(Stream SourceStream, long Count = 0, bool ReleaseSourceStream = false)
        {
            FSourceStream = SourceStream;
            FRead = 0;
            FWritten = 0;
            SBUtils.__Global.SetLength(ref FSpool, 0);
            if (Count == 0)
                FTotalIn = SourceStream.Length - SourceStream.Position;
            else
                FTotalIn = SBUtils.__Global.Min(Count, SourceStream.Length - SourceStream.Position);
            FTotalOut = -1;
            FInitialized = false;
            FFinalized = false;
            FReleaseSourceStream = ReleaseSourceStream;
        }

        public virtual void Destroy()
        {
            // The source is freed only when the caller passed ReleaseSourceStream true; otherwise
            // the caller keeps ownership.
            if (FReleaseSourceStream)
            {
                object temp = FSourceStream;
                SBUtils.__Global.FreeAndNil(ref temp);
                FSourceStream = (Stream) (temp);
            }
            
            if ((!FFinalized) && FInitialized)
                FinalizeCompression();
            SBUtils.__Global.ReleaseArray(ref FSpool);
        }

        /// <summary>
        /// Reports read, seek and write support, although only Read moves data.
        /// </summary>
        public override bool CanRead
        {
            get { return true; }
        }
        public override bool CanSeek
        {
            get { return true; }
        }
        public override bool CanWrite
        {
            get { return true; }
        }
        public override long Length
        {
            get { return FTotalOut; }
        }
        public override long Position
        {
            // Returns the count of transformed bytes delivered; the setter ignores the value.
            get { return FWritten; }
            set { }
        }
        

        public override void Flush()
        {
        }
        /// <summary>
        /// Never moves the stream. A zero offset from End reports FTotalOut, a zero offset from
        /// Current reports FWritten, and every other request returns 0.
        /// </summary>
        public override long Seek(long Offset, SeekOrigin Origin)
        {
            long Result;
            if (Origin == SeekOrigin.End && Offset == 0)
                Result = FTotalOut;
            else if (Origin == SeekOrigin.Current && Offset == 0)
                Result = FWritten;
            else
                Result = 0;
            return Result;
        }
        public override void SetLength(long Value)
        {
        }
        public override int Read(byte[] Buffer, int Offset, int Count)
        {
            int Result;
            int Count2, UnpackedSize, ActualRead;
            byte[] InBuffer = null, OutBuffer = null;
            int Offset2;	
            // The initialize hook is deferred until the first Read, so constructing the stream
            // never starts a transform.
            if (!FInitialized)
            {
                InitializeCompression();
                FInitialized = true;
            }
            
            //compress input data
            SBUtils.__Global.SetLength(ref InBuffer, 32768);
            // InBuffer is released in finally, so it is freed even if the source or a hook throws.
            try
            {
                Result = 0;
                Count2 = Count;
                Offset2 = Offset;
                // Spooled bytes go first, so output left over from an earlier call precedes
                // anything newly produced.
                ActualRead = ReadFromSpool(Buffer, Offset2, Count2);
                Offset2 += ActualRead;
                Count2 -= ActualRead;
                FWritten += ActualRead;
                Result += ActualRead;
                // Each pass reads one source chunk and keeps going until the caller's Count is
                // filled or the stream ends.
                while (Count2 > 0)
                {
                    // Limits the read to the source bytes still allowed. For example, with
                    // FTotalIn 70000 and FRead 65536 it asks for 4464 bytes, so source data past
                    // FTotalIn is never consumed.
                    int ReadFromStreamSize = (int)SBUtils.__Global.Min(FTotalIn - FRead, SBUtils.__Global.GetLength(InBuffer));
                    ActualRead = FSourceStream.Read(InBuffer, 0, ReadFromStreamSize);
                 
                    FRead += ActualRead;
                    // Data from the source is transformed. The first empty source read triggers
                    // finalization. Later empty reads produce nothing.
                    if (ActualRead > 0)
                    {
                        OutBuffer = CompressNextChunk(InBuffer, 0, ActualRead);
                        UnpackedSize = SBUtils.__Global.GetLength(OutBuffer); 
                    }
                    else if (! FFinalized)
                    {
                        OutBuffer = FinalizeCompression();
                        UnpackedSize = SBUtils.__Global.GetLength(OutBuffer);
                        FFinalized = true;
                    }
                    else
                    {
                        SBUtils.__Global.SetLength(ref OutBuffer, 0);
                        UnpackedSize = 0;
                    }

                    // Copies as much as fits into the caller's buffer. If a chunk yields 100 bytes
                    // and 30 are still wanted, 30 are copied and the other 70 are spooled.
                    ActualRead = (int)SBUtils.__Global.Min(UnpackedSize, Count2);
                    if (ActualRead > 0)
                        SBUtils.__Global.SBMove(OutBuffer, 0, Buffer, Offset2, ActualRead);
                    Offset2 += ActualRead;
                    FWritten += ActualRead;
                    Result += ActualRead;
                    Count2 -= ActualRead;
                    if (UnpackedSize > ActualRead)
                        WriteToSpool(OutBuffer, ActualRead, UnpackedSize - ActualRead);

                    SBUtils.__Global.ReleaseArray(ref OutBuffer);
                    // Stops once finalization is done and the spool is drained. Each later Read
                    // then returns 0, which callers take as end of stream.
                    if (FFinalized && SBUtils.__Global.GetLength(FSpool) == 0)
                        break;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref InBuffer);
            }
            return Result;
        }

        /// <summary>
        /// Writes are accepted and ignored.
        /// </summary>
        public override void Write(byte[] Buffer, int Offset, int Count)
        {
        }
    }

    [ComVisible(true)]
    public class TElCustomDecompressingStream : Stream, IDisposable
    {
        /// <summary>
        /// The decompressor's transformed output is written to FDestStream.
        /// </summary>
        private Stream FDestStream;
        private long FRead, FWritten;
        private byte[] FSpool;
        private bool FInitialized, FFinalized;
        /// <summary>
        /// When true, Destroy frees FDestStream.
        /// </summary>
        private bool FReleaseDestStream;
        protected virtual void InitializeDecompression()
        {
        }
        /// <summary>
        /// Transforms the Size bytes of one Write; the default returns an unchanged copy.
        /// </summary>
        protected virtual byte[] DecompressNextChunk(byte[] Buffer, int StartIndex, int Size)
        {
            return SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
        }
        /// <summary>
        /// Returns trailing output, which FinalizeOutput writes after the last chunk.
        /// </summary>
        protected virtual byte[] FinalizeDecompression()
        {
            return SBUtils.__Global.EmptyArray();
        }
        /// <summary>
        /// Destroy does not call FinalizeOutput, so callers must call FinalizeOutput before
        /// disposing or trailing output is not written.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            if (Disposing)
                Destroy();

            base.Dispose(Disposing);
        }
        public TElCustomDecompressingStream(Stream DestStream, bool ReleaseDestStream = false)
        {
            FDestStream = DestStream;
            FRead = 0;
            FWritten = 0;
            SBUtils.__Global.SetLength(ref FSpool, 0);
            FInitialized = false;
            FFinalized = false;
            FReleaseDestStream = ReleaseDestStream;
        }

        public virtual void Destroy()
        {
            if (FReleaseDestStream)
            {
                object temp = FDestStream;
                SBUtils.__Global.FreeAndNil(ref temp);
                FDestStream = (Stream) (temp);
            }
            
            SBUtils.__Global.ReleaseArray(ref FSpool);
        }

        /// <summary>
        /// Does nothing until at least one Write has run the initialize hook. After that it writes
        /// any non-empty trailing output and marks the stream finalized.
        /// </summary>
        public void FinalizeOutput()
        {
            byte[] InputBuffer;
            if (FInitialized)
            {
                InputBuffer = FinalizeDecompression();
                if (SBUtils.__Global.GetLength(InputBuffer) > 0)
                        FDestStream.Write(InputBuffer, 0, SBUtils.__Global.GetLength(InputBuffer));
                FFinalized = true;
                SBUtils.__Global.ReleaseArray(ref InputBuffer);
            }
            else
                InputBuffer = SBUtils.__Global.EmptyArray();
        }
        /// <summary>
        /// The stream is write-only: reads throw, and seeking never moves anything.
        /// </summary>
        public override bool CanRead
        {
            get
            {
                return false;
            }
        }
        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }
        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Length and Position both report FWritten.
        /// </summary>
        public override long Length
        {
            get
            {
                return FWritten;
            }
        }
        public override long Position
        {
            get 
            {
                return FWritten;
            }
            set
             {
             }
        }

        public override void Flush()
        {
        }
        /// <summary>
        /// Only answers zero-offset queries from End or Current, both with FWritten; everything
        /// else returns 0.
        /// </summary>
        public override long Seek(long Offset, SeekOrigin Origin)
        {
            long Result;
            if (Origin == SeekOrigin.End && Offset == 0)
                Result = FWritten;
            else if (Origin == SeekOrigin.Current && Offset == 0)
                Result = FWritten;
            else
                Result = 0;
            return Result; 
        }
        public override void SetLength(long Value)
        {
        }
        public override int Read(byte[] Buffer, int Offset, int Count)
        {
            throw new EElDecompressingStreamError(__Global.SStreamNotReadable);
        }
        public override void Write(byte[] Buffer, int Offset, int Count)
        {
            // The initialize hook runs on the first Write only.
            if (!FInitialized)
            {
                InitializeDecompression();
                FInitialized = true;
            }
            // Each Write is transformed on its own and forwarded at once; nothing is buffered
            // here, so empty results simply write nothing.
            byte[] InputBuffer = DecompressNextChunk(Buffer, Offset, Count); 
            if (SBUtils.__Global.GetLength(InputBuffer) > 0)
                    FDestStream.Write(InputBuffer, 0, SBUtils.__Global.GetLength(InputBuffer));
            SBUtils.__Global.ReleaseArray(ref InputBuffer);
        }
        /// <summary>
        /// Exposes the wrapped destination stream.
        /// </summary>
        public Stream DestStream
        {
            get
            {
                return FDestStream;
            }
        }
    }
}
