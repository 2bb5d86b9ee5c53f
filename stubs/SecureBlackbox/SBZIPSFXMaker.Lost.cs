// Lost halves of two SBZIPSFXMaker PE-header records: TImageDosHeader.Load (the reverse of its
// Save: 64 bytes, words in file order) and TImageOptionalHeader.Save (the reverse of its Load: same offsets).
using System;
using System.IO;

namespace SBZIPSFXMaker
{
	internal partial struct TImageDosHeader
	{
		public void Load(Stream Stream)
		{
			byte[] Buf = new byte[Size];
			int Done = 0;
			while (Done < Size)
			{
				int N = Stream.Read(Buf, Done, Size - Done);
				if (N <= 0)
					throw new EndOfStreamException();
				Done += N;
			}
			ushort[] W = new ushort[30];
			for (int i = 0; i < 30; i++)
				W[i] = BitConverter.ToUInt16(Buf, i * 2);
			e_magic = W[0]; e_cblp = W[1]; e_cp = W[2]; e_crlc = W[3]; e_cparhdr = W[4]; e_minalloc = W[5];
			e_maxalloc = W[6]; e_ss = W[7]; e_sp = W[8]; e_csum = W[9]; e_ip = W[10]; e_cs = W[11];
			e_lfarlc = W[12]; e_ovno = W[13];
			e_res = new ushort[4];
			Array.Copy(W, 14, e_res, 0, 4);
			e_oemid = W[18]; e_oeminfo = W[19];
			e_res2 = new ushort[10];
			Array.Copy(W, 20, e_res2, 0, 10);
			_lfanew = BitConverter.ToUInt32(Buf, 60);
		}
	}

	internal partial struct TImageOptionalHeader
	{
		static void Put(byte[] Buffer, int Index, byte[] Value)
		{
			Array.Copy(Value, 0, Buffer, Index, Value.Length);
		}

		public void Save(byte[] Buffer, int StartIndex)
		{
			Put(Buffer, StartIndex, BitConverter.GetBytes(Magic));
			Buffer[StartIndex + 2] = MajorLinkerVersion;
			Buffer[StartIndex + 3] = MinorLinkerVersion;
			Put(Buffer, StartIndex + 4, BitConverter.GetBytes(SizeOfCode));
			Put(Buffer, StartIndex + 8, BitConverter.GetBytes(SizeOfInitializedData));
			Put(Buffer, StartIndex + 12, BitConverter.GetBytes(SizeOfUninitializedData));
			Put(Buffer, StartIndex + 16, BitConverter.GetBytes(AddressOfEntryPoint));
			Put(Buffer, StartIndex + 20, BitConverter.GetBytes(BaseOfCode));
			Put(Buffer, StartIndex + 24, BitConverter.GetBytes(BaseOfData));
			Put(Buffer, StartIndex + 28, BitConverter.GetBytes(ImageBase));
			Put(Buffer, StartIndex + 32, BitConverter.GetBytes(SectionAlignment));
			Put(Buffer, StartIndex + 36, BitConverter.GetBytes(FileAlignment));
			Put(Buffer, StartIndex + 40, BitConverter.GetBytes(MajorOperatingSystemVersion));
			Put(Buffer, StartIndex + 42, BitConverter.GetBytes(MinorOperatingSystemVersion));
			Put(Buffer, StartIndex + 44, BitConverter.GetBytes(MajorImageVersion));
			Put(Buffer, StartIndex + 46, BitConverter.GetBytes(MinorImageVersion));
			Put(Buffer, StartIndex + 48, BitConverter.GetBytes(MajorSubsystemVersion));
			Put(Buffer, StartIndex + 50, BitConverter.GetBytes(MinorSubsystemVersion));
			Put(Buffer, StartIndex + 52, BitConverter.GetBytes(Win32VersionValue));
			Put(Buffer, StartIndex + 56, BitConverter.GetBytes(SizeOfImage));
			Put(Buffer, StartIndex + 60, BitConverter.GetBytes(SizeOfHeaders));
			Put(Buffer, StartIndex + 64, BitConverter.GetBytes(CheckSum));
			Put(Buffer, StartIndex + 68, BitConverter.GetBytes(Subsystem));
			Put(Buffer, StartIndex + 70, BitConverter.GetBytes(DllCharacteristics));
			Put(Buffer, StartIndex + 72, BitConverter.GetBytes(SizeOfStackReserve));
			Put(Buffer, StartIndex + 76, BitConverter.GetBytes(SizeOfStackCommit));
			Put(Buffer, StartIndex + 80, BitConverter.GetBytes(SizeOfHeapReserve));
			Put(Buffer, StartIndex + 84, BitConverter.GetBytes(SizeOfHeapCommit));
			Put(Buffer, StartIndex + 88, BitConverter.GetBytes(LoaderFlags));
			Put(Buffer, StartIndex + 92, BitConverter.GetBytes(NumberOfRvaAndSizes));
			for (int i = 0; i < 16; i++)
				DataDirectory[i].Save(Buffer, StartIndex + 96 + i * TImageDataDirectory.Size);
		}
	}
}
