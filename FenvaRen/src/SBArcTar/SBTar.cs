/*
 * Copies byte ranges between streams and models one node of a tar archive's entry tree. Each node
 * parses a tar header's octal text fields into attributes, and can write them back as a 512-byte
 * header block. Each node keeps its children in the inherited list plus two dictionaries, one
 * keyed by the exact trimmed name and one by its lowercased form. The path methods take a path's
 * first component, look up or create that directory child, and recurse on the rest. Setting
 * FileName re-keys the node in its parent's dictionaries, so FParent must be assigned before
 * FileName. Additions and removals are reported to the owning reader.
 */
using System;
using System.IO;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBArcBase;
using SBTarEntities;
using SBStrUtils;
using SBUtils;
using SBConstants;
using SBDictionary;
using System.Collections.Generic;
using SBTarUtils;

namespace SBArcTar
{
    [ComVisible(true)]
    public class __Global
    {
        /// <summary>
        /// Event codes run from 0x1001 to 0x1006, and the action codes below reuse 0x1001 to
        /// 0x1004, so a value only has meaning once it is known whether it is an event or an
        /// action.
        /// </summary>
        public const int TAR_EVENT_EXTRACTION_FAILED = 0x00001001;
        public const int TAR_EVENT_FILE_ALREADY_EXISTS = 0x00001002;
        public const int TAR_EVENT_CANNOT_CREATE_FILE = 0x00001003;
        public const int TAR_EVENT_DIR_ALREADY_EXISTS = 0x00001004;
        public const int TAR_EVENT_FILE_ALREADY_ADDED = 0x00001005;
        public const int TAR_EVENT_CRC_MISMATCH = 0x00001006;
        public const int TAR_ACTION_IGNORE = 0x00001001;
        public const int TAR_ACTION_ABORT = 0x00001002;
        public const int TAR_ACTION_RETRY = 0x00001003;
        public const int TAR_ACTION_SKIP = 0x00001004;
        /// <summary>
        /// Copies Size bytes from SourcePosition in Source to DestPosition in Dest in chunks of at
        /// most 256 KiB. When both are the same stream and the ranges may overlap, it picks a copy
        /// direction that never overwrites bytes it has not yet read, in the same way as memmove.
        /// </summary>
        internal static void CopyStreamPart(Stream Source, long SourcePosition, Stream Dest, long DestPosition, long Size)
        {
            
            byte[] Buffer = null;
            
            int Count = 0;
            // One 262144-byte buffer is reused for every chunk, so each Count below fits in an
            // int.
            SBUtils.Unit.SetLength(ref Buffer, 256*1024);
            // A reference comparison decides the overlap handling, so two different Stream objects
            // over the same storage take the plain sequential path.
            if (object.ReferenceEquals(Source, Dest))
            {
                // When the source lies after the destination, copying front to back is safe,
                // because each write lands on bytes that have already been read.
                if (SourcePosition > DestPosition)
                {
                    while (Size > 0)
                    {
                        
                        // The chunk size is the smaller of the remaining Size and the buffer
                        // length, so the cast to int cannot overflow.
                        Count = (int)SBUtils.Unit.Min(Size, 256*1024);
                        // Both streams are the same object, so each chunk must seek again before
                        // reading and again before writing.
                        Source.Seek(SourcePosition, SeekOrigin.Begin);
                        Count = Source.Read(Buffer, 0, Count);
                        Dest.Seek(DestPosition, SeekOrigin.Begin);
                        Dest.Write(Buffer, 0, Count);
                        Size -= Count;
                        SourcePosition += Count;
                        DestPosition += Count;
                        // A zero-byte read means the source ended early, and breaking here stops
                        // the loop from spinning forever with Size still positive.
                        if (Count == 0)
                            break;
                    }
                }
                else
                {
                    // If the positions are equal nothing is copied. If the source lies before the
                    // destination, the copy runs back to front.
                    if (SourcePosition < DestPosition)
                    {
                        // Both positions move to the end of their ranges, and each chunk is taken
                        // from just below them. For example, with Source 0, Dest 100 and Size 300,
                        // the first chunk reads 0..299 and writes 100..399, so no unread byte is
                        // clobbered.
                        SourcePosition += Size;
                        DestPosition += Size;
                        while (Size > 0)
                        {
                            
                            Count = (int)SBUtils.Unit.Min(Size, 256*1024);
                            Source.Seek(SourcePosition - Count, SeekOrigin.Begin);
                            Count = Source.Read(Buffer, 0, Count);
                            Dest.Seek(DestPosition - Count, SeekOrigin.Begin);
                            Dest.Write(Buffer, 0, Count);
                            SourcePosition -= Count;
                            DestPosition -= Count;
                            Size -= Count;
                            // This stops on a zero-byte read, just as in the forward loop.
                            if (Count == 0)
                                break;
                        }
                    }
                }
            }
            else
            {
                // Separate streams need only one seek each, and then reads and writes simply
                // advance both positions.
                Source.Seek(SourcePosition, SeekOrigin.Begin);
                Dest.Seek(DestPosition, SeekOrigin.Begin);
                while (Size > 0)
                {
                    
                    Count = (int)SBUtils.Unit.Min(Size, 256*1024);
                    Count = Source.Read(Buffer, 0, Count);
                    Dest.Write(Buffer, 0, Count);
                    Size -= Count;
                    if (Count == 0)
                        break;
                }
            }
        }
    } // class __Global
    
