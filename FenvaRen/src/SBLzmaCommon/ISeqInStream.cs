/*
 * COM-visible class holding one TRead member, Read, and nothing else.
 */
namespace SBLzmaCommon
{
	using System.Runtime.InteropServices;
	
	[ComVisible(true)]
	public class ISeqInStream
	{
		
		// === Class Variable Declarations ===
		
		public TRead Read;
		
	}
	
}
