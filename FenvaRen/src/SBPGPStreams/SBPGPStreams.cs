/*
 * Two PGP stream stages: one compresses its input into an OpenPGP compressed-data packet with zlib
 * or bzip2, the other parses such a packet and writes out the decompressed bytes. On the
 * compressing side, DataAvailable reads input in 64 KiB chunks and ProcessBlock compresses each
 * chunk into the internal buffer FBuffer. Repeated FCompressed.DataAvailable calls then drain
 * FBuffer through OnEntityRead, and the packet bytes reach the output through OnEntityWrite. On
 * the decompressing side, DataAvailable drives a stream processor that pulls input through
 * OnProcessorRead, reports packets to OnProcessorPacket and passes the packet body to
 * ProcessBlock. Initialize must run before the first block on both sides, because it sets up the
 * contexts and event handlers.
 */
namespace SBPGPStreams
{

using System;
using System.Runtime.InteropServices;
using SBUtils;


using SBZlib;
using SBBzip2;
using SBPGPEntities;
using SBPGPExceptions;
// streams

[ComVisible(true)]
public class TElPGPCompressingStream : TElPGPStream
{
    /// <summary>
    /// Algorithm ids as kept in FAlgorithm and written into the packet's Algorithm byte; ZIP is
    /// never compressed as such, because Initialize maps it to zlib.
    /// </summary>
    private const int CompressZlib = 1;
    private const int CompressZip = 2;
    private const int CompressBzip2 = 3;
    /// <summary>
    /// FState value set once the compressed entity reports that it has finished; DataAvailable then
    /// skips a second finalization.
    /// </summary>
    private const int StateFinished = 255;
    /// <summary>
    /// Size of each input read and capacity of the buffer that receives zlib's final output.
    /// </summary>
    private const int CopyBufferSize = 65536;

    /// <summary>
    /// Kept within 1..9 by SetCompressionLevel; the constructor sets 9.
    /// </summary>
    private int FCompressionLevel;
    private int FAlgorithm;
    protected TElPGPCompressed FCompressed;
    protected SBZlib.TZlibContext strm;
    protected SBBzip2.TBzip2Context bz_strm;
    /// <summary>
    /// Output callback for bzip2 compression and finalization: each compressed piece is appended to
    /// FBuffer, which is later drained through OnEntityRead.
    /// </summary>
    bool Bzip2Output(byte[] Buffer, int StartIndex, int Size, object Param)
    {
        WriteToInternalBuffer(Buffer, StartIndex, Size);
        return true;
    }

    /// <summary>
    /// Out-of-range values are ignored without error, so setting 0 or 10 leaves the previous level
    /// in place.
    /// </summary>
    void SetCompressionLevel(int Value)
    {
        if ((Value >= 1) && (Value <= 9))
            FCompressionLevel = Value;
    }

    protected override void Initialize()
    {
        if (FAlgorithm == CompressZip)
            FAlgorithm = CompressZlib;
        if (FAlgorithm == CompressZlib)
            SBZlib.__Global.InitializeCompressionEx(ref strm, FCompressionLevel);
        else if (FAlgorithm == CompressBzip2)
            SBBzip2.__Global.InitializeCompression(ref bz_strm, FCompressionLevel, 0, 30);
        else
            throw new EElPGPCompressionStreamException(string.Format("Unknown compression algorithm: {0}", FAlgorithm));
        FCompressed.OldPacket = FUseOldPackets;
        FCompressed.AsyncMode = true;
        // The entity pulls compressed bytes through OnEntityRead and emits packet bytes through
        // OnEntityWrite; it is driven by the FCompressed.DataAvailable loops below.
        FCompressed.OnRead += OnEntityRead;
        FCompressed.OnWrite += OnEntityWrite;
        FCompressed.OnFinish += OnEntityFinish;
        FCompressed.OnTemporaryStream += OnEntityTempStream;
        FCompressed.OldPacket = UseOldPackets;
        FCompressed.WriteFixedLength = UseOldPackets;
        FCompressed.Algorithm = (byte)FAlgorithm;
        // Starts the entity's save; the bytes it produces reach this stream's output only through
        // OnEntityWrite.
        FCompressed.Save(null, null);
    }

