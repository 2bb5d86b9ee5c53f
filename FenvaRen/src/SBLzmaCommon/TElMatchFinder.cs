namespace SBLzmaCommon
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Single-threaded match finder state. Positions are uint, so they wrap at 2^32 rather than
	/// throwing in unchecked code.
	/// </summary>
	[ComVisible(true)]
	public class TElMatchFinder
	{
		
		// === Class Variable Declarations ===
		
		internal int buffer = 0;
		
		// === Class Variable Declarations ===
		
		internal uint pos = 0;
		
		// === Class Variable Declarations ===
		
		internal uint posLimit = 0;
		
		// === Class Variable Declarations ===
		
		internal uint streamPos = 0;
		
		// === Class Variable Declarations ===
		
		internal uint lenLimit = 0;
		
		// === Class Variable Declarations ===
		
		internal uint cyclicBufferPos = 0;
		
		// === Class Variable Declarations ===
		
		internal uint cyclicBufferSize = 0;
		
		// === Class Variable Declarations ===
		
		internal bool streamEndWasReached = false;
		
		// === Class Variable Declarations ===
		
		internal bool btMode = false;
		
		// === Class Variable Declarations ===
		
		internal bool bigHash = false;
		
		// === Class Variable Declarations ===
		
		internal bool directInput = false;
		
		// === Class Variable Declarations ===
		
		internal uint matchMaxLen = 0;
		
		// === Class Variable Declarations ===
		
		internal uint[] hash = null;
		
		// === Class Variable Declarations ===
		
		internal uint son = 0;
		
		// === Class Variable Declarations ===
		
		internal uint hashMask = 0;
		
		// === Class Variable Declarations ===
		
		internal uint cutValue = 0;
		
		// === Class Variable Declarations ===
		
		internal byte[] bufferBase = null;
		
		// === Class Variable Declarations ===
		
		internal ISeqInStream stream = null;
		
		// === Class Variable Declarations ===
		
		internal uint blockSize = 0;
		
		// === Class Variable Declarations ===
		
		internal uint keepSizeBefore = 0;
		
		// === Class Variable Declarations ===
		
		internal uint keepSizeAfter = 0;

		// === Class Variable Declarations ===

		internal uint numHashBytes = 0;

		// === Class Variable Declarations ===

		internal uint directInputRem = 0;

		// === Class Variable Declarations ===

		internal uint[] crc = new uint[256];

		// === Class Variable Declarations ===

		internal uint historySize = 0;

		// === Class Variable Declarations ===

		internal uint fixedHashSize = 0;

		// === Class Variable Declarations ===

		internal uint hashSizeSum = 0;

		// === Class Variable Declarations ===

		internal int res = 0;

		// === Class Variable Declarations ===

		internal uint numRefs = 0;

	}
	
}
