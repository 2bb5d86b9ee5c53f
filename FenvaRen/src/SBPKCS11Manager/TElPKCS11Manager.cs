/*
 * Wraps one PKCS#11 module behind a component: Open loads the library named by DLLName through the
 * shared ModuleList, OpenSession opens a session on a slot and reloads the object list, and Close
 * unloads it again. FModule, FSession, FOpened and FObjects hold the shared state, so Open must
 * come before OpenSession and before the object methods. AddObject and RemoveObject create and
 * destroy data objects on the token, while the lookup helpers run the find-init, find and
 * find-final sequence against a template built from pinned managed buffers. Errors from the module
 * are turned into exceptions by PKCS11CheckError, and the manager's own checks throw
 * EPKCS11ManagerError.
 */
using System;
using System.ComponentModel;

using System.Collections;

using System.Runtime.InteropServices;

using System.Security;
using System.Security.Permissions;

using SBUtils;
using SBDynStruct;
using SBPKCS11Base;
using SBPKCS11Common;
using SBPKCS11Constants;

namespace SBPKCS11Manager
{
	
	/// <summary>
	/// Holds the message texts that the manager passes to EPKCS11ManagerError.
	/// </summary>
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Thrown with code 88104 by OpenSession, CloseSession and RemoveObject(int) while FOpened
		/// is false.
		/// </summary>
		internal const string SPKCS11ProviderNotOpened = "PKCS#11 storage is not opened";
		
		/// <summary>
		/// Thrown with code 88104 by RemoveObject(int) when the index falls outside FObjects.
		/// </summary>
		internal const string SIndexOutOfBounds = "Index out of bounds";
		
		internal const string SObjectOwnerMustBeSpecified = "An owning ElPKCS11Manager for the object must be specified";
		
