using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using SBPGPUtils;
using SBStreams;
using SBUtils;

namespace SBPGPSFX {
	internal partial struct TImageDosHeader {
		/// <summary>
		/// Save writes these fields in declaration order as 64 bytes: fourteen ushorts (28), four
		/// reserved words (8), the two OEM words (4), ten reserved words (20) and the 4-byte
		/// _lfanew, which matches Size.
		/// </summary>
		public ushort e_magic;                                      // Magic number
		public ushort e_cblp;                                       // Bytes on last page of file
		public ushort e_cp;                                         // Pages in file
		public ushort e_crlc;                                       // Relocations
		public ushort e_cparhdr;                                    // Size of header in paragraphs
		public ushort e_minalloc;                                   // Minimum extra paragraphs needed
		public ushort e_maxalloc;                                   // Maximum extra paragraphs needed
		public ushort e_ss;                                         // Initial (relative) SS value
		public ushort e_sp;                                         // Initial SP value
		public ushort e_csum;                                       // Checksum
		public ushort e_ip;                                         // Initial IP value
		public ushort e_cs;                                         // Initial (relative) CS value
		public ushort e_lfarlc;                                     // File address of relocation table
		public ushort e_ovno;                                       // Overlay number
		public ushort[] e_res;                                      // Reserved words

		public ushort e_oemid;                                      // OEM identifier (for e_oeminfo)
		public ushort e_oeminfo;                                    // OEM information; e_oemid specific
		public ushort[] e_res2;                                     // Reserved words

		/// <summary>
		/// Offset in the file of the NT headers; Execute copies the bytes between the end of this
		/// 64-byte header and this offset unchanged.
		/// </summary>
		public uint _lfanew;
		public static int Size = 64;

