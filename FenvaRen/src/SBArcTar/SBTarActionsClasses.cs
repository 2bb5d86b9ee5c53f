/*
 * Holds the header attributes of one tar entry: size, a type-code character, permission and
 * special mode bits, modify time, numeric and named owner, device fields and a name prefix.
 * FileType converts between the enum and the raw code character, and each permission property
 * reads or writes a single bit of FMode. Setting ModifyTime, UID or GID through their properties
 * also raises the matching availability flag. A comparer orders directory entries so that those
 * marked FAlreadyCompressed come first, sorted by LocalHeaderOffset. The processing unit passes
 * every block through unchanged and only holds a reference to the entry being processed.
 */
using System;
using System.Collections.Generic;
using SBUtils;
using System.Collections;
using System.Runtime.InteropServices;
using SBStreams;
using SBArcBase;
using SBTarUtils;

namespace SBArcTar
{
    [ComVisible(true)]
    public class TElTarFileAttributes : TSBDisposableBase
    {
        /// <summary>
        /// Entry size in bytes; 0 until set.
        /// </summary>
        protected ulong FSize;
        /// <summary>
        /// Separate from FModifyTime, because the constructor always fills in a time but leaves
        /// this flag false.
        /// </summary>
        protected bool FModifyTimeAvailable;
        protected DateTime FModifyTime;
        /// <summary>
        /// Raw type code character. It is kept apart from the enum so that codes GetFileType does
        /// not recognise survive Assign and FileTypeCode unchanged.
        /// </summary>
        protected char FType;
        protected String FLinkName;
        /// <summary>
        /// Every permission and special flag below is a single bit in this value. The whole value
        /// can also be set directly through Mode.
        /// </summary>
        protected uint FMode;
        /// <summary>
        /// One flag shared by UID and GID, so setting either one marks both as available.
        /// </summary>
        protected bool FUIDAndGIDAvailable;
        protected uint FUID;
        protected uint FGID;
        protected bool FHasUStar;
        protected String FUName;
        protected String FGName;
        protected String FDevMajor;
        protected String FDevMinor;
        protected String FPrefix;

        /// <summary>
        /// Only the characters '0' and '2' to '6' are recognised. Any other code falls back to
        /// uftRegularFile, so a stored '1' reads as a regular file.
        /// </summary>
        protected TSBTarFileType GetFileType()
        {
            TSBTarFileType result;
            switch (FType)
            {
                case (char)0x30: result = TSBTarFileType.uftRegularFile; break;
                case (char)0x32: result = TSBTarFileType.uftSymbolicLink; break;
                case (char)0x33: result = TSBTarFileType.uftCharacterSpecial; break;
                case (char)0x34: result = TSBTarFileType.uftBlockSpecial; break;
                case (char)0x35: result = TSBTarFileType.uftDirectory; break;
                case (char)0x36: result = TSBTarFileType.uftFIFOSpecial; break;
                default: result = TSBTarFileType.uftRegularFile; break;
            }
            return result;
        }

        /// <summary>
        /// Because of the fallback in GetFileType, reading FileType and writing it back is not
        /// lossless. A stored '1' reads as uftRegularFile and is then rewritten as '0'.
        /// </summary>
        protected void SetFileType(TSBTarFileType Value)
        {
            char ch;
            switch (Value)
            {
                case TSBTarFileType.uftRegularFile: ch = (char)0x30; break;
                case TSBTarFileType.uftSymbolicLink: ch = (char)0x32; break;
                case TSBTarFileType.uftCharacterSpecial: ch = (char)0x33; break;
                case TSBTarFileType.uftBlockSpecial: ch = (char)0x34; break;
                case TSBTarFileType.uftDirectory: ch = (char)0x35; break;
                case TSBTarFileType.uftFIFOSpecial: ch = (char)0x36; break;
                default: ch = (char)0x30; break;
            }
            FType = ch;
        }

        protected bool GetSUID()
        {
            // Any nonzero result of the mask counts as set. Only bit 0x1000 is tested and no other
            // bits are examined.
            return ((FMode & 0x1000u) > 0);
        }

