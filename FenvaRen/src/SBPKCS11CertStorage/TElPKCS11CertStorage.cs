/*
 * Presents the objects on PKCS#11 tokens as a certificate storage. Open loads the module named by
 * DLLName. OpenSession opens slot sessions, enumerates their objects and builds certificate
 * contexts in FCtxList and key contexts in FKeyCtxList. GetCertificates loads each certificate
 * lazily through UpdateCertificate, which also links private and public key objects found by
 * subject or CKA_ID. Add and AddKey write new token objects and then register contexts for them.
 * Mutating steps hold the FSharedResource write lock. Object-level methods address objects by one
 * flat index that runs across all sessions in the order they were opened. The call order is Open,
 * then OpenSession, then imports, then Close or Destroy.
 */
using System;
using SBUtils;
using SBSymmetricCrypto;
using SBCustomCrypto;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBBlowfish;
using SBDES;
using SBDSA;
using SBRC2;
using SBRC4;
using SBRSA;
using SBConstants;
using SBTwofish;
using SBCryptoProvUtils;
using SBIDEA;
using SBASN1Tree;
using SBAES;
using SBCustomCertStorage;
using SBRandom;
using SBSHA;
using SBStrUtils;
using SBX509;
using SBTypes;
using SBASN1;
using SBECMath;
using SBPublicKeyCrypto;
using SBHMAC;
using SBWinCrypt;
using SBPEM;
using SBPKCS11Base;
using SBThreading;

