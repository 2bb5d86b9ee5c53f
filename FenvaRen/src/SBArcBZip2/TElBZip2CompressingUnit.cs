using System;
using System.Runtime.InteropServices;
using SBArcCommon;
using SBUtils;
using SBBzip2;
using SBArcBase;

namespace SBArcBZip2
{
	/// <summary>
	///  TElBZip2CompressingUnit class
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElBZip2CompressingUnit : TElArcProcessingUnit 
	{
		/// <summary>
		///  Protected class member
		/// </summary>
		protected TBzip2Context FBZip2Ctx;

		/// <summary>
		///  Protected class member
		/// </summary>
		protected uint FCompressionLevel;

		/// <summary>
		///  Protected class member
		/// </summary>
		protected uint FVerbosity;

		/// <summary>
		///  Protected class member
		/// </summary>
		protected uint FWorkFactor;

		/// <summary>
		///  Protected class method
		/// </summary>
		protected bool ComprOutput(byte[] Buffer, System.Int32 StartIndex, System.Int32 Size, System.Object Param)
		{
			// Returning true tells the compressor to continue; a failed write can only stop it by
			// throwing from DoOutputData.
			bool Result = false;
			DoOutputData(Buffer, StartIndex, Size);
			Result = true;
			return Result;
		}

		/// <summary>
		///  Initializes a new instance of TElBZip2CompressingUnit class
		/// </summary>
		public TElBZip2CompressingUnit() : base()
		{
			// Defaults are compression level 9 and work factor 30; verbosity is left at zero.
			FCompressionLevel = 9;
			FWorkFactor = 30;
		}
		
		/// <summary>
		///  Performs packing preparation
		/// </summary>
		public override void  InitializeProcessing()
		{
			base.InitializeProcessing();
			// Level, verbosity and work factor are captured into the context only here, so setting
			// the properties mid-stream does not affect the current stream. The level is cast to
			// int, so a value above int.MaxValue would wrap negative.
			SBBzip2.__Global.InitializeCompression(ref FBZip2Ctx, (int) FCompressionLevel, FVerbosity, FWorkFactor);
			
		}
		
		/// <summary>
		///  Performs processing of a data block
		/// </summary>
		public override void  ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			// Zero-length blocks are not passed on, avoiding an empty compress call.
			if (Size > 0)
			{
				SBBzip2.__Global.Compress(ref FBZip2Ctx, Buffer, Index, (uint) Size, new TSBBzip2OutputFunc(ComprOutput), null);
			}
			
		}
		
		/// <summary>
		///  Performs packing finalization
		/// </summary>
		public override void  FinalizeProcessing()
		{
			// Finalization emits the remaining compressed data through the callback; it must run
			// before the base finalization so the output is complete.
			SBBzip2.__Global.FinalizeCompression(ref FBZip2Ctx, new TSBBzip2OutputFunc(ComprOutput), null);
			base.FinalizeProcessing();
		}
		
		/// <summary>
		///  Compression level
		/// </summary>
		public uint CompressionLevel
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
		///  Compression work factor
		/// </summary>
		public uint WorkFactor
		{
			get
			{
				return FWorkFactor;
			}
			
			set
			{
				FWorkFactor = value;
			}
			
		}
	}
}
