/*
 * Holds an expanded Camellia key as three jagged arrays of 32-bit words.
 */
using System.Runtime.InteropServices;


namespace SBCamellia {
	[ComVisible(true)]
	#region TSBCamelliaExpandedKey

	public struct TSBCamelliaExpandedKey {
		public uint[][] K;
		public uint[][] KE;
		public uint[][] KW;
	}
	#endregion

}
