// Lost parts of SBXMLCore (the XML DOM and parser): the character-property table the parser reads
// with GetWhile/GetUntil, the XML 1.0 character classes (Appendix B, by Unicode category), the look-ahead
// strings of CheckForMulti, node-type and save-method codes.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace SBXMLCore
{
	/// <summary>Character-kind bits of XMLCharProps (the parser's GetWhile/GetUntil masks).</summary>
	[ComVisible(true)]
	[Flags]
	public enum ilNameChars
	{
		/// <summary>Letters, digits, '.', '_' and '-': what an encoding name is read with.</summary>
		ilBaseChar = 1,
		ilIdeographic = 2,
		ilCombiningChar = 4,
		ilDigit = 8,
		ilExtender = 16,
		/// <summary>Digits and '.', what a version number is read with.</summary>
		ilCdigit = 32,
		ilBlank = 64,
		/// <summary>Name characters after the first (Letter, Digit, '.', '-', '_', ':', CombiningChar, Extender).</summary>
		ilNameChar = 128,
		/// <summary>Anything but an apostrophe (single-quoted literal).</summary>
		ilNotApos = 1024,
		/// <summary>Anything but a quotation mark (double-quoted literal).</summary>
		ilNotQuot = 2048,
		ilDecDigit = 4096,
		ilHexDigit = 8192,
		/// <summary>Ends character data: '&lt;' and '&amp;'.</summary>
		ilTextEnd = 1 << 17,
		/// <summary>Ends a double-quoted attribute value: '&lt;', '&amp;', '"'.</summary>
		ilQuotValueEnd = 1 << 18,
		/// <summary>Ends a single-quoted attribute value: '&lt;', '&amp;', '\''.</summary>
		ilAposValueEnd = 1 << 19
	}

	/// <summary>Look-ahead strings of CheckForMulti (indexes of ExpectationsArray) and parse modes.</summary>
	[ComVisible(true)]
	public enum ilByte
	{
		ilTagBegin = 0,
		ilPIOpen = 1,
		ilComBegin = 2,
		ilDOCTYPEOpen = 3,
		/// <summary>Parse mode: plain 7-bit text.</summary>
		ilASCII7 = 4
	}

	/// <summary>DOM node type codes (as GetNodeType returns them).</summary>
	[ComVisible(true)]
	public enum TNodeType
	{
		ntElementNode = 1,
		ntAttributeNode = 2,
		ntTextNode = 3,
		ntCDATASectionNode = 4,
		ntEntityReferenceNode = 5,
		ntEntityNode = 6,
		ntProcessingInstructionNode = 7,
		ntCommentNode = 8,
		ntDocumentNode = 9,
		ntDTDNode = 10,
		ntDocumentFragmentNode = 11,
		ntNotationNode = 12
	}

	[ComVisible(true)]
	public enum TElXMLDOMNodeType
	{
		ntDocumentFragment = 11
	}

	[ComVisible(true)]
	public static class TXMLNodeType
	{
		public const int ntAttribute = 2;
	}

	[ComVisible(true)]
	public enum TXMLDOMSaveMethod
	{
		xmlmTraditional = 0,
		xmlmClassicGUI = 1,
		xmlmCanonical = 2,
		xmlmCanonicalWOComments = 3
	}

	[ComVisible(true)]
	public enum TSBXMLWriteCharMethod
	{
		scmDefault = 0,
		scmCanonicalization = 1
	}

	[ComVisible(true)]
	public class __Global
	{
		public static readonly string[] ExpectationsArray = new string[] { "<", "<?", "<!--", "<!DOCTYPE" };
		public static readonly int[] ExpectationLengthArray = new int[] { 1, 2, 4, 9 };

		public static int[] XMLCharProps;
		public static bool XMLCharPropsInitialized;

		public static void InitializeXMLCharProps()
		{
			int[] Props = new int[0x10000];
			for (int I = 0; I < Props.Length; I++)
			{
				char C = (char)I;
				int P = 0;
				bool Letter = isXMLBaseChar(C) || isXMLIdeographic(C);
				if (Letter || isXMLDigit(C) || C == '.' || C == '_' || C == '-')
					P |= (int)ilNameChars.ilBaseChar;
				if (isXMLIdeographic(C)) P |= (int)ilNameChars.ilIdeographic;
				if (isXMLCombining(C)) P |= (int)ilNameChars.ilCombiningChar;
				if (isXMLDigit(C)) P |= (int)ilNameChars.ilDigit;
				if (isXMLExtender(C)) P |= (int)ilNameChars.ilExtender;
				if ((C >= '0' && C <= '9') || C == '.') P |= (int)ilNameChars.ilCdigit;
				if (isXMLblank(C)) P |= (int)ilNameChars.ilBlank;
				if (Letter || isXMLDigit(C) || C == '.' || C == '-' || C == '_' || C == ':' || isXMLCombining(C) || isXMLExtender(C))
					P |= (int)ilNameChars.ilNameChar;
				if (C != '\'') P |= (int)ilNameChars.ilNotApos;
				if (C != '"') P |= (int)ilNameChars.ilNotQuot;
				if (C >= '0' && C <= '9') P |= (int)ilNameChars.ilDecDigit;
				if ((C >= '0' && C <= '9') || (C >= 'a' && C <= 'f') || (C >= 'A' && C <= 'F')) P |= (int)ilNameChars.ilHexDigit;
				if (C == '<' || C == '&')
					P |= (int)(ilNameChars.ilTextEnd | ilNameChars.ilQuotValueEnd | ilNameChars.ilAposValueEnd);
				if (C == '"') P |= (int)ilNameChars.ilQuotValueEnd;
				if (C == '\'') P |= (int)ilNameChars.ilAposValueEnd;
				Props[I] = P;
			}
			XMLCharProps = Props;
			XMLCharPropsInitialized = true;
		}

		public static bool isXMLblank(char c)
		{
			return c == ' ' || c == '\t' || c == '\r' || c == '\n';
		}

		/// <summary>ASCII letters A-Z, a-z.</summary>
		public static bool isletter(char c)
		{
			return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
		}

		public static bool isXMLIdeographic(char c)
		{
			return (c >= '\u4E00' && c <= '\u9FA5') || c == '\u3007' || (c >= '\u3021' && c <= '\u3029');
		}

		public static bool isXMLBaseChar(char c)
		{
			return char.IsLetter(c) && !isXMLIdeographic(c) && c <= '\uFFFD';
		}

		public static bool isXMLDigit(char c)
		{
			return CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.DecimalDigitNumber;
		}

		public static bool isXMLCombining(char c)
		{
			UnicodeCategory Cat = CharUnicodeInfo.GetUnicodeCategory(c);
			return Cat == UnicodeCategory.NonSpacingMark || Cat == UnicodeCategory.SpacingCombiningMark || Cat == UnicodeCategory.EnclosingMark;
		}

		public static bool isXMLExtender(char c)
		{
			return c == '\u00B7' || c == '\u02D0' || c == '\u02D1' || c == '\u0387' || c == '\u0640' || c == '\u0E46' || c == '\u0EC6' || c == '\u3005'
				|| (c >= '\u3031' && c <= '\u3035') || (c >= '\u309D' && c <= '\u309E') || (c >= '\u30FC' && c <= '\u30FE');
		}

		/// <summary>The first character of a name: Letter, '_' or ':'.</summary>
		public static bool isXMLnmtok1(char c)
		{
			return isXMLBaseChar(c) || isXMLIdeographic(c) || c == '_' || c == ':';
		}

		public static string XMLGetPrefix(string QName)
		{
			return SBXMLDefs.__Global.XMLGetPrefix(QName);
		}

		public static string XMLGetLocalName(string QName)
		{
			return SBXMLDefs.__Global.XMLGetLocalName(QName);
		}

		/// <summary>Fills Buffer from the stream's current position.</summary>
		public static void ReadArr(Stream AStream, byte[] Buffer)
		{
			int Done = 0;
			int Len = Buffer == null ? 0 : Buffer.Length;
			while (Done < Len)
			{
				int N = AStream.Read(Buffer, Done, Len - Done);
				if (N <= 0)
					break;
				Done += N;
			}
		}
	}
}
