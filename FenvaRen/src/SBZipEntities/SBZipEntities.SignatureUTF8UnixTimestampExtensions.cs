/*
 * Reads and writes several kinds of ZIP entry extension bodies: a signature block with issuer,
 * serial number and signature bytes, a file name with its CRC32, Unix times and user/group IDs,
 * and extended timestamps. Each class derives from TElZipEntityExtension and sets its extension
 * type number in its constructor. Each class reports its encoded length through GetBodySize and
 * copies a same-typed instance in Assign; most also parse a body with LoadFromBuffer. SaveToBuffer
 * takes the caller's capacity in Size and writes only if the body fits, returning false otherwise;
 * in both cases Size comes back as the body length. Parsers throw EElZipError on malformed input,
 * and multi-byte values go through the SBZipUtils buffer helpers.
 */
using System;
using System.Runtime.InteropServices;
namespace SBZipEntities
{
	/// <summary>
	/// Body layout as read and written here: 16-bit version, 16-bit hash algorithm and 16-bit info
	/// size, then an info block (a 32-bit length twice, a 32-bit issuer length, the issuer bytes, a
	/// 32-bit serial length and the serial bytes), then a 16-bit signature length and the signature
	/// bytes.
	/// </summary>
	[ComVisible(true)]
	public class TElZipEntitySignatureExtension : TElZipEntityExtension
	{
		protected uint FVersion;

		protected uint FHashAlgorithm;

		protected byte[] FIssuerName;

		protected byte[] FSerialNumber;

		protected byte[] FSignature;

		/// <summary>
		/// 24 is the fixed part: 6 header bytes, 16 bytes of length words in the info block and 2
		/// bytes of signature length; a null array counts as zero. Example: issuer 10, serial 3 and
		/// signature 128 give 24 + 10 + 3 + 128 = 165.
		/// </summary>
		protected override int GetBodySize()
		{
			int result;
			if (FIssuerName != null)
			{
				result = 24 + FIssuerName.Length;
			}
			else
			{
				result = 24;
			}
			byte[] serialNumber = FSerialNumber;
			int serialLength;
			if (serialNumber != null)
			{
				serialLength = serialNumber.Length;
			}
			else
			{
				serialLength = 0;
			}
			int withSerial = result + serialLength;
			byte[] signature = FSignature;
			int signatureLength;
			if (signature != null)
			{
				signatureLength = signature.Length;
			}
			else
			{
				signatureLength = 0;
			}
			return withSerial + signatureLength;
		}

		public TElZipEntitySignatureExtension()
		{
			FExtensionType = 21u;
			FVersion = 1u;
			FHashAlgorithm = 32772u;
			FIssuerName = SBUtils.__Global.EmptyArray();
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FSignature = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// The three arrays are released before the base part is destroyed.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FIssuerName);
			SBUtils.__Global.ReleaseArray(ref FSerialNumber);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			base.Destroy();
		}

		/// <summary>
		/// Reads the source through its public properties; a source that is not a signature
		/// extension raises EElZipError.
		/// </summary>
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntitySignatureExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FVersion = (Source as TElZipEntitySignatureExtension).Version;
			FHashAlgorithm = (Source as TElZipEntitySignatureExtension).HashAlgorithm;
			FIssuerName = SBUtils.__Global.CloneArray((Source as TElZipEntitySignatureExtension).IssuerName);
			FSerialNumber = SBUtils.__Global.CloneArray((Source as TElZipEntitySignatureExtension).SerialNumber);
			FSignature = SBUtils.__Global.CloneArray((Source as TElZipEntitySignatureExtension).Signature);
		}

