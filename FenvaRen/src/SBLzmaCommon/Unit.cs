/*
 * Declares Unit as a COM-visible subclass of __Global with no members.
 */
namespace SBLzmaCommon
{
	using System.Runtime.InteropServices;
	
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}
