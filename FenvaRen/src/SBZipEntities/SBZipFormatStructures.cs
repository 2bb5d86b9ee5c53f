/*
 * Models the extra-field records attached to ZIP file headers and converts each between raw bytes
 * and typed fields. CreateByType maps a numeric record type to a subclass instance, and any
 * unknown type becomes a raw-bytes record. Each subclass reads its body in LoadFromBuffer and
 * writes it in SaveToBuffer. Callers probe with SaveToBuffer: on a false return, Size holds the
 * bytes needed, which also equals BodySize. The Zip64 record's layout depends on its header, which
 * it reaches through Owner.Owner, so Owner must be set before that record is loaded, saved or
 * sized.
 */
using System;
using SBUtils;
using System.Security;
using System.Runtime.InteropServices;

namespace SBZipEntities
{
	[ComVisible(true)]
	public class TElZipEntityExtension : TSBDisposableBase
	{
		#region Constructors
		/// <summary>
		/// Record type ID. The base getter returns it and the base setter discards writes, so each
		/// typed subclass fixes the ID in its constructor. Only the custom record lets callers
		/// change it.
		/// </summary>
		protected uint FExtensionType;
		/// <summary>
		/// Back-reference to the containing collection. The Zip64 record goes one level further,
		/// through Owner.Owner, to read its header's values.
		/// </summary>
		protected TElZipEntityExtensions FOwner;

		public TElZipEntityExtension(): base()
		{
			FExtensionType = 0;
			FOwner = null;
		}
		#endregion // Constructors

		#region Destructors
		/// <summary>
		/// Clears the back-reference before the base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			FOwner = null;
			base.Destroy();
		}
		#endregion // Destructors

		#region Protected functions
		/// <summary>
		/// Number of body bytes SaveToBuffer writes. The base record writes nothing, so it reports
		/// 0.
		/// </summary>
		protected virtual int GetBodySize()
		{
			return 0;
		}

		protected virtual uint GetExtensionType()
		{
			return FExtensionType;
		}

		/// <summary>
		/// Intentionally empty, so setting ExtensionType does nothing on every type except
		/// TElZipEntityCustomExtension, which overrides this.
		/// </summary>
		protected virtual void SetExtensionType(uint Value)
		{
		}
		#endregion // Protected functions

		#region Public functions
		/// <summary>
		/// Returns a fresh, ownerless instance for the given ID. An unknown ID, for example 0x1234,
		/// becomes a custom record whose ExtensionType is 0x1234. That record keeps its body as raw
		/// bytes, so it can be written back unchanged.
		/// </summary>
		public static TElZipEntityExtension CreateByType(uint ExtensionType)
		{
			switch (ExtensionType)
			{
				case 0x0001 : 
					return new TElZipEntityZip64InfoExtension();
				case 0x0014 : 
					return new TElZipEntityCertificateStoreExtension();
				case 0x0015 : 
					return new TElZipEntitySignatureExtension();
				case 0x0016 : 
					return new TElZipEntityCentralDirSignatureExtension();
				case 0x0017 : 
					return new TElZipEntityStrongEncryptionExtension();
				case 0x9901 : 
					return new TElZipEntityWinZipAESExtension();
				case 0x000A : 
					return new TElZipEntityNTFSExtension();
				case 0x5855 :
					return new TElZipEntityUnix1Extension();
				case 0x7855 :
					return new TElZipEntityUnix2Extension();
				case 0x5455 :
					return new TElZipEntityExtendedTimestampExtension();
				case 0x7875 :
					return new TElZipEntityUIDAndGIDExtension();
				case 0x7075 :
					return new TElZipEntityUTF8FileNameExtension();
				default : 
				{
					TElZipEntityCustomExtension res = new TElZipEntityCustomExtension();
					// This assignment takes effect only because the custom record overrides
					// SetExtensionType.
					res.ExtensionType = ExtensionType;
					return res;
				}
			}
		}

		/// <summary>
		/// The parameter is already of this type, so the check fails only for a null Source, which
		/// raises EElZipError. Subclasses call this first and then check for their own type.
		/// </summary>
		public virtual void Assign(TElZipEntityExtension Source)
		{
			if (!(Source is TElZipEntityExtension))
				throw new SBZipUtils.EElZipError("Invalid type cast");
		}

