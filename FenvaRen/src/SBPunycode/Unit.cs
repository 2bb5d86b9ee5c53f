/*
 * Offers the punycode helpers of __Global through a COM-visible, memberless subclass.
 */
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;

namespace SBPunycode
{
	
	[ComVisible(true)]
	public class Unit : __Global
	{

	}
}
