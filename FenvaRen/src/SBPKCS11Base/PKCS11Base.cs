/*
 * Wraps a loaded PKCS#11 provider library and keeps its library handle, a list of slot objects and
 * a list of open sessions. InitModule reinitializes the library, reads its description and turns
 * the provider's slot IDs into slot objects, reusing those objects on later calls. FinalModule
 * finalizes the library only if initialization succeeded. OpenSessionEx adds a session to the list
 * and opens it through the provider, or in on-demand mode only records its parameters;
 * CloseSession closes, removes and frees it. The Platform* settings set the layout of marshalled
 * provider structures, so they must be set before InitModule or OpenSessionEx.
 */
#pragma warning disable 1911

using System;
using SBStrUtils;
using SBUtils;
using SBRandom;
using SBPKCS11Common;

namespace SBPKCS11Base {

#region Import Unit.SBPKCS11Base

[System.Runtime.InteropServices.ComVisible(true)]
public class Unit : __Global
{
	public Unit() 
	{
	}
}

#endregion

#region Import Unit.SBPKCS11Base
/// <summary>
/// Every constructor passes its arguments unchanged to the matching ESecureBlackboxError
/// constructor, so message formatting and error codes behave exactly as in the base class.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class EElPKCS11Error : ESecureBlackboxError
{
	public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

	public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

	public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

	public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

	public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

	public EElPKCS11Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

	public EElPKCS11Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

	public EElPKCS11Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

	public EElPKCS11Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

	public EElPKCS11Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

	public EElPKCS11Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

	public EElPKCS11Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

	public EElPKCS11Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}

	public EElPKCS11Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}

	public EElPKCS11Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

	public EElPKCS11Error(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}

	public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}

	public EElPKCS11Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}

	public EElPKCS11Error(string AMessage) : base(AMessage) {}
}

#endregion

