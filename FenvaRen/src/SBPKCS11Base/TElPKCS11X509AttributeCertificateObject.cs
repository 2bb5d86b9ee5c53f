using System;
using SBUtils;
using System.Runtime.InteropServices;

namespace SBPKCS11Base
{
	/// <summary>
	/// Represents an X.509 attribute certificate.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS11X509AttributeCertificateObject : TElPKCS11CertificateObject
	{
		protected internal byte[] FPropOwner;

		protected internal byte[] FPropACIssuer;

		protected internal byte[] FPropSerialNumber;

		protected internal byte[] FPropAttrTypes;

		protected internal byte[] FPropValue;

		/// <summary>
		/// Initializes the <see cref="TElPKCS11X509AttributeCertificateObject"/> object.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        protected internal override void Init()
		{
			// Init sets the object type and class that identify this object kind. The value
			// assigned to FObjectClass is kept exactly as it is.
			FObjectType = TSBPKCS11ObjectType.otX509AttributeCertificate;
			FObjectClass = 1u;
		}

		/// <summary>
		/// Loads the object on the token.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        protected internal override void Load()
		{
			base.Load();

		}

		/// <summary>
		/// Gets the object class type.
		/// </summary>
		protected internal override TElPKCS11Object.MetaClass GetClassType()
		{
			// Returns the shared singleton, so all instances of this class report the same
			// metaclass object.
			return TElPKCS11X509AttributeCertificateObject.MetaClass.Instance;
		}

		/// <summary>
		/// Gets the owner of the attribute certificate.
		/// </summary>
		/// <returns>Attribute certificate owner.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal byte[] GetOwner()
		{
			// When FUseCachedProperties is set this returns whatever ReadProperties last stored,
			// so a value changed on the token since then is not seen until ReadProperties runs
			// again.
			if (FUseCachedProperties)
				return FPropOwner;
			else
				return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_OWNER, new byte[]{}); 
		}

