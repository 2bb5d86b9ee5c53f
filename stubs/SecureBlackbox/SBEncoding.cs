// Replacement for the missing unit functions of the crypto library's SBEncoding unit (written from their
// callers): Base64 (one-shot and streaming through TSBBase64Context), Base64url, Base32 and Base16.
// Callers pass an output buffer and its size; a too small buffer returns failure and the size needed.
using System;
using System.Collections.Generic;
using System.Text;
using SBTypes;

namespace SBEncoding
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		public const int BASE64_DECODE_OK = 0;
		public const int BASE64_DECODE_INVALID_CHARACTER = 1;
		public const int BASE64_DECODE_WRONG_DATA_SIZE = 2;
		public const int BASE64_DECODE_NOT_ENOUGH_SPACE = 3;

		private const string B64Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
		private const string B64UrlAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
		private const string B32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
		private const int DefaultLineSize = 64;

		#region One-shot Base64

		private static string ToBase64(byte[] Buffer, int Start, int Count, bool WrapLines)
		{
			string S = Convert.ToBase64String(Buffer ?? new byte[0], Start, Count);
			if (!WrapLines || S.Length <= DefaultLineSize)
				return S;
			StringBuilder Sb = new StringBuilder();
			for (int i = 0; i < S.Length; i += DefaultLineSize)
			{
				if (i > 0)
					Sb.Append("\r\n");
				Sb.Append(S, i, Math.Min(DefaultLineSize, S.Length - i));
			}
			return Sb.ToString();
		}

		/// <summary>Decodes Base64 text, skipping whitespace; null when the text is not Base64.</summary>
		private static byte[] FromBase64(byte[] Text, int Start, int Count, bool Liberal)
		{
			StringBuilder Sb = new StringBuilder(Count);
			for (int i = Start; i < Start + Count; i++)
			{
				char c = (char)Text[i];
				if (B64Alphabet.IndexOf(c) >= 0 || c == '=')
					Sb.Append(c);
				else if (c == '-' || c == '_')
					Sb.Append(c == '-' ? '+' : '/');
				else if (!char.IsWhiteSpace(c) && c != '\0' && !Liberal)
					return null;
			}
			string S = Sb.ToString().TrimEnd('=');
			if (S.Length % 4 == 1)
				return null;
			S = S.PadRight((S.Length + 3) / 4 * 4, '=');
			try
			{
				return Convert.FromBase64String(S);
			}
			catch (FormatException)
			{
				return null;
			}
		}

		public static bool Base64Encode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool WrapLines)
		{
			byte[] R = Encoding.ASCII.GetBytes(ToBase64(InBuffer, 0, SBUtils.__Global.Length(InBuffer), WrapLines));
			return PutOut(R, ref OutBuffer, 0, ref OutSize);
		}

		public static string Base64Encode(byte[] InBuffer)
		{
			return ToBase64(InBuffer, 0, SBUtils.__Global.Length(InBuffer), false);
		}

		public static string Base64EncodeArray(byte[] InBuffer, bool WrapLines)
		{
			return ToBase64(InBuffer, 0, SBUtils.__Global.Length(InBuffer), WrapLines);
		}

		public static string Base64EncodeString(string S, bool WrapLines)
		{
			return Base64EncodeArray(SBUtils.__Global.BytesOfString(S), WrapLines);
		}

		public static byte[] Base64EncodeBinary(byte[] InBuffer, bool WrapLines)
		{
			return Encoding.ASCII.GetBytes(Base64EncodeArray(InBuffer, WrapLines));
		}

		public static int Base64Decode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			return Base64Decode(InBuffer, 0, SBUtils.__Global.Length(InBuffer), ref OutBuffer, 0, ref OutSize, false);
		}

		public static int Base64Decode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool LiberalMode)
		{
			return Base64Decode(InBuffer, 0, SBUtils.__Global.Length(InBuffer), ref OutBuffer, 0, ref OutSize, LiberalMode);
		}

		public static int Base64Decode(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			return Base64Decode(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, false);
		}

		private static int Base64Decode(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize, bool LiberalMode)
		{
			byte[] R = FromBase64(InBuffer, InIndex, InSize, LiberalMode);
			if (R == null)
			{
				OutSize = 0;
				return BASE64_DECODE_INVALID_CHARACTER;
			}
			return PutOut(R, ref OutBuffer, OutIndex, ref OutSize) ? BASE64_DECODE_OK : BASE64_DECODE_NOT_ENOUGH_SPACE;
		}

		public static byte[] Base64Decode(string S)
		{
			return Base64DecodeArray(S);
		}

		public static byte[] Base64DecodeArray(string S)
		{
			byte[] Text = SBUtils.__Global.BytesOfString(S);
			return FromBase64(Text, 0, Text.Length, false) ?? SBUtils.__Global.EmptyArray();
		}

		public static byte[] Base64DecodeBinary(byte[] Text)
		{
			return FromBase64(Text, 0, SBUtils.__Global.Length(Text), false) ?? SBUtils.__Global.EmptyArray();
		}

		/// <summary>Base64 held as UTF-16LE text.</summary>
		public static int Base64UnicodeDecode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			return Base64UnicodeDecode(InBuffer, 0, SBUtils.__Global.Length(InBuffer), ref OutBuffer, 0, ref OutSize);
		}

		public static int Base64UnicodeDecode(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			byte[] Text = SBUtils.__Global.BytesOfString(Encoding.Unicode.GetString(InBuffer, InIndex, InSize & ~1));
			return Base64Decode(Text, 0, Text.Length, ref OutBuffer, OutIndex, ref OutSize, false);
		}

		public static string Base64ToBase64Url(string S)
		{
			return (S ?? "").Replace("\r", "").Replace("\n", "").TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		public static string Base64UrlToBase64(string S)
		{
			S = (S ?? "").Replace('-', '+').Replace('_', '/');
			return S.PadRight((S.Length + 3) / 4 * 4, '=');
		}

		private static bool PutOut(byte[] R, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (OutSize < R.Length || SBUtils.__Global.Length(OutBuffer) < OutIndex + R.Length)
			{
				OutSize = R.Length;
				return false;
			}
			SBUtils.__Global.SBMove(R, 0, OutBuffer, OutIndex, R.Length);
			OutSize = R.Length;
			return true;
		}

		#endregion

		#region Streaming Base64

		public static void B64InitializeEncoding(ref TSBBase64Context Ctx, int LineSize, TSBEOLMarker fEOL, bool TrailingEOL)
		{
			Ctx.Tail = null;
			Ctx.EOL = null;
			Ctx.OutBuf = null;
			Ctx.Initialize();
			Ctx.TailBytes = 0;
			Ctx.LineWritten = 0;
			Ctx.LineSize = LineSize;
			Ctx.TrailingEol = TrailingEOL;
			Ctx.PutFirstEol = false;
			Ctx.LiberalMode = false;
			Ctx.EQUCount = 0;
			Ctx.UseUrlAlphabet = false;
			switch (fEOL)
			{
				case TSBEOLMarker.emCRLF: Ctx.EOL[0] = 13; Ctx.EOL[1] = 10; Ctx.EOLSize = 2; break;
				case TSBEOLMarker.emCR: Ctx.EOL[0] = 13; Ctx.EOLSize = 1; break;
				case TSBEOLMarker.emLF: Ctx.EOL[0] = 10; Ctx.EOLSize = 1; break;
				default: Ctx.EOLSize = 0; break;
			}
		}

		public static void B64InitializeDecoding(ref TSBBase64Context Ctx)
		{
			B64InitializeEncoding(ref Ctx, 0, TSBEOLMarker.emNone, false);
		}

		public static void B64InitializeDecoding(ref TSBBase64Context Ctx, bool LiberalMode)
		{
			B64InitializeDecoding(ref Ctx);
			Ctx.LiberalMode = LiberalMode;
		}

		private static void PutChar(ref TSBBase64Context Ctx, List<byte> Out, char C)
		{
			if (Ctx.LineSize > 0 && Ctx.LineWritten == Ctx.LineSize && Ctx.EOLSize > 0)
			{
				for (int i = 0; i < Ctx.EOLSize; i++)
					Out.Add(Ctx.EOL[i]);
				Ctx.LineWritten = 0;
			}
			Out.Add((byte)C);
			Ctx.LineWritten++;
		}

		private static void EncodeGroup(ref TSBBase64Context Ctx, List<byte> Out, byte[] G, int N)
		{
			string A = Ctx.UseUrlAlphabet ? B64UrlAlphabet : B64Alphabet;
			int V = (G[0] << 16) | ((N > 1 ? G[1] : 0) << 8) | (N > 2 ? G[2] : 0);
			PutChar(ref Ctx, Out, A[(V >> 18) & 63]);
			PutChar(ref Ctx, Out, A[(V >> 12) & 63]);
			if (N > 1) PutChar(ref Ctx, Out, A[(V >> 6) & 63]); else if (!Ctx.UseUrlAlphabet) PutChar(ref Ctx, Out, '=');
			if (N > 2) PutChar(ref Ctx, Out, A[V & 63]); else if (!Ctx.UseUrlAlphabet) PutChar(ref Ctx, Out, '=');
		}

		public static bool B64Encode(ref TSBBase64Context Ctx, byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TSBBase64Context C = Ctx;
			C.Tail = (byte[])Ctx.Tail.Clone();
			List<byte> Out = new List<byte>();
			for (int i = 0; i < InSize; i++)
			{
				C.Tail[C.TailBytes++] = InBuffer[InIndex + i];
				if (C.TailBytes == 3)
				{
					EncodeGroup(ref C, Out, C.Tail, 3);
					C.TailBytes = 0;
				}
			}
			if (!PutOut(Out.ToArray(), ref OutBuffer, OutIndex, ref OutSize))
				return false;
			Ctx = C;
			return true;
		}

		public static bool B64FinalizeEncoding(ref TSBBase64Context Ctx, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TSBBase64Context C = Ctx;
			List<byte> Out = new List<byte>();
			if (C.TailBytes > 0)
				EncodeGroup(ref C, Out, C.Tail, C.TailBytes);
			if (C.TrailingEol && C.LineWritten > 0)
				for (int i = 0; i < C.EOLSize; i++)
					Out.Add(C.EOL[i]);
			if (!PutOut(Out.ToArray(), ref OutBuffer, OutIndex, ref OutSize))
				return false;
			C.TailBytes = 0;
			C.LineWritten = 0;
			Ctx = C;
			return true;
		}

		private static int DecodeChar(char c)
		{
			int i = B64Alphabet.IndexOf(c);
			if (i < 0)
				i = B64UrlAlphabet.IndexOf(c);
			return i;
		}

		/// <summary>Decodes a piece of Base64 text; whitespace is skipped, other foreign characters fail unless LiberalMode.</summary>
		public static bool B64Decode(ref TSBBase64Context Ctx, byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TSBBase64Context C = Ctx;
			C.Tail = (byte[])Ctx.Tail.Clone();
			List<byte> Out = new List<byte>();
			for (int i = 0; i < InSize; i++)
			{
				char ch = (char)InBuffer[InIndex + i];
				if (ch == '=')
				{
					C.EQUCount++;
					continue;
				}
				int v = DecodeChar(ch);
				if (v < 0)
				{
					if (char.IsWhiteSpace(ch) || ch == '\0' || C.LiberalMode)
						continue;
					OutSize = 0;
					return false;
				}
				if (C.EQUCount > 0 && !C.LiberalMode)
				{
					OutSize = 0;
					return false;
				}
				C.Tail[C.TailBytes++] = (byte)v;
				if (C.TailBytes == 4)
				{
					int V = (C.Tail[0] << 18) | (C.Tail[1] << 12) | (C.Tail[2] << 6) | C.Tail[3];
					Out.Add((byte)(V >> 16));
					Out.Add((byte)(V >> 8));
					Out.Add((byte)V);
					C.TailBytes = 0;
				}
			}
			if (!PutOut(Out.ToArray(), ref OutBuffer, OutIndex, ref OutSize))
				return false;
			Ctx = C;
			return true;
		}

		public static bool B64FinalizeDecoding(ref TSBBase64Context Ctx, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			List<byte> Out = new List<byte>();
			if (Ctx.TailBytes == 1)
			{
				OutSize = 0;
				return false;
			}
			if (Ctx.TailBytes > 1)
			{
				int V = (Ctx.Tail[0] << 18) | (Ctx.Tail[1] << 12) | (Ctx.TailBytes > 2 ? Ctx.Tail[2] << 6 : 0);
				Out.Add((byte)(V >> 16));
				if (Ctx.TailBytes > 2)
					Out.Add((byte)(V >> 8));
			}
			if (!PutOut(Out.ToArray(), ref OutBuffer, OutIndex, ref OutSize))
				return false;
			Ctx.TailBytes = 0;
			Ctx.EQUCount = 0;
			return true;
		}

		#endregion

		#region Base32 and Base16

		public static string Base32EncodeBuffer(byte[] Buffer, bool UsePadding)
		{
			StringBuilder Sb = new StringBuilder();
			int Len = SBUtils.__Global.Length(Buffer);
			for (int i = 0; i < Len; i += 5)
			{
				int n = Math.Min(5, Len - i);
				ulong V = 0;
				for (int j = 0; j < 5; j++)
					V = (V << 8) | (j < n ? Buffer[i + j] : (byte)0);
				int Chars = (n * 8 + 4) / 5;
				for (int j = 0; j < 8; j++)
				{
					if (j < Chars)
						Sb.Append(B32Alphabet[(int)((V >> (35 - j * 5)) & 31)]);
					else if (UsePadding)
						Sb.Append('=');
				}
			}
			return Sb.ToString();
		}

		/// <summary>Hex text (case-insensitive, whitespace ignored) to bytes; empty when malformed.</summary>
		public static byte[] Base16DecodeString(string S)
		{
			StringBuilder Hex = new StringBuilder();
			foreach (char c in S ?? "")
			{
				if (Uri.IsHexDigit(c))
					Hex.Append(c);
				else if (!char.IsWhiteSpace(c))
					return SBUtils.__Global.EmptyArray();
			}
			if (Hex.Length % 2 != 0)
				return SBUtils.__Global.EmptyArray();
			byte[] Result = new byte[Hex.Length / 2];
			for (int i = 0; i < Result.Length; i++)
				Result[i] = Convert.ToByte(Hex.ToString(i * 2, 2), 16);
			return Result;
		}

		#endregion
	}
}
