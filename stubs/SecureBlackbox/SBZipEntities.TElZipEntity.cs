// Lost base of the ZIP records in SBZipEntities (TElZipEntity) and the file header records built
// on it (local and central file headers, data descriptor), written from their callers and the ZIP
// format (PKWARE APPNOTE): a record is loaded by pulling bytes through OnRead into FInputSpool until
// FBytesNeeded are there (the 4-byte signature is read by the processor before Load), and saved through
// OnWrite with its signature.
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;
using SBZipUtils;

namespace SBZipEntities
{
	[ComVisible(true)]
	public class TElZipEntity : TSBDisposableBase
	{
		protected byte[] FInputSpool;
		protected uint FBytesNeeded;
		protected uint FDataInSpool;
		protected bool FLoaded;
		protected ulong FPosition;
		protected object FUserData;
		protected TSBZipReadEvent FOnRead;
		protected TSBZipWriteEvent FOnWrite;

		protected virtual uint GetBodySize()
		{
			return 0;
		}

		/// <summary>Called when all FBytesNeeded bytes are in FInputSpool; subclasses parse it first.</summary>
		protected virtual void BodyLoaded()
		{
			FLoaded = true;
		}

		protected void DoWrite(byte[] Buffer, int Index, int Size)
		{
			if (FOnWrite != null)
				FOnWrite(this, FUserData, Buffer, Index, Size);
		}

		public TElZipEntity() : base()
		{
			FInputSpool = null;
			FBytesNeeded = 0;
			FDataInSpool = 0;
			FLoaded = false;
			FPosition = 0;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FInputSpool);
			base.Destroy();
		}

		public virtual void Assign(TElZipEntity Source)
		{
			if (Source == null)
				throw new EElZipError("Invalid type cast");
			FPosition = Source.FPosition;
			FLoaded = Source.FLoaded;
		}

		public virtual void AssignTo(TElZipEntity Dest)
		{
			Dest.Assign(this);
		}

		/// <summary>Starts loading: the spool is emptied; subclasses then set FBytesNeeded.</summary>
		public virtual void Load(object UserData)
		{
			FUserData = UserData;
			FLoaded = false;
			FBytesNeeded = 0;
			FDataInSpool = 0;
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
		}

		public virtual void Save(object UserData)
		{
			FUserData = UserData;
		}

		/// <summary>
		/// Reads what is still missing of FBytesNeeded through OnRead into the spool. Subclasses
		/// then look at FDataInSpool == FBytesNeeded to grow the need or call BodyLoaded.
		/// </summary>
		public virtual void DataAvailable()
		{
			if (FLoaded || FOnRead == null || FDataInSpool >= FBytesNeeded)
				return;
			if ((FInputSpool == null ? 0 : FInputSpool.Length) < FBytesNeeded)
				SBUtils.__Global.SetLength(ref FInputSpool, (int)FBytesNeeded);
			int Written = 0;
			bool Last = false;
			FOnRead(this, FUserData, ref FInputSpool, (int)FDataInSpool, (int)(FBytesNeeded - FDataInSpool), ref Written, ref Last);
			FDataInSpool += (uint)Written;
			if ((Last || Written == 0) && FDataInSpool < FBytesNeeded)
				throw new EElZipError("Unexpected end of archive");
		}

		/// <summary>Saves the record to AStream (through OnWrite for the time of the call).</summary>
		public void SaveToStream(Stream AStream, object UserData)
		{
			TSBZipWriteEvent Old = FOnWrite;
			FOnWrite = delegate(object Sender, object Data, byte[] Buffer, int Index, int Size) { AStream.Write(Buffer, Index, Size); };
			try
			{
				Save(UserData);
			}
			finally
			{
				FOnWrite = Old;
			}
		}

		public uint BodySize
		{
			get { return GetBodySize(); }
		}

		public bool Loaded
		{
			get { return FLoaded; }
		}

		public ulong Position
		{
			get { return FPosition; }
			set { FPosition = value; }
		}

		public TSBZipReadEvent OnRead
		{
			get { return FOnRead; }
			set { FOnRead = value; }
		}

