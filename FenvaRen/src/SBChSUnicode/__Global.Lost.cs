// Lost functions of SBChSUnicode, written anew: the code point at the start of a string (a
// surrogate pair counts as one), and the string a table entry stands for (UTF-16 units written as
// 4-digit hex, read with ann).
namespace SBChSUnicode
{
	public static partial class __Global
	{
		internal static int GetCharCode(string S)
		{
			if (string.IsNullOrEmpty(S))
				return 0;
			if (S.Length >= 2 && char.IsHighSurrogate(S[0]) && char.IsLowSurrogate(S[1]))
				return char.ConvertToUtf32(S[0], S[1]);
			return S[0];
		}

		internal static string UnicodeValue(string Value)
		{
			System.Text.StringBuilder Result = new System.Text.StringBuilder();
			for (int i = 0; i + 3 < ((Value != null) ? Value.Length : 0); i += 4)
			{
				int Unit = 0;
				for (int j = 0; j < 4; j++)
					Unit = (Unit << 4) | ann((byte)Value[i + j]);
				Result.Append((char)Unit);
			}
			return Result.ToString();
		}
	}
}
