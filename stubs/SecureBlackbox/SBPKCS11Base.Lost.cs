// Lost members of the crypto library's SBPKCS11Base unit, written from their callers: the method
// codes that PKCS11CheckError names (TPKCS11Methods, the CK_FUNCTION_LIST order of PKCS11_FuncNames),
// the notification callback the sessions hand to C_OpenSession, the attribute-template serializer,
// the full LoadModule, the object enumeration of a session and the mechanism list of a slot.
// The PKCS #11 module itself is reached only through the proxy's P/Invoke declarations in
// __Global.cs; nothing here runs native code until one of them is called.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using SBPKCS11Common;

namespace SBPKCS11Base
{
	/// <summary>
	/// Codes of the Cryptoki functions as PKCS11CheckError takes them: indexes into
	/// SBPKCS11Common.__Global.PKCS11_FuncNames (the CK_FUNCTION_LIST order).
	/// </summary>
	[ComVisible(true)]
	public enum TPKCS11Methods
	{
		miC_Initialize, miC_Finalize, miC_GetInfo, miC_GetFunctionList, miC_GetSlotList, miC_GetSlotInfo, miC_GetTokenInfo,
		miC_GetMechanismList, miC_GetMechanismInfo, miC_InitToken, miC_InitPIN, miC_SetPIN, miC_OpenSession, miC_CloseSession,
		miC_CloseAllSessions, miC_GetSessionInfo, miC_GetOperationState, miC_SetOperationState, miC_Login, miC_Logout,
		miC_CreateObject, miC_CopyObject, miC_DestroyObject, miC_GetObjectSize, miC_GetAttributeValue, miC_SetAttributeValue,
		miC_FindObjectsInit, miC_FindObjects, miC_FindObjectsFinal, miC_EncryptInit, miC_Encrypt, miC_EncryptUpdate,
		miC_EncryptFinal, miC_DecryptInit, miC_Decrypt, miC_DecryptUpdate, miC_DecryptFinal, miC_DigestInit, miC_Digest,
		miC_DigestUpdate, miC_DigestKey, miC_DigestFinal, miC_SignInit, miC_Sign, miC_SignUpdate, miC_SignFinal,
		miC_SignRecoverInit, miC_SignRecover, miC_VerifyInit, miC_Verify, miC_VerifyUpdate, miC_VerifyFinal,
		miC_VerifyRecoverInit, miC_VerifyRecover, miC_DigestEncryptUpdate, miC_DecryptDigestUpdate, miC_SignEncryptUpdate,
		miC_DecryptVerifyUpdate, miC_GenerateKey, miC_GenerateKeyPair, miC_WrapKey, miC_UnwrapKey, miC_DeriveKey,
		miC_SeedRandom, miC_GenerateRandom, miC_GetFunctionStatus, miC_CancelFunction, miC_WaitForSlotEvent
	}

	public partial class __Global
	{
		/// <summary>
		/// The notification callback (CK_NOTIFY) every session is opened with. pApplication is the
		/// GCHandle of the module (TElPKCS11Module.gchSelf); the session with the handle gets the
		/// event through its consumer. Sessions without a consumer, and unknown ones, answer CKR_OK.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public static uint PKCS11NotifyCallback(uint hSession, uint aEvent, IntPtr pApplication)
		{
			if (pApplication == IntPtr.Zero)
				return 0; // CKR_OK
			TElPKCS11Module Module = GCHandle.FromIntPtr(pApplication).Target as TElPKCS11Module;
			if (Module == null)
				return 0;
			TElPKCS11SessionInfo Session = Module.GetSessionByHandle(hSession);
			if ((Session == null) || (Session.Consumer == null))
				return 0;
			return Session.Consumer.HandleNotification(hSession, aEvent);
		}
	}

	internal partial class TElPKCS11Utils
	{
		/// <summary>
		/// Reads a CK_ULONG attribute: the value bytes in the module's byte order (little-endian,
		/// 4 or 8 bytes); only the low 32 bits are kept. Def comes back when the attribute cannot
		/// be read or is empty, as with the other Get*Attribute helpers.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public static uint GetULongAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, uint Def)
		{
			uint Result = Def;
			byte[] Tmp = null;
			try
			{
				Tmp = GetObjectAttribute(Module, hSession, hObject, Attribute);
				int L = (Tmp != null) ? Tmp.Length : 0;
				if (L > 0)
				{
					Result = 0;
					if (L > 4)
						L = 4;
					for (int i = L - 1; i >= 0; i--)
						Result = (Result << 8) | Tmp[i];
				}
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				Result = Def;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}
			return Result;
		}
	}

