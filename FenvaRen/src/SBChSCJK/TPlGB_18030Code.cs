/*
 * Converts between Unicode code points and GB 18030 four-byte sequences, with no subcharsets. A
 * BMP code point is mapped through the shared tables GB_18030_Uni_Ranges and GB_18030_Raw_Ranges,
 * where GetRegion picks the matching region or returns a negative value. The result is a linear
 * index written in mixed radix. Code points from U+10000 to U+10FFFF need no table and are encoded
 * arithmetically. Both decoders reverse the radix arithmetic using GB_18030_Bases and
 * GB_18030_Ranges; the constructors load the tables and FinalizeCharset empties them.
 */
using System;
using System.IO;
using SBChSConvBase;
using SBConstants;
using SBStrUtils;
using SBUtils;
namespace SBChSCJK
{
	/// <summary>
	/// <p>The TPlGB_18030Code class represents
	/// the GB_18030   encoding.</p>
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TPlGB_18030Code : TPlCharset
	{
		protected internal static bool AllowSerializationData()
		{
			return TPlGB_18030Code.MetaClass.fInstance.AllowSerializationData();
		}
		
		protected internal override void FinalizeCharset()
		{
			// Only the raw table is checked; if it is already empty, neither table is touched.
			if ((__Global.GB_18030_Raw_Ranges == null) || (__Global.GB_18030_Raw_Ranges.Length == 0))
				return ;
			SBUtils.__Global.SetLength(ref __Global.GB_18030_Raw_Ranges, 0);
			SBUtils.__Global.SetLength(ref __Global.GB_18030_Uni_Ranges, 0);
		}

		public TPlGB_18030Code()
		{
			LoadResources(false);
		}
		
		/// <summary>
		/// Passing true skips LoadResources, so this instance loads no range tables.
		/// </summary>
		public TPlGB_18030Code(bool NoInit) : base(NoInit)
		{
			if (!NoInit)
				LoadResources(true);
		}
		
		public TPlGB_18030Code(int Shift) : base(Shift)
		{
			LoadResources(false);
		}
		
		public override bool CanConvert(uint Char)
		{
			// Every code point from U+10000 to U+10FFFF is accepted, but a BMP code point only
			// when a region covers it.
			return (Char < 0x110000) && ((Char >= 0x10000) || (GetRegion((int) Char, __Global.GB_18030_Uni_Ranges) >= 0));
		}
		
		public override int ConvertFromUCS(uint Char)
		{
			byte[] Bytes;
			int Base;
			int i;
			int Result;

			Bytes = new byte[4];

			if (Char < 0x110000)
			{
				if (Char < 0x10000)
				{
					i = GetRegion((int) Char, __Global.GB_18030_Uni_Ranges);
					if (i >= 0)
					{
						// Shifts the code point by its region's offset into the raw linear index,
						// which is then written under the 0x81 lead base.
						Char = Char - __Global.GB_18030_Uni_Ranges[i] + __Global.GB_18030_Raw_Ranges[i];
						Base = 0x81;
					}
					else
					{
						Result = -1;
						return Result;
					}
				}
				else
				{
					// For example, U+10000 becomes linear index 0 under lead base 0x90, so every
					// trailing byte equals its base.
					Char -= 0x10000;
					Base = 0x90;
				}
				// Works from the last byte back: byte i gets Bases[i] plus the remainder modulo
				// Ranges[i]. Whatever quotient is left goes on the lead base.
				for (i = 3; i >= 1; i--)
				{
					Bytes[i] = (byte) (__Global.GB_18030_Bases[i] + (int) (Char % (uint) __Global.GB_18030_Ranges[i]));
					Char /= (uint) __Global.GB_18030_Ranges[i];
				}
				Bytes[0] = (byte) (Base + (int) Char);
				Result = 4;
				Buffer.Put(Bytes, 0, Result);
			}
			else
				Result = -1;
			return Result;
		}
		
		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			bool ValidChar;
			bool IsBmp;
			int i;
			int[] Bytes;
			int Result;

			ValidChar = false;
			Char = 0xFFFD;
			Result = 0;
			Bytes = new int[4];
			while (Result < 4)
			{
				Bytes[Result] = Buffer.GetByte(Stream, ref ValidChar);
				if (!ValidChar)
					break;
				Result++;
			}
			
			if (ValidChar)
			{
				i = 0;
				ValidChar = true;
				while (ValidChar && (i < 4))
				{
					Bytes[i] -= __Global.GB_18030_Bases[i];
					ValidChar = (Bytes[i] >= 0) && (Bytes[i] < __Global.GB_18030_Ranges[i]);
					i++;
				}
				if (ValidChar)
				{
					IsBmp = false;
					// A first-byte offset of 15 or more is the supplementary range, since the
					// encoder's 0x90 lead is 15 above its 0x81 lead. Offsets 0 to 4 are the BMP
					// range, and 5 to 14 are rejected.
					if (Bytes[0] >= 15)
						Bytes[0] -= 15;
					else if (Bytes[0] > 4)
						ValidChar = false;
					else
						IsBmp = true;
			
					if (ValidChar)
					{
						// Rebuilds the linear index with radices 10, 126 and 10 for bytes 1 to 3;
						// for example, offsets 0, 0, 1, 2 give ((0*10+0)*126+1)*10+2 = 12.
						Char = (uint) ((((Bytes[0] * 10 + Bytes[1]) * 126 + Bytes[2]) * 10 + Bytes[3]));
						if (IsBmp)
						{
							i = GetRegion((int) Char, __Global.GB_18030_Raw_Ranges);
							if (i >= 0)
								Char = Char - __Global.GB_18030_Raw_Ranges[i] + __Global.GB_18030_Uni_Ranges[i];
							else
								Char = 0xFFFD;
						}
						else
						{
							// A linear index at or above 2^20 would go past U+10FFFF, so it
							// becomes U+FFFD.
							if (Char < (1024 * 1024))
								Char = Char + 0x10000;
							else
								Char = 0xFFFD;
						}
					}
				}
			}
			// Malformed or truncated input pushes back every byte read and reports 0 consumed. A
			// well-formed sequence with no matching table region still consumes four bytes and
			// yields U+FFFD.
			if (!ValidChar)
			{
				for (;;)
				{
					if (Result <= 0)
						break;
					Buffer.ReturnByte();
					Result--;
				}
				Char = 0xFFFD;
			}
			return Result;
		}
		
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			int i;
			int[] Bytes;
			int Result;
			bool IsBmp;

