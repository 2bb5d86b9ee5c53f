/*
 * Declares a COM-visible Unit class that inherits everything from __Global and adds nothing.
 */
namespace SBCRC
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
}
