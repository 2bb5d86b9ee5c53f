/*
 * Binds one algorithm, mode, key and operation to a PKCS#11 session borrowed from the owning
 * provider. The constructors store their arguments and then call Init. Init sorts the algorithm
 * into a context type, applies the caller's properties, builds a mechanism structure matching the
 * module's native layout, acquires a session and calls PrepareOperation. PrepareOperation chooses
 * the mechanism and key handle for the operation. Signing or verifying data that is not yet hashed
 * uses either a combined sign-with-hash mechanism the slot supports or a separate hash context
 * from another provider. Destroy undoes what Init and PrepareOperation created, and releases the
 * session in a finally block.
 */
namespace SBCryptoProvPKCS11
{
	using SBCryptoProv;
	using SBPKCS11Base;
	using SBPKCS11Common;
	
	internal class TElPKCS11CryptoContext : TElCustomCryptoContext
    {
	    /// <summary>
	    /// Algorithm constant, passed in directly or resolved from an OID; it selects the context
	    /// type in Init.
	    /// </summary>
	    protected internal int FAlgorithm;
		
	    /// <summary>
	    /// Key for the operation. PKI encryption may replace it with its public counterpart, and
	    /// then FReleaseKeyObject makes this context release it.
	    /// </summary>
	    protected internal TElCustomCryptoKey FKey;
		
	    /// <summary>
	    /// Handle of the key object the token actually uses, which for generic secret keys is a
	    /// temporary copy rather than the key's own handle.
	    /// </summary>
	    protected internal uint FActualKeyHandle;
		
	    /// <summary>
	    /// True only when FActualKeyHandle is a temporary object created by PrepareOperation;
	    /// Destroy then removes it from the session.
	    /// </summary>
	    protected internal bool FReleaseKeyHandle;
		
	    /// <summary>
	    /// True when FKey was swapped for an object this context obtained itself, so Destroy hands
	    /// it back to its provider.
	    /// </summary>
	    protected internal bool FReleaseKeyObject;
		
	    protected internal byte[] FSpool;
		
	    protected internal byte[] FSignSource;
		
	    /// <summary>
	    /// Algorithm family set by Init; PrepareOperation picks its branch from this together with
	    /// FOperation.
	    /// </summary>
	    protected internal TSBPKCS11CryptoContextType FContextType;
		
	    /// <summary>
	    /// Hash used by signing; it decides whether a combined mechanism exists or a separate hash
	    /// context is needed.
	    /// </summary>
	    protected internal int FHashAlgorithm;
		
	    /// <summary>
	    /// When false for detached sign or verify, PrepareOperation arranges hashing of the raw
	    /// input.
	    /// </summary>
	    protected internal bool FInputIsHash;
		
	    /// <summary>
	    /// Explicit hash OID. When non-empty, it takes precedence over the OID derived from
	    /// FHashAlgorithm.
	    /// </summary>
	    protected internal byte[] FHashFuncOID;
		
	    /// <summary>
	    /// Hash context from a suitable provider, created only when no combined sign mechanism was
	    /// chosen; Destroy releases it.
	    /// </summary>
	    protected internal TElCustomCryptoContext FHashContext;
		
	    protected internal TSBPKCS11CryptoContextOperation FOperation;
		
	    /// <summary>
	    /// Both constructors set this to true before Params can change it.
	    /// </summary>
	    protected internal bool FUseAlgorithmPrefix;
		
	    /// <summary>
	    /// FUseOAEP and FUsePSS are set together by the scheme property so at most one is true;
	    /// both false means PKCS#1.
	    /// </summary>
	    protected internal bool FUseOAEP;
		
	    protected internal bool FUsePSS;
		
	    protected internal int FMode;

	    /// <summary>
	    /// Starts as the provider's handle, then Init replaces it with the handle of the session it
	    /// acquires; GetSession looks sessions up by this value.
	    /// </summary>
	    protected internal uint FSessionHandle;

		
	    /// <summary>
	    /// Mechanism passed to the token, built in Init with the module's alignment, pointer size
	    /// and long size so its native layout matches.
	    /// </summary>
	    protected internal SB_CK_MECHANISM FMechanism;
		
	    /// <summary>
	    /// Private copy of the mechanism parameter bytes, kept pinned so that the raw address
	    /// stored in FMechanism stays valid.
	    /// </summary>
	    protected internal byte[] FMechanismParameter;
		
	    protected internal System.Runtime.InteropServices.GCHandle FMechanismParameterPin;
		