		internal const string SComponentRequiresElevatedPermissions = "The component requires elevated permissions";
	}
	
	/// <summary>
	/// Has no members of its own, so the constants of __Global can also be reached through Unit.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Every constructor passes its arguments unchanged to the EElPKCS11Error constructor with the
	/// same signature.
	/// </summary>
	[ComVisible(true)]
	public class EPKCS11ManagerError : EElPKCS11Error
	{
		
		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EPKCS11ManagerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EPKCS11ManagerError(string AMessage) : base(AMessage)
		{
		}
	}
	
	[ComVisible(true)]
	[ToolboxItem(true)]
	public partial class TElPKCS11Manager : TSBControlBase
	{
		/// <summary>Underlying PKCS#11 Module object</summary>
		protected internal TElPKCS11Module FModule;
		
		/// <summary>Underlying PKCS#11 SessionInfo object.
		/// 
		/// </summary>
		protected internal TElPKCS11SessionInfo FSession;
		
		/// <summary>
		/// Owns the TElPKCS11ManagerObject entries: AddObject appends, RemoveObject takes entries
		/// out by handle, and ClearObjects frees them from the end.
		/// </summary>
		protected internal ArrayList FObjects;
		
		/// <summary>
		/// Set only after LoadModule returns in Open and cleared in Close; most public methods
		/// check it first.
		/// </summary>
		protected internal bool FOpened;
		
		/// <summary>
		/// Path handed to LoadModule; SetDLLName closes an open module before changing it.
		/// </summary>
		protected internal string FDLLName;
		
		/// <summary>
		/// Multicast delegate built by the OnNotification accessors and called by DoNotification.
		/// </summary>
		protected internal TElPKCSNotifyEvent FOnNotification;
		
		/// <summary>
		/// Created in the constructor with FOwner set back to this manager, passed to
		/// FModule.OpenSession and added to the session's slot until CloseSession removes it.
		/// </summary>
		protected internal TElPKCS11ConsumerManager FPKCS11Consumer;
		
		/// <summary>
		/// Bit flags read only in Open: bit 256 selects GetProcAddress access, and bits 1, 4, 64
		/// and 512 become boolean arguments to LoadModule.
		/// </summary>
		protected internal int FPKCS11Options;
		
		/// <summary>
		/// Defaults to true and is passed to LoadModule on each Open.
		/// </summary>
		protected internal bool FTrySingleThreadedMode;
		
		/// <summary>
		/// These three layout values go to LoadModule; attribute structures are later built from
		/// FModule's own Platform values rather than from these fields.
		/// </summary>
		protected internal int FPlatformPointerSize;
		
		protected internal int FPlatformLongIntSize;
		
		protected internal int FPlatformAlignment;
		
		/// <summary>
		/// Normal handle to this instance, allocated once in the constructor and freed once in
		/// Destroy.
		/// </summary>
		protected internal GCHandle gchSelf;
		
		/// <summary>Forwards notifications to the OnNotification event
		/// </summary>
		[SecuritySafeCritical]
		protected internal uint HandleNotification(uint hSession, uint aEvent)
		{
			// Zero means the operation goes on; only a handler that sets abort turns it into 1.
			uint result = 0;
			// Events for any session handle other than the current one are ignored and return 0.
			if (hSession != FSession.Handle)
				return result;
			uint _notification;
			// Event code 0 is passed on as flag 1, and any other code as flag 0.
			if (aEvent == 0)
				_notification = 1;
			else
				_notification = 0;
			bool abort = false;
			DoNotification(FSession, _notification, ref abort);
			if (abort)
				result = 1;
			return result;
		}
		
		/// <summary>Forwards notifications to the OnNotification event
		/// </summary>
		[SecuritySafeCritical]
		protected internal virtual void DoNotification(TElPKCS11SessionInfo SessionInfo, uint NotificationFlag, ref bool AbortOperation)
		{
			// With no handler attached, AbortOperation keeps the value the caller passed, which
			// HandleNotification sets to false.
			if (FOnNotification != null)
				FOnNotification(this, SessionInfo, NotificationFlag, ref AbortOperation);
		}
		
		/// <summary>Fetches an object's attribute</summary>
		[SecurityCritical]
		protected internal byte[] GetObjectAttribute(uint hSession, uint hObject, uint Attribute)
		{
			byte[] result = null;
			// First call: a template with length 0 and a null value pointer asks the module only
			// for the size of the value.
			TPKCS11Attribute _Attr = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
			try
			{
				_Attr._type = Attribute;
				_Attr.ulValueLen = 0;
				_Attr.pValue = SBDynStruct.__Global.NullPtr();
				IntPtr p = _Attr.GetPointer();
				uint rv = SBPKCS11Base.__Global.C_GetAttributeValue(FModule.HLib, hSession, hObject, p, 1);
				if (rv == SBPKCS11Defs.__Global.CKR_OK)
				{
					// Reads back the length the module wrote into the native structure, so
					// ulValueLen now holds the value size.
					_Attr.Deserialize();
					// For example, a 20-byte ID gives ulValueLen 20 and a 20-byte result buffer.
					SBUtils.__Global.SetLength(ref result, (int)(_Attr.ulValueLen));
					// A zero-length value skips the second call, so nothing is fetched.
					if (((result != null) ? result.Length : 0) > 0)
					{
						TPKCS11Attribute _AttrV = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
						TSBArrayPointer _ptr = default(TSBArrayPointer);
						try
						{
							// Second call: pValue points into result's own memory, so the module
							// writes the value straight into the returned array.
							_ptr = SBDynStruct.__Global.GetArrayPtr(result);
							_AttrV._type = Attribute;
							_AttrV.ulValueLen = _Attr.ulValueLen;
							_AttrV.pValue = _ptr;
							p = _AttrV.GetPointer();
							// A failure here throws through PKCS11CheckError with code 24, the
							// same code as a failed first call.
							SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 24, SBPKCS11Base.__Global.C_GetAttributeValue(FModule.HLib, hSession, hObject, p, 1));
						}
						finally
						{
							// Frees the second attribute and the array pointer whether or not the
							// call threw.
							object __temp_Prep_27 = _AttrV;
							SBUtils.__Global.FreeAndNil(ref __temp_Prep_27);
							_AttrV = (TPKCS11Attribute) __temp_Prep_27;
							SBDynStruct.__Global.FreePointer(ref _ptr);
						}
					}
				}
				else
					SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 24, rv);
			}
			finally
			{
				// The size-query attribute is freed on every path, including when PKCS11CheckError
				// throws.
				object __temp_Prep_28 = _Attr;
				SBUtils.__Global.FreeAndNil(ref __temp_Prep_28);
				_Attr = (TPKCS11Attribute) __temp_Prep_28;
			}
			return result;
		}
		
		/// <summary>Returns the handle of an object stored in the token by its ID</summary>
		[SecurityCritical]
		protected internal uint GetObjectByID(uint hSession, uint ObjectClass, byte[] ID)
		{
			// The search template has two entries: the object class and the CKA_ID value.
			TPKCS11Attribute[] templ = null;
			uint hObject = 0;
			uint count = 0;
			object __temp_Prep_5 = templ;
			SBUtils.__Global.SetLength(ref __temp_Prep_5, 2);
			templ = (TPKCS11Attribute[]) __temp_Prep_5;
			templ[0] = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
			templ[0]._type = SBPKCS11Defs.__Global.CKA_CLASS;
			// Length 4 matches the uint class value, which is pinned so the native code reads it
			// in place.
			templ[0].ulValueLen = 4;
			GCHandle gch = GCHandle.Alloc(ObjectClass, GCHandleType.Pinned);
			templ[0].pValue = gch.AddrOfPinnedObject();
			TSBArrayPointer pID = SBDynStruct.__Global.GetArrayPtr(ID);
			templ[1] = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
			templ[1]._type = SBPKCS11Defs.__Global.CKA_ID;
			// A null ID gives a zero-length ID attribute.
			templ[1].ulValueLen = (ID != null) ? (uint) ID.Length : 0;
			templ[1].pValue = pID;
			// Lays the managed attributes out as one contiguous native array that
			// C_FindObjectsInit can read.
			TElAttributes pTemplate = new TElAttributes(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, templ);
			uint rv;
			try
			{
				IntPtr p = pTemplate.GetPointer();
				rv = SBPKCS11Base.__Global.C_FindObjectsInit(FModule.HLib, hSession, p, 2);
			}
			finally
			{
				// The ID pointer and the class pin are released right after C_FindObjectsInit,
				// before the search itself runs.
				object __temp_Prep_6 = templ;
				SBUtils.__Global.FreeAndNil(ref __temp_Prep_6);
				templ = (TPKCS11Attribute[]) __temp_Prep_6;
				SBDynStruct.__Global.FreePointer(ref pID);
				gch.Free();
			}
			if (rv == SBPKCS11Defs.__Global.CKR_OK)
			{
				// Asks for at most one handle, so only the first match is returned.
				rv = SBPKCS11Base.__Global.C_FindObjects(FModule.HLib, hSession, ref hObject, 1, ref count);
				// Yields the handle only when the call succeeded and returned a match; otherwise
				// it yields 0.
				uint __temp_Select_18 = (((rv == SBPKCS11Defs.__Global.CKR_OK) && (count != 0)) ? hObject : 0);
				// The search begun by a successful C_FindObjectsInit is always ended here, before
				// the method returns.
				SBPKCS11Base.__Global.C_FindObjectsFinal(FModule.HLib, hSession);
				return __temp_Select_18;
			}
			else if (rv == SBPKCS11Defs.__Global.CKR_ATTRIBUTE_TYPE_INVALID || rv == SBPKCS11Defs.__Global.CKR_ATTRIBUTE_VALUE_INVALID)
			{
			}
			else
				SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 26, rv);
			// Zero means no match, or that the module rejected the template with an attribute type
			// or value error; any other init error has already thrown with code 26.
			return 0;
		}
		
		/// <summary>Fetches an object handle from the token by its ID and Subject</summary>
		[SecurityCritical]
		protected internal uint GetObjectBySubjectID(uint hSession, uint ObjectClass, byte[] Subject, byte[] ID)
		{
			// Same search as GetObjectByID with a third CKA_SUBJECT entry, so a match must agree
			// on class, ID and subject.
			TPKCS11Attribute[] templ = null;
			uint hObject = 0;
			uint count = 0;
			object __temp_Prep_7 = templ;
			SBUtils.__Global.SetLength(ref __temp_Prep_7, 3);
			templ = (TPKCS11Attribute[]) __temp_Prep_7;
			templ[0] = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
			templ[0]._type = SBPKCS11Defs.__Global.CKA_CLASS;
			templ[0].ulValueLen = 4;
			GCHandle gch = GCHandle.Alloc(ObjectClass, GCHandleType.Pinned);
			templ[0].pValue = gch.AddrOfPinnedObject();
			templ[1] = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
			templ[1]._type = SBPKCS11Defs.__Global.CKA_ID;
			templ[1].ulValueLen = (ID != null) ? (uint) ID.Length : 0;
			TSBArrayPointer pID = SBDynStruct.__Global.GetArrayPtr(ID);
			templ[1].pValue = pID;
			templ[2] = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
			templ[2]._type = SBPKCS11Defs.__Global.CKA_SUBJECT;
			// A null Subject gives a zero-length subject attribute.
			templ[2].ulValueLen = (Subject != null) ? (uint) Subject.Length : 0;
			TSBArrayPointer pSubject = SBDynStruct.__Global.GetArrayPtr(Subject);
			templ[2].pValue = pSubject;
			TElAttributes pTemplate = new TElAttributes(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, templ);
			uint rv;
			try
			{
				IntPtr p = pTemplate.GetPointer();
				rv = SBPKCS11Base.__Global.C_FindObjectsInit(FModule.HLib, hSession, p, 3);
			}
			finally
			{
				// The native template, both array pointers and the class pin are all released once
				// the search is set up.
				object __temp_Prep_8 = pTemplate;
				SBUtils.__Global.FreeAndNil(ref __temp_Prep_8);
				pTemplate = (TElAttributes) __temp_Prep_8;
				SBDynStruct.__Global.FreePointer(ref pID);
				SBDynStruct.__Global.FreePointer(ref pSubject);
				gch.Free();
			}
			if (rv == SBPKCS11Defs.__Global.CKR_OK)
			{
				rv = SBPKCS11Base.__Global.C_FindObjects(FModule.HLib, hSession, ref hObject, 1, ref count);
				// Returns the first matching handle, or 0 when the call failed or found nothing.
				uint __temp_Select_19 = (((rv == SBPKCS11Defs.__Global.CKR_OK) && (count != 0)) ? hObject : 0);
				SBPKCS11Base.__Global.C_FindObjectsFinal(FModule.HLib, hSession);
				return __temp_Select_19;
			}
			else if (rv == SBPKCS11Defs.__Global.CKR_ATTRIBUTE_TYPE_INVALID || rv == SBPKCS11Defs.__Global.CKR_ATTRIBUTE_VALUE_INVALID)
			{
			}
			else
				SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 26, rv);
			// As in GetObjectByID, attribute type or value errors give 0 instead of an exception.
			return 0;
		}
		
		/// <summary>Returns object's attribute SBPKCS11Defs.__Global.CKA_ID</summary>
		[SecuritySafeCritical]
		protected internal byte[] GetObjectID(uint hSession, uint hObject)
		{
			// Reads CKA_ID through GetObjectAttribute, so it shares that method's two-call size
			// handling and error code 24.
			TElPKCS11Manager _this = this;
			return _this.GetObjectAttribute(hSession, hObject, SBPKCS11Defs.__Global.CKA_ID);
		}
		
		/// <summary>Removes all items from the FObjects container</summary>
		[SecuritySafeCritical]
		protected internal void ClearObjects()
		{
			// Takes entries from the end so that the remaining indexes stay valid; each entry is
			// freed before it is removed.
			while (FObjects.Count > 0)
			{
				TElPKCS11ManagerObject Obj = FObjects[FObjects.Count - 1] as TElPKCS11ManagerObject;
				object __temp_Prep_9 = Obj;
				SBUtils.__Global.FreeAndNil(ref __temp_Prep_9);
				Obj = (TElPKCS11ManagerObject) __temp_Prep_9;
				FObjects.RemoveAt(FObjects.Count - 1);
			}
		}


		/// <summary>
		/// Creates a normal handle to this instance in gchSelf; the constructor calls it once.
		/// </summary>
		[SecurityCritical]
		protected internal void AllocateHandle()
		{
			// GCHandle.Alloc without a type gives a normal handle, which keeps the object
			// reachable but does not pin it.
			gchSelf = GCHandle.Alloc(this);
		}
		
		/// <summary>
		/// Releases gchSelf; Destroy calls it once, after everything else has been freed.
		/// </summary>
		[SecurityCritical]
		protected internal void DeallocateHandle()
		{
			gchSelf.Free();
		}
		
		/// <summary>Indicates DLL library path.
		/// 
		/// </summary>
		[SecuritySafeCritical]
		protected internal void SetDLLName(string Value)
		{
			TElPKCS11Manager _this = this;
			// Setting the same name does nothing, so an open module stays loaded.
			if (FDLLName != Value)
			{
				// Closing first means the next Open loads the new library instead of leaving the
				// old one in use.
				if (FOpened)
					_this.Close();
				FDLLName = Value;
			}
		}
		
		/// <summary>Gets the count of stored objects
		/// </summary>
		[SecuritySafeCritical]
		protected internal int GetCount()
		{
			// Counts only the entries in FObjects; the token is not queried.
			return FObjects.Count;
		}
		
		/// <summary>Returns an object by its index.
		/// 
		/// </summary>
		[SecuritySafeCritical]
		protected internal TElPKCS11ManagerObject GetObjects(int Index)
		{
			// An index outside the list makes ArrayList throw; no range check happens here.
			return FObjects[Index] as TElPKCS11ManagerObject;
		}
		
		/// <summary>Constructs a new instance of the TElPKCS11Manager class
		/// 
		/// </summary>
		[SecuritySafeCritical]
		public TElPKCS11Manager(System.ComponentModel.Component Owner) : base()
		{
			TElPKCS11Manager _this = this;
			// The list and the handle are set up before the consumer, whose FOwner points back to
			// this manager.
			FObjects = new ArrayList();
			_this.AllocateHandle();
			FPKCS11Consumer = new TElPKCS11ConsumerManager();
			FPKCS11Consumer.FOwner = this;
			FPKCS11Options = 0;
			// These defaults are used by Open unless the properties are changed first.
			FTrySingleThreadedMode = true;
			FPlatformAlignment = 1;
			// The pointer size of the running process, so 8 on a 64-bit process.
			FPlatformPointerSize = IntPtr.Size;
			FPlatformLongIntSize = 4;
		}
		
		/// <summary>
		/// Chains to the main constructor with no owner.
		/// </summary>
		public TElPKCS11Manager() : this((System.ComponentModel.Component) null)
		{
		}
		
		/// <summary>Destroys (frees) the instance of a TElPKCS11Manager object.
		/// 
		/// </summary>
		[SecuritySafeCritical]
		public override void Destroy()
		{
			// Close runs first so the session and module are released while FPKCS11Consumer still
			// exists; the handle is released last.
			TElPKCS11Manager _this = this;
			_this.Close();
			object __temp_Prep_10 = FPKCS11Consumer;
			SBUtils.__Global.FreeAndNil(ref __temp_Prep_10);
			FPKCS11Consumer = (TElPKCS11ConsumerManager) __temp_Prep_10;
			__temp_Prep_10 = FObjects;
			SBUtils.__Global.FreeAndNil(ref __temp_Prep_10);
			FObjects = (ArrayList) __temp_Prep_10;
			_this.DeallocateHandle();
			base.Destroy();
		}
		
		/// <summary>Closes the underlying PKCS#11 device and frees all opened objects (sessions, etc.)
		/// 
		/// </summary>
		[SecuritySafeCritical]
		public void Close()
		{
			TElPKCS11Manager _this = this;
			// Closing a manager that is not open does nothing.
			if (FOpened)
			{
				// CloseSession runs while FOpened is still true, because it throws when FOpened is
				// false.
				_this.CloseSession();
				// The module goes back to the shared ModuleList, and FModule is cleared so the
				// Module property returns null.
				SBPKCS11Base.__Global.ModuleList.UnloadModule(FModule);
				FModule = null;
				FOpened = false;
			}
		}
		
		/// <summary>Opens the underlying PKCS#11 device.
		/// 
		/// </summary>
		[SecuritySafeCritical]
		public void Open()
		{
			TElPKCS11Manager _this = this;
			// The license checks run on every call, even when the module is already open.
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			// Calling Open a second time returns without loading anything.
			if (FOpened)
				return;
			// A null or empty DLLName throws before any load is attempted.
			if (((FDLLName != null) ? FDLLName.Length : 0) == 0)
				throw new EPKCS11ManagerError("No PKCS#11 provider DLL has been specified");
			TSBPKCS11ProcAccess accessMethod;
			// For example, PKCS11Options 257 sets bits 256 and 1, which selects GetProcAddress
			// access and passes true as the first flag to LoadModule.
			if ((_this.PKCS11Options & 256) == 256)
				accessMethod = SBPKCS11Base.TSBPKCS11ProcAccess.ppaGetProcAddress;
			else
				accessMethod = SBPKCS11Base.TSBPKCS11ProcAccess.ppaAuto;
			// Each remaining option bit, 1, 4, 64 and 512, is passed as a separate boolean
			// together with the three platform layout values.
			FModule = SBPKCS11Base.__Global.ModuleList.LoadModule(FDLLName, accessMethod, FTrySingleThreadedMode, (_this.PKCS11Options & 1) == 1, false, (_this.PKCS11Options & 4) == 4, null, (_this.PKCS11Options & 64) == 64, FPlatformPointerSize, FPlatformLongIntSize, FPlatformAlignment, (_this.PKCS11Options & 512) == 512);
			FOpened = true;
		}
		
		/// <summary>Opens a session in the PKCS#11 module.
		/// 
		/// Call this method one time
		/// after successfull opening the PKCS#11 module to get access to the PKCS#11 storage.
		/// 
		/// </summary>
		[SecuritySafeCritical]
		public TElPKCS11SessionInfo OpenSession(int SlotIndex, bool ReadOnly)
		{
			TElPKCS11Manager _this = this;
			// Open must have succeeded first.
			if (!FOpened)
				throw new EPKCS11ManagerError(88104, __Global.SPKCS11ProviderNotOpened);
			// FPKCS11Consumer is given to the module so that the session is tied to this manager.
			TElPKCS11SessionInfo result = FModule.OpenSession(SlotIndex, ReadOnly, FPKCS11Consumer);
			// A null result leaves FSession and the slot's consumer list unchanged.
			if (result != null)
			{
				FSession = result;
				result.Slot.AddConsumer(FPKCS11Consumer);
			}
			try
			{
				// The object list is reloaded even when no session was returned.
				_this.RefreshObjects();
			}
			catch (Exception E)
			{
				// Reload errors are passed to DefaultExceptionHandler and swallowed unless it
				// returns true, so the session can be returned with a stale object list.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
			}
			return result;
		}
		
		///<summary> Closes an opened PKCS#11 session. 
		/// 
		/// Call this method to close opened PKCS#11 session.
		/// 
		/// After this method successfully returns the PKCS#11 storage access is not affected.
		/// 
		/// </summary>
		[SecuritySafeCritical]
		public void CloseSession()
		{
			// Throws when the module is closed, so Close calls it only while FOpened is still
			// true.
			if (!FOpened)
				throw new EPKCS11ManagerError(88104, __Global.SPKCS11ProviderNotOpened);
			if (FSession != null)
			{
				// The consumer leaves the slot before the module closes the session, and FSession
				// is then cleared.
				FSession.Slot.RemoveConsumer(FPKCS11Consumer);
				FModule.CloseSession(FSession);
				FSession = null;
			}
		}
		
		/// <summary>Returns the index of the specified stored object within the FObjects container.
		/// 
		/// </summary>
		[SecuritySafeCritical]
		public int IndexOfObject(uint Handle)
		{
			// Linear search that returns the first matching position, or -1 for an empty list or
			// when nothing matches.
			int result = - 1;
			int _stop = FObjects.Count - 1;
			int i = 0;
			if (i <= _stop)
			{
				// _stop becomes Count, so with 3 entries i takes 0, 1 and 2 before the loop ends.
				_stop++;
				do 
				{
					// Compares handles only, so the first entry with that handle wins.
					if ((FObjects[i] as TElPKCS11ManagerObject).Handle == Handle)
					{
						result = i;
						return result;
					}
					i++;
				}
				while (i != _stop);
			}
			return result;
		}
		
		/// <summary>Returns the index of the specified stored object within the FObjects container.
		/// 
		/// </summary>
		[SecuritySafeCritical]
		public int IndexOfObject(TElPKCS11ManagerObject AnObject)
		{
			int result = - 1;
			int _stop = FObjects.Count - 1;
			int i = 0;
			if (i <= _stop)
			{
				_stop++;
				do 
				{
					// Reference comparison: an equal but distinct object is not found.
					if (FObjects[i] == AnObject)
					{
						result = i;
						return result;
					}
					i++;
				}
				while (i != _stop);
			}
			return result;
		}
		
		/// <summary>Removes 
		/// TElPKCS11ManagerObject from the PKCS#11 storage.
		/// 
		/// 
		/// </summary>
		[SecuritySafeCritical]
		public void RemoveObject(uint Handle)
		{
			// The object is destroyed on the token through the current session, and a failure
			// throws with code 22. On success the matching entry is taken out of FObjects.
			SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 22, SBPKCS11Base.__Global.C_DestroyObject(FModule.HLib, FSession.Handle, Handle));
			// The list lookup runs only after the token has destroyed the object; a handle that is
			// not in the list leaves FObjects unchanged.
			int idx = IndexOfObject(Handle);
			if (idx >= 0)
				FObjects.RemoveAt(idx);
		}
		
		/// <summary>
		/// Null objects and objects with handle 0 are ignored without touching the token.
		/// </summary>
		[SecuritySafeCritical]
		public void RemoveObject(TElPKCS11ManagerObject AnObject)
		{
			TElPKCS11Manager _this = this;
			if (AnObject == null || AnObject.Handle == 0)
				return;
			_this.RemoveObject(AnObject.Handle);
		}
		
		/// <summary>
		/// Checks that the module is open and that the index is in range, then destroys by handle.
		/// </summary>
		[SecuritySafeCritical]
		public void RemoveObject(int Index)
		{
			TElPKCS11Manager _this = this;
			if (!FOpened)
				throw new EPKCS11ManagerError(88104, __Global.SPKCS11ProviderNotOpened);
			// With 3 entries only indexes 0 to 2 pass; both failures use code 88104.
			if (Index < 0 || Index > FObjects.Count - 1)
				throw new EPKCS11ManagerError(88104, __Global.SIndexOutOfBounds);
			_this.RemoveObject((FObjects[Index] as TElPKCS11ManagerObject).Handle);
		}

		/// <summary>Adds the specified object into the PKCS#11 storage.
		/// 
		/// </summary>
		[SecurityCritical]
		public bool AddObject(TElPKCS11ManagerObject AnObject)
		{
			// Only TElPKCS11ManagerDataObject instances are written to the token; any other type
			// returns false and nothing is created.
			byte[] Buffer = null;
			uint hObj = 0;
			byte[] LabelB = null;
			bool result;
			try
			{
				result = false;
				if (AnObject is TElPKCS11ManagerDataObject)
				{
					// The template is built as CKO_DATA class, CKA_TOKEN true, label, application
					// and value.
					TPKCS11Attribute[] Attributes = new TPKCS11Attribute[0];
					// A one-byte true value, passed with length 1.
					byte BoolTrue = (byte) 1;
					uint ClassData = SBPKCS11Defs.__Global.CKO_DATA;
					// Each value is pinned so that its address stays fixed until C_CreateObject
					// has read the template.
					GCHandle gchClass = GCHandle.Alloc(ClassData, GCHandleType.Pinned);
					SBPKCS11Base.__Global.PKCS11AddAttribute(ref Attributes, SBPKCS11Defs.__Global.CKA_CLASS, gchClass.AddrOfPinnedObject(), 4, FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
					GCHandle gchToken = GCHandle.Alloc(BoolTrue, GCHandleType.Pinned);
					SBPKCS11Base.__Global.PKCS11AddAttribute(ref Attributes, SBPKCS11Defs.__Global.CKA_TOKEN, gchToken.AddrOfPinnedObject(), 1, FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
					// Label and application strings become byte arrays through BytesOfString
					// before they are pinned.
					LabelB = SBUtils.__Global.BytesOfString(((TElPKCS11ManagerDataObject) AnObject).Label_);
					GCHandle gchLabel = GCHandle.Alloc(LabelB, GCHandleType.Pinned);
					SBPKCS11Base.__Global.PKCS11AddAttribute(ref Attributes, SBPKCS11Defs.__Global.CKA_LABEL, Marshal.UnsafeAddrOfPinnedArrayElement(LabelB, 0), (LabelB != null) ? (uint) LabelB.Length : 0, FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
					byte[] AppB = SBUtils.__Global.BytesOfString(((TElPKCS11ManagerDataObject) AnObject).Application);
					GCHandle gchApplication = GCHandle.Alloc(AppB, GCHandleType.Pinned);
					SBPKCS11Base.__Global.PKCS11AddAttribute(ref Attributes, SBPKCS11Defs.__Global.CKA_APPLICATION, Marshal.UnsafeAddrOfPinnedArrayElement(AppB, 0), (AppB != null) ? (uint) AppB.Length : 0, FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
					// A null Value gives a zero-length CKA_VALUE.
					int ValueLen = (((TElPKCS11ManagerDataObject) AnObject).Value != null) ? ((TElPKCS11ManagerDataObject) AnObject).Value.Length : 0;
					SBUtils.__Global.SetLength(ref Buffer, ValueLen);
					// The value is copied into Buffer, and the pinned copy is what goes to the
					// token.
					SBUtils.__Global.SBMove(((TElPKCS11ManagerDataObject) AnObject).Value, 0, Buffer, 0, ValueLen);
					GCHandle gchValue = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
					SBPKCS11Base.__Global.PKCS11AddAttribute(ref Attributes, SBPKCS11Defs.__Global.CKA_VALUE, Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, 0), (uint) ValueLen, FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
					TElAttributes pTemplate = new TElAttributes(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, Attributes);
					try
					{
						IntPtr p = pTemplate.GetPointer();
						// Creates the object in the current session; failure throws with code 20,
						// and the new handle comes back in hObj.
						SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 20, SBPKCS11Base.__Global.C_CreateObject(FModule.HLib, FSession.Handle, p, (uint) ((Attributes != null) ? Attributes.Length : 0), ref hObj));
					}
					finally
					{
						object __temp_Prep_11 = pTemplate;
						SBUtils.__Global.FreeAndNil(ref __temp_Prep_11);
						pTemplate = (TElAttributes) __temp_Prep_11;
					}
					((TElPKCS11ManagerDataObject) AnObject).FHandle = hObj;
					// The object gets the new handle and reloads its properties before it joins
					// FObjects.
					AnObject.LoadProperties();
					FObjects.Add(AnObject);
					// The pins are released only after the object has been created and added.
					gchClass.Free();
					gchToken.Free();
					gchLabel.Free();
					gchApplication.Free();
					gchValue.Free();
					result = true;
				}
			}
			finally
			{
				// LabelB is released whether or not creation succeeded.
				SBUtils.__Global.ReleaseArray(ref LabelB);
			}
			return result;
		}

		/// <summary>
		/// Exposed under the name Objects; reading it goes straight to GetObjects.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Objects")]
		public TElPKCS11ManagerObject this[int Index]
		{
			get
			{
				TElPKCS11Manager _this = this;
				return _this.GetObjects(Index);
			}
			
		}
		
		/// <summary>
		/// Number of entries in FObjects.
		/// </summary>
		public int Count
		{
			
			get
			{
				TElPKCS11Manager _this = this;
				return _this.GetCount();
			}
			
		}
		
		/// <summary>
		/// Null before Open and after Close.
		/// </summary>
		public TElPKCS11Module Module
		{
			
			get
			{
				return FModule;
			}
			
		}
		
		/// <summary>Indicates DLL library path.
		/// 
		/// </summary>
		public string DLLName
		{
			
			get
			{
				return FDLLName;
			}
			
			// Goes through SetDLLName, so a new value closes an open module.
			set
			{
				TElPKCS11Manager _this = this;
				_this.SetDLLName(value);
			}
			
		}
		
		/// <summary>
		/// Read only by Open, so a change takes effect on the next Open.
		/// </summary>
		public int PKCS11Options
		{
			
			get
			{
				return FPKCS11Options;
			}
			
			set
			{
				FPKCS11Options = value;
			}
			
		}
		
		/// <summary>
		/// Also read only by Open.
		/// </summary>
		public bool TrySingleThreadedMode
		{
			
			get
			{
				return FTrySingleThreadedMode;
			}
			
			set
			{
				FTrySingleThreadedMode = value;
			}

		}
		
		/// <summary>
		/// These layout values reach LoadModule only on the next Open.
		/// </summary>
		public int PlatformPointerSize
		{
			
			get
			{
				return FPlatformPointerSize;
			}
			
			set
			{
				FPlatformPointerSize = value;
			}
			
		}
		
		public int PlatformLongIntSize
		{
			
			get
			{
				return FPlatformLongIntSize;
			}
			
			set
			{
				FPlatformLongIntSize = value;
			}
			
		}
		
		public int PlatformAlignment
		{
			
			get
			{
				return FPlatformAlignment;
			}
			
			set
			{
				FPlatformAlignment = value;
			}
			
		}
		
		/// <summary>
		/// Handlers are combined into FOnNotification and can set AbortOperation to make
		/// HandleNotification return 1.
		/// </summary>
		public event TElPKCSNotifyEvent OnNotification
		{
			
		add
			{
				FOnNotification = (TElPKCSNotifyEvent) System.Delegate.Combine(FOnNotification, value);
			}
			
		remove
			{
				FOnNotification = (TElPKCSNotifyEvent) System.Delegate.Remove(FOnNotification, value);
			}
			
		}
	}
}