		/// <summary>
		/// Dispatches through Dest.Assign, so the destination's type decides which type check
		/// applies and which fields are copied.
		/// </summary>
		public virtual void AssignTo(TElZipEntityExtension Dest)
		{
			Dest.Assign(this);
		}

		/// <summary>
		/// Parses Size body bytes that start at Buffer[Index]. The base record has no body and
		/// ignores them.
		/// </summary>
		public virtual void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
		}

		// SaveToBuffer should return false if Size lacks
		public virtual bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			// On entry, Size is the free space at Index. On exit, it is the bytes written, or the
			// bytes needed when the result is false. The base record needs and writes nothing.
			Size = 0;
			return false;
		}
		#endregion // Public functions

		#region Properties
		/// <summary>
		/// Delegates to the overridable GetBodySize, so the value always matches what that type's
		/// SaveToBuffer writes.
		/// </summary>
		public int BodySize
		{
			get
			{
				return GetBodySize();
			}
		}

		public uint ExtensionType
		{
			get
			{
				return GetExtensionType();
			}
			set
			{
				SetExtensionType(value);
			}
		}

		public TElZipEntityExtensions Owner
		{
			get
			{
				return FOwner;
			}
			set
			{
				FOwner = value;
			}
		}
		#endregion // Properties
	}

	[ComVisible(true)]
	public class TElZipEntityCustomExtension : TElZipEntityExtension
	{
		#region Constructors & Destructors
		/// <summary>
		/// Starts with zero-length data, so a new record has BodySize 0 until data is loaded or
		/// set.
		/// </summary>
		public TElZipEntityCustomExtension(): base()
		{			
			FExtensionType = 0;
			SBUtils.__Global.SetLength(ref FExtensionData, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FExtensionData);
			base.Destroy();
		}
		#endregion // Constructors & Destructors

		#region Protected functions
		protected byte[] FExtensionData;

		/// <summary>
		/// A null data array counts as an empty body.
		/// </summary>
		protected override int GetBodySize()
		{
			return (FExtensionData == null) ? 0 : FExtensionData.Length;
		}

		/// <summary>
		/// The only override that actually stores a new type ID.
		/// </summary>
		protected override void SetExtensionType(uint Value)
		{
			FExtensionType = Value;
		}
		#endregion // Protected functions

		#region Public functions
		/// <summary>
		/// Clones the source bytes so the two records do not share one array. The type ID is copied
		/// as well, so the copy is written back under the same ID.
		/// </summary>
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);

			if (!(Source is TElZipEntityCustomExtension))
				throw new SBZipUtils.EElZipError("Invalid type cast");

			FExtensionType = (Source as TElZipEntityCustomExtension).ExtensionType;
			FExtensionData = SBUtils.__Global.CloneArray((Source as TElZipEntityCustomExtension).ExtensionData);
		}

		/// <summary>
		/// Copies exactly Size bytes without interpreting them. The body is the stored data in
		/// full.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			SBUtils.__Global.SetLength(ref FExtensionData, Size);
			SBUtils.__Global.SBMove(Buffer, Index, FExtensionData, 0, Size);
		}

		/// <summary>
		/// With 10 data bytes and Size 6, Size becomes 10 and the method returns false. With Size
		/// 16, it writes 10 bytes, sets Size to 10 and returns true.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int BSize = (FExtensionData == null) ? 0 : FExtensionData.Length;
			if (Size < BSize)
			{
				Size = BSize;
				return false;
			}
			else
			{
				Size = BSize;
				SBUtils.__Global.SBMove(FExtensionData, 0, Buffer, Index, BSize);
				return true;
			}
		}
		#endregion // Public functions

		#region Properties
		public byte[] ExtensionData
		{
			get
			{
				return FExtensionData;
			}
			set
			{
				// Stores the caller's array reference itself, without copying it.
				FExtensionData = value;
			}
		}
		#endregion // Properties
	}

	[ComVisible(true)]
	public class TElZipEntityZip64InfoExtension : TElZipEntityExtension
	{
		#region Constructors & Destructors
		/// <summary>
		/// With FRWAllFields false, the record's layout follows the owner header's sentinel values
		/// rather than a fixed shape.
		/// </summary>
		public TElZipEntityZip64InfoExtension(): base()
		{
			FOriginalSize = 0;
			FCompressedSize = 0;
			FRelativeHeaderOffset = 0;
			FDiskStart = 0;
			FExtensionType = 0x0001;
			FRWAllFields = false;
		}
		#endregion // Constructors & Destructors

		#region Protected functions
		protected ulong FOriginalSize;
		protected ulong FCompressedSize;
		protected ulong FRelativeHeaderOffset;
		protected uint FDiskStart;
		/// <summary>
		/// When true, the body uses the fixed 28-byte layout of all four fields, whatever the owner
		/// header holds.
		/// </summary>
		protected bool FRWAllFields;

		/// <summary>
		/// Counts only the fields the owner marks as moved here. For example, a local header with
		/// OriginalSize and CompressedSize both 0xffffffff gives 8+8=16. A central header that also
		/// has LocalHeaderOffset 0xffffffff and DiskNumberStart 0xffff gives 8+8+8+4=28.
		/// </summary>
		protected override int GetBodySize()
		{
			if (!FRWAllFields)
			{
				int res = 0;
				if (OriginalSizeAvailable)
					res += 8;
				if (CompressedSizeAvailable)
					res += 8;
				if (RelativeHeaderOffsetAvailable)
					res += 8;
				if (DiskStartAvailable)
					res += 4;
				return res;
			}
			else
				return 28;
		}

		/// <summary>
		/// The owner's 32-bit value. LoadFromBuffer uses it to recognise a field that was written
		/// even though the header did not mark it. Any owner that is not a file header yields 0.
		/// </summary>
		protected /*System.*/UInt32 GetOwnerOriginalSize()
		{
			if (Owner.Owner is TElZipLocalFileHeader)
				return (Owner.Owner as TElZipLocalFileHeader).OriginalSize;
			else
				if (Owner.Owner is TElZipCentralFileHeader)
					return (Owner.Owner as TElZipCentralFileHeader).OriginalSize;
				else
					return 0;
		}

		protected UInt32 GetOwnerCompressedSize()
		{
			if (Owner.Owner is TElZipLocalFileHeader)
				return (Owner.Owner as TElZipLocalFileHeader).CompressedSize;
			else
				if (Owner.Owner is TElZipCentralFileHeader)
					return (Owner.Owner as TElZipCentralFileHeader).CompressedSize;
				else
					return 0;
		}

		/// <summary>
		/// Only central headers carry an offset and a disk number. For a local header this returns
		/// 0.
		/// </summary>
		protected UInt32 GetOwnerRelativeHeaderOffset()
		{
			if (Owner.Owner is TElZipCentralFileHeader)
				return (Owner.Owner as TElZipCentralFileHeader).LocalHeaderOffset;
			else
				return 0;
		}

		protected UInt32 GetOwnerDiskStart()
		{
			if (Owner.Owner is TElZipCentralFileHeader)
				return (Owner.Owner as TElZipCentralFileHeader).DiskNumberStart;
			else
				return 0;
		}

		/// <summary>
		/// True when the header's 32-bit size is the all-ones sentinel. The 64-bit size is then
		/// read from and written to this record.
		/// </summary>
		protected bool GetOriginalSizeAvailable()
		{
			if (Owner.Owner is TElZipLocalFileHeader)
				return (Owner.Owner as TElZipLocalFileHeader).OriginalSize == 0xffffffff;
			else
				if (Owner.Owner is TElZipCentralFileHeader)
					return (Owner.Owner as TElZipCentralFileHeader).OriginalSize == 0xffffffff;
				else
					return false;
		}

		protected bool GetCompressedSizeAvailable()
		{
			if (Owner.Owner is TElZipLocalFileHeader)
				return (Owner.Owner as TElZipLocalFileHeader).CompressedSize == 0xffffffff;
			else
				if (Owner.Owner is TElZipCentralFileHeader)
					return (Owner.Owner as TElZipCentralFileHeader).CompressedSize == 0xffffffff;
				else
					return false;
		}

		protected bool GetRelativeHeaderOffsetAvailable()
		{
			if (Owner.Owner is TElZipCentralFileHeader)
				return (Owner.Owner as TElZipCentralFileHeader).LocalHeaderOffset == 0xffffffff;
			else
				return false;
		}

		/// <summary>
		/// The disk number field is 16 bits, so its sentinel is 0xffff rather than 0xffffffff.
		/// </summary>
		protected bool GetDiskStartAvailable()
		{
			if (Owner.Owner is TElZipCentralFileHeader)
				return (Owner.Owner as TElZipCentralFileHeader).DiskNumberStart == 0xffff;
			else
				return false;
		}
		#endregion // Protected functions

		#region Public functions
		/// <summary>
		/// Copies the four values but not FRWAllFields. Which values are serialised still depends
		/// on this record's own owner.
		/// </summary>
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);

			if (!(Source is TElZipEntityZip64InfoExtension))
				throw new SBZipUtils.EElZipError("Invalid type cast");

			FOriginalSize = (Source as TElZipEntityZip64InfoExtension).OriginalSize;
			FCompressedSize = (Source as TElZipEntityZip64InfoExtension).CompressedSize;
			FRelativeHeaderOffset = (Source as TElZipEntityZip64InfoExtension).RelativeHeaderOffset;
			FDiskStart = (Source as TElZipEntityZip64InfoExtension).DiskStart;
		}

		/// <summary>
		/// A 28-byte body is read as the full fixed layout with no owner checks. Otherwise the
		/// fields are tried in order, each only while enough bytes remain. A field the owner flags
		/// is stored. An unflagged field is skipped only if it equals the owner's 32-bit value;
		/// otherwise the cursor stays, and the same bytes are tried as the next field.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size == 28)
			{
				FOriginalSize = SBZipUtils.__Global.BufferToUINT64(Buffer, Index);
				Index += 8;
				FCompressedSize = SBZipUtils.__Global.BufferToUINT64(Buffer, Index);
				Index += 8;
				FRelativeHeaderOffset = SBZipUtils.__Global.BufferToUINT64(Buffer, Index);
				Index += 8;
				FDiskStart = SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			}
			else
			{
				FRWAllFields = false;
				// Start of the body, used to measure how many bytes have been consumed.
				int prevIndex = Index;
				UInt64 newSize;
				UInt32 refSize;
				// For example, take a local header that flags OriginalSize, has CompressedSize
				// 500, and a 16-byte body. The first 8 bytes fill FOriginalSize. The next 8 bytes
				// read 500, match the header and are skipped.
				if (Index - prevIndex + 8 <= Size)
				{
					newSize = SBZipUtils.__Global.BufferToUINT64(Buffer, Index);
					if (OriginalSizeAvailable)
					{
						FOriginalSize = newSize;
						Index += 8;
					}
					else
					{
						// refSize widens to 64 bits for the comparison, so a stored value above 32
						// bits never matches.
						refSize = GetOwnerOriginalSize();
						if (refSize == newSize)
							Index += 8;
					}
				}
				if (Index - prevIndex + 8 <= Size)
				{
					newSize = SBZipUtils.__Global.BufferToUINT64(Buffer, Index);
					if (CompressedSizeAvailable)
					{
						FCompressedSize = newSize;
						Index += 8;
					}
					else
					{
						refSize = GetOwnerCompressedSize();
						if (refSize == newSize)
							Index += 8;
					}
				}
				if (Index - prevIndex + 8 <= Size)
				{
					newSize = SBZipUtils.__Global.BufferToUINT64(Buffer, Index);
					if (RelativeHeaderOffsetAvailable)
					{
						FRelativeHeaderOffset = newSize;
						Index += 8;
					}
					else
					{
						refSize = GetOwnerRelativeHeaderOffset();
						if (refSize == newSize)
							Index += 8;
					}
				}
				if (Index - prevIndex + 4 <= Size)
				{
					// The 4-byte disk number is read into the 64-bit variable, then narrowed when
					// it is stored.
					newSize = SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
					if (DiskStartAvailable)
					{
						FDiskStart = (UInt32)newSize;
						Index += 4;
					}
					else
					{
						refSize = GetOwnerDiskStart();
						if (refSize == newSize)
							Index += 4;
					}
				}
			}
		}

		/// <summary>
		/// Writes the same subset GetBodySize counts, in the same order: original size, compressed
		/// size, offset, then disk. The bytes written therefore equal BodySize. For the local
		/// header in the example above, that is 16 bytes.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int BSize = BodySize;
			if (Size < BSize)
			{
				Size = BSize;
				return false;
			}
			else
			{
				if (FRWAllFields || OriginalSizeAvailable)
				{
					SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FOriginalSize);
					Index += 8;
				}
				if (FRWAllFields || CompressedSizeAvailable)
				{
					SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FCompressedSize);
					Index += 8;
				}
				if (FRWAllFields || RelativeHeaderOffsetAvailable)
				{
					SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FRelativeHeaderOffset);
					Index += 8;
				}
				if (FRWAllFields || DiskStartAvailable)
				{
					SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index, FDiskStart);
				}
				Size = BSize;
				return true;
			}
		}
		#endregion // Public functions

		#region Properties
		public UInt64 OriginalSize
		{
			get
			{
				return FOriginalSize;
			}
			set
			{
				FOriginalSize = value;
			}
		}

		/// <summary>
		/// Evaluated from the owner header on every call, so changing the header's 32-bit values
		/// changes this record's layout and size.
		/// </summary>
		public bool OriginalSizeAvailable
		{
			get
			{
				return GetOriginalSizeAvailable();
			}
		}

		public UInt64 CompressedSize
		{
			get
			{
				return FCompressedSize;
			}
			set
			{
				FCompressedSize = value;
			}
		}

		public bool CompressedSizeAvailable
		{
			get
			{
				return GetCompressedSizeAvailable();
			}
		}

		public UInt64 RelativeHeaderOffset
		{
			get
			{
				return FRelativeHeaderOffset;
			}
			set
			{
				FRelativeHeaderOffset = value;
			}
		}

		public bool RelativeHeaderOffsetAvailable
		{
			get
			{
				return GetRelativeHeaderOffsetAvailable();
			}
		}

		public UInt32 DiskStart
		{
			get
			{
				return FDiskStart;
			}
			set
			{
				FDiskStart = value;
			}
		}

		public bool DiskStartAvailable
		{
			get
			{
				return GetDiskStartAvailable();
			}
		}
		#endregion // Properties
	}
	[ComVisible(true)]
	public class TElZipEntityStrongEncryptionExtension : TElZipEntityExtension
	{
		#region Constructors & Destructors
		/// <summary>
		/// Format 2 is the only format LoadFromBuffer accepts. 0x8004 is the only hash ID for which
		/// GetHashSize is nonzero.
		/// </summary>
		public TElZipEntityStrongEncryptionExtension(): base()
		{
			FExtensionType = 0x0017;
			FHashAlgorithmID = 0x8004;

			FFormat = 2;
			SBUtils.__Global.SetLength(ref FRecipientHashes, 0);
		}
		
		/// <summary>
		/// Releases each recipient's hash array, then empties the outer array.
		/// </summary>
		public override void Destroy()
		{
			int I;
			int Num;

			Num = (FRecipientHashes != null) ? FRecipientHashes.Length : 0;
			I = 0;

			if (Num > 0)
			do
			{
				SBUtils.__Global.ReleaseArray(ref FRecipientHashes[I]);
				++I;
			}
			while (I < Num);

			SBUtils.__Global.SetLength(ref FRecipientHashes, 0);

			base.Destroy();
		}
		#endregion // Constructors & Destructors

		#region Protected functions
		protected UInt32 FFormat;
		protected UInt32 FAlgorithmID;
		protected UInt32 FKeyLength;
		protected UInt32 FFlags;
		protected UInt32 FHashAlgorithmID;
		/// <summary>
		/// One byte array per recipient. The indexer setter resizes each entry to HashSize, so
		/// SaveToBuffer can copy fixed-size slots.
		/// </summary>
		protected byte[][] FRecipientHashes;
		/// <summary>
		/// The body is 12 fixed bytes. With recipients, it adds 4 bytes for the hash ID and hash
		/// size, plus HashSize per recipient. For example, 3 recipients with ID 0x8004 give
		/// 12+4+3*20=76.
		/// </summary>
		protected override int GetBodySize()
		{
			int res;

			res = 12;

			if (RecipientCount > 0)
				res += (int)(4 + HashSize * RecipientCount);

			return res;
		}

		/// <summary>
		/// Only 0x8004 has a known length, 20. Any other ID gives 0, so BodySize counts no hash
		/// bytes.
		/// </summary>
		protected UInt32 GetHashSize()
		{
			if (FHashAlgorithmID == 0x8004)
				return 20;
			else
				return 0;
		}

		protected int GetRecipientCount()
		{
			return FRecipientHashes != null ? FRecipientHashes.Length : 0;
		}

		// Set element count
		protected void SetRecipientCount(int Value)
		{
			SBUtils.__Global.SetLength(ref FRecipientHashes, Value);
		}

		/// <summary>
		/// An out-of-range index returns an empty array rather than throwing.
		/// </summary>
		protected byte[] GetRecipientHashes(int Index)
		{
			if (Index >= 0 && Index < (FRecipientHashes != null ? FRecipientHashes.Length : 0))
				return FRecipientHashes[Index];
			else
				return SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// An out-of-range index is ignored. The stored copy is a clone sized to the current
		/// HashSize, so FHashAlgorithmID must be set before the hashes are assigned.
		/// </summary>
		protected void SetRecipientHashes(int Index, byte[] Value)
		{

			if (Index >= 0 && Index < (FRecipientHashes != null ? FRecipientHashes.Length : 0))
			{
				FRecipientHashes[Index] = SBUtils.__Global.CloneArray(Value);
				SBUtils.__Global.SetLength(ref FRecipientHashes[Index], (int)(HashSize));
			}
		}

		protected void SetAlgorithmID(/*SBUtils.*/UInt32 Value)
		{
			FAlgorithmID = Value;
		}

		/// <summary>
		/// Intentionally empty, so the HashAlgorithmID setter has no effect. Only Assign and
		/// LoadFromBuffer change FHashAlgorithmID.
		/// </summary>
		protected void SetHashAlgorithmID(/*SBUtils.*/UInt32 Value)
		{
		}
		#endregion // Protected functions


		#region Public functions
		/// <summary>
		/// Copies the hash ID before the hashes, because the indexer sizes each copy by HashSize.
		/// RecipientCount is set first so every slot exists before the loop fills it.
		/// </summary>
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);

			if (!(Source is TElZipEntityStrongEncryptionExtension))
					throw new SBZipUtils.EElZipError("Invalid type cast");

			FFormat = (Source as TElZipEntityStrongEncryptionExtension).Format;
			FAlgorithmID = (Source as TElZipEntityStrongEncryptionExtension).AlgorithmID;
			FKeyLength = (Source as TElZipEntityStrongEncryptionExtension).KeyLength;
			FFlags = (Source as TElZipEntityStrongEncryptionExtension).Flags;
			FHashAlgorithmID = (Source as TElZipEntityStrongEncryptionExtension).HashAlgorithmID;
			RecipientCount = (Source as TElZipEntityStrongEncryptionExtension).RecipientCount;
			int I = 0;
			int J = RecipientCount - 1;
			if (I <= J)
			do
			{
				this[I] = (Source as TElZipEntityStrongEncryptionExtension)[I];
				I++;
			}
			while (I != J + 1);
		}

		/// <summary>
		/// The layout is format, algorithm, key length and flags (2 bytes each), then a 4-byte
		/// count. When the count is nonzero, a 2-byte hash ID, a 2-byte hash size and count*size
		/// hash bytes follow. Size must match exactly: a count of 2 with hash size 20 needs
		/// 12+4+40=56.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			byte[] TempArray = null;

			if (Size < 12)
				throw new SBZipUtils.EElZipError("Extensions parsing error");

			FFormat = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);

			if (FFormat != 2)
				throw new SBZipUtils.EElZipError("Extensions parsing error");

			FAlgorithmID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
			FKeyLength = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 4);
			FFlags = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 6);
			UInt32 Count = SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 8);

			if (Count > 0)
			{
				// At least 16 bytes are needed before the hash ID and hash size can be read.
				if (Size < 16)
					throw new SBZipUtils.EElZipError("Extensions parsing error");

				long StoredHashSize = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 14);
				// Capping the count keeps the later cast to int non-negative. A zero hash size is
				// rejected.
				if (StoredHashSize == 0 || Count > (UInt32)Int32.MaxValue)
					throw new SBZipUtils.EElZipError("Extensions parsing error");

				long PKSize;
				// Computed in 64 bits, so a large count times the size cannot overflow before the
				// comparison.
				PKSize = 12 + 4 + (long)Count * StoredHashSize;
				if (PKSize != Size)
					throw new SBZipUtils.EElZipError("Extensions parsing error");

				RecipientCount = (int)Count;

				// Set before the loop, because the indexer resizes each hash to GetHashSize of
				// this ID.
				FHashAlgorithmID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 12);

				
				int HashSize = (int)(SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 14));
				int I = 0;
				int J = RecipientCount - 1;

				if (I <= J)
				do
				{
					// TempArray is reused on every pass. This works because the indexer stores a
					// clone, not the array itself.
					SBUtils.__Global.SetLength(ref TempArray, HashSize);
					SBUtils.__Global.SBMove(Buffer, Index + 16 + I * HashSize, TempArray, 0, HashSize);
					this[I] = TempArray;
					I++;
				}
				while (I != J + 1);
			}
			else
			{
				// Without recipients, there is no hash header, so the body must be exactly the 12
				// fixed bytes.
				RecipientCount = 0;
				if (Size != 12)
					throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
		}

		/// <summary>
		/// The hash ID and size are written only when there are recipients. The size written is
		/// derived from HashAlgorithmID, and each hash is copied at that length.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int BSize = this.BodySize;

			if (Size < BSize)
			{
				Size = BSize;
				return false;
			}
			else
			{				
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FFormat);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index+2, FAlgorithmID);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index+4, FKeyLength);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index+6, FFlags);
				int HashSize = (int)this.HashSize;
				// The count is always written, even when it is 0. This keeps the 12-byte minimum
				// that LoadFromBuffer checks.
				SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index+8, (UInt32)RecipientCount);
				if (RecipientCount > 0)
				{
					SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index+12, FHashAlgorithmID);
					SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 14, (UInt32)HashSize);
					int I = 0;
					int J = RecipientCount - 1;

					if (I <= J)
					do
					{
						SBUtils.__Global.SBMove(this[I], 0, Buffer, Index + 16 + I * HashSize, HashSize);
						I++;
					}
					while (I != J + 1);
				}
				Size = BSize;
				return true;
			}
		}
		#endregion // Public functions

		#region Properties
		public /*System.*/UInt32 Format
		{
			get
			{
				return FFormat;
			}
			set
			{
				FFormat = value;
			}
		}

		public UInt32 AlgorithmID
		{
			get
			{
				return FAlgorithmID;
			}
			set
			{
				SetAlgorithmID(value);
			}
		}

		public UInt32 KeyLength
		{
			get
			{
				return FKeyLength;
			}
			set
			{
				FKeyLength = value;
			}
		}

		public UInt32 Flags
		{
			get
			{
				return FFlags;
			}
			set
			{
				FFlags = value;
			}
		}

		public int RecipientCount
		{
			get
			{
				return GetRecipientCount();
			}
			set
			{
				SetRecipientCount(value);
			}
		}

		public UInt32 HashAlgorithmID
		{
			get
			{
				return FHashAlgorithmID;
			}
			set
			{
				SetHashAlgorithmID(value);
			}
		}

		public UInt32 HashSize
		{
			get
			{
				return GetHashSize();
			}
		}

		// RecipientHashes
		[System.Runtime.CompilerServices.IndexerName("RecipientHashes")]
		public byte[] this[int Index]
		{
			get
			{
				return GetRecipientHashes(Index);
			}
			set
			{
				SetRecipientHashes(Index, value);
			}
		}
		#endregion // Properties
	}
	[ComVisible(true)]
	public class TElZipEntityWinZipAESExtension : TElZipEntityExtension
	{
		#region Constructors
		/// <summary>
		/// The defaults pass LoadFromBuffer's checks: version 2, the one accepted vendor value, and
		/// key strength 1.
		/// </summary>
		public TElZipEntityWinZipAESExtension(): base()
		{
			FExtensionType = 0x9901;
			FVersion = 2;
			FVendor = 0x4541;
			FKeyStrength = 1;
			FActualCompressionMethod = 0;
		}
		#endregion // Constructors

		#region Protected functions
		protected uint FVersion;
		protected UInt32 FVendor;
		protected byte FKeyStrength;
		protected UInt32 FActualCompressionMethod;

		/// <summary>
		/// The body is fixed: version (2 bytes), vendor (2), key strength (1) and compression
		/// method (2), giving 7.
		/// </summary>
		protected override int GetBodySize()
		{
			return 7;
		}
		#endregion // Protected functions

		#region Public functions
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);

			if (!(Source is TElZipEntityWinZipAESExtension))
				throw new SBZipUtils.EElZipError("Invalid type cast");

			// Reads the source's protected fields directly rather than through its properties.
			FVersion = (Source as TElZipEntityWinZipAESExtension).FVersion;
			FVendor = (Source as TElZipEntityWinZipAESExtension).FVendor;
			FKeyStrength = (Source as TElZipEntityWinZipAESExtension).FKeyStrength;
			FActualCompressionMethod = (Source as TElZipEntityWinZipAESExtension).FActualCompressionMethod;
		}

		/// <summary>
		/// Accepts version 1 or 2, only vendor 0x4541 and a key strength of at most 3, and throws
		/// on anything else. Bytes beyond the first 7 are ignored.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size < 7)
				throw new SBZipUtils.EElZipError("Extensions parsing error");

			FVersion = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			
			if (FVersion != 1 && FVersion != 2)
				throw new SBZipUtils.EElZipError("Extensions parsing error");

			FVendor = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
			
			if (FVendor != 0x4541)
				throw new SBZipUtils.EElZipError("Extensions parsing error");

			FKeyStrength = Buffer[Index + 4];
			if (FKeyStrength > 3)
				throw new SBZipUtils.EElZipError("Extensions parsing error");

			FActualCompressionMethod = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 5);
		}

		/// <summary>
		/// The same 7-byte layout LoadFromBuffer reads. The property values are written without
		/// validation.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			if (Size < BodySize)
			{
				Size = BodySize;
				return false;
			}
			else
			{
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FVersion);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FVendor);
				Buffer[Index + 4] = FKeyStrength;
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 5, FActualCompressionMethod);
				Size = 7;
				return true;
			}
		}
		#endregion // Public functions

		#region Properties
		public /*System.*/UInt32 Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

		public UInt32 Vendor
		{
			get
			{
				return FVendor;
			}
			set
			{
				FVendor = value;
			}
		}

		public byte KeyStrength
		{
			get
			{
				return FKeyStrength;
			}
			set
			{
				FKeyStrength = value;
			}
		}

		public UInt32 ActualCompressionMethod
		{
			get
			{
				return FActualCompressionMethod;
			}
			set
			{
				FActualCompressionMethod = value;
			}
		}
		#endregion // Properties
	}

	[ComVisible(true)]
	public class TElZipEntityCertificateStoreExtension : TElZipEntityExtension
	{
		#region Constructors & Destructors
		/// <summary>
		/// Version 1 is the only value LoadFromBuffer accepts. The store starts empty, so BodySize
		/// is 2.
		/// </summary>
		public TElZipEntityCertificateStoreExtension(): base()
		{
			FExtensionType = 0x0014;
			FVersion = 1;
			FStoreData = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FStoreData);
			base.Destroy();
		}
		#endregion // Constructors & Destructors

		#region Protected functions
		protected uint FVersion;
		protected byte[] FStoreData;

		/// <summary>
		/// A 2-byte version followed by the raw store bytes. A null store counts as empty.
		/// </summary>
		protected override int GetBodySize()
		{
			return 2 + (FStoreData != null ? FStoreData.Length : 0);
		}
		#endregion // Protected functions

		#region Public functions
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			
			if (!(Source is TElZipEntityCertificateStoreExtension))
				throw new SBZipUtils.EElZipError("Invalid type cast");
			
			FVersion = (Source as TElZipEntityCertificateStoreExtension).Version;
			FStoreData = SBUtils.__Global.CloneArray((Source as TElZipEntityCertificateStoreExtension).StoreData);
		}

		/// <summary>
		/// Everything after the version is copied raw, so a 2-byte body leaves an empty store.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size < 2)
				throw new SBZipUtils.EElZipError("Extensions parsing error");

			FVersion = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);

			if (FVersion != 1)
				throw new SBZipUtils.EElZipError("Extensions parsing error");

			SBUtils.__Global.SetLength(ref FStoreData, Size - 2);
			SBUtils.__Global.SBMove(Buffer, Index + 2, FStoreData, 0, Size - 2);
		}

		/// <summary>
		/// Writes the version, then the store bytes. For 30 store bytes, Size becomes 32.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			if (Size < BodySize)
			{
				Size = BodySize;
				return false;
			}
			else
			{
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FVersion);
				SBUtils.__Global.SBMove(FStoreData, 0, Buffer, Index + 2, FStoreData != null ? FStoreData.Length : 0);
				Size = BodySize;
				return true;
			}
		}
		#endregion // Public functions

		#region Properties
		/// <summary>
		/// Read-only. Only LoadFromBuffer and Assign change FVersion.
		/// </summary>
		public UInt32 Version
		{
			get
			{
				return FVersion;
			}
		}

		/// <summary>
		/// Assign clones the source array, but this setter keeps the caller's reference.
		/// </summary>
		public byte[] StoreData
		{
			get
			{
				return FStoreData;
			}
			set
			{
				FStoreData = value;
			}
		}
		#endregion // Properties
	}
}
