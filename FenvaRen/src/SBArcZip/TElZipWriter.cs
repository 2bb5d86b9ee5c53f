/*
 * Builds ZIP archives on top of the reader class. Entries are added to an in-memory directory from
 * files, folders, masks, streams or byte arrays, and are written out either by Compress or by the
 * BeginCompression, UpdateCompression and EndCompression sequence. A run may first write a
 * self-extractor stub and copy entries already compressed in an opened archive. It then compresses
 * each remaining entry through a chain of processing units (a compressor, optionally followed by
 * an encryptor) into FOutputStream, and ends with the central directory and end records. Stored
 * offsets are relative to FOutputStreamBeginOffset, and FCompressing enforces the order of public
 * calls.
 */
#pragma warning disable 219, 162
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SBArcBase;
using SBConstants;
using SBCRC;
using SBCustomCertStorage;
using SBCustomFSAdapter;
using SBEncoding;
using SBRandom;
using SBStrUtils;
using SBUtils;
using SBZipEntities;
using SBZipUtils;

namespace SBArcZip
{
	/// <summary>
	/// Writer component that keeps the reader's directory tree and its entry list FArchiveEntries.
	/// It adds the state needed to produce output: target and input streams with their ownership
	/// flags, the compression and encryption settings given to newly added entries, and the
	/// counters used for progress and for masked local file names.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[ToolboxItem(true)]
	[ComVisible(true)]
	public class TElZipWriter : TElZipReader
	{
		/// <summary>
		/// Lookup table indexed by a value from 0 to 15. AdjustEntryBeforeCompression uses it to
		/// turn the entry counter into a replacement local file name, taking one table byte for
		/// each four bits of the counter.
		/// </summary>
		private static readonly byte[] HexDigits = { 0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x41,
			0x42, 0x43, 0x44, 0x45, 0x46 };
		
		/// <summary>
		/// True between the start and end of a compression run. Public entry points check it to
		/// enforce call order, and CompressEntries uses it to skip entries already placed in the
		/// output.
		/// </summary>
		protected internal bool FCompressing;
		/// <summary>
		/// Set by CreateArchive. When it is false, InternalBeginCompression first copies the opened
		/// archive's already-compressed entries to the output.
		/// </summary>
		protected internal bool FNewArchive;
		protected internal bool FEncrypt;
		/// <summary>
		/// True when output goes back into FWorkStream, the stream the archive was read from.
		/// Writing then restarts at position 0, and the path-based Compress does not close that
		/// stream.
		/// </summary>
		protected internal bool FSameArchive;
		protected internal bool FStrongEncryption;
		protected internal TSBArcReplaceMode FReplaceMode;
		protected internal bool FWinZipEncryption;
		protected internal uint FWinZipAesKeySize;
		protected internal TElZipStrongEncryptionInfo FStrongEncryptionInfo;
		/// <summary>
		/// Destination of all writes. FOwnOutputStream is true only when this class opened the
		/// stream from a path, and in that case the class closes it.
		/// </summary>
		protected internal Stream FOutputStream;
		protected internal bool FOwnOutputStream;
		/// <summary>
		/// Stream position where the archive starts. Every stored offset (local headers, central
		/// directory and ZIP64 record) is the absolute position minus this value, and it is 0 for
		/// self-extractors and in-place rewrites.
		/// </summary>
		protected internal ulong FOutputStreamBeginOffset;
		/// <summary>
		/// Input of the entry being compressed, obtained by DoCompressionStreamNeeded.
		/// FOwnCompressionStream says whether InternalFinishCompression must close it.
		/// </summary>
		protected internal Stream FCompressionStream;
		protected internal bool FOwnCompressionStream;
		protected internal uint FCompressionAlgorithm;
		protected internal uint FCompressionLevel;
		/// <summary>
		/// Counts the entries renamed by AdjustEntryBeforeCompression and is reset to 0 at the
		/// start of each run.
		/// </summary>
		protected internal uint FEntryCounter;
		/// <summary>
		/// Bytes of central directory produced before compression or encryption.
		/// CentralDirectoryWrite accumulates it, and it becomes the original size in the ZIP64
		/// record.
		/// </summary>
		protected internal long FCentralDirUncompressedSize;
		protected internal bool FUseUTF8Filenames;
		/// <summary>
		/// Assembly searched for stub resources when the stub source is a resource. The constructor
		/// sets it to the calling assembly.
		/// </summary>
		protected internal Assembly FAssembly;
		protected internal TSBZipCompressionStreamNeededEvent FOnCompressionStreamNeeded;
		protected internal TSBZipCompressionStartEvent FOnCompressionStart;
		protected internal TSBZipCompressionFinishedEvent FOnCompressionFinished;
		
		/// <summary>
		/// Sums FileSize over the non-directory entries to give the progress total. The sizes
		/// recorded at Add time can differ from the real input, so InternalBeginCompression
		/// corrects the total one entry at a time.
		/// </summary>
		protected internal ulong CalculateTotalCompressionSize()
		{
			ulong result = 0;
			int cnt = FArchiveEntries.Count - 1;
			for (int i = 0; i <= cnt; i++)
			{
				if (!(FArchiveEntries[i] as TElZipArchiveDirectoryEntry).IsDirectory)
					result += (FArchiveEntries[i] as TElZipArchiveDirectoryEntry).FileSize;
			}
			return result;
		}
		
