// Lost members of the UTF charsets, written anew: reading UTF-16 (either byte order, a BOM
// switching it, surrogate pairs joined) and UTF-8 (sequences of up to six bytes, as the unit
// writes them) from a stream or a buffer, and UTF-32 from a buffer. A BOM comes back as U+FFFF,
// which the converter skips, like TPlUTF32.ConvertToUCS; input that ends early or does not decode
// returns 0 with U+FFFD and the bytes pushed back, the converter's signal for an illegal byte.
using System.IO;

namespace SBChSConv
{
	public partial class TPlUTF16
	{
		/// <summary>
		/// Decodes one character from Units (the 16-bit units available, already in host order)
		/// and returns how many units it took: 0 when a high surrogate is not yet followed by a
		/// unit, -1 when the unit cannot start a character.
		/// </summary>
		static int Decode16(ushort First, int Have, ushort Second, out uint Char)
		{
			Char = First;
			if (First >= 0xD800 && First <= 0xDBFF)
			{
				if (Have < 2)
					return 0;
				if (Second < 0xDC00 || Second > 0xDFFF)
					return -1;
				Char = 0x10000 + (((uint)First - 0xD800) << 10) + ((uint)Second - 0xDC00);
				return 2;
			}
			if (First >= 0xDC00 && First <= 0xDFFF)
				return -1;
			return 1;
		}

		ushort Order(ushort W)
		{
			return fByteOrderBE ? __Global.SwapWord(W) : W;
		}

		/// <summary>A BOM (either order) sets the byte order and gives U+FFFF.</summary>
		bool IsBOM(ushort Raw)
		{
			if (Raw == 0xFEFF)
				fByteOrderBE = false;
			else if (Raw == 0xFFFE)
				fByteOrderBE = true;
			else
				return false;
			return true;
		}

		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			bool Exists = false;
			ushort Raw = Buffer.GetWide(Stream, ref Exists);
			if (Exists && IsBOM(Raw))
			{
				Char = 0xFFFF;
				return 2;
			}
			if (Exists)
			{
				ushort First = Order(Raw), Second = 0;
				int Have = 1;
				if (First >= 0xD800 && First <= 0xDBFF)
				{
					Second = Order(Buffer.GetWide(Stream, ref Exists));
					Have = Exists ? 2 : 1;
				}
				int Units = Decode16(First, Have, Second, out Char);
				if (Units > 0)
				{
					if (Units < Have)
						Buffer.ReturnBytes(2);
					return Units * 2;
				}
				Buffer.ReturnBytes(Have * 2);
			}
			Char = 0xFFFD;
			return 0;
		}

		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			if (Count >= 2)
			{
				ushort Raw = (ushort)(Buffer[Offset] | (Buffer[Offset + 1] << 8));
				if (IsBOM(Raw))
				{
					Char = 0xFFFF;
					return 2;
				}
				ushort First = Order(Raw), Second = 0;
				int Have = 1;
				if (Count >= 4)
				{
					Second = Order((ushort)(Buffer[Offset + 2] | (Buffer[Offset + 3] << 8)));
					Have = 2;
				}
				int Units = Decode16(First, Have, Second, out Char);
				if (Units > 0)
					return Units * 2;
			}
			Char = 0xFFFD;
			return 0;
		}
	}

	public partial class TPlUTF8
	{
		/// <summary>
		/// The length of the sequence a lead byte starts (1 to 6), or 0 for a continuation byte
		/// or 0xFE/0xFF.
		/// </summary>
		static int SequenceLength(byte Lead)
		{
			for (int Len = 6; Len >= 2; Len--)
			{
				int Mask = (0xFF00 >> (Len + 1)) & 0xFF;
				if ((Lead & Mask) == __Global.UT8LeadBytes[Len])
					return Len;
			}
			return (Lead < 0x80) ? 1 : 0;
		}

		/// <summary>The code point of a complete sequence, or false when it is malformed or overlong.</summary>
		static bool Decode8(byte[] Seq, int Len, out uint Char)
		{
			Char = (Len == 1) ? Seq[0] : (uint)(Seq[0] & (0x7F >> Len));
			for (int i = 1; i < Len; i++)
			{
				if ((Seq[i] & 0xC0) != 0x80)
					return false;
				Char = (Char << 6) | (uint)(Seq[i] & 0x3F);
			}
			if (Char < __Global.UTF8Ranges[Len])
				return false;
			if (Char == 0xFEFF)
				Char = 0xFFFF;
			return true;
		}

		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			bool Exists = false;
			byte[] Seq = new byte[6];
			Seq[0] = Buffer.GetByte(Stream, ref Exists);
			if (Exists)
			{
				int Len = SequenceLength(Seq[0]), Read = 1;
				while (Len > 0 && Read < Len)
				{
					Seq[Read] = Buffer.GetByte(Stream, ref Exists);
					if (!Exists)
						break;
					Read++;
				}
				if (Len > 0 && Read == Len && Decode8(Seq, Len, out Char))
					return Len;
				Buffer.ReturnBytes(Read);
			}
			Char = 0xFFFD;
			return 0;
		}

		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			if (Count > 0)
			{
				int Len = SequenceLength(Buffer[Offset]);
				if (Len > 0 && Len <= Count)
				{
					byte[] Seq = new byte[Len];
					System.Array.Copy(Buffer, Offset, Seq, 0, Len);
					if (Decode8(Seq, Len, out Char))
						return Len;
				}
			}
			Char = 0xFFFD;
			return 0;
		}
	}

	public partial class TPlUTF32
	{
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			if (Count < 4)
			{
				Char = 0xFFFD;
				return 0;
			}
			uint Src = (uint)(Buffer[Offset] | (Buffer[Offset + 1] << 8) | (Buffer[Offset + 2] << 16) | (Buffer[Offset + 3] << 24));
			if (Src == 0xFEFF)
			{
				fByteOrderBE = false;
				Src = 0xFFFF;
			}
			else if (Src == 0xFFFE0000)
			{
				fByteOrderBE = true;
				Src = 0xFFFF;
			}
			else if (fByteOrderBE)
				Src = __Global.SwapLong(Src);
			Char = Src;
			return 4;
		}
	}
}
