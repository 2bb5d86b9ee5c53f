// Lost part of SBSCWin (PC/SC smart cards through winscard.dll): SCEstablishContext, the pattern
// beside SCReleaseContext that opens a user-scope resource manager context.
using System;

namespace SBSCWin
{
	public partial class __Global
	{
		[System.Security.SecurityCritical]
		public static uint SCEstablishContext(ref IntPtr Ctx)
		{
			return (uint)SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out Ctx);
		}
	}
}