		/// <summary>
		/// Computes the CRC-32 of the stream from its current position to its end, reading 64 KiB
		/// at a time, starting the register at all ones and inverting it at the end. With SeekBack
		/// set, the position is restored so the same data can be read again for compression.
		/// </summary>
		protected internal uint CalculateStreamCRC32(Stream Stream, bool SeekBack)
		{
			byte[] Buffer = null;
			ulong OriginalPosition = (ulong)Stream.Position;
			ulong Count = (ulong)(Stream.Length - Stream.Position);
			SBUtils.__Global.SetLength(ref Buffer, 65536);
			uint Result = 0xFFFFFFFF;
			while (true)
			{
				if (Count > 0)
				{
					int Len = Stream.Read(Buffer, 0, 65536);
					Count -= (ulong)Len;
					Result = SBCRC.__Global.CRC32(Buffer, 0, Len, Result);
				}
				else
					break;
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			Result ^= 0xFFFFFFFF;
			if (SeekBack)
				Stream.Seek((long)OriginalPosition, SeekOrigin.Begin);
			return Result;
		}
		
		/// <summary>
		/// Builds the processing chain for one entry. Unit 0 compresses according to the entry's
		/// method, and if the entry is encrypted, unit 1 encrypts. Unit 0 is then detached from
		/// FOutputStream and feeds unit 1, so bytes flow from the compressor through the encryptor
		/// to the output. Each unit then receives the crypto provider manager and is initialized in
		/// chain order.
		/// </summary>
		protected internal virtual void CreateCompressionProcessingUnits(TElZipArchiveDirectoryEntry
			Entry)
		{
			TElZipWriter _;
			_ = this;
			_.ClearProcessingUnits();
			// Method 0 passes the data through a stored unit without change.
			if (Entry.CompressionMethod == 0)
			{
				
				{
					var _r1 = new TElZipStoredProcessingUnit();
					FProcessingUnits.Add(null);
					FProcessingUnits[0] = _r1;
				}
				(FProcessingUnits[0] as TElZipStoredProcessingUnit).OutputStream = FOutputStream;
				
				{
					var _r2 = Entry;
					(FProcessingUnits[0] as TElZipStoredProcessingUnit).ProcessingEntry = _r2;
				}
				
			}
			else
			{
				// Methods 8 and 9 share the deflate unit, but method 9 is rejected before the unit
				// is built.
				if ((Entry.CompressionMethod == 8) || (Entry.CompressionMethod
					 == 9))
				{
					if (Entry.CompressionMethod == 9)
						throw new EElZipError(124933, "Compression algorithm is not supported"
							);
					FProcessingUnits.Add(null);
					FProcessingUnits[0] = new TElZipDeflateCompressingUnit();
					(FProcessingUnits[0] as TElZipDeflateCompressingUnit).OutputStream = FOutputStream;
					
					{
						var _r3 = Entry;
						(FProcessingUnits[0] as TElZipDeflateCompressingUnit).ProcessingEntry = _r3;
					}
					
					(FProcessingUnits[0] as TElZipDeflateCompressingUnit).CompressionLevel = FCompressionLevel;
					
					{
						var _r4 = (Entry.CompressionMethod == 9);
						(FProcessingUnits[0] as TElZipDeflateCompressingUnit).Deflate64 = _r4;
					}
					
				}
				else if (Entry.CompressionMethod == 12)
				{
					// BZip2 and LZMA accept only levels 1 to 9, while the deflate branch passes
					// the level to its unit unchecked.
					if ((FCompressionLevel < 1) || (FCompressionLevel > 9))
						throw new EElZipError(124944, "Invalid compression level");
					FProcessingUnits.Add(null);
					FProcessingUnits[0] = new TElZipBZip2CompressingUnit();
					(FProcessingUnits[0] as TElZipBZip2CompressingUnit).OutputStream = FOutputStream;
					
					{
						var _r5 = Entry;
						(FProcessingUnits[0] as TElZipBZip2CompressingUnit).ProcessingEntry = _r5;
					}
					
					(FProcessingUnits[0] as TElZipBZip2CompressingUnit).CompressionLevel = FCompressionLevel;
					
				}
				else if (Entry.CompressionMethod == 14)
				{
					if ((FCompressionLevel < 1) || (FCompressionLevel > 9))
						throw new EElZipError(124944, "Invalid compression level");
					FProcessingUnits.Add(null);
					// Only the LZMA unit is given the input stream and the progress callback
					// directly.
					FProcessingUnits[0] = new TElZipLzmaCompressingUnit();
					(FProcessingUnits[0] as TElZipLzmaCompressingUnit).DoProgress = DoProgress;
					(FProcessingUnits[0] as TElZipLzmaCompressingUnit).InputStream = FCompressionStream;
					(FProcessingUnits[0] as TElZipLzmaCompressingUnit).OutputStream = FOutputStream;
					
					{
						var _r6 = Entry;
						(FProcessingUnits[0] as TElZipLzmaCompressingUnit).ProcessingEntry = _r6;
					}
					
					(FProcessingUnits[0] as TElZipLzmaCompressingUnit).CompressionLevel = FCompressionLevel;
				}
				else
				{
					throw new EElZipError(124933, "Compression algorithm is not supported"
						);
				}
			}
			if (Entry.Encrypted)
			{
				// The encryptor type is chosen in this order: WinZip AES first, then strong
				// encryption, then the old-style scheme.
				if (Entry.WinZipEncryption)
				{
					FProcessingUnits.Add(null);
					FProcessingUnits[1] = new TElZipWinZipAesEncryptingUnit();
					(FProcessingUnits[1] as TElZipWinZipAesEncryptingUnit).OutputStream = FOutputStream;
					
					{
						var _r7 = Entry;
						(FProcessingUnits[1] as TElZipWinZipAesEncryptingUnit).ProcessingEntry = _r7;
					}
					
					
					{
						var _r8 = FPassword;
						(FProcessingUnits[1] as TElZipWinZipAesEncryptingUnit).Password = _r8;
					}
					
					(FProcessingUnits[1] as TElZipWinZipAesEncryptingUnit).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
				}
				else if (Entry.StrongEncryption)
				{
					FProcessingUnits.Add(null);
					FProcessingUnits[1] = new TElZipStrongEncryptionEncryptingUnit();
					(FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).OutputStream = FOutputStream;
					
					{
						var _r9 = Entry;
						(FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).ProcessingEntry = _r9;
					}
					
					
					{
						var _r10 = FPassword;
						(FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).Password = _r10;
					}
					
					
					{
						var _r11 = Entry.StrongEncryptionInfo.EncryptionAlgorithm;
						(FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).EncryptionAlgorithm = _r11;
					}
					
					
					{
						var _r12 = Entry.StrongEncryptionInfo.KeyLength;
						(FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).EncryptionKeySize = _r12;
					}
					
					
					{
						var _r13 = Entry.StrongEncryptionInfo.Use3DES;
						(FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).UseTripleDES = _r13;
					}
					
					(FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
				}
				else
				{
					// The old-style unit is given an entry whose CRC32 has already been computed
					// over the whole input. The seek back leaves the input at its start again,
					// ready for compression.
					FProcessingUnits.Add(null);
					FProcessingUnits[1] = new TElZipOldStyleEncryptingUnit();
					(FProcessingUnits[1] as TElZipOldStyleEncryptingUnit).OutputStream = FOutputStream;
					
					{
						var _r14 = Entry;
						(FProcessingUnits[1] as TElZipOldStyleEncryptingUnit).ProcessingEntry = _r14;
					}
					
					
					{
						var _r15 = _.CalculateStreamCRC32(FCompressionStream, true);
						Entry.CRC32 = _r15;
					}
					
					
					{
						var _r16 = FPassword;
						(FProcessingUnits[1] as TElZipOldStyleEncryptingUnit).Password = _r16;
					}
					
					(FProcessingUnits[1] as TElZipOldStyleEncryptingUnit).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
				}
				(FProcessingUnits[0] as TElZipProcessingUnit).OutputStream = null;
				
				{
					// Unit 0's output stream has just been cleared, so linking it to unit 1 makes
					// the encryptor the only route to FOutputStream.
					var _r17 = FProcessingUnits[1] as TElZipProcessingUnit;
					(FProcessingUnits[0] as TElZipProcessingUnit).OutputProcessingUnit = _r17;
				}
				
			}
			// Units are initialized only after the chain is linked, in index order.
			int cnt = FProcessingUnits.Count - 1;
			for (int i = 0; i <= cnt; i++)
			{
				
				{
					var _r18 = FCryptoProviderManager;
					(FProcessingUnits[i] as TElZipProcessingUnit).CryptoProviderManager = _r18;
				}
				
				(FProcessingUnits[i] as TElZipProcessingUnit).InitializeProcessing();
			}
		}
		
		/// <summary>
		/// Builds the chain used while the central directory is written: a compressor when
		/// DirectoryCompressed is set, then a strong-encryption unit when StrongEncryption and
		/// DirectoryEncrypted are both set. The units have no ProcessingEntry because they process
		/// directory records rather than a file. If neither applies, the list stays empty and
		/// CentralDirectoryWrite writes straight to the output.
		/// </summary>
		protected internal void CreateCentralDirectoryCompressingUnits()
		{
			TElZipWriter _;
			_ = this;
			_.ClearProcessingUnits();
			if (_.DirectoryCompressed)
			{
				if ((_.CompressionAlgorithm == 8) || (_.CompressionAlgorithm
					 == 9))
				{
					if (_.CompressionAlgorithm == 9)
						throw new EElZipError(124933, "Compression algorithm is not supported"
							);
					FProcessingUnits.Add(null);
					FProcessingUnits[0] = new TElZipDeflateCompressingUnit();
					(FProcessingUnits[0] as TElZipDeflateCompressingUnit).OutputStream = FOutputStream;
					(FProcessingUnits[0] as TElZipDeflateCompressingUnit).ProcessingEntry = null;
					(FProcessingUnits[0] as TElZipDeflateCompressingUnit).CompressionLevel = FCompressionLevel;
					
					{
						var _r1 = (_.CompressionAlgorithm == 9);
						(FProcessingUnits[0] as TElZipDeflateCompressingUnit).Deflate64 = _r1;
					}
					
				}
				else if (_.CompressionAlgorithm == 12)
				{
					if ((FCompressionLevel < 1) || (FCompressionLevel > 9))
						throw new EElZipError(124944, "Invalid compression level");
					FProcessingUnits.Add(null);
					FProcessingUnits[0] = new TElZipBZip2CompressingUnit();
					(FProcessingUnits[0] as TElZipBZip2CompressingUnit).OutputStream = FOutputStream;
					(FProcessingUnits[0] as TElZipBZip2CompressingUnit).ProcessingEntry = null;
					(FProcessingUnits[0] as TElZipBZip2CompressingUnit).CompressionLevel = FCompressionLevel;
				}
				else if (_.CompressionAlgorithm == 14)
				{
					if ((FCompressionLevel < 0) || (FCompressionLevel > 9))
						throw new EElZipError(124944, "Invalid compression level");
					FProcessingUnits.Add(null);
					FProcessingUnits[0] = new TElZipLzmaCompressingUnit();
					(FProcessingUnits[0] as TElZipLzmaCompressingUnit).InputStream = FCompressionStream;
					(FProcessingUnits[0] as TElZipLzmaCompressingUnit).OutputStream = FOutputStream;
					(FProcessingUnits[0] as TElZipLzmaCompressingUnit).ProcessingEntry = null;
					(FProcessingUnits[0] as TElZipLzmaCompressingUnit).CompressionLevel = FCompressionLevel;
				}
				else
				{
					throw new EElZipError(124933, "Compression algorithm is not supported"
						);
				}
			}
			// unit receives the index returned by Add: 0 when no compressor was built, or 1 when
			// the encryptor follows one. Only in the second case are the two units linked.
			int unit = 0;
			if (_.StrongEncryption && _.DirectoryEncrypted)
			{
				unit = FProcessingUnits.Add(null);
				FProcessingUnits[unit] = new TElZipStrongEncryptionEncryptingUnit();
				(FProcessingUnits[unit] as TElZipStrongEncryptionEncryptingUnit).OutputStream = FOutputStream;
				(FProcessingUnits[unit] as TElZipStrongEncryptionEncryptingUnit).ProcessingEntry = null;
				
				{
					var _r2 = FPassword;
					(FProcessingUnits[unit] as TElZipStrongEncryptionEncryptingUnit).Password = _r2;
				}
				
				
				{
					var _r3 = _.StrongEncryptionInfo.EncryptionAlgorithm;
					(FProcessingUnits[unit] as TElZipStrongEncryptionEncryptingUnit).EncryptionAlgorithm = _r3;
				}
				
				
				{
					var _r4 = _.StrongEncryptionInfo.KeyLength;
					(FProcessingUnits[unit] as TElZipStrongEncryptionEncryptingUnit).EncryptionKeySize = _r4;
				}
				
				
				{
					var _r5 = _.StrongEncryptionInfo.Use3DES;
					(FProcessingUnits[unit] as TElZipStrongEncryptionEncryptingUnit).UseTripleDES = _r5;
				}
				
				(FProcessingUnits[unit] as TElZipStrongEncryptionEncryptingUnit).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
				if (unit > 0)
				{
					(FProcessingUnits[unit - 1] as TElZipProcessingUnit).OutputStream = null;
					
					{
						var _r6 = FProcessingUnits[unit] as TElZipProcessingUnit;
						(FProcessingUnits[unit - 1] as TElZipProcessingUnit).OutputProcessingUnit = _r6;
					}
					
				}
			}
			// The do-while runs once for each unit from 0 to cnt, and is skipped when the list is
			// empty because cnt is then -1.
			int cnt = FProcessingUnits.Count - 1;
			unit = 0;
			if (unit <= cnt)
			{
				do
				{
					
					{
						var _r7 = FCryptoProviderManager;
						(FProcessingUnits[unit] as TElZipProcessingUnit).CryptoProviderManager = _r7;
					}
					
					(FProcessingUnits[unit] as TElZipProcessingUnit).InitializeProcessing();
				} while (unit++ != cnt);
			}
		}
		
		/// <summary>
		/// Saves one entry's central header and routes its bytes through CentralDirectoryWrite.
		/// Entries marked not to process are left out, as are entries whose parent was skipped and
		/// directory entries with an empty name, so the central directory matches the local headers
		/// actually written.
		/// </summary>
		protected internal void InternalWriteEntryToCentralDir(TElZipArchiveDirectoryEntry Entry)
		{
			if (!Entry.Process)
				return;
			if ((Entry.Parent != null) && !Entry.Parent.Process)
				return;
			if (Entry.IsDirectory)
			{
				if (!SBStrUtils.__Global.StringIsEmpty((string)Entry.FileName))
				{
					
					{
						var _r1 = (SBZipEntities.TSBZipWriteEvent)CentralDirectoryWrite;
						Entry.FCentralFileHeader.OnWrite = _r1;
					}
					
					Entry.FCentralFileHeader.Save(null);
				}
			}
			else
			{
				
				{
					var _r2 = (SBZipEntities.TSBZipWriteEvent)CentralDirectoryWrite;
					Entry.FCentralFileHeader.OnWrite = _r2;
				}
				
				Entry.FCentralFileHeader.Save(null);
			}
		}
		
		/// <summary>
		/// Write callback for central header saves. It adds Size to FCentralDirUncompressedSize
		/// before any transformation. When the directory is compressed or encrypted and units
		/// exist, the bytes go to the head of the chain; otherwise they are written directly.
		/// </summary>
		protected internal void CentralDirectoryWrite(object Sender, object UserData, byte[] Buffer, int Index,
			int Size)
		{
			TElZipWriter _;
			_ = this;
			FCentralDirUncompressedSize += Size;
			if ((_.DirectoryEncrypted || _.DirectoryCompressed) && (FProcessingUnits.Count > 0))
			{
				(FProcessingUnits[0] as TElZipProcessingUnit).ProcessBlock(Buffer, Index, ref Size);
			}
			else
			{
				FOutputStream.Write(Buffer, Index, Size);
			}
		}
		
		/// <summary>
		/// Asks the OnGetStubStream handler for a stub. Without a handler, Stub stays null and
		/// FreeStub stays true.
		/// </summary>
		protected internal virtual void DoGetStubStream(out Stream Stub, out bool FreeStub)
		{
			Stub = null;
			FreeStub = true;
			if (FOnGetStubStream != null)
				FOnGetStubStream(this, out Stub, out FreeStub);
		}
		
		/// <summary>
		/// Resolves the self-extractor stub from FStubSource. A file stub is opened read-only with
		/// shared reading, and a resource stub is read as a byte array from FAssembly and wrapped
		/// in a memory stream.
		/// </summary>
		protected internal void GetStubStream(out Stream Stub, out bool FreeStub)
		{
			FreeStub = true;
			switch (FStubSource)
			{
				case TSBZIPStubSource.ssStream:
				{
					DoGetStubStream(out Stub, out FreeStub);
					break;
				}
				case TSBZIPStubSource.ssFile:
				{
					Stub = new FileStream(FStubName, FileMode.Open, FileAccess.Read, FileShare.Read);
					break;
				}
				case TSBZIPStubSource.ssResource:
				{
					// A resource name is split at its last colon into a resource-manager base name
					// and a resource name. For example, "Stubs.Res:sfx" gives base "Stubs.Res" and
					// resource "sfx", and a name with no colon is taken whole as the resource.
					int idx = FStubName.LastIndexOf(':');
					string Assembly, Resource;
					if (idx < 0)
					{
						Assembly = "";
						Resource = FStubName;
					}
					else
					{
						Assembly = FStubName.Substring(0, idx);
						Resource = FStubName.Substring(idx + 1);
					}
					ResourceManager ResourceManager = new ResourceManager(Assembly, FAssembly);
					byte[] Contents = ResourceManager.GetObject(Resource) as byte[];
					Stub = new MemoryStream(Contents);
					break;
				}
				default:
				{
					Stub = null;
					break;
				}
			}
		}
		
		/// <summary>
		/// Applies the writer's current method, level and encryption settings to a newly added
		/// entry, so each entry keeps the settings in force when it was added. For strong
		/// encryption, the writer's info is switched to password mode without certificates before
		/// the entry is assigned from it. WinZip AES entries are marked as version 2 and use the
		/// writer's key size.
		/// </summary>
		protected internal void SetupAddedFileEntry(TElZipArchiveDirectoryEntry Entry)
		{
			TElZipWriter _;
			_ = this;
			Entry.CompressionMethod = FCompressionAlgorithm;
			Entry.CompressionLevel = FCompressionLevel;
			Entry.Encrypted = _.Encrypt;
			Entry.StrongEncryption = _.StrongEncryption;
			Entry.WinZipEncryption = _.WinZipEncryption;
			if (_.Encrypt && _.StrongEncryption)
			{
				Entry.StrongEncryptionInfoLoaded = true;
				_.StrongEncryptionInfo.UsePassword = true;
				_.StrongEncryptionInfo.UseCertificates = false;
				
				{
					var _r1 = FStrongEncryptionInfo;
					Entry.StrongEncryptionInfo.Assign(_r1);
				}
				
			}
			if (_.WinZipEncryption)
			{
				Entry.WinZipEncryptionVersion = 2;
				Entry.WinZipAesKeySize = _.WinZipAesKeySize;
			}
			// Called last so the entry's internal header data reflect all the values set above.
			Entry.UpdateInternalFileData();
		}
		
		/// <summary>
		/// When strong encryption also covers the central directory, hides the entry's identity in
		/// its local header. It sets general flag bit 13 (value 8192), keeps only extensions of
		/// type 1, and replaces the file name with FEntryCounter written in base 16. The counter
		/// grows once per renamed entry.
		/// </summary>
		protected internal void AdjustEntryBeforeCompression(TElZipArchiveDirectoryEntry Entry)
		{
			TElZipWriter _;
			_ = this;
			byte[] txt = null;
			if (_.StrongEncryption && _.DirectoryEncrypted)
			{
				Entry.FLocalFileHeader.GeneralBitFlag = Entry.FLocalFileHeader.GeneralBitFlag |
					8192u;
				int pos = 0;
				// pos advances only when an extension is kept, because removing one shifts the
				// next extension into the same index.
				while (pos < Entry.FLocalFileHeader.Extensions.ExtensionCount)
				{
					if (Entry.FLocalFileHeader.Extensions[pos].ExtensionType == 1)
						pos++;
					else
						Entry.FLocalFileHeader.Extensions.RemoveExtension(pos);
				}
				// Digits are produced lowest first and then reversed. For counter 26, the loop
				// takes table index 10 and then index 1, so the reversed name holds index 1 then
				// index 10. A counter of 0 still yields one digit, because the do-while runs at
				// least once.
				pos = (int)FEntryCounter;
				int index = 0;
				do
				{
					SBUtils.__Global.SetLength(ref txt, index + 1);
					txt[index] = HexDigits[pos & 15];
					index++;
					pos >>= 4;
				} while (pos != 0);
				Entry.FLocalFileHeader.FileName = SBZipUtils.__Global.ReverseBuffer(txt);
				SBUtils.__Global.ReleaseArray(ref txt);
				FEntryCounter++;
			}
		}
		
		/// <summary>
		/// Marks the entry as done so later runs copy it instead of recompressing it. With an
		/// encrypted central directory, the local header's CRC, time, date and sizes are zeroed,
		/// except a size already set to the 0xFFFFFFFF marker, which is left as is.
		/// </summary>
		protected internal void AdjustEntryAfterCompression(TElZipArchiveDirectoryEntry Entry)
		{
			TElZipWriter _;
			_ = this;
			Entry.FAlreadyCompressed = true;
			if (_.StrongEncryption && _.DirectoryEncrypted)
			{
				Entry.FLocalFileHeader.CRC32 = 0;
				Entry.FLocalFileHeader.LastModFileTime = 0;
				Entry.FLocalFileHeader.LastModFileDate = 0;
				if (Entry.FLocalFileHeader.CompressedSize < 0xFFFFFFFF)
					Entry.FLocalFileHeader.CompressedSize = 0;
				if (Entry.FLocalFileHeader.OriginalSize < 0xFFFFFFFF)
					Entry.FLocalFileHeader.OriginalSize = 0;
			}
		}
		
		/// <summary>
		/// Prepares one file entry. It obtains the input stream, replaces the size recorded at Add
		/// time with the bytes remaining in the stream, and adjusts the overall total by the
		/// difference before building the chain. For example, an entry added with size 100 whose
		/// stream now holds 150 bytes raises FOverallTotal from 1000 to 1050.
		/// </summary>
		protected internal void InternalBeginCompression(TElZipArchiveDirectoryEntry Entry)
		{
			TElZipWriter _;
			_ = this;
			_.DoCompressionStreamNeeded(Entry, ref FCompressionStream);
			if (FCompressionStream == null)
				throw new EElZipError(124935, "No input for compression"
					);
			ulong newSize = (ulong)(FCompressionStream.Length - FCompressionStream.Position);
			FOverallTotal = FOverallTotal - Entry.FileSize + newSize;
			Entry.FileSize = newSize;
			Entry.CompressedSize = 0;
			// An encrypted entry with no data is written as stored and unencrypted, with its
			// encryption flags cleared and its header data refreshed.
			if (Entry.Encrypted && (Entry.FileSize == 0))
			{
				Entry.CompressionMethod = 0;
				Entry.Encrypted = false;
				Entry.StrongEncryption = false;
				Entry.WinZipEncryption = false;
				Entry.StrongEncryptionInfoLoaded = false;
				Entry.UpdateInternalFileData();
			}
			_.CreateCompressionProcessingUnits(Entry);
			// FProcessed counts the bytes read from this entry's input, and InternalCompressEntry
			// loops until it reaches FileSize.
			FProcessed = 0;
		}
		
		/// <summary>
		/// Starts a whole run. It checks the license and the chosen algorithm, resets the counters,
		/// allocates the 64 KiB transfer buffer, and positions the output. A self-extractor writes
		/// the stub from position 0 and keeps offsets relative to the file start, and an in-place
		/// rewrite also starts at 0; otherwise the archive begins at the stream's current position.
		/// Existing compressed entries are copied last, once the offset base is known.
		/// </summary>
		protected internal void InternalBeginCompression()
		{
			TElZipWriter ar;
			ar = this;
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded(6))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use."
					);
			// Only methods 0, 8, 9, 12 and 14 pass this check, and method 9 is refused later when
			// a chain is built.
			if ((FCompressionAlgorithm != 12) && (FCompressionAlgorithm !=
				 8) && (FCompressionAlgorithm != 9) && (FCompressionAlgorithm != 0)
				 && (FCompressionAlgorithm != 14))
			{
				throw new EElZipError(124944, "Unsupported compression algorithm"
					);
			}
			FEntryCounter = 0;
			FOverallTotal = ar.CalculateTotalCompressionSize();
			FOverallProcessed = 0;
			SBUtils.__Global.SetLength(ref FBuffer, 65536);
			FFreeStub = false;
			if (FSFXEnabled)
			{
				FOutputStream.Seek(0, SeekOrigin.Begin);
				// A stub stream set before the run is reused. Otherwise GetStubStream supplies one
				// and sets FFreeStub to say whether it is released.
				if (FStubStream == null)
					ar.GetStubStream(out FStubStream, out FFreeStub);
				FMaker = null;
				FMaker = new SBZIPSFXMaker.TElZIPSFXMaker(FStubStream, FOutputStream);
				FMaker.Title = FSFXTitle;
				FMaker.Copyright = FSFXCopyright;
				FMaker.Execute();
				FOutputStreamBeginOffset = 0;
			}
			else if (FSameArchive)
			{
				FOutputStreamBeginOffset = 0;
				FOutputStream.Seek(0, SeekOrigin.Begin);
			}
			else
				FOutputStreamBeginOffset = (ulong)FOutputStream.Position;
			if (!ar.NewArchive)
				ar.CopyCompressedEntries();
		}
		
