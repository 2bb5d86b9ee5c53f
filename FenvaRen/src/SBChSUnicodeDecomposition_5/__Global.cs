using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace SBChSUnicodeDecomposition_5 {


	/// <summary>
	/// The table is split in pages of 1 &lt;&lt; 8 = 256 entries; the shift and the size must
	/// change together.
	/// </summary>
	[ComVisible(true)]
	public static class __Global {
		/// <summary>
		/// Decomposition Shift value.
		/// </summary>
		public const int DecompositionShift = 8;
		/// <summary>
		/// Decomposition Sub Array Size.
		/// </summary>
		public const int DecompositionSubArraySize = 1 << DecompositionShift;
	}

}
