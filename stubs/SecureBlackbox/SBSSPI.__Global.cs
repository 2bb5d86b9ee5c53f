// The unit class of SBSSPI (Windows SSPI records), which its Unit class derives from; the unit's
// functions are its SecurityFunctions class.
using System.Runtime.InteropServices;

namespace SBSSPI
{
	[ComVisible(true)]
	public class __Global
	{
	}
}
