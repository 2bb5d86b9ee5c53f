using System;
using System.Runtime.InteropServices;

using SBUtils;
using SBConstants;
using SBStrUtils;
using SBComprStream;

namespace SBComprStream
{
	// <summary>
	// ZLIB compression stream.
	// </summary>
	// <seealso cref="SBComprStream.TElCustomCompressingStream"/>
	[ComVisible(true)]
	public class TElZlibCompressingStream : SBComprStream.TElCustomCompressingStream
	{
		
		SBZlib.TZlibContext FZlibCtx;
		int FCompressionLevel;
		
		protected override void  InitializeCompression()
		{
            // The context is created with the level that the constructor stored, so the level must
            // be set before compression starts.
            SBZlib.__Global.InitializeCompression(ref FZlibCtx, FCompressionLevel);
		}
		
		protected override byte[] CompressNextChunk(byte[] Buffer, int StartIndex, int Size)
		{
			// The output buffer is the input size plus 255 bytes of slack, and Compress writes the
			// bytes it produced back into BufSize. With Size 1000 the buffer starts at 1255 bytes.
			uint BufSize = (uint) (255 + Size);
			byte[] tmpBuffer = null;
			SBUtils.__Global.SetLength(ref tmpBuffer, (int)BufSize);
		    SBZlib.__Global.Compress(ref FZlibCtx, Buffer, (uint)Size, ref tmpBuffer, ref BufSize);
            // The buffer is trimmed to the length Compress reported, so the caller never sees
            // unused slack bytes.
            SBUtils.__Global.SetLength(ref tmpBuffer, (int)(BufSize));
            return tmpBuffer;
		}
		
		protected override byte[] FinalizeCompression()
		{
            // A fixed 64 KB buffer holds whatever output the context still has buffered when
            // compression ends.
            uint BufSize = 65536;
            byte[] tmpBuffer = null;
            SBUtils.__Global.SetLength(ref tmpBuffer, (int)(BufSize));
            SBZlib.__Global.FinalizeCompressionEx(ref FZlibCtx, ref tmpBuffer, ref BufSize);
            // The buffer is trimmed to the byte count FinalizeEx reported, which may be zero.
            SBUtils.__Global.SetLength(ref tmpBuffer, (int)(BufSize));
            return tmpBuffer;
		}
		
		// <summary>
		// Creates the object, specifying the source stream.
		// </summary>
		// <param name="CompressionLevel">
		// ZLIB compression level.
		// </param>
		// <param name="SourceStream">
		// The source stream.
		// </param>
		// <param name="Count">
		// Specifies the amount of data to read from the Source stream. 
		// </param>
		// <param name="ReleaseSourceStream">
		// If this parameter is true, the algorithm releases the source stream when it is freed.
		// </param>
		public TElZlibCompressingStream(int CompressionLevel, System.IO.Stream SourceStream, long Count = 0, bool ReleaseSourceStream = false):
			base(SourceStream, Count, ReleaseSourceStream)
		{
			// The level is only stored here; it takes effect when InitializeCompression runs.
			FCompressionLevel = CompressionLevel;
		}
	}
}
