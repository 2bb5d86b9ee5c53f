// Replacement for the lost readers and writers of the crypto library's SBPGPSFX PE header records
// (the MS-DOS header is read from the next 64 bytes of the stub, the optional header written in the
// layout its Load reads).
using System;

namespace SBPGPSFX
{
	internal partial struct TImageDosHeader
	{
		public void Load(System.IO.Stream Stream)
		{
			byte[] Buffer = new byte[Size];
			Stream.Read(Buffer, 0, Size);
			ushort[] W = new ushort[30];
			for (int i = 0; i < 30; i++)
				W[i] = BitConverter.ToUInt16(Buffer, i * 2);
			e_magic = W[0]; e_cblp = W[1]; e_cp = W[2]; e_crlc = W[3]; e_cparhdr = W[4]; e_minalloc = W[5];
			e_maxalloc = W[6]; e_ss = W[7]; e_sp = W[8]; e_csum = W[9]; e_ip = W[10]; e_cs = W[11];
			e_lfarlc = W[12]; e_ovno = W[13];
			e_res = new ushort[] { W[14], W[15], W[16], W[17] };
			e_oemid = W[18]; e_oeminfo = W[19];
			e_res2 = new ushort[10];
			Array.Copy(W, 20, e_res2, 0, 10);
			_lfanew = BitConverter.ToUInt32(Buffer, 60);
		}
	}

	internal partial struct TImageOptionalHeader
	{
		public void Save(byte[] Buffer, int StartIndex)
		{
			Action<ushort, int> W16 = (V, O) => System.Buffer.BlockCopy(BitConverter.GetBytes(V), 0, Buffer, StartIndex + O, 2);
			Action<uint, int> W32 = (V, O) => System.Buffer.BlockCopy(BitConverter.GetBytes(V), 0, Buffer, StartIndex + O, 4);
			W16(Magic, 0);
			Buffer[StartIndex + 2] = MajorLinkerVersion;
			Buffer[StartIndex + 3] = MinorLinkerVersion;
			W32(SizeOfCode, 4); W32(SizeOfInitializedData, 8); W32(SizeOfUninitializedData, 12);
			W32(AddressOfEntryPoint, 16); W32(BaseOfCode, 20); W32(BaseOfData, 24); W32(ImageBase, 28);
			W32(SectionAlignment, 32); W32(FileAlignment, 36);
			W16(MajorOperatingSystemVersion, 40); W16(MinorOperatingSystemVersion, 42);
			W16(MajorImageVersion, 44); W16(MinorImageVersion, 46);
			W16(MajorSubsystemVersion, 48); W16(MinorSubsystemVersion, 50);
			W32(Win32VersionValue, 52); W32(SizeOfImage, 56); W32(SizeOfHeaders, 60); W32(CheckSum, 64);
			W16(Subsystem, 68); W16(DllCharacteristics, 70);
			W32(SizeOfStackReserve, 72); W32(SizeOfStackCommit, 76); W32(SizeOfHeapReserve, 80);
			W32(SizeOfHeapCommit, 84); W32(LoaderFlags, 88); W32(NumberOfRvaAndSizes, 92);
			for (int i = 0; i <= 15; i++)
				DataDirectory[i].Save(Buffer, StartIndex + 96 + i * TImageDataDirectory.Size);
		}
	}
}
