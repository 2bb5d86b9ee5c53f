/*
 * Parses and serializes JSON documents whose root is an object or an array. The string Read picks
 * the root kind from the first non-whitespace character and passes a shared Index cursor to that
 * entity's own Read, which advances it. The byte Read rejects UTF-16 and UTF-32 input by its
 * zero-byte pattern, decodes the rest as UTF-8 and then calls the string Read. Public Write
 * overloads check the root kind and call the protected Write, with WrapLines set for the indented
 * forms; the byte-array and stream forms UTF-8-encode that string.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;

namespace SBJSON
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public abstract class TElJsonEntity : TSBDisposableBase
	{
		/// <summary>
		/// Parses one entity starting at Text[Index] and leaves Index just past what it consumed;
		/// LastIndex is the last readable position, so callers pass Length - 1.
		/// </summary>
		protected internal abstract void Read(string Text, ref int Index, int LastIndex);
		/// <summary>
		/// Returns the entity's JSON text; WrapLines selects the indented layout, in which
		/// IndentLevel is counted in units of CharsPerIndentLevel copies of IndentChar.
		/// </summary>
		protected internal abstract string Write(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, ushort IndentLevel);

		public abstract void Assign(TElJsonEntity Source);

		public abstract TElJsonEntity Clone();

		public static TElJsonEntity Read(string Text)
		{
			// A null string counts as length 0 and is rejected like an empty one.
			int Len = ((System.String)Text)?.Length ?? 0;

			if (Len == 0)
			{
				throw new EElJsonError("Invalid JSON text format");
			}

			int Index = 0;
			int LastIndex = Len - 1;
			__Global.SkipWhitespaces(Text, ref Index, LastIndex);
			// A cursor on the last character after skipping whitespace leaves one character, which
			// cannot hold a complete object or array, e.g. "  {".
			if (Index == LastIndex)
			{
				throw new EElJsonError("Invalid JSON text format");
			}

			// Create JSON entity according to first non-whitespace character
			TElJsonEntity Result = null;
			if (Text[Index] == '{')
			{
				Result = new TElJsonObject();
			}
			else if (Text[Index] == '[')
			{
				Result = new TElJsonArray();
			}
			else
			{
				throw new EElJsonError(string.Format("Invalid character \"{0}\" at position {1}", Text[Index], Index));
			}

			// If the entity's Read throws, the partly built root is freed before the exception is
			// rethrown, so the caller gets no half-parsed tree.
			try
			{
				Result.Read(Text, ref Index, LastIndex);
			}
			catch (Exception)
			{
				object tempObj = Result;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				Result = (TElJsonEntity)tempObj;
				throw;
			}

			return Result;
		}

		public static TElJsonEntity Read(byte[] Buffer)
		{
			return Read(Buffer, 0, ((System.Array)Buffer)?.Length ?? 0);
		}

		public static TElJsonEntity Read(byte[] Buffer, int StartIndex, int Length)
		{
			byte[] TempBuf = null;
			// A range running past the buffer end is clamped: for a 10-byte buffer, StartIndex 6
			// and Length 8 give Length 4.
			if (StartIndex + Length > ((System.Array)Buffer).Length)
			{
				Length = ((System.Array)Buffer).Length - StartIndex;
			}

			// Two bytes are needed to inspect the encoding pattern, and the shortest root this
			// reader accepts, "{}" or "[]", is two bytes.
			if (Length < 2)
			{
				throw new EElJsonError("Invalid JSON text format");
			}

			// A zero among the first two or four bytes marks a UTF-16 or UTF-32 encoding; only a
			// non-zero first pair, e.g. 0x7B 0x22, goes on to UTF-8 decoding.
			byte Character = Buffer[StartIndex];
			byte SecondByte = Buffer[StartIndex + 1];

			// UTF-32BE, example: {0000}
			if (Character == 0 && SecondByte == 0)
			{
				throw new EElJsonError(string.Format("Unsupported encoding detected {0}", "UTF-32BE"));
			}

			// UTF-16BE, example: {0x00, 0x20}
			if (Character == 0 && SecondByte != 0)
			{
				throw new EElJsonError(string.Format("Unsupported encoding detected {0}", "UTF-16BE"));
			}

			// A non-zero byte followed by zero is read as little-endian; bytes 2 and 3 separate
			// the 32-bit form (both zero) from the 16-bit form (non-zero, then zero).
			if (Character != 0 && SecondByte == 0)
			{
				// UTF-32LE, example: {0x20 0x00 0x00 0x00}
				if (Length < 4)
				{
					throw new EElJsonError("Invalid JSON text format");
				}

				Character = Buffer[StartIndex + 2];
				SecondByte = Buffer[StartIndex + 3];

				if (Character == 0 && SecondByte == 0)
				{
					throw new EElJsonError(string.Format("Unsupported encoding detected {0}", "UTF-32LE"));
				}

				// UTF-16LE, example: {0x20 0x00}
				if (Character != 0 && SecondByte == 0)
				{
					throw new EElJsonError(string.Format("Unsupported encoding detected {0}", "UTF-16LE"));
				}

				// Any other pattern, such as 0x7B 0x00 0x7D 0x7D, matches neither form.
				throw new EElJsonError("Unknown encoding detected");
			}

			// The slice is copied out so that UTF8ToStr sees exactly Length bytes starting at
			// StartIndex.
			SBUtils.__Global.SetLength(ref TempBuf, Length);
			SBUtils.__Global.SBMove(Buffer, StartIndex, TempBuf, 0, Length);

			string S = SBStrUtils.__Global.UTF8ToStr(TempBuf);
			SBUtils.__Global.ReleaseArray(ref TempBuf);

			TElJsonEntity Result = Read(S);
			return Result;
		}

		public string Write()
		{
			// Only an object or array may be written as a document root; a bare TElJsonValue is
			// refused.
			if (!(this is TElJsonObject) && !(this is TElJsonArray))
			{
				throw new EElJsonError(string.Format("Invalid class of JSON root element ({0})", this.GetType().FullName));
			}

			// Compact form: no line breaks, and every indent argument is zero.
			return Write(false, '\0', 0, 0);
		}

		public string Write(char IndentChar, int CharsPerIndentLevel)
		{
			if (!(this is TElJsonObject) && !(this is TElJsonArray))
			{
				throw new EElJsonError(string.Format("Invalid class of JSON root element ({0})", this.GetType().FullName));
			}

			// CharsPerIndentLevel is narrowed to a byte, so only its low eight bits count (258
			// becomes 2); the root starts at indent level 0.
			return Write(true, IndentChar, (byte)CharsPerIndentLevel, 0);
		}

		public int Write(ref byte[] Buffer, int StartIndex)
		{
			byte[] TempBuf = SBStrUtils.__Global.StrToUTF8(Write());
			int Size = ((System.Array)TempBuf)?.Length ?? 0;

			// The buffer grows only when the text does not fit after StartIndex: a 10-byte buffer
			// with StartIndex 8 and 5 encoded bytes is resized to 13, while a larger buffer keeps
			// its size.
			if (Size > (((System.Array)Buffer)?.Length ?? 0) - StartIndex)
			{
				SBUtils.__Global.SetLength(ref Buffer, StartIndex + Size);
			}
			SBUtils.__Global.SBMove(TempBuf, 0, Buffer, StartIndex, Size);

			SBUtils.__Global.ReleaseArray(ref TempBuf);

			// Returns the number of bytes written, not the buffer's length.
			return Size;
		}

		public int Write(char IndentChar, int CharsPerIndentLevel, ref byte[] Buffer, int StartIndex)
		{
			byte[] TempBuf = SBStrUtils.__Global.StrToUTF8(Write(IndentChar, CharsPerIndentLevel));
			int Size = ((System.Array)TempBuf)?.Length ?? 0;

			// Same growth rule as the compact overload.
			if (Size > (((System.Array)Buffer)?.Length ?? 0) - StartIndex)
			{
				SBUtils.__Global.SetLength(ref Buffer, StartIndex + Size);
			}
			SBUtils.__Global.SBMove(TempBuf, 0, Buffer, StartIndex, Size);

			SBUtils.__Global.ReleaseArray(ref TempBuf);

			return Size;
		}

		public int Write(Stream Stream)
		{
			byte[] TempBuf = SBStrUtils.__Global.StrToUTF8(Write());
			int Size = ((System.Array)TempBuf)?.Length ?? 0;

			// The encoded text is written in one call at the stream's current position.
			Stream.Write(TempBuf, 0, Size);

			SBUtils.__Global.ReleaseArray(ref TempBuf);

			return Size;
		}

		public int Write(char IndentChar, int CharsPerIndentLevel, Stream Stream)
		{
			byte[] TempBuf = SBStrUtils.__Global.StrToUTF8(Write(IndentChar, CharsPerIndentLevel));
			int Size = ((System.Array)TempBuf)?.Length ?? 0;

			Stream.Write(TempBuf, 0, Size);

			SBUtils.__Global.ReleaseArray(ref TempBuf);

			return Size;
		}
	}
}
