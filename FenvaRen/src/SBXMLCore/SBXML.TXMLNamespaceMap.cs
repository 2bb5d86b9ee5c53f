/*
 * Maps namespace prefixes to URIs with two parallel string lists, so the prefix at index i is
 * paired with the URI at index i. Construction and Clear seed the empty default prefix and the xml
 * prefix. AddNamespace rebinds or appends, RemoveNamespace deletes both entries of a pair
 * together, and lookups in either direction return an empty string when nothing matches. Add
 * merges another map entry by entry.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBXMLDefs;
using SBStringList;
namespace SBXMLCore
{
	using SBXMLDefs;
	using SBStringList;

	[ComVisible(true)]
	public class TElXMLNamespaceMap : TSBDisposableBase
	{
		/// <summary>
		/// FPrefixes and FURIs must stay the same length; every change touches both lists at the
		/// same index.
		/// </summary>
		protected internal TElStringList FPrefixes;
		protected internal TElStringList FURIs;
		protected internal int GetCount()
		{
			return FPrefixes.Count;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string GetPrefix(int Index)
		{
			string Result;
			if ((Index >= 0) && (Index < FPrefixes.Count))
			{
				Result = FPrefixes[Index];
			}
			else
			{
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string GetURI(int Index)
		{
			string result;
			if ((Index >= 0) && (Index < FURIs.Count))
			{
				result = FURIs[Index];
			}
			else
			{
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
			}
			return result;
		}

		public TElXMLNamespaceMap()
			: base()
		{
			FPrefixes = new TElStringList();
			FURIs = new TElStringList();
			// The empty default prefix is seeded first, and AddNamespace accepts it only with an
			// empty URI.
			AddNamespace("", "");
			AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
		}

		public override void Destroy()
		{
			object tmp = FPrefixes;
			SBUtils.__Global.FreeAndNil(ref tmp);
			FPrefixes = (TElStringList)(tmp);
			tmp = FURIs;
			SBUtils.__Global.FreeAndNil(ref tmp);
			FURIs = (TElStringList)(tmp);
			base.Destroy();
		}

		public void Clear()
		{
			FPrefixes.Clear();
			FURIs.Clear();
			AddNamespace("", "");
			AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
		}

		public void Add(TElXMLNamespaceMap NSMap, bool OverwriteIfExists)
		{
			int i = 0;
			for (int stop = NSMap.Count - 1; i <= stop; i++)
			{
				// Skips the empty default prefix, so this map keeps its own default entry.
				if (!string.IsNullOrEmpty(NSMap[i]))
				{
					int tmpIndex = FPrefixes.IndexOf(NSMap[i]);
					if (tmpIndex < 0)
					{
						AddNamespace(NSMap[i], NSMap.get_URI(i));
					}
					else
						if (OverwriteIfExists)
						{
							FURIs[tmpIndex] = NSMap.get_URI(i);
						}
				}
			}
		}

		public void AddNamespace(string Prefix, string URI)
		{
			// Rejects binding the empty prefix to a non-empty URI; for example, ("", "") passes
			// and simply stores an empty URI again.
			if ((Prefix == null || Prefix.Length == 0) && !(URI == null || URI.Length == 0))
			{
				throw new EElXMLError(725056, "Cannot override default prefix");
			}
			// A known prefix is rebound in place, so prefixes never repeat in the list.
			int tmpIndex = FPrefixes.IndexOf(Prefix);
			if (tmpIndex >= 0)
			{
				FURIs[tmpIndex] = URI;
			}
			else
			{
				FPrefixes.Add(Prefix);
				FURIs.Add(URI);
			}
		}

		public void RemoveNamespace(string Prefix)
		{
			int tmpIndex = FPrefixes.IndexOf(Prefix);
			if (tmpIndex >= 0)
			{
				FPrefixes.RemoveAt(tmpIndex);
				FURIs.RemoveAt(tmpIndex);
			}
		}

		public string FindNamespace(string Prefix)
		{
			string result;
			int tmpIndex = FPrefixes.IndexOf(Prefix);
			if (tmpIndex >= 0)
				result = FURIs[tmpIndex];
			else
				result = "";
			return result;
		}

		public string FindPrefix(string URI)
		{
			string result;
			// Several prefixes may share one URI, and only one matching prefix is returned.
			int tmpIndex = FURIs.IndexOf(URI);
			if (tmpIndex >= 0)
				result = FPrefixes[tmpIndex];
			else
				result = "";
			return result;
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Prefix")]
		public string this[int Index]
		{
			get
			{
				return GetPrefix(Index);
			}
		}

		public string get_URI(int Index)
		{
			return GetURI(Index);
		}
	}

}
