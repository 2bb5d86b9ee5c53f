/*
 * Inherits from __Global to expose its keystorage error codes under the name Unit.
 */
#pragma warning disable
using System.Runtime.InteropServices;

namespace SBUniversalKeyStorage
{
	/// <summary>
	/// Declares no members of its own; all of them come from __Global.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{}
}
