// Lost members of the crypto library's SBArcZip unit, written from their callers and the ZIP format
// (PKWARE APPNOTE): the DOS date/time half of the raw last-modified value and the modification time it
// encodes (MS-DOS date/time: date in the high 16 bits, time in the low 16 bits), the Unix file type and
// permission setters of the external attributes, the host byte of VersionMadeBy, the signature list of a
// directory entry, the hash function list of the hashing unit, the key derivation of the strong
// encryption units (SHA-1 of the input, then the 0x36/0x5C expansion of the APPNOTE's DeriveKey), and
// the raw body of the archive extra data record that the reader hashes for a central directory signature.
using System;
using SBUtils;

namespace SBArcZip
{
	public partial class TElZipDosFileAttributes
	{
		/// <summary>
		/// Replaces only the high 16 bits (the DOS date) and keeps the time half; bits of Value above
		/// 16 are dropped.
		/// </summary>
		protected void SetRawLastModDate(UInt32 Value)
		{
			FRawLastMod = (FRawLastMod & 0xFFFF) | ((Value & 0xFFFF) << 16);
		}

		/// <summary>
		/// The NTFS modify time when one was set (it is exact); otherwise the DOS date and time of the
		/// raw value: date bits 15-9 year since 1980, 8-5 month, 4-0 day; time bits 15-11 hour, 10-5
		/// minute, 4-0 seconds / 2. A value that is no valid date (e.g. an unset 0) reads as the DOS
		/// epoch, 1980-01-01 00:00:00.
		/// </summary>
		protected DateTime GetModTime()
		{
			if (FNTFSModifyTimeAvailable)
				return FNTFSModifyTime;
			return DosDateTimeToDateTime(GetRawLastModDate(), GetRawLastModTime());
		}

		/// <summary>
		/// Stores Value both as the DOS date and time of the headers (2-second precision, clamped to
		/// the DOS range 1980-2107) and as the NTFS modify time, which the entry writes into the NTFS
		/// extension (tag 1) for DOS and NTFS hosts.
		/// </summary>
		protected void SetModTime(DateTime Value)
		{
			UInt32 D, T;
			DateTimeToDosDateTime(Value, out D, out T);
			FRawLastMod = (D << 16) | T;
			SetModifyTime(Value);
		}

		internal static DateTime DosDateTimeToDateTime(UInt32 D, UInt32 T)
		{
			int Year = (int)((D >> 9) & 0x7F) + 1980;
			int Month = (int)((D >> 5) & 0x0F);
			int Day = (int)(D & 0x1F);
			int Hour = (int)((T >> 11) & 0x1F);
			int Minute = (int)((T >> 5) & 0x3F);
			int Second = (int)(T & 0x1F) * 2;
			if (Month < 1 || Month > 12 || Day < 1 || Day > DateTime.DaysInMonth(Year, Month) ||
				Hour > 23 || Minute > 59 || Second > 59)
				return new DateTime(1980, 1, 1);
			return new DateTime(Year, Month, Day, Hour, Minute, Second);
		}

		internal static void DateTimeToDosDateTime(DateTime Value, out UInt32 D, out UInt32 T)
		{
			if (Value.Year < 1980)
				Value = new DateTime(1980, 1, 1);
			else if (Value.Year > 2107)
				Value = new DateTime(2107, 12, 31, 23, 59, 58);
			D = (UInt32)(((Value.Year - 1980) << 9) | (Value.Month << 5) | Value.Day);
			T = (UInt32)((Value.Hour << 11) | (Value.Minute << 5) | (Value.Second >> 1));
		}
	}

	public partial class TElZipUnixFileAttributes
	{
		/// <summary>
		/// Writes the S_IFMT code of the type into bits 28-31 (the inverse of GetFileType); the
		/// permission and DOS bits are kept.
		/// </summary>
		protected void SetFileType(TSBZipUnixFileType Value)
		{
			UInt32 Code;
			switch (Value)
			{
				case TSBZipUnixFileType.uftNamedPipe:
					Code = 0x01 /*IFIFO*/;
					break;
				case TSBZipUnixFileType.uftCharacterSpecial:
					Code = 0x02 /*IFCHR*/;
					break;
				case TSBZipUnixFileType.uftDirectory:
					Code = 0x04 /*IFDIR*/;
					break;
				case TSBZipUnixFileType.uftBlockSpecial:
					Code = 0x06 /*IFBLK*/;
					break;
				case TSBZipUnixFileType.uftSymbolicLink:
					Code = 0x0A /*IFLNK*/;
					break;
				case TSBZipUnixFileType.uftSocket:
					Code = 0x0C /*IFSOCK*/;
					break;
				default:
					Code = 0x08 /*IFREG*/;
					break;
			}
			FRawAttributes = (FRawAttributes & 0x0FFFFFFF) | (Code << 28);
		}