		/// <summary>
		/// Processes one block of the current entry. It reads at most 64 KiB and never more than
		/// FileSize minus FProcessed, then passes the block to the head of the chain. A read of 0
		/// bytes before FileSize is reached is a fatal error. After each block, the progress
		/// handler can set Cancel to abort the run with an exception.
		/// </summary>
		protected internal void InternalUpdateCompression(TElZipArchiveDirectoryEntry Entry)
		{
			TElZipWriter _;
			_ = this;
			bool Cancel = false;
			int BufferSize = 65536;
			if (((ulong)BufferSize > (Entry.FileSize - FProcessed)) && (BufferSize >= 0))
				BufferSize = (int)(Entry.FileSize - FProcessed);
			BufferSize = FCompressionStream.Read(FBuffer, 0, BufferSize);
			if (BufferSize == 0)
				throw new EElZipFatalError(124934, "Unexpected end of file data");
			(FProcessingUnits[0] as TElZipProcessingUnit).ProcessBlock(FBuffer, 0, ref BufferSize);
			FProcessed += (ulong)BufferSize;
			_.DoProgress(FProcessed, Entry.FileSize, ref Cancel);
			if (Cancel)
				throw new EElZipOperationCancelledError(124968, "Synchronous operation has been cancelled"
					);
		}
		
		/// <summary>
		/// Compresses every entry not yet placed in the output.
		/// </summary>
		protected internal void InternalUpdateCompression()
		{
			TElZipWriter _;
			_ = this;
			_.CompressEntries();
		}
		
		/// <summary>
		/// Finalizes the units in chain order, so the compressor flushes into the encryptor before
		/// the encryptor finishes. CRC32 comes from unit 0, which sees the plain data, but is 0 for
		/// WinZip AES version 2 or higher. The compressed size is the byte count written by the
		/// last unit. The chain is then cleared and an owned input stream is closed.
		/// </summary>
		protected internal virtual void InternalFinishCompression(TElZipArchiveDirectoryEntry
			Entry)
		{
			TElZipWriter _;
			_ = this;
			int cnt = FProcessingUnits.Count;
			int cnt2 = cnt - 1;
			int i = 0;
			if (i <= cnt2)
			{
				do
				{
					(FProcessingUnits[i] as TElZipProcessingUnit).FinalizeProcessing();
				} while (i++ != cnt2);
			}
			if (Entry.WinZipEncryption && (Entry.WinZipEncryptionVersion > 1))
				Entry.CRC32 = 0;
			else
				Entry.CRC32 = (FProcessingUnits[0] as TElZipProcessingUnit).CRC32;
			Entry.CompressedSize = (FProcessingUnits[cnt - 1] as TElZipProcessingUnit).WrittenData;
			_.ClearProcessingUnits();
			if (FOwnCompressionStream && (FCompressionStream != null))
			{
				FCompressionStream.Close();
				object Tmp = FCompressionStream;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				FCompressionStream = ((Stream)Tmp);
			}
		}
		
		/// <summary>
		/// Writes the central directory after all entries, then truncates the output at the current
		/// position. This cuts off any trailing bytes of an older, longer archive after an in-place
		/// rewrite.
		/// </summary>
		protected internal void InternalFinishCompression()
		{
			TElZipWriter _;
			_ = this;
			_.WriteCentralDirectory();
			FOutputStream.SetLength(FOutputStream.Position);
		}
		
