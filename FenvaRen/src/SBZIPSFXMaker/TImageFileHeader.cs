/*
 * Maps a 20-byte record between seven fields and a byte array at StartIndex. Machine and
 * NumberOfSections take 2 bytes each at offsets 0 and 2, three 32-bit values sit at 4, 8 and 12,
 * and two 16-bit values at 16 and 18. Load and Save use the same offsets, so a saved buffer loads
 * back to equal fields. The buffer must hold at least StartIndex + 20 bytes, or BitConverter or
 * BlockCopy throws.
 */
namespace SBZIPSFXMaker
{
	using System;
	
	internal struct TImageFileHeader
	{
		
		// === Class Variable Declarations ===
		
		public ushort Machine;
		
		// === Class Variable Declarations ===
		
		public ushort NumberOfSections;
		
		// === Class Variable Declarations ===
		
		public uint TimeDateStamp;
		
		// === Class Variable Declarations ===
		
		public uint PointerToSymbolTable;
		
		// === Class Variable Declarations ===
		
		public uint NumberOfSymbols;
		
		// === Class Variable Declarations ===
		
		public ushort SizeOfOptionalHeader;
		
		// === Class Variable Declarations ===
		
		public ushort Characteristics;
		
		/// <summary>
		/// 2+2+4+4+4+2+2 = 20; TImageNtHeaders uses it to place the optional header at offset 4 +
		/// 20 = 24.
		/// </summary>
		public static int Size = 20;

		// === Method Declaration ===

		public void Load(byte[] Buffer, int StartIndex)
		{
			Machine = System.BitConverter.ToUInt16(Buffer, StartIndex);
			NumberOfSections = System.BitConverter.ToUInt16(Buffer, StartIndex + 2);
			TimeDateStamp = System.BitConverter.ToUInt32(Buffer, StartIndex + 4);
			PointerToSymbolTable = System.BitConverter.ToUInt32(Buffer, StartIndex + 8);
			NumberOfSymbols = System.BitConverter.ToUInt32(Buffer, StartIndex + 12);
			SizeOfOptionalHeader = System.BitConverter.ToUInt16(Buffer, StartIndex + 16);
			Characteristics = System.BitConverter.ToUInt16(Buffer, StartIndex + 18);
		}
		
		// === Method Declaration ===
		
		public void Save(byte[] Buffer, int StartIndex)
		{
			byte[] TempArray = null;

			try
			{
				// Copies the struct; the fields are read from the copy.
				var _with1 = this;
				TempArray = System.BitConverter.GetBytes(_with1.Machine);
				// GetBytes on a ushort yields exactly 2 bytes, matching the count copied; the uint
				// fields below copy 4.
				System.Buffer.BlockCopy(TempArray, 0, Buffer, StartIndex, 2);
				TempArray = System.BitConverter.GetBytes(_with1.NumberOfSections);
				System.Buffer.BlockCopy(TempArray, 0, Buffer, StartIndex + 2, 2);
				TempArray = System.BitConverter.GetBytes(_with1.TimeDateStamp);
				System.Buffer.BlockCopy(TempArray, 0, Buffer, StartIndex + 4, 4);
				TempArray = System.BitConverter.GetBytes(_with1.PointerToSymbolTable);
				System.Buffer.BlockCopy(TempArray, 0, Buffer, StartIndex + 8, 4);
				TempArray = System.BitConverter.GetBytes(_with1.NumberOfSymbols);
				System.Buffer.BlockCopy(TempArray, 0, Buffer, StartIndex + 12, 4);
				TempArray = System.BitConverter.GetBytes(_with1.SizeOfOptionalHeader);
				System.Buffer.BlockCopy(TempArray, 0, Buffer, StartIndex + 16, 2);
				TempArray = System.BitConverter.GetBytes(_with1.Characteristics);
				System.Buffer.BlockCopy(TempArray, 0, Buffer, StartIndex + 18, 2);
			}
			finally
			{
				TempArray = null;
			}
		}
	}
	
}
