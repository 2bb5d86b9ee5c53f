/*
 * Wraps symmetric encryption and decryption around a context created by a crypto provider.
 * Constructors record an algorithm (by ID or OID), a mode and an optional MAC algorithm, and
 * InitializeEncryption or InitializeDecryption combines these with the key material to create the
 * context. The Update and Finalize calls then push data through that context. Until a context
 * exists, settings such as padding, nonce and tag size live in fields; once it exists, most
 * property accessors read and write the context instead. The buffer and stream Encrypt/Decrypt
 * overloads each reinitialize, feed data in chunks while reporting progress, and finalize. Static
 * helpers forward to a singleton MetaClass, which builds a throwaway instance through a factory
 * for one-call encryption.
 */
using SBTypes;
using System.IO;
using System;
namespace SBSymmetricCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElSymmetricCrypto : SBCustomCrypto.TElCustomCrypto
	{
		/// <summary>
		/// Supplies FCryptoKey to the provider when a context is created, and its FProvider takes
		/// part in choosing the provider in GetSuitableCryptoProvider. Both Initialize methods
		/// throw while this is null.
		/// </summary>
		internal TElSymmetricKeyMaterial FKeyMaterial;
		/// <summary>
		/// Delegate chain built by the OnProgress event's add and remove accessors and invoked by
		/// DoProgress; it is null while no handler is attached.
		/// </summary>
		internal SBUtils.TSBProgressEvent FOnProgress;
		
		/// <summary>
		/// An explicit provider set here wins over both the manager and the key material's provider
		/// whenever GetSuitableCryptoProvider runs.
		/// </summary>
		internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider; 
		internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		
		/// <summary>
		/// Used only while FAlgOID is null or empty. The OID constructors set this to
		/// SB_ALGORITHM_UNKNOWN, and every lookup checks the OID first, so the OID then decides the
		/// algorithm.
		/// </summary>
		internal int FAlgID;
		internal byte[] FAlgOID;
		/// <summary>
		/// Becomes the SB_CTXPROP_MACALGORITHM parameter at initialization only when it differs
		/// from SB_ALGORITHM_UNKNOWN. Only the two MacAlgID constructors set another value.
		/// </summary>
		internal int FMACAlgorithm;
		/// <summary>
		/// The requested mode. Encryption-size estimates and the AEAD checks read this field
		/// directly, while the Mode property asks the context once one exists.
		/// </summary>
		internal TSBSymmetricCryptoMode FMode;
		
		/// <summary>
		/// Null until the first Initialize call; each later Initialize call releases it and
		/// replaces it. While it is non-null, the getters below and several setters talk to it
		/// instead of the backing fields.
		/// </summary>
		internal SBCryptoProv.TElCustomCryptoContext FContext;
		
		/// <summary>
		/// Init sets this to cpPKCS5, and each newly created context receives it at the end of
		/// InitializeEncryption or InitializeDecryption.
		/// </summary>
		internal TSBSymmetricCipherPadding FPadding;
		internal bool FCTRLittleEndian;
		//for AEAD ciphers:
		internal byte[] FNonce;
		/// <summary>
		/// Tag length in bytes, set to 16 by the constructors. EncryptAEAD adds it to the estimated
		/// output size and DecryptAEAD subtracts it.
		/// </summary>
		internal int FTagSize;
		/// <summary>
		/// Sent as context parameters only in cmCCM mode. EncryptAEAD and DecryptAEAD overwrite
		/// both sizes from their own arguments before initializing, because CCM receives them at
		/// context creation.
		/// </summary>
		internal int FAssociatedDataSize;
		internal int FPayloadSize; 
		
		
        /// <summary>
        /// Once a context exists, its mode is converted back to this type's enum and returned. The
        /// result therefore reflects what the provider set up rather than the stored FMode.
        /// </summary>
        internal TSBSymmetricCryptoMode GetMode()
        {
            if (FContext != null)
                return __Global.ConvertSymmetricCryptoMode(FContext.Mode);
            else
                return FMode;
        }
		
        /// <summary>
        /// Without a context, the block size is requested from the provider for the stored
        /// algorithm and mode, using the OID when one is present. The property arrives as a byte
        /// buffer and is decoded as an integer, with 0 as the default.
        /// </summary>
        internal int GetBlockSize()
        {
            byte[] LProp = SBUtils.__Global.EmptyArray();
            if (FContext != null)
                return FContext.BlockSize;
            else
            {
				if (FAlgOID != null && FAlgOID.Length > 0)
					LProp = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE);
				else
					LProp = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE);
                return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(LProp, 0);
            }
        }
		
        /// <summary>
        /// Follows the same lookup as GetBlockSize but asks for the default key size. Without a
        /// context, the result is the algorithm's default and does not depend on any key material
        /// assigned.
        /// </summary>
        internal int GetKeySize()
        {
            byte[] LProp = SBUtils.__Global.EmptyArray();
            if (FContext != null)
                return FContext.KeySize;
            else
            {
				if (FAlgOID != null && FAlgOID.Length > 0)
					LProp = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE);
				else
					LProp = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE);
                return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(LProp, 0);
            }
        }
		
        internal TSBSymmetricCipherPadding GetPadding()
        {
            if (FContext != null)
                return __Global.ConvertSymmetricCipherPadding(FContext.Padding);
            else
                return FPadding;
        }
		
        /// <summary>
        /// With a context, only the context changes and FPadding keeps its earlier value. The next
        /// InitializeEncryption or InitializeDecryption applies FPadding, not the context's
        /// padding, to the new context.
        /// </summary>
        internal void SetPadding(TSBSymmetricCipherPadding Value)
        {
            if (FContext != null)
                FContext.Padding = __Global.ConvertSymmetricCipherPadding(Value);
            else
                FPadding = Value;
        }
		
        internal bool GetCTRLittleEndian()
        {
            // The context property is decoded as a boolean, with false when it cannot be read from
            // the buffer.
            if (FContext != null)  
                return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN, null), false);
            else
                return FCTRLittleEndian;
        }
		
        /// <summary>
        /// Follows the same rule as SetPadding: with a context only the context is changed, and the
        /// next initialization reapplies FCTRLittleEndian.
        /// </summary>
        internal void SetCTRLittleEndian(bool Value)
        {
            if (FContext != null)  
                FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
            else
                FCTRLittleEndian = Value;
        }
		
        internal byte[] GetNonce()
        {
            if (FContext != null)  
                return FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE, null);
            else
                return FNonce;
        }
		
		/// <summary>
		/// Always stores a copy in FNonce, so the nonce survives reinitialization, because both
		/// Initialize methods pass FNonce to the new context. An open context receives Value as
		/// passed in.
		/// </summary>
		internal void SetNonce(byte[] Value)
		{
			FNonce = SBUtils.__Global.CloneArray(Value);
			
			if (FContext != null)  
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE, Value);
		}
		
        internal int GetTagSize()
        {
            if (FContext != null)  
                return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE, null), 0);
            else
                return FTagSize;
        }
		
        /// <summary>
        /// Unlike SetPadding, the field is always updated as well, so the tag size carries over to
        /// the next context; any open context is updated immediately.
        /// </summary>
        internal void SetTagSize(int Value)
        {
            FTagSize = Value;
            
            if (FContext != null)
                FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
        }
		
        internal int GetAssociatedDataSize()
        {
            if (FContext != null)  
                return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, null), 0);
            else
                return FAssociatedDataSize;
        }
		
        /// <summary>
        /// Both the field and any open context are updated, so the value carries over when
        /// InitializeEncryption or InitializeDecryption rebuilds the context for CCM.
        /// </summary>
        internal void SetAssociatedDataSize(int Value)
        {
            FAssociatedDataSize = Value;

            if (FContext != null)
               FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
        }
		
        internal int GetPayloadSize()
        {
            if (FContext != null)  
                return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE, null), 0);
            else
                return FPayloadSize;
        }
		
        internal void SetPayloadSize(int Value)
        {
            FPayloadSize = Value;

            if (FContext != null)
               FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
        }		
		
		/// <summary>
		/// Without a context there is no associated-data state to read, so the getter returns
		/// false, and the setter below does nothing.
		/// </summary>
		internal bool GetAssociatedData()
		{
			if (FContext != null)
				return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA, null), false);
			else
				return false;
		}
		
		internal void SetAssociatedData(bool Value)
		{
			if (FContext != null)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}
		
		/// <summary>
		/// Calls every attached handler with Abort starting as false, and returns true to continue.
		/// A handler that sets Abort makes this return false, which each caller turns into an
		/// "Operation interrupted by user" error. With no handlers it always returns true.
		/// </summary>
		protected bool DoProgress(long Total, long Current)
		{
			bool Abort = false;
			
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Abort);
			
			return !Abort;
		}
		
		/// <summary>
		/// Only replaces the reference. The current context still holds the previous key until the
		/// next Initialize call creates a new one. Derived types may override this.
		/// </summary>
		protected virtual void SetKeyMaterial(TElSymmetricKeyMaterial Material)
		{
			FKeyMaterial = Material;		
		}
		
		/// <summary>
		/// An algorithm counts as a stream cipher exactly when its class equals 2. The class comes
		/// from the context when present, otherwise from the provider by OID or, failing that, by
		/// ID.
		/// </summary>
		protected virtual bool GetNetIsStreamCipher()
		{
			bool Result;
			
			if (FContext != null) 
				Result = FContext.AlgorithmClass == 2;
			else
			{
				if (FAlgOID != null && FAlgOID.Length > 0)
					Result = GetSuitableCryptoProvider().GetAlgorithmClass(FAlgOID, SBUtils.__Global.EmptyArray()) == 2;
				else
					Result = GetSuitableCryptoProvider().GetAlgorithmClass(FAlgID) == 2;
			}
			
			return Result;
		}
		
		/// <summary>
		/// These static overloads forward to the MetaClass singleton, whose versions are virtual.
		/// With a null provider, the default provider manager answers the question, asked with mode
		/// 0.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int AlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(AlgID, CryptoProvider);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(AlgOID, CryptoProvider);
		}
		
		protected internal static bool IsAlgorithmSupported(int AlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(AlgID, Manager, CryptoProvider);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(AlgOID, Manager, CryptoProvider);
		}		
		
		/// <summary>
		/// Writes the provider's default key size and block size into KeyLen and BlockLen. The
		/// MetaClass versions show how the provider is chosen when none is given.
		/// </summary>
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen, CryptoProvider);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen, CryptoProvider);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen, Manager, CryptoProvider);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen, Manager, CryptoProvider);
		}
		
        /// <summary>
        /// Gives the output capacity needed for InputSize bytes. Stream ciphers, CFB8 and CTR
        /// return the same size. Encrypting in a block mode with PKCS5 or one-and-zeroes padding
        /// rounds up to the next whole block and always adds at least one byte: with 16-byte
        /// blocks, 20 becomes 20+16-4=32 and 32 becomes 48. Decryption estimates the input size
        /// itself. Any other padding throws.
        /// </summary>
        protected int EstimatedOutputSize(int InputSize, bool Encrypt)
        {
            if (IsStreamCipher)
                return InputSize;
			
            if (FMode == TSBSymmetricCryptoMode.cmCFB8 || FMode == TSBSymmetricCryptoMode.cmCTR)
                return InputSize;

            int LBlockSize;
            // The block size comes from the context when present; otherwise it is requested from
            // the provider with mode 0.
            if (FContext != null)
                LBlockSize = FContext.BlockSize;
            else
            {
				if (FAlgOID != null && FAlgOID.Length > 0)
					LBlockSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgOID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
				else	
					LBlockSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgID, 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
            }
            int Result;
            if (Encrypt)
            {
                if (Padding == TSBSymmetricCipherPadding.cpPKCS5)
                    Result = (InputSize + LBlockSize) - (InputSize % LBlockSize);
                else if (Padding == TSBSymmetricCipherPadding.cpOneAndZeroes)
                    Result = (InputSize + LBlockSize) - (InputSize % LBlockSize);
                else if (Padding == TSBSymmetricCipherPadding.cpNone)
                    Result = InputSize;
                else
                    throw new EElSymmetricCryptoError("Internal exception");
            }
            else
            {
                if (Padding == TSBSymmetricCipherPadding.cpPKCS5)
                    Result = InputSize;
                else if (Padding == TSBSymmetricCipherPadding.cpOneAndZeroes)
                    Result = InputSize;
                else if (Padding == TSBSymmetricCipherPadding.cpNone)
                    Result = InputSize;
                else
                    throw new EElSymmetricCryptoError("Internal exception");
            }
	        return Result; 
		}
		
		/// <summary>
		/// Each constructor except the throwing parameterless one calls this last, so an override
		/// runs after the constructor has set the algorithm, mode and AEAD fields. It sets the
		/// padding and CTR byte-order defaults used before a context exists.
		/// </summary>
		protected virtual void Init()
		{
			FPadding = TSBSymmetricCipherPadding.cpPKCS5;
			FCTRLittleEndian = false;
		}
		
		/// <summary>
		/// Precedence: an explicit FCryptoProvider first. With a manager, the key material's
		/// provider if the manager allows it, otherwise the manager's default. Without a manager,
		/// the key material's provider. Otherwise the global default manager's default provider.
		/// Changing any of these inputs changes where later calls go.
		/// </summary>
		protected virtual SBCryptoProv.TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			SBCryptoProv.TElCustomCryptoProvider Result;
			if (FCryptoProvider != null)
				Result = FCryptoProvider;
			else if (FCryptoProviderManager != null)
				if (FKeyMaterial != null && FKeyMaterial.FProvider != null && FCryptoProviderManager.IsProviderAllowed(FKeyMaterial.FProvider))
					Result = FKeyMaterial.FProvider;
				else
					Result = FCryptoProviderManager.DefaultCryptoProvider;
			else if (FKeyMaterial != null && FKeyMaterial.FProvider != null)
				Result = FKeyMaterial.FProvider;
			else
				Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
			
			return Result;
		}
		
		/// <summary>
		/// Always throws. Instances must be created through a constructor that names an algorithm
		/// or a mode, or through a derived type.
		/// </summary>
		public TElSymmetricCrypto()
		: base()
		{
			throw new EElSymmetricCryptoError("This constructor is pure virtual, please use another one");
		}
		
		/// <summary>
		/// Support is checked with the provider chosen at this point. Only FCryptoProvider has been
		/// set, so that is either CryptoProvider or the global default provider. An unsupported
		/// AlgID throws before any other field is assigned.
		/// </summary>
		public TElSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		: base()
		{
			FCryptoProvider = CryptoProvider;
			
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, __Global.ConvertSymmetricCryptoMode(Mode)))
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", AlgID));
			
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FMode = Mode;
			FAlgOID = SBUtils.__Global.EmptyArray();
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;
			Init();	
		}
		
		/// <summary>
		/// FAlgOID keeps a reference to the caller's array rather than a copy. An unsupported OID
		/// throws, and the message shows it through OIDToStr.
		/// </summary>
		public TElSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		: base()
		{
			FCryptoProvider = CryptoProvider;
			
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(Mode)))
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
			
			FContext = null;
			FAlgID = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FMACAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FMode = Mode;
			FAlgOID = AlgOID;
			// AEAD defaults as in the algorithm constructors.
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			Init();	
		}
		
		public TElSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		: base()
		{
			FCryptoProvider = CryptoProvider;
			
			// No algorithm is assigned here before IsStreamCipher runs, so the answer comes from
			// the virtual GetNetIsStreamCipher as it behaves at this point. Stream ciphers get
			// cmDefault, and block ciphers turn cmDefault into cmCBC.
			if (IsStreamCipher)
				FMode = TSBSymmetricCryptoMode.cmDefault;
			else
			{
				if (Mode == TSBSymmetricCryptoMode.cmDefault)
					Mode = TSBSymmetricCryptoMode.cmCBC;

				FMode = Mode;
			}
			FContext = null;
			FKeyMaterial = null;
			FAlgOID = SBUtils.__Global.EmptyArray();
			FMACAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FAlgID = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			// AEAD defaults as in the algorithm constructors.
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			Init();	
		}
		
		/// <summary>
		/// Also stores the manager, so when CryptoProvider is null, the support check and later
		/// lookups use the manager's default provider instead of the global one.
		/// </summary>
		public TElSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		: base()
		{
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, __Global.ConvertSymmetricCryptoMode(Mode)))
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", AlgID));
			
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FMode = Mode;
			FAlgOID = SBUtils.__Global.EmptyArray();
			// AEAD defaults as in the algorithm constructors.
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			Init();	
		}
		
		public TElSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		: base()
		{
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(Mode)))
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
			
			FContext = null;
			FAlgID = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FMACAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FMode = Mode;
			FAlgOID = AlgOID;
			// AEAD defaults as in the algorithm constructors.
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			Init();	
		}
		
		public TElSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		: base()
		{
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			
			// Same mode rule as the provider-only overload: cmDefault for stream ciphers, and
			// cmCBC in place of cmDefault for block ciphers.
			if (IsStreamCipher)
				FMode = TSBSymmetricCryptoMode.cmDefault;
			else
			{
				if (Mode == TSBSymmetricCryptoMode.cmDefault)
					Mode = TSBSymmetricCryptoMode.cmCBC;
				FMode = Mode;
			}
			FContext = null;
			FKeyMaterial = null;
			FAlgOID = SBUtils.__Global.EmptyArray();
			FMACAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FAlgID = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			// AEAD defaults as in the algorithm constructors.
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			Init();	
		}
		
		/// <summary>
		/// Records MacAlgID, which each initialization passes as SB_CTXPROP_MACALGORITHM. Only
		/// AlgID is checked for support here.
		/// </summary>
		public TElSymmetricCrypto(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		: base()
		{
			FCryptoProvider = CryptoProvider;
			
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, __Global.ConvertSymmetricCryptoMode(Mode)))
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", AlgID));
			
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = MacAlgID;
			FMode = Mode;
			FAlgOID = SBUtils.__Global.EmptyArray();
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;
			Init();	
		}
		
		public TElSymmetricCrypto(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		: base()
		{
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, __Global.ConvertSymmetricCryptoMode(Mode)))
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", AlgID));
			
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = MacAlgID;
			FMode = Mode;
			FAlgOID = SBUtils.__Global.EmptyArray();
			// AEAD defaults as in the algorithm constructors.
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			Init();	
		}		
		
		/// <summary>
		/// Hands the context back to the provider that created it before releasing the OID and
		/// nonce arrays. A context without a provider is not released.
		/// </summary>
		public override void Destroy() 
		{
			if (FContext != null && FContext.CryptoProvider != null)
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext); 
			
			SBUtils.__Global.ReleaseArrays(ref FAlgOID, ref FNonce);
			
			base.Destroy();
		}
		
		/// <summary>
		/// Drops any previous context, so every call starts a new operation with the current key,
		/// nonce and settings. It builds a parameter list, creates the context by OID or by ID,
		/// frees the list even if creation throws, and then applies padding and the CTR byte order.
		/// </summary>
		public virtual void InitializeEncryption()
		{
			if (FContext != null && FContext.CryptoProvider != null)
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);			
			
			if (FKeyMaterial == null)
				throw new EElSymmetricCryptoError("Key material is not set");
			
			SBCryptoProv.TElCPParameters LParameters = new SBCryptoProv.TElCPParameters();
			try
			{
				// AEAD modes get the nonce and tag size at creation time. CCM also needs both data
				// sizes, which must therefore be set before this call.
				if (FMode == TSBSymmetricCryptoMode.cmGCM || FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmEAX)
				{
					LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE, FNonce, 0);
					LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FTagSize), 0);
					
					if (FMode == TSBSymmetricCryptoMode.cmCCM)
					{
						LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FAssociatedDataSize), 0);
						LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FPayloadSize), 0);
					}
				}
				
				// RC4 instances with a positive SkipKeystreamBytes value also pass that count to
				// the provider.
				if (this is TElRC4SymmetricCrypto && ((TElRC4SymmetricCrypto)this).SkipKeystreamBytes > 0)
					LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, SBCryptoProvUtils.__Global.GetBufferFromInteger(((TElRC4SymmetricCrypto)this).SkipKeystreamBytes), 0);
								
				if (FMACAlgorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)  
					LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM, SBCryptoProvUtils.__Global.GetBufferFromInteger(FMACAlgorithm), 0);
				
				if (FAlgOID == null || FAlgOID.Length == 0)
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, LParameters, null, null);
				else
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, LParameters, null, null);
			} 
			finally
			{
				// FreeAndNil takes a ref object, so the typed local is copied into an object
				// variable, freed, and copied back.
				object LTemp = LParameters;
				SBUtils.__Global.FreeAndNil(ref LTemp);
				LParameters = (SBCryptoProv.TElCPParameters)LTemp;
			}
			
			
			// Applied from FPadding and FCTRLittleEndian after the context exists. Values set on
			// the previous context alone are not carried over.
			FContext.Padding = __Global.ConvertSymmetricCipherPadding(FPadding);
			FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN, SBCryptoProvUtils.__Global.GetBufferFromBool(FCTRLittleEndian));
		}
		
		/// <summary>
		/// Mirrors InitializeEncryption step for step, but creates the context through DecryptInit.
		/// </summary>
		public virtual void InitializeDecryption()
		{
			if (FContext != null && FContext.CryptoProvider != null)
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);			
			
			if (FKeyMaterial == null)
				throw new EElSymmetricCryptoError("Key material is not set");
			
			SBCryptoProv.TElCPParameters LParameters = new SBCryptoProv.TElCPParameters();
			try
			{
				if (FMode == TSBSymmetricCryptoMode.cmGCM || FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmEAX)
				{
					LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE, FNonce, 0);
					LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FTagSize), 0);
					
					if (FMode == TSBSymmetricCryptoMode.cmCCM)
					{
						LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FAssociatedDataSize), 0);
						LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FPayloadSize), 0);
					}
				}
				
				if (this is TElRC4SymmetricCrypto && ((TElRC4SymmetricCrypto)this).SkipKeystreamBytes > 0)
					LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, SBCryptoProvUtils.__Global.GetBufferFromInteger(((TElRC4SymmetricCrypto)this).SkipKeystreamBytes), 0);

				if (FMACAlgorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)  
					LParameters.Add(SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM, SBCryptoProvUtils.__Global.GetBufferFromInteger(FMACAlgorithm), 0);
				
				if (FAlgOID == null || FAlgOID.Length == 0)  
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, LParameters, null, null);
				else
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, LParameters, null, null);
			}
			finally 
			{
				object LTemp = LParameters;
				SBUtils.__Global.FreeAndNil(ref LTemp);
				LParameters = (SBCryptoProv.TElCPParameters)LTemp;
			}
			
			FContext.Padding = __Global.ConvertSymmetricCipherPadding(FPadding);
			FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN, SBCryptoProvUtils.__Global.GetBufferFromBool(FCTRLittleEndian));
		}
		
		/// <summary>
		/// Encrypts from the current position of InStream to its end in 16384-byte chunks. It
		/// writes each chunk's output and then the finalization output to OutStream, and reports
		/// progress before, during and after.
		/// </summary>
		public void Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream)
		{
			byte[] LInBuffer = null;
			byte[] LOutBuffer = null;
			try
			{
				long LInCount = (InStream.Length - InStream.Position);
				long Processed = 0;
				SBUtils.__Global.SetLength(ref LInBuffer, 16384);
				SBUtils.__Global.SetLength(ref LOutBuffer, 16384);
				
				InitializeEncryption();

				// LInCount + Processed stays equal to the starting byte count as bytes move from
				// one to the other, so every report has the same total. For example, 40000 bytes
				// report 0, 16384, 32768 and 40000 of 40000.
				if (!DoProgress(LInCount + Processed, Processed))
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				
				while (LInCount > 0)
				{
					int LReadCount = InStream.Read(LInBuffer, 0, (int)(SBUtils.__Global.Min(16384, LInCount)));
					// A read that returns nothing ends the loop early, and finalization still runs
					// on what was read.
					if (LReadCount == 0) break;
		            LInCount -= LReadCount;
					
					// Passed in as the capacity and returned as the number of bytes produced. The
					// output buffer is always filled from index 0, so its full length is
					// available.
					int LOutSize = 16384;
					EncryptUpdate(LInBuffer, 0, LReadCount, ref LOutBuffer, 0, ref LOutSize);
					OutStream.Write(LOutBuffer, 0, LOutSize);
					
					Processed += LReadCount;

					if (!DoProgress(LInCount + Processed, Processed))
						throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
				
				int LFinalizeSize = 16384;
				FinalizeEncryption(ref LOutBuffer, 0, ref LFinalizeSize);
				if (LFinalizeSize > 0)
					OutStream.Write(LOutBuffer, 0, LFinalizeSize);
				
				if (!DoProgress(Processed, Processed))
					throw new EElSymmetricCryptoError("Operation interrupted by user");
			}
			finally 
			{
				LInBuffer = null;
				LOutBuffer = null;
			}
		}
		
		/// <summary>
		/// Follows a two-step size protocol. OutSize 0 returns the EstimatedOutputSize value and
		/// encrypts nothing. A smaller non-zero OutSize throws. Otherwise it encrypts in 64 KiB
		/// pieces, reducing OutSize as the remaining capacity.
		/// </summary>
		public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int LEstimatedSize = EstimatedOutputSize(InSize, true);
			if (OutSize == 0)
			{
				OutSize = LEstimatedSize;
				return;
			}
			else if (OutSize < LEstimatedSize)
				throw new EElSymmetricCryptoError("Output buffer too small");
			
			InitializeEncryption();
			
			int LCurrIn = InIndex;
			int LCurrOut = OutIndex;
			int LOrigSize = InSize;
			
			while (InSize > 0)
			{
				// For example, 100000 input bytes go in as 65536 and then 34464, with progress
				// 65536 and 100000 of 100000.
				int LSizeToEncrypt = (int)SBUtils.__Global.Min(65536, InSize);
				
				int LOutSize = OutSize;
				EncryptUpdate(InBuffer, LCurrIn, LSizeToEncrypt, ref OutBuffer, LCurrOut, ref LOutSize);
				LCurrIn += LSizeToEncrypt;
				LCurrOut += LOutSize;
				InSize -= LSizeToEncrypt;
				OutSize = OutSize - LOutSize; // current available output size
				
				if (!DoProgress(LOrigSize, LOrigSize - InSize))
					throw new EElSymmetricCryptoError("Operation interrupted by user");
			}
			
	        // Finalization writes after the update output into whatever capacity is left, and
	        // OutSize then becomes the total written from OutIndex. If the updates produced 16
	        // bytes and finalization produced 16, the result is 32.
	        FinalizeEncryption(ref OutBuffer, LCurrOut, ref OutSize);
	        LCurrOut += OutSize;
	        OutSize = LCurrOut - OutIndex;
		}
		
		/// <summary>
		/// These overloads return a new array holding the ciphertext produced with a throwaway
		/// instance; see MetaClass.Encrypt.
		/// </summary>
		public static byte[] Encrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer)
		{
			return MetaClass.fInstance.Encrypt(AlgID, Key, IV, Mode, Buffer);
		}
		
		public static byte[] Encrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer, int Offset, int Count)
		{
			return MetaClass.fInstance.Encrypt(AlgID, Key, IV, Mode, Buffer, Offset, Count);
		}
		
		public void Decrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int InCount=0)
		{
			byte[] LInBuffer = null;
			byte[] LOutBuffer = null;
			try
			{
				long LInCount;
				// InCount 0 means the rest of the stream; otherwise it is capped at the bytes
				// remaining, so InCount 5000 with 3000 bytes left reads 3000.
				if (InCount == 0)
					LInCount = (InStream.Length - InStream.Position);
				else
					LInCount = SBUtils.__Global.Min(InCount, (InStream.Length - InStream.Position));
				
				SBUtils.__Global.SetLength(ref LInBuffer, 16384);
				SBUtils.__Global.SetLength(ref LOutBuffer, 16384);
				long Processed = 0;	
				
				InitializeDecryption();

				if (!DoProgress(LInCount + Processed, Processed))
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				
				while (LInCount > 0)
				{
					int LReadCount = InStream.Read(LInBuffer, 0, (int)(SBUtils.__Global.Min(16384, LInCount)));
					if (LReadCount == 0) break;
		            LInCount -= LReadCount;
					
		            int LOutSize = 16384;
					DecryptUpdate(LInBuffer, 0, LReadCount, ref LOutBuffer, 0, ref LOutSize);
					OutStream.Write(LOutBuffer, 0, LOutSize);

					Processed += LReadCount;
					if (!DoProgress(LInCount + Processed, Processed))
						throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
				
				int LFinalizeSize = 16384;
				FinalizeDecryption(ref LOutBuffer, 0, ref LFinalizeSize);	
				if (LFinalizeSize > 0)
					OutStream.Write(LOutBuffer, 0, LFinalizeSize);
				
				if (!DoProgress(Processed, Processed))
					throw new EElSymmetricCryptoError("Operation interrupted by user");
			}
			finally 
			{
				LInBuffer = null;
				LOutBuffer = null;
			}
		}
		
		/// <summary>
		/// Uses the same size protocol as the buffer Encrypt, with the estimate equal to InSize.
		/// The whole input goes to a single DecryptUpdate call without chunking or progress
		/// reports.
		/// </summary>
		public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int LEstimatedSize = EstimatedOutputSize(InSize, false);
			if (OutSize == 0)
			{
				OutSize = LEstimatedSize;
				return;
			}
			else if (OutSize < LEstimatedSize)
				throw new EElSymmetricCryptoError("Output buffer too small");
			
			InitializeDecryption();
			
			int LSize = OutSize;
			DecryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref LSize);
			// OutSize becomes the capacity left after the update output, and finalization writes
			// directly behind that output. With capacity 48, an update that writes 32 leaves 16.
			// If finalization then writes 12, OutSize ends at 32+12=44.
			OutSize -= LSize;
			
			FinalizeDecryption(ref OutBuffer, OutIndex + LSize, ref OutSize);
			OutSize += LSize;
		}
		
		public static byte[] Decrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer)
		{
			return MetaClass.fInstance.Decrypt(AlgID, Key, IV, Mode, Buffer);
		}
		
		public static byte[] Decrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer, int Offset, int Count)
		{
			return MetaClass.fInstance.Decrypt(AlgID, Key, IV, Mode, Buffer, Offset, Count);
		}
		
        /// <summary>
        /// Requires FContext from InitializeEncryption. The provider is looked up again on every
        /// call, so changing CryptoProvider, the manager or the key material after initialization
        /// changes which provider receives FContext.
        /// </summary>
        public void EncryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            GetSuitableCryptoProvider().EncryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, null, null, null);
        }
		
        /// <summary>
        /// Writes any remaining output at OutIndex, and OutSize returns the number of bytes
        /// written. Derived types may override this.
        /// </summary>
        public virtual void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            GetSuitableCryptoProvider().EncryptFinal(FContext, ref OutBuffer, OutIndex, ref OutSize, null, null, null);
        }
		
		/// <summary>
		/// Accepts only GCM and CCM. The required size is InSize + FTagSize, so 100 bytes with a
		/// 16-byte tag need 116. OutSize 0 returns 116 without encrypting. For CCM, both sizes are
		/// stored before initialization because CCM takes them as context parameters.
		/// </summary>
		public virtual void EncryptAEAD(byte[] AssociatedData, int ADataIndex, int ADataSize, byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (FMode != TSBSymmetricCryptoMode.cmGCM && FMode != TSBSymmetricCryptoMode.cmCCM)
				throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
			
			int LEstimatedSize = InSize + FTagSize;
			if (OutSize == 0)
			{
				OutSize = LEstimatedSize;
				return;
			}
			else if (OutSize < LEstimatedSize)
				throw new EElSymmetricCryptoError("Output buffer too small");
			
			if (FMode == TSBSymmetricCryptoMode.cmCCM)
			{
				AssociatedDataSize = ADataSize;
				PayloadSize = InSize;
			}
			
			InitializeEncryption();
			
			int LOrigSize = ADataSize + InSize;
			if (ADataSize > 0)
			{
				// Associated data is fed through EncryptUpdate into a one-byte scratch buffer, and
				// anything written there is discarded rather than copied to OutBuffer.
				byte[] LTemp = null;
				SBUtils.__Global.SetLength(ref LTemp, 1);
				int LLen = 1;
				
				int LCurrentAData = ADataIndex;
				int LDummyIndex = 0;
				while (ADataSize > 0)
				{
					int LPart = (int)SBUtils.__Global.Min(65536, ADataSize);
					EncryptUpdate(AssociatedData, LCurrentAData, LPart, ref LTemp, LDummyIndex, ref LLen);
					LCurrentAData += LPart;
					ADataSize -= LPart;
					
					if (!DoProgress(LOrigSize, LOrigSize - ADataSize))
						throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			// Clears the context's associated-data flag before the payload updates start.
			this.AssociatedData = false;
			
			int LCurrIn = InIndex;
			int LCurrOut = OutIndex;
			while (InSize > 0)
			{
				int LSizeToEncrypt = (int)SBUtils.__Global.Min(65536, InSize);
				
				int LOutSize = OutSize;
				EncryptUpdate(InBuffer, LCurrIn, LSizeToEncrypt, ref OutBuffer, LCurrOut, ref LOutSize);
				LCurrIn += LSizeToEncrypt;
				LCurrOut += LOutSize;
				InSize -= LSizeToEncrypt;
				OutSize = OutSize - LOutSize; // current available output size
				
				if (!DoProgress(LOrigSize, LOrigSize - InSize))
					throw new EElSymmetricCryptoError("Operation interrupted by user");
			}
			
			// Finalization output follows the payload, and OutSize becomes the total written from
			// OutIndex.
			FinalizeEncryption(ref OutBuffer, LCurrOut, ref OutSize);
			LCurrOut += OutSize;
			OutSize = LCurrOut - OutIndex;
		}
		
		/// <summary>
		/// Accepts GCM, CCM and EAX. The estimate is InSize - FTagSize, so 116 input bytes with a
		/// 16-byte tag need 100. For CCM, PayloadSize is set to the whole InSize as passed, before
		/// initialization.
		/// </summary>
		public virtual void DecryptAEAD(byte[] AssociatedData, int ADataIndex, int ADataSize, byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (FMode != TSBSymmetricCryptoMode.cmGCM && FMode != TSBSymmetricCryptoMode.cmCCM && FMode != TSBSymmetricCryptoMode.cmEAX)
				throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
			
			int LEstimatedSize = InSize - FTagSize;
			if (OutSize == 0)
			{
				OutSize = LEstimatedSize;
				return;
			}
			else if (OutSize < LEstimatedSize)
				throw new EElSymmetricCryptoError("Output buffer too small");
			
			if (FMode == TSBSymmetricCryptoMode.cmCCM)
			{
				AssociatedDataSize = ADataSize;
				PayloadSize = InSize;
			}
			
			InitializeDecryption();
			
			int LOrigSize = ADataSize + InSize;
			if (ADataSize > 0)
			{
				byte[] LTemp = null;
				SBUtils.__Global.SetLength(ref LTemp, 1);
				int LLen = 1;
				
				int LCurrentAData = ADataIndex;
				int LDummyIndex = 0;
				while (ADataSize > 0)
				{
					int LPart = (int)SBUtils.__Global.Min(65536, ADataSize);
					// Associated data is run through DecryptUpdate into a one-byte scratch buffer,
					// and its output is discarded.
					DecryptUpdate(AssociatedData, LCurrentAData, LPart, ref LTemp, LDummyIndex, ref LLen);
					LCurrentAData += LPart;
					ADataSize -= LPart;
					
					if (!DoProgress(LOrigSize, LOrigSize - ADataSize))
						throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			// Clears the context's associated-data flag before the payload updates start.
			this.AssociatedData = false;
			
			int LCurrIn = InIndex;
			int LCurrOut = OutIndex;
			while (InSize > 0)
			{
				int LSizeToEncrypt = (int)SBUtils.__Global.Min(65536, InSize);
				
				int LOutSize = OutSize;
				DecryptUpdate(InBuffer, LCurrIn, LSizeToEncrypt, ref OutBuffer, LCurrOut, ref LOutSize);
				LCurrIn += LSizeToEncrypt;
				LCurrOut += LOutSize;
				InSize -= LSizeToEncrypt;
				OutSize = OutSize - LOutSize; // current available output size
				
				if (!DoProgress(LOrigSize, LOrigSize - InSize))
					throw new EElSymmetricCryptoError("Operation interrupted by user");
			}
			
	        FinalizeDecryption(ref OutBuffer, LCurrOut, ref OutSize);
	        LCurrOut += OutSize;
	        OutSize = LCurrOut - OutIndex;
		}
		
        /// <summary>
        /// Requires FContext from InitializeDecryption. As with EncryptUpdate, the provider is
        /// looked up again on each call.
        /// </summary>
        public void DecryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            GetSuitableCryptoProvider().DecryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, null, null, null);
        }

        /// <summary>
        /// Writes the remaining plaintext at OutIndex and returns its length in OutSize. Derived
        /// types may override this.
        /// </summary>
        public virtual void FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            GetSuitableCryptoProvider().DecryptFinal(FContext, ref OutBuffer, OutIndex, ref OutSize, null, null, null);
        }
  		
		public int AlgID
		{
			get { return FAlgID; }
		}
		
		public int MACAlgorithm
		{
			get { return FMACAlgorithm; }
		}
		
		public TElSymmetricKeyMaterial KeyMaterial
		{
			get { return FKeyMaterial; }
			set { SetKeyMaterial(value); }
		}
		
		/// <summary>
		/// The mode reported by an existing context, otherwise the stored FMode.
		/// </summary>
		public TSBSymmetricCryptoMode Mode
		{
			get { return GetMode(); }
		}
		
		public int BlockSize // effectively readonly in .NET
		{
			get { return GetBlockSize(); }
		}
		
		public int KeySize // effectively readonly in .NET
		{
			get { return GetKeySize(); }
		}
		
		public TSBSymmetricCipherPadding Padding
		{
			get { return GetPadding(); }
			set { SetPadding(value); }
		}
		
		public bool CTRLittleEndian
		{
			get { return GetCTRLittleEndian(); }
			set { SetCTRLittleEndian(value); }
		}
		
		public byte[] Nonce
		{
			get { return GetNonce(); }
			set { SetNonce(value); }
		}
		
		public int TagSize
		{
			get { return GetTagSize(); }
			set { SetTagSize(value); }
		}
		
		public int AssociatedDataSize
		{
			get { return GetAssociatedDataSize(); }
			set { SetAssociatedDataSize(value); }
		}
		
		public int PayloadSize
		{
			get { return GetPayloadSize(); }
			set { SetPayloadSize(value); }
		}
		
		public bool AssociatedData
		{
			get { return GetAssociatedData(); }
			set { SetAssociatedData(value); }
		}
		
		/// <summary>
		/// Computed on each read; it may call into the provider when no context exists yet.
		/// </summary>
		public bool IsStreamCipher // effectively readonly in .NET
		{
			get { return GetNetIsStreamCipher(); }
		}		
		
		/// <summary>
		/// Only assigns the field. The change takes effect at the next provider lookup, which
		/// includes the lookups inside each Update and Finalize call.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get {return FCryptoProvider;}
			set {FCryptoProvider = value;}
		}
        
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get {return FCryptoProviderManager;}
			set {FCryptoProviderManager = value;}
		}
		
		/// <summary>
		/// Handlers are combined into and removed from FOnProgress, and DoProgress runs the whole
		/// chain.
		/// </summary>
		public event SBUtils.TSBProgressEvent OnProgress
		{
			add {FOnProgress = (SBUtils.TSBProgressEvent)System.Delegate.Combine(FOnProgress, value);}
			remove {FOnProgress = (SBUtils.TSBProgressEvent)System.Delegate.Remove(FOnProgress, value);}
		}
		
		/// <summary>
		/// Returns the base singleton. Derived types may override this to return their own
		/// metaclass.
		/// </summary>
		public virtual TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		#region Metaclass
		/// <summary>
		/// Class object for this type: the static constructor creates one instance, which carries
		/// virtual versions of the static operations, factory methods and the type it stands for.
		/// </summary>
		public class MetaClass
		{
			#region Meta-Instance
			internal static readonly MetaClass fInstance;
			public MetaClass() {}
			public static MetaClass Instance 
			{
				get { return fInstance; }
			}
			#endregion
			
			#region Properties
			public virtual System.Type ActualType
			{
				get
				{
					return typeof(TElSymmetricCrypto);
				}
			}
			#endregion
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			#region Methods
			
			/// <summary>
			/// With no provider, the default manager answers; with a provider, that provider
			/// answers. Mode 0 is passed in both cases.
			/// </summary>
			protected internal virtual bool IsAlgorithmSupported(int AlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				if (CryptoProvider == null)
					return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(AlgID, 0);
				else
					return CryptoProvider.IsAlgorithmSupported(AlgID, 0);
			}

			protected internal virtual bool IsAlgorithmSupported(byte[] AlgOID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				if (CryptoProvider == null)
					return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), 0);
				else
					return CryptoProvider.IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), 0);
			}

			/// <summary>
			/// Precedence: an explicit provider, then the given manager, then the default manager.
			/// </summary>
			protected internal virtual bool IsAlgorithmSupported(int AlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				if (CryptoProvider == null)
					if (Manager != null)
						return Manager.IsAlgorithmSupported(AlgID, 0);
					else
						return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(AlgID, 0);
				else
					return CryptoProvider.IsAlgorithmSupported(AlgID, 0);
			}
			
			protected internal virtual bool IsAlgorithmSupported(byte[] AlgOID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				if (CryptoProvider == null)
					if (Manager != null)
						return Manager.IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), 0);
					else
						return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), 0);
				else
					return CryptoProvider.IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), 0);
			}
			
			/// <summary>
			/// Without a provider, the default manager picks one suitable for AlgID. Both lengths
			/// are read with mode 0 and decoded with 0 as the fallback.
			/// </summary>
			protected internal virtual void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				SBCryptoProv.TElCustomCryptoProvider LProv = CryptoProvider;
                if (LProv == null)
					LProv = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(AlgID, 0);
				
				KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(LProv.GetAlgorithmProperty(AlgID, 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
				BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(LProv.GetAlgorithmProperty(AlgID, 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
			}			
			
			protected internal virtual void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				SBCryptoProv.TElCustomCryptoProvider LProv = CryptoProvider;
                if (LProv == null)
					LProv = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(OID, SBUtils.__Global.EmptyArray(), 0);
				
				KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(LProv.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
				BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(LProv.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
			}
			
			/// <summary>
			/// A null Manager is replaced by the default manager before a suitable provider is
			/// chosen. An explicit provider skips both.
			/// </summary>
			protected internal virtual void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				SBCryptoProv.TElCustomCryptoProvider LProv = CryptoProvider;
                if (LProv == null)
                {
					if (Manager == null)
						Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
					LProv = Manager.GetSuitableProvider(AlgID, 0);
				}
				
				KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(LProv.GetAlgorithmProperty(AlgID, 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
				BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(LProv.GetAlgorithmProperty(AlgID, 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
			}			
			
			protected internal virtual void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				SBCryptoProv.TElCustomCryptoProvider LProv = CryptoProvider;
                if (LProv == null)
                {
					if (Manager == null)
						Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
					LProv = Manager.GetSuitableProvider(OID, SBUtils.__Global.EmptyArray(), 0);
				}
				
				KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(LProv.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
				BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(LProv.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
			}
			#endregion
			
			#region Constructors
			/// <summary>
			/// Calls the parameterless constructor, which always throws.
			/// </summary>
			public virtual object @new()
			{
				return new TElSymmetricCrypto();
			}
		
			public virtual object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
		
			public virtual object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
		
			public virtual object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(Mode, CryptoProvider);
			}
		
			public virtual object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
		
			public virtual object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
		
			public virtual object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
			
			public virtual object @new(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, MacAlgID, Mode, CryptoProvider);
			}
			
			public virtual object @new(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, MacAlgID, Mode, Manager, CryptoProvider);
			}
			#endregion
			
			#region Static Methods
			/// <summary>
			/// A null Buffer is treated as zero bytes starting at offset 0.
			/// </summary>
			public virtual byte[] Encrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer)
			{
				return Instance.Encrypt(AlgID, Key, IV, Mode, Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
			}
		
			/// <summary>
			/// Builds a factory, key material and cipher instance, and frees them in reverse order
			/// in nested finally blocks. The first Encrypt call runs with LSize 0, so it only
			/// returns the estimated size. The array is sized to that estimate, the second call
			/// encrypts, and the array is trimmed to the bytes actually written. For example, 20
			/// bytes under PKCS5 with 16-byte blocks get 32 bytes of room.
			/// </summary>
			public virtual byte[] Encrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer, int Offset, int Count)
			{
				int LSize = 0;
				byte[] LResult = SBUtils.__Global.EmptyArray();
				
				TElSymmetricCryptoFactory LFactory = new TElSymmetricCryptoFactory();
				try
				{
					TElSymmetricKeyMaterial LMaterial = new TElSymmetricKeyMaterial(null);
					try
					{
						// The factory chooses the concrete cipher type from AlgID and Mode.
						TElSymmetricCrypto LCrypto = LFactory.CreateInstance(AlgID, Mode);
						try
						{
							// The key and IV go onto the key material before it is attached, so
							// the Encrypt call below initializes with them.
							LMaterial.Key = Key;
							LMaterial.IV = IV;	
							LCrypto.KeyMaterial = LMaterial;
							
							LCrypto.Encrypt(Buffer, Offset, Count, ref LResult, 0, ref LSize);
							SBUtils.__Global.SetLength(ref LResult, LSize);
							LCrypto.Encrypt(Buffer, Offset, Count, ref LResult, 0, ref LSize);
							SBUtils.__Global.SetLength(ref LResult, LSize);
						}
						finally 
						{
							object LTemp = LCrypto;
							SBUtils.__Global.FreeAndNil(ref LTemp);
							LCrypto = (TElSymmetricCrypto)LTemp;
						}
					}
					finally 
					{
						object LTemp2 = LMaterial;
						SBUtils.__Global.FreeAndNil(ref LTemp2);
						LMaterial = (TElSymmetricKeyMaterial)LTemp2;
					}
				}
				finally 
				{
					object LTemp3 = LFactory;
					SBUtils.__Global.FreeAndNil(ref LTemp3);
					LFactory = (TElSymmetricCryptoFactory)LTemp3;
				}

				return LResult;
			}

			public virtual byte[] Decrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer)
			{
				return Instance.Decrypt(AlgID, Key, IV, Mode, Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
			}
			
			/// <summary>
			/// Same two-pass pattern as Encrypt. The decryption estimate equals Count, so the array
			/// first has Count bytes and is then trimmed to the length actually written, for
			/// example 32 ciphertext bytes trimmed to 20.
			/// </summary>
			public virtual byte[] Decrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer, int Offset, int Count)
			{
				int LSize = 0;
				byte[] LResult = SBUtils.__Global.EmptyArray();
				
				TElSymmetricCryptoFactory LFactory = new TElSymmetricCryptoFactory();
				try
				{
					TElSymmetricKeyMaterial LMaterial = new TElSymmetricKeyMaterial(null);
					try
					{
						TElSymmetricCrypto LCrypto = LFactory.CreateInstance(AlgID, Mode);
						try
						{
							LMaterial.Key = Key;
							LMaterial.IV = IV;	
							LCrypto.KeyMaterial = LMaterial;
							
							LCrypto.Decrypt(Buffer, Offset, Count, ref LResult, 0, ref LSize);
							SBUtils.__Global.SetLength(ref LResult, LSize);
							LCrypto.Decrypt(Buffer, Offset, Count, ref LResult, 0, ref LSize);
							SBUtils.__Global.SetLength(ref LResult, LSize);
						}
						finally 
						{
							object LTemp = LCrypto;
							SBUtils.__Global.FreeAndNil(ref LTemp);
							LCrypto = (TElSymmetricCrypto)LTemp;
						}
					}
					finally 
					{
						object LTemp2 = LMaterial;
						SBUtils.__Global.FreeAndNil(ref LTemp2);
						LMaterial = (TElSymmetricKeyMaterial)LTemp2;
					}
				}
				finally 
				{
					object LTemp3 = LFactory;
					SBUtils.__Global.FreeAndNil(ref LTemp3);
					LFactory = (TElSymmetricCryptoFactory)LTemp3;
				}

				return LResult;
			}
			#endregion
			
		}
		#endregion
	}
	
}