		/// <summary>
		/// Moves entries already compressed in the opened archive into the new output without
		/// recompressing them. FArchiveEntries is first reordered: compressed entries, sorted with
		/// TElZipArchiveDirectoryEntryComparer, come first, and new entries follow in their old
		/// order. Each compressed entry is then copied byte for byte from FWorkStream, and its
		/// local header offset is updated. Entries declined by the start handler are marked not to
		/// process and counted as done for progress.
		/// </summary>
		protected internal void CopyCompressedEntries()
		{
			TElZipWriter _;
			_ = this;
			bool Cancel = false;
			bool Proceed = false;
			TElZipLocalFileHeader H = new TElZipLocalFileHeader();
			ArrayList Tmp = new ArrayList();
			ArrayList Tmp2 = new ArrayList();
			try
			{
				
				{
					var _r1 = FArchiveEntries.Count - 1;
					for (int I = 0; I <= _r1; I++)
					{
						if ((FArchiveEntries[I] as TElZipArchiveDirectoryEntry).FAlreadyCompressed)
							Tmp2.Add(FArchiveEntries[I]);
						else
							Tmp.Add(FArchiveEntries[I]);
					}
				}
				
				{
					var _r2 = new TElZipArchiveDirectoryEntryComparer();
					ArrayList _r3;
					_r3 = Tmp2;
					try
					{
						_r3.Sort((IComparer)_r2);
					}
					finally
					{
						object _r4;
						_r4 = _r2;
						SBUtils.__Global.FreeAndNil(ref _r4);
						_r2 = (TElZipArchiveDirectoryEntryComparer)_r4;
					}
				}
				// CompressEntries depends on this order, because it looks for new entries only
				// after the last compressed one.
				FArchiveEntries.Clear();
				
				{
					var _r5 = Tmp2.Count - 1;
					for (int I = 0; I <= _r5; I++)
						FArchiveEntries.Add(Tmp2[I]);
				}
				
				{
					var _r6 = Tmp.Count - 1;
					for (int I = 0; I <= _r6; I++)
						FArchiveEntries.Add(Tmp[I]);
				}
			}
			finally
			{
				object _r7;
				_r7 = Tmp;
				SBUtils.__Global.FreeAndNil(ref _r7);
				Tmp = (ArrayList)_r7;
				_r7 = Tmp2;
				SBUtils.__Global.FreeAndNil(ref _r7);
				Tmp2 = (ArrayList)_r7;
			}
			try
			{
				
				{
					var _r8 = FArchiveEntries.Count - 1;
					for (int I = 0; I <= _r8; I++)
					{
						if ((FArchiveEntries[I] as TElZipArchiveDirectoryEntry).FAlreadyCompressed)
						{
							TElZipArchiveDirectoryEntry E = FArchiveEntries[I] as TElZipArchiveDirectoryEntry;
							if (E.Process == false)
								continue;
							_.DoCompressionStart(E, ref Proceed);
							if (!Proceed)
							{
								E.Process = false;
								FOverallProcessed += E.FileSize;
								continue;
							}
							// An entry whose local header changed, or that needs recompression,
							// cannot be copied raw, so it aborts the run.
							if (E.LocalHeaderChanged() || E.NeedsRecompression())
								throw new EElZipError(124929, "Internal error");
							long Offset = (long)E.LocalHeaderOffset;
							long CopyTo = FOutputStream.Position;
							FWorkStream.Seek(Offset, SeekOrigin.Begin);
							if (!FZipProcessor.ProcessLocalHeader(FWorkStream, ref H))
								throw new EElZipError(124934, "Invalid local file header"
									);
							// The copied span is the compressed data plus the header's BodySize,
							// read from the local header at the entry's old offset.
							long TotalCompressedSize = (long)(E.CompressedSize + H.BodySize);
							SBZipUtils.__Global.CopyStreamPart(FWorkStream, Offset, FOutputStream, CopyTo, TotalCompressedSize);
							if (!E.IsDirectory)
							{
								_.DoProgress(E.FileSize, E.FileSize, ref Cancel);
								if (Cancel)
									throw new EElZipOperationCancelledError(124968, "Synchronous operation has been cancelled"
										);
								FOverallProcessed += E.FileSize;
							}
							// The new offset is relative to the archive start, and the output is
							// moved to the end of the copied span so the next entry follows it.
							E.LocalHeaderOffset = (ulong)CopyTo - FOutputStreamBeginOffset;
							FOutputStream.Seek(CopyTo + TotalCompressedSize, SeekOrigin.Begin);
							_.DoCompressionFinished(E);
						}
					}
				}
			}
			finally
			{
				object _r9;
				_r9 = H;
				SBUtils.__Global.FreeAndNil(ref _r9);
				H = (TElZipLocalFileHeader)_r9;
			}
		}
		
		/// <summary>
		/// Compresses pending entries. During a run, it scans back from the end to the position
		/// just after the last already-compressed entry and starts there. For [A done, B done, C
		/// new, D new], it starts at index 2 and handles C and D. Outside a run it starts at 0, and
		/// entries marked compressed within the range are skipped.
		/// </summary>
		protected internal void CompressEntries()
		{
			int i;
			if (FCompressing)
			{
				i = FArchiveEntries.Count;
				while ((i > 0) && !(FArchiveEntries[i - 1] as TElZipArchiveDirectoryEntry).FAlreadyCompressed)
					i--;
			}
			else
				i = 0;
			int cnt = FArchiveEntries.Count - 1;
			int j = i;
			if (j <= cnt)
			{
				do
				{
					if (!(FArchiveEntries[j] as TElZipArchiveDirectoryEntry).FAlreadyCompressed)
						InternalCompressEntry(FArchiveEntries[j] as TElZipArchiveDirectoryEntry);
				} while (j++ != cnt);
			}
		}
		
		/// <summary>
		/// Writes the central directory and the end records. CentralDirOffset is taken before any
		/// header is saved, and the directory size is how much the output grew while saving, so
		/// with compression or encryption it is the transformed size. Both offsets written are
		/// relative to FOutputStreamBeginOffset.
		/// </summary>
		protected internal void WriteCentralDirectory()
		{
			TElZipWriter _;
			_ = this;
			ulong CentralDirOffset = (ulong)FOutputStream.Position;
			FCentralDirUncompressedSize = 0;
			if (_.DirectoryEncrypted || _.DirectoryCompressed)
				_.CreateCentralDirectoryCompressingUnits();
			int _r1 = FArchiveEntries.Count - 1;
			for (int I = 0; I <= _r1; I++)
			{
				_.InternalWriteEntryToCentralDir(FArchiveEntries[I] as TElZipArchiveDirectoryEntry);
			}
			// Finalizing flushes the last compressed or encrypted directory bytes, which must
			// happen before the size is measured below.
			if (_.DirectoryEncrypted || _.DirectoryCompressed)
			{
				int cnt = FProcessingUnits.Count - 1;
				int i = 0;
				if (i <= cnt)
				{
					do
					{
						(FProcessingUnits[i] as TElZipProcessingUnit).FinalizeProcessing();
					} while (i++ != cnt);
				}
				_.ClearProcessingUnits();
			}
			TElZipEndOfCentralDirectory Eocd = new TElZipEndOfCentralDirectory();
			try
			{
				
				{
					var _r2 = _.CalculateEntries(_.Directory);
					ulong TotalEntries = _r2;
					ulong CentralDirSize = (ulong)(FOutputStream.Position - (long)CentralDirOffset);
					CentralDirOffset -= FOutputStreamBeginOffset;
					bool Zip64 = false;
					Eocd.DiskNumber = 0;
					Eocd.CentralDirStartDisk = 0;
					// A compressed or encrypted directory always uses the ZIP64 records, which
					// carry the method, the sizes and the encryption details.
					if (_.DirectoryEncrypted || _.DirectoryCompressed)
						Zip64 = true;
					// Values that do not fit the classic record are written as all-ones markers
					// and switch on ZIP64. For example, 70000 entries exceed 0xFFFF, so both
					// counts become 0xFFFF and the real count goes in the ZIP64 record. A count of
					// exactly 0xFFFF also takes this path.
					if (TotalEntries < 0xFFFF)
					{
						Eocd.EntriesOnDiskCount = (uint)TotalEntries;
						Eocd.EntriesCount = (uint)TotalEntries;
					}
					else
					{
						Eocd.EntriesOnDiskCount = 0xFFFF;
						Eocd.EntriesCount = 0xFFFF;
						Zip64 = true;
					}
					if (CentralDirSize < 0xFFFFFFFF)
					{
						Eocd.CentralDirSize = (uint)CentralDirSize;
					}
					else
					{
						Eocd.CentralDirSize = 0xFFFFFFFF;
						Zip64 = true;
					}
					if (CentralDirOffset < 0xFFFFFFFF)
					{
						Eocd.CentralDirOffset = (uint)CentralDirOffset;
					}
					else
					{
						Eocd.CentralDirOffset = 0xFFFFFFFF;
						Zip64 = true;
					}
					// With a transformed directory, the classic counts are overwritten with these
					// fixed values whatever the real count is.
					if (_.DirectoryEncrypted || _.DirectoryCompressed)
					{
						Eocd.EntriesCount = 0xFFFF;
						Eocd.EntriesOnDiskCount = 0;
					}
					Eocd.Comment = SBUtils.__Global.BytesOfString(FArchiveComment);
					if (Zip64)
					{
						// The ZIP64 record's offset is captured before the record is written, so
						// the locator written right after it points back to it.
						ulong Eocd64_Offset = (ulong)(FOutputStream.Position - (long)FOutputStreamBeginOffset);
						TElZip64EndOfCentralDirectory Eocd64 = new TElZip64EndOfCentralDirectory();
						try
						{
							// Structure version 2 carries the directory's method, its compressed
							// and original sizes, and the strong-encryption settings. Version 1
							// carries only the shared fields set below.
							if (_.DirectoryCompressed || _.DirectoryEncrypted)
							{
								Eocd64.StructureVersion = 2;
								Eocd64.VersionMadeBy = 62;
								Eocd64.VersionToExtract = 62;
								Eocd64.CompressionMethod = _.CompressionAlgorithm;
								Eocd64.CompressedSize = CentralDirSize;
								Eocd64.OriginalSize = (ulong)FCentralDirUncompressedSize;
								Eocd64.EncryptionAlgorithm = _.StrongEncryptionInfo.EncryptionAlgorithm;
								Eocd64.KeyLength = _.StrongEncryptionInfo.KeyLength;
								if (_.StrongEncryptionInfo.Use3DES)
									Eocd64.EncryptionFlags = 16384 | 1;
								else
									Eocd64.EncryptionFlags = 1;
								Eocd64.HashAlgortihm = 0;
							}
							else
							{
								Eocd64.StructureVersion = 1;
								Eocd64.VersionMadeBy = 45;
								Eocd64.VersionToExtract = 45;
							}
							Eocd64.DiskNumber = 0;
							Eocd64.CentralDirStartDisk = 0;
							Eocd64.EntriesCount = TotalEntries;
							Eocd64.EntriesOnDiskCount = TotalEntries;
							Eocd64.CentralDirOffset = CentralDirOffset;
							Eocd64.CentralDirSize = CentralDirSize;
							TElZip64EndOfCentralDirectoryLocator Eocd64L = new TElZip64EndOfCentralDirectoryLocator();
							try
							{
								Eocd64L.DiskNumber = 0;
								Eocd64L.Offset = Eocd64_Offset;
								Eocd64L.TotalDiskCount = 1;
								// The ZIP64 record is written first, then its locator, then the
								// classic record below, so the classic record ends the output.
								Eocd64.SaveToStream(FOutputStream, null);
								Eocd64L.SaveToStream(FOutputStream, null);
							}
							finally
							{
								object _r3;
								_r3 = Eocd64L;
								SBUtils.__Global.FreeAndNil(ref _r3);
								Eocd64L = (TElZip64EndOfCentralDirectoryLocator)_r3;
							}
						}
						finally
						{
							object _r4;
							_r4 = Eocd64;
							SBUtils.__Global.FreeAndNil(ref _r4);
							Eocd64 = (TElZip64EndOfCentralDirectory)_r4;
						}
					}
					Eocd.SaveToStream(FOutputStream, null);
				}
			}
			finally
			{
				object _r5;
				_r5 = Eocd;
				SBUtils.__Global.FreeAndNil(ref _r5);
				Eocd = (TElZipEndOfCentralDirectory)_r5;
			}
		}
		
