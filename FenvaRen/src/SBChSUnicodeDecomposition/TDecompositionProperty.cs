using System;
using System.Runtime.CompilerServices;


namespace SBChSUnicodeDecomposition {
	#region Types
	/// <summary>
	/// One entry of the decomposition table; decomp_value holds the mapped characters as a string.
	/// </summary>
	internal struct TDecompositionProperty {
		internal short combining_class;		 /* Canonical combining class */
		internal string decomp_value;		 /* Character mapping */
		internal short decomp_type;	 /* Decomposition Type */
		internal short is_comp;
	}
	#endregion Types
}
