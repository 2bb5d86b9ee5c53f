/*
 * Compresses data blocks through a zlib context while keeping a running CRC-32 of the uncompressed
 * input, and holds the header fields of one gzip member. The compressing unit expects
 * InitializeProcessing, then any number of ProcessBlock calls, then FinalizeProcessing. The first
 * call resets the CRC and opens the compression context. Each block updates the CRC, compresses,
 * and hands the compressed bytes to DoOutputData. The last call flushes the remaining output and
 * finalizes the CRC. The attributes class stores name, time, size, CRCs, extra field, comment and
 * a file-system code, and exposes the flag byte's low five bits as booleans.
 */
#pragma warning disable 1591 // Missing XML comment
namespace SBArcGZip
{
    using System;
    using System.Runtime.InteropServices;
    using SBUtils;
    using SBZlib;
    using SBArcBase;
    
	[ComVisible(true)]
	public class TElGZipCompressingUnit : TElArcProcessingUnit
	{
		/// <summary>
		/// Compression context shared by InitializeProcessing, ProcessBlock and FinalizeProcessing;
		/// it is opened by the first and flushed by the last.
		/// </summary>
		protected TZlibContext FZLibCtx;

		protected uint FCompressionLevel;
		protected bool FDeflate64;

		/// <summary>
		/// Running CRC register; it holds the final checksum only after FinalizeCRC32 has XORed it.
		/// </summary>
		protected uint FCRC32;

		protected virtual void InitializeCRC32()
		{
			// Seeded with all ones; FinalizeCRC32 XORs with the same mask at the end.
			this.FCRC32 = 0xFFFFFFFF;
		}

		protected virtual void UpdateCRC32(byte[] Buffer, int Index, int Size)
		{
			// The current register is passed as the seed, so successive blocks chain into one
			// checksum.
			this.FCRC32 = (uint)SBCRC.__Global.CRC32(Buffer, Index, Size, this.FCRC32);
		}

		protected virtual void FinalizeCRC32()
		{
			this.FCRC32 = (uint)(this.FCRC32 ^ 0xFFFFFFFF);
		}

		public TElGZipCompressingUnit() : base()
		{
			// Defaults are compression level 6 with Deflate64 off.
			this.FCompressionLevel = 6;
			this.FDeflate64 = false;
		}

		public override void InitializeProcessing()
		{
			// The CRC is reset first, so a unit reused for a second run does not carry over the
			// previous checksum.
			InitializeCRC32();
			base.InitializeProcessing();

			if (!this.FDeflate64)
			{
				// The two branches differ only in the third argument, chosen by FDeflate64.
				SBZlib.__Global.InitializeCompressionEx(ref 
					this.FZLibCtx, 
					(int)this.FCompressionLevel, 
					15);
			}
			else
			{
				SBZlib.__Global.InitializeCompressionEx(ref 
					this.FZLibCtx, 
					(int)this.FCompressionLevel, 
					16);
			}
			
		}

		public override void ProcessBlock(byte[] Buffer, int Index, 
			ref int Size)
		{
			byte[] TempBlock = null;
			UInt32 TempSize;

			// An empty or negative size returns at once, leaving the CRC and the output untouched;
			// Size is never changed.
			if (Size <= 0)
				return;

			// The CRC covers the uncompressed input and is updated before compression.
			UpdateCRC32(Buffer, Index, Size);

			// The output buffer is the input size plus 33280 bytes; for example, Size 1000 gives
			// 34280. TempSize is passed by ref and afterwards used as the output length.
			TempSize = (UInt32)(Size + 32768 + 512);
			SBUtils.__Global.SetLength(ref TempBlock, (int)TempSize);

			// CompressEx takes no offset, so a slice starting past index 0 is copied into its own
			// array first. At Index 0 the buffer is passed directly, and Size bounds the read.
			if (Index > 0)
			{
				byte[] ToCompress;
				ToCompress = SBStrUtils.__Global.Copy(Buffer, Index, Size);
				SBZlib.__Global.CompressEx(ref this.FZLibCtx, ToCompress, (uint)Size,
					ref TempBlock, ref TempSize, false);
				SBUtils.__Global.ReleaseArray(ref ToCompress);
			}
			else
				SBZlib.__Global.CompressEx(ref this.FZLibCtx, Buffer, (uint)Size,
					ref TempBlock, ref TempSize, false);


			DoOutputData(TempBlock, 0, (int)TempSize);

			SBUtils.__Global.ReleaseArray(ref TempBlock);
		}

		public override void FinalizeProcessing()
		{
			byte[] TempBuffer = null;
			UInt32 TempSize;

			// Fixed 64 KiB buffer for the flushed tail; FinalizeCompressionEx updates TempSize,
			// which then gives the length written out.
			TempSize = 65536;
			SBUtils.__Global.SetLength(ref TempBuffer, (int)TempSize);

			SBZlib.__Global.FinalizeCompressionEx(ref this.FZLibCtx, 
				ref TempBuffer, ref TempSize);

			DoOutputData(TempBuffer, 0, (int)TempSize);

			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			// The CRC is finalized only after the last compressed bytes are emitted and before the
			// base class finishes.
			FinalizeCRC32();
			base.FinalizeProcessing();
		}