	public partial class TElPKCS11AttributeList
	{
		/// <summary>
		/// Writes the list as a native CK_ATTRIBUTE array (Count structures laid out for the
		/// module's alignment, pointer and long sizes) followed by the attribute values; each
		/// pValue points at its value inside the same block. With a zero Buffer only the needed
		/// size is returned in Size; otherwise Buffer must point at (pinned) memory of Size bytes.
		/// </summary>
		[System.Security.SecurityCritical]
		public void Serialize(IntPtr Buffer, ref int Size)
		{
			int Count = FAttributes.Count;
			int StructSize;
			TPKCS11Attribute Attr = new TPKCS11Attribute(FPlatformAlignment, FPlatformPointerSize, FPlatformLongIntSize);
			try
			{
				StructSize = Attr.Size;
			}
			finally
			{
				object o = Attr;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			int Needed = StructSize * Count;
			for (int i = 0; i < Count; i++)
			{
				byte[] V = FValues[i];
				Needed += (V != null) ? V.Length : 0;
			}
			if (Buffer == IntPtr.Zero)
			{
				Size = Needed;
				return;
			}
			if (Size < Needed)
				throw new EElPKCS11Error(__Global.SBufferTooSmall);
			long Base = Buffer.ToInt64();
			int ValueOffset = StructSize * Count;
			for (int i = 0; i < Count; i++)
			{
				byte[] V = FValues[i];
				int VLen = (V != null) ? V.Length : 0;
				Attr = new TPKCS11Attribute(FPlatformAlignment, FPlatformPointerSize, FPlatformLongIntSize);
				try
				{
					Attr._type = (uint)FAttributes[i];
					Attr.ulValueLen = (uint)VLen;
					Attr.pValue = (VLen > 0) ? new IntPtr(Base + ValueOffset) : SBDynStruct.__Global.NullPtr();
					byte[] S = Attr.Serialize();
					Marshal.Copy(S, 0, new IntPtr(Base + (long)StructSize * i), Math.Min(S.Length, StructSize));
				}
				finally
				{
					object o = Attr;
					SBUtils.__Global.FreeAndNil(ref o);
				}
				if (VLen > 0)
				{
					Marshal.Copy(V, 0, new IntPtr(Base + ValueOffset), VLen);
					ValueOffset += VLen;
				}
			}
			Size = Needed;
		}
	}