    /// <summary>
    /// Only zlib and bzip2 can arrive here, since Initialize has already mapped ZIP to zlib.
    /// </summary>
    protected override void ProcessBlock(byte[] Buffer, int Index, int Size)
    {
        if (FAlgorithm == CompressZlib)
            ProcessBlockZIP(Buffer, Index, Size);
        else if (FAlgorithm == CompressBzip2)
            ProcessBlockBZIP2(Buffer, Index, Size);
        else
            throw new EElPGPCompressionStreamException(string.Format("Unknown compression algorithm: {0}", FAlgorithm));
    }

    protected void ProcessBlockZIP(byte[] Buffer, int Index, int Size)
    {
        byte[] TempBuffer = null;
        try
        {
            if (Size > 0)
            {
                // Output capacity is the input size plus 33280 bytes of slack, so a 65536-byte
                // block needs 98816 bytes; FTempBuffer only grows and is reused by later blocks.
                uint RealSize = (uint)(Size + 32768 + 512);
                if (FTempBufferSize < RealSize)
                {
                    SBUtils.__Global.SetLength(ref FTempBuffer, (int)(RealSize));
                    FTempBufferSize = RealSize;
                }
                try
                {
                    // The slice is copied into its own array because CompressEx is given an array
                    // and a length, with no start index.
                    TempBuffer = SBStrUtils.__Global.SBCopy(Buffer, Index, Size);
                    SBZlib.__Global.CompressEx(ref strm, TempBuffer, (uint)Size, ref FTempBuffer, ref RealSize, false);
                }
                catch (Exception E)
                {
                    // DefaultExceptionHandler decides whether the original exception is rethrown;
                    // otherwise its message is wrapped in a compression exception.
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    throw new EElPGPCompressionStreamException(E.Message);
                }

                WriteToInternalBuffer(FTempBuffer, 0, (int)RealSize);
                // Each FCompressed.DataAvailable pulls bytes through OnEntityRead, which shrinks
                // FBuffer, so the loop runs until everything queued has been handed to the entity.
                while ((FBuffer != null ? FBuffer.Length : 0) > 0)
                    FCompressed.DataAvailable();
            }
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref TempBuffer);
        }
    }

    /// <summary>
    /// Unlike the zlib path, no scratch buffer is needed: output is delivered piecewise through
    /// Bzip2Output into FBuffer.
    /// </summary>
    protected void ProcessBlockBZIP2(byte[] Buffer, int Index, int Size)
    {
        if (Size > 0)
        {
            try
            {
                SBBzip2.__Global.Compress(ref bz_strm, Buffer, Index, (uint)Size, Bzip2Output, null);
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                throw new EElPGPCompressionStreamException(E.Message);
            }

            while ((FBuffer != null ? FBuffer.Length : 0) > 0)
                FCompressed.DataAvailable();
        }
    }

    /// <summary>
    /// Left empty because the compressor is finalized in DataAvailable once the input reports its
    /// last chunk.
    /// </summary>
    protected override void NFinalize()
    {
    }

    /// <summary>
    /// Gives the entity up to MaxSize bytes from the front of FBuffer, then moves the rest down and
    /// trims it. For example, 100 queued bytes and MaxSize 40 give Written 40, leave 60 bytes, and
    /// set Last to false. Last takes FLastChunk only when the buffer is empty.
    /// </summary>
    protected void OnEntityRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
    {
        Written = (int)(SBUtils.__Global.Min(FBuffer != null ? FBuffer.Length : 0, MaxSize));
        SBUtils.__Global.SBMove(FBuffer, 0, Buffer, 0, Written);
        SBUtils.__Global.SBMove(FBuffer, Written, FBuffer, 0, (FBuffer != null ? FBuffer.Length : 0) - Written);
        SBUtils.__Global.SetLength(ref FBuffer, (FBuffer != null ? FBuffer.Length : 0) - Written);
        if ((FBuffer != null ? FBuffer.Length : 0) == 0)
            Last = FLastChunk;
        else
            Last = false;
    }

    protected void OnEntityWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
    {
        WriteToOutput(Buffer, Index, Size);
    }

    /// <summary>
    /// Marks the stream finished, raises OnFinish, then pokes the next stream in the chain so that
    /// it can pull the output.
    /// </summary>
    protected void OnEntityFinish(object Sender)
    {
        FState = StateFinished;
        if (FOnFinish != null)
            FOnFinish(this);
        if (FPassTo != null)
            FPassTo.DataAvailable();
    }

    public TElPGPCompressingStream() :
        base()

