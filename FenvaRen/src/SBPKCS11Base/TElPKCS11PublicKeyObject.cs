using System;
using SBUtils;
using System.Runtime.InteropServices;
using SBCustomCrypto;
using SBPublicKeyCrypto;

namespace SBPKCS11Base
{
	/// <summary>
	/// Represents PKCS#11 public key objects.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS11PublicKeyObject : TElPKCS11KeyObject
	{
		protected internal byte[] FPropSubject;

		protected internal bool FPropCanEncrypt;

		protected internal bool FPropCanVerify;

		protected internal bool FPropCanVerifyDetached;

		protected internal bool FPropCanWrap;

		protected internal bool FPropTrusted;

		/// <summary>
		/// Initializes the <see cref="TElPKCS11PublicKeyObject"/> object.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        protected internal override void Init()
		{
			// The object class uses the PKCS#11 public key class constant, so this object matches
			// public key objects on the token.
			FObjectType = TSBPKCS11ObjectType.otPublicKey;
			FObjectClass = TElPKCS11CryptokiConstants.CKO_PUBLIC_KEY;
		}

		/// <summary>
		/// Loads the public key on the HSM or Smartcard.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override void Load()
		{
			base.Load();
		}

		/// <summary>
		/// Creates a suitable key material object.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        protected internal override void CreateKeyMaterial()
		{
			// A local alias of this is used to reach GetSuitableCryptoProvider.
			TElPKCS11PublicKeyObject _this = this;
	
			object o;
            // Any existing material is freed and the field set to null before a new instance is
            // made. If the key type is not a public key algorithm, FKeyMaterial stays null
            // afterwards.
            if (FKeyMaterial != null)
            {
			    o = FKeyMaterial;
			    SBUtils.__Global.FreeAndNil(ref o);
			    // FreeAndNil works on an object reference, so the field is copied into o and the
			    // result copied back. This leaves FKeyMaterial null.
			    FKeyMaterial = (TElKeyMaterial)(o);
            }

			if (SBConstants.__Global.IsPublicKeyAlgorithm(FKeyType))
			{
				try
				{
					o = new TElPublicKeyCryptoFactory(_this.GetSuitableCryptoProvider());
					try
					{
						// The factory is freed in finally, so it is released even when
						// CreateKeyInstance throws.
						FKeyMaterial = ((TElPublicKeyCryptoFactory)o).CreateKeyInstance(FKeyType);
					}
					finally
					{
						o = (TElPublicKeyCryptoFactory)o;
						SBUtils.__Global.FreeAndNil(ref o);
					}
					
					// Binding the session and object handles lets the material act on the key held
					// on the token. It is skipped when the factory returns no instance for this
					// type.
					if (FKeyMaterial != null)
					{
						(FKeyMaterial as TElPublicKeyMaterial).SessionHandle = FSession.Handle;
						(FKeyMaterial as TElPublicKeyMaterial).KeyHandle = FHandle;
					}
				}
				catch (Exception E)
				{
					// Whether the exception is rethrown depends on DefaultExceptionHandler. When
					// it is not rethrown, FKeyMaterial may stay null or hold material without
					// handles.
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
				}
			}
		}

		/// <summary>
		/// Returns the object class type for this object.
		/// </summary>
		protected internal override TElPKCS11Object.MetaClass GetClassType()
		{
			return TElPKCS11PublicKeyObject.MetaClass.Instance;
		}

		/// <summary>
		/// Gets the subject of the public key.
		/// </summary>
		/// <returns>Subject.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal byte[] GetSubject()
		{
			if (FUseCachedProperties)
				return FPropSubject;
			else
				return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_SUBJECT, new byte[]{}); 
		}