		/// <summary>
		/// Runs a complete compression in one call: begin, compress all entries, then finish. When
		/// GetTimeLen returns anything other than 1, the archive comment is replaced before
		/// anything is written.
		/// </summary>
		protected internal virtual void InternalCompress()
		{
			TElZipWriter _;
			_ = this;
			byte[] b = null;
			SBUtils.__Global.SetLength(ref b, 0);
			if (SBUtils.__Global.GetTimeLen() != 1)
				_.ArchiveComment = string.Format("Generator: SecureBlackbox. This is a TIME-LIMITED version that will expire in {0} days.", SBUtils.__Global.GetRemainingDays());
			_.InternalBeginCompression();
			_.InternalUpdateCompression();
			_.InternalFinishCompression();
		}
		
		/// <summary>
		/// Writes one entry. Entries marked not to process are skipped, and a child of a skipped
		/// parent is marked skipped itself, with its size counted as done. Directories with a name
		/// get a local header with method 0 and zero sizes. Files are compressed between two saves
		/// of their local header.
		/// </summary>
		protected internal virtual void InternalCompressEntry(TElZipArchiveDirectoryEntry Entry)
		{
			TElZipWriter _;
			_ = this;
			bool Proceed = false;
			if (!Entry.Process)
				return;
			if ((Entry.Parent != null) && !Entry.Parent.Process)
			{
				Entry.Process = false;
				if (!Entry.IsDirectory)
					FOverallProcessed += Entry.FileSize;
				return;
			}
			if (Entry.IsDirectory)
			{
				if (!SBStrUtils.__Global.StringIsEmpty((string)Entry.FileName))
				{
					Entry.UpdateInternalFileData();
					_.DoCompressionStart(Entry, ref Proceed);
					if (!Proceed)
					{
						Entry.Process = false;
						return;
					}
					Entry.CompressionMethod = 0;
					_.AdjustEntryBeforeCompression(Entry);
					Entry.CompressedSize = 0;
					Entry.FileSize = 0;
					Entry.CRC32 = 0;
					_.AdjustEntryAfterCompression(Entry);
					// A directory header is written once, after all its fields are final, because
					// it has no data to follow.
					Entry.LocalHeaderOffset = (ulong)(FOutputStream.Position - (long)FOutputStreamBeginOffset);
					Entry.FLocalFileHeader.SaveToStream(FOutputStream, null);
					_.DoCompressionFinished(Entry);
				}
			}
			else
			{
				Entry.UpdateInternalFileData();
				_.DoCompressionStart(Entry, ref Proceed);
				if (!Proceed)
				{
					Entry.Process = false;
					FOverallProcessed += Entry.FileSize;
					return;
				}
				try
				{
					_.InternalBeginCompression(Entry);
					_.AdjustEntryBeforeCompression(Entry);
					// The first save reserves the header's place in the output with provisional
					// values. The stored offset is relative to the archive start.
					ulong H1_Pos = (ulong)FOutputStream.Position;
					Entry.LocalHeaderOffset = H1_Pos - FOutputStreamBeginOffset;
					Entry.FLocalFileHeader.SaveToStream(FOutputStream, null);
					try
					{
						// Each step reads at most 65536 bytes. The loop ends once FProcessed
						// reaches the FileSize measured in InternalBeginCompression. A stream that
						// ends early stops the loop with an error.
						while (FProcessed < Entry.FileSize)
							_.InternalUpdateCompression(Entry);
					}
					finally
					{
						// Finishing runs even when compression fails, so the chain is cleared and
						// an owned input stream is closed.
						_.InternalFinishCompression(Entry);
					}
					_.AdjustEntryAfterCompression(Entry);
					// After the data is written, the code seeks back, saves the header again with
					// the final CRC and sizes, and returns to the end of the data. This needs a
					// seekable output and a second save of the same length as the first; otherwise
					// the second save would overwrite the start of the compressed data.
					ulong H2_Pos = (ulong)FOutputStream.Position;
					FOutputStream.Seek((long)H1_Pos, SeekOrigin.Begin);
					Entry.FLocalFileHeader.SaveToStream(FOutputStream, null);
					FOutputStream.Seek((long)H2_Pos, SeekOrigin.Begin);
					FOverallProcessed += Entry.FileSize;
					_.DoCompressionFinished(Entry);
				}
				finally
				{
					// An entry that owns its input stream has it freed whether or not compression
					// succeeded.
					if (Entry.FreeInputStream && (Entry.InputStream != null))
					{
						object Tmp = Entry.FInputStream;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Entry.FInputStream = ((Stream)Tmp);
					}
				}
			}
		}
		
		/// <summary>
		/// Finds the input for an entry in this order: the entry's own stream (not owned), its path
		/// opened through the file-system adapter for reading with writes denied (owned), a
		/// non-empty byte array written into a memory stream and rewound (owned), and finally the
		/// OnCompressionStreamNeeded handler (not owned). If none of these gives a stream, Stream
		/// stays null and InternalBeginCompression fails.
		/// </summary>
		protected internal void DoCompressionStreamNeeded(TElZipArchiveDirectoryEntry Entry,
			ref Stream Stream)
		{
			TElZipWriter _;
			_ = this;
			TElCustomFileSystemAdapter FSAdapter = _.CurrentFSAdapter();
			Stream = null;
			if (Entry.InputStream != null)
			{
				FOwnCompressionStream = false;
				Stream = Entry.InputStream;
			}
			else
			{
				if (!SBStrUtils.__Global.StringIsEmpty((string)Entry.InputPath))
				{
					int ret = FSAdapter.GetFileStream(Entry.InputPath, 1u, TSBFileShareMode.
						ssmDenyWrite, ref Stream);
					if (ret != 0)
						SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FSAdapter, ret, Entry.InputPath);
					FOwnCompressionStream = true;
				}
				else if ((Entry.InputData != null) && (Entry.InputData.Length > 0))
				{
					
					{
						var _r1 = new MemoryStream();
						Stream = _r1;
					}
					
					Stream.Write(Entry.InputData, 0, (Entry.InputData != null) ? (Entry.InputData.Length)
						 : (0));
					Stream.Position = 0;
					FOwnCompressionStream = true;
				}
				else if (FOnCompressionStreamNeeded != null)
				{
					FOwnCompressionStream = false;
					FOnCompressionStreamNeeded(this, Entry, ref Stream);
				}
			}
		}
		
		/// <summary>
		/// Proceeds by default, and the handler can set DoCompress to false to skip the entry.
		/// </summary>
		protected internal void DoCompressionStart(TElZipArchiveDirectoryEntry Entry, ref
			bool DoCompress)
		{
			DoCompress = true;
			if (FOnCompressionStart != null)
				FOnCompressionStart(this, Entry, ref DoCompress);
		}
		
		protected internal void DoCompressionFinished(TElZipArchiveDirectoryEntry Entry)
		{
			if (FOnCompressionFinished != null)
				FOnCompressionFinished(this, Entry);
		}
		
		protected internal override void DoEntryAdded(TElZipArchiveDirectoryEntry Entry)
		{
			base.DoEntryAdded(Entry);
		}
		
		protected internal override void DoEntryRemoved(TElZipArchiveDirectoryEntry Entry)
		{
			base.DoEntryRemoved(Entry);
		}
		
		/// <summary>
		/// These get and set pairs are virtual so derived writers can change how each setting is
		/// read or stored. The base versions only access the field.
		/// </summary>
		protected internal virtual uint GetCompressionAlgorithm()
		{
			uint Result;
			Result = FCompressionAlgorithm;
			return Result;
		}
		
		protected internal virtual void SetCompressionAlgorithm(uint Value)
		{
			FCompressionAlgorithm = Value;
		}
		
		protected internal virtual uint GetCompressionLevel()
		{
			uint Result;
			Result = FCompressionLevel;
			return Result;
		}
		
		protected internal virtual void SetCompressionLevel(uint Value)
		{
			FCompressionLevel = Value;
		}
		
		protected internal virtual bool GetEncrypt()
		{
			bool Result;
			Result = FEncrypt;
			return Result;
		}
		
		protected internal virtual void SetEncrypt(bool Value)
		{
			FEncrypt = Value;
		}
		
		protected internal virtual bool GetStrongEncryption()
		{
			bool Result;
			Result = FStrongEncryption;
			return Result;
		}
		
		protected internal virtual void SetStrongEncryption(bool Value)
		{
			FStrongEncryption = Value;
		}
		
		protected internal virtual bool GetWinZipEncryption()
		{
			bool Result;
			Result = FWinZipEncryption;
			return Result;
		}
		
		protected internal virtual void SetWinZipEncryption(bool Value)
		{
			FWinZipEncryption = Value;
		}
		
		protected internal override void SetDirectoryCompressed(bool Value)
		{
			FDirectoryCompressed = Value;
		}
		
		protected internal override void SetDirectoryEncrypted(bool Value)
		{
			FDirectoryEncrypted = Value;
		}
		
		/// <summary>
		/// Stores the mime type and, while a new archive is open, keeps a stored "mimetype" entry
		/// in step with it. An existing entry gets the new UTF-8 text, and a new entry is created
		/// only while the directory is still empty, so that it is the first item.
		/// </summary>
		protected internal void SetMimeType(string Value)
		{
			TElZipWriter _;
			_ = this;
			FMimeType = Value;
			if (FNewArchive && FOpened)
			{
				TElZipArchiveDirectoryEntry E = _.Directory.EntryWithName("mimetype") as TElZipArchiveDirectoryEntry;
				if (E != null)
				{
					
					{
						var _r1 = SBStrUtils.__Global.StrToUTF8((string)FMimeType);
						E.InputData = _r1;
					}
					
				}
				else
				{
					if (_.Directory.EntriesCount > 0)
						throw new EElZipError(124958, "Cannot add mimetype entry : it should be the first item in archive"
							);
					E = _.Directory.AddNewEntry("mimetype");
					E.IsDirectory = false;
					E.CompressionMethod = 0;
					
					{
						var _r2 = SBStrUtils.__Global.StrToUTF8((string)FMimeType);
						E.InputData = _r2;
					}
					
				}
			}
		}
		
		
		/// <summary>
		/// Sets the defaults: deflate (method 8) at level 6, no encryption, 128-bit WinZip AES
		/// keys, existing entries never replaced, and UTF-8 names off.
		/// </summary>
		public TElZipWriter(TSBComponentBase AOwner) : base(AOwner)
		{
			if (FAssembly == null)
				FAssembly = Assembly.GetCallingAssembly();
			FNewArchive = false;
			FCompressing = false;
			FOutputStream = null;
			FOwnOutputStream = false;
			FCompressionStream = null;
			FOwnCompressionStream = false;
			FCompressionAlgorithm = 8;
			FCompressionLevel = 6;
			FEncrypt = false;
			FStrongEncryption = false;
			FStrongEncryptionInfo = new TElZipStrongEncryptionInfo();
			FOnCompressionStreamNeeded = null;
			FOnCompressionStart = null;
			FOnCompressionFinished = null;
			FWinZipEncryption = false;
			FWinZipAesKeySize = 128;
			FEntryCounter = 0;
			FReplaceMode = TSBArcReplaceMode.armNever;
			FUseUTF8Filenames = false;
		}
		
