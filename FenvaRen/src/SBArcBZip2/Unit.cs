using System.Runtime.InteropServices;
using SBUtils;
using SBArcCommon;
using SBArcBase;
using SBBzip2;

namespace SBArcBZip2
{
	/// <summary>
	///  Represents the Unit class
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global 
	{
	}
}
