namespace SBLzmaCommon
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Multithreaded match finder state, shared by a hash worker and a tree worker. Each worker has
	/// its own TElMtSync.
	/// </summary>
	[ComVisible(true)]
	public class TElMatchFinderMt
	{
		
		// === Class Variable Declarations ===
		
		public uint pointerToCurPos = 0;
		
		// === Class Variable Declarations ===
		
		public uint btBuf = 0;
		
		// === Class Variable Declarations ===
		
		public uint btBufPos = 0;
		
		// === Class Variable Declarations ===
		
		public uint btBufPosLimit = 0;
		
		// === Class Variable Declarations ===
		
		public uint lzPos = 0;
		
		// === Class Variable Declarations ===
		
		public uint btNumAvailBytes = 0;
		
		// === Class Variable Declarations ===
		
		public uint[] hash = null;
		
		// === Class Variable Declarations ===
		
		public uint fixedHashSize = 0;
		
		// === Class Variable Declarations ===
		
		public uint historySize = 0;
		
		// === Class Variable Declarations ===
		
		public uint[] crc = null;

		// === Class Variable Declarations ===

		public TMf_Mix_Matches_Func MixMatchesFunc;

		// === Class Variable Declarations ===

		public TElMtSync btSync = new TElMtSync();

		// === Class Variable Declarations ===

		public uint[] hashBuf = null;

		// === Class Variable Declarations ===

		public uint hashBufPos = 0;

		// === Class Variable Declarations ===

		public uint hashBufPosLimit = 0;

		// === Class Variable Declarations ===

		public uint hashNumAvail = 0;

		// === Class Variable Declarations ===

		public TElMtSync hashSync = new TElMtSync();

		// === Class Variable Declarations ===

		public byte[] btDummy = new byte[128];

		// === Class Variable Declarations ===

		public uint son = 0;

		// === Class Variable Declarations ===

		public uint matchMaxLen = 0;

		// === Class Variable Declarations ===

		public uint numHashBytes = 0;

		// === Class Variable Declarations ===

		public uint pos = 0;

		// === Class Variable Declarations ===

		public uint buffer = 0;

		// === Class Variable Declarations ===

		public uint cyclicBufferPos = 0;

		// === Class Variable Declarations ===

		public uint cyclicBufferSize = 0;

		// === Class Variable Declarations ===

		public uint cutValue = 0;

		// === Class Variable Declarations ===

		public TMf_GetHeads_Func GetHeadsFunc = null;

		// === Class Variable Declarations ===

		public TElMatchFinder MatchFinder = null;
	}
}
