/*
 * Lists the COM-visible PGP protection levels, from ptNone through ptHigh, with ptInvalid last at
 * 4.
 */
using System.Runtime.InteropServices;

namespace SBPGPConstants
{
	[ComVisible(true)]
	public enum TSBPGPProtectionType : int
	{
		ptNone = 0,
		ptLow = 1,
		ptNormal = 2,
		ptHigh = 3,
		ptInvalid = 4
	}
}
