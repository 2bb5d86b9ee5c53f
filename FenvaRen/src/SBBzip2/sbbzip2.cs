/*
 * Drives a bzlib stream held in TBzip2Context.strm. InitializeCompression or
 * InitializeDecompression creates the stream, and the matching Finalize method ends and frees it,
 * so calls go Initialize, then any number of Compress or Decompress chunks, then Finalize. Each
 * chunk is copied into a TSBByteArray, and the stream's input and output pointers are set to
 * wrappers around such arrays. bzlib is then called repeatedly, and each nonempty batch of output
 * is copied into a byte array and handed to the caller's OutputFunc with Param. The loop repeats
 * only while a call fills the output buffer completely, and unexpected bzlib results throw.
 */
namespace SBBzip2
{
    using SBUtils;
    using SBBzlib;
    using SBBzip2Types;
    using System;
    using SBBzip2Utils;
    using SBConstants;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public class __Global
    {
        /// <summary>
        /// Error messages for the failures below; the initialization message is thrown through
        /// EElBzip2Error.
        /// </summary>
        internal const string SBzip2InitializationFailed = "Bzip2 initialization failed";
        internal const string SCompressionFailed = "Compression failed, error %d";
        internal const string SDecompressionFailed = "Decompression failed, error %d";

        /// <summary>
        /// Assigns a fresh stream to Context, replacing whatever strm held, and starts compression
        /// with the given level, verbosity and work factor. A nonzero result throws EElBzip2Error.
        /// </summary>
        public static void InitializeCompression(ref TBzip2Context Context, int CompressionLevel, uint Verbosity = 0, uint WorkFactor = 30)
        {
            Context.strm = new bz_stream();
            if (SBBzlib.__Global.BZ2_bzCompressInit(Context.strm, CompressionLevel, (int)Verbosity, (int)WorkFactor) != 0)
                throw new EElBzip2Error(SBzip2InitializationFailed);
        }

        /// <summary>
        /// Assigns a fresh stream to Context and starts decompression, passing Verbosity and Small
        /// through to BZ2_bzDecompressInit.
        /// </summary>
        public static void InitializeDecompression(ref TBzip2Context Context, uint Verbosity = 0, bool Small = false)
        {
            Context.strm = new bz_stream();
            SBBzlib.__Global.BZ2_bzDecompressInit(Context.strm, (int)Verbosity, Small);
        }

        /// <summary>
        /// Feeds InSize bytes from InBuffer, starting at InStartIndex; a size of zero returns
        /// without touching the stream. Only result 1 from BZ2_bzCompress is accepted, and any
        /// other result throws. A false return from OutputFunc stops the loop early.
        /// </summary>
        public static void Compress(ref TBzip2Context Context, byte[] InBuffer, int InStartIndex, uint InSize, TSBBzip2OutputFunc OutputFunc, object Param)
        {
            byte[] OutBuffer = null;
            if (InSize == 0)
                return;

            TSBByteArray InBufferArr = new TSBByteArray((int)(InSize));
            // The output buffer is the same size as the input. An empty chunk returns before this
            // point, so the buffer is never empty.
            int OutBufferSize = (int)(InSize);
            TSBByteArray OutBufferArr = new TSBByteArray(OutBufferSize);
            TSBByteArrayPointer Source = new TSBByteArrayPointer(InBufferArr, "source");
            TSBByteArrayPointer Dest = new TSBByteArrayPointer(OutBufferArr, "dest");
            try
            {
                {
                    // Copies InBuffer[InStartIndex] to InBuffer[InStartIndex + InSize - 1] into
                    // the array the stream reads from; e.g. InStartIndex 24 with InSize 1000
                    // copies bytes 24 through 1023.
                    int stop___1 = (int)(InSize - 1);
                    for (int I = 0; I <= stop___1; I++)
                        InBufferArr.SetData(InBuffer[I + InStartIndex], I);
                }
                Context.strm.next_in = Source;
                Context.strm.avail_in = (int)(InSize);
                // Repeats while a call leaves avail_out at 0. With a 1000-byte buffer, a pass that
                // yields 1000 bytes runs again, while a pass that yields 200 ends the loop.
                do
                {
                    // The output pointer is rewound to offset 0 and avail_out is reset on each
                    // pass. Every call therefore writes to the start of the same buffer, and the
                    // number of bytes produced is OutBufferSize - avail_out.
                    Context.strm.next_out = Dest;
                    Context.strm.next_out.Offset = 0;
                    Context.strm.avail_out = OutBufferSize;
                    int res = SBBzlib.__Global.BZ2_bzCompress(Context.strm, 0);
                    if (res == 1)
                    {
                        // A call may produce no output, in which case OutputFunc is not called.
                        if (OutBufferSize - Context.strm.avail_out > 0)
                        {
                            SBUtils.__Global.SetLength(ref OutBuffer, OutBufferSize - Context.strm.avail_out);
                            int stop___1 = (OutBufferSize - Context.strm.avail_out) - 1;
                            for (int I = 0; I <= stop___1; I++)
                                OutBuffer[I] = OutBufferArr.GetData(I);
                            if (!OutputFunc(OutBuffer, 0, OutBufferSize - Context.strm.avail_out, Param))
                                break;
                        }
                    }
                    else
                        throw new Exception(string.Format(SCompressionFailed, res.ToString()));
                } while (!(Context.strm.avail_out != 0));
            }
            finally
            {
                // FreeAndNil takes a ref object, so each typed variable passes through an object
                // temporary and is cast back. All four wrappers are freed whether the loop ends
                // normally or throws.
                object temp_1 = Source;
                SBUtils.__Global.FreeAndNil(ref temp_1);
                Source = (TSBByteArrayPointer)	temp_1;
                object temp_0 = Dest;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                Dest = (TSBByteArrayPointer)	temp_0;
                object temp = InBufferArr;
                SBUtils.__Global.FreeAndNil(ref temp);
                InBufferArr = (TSBByteArray)	temp;
                object temp_2 = OutBufferArr;
                SBUtils.__Global.FreeAndNil(ref temp_2);
                OutBufferArr = (TSBByteArray)	temp_2;
            }
        }

        /// <summary>
        /// Follows the same flow as Compress, with three differences: results 0, 1 and 4 are
        /// accepted, result 4 ends the loop once its output is delivered, and the value OutputFunc
        /// returns is ignored.
        /// </summary>
        public static void Decompress(ref TBzip2Context Context, byte[] InBuffer, int InStartIndex, uint InSize, TSBBzip2OutputFunc OutputFunc, object Param)
        {
            byte[] OutBuffer = null;
            if (InSize == 0)
                return;

            TSBByteArray InBufferArr = new TSBByteArray((int)(InSize));
            // The output buffer matches the input size, so input that decompresses to much more is
            // drained over several passes of the loop.
            int OutBufferSize = (int)(InSize);
            TSBByteArray OutBufferArr = new TSBByteArray(OutBufferSize);
            TSBByteArrayPointer Source = new TSBByteArrayPointer(InBufferArr, "source");
            TSBByteArrayPointer Dest = new TSBByteArrayPointer(OutBufferArr, "dest");
            try
            {
                {
                    int stop___1 = (int)(InSize - 1);
                    for (int I = 0; I <= stop___1; I++)
                        InBufferArr.SetData(InBuffer[I + InStartIndex], I);
                }
                Context.strm.next_in = Source;
                Context.strm.avail_in = (int)(InSize);
                do
                {
                    Context.strm.next_out = Dest;
                    Context.strm.next_out.Offset = 0;
                    Context.strm.avail_out = OutBufferSize;
                    int res = SBBzlib.__Global.BZ2_bzDecompress(Context.strm);
                    if ((res == 1) || (res == 4) || (res == 0))
                    {
                        if (OutBufferSize - Context.strm.avail_out > 0)
                        {
                            SBUtils.__Global.SetLength(ref OutBuffer, OutBufferSize - Context.strm.avail_out);
                            int stop___1 = (OutBufferSize - Context.strm.avail_out) - 1;
                            for (int I = 0; I <= stop___1; I++)
                                OutBuffer[I] = OutBufferArr.GetData(I);
                            OutputFunc(OutBuffer, 0, OutBufferSize - Context.strm.avail_out, Param);
                        }
                    }
                    else
                        throw new Exception(string.Format(SDecompressionFailed, res.ToString()));

                    // Result 4 stops the loop even when the buffer was filled, so no further call
                    // is made on the stream for this chunk.
                    if (res == 4)
                        break;
                } while (!(Context.strm.avail_out != 0));
            }
            finally
            {
                object temp_1 = Source;
                SBUtils.__Global.FreeAndNil(ref temp_1);
                Source = (TSBByteArrayPointer)	temp_1;
                object temp_0 = Dest;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                Dest = (TSBByteArrayPointer)	temp_0;
                object temp = InBufferArr;
                SBUtils.__Global.FreeAndNil(ref temp);
                InBufferArr = (TSBByteArray)	temp;
                object temp_2 = OutBufferArr;
                SBUtils.__Global.FreeAndNil(ref temp_2);
                OutBufferArr = (TSBByteArray)	temp_2;
            }
        }

        /// <summary>
        /// Drives the stream with no new input, calling BZ2_bzCompress with action 2 into a fixed
        /// 64 KiB buffer and accepting results 3 and 4. Afterwards the stream is ended and
        /// Context.strm is freed, so InitializeCompression is needed again before compressing more.
        /// </summary>
        public static void FinalizeCompression(ref TBzip2Context Context, TSBBzip2OutputFunc OutputFunc, object Param)
        {
            byte[] OutBuffer = null;

            const int OutBufferSize = 65536;

            TSBByteArray OutBufferArr = new TSBByteArray(OutBufferSize);
            TSBByteArrayPointer Dest = new TSBByteArrayPointer(OutBufferArr, "dest");
            try
            {
                Context.strm.next_in = null;
                Context.strm.avail_in = 0;
                // Repeats while a pass fills all 65536 bytes. A false return from OutputFunc stops
                // the loop early, and the stream is still ended below.
                do
                {
                    Context.strm.next_out = Dest;
                    Context.strm.next_out.Offset = 0;
                    Context.strm.avail_out = OutBufferSize;
                    int res = SBBzlib.__Global.BZ2_bzCompress(Context.strm, 2);
                    if ((res == 4) || (res == 3))
                    {
                        if (OutBufferSize - Context.strm.avail_out > 0)
                        {
                            SBUtils.__Global.SetLength(ref OutBuffer, OutBufferSize - Context.strm.avail_out);
                            int stop___1 = (OutBufferSize - Context.strm.avail_out) - 1;
                            for (int I = 0; I <= stop___1; I++)
                                OutBuffer[I] = OutBufferArr.GetData(I);
                            if (!OutputFunc(OutBuffer, 0, OutBufferSize - Context.strm.avail_out, Param))
                                break;
                        }
                    }
                    else
                        throw new Exception(string.Format(SCompressionFailed, res.ToString()));
                } while (!(Context.strm.avail_out != 0));

                // Runs only when the loop finishes without throwing; on an exception, the finally
                // block frees just the buffer wrappers.
                SBBzlib.__Global.BZ2_bzCompressEnd(Context.strm);
                object temp = Context.strm;
                SBUtils.__Global.FreeAndNil(ref temp);
                Context.strm = (bz_stream)	temp;
            }
            finally
            {
                object temp_0 = Dest;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                Dest = (TSBByteArrayPointer)	temp_0;
                object temp = OutBufferArr;
                SBUtils.__Global.FreeAndNil(ref temp);
                OutBufferArr = (TSBByteArray)	temp;
            }
        }

        /// <summary>
        /// Ends decompression and frees Context.strm. OutputFunc and Param are not used, because no
        /// output is collected here.
        /// </summary>
        public static void FinalizeDecompression(ref TBzip2Context Context, TSBBzip2OutputFunc OutputFunc, object Param)
        {
            SBBzlib.__Global.BZ2_bzDecompressEnd(Context.strm);
            object temp = Context.strm;
            SBUtils.__Global.FreeAndNil(ref temp);
            Context.strm = (bz_stream)	temp;
        }

    }

    /// <summary>
    /// Adds no members of its own; the static stream routines can also be reached through Unit by
    /// inheritance.
    /// </summary>
    [ComVisible(true)]
    public class Unit : __Global
    {

    }

    /// <summary>
    /// Thrown when compression setup fails. It offers the usual Exception constructors, including
    /// the serialization one.
    /// </summary>
    [ComVisible(true)]
    public class EElBzip2Error : Exception
    {
        public EElBzip2Error(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        public EElBzip2Error(string message, Exception innerException) : base(message, innerException) { }
        public EElBzip2Error(string message) : base(message) { }
        public EElBzip2Error() { }
    }

}