	    /// <summary>
	    /// -1 means no combined sign-with-hash mechanism was selected; otherwise it holds that
	    /// mechanism's identifier.
	    /// </summary>
	    protected internal int FSpecSignMechanism;
		
	    protected internal byte[] FSignature;
		
	    protected internal bool FOperationDone;
		
	    protected internal int FOperationResult;
		
		/// <summary>
		/// Takes the algorithm as a constant. Init must run last because it reads the fields set
		/// here, acquires a session and prepares the mechanism.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public TElPKCS11CryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBPKCS11CryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params)
        {
            this.FKey = Key;
            this.FAlgorithm = Algorithm;
            this.FOperation = Operation;
            this.FProvider = Prov;
            // The cast assumes the provider is a TElPKCS11CryptoProvider; any other provider type
            // raises an invalid cast here.
            this.FSessionHandle = ((TElPKCS11CryptoProvider)Prov).FSessionHandle;
            this.FMode = Mode;
            this.FUseAlgorithmPrefix = true;
            this.FActualKeyHandle = 0;
            this.FReleaseKeyHandle = false;
            this.FReleaseKeyObject = false;
            this.FOperationDone = false;
            this.FOperationResult = -1;
            this.FSpecSignMechanism = -1;
            this.FMechanism = null;
            this.Init(Params);
        }
		
		/// <summary>
		/// Same as the other constructor, except the algorithm is resolved from its OID first.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public TElPKCS11CryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBPKCS11CryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params)
        {
            int AAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
            this.FKey = Key;
            this.FAlgorithm = AAlgorithm;
            this.FOperation = Operation;
            this.FProvider = Prov;
            this.FSessionHandle = ((TElPKCS11CryptoProvider)Prov).FSessionHandle;
            this.FMode = Mode;
            this.FUseAlgorithmPrefix = true;
            this.FActualKeyHandle = 0;
            this.FReleaseKeyHandle = false;
            this.FReleaseKeyObject = false;
            this.FOperationDone = false;
            this.FOperationResult = -1;
            this.FSpecSignMechanism = -1;
            this.FMechanism = null;
            this.Init(Params);
        }
		
