/*
 * Reads a PKCS#7 compressed-data message and inflates its content, from a byte array or from a
 * stream. The array path parses the message, then DecompressContent inflates the embedded content
 * in one pass. ZLibOutput collects each output chunk into FZLibSpool before the result is copied
 * out, and the plain overload forwards to the offset one. The stream path instead opens a zlib
 * decompressing stream over the parsed compressed data and copies it to the output in fixed-size
 * blocks, forwarding progress to FOnProgress. Both paths record the message's inner content type,
 * which ContentType exposes.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;


using SBTypes;
using SBUtils;
using SBZlib;
using SBPKCS7;
using Global = SBUtils.__Global;

namespace SBMessages
{
//

//  TElMessageDecompressor

//

	[ToolboxItem(true)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElMessageDecompressor : TElMessageProcessor
	{
		/// <summary>
		/// Accumulates decompressed bytes across ZLibOutput callbacks; cleared at the start and end
		/// of each DecompressContent call.
		/// </summary>
		private byte[] FZLibSpool;
		/// <summary>
		/// Inner content type of the last message that parsed as compressed data; null until the
		/// first such message.
		/// </summary>
		private byte[] FContentType;

	    /// <summary>
	    /// Callback for DecompressEx: grows the spool by Size and appends the chunk, so chunks of
	    /// 100 and 40 bytes leave 140 bytes; it returns true on every call.
	    /// </summary>
	    private bool ZLibOutput(byte[] Buffer, int Size, object Param)
	    {
            bool result = false;
            int OrigLen;

            result = true;
            OrigLen = (FZLibSpool == null) ? 0 : FZLibSpool.Length;
            Global.SetLength(ref FZLibSpool, OrigLen + Size);
            Global.SBMove(Buffer, 0, FZLibSpool, OrigLen, Size);

            return result;
	    }

		protected bool DecompressContent(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
		    TZlibContext Ctx = new TZlibContext();
		    bool result;
		    int SpoolLen;

            Global.SetLength(ref FZLibSpool, 0);

            // The whole input is decompressed in one DecompressEx call, so the full output is held
            // in memory before any size check.
            SBZlib.__Global.InitializeDecompressionEx(ref Ctx, true);
            SBZlib.__Global.DecompressEx(ref Ctx, InBuffer, (uint) (InBuffer == null ? 0 : InBuffer.Length), new TSBZLibOutputFunc(ZLibOutput), null);
            SBZlib.__Global.FinalizeDecompressionEx(ref Ctx);

            SpoolLen = (FZLibSpool == null) ? 0 : FZLibSpool.Length;
	        // If the caller's capacity is too small, OutSize reports the needed length and nothing
	        // is copied: 500 decompressed bytes with OutSize 300 set OutSize to 500 and return
	        // false.
	        if (OutSize < SpoolLen)
	        {
	        	OutSize = SpoolLen;
                result = false;
            }
            else
            {
            	OutSize = SpoolLen;
                Global.SBMove(FZLibSpool, 0, OutBuffer, 0, OutSize);
                result = true;
            }

            // Clearing the spool again keeps the decompressed bytes from staying in the field
            // between calls.
            Global.SetLength(ref FZLibSpool, 0);
            return result;
		}

		protected Stream CreateDecompressingStream(TElPKCS7CompressedData Source)
		{
		    Stream result = null;

            // The stream reads from the compressed-data object directly, so the message that owns
            // it must outlive this stream.
            result = new TElZlibDecompressingStream(Source);
			(result as TElZlibDecompressingStream).OnProgress += new TSBProgressEvent(OnDecompressingStreamProgress);

            return result;
		}

        protected void OnDecompressingStreamProgress(object Sender, long Total, long Current, ref bool Cancel)
        {
            // Cancel starts false on every event, so decompression continues unless a FOnProgress
            // handler sets it.
            Cancel = false;
            if (FOnProgress != null)
                FOnProgress(this, Total, Current, ref Cancel);
        }

        public TElMessageDecompressor(Component AOwner) : base()
        {
            FDisposed = false;
        }

		public TElMessageDecompressor() : this(null)
        {
            // do nothing
        }
        
		public override void Destroy()
        {
            base.Destroy();
        }

        public int Decompress(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
        {
            // Forwards to the offset overload with the whole input array and the output starting
            // at index 0.
            return Decompress(InBuffer, 0, (InBuffer == null) ? 0 : (InBuffer.Length), OutBuffer, 0, ref OutSize);
        }

        public int Decompress(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex,
            ref int OutSize)
        {
            int result = 0;
            byte[] TextBuf = null;
            TElPKCS7Message Msg = null;
            object tempRefVar;

            Global.CheckLicenseKey(3);

            if (Global.GetTimeLen() != 1)
                __Global.TickCounter();
            Msg = new TElPKCS7Message();

            try
            {
                // Copies the requested slice so the parser sees exactly InSize bytes starting at
                // InStartIndex.
                Global.SetLength(ref TextBuf, InSize);
                Global.SBMove(InBuffer, InStartIndex, TextBuf, 0, InSize);
                result = Msg.LoadFromBuffer(TextBuf);
                if (result != 0)
                {
                    tempRefVar = Msg;
                    Global.FreeAndNil(ref tempRefVar);
                    Msg = (TElPKCS7Message)tempRefVar;
                    // Parser code 7715 is reported as 8231; any other load failure becomes 8198.
                    if (result == 7715)
                        result = 8231;
                    else
                        result = 8198;
                    return result;
                }
                // A well-formed message of another PKCS#7 type is rejected with 8222.
                if (Msg.ContentType != TSBPKCS7ContentType.ctCompressedData)
                {
                    result = 8222;
                    tempRefVar = Msg;
                    Global.FreeAndNil(ref tempRefVar);
                    Msg = (TElPKCS7Message)tempRefVar;
                    return result;
                }
                // Recorded before decompression, so ContentType is updated even if the output
                // buffer turns out too small.
                FContentType = Global.CloneArray(Msg.CompressedData.ContentType);
                // TextBuf is reused as scratch output sized to the caller's capacity;
                // DecompressContent copies into it only if the result fits.
                Global.SetLength(ref TextBuf, OutSize);
                // On a too-small buffer this returns 8196 with OutSize holding the required
                // length, so callers can resize and retry.
                if (!DecompressContent(Msg.CompressedData.CompressedContent, 
                        ref TextBuf, ref OutSize))
                    result = 8196;
                else
                {
                    Global.SBMove(TextBuf, 0, OutBuffer, OutStartIndex, OutSize);
                    result = 0;
                }
            }
            finally
            {
                tempRefVar = Msg;
                Global.FreeAndNil(ref tempRefVar);
                Msg = (TElPKCS7Message)tempRefVar;
                Global.ReleaseArray(ref TextBuf);
            }
            return result;
        }

        public int Decompress(Stream InStream, Stream OutStream, long InCount = 0)
        {
            int result = 0;
            Stream SrcStream = null;
            byte[] Buf = null;
            int ReadCount;
            TElPKCS7Message Msg = null;
            object tempRefVar;

            Global.CheckLicenseKey(5);

            if (Global.GetTimeLen() != 1)
                __Global.TickCounter();
            Msg = new TElPKCS7Message();

            try
            {
                // InCount is narrowed to int for the parser; the default 0 is passed through
                // unchanged.
                result = Msg.LoadFromStream(InStream, (int)InCount);
                if (result != 0)
                {
                    tempRefVar = Msg;
                    Global.FreeAndNil(ref tempRefVar);
                    Msg = (TElPKCS7Message)tempRefVar;
                    result = 8198;
                    return result;
                }
                if (Msg.ContentType != TSBPKCS7ContentType.ctCompressedData)
                {
                    result = 8222;
                    tempRefVar = Msg;
                    Global.FreeAndNil(ref tempRefVar);
                    Msg = (TElPKCS7Message)tempRefVar;
                    return result;
                }
                FContentType = Global.CloneArray(Msg.CompressedData.ContentType);
                try
                {
                    SrcStream = CreateDecompressingStream(Msg.CompressedData);
                    // Copies in 32768-byte blocks until the decompressing stream's Read returns 0.
                    Global.SetLength(ref Buf, 32768);
                    do
                    {
                        ReadCount = SrcStream.Read(Buf, 0, 32768);
                        if (ReadCount > 0)
                            OutStream.Write(Buf, 0, ReadCount);
                    }
                    while (!(ReadCount == 0));
                }
                finally
                {
                    tempRefVar = SrcStream;
                    Global.FreeAndNil(ref tempRefVar);
                    SrcStream = (Stream)tempRefVar;
                    Global.ReleaseArray(ref Buf);
                }
            }
            finally
            {
                tempRefVar = Msg;
                Global.FreeAndNil(ref tempRefVar);
                Msg = (TElPKCS7Message)tempRefVar;
            }

            return 0;
        }
        
	    // Properties
        public byte[] ContentType
        {
            get
            {
                byte[] result;
                // Returns the stored array itself, not a copy.
                result = FContentType;
                return result;
            }
        }
	}
}
