/*
 * Defines COM-visible public short constants in two groups, numbered from zero, plus an internal
 * version prefix string.
 */
using System.IO.IsolatedStorage;

using SBPGPConstants;
using SBPGPUtils;
using SBHashFunction;
using Microsoft.Win32;

namespace SBPGPKeys
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		public const short ctGeneric = 0;
		public const short ctPersona = 1;
		public const short ctCasual = 2;
		public const short ctPositive = 3;

		public const short ktUndefined = 0;
		public const short ktNone = 1;
		public const short ktMarginal = 2;
		public const short ktTrusted = 3;
		public const short ktImplicit = 4;

		internal const string SB_PGP_VERSION = "SecureBlackbox ";
	}

	/// <summary>
	/// Unit declares no members of its own and inherits every constant of __Global.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global {}
}
