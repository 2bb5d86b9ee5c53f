/*
 * Reads and writes a 4-byte Signature followed by a file header and an optional header. Load reads
 * the whole 248-byte block into one buffer and has the nested structs parse it at offsets 4 and
 * 24. Save writes the signature, then a 244-byte buffer with the file header at 0 and the optional
 * header at 20.
 */
namespace SBZIPSFXMaker
{
	using System;
	
	internal struct TImageNtHeaders
	{
		
		// === Class Variable Declarations ===
		
		public uint Signature;
		
		// === Class Variable Declarations ===
		
		public TImageFileHeader FileHeader;
		
		// === Class Variable Declarations ===
		
		public TImageOptionalHeader OptionalHeader;

		// === Method Declaration ===
		
		public void Load(System.IO.Stream Stream)
		{
			byte[] TempArray = null;

			try
			{
				SBUtils.__Global.SetLength(ref TempArray, TImageNtHeaders.Size);
				int ReadBytes = Stream.Read(TempArray, 0, TImageNtHeaders.Size);
				Signature = System.BitConverter.ToUInt32(TempArray, 0);
				FileHeader.Load(TempArray, 4);
				OptionalHeader.Load(TempArray, 4 + TImageFileHeader.Size);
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
				TempArray = System.BitConverter.GetBytes(this.Signature);
				Stream.Write(TempArray, 0, TempArray.Length);
				// 20 + 224 = 244 bytes; together with the 4 signature bytes this makes Size.
				SBUtils.__Global.SetLength(ref TempArray, TImageFileHeader.Size + TImageOptionalHeader.Size);
				this.FileHeader.Save(TempArray, 0);
				this.OptionalHeader.Save(TempArray, TImageFileHeader.Size);
				Stream.Write(TempArray, 0, TempArray.Length);
			}
			finally
			{
				TempArray = null;
			}
		}
		
		/// <summary>
		/// 4 signature + 20 file header + 224 optional header = 248 bytes.
		/// </summary>
		public static int Size = 248;
	}
	
}