		public TSBZipWriteEvent OnWrite
		{
			get { return FOnWrite; }
			set { FOnWrite = value; }
		}
	}

	/// <summary>
	/// Fields shared by the local and central file headers; Body is the record as loaded (without
	/// its signature).
	/// </summary>
	[ComVisible(true)]
	public class TElZipFileHeaderBase : TElZipEntity
	{
		protected uint FVersionToExtract;
		protected uint FGeneralBitFlag;
		protected uint FCompressionMethod;
		protected uint FLastModFileTime;
		protected uint FLastModFileDate;
		protected uint FCRC32;
		protected uint FCompressedSize;
		protected uint FOriginalSize;
		protected byte[] FFileName;
		protected TElZipEntityExtensions FExtensions;
		protected byte[] FBody;

		/// <summary>Size of the fixed part after the signature.</summary>
		protected virtual uint FixedSize()
		{
			return 0;
		}

		/// <summary>Length of the variable part, read from the fixed part in the spool.</summary>
		protected virtual uint VariableSize()
		{
			return 0;
		}

		protected void ReadCommon(int Index)
		{
			FVersionToExtract = SBZipUtils.__Global.BufferToUINT16(FInputSpool, Index);
			FGeneralBitFlag = SBZipUtils.__Global.BufferToUINT16(FInputSpool, Index + 2);
			FCompressionMethod = SBZipUtils.__Global.BufferToUINT16(FInputSpool, Index + 4);
			FLastModFileTime = SBZipUtils.__Global.BufferToUINT16(FInputSpool, Index + 6);
			FLastModFileDate = SBZipUtils.__Global.BufferToUINT16(FInputSpool, Index + 8);
			FCRC32 = SBZipUtils.__Global.BufferToUINT32(FInputSpool, Index + 10);
			FCompressedSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, Index + 14);
			FOriginalSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, Index + 18);
		}

		protected void WriteCommon(ref byte[] Buffer, int Index)
		{
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FVersionToExtract);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FGeneralBitFlag);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 4, FCompressionMethod);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 6, FLastModFileTime);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 8, FLastModFileDate);
			SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 10, FCRC32);
			SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 14, FCompressedSize);
			SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 18, FOriginalSize);
		}

		protected override void BodyLoaded()
		{
			FBody = SBUtils.__Global.CloneArray(FInputSpool, 0, (int)FDataInSpool);
			base.BodyLoaded();
		}

		public TElZipFileHeaderBase() : base()
		{
			FExtensions = new TElZipEntityExtensions();
			FExtensions.Owner = this;
			FFileName = new byte[0];
		}

		public override void Destroy()
		{
			object Ext = FExtensions;
			SBUtils.__Global.FreeAndNil(ref Ext);
			FExtensions = null;
			SBUtils.__Global.ReleaseArray(ref FFileName);
			SBUtils.__Global.ReleaseArray(ref FBody);
			base.Destroy();
		}

		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipFileHeaderBase))
				throw new EElZipError("Invalid type cast");
			TElZipFileHeaderBase Src = Source as TElZipFileHeaderBase;
			FVersionToExtract = Src.FVersionToExtract;
			FGeneralBitFlag = Src.FGeneralBitFlag;
			FCompressionMethod = Src.FCompressionMethod;
			FLastModFileTime = Src.FLastModFileTime;
			FLastModFileDate = Src.FLastModFileDate;
			FCRC32 = Src.FCRC32;
			FCompressedSize = Src.FCompressedSize;
			FOriginalSize = Src.FOriginalSize;
			FFileName = SBUtils.__Global.CloneArray(Src.FFileName);
			FBody = SBUtils.__Global.CloneArray(Src.FBody);
			FExtensions.Assign(Src.FExtensions);
		}

		public override void Load(object UserData)
		{
			base.Load(UserData);
			FBytesNeeded = FixedSize();
		}

		/// <summary>When the fixed part is in, the need grows by the name, extra field (and comment).</summary>
		public override void DataAvailable()
		{
			base.DataAvailable();
			if (FDataInSpool == FBytesNeeded)
			{
				if (FBytesNeeded == FixedSize() && VariableSize() != 0)
				{
					FBytesNeeded += VariableSize();
					base.DataAvailable();
				}
				if (FDataInSpool == FBytesNeeded)
					BodyLoaded();
			}
		}

		public uint VersionToExtract { get { return FVersionToExtract; } set { FVersionToExtract = value; } }
		public uint GeneralBitFlag { get { return FGeneralBitFlag; } set { FGeneralBitFlag = value; } }
		public uint CompressionMethod { get { return FCompressionMethod; } set { FCompressionMethod = value; } }
		public uint LastModFileTime { get { return FLastModFileTime; } set { FLastModFileTime = value; } }
		public uint LastModFileDate { get { return FLastModFileDate; } set { FLastModFileDate = value; } }
		public uint CRC32 { get { return FCRC32; } set { FCRC32 = value; } }
		public uint CompressedSize { get { return FCompressedSize; } set { FCompressedSize = value; } }
		public uint OriginalSize { get { return FOriginalSize; } set { FOriginalSize = value; } }
		public byte[] FileName { get { return FFileName; } set { FFileName = value; } }
		public TElZipEntityExtensions Extensions { get { return FExtensions; } }
		public byte[] Body { get { return FBody; } }
	}

	/// <summary>Local file header (signature 0x04034b50, 26 fixed bytes after it).</summary>
	[ComVisible(true)]
	public class TElZipLocalFileHeader : TElZipFileHeaderBase
	{
		protected ulong FDataOffset;
		protected TElZipDataDescriptor FDataDescriptor;

		protected override uint FixedSize()
		{
			return 26;
		}

		protected override uint VariableSize()
		{
			return SBZipUtils.__Global.BufferToUINT16(FInputSpool, 22) + SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24);
		}

		protected override uint GetBodySize()
		{
			return (uint)(30 + (FFileName == null ? 0 : FFileName.Length) + FExtensions.BodySize);
		}

		protected override void BodyLoaded()
		{
			ReadCommon(0);
			int NameLen = (int)SBZipUtils.__Global.BufferToUINT16(FInputSpool, 22);
			int ExtraLen = (int)SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24);
			FFileName = SBUtils.__Global.CloneArray(FInputSpool, 26, NameLen);
			FExtensions.LoadFromBuffer(FInputSpool, 26 + NameLen, ExtraLen);
			base.BodyLoaded();
		}

		public override void Destroy()
		{
			object Dd = FDataDescriptor;
			SBUtils.__Global.FreeAndNil(ref Dd);
			FDataDescriptor = null;
			base.Destroy();
		}

		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipLocalFileHeader))
				throw new EElZipError("Invalid type cast");
			FDataOffset = (Source as TElZipLocalFileHeader).FDataOffset;
		}

		public override void Save(object UserData)
		{
			base.Save(UserData);
			byte[] Extra = FExtensions.Save();
			int NameLen = FFileName == null ? 0 : FFileName.Length;
			int ExtraLen = Extra == null ? 0 : Extra.Length;
			byte[] Buf = new byte[30 + NameLen + ExtraLen];
			SBZipUtils.__Global.UINT32ToBuffer(ref Buf, 0, 0x04034b50);
			WriteCommon(ref Buf, 4);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buf, 26, (uint)NameLen);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buf, 28, (uint)ExtraLen);
			if (NameLen > 0)
				SBUtils.__Global.SBMove(FFileName, 0, Buf, 30, NameLen);
			if (ExtraLen > 0)
				SBUtils.__Global.SBMove(Extra, 0, Buf, 30 + NameLen, ExtraLen);
			DoWrite(Buf, 0, Buf.Length);
		}

		/// <summary>Bit 3 of the flags: sizes and CRC follow the data in a data descriptor.</summary>
		public bool DataDescriptorUsed
		{
			get { return (FGeneralBitFlag & 8) != 0; }
		}

		public ulong DataOffset { get { return FDataOffset; } set { FDataOffset = value; } }

		public TElZipDataDescriptor DataDescriptor
		{
			get { return FDataDescriptor; }
			set
			{
				FDataDescriptor = value;
				if (value != null)
					value.Zip64 = FExtensions.Zip64Info != null;
			}
		}
	}

	/// <summary>Central directory file header (signature 0x02014b50, 42 fixed bytes after it).</summary>
	[ComVisible(true)]
	public class TElZipCentralFileHeader : TElZipFileHeaderBase
	{
		protected uint FVersionMadeBy;
		protected uint FDiskNumberStart;
		protected uint FInternalFileAttributes;
		protected uint FExternalFileAttributes;
		protected uint FLocalHeaderOffset;
		protected byte[] FComment;

		protected override uint FixedSize()
		{
			return 42;
		}

		protected override uint VariableSize()
		{
			return SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24) + SBZipUtils.__Global.BufferToUINT16(FInputSpool, 26) + SBZipUtils.__Global.BufferToUINT16(FInputSpool, 28);
		}

		protected override uint GetBodySize()
		{
			return (uint)(46 + (FFileName == null ? 0 : FFileName.Length) + FExtensions.BodySize + (FComment == null ? 0 : FComment.Length));
		}

		protected override void BodyLoaded()
		{
			FVersionMadeBy = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 0);
			ReadCommon(2);
			int NameLen = (int)SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24);
			int ExtraLen = (int)SBZipUtils.__Global.BufferToUINT16(FInputSpool, 26);
			int CommentLen = (int)SBZipUtils.__Global.BufferToUINT16(FInputSpool, 28);
			FDiskNumberStart = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 30);
			FInternalFileAttributes = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 32);
			FExternalFileAttributes = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 34);
			FLocalHeaderOffset = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 38);
			FFileName = SBUtils.__Global.CloneArray(FInputSpool, 42, NameLen);
			FExtensions.LoadFromBuffer(FInputSpool, 42 + NameLen, ExtraLen);
			FComment = SBUtils.__Global.CloneArray(FInputSpool, 42 + NameLen + ExtraLen, CommentLen);
			base.BodyLoaded();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FComment);
			base.Destroy();
		}

		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipCentralFileHeader))
				throw new EElZipError("Invalid type cast");
			TElZipCentralFileHeader Src = Source as TElZipCentralFileHeader;
			FVersionMadeBy = Src.FVersionMadeBy;
			FDiskNumberStart = Src.FDiskNumberStart;
			FInternalFileAttributes = Src.FInternalFileAttributes;
			FExternalFileAttributes = Src.FExternalFileAttributes;
			FLocalHeaderOffset = Src.FLocalHeaderOffset;
			FComment = SBUtils.__Global.CloneArray(Src.FComment);
		}

		public override void Save(object UserData)
		{
			base.Save(UserData);
			byte[] Extra = FExtensions.Save();
			int NameLen = FFileName == null ? 0 : FFileName.Length;
			int ExtraLen = Extra == null ? 0 : Extra.Length;
			int CommentLen = FComment == null ? 0 : FComment.Length;
			byte[] Buf = new byte[46 + NameLen + ExtraLen + CommentLen];
			SBZipUtils.__Global.UINT32ToBuffer(ref Buf, 0, 0x02014b50);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buf, 4, FVersionMadeBy);
			WriteCommon(ref Buf, 6);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buf, 28, (uint)NameLen);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buf, 30, (uint)ExtraLen);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buf, 32, (uint)CommentLen);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buf, 34, FDiskNumberStart);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buf, 36, FInternalFileAttributes);
			SBZipUtils.__Global.UINT32ToBuffer(ref Buf, 38, FExternalFileAttributes);
			SBZipUtils.__Global.UINT32ToBuffer(ref Buf, 42, FLocalHeaderOffset);
			if (NameLen > 0)
				SBUtils.__Global.SBMove(FFileName, 0, Buf, 46, NameLen);
			if (ExtraLen > 0)
				SBUtils.__Global.SBMove(Extra, 0, Buf, 46 + NameLen, ExtraLen);
			if (CommentLen > 0)
				SBUtils.__Global.SBMove(FComment, 0, Buf, 46 + NameLen + ExtraLen, CommentLen);
			DoWrite(Buf, 0, Buf.Length);
		}

		public uint VersionMadeBy { get { return FVersionMadeBy; } set { FVersionMadeBy = value; } }
		public uint DiskNumberStart { get { return FDiskNumberStart; } set { FDiskNumberStart = value; } }
		public uint InternalFileAttributes { get { return FInternalFileAttributes; } set { FInternalFileAttributes = value; } }
		public uint ExternalFileAttributes { get { return FExternalFileAttributes; } set { FExternalFileAttributes = value; } }
		public uint LocalHeaderOffset { get { return FLocalHeaderOffset; } set { FLocalHeaderOffset = value; } }
		public byte[] Comment { get { return FComment; } set { FComment = value; } }
	}

	/// <summary>
	/// Data descriptor after an entry's data: an optional signature 0x08074b50, the CRC and both
	/// sizes (8 bytes each for a Zip64 entry).
	/// </summary>
	[ComVisible(true)]
	public class TElZipDataDescriptor : TElZipEntity
	{
		protected uint FCRC32;
		protected ulong FCompressedSize;
		protected ulong FOriginalSize;
		protected bool FZip64;

		protected uint SizesLength()
		{
			return FZip64 ? 20u : 12u;
		}

		protected override uint GetBodySize()
		{
			return 4 + SizesLength();
		}

		protected override void BodyLoaded()
		{
			int Index = FBytesNeeded > SizesLength() ? 4 : 0;
			FCRC32 = SBZipUtils.__Global.BufferToUINT32(FInputSpool, Index);
			if (FZip64)
			{
				FCompressedSize = SBZipUtils.__Global.BufferToUINT64(FInputSpool, Index + 4);
				FOriginalSize = SBZipUtils.__Global.BufferToUINT64(FInputSpool, Index + 12);
			}
			else
			{
				FCompressedSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, Index + 4);
				FOriginalSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, Index + 8);
			}
			base.BodyLoaded();
		}

		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipDataDescriptor))
				throw new EElZipError("Invalid type cast");
			TElZipDataDescriptor Src = Source as TElZipDataDescriptor;
			FCRC32 = Src.FCRC32;
			FCompressedSize = Src.FCompressedSize;
			FOriginalSize = Src.FOriginalSize;
			FZip64 = Src.FZip64;
		}

		public override void Load(object UserData)
		{
			base.Load(UserData);
			FBytesNeeded = SizesLength();
		}

		public override void Save(object UserData)
		{
			base.Save(UserData);
			byte[] Buf = new byte[GetBodySize()];
			SBZipUtils.__Global.UINT32ToBuffer(ref Buf, 0, 0x08074b50);
			SBZipUtils.__Global.UINT32ToBuffer(ref Buf, 4, FCRC32);
			if (FZip64)
			{
				SBZipUtils.__Global.UINT64ToBuffer(ref Buf, 8, FCompressedSize);
				SBZipUtils.__Global.UINT64ToBuffer(ref Buf, 16, FOriginalSize);
			}
			else
			{
				SBZipUtils.__Global.UINT32ToBuffer(ref Buf, 8, (uint)FCompressedSize);
				SBZipUtils.__Global.UINT32ToBuffer(ref Buf, 12, (uint)FOriginalSize);
			}
			DoWrite(Buf, 0, Buf.Length);
		}

		/// <summary>The signature is optional: when the first word is it, four more bytes are needed.</summary>
		public override void DataAvailable()
		{
			base.DataAvailable();
			if (FDataInSpool == FBytesNeeded)
			{
				if (FBytesNeeded == SizesLength() && SBZipUtils.__Global.BufferToUINT32(FInputSpool, 0) == 0x08074b50)
				{
					FBytesNeeded += 4;
					base.DataAvailable();
				}
				if (FDataInSpool == FBytesNeeded)
					BodyLoaded();
			}
		}

		public uint CRC32 { get { return FCRC32; } set { FCRC32 = value; } }
		public ulong CompressedSize { get { return FCompressedSize; } set { FCompressedSize = value; } }
		public ulong OriginalSize { get { return FOriginalSize; } set { FOriginalSize = value; } }
		public bool Zip64 { get { return FZip64; } set { FZip64 = value; } }
	}
}