namespace SBPKCS11CertStorage
{
	#pragma warning disable 1591
	
	
	/// <summary>
	/// Certificate storage component over a loaded PKCS#11 module. It keeps a list of open
	/// sessions, one context per certificate object and one context per key object, and it can run
	/// a thread that watches slot events.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[System.ComponentModel.ToolboxItemAttribute(true)]
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElPKCS11CertStorage : SBCustomCertStorage.TElCustomCertStorage
	{
		/// <summary>
		/// Module loaded by Open from FDLLName and unloaded and cleared by Close, so it is null
		/// whenever the storage is closed. Attribute reads and writes, session closing and
		/// attribute-list sizing all go through it.
		/// </summary>
		protected internal SBPKCS11Base.TElPKCS11Module FModule;
		
		/// <summary>
		/// Counter kept beside FSessionList: OpenSession increments it and CloseSession decrements
		/// it. The single-argument Add and Close test this counter rather than the list's count.
		/// </summary>
		protected internal int FSessionCount;
		
		/// <summary>
		/// Sessions opened through this storage, in opening order. That order defines the flat
		/// object index used by get_Objects, AddObject, RemoveObject and CopyObject.
		/// </summary>
		protected internal System.Collections.ArrayList FSessionList;
		/// <summary>
		/// One TElPKCS11StgCtx per certificate object. A position in this list is the certificate
		/// index used by Count, GetCertificates, the indexer and Remove.
		/// </summary>
		protected internal System.Collections.ArrayList FCtxList;
		/// <summary>
		/// Key contexts, kept apart from certificate contexts so that KeyCount, get_Keys and
		/// RemoveKey have their own index range.
		/// </summary>
		protected internal System.Collections.ArrayList FKeyCtxList;
		
		/// <summary>
		/// Sixteen random bytes filled in by the constructor, exposed through UniqueID and released
		/// in Destroy.
		/// </summary>
		protected internal byte[] FUniqueID;
		
		protected internal bool FOpened;
		
		protected internal string FDLLName;
		
		protected internal SBPKCS11Base.TElPKCSNotifyEvent FOnNotification;
		
		protected internal SBPKCS11Base.TElPKCSSlotEventEvent FOnSlotEvent;
		
		/// <summary>
		/// Passed to LoadModule only inside Open, so a change to this or the two fields below takes
		/// effect at the next Open. Attribute lists built while the storage is open use the loaded
		/// module's own platform values instead.
		/// </summary>
		protected internal int FPlatformPointerSize;
		
		protected internal int FPlatformLongIntSize;
		
		protected internal int FPlatformAlignment;
		
		/// <summary>
		/// Consumer object registered with the slot of each session opened here and removed again
		/// when that session is closed.
		/// </summary>
		protected internal TElPKCS11ConsumerCertStorage FPKCS11Consumer;
		
		/// <summary>
		/// When null, GetSuitableCryptoProvider falls back to the global PKCS#11 provider. Each new
		/// session receives a clone of whichever provider is chosen.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
		
		/// <summary>
		/// Read only by Open, where it is handed to LoadModule.
		/// </summary>
		protected internal bool FTrySingleThreadedMode;
		
		/// <summary>
		/// Stored even while the storage is closed. Open starts monitoring in this mode, and the
		/// setter restarts the thread at once when the storage is already open.
		/// </summary>
		protected internal SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode FSlotEventMonitoringMode;
		
		/// <summary>
		/// Milliseconds-style delay value passed to the monitoring thread when it is created. The
		/// default is 1000, and a change applies to the next thread started.
		/// </summary>
		protected internal int FSlotEventMonitoringDelay;
		
		/// <summary>
		/// Non-null only while a monitoring thread has been started and not yet stopped.
		/// </summary>
		protected internal SBThreading.TElThread FMonitoringThread;
		
		protected internal bool FSynchronizeGUI;
		
		/// <summary>
		/// Bit mask of options, each bit tested where it is used. Bits 1, 4, 64, 256 and 512 are
		/// read in Open. Bit 2 is read in the key imports, bit 4 also in OpenSession and
		/// RefreshObjectList, bit 8 in Add, bit 16 in OpenSession and bit 32 in key lookup. The
		/// default is 10, which is 2 plus 8.
		/// </summary>
		protected internal int FPKCS11Options;
		
		protected internal SBPKCS11Base.TSBPKCS11TokenAccessMode FTokenAccessMode;
		
		/// <summary>
		/// When set to csioAuto, Add resolves the order per session through AdjustImportOrder.
		/// AddKey compares this raw value instead.
		/// </summary>
		protected internal TSBPKCS11CertStorageImportOrder FImportOrder;
		
		protected internal SBPKCS11Base.TElPKCS11NSSParams FNSSParams;

		/// <summary>
		/// Handle to this instance, allocated once in the constructor and freed in Destroy.
		/// </summary>
		protected internal System.Runtime.InteropServices.GCHandle gchSelf;
		
		[System.Security.SecurityCritical]
		protected internal void AllocateHandle()
		{
			// A normal GCHandle keeps this instance reachable by the garbage collector until
			// DeallocateHandle frees it.
			gchSelf = System.Runtime.InteropServices.GCHandle.Alloc(this);
		}
		
		[System.Security.SecurityCritical]
		protected internal void DeallocateHandle()
		{
			// GCHandle.Free throws InvalidOperationException on a handle that is not allocated, so
			// this must run exactly once per AllocateHandle. Destroy is the place that calls it.
			gchSelf.Free();
		}
		
		/// <summary>
		/// Frees and drops the certificate and key contexts that belong to Session, or every
		/// context when Session is null. It then flags certificate chains for rebuilding.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void ClearCerts(SBPKCS11Base.TElPKCS11SessionInfo Session)
		{
			// Takes the write lock so readers never see the lists while entries are being removed
			// from them.
			FSharedResource.WaitToWrite();
			try
			{
				int i = 0;
				while ( true )
				{
					checked
					{
						if ( i >= FCtxList.Count )
						{
							break;
						}
						// A null Session matches every entry. Otherwise only contexts whose
						// Session is the same session object are removed.
						if ( (null == Session || (null != FCtxList[i] as TElPKCS11StgCtx && (FCtxList[i] as TElPKCS11StgCtx).Session == Session)) )
						{
							(FCtxList[i] as TElPKCS11StgCtx).Free();
							// The index is not advanced after RemoveAt, because the next entry
							// slides into slot i. For example, with matching entries A and B, A is
							// removed at 0, B moves to 0, and B is removed on the next pass.
							FCtxList.RemoveAt(i);
						}
						else
						{
							i = i + 1;
						}
					}
				}
				i = 0;
				while ( true )
				{
					checked
					{
						if ( i >= FKeyCtxList.Count )
						{
							break;
						}
						if ( (null == Session || (null != FKeyCtxList[i] as TElPKCS11StgCtx && (FKeyCtxList[i] as TElPKCS11StgCtx).Session == Session)) )
						{
							(FKeyCtxList[i] as TElPKCS11StgCtx).Free();
							FKeyCtxList.RemoveAt(i);
						}
						else
						{
							i = i + 1;
						}
					}
				}
				// Removing contexts changes the certificate set, so the base storage is told that
				// its chains must be rebuilt.
				FRebuildChains = true;
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Registers a certificate object as a new context without taking the lock, so callers that
		/// need locking must hold it themselves. The returned value is the new entry's index in
		/// FCtxList.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal int AddCertContext(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, SBPKCS11Base.TElPKCS11X509CertificateObject Obj)
		{
			TElPKCS11StgCtx Ctx = new TElPKCS11StgCtx();
			Ctx.SlotInfo = SessionInfo.Slot;
			Ctx.Session = SessionInfo;
			Ctx.Handle = Obj.Handle;
			Ctx.FObjectLabel = Obj.ObjectLabel;
			// The object's CKA_ID is read from the token once, at the time the context is created.
			Ctx.FID = GetObjectID(SessionInfo.Handle, Obj.Handle);
			// The certificate stays null here. GetCertificates sees null and loads it through
			// UpdateCertificate on first access.
			Ctx.Cert = null;
			Ctx.SetCertStorageName();
			return FCtxList.Add(Ctx);
		}
		
		/// <summary>
		/// Frees and removes the certificate context for one object handle in one session. Only the
		/// first matching context is removed.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void RemoveCertContext(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, uint Handle)
		{
			FSharedResource.WaitToWrite();
			try
			{
				checked
				{
					// The bound R is raised to the count and the loop runs while i differs from
					// it. The break right after RemoveAt stops the scan before the shifted indices
					// are used.
					int R = FCtxList.Count - 1;
					int i = 0;
					if ( i <= R )
					{
						R = R + 1;
						do
						{
							if ( (null != FCtxList[i] as TElPKCS11StgCtx && (FCtxList[i] as TElPKCS11StgCtx).Session == SessionInfo) && ((FCtxList[i] as TElPKCS11StgCtx).Handle == Handle) )
							{
								(FCtxList[i] as TElPKCS11StgCtx).Free();
								FCtxList.RemoveAt(i);
								break;
							}
							i += 1;
						}
						while ( i != R );
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Builds key material for a secret, public or private key object and appends a key context
		/// for it. The result is the new FKeyCtxList index, or -1 when no context was added.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal int AddKeyContext(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, SBPKCS11Base.TElPKCS11Object Obj)
		{
			int R = -1;
			try
			{
				SBCustomCrypto.TElKeyMaterial KeyMaterial = null;
				if ( null != Obj as SBPKCS11Base.TElPKCS11SecretKeyObject )
				{
					// The algorithm constant is used as given. The new crypto key is then bound to
					// the token object through the session and key handle properties, so it refers
					// to the key on the token.
					SBCryptoProv.TElCustomCryptoKey CryptoKey = SessionInfo.CryptoProvider.CreateKey(28706, 0, null);
					try
					{
						CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(SessionInfo.Handle));
						CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
						KeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(CryptoKey, SessionInfo.CryptoProvider);
					}
					catch ( System.Exception )
					{
						// The half-built crypto key is released before the exception is rethrown,
						// so a failure leaves no key behind and adds no context.
						SessionInfo.CryptoProvider.ReleaseKey(ref CryptoKey);
						throw;
					}
				}
				else
				{
					if ( null != Obj as SBPKCS11Base.TElPKCS11PublicKeyObject || null != Obj as SBPKCS11Base.TElPKCS11PrivateKeyObject )
					{
						int KeyType = (Obj as SBPKCS11Base.TElPKCS11KeyObject).KeyType;
						// Objects of key type 32767 get no key material, which leaves the result
						// at -1.
						if ( KeyType != 32767 )
						{
							SBPublicKeyCrypto.TElPublicKeyCryptoFactory keyFactory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(SessionInfo.CryptoProvider);
							try
							{
								KeyMaterial = keyFactory.CreateKeyInstance(KeyType);
							}
							finally
							{
								// The factory is freed whether or not CreateKeyInstance succeeded.
								object tempRefParam340 = keyFactory;
								SBUtils.__Global.FreeAndNil(ref tempRefParam340);
								keyFactory = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)tempRefParam340;
							}
							try
							{
								KeyMaterial.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
								// Public key objects record their handle under both the key-handle
								// and the public-key-handle properties. Private key objects record
								// only the key handle.
								if ( null != Obj as SBPKCS11Base.TElPKCS11PublicKeyObject )
								{
									KeyMaterial.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
								}
							}
							catch ( System.Exception )
							{
								// Key material that could not be bound to the handle is freed
								// before the exception is rethrown.
								object tempRefParam341 = KeyMaterial;
								SBUtils.__Global.FreeAndNil(ref tempRefParam341);
								KeyMaterial = (SBCustomCrypto.TElKeyMaterial)tempRefParam341;
								throw;
							}
						}
					}
				}
				// KeyMaterial is still null for objects that are neither secret, public nor
				// private keys, and for key type 32767. In those cases nothing is added.
				if ( KeyMaterial != null )
				{
					TElPKCS11StgCtx Ctx = new TElPKCS11StgCtx();
					Ctx.FCtxType = TSBPKCS11StgCtxType.sctKey;
					Ctx.SlotInfo = SessionInfo.Slot;
					Ctx.Session = SessionInfo;
					Ctx.Handle = Obj.Handle;
					Ctx.FObjectLabel = Obj.ObjectLabel;
					Ctx.FID = GetObjectID(SessionInfo.Handle, Obj.Handle);
					Ctx.Cert = null;
					Ctx.Key = KeyMaterial;
					R = FKeyCtxList.Add(Ctx);
				}
			}
			catch ( System.Exception E )
			{
				// The exception is rethrown only when DefaultExceptionHandler returns true.
				// Otherwise it is swallowed and -1 is returned, which lets
				// RefreshCertificateContexts carry on with the other keys.
				if ( SBUtils.__Global.DefaultExceptionHandler(E) )
				{
					throw;
				}
			}
			return R;
		}
		
		/// <summary>
		/// Translates a module callback for session handle hSession into the OnNotification event.
		/// It returns 1 when the handler asks to abort and 0 otherwise.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal uint HandleNotification(uint hSession, uint aEvent)
		{
			uint R = 0;
			SBPKCS11Base.TElPKCS11SessionInfo SessionInfo = null;
			checked
			{
				// A linear search by handle over the open sessions. When the handle is unknown,
				// SessionInfo stays null, no event fires and the result is 0.
				int R2 = FSessionList.Count - 1;
				int i = 0;
				if ( i <= R2 )
				{
					R2 = R2 + 1;
					do
					{
						if ( 
						hSession == (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).Handle )
						{
							SessionInfo = FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo;
							break;
						}
						i += 1;
					}
					while ( i != R2 );
				}
			}
			if ( SessionInfo != null )
			{
				uint NotificationFlag;
				switch ( aEvent )
				{
					// Only event code 0 maps to notification flag 1. Every other code maps to flag
					// 0.
					case 0:
					{
						NotificationFlag = 1;
						break;
					}
					
					default:
					{
						NotificationFlag = 0;
						break;
					}
				}
				// AbortOperation starts false, so without a handler, or with a handler that leaves
				// it alone, the callback reports 0.
				bool AbortOperation = false;
				DoNotification(SessionInfo, NotificationFlag, ref AbortOperation);
				if ( AbortOperation )
				{
					R = 1;
				}
			}
			return R;
		}
		
		/// <summary>
		/// Virtual hook, so a subclass can react to notifications without the event. The default
		/// raises OnNotification when at least one handler is attached.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal virtual void DoNotification(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, uint NotificationFlag, ref bool AbortOperation)
		{
			if ( FOnNotification != null )
			{
				FOnNotification(this, SessionInfo, NotificationFlag, ref AbortOperation);
			}
		}
		
		/// <summary>
		/// Imports an asymmetric key with its private part into the session at SessionIndex as
		/// persistent token objects. It then adds a key context for each object handle the import
		/// reports.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal int AddAsymmetricKeyPair(int SessionIndex, SBCustomCrypto.TElKeyMaterial KeyMaterial, byte[] KeyLabel, byte[] KeyID, bool Exportable, bool PrivateKeyFirst)
		{
			byte[] P = null;
			byte[] G = null;
			byte[] KeyData = null;
			byte[] N = null;
			int R = -1;
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
			{
				// Persistent is always requested, so the created objects are token objects rather
				// than session objects.
				Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				checked
				{
					byte[] tempRefParam1 = KeyLabel;
					// The label and ID are only sent when they are non-empty. A null array counts
					// as empty.
					if ( (null != tempRefParam1 ? ((System.Array)tempRefParam1).Length : 0) > 0 )
					{
						Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, KeyLabel, 0);
					}
					byte[] tempRefParam2 = KeyID;
					if ( (null != tempRefParam2 ? ((System.Array)tempRefParam2).Length : 0) > 0 )
					{
						Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, KeyID, 0);
					}
					// Sensitive is the inverse of Exportable, so the default Exportable=false
					// produces a sensitive key.
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SENSITIVE, SBCryptoProvUtils.__Global.GetBufferFromBool(!Exportable), 0);
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PRIVATE, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
					// Option bit 2 asks for a public key object too. With the default options (10)
					// the bit is set.
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_CREATE_PUBLIC, SBCryptoProvUtils.__Global.GetBufferFromBool((2 & FPKCS11Options) == 2), 0);
					// PublicKeyFirst is the negation of PrivateKeyFirst. For example, a
					// csioPublicKeyFirst import in Add passes PrivateKeyFirst=false, and that
					// sends true here.
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBLIC_KEY_FIRST, SBCryptoProvUtils.__Global.GetBufferFromBool(!PrivateKeyFirst), 0);
					if ( null != KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial )
					{
						// DH keys carry their P and G domain values. EC keys carry their curve
						// OID, which reuses the local P so the finally block releases it as well.
						P = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).P);
						G = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).G);
						Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_P, P, 0);
						Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_G, G, 0);
					}
					else
					{
						if ( null != KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial )
						{
							P = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID);
							Params.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, P, 0);
						}
					}
				}
				// SessionIndex is not range-checked here. Add and AddKey check it before calling.
				SBPKCS11Base.TElPKCS11SessionInfo SessionInfo = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
				int KeyDataLength = 0;
				checked
				{
					(KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SaveSecret(ref KeyData, 0, ref KeyDataLength);
					SBUtils.__Global.SetLength(ref KeyData, KeyDataLength);
					(KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SaveSecret(ref KeyData, 0, ref KeyDataLength);
					SBUtils.__Global.SetLength(ref KeyData, KeyDataLength);
					// A fresh key is created in the session's own provider with the source key's
					// algorithm. ImportSecret with Params is the step that creates the token
					// objects.
					SBCryptoProv.TElCustomCryptoKey CryptoKey = SessionInfo.CryptoProvider.CreateKey(KeyMaterial.CryptoKey.Algorithm, 0, null);
					try
					{
						CryptoKey.ImportSecret(KeyData, 0, KeyDataLength, Params);
						// The provider reports the handles of the objects it created. A handle of
						// 0 means that object was not created.
						N = CryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray());
						uint H = unchecked((uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(N, 0));
						if ( H != 0 )
						{
							// R is overwritten by the public key step below. The method therefore
							// returns the public key's context index when both objects exist, and
							// -1 when neither does.
							R = AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(H));
						}
						N = CryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray());
						H = unchecked((uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(N, 0));
						if ( H != 0 )
						{
							R = AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(H));
						}
					}
					finally
					{
						// The temporary crypto key is released in every case. The contexts added
						// above hold their own key material, which AddKeyContext built from the
						// token handles.
						SessionInfo.CryptoProvider.ReleaseKey(ref CryptoKey);
					}
				}
			}
			finally
			{
				object tempRefParam342 = Params;
				SBUtils.__Global.FreeAndNil(ref tempRefParam342);
				Params = (SBCryptoProv.TElCPParameters)tempRefParam342;
				// The local buffers are released on success and on failure alike.
				SBUtils.__Global.ReleaseArrays(ref N, ref KeyData, ref P, ref G);
			}
			return R;
		}
		
		/// <summary>
		/// Imports only the public part of an asymmetric key as persistent token objects and
		/// registers key contexts for the handles that come back. Unlike the key-pair import, it
		/// sends no sensitive, private or public-key-first parameters.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal int AddAsymmetricPublicKey(int SessionIndex, SBCustomCrypto.TElKeyMaterial KeyMaterial, byte[] KeyLabel, byte[] KeyID, bool Exportable)
		{
			byte[] P = null;
			byte[] G = null;
			byte[] Q = null;
			byte[] KeyData = null;
			byte[] N = null;
			int R = -1;
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
			{
				Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				checked
				{
					byte[] tempRefParam346 = KeyLabel;
					if ( (null != tempRefParam346 ? ((System.Array)tempRefParam346).Length : 0) > 0 )
					{
						Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, KeyLabel, 0);
					}
					byte[] tempRefParam347 = KeyID;
					if ( (null != tempRefParam347 ? ((System.Array)tempRefParam347).Length : 0) > 0 )
					{
						Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, KeyID, 0);
					}
					if ( null != KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial )
					{
						P = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).P);
						G = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).G);
						Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_P, P, 0);
						Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_G, G, 0);
					}
					else
					{
						// DSA public keys need all three domain values, P, Q and G.
						if ( null != KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial )
						{
							P = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).P);
							Q = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Q);
							G = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).G);
							Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, P, 0);
							Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, Q, 0);
							Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, G, 0);
						}
						else
						{
							if ( null != KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial )
							{
								P = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID);
								Params.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, P, 0);
							}
						}
					}
				}
				SBPKCS11Base.TElPKCS11SessionInfo SessionInfo = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
				int KeyDataLength = 0;
				checked
				{
					(KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SavePublic(ref KeyData, 0, ref KeyDataLength);
					SBUtils.__Global.SetLength(ref KeyData, KeyDataLength);
					(KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SavePublic(ref KeyData, 0, ref KeyDataLength);
					SBUtils.__Global.SetLength(ref KeyData, KeyDataLength);
					SBCryptoProv.TElCustomCryptoKey CryptoKey = SessionInfo.CryptoProvider.CreateKey(KeyMaterial.CryptoKey.Algorithm, 0, null);
					try
					{
						CryptoKey.ImportPublic(KeyData, 0, KeyDataLength, Params);
						N = CryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray());
						uint H = unchecked((uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(N, 0));
						if ( H != 0 )
						{
							R = AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(H));
						}
						// A public import can report both handles. Each non-zero one gets a
						// context, and R ends with the last one added, or -1 when neither was
						// reported.
						N = CryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray());
						H = unchecked((uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(N, 0));
						if ( H != 0 )
						{
							R = AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(H));
						}
					}
					finally
					{
						SessionInfo.CryptoProvider.ReleaseKey(ref CryptoKey);
					}
				}
			}
			finally
			{
				object tempRefParam348 = Params;
				SBUtils.__Global.FreeAndNil(ref tempRefParam348);
				Params = (SBCryptoProv.TElCPParameters)tempRefParam348;
				// The locals are released. G is not passed in this call.
				SBUtils.__Global.ReleaseArrays(ref KeyData, ref N, ref P, ref Q);
			}
			return R;
		}
		
		/// <summary>
		/// Loads or refreshes the certificate behind a context from its token object under the
		/// write lock, copies the PKCS#11 label, handle and ID onto it, and links matching key
		/// objects. It returns the context's certificate.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal SBX509.TElX509Certificate UpdateCertificate(TElPKCS11StgCtx Ctx)
		{
			SBX509.TElX509Certificate R = null;
			FSharedResource.WaitToWrite();
			try
			{
				checked
				{
					// The certificate object is created on first use and given the session's
					// crypto provider, so operations on it go through that session.
					if ( Ctx.Cert == null )
					{
						Ctx.Cert = new SBX509.TElX509Certificate(null);
						Ctx.Cert.CryptoProvider = Ctx.Session.CryptoProvider;
					}
					SBPKCS11Base.TElPKCS11Object Obj = Ctx.Session.GetObjectByHandle(Ctx.Handle);
					if ( null == Obj as SBPKCS11Base.TElPKCS11X509CertificateObject )
					{
						// The handle no longer refers to an X.509 certificate object, for example
						// after the object was replaced. The lock is still released by the finally
						// block.
						throw new SBCustomCertStorage.EElCertStorageError("Unsupported certificate type");
					}
					byte[] RawCertificate = (Obj as SBPKCS11Base.TElPKCS11X509CertificateObject).Value;
					byte[] tempRefParam1 = RawCertificate;
					// An empty CKA_VALUE leaves the certificate content as it was.
					if ( (null != tempRefParam1 ? ((System.Array)tempRefParam1).Length : 0) > 0 )
					{
						Ctx.Cert.LoadFromBuffer(RawCertificate);
					}
					Ctx.Cert.BelongsTo = 2;
					Ctx.SetCertStorageName();
					Ctx.Cert.PKCS11Label = Ctx.FObjectLabel;
					Ctx.Cert.PKCS11Handle = Ctx.Handle;
					Ctx.Cert.PKCS11ObjectID = Ctx.FID;
					if ( Ctx.Cert.KeyMaterial != null )
					{
						// Key linking only runs when the loaded certificate exposes key material.
						// The RawCertificate variable is then reused to hold the object's CKA_ID.
						Ctx.Cert.LoadKeyFromBuffer(SBUtils.__Global.EmptyArray());
						bool PrivatePresent = false;
						RawCertificate = GetObjectID(Ctx.Session.Handle, Ctx.Handle);
						byte[] Subject = SBPKCS11Base.TElPKCS11Utils.GetObjectAttribute(FModule, Ctx.Session.Handle, Ctx.Handle, SBPKCS11Constants.__Global.CKA_SUBJECT);
						byte[] tempRefParam2 = RawCertificate;
						if ( (null != tempRefParam2 ? ((System.Array)tempRefParam2).Length : 0) > 0 || (null != Subject ? ((System.Array)Subject).Length : 0) > 0 )
						{
							// a certificate must have either subject or ID present
							SBPKCS11Base.TElPKCS11Object KeyObj = Ctx.Session.GetObjectBySubjectOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPrivateKey, Subject, RawCertificate, (32 & FPKCS11Options) == 0, (32 & FPKCS11Options) == 0);
							if ( KeyObj != null )
							{
								Ctx.Cert.KeyMaterial.KeyHandle = KeyObj.Handle;
								Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
								PrivatePresent = true;
								Ctx.PrivKeyHandle = KeyObj.Handle;
								try
								{
									byte[] KeyType = SBPKCS11Base.TElPKCS11Utils.GetObjectAttribute(FModule, Ctx.Session.Handle, Ctx.PrivKeyHandle, SBPKCS11Constants.__Global.CKA_KEY_TYPE);
									byte[] tempRefParam3 = KeyType;
									if ( (null != tempRefParam3 ? ((System.Array)tempRefParam3).Length : 0) == 4 )
									{
										// The 4-byte CKA_KEY_TYPE is read in machine byte order by
										// BitConverter. Any other length leaves KeyType unchanged.
										Ctx.KeyType = unchecked((uint)System.BitConverter.ToInt32(KeyType, 0));
									}
								}
								catch ( SBCustomCertStorage.EElCertStorageError E )
								{
									// Storage errors with codes 106 and 17 are tolerated. The
									// private key stays linked and only KeyType is left unset.
									if ( E.ErrorCode != 106 && E.ErrorCode != 17 )
									{
										throw;
									}
								}
							}
							KeyObj = Ctx.Session.GetObjectBySubjectOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPublicKey, Subject, RawCertificate, (32 & FPKCS11Options) == 0, (32 & FPKCS11Options) == 0);
							if ( KeyObj != null )
							{
								Ctx.PubKeyHandle = KeyObj.Handle;
								// Without a private key, the public key becomes the certificate's
								// main key handle. With one, it is stored as the separate public
								// key handle.
								if ( !PrivatePresent )
								{
									Ctx.Cert.KeyMaterial.KeyHandle = KeyObj.Handle;
									Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
								}
								else
								{
									Ctx.Cert.KeyMaterial.PublicKeyHandle = KeyObj.Handle;
								}
							}
						}
					}
					R = Ctx.Cert;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
			return R;
		}
		
		/// <summary>
		/// Replaces any running slot monitor with a new one in the given mode.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void StartMonitoringThread(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode Mode)
		{
			// The old thread is stopped first, so at most one monitor runs at a time.
			if ( FMonitoringThread != null )
			{
				StopMonitoringThread();
			}
			// Passing semNoMonitoring after the stop simply turns monitoring off.
			if ( Mode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semNoMonitoring )
			{
				return;
			}
			// semPolling gives Polling=true. semStandard gives false.
			bool Polling = Mode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semPolling;
			FMonitoringThread = new SBPKCS11Base.TElSlotEventMonitoringThread(FModule, FSynchronizeGUI, Polling, FSlotEventMonitoringDelay);
			// The thread frees itself once it terminates. StopMonitoringThread waits for it and
			// then drops the reference.
			FMonitoringThread.FreeOnTerminate = true;
			(FMonitoringThread as SBPKCS11Base.TElSlotEventMonitoringThread).OnSlotEvent += new SBPKCS11Base.TElSlotEventMonitoringThreadEvent(HandleSlotEvent);
			// Resume is called only after HandleSlotEvent is attached, so the first event the
			// thread raises already has a receiver.
			FMonitoringThread.Resume();
		}
		
		/// <summary>
		/// Terminate signals the thread and WaitFor blocks until it exits. Clearing the field
		/// afterwards makes a second call do nothing.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void StopMonitoringThread()
		{
			if ( FMonitoringThread != null )
			{
				FMonitoringThread.Terminate();
				FMonitoringThread.WaitFor();
				FMonitoringThread = null;
			}
		}
		
		/// <summary>
		/// Receives slot events from the monitoring thread and raises OnSlotEvent with the matching
		/// slot.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void HandleSlotEvent(object Sender, uint SlotID)
		{
			SBPKCS11Base.TElPKCS11SlotInfo SlotInfo = null;
			for ( int i = 0; i < FModule.SlotCount; i++ )
			{
				if ( FModule.get_Slot(i).SlotID == SlotID )
				{
					SlotInfo = FModule.get_Slot(i);
					break;
				}
			}
			// When no slot of the module has the reported ID, SlotInfo stays null and the event is
			// still raised with null.
			if ( FOnSlotEvent != null )
			{
				FOnSlotEvent(this, SlotInfo);
			}
		}
		
		/// <summary>
		/// Picks the import order for Add. An explicit ImportOrder is returned unchanged. csioAuto
		/// checks token property 1 first, which gives csioKeyFirst, then property 5, which gives
		/// csioPublicKeyFirst, and otherwise gives csioCertificateFirst.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal TSBPKCS11CertStorageImportOrder AdjustImportOrder(SBPKCS11Base.TElPKCS11SessionInfo Sess)
		{
			TSBPKCS11CertStorageImportOrder R;
			if ( FImportOrder == TSBPKCS11CertStorageImportOrder.csioAuto )
			{
				if ( Sess.get_TokenProps(1) )
				{
					R = TSBPKCS11CertStorageImportOrder.csioKeyFirst;
				}
				else if ( Sess.get_TokenProps(5) )
				{
					R = TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst;
				}
				else
				{
					R = TSBPKCS11CertStorageImportOrder.csioCertificateFirst;
				}
			}
			else
			{
				R = FImportOrder;
			}
			return R;
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal SBPKCS11Base.TElPKCS11SessionInfo GetSession(int Index)
		{
			return FSessionList[Index] as SBPKCS11Base.TElPKCS11SessionInfo;
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal int GetSessionCount()
		{
			return FSessionList.Count;
		}
		
		/// <summary>
		/// Returns the assigned provider when there is one, else the global PKCS#11 provider. Open
		/// sets the DLL path on the provider returned here.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			if ( FCryptoProvider != null )
			{
				return FCryptoProvider;
			}
			return SBCryptoProvPKCS11.__Global.PKCS11CryptoProvider();
		}
		
		protected internal void SetCryptoProvider(SBCryptoProv.TElCustomCryptoProvider Value)
		{
			FCryptoProvider = Value;
		}
		
		/// <summary>
		/// Counts certificate contexts only. Keys are counted by GetKeyCount and raw objects by
		/// GetObjectCount.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected override int GetCount()
		{
			return FCtxList.Count;
		}
		
		/// <summary>
		/// The total number of objects across all sessions. For example, sessions holding 3 and 2
		/// objects give 5, which is the bound for flat object indexes.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal int GetObjectCount()
		{
			int R = 0;
			for ( int i = 0; i < FSessionList.Count; i++ )
			{
				R += (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
			}
			return R;
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal int GetKeyCount()
		{
			return FKeyCtxList.Count;
		}
		
		/// <summary>
		/// Reads CKA_ID directly from the token through the module on each call.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal byte[] GetObjectID(uint hSession, uint hObject)
		{
			return SBPKCS11Base.TElPKCS11Utils.GetObjectAttribute(FModule, hSession, hObject, SBPKCS11Constants.__Global.CKA_ID);
		}
		
		/// <summary>
		/// Writes CKA_ID directly on the token object.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void SetObjectID(uint hSession, uint hObject, byte[] Value)
		{
			SBPKCS11Base.TElPKCS11Utils.SetObjectAttribute(FModule, hSession, hObject, SBPKCS11Constants.__Global.CKA_ID, Value);
		}
		
		/// <summary>
		/// Changing the module name closes an open storage, which unloads the module loaded under
		/// the old name. The storage is not reopened, so Open must be called again.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void SetDLLName(string Value)
		{
			if ( FDLLName != Value )
			{
				if ( FOpened )
				{
					Close();
				}
				FDLLName = Value;
			}
		}
		
		/// <summary>
		/// Reports true for semStandard and for semPolling.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal bool GetMonitorSlotEvents()
		{
			return FSlotEventMonitoringMode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semStandard || FSlotEventMonitoringMode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semPolling;
		}
		
		/// <summary>
		/// Setting true from off selects semStandard. Setting true while polling changes nothing,
		/// because the comparison already sees monitoring as on.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void SetMonitorSlotEvents(bool Value)
		{
			if ( Value != GetMonitorSlotEvents() )
			{
				if ( Value )
				{
					SetSlotEventMonitoringMode(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semStandard);
				}
				else
				{
					SetSlotEventMonitoringMode(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semNoMonitoring);
				}
			}
		}
		
		/// <summary>
		/// When the storage is open, the thread is restarted in the new mode before the field is
		/// stored. When it is closed, the value only takes effect at the next Open.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void SetSlotEventMonitoringMode(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode Value)
		{
			if ( Value != FSlotEventMonitoringMode )
			{
				if ( FOpened )
				{
					StartMonitoringThread(Value);
				}
				FSlotEventMonitoringMode = Value;
			}
		}
		
		/// <summary>
		/// Maps a flat index to an object by walking sessions in list order. For example, with
		/// sessions of 3 and 2 objects, index 4 skips the first session (0 to 2), reaches 3 at the
		/// second session's object 0, and returns that session's object 1.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal SBPKCS11Base.TElPKCS11Object GetPKCS11Object(int Index)
		{
			if ( Index >= GetObjectCount() )
			{
				throw new SBPKCS11Base.EElPKCS11Error("Index out of bounds");
			}
			// An index below zero never equals TotalObjects, so it yields null rather than an
			// exception.
			SBPKCS11Base.TElPKCS11Object R = null;
			int TotalObjects = 0;
			for ( int i = 0; i < FSessionList.Count; i++ )
			{
				SBPKCS11Base.TElPKCS11SessionInfo Session = FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo;
				for ( int j = 0; j < Session.ObjectCount; j++ )
				{
					if ( TotalObjects == Index )
					{
						R = Session[j];
						break;
					}
					TotalObjects += 1;
				}
				if ( R != null )
				{
					break;
				}
			}
			return R;
		}
		
		/// <summary>
		/// Returns the key material held by a key context. It needs an open storage and an index
		/// within 0 to KeyCount-1.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal SBCustomCrypto.TElKeyMaterial GetKeys(int Index)
		{
			if ( !FOpened )
			{
				throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
			}
			if ( Index < 0 || Index > FKeyCtxList.Count - 1 )
			{
				throw new SBCustomCertStorage.EElCertStorageError("Index out of bounds");
			}
			return (FKeyCtxList[Index] as TElPKCS11StgCtx).Key;
		}
		
		/// <summary>
		/// Reads CKA_ID from the context's own handle when it is set, else from its public key
		/// handle, else from its private key handle. A context with none of them yields an empty
		/// array.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal byte[] GetKeyID(int Index)
		{
			if ( !FOpened )
			{
				throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
			}
			if ( Index < 0 || Index > FKeyCtxList.Count - 1 )
			{
				throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
			}
			TElPKCS11StgCtx Ctx = FKeyCtxList[Index] as TElPKCS11StgCtx;
			if ( Ctx.Handle != 0 )
			{
				return GetObjectID(Ctx.Session.Handle, Ctx.Handle);
			}
			else if ( Ctx.PubKeyHandle != 0 )
			{
				return GetObjectID(Ctx.Session.Handle, Ctx.PubKeyHandle);
			}
			else if ( Ctx.PrivKeyHandle != 0 )
			{
				return GetObjectID(Ctx.Session.Handle, Ctx.PrivKeyHandle);
			}
			return SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Writes the same CKA_ID to every non-zero handle of the context, so linked key objects
		/// keep matching IDs.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void SetKeyID(int Index, byte[] Value)
		{
			if ( !FOpened )
			{
				throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
			}
			if ( Index < 0 || Index > FKeyCtxList.Count - 1 )
			{
				throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
			}
			TElPKCS11StgCtx Ctx = FKeyCtxList[Index] as TElPKCS11StgCtx;
			if ( Ctx.Handle != 0 )
			{
				SetObjectID(Ctx.Session.Handle, Ctx.Handle, Value);
			}
			if ( Ctx.PubKeyHandle != 0 )
			{
				SetObjectID(Ctx.Session.Handle, Ctx.PubKeyHandle, Value);
			}
			if ( Ctx.PrivKeyHandle != 0 )
			{
				SetObjectID(Ctx.Session.Handle, Ctx.PrivKeyHandle, Value);
			}
		}
		
		/// <summary>
		/// Returns the certificate at Index, loading it from the token on first access. Later calls
		/// return the cached object until a context refresh replaces the context.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override SBX509.TElX509Certificate GetCertificates(int Index)
		{
			if ( !FOpened )
			{
				throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
			}
			if ( Index < 0 || Index > FCtxList.Count - 1 )
			{
				throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
			}
			SBX509.TElX509Certificate R = (FCtxList[Index] as TElPKCS11StgCtx).Cert;
			if ( R == null )
			{
				R = UpdateCertificate(FCtxList[Index] as TElPKCS11StgCtx);
			}
			return R;
		}

		/// <summary>
		/// Sets the defaults: single-threaded attempt on, no slot monitoring with delay 1000, GUI
		/// synchronization on, options 10 (bits 2 and 8), compatible token access and automatic
		/// import order.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public TElPKCS11CertStorage(System.ComponentModel.Component Owner) : base(Owner)
		{
			FTrySingleThreadedMode = true;
			FSessionList = new System.Collections.ArrayList();
			FCtxList = new System.Collections.ArrayList();
			FKeyCtxList = new System.Collections.ArrayList();
			// The identifier array is sized to 16 bytes first and then filled with random bytes
			// over its full length.
			SBUtils.__Global.SetLength(ref FUniqueID, 16);
			checked
			{
				ref byte[] tempRefParam353 = ref FUniqueID;
				byte[] tempRefParam354 = FUniqueID;
				SBRandom.__Global.SBRndGenerate(ref tempRefParam353, null != tempRefParam354 ? ((System.Array)tempRefParam354).Length : 0);
			}
			AllocateHandle();
			FPKCS11Consumer = new TElPKCS11ConsumerCertStorage();
			FPKCS11Consumer.FOwner = this;
			FSlotEventMonitoringMode = SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semNoMonitoring;
			FSlotEventMonitoringDelay = 1000;
			FSynchronizeGUI = true;
			FPKCS11Options = 10;
			// On non-Windows systems option bit 512 is added, so the default becomes 522.
			if ( !SBUtils.__Global.IsWindowsOS() )
			{
				FPKCS11Options = FPKCS11Options | 512;
			}
			FTokenAccessMode = SBPKCS11Base.TSBPKCS11TokenAccessMode.tamCompatible;
			FImportOrder = TSBPKCS11CertStorageImportOrder.csioAuto;
			FNSSParams = new SBPKCS11Base.TElPKCS11NSSParams();
			FPlatformAlignment = 1;
			// Pointer size follows the running process: 8 under 64-bit and 4 under 32-bit. The
			// long size starts at 4 and the alignment at 1.
			FPlatformPointerSize = System.IntPtr.Size;
			checked
			{
				FPlatformLongIntSize = 4;
			}
		}
		
		/// <summary>
		/// Parameterless form for callers without an owner component.
		/// </summary>
		public TElPKCS11CertStorage() : this(null)
		{
		}
		
		/// <summary>
		/// Tears the storage down in order: the monitoring thread stops, Close releases sessions
		/// and the module, the lists and helpers are freed, and the GC handle is released before
		/// the base class cleans up.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override void Destroy()
		{
			StopMonitoringThread();
			Close();
			object tempRefParam355 = FSessionList;
			SBUtils.__Global.FreeAndNil(ref tempRefParam355);
			FSessionList = (System.Collections.ArrayList)tempRefParam355;
			tempRefParam355 = FCtxList;
			SBUtils.__Global.FreeAndNil(ref tempRefParam355);
			FCtxList = (System.Collections.ArrayList)tempRefParam355;
			tempRefParam355 = FKeyCtxList;
			SBUtils.__Global.FreeAndNil(ref tempRefParam355);
			FKeyCtxList = (System.Collections.ArrayList)tempRefParam355;
			tempRefParam355 = FPKCS11Consumer;
			SBUtils.__Global.FreeAndNil(ref tempRefParam355);
			FPKCS11Consumer = (TElPKCS11ConsumerCertStorage)tempRefParam355;
			tempRefParam355 = FNSSParams;
			SBUtils.__Global.FreeAndNil(ref tempRefParam355);
			FNSSParams = (SBPKCS11Base.TElPKCS11NSSParams)tempRefParam355;
			DeallocateHandle();
			FModule = null;
			SBUtils.__Global.ReleaseArray(ref FUniqueID);
			FPKCS11Consumer = null;
			FCryptoProvider = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Adds to the first session, and requires at least one open session. The certificate
		/// objects are created non-exportable, without an explicit ID and with a derived label.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override void Add(SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey = true)
		{
			if ( !FOpened || FSessionCount == 0 )
			{
				throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
			}
			Add(0, X509Certificate, CopyPrivateKey, false);
		}
		
		/// <summary>
		/// Leaves the ID and label empty, so the full overload derives them from the certificate.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void Add(int SessionIndex, SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey = true, bool Exportable = false)
		{
			Add(SessionIndex, X509Certificate, CopyPrivateKey, Exportable, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray());
		}
		
		/// <summary>
		/// Writes a certificate and, when requested, its keys to the session at SessionIndex. It
		/// then registers a context for the new certificate object and reloads that certificate
		/// from the token.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void Add(int SessionIndex, SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey, bool Exportable, byte[] ID, byte[] KeyLabel)
		{
			byte[] KeyData = null;
			// License checks come before every other check, so an unlicensed call fails even on a
			// closed storage.
			SBUtils.__Global.CheckLicenseKey(5);
			if ( !SBUtils.__Global.SwSPackageIncluded(1) )
			{
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			try
			{
				// get the buffer and add it
				if ( !FOpened )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
				}
				checked
				{
					if ( SessionIndex < 0 || SessionIndex > FSessionList.Count - 1 )
					{
						throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
					}
					// The private key checks run before any token write, so a certificate without
					// an extractable private key leaves the token unchanged.
					if ( CopyPrivateKey && !X509Certificate.PrivateKeyExists )
					{
						throw new SBX509.EElX509Error(20483, "Private key not found");
					}
					if ( CopyPrivateKey && X509Certificate.PrivateKeyExists && !X509Certificate.PrivateKeyExtractable )
					{
						throw new SBX509.EElX509Error(20500, "Private key not extractable");
					}
					// The write lock covers the whole import, including the nested key imports and
					// the context update.
					FSharedResource.WaitToWrite();
					try
					{
						FRebuildChains = true;
						SBPKCS11Base.TElPKCS11SessionInfo Sess = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
						SBX509.TElX509Certificate Cert = X509Certificate;
						TSBPKCS11CertStorageImportOrder ImportOrder = AdjustImportOrder(Sess);
						// The attribute list takes its alignment and sizes from the loaded module,
						// not from the storage's platform properties.
						SBPKCS11Base.TElPKCS11AttributeList AttrList = new SBPKCS11Base.TElPKCS11AttributeList(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
						try
						{
							// add the object label
							byte[] Label;
							byte[] tempRefParam4 = KeyLabel;
							if ( (null != tempRefParam4 ? ((System.Array)tempRefParam4).Length : 0) == 0 )
							{
								// Without a caller label, the issuer and subject common names are
								// joined with " | ". For example, issuer CN "CA1" and subject CN
								// "Server1" give the label "CA1 | Server1".
								Label = SBUtils.__Global.BytesOfString(Cert.IssuerName.CommonName + " | " + Cert.SubjectName.CommonName);
							}
							else
							{
								Label = SBUtils.__Global.CloneArray(KeyLabel);
							}
							AttrList.Add(SBPKCS11Constants.__Global.CKA_LABEL, Label);
							// add the subject attribute
							byte[] Subject = Cert.WriteSubject();
							AttrList.Add(SBPKCS11Constants.__Global.CKA_SUBJECT, Subject);
							// add the issuer attribute
							byte[] Issuer = Cert.WriteIssuer();
							AttrList.Add(SBPKCS11Constants.__Global.CKA_ISSUER, Issuer);
							// add the serial number attribute
							byte[] Serial = Cert.WriteSerialNumber();
							AttrList.Add(SBPKCS11Constants.__Global.CKA_SERIAL_NUMBER, Serial);
							byte[] keyID;
							byte[] tempRefParam5 = ID;
							// Without a caller ID, the subject key identifier extension is used,
							// falling back to the certificate's SHA-1 hash. Either value is stored
							// in its BinaryToString text form as bytes.
							if ( (null != tempRefParam5 ? ((System.Array)tempRefParam5).Length : 0) == 0 )
							{
								keyID = Cert.WriteExtensionSubjectKeyIdentifier();
								byte[] tempRefParam6 = keyID;
								if ( (null != tempRefParam6 ? ((System.Array)tempRefParam6).Length : 0) == 0 )
								{
									SBTypes.TMessageDigest160 Digest = Cert.GetHashSHA1();
									byte[] PubKeyData = SBUtils.__Global.DigestToByteArray160(Digest);
									keyID = SBUtils.__Global.BytesOfString(SBUtils.__Global.BinaryToString(PubKeyData));
								}
								else
								{
									keyID = SBUtils.__Global.BytesOfString(SBUtils.__Global.BinaryToString(keyID));
								}
								// if key-to-certificate matching is enabled, we need to find any existing
								// certificates or keys that have the same id as our new certificate, and if they exist
								// we should keep generating a random id until it is unique. we don't need to do
								// this for other objects such as CRLs because they are always matched by the issuer.
								if ( (8 & FPKCS11Options) == 8 )
								{
									// The loop repeats until no certificate or key object in any
									// session carries keyID. For example, when one object already
									// has the hash-based ID, a new random ID is generated and the
									// whole scan runs again.
									while ( true )
									{
										bool exists = false;
										int R = ObjectCount - 1;
										int i = 0;
										if ( i <= R )
										{
											R = R + 1;
											do
											{
												byte[] objectKeyID;
												if ( null != get_Objects(i) as SBPKCS11Base.TElPKCS11X509CertificateObject )
												{
													objectKeyID = SBUtils.__Global.CloneArray((get_Objects(i) as SBPKCS11Base.TElPKCS11X509CertificateObject).KeyID);
												}
												else if ( null != get_Objects(i) as SBPKCS11Base.TElPKCS11KeyObject )
												{
													objectKeyID = SBUtils.__Global.CloneArray((get_Objects(i) as SBPKCS11Base.TElPKCS11KeyObject).KeyID);
												}
												else
												{
													objectKeyID = SBUtils.__Global.EmptyArray();
												}
												if ( SBUtils.__Global.CompareContent(objectKeyID, keyID) )
												{
													exists = true;
													break;
												}
												i += 1;
											}
											while ( i != R );
										}
										// if this key id exists already, create another random one
										if ( exists )
										{
											// A new ID is 20 random bytes converted to string
											// form, so its format matches IDs derived from a hash.
											SBUtils.__Global.SetLength(ref keyID, 20);
											SBRandom.__Global.SBRndGenerate(keyID, 0, null != keyID ? ((System.Array)keyID).Length : 0);
											keyID = SBUtils.__Global.BytesOfString(SBUtils.__Global.BinaryToString(keyID));
											continue;
										}
										break;
									}
								}
							}
							else
							{
								keyID = SBUtils.__Global.CloneArray(ID);
							}
							AttrList.Add(SBPKCS11Constants.__Global.CKA_ID, keyID);
							// The same size-then-fill pattern as for keys. The first SaveToBuffer
							// call yields Len and the second writes the encoded certificate.
							SBUtils.__Global.SetLength(ref KeyData, 0);
							int Len = 0;
							Cert.SaveToBuffer(ref KeyData, ref Len);
							SBUtils.__Global.SetLength(ref KeyData, Len);
							Cert.SaveToBuffer(ref KeyData, ref Len);
							AttrList.Add(SBPKCS11Constants.__Global.CKA_VALUE, KeyData);
							// if needed and possible, import the keys before the
							// certificate (required by tokens which operate by
							// importing certs and auto-creating pubkeys)
							if ( ImportOrder == TSBPKCS11CertStorageImportOrder.csioKeyFirst || ImportOrder == TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst )
							{
								// Keys imported before the certificate receive the same label and
								// ID. In csioKeyFirst the private key is sent first, and in
								// csioPublicKeyFirst the public key is sent first.
								if ( CopyPrivateKey && X509Certificate.PrivateKeyExists && X509Certificate.PrivateKeyExtractable )
								{
									// there is a private key - import it too now
									AddAsymmetricKeyPair(SessionIndex, X509Certificate.KeyMaterial, Label, keyID, Exportable, ImportOrder == TSBPKCS11CertStorageImportOrder.csioKeyFirst);
								}
								else
								{
									// Without an extractable private key, the public key is
									// written only when option bit 2 is set.
									if ( (FPKCS11Options & 2) == 2 )
									{
										// there is no private key, but the certificate has
										// the public key - import it
										AddAsymmetricPublicKey(SessionIndex, X509Certificate.KeyMaterial, Label, keyID, Exportable);
									}
								}
							}
							// import the certificate
							int Index = AddObject(SessionIndex, SBPKCS11Base.TSBPKCS11ObjectType.otX509Certificate, true, false, true, AttrList);
							// AddObject returns a flat index across sessions, which get_Objects
							// resolves back to the new certificate object so its handle can be
							// kept.
							uint ObjectHandle = get_Objects(Index).Handle;
							// import the keys after the certificate
							if ( ImportOrder == TSBPKCS11CertStorageImportOrder.csioCertificateFirst )
							{
								// In certificate-first order the keys follow the certificate, with
								// the private key sent first.
								if ( CopyPrivateKey && X509Certificate.PrivateKeyExists && X509Certificate.PrivateKeyExtractable )
								{
									// there is a private key - import it too now
									AddAsymmetricKeyPair(SessionIndex, X509Certificate.KeyMaterial, Label, keyID, Exportable, true);
								}
								else
								{
									if ( (FPKCS11Options & 2) == 2 )
									{
										// there is no private key, but the certificate has
										// the public key - import it
										AddAsymmetricPublicKey(SessionIndex, X509Certificate.KeyMaterial, Label, keyID, Exportable);
									}
								}
							}
							// The new context wraps a clone of the caller's certificate, so the
							// storage's copy is separate from the caller's object.
							TElPKCS11StgCtx Ctx = new TElPKCS11StgCtx();
							try
							{
								Ctx.SlotInfo = Sess.Slot;
								Ctx.Session = Sess;
								Ctx.Handle = ObjectHandle;
								Ctx.Cert = new SBX509.TElX509Certificate(null);
								X509Certificate.Clone(Ctx.Cert, true);
								Ctx.Cert.CryptoProvider = Sess.CryptoProvider;
								Ctx.Cert.BelongsTo = 2;
								Ctx.SetCertStorageName();
								FCtxList.Add(Ctx);
							}
							catch ( System.Exception )
							{
								// The context is freed only when building it fails before it
								// reaches FCtxList. Once added, the list owns it.
								object tempRefParam356 = Ctx;
								SBUtils.__Global.FreeAndNil(ref tempRefParam356);
								Ctx = (TElPKCS11StgCtx)tempRefParam356;
								throw;
							}
							// Reloads the certificate from the token so it carries the token's
							// label, handle and ID, and links the key objects just imported.
							UpdateCertificate(Ctx);
						}
						finally
						{
							// The attribute list is freed whether or not the import succeeds.
							object tempRefParam357 = AttrList;
							SBUtils.__Global.FreeAndNil(ref tempRefParam357);
							AttrList = (SBPKCS11Base.TElPKCS11AttributeList)tempRefParam357;
						}
					}
					finally
					{
						FSharedResource.Done();
					}
				}
			}
			finally
			{
			// The encoded certificate buffer is released on every path, including license and
			// index failures.
			byte[] tempRefParam360 = KeyData;
			SBUtils.__Global.ReleaseArray(ref tempRefParam360);
			KeyData = tempRefParam360;
			}
		}
		
		/// <summary>
		/// Writes key material to the session at SessionIndex and returns the new key context
		/// index. Symmetric keys become one secret key object, and asymmetric keys go through the
		/// key-pair or public-key import.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public int AddKey(int SessionIndex, SBCustomCrypto.TElKeyMaterial KeyMaterial, bool CopyPrivateKey = true, bool Exportable = false, byte[] ID = null, byte[] KeyLabel = null)
		{
			byte[] ConvBuf = null;
			SBUtils.__Global.CheckLicenseKey(5);
			if ( !SBUtils.__Global.SwSPackageIncluded(1) )
			{
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if ( !FOpened )
			{
				throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
			}
			checked
			{
				if ( SessionIndex < 0 || SessionIndex > FSessionList.Count - 1 )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
				}
				SBPKCS11Base.TElPKCS11SessionInfo SessionInfo = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
				SBUtils.__Global.SetLength(ref ConvBuf, 0);
				try
				{
					if ( null != KeyMaterial as SBSymmetricCrypto.TElSymmetricKeyMaterial )
					{
						ConvBuf = SBUtils.__Global.CloneArray((KeyMaterial as SBSymmetricCrypto.TElSymmetricKeyMaterial).Key);
						SBPKCS11Base.TElPKCS11AttributeList AttrList = new SBPKCS11Base.TElPKCS11AttributeList(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
						try
						{
							// The key type value 16 is used as given, and the raw key bytes go
							// into CKA_VALUE.
							AttrList.Add(SBPKCS11Constants.__Global.CKA_KEY_TYPE, 16u);
							AttrList.Add(SBPKCS11Constants.__Global.CKA_VALUE, ConvBuf);
							byte[] tempRefParam7 = KeyLabel;
							if ( (null != tempRefParam7 ? ((System.Array)tempRefParam7).Length : 0) > 0 )
							{
								AttrList.Add(SBPKCS11Constants.__Global.CKA_LABEL, KeyLabel);
							}
							// The index returned is local to the session, which is why
							// SessionInfo[Index] is read instead of get_Objects. The !Exportable
							// argument fills the private flag position.
							int Index = SessionInfo.AddObject(SBPKCS11Base.TSBPKCS11ObjectType.otSecretKey, true, !Exportable, true, AttrList);
							return AddKeyContext(SessionInfo, SessionInfo[Index]);
						}
						finally
						{
							object tempRefParam358 = AttrList;
							SBUtils.__Global.FreeAndNil(ref tempRefParam358);
							AttrList = (SBPKCS11Base.TElPKCS11AttributeList)tempRefParam358;
						}
					}
					else
					{
						if ( null != KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial )
						{
							if ( CopyPrivateKey && (KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey )
							{
								// ImportOrder is compared without AdjustImportOrder, so csioAuto
								// and csioCertificateFirst both import the private key first.
								return AddAsymmetricKeyPair(SessionIndex, KeyMaterial, KeyLabel, ID, Exportable, ImportOrder != TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst);
							}
							else
							{
								// Key material without a secret part, or with CopyPrivateKey
								// false, is written as a public key only.
								return AddAsymmetricPublicKey(SessionIndex, KeyMaterial, KeyLabel, ID, Exportable);
							}
						}
						else
						{
							// Only symmetric and public-key material are supported. Anything else
							// throws.
							throw new SBCustomCertStorage.EElCertStorageError("Unsupported key type");
						}
					}
				}
				finally
				{
					byte[] tempRefParam359 = ConvBuf;
					SBUtils.__Global.ReleaseArray(ref tempRefParam359);
					ConvBuf = tempRefParam359;
				}
			}
		}
		
		/// <summary>
		/// Targets the first session. The range check in the main overload rejects it when no
		/// session is open.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public int AddKey(SBCustomCrypto.TElKeyMaterial KeyMaterial, bool CopyPrivateKey = true, bool Exportable = false, byte[] ID = null, byte[] KeyLabel = null)
		{
			return AddKey(0, KeyMaterial, CopyPrivateKey, Exportable, ID, KeyLabel);
		}
		
		/// <summary>
		/// Does nothing on a closed storage. Otherwise it stops monitoring, closes every session
		/// and unloads the module.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void Close()
		{
			if ( FOpened )
			{
				StopMonitoringThread();
				checked
				{
					try
					{
						if ( FSessionCount > 0 )
						{
							// Session-closing errors go through DefaultExceptionHandler and are
							// rethrown only when it returns true.
							CloseAllSessions(null);
						}
					}
					catch ( System.Exception E )
					{
						if ( SBUtils.__Global.DefaultExceptionHandler(E) )
						{
							throw;
						}
					}
				}
				// The module is unloaded and the storage marked closed even when a session error
				// was swallowed above.
				SBPKCS11Base.__Global.ModuleList.UnloadModule(FModule);
				FModule = null;
				FOpened = false;
			}
		}
		
		/// <summary>
		/// Logs out of and closes every session on SlotInfo, or every session when SlotInfo is
		/// null.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void CloseAllSessions(SBPKCS11Base.TElPKCS11SlotInfo SlotInfo)
		{
			checked
			{
				int i = 0;
				FSharedResource.WaitToWrite();
				try
				{
					while ( true )
					{
						if ( i >= FSessionList.Count )
						{
							break;
						}
						if ( (null == SlotInfo || (null != FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo && (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).Slot == SlotInfo)) )
						{
							try
							{
								SBPKCS11Base.TElPKCS11SessionInfo Session = FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo;
								try
								{
									// A logout failure is filtered, so the session is still closed
									// when the handler swallows the error.
									Session.Logout();
								}
								catch ( System.Exception E )
								{
									if ( SBUtils.__Global.DefaultExceptionHandler(E) )
									{
										throw;
									}
								}
								// CloseSession removes the entry from FSessionList, so i stays put
								// and the next session slides into slot i.
								CloseSession(i);
							}
							catch ( System.Exception E )
							{
								if ( SBUtils.__Global.DefaultExceptionHandler(E) )
								{
									throw;
								}
							}
						}
						else
						{
							i = i + 1;
						}
					}
				}
				finally
				{
					FSharedResource.Done();
				}
			}
		}
		
		/// <summary>
		/// Loads the PKCS#11 module and starts slot monitoring. A second call on an open storage
		/// returns without doing anything.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void Open()
		{
			SBUtils.__Global.CheckLicenseKey(5);
			if ( !SBUtils.__Global.SwSPackageIncluded(1) )
			{
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if ( FOpened )
			{
				return;
			}
			string tempRefParam8 = FDLLName;
			checked
			{
				if ( (null != tempRefParam8 ? tempRefParam8.Length : 0) == 0 )
				{
					throw new SBCustomCertStorage.EElCertStorageError("No PKCS#11 provider DLL has been specified");
				}
				// The random generator is seeded before the module loads.
				SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
				SBPKCS11Base.TSBPKCS11ProcAccess ProcAccess;
				// Option bit 256 forces ppaGetProcAddress. Otherwise access is left at ppaAuto.
				if ( (256 & FPKCS11Options) == 256 )
				{
					ProcAccess = SBPKCS11Base.TSBPKCS11ProcAccess.ppaGetProcAddress;
				}
				else
				{
					ProcAccess = SBPKCS11Base.TSBPKCS11ProcAccess.ppaAuto;
				}
				// Option bits 1, 4, 64 and 512 are passed as separate flags, together with the NSS
				// parameters and the platform sizes.
				FModule = SBPKCS11Base.__Global.ModuleList.LoadModule(FDLLName, ProcAccess, FTrySingleThreadedMode, (1 & FPKCS11Options) == 1, false, (4 & FPKCS11Options) == 4, FNSSParams, (64 & FPKCS11Options) == 64, FPlatformPointerSize, FPlatformLongIntSize, FPlatformAlignment, (512 & FPKCS11Options) == 512);
				// The provider is given the module path in UTF-8 form.
				GetSuitableCryptoProvider().SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_DLL_PATH, SBStrUtils.__Global.StrToUTF8(FDLLName));
				StartMonitoringThread(FSlotEventMonitoringMode);
				// FOpened is set last, so a failure in any earlier step leaves the storage closed.
				FOpened = true;
			}
		}
		
		/// <summary>
		/// Closes the session at SessionIndex and drops its certificate and key contexts.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void CloseSession(int SessionIndex)
		{
			checked
			{
				if ( !FOpened )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
				}
				if ( SessionIndex < 0 || SessionIndex > FSessionList.Count - 1 )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
				}
			}
			FSharedResource.WaitToWrite();
			try
			{
				SBPKCS11Base.TElPKCS11SessionInfo Session = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
				// The consumer is detached and the contexts cleared before the module closes the
				// session, so no context is left pointing at a closed session.
				Session.Slot.RemoveConsumer(FPKCS11Consumer);
				ClearCerts(Session);
				FSessionList.Remove(Session);
				try
				{
					FModule.CloseSession(Session);
				}
				finally
				{
					unchecked
					{
						// The decrement sits in a finally block, so the counter follows the list
						// even when the module's CloseSession throws.
						FSessionCount--;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Same as the index overload, but it rejects a session that is not in this storage's list.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void CloseSession(SBPKCS11Base.TElPKCS11SessionInfo Session)
		{
			checked
			{
				if ( !FOpened )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
				}
				int SessionIndex = FSessionList.IndexOf(Session);
				if ( SessionIndex < 0 )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "The provided PKCS11 session was created by a different storage component");
				}
			}
			FSharedResource.WaitToWrite();
			try
			{
				Session.Slot.RemoveConsumer(FPKCS11Consumer);
				ClearCerts(Session);
				FSessionList.Remove(Session);
				try
				{
					FModule.CloseSession(Session);
				}
				finally
				{
					unchecked
					{
						FSessionCount--;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Opens a session on the slot at SlotIndex and enumerates its objects into contexts.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public SBPKCS11Base.TElPKCS11SessionInfo OpenSession(int SlotIndex, bool ReadOnly)
		{
			if ( !FOpened )
			{
				throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
			}
			// With option bit 4 set, a second session is refused while the module already has one
			// open.
			if ( ((4 & FPKCS11Options) == 4
				 && FModule.SessionCount > 0) )
			{
				throw new SBCustomCertStorage.EElCertStorageError("Only one session allowed");
			}
			// The last argument is true while option bit 16 is clear.
			SBPKCS11Base.TElPKCS11SessionInfo R = FModule.OpenSessionEx(SlotIndex, ReadOnly, FPKCS11Consumer, (FPKCS11Options & 16) == 0);
			if ( R != null )
			{
				R.TokenAccessMode = FTokenAccessMode;
				FSessionList.Add(R);
				unchecked
				{
					FSessionCount++;
				}
				R.Slot.AddConsumer(FPKCS11Consumer);
				// Each session receives its own provider clone bound to its session handle, so key
				// operations run inside that session.
				R.CryptoProvider = GetSuitableCryptoProvider().Clone();
				R.CryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(R.Handle));
			}
			try
			{
				// Enumeration errors pass through DefaultExceptionHandler. The session stays open
				// and is returned even when the error is swallowed.
				RefreshObjectList(FSessionList.IndexOf(R));
			}
			catch ( System.Exception E )
			{
				// ignore the exception because some tokens may not allow object enumeration
				// without login steps
				if ( SBUtils.__Global.DefaultExceptionHandler(E) )
				{
					throw;
				}
			}
			return R;
		}
		
		/// <summary>
		/// Re-reads the objects of one session and rebuilds its certificate and key contexts.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void RefreshObjectList(int SessionIndex)
		{
			checked
			{
				if ( !FOpened )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
				}
				if ( SessionIndex < 0 || SessionIndex > FSessionList.Count - 1 )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
				}
				SBPKCS11Base.TElPKCS11SessionInfo SessionInfo = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
				SessionInfo.ClearObjectInstances();
				// Acquire and release are paired by the finally block, so the session is released
				// even when a refresh fails.
				SessionInfo.AcquireSession();
				try
				{
					SessionInfo.RefreshObjectList();
					RefreshCertificateContexts(SessionInfo);
					// With option bit 4 set, every certificate in the storage, not only this
					// session's, is loaded at once instead of on first access.
					if ( (4 & FPKCS11Options) == 4 )
					{
						// force certificate list update
						int R = Count - 1;
						int i = 0;
						if ( i <= R )
						{
							R = R + 1;
							do
							{
								GetCertificates(i);
								i += 1;
							}
							while ( i != R );
						}
					}
				}
				finally
				{
					SessionInfo.ReleaseSession();
				}
			}
		}
		
		/// <summary>
		/// Replaces this session's contexts with new ones built from its current object list.
		/// Certificates first, keys second.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void RefreshCertificateContexts(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo)
		{
			checked
			{
				int i = 0;
				while ( true )
				{
					if ( i >= FCtxList.Count )
					{
						break;
					}
					// Matching contexts are removed without advancing i, because the list shifts
					// down after each removal.
					if ( (FCtxList[i] as TElPKCS11StgCtx).Session == SessionInfo )
					{
						TElPKCS11StgCtx CertificateContext  = FCtxList[i] as TElPKCS11StgCtx;
						FCtxList.RemoveAt(i);
						object tempRefParam361 = CertificateContext;
						SBUtils.__Global.FreeAndNil(ref tempRefParam361);
						CertificateContext = (TElPKCS11StgCtx)tempRefParam361;
					}
					else
					{
						i = i + 1;
					}
				}
				// Certificates are added as unloaded contexts, so they are read again on first
				// access.
				int R = SessionInfo.ObjectCount - 1;
				i = 0;
				if ( i <= R )
				{
					R = R + 1;
					do
					{
						if ( null != SessionInfo[i] as SBPKCS11Base.TElPKCS11X509CertificateObject )
						{
							AddCertContext(SessionInfo, SessionInfo[i] as SBPKCS11Base.TElPKCS11X509CertificateObject);
						}
						i += 1;
					}
					while ( i != R );
				}
				i = 0;
				while ( true )
				{
					if ( i >= FKeyCtxList.Count )
					{
						break;
					}
					if ( (FKeyCtxList[i] as TElPKCS11StgCtx).Session == SessionInfo )
					{
						TElPKCS11StgCtx KeyContext  = FKeyCtxList[i] as TElPKCS11StgCtx;
						FKeyCtxList.RemoveAt(i);
						object tempRefParam362 = KeyContext;
						SBUtils.__Global.FreeAndNil(ref tempRefParam362);
						KeyContext = (TElPKCS11StgCtx)tempRefParam362;
					}
					else
					{
						i = i + 1;
					}
				}
				R = SessionInfo.ObjectCount - 1;
				i = 0;
				if ( i <= R )
				{
					R = R + 1;
					do
					{
						if ( null != SessionInfo[i] as SBPKCS11Base.TElPKCS11KeyObject )
						{
							try
							{
								// One key that fails is filtered through DefaultExceptionHandler,
								// so later keys are still registered when the error is swallowed.
								AddKeyContext(SessionInfo, SessionInfo[i]);
							}
							catch ( System.Exception E )
							{
								if ( SBUtils.__Global.DefaultExceptionHandler(E) )
								{
									throw;
								}
							}
						}
						i += 1;
					}
					while ( i != R );
				}
			}
		}
		
		/// <summary>
		/// Updates existing contexts in place with the session's current handles, without creating
		/// or freeing contexts.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void UpdateCertificateContexts(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo)
		{
			checked
			{
				int CertificateContextIndex = 0;
				int KeyContextIndex = 0;
				int R = SessionInfo.ObjectCount - 1;
				int i = 0;
				if ( i <= R )
				{
					R = R + 1;
					do
					{
						// Certificate objects are matched to FCtxList entries by position. The nth
						// certificate object updates the nth context, so both lists must be in the
						// same order.
						if ( ( CertificateContextIndex < FCtxList.Count ) && ( null != SessionInfo[i] as SBPKCS11Base.TElPKCS11X509CertificateObject ) )
						{
							bool PrivatePresent = false;
							TElPKCS11StgCtx Ctx = FCtxList[CertificateContextIndex] as TElPKCS11StgCtx;
							Ctx.Handle = SessionInfo[i].Handle;
							byte[] RawCertificate = GetObjectID(Ctx.Session.Handle, Ctx.Handle);
							byte[] Subject = SBPKCS11Base.TElPKCS11Utils.GetObjectAttribute(FModule, Ctx.Session.Handle, Ctx.Handle, SBPKCS11Constants.__Global.CKA_SUBJECT);
							byte[] tempRefParam363 = RawCertificate;
							byte[] tempRefParam364 = Subject;
							if ( ( null != tempRefParam363 ? ((System.Array)tempRefParam363).Length : 0) > 0 || ( null != tempRefParam364 ? ((System.Array)tempRefParam364).Length : 0) > 0 )
							{
								// a certificate must have either subject or ID present
								SBPKCS11Base.TElPKCS11Object KeyObj = Ctx.Session.GetObjectBySubjectOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPrivateKey, Subject, RawCertificate, (32 & FPKCS11Options) == 0, (32 & FPKCS11Options) == 0);
								if ( KeyObj != null )
								{
									Ctx.Cert.KeyMaterial.KeyHandle = KeyObj.Handle;
									Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
									PrivatePresent = true;
									Ctx.PrivKeyHandle = KeyObj.Handle;
									try
									{
										byte[] KeyType = SBPKCS11Base.TElPKCS11Utils.GetObjectAttribute(FModule, Ctx.Session.Handle, Ctx.PrivKeyHandle, SBPKCS11Constants.__Global.CKA_KEY_TYPE);
										byte[] tempRefParam365 = KeyType;
										if ( ( null != tempRefParam365 ? ((System.Array)tempRefParam365).Length : 0) == 4 )
										{
											Ctx.KeyType = unchecked((uint)System.BitConverter.ToInt32(KeyType, 0));
										}
									}
									catch ( SBCustomCertStorage.EElCertStorageError E )
									{
										if ( E.ErrorCode != 106 && E.ErrorCode != 17 )
										{
											throw;
										}
									}
								}
								KeyObj = Ctx.Session.GetObjectBySubjectOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPublicKey, Subject, RawCertificate, (32 & FPKCS11Options) == 0, (32 & FPKCS11Options) == 0);
								if ( KeyObj != null )
								{
									Ctx.PubKeyHandle = KeyObj.Handle;
									if ( !PrivatePresent )
									{
										Ctx.Cert.KeyMaterial.KeyHandle = KeyObj.Handle;
										Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
									}
								}
							}
							// The certificate counter advances only when a certificate object was
							// paired. Once it reaches the list's end, further certificate objects
							// are skipped.
							CertificateContextIndex += 1;
						}
						// Key objects are paired with FKeyCtxList entries by position in the same
						// way, and their crypto key properties are rewritten to the current
						// handles.
						if ( ( KeyContextIndex < FKeyCtxList.Count ) && ( null != SessionInfo[i] as SBPKCS11Base.TElPKCS11KeyObject ) )
						{
							TElPKCS11StgCtx Context  = FKeyCtxList[KeyContextIndex] as TElPKCS11StgCtx;
							SBPKCS11Base.TElPKCS11Object Obj  = SessionInfo[i];
							if ( null != Obj as SBPKCS11Base.TElPKCS11SecretKeyObject )
							{
								Context.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(SessionInfo.Handle));
								Context.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
							}
							else
							{
								if ( null != Obj as SBPKCS11Base.TElPKCS11PublicKeyObject || null != Obj as SBPKCS11Base.TElPKCS11PrivateKeyObject )
								{
									Context.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
									if ( null != Obj as SBPKCS11Base.TElPKCS11PublicKeyObject )
									{
										Context.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
									}
								}
							}
							KeyContextIndex += 1;
						}
						i += 1;
					}
					while ( i != R );
				}
			}
		}
		
		/// <summary>
		/// Deletes the certificate at Index from the token, together with any private and public
		/// key objects linked to it.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override void Remove(int Index)
		{
			checked
			{
				if ( !FOpened )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
				}
				if ( Index < 0 || Index > FCtxList.Count - 1 )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
				}
				FSharedResource.WaitToWrite();
				try
				{
					TElPKCS11StgCtx Ctx = FCtxList[Index] as TElPKCS11StgCtx;
					SBPKCS11Base.TElPKCS11SessionInfo Session = Ctx.Session;
					// The linked key objects are removed before the certificate object. Handles of
					// 0 mean no link and are skipped.
					if ( Ctx.PrivKeyHandle != 0 )
					{
						Session.RemoveObjectByHandle(Ctx.PrivKeyHandle);
					}
					if ( Ctx.PubKeyHandle != 0 )
					{
						Session.RemoveObjectByHandle(Ctx.PubKeyHandle);
					}
					Session.RemoveObjectByHandle(Ctx.Handle);
					FCtxList.Remove(Ctx);
					object tempRefParam366 = Ctx;
					SBUtils.__Global.FreeAndNil(ref tempRefParam366);
					Ctx = (TElPKCS11StgCtx)tempRefParam366;
					FRebuildChains = true;
					// Every remaining certificate is reloaded so its key links are looked up again
					// after the deletions. Reload errors are filtered through
					// DefaultExceptionHandler.
					try
					{
						int i = 0;
						while ( true )
						{
							if ( i >= FCtxList.Count )
							{
								break;
							}
							UpdateCertificate(FCtxList[i] as TElPKCS11StgCtx);
							i = i + 1;
						}
					}
					catch ( System.Exception E )
					{
						if ( SBUtils.__Global.DefaultExceptionHandler(E) )
						{
							throw;
						}
					}
				}
				finally
				{
					FSharedResource.Done();
				}
			}
		}
		
		/// <summary>
		/// Deletes the token objects behind the key context at Index and frees that context. Each
		/// of its three handles is removed only when non-zero.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void RemoveKey(int Index)
		{
			checked
			{
				if ( !FOpened )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
				}
				if ( Index < 0 || Index > FKeyCtxList.Count - 1 )
				{
					throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
				}
				FSharedResource.WaitToWrite();
				try
				{
					TElPKCS11StgCtx Ctx = FKeyCtxList[Index] as TElPKCS11StgCtx;
					SBPKCS11Base.TElPKCS11SessionInfo Session = Ctx.Session;
					if ( Ctx.PrivKeyHandle != 0 )
					{
						Session.RemoveObjectByHandle(Ctx.PrivKeyHandle);
					}
					if ( Ctx.PubKeyHandle != 0 )
					{
						Session.RemoveObjectByHandle(Ctx.PubKeyHandle);
					}
					if ( Ctx.Handle != 0 )
					{
						Session.RemoveObjectByHandle(Ctx.Handle);
					}
					FKeyCtxList.Remove(Ctx);
					object tempRefParam367 = Ctx;
					SBUtils.__Global.FreeAndNil(ref tempRefParam367);
					Ctx = (TElPKCS11StgCtx)tempRefParam367;
				}
				finally
				{
					FSharedResource.Done();
				}
			}
		}
		
		/// <summary>
		/// Creates the object in the first session and returns its flat index.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public int AddObject(SBPKCS11Base.TSBPKCS11ObjectType ObjectType, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
		{
			return AddObject(0, ObjectType, Token, Private, Modifiable, Attributes);
		}
		
		/// <summary>
		/// The result is a flat index: object counts of earlier sessions plus the session-local
		/// index. For example, with an earlier session holding 3 objects and a new object at local
		/// index 5 in session 1, the result is 8.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public int AddObject(int SessionIndex, SBPKCS11Base.TSBPKCS11ObjectType ObjectType, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
		{
			int TotalObjects = 0;
			checked
			{
				int R = SessionIndex - 1;
				int i = 0;
				if ( i <= R )
				{
					R = R + 1;
					do
					{
						TotalObjects += (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
						i += 1;
					}
					while ( i != R );
				}
				SBPKCS11Base.TElPKCS11SessionInfo Session = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
				int ObjectIndex = Session.AddObject(ObjectType, Token, Private, Modifiable, Attributes);
				return TotalObjects + ObjectIndex;
			}
		}
		
		/// <summary>
		/// Removes the object at a flat index, located the same way GetPKCS11Object finds it.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void RemoveObject(int Index)
		{
			if ( Index >= this.ObjectCount )
			{
				throw new SBPKCS11Base.EElPKCS11Error("Index out of bounds");
			}
			checked
			{
				int TotalObjects = 0;
				bool Removed = false;
				int R = FSessionList.Count - 1;
				int i = 0;
				if ( i <= R )
				{
					R = R + 1;
					do
					{
						SBPKCS11Base.TElPKCS11SessionInfo Session = FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo;
						int R2 = Session.ObjectCount - 1;
						int j = 0;
						if ( j <= R2 )
						{
							R2 = R2 + 1;
							do
							{
								if ( TotalObjects == Index )
								{
									if ( null != Session[j] as SBPKCS11Base.TElPKCS11X509CertificateObject )
									{
										// A certificate's context is removed while its handle is
										// still valid, before the object itself is deleted.
										RemoveCertContext(Session, Session[j].Handle);
									}
									Session.RemoveObject(j);
									Removed = true;
									break;
								}
								TotalObjects += 1;
								j += 1;
							}
							while ( j != R2 );
						}
						if ( Removed )
						{
							break;
						}
						i += 1;
					}
					while ( i != R );
				}
			}
		}
		
		/// <summary>
		/// Removes the object by reference, searching every session. It throws when the object is
		/// in none of them.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void RemoveObject(SBPKCS11Base.TElPKCS11Object Obj)
		{
			bool Removed = false;
			checked
			{
				int R = FSessionList.Count - 1;
				int i = 0;
				if ( i <= R )
				{
					R = R + 1;
					do
					{
						SBPKCS11Base.TElPKCS11SessionInfo Session = FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo;
						int R2 = Session.ObjectCount - 1;
						int j = 0;
						if ( j <= R2 )
						{
							R2 = R2 + 1;
							do
							{
								if ( Session[j] == Obj )
								{
									if ( null != Session[j] as SBPKCS11Base.TElPKCS11X509CertificateObject )
									{
										RemoveCertContext(Session, Session[j].Handle);
									}
									Session.RemoveObject(j);
									Removed = true;
									break;
								}
								j += 1;
							}
							while ( j != R2 );
						}
						if ( Removed )
						{
							break;
						}
						i += 1;
					}
					while ( i != R );
				}
			}
			if ( !Removed )
			{
				throw new SBPKCS11Base.EElPKCS11Error("Object not found");
			}
		}
		
		/// <summary>
		/// Always removes flat index 0, because the remaining objects move down after each removal.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void ClearObjects()
		{
			while ( this.ObjectCount > 0 )
			{
				RemoveObject(0);
			}
		}
		
		/// <summary>
		/// Copies the object at a flat index within its own session and returns the copy's flat
		/// index. A copied certificate also gets a new context.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public int CopyObject(int Index, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
		{
			SBPKCS11Base.TElPKCS11Object Obj = get_Objects(Index);
			checked
			{
				SBPKCS11Base.TElPKCS11SessionInfo Session = Obj.Session;
				int NewIndex = Session.CopyObject(Obj, Token, Private, Modifiable, Attributes);
				SBPKCS11Base.TElPKCS11Object NewObj = Session[NewIndex];
				if ( null != NewObj as SBPKCS11Base.TElPKCS11X509CertificateObject )
				{
					AddCertContext(Session, NewObj as SBPKCS11Base.TElPKCS11X509CertificateObject);
				}
				int i = 0;
				int Total = 0;
				// Sums the object counts of the sessions before the copy's session to turn its
				// local index into a flat one.
				while ( i < FSessionList.Count && FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo != Session )
				{
					Total += (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
					i = i + 1;
				}
				return Total + NewIndex;
			}
		}
		
		/// <summary>
		/// Same as the index overload, but starting from the object itself.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public int CopyObject(SBPKCS11Base.TElPKCS11Object Obj, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
		{
			checked
			{
				SBPKCS11Base.TElPKCS11SessionInfo Session = Obj.Session;
				int NewIndex = Session.CopyObject(Obj, Token, Private, Modifiable, Attributes);
				SBPKCS11Base.TElPKCS11Object NewObj = Session[NewIndex];
				if ( null != NewObj as SBPKCS11Base.TElPKCS11X509CertificateObject )
				{
					AddCertContext(Session, NewObj as SBPKCS11Base.TElPKCS11X509CertificateObject);
				}
				int i = 0;
				int Total = 0;
				while ( i < FSessionList.Count && FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo != Session )
				{
					Total += (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
					i = i + 1;
				}
				return Total + NewIndex;
			}
		}
		
		/// <summary>
		/// Returns the token objects behind certificate CertIndex: the certificate, its private key
		/// and its public key. Any that are missing or of another type come back null.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void GetObjects(int CertIndex, ref SBPKCS11Base.TElPKCS11X509CertificateObject CertObject, ref SBPKCS11Base.TElPKCS11PrivateKeyObject PrivKeyObject, ref SBPKCS11Base.TElPKCS11PublicKeyObject PubKeyObject)
		{
			// The certificate is loaded first, so that UpdateCertificate has filled in the key
			// handles and checked CertIndex before the list is read.
			GetCertificates(CertIndex);
			TElPKCS11StgCtx Ctx = FCtxList[CertIndex] as TElPKCS11StgCtx;
			SBPKCS11Base.TElPKCS11Object Obj = Ctx.Session.GetObjectByHandle(Ctx.Handle);
			SBPKCS11Base.TElPKCS11Object PrivObj = Ctx.Session.GetObjectByHandle(Ctx.PrivKeyHandle);
			SBPKCS11Base.TElPKCS11Object PubObj = Ctx.Session.GetObjectByHandle(Ctx.PubKeyHandle);
			if ( null != Obj as SBPKCS11Base.TElPKCS11X509CertificateObject )
			{
				CertObject = Obj as SBPKCS11Base.TElPKCS11X509CertificateObject;
			}
			else
			{
				CertObject = null;
			}
			if ( null != PrivObj as SBPKCS11Base.TElPKCS11PrivateKeyObject )
			{
				PrivKeyObject = PrivObj as SBPKCS11Base.TElPKCS11PrivateKeyObject;
			}
			else
			{
				PrivKeyObject = null;
			}
			if ( null != PubObj as SBPKCS11Base.TElPKCS11PublicKeyObject )
			{
				PubKeyObject = PubObj as SBPKCS11Base.TElPKCS11PublicKeyObject;
			}
			else
			{
				PubKeyObject = null;
			}
		}
		
		/// <summary>
		/// Read-only certificate indexer that shares GetCertificates' open-state and range checks.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Certificates")]
		public new SBX509.TElX509Certificate this[int Index]
		{
			get
			{
				return GetCertificates(Index);
			}
		}
		
		/// <summary>
		/// Key material by key index, with the storage opened.
		/// </summary>
		public new SBCustomCrypto.TElKeyMaterial get_Keys(int Index)
		{
			return GetKeys(Index);
		}
		
		/// <summary>
		/// CKA_ID of a key context, read from its first non-zero handle.
		/// </summary>
		public new byte[] get_KeyIDs(int Index)
		{
			return GetKeyID(Index);
		}
		
		/// <summary>
		/// Writes the same CKA_ID to each non-zero handle of the key context.
		/// </summary>
		public new void set_KeyIDs(int Index, byte[] value)
		{
			SetKeyID(Index, value);
		}
		
		/// <summary>
		/// Session by list position, with no range check of its own.
		/// </summary>
		public new SBPKCS11Base.TElPKCS11SessionInfo get_Session(int Index)
		{
			return GetSession(Index);
		}
		
		/// <summary>
		/// Object by flat index across sessions.
		/// </summary>
		public new SBPKCS11Base.TElPKCS11Object get_Objects(int Index)
		{
			return GetPKCS11Object(Index);
		}
		
		/// <summary>
		/// Number of certificate contexts across all sessions.
		/// </summary>
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
		
		/// <summary>
		/// Number of key contexts across all sessions.
		/// </summary>
		public int KeyCount
		{
			get
			{
				return GetKeyCount();
			}
		}
		
		/// <summary>
		/// Number of raw token objects across all sessions, recomputed on each read.
		/// </summary>
		public int ObjectCount
		{
			get
			{
				return GetObjectCount();
			}
		}
		
		/// <summary>
		/// Number of entries in the session list.
		/// </summary>
		public int SessionCount
		{
			get
			{
				return GetSessionCount();
			}
		}
		
		public byte[] UniqueID
		{
			get
			{
				return FUniqueID;
			}
		}
		
		public SBPKCS11Base.TElPKCS11Module Module
		{
			get
			{
				return FModule;
			}
		}
		
		public bool Opened
		{
			get
			{
				return FOpened;
			}
		}
		
		/// <summary>
		/// Read only when Open loads the module, so a change applies at the next Open.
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
		/// Boolean view of SlotEventMonitoringMode: true selects semStandard and false selects
		/// semNoMonitoring.
		/// </summary>
		public bool MonitorSlotEvents
		{
			get
			{
				return GetMonitorSlotEvents();
			}
			set
			{
				SetMonitorSlotEvents(value);
			}
		}
		
		/// <summary>
		/// Setting a new mode on an open storage restarts the monitoring thread at once.
		/// </summary>
		public SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode SlotEventMonitoringMode
		{
			get
			{
				return FSlotEventMonitoringMode;
			}
			set
			{
				SetSlotEventMonitoringMode(value);
			}
		}
		
		/// <summary>
		/// Passed to each monitoring thread when it is started.
		/// </summary>
		public int SlotEventMonitoringDelay
		{
			get
			{
				return FSlotEventMonitoringDelay;
			}
			set
			{
				FSlotEventMonitoringDelay = value;
			}
		}
		
		/// <summary>
		/// Passed to each monitoring thread when it is started.
		/// </summary>
		public bool SynchronizeGUI
		{
			get
			{
				return FSynchronizeGUI;
			}
			set
			{
				FSynchronizeGUI = value;
			}
		}
		
		/// <summary>
		/// Setting a different name closes an open storage.
		/// </summary>
		public string DLLName
		{
			get
			{
				return FDLLName;
			}
			set
			{
				SetDLLName(value);
			}
		}
		
		/// <summary>
		/// The getter returns the assigned provider, which may be null even though sessions then
		/// use the global PKCS#11 provider.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider;
			}
			set
			{
				SetCryptoProvider(value);
			}
		}
		
		/// <summary>
		/// Read at each use, so bits tested in Open only apply at the next Open.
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
		/// Applied to each session when OpenSession creates it. Sessions already open keep their
		/// mode.
		/// </summary>
		public SBPKCS11Base.TSBPKCS11TokenAccessMode TokenAccessMode
		{
			get
			{
				return FTokenAccessMode;
			}
			set
			{
				FTokenAccessMode = value;
			}
		}
		
		/// <summary>
		/// Consulted by Add through AdjustImportOrder and directly by AddKey.
		/// </summary>
		public TSBPKCS11CertStorageImportOrder ImportOrder
		{
			get
			{
				return FImportOrder;
			}
			set
			{
				FImportOrder = value;
			}
		}
		
		/// <summary>
		/// Created in the constructor and passed to LoadModule in Open. Edit it before calling
		/// Open.
		/// </summary>
		public SBPKCS11Base.TElPKCS11NSSParams NSSParams
		{
			get
			{
				return FNSSParams;
			}
		}
		
		/// <summary>
		/// Passed to LoadModule in Open. The default is the size of IntPtr in the running process.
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
		/// Raised by DoNotification. Handlers can set AbortOperation to make HandleNotification
		/// return 1.
		/// </summary>
		public event SBPKCS11Base.TElPKCSNotifyEvent OnNotification
		{
			add
			{
				FOnNotification = (SBPKCS11Base.TElPKCSNotifyEvent)System.Delegate.Combine(FOnNotification, value);
			}
			remove
			{
				FOnNotification = (SBPKCS11Base.TElPKCSNotifyEvent)System.Delegate.Remove(FOnNotification, value);
			}
		}
		
		/// <summary>
		/// Raised by HandleSlotEvent from the monitoring thread, with a null slot when the ID is
		/// unknown.
		/// </summary>
		public event SBPKCS11Base.TElPKCSSlotEventEvent OnSlotEvent
		{
			add
			{
				FOnSlotEvent = (SBPKCS11Base.TElPKCSSlotEventEvent)System.Delegate.Combine(FOnSlotEvent, value);
			}
			remove
			{
				FOnSlotEvent = (SBPKCS11Base.TElPKCSSlotEventEvent)System.Delegate.Remove(FOnSlotEvent, value);
			}
		}
		
		/// <summary>
		/// Returns the shared descriptor that can create instances of this storage type.
		/// </summary>
		public override SBCustomCertStorage.TElCustomCertStorage.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
	
		#region Nested type: MetaClass
		
		/// <summary>
		/// Singleton descriptor: ActualType reports this storage type, and the two new methods
		/// construct instances with or without an owner component.
		/// </summary>
		public new class MetaClass : SBCustomCertStorage.TElCustomCertStorage.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElPKCS11CertStorage);
				}
			}

			public object @new(System.ComponentModel.Component Owner)
			{
				return new TElPKCS11CertStorage(Owner);
			}
			
			public object @new()
			{
				return new TElPKCS11CertStorage();
			}
		}

		#endregion
	}
}
