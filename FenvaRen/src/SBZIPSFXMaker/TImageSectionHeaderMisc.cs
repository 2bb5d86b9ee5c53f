/*
 * Holds one 32-bit VirtualSize, read from or written to the four bytes at StartIndex of a byte
 * array in host byte order.
 */
namespace SBZIPSFXMaker
{
	using System;
	
	internal struct TImageSectionHeaderMisc
	{
		
		// === Class Variable Declarations ===
		
		public uint VirtualSize;
		
		/// <summary>
		/// TImageSectionHeader uses it to size its 12-byte Name-plus-Misc buffer.
		/// </summary>
		public static int Size = 4;

		// === Method Declaration ===

		public void Load(byte[] Buffer, int StartIndex)
		{
			VirtualSize = System.BitConverter.ToUInt32(Buffer, StartIndex);
		}
		
		// === Method Declaration ===
		
		public void Save(byte[] Buffer, int StartIndex)
		{
			byte[] TempArray = null;

			try
			{
				TempArray = System.BitConverter.GetBytes(this.VirtualSize);
				System.Buffer.BlockCopy(TempArray, 0, Buffer, StartIndex, 4);
			}
			finally
			{
				TempArray = null;
			}
		}
	}
}
