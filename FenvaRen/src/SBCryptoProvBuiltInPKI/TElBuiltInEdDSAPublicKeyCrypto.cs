/*
 * Signs and verifies messages with EdDSA keys in the Ed25519 and Ed448 variants, in pure, context
 * and prehash forms, as a built-in public-key provider that cannot encrypt. SignInit or VerifyInit
 * checks the key against the OID and flags through ValidateKeyAndSettings. The Update calls then
 * either collect input in FSpool or feed it to a hash object. SignFinal or VerifyFinal pick the
 * variant from the public key length (32 or 57 bytes) and from whether hash mode is on. The nested
 * MetaClass singleton reports which algorithm code and OIDs are accepted and builds instances.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBHashFunction;
using SBRandom;
using SBEdDSA;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltInPKI;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBStrUtils.__Global;
using static SBCryptoProv.__Global;
using static SBEdDSA.__Global;

namespace SBCryptoProvBuiltInPKI
{
	[ComVisible(true)]
	public class TElBuiltInEdDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		/// <summary>
		/// Variant OID. An empty array, as set by Reset, means no variant was named, so
		/// ValidateKeyAndSettings accepts either key size.
		/// </summary>
		protected internal byte[] FOID;
		/// <summary>
		/// Holds the collected message in pure mode, or the caller's precomputed hash when
		/// FInputIsHash is set. SignInit, VerifyInit and Reset clear it.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// Signature handed to VerifyInit. VerifyFinal checks it for a length of 64 or 114 bytes.
		/// </summary>
		protected internal byte[] FSignature;
		/// <summary>
		/// Optional context bytes passed to the ctx, Ed448 and prehash primitives.
		/// ValidateKeyAndSettings rejects more than 255 bytes, and Reset leaves this field
		/// untouched.
		/// </summary>
		protected internal byte[] FContextData;
		/// <summary>
		/// Exists only between init and final, when hash mode is on and the input is raw data. The
		/// final call finishes it and releases it via FreeAndNil.
		/// </summary>
		protected internal TElBuiltInHashFunction FHashFunction;
		/// <summary>
		/// True selects the prehash variants. The OID constructor sets it for the two prehash OIDs;
		/// the HashEdDSA property can also set it.
		/// </summary>
		protected internal bool FHashEdDSA;
		
		/// <summary>
		/// Picks the hash algorithm code to create for prehash mode. A prehash OID decides first;
		/// otherwise the public key length does. Example: an empty FOID with a 57-byte public key
		/// gives 28956, while a key of any other length with no matching OID keeps the default
		/// 32767.
		/// </summary>
		protected internal int GetUsedHashFunction() 
		{
			int Result = 32767;
			if (CompareContent(FOID, SB_OID_EDDSA_ED25519_PH))
			{
				Result = 28934;
			}
			else
			{
				if (CompareContent(FOID, SB_OID_EDDSA_ED448_PH))
				{
					Result = 28956;
				}
				else
				{
					// A missing public key property counts as length 0, which matches neither
					// size.
					int KeyLen = (FKeyMaterial.GetKeyProp(SB_KEYPROP_EDDSA_PUBLIC_KEY, null) != null) 
						? FKeyMaterial.GetKeyProp(SB_KEYPROP_EDDSA_PUBLIC_KEY, null).Length
						: 0; 
					if (KeyLen == 32)
					{
						Result = 28934;
					}
					else
					{
						if (KeyLen == 57)
						{
							Result = 28956;
						}
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Throws if the key size does not fit the OID's curve, or if the hash flags contradict the
		/// OID. Pure OIDs forbid both FInputIsHash and FHashEdDSA, and prehash OIDs require
		/// FHashEdDSA. Example: the Ed25519 OID with a 57-byte key fails with 88070 before any flag
		/// is checked.
		/// </summary>
		protected internal void ValidateKeyAndSettings() 
		{
			int KeyLen = (FKeyMaterial.GetKeyProp(SB_KEYPROP_EDDSA_PUBLIC_KEY, null) != null) 
				? FKeyMaterial.GetKeyProp(SB_KEYPROP_EDDSA_PUBLIC_KEY, null).Length
				: 0; 
			
			if (((FOID != null) ? FOID.Length : 0) > 0)
			{
				if (CompareContent(FOID, SB_OID_EDDSA_ED25519))
				{
					if (KeyLen != 32)
					{
						throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
					}
					
					
					if (FInputIsHash || (FHashEdDSA))
					{
						throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
					}
				}
				else
				{
					if (CompareContent(FOID, SB_OID_EDDSA_ED25519_PH))
					{
						if (KeyLen != 32)
						{
							throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
						}
						
						if (!(FHashEdDSA))
						{
							throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
						}
					}
					else
					{
						if (CompareContent(FOID, SB_OID_EDDSA_ED448))
						{
							if (KeyLen != 57)
							{
								throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
							}
							
							if (FInputIsHash || (FHashEdDSA))
							{
								throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
							}
						}
						else
						{
							if (CompareContent(FOID, SB_OID_EDDSA_ED448_PH))
							{
								if (KeyLen != 57)
								{
									throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
								}
								
								if (!(FHashEdDSA))
								{
									throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
								}
							}
						}
					}
				}
			}
			else
			{
				// With no OID, either key size is allowed, but precomputed-hash input needs hash
				// mode on.
				if ((KeyLen != 32) && (KeyLen != 57))
				{
					throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
				}
				if (!FHashEdDSA && FInputIsHash)
				{
					throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
				}
			}
			
			// The 255-byte context limit applies in every mode, including when no OID is set.
			if (((FContextData != null) ? FContextData.Length : 0) > 255)
			{
				throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
			}
		}
		
		/// <summary>
		/// Encryption is never offered; EstimateOutputSize also rejects encrypt and decrypt.
		/// </summary>
		protected override bool GetSupportsEncryption()
		{
			return false;
		}

		protected override bool GetSupportsSigning()
		{
			return true;
		}

		/// <summary>
		/// Accepts only keys whose Algorithm equals the one code the MetaClass supports (29707).
		/// The key object is stored as given.
		/// </summary>
		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if (Material.Algorithm != 29707)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			FKeyMaterial = Material;
		}

		/// <summary>
		/// These static forms forward to the MetaClass singleton.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return TElBuiltInEdDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return TElBuiltInEdDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal static string GetName()
		{
			return TElBuiltInEdDSAPublicKeyCrypto.MetaClass.fInstance.GetName();
		}

		protected internal static string GetDescription()
		{
			return TElBuiltInEdDSAPublicKeyCrypto.MetaClass.fInstance.GetDescription();
		}

		protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}
		
		/// <summary>
		/// Returns the object to an unconfigured state: empty spool, empty OID, both flags off and
		/// any hash object freed. Both constructors call it first, so the OID constructor has to
		/// set FOID and FHashEdDSA after it.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();
			
			SetLength(ref FSpool, 0);
			FOID = EmptyArray();
			FInputIsHash = false;
			FHashEdDSA = false;
			
			if (FHashFunction != null)
			{
				object HashFunctionObj = FHashFunction;
				FreeAndNil(ref HashFunctionObj);
				
				FHashFunction = (TElBuiltInHashFunction)HashFunctionObj;
			}
		}

		
		/// <summary>
		/// Accepts only the four EdDSA OIDs. The two prehash OIDs also switch hash mode on.
		/// </summary>
		public TElBuiltInEdDSAPublicKeyCrypto(byte[] OID)
		{
			Reset();
			
			FOID = CloneArray(OID);
			
			if (!((TElBuiltInEdDSAPublicKeyCrypto.MetaClass)GetMetaClass()).IsAlgorithmSupported(OID))
			{
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", OIDToStr(OID));
			}
			
			if (CompareContent(OID, SB_OID_EDDSA_ED25519_PH) || CompareContent(OID, SB_OID_EDDSA_ED448_PH))
			{
				FHashEdDSA = true;
			}
		}
		
		/// <summary>
		/// Accepts only the single EdDSA algorithm code. FOID stays empty, so the variant is later
		/// inferred from the key length and the HashEdDSA setting.
		/// </summary>
		public TElBuiltInEdDSAPublicKeyCrypto(int Alg)
		{
			Reset();
			
			if (!((TElBuiltInEdDSAPublicKeyCrypto.MetaClass)GetMetaClass()).IsAlgorithmSupported(Alg))
			{
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
			}
		}
		
		/// <summary>
		/// Uses the one supported algorithm code.
		/// </summary>
		public TElBuiltInEdDSAPublicKeyCrypto()
			: this(29707)
		{
		}

		/// <summary>
		/// Frees the buffers, and any hash object left by an unfinished sign or verify run, before
		/// the base cleanup.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArray(ref FOID);
			ReleaseArray(ref FSpool);
			ReleaseArray(ref FSignature);
			
			if (FHashFunction != null)
			{
				object HashFunctionObj = FHashFunction;
				FreeAndNil(ref HashFunctionObj);
				
				FHashFunction = (TElBuiltInHashFunction)HashFunctionObj;
			}
			
			base.Destroy();
		}

		/// <summary>
		/// Signing needs a key with both public and secret parts. The spool is cleared before
		/// validation, so data from an earlier run never reaches the signature. The hash object is
		/// created only when the message itself must be hashed here.
		/// </summary>
		public override void SignInit(bool Detached)
		{		
			if ((FKeyMaterial == null) || !FKeyMaterial.IsPublic || !FKeyMaterial.IsSecret)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			
			SetLength(ref FSpool, 0);
			
			ValidateKeyAndSettings();
			
			if (FHashEdDSA && (!FInputIsHash))
			{
				FHashFunction = new TElBuiltInHashFunction(GetUsedHashFunction(), (TElCPParameters)null, (TElCustomCryptoKey)null);
			}
		}

		/// <summary>
		/// Pure mode and precomputed-hash input append to FSpool, so the whole message stays in
		/// memory until SignFinal; otherwise the data streams into the hash. Example: updates of 10
		/// and then 5 bytes leave a 15-byte spool.
		/// </summary>
		public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{			
			if ((!FHashEdDSA) || FInputIsHash)
			{
				int Pos = (FSpool != null) ? FSpool.Length : 0;
				SetLength(ref FSpool, Pos + Size);
				SBMove(Buffer, Index,FSpool, Pos, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Signs once and stores the result through WriteToOutput. Later calls with FFinished set
		/// only copy the output. The public and secret key must have the same length, and that
		/// length (32 or 57) picks Ed25519 or Ed448. A null Buffer returns the needed size in Size,
		/// which allows a size query followed by a second call.
		/// </summary>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] PrefixedHash = null;
			byte[] PubKey = null;
			byte[] PrivKey = null;
			byte[] Signature = null;
			try
			{
				if (!FFinished)
				{
					PubKey = FKeyMaterial.GetKeyProp(SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
					PrivKey = FKeyMaterial.GetKeyProp(SB_KEYPROP_EDDSA_SECRET_KEY, null);
					
					int PubKeyLen = (PubKey != null) ? PubKey.Length : 0;
					int PrivKeyLen = (PrivKey != null) ? PrivKey.Length : 0;
					if (PubKeyLen != PrivKeyLen)
					{
						throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
					}
					
					if (!FHashEdDSA)
					{
						int SpoolLen = (FSpool != null) ? FSpool.Length : 0;
						if (PubKeyLen == 32)
						{
							SetLength(ref Signature, 64);
							// Ed25519 has separate plain and context forms; a null or empty
							// context selects plain Ed25519.
							if (((FContextData != null) ? FContextData.Length : 0) == 0)
							{
								Ed25519_Sign(FSpool, 0, SpoolLen, PubKey, PrivKey, Signature);
							}
							else
							{
								Ed25519ctx_Sign(FSpool, 0, SpoolLen, FContextData, PubKey, PrivKey, Signature);
							}
						}
						else
						{
							if (PubKeyLen == 57)
							{
								SetLength(ref Signature, 114);
								// Ed448 takes the context directly, whether it is null, empty or
								// filled.
								Ed448_Sign(FSpool, 0, SpoolLen, FContextData, PubKey, PrivKey, Signature);
							}
							else
							{
								throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
							}
						}
					}
					else
					{
						// With FInputIsHash, the spooled bytes are used as the hash exactly as
						// given. Otherwise the running hash is finished and freed, so a later
						// SignInit starts a fresh one.
						if (FInputIsHash)
						{
							SetLength(ref PrefixedHash, (FSpool != null) ? FSpool.Length : 0);
							SBMove(FSpool, 0, PrefixedHash, 0, (PrefixedHash != null) ? PrefixedHash.Length : 0);
						}
						else
						{
							PrefixedHash = FHashFunction.Finish();
							object HashFunctionObj = FHashFunction;
							FreeAndNil(ref HashFunctionObj);
							FHashFunction = (TElBuiltInHashFunction)HashFunctionObj;
						}
						
						int HashLen = (PrefixedHash != null) ? PrefixedHash.Length : 0;
						if (PubKeyLen == 32)
						{
							SetLength(ref Signature, 64);
							Ed25519ph_Sign(PrefixedHash, 0, HashLen, true, FContextData, PubKey, PrivKey, Signature);
						}
						else
						{
							if (PubKeyLen == 57)
							{
								SetLength(ref Signature, 114);
								Ed448ph_Sign(PrefixedHash, 0, HashLen, true, FContextData, PubKey, PrivKey, Signature);
							}
							else
							{
								throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
							}
						}
					}
					
					int SigLen = (Signature != null) ? Signature.Length : 0;
					// An empty signature counts as failure and is not written out.
					if (SigLen == 0)
					{
						throw new EElBuiltInCryptoProviderError("Signing failed");
					}
					
					WriteToOutput(Signature, 0, SigLen);
					FFinished = true;
				}
				
				// Only non-stream output is copied into the caller's buffer here.
				if (!FOutputIsStream)
				{
					int OutputLen = (FOutput != null) ? FOutput.Length : 0;
					if (Buffer == null)
					{
						Size = OutputLen;
					}
					else
					{
						// On entry, Size is the room available from StartIndex; on success it
						// becomes the bytes written. Example: an Ed448 signature placed in 200
						// bytes of room sets Size to 114.
						if (Size >= OutputLen)
						{
							Size = OutputLen;
							SBMove(FOutput, 0, Buffer, StartIndex, Size);
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
						}
					}
				}
			}
			finally
			{
				// The local key arrays and temporaries are released whether signing succeeded or
				// threw.
				ReleaseArray(ref PubKey);
				ReleaseArray(ref PrivKey);
				ReleaseArray(ref Signature);
				ReleaseArray(ref PrefixedHash);
			}
		}

		/// <summary>
		/// Verification needs only the public part. The signature is moved into FSignature through
		/// a temporary buffer; then the settings are validated and a hash object is made as in
		/// SignInit. The signature length is checked only in VerifyFinal.
		/// </summary>
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			byte[] SigCopy = null;
			
			if ((FKeyMaterial == null) || !FKeyMaterial.IsPublic)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			
			try
			{
				SetLength(ref FSpool, 0);
				SetLength(ref SigCopy, SigSize);
				SBMove(Signature, Index, SigCopy, 0, SigSize);
				SetLength(ref FSignature, SigSize);
				SBMove(SigCopy, 0, FSignature, 0, SigSize);
				
				ValidateKeyAndSettings();
				
				if (FHashEdDSA && (!FInputIsHash))
				{
					FHashFunction = new TElBuiltInHashFunction(GetUsedHashFunction(), (TElCPParameters)null, (TElCustomCryptoKey)null);
				}
			}
			finally
			{
				ReleaseArray(ref SigCopy);
			}
		}

		/// <summary>
		/// Routes data the same way as SignUpdate: to the spool for pure mode or hash input,
		/// otherwise to the hash object.
		/// </summary>
		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			if ((!FHashEdDSA) || FInputIsHash)
			{
				int Pos = (FSpool != null) ? FSpool.Length : 0;
				SetLength(ref FSpool, Pos + Size);
				SBMove(Buffer, Index, FSpool, Pos, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Returns 0 when the signature checks out and 1 otherwise. A wrong signature length also
		/// returns 1 (64 bytes are required for 32-byte keys, 114 for 57-byte keys), while an
		/// unknown key length throws instead. The variant choice mirrors SignFinal.
		/// </summary>
		public override int VerifyFinal()
		{
			byte[] PubKey = null;
			byte[] PrefixedHash = null;
			
			if (!FKeyMaterial.IsPublic)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			
			try
			{
				PubKey = FKeyMaterial.GetKeyProp(SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
				bool Verified = false;
				int PubKeyLen = (PubKey != null) ? PubKey.Length : 0;
				
				if (!FHashEdDSA)
				{
					int SpoolLen = (FSpool != null) ? FSpool.Length : 0;
					if (PubKeyLen == 32)
					{
						if (((FSignature != null) ? FSignature.Length : 0) != 64)
						{
							return 1;
						}
						
						if (((FContextData != null) ? FContextData.Length : 0) == 0)
						{
							Verified = Ed25519_Verify(FSpool, 0, SpoolLen, PubKey, FSignature);
						}
						else
						{
							Verified = Ed25519ctx_Verify(FSpool, 0, SpoolLen, FContextData, PubKey, FSignature);
						}
					}
					else
					{
						if (PubKeyLen == 57)
						{
							if (((FSignature != null) ? FSignature.Length : 0) != 114)
							{
								return 1;
							}
							
							Verified = Ed448_Verify(FSpool, 0, SpoolLen, FContextData, PubKey, FSignature);
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
						}
					}
				}
				else
				{
					// In prehash mode the hash is finished and freed before the signature length
					// is checked, so even an early return of 1 leaves no hash object behind.
					if (FInputIsHash)
					{
						SetLength(ref PrefixedHash, (FSpool != null) ? FSpool.Length : 0);
						SBMove(FSpool, 0, PrefixedHash, 0, (PrefixedHash != null) ? PrefixedHash.Length : 0);
					}
					else
					{
						PrefixedHash = FHashFunction.Finish();
						object HashFunctionObj = FHashFunction;
						FreeAndNil(ref HashFunctionObj);
						FHashFunction = (TElBuiltInHashFunction)HashFunctionObj;
					}
					
					int HashLen = (PrefixedHash != null) ? PrefixedHash.Length : 0;
					if (PubKeyLen == 32)
					{
						if (((FSignature != null) ? FSignature.Length : 0) != 64)
						{
							return 1;
						}
						
						Verified = Ed25519ph_Verify(PrefixedHash, 0, HashLen, true, FContextData, PubKey, FSignature);
					}
					else
					{
						if (PubKeyLen == 57)
						{
							if (((FSignature != null) ? FSignature.Length : 0) != 114)
							{
								return 1;
							}
							
							Verified = Ed448ph_Verify(PrefixedHash, 0, HashLen, true, FContextData, PubKey, FSignature);
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
						}
					}
				}
				
				return Verified ? 0 : 1;
			}
			finally
			{
				ReleaseArray(ref PubKey);
				ReleaseArray(ref PrefixedHash);
			}
		}

		/// <summary>
		/// Verification produces no output, so it returns 0. For signing, the size follows the
		/// secret key length: 32 gives 64, 57 gives 114, and anything else throws.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			if ((Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt) || (Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt))
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}
			
			if (Operation == TSBBuiltInPublicKeyOperation.pkoVerify)
			{
				return 0;
			}
			
			if ((Operation == TSBBuiltInPublicKeyOperation.pkoSign) && !FKeyMaterial.IsSecret)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			
			byte[] PrivKey = FKeyMaterial.GetKeyProp(SB_KEYPROP_EDDSA_SECRET_KEY, null);
			int KeyLen = (PrivKey != null) ? PrivKey.Length : 0;
			if (KeyLen == 32)
			{
				return 64;
			}
			else
			{
				if (KeyLen == 57)
				{
					return 114;
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
				}
			}
		}

		/// <summary>
		/// Set this before SignInit or VerifyInit, which create the hash object from it.
		/// ValidateKeyAndSettings checks it against the OID.
		/// </summary>
		public bool HashEdDSA
		{
			get
			{
				return FHashEdDSA;
			}
			set
			{
				FHashEdDSA = value;
			}
		}

		/// <summary>
		/// Context bytes for the ctx, Ed448 and prehash operations. The array is kept as given and
		/// limited to 255 bytes at init.
		/// </summary>
		public byte[] ContextData
		{
			get
			{
				return FContextData;
			}
			set
			{
				FContextData = value;
			}
		}

		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInEdDSAPublicKeyCrypto.MetaClass.fInstance;
		}

		/// <summary>
		/// Factory and capability description for this provider, shared through one static
		/// instance.
		/// </summary>
		public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			internal static readonly TElBuiltInEdDSAPublicKeyCrypto.MetaClass fInstance;

			static MetaClass()
			{
				fInstance = new TElBuiltInEdDSAPublicKeyCrypto.MetaClass();
			}

			public MetaClass()
			{
			}

			public static TElBuiltInEdDSAPublicKeyCrypto.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElBuiltInEdDSAPublicKeyCrypto);
				}
			}

			/// <summary>
			/// Only one algorithm code is accepted; the curve is chosen later by OID or key length.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return Alg == 29707;
			}

			/// <summary>
			/// Four OIDs pass: Ed25519 and Ed448, each in pure and prehash form.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return CompareContent(OID, SB_OID_EDDSA_ED25519)
					|| CompareContent(OID, SB_OID_EDDSA_ED25519_PH)
					|| CompareContent(OID, SB_OID_EDDSA_ED448)
					|| CompareContent(OID, SB_OID_EDDSA_ED448_PH);
			}

			protected internal override string GetName()
			{
				return "EdDSA";
			}

			protected internal override string GetDescription()
			{
				return "Implements EdDSA signing functionality";
			}

			public override object @new(byte[] OID)
			{
				return new TElBuiltInEdDSAPublicKeyCrypto(OID);
			}

			public override object @new(int Alg)
			{
				return new TElBuiltInEdDSAPublicKeyCrypto(Alg);
			}

			public override object @new()
			{
				return new TElBuiltInEdDSAPublicKeyCrypto();
			}
		}
	}
}
