/*
 * Exposes the objects of the provider's current PKCS#11 session as one unnamed key container,
 * through which keys, X.509 certificates and data objects are added, generated, listed and removed
 * by handle strings. Open has to run first, with an empty ID and the default or instant mode,
 * because nearly every operation starts with CheckOpened, and Close undoes it. Most operations
 * fetch the module and session from the owning TElPKCS11CryptoProvider through its session handle
 * and throw when either is missing. Listing runs through ConditionallyListObjects, which refreshes
 * the session's object list and filters it with KeyObjectConditionFunc or
 * NonKeyObjectConditionFunc. Adding either builds a PKCS#11 attribute list handed to the session,
 * or builds a parameter set that is imported into a fresh provider key; either way the new
 * object's handle comes back as a string.
 */
using System;
using System.IO;
using System.Collections;

using SBSharedResource;
using SBStringList;
using SBCryptoProv;
using SBPKCS11Base;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;

namespace SBCryptoProvPKCS11
{

  [System.Runtime.InteropServices.ComVisible(true)]
  public partial class TElPKCS11CryptoKeyContainer : TElCustomCryptoKeyContainer
  {
    
    /// <summary>
    /// Set by Open and cleared by Close. CheckOpened throws unless it is true, and that check
    /// guards nearly every operation here.
    /// </summary>
    protected internal bool FOpened;
    
    /// <summary>
    /// Read-only flag taken from Open and reported by GetIsReadOnly.
    /// </summary>
    protected internal bool FReadOnly;
    
    /// <summary>
    /// Reader/writer resource owned by this container: created in the constructor, freed in
    /// Destroy, and taken exclusively by Lock until Unlock.
    /// </summary>
    protected internal TElSharedResource FLock;
    
    /// <summary>
    /// Always reports the container as persistent, whatever Open was given.
    /// </summary>
    protected internal override bool GetIsPersistent() 	{
      bool result = false;
      result = true;
      return result;
    }
    
    protected internal override bool GetIsReadOnly() 	{
      bool result = false;
      result = FReadOnly;
      return result;
    }
    
    /// <summary>
    /// Always reports instant access. Open also accepts kcamDefault, but the reported mode stays
    /// kcamInstant.
    /// </summary>
    protected internal override TSBKeyContainerAccessMode GetAccessMode() 	{
      TSBKeyContainerAccessMode result = new TSBKeyContainerAccessMode();
      result = TSBKeyContainerAccessMode.kcamInstant;
      return result;
    }
    
    /// <summary>
    /// The container has no ID because it is the single unnamed container of the session, which is
    /// why Open rejects any non-empty ID.
    /// </summary>
    protected internal override string GetID() 	{
      string result = "";
      result = "";
      return result;
    }
    
    /// <summary>
    /// Only the one implicit container exists, so creating a new one always throws.
    /// </summary>
    protected internal override void CreateNew(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null) 	{
      throw new EElPKCS11CryptoProviderError(88066, "Feature not available");
    }
    
    /// <summary>
    /// Any non-empty ID is treated as not found, while null and "" both open the single container.
    /// Only the default and instant access modes pass; any other mode throws before the state
    /// changes. A second Open without Close is not rejected and only overwrites the read-only flag.
    /// </summary>
    protected internal override void Open(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null) 	{
      if ((ID != null) && (ID.Length != 0)) throw new EElPKCS11CryptoProviderError(88114, "Key container not found");
      switch (AccessMode) {
        case TSBKeyContainerAccessMode.kcamDefault: 
        case TSBKeyContainerAccessMode.kcamInstant: 
          break;
        default: 
          throw new EElPKCS11CryptoProviderError(88115, "Unsupported key container access mode");
        }
      FOpened = true;
      FReadOnly = ReadOnly;
      return ;
    }
    
    /// <summary>
    /// Closing a container that is already closed throws from CheckOpened instead of doing nothing.
    /// </summary>
    protected internal override void Close(TElCPParameters Params = null) 	{
      CheckOpened();
      FOpened = false;
      return ;
    }
    
    /// <summary>
    /// Deleting the container is never supported.
    /// </summary>
    protected internal override void Delete(TElCPParameters Params = null) 	{
      throw new EElPKCS11CryptoProviderError(88066, "Feature not available");
    }
    
    /// <summary>
    /// Walks every object the session reports, counts those ConditionFunc accepts and writes their
    /// handles into HandleList as strings. StartIndex and MaxCount page over the matches, not over
    /// all objects. With StartIndex 2, MaxCount 3 and seven matches, matches 0 and 1 are skipped,
    /// matches 2 to 4 are added, and 3 is returned. A negative MaxCount means no limit. Handles are
    /// appended to HandleList, which is not cleared first; with a null HandleList only the count is
    /// returned. A null ConditionFunc matches nothing.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal int ConditionallyListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, 
  int StartIndex, int MaxCount, TSBPKCS11ConditionalListFunc ConditionFunc, TElCPParameters Params = null) 	{
      int result = 0;
      System.Collections.ArrayList objs = new System.Collections.ArrayList();
      int i = 0;
      int listed = 0;
      long handle = 0;
      TElPKCS11Object obj = null;
      CheckOpened();
      // The session is looked up by the provider's current session handle, and a missing session
      // throws before any object is fetched.
      TElPKCS11SessionInfo SessionInfo = ((FCryptoProvider as TElPKCS11CryptoProvider).FModule.GetSessionByHandle((FCryptoProvider as TElPKCS11CryptoProvider).FSessionHandle));
      if (SessionInfo == null) throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
      try {
        // Fills objs with object wrappers for the session's objects. They are owned here and freed
        // in the outer finally, even if filtering throws.
        SessionInfo.RefreshObjectList(objs);
        result = 0;
        listed = 0;
        // A non-empty association handle is parsed as a 64-bit value and narrowed to 32 bits for
        // AcquireObject. A null or empty string means no association filter.
        if ((AssociatedWithHandle != null) && (AssociatedWithHandle.Length > 0)) {
          handle = (long)(GetInt64PropFromString(AssociatedWithHandle, 0L));
          obj = SessionInfo.AcquireObject((uint)(handle));
        }
        else {
          obj = null;
        }
        try {
          // The loop does not stop once MaxCount is reached; later matches only advance listed.
          for (i = 0; i <= (objs.Count - 1); i++) {
            if ((ConditionFunc != null) && ConditionFunc(this, objs[i] as TElPKCS11Object, ObjectType, obj, null, Params)) {
              // listed counts every match and so is the match index compared with StartIndex,
              // while result counts only the matches actually taken.
              if ((listed >= StartIndex) && ((!(MaxCount >= 0)) || (result < MaxCount))) {
                if (HandleList != null) HandleList.Add(GetStringFromInt64((long)(ulong)((objs[i] as TElPKCS11Object).Handle)));
                result++;
              }
              listed++;
            }
          }
        }
        finally {
          // Runs whether or not an association handle was given, so ReleaseObject receives null
          // when none was acquired.
          SessionInfo.ReleaseObject(ref obj);
        }
      }
      finally {
        // Frees each wrapper and then empties the list.
        for (i = 0; i <= (objs.Count - 1); i++) (objs[i] as TElPKCS11Object).Free();
        objs.Clear();
      }
      return result;
    }
    
