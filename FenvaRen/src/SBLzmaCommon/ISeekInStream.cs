namespace SBLzmaCommon
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Pairs read and seek callbacks; both must be set for a seekable input.
	/// </summary>
	[ComVisible(true)]
	public class ISeekInStream
	{
		
		// === Class Variable Declarations ===
		
		public TRead Read;
		
		// === Class Variable Declarations ===
		
		public TSeek Seek;
		
	}
	
}
