using System;
using SBUtils;
using System.Runtime.InteropServices;
using SBCustomCrypto;

namespace SBPKCS11Base
{
	/// <summary>
	/// Represents all key objects on the PKCS#11 cryptoki token.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS11KeyObject : TElPKCS11Object
	{
		protected internal int FKeyType;

		protected internal TElKeyMaterial FKeyMaterial;

		protected internal int FPropKeyType;

		protected internal int FPropPKCS11KeyType;

		protected internal byte[] FPropKeyID;

		protected internal DateTime FPropStartDate;

		protected internal DateTime FPropEndDate;

		protected internal bool FPropDerive;

		protected internal bool FPropLocal;

		/// <summary>
		/// Initializes the <see cref="TElPKCS11KeyObject"/> object.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        protected internal override void Init()
		{
			// Init marks this base key object with an unknown type. FObjectClass is set to
			// uint.MaxValue, so it matches no specific object class; subclasses override both
			// values.
			FObjectType = TSBPKCS11ObjectType.otUnknown;
			FObjectClass = uint.MaxValue;
		}
		
		/// <summary>
		/// Loads the key on the HSM or Smartcard.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        protected internal override void Load()
		{
			base.Load();

		}
		
		/// <summary>
		/// Gets the key material object.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        protected internal TElKeyMaterial GetKeyMaterial()
		{
			// The key material is created lazily on first access. If CreateKeyMaterial leaves it
			// null, every call tries again and may return null.
			if (FKeyMaterial == null)
				CreateKeyMaterial();
			return FKeyMaterial;
		}

		/// <summary>
		/// Creates a suitable key material object.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        protected internal virtual void CreateKeyMaterial()
		{
		}
		
		/// <summary>
		/// Returns the object class type for this object.
		/// </summary>
		protected internal override TElPKCS11Object.MetaClass GetClassType()
		{
			return TElPKCS11KeyObject.MetaClass.Instance;
		}

		/// <summary>
		/// Gets the key type.
		/// </summary>
		/// <returns>The SBB key type that corresponds to the specified PKCS#11 key type.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal int GetKeyType()
		{
			// The 0 default is passed through the key type conversion, so an unanswered query
			// yields whatever SBB type 0 converts to.
			if (!FUseCachedProperties)
				return TElPKCS11Utils.ConvertPKCS11KeyTypeToSBBKeyType((int)TElPKCS11Utils.
					GetULongAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_KEY_TYPE, 0));
			else
				return FPropKeyType;
		}
		