    /// <summary>
    /// Filter used by ListKeys. A non-empty ObjType rejects every object, because ListKeys always
    /// passes an empty type. Otherwise only key objects pass, followed by optional filters from
    /// Pars: a non-empty ID must equal KeyID, and for public and private keys a non-empty subject
    /// must equal Subject, while secret keys skip the subject test. With an associated object, the
    /// same handle always matches. A public or private key matches when its KeyID equals that of
    /// the associated public key, private key or certificate. Every other case fails, including a
    /// secret key with a different handle.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal bool KeyObjectConditionFunc(object Sender, TElPKCS11Object Obj, byte[] ObjType, 
  TElPKCS11Object AssociatedWithObj, object Data, TElCPParameters Pars) 	{
      bool result = false;
      if ((ObjType != null) && (((Array)(ObjType)).Length > 0)) result = false;
      else {
        result = Obj is TElPKCS11KeyObject;
        if ((result) && (Pars != null)) {
          // An absent parameter comes back as the empty default, and an empty buffer means that no
          // filter applies, not that only empty IDs match.
          byte[] Buf = GetBufferTypeParameter(Pars, (byte[])(SB_KEYPROP_ID), new byte[0]);
          if ((Buf != null) && (((Array)(Buf)).Length > 0)) result = SBUtils.__Global.CompareContent((Obj as TElPKCS11KeyObject).KeyID, Buf);
          if (((result) && ((Obj is TElPKCS11PublicKeyObject) || (Obj is TElPKCS11PrivateKeyObject))) && (result)) {
            Buf = GetBufferTypeParameter(Pars, (byte[])(SB_KEYPROP_SUBJECT), new byte[0]);
            if ((Buf != null) && (((Array)(Buf)).Length > 0)) {
              if (Obj is TElPKCS11PublicKeyObject) result = SBUtils.__Global.CompareContent((Obj as TElPKCS11PublicKeyObject).Subject, Buf);
              else 
              if (Obj is TElPKCS11PrivateKeyObject) result = SBUtils.__Global.CompareContent((Obj as TElPKCS11PrivateKeyObject).Subject, Buf);
            }
          }
        }
        if (((result) && (AssociatedWithObj != null)) && (result)) {
          if (Obj.Handle == AssociatedWithObj.Handle) result = true;
          else 
          if ((Obj is TElPKCS11PublicKeyObject) || (Obj is TElPKCS11PrivateKeyObject)) {
            if ((AssociatedWithObj is TElPKCS11PublicKeyObject) || (AssociatedWithObj is TElPKCS11PrivateKeyObject)) result = SBUtils.__Global.CompareContent((Obj as TElPKCS11KeyObject).KeyID, (AssociatedWithObj as TElPKCS11KeyObject).KeyID);
            else 
            if (AssociatedWithObj is TElPKCS11X509CertificateObject) result = SBUtils.__Global.CompareContent((Obj as TElPKCS11KeyObject).KeyID, (AssociatedWithObj as TElPKCS11X509CertificateObject).KeyID);
            else result = false;
          }
          else result = false;
        }
      }
      return result;
    }
    
    /// <summary>
    /// Filter used by ListObjects, which never lets a key object through. A non-empty ObjType
    /// narrows the result to certificates or to data objects; any other type value rejects
    /// everything, and an empty type lets both kinds through. With an associated object, the same
    /// handle always matches. A certificate matches an associated key or certificate when their
    /// KeyIDs are equal, and it matches any other kind of associated object outright. A data object
    /// with a different handle never matches.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal bool NonKeyObjectConditionFunc(object Sender, TElPKCS11Object Obj, byte[] ObjType, 
  TElPKCS11Object AssociatedWithObj, object Data, TElCPParameters Pars) 	{
      bool result = false;
      result = !(Obj is TElPKCS11KeyObject);
      if ((result) && (ObjType != null) && (((Array)(ObjType)).Length > 0)) {
        if (SBUtils.__Global.CompareContent(ObjType, SB_OBJTYPE_X509CERTIFICATE)) result = Obj is TElPKCS11X509CertificateObject;
        else 
        if (SBUtils.__Global.CompareContent(ObjType, SB_OBJTYPE_DATA)) result = Obj is TElPKCS11DataObject;
        else result = false;
      }
      // Pars filters only certificates: the ID, subject and issuer are checked in that order, each
      // only if the previous check passed, and each is skipped when its buffer is empty. Data
      // objects are not filtered by Pars.
      if ((((result) && (Obj is TElPKCS11X509CertificateObject)) && (Pars != null)) && (result)) {
        byte[] Buf = GetBufferTypeParameter(Pars, (byte[])(SB_KEYPROP_ID), new byte[0]);
        if ((Buf != null) && (((Array)(Buf)).Length > 0)) result = SBUtils.__Global.CompareContent((Obj as TElPKCS11X509CertificateObject).KeyID, Buf);
        if (result) {
          Buf = GetBufferTypeParameter(Pars, (byte[])(SB_KEYPROP_SUBJECT), new byte[0]);
          if ((Buf != null) && (((Array)(Buf)).Length > 0)) result = SBUtils.__Global.CompareContent((Obj as TElPKCS11X509CertificateObject).Subject, Buf);
          if (result) {
            Buf = GetBufferTypeParameter(Pars, (byte[])(SB_KEYPROP_ISSUER), new byte[0]);
            if ((Buf != null) && (((Array)(Buf)).Length > 0)) result = SBUtils.__Global.CompareContent((Obj as TElPKCS11X509CertificateObject).Issuer, Buf);
          }
        }
      }
      if (((result) && (AssociatedWithObj != null)) && (result)) {
        if (Obj.Handle == AssociatedWithObj.Handle) result = true;
        else 
        if (Obj is TElPKCS11X509CertificateObject) {
          if ((AssociatedWithObj is TElPKCS11PublicKeyObject) || (AssociatedWithObj is TElPKCS11PrivateKeyObject)) result = SBUtils.__Global.CompareContent((Obj as TElPKCS11X509CertificateObject).KeyID, (AssociatedWithObj as TElPKCS11KeyObject).KeyID);
          else 
          if (AssociatedWithObj is TElPKCS11X509CertificateObject) result = SBUtils.__Global.CompareContent((Obj as TElPKCS11X509CertificateObject).KeyID, (AssociatedWithObj as TElPKCS11X509CertificateObject).KeyID);
          else result = true;
        }
        else result = false;
      }
      return result;
    }
    
    /// <summary>
    /// Guard at the top of nearly every operation. It throws when Open has not been called or when
    /// Close has run since.
    /// </summary>
    protected internal void CheckOpened() 	{
      if (!(FOpened)) throw new EElPKCS11CryptoProviderError(88116, "Container not opened");
      return ;
    }
    
    /// <summary>
    /// Stores Key's raw value in the session as a secret-key object and returns the new object's
    /// handle as a string. The attribute list is built for the module's platform alignment, pointer
    /// size and long size. It always carries a fixed key-type attribute and the value, and it gets
    /// a label and a subject when Params has them. The result stays null if AddObject produces no
    /// object.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal string AddSymmetricKey(TElCustomCryptoKey Key, TElCPParameters Params) 	{
      string result = null;
      TElPKCS11Object obj = null;
      CheckOpened();
      TElPKCS11CryptoProvider Provider = (FCryptoProvider as TElPKCS11CryptoProvider);
      TElPKCS11Module Module = Provider.FModule;
      if (Module == null) throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
      TElPKCS11SessionInfo SessionInfo = Module.GetSessionByHandle(Provider.FSessionHandle);
      if (SessionInfo == null) throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
      // Copies the key value, so the attribute list holds its own buffer apart from Key.
      byte[] SymmetricKeyValue = SBUtils.__Global.CloneArray(Key.Value);
      TElPKCS11AttributeList AttrList = new TElPKCS11AttributeList(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize);
      try {
        AttrList.Add(256u, 16u);
        AttrList.Add(17u, (byte[])(SymmetricKeyValue));
        if (Params != null) {
          // The PKCS#11-specific label wins, and the generic label is read only when it is missing
          // or empty. The subject below follows the same order.
          byte[] Value = (byte[])(Params.GetFirstValueByOID((byte[])(SB_KEYPROP_PKCS11_LABEL)));
          if ((Value == null) || (((Array)(Value)).Length == 0)) Value = Params.GetFirstValueByOID((byte[])(SB_KEYPROP_LABEL));
          if ((Value != null) && (((Array)(Value)).Length > 0)) AttrList.Add(3u, Value);
          Value = (byte[])(Params.GetFirstValueByOID((byte[])(SB_KEYPROP_PKCS11_SUBJECT)));
          if ((Value == null) || (((Array)(Value)).Length == 0)) Value = Params.GetFirstValueByOID((byte[])(SB_KEYPROP_SUBJECT));
          if ((Value != null) && (((Array)(Value)).Length > 0)) AttrList.Add(257u, Value);
        }
        // The provider's OnAttributesPrepared handler sees the finished list just before creation
        // and may change it.
        if (Provider.FOnAttributesPrepared != null) Provider.FOnAttributesPrepared(this, Key, TSBPKCS11CryptoObjectOperation.pcooCreateSecretKey, AttrList, null);
        // Object creation runs inside the provider's critical section; LeaveCS in the finally
        // releases it even if AddObject throws.
        Provider.EnterCS();
        try {
          SessionInfo.AddObject(TSBPKCS11ObjectType.otSecretKey, true, true, true, AttrList, ref obj);
          if (obj != null) {
            try {
              result = GetStringFromInt64((long)(ulong)(obj.Handle));
            }
            finally {
              // The acquired wrapper is released once its handle has been turned into the result
              // string.
              SessionInfo.ReleaseObject(ref obj);
            }
          }
        }
        finally {
          Provider.LeaveCS();
        }
      }
      finally {
        // FreeAndNil takes an object by ref, hence the round trip through a local. This also runs
        // when creation fails.
        object AttrListObj = AttrList;
        SBUtils.__Global.FreeAndNil(ref AttrListObj);
        AttrList = (TElPKCS11AttributeList)AttrListObj;
      }
      return result;
    }
    
    /// <summary>
    /// Imports a key pair. It builds a parameter set, exports PrivKey's secret material and imports
    /// it into a fresh provider key of the same algorithm; the handles that key then reports become
    /// PubKeyHandle and PrivKeyHandle. PrivKey is required, but PubKey may be null, because boh
    /// falls back to PrivKey for domain parameters. Both handles are reset to "" first, so a zero
    /// handle leaves its string empty.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal void AddPublicKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, 
  ref string PrivKeyHandle, TElCPParameters Params) 	{
      byte[] Arr1 = null;
      byte[] Arr2 = null;
      byte[] Arr3 = null;
      byte[] ObjHandle = null;
      byte[] HandleBuf = null;
      CheckOpened();
      PubKeyHandle = "";
      PrivKeyHandle = "";
      TElPKCS11CryptoProvider Provider = (FCryptoProvider as TElPKCS11CryptoProvider);
      TElPKCS11Module Module = Provider.FModule;
      if (Module == null) throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
      TElPKCS11SessionInfo SessionInfo = Module.GetSessionByHandle(Provider.FSessionHandle);
      if (SessionInfo == null) throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
      if (PrivKey == null) throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
      TElCPParameters KeyPars = new TElCPParameters();
      try {
        // Persistent and private are always on; whether a separate public object is created
        // follows the provider option CreatePublicKeyObjects.
        KeyPars.Add((byte[])(SB_KEYPROP_PKCS11_PERSISTENT), GetBufferFromBool(true), 0);
        KeyPars.Add((byte[])(SB_KEYPROP_PKCS11_PRIVATE), GetBufferFromBool(true), 0);
        KeyPars.Add((byte[])(SB_KEYPROP_PKCS11_CREATE_PUBLIC), GetBufferFromBool((Provider.Options as TElPKCS11CryptoProviderOptions).CreatePublicKeyObjects), 0);
        if (Params != null) {
          // ID lookup order is the PKCS#11 ID, then the generic ID, then a generated one when
          // AutoGenerateKeyIDs is set, and the winner is stored under the generic ID property.
          // Without Params this whole block is skipped, so no ID is generated even with that
          // option on.
          ObjHandle = (byte[])(Params.GetFirstValueByOID((byte[])(SB_KEYPROP_PKCS11_ID)));
          if ((ObjHandle == null) || (((Array)(ObjHandle)).Length == 0)) ObjHandle = Params.GetFirstValueByOID((byte[])(SB_KEYPROP_ID));
          if (((ObjHandle == null) || (((Array)(ObjHandle)).Length == 0)) && (Provider.Options.AutoGenerateKeyIDs)) ObjHandle = (byte[])(Provider.GenerateKeyID());
          if ((ObjHandle != null) && (((Array)(ObjHandle)).Length > 0)) KeyPars.Add((byte[])(SB_KEYPROP_ID), ObjHandle, 0);
          ObjHandle = Params.GetFirstValueByOID((byte[])(SB_KEYPROP_LABEL));
          if ((ObjHandle != null) && (((Array)(ObjHandle)).Length > 0)) KeyPars.Add((byte[])(SB_KEYPROP_LABEL), ObjHandle, 0);
          ObjHandle = Params.GetFirstValueByOID((byte[])(SB_KEYPROP_SUBJECT));
          if ((ObjHandle != null) && (((Array)(ObjHandle)).Length > 0)) KeyPars.Add((byte[])(SB_KEYPROP_SUBJECT), ObjHandle, 0);
          ObjHandle = Params.GetFirstValueByOID((byte[])(SB_KEYPROP_PKCS11_SENSITIVE));
          if ((ObjHandle != null) && (((Array)(ObjHandle)).Length > 0)) KeyPars.Add((byte[])(SB_KEYPROP_PKCS11_SENSITIVE), ObjHandle, 0);
        }
        // Domain parameters are copied per algorithm code: code 29703 takes DH P and G, while
        // codes 29701, 29702 and 29705 take the EC curve. Other codes add none. Values come from
        // PubKey first and from PrivKey when PubKey lacks them.
        switch (PrivKey.Algorithm) {
          case 29703: 
            Arr1 = (byte[])(SBUtils.__Global.CloneArray((byte[])(boh(PubKey, PrivKey, (byte[])(SB_KEYPROP_DH_P)))));
            Arr2 = (byte[])(SBUtils.__Global.CloneArray((byte[])(boh(PubKey, PrivKey, (byte[])(SB_KEYPROP_DH_G)))));
            KeyPars.Add((byte[])(SB_KEYPROP_DH_P), Arr1, 0);
            KeyPars.Add((byte[])(SB_KEYPROP_DH_G), Arr2, 0);
            break;
          case 29701: 
          case 29702: 
          case 29705: 
            Arr1 = SBUtils.__Global.CloneArray(boh(PubKey, PrivKey, (byte[])(SB_KEYPROP_EC_CURVE)));
            KeyPars.Add((byte[])(SB_KEYPROP_EC_CURVE), Arr1, 0);
            break;
          }
        // The first export runs with a null buffer so that inLen reports the size needed. The
        // buffer is then sized, filled by the second call and trimmed to the length actually
        // written.
        int inLen = 0;
        PrivKey.ExportSecret(ref Arr3, 0, ref inLen, null);
        SBUtils.__Global.SetLength(ref Arr3, inLen);
        PrivKey.ExportSecret(ref Arr3, 0, ref inLen, null);
        SBUtils.__Global.SetLength(ref Arr3, inLen);
        // A new provider key of the same algorithm receives the secret together with KeyPars, and
        // the session handles are read back from its properties, not from PrivKey.
        TElCustomCryptoKey KeyObj = Provider.CreateKey(PrivKey.Algorithm, 0, (TElCPParameters)null);
        try {
          KeyObj.ImportSecret(Arr3, 0, inLen, KeyPars);
          HandleBuf = KeyObj.GetKeyProp((byte[])(SB_KEYPROP_PKCS11_KEY_HANDLE), new byte[0]);
          // The handle property is read as a 64-bit value and narrowed to 32 bits. Zero is taken
          // to mean that no such object exists, and the string then stays empty.
          UInt32 Handle = (UInt32)(GetInt64PropFromBuffer(HandleBuf, 0));
          if (Handle != 0) PrivKeyHandle = GetStringFromInt64((long)(Handle));
          HandleBuf = KeyObj.GetKeyProp((byte[])(SB_KEYPROP_PKCS11_PUBKEY_HANDLE), new byte[0]);
          Handle = (UInt32)(GetInt64PropFromBuffer(HandleBuf, 0));
          if (Handle != 0) PubKeyHandle = GetStringFromInt64((long)(Handle));
        }
        finally {
          // The temporary key is released through the provider even when the import throws; the
          // exported secret and the other buffers are released in the outer finally.
          Provider.ReleaseKey(ref KeyObj);
        }
      }
      finally {
        object Obj = KeyPars;
        SBUtils.__Global.FreeAndNil(ref Obj);
        KeyPars = (TElCPParameters)Obj;
        SBUtils.__Global.ReleaseArrays(ref HandleBuf, ref Arr3, ref Arr1, ref Arr2);
      }
      return ;
    }
    
    /// <summary>
    /// Imports a public key on its own. Its exported public blob goes into a fresh provider key of
    /// the same algorithm, together with a persistent flag, ID, label, subject and domain
    /// parameters. The result is the key handle when non-zero, else the public-key handle, else "".
    /// Unlike AddPublicKeyPair, no private, sensitive or create-public flags are set.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal string AddPublicKey(TElCustomCryptoKey Key, TElCPParameters Params) 	{
      byte[] Arr1 = null;
      byte[] Arr2 = null;
      byte[] Arr3 = null;
      byte[] Arr4 = null;
      byte[] ObjHandle = null;
      byte[] HandleBuf = null;
      CheckOpened();
      TElPKCS11CryptoProvider Provider = (FCryptoProvider as TElPKCS11CryptoProvider);
      TElPKCS11Module Module = Provider.FModule;
      if (Module == null) throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
      TElPKCS11SessionInfo SessionInfo = Module.GetSessionByHandle(Provider.FSessionHandle);
      if (SessionInfo == null) throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
      TElCPParameters KeyPars = new TElCPParameters();
      try {
        KeyPars.Add((byte[])(SB_KEYPROP_PKCS11_PERSISTENT), GetBufferFromBool(true), 0);
        if (Params != null) {
          ObjHandle = (byte[])(Params.GetFirstValueByOID((byte[])(SB_KEYPROP_PKCS11_ID)));
          if ((ObjHandle == null) || (((Array)(ObjHandle)).Length == 0)) ObjHandle = Params.GetFirstValueByOID((byte[])(SB_KEYPROP_ID));
          if (((ObjHandle == null) || (((Array)(ObjHandle)).Length == 0)) && (Provider.Options.AutoGenerateKeyIDs)) ObjHandle = (byte[])(Provider.GenerateKeyID());
          if ((ObjHandle != null) && (((Array)(ObjHandle)).Length > 0)) KeyPars.Add((byte[])(SB_KEYPROP_ID), ObjHandle, 0);
          ObjHandle = Params.GetFirstValueByOID((byte[])(SB_KEYPROP_LABEL));
          if ((ObjHandle != null) && (((Array)(ObjHandle)).Length > 0)) KeyPars.Add((byte[])(SB_KEYPROP_LABEL), ObjHandle, 0);
          ObjHandle = Params.GetFirstValueByOID((byte[])(SB_KEYPROP_SUBJECT));
          if ((ObjHandle != null) && (((Array)(ObjHandle)).Length > 0)) KeyPars.Add((byte[])(SB_KEYPROP_SUBJECT), ObjHandle, 0);
        }
        // Code 29698 also copies DSA P, Q and G here. The DH and EC cases match AddPublicKeyPair
        // but read only from Key.
        switch (Key.Algorithm) {
          case 29703: 
            Arr1 = (byte[])(SBUtils.__Global.CloneArray((byte[])(Key.GetKeyProp((byte[])(SB_KEYPROP_DH_P), null))));
            Arr2 = (byte[])(SBUtils.__Global.CloneArray((byte[])(Key.GetKeyProp((byte[])(SB_KEYPROP_DH_G), null))));
            KeyPars.Add((byte[])(SB_KEYPROP_DH_P), Arr1, 0);
            KeyPars.Add((byte[])(SB_KEYPROP_DH_G), Arr2, 0);
            break;
          case 29698: 
            Arr1 = (byte[])(SBUtils.__Global.CloneArray((byte[])(Key.GetKeyProp((byte[])(SB_KEYPROP_DSA_P), null))));
            Arr2 = (byte[])(SBUtils.__Global.CloneArray((byte[])(Key.GetKeyProp((byte[])(SB_KEYPROP_DSA_Q), null))));
            Arr4 = (byte[])(SBUtils.__Global.CloneArray((byte[])(Key.GetKeyProp((byte[])(SB_KEYPROP_DSA_G), null))));
            KeyPars.Add((byte[])(SB_KEYPROP_DSA_P), Arr1, 0);
            KeyPars.Add((byte[])(SB_KEYPROP_DSA_Q), Arr2, 0);
            KeyPars.Add((byte[])(SB_KEYPROP_DSA_G), Arr4, 0);
            break;
          case 29701: 
          case 29702: 
          case 29705: 
            Arr1 = SBUtils.__Global.CloneArray((byte[])(Key.GetKeyProp((byte[])(SB_KEYPROP_EC_CURVE), null)));
            KeyPars.Add((byte[])(SB_KEYPROP_EC_CURVE), Arr1, 0);
            break;
          }
        int inLen = 0;
        // Same size-then-fill pattern as the secret export in AddPublicKeyPair: the first call
        // only sets inLen.
        Key.ExportPublic(ref Arr3, 0, ref inLen, null);
        SBUtils.__Global.SetLength(ref Arr3, inLen);
        Key.ExportPublic(ref Arr3, 0, ref inLen, null);
        SBUtils.__Global.SetLength(ref Arr3, inLen);
        TElCustomCryptoKey KeyObj = Provider.CreateKey(Key.Algorithm, 0, (TElCPParameters)null);
        try {
          KeyObj.ImportPublic(Arr3, 0, inLen, KeyPars);
          HandleBuf = KeyObj.GetKeyProp((byte[])(SB_KEYPROP_PKCS11_KEY_HANDLE), new byte[0]);
          UInt32 Handle = (UInt32)(GetInt64PropFromBuffer(HandleBuf, 0));
          // Returning inside the try still runs both finally blocks, so the temporary key and the
          // buffers are released on every path.
          if (Handle != 0) return GetStringFromInt64((long)(Handle));
          HandleBuf = KeyObj.GetKeyProp((byte[])(SB_KEYPROP_PKCS11_PUBKEY_HANDLE), new byte[0]);
          Handle = (UInt32)(GetInt64PropFromBuffer(HandleBuf, 0));
          if (Handle != 0) return GetStringFromInt64((long)(Handle));
          return "";
        }
        finally {
          Provider.ReleaseKey(ref KeyObj);
        }
      }
      finally {
        object Obj = KeyPars;
        SBUtils.__Global.FreeAndNil(ref Obj);
        KeyPars = (TElCPParameters)Obj;
        SBUtils.__Global.ReleaseArrays(ref Arr3, ref HandleBuf, ref Arr1, ref Arr2);
      }
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal string GenerateSymmetricKey(int Algorithm, int Bits, TElCPParameters Params) 	{
      CheckOpened();
      TElPKCS11CryptoProvider Provider = (FCryptoProvider as TElPKCS11CryptoProvider);
      TElPKCS11Module Module = Provider.FModule;
      if (Module == null) throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
      TElPKCS11SessionInfo SessionInfo = Module.GetSessionByHandle(Provider.FSessionHandle);
      if (SessionInfo == null) throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
      TElCustomCryptoKey KeyObj = Provider.CreateKey(Algorithm, 0, (TElCPParameters)null);
      try {
        byte[] ObjHandle = GetBufferTypeParameter(Params, (byte[])(SB_KEYPROP_PKCS11_ID), new byte[0]);
        if ((ObjHandle == null) || (((Array)(ObjHandle)).Length == 0)) ObjHandle = GetBufferTypeParameter(Params, (byte[])(SB_KEYPROP_ID), new byte[0]);
        if (((ObjHandle == null) || (((Array)(ObjHandle)).Length == 0)) && (Provider.Options.AutoGenerateKeyIDs)) ObjHandle = (byte[])((FCryptoProvider as TElPKCS11CryptoProvider).GenerateKeyID());
        if ((ObjHandle != null) && (((Array)(ObjHandle)).Length > 0)) KeyObj.SetKeyProp((byte[])(SB_KEYPROP_ID), ObjHandle);
        TElCPParameters KeyPars = new TElCPParameters();
        try {
          if (Params != null) Params.CopyTo(KeyPars);
          KeyPars.Add((byte[])(SB_KEYPROP_PKCS11_CREATE_FREE_OBJECT), GetBufferFromBool(true), 0);
          KeyObj.Generate(Bits, KeyPars, null, null);
          // The handle is read from the generated key before the finally blocks release it.
          return GetStringFromInt64((long)(ulong)((KeyObj as TElPKCS11CryptoKey).FHandle));
        }
        finally {
          object Obj1 = KeyPars;
          SBUtils.__Global.FreeAndNil(ref Obj1);
          KeyPars = (TElCPParameters)Obj1;
        }
      }
      finally {
        Provider.ReleaseKey(ref KeyObj);
      }
    }
    
    /// <summary>
    /// Generates a key pair the same way as GenerateSymmetricKey and reports handles from the
    /// generated key. The private handle is always reported, and the public handle only when it is
    /// non-zero and differs from the private one. For example, with FHandle 5 and FPubHandle 5,
    /// PrivKeyHandle is built from 5 and PubKeyHandle stays empty.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal void GeneratePublicKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params) 	{
      CheckOpened();
      PubKeyHandle = "";
      PrivKeyHandle = "";
      TElPKCS11CryptoProvider Provider = (FCryptoProvider as TElPKCS11CryptoProvider);
      TElPKCS11Module Module = Provider.FModule;
      if (Module == null) throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
      TElPKCS11SessionInfo SessionInfo = Module.GetSessionByHandle(Provider.FSessionHandle);
      if (SessionInfo == null) throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
      TElCustomCryptoKey KeyObj = Provider.CreateKey(Algorithm, 0, (TElCPParameters)null);
      try {
        byte[] ObjHandle = GetBufferTypeParameter(Params, (byte[])(SB_KEYPROP_PKCS11_ID), new byte[0]);
        if ((ObjHandle == null) || (((Array)(ObjHandle)).Length == 0)) ObjHandle = GetBufferTypeParameter(Params, (byte[])(SB_KEYPROP_ID), new byte[0]);
        if (((ObjHandle == null) || (((Array)(ObjHandle)).Length == 0)) && (Provider.Options.AutoGenerateKeyIDs)) ObjHandle = (byte[])((FCryptoProvider as TElPKCS11CryptoProvider).GenerateKeyID());
        if ((ObjHandle != null) && (((Array)(ObjHandle)).Length > 0)) KeyObj.SetKeyProp((byte[])(SB_KEYPROP_ID), ObjHandle);
        TElCPParameters KeyPars = new TElCPParameters();
        try {
          if (Params != null) Params.CopyTo(KeyPars);
          KeyPars.Add((byte[])(SB_KEYPROP_PKCS11_CREATE_FREE_OBJECT), GetBufferFromBool(true), 0);
          KeyObj.Generate(Bits, KeyPars, null, null);
          PrivKeyHandle = GetStringFromInt64((long)(ulong)((KeyObj as TElPKCS11CryptoKey).FHandle));
          if (((KeyObj as TElPKCS11CryptoKey).FPubHandle != 0) && ((KeyObj as TElPKCS11CryptoKey).FPubHandle != (KeyObj as TElPKCS11CryptoKey).FHandle)) PubKeyHandle = GetStringFromInt64((long)(ulong)((KeyObj as TElPKCS11CryptoKey).FPubHandle));
        }
        finally {
          object Obj1 = KeyPars;
          SBUtils.__Global.FreeAndNil(ref Obj1);
          KeyPars = (TElCPParameters)Obj1;
        }
      }
      finally {
        Provider.ReleaseKey(ref KeyObj);
      }
      return ;
    }
    
    /// <summary>
    /// Creates an X.509 certificate object from Size bytes of Data starting at StartIndex and
    /// returns its handle string. The label, subject, issuer, serial number and ID attributes are
    /// added only when Params gives non-empty values, and the ID falls back to a generated one
    /// under AutoGenerateKeyIDs. There is no CheckOpened here; the AddObject overloads check before
    /// calling.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal string CreateCertificateObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params) 	{
      TElPKCS11Object obj = null;
      TElPKCS11CryptoProvider Provider = (FCryptoProvider as TElPKCS11CryptoProvider);
      TElPKCS11Module Module = Provider.FModule;
      if (Module == null) throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
      TElPKCS11SessionInfo SessionInfo = Module.GetSessionByHandle(Provider.FSessionHandle);
      if (SessionInfo == null) throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
      TElPKCS11AttributeList AttrList = new TElPKCS11AttributeList(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize);
      try {
        byte[] Hlp = GetBufferTypeParameter(Params, (byte[])(SB_KEYPROP_LABEL), new byte[0]);
        if ((Hlp != null) && (((Array)(Hlp)).Length > 0)) AttrList.Add(3u, Hlp);
        Hlp = GetBufferTypeParameter(Params, (byte[])(SB_KEYPROP_SUBJECT), new byte[0]);
        if ((Hlp != null) && (((Array)(Hlp)).Length > 0)) AttrList.Add(257u, Hlp);
        Hlp = GetBufferTypeParameter(Params, (byte[])(SB_KEYPROP_ISSUER), new byte[0]);
        if ((Hlp != null) && (((Array)(Hlp)).Length > 0)) AttrList.Add(129u, Hlp);
        Hlp = GetBufferTypeParameter(Params, (byte[])(SB_KEYPROP_SERIAL_NUMBER), new byte[0]);
        if ((Hlp != null) && (((Array)(Hlp)).Length > 0)) AttrList.Add(130u, Hlp);
        Hlp = GetBufferTypeParameter(Params, (byte[])(SB_KEYPROP_ID), new byte[0]);
        if (((Hlp == null) || (((Array)(Hlp)).Length == 0)) && (Provider.Options.AutoGenerateKeyIDs)) Hlp = (byte[])(Provider.GenerateKeyID());
        if ((Hlp != null) && (((Array)(Hlp)).Length > 0)) AttrList.Add(258u, Hlp);
        // The certificate bytes are copied out of Data, so the caller's buffer is not referenced
        // by the attribute list.
        AttrList.Add(17u, SBUtils.__Global.CloneArray(Data, StartIndex, Size));
        // OnAttributesPrepared gets a null key here, together with the create-certificate
        // operation.
        if (Provider.FOnAttributesPrepared != null) Provider.FOnAttributesPrepared(this, null, TSBPKCS11CryptoObjectOperation.pcooCreateCertificate, AttrList, null);
        SessionInfo.AddObject(TSBPKCS11ObjectType.otX509Certificate, true, false, true, AttrList, ref obj);
        try {
          long HandleInt = (long)(ulong)(obj.Handle);
          return GetStringFromInt64(HandleInt);
        }
        finally {
          SessionInfo.ReleaseObject(ref obj);
        }
      }
      finally {
        object Obj = AttrList;
        SBUtils.__Global.FreeAndNil(ref Obj);
        AttrList = (TElPKCS11AttributeList)Obj;
      }
    }
    
    /// <summary>
    /// Creates a data object the same way as CreateCertificateObject, with only an optional ID and
    /// the copied data bytes. The ID is read from the object ID property, or generated under
    /// AutoGenerateKeyIDs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal string CreateDataObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params) 	{
      TElPKCS11Object obj = null;
      TElPKCS11CryptoProvider Provider = (FCryptoProvider as TElPKCS11CryptoProvider);
      TElPKCS11Module Module = Provider.FModule;
      if (Module == null) throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
      TElPKCS11SessionInfo SessionInfo = Module.GetSessionByHandle(Provider.FSessionHandle);
      if (SessionInfo == null) throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
      TElPKCS11AttributeList AttrList = new TElPKCS11AttributeList(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize);
      try {
        byte[] ObjHandle = GetBufferTypeParameter(Params, (byte[])(SB_OBJPROP_ID), new byte[0]);
        if (((ObjHandle == null) || (((Array)(ObjHandle)).Length == 0)) && (Provider.Options.AutoGenerateKeyIDs)) ObjHandle = (byte[])(Provider.GenerateKeyID());
        // This ID goes under a different attribute code than the certificate ID in
        // CreateCertificateObject.
        if ((ObjHandle != null) && (((Array)(ObjHandle)).Length > 0)) AttrList.Add(18u, ObjHandle);
        AttrList.Add(17u, SBUtils.__Global.CloneArray(Data, StartIndex, Size));
        if (Provider.FOnAttributesPrepared != null) Provider.FOnAttributesPrepared(this, null, TSBPKCS11CryptoObjectOperation.pcooCreateData, AttrList, null);
        SessionInfo.AddObject(TSBPKCS11ObjectType.otData, true, false, true, AttrList, ref obj);
        try {
          long HandleInt = (long)(ulong)(obj.Handle);
          return GetStringFromInt64(HandleInt);
        }
        finally {
          SessionInfo.ReleaseObject(ref obj);
        }
      }
      finally {
        object Obj = AttrList;
        SBUtils.__Global.FreeAndNil(ref Obj);
        AttrList = (TElPKCS11AttributeList)Obj;
      }
    }
    
    /// <summary>
    /// Agrees with Open: only the default and instant modes are accepted.
    /// </summary>
    public override bool SupportsAccessMode(TSBKeyContainerAccessMode Mode) 	{
      bool result = false;
      switch (Mode) {
        case TSBKeyContainerAccessMode.kcamDefault: 
        case TSBKeyContainerAccessMode.kcamInstant: 
          result = true;
          break;
        default: 
          result = false;
          break;
        }
      return result;
    }
    
    /// <summary>
    /// The container starts closed and writable, so Open must be called before it is used.
    /// </summary>
    public TElPKCS11CryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) 	: base(CryptoProvider) {
      FOpened = false;
      FReadOnly = false;
      FLock = new TElSharedResource();
      return ;
    }
    
    /// <summary>
    /// Frees the lock before the base class is destroyed.
    /// </summary>
    public override void Destroy() 	{
      object Obj = FLock;
      SBUtils.__Global.FreeAndNil(ref Obj);
      FLock = (TElSharedResource)Obj;
      base.Destroy();
      return ;
    }
    
    /// <summary>
    /// Accepts only a TElPKCS11CryptoKey whose FKeyContainer points at this container. The link is
    /// cleared first, and then the provider releases the key. A key of another class or from
    /// another container throws.
    /// </summary>
    public override void ReleaseKey(ref TElCustomCryptoKey Key) 	{
      CheckOpened();
      if ((Key is TElPKCS11CryptoKey) && ((object)(Key as TElPKCS11CryptoKey).FKeyContainer == (object)this)) {
        (Key as TElPKCS11CryptoKey).FKeyContainer = null;
        FCryptoProvider.ReleaseKey(ref Key);
      }
      else throw new EElPKCS11CryptoProviderError(88118, "Key does not originate from this key container object");
      return ;
    }
    
    /// <summary>
    /// Routes by algorithm: symmetric keys go to AddSymmetricKey, public-key algorithms go to
    /// AddPublicKey, and anything else throws.
    /// </summary>
    public override string AddKey(TElCustomCryptoKey Key, TElCPParameters Params = null) 	{
      string result = "";
      CheckOpened();
      if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Key.Algorithm)) result = AddSymmetricKey(Key, Params);
      else 
      if (SBConstants.__Global.IsPublicKeyAlgorithm(Key.Algorithm)) result = AddPublicKey(Key, Params);
      else throw new EElPKCS11CryptoProviderError(88103, "Wrong key type");
      return result;
    }
    
    /// <summary>
    /// There is no algorithm check here. AddPublicKeyPair takes the pair whatever the algorithm and
    /// adds domain parameters only for the codes it handles.
    /// </summary>
    public override void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, 
  ref string PrivKeyHandle, TElCPParameters Params = null) 	{
      CheckOpened();
      AddPublicKeyPair(PubKey, PrivKey, ref PubKeyHandle, ref PrivKeyHandle, Params);
      return ;
    }
    
    /// <summary>
    /// Only symmetric algorithms are accepted; key pairs go through GenerateKeyPair.
    /// </summary>
    public override string GenerateKey(int Algorithm, int Bits, TElCPParameters Params = null) 	{
      string result = "";
      CheckOpened();
      if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm)) result = GenerateSymmetricKey(Algorithm, Bits, Params);
      else throw new EElPKCS11CryptoProviderError(88103, "Wrong key type");
      return result;
    }
    
    public override void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, 
  TElCPParameters Params = null) 	{
      CheckOpened();
      if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm)) GeneratePublicKeyPair(Algorithm, Bits, ref PubKeyHandle, ref PrivKeyHandle, Params);
      else throw new EElPKCS11CryptoProviderError(88103, "Wrong key type");
      return ;
    }
    
    /// <summary>
    /// Deletion goes straight to the provider, and Params is ignored.
    /// </summary>
    public override void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = null) 	{
      CheckOpened();
      FCryptoProvider.DeleteKey(ref Key);
      return ;
    }
    
    /// <summary>
    /// The handle is first turned into a key through AcquireKey, and the provider then deletes that
    /// key.
    /// </summary>
    public override void RemoveKey(string Handle, TElCPParameters Params = null) 	{
      TElCustomCryptoKey LKey;
      CheckOpened();
      LKey = AcquireKey(Handle, (TElCPParameters)null);
      try {
        FCryptoProvider.DeleteKey(ref LKey);
      }
      finally {
      }
      return ;
    }
    
    /// <summary>
    /// StartIndex 0 and MaxCount -1 list every matching key with no paging limit.
    /// </summary>
    public override int ListKeys(TElStringList HandleList, string AssociatedWithHandle, TElCPParameters Params = null) 	{
      int result = 0;
      result = ListKeys(HandleList, AssociatedWithHandle, 0, -1, Params);
      return result;
    }
    
    public override int ListKeys(TElStringList HandleList, string AssociatedWithHandle, int StartIndex, int MaxCount, 
  TElCPParameters Params = null) 	{
      int result = 0;
      // An empty type is passed because KeyObjectConditionFunc rejects every object when a type is
      // given.
      result = ConditionallyListObjects(HandleList, new byte[0], AssociatedWithHandle, StartIndex, MaxCount, KeyObjectConditionFunc, Params);
      return result;
    }
    
    /// <summary>
    /// Collects every key handle first and removes the keys afterwards, so the list is not changed
    /// while it is walked. An exception for one key is swallowed and the loop goes on with the
    /// next, so ClearKeys reports no failures.
    /// </summary>
    public override void ClearKeys() 	{
      TElStringList HandleList;
      CheckOpened();
      HandleList = new TElStringList();
      try {
        ListKeys(HandleList, "", (TElCPParameters)null);
        for (int i = 0; i <= (HandleList.Count - 1); i++) {
          try {
            TElCustomCryptoKey Key;
            Key = AcquireKey(HandleList[i], (TElCPParameters)null);
            try {
              if (Key != null) RemoveKey(Key, (TElCPParameters)null);
            }
            finally {
            }
          }
          catch (System.Exception) {
          }
        }
      }
      finally {
        object Obj = HandleList;
        SBUtils.__Global.FreeAndNil(ref Obj);
        HandleList = (TElStringList)Obj;
      }
      return ;
    }
    
    /// <summary>
    /// Same ownership rule as ReleaseKey, using the object's KeyContainer link.
    /// </summary>
    public override void ReleaseObject(ref TElCustomCryptoObject Obj) 	{
      CheckOpened();
      if ((Obj is TElPKCS11CryptoObject) && ((object)(Obj as TElPKCS11CryptoObject).KeyContainer == (object)this)) {
        (Obj as TElPKCS11CryptoObject).SetKeyContainer(null);
        FCryptoProvider.ReleaseObject(ref Obj);
      }
      else throw new EElPKCS11CryptoProviderError(88121, "Object was not acquired from this container");
      return ;
    }
    
    /// <summary>
    /// Serializes Obj into memory and adds it under Obj's own type. Position is reset after writing
    /// because the stream overload reads from the current position onwards.
    /// </summary>
    public override string AddObject(TElCustomCryptoObject Obj, TElCPParameters Params = null) 	{
      string result = "";
      MemoryStream MS = new MemoryStream();
      CheckOpened();
      try {
        Obj.GetData(MS);
        MS.Position = 0;
        result = AddObject(Obj.ObjectType, MS, MS.Length, Params);
      }
      finally {
        object Obj1 = MS;
        SBUtils.__Global.FreeAndNil(ref Obj1);
        MS = (MemoryStream)Obj1;
      }
      return result;
    }
    
    /// <summary>
    /// Adds an object with no content: an empty buffer with size 0.
    /// </summary>
    public override string AddObject(byte[] ObjectType, TElCPParameters Params = null) 	{
      string result = "";
      CheckOpened();
      result = AddObject(ObjectType, new byte[0], 0, 0, Params);
      return result;
    }
    
    /// <summary>
    /// Only the certificate and data object types are supported, compared by the content of the
    /// type buffer; any other type throws.
    /// </summary>
    public override string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, 
  TElCPParameters Params = null) 	{
      string result = "";
      CheckOpened();
      if (SBUtils.__Global.CompareContent(ObjectType, SB_OBJTYPE_X509CERTIFICATE)) result = CreateCertificateObject(Data, StartIndex, Size, Params);
      else 
      if (SBUtils.__Global.CompareContent(ObjectType, SB_OBJTYPE_DATA)) result = CreateDataObject(Data, StartIndex, Size, Params);
      else throw new EElPKCS11CryptoProviderError(88123, "Unsupported object type");
      return result;
    }
    
    /// <summary>
    /// A negative Count takes the rest of the stream, and any other Count is clamped to what
    /// remains. For example, with length 100, position 40 and Count 200 the result is 60 bytes, and
    /// Count -1 also gives 60. The bytes are read in one Read call and passed to the byte-array
    /// overload, which checks that the container is open.
    /// </summary>
    public override string AddObject(byte[] ObjectType, Stream Stream, long Count, TElCPParameters Params = null) 	{
      string result = "";
      byte[] Buf = null;
      if (Count < 0) Count = Stream.Length - Stream.Position;
      else Count = SBUtils.__Global.Min(Stream.Length - Stream.Position, Count);
      SBUtils.__Global.SetLength(ref Buf, (int)(Count));
      try {
        Stream.Read(Buf, 0, (((Array)(Buf)) != null?((Array)(Buf)).Length:0));
        result = AddObject(ObjectType, Buf, 0, (((Array)(Buf)) != null?((Array)(Buf)).Length:0), Params);
      }
      finally {
        // The temporary buffer is released whether or not the add succeeds.
        SBUtils.__Global.ReleaseArray(ref Buf);
      }
      return result;
    }
    
    /// <summary>
    /// Same as RemoveKey by handle, but for non-key objects, through AcquireObject and
    /// DeleteObject.
    /// </summary>
    public override void RemoveObject(string Handle, TElCPParameters Params = null) 	{
      TElCustomCryptoObject LObj;
      CheckOpened();
      LObj = AcquireObject(Handle, (TElCPParameters)null);
      try {
        FCryptoProvider.DeleteObject(ref LObj);
      }
      finally {
      }
      return ;
    }
    
    public override void RemoveObject(TElCustomCryptoObject Obj, TElCPParameters Params = null) 	{
      CheckOpened();
      FCryptoProvider.DeleteObject(ref Obj);
      return ;
    }
    
    /// <summary>
    /// StartIndex 0 and MaxCount -1 list every match with no paging.
    /// </summary>
    public override int ListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, 
  TElCPParameters Params = null) 	{
      int result = 0;
      result = ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, Params);
      return result;
    }
    
    public override int ListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, 
  int StartIndex, int MaxCount, TElCPParameters Params = null) 	{
      int result = 0;
      // NonKeyObjectConditionFunc does the filtering, so keys never appear in this list.
      result = ConditionallyListObjects(HandleList, ObjectType, AssociatedWithHandle, StartIndex, MaxCount, NonKeyObjectConditionFunc, Params);
      return result;
    }
    
    /// <summary>
    /// Lists all certificates and data objects with an empty type, then removes them one at a time.
    /// An error on a single object is swallowed and the loop continues.
    /// </summary>
    public override void ClearObjects() 	{
      TElStringList HandleList;
      CheckOpened();
      HandleList = new TElStringList();
      try {
        ListObjects(HandleList, new byte[0], "", (TElCPParameters)null);
        for (int i = 0; i <= (HandleList.Count - 1); i++) {
          try {
            TElCustomCryptoObject Obj;
            Obj = AcquireObject(HandleList[i], (TElCPParameters)null);
            try {
              if (Obj != null) RemoveObject(Obj, (TElCPParameters)null);
            }
            finally {
            }
          }
          catch (System.Exception) {
          }
        }
      }
      finally {
        object Obj = HandleList;
        SBUtils.__Global.FreeAndNil(ref Obj);
        HandleList = (TElStringList)Obj;
      }
      return ;
    }
    
    /// <summary>
    /// Cloning always throws.
    /// </summary>
    public override TElCustomCryptoKeyContainer Clone(TElCPParameters Params = null) 	{
      throw new EElPKCS11CryptoProviderError(88122, "Cannot clone this container");
    }
    
    /// <summary>
    /// Takes FLock for exclusive use and must be paired with Unlock. Both throw when the container
    /// is not open.
    /// </summary>
    public override void Lock() 	{
      CheckOpened();
      FLock.WaitToWrite();
      return ;
    }
    
    public override void Unlock() 	{
      CheckOpened();
      FLock.Done();
      return ;
    }
    
    /// <summary>
    /// Each add and remove goes straight to the provider or session, so there is nothing to
    /// refresh, commit or persist, and these three methods do nothing.
    /// </summary>
    public override void Update(TElCPParameters Params = null) 	{
      return ;
    }
    
    public override void Commit(TElCPParameters Params = null) 	{
      return ;
    }
    
    public override void Persistentiate(TElCPParameters Params = null) 	{
      return ;
    }
    
    /// <summary>
    /// No container properties are stored, so the given default is returned unchanged.
    /// </summary>
    public override byte[] GetContainerProp(byte[] PropID, byte[] Default = null) 	{
      byte[] result = null;
      result = Default;
      return result;
    }
    
    public override void SetContainerProp(byte[] PropID, byte[] Value) 	{
      return ;
    }
    
    /// <summary>
    /// No attributes are stored: Protected is set to false and Default is returned.
    /// </summary>
    public override byte[] GetContainerAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null) 	{
      byte[] result = null;
      Protected = false;
      result = Default;
      return result;
    }
    
    /// <summary>
    /// Setting an attribute or a property has no effect.
    /// </summary>
    public override void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool Protected) 	{
      return ;
    }
    
    /// <summary>
    /// Returns the shared MetaClass instance for this type.
    /// </summary>
    public override TElCustomCryptoKeyContainer.MetaClass GetMetaClass() 	{
      TElCustomCryptoKeyContainer.MetaClass result = null;
      result = MetaClass.Instance;
      return result;
    }
    
    public class MetaClass : TElCustomCryptoKeyContainer.MetaClass {
      internal static readonly MetaClass fInstance = new MetaClass();
      
      public MetaClass() {
      }
      
      public static MetaClass Instance { 
  get {
          return fInstance;
        }
      }
      
      public override System.Type ActualType { 
  get {
          return typeof(TElPKCS11CryptoKeyContainer);
        }
      }
      
      public override object @new(TElCustomCryptoProvider CryptoProvider) 		{
        return new TElPKCS11CryptoKeyContainer(CryptoProvider);
      }
    }
    
    /// <summary>
    /// Reads a key property from Key1, falling back to Key2 when Key1 is null or gives a null or
    /// empty value. With both keys null the result is an empty array. When Key1 is null and Key2
    /// returns null, the result is null.
    /// </summary>
    private byte[] boh(TElCustomCryptoKey Key1, TElCustomCryptoKey Key2, byte[] PropID) 	{
      byte[] ret = new byte[0];
      if (Key1!=null) ret = (byte[])Key1.GetKeyProp(PropID,null);
      if ((ret == null || ((Array)(ret)).Length==0) && Key2!=null) 
        ret = (byte[])Key2.GetKeyProp(PropID,null);
      return ret;
    }
  }
}
