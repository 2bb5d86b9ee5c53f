/*
 * Declares an empty COM-visible Unit class deriving from __Global.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Xml.Serialization;

namespace SBRC2
{
	[ComVisibleAttribute(true)]
	public class Unit : __Global
	{
	}
}
