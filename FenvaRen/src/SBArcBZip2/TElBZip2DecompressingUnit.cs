using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBArcCommon;
using SBArcBase;
using SBBzip2;

namespace SBArcBZip2
{
	/// <summary>
	///  TElBZip2DecompressingUnit class
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElBZip2DecompressingUnit : TElArcProcessingUnit 
	{
		/// <summary>
		///  Protected class member
		/// </summary>
		protected uint FVerbosity;

		/// <summary>
		///  Protected class member
		/// </summary>
		protected bool FSmall;

		/// <summary>
		///  Protected class member
		/// </summary>
		protected TBzip2Context FBZip2Ctx;

		/// <summary>
		///  Protected class method
		/// </summary>
		protected bool DecomprOutput(byte[] Buffer, System.Int32 StartIndex, System.Int32 Size, System.Object Param)
		{
			// The output callback always reports success, so the decompressor keeps pushing data;
			// any failure must surface as an exception from DoOutputData.
			bool Result = false;
			DoOutputData(Buffer, StartIndex, Size);
			Result = true;
			return Result;
		}

		
		
		/// <summary>
		///  Initializes a new instance of TElBZip2DecompressingUnit class
		/// </summary>
		public TElBZip2DecompressingUnit() : base()
		{
			FVerbosity = 0;
			FSmall = false;
		}
		
		/// <summary>
		///  Performs unpacking preparation
		/// </summary>
		public override void  InitializeProcessing()
		{
			base.InitializeProcessing();
			// Verbosity and Small are read only here, so changing them after this call has no
			// effect until the next initialization.
			SBBzip2.__Global.InitializeDecompression(ref FBZip2Ctx, FVerbosity, FSmall);
			
		}
		
		/// <summary>
		///  Performs processing of a data block
		/// </summary>
		public override void  ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			// Empty blocks are skipped so the decompressor is never called with a zero length.
			if (Size > 0)
			{
				SBBzip2.__Global.Decompress(ref FBZip2Ctx, Buffer, Index, (uint) Size, new TSBBzip2OutputFunc(DecomprOutput), null);
			}
		}
		
		
		
		/// <summary>
		///  Performs unpacking finalization
		/// </summary>
		public override void  FinalizeProcessing()
		{
			// The final decompressed bytes are flushed through the callback before the base
			// finalization runs, so they reach the output before processing ends.
			SBBzip2.__Global.FinalizeDecompression(ref FBZip2Ctx, new TSBBzip2OutputFunc(DecomprOutput), null);
			base.FinalizeProcessing();
		}
		
		
		/// <summary>
		///  Verbosity level
		/// </summary>
		public uint Verbosity
		{
			get
			{
				return FVerbosity;
			}
			
			set
			{
				FVerbosity = value;
			}
			
		}
		
		/// <summary>
		///  Less memory usage
		/// </summary>
		public bool Small
		{
			get
			{
				return FSmall;
			}
			
			set
			{
				FSmall = value;
			}
			
		}
	}
}