        /// <summary>
        /// Setting uses OR and clearing uses AND with the complement, so all other mode bits keep
        /// their values. The other flag setters below follow the same pattern.
        /// </summary>
        protected void SetSUID(bool Value)
        {
            if (Value)
                FMode = FMode | 0x1000u;
            else
                FMode = FMode & (~0x1000u);
        }

        protected bool GetSGID()
        {
            return ((FMode & 0x800u) > 0);
        }

        protected void SetSGID(bool Value)
        {
            if (Value)
                FMode = FMode | 0x800u;
            else
                FMode = FMode & (~0x800u);
        }

        protected bool GetOwnerRead()
        {
            return ((FMode & 0x200u) > 0);
        }

        /// <summary>
        /// Worked example: with FMode 0x3C0, SetOwnerRead(false) computes 0x3C0 &amp; ~0x200, which
        /// gives 0x1C0.
        /// </summary>
        protected void SetOwnerRead(bool Value)
        {
            if (Value)
                FMode = FMode | 0x200u;
            else
                FMode = FMode & (~0x200u);
        }

        protected bool GetOwnerWrite()
        {
            return ((FMode & 0x100u) > 0);
        }

        protected void SetOwnerWrite(bool Value)
        {
            if (Value)
                FMode = FMode | 0x100u;
            else
                FMode = FMode & (~0x100u);
        }

        protected bool GetOwnerExecute()
        {
            return ((FMode & 0x80u) > 0);
        }

        protected void SetOwnerExecute(bool Value)
        {
            if (Value)
                FMode = FMode | 0x80u;
            else
                FMode = FMode & (~0x80u);
        }

        protected bool GetGroupRead()
        {
            return ((FMode & 0x40u) > 0);
        }

        protected void SetGroupRead(bool Value)
        {
            if (Value)
                FMode = FMode | 0x40u;
            else
                FMode = FMode & (~0x40u);
        }

        protected bool GetGroupWrite()
        {
            return ((FMode & 0x20u) > 0);
        }

        protected void SetGroupWrite(bool Value)
        {
            if (Value)
                FMode = FMode | 0x20u;
            else
                FMode = FMode & (~0x20u);
        }

        protected bool GetGroupExecute()
        {
            return ((FMode & 0x10u) > 0);
        }

        protected void SetGroupExecute(bool Value)
        {
            if (Value)
                FMode = FMode | 0x10u;
            else
                FMode = FMode & (~0x10u);
        }

        protected bool GetOtherRead()
        {
            return ((FMode & 0x8u) > 0);
        }

        protected void SetOtherRead(bool Value)
        {
            if (Value)
                FMode = FMode | 0x8u;
            else
                FMode = FMode & (~0x8u);
        }

        protected bool GetOtherWrite()
        {
            return ((FMode & 0x4u) > 0);
        }

        protected void SetOtherWrite(bool Value)
        {
            if (Value)
                FMode = FMode | 0x4u;
            else
                FMode = FMode & (~0x4u);
        }

        protected bool GetOtherExecute()
        {
            return ((FMode & 0x2u) > 0);
        }

        protected void SetOtherExecute(bool Value)
        {
            if (Value)
                FMode = FMode | 0x2u;
            else
                FMode = FMode & (~0x2u);
        }

        /// <summary>
        /// Assigning a time always marks it available. Clearing the flag afterwards through
        /// ModifyTimeAvailable leaves the stored time in place but flags it as not available.
        /// </summary>
        protected void SetModifyTime(DateTime Value)
        {
            FModifyTime = Value;
            FModifyTimeAvailable = true;
        }

        /// <summary>
        /// Sets the shared availability flag, which GID also relies on.
        /// </summary>
        protected void SetUID(uint Value)
        {
            FUID = Value;
            FUIDAndGIDAvailable = true;
        }

        protected void SetGID(uint Value)
        {
            FGID = Value;
            FUIDAndGIDAvailable = true;
        }

