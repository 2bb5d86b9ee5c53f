namespace SBLzmaCommon
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Pairs allocation and release callbacks; memory from Alloc goes back through Free.
	/// </summary>
	[ComVisible(true)]
	public class ISzAlloc
	{
		
		// === Class Variable Declarations ===
		
		public TAlloc Alloc;
		
		// === Class Variable Declarations ===
		
		public TFree Free;
		
	}
	
}