    {
        FCompressed = new TElPGPCompressed();
        FCompressionLevel = 9;
        FAlgorithm = CompressZlib;
    }

    /// <summary>
    /// FreeAndNil takes an object by ref, so the field goes through a temporary and is then
    /// assigned back, which leaves it null.
    /// </summary>
    public override void Destroy()
    {
        object tmpRef = FCompressed;
        SBUtils.__Global.FreeAndNil(ref tmpRef);
        FCompressed = (TElPGPCompressed)(tmpRef);
        base.Destroy();
    }

    /// <summary>
    /// Each call handles one input chunk; on the last chunk it also flushes the compressor and
    /// drains everything so the packet is closed.
    /// </summary>
    public override void DataAvailable()
    {
        byte[] TempBuffer = null;
        bool Last = false;
        try
        {
            SBUtils.__Global.SetLength(ref TempBuffer, CopyBufferSize);
            int Written = ReadFromInput(ref TempBuffer, CopyBufferSize, ref Last);
            // FLastChunk stays false while blocks are processed, so that OnEntityRead cannot
            // report Last before the finalization bytes are queued.
            FLastChunk = false;
            ProcessBlock(TempBuffer, 0, Written);
            // The FState check keeps the compressor from being finalized again after the entity
            // has already finished.
            if ((Last) && (FState != StateFinished))
            {
                if (FAlgorithm == CompressZlib)
                {
                    // Size is the capacity in and the count of bytes produced out; the final zlib
                    // output must fit in CopyBufferSize bytes.
                    uint Size = CopyBufferSize;
                    try
                    {
                        SBZlib.__Global.FinalizeCompressionEx(ref strm, ref TempBuffer, ref Size);
                    }
                    catch (Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                        throw new EElPGPCompressionStreamException(E.Message);
                    }

                    WriteToInternalBuffer(TempBuffer, 0, (int)Size);
                }
                else if (FAlgorithm == CompressBzip2)
                {
                    try
                    {
                        SBBzip2.__Global.FinalizeCompression(ref bz_strm, Bzip2Output, null);
                    }
                    catch (Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                        throw new EElPGPCompressionStreamException(E.Message);
                    }

                }
                // Only now can OnEntityRead report Last, when this drain empties FBuffer, so the
                // entity ends after the trailer bytes.
                FLastChunk = true;
                while ((FBuffer != null ? FBuffer.Length : 0) > 0)
                    FCompressed.DataAvailable();
            }
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref TempBuffer);
        }
    }
    
    /// <summary>
    /// Read by Initialize and ProcessBlock, so it has to be set before the stream is initialized.
    /// </summary>
    public int Algorithm { get { return FAlgorithm;} set { FAlgorithm = value;} }
    public int CompressionLevel { get { return FCompressionLevel;} set { SetCompressionLevel(value);} }
    /// <summary>
    /// Singleton metaclass that reports the concrete type and creates new instances with default
    /// settings.
    /// </summary>
    public new class MetaClass : TElPGPStream.MetaClass
    {

        internal static readonly TElPGPCompressingStream.MetaClass fInstance;
        public static new TElPGPCompressingStream.MetaClass Instance { get { return fInstance; } }
        
        public override Type ActualType { get { return typeof(TElPGPCompressingStream);} }
        static MetaClass()
        {
            fInstance = new TElPGPCompressingStream.MetaClass();
        }

        public object @new()
        {
            return new TElPGPCompressingStream();
        }
    }

    public override TElPGPStream.MetaClass GetMetaClass()
    {
        return TElPGPCompressingStream.MetaClass.fInstance;
    }
}

// TElPGPDecompressingStream class

[ComVisible(true)]
public class TElPGPDecompressingStream : TElPGPStream
{
    /// <summary>
    /// Algorithm ids read from the compressed packet; 0 means the body is stored and is copied
    /// through unchanged.
    /// </summary>
    private const int CompressNone = 0;
    private const int CompressZlib = 1;
    private const int CompressZip = 2;
    private const int CompressBzip2 = 3;
    /// <summary>
    /// OpenPGP packet tags for compressed data and marker, the only packets OnProcessorPacket
    /// accepts.
    /// </summary>
    private const byte PacketCompressed = 8;
    private const byte PacketMarker = 10;