			Char = 0xFFFD;
			// Fewer than four bytes always returns 0, even when IsLastChunk is true.
			if (Count > 3)
			{
				Result = 4;
				Bytes = new int[4];

				Bytes[0] = Buffer[Offset];
				Bytes[1] = Buffer[Offset + 1];
				Bytes[2] = Buffer[Offset + 2];
				Bytes[3] = Buffer[Offset + 3];
				i = 0;
				bool ValidChar = true;
				while (ValidChar && (i < 4))
				{
					Bytes[i] -= __Global.GB_18030_Bases[i];
					ValidChar = Bytes[i] >= 0 && Bytes[i] < __Global.GB_18030_Ranges[i];
					i++;
				}
				if (ValidChar)
				{
					IsBmp = false;
					if (Bytes[0] >= 15)
						Bytes[0] -= 15;
					else if (Bytes[0] > 4)
						ValidChar = false;
					else
						IsBmp = true;
					if (ValidChar)
					{
						Char = (uint) ((((Bytes[0] * 10 + Bytes[1]) * 126 + Bytes[2]) * 10 + Bytes[3]));
						if (IsBmp)
						{
							i = GetRegion((int) Char, __Global.GB_18030_Raw_Ranges);
							if (i >= 0)
								Char = Char - __Global.GB_18030_Raw_Ranges[i] + __Global.GB_18030_Uni_Ranges[i];
							else
								Char = 0xFFFD;
						}
						else
						{
							if (Char < (1024 * 1024))
								Char = Char + 0x10000;
							else
								Char = 0xFFFD;
						}
					}
				}
				if (!ValidChar)
				{
					Char = 0xFFFD;
					Result = 0;
				}
			}
			else
			{
				Char = 0xFFFD;
				Result = 0;
			}
			return Result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlGB_18030Code.MetaClass.fInstance;
		}

		public new class MetaClass : TPlCharset.MetaClass
		{
			internal static readonly TPlGB_18030Code.MetaClass fInstance;
			
			public MetaClass()
			{
			}
			
			public static TPlGB_18030Code.MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get { return typeof(TPlGB_18030Code); } }

			static MetaClass()
			{
				fInstance = new TPlGB_18030Code.MetaClass();
			}

			protected internal override bool AllowSerializationData()
			{
				return true;
			}

			public override object @new()
			{
				return new TPlGB_18030Code();
			}

			public override object @new(bool NoInit)
			{
				return new TPlGB_18030Code(NoInit);
			}

			public override object @new(int Shift)
			{
				return new TPlGB_18030Code(Shift);
			}
		}
	}
}
