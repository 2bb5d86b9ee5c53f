// The unit class of SBSSPI (Windows SSPI records), which its Unit class derives from, and the lost
// SecurityFunctions: the secur32.dll calls of an SSPI client conversation (NTLM, Negotiate, Digest).
// The DLL is Windows' own; elsewhere the first call fails, and nothing the programs do calls it there.
using System;
using System.Runtime.InteropServices;

namespace SBSSPI
{
	[ComVisible(true)]
	public class __Global
	{
	}

	public partial struct SecurityHandle
	{
		public bool IsValidHandle()
		{
			return dwLower != IntPtr.Zero || dwUpper != IntPtr.Zero;
		}
	}

	/// <summary>SecBufferDesc: one or more SecurityBuffer records.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SecurityBufferDesc
	{
		public int ulVersion;
		public int cBuffers;
		public IntPtr pBuffers;
	}

	[ComVisible(true)]
	public static class SecurityFunctions
	{
		[DllImport("secur32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
		public static extern int AcquireCredentialsHandle(string pszPrincipal, string pszPackage, int fCredentialUse, IntPtr pvLogonId,
			ref SecurityWinNTAuthIdentity pAuthData, IntPtr pGetKeyFn, IntPtr pvGetKeyArgument, out SecurityHandle phCredential, out long ptsExpiry);

		[DllImport("secur32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
		public static extern int InitializeSecurityContext(ref SecurityHandle phCredential, IntPtr phContext, string pszTargetName, int fContextReq,
			int Reserved1, int TargetDataRep, IntPtr pInput, int Reserved2, out SecurityHandle phNewContext, ref SecurityBufferDesc pOutput,
			out uint pfContextAttr, out long ptsExpiry);

		[DllImport("secur32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
		public static extern int InitializeSecurityContext(ref SecurityHandle phCredential, ref SecurityHandle phContext, string pszTargetName, int fContextReq,
			int Reserved1, int TargetDataRep, ref SecurityBufferDesc pInput, int Reserved2, out SecurityHandle phNewContext, ref SecurityBufferDesc pOutput,
			out uint pfContextAttr, out long ptsExpiry);

		[DllImport("secur32.dll", SetLastError = false)]
		public static extern int CompleteAuthToken(ref SecurityHandle phContext, ref SecurityBufferDesc pToken);

		[DllImport("secur32.dll", SetLastError = false)]
		public static extern int FreeCredentialsHandle(ref SecurityHandle phCredential);

		[DllImport("secur32.dll", SetLastError = false)]
		public static extern int DeleteSecurityContext(ref SecurityHandle phContext);
	}
}
