/*
 * Reads and writes a 40-byte record through a stream. Load reads the whole record into a buffer,
 * then fills the fields: Name from bytes 0 to 7, Misc at 8, five 32-bit values at 12 to 28, two
 * 16-bit values at 32 and 34, and Characteristics at 36. Save writes Name and Misc as one 12-byte
 * block, then each remaining field separately, in the same order Load reads them.
 */
namespace SBZIPSFXMaker
{
	using System;
	
	internal struct TImageSectionHeader
	{
		
		// === Class Variable Declarations ===
		
		public byte[] Name;
		
		// === Class Variable Declarations ===
		
		public TImageSectionHeaderMisc Misc;
		
		// === Class Variable Declarations ===
		
		public uint VirtualAddress;
		
		// === Class Variable Declarations ===
		
		public uint SizeOfRawData;
		
		// === Class Variable Declarations ===
		
		public uint PointerToRawData;
		
		// === Class Variable Declarations ===
		
		public uint PointerToRelocations;
		
		// === Class Variable Declarations ===
		
		public uint PointerToLinenumbers;
		
		// === Class Variable Declarations ===
		
		public ushort NumberOfRelocations;
		
		// === Class Variable Declarations ===
		
		public ushort NumberOfLineNumbers;
		
		// === Class Variable Declarations ===
		
		public uint Characteristics;
		
		// === Method Declaration ===

		public void Load(System.IO.Stream Stream)
		{
			byte[] TempArray = null;

			try
			{
				SBUtils.__Global.SetLength(ref TempArray, TImageSectionHeader.Size);
				int ReadSize = Stream.Read(TempArray, 0, TImageSectionHeader.Size);
				// Load copies into the existing Name array and does not allocate it, so Name must
				// already be a non-null array of at least 8 bytes.
				System.Buffer.BlockCopy(TempArray, 0, Name, 0, 8);
				Misc.Load(TempArray, 8);
				VirtualAddress = System.BitConverter.ToUInt32(TempArray, 12);
				SizeOfRawData = System.BitConverter.ToUInt32(TempArray, 16);
				PointerToRawData = System.BitConverter.ToUInt32(TempArray, 20);
				PointerToRelocations = System.BitConverter.ToUInt32(TempArray, 24);
				PointerToLinenumbers = System.BitConverter.ToUInt32(TempArray, 28);
				NumberOfRelocations = System.BitConverter.ToUInt16(TempArray, 32);
				NumberOfLineNumbers = System.BitConverter.ToUInt16(TempArray, 34);
				Characteristics = System.BitConverter.ToUInt32(TempArray, 36);
			}
			finally
			{
				TempArray = null;
			}
		}
		
		// === Method Declaration ===
		
		public void Save(System.IO.Stream Stream)
		{
			byte[] TempArray = null;

			try
			{
				// 8 bytes of Name plus 4 of Misc gives a 12-byte block; Misc.Save fills bytes 8 to
				// 11.
				SBUtils.__Global.SetLength(ref TempArray, 8 + TImageSectionHeaderMisc.Size);
				System.Buffer.BlockCopy(this.Name, 0, TempArray, 0, 8);
				this.Misc.Save(TempArray, 8);
				Stream.Write(TempArray, 0, TempArray.Length);
				// The field order here must match Load's offsets; 12 + 5×4 + 2×2 + 4 = 40 bytes in
				// all.
				TempArray = System.BitConverter.GetBytes(this.VirtualAddress);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(this.SizeOfRawData);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(this.PointerToRawData);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(this.PointerToRelocations);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(this.PointerToLinenumbers);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(this.NumberOfRelocations);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(this.NumberOfLineNumbers);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(this.Characteristics);
				Stream.Write(TempArray, 0, TempArray.Length);
			}
			finally
			{
				TempArray = null;
			}
		}
		
		/// <summary>
		/// Name 8 + Misc 4 + five uints 20 + two ushorts 4 + Characteristics 4 = 40.
		/// </summary>
		public static int Size = 40;
	}
	
}