        /// <summary>
        /// Defaults describe a regular file with mode 0 and empty strings. ModifyTime is preset to
        /// the current time, local or UTC according to the global setting, while its availability
        /// flag stays false.
        /// </summary>
        public TElTarFileAttributes()
            : base()
        {
            FSize = 0;
            FModifyTimeAvailable = false;

            // The global UTC switch is read at construction time, so changing it later does not
            // affect attributes that already exist.
            if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
                FModifyTime = SBUtils.__Global.DateTimeNow();
            else
                FModifyTime = SBUtils.__Global.DateTimeUtcNow();

            FLinkName = "";
            FType = (char)0x30;
            FMode = 0;
            FUIDAndGIDAvailable = false;
            FUID = 0;
            FGID = 0;
            FHasUStar = false;
            FUName = "";
            FGName = "";
            FDevMajor = "";
            FDevMinor = "";
            FPrefix = "";
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Copies every field, including the raw type code and both availability flags. The type
        /// test can fail only when Source is null, in which case EElTarError is thrown.
        /// </summary>
        public void Assign(TElTarFileAttributes Source)
        {
            if (!(Source is TElTarFileAttributes))
                throw new EElTarError("Invalid type cast");
            FSize = Source.FSize;
            FModifyTimeAvailable = Source.FModifyTimeAvailable;
            FModifyTime = Source.FModifyTime;
            FType = Source.FType;
            FLinkName = Source.FLinkName;
            FMode = Source.FMode;
            FUIDAndGIDAvailable = Source.FUIDAndGIDAvailable;
            FUID = Source.FUID;
            FGID = Source.FGID;
            FHasUStar = Source.FHasUStar;
            FUName = Source.FUName;
            FGName = Source.FGName;
            FDevMajor = Source.FDevMajor;
            FDevMinor = Source.FDevMinor;
            FPrefix = Source.FPrefix;
        }

        /// <summary>
        /// Delegates to Dest.Assign(this), so the field-copy logic lives in one place. A null Dest
        /// raises EElTarError.
        /// </summary>
        public void AssignTo(TElTarFileAttributes Dest)
        {
            if (!(Dest is TElTarFileAttributes))
                throw new EElTarError("Invalid type cast");
            Dest.Assign(this);
        }

        /// <summary>
        /// Writing Mode replaces every flag bit at once, including SUID and SGID.
        /// </summary>
        public uint Mode
        {
            get { return FMode; }
            set { FMode = value; }
        }

        public ulong FileSize
        {
            get { return FSize; }
            set { FSize = value; }
        }

        public TSBTarFileType FileType
        {
            get { return GetFileType(); }
            set { SetFileType(value); }
        }

        /// <summary>
        /// Raw access that bypasses the enum mapping. It accepts any character, including codes
        /// that FileType reports as a regular file.
        /// </summary>
        public char FileTypeCode
        {
            get { return FType; }
            set { FType = value; }
        }

        /// <summary>
        /// Can be set independently of ModifyTime. Whichever of the two setters runs last decides
        /// the final state of the flag.
        /// </summary>
        public bool ModifyTimeAvailable
        {
            get { return FModifyTimeAvailable; }
            set { FModifyTimeAvailable = value; }
        }

        public DateTime ModifyTime
        {
            get { return FModifyTime; }
            set { SetModifyTime(value); }
        }

        public String LinkName
        {
            get { return FLinkName; }
            set { FLinkName = value; }
        }

        public bool SUID
        {
            get { return GetSUID(); }
            set { SetSUID(value); }
        }

        public bool SGID
        {
            get { return GetSGID(); }
            set { SetSGID(value); }
        }

        public bool OwnerRead
        {
            get { return GetOwnerRead(); }
            set { SetOwnerRead(value); }
        }

        public bool OwnerWrite
        {
            get { return GetOwnerWrite(); }
            set { SetOwnerWrite(value); }
        }

        public bool OwnerExecute
        {
            get { return GetOwnerExecute(); }
            set { SetOwnerExecute(value); }
        }

        public bool GroupRead
        {
            get { return GetGroupRead(); }
            set { SetGroupRead(value); }
        }

        public bool GroupWrite
        {
            get { return GetGroupWrite(); }
            set { SetGroupWrite(value); }
        }

        public bool GroupExecute
        {
            get { return GetGroupExecute(); }
            set { SetGroupExecute(value); }
        }

        public bool OtherRead
        {
            get { return GetOtherRead(); }
            set { SetOtherRead(value); }
        }

        public bool OtherWrite
        {
            get { return GetOtherWrite(); }
            set { SetOtherWrite(value); }
        }

        public bool OtherExecute
        {
            get { return GetOtherExecute(); }
            set { SetOtherExecute(value); }
        }

        public bool UIDAndGIDAvailable
        {
            get { return FUIDAndGIDAvailable; }
            set { FUIDAndGIDAvailable = value; }
        }

        public uint UID
        {
            get { return FUID; }
            set { SetUID(value); }
        }

        /// <summary>
        /// Writing GID also marks UID as available, since both share one flag.
        /// </summary>
        public uint GID
        {
            get { return FGID; }
            set { SetGID(value); }
        }

        public bool HasUStar
        {
            get { return FHasUStar; }
            set { FHasUStar = value; }
        }

        public String UName
        {
            get { return FUName; }
            set { FUName = value; }
        }

        public String GName
        {
            get { return FGName; }
            set { FGName = value; }
        }

        public String DevMajor
        {
            get { return FDevMajor; }
            set { FDevMajor = value; }
        }

        public String DevMinor
        {
            get { return FDevMinor; }
            set { FDevMinor = value; }
        }

        public String Prefix
        {
            get { return FPrefix; }
            set { FPrefix = value; }
        }
    }