    protected internal TElPGPCompressed FCompressed;
    protected internal TElPGPStreamProcessor FProcessor;
    protected internal SBZlib.TZlibContext strm;
    protected internal SBBzip2.TBzip2Context bz_strm;
    /// <summary>
    /// Tag of the latest packet; OnProcessorPacketProcessed uses it to stop parsing after the
    /// compressed packet.
    /// </summary>
    protected internal byte FLastPacket;
    /// <summary>
    /// True until the first body block arrives; the decompressor is set up then, because the
    /// algorithm is known only after the packet header is parsed.
    /// </summary>
    protected internal bool FFirstBlock;
    protected internal int FAlgorithm;
    protected internal TNotifyEvent FOnDecompressionStart;
    /// <summary>
    /// zlib output callback; output always starts at index 0 of the given buffer.
    /// </summary>
    protected internal bool DecomprOutput(byte[] Buffer, int Size, object Param)
    {
        WriteToOutput(Buffer, 0, Size);
        return true;
    }

    protected internal bool Bzip2DecomprOutput(byte[] Buffer, int StartIndex, int Size, object Param)
    {
        WriteToOutput(Buffer, StartIndex, Size);
        return true;
    }

    /// <summary>
    /// Frees any entity left from a previous run and wires the processor's events before Process
    /// starts parsing; input is then supplied through DataAvailable and OnProcessorRead.
    /// </summary>
    protected override void Initialize()
    {
        if (FCompressed != null)
        {
            object tmpRef = FCompressed;
            SBUtils.__Global.FreeAndNil(ref tmpRef);
            FCompressed = (TElPGPCompressed)(tmpRef);
        }
        FProcessor.OnRead += OnProcessorRead;
        FProcessor.OnWrite += OnProcessorWrite;
        FProcessor.OnPacket += OnProcessorPacket;
        FProcessor.OnFinish += OnProcessorFinish;
        FProcessor.OnPacketProcessed += OnProcessorPacketProcessed;
        FProcessor.AsyncMode = true;
        FLastPacket = 0;
        FFirstBlock = true;
        FProcessor.Process(null, null);
    }

