/*
 * Models PKCS #11 private-key and secret-key objects held on a token and exposes their boolean and
 * byte-buffer attributes as properties. A getter normally reads its attribute live through
 * TElPKCS11Utils, using the module, the session handle and the object handle. When
 * FUseCachedProperties is set, it instead returns a field that ReadProperties filled earlier.
 * Setters always write straight to the token. With FCompatibleMode on, the wrap-with-trusted,
 * always-authenticate, trusted and check-value attributes are never queried or written, and they
 * read back as false or empty. Each class has a singleton MetaClass that reports its concrete type
 * and builds instances.
 */
using System;
using SBUtils;
using System.Security.Cryptography;
using SBCryptoProv;
using SBCustomCrypto;
using SBPublicKeyCrypto;

using SBSharedResource; 


namespace SBPKCS11Base {
/// <summary>
/// Private key object. Init tags it with object class 3, the PKCS #11 class value for private keys.
/// CreateKeyMaterial gives keys of a public-key algorithm a key-material object tied to this
/// object's session and handle.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPKCS11PrivateKeyObject : TElPKCS11KeyObject
{
    /// <summary>
    /// The FProp fields are filled only by ReadProperties and are returned only while
    /// FUseCachedProperties is set. Setters never update them, so after a set a cached read keeps
    /// the old value until ReadProperties runs again. Before the first ReadProperties, FPropSubject
    /// is null and the boolean fields are false.
    /// </summary>
    protected internal byte[] FPropSubject;
    protected internal bool FPropSensitive;
    protected internal bool FPropCanDecrypt;
    protected internal bool FPropCanSign;
    protected internal bool FPropCanSignDetached;
    protected internal bool FPropCanUnwrap;
    protected internal bool FPropExtractable;
    protected internal bool FPropAlwaysSensitive;
    protected internal bool FPropNeverExtractable;
    /// <summary>
    /// This field and FPropAlwaysAuthenticate are not read from the token in compatible mode;
    /// ReadProperties stores false for both.
    /// </summary>
    protected internal bool FPropWrapWithTrusted;
    protected internal bool FPropAlwaysAuthenticate;
    
    [System.Security.SecuritySafeCritical]
    protected internal override void Init()
    {
        // The type enum and the numeric class are set together. Class 3 matches the PKCS #11 value
        // for a private key object.
        FObjectType = TSBPKCS11ObjectType.otPrivateKey;
        FObjectClass = 3;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal override void Load()
    {
        // Behaves exactly as the base load; nothing is added for private keys.
        base.Load();
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal override void CreateKeyMaterial()
    {
        object tmp;
        // Any earlier material is freed first. FreeAndNil takes its argument by ref as an object,
        // so the field goes through tmp and is cast back, which leaves FKeyMaterial null at this
        // point.
        if (FKeyMaterial != null)
        {
            tmp = FKeyMaterial;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FKeyMaterial = (TElKeyMaterial)tmp;
        }
        // Only key types of a public-key algorithm get material. For any other type, FKeyMaterial
        // stays null after the free above.
        if (SBConstants.__Global.IsPublicKeyAlgorithm(FKeyType))
        {
            try
            {
                {
                    // The factory is built on the provider chosen by GetSuitableCryptoProvider.
                    // The finally block frees it whether or not CreateKeyInstance throws.
                    TElPublicKeyCryptoFactory tmpFactory = new TElPublicKeyCryptoFactory(GetSuitableCryptoProvider());
                    try
                    {
                        FKeyMaterial = tmpFactory.CreateKeyInstance(FKeyType);
                    }
                    finally
                    {
                        tmp = tmpFactory;
                        SBUtils.__Global.FreeAndNil(ref tmp);
                        tmpFactory = (TElPublicKeyCryptoFactory)tmp;
                    }
                }
                // The null check skips binding when no instance was created. Otherwise the
                // material receives this session's handle and this object's handle, so it refers
                // to the key on the token.
                if (FKeyMaterial != null)
                {
                    ((TElPublicKeyMaterial)FKeyMaterial).SessionHandle = FSession.Handle;
                    ((TElPublicKeyMaterial)FKeyMaterial).KeyHandle = FHandle;
                }
            }
            catch (Exception E)
            {
                // DefaultExceptionHandler decides the outcome. When it returns true the exception
                // is rethrown; otherwise it is swallowed, and FKeyMaterial may end up null or
                // without its handles set.
                if (SBUtils.__Global.DefaultExceptionHandler(E)) throw;
            }
        }
    }
    
    /// <summary>
    /// Returns the shared MetaClass instance, the same one GetMetaClass returns.
    /// </summary>
    protected internal override TElPKCS11Object.MetaClass GetClassType()
    {
        return MetaClass.Instance;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal byte[] GetSubject()
    {
        // A live read passes an empty array as the default argument. A cached read returns the
        // field itself, which is null if ReadProperties has not run.
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SUBJECT, SBUtils.__Global.EmptyArray());
        else
            return FPropSubject;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetSubject(byte[] Value)
    {
        // Writes to the token only. FPropSubject is not touched, so cached reads keep the previous
        // subject.
        TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SUBJECT, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetSensitive()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SENSITIVE, false);
        else
            return FPropSensitive;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetSensitive(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SENSITIVE, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetCanDecrypt()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_DECRYPT, false);
        else
            return FPropCanDecrypt;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetCanDecrypt(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_DECRYPT, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetCanSign()
    {
        // CanSign maps to CKA_SIGN_RECOVER (signing with message recovery), while CanSignDetached
        // maps to CKA_SIGN. The secret-key class maps its CanSign to CKA_SIGN instead, so the same
        // property name reads different attributes in the two classes.
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SIGN_RECOVER, false);
        else
            return FPropCanSign;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetCanSign(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SIGN_RECOVER, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetCanSignDetached()
    {
        // Plain signing permission, CKA_SIGN, which the cache keeps in FPropCanSignDetached.
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SIGN, false);
        else
            return FPropCanSignDetached;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetCanSignDetached(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SIGN, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetCanUnwrap()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_UNWRAP, false);
        else
            return FPropCanUnwrap;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetCanUnwrap(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_UNWRAP, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetExtractable()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_EXTRACTABLE, false);
        else
            return FPropExtractable;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetExtractable(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_EXTRACTABLE, Value);
    }
    
    /// <summary>
    /// AlwaysSensitive and NeverExtractable have getters only, in both classes, so they can be read
    /// from the token or the cache but never written through this code.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal bool GetAlwaysSensitive()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_ALWAYS_SENSITIVE, false);
        else
            return FPropAlwaysSensitive;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetNeverExtractable()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_NEVER_EXTRACTABLE, false);
        else
            return FPropNeverExtractable;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetWrapWithTrusted()
    {
        if (!FUseCachedProperties)
        {
            // In compatible mode the token is never asked for CKA_WRAP_WITH_TRUSTED and false
            // comes back, the same value ReadProperties caches in that mode. Live and cached reads
            // therefore agree.
            if (!FCompatibleMode)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_WRAP_WITH_TRUSTED, false);
            else
                return false;
        }
        else
            return FPropWrapWithTrusted;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetWrapWithTrusted(bool Value)
    {
        // In compatible mode the write is skipped without any error, and later reads still report
        // false.
        if (!FCompatibleMode)
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_WRAP_WITH_TRUSTED, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetAlwaysAuthenticate()
    {
        if (!FUseCachedProperties)
        {
            // Follows the same compatible-mode rule as WrapWithTrusted: no token query, and false
            // is reported.
            if (!FCompatibleMode)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_ALWAYS_AUTHENTICATE, false);
            else
                return false;
        }
        else
            return FPropAlwaysAuthenticate;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetAlwaysAuthenticate(bool Value)
    {
        // A set in compatible mode does nothing, so AlwaysAuthenticate keeps reading false.
        if (!FCompatibleMode)
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_ALWAYS_AUTHENTICATE, Value);
    }
    
    public override void Destroy()
    {
        // The cached subject buffer is released before the base teardown runs.
        SBUtils.__Global.ReleaseArray(ref FPropSubject);
        base.Destroy();
    }
    
    [System.Security.SecuritySafeCritical]
    public override void ReadProperties()
    {
        // The base class reads its own attributes first. Each attribute below is then fetched by
        // its own call to the token, with false or an empty array passed as the default argument.
        base.ReadProperties();
        FPropSubject = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SUBJECT, SBUtils.__Global.EmptyArray());
        FPropSensitive = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SENSITIVE, false);
        FPropCanDecrypt = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_DECRYPT, false);
        // FPropCanSign holds CKA_SIGN_RECOVER and FPropCanSignDetached holds CKA_SIGN, matching
        // the live getters.
        FPropCanSign = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SIGN_RECOVER, false);
        FPropCanSignDetached = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SIGN, false);
        FPropCanUnwrap = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_UNWRAP, false);
        FPropExtractable = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_EXTRACTABLE, false);
        FPropAlwaysSensitive = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_ALWAYS_SENSITIVE, false);
        FPropNeverExtractable = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_NEVER_EXTRACTABLE, false);
        // Compatible mode skips these two queries and stores false, so the cached values match
        // what the live getters return in that mode.
        if (!FCompatibleMode)
        {
            FPropWrapWithTrusted = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_WRAP_WITH_TRUSTED, false);
            FPropAlwaysAuthenticate = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_ALWAYS_AUTHENTICATE, false);
        }
        else
        {
            FPropWrapWithTrusted = false;
            FPropAlwaysAuthenticate = false;
        }
    }
    
    /// <summary>
    /// Each property forwards to its Get/Set pair. A read may cost a call to the token unless
    /// cached properties are in use, and a write always does.
    /// </summary>
    public byte[] Subject
    {
        get
        { 
            return this.GetSubject();
        }
        set
        {
            this.SetSubject(value);
        }
    }
    
    public bool Sensitive
    {
        get
        { 
            return this.GetSensitive();
        }
        set
        {
            this.SetSensitive(value);
        }
    }
    
    public bool CanDecrypt
    {
        get
        { 
            return this.GetCanDecrypt();
        }
        set
        {
            this.SetCanDecrypt(value);
        }
    }
    
    public bool CanSign
    {
        get
        { 
            return this.GetCanSign();
        }
        set
        {
            this.SetCanSign(value);
        }
    }
    
    public bool CanSignDetached
    {
        get
        { 
            return this.GetCanSignDetached();
        }
        set
        {
            this.SetCanSignDetached(value);
        }
    }
    
    public bool CanUnwrap
    {
        get
        { 
            return this.GetCanUnwrap();
        }
        set
        {
            this.SetCanUnwrap(value);
        }
    }
    
    public bool Extractable
    {
        get
        { 
            return this.GetExtractable();
        }
        set
        {
            this.SetExtractable(value);
        }
    }
    
    /// <summary>
    /// Read-only property; there is no SetAlwaysSensitive.
    /// </summary>
    public bool AlwaysSensitive
    {
        get
        { 
            return this.GetAlwaysSensitive();
        }
    }
    
    /// <summary>
    /// Read-only property; there is no SetNeverExtractable.
    /// </summary>
    public bool NeverExtractable
    {
        get
        { 
            return this.GetNeverExtractable();
        }
    }
    
    public bool WrapWithTrusted
    {
        get
        { 
            return this.GetWrapWithTrusted();
        }
        set
        {
            this.SetWrapWithTrusted(value);
        }
    }
    
    public bool AlwaysAuthenticate
    {
        get
        { 
            return this.GetAlwaysAuthenticate();
        }
        set
        {
            this.SetAlwaysAuthenticate(value);
        }
    }
    
	/// <summary>
	/// Returns the same singleton as GetClassType, taking the field directly instead of going
	/// through Instance.
	/// </summary>
	public override TElPKCS11Object.MetaClass GetMetaClass()
	{
		return MetaClass.fInstance;
	}
					
	/// <summary>
	/// Per-class descriptor. One shared instance, created by the static constructor, reports the
	/// concrete type and builds new objects, either with the parameterless constructor or bound to
	/// a module, session, slot, handle, compatible-mode flag and crypto provider.
	/// </summary>
	public class MetaClass : TElPKCS11KeyObject.MetaClass
	{
		internal static readonly MetaClass fInstance;
		
		public static MetaClass Instance
		{
			get
			{
				return MetaClass.fInstance;
			}
		}
		
		public override Type ActualType
		{
			get
			{
				return typeof(TElPKCS11PrivateKeyObject);
			}
		}
		
		static MetaClass()
		{
			// Runs once per process before the first use of MetaClass, so fInstance is set before
			// Instance or GetMetaClass can read it.
			fInstance = new MetaClass();
		}
		
		public override object @new()
		{
			return new TElPKCS11PrivateKeyObject();
		}
		
		/// <summary>
		/// The arguments pass unchanged to the matching TElPKCS11PrivateKeyObject constructor.
		/// </summary>
		public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
		{
			return new TElPKCS11PrivateKeyObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
		}
	}
	
	/// <summary>
	/// Both constructors only pass their arguments to TElPKCS11KeyObject and add no state of their
	/// own.
	/// </summary>
	public TElPKCS11PrivateKeyObject() : base()
	{
	}
	
	public TElPKCS11PrivateKeyObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider) : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
	{
	}
}