		/// <summary>
		/// Frees resources in dependency order: temporary token key, owned key object, hash
		/// context, parameter pin, then the mechanism. The finally block releases the session even
		/// if one of these steps throws, but such an exception propagates and skips base.Destroy.
		/// </summary>
		public override void Destroy()
        {
			try
            {
				if (this.FReleaseKeyHandle)
                {
					// Removes the temporary symmetric key copy that PrepareOperation created for a
					// generic secret key.
					this.GetSession().RemoveObjectByHandle(this.FActualKeyHandle);
				}
                if (this.FReleaseKeyObject && (this.FKey != null))
                {
                    this.FKey.CryptoProvider.ReleaseKey(ref this.FKey);
                }
                if ((this.FHashContext != null) && (this.FHashContext.CryptoProvider != null))
                {
                    this.FHashContext.CryptoProvider.ReleaseCryptoContext(ref this.FHashContext);
                }
                // The pin is freed before the mechanism that holds the pinned array's address.
                if (this.FMechanismParameterPin.IsAllocated)
                {
                    this.FMechanismParameterPin.Free();
                }
                if (this.FMechanism != null)
                {
                    // FreeAndNil takes an object reference, so the field goes through a temporary
                    // and is cast back afterwards.
                    object tempObject;
                    tempObject = this.FMechanism;
                    SBUtils.__Global.FreeAndNil(ref tempObject);
                    this.FMechanism = (SB_CK_MECHANISM)tempObject;
                }
			}
			finally
            {
				((TElPKCS11CryptoProvider)this.FProvider).ReleaseSession();
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Bases the estimate on key size alone and ignores InSize: key bytes plus one. For
		/// example, a 2048-bit key gives 2048/8+1 = 257, and a missing key gives 1.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override long EstimateOutputSize(long InSize)
        {
			long Result = 0;
			Result = (this.GetKeySize() / 8) + 1;
			return Result;
		}
		
		[System.Security.SecuritySafeCritical]
		public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
        {
			throw new EElPKCS11CryptoProviderError(88093, "Cannot clone a context");
		}
		
		/// <summary>
		/// Compares PropID with each known property in turn; an unknown ID returns Default
		/// unchanged. The hash function OID is returned as a copy, so callers cannot alter the
		/// stored array.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
        {
			byte[] Result = null;
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
            {
                Result = SBCryptoProvUtils.__Global.GetBufferFromBool(this.FUseAlgorithmPrefix);
            }
            else
            {
                if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
                {
                    Result = SBConstants.__Global.GetOIDByAlgorithm(this.FHashAlgorithm);
                }
                else
                {
                    if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
                    {
                        Result = SBCryptoProvUtils.__Global.GetBufferFromBool(this.FInputIsHash);
                    }
                    else
                    {
                        if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
                        {
                            Result = SBUtils.__Global.CloneArray(this.FHashFuncOID);
                        }
                        else
                        {
                            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
                            {
                                // OAEP is checked before PSS, and PKCS#1 is reported when neither
                                // flag is set.
                                if (this.FUseOAEP)
                                {
                                    Result = __Global.SB_ALGSCHEME_OAEP;
                                }
                                else
                                {
                                    if (this.FUsePSS)
                                    {
                                        Result = __Global.SB_ALGSCHEME_PSS;
                                    }
                                    else
                                    {
                                        Result = __Global.SB_ALGSCHEME_PKCS1;
                                    }
                                }
                            }
                            else
                            {
                                Result = Default;
                            }
                        }
                    }
                }
            }
			return Result;
		}
		
		/// <summary>
		/// Unknown property IDs are silently ignored, while an unrecognised scheme value throws.
		/// Init calls this for every parameter before PrepareOperation, so later calls do not
		/// change the mechanism already chosen.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override void SetContextProp(byte[] PropID, byte[] Value)
        {
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
            {
                // An unrecognised OID here sets FHashAlgorithm to whatever GetAlgorithmByOID
                // returns for it.
                this.FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
            }
            else
            {
                if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
                {
                    this.FInputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
                }
                else
                {
                    if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
                    {
                        this.FHashFuncOID = SBUtils.__Global.CloneArray(Value);
                    }
                    else
                    {
                        if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
                        {
                            this.FUseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
                        }
                        else
                        {
                            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
                            {
                                if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PKCS1))
                                {
                                    this.FUseOAEP = false;
                                    this.FUsePSS =  false;
                                }
                                else
                                {
                                    if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_OAEP))
                                    {
                                        this.FUseOAEP = true;
                                        this.FUsePSS =  false;
                                    }
                                    else
                                    {
                                        if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PSS))
                                        {
                                            this.FUseOAEP = false;
                                            this.FUsePSS =  true;
                                        }
                                        else
                                        {
                                            throw new EElPKCS11CryptoProviderError(88083,
                                                "Unsupported property value ({0})", SBUtils.__Global.BinaryToString(Value));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal override int GetAlgorithm()
        {
			int Result = 0;
			Result = this.FAlgorithm;
			return Result;
		}

		[System.Security.SecuritySafeCritical]
		protected internal override int GetAlgorithmClass()
        {
			int Result = 0;
			Result = this.FProvider.GetAlgorithmClass(this.FAlgorithm);
			return Result;
		}
		
		/// <summary>
		/// A context without a key reports size 0, which makes EstimateOutputSize return 1.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override int GetKeySize()
        {
			int Result = 0;
			if (this.FKey != null)
            {
                Result = this.FKey.Bits;
            }
            else
            {
                Result = 0;
            }
			return Result;
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal override void SetKeySize(int Value)
        {
			throw new EElPKCS11CryptoProviderError(88091, "Cannot modify read-only property");
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal override int GetBlockSize()
        {
			throw new EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal override void SetBlockSize(int Value)
        {
			throw new EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal override int GetDigestSize()
        {
			throw new EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal override void SetDigestSize(int Value)
        {
			throw new EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}
		
		/// <summary>
		/// Reports 0 whatever FMode holds.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override int GetMode()
        {
			int Result = 0;
			Result = 0;
			return Result;
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal override void SetMode(int Value)
        {
			throw new EElPKCS11CryptoProviderError("Cannot modify read-only property");
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal override int GetPadding()
        {
			int Result = 0;
			Result = 0;
			return Result;
		}
		
		/// <summary>
		/// Accepts and discards the value; GetPadding reports 0 regardless.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override void SetPadding(int Value)
        {
		}
		
		/// <summary>
		/// The order matters. Context type and properties come first because PrepareOperation reads
		/// them, and the session must exist before PrepareOperation and GetAlgInfo look it up by
		/// handle.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void Init(TElCPParameters Params)
        {
            TElPKCS11CryptoProvider Prov;
            int I;

            if (SBConstants.__Global.IsPublicKeyAlgorithm(this.FAlgorithm))
            {
                this.FContextType = TSBPKCS11CryptoContextType.cctPKICrypto;
            }
            else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(this.FAlgorithm))
            {
                this.FContextType = TSBPKCS11CryptoContextType.cctSymCrypto;
            }
            else if (SBConstants.__Global.IsHashAlgorithm(this.FAlgorithm))
            {
                this.FContextType = TSBPKCS11CryptoContextType.cctHash;
            }
            else if (SBConstants.__Global.IsMACAlgorithm(this.FAlgorithm))
            {
                this.FContextType = TSBPKCS11CryptoContextType.cctHMAC;
            }
            else
            {
                this.FContextType = TSBPKCS11CryptoContextType.cctUndefined;
            }
            if (Params != null)
            {
                // Parameters are applied in order, so a repeated property ID ends with its last
                // value.
                for (I = 0; I <= (Params.Count - 1); I++)
                {
                    this.SetContextProp(Params.get_OIDs(I), Params[I]);
                }
            }
            Prov = (TElPKCS11CryptoProvider)this.FProvider;
            this.FMechanism = new SB_CK_MECHANISM(Prov.FModule.PlatformAlignment, Prov.FModule.PlatformPointerSize, Prov.FModule.PlatformLongIntSize);
            this.FHashContext = null;
            // AcquireSession is paired with the ReleaseSession in Destroy.
            Prov.AcquireSession();
            // The handle is taken from the session found in the module, replacing the provider
            // handle copied in the constructor.
            this.FSessionHandle = this.GetSession().Handle;
            this.PrepareOperation();
        }
		
		/// <summary>
		/// Has three main paths: detached sign or verify over raw data, encrypt or decrypt, and
		/// plain hashing. Each path either sets the mechanism or arranges hashing. A combination
		/// matching none of the paths leaves the mechanism unset.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void PrepareOperation()
        {
            TElPKCS11AlgorithmInfo GeneralInfo;
            TElPKCS11AlgorithmInfo SpecificInfo;
            int AIndex;
            TElPKCS11AlgorithmInfo AlgInfo;
            TElCustomCryptoProvider Provider;
            bool blockOfFlag;
            bool Encrypting;
		
            GeneralInfo = null;
            SpecificInfo = null;
            // Input that is already a hash skips this path and falls through to the checks below.
            if (((this.FOperation == TSBPKCS11CryptoContextOperation.ccoSignDetached) || (this.FOperation == TSBPKCS11CryptoContextOperation.ccoVerifyDetached)) && (this.FInputIsHash == false))
            {
                this.GetAlgInfo(this.FAlgorithm, this.FHashAlgorithm, ref GeneralInfo, ref SpecificInfo);
                // A combined mechanism is used when the provider option forces it and the slot
                // supports it. Without the option, it is used only when the slot lacks a general
                // mechanism. For example, if both are supported and the option is off,
                // FSpecSignMechanism stays -1 and a hash context is made.
                if (!(((TElPKCS11CryptoProviderOptions)this.FProvider.Options).FForceUseForIndirectHashingOperations && (SpecificInfo != null)))
                {
                    if ((GeneralInfo == null) && (SpecificInfo != null))
                    {
                        this.FSpecSignMechanism = (int)SpecificInfo.Mechanism;
                    }
                }
				else
				{
					this.FSpecSignMechanism = (int)SpecificInfo.Mechanism;
				}
                // With no combined mechanism, the data is hashed by another provider chosen
                // through the provider manager, and the digest is signed or verified later.
                if (this.FSpecSignMechanism == -1)
                {
                    Provider = ((TElPKCS11CryptoProvider)this.FProvider).ReturnCryptoProviderManager().
                        GetSuitableProvider(7, this.FHashAlgorithm,
                        0, null, null);
                    this.FHashContext = Provider.HashInit(this.FHashAlgorithm, null, null, null, null);
                }
            }
            else
            {
                blockOfFlag = ((this.FOperation == TSBPKCS11CryptoContextOperation.ccoEncrypt)
                    || (this.FOperation == TSBPKCS11CryptoContextOperation.ccoDecrypt));
                if (blockOfFlag && (this.FContextType == TSBPKCS11CryptoContextType.cctSymCrypto))
                {
                    // Mode 0 or 2 makes the converter lookup use the encrypting direction; any
                    // other mode uses the other direction.
                    if ((this.FMode == 2) || (this.FMode == 0))
                    {
                        Encrypting = true;
                    }
                    else
                    {
                        Encrypting = false;
                    }
                    AIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(this.FAlgorithm, this.FMode, 1, Encrypting);
                    // A negative index means the converter has no entry for this algorithm and
                    // mode.
                    if (AIndex < 0)
                    {
                            throw new EElPKCS11CryptoProviderError(88081, this.Algorithm,
                                "Unsupported algorithm ({0})", this.Algorithm);
                    }
                    AlgInfo = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex];
                    // A generic secret key is copied into a real symmetric key for this algorithm
                    // and mode, and that copy is removed in Destroy.
                    if (((TElPKCS11CryptoKey)this.FKey).IsGenericSecret())
                    {
                        this.FActualKeyHandle = ((TElPKCS11CryptoKey)this.FKey).CreateRealSymmetricKeyCopy(this.FAlgorithm, this.FMode);
                        this.FReleaseKeyHandle = true;
                    }
                    else
                    {
                        this.FActualKeyHandle = ((TElPKCS11CryptoKey)this.FKey).FHandle;
                        this.FReleaseKeyHandle = false;
                    }
                    this.FMechanism.mechanism = AlgInfo.Mechanism;
                    // Only converter entries with mode 2 take the key's IV as the mechanism
                    // parameter; every other entry passes a null parameter.
                    if (AlgInfo.Mode == 2)
                    {
                        // The IV is copied and pinned first, and only then is its address taken,
                        // so the address cannot move while the token uses it.
                        this.SetMechanismParameter(((TElPKCS11CryptoKey)this.FKey).IV);
							FMechanism.pParameter = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(FMechanismParameter, 0);
							FMechanism.ulParameterLen = (uint) (FMechanismParameter == null ? 0 : FMechanismParameter.Length);
                    }
                    else
                    {
                        this.FMechanism.pParameter = SBDynStruct.__Global.NullPtr();
                        this.FMechanism.ulParameterLen = 0;
                    }
                }
                else if (blockOfFlag && (this.FContextType == TSBPKCS11CryptoContextType.cctPKICrypto))
				{
					// Encryption uses the public part of the key when one is available; otherwise
					// the given key is used as is.
					if (this.FOperation == TSBPKCS11CryptoContextOperation.ccoEncrypt)
					{
						TElCustomCryptoKey ThePublicKey = ((TElPKCS11CryptoKey)this.FKey).GetPublic();
						if (ThePublicKey == null)
						{
							ThePublicKey = FKey;
						}
						// A distinct public key object becomes FKey and is owned by this context.
						if (ThePublicKey != FKey)
						{
							FKey = ThePublicKey;
							FReleaseKeyObject = true;
						}
						FActualKeyHandle = ((TElPKCS11CryptoKey)ThePublicKey).FHandle;
						FReleaseKeyHandle = false;
					}
					// The PKI lookup always passes false for the direction argument, for
					// encryption and decryption alike.
					AIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(FAlgorithm, FMode, 1, false);
					if (AIndex < 0)
					{
						throw new EElPKCS11CryptoProviderError(88081, Algorithm, "Unsupported algorithm ({0})", Algorithm);
					}
					AlgInfo = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex];
					FMechanism.mechanism = AlgInfo.Mechanism;
					FMechanism.pParameter = SBDynStruct.__Global.NullPtr();
					FMechanism.ulParameterLen = 0;
				}
				else if (this.FOperation == TSBPKCS11CryptoContextOperation.ccoHash)
				{
					AIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(this.FAlgorithm, 0, 7, false);
					if (AIndex < 0)
                    {
						throw new EElPKCS11CryptoProviderError(88081, Algorithm, "Unsupported algorithm ({0})", Algorithm);
					}
					AlgInfo = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex];
					FMechanism.mechanism = AlgInfo.Mechanism;
					FMechanism.ulParameterLen = 0;
					FMechanism.pParameter = SBDynStruct.__Global.NullPtr();
					// For MAC algorithms, only a generic secret key supplies its handle; any other
					// key leaves the handle at 0.
					if (SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
					{
						if (((TElPKCS11CryptoKey)FKey).IsGenericSecret())
						{
							FActualKeyHandle = ((TElPKCS11CryptoKey)FKey).FHandle;
							FReleaseKeyHandle = false;
						}
                        else
                        {
							FActualKeyHandle = 0;
							FReleaseKeyHandle = false;
						}
					}
				}
			}
		}	
		
		/// <summary>
		/// Frees any earlier pin before replacing the buffer, so at most one pinned buffer exists.
		/// The pin keeps the garbage collector from moving the array while native code holds its
		/// address; Destroy frees the last pin.
		/// </summary>
		[System.Security.SecurityCritical]
		protected internal void SetMechanismParameter(byte[] Data)
        {
			if (this.FMechanismParameterPin.IsAllocated)
            {
                this.FMechanismParameterPin.Free();
            }
			this.FMechanismParameter = SBUtils.__Global.CloneArray(Data, 0, (Data == null ? 0 : Data.Length));
			this.FMechanismParameterPin = System.Runtime.InteropServices.GCHandle.Alloc(this.FMechanismParameter, System.Runtime.InteropServices.GCHandleType.Pinned);
		}
		
		[System.Security.SecuritySafeCritical]
		protected internal int GetUsedHashFunction()
        {
			int Result = 0;
			Result = this.FHashAlgorithm;
			return Result;
		}
		
		/// <summary>
		/// An explicit non-empty OID wins, returned as a copy; otherwise the OID is derived from
		/// the hash algorithm.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal byte[] GetUsedHashFunctionOID()
        {
			byte[] Result = null;
			if ((this.FHashFuncOID != null) && (this.FHashFuncOID.Length > 0))
            {
				Result = SBUtils.__Global.CloneArray(this.FHashFuncOID);
			}
			else
            {
				Result = SBConstants.__Global.GetOIDByHashAlgorithm(this.GetUsedHashFunction());
			}
			return Result;
		}
		
		/// <summary>
		/// Never returns null: it throws when the provider is not a PKCS#11 provider or has no
		/// module.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal TElPKCS11Module GetModule()
        {
			TElPKCS11Module Result = null;
			if ((this.FProvider is TElPKCS11CryptoProvider) && (((TElPKCS11CryptoProvider)this.FProvider).FModule != null))
            {
				Result = ((TElPKCS11CryptoProvider)this.FProvider).FModule;
			}
			else
            {
				Result = null;
			}
			if (Result == null)
            {
				throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
			}
			return Result;
		}	
		
		/// <summary>
		/// Searches the module's open sessions linearly for FSessionHandle and throws if none
		/// matches, for example once the session has been closed.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal TElPKCS11SessionInfo GetSession()
        {
			TElPKCS11SessionInfo Result = null;
			TElPKCS11Module Module;
			int I = 0;
			Module = this.GetModule();
			for (I = 0; I <= (Module.SessionCount - 1); I++)
            {
				if (Module[I].Handle == this.FSessionHandle)
                {
					Result = Module[I];
					break;
				}
			}
			if (Result == null)
            {
				throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
			}
			return Result;
		}

		/// <summary>
		/// Does two lookups. The general mechanism depends on the algorithm alone, the specific one
		/// on the algorithm and FHashAlgorithm together. Each is reported only if the session's
		/// slot lists that mechanism among those it supports, so both outputs can be null.
		/// </summary>
		private void GetAlgInfo(int Algorithm, int HashAlgorithm, ref TElPKCS11AlgorithmInfo GeneralAlgInfo,
			ref TElPKCS11AlgorithmInfo SpecificAlgInfo)
		{
			TElPKCS11SessionInfo Session;
			int I;
			int AIndex;
			int J;

			// Goes to the provider's module directly rather than through GetSession, but fails the
			// same way when the handle is unknown.
			Session = ((TElPKCS11CryptoProvider)FProvider).FModule.GetSessionByHandle(this.FSessionHandle);
			if (Session == null) 
			{
				throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
			}
		
			// The outputs are cleared only after the session check passes, so a thrown error
			// leaves the caller's variables untouched.
			GeneralAlgInfo = null;
			SpecificAlgInfo = null;
			AIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Algorithm, 0, 4, true);
			if (AIndex >= 0)
			{
				for (I = 0; I <= Session.Slot.SupportedPKCS11MechanismCount - 1; I++)
				{
					if (SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex].Mechanism ==
                        Session.Slot.get_SupportedPKCS11Mechanisms(I))
					{
						GeneralAlgInfo = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex];
						break;
					}
				}
			}
			// The second lookup runs whether or not the first one found a match.
			AIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().FindSignatureAlgorithmInfo(Algorithm, this.FHashAlgorithm);
			if (AIndex >= 0)
			{
				for (J = 0; J <= Session.Slot.SupportedPKCS11MechanismCount - 1; J++)
				{
					if (SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex].Mechanism ==
                        Session.Slot.get_SupportedPKCS11Mechanisms(J))
					{
						SpecificAlgInfo = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex];
						break;
					}
				}
			}
		}
	}
}
