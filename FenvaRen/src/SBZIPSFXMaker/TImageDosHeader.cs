/*
 * Serializes a 64-byte header struct to a stream field by field, in declaration order. It writes
 * fourteen 16-bit fields, then four e_res words, e_oemid and e_oeminfo, ten e_res2 words, and last
 * the 32-bit _lfanew. Save needs e_res to hold at least 4 elements and e_res2 at least 10. Both
 * arrays are null in a default struct, which makes Save throw when it reaches them.
 */
namespace SBZIPSFXMaker
{
	using System;
	
	internal partial struct TImageDosHeader
	{
		
		// === Class Variable Declarations ===
		
		public ushort e_magic;
		
		// === Class Variable Declarations ===
		
		public ushort e_cblp;
		
		// === Class Variable Declarations ===
		
		public ushort e_cp;
		
		// === Class Variable Declarations ===
		
		public ushort e_crlc;
		
		// === Class Variable Declarations ===
		
		public ushort e_cparhdr;
		
		// === Class Variable Declarations ===
		
		public ushort e_minalloc;
		
		// === Class Variable Declarations ===
		
		public ushort e_maxalloc;
		
		// === Class Variable Declarations ===
		
		public ushort e_ss;
		
		// === Class Variable Declarations ===
		
		public ushort e_sp;
		
		// === Class Variable Declarations ===
		
		public ushort e_csum;
		
		// === Class Variable Declarations ===
		
		public ushort e_ip;
		
		// === Class Variable Declarations ===
		
		public ushort e_cs;
		
		// === Class Variable Declarations ===
		
		public ushort e_lfarlc;
		
		// === Class Variable Declarations ===
		
		public ushort e_ovno;
		
		// === Class Variable Declarations ===
		
		public ushort[] e_res;

		// === Class Variable Declarations ===
		
		public ushort e_oemid;
		
		// === Class Variable Declarations ===
		
		public ushort e_oeminfo;
		
		// === Class Variable Declarations ===
		
		public ushort[] e_res2;

		// === Class Variable Declarations ===

		public uint _lfanew;
		
		/// <summary>
		/// Equals what Save writes: 14×2 + 4×2 + 2×2 + 10×2 + 4 = 64 bytes.
		/// </summary>
		public static int Size = 64;

		// === Method Declaration ===

		public void Save(System.IO.Stream Stream)
		{
			byte[] TempArray = null;

			try
			{
				// Copies the struct value, so every field below is read from this snapshot and
				// Save never alters the caller's instance.
				var _with1 = this;
				// Each field becomes its bytes in host byte order and is written at once, so the
				// stream advances 2 bytes per ushort.
				TempArray = System.BitConverter.GetBytes(_with1.e_magic);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_cblp);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_cp);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_crlc);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_cparhdr);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_minalloc);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_maxalloc);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_ss);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_sp);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_csum);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_ip);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_cs);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_lfarlc);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_ovno);
				Stream.Write(TempArray, 0, TempArray.Length);
				// i is raised to 4 before the loop, which then runs while i_1 != 4: indices 0, 1,
				// 2, 3, or 8 bytes.
				int i = 3;
				int i_1 = 0;
				if (i_1 <= i)
				{
					i++;
					do
					{
						TempArray = System.BitConverter.GetBytes(_with1.e_res[i_1]);
						Stream.Write(TempArray, 0, TempArray.Length);
						i_1++;
					} while (i_1 != i);
				}
				TempArray = System.BitConverter.GetBytes(_with1.e_oemid);
				Stream.Write(TempArray, 0, TempArray.Length);
				TempArray = System.BitConverter.GetBytes(_with1.e_oeminfo);
				Stream.Write(TempArray, 0, TempArray.Length);
				// Same pattern: i becomes 10, so indices 0 through 9 are written, 20 bytes.
				i = 9;
				i_1 = 0;
				if (i_1 <= i)
				{
					i++;
					do
					{
						TempArray = System.BitConverter.GetBytes(_with1.e_res2[i_1]);
						Stream.Write(TempArray, 0, TempArray.Length);
						i_1++;
					} while (i_1 != i);
				}
				// Written last, it fills bytes 60 to 63 of the 64.
				TempArray = System.BitConverter.GetBytes(_with1._lfanew);
				Stream.Write(TempArray, 0, TempArray.Length);
			}
			finally
			{
				TempArray = null;
			}
		}
	}
}
