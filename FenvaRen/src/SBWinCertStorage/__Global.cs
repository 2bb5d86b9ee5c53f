/*
 * Supplies error texts for certificate storage and two callbacks that gather store names into a
 * TElStringList passed through a GCHandle. Each callback turns pvArg back into a GCHandle. If the
 * handle is allocated, it reads a null-terminated UTF-16 string from one pointer argument and adds
 * it to the list.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using SBStringList;
using SBX509;
using SBUtils;
using System.ServiceProcess;
using System.Management;
using SBTypes;
using dword = System.UInt32;
using word = System.UInt16;

namespace SBWinCertStorage
{
	[ComVisible(true)]
	public static class __Global
	{
	
		internal const string SCertificateAlreadyExists = "Certificate already exists";
		internal const string SFailedToGetPrivateKey = "Failed to retrieve certificate private key";
		internal const string SWin32Error = "Win32 error";
		internal const string SInvalidPrivateKey = "Invalid private key";
		/// <summary>
		/// The %d placeholder takes an integer error code when the text is formatted.
		/// </summary>
		internal const string SFailedToAddCertificate = "Failed to add certificate to Windows storage due to error %d";
		internal const string SIndexOutOfBounds = "Index out of bounds";
		internal const string SUnableToDeleteCertificate = "Unable to delete certificate";
		internal const string SFailedToOpenStore = "Failed to open storage";
		internal const string SNoStoresSpecified = "No system store names specified in SystemStores property";
		internal const string SUnsupportedAlgorithm = "Unsupported algorithm";
		internal const string SMatchingPrivKeyNotFound = "Matching private key not found";
		internal const string SComponentRequiresElevatedPermissions = "The component requires elevated permissions";

		[SecurityCritical]
		internal static uint CBF(IntPtr pvSystemStore, dword dwFlags, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pvArg)
		{
			// pvArg must carry a GCHandle whose target is a TElStringList; with any other target
			// the as-cast gives null and Add throws.
			GCHandle ptr = (GCHandle)pvArg;
			if (ptr.IsAllocated)
			{
				(ptr.Target as TElStringList).Add(Marshal.PtrToStringUni(pvSystemStore));
			}
			// Returns 1 on every call, whether or not a name was added.
			return 1U;
		}

		[SecurityCritical]
		internal static uint CBFPhysical(IntPtr pvSystemStore, dword dwFlags, IntPtr pwszStoreName, IntPtr pStoreInfo,
			IntPtr pvReserved, IntPtr pvArg)
		{
			// Unlike CBF, this callback reads the name from pwszStoreName, the third argument, and
			// ignores pvSystemStore.
			GCHandle ptr = (GCHandle)pvArg;
			if (ptr.IsAllocated)
			{
				(ptr.Target as TElStringList).Add(Marshal.PtrToStringUni(pwszStoreName));
			}
			return 1U;
		}
	}
}
