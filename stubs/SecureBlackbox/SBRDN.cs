// Replacement for the lost unit functions of the crypto library's SBRDN unit: comparison of
// distinguished names and string helpers (the unit's classes are in FenvaRen/src/SBRDN).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SBRDN
{
	[ComVisible(true)]
	public class __Global
	{
		public static string GetRDNStringValue(TElRelativeDistinguishedName RDN, int Index)
		{
			return SBASN1Tree.__Global.ASN1ReadString(RDN[Index], RDN.get_Tags(Index));
		}

		/// <summary>Same attributes with the same values in the same order (string types not compared).</summary>
		public static bool CompareRDN(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2)
		{
			if (Name1.Count != Name2.Count)
				return false;
			for (int i = 0; i < Name1.Count; i++)
				if (!SBUtils.__Global.CompareContent(Name1.get_OIDs(i), Name2.get_OIDs(i)) || !SBUtils.__Global.CompareContent(Name1[i], Name2[i]))
					return false;
			return true;
		}

		/// <summary>Same attributes with the same values, in any order.</summary>
		public static bool NonstrictCompareRDN(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2)
		{
			return Name1.Count == Name2.Count && Name1.Contains(Name2, true) && Name2.Contains(Name1, true);
		}

		/// <summary>Same attributes in the same order whose values read as the same text.</summary>
		public static bool CompareRDNAsStrings(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2)
		{
			if (Name1.Count != Name2.Count)
				return false;
			for (int i = 0; i < Name1.Count; i++)
				if (!SBUtils.__Global.CompareContent(Name1.get_OIDs(i), Name2.get_OIDs(i)) || GetRDNStringValue(Name1, i) != GetRDNStringValue(Name2, i))
					return false;
			return true;
		}

		/// <summary>
		/// Same attributes in any order whose values read as the same text, ignoring case and
		/// surrounding blanks.
		/// </summary>
		public static bool NonstrictCompareRDNAsStrings(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2)
		{
			if (Name1.Count != Name2.Count)
				return false;
			bool[] Used = new bool[Name2.Count];
			for (int i = 0; i < Name1.Count; i++)
			{
				bool Found = false;
				for (int j = 0; j < Name2.Count && !Found; j++)
					if (!Used[j] && SBUtils.__Global.CompareContent(Name1.get_OIDs(i), Name2.get_OIDs(j)) &&
						string.Equals(GetRDNStringValue(Name1, i).Trim(), GetRDNStringValue(Name2, j).Trim(), StringComparison.OrdinalIgnoreCase))
					{
						Used[j] = true;
						Found = true;
					}
				if (!Found)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Escapes a value for a DN string: the characters , = + &lt; &gt; \ ; " get a backslash,
		/// as do a leading '#' and leading or trailing spaces.
		/// </summary>
		public static string RDNEncodeSpecialCharacters(string Value)
		{
			if (string.IsNullOrEmpty(Value))
				return Value;
			StringBuilder Result = new StringBuilder();
			for (int i = 0; i < Value.Length; i++)
			{
				char C = Value[i];
				if ((C == ' ' && (i == 0 || i == Value.Length - 1)) || (C == '#' && i == 0) || ",=+<>\\;\"".IndexOf(C) >= 0)
					Result.Append('\\');
				Result.Append(C);
			}
			return Result.ToString();
		}
	}

	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}
