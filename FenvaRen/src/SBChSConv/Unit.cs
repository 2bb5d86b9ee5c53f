/*
 * Declares Unit, a COM-visible class that adds nothing to __Global.
 */
namespace SBChSConv
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit: __Global
	{
	}
}
