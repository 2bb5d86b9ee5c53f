/*
 * Sorts XML DOM attributes: an attribute whose prefix is "xmlns" comes before one with any other
 * prefix, other differing prefixes order by namespace URI, and equal prefixes or equal URIs fall
 * back to ordinal comparison of local names.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Win32;
using SBUtils;
using SBStrUtils;
namespace SBXMLCore
{
	using SBXMLDefs;

	internal class TAttCmp: IComparer
	{
		public int Compare(System.Object Item1, System.Object Item2)
		{
			int result;
			TElXMLDOMAttr Att1 = Item1 as TElXMLDOMAttr;
			TElXMLDOMAttr Att2 = Item2 as TElXMLDOMAttr;
			string _prefix1 = Att1.Prefix;
			string _prefix2 = Att2.Prefix;
			if (_prefix1 != _prefix2)
			{
				if (_prefix1 == "xmlns")
				{
					result = -1;
				}
				else if (_prefix2 == "xmlns")
				{
					result = 1;
				}
				else
				{
					// Ordinal comparison is case-sensitive, so "A" sorts before "a".
					result = string.CompareOrdinal(Att1.NamespaceURI, Att2.NamespaceURI);
				}
			}
			else
			{
				result = 0;
			}
			SBUtils.__Global.ReleaseString(ref _prefix1);
			SBUtils.__Global.ReleaseString(ref _prefix2);
			if (result == 0)
			{
				result = string.CompareOrdinal(Att1.LocalName, Att2.LocalName);
			}
			return result;
		}
	}

}
