// Replacement for the crypto library's missing SBStrUtils unit (written from its callers): string, path,
// mask and OID helpers (0-based indices, out-of-range lengths clipped) and the string converter base class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using SBUtils;

namespace SBStrUtils
{
	/// <summary>Converts between strings and their UTF-8/UTF-16 byte forms; SBUnicode derives its charset-aware converter from it.</summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElStringConverter : TSBDisposableBase
	{
		protected string FDefCharset = "";

		public TElStringConverter() : base()
		{
		}

		public virtual byte[] StrToUtf8(string Source)
		{
			return Encoding.UTF8.GetBytes(Source ?? "");
		}

		public virtual string Utf8ToStr(byte[] Source)
		{
			return Source == null ? "" : Encoding.UTF8.GetString(Source);
		}

		public virtual byte[] StrToWideStr(string Source)
		{
			return Encoding.Unicode.GetBytes(Source ?? "");
		}

		public virtual string WideStrToStr(byte[] Source)
		{
			return Source == null ? "" : Encoding.Unicode.GetString(Source);
		}

		protected internal virtual void SetDefCharset(string Value)
		{
			FDefCharset = Value;
		}

		public string DefCharset
		{
			get { return FDefCharset; }
			set { SetDefCharset(value); }
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		public const string EmptyString = "";

		private static TElStringConverter G_StringConverter = new TElStringConverter();

		public static void SetGlobalStringConverter(TElStringConverter Converter)
		{
			G_StringConverter = Converter ?? new TElStringConverter();
		}

		#region Encodings

		public static byte[] StrToUTF8(string S)
		{
			return G_StringConverter.StrToUtf8(S);
		}

		public static string UTF8ToStr(byte[] Buffer)
		{
			return G_StringConverter.Utf8ToStr(Buffer);
		}

		/// <summary>The system's default (ANSI) encoding.</summary>
		public static byte[] StrToDefEncoding(string S)
		{
			return Encoding.Default.GetBytes(S ?? "");
		}

		public static string DefEncodingToStr(byte[] Buffer)
		{
			return Buffer == null ? "" : Encoding.Default.GetString(Buffer);
		}

		/// <summary>UTF-16LE text of Count bytes of Buffer from Offset.</summary>
		public static string WideStringOfEx(byte[] Buffer, long Offset, int Count)
		{
			int Len = (int)Math.Min(Count, SBUtils.__Global.Length(Buffer) - Offset);
			return Len <= 0 ? "" : Encoding.Unicode.GetString(Buffer, (int)Offset, Len & ~1);
		}

		public static string[] WideStringSplit(string S, char Separator)
		{
			return StringSplit(S, Separator);
		}

		#endregion

		#region Byte arrays

		public static byte[] Copy(byte[] Buffer)
		{
			return SBUtils.__Global.CloneArray(Buffer);
		}

		public static byte[] Copy(byte[] Buffer, int Index, int Count)
		{
			int Len = SBUtils.__Global.Length(Buffer);
			if (Index < 0)
				Index = 0;
			if (Count > Len - Index)
				Count = Len - Index;
			return SBUtils.__Global.CloneArray(Buffer, Index, Count);
		}

		public static byte[] SBCopy(byte[] Buffer)
		{
			return Copy(Buffer);
		}

		public static byte[] SBCopy(byte[] Buffer, int Index, int Count)
		{
			return Copy(Buffer, Index, Count);
		}

		public static void CopyOrCloneArray(byte[] Source, int Index, int Count, ref byte[] Dest)
		{
			Dest = Copy(Source, Index, Count);
		}

		/// <summary>0-based position of SubBuffer in Buffer at or after StartIndex, -1 if absent.</summary>
		public static int SBPos(byte[] SubBuffer, byte[] Buffer, int StartIndex)
		{
			int SubLen = SBUtils.__Global.Length(SubBuffer), Len = SBUtils.__Global.Length(Buffer);
			if (SubLen == 0)
				return -1;
			for (int i = Math.Max(StartIndex, 0); i <= Len - SubLen; i++)
				if (SBUtils.__Global.CompareMem(Buffer, i, SubBuffer, 0, SubLen))
					return i;
			return -1;
		}

		public static int SBLength(string S)
		{
			return S == null ? 0 : S.Length;
		}

		public static int SBLength(byte[] Buffer)
		{
			return SBUtils.__Global.Length(Buffer);
		}

		/// <summary>ASCII upper-case text of the bytes.</summary>
		public static string SBUppercase(byte[] Buffer)
		{
			return SBUtils.__Global.StringOfBytes(Buffer).ToUpperInvariant();
		}

		#endregion

		#region Strings

		public static bool StringIsEmpty(string S)
		{
			return string.IsNullOrEmpty(S);
		}

		public static string StringSubstring(string S, int StartIndex)
		{
			if (S == null || StartIndex >= S.Length)
				return "";
			return S.Substring(Math.Max(StartIndex, 0));
		}

		public static string StringSubstring(string S, int StartIndex, int Length)
		{
			if (S == null || StartIndex >= S.Length || Length <= 0)
				return "";
			if (StartIndex < 0)
				StartIndex = 0;
			return S.Substring(StartIndex, Math.Min(Length, S.Length - StartIndex));
		}

		public static bool StringEquals(string A, string B)
		{
			return string.Equals(A ?? "", B ?? "", StringComparison.Ordinal);
		}

		public static bool StringEquals(string A, string B, bool IgnoreCase)
		{
			return string.Equals(A ?? "", B ?? "", IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		public static bool StringEquals(string A, int AIndex, string B, int BIndex, int Length)
		{
			if (A == null || B == null || AIndex + Length > A.Length || BIndex + Length > B.Length)
				return false;
			return string.CompareOrdinal(A, AIndex, B, BIndex, Length) == 0;
		}

		public static bool SameText(string A, string B)
		{
			return StringEquals(A, B, true);
		}

		public static string StringTrim(string S)
		{
			return S == null ? "" : S.Trim();
		}

		public static string PathTrim(string S)
		{
			return StringTrim(S).TrimEnd('/', '\\');
		}

		public static string ZipPathTrim(string S)
		{
			return StringTrim(S).Trim('/');
		}

		public static int StringIndexOf(string S, char C)
		{
			return S == null ? -1 : S.IndexOf(C);
		}

		public static int StringIndexOf(string S, string Sub)
		{
			return S == null ? -1 : S.IndexOf(Sub, StringComparison.Ordinal);
		}

		public static int StringLastIndexOf(string S, char C)
		{
			return S == null ? -1 : S.LastIndexOf(C);
		}

		public static string StringRemove(string S, int StartIndex, int Count)
		{
			if (S == null || StartIndex >= S.Length)
				return S ?? "";
			return S.Remove(StartIndex, Math.Min(Count, S.Length - StartIndex));
		}

		public static string StringInsert(string S, int Index, string SubStr)
		{
			S = S ?? "";
			return S.Insert(Math.Min(Math.Max(Index, 0), S.Length), SubStr ?? "");
		}

		public static bool StringStartsWith(string S, string Prefix)
		{
			return StringStartsWith(S, Prefix, false);
		}

		public static bool StringStartsWith(string S, string Prefix, bool IgnoreCase)
		{
			return (S ?? "").StartsWith(Prefix ?? "", IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		public static bool StringEndsWith(string S, string Suffix)
		{
			return StringEndsWith(S, Suffix, false);
		}

		public static bool StringEndsWith(string S, string Suffix, bool IgnoreCase)
		{
			return (S ?? "").EndsWith(Suffix ?? "", IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		public static string StringPadRight(string S, char PadChar, int TotalLength)
		{
			return (S ?? "").PadRight(TotalLength, PadChar);
		}

		public static string[] StringSplit(string S, char Separator)
		{
			return StringSplit(S, Separator, false);
		}

		public static string[] StringSplit(string S, char Separator, bool RemoveEmptyEntries)
		{
			return (S ?? "").Split(new char[] { Separator }, RemoveEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
		}

		/// <summary>Splits "Name=Value" (or "Name: Value"); false when there is no separator.</summary>
		public static bool StringSplitPV(string S, out string Name, out string Value)
		{
			S = S ?? "";
			int i = S.IndexOfAny(new char[] { '=', ':' });
			if (i < 0)
			{
				Name = S.Trim();
				Value = "";
				return false;
			}
			Name = S.Substring(0, i).Trim();
			Value = S.Substring(i + 1).Trim();
			return true;
		}

		public static string LowerCase(string S)
		{
			return (S ?? "").ToLower();
		}

		public static string StringToLower(string S)
		{
			return (S ?? "").ToLower();
		}

		public static string StringToUpper(string S)
		{
			return (S ?? "").ToUpper();
		}

		public static string StringToLowerInvariant(string S)
		{
			return (S ?? "").ToLowerInvariant();
		}

		public static string StringToUpperInvariant(string S)
		{
			return (S ?? "").ToUpperInvariant();
		}

		public static char StringToUpperInvariant(char C)
		{
			return char.ToUpperInvariant(C);
		}

		public static string IntToStr(int Value)
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		public static string IntToStr(long Value)
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		public static int StrToInt(string S)
		{
			int Result;
			if (!TryStrToInt(S, out Result))
				throw new EConvertError("'" + S + "' is not a valid integer value");
			return Result;
		}

		public static int StrToIntDef(string S, int Default)
		{
			int Result;
			return TryStrToInt(S, out Result) ? Result : Default;
		}

		/// <summary>Decimal, or hex with a '$' or '0x' prefix, as Delphi's StrToInt.</summary>
		public static bool TryStrToInt(string S, out int Value)
		{
			S = (S ?? "").Trim();
			if (S.StartsWith("$"))
				return int.TryParse(S.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out Value);
			if (S.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return int.TryParse(S.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out Value);
			return int.TryParse(S, NumberStyles.Integer, CultureInfo.InvariantCulture, out Value);
		}

		public static void DecodeDateTime(DateTime Value, out ushort Year, out ushort Month, out ushort Day, out ushort Hour, out ushort Minute, out ushort Second, out ushort MilliSecond)
		{
			Year = (ushort)Value.Year;
			Month = (ushort)Value.Month;
			Day = (ushort)Value.Day;
			Hour = (ushort)Value.Hour;
			Minute = (ushort)Value.Minute;
			Second = (ushort)Value.Second;
			MilliSecond = (ushort)Value.Millisecond;
		}

		#endregion

		#region OIDs

		/// <summary>Dotted text of DER OID content bytes ("1.2.840.113549").</summary>
		public static string OIDToStr(byte[] OID)
		{
			int Len = SBUtils.__Global.Length(OID);
			if (Len == 0)
				return "";
			StringBuilder Sb = new StringBuilder();
			ulong Value = 0;
			bool First = true;
			for (int i = 0; i < Len; i++)
			{
				Value = (Value << 7) | (uint)(OID[i] & 0x7F);
				if ((OID[i] & 0x80) == 0)
				{
					if (First)
					{
						ulong Arc1 = Value < 40 ? 0UL : (Value < 80 ? 1UL : 2UL);
						Sb.Append(Arc1).Append('.').Append(Value - Arc1 * 40);
						First = false;
					}
					else
						Sb.Append('.').Append(Value);
					Value = 0;
				}
			}
			return Sb.ToString();
		}

		/// <summary>DER OID content bytes of dotted text; empty for malformed text.</summary>
		public static byte[] StrToOID(string S)
		{
			string[] Parts = StringTrim(S).Split('.');
			if (Parts.Length < 2)
				return SBUtils.__Global.EmptyArray();
			ulong[] Arcs = new ulong[Parts.Length];
			for (int i = 0; i < Parts.Length; i++)
				if (!ulong.TryParse(Parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out Arcs[i]))
					return SBUtils.__Global.EmptyArray();
			List<byte> Result = new List<byte>();
			for (int i = 1; i < Arcs.Length; i++)
			{
				ulong Value = i == 1 ? Arcs[0] * 40 + Arcs[1] : Arcs[i];
				List<byte> Chunk = new List<byte>();
				Chunk.Add((byte)(Value & 0x7F));
				while ((Value >>= 7) != 0)
					Chunk.Insert(0, (byte)(0x80 | (Value & 0x7F)));
				Result.AddRange(Chunk);
			}
			return Result.ToArray();
		}

		#endregion

		#region Paths and masks

		public static string PathConcatenate(string Path1, string Path2)
		{
			Path1 = Path1 ?? "";
			Path2 = Path2 ?? "";
			if (Path1.Length == 0)
				return Path2;
			if (Path2.Length == 0)
				return Path1;
			char Sep = (Path1.IndexOf('\\') >= 0 && Path1.IndexOf('/') < 0) ? '\\' : '/';
			return Path1.TrimEnd('/', '\\') + Sep + Path2.TrimStart('/', '\\');
		}

		public static string PathLastComponent(string Path)
		{
			string P = (Path ?? "").TrimEnd('/', '\\');
			int i = P.LastIndexOfAny(new char[] { '/', '\\' });
			return i < 0 ? P : P.Substring(i + 1);
		}

		public static string PathCutFirstComponent(string Path)
		{
			string P = (Path ?? "").TrimStart('/', '\\');
			int i = P.IndexOfAny(new char[] { '/', '\\' });
			return i < 0 ? "" : P.Substring(i + 1);
		}

		public static string ZipPathFirstComponent(string Path)
		{
			string P = (Path ?? "").TrimStart('/', '\\');
			int i = P.IndexOfAny(new char[] { '/', '\\' });
			return i < 0 ? P : P.Substring(0, i);
		}

		public static bool PathIsDirectory(string Path)
		{
			return !string.IsNullOrEmpty(Path) && (Path.EndsWith("/") || Path.EndsWith("\\"));
		}

		public static string PathReverseSlashes(string Path)
		{
			return (Path ?? "").Replace('/', '\\');
		}

		public static string ZipPathReverseSlashes(string Path)
		{
			return (Path ?? "").Replace('\\', '/');
		}

		public static string SBExtractFileName(string Path)
		{
			string P = Path ?? "";
			int i = P.LastIndexOfAny(new char[] { '/', '\\', ':' });
			return i < 0 ? P : P.Substring(i + 1);
		}

		public static string SBExtractFilePath(string Path)
		{
			string P = Path ?? "";
			int i = P.LastIndexOfAny(new char[] { '/', '\\', ':' });
			return i < 0 ? "" : P.Substring(0, i + 1);
		}

		public static string SBExtractFileExt(string Path)
		{
			string Name = SBExtractFileName(Path);
			int i = Name.LastIndexOf('.');
			return i < 0 ? "" : Name.Substring(i);
		}

		public static string ReplaceExt(string FileName, string NewExt)
		{
			string Ext = SBExtractFileExt(FileName);
			return (FileName ?? "").Substring(0, (FileName ?? "").Length - Ext.Length) + NewExt;
		}

		public static bool IsFileMask(string S)
		{
			return (S ?? "").IndexOfAny(new char[] { '*', '?' }) >= 0;
		}

		public static string ExtractPathFromMask(string Mask)
		{
			return SBExtractFilePath(Mask);
		}

		/// <summary>Whether FileName matches a mask of '*' and '?' wildcards.</summary>
		public static bool FilenameMatchesMask(string FileName, string Mask, bool CaseSensitive)
		{
			string Pattern = "^" + Regex.Escape(Mask ?? "").Replace("\\*", ".*").Replace("\\?", ".") + "$";
			return Regex.IsMatch(FileName ?? "", Pattern, CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
		}

		/// <summary>Path against a mask path: '*' and '?' stay within one component, separators '/' or '\' alike.</summary>
		public static bool PathMatchesMask(string Path, string Mask, bool CaseSensitive)
		{
			string P = (Path ?? "").Replace('\\', '/').Trim('/');
			string M = (Mask ?? "").Replace('\\', '/').Trim('/');
			string Pattern = "^" + Regex.Escape(M).Replace("\\*", "[^/]*").Replace("\\?", "[^/]") + "$";
			return Regex.IsMatch(P, Pattern, CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
		}

		/// <summary>Whether a host name matches a certificate name, which may start with one "*." wildcard label.</summary>
		public static bool DomainNameMatchesCertSN(string DomainName, string CertName)
		{
			string D = (DomainName ?? "").TrimEnd('.').ToLowerInvariant();
			string C = (CertName ?? "").TrimEnd('.').ToLowerInvariant();
			if (C.Length == 0 || D.Length == 0)
				return false;
			if (C.StartsWith("*."))
			{
				int i = D.IndexOf('.');
				return i > 0 && D.Substring(i + 1) == C.Substring(2);
			}
			return D == C;
		}

		/// <summary>Splits scheme://user:password@host:port/path?query#anchor; Port keeps its value when the URL names none.</summary>
		public static void ParseURL(string URL, bool SingleNameIsPage, ref string Protocol, ref string Username, ref string Password, ref string Host, ref ushort Port, ref string Path, ref string Anchor, ref string Parameters)
		{
			string S = URL ?? "";
			int i = S.IndexOf("://", StringComparison.Ordinal);
			if (i >= 0)
			{
				Protocol = S.Substring(0, i);
				S = S.Substring(i + 3);
			}
			else
				Protocol = "";
			i = S.IndexOf('#');
			if (i >= 0)
			{
				Anchor = S.Substring(i + 1);
				S = S.Substring(0, i);
			}
			else
				Anchor = "";
			i = S.IndexOf('?');
			if (i >= 0)
			{
				Parameters = S.Substring(i + 1);
				S = S.Substring(0, i);
			}
			else
				Parameters = "";
			i = S.IndexOf('/');
			string Authority = i >= 0 ? S.Substring(0, i) : S;
			Path = i >= 0 ? S.Substring(i) : "";
			if (i < 0 && SingleNameIsPage && Protocol.Length == 0)
			{
				Path = Authority;
				Authority = "";
			}
			i = Authority.LastIndexOf('@');
			Username = "";
			Password = "";
			if (i >= 0)
			{
				string Cred = Authority.Substring(0, i);
				Authority = Authority.Substring(i + 1);
				int j = Cred.IndexOf(':');
				Username = j >= 0 ? Cred.Substring(0, j) : Cred;
				Password = j >= 0 ? Cred.Substring(j + 1) : "";
			}
			i = Authority.LastIndexOf(':');
			if (i >= 0 && Authority.IndexOf(']', i) < 0)
			{
				ushort P;
				if (ushort.TryParse(Authority.Substring(i + 1), out P))
					Port = P;
				Authority = Authority.Substring(0, i);
			}
			Host = Authority;
		}

		#endregion
	}

}