	public partial class TElPKCS11ModuleList
	{
		/// <summary>
		/// Loads a PKCS #11 module through the proxy, or shares one already loaded under the same
		/// name (UseCount counts the loads; UnloadModule drops it at zero). A shared module takes
		/// the new slot-info settings unless PreserveSettingsIfExists. The proxy gets the NSS
		/// parameters, the slot-info and procedure-access choices and the structure layout
		/// (PointerSize, LongIntSize, Alignment; 0 keeps the module's default) as an RDN of
		/// SB_LOADEXTMODULEPAR_* values. The library is then initialized (single-threaded first when
		/// TrySingleThreadedMode, with OS locking otherwise or when that is refused) and its slots
		/// read; in on-demand mode it is finalized again until a session needs it.
		/// </summary>
		[System.Security.SecurityCritical]
		public TElPKCS11Module LoadModule(string ModuleName, TSBPKCS11ProcAccess ProcAccess, bool TrySingleThreadedMode, bool AutoRefreshSlotInfo,
			bool PreserveSettingsIfExists, bool OnDemandMode, TElPKCS11NSSParams NSSParams, bool NoImplicitSlotInfoUpdates,
			int PlatformPointerSize, int PlatformLongIntSize, int PlatformAlignment, bool AutoDetectStructAlignment)
		{
			TElPKCS11Module Result = null;
			FRes.WaitToWrite();
			try
			{
				for (int i = 0; i < FList.Count; i++)
				{
					TElPKCS11Module M = FList[i] as TElPKCS11Module;
					if (SBStrUtils.__Global.SameText(M.Name, ModuleName))
					{
						M.UseCount = M.UseCount + 1;
						if (!PreserveSettingsIfExists)
						{
							M.FAutoRefreshSlotInfo = AutoRefreshSlotInfo;
							M.FNoImplicitSlotInfoUpdates = NoImplicitSlotInfoUpdates;
						}
						return M;
					}
				}

				// The layout the proxy is told about: 0 keeps the module's default (alignment 1,
				// the process pointer size, a 4-byte CK_ULONG).
				int Alignment = (PlatformAlignment > 0) ? PlatformAlignment : 1;
				int PointerSize = (PlatformPointerSize > 0) ? PlatformPointerSize : IntPtr.Size;
				int LongIntSize = (PlatformLongIntSize > 0) ? PlatformLongIntSize : 4;

				byte[] Pars = null;
				SBRDN.TElRelativeDistinguishedName RDN = new SBRDN.TElRelativeDistinguishedName();
				try
				{
					if ((NSSParams != null) && NSSParams.FUseNSSMode)
						RDN.Add((byte[])__Global.SB_LOADEXTMODULEPAR_NSS_PARAMS, NSSParams.GetParamsString(), 0);
					RDN.Add((byte[])__Global.SB_LOADEXTMODULEPAR_NO_IMPLICIT_SLOTINFOUPDATES, SBCryptoProvUtils.__Global.GetBufferFromBool(NoImplicitSlotInfoUpdates), 0);
					RDN.Add((byte[])__Global.SB_LOADEXTMODULEPAR_USE_SYSTEM_PROC_ADDRESSES, SBCryptoProvUtils.__Global.GetBufferFromInteger((int)ProcAccess), 0);
					RDN.Add((byte[])__Global.SB_LOADEXTMODULEPAR_ALIGNMENT, SBCryptoProvUtils.__Global.GetBufferFromInteger(AutoDetectStructAlignment ? 0 : Alignment), 0);
					RDN.Add((byte[])__Global.SB_LOADEXTMODULEPAR_PTR_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(PointerSize), 0);
					RDN.Add((byte[])__Global.SB_LOADEXTMODULEPAR_LONGINT_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(LongIntSize), 0);
					Pars = RDN.SaveToBuffer();
				}
				finally
				{
					object o = RDN;
					SBUtils.__Global.FreeAndNil(ref o);
				}

				long HLib = 0;
				uint RV;
				GCHandle ParsHandle = GCHandle.Alloc(Pars, GCHandleType.Pinned);
				try
				{
					RV = __Global.LoadExternalModule(ModuleName, ref HLib, Marshal.UnsafeAddrOfPinnedArrayElement(Pars, 0), (uint)Pars.Length);
				}
				finally
				{
					ParsHandle.Free();
				}
				if (RV != 0)
					throw new EElPKCS11ModuleError((int)RV, __Global.SPKCS11ProviderNotFound);

				Result = new TElPKCS11Module();
				Result.Name = ModuleName;
				Result.FProcAccess = ProcAccess;
				Result.FUseGetFunctionList = ProcAccess != TSBPKCS11ProcAccess.ppaGetProcAddress;
				Result.FAutoRefreshSlotInfo = AutoRefreshSlotInfo;
				Result.FNoImplicitSlotInfoUpdates = NoImplicitSlotInfoUpdates;
				Result.FOnDemandMode = OnDemandMode;
				Result.FAutoDetectStructAlignment = AutoDetectStructAlignment;
				Result.FPlatformAlignment = Alignment;
				Result.FPlatformPointerSize = PointerSize;
				Result.FPlatformLongIntSize = LongIntSize;
				Result.FHLib = HLib;

				bool Initialized = false;
				try
				{
					InitializeLibrary(Result, TrySingleThreadedMode);
					Result.InitModule();
					if (OnDemandMode)
						Result.FinalModule();
					Initialized = true;
				}
				finally
				{
					// A library that failed to initialize is finalized and unloaded again.
					if (!Initialized)
					{
						Result.FinalModule();
						object o = Result;
						SBUtils.__Global.FreeAndNil(ref o);
						__Global.UnloadExternalModule(HLib);
					}
				}

				// The callback is pinned while any module is loaded; UnloadModule frees it with the
				// last one.
				if (!__Global.PKCS11NotifyCallbackEventPin.IsAllocated)
					__Global.PKCS11NotifyCallbackEventPin = GCHandle.Alloc(__Global.PKCS11NotifyCallbackEvent);
				Result.UseCount = 1;
				FList.Add(Result);
			}
			finally
			{
				FRes.Done();
			}
			return Result;
		}

