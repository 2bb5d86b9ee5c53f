using System;
using System.Runtime.InteropServices;

using SBUtils;
using SBConstants;
using SBStrUtils;
using SBComprStream;

namespace SBComprStream
{
	// <summary>
	// ZLIB decompression stream.
	// </summary>
	// <seealso cref="SBComprStream.TElCustomDecompressingStream"/>
	[ComVisible(true)]
	public class TElZlibDecompressingStream : SBComprStream.TElCustomDecompressingStream
	{
		/// <summary>
		/// The context holds zlib state across chunks, so chunks must be passed in stream order.
		/// </summary>
		SBZlib.TZlibContext FZlibCtx;
		
		byte[] FDecompressionBuffer;
		
		/// <summary>
		/// This is the output callback for DecompressEx. It appends each block to
		/// FDecompressionBuffer and returns true so decompression goes on.
		/// </summary>
		bool DecomprFunc(byte[] Buffer, int Size, object Param)
		{
            int OldSize = SBUtils.__Global.GetLength(FDecompressionBuffer);
            SBUtils.__Global.SetLength(ref FDecompressionBuffer, OldSize + Size);
            SBUtils.__Global.SBMove(Buffer, 0, FDecompressionBuffer, OldSize, Size);
            return true;
		}
		
		protected override void  InitializeDecompression()
		{
			SBZlib.__Global.InitializeDecompression(ref FZlibCtx);
		}
		
		protected override byte[] DecompressNextChunk(byte[] Buffer, int StartIndex, int Size)
		{
            // The buffer is emptied first so that each call returns only the output of this chunk.
            SBUtils.__Global.SetLength(ref FDecompressionBuffer, 0);
            SBZlib.__Global.DecompressEx(ref FZlibCtx, Buffer, (uint)Size, new SBZlib.TSBZLibOutputFunc(DecomprFunc), null);

            // A copy is returned because the next call clears and reuses FDecompressionBuffer.
            return SBUtils.__Global.CloneArray(FDecompressionBuffer);
		}
		
		/// <summary>
		/// Finalizing yields no further data, so an empty array is returned.
		/// </summary>
		protected override byte[] FinalizeDecompression()
		{
			SBZlib.__Global.FinalizeDecompressionEx(ref FZlibCtx);
            return SBUtils.__Global.EmptyArray();
		}
		
		// <summary>
		// Creates the object, specifying the destination stream.
		// </summary>
		// <param name="DestStream">
		// The destination stream.
		// </param>
		// <param name="ReleaseDestStream">
		// If this parameter is true, the algorithm releases the destination stream when it is freed.
		// </param>
		public TElZlibDecompressingStream(System.IO.Stream DestStream, bool ReleaseDestStream = false) : base(DestStream, ReleaseDestStream)
		{
			
		}
	}
}