    /// <summary>
    /// Orders entries for sorting. Entries flagged FAlreadyCompressed come before those that are
    /// not.
    /// </summary>
    class TElTarArchiveDirectoryEntryComparer : System.Collections.IComparer
    {
        /// <summary>
        /// Both items are cast with as and then dereferenced, so each must be a
        /// TElTarArchiveDirectoryEntry.
        /// </summary>
        public int Compare(object Item1, object Item2)
        {
            TElTarArchiveDirectoryEntry entry1 = Item1 as TElTarArchiveDirectoryEntry;
            TElTarArchiveDirectoryEntry entry2 = Item2 as TElTarArchiveDirectoryEntry;
            int Result;
            // Checks whether exactly one of the two entries is flagged FAlreadyCompressed. If so,
            // the flagged one sorts first.
            if ((entry1.FAlreadyCompressed) && (!entry2.FAlreadyCompressed))
                Result = -1;
            else
                if ((!entry1.FAlreadyCompressed) && (entry2.FAlreadyCompressed))
                    Result = 1;
                else
                    if ((!entry1.FAlreadyCompressed) && (!entry2.FAlreadyCompressed))
                        Result = 0;

                    else if (entry1.LocalHeaderOffset < entry2.LocalHeaderOffset)
                            Result = -1;
                        else
                            if (entry1.LocalHeaderOffset > entry2.LocalHeaderOffset)
                                Result = 1;
                            else
                                Result = 0;
            return Result;
        }
    }

    /// <summary>
    /// Pass-through processing unit for tar data. Blocks are forwarded to the output without being
    /// transformed.
    /// </summary>
    [ComVisible(true)]
    public class TElTarProcessingUnit : TElArcProcessingUnit
    {
        /// <summary>
        /// Reference to the entry currently being processed. Destroy only drops this reference and
        /// does not destroy the entry.
        /// </summary>
        protected TElTarArchiveDirectoryEntry FProcessingEntry;

        public TElTarProcessingUnit()
            : base()
        {
            FProcessingEntry = null;
        }

        public override void Destroy()
        {
            // The reference is cleared before base.Destroy runs, so the entry is not destroyed
            // through this unit.
            FProcessingEntry = null;
            base.Destroy();
        }

        /// <summary>
        /// Adds no tar-specific setup and defers entirely to the base class.
        /// </summary>
        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
        }

        /// <summary>
        /// Emits Size bytes starting at Index exactly as received. Size is not changed, so the
        /// caller sees every byte as consumed.
        /// </summary>
        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            DoOutputData(Buffer, Index, Size);
        }

        /// <summary>
        /// Adds no tar-specific flushing and defers entirely to the base class.
        /// </summary>
        public override void FinalizeProcessing()
        {
            base.FinalizeProcessing();
        }

        /// <summary>
        /// Set by the caller to point the unit at an entry. None of this unit's shown methods read
        /// the value.
        /// </summary>
        public TElTarArchiveDirectoryEntry ProcessingEntry
        {
            get { return FProcessingEntry; }
            set { FProcessingEntry = value; }
        }
    }
  
}