		/// <summary>
		/// Sets a value of the Subject property.
		/// </summary>
		/// <param name="Value">The Subject property value.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetSubject(byte[] Value)
		{
			// The value is written only to the token. FPropSubject keeps the value from the last
			// ReadProperties.
			TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_SUBJECT, Value);
		}

		/// <summary>
		/// Gets the ability to encrypt using this public key.
		/// </summary>
		/// <returns>Flag that indicates whether this key can be used for encryption.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal bool GetCanEncrypt()
		{
			if (FUseCachedProperties)
				return FPropCanEncrypt;
			else
				return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_ENCRYPT, false); 
		}

		/// <summary>
		/// Sets a value of the CanEncrypt property.
		/// </summary>
		/// <param name="Value">The CanEncrypt property value.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetCanEncrypt(bool Value)
		{
			// The cached flags are not updated by any setter. Call ReadProperties again to refresh
			// them.
			TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_ENCRYPT, Value);
		}

		/// <summary>
		/// Gets the ability to verify using this public key.
		/// </summary>
		/// <returns>Flag that indicates whether this key can be used for verification.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal bool GetCanVerify()
		{
			if (FUseCachedProperties)
				return FPropCanVerify;
			else
				return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_VERIFY_RECOVER, false); 
		}

		/// <summary>
		/// Sets a value of the CanVerify property.
		/// </summary>
		/// <param name="Value">The CanVerify property value.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetCanVerify(bool Value)
		{
			TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_VERIFY_RECOVER, Value);
		}

		/// <summary>
		/// Gets the ability to verify detached signatures using this public key.
		/// </summary>
		/// <returns>Flag that indicates whether this key can be used for detached signature verification.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal bool GetCanVerifyDetached()
		{
			if (FUseCachedProperties)
				return FPropCanVerifyDetached;
			else
				return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_VERIFY, false); 
		}

		/// <summary>
		/// Sets a value of the CanVerifyDetached property.
		/// </summary>
		/// <param name="Value">The CanVerifyDetached property value.</param>
		[System.Security.SecuritySafeCritical]
         protected internal void SetCanVerifyDetached(bool Value)
		{
			TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_VERIFY, Value);
		}

		/// <summary>
		/// Gets the ability to wrap using this public key.
		/// </summary>
		/// <returns>Flag that indicates whether this key can be used for encrypted wraps.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal bool GetCanWrap()
		{
			if (FUseCachedProperties)
				return FPropCanWrap;
			else
				return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_WRAP, false); 
		}

		/// <summary>
		/// Sets a value of the CanWrap property.
		/// </summary>
		/// <param name="Value">The CanWrap property value.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetCanWrap(bool Value)
		{
			TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_WRAP, Value);
		}

		/// <summary>
		/// Gets the trusted state of the public key.
		/// </summary>
		/// <returns>Trusted.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal bool GetTrusted()
		{
			if (FUseCachedProperties)
				return FPropTrusted;
			else
			{
				// In compatible mode the trusted flag is never queried and reads as false. Setting
				// it is also skipped, so it stays false.
				if (!FCompatibleMode)
					return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_TRUSTED, false); 
				else
					return false;
			}
		}

		/// <summary>
		/// Sets a value of the Trusted property.
		/// </summary>
		/// <param name="Value">The Trusted property value.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetTrusted(bool Value)
		{
			// Nothing is written in compatible mode. A later read still returns false.
			if (!FCompatibleMode)
				TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_TRUSTED, Value);
		}

		/// <summary>
		/// Frees internal cached properties and the object itself.
		/// </summary>
		public override void Destroy()
		{
			// The subject buffer is released first, then the base frees the key identifier and
			// drops the key material.
			SBUtils.__Global.ReleaseArray(ref FPropSubject);

			base.Destroy();
		}
		
		/// <summary>
		/// Reads all object properties at once.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        public override void ReadProperties()
		{
			// The base levels fill the key type, identifier, dates and flags before the public-key
			// attributes are read.
			base.ReadProperties();
			// Each attribute uses the same default as its getter. A missing attribute gives an
			// empty subject or a false flag.
			FPropSubject = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_SUBJECT, new byte[]{}); 
			FPropCanEncrypt = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_ENCRYPT, false); 
			FPropCanVerify = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_VERIFY_RECOVER, false); 
			FPropCanVerifyDetached = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_VERIFY, false); 
			FPropCanWrap = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_WRAP, false); 
			// The compatible-mode fallback matches GetTrusted, so cached and uncached reads agree.
			if (!FCompatibleMode)
				FPropTrusted = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, 
					FHandle, TElPKCS11CryptokiConstants.CKA_TRUSTED, false); 
			else
				FPropTrusted = false;
		}

		/// <summary>
		/// Gets and sets the subject of the public key.
		/// </summary>
		public byte[] Subject
		{
			get
			{
				return GetSubject();
			}

			set
			{
				SetSubject(value);
			}
		}

		/// <summary>
		/// Gets or sets the ability to encrypt using this key.
		/// </summary>
		/// <returns>Flag that indicates whether this key can be used for encryption.</returns>
		public bool CanEncrypt
		{
			get
			{
				return GetCanEncrypt();
			}

			set
			{
				SetCanEncrypt(value);
			}
		}

		/// <summary>
		/// Gets and sets the ability to verify using this public key.
		/// </summary>
		public bool CanVerify
		{
			get
			{
				return GetCanVerify();
			}

			set
			{
				SetCanVerify(value);
			}
		}

		/// <summary>
		/// Gets and sets the ability to verify detached signatures using this public key.
		/// </summary>
		public bool CanVerifyDetached
		{
			get
			{
				return GetCanVerifyDetached();
			}

			set
			{
				SetCanVerifyDetached(value);
			}
		}

		/// <summary>
		/// Gets and sets the ability to wrap using this public key.
		/// </summary>
		public bool CanWrap
		{
			get
			{
				return GetCanWrap();
			}

			set
			{
				SetCanWrap(value);
			}
		}

		/// <summary>
		/// Gets and sets the trusted state of the public key.
		/// </summary>
		public bool Trusted
		{
			get
			{
				return GetTrusted();
			}

			set
			{
				SetTrusted(value);
			}
		}

		/// <summary>
		/// Overrides the base GetMetaClass() method.
		/// </summary>
		public override TElPKCS11Object.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TElPKCS11PublicKeyObject()
		{
		}
		
		public TElPKCS11PublicKeyObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session,
			TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
			base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
		{
		}
			
		/// <summary>
		/// The MetaClass class.
		/// </summary>
		public new class MetaClass : TElPKCS11KeyObject.MetaClass
		{
			internal static readonly MetaClass fInstance;
			
			/// <summary>
			/// The Instance property.
			/// </summary>
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			/// <summary>
			/// The ActualType property.
			/// </summary>
			public override System.Type ActualType
			{
				get
				{
					return typeof(TElPKCS11PublicKeyObject);
				}
			}
			
			/// <summary>
			/// Initializes the class data.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			/// <summary>
			/// Overrides the base new() method.
			/// </summary>
			public override object @new()
			{
				// The factory creates this exact type, so objects made through the metaclass get
				// public-key behavior.
				return new TElPKCS11PublicKeyObject();
			}
			
			/// <summary>
			/// Overloads the base new() method.
			/// </summary>
			public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session,
				TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPKCS11PublicKeyObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
			}
		}
	}
}
