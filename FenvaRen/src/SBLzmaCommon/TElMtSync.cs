namespace SBLzmaCommon
{
	using System.Runtime.InteropServices;
	using System.Threading;
	
	/// <summary>
	/// Synchronization state for one worker. The two semaphores coordinate free and filled buffer
	/// blocks.
	/// </summary>
	[ComVisible(true)]
	public class TElMtSync
	{
		
		// === Class Variable Declarations ===
		
		public bool wasCreated = false;
		
		// === Class Variable Declarations ===
		
		public bool needStart = false;
		
		// === Class Variable Declarations ===
		
		public bool exitt = false;
		
		// === Class Variable Declarations ===
		
		public bool stopWriting = false;
		
		// === Class Variable Declarations ===
		
		public TElLZFindThread thread = null;
		
		// === Class Variable Declarations ===
		
		public object canStart;
		
		// === Class Variable Declarations ===
		
		public object wasStarted;
		
		// === Class Variable Declarations ===
		
		public object wasStopped;
		
		// === Class Variable Declarations ===
		
		public Semaphore freeSemaphore;
		
		// === Class Variable Declarations ===
		
		public Semaphore filledSemaphore;
		
		// === Class Variable Declarations ===
		
		public bool csWasInitialized = false;
		
		// === Class Variable Declarations ===
		
		public bool csWasEntered = false;
		
		// === Class Variable Declarations ===
		
		public object cs;
		
		// === Class Variable Declarations ===
		
		public uint numProcessedBlocks = 0;
		
	}
	
}
