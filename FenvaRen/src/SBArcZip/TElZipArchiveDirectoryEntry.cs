/*
 * Represents one ZIP archive entry as a node in a directory tree, holding its own copies of the
 * entry's local and central file headers and exposing their fields as typed properties. When
 * reading, LoadFromLocalFileHeader and LoadFromCentralFileHeader fill the node, decoding the
 * stored name and the DOS, Unix and NTFS attributes. When writing, UpdateInternalFileData pushes
 * names, times, attributes and extensions back into both headers and then recomputes the version
 * needed to extract. Getters read the local header only while it alone has been loaded, and the
 * central one otherwise; setters write both headers so they stay in step. Directory nodes index
 * their children by name in an exact and a lowercased dictionary, and the add, remove, lookup and
 * rename methods keep those dictionaries, the child list and each child's full path consistent.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SBArcZip
{
[System.Runtime.InteropServices.ComVisible(true)]
public partial class TElZipArchiveDirectoryEntry : SBArcBase.TElArchiveDirectoryEntry
{
    /// <summary>
    /// DOS-side attributes and times; also holds the raw DOS date and time words copied from
    /// whichever header was loaded last.
    /// </summary>
    protected internal TElZipDosFileAttributes FAttributes;
    /// <summary>
    /// Unix-side attributes, times and owner ids; the load methods fill them only when the
    /// compatibility byte is 3.
    /// </summary>
    protected internal TElZipUnixFileAttributes FUnixAttributes;
    /// <summary>
    /// Holds the copied strong encryption extension; it is written back into both headers only
    /// while FStrongEncryptionInfoLoaded is set.
    /// </summary>
    protected internal TElZipStrongEncryptionInfo FStrongEncryptionInfo;
    /// <summary>
    /// Working copies of the two headers, owned and freed by this entry. Every setter writes both,
    /// and the getters choose between them by the two Loaded flags below.
    /// </summary>
    protected internal SBZipEntities.TElZipLocalFileHeader FLocalFileHeader;
    protected internal SBZipEntities.TElZipCentralFileHeader FCentralFileHeader;
    protected internal string FExtractionPath;
    protected internal System.IO.Stream FExtractionStream;
    protected internal string FInputPath;
    protected internal System.IO.Stream FInputStream;
    /// <summary>
    /// Starts as an empty array in the constructor rather than null, and is released in Destroy.
    /// </summary>
    protected internal byte[] FInputData;
    protected internal bool FFreeInputStream;
    protected internal bool FAlreadyCompressed;
    /// <summary>
    /// Set when the matching load method has run. While only the local flag is set the getters read
    /// the local header; once the central flag is set they read the central header, so a central
    /// header loaded later takes over.
    /// </summary>
    protected internal bool FLocalHeaderLoaded;
    protected internal bool FCentralHeaderLoaded;
    /// <summary>
    /// Set when a strong encryption extension was copied in, or through the public property. While
    /// it is set, UpdateInternalFileData writes the extension into both headers.
    /// </summary>
    protected internal bool FStrongEncryptionInfoLoaded;
    protected internal bool FProcess;
    /// <summary>
    /// Full archive path of the entry as built by SetFileName and RefreshFileName, with a trailing
    /// "/" for directories. This is the string UpdateInternalFileData encodes into the headers'
    /// name field.
    /// </summary>
    protected internal string FFileName;
    /// <summary>
    /// The entry's name inside its parent, without the path. It is the key under which the parent's
    /// dictionaries hold this entry, and it is what the FileName property returns.
    /// </summary>
    protected internal string FFileNameLastComponent;
    /// <summary>
    /// Children keyed by exact name, with the lowercased dictionary below serving case-insensitive
    /// lookups. Both are updated together whenever a child is named, renamed, removed or cleared,
    /// so they always hold the same entries.
    /// </summary>
    protected internal SBDictionary.TElDictionary FEntriesDict;
    protected internal SBDictionary.TElDictionary FEntriesDictNoCase;

    /// <summary>
    /// Frees every signature object and then empties the list, so afterwards the list never refers
    /// to freed objects.
    /// </summary>
    protected internal void ClearSignatures()
    {
        int I;
        int StopVal_ForVariable;
        // The do-while loop below runs Count times. The stop value starts at Count minus one, so
        // the guard skips the loop for an empty list (stop value -1). The stop value is then
        // raised to Count, so the loop ends right after the last index.
        StopVal_ForVariable = ((FSignatures) as SBUtils.TSBDisposableObjectList).Count - 1;
        I = 0;
        if (I <= StopVal_ForVariable)
        {
            StopVal_ForVariable++;
            do
            {
                ((((FSignatures)[I]) as TElZipStrongEncryptionSignatureInfo)).Free();
                I++;
            } while (!(I == StopVal_ForVariable));
        }
        FSignatures.Clear();
    }

    protected internal bool LocalHeaderChanged()
    {
        return false;
    }

    protected internal bool NeedsRecompression()
    {
        return false;
    }

    /// <summary>
    /// Computes the lowest version-to-extract that covers every feature the entry uses. It starts
    /// at 10 and only ever raises the value, so the largest requirement wins. For example,
    /// compression method 8 lifts it to 20, and a Zip64 extension in either header then lifts it to
    /// 45. The result goes to both headers through VersionToExtract. It runs at the end of
    /// UpdateInternalFileData and SetCompressionMethod, since either can change what the entry
    /// needs.
    /// </summary>
    protected internal void AdjustVersionToExtract()
    {
        TElZipArchiveDirectoryEntry with = this;
        uint V = (uint) 10;
        if (with.CompressionMethod == 8 && V < 20)
        {
            V = (uint) 20;
        }
        if (with.CompressionMethod == 9 && V < 21)
        {
            V = (uint) 21;
        }

        // A Zip64 extension in either header counts, so one added by a size or offset setter
        // raises the version even when the other header has none.
        if ((FLocalFileHeader.Extensions.Zip64Info != null || FCentralFileHeader.Extensions.Zip64Info != null)
            && V < 45)
            V = 45;
        
        if (with.CompressionMethod == 12 && V < 46)
        {
            V = (uint) 46;
        }
        if (with.CompressionMethod == 14 && V < 63)
        {
            V = (uint) 63;
        }
        // This branch is taken only when both the encrypted flag (value 1) and the strong
        // encryption flag (value 64) are set. The algorithm id then picks a floor of 50, 51 or 63,
        // or 10 for any other id.
        if (with.Encrypted && with.StrongEncryption)
        {
            uint EncV;
            if (with.StrongEncryptionInfo.EncryptionAlgorithm == 0x6601 ||
                with.StrongEncryptionInfo.EncryptionAlgorithm == 0x6609 ||
                with.StrongEncryptionInfo.EncryptionAlgorithm == 0x6603 ||
                with.StrongEncryptionInfo.EncryptionAlgorithm == 0x6602 ||
                with.StrongEncryptionInfo.EncryptionAlgorithm == 0x6801)
            {
                EncV = (uint) 50;
            }
            else
            {
                if (with.StrongEncryptionInfo.EncryptionAlgorithm == 0x660E ||
                    with.StrongEncryptionInfo.EncryptionAlgorithm == 0x660F ||
                    with.StrongEncryptionInfo.EncryptionAlgorithm == 0x6610 ||
                    with.StrongEncryptionInfo.EncryptionAlgorithm == 0x6702)
                {
                    EncV = (uint) 51;
                }
                else
                {
                    if (with.StrongEncryptionInfo.EncryptionAlgorithm == 0x6720 ||
                        with.StrongEncryptionInfo.EncryptionAlgorithm == 0x6721)
                    {
                        EncV = (uint) 63;
                    }
                    else
                    {
                        EncV = (uint) 10;
                    }
                }
            }
            // Example: algorithm 0x660E gives a floor of 51, but an entry already at 63 because of
            // compression method 14 stays at 63.
            if (V < EncV)
            {
                V = EncV;
            }
            // Without OAEP the floor is at least 61, so an entry with algorithm 0x660E and no
            // earlier higher value ends at 61 rather than 51.
            if (!with.StrongEncryptionInfo.UseOAEP && V < 61)
            {
                V = (uint) 61;
            }
        }
        with.VersionToExtract = V;
    }

    /// <summary>
    /// Copies a local file header into this entry. Unless the header is masked, it also derives the
    /// file name, the directory flag, the times and the strong encryption data from it. A masked
    /// header (flag value 0x2000, the bit LocalHeaderMasked reports) is only copied and marked as
    /// loaded, leaving the name and attributes to a central header.
    /// </summary>
    protected internal void LoadFromLocalFileHeader(SBZipEntities.TElZipLocalFileHeader Header)
    {
        TElZipArchiveDirectoryEntry with = this;
        // Assign copies into the entry's own header object, so the caller keeps ownership of
        // Header and may free it afterwards.
        FLocalFileHeader.Assign(Header);
        if ((FLocalFileHeader.GeneralBitFlag & 0x2000) == 0)
        {
            // Flag value 2048 marks the stored name as UTF-8. In that case the bytes are decoded
            // directly and the owner's name-origin preference is not consulted.
            if ((FLocalFileHeader.GeneralBitFlag & 2048) != 0)
            {
                FFileName = SBStrUtils.__Global.UTF8ToStr(FLocalFileHeader.FileName);
                FFileNameLastComponent = SBStrUtils.__Global.PathLastComponent(FFileName);
            }
            else
            {
                SBZipEntities.TElZipEntityExtension Ext;
                // Without the UTF-8 flag the owner's preference decides. fopHeader decodes the raw
                // name bytes with the owner's encoding. fopExtension insists on a Unicode path
                // extension whose CRC check passed. fopAuto tries that extension and falls back to
                // the raw bytes.
                switch (((FOwner) as TElZipReader).FilenameOriginPreference)
                {
                    case TSBZipFilenameOriginPreference.fopHeader:
                    {
                        FFileName = ((FOwner) as TElZipReader).FilenameFromBytes(FLocalFileHeader.FileName);
                        break;
                    }
                    case TSBZipFilenameOriginPreference.fopExtension:
                    {
                        Ext = FLocalFileHeader.Extensions.ExtensionByType(0x7075, 0);
                        // An extension found by type 0x7075 is treated as the UTF-8 file name
                        // extension; its name is used only when CRC32Valid reports that it
                        // matches.
                        if (Ext != null && ((Ext) as SBZipEntities.TElZipEntityUTF8FileNameExtension).CRC32Valid)
                        {
                            FFileName =
                                SBStrUtils.__Global.UTF8ToStr(((Ext) as SBZipEntities.TElZipEntityUTF8FileNameExtension)
                                    .FileName);
                        }
                        else
                        {
                            // With fopExtension a missing or stale Unicode path is fatal. The
                            // central-header reader raises the same error, with the text "local".
                            throw new SBZipUtils.EElZipFatalError(0x1E806, "Invalid local file header");
                        }
                        break;
                    }
                    case TSBZipFilenameOriginPreference.fopAuto:
                    {
                        Ext = FLocalFileHeader.Extensions.ExtensionByType(0x7075, 0);
                        if (Ext != null && ((Ext) as SBZipEntities.TElZipEntityUTF8FileNameExtension).CRC32Valid)
                        {
                            FFileName =
                                SBStrUtils.__Global.UTF8ToStr(((Ext) as SBZipEntities.TElZipEntityUTF8FileNameExtension)
                                    .FileName);
                        }
                        else
                        {
                            FFileName = ((FOwner) as TElZipReader).FilenameFromBytes(FLocalFileHeader.FileName);
                        }
                        break;
                    }
                }
                // The short name is recomputed after the switch, whichever preference supplied the
                // full name.
                FFileNameLastComponent = SBStrUtils.__Global.PathLastComponent(FFileName);
            }
            // A local header carries no external attributes, so a directory is recognised here
            // only by the shape of its path.
            FIsDirectory = SBStrUtils.__Global.PathIsDirectory(FFileName);
            // The raw DOS time and date are kept even for Unix entries, because
            // GetFileDateModified falls back to the DOS time.
            FAttributes.RawLastModTime = FLocalFileHeader.LastModFileTime;
            FAttributes.RawLastModDate = FLocalFileHeader.LastModFileDate;
            // The compatibility byte comes from VersionMadeBy, which exists only in the central
            // header. Until a central header is loaded it reflects the constructor's default of
            // 20, whose high byte is 0, so the DOS branch is taken.
            if ((byte) with.FileAttributesCompatibility == 0)
            {
                FAttributes.Directory = with.IsDirectory;
            }
            else
            {
                if ((byte) with.FileAttributesCompatibility == 3)
                {
                    FAttributes.Directory = with.IsDirectory;
                    // Unix times prefer the local header's extended timestamp extension. Each of
                    // its three times is copied only when flagged as present, converted from Unix
                    // seconds in UTC to local time.
                    if (FLocalFileHeader.Extensions.ExtendedTimestamp != null)
                    {
                        if (FLocalFileHeader.Extensions.ExtendedTimestamp.ModifyTimeAvailable)
                        {
                            FUnixAttributes.ModifyTime =
                                SBUtils.__Global.UTCTimeToLocalTime(
                                    SBUtils.__Global.UnixTimeToDateTime((long) FLocalFileHeader.Extensions
                                        .ExtendedTimestamp.ModifyTime));
                        }
                        if (FLocalFileHeader.Extensions.ExtendedTimestamp.AccessTimeAvailable)
                        {
                            FUnixAttributes.AccessTime =
                                SBUtils.__Global.UTCTimeToLocalTime(
                                    SBUtils.__Global.UnixTimeToDateTime((long) FLocalFileHeader.Extensions
                                        .ExtendedTimestamp.AccessTime));
                        }
                        if (FLocalFileHeader.Extensions.ExtendedTimestamp.CreateTimeAvailable)
                        {
                            FUnixAttributes.CreateTime =
                                SBUtils.__Global.UTCTimeToLocalTime(
                                    SBUtils.__Global.UnixTimeToDateTime((long) FLocalFileHeader.Extensions
                                        .ExtendedTimestamp.CreateTime));
                        }
                    }
                    else
                    {
                        // With no extended timestamp, the Unix1 extension is read from the central
                        // header copy, which holds data only if a central header was loaded
                        // earlier. Owner ids are taken only when that extension says they are
                        // present.
                        if (FCentralFileHeader.Extensions.Unix1 != null)
                        {
                            FUnixAttributes.ModifyTime =
                                SBUtils.__Global.UTCTimeToLocalTime(
                                    SBUtils.__Global.UnixTimeToDateTime((long) FCentralFileHeader.Extensions.Unix1
                                        .ModifyTime));
                            FUnixAttributes.AccessTime =
                                SBUtils.__Global.UTCTimeToLocalTime(
                                    SBUtils.__Global.UnixTimeToDateTime((long) FCentralFileHeader.Extensions.Unix1
                                        .AccessTime));
                            if (FCentralFileHeader.Extensions.Unix1.UIDAndGIDAvailable)
                            {
                                FUnixAttributes.UID = FCentralFileHeader.Extensions.Unix1.UID;
                                FUnixAttributes.GID = FCentralFileHeader.Extensions.Unix1.GID;
                            }
                        }
                    }
                }
            }
            // NTFS times are read only for compatibility values 0 and 10, and only when the NTFS
            // extension carries its tag 1 block.
            if ((byte) with.FileAttributesCompatibility == 0 || (byte) with.FileAttributesCompatibility == 10)
            {
                if (FLocalFileHeader.Extensions.NTFS != null && FLocalFileHeader.Extensions.NTFS.Tag1 != null)
                {
                    FAttributes.ModTime = FLocalFileHeader.Extensions.NTFS.Tag1.ModifyTime;
                    FAttributes.AccessTime = FLocalFileHeader.Extensions.NTFS.Tag1.AccessTime;
                    FAttributes.CreateTime = FLocalFileHeader.Extensions.NTFS.Tag1.CreateTime;
                }
            }
            // The extension is copied into the strong encryption info object, so it stays valid
            // after the caller frees Header.
            if (Header.Extensions.StrongEncryptionHeader != null)
            {
                FStrongEncryptionInfo.FStrongEncryptionExtension.Assign(Header.Extensions.StrongEncryptionHeader);
                FStrongEncryptionInfoLoaded = true;
            }
        }
        // Set even for masked headers, so getters use the local header until a central header
        // arrives.
        FLocalHeaderLoaded = true;
    }

    /// <summary>
    /// Copies a central directory header into this entry and derives from it the name, directory
    /// flag, attributes, owner ids, times, strong encryption data and signatures. Unlike the local
    /// variant it never skips work on the masked bit. Because it sets the central flag, every later
    /// getter reads the central header. The name logic matches LoadFromLocalFileHeader, including
    /// the fatal error for fopExtension.
    /// </summary>
    protected internal void LoadFromCentralFileHeader(SBZipEntities.TElZipCentralFileHeader Header)
    {
        TElZipArchiveDirectoryEntry with = this;
        FCentralFileHeader.Assign(Header);
        // The raw DOS time and date come from this header and overwrite any values a local header
        // left earlier.
        FAttributes.RawLastModTime = FCentralFileHeader.LastModFileTime;
        FAttributes.RawLastModDate = FCentralFileHeader.LastModFileDate;
        if ((FCentralFileHeader.GeneralBitFlag & 2048) != 0)
        {
            FFileName = SBStrUtils.__Global.UTF8ToStr(FCentralFileHeader.FileName);
            FFileNameLastComponent = SBStrUtils.__Global.PathLastComponent(FFileName);
        }
        else
        {
            SBZipEntities.TElZipEntityExtension Ext;
            switch (((FOwner) as TElZipReader).FilenameOriginPreference)
            {
                case TSBZipFilenameOriginPreference.fopHeader:
                {
                    FFileName = ((FOwner) as TElZipReader).FilenameFromBytes(FCentralFileHeader.FileName);
                    break;
                }
                case TSBZipFilenameOriginPreference.fopExtension:
                {
                    Ext = FCentralFileHeader.Extensions.ExtensionByType(0x7075, 0);
                    if (Ext != null && ((Ext) as SBZipEntities.TElZipEntityUTF8FileNameExtension).CRC32Valid)
                    {
                        FFileName =
                            SBStrUtils.__Global.UTF8ToStr(((Ext) as SBZipEntities.TElZipEntityUTF8FileNameExtension)
                                .FileName);
                    }
                    else
                    {
                        throw new SBZipUtils.EElZipFatalError(0x1E806, "Invalid local file header");
                    }
                    break;
                }
                case TSBZipFilenameOriginPreference.fopAuto:
                {
                    Ext = FCentralFileHeader.Extensions.ExtensionByType(0x7075, 0);
                    if (Ext != null && ((Ext) as SBZipEntities.TElZipEntityUTF8FileNameExtension).CRC32Valid)
                    {
                        FFileName =
                            SBStrUtils.__Global.UTF8ToStr(((Ext) as SBZipEntities.TElZipEntityUTF8FileNameExtension)
                                .FileName);
                    }
                    else
                    {
                        FFileName = ((FOwner) as TElZipReader).FilenameFromBytes(FCentralFileHeader.FileName);
                    }
                    break;
                }
            }
            FFileNameLastComponent = SBStrUtils.__Global.PathLastComponent(FFileName);
        }
        // Attribute decoding depends on the compatibility byte, which this header has just
        // supplied through VersionMadeBy.
        if ((byte) with.FileAttributesCompatibility == 0)
        {
            // Only the low byte of the external attributes is kept as DOS attributes. Either a set
            // DOS directory bit or a path that looks like a directory marks the entry as a
            // directory.
            FAttributes.RawAttributes = (byte) FCentralFileHeader.ExternalFileAttributes;
            FIsDirectory = FAttributes.Directory;
            if (SBStrUtils.__Global.PathIsDirectory(FFileName))
            {
                FIsDirectory = true;
            }
        }
        else
        {
            if ((byte) with.FileAttributesCompatibility == 3)
            {
                // For Unix entries the full external attributes go to the Unix object and the DOS
                // attributes are derived from it. The entry is a directory when the Unix file type
                // says so, or, checked further down, when its path looks like one.
                FUnixAttributes.RawAttributes = FCentralFileHeader.ExternalFileAttributes;
                FAttributes.RawAttributes = FUnixAttributes.DOSAttributes;
                FIsDirectory = FUnixAttributes.FileType == TSBZipUnixFileType.uftDirectory;
                // Owner ids come from the UIDAndGID extension when present, otherwise from Unix2;
                // with neither, the ids are left as they were.
                if (FCentralFileHeader.Extensions.UIDAndGID != null)
                {
                    FUnixAttributes.UID = FCentralFileHeader.Extensions.UIDAndGID.UID;
                    FUnixAttributes.GID = FCentralFileHeader.Extensions.UIDAndGID.GID;
                }
                else
                {
                    if (FCentralFileHeader.Extensions.Unix2 != null)
                    {
                        FUnixAttributes.UID = FCentralFileHeader.Extensions.Unix2.UID;
                        FUnixAttributes.GID = FCentralFileHeader.Extensions.Unix2.GID;
                    }
                }
                // Same precedence as for local headers: the extended timestamp wins, and Unix1 is
                // used only when there is none. Unix1 supplies modify and access times but no
                // creation time.
                if (FCentralFileHeader.Extensions.ExtendedTimestamp != null)
                {
                    if (FCentralFileHeader.Extensions.ExtendedTimestamp.ModifyTimeAvailable)
                    {
                        FUnixAttributes.ModifyTime =
                            SBUtils.__Global.UTCTimeToLocalTime(
                                SBUtils.__Global.UnixTimeToDateTime((long) FCentralFileHeader.Extensions
                                    .ExtendedTimestamp.ModifyTime));
                    }
                    if (FCentralFileHeader.Extensions.ExtendedTimestamp.AccessTimeAvailable)
                    {
                        FUnixAttributes.AccessTime =
                            SBUtils.__Global.UTCTimeToLocalTime(
                                SBUtils.__Global.UnixTimeToDateTime((long) FCentralFileHeader.Extensions
                                    .ExtendedTimestamp.AccessTime));
                    }
                    if (FCentralFileHeader.Extensions.ExtendedTimestamp.CreateTimeAvailable)
                    {
                        FUnixAttributes.CreateTime =
                            SBUtils.__Global.UTCTimeToLocalTime(
                                SBUtils.__Global.UnixTimeToDateTime((long) FCentralFileHeader.Extensions
                                    .ExtendedTimestamp.CreateTime));
                    }
                }
                else
                {
                    if (FCentralFileHeader.Extensions.Unix1 != null)
                    {
                        FUnixAttributes.ModifyTime =
                            SBUtils.__Global.UTCTimeToLocalTime(
                                SBUtils.__Global.UnixTimeToDateTime((long) FCentralFileHeader.Extensions.Unix1
                                    .ModifyTime));
                        FUnixAttributes.AccessTime =
                            SBUtils.__Global.UTCTimeToLocalTime(
                                SBUtils.__Global.UnixTimeToDateTime((long) FCentralFileHeader.Extensions.Unix1
                                    .AccessTime));
                    }
                }
                if (SBStrUtils.__Global.PathIsDirectory(FFileName))
                {
                    FIsDirectory = true;
                }
            }
            else
            {
                // For any other compatibility value the directory flag comes from the path alone
                // and is copied into the DOS attributes.
                FIsDirectory = SBStrUtils.__Global.PathIsDirectory(FFileName);
                FAttributes.Directory = with.IsDirectory;
            }
        }
        if ((byte) with.FileAttributesCompatibility == 0 || (byte) with.FileAttributesCompatibility == 10)
        {
            if (FCentralFileHeader.Extensions.NTFS != null && FCentralFileHeader.Extensions.NTFS.Tag1 != null)
            {
                FAttributes.ModTime = FCentralFileHeader.Extensions.NTFS.Tag1.ModifyTime;
                FAttributes.AccessTime = FCentralFileHeader.Extensions.NTFS.Tag1.AccessTime;
                FAttributes.CreateTime = FCentralFileHeader.Extensions.NTFS.Tag1.CreateTime;
            }
        }
        // Header here is the caller's object; the extension is copied, not kept.
        if (Header.Extensions.StrongEncryptionHeader != null)
        {
            FStrongEncryptionInfo.FStrongEncryptionExtension.Assign(Header.Extensions.StrongEncryptionHeader);
            FStrongEncryptionInfoLoaded = true;
        }
        // Signatures are rebuilt from scratch only when the header holds any. With a count of zero
        // the current list is left as it is.
        if (Header.Extensions.SignatureCount > 0)
        {
            with.ClearSignatures();
            int I;
            int StopVal_ForVariable;
            StopVal_ForVariable = Header.Extensions.SignatureCount - 1;
            I = 0;
            if (I <= StopVal_ForVariable)
            {
                StopVal_ForVariable++;
                do
                {
                    // Each signature extension is copied into a new info object, which parses it
                    // through LoadFromExtension. The list then holds the object, and
                    // ClearSignatures frees it later.
                    TElZipStrongEncryptionSignatureInfo NewSig =
                        new TElZipStrongEncryptionSignatureInfo();
                    NewSig.FSignatureExtension.Assign(Header.Extensions.get_Signatures(I));
                    NewSig.LoadFromExtension();
                    FSignatures.Add(NewSig);
                    I++;
                } while (!(I == StopVal_ForVariable));
            }
        }
        // From here on every getter switches to the central header, including the ones for flags,
        // sizes and compression method.
        FCentralHeaderLoaded = true;
    }

    /// <summary>
    /// Writes the entry's in-memory state back into both headers before output: date and time, the
    /// encoded name with its UTF-8 flag, the external attributes, and the extended timestamp, owner
    /// id, NTFS and strong encryption extensions. An extension is created only when it is missing
    /// and there is data to put into it. Finally it recomputes the version needed to extract from
    /// the updated headers.
    /// </summary>
    protected internal virtual void UpdateInternalFileData()
    {
        TElZipArchiveDirectoryEntry with = this;
        FLocalFileHeader.LastModFileTime = FAttributes.RawLastModTime;
        FLocalFileHeader.LastModFileDate = FAttributes.RawLastModDate;
        FCentralFileHeader.LastModFileTime = FAttributes.RawLastModTime;
        FCentralFileHeader.LastModFileDate = FAttributes.RawLastModDate;
        // With a writer owner that asks for UTF-8 names, the name is stored as UTF-8 and flag
        // value 2048 is set in both headers. Otherwise the owner's byte encoding is used and the
        // flag is cleared, so the flag always matches the bytes written.
        if (FOwner is TElZipWriter && ((FOwner) as TElZipWriter).UseUTF8Filenames)
        {
            FLocalFileHeader.FileName = SBStrUtils.__Global.StrToUTF8(FFileName);
            // Both headers are given the same name byte array.
            FCentralFileHeader.FileName = FLocalFileHeader.FileName;
            FLocalFileHeader.GeneralBitFlag = FLocalFileHeader.GeneralBitFlag | 2048;
            FCentralFileHeader.GeneralBitFlag = FCentralFileHeader.GeneralBitFlag | 2048;
        }
        else
        {
            FLocalFileHeader.FileName = ((FOwner) as TElZipReader).FilenameToBytes(FFileName);
            FCentralFileHeader.FileName = FLocalFileHeader.FileName;
            FLocalFileHeader.GeneralBitFlag = FLocalFileHeader.GeneralBitFlag & ~(2048U);
            FCentralFileHeader.GeneralBitFlag = FCentralFileHeader.GeneralBitFlag & ~(2048U);
        }
        // For DOS compatibility the raw DOS attributes become the external attributes. The DOS
        // directory bit becomes the directory flag, which through SetIsDirectory can add or drop
        // the trailing slash of the full name.
        if ((byte) with.FileAttributesCompatibility == 0)
        {
            FCentralFileHeader.ExternalFileAttributes = FAttributes.RawAttributes;
            with.IsDirectory = FAttributes.Directory;
        }
        else
        {
            if ((byte) with.FileAttributesCompatibility == 3)
            {
                // For Unix compatibility the Unix raw attributes are written as the external
                // attributes. Extensions are filled only for the times and ids the Unix object
                // reports as available.
                FCentralFileHeader.ExternalFileAttributes = FUnixAttributes.RawAttributes;
                if (FUnixAttributes.ModifyTimeAvailable || FUnixAttributes.AccessTimeAvailable ||
                    FUnixAttributes.CreateTimeAvailable)
                {
                    // Adding extension 0x5455 is what makes ExtendedTimestamp non-null for the
                    // assignments that follow; an existing one is reused.
                    if ((FLocalFileHeader.Extensions.ExtendedTimestamp == null))
                    {
                        FLocalFileHeader.Extensions.AddExtension(0x5455);
                    }
                    if (FCentralFileHeader.Extensions.ExtendedTimestamp == null)
                    {
                        
                        FCentralFileHeader.Extensions.AddExtension(0x5455);
                    }
                        
                    FLocalFileHeader.Extensions.ExtendedTimestamp.ModifyTimeAvailable =
                        FUnixAttributes.ModifyTimeAvailable;
                    FLocalFileHeader.Extensions.ExtendedTimestamp.CreateTimeAvailable =
                        FUnixAttributes.CreateTimeAvailable;
                    FLocalFileHeader.Extensions.ExtendedTimestamp.AccessTimeAvailable =
                        FUnixAttributes.AccessTimeAvailable;
                    // The central copy of the timestamp carries only the modify time. Access and
                    // creation times are written to the local header alone, so their flags in the
                    // central copy are forced off.
                    FCentralFileHeader.Extensions.ExtendedTimestamp.ModifyTimeAvailable =
                        FUnixAttributes.ModifyTimeAvailable;
                    FCentralFileHeader.Extensions.ExtendedTimestamp.CreateTimeAvailable = false;
                    FCentralFileHeader.Extensions.ExtendedTimestamp.AccessTimeAvailable = false;
                    if (FUnixAttributes.ModifyTimeAvailable)
                    {
                        // Local time is converted to UTC and then to Unix seconds, and the result
                        // is stored as an unsigned 32-bit value in the extension.
                        FLocalFileHeader.Extensions.ExtendedTimestamp.ModifyTime =
                            (uint)
                            SBUtils.__Global.DateTimeToUnixTime(
                                SBUtils.__Global.LocalTimeToUTCTime(FUnixAttributes.ModifyTime));
                        FCentralFileHeader.Extensions.ExtendedTimestamp.ModifyTime =
                            (uint)
                            SBUtils.__Global.DateTimeToUnixTime(
                                SBUtils.__Global.LocalTimeToUTCTime(FUnixAttributes.ModifyTime));
                    }
                    if (FUnixAttributes.AccessTimeAvailable)
                    {
                        FLocalFileHeader.Extensions.ExtendedTimestamp.AccessTime =
                            (uint)
                            SBUtils.__Global.DateTimeToUnixTime(
                                SBUtils.__Global.LocalTimeToUTCTime(FUnixAttributes.AccessTime));
                    }
                    if (FUnixAttributes.CreateTimeAvailable)
                    {
                        FLocalFileHeader.Extensions.ExtendedTimestamp.CreateTime =
                            (uint)
                            SBUtils.__Global.DateTimeToUnixTime(
                                SBUtils.__Global.LocalTimeToUTCTime(FUnixAttributes.CreateTime));
                    }
                }
                // Adding extension 0x7855 creates the UIDAndGID object that the assignments below
                // fill. Both headers receive the same ids.
                if (FUnixAttributes.UIDAndGIDAvailable)
                {
                    if (FLocalFileHeader.Extensions.UIDAndGID == null)
                    {
                        FLocalFileHeader.Extensions.AddExtension(0x7855);
                    }
                    if (FCentralFileHeader.Extensions.UIDAndGID == null)
                    {
                        
                        FCentralFileHeader.Extensions.AddExtension(0x7855);
                    }
                        
                    FLocalFileHeader.Extensions.UIDAndGID.UID = FUnixAttributes.UID;
                    FLocalFileHeader.Extensions.UIDAndGID.GID = FUnixAttributes.GID;
                    FCentralFileHeader.Extensions.UIDAndGID.UID = FUnixAttributes.UID;
                    FCentralFileHeader.Extensions.UIDAndGID.GID = FUnixAttributes.GID;
                }
            }
        }
        // NTFS times are written for compatibility values 0 and 10, matching the values the load
        // methods read them for.
        if ((byte) with.FileAttributesCompatibility == 0 || (byte) with.FileAttributesCompatibility == 10)
        {
            if (FAttributes.ModifyTimeAvailable || FAttributes.AccessTimeAvailable || FAttributes.CreateTimeAvailable)
            {
                // Adding extension 0xA creates the NTFS object, which then still needs its tag 1
                // block. An existing NTFS extension without that block gets just the tag.
                if (FLocalFileHeader.Extensions.NTFS == null)
                {
                    FLocalFileHeader.Extensions.AddExtension(0xA);
                    FLocalFileHeader.Extensions.NTFS.AddTag(1);
                }
                else
                {
                    if (FLocalFileHeader.Extensions.NTFS.Tag1 == null)
                    {
                        FLocalFileHeader.Extensions.NTFS.AddTag(1);
                    }
                }
                if (FCentralFileHeader.Extensions.NTFS == null)
                {
                    FCentralFileHeader.Extensions.AddExtension(0xA);
                    FCentralFileHeader.Extensions.NTFS.AddTag(1);
                }
                else
                {
                    if (FCentralFileHeader.Extensions.NTFS.Tag1 == null)
                    {
                        FCentralFileHeader.Extensions.NTFS.AddTag(1);
                    }
                }
                if (FAttributes.ModifyTimeAvailable)
                {
                    FLocalFileHeader.Extensions.NTFS.Tag1.ModifyTime = FAttributes.ModTime;
                    FCentralFileHeader.Extensions.NTFS.Tag1.ModifyTime = FAttributes.ModTime;
                }
                if (FAttributes.AccessTimeAvailable)
                {
                    FLocalFileHeader.Extensions.NTFS.Tag1.AccessTime = FAttributes.AccessTime;
                    FCentralFileHeader.Extensions.NTFS.Tag1.AccessTime = FAttributes.AccessTime;
                }
                if (FAttributes.CreateTimeAvailable)
                {
                    FLocalFileHeader.Extensions.NTFS.Tag1.CreateTime = FAttributes.CreateTime;
                    FCentralFileHeader.Extensions.NTFS.Tag1.CreateTime = FAttributes.CreateTime;
                }
            }
        }
        // Strong encryption data is written into both headers whenever it was loaded from a header
        // or flagged through the StrongEncryptionInfoLoaded property.
        if (FStrongEncryptionInfoLoaded)
        {
            FLocalFileHeader.Extensions.AddExtension(0x17);
            FLocalFileHeader.Extensions.StrongEncryptionHeader.Assign(
                FStrongEncryptionInfo.FStrongEncryptionExtension);
            FCentralFileHeader.Extensions.AddExtension(0x17);
            FCentralFileHeader.Extensions.StrongEncryptionHeader.Assign(
                FStrongEncryptionInfo.FStrongEncryptionExtension);
        }
        // This comes last because extensions added above or by earlier setters, such as Zip64,
        // feed into the version computation.
        with.AdjustVersionToExtract();
    }

    /// <summary>
    /// Joins the parent's path with FileName, which holds only the last component, so the result is
    /// built recursively up the parent chain. A root entry's path is just its name.
    /// </summary>
    protected internal string GetPath()
    {
        TElZipArchiveDirectoryEntry with = this;
        string S;
        if (with.Parent != null)
        {
            S = SBStrUtils.__Global.PathConcatenate(with.Parent.Path, with.FileName);
        }
        else
        {
            S = with.FileName;
        }
        return S;
    }

    /// <summary>
    /// The high byte of VersionMadeBy is the attribute compatibility value. For example,
    /// VersionMadeBy 0x0314 gives 3, the value that selects Unix handling throughout this class.
    /// </summary>
    protected internal byte GetFileAttributesCompatibility()
    {
        TElZipArchiveDirectoryEntry with = this;
        return (byte)(with.VersionMadeBy >> 8);
    }

    /// <summary>
    /// Method 99 in the header marks WinZip AES encryption, so the real method is read from the AES
    /// extension; if that extension is missing the result is 65535. For example, a header with
    /// method 99 and an AES extension whose actual method is 8 reports 8.
    /// </summary>
    protected internal uint GetCompressionMethod()
    {
        uint result;
        if (FLocalHeaderLoaded && !FCentralHeaderLoaded)
        {
            result = FLocalFileHeader.CompressionMethod;
            if (result == 99)
            {
                if (FLocalFileHeader.Extensions.WinZipAesInfo != null)
                {
                    result = FLocalFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod;
                }
                else
                {
                    result = 65535U;
                }
            }
        }
        else
        {
            result = FCentralFileHeader.CompressionMethod;
            if (result == 99)
            {
                if (FCentralFileHeader.Extensions.WinZipAesInfo != null)
                {
                    result = FCentralFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod;
                }
                else
                {
                    result = 65535U;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// With WinZip encryption the header keeps method 99 and the new method goes into the AES
    /// extension of both headers; otherwise the header field itself changes. In both cases the
    /// version to extract is recomputed, since methods such as 12 or 14 raise it.
    /// </summary>
    protected internal void SetCompressionMethod(uint Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if (with.WinZipEncryption)
        {
            FCentralFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod = Value;
            FLocalFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod = Value;
        }
        else
        {
            FCentralFileHeader.CompressionMethod = Value;
            FLocalFileHeader.CompressionMethod = Value;
        }
        with.AdjustVersionToExtract();
    }

    /// <summary>
    /// The compression level is derived from flag bits masked by 6, and only for methods 8 and 9;
    /// any other method reports 0. The masked value 0 maps to 6, 2 to 9, 4 to 3, and 6 to 1.
    /// </summary>
    protected internal uint GetCompressionLevel()
    {
        TElZipArchiveDirectoryEntry with = this;
        uint result;
        if (with.CompressionMethod == 8 || with.CompressionMethod == 9)
        {
            if ((with.Flags & 6) == 0)
            {
                result = (uint) 6;
            }
            else
            {
                if ((with.Flags & 6) == 2)
                {
                    result = (uint) 9;
                }
                else
                {
                    if ((with.Flags & 6) == 4)
                    {
                        result = (uint) 3;
                    }
                    else
                    {
                        result = (uint) 1;
                    }
                }
            }
        }
        else
        {
            result = (uint) 0;
        }
        return result;
    }

    /// <summary>
    /// Picks the flag pair for the level band: 8 and above stores 2, 6 to 7 stores 0, 3 to 5 stores
    /// 4, and below 3 stores 6, each time clearing the old pair first. For example, setting 7
    /// stores 0, which GetCompressionLevel reads back as 6. For other methods nothing changes, so
    /// the compression method must be set before the level.
    /// </summary>
    protected internal void SetCompressionLevel(uint Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if (with.CompressionMethod == 8 ||
            with.CompressionMethod == 9)
        {
            if (Value >= 8)
            {
                // Writing through Flags updates the bit word in both headers at once.
                with.Flags = with.Flags & ~(6U) | 2;
            }
            else
            {
                if (Value >= 6)
                {
                    with.Flags = with.Flags & ~(6U) | 0;
                }
                else
                {
                    if (Value >= 3)
                    {
                        with.Flags = with.Flags & ~(6U) | 4;
                    }
                    else
                    {
                        with.Flags = with.Flags & ~(6U) | 6;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Read from the local header only while it alone is loaded, like the other header-backed
    /// getters.
    /// </summary>
    protected internal uint GetCRC32()
    {
        uint result;
        if (FLocalHeaderLoaded && !FCentralHeaderLoaded)
        {
            result = FLocalFileHeader.CRC32;
        }
        else
        {
            result = FCentralFileHeader.CRC32;
        }
        return result;
    }

    /// <summary>
    /// Written to both headers, so the value holds whichever header is written or read later.
    /// </summary>
    protected internal void SetCRC32(uint Value)
    {
        FLocalFileHeader.CRC32 = Value;
        FCentralFileHeader.CRC32 = Value;
    }

    protected internal uint GetVersionToExtract()
    {
        uint result;
        if (FLocalHeaderLoaded && !FCentralHeaderLoaded)
        {
            result = FLocalFileHeader.VersionToExtract;
        }
        else
        {
            result = FCentralFileHeader.VersionToExtract;
        }
        return result;
    }

    /// <summary>
    /// Usually called from AdjustVersionToExtract; setting it by hand is overwritten the next time
    /// that method runs.
    /// </summary>
    protected internal void SetVersionToExtract(uint Value)
    {
        FLocalFileHeader.VersionToExtract = Value;
        FCentralFileHeader.VersionToExtract = Value;
    }

    /// <summary>
    /// VersionMadeBy exists only in the central header, so the compatibility byte derived from it
    /// always reads the central copy, whichever header was loaded.
    /// </summary>
    protected internal uint GetVersionMadeBy()
    {
        return FCentralFileHeader.VersionMadeBy;
    }

    protected internal void SetVersionMadeBy(uint Value)
    {
        FCentralFileHeader.VersionMadeBy = Value;
    }

    /// <summary>
    /// Encrypted is flag value 1 in the flags word; StrongEncryption uses value 64 and
    /// LocalHeaderMasked value 0x2000 in the same word.
    /// </summary>
    protected internal bool GetEncrypted()
    {
        TElZipArchiveDirectoryEntry with = this;
        return ((with.Flags & 1) != 0);
    }

    /// <summary>
    /// Goes through Flags, so the bit is changed in both headers while all other bits keep their
    /// values.
    /// </summary>
    protected internal void SetEncrypted(bool Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if (Value)
        {
            with.Flags = with.Flags | 1;
        }
        else
        {
            with.Flags = with.Flags & ~(1U);
        }
    }

    protected internal bool GetStrongEncryption()
    {
        TElZipArchiveDirectoryEntry with = this;
        return ((with.Flags & 64) != 0);
    }

    protected internal void SetStrongEncryption(bool Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if (Value)
        {
            with.Flags = with.Flags | 64;
        }
        else
        {
            with.Flags = with.Flags & ~(64U);
        }
    }

    protected internal bool GetLocalHeaderMasked()
    {
        TElZipArchiveDirectoryEntry with = this;
        return ((with.Flags & 0x2000) != 0);
    }

    protected internal void SetLocalHeaderMasked(bool Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if (Value)
        {
            with.Flags = with.Flags | 0x2000;
        }
        else
        {
            with.Flags = with.Flags & ~(0x2000U);
        }
    }

    /// <summary>
    /// Reads the flags word from the header the Loaded flags select. SetFlags writes it to both
    /// headers, so every flag setter in this class updates both.
    /// </summary>
    protected internal uint GetFlags()
    {
        uint result;
        if (FLocalHeaderLoaded && !FCentralHeaderLoaded)
        {
            result = FLocalFileHeader.GeneralBitFlag;
        }
        else
        {
            result = FCentralFileHeader.GeneralBitFlag;
        }
        return result;
    }

    protected internal void SetFlags(uint Value)
    {
        FCentralFileHeader.GeneralBitFlag = Value;
        FLocalFileHeader.GeneralBitFlag = Value;
    }
    
    /// <summary>
    /// Before a central header is loaded, the offset is the position recorded in the local header.
    /// Afterwards the 32-bit field is used, where 0xFFFFFFFF means the real offset is in the Zip64
    /// extension, when one exists.
    /// </summary>
    protected internal ulong GetLocalHeaderOffset()
    {
        ulong result;
        if (FLocalHeaderLoaded && !FCentralHeaderLoaded)
        {
            result = FLocalFileHeader.Position;
        }
        else
        {
            result = FCentralFileHeader.LocalHeaderOffset;
            if (result == 0xffffffffL && FCentralFileHeader.Extensions.Zip64Info != null)
            {
                result = FCentralFileHeader.Extensions.Zip64Info.RelativeHeaderOffset;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Offsets below 0xFFFFFFFF fit the 32-bit field and also refresh an existing Zip64 value.
    /// Larger ones store the 0xFFFFFFFF marker and add a Zip64 extension. For example,
    /// 5,000,000,000 exceeds 4,294,967,295, so the field holds 0xFFFFFFFF and Zip64 holds the
    /// offset. Only the central header is touched.
    /// </summary>
    protected internal void SetLocalHeaderOffset(ulong Value)
    {
        if (Value < 0xffffffffL)
        {
            FCentralFileHeader.LocalHeaderOffset = (uint) Value;
            if (FCentralFileHeader.Extensions.Zip64Info != null)
            {
                FCentralFileHeader.Extensions.Zip64Info.RelativeHeaderOffset = Value;
            }
        }
        else
        {
            FCentralFileHeader.LocalHeaderOffset = 0xffffffff;
            FCentralFileHeader.Extensions.AddExtension(0x1);
            FCentralFileHeader.Extensions.Zip64Info.RelativeHeaderOffset = Value;
        }
    }

    /// <summary>
    /// Zero until a local header has been loaded, since only the local header records where the
    /// entry's data starts.
    /// </summary>
    protected internal ulong GetDataOffset()
    {
        ulong result;
        if (FLocalHeaderLoaded)
        {
            result = FLocalFileHeader.DataOffset;
        }
        else
        {
            result = (ulong) 0;
        }
        return result;
    }

    /// <summary>
    /// Zero while only a local header is known. Otherwise the 16-bit field is used, where 65535
    /// means the value sits in the Zip64 extension, when present.
    /// </summary>
    protected internal uint GetDiskNumberStart()
    {
        uint result;
        if (FLocalHeaderLoaded && !FCentralHeaderLoaded)
        {
            result = (uint) 0;
        }
        else
        {
            result = FCentralFileHeader.DiskNumberStart;
            if ((uint)(result) == 65535 && FCentralFileHeader.Extensions.Zip64Info != null)
            {
                result = FCentralFileHeader.Extensions.Zip64Info.DiskStart;
            }
        }
        return result;
    }

    /// <summary>
    /// Same pattern as SetLocalHeaderOffset, with 65535 as the marker: values from 65535 up are
    /// stored in a Zip64 extension of the central header.
    /// </summary>
    protected internal void SetDiskNumberStart(uint Value)
    {
        if (Value < 65535)
        {
            FCentralFileHeader.DiskNumberStart = Value;
            if (FCentralFileHeader.Extensions.Zip64Info != null)
            {
                FCentralFileHeader.Extensions.Zip64Info.DiskStart = Value;
            }
        }
        else
        {
            FCentralFileHeader.DiskNumberStart = 65535;
            FCentralFileHeader.Extensions.AddExtension(0x1);
            FCentralFileHeader.Extensions.Zip64Info.DiskStart = Value;
        }
    }

    /// <summary>
    /// The comment exists only in the central header; the array is returned and stored as given.
    /// </summary>
    protected internal byte[] GetComment()
    {
        return FCentralFileHeader.Comment;
    }
    
    protected internal void SetComment(byte[] Value)
    {
        FCentralFileHeader.Comment = Value;
    }

    /// <summary>
    /// Uses the same header selection and the same 0xFFFFFFFF Zip64 fallback as GetFileSize. When
    /// no Zip64 extension exists, the marker itself is returned.
    /// </summary>
    protected internal override ulong GetCompressedSize()
    {
        ulong result;
        if (FLocalHeaderLoaded && !FCentralHeaderLoaded)
        {
            result = FLocalFileHeader.CompressedSize;
            if (result == 0xffffffffL && FLocalFileHeader.Extensions.Zip64Info != null)
            {
                result = FLocalFileHeader.Extensions.Zip64Info.CompressedSize;
            }
        }
        else
        {
            result = FCentralFileHeader.CompressedSize;
            if (result == 0xffffffffL && FCentralFileHeader.Extensions.Zip64Info != null)
            {
                result = FCentralFileHeader.Extensions.Zip64Info.CompressedSize;
            }
        }
        return result;
    }

    /// <summary>
    /// Sizes below 0xFFFFFFFF go into the 32-bit fields of both headers and into any existing Zip64
    /// entries. Larger sizes set the marker and add Zip64 extensions to both headers, which later
    /// raises the version to extract to at least 45.
    /// </summary>
    protected internal override void SetCompressedSize(ulong Value)
    {
        if (Value < 0xffffffffL)
        {
            FLocalFileHeader.CompressedSize = (uint) Value;
            FCentralFileHeader.CompressedSize = (uint) Value;
            if (FLocalFileHeader.Extensions.Zip64Info != null)
            {
                FLocalFileHeader.Extensions.Zip64Info.CompressedSize = Value;
            }
            if (FCentralFileHeader.Extensions.Zip64Info != null)
            {
                
                FCentralFileHeader.Extensions.Zip64Info.CompressedSize = Value;
            }
        }
        else
        {
            FLocalFileHeader.CompressedSize = 0xffffffff;
            FLocalFileHeader.Extensions.AddExtension(0x1);
            FLocalFileHeader.Extensions.Zip64Info.CompressedSize = Value;
            FCentralFileHeader.CompressedSize = 0xffffffff;
            FCentralFileHeader.Extensions.AddExtension(0x1);
            FCentralFileHeader.Extensions.Zip64Info.CompressedSize = Value;
        }
    }
    
    /// <summary>
    /// Only Unix-compatible entries keep a creation time. Other entries, and Unix entries without
    /// one, return a DateTime with zero ticks.
    /// </summary>
    protected internal override DateTime GetFileDateCreated()
    {
        TElZipArchiveDirectoryEntry with = this;
        DateTime result = new DateTime(0);
        if ((byte) with.FileAttributesCompatibility == 3 && with.UnixAttributes.CreateTimeAvailable)
        {
            result = with.UnixAttributes.CreateTime;
        }
        return result;
    }

    /// <summary>
    /// Ignored unless the compatibility byte is 3, so creation times of DOS entries are not stored
    /// through this property.
    /// </summary>
    protected internal override void SetFileDateCreated(DateTime Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if ((byte) with.FileAttributesCompatibility == 3)
        {
            with.UnixAttributes.CreateTime = Value;
        }
    }
    
    /// <summary>
    /// Defaults to the DOS modification time and is replaced by the Unix one for Unix entries that
    /// have it.
    /// </summary>
    protected internal override DateTime GetFileDateModified()
    {
        TElZipArchiveDirectoryEntry with = this;
        DateTime result = with.Attributes.ModTime;
        if ((byte) with.FileAttributesCompatibility == 3 && with.UnixAttributes.ModifyTimeAvailable)
        {
            result = with.UnixAttributes.ModifyTime;
        }
        return result;
    }

    /// <summary>
    /// The DOS time is always updated; Unix entries also get the Unix modify time, so both getters
    /// agree.
    /// </summary>
    protected internal override void SetFileDateModified(DateTime Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        with.Attributes.ModTime = Value;
        if ((byte) with.FileAttributesCompatibility == 3)
        {
            with.UnixAttributes.ModifyTime = Value;
        }
    }

    /// <summary>
    /// Same rule as the creation date: zero ticks unless the entry is Unix-compatible and has an
    /// access time.
    /// </summary>
    protected internal override DateTime GetFileDateAccessed()
    {
        TElZipArchiveDirectoryEntry with = this;
        DateTime result = new DateTime(0);
        if ((byte) with.FileAttributesCompatibility == 3 && with.UnixAttributes.AccessTimeAvailable)
        {
            result = with.UnixAttributes.AccessTime;
        }
        return result;
    }

    /// <summary>
    /// Ignored for non-Unix entries, like SetFileDateCreated.
    /// </summary>
    protected internal override void SetFileDateAccessed(DateTime Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if ((byte)with.FileAttributesCompatibility == 3)
        {
            with.UnixAttributes.AccessTime = Value;
        }
    }

    /// <summary>
    /// Returns only the last path component. The full archive path is in FFileName, and Path
    /// rebuilds it from the parent chain.
    /// </summary>
    protected internal override string GetFileName()
    {
        return FFileNameLastComponent;
    }
    
    /// <summary>
    /// Renames the entry within its parent. The new name is trimmed, and if the parent already has
    /// a child under it the call returns without changing anything, which includes renaming to the
    /// current name. Otherwise the old keys are removed from both parent dictionaries, the new ones
    /// added, and the full path rebuilt from the parent's path, with "/" appended for a directory.
    /// FParent must be set first for the entry to be indexed.
    /// </summary>
    protected internal override void SetFileName(string Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        string S = SBStrUtils.__Global.PathTrim(Value);
        // Only an exact-case match in the parent's dictionary stops the rename.
        if (with.Parent != null && with.Parent.FEntriesDict.ContainsKey(S))
        {
            return;
        }
        // A new entry has an empty short name, which was never indexed, so there is nothing to
        // remove.
        if (with.Parent != null &&
            (FFileNameLastComponent != null && FFileNameLastComponent.Length > 0))
        {
            with.Parent.FEntriesDict.Remove(FFileNameLastComponent);
            with.Parent.FEntriesDictNoCase.Remove(SBStrUtils.__Global.StringToLower(FFileNameLastComponent));
        }
        FFileNameLastComponent = S;
        if (with.Parent != null &&
            (FFileNameLastComponent != null && FFileNameLastComponent.Length > 0))
        {
            with.Parent.FEntriesDict.SetItem(FFileNameLastComponent, this);
            with.Parent.FEntriesDictNoCase.SetItem(
                SBStrUtils.__Global.StringToLower(FFileNameLastComponent), this);
        }
        string P;
        if (with.Parent != null)
        {
            // The joined parent path and short name pass through ZipPathReverseSlashes before
            // being stored as the full name.
            P = SBStrUtils.__Global.ZipPathReverseSlashes(SBStrUtils.__Global.PathConcatenate(with.Parent.Path,
                FFileNameLastComponent));
        }
        else
        {
            P = FFileNameLastComponent;
        }
        // The trailing "/" marks directories in the stored name; SetIsDirectory relies on
        // RefreshFileName to add or remove it later.
        if (with.IsDirectory)
        {
            P += "/";
        }
        FFileName = P;
    }

    /// <summary>
    /// Uses the same header selection and 0xFFFFFFFF Zip64 fallback as GetCompressedSize.
    /// </summary>
    protected internal override ulong GetFileSize()
    {
        ulong result;
        if (FLocalHeaderLoaded && !FCentralHeaderLoaded)
        {
            result = FLocalFileHeader.OriginalSize;
            if (result == 0xffffffffL && FLocalFileHeader.Extensions.Zip64Info != null)
            {
                result = FLocalFileHeader.Extensions.Zip64Info.OriginalSize;
            }
        }
        else
        {
            result = FCentralFileHeader.OriginalSize;
            if (result == 0xffffffffL && FCentralFileHeader.Extensions.Zip64Info != null)
            {
                result = FCentralFileHeader.Extensions.Zip64Info.OriginalSize;
            }
        }
        return result;
    }

    /// <summary>
    /// Same split as SetCompressedSize: the 32-bit fields for small sizes, the marker plus Zip64
    /// extensions in both headers for 0xFFFFFFFF and above.
    /// </summary>
    protected internal override void SetFileSize(ulong Value)
    {
        if (Value < 0xffffffffL)
        {
            FLocalFileHeader.OriginalSize = (uint) Value;
            FCentralFileHeader.OriginalSize = (uint) Value;
            if (FLocalFileHeader.Extensions.Zip64Info != null)
            {
                FLocalFileHeader.Extensions.Zip64Info.OriginalSize = Value;
            }
            if (FCentralFileHeader.Extensions.Zip64Info != null)
            {
                
                FCentralFileHeader.Extensions.Zip64Info.OriginalSize = Value;
            }
        }
        else
        {
            FLocalFileHeader.OriginalSize = 0xffffffff;
            FLocalFileHeader.Extensions.AddExtension(0x1);
            FLocalFileHeader.Extensions.Zip64Info.OriginalSize = Value;
            FCentralFileHeader.OriginalSize = 0xffffffff;
            FCentralFileHeader.Extensions.AddExtension(0x1);
            FCentralFileHeader.Extensions.Zip64Info.OriginalSize = Value;
        }
    }

    protected internal override bool GetIsDirectory()
    {
        return FIsDirectory;
    }

    /// <summary>
    /// Changes the directory state. The current short name is kept, the flag flipped, and
    /// RefreshFileName rebuilds the full name so the trailing "/" appears or disappears; the DOS
    /// directory attribute is then updated to match. An unchanged value returns at once.
    /// </summary>
    protected internal override void SetIsDirectory(bool Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if (Value == with.IsDirectory)
        {
            return;
        }
        // The short name must be read before the flag changes, since RefreshFileName rebuilds the
        // full name from it using the new flag.
        string S = with.FileName;
        FIsDirectory = Value;
        with.RefreshFileName(S);
        FAttributes.Directory = Value;
    }

    /// <summary>
    /// WinZip AES encryption is recognised solely by method 99 in the selected header.
    /// </summary>
    protected internal bool GetWinZipEncryption()
    {
        bool result;
        if (FLocalHeaderLoaded && !FCentralHeaderLoaded)
        {
            result = (FLocalFileHeader.CompressionMethod == 99);
        }
        else
        {
            result = (FCentralFileHeader.CompressionMethod == 99);
        }
        return result;
    }
    
    /// <summary>
    /// Turning it on adds an AES extension, moves the current method into it and puts 99 in each
    /// header. Turning it off restores the method from the extension before removing it, so those
    /// two steps must stay in that order. Nothing happens when the entry is already in the
    /// requested state.
    /// </summary>
    protected internal void SetWinZipEncryption(bool Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if (Value == with.WinZipEncryption)
        {
            return;
        }
        if (Value)
        {
            FLocalFileHeader.Extensions.AddExtension(0x9901);
            FLocalFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod =
                FLocalFileHeader.CompressionMethod;
            FLocalFileHeader.CompressionMethod = 99;
            FCentralFileHeader.Extensions.AddExtension(0x9901);
            FCentralFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod =
                FCentralFileHeader.CompressionMethod;
            FCentralFileHeader.CompressionMethod = 99;
        }
        else
        {
            FLocalFileHeader.CompressionMethod = FLocalFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod;
            FLocalFileHeader.Extensions.RemoveExtensionByType(0x9901, -1);
            FCentralFileHeader.CompressionMethod = FCentralFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod;
            FCentralFileHeader.Extensions.RemoveExtensionByType(0x9901, -1);
        }
    }

    /// <summary>
    /// Returns 0 unless the entry is WinZip-encrypted and the selected header has an AES extension.
    /// </summary>
    protected internal uint GetWinZipEncryptionVersion()
    {
        TElZipArchiveDirectoryEntry with = this;
        uint result = (uint) 0;
        if (with.WinZipEncryption)
        {
            if (FLocalHeaderLoaded && !FCentralHeaderLoaded)
            {
                if (FLocalFileHeader.Extensions.WinZipAesInfo != null)
                {
                    result = FLocalFileHeader.Extensions.WinZipAesInfo.Version;
                }
            }
            else
            {
                if (FCentralFileHeader.Extensions.WinZipAesInfo != null)
                {
                    result = FCentralFileHeader.Extensions.WinZipAesInfo.Version;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Only versions 1 and 2 are accepted; any other value raises a fatal error. The call is
    /// ignored entirely when the entry is not WinZip-encrypted.
    /// </summary>
    protected internal void SetWinZipEncryptionVersion(uint Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if (with.WinZipEncryption)
        {
            if (Value == 1 || Value == 2)
            {
                FLocalFileHeader.Extensions.WinZipAesInfo.Version = Value;
                FCentralFileHeader.Extensions.WinZipAesInfo.Version = Value;
            }
            else
            {
                throw new SBZipUtils.EElZipFatalError(0x1E803, "Invalid property value");
            }
        }
    }

    /// <summary>
    /// Key strength codes 1, 2 and 3 map to 128, 192 and 256 bits. Any other stored code is
    /// returned as it is, and the result is 0 when the entry is not WinZip-encrypted.
    /// </summary>
    protected internal uint GetWinZipAesKeySize()
    {
        TElZipArchiveDirectoryEntry with = this;
        uint result = (uint) 0;
        if (with.WinZipEncryption)
        {
            if (with.LocalHeaderLoaded && !FCentralHeaderLoaded)
            {
                if (FLocalFileHeader.Extensions.WinZipAesInfo != null)
                {
                    result = FLocalFileHeader.Extensions.WinZipAesInfo.KeyStrength;
                }
            }
            else
            {
                if (FCentralFileHeader.Extensions.WinZipAesInfo != null)
                {
                    result = FCentralFileHeader.Extensions.WinZipAesInfo.KeyStrength;
                }
            }
            if (result == 1)
            {
                result = (uint) 128;
            }
            else
            {
                if (result == 2)
                {
                    result = (uint) 192;
                }
                else
                {
                    if (result == 3)
                    {
                        result = (uint) 256;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Reverses the mapping from bits to strength codes. Sizes other than 128, 192 and 256 raise a
    /// fatal error, and nothing changes when the entry is not WinZip-encrypted.
    /// </summary>
    protected internal void SetWinZipAesKeySize(uint Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        if (with.WinZipEncryption)
        {
            uint K;
            if (Value == 128)
            {
                K = (uint) 1;
            }
            else
            {
                if (Value == 192)
                {
                    K = (uint) 2;
                }
                else
                {
                    if (Value == 256)
                    {
                        K = (uint) 3;
                    }
                    else
                    {
                        throw new SBZipUtils.EElZipFatalError(0x1E803, "Invalid property value");
                    }
                }
            }
            FLocalFileHeader.Extensions.WinZipAesInfo.KeyStrength = (byte) K;
            FCentralFileHeader.Extensions.WinZipAesInfo.KeyStrength = (byte) K;
        }
    }
    

    /// <summary>
    /// Rebuilds FFileNameLastComponent and FFileName from a short name without touching the
    /// parent's dictionaries. It fits changes where the short name stays the same, such as the
    /// directory flag.
    /// </summary>
    protected internal void RefreshFileName(string Value)
    {
        TElZipArchiveDirectoryEntry with = this;
        FFileNameLastComponent = SBStrUtils.__Global.PathTrim(Value);
        string P;
        if (with.Parent != null)
        {
            P = SBStrUtils.__Global.ZipPathReverseSlashes(SBStrUtils.__Global.PathConcatenate(with.Parent.Path,
                FFileNameLastComponent));
        }
        else
        {
            P = FFileNameLastComponent;
        }
        if (with.IsDirectory)
        {
            P += "/";
        }
        FFileName = P;
    }

    protected internal int GetSignatureCount()
    {
        return ((FSignatures) as SBUtils.TSBDisposableObjectList).Count;
    }

    protected internal bool GetSigned()
    {
        return ((FSignatures) as SBUtils.TSBDisposableObjectList).Count > 0;
    }

    protected internal TElZipArchiveDirectoryEntry GetParent()
    {
        return (FParent) as TElZipArchiveDirectoryEntry;
    }

    protected internal TElZipArchiveDirectoryEntry GetEntries(int Index)
    {
        TElZipArchiveDirectoryEntry with = this;
        return (with.InternalGetEntries(Index)) as TElZipArchiveDirectoryEntry;
    }

    /// <summary>
    /// Any index outside the list, negative ones included, returns null instead of throwing.
    /// </summary>
    protected internal TElZipStrongEncryptionSignatureInfo GetSignature(int Index)
    {
        if (Index >= 0 && Index < ((FSignatures) as SBUtils.TSBDisposableObjectList).Count)
        {
            return (((FSignatures)[Index]) as TElZipStrongEncryptionSignatureInfo);
        }
        else
        {
            return null;
        }
    }

    public TElZipArchiveDirectoryEntry() : this((SBArcBase.TElBaseArchive) null){}
    /// <summary>
    /// The owner must be a TElZipReader; any other owner is rejected with a fatal error before any
    /// field is set, because many methods cast FOwner to that type.
    /// </summary>
    public TElZipArchiveDirectoryEntry(SBArcBase.TElBaseArchive Owner) : base(Owner)
    {
        TElZipArchiveDirectoryEntry with = this;

        if (!(Owner is TElZipReader))
        {
            throw new SBZipUtils.EElZipFatalError(0x1E801, "Invalid class owner");
        }
        FSignatures = new SBUtils.TSBDisposableObjectList();
        FAttributes = new TElZipDosFileAttributes();
        FUnixAttributes = new TElZipUnixFileAttributes();
        FExtractionPath = "";
        FExtractionStream = null;
        FInputPath = "";
        FInputStream = null;
        FFreeInputStream = false;
        FInputData = SBUtils.__Global.EmptyArray();
        FLocalFileHeader = new SBZipEntities.TElZipLocalFileHeader();
        FCentralFileHeader = new SBZipEntities.TElZipCentralFileHeader();
        FLocalHeaderLoaded = false;
        FCentralHeaderLoaded = false;
        FStrongEncryptionInfoLoaded = false;
        FStrongEncryptionInfo = new TElZipStrongEncryptionInfo();
        FProcess = true;
        FAlreadyCompressed = false;
        FFileName = "";
        FFileNameLastComponent = "";
        FEntriesDict = new SBDictionary.TElDictionary();
        FEntriesDictNoCase = new SBDictionary.TElDictionary();
        // These two setters write into the headers created just above, so they must come after
        // them. VersionMadeBy 20 has a high byte of 0, so new entries start with DOS
        // compatibility.
        with.VersionToExtract = (uint) 10;
        with.VersionMadeBy = (uint) 20;
    }

    /// <summary>
    /// Children are cleared first, because ClearEntries uses the child list and both dictionaries.
    /// Signatures are then freed before the list holding them. After that the owned headers,
    /// attributes and dictionaries are freed. The two streams are only set to null here, not
    /// closed.
    /// </summary>
    public override void Destroy()
    {
        TElZipArchiveDirectoryEntry with = this;
        ClearEntries();
        with.ClearSignatures();
        object TempBase0 = FAttributes;
        SBUtils.__Global.FreeAndNil( ref TempBase0 );
        FAttributes = (TElZipDosFileAttributes) TempBase0;
        object TempBase1 = FUnixAttributes;
        SBUtils.__Global.FreeAndNil( ref TempBase1 );
        FUnixAttributes = (TElZipUnixFileAttributes) TempBase1;
        object TempBase2 = FCentralFileHeader;
        SBUtils.__Global.FreeAndNil( ref TempBase2 );
        FCentralFileHeader = (SBZipEntities.TElZipCentralFileHeader) TempBase2;
        object TempBase3 = FLocalFileHeader;
        SBUtils.__Global.FreeAndNil( ref TempBase3 );
        FLocalFileHeader = (SBZipEntities.TElZipLocalFileHeader) TempBase3;
        object TempBase4 = FStrongEncryptionInfo;
        SBUtils.__Global.FreeAndNil( ref TempBase4 );
        FStrongEncryptionInfo = (TElZipStrongEncryptionInfo) TempBase4;
        object TempBase5 = FEntriesDict;
        SBUtils.__Global.FreeAndNil( ref TempBase5 );
        FEntriesDict = (SBDictionary.TElDictionary) TempBase5;
        object TempBase6 = FEntriesDictNoCase;
        SBUtils.__Global.FreeAndNil( ref TempBase6 );
        FEntriesDictNoCase = (SBDictionary.TElDictionary) TempBase6;
        object TempBase7 = FSignatures;
        SBUtils.__Global.FreeAndNil( ref TempBase7 );
        FSignatures = (SBUtils.TSBDisposableObjectList) TempBase7;
        SBUtils.__Global.ReleaseString( ref FExtractionPath );
        SBUtils.__Global.ReleaseString( ref FInputPath );
        SBUtils.__Global.ReleaseString( ref FFileName );
        SBUtils.__Global.ReleaseString( ref FFileNameLastComponent );
        FExtractionStream = null;
        FInputStream = null;
        SBUtils.__Global.ReleaseArray( ref FInputData );
        base.Destroy();
    }

    /// <summary>
    /// Drops signatures and child entries but keeps the entry's own headers, attributes and name.
    /// </summary>
    public void Clear()
    {
        TElZipArchiveDirectoryEntry with = this;
        with.ClearSignatures();
        ClearEntries();
    }

    /// <summary>
    /// Adds an entry for APath below this directory and returns it. It returns the existing entry
    /// when the path is already present, and null when this entry is not a directory. A path with a
    /// first component is split: the matching child directory is found or created, then the rest of
    /// the path is added to it recursively, and each new entry is reported to the owner through
    /// DoEntryAdded.
    /// </summary>
    public TElZipArchiveDirectoryEntry AddEntry(string APath)
    {
        TElZipArchiveDirectoryEntry with = this;
        TElZipArchiveDirectoryEntry result;
        if (!with.IsDirectory)
        {
            return null;
        }
        result = with.EntryWithPath(APath);
        if (result != null)
        {
            return result;
        }
        string FirstCmp = SBStrUtils.__Global.ZipPathFirstComponent(APath);
        if ((FirstCmp == null || FirstCmp.Length == 0))
        {
            result = new TElZipArchiveDirectoryEntry(FOwner);
            // The parent is set before the name so that SetFileName indexes the child in this
            // directory's dictionaries and builds its full path from this directory's path.
            result.FParent = this;
            result.FileName = APath;
            if (SBStrUtils.__Global.PathIsDirectory(APath))
            {
                // The directory flag is set after the name, so SetIsDirectory appends "/" to the
                // already built full name through RefreshFileName.
                result.IsDirectory = true;
            }
            with.AddEntry(result);
            ((FOwner) as TElZipReader).DoEntryAdded(result);
        }
        else
        {
            TElZipArchiveDirectoryEntry NewEntry = with.EntryWithName(FirstCmp);
            if (NewEntry == null)
            {
                NewEntry = new TElZipArchiveDirectoryEntry(FOwner);
                NewEntry.FParent = this;
                // An intermediate component always becomes a directory entry, so the recursive
                // call below can add children to it.
                NewEntry.FileName = FirstCmp;
                NewEntry.IsDirectory = true;
                with.AddEntry(NewEntry);
                ((FOwner) as TElZipReader).DoEntryAdded(NewEntry);
            }
            result = NewEntry.AddEntry(SBStrUtils.__Global.PathCutFirstComponent(APath));
        }
        SBUtils.__Global.ReleaseString( ref FirstCmp );
        return result;
    }

    /// <summary>
    /// Adds APath as a single direct child, whatever separators it contains, unless an entry
    /// already exists at that path. EntryWithPath can later find such entries through its
    /// whole-path fallback.
    /// </summary>
    public TElZipArchiveDirectoryEntry AddUnparsedEntry(string APath)
    {
        TElZipArchiveDirectoryEntry with = this;
        TElZipArchiveDirectoryEntry result;
        if (!with.IsDirectory)
        {
            return null;
        }
        result = with.EntryWithPath(APath);
        if (result != null)
        {
            return result;
        }
        result = new TElZipArchiveDirectoryEntry(FOwner);
        result.FParent = this;
        result.FileName = APath;
        if (SBStrUtils.__Global.PathIsDirectory(APath))
        {
            result.IsDirectory = true;
        }
        with.AddEntry(result);
        ((FOwner) as TElZipReader).DoEntryAdded(result);
        return result;
    }

    /// <summary>
    /// Works like AddEntry but without the initial lookup of the whole path. Only intermediate
    /// directories are reused, and a new leaf entry is always created and reported.
    /// </summary>
    public TElZipArchiveDirectoryEntry AddNewEntry(string APath)
    {
        TElZipArchiveDirectoryEntry with = this;
        TElZipArchiveDirectoryEntry result;
        if (!with.IsDirectory)
        {
            return null;
        }
        string FirstCmp = SBStrUtils.__Global.ZipPathFirstComponent(APath);
        if ((FirstCmp == null || FirstCmp.Length == 0))
        {
            result = new TElZipArchiveDirectoryEntry(FOwner);
            result.FParent = this;
            result.FileName = APath;
            if (SBStrUtils.__Global.PathIsDirectory(APath))
            {
                result.IsDirectory = true;
            }
            with.AddEntry(result);
            ((FOwner) as TElZipReader).DoEntryAdded(result);
        }
        else
        {
            TElZipArchiveDirectoryEntry NewEntry = with.EntryWithName(FirstCmp);
            if (NewEntry == null)
            {
                NewEntry = new TElZipArchiveDirectoryEntry(FOwner);
                NewEntry.FParent = this;
                NewEntry.FileName = FirstCmp;
                NewEntry.IsDirectory = true;
                with.AddEntry(NewEntry);
                ((FOwner) as TElZipReader).DoEntryAdded(NewEntry);
            }
            result = NewEntry.AddNewEntry(SBStrUtils.__Global.PathCutFirstComponent(APath));
        }
        SBUtils.__Global.ReleaseString( ref FirstCmp );
        return result;
    }

    /// <summary>
    /// Removes a direct child. Its subtree is cleared and reported first, then the child itself is
    /// reported, its keys are dropped from both dictionaries, and the result of InternalRemoveEntry
    /// is returned.
    /// </summary>
    public bool RemoveEntry(TElZipArchiveDirectoryEntry Entry)
    {
        TElZipArchiveDirectoryEntry with = this;
        Entry.ClearEntries();
        ((FOwner) as TElZipReader).DoEntryRemoved(Entry);
        FEntriesDict.Remove(Entry.FileName);
        FEntriesDictNoCase.Remove(SBStrUtils.__Global.StringToLower(Entry.FileName));
        return with.InternalRemoveEntry(Entry);
    }

    /// <summary>
    /// Removes the entry at APath with a case-sensitive match and returns false when no entry
    /// was found.
    /// </summary>
    public bool RemoveEntry(string APath)
    {
        TElZipArchiveDirectoryEntry with = this;
        return with.RemoveEntry(APath, true);
    }

    /// <summary>
    /// Walks the path like EntryWithPath, descending into the child named by the first component.
    /// It returns false when this entry is not a directory or when any component is missing.
    /// </summary>
    public bool RemoveEntry(string APath, bool CaseSensitive)
    {
        TElZipArchiveDirectoryEntry with = this;
        bool result = false;
        if (!with.IsDirectory)
        {
            return result;
        }
        TElZipArchiveDirectoryEntry Entry;
        string FirstCmp = SBStrUtils.__Global.ZipPathFirstComponent(APath);
        if ((FirstCmp == null) || FirstCmp.Length == 0)
        {
            Entry = with.EntryWithName(APath, CaseSensitive);
            if (Entry != null)
            {
                result = with.RemoveEntry(Entry);
            }
        }
        else
        {
            Entry = with.EntryWithName(FirstCmp, CaseSensitive);
            if (Entry != null)
            {
                result = Entry.RemoveEntry(SBStrUtils.__Global.PathCutFirstComponent(APath), CaseSensitive);
            }
        }
        SBUtils.__Global.ReleaseString( ref FirstCmp );
        return result;
    }

    /// <summary>
    /// Recursively clears and frees every child, depth first, reporting each one to the owner
    /// through DoEntryRemoved before it is freed. It then empties the list and both dictionaries.
    /// For an empty list the stop-value guard skips the loop.
    /// </summary>
    protected internal override void ClearEntries()
    {
        int I;
        int StopVal_ForVariable;
        StopVal_ForVariable = FEntries.Count - 1;
        I = 0;
        if (I <= StopVal_ForVariable)
        {
            StopVal_ForVariable++;
            do
            {
                TElZipArchiveDirectoryEntry Entry = (FEntries[I]) as TElZipArchiveDirectoryEntry;
                // The child's own children are cleared first, so the owner hears about the deepest
                // entries before their parents.
                Entry.ClearEntries();
                ((FOwner) as TElZipReader).DoEntryRemoved(Entry);
                object TempBase0 = Entry;
                SBUtils.__Global.FreeAndNil( ref TempBase0 );
                Entry = (TElZipArchiveDirectoryEntry) TempBase0;
                I++;
            } while (!(I == StopVal_ForVariable));
        }
        FEntries.Clear();
        FEntriesDict.Clear();
        FEntriesDictNoCase.Clear();
    }

    public int RemoveEntries(string Filter)
    {
        int result = 0;
        return result;
    }

    /// <summary>
    /// Case-sensitive lookup through the exact-name dictionary.
    /// </summary>
    public TElZipArchiveDirectoryEntry EntryWithName(string AName)
    {
        TElZipArchiveDirectoryEntry with = this;
        return with.EntryWithName(AName, true);
    }

    /// <summary>
    /// Looks up a direct child by its trimmed name, either exactly or through the lowercased
    /// dictionary. It returns null for a non-directory or an unknown name.
    /// </summary>
    public TElZipArchiveDirectoryEntry EntryWithName(string AName, bool CaseSensitive)
    {
        TElZipArchiveDirectoryEntry with = this;
        TElZipArchiveDirectoryEntry result = null;
        if (!with.IsDirectory)
        {
            return result;
        }
        string S1 = SBStrUtils.__Global.PathTrim(AName);
        try
        {
            if (CaseSensitive)
            {
                result = (FEntriesDict.GetItem(S1)) as TElZipArchiveDirectoryEntry;
            }
            else
            {
                result = (FEntriesDictNoCase.GetItem(SBStrUtils.__Global.StringToLower(S1))) as
                    TElZipArchiveDirectoryEntry;
            }
        }
        finally
        {
            SBUtils.__Global.ReleaseString( ref S1 );
        }
        return result;
    }

    public TElZipArchiveDirectoryEntry EntryWithPath(string APath)
    {
        TElZipArchiveDirectoryEntry with = this;
        return with.EntryWithPath(APath, true);
    }

    /// <summary>
    /// Resolves a path one component at a time, recursing into the child named by the first
    /// component. When no child matches that component, the whole path is tried as a single name,
    /// which is how entries added by AddUnparsedEntry are found; any exception in that attempt
    /// yields null.
    /// </summary>
    public TElZipArchiveDirectoryEntry EntryWithPath(string APath, bool CaseSensitive)
    {
        TElZipArchiveDirectoryEntry with = this;
        TElZipArchiveDirectoryEntry result;
        if (!with.IsDirectory)
        {
            return null;
        }
        string FirstCmp = SBStrUtils.__Global.ZipPathFirstComponent(APath);
        // No first component means APath is a single name within this directory.
        if ((FirstCmp == null || FirstCmp.Length == 0))
        {
            result = with.EntryWithName(APath, CaseSensitive);
        }
        else
        {
            TElZipArchiveDirectoryEntry Entry = with.EntryWithName(FirstCmp, CaseSensitive);
            if (Entry == null)
            {
                try
                {
                    result = with.EntryWithName(APath, CaseSensitive);
                }
                catch (Exception)
                {
                    result = null;
                }
            }
            else
            {
                result = Entry.EntryWithPath(SBStrUtils.__Global.PathCutFirstComponent(APath), CaseSensitive);
            }
        }
        SBUtils.__Global.ReleaseString( ref FirstCmp );
        return result;
    }

    public bool LocalHeaderLoaded
    {
        get
        {
            return FLocalHeaderLoaded;
        }
    }

    public bool CentralHeaderLoaded
    {
        get
        {
            return FCentralHeaderLoaded;
        }
    }

    /// <summary>
    /// Setting this to true makes UpdateInternalFileData write the strong encryption extension into
    /// both headers.
    /// </summary>
    public bool StrongEncryptionInfoLoaded
    {
        get
        {
            return FStrongEncryptionInfoLoaded;
        }
        set
        {
            FStrongEncryptionInfoLoaded = value;
        }
    }

    public TElZipArchiveDirectoryEntry Parent
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetParent();
        }
    }

    [System.Runtime.CompilerServices.IndexerName("Entries")]
    public TElZipArchiveDirectoryEntry this[int index]
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetEntries(index);
        }
    }

    public string Path
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetPath();
        }
    }

    /// <summary>
    /// The getter reads the selected header; the setter writes both headers.
    /// </summary>
    public uint Flags
    {
        get
        {
            TElZipArchiveDirectoryEntry with =
                this;
            return with.GetFlags();
        }
        set
        {
            TElZipArchiveDirectoryEntry with =
                this;
            with.SetFlags(value);
        }
    }

    /// <summary>
    /// Setting this also recomputes the version to extract, and for WinZip-encrypted entries it
    /// changes the method stored in the AES extension.
    /// </summary>
    public uint CompressionMethod
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetCompressionMethod();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetCompressionMethod(value);
        }
    }

    /// <summary>
    /// Meaningful only for methods 8 and 9; the value is banded into flag bits, so reading it back
    /// can give a different number.
    /// </summary>
    public uint CompressionLevel
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetCompressionLevel();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetCompressionLevel(value);
        }
    }

    public uint CRC32
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetCRC32();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetCRC32(value);
        }
    }

    public uint VersionToExtract
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetVersionToExtract();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetVersionToExtract(value);
        }
    }

    /// <summary>
    /// Stored only in the central header; its high byte is the compatibility value used throughout
    /// the load and update methods.
    /// </summary>
    public uint VersionMadeBy
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetVersionMadeBy();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetVersionMadeBy(value);
        }
    }

    public byte FileAttributesCompatibility
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetFileAttributesCompatibility();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetFileAttributesCompatibility(value);
        }
    }

    public bool Encrypted
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetEncrypted();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetEncrypted(value);
        }
    }

    /// <summary>
    /// True as soon as at least one signature has been loaded from a central header.
    /// </summary>
    public bool Signed
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetSigned();
        }
    }

    public bool StrongEncryption
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetStrongEncryption();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetStrongEncryption(value);
        }
    }

    public bool WinZipEncryption
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetWinZipEncryption();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetWinZipEncryption(value);
        }
    }

    public uint WinZipEncryptionVersion
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetWinZipEncryptionVersion();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetWinZipEncryptionVersion(value);
        }
    }

    public uint WinZipAesKeySize
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetWinZipAesKeySize();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetWinZipAesKeySize(value);
        }
    }

    public bool LocalHeaderMasked
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetLocalHeaderMasked();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetLocalHeaderMasked(value);
        }
    }

    /// <summary>
    /// Values of 0xFFFFFFFF and above are moved into a Zip64 extension of the central header.
    /// </summary>
    public ulong LocalHeaderOffset
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetLocalHeaderOffset();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetLocalHeaderOffset(value);
        }
    }

    /// <summary>
    /// Read-only, and zero until a local header has been loaded.
    /// </summary>
    public ulong DataOffset
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetDataOffset();
        }
    }

    public uint DiskNumberStart
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetDiskNumberStart();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetDiskNumberStart(value);
        }
    }

    public TElZipStrongEncryptionInfo StrongEncryptionInfo
    {
        get
        {
            return FStrongEncryptionInfo;
        }
    }

    public int SignatureCount
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetSignatureCount();
        }
    }

    /// <summary>
    /// Returns null for out-of-range indexes rather than throwing.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public TElZipStrongEncryptionSignatureInfo get_Signatures( int Index)
    {
        TElZipArchiveDirectoryEntry with = this;
        return with.GetSignature(Index);
    }

    public bool Process
    {
        get
        {
            return FProcess;
        }
        set
        {
            FProcess = value;
        }
    }

    /// <summary>
    /// Returns the entry's own attribute object; changes made through it reach the headers only
    /// when UpdateInternalFileData runs.
    /// </summary>
    public TElZipDosFileAttributes Attributes
    {
        get
        {
            return FAttributes;
        }
    }

    /// <summary>
    /// Changes made through this object are written into the external attributes and extensions
    /// only by UpdateInternalFileData, and only for entries with compatibility value 3.
    /// </summary>
    public TElZipUnixFileAttributes UnixAttributes
    {
        get
        {
            return FUnixAttributes;
        }
    }

    /// <summary>
    /// The comment is stored only in the central header.
    /// </summary>
    public byte[] Comment
    {
        get
        {
            TElZipArchiveDirectoryEntry with = this;
            return with.GetComment();
        }
        set
        {
            TElZipArchiveDirectoryEntry with = this;
            with.SetComment(value);
        }
    }

    public string ExtractionPath
    {
        get
        {
            return FExtractionPath;
        }
        set
        {
            FExtractionPath = value;
        }
    }

    public System.IO.Stream ExtractionStream
    {
        get
        {
            return FExtractionStream;
        }
        set
        {
            FExtractionStream = value;
        }
    }

    public string InputPath
    {
        get
        {
            return FInputPath;
        }
        set
        {
            FInputPath = value;
        }
    }

    public System.IO.Stream InputStream
    {
        get
        {
            return FInputStream;
        }
        set
        {
            FInputStream = value;
        }
    }

    public byte[] InputData
    {
        get
        {
            return FInputData;
        }
        set
        {
            FInputData = value;
        }
    }

    public bool FreeInputStream
    {
        get
        {
            return FFreeInputStream;
        }
        set
        {
            FFreeInputStream = value;
        }
    }

}
}