		/// <summary>
		/// Gets the AC issuer for this attribute certificate object.
		/// </summary>
		/// <returns>AC issuer.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal byte[] GetACIssuer()
		{
			// An empty array is passed as the default that the helper works with when it does not
			// return the attribute.
			if (FUseCachedProperties)
				return FPropACIssuer;
			else
				return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_AC_ISSUER, new byte[]{}); 
		}

		/// <summary>
		/// Sets a value for the ACIssuer property.
		/// </summary>
		/// <param name="Value">The ACIssuer value to set.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetACIssuer(byte[] Value)
		{
			// The value is written straight to the token. The cached copy in FPropACIssuer is not
			// updated, so a cached read returns the old value until ReadProperties is called
			// again.
			TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_AC_ISSUER, Value);
		}

		/// <summary>
		/// Gets the serial number for this attribute certificate object.
		/// </summary>
		/// <returns>Serial number.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal byte[] GetSerialNumber()
		{
			if (FUseCachedProperties)
				return FPropSerialNumber;
			else
				return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_SERIAL_NUMBER, new byte[]{}); 
		}

		/// <summary>
		/// Sets a value of the SerialNumber property.
		/// </summary>
		/// <param name="Value">The SerialNumber value to set.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetSerialNumber(byte[] Value)
		{
			// The value is written only to the token. FPropSerialNumber keeps the value from the
			// last ReadProperties.
			TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_SERIAL_NUMBER, Value);
		}

		/// <summary>
		/// Gets the attribute types.
		/// </summary>
		/// <returns>Attribute types.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal byte[] GetAttrTypes()
		{
			if (FUseCachedProperties)
				return FPropAttrTypes;
			else
				return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_ATTR_TYPES, new byte[]{});  
		}

		/// <summary>
		/// Sets a value of the AttrTypes property.
		/// </summary>
		/// <param name="Value">The AttrTypes value to set.</param>
		[System.Security.SecuritySafeCritical]
        protected internal void SetAttrTypes(byte[] Value)
		{
			// The value is written only to the token. FPropAttrTypes keeps the value from the last
			// ReadProperties.
			TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_ATTR_TYPES, Value);
		}

		/// <summary>
		/// Gets the certificate value.
		/// </summary>
		/// <returns>Certificate value.</returns>
		[System.Security.SecuritySafeCritical]
        protected internal byte[] GetValue()
		{
			if (FUseCachedProperties)
				return FPropValue;
			else
				return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_VALUE, new byte[]{}); 
		}

		/// <summary>
		/// Frees internal cached properties and the object itself.
		/// </summary>
		public override void Destroy()
		{
			// The cached buffers are released before base.Destroy, while this object's fields are
			// still reachable.
			SBUtils.__Global.ReleaseArrays(ref FPropOwner, ref FPropACIssuer, ref FPropSerialNumber, 
				ref FPropAttrTypes, ref FPropValue);
			
			base.Destroy();
		}
		
		/// <summary>
		/// Reads all object properties at once.
		/// </summary>
		[System.Security.SecuritySafeCritical]
        public override void ReadProperties()
		{
			// The base class fills its own cached fields first, then this level adds its own. Keep
			// this order so every level of the cache is filled after one call.
			base.ReadProperties();

			// The same attributes and defaults are read here as in the getters, so cached and
			// uncached reads give the same result for an unchanged object.
			FPropOwner = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_OWNER, new byte[]{}); 
			FPropACIssuer = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_AC_ISSUER, new byte[]{}); 
			FPropSerialNumber = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_SERIAL_NUMBER, new byte[]{}); 
			FPropAttrTypes = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_ATTR_TYPES, new byte[]{});  
			FPropValue = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, TElPKCS11CryptokiConstants.CKA_VALUE, new byte[]{}); 
		}

		/// <summary>
		/// Gets the owner of the attribute certificate.
		/// </summary>
		public byte[] Owner
		{
			// Owner has no setter at this level, so the owner can only be read.
			get
			{
				return GetOwner();
			}
		}


		/// <summary>
		/// Gets and sets the AC Issuer.
		/// </summary>
		public byte[] ACIssuer
		{
			get
			{
				return GetACIssuer();
			}

			set
			{
				SetACIssuer(value);
			}
		}


		/// <summary>
		/// Gets and sets the serial number.
		/// </summary>
		public byte[] SerialNumber
		{
			get
			{
				return GetSerialNumber();
			}

			set
			{
				SetSerialNumber(value);
			}
		}


		/// <summary>
		/// Gets and sets the attribute types.
		/// </summary>
		public byte[] AttrTypes
		{
			get
			{
				return GetAttrTypes();
			}

			set
			{
				SetAttrTypes(value);
			}
		}


		/// <summary>
		/// Gets the certificate itself.
		/// </summary>
		public byte[] Value
		{
			// Value has no setter, so the certificate body can only be read through this class.
			get
			{
				return GetValue();
			}
		}


		/// <summary>
		/// Overrides the base GetMetaClass() method.
		/// </summary>
		public override TElPKCS11Object.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TElPKCS11X509AttributeCertificateObject()
		{
		}
		
		public TElPKCS11X509AttributeCertificateObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session,
			TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
			base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
		{
		}
			
		/// <summary>
		/// The MetaClass class.
		/// </summary>
		public class MetaClass : TElPKCS11CertificateObject.MetaClass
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
					return typeof(TElPKCS11X509AttributeCertificateObject);
				}
			}
			
			/// <summary>
			/// Initializes the class data.
			/// </summary>
			static MetaClass()
			{
				// The singleton is created once, by the static constructor, before Instance or
				// fInstance is first used.
				fInstance = new MetaClass();
			}
			
			/// <summary>
			/// Overrides the base new() method.
			/// </summary>
			public override object @new()
			{
				// The factory lets code holding only the metaclass create instances of this exact
				// type.
				return new TElPKCS11X509AttributeCertificateObject();
			}
			
			/// <summary>
			/// Overloads the base new() method.
			/// </summary>
			public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session,
				TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				// Passes all arguments through unchanged, so objects built by the factory match
				// objects built directly with this constructor.
				return new TElPKCS11X509AttributeCertificateObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
			}
		}
	}
}