#region Import Unit.SBPKCS11Base
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPKCS11Module : TSBDisposableBase
{
	/// <summary>
	/// Library handle; every provider call below receives it through HLib.
	/// </summary>
	internal long FHLib;
	internal int UseCount;
	internal string Name;
	/// <summary>
	/// Set only after Reinitialize returns 0; FinalModule checks it so C_Finalize runs at most once
	/// per successful initialization.
	/// </summary>
	internal bool FInit;
	/// <summary>
	/// Sessions in the order they were opened; the Session indexer and GetSessionByHandle read this
	/// list.
	/// </summary>
	internal System.Collections.ArrayList FSessionList;
	/// <summary>
	/// Slot objects in the order of the provider's slot list; every SlotIndex argument is a
	/// position in this list.
	/// </summary>
	internal System.Collections.ArrayList FSlotList;
	internal byte[] FUniqueID;
	internal bool FAutoRefreshSlotInfo;
	/// <summary>
	/// When true, InitModule fills in slot IDs but does not call Refresh on the slots.
	/// </summary>
	internal bool FNoImplicitSlotInfoUpdates;
	/// <summary>
	/// When true, OpenSessionEx allows only one session, requires ReadOnly, and makes no provider
	/// session calls.
	/// </summary>
	internal bool FOnDemandMode;
	internal bool FUseGetFunctionList;
	internal TSBPKCS11ProcAccess FProcAccess;
	/// <summary>
	/// Normal GC handle to this module, allocated in the constructor and passed to C_OpenSession as
	/// the application value when notifications are requested.
	/// </summary>
	internal System.Runtime.InteropServices.GCHandle gchSelf;
	internal bool FAutoDetectStructAlignment;
	/// <summary>
	/// These three sizes are handed to every TPKCS11Info and TPKCS11SessionInfo buffer, so they
	/// decide how provider structures are laid out and read back.
	/// </summary>
	internal int FPlatformPointerSize;
	internal int FPlatformLongIntSize;
	internal int FPlatformAlignment;
	protected internal string FProviderDescription;

	/// <summary>
	/// Disposes slots from the front and removes each one, so the list ends empty even if it
	/// started with many entries.
	/// </summary>
	[System.Security.SecuritySafeCritical]protected internal void ReleaseSlots()
	{
		while (true)
		{
			if (!(FSlotList.Count > 0))
				break;
			 ((TElPKCS11SlotInfo) FSlotList[0]).Dispose();
			FSlotList.RemoveAt(0);
		}
	}

	[System.Security.SecurityCritical]protected internal void InitModule()
	{
		TElPKCS11Module m = this;
		System.UInt32 n;
		System.UInt32[] a = null;
		int res;
		TPKCS11Info info;
		System.IntPtr rptr;
		object __o2;
		try
		{
			// A non-zero result finalizes whatever state exists and throws; FInit is not set in
			// that case.
			res = (int) (__Global.Reinitialize(FHLib));
			if (res != 0)
			{
								m.FinalModule();
				throw new EElPKCS11ModuleError(res, "PKCS#11 provider DLL function returned fatal error");
			}
			FInit = true;
						info = new TPKCS11Info(m.PlatformAlignment, m.PlatformPointerSize, m.PlatformLongIntSize);
			try
			{
								// The provider writes into the buffer at this pointer, and
								// Deserialize then reads the fields from it; the buffer is freed
								// in finally even if the call throws.
								rptr = info.GetPointer();
								__Global.C_GetInfo(m.HLib, rptr);
								info.Deserialize();
								// The description field is 32 characters wide in the info
								// structure.
								FProviderDescription = __Global.GetPKCS11String(info.libraryDescription, 32);
			}
			finally
			{
				__o2 = info;
				SBUtils.__Global.FreeAndNil(ref __o2);
				info = (TPKCS11Info) __o2;
			}
						n = 0u;
			a = null;
						// First call passes a null buffer so the provider only reports the slot
						// count in n; the second call below fills a buffer of that size.
						__Global.PKCS11CheckError(m.HLib, 4, __Global.C_GetSlotList(m.HLib, 0, System.IntPtr.Zero, ref n));
			if (n > 0u)
			{
								SBUtils.__Global.SetLength(ref a,(int) n);
				// The array is pinned so its address stays fixed while the provider writes slot
				// IDs into it.
				System.Runtime.InteropServices.GCHandle __pinnedTmp0 = System.Runtime.InteropServices.GCHandle.Alloc(a, System.Runtime.InteropServices.GCHandleType.Pinned);
				try
				{
									__Global.PKCS11CheckError(m.HLib, 4, __Global.C_GetSlotList(m.HLib, 0, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(a,0), ref n));
				}
				finally
				{
					__pinnedTmp0.Free();
				}
				// On a repeated call the existing slot objects are reused by position, so the
				// provider must report the same number of slots; for example 3 stored slots and 4
				// reported throws.
				if (FSlotList.Count != 0 ? FSlotList.Count != n : false)
				{
										throw new EElPKCS11Error("Number of available slots changed");
				}
				// True on the first enumeration only: slot objects are then created and linked to
				// this module; later calls just update the IDs of the existing objects.
				bool allocateOnly = FSlotList.Count == 0;
				{
					// Loop over 0..n-1; for n = 3, __stop2 becomes 3 after the increment and i
					// takes 0, 1 and 2.
					int __stop2 = (int) (n - 1u);
					int i = 0;
					if (i <= __stop2) 
					{
						__stop2++;
						do
						{
							TElPKCS11SlotInfo si;
														if (allocateOnly)
							{
								si = new TElPKCS11SlotInfo();
								FSlotList.Add(si);
								si.FModule = this;
							}
							else
								si = FSlotList[i] as TElPKCS11SlotInfo;
							si.FSlotID = a[i];
														si.FAutoRefreshSupportedAlgorithms = true;
							if (!FNoImplicitSlotInfoUpdates)
								si.Refresh();
							i++;
						}
						while (i != __stop2);
					}
				}
			}
		}
		finally
		{
			a = null;
		}
	}

	/// <summary>
	/// Safe to call repeatedly; after the first call FInit is false and later calls do nothing.
	/// </summary>
	[System.Security.SecuritySafeCritical]protected internal void FinalModule()
	{
		TElPKCS11Module m = this;
				if (FInit)
		{
						__Global.C_Finalize(m.HLib, 0u);
			FInit = false;
		}
	}

	[System.Security.SecurityCritical]protected internal void AllocateHandle()
	{
				gchSelf = System.Runtime.InteropServices.GCHandle.Alloc(this);
	}

	protected internal TElPKCS11SessionInfo GetSession(int Index)
	{
				return (TElPKCS11SessionInfo) FSessionList[Index];
	}

	protected internal int GetSessionCount()
	{
				return FSessionList.Count;
	}

	protected internal TElPKCS11SlotInfo GetSlot(int Index)
	{
				return (TElPKCS11SlotInfo) FSlotList[Index];
	}

	protected internal int GetSlotCount()
	{
				return FSlotList.Count;
	}

	/// <summary>
	/// Defaults: byte alignment 1, pointer size of the running process, 4-byte long integers, and
	/// structure alignment detection off.
	/// </summary>
	[System.Security.SecuritySafeCritical]public TElPKCS11Module()
	{
		TElPKCS11Module m = this;
		FSlotList = new System.Collections.ArrayList();
		FSessionList = new System.Collections.ArrayList();
		FAutoDetectStructAlignment = false;
		FPlatformAlignment = 1;
		FPlatformPointerSize = System.IntPtr.Size;
		FPlatformLongIntSize = 4;
		SBUtils.__Global.SetLength(ref FUniqueID,16);
		
		// Fills the 16-byte ID with random bytes, so each module instance gets its own value.
		SBRandom.__Global.SBRndGenerate(ref FUniqueID, FUniqueID !=  null ? FUniqueID.Length : 0);
		FDisposed = false;
		m.AllocateHandle();
		FAutoRefreshSlotInfo = true;
		FNoImplicitSlotInfoUpdates = false;
		FUseGetFunctionList = true;
		FProcAccess = TSBPKCS11ProcAccess.ppaAuto;
	}

	/// <summary>
	/// Releases slots before freeing the slot list, because ReleaseSlots reads that list.
	/// </summary>
	public override void Destroy()
	{
		TElPKCS11Module m = this;
		m.ReleaseSlots();
		object __o = FSlotList;
		SBUtils.__Global.FreeAndNil(ref __o);
		FSlotList = (System.Collections.ArrayList) __o;
		__o = FSessionList;
		SBUtils.__Global.FreeAndNil(ref __o);
		FSessionList = (System.Collections.ArrayList) __o;
		SBUtils.__Global.ReleaseArray(ref FUniqueID);
		base.Destroy();
	}

	/// <summary>
	/// Returns the result of SessionInfo.Close, but removes and frees the session whatever that
	/// result is.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	public bool CloseSession(TElPKCS11SessionInfo SessionInfo)
	{
		bool res;
		object __o;
		// Close runs first, while the session is still in the list and not yet freed.
		res = SessionInfo.Close();
		FSessionList.Remove(SessionInfo);
		__o = SessionInfo;
		SBUtils.__Global.FreeAndNil(ref __o);
		SessionInfo = (TElPKCS11SessionInfo) __o;
		return res;
	}

	[System.Security.SecuritySafeCritical]
	public TElPKCS11SessionInfo OpenSession(int SlotIndex, bool ReadOnly, TElPKCS11Consumer Consumer)
	{
		TElPKCS11Module m = this;
		return m.OpenSessionEx(SlotIndex, ReadOnly, Consumer, true);
	}

	[System.Security.SecuritySafeCritical]
	public TElPKCS11SessionInfo OpenSessionEx(int SlotIndex, bool ReadOnly, TElPKCS11Consumer Consumer, bool RequestNotifications)
	{
		TElPKCS11Module m = this;
		TElPKCS11SessionInfo si;
		TElPKCS11SlotInfo sli;
		System.UInt32 flags;
		TPKCS11SessionInfo sessionInfo;
		object __o;
		// License checks come before any argument checks, so an unlicensed call fails even with
		// valid arguments.
		SBUtils.__Global.CheckLicenseKey(5);
		if (!SBUtils.__Global.SwSPackageIncluded(1))
		{
						throw new EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		}
		// Valid range is 0..SlotCount-1; with 2 slots, index 2 throws.
		if (SlotIndex < 0 || SlotIndex > FSlotList.Count - 1)
						throw new EElPKCS11Error(88104, "Index out of bounds");
		if (FOnDemandMode && FSessionList.Count > 0)
						throw new EElPKCS11Error(88104, "Only one session is allowed in on-demand mode");
		if (FOnDemandMode && !ReadOnly)
						throw new EElPKCS11Error(88104, "Read-only sessions are only allowed in on-demand mode");
		sli = FSlotList[SlotIndex] as TElPKCS11SlotInfo;
		// Flag value 4 is always passed; 2 is added only when ReadOnly is false.
		flags = 4u;
		if (!ReadOnly)
			flags |= 2u;
				si = new TElPKCS11SessionInfo();
		try
		{
			// The session joins the list before the provider is called, so the catch below must
			// remove it again on any failure.
			FSessionList.Add(si);
						si.FSlot = sli;
						// Token information is read before the session is opened or marked
						// on-demand.
						si.UpdateTokenInfo();
						sli.FReadOnly = ReadOnly;
						si.FOnDemandMode = FOnDemandMode;
			if (!FOnDemandMode)
			{
				try
				{
					if (RequestNotifications)
					{
						// With notifications, this module's GC handle and the notify callback go
						// to the provider together.
						__Global.PKCS11CheckError(m.HLib, 12, __Global.C_OpenSession(m.HLib, sli.FSlotID, flags, (System.IntPtr) (gchSelf), __Global.PKCS11NotifyCallbackEvent, ref si.FHandle));
					}
					else
					{
						__Global.PKCS11CheckError(m.HLib, 12, __Global.C_OpenSession(m.HLib, sli.FSlotID, flags, System.IntPtr.Zero, System.IntPtr.Zero, ref si.FHandle));
					}
				}
				catch (ESecureBlackboxError ee)
				{
					// Error code 226 marks the slot as read-only before the error is rethrown.
					if (ee.ErrorCode == 226)
					{
						sli.FReadOnly = true;
					}
					throw;
				}
								// Session information is read right after opening; a failure here
								// also removes the session from the list.
								sessionInfo = new TPKCS11SessionInfo(m.PlatformAlignment, m.PlatformPointerSize, m.PlatformLongIntSize);
				try
				{
										System.IntPtr ptr = sessionInfo.GetPointer();
										__Global.PKCS11CheckError(m.HLib, 15, __Global.C_GetSessionInfo(m.HLib, si.Handle, ptr));
										sessionInfo.Deserialize();
				}
				finally
				{
					__o = sessionInfo;
					SBUtils.__Global.FreeAndNil(ref __o);
					sessionInfo = (TPKCS11SessionInfo) __o;
				}
			}
			else
			{
								si.FOpenFlags = flags;
								// In on-demand mode the session gets the fixed handle 1 without a
								// provider call; the flags and notification choice are kept on the
								// session.
								si.FHandle = 1u;
								si.FRequestNotifications = RequestNotifications;
			}
						si.FConsumer = Consumer;
		}
		catch (Exception)
		{
						FSessionList.Remove(si);
			throw;
		}
				// The module link is set only after opening succeeds; callers always get a session
				// attached to this module.
				si.FModule = this;
				return si;
	}

	/// <summary>
	/// Linear search in opening order; returns the first session with the handle, or null when none
	/// matches or the list is empty.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	public TElPKCS11SessionInfo GetSessionByHandle(System.UInt32 Handle)
	{
		TElPKCS11Module m = this;
		TElPKCS11SessionInfo res;
		res = null;
				
		{
			int __stop2 = m.SessionCount - 1;
			int i = 0;
			if (i <= __stop2) 
			{
				__stop2++;
				do
				{
					if (m[i].Handle == Handle)
					{
						res = m[i];
						break;
					}
					i++;
				}
				while (i != __stop2);
			}
		}
		return res;
	}

	/// <summary>
	/// The PIN and the label are converted to UTF-8 and pinned for the provider call; both handles
	/// are freed in reverse order of allocation.
	/// </summary>
	[System.Security.SecurityCritical]
	public void InitToken(int SlotIndex, string Pin, string TokenLabel)
	{
		TElPKCS11Module m = this;
		TElPKCS11SlotInfo si;
		byte[] apin, lab;
		System.Runtime.InteropServices.GCHandle hpin;
		System.Runtime.InteropServices.GCHandle hlabel;
		System.IntPtr pinptr, labelptr;
		if (SlotIndex < 0 || SlotIndex > FSlotList.Count - 1)
						throw new EElPKCS11Error(88104, "Index out of bounds");
		si = FSlotList[SlotIndex] as TElPKCS11SlotInfo;
				apin = SBStrUtils.__Global.StrToUTF8(Pin);
				lab = SBStrUtils.__Global.StrToUTF8(TokenLabel);
		// The label is brought to exactly 32 bytes: a 7-byte label gets 25 bytes appended, and a
		// label longer than 32 bytes is cut to 32.
		if (((lab !=  null) ? lab.Length : 0) < 32)
			lab = SBUtils.__Global.SuffixByteArray(lab, 32 - ((lab !=  null) ? lab.Length : 0), 32);
		if (((lab !=  null) ? lab.Length : 0) > 32)
			SBUtils.__Global.SetLength(ref lab,32);
		hpin = System.Runtime.InteropServices.GCHandle.Alloc(apin, System.Runtime.InteropServices.GCHandleType.Pinned);
		try
		{
			hlabel = System.Runtime.InteropServices.GCHandle.Alloc(lab, System.Runtime.InteropServices.GCHandleType.Pinned);
			try
			{
								pinptr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(apin,0);
								labelptr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(lab,0);
									// The PIN length is its UTF-8 byte count, not its character
									// count, and is 0 when the conversion gives null.
									__Global.PKCS11CheckError(m.HLib, 9, __Global.C_InitToken(m.HLib, si.FSlotID, pinptr, apin !=  null ? ((uint) (apin.Length)) : 0u, labelptr));
			}
			finally
			{
				hlabel.Free();
			}
		}
		finally
		{
			hpin.Free();
		}
	}
	public string ProviderDescription { get { return FProviderDescription; } set { FProviderDescription = value; } }

	/// <summary>
	/// Index runs over FSessionList in opening order, 0..SessionCount-1.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Session")]
	public TElPKCS11SessionInfo this[int Index] { get { TElPKCS11Module m = this; return m.GetSession(Index); }}
	public int SessionCount { get { TElPKCS11Module m = this; return m.GetSessionCount(); }}
	[System.Runtime.CompilerServices.SpecialName]
	public TElPKCS11SlotInfo get_Slot(int Index) { TElPKCS11Module m = this; return m.GetSlot(Index); }
	public int SlotCount { get { TElPKCS11Module m = this; return m.GetSlotCount(); }}
	public byte[] UniqueID { get { return FUniqueID; } }
	public long HLib { get { return FHLib; } }
	public bool UseGetFunctionList { get { return FUseGetFunctionList; } set { FUseGetFunctionList = value; } }
	public TSBPKCS11ProcAccess ProcAccess { get { return FProcAccess; } set { FProcAccess = value; } }

	/// <summary>
	/// Only stored here; the shown code does not read it.
	/// </summary>
	public bool AutoDetectStructAlignment
	{
		get { return FAutoDetectStructAlignment; }
		set { FAutoDetectStructAlignment = value; }
	}
	public int PlatformPointerSize
	{
		get { return FPlatformPointerSize; }
		set { FPlatformPointerSize = value; }
	}
	public int PlatformLongIntSize
	{
		get { return FPlatformLongIntSize; }
		set { FPlatformLongIntSize = value; }
	}
	/// <summary>
	/// Read by InitModule and OpenSessionEx when they build provider structures, so a change takes
	/// effect only on later calls.
	/// </summary>
	public int PlatformAlignment
	{
		get { return FPlatformAlignment; }
		set { FPlatformAlignment = value; }
	}
}

#endregion

}
