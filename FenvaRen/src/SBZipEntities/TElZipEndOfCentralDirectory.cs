/*
 * Reads and writes the classic end-of-central-directory record of a ZIP archive, a fixed part
 * followed by a comment of variable length. Load requests the 18 fixed body bytes. DataAvailable
 * then reads the comment length from the last two of them and, if it is not zero, raises the need
 * by that much. BodyLoaded decodes everything once the spool is full. Save writes a 4-byte
 * signature, the same fields and the comment, then empties the spool.
 */
using System;
using SBUtils;
using SBZipUtils;

namespace SBZipEntities
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElZipEndOfCentralDirectory : TElZipEntity
	{
		/// <summary>
		/// The first four fields below are stored as two-byte values and the next two as four-byte
		/// values, though all are held as uint.
		/// </summary>
		protected uint FDiskNumber;
		protected uint FCentralDirStartDisk;
		protected uint FEntriesOnDiskCount;
		protected uint FEntriesCount;
		protected uint FCentralDirSize;
		protected uint FCentralDirOffset;
		protected byte[] FComment;

		/// <summary>
		/// 22 fixed bytes, signature included, plus the comment length, with a null comment counted
		/// as zero.
		/// </summary>
		protected override uint GetBodySize()
		{
			var ret = 22 + ((FComment == null) ? 0 : ((uint)FComment.Length));
			return (uint)ret;
		}

		/// <summary>
		/// Offsets are Save's minus 4, because the spool holds no signature; the comment starts
		/// right after its two-byte length, at offset 18.
		/// </summary>
		protected override void BodyLoaded()
		{
			FDiskNumber = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 0);
			FCentralDirStartDisk = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 2);
			FEntriesOnDiskCount = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 4);
			FEntriesCount = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 6);
			FCentralDirSize = SBZipUtils.__Global.BufferToUINT32(this.FInputSpool, 8);
			FCentralDirOffset = SBZipUtils.__Global.BufferToUINT32(this.FInputSpool, 12);
			uint commentSize = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 16);

			// The array is resized even when the length is zero, so an empty comment replaces any
			// earlier one.
			SBUtils.__Global.SetLength(ref FComment, (int)commentSize);
			if (commentSize > 0)
				SBUtils.__Global.SBMove(FInputSpool, 18, FComment, 0, (int)commentSize);
			base.BodyLoaded();
		}

		public TElZipEndOfCentralDirectory() : base()
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FComment);
			base.Destroy();
		}

		/// <summary>
		/// Base part first, then the type check, then each field is taken from Source, with the
		/// comment passed through CloneArray.
		/// </summary>
		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEndOfCentralDirectory))
				throw new EElZipError("Invalid type cast");
			FDiskNumber = (Source as TElZipEndOfCentralDirectory).FDiskNumber;
			FCentralDirStartDisk = (Source as TElZipEndOfCentralDirectory).FCentralDirStartDisk;
			FEntriesOnDiskCount = (Source as TElZipEndOfCentralDirectory).FEntriesOnDiskCount;
			FEntriesCount = (Source as TElZipEndOfCentralDirectory).FEntriesCount;
			FCentralDirSize = (Source as TElZipEndOfCentralDirectory).FCentralDirSize;
			FCentralDirOffset = (Source as TElZipEndOfCentralDirectory).FCentralDirOffset;
			FComment = SBUtils.__Global.CloneArray((Source as TElZipEndOfCentralDirectory).FComment);
		}

		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZipEndOfCentralDirectory))
				throw new EElZipError("Invalid type cast");
			(Dest as TElZipEndOfCentralDirectory).Assign(this);
		}

		public override void Load(Object UserData)
		{
			base.Load(UserData);
			FBytesNeeded = 18;
		}

		/// <summary>
		/// The total size is 22 plus the comment length, e.g. 32 bytes for a 10-byte comment, whose
		/// length goes at offset 20 and whose bytes start at offset 22.
		/// </summary>
		public override void Save(Object UserData)
		{
			SBUtils.__Global.SetLength(ref FInputSpool, 22 + (FComment == null ? 0 : FComment.Length));
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 101010256);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 4, FDiskNumber);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 6, FCentralDirStartDisk);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 8, FEntriesOnDiskCount);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 10, FEntriesCount);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 12, FCentralDirSize);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 16, FCentralDirOffset);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 20, (uint)(FComment == null ? 0 : FComment.Length));
			if ((FComment != null) && (FComment.Length > 0))
				SBUtils.__Global.SBMove(FComment, 0, this.FInputSpool, 22, (FComment == null ? 0 : FComment.Length));

			this.DoWrite(this.FInputSpool, 0, (this.FInputSpool == null ? 0 : FInputSpool.Length));
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
		}

		/// <summary>
		/// Works in two stages. With 18 bytes in, a nonzero comment length at offset 16 raises the
		/// need, e.g. to 28 for 10 bytes, and BodyLoaded runs when the spool reaches that count.
		/// With a zero length, BodyLoaded runs straight away.
		/// </summary>
		public override void DataAvailable()
		{
			base.DataAvailable();
			if (FDataInSpool == this.FBytesNeeded)
			{
				if ((FBytesNeeded == 18) && (SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 16) != 0))
				{
					FBytesNeeded = (uint)(FBytesNeeded + SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 16));
				}
				if (FBytesNeeded == FDataInSpool)
					BodyLoaded();
			}
		}

		public uint DiskNumber
		{
			get { return FDiskNumber; }
			set { FDiskNumber = value; }
		}

		public uint CentralDirStartDisk
		{
			get { return FCentralDirStartDisk; }
			set { FCentralDirStartDisk = value; }
		}

		public uint EntriesOnDiskCount
		{
			get { return FEntriesOnDiskCount; }
			set { FEntriesOnDiskCount = value; }
		}

		public uint EntriesCount
		{
			get { return FEntriesCount; }
			set { FEntriesCount = value; }
		}

		public uint CentralDirSize
		{
			get { return FCentralDirSize; }
			set { FCentralDirSize = value; }
		}

		public uint CentralDirOffset
		{
			get { return FCentralDirOffset; }
			set { FCentralDirOffset = value; }
		}

		/// <summary>
		/// Save writes its length in a two-byte field just ahead of the comment bytes.
		/// </summary>
		public byte[] Comment
		{
			get { return FComment; }
			set { FComment = value; }
		}
	}
}
