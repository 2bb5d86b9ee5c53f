/*
 * Wraps GOST R 34.10-2001 signing, verification, encryption and decryption behind the generic
 * public-key crypto interface, handing the actual work to a crypto provider. A nested MetaClass
 * singleton answers which algorithms are accepted and builds instances, and the constructors check
 * the requested algorithm against it. Each operation must run in the order Init, any number of
 * Update calls, then Final. Init resets the output spool and stores a provider context in
 * FContext, Update and Final append provider output to the spool, and Final writes the output and
 * releases the context. UKM, ephemeral key and CEK MAC travel to the provider as context
 * properties, and after encryption they are read back from the context.
 */
namespace SBPublicKeyCrypto
{
#pragma warning disable 1057, 1066, 1572, 1573, 1574, 1584, 1591, 1658

	using System;
	using SBTypes;
	using System.Runtime.InteropServices;
	using SBUtils;
	using SBConstants;
	using SBRDN;
	using SBAlgorithmIdentifier;
	using SBASN1;
	using SBCryptoProv;
	using SBMath;
	using SBRandom;
	using SBStrUtils;
	
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElGOST2001PublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// Algorithm identifier passed to every provider Init call and used as the default
		/// algorithm by the constructors that take none; its value is only compared and forwarded
		/// here.
		/// </summary>
		private const int SB_ALGORITHM_CNT_GOST3410_2001_SIGN = 29706;
		/// <summary>
		/// Hash algorithm identifier that every constructor and Reset store in FHashAlg;
		/// AdjustContextProps turns it into an OID for the provider.
		/// </summary>
		private const int SB_ALGORITHM_DGST_GOSTR3411 = 28940;

		/// <summary>
		/// Per-class descriptor used by generic code to query support and create instances without
		/// knowing this concrete type.
		/// </summary>
		public new class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			/// <summary>
			/// Single shared instance, created once by the static constructor and returned by
			/// Instance and GetMetaClass.
			/// </summary>
			internal static readonly TElGOST2001PublicKeyCrypto.MetaClass fInstance;
			
			public MetaClass() : base()
			{

			}
			