		public TElZipWriter() : this(null)
		{
		}
		
		/// <summary>
		/// Finishes any open run, so its central directory is written, before releasing the
		/// strong-encryption settings. The output and input references are dropped here but not
		/// closed.
		/// </summary>
		public override void Destroy()
		{
			TElZipWriter _ = this;
			if (FCompressing)
				_.EndCompression();
			object Tmp = FStrongEncryptionInfo;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FStrongEncryptionInfo = ((TElZipStrongEncryptionInfo)Tmp);
			FOutputStream = null;
			FCompressionStream = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Starts an empty new archive. It ends any open run, clears the directory and the entry
		/// list, and adds a stored "mimetype" entry first when a mime type is set. No output exists
		/// until Compress or BeginCompression names one.
		/// </summary>
		public virtual void CreateArchive()
		{
			TElZipWriter _ = this;
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded(6))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use."
					);
			if (SBUtils.__Global.GetTimeLen() != 1)
				SBArcBase.__Global.TickCounter();
			if (FCompressing)
				_.EndCompression();
			FNewArchive = true;
			FOpened = true;
			_.Directory.Clear();
			FArchiveEntries.Clear();
			FOwnOutputStream = false;
			FOutputStream = null;
			if (!SBStrUtils.__Global.StringIsEmpty(FMimeType))
			{
				TElZipArchiveDirectoryEntry E = _.Directory.AddNewEntry("mimetype");
				E.IsDirectory = false;
				E.CompressionMethod = 0;
				
				{
					var _r1 = SBStrUtils.__Global.StrToUTF8(FMimeType);
					E.InputData = _r1;
				}
				
			}
			FStubStream = null;
		}
		
		/// <summary>
		/// Adds a file or folder without reporting the outcome.
		/// </summary>
		public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Parent, string
			Path)
		{
			TElZipWriter _;
			_ = this;
			short AddResult;
			return _.Add(Parent, Path, out AddResult);
		}
		
		/// <summary>
		/// Adds a file or folder from the file-system adapter under Parent, recursing into folders.
		/// AddResult reports the outcome: 0 for a new entry, 1 when an existing entry was replaced
		/// by rule or by the user, 2 when it was replaced because the source is newer, and 3 when
		/// the existing entry was kept or nothing was added. A masked path sets FFileMask and
		/// FDirectoryMask for the whole recursion and adds the folder's contents directly under
		/// Parent.
		/// </summary>
		public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Parent, string
			Path, out short AddResult)
		{
			TElZipWriter _ = this;
			string FileName = null;
			TElCustomFileSystemAdapter FSAdapter = _.CurrentFSAdapter();
			TElZipArchiveDirectoryEntry Result = null;
			AddResult = 3;
			bool IsMask = false;
			
			{
				var _r1 = Parent.IsDirectory;
				if (!_r1)
					throw new EElZipFatalError(124954, "Parent is not a directory"
						);
			}
			
			string SanPath;
			// For a masked path, the folder to scan is the part before the mask, and it falls back
			// to "." when that part is empty.
			if (SBStrUtils.__Global.IsFileMask(Path))
			{
				FFileMask = SBStrUtils.__Global.SBExtractFileName(Path);
				FDirectoryMask = SBStrUtils.__Global.SBExtractFilePath(Path);
				SanPath = SBStrUtils.__Global.ExtractPathFromMask(Path);
				if (SBStrUtils.__Global.StringIsEmpty((string)SanPath))
					SanPath = ".";
				IsMask = true;
			}
			else
			{
				SanPath = SBStrUtils.__Global.PathTrim(Path);
			}
			try
			{
				if (FSAdapter.DirectoryExists(SanPath))
				{
					if (!IsMask)
					{
						
						{
							// Inside a masked recursion, folders that do not match the directory
							// mask are skipped and the result is null.
							var _r2 = !SBStrUtils.__Global.StringIsEmpty((string)FDirectoryMask) && !FSAdapter.NameMatchesMask(SanPath, FDirectoryMask);
							if (_r2)
								return Result;
						}
						
						
						{
							var _r3 = SBStrUtils.__Global.PathLastComponent(SanPath);
							FileName = _r3;
						}
						
						
						{
							var _r4 = Parent.EntryWithName(FileName);
							Result = _r4;
						}
						
						// The replace mode decides what happens to a same-named entry: armAlways
						// removes it, armNever keeps it and returns it, armNewer keeps it unless
						// the source is newer, and any other mode asks the user.
						if (Result != null)
						{
							
							{
								var _r5 = FReplaceMode == TSBArcReplaceMode.armAlways;
								if (_r5)
								{
									Parent.RemoveEntry(Result);
									AddResult = 1;
								}
								else
								{
									
									{
										var _r6 = FReplaceMode == TSBArcReplaceMode.armNever;
										if (_r6)
										{
											AddResult = 3;
											return Result;
										}
										else
										{
											
											{
												var _r7 = FReplaceMode == TSBArcReplaceMode.armNewer;
												if (_r7)
												{
													TElVFSEntryInformation EntryInfo = new TElVFSEntryInformation();
													try
													{
														
														{
															var _r8 = (FSAdapter.GetEntryInformation(SanPath, EntryInfo) == 0);
															if (!_r8)
																throw new EElZipError(124936, "Invalid path")
																	;
														}
														
														
														{
															// armNewer keeps the archived entry when its time is
															// equal or later. For example, an archived 10:00
															// against a source of 09:30 keeps the old entry.
															var _r9 = Result.Attributes.ModTime >= EntryInfo.DateModified;
															if (_r9)
															{
																AddResult = 3;
																return Result;
															}
														}
														
													}
													finally
													{
														object _r10;
														_r10 = EntryInfo;
														SBUtils.__Global.FreeAndNil(ref _r10);
														EntryInfo = (TElVFSEntryInformation)_r10;
													}
													AddResult = 2;
													Parent.RemoveEntry(Result);
												}
												else
												{
													// The user's answer starts at 4097, which keeps the
													// entry. 4098 aborts, 4099 replaces, and any other
													// value is rejected.
													int @out = 4097;
													_.DoUserActionNeeded(4103, @"File is already in archive", Result, ref @out);
													if (@out == 4098)
														throw new EElZipFatalError(124953, "File is already in archive"
															);
													else if (@out == 4097)
													{
														AddResult = 3;
														return Result;
													}
													else if (@out == 4099)
													{
														AddResult = 1;
														Parent.RemoveEntry(Result);
													}
													else
														throw new EElZipFatalError(124945, "Invalid action requested"
															);
												}
											}
										}
									}
								}
							}
							
						}
						else
						{
							AddResult = 0;
						}
						TElVFSEntryInformation EntryInfo2 = new TElVFSEntryInformation();
						try
						{
							
							{
								var _r11 = (FSAdapter.GetEntryInformation(SanPath, EntryInfo2) == 0);
								if (!_r11)
									throw new EElZipError(124936, "Invalid path");
							}
							
							
							{
								var _r12 = Parent.AddNewEntry(SBStrUtils.__Global.PathLastComponent(SanPath));
								Result = _r12;
							}
							
							
							{
								var _r13 = true;
								Result.IsDirectory = _r13;
							}
							
							// New folder entries are stored. They take the low byte of the
							// file-system attributes with the directory bit set, and the folder's
							// modification time.
							Result.CompressionMethod = 0;
							Result.FileAttributesCompatibility = 0;
							
							{
								var _r16 = (byte)(EntryInfo2.Attributes & 0xFF);
								Result.Attributes.RawAttributes = _r16;
							}
							
							
							{
								var _r17 = true;
								Result.Attributes.Directory = _r17;
							}
							
							
							{
								var _r18 = EntryInfo2.DateModified;
								Result.Attributes.ModTime = _r18;
							}
							
						}
						finally
						{
							object _r19;
							_r19 = EntryInfo2;
							SBUtils.__Global.FreeAndNil(ref _r19);
							EntryInfo2 = (TElVFSEntryInformation)_r19;
						}
					}
					else
					{
						// With a mask, children go straight under Parent and no new folder entry
						// is created.
						Result = Parent;
					}
					bool SomethingAdded = false;
					TElVFSEntryInformationList Ents;
					
					{
						var _r20 = FSAdapter.EnumDirectoryEntries(SanPath, @"*", false, out Ents);
						if (_r20 != 0)
							throw new EElZipError(124936, "Invalid path");
					}
					
					try
					{
						var cnt = Ents.Count - 1;
						int i = 0;
						if (i <= cnt)
						{
							do
							{
								// Files that do not match the file mask are skipped, while folders
								// always recurse. In a do-while, continue jumps to the i++ test,
								// so skipping still advances the index.
								if (!SBStrUtils.__Global.StringIsEmpty((string)FFileMask) && (Ents[i].FileType == TSBFileType.sftFile) && !FSAdapter.NameMatchesMask(Ents[i].Name, FFileMask))
									continue;
								if (_.Add(Result, SBStrUtils.__Global.PathConcatenate(SanPath, Ents[i].Name)) != null)
									SomethingAdded = true;
							} while (i++ != cnt);
						}
					}
					finally
					{
						object _r21;
						_r21 = Ents;
						SBUtils.__Global.FreeAndNil(ref _r21);
						Ents = (TElVFSEntryInformationList)_r21;
					}
					// While a file mask is active, a folder in which nothing was added is removed
					// again, and the call reports 3 with a null result.
					if (!SBStrUtils.__Global.StringIsEmpty((string)FFileMask))
					{
						if (!SomethingAdded)
						{
							Parent.RemoveEntry(Result);
							AddResult = 3;
							Result = null;
						}
						else
						{
							AddResult = 0;
						}
					}
				}
				else if (FSAdapter.FileExists(SanPath))
				{
					
					{
						// Under a mask, a file's name must match FFileMask and its folder must
						// match FDirectoryMask; otherwise null is returned.
						var _r22 = !SBStrUtils.__Global.StringIsEmpty((string)FFileMask) && !FSAdapter.NameMatchesMask(SanPath, FFileMask);
						if (_r22)
							return Result;
					}
					
					
					{
						var _r23 = !SBStrUtils.__Global.StringIsEmpty((string)FDirectoryMask) && !FSAdapter.NameMatchesMask(SBStrUtils.__Global.SBExtractFilePath(SanPath), FDirectoryMask);
						if (_r23)
							return Result;
					}
					
					
					{
						var _r24 = SBStrUtils.__Global.PathLastComponent(SanPath);
						FileName = _r24;
					}
					
					
					{
						var _r25 = Parent.EntryWithName(FileName);
						Result = _r25;
					}
					
					if (Result != null)
					{
						
						{
							var _r26 = FReplaceMode == TSBArcReplaceMode.armAlways;
							if (_r26)
							{
								AddResult = 1;
								Parent.RemoveEntry(Result);
							}
							else
							{
								
								{
									var _r27 = FReplaceMode == TSBArcReplaceMode.armNever;
									if (_r27)
									{
										AddResult = 3;
										return Result;
									}
									else
									{
										
										{
											var _r28 = FReplaceMode == TSBArcReplaceMode.armNewer;
											if (_r28)
											{
												TElVFSEntryInformation EntryInfo3 = new TElVFSEntryInformation();
												try
												{
													
													{
														var _r29 = (FSAdapter.GetEntryInformation(SanPath, EntryInfo3) == 0);
														if (!_r29)
															throw new EElZipError(124936, "Invalid path")
																;
													}
													
													
													{
														var _r30 = Result.Attributes.ModTime >= EntryInfo3.DateModified;
														if (_r30)
														{
															AddResult = 3;
															return Result;
														}
													}
													
												}
												finally
												{
													object _r31;
													_r31 = EntryInfo3;
													SBUtils.__Global.FreeAndNil(ref _r31);
													EntryInfo3 = (TElVFSEntryInformation)_r31;
												}
												AddResult = 2;
												Parent.RemoveEntry(Result);
											}
											else
											{
												int @out = 4097;
												_.DoUserActionNeeded(4103, @"File is already in archive", Result, ref @out);
												if (@out == 4098)
													throw new EElZipFatalError(124953, "File is already in archive"
														);
												else if (@out == 4097)
												{
													AddResult = 3;
													return Result;
												}
												else if (@out == 4099)
												{
													AddResult = 1;
													Parent.RemoveEntry(Result);
												}
												else
													throw new EElZipFatalError(124945, "Invalid action requested"
														);
											}
										}
									}
								}
							}
						}
						
					}
					else
					{
						AddResult = 0;
					}
					TElVFSEntryInformation EntryInfo4 = new TElVFSEntryInformation();
					try
					{
						
						{
							var _r32 = (FSAdapter.GetEntryInformation(SanPath, EntryInfo4) == 0);
							if (!_r32)
								throw new EElZipError(124936, "Invalid path");
						}
						
						
						{
							var _r33 = Parent.AddNewEntry(FileName);
							Result = _r33;
						}
						
						
						{
							var _r34 = false;
							Result.IsDirectory = _r34;
						}
						
						Result.FileAttributesCompatibility = 0;
						
						{
							var _r36 = (byte)(EntryInfo4.Attributes & 0xFF);
							Result.Attributes.RawAttributes = _r36;
						}
						
						
						{
							var _r37 = false;
							Result.Attributes.Directory = _r37;
						}
						
						
						{
							var _r38 = EntryInfo4.DateModified;
							Result.Attributes.ModTime = _r38;
						}
						
						// FileSize is the size on disk at Add time. InternalBeginCompression
						// replaces it with the stream length when the entry is compressed.
						Result.FileSize = (ulong)EntryInfo4.Size;
					}
					finally
					{
						object _r39;
						_r39 = EntryInfo4;
						SBUtils.__Global.FreeAndNil(ref _r39);
						EntryInfo4 = (TElVFSEntryInformation)_r39;
					}
					// The file is opened only when it is compressed. SetupAddedFileEntry applies
					// the current compression and encryption settings.
					Result.InputPath = SanPath;
					_.SetupAddedFileEntry(Result);
				}
				else
					throw new EElZipError(124936, "Invalid path");
			}
			finally
			{
				// The masks are cleared only by the call that set them, so nested calls keep
				// filtering.
				if (IsMask)
				{
					FFileMask = "";
					FDirectoryMask = "";
				}
				SBUtils.__Global.ReleaseString(ref SanPath);
				SBUtils.__Global.ReleaseString(ref FileName);
			}
			return Result;
		}
		
		public TElZipArchiveDirectoryEntry Add(string Path, out short AddResult)
		{
			TElZipWriter _;
			_ = this;
			return _.Add(_.Directory, Path, out AddResult);
		}
		
		public TElZipArchiveDirectoryEntry Add(string Path)
		{
			TElZipWriter _;
			_ = this;
			return _.Add(_.Directory, Path);
		}

		public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Parent, Stream
			Stream)
		{
			TElZipWriter _;
			_ = this;
			return _.Add(Parent, Stream, "");
		}
		
		public TElZipArchiveDirectoryEntry Add(Stream Stream)
		{
			TElZipWriter _;
			_ = this;
			return _.Add(_.Directory, Stream, "");
		}
		
		/// <summary>
		/// Adds an entry whose data is read from Stream at compression time. An empty FileName
		/// gives "entry" plus the parent's entry count after adding, so a third child becomes
		/// "entry3". The time is local or UTC according to the global setting. FileSize is the
		/// whole stream length even if the stream is not at position 0; the real remaining size is
		/// measured later.
		/// </summary>
		public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Parent, Stream
			Stream, string FileName)
		{
			TElZipWriter _ = this;
			TElZipArchiveDirectoryEntry Result = Parent.AddNewEntry("entry");
			if (SBStrUtils.__Global.StringIsEmpty(FileName))
				Result.FileName = "entry" + SBStrUtils.__Global.IntToStr(Parent.EntriesCount);
			else
				Result.FileName = FileName;
			Result.IsDirectory = false;
			Result.CompressionMethod = _.CompressionAlgorithm;
			Result.FileAttributesCompatibility = 0;
			Result.Attributes.RawAttributes = 0;
			if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
				Result.Attributes.ModTime = SBUtils.__Global.DateTimeNow();
			else
				Result.Attributes.ModTime = SBUtils.__Global.DateTimeUtcNow();
			Result.FileSize = (ulong)Stream.Length;
			Result.InputStream = Stream;
			_.SetupAddedFileEntry(Result);
			return Result;
		}
		
		public TElZipArchiveDirectoryEntry Add(Stream Stream, string FileName)
		{
			TElZipWriter _;
			_ = this;
			return _.Add(_.Directory, Stream, FileName);
		}
		
		/// <summary>
		/// Uses Count bytes from StartIndex as the entry's data, held as InputData until
		/// compression. Naming and timestamps follow the stream overload, and the size is the
		/// length of the array taken.
		/// </summary>
		public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Parent, byte[] Buf,
			int StartIndex, int Count, string FileName)
		{
			TElZipWriter _ = this;
			byte[] FileBuf = SBUtils.__Global.CloneArray(Buf, StartIndex, Count);
			TElZipArchiveDirectoryEntry Result = Parent.AddNewEntry("entry");
			if (SBStrUtils.__Global.StringIsEmpty(FileName))
				Result.FileName = "entry" + SBStrUtils.__Global.IntToStr(Parent.EntriesCount);
			else
				Result.FileName = FileName;
			Result.IsDirectory = false;
			Result.CompressionMethod = _.CompressionAlgorithm;
			Result.FileAttributesCompatibility = 0;
			Result.Attributes.RawAttributes = 0;
			if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
				Result.Attributes.ModTime = SBUtils.__Global.DateTimeNow();
			else
				Result.Attributes.ModTime = SBUtils.__Global.DateTimeUtcNow();
			Result.FileSize = (ulong)((FileBuf != null) ? (FileBuf.Length) : (0));
			Result.InputData = FileBuf;
			_.SetupAddedFileEntry(Result);
			return Result;
		}
		
		public TElZipArchiveDirectoryEntry Add(byte[] Buf, int StartIndex, int Count, string
			FileName)
		{
			TElZipWriter _;
			_ = this;
			return _.Add(_.Directory, Buf, StartIndex, Count, FileName);
		}
		
		public void AddDirContents(string Path)
		{
			TElZipWriter _;
			_ = this;
			_.AddDirContents(_.Directory, Path, "*.*");
		}
		
		public void AddDirContents(TElZipArchiveDirectoryEntry Parent, string Path)
		{
			TElZipWriter _;
			_ = this;
			_.AddDirContents(Parent, Path, "*.*");
		}
		
		public void AddDirContents(string Path, string Mask)
		{
			TElZipWriter _;
			_ = this;
			_.AddDirContents(_.Directory, Path, Mask);
		}
		
		/// <summary>
		/// Adds each item in Path that matches Mask under Parent, or under the root when Parent is
		/// null, by calling Add, which recurses into folders. The path must be an existing folder,
		/// or the call throws.
		/// </summary>
		public void AddDirContents(TElZipArchiveDirectoryEntry Parent, string Path, string
			Mask)
		{
			TElZipWriter _= this;
			TElCustomFileSystemAdapter FSAdapter = _.CurrentFSAdapter();
			string SanPath = SBStrUtils.__Global.PathTrim(Path);
			try
			{
				
				{
					var _r1 = !FSAdapter.DirectoryExists(SanPath);
					if (_r1)
						throw new EElZipError(124936, "Invalid path");
				}
				
				if (Parent == null)
					Parent = _.Directory;
				TElVFSEntryInformationList Ents;
				
				{
					var _r2 = (FSAdapter.EnumDirectoryEntries(SanPath, Mask, false, out Ents) != 0);
					if (_r2)
						throw new EElZipError(124936, "Invalid path");
				}
				
				try
				{
					var cnt = Ents.Count - 1;
					int i = 0;
					if (i <= cnt)
					{
						do
						{
							_.Add(Parent, SBStrUtils.__Global.PathConcatenate(SanPath, Ents[i].FullName));
						} while (i++ != cnt);
					}
				}
				finally
				{
					object _r3;
					_r3 = Ents;
					SBUtils.__Global.FreeAndNil(ref _r3);
					Ents = (TElVFSEntryInformationList)_r3;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref SanPath);
			}
		}
		
		public TElZipArchiveDirectoryEntry MakeDir(string Path)
		{
			TElZipWriter _;
			_ = this;
			return _.MakeDir(_.Directory, Path);
		}
		
		/// <summary>
		/// Adds an empty folder entry, trimming the path and appending a backslash before AddEntry.
		/// A null Parent means the root.
		/// </summary>
		public TElZipArchiveDirectoryEntry MakeDir(TElZipArchiveDirectoryEntry Parent,
			string Path)
		{
			TElZipWriter _;
			_ = this;
			if (Parent == null)
				Parent = _.Directory;
			return Parent.AddEntry(SBStrUtils.__Global.PathTrim(Path) + "\\");
		}
		
		/// <summary>
		/// Removes every entry whose path matches Mask, with case sensitivity taken from
		/// FCaseSensitiveFilenames. i advances only when nothing was removed, because a removal
		/// shortens FArchiveEntries and moves the next entry into the same index.
		/// </summary>
		public void Remove(string Mask)
		{
			for (int i = 0; i < FArchiveEntries.Count;)
			{
				TElZipArchiveDirectoryEntry E = FArchiveEntries[i] as TElZipArchiveDirectoryEntry;
				if (SBStrUtils.__Global.PathMatchesMask(E.Path, Mask, FCaseSensitiveFilenames))
					E.Parent.RemoveEntry(E);
				else
					i++;
			}
		}
		
		/// <summary>
		/// Starts an incremental run into Destination, or back into the opened archive when
		/// Destination is null, and compresses the entries present now. Later UpdateCompression
		/// calls compress entries added since then, and EndCompression writes the central
		/// directory. If starting fails, FCompressing is cleared so the run can be started again.
		/// </summary>
		public void BeginCompression(Stream Destination)
		{
			TElZipWriter _;
			_ = this;
			if (FCompressing)
				throw new EElZipError(124955, "Invalid method sequence"
					);
			if (Destination == null)
			{
				
				{
					var _r1 = FOpened;
					if (!_r1)
						throw new EElZipFatalError(124952, "Archive is not opened"
							);
				}
				
				FSameArchive = true;
				FOutputStream = FWorkStream;
			}
			else
			{
				FSameArchive = false;
				FOutputStream = Destination;
				FOwnOutputStream = false;
			}
			try
			{
				FCompressing = true;
				_.InternalBeginCompression();
				_.InternalUpdateCompression();
			}
			catch
			{
				FCompressing = false;
				throw;
			}
		}
		
		/// <summary>
		/// Path version of BeginCompression. An empty path rewrites the opened archive. An existing
		/// file is overwritten only when the user's answer stays 4097. The file is opened
		/// exclusively and is owned by the writer.
		/// </summary>
		public void BeginCompression(string Destination)
		{
			TElZipWriter _;
			_ = this;
			int UserResult = 0;
			if (FCompressing)
				throw new EElZipError(124955, "Invalid method sequence"
					);
			TElCustomFileSystemAdapter FSAdapter = _.CurrentFSAdapter();
			if (SBStrUtils.__Global.StringIsEmpty(Destination))
				_.BeginCompression((Stream)null);
			else
			{
				FSameArchive = false;
				if (FSAdapter.FileExists(Destination))
				{
					_.DoUserActionNeeded(4100, "File already exists", null, ref UserResult);
					if (UserResult == 4098)
						throw new EElZipFatalError(124946, "File already exists"
							);
					else if (UserResult != 4097)
						throw new EElZipFatalError(124945, "Invalid action requested"
							);
				}
				int ret = FSAdapter.GetFileStream(Destination, 4u, TSBFileShareMode.ssmExclusive, ref FOutputStream);
				if (ret != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FSAdapter, ret, Destination);
				FOwnOutputStream = true;
				FCompressing = true;
				_.InternalBeginCompression();
				_.InternalUpdateCompression();
			}
		}
		
		/// <summary>
		/// Adds the sizes of files appended since the last compressed entry to the progress total,
		/// walking back from the end, and then compresses them. For [A done, B 300, C 200], it adds
		/// 500.
		/// </summary>
		public void UpdateCompression()
		{
			TElZipWriter _;
			_ = this;
			if (!FCompressing)
				throw new EElZipError(124955, "Invalid method sequence"
					);
			int cnt = 0;
			int i = FArchiveEntries.Count - 1;
			if (i >= cnt)
			{
				do
				{
					if ((FArchiveEntries[i] as TElZipArchiveDirectoryEntry).FAlreadyCompressed)
						break;
					if (!(FArchiveEntries[i] as TElZipArchiveDirectoryEntry).IsDirectory)
						FOverallTotal += (FArchiveEntries[i] as TElZipArchiveDirectoryEntry).FileSize;
				} while (i-- != cnt);
			}
			_.InternalUpdateCompression();
		}
		
		/// <summary>
		/// Compresses any remaining entries, writes the central directory and truncates the output,
		/// then closes the output if the writer opened it. Without this call after
		/// BeginCompression, the output has no central directory.
		/// </summary>
		public void EndCompression()
		{
			TElZipWriter _;
			_ = this;
			if (!FCompressing)
				throw new EElZipError(124955, "Invalid method sequence"
					);
			_.InternalUpdateCompression();
			_.InternalFinishCompression();
			if (FOwnOutputStream && !FSameArchive)
			{
				FOutputStream.Close();
				object Tmp = FOutputStream;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				FOutputStream = ((Stream)Tmp);
			}
			FOutputStream = null;
			FCompressing = false;
		}
		
		/// <summary>
		/// Compresses the whole archive into Destination in one call. A null Destination, or the
		/// stream the archive was read from, rewrites the archive in place. The caller keeps
		/// ownership of Destination.
		/// </summary>
		public virtual void Compress(Stream Destination)
		{
			TElZipWriter _ = this;
			if (SBUtils.__Global.GetTimeLen() != 1)
				SBArcBase.__Global.TickCounter();
			if (FCompressing)
				throw new EElZipError(124955, "Invalid method sequence"
					);
			if ((Destination == null) || (FWorkStream == Destination))
			{
				
				{
					var _r1 = FOpened;
					if (!_r1)
						throw new EElZipFatalError(124952, "Archive is not opened"
							);
				}
				
				FSameArchive = true;
				FOutputStream = FWorkStream;
			}
			else
			{
				FSameArchive = false;
				FOutputStream = Destination;
				FOwnOutputStream = false;
			}
			FCompressing = true;
			try
			{
				_.InternalCompress();
			}
			finally
			{
				FCompressing = false;
				FOutputStream = null;
			}
		}
		
		/// <summary>
		/// Path version of Compress. An empty path rewrites the opened archive. Otherwise the
		/// output file is closed when the run ends, whether it succeeded or not.
		/// </summary>
		public virtual void Compress(string Destination)
		{
			TElZipWriter _ = this;
			int UserResult = 0;
			if (SBUtils.__Global.GetTimeLen() != 1)
				SBArcBase.__Global.TickCounter();
			TElCustomFileSystemAdapter FSAdapter = _.CurrentFSAdapter();
			if (FCompressing)
				throw new EElZipError(124955, "Invalid method sequence"
					);
			if (SBStrUtils.__Global.StringIsEmpty(Destination))
			{
				
				{
					var _r1 = FOpened;
					if (!_r1)
						throw new EElZipFatalError(124952, "Archive is not opened"
							);
				}
				
				FSameArchive = true;
				FOutputStream = FWorkStream;
			}
			else
			{
				FSameArchive = false;
				if (FSAdapter.FileExists(Destination))
				{
					_.DoUserActionNeeded(4100, "File already exists", null, ref UserResult);
					if (UserResult == 4098)
						throw new EElZipFatalError(124946, "File already exists"
							);
					else if (UserResult != 4097)
						throw new EElZipFatalError(124945, "Invalid action requested"
							);
				}
				int ret = FSAdapter.GetFileStream(Destination, 4u, TSBFileShareMode.ssmExclusive
					, ref FOutputStream);
				if (ret != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FSAdapter, ret, Destination);
				FOwnOutputStream = true;
			}
			FCompressing = true;
			try
			{
				_.InternalCompress();
			}
			finally
			{
				FCompressing = false;
				if (!FSameArchive)
				{
					FOutputStream.Close();
					object Tmp = FOutputStream;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					FOutputStream = ((Stream)Tmp);
				}
			}
		}
		
		/// <summary>
		/// Rewrites the opened archive in place.
		/// </summary>
		public virtual void Compress()
		{
			TElZipWriter _;
			_ = this;
			_.Compress((Stream)null);
		}
		
		/// <summary>
		/// Closes the archive and then finishes any open run. For a new archive, it also clears the
		/// entry list and the remembered passwords.
		/// </summary>
		public override void Close()
		{
			TElZipWriter _ = this;
			base.Close();
			if (FCompressing)
				_.EndCompression();
			if (!FNewArchive)
				return;
			_.Directory.Clear();
			FArchiveEntries.Clear();
			FNewArchive = false;
			FLastSucceededPassword = "";
			FLastTriedPassword = "";
		}
		
		public TSBArcReplaceMode ReplaceMode
		{
			get
			{
				return FReplaceMode;
			}
			set
			{
				FReplaceMode = value;
			}
			
		}
		
		/// <summary>
		/// Read-only; it is set by CreateArchive and cleared by Close.
		/// </summary>
		public bool NewArchive
		{
			get
			{
				return FNewArchive;
			}
			
		}
		
		public uint CompressionAlgorithm
		{
			get
			{
				return GetCompressionAlgorithm();
			}
			set
			{
				SetCompressionAlgorithm(value);
			}
			
		}
		
		public uint CompressionLevel
		{
			get
			{
				return GetCompressionLevel();
			}
			set
			{
				SetCompressionLevel(value);
			}
			
		}
		
		public bool Encrypt
		{
			get
			{
				return GetEncrypt();
			}
			set
			{
				SetEncrypt(value);
			}
			
		}
		
		public bool StrongEncryption
		{
			get
			{
				return GetStrongEncryption();
			}
			set
			{
				SetStrongEncryption(value);
			}
			
		}
		
		public bool WinZipEncryption
		{
			get
			{
				return GetWinZipEncryption();
			}
			set
			{
				SetWinZipEncryption(value);
			}
			
		}
		
		public uint WinZipAesKeySize
		{
			get
			{
				return FWinZipAesKeySize;
			}
			set
			{
				FWinZipAesKeySize = value;
			}
			
		}
		
		/// <summary>
		/// Settings object that strongly encrypted entries are assigned from when they are added;
		/// it is also read when the central directory is encrypted.
		/// </summary>
		public TElZipStrongEncryptionInfo StrongEncryptionInfo
		{
			get
			{
				return FStrongEncryptionInfo;
			}
			
		}
		
		public bool UseUTF8Filenames
		{
			get
			{
				return FUseUTF8Filenames;
			}
			set
			{
				FUseUTF8Filenames = value;
			}
			
		}
		
		public string MimeType
		{
			get
			{
				TElZipWriter _;
				_ = this;
				return _.GetMimeType();
			}
			set
			{
				TElZipWriter _;
				_ = this;
				_.SetMimeType(value);
			}
			
		}
		
		/// <summary>
		/// Handlers are combined, so several can be attached; with a ref parameter, each handler
		/// sees the value left by the one before it.
		/// </summary>
		public event TSBZipCompressionStreamNeededEvent OnCompressionStreamNeeded
		{
			add
			{
				
				{
					var _r1 = (TSBZipCompressionStreamNeededEvent)Delegate.Combine(FOnCompressionStreamNeeded, value);
					FOnCompressionStreamNeeded = _r1;
				}
				
			}
			remove
			{
				
				{
					var _r2 = (TSBZipCompressionStreamNeededEvent)Delegate.Remove(FOnCompressionStreamNeeded, value);
					FOnCompressionStreamNeeded = _r2;
				}
				
			}
			
		}
		
		public event TSBZipCompressionStartEvent OnCompressionStart
		{
			add
			{
				
				{
					var _r1 = (TSBZipCompressionStartEvent)Delegate.Combine(FOnCompressionStart, value);
					FOnCompressionStart = _r1;
				}
				
			}
			remove
			{
				
				{
					var _r2 = (TSBZipCompressionStartEvent)Delegate.Remove(FOnCompressionStart, value);
					FOnCompressionStart = _r2;
				}
				
			}
			
		}
		
		public event TSBZipCompressionFinishedEvent OnCompressionFinished
		{
			add
			{
				
				{
					var _r1 = (TSBZipCompressionFinishedEvent)Delegate.Combine(FOnCompressionFinished, value);
					FOnCompressionFinished = _r1;
				}
				
			}
			remove
			{
				
				{
					var _r2 = (TSBZipCompressionFinishedEvent)Delegate.Remove(FOnCompressionFinished, value);
					FOnCompressionFinished = _r2;
				}
				
			}
			
		}
		
		public event TSBZIPGetStubStreamEvent OnGetStubStream
		{
			add
			{
				
				{
					var _r1 = (TSBZIPGetStubStreamEvent)Delegate.Combine(FOnGetStubStream, value);
					FOnGetStubStream = _r1;
				}
				
			}
			remove
			{
				
				{
					var _r2 = (TSBZIPGetStubStreamEvent)Delegate.Remove(FOnGetStubStream, value);
					FOnGetStubStream = _r2;
				}
				
			}
			
		}
		/// <summary>
		/// Returns the shared metaclass, through which writers can be created by type.
		/// </summary>
		public override TElBaseArchive.MetaClass GetMetaClass() { return TElZipWriter.MetaClass.fInstance; } 

		/// <summary>
		/// Factory type for TElZipWriter. The static constructor creates its single shared
		/// instance.
		/// </summary>
		public new class MetaClass : TElZipReader.MetaClass
		{
			internal static readonly TElZipWriter.MetaClass fInstance;

			public MetaClass() {}

			public static MetaClass Instance { get { return fInstance; } } 
			public override Type ActualType { get { return typeof(TElZipWriter); } } 
			static MetaClass()
			{
				fInstance = new TElZipWriter.MetaClass();
			}
			public override object @new(TSBComponentBase AOwner)
			{
				return new TElZipWriter(AOwner);
			}

			public object @new()
			{
				return new TElZipWriter();
			}

		}
	}
}
