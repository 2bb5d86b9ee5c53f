/*
 * Wraps one PKCS#11 session on a slot. It opens and closes the native session, logs users in and
 * out, sets PINs, and keeps a cache of object wrappers that were created or found through it. In
 * on-demand mode the native session exists only between AcquireSession and ReleaseSession, which
 * count nesting. Login, Logout, InitPIN, SetPIN and RefreshObjectList wrap their native calls in
 * that pair, and AcquireSession repeats a stored login each time it reopens the session. New
 * objects are built by serialising an attribute template into a pinned buffer for C_CreateObject
 * and then wrapping the returned handle through a per-type metaclass. Lookups check the cache
 * first, and the Acquire methods can fall back to a fresh enumeration of the token.
 */
using System;
using System.Security.Permissions;
using System.Collections;
using System.Runtime.InteropServices;
using SBUtils;
using SBTypes;
using SBSharedResource;
using SBPKCS11Common;
using SBCryptoProvPKCS11;
using SBCryptoProv;
using SBStrUtils;
using SBConstants;


using ByteArray = System.Byte[];
using PByteArray = System.UInt32;
using TPtrUInt = System.UInt32;
using TPtrInt = System.Int32;
using TPtrIntArray = System.Int32[];

namespace SBPKCS11Base 
{
	/// <summary>
	/// Represents session with the module
	/// </summary>
	[PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElPKCS11SessionInfo : TSBDisposableBase
	{
		protected internal TElPKCS11Consumer FConsumer;
		protected internal TElPKCS11SlotInfo FSlot;
		/// <summary>
		/// Module whose library handle (HLib) and platform sizes drive the native calls and
		/// attribute serialisation; several methods reach the same library through FSlot.FModule
		/// instead.
		/// </summary>
		protected internal TElPKCS11Module FModule;
		/// <summary>
		/// Native session handle, where zero means no open session: Close tests and clears it, and
		/// in on-demand mode C_OpenSession writes it inside AcquireSession.
		/// </summary>
		protected internal uint FHandle;
		/// <summary>
		/// Optional provider that is handed to each wrapper built in AddObject and, in on-demand
		/// mode, told the handle of each reopened session. Destroy frees it, so the session owns
		/// whatever is assigned through CryptoProvider.
		/// </summary>
		protected internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// Cache of object wrappers owned by the session. ClearObjectInstances frees them, and
		/// ReleaseObject leaves alone any object it finds here.
		/// </summary>
		protected internal ArrayList FObjectList;
		/// <summary>
		/// Write lock, taken in this class only around ClearObjectInstances.
		/// </summary>
		protected internal TElSharedResource FSharedResource;

		///<summary>Currently applied slot properties</summary>
		protected internal bool[] FTokenProps = new bool[6];

		/// <summary>
		/// Read when each wrapper is created in AddObject: tamOptimalForReadOnly becomes a true
		/// flag for that wrapper. The constructor sets tamCompatible.
		/// </summary>
		protected internal TSBPKCS11TokenAccessMode FTokenAccessMode;
		/// <summary>
		/// When true, the native session is open only while acquired, and Close merely drops the
		/// handle.
		/// </summary>
		protected internal bool FOnDemandMode;
		protected internal bool FOpened;
		/// <summary>
		/// Nesting depth of AcquireSession, where 0 means closed. Example: Acquire, Acquire,
		/// Release leaves 1, so the session stays open until one more Release.
		/// </summary>
		protected internal int FAcquiredCount;
		/// <summary>
		/// This session's own login flag, kept apart from the slot-wide counter FSlot.FLoggedIn
		/// that Login and Logout adjust.
		/// </summary>
		protected internal bool FLoggedIn;
		/// <summary>
		/// PIN kept in on-demand mode so AcquireSession can log in again after reopening the
		/// session; Logout resets it to "".
		/// </summary>
		protected internal string FLastPIN;
		protected internal int FUserType;
		/// <summary>
		/// Flags passed to C_OpenSession when AcquireSession opens the session.
		/// </summary>
		protected internal uint FOpenFlags;
		/// <summary>
		/// When true, C_OpenSession receives the module's pinned self handle and the notify
		/// callback; otherwise it receives zero for both.
		/// </summary>
		protected internal bool FRequestNotifications;
		
		/// <summary>
		/// Returns the session's own provider when one is assigned and otherwise falls back to the
		/// global PKCS#11 crypto provider.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		protected internal TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			TElCustomCryptoProvider Result;
			if (FCryptoProvider != null)
				Result = FCryptoProvider;
			else
				Result = SBCryptoProvPKCS11.__Global.PKCS11CryptoProvider();

			return Result;
		}

		/// <summary>
		/// Recomputes the six per-token flags from the slot's manufacturer and token model. All six
		/// are reset first. Flag 0 is then set by exact matches on the model, or on manufacturer
		/// plus model; flags 1–4 and flag 5 are set by substring matches on the model. In this
		/// class only flag 4 is read, by the first AddObject ref overload, to decide on
		/// CKA_MODIFIABLE; the others are exposed through get_TokenProps.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		protected internal void UpdateTokenInfo()
		{
			TElPKCS11SessionInfo _this = this;

			//init all TokenProp items to false
			int endschk_1 = 5;
			for (int i = 0; i <= endschk_1; ++i)
			{
				FTokenProps[i] = false;
			}

			// CompareStr returning 0 means the whole model string must be equal, not just contain
			// the text.
			if (SBUtils.__Global.CompareStr(FSlot.TokenModel, "Certgate microSD")==0)
			{
				FTokenProps[0] = true;
			}

			if( SBUtils.__Global.CompareStr(FSlot.SlotManufacturerID, "KOBIL Systems GmbH" )==0 
				&&  SBUtils.__Global.CompareStr(FSlot.TokenModel, "4.3B")==0)
			{
				FTokenProps[0] = true;
			}

			// StringIndexOf >= 0 matches the text anywhere in the model string, so longer model
			// names also qualify.
			if (SBStrUtils.__Global.StringIndexOf(Slot.TokenModel, "eToken CardOS") >= 0)
			{
				FTokenProps[1] = true;
				FTokenProps[2] = true;
				FTokenProps[3] = true;
				FTokenProps[4] = true;
			}

			if (SBStrUtils.__Global.StringIndexOf(Slot.TokenModel, "ACOS5-64") >= 0)
				FTokenProps[5] = true;
		}

		/// <summary>
		/// Searches for object of specified type by subject and key ID in list
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		protected internal TElPKCS11Object InternalGetObjectBySubjectOrID(ArrayList List, TSBPKCS11ObjectType ObjectType,
			byte[] Subject, byte[] ID, bool SubjectMustMatch, bool IDMustMatch)
		{
			// Returns the first object in List of exactly ObjectType whose subject or key ID
			// matches, or null. The list order decides between several candidates. Exceptions
			// raised while reading an object's fields go to DefaultExceptionHandler and are
			// rethrown only if it returns true; otherwise the field is treated as empty.
			TElPKCS11Object Result;
			Result = null;

			int endlbl_1 = List.Count - 1;
			for (int i = 0; i <= endlbl_1; ++i)
			{
				if (((TElPKCS11Object)(List[i])).FObjectType == ObjectType)
				{
					byte[] ObjSubject = SBUtils.__Global.EmptyArray();
					try
					{
						// Only X.509 certificates, WTLS certificates, public keys and private keys
						// supply a subject; every other type keeps an empty subject.
						switch (ObjectType)
						{
							case TSBPKCS11ObjectType.otX509Certificate:
								ObjSubject = ((TElPKCS11X509CertificateObject)(List[i])).Subject;
								break;
							case TSBPKCS11ObjectType.otWTLSCertificate:
								ObjSubject = ((TElPKCS11WTLSCertificateObject)(List[i])).Subject;
								break;
							case TSBPKCS11ObjectType.otPublicKey:
								ObjSubject = ((TElPKCS11PublicKeyObject)(List[i])).Subject;
								break;
							case TSBPKCS11ObjectType.otPrivateKey:
								ObjSubject = ((TElPKCS11PrivateKeyObject)(List[i])).Subject;
								break;
						} // end switch

						// A subject made of a single zero byte, or equal to the bytes
						// BytesOfString gives for "0\0", is treated as absent, the same as empty.
						if (SBUtils.__Global.CompareContent(ObjSubject, SBUtils.__Global.GetByteArrayFromByte(0)))
						{
							ObjSubject = SBUtils.__Global.EmptyArray();
						}
						else if (SBUtils.__Global.CompareContent(ObjSubject, SBUtils.__Global.BytesOfString("0\0")))
						{
							ObjSubject = SBUtils.__Global.EmptyArray();
						}
					}
					catch (Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
							throw;
					}

					byte[] ObjKeyID = SBUtils.__Global.EmptyArray();
					try
					{
						// Key IDs come only from X.509 certificates, public keys and private keys;
						// WTLS certificates keep an empty ID.
						switch (ObjectType)
						{
							case TSBPKCS11ObjectType.otX509Certificate:
								ObjKeyID = ((TElPKCS11X509CertificateObject)(List[i])).KeyID;
								break;
							case TSBPKCS11ObjectType.otPublicKey:
								ObjKeyID = ((TElPKCS11PublicKeyObject)(List[i])).KeyID;
								break;
							case TSBPKCS11ObjectType.otPrivateKey:
								ObjKeyID = ((TElPKCS11PrivateKeyObject)(List[i])).KeyID;
								break;
						} // end switch
					}
					catch (Exception EE)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(EE))
							throw;
					}

					bool l0, l1, m0, m1;

					// l0 and l1 mark the object's own subject or key ID as absent; an absent value
					// cannot block a match.
					l0 = (ObjSubject == null) || (ObjSubject.Length == 0);
					l1 = (ObjKeyID == null) || (ObjKeyID.Length == 0);

					m0 = SBUtils.__Global.CompareContent(Subject, ObjSubject);
					m1 = SBUtils.__Global.CompareContent(ID, ObjKeyID);

					// Each "must match" field has to match, be absent on the object, or be exempt
					// by its flag, and at least one field has to actually match. Example with both
					// flags true: subject equal (m0) and a non-empty differing key ID fails the
					// second clause and is skipped, while the same object with an empty key ID is
					// returned. With IDMustMatch false, the differing ID no longer blocks.
					if ((m0 || l0 || !SubjectMustMatch) && (m1 || l1 || !IDMustMatch) && (m0 || m1))
					{
						Result = (TElPKCS11Object)List[i];
						break;
					}
				} // } fi (TElPKCS11Object)(List[i]).FObjectType == ObjectType
			} // } for (int i = 0; i < List.Count; ++i)
			return Result;
		} // end function InternalGetObjectBySubjectOrID		

		/// <summary>
		/// Direct cache access; ArrayList throws ArgumentOutOfRangeException for an index outside
		/// 0..Count-1.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		protected internal TElPKCS11Object GetObjects(int Index)
		{
			return (TElPKCS11Object)FObjectList[Index];
		}

		[System.Security.SecuritySafeCritical]  // auto-generated
		protected internal int GetObjectCount()
		{
			return FObjectList.Count;
		}
		

		/// <summary>
		/// Valid indices are 0..5; the values are whatever the last UpdateTokenInfo call produced.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		protected internal bool GetTokenProp(int Index)
		{
			return FTokenProps[Index];
		}

		/// <summary>
		/// Starts with no crypto provider, compatible access mode, an empty cache, on-demand mode
		/// off, not opened or logged in, and notifications requested. The slot, module and handle
		/// are not set here.
		/// </summary>
		public TElPKCS11SessionInfo()
		{
			FCryptoProvider = null;

			FSharedResource = new TElSharedResource();
			FTokenAccessMode = TSBPKCS11TokenAccessMode.tamCompatible;
			FObjectList = new ArrayList();
			FOnDemandMode = false;
			FOpened = false;
			FLoggedIn = false;
			FAcquiredCount = 0;

			FRequestNotifications = true;
		}

		/// <summary>
		/// Frees owned state in order: the crypto provider, then every cached wrapper (under the
		/// write lock), then the list, then the lock object. ClearObjectInstances needs both the
		/// list and the lock, so they are freed after it. Close is not called here.
		/// </summary>
		public override void Destroy()
		{
			TElPKCS11SessionInfo _this = this;
			object tmpRefParam = null;

			if (FCryptoProvider != null)
			{
				tmpRefParam = FCryptoProvider;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam);
				FCryptoProvider = (TElCustomCryptoProvider)tmpRefParam;
			}
			_this.ClearObjectInstances();
			tmpRefParam = FObjectList;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam);
			FObjectList = (ArrayList)tmpRefParam;

			tmpRefParam = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam);
			FSharedResource = (TElSharedResource)tmpRefParam;

			base.Destroy();
		}

		/// <summary>
		/// Creates the object on the token through the ref overload and appends its wrapper to the
		/// cache, returning the new index, or -1 when no wrapper came back. Native failures
		/// propagate from the ref overload before anything is cached.
		/// </summary>
		[System.Security.SecurityCritical]  // auto-generated
		public int AddObject(TSBPKCS11ObjectType ObjectType, bool Token, bool Private, bool Modifiable,
			TElPKCS11AttributeList Attributes)
		{
			TElPKCS11SessionInfo _this = this;
			TElPKCS11Object Obj = null;
			_this.AddObject(ObjectType, Token, Private, Modifiable, Attributes, ref Obj);

			int Result;
			if (Obj != null)
				Result = FObjectList.Add(Obj);
			else Result = -1;

			return Result;
		} // end function AddObject


		/// <summary>
		/// Same as the overload above but uses the shorter template with no CKA_PRIVATE or
		/// CKA_MODIFIABLE.
		/// </summary>
		[System.Security.SecurityCritical]  // auto-generated
		public int AddObject(TSBPKCS11ObjectType ObjectType, bool Token,
			TElPKCS11AttributeList Attributes)
		{
			TElPKCS11SessionInfo _this = this;
			TElPKCS11Object Obj = null;
			_this.AddObject(ObjectType, Token, Attributes, ref Obj);

			int Result;
			if (Obj != null)
				Result = FObjectList.Add(Obj);
			else Result = -1;

			return Result;
		} // end function AddObject

		[System.Security.SecurityCritical]  // auto-generated
		public void AddObject(TSBPKCS11ObjectType ObjectType, bool Token, bool Private, bool Modifiable,
			TElPKCS11AttributeList Attributes, ref TElPKCS11Object NewObj)
		{
			TElPKCS11SessionInfo _this = this;
			// Receives the handle that C_CreateObject assigns; the wrapper is built from it
			// afterwards.
			TPtrUInt FObjHandle = 0;
			ByteArray PData = null;
			NewObj = null;
			// A private copy of the caller's attributes, so the additions below never change the
			// caller's list. The module's alignment, pointer and long sizes make the serialised
			// layout match the native library.
			TElPKCS11AttributeList LocalAttrs = new TElPKCS11AttributeList(FModule.PlatformAlignment,
				FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
			try
			{
				if (Attributes != null)
					LocalAttrs.Assign(Attributes);

				TElPKCS11Object.MetaClass MetaClassObj;
				TPtrUInt ObjClass;
				// Maps the object type to a wrapper metaclass and a CKO class. Certificate kinds
				// also append CKA_CERTIFICATE_TYPE, and the generic otCertificate is treated as
				// X.509.
				switch (ObjectType)
				{
					case TSBPKCS11ObjectType.otData:
					{
						MetaClassObj = TElPKCS11DataObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_DATA;
						break;
					}
					case TSBPKCS11ObjectType.otCertificate:
					{
						MetaClassObj = TElPKCS11X509CertificateObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_CERTIFICATE;

						LocalAttrs.Add(SBPKCS11Common.__Global.CKA_CERTIFICATE_TYPE, SBPKCS11Common.__Global.CKC_X_509);
						break;
					}
					case TSBPKCS11ObjectType.otX509Certificate:
					{
						MetaClassObj = TElPKCS11X509CertificateObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_CERTIFICATE;

						LocalAttrs.Add(SBPKCS11Common.__Global.CKA_CERTIFICATE_TYPE, SBPKCS11Common.__Global.CKC_X_509);
						break;
					}
					case TSBPKCS11ObjectType.otWTLSCertificate:
					{
						MetaClassObj = TElPKCS11WTLSCertificateObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_CERTIFICATE;

						LocalAttrs.Add(SBPKCS11Common.__Global.CKA_CERTIFICATE_TYPE, SBPKCS11Common.__Global.CKC_WTLS);
						break;
					}
					case TSBPKCS11ObjectType.otX509AttributeCertificate:
					{
						MetaClassObj = TElPKCS11X509AttributeCertificateObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_CERTIFICATE;

						LocalAttrs.Add(SBPKCS11Common.__Global.CKA_CERTIFICATE_TYPE, SBPKCS11Common.__Global.CKC_X_509_ATTR_CERT);
						break;
					}
					case TSBPKCS11ObjectType.otPublicKey:
					{
						MetaClassObj = TElPKCS11PublicKeyObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_PUBLIC_KEY;
						break;
					}
					case TSBPKCS11ObjectType.otPrivateKey:
					{
						MetaClassObj = TElPKCS11PrivateKeyObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_PRIVATE_KEY;
						break;
					}
					case TSBPKCS11ObjectType.otSecretKey:
					{
						MetaClassObj = TElPKCS11SecretKeyObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_SECRET_KEY;
						break;
					}
					case TSBPKCS11ObjectType.otDomainParameters:
					{
						MetaClassObj = TElPKCS11DomainParametersObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_DOMAIN_PARAMETERS;
						break;
					}
					// These types, and any value not listed, throw before anything reaches the
					// token; the finally block still frees LocalAttrs.
					case TSBPKCS11ObjectType.otCertificateExtension:
					case TSBPKCS11ObjectType.otMechanism:
					case TSBPKCS11ObjectType.otVendorDefined: 
						throw(new EElPKCS11ModuleError("Unsupported object type"));
					default: 
						throw(new EElPKCS11ModuleError("Unsupported object type"));
				} // end switch

				// Two inserts at position 0 put CKA_CLASS first and CKA_TOKEN second, ahead of the
				// caller's attributes. Example for otX509Certificate with caller attribute LABEL:
				// [CLASS, TOKEN, LABEL, CERTIFICATE_TYPE, PRIVATE], plus MODIFIABLE when flag 4 is
				// set.
				LocalAttrs.Insert(0, SBPKCS11Common.__Global.CKA_TOKEN, Token);
				LocalAttrs.Insert(0, SBPKCS11Common.__Global.CKA_CLASS, ObjClass);
				LocalAttrs.Add(SBPKCS11Common.__Global.CKA_PRIVATE, Private);
				if (FTokenProps[4])
				{
					LocalAttrs.Add(SBPKCS11Common.__Global.CKA_MODIFIABLE, Modifiable);
				}

				// Serialises in two passes: with a zero pointer the call only reports the needed
				// TotalSize, and the second call fills a buffer of that size. The buffer is pinned
				// so its address stays fixed while native code reads it.
				int TotalSize = 0;
				LocalAttrs.Serialize(IntPtr.Zero, ref TotalSize);
				SBUtils.__Global.SetLength(ref PData, TotalSize);
				GCHandle Handle = GCHandle.Alloc(PData, GCHandleType.Pinned);
				try
				{
					IntPtr Ptr = Marshal.UnsafeAddrOfPinnedArrayElement(PData, 0);
					LocalAttrs.Serialize(Ptr, ref TotalSize);

					// The attribute count is passed as the template length, so it must match what
					// Serialize wrote.
					uint Err = __Global.C_CreateObject(FModule.HLib, _this.Handle, Ptr, (uint)LocalAttrs.Count,
						ref FObjHandle);
					
					// A CKR_FUNCTION_FAILED result is retried exactly once with the same template.
					// Any other error, or a second failure, is passed to PKCS11CheckError.
					if (Err == SBPKCS11Common.__Global.CKR_FUNCTION_FAILED)
					{
						Err = __Global.C_CreateObject(FModule.HLib, _this.Handle, Ptr, (uint)LocalAttrs.Count,
							ref FObjHandle);
					}

					__Global.PKCS11CheckError(FModule.HLib, 20, Err);

				}
				finally
				{
					Handle.Free();
				} // } try..finally
				// The wrapper is built only after the native create has been checked. This
				// overload does not add it to the cache; the int-returning overloads do that.
				NewObj = MetaClassObj.@new(FModule, this, _this.Slot, FObjHandle, ((int)FTokenAccessMode == (int)TSBPKCS11TokenAccessMode.tamOptimalForReadOnly),
					FCryptoProvider) as TElPKCS11Object;

			}
			finally
			{
				// Runs on success and on throw, so the local template is always freed; the
				// caller's Attributes are untouched.
				object tmpRefParam = LocalAttrs;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam);
				LocalAttrs = (TElPKCS11AttributeList)tmpRefParam;
				PData = null;
			}
		} // end function AddObject

		[System.Security.SecurityCritical]  // auto-generated
		public void AddObject(TSBPKCS11ObjectType ObjectType, bool Token,
			TElPKCS11AttributeList Attributes, ref TElPKCS11Object NewObj)
		{
			TElPKCS11SessionInfo _this = this;
			TPtrUInt FObjHandle = 0;
			ByteArray PData = null;
			NewObj = null;
			// Same steps as the overload above, except that CKA_PRIVATE and CKA_MODIFIABLE are
			// never added, so any such values come only from the caller's Attributes.
			TElPKCS11AttributeList LocalAttrs = new TElPKCS11AttributeList(FModule.PlatformAlignment,
				FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
			try
			{
				if (Attributes != null)
					LocalAttrs.Assign(Attributes);

				TElPKCS11Object.MetaClass MetaClassObj;
				TPtrUInt ObjClass;
				switch (ObjectType)
				{
					case TSBPKCS11ObjectType.otData:
					{
						MetaClassObj = TElPKCS11DataObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_DATA;
						break;
					}
					case TSBPKCS11ObjectType.otCertificate:
					{
						MetaClassObj = TElPKCS11X509CertificateObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_CERTIFICATE;

						LocalAttrs.Add(SBPKCS11Common.__Global.CKA_CERTIFICATE_TYPE, SBPKCS11Common.__Global.CKC_X_509);
						break;
					}
					case TSBPKCS11ObjectType.otX509Certificate:
					{
						MetaClassObj = TElPKCS11X509CertificateObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_CERTIFICATE;

						LocalAttrs.Add(SBPKCS11Common.__Global.CKA_CERTIFICATE_TYPE, SBPKCS11Common.__Global.CKC_X_509);
						break;
					}
					case TSBPKCS11ObjectType.otWTLSCertificate:
					{
						MetaClassObj = TElPKCS11WTLSCertificateObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_CERTIFICATE;

						LocalAttrs.Add(SBPKCS11Common.__Global.CKA_CERTIFICATE_TYPE, SBPKCS11Common.__Global.CKC_WTLS);
						break;
					}
					case TSBPKCS11ObjectType.otX509AttributeCertificate:
					{
						MetaClassObj = TElPKCS11X509AttributeCertificateObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_CERTIFICATE;

						LocalAttrs.Add(SBPKCS11Common.__Global.CKA_CERTIFICATE_TYPE, SBPKCS11Common.__Global.CKC_X_509_ATTR_CERT);
						break;
					}
					case TSBPKCS11ObjectType.otPublicKey:
					{
						MetaClassObj = TElPKCS11PublicKeyObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_PUBLIC_KEY;
						break;
					}
					case TSBPKCS11ObjectType.otPrivateKey:
					{
						MetaClassObj = TElPKCS11PrivateKeyObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_PRIVATE_KEY;
						break;
					}
					case TSBPKCS11ObjectType.otSecretKey:
					{
						MetaClassObj = TElPKCS11SecretKeyObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_SECRET_KEY;
						break;
					}
					case TSBPKCS11ObjectType.otDomainParameters:
					{
						MetaClassObj = TElPKCS11DomainParametersObject.MetaClass.Instance;
						ObjClass = SBPKCS11Common.__Global.CKO_DOMAIN_PARAMETERS;
						break;
					}
					case TSBPKCS11ObjectType.otCertificateExtension:
					case TSBPKCS11ObjectType.otMechanism:
					case TSBPKCS11ObjectType.otVendorDefined: 
						throw(new EElPKCS11ModuleError("Unsupported object type"));
					default: 
						throw(new EElPKCS11ModuleError("Unsupported object type"));
				} // end switch

				// Same ordering as the fuller overload: CKA_CLASS at index 0, CKA_TOKEN at index
				// 1, then the caller's attributes.
				LocalAttrs.Insert(0, SBPKCS11Common.__Global.CKA_TOKEN, Token);
				LocalAttrs.Insert(0, SBPKCS11Common.__Global.CKA_CLASS, ObjClass);

				int TotalSize = 0;
				LocalAttrs.Serialize(IntPtr.Zero, ref TotalSize);
				SBUtils.__Global.SetLength(ref PData, TotalSize);
				GCHandle Handle = GCHandle.Alloc(PData, GCHandleType.Pinned);
				try
				{
					IntPtr Ptr = Marshal.UnsafeAddrOfPinnedArrayElement(PData, 0);
					LocalAttrs.Serialize(Ptr, ref TotalSize);

					uint Err = __Global.C_CreateObject(FModule.HLib, _this.Handle, Ptr, (uint)LocalAttrs.Count,
						ref FObjHandle);
					
					if (Err == SBPKCS11Common.__Global.CKR_FUNCTION_FAILED)
					{
						Err = __Global.C_CreateObject(FModule.HLib, _this.Handle, Ptr, (uint)LocalAttrs.Count,
							ref FObjHandle);
					}

					__Global.PKCS11CheckError(FModule.HLib, 20, Err);
				}
				finally
				{
					Handle.Free();
				} // } try..finally
				// As above, the new wrapper is returned uncached; the caller decides whether it
				// goes into FObjectList.
				NewObj = MetaClassObj.@new(FModule, this, _this.Slot, FObjHandle, ((int)FTokenAccessMode == (int)TSBPKCS11TokenAccessMode.tamOptimalForReadOnly),
					FCryptoProvider) as TElPKCS11Object;

			}
			finally
			{
				object tmpRefParam = LocalAttrs;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam);
				LocalAttrs = (TElPKCS11AttributeList)tmpRefParam;
				PData = null;
			}
		} // end function AddObject

		/// <summary>
		/// Wraps an existing native handle into the cache through AddObjectToList and returns that
		/// call's result.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public int AddGeneratedObject(uint Handle)
		{
			TElPKCS11SessionInfo _this = this;
			return _this.AddObjectToList(Handle, FObjectList);
		}

		/// <summary>
		/// The native C_DestroyObject uses the object's own session handle and runs first, so the
		/// cache entry and the wrapper are dropped only after that call has been checked.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public void RemoveObject(int Index)
		{
			TElPKCS11Object ObjToRemove = (TElPKCS11Object)FObjectList[Index];
			__Global.PKCS11CheckError(FModule.HLib, 22,
				__Global.C_DestroyObject(FModule.HLib,  ObjToRemove.FSession.Handle, ObjToRemove.FHandle));
			FObjectList.RemoveAt(Index);
			object tmpRefParam = ObjToRemove;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam);
			ObjToRemove = (TElPKCS11Object)tmpRefParam;
		}

		/// <summary>
		/// Cached objects take the index path. Uncached ones are destroyed and freed only if they
		/// belong to this session, either as the same instance or through an equal handle;
		/// otherwise nothing happens. Obj is passed by value, so the caller's variable still refers
		/// to the freed wrapper.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public void RemoveObject(TElPKCS11Object Obj)
		{
			TElPKCS11SessionInfo _this = this;
			int Index = FObjectList.IndexOf(Obj);
			if (Index >= 0)
			{
				_this.RemoveObject(Index);
				return;
			} // fi Index >= 0

			if ((Obj.Session == this) || (Obj.Session != null && Obj.Session.Handle == _this.Handle))
			{
				__Global.PKCS11CheckError(FModule.HLib, 22,
					__Global.C_DestroyObject(FModule.HLib, _this.Handle, Obj.FHandle));
				object tmpRefParam = Obj;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam);
				Obj = (TElPKCS11Object)tmpRefParam;
			}
		} // end function RemoveObject

		/// <summary>
		/// Removes the first cached object with this handle, destroying it on the token. A handle
		/// that is not cached is ignored, and nothing is destroyed natively.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public void RemoveObjectByHandle(uint Handle)
		{
			TElPKCS11SessionInfo _this = this;
			int Index = -1;
			int endlbl_1 = FObjectList.Count - 1;
			for (int i = 0; i <= endlbl_1; ++i)
			{
				if (((TElPKCS11Object)(FObjectList[i])).FHandle == Handle)
				{
					Index = i;
					break;
				} // fi ((TElPKCS11Object)(fObjectList[i]).FHandle == Handle
			} // for
			if(Index >= 0)
				_this.RemoveObject(Index);
		} // end function RemoveObject

		/// <summary>
		/// Destroys every cached object on the token, always taking index 0 until the cache is
		/// empty. If one destroy throws, the loop stops and the remaining objects stay cached.
		/// ClearObjectInstances, by contrast, frees only the wrappers.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public void ClearObjects()
		{
			TElPKCS11SessionInfo _this = this;
			while (!(_this.ObjectCount <= 0))
			{
				_this.RemoveObject(0);
			} // } while (ObjectCount > 0)
		}

		/// <summary>
		/// The copy returned by Clone is appended to the cache and its new index returned; an
		/// invalid Index throws from the list.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public int CopyObject(int Index, bool Token, bool Private, bool Modifiable, TElPKCS11AttributeList Attributes)
		{
			TElPKCS11SessionInfo _this = this;
			TElPKCS11Object Obj =  _this[Index];
			TElPKCS11Object NewObj = Obj.Clone(Token, Private, Modifiable, Attributes);
			return FObjectList.Add(NewObj);
		}

		/// <summary>
		/// Only cached objects can be copied this way; any other object raises "Object not found".
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public int CopyObject(TElPKCS11Object Obj, bool Token, bool Private, bool Modifiable, TElPKCS11AttributeList Attributes)
		{
			TElPKCS11SessionInfo _this = this;
			int Index = FObjectList.IndexOf(Obj);
			if (Index < 0)
			{
				throw(new EElPKCS11ModuleError("Object not found"));
			}
			// } fi Index < 0
			
			return _this.CopyObject(Index, Token, Private, Modifiable, Attributes);
		} // end function CopyObject

		/// <summary>
		/// A cached source yields a cached copy taken from the cache. An uncached source yields an
		/// uncached clone, which ReleaseObject would free because it is not in FObjectList.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public void CopyObject(TElPKCS11Object Obj, bool Token, bool Private, bool Modifiable,
			TElPKCS11AttributeList Attributes, ref TElPKCS11Object NewObj)
		{
			TElPKCS11SessionInfo _this = this;
			int Index = FObjectList.IndexOf(Obj);
			if (Index >= 0)
			{
				int I = _this.CopyObject(Obj, Token, Private, Modifiable, Attributes);
				NewObj = _this[I];
				return;
			}
			// } fi Index >= 0
			NewObj = Obj.Clone(Token, Private, Modifiable, Attributes);
		} // end function CopyObject		

		/// <summary>
		/// Linear search of the cache only, with no query to the token; returns null when the
		/// handle is not cached.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public TElPKCS11Object GetObjectByHandle(uint Handle)
		{
			TElPKCS11SessionInfo _this = this;
			TElPKCS11Object Result = null;
			int endlbl_1 = _this.ObjectCount - 1;
			for (int i = 0; i <= endlbl_1; ++i)
			{
				if (_this[i].Handle == Handle)
				{
					Result = _this[i];
					break;
				} // fi _this.[i].Handle == Handle
			} // end for
			return Result;
		} // end function getObjectByHandle

		/// <summary>
		/// Requires both the subject and the key ID to match or be absent on the object.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public TElPKCS11Object GetObjectBySubjectOrID(TSBPKCS11ObjectType ObjectType, byte[] Subject, byte[] ID)
		{
			TElPKCS11SessionInfo _this = this;
			return _this.GetObjectBySubjectOrID(ObjectType, Subject, ID, true, true);
		} // end function GetObjectBySubjectOrID

		[System.Security.SecuritySafeCritical]  // auto-generated
		public TElPKCS11Object GetObjectBySubjectOrID(TSBPKCS11ObjectType ObjectType, byte[] Subject,
			byte[] ID, bool SubjectMustMatch, bool IDMustMatch)
		{
			TElPKCS11SessionInfo _this = this;
			return _this.InternalGetObjectBySubjectOrID(FObjectList, ObjectType, Subject, ID, SubjectMustMatch, IDMustMatch);
		} // end function GetObjectBySubjectOrID		

		/// <summary>
		/// Acquires object explicitly from the token (or returns cached one)
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public TElPKCS11Object AcquireObject(uint Handle)
		{
			// Returns the cached wrapper when present. Otherwise it wraps the handle into a
			// temporary list and returns that uncached wrapper, which should be handed back to
			// ReleaseObject. The result is null if nothing was added. Only the temporary list is
			// freed, not its item.
			TElPKCS11SessionInfo _this = this;
			TElPKCS11Object Result = _this.GetObjectByHandle(Handle);
			if (Result == null)
			{
				ArrayList LocalObjList = new ArrayList();
				try
				{
					_this.AddObjectToList(Handle, LocalObjList);
					if (LocalObjList.Count > 0)
					{
						Result = LocalObjList[0] as TElPKCS11Object;
					}
				}
				finally
				{
					object tmpRefParam = LocalObjList;
					SBUtils.__Global.FreeAndNil(ref tmpRefParam);
					LocalObjList = (ArrayList)tmpRefParam;
				}
			}

			return Result;
		} // end function AcquireObject

		/// <summary>
		/// Releases (lazily or immediately) object acquired with AcquireObject
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public void ReleaseObject(ref TElPKCS11Object Obj)
		{
			// A cached object only has the caller's reference cleared, because the cache still
			// owns it. An uncached object, for example one from AcquireObject, is freed and the
			// reference reset through the ref parameter.
			bool IsCached = false;

			int endlbl_1 = FObjectList.Count - 1;
			for (int i = 0; i <= endlbl_1; ++i)
			{
				if (FObjectList[i] == (object)Obj)
				{
					IsCached = true;
					break;
				}
			} //} for

			if (IsCached)
				Obj = null;
			else
			{
				object tmpRefParam = Obj;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam);
				Obj = (TElPKCS11Object)tmpRefParam;
			}
		} // end function ReleaseObject

		/// <summary>
		/// Requires both the subject and the key ID to match or be absent on the object.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public TElPKCS11Object AcquireObjectBySubjectOrID(TSBPKCS11ObjectType ObjectType, byte[] Subject, byte[] ID)
		{
			TElPKCS11SessionInfo _this = this;
			return _this.AcquireObjectBySubjectOrID(ObjectType, Subject, ID, true, true);
		} // end function AcquireObjectBySubjectOrID

		[System.Security.SecuritySafeCritical]  // auto-generated
		public TElPKCS11Object AcquireObjectBySubjectOrID(TSBPKCS11ObjectType ObjectType, byte[] Subject,
			byte[] ID, bool SubjectMustMatch, bool IDMustMatch)
		{
			TElPKCS11SessionInfo _this = this;
			// Searches the cache first. On a miss it enumerates every object on the token into a
			// temporary list and applies the same match rules. Every temporary wrapper except the
			// returned one is freed, so the result is uncached and belongs with ReleaseObject. If
			// nothing matches or the scan throws, all temporary wrappers are freed.
			TElPKCS11Object Result = _this.InternalGetObjectBySubjectOrID(FObjectList, ObjectType,
				Subject, ID, SubjectMustMatch, IDMustMatch);

			if (Result == null)
			{
				ArrayList LocalObjList = new ArrayList();
				try
				{
					_this.RefreshObjectList(LocalObjList);
					Result = _this.InternalGetObjectBySubjectOrID(LocalObjList, ObjectType, Subject, ID, SubjectMustMatch, IDMustMatch);
				}
				finally
				{
					int endlbl_1 = LocalObjList.Count - 1;
					for (int i = 0; i <= endlbl_1; ++i)
					{
						if (LocalObjList[i] != (object)Result)
						{
							((TElPKCS11Object)(LocalObjList[i])).Free();
						} // } if LocalObjList[i] != Result)
					} // } for (int i = 0; i < LocalObjList.Count; ++i)

					object tmpRefParam = LocalObjList;
					SBUtils.__Global.FreeAndNil(ref tmpRefParam);
					LocalObjList = (ArrayList)tmpRefParam;
				} // } try .. finally
			} // } fi Result == null
			return Result;
		} // end function AcquireObjectBySubjectOrID

		[System.Security.SecuritySafeCritical]  // auto-generated
		public bool Close()
		{
			TElPKCS11SessionInfo _this = this;
			// In on-demand mode the handle is only zeroed, with no native close and no change to
			// FAcquiredCount, and true is returned.
			if( FOnDemandMode )
			{
				FHandle = 0; // don't destroy handle due to invalidation
				return true;
			}

			// Closes a nonzero handle. Errors go to DefaultExceptionHandler and are rethrown only
			// when it says so, and the handle is zeroed either way. Returns false when the handle
			// was already zero.
			if (_this.Handle != 0)
			{
				try
				{
					__Global.PKCS11CheckError(FSlot.FModule.HLib, 13,
						__Global.C_CloseSession(FSlot.FModule.HLib, FHandle));
				}
				catch (Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
				}
				FHandle = 0;
				return true;
			} // } fi _this.Handle <> 0
			else
			{
				return false;
			}
		}

		[System.Security.SecuritySafeCritical]  // auto-generated
		public void Login(int UserType, string PIN)
		{
			TElPKCS11SessionInfo _this = this;
			// In on-demand mode a second Login is refused. The session is acquired while FLoggedIn
			// is still false, so AcquireSession does not repeat an older login; the PIN and user
			// type are stored for later reopenings.
			if (FOnDemandMode)
			{
				if (FLoggedIn)
				{
					throw(new EElPKCS11Error("Already logged in"));
				}
				_this.AcquireSession();
				FLastPIN = PIN;
				FUserType = UserType;
			}
			try
			{
				// The slot counts logins across sessions, and among Login calls only the first one
				// on the slot reaches C_Login. Example: two sessions log in, the counter reaches
				// 2, and C_Login ran once.
				if (FSlot.FLoggedIn == 0)
				{
					string LocPIN;
					int LocPINLen;
					// The PIN is sent when the slot needs one or when it is non-empty; otherwise
					// an empty string with length 0 is sent.
					if ((FSlot.PinNeeded()) || (PIN != null && PIN.Length > 0))
					{
						LocPIN = PIN;
						LocPINLen = ((PIN != null) ? PIN.Length : 0);
					}
					else
					{
						LocPIN = "";
						LocPINLen = 0;
					}
					uint Err = __Global.C_Login(FSlot.FModule.HLib, FHandle, UserType, LocPIN, (uint)LocPINLen);
					// CKR_USER_ALREADY_LOGGED_IN is accepted as success, as is CKR_OK.
					if (Err != SBPKCS11Common.__Global.CKR_OK && Err != SBPKCS11Common.__Global.CKR_USER_ALREADY_LOGGED_IN)
						__Global.PKCS11CheckError(FSlot.FModule.HLib, 18, Err);
							
					TPKCS11SessionInfo SessionInfo = new TPKCS11SessionInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
					try
					{
						IntPtr Ptr = SessionInfo.GetPointer();
						__Global.PKCS11CheckError(FSlot.FModule.HLib, 15,
							__Global.C_GetSessionInfo(FSlot.FModule.HLib, FHandle, Ptr));
						SessionInfo.Deserialize();
					}
					finally
					{
						object tmpRefParam = SessionInfo;
						SBUtils.__Global.FreeAndNil(ref tmpRefParam);
						SessionInfo = (TPKCS11SessionInfo)tmpRefParam;
					}

					// After a native login, each consumer of the slot rescans its contents with
					// this session.
					int endlbl_1 = FSlot.FConsumers.Count - 1;
					for (int i = 0; i <= endlbl_1; ++i)
					{
						((TElPKCS11Consumer)(FSlot.FConsumers[i])).RescanContents(this);
					}
				} // } if FSlot.FLoggedIn == 0
				// Runs only if every earlier step returned, so a failed C_Login leaves both the
				// slot counter and FLoggedIn unchanged.
				FSlot.FLoggedIn = FSlot.FLoggedIn + 1;
				FLoggedIn = true;
			}
			finally
			{
				if (FOnDemandMode)
				{
					_this.ReleaseSession();
				}
			} // } try .. finally
		}

		[System.Security.SecuritySafeCritical]  // auto-generated
		public void Logout()
		{
			TElPKCS11SessionInfo _this = this;
			// In on-demand mode, the acquire here runs while FLoggedIn is still true, so a freshly
			// opened session first logs in with the stored PIN before logging out; the PIN is
			// cleared afterwards.
			if (FOnDemandMode)
			{
				if (!(FLoggedIn))
				{
					throw(new EElPKCS11Error("Not logged in"));
				}
				_this.AcquireSession();
				FLastPIN = "";
			}

			try
			{
				// The slot counter drops on each Logout, and C_Logout plus the consumer rescans
				// run only when it reaches 0. Example: counter 2 becomes 1, and only this
				// session's flag is cleared.
				if (FSlot.FLoggedIn > 0)
				{
					FSlot.FLoggedIn = FSlot.FLoggedIn -1;
					if (FSlot.FLoggedIn == 0)
					{
						__Global.PKCS11CheckError(FSlot.FModule.HLib, 19,
							__Global.C_Logout(FSlot.FModule.HLib, FHandle));

						int endlbl_1 = FSlot.FConsumers.Count - 1;
						for (int i = 0; i <= endlbl_1; ++i)
						{
							((TElPKCS11Consumer)(FSlot.FConsumers[i])).RescanContents(this);
						}
					} // } fi FSlot.FLoggedIn == 0
				} // } fi FSlot.FLoggedIn > 0
				// Cleared even when the slot counter was already 0, since no native call is needed
				// then.
				FLoggedIn = false;
			}
			finally
			{
				if (FOnDemandMode)
				{
					_this.ReleaseSession();
				}
			} // } try .. finally
		} // end procedure Logout

		[System.Security.SecuritySafeCritical]  // auto-generated
		public void ClearObjectInstances()
		{
			// Frees the wrappers only, without destroying anything on the token, and holds the
			// write lock throughout.
			FSharedResource.WaitToWrite();
			try
			{
				int endlbl_1 = FObjectList.Count - 1;
				for (int i = 0; i <= endlbl_1; ++i)
				{
					((TElPKCS11Object)(FObjectList[i])).Free();
				}
				FObjectList.Clear();
			}
			finally
			{
				FSharedResource.Done();
			} //} try ... finally
		} // end procedure ClearObjectInstances

		[System.Security.SecurityCritical]  // auto-generated
		public void RefreshObjectList()
		{
			// Enumerates the token into the session's own cache.
			TElPKCS11SessionInfo _this = this;
			_this.RefreshObjectList(FObjectList);
		}

		[System.Security.SecurityCritical]  // auto-generated
		public void RefreshObjectList(ArrayList List)
		{
			TElPKCS11SessionInfo _this = this;
			// Enumerates every object (an empty template with count 0) in batches of 16 handles,
			// each passed to AddObjectToList. Example: 20 objects give batches of 16 and 4, and
			// the short batch ends the loop; 32 objects give 16, 16, then 0.
			const int BATCH_SIZE = 16;

			TPtrUInt BatchResSize = 0;
			TPtrUInt[] MemBlock0 = new TPtrUInt[BATCH_SIZE];

			if (FOnDemandMode)
				_this.AcquireSession();
			try
			{
				uint Err = __Global.C_FindObjectsInit(FModule.HLib, _this.Handle, IntPtr.Zero, 0);
				if (Err == SBPKCS11Common.__Global.CKR_OK)
				{
					while (true)
					{
						// The handle buffer is pinned only for the duration of each C_FindObjects
						// call.
						GCHandle Handle = GCHandle.Alloc(MemBlock0, GCHandleType.Pinned);
						Err = __Global.C_FindObjects(FModule.HLib, _this.Handle, Marshal.UnsafeAddrOfPinnedArrayElement(MemBlock0, 0),
							BATCH_SIZE, ref BatchResSize);
						Handle.Free();
						if (Err != SBPKCS11Common.__Global.CKR_OK || BatchResSize == 0)
							break; // end of list or failure
						int endlbl_1 = (int)(BatchResSize - 1);
						for (int j = 0; j <= endlbl_1; ++j)
						{
							TPtrUInt val = MemBlock0[j];
							_this.AddObjectToList(val, List);
						} // } for j = 0 to BatchResSize - 1
						if (BatchResSize < BATCH_SIZE)
							break; 
					} // } while True
					// Called only when C_FindObjectsInit succeeded, so each started search is
					// finished; its result is not checked.
					__Global.C_FindObjectsFinal(FModule.HLib, _this.Handle);
				} // } if Err = CKR_OK
				else if (Err == SBPKCS11Common.__Global.CKR_ATTRIBUTE_TYPE_INVALID || Err == SBPKCS11Common.__Global.CKR_ATTRIBUTE_VALUE_INVALID)
				{
					// No need to raise any exceptions about these (from the point of view of .RefreshObjectList they are OK!)..
				}
				else
					__Global.PKCS11CheckError(FModule.HLib, 26, Err);
				
			}
			finally
			{
				if (FOnDemandMode)
					_this.ReleaseSession();
			} //} try ... finally
		} // end procedure RefreshObjectList

		/// <summary>
		/// Does nothing outside on-demand mode. Nested calls only raise the count. The outermost
		/// call reinitialises the module if needed, opens the session, passes the handle to the
		/// provider, and repeats a stored login.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // auto-generated
		public void AcquireSession()
		{
			if (!FOnDemandMode)
			{
				return;
			}

			if (FAcquiredCount > 0)
			{
				FAcquiredCount++;
				return;
			}

			// ... If not initialized - reinit.
			if( !FModule.FInit )
				FModule.InitModule();

			// ... Open session.
			try 
			{
				if( FRequestNotifications )
				{
					__Global.PKCS11CheckError(FModule.HLib, 12,
						__Global.C_OpenSession(FModule.HLib, FSlot.FSlotID, FOpenFlags, (IntPtr)FModule.gchSelf, __Global.PKCS11NotifyCallbackEvent, ref FHandle));
				}
				else
				{
					__Global.PKCS11CheckError(FModule.HLib, 12,
						__Global.C_OpenSession(FModule.HLib, FSlot.FSlotID, FOpenFlags, IntPtr.Zero, IntPtr.Zero, ref FHandle));
				}
			}
			catch(EElPKCS11ModuleError EX) 
			{
				// A write-protect error marks the slot read-only before being rethrown;
				// FAcquiredCount stays as it was.
				if (EX.ErrorCode == SBPKCS11Common.__Global.CKR_TOKEN_WRITE_PROTECTED)
				{
					FSlot.FReadOnly = true;
				}
				throw;
			}

			// Set only after the open has succeeded, so a failed open leaves the next Acquire free
			// to retry.
			FAcquiredCount = 1;
			// The crypto provider, when one is assigned, is given the new session handle.
			if (FCryptoProvider != null)
				FCryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FHandle) );

			// ... If logged-in - login.
			if( FLoggedIn )
			{
				// Logs in again with the stored user type and PIN without touching the slot
				// counter, then has each consumer update its contents with this session.
				__Global.PKCS11CheckError(FSlot.FModule.HLib, 18,
					__Global.C_Login(FSlot.FModule.HLib, FHandle, FUserType,
					((FSlot.PinNeeded()) || (FLastPIN != null && FLastPIN.Length > 0)) ? FLastPIN : "",
					(uint)((FLastPIN != null) ? FLastPIN.Length : 0)));

				int endlbl_1 = FSlot.FConsumers.Count - 1;
				for (int i = 0; i <= endlbl_1; ++i)
				{
					((TElPKCS11Consumer)(FSlot.FConsumers[i])).UpdateContents(this);
				}
			} // } if FLoggedIn
		} // end procedure AcquireSession

		[System.Security.SecuritySafeCritical]  // auto-generated
		public void ReleaseSession()
		{
			if (!FOnDemandMode)
				return;

			// Only the outermost release closes anything. Close errors pass through
			// DefaultExceptionHandler, then the module is finalised and the count reset.
			if (FAcquiredCount > 1)
			{
				FAcquiredCount--;
				return;
			}

			try
			{
				__Global.PKCS11CheckError(FSlot.FModule.HLib, 13,
					__Global.C_CloseSession(FSlot.FModule.HLib, FHandle));
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
			}

            // ... if initialized - de-init.
			if( FModule.FInit )
				FModule.FinalModule();

			FAcquiredCount = 0;
		} // end procedure ReleaseSession

		[System.Security.SecurityCritical]  // auto-generated
		public void InitPIN(string Pin)
		{
			TElPKCS11SessionInfo _this = this;
			if (FOnDemandMode)
			{
				_this.AcquireSession();
			}

			try
			{
				string LocPin;
				int LocPinLen;

				// A null or empty PIN is sent as "" with length 0.
				if (Pin != null && Pin.Length > 0)
				{
					LocPin = Pin;
					LocPinLen = ((Pin != null) ? Pin.Length : 0);
				}
				else
				{
					LocPin = "";
					LocPinLen = 0;
				}

				__Global.PKCS11CheckError(FSlot.FModule.HLib, 10,
					__Global.C_InitPIN(FSlot.FModule.HLib, FHandle, LocPin, (uint)LocPinLen));

			}
			finally
			{
				if (FOnDemandMode)
				{
					_this.ReleaseSession();
				}
			} //} try .. finally
		}

		[System.Security.SecurityCritical]  // auto-generated
		public void SetPIN(string OldPin, string NewPin)
		{
			TElPKCS11SessionInfo _this = this;
			if (FOnDemandMode)
			{
				_this.AcquireSession();
			}

			try
			{
				string LocOldPin;
				int LocOldPinLen;

				// Null or empty old and new PINs are each sent as "" with length 0.
				if (OldPin != null && OldPin.Length > 0)
				{
					LocOldPin = OldPin;
					LocOldPinLen = ((OldPin != null) ? OldPin.Length : 0);
				}
				else
				{
					LocOldPin = "";
					LocOldPinLen = 0;
				}

				string LocNewPin;
				int LocNewPinLen;

				if (NewPin != null && NewPin.Length > 0)
				{
					LocNewPin = NewPin;
					LocNewPinLen = ((NewPin != null) ? NewPin.Length : 0);
				}
				else
				{
					LocNewPin = "";
					LocNewPinLen = 0;
				}
				__Global.PKCS11CheckError(FSlot.FModule.HLib, 11,
					__Global.C_SetPIN(FSlot.FModule.HLib, FHandle, LocOldPin, (uint)LocOldPinLen, LocNewPin, (uint)LocNewPinLen));
			}
			finally
			{
				if (FOnDemandMode)
				{
					_this.ReleaseSession();
				}
			} // } try .. finally
		}

        /// <summary>
        ///Returns consumer module hosting session
        /// </summary>
		public TElPKCS11Consumer Consumer
		{
			get
			{
				return FConsumer;
			}
		}

		/// <summary>
		/// Hosting slot
		/// </summary>
		public TElPKCS11SlotInfo Slot
		{
			get
			{
				return FSlot;
			}
		}
		/// <summary>
		/// PKCS#11 session handle
		/// </summary>
		public uint Handle
		{
			get
			{
				return FHandle;
			}
		}

		/// <summary>
		/// Crypto provider to use with operations done with the session.
		/// </summary>
		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider;
			}
			// Replacing the provider does not free the previous one, while Destroy frees whichever
			// provider is current.
			set
			{
				FCryptoProvider = value;
			}
		}

		/// <summary>
		/// Count of objects held by session
		/// </summary>
		public int ObjectCount
		{
			get
			{
				TElPKCS11SessionInfo _this = this;
				return _this.GetObjectCount();
			}
		}

		/// <summary>
		/// Control of access mode to the slot object, see TSBPKCS11TokenAccessMode
		/// </summary>
		public TSBPKCS11TokenAccessMode TokenAccessMode
		{
			get
			{
				return FTokenAccessMode;
			}
			// Affects only wrappers created afterwards, because AddObject reads it at creation
			// time.
			set
			{
				FTokenAccessMode = value;
			}
		}

		/// <summary>
		/// Indicates whether the session is opened on demand
		/// </summary>
		public bool IsOnDemandSession
		{
			get
			{
				return FOnDemandMode;
			}
		}

		/// <summary>
		/// List of objects held by session
		/// </summary>
		/// 
		/// <param name="Index">Index of item</param>
		/// <value>PKCS#11 object instance</value>
		[System.Runtime.CompilerServices.IndexerName("Objects")]
		public TElPKCS11Object this[int Index]
		{
			get
			{
				// Exposed as the indexer named "Objects"; the index is a cache position, not a
				// native handle.
				TElPKCS11SessionInfo _this = this;
				return _this.GetObjects(Index);
			}
		}

		/// <summary>
		/// Slot properties detected
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool get_TokenProps(int Index)
		{
			// Returns flags 0..5 as set by the last UpdateTokenInfo call; other indices throw.
			TElPKCS11SessionInfo _this = this;
			return _this.GetTokenProp(Index);
		}
	}
}