			public static TElGOST2001PublicKeyCrypto.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElGOST2001PublicKeyCrypto.MetaClass();
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TElGOST2001PublicKeyCrypto);
				}
			}
			
			/// <summary>
			/// Accepts exactly three identifiers: 26, 24 and SB_ALGORITHM_CNT_GOST3410_2001_SIGN;
			/// anything else returns false, which makes the constructors throw.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				bool result = false;
				result = (
					(Alg == 26)
					|| (Alg == 24)
					|| (Alg == SB_ALGORITHM_CNT_GOST3410_2001_SIGN)
				);
				return result;
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				bool result = false;
				// Maps the OID to an integer identifier and reuses the integer check, so an OID is
				// supported only if it maps to one of the three accepted identifiers.
				result = IsAlgorithmSupported(SBConstants.__Global.GetAlgorithmByOID(OID, false));
				return result;
			}


			protected internal override string GetName()
			{
				string result;
				result = "GOST R 34.10-2001";
				return result;
			}

			protected internal override string GetDescription()
			{
				string result;
				result = "Implements GOST 34.10-2001 digital signature and key derivation operations.";
				return result;
			}

			/// <summary>
			/// Returns a new instance of a class with the same class reference as this one.
			/// </summary>
			public override object @new(byte[] OID , SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				// Each @new overload forwards its arguments to the constructor with the same
				// parameters, so the algorithm check in that constructor still applies.
				return new TElGOST2001PublicKeyCrypto(OID, CryptoProvider);
			}
			
			/// <summary>
			/// Returns a new instance of a class with the same class reference as this one.
			/// </summary>
			public override object @new(int Alg , SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(Alg, CryptoProvider);
			}
			
			/// <summary>
			/// Returns a new instance of a class with the same class reference as this one.
			/// </summary>
			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(CryptoProvider);
			}
			
			/// <summary>
			/// Returns a new instance of a class with the same class reference as this one.
			/// </summary>
			public override object @new(byte[] OID , SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(OID, Manager, CryptoProvider);
			}
			
			/// <summary>
			/// Returns a new instance of a class with the same class reference as this one.
			/// </summary>
			public override object @new(int Alg , SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(Alg, Manager, CryptoProvider);
			}
			
			/// <summary>
			/// Returns a new instance of a class with the same class reference as this one.
			/// </summary>
			public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(Manager, CryptoProvider);
			}

			/// <summary>
			/// Returns a new instance of a class with the same class reference as this one.
			/// </summary>
			public override object @new()
			{
				return new TElGOST2001PublicKeyCrypto();
			}
		} // MetaClass


		/// <summary>
		/// Collects provider output across Update and Final calls for the current operation; each
		/// Init empties it before the operation starts.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// Optional GOST parameters; AdjustContextProps sends each one only when it is non-empty,
		/// and SaveContextProps refreshes all three from the context after encryption.
		/// </summary>
		protected internal byte[] FUKM;
		protected internal byte[] FEphemeralKey;
		protected internal byte[] FCEKMAC;
		
		/// <summary>
		/// Builds the parameter set given to provider lookup and Init calls: the hash algorithm OID
		/// is always added, the three byte arrays only when present.
		/// </summary>
		protected internal override void AdjustContextProps(SBCryptoProv.TElCPParameters Params)
		{
			base.AdjustContextProps(Params);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlg), 0);
			// The length comparison treats null and zero-length alike, so an empty array is never
			// sent as a property.
			if(((FUKM == null) ? 0 : System.Convert.ToUInt64(FUKM.Length)) > 0)
			{
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM, FUKM, 0);
			}


			if(((FEphemeralKey == null) ? 0 : System.Convert.ToUInt64(FEphemeralKey.Length)) > 0)
			{
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY, FEphemeralKey, 0);
			}

			if(((FCEKMAC == null) ? 0 : System.Convert.ToUInt64(FCEKMAC.Length)) > 0)
			{
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC, FCEKMAC, 0);
			}
		}
		/// <summary>
		/// Reads UKM, ephemeral key and CEK MAC back from the live context; it relies on FContext,
		/// so it has to run before the context is released.
		/// </summary>
		protected internal override void SaveContextProps()
		{
			base.SaveContextProps();
			FUKM = SBUtils.__Global.CloneArray( FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM, null));
			FEphemeralKey = SBUtils.__Global.CloneArray( FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY, null));
			FCEKMAC = SBUtils.__Global.CloneArray( FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC, null));
		}
		
		protected internal override void SignInit(bool Detached)
		{
			// Signing requires key material that holds the secret key; a public-only key fails
			// here before any provider is contacted.
			if(FKeyMaterial == null||(!(FKeyMaterial.SecretKey)))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Empties the spool so bytes from an earlier operation do not end up in this
			// signature.
			SBUtils.__Global.SetLength( ref FSpool, 0);
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				TSBPublicKeyOperation Operation;
				Operation = TSBPublicKeyOperation.pkoSign;
				if(Detached)
				{
					Operation = TSBPublicKeyOperation.pkoSignDetached;
				}
				// The provider is chosen for this operation, algorithm and parameter set, and the
				// context it returns becomes FContext for SignUpdate and SignFinal.
				FContext = GetSuitableCryptoProvider(Operation, SB_ALGORITHM_CNT_GOST3410_2001_SIGN, Params).SignInit(SB_ALGORITHM_CNT_GOST3410_2001_SIGN, FKeyMaterial.FCryptoKey, Detached, Params);
			}
			finally
			{
				// Params is freed in the finally block whether the provider lookup and Init
				// succeed or throw.
				object Params_ = Params;
				SBUtils.__Global.FreeAndNil(ref Params_);
				Params = (SBCryptoProv.TElCPParameters)Params_;
			}
		}

		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] Dummy = null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			int DummySize = 0;
			// Two-pass call: the first pass, with no buffer, reports in DummySize how many bytes
			// the second pass may write. E.g. with a 10-byte spool and a reported 64, the spool
			// grows to 74, the second pass writes from offset 10, and the spool is then cut to 10
			// plus the bytes really written.
			CryptoProvider.SignUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref DummySize);
			int OldL = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			CryptoProvider.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, OldL, ref DummySize);
			// Trims the spool to the size the second pass reported, so unused reserved space is
			// not kept.
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
		}

		protected internal override void SignFinal()
		{
			byte[] Dummy = null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			int DummySize = 0;
			// Same two-pass sizing as SignUpdate, applied to the final signature bytes.
			CryptoProvider.SignFinal(FContext, ref Dummy, 0, ref DummySize);
			int OldL = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			CryptoProvider.SignFinal(FContext, ref FSpool, OldL, ref DummySize);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			// Writes the entire spool, so output gathered by earlier SignUpdate calls and by
			// SignFinal goes out together.
			WriteToOutput(FSpool, 0, (((FSpool == null) ? 0 :FSpool.Length )));
			// Releasing the context ends the signing operation; a new SignInit is needed before
			// further signing.
			FContext.CryptoProvider.ReleaseCryptoContext( ref FContext);
		}

		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			// Verification needs only the public part of the key material, unlike signing, which
			// checks for the secret key.
			if((FKeyMaterial == null) || (!FKeyMaterial.PublicKey))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			SBUtils.__Global.SetLength( ref FSpool, 0);
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				TSBPublicKeyOperation Operation;
				Operation = TSBPublicKeyOperation.pkoVerify;
				if(Detached)
				{
					Operation = TSBPublicKeyOperation.pkoVerifyDetached;
				}
				// The signature is handed to the provider at Init, before any data arrives through
				// VerifyUpdate.
				FContext = GetSuitableCryptoProvider(Operation, SB_ALGORITHM_CNT_GOST3410_2001_SIGN, Params).VerifyInit(SB_ALGORITHM_CNT_GOST3410_2001_SIGN, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params);
			}
			finally
			{
				object Params_ = Params;
				SBUtils.__Global.FreeAndNil(ref Params_);
				Params = (SBCryptoProv.TElCPParameters)Params_;
			}
		}

		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] Dummy = null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			int DummySize = 0;
			// Same two-pass sizing as SignUpdate; any verify output stays in the spool and is not
			// written out.
			CryptoProvider.VerifyUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref DummySize);
			int OldL = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			CryptoProvider.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, OldL, ref DummySize);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
		}

		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			TSBPublicKeyVerificationResult result;
			byte[] Dummy = null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			int DummySize = 0;
			CryptoProvider.VerifyFinal(FContext, ref Dummy, 0, ref DummySize);
			int OldL = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			// The second pass returns the provider's status code, which decides the verification
			// result below.
			int Res = CryptoProvider.VerifyFinal(FContext, ref FSpool, OldL, ref DummySize);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			
			// Code 0 means success, 1 an invalid signature, 2 a key that was not found, and any
			// other value a general failure.
			switch(Res)
			{
				case 0:
					result = TSBPublicKeyVerificationResult.pkvrSuccess;
					break;
				case 1:
					result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
					break;
				case 2:
					result = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
					break;
				default:
					result = TSBPublicKeyVerificationResult.pkvrFailure;
					break;
			}
			// The context is released before returning, after the status code has been mapped.
			FContext.CryptoProvider.ReleaseCryptoContext( ref FContext);
			return result;
		}
		
		protected internal override void EncryptInit()
		{
			// Encryption accepts only GOST 2001 key material and, as the next check shows,
			// requires its secret key.
			if(!(FKeyMaterial is TElGOST2001KeyMaterial ))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if(!FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			SBUtils.__Global.SetLength( ref FSpool, 0);
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				// Opens the encryption context for the same algorithm identifier used for signing,
				// passing 0 as the second argument.
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoEncrypt, SB_ALGORITHM_CNT_GOST3410_2001_SIGN, Params).EncryptInit(SB_ALGORITHM_CNT_GOST3410_2001_SIGN, 0, FKeyMaterial.FCryptoKey, Params);
			}
			finally
			{
				object Params_ = Params;
				SBUtils.__Global.FreeAndNil(ref Params_);
				Params = (SBCryptoProv.TElCPParameters)Params_;
			}
		}

		protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] Dummy = null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			int DummySize = 0;
			// Same two-pass sizing as SignUpdate.
			CryptoProvider.EncryptUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref DummySize);
			int OldL = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			CryptoProvider.EncryptUpdate(FContext, Buffer, Index, Size, ref FSpool, OldL, ref DummySize);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
		}

		protected internal override void EncryptFinal()
		{
			byte[] Dummy = null;
			SBUtils.TSBProgressFunc PF = (FWorkingThread != null) ? new SBUtils.TSBProgressFunc((FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler) : null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			int DummySize = 0;
			CryptoProvider.EncryptFinal(FContext, ref Dummy, 0, ref DummySize);
			int OldL = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			// Same two-pass sizing as SignUpdate, for the final encryption bytes.
			CryptoProvider.EncryptFinal(FContext, ref FSpool, OldL, ref DummySize);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			// OldL + DummySize equals the trimmed spool length, so the whole spool is written.
			WriteToOutput(FSpool, 0, OldL + DummySize);
			// Copies the UKM, ephemeral key and CEK MAC from the context into the fields, where
			// the properties can read them; this has to come before the release below.
			SaveContextProps();
			FContext.CryptoProvider.ReleaseCryptoContext( ref FContext);
		}

		protected internal override void DecryptInit()
		{
			// Decryption has the same key checks as encryption: GOST 2001 key material holding the
			// secret key.
			if(!(FKeyMaterial is TElGOST2001KeyMaterial ))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if(!FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			SBUtils.__Global.SetLength( ref FSpool, 0);
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoDecrypt, SB_ALGORITHM_CNT_GOST3410_2001_SIGN, Params).DecryptInit(SB_ALGORITHM_CNT_GOST3410_2001_SIGN, 0, FKeyMaterial.FCryptoKey, Params);
			}
			finally
			{
				object Params_ = Params;
				SBUtils.__Global.FreeAndNil(ref Params_);
				Params = (SBCryptoProv.TElCPParameters)Params_;
			}
		}

		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] Dummy = null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			int DummySize = 0;
			// Same two-pass sizing as SignUpdate.
			CryptoProvider.DecryptUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref DummySize);
			int OldL = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			CryptoProvider.DecryptUpdate(FContext, Buffer, Index, Size, ref FSpool, OldL, ref DummySize);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
		}

		protected internal override void DecryptFinal()
		{
			byte[] Dummy = null;
			SBUtils.TSBProgressFunc PF = (FWorkingThread != null) ? new SBUtils.TSBProgressFunc((FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler) : null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			int DummySize = 0;
			CryptoProvider.DecryptFinal(FContext, ref Dummy, 0, ref DummySize);
			int OldL = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			// Same two-pass sizing as SignUpdate; unlike EncryptFinal, the context properties are
			// not saved back afterwards.
			CryptoProvider.DecryptFinal(FContext, ref FSpool, OldL, ref DummySize);
			SBUtils.__Global.SetLength( ref FSpool, OldL + DummySize);
			WriteToOutput(FSpool, 0, OldL + DummySize);
			FContext.CryptoProvider.ReleaseCryptoContext( ref FContext);
		}

		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			int result = 0;
			// Non-GOST key material is rejected before any estimate is made; the input buffer and
			// size are not used, so the estimate does not depend on them.
			if(!(KeyMaterial is TElGOST2001KeyMaterial ))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Sizes are fixed estimates: 64 bytes for a detached signature, 32 for encrypt and
			// decrypt, 0 for verify. pkoSign is not listed and throws.
			switch(Operation)
			{
					case TSBPublicKeyOperation.pkoSignDetached:
						result = 64;
						break;
					case TSBPublicKeyOperation.pkoVerify:
					case TSBPublicKeyOperation.pkoVerifyDetached:
						result = 0;
						break;
					case TSBPublicKeyOperation.pkoEncrypt:
						result = 32;
						break;
					case TSBPublicKeyOperation.pkoDecrypt:
						result = 32;
						break;
					default:
						throw new EElPublicKeyCryptoError("Unsupported operation");
			} // case
			return result;
		}
		
		/// <summary>
		/// Static helpers forward to the MetaClass singleton, so static callers get the same
		/// answers as the descriptor.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)		
		{
			bool result = false;
			result = TElGOST2001PublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(Alg);
			return result;
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] OID)		
		{
			bool result = false;
			result = TElGOST2001PublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(OID);
			return result;
		}
		
		protected internal static string GetName()		
		{
			string result;
			result = TElGOST2001PublicKeyCrypto.MetaClass.Instance.GetName();
			return result;
		}
		
		protected internal static string GetDescription()		
		{
			string result;
			result = TElGOST2001PublicKeyCrypto.MetaClass.Instance.GetDescription();
			return result;
		}


		/// <summary>
		/// Restores defaults: input treated as a hash, binary input and output encoding, the GOST
		/// hash algorithm, and empty UKM, ephemeral key and CEK MAC, so the next operation sends
		/// none of these three to the provider.
		/// </summary>
		protected internal  void  Reset()
		{
			FInputIsHash = true;
			FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FHashAlg = SB_ALGORITHM_DGST_GOSTR3411;
			SBUtils.__Global.SetLength( ref FUKM, 0);
			SBUtils.__Global.SetLength( ref FEphemeralKey, 0);
			SBUtils.__Global.SetLength( ref FCEKMAC, 0);
		}

		protected internal override bool GetSupportsEncryption()
		{
			return true;
		}

		protected internal override bool GetSupportsSigning()
		{
			return true;
		}

		/// <summary>
		/// While an operation is busy, a new key is ignored without an error; otherwise only GOST
		/// 2001 key material is accepted.
		/// </summary>
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if(FBusy)
			{
				return;
			}
			if(!(Material is TElGOST2001KeyMaterial ))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
			FKeyMaterial = Material;
		}		
		
		public  TElGOST2001PublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider)
		{
			// Rejects any OID that does not map to one of the accepted identifiers, then sets the
			// hash algorithm used by AdjustContextProps.
			if(! GetMetaClass().IsAlgorithmSupported(OID))
			{
				throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
			}
			FHashAlg = SB_ALGORITHM_DGST_GOSTR3411;
		}
		
		public  TElGOST2001PublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider)
		{
			if(! GetMetaClass().IsAlgorithmSupported(Alg))
			{
				throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
			}
			FHashAlg = SB_ALGORITHM_DGST_GOSTR3411;
		}
		
		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElGOST2001PublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// Defaults to SB_ALGORITHM_CNT_GOST3410_2001_SIGN, which the MetaClass accepts, so the
		/// check in the delegated constructor passes.
		/// </summary>
		public  TElGOST2001PublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(SB_ALGORITHM_CNT_GOST3410_2001_SIGN, CryptoProvider)
		{
		}
		
		/// <summary>
		/// Same checks as the provider-only OID constructor, but the base class also receives a
		/// provider manager.
		/// </summary>
		public  TElGOST2001PublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
		{
			if(! GetMetaClass().IsAlgorithmSupported(OID))
			{
				throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
			}
			FHashAlg = SB_ALGORITHM_DGST_GOSTR3411;
		}
		
		public  TElGOST2001PublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
		{
			if(! GetMetaClass().IsAlgorithmSupported(Alg))
			{
				throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
			}
			FHashAlg = SB_ALGORITHM_DGST_GOSTR3411;
		}
		
		/// <summary>
		/// Defaults to the sign algorithm identifier, as the provider-only constructor does, but
		/// keeps the given manager.
		/// </summary>
		public  TElGOST2001PublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(SB_ALGORITHM_CNT_GOST3410_2001_SIGN, Manager, CryptoProvider)
		{
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// The getter returns the stored array itself, so changes a caller makes to it reach the
		/// next AdjustContextProps; the setter stores through SetUKM.
		/// </summary>
		public byte[] UKM
		{
			get
			{
				return FUKM;
			}
			set
			{
				SetUKM(value);
			}
		}
		
		protected internal void SetUKM(byte[] V)
		{
			FUKM = SBUtils.__Global.CloneArray( V);
		}

		/// <summary>
		/// After EncryptFinal this holds the value read back from the provider context; before
		/// that, whatever was last set.
		/// </summary>
		public byte[] CEKMAC
		{
			get
			{
				return FCEKMAC;
			}
			set
			{
				SetCEKMAC(value);
			}
		}
		
		/// <summary>
		/// Like CEKMAC, refreshed from the provider context at the end of encryption and otherwise
		/// the last value set.
		/// </summary>
		public byte[] EphemeralKey
		{
			get
			{
				return FEphemeralKey;
			}
			set
			{
				SetEphemeralKey(value);
			}
		}

		protected internal void SetEphemeralKey(byte[] V)
		{
			FEphemeralKey = SBUtils.__Global.CloneArray( V);
		}		
		
		protected internal void SetCEKMAC(byte[] V)
		{
			FCEKMAC = SBUtils.__Global.CloneArray( V);
		}

	
		/// <summary>
		/// Returns the shared descriptor that the constructors use for their algorithm checks.
		/// </summary>
		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElGOST2001PublicKeyCrypto.MetaClass.Instance;
		}

	}
	
}
