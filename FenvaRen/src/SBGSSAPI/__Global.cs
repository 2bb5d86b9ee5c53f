/*
 * Declares Kernel32 entry points for loading a library, finding its exported functions and
 * unloading it, plus two GSS name-type OIDs kept as raw byte content.
 */
using System;

using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using SBUtils;
using SBConstants;
using SBStrUtils;
using SBMath;
using SBASN1;
using SBSharedResource;


namespace SBGSSAPI
{
	using SBSharedResource;
	using SBUtils;
	using SBConstants;
	using SBASN1;
	using SBMath;
	using SBStrUtils;
	using SBSSPI;

	using System.Security;

	[ComVisible(true)]
	public static class __Global
	{
		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, EntryPoint="LoadLibrary", SetLastError=true)]
		[SecurityCritical]
		public static extern IntPtr LoadLibrary(string dllname);
		
		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, EntryPoint="FreeLibrary", SetLastError=true)]
		[SecurityCritical]
		public static extern bool FreeLibrary(IntPtr hModule);
		
		/// <summary>
		/// GetProcAddress takes only an ANSI export name, hence CharSet.Ansi; BestFitMapping=false
		/// stops non-ASCII characters being mapped to look-alikes, and SetLastError lets callers
		/// read failures through Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet=CharSet.Ansi, EntryPoint="GetProcAddress", SetLastError=true, BestFitMapping=false)]
		[SecurityCritical]
		public static extern IntPtr GetProcAddress(IntPtr hModule, string procname);
		
		public static readonly TByteArrayConst GSS_C_NT_HOSTBASED_SERVICE_OID = new TByteArrayConst(new byte[] {0x2a, 0x86, 0x48, 0x86, 0xf7, 0x12, 0x01, 0x02, 0x01, 0x04});
		public static readonly TByteArrayConst GSS_KRB5_NT_PRINCIPAL_NAME_OID = new TByteArrayConst(new byte[] {0x2a, 0x86, 0x48, 0x86, 0xf7, 0x12, 0x01, 0x02, 0x02, 0x01});
	}
}