		/// <summary>
		/// Writes each field as a separate BitConverter buffer, so the stream gets the host's byte
		/// order; e_res must hold at least 4 entries and e_res2 at least 10, or the indexing loops
		/// throw.
		/// </summary>
		public void Save(Stream Stream) {
			byte[] Buffer = null;

			try {
				Buffer = BitConverter.GetBytes(e_magic);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_cblp);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_cp);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_crlc);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_cparhdr);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_minalloc);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_maxalloc);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_ss);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_sp);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_csum);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_ip);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_cs);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_lfarlc);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_ovno);
				Stream.Write(Buffer, 0, Buffer.Length);
				for (int I_ = 0, C_ = 3; I_ <= C_; I_++) {
					Buffer = BitConverter.GetBytes(e_res[I_]);
					Stream.Write(Buffer, 0, Buffer.Length);
				}
				Buffer = BitConverter.GetBytes(e_oemid);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(e_oeminfo);
				Stream.Write(Buffer, 0, Buffer.Length);
				for (int I_ = 0, C_ = 9; I_ <= C_; I_++) {
					Buffer = BitConverter.GetBytes(e_res2[I_]);
					Stream.Write(Buffer, 0, Buffer.Length);
				}
				Buffer = BitConverter.GetBytes(_lfanew);
				Stream.Write(Buffer, 0, Buffer.Length);
			}
			finally {
				Buffer = null;
			}
		}
	}

	/// <summary>
	/// The 20-byte COFF file header that sits right after the 4-byte PE signature; Load and Save
	/// use fixed offsets into a caller's buffer, which must hold StartIndex + 20 bytes.
	/// </summary>
	internal struct TImageFileHeader {
		public ushort Machine;
		/// <summary>
		/// Execute raises this by one to count the added section.
		/// </summary>
		public ushort NumberOfSections;
		public uint TimeDateStamp;
		public uint PointerToSymbolTable;
		public uint NumberOfSymbols;
		public ushort SizeOfOptionalHeader;
		public ushort Characteristics;
		public static int Size = 20;

		public void Load(byte[] Buffer, int StartIndex) {
			Machine = BitConverter.ToUInt16(Buffer, StartIndex);
			NumberOfSections = BitConverter.ToUInt16(Buffer, StartIndex + 2);
			TimeDateStamp = BitConverter.ToUInt32(Buffer, StartIndex + 4);
			PointerToSymbolTable = BitConverter.ToUInt32(Buffer, StartIndex + 8);
			NumberOfSymbols = BitConverter.ToUInt32(Buffer, StartIndex + 12);
			SizeOfOptionalHeader = BitConverter.ToUInt16(Buffer, StartIndex + 16);
			Characteristics = BitConverter.ToUInt16(Buffer, StartIndex + 18);
		}

		public void Save(byte[] Buffer, int StartIndex) {
			byte[] Tmp = null;

			try {
				Tmp = BitConverter.GetBytes(Machine);
				System.Buffer.BlockCopy(Tmp, 0, Buffer, StartIndex, 2);
				Tmp = BitConverter.GetBytes(NumberOfSections);
				System.Buffer.BlockCopy(Tmp, 0, Buffer, StartIndex + 2, 2);
				Tmp = BitConverter.GetBytes(TimeDateStamp);
				System.Buffer.BlockCopy(Tmp, 0, Buffer, StartIndex + 4, 4);
				Tmp = BitConverter.GetBytes(PointerToSymbolTable);
				System.Buffer.BlockCopy(Tmp, 0, Buffer, StartIndex + 8, 4);
				Tmp = BitConverter.GetBytes(NumberOfSymbols);
				System.Buffer.BlockCopy(Tmp, 0, Buffer, StartIndex + 12, 4);
				Tmp = BitConverter.GetBytes(SizeOfOptionalHeader);
				System.Buffer.BlockCopy(Tmp, 0, Buffer, StartIndex + 16, 2);
				Tmp = BitConverter.GetBytes(Characteristics);
				System.Buffer.BlockCopy(Tmp, 0, Buffer, StartIndex + 18, 2);
			}
			finally {
				Tmp = null;
			}
		}
	}

	/// <summary>
	/// One 8-byte entry (address, size) of the optional header's directory table.
	/// </summary>
	internal struct TImageDataDirectory {
		public uint VirtualAddress;
		public uint TableSize;
		public static int Size = 8;

		public void Load(byte[] Buffer, int StartIndex) {
			VirtualAddress = BitConverter.ToUInt32(Buffer, StartIndex);
			TableSize = BitConverter.ToUInt32(Buffer, StartIndex + 4);
		}

		public void Save(byte[] Buffer, int StartIndex) {
			byte[] Tmp = null;

			try {
				Tmp = BitConverter.GetBytes(VirtualAddress);
				System.Buffer.BlockCopy(Tmp, 0, Buffer, StartIndex, 4);
				Tmp = BitConverter.GetBytes(TableSize);
				System.Buffer.BlockCopy(Tmp, 0, Buffer, StartIndex + 4, 4);
			}
			finally {
				Tmp = null;
			}
		}
	}

	internal partial struct TImageOptionalHeader {
		/// <summary>
		/// Load reads 96 fixed bytes and then a table of 16 directories at 8 bytes each, so 96 +
		/// 128 = 224, which matches Size.
		/// </summary>
		public ushort Magic;
		public byte MajorLinkerVersion;
		public byte MinorLinkerVersion;
		public uint SizeOfCode;
		public uint SizeOfInitializedData;
		public uint SizeOfUninitializedData;
		public uint AddressOfEntryPoint;
		public uint BaseOfCode;
		public uint BaseOfData;
		public uint ImageBase;
		public uint SectionAlignment;
		public uint FileAlignment;
		public ushort MajorOperatingSystemVersion;
		public ushort MinorOperatingSystemVersion;
		public ushort MajorImageVersion;
		public ushort MinorImageVersion;
		public ushort MajorSubsystemVersion;
		public ushort MinorSubsystemVersion;
		public uint Win32VersionValue;
		public uint SizeOfImage;
		public uint SizeOfHeaders;
		public uint CheckSum;
		public ushort Subsystem;
		public ushort DllCharacteristics;
		public uint SizeOfStackReserve;
		public uint SizeOfStackCommit;
		public uint SizeOfHeapReserve;
		public uint SizeOfHeapCommit;
		public uint LoaderFlags;
		public uint NumberOfRvaAndSizes;
		public TImageDataDirectory[] DataDirectory;
		public static int Size = 224;

		/// <summary>
		/// Always allocates 16 directory entries, whatever NumberOfRvaAndSizes says, so the buffer
		/// must hold StartIndex + 224 bytes.
		/// </summary>
		public void Load(byte[] Buffer, int StartIndex) {
			Magic = BitConverter.ToUInt16(Buffer, StartIndex);
			MajorLinkerVersion = Buffer[StartIndex + 2];
			MinorLinkerVersion = Buffer[StartIndex + 3];
			SizeOfCode = BitConverter.ToUInt32(Buffer, StartIndex + 4);
			SizeOfInitializedData = BitConverter.ToUInt32(Buffer, StartIndex + 8);
			SizeOfUninitializedData = BitConverter.ToUInt32(Buffer, StartIndex + 12);
			AddressOfEntryPoint = BitConverter.ToUInt32(Buffer, StartIndex + 16);
			BaseOfCode = BitConverter.ToUInt32(Buffer, StartIndex + 20);
			BaseOfData = BitConverter.ToUInt32(Buffer, StartIndex + 24);
			ImageBase = BitConverter.ToUInt32(Buffer, StartIndex + 28);
			SectionAlignment = BitConverter.ToUInt32(Buffer, StartIndex + 32);
			FileAlignment = BitConverter.ToUInt32(Buffer, StartIndex + 36);
			MajorOperatingSystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 40);
			MinorOperatingSystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 42);
			MajorImageVersion = BitConverter.ToUInt16(Buffer, StartIndex + 44);
			MinorImageVersion = BitConverter.ToUInt16(Buffer, StartIndex + 46);
			MajorSubsystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 48);
			MinorSubsystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 50);
			Win32VersionValue = BitConverter.ToUInt32(Buffer, StartIndex + 52);
			SizeOfImage = BitConverter.ToUInt32(Buffer, StartIndex + 56);
			SizeOfHeaders = BitConverter.ToUInt32(Buffer, StartIndex + 60);
			CheckSum = BitConverter.ToUInt32(Buffer, StartIndex + 64);
			Subsystem = BitConverter.ToUInt16(Buffer, StartIndex + 68);
			DllCharacteristics = BitConverter.ToUInt16(Buffer, StartIndex + 70);
			SizeOfStackReserve = BitConverter.ToUInt32(Buffer, StartIndex + 72);
			SizeOfStackCommit = BitConverter.ToUInt32(Buffer, StartIndex + 76);
			SizeOfHeapReserve = BitConverter.ToUInt32(Buffer, StartIndex + 80);
			SizeOfHeapCommit = BitConverter.ToUInt32(Buffer, StartIndex + 84);
			LoaderFlags = BitConverter.ToUInt32(Buffer, StartIndex + 88);
			NumberOfRvaAndSizes = BitConverter.ToUInt32(Buffer, StartIndex + 92);

			DataDirectory = new TImageDataDirectory[16];
			for (int I_ = 0, C_ = 15; I_ <= C_; I_++) {
				DataDirectory[I_].Load(Buffer, StartIndex + 96 + (I_) * (TImageDataDirectory.Size));
			}
		}
	}

	/// <summary>
	/// Signature (4) + file header (20) + optional header (224) = 248 bytes, the size Load reads
	/// and Save writes.
	/// </summary>
	internal struct TImageNtHeaders {
		public uint Signature;
		public TImageFileHeader FileHeader;
		public TImageOptionalHeader OptionalHeader;
		public static int Size = 248;

		public void Load(Stream Stream) {
			byte[] Buffer = null;

			try {
				SBUtils.__Global.SetLength(ref Buffer, Size);
				// Offsets below are fixed: signature at 0, file header at 4, optional header at 4
				// + 20 = 24.
				int Count = Stream.Read(Buffer, 0, Size);
				Signature = BitConverter.ToUInt32(Buffer, 0);
				FileHeader.Load(Buffer, 4);
				OptionalHeader.Load(Buffer, 4 + TImageFileHeader.Size);
			}
			finally {
				Buffer = null;
			}
		}

		public void Save(Stream Stream) {
			byte[] Buffer = null;

			try {
				Buffer = BitConverter.GetBytes(Signature);
				Stream.Write(Buffer, 0, Buffer.Length);
				// The signature has already been written separately, so this buffer holds only the
				// remaining 244 bytes.
				SBUtils.__Global.SetLength(ref Buffer, TImageFileHeader.Size + TImageOptionalHeader.Size);
				FileHeader.Save(Buffer, 0);
				OptionalHeader.Save(Buffer, TImageFileHeader.Size);
				Stream.Write(Buffer, 0, Buffer.Length);
			}
			finally {
				Buffer = null;
			}
		}
	}

	/// <summary>
	/// Holds the section's in-memory size; Update sets it to the raw size rounded up to
	/// SectionAlignment.
	/// </summary>
	internal struct TImageSectionHeaderMisc {
		public uint VirtualSize;
		public static int Size = 4;

		public void Load(byte[] Buffer, int StartIndex) {
			VirtualSize = BitConverter.ToUInt32(Buffer, StartIndex);
		}

		public void Save(byte[] Buffer, int StartIndex) {
			byte[] Tmp = null;

			try {
				Tmp = BitConverter.GetBytes(VirtualSize);
				System.Buffer.BlockCopy(Tmp, 0, Buffer, StartIndex, 4);
			}
			finally {
				Tmp = null;
			}
		}
	}

	/// <summary>
	/// Name is a reference field that Load copies into without allocating, so callers must assign
	/// an 8-byte array first, as the constructor and Execute do.
	/// </summary>
	internal struct TImageSectionHeader {
		public byte[] Name;
		public TImageSectionHeaderMisc Misc;
		public uint VirtualAddress;
		public uint SizeOfRawData;
		public uint PointerToRawData;
		public uint PointerToRelocations;
		public uint PointerToLinenumbers;
		public ushort NumberOfRelocations;
		public ushort NumberOfLineNumbers;
		public uint Characteristics;
		public static int Size = 40;

		public void Load(Stream Stream) {
			byte[] Buffer = null;

			try {
				SBUtils.__Global.SetLength(ref Buffer, Size);
				int Count = Stream.Read(Buffer, 0, Size);
				// Layout: name 0-7, virtual size 8, address 12, raw size 16, raw pointer 20, then
				// relocation and line-number fields up to the 4-byte characteristics at 36.
				System.Buffer.BlockCopy(Buffer, 0, Name, 0, 8);
				Misc.Load(Buffer, 8);
				VirtualAddress = BitConverter.ToUInt32(Buffer, 12);
				SizeOfRawData = BitConverter.ToUInt32(Buffer, 16);
				PointerToRawData = BitConverter.ToUInt32(Buffer, 20);
				PointerToRelocations = BitConverter.ToUInt32(Buffer, 24);
				PointerToLinenumbers = BitConverter.ToUInt32(Buffer, 28);
				NumberOfRelocations = BitConverter.ToUInt16(Buffer, 32);
				NumberOfLineNumbers = BitConverter.ToUInt16(Buffer, 34);
				Characteristics = BitConverter.ToUInt32(Buffer, 36);
			}
			finally {
				Buffer = null;
			}
		}

		public void Save(Stream Stream) {
			byte[] Buffer = null;

			try {
				// Name and Misc share one 12-byte buffer; the other seven fields follow as
				// 4+4+4+4+4+2+2+4 = 28 bytes, giving 40 in all.
				SBUtils.__Global.SetLength(ref Buffer, 8 + TImageSectionHeaderMisc.Size);
				System.Buffer.BlockCopy(Name, 0, Buffer, 0, 8);
				Misc.Save(Buffer, 8);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(VirtualAddress);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(SizeOfRawData);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(PointerToRawData);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(PointerToRelocations);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(PointerToLinenumbers);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(NumberOfRelocations);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(NumberOfLineNumbers);
				Stream.Write(Buffer, 0, Buffer.Length);
				Buffer = BitConverter.GetBytes(Characteristics);
				Stream.Write(Buffer, 0, Buffer.Length);
			}
			finally {
				Buffer = null;
			}
		}
	}


	[ComVisible(true)]
	public class TElPGPSFXMaker : TSBDisposableBase {
		/// <summary>
		/// Sticky: once a progress handler sets it, Execute and Update return at once on every
		/// later call, since nothing resets it.
		/// </summary>
		internal bool FCancelled = false;
		internal string FCopyright;
		/// <summary>
		/// Output offset of the 8-byte length placeholder that Update overwrites.
		/// </summary>
		internal long FDataStartPosition;
		internal TImageNtHeaders FHeader;
		/// <summary>
		/// Output offsets recorded during Execute so Update can seek back and rewrite the NT
		/// headers, the new section header and the start of the new section.
		/// </summary>
		internal long FHeaderPosition;
		internal Stream FOutput;
		internal TImageSectionHeader FSectionHeader;
		internal long FSectionHeaderPosition;
		internal long FSectionStartPosition;
		internal Stream FStub;
		internal string FTitle;
		internal TSBProgressEvent FOnProgress;

		/// <summary>
		/// Rounds Value up to the next multiple of AlignTo, for example Align(1000, 512) = (1511 /
		/// 512) * 512 = 1024, while Align(1024, 512) stays 1024; an AlignTo of zero throws
		/// DivideByZeroException.
		/// </summary>
		internal uint Align(uint Value, uint AlignTo) {
			return ((Value + AlignTo - 1) / AlignTo) * AlignTo;
		}

		internal void WriteData(Stream Stream) {
			byte[] Tmp = null;
			string TmpTitle, TmpCopyright;

			byte TmpLen;

			try {
				// Fixed default texts are used only when both strings are null or empty; if just
				// one is set, the other is written as a zero count with no bytes.
				if ((FTitle == null || FTitle.Length == 0) && (FCopyright == null || FCopyright.Length == 0)) {
					TmpTitle = "SecureBlackbox OpenPGP Self-Extractable file";
					TmpCopyright = "Copyright (c) 2016 Contoso Ltd.";
				}
				else {
					TmpTitle = FTitle;
					TmpCopyright = FCopyright;
				}
				// The byte cast relies on the setters capping each string at 255 characters.
				TmpLen = (byte)(TmpTitle == null ? 0 : TmpTitle.Length);
				FOutput.WriteByte(TmpLen);
				if (TmpLen > 0) {
					Tmp = Encoding.Unicode.GetBytes(TmpTitle);
					FOutput.Write(Tmp, 0, Tmp.Length);
				}

				TmpLen = (byte)(TmpCopyright == null ? 0 : TmpCopyright.Length);
				FOutput.WriteByte(TmpLen);
				if (TmpLen > 0) {
					Tmp = Encoding.Unicode.GetBytes(TmpCopyright);
					FOutput.Write(Tmp, 0, Tmp.Length);
				}
			}
			finally {
				Tmp = null;
			}
		}

		/// <summary>
		/// The 255-character cap matches the one-byte length prefix that WriteData writes; null is
		/// accepted and written as length zero.
		/// </summary>
		internal void SetCopyright(string Value) {
			if ((Value == null ? 0 : Value.Length) > 255) {
				throw new EElPGPSFXMakerError(13562, "Copyright could not be more than 255 characters length");
			}
			FCopyright = Value;
		}

		internal void SetTitle(string Value) {
			if ((Value == null ? 0 : Value.Length) > 255) {
				throw new EElPGPSFXMakerError(13561, "Title could not be more than 255 characters length");
			}
			FTitle = Value;
		}

		/// <summary>
		/// Passes FCancelled by reference so a handler can set it, then returns it; with no handler
		/// it simply returns the current flag.
		/// </summary>
		protected virtual bool DoProgress(long Total, long Current) {
			if (FOnProgress != null) {
				FOnProgress(this, Total, Current, ref FCancelled);
			}

			return FCancelled;
		}

		public TElPGPSFXMaker(Stream AStub, Stream AOutput) : base() {
			FStub = AStub;
			FOutput = AOutput;

			FHeader = new TImageNtHeaders();
			FSectionHeader = new TImageSectionHeader();
			FSectionHeader.Name = new byte[8];
			// Fixes the name and characteristics of the added section here; its address, raw
			// pointer and sizes are filled in by Execute and Update.
			SBUtils.__Global.SBMove(__Global.SectionName, 0, FSectionHeader.Name, 0, 8);
			FSectionHeader.Characteristics = 0x4C000000;
		}

		/// <summary>
		/// Returns false if cancelled before or during the run and true once the new section's
		/// prologue is written; the stub is read from its current position, which is taken as the
		/// start of the executable.
		/// </summary>
		public bool Execute() {
			byte[] Tmp = null;
			TImageSectionHeader Header = default(TImageSectionHeader);
			bool Result = false;
			if (FCancelled) {
				return Result;
			}

			if (FStub == null) {
				throw new EElPGPSFXMakerError(13553, "No stub stream specified");
			}

			try {
				long StreamSize = FStub.Position;
				// Progress total is the stub bytes left from the current position; ProcessedSize
				// counts the stub bytes consumed so far.
				long FullSize = FStub.Length - StreamSize;
				long ProcessedSize = 0;
				FCancelled = DoProgress(FullSize, ProcessedSize);
				if (FCancelled) {
					return Result;
				}

				// EXE stub
				// IMAGE_DOS_HEADER
				TImageDosHeader DosHeader = new TImageDosHeader();
				DosHeader.Load(FStub);
				ProcessedSize += TImageDosHeader.Size;
				if (DosHeader.e_magic != 0x5A4D) {
					throw new EElPGPSFXMakerError(13554, "Invalid DOS signature value: 0x{0:X4} (expected 'MZ' - $5A4D)", DosHeader.e_magic);
				}

				DosHeader.Save(FOutput);
				FCancelled = DoProgress(FullSize, ProcessedSize);
				if (FCancelled) {
					return Result;
				}

				// Size of the DOS stub program between the 64-byte DOS header and the NT headers;
				// it is copied through unchanged.
				uint Tmp_ = DosHeader._lfanew - (uint)(TImageDosHeader.Size);
				int Count = 0;
				if (Tmp_ > 0) {
					SBUtils.__Global.SetLength(ref Tmp, (int)Tmp_);
					Count = FStub.Read(Tmp, 0, (int)Tmp_);
					FOutput.Write(Tmp, 0, (int)Tmp_);
				}
				ProcessedSize += Tmp_;
				FCancelled = DoProgress(FullSize, ProcessedSize);
				if (FCancelled) {
					return Result;
				}

				FHeader.Load(FStub);
				ProcessedSize += TImageNtHeaders.Size;
				// Check identifier

				if (FHeader.Signature != 0x00004550) {
					throw new EElPGPSFXMakerError(13555, "Invalid PE signature value: 0x{0:X8} (expected 'PE\\0\\0' - $00004550)", (int)FHeader.Signature);
				}

				if (FHeader.FileHeader.Machine != 0x014C) {
					throw new EElPGPSFXMakerError(13556, "Invalid machine specifier: 0x{0:X4} (expected x86 - $014C)", FHeader.FileHeader.Machine);
				}

				// Bit 0x0002 must be set and bits 0x1000 and 0x2000 must be clear, as the error
				// message describes.
				if ((FHeader.FileHeader.Characteristics & 0x0002) == 0 || (FHeader.FileHeader.Characteristics & 0x1000) != 0 || (FHeader.FileHeader.Characteristics & 0x2000) != 0) {
					throw new EElPGPSFXMakerError(13557, "Invalid characteristics: 0x{0:X4} (either EXE bit is not set or DLL or driver bits are set)", FHeader.FileHeader.Characteristics);
				}

				if (FHeader.OptionalHeader.Magic != 0x010B) {
					throw new EElPGPSFXMakerError(13558, "Invalid optional signature value: 0x{0:X4} (expected PE32 - $010B)", FHeader.OptionalHeader.Magic);
				}

				if (FHeader.OptionalHeader.Subsystem != 2 && FHeader.OptionalHeader.Subsystem != 3) {
					throw new EElPGPSFXMakerError(13559, "Invalid subsystem specifier: 0x{0:X4} (expected Win32 GUI = 2 or Win32 Console = 3)", FHeader.OptionalHeader.Subsystem);
				}

				// The check guarantees that the section loop below runs at least once, so Header
				// holds the real last section when the new section's address is derived from it.
				if (FHeader.FileHeader.NumberOfSections == 0) {
					throw new EElPGPSFXMakerError(13560, "There must be at least one section defined");
				}

				FHeader.FileHeader.TimeDateStamp = SBPGPUtils.__Global.DateTimeToTimestamp(SBUtils.__Global.UTCNow());
				// Calculating the checksum is expensive and does not actually provide any valuable information,
				// so we simply set it to 0 here.
				FHeader.OptionalHeader.CheckSum = 0;
				// Keeps the stub's original count for the copy loop before the header value is
				// raised to include the new section.
				int NumberOfSections = FHeader.FileHeader.NumberOfSections;
				FHeader.FileHeader.NumberOfSections++;

				uint OldSizeOfHeaders = FHeader.OptionalHeader.SizeOfHeaders;
				// Free bytes left in the old header area after the existing section table; for
				// SizeOfHeaders 1024, _lfanew 128 and 4 sections this gives 1024 - 128 - 248 - 160
				// = 488.
				uint PadLen = OldSizeOfHeaders - DosHeader._lfanew - (uint)(TImageNtHeaders.Size) - (uint)(NumberOfSections * TImageSectionHeader.Size);
				// If fewer than 40 bytes are free, the new 40-byte header does not fit, so the
				// header area is grown: with _lfanew 128 and 4 sections after the increment, the
				// table ends at 128 + 248 + 160 = 536, aligned to 1024 for a FileAlignment of 512.
				bool ExpandHeader = PadLen < TImageSectionHeader.Size;
				if (ExpandHeader) {
					PadLen = DosHeader._lfanew + (uint)(TImageNtHeaders.Size) + (uint)(FHeader.FileHeader.NumberOfSections * TImageSectionHeader.Size);
					FHeader.OptionalHeader.SizeOfHeaders = (uint)(Align(PadLen, FHeader.OptionalHeader.FileAlignment));
				}

				// The NT headers are written now with the new section count and header size;
				// Update rewrites them here once SizeOfImage is known.
				FHeaderPosition = FOutput.Position;
				FHeader.Save(FOutput);
				FCancelled = DoProgress(FullSize, ProcessedSize);
				if (FCancelled) {
					return Result;
				}

				uint LastRawData = 0;
				uint LastRawDataSize = 0;
				int TempIndex_ = NumberOfSections - 1;

				for (int I_ = 0, C_ = TempIndex_; I_ <= C_; I_++) {
					Header = new TImageSectionHeader();
					Header.Name = new byte[8];
					Header.Load(FStub);

					ProcessedSize += TImageSectionHeader.Size;

					// When the header area grows, each section's raw data pointer is moved: the
					// first to the new end of headers, later ones to the aligned end of the
					// previous section's raw data.
					if (ExpandHeader) {
						if (I_ == 0) {
							Header.PointerToRawData = FHeader.OptionalHeader.SizeOfHeaders;
						}
						else {
							Header.PointerToRawData = (uint)(Align(LastRawData + LastRawDataSize, FHeader.OptionalHeader.FileAlignment));
						}
					}

					// Tracks the last section so the new section's raw data can be placed after
					// it.
					LastRawData = Header.PointerToRawData;
					LastRawDataSize = Header.SizeOfRawData;

					Header.Save(FOutput);
					FCancelled = DoProgress(FullSize, ProcessedSize);
					if (FCancelled) {
						return Result;
					}
				}

				// Add new section header
				FSectionHeaderPosition = FOutput.Position;
				// The new section starts at the aligned end of the last stub section, for example
				// VirtualAddress 0x3000 with VirtualSize 0x1200 and SectionAlignment 0x1000 gives
				// 0x5000.
				FSectionHeader.VirtualAddress = (uint)(Align(Header.VirtualAddress + Header.Misc.VirtualSize, FHeader.OptionalHeader.SectionAlignment));
				FSectionHeader.PointerToRawData = (uint)(Align(LastRawData + LastRawDataSize, FHeader.OptionalHeader.FileAlignment));
				FSectionHeader.Save(FOutput);
				// Skips the rest of the stub's old header area, such as its padding, since fresh
				// padding is written below; this needs a seekable stub.
				if (ProcessedSize < OldSizeOfHeaders) {
					FStub.Seek(OldSizeOfHeaders - ProcessedSize, SeekOrigin.Current);
				}

				// Without growth the new header used 40 of the free bytes (488 becomes 448); with
				// growth PadLen held the end of the section table, so the fill runs from there to
				// the new SizeOfHeaders (1024 - 536 = 488).
				if (!ExpandHeader) {
					PadLen -= (uint)TImageSectionHeader.Size;
				}
				else {
					PadLen = FHeader.OptionalHeader.SizeOfHeaders - PadLen;
				}
				if (PadLen > 0) {
					SBUtils.__Global.SetLength(ref Tmp, (int)PadLen);
					Array.Clear(Tmp, 0, Tmp.Length);
					FOutput.Write(Tmp, 0, (int)PadLen);
				} // Fill padding with empty space
				// Copies all remaining stub bytes, that is the sections' raw data, right after the
				// header area.
				SBStreams.__Global.CopyStream(FStub, FOutput, FStub.Length - FStub.Position);

				FSectionStartPosition = FOutput.Position;
				FOutput.Write(__Global.SectionMagic, 0, __Global.SectionMagic.Length);
				WriteData(FOutput);
				FDataStartPosition = FOutput.Position;
				SBUtils.__Global.SetLength(ref Tmp, 8);
				Array.Clear(Tmp, 0, Tmp.Length);
				FOutput.Write(Tmp, 0, Tmp.Length);
				Result = true;
			}
			finally {
				Tmp = null;
			}

			return Result;
		}

		/// <summary>
		/// Must run after a successful Execute once the payload has been written, since everything
		/// from FSectionStartPosition to the current output position is counted as the new section;
		/// it leaves the output position at the end of the rewritten NT headers.
		/// </summary>
		public void Update() {
			byte[] Tmp = null;

			if (FCancelled) {
				return;
			}

			try {
				// Adjust section header
				uint ExeLen, Pad;
				ExeLen = (uint)(FOutput.Position - FSectionStartPosition);
				// Rounds the section up to FileAlignment with zero bytes, for example 1300 bytes
				// with an alignment of 512 becomes 1536 and gets 236 padding bytes.
				FSectionHeader.SizeOfRawData = Align(ExeLen, FHeader.OptionalHeader.FileAlignment);
				if (ExeLen < FSectionHeader.SizeOfRawData) {
					Pad = FSectionHeader.SizeOfRawData - ExeLen;
					SBUtils.__Global.SetLength(ref Tmp, (int)Pad);
					Array.Clear(Tmp, 0, (int)Pad);
					FOutput.Write(Tmp, 0, (int)Pad);
				}

				FSectionHeader.Misc.VirtualSize = Align(FSectionHeader.SizeOfRawData, FHeader.OptionalHeader.SectionAlignment);
				// Write actual data length
				long DataLen = (FSectionStartPosition + (long)ExeLen) - FDataStartPosition - 8;
				FOutput.Position = FDataStartPosition;
				Tmp = BitConverter.GetBytes(DataLen);
				FOutput.Write(Tmp, 0, Tmp.Length);

				// Update size of image in PE header
				FOutput.Position = FSectionHeaderPosition;
				FSectionHeader.Save(FOutput);
				// SizeOfImage is set after VirtualSize is known, and the NT headers are rewritten
				// last, at the position saved by Execute.
				FHeader.OptionalHeader.SizeOfImage = FSectionHeader.VirtualAddress + FSectionHeader.Misc.VirtualSize;
				FOutput.Position = FHeaderPosition;
				FHeader.Save(FOutput);
			}
			finally {
				Tmp = null;
			}
		}

		public string Copyright {
			get {
				return FCopyright;
			}

			set {
				SetCopyright(value);
			}
		}

		public string Title {
			get {
				return FTitle;
			}

			set {
				SetTitle(value);
			}
		}

		/// <summary>
		/// Handlers are combined into one delegate that DoProgress calls with the total and
		/// processed byte counts.
		/// </summary>
		public event TSBProgressEvent OnProgress {
			add {
				FOnProgress = (TSBProgressEvent)(Delegate.Combine(FOnProgress, value));
			}

			remove {
				FOnProgress = (TSBProgressEvent)(Delegate.Remove(FOnProgress, value));
			}
		}
	}
}
