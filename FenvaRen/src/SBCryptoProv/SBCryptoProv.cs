using System;


using SBUtils;
using System.Runtime.InteropServices;using SBStrUtils;


namespace SBCryptoProv
{
	
	/// <summary>
	/// A base abstract prototype class for a crypto object.
	/// </summary>
	[ComVisible(true)] public abstract class TElCustomCryptoObject : TSBDisposableBase
	{
		/// <summary>
		/// Holds a copy of the hosting provider's unique ID, taken at construction. It lets the
		/// object be matched to its owner by identity bytes instead of by reference.
		/// </summary>
		protected internal byte[] FOwnerUniqueID;
		protected internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// No code shown here assigns this field, so KeyContainer returns null until a derived
		/// class or the provider sets it.
		/// </summary>
		protected internal TElCustomCryptoKeyContainer FKeyContainer;
		
		/// <summary>
		/// Backs the IsExportable property. All of the public properties below only forward to
		/// these abstract accessors, so the values come entirely from the concrete provider's
		/// implementation.
		/// </summary>
		protected internal abstract bool GetIsExportable();
		
		protected internal abstract bool GetIsPersistent();
		
		protected internal abstract string GetObjectHandle();
		
		/// <summary>
		/// Backs Size and reports the object's size in memory. The unit and meaning are set by the
		/// implementing provider.
		/// </summary>
		protected internal abstract long GetSize();
		
		/// <summary>
		/// Creates a duplicate of this object.
		/// </summary>
		/// <returns>The duplicate of this object.</returns>
		public abstract TElCustomCryptoObject Clone(TElCPParameters Params = null);		
		
		/// <summary>
		/// Clears the internal object buffer.
		/// </summary>
		public abstract void Clear();		
		
		/// <summary>
		/// Resets the internal crypto provider object.
		/// </summary>
		public abstract void Reset();		
		
		/// <summary>
		/// Copies the transient (in-memory) key to a persistent storage.
		/// </summary>
		public abstract void Persistentiate(TElCPParameters Params = null);		
		
		/// <summary>
		/// Updates the persistent key in the internal storage provider.
		/// </summary>
		public abstract void Update(TElCPParameters Params = null);		
		
		/// <summary>
		/// Same as Update method
		/// </summary>
		public abstract void Commit(TElCPParameters Params = null);		
		
		/// <summary>
		/// Gets the crypto provider object property.
		/// </summary>
		/// <param name="PropID">The identifier of the property.</param>
		/// <param name="Default">The default value which is to be returned if the property is not found.</param>
		/// <returns>The property.</returns>
		public abstract byte [] GetObjectProp(byte [] PropID, byte [] Default = null);		
		
		/// <summary>
		/// Sets the crypto provider object property.
		/// </summary>
		/// <param name="PropID">The identifier of the property.</param>
		/// <param name="Value">The property to be set.</param>
		public abstract void SetObjectProp(byte [] PropID, byte [] Value);		
		
		/// <summary>
		/// Retrieves an attribute value.
		/// </summary>
		/// <param name="AttrID">An identifier of the requested attribute.</param>
		/// <param name="Protected">Output; specifies whether the attribute is protected (non-enumerable).</param>
		/// <param name="Default">Default value which is to be returned when the attribute cannot be found.</param>
		/// <returns>A specified attribute.</returns>
		public abstract byte [] GetObjectAttribute(byte [] AttrID, ref bool Protected, byte [] Default = null);		
		
		
		/// <summary>
		/// Sets an attribute value.
		/// </summary>
		/// <param name="AttrID">An identifier of the attribute.</param>
		/// <param name="AttrValue">A value of the attribute.</param>
		/// <param name="Protected">If <c>True</c>, the attribute would not be included in the attributes enumeration list.</param>
		public abstract void SetObjectAttribute(byte [] AttrID, byte [] AttrValue, bool Protected);		

		/// <summary>
		/// Reads the entire object body as an unstructured byte array object from the Stream.
		/// </summary>
		public abstract void GetData(System.IO.Stream Stream);
		
		/// <summary>
		/// Reads the entire object body as an unstructured byte array object to a byte array.
		/// </summary>
		public abstract byte [] GetData();		
		
		/// <summary>
		/// Writes the entire object body as an unstructured byte array object to the Stream.
		/// </summary>
		public abstract void PutData(System.IO.Stream Stream);
		
		/// <summary>
		/// Writes the entire object body as an unstructured byte array object to a byte array.
		/// </summary>
		public abstract void PutData(byte [] Data, int StartIndex, int Count);
		
		/// <summary>Gets the object type.</summary>
		/// <remarks>This method is a shorthand for GetObjectProp(SB_OBJPROP_OBJECT_TYPE);</remarks>
		protected internal byte[] GetObjectType()
		{
			// Passes an empty array, not null, as the default, so a provider that has no object
			// type returns an empty array and callers can test its length without a null check.
			return GetObjectProp((byte[])__Global.SB_OBJPROP_OBJECT_TYPE, SBUtils.__Global.EmptyArray());
		}
		
		/// <summary>Creates an instance of TElCustomCryptoObject</summary>
		/// <param name="CryptoProvider">A crypto provider that will be hosting this object</param>
		public TElCustomCryptoObject(TElCustomCryptoProvider CryptoProvider)
		{
			// Every object is bound to the provider passed in at construction. Nothing shown here
			// ever reassigns FCryptoProvider, so the CryptoProvider property keeps returning that
			// provider.
			FCryptoProvider = CryptoProvider;
			// Keeps its own copy of the provider's unique ID, so the recorded owner stays the same
			// even if the provider's array is changed or reused later. CryptoProvider must not be
			// null, because its FUniqueID is read here.
			FOwnerUniqueID = SBUtils.__Global.CloneArray(CryptoProvider.FUniqueID);
		}
		
		
		/// <summary>
		/// <c>True</c> if the object's body can be exported.
		/// </summary>
		public bool IsExportable
		{
			get
			{
				return GetIsExportable();
			}
		}
		
		
		/// <summary>
		/// <c>True</c> if the object is persistent.
		/// </summary>
		public bool IsPersistent
		{
			get
			{
				return GetIsPersistent();
			}
		}
		
		
		/// <summary>
		/// Size of the object in memory.
		/// </summary>
		public long Size
		{
			get
			{
				return GetSize();
			}
		}
		
		
		/// <summary>
		/// A crypto provider object which is hosting this object.
		/// </summary>
		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider;
			}
		}
		
		
		/// <summary>
		/// A key container which is associated with this object.
		/// </summary>
		public TElCustomCryptoKeyContainer KeyContainer
		{
			get
			{
				return FKeyContainer;
			}
		}
		
		
		/// <summary>
		/// A crypto provider dependent object handle.
		/// </summary>
		public string ObjectHandle
		{
			get
			{
				return GetObjectHandle();
			}
		}
		
		/// <summary>The type of the object.</summary>
		/// <remarks>Retrieves the value of SB_OBJPROP_OBJECT_TYPE object property of the crypto object.</remarks>
		public byte [] ObjectType
		{
			get
			{
				// Calls through a local reference to this object. The result is the same as
				// calling GetObjectType directly, which is a GetObjectProp lookup with an empty
				// default.
				TElCustomCryptoObject __objref = this;
				return __objref.GetObjectType();
			}
		}


		/// <summary>
		/// Returns the metaclass singleton for this type. Derived types override it so a caller
		/// holding a base reference can reach the factory for the actual type.
		/// </summary>
		public virtual TElCustomCryptoObject.MetaClass GetMetaClass() { return SBCryptoProv.TElCustomCryptoObject.MetaClass.Instance; }
		
		#region TElCustomCryptoObject MetaClass
		/// <summary>
		/// Class-reference descriptor. It acts as a factory and type handle, so code can create and
		/// identify crypto object types without knowing the concrete class at compile time.
		/// </summary>
		public class MetaClass
		{
			internal static readonly MetaClass fInstance = null;
			/// <summary>
			/// The static constructor builds the single instance once per AppDomain, before
			/// Instance is first read.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			/// <summary>
			/// The base descriptor cannot create an abstract object, so it throws. Each concrete
			/// object type's metaclass must override this to return a new instance bound to the
			/// given provider.
			/// </summary>
			public virtual object @new(TElCustomCryptoProvider CryptoProvider) { throw new Exception("abstract method"); }
			
			/// <summary>
			/// Derived metaclasses override this to report their own type. Without the override,
			/// type checks would see the base type.
			/// </summary>
			public virtual Type ActualType
			{
				get
				{
					return typeof(TElCustomCryptoObject);
				}
			}
		} // of class MetaClass
		#endregion
	} // of class TElCustomCryptoObject
	


	
	/// <summary>
	/// A base abstract prototype class for a cipher and hash context.
	/// </summary>
	[ComVisible(true)] public abstract class TElCustomCryptoContext : TSBDisposableBase
	{
		/// <summary>
		/// Never assigned in this base class, because the constructor is empty. A derived context
		/// must set it, or else both CryptoProvider and Provider return null.
		/// </summary>
		protected internal TElCustomCryptoProvider FProvider;
		
		
		protected internal abstract int GetAlgorithm();
		
		protected internal abstract int GetAlgorithmClass();
		

		
		protected internal abstract int GetKeySize();
		
		protected internal abstract void SetKeySize(int Value);		
		
		protected internal abstract int GetBlockSize();
		
		protected internal abstract void SetBlockSize(int Value);		
		
		protected internal abstract int GetDigestSize();
		
		protected internal abstract void SetDigestSize(int Value);		
		
		protected internal abstract int GetMode();
		
		protected internal abstract void SetMode(int Value);		
		
		protected internal abstract int GetPadding();
		
		protected internal abstract void SetPadding(int Value);		
		

		
		public abstract byte [] GetContextProp(byte [] PropID, byte [] Default = null);		
		
		public abstract void SetContextProp(byte [] PropID, byte [] Value);		
		
		
		/// <summary>Returns a copy of the current context object.</summary>
		public abstract TElCustomCryptoContext Clone(TElCPParameters Params = null);		
		
		/// <summary>Estimates the size of the output buffer.</summary>
		/// <param name="InSize">The size of the message.</param>
		public abstract long EstimateOutputSize(long InSize);
		
		/// <summary>An identifier of the encryption algorithm context.</summary>
		public int Algorithm
		{
			// Algorithm and AlgorithmClass are read-only. The algorithm is fixed when the context
			// is created, and only the size, mode and padding parameters can be changed
			// afterwards.
			get
			{
				return GetAlgorithm();
			}
		}
		
		
		/// <summary>Crypto provider that the object belongs to.</summary>
		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FProvider;
			}
		}
		
		
		/// <summary>Size of the key used for encryption/decryption.</summary>
		public int KeySize
		{
			get
			{
				return GetKeySize();
			}
			// Forwards straight to the provider. Any range or validity check on the key size, and
			// whether it can be changed after the key is set, is up to the implementation.
			set
			{
				SetKeySize(value);
			}
		}
		
		/// <summary>Size of a block.</summary>
		public int BlockSize
		{
			get
			{
				return GetBlockSize();
			}
			set
			{
				SetBlockSize(value);
			}
		}
		
		/// <summary>Size of a digest.</summary>
		public int DigestSize
		{
			get
			{
				return GetDigestSize();
			}
			set
			{
				SetDigestSize(value);
			}
		}
		
		/// <summary>The algorithm mode.</summary>
		public int Mode
		{
			get
			{
				return GetMode();
			}
			set
			{
				SetMode(value);
			}
		}
		
		/// <summary>The algorithm padding.</summary>
		public int Padding
		{
			// Mode and Padding are plain integer codes. Their meaning and allowed values are set
			// by the provider implementing the context, not checked here.
			get
			{
				return GetPadding();
			}
			set
			{
				SetPadding(value);
			}
		}
		
		/// <summary>The class of the algorithm.</summary>
		public int AlgorithmClass
		{
			get
			{
				return GetAlgorithmClass();
			}
		}
		
		/// <summary>A crypto provider object this context belongs to.</summary>
		public TElCustomCryptoProvider Provider
		{
			// Returns the same field as CryptoProvider. Both names are kept so callers can use
			// either one.
			get
			{
				return FProvider;
			}
		}
		
		
		/// <summary>
		/// Protected, so only a derived context can be created. Such a class is responsible for
		/// setting FProvider.
		/// </summary>
		protected TElCustomCryptoContext()
		{
		}
	} // of class TElCustomCryptoContext
	

	/// <summary>
	/// A base class for all crypto provider options objects.
	/// </summary>
	[ComVisible(true)] public class TElCustomCryptoProviderOptions
	{
		/// <summary>
		/// MaxPublicKeySize defaults to 8192. This base class stores the value without checking it
		/// and does not enforce it.
		/// </summary>
		protected int FMaxPublicKeySize;
		protected bool FStoreKeys;
		protected bool FAutoGenerateKeyIDs;
		
		/// <summary>Initializes the options object.</summary>
		protected virtual void Init()
		{
			FMaxPublicKeySize = 8192;
			// Keys are not stored by default, and key IDs are generated automatically by default.
			// A provider made with default options behaves this way unless the options are
			// changed.
			FStoreKeys = false;
			FAutoGenerateKeyIDs = true;
		}
		
		/// <summary>Creates an instance of TElCustomCryptoProviderOptions</summary>
		public TElCustomCryptoProviderOptions()
		{
			// The defaults are applied through the virtual Init, so a derived options class can
			// supply its own defaults by overriding it.
			Init();
		}
		
		/// <summary>Assigns the options object.</summary>
		/// <param name="Options">An options object whose properties are to be assigned to this object.</param>
		public virtual void Assign(TElCustomCryptoProviderOptions Options)
		{
			FMaxPublicKeySize = Options.FMaxPublicKeySize;
			FStoreKeys = Options.FStoreKeys;
			FAutoGenerateKeyIDs = Options.FAutoGenerateKeyIDs;
		}
		
		/// <summary>The maximum size of a public key.</summary>
		public int MaxPublicKeySize
		{
			get
			{
				return FMaxPublicKeySize;
			}
			set
			{
				FMaxPublicKeySize = value;
			}
		}
		
		/// <summary>Specifies whether the provider stores keys.</summary>
		public bool StoreKeys
		{
			get
			{
				return FStoreKeys;
			}
			set
			{
				FStoreKeys = value;
			}
		}
		
		/// <summary>Specifies whether key IDs are generated automatically.</summary>
		public bool AutoGenerateKeyIDs
		{
			get
			{
				return FAutoGenerateKeyIDs;
			}
			set
			{
				FAutoGenerateKeyIDs = value;
			}
		}
	} // of TElCustomCryptoProviderOptions
	

	/// <summary>
	/// A base abstract prototype class for a blackbox cryptographic provider objects.
	/// </summary>
	[ComVisible(true)] public abstract class TElBlackboxCryptoProvider : TElCustomCryptoProvider
	{
		/// <summary>
		/// Returns this class's own metaclass, so a provider reached through a
		/// TElCustomCryptoProvider reference still reports TElBlackboxCryptoProvider as its actual
		/// type.
		/// </summary>
		public override TElCustomCryptoProvider.MetaClass GetMetaClass() { return SBCryptoProv.TElBlackboxCryptoProvider.MetaClass.Instance; }
		
		#region TElBlackboxCryptoProvider MetaClass
		/// <summary>
		/// Hides the base Instance with new, so TElBlackboxCryptoProvider.MetaClass.Instance gives
		/// this descriptor, while the virtual members still dispatch through the base type.
		/// </summary>
		new public class MetaClass : TElCustomCryptoProvider.MetaClass
		{
			internal static readonly MetaClass fInstance = null;
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			new public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			/// <summary>
			/// The class is abstract, so both factory overloads throw. A concrete provider's
			/// metaclass must override them to create real instances.
			/// </summary>
			public override object @new() { throw new Exception("abstract method"); }
			
			public override object @new(TElCustomCryptoProviderOptions Options) { throw new Exception("abstract method"); }
			
			public override Type ActualType
			{
				get
				{
					return typeof(TElBlackboxCryptoProvider);
				}
			}
		} // of class MetaClass
		#endregion
		
		protected internal TElBlackboxCryptoProvider()
		{
		}
		
		/// <summary>
		/// Passes the options to the base provider constructor. The parameterless constructor
		/// relies on whatever defaults the base class sets.
		/// </summary>
		protected internal TElBlackboxCryptoProvider(TElCustomCryptoProviderOptions Options) : base(Options)
		{
		}
	} // of class TElBlackboxCryptoProvider
	


	
	/// <summary>
	/// Implements an external cryptographic provider.
	/// </summary>
	[ComVisible(true)] public abstract class TElExternalCryptoProvider : TElBlackboxCryptoProvider
	{
		public override TElCustomCryptoProvider.MetaClass GetMetaClass() { return SBCryptoProv.TElExternalCryptoProvider.MetaClass.Instance; }
		
		#region TElExternalCryptoProvider MetaClass
		/// <summary>
		/// Derives from the black-box descriptor, so a check for the black-box provider family also
		/// matches external providers.
		/// </summary>
		new public class MetaClass : TElBlackboxCryptoProvider.MetaClass
		{
			internal static readonly MetaClass fInstance = null;
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			new public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			/// <summary>
			/// This class is abstract as well, so its factories throw until a concrete external
			/// provider overrides them.
			/// </summary>
			public override object @new() { throw new Exception("abstract method"); }
			
			public override object @new(TElCustomCryptoProviderOptions Options) { throw new Exception("abstract method"); }
			
			public override Type ActualType
			{
				get
				{
					return typeof(TElExternalCryptoProvider);
				}
			}
		} // of class MetaClass
		#endregion
		
		protected internal TElExternalCryptoProvider()
		{
		}
		
		protected internal TElExternalCryptoProvider(TElCustomCryptoProviderOptions Options) : base(Options)
		{
		}
	} // of class TElExternalCryptoProvider
	


    #region TElCustomCryptoProvider Errors

    /// <summary>
    /// Root of the provider error family. Catching this type also catches key, manager and
    /// invalid-signature errors, because all of them derive from it.
    /// </summary>
    [ComVisible(true)] public class EElCryptoProviderError : ESecureBlackboxError
    {
        public EElCryptoProviderError(string AMessage) : base(AMessage) { }
        /// <summary>
        /// Every overload only passes its arguments to ESecureBlackboxError. Any message formatting
        /// with the Param arguments and the error codes happens there.
        /// </summary>
        public EElCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        public EElCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElCryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    } // of class EElCryptoProviderError

    /// <summary>
    /// Thrown for failures specific to keys. It derives from EElCryptoProviderError, so a general
    /// provider-error handler also receives it.
    /// </summary>
    [ComVisible(true)] public class EElCryptoKeyError : EElCryptoProviderError
    {
        public EElCryptoKeyError(string AMessage) : base(AMessage) { }
        public EElCryptoKeyError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        public EElCryptoKeyError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElCryptoKeyError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    } // of class EElCryptoKeyError

    /// <summary>
    /// Used for failures raised by the provider manager rather than by a single provider.
    /// </summary>
    [ComVisible(true)] public class EElCryptoProviderManagerError : EElCryptoProviderError
    {
        public EElCryptoProviderManagerError(string AMessage) : base(AMessage) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    } // of class EElCryptoProviderManagerError

    /// <summary>
    /// A separate type for a signature that fails to verify, so callers can tell a bad signature
    /// apart from other provider failures by the exception type alone.
    /// </summary>
    [ComVisible(true)] public class EElCryptoProviderInvalidSignatureError : EElCryptoProviderError
    {
        public EElCryptoProviderInvalidSignatureError(string AMessage) : base(AMessage) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    } // of class EElCryptoProviderInvalidSignatureError
	#endregion
} // of namespace
