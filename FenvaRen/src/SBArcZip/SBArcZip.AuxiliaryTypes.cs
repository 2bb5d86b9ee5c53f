/*
 * Keeps per-entry ZIP metadata as packed integers and exposes each part through bit-mask
 * properties: DOS attribute bits with a DOS date/time word, Unix mode bits with owner ids and
 * timestamps, and strong-encryption and signature settings held in extension objects. Each
 * timestamp or id setter also raises its matching Available flag, so callers can tell values that
 * were set or loaded from defaults. The comparer orders directory entries so that
 * already-compressed ones come first, by header offset. The processing units keep a running CRC-32
 * that is initialized in InitializeProcessing, fed by each block and finalized in
 * FinalizeProcessing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SBArcZip;

namespace SBArcZip
{
	#region Auxiliary types

	[ComVisible(true)]
	public partial class TElZipDosFileAttributes : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Low byte of DOS attributes: bit 1 read-only, 2 hidden, 4 system, 8 volume label, 16
		/// directory, 32 archive; every bool property below reads or flips one of these bits.
		/// </summary>
		protected byte FRawAttributes;
		/// <summary>
		/// Packed DOS time stamp: the low 16 bits hold the time word and the high 16 bits the date
		/// word, so both halves share this one field.
		/// </summary>
		protected UInt32 FRawLastMod;
		/// <summary>
		/// These flags start false and become true only through SetModifyTime, SetCreateTime or
		/// SetAccessTime; this class offers no public way to clear them again.
		/// </summary>
		protected bool FNTFSModifyTimeAvailable;
		protected bool FNTFSAccessTimeAvailable;
		protected bool FNTFSCreateTimeAvailable;
		protected DateTime FNTFSModifyTime;
		protected DateTime FNTFSAccessTime;
		protected DateTime FNTFSCreateTime;
		protected UInt32 GetRawLastModTime()
		{
			// Masks off the date half; for FRawLastMod 0x12345678 this returns 0x5678.
			return (UInt32)(FRawLastMod & 0xFFFF);
		}

		
		protected void SetRawLastModTime(UInt32 Value)
		{
			// Replaces only the low half and keeps the date: with FRawLastMod 0x12345678 and Value
			// 0xABCD the result is 0x1234ABCD, and any bits of Value above 16 are dropped.
			FRawLastMod = (UInt32)((FRawLastMod & 0xFFFF0000) | (Value & 0xFFFF));
		}

		
		protected UInt32 GetRawLastModDate()
		{
			// Shifting right by 16 leaves the date word alone; for 0x12345678 this gives 0x1234.
			return (UInt32)(FRawLastMod >> 16);
		}

		
		protected bool GetReadOnly()
		{
			// Any nonzero result of the mask counts as set; the other bit getters below follow the
			// same pattern with their own mask.
			return ((uint)(FRawAttributes & 1) > (uint)0);
		}

		
		protected void SetReadOnly(bool Value)
		{
			if (Value) {
				FRawAttributes |= 1;
			} else {
				// Clearing needs the cast back to byte because ~1 is an int; the AND then keeps
				// every other attribute bit unchanged.
				FRawAttributes = (byte)(FRawAttributes & ~1);
			}
		}

		
		protected bool GetHidden()
		{
			return ((uint)(FRawAttributes & 2) > (uint)0);
		}

		
		protected void SetHidden(bool Value)
		{
			if (Value) {
				FRawAttributes |= 2;
			} else {
				FRawAttributes = (byte)(FRawAttributes & ~2);
			}
		}

		
		protected bool GetSystem()
		{
			return ((uint)(FRawAttributes & 4) > (uint)0);
		}

		
		protected void SetSystem(bool Value)
		{
			if (Value) {
				FRawAttributes |= 4;
			} else {
				FRawAttributes = (byte)(FRawAttributes & ~4);
			}
		}

		
		protected bool GetVolumeLabel()
		{
			return ((uint)(FRawAttributes & 8) > (uint)0);
		}

		
		protected void SetVolumeLabel(bool Value)
		{
			if (Value) {
				FRawAttributes |= 8;
			} else {
				FRawAttributes = (byte)(FRawAttributes & ~8);
			}
		}

		
		protected bool GetDirectory()
		{
			return ((uint)(FRawAttributes & 16) > (uint)0);
		}

		
		protected void SetDirectory(bool Value)
		{
			if (Value) {
				FRawAttributes |= 16;
			} else {
				FRawAttributes = (byte)(FRawAttributes & ~16);
			}
		}

		
		protected bool GetArchive()
		{
			return ((uint)(FRawAttributes & 32) > (uint)0);
		}

		
		protected void SetArchive(bool Value)
		{
			if (Value) {
				FRawAttributes |= 32;
			} else {
				FRawAttributes = (byte)(FRawAttributes & ~32);
			}
		}

		
		protected void SetModifyTime(DateTime Value)
		{
			// Storing a time also marks it available, so assigning through the ModifyTime property
			// path is the only way the flag turns true.
			FNTFSModifyTime = Value;
			FNTFSModifyTimeAvailable = true;
		}

		
		protected void SetCreateTime(DateTime Value)
		{
			FNTFSCreateTime = Value;
			FNTFSCreateTimeAvailable = true;
		}

		
		protected void SetAccessTime(DateTime Value)
		{
			FNTFSAccessTime = Value;
			FNTFSAccessTimeAvailable = true;
		}

		
		/// <summary>
		/// A new instance has all attribute bits clear, a zero time stamp and no extended times
		/// marked available; the DateTime fields keep their default value.
		/// </summary>
		public TElZipDosFileAttributes()
		{
			this.FRawAttributes = 0;
			this.FRawLastMod = 0;
			this.FNTFSModifyTimeAvailable = false;
			this.FNTFSAccessTimeAvailable = false;
			this.FNTFSCreateTimeAvailable = false;
		}

		
		public byte RawAttributes
		{
			get
			{
				return FRawAttributes;
			}
			set
			{
				FRawAttributes = value;
			}
		}

		
		public UInt32 RawLastModTime
		{
			get
			{
				return GetRawLastModTime();
			}
			set
			{
				SetRawLastModTime(value);
			}
		}

		
		public UInt32 RawLastModDate
		{
			get
			{
				return GetRawLastModDate();
			}
			set
			{
				SetRawLastModDate(value);
			}
		}

		
		public bool ReadOnly
		{
			get
			{
				return GetReadOnly();
			}
			set
			{
				SetReadOnly(value);
			}
		}

		
		public bool Hidden
		{
			get
			{
				return GetHidden();
			}
			set
			{
				SetHidden(value);
			}
		}

		
		public bool System
		{
			get
			{
				return GetSystem();
			}
			set
			{
				SetSystem(value);
			}
		}

		
		public bool VolumeLabel
		{
			get
			{
				return GetVolumeLabel();
			}
			set
			{
				SetVolumeLabel(value);
			}
		}

		
		public bool Directory
		{
			get
			{
				return GetDirectory();
			}
			set
			{
				SetDirectory(value);
			}
		}

		
		public bool Archive
		{
			get
			{
				return GetArchive();
			}
			set
			{
				SetArchive(value);
			}
		}

		
		public DateTime ModTime
		{
			get
			{
				return GetModTime();
			}
			set
			{
				SetModTime(value);
			}
		}

		
		/// <summary>
		/// Read-only: availability follows from whether a time was ever assigned, and cannot be
		/// reset from outside.
		/// </summary>
		public bool ModifyTimeAvailable
		{
			get
			{
				return FNTFSModifyTimeAvailable;
			}
		}

		
		public bool CreateTimeAvailable
		{
			get
			{
				return FNTFSCreateTimeAvailable;
			}
		}

		
		public bool AccessTimeAvailable
		{
			get
			{
				return FNTFSAccessTimeAvailable;
			}
		}

		
		/// <summary>
		/// The getter returns the stored value even when CreateTimeAvailable is false, so callers
		/// should check the flag first.
		/// </summary>
		public DateTime CreateTime
		{
			get
			{
				return FNTFSCreateTime;
			}
			set
			{
				SetCreateTime(value);
			}
		}

		
		public DateTime AccessTime
		{
			get
			{
				return FNTFSAccessTime;
			}
			set
			{
				SetAccessTime(value);
			}
		}
	}

	[ComVisible(true)]
	public partial class TElZipUnixFileAttributes : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Packed Unix mode: the top 4 bits hold the file type, the next 12 bits the setuid,
		/// setgid, sticky and rwx permission bits, and the low byte the DOS attributes.
		/// </summary>
		protected UInt32 FRawAttributes;
		/// <summary>
		/// Shared by UID and GID: setting either one raises it, so it does not prove that both were
		/// assigned.
		/// </summary>
		protected bool FUIDAndGIDAvailable;
		protected UInt32 FUID;
		protected UInt32 FGID;
		protected bool FModifyTimeAvailable;
		protected bool FAccessTimeAvailable;
		protected bool FCreateTimeAvailable;
		protected DateTime FModifyTime;
		protected DateTime FAccessTime;
		protected DateTime FCreateTime;
		protected TSBZipUnixFileType GetFileType()
		{
			TSBZipUnixFileType T;
			// Only the top 4 bits select the type; for FRawAttributes 0x41ED0000 the shift gives 4
			// and the result is a directory.
			switch ((FRawAttributes >> 28))
			{
				case 0x01 /*IFIFO*/:
					T = TSBZipUnixFileType.uftNamedPipe;
					break;
				case 0x02 /*IFCHR*/:
					T = TSBZipUnixFileType.uftCharacterSpecial;
					break;
				case 0x04 /*IFDIR*/:
					T = TSBZipUnixFileType.uftDirectory;
					break;
				case 0x06 /*IFBLK*/:
					T = TSBZipUnixFileType.uftBlockSpecial;
					break;
				case 0x08 /*IFREG*/:
					T = TSBZipUnixFileType.uftRegularFile;
					break;
				case 0x0A /*IFLNK*/:
					T = TSBZipUnixFileType.uftSymbolicLink;
					break;
				case 0x0C /*IFSOCK*/:
					T = TSBZipUnixFileType.uftSocket;
					break;
				default:
					// Codes 0 and any value not listed above fall back to a regular file rather
					// than failing, so an all-zero raw value reads as a regular file.
					T = TSBZipUnixFileType.uftRegularFile;
					break;
			}
            return T;
		}

		
		protected bool GetSUID()
		{
			// Bit 27 of the raw value, the highest of the 12 permission bits; the flags below step
			// down one bit each to bit 16 for other-execute.
			return (FRawAttributes & 0x08000000) > 0;
		}

		
		protected void SetSUID(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x08000000;
			} else {
				// The mask is built as uint so the complement keeps all 32 bits and clears only
				// this one flag.
				FRawAttributes &= (uint)(~((uint)(0x08000000)));
			}
		}

		
		protected bool GetSGID()
		{
			return (FRawAttributes & 0x04000000) > 0;
		}

		
		protected void SetSGID(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x04000000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x04000000)));
			}
		}

		
		protected bool GetStickyBit()
		{
			return (FRawAttributes & 0x02000000) > 0;
		}

		
		protected void SetStickyBit(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x02000000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x02000000)));
			}
		}

		
		protected bool GetOwnerRead()
		{
			return (FRawAttributes & 0x01000000) > 0;
		}

		
		protected void SetOwnerRead(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x01000000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x01000000)));
			}
		}

		
		protected bool GetOwnerWrite()
		{
			return (FRawAttributes & 0x00800000) > 0;
		}

		
		protected void SetOwnerWrite(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x00800000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x00800000)));
			}
		}

		
		protected bool GetOwnerExecute()
		{
			return (FRawAttributes & 0x00400000) > 0;
		}

		
		protected void SetOwnerExecute(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x00400000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x00400000)));
			}
		}

		
		protected bool GetGroupRead()
		{
			return (FRawAttributes & 0x00200000) > 0;
		}

		
		protected void SetGroupRead(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x00200000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x00200000)));
			}
		}

		
		protected bool GetGroupWrite()
		{
			return (FRawAttributes & 0x00100000) > 0;
		}

		
		protected void SetGroupWrite(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x00100000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x00100000)));
			}
		}

		
		protected bool GetGroupExecute()
		{
			return (FRawAttributes & 0x00080000) > 0;
		}

		
		protected void SetGroupExecute(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x00080000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x00080000)));
			}
		}

		
		protected bool GetOtherRead()
		{
			return (FRawAttributes & 0x00040000) > 0;
		}

		
		protected void SetOtherRead(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x00040000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x00040000)));
			}
		}

		
		protected bool GetOtherWrite()
		{
			return (FRawAttributes & 0x00020000) > 0;
		}

		
		protected void SetOtherWrite(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x00020000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x00020000)));
			}
		}

		
		protected bool GetOtherExecute()
		{
			return (FRawAttributes & 0x00010000) > 0;
		}

		
		protected void SetOtherExecute(bool Value)
		{
			if (Value) {
				FRawAttributes |= 0x00010000;
			} else {
				FRawAttributes &= (uint)(~((uint)(0x00010000)));
			}
		}

		
		protected UInt32 GetPermissions()
		{
			// Returns the 12 mode bits below the file type; for raw 0x81A40000 the shift gives
			// 0x81A4 and the mask leaves 0x1A4, octal 644.
			return (UInt32)((FRawAttributes >> 16) & 0xFFF);
		}

		
		protected Byte GetDOSAttributes()
		{
			return (Byte)(FRawAttributes & 0xFF);
		}

		
		protected void SetDOSAttributes(Byte Value)
		{
			// Clears the old low byte first so the OR cannot merge old and new DOS bits; the Unix
			// bits in the upper 24 bits stay untouched.
			FRawAttributes &= 0xFFFFFF00;
			FRawAttributes |= (UInt32)(Value & 0xFF);
		}

		
		protected void SetUID(UInt32 Value)
		{
			FUID = Value;
			FUIDAndGIDAvailable = true;
		}

		
		protected void SetGID(UInt32 Value)
		{
			FGID = Value;
			FUIDAndGIDAvailable = true;
		}

		
		protected void SetModifyTime(DateTime Value)
		{
			FModifyTime = Value;
			FModifyTimeAvailable = true;
		}

		
		protected void SetCreateTime(DateTime Value)
		{
			FCreateTime = Value;
			FCreateTimeAvailable = true;
		}

		
		protected void SetAccessTime(DateTime Value)
		{
			FAccessTime = Value;
			FAccessTimeAvailable = true;
		}

		
		/// <summary>
		/// Times are filled with the current clock, local or UTC depending on the global
		/// UseUTCTimeInNewEntries setting, yet their Available flags stay false until a setter or
		/// flag property changes them.
		/// </summary>
		public TElZipUnixFileAttributes()
		{
			FRawAttributes = 0;
			// FileType is assigned after FRawAttributes is cleared, so the type bits start from
			// zero before the setter writes them.
			FileType = TSBZipUnixFileType.uftRegularFile;
			FUIDAndGIDAvailable = false;
			FUID = 0;
			FGID = 0;
			FModifyTimeAvailable = false;
			FCreateTimeAvailable = false;
			FAccessTimeAvailable = false;
			if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
			{
				FModifyTime = SBUtils.__Global.DateTimeNow();
				FCreateTime = SBUtils.__Global.DateTimeNow();
				FAccessTime = SBUtils.__Global.DateTimeNow();
			}
			else
			{
				FModifyTime = SBUtils.__Global.DateTimeUtcNow();
				FCreateTime = SBUtils.__Global.DateTimeUtcNow();
				FAccessTime = SBUtils.__Global.DateTimeUtcNow();
			}
		}

		
		public UInt32 RawAttributes
		{
			get
			{
				return FRawAttributes;
			}
			set
			{
				FRawAttributes = value;
			}
		}

		
		public TSBZipUnixFileType FileType
		{
			get
			{
				return GetFileType();
			}
			set
			{
				SetFileType(value);
			}
		}

		
		public bool SUID
		{
			get
			{
				return GetSUID();
			}
			set
			{
				SetSUID(value);
			}
		}

		
		public bool SGID
		{
			get
			{
				return GetSGID();
			}
			set
			{
				SetSGID(value);
			}
		}

		
		public bool StickyBit
		{
			get
			{
				return GetStickyBit();
			}
			set
			{
				SetStickyBit(value);
			}
		}

		
		public bool OwnerRead
		{
			get
			{
				return GetOwnerRead();
			}
			set
			{
				SetOwnerRead(value);
			}
		}

		
		public bool OwnerWrite
		{
			get
			{
				return GetOwnerWrite();
			}
			set
			{
				SetOwnerWrite(value);
			}
		}

		
		public bool OwnerExecute
		{
			get
			{
				return GetOwnerExecute();
			}
			set
			{
				SetOwnerExecute(value);
			}
		}

		
		public bool GroupRead
		{
			get
			{
				return GetGroupRead();
			}
			set
			{
				SetGroupRead(value);
			}
		}

		
		public bool GroupWrite
		{
			get
			{
				return GetGroupWrite();
			}
			set
			{
				SetGroupWrite(value);
			}
		}

		
		public bool GroupExecute
		{
			get
			{
				return GetGroupExecute();
			}
			set
			{
				SetGroupExecute(value);
			}
		}

		
		public bool OtherRead
		{
			get
			{
				return GetOtherRead();
			}
			set
			{
				SetOtherRead(value);
			}
		}

		
		public bool OtherWrite
		{
			get
			{
				return GetOtherWrite();
			}
			set
			{
				SetOtherWrite(value);
			}
		}

		
		public bool OtherExecute
		{
			get
			{
				return GetOtherExecute();
			}
			set
			{
				SetOtherExecute(value);
			}
		}

		
		public UInt32 Permissions
		{
			get
			{
				return GetPermissions();
			}
			set
			{
				SetPermissions(value);
			}
		}

		
		public Byte DOSAttributes
		{
			get
			{
				return GetDOSAttributes();
			}
			set
			{
				SetDOSAttributes(value);
			}
		}

		
		/// <summary>
		/// Unlike the DOS class, these availability flags have public setters, so a caller can drop
		/// a value from output without changing the stored value.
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

		
		public UInt32 UID
		{
			get
			{
				return FUID;
			}
			set
			{
				SetUID(value);
			}
		}

		
		public UInt32 GID
		{
			get
			{
				return FGID;
			}
			set
			{
				SetGID(value);
			}
		}

		
		public bool ModifyTimeAvailable
		{
			get
			{
				return FModifyTimeAvailable;
			}
			set
			{
				FModifyTimeAvailable = value;
			}
		}

		
		public bool CreateTimeAvailable
		{
			get
			{
				return FCreateTimeAvailable;
			}
			set
			{
				FCreateTimeAvailable = value;
			}
		}

		
		public bool AccessTimeAvailable
		{
			get
			{
				return FAccessTimeAvailable;
			}
			set
			{
				FAccessTimeAvailable = value;
			}
		}

		
		public DateTime ModifyTime
		{
			get
			{
				return FModifyTime;
			}
			set
			{
				SetModifyTime(value);
			}
		}

		
		public DateTime CreateTime
		{
			get
			{
				return FCreateTime;
			}
			set
			{
				SetCreateTime(value);
			}
		}

		
		public DateTime AccessTime
		{
			get
			{
				return FAccessTime;
			}
			set
			{
				SetAccessTime(value);
			}
		}
	}

	[ComVisible(true)]
	public class TElZipStrongEncryptionInfo : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Owned wrapper around the extension record; all properties read and write its fields
		/// directly, and Destroy frees it.
		/// </summary>
		protected internal SBZipEntities.TElZipEntityStrongEncryptionExtension FStrongEncryptionExtension;
		protected internal UInt32 GetEncryptionAlgorithm()
		{
			return FStrongEncryptionExtension.AlgorithmID;
		}

		
		protected internal void SetEncryptionAlgorithm(UInt32 Value)
		{
			FStrongEncryptionExtension.AlgorithmID = Value;
			// Choosing an algorithm overwrites KeyLength: these three IDs give 64, 0x6603 and
			// 0x660F give 192, 0x6610 gives 256 and every other ID gives 128.
			if ((Value == 0x6601 || Value == 0x6602 || Value == 0x6702))
			{
				FStrongEncryptionExtension.KeyLength = 64;
			}
			else if ((Value == 0x6603 || Value == 0x660F))
			{
				FStrongEncryptionExtension.KeyLength = 192;
			}
			else if (Value == 0x6610)
			{
				FStrongEncryptionExtension.KeyLength = 256;
			}
			else
			{
				// Because of this fallback, set KeyLength after EncryptionAlgorithm when a
				// non-default length is needed, or it will be replaced.
				FStrongEncryptionExtension.KeyLength = 128;
			}
		}

		
		protected internal UInt32 GetKeyLength()
		{
			return FStrongEncryptionExtension.KeyLength;
		}

		
		protected internal void SetKeyLength(UInt32 Value)
		{
			FStrongEncryptionExtension.KeyLength = Value;
		}

		
		protected internal bool GetUsePassword()
		{
			return (FStrongEncryptionExtension.Flags & 0x00000001) != 0;
		}

		
		protected internal void SetUsePassword(bool Value)
		{
			if (Value)
			{
				FStrongEncryptionExtension.Flags |= 0x00000001;
			}
			else
			{
				// The u suffix keeps the complement as an unsigned 32-bit mask so only bit 0 of
				// Flags is cleared.
				FStrongEncryptionExtension.Flags &= ~0x00000001u;
			}
		}

		
		protected internal bool GetUseCertificates()
		{
			return (FStrongEncryptionExtension.Flags & 0x00000002) != 0;
		}

		
		protected internal void SetUseCertificates(bool Value)
		{
			if (Value)
			{
				FStrongEncryptionExtension.Flags |= 0x00000002;
			}
			else
			{
				FStrongEncryptionExtension.Flags &= ~0x00000002u;
			}
		}

		
		protected internal bool GetUseOAEP()
		{
			// The bit has inverted meaning: UseOAEP is true while bit 0x0100 is clear, so a zero
			// Flags value reports OAEP in use.
			return (FStrongEncryptionExtension.Flags & 0x0100) == 0;
		}

		
		protected internal void SetUseOAEP(bool Value)
		{
			// Setting UseOAEP to false sets the bit, and true clears it, matching the inverted
			// getter.
			if (!Value)
			{
				FStrongEncryptionExtension.Flags |= 0x0100;
			}
			else
			{
				FStrongEncryptionExtension.Flags &= ~0x0100u;
			}
		}

		
		protected internal bool GetUse3DES()
		{
			return (FStrongEncryptionExtension.Flags & 0x4000) != 0;
		}

		
		protected internal void SetUse3DES(bool Value)
		{
			if (Value)
			{
				FStrongEncryptionExtension.Flags |= 0x4000;
			}
			else
			{
				FStrongEncryptionExtension.Flags &= ~0x4000u;
			}
		}

		
		public TElZipStrongEncryptionInfo()
			: base()
		{
			FStrongEncryptionExtension = new SBZipEntities.TElZipEntityStrongEncryptionExtension();
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by ref, and a ref argument must match its parameter type
			// exactly, so the field goes through a local and is cast back afterwards.
			object Extension = FStrongEncryptionExtension;
			SBUtils.__Global.FreeAndNil(ref Extension);
			FStrongEncryptionExtension = (SBZipEntities.TElZipEntityStrongEncryptionExtension)Extension;
			base.Destroy();
		}

		public void Assign(TElZipStrongEncryptionInfo Source)
		{
			// Copies the extension fields into this instance's own extension object rather than
			// sharing Source's; Source must not be null.
			FStrongEncryptionExtension.Assign(Source.FStrongEncryptionExtension);
		}

		public UInt32 EncryptionAlgorithm
		{
			get
			{
				return GetEncryptionAlgorithm();
			}
			set
			{
				SetEncryptionAlgorithm(value);
			}
		}

		
		public UInt32 KeyLength
		{
			get
			{
				return GetKeyLength();
			}
			set
			{
				SetKeyLength(value);
			}
		}

		
		public bool UsePassword
		{
			get
			{
				return GetUsePassword();
			}
			set
			{
				SetUsePassword(value);
			}
		}

		
		public bool UseCertificates
		{
			get
			{
				return GetUseCertificates();
			}
			set
			{
				SetUseCertificates(value);
			}
		}

		
		public bool UseOAEP
		{
			get
			{
				return GetUseOAEP();
			}
			set
			{
				SetUseOAEP(value);
			}
		}

		
		public bool Use3DES
		{
			get
			{
				return GetUse3DES();
			}
			set
			{
				SetUse3DES(value);
			}
		}
	}

	[ComVisible(true)]
	public class TElZipStrongEncryptionSignatureInfo : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Owned signature extension record; LoadFromExtension turns its raw fields into the parsed
		/// values held in the fields below.
		/// </summary>
		protected internal SBZipEntities.TElZipEntitySignatureExtension FSignatureExtension;
		protected internal SBRDN.TElRelativeDistinguishedName FIssuer;
		/// <summary>
		/// Byte arrays held after passing through ReverseBuffer, so their order differs from the
		/// order stored in the extension.
		/// </summary>
		protected internal Byte[] FSerialNumber;
		protected internal Byte[] FSignatureData;
		protected internal UInt32 FHashAlgorithm;
		protected internal Byte[] FContentHash;
		/// <summary>
		/// Not owned: Destroy only drops this reference and never frees the certificate.
		/// </summary>
		protected internal SBX509.TElX509Certificate FSigningCertificate;
		/// <summary>
		/// Must run after FSignatureExtension has been filled; it throws EElZipError with the same
		/// code for each parse failure, and the fields keep their old values if any step throws.
		/// </summary>
		protected internal void LoadFromExtension()
		{
			SBASN1Tree.TElASN1ConstrainedTag IssuerTag;
			object TagToFree;
			IssuerTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				Byte[] V = FSignatureExtension.IssuerName;
				// A null IssuerName is passed as length 0, so the parse fails and raises the error
				// rather than a null reference exception.
				if (!IssuerTag.LoadFromBuffer(V, 0, (V != null) ? V.Length : 0)) {
					throw new SBZipUtils.EElZipError(124959, "Invalid signature data");
				}

				// The issuer buffer must decode to exactly one top-level element, and that element
				// must be constrained, before it can be read as a name.
				if (IssuerTag.Count != 1 || !IssuerTag.GetField(0).IsConstrained) {
					throw new SBZipUtils.EElZipError(124959, "Invalid signature data");
				}

				if (!FIssuer.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(IssuerTag.GetField(0)), false)) {
					throw new SBZipUtils.EElZipError(124959, "Invalid signature data");
				}

				FSerialNumber = SBZipUtils.__Global.ReverseBuffer(FSignatureExtension.SerialNumber);
				FSignatureData = SBZipUtils.__Global.ReverseBuffer(FSignatureExtension.Signature);
				FHashAlgorithm = FSignatureExtension.HashAlgorithm;
				// Any certificate from an earlier load is cleared, since it may not match the
				// newly loaded issuer and serial number.
				FSigningCertificate = null;
			} finally { TagToFree = IssuerTag; SBUtils.__Global.FreeAndNil(ref TagToFree); IssuerTag = (SBASN1Tree.TElASN1ConstrainedTag)TagToFree; }
		}

		
		public TElZipStrongEncryptionSignatureInfo()
			: base()
		{
			FIssuer = new SBRDN.TElRelativeDistinguishedName();
			FSignatureExtension = new SBZipEntities.TElZipEntitySignatureExtension();
			// Arrays start empty rather than null so readers of SerialNumber and SignatureData can
			// use them before any load; ContentHash stays null until set.
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FSignatureData = SBUtils.__Global.EmptyArray();
			FHashAlgorithm = 0;
			FSigningCertificate = null;
		}

		public override void Destroy()
		{
			object Item = FIssuer;
			SBUtils.__Global.FreeAndNil(ref Item);
			FIssuer = (SBRDN.TElRelativeDistinguishedName)Item;
			Item = FSignatureExtension;
			SBUtils.__Global.FreeAndNil(ref Item);
			FSignatureExtension = (SBZipEntities.TElZipEntitySignatureExtension)Item;
			SBUtils.__Global.ReleaseArray(ref FSerialNumber);
			SBUtils.__Global.ReleaseArray(ref FSignatureData);
			SBUtils.__Global.ReleaseArray(ref FContentHash);
			// Owned objects and arrays are released first, then the borrowed certificate reference
			// is cleared before the base cleanup.
			FSigningCertificate = null;
			base.Destroy();
		}

		public SBRDN.TElRelativeDistinguishedName Issuer
		{
			get
			{
				return FIssuer;
			}
		}

		public Byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
		}

		public Byte[] SignatureData
		{
			get
			{
				return FSignatureData;
			}
		}

		public UInt32 HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
		}

		/// <summary>
		/// Not filled by LoadFromExtension; callers supply the hash, and Destroy releases whatever
		/// array was last stored here.
		/// </summary>
		public Byte[] ContentHash
		{
			get
			{
				return FContentHash;
			}
			set
			{
				FContentHash = value;
			}
		}

		public SBX509.TElX509Certificate SigningCertificate
		{
			get
			{
				return FSigningCertificate;
			}
			set
			{
				FSigningCertificate = value;
			}
		}
	}
	#endregion

	#region Utility classes

	/// <summary>
	/// Sorts already-compressed entries before all others and orders them by LocalHeaderOffset; two
	/// entries that are not already compressed compare equal, so their relative order depends on
	/// the sort used.
	/// </summary>
	internal class TElZipArchiveDirectoryEntryComparer : IComparer
	{
		public int Compare(object Item1, object Item2)
		{
			int Result;
			// Both items must be TElZipArchiveDirectoryEntry instances; anything else becomes null
			// through as and the field access below throws.
			TElZipArchiveDirectoryEntry E1 = Item1 as TElZipArchiveDirectoryEntry;
			TElZipArchiveDirectoryEntry E2 = Item2 as TElZipArchiveDirectoryEntry;
			if (E1.FAlreadyCompressed && !E2.FAlreadyCompressed) {
				Result = -1;
			}
			else if (!E1.FAlreadyCompressed && E2.FAlreadyCompressed) {
				Result = 1;
			}
			else if (!E1.FAlreadyCompressed && !E2.FAlreadyCompressed) {
				// Entries that still need compression have no ordering among themselves, so
				// offsets are only compared when both are already compressed.
				Result = 0;
			}
			else if (E1.LocalHeaderOffset < E2.LocalHeaderOffset) {
				Result = -1;
			}
			else if (E1.LocalHeaderOffset > E2.LocalHeaderOffset) {
				Result = 1;
			}
			else {
				Result = 0;
			}

			return Result;
		}

	}

	[ComVisible(true)]
	public class TElZipProcessingUnit : SBArcBase.TElArcProcessingUnit
	{
		/// <summary>
		/// Entry the unit is working on, and the provider manager; neither is owned, so Destroy
		/// just clears both references.
		/// </summary>
		protected TElZipArchiveDirectoryEntry FProcessingEntry;
		protected UInt32 FCRC32;
		protected SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		protected virtual void InitializeCRC32()
		{
			// Standard CRC-32 start value; the running value stays un-inverted until FinalizeCRC32
			// runs.
			FCRC32 = 0xFFFFFFFF;
		}

		
		protected virtual void UpdateCRC32(Byte[] Buffer, Int32 Index, Int32 Size)
		{
			// Passes the running value back in, so blocks can arrive in any number of calls and
			// still give the same CRC as one call over all the data.
			FCRC32 = SBCRC.__Global.CRC32(Buffer, Index, Size, FCRC32);
		}

		
		protected virtual void FinalizeCRC32()
		{
			// Final inversion; before this step the CRC32 property reports the running internal
			// value rather than the checksum.
			FCRC32 ^= 0xFFFFFFFF;
		}

		public TElZipProcessingUnit()
			: base()
		{
			FProcessingEntry = null;
			FCryptoProviderManager = null;
		}

		public override void Destroy()
		{
			FProcessingEntry = null;
			FCryptoProviderManager = null;
			base.Destroy();
		}

		public override void InitializeProcessing()
		{
			// The CRC is reset before the base setup so every processing run starts from a fresh
			// checksum.
			InitializeCRC32();
			base.InitializeProcessing();
		}

		public override void FinalizeProcessing()
		{
			// The CRC is finalized before the base teardown, so CRC32 holds the final checksum
			// once FinalizeProcessing returns.
			FinalizeCRC32();
			base.FinalizeProcessing();
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}

		public TElZipArchiveDirectoryEntry ProcessingEntry
		{
			get
			{
				return FProcessingEntry;
			}
			set
			{
				FProcessingEntry = value;
			}
		}

		/// <summary>
		/// Only valid after FinalizeProcessing; read earlier it returns the intermediate,
		/// not-yet-inverted value.
		/// </summary>
		public UInt32 CRC32
		{
			get
			{
				return FCRC32;
			}
		}

	}

	[ComVisible(true)]
	public class TElZipStoredProcessingUnit : TElZipProcessingUnit
	{
		public TElZipStoredProcessingUnit()
			: base()
		{
		}

		public override void InitializeProcessing()
		{
			base.InitializeProcessing();
		}

		/// <summary>
		/// Stored entries are copied unchanged: each block updates the CRC and is passed straight
		/// to the output, and Size is left as given.
		/// </summary>
		public override void ProcessBlock(Byte[] Buffer, Int32 Index, ref Int32 Size)
		{
			// The CRC is updated before output so the checksum already covers the block when the
			// output handler runs.
			UpdateCRC32(Buffer, Index, Size);
			DoOutputData(Buffer, Index, Size);
		}

		public override void FinalizeProcessing()
		{
			base.FinalizeProcessing();
		}

	}
	#endregion
}
