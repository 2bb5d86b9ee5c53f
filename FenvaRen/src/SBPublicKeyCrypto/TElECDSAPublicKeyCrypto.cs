/*
 * Signs and verifies data with ECDSA by handing the work to a crypto provider context and
 * collecting whatever output the provider emits. A constructor checks the signature OID against
 * the MetaClass list, keeps it in FOID and derives the hash algorithm from it. SignInit or
 * VerifyInit must run first: each checks the EC key, builds context parameters through
 * AdjustContextProps and opens FContext. The Update methods stream data into that context and
 * append any provider output to FSpool. The Final methods drain the context, write FSpool out and
 * release the context. EncodeSignature and DecodeSignature convert between separate r and s values
 * and an encoded signature without touching FContext.
 */
using System;

using System.Security.Cryptography;
using SBUtils;

using SBPublicKeyCrypto;
using SBTypes;
using SBASN1Tree;
using SBASN1;
using SBConstants;
using SBStrUtils;
using SBCryptoProv;

namespace SBPublicKeyCrypto
{
    [SBTypes.PopulateAsyncMethods(true)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class TElECDSAPublicKeyCrypto : TElPublicKeyCrypto
    {
        /// <summary>
        /// Signature algorithm OID fixed by the constructor; AdjustContextProps compares it against
        /// the recommended and plain OID constants to choose the context properties.
        /// </summary>
        protected internal byte[] FOID;

        /// <summary>
        /// Provider output collected over one sign or verify run: emptied by the Init methods,
        /// grown by the Update methods and written out by the Final methods.
        /// </summary>
        protected internal byte[] FSpool;

        /// <summary>
        /// Opens the provider signing context; must precede SignUpdate and SignFinal, which both
        /// dereference FContext.
        /// </summary>
        protected internal override void SignInit(bool Detached)
        {
            if (!((FKeyMaterial) is TElECKeyMaterial))
            {
                throw new EElPublicKeyCryptoError("Bad key material");
            }
            // Signing needs the private part of the key, so key material holding only a public key
            // is rejected here.
            if (!FKeyMaterial.SecretKey)
            {
                throw new EElPublicKeyCryptoError("Bad key material");
            }
            // Clears output left over from an earlier run so this run starts appending at offset
            // zero.
            SBUtils.__Global.SetLength(ref FSpool, 0);
            SBCryptoProv.TElCPParameters TempParams = new SBCryptoProv.TElCPParameters();
            try
            {
                // Fills TempParams with the plain-format flag and hash OID before a provider is
                // chosen, so both the provider lookup and SignInit see the same properties.
                AdjustContextProps(TempParams);
                // The same algorithm code goes to the provider lookup and to SignInit, so the
                // provider that is chosen is the one that opens the context.
                FContext = GetSuitableCryptoProvider(SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached, 
                    (int)29702, TempParams).SignInit((int)29702, FKeyMaterial.FCryptoKey, Detached, TempParams, 
                    (SBUtils.TSBProgressFunc)null, null);
            }
            finally
            {
                // The finally block frees the parameter object even when the provider lookup or
                // SignInit throws; the provider does not keep the object after the call.
                object __tmpTempParams = TempParams;
                SBUtils.__Global.FreeAndNil(ref __tmpTempParams);
                TempParams = (SBCryptoProv.TElCPParameters)__tmpTempParams;
            }
        }

        /// <summary>
        /// Streams one chunk into the signing context in two passes and appends any bytes the
        /// provider emits to FSpool.
        /// </summary>
        protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
        {
            byte[] TempBuffer = null;
            SBCryptoProv.TElCustomCryptoProvider Provider = FContext.CryptoProvider;
            int Written = (int)(0);
            // The first pass is used only for the count it leaves in Written, which sizes the room
            // needed at the end of FSpool.
            Provider.SignUpdate(FContext, Buffer, Index, Size, ref TempBuffer,(int) (0), ref Written,
                null, (SBUtils.TSBProgressFunc)null, null);
            int Spooled = (FSpool == null) ? 0 : FSpool.Length;
            // Example: with 10 bytes already spooled and Written reporting 4, FSpool grows to 14
            // and the second call writes from offset 10.
            SBUtils.__Global.SetLength(ref FSpool, Spooled + Written);
            Provider.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, Spooled, ref Written,
                null, (SBUtils.TSBProgressFunc)null, null);
            // Trims FSpool to the count the second call actually reported, which may be smaller
            // than the first estimate.
            SBUtils.__Global.SetLength(ref FSpool, Spooled + Written);
        }

        /// <summary>
        /// Finishes the signature with the same two-pass growth of FSpool, then emits everything
        /// spooled in one write.
        /// </summary>
        protected internal override void SignFinal()
        {
            byte[] TempBuffer = null;
            SBCryptoProv.TElCustomCryptoProvider Provider = FContext.CryptoProvider;
            int Written = (int)(0);
            Provider.SignFinal(FContext, ref TempBuffer,(int) (0), ref Written,
                null, (SBUtils.TSBProgressFunc)null, null);
            int Spooled = (FSpool == null) ? 0 : FSpool.Length;
            SBUtils.__Global.SetLength(ref FSpool, Spooled + Written);
            Provider.SignFinal(FContext, ref FSpool, Spooled, ref Written,
                null, (SBUtils.TSBProgressFunc)null, null);
            SBUtils.__Global.SetLength(ref FSpool, Spooled + Written);
            // A null spool writes zero bytes rather than dereferencing it.
            this.WriteToOutput(FSpool, 0, (FSpool == null) ? 0 : FSpool.Length);
            // The context is released once the output is written, so another signature must begin
            // again with SignInit.
            FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
        }

        /// <summary>
        /// Verification counterpart of SignInit; the signature bytes are handed to the provider up
        /// front, and later data is streamed through VerifyUpdate.
        /// </summary>
        protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
            if (!((FKeyMaterial) is TElECKeyMaterial))
            {
                throw new EElPublicKeyCryptoError("Bad key material");
            }
            // Verification needs only the public part of the key, so material without it is
            // rejected.
            if (!FKeyMaterial.PublicKey)
            {
                throw new EElPublicKeyCryptoError("Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
            SBCryptoProv.TElCPParameters TempParams = new SBCryptoProv.TElCPParameters();
            try
            {
                AdjustContextProps(TempParams);
                FContext = GetSuitableCryptoProvider(SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached,
                    (int)29702, TempParams).VerifyInit((int)29702, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, 
                    TempParams, (SBUtils.TSBProgressFunc)null, null);
            }
            finally
            {
                object __tmpTempParams = TempParams;
                SBUtils.__Global.FreeAndNil(ref __tmpTempParams);
                TempParams = (SBCryptoProv.TElCPParameters)__tmpTempParams;
            }
        }

        /// <summary>
        /// Streams data into the verification context; any provider output is appended to FSpool by
        /// the same two-pass sizing as SignUpdate.
        /// </summary>
        protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
            byte[] TempBuffer = null;
            SBCryptoProv.TElCustomCryptoProvider Provider = FContext.CryptoProvider;
            int Written = (int)(0);
            Provider.VerifyUpdate(FContext, Buffer, Index, Size, ref TempBuffer,(int) (0), ref Written,
                null, (SBUtils.TSBProgressFunc)null, null);
            int Spooled = (FSpool == null) ? 0 : FSpool.Length;
            SBUtils.__Global.SetLength(ref FSpool, Spooled + Written);
            Provider.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, Spooled, ref Written,
                null, (SBUtils.TSBProgressFunc)null, null);
            SBUtils.__Global.SetLength(ref FSpool, Spooled + Written);
        }

