/*
 * Keeps the list of loaded PKCS#11 modules and controls their lifetime through each module's use
 * count. The LoadModule overloads fill in default arguments and forward to the fullest overload.
 * UnloadModule lowers a module's count and, at zero, finalizes the module, removes it from FList,
 * frees it and unloads its native library. FRes guards that work, and Destroy drains the list
 * before freeing FList and FRes.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using SBSharedResource;
using SBUtils;


namespace SBPKCS11Base
{

	[ComVisible(true)]
	public partial class TElPKCS11ModuleList : SBUtils.TSBDisposableBase
	{
		internal ArrayList FList;
		internal TElSharedResource FRes;

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		protected internal void ClearList()
		{
			// Each UnloadModule call lowers the use count by one and removes the module only at
			// zero, so a module with use count 3 stays at index 0 for three passes.
			while (FList.Count > 0)
				UnloadModule((FList[0] as TElPKCS11Module));
		}

		static TElPKCS11ModuleList()
		{
			__Global.PKCS11NotifyCallbackEvent = new TPKCS11NotifyCallback(__Global.PKCS11NotifyCallback);
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		protected internal int GetModuleCount()
		{
			return FList.Count;
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		protected internal TElPKCS11Module GetModules(int Index)
		{
			return (FList[Index] as TElPKCS11Module);
		}

		public TElPKCS11ModuleList() : base()
		{
			FList = new ArrayList();
			FRes = new TElSharedResource();
			FDisposed = false;
		}

		public override void Destroy()
		{
			// Modules are unloaded first, while FList and FRes still exist, because UnloadModule
			// uses both.
			ClearList();
			object o;
			o = FList;
			SBUtils.__Global.FreeAndNil(ref o);
			FList = (ArrayList)o;
			o = FRes;
			SBUtils.__Global.FreeAndNil(ref o);
			FRes = (TElSharedResource)o;
			base.Destroy();
		}

		[System.Security.SecurityCritical]  /* auto-generated */
		public TElPKCS11Module LoadModule(string ModuleName, TSBPKCS11ProcAccess ProcAccess = TSBPKCS11ProcAccess.ppaAuto, bool TrySingleThreadedMode = true, bool AutoRefreshSlotInfo = true, bool AutoDetectStructAlignment = false)
		{
			return LoadModule(ModuleName, ProcAccess, TrySingleThreadedMode, AutoRefreshSlotInfo, false/* PreserveSettings */, false/* OnDemand */, AutoDetectStructAlignment);
		}

		[System.Security.SecurityCritical]  /* auto-generated */
		public TElPKCS11Module LoadModule(string ModuleName, TSBPKCS11ProcAccess ProcAccess, bool TrySingleThreadedMode, bool AutoRefreshSlotInfo, bool PreserveSettingsIfExists, bool AutoDetectStructAlignment)
		{
			return LoadModule(ModuleName, ProcAccess, TrySingleThreadedMode, AutoRefreshSlotInfo, PreserveSettingsIfExists, false, AutoDetectStructAlignment);
		}

		[System.Security.SecurityCritical]  /* auto-generated */
		public TElPKCS11Module LoadModule(string ModuleName, TSBPKCS11ProcAccess ProcAccess, bool TrySingleThreadedMode, bool AutoRefreshSlotInfo, bool PreserveSettingsIfExists, bool OnDemandMode, bool AutoDetectStructAlignment)
		{
			return LoadModule(ModuleName, ProcAccess, TrySingleThreadedMode, AutoRefreshSlotInfo, PreserveSettingsIfExists, OnDemandMode, (TElPKCS11NSSParams)null, false, 0, 0, 0, AutoDetectStructAlignment);
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		public void UnloadModule(TElPKCS11Module aModule)
		{
			// The write lock spans the count change, finalizing and list removal; the finally
			// block releases it even if a step throws.
			FRes.WaitToWrite();
			try
			{
				aModule.UseCount = aModule.UseCount - 1;
				if (aModule.UseCount == 0)
				{
					// C_Finalize runs only for an initialized module, after its slots are
					// released, and FInit is cleared afterwards.
					if (aModule.FInit)
					{
						aModule.ReleaseSlots();
						__Global.C_Finalize(aModule.HLib, 0);
						aModule.FInit = false;
					}
					// The library handle is copied first because aModule is nil after FreeAndNil
					// but the handle is still needed for unloading.
					long HLib = aModule.HLib;
					FList.Remove(aModule);
					object o = aModule;
					SBUtils.__Global.FreeAndNil(ref o);
					aModule = (TElPKCS11Module)o;
					__Global.UnloadExternalModule(HLib);
					// Once the last module leaves, the pinned notify-callback handle is released.
					if (FList.Count == 0)
						__Global.PKCS11NotifyCallbackEventPin.Free();
				}
			}
			finally
			{
				FRes.Done();
			}
		}

		public int ModuleCount {
			get {
				return GetModuleCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Modules")]
		public TElPKCS11Module this[int Index] {
			get {
				return GetModules(Index);
			}
		}
	}
}
