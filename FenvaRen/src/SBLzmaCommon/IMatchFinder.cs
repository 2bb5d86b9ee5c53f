namespace SBLzmaCommon
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Function table for a match finder. Every delegate starts null, so each one must be assigned
	/// before it is called.
	/// </summary>
	[ComVisible(true)]
	public class IMatchFinder
	{

		// === Class Variable Declarations ===

		internal TMf_Init_Func Init = null;

		// === Class Variable Declarations ===

		internal TMf_GetNumAvailableBytes_Func GetNumAvailableBytes = null;

		// === Class Variable Declarations ===

		internal TMf_GetPointerToCurrentPos_Func GetPointerToCurrentPos = null;

		// === Class Variable Declarations ===

		internal TMf_GetMatches_Func GetMatches = null;

		// === Class Variable Declarations ===

		internal TMf_Skip_Func Skip = null;

	}
	
}
