/*
 * Wraps input in a PKCS#7 compressed-data message, starting from either a byte array or a stream.
 * The byte-array path deflates the whole input up front in CompressContent, caching the result
 * with a copy of the input, then serializes the message into a caller-sized buffer. The offset
 * overload copies slices in and out around that call. The stream path instead gives the message a
 * zlib compressing stream that pulls from the source while the message is saved, and forwards its
 * progress events to FOnProgress. Content type, compression level, fragment size and the
 * undefined-size flag are plain settings, read on each call.
 */
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;


using SBTypes;
using SBConstants;
using SBUtils;
using SBTSPClient;
using SBZlib;
using SBPKCS7;
using SBHashFunction;
using Global = SBUtils.__Global;

namespace SBMessages
{
//
//  TElMessageCompressor
//
	[ToolboxItem(true)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
    public class TElMessageCompressor : TElMessageProcessor
    {
		/// <summary>
		/// Copied into each message's UseUndefSize; the constructor sets it to true.
		/// </summary>
		private bool FUseUndefSize;
        /// <summary>
        /// Copy of the last input passed to CompressContent, kept only to detect a repeat call with
        /// identical bytes.
        /// </summary>
        private byte[] FContentToCompress;
        /// <summary>
        /// Deflated output matching FContentToCompress; reused unchanged when the same input is
        /// compressed again.
        /// </summary>
        private byte[] FCompressedContent;
		private byte[] FContentType;
        private int FCompressionLevel;
        private int FFragmentSize;

    	protected void CompressContent(byte[] InBuffer, int CompressionLevel)
        {
            TZlibContext Ctx = new TZlibContext();
            int InSize;
            uint UI;
            uint FinalUI;
            byte[] LocalComp = null;

            InSize = (InBuffer == null) ? 0 : InBuffer.Length;
            // Skips recompression when a non-empty result exists and the new input has the same
            // length and bytes as the cached input.
            if ((FCompressedContent != null) &&
				(FCompressedContent.Length > 0) &&
				(InSize == ((FContentToCompress == null) ? 0 : FContentToCompress.Length)) &&
				(Global.CompareMem(InBuffer, 0, FContentToCompress, 0, InSize)))
                return;
            Global.SetLength(ref FContentToCompress, InSize);
            Global.SBMove(InBuffer, 0, FContentToCompress, 0, InSize);
            // Sizes the output with headroom over the input: 1000 input bytes give 1000 + 200 +
            // 128 = 1328 bytes of space.
            Global.SetLength(ref FCompressedContent, InSize + InSize / 5 + 128);
            UI = (uint) ((FCompressedContent == null) ? 0 : FCompressedContent.Length);
            SBZlib.__Global.InitializeCompressionEx(ref Ctx, CompressionLevel, -13);
            SBZlib.__Global.CompressEx(ref Ctx, InBuffer, (uint) InSize, ref FCompressedContent, ref UI, false);
            // After CompressEx, UI serves as the count of bytes already written, so the finalizer
            // gets the rest of the buffer's capacity as scratch space.
            Global.SetLength(ref LocalComp, (FCompressedContent == null ? 0 : FCompressedContent.Length) - (int) UI);
            FinalUI = (uint)((LocalComp == null) ? 0 : LocalComp.Length);
            SBZlib.__Global.FinalizeCompressionEx(ref Ctx, ref LocalComp, ref FinalUI);
            // Appends the finalizer's trailing bytes right after the main output, then trims the
            // array to the combined length UI + FinalUI.
            Global.SBMove(LocalComp, 0, FCompressedContent, (int)UI, (int)FinalUI);
            Global.SetLength(ref FCompressedContent, (int) (UI + FinalUI));
            Global.ReleaseArray(ref LocalComp);
        }

        protected Stream CreateCompressingStream(Stream Source)
        {
            TElZlibCompressingStream result;
            // Compression runs lazily as the message reads from this stream, so the source is
            // consumed during SaveToStream, not here.
            result = new TElZlibCompressingStream(Source, FCompressionLevel, 0);
			(result as TElZlibCompressingStream).OnProgress += new TSBProgressEvent(OnCompressingStreamProgress);

            return result;
        }

        protected void OnCompressingStreamProgress(object Sender, long Total, long Current, ref bool Cancel)
        {
            // Cancel starts false on every event, so compression continues unless a FOnProgress
            // handler sets it.
            Cancel = false;
            if (FOnProgress != null)
                FOnProgress(this, Total, Current, ref Cancel);
        }

		protected void SetContentType(byte[] V)
		{
			// Stores a copy, so later changes to the caller's array do not alter the setting.
			FContentType = Global.CloneArray(V);
		}
        
	    // Public
        
		public TElMessageCompressor(Component AOwner) : base()
		{
			// Defaults: compression level 6, 65536-byte fragments, empty content type and
			// undefined-size encoding on.
			FCompressionLevel = 6;
			FFragmentSize = 65536;
			FContentType = Global.EmptyArray();
			FUseUndefSize = true;
		    Global.SetLength(ref FContentToCompress, 0);
            Global.SetLength(ref FCompressedContent, 0);
		}

	    public TElMessageCompressor() : this(null)
        {
            // do nothing
        }
        
		public override void Destroy()
        {
            base.Destroy();
        }

	    public int Compress(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
	    {
            int result = 0;
            TElPKCS7Message Msg;
            object tempRefVar;

            Global.CheckLicenseKey(7);

            if (Global.GetTimeLen() != 1)
                __Global.TickCounter();
            Msg = new TElPKCS7Message();
			Msg.ContentType = TSBPKCS7ContentType.ctCompressedData;
            try
            {
				// Every setting is copied onto a fresh message per call, so changing properties
				// between calls affects only later output.
				Msg.CompressedData.ContentType = Global.CloneArray(FContentType);
                Msg.CompressedData.FragmentSize = FFragmentSize;
				Msg.UseUndefSize = FUseUndefSize;
                CompressContent(InBuffer, FCompressionLevel);
                Msg.CompressedData.DataSource.Init(FCompressedContent);
                // OutSize is passed by reference to SaveToBuffer; a false return becomes 8196,
                // with OutSize left as that call set it.
                if (!Msg.SaveToBuffer(ref OutBuffer, ref OutSize))
                    result = 8196;
                else
                    result = 0;
            }
            finally
            {
                tempRefVar = Msg;
                Global.FreeAndNil(ref tempRefVar);
                Msg = (TElPKCS7Message)tempRefVar;
            }

            return result;
        }

    	public int Compress(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, 
            ref int OutSize)
        {
            int result = 0;
            byte[] TextBuffer = null;
            byte[] OutBufTemp = null;

            // Copies a slice only when the range is not the whole array; for example, start 4 and
            // size 10 in a 20-byte array copies bytes 4 through 13.
            if (InStartIndex > 0 || (InSize != ((InBuffer == null) ? 0 : InBuffer.Length)))
            {
                Global.SetLength(ref TextBuffer, InSize);
                Global.SBMove(InBuffer, InStartIndex, TextBuffer, 0, InSize);
            }
            else
                TextBuffer = Global.CloneArray(InBuffer);
            try
            {
                // The temporary output buffer gets the caller's declared capacity, and OutSize
                // carries back the length the inner overload reports.
                Global.SetLength(ref OutBufTemp, OutSize);
                result = Compress(TextBuffer, ref OutBufTemp, ref OutSize);
            // Copies into the caller's buffer at OutStartIndex only on success with a non-empty
            // result.
            if ((result == 0) && (OutSize > 0))
            		Global.SBMove(OutBufTemp, 0, OutBuffer, OutStartIndex, OutSize);
            }
            finally
            {
                Global.ReleaseArrays(ref TextBuffer, ref OutBufTemp);
            }
            return result;
        }

        public int Compress(Stream InStream, Stream OutStream, long InCount = 0)
        {
            TElPKCS7Message Msg;
            Stream SrcStream = null;
            object tempRefVar;

            Global.CheckLicenseKey(8);

            if (Global.GetTimeLen() != 1)
                __Global.TickCounter();
            Msg = new TElPKCS7Message();
			Msg.ContentType = TSBPKCS7ContentType.ctCompressedData;
			SrcStream = CreateCompressingStream(InStream);
            try
            {
				Msg.CompressedData.ContentType = Global.CloneArray(FContentType);
                Msg.CompressedData.FragmentSize = FFragmentSize;
				Msg.UseUndefSize = FUseUndefSize;
                // The message reads compressed bytes from SrcStream while SaveToStream runs, so
                // SrcStream is freed only in the finally block after that call.
                Msg.CompressedData.DataSource.Init(SrcStream, true);
                Msg.SaveToStream(OutStream);
            }
            finally
            {
                tempRefVar = Msg;
                Global.FreeAndNil(ref tempRefVar);
                Msg = (TElPKCS7Message)tempRefVar;
                tempRefVar = SrcStream;
                Global.FreeAndNil(ref tempRefVar);
                SrcStream = (Stream)tempRefVar;
            }

            return 0;
        }

        // Properties
		public byte[] ContentType
		{
			get
			{
                return FContentType;
			}
			set
			{
		    	SetContentType(value);
			}
		}

        public int CompressionLevel
        {
            get
            {
                return FCompressionLevel;
            }
            set
            {
                FCompressionLevel = value;
            }
        }

		public int FragmentSize
		{
			get
			{
				return FFragmentSize;
			}
			set
			{
				FFragmentSize = value;
			}
		}

		public bool UseUndefSize
		{
			get
			{
				return FUseUndefSize;
			}
			set
			{
				FUseUndefSize = value;
			}
		}
	}
}
