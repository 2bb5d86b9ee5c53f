/*
 * Reads and writes a fixed 16-byte record holding a disk number, a 64-bit offset and a total disk
 * count, as a TElZipEntity. Load requests 16 bytes, and DataAvailable calls BodyLoaded once they
 * are in the spool. Save writes a 4-byte signature followed by the same three fields.
 */
using System;
using SBZipUtils;

namespace SBZipEntities
{
    [System.Runtime.InteropServices.ComVisible(true)]
	public class TElZip64EndOfCentralDirectoryLocator : TElZipEntity
	{
		protected uint FDiskNumber;
		protected ulong FOffset;
		protected uint FTotalDiskCount;

		protected override uint GetBodySize()
		{
			return 16;
		}

		/// <summary>
		/// Spool offsets are Save's minus 4, because the loaded body holds no signature.
		/// </summary>
		protected override void BodyLoaded()
		{
			FDiskNumber = SBZipUtils.__Global.BufferToUINT32(this.FInputSpool, 0);
			FOffset = SBZipUtils.__Global.BufferToUINT64(this.FInputSpool, 4);
			FTotalDiskCount = SBZipUtils.__Global.BufferToUINT32(this.FInputSpool, 12);
			base.BodyLoaded();
		}

		/// <summary>
		/// The fields keep their zero defaults until set or loaded.
		/// </summary>
		public TElZip64EndOfCentralDirectoryLocator() : base()
		{
		}

		/// <summary>
		/// Base part first, then the type check, then all three fields are copied.
		/// </summary>
		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZip64EndOfCentralDirectoryLocator))
				throw new EElZipError("Invalid type cast");
			FDiskNumber = (Source as TElZip64EndOfCentralDirectoryLocator).FDiskNumber;
			FOffset = (Source as TElZip64EndOfCentralDirectoryLocator).FOffset;
			FTotalDiskCount = (Source as TElZip64EndOfCentralDirectoryLocator).FTotalDiskCount;
		}

		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZip64EndOfCentralDirectoryLocator))
				throw new EElZipError("Invalid type cast");
			(Dest as TElZip64EndOfCentralDirectoryLocator).Assign(this);
		}

		public override void Load(Object UserData)
		{
			base.Load(UserData);
			FBytesNeeded = 16;
		}

		/// <summary>
		/// 20 bytes in all, the signature and then the body; the spool is reused as output and
		/// emptied after DoWrite.
		/// </summary>
		public override void Save(Object UserData)
		{
			SBUtils.__Global.SetLength(ref FInputSpool, 20);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 117853008);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 4, FDiskNumber);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 8, FOffset);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 16, FTotalDiskCount);

			this.DoWrite(FInputSpool, 0, (FInputSpool == null ? 0 : FInputSpool.Length));
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
		}

		/// <summary>
		/// The body has a fixed size, so a single check on the byte count is enough before
		/// decoding.
		/// </summary>
		public override void DataAvailable()
		{
			base.DataAvailable();
			if (this.FDataInSpool == this.FBytesNeeded)
				this.BodyLoaded();
		}

		public uint DiskNumber
		{
			get { return FDiskNumber; }
			set { FDiskNumber = value; }
		}

		public ulong Offset
		{
			get { return FOffset; }
			set { FOffset = value; }
		}

		public uint TotalDiskCount
		{
			get { return FTotalDiskCount; }
			set { FTotalDiskCount = value; }
		}
	}
}
