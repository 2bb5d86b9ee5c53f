/*
 * Declares an empty, COM-visible Unit class derived from this namespace's __Global class.
 */
namespace SBWhirlpool
{
	using System.Runtime.InteropServices;
	[ComVisible(true)]
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
}
