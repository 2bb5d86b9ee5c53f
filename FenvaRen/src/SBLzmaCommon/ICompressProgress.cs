/*
 * Wraps a single TProgress member, Progress, in a COM-visible class.
 */
namespace SBLzmaCommon
{
	using System;
	using System.Runtime.InteropServices;
	
	[ComVisible(true)]
	public class ICompressProgress
	{
		
		// === Class Variable Declarations ===
		
		public TProgress Progress;
		
	}
	
}