        /// <summary>
        /// Completes verification and turns the provider status into a verification result; spooled
        /// output is still written and the context released before returning.
        /// </summary>
        protected internal override SBPublicKeyCrypto.TSBPublicKeyVerificationResult VerifyFinal()
        {
            SBPublicKeyCrypto.TSBPublicKeyVerificationResult Result = default(SBPublicKeyCrypto.TSBPublicKeyVerificationResult);
            byte[] TempBuffer = null;
            SBCryptoProv.TElCustomCryptoProvider Provider = FContext.CryptoProvider;
            int Written = (int)(0);
            Provider.VerifyFinal(FContext, ref TempBuffer,(int) (0), ref Written,
                null, (SBUtils.TSBProgressFunc)null, null);
            int Spooled = (FSpool == null) ? 0 : FSpool.Length;
            SBUtils.__Global.SetLength(ref FSpool, Spooled + Written);
            // The second VerifyFinal call both fills FSpool and returns the status that the switch
            // maps.
            switch (Provider.VerifyFinal(FContext, ref FSpool, Spooled, ref Written,
                null, (SBUtils.TSBProgressFunc)null, null))
            {
                // Status 0 means success, 1 a bad signature, 2 a missing key; any other code maps
                // to the generic failure.
                case 0:
                    Result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
                    break;
                case 1:
                    Result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature;
                    break;
                case 2:
                    Result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound;
                    break;
                default:
                    Result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
                    break;
            }
            // The trim runs after the switch, so Written from the second call decides the spool
            // length whatever status came back.
            SBUtils.__Global.SetLength(ref FSpool, Spooled + Written);
            this.WriteToOutput(FSpool, 0, (FSpool == null) ? 0 : FSpool.Length);
            FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
            return Result;
        }

