/*
 * Represents a PKCS#11 domain-parameters object on a token and reports its key type. The key type
 * comes either straight from the token or from values cached by ReadProperties. Init tags the
 * object as otDomainParameters with object class 6. The nested MetaClass singleton lets callers
 * create instances by class reference through its two @new overloads, and GetClassType and
 * GetMetaClass both return that one shared instance.
 */
using System;
using System.Runtime.InteropServices;
using SBCryptoProv;


namespace SBPKCS11Base
{
	[ComVisible(true)]
	public class TElPKCS11DomainParametersObject : TElPKCS11Object
	{
		protected internal int FPropKeyType;
		protected internal int FPropPKCS11KeyType;

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		protected internal override void Init()
		{
			FObjectType = TSBPKCS11ObjectType.otDomainParameters;
			FObjectClass = 6/*CKO_DOMAIN_PARAMETERS*/;
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		protected internal override void Load()
		{
			base.Load();
		}

		protected internal override TElPKCS11Object.MetaClass GetClassType()
		{
			return TElPKCS11DomainParametersObject.MetaClass.Instance;
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		protected internal int GetKeyType()
		{
			int Result;
			// With caching off, each call reads attribute 256 from the token through the session
			// handle, so the result follows the token's current state; otherwise it returns the
			// value stored by the last ReadProperties call.
			if (!FUseCachedProperties)
				Result = TElPKCS11Utils.ConvertPKCS11KeyTypeToSBBKeyType((int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, 256/*KeyType*/, 0));
			else
				Result = FPropKeyType;
			return Result;
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		protected internal uint GetPKCS11KeyType()
		{
			uint Result;
			// Same choice as GetKeyType, but returns the raw PKCS#11 key type code without
			// converting it.
			if (!FUseCachedProperties)
				Result = TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, 256/*KeyType*/, 0);
			else
				Result = (uint)FPropPKCS11KeyType;
			return Result;
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		public override void ReadProperties()
		{
			// Base properties are read first; both key-type fields are then filled from the same
			// attribute, one converted and one raw, so the two cached getters agree with each
			// other.
			base.ReadProperties();
			FPropKeyType = TElPKCS11Utils.ConvertPKCS11KeyTypeToSBBKeyType((int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, 256/*KeyType*/, 0));
			FPropPKCS11KeyType = (int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, 256/*KeyType*/, 0);
		}

		// Triggers for Properties

		public int KeyType {
			get {
				return GetKeyType();
			}
		}

		public uint PKCS11KeyType {
			get {
				return GetPKCS11KeyType();
			}
		}
		
		// Methods

		public override TElPKCS11Object.MetaClass GetMetaClass()
		{
			return TElPKCS11DomainParametersObject.MetaClass.fInstance;
		}

		public TElPKCS11DomainParametersObject() : base()
		{
		}

		public TElPKCS11DomainParametersObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider) : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
		{
		}

		public class MetaClass : TElPKCS11Object.MetaClass
		{
			public MetaClass() : base()
			{
			}

			internal static readonly TElPKCS11DomainParametersObject.MetaClass fInstance;

			public static TElPKCS11DomainParametersObject.MetaClass Instance {
				get {
					return fInstance;
				}
			}
			public override Type ActualType {
				get {
					return typeof(TElPKCS11DomainParametersObject);
				}
			}
			 // Class MetaClass
			 // Class Constructor

			static MetaClass()
			{
				// The single MetaClass instance is built once by the static constructor, so
				// Instance and fInstance name the same object.
				fInstance = new TElPKCS11DomainParametersObject.MetaClass();
			}

			public override System.Object @new()
			{
				return new TElPKCS11DomainParametersObject();
			}

			public override System.Object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPKCS11DomainParametersObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
			}
		}
	} // TElPKCS11DomainParametersObject
} // namespace SBPKCS11Base