		/// <summary>
		/// Returns the PKCS#11 key type of the key.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        protected internal uint GetPKCS11KeyType()
		{
			if (!FUseCachedProperties)
				return TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, 
					TElPKCS11CryptokiConstants.CKA_KEY_TYPE, 0);
			else
				return (uint)FPropPKCS11KeyType;
		}

		/// <summary>
		/// Gets the key identifier.
		/// </summary>
		/// <returns>Key identifier.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal byte[] GetKeyID()
		{
			if (!FUseCachedProperties)
				return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, 
					TElPKCS11CryptokiConstants.CKA_ID, new byte[]{}); 
			else
				return FPropKeyID;
		}
		
		/// <summary>
		/// Sets a value for the KeyID property.
		/// </summary>
		/// <param name="Value">The KeyID value to set.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetKeyID(byte[] Value)
		{
			// The value is written only to the token. A cached read keeps FPropKeyID until
			// ReadProperties runs again.
			TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, 
				TElPKCS11CryptokiConstants.CKA_ID, Value);
		}
		
		/// <summary>
		/// Gets the start date property of the key.
		/// </summary>
		/// <returns>Start date.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal DateTime GetStartDate()
		{
			if (!FUseCachedProperties)
			{
				// Compatible mode skips the token query entirely and returns the zero OLE date.
				// Callers cannot tell this apart from a token that really holds that date.
				if (!FCompatibleMode)
					return TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, 
						TElPKCS11CryptokiConstants.CKA_START_DATE, DateTime.FromOADate(0));
				else
					return DateTime.FromOADate(0);
			}
			else
				return FPropStartDate;
		}
		
		/// <summary>
		/// Sets a value of the StartDate property.
		/// </summary>
		/// <param name="Value">The StartDate property value.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetStartDate(DateTime Value)
		{
			// In compatible mode the write is silently skipped. A later read then returns the zero
			// OLE date, not Value.
			if (!FCompatibleMode)
				TElPKCS11Utils.SetDateAttribute(FModule, FSession.Handle, FHandle, 
					TElPKCS11CryptokiConstants.CKA_START_DATE, Value);
		}
		
		/// <summary>
		/// Gets the end date property of the key.
		/// </summary>
		/// <returns>End date.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal DateTime GetEndDate()
		{
			if (!FUseCachedProperties)
			{
				if (!FCompatibleMode)
					return TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, 
						TElPKCS11CryptokiConstants.CKA_END_DATE, DateTime.FromOADate(0));
				else
					return DateTime.FromOADate(0);
			}
			else
				return FPropEndDate;
		}
		
		/// <summary>
		/// Sets a value of the EndDate property.
		/// </summary>
		/// <param name="Value">The EndDate property value.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetEndDate(DateTime Value)
		{
			// As with StartDate, nothing is written in compatible mode.
			if (!FCompatibleMode)
				TElPKCS11Utils.SetDateAttribute(FModule, FSession.Handle, FHandle,
					TElPKCS11CryptokiConstants.CKA_END_DATE, Value);
		}
		
		/// <summary>
		/// Gets the derive state of the key.
		/// </summary>
		/// <returns>Derive.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal bool GetDerive()
		{
			if (!FUseCachedProperties)
				return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, 
					TElPKCS11CryptokiConstants.CKA_DERIVE, false);
			else
				return FPropDerive;
		}
		
		/// <summary>
		/// Sets a value of the Derive property.
		/// </summary>
		/// <param name="Value">The Derive property value.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetDerive(bool Value)
		{
			// The write is not reflected in FPropDerive.
			TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle,
				TElPKCS11CryptokiConstants.CKA_DERIVE, Value);
		}
		
		/// <summary>
		/// Gets the local state of the key.
		/// </summary>
		/// <returns>Local.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal bool GetLocal()
		{
			if (!FUseCachedProperties)
				return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, 
					TElPKCS11CryptokiConstants.CKA_LOCAL, false);
			else
				return FPropLocal;
		}

		/// <summary>
		/// Frees internal cached properties and the object itself.
		/// </summary>
		public override void Destroy()
		{
			// The reference is only dropped here, not freed. Anything else still holding the key
			// material keeps it alive.
			FKeyMaterial = null;
			
			// FPropKeyID is the only cached buffer at this level. The dates, flags and key types
			// are value types and need no release.
			SBUtils.__Global.ReleaseArray(ref FPropKeyID);

			base.Destroy();
		}
		
		/// <summary>
		/// Reads all object properties at once.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        public override void ReadProperties()
		{
			base.ReadProperties();
			// The key type attribute is read twice. Once it is converted to the SBB key type, and
			// once it is kept as the raw PKCS#11 value, so both getters can answer from the cache.
			FPropKeyType = TElPKCS11Utils.ConvertPKCS11KeyTypeToSBBKeyType((int)TElPKCS11Utils.GetULongAttribute(FModule, 
				FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_KEY_TYPE, 0));
			// The ulong attribute is stored in an int field. GetPKCS11KeyType casts it back to
			// uint, so the bit pattern survives the round trip.
			FPropPKCS11KeyType = (int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, 
				TElPKCS11CryptokiConstants.CKA_KEY_TYPE, 0);
			FPropKeyID = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, 
				TElPKCS11CryptokiConstants.CKA_ID, new byte[]{}); 

			// In compatible mode the date attributes are never queried. Both dates fall back to
			// DateTime.FromOADate(0), which is 30 December 1899, the same value the uncached
			// getters return.
			if (!FCompatibleMode)
			{
				FPropStartDate = TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, 
					TElPKCS11CryptokiConstants.CKA_START_DATE, DateTime.FromOADate(0));
				FPropEndDate = TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, 
					TElPKCS11CryptokiConstants.CKA_END_DATE, DateTime.FromOADate(0));
			}
			else
			{
				FPropStartDate = DateTime.FromOADate(0);
				FPropEndDate = DateTime.FromOADate(0);
			}
			FPropDerive = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, 
				TElPKCS11CryptokiConstants.CKA_DERIVE, false);
			FPropLocal = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, 
				TElPKCS11CryptokiConstants.CKA_LOCAL, false);
		}
		
		/// <summary>
		/// Gets the key type of this key object.
		/// </summary>
		public int KeyType
		{
			get
			{
				return GetKeyType();
			}
		}


		/// <summary>
		/// Gets the PKCS#11 key type of this key object.
		/// </summary>
		public uint PKCS11KeyType
		{
			get
			{
				return GetPKCS11KeyType();
			}
		}


		/// <summary>
		/// Gets and sets the Key identifier attribute for the key.
		/// </summary>
		public byte[] KeyID
		{
			get
			{
				return GetKeyID();
			}

			set
			{
				SetKeyID(value);
			}
		}


		/// <summary>
		/// Gets and sets the start date attribute for the key.
		/// </summary>
		public DateTime StartDate
		{
			get
			{
				return GetStartDate();
			}

			set
			{
				SetStartDate(value);
			}
		}


		/// <summary>
		/// Gets and sets the end date attribute for the key.
		/// </summary>
		public DateTime EndDate
		{
			get
			{
				return GetEndDate();
			}

			set
			{
				SetEndDate(value);
			}
		}


		/// <summary>
		/// Gets and sets the Derive attribute for the key.
		/// </summary>
		public bool Derive
		{
			get
			{
				return GetDerive();
			}

			set
			{
				SetDerive(value);
			}
		}


		/// <summary>
		/// Gets the Local attribute for the key.
		/// </summary>
		public bool Local
		{
			// Local has no setter, so this flag can only be read.
			get
			{
				return GetLocal();
			}
		}
		
		/// <summary>
		/// Gets the key material of this key.
		/// </summary>
		public TElKeyMaterial KeyMaterial
		{
			get
			{
				return GetKeyMaterial();
			}
		}

		/// <summary>
		/// Overrides the base GetMetaClass() method.
		/// </summary>
		public override TElPKCS11Object.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TElPKCS11KeyObject()
		{
		}
		
		public TElPKCS11KeyObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session,
			TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
			base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
		{
		}
			
		/// <summary>
		/// The MetaClass class.
		/// </summary>
		public class MetaClass : TElPKCS11Object.MetaClass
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
					return typeof(TElPKCS11KeyObject);
				}
			}
			
			/// <summary>
			/// Initializes the class data.
			/// </summary>
			static MetaClass()
			{
				// The static constructor guarantees a single shared instance before first use.
				fInstance = new MetaClass();
			}
			
			/// <summary>
			/// Overrides the base new() method.
			/// </summary>
			public override object @new()
			{
				return new TElPKCS11KeyObject();
			}
			
			/// <summary>
			/// Overloads the base new() method.
			/// </summary>
			public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session,
				TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPKCS11KeyObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
			}
		}
	}
}
