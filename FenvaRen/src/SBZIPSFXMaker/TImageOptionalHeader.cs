namespace SBZIPSFXMaker
{
	using System;
	
	internal partial struct TImageOptionalHeader
	{
		
		// === Class Variable Declarations ===
		
		public ushort Magic;
		
		// === Class Variable Declarations ===
		
		public byte MajorLinkerVersion;
		
		// === Class Variable Declarations ===
		
		public byte MinorLinkerVersion;
		
		// === Class Variable Declarations ===
		
		public uint SizeOfCode;
		
		// === Class Variable Declarations ===
		
		public uint SizeOfInitializedData;
		
		// === Class Variable Declarations ===
		
		public uint SizeOfUninitializedData;
		
		// === Class Variable Declarations ===
		
		public uint AddressOfEntryPoint;
		
		// === Class Variable Declarations ===
		
		public uint BaseOfCode;
		
		// === Class Variable Declarations ===
		
		public uint BaseOfData;
		
		// === Class Variable Declarations ===
		
		public uint ImageBase;
		
		// === Class Variable Declarations ===
		
		public uint SectionAlignment;
		
		// === Class Variable Declarations ===
		
		public uint FileAlignment;
		
		// === Class Variable Declarations ===
		
		public ushort MajorOperatingSystemVersion;
		
		// === Class Variable Declarations ===
		
		public ushort MinorOperatingSystemVersion;
		
		// === Class Variable Declarations ===
		
		public ushort MajorImageVersion;
		
		// === Class Variable Declarations ===
		
		public ushort MinorImageVersion;
		
		// === Class Variable Declarations ===
		
		public ushort MajorSubsystemVersion;
		
		// === Class Variable Declarations ===
		
		public ushort MinorSubsystemVersion;
		
		// === Class Variable Declarations ===
		
		public uint Win32VersionValue;
		
		// === Class Variable Declarations ===
		
		public uint SizeOfImage;
		
		// === Class Variable Declarations ===
		
		public uint SizeOfHeaders;
		
		// === Class Variable Declarations ===
		
		public uint CheckSum;
		
		// === Class Variable Declarations ===
		
		public ushort Subsystem;
		
		// === Class Variable Declarations ===
		
		public ushort DllCharacteristics;
		
		// === Class Variable Declarations ===
		
		public uint SizeOfStackReserve;
		
		// === Class Variable Declarations ===
		
		public uint SizeOfStackCommit;
		
		// === Class Variable Declarations ===
		
		public uint SizeOfHeapReserve;
		
		// === Class Variable Declarations ===
		
		public uint SizeOfHeapCommit;
		
		// === Class Variable Declarations ===
		
		public uint LoaderFlags;
		
		// === Class Variable Declarations ===
		
		public uint NumberOfRvaAndSizes;
		
		// === Class Variable Declarations ===
		
		public TImageDataDirectory[] DataDirectory;

		// === Method Declaration ===

		public void Load(byte[] Buffer, int StartIndex)
		{
			// The offsets follow the 32-bit optional header layout, which includes the BaseOfData
			// field at offset 24.
			Magic = System.BitConverter.ToUInt16(Buffer, StartIndex);
			MajorLinkerVersion = Buffer[StartIndex + 2];
			MinorLinkerVersion = Buffer[StartIndex + 3];
			SizeOfCode = System.BitConverter.ToUInt32(Buffer, StartIndex + 4);
			SizeOfInitializedData = System.BitConverter.ToUInt32(Buffer, StartIndex + 8);
			SizeOfUninitializedData = System.BitConverter.ToUInt32(Buffer, StartIndex + 12);
			AddressOfEntryPoint = System.BitConverter.ToUInt32(Buffer, StartIndex + 16);
			BaseOfCode = System.BitConverter.ToUInt32(Buffer, StartIndex + 20);
			BaseOfData = System.BitConverter.ToUInt32(Buffer, StartIndex + 24);
			ImageBase = System.BitConverter.ToUInt32(Buffer, StartIndex + 28);
			SectionAlignment = System.BitConverter.ToUInt32(Buffer, StartIndex + 32);
			FileAlignment = System.BitConverter.ToUInt32(Buffer, StartIndex + 36);
			MajorOperatingSystemVersion = System.BitConverter.ToUInt16(Buffer, StartIndex + 40);
			MinorOperatingSystemVersion = System.BitConverter.ToUInt16(Buffer, StartIndex + 42);
			MajorImageVersion = System.BitConverter.ToUInt16(Buffer, StartIndex + 44);
			MinorImageVersion = System.BitConverter.ToUInt16(Buffer, StartIndex + 46);
			MajorSubsystemVersion = System.BitConverter.ToUInt16(Buffer, StartIndex + 48);
			MinorSubsystemVersion = System.BitConverter.ToUInt16(Buffer, StartIndex + 50);
			Win32VersionValue = System.BitConverter.ToUInt32(Buffer, StartIndex + 52);
			SizeOfImage = System.BitConverter.ToUInt32(Buffer, StartIndex + 56);
			SizeOfHeaders = System.BitConverter.ToUInt32(Buffer, StartIndex + 60);
			CheckSum = System.BitConverter.ToUInt32(Buffer, StartIndex + 64);
			Subsystem = System.BitConverter.ToUInt16(Buffer, StartIndex + 68);
			DllCharacteristics = System.BitConverter.ToUInt16(Buffer, StartIndex + 70);
			SizeOfStackReserve = System.BitConverter.ToUInt32(Buffer, StartIndex + 72);
			SizeOfStackCommit = System.BitConverter.ToUInt32(Buffer, StartIndex + 76);
			SizeOfHeapReserve = System.BitConverter.ToUInt32(Buffer, StartIndex + 80);
			SizeOfHeapCommit = System.BitConverter.ToUInt32(Buffer, StartIndex + 84);
			LoaderFlags = System.BitConverter.ToUInt32(Buffer, StartIndex + 88);
			NumberOfRvaAndSizes = System.BitConverter.ToUInt32(Buffer, StartIndex + 92);
			// Loads 16 directory entries (indexes 0 through 15), 8 bytes each, starting at offset
			// 96.
			DataDirectory = new TImageDataDirectory[16];
			int i = 15;
			int i_1 = 0;
			if (i_1 <= i)
			{
				i++;
				do
				{
					DataDirectory[i_1].Load(Buffer, StartIndex + 96 + i_1 * TImageDataDirectory.Size);
					i_1++;
				} while (i_1 != i);
			}
		}
		
		/// <summary>
		/// 96 bytes of fixed fields plus 16 x 8 bytes of directories = 224.
		/// </summary>
		public static int Size = 224;
	}
	
}
