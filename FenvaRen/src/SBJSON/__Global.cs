/*
 * Provides shared helpers for reading and writing JSON text: error-message formats, literal names,
 * number conversion under a fixed culture, string quoting with escapes, and scanners. The scanners
 * walk a string by a ref Index up to an inclusive LastIndex. ExtractQuotedString and
 * SkipWhitespaces advance Index past what they consume, so a caller can chain them along one text.
 * Number parsing and formatting go through JsonCulture, which is built once when the type
 * initializes, so the decimal separator is a period whatever the machine's culture.
 */
using System;
using System.Text;

namespace SBJSON
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		public const String CJsonMimeType = "application/json";


		
		internal const string SEmptyValueName = "Empty value name not allowed";
		internal const string SUnknownEncoding = "Unknown encoding detected";
		internal const string SNilValue = "Nil values not allowed";
		internal const string SInvalidJsonTextFormat = "Invalid JSON text format";
		internal const string SInvalidValueType = "Not expected type of the value";
		internal const string SJsonObjectExpected = "Not expected type of the value";
		internal const string SInvalidBooleanValue = "Invalid boolean value [{0}]";
		internal const string SInvalidArrayIndex = "Array index out of bounds: {0}";
		internal const string SInvalidObjectIndex = "Value index out of bounds: {0}";
		internal const string SNameNotFound = "Name \"{0}\" was not found";
		internal const string SInvalidCharacter = "Invalid character \"{0}\" at position {1}";
		internal const string SInvalidRoot = "Invalid class of JSON root element ({0})";
		internal const string SUnexpectedChar = "\"{0}\" expected but \"{1}\" found at position {2}";
		internal const string SInvalidJsonObjectFormat  = "Invalid JSON object format at position {0}";
		internal const string SUnexpectedEndOfString = "Unexpected end of quoted string at position {0}";
		internal const string SUnknownEscapeSequence = "Unknown escape sequence at position {0}";
		internal const string SInvalidValueFormat = "Invalid JSON value format at position {0}";
		internal const string SInvalidLiteralName = "String \"{0}\" is not a valid literal name at position {1}";
		internal const string SInvalidNumberValue = "\"{0}\" is not a valid number at position {1}";
		internal const string SUnsupportedEncoding = "Unsupported encoding detected {0}";
		internal const string ValueNull = "null";
		internal const string ValueFalse = "false";
		internal const string ValueTrue	= "true";
		internal const string CRLF = "\r\n";



		/// <summary>
		/// Clones the invariant culture because InvariantCulture itself is read-only; only the
		/// clone can have its separator set.
		/// </summary>
		internal static System.Globalization.CultureInfo InitJsonCulture()
		{
			System.Globalization.CultureInfo Culture = System.Globalization.CultureInfo.InvariantCulture.Clone() as System.Globalization.CultureInfo;
			Culture.NumberFormat.NumberDecimalSeparator = ".";
			return Culture;
		}

		internal static string NumberToStr(double N)
		{
			return N.ToString(JsonCulture);
		}

		internal static double StrToNumber(string S)
		{
			return double.Parse(S, JsonCulture);
		}

		/// <summary>
		/// On a parse failure, returns false and leaves N at 0, unless DefaultExceptionHandler
		/// returns true, in which case the exception is rethrown. NumberStyles.Float accepts a
		/// sign, decimal point and exponent, so "-1.5e3" gives -1500.
		/// </summary>
		internal static bool TryStrToNumber(string S, out double N)
		{
			N = 0;
			try
			{
				N = double.Parse(S, System.Globalization.NumberStyles.Float, JsonCulture);
				return true;
			}
			catch (Exception E)
			{
				if ( SBUtils.__Global.DefaultExceptionHandler(E) )
					throw;
				else 
					return false;
			}
		}

		/// <summary>
		/// Parses S as hexadecimal, so "00e9" gives code 233 and C becomes that character. Failures
		/// follow the same handler rule as TryStrToNumber.
		/// </summary>
		internal static bool TryStrToChar(string S, out char C)
		{
			Int32 Code = 0;
			C = (char)0;
			bool res;
			try
			{
				Code = int.Parse(S, System.Globalization.NumberStyles.HexNumber, null);
				res = true;
			}
			catch (Exception E)
			{
				if ( SBUtils.__Global.DefaultExceptionHandler(E) )
					throw;
				else 
					res = false;
			}

			if (res)
				C = (char)Code;
			return res;
		}

		/// <summary>
		/// Accepts space, '!', '#' through '[', and everything from ']' upward. This excludes
		/// characters below space, the double quote and the backslash.
		/// </summary>
		internal static bool AllowedChar(char C)
		{
			return 
				(C == ' ') || (C == '!') ||
				((C >= '#') && (C <= '[')) ||
				(C >= ']');
		}

		internal static string QuoteString(string S)
		{
			StringBuilder Tmp = new StringBuilder("\"");

			// The conditional bound makes the loop run zero times for a null S.
			for (int I = 0; I <= (S == null ? 0 : S.Length) - 1; I ++)
			{
				if (AllowedChar(S[I]))
					Tmp.Append(S[I]);
				else
					switch (S[I])
					{
						case '"':
							Tmp.Append("\\\"");
							break;
						// reverse solidus
						case '\\':
							Tmp.Append("\\\\");
							break;
						// solidus
						case '/':
							Tmp.Append("\\/");
							break;
							// backspace
						case '\b':
							Tmp.Append("\\b");
							break;
							// formfeed
						case '\f':
							Tmp.Append("\\f");
							break;
							// newline
						case '\n':
							Tmp.Append("\\n");
							break;
							// carriage return
						case '\r':
							Tmp.Append("\\r");
							break;
							// horizontal tab
						case '\t':
							Tmp.Append("\\t");
							break;
							// 2-byte hexadecimal character code
						default:
							Tmp.Append("\\u");
							Tmp.Append(SBUtils.__Global.IntToHex((int)(S[I]), 4));
							break;
					}
			}
			Tmp.Append('\"');
			return Tmp.ToString();
		}

		/// <summary>
		/// Expects S[Index] to be the opening quote and LastIndex to be the last usable position,
		/// and leaves Index just past the closing quote. For the text "ab" starting at Index 0, it
		/// returns ab and leaves Index at 4.
		/// </summary>
		internal static string ExtractQuotedString (string S, ref int Index, int LastIndex)
		{
			StringBuilder Result = new StringBuilder();

			if (S[Index] != '\"')
				throw new EElJsonError(String.Format(SUnexpectedChar, '\"', S[Index], Index));
			Index ++;
			while (Index <= LastIndex)
			{
				switch (S[Index])
				{
					case '\"':
						Index ++;
						return Result.ToString();
					case '\\':
						Index ++;
						if (Index > LastIndex)
							throw new EElJsonError(String.Format(SUnexpectedEndOfString, Index));
						switch (S[Index])
						{
							// quotation mark
							case '\"':
								Result.Append('\"');
								break;
							// solidus
							case '/':
								Result.Append('/');
								break;
							// backspace
							case 'b':
								Result.Append('\b');
								break;
							// formfeed
							case 'f':
								Result.Append('\f');
								break;
							// newline
							case 'n':
								Result.Append('\n');
								break;
							// carriage return
							case 'r':
								Result.Append('\r');
								break;
							// horizontal tab
							case 't':
								Result.Append('\t');
								break;
							// 2-byte hexadecimal character code
							case 'u':
							{
								// The four hex digits occupy Index+1 to Index+4, so at least four
								// positions must remain after the 'u'. The Index += 4 below, plus
								// the loop's own increment, then lands just after them.
								if (LastIndex - Index < 4)
									throw new EElJsonError(string.Format(SUnknownEscapeSequence, Index - 1));
								char C;
								if (!TryStrToChar(SBStrUtils.__Global.StringSubstring(S, Index + 1, 4), out C))
									throw new EElJsonError(string.Format(SUnknownEscapeSequence, Index - 1));
								Result.Append(C);
								Index += 4;
								break;
							}
							// reverse solidus
							case '\\':
								Result.Append('\\');
							
								break;
							default:
								// Index - 1 reports the position of the backslash that started the
								// escape.
								throw new EElJsonError(string.Format(SUnknownEscapeSequence, Index - 1));
						}
						break;
					default:
						Result.Append(S[Index]);
						break;
				}
				Index ++;
			}
			// Reached when LastIndex is passed before any closing quote appears.
			throw new EElJsonError(String.Format(SUnexpectedEndOfString, Index));
		}

		internal static bool IsWhitespace(char C)
		{
			return	(C == ' ') || (C == '\r') || (C == '\n') || (C == '\t');
		}

		/// <summary>
		/// Returns whether a non-whitespace character remains, leaving Index on it.
		/// </summary>
		internal static bool SkipWhitespaces(string Text, ref int Index, int LastIndex)
		{
			while ( (Index <= LastIndex) && IsWhitespace(Text[Index]) )
				Index ++;
			return (Index <= LastIndex);
		}

		internal static string StringOfChar(char C, int Count)
		{
			return new string(C, Count);
		}

		/// <summary>
		/// True for a comma, a closing bracket or brace, or whitespace, which are the characters
		/// that can follow a value.
		/// </summary>
		internal static bool IsEndChar(char C)
		{
			return ( C == ',') || ( C == ']') || ( C == '}') || IsWhitespace(C);
		}

		/// <summary>
		/// Although it is declared after the methods, this field is initialized with the type,
		/// before any helper reads it.
		/// </summary>
		internal static System.Globalization.CultureInfo JsonCulture = InitJsonCulture();
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
}
