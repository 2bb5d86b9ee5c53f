// Stand-in for the outside helper type Axantum.TypeHelpers.Set<T> (a Delphi-style set) that the
// crypto library's UTF-7 charsets test membership with; only the members they call.
using System.Collections.Generic;

namespace Axantum.TypeHelpers
{
	public class Set<T>
	{
		readonly HashSet<T> FItems;

		public Set(params T[] Items)
		{
			FItems = new HashSet<T>(Items);
		}

		public bool op_In(T Item)
		{
			return FItems.Contains(Item);
		}

		public static bool op_In(T Item, Set<T> Value)
		{
			return Value != null && Value.FItems.Contains(Item);
		}
	}
}
