/*
 * Reads ZIP archives: it opens a file through a file-system adapter or takes a caller's stream,
 * lets a TElZipProcessor scan it, and builds the entry tree in Directory from the processor's
 * header events. Extraction walks that tree recursively and feeds each file's compressed bytes
 * through a chain in FProcessingUnits (decryptor, then decompressor, then an optional hashing
 * unit) into an output stream. The output stream comes from the entry, a file under the output
 * path, or the OnExtractionStreamNeeded event. The scan, the extraction loop, progress counters
 * and password retries share the reader's fields. Open must succeed before Extract, CheckArchive
 * or ValidateSignature, and Close drops the processor and the entries.
 */
namespace SBArcZip
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.InteropServices;
    using SBAlgorithmIdentifier;
    using SBArcBase;
    using SBChSConv;
    using SBCryptoProv;
    using SBCustomCertStorage;
    using SBCustomFSAdapter;
    using SBDiskFSAdapter;
    using SBHashFunction;
    using SBPublicKeyCrypto;
    using SBRandom;
    using SBStreams;
    using SBStrUtils;
    using SBTypes;
    using SBUtils;
    using SBX509;
    using SBZipEntities;
    using SBZIPSFXMaker;
    using SBZipUtils;


    /// <summary>
    /// Human-friendly front end component to read ZIP archives.
    /// </summary>
    [ToolboxItem(true)]
    [PopulateAsyncMethods(true)]
    [ComVisible(true)]
    public class TElZipReader : TElBaseArchive
    {

        /// <summary>
        /// File-name part of the mask given to Extract(string); it is set only there and reset to
        /// "" in that method's finally. While both masks are empty, no entry is filtered out.
        /// </summary>
        protected internal string FFileMask;
        /// <summary>
        /// Path part of the same mask; it is joined with FFileMask for file matching and used alone
        /// for directory matching.
        /// </summary>
        protected internal string FDirectoryMask;
        /// <summary>
        /// A new processor is created by each InternalOpen, with its events wired to this reader's
        /// handlers; it is freed when opening fails and by Close.
        /// </summary>
        protected internal TElZipProcessor FZipProcessor;
        /// <summary>
        /// Gates the once-per-archive work in ZipCentralFileHeaderLoaded, so the certificate store
        /// and central directory signatures are read from the first central header only.
        /// </summary>
        protected internal bool FFirstCentralHeaderLoaded;
        protected internal bool FDirectoryCompressed;
        protected internal bool FDirectoryEncrypted;
        /// <summary>
        /// Read buffer for compressed data, sized to 65536 bytes in InternalBeginExtraction and
        /// reused by every InternalUpdateExtraction call for that entry.
        /// </summary>
        protected internal byte[] FBuffer;
        /// <summary>
        /// Root folder for extraction; GetExtractionPathForEntry joins it with an entry's Path.
        /// </summary>
        protected internal string FExtractionPath;
        protected internal string FExtractionMask;
        /// <summary>
        /// True when a nonempty output path was passed to Extract. It decides whether files and
        /// folders are created through the adapter, whether entry names are checked, and whether
        /// attributes are restored.
        /// </summary>
        protected internal bool FExtractingToPath;
        /// <summary>
        /// Output stream of the entry being extracted. InternalBeginExtraction fills it through
        /// DoExtractionStreamNeeded.
        /// </summary>
        protected internal Stream FExtractionStream;
        /// <summary>
        /// CRC32 of the extracted data, taken in InternalFinishExtraction and compared against the
        /// entry's stored CRC in InternalExtract.
        /// </summary>
        protected internal uint FExtractionCRC;
        /// <summary>
        /// Compressed bytes already fed to the chain for the current entry; the read loop runs
        /// until it reaches the entry's CompressedSize.
        /// </summary>
        protected internal ulong FProcessed;
        /// <summary>
        /// Sum of the CompressedSize of entries that finished successfully in the current Extract
        /// call; DoProgress adds FProcessed to it for the overall figure.
        /// </summary>
        protected internal ulong FOverallProcessed;
        /// <summary>
        /// Planned compressed byte total for the current Extract call. It is lowered whenever an
        /// entry or a directory subtree is declined or skipped, so the overall progress can still
        /// reach the total.
        /// </summary>
        protected internal ulong FOverallTotal;
        /// <summary>
        /// True when the reader opened FExtractionStream itself; only then is the stream closed and
        /// freed after the entry.
        /// </summary>
        protected internal bool FOwnExtractionStream;
        /// <summary>
        /// Passed to old-style decrypting units. It also turns any processing failure on an
        /// encrypted entry into a fatal "Invalid password" error.
        /// </summary>
        protected internal bool FIgnorePasswordCheck;
        /// <summary>
        /// Answer given for archive errors when no OnArchiveError handler is attached; the
        /// constructor sets it to true.
        /// </summary>
        protected internal bool FIgnoreArchiveErrors;
        /// <summary>
        /// Set by the stream, file and directory helpers when the user chooses to skip;
        /// InternalExtract clears it at the start of every entry.
        /// </summary>
        protected internal bool FSkipCurrentEntry;
        /// <summary>
        /// When true, DoSetEntryAttributes runs after a file is written or a folder is created on
        /// disk.
        /// </summary>
        protected internal bool FRestoreAttributes;
        /// <summary>
        /// User-set password. Each decrypting unit receives it, and DoPasswordNeeded offers it
        /// after the last succeeded password.
        /// </summary>
        protected internal string FPassword;
        protected internal string FArchiveComment;
        /// <summary>
        /// Password most recently offered to a decrypting unit; DoPasswordNeeded compares against
        /// it so that the same stored password is not offered twice in a row.
        /// </summary>
        protected internal string FLastTriedPassword;
        /// <summary>
        /// Password that last decrypted an entry or the central directory; it is offered first on
        /// later password requests.
        /// </summary>
        protected internal string FLastSucceededPassword;
        /// <summary>
        /// Certificates read from the archive's certificate store extensions; ValidateSignature and
        /// GetSigningCertificateByHash search them.
        /// </summary>
        protected internal TElCustomCertStorage FSigningCertificates;
        /// <summary>
        /// Certificate store searched by GetEncryptingCertificateByHash.
        /// </summary>
        protected internal TElCustomCertStorage FEncryptingCertificates;
        /// <summary>
        /// Hash over the central directory records. It is created when a central directory
        /// signature is found, updated for every central header, and finished in
        /// ZipCentralDirectoryProcessed.
        /// </summary>
        protected internal TElHashFunction FCentralDirHashFunction;
        /// <summary>
        /// Set once the chain that decodes a compressed or encrypted central directory has been
        /// finalized.
        /// </summary>
        protected internal bool FCentralDirectoryProcessed;
        /// <summary>
        /// Holds decoded central directory bytes: ZipCentralDirectoryOutput appends to it, and
        /// ZipProcessCentralDirectory hands it back to the processor from the front.
        /// </summary>
        protected internal byte[] FCentralDirectorySpool;
        /// <summary>
        /// Flat list of entries, kept in step with Directory by DoEntryAdded and DoEntryRemoved and
        /// cleared together with it.
        /// </summary>
        protected internal ArrayList FArchiveEntries;
        /// <summary>
        /// Charset used for names that are not flagged as UTF-8; it is changed only through
        /// SetFilenamesCharset.
        /// </summary>
        protected internal string FFilenamesCharset;
        /// <summary>
        /// Converts UTF-16 ("unicode") into FFilenamesCharset; FFilenameFromArchiveConverter does
        /// the reverse.
        /// </summary>
        protected internal TPlConverter FFilenameToArchiveConverter;
        protected internal TPlConverter FFilenameFromArchiveConverter;
        /// <summary>
        /// Passed to every PathMatchesMask call, so mask matching follows this setting.
        /// </summary>
        protected internal bool FCaseSensitiveFilenames;
        /// <summary>
        /// When true, no output stream is requested and the last unit's output is dropped.
        /// CheckEntry sets it to run the whole chain without writing data.
        /// </summary>
        protected internal bool FDiscardOutput;
        /// <summary>
        /// Set by a CRC mismatch while checking; InternalExtract then returns at once for every
        /// remaining entry.
        /// </summary>
        protected internal bool FArchiveCheckFailed;
        protected internal bool FCheckingArchive;
        /// <summary>
        /// Cached result of GetMimeType; it stays empty, and the lookup is repeated, until a
        /// "mimetype" entry yields text.
        /// </summary>
        protected internal string FMimeType;
        /// <summary>
        /// Chooses where a non-UTF-8-flagged name is read from: the header bytes, the UTF-8 file
        /// name extension, or the extension with a fallback to the header.
        /// </summary>
        protected internal TSBZipFilenameOriginPreference FFilenameOriginPreference;
        protected internal string FSFXCopyright;
        /// <summary>
        /// Set by InternalOpen when data is found before the first local header.
        /// </summary>
        protected internal bool FSFXEnabled;
        protected internal string FSFXTitle;
        /// <summary>
        /// Together with FStubSource, FOnGetStubStream and FMaker, it is kept as state and freed in
        /// Destroy.
        /// </summary>
        protected internal string FStubName;
        protected internal TSBZIPStubSource FStubSource;
        protected internal TSBZIPGetStubStreamEvent FOnGetStubStream;
        /// <summary>
        /// Copy of the bytes before the first local header, filled by InternalOpen; it is null when
        /// no such data was found.
        /// </summary>
        protected internal Stream FStubStream;
        /// <summary>
        /// Destroy frees FStubStream only when this flag is set.
        /// </summary>
        protected internal bool FFreeStub;
        protected internal TElZIPSFXMaker FMaker;

        /// <summary>
        /// Disk adapter created by the constructor; CurrentFSAdapter falls back to it while
        /// FFileSystemAdapter is null.
        /// </summary>
        protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
        /// <summary>
        /// Adapter chosen by the user; when set, it takes priority over the default one for
        /// opening, creating and checking files.
        /// </summary>
        protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
        /// <summary>
        /// Handed to every processing unit and to the RSA verifier in ValidateSignature.
        /// </summary>
        protected internal TElCustomCryptoProviderManager FCryptoProviderManager;

        /// <summary>
        /// Event handlers; each DoXxx helper checks its field for null before invoking it, so every
        /// event is optional.
        /// </summary>
        protected internal TSBZipExtractionStreamNeededEvent FOnExtractionStreamNeeded;
        protected internal TSBZipProgressEvent FOnProgress;
        protected internal TSBZipExtractionStartEvent FOnExtractionStart;
        protected internal TSBZipExtractionFinishedEvent FOnExtractionFinished;
        protected internal TSBZipExtractionMakeDirectoryEvent FOnExtractionMakeDirectory;
        protected internal TSBZipUserActionNeededEvent FOnUserActionNeeded;
        /// <summary>
        /// Called only after the last succeeded password and FPassword have both been passed over;
        /// see DoPasswordNeeded.
        /// </summary>
        protected internal TSBZipPasswordNeededEvent FOnPasswordNeeded;
        protected internal TSBZipPrivateKeyNeededEvent FOnPrivateKeyNeeded;
        /// <summary>
        /// When attached, this handler alone decides whether scanning continues after an archive
        /// error.
        /// </summary>
        protected internal TSBZipArchiveErrorEvent FOnArchiveError;

        /// <summary>
        /// The shared helper takes a ref object, so the field is passed through an object-typed
        /// local and the local is copied back afterwards. This lets the caller's typed field see
        /// whatever the helper left in it.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object Tmp = Obj;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            Obj = (T)Tmp;
        }



        /// <summary>
        /// Both converters are reconfigured together: the to-archive one converts from "unicode"
        /// into the charset, and the from-archive one converts back.
        /// </summary>
        protected internal void SetFilenamesCharset(string Value)
        {
            // A null or empty value is ignored, which keeps the previous charset and converter
            // setup.
            if (!string.IsNullOrEmpty(Value))
            {
                FFilenamesCharset = Value;
                FFilenameToArchiveConverter.SrcCharsetName = "unicode";
                FFilenameToArchiveConverter.DstCharsetName = Value;
                FFilenameFromArchiveConverter.SrcCharsetName = Value;
                FFilenameFromArchiveConverter.DstCharsetName = "unicode";
            }
        }



        /// <summary>
        /// Encodes a name for the archive. An empty or null name gives an empty array; any other
        /// name is turned into UTF-16 bytes, converted to FFilenamesCharset and returned as bytes.
        /// </summary>
        protected internal byte[] FilenameToBytes(string Filename)
        {
            byte[] result = default;
            if (string.IsNullOrEmpty(Filename))
            {
                result = SBUtils.__Global.EmptyArray();
                return result;
            }
            // Encoding.Unicode gives UTF-16 little-endian bytes, which matches the converter's
            // "unicode" source charset.
            byte[] buf = System.Text.Encoding.Unicode.GetBytes(Filename);
            byte[] tmp;
            // Runs the conversion into tmp; the final argument 0 is passed straight through to
            // Convert.
            FFilenameToArchiveConverter.Convert(buf, out tmp, 0);
            // The converted buffer is copied into a new array, and the temporaries are released
            // afterwards.
            result = SBUtils.__Global.BytesOfAnsiString(tmp);
            SBUtils.__Global.ReleaseString(ref tmp);
            SBUtils.__Global.ReleaseString(ref buf);
            return result;
        }



        /// <summary>
        /// Decodes a name read from the archive. Null or empty input gives ""; otherwise the bytes
        /// are converted from FFilenamesCharset to UTF-16 and decoded.
        /// </summary>
        protected internal string FilenameFromBytes(byte[] Filename)
        {
            string result = default;
            byte[] tmp;
            if ((Filename == null) || ((Filename?.Length ?? 0) == 0))
            {
                result = "";
                return result;
            }
            // The raw name bytes go to the from-archive converter, which writes UTF-16 output into
            // tmp.
            FFilenameFromArchiveConverter.Convert(SBUtils.__Global.AnsiStringOfBytes(Filename), out tmp, 0);
            // The converted bytes are decoded as UTF-16 over their full length; a null tmp decodes
            // a length of 0.
            result = System.Text.Encoding.Unicode.GetString(SBUtils.__Global.BytesOfAnsiString(tmp), 0, tmp?.Length ?? 0);
            SBUtils.__Global.ReleaseString(ref tmp);
            return result;
        }



        /// <summary>
        /// Scans the open FWorkStream and builds the entry tree. It resets the per-archive state,
        /// wires a new processor's events, drives the processor to the end, and then looks for data
        /// before the first local header.
        /// </summary>
        protected internal void InternalOpen()
        {
            TElZipReader This = this;
            // Entries, passwords and the central directory flags are cleared first so that a
            // second Open does not keep anything from the previous archive.
            This.Directory.Clear();
            FArchiveEntries.Clear();
            FDirectoryCompressed = false;
            FDirectoryEncrypted = false;
            FLastSucceededPassword = "";
            FLastTriedPassword = "";
            FCentralDirectoryProcessed = false;
            // A new processor on each open; the old reference, if any, is replaced here.
            FZipProcessor = new TElZipProcessor();
            // Local headers create entries, central headers complete or add entries, file data is
            // skipped, and the central directory events set up and feed the decoding chain used
            // when the directory is compressed or encrypted.
            FZipProcessor.OnLocalFileHeaderLoaded += ZipLocalFileHeaderLoaded;
            FZipProcessor.OnCentralFileHeaderLoaded += ZipCentralFileHeaderLoaded;
            FZipProcessor.OnDataDescriptorLoaded += ZipDataDescriptorLoaded;
            FZipProcessor.OnFileData += ZipFileData;
            FZipProcessor.OnFileHeadersLoaded += ZipFileHeadersLoaded;
            FZipProcessor.OnCentralDirectoryFound += ZipCentralDirectoryFound;
            FZipProcessor.OnProcessCentralDirectory += ZipProcessCentralDirectory;
            FZipProcessor.OnCentralDirectoryProcessed += ZipCentralDirectoryProcessed;
            FZipProcessor.OnArchiveError += ZipArchiveError;
            // The processor is told to use the central directory, which is what the central header
            // handlers rely on to fill in the entries.
            FZipProcessor.UseCentralDirectory = true;
            
			try
            {
                SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
                // Process starts the scan; it and DataAvailable raise the wired events on this
                // thread, so the entry tree is built inside these calls.
                FZipProcessor.Process(FWorkStream);
                // DataAvailable is called repeatedly until the processor reports the whole archive
                // as processed.
                while (!FZipProcessor.Processed)
                    FZipProcessor.DataAvailable();
                // Finds the smallest local header offset among entries that have a central header,
                // starting from the stream length. For example, entries at offsets 4096 and 9000
                // give 4096.
                ulong stubEnd = 0U;
                stubEnd = This.GetMinimalLocalHeaderOffset(This.Directory, (ulong)(FWorkStream.Length));
                // A nonzero result means data precedes the first local header. The stream is
                // rewound and stubEnd-1 bytes are copied into a new memory stream, so 4096 copies
                // 4095 bytes.
                if (stubEnd != 0)
                {
                    FSFXEnabled = true;
                    FWorkStream.Position = 0;
                    FStubStream = new MemoryStream();
                    SBStreams.__Global.CopyStream(FWorkStream, FStubStream, (long)(stubEnd - 1U));
                }
                else
                    FStubStream = null;
                // Set only after the scan and the stub copy both succeed; Close checks this flag
                // before doing anything.
                FOpened = true;
            }
            catch (Exception)
            {
                // On any failure the processor is dropped and the partly built tree is cleared
                // before rethrowing; Open(string) then closes its own stream.
                FreeAndNil(ref FZipProcessor);
                This.Directory.Clear();
                FArchiveEntries.Clear();
                throw;
            }
        }



        /// <summary>
        /// Sums the CompressedSize of files under Entry, so progress is measured in compressed
        /// bytes. Directories add nothing for themselves. While a mask is active, only files
        /// matching it count; for example, a folder with 100- and 50-byte files where only the
        /// first matches gives 100.
        /// </summary>
        protected internal ulong CalculateTotalExtractionSize(TElZipArchiveDirectoryEntry Entry)
        {
            TElZipReader This = this;
            ulong result = default;
            int I = default;
            // Recurses into every child; an empty directory gives 0, because its loop does not
            // run.
            if (Entry.IsDirectory)
            {
                result = 0;
                {
                    var _stop = Entry.EntriesCount - 1;
                    I = 0;
                    if (I <= _stop)
                        do
                        {
                            result += This.CalculateTotalExtractionSize(Entry[I]);
                            if (I == _stop)
                                break;
                            ++I;
                        } while (true);
                }
            }
            else if ((FFileMask?.Length ?? 0) > 0 || (FDirectoryMask?.Length ?? 0) > 0)
            {
                // The directory and file masks are joined and matched against the entry's full
                // Path, not its bare file name.
                if (SBStrUtils.__Global.PathMatchesMask(Entry.Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames))
                    result = Entry.CompressedSize;
                else
                    result = 0;
            }
            else
                result = Entry.CompressedSize;
            return result;
        }



        /// <summary>
        /// Counts the entries that would be processed. An entry whose Process is false drops its
        /// whole subtree. A named directory counts itself plus its children, and the unnamed root
        /// counts only its children, so a root holding folder "a" with two files gives 3.
        /// </summary>
        protected internal ulong CalculateEntries(TElZipArchiveDirectoryEntry Entry)
        {
            TElZipReader This = this;
            ulong result = default;
            int I = default;
            // Process false stops here and returns 0, without visiting any children.
            if (!Entry.Process)
            {
                result = 0;
                return result;
            }
            if (Entry.IsDirectory)
            {
                // The root entry has an empty FileName, so it is not counted itself.
                if ((Entry.FileName?.Length ?? 0) > 0)
                    result = 1;
                else
                    result = 0;
                {
                    var _stop = Entry.EntriesCount - 1;
                    I = 0;
                    if (I <= _stop)
                        do
                        {
                            result += This.CalculateEntries(Entry[I]);
                            if (I == _stop)
                                break;
                            ++I;
                        } while (true);
                }
            }
            else
                result = 1;
            return result;
        }



        /// <summary>
        /// Builds the unit chain for one file. Index 0 always receives the raw bytes from the
        /// archive. The decompressor is chosen by CompressionMethod: 0 stored, 8 or 9 deflate (9
        /// sets Deflate64), 12 bzip2, 14 lzma; any other method throws. Then, in index order, every
        /// unit gets the crypto provider manager and is initialized.
        /// </summary>
        protected internal virtual void CreateExtractionProcessingUnits(TElZipArchiveDirectoryEntry Entry)
        {
            TElZipReader This = this;
            This.ClearProcessingUnits();
            // The list was just cleared, so each branch adds one empty slot and fills index 0.
            if (Entry.CompressionMethod == 0)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipStoredProcessingUnit();
                (FProcessingUnits[0] as TElZipStoredProcessingUnit).OutputStream = FExtractionStream;
                (FProcessingUnits[0] as TElZipStoredProcessingUnit).ProcessingEntry = Entry;
            }
            else if ((Entry.CompressionMethod == 8) || (Entry.CompressionMethod == 9))
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipDeflateDecompressingUnit();
                (FProcessingUnits[0] as TElZipDeflateDecompressingUnit).OutputStream = FExtractionStream;
                (FProcessingUnits[0] as TElZipDeflateDecompressingUnit).ProcessingEntry = Entry;
                (FProcessingUnits[0] as TElZipDeflateDecompressingUnit).Deflate64 = Entry.CompressionMethod == 9;
            }
            else if (Entry.CompressionMethod == 12)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipBZip2DecompressingUnit();
                (FProcessingUnits[0] as TElZipBZip2DecompressingUnit).OutputStream = FExtractionStream;
                (FProcessingUnits[0] as TElZipBZip2DecompressingUnit).ProcessingEntry = Entry;
            }
            else if (Entry.CompressionMethod == 14)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipLzmaDecompressingUnit();
                (FProcessingUnits[0] as TElZipLzmaDecompressingUnit).OutputStream = FExtractionStream;
                (FProcessingUnits[0] as TElZipLzmaDecompressingUnit).ProcessingEntry = Entry;
            }
            else
                throw new EElZipFatalError(124933, "Compression algorithm is not supported");
            // For an encrypted entry the decompressor moves to index 1 and a decryptor takes index
            // 0, with the decompressor as its output. The chain is then [decryptor, decompressor].
            if (Entry.Encrypted)
            {
                // A second slot is added and the decompressor copied into it before index 0 is
                // overwritten.
                FProcessingUnits.Add(null);
                FProcessingUnits[1] = FProcessingUnits[0];
                // WinZip AES is tested first, then strong encryption; any other encrypted entry
                // gets the old-style decryptor. Every decryptor receives FPassword and routes
                // further requests through ProcessingUnitPasswordNeeded.
                if (Entry.WinZipEncryption)
                {
                    FProcessingUnits[0] = new TElZipWinZipAesDecryptingUnit();
                    (FProcessingUnits[0] as TElZipWinZipAesDecryptingUnit).OutputProcessingUnit = FProcessingUnits[1] as TElZipProcessingUnit;
                    (FProcessingUnits[0] as TElZipWinZipAesDecryptingUnit).ProcessingEntry = Entry;
                    (FProcessingUnits[0] as TElZipWinZipAesDecryptingUnit).Password = FPassword;
                    (FProcessingUnits[0] as TElZipWinZipAesDecryptingUnit).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
                }
                else if (Entry.StrongEncryption)
                {
                    // The strong encryption unit also receives the entry's CRC32 and uncompressed
                    // size, and can ask for a private key through ProcessingUnitPrivateKeyNeeded.
                    FProcessingUnits[0] = new TElZipStrongEncryptionDecryptingUnit();
                    (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).OutputProcessingUnit = FProcessingUnits[1] as TElZipProcessingUnit;
                    (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).ProcessingEntry = Entry;
                    (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).Password = FPassword;
                    (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).FileCRC32 = Entry.CRC32;
                    (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).FileSize = (long)(Entry.FileSize);
                    (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
                    (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).OnPrivateKeyNeeded = ProcessingUnitPrivateKeyNeeded;
                }
                else
                {
                    // Only the old-style unit receives FIgnorePasswordCheck.
                    FProcessingUnits[0] = new TElZipOldStyleDecryptingUnit();
                    (FProcessingUnits[0] as TElZipOldStyleDecryptingUnit).OutputProcessingUnit = FProcessingUnits[1] as TElZipProcessingUnit;
                    (FProcessingUnits[0] as TElZipOldStyleDecryptingUnit).ProcessingEntry = Entry;
                    (FProcessingUnits[0] as TElZipOldStyleDecryptingUnit).Password = FPassword;
                    (FProcessingUnits[0] as TElZipOldStyleDecryptingUnit).IgnorePasswordCheck = FIgnorePasswordCheck;
                    (FProcessingUnits[0] as TElZipOldStyleDecryptingUnit).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
                }
            }
            int I = default;
            // For a signed entry a hashing unit is appended at the end. The previous last unit
            // stops writing to the stream and passes its output to the hashing unit, which writes
            // to FExtractionStream.
            if (Entry.Signed)
            {
                // Add returns the new index, so I-1 is the unit that used to be last, for example
                // the decompressor at index 1 in [decryptor, decompressor, hasher].
                I = FProcessingUnits.Add(new TElZipStrongEncryptionHashingUnit());
                (FProcessingUnits[I] as TElZipStrongEncryptionHashingUnit).ProcessingEntry = Entry;
                (FProcessingUnits[I - 1] as TElZipProcessingUnit).OutputStream = null;
                (FProcessingUnits[I - 1] as TElZipProcessingUnit).OutputProcessingUnit = FProcessingUnits[I] as TElZipProcessingUnit;
                (FProcessingUnits[I] as TElZipStrongEncryptionHashingUnit).OutputStream = FExtractionStream;
                (FProcessingUnits[I] as TElZipStrongEncryptionHashingUnit).HashAlgorithm = 0;
            }
            {
                // The units are initialized in chain order, so each one sees its output unit
                // already wired.
                var _stop = FProcessingUnits.Count - 1;
                I = 0;
                if (I <= _stop)
                    do
                    {
                        (FProcessingUnits[I] as TElZipProcessingUnit).CryptoProviderManager = FCryptoProviderManager;
                        (FProcessingUnits[I] as TElZipProcessingUnit).InitializeProcessing();
                        if (I == _stop)
                            break;
                        ++I;
                    } while (true);
            }
        }



        /// <summary>
        /// Builds the chain that decodes a compressed or encrypted central directory. It mirrors
        /// CreateExtractionProcessingUnits, but ProcessingEntry is null and the final output goes
        /// to ZipCentralDirectoryOutput, which collects bytes in FCentralDirectorySpool.
        /// </summary>
        protected internal void CreateCentralDirectoryProcessingUnits()
        {
            TElZipReader This = this;
            This.ClearProcessingUnits();
            uint Comp = default;
            // The method is read from the Zip64 end-of-central-directory record. Any value other
            // than deflate (8), deflate64 (9), bzip2 (12) or lzma (14) stops opening with a fatal
            // error, except a stored (0) directory that is only encrypted.
            Comp = FZipProcessor.Zip64EndOfCentralDir.CompressionMethod;
            if ((Comp == 8) || (Comp == 9))
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipDeflateDecompressingUnit();
                (FProcessingUnits[0] as TElZipDeflateDecompressingUnit).OutputEvent = ZipCentralDirectoryOutput;
                (FProcessingUnits[0] as TElZipDeflateDecompressingUnit).ProcessingEntry = null;
                (FProcessingUnits[0] as TElZipDeflateDecompressingUnit).Deflate64 = Comp == 9;
            }
            else if (Comp == 12)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipBZip2DecompressingUnit();
                (FProcessingUnits[0] as TElZipBZip2DecompressingUnit).OutputEvent = ZipCentralDirectoryOutput;
                (FProcessingUnits[0] as TElZipBZip2DecompressingUnit).ProcessingEntry = null;
            }
            else if (Comp == 14)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipLzmaDecompressingUnit();
                (FProcessingUnits[0] as TElZipLzmaDecompressingUnit).OutputEvent = ZipCentralDirectoryOutput;
                (FProcessingUnits[0] as TElZipLzmaDecompressingUnit).ProcessingEntry = null;
            }
            else if ((Comp != 0) || (FZipProcessor.Zip64EndOfCentralDir.EncryptionAlgorithm == 0))
                throw new EElZipFatalError(124933, "Compression algorithm is not supported");
            int I = default;
            if (FZipProcessor.Zip64EndOfCentralDir.EncryptionAlgorithm != 0)
            {
                I = FProcessingUnits.Add(null);
                if (I > 0)
                    FProcessingUnits[I] = FProcessingUnits[I - 1];
                FProcessingUnits[0] = new TElZipStrongEncryptionDecryptingUnit();
                if (I > 0)
                    (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).OutputProcessingUnit = FProcessingUnits[I] as TElZipProcessingUnit;
                else
                    (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).OutputEvent = ZipCentralDirectoryOutput;
                (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).ProcessingEntry = null;
                (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).Password = FPassword;
                (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
                (FProcessingUnits[0] as TElZipStrongEncryptionDecryptingUnit).OnPrivateKeyNeeded = ProcessingUnitPrivateKeyNeeded;
            }
            // At this point the list holds at least one unit, because a stored directory that is
            // not encrypted has already thrown. So I-1 is always a valid index once the hashing
            // unit is appended.
            if (FZipProcessor.Zip64EndOfCentralDir.HashAlgortihm != 0)
            {
                // The previous last unit's event output is cleared, and its data goes to the
                // hashing unit, which forwards it to the spool.
                I = FProcessingUnits.Add(new TElZipStrongEncryptionHashingUnit());
                (FProcessingUnits[I] as TElZipStrongEncryptionHashingUnit).ProcessingEntry = null;
                (FProcessingUnits[I - 1] as TElZipProcessingUnit).OutputEvent = null;
                (FProcessingUnits[I - 1] as TElZipProcessingUnit).OutputProcessingUnit = FProcessingUnits[I] as TElZipProcessingUnit;
                (FProcessingUnits[I] as TElZipStrongEncryptionHashingUnit).OutputEvent = ZipCentralDirectoryOutput;
            }
            {
                // Every unit is initialized in chain order before any central directory bytes
                // arrive.
                var _stop = FProcessingUnits.Count - 1;
                I = 0;
                if (I <= _stop)
                    do
                    {
                        (FProcessingUnits[I] as TElZipProcessingUnit).CryptoProviderManager = FCryptoProviderManager;
                        (FProcessingUnits[I] as TElZipProcessingUnit).InitializeProcessing();
                        if (I == _stop)
                            break;
                        ++I;
                    } while (true);
            }
        }



        /// <summary>
        /// Empties the chain; it runs before every new chain is built and in InternalExtract's
        /// finally after each file attempt.
        /// </summary>
        protected internal void ClearProcessingUnits()
        {
            FProcessingUnits.Clear();
        }



        /// <summary>
        /// Positions FWorkStream at the first byte of an entry's data. If the local header was read
        /// during the scan, its DataOffset is already known. Otherwise the local header at
        /// LocalHeaderOffset is read now to find it. An entry with neither header raises an
        /// internal error.
        /// </summary>
        protected internal void SeekToEntryData(TElZipArchiveDirectoryEntry Entry)
        {
            ulong Offset = default;
            // Entries seen by local scanning already carry DataOffset from
            // LoadFromLocalFileHeader.
            if (Entry.LocalHeaderLoaded)
                Offset = Entry.DataOffset;
            else if (Entry.CentralHeaderLoaded)
            {
                // The stream is seeked to the recorded local header offset, and ProcessLocalHeader
                // parses the header from there.
                FWorkStream.Seek(unchecked((long)(Entry.LocalHeaderOffset)), SeekOrigin.Begin);
                TElZipLocalFileHeader Header = new TElZipLocalFileHeader();
                try
                {
                    // A header that fails to parse ends the extraction with a fatal error; the
                    // temporary header object is freed in either case.
                    if (!FZipProcessor.ProcessLocalHeader(FWorkStream, ref Header))
                        throw new EElZipFatalError(124934, "Invalid local file header");
                    Entry.LoadFromLocalFileHeader(Header);
                }
                finally
                {
                    FreeAndNil(ref Header);
                }
                Offset = Entry.DataOffset;
            }
            else
                throw new EElZipFatalError(124929, "Internal error");
            // Offsets with the top bit set turn negative through the unchecked cast and are
            // rejected, as is any offset at or past the end. An offset equal to the stream length,
            // for example, fails here.
            if (unchecked((long)(Offset)) < 0 || Offset >= (ulong)(FWorkStream.Length))
                throw new EElZipFatalError(124934, "Invalid file data offset");
            // After this seek, InternalUpdateExtraction reads sequentially from the data start.
            FWorkStream.Seek(unchecked((long)(Offset)), SeekOrigin.Begin);
        }



        /// <summary>
        /// Opens a new output file for an entry and asks the user how to handle conflicts. It
        /// returns null with FSkipCurrentEntry set when the user chooses 4100, and it throws when a
        /// file cannot be produced.
        /// </summary>
        protected internal Stream CreateExtractionFile(TElZipArchiveDirectoryEntry Entry, string Path)
        {
            TElZipReader This = this;
            int UserAction = default;
            TElCustomFileSystemAdapter AdapterToUse = This.CurrentFSAdapter();
            Stream result = default;
            // For an existing file, action 4097 goes on to open it. 4100 skips the entry, 4098
            // (the value preset when no handler changes it) throws "File already exists", and any
            // other value is rejected.
            if (AdapterToUse.FileExists(Path))
            {
                This.DoUserActionNeeded(4100, "File already exists", Entry, ref UserAction);
                if (UserAction == 4098)
                    throw new EElZipFatalError(124946, "File already exists");
                else if (UserAction == 4100)
                {
                    result = null;
                    FSkipCurrentEntry = true;
                    return result;
                }
                else if (UserAction != 4097)
                    throw new EElZipFatalError(124945, "Invalid action requested");
            }
            // The loop repeats until a stream is obtained or the user answers 4098; that answer
            // ends the loop and leads to the "Cannot create file" error below.
            result = null;
            bool OwnUserActionValue = default;
            OwnUserActionValue = false;
            do
            {
                try
                {
                    int VFSError = default;
                    // Mode 4 with exclusive sharing is requested from the adapter; a nonzero error
                    // code is turned into an exception so that it reaches the catch below.
                    VFSError = AdapterToUse.GetFileStream(Path, 4, TSBFileShareMode.ssmExclusive, ref result);
                    if (VFSError != 0)
                        SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(AdapterToUse, VFSError, Path);
                }
                catch (Exception E)
                {
                    // Exceptions for which DefaultExceptionHandler returns true are rethrown
                    // unchanged; others lead to a user prompt with event 4101.
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    // 4099 tries to open the file again, 4100 skips the entry, 4098 stops the
                    // loop, and any other answer is rejected.
                    This.DoUserActionNeeded(4101, "Cannot create file", Entry, ref UserAction);
                    if (UserAction == 4098)
                        OwnUserActionValue = true;
                    else if (UserAction == 4100)
                    {
                        result = null;
                        FSkipCurrentEntry = true;
                        return result;
                    }
                    else if (UserAction != 4099)
                        throw new EElZipFatalError(124945, "Invalid action requested");
                }
            } while (!(result != null || OwnUserActionValue));
            // Reached with a null result only after the user answered 4098.
            if (result == null)
                throw new EElZipFatalError(124947, "Cannot create file");
            return result;
        }



        /// <summary>
        /// Linear search of FSigningCertificates for the first certificate whose ZIP identifier
        /// equals Hash byte for byte; it returns null when nothing matches or the store is empty.
        /// </summary>
        protected internal TElX509Certificate GetSigningCertificateByHash(byte[] Hash)
        {
            TElX509Certificate result = default;
            byte[] CertHash = SBUtils.__Global.EmptyArray();
            int I = default;
            {
                // With an empty store, _stop is -1 and the loop body is skipped, leaving result
                // null.
                var _stop = FSigningCertificates.Count - 1;
                I = 0;
                if (I <= _stop)
                    do
                    {
                        // Each certificate's identifier is computed afresh on every comparison.
                        CertHash = FSigningCertificates[I].GetZIPCertIdentifier();
                        if (SBUtils.__Global.CompareMem(Hash, CertHash))
                        {
                            result = FSigningCertificates[I];
                            return result;
                        }
                        if (I == _stop)
                            break;
                        ++I;
                    } while (true);
            }
            return result;
        }



        /// <summary>
        /// Same search as GetSigningCertificateByHash, run over FEncryptingCertificates.
        /// </summary>
        protected internal TElX509Certificate GetEncryptingCertificateByHash(byte[] Hash)
        {
            TElX509Certificate result = default;
            byte[] CertHash = SBUtils.__Global.EmptyArray();
            int I = default;
            {
                var _stop = FEncryptingCertificates.Count - 1;
                I = 0;
                if (I <= _stop)
                    do
                    {
                        CertHash = FEncryptingCertificates[I].GetZIPCertIdentifier();
                        if (SBUtils.__Global.CompareMem(Hash, CertHash))
                        {
                            result = FEncryptingCertificates[I];
                            return result;
                        }
                        if (I == _stop)
                            break;
                        ++I;
                    } while (true);
            }
            return result;
        }



        /// <summary>
        /// Prepares one entry for reading: it gets the output stream (unless Discard is set), seeks
        /// to the data, builds the unit chain, and resets the byte counter and the buffer. It
        /// returns early, with no chain built, when the stream step chose to skip.
        /// </summary>
        protected internal void InternalBeginExtraction(TElZipArchiveDirectoryEntry Entry, bool Discard)
        {
            TElZipReader This = this;
            // Clearing the last tried password lets DoPasswordNeeded offer the stored passwords
            // again for this entry.
            FLastTriedPassword = "";
            // With Discard set, no stream is requested, and the last unit's output is cleared
            // below, so data is decoded and checked but not written.
            if (!Discard)
            {
                This.DoExtractionStreamNeeded(Entry, ref FExtractionStream);
                if (FSkipCurrentEntry)
                    return;
                if (FExtractionStream == null)
                    throw new EElZipError(124935, "No output stream");
            }
            // Seeking happens after the stream is obtained, so a skipped entry never touches
            // FWorkStream.
            This.SeekToEntryData(Entry);
            CreateExtractionProcessingUnits(Entry);
            // The last unit is the stream writer: the hashing unit when the entry is signed,
            // otherwise the decompressor or stored unit.
            if (Discard)
                (FProcessingUnits[FProcessingUnits.Count - 1] as TElZipProcessingUnit).OutputStream = null;
            FProcessed = 0;
            // The buffer length matches the 65536-byte chunk size read by
            // InternalUpdateExtraction.
            SBUtils.__Global.SetLength(ref FBuffer, 65536);
        }



        /// <summary>
        /// Reads one chunk of compressed data and pushes it through the chain. It updates
        /// FProcessed, reports progress, and stops on cancel. For CompressedSize 150000, three
        /// calls read 65536, 65536 and 18928 bytes.
        /// </summary>
        protected internal void InternalUpdateExtraction(TElZipArchiveDirectoryEntry Entry)
        {
            TElZipReader This = this;
            bool DoCancel = default;
            DoCancel = false;
            // The chunk is capped by the compressed bytes still left for this entry, so reading
            // never crosses into the next record.
            int Size = 65536;
            if (unchecked((ulong)(Size)) > (ulong)(Entry.CompressedSize - FProcessed))
                Size = (int)(Entry.CompressedSize - FProcessed);
            // Read may return fewer bytes than asked for; only the returned count is processed and
            // counted.
            Size = FWorkStream.Read(FBuffer, 0, Size);
            try
            {
                int ProcSize = Size;
                (FProcessingUnits[0] as TElZipProcessingUnit).ProcessBlock(FBuffer, 0, ref ProcSize);
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                // When password checks are bypassed, a wrong password shows up only as a failure
                // inside the chain, so for encrypted entries that failure is reported as a fatal
                // "Invalid password".
                if (Entry.Encrypted && FIgnorePasswordCheck)
                    throw new EElZipFatalError(124937, "Invalid password");
                throw;
            }
            // The count is added before progress is reported, so the event sees the bytes of this
            // chunk.
            FProcessed += unchecked((uint)(Size));
            // A handler that sets Cancel ends the extraction with a cancellation error, which
            // every retry loop in InternalExtract rethrows.
            This.DoProgress(FProcessed, Entry.CompressedSize, ref DoCancel);
            if (DoCancel)
                throw new EElZipOperationCancelledError(124968, "Synchronous operation has been cancelled");
            // A read that returns 0 before CompressedSize is reached would give the callers'
            // loops nothing to advance on, so it ends the extraction with an error.
            if (Size == 0)
                throw new EElZipFatalError(124934, "Unexpected end of file data");
        }



        /// <summary>
        /// Finalizes every unit in chain order, so buffered data flows downstream, then reads the
        /// CRC of the extracted data.
        /// </summary>
        protected internal virtual void InternalFinishExtraction(TElZipArchiveDirectoryEntry Entry)
        {
            int I = default;
            {
                var _stop = FProcessingUnits.Count - 1;
                I = 0;
                if (I <= _stop)
                    do
                    {
                        (FProcessingUnits[I] as TElZipProcessingUnit).FinalizeProcessing();
                        if (I == _stop)
                            break;
                        ++I;
                    } while (true);
            }
            // A hashing unit, when present, is always last, so the CRC is taken from the unit
            // before it; for [decryptor, deflate, hasher] it comes from index 1.
            I = FProcessingUnits.Count - 1;
            if ((FProcessingUnits[I] as TElZipProcessingUnit) is TElZipStrongEncryptionHashingUnit)
                --I;
            FExtractionCRC = (FProcessingUnits[I] as TElZipProcessingUnit).CRC32;
        }



        /// <summary>
        /// Extracts one entry recursively. A directory fires its own events (when it has a name)
        /// and then visits the children that pass the masks. A file runs begin, read loop and
        /// finish inside a retry loop, with the output stream closed after every attempt.
        /// </summary>
        protected internal virtual void InternalExtract(TElZipArchiveDirectoryEntry Entry)
        {
            TElZipReader This = this;
            int UserAction = default;
            bool Retry = default;
            // The skip flag is per entry, so it is reset before any event can set it.
            FSkipCurrentEntry = false;
            // Once a check has failed, every remaining entry returns here, which ends the rest of
            // the check quickly.
            if (FCheckingArchive && FArchiveCheckFailed)
                return;
            // Directory branch; the root has an empty FileName, so for the root only the children
            // loop runs.
            if (Entry.IsDirectory)
            {
                if ((Entry.FileName?.Length ?? 0) > 0)
                {
                    do
                    {
						try
                        {
                            // A start handler that sets Retry to false declines the directory, and
                            // its whole subtree's size is removed from FOverallTotal.
                            This.DoExtractionStart(Entry, ref Retry);
                            if (!Retry)
                            {
                                FOverallTotal -= This.CalculateTotalExtractionSize(Entry);
						        return;
                            }
                            // The directory is created when no mask is active, when its own path
                            // matches the directory mask, or when any entry below it matches;
                            // otherwise it and its children are left alone.
                            if (((FDirectoryMask?.Length ?? 0) == 0 && (FFileMask?.Length ?? 0) == 0) || 
                              (((FDirectoryMask?.Length ?? 0) > 0) && SBStrUtils.__Global.PathMatchesMask(Entry.Path, FDirectoryMask, FCaseSensitiveFilenames)) ||
                              ((This.SubentriesMatchingExtractionMask(Entry)) == true))
                            {
                                // DoExtractionMakeDirectory can set the skip flag, for example for
                                // an existing folder, and the subtree's size is then dropped from
                                // the total.
                                This.DoExtractionMakeDirectory(Entry);
                                if (FSkipCurrentEntry)
                                {
                                    FOverallTotal -= This.CalculateTotalExtractionSize(Entry);
						            return;
                                }
						        // Setting Retry to false ends the retry loop after a successful
						        // creation.
						        This.DoExtractionFinished(Entry);
						        Retry = false;
                            }
                            else
                                return;
                        }
                        catch (EElZipOperationCancelledError)
                        {
                            // Cancellation passes straight through every retry loop.
                            throw;
                        }
                        catch (Exception E)
                        {
                            // Other errors prompt with event 4097: 4099 tries the directory again,
                            // 4097 goes on to its children, and any other answer rethrows.
                            if (SBUtils.__Global.DefaultExceptionHandler(E))
                                throw;
                            This.DoUserActionNeeded(4097, E.Message, Entry, ref UserAction);
                            if (UserAction == 4099)
                                Retry = true;
                            else if (UserAction == 4097)
                                Retry = false;
                            else
                                throw;
                        }
                    } while (Retry);
                }
                // Children are visited in index order, each with the same masks.
                int I = default;
                {
                    var _stop = Entry.EntriesCount - 1;
                    I = 0;
                    if (I <= _stop)
                        do
                        {
                            // When writing to disk, each child's target path is its parent's
                            // target path plus the child's own name.
                            if (FExtractingToPath)
                                Entry[I].ExtractionPath = SBStrUtils.__Global.PathConcatenate(Entry.ExtractionPath, Entry[I].FileName);
                            // Subdirectories are always visited. Files are visited when no file
                            // mask is set or when their full Path matches the joined directory and
                            // file mask.
                            if (((Entry[I].IsDirectory) || ((FFileMask?.Length ?? 0) == 0)) || 
                              (((FFileMask?.Length ?? 0) > 0) && SBStrUtils.__Global.PathMatchesMask(Entry[I].Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames)))
                                This.InternalExtract(Entry[I]);
                            if (I == _stop)
                                break;
                            ++I;
                        } while (true);
                }
            }
            else
            {
                // File branch; it loops while the user asks for a retry.
                do
                {
                    try
                    {
                        // A declined file's size is taken off FOverallTotal so that overall
                        // progress can still reach the total.
                        This.DoExtractionStart(Entry, ref Retry);
                        if (!Retry)
                        {
                            FOverallTotal -= Entry.CompressedSize;
						    break;
						}
						try
                        {
                            // FDiscardOutput decides whether a stream is requested; a skip chosen
                            // while getting the stream also lowers the total.
                            This.InternalBeginExtraction(Entry, FDiscardOutput);
                            if (FSkipCurrentEntry)
                            {
                                FOverallTotal -= Entry.CompressedSize;
						        break;
							}
                            // The loop ends when the compressed bytes are used up. A read that
                            // returns 0 before that point ends the extraction with an error.
                            while (FProcessed < Entry.CompressedSize)
                                This.InternalUpdateExtraction(Entry);
                            // Finishing flushes the chain and sets FExtractionCRC for the check
                            // below.
                            InternalFinishExtraction(Entry);
                        }
                        finally
                        {
                            // The chain is cleared and an owned stream is closed on every path,
                            // including errors, so a retry starts with a new chain and a new
                            // stream.
                            This.ClearProcessingUnits();
                            if (FOwnExtractionStream && (FExtractionStream != null))
                            {
                                FExtractionStream.Close();
                                FreeAndNil(ref FExtractionStream);
                            }
                        }
                        // Attributes are restored only for real files written under an output
                        // path.
                        if ((!FDiscardOutput) && FExtractingToPath && FRestoreAttributes)
                            This.DoSetEntryAttributes(Entry);
                        Retry = false;
                        // The CRC comparison is skipped for WinZip AES entries whose
                        // WinZipEncryptionVersion is above 1; all other entries are compared.
                        bool WEnc1Flag = default;
                        WEnc1Flag = true;
                        if (Entry.WinZipEncryption && Entry.WinZipEncryptionVersion > 1)
                            WEnc1Flag = false;
                        if (WEnc1Flag && (FExtractionCRC != Entry.CRC32))
                        {
                            // While checking, a mismatch records the failure and leaves the retry
                            // loop without prompting.
                            if (FCheckingArchive)
                            {
                                FArchiveCheckFailed = true;
						        break;
							}
							// On a mismatch the user is asked with event 4098: 4099 extracts
							// again, 4097 keeps the data without the finished event or progress
							// credit, and any other answer is fatal.
							This.DoUserActionNeeded(4098, "CRC mismatch", Entry, ref UserAction);
                            if (UserAction == 4099)
                                Retry = true;
                            else if (UserAction != 4097)
                                throw new EElZipFatalError(124934, "CRC mismatch");
                        }
                        else
                        {
                            // Success path: the finished event fires, the entry's compressed size
                            // is added to overall progress, and the password that worked is
                            // remembered.
                            This.DoExtractionFinished(Entry);
                            FOverallProcessed += Entry.CompressedSize;
                            if (Entry.Encrypted)
                                FLastSucceededPassword = FLastTriedPassword;
                        }
                    }
                    catch (EElZipOperationCancelledError)
                    {
                        // Cancellation and fatal errors leave without a prompt.
                        throw;
                    }
                    catch (EElZipFatalError)
                    {
                        throw;
                    }
                    catch (Exception E)
                    {
                        // Other errors prompt with event 4097: 4099 retries the file, 4097 skips
                        // it and removes its size from the total, and any other answer rethrows.
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                        This.DoUserActionNeeded(4097, E.Message, Entry, ref UserAction);
                        if (UserAction == 4099)
                            Retry = true;
                        else if (UserAction == 4097)
                        {
                            FOverallTotal -= Entry.CompressedSize;
                            Retry = false;
                        }
                        else
                            throw;
                    }
                } while (Retry);
            }
        }



        /// <summary>
        /// Handles each local header found while scanning: it decodes the name and always adds a
        /// new entry, even when an entry with the same path already exists.
        /// </summary>
        protected internal void ZipLocalFileHeaderLoaded(object Sender, TElZipLocalFileHeader Header)
        {
            TElZipReader This = this;
            string Filename = null;
            // When bit 2048 of the general flag is set, the header name is read as UTF-8 and the
            // preference setting is not consulted.
            if ((Header.GeneralBitFlag & 2048u) != 0u)
                Filename = SBStrUtils.__Global.UTF8ToStr(Header.FileName);
            else
            {
                // For any preference value other than the three handled cases, Filename stays
                // null.
                switch (FilenameOriginPreference)
                {
                    // fopHeader decodes the raw name bytes with the configured charset.
                    case TSBZipFilenameOriginPreference.fopHeader:
                        Filename = This.FilenameFromBytes(Header.FileName);
                        break;
                    case TSBZipFilenameOriginPreference.fopExtension:
                        {
                            TElZipEntityExtension Ext = default;
                            // With fopExtension, a missing extension or one whose CRC
                            // does not match makes the header fatal. With fopAuto it
                            // falls back to the header bytes.
                            Ext = Header.Extensions.ExtensionByType(28789, 0);
                            if (Ext != null && ((Ext as TElZipEntityUTF8FileNameExtension).CRC32Valid))
                                Filename = SBStrUtils.__Global.UTF8ToStr((Ext as TElZipEntityUTF8FileNameExtension).FileName);
                            else
                                throw new EElZipFatalError(124934, "Invalid local file header");
                        }
                        break;
                    // fopAuto uses the UTF-8 file name extension when it is present and its CRC is
                    // valid; otherwise it falls back to the charset-decoded header bytes.
                    case TSBZipFilenameOriginPreference.fopAuto:
                        {
                            TElZipEntityExtension Ext = default;
                            // The extension of type 28789 is cast to
                            // TElZipEntityUTF8FileNameExtension, so the code relies on that type
                            // number mapping to that class.
                            Ext = Header.Extensions.ExtensionByType(28789, 0);
                            if (Ext != null && ((Ext as TElZipEntityUTF8FileNameExtension).CRC32Valid))
                                Filename = SBStrUtils.__Global.UTF8ToStr((Ext as TElZipEntityUTF8FileNameExtension).FileName);
                            else
                                Filename = This.FilenameFromBytes(Header.FileName);
                        }
                        break;
                }
            }
            // AddNewEntry returning null is treated as an internal error.
            TElZipArchiveDirectoryEntry Entry = This.Directory.AddNewEntry(Filename);
            if (Entry != null)
                Entry.LoadFromLocalFileHeader(Header);
            else
                throw new EElZipFatalError(124929, "Internal error");
            // FAlreadyCompressed marks the entry as holding data already stored in the archive.
            Entry.FAlreadyCompressed = true;
        }



        /// <summary>
        /// Data descriptors reach this handler, but they do not change any entry.
        /// </summary>
        protected internal void ZipDataDescriptorLoaded(object Sender, TElZipLocalFileHeader Header)
        {
        }



        /// <summary>
        /// Central headers complete an entry found earlier by local scanning, or create a new one.
        /// A second central header with the same path becomes a new entry.
        /// </summary>
        protected internal void ZipCentralFileHeaderLoaded(object Sender, TElZipCentralFileHeader Header)
        {
            // Besides matching entries by path, the first central header of an archive also loads
            // the certificate store and sets up the central directory hash.
            TElZipReader This = this;
            byte[] Buf = null;
            string Filename = null;
            // Names are decoded exactly as in ZipLocalFileHeaderLoaded, so an entry found by both
            // headers gets the same path and EntryWithPath can pair them.
            if ((Header.GeneralBitFlag & 2048u) != 0u)
                Filename = SBStrUtils.__Global.UTF8ToStr(Header.FileName);
            else
            {
                switch (FilenameOriginPreference)
                {
                    case TSBZipFilenameOriginPreference.fopHeader:
                        Filename = This.FilenameFromBytes(Header.FileName);
                        break;
                    case TSBZipFilenameOriginPreference.fopExtension:
                        {
                            TElZipEntityExtension Ext = default;
                            Ext = Header.Extensions.ExtensionByType(28789, 0);
                            if (Ext != null && ((Ext as TElZipEntityUTF8FileNameExtension).CRC32Valid))
                                Filename = SBStrUtils.__Global.UTF8ToStr((Ext as TElZipEntityUTF8FileNameExtension).FileName);
                            else
                                throw new EElZipFatalError(124934, "Invalid local file header");
                        }
                        break;
                    case TSBZipFilenameOriginPreference.fopAuto:
                        {
                            TElZipEntityExtension Ext = default;
                            Ext = Header.Extensions.ExtensionByType(28789, 0);
                            if (Ext != null && ((Ext as TElZipEntityUTF8FileNameExtension).CRC32Valid))
                                Filename = SBStrUtils.__Global.UTF8ToStr((Ext as TElZipEntityUTF8FileNameExtension).FileName);
                            else
                                Filename = This.FilenameFromBytes(Header.FileName);
                        }
                        break;
                }
            }
            TElZipArchiveDirectoryEntry Entry = This.Directory.EntryWithPath(Filename);
            if ((Entry == null) || Entry.CentralHeaderLoaded)
                Entry = This.Directory.AddNewEntry(Filename);
            if (Entry != null)
                Entry.LoadFromCentralFileHeader(Header);
            else
                throw new EElZipFatalError(124929, "Internal error");
            Entry.FAlreadyCompressed = true;
            // Work that applies to the whole archive is done only once, when the first central
            // header arrives.
            if (!FFirstCentralHeaderLoaded)
            {
                FFirstCentralHeaderLoaded = true;
                // Certificates embedded in the header are loaded into FSigningCertificates; a
                // nonzero load result raises an error.
                if (Header.Extensions.CertificateStore != null)
                {
                    Buf = Header.Extensions.CertificateStore.StoreData;
                    int Res = default;
                    Res = FSigningCertificates.LoadFromBufferPKCS7(Buf);
                    if (Res != 0)
                        throw new EElZipError(124944, "Invalid certificate storage");
                }
                // A central directory signature adds a signature record to Directory and starts a
                // hash matching its algorithm, replacing any earlier hash object.
                if (Header.Extensions.CentralDirectorySignature != null)
                {
                    TElZipStrongEncryptionSignatureInfo SInfo = new TElZipStrongEncryptionSignatureInfo();
                    SInfo.FSignatureExtension.Assign(Header.Extensions.CentralDirectorySignature);
                    SInfo.LoadFromExtension();
                    This.Directory.FSignatures.Add(SInfo);
                    if (FCentralDirHashFunction != null)
                        FreeAndNil(ref FCentralDirHashFunction);
                    FCentralDirHashFunction = new TElHashFunction(SBZipUtils.__Global.ZipHashAlgorithmToSBB((int)SInfo.HashAlgorithm), (TElCustomCryptoProvider)null);
                }
                // For a compressed or encrypted central directory, the archive extra data record
                // can carry its own signature and certificates. Its hash then starts with a 4-byte
                // marker value followed by the record body.
                if ((FZipProcessor.CentralDirectoryCompressed || FZipProcessor.CentralDirectoryEncrypted) && FZipProcessor.ArchiveExtraData != null)
                {
                    if (FZipProcessor.ArchiveExtraData.Extensions.CentralDirectorySignature != null)
                    {
                        TElZipStrongEncryptionSignatureInfo SInfo = new TElZipStrongEncryptionSignatureInfo();
                        SInfo.FSignatureExtension.Assign(FZipProcessor.ArchiveExtraData.Extensions.CentralDirectorySignature);
                        SInfo.LoadFromExtension();
                        This.Directory.FSignatures.Add(SInfo);
                        if (FCentralDirHashFunction != null)
                            FreeAndNil(ref FCentralDirHashFunction);
                        FCentralDirHashFunction = new TElHashFunction(SBZipUtils.__Global.ZipHashAlgorithmToSBB((int)SInfo.HashAlgorithm), (TElCustomCryptoProvider)null);
                        // Buf is reused as a 4-byte scratch buffer for the marker and released
                        // after hashing.
                        SBUtils.__Global.SetLength(ref Buf, 4);
                        SBZipUtils.__Global.UINT32ToBuffer(ref Buf, 0, 134630224u);
                        FCentralDirHashFunction.Update(Buf, 0, 4);
                        FCentralDirHashFunction.Update(FZipProcessor.ArchiveExtraData.Body, 0, FZipProcessor.ArchiveExtraData.Body?.Length ?? 0);
                        SBUtils.__Global.ReleaseArray(ref Buf);
                    }
                    // Certificates from the extra data record are added to the same signing store.
                    if (FZipProcessor.ArchiveExtraData.Extensions.CertificateStore != null)
                    {
                        Buf = FZipProcessor.ArchiveExtraData.Extensions.CertificateStore.StoreData;
                        int Res = default;
                        Res = FSigningCertificates.LoadFromBufferPKCS7(Buf);
                        if (Res != 0)
                            throw new EElZipError(124944, "Invalid certificate storage");
                    }
                }
            }
            // Every central header, the first included, is hashed in arrival order as a 4-byte
            // marker value followed by the header body. The resulting digest therefore depends on
            // both header order and content.
            if (FCentralDirHashFunction != null)
            {
                SBUtils.__Global.SetLength(ref Buf, 4);
                SBZipUtils.__Global.UINT32ToBuffer(ref Buf, 0, 33639248u);
                FCentralDirHashFunction.Update(Buf, 0, 4);
                FCentralDirHashFunction.Update(Header.Body, 0, Header.Body?.Length ?? 0);
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
        }



        /// <summary>
        /// Skips CompressedSize bytes of file data, measured from the current stream position.
        /// </summary>
        protected internal void ZipFileData(object Sender, TElZipLocalFileHeader Header)
        {
            // Moves forward from the current position, so the stream must already sit at the start
            // of the data when the event fires.
            FWorkStream.Seek(unchecked((long)(Header.CompressedSize)), SeekOrigin.Current);
        }



        /// <summary>
        /// The processor's headers-loaded notification needs no action here.
        /// </summary>
        protected internal void ZipFileHeadersLoaded(object Sender)
        {
            // nothing to do
        }



        /// <summary>
        /// Runs when the processor reaches the central directory. It records the archive comment
        /// and the compression and encryption flags, and prepares a decoding chain when the
        /// directory is compressed or encrypted.
        /// </summary>
        protected internal void ZipCentralDirectoryFound(object Sender)
        {
            TElZipReader This = this;
            // The comment is turned into a string byte by byte, without the file-name charset
            // conversion.
            FArchiveComment = SBUtils.__Global.StringOfBytes(FZipProcessor.EndOfCentralDir.Comment);
            This.DirectoryCompressed = FZipProcessor.CentralDirectoryCompressed;
            This.DirectoryEncrypted = FZipProcessor.CentralDirectoryEncrypted;
            // The spool is emptied and the chain built before the processor starts requesting
            // decoded bytes.
            if (This.DirectoryCompressed || This.DirectoryEncrypted)
            {
                FCentralDirectoryProcessed = false;
                SBUtils.__Global.SetLength(ref FCentralDirectorySpool, 0);
                This.CreateCentralDirectoryProcessingUnits();
            }
        }



        /// <summary>
        /// Bridges the processor and the decoding chain. Raw directory bytes go into the chain
        /// until it is finalized, and decoded bytes are handed back from the front of
        /// FCentralDirectorySpool, up to ProcessedSize bytes per call. Once the chain is done and
        /// the spool is empty, it reports 0 bytes.
        /// </summary>
        protected internal void ZipProcessCentralDirectory(object Sender, byte[] Buffer, int Index, int Size, ref byte[] ProcessedData, int ProcessedIndex, ref int ProcessedSize)
        {
            TElZipReader This = this;
            // The handler keeps working while the chain is still open or the spool still holds
            // undelivered bytes.
            if ((!FCentralDirectoryProcessed) || (FCentralDirectorySpool?.Length ?? 0) > 0)
            {
                // Raw input is pushed into the chain only until the chain has been finalized.
                if (!FCentralDirectoryProcessed)
                    (FProcessingUnits[0] as TElZipProcessingUnit).ProcessBlock(Buffer, 0, ref Size);
                int I = default;
                // A Size of 0 finalizes every unit in order, so the last decoded bytes reach the
                // spool. The chain is then dropped and the directory is marked as processed.
                if (Size == 0)
                {
                    {
                        var _stop = FProcessingUnits.Count - 1;
                        I = 0;
                        if (I <= _stop)
                            do
                            {
                                (FProcessingUnits[I] as TElZipProcessingUnit).FinalizeProcessing();
                                if (I == _stop)
                                    break;
                                ++I;
                            } while (true);
                    }
                    This.ClearProcessingUnits();
                    FCentralDirectoryProcessed = true;
                }
                // Hands over at most ProcessedSize bytes. For a 5000-byte spool and a
                // ProcessedSize of 4096, 4096 bytes are copied out and the other 904 move to the
                // front.
                I = (int)(SBUtils.__Global.Min((long)ProcessedSize, (long)(FCentralDirectorySpool?.Length ?? 0)));
                ProcessedSize = I;
                if (I > 0)
                {
                    SBUtils.__Global.SBMove(FCentralDirectorySpool, 0, ProcessedData, ProcessedIndex, I);
                    // The remaining bytes are shifted to offset 0 and the spool is shortened, so
                    // the next call reads from the front again.
                    SBUtils.__Global.SBMove(FCentralDirectorySpool, I, FCentralDirectorySpool, 0, (FCentralDirectorySpool?.Length ?? 0) - I);
                    SBUtils.__Global.SetLength(ref FCentralDirectorySpool, (FCentralDirectorySpool?.Length ?? 0) - I);
                }
            }
            else
                ProcessedSize = 0;
        }



        /// <summary>
        /// Output target of the central directory chain; each non-empty block is appended to the
        /// end of the spool.
        /// </summary>
        protected internal void ZipCentralDirectoryOutput(object Sender, byte[] Buffer, int Index, int Size)
        {
            if (Size > 0)
            {
                int L = default;
                L = FCentralDirectorySpool?.Length ?? 0;
                // The spool grows by the block size, and the block is copied into the new tail.
                SBUtils.__Global.SetLength(ref FCentralDirectorySpool, L + Size);
                SBUtils.__Global.SBMove(Buffer, Index, FCentralDirectorySpool, L, Size);
            }
        }



        /// <summary>
        /// Runs after the whole central directory has been read. It closes the directory hash into
        /// the first signature's ContentHash and attaches the signature bytes. When the directory
        /// was encrypted, it remembers the password that worked.
        /// </summary>
        protected internal void ZipCentralDirectoryProcessed(object Sender)
        {
            TElZipReader This = this;
            // The hash is finished only for a signed directory, and the hash object is freed right
            // after.
            if ((FCentralDirHashFunction != null) && This.Directory.Signed)
            {
                This.Directory.get_Signatures(0).ContentHash = FCentralDirHashFunction.Finish();
                FreeAndNil(ref FCentralDirHashFunction);
            }
            // The signature bytes from the processor's signature record are stored in reversed
            // byte order.
            if (This.Directory.Signed && FZipProcessor.CentralDirectorySignature != null)
                This.Directory.get_Signatures(0).FSignatureData = SBZipUtils.__Global.ReverseBuffer(FZipProcessor.CentralDirectorySignature.CentralSignature);
            // After an encrypted directory is decoded, the last tried password becomes the first
            // one offered for later entries.
            if (FZipProcessor.CentralDirectoryEncrypted)
                FLastSucceededPassword = FLastTriedPassword;
        }



        /// <summary>
        /// Relays the processor's archive errors; when no handler is attached, TryContinue follows
        /// IgnoreArchiveErrors.
        /// </summary>
        protected internal void ZipArchiveError(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue)
        {
            if (FOnArchiveError != null)
                FOnArchiveError(Sender, ErrorCode, ErrorMessage, ref TryContinue);
            else
                TryContinue = FIgnoreArchiveErrors;
        }



        /// <summary>
        /// Target path under the extraction root, built from the entry's full Path.
        /// </summary>
        protected internal string GetExtractionPathForEntry(TElZipArchiveDirectoryEntry Entry)
        {
            return SBStrUtils.__Global.PathConcatenate(FExtractionPath, Entry.Path);
        }



        /// <summary>
        /// Tells whether a name stays inside the target folder. Empty names pass. A name fails when
        /// it starts with a slash or backslash, when its second character is a colon, or when any
        /// segment split on either slash trims to "..". For example, "a/../b" and "C:x" fail, while
        /// "a/..b" passes.
        /// </summary>
        private static bool IsInnerRelativePath(string Name)
        {
            // Empty names count as relative, so the root entry with its empty name passes the
            // check.
            if (string.IsNullOrEmpty(Name))
                return true;
            // Rooted paths and paths with a drive colon are refused before the segments are
            // examined.
            if (Name[0] == '/' || Name[0] == '\\' || (Name.Length > 1 && Name[1] == ':'))
                return false;
            // Both separator kinds are used for splitting, so a ".." hidden between backslashes is
            // also caught.
            foreach (string Part in Name.Split('/', '\\'))
            {
                if (Part.Trim() == "..")
                    return false;
            }
            return true;
        }



        /// <summary>
        /// Depth-first test of whether any entry below Parent passes the extraction masks. It
        /// returns true at the first match, and false for a non-directory Parent.
        /// </summary>
        protected internal bool SubentriesMatchingExtractionMask(TElZipArchiveDirectoryEntry Parent)
        {
            TElZipReader This = this;
            bool result = default;
            int I = default;
            result = false;
            // Subdirectories match by the directory mask alone or through their own children.
            // Files match against the joined directory and file mask, using their full Path.
            if (Parent.IsDirectory)
            {
                {
                    var _stop = Parent.EntriesCount - 1;
                    I = 0;
                    if (I <= _stop)
                        do
                        {
                            if (Parent[I].IsDirectory)
                            {
                                if (!result)
                                    result = SBStrUtils.__Global.PathMatchesMask(Parent[I].Path, FDirectoryMask, FCaseSensitiveFilenames);
                                if (!result)
                                    result = This.SubentriesMatchingExtractionMask(Parent[I]);
                            }
                            else
                                result = SBStrUtils.__Global.PathMatchesMask(Parent[I].Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames);
                            // The search stops at the first match, so later children are not
                            // examined.
                            if (result)
                                return result;
                            if (I == _stop)
                                break;
                            ++I;
                        } while (true);
                }
            }
            else
                result = false;
            return result;
        }



        /// <summary>
        /// Keeps FArchiveEntries in step with the entries added to the tree.
        /// </summary>
        protected internal virtual void DoEntryAdded(TElZipArchiveDirectoryEntry Entry)
        {
            FArchiveEntries.Add(Entry);
        }



        /// <summary>
        /// Removes the entry from the flat list when it leaves the tree.
        /// </summary>
        protected internal virtual void DoEntryRemoved(TElZipArchiveDirectoryEntry Entry)
        {
            FArchiveEntries.Remove(Entry);
        }



        /// <summary>
        /// Chooses the output stream for a file. With discard there is none. Otherwise the order
        /// is: a stream already set on the entry (not owned), the entry's ExtractionPath (owned
        /// file), a path under the extraction root (owned file), and the event. If none applies,
        /// Stream stays null and the caller reports "No output stream".
        /// </summary>
        protected internal void DoExtractionStreamNeeded(TElZipArchiveDirectoryEntry Entry, ref Stream Stream)
        {
            TElZipReader This = this;
            // In InternalBeginExtraction, Stream refers to FExtractionStream, so this reset, and
            // the writes in the file branches below, all set the same field.
            Stream = null;
            if (FDiscardOutput)
                return;
            // When writing to disk without a preset stream, entries whose path or name fails
            // IsInnerRelativePath are refused before any file is created.
            if (FExtractingToPath && Entry.ExtractionStream == null && (!IsInnerRelativePath(Entry.Path) || !IsInnerRelativePath(Entry.FileName)))
                throw new EElZipError(124934, "Invalid entry file name");
            // A stream set on the entry, as ExtractContents does, is used and left open for its
            // owner.
            if (Entry.ExtractionStream != null)
            {
                FOwnExtractionStream = false;
                Stream = Entry.ExtractionStream;
            }
            else if ((Entry.ExtractionPath?.Length ?? 0) > 0)
            {
                // CreateExtractionFile can set the skip flag; in that case the entry stops here
                // with no stream.
                FExtractionStream = This.CreateExtractionFile(Entry, Entry.ExtractionPath);
                if (FSkipCurrentEntry)
                    return;
                FOwnExtractionStream = true;
            }
            else if (FExtractingToPath)
            {
                FExtractionStream = This.CreateExtractionFile(Entry, This.GetExtractionPathForEntry(Entry));
                if (FSkipCurrentEntry)
                    return;
                FOwnExtractionStream = true;
            }
            else if (FOnExtractionStreamNeeded != null)
            {
                // The event's stream is not owned by the reader.
                FOwnExtractionStream = false;
                FOnExtractionStreamNeeded(this, Entry, ref Stream);
                // The stream is also stored on the entry, so a retry of the same entry reuses it
                // through the first branch.
                Entry.ExtractionStream = Stream;
            }
        }



        /// <summary>
        /// Creates an entry's folder or hands the entry to OnExtractionMakeDirectory. Nothing is
        /// done in discard mode, and the event is used only when not writing to disk.
        /// </summary>
        protected internal void DoExtractionMakeDirectory(TElZipArchiveDirectoryEntry Entry)
        {
            TElZipReader This = this;
            string Directory = default;
            int UserAction = default;
            if (FDiscardOutput)
                return;
            if (FExtractingToPath)
            {
                // The same name rules as for files apply before any folder is made.
                if (!IsInnerRelativePath(Entry.Path) || !IsInnerRelativePath(Entry.FileName))
                    throw new EElZipError(124934, "Invalid entry file name");
                Directory = Entry.ExtractionPath;
                if (This.CurrentFSAdapter().DirectoryExists(Directory))
                {
                    // For an existing folder the user is asked with event 4102: 4100 skips the
                    // subtree, 4097 goes on using the existing folder without changing attributes,
                    // and any other answer is fatal.
                    This.DoUserActionNeeded(4102, "Directory already exists", Entry, ref UserAction);
                    if (UserAction == 4100)
                    {
                        FSkipCurrentEntry = true;
                        return;
                    }
                    else if (UserAction != 4097)
                        throw new EElZipFatalError(124951, "Directory already exists");
                }
                else
                {
                    // Attributes are set only on folders created here.
                    This.CurrentFSAdapter().DirectoryMake(Directory);
                    if (FRestoreAttributes)
                        This.DoSetEntryAttributes(Entry);
                }
            }
            else if (FOnExtractionMakeDirectory != null)
                FOnExtractionMakeDirectory(this, Entry);
        }



        /// <summary>
        /// Copies an entry's stored attributes and times onto the extracted file or folder. It acts
        /// only when writing to disk, and all stored times go through LocalTimeToUTCTime.
        /// </summary>
        protected internal void DoSetEntryAttributes(TElZipArchiveDirectoryEntry Entry)
        {
            TElZipReader This = this;
            if (FExtractingToPath)
            {
                // The same mask is passed to SetEntryInformation in the first two branches; the
                // last branch clears its lowest bit.
                int Mask = 0x0F;
                // Compatibility 0 applies the raw attributes and uses the modification time for
                // all three dates.
                if (Entry.FileAttributesCompatibility == 0)
                {
                    TElVFSEntryInformation Info = new TElVFSEntryInformation();
                    try
                    {
                        Info.Attributes = Entry.Attributes.RawAttributes;
                        Info.DateModified = SBUtils.__Global.LocalTimeToUTCTime(Entry.Attributes.ModTime);
                        Info.DateAccessed = Info.DateModified;
                        Info.DateCreated = Info.DateModified;
                        This.CurrentFSAdapter().SetEntryInformation(Entry.ExtractionPath, Info, Mask);
                    }
                    finally
                    {
                        FreeAndNil(ref Info);
                    }
                }
                else if (Entry.FileAttributesCompatibility == 3)
                {
                    TElVFSEntryInformation Info = new TElVFSEntryInformation();
                    try
                    {
                        Info.Attributes = Entry.Attributes.RawAttributes;
                        Info.DateModified = SBUtils.__Global.LocalTimeToUTCTime(Entry.Attributes.ModTime);
                        // Compatibility 3 starts from the modification time and replaces each date
                        // with the Unix time wherever the entry marks that time as available.
                        if (Entry.UnixAttributes.ModifyTimeAvailable)
                            Info.DateModified = SBUtils.__Global.LocalTimeToUTCTime(Entry.UnixAttributes.ModifyTime);
                        if (Entry.UnixAttributes.AccessTimeAvailable)
                            Info.DateAccessed = SBUtils.__Global.LocalTimeToUTCTime(Entry.UnixAttributes.AccessTime);
                        else
                            Info.DateAccessed = Info.DateModified;
                        if (Entry.UnixAttributes.CreateTimeAvailable)
                            Info.DateCreated = SBUtils.__Global.LocalTimeToUTCTime(Entry.UnixAttributes.CreateTime);
                        else
                            Info.DateCreated = Info.DateModified;
                        This.CurrentFSAdapter().SetEntryInformation(Entry.ExtractionPath, Info, Mask);
                    }
                    finally
                    {
                        FreeAndNil(ref Info);
                    }
                }
                else
                {
                    // Other compatibility values set only the dates; Attributes is left unset, and
                    // the lowest mask bit is cleared.
                    TElVFSEntryInformation Info = new TElVFSEntryInformation();
                    try
                    {
                        Info.DateModified = SBUtils.__Global.LocalTimeToUTCTime(Entry.Attributes.ModTime);
                        Info.DateAccessed = Info.DateModified;
                        Info.DateCreated = Info.DateModified;
                        This.CurrentFSAdapter().SetEntryInformation(Entry.ExtractionPath, Info, Mask & ~1);
                    }
                    finally
                    {
                        FreeAndNil(ref Info);
                    }
                }
            }
        }



        /// <summary>
        /// Reports progress for the current entry and for the whole call. Cancel starts false, so
        /// only a handler can cancel.
        /// </summary>
        protected internal void DoProgress(ulong Processed, ulong Total, ref bool Cancel)
        {
            Cancel = false;
            if (FOnProgress != null)
                FOnProgress(this, Processed, Total, FOverallProcessed + Processed, FOverallTotal, ref Cancel);
        }



        /// <summary>
        /// DoExtract starts true, so without a handler every entry is extracted.
        /// </summary>
        protected internal void DoExtractionStart(TElZipArchiveDirectoryEntry Entry, ref bool DoExtract)
        {
            DoExtract = true;
            if (FOnExtractionStart != null)
                FOnExtractionStart(this, Entry, ref DoExtract);
        }



        protected internal void DoExtractionFinished(TElZipArchiveDirectoryEntry Entry)
        {
            if (FOnExtractionFinished != null)
                FOnExtractionFinished(this, Entry);
        }



        /// <summary>
        /// UserAction is preset to 4098, which is the answer used whenever no handler changes it.
        /// </summary>
        protected internal void DoUserActionNeeded(int ForEvent, string Description, TElZipArchiveDirectoryEntry Param, ref int UserAction)
        {
            UserAction = 4098;
            if (FOnUserActionNeeded != null)
                FOnUserActionNeeded(this, ForEvent, Description, Param, ref UserAction);
        }



        /// <summary>
        /// Chooses the next password to try. It prefers the last succeeded password, then
        /// FPassword, each only when it differs from the last tried one, then the event; with no
        /// event it cancels. With no succeeded password and FPassword "b", the first call gives "b"
        /// and the second goes to the event.
        /// </summary>
        protected internal void DoPasswordNeeded(object Param, ref string Passphrase, ref bool Cancel)
        {
            // The comparison with the last tried password keeps a password that just failed from
            // being offered again on the very next call.
            if (((FLastSucceededPassword?.Length ?? 0) > 0) && !(SBUtils.__Global.CompareStr(FLastSucceededPassword, FLastTriedPassword) == 0))
            {
                Passphrase = FLastSucceededPassword;
                FLastTriedPassword = FLastSucceededPassword;
                Cancel = false;
            }
            else if (((FPassword?.Length ?? 0) > 0) && !(SBUtils.__Global.CompareStr(FPassword, FLastTriedPassword) == 0))
            {
                Passphrase = FPassword;
                FLastTriedPassword = FPassword;
                Cancel = false;
            }
            else if (FOnPasswordNeeded != null)
            {
                FOnPasswordNeeded(this, Param, ref Passphrase, ref Cancel);
                // Whatever the event returns is recorded as tried, and becomes the last succeeded
                // password if the entry then extracts cleanly.
                FLastTriedPassword = Passphrase;
            }
            else
            {
                // Without any source, the request is cancelled with an empty passphrase.
                Passphrase = "";
                Cancel = true;
            }
        }



        /// <summary>
        /// Forwards private-key requests from the strong encryption unit; without a handler,
        /// nothing happens.
        /// </summary>
        protected internal void DoPrivateKeyNeeded(object Param, TElX509Certificate Certificate)
        {
            if (FOnPrivateKeyNeeded != null)
                FOnPrivateKeyNeeded(this, Param, Certificate);
        }



        /// <summary>
        /// Routes unit password requests to DoPasswordNeeded, passing the unit's ProcessingEntry as
        /// the parameter; for central directory units that entry is null.
        /// </summary>
        protected internal void ProcessingUnitPasswordNeeded(object Sender, object Param, ref string Passphrase, ref bool Cancel)
        {
            TElZipReader This = this;
            // The cast relies on every sender being a processing unit.
            This.DoPasswordNeeded((Sender as TElZipProcessingUnit).ProcessingEntry, ref Passphrase, ref Cancel);
        }



        /// <summary>
        /// The certificate and parameter from the unit are passed on unchanged.
        /// </summary>
        protected internal void ProcessingUnitPrivateKeyNeeded(object Sender, object Param, TElX509Certificate Certificate)
        {
            TElZipReader This = this;
            This.DoPrivateKeyNeeded(Param, Certificate);
        }



        /// <summary>
        /// The user's adapter, when set, takes priority over the default disk adapter.
        /// </summary>
        protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
        {
            TElCustomFileSystemAdapter result = default;
			if (FFileSystemAdapter == null)
				result = FDefaultFSAdapter; else result = FFileSystemAdapter;
            return result;
        }



        /// <summary>
        /// Directory is the base class's root entry, cast to the ZIP entry type.
        /// </summary>
        protected internal TElZipArchiveDirectoryEntry GetDirectory()
        {
            return FDirectory as TElZipArchiveDirectoryEntry;
        }



        protected internal virtual bool GetDirectoryCompressed()
        {
            return FDirectoryCompressed;
        }



        protected internal virtual void SetDirectoryCompressed(bool Value)
        {
            FDirectoryCompressed = Value;
        }



        protected internal virtual bool GetDirectoryEncrypted()
        {
            return FDirectoryEncrypted;
        }



        protected internal virtual void SetDirectoryEncrypted(bool Value)
        {
            FDirectoryEncrypted = Value;
        }



        protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
        {
            FFileSystemAdapter = Value;
        }



        protected internal void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
        {
            FCryptoProviderManager = Value;
        }



        /// <summary>
        /// Lazily reads the text of an entry at path "mimetype". It extracts the entry into memory
        /// through ExtractContents, which fires the extraction events, decodes the bytes as UTF-8
        /// and caches the result.
        /// </summary>
        protected internal string GetMimeType()
        {
            TElZipReader This = this;
            // An empty cache triggers a new lookup, so an archive without such an entry repeats
            // the search on every call.
            if ((FMimeType?.Length ?? 0) == 0)
            {
                TElZipArchiveDirectoryEntry Entry = default;
                // The lookup uses the full path, so only a root-level entry named "mimetype" is
                // found.
                Entry = This.Directory.EntryWithPath("mimetype");
                if (Entry != null)
                    FMimeType = SBStrUtils.__Global.UTF8ToStr(This.ExtractContents(Entry));
            }
            return FMimeType;
        }



        /// <summary>
        /// Sets up an unopened reader: the root directory entry with an empty name, the unit list,
        /// the certificate stores, the default disk adapter, the converters and the defaults.
        /// </summary>
        public TElZipReader(TSBComponentBase AOwner) : base(AOwner)
        {
            TElZipReader This = this;
            FFileSystemAdapter = null;
            FWorkStream = null;
            FOpened = false;
            FIsReadOnly = false;
            // The root is a directory entry with an empty FileName; much of the extraction code
            // tells the root apart by that empty name.
            FDirectory = new TElZipArchiveDirectoryEntry(this);
            FDirectory.FileName = "";
            FDirectory.IsDirectory = true;
            FOwnStream = false;
            FExtractionPath = "";
            FExtractingToPath = false;
            FExtractionStream = null;
            FOnExtractionStreamNeeded = null;
            FOnProgress = null;
            FOnUserActionNeeded = null;
            FOnExtractionFinished = null;
            FOnPasswordNeeded = null;
            FPassword = "";
            // The unit list lives as long as the reader; chains are cleared and rebuilt inside it.
            FProcessingUnits = new TSBDisposableObjectList();
            FFirstCentralHeaderLoaded = false;
            FDirectoryCompressed = false;
            FDirectoryEncrypted = false;
            FLastTriedPassword = "";
            FLastSucceededPassword = "";
            FFileMask = "";
            FDirectoryMask = "";
            FMimeType = "";
            FIgnorePasswordCheck = false;
            FOnPrivateKeyNeeded = null;
            FSigningCertificates = new TElMemoryCertStorage();
            FEncryptingCertificates = new TElMemoryCertStorage();
            FCentralDirectoryProcessed = false;
            FCentralDirHashFunction = null;
            FArchiveEntries = new ArrayList();
            FDefaultFSAdapter = new TElDiskFileSystemAdapter();
            FCryptoProviderManager = null;
            FFilenameToArchiveConverter = new TPlConverter();
            FFilenameFromArchiveConverter = new TPlConverter();
            // Set through the property, so both converters are configured for the default charset.
            This.FilenamesCharset = SBZipUtils.__Global.OEMEncodingName();
            FRestoreAttributes = true;
            // With no handler attached, archive errors do not stop the scan by default.
            FIgnoreArchiveErrors = true;
            FCaseSensitiveFilenames = false;
            FDiscardOutput = false;
            FCheckingArchive = false;
            FArchiveCheckFailed = false;
            FStubStream = null;
            FMaker = null;
            FilenameOriginPreference = TSBZipFilenameOriginPreference.fopHeader;
        }



        /// <summary>
        /// The parameterless form delegates to the owner form with no owner.
        /// </summary>
        public TElZipReader() : this(null)
        {
            FilenameOriginPreference = TSBZipFilenameOriginPreference.fopHeader;
        }



        /// <summary>
        /// Closes an open archive first, then frees the objects this reader created and releases
        /// its strings and buffers. The stub stream is freed only when FFreeStub is set.
        /// </summary>
        public override void Destroy()
        {
            TElZipReader This = this;
            // Close runs before the directory is freed, because it clears the directory's entries.
            if (This.Opened)
                Close();
            FreeAndNil(ref FDirectory);
            FreeAndNil(ref FProcessingUnits);
            FreeAndNil(ref FEncryptingCertificates);
            FreeAndNil(ref FSigningCertificates);
            if (FCentralDirHashFunction != null)
                FreeAndNil(ref FCentralDirHashFunction);
            FreeAndNil(ref FDefaultFSAdapter);
            FreeAndNil(ref FArchiveEntries);
            FreeAndNil(ref FFilenameToArchiveConverter);
            FreeAndNil(ref FFilenameFromArchiveConverter);
            SBUtils.__Global.ReleaseString(ref FFileMask);
            SBUtils.__Global.ReleaseString(ref FDirectoryMask);
            SBUtils.__Global.ReleaseString(ref FExtractionPath);
            SBUtils.__Global.ReleaseString(ref FExtractionMask);
            SBUtils.__Global.ReleaseString(ref FPassword, true);
            SBUtils.__Global.ReleaseString(ref FArchiveComment);
            SBUtils.__Global.ReleaseString(ref FLastTriedPassword, true);
            SBUtils.__Global.ReleaseString(ref FLastSucceededPassword, true);
            SBUtils.__Global.ReleaseString(ref FFilenamesCharset);
            SBUtils.__Global.ReleaseArray(ref FBuffer);
            SBUtils.__Global.ReleaseArray(ref FCentralDirectorySpool);
            FExtractionStream = null;
            FSigningCertificates = null;
            FEncryptingCertificates = null;
            FCentralDirHashFunction = null;
            FCryptoProviderManager = null;
            FFileSystemAdapter = null;
            if (FFreeStub)
                FreeAndNil(ref FStubStream);
            FreeAndNil(ref FMaker);
            base.Destroy();
        }



        /// <summary>
        /// Opens an archive file through the current adapter and scans it. Read-only requests mode
        /// 1 with deny-write sharing; otherwise mode 3 with exclusive access is used. The reader
        /// owns this stream.
        /// </summary>
        public override void Open(string FileName, bool ReadOnly)
        {
            TElZipReader This = this;
            SBUtils.__Global.CheckLicenseKey(11);
            if (!SBUtils.__Global.SwSPackageIncluded(6))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            if (SBUtils.__Global.GetTimeLen() != 1u)
                SBArcBase.__Global.TickCounter();
            TElCustomFileSystemAdapter CurrAdapter = default;
            CurrAdapter = This.CurrentFSAdapter();
            int Err = default;
            // An adapter error code is turned into an exception before any state changes.
            if (ReadOnly)
            {
                Err = CurrAdapter.GetFileStream(FileName, 1, TSBFileShareMode.ssmDenyWrite, ref FWorkStream);
                if (Err != 0)
                    SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(CurrAdapter, Err, FileName);
            }
            else
            {
                Err = CurrAdapter.GetFileStream(FileName, 3, TSBFileShareMode.ssmExclusive, ref FWorkStream);
                if (Err != 0)
                    SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(CurrAdapter, Err, FileName);
            }
            // The stream is marked as owned, so Close will close it.
            FIsReadOnly = ReadOnly;
            FOwnStream = true;
            // Reset so that the first central header of this archive loads the certificates and
            // signatures.
            FFirstCentralHeaderLoaded = false;
            try
            {
                This.InternalOpen();
            }
            catch (Exception)
            {
                // If the scan fails, the stream opened here is closed and freed before the error
                // propagates.
                FWorkStream.Close();
                FreeAndNil(ref FWorkStream);
                throw;
            }
        }



        /// <summary>
        /// Scans a caller-supplied stream. The stream stays the caller's: it is not closed when
        /// opening fails, nor by Close.
        /// </summary>
        public override void Open(Stream Stream)
        {
            TElZipReader This = this;
            SBUtils.__Global.CheckLicenseKey(11);
            if (!SBUtils.__Global.SwSPackageIncluded(6))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            if (SBUtils.__Global.GetTimeLen() != 1u)
                SBArcBase.__Global.TickCounter();
            // The stream is read from wherever InternalOpen positions it; the scan does not rely
            // on the caller's current position.
            FWorkStream = Stream;
            FIsReadOnly = false;
            // Not owned, so Close only drops the processor and the entries.
            FOwnStream = false;
            This.InternalOpen();
        }



        /// <summary>
        /// Ends work on the archive. It does nothing when not opened; otherwise it frees the
        /// processor, closes an owned stream, clears entries and remembered passwords, and closes
        /// files held by the current adapter.
        /// </summary>
        public override void Close()
        {
            TElZipReader This = this;
            if (!FOpened)
                return;
            if (SBUtils.__Global.GetTimeLen() != 1u)
                SBArcBase.__Global.TickCounter();
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            // The processor is freed before the stream it reads from is closed.
            FreeAndNil(ref FZipProcessor);
            if (FOwnStream)
            {
                FWorkStream.Close();
                FWorkStream = null;
                FOwnStream = false;
            }
            // Entries are cleared so that the next Open starts with an empty tree.
            This.Directory.Clear();
            FArchiveEntries.Clear();
            FOpened = false;
            FLastSucceededPassword = "";
            FLastTriedPassword = "";
            TElCustomFileSystemAdapter LocalFSAdapter = default;
            // The adapter is asked to close every file it still holds open.
            LocalFSAdapter = This.CurrentFSAdapter();
            if (LocalFSAdapter != null)
                LocalFSAdapter.CloseAllFiles();
        }



        /// <summary>
        /// Extracts one entry, recursing when it is a directory. A nonempty OutputPath writes to
        /// disk; otherwise streams come from the entry or the event.
        /// </summary>
        public void Extract(TElZipArchiveDirectoryEntry Entry, string OutputPath = "")
        {
            TElZipReader This = this;
            SBUtils.__Global.CheckLicenseKey(11);
            if (!SBUtils.__Global.SwSPackageIncluded(6))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            if ((OutputPath?.Length ?? 0) > 0)
            {
                FExtractingToPath = true;
                FExtractionPath = OutputPath;
                // The target is the output path joined with the entry's own FileName, not its full
                // Path, so the entry lands directly under OutputPath.
                Entry.ExtractionPath = SBStrUtils.__Global.PathConcatenate(FExtractionPath, Entry.FileName);
            }
            else
                FExtractingToPath = false;
            FOverallProcessed = 0;
            // The overall total covers this entry's subtree and starts progress from zero.
            FOverallTotal = This.CalculateTotalExtractionSize(Entry);
            This.InternalExtract(Entry);
        }



        /// <summary>
        /// Extracts several entries in list order. The overall total is summed over all of them
        /// first, so progress runs across the whole list.
        /// </summary>
        public void Extract(ArrayList Entries, string OutputPath = "")
        {
            TElZipReader This = this;
            SBUtils.__Global.CheckLicenseKey(11);
            if (!SBUtils.__Global.SwSPackageIncluded(6))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            if ((OutputPath?.Length ?? 0) > 0)
            {
                FExtractingToPath = true;
                FExtractionPath = OutputPath;
            }
            else
                FExtractingToPath = false;
            // Counters are reset once per call, not once per entry.
            FOverallProcessed = 0;
            FOverallTotal = 0;
            int I = default;
            {
                // Each item is cast to the entry type; a non-entry item gives null.
                var _stop = Entries.Count - 1;
                I = 0;
                if (I <= _stop)
                    do
                    {
                        FOverallTotal += This.CalculateTotalExtractionSize(Entries[I] as TElZipArchiveDirectoryEntry);
                        if (I == _stop)
                            break;
                        ++I;
                    } while (true);
            }
            {
                var _stop = Entries.Count - 1;
                I = 0;
                if (I <= _stop)
                    do
                    {
                        // Each listed entry is placed directly under the output path by its own
                        // name.
                        if (FExtractingToPath)
                            (Entries[I] as TElZipArchiveDirectoryEntry).ExtractionPath = SBStrUtils.__Global.PathConcatenate(FExtractionPath, (Entries[I] as TElZipArchiveDirectoryEntry).FileName);
                        This.InternalExtract(Entries[I] as TElZipArchiveDirectoryEntry);
                        if (I == _stop)
                            break;
                        ++I;
                    } while (true);
            }
        }



        /// <summary>
        /// Extracts every entry matching a mask, starting from the root. The mask is split into
        /// file-name and path parts, which InternalExtract and the size calculation read from the
        /// fields.
        /// </summary>
        public void Extract(string Mask, string OutputPath = "")
        {
            TElZipReader This = this;
            SBUtils.__Global.CheckLicenseKey(11);
            if (!SBUtils.__Global.SwSPackageIncluded(6))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            if ((OutputPath?.Length ?? 0) > 0)
            {
                FExtractingToPath = true;
                FExtractionPath = OutputPath;
                // The root's target path is the output path itself, so children are placed by
                // their names beneath it.
                This.Directory.ExtractionPath = FExtractionPath;
            }
            else
                FExtractingToPath = false;
            // SBExtractFileName and SBExtractFilePath split the mask into the two fields used for
            // matching.
            FFileMask = SBStrUtils.__Global.SBExtractFileName(Mask);
            FDirectoryMask = SBStrUtils.__Global.SBExtractFilePath(Mask);
            FOverallProcessed = 0;
            FOverallTotal = This.CalculateTotalExtractionSize(This.Directory);
            // The masks are cleared in finally, so later Extract calls on single entries are not
            // filtered by them.
            try
            {
                This.InternalExtract(This.Directory);
            }
            finally
            {
                FFileMask = "";
                FDirectoryMask = "";
            }
        }



        /// <summary>
        /// The entry's ExtractionStream is set to a temporary memory stream. The stream is freed
        /// afterwards and the entry's reference to it is cleared. Directories are rejected.
        /// </summary>
        public byte[] ExtractContents(TElZipArchiveDirectoryEntry Entry)
        {
            TElZipReader This = this;
            SBUtils.__Global.CheckLicenseKey(11);
            if (!SBUtils.__Global.SwSPackageIncluded(6))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            if (Entry.IsDirectory)
                throw new EElZipError(124957, "Invalid parameter");
            FExtractingToPath = false;
            FOverallProcessed = 0;
            // Totals are set up for this one entry so that progress events have a total to report
            // against.
            FOverallTotal = This.CalculateTotalExtractionSize(Entry);
            // The reader does not own this stream, so it stays open through extraction and is
            // freed in finally.
            MemoryStream TempStream = new MemoryStream();
            Entry.ExtractionStream = TempStream;
            byte[] result = default;
            try
            {
                This.InternalExtract(Entry);
                // The stream is rewound and read in one call, which for a memory stream returns
                // all of its bytes. An entry that was skipped or declined gives an empty array.
                TempStream.Position = 0;
                SBUtils.__Global.SetLength(ref result, (int)(TempStream.Length));
                TempStream.Read(result, 0, result?.Length ?? 0);
            }
            finally
            {
                // The entry's stream reference is cleared before the stream is freed, so later
                // extractions do not pick it up.
                Entry.ExtractionStream = null;
                FreeAndNil(ref TempStream);
            }
            return result;
        }



        /// <summary>
        /// Checks one signature of an entry or of Directory. It finds the signer among
        /// SigningCertificates by issuer and serial number when none is attached, requires an RSA
        /// key, and makes sure a content hash exists. It then verifies the stored signature against
        /// that hash.
        /// </summary>
        public bool ValidateSignature(TElZipArchiveDirectoryEntry Entry, int SignatureIndex)
        {
            TElZipReader This = this;
            bool result = default;
            int I = default;
            result = false;
            // Valid indexes run from 0 to SignatureCount-1; anything else throws.
            if (SignatureIndex < 0 || SignatureIndex >= Entry.SignatureCount)
                throw new EElZipError(124950, "Invalid index");
            TElZipStrongEncryptionSignatureInfo SInfo = Entry.get_Signatures(SignatureIndex);
            // The first certificate whose issuer contains the signature's issuer and whose serial
            // number matches is attached to the signature for later calls.
            if (SInfo.SigningCertificate == null)
            {
                {
                    var _stop = FSigningCertificates.Count - 1;
                    I = 0;
                    if (I <= _stop)
                        do
                        {
                            if (FSigningCertificates[I].IssuerRDN.Contains(SInfo.Issuer, false) && SBUtils.__Global.CompareContent(FSigningCertificates[I].SerialNumber, SInfo.SerialNumber))
                            {
                                SInfo.SigningCertificate = FSigningCertificates[I];
                                break;
                            }
                            if (I == _stop)
                                break;
                            ++I;
                        } while (true);
                }
            }
            // Without a signer certificate, validation fails with an error.
            if (SInfo.SigningCertificate == null)
                throw new EElZipError(124949, "Signer certificate not found");
            if (!(SInfo.SigningCertificate.PublicKeyAlgorithmIdentifier is TElRSAAlgorithmIdentifier))
                throw new EElZipError(124944, "Invalid certificate algorithm");
            // For an entry without a hash yet, a full discard-mode pass runs the data through its
            // chain. If the hash is still empty afterwards, the method returns false.
            if ((SInfo.ContentHash?.Length ?? 0) == 0 && !(Entry == This.Directory))
            {
                FOverallTotal = Entry.CompressedSize;
                This.InternalBeginExtraction(Entry, true);
                while (FProcessed < Entry.CompressedSize)
                    This.InternalUpdateExtraction(Entry);
                InternalFinishExtraction(Entry);
            }
            // An empty hash, including an unsigned Directory, gives false rather than an error.
            if ((SInfo.ContentHash?.Length ?? 0) == 0)
                return result;
            int I1 = default;
            // The signature's hash algorithm number is mapped to the value passed to the RSA
            // verifier; unknown numbers are rejected.
            if (SInfo.HashAlgorithm == 32772)
                I1 = 3;
            else if (SInfo.HashAlgorithm == 32771)
                I1 = 2;
            else if (SInfo.HashAlgorithm == 32780)
                I1 = 8;
            else if (SInfo.HashAlgorithm == 32781)
                I1 = 9;
            else if (SInfo.HashAlgorithm == 32782)
                I1 = 10;
            else
                throw new EElZipError(124944, "Invalid hash algorithm");
            // The verifier is freed in finally, whether verification succeeds or throws.
            TElRSAPublicKeyCrypto KeyCrypto = new TElRSAPublicKeyCrypto(I1, FCryptoProviderManager, (TElCustomCryptoProvider)null);
            try
            {
                KeyCrypto.KeyMaterial = SInfo.SigningCertificate.KeyMaterial;
                // The content hash is given as an already computed digest, not as data to hash
                // again.
                KeyCrypto.InputIsHash = true;
                // A return code of 0 from VerifyDetached means the signature is valid.
                result = KeyCrypto.VerifyDetached(SInfo.ContentHash, 0, SInfo.ContentHash?.Length ?? 0, SInfo.SignatureData, 0, SInfo.SignatureData?.Length ?? 0) == 0;
            }
            finally
            {
                FreeAndNil(ref KeyCrypto);
            }
            return result;
        }



        /// <summary>
        /// Validates the central directory signature; it returns false when there is no signature
        /// or no hash was collected.
        /// </summary>
        public bool ValidateDirectorySignature()
        {
            TElZipReader This = this;
            bool result = default;
            result = false;
            // The hash is filled during the scan by ZipCentralDirectoryProcessed, so the check
            // uses the first directory signature only.
            if ((This.Directory.SignatureCount > 0) && (This.Directory.get_Signatures(0).ContentHash?.Length ?? 0) > 0)
                result = This.ValidateSignature(This.Directory, 0);
            return result;
        }



        /// <summary>
        /// Runs a full extraction of Entry in discard mode with checking enabled. The result is
        /// false on a CRC mismatch or on an error that DefaultExceptionHandler does not pass
        /// through.
        /// </summary>
        public bool CheckEntry(TElZipArchiveDirectoryEntry Entry)
        {
            TElZipReader This = this;
            // These flags make InternalExtract record CRC mismatches instead of prompting, and
            // skip the remaining entries once one fails.
            FCheckingArchive = true;
            FArchiveCheckFailed = false;
            bool OldDiscardOutput = default;
            OldDiscardOutput = FDiscardOutput;
            // Discard mode decodes every byte but writes nothing.
            FDiscardOutput = true;
            bool result = default;
            try
            {
                This.Extract(Entry, "");
                // Extract ran to the end, so the recorded mismatch flag decides the result.
                result = !FArchiveCheckFailed;
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                // A handled exception counts as a failed check.
                result = false;
            }
            finally
            {
                FCheckingArchive = false;
            }
            // The previous discard setting is put back when the call returns normally.
            FDiscardOutput = OldDiscardOutput;
            return result;
        }



        /// <summary>
        /// Checks the whole archive by checking the root directory entry.
        /// </summary>
        public bool CheckArchive()
        {
            TElZipReader This = this;
            return This.CheckEntry(This.Directory);
        }



        /// <summary>
        /// Returns the smallest LocalHeaderOffset among entries below Entry that have a central
        /// header, starting from CurVal and searching depth-first. It stops early at 0. An entry
        /// with no children returns 0. For offsets 512 and 2048 and a CurVal of 10000, it returns
        /// 512.
        /// </summary>
        private ulong GetMinimalLocalHeaderOffset(TElZipArchiveDirectoryEntry Entry, ulong CurVal)
        {
            TElZipReader This = this;
            ulong result = default;
            int I = default;
            // The result starts as CurVal only when there are children; with none, the default 0
            // is returned.
            if (Entry.EntriesCount > 0)
            {
                result = CurVal;
                {
                    var _stop = Entry.EntriesCount - 1;
                    I = 0;
                    if (I <= _stop)
                        do
                        {
                            // Only entries with a loaded central header carry a trusted
                            // LocalHeaderOffset, so the rest are not compared.
                            if (Entry[I].CentralHeaderLoaded && result > Entry[I].LocalHeaderOffset)
                                result = Entry[I].LocalHeaderOffset;
                            // Nothing can be smaller than 0, so the search ends at once.
                            if (result == 0)
                                return result;
                            // Subdirectories are searched with the current minimum passed down as
                            // their CurVal.
                            if (Entry[I].IsDirectory)
                                result = This.GetMinimalLocalHeaderOffset(Entry[I], result);
                            if (result == 0)
                                return result;
                            if (I == _stop)
                                break;
                            ++I;
                        } while (true);
                }
            }
            return result;
        }



        /// <summary>
        /// Filled by ZipCentralDirectoryFound from the processor, and also reset by InternalOpen.
        /// </summary>
        public bool DirectoryCompressed
        {
            get
            {
                return this.GetDirectoryCompressed();
            }
            set
            {
                this.SetDirectoryCompressed(value);
            }
        }



        /// <summary>
        /// Filled by ZipCentralDirectoryFound; when it is set, the central directory is decoded
        /// through the unit chain.
        /// </summary>
        public bool DirectoryEncrypted
        {
            get
            {
                return this.GetDirectoryEncrypted();
            }
            set
            {
                this.SetDirectoryEncrypted(value);
            }
        }



        /// <summary>
        /// Root of the entry tree built during Open.
        /// </summary>
        public TElZipArchiveDirectoryEntry Directory
        {
            get
            {
                return this.GetDirectory();
            }
        }



        /// <summary>
        /// Given to every decrypting unit and offered by DoPasswordNeeded after the last succeeded
        /// password.
        /// </summary>
        public string Password
        {
            get
            {
                return FPassword;
            }
            set
            {
                FPassword = value;
            }
        }



        /// <summary>
        /// Filled from the end-of-central-directory record when the central directory is found.
        /// </summary>
        public string ArchiveComment
        {
            get
            {
                return FArchiveComment;
            }
            set
            {
                FArchiveComment = value;
            }
        }



        /// <summary>
        /// Filled from certificate stores in the archive; ValidateSignature searches it for
        /// signers.
        /// </summary>
        public TElCustomCertStorage SigningCertificates
        {
            get
            {
                return FSigningCertificates;
            }
        }



        /// <summary>
        /// Searched by GetEncryptingCertificateByHash.
        /// </summary>
        public TElCustomCertStorage EncryptingCertificates
        {
            get
            {
                return FEncryptingCertificates;
            }
        }



        /// <summary>
        /// Bypasses the old-style password check, and makes failures on encrypted entries fatal.
        /// </summary>
        public bool IgnorePasswordCheck
        {
            get
            {
                return FIgnorePasswordCheck;
            }
            set
            {
                FIgnorePasswordCheck = value;
            }
        }



        /// <summary>
        /// Applies only when extracting to a path without discarding output.
        /// </summary>
        public bool RestoreAttributes
        {
            get
            {
                return FRestoreAttributes;
            }
            set
            {
                FRestoreAttributes = value;
            }
        }



        /// <summary>
        /// The setter ignores null or empty values and reconfigures both name converters.
        /// </summary>
        public string FilenamesCharset
        {
            get
            {
                return FFilenamesCharset;
            }
            set
            {
                TElZipReader This = this;
                This.SetFilenamesCharset(value);
            }
        }



        /// <summary>
        /// Used only when no OnArchiveError handler is attached.
        /// </summary>
        public bool IgnoreArchiveErrors
        {
            get
            {
                return FIgnoreArchiveErrors;
            }
            set
            {
                FIgnoreArchiveErrors = value;
            }
        }



        /// <summary>
        /// Controls case handling in every mask comparison.
        /// </summary>
        public bool CaseSensitiveFilenames
        {
            get
            {
                return FCaseSensitiveFilenames;
            }
            set
            {
                FCaseSensitiveFilenames = value;
            }
        }



        /// <summary>
        /// Extracts and caches the root "mimetype" entry on first access.
        /// </summary>
        public string MimeType
        {
            get
            {
                TElZipReader This = this;
                return This.GetMimeType();
            }
        }



        public string SFXCopyright
        {
            get
            {
                return FSFXCopyright;
            }
            set
            {
                FSFXCopyright = value;
            }
        }



        /// <summary>
        /// InternalOpen sets it when data precedes the first local header.
        /// </summary>
        [DefaultValue(false)]
        public bool SFXEnabled
        {
            get
            {
                return FSFXEnabled;
            }
            set
            {
                FSFXEnabled = value;
            }
        }



        public string SFXTitle
        {
            get
            {
                return FSFXTitle;
            }
            set
            {
                FSFXTitle = value;
            }
        }



        /// <summary>
        /// The remaining SFX properties only store their values.
        /// </summary>
        public string StubName
        {
            get
            {
                return FStubName;
            }
            set
            {
                FStubName = value;
            }
        }



        /// <summary>
        /// Kept in FStubSource.
        /// </summary>
        [DefaultValue(TSBZIPStubSource.ssStream)]
        public TSBZIPStubSource StubSource
        {
            get
            {
                return FStubSource;
            }
            set
            {
                FStubSource = value;
            }
        }
        /// <summary>
        /// Read by both header handlers when a name is not flagged as UTF-8.
        /// </summary>
        public TSBZipFilenameOriginPreference FilenameOriginPreference
        {
            get
            {
                return FFilenameOriginPreference;
            }
            set
            {
                FFilenameOriginPreference = value;
            }
        }



        /// <summary>
        /// File system adapter used to access files; when it is not set, the default disk adapter is used.
        /// </summary>
        public TElCustomFileSystemAdapter FileSystemAdapter
        {
            get
            {
                return FFileSystemAdapter;
            }
            set
            {
                TElZipReader This = this;
                This.SetFileSystemAdapter(value);
            }
        }



        /// <summary>
        /// Gets or sets crypto provider manager.
        /// </summary>
        public TElCustomCryptoProviderManager CryptoProviderManager
        {
            get
            {
                return FCryptoProviderManager;
            }
            set
            {
                TElZipReader This = this;
                This.SetCryptoProviderManager(value);
            }
        }



        /// <summary>
        /// Asked for a stream only when the entry has none and no output path is in use; the
        /// returned stream is stored on the entry and not closed by the reader.
        /// </summary>
        public event TSBZipExtractionStreamNeededEvent OnExtractionStreamNeeded
        {
            add
            {
                FOnExtractionStreamNeeded = Delegate.Combine(FOnExtractionStreamNeeded, value) as TSBZipExtractionStreamNeededEvent;
            }
            remove
            {
                FOnExtractionStreamNeeded = Delegate.Remove(FOnExtractionStreamNeeded, value) as TSBZipExtractionStreamNeededEvent;
            }
        }



        /// <summary>
        /// Called instead of creating folders when extracting without an output path.
        /// </summary>
        public event TSBZipExtractionMakeDirectoryEvent OnExtractionMakeDirectory
        {
            add
            {
                FOnExtractionMakeDirectory = Delegate.Combine(FOnExtractionMakeDirectory, value) as TSBZipExtractionMakeDirectoryEvent;
            }
            remove
            {
                FOnExtractionMakeDirectory = Delegate.Remove(FOnExtractionMakeDirectory, value) as TSBZipExtractionMakeDirectoryEvent;
            }
        }



        /// <summary>
        /// Reports the entry's processed and total compressed bytes, plus the overall figures;
        /// setting Cancel stops the extraction.
        /// </summary>
        public event TSBZipProgressEvent OnProgress
        {
            add
            {
                FOnProgress = Delegate.Combine(FOnProgress, value) as TSBZipProgressEvent;
            }
            remove
            {
                FOnProgress = Delegate.Remove(FOnProgress, value) as TSBZipProgressEvent;
            }
        }



        /// <summary>
        /// Can decline an entry or directory by setting DoExtract to false.
        /// </summary>
        public event TSBZipExtractionStartEvent OnExtractionStart
        {
            add
            {
                FOnExtractionStart = Delegate.Combine(FOnExtractionStart, value) as TSBZipExtractionStartEvent;
            }
            remove
            {
                FOnExtractionStart = Delegate.Remove(FOnExtractionStart, value) as TSBZipExtractionStartEvent;
            }
        }



        /// <summary>
        /// Fires after a successful file or folder, not after a CRC mismatch the user accepted.
        /// </summary>
        public event TSBZipExtractionFinishedEvent OnExtractionFinished
        {
            add
            {
                FOnExtractionFinished = Delegate.Combine(FOnExtractionFinished, value) as TSBZipExtractionFinishedEvent;
            }
            remove
            {
                FOnExtractionFinished = Delegate.Remove(FOnExtractionFinished, value) as TSBZipExtractionFinishedEvent;
            }
        }



        /// <summary>
        /// The handler sets UserAction; leaving it unchanged means 4098.
        /// </summary>
        public event TSBZipUserActionNeededEvent OnUserActionNeeded
        {
            add
            {
                FOnUserActionNeeded = Delegate.Combine(FOnUserActionNeeded, value) as TSBZipUserActionNeededEvent;
            }
            remove
            {
                FOnUserActionNeeded = Delegate.Remove(FOnUserActionNeeded, value) as TSBZipUserActionNeededEvent;
            }
        }



        /// <summary>
        /// Reached only after the stored passwords have been passed over.
        /// </summary>
        public event TSBZipPasswordNeededEvent OnPasswordNeeded
        {
            add
            {
                FOnPasswordNeeded = Delegate.Combine(FOnPasswordNeeded, value) as TSBZipPasswordNeededEvent;
            }
            remove
            {
                FOnPasswordNeeded = Delegate.Remove(FOnPasswordNeeded, value) as TSBZipPasswordNeededEvent;
            }
        }



        /// <summary>
        /// Raised for strong encryption units that need a private key for a certificate.
        /// </summary>
        public event TSBZipPrivateKeyNeededEvent OnPrivateKeyNeeded
        {
            add
            {
                FOnPrivateKeyNeeded = Delegate.Combine(FOnPrivateKeyNeeded, value) as TSBZipPrivateKeyNeededEvent;
            }
            remove
            {
                FOnPrivateKeyNeeded = Delegate.Remove(FOnPrivateKeyNeeded, value) as TSBZipPrivateKeyNeededEvent;
            }
        }



        /// <summary>
        /// The handler alone decides whether the scan continues after an archive error.
        /// </summary>
        public event TSBZipArchiveErrorEvent OnArchiveError
        {
            add
            {
                FOnArchiveError = Delegate.Combine(FOnArchiveError, value) as TSBZipArchiveErrorEvent;
            }
            remove
            {
                FOnArchiveError = Delegate.Remove(FOnArchiveError, value) as TSBZipArchiveErrorEvent;
            }
        }


        /// <summary>
        /// Class reference for the reader; a single shared instance, built by the static
        /// constructor, creates readers with or without an owner.
        /// </summary>
        public class MetaClass : TElBaseArchive.MetaClass
        {
			/// <summary>
			/// Created once by the static constructor and returned by Instance and GetMetaClass.
			/// </summary>
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public MetaClass()
			{
			}
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			public override Type ActualType
			{
				get
				{
					return typeof(TElZipReader);
				}
			}
			/// <summary>
			/// Builds a reader for the given owner through the owner-taking constructor.
			/// </summary>
			public override object @new(TSBComponentBase AOwner)
			{
				return new TElZipReader(AOwner);
			}
			public object @new()
			{
				return new TElZipReader();
			}
        }
		/// <summary>
		/// Returns the shared class reference so that base-class code can create readers of this
		/// type.
		/// </summary>
		public override TElBaseArchive.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
    }
}
