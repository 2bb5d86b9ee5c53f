// Lost members of TPlCustomUTF7, written anew: writing and reading UTF-7 (RFC 2152) and, through the
// metaclass's shift characters and base64 alphabet, IMAP modified UTF-7 (RFC 3501). Direct bytes
// stand for themselves; the shift-in byte starts base64 (shift-in followed by shift-out is the
// shift-in character itself); base64 groups give 16-bit units, surrogate pairs joined; a byte
// outside the alphabet ends base64 and the shift-out byte is then dropped. The state carries
// across calls. The writer closes base64 with the shift-out byte before a direct character.
using System.IO;

namespace SBChSConv
{
	public partial class TPlCustomUTF7
	{
		/// <summary>
		/// Feeds one byte (Exists false at the end of input). Returns 1 with Char set when a
		/// character is complete, 0 when more bytes are needed, 2 when the byte must be read
		/// again in direct mode, -1 when the byte is not valid.
		/// </summary>
		int Step7(byte B, ref uint High, out uint Char)
		{
			Char = 0;
			if (fState != TPlUTF7State.usBase64)
			{
				if (B == fShiftIn)
				{
					fState = TPlUTF7State.usBase64;
					fTail = 0;
					fTailBits = 0;
					return 3;
				}
				if (B >= 0x80)
					return -1;
				Char = B;
				return 1;
			}
			int V = ((TPlCustomUTF7.MetaClass)GetMetaClass()).GetBase64(B);
			if (V < 0)
			{
				fState = TPlUTF7State.usDirect;
				fTail = 0;
				fTailBits = 0;
				return (B == fShiftOut) ? 0 : 2;
			}
			fTail = (fTail << 6) | V;
			fTailBits += 6;
			if (fTailBits < 16)
				return 0;
			fTailBits -= 16;
			uint Unit = (uint)(fTail >> fTailBits) & 0xFFFF;
			fTail &= (1 << fTailBits) - 1;
			if (Unit >= 0xD800 && Unit <= 0xDBFF)
			{
				High = Unit;
				return 0;
			}
			if (Unit >= 0xDC00 && Unit <= 0xDFFF && High != 0)
				Unit = 0x10000 + ((High - 0xD800) << 10) + (Unit - 0xDC00);
			High = 0;
			Char = Unit;
			return 1;
		}

		void PutUnit7(uint Unit, ref int Count)
		{
			fTail = (fTail << 16) | (int)Unit;
			fTailBits += 16;
			TPlCustomUTF7.MetaClass Meta = (TPlCustomUTF7.MetaClass)GetMetaClass();
			while (fTailBits >= 6)
			{
				fTailBits -= 6;
				Buffer.PutByte(Meta.GetBase64Char((fTail >> fTailBits) & 0x3F));
				Count++;
			}
			fTail &= (1 << fTailBits) - 1;
		}

		/// <summary>Writes Char and returns the bytes written, -1 above U+10FFFF.</summary>
		public override int ConvertFromUCS(uint Char)
		{
			if (Char > 0x10FFFF)
				return -1;
			TPlCustomUTF7.MetaClass Meta = (TPlCustomUTF7.MetaClass)GetMetaClass();
			bool Direct = Char == fShiftIn || (Char < 0x80 && Meta.IsInDirectSet(Char));
			int Count = 0;
			if (Direct)
			{
				Count = (int)WriteLineEnd();
				Buffer.PutByte((byte)Char);
				Count++;
				if (Char == fShiftIn)
				{
					Buffer.PutByte(fShiftOut);
					Count++;
				}
				return Count;
			}
			if (fState != TPlUTF7State.usBase64)
			{
				Buffer.PutByte(fShiftIn);
				Count++;
				fState = TPlUTF7State.usBase64;
				fTail = 0;
				fTailBits = 0;
			}
			if (Char > 0xFFFF)
			{
				Char -= 0x10000;
				PutUnit7(0xD800 | (Char >> 10), ref Count);
				PutUnit7(0xDC00 | (Char & 0x3FF), ref Count);
			}
			else
				PutUnit7(Char, ref Count);
			return Count;
		}

		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			bool Exists = false;
			uint High = 0;
			int Count = 0;
			while (true)
			{
				byte B = Buffer.GetByte(Stream, ref Exists);
				if (!Exists)
					break;
				Count++;
				int R = Step7(B, ref High, out Char);
				if (R == 1)
					return Count;
				if (R == 3)
				{
					// Shift-in followed by shift-out stands for the shift-in character.
					byte Next = Buffer.GetByte(Stream, ref Exists);
					if (Exists && Next == fShiftOut)
					{
						fState = TPlUTF7State.usDirect;
						Char = fShiftIn;
						return Count + 1;
					}
					if (Exists)
						Buffer.ReturnByte();
					continue;
				}
				if (R == 2)
				{
					Buffer.ReturnByte();
					Count--;
					continue;
				}
				if (R < 0)
				{
					Buffer.ReturnByte();
					Count--;
					break;
				}
			}
			if (Count > 0)
			{
				// Bytes were used (shifts, incomplete groups) but the input ended first.
				Char = 0xFFFF;
				return Count;
			}
			Char = 0xFFFD;
			return 0;
		}

		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			uint High = 0;
			int i = 0;
			while (i < Count)
			{
				byte B = Buffer[Offset + i];
				i++;
				int R = Step7(B, ref High, out Char);
				if (R == 1)
					return i;
				if (R == 3)
				{
					if (i < Count && Buffer[Offset + i] == fShiftOut)
					{
						fState = TPlUTF7State.usDirect;
						Char = fShiftIn;
						return i + 1;
					}
					continue;
				}
				if (R == 2)
				{
					i--;
					continue;
				}
				if (R < 0)
				{
					i--;
					break;
				}
			}
			Char = (i > 0) ? 0xFFFFu : 0xFFFDu;
			return i;
		}
	}
}
