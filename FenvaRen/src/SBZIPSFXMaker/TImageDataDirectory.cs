/*
 * Converts an 8-byte record of two 32-bit values, VirtualAddress then TableSize, to and from a
 * byte array at a caller-given offset, in host byte order via BitConverter.
 */
namespace SBZIPSFXMaker
{
	using System;
	
	internal struct TImageDataDirectory
	{
		
		// === Class Variable Declarations ===
		
		public uint VirtualAddress;
		
		// === Class Variable Declarations ===
		
		public uint TableSize;
		
		/// <summary>
		/// Byte length of the record (4 + 4); TImageOptionalHeader.Load uses it as the stride
		/// between consecutive records.
		/// </summary>
		public static int Size = 8;

		// === Method Declaration ===

		public void Load(byte[] Buffer, int StartIndex)
		{
			VirtualAddress = System.BitConverter.ToUInt32(Buffer, StartIndex);
			TableSize = System.BitConverter.ToUInt32(Buffer, StartIndex + 4);
		}
		
		// === Method Declaration ===
		
		public void Save(byte[] Buffer, int StartIndex)
		{
			byte[] TempArray = null;

			try
			{
				var _with1 = this;
				TempArray = System.BitConverter.GetBytes(_with1.VirtualAddress);
				System.Buffer.BlockCopy(TempArray, 0, Buffer, StartIndex, 4);
				TempArray = System.BitConverter.GetBytes(_with1.TableSize);
				System.Buffer.BlockCopy(TempArray, 0, Buffer, StartIndex + 4, 4);
			}
			finally
			{
				TempArray = null;
			}
		}
	}
}
