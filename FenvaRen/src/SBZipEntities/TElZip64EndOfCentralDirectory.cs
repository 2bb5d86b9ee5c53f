/*
 * Reads and writes the 64-bit end-of-central-directory record of a ZIP archive as a TElZipEntity.
 * Loading happens in stages. Load asks for 8 bytes, and DataAvailable reads them as a body size,
 * checks it and raises the need to 8 plus that size. Once the spool holds that much, BodyLoaded
 * decodes the fields. BodyLoaded picks one of two layouts from VersionToExtract and records the
 * choice in StructureVersion, while Save picks its layout from StructureVersion alone. Save builds
 * the whole record, signature and size field included, in FInputSpool, passes it to DoWrite and
 * then empties the spool.
 */
using System;
using SBUtils;
using SBZipUtils;

namespace SBZipEntities
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElZip64EndOfCentralDirectory : TElZipEntity
	{
		/// <summary>
		/// 1 selects the base layout and 2 the layout that adds compression, encryption and hash
		/// fields; BodyLoaded sets it from VersionToExtract and Save reads it.
		/// </summary>
		protected uint FStructureVersion;
		protected uint FVersionMadeBy;
		protected uint FVersionToExtract;
		protected uint FDiskNumber;
		protected uint FCentralDirStartDisk;
		protected ulong FEntriesOnDiskCount;
		protected ulong FEntriesCount;
		protected ulong FCentralDirSize;
		protected ulong FCentralDirOffset;
		/// <summary>
		/// Bytes after the fixed fields, and after the hash in layout 2; BodyLoaded replaces it
		/// only when the size field leaves bytes over, otherwise the earlier value stays.
		/// </summary>
		protected byte[] FExtensibleData;
		protected uint FCompressionMethod;
		protected ulong FCompressedSize;
		protected ulong FOriginalSize;
		protected uint FEncryptionAlgorithm;
		protected uint FKeyLength;
		protected uint FEncryptionFlags;
		protected uint FHashAlgorithm;
		/// <summary>
		/// In layout 2 the length of this array is written as the two-byte hash length, so no
		/// separate count field is kept.
		/// </summary>
		protected byte[] FHash;
		/// <summary>
		/// 56 fixed bytes plus the extensible data length, with a null array counted as zero; the
		/// hash length is not added.
		/// </summary>
		protected override uint GetBodySize()
		{
			var ret = 56 + ((FExtensibleData == null) ? 0 : ((uint)FExtensibleData.Length));
			return (uint)ret;
		}


		/// <summary>
		/// Spool offsets here are Save's minus 4, because the spool starts at the 8-byte size field
		/// and not at the signature; the size counts the bytes after itself, so the layout-1 fields
		/// end at 8 + 44 = 52.
		/// </summary>
		protected override void BodyLoaded()
		{
			ulong size = SBZipUtils.__Global.BufferToUINT64(this.FInputSpool, 0);

			this.FVersionMadeBy = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 8);
			this.FVersionToExtract = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 10);
			this.FDiskNumber = SBZipUtils.__Global.BufferToUINT32(this.FInputSpool, 12);
			this.FCentralDirStartDisk = SBZipUtils.__Global.BufferToUINT32(this.FInputSpool, 16);
			this.FEntriesOnDiskCount = SBZipUtils.__Global.BufferToUINT64(this.FInputSpool, 20);
			this.FEntriesCount = SBZipUtils.__Global.BufferToUINT64(this.FInputSpool, 28);
			this.FCentralDirSize = SBZipUtils.__Global.BufferToUINT64(this.FInputSpool, 36);
			this.FCentralDirOffset = SBZipUtils.__Global.BufferToUINT64(this.FInputSpool, 44);

			// A VersionToExtract of 62 or more selects layout 2, whose fixed fields end at spool
			// offset 80, that is 72 bytes after the size field.
			if (this.FVersionToExtract >= ((uint)(((ushort)(62)))))
			{
				this.FStructureVersion = 2;

				// Rejecting sizes under 72 keeps the fixed reads below inside the bytes already
				// loaded.
				if (size < 72)
					throw new EElZipError("Invalid ZIP packet");

				this.FCompressionMethod = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 52);
				this.FCompressedSize = SBZipUtils.__Global.BufferToUINT64(this.FInputSpool, 54);
				this.FOriginalSize = SBZipUtils.__Global.BufferToUINT64(this.FInputSpool, 62);
				this.FEncryptionAlgorithm = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 70);
				this.FKeyLength = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 72);
				this.FEncryptionFlags = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 74);
				this.FHashAlgorithm = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 76);
				// Hash length; the check that follows makes sure the hash fits in the body, e.g.
				// size 92 with count 20 passes and leaves no extensible data.
				uint count = SBZipUtils.__Global.BufferToUINT16(this.FInputSpool, 78);
				if (size < (count + 72))
					throw new EElZipError("Invalid ZIP packet");
				SBUtils.__Global.SetLength(ref FHash, (int)count);
				SBUtils.__Global.SBMove(this.FInputSpool, 80, this.FHash, 0, (int)count);

				// Whatever follows the hash is extensible data, e.g. size 100 with count 20 gives
				// 8 bytes copied from spool offset 100.
				if (size > (72 + count))
				{
					SBUtils.__Global.SetLength(ref FExtensibleData, (int)(size - 72 - count));
					SBUtils.__Global.SBMove(this.FInputSpool, (int)(80 + count), this.FExtensibleData, 0, (int)(size - 72 - count));
				}
			}
			else
			{
				this.FStructureVersion = 1;
				// Layout 1 keeps any bytes beyond the 44 fixed ones, e.g. size 60 gives 16 bytes
				// starting at spool offset 52; FHash is left as it was.
				if (size > 44)
				{
					SBUtils.__Global.SetLength(ref FExtensibleData, (int)(size - 44));
					SBUtils.__Global.SBMove(this.FInputSpool, 52, this.FExtensibleData, 0, (int)(size - 44));
				}
			}
			base.BodyLoaded();
		}


		/// <summary>
		/// Starts as layout 1 with both versions at 45, every count, size and offset at zero and
		/// both arrays empty.
		/// </summary>
		public TElZip64EndOfCentralDirectory() : base()
		{
			FStructureVersion = 1;
			FVersionMadeBy = 45;
			FVersionToExtract = 45;
			FDiskNumber = 0;
			FCentralDirStartDisk = 0;
			FEntriesOnDiskCount = 0;
			FEntriesCount = 0;
			FCentralDirSize = 0;
			FCentralDirOffset = 0;
			FExtensibleData = SBUtils.__Global.EmptyArray();
			FCompressionMethod = 0;
			FCompressedSize = 0;
			FOriginalSize = 0;
			FEncryptionAlgorithm = 0;
			FKeyLength = 0;
			FEncryptionFlags = 0;
			FHashAlgorithm = 0;
			FHash = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Releases both arrays before the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FHash);
			SBUtils.__Global.ReleaseArray(ref FExtensibleData);
			base.Destroy();
		}

		/// <summary>
		/// The base part is assigned first, then the type is checked, then each field of this class
		/// is taken from Source, with the two arrays passed through CloneArray.
		/// </summary>
		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZip64EndOfCentralDirectory))
				throw new EElZipError("Invalid type cast");
			FStructureVersion = (Source as TElZip64EndOfCentralDirectory).FStructureVersion;
			FVersionMadeBy = (Source as TElZip64EndOfCentralDirectory).FVersionMadeBy;
			FVersionToExtract = (Source as TElZip64EndOfCentralDirectory).FVersionToExtract;
			FDiskNumber = (Source as TElZip64EndOfCentralDirectory).FDiskNumber;
			FCentralDirStartDisk = (Source as TElZip64EndOfCentralDirectory).FCentralDirStartDisk;
			FEntriesOnDiskCount = (Source as TElZip64EndOfCentralDirectory).FEntriesOnDiskCount;
			FEntriesCount = (Source as TElZip64EndOfCentralDirectory).FEntriesCount;
			FCentralDirSize = (Source as TElZip64EndOfCentralDirectory).FCentralDirSize;
			FCentralDirOffset = (Source as TElZip64EndOfCentralDirectory).FCentralDirOffset;
			FExtensibleData = SBUtils.__Global.CloneArray((Source as TElZip64EndOfCentralDirectory).FExtensibleData);
			FCompressionMethod = (Source as TElZip64EndOfCentralDirectory).FCompressionMethod;
			FCompressedSize = (Source as TElZip64EndOfCentralDirectory).FCompressedSize;
			FOriginalSize = (Source as TElZip64EndOfCentralDirectory).FOriginalSize;
			FEncryptionAlgorithm = (Source as TElZip64EndOfCentralDirectory).FEncryptionAlgorithm;
			FKeyLength = (Source as TElZip64EndOfCentralDirectory).FKeyLength;
			FEncryptionFlags = (Source as TElZip64EndOfCentralDirectory).FEncryptionFlags;
			FHashAlgorithm = (Source as TElZip64EndOfCentralDirectory).FHashAlgorithm;
			FHash = SBUtils.__Global.CloneArray((Source as TElZip64EndOfCentralDirectory).FHash);
		}

		/// <summary>
		/// Checks the type of Dest, then lets Dest copy from this object, so the copying rules live
		/// only in Assign.
		/// </summary>
		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZip64EndOfCentralDirectory))
				throw new EElZipError("Invalid type cast");
			(Dest as TElZip64EndOfCentralDirectory).Assign(this);
		}

		/// <summary>
		/// Only the 8-byte size field is requested at first; DataAvailable extends the need once
		/// that size is known.
		/// </summary>
		public override void Load(Object UserData)
		{
			base.Load(UserData);
			FBytesNeeded = 8;
		}

		/// <summary>
		/// Layout 2 takes 84 bytes plus hash and extensible data, and layout 1 takes 56 plus
		/// extensible data. The size field at offset 4 is the total minus the 4-byte signature and
		/// the 8-byte field itself, e.g. 56 - 12 = 44 for layout 1 with no extra data.
		/// </summary>
		public override void Save(Object UserData)
		{
			ulong length;
			if (FStructureVersion == 2)
				length = (uint)(84 + (FHash == null ? 0 : FHash.Length) + (FExtensibleData == null ? 0 : FExtensibleData.Length));
			else
				length = (uint)(56 + (FExtensibleData == null ? 0 : FExtensibleData.Length));

			SBUtils.__Global.SetLength(ref FInputSpool, (int)length);
			// Signature first, then the size field; every field offset from here on is 4 more than
			// the matching one in BodyLoaded.
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 101075792);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 4, length - 12);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 12, FVersionMadeBy);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 14, FVersionToExtract);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 16, FDiskNumber);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 20, FCentralDirStartDisk);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 24, FEntriesOnDiskCount);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 32, FEntriesCount);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 40, FCentralDirSize);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 48, FCentralDirOffset);

			// Layout 2 fields fill offsets 56 to 84, the hash follows and the extensible data
			// comes right after the hash.
			if (FStructureVersion == 2)
			{
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 56, FCompressionMethod);
				SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 58, FCompressedSize);
				SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 66, FOriginalSize);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 74, FEncryptionAlgorithm);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 76, FKeyLength);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 78, FEncryptionFlags);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 80, FHashAlgorithm);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 82, (uint)(FHash == null ? 0 : FHash.Length));

				SBUtils.__Global.SBMove(FHash, 0, this.FInputSpool, 84, (FHash == null ? 0 : FHash.Length));
				SBUtils.__Global.SBMove(FExtensibleData, 0, this.FInputSpool, 84 + (FHash == null ? 0 : FHash.Length), (FExtensibleData == null ? 0 : FExtensibleData.Length));
			}
			else
			{
				SBUtils.__Global.SBMove(FExtensibleData, 0, this.FInputSpool, 56, (FExtensibleData == null ? 0 : FExtensibleData.Length));
			}
			// The spool doubles as the output buffer, and it is emptied once the write is done.
			this.DoWrite(this.FInputSpool, 0, (this.FInputSpool == null ? 0 : this.FInputSpool.Length));
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
		}

		/// <summary>
		/// Acts only when the spool holds exactly the bytes needed. At 8 bytes it reads the size,
		/// rejects values under 44 or over 65536 and raises the need to 8 + size, e.g. 52 for size
		/// 44. It then calls BodyLoaded if that many bytes are already present.
		/// </summary>
		public override void DataAvailable()
		{
			base.DataAvailable();
			if (this.FDataInSpool == this.FBytesNeeded)
			{
				if (this.FBytesNeeded == 8)
				{
					ulong size = SBZipUtils.__Global.BufferToUINT64(this.FInputSpool, 0);

					if ((size < 44) || (size > 65536))
						throw new EElZipError("Invalid ZIP packet");
					this.FBytesNeeded += (uint)size;
				}
				if (this.FBytesNeeded == this.FDataInSpool)
					this.BodyLoaded();
			}
		}

		/// <summary>
		/// Save writes the layout named here, while BodyLoaded picks the layout from
		/// VersionToExtract. A record saved as layout 2 therefore reads back as layout 2 only if
		/// VersionToExtract is 62 or more.
		/// </summary>
		public uint StructureVersion
		{
			get { return FStructureVersion; }
			set { FStructureVersion = value; }
		}

		public uint VersionMadeBy
		{
			get { return FVersionMadeBy; }
			set { FVersionMadeBy = value; }
		}

		public uint VersionToExtract
		{
			get { return FVersionToExtract; }
			set { FVersionToExtract = value; }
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

		public ulong EntriesOnDiskCount
		{
			get { return FEntriesOnDiskCount; }
			set { FEntriesOnDiskCount = value; }
		}

		public ulong EntriesCount
		{
			get { return FEntriesCount; }
			set { FEntriesCount = value; }
		}

		public ulong CentralDirSize
		{
			get { return FCentralDirSize; }
			set { FCentralDirSize = value; }
		}

		public ulong CentralDirOffset
		{
			get { return FCentralDirOffset; }
			set { FCentralDirOffset = value; }
		}

		public byte[] ExtensibleData
		{
			get { return FExtensibleData; }
			set { FExtensibleData = value; }
		}

		public uint CompressionMethod
		{
			get { return FCompressionMethod; }
			set { FCompressionMethod = value; }
		}

		public ulong CompressedSize
		{
			get { return FCompressedSize; }
			set { FCompressedSize = value; }
		}

		public ulong OriginalSize
		{
			get { return FOriginalSize; }
			set { FOriginalSize = value; }
		}

		public uint EncryptionAlgorithm
		{
			get { return FEncryptionAlgorithm; }
			set { FEncryptionAlgorithm = value; }
		}

		public uint KeyLength
		{
			get { return FKeyLength; }
			set { FKeyLength = value; }
		}

		public uint EncryptionFlags
		{
			get { return FEncryptionFlags; }
			set { FEncryptionFlags = value; }
		}

		public uint HashAlgortihm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		/// <summary>
		/// Save writes this array's length in a two-byte field just before the hash bytes.
		/// </summary>
		public byte[] Hash
		{
			get { return FHash; }
			set { FHash = value; }
		}
	}
}
