/*
 * Holds per-object state for a certificate storage backed by PKCS#11 tokens and passes the token's
 * session events on to that storage. TElPKCS11StgCtx ties a certificate, a key or both to their
 * slot, session and object handles, owns the certificate and key material it holds, and builds the
 * certificate's storage name. TElPKCS11ConsumerCertStorage receives rescan, update,
 * session-closing and notification calls and forwards them to its owning TElPKCS11CertStorage.
 */
using SBConstants;
using SBUtils;
using SBX509;
using SBX509Ext;
using SBCustomCertStorage;
using SBPKCS12;
using SBPublicKeyCrypto;

using SBPKCS11Base;

namespace SBPKCS11CertStorage
{
	/// <summary>
	/// Says whether a context holds a certificate, a key or both; new contexts start as
	/// sctCertificate.
	/// </summary>
	public enum TSBPKCS11StgCtxType { sctCertificate, sctKey, sctBoth }
	
    [System.Runtime.InteropServices.ComVisible(true)]
	public class TElPKCS11StgCtx : TSBDisposableBase
	{
		protected internal TElPKCS11SlotInfo SlotInfo;
		protected internal TElPKCS11SessionInfo Session;
		protected internal uint Handle;
		protected internal uint PrivKeyHandle;
		protected internal uint PubKeyHandle;
		protected internal uint KeyType;
		protected internal TElX509Certificate Cert;
		protected internal SBCustomCrypto.TElKeyMaterial Key;
		protected internal string Hash;
		
		
		
		protected internal TElPKCS11CertificateObject FCertObject;
		protected internal TElPKCS11PrivateKeyObject FKeyObject;
		protected internal TSBPKCS11StgCtxType FCtxType;
		protected internal string FObjectLabel;
		protected internal byte[] FID;
		public TElPKCS11StgCtx()
		{
			FCtxType = TSBPKCS11StgCtxType.sctCertificate;
			Cert = null;
			Key = null;
			PrivKeyHandle = 0;
			Handle = 0;
			PubKeyHandle = 0;
			FObjectLabel = "";
			FID = SBUtils.__Global.EmptyArray();
		}
		/// <summary>
		/// Frees Cert and Key, which the context owns, but only clears its references to the slot,
		/// session and PKCS#11 objects.
		/// </summary>
		public override void Destroy()
		{
			object instance;
			instance = Cert;
			SBUtils.__Global.FreeAndNil(ref instance);
			Cert = (TElX509Certificate)(instance);
			instance = Key;
			SBUtils.__Global.FreeAndNil(ref instance);
			Key = (SBCustomCrypto.TElKeyMaterial)(instance);
			SlotInfo = null;
			Session = null;
			FCertObject = null;
			FKeyObject = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Sets Cert.StorageName to CRLF-separated parts: the PKCS#11 tag, token serial, SHA-1 hash
		/// string, slot ID, module ID and consumer ID, with a final CRLF. It also keeps the hash
		/// string in Hash. SlotInfo and Session must be set whenever Cert is present; with no
		/// certificate, nothing changes.
		/// </summary>
		public void SetCertStorageName()
		{
			byte[] p = null;
			if (Cert != null)
			{
				string s = "PKCS#11\x0D\x0A";
				s += SlotInfo.TokenSerial + "\x0D\x0A";
				{
					SBTypes.TMessageDigest160 digest = Cert.GetHashSHA1();
					
					p = SBUtils.__Global.DigestToByteArray160(digest);
				}
				string hash = SBUtils.__Global.BinaryToString(p);
				s += hash;
				Hash = hash;
				s = s + "\x0D\x0A" + SBStrUtils.__Global.IntToStr((long)SlotInfo.SlotID);
				s = s + "\x0D\x0A" + SBUtils.__Global.BinaryToString(SlotInfo.Module.UniqueID);
				s = s + "\x0D\x0A" + SBUtils.__Global.BinaryToString(Session.Consumer.UniqueID);
				s += "\x0D\x0A";
				Cert.StorageName = s;
			}
			SBUtils.__Global.ReleaseArray(ref p);
		}
	}


    [System.Runtime.InteropServices.ComVisible(true)]
	public class TElPKCS11ConsumerCertStorage : TElPKCS11Consumer
	{
		protected internal TElPKCS11CertStorage FOwner;
		
		[System.Security.SecuritySafeCritical]
		protected internal override void RescanContents(TElPKCS11SessionInfo Session)
		{
			Session.ClearObjectInstances();
			Session.RefreshObjectList();
			TElPKCS11CertStorage storage = FOwner as TElPKCS11CertStorage;
			storage.RefreshCertificateContexts(Session);
			// When bit value 4 is set in PKCS11Options, each certificate is fetched once by index.
			// With Count 3, upper becomes 3 and indexes 0, 1 and 2 are visited; Count 0 skips the
			// loop.
			if((4 & ((TElPKCS11CertStorage)(FOwner)).PKCS11Options) == 4)
			{
				int upper = FOwner.Count-1;
				int index = 0;
				if(index<=upper)
				{
					upper++;
					do
					{
						FOwner.GetCertificates(index);
						index = index+1;
					} while(index!=upper);
				}
			}
		}
	
		[System.Security.SecuritySafeCritical]
		protected internal override void UpdateContents(TElPKCS11SessionInfo Session)
		{
			// Unlike RescanContents, this updates the object list in place without clearing the
			// cached instances first.
			Session.UpdateObjectList();
			TElPKCS11CertStorage storage = FOwner as TElPKCS11CertStorage;
			storage.UpdateCertificateContexts(Session);
			if((4 & ((TElPKCS11CertStorage)(FOwner)).PKCS11Options) == 4)
			{
				int upper = FOwner.Count-1;
				int index = 0;
				if(index<=upper)
				{
					upper++;
					do
					{
						FOwner.GetCertificates(index);
						index = index+1;
					} while(index!=upper);
				}
			}
		}
	
		[System.Security.SecuritySafeCritical]
		protected internal override void CloseAllSessions(TElPKCS11SlotInfo Slot)
		{
			FOwner.CloseAllSessions(Slot);
		}
	
		[System.Security.SecuritySafeCritical]
		protected internal override uint HandleNotification(uint hSession, uint aEvent)
		{
			return FOwner.HandleNotification(hSession, aEvent);
		}
	
		[System.Security.SecuritySafeCritical]
		protected internal override byte[] GetUniqueID()
		{
			return FOwner.UniqueID;
		}
	}
}