		public UInt32 CompressionLevel
		{
			get
			{
				return this.FCompressionLevel;
			}
			set
			{
				this.FCompressionLevel = value;
			}
		}

		/// <summary>
		/// Read-only; meaningful only after FinalizeProcessing.
		/// </summary>
		public UInt32 CRC32
		{
			get
			{
				return this.FCRC32;
			}
		}
	}
	[ComVisible(true)]
	public class TElGZipFileAttributes : TSBDisposableBase
	{
		protected string FName;
		protected DateTime FModifyTime;
		protected long FSize;
		protected Byte FFlag;
		protected Byte FExtraFlag;
		protected UInt32 FCRC16;
		protected UInt32 FCRC32;
		/// <summary>
		/// Always stored as a clone made by SetExtraField, never as the caller's array.
		/// </summary>
		protected Byte[] FExtraField;
		protected string FComment;
		/// <summary>
		/// Raw file-system code; 255 is the code used for an unknown system.
		/// </summary>
		protected Byte FFileSystem;

		protected void SetExtraField(Byte[] Value)
		{
			this.FExtraField = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Codes 0 to 13 map to named systems; any other code, including 255, reads as fsUnknown.
		/// </summary>
		protected TSBGZipFileSystem GetFileSystem()
		{
			switch (this.FFileSystem)
			{
				case 0: return TSBGZipFileSystem.fsFAT;
				case 1: return TSBGZipFileSystem.fsAmiga;
				case 2: return TSBGZipFileSystem.fsVMS;
				case 3: return TSBGZipFileSystem.fsUnix;
				case 4: return TSBGZipFileSystem.fmVMCMS;
				case 5: return TSBGZipFileSystem.fsAtariTOS;
				case 6: return TSBGZipFileSystem.fsHPFS;
				case 7: return TSBGZipFileSystem.fsMacintosh;
				case 8: return TSBGZipFileSystem.fdZSystem;
				case 9: return TSBGZipFileSystem.fsCPM;
				case 10: return TSBGZipFileSystem.fsTOPS20;
				case 11: return TSBGZipFileSystem.fsNTFS;
				case 12: return TSBGZipFileSystem.fsQDOS;
				case 13: return TSBGZipFileSystem.fsAcornRISCOS;
				default: return TSBGZipFileSystem.fsUnknown;
			}
		}

		/// <summary>
		/// This is the inverse of GetFileSystem. Any value without a code, such as fsUnknown,
		/// stores 255.
		/// </summary>
		protected void SetFileSystem(TSBGZipFileSystem Value)
		{
			switch (Value)
			{
				case TSBGZipFileSystem.fsFAT: this.FFileSystem = 0; break;
				case TSBGZipFileSystem.fsAmiga: this.FFileSystem = 1; break;
				case TSBGZipFileSystem.fsVMS: this.FFileSystem = 2; break;
				case TSBGZipFileSystem.fsUnix: this.FFileSystem = 3; break;
				case TSBGZipFileSystem.fmVMCMS: this.FFileSystem = 4; break;
				
				case TSBGZipFileSystem.fsAtariTOS: this.FFileSystem = 5; break;
				case TSBGZipFileSystem.fsHPFS: this.FFileSystem = 6; break;
				case TSBGZipFileSystem.fsMacintosh: this.FFileSystem = 7; break;
				case TSBGZipFileSystem.fdZSystem: this.FFileSystem = 8; break;
				case TSBGZipFileSystem.fsCPM: this.FFileSystem = 9; break;
				case TSBGZipFileSystem.fsTOPS20: this.FFileSystem = 10; break;
				case TSBGZipFileSystem.fsNTFS: this.FFileSystem = 11; break;
				case TSBGZipFileSystem.fsQDOS: this.FFileSystem = 12; break;
				case TSBGZipFileSystem.fsAcornRISCOS: this.FFileSystem = 13; break;
				default: this.FFileSystem = 255; break;
			}
		}

		protected bool GetHasText()
		{
			// Bits 1, 2, 4, 8 and 16 of FFlag back HasText, HasCRC, HasExtra, HasName and
			// HasComment; other bits are left alone by these accessors.
			return ( (this.FFlag & 1) != 0 );
		}

		/// <summary>
		/// Clearing needs unchecked because ~1 is the int -2; the cast truncates it to the byte
		/// mask 0xFE.
		/// </summary>
		protected void SetHasText(bool Value)
		{
			if (Value)
				this.FFlag |= 1;
			else
				this.FFlag &= unchecked((byte)(~ 1));
		}
	
		protected bool GetHasCRC()
		{
			return ( (this.FFlag & 2) != 0 );
		}

		protected void SetHasCRC(bool Value)
		{
			if (Value)
				this.FFlag |= 2;
			else
				this.FFlag &= unchecked((byte)(~ 2));
		}

		protected bool GetHasExtra()
		{
			return ( (this.FFlag & 4) != 0 );
		}

		protected void SetHasExtra(bool Value)
		{
			if (Value)
				this.FFlag |= 4;
			else
				this.FFlag &= unchecked((byte)(~ 4));
		}

		protected bool GetHasName()
		{
			return ( (this.FFlag & 8) != 0 );
		}

		protected void SetHasName(bool Value)
		{
			if (Value)
				this.FFlag |= 8;
			else
				this.FFlag &= unchecked((byte)(~ 8));
		}

		protected bool GetHasComment()
		{
			return ( (this.FFlag & 16) != 0 );
		}

		protected void SetHasComment(bool Value)
		{
			if (Value)
				this.FFlag |= 16;
			else
				this.FFlag &= unchecked((byte)(~ 16));
		}

		/// <summary>
		/// The modify time starts at the current UTC time and the code at 255. FExtraFlag and
		/// FExtraField keep their defaults of 0 and null.
		/// </summary>
		public TElGZipFileAttributes() : base()
		{
			this.FName = "";
			this.FModifyTime = SBUtils.__Global.DateTimeUtcNow();
			this.FSize = 0;
			this.FFlag = 0;
			this.FCRC16 = 0;
			this.FCRC32 = 0;
			this.FComment = "";
			this.FFileSystem = 255;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref this.FExtraField);
			base.Destroy();
		}

