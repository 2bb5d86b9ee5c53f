/*
 * Empty COM-visible subclass that exposes the inherited `__Global` static members.
 */
using System.Runtime.InteropServices;

namespace SBECDSA
{
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}