		/// <summary>
		/// C_Initialize with no mutex callbacks: flags 0 (the application does not share the
		/// library between threads) when single-threaded mode is tried, CKF_OS_LOCKING_OK otherwise
		/// or when the library refuses the first; an already initialized library is accepted.
		/// </summary>
		[System.Security.SecurityCritical]
		private static void InitializeLibrary(TElPKCS11Module Module, bool TrySingleThreadedMode)
		{
			uint RV = 0;
			bool Done = false;
			if (TrySingleThreadedMode)
			{
				RV = CallInitialize(Module, 0);
				Done = (RV == SBPKCS11Defs.__Global.CKR_OK) || (RV == SBPKCS11Defs.__Global.CKR_CRYPTOKI_ALREADY_INITIALIZED);
			}
			if (!Done)
				RV = CallInitialize(Module, SBPKCS11Defs.__Global.CKF_OS_LOCKING_OK);
			if (RV != SBPKCS11Defs.__Global.CKR_CRYPTOKI_ALREADY_INITIALIZED)
				__Global.PKCS11CheckError(Module.HLib, (int)TPKCS11Methods.miC_Initialize, RV);
		}

		[System.Security.SecurityCritical]
		private static uint CallInitialize(TElPKCS11Module Module, uint Flags)
		{
			TPKCS11InitializeArgs Args = new TPKCS11InitializeArgs(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize);
			try
			{
				Args.flags = Flags;
				return __Global.C_Initialize(Module.HLib, Args.GetPointer());
			}
			finally
			{
				object o = Args;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}
	}

	public partial class TElPKCS11SessionInfo
	{
		/// <summary>
		/// Wraps the token object with the handle in the object class its CKA_CLASS (and, for
		/// certificates, CKA_CERTIFICATE_TYPE) names and appends it to List. Objects of classes the
		/// unit has no wrapper for (hardware features, mechanisms, vendor classes) are skipped and
		/// give -1. In the read-only-optimal access mode the attributes are cached at once.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal int AddObjectToList(uint Handle, ArrayList List)
		{
			uint ObjClass = TElPKCS11Utils.GetULongAttribute(FModule, FHandle, Handle, SBPKCS11Defs.__Global.CKA_CLASS, 0xFFFFFFFF);
			TElPKCS11Object.MetaClass MetaClassObj;
			if (ObjClass == SBPKCS11Defs.__Global.CKO_DATA)
				MetaClassObj = TElPKCS11DataObject.MetaClass.Instance;
			else if (ObjClass == SBPKCS11Defs.__Global.CKO_CERTIFICATE)
			{
				uint CertType = TElPKCS11Utils.GetULongAttribute(FModule, FHandle, Handle, SBPKCS11Defs.__Global.CKA_CERTIFICATE_TYPE, SBPKCS11Defs.__Global.CKC_X_509);
				if (CertType == SBPKCS11Defs.__Global.CKC_X_509_ATTR_CERT)
					MetaClassObj = TElPKCS11X509AttributeCertificateObject.MetaClass.Instance;
				else if (CertType == SBPKCS11Defs.__Global.CKC_WTLS)
					MetaClassObj = TElPKCS11WTLSCertificateObject.MetaClass.Instance;
				else
					MetaClassObj = TElPKCS11X509CertificateObject.MetaClass.Instance;
			}
			else if (ObjClass == SBPKCS11Defs.__Global.CKO_PUBLIC_KEY)
				MetaClassObj = TElPKCS11PublicKeyObject.MetaClass.Instance;
			else if (ObjClass == SBPKCS11Defs.__Global.CKO_PRIVATE_KEY)
				MetaClassObj = TElPKCS11PrivateKeyObject.MetaClass.Instance;
			else if (ObjClass == SBPKCS11Defs.__Global.CKO_SECRET_KEY)
				MetaClassObj = TElPKCS11SecretKeyObject.MetaClass.Instance;
			else if (ObjClass == SBPKCS11Defs.__Global.CKO_DOMAIN_PARAMETERS)
				MetaClassObj = TElPKCS11DomainParametersObject.MetaClass.Instance;
			else
				return -1;
			TElPKCS11Object Obj = MetaClassObj.@new(FModule, this, FSlot, Handle,
				((int)FTokenAccessMode == (int)TSBPKCS11TokenAccessMode.tamOptimalForReadOnly), FCryptoProvider) as TElPKCS11Object;
			if (FTokenAccessMode == TSBPKCS11TokenAccessMode.tamOptimalForReadOnly)
				Obj.ReadProperties();
			return List.Add(Obj);
		}