		public void Assign(TElGZipFileAttributes Source)
		{
			// Since Source is statically typed, this check fails only when Source is null; it then
			// throws EElGZipError.
			if (!(Source is TElGZipFileAttributes))
				throw(new EElGZipError("Invalid type cast"));

			// The extra field is cloned, so the target does not share the source's array.
			this.FName = Source.FName;
			this.FModifyTime = Source.FModifyTime;
			this.FSize = Source.FSize;
			this.FFlag = Source.FFlag;
			this.FExtraFlag = Source.FExtraFlag;
			SetExtraField(Source.FExtraField);
			this.FCRC16 = Source.FCRC16;
			this.FCRC32 = Source.FCRC32;
			this.FComment = Source.FComment;
			this.FFileSystem = Source.FFileSystem;
		}

		public void AssignTo(TElGZipFileAttributes Dest)
		{
			// As in Assign, a null Dest throws. Otherwise the copy is done by Dest.Assign.
			if (!(Dest is TElGZipFileAttributes))
				throw(new EElGZipError("Invalid type cast"));

			Dest.Assign(this);
		}

		public string FileName
		{
			get
			{
				return this.FName;
			}
			set
			{
				this.FName = value;
			}
		}

		public DateTime ModifyTime
		{
			get
			{
				return this.FModifyTime;
			}
			set
			{
				this.FModifyTime = value;
			}
		}

		public Int64 FileSize
		{
			get
			{
				return this.FSize;
			}
			set
			{
				this.FSize = value;
			}
		}

		/// <summary>
		/// Writing the whole byte also replaces every Has* flag, because they read bits of this
		/// same field.
		/// </summary>
		public Byte Flag
		{
			get
			{
				return this.FFlag;
			}
			set
			{
				this.FFlag = value;
			}
		}

		public Byte ExtraFlag
		{
			get
			{
				return this.FExtraFlag;
			}
			set
			{
				this.FExtraFlag = value;
			}
		}

		public UInt32 CRC16
		{
			get
			{
				return this.FCRC16;
			}
			set
			{
				this.FCRC16 = value;
			}
		}

		public UInt32 CRC32
		{
			get
			{
				return this.FCRC32;
			}
			set
			{
				this.FCRC32 = value;
			}
		}

		/// <summary>
		/// The getter returns the stored array itself, while the setter stores a clone.
		/// </summary>
		public Byte[] ExtraField
		{
			get
			{
				return this.FExtraField;
			}
			set
			{
				SetExtraField(value);
			}
		}

		public string Comment
		{
			get
			{
				return this.FComment;
			}
			set
			{
				this.FComment = value;
			}
		}

		public TSBGZipFileSystem FileSystem
		{
			get
			{
				return GetFileSystem();
			}
			set
			{
				SetFileSystem(value);
			}
		}

		/// <summary>
		/// Reads and writes the raw code without mapping. Setting 20, for example, makes FileSystem
		/// read fsUnknown, but the byte stays 20.
		/// </summary>
		public Byte FileSystemCode
		{
			get
			{
				return this.FFileSystem;
			}
			set
			{
				this.FFileSystem = value;
			}
		}

		public bool HasText
		{
			get
			{
				return GetHasText();
			}
			set 
			{
				SetHasText(value);
			}
		}

		public bool HasCRC
		{
			get
			{
				return GetHasCRC();
			}
			set 
			{
				SetHasCRC(value);
			}
		}

		public bool HasExtra
		{
			get
			{
				return GetHasExtra();
			}
			set 
			{
				SetHasExtra(value);
			}
		}

		public bool HasName
		{
			get
			{
				return GetHasName();
			}
			set 
			{
				SetHasName(value);
			}
		}

		public bool HasComment
		{
			get
			{
				return GetHasComment();
			}
			set 
			{
				SetHasComment(value);
			}
		}
	}
}