/// <summary>
/// Secret key object. Init tags it with object class 4, the PKCS #11 class value for secret keys.
/// Compared with the private key object, it adds encrypt, verify, wrap, check-value and trusted
/// flags and has no subject.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPKCS11SecretKeyObject : TElPKCS11KeyObject
{
    /// <summary>
    /// These cache fields follow the same rule as in the private-key class: ReadProperties fills
    /// them, and getters return them only while FUseCachedProperties is set. Setters leave them
    /// unchanged.
    /// </summary>
    protected internal bool FPropSensitive;
    protected internal bool FPropCanEncrypt;
    protected internal bool FPropCanDecrypt;
    protected internal bool FPropCanSign;
    protected internal bool FPropCanVerify;
    protected internal bool FPropCanWrap;
    protected internal bool FPropCanUnwrap;
    protected internal bool FPropExtractable;
    protected internal bool FPropAlwaysSensitive;
    protected internal bool FPropNeverExtractable;
    /// <summary>
    /// FPropChecksum is null until ReadProperties runs. In compatible mode ReadProperties sets it
    /// to an empty array instead of reading CKA_CHECK_VALUE.
    /// </summary>
    protected internal byte[] FPropChecksum;
    protected internal bool FPropWrapWithTrusted;
    protected internal bool FPropTrusted;
    
    [System.Security.SecuritySafeCritical]
    protected internal override void Init()
    {
        FObjectType = TSBPKCS11ObjectType.otSecretKey;
        // Class 4 matches the PKCS #11 value for a secret key object.
        FObjectClass = 4;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal override void Load()
    {
        base.Load();
    }
    
    /// <summary>
    /// Does nothing. No key material is built for secret keys, and any existing FKeyMaterial is
    /// left as it is.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal override void CreateKeyMaterial()
    {
    }
    
    protected internal override TElPKCS11Object.MetaClass GetClassType()
    {
        return MetaClass.Instance;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetSensitive()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SENSITIVE, false);
        else
            return FPropSensitive;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetSensitive(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SENSITIVE, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetCanEncrypt()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_ENCRYPT, false);
        else
            return FPropCanEncrypt;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetCanEncrypt(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_ENCRYPT, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetCanDecrypt()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_DECRYPT, false);
        else
            return FPropCanDecrypt;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetCanDecrypt(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_DECRYPT, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetCanSign()
    {
        // Here CanSign maps to CKA_SIGN, whereas the private-key class maps its CanSign to
        // CKA_SIGN_RECOVER.
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SIGN, false);
        else
            return FPropCanSign;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetCanSign(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SIGN, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetCanVerify()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_VERIFY, false);
        else
            return FPropCanVerify;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetCanVerify(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_VERIFY, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetCanWrap()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_WRAP, false);
        else
            return FPropCanWrap;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetCanWrap(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_WRAP, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetCanUnwrap()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_UNWRAP, false);
        else
            return FPropCanUnwrap;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetCanUnwrap(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_UNWRAP, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetExtractable()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_EXTRACTABLE, false);
        else
            return FPropExtractable;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetExtractable(bool Value)
    {
        TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_EXTRACTABLE, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetAlwaysSensitive()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_ALWAYS_SENSITIVE, false);
        else
            return FPropAlwaysSensitive;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetNeverExtractable()
    {
        if (!FUseCachedProperties)
            return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_NEVER_EXTRACTABLE, false);
        else
            return FPropNeverExtractable;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal byte[] GetChecksum()
    {
        // The check value is read from the token only outside compatible mode. In compatible mode
        // an empty array is returned. No setter exists for it.
        if (!FUseCachedProperties)
        {
            if (!FCompatibleMode)
                return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_CHECK_VALUE, SBUtils.__Global.EmptyArray());
            else
                return SBUtils.__Global.EmptyArray();
        }
        else
            return FPropChecksum;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetWrapWithTrusted()
    {
        if (!FUseCachedProperties)
        {
            // In compatible mode false is reported without querying the token, the same value
            // ReadProperties caches.
            if (!FCompatibleMode)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_WRAP_WITH_TRUSTED, false);
            else
                return false;
        }
        else
            return FPropWrapWithTrusted;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetWrapWithTrusted(bool Value)
    {
        // In compatible mode the write is skipped without any error.
        if (!FCompatibleMode)
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_WRAP_WITH_TRUSTED, Value);
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal bool GetTrusted()
    {
        // Follows the same compatible-mode rule as WrapWithTrusted: no CKA_TRUSTED query, and
        // false is reported.
        if (!FUseCachedProperties)
        {
            if (!FCompatibleMode)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_TRUSTED, false);
            else
                return false;
        }
        else
            return FPropTrusted;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void SetTrusted(bool Value)
    {
        // A set in compatible mode does nothing, so Trusted keeps reading false.
        if (!FCompatibleMode)
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_TRUSTED, Value);
    }
    
    public override void Destroy()
    {
        // The cached checksum buffer is released before the base teardown runs.
        SBUtils.__Global.ReleaseArray(ref FPropChecksum);
        base.Destroy();
    }
    
    [System.Security.SecuritySafeCritical]
    public override void ReadProperties()
    {
        // The base attributes are read first, then every flag is read with its own token call.
        // Unlike the private key class, CKA_SIGN goes into FPropCanSign here.
        base.ReadProperties();
        FPropSensitive = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SENSITIVE, false);
        FPropCanEncrypt = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_ENCRYPT, false);
        FPropCanDecrypt = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_DECRYPT, false);
        FPropCanSign = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_SIGN, false);
        FPropCanVerify = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_VERIFY, false);
        FPropCanWrap = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_WRAP, false);
        FPropCanUnwrap = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_UNWRAP, false);
        FPropExtractable = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_EXTRACTABLE, false);
        FPropAlwaysSensitive = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_ALWAYS_SENSITIVE, false);
        FPropNeverExtractable = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_NEVER_EXTRACTABLE, false);
        // Compatible mode skips the three attributes and caches an empty checksum plus two false
        // flags, matching the live getters in that mode.
        if (!FCompatibleMode)
        {
            FPropChecksum = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_CHECK_VALUE, SBUtils.__Global.EmptyArray());
            FPropWrapWithTrusted = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_WRAP_WITH_TRUSTED, false);
            FPropTrusted = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)CK_ATTRIBUTE_TYPE.CKA_TRUSTED, false);
        }
        else
        {
            FPropChecksum = SBUtils.__Global.EmptyArray();
            FPropWrapWithTrusted = false;
            FPropTrusted = false;
        }
    }
    
    /// <summary>
    /// Each property forwards to its Get/Set pair. Reads hit the token unless cached properties are
    /// in use, and writes always go to the token.
    /// </summary>
    public bool Sensitive
    {
        get
        { 
            return this.GetSensitive();
        }
        set
        {
            this.SetSensitive(value);
        }
    }
    
    public bool CanEncrypt
    {
        get
        { 
            return this.GetCanEncrypt();
        }
        set
        {
            this.SetCanEncrypt(value);
        }
    }
    
    public bool CanDecrypt
    {
        get
        { 
            return this.GetCanDecrypt();
        }
        set
        {
            this.SetCanDecrypt(value);
        }
    }
    
    public bool CanSign
    {
        get
        { 
            return this.GetCanSign();
        }
        set
        {
            this.SetCanSign(value);
        }
    }
    
    public bool CanVerify
    {
        get
        { 
            return this.GetCanVerify();
        }
        set
        {
            this.SetCanVerify(value);
        }
    }
    
    public bool CanWrap
    {
        get
        { 
            return this.GetCanWrap();
        }
        set
        {
            this.SetCanWrap(value);
        }
    }
    
    public bool CanUnwrap
    {
        get
        { 
            return this.GetCanUnwrap();
        }
        set
        {
            this.SetCanUnwrap(value);
        }
    }
    
    public bool Extractable
    {
        get
        { 
            return this.GetExtractable();
        }
        set
        {
            this.SetExtractable(value);
        }
    }
    
    public bool AlwaysSensitive
    {
        get
        { 
            return this.GetAlwaysSensitive();
        }
    }
    
    public bool NeverExtractable
    {
        get
        { 
            return this.GetNeverExtractable();
        }
    }
    
    /// <summary>
    /// Read-only property. In cached mode it returns the FPropChecksum array itself, so a caller
    /// that modifies the returned bytes modifies the cache.
    /// </summary>
    public byte[] Checksum
    {
        get
        { 
            return this.GetChecksum();
        }
    }
    
    public bool WrapWithTrusted
    {
        get
        { 
            return this.GetWrapWithTrusted();
        }
        set
        {
            this.SetWrapWithTrusted(value);
        }
    }
    
    public bool Trusted
    {
        get
        { 
            return this.GetTrusted();
        }
        set
        {
            this.SetTrusted(value);
        }
    }
    
	/// <summary>
	/// Returns the shared singleton, the same one GetClassType returns through Instance.
	/// </summary>
	public override TElPKCS11Object.MetaClass GetMetaClass()
	{
		return MetaClass.fInstance;
	}
					
	/// <summary>
	/// Descriptor for secret key objects, built the same way as the private-key MetaClass: a single
	/// instance is created by the static constructor, and it reports TElPKCS11SecretKeyObject and
	/// builds new instances.
	/// </summary>
	public class MetaClass : TElPKCS11KeyObject.MetaClass
	{
		internal static readonly MetaClass fInstance;
		
		public static MetaClass Instance
		{
			get
			{
				return MetaClass.fInstance;
			}
		}
		
		public override Type ActualType
		{
			get
			{
				return typeof(TElPKCS11SecretKeyObject);
			}
		}
		
		static MetaClass()
		{
			fInstance = new MetaClass();
		}
		
		public override object @new()
		{
			return new TElPKCS11SecretKeyObject();
		}
		
		/// <summary>
		/// The arguments pass unchanged to the matching TElPKCS11SecretKeyObject constructor.
		/// </summary>
		public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
		{
			return new TElPKCS11SecretKeyObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
		}
	}
	
	/// <summary>
	/// Both constructors only pass their arguments to TElPKCS11KeyObject and add no state of their
	/// own.
	/// </summary>
	public TElPKCS11SecretKeyObject() : base()
	{
	}
	
	public TElPKCS11SecretKeyObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider) : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
	{
	}
}

}   // namespace SBPKCS11Base