		/// <summary>
		/// Index and Size advance together, so Size always holds the bytes still unread. Each field
		/// has its own bound check, and any failure throws EElZipError. Fields read before the
		/// failure keep their new values.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size < 8)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FVersion = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			Index += 2;
			Size -= 2;
			// Only version 1 is accepted.
			if (FVersion != 1u)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FHashAlgorithm = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			Index += 2;
			Size -= 2;
			int infoSize = (int)SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			Index += 2;
			Size -= 2;
			// The header's info size only has to be at least 12 and fit in what is left; the inner
			// length words, not this value, drive the rest of the parse.
			if (infoSize < 12 || Size < infoSize)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			int length = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			int totalSize = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 4);
			Index += 8;
			Size -= 8;
			// Both 32-bit lengths must be equal; that value is later compared with the issuer and
			// serial sizes.
			if (length != totalSize || Size + 4 < length)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			length = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			Index += 4;
			Size -= 4;
			// The 32-bit length is cast to int, so a value above int.MaxValue turns negative and
			// is rejected here along with lengths that overrun the body.
			if (length < 0 || Size < length)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			SBUtils.__Global.SetLength(ref FIssuerName, length);
			SBUtils.__Global.SBMove(Buffer, Index, FIssuerName, 0, length);
			Index += length;
			Size -= length;
			// Four bytes must remain for the serial-number length word.
			if (Size < 4)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			length = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			Index += 4;
			Size -= 4;
			if (length < 0 || Size < length)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			SBUtils.__Global.SetLength(ref FSerialNumber, length);
			SBUtils.__Global.SBMove(Buffer, Index, FSerialNumber, 0, length);
			Index += length;
			Size -= length;
			byte[] serialNumber = FSerialNumber;
			int serialLength;
			if (serialNumber != null)
			{
				serialLength = serialNumber.Length;
			}
			else
			{
				serialLength = 0;
			}
			byte[] issuerName = FIssuerName;
			int issuerLength;
			if (issuerName != null)
			{
				issuerLength = issuerName.Length;
			}
			else
			{
				issuerLength = 0;
			}
			// totalSize must equal 16 plus the issuer and serial lengths, the same value
			// SaveToBuffer writes. Example: issuer 10 and serial 3 need totalSize 29, because 3 +
			// 10 + 12 = 25 = 29 - 4.
			if (serialLength + issuerLength + 12 != totalSize - 4)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			if (Size < 2)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			length = (int)SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			// The body must end exactly after the signature: trailing bytes or a short signature
			// both fail.
			if (Size != length + 2)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			SBUtils.__Global.SetLength(ref FSignature, length);
			if (length > 0)
			{
				SBUtils.__Global.SBMove(Buffer, Index + 2, FSignature, 0, length);
			}
		}

		/// <summary>
		/// When capacity is short, nothing is written and false is returned with Size holding the
		/// length the caller must provide.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int bodySize = BodySize;
			bool result;
			if (Size >= bodySize)
			{
				byte[] info = null;
				int issuerLength = (FIssuerName == null) ? 0 : FIssuerName.Length;
				int serialLength = (FSerialNumber == null) ? 0 : FSerialNumber.Length;
				// The info block is built in its own array first, so that its total length (16 +
				// issuer + serial) can be stored twice at its start before the block is copied
				// after the header.
				SBUtils.__Global.SetLength(ref info, 16 + issuerLength + serialLength);
				int infoLength = (info == null) ? 0 : info.Length;
				SBZipUtils.__Global.UINT32ToBuffer(ref info, 0, (uint)infoLength);
				SBZipUtils.__Global.UINT32ToBuffer(ref info, 4, (uint)infoLength);
				SBZipUtils.__Global.UINT32ToBuffer(ref info, 8, (uint)issuerLength);
				SBUtils.__Global.SBMove(FIssuerName, 0, info, 12, issuerLength);
				SBZipUtils.__Global.UINT32ToBuffer(ref info, 12 + issuerLength, (uint)serialLength);
				SBUtils.__Global.SBMove(FSerialNumber, 0, info, 16 + issuerLength, serialLength);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FVersion);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FHashAlgorithm);
				// The header repeats the info block length as a 16-bit value.
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 4, (uint)infoLength);
				SBUtils.__Global.SBMove(info, 0, Buffer, Index + 6, infoLength);
				int signatureLength = (FSignature == null) ? 0 : FSignature.Length;
				// The signature length word follows straight after the info block, at offset 6 +
				// info length.
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 6 + infoLength, (uint)signatureLength);
				SBUtils.__Global.SBMove(FSignature, 0, Buffer, Index + 8 + infoLength, signatureLength);
				SBUtils.__Global.ReleaseArray(ref info);
				result = true;
				Size = BodySize;
				return result;
			}
			result = false;
			Size = BodySize;
			return result;
		}

		public uint Version => FVersion;

		public uint HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		/// <summary>
		/// These setters store the given array reference as it is; GetBodySize reads the lengths
		/// again on each call.
		/// </summary>
		public byte[] IssuerName
		{
			get
			{
				return FIssuerName;
			}
			set
			{
				FIssuerName = value;
			}
		}

		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
			set
			{
				FSerialNumber = value;
			}
		}

		public byte[] Signature
		{
			get
			{
				return FSignature;
			}
			set
			{
				FSignature = value;
			}
		}
	}
	/// <summary>
	/// Body layout: one version byte, a 32-bit CRC32 of the name bytes, then the name bytes filling
	/// the rest of the body with no length field.
	/// </summary>
	[ComVisible(true)]
	public class TElZipEntityUTF8FileNameExtension : TElZipEntityExtension
	{
		protected uint FVersion;

		protected uint FCRC32;

		protected byte[] FFileName;

		protected bool FCRC32Valid;

		/// <summary>
		/// 5 is the version byte plus the CRC. Example: a 12-byte name gives 17.
		/// </summary>
		protected override int GetBodySize()
		{
			byte[] fileName = FFileName;
			int nameLength;
			if (fileName != null)
			{
				nameLength = fileName.Length;
			}
			else
			{
				nameLength = 0;
			}
			return 5 + nameLength;
		}

		/// <summary>
		/// The CRC is run over Value starting from all ones (uint.MaxValue cast to int, which is
		/// -1), and the result is XORed with all ones, inverting every bit. CRC32Valid is left as
		/// it was.
		/// </summary>
		protected void SetFileName(byte[] Value)
		{
			FFileName = SBUtils.__Global.CloneArray(Value);
			uint initialValue = uint.MaxValue;
			FCRC32 = (SBCRC.__Global.CRC32(Value, (Value == null) ? 0 : Value.Length, (int)initialValue) ^ initialValue);
		}

		/// <summary>
		/// New instances start with CRC32Valid true.
		/// </summary>
		public TElZipEntityUTF8FileNameExtension()
		{
			FExtensionType = 28789u;
			FVersion = 1u;
			FCRC32 = 0u;
			FFileName = SBUtils.__Global.EmptyArray();
			FCRC32Valid = true;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FFileName);
			base.Destroy();
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityUTF8FileNameExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FVersion = (Source as TElZipEntityUTF8FileNameExtension).Version;
			FCRC32 = (Source as TElZipEntityUTF8FileNameExtension).CRC32;
			FFileName = SBUtils.__Global.CloneArray((Source as TElZipEntityUTF8FileNameExtension).FileName);
		}

		/// <summary>
		/// Any version byte is accepted. Everything after the 5-byte prefix is taken as the name,
		/// so Size alone fixes its length. A CRC mismatch does not throw; it only sets CRC32Valid
		/// to false, and the caller decides what to do.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size < 5)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FVersion = Buffer[Index];
			Index++;
			Size--;
			FCRC32 = SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			Index += 4;
			Size -= 4;
			SBUtils.__Global.SetLength(ref FFileName, Size);
			SBUtils.__Global.SBMove(Buffer, Index, FFileName, 0, Size);
			uint initialValue = uint.MaxValue;
			byte[] fileName = FFileName;
			int nameLength;
			if (fileName != null)
			{
				nameLength = fileName.Length;
			}
			else
			{
				nameLength = 0;
			}
			uint actualCRC32 = SBCRC.__Global.CRC32(FFileName, nameLength, (int)initialValue) ^ initialValue;
			FCRC32Valid = (FCRC32 == actualCRC32);
		}

		/// <summary>
		/// Only the low byte of FVersion is written; the CRC goes at offset 1 and the name at
		/// offset 5.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int bodySize = BodySize;
			bool result;
			if (Size >= bodySize)
			{
				Buffer[Index] = (byte)FVersion;
				SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 1, FCRC32);
				SBUtils.__Global.SBMove(FFileName, 0, Buffer, Index + 5, (FFileName == null) ? 0 : FFileName.Length);
				result = true;
				Size = BodySize;
				return result;
			}
			result = false;
			Size = BodySize;
			return result;
		}

		public uint Version => FVersion;

		/// <summary>
		/// Setting the CRC directly changes neither the name nor CRC32Valid.
		/// </summary>
		public uint CRC32
		{
			get
			{
				return FCRC32;
			}
			set
			{
				FCRC32 = value;
			}
		}

		public bool CRC32Valid
		{
			get
			{
				return FCRC32Valid;
			}
			set
			{
				FCRC32Valid = value;
			}
		}

		public byte[] FileName
		{
			get
			{
				return FFileName;
			}
			set
			{
				SetFileName(value);
			}
		}
	}
	/// <summary>
	/// Uses the same body format and code as the signature extension; only the extension type
	/// number differs.
	/// </summary>
	[ComVisible(true)]
	public class TElZipEntityCentralDirSignatureExtension : TElZipEntitySignatureExtension
	{
		public TElZipEntityCentralDirSignatureExtension()
		{
			FExtensionType = 22u;
		}

		/// <summary>
		/// The base Assign already requires a signature extension; this narrows it to the
		/// central-directory kind and throws after the base copy has run.
		/// </summary>
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityCentralDirSignatureExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
		}
	}
	/// <summary>
	/// Body layout: 32-bit modify time, then 32-bit access time, then an optional 16-bit UID and
	/// 16-bit GID, giving 8 or 12 bytes.
	/// </summary>
	[ComVisible(true)]
	public class TElZipEntityUnix1Extension : TElZipEntityExtension
	{
		protected uint FModifyTime;

		protected uint FAccessTime;

		protected uint FUID;

		protected uint FGID;

		protected bool FUIDAndGIDAvailable;

		protected override int GetBodySize()
		{
			int result;
			if (FUIDAndGIDAvailable)
			{
				result = 12;
			}
			else
			{
				result = 8;
			}
			return result;
		}

		/// <summary>
		/// Both times come from the current clock, either local or UTC depending on the global
		/// setting. Each is taken with a separate call and cast to uint.
		/// </summary>
		public TElZipEntityUnix1Extension()
		{
			FExtensionType = 22613u;
			if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
			{
				FModifyTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeNow());
				FAccessTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeNow());
			}
			else
			{
				FModifyTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeUtcNow());
				FAccessTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeUtcNow());
			}
			FUID = 0u;
			FGID = 0u;
			FUIDAndGIDAvailable = false;
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityUnix1Extension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FModifyTime = (Source as TElZipEntityUnix1Extension).FModifyTime;
			FAccessTime = (Source as TElZipEntityUnix1Extension).FAccessTime;
			FUID = (Source as TElZipEntityUnix1Extension).FUID;
			FGID = (Source as TElZipEntityUnix1Extension).FGID;
			FUIDAndGIDAvailable = (Source as TElZipEntityUnix1Extension).FUIDAndGIDAvailable;
		}

		/// <summary>
		/// The body must be exactly 8 or 12 bytes. With 8, the flag becomes false but UID and GID
		/// keep their earlier values.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size != 8 && Size != 12)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FModifyTime = SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			FAccessTime = SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 4);
			FUIDAndGIDAvailable = (Size > 8);
			if (FUIDAndGIDAvailable)
			{
				FUID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 8);
				FGID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 10);
			}
		}

		/// <summary>
		/// UID and GID are written only when the flag is set, matching the 12 or 8 bytes from
		/// GetBodySize.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int bodySize = BodySize;
			bool result;
			if (Size >= bodySize)
			{
				SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index, FModifyTime);
				SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 4, FAccessTime);
				if (FUIDAndGIDAvailable)
				{
					SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 8, FUID);
					SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 10, FGID);
				}
				result = true;
				Size = BodySize;
				return result;
			}
			result = false;
			Size = BodySize;
			return result;
		}

		public uint ModifyTime
		{
			get
			{
				return FModifyTime;
			}
			set
			{
				FModifyTime = value;
			}
		}

		public uint AccessTime
		{
			get
			{
				return FAccessTime;
			}
			set
			{
				FAccessTime = value;
			}
		}

		/// <summary>
		/// Toggling this flag changes the body length by 4 bytes.
		/// </summary>
		public bool UIDAndGIDAvailable
		{
			get
			{
				return FUIDAndGIDAvailable;
			}
			set
			{
				FUIDAndGIDAvailable = value;
			}
		}

		public uint UID
		{
			get
			{
				return FUID;
			}
			set
			{
				FUID = value;
			}
		}

		public uint GID
		{
			get
			{
				return FGID;
			}
			set
			{
				FGID = value;
			}
		}
	}
	/// <summary>
	/// Body layout: either empty, or a 16-bit UID followed by a 16-bit GID.
	/// </summary>
	[ComVisible(true)]
	public class TElZipEntityUnix2Extension : TElZipEntityExtension
	{
		protected uint FUID;

		protected uint FGID;

		protected bool FUIDAndGIDAvailable;

		protected override int GetBodySize()
		{
			int result;
			if (FUIDAndGIDAvailable)
			{
				result = 4;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public TElZipEntityUnix2Extension()
		{
			FExtensionType = 30805u;
			FUID = 0u;
			FGID = 0u;
			FUIDAndGIDAvailable = false;
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityUnix2Extension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FUID = (Source as TElZipEntityUnix2Extension).FUID;
			FGID = (Source as TElZipEntityUnix2Extension).FGID;
			FUIDAndGIDAvailable = (Source as TElZipEntityUnix2Extension).FUIDAndGIDAvailable;
		}

		/// <summary>
		/// Only a 4-byte body changes state; an empty body leaves the flag and IDs as they were.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size != 0 && Size != 4)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			if (Size > 0)
			{
				FUIDAndGIDAvailable = true;
				FUID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
				FGID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
			}
		}

		/// <summary>
		/// With the flag off the body length is 0, so this succeeds even with zero capacity and
		/// writes nothing.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int bodySize = BodySize;
			bool result;
			if (Size >= bodySize)
			{
				if (FUIDAndGIDAvailable)
				{
					SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FUID);
					SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FGID);
				}
				Size = BodySize;
				result = true;
			}
			else
			{
				Size = BodySize;
				result = false;
			}
			return result;
		}

		public bool UIDAndGIDAvailable
		{
			get
			{
				return FUIDAndGIDAvailable;
			}
			set
			{
				FUIDAndGIDAvailable = value;
			}
		}

		public uint UID
		{
			get
			{
				return FUID;
			}
			set
			{
				FUID = value;
			}
		}

		public uint GID
		{
			get
			{
				return FGID;
			}
			set
			{
				FGID = value;
			}
		}
	}
	/// <summary>
	/// Flag byte bits: 1 is modify time, 2 is access time, 4 is create time, and bits 3 to 7 mark
	/// an extra value. The 32-bit times follow in that order, each present only when its bit is
	/// set.
	/// </summary>
	[ComVisible(true)]
	public class TElZipEntityExtendedTimestampExtension : TElZipEntityExtension
	{
		protected byte FFlags;

		protected uint FModifyTime;

		protected uint FAccessTime;

		protected uint FCreateTime;

		protected uint FOtherTime;

		/// <summary>
		/// Set by LoadFromBuffer when the body ends after the modify time. While it is true,
		/// access, create and other times report not available whatever the flags say.
		/// </summary>
		protected bool FCentralHeader;

		protected bool GetModifyTimeAvailable()
		{
			return (FFlags & 1) == 1;
		}

		protected void SetModifyTimeAvailable(bool Value)
		{
			if (Value)
			{
				FFlags |= 1;
			}
			else
			{
				FFlags = (byte)(FFlags & 0xFE);
			}
		}

		protected bool GetAccessTimeAvailable()
		{
			return (FFlags & 2) == 2 && !FCentralHeader;
		}

		protected void SetAccessTimeavailable(bool Value)
		{
			if (Value)
			{
				FFlags |= 2;
			}
			else
			{
				FFlags = (byte)(FFlags & 0xFD);
			}
		}

		protected bool GetCreateTimeAvailable()
		{
			return (FFlags & 4) == 4 && !FCentralHeader;
		}

		protected void SetCreateTimeavailable(bool Value)
		{
			if (Value)
			{
				FFlags |= 4;
			}
			else
			{
				FFlags = (byte)(FFlags & 0xFB);
			}
		}

		/// <summary>
		/// -8 masks bits 3 to 7 once the byte is promoted to int.
		/// </summary>
		protected bool GetOtherTimeAvailable()
		{
			return (FFlags & -8) != 0 && !FCentralHeader;
		}

		/// <summary>
		/// Example: flags 7 outside a central header give 1 + 4 + 4 + 4 = 13; the same flags with
		/// CentralHeader set give 5. The other time is never counted.
		/// </summary>
		protected override int GetBodySize()
		{
			int result = 1;
			if (ModifyTimeAvailable)
			{
				result += 4;
			}
			if (AccessTimeAvailable)
			{
				result += 4;
			}
			if (CreateTimeAvailable)
			{
				result += 4;
			}
			return result;
		}

		/// <summary>
		/// Flags 7 mark all three times as present, and each is filled from the clock in local or
		/// UTC time as the global setting chooses.
		/// </summary>
		public TElZipEntityExtendedTimestampExtension()
		{
			FExtensionType = 21589u;
			FFlags = 7;
			if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
			{
				FModifyTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeNow());
				FAccessTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeNow());
				FCreateTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeNow());
			}
			else
			{
				FModifyTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeUtcNow());
				FAccessTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeUtcNow());
				FCreateTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeUtcNow());
			}
			FCentralHeader = false;
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityExtendedTimestampExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FFlags = (Source as TElZipEntityExtendedTimestampExtension).FFlags;
			FModifyTime = (Source as TElZipEntityExtendedTimestampExtension).FModifyTime;
			FAccessTime = (Source as TElZipEntityExtendedTimestampExtension).FAccessTime;
			FCreateTime = (Source as TElZipEntityExtendedTimestampExtension).FCreateTime;
			FCentralHeader = (Source as TElZipEntityExtendedTimestampExtension).FCentralHeader;
		}

		/// <summary>
		/// position walks forward from Index; each bound check compares the bytes used so far, plus
		/// 4, with Size.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size < 1)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FFlags = Buffer[Index];
			int position = Index + 1;
			if ((FFlags & 1) == 1)
			{
				if (Size < 5)
				{
					throw new SBZipUtils.EElZipError("Extensions parsing error");
				}
				FModifyTime = SBZipUtils.__Global.BufferToUINT32(Buffer, position);
				position += 4;
			}
			// A body used up after the flags and optional modify time is taken as the short form
			// and the remaining bits are ignored. Example: flags 7 with Size 5 gives 5 - 0 bytes
			// used = Size, so CentralHeader becomes true.
			if (position - Index == Size)
			{
				FCentralHeader = true;
				return;
			}
			FCentralHeader = false;
			if ((FFlags & 2) == 2)
			{
				if (Size < position + 4 - Index)
				{
					throw new SBZipUtils.EElZipError("Extensions parsing error");
				}
				FAccessTime = SBZipUtils.__Global.BufferToUINT32(Buffer, position);
				position += 4;
			}
			if ((FFlags & 4) == 4)
			{
				if (Size < position + 4 - Index)
				{
					throw new SBZipUtils.EElZipError("Extensions parsing error");
				}
				FCreateTime = SBZipUtils.__Global.BufferToUINT32(Buffer, position);
				position += 4;
			}
			// Extra flag bits read one more 32-bit value if four bytes remain, else zero.
			// SaveToBuffer never writes this value and GetBodySize does not count it.
			if ((FFlags & -8) != 0)
			{
				if (Size < position + 4 - Index)
				{
					FOtherTime = 0u;
				}
				else
				{
					FOtherTime = SBZipUtils.__Global.BufferToUINT32(Buffer, position);
				}
			}
		}

		/// <summary>
		/// The flag byte is written unchanged, including bits hidden by CentralHeader. So a
		/// short-form body loaded with flags 7 saves back as flags 7 plus the modify time, 5 bytes.
		/// Size becomes the bytes written, which equals BodySize because both use the same
		/// availability tests.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int bodySize = BodySize;
			bool result;
			if (Size >= bodySize)
			{
				Buffer[Index] = FFlags;
				int position = Index + 1;
				if (ModifyTimeAvailable)
				{
					SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, position, FModifyTime);
					position += 4;
				}
				if (AccessTimeAvailable)
				{
					SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, position, FAccessTime);
					position += 4;
				}
				if (CreateTimeAvailable)
				{
					SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, position, FCreateTime);
					position += 4;
				}
				Size = position - Index;
				result = true;
			}
			else
			{
				result = false;
				Size = BodySize;
			}
			return result;
		}

		public bool ModifyTimeAvailable
		{
			get
			{
				return GetModifyTimeAvailable();
			}
			set
			{
				SetModifyTimeAvailable(value);
			}
		}

		/// <summary>
		/// The setter changes only the flag bit; the getter still returns false while CentralHeader
		/// is true.
		/// </summary>
		public bool AccessTimeAvailable
		{
			get
			{
				return GetAccessTimeAvailable();
			}
			set
			{
				SetAccessTimeavailable(value);
			}
		}

		public bool CreateTimeAvailable
		{
			get
			{
				return GetCreateTimeAvailable();
			}
			set
			{
				SetCreateTimeavailable(value);
			}
		}

		public bool OtherTimeAvailable => GetOtherTimeAvailable();

		public uint ModifyTime
		{
			get
			{
				return FModifyTime;
			}
			set
			{
				FModifyTime = value;
			}
		}

		public uint AccessTime
		{
			get
			{
				return FAccessTime;
			}
			set
			{
				FAccessTime = value;
			}
		}

		public uint CreateTime
		{
			get
			{
				return FCreateTime;
			}
			set
			{
				FCreateTime = value;
			}
		}

		public uint OtherTime
		{
			get
			{
				return FOtherTime;
			}
			set
			{
				FOtherTime = value;
			}
		}

		/// <summary>
		/// There is no setter; only LoadFromBuffer and Assign change this value.
		/// </summary>
		public bool CentralHeader => FCentralHeader;
	}
	/// <summary>
	/// Fixed 11-byte body: version byte, size byte 4, 32-bit UID, size byte 4, 32-bit GID.
	/// </summary>
	[ComVisible(true)]
	public class TElZipEntityUIDAndGIDExtension : TElZipEntityExtension
	{
		protected byte FVersion;

		protected uint FUID;

		protected uint FGID;

		protected override int GetBodySize()
		{
			return 11;
		}

		public TElZipEntityUIDAndGIDExtension()
		{
			FExtensionType = 30837u;
			FVersion = 1;
			FUID = 0u;
			FGID = 0u;
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityUIDAndGIDExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FVersion = (Source as TElZipEntityUIDAndGIDExtension).FVersion;
			FUID = (Source as TElZipEntityUIDAndGIDExtension).FUID;
			FGID = (Source as TElZipEntityUIDAndGIDExtension).FGID;
		}

		/// <summary>
		/// The two size bytes are always 4 because UID and GID are always written as full 32-bit
		/// values.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int bodySize = BodySize;
			bool result;
			if (Size >= bodySize)
			{
				Buffer[Index] = FVersion;
				Buffer[Index + 1] = 4;
				SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 2, FUID);
				Buffer[Index + 6] = 4;
				SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 7, FGID);
				Size = 11;
				result = true;
			}
			else
			{
				result = false;
				Size = BodySize;
			}
			return result;
		}

		public byte Version => FVersion;

		public uint UID
		{
			get
			{
				return FUID;
			}
			set
			{
				FUID = value;
			}
		}

		public uint GID
		{
			get
			{
				return FGID;
			}
			set
			{
				FGID = value;
			}
		}
	}
}