		/// <summary>
		/// Sets the 12 permission bits (SUID, SGID, sticky and the rwx triplets; octal 644 is 0x1A4)
		/// in bits 16-27, the inverse of GetPermissions; the type and DOS bits are kept.
		/// </summary>
		protected void SetPermissions(UInt32 Value)
		{
			FRawAttributes = (FRawAttributes & 0xF000FFFF) | ((Value & 0xFFF) << 16);
		}
	}

	public partial class TElZipArchiveDirectoryEntry
	{
		/// <summary>Signature information of the entry (TElZipStrongEncryptionSignatureInfo items), owned by the entry.</summary>
		protected internal TSBDisposableObjectList FSignatures;

		/// <summary>
		/// The host system ("version made by" upper byte: 0 DOS, 3 Unix, 10 NTFS...); the lower byte,
		/// the ZIP specification version, is kept.
		/// </summary>
		protected internal void SetFileAttributesCompatibility(byte Value)
		{
			VersionMadeBy = (VersionMadeBy & 0xFF) | ((uint)Value << 8);
		}
	}

	public partial class TElZipStrongEncryptionHashingUnit
	{
		/// <summary>One TElHashFunction per distinct hash algorithm of the entry's signatures.</summary>
		internal TSBDisposableObjectList FHashFunctions;
	}

	public partial class TElZipStrongEncryptionBaseUnit
	{
		/// <summary>
		/// The key derivation of strong encryption: H = SHA-1(Data); the key is the first KeyBits / 8
		/// bytes of SHA-1(H xor 64 x 0x36) || SHA-1(H xor 64 x 0x5C) (at most 40 bytes), as the
		/// APPNOTE's MasterSessionKey = DeriveKey(SHA1(Password)) and FileSessionKey =
		/// DeriveKey(SHA1(IV || RandomData)) describe.
		/// </summary>
		protected byte[] DeriveKey(byte[] Data, int KeyBits)
		{
			int KeyLen = KeyBits >> 3;
			if (KeyLen < 0 || KeyLen > 40)
				throw new SBZipUtils.EElZipError(124944, "Invalid encryption algorithm");
			byte[] H = SBUtils.__Global.DigestToByteArray160(SBSHA.__Global.HashSHA1(Data ?? new byte[0]));
			byte[] B1 = new byte[64];
			byte[] B2 = new byte[64];
			SBUtils.__Global.FillByteArray(B1, 0x36);
			SBUtils.__Global.FillByteArray(B2, 0x5C);
			for (int i = 0; i < H.Length; i++)
			{
				B1[i] ^= H[i];
				B2[i] ^= H[i];
			}
			byte[] X = new byte[40];
			SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray160(SBSHA.__Global.HashSHA1(B1)), 0, X, 0, 20);
			SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray160(SBSHA.__Global.HashSHA1(B2)), 0, X, 20, 20);
			byte[] Result = SBUtils.__Global.CloneArray(X, 0, KeyLen);
			SBUtils.__Global.ReleaseArray(ref H, true);
			SBUtils.__Global.ReleaseArray(ref B1, true);
			SBUtils.__Global.ReleaseArray(ref B2, true);
			SBUtils.__Global.ReleaseArray(ref X, true);
			return Result;
		}
	}
}

namespace SBZipEntities
{
	public partial class TElZipArchiveExtraData
	{
		/// <summary>
		/// The record after its signature: the 4-byte extra field length and the extra field data,
		/// as loaded; a record that was not loaded gives the bytes Save writes.
		/// </summary>
		public byte[] Body
		{
			get
			{
				if (FLoaded && FInputSpool != null && FDataInSpool > 0)
					return SBUtils.__Global.CloneArray(FInputSpool, 0, (int)FDataInSpool);
				byte[] Data = FExtensions.Save();
				int Len = Data == null ? 0 : Data.Length;
				byte[] Result = new byte[4 + Len];
				SBZipUtils.__Global.UINT32ToBuffer(ref Result, 0, (uint)Len);
				SBUtils.__Global.SBMove(Data, 0, Result, 4, Len);
				return Result;
			}
		}
	}
}