		/// <summary>
		/// Brings the cached object list in line with the token after it changed outside (a new
		/// login, a token event): wrappers of objects that are gone are freed, objects that are new
		/// are added, and wrappers of objects still there are kept, so references to them stay valid.
		/// </summary>
		[System.Security.SecurityCritical]
		public void UpdateObjectList()
		{
			ArrayList Fresh = new ArrayList();
			try
			{
				RefreshObjectList(Fresh);
				FSharedResource.WaitToWrite();
				try
				{
					for (int i = FObjectList.Count - 1; i >= 0; i--)
					{
						TElPKCS11Object Old = (TElPKCS11Object)FObjectList[i];
						bool Found = false;
						for (int j = 0; j < Fresh.Count; j++)
						{
							if (((TElPKCS11Object)Fresh[j]).Handle == Old.Handle)
							{
								Found = true;
								break;
							}
						}
						if (!Found)
						{
							FObjectList.RemoveAt(i);
							Old.Free();
						}
					}
					for (int j = 0; j < Fresh.Count; j++)
					{
						TElPKCS11Object New = (TElPKCS11Object)Fresh[j];
						bool Found = false;
						for (int i = 0; i < FObjectList.Count; i++)
						{
							if (((TElPKCS11Object)FObjectList[i]).Handle == New.Handle)
							{
								Found = true;
								break;
							}
						}
						if (Found)
							New.Free();
						else
							FObjectList.Add(New);
					}
					Fresh.Clear();
				}
				finally
				{
					FSharedResource.Done();
				}
			}
			finally
			{
				for (int j = 0; j < Fresh.Count; j++)
					((TElPKCS11Object)Fresh[j]).Free();
			}
		}
	}

	public partial class TElPKCS11SlotInfo
	{
		/// <summary>
		/// Reads the slot's mechanism list (C_GetMechanismList, two calls) and the
		/// CK_MECHANISM_INFO of each mechanism into FSupportedPKCS11Mechanisms and
		/// FSupportedPKCS11MechanismInfos; earlier infos are freed first. A slot that lists no
		/// mechanisms (or has no token) leaves both empty.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void RefreshSupportedAlgorithms()
		{
			int OldCount = (FSupportedPKCS11MechanismInfos != null) ? FSupportedPKCS11MechanismInfos.Length : 0;
			for (int i = 0; i < OldCount; i++)
			{
				object o = FSupportedPKCS11MechanismInfos[i];
				SBUtils.__Global.FreeAndNil(ref o);
			}
			FSupportedPKCS11Mechanisms = new uint[0];
			FSupportedPKCS11MechanismInfos = new TPKCS11MechanismInfo[0];

			uint Count = 0;
			uint RV = __Global.C_GetMechanismList(FModule.HLib, FSlotID, IntPtr.Zero, ref Count);
			if ((RV == SBPKCS11Defs.__Global.CKR_TOKEN_NOT_PRESENT) || (RV == SBPKCS11Defs.__Global.CKR_TOKEN_NOT_RECOGNIZED))
				return;
			__Global.PKCS11CheckError(FModule.HLib, (int)TPKCS11Methods.miC_GetMechanismList, RV);
			if (Count == 0)
				return;
			// The list goes through a CK_ULONG buffer in the module's long size.
			int LongSize = FModule.PlatformLongIntSize;
			byte[] Buf = new byte[(int)Count * LongSize];
			GCHandle H = GCHandle.Alloc(Buf, GCHandleType.Pinned);
			try
			{
				__Global.PKCS11CheckError(FModule.HLib, (int)TPKCS11Methods.miC_GetMechanismList,
					__Global.C_GetMechanismList(FModule.HLib, FSlotID, Marshal.UnsafeAddrOfPinnedArrayElement(Buf, 0), ref Count));
			}
			finally
			{
				H.Free();
			}
			uint[] Mechs = new uint[(int)Count];
			for (int i = 0; i < (int)Count; i++)
			{
				uint V = 0;
				for (int k = Math.Min(LongSize, 4) - 1; k >= 0; k--)
					V = (V << 8) | Buf[i * LongSize + k];
				Mechs[i] = V;
			}
			TPKCS11MechanismInfo[] Infos = new TPKCS11MechanismInfo[(int)Count];
			for (int i = 0; i < (int)Count; i++)
			{
				TPKCS11MechanismInfo Info = new TPKCS11MechanismInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
				IntPtr P = Info.GetPointer();
				if (__Global.C_GetMechanismInfo(FModule.HLib, FSlotID, Mechs[i], P) == SBPKCS11Defs.__Global.CKR_OK)
					Info.Deserialize();
				Infos[i] = Info;
			}
			FSupportedPKCS11Mechanisms = Mechs;
			FSupportedPKCS11MechanismInfos = Infos;
		}
	}
}
