/*
 * Wraps the stream routines of SBZCompressUnit and SBZUncompressUnit in whole-buffer helpers that
 * share one TZlibContext. A caller first runs one of the Initialize methods, which creates
 * Context.strm if needed and sets it up for deflate or inflate. It then makes one or more
 * Compress/CompressEx or Decompress/DecompressEx calls on that same context, and on the
 * compression side finishes with FinalizeCompressionEx. Each helper points the stream at the
 * caller's input, then runs passes into a private temporary buffer. After each pass it copies out
 * or hands over the bytes produced, and it loops while a pass filled the temporary buffer
 * completely.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBZCommonUnit;
using SBZCompressUnit;
using SBZUncompressUnit;

namespace SBZlib
{

    /// <summary>
    /// Holds only static helpers, so all the state of a session lives in the TZlibContext passed by
    /// reference to each call.
    /// </summary>
    [ComVisible(true)]
    public class __Global
    {
        /// <summary>
        /// Formats that take the integer status returned by deflate or inflate;
        /// SOutputBufferTooSmall is used only by Decompress.
        /// </summary>
        internal const string SCompressionFailed = "Compression failed, deflate returned {0}";
        internal const string SDecompressionFailed = "Decompression failed, inflate returned {0}";
        internal const string SOutputBufferTooSmall = "Output buffer too small";

        /// <summary>
        /// Keeps any existing stream object and creates one only when Context.strm is null, then
        /// passes the checked level on to deflateInit_.
        /// </summary>
        public static void InitializeCompression(ref TZlibContext Context, int CompressionLevel)
        {
            if (Context.strm == null)
                Context.strm = new SBZCommonUnit.TZStreamRec();

            // A level outside 1..9, such as 0 or 12, is replaced by 6 instead of being rejected.
            if (CompressionLevel < 1 || CompressionLevel > 9)
                CompressionLevel = 6;

            SBZCompressUnit.__Global.deflateInit_(ref Context.strm, CompressionLevel, SBZCommonUnit.__Global.zlibVersion());
        }

        public static void InitializeDecompression(ref TZlibContext Context)
        {
            if (Context.strm == null)
                Context.strm = new SBZCommonUnit.TZStreamRec();

            // Resets both buffer positions and clears deflate64 before inflateInit_, so a reused
            // context starts from the beginning.
            Context.strm.next_in_index = (uint)0;
            Context.strm.next_out_index = (uint)0;
            Context.strm.deflate64 = false;

            SBZUncompressUnit.__Global.inflateInit_(ref Context.strm, SBZCommonUnit.__Global.zlibVersion());
        }

        public static void InitializeDecompression64(ref TZlibContext Context)
        {
            InitializeDecompression(ref Context);

            // The flag is set after the call above because InitializeDecompression sets it to
            // false. inflateReset then runs with the flag already set.
            Context.strm.deflate64 = true;

            SBZUncompressUnit.__Global.inflateReset(ref Context.strm);
        }

        /// <summary>
        /// Uses deflateInit2_ with a fixed window value of -12 instead of deflateInit_, so the
        /// stream setup differs from InitializeCompression. Level is passed as given, with no range
        /// check.
        /// </summary>
        public static void InitializeCompressionEx(ref TZlibContext Context, int Level = 9)
        {
            if (Context.strm == null)
                Context.strm = new SBZCommonUnit.TZStreamRec();

            SBZCompressUnit.__Global.deflateInit2_(ref Context.strm, Level, 8, -12, 8, 0, SBZCommonUnit.__Global.zlibVersion());
        }

        public static void InitializeCompressionEx(ref TZlibContext Context, int Level, int WindowBits)
        {
            if (Context.strm == null)
                Context.strm = new SBZCommonUnit.TZStreamRec();

            // The caller's WindowBits is passed negated, so a value of 12 gives the same call as
            // the one-argument overload.
            SBZCompressUnit.__Global.deflateInit2_(ref Context.strm, Level, 8, -WindowBits, 8, 0, SBZCommonUnit.__Global.zlibVersion());
        }

        public static void InitializeDecompressionEx(ref TZlibContext Context, bool UseZLib = false)
        {
            if (Context.strm == null)
                Context.strm = new SBZCommonUnit.TZStreamRec();

            Context.strm.next_in_index = (uint)0;
            Context.strm.next_out_index = (uint)0;
            Context.strm.deflate64 = false;
            // UseZLib chooses only the sign of the window value passed to inflateInit2_: +16 when
            // true, -16 when false.
            if (UseZLib)
                SBZUncompressUnit.__Global.inflateInit2_(ref Context.strm, 16, SBZCommonUnit.__Global.zlibVersion());
            else
                SBZUncompressUnit.__Global.inflateInit2_(ref Context.strm, -16, SBZCommonUnit.__Global.zlibVersion());
        }

        public static void InitializeDecompressionEx64(ref TZlibContext Context, bool UseZLib = false)
        {
            // Runs the non-64 setup first, whose deflate64 = false is then overridden before
            // inflateReset, as in InitializeDecompression64.
            InitializeDecompressionEx(ref Context, UseZLib);

            Context.strm.deflate64 = true;

            SBZUncompressUnit.__Global.inflateReset(ref Context.strm);
        }

        /// <summary>
        /// Flushes what deflate still holds with no new input, writes it to OutBuffer starting at
        /// offset 0 and then ends the deflate stream. After this call the context must be
        /// initialized again before it can compress.
        /// </summary>
        public static void FinalizeCompressionEx(ref TZlibContext Context, ref byte[] OutBuffer, ref uint OutSize)
        {
            byte[] TempBuffer = null;
            int Err;
            uint O;

            // Uses a 4096-byte scratch area, much smaller than the 65536 used by Compress; the
            // loop below copies it out once per pass.
            SBUtils.__Global.SetLength(ref TempBuffer, 4096);

            try
            {
                if (Context.strm.@internal == null)
                    Context.strm.@internal = new SBZCompressUnit.internal_state_s();

                // Giving deflate no input means only buffered data and the stream's ending are
                // produced.
                Context.strm.next_in_index = (uint)0;
                Context.strm.next_in = null;
                Context.strm.avail_in = 0;

                O = (uint)0;
                do
                {
                    Context.strm.next_out = TempBuffer;
                    Context.strm.next_out_index = (uint)0;
                    Context.strm.avail_out = TempBuffer == null ? 0 : TempBuffer.Length;
                    // In this method only result 1 is accepted; any other result, including 0,
                    // throws before anything is copied.
                    Err = SBZCompressUnit.__Global.deflate(ref Context.strm, 4);
                    if (Err == 1)
                        SBUtils.__Global.SBMove(TempBuffer, 0, OutBuffer, (int)O,
                          (TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out);
                    else
                        throw new Exception(string.Format(SCompressionFailed, Err.ToString()));
                    // Bytes produced = scratch length - avail_out. For example, with 300 bytes
                    // left, avail_out is 4096 - 300 = 3796, so 300 bytes are copied and added to
                    // O.
                    O += (uint)((TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out);
                } while (Context.strm.avail_out == 0);
                OutSize = O;
                // deflateEnd is reached only when no pass threw. After an exception the stream is
                // left open, and the finally block still releases the scratch buffer.
                SBZCompressUnit.__Global.deflateEnd(ref Context.strm);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref TempBuffer);
            }
        }

        /// <summary>
        /// Only ends the inflate stream. Unlike FinalizeCompressionEx, it drains no pending output.
        /// </summary>
        public static void FinalizeDecompressionEx(ref TZlibContext Context)
        {
            SBZUncompressUnit.__Global.inflateEnd(ref Context.strm);
        }

        /// <summary>
        /// Feeds all of InBuffer[0..InSize) to deflate with flush value 1 and appends the output to
        /// OutBuffer from offset 0. OutBuffer must already be large enough, because there is no
        /// size check here.
        /// </summary>
        public static void Compress(ref TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize)
        {
            byte[] TempBuffer = null;
            int Err;
            uint O;

            SBUtils.__Global.SetLength(ref TempBuffer, 65536);

            try
            {
                if (Context.strm.@internal == null)
                    Context.strm.@internal = new SBZCompressUnit.internal_state_s();

                Context.strm.next_in_index = (uint)0;
                Context.strm.next_in = InBuffer;
                Context.strm.avail_in = (int)InSize;

                O = (uint)0;
                // The loop stops once a pass leaves room in the scratch buffer. For example, 70000
                // bytes of output take one full pass of 65536, then a pass of 4464 that leaves
                // avail_out at 61072, so OutSize ends at 70000.
                do
                {
                    Context.strm.next_out = TempBuffer;
                    Context.strm.next_out_index = (uint)0;
                    Context.strm.avail_out = TempBuffer == null ? 0 : TempBuffer.Length;
                    Err = SBZCompressUnit.__Global.deflate(ref Context.strm, 1);
                    // Only 0 counts as success for this flush mode; any other result throws.
                    if (Err == 0)
                        SBUtils.__Global.SBMove(TempBuffer, 0, OutBuffer, (int)O,
                          (TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out);
                    else
                        throw new Exception(string.Format(SCompressionFailed, Err.ToString()));
                    O += (uint)((TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out);
                } while (Context.strm.avail_out == 0);
                OutSize = O;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref TempBuffer);
            }
        }

        /// <summary>
        /// Reads from InStartIndex and writes from OutStartIndex. Because O starts at
        /// OutStartIndex, OutSize is that offset plus the bytes written: start 10 plus 500 bytes
        /// gives 510.
        /// </summary>
        public static void Compress(ref TZlibContext Context, byte[] InBuffer, int InStartIndex, uint InSize, ref byte[] OutBuffer, int OutStartIndex, ref uint OutSize)
        {
            byte[] TempBuffer = null;
            int Err;
            uint O;

            SBUtils.__Global.SetLength(ref TempBuffer, 65536);

            try
            {
                if (Context.strm.@internal == null)
                    Context.strm.@internal = new SBZCompressUnit.internal_state_s();

                Context.strm.next_in_index = (uint)InStartIndex;
                Context.strm.next_in = InBuffer;
                Context.strm.avail_in = (int)InSize;

                O = (uint)OutStartIndex;
                do
                {
                    Context.strm.next_out = TempBuffer;
                    Context.strm.next_out_index = (uint)0;
                    Context.strm.avail_out = TempBuffer == null ? 0 : TempBuffer.Length;
                    Err = SBZCompressUnit.__Global.deflate(ref Context.strm, 1);
                    if (Err == 0)
                        SBUtils.__Global.SBMove(TempBuffer, 0, OutBuffer, (int)O,
                          (TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out);
                    else
                        throw new Exception(string.Format(SCompressionFailed, Err.ToString()));
                    O += (uint)((TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out);
                } while (Context.strm.avail_out == 0);
                OutSize = O;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref TempBuffer);
            }
        }

        /// <summary>
        /// On entry OutSize is the space available in OutBuffer; on exit it is the number of bytes
        /// written there from offset 0.
        /// </summary>
        public static void Decompress(ref TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize)
        {
            byte[] TempBuffer = null;
            int Err;
            int Have;
            uint O;

            SBUtils.__Global.SetLength(ref TempBuffer, 65536);

            try
            {
                if (Context.strm.@internal == null)
                    Context.strm.@internal = new SBZCompressUnit.internal_state_s();

                Context.strm.next_in = InBuffer;
                Context.strm.avail_in = (int)InSize;
                Context.strm.next_in_index = (uint)0;

                O = (uint)0;
                // Runs while input remains, or while the last pass filled the scratch buffer and
                // more output may be pending. O != 0 keeps a stale avail_out from a previous call
                // from starting an extra pass on empty input.
                while (Context.strm.avail_in != 0 || (O != 0 && Context.strm.avail_out == 0))
                {
                    Context.strm.next_out = TempBuffer;
                    Context.strm.next_out_index = (uint)0;
                    Context.strm.avail_out = TempBuffer == null ? 0 : TempBuffer.Length;
                    Err = SBZUncompressUnit.__Global.inflate(ref Context.strm, 1);
                    if (Err != 0 && Err != 1)
                    {
                        // Result -5 stops the loop without an error, and whatever was already
                        // copied is reported through OutSize.
                        if (Err == -5)
                            break;
                        throw new Exception(string.Format(SDecompressionFailed, Err.ToString()));
                    }
                    Have = (TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out;
                    // The check happens before copying. With OutSize 1000 and a pass that produces
                    // 1200 bytes, the call throws and OutBuffer is left untouched by that pass.
                    if (O + (uint)Have > OutSize)
                        throw new Exception(SOutputBufferTooSmall);
                    SBUtils.__Global.SBMove(TempBuffer, 0, OutBuffer, (int)O, (int)Have);
                    O += (uint)Have;
                    // Result 1 ends decoding even if avail_in is still non-zero, so trailing input
                    // after the end of the stream is ignored.
                    if (Err == 1)
                        break;
                }
                OutSize = O;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref TempBuffer);
            }
        }

        /// <summary>
        /// Works like the first Compress overload, except that Finish switches the flush value from
        /// 1 to 4 and both 0 and 1 are accepted. Use Finish only on the last chunk of a stream.
        /// </summary>
        public static void CompressEx(ref TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize, bool Finish = false)
        {
            byte[] TempBuffer = null;
            int Err;
            uint O;
            int F;

            SBUtils.__Global.SetLength(ref TempBuffer, 65536);

            try
            {
                if (Context.strm.@internal == null)
                    Context.strm.@internal = new SBZCompressUnit.internal_state_s();

                Context.strm.next_in_index = (uint)0;
                Context.strm.next_in = InBuffer;
                Context.strm.avail_in = (int)InSize;
                if (Finish)
                    F = 4;
                else
                    F = 1;

                O = (uint)0;
                do
                {
                    Context.strm.next_out = TempBuffer;
                    Context.strm.next_out_index = (uint)0;
                    Context.strm.avail_out = TempBuffer == null ? 0 : TempBuffer.Length;
                    Err = SBZCompressUnit.__Global.deflate(ref Context.strm, F);
                    // Accepting 1 lets a finishing call complete; 0 covers passes that are not yet
                    // at the end.
                    if (Err == 0 || Err == 1)
                        SBUtils.__Global.SBMove(TempBuffer, 0, OutBuffer, (int)O,
                          (TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out);
                    else
                        throw new Exception(string.Format(SCompressionFailed, Err.ToString()));
                    O += (uint)((TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out);
                } while (Context.strm.avail_out == 0);
                OutSize = O;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref TempBuffer);
            }
        }

        /// <summary>
        /// Instead of filling a caller array, this hands each pass's output to OutputFunc, so the
        /// total output size does not need to be known in advance. The callback receives the
        /// scratch buffer itself and a byte count, and the count can be 0.
        /// </summary>
        public static void DecompressEx(ref TZlibContext Context, byte[] InBuffer, uint InSize,
          TSBZLibOutputFunc OutputFunc, object Param)
        {
            byte[] TempBuffer = null;
            int Err;

            // The 70000-byte scratch buffer is reused for every pass, so a callback that keeps the
            // array sees it overwritten on the next pass.
            SBUtils.__Global.SetLength(ref TempBuffer, 70000);

            try
            {
                if (Context.strm.@internal == null)
                    Context.strm.@internal = new SBZCompressUnit.internal_state_s();

                Context.strm.next_in = InBuffer;
                Context.strm.avail_in = (int)InSize;
                Context.strm.next_in_index = (uint)0;

                // A pass that filled TempBuffer may leave output pending after the last input is
                // consumed, so another pass follows (next_out is TempBuffer once a pass has run).
                while (Context.strm.avail_in != 0 || (Context.strm.next_out == TempBuffer && Context.strm.avail_out == 0))
                {
                    Context.strm.next_out = TempBuffer;
                    Context.strm.next_out_index = (uint)0;
                    Context.strm.avail_out = TempBuffer == null ? 0 : TempBuffer.Length;
                    // Inflate runs with flush value 3 here, unlike the value 1 used by Decompress.
                    Err = SBZUncompressUnit.__Global.inflate(ref Context.strm, 3);
                    if (Err == 0 || Err == 1)
                    {
                        OutputFunc(TempBuffer, (TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out,
                          Param);
                        // The callback has already received the last bytes before the loop ends on
                        // result 1.
                        if (Err == 1)
                            break;
                    }
                    else
                    {
                        // As in Decompress, -5 ends processing quietly; bytes already passed to
                        // OutputFunc stay delivered.
                        if (Err == -5)
                            break;
                        throw new Exception(string.Format(SDecompressionFailed, Err.ToString()));
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref TempBuffer);
            }
        }

        /// <summary>
        /// Same as the overload above except that input is read starting at InStartIndex; InSize
        /// counts bytes from that index.
        /// </summary>
        public static void DecompressEx(ref TZlibContext Context, byte[] InBuffer, int InStartIndex, uint InSize,
          TSBZLibOutputFunc OutputFunc, object Param)
        {
            byte[] TempBuffer = null;
            int Err;

            SBUtils.__Global.SetLength(ref TempBuffer, 70000);

            try
            {
                if (Context.strm.@internal == null)
                    Context.strm.@internal = new SBZCompressUnit.internal_state_s();

                Context.strm.next_in = InBuffer;
                Context.strm.avail_in = (int)InSize;
                Context.strm.next_in_index = (uint)InStartIndex;

                while (Context.strm.avail_in != 0 || (Context.strm.next_out == TempBuffer && Context.strm.avail_out == 0))
                {
                    Context.strm.next_out = TempBuffer;
                    Context.strm.next_out_index = (uint)0;
                    Context.strm.avail_out = TempBuffer == null ? 0 : TempBuffer.Length;
                    Err = SBZUncompressUnit.__Global.inflate(ref Context.strm, 3);
                    if (Err == 0 || Err == 1)
                    {
                        OutputFunc(TempBuffer, (TempBuffer == null ? 0 : TempBuffer.Length) - Context.strm.avail_out,
                          Param);
                        if (Err == 1)
                            break;
                    }
                    else
                    {
                        if (Err == -5)
                            break;
                        throw new Exception(string.Format(SDecompressionFailed, Err.ToString()));
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref TempBuffer);
            }
        }
    }

    /// <summary>
    /// Inherits every static helper of __Global and adds no members of its own.
    /// </summary>
    [ComVisible(true)]
    public class Unit : __Global
    {
    }
}
