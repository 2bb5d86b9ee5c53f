/*
 * Declares a COM-visible Unit class deriving from __Global, with an empty constructor.
 */
using SBUtils;


#pragma warning disable 1591

namespace SBXMLUtils
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}

}