    /// <summary>
    /// Exposes the members of __Global under the name Unit, matching the SBUtils.Unit and
    /// SBTarUtils.Unit style of access used throughout.
    /// </summary>
    [ComVisible(true)]
    public class Unit : __Global
    {
    } // class Unit
    
    /// <summary>
    /// An archive entry, which can be a file or a directory, built from or written to a tar header.
    /// Directory entries own child entries and can look them up by name with or without case
    /// sensitivity.
    /// </summary>
    [ComVisible(true)]
    public class TElTarArchiveDirectoryEntry : TElArchiveDirectoryEntry
    {
        /// <summary>
        /// Holds every header-derived value: mode, ids, size, time, type flag, link name and the
        /// ustar strings.
        /// </summary>
        protected internal TElTarFileAttributes FAttributes;
        protected internal string FExtractionPath;
        protected internal Stream FExtractionStream;
        protected internal Stream FInputStream;
        protected internal bool FProcess;
        protected internal bool FAlreadyCompressed;
        protected internal ulong FCompressedSize;
        /// <summary>
        /// The full name written into the header: the parent path joined with the last component,
        /// passed through PathReverseSlashes, with a trailing "/" for directories. Only SetFileName
        /// keeps it current.
        /// </summary>
        protected internal string FFileName;
        /// <summary>
        /// The trimmed last path component. It is returned as FileName and used as the key in the
        /// parent's dictionaries.
        /// </summary>
        protected internal string FFileNameLastComponent;
        protected internal long FLocalHeaderOffset;
        /// <summary>
        /// The checksum as read from a header. SaveHeaderToStream computes its own and leaves this
        /// field unchanged.
        /// </summary>
        protected internal uint FCheckSum;
        /// <summary>
        /// Maps each exact child name to its child entry. FEntriesDictNoCase maps the same children
        /// under lowercased names.
        /// </summary>
        protected internal TElDictionary FEntriesDict;
        protected internal TElDictionary FEntriesDictNoCase;
        /// <summary>
        /// Fills the attributes from a parsed header. Each numeric field is octal ASCII, turned
        /// into a string, trimmed and converted by Oct2Dec, so a mode field of "0000644" becomes
        /// 420.
        /// </summary>
        protected internal void LoadFromTarFileHeader(TElTarFileHeader Header)
        {
            FLocalHeaderOffset = Header.LocalHeaderOffset;
            FAttributes.Mode = (uint)SBTarUtils.Unit.Oct2Dec(SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(Header.Base.Mode)));
            FAttributes.UID = (uint)SBTarUtils.Unit.Oct2Dec(SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(SBTarUtils.Unit.TruncArray(Header.Base.UID))));
            FAttributes.GID = (uint)SBTarUtils.Unit.Oct2Dec(SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(SBTarUtils.Unit.TruncArray(Header.Base.GID))));
            // UID and GID count as present only when at least one of them is nonzero, so an entry
            // owned by uid 0 and gid 0 reads as having no ids.
            if (FAttributes.UID != 0 || FAttributes.GID != 0)
                FAttributes.UIDAndGIDAvailable = true;
            FAttributes.FileSize = (ulong)SBTarUtils.Unit.Oct2Dec(SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(SBTarUtils.Unit.TruncArray(Header.Base.Size))));
            // The time field holds Unix seconds in octal and is converted to a DateTime.
            FAttributes.ModifyTime = SBUtils.Unit.UnixTimeToDateTime(SBTarUtils.Unit.Oct2Dec(SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(SBTarUtils.Unit.TruncArray(Header.Base.MTime)))));
            FCheckSum = (uint)SBTarUtils.Unit.Oct2Dec(SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(Header.Base.CheckSum)));
            // Only the first byte of the type flag is kept, as a character code.
            FAttributes.FileTypeCode = (char)Header.Base.TypeFlag[0];
            FAttributes.LinkName = SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(SBTarUtils.Unit.TruncArray(Header.Base.LinkName)));
            // The ustar-only strings are read only when the header carries that extension;
            // otherwise they keep their previous values.
            if (Header.HasUStar)
            {
                FAttributes.HasUStar = true;
                FAttributes.UName = SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(SBTarUtils.Unit.TruncArray(Header.UStar.UName)));
                FAttributes.GName = SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(SBTarUtils.Unit.TruncArray(Header.UStar.GName)));
                FAttributes.DevMajor = SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(SBTarUtils.Unit.TruncArray(Header.UStar.DevMajor)));
                FAttributes.DevMinor = SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(SBTarUtils.Unit.TruncArray(Header.UStar.DevMinor)));
                FAttributes.Prefix = SBStrUtils.Unit.StringTrim(SBUtils.Unit.StringOfBytes(SBTarUtils.Unit.TruncArray(Header.UStar.Prefix)));
            }
        }
        
        /// <summary>
        /// Serializes the attributes into a 512-byte tar header block at the stream's current
        /// position. The block is a 257-byte base part followed by a 243-byte ustar part. It
        /// returns true only if the stream position advanced by exactly 512 bytes.
        /// </summary>
        protected internal bool SaveHeaderToStream(Stream Stream)
        {
            
            byte[] Buffer = null;
            byte[] Buf0 = null;
            byte[] Buf1 = SBUtils.Unit.EmptyArray();
            
            string S = "";
            
            bool Result = false;
            TElTarFileHeader Header = new TElTarFileHeader();
            TElBaseTarHeader Base = new TElBaseTarHeader();
            TElUStarTarHeader UStar = new TElUStarTarHeader();
            try
            {
                // Starting from a zero-filled 257-byte buffer leaves every field not set below as
                // zero bytes.
                SBUtils.Unit.SetLength(ref Buffer, 257);
                Base.LoadFromBuffer(Buffer);
                // The name bytes come from the owner's FilenameToBytes, so the owner must be a
                // TElTarWriter here.
                Base.Name = (FOwner as TElTarWriter).FilenameToBytes(FFileName);
                // Numeric fields are written as fixed-width octal followed by a NUL. Here that is
                // 7 digits plus NUL in 8 bytes, so mode 420 becomes "0000644\0".
                S = SBTarUtils.Unit.Dec2Oct((long)FAttributes.Mode, 7) + (char)(0);
                SBUtils.Unit.SetLength(ref Buf1, 8);
                SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(S), 0, Buf1, 0, 8);
                Base.Mode = Buf1;
                S = SBTarUtils.Unit.Dec2Oct((long)FAttributes.UID, 7) + (char)(0);
                SBUtils.Unit.SetLength(ref Buf1, 8);
                SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(S), 0, Buf1, 0, 8);
                Base.UID = Buf1;
                S = SBTarUtils.Unit.Dec2Oct((long)FAttributes.GID, 7) + (char)(0);
                SBUtils.Unit.SetLength(ref Buf1, 8);
                SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(S), 0, Buf1, 0, 8);
                Base.GID = Buf1;
                // Size and mtime use 11 octal digits plus a NUL in 12-byte fields. Eleven octal
                // digits hold values up to 8^11 - 1, about 8 GiB for a size.
                S = SBTarUtils.Unit.Dec2Oct((long)FAttributes.FileSize, 11) + (char)(0);
                SBUtils.Unit.SetLength(ref Buf1, 12);
                SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(S), 0, Buf1, 0, 12);
                Base.Size = Buf1;
                S = SBTarUtils.Unit.Dec2Oct(SBUtils.Unit.DateTimeToUnixTime(FAttributes.ModifyTime), 11) + (char)(0);
                SBUtils.Unit.SetLength(ref Buf1, 12);
                SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(S), 0, Buf1, 0, 12);
                Base.MTime = Buf1;
                // The link name is cut to at most 99 characters, one less than the 100-byte tar
                // field, so a terminating zero byte remains. A null link name gives an empty
                // field.
                SBUtils.Unit.SetLength(ref Buf1, (int)SBUtils.Unit.Min(99, ((FAttributes.LinkName!=null)?(FAttributes.LinkName.Length):0)));
                SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(FAttributes.LinkName), 0, Buf1, 0, (int)SBUtils.Unit.Min(99, ((FAttributes.LinkName!=null)?(FAttributes.LinkName.Length):0)));
                Base.LinkName = Buf1;
                Base.TypeFlag[0] = (byte)FAttributes.FileTypeCode;
                // The header copy used for the checksum receives the base fields before any
                // checksum is stored into Base.
                Header.Base.Assign(Base);
                if (FAttributes.HasUStar)
                {
                    SBUtils.Unit.SetLength(ref Buffer, 243);
                    UStar.LoadFromBuffer(Buffer);
                    SBUtils.Unit.SetLength(ref Buf1, 8);
                    // "ustar", two spaces and a NUL fill the 6-byte magic and 2-byte version
                    // fields together, the GNU tar form of the marker.
                    SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString("ustar  " + (char)(0)), 0, Buf1, 0, 8);
                    UStar.Magic = Buf1;
                    // User and group names are capped at 31 characters for their 32-byte fields.
                    // The device numbers are capped at 7 for 8 bytes, and the prefix at 154 for
                    // 155.
                    SBUtils.Unit.SetLength(ref Buf1, (int)SBUtils.Unit.Min(31, ((FAttributes.UName!=null)?(FAttributes.UName.Length):0)));
                    SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(FAttributes.UName), 0, Buf1, 0, (int)SBUtils.Unit.Min(31, ((FAttributes.UName!=null)?(FAttributes.UName.Length):0)));
                    UStar.UName = Buf1;
                    SBUtils.Unit.SetLength(ref Buf1, (int)SBUtils.Unit.Min(31, ((FAttributes.GName!=null)?(FAttributes.GName.Length):0)));
                    SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(FAttributes.GName), 0, Buf1, 0, (int)SBUtils.Unit.Min(31, ((FAttributes.GName!=null)?(FAttributes.GName.Length):0)));
                    UStar.GName = Buf1;
                    SBUtils.Unit.SetLength(ref Buf1, (int)SBUtils.Unit.Min(7, ((FAttributes.DevMajor!=null)?(FAttributes.DevMajor.Length):0)));
                    SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(FAttributes.DevMajor), 0, Buf1, 0, (int)SBUtils.Unit.Min(7, ((FAttributes.DevMajor!=null)?(FAttributes.DevMajor.Length):0)));
                    UStar.DevMajor = Buf1;
                    SBUtils.Unit.SetLength(ref Buf1, (int)SBUtils.Unit.Min(7, ((FAttributes.DevMinor!=null)?(FAttributes.DevMinor.Length):0)));
                    SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(FAttributes.DevMinor), 0, Buf1, 0, (int)SBUtils.Unit.Min(7, ((FAttributes.DevMinor!=null)?(FAttributes.DevMinor.Length):0)));
                    UStar.DevMinor = Buf1;
                    SBUtils.Unit.SetLength(ref Buf1, (int)SBUtils.Unit.Min(154, ((FAttributes.Prefix!=null)?(FAttributes.Prefix.Length):0)));
                    SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(FAttributes.Prefix), 0, Buf1, 0, (int)SBUtils.Unit.Min(154, ((FAttributes.Prefix!=null)?(FAttributes.Prefix.Length):0)));
                    UStar.Prefix = Buf1;
                    Header.HasUStar = true;
                    Header.UStar = new TElUStarTarHeader();
                    Header.UStar.Assign(UStar);
                } // if
                // The checksum is stored as 6 octal digits, then a NUL, then a space, in 8 bytes.
                // A sum of 4660, for example, becomes "011064\0 ".
                long checkSum = Header.CalculateCheckSum();
                S = SBTarUtils.Unit.Dec2Oct(checkSum, 6) + (char)(0) + " ";
                SBUtils.Unit.SetLength(ref Buf1, 8);
                SBUtils.Unit.SBMove(SBUtils.Unit.BytesOfString(S), 0, Buf1, 0, 8);
                Base.CheckSum = Buf1;
                SBUtils.Unit.SetLength(ref Buf0, 512);
                // The two parts are copied back to back into the 512-byte block: the base part at
                // offset 0 and the ustar part at offset 257.
                Buffer = Base.SaveToBuffer();
                SBUtils.Unit.SBMove(Buffer, 0, Buf0, 0, 257);
                Buffer = UStar.SaveToBuffer();
                SBUtils.Unit.SBMove(Buffer, 0, Buf0, 257, 243);
                // Success is judged by how far Position moved, so the target stream must report
                // its position.
                long size = Stream.Position;
                Stream.Write(Buf0, 0, 512);
                size = Stream.Position - size;
                if (size == 512)
                    Result = true;
            }
            finally
            {
                // The three temporary header objects are freed even when a step above throws.
                object TempBase = Base;
                SBUtils.Unit.FreeAndNil(ref TempBase);
                Base = (TElBaseTarHeader)TempBase;
                object TempUStar = UStar;
                SBUtils.Unit.FreeAndNil(ref TempUStar);
                UStar = (TElUStarTarHeader)TempUStar;
                object TempHeader = Header;
                SBUtils.Unit.FreeAndNil(ref TempHeader);
                Header = (TElTarFileHeader)TempHeader;
            } // try-finally
            return Result;
        }
        
        /// <summary>
        /// Builds the path recursively from the root down. An entry with no parent returns just its
        /// own name.
        /// </summary>
        protected internal string GetPath()
        {
            string Result;
            if (Parent !=null)
            {
                Result = SBStrUtils.Unit.PathConcatenate(Parent.Path, FileName);
            }
            else
            {
                Result = FileName;
            }
            return Result;
        }
        
        protected internal override string GetFileName()
        {
            return FFileNameLastComponent;
        }
        
        /// <summary>
        /// Renames the entry. The old name is removed from both parent dictionaries, the new
        /// trimmed name is inserted, and FFileName is rebuilt. An empty name is never registered,
        /// and an entry whose FParent is still null is not registered at all.
        /// </summary>
        protected internal override void SetFileName(string Value)
        {
            if ((Parent != null) && ((FFileNameLastComponent != null)? (FFileNameLastComponent.Length) : 0) > 0)
            {
                // The old key must be removed before FFileNameLastComponent changes, because
                // afterwards the old key can no longer be computed.
                Parent.FEntriesDict.Remove(FFileNameLastComponent);
                Parent.FEntriesDictNoCase.Remove(SBStrUtils.Unit.StringToLower(FFileNameLastComponent));
            }
            FFileNameLastComponent = SBStrUtils.Unit.ZipPathTrim(Value);
            if ((Parent != null) && ((FFileNameLastComponent != null)? (FFileNameLastComponent.Length) : 0) > 0)
            {
                Parent.FEntriesDict.SetItem(FFileNameLastComponent, this);
                Parent.FEntriesDictNoCase.SetItem(SBStrUtils.Unit.StringToLower(FFileNameLastComponent), this);
            }
            string S;
            if (Parent != null)
            {
                S = SBStrUtils.Unit.PathReverseSlashes(SBStrUtils.Unit.PathConcatenate(Parent.Path, FFileNameLastComponent));
            }
            else
            {
                S = FFileNameLastComponent;
            }
            // Directories get a trailing slash in FFileName, which is how the written header marks
            // them by name.
            if (IsDirectory)
            {
                S+="/";
            }
            FFileName = S;
        }
        
        protected internal override ulong GetFileSize()
        {
            return FAttributes.FileSize;
        }
        
        protected internal override void SetFileSize(ulong Value)
        {
            FAttributes.FileSize = Value;
        }
        
        protected internal override bool GetIsDirectory()
        {
            return FIsDirectory;
        }
        
        /// <summary>
        /// Toggling the directory flag re-runs the FileName setter, so FFileName gains or loses its
        /// trailing "/". The name is read before the flag flips so that the same component is
        /// reassigned.
        /// </summary>
        protected internal override void SetIsDirectory(bool Value)
        {
            if (Value != IsDirectory)
            {
                string S = FileName;
                FIsDirectory = Value;
                FileName = S;
            }
        }
        
        protected internal override DateTime GetFileDateModified()
        {
            return FAttributes.ModifyTime;
        }
        
        protected internal override void SetFileDateModified(DateTime Value)
        {
            FAttributes.ModifyTime = Value;
        }
        
        protected internal override ulong GetCompressedSize()
        {
            return FCompressedSize;
        }
        
        /// <summary>
        /// A tar header stores only one timestamp, so the created and accessed dates both read and
        /// write ModifyTime. Setting any of the three dates overwrites the other two.
        /// </summary>
        protected internal override DateTime GetFileDateCreated()
        {
            return FAttributes.ModifyTime;
        }
        
        protected internal override DateTime GetFileDateAccessed()
        {
            return FAttributes.ModifyTime;
        }
        
        protected internal override void SetCompressedSize(ulong Value)
        {
            FCompressedSize = Value;
        }
        
        protected internal override void SetFileDateCreated(DateTime Value)
        {
            FAttributes.ModifyTime = Value;
        }
        
        protected internal override void SetFileDateAccessed(DateTime Value)
        {
            FAttributes.ModifyTime = Value;
        }
        
        /// <summary>
        /// Returns null when there is no parent or when the parent is not a tar entry.
        /// </summary>
        protected internal TElTarArchiveDirectoryEntry GetParent()
        {
            return FParent as TElTarArchiveDirectoryEntry;
        }
        
        protected internal TElTarArchiveDirectoryEntry GetEntries(int Index)
        {
            return InternalGetEntries(Index) as TElTarArchiveDirectoryEntry;
        }
        
        public TElTarArchiveDirectoryEntry() : this(null)
        {
        }
        
        /// <summary>
        /// Rejects any owner that is not a TElTarReader, because the add and remove methods cast
        /// the owner to that type to raise events.
        /// </summary>
        public TElTarArchiveDirectoryEntry(TElBaseArchive Owner)
			: base(Owner)
        {
            if (!(Owner is TElTarReader))
                throw new EElTarFatalError("Invalid class owner");
            FExtractionPath = "";
            FExtractionStream = null;
            FInputStream = null;
            FAttributes = new TElTarFileAttributes();
            // New entries are marked for processing by default.
            FProcess = true;
            FAlreadyCompressed = false;
            FFileName = "";
            FFileNameLastComponent = "";
            FEntriesDict = new TElDictionary();
            FEntriesDictNoCase = new TElDictionary();
        }
        
        /// <summary>
        /// Children are cleared first, which frees them and their input streams, before this entry
        /// releases its own dictionaries and attributes.
        /// </summary>
        public override void Destroy()
        {
            ClearEntries();
            object TempFEntriesDict = FEntriesDict;
            SBUtils.Unit.FreeAndNil(ref TempFEntriesDict);
            FEntriesDict = (TElDictionary)TempFEntriesDict;
            object TempFEntriesDictNoCase = FEntriesDictNoCase;
            SBUtils.Unit.FreeAndNil(ref TempFEntriesDictNoCase);
            FEntriesDictNoCase = (TElDictionary)TempFEntriesDictNoCase;
            object TempFAttributes = FAttributes;
            SBUtils.Unit.FreeAndNil(ref TempFAttributes);
            FAttributes = (TElTarFileAttributes)TempFAttributes;
            SBUtils.Unit.ReleaseString(ref FExtractionPath);
            SBUtils.Unit.ReleaseString(ref FFileName);
            SBUtils.Unit.ReleaseString(ref FFileNameLastComponent);
            FExtractionStream = null;
            FInputStream = null;
            base.Destroy();
        }
        
        public void Clear()
        {
            ClearEntries();
        }
        
        /// <summary>
        /// Finds or creates the entry for APath below this directory, creating missing intermediate
        /// directories and reporting each new entry to the owner. It returns null when called on a
        /// non-directory. A path that already resolves returns the existing entry, so adding the
        /// same path twice yields one entry.
        /// </summary>
        public TElTarArchiveDirectoryEntry AddEntry(string APath)
        {
            
            TElTarArchiveDirectoryEntry Result = null;
            
            string S = null;
            
            TElTarArchiveDirectoryEntry E = null;
            if (!IsDirectory)
                return Result;
            Result = EntryWithPath(APath);
            if (Result != null)
                return Result;
            S = SBStrUtils.Unit.ZipPathFirstComponent(APath);
            // An empty first component means APath is a single name, so a leaf is created here. It
            // is marked as a directory when PathIsDirectory says so.
            if ((S != null? S.Length : 0) == 0)
            {
                Result = new TElTarArchiveDirectoryEntry(FOwner);
                // FParent is set before FileName so that the FileName setter registers the new
                // entry in this entry's dictionaries.
                Result.FParent = this;
                Result.FileName = APath;
                if (SBStrUtils.Unit.PathIsDirectory(APath))
                {
                    Result.IsDirectory = true;
                }
                // This calls the inherited overload that puts the entry into the child list. The
                // dictionary keys are already set by the FileName setter.
                AddEntry(Result);
                (FOwner as TElTarReader).DoEntryAdded(Result);
            }
            else
            {
                E = EntryWithName(S);
                if (E == null)
                {
                    E = new TElTarArchiveDirectoryEntry(FOwner);
                    E.FParent = this;
                    E.FileName = S;
                    E.IsDirectory = true;
                    AddEntry(E);
                    (FOwner as TElTarReader).DoEntryAdded(E);
                } // if
                // The remaining path is resolved inside the intermediate directory, one component
                // per level of recursion.
                Result = E.AddEntry(SBStrUtils.Unit.PathCutFirstComponent(APath));
            }
            SBUtils.Unit.ReleaseString(ref S);
            return Result;
        }
        
        /// <summary>
        /// Like AddEntry, except that it does not look up the full path first, so the final
        /// component always becomes a new entry object. It also skips leading components that end
        /// with ':'.
        /// </summary>
        public TElTarArchiveDirectoryEntry AddNewEntry(string APath)
        {
            
            TElTarArchiveDirectoryEntry Result = null;
            
            string S = null;
            
            TElTarArchiveDirectoryEntry E = null;
            if (!IsDirectory)
                return Result;
            S = SBStrUtils.Unit.ZipPathFirstComponent(APath);
            if ((S != null? S.Length : 0) == 0)
            {
                Result = new TElTarArchiveDirectoryEntry(FOwner);
                Result.FParent = this;
                Result.FileName = APath;
                if (SBStrUtils.Unit.PathIsDirectory(APath))
                {
                    Result.IsDirectory = true;
                }
                AddEntry(Result);
                (FOwner as TElTarReader).DoEntryAdded(Result);
            }
            else
            {
                // S is non-empty here, so indexing its last character is safe.
                if (S[((S != null? S.Length : 0)) - 1] != ':')
                {
                    E = EntryWithName(S);
                    if (E == null)
                    {
                        E = new TElTarArchiveDirectoryEntry(FOwner);
                        E.FParent = this;
                        E.FileName = S;
                        E.IsDirectory = true;
                        AddEntry(E);
                        (FOwner as TElTarReader).DoEntryAdded(E);
                    } // if
                    Result = E.AddNewEntry(SBStrUtils.Unit.PathCutFirstComponent(APath));
                }
                else
                {
                    // A component ending with ':', such as a drive prefix, is dropped, and the
                    // rest of the path is added at this same level.
                    Result = AddNewEntry(SBStrUtils.Unit.PathCutFirstComponent(APath));
                }
            }
            SBUtils.Unit.ReleaseString(ref S);
            return Result;
        }
        
        /// <summary>
        /// Detaches a direct child. Its descendants are freed, the owner is notified, both name
        /// keys are removed, and the inherited list removal decides the result.
        /// </summary>
        public bool RemoveEntry(TElTarArchiveDirectoryEntry Entry)
        {
            Entry.ClearEntries();
            (FOwner as TElTarReader).DoEntryRemoved(Entry);
            FEntriesDict.Remove(Entry.FileName);
            FEntriesDictNoCase.Remove(SBStrUtils.Unit.StringToLower(Entry.FileName));
            return InternalRemoveEntry(Entry);
        }
        
        /// <summary>
        /// Removes the entry at APath with a case-sensitive match and returns false when no entry
        /// was found.
        /// </summary>
        public bool RemoveEntry(string APath)
        {
            return RemoveEntry(APath, true);
        }
        
        /// <summary>
        /// Walks APath component by component with the chosen case rule. It returns false if this
        /// entry is not a directory or if any component along the way is missing.
        /// </summary>
        public bool RemoveEntry(string APath, bool CaseSensitive)
        {
            
            bool Result = false;
            
            string S = null;
            
            TElTarArchiveDirectoryEntry En = null;
            if (!IsDirectory)
                return Result;
            S = SBStrUtils.Unit.ZipPathFirstComponent(APath);
            if ((S != null? S.Length : 0) == 0)
            {
                En = EntryWithName(APath, CaseSensitive);
                if (En != null)
                {
                    Result = RemoveEntry(En);
                }
            }
            else
            {
                En = EntryWithName(S, CaseSensitive);
                if (En != null)
                {
                    Result = En.RemoveEntry(SBStrUtils.Unit.PathCutFirstComponent(APath), CaseSensitive);
                }
            }
            SBUtils.Unit.ReleaseString(ref S);
            return Result;
        }
        
        /// <summary>
        /// Frees every child depth first. Each child's own children go first, then its InputStream,
        /// which the entry owns, and then the child itself. The owner is notified before the free,
        /// so it still sees a live entry. Finally the list and both dictionaries are emptied.
        /// </summary>
        protected internal override void ClearEntries()
        {
            
            TElTarArchiveDirectoryEntry Entry = null;
            // The inclusive upper bound is turned into an exclusive stop value below, so the
            // do-while runs once per child. With no children the loop is skipped entirely.
            int tempNeg1 = FEntries.Count - 1;
            int tempPos1 = 0;
            if (tempPos1 <= tempNeg1)
            {
                    tempNeg1++;
                    do
                    {
                        Entry = FEntries[tempPos1] as TElTarArchiveDirectoryEntry;
                        Entry.ClearEntries();
                        if (Entry.FInputStream != null)
                        {
                            object TempFInputStream = Entry.FInputStream;
                            SBUtils.Unit.FreeAndNil(ref TempFInputStream);
                            Entry.FInputStream = (Stream)TempFInputStream;
                        }
                        (FOwner as TElTarReader).DoEntryRemoved(Entry);
                        Entry.Free();
                        tempPos1++;
                    } while (tempPos1 != tempNeg1);
                }
            FEntries.Clear();
            FEntriesDict.Clear();
            FEntriesDictNoCase.Clear();
        }
        
        public TElTarArchiveDirectoryEntry EntryWithName(string AName)
        {
            return EntryWithName(AName, true);
        }
        
        /// <summary>
        /// Looks up a direct child by name and returns null on a miss or when this entry is not a
        /// directory. The name is trimmed with ZipPathTrim in the same way as in SetFileName, so
        /// lookup keys match stored keys.
        /// </summary>
        public TElTarArchiveDirectoryEntry EntryWithName(string AName, bool CaseSensitive)
        {
            
            TElTarArchiveDirectoryEntry Result = null;
            
            string AN = null;
            if (!IsDirectory)
                return Result;
            AN = SBStrUtils.Unit.ZipPathTrim(AName);
            try
            {
                if (CaseSensitive)
                {
                    Result = FEntriesDict.GetItem(AN) as TElTarArchiveDirectoryEntry;
                }
                else
                {
                    // A case-insensitive lookup lowercases the name and searches the second
                    // dictionary, which holds lowercased keys.
                    Result = FEntriesDictNoCase.GetItem(SBStrUtils.Unit.StringToLower(AN)) as TElTarArchiveDirectoryEntry;
                }
            }
            finally
            {
                SBUtils.Unit.ReleaseString(ref AN);
            }
            return Result;
        }
        
        public TElTarArchiveDirectoryEntry EntryWithPath(string APath)
        {
            return EntryWithPath(APath, true);
        }
        
        /// <summary>
        /// Resolves a multi-component path through nested directories with the chosen case rule. It
        /// returns null as soon as an intermediate component is missing.
        /// </summary>
        public TElTarArchiveDirectoryEntry EntryWithPath(string APath, bool CaseSensitive)
        {
            
            TElTarArchiveDirectoryEntry Result = null;
            
            string S = null;
            
            TElTarArchiveDirectoryEntry E = null;
            if (!IsDirectory)
                return Result;
            S = SBStrUtils.Unit.ZipPathFirstComponent(APath);
            if ((S != null? S.Length : 0) == 0)
            {
                Result = EntryWithName(APath, CaseSensitive);
            }
            else
            {
                E = EntryWithName(S, CaseSensitive);
                if (E == null)
                {
                    Result = null;
                }
                else
                {
                    Result = E.EntryWithPath(SBStrUtils.Unit.PathCutFirstComponent(APath), CaseSensitive);
                }
            }
            SBUtils.Unit.ReleaseString(ref S);
            return Result;
        }
        
        public TElTarArchiveDirectoryEntry Parent
        {
            get
            {
                
                TElTarArchiveDirectoryEntry Result = default(TElTarArchiveDirectoryEntry);
                Result = GetParent();
                return Result;
            }
        }
        
        /// <summary>
        /// IndexerName exposes the indexer as "Entries" to callers that cannot use the C# this[]
        /// syntax, such as COM clients.
        /// </summary>
        [IndexerName("Entries")]
        public TElTarArchiveDirectoryEntry this[int Index]
        {
            get
            {
                
                TElTarArchiveDirectoryEntry Result = default(TElTarArchiveDirectoryEntry);
                Result = GetEntries(Index);
                return Result;
            }
        }
        
        public string Path
        {
            get
            {
                
                string Result = default(string);
                Result = GetPath();
                return Result;
            }
        }
        
        /// <summary>
        /// Holds the position of this entry's header within the archive, taken from the parsed
        /// header.
        /// </summary>
        public long LocalHeaderOffset
        {
            get
            {
                
                long Result = default(long);
                Result = FLocalHeaderOffset;
                return Result;
            }
            set
            {
                FLocalHeaderOffset = value;
            }
        }
        
        public TElTarFileAttributes Attributes
        {
            get
            {
                
                TElTarFileAttributes Result = default(TElTarFileAttributes);
                Result = FAttributes;
                return Result;
            }
        }
        
        public uint CheckSum
        {
            get
            {
                
                uint Result = default(uint);
                Result = FCheckSum;
                return Result;
            }
        }
        
        /// <summary>
        /// Lets callers exclude an entry from processing. It starts as true.
        /// </summary>
        public bool Process
        {
            get
            {
                
                bool Result = default(bool);
                Result = FProcess;
                return Result;
            }
            set
            {
                FProcess = value;
            }
        }
        
        public string ExtractionPath
        {
            get
            {
                
                string Result = default(string);
                Result = FExtractionPath;
                return Result;
            }
            set
            {
                FExtractionPath = value;
            }
        }
        
        public Stream ExtractionStream
        {
            get
            {
                
                Stream Result = default(Stream);
                Result = FExtractionStream;
                return Result;
            }
            set
            {
                FExtractionStream = value;
            }
        }
        
        /// <summary>
        /// Holds a stream assigned to this entry. The parent's ClearEntries frees it.
        /// </summary>
        public Stream InputStream
        {
            get
            {
                
                Stream Result = default(Stream);
                Result = FInputStream;
                return Result;
            }
            set
            {
                FInputStream = value;
            }
        }
    } // class TElTarArchiveDirectoryEntry
} // namespace SBArcTar