        /// <summary>
        /// The static helpers route through the MetaClass singleton, so they answer the same as an
        /// instance's metaclass.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return TElECDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
        }

        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return TElECDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
        }

        protected internal static string GetName()
        {
            return TElECDSAPublicKeyCrypto.MetaClass.fInstance.GetName();
        }

        protected internal static string GetDescription()
        {
            return TElECDSAPublicKeyCrypto.MetaClass.fInstance.GetDescription();
        }

        /// <summary>
        /// Sets input and output handling back to raw binary data that is not a precomputed hash.
        /// </summary>
        protected internal void Reset()
        {
            FInputIsHash = false;
            FInputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
            FOutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
        }

        /// <summary>
        /// Adds the properties that select the ECDSA variant to the base context properties: the
        /// plain-signature flag and the hash algorithm OID.
        /// </summary>
        protected internal override void AdjustContextProps(SBCryptoProv.TElCPParameters Params)
        {
            base.AdjustContextProps(Params);
            // For the recommended OID the key material chooses the hash, replacing the one derived
            // in the constructor. This must run before the hash property is added below, and it is
            // skipped while no key is set.
            if ((SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED)) &&
                (FKeyMaterial != null))
            {
                FHashAlg = ((FKeyMaterial) as TElECKeyMaterial).RecommendedHashAlgorithm;
            }

            // Only the plain OIDs set the flag to true; every other accepted OID, including the
            // non-plain hash variants and the recommended OID, adds it as false.
            if ((SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_224_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_256_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_384_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_512_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_128_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_160_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_224_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_256_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_160_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_256_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_384_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_512_INT)) ||
                (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_RIPEMD160)))
            {
                Params.Add(SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            }
            else
            {
                Params.Add(SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA, SBCryptoProvUtils.__Global.GetBufferFromBool(false), 0);
            }
            // The hash property is always added, taken from FHashAlg as it stands after the
            // recommended-OID override above.
            Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(FHashAlg), 0);
        }

        /// <summary>
        /// Encryption is never offered; this class only signs and verifies.
        /// </summary>
        protected internal override bool GetSupportsEncryption()
        {
            return false;
        }

        /// <summary>
        /// Upper bound of the output: r and s are at most one byte longer than a field element
        /// (an order may exceed the field by a bit); the DER form adds a sign byte and a header to
        /// each and the SEQUENCE header, the plain form is just the two values.
        /// </summary>
        protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
        {
            // The estimate depends on key size, so it needs EC key material even before any
            // operation has started.
            if (!(FKeyMaterial is TElECKeyMaterial))
                throw new EElPublicKeyCryptoError("Bad key material");
            // Example: a 256-bit key gives (263 >> 3) + 1 = 33 bytes per value, and signing
            // returns ((33 + 3) << 1) + 4 = 76.
            int NLen = ((FKeyMaterial.Bits + 7) >> 3) + 1;
            switch (Operation)
            {
                case TSBPublicKeyOperation.pkoSignDetached:
                    return ((NLen + 3) << 1) + 4;
                case TSBPublicKeyOperation.pkoVerify:
                case TSBPublicKeyOperation.pkoVerifyDetached:
                    // Verification emits no signature bytes, so its estimate is zero.
                    return 0;
                default:
                    throw new EElPublicKeyCryptoError("Unsupported operation");
            }
        }

        protected internal override bool GetSupportsSigning()
        {
            return true;
        }

        /// <summary>
        /// Accepts only EC key material; while an operation is running (FBusy) the call returns
        /// quietly and the current key is kept.
        /// </summary>
        protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
        {
            if (FBusy)
            {
                return;
            }
            if (!((Material) is TElECKeyMaterial))
            {
                throw new EElPublicKeyCryptoError("Bad key material");
            }
            FKeyMaterial = Material;
        }

        /// <summary>
        /// These two constructors pass a null manager, leaving provider selection to the base
        /// class.
        /// </summary>
        public TElECDSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
            : this(OID, (SBCryptoProv.TElCustomCryptoProviderManager)null, CryptoProvider)
        {
        }

        public TElECDSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
            : this(Alg, (SBCryptoProv.TElCustomCryptoProviderManager)null, CryptoProvider)
        {
        }

        /// <summary>
        /// Uses the default provider of the global default manager.
        /// </summary>
        public TElECDSAPublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
        {
        }

        /// <summary>
        /// Without an OID the SHA-1 ECDSA OID is used; the manager-only constructor further down
        /// does the same.
        /// </summary>
        public TElECDSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            : this((byte[])SBConstants.__Global.SB_OID_ECDSA_SHA1, CryptoProvider)
        {
        }

        /// <summary>
        /// The full constructor: it rejects OIDs the metaclass does not list, with the OID in text
        /// form in the message, then stores the OID and derives FHashAlg through the
        /// signature-algorithm lookup.
        /// </summary>
        public TElECDSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
                        : base(Manager, CryptoProvider)
        {
            // GetMetaClass is virtual, so a derived class is checked against its own metaclass
            // list here.
            if (!((TElECDSAPublicKeyCrypto.MetaClass)GetMetaClass()).IsAlgorithmSupported(OID))
            {
                throw new EElPublicKeyCryptoError(string.Format("Unsupported algorithm: {0}", new object[] { 
                    SBStrUtils.__Global.OIDToStr(OID) }));
            }
            // The array is stored as passed, and Destroy later releases it through FOID.
            FOID = OID;
            FHashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(SBConstants.__Global.GetSigAlgorithmByOID(OID));
        }

        /// <summary>
        /// The algorithm code is read as its OID.
        /// </summary>
        public TElECDSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(SBConstants.__Global.GetOIDByAlgorithm(Alg), Manager, CryptoProvider)
        {
        }

        public TElECDSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
                        : this((byte[])SBConstants.__Global.SB_OID_ECDSA_SHA1, Manager, CryptoProvider)
        {
        }

        /// <summary>
        /// Releases the OID and spool arrays before the base teardown.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArrays(ref FOID, ref FSpool);
            base.Destroy();
        }

        /// <summary>
        /// Only the hash algorithm is read from the identifier; any identifier that is not an ECDSA
        /// one raises an error and leaves the current hash unchanged.
        /// </summary>
        public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
        {
            SBPublicKeyCrypto.TElECDSAPublicKeyCrypto _self = this;
            if ((AlgorithmIdentifier) is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
            {
                _self.HashAlgorithm = ((AlgorithmIdentifier) as SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier).HashAlgorithm;
            }
            else
            {
                throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
            }
        }

        /// <summary>
        /// Mirror of LoadParameters: it writes only the hash algorithm into an ECDSA identifier and
        /// rejects other identifier types.
        /// </summary>
        public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
        {
            SBPublicKeyCrypto.TElECDSAPublicKeyCrypto _self = this;
            if ((AlgorithmIdentifier) is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
            {
                (AlgorithmIdentifier as SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier).HashAlgorithm = _self.HashAlgorithm;
            }
            else
            {
                throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
            }
        }

        /// <summary>
        /// Encodes r and s with the DSA encoder. SigSize is the room on input and the encoder's
        /// reported length on output, and Sig is written only when that length fits, so a caller
        /// can compare the two values to detect a short buffer.
        /// </summary>
        public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex,
            ref int SigSize)
        {
            byte[] TempSig = null;
            // The inputs are copied into standalone arrays because the encoder takes whole arrays,
            // not offsets.
            byte[] TempR = SBStrUtils.__Global.Copy(R, RIndex, RSize);
            byte[] TempS = SBStrUtils.__Global.Copy(S, SIndex, SSize);
            // The scratch buffer gets the caller's capacity, and TempLen passes that capacity to
            // the encoder.
            SBUtils.__Global.SetLength(ref TempSig, SigSize);
            int TempLen = (int)(SigSize);
            SBDSA.__Global.EncodeSignature(TempR, TempS, ref TempSig, ref TempLen);
            if (TempLen <= SigSize)
            {
                SBUtils.__Global.SBMove(TempSig,(int) (0), Sig, SigIndex, TempLen);
            }
            // SigSize is updated even when nothing was copied, which reports the needed length
            // back to the caller.
            SigSize = TempLen;
            SBUtils.__Global.ReleaseArrays(ref TempS, ref TempR, ref TempSig);
        }

        /// <summary>
        /// Decodes an encoded signature into r and s. RSize and SSize carry capacities in and
        /// decoded lengths out, and the copy happens only when both values fit; otherwise R and S
        /// are left untouched.
        /// </summary>
        public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S,
            int SIndex, ref int SSize)
        {
            byte[] TempR = null;
            byte[] TempS = null;
            byte[] TempSig = SBStrUtils.__Global.Copy(Sig, SigIndex, SigSize);
            SBUtils.__Global.SetLength(ref TempR, RSize);
            SBUtils.__Global.SetLength(ref TempS, SSize);
            int _RSize = (int)(RSize);
            int _SSize = (int)(SSize);
            SBDSA.__Global.DecodeSignature(TempSig, ref TempR, ref _RSize, ref TempS, ref _SSize);
            // One oversized value blocks both copies, so R and S are always written together or
            // not at all.
            if ((_RSize <= RSize) && (_SSize <= SSize))
            {
                SBUtils.__Global.SBMove(TempR,(int) (0), R, RIndex, _RSize);
                SBUtils.__Global.SBMove(TempS, (int) 0, S, SIndex, _SSize);
            }
            RSize = _RSize;
            SSize = _SSize;
            SBUtils.__Global.ReleaseArrays(ref TempR, ref TempS, ref TempSig);
        }

        /// <summary>
        /// Returns the shared singleton, so every instance uses the same algorithm checks and
        /// factory methods.
        /// </summary>
        public override TElPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElECDSAPublicKeyCrypto.MetaClass.fInstance;
        }

        public class MetaClass : TElPublicKeyCrypto.MetaClass
        {
            static MetaClass()
            {
                // The static constructor creates the single instance before any member of
                // MetaClass is used, so fInstance is set once and never changes.
                TElECDSAPublicKeyCrypto.MetaClass.fInstance = new TElECDSAPublicKeyCrypto.MetaClass();
            }

            public MetaClass()
            {
            }

            public static MetaClass Instance
            {
                get
                {
                    return TElECDSAPublicKeyCrypto.MetaClass.fInstance;
                }
            }

            public override System.Type ActualType
            {
                get
                {
                    return typeof(TElECDSAPublicKeyCrypto);
                }
            }

            /// <summary>
            /// Numeric algorithm codes are accepted from this fixed list; anything else is refused.
            /// The Alg constructors do not use this check: they convert the code to an OID and
            /// validate that instead.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(int Alg)
            {
                switch (Alg)
                {
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 70:
                    case 71:
                    case 72:
                    case 73:
                    case 74:
                    case 75:
                    case 76:
                    case 77:
                    case 22:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 56:
                    case 57:
                    case 58:
                    case 59:
                    case 78:
                    case 79:
                    case 80:
                    case 81:
                    case 82:
                    case 83:
                    case 84:
                    case 85:
                    case 32:
                        {
                            return true;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }

            /// <summary>
            /// Lists every OID the constructors accept, covering the hash variants and their plain
            /// counterparts as well as the recommended, specified and bare EC key OIDs.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                return (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA1)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA224)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA256)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA384)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA512)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_224_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_256_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_384_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_512_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_128_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_160_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_224_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_256_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_160_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_256_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_384_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_512_INT)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED)) || 
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_KEY)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_224_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_256_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_384_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_512_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_128_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_160_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_224_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_256_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_160_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_256_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_384_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_512_INT)) ||
                    (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_RIPEMD160));
            }

            protected internal override string GetName()
            {
                return "ECDSA";
            }

            protected internal override string GetDescription()
            {
                return "Implements ECDSA signing functionality";
            }

            public override object @new(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElECDSAPublicKeyCrypto(OID, CryptoProvider);
            }

            public override object @new(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElECDSAPublicKeyCrypto(Alg, CryptoProvider);
            }

            public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElECDSAPublicKeyCrypto(CryptoProvider);
            }

            public override object @new(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElECDSAPublicKeyCrypto(OID, Manager, CryptoProvider);
            }

            public override object @new(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElECDSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
            }

            public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElECDSAPublicKeyCrypto(Manager, CryptoProvider);
            }

            /// <summary>
            /// Builds an instance with the SHA-1 OID and the default provider selection.
            /// </summary>
            public override object @new()
            {
                return new TElECDSAPublicKeyCrypto();
            }

            /// <summary>
            /// Assigned only in the static constructor above.
            /// </summary>
            internal static readonly TElECDSAPublicKeyCrypto.MetaClass fInstance;
        }
    }
}