    /// <summary>
    /// Receives each piece of the compressed packet's body through OnProcessorWrite.
    /// </summary>
    protected override void ProcessBlock(byte[] Buffer, int Index, int Size)
    {
        byte[] TempBuffer = null;
        try
        {
            if (FFirstBlock)
            {
                // FCompressed was created in OnProcessorPacket when tag 8 was seen, and its header
                // gives the algorithm.
                FAlgorithm = FCompressed.Algorithm;
                switch(FAlgorithm)
                {
                    case CompressZlib:
                        SBZlib.__Global.InitializeDecompressionEx(ref strm, false);
                        break;
                    // ZIP and zlib share the zlib decoder and differ only in the flag passed to
                    // it.
                    case CompressZip:
                        SBZlib.__Global.InitializeDecompressionEx(ref strm, true);
                        break;
                    case CompressBzip2:
                        SBBzip2.__Global.InitializeDecompression(ref bz_strm, 0, false);
                        break;
                    case CompressNone:
                        break;
                    default:
                        throw new EElPGPDecompressionStreamException(string.Format("Unknown compression algorithm: {0}", FCompressed.Algorithm));
                }
                // Fired once, after the algorithm is chosen, so a handler can already read
                // Algorithm.
                if (FOnDecompressionStart != null)
                    FOnDecompressionStart(this);
                FFirstBlock = false;
            }
            try
            {
                if (FAlgorithm == CompressBzip2)
                {
                    SBBzip2.__Global.Decompress(ref bz_strm, Buffer, Index, (uint)Size, Bzip2DecomprOutput, null);
                }
                else if (((FAlgorithm == CompressZlib) || (FAlgorithm == CompressZip)))
                {
                    // Copied for the same reason as in compression: DecompressEx is given an array
                    // and a length, with no start index.
                    TempBuffer = SBStrUtils.__Global.SBCopy(Buffer, Index, Size);
                    SBZlib.__Global.DecompressEx(ref strm, TempBuffer, (uint)Size, DecomprOutput, null);
                }
                else if (FAlgorithm == CompressNone)
                    WriteToOutput(Buffer, Index, Size);
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                // The original message is dropped and replaced by a generic one.
                throw new EElPGPDecompressionStreamException("Decompression failed");
            }
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref TempBuffer);
        }
    }

    /// <summary>
    /// Flushes whichever decompressor was started and then frees the entity; if no block ever
    /// arrived, FAlgorithm is still 0 and nothing is finalized.
    /// </summary>
    protected override void NFinalize()
    {
        if (FAlgorithm == CompressBzip2)
            SBBzip2.__Global.FinalizeDecompression(ref bz_strm, Bzip2DecomprOutput, null);
        else if (((FAlgorithm == CompressZlib) || (FAlgorithm == CompressZip)))
            SBZlib.__Global.FinalizeDecompressionEx(ref strm);
        object tmpRef = FCompressed;
        SBUtils.__Global.FreeAndNil(ref tmpRef);
        FCompressed = (TElPGPCompressed)(tmpRef);
    }

    /// <summary>
    /// Pulls input from FInputFunc; when that is null, Written is left as the processor passed it.
    /// </summary>
    protected internal void OnProcessorRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
    {
        if (FInputFunc != null)
            Written = (int)(FInputFunc(ref Buffer, MaxSize, ref Last));
    }

    protected internal void OnProcessorWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
    {
        ProcessBlock(Buffer, Index, Size);
    }

    /// <summary>
    /// A compressed packet gets a fresh entity handed back so the processor fills it, a marker is
    /// ignored, and any other tag throws.
    /// </summary>
    protected internal void OnProcessorPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
    {
        FLastPacket = PacketType;
        switch(PacketType)
        {
            case PacketCompressed:
                FCompressed = new TElPGPCompressed();
                FCompressed.ForceUndefLenProcessing = FIgnoreDataPacketLengthTag;
                Entity = FCompressed;
                Stop = false;
                break;
            case PacketMarker:
                break;
            default:
                throw new EElPGPDecompressionStreamException("Unexpected packet");
        }
    }

    protected internal void OnProcessorFinish(object Sender)
    {
        NFinalize();
        if (FOnFinish != null)
            FOnFinish(this);
    }

    /// <summary>
    /// Parsing continues after a marker packet but stops after the compressed packet, so a marker
    /// followed by a compressed packet is handled, and anything after it is not read.
    /// </summary>
    protected internal void OnProcessorPacketProcessed(object Sender, TElPGPEntity Entity, ref bool Continue)
    {
        Continue = FLastPacket != PacketCompressed;
    }

    public TElPGPDecompressingStream() :
        base()

    {
        // The processor is created once and reused; Initialize only rewires it.
        FProcessor = new TElPGPStreamProcessor();
    }

    /// <summary>
    /// Frees the entity first and then the processor, leaving both fields null before the base
    /// cleanup.
    /// </summary>
    public override void Destroy()
    {
        object tmpRef = FCompressed;
        SBUtils.__Global.FreeAndNil(ref tmpRef);
        FCompressed = (TElPGPCompressed)(tmpRef);
        object tmpProcessorRef = FProcessor;
        SBUtils.__Global.FreeAndNil(ref tmpProcessorRef);
        FProcessor = (TElPGPStreamProcessor)(tmpProcessorRef);
        base.Destroy();
    }

    /// <summary>
    /// All work happens inside the processor's callbacks, which this call drives.
    /// </summary>
    public override void DataAvailable()
    {
        FProcessor.DataAvailable();
    }
    
    /// <summary>
    /// Valid only once the first body block has been processed; before that it is 0.
    /// </summary>
    public int Algorithm { get { return FAlgorithm;} }
    
    public event TNotifyEvent OnDecompressionStart { 
        add { FOnDecompressionStart = Delegate.Combine(FOnDecompressionStart, value) as TNotifyEvent; }
        remove { FOnDecompressionStart = Delegate.Remove(FOnDecompressionStart, value) as TNotifyEvent; }
    }
    public new class MetaClass : TElPGPStream.MetaClass
    {

        internal static readonly TElPGPDecompressingStream.MetaClass fInstance;
        public static new TElPGPDecompressingStream.MetaClass Instance { get { return fInstance; } }
        
        public override Type ActualType { get { return typeof(TElPGPDecompressingStream);} }
        static MetaClass()
        {
            fInstance = new TElPGPDecompressingStream.MetaClass();
        }

        public object @new()
        {
            return new TElPGPDecompressingStream();
        }
    }

    public override TElPGPStream.MetaClass GetMetaClass()
    {
        return TElPGPDecompressingStream.MetaClass.fInstance;
    }
}

}
