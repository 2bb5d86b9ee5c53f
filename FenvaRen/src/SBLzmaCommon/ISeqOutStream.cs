/*
 * COM-visible class holding one TWrite member, Write, and nothing else.
 */
namespace SBLzmaCommon
{
	using System.Runtime.InteropServices;
	
	[ComVisible(true)]
	public class ISeqOutStream
	{
		
		// === Class Variable Declarations ===
		
		public TWrite Write;
		
	}
	
}
