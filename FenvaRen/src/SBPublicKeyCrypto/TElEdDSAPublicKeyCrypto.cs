/*
 * Provides EdDSA signing and verification on top of a pluggable crypto provider. The Init methods
 * check the key material, empty the FSpool buffer and open a provider context set up by
 * AdjustContextProps. The Update and Final methods pass data to that context and append any bytes
 * it returns to FSpool. Each Final method writes the whole spool to the output and then releases
 * the context, so an Init must come before any Update or Final. FOID is fixed by the constructor
 * and decides the prehashed flag. A nested MetaClass singleton reports which algorithms are
 * supported and creates instances, and the static helpers forward to it.
 */
using System;
using System.Runtime.InteropServices;
using System.IO.Compression;
using SBUtils;
using SBPEM;

using SBBlowfish;
using SBAES;
using SBCryptoProv;

using SBRSA;
using SBDSA;
using SBPublicKeyCrypto;

namespace SBPublicKeyCrypto
{
[SBTypes.PopulateAsyncMethods(true)]
    [ComVisible(true)]
    public partial class TElEdDSAPublicKeyCrypto : TElPublicKeyCrypto
    {
        /// <summary>
        /// Set once by the constructor after the metaclass accepts it; AdjustContextProps compares
        /// it against the two prehashed OIDs to choose the hashed-EdDSA flag.
        /// </summary>
        protected internal byte[] FOID;
        /// <summary>
        /// Collects the provider output between an Init and its Final; both Init methods empty it,
        /// and each Final writes all of it out.
        /// </summary>
        protected internal byte[] FSpool;

        /* Context data */
        protected internal byte[] FContextData;
        
        /// <summary>
        /// Signing needs EdDSA key material that holds a secret key; either check failing throws
        /// before any state changes.
        /// </summary>
        protected internal override void SignInit(bool Detached)
        {
            if (!(FKeyMaterial is TElEdDSAKeyMaterial))
                throw new EElPublicKeyCryptoError("Bad key material");

            if (!FKeyMaterial.SecretKey)
                throw new EElPublicKeyCryptoError("Bad key material");

            // Empties the spool so output from an earlier operation cannot leak into this
            // signature.
            SBUtils.__Global.SetLength(ref FSpool, 0);
            SBCryptoProv.TElCPParameters Params = new TElCPParameters();
            try
            {
                // Params must carry the hashed flag and the context data before the provider
                // creates the context, because they are read at creation time.
                this.AdjustContextProps(Params);

                // The provider is chosen for pkoSignDetached whatever the value of Detached, and
                // the same algorithm code is passed both to provider selection and to SignInit.
                FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoSignDetached, 29707, Params).SignInit(29707, 
                    FKeyMaterial.FCryptoKey, Detached, Params, null, null);
            }
            finally
            {
                // FreeAndNil takes an object by reference, so Params is copied into an object
                // variable for the call and cast back afterwards; the finally block frees Params
                // even when init throws.
                object __temp_Params = Params;
                SBUtils.__Global.FreeAndNil(ref __temp_Params);
                Params = (TElCPParameters)(__temp_Params);
            }
        }

        /// <summary>
        /// Two-pass append. A first call with no buffer and zero size returns the needed length,
        /// the spool then grows by that amount, a second call writes at the old end, and the spool
        /// is trimmed to the length actually written. Example: a 10-byte spool and a reported 64
        /// grow it to 74, with the write starting at offset 10.
        /// </summary>
        protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
        {
            SBCryptoProv.TElCustomCryptoProvider provider = FContext.CryptoProvider;
            int OutputSize = 0;
            byte[] OutputBuffer = null;
            provider.SignUpdate(FContext, Buffer, Index, Size, ref OutputBuffer, 0, ref OutputSize, null, null, null);
            int __temp_v0;
            // A null spool counts as length 0.
            if (FSpool != null)
                __temp_v0 = FSpool.Length;
            else
                __temp_v0 = 0;
            int SpoolLength = __temp_v0;
            SBUtils.__Global.SetLength(ref FSpool, SpoolLength + OutputSize);
            provider.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, SpoolLength, ref OutputSize, null, null, null);
            // Trims the spool to the size reported by the writing call, so spare room from the
            // sizing call is not kept.
            SBUtils.__Global.SetLength(ref FSpool, SpoolLength + OutputSize);
        }

        /// <summary>
        /// Uses the same sizing-then-writing pattern as SignUpdate, then emits the spool. The
        /// output is written before the context is released because the release ends the operation.
        /// </summary>
        protected internal override void SignFinal()
        {
            SBCryptoProv.TElCustomCryptoProvider provider = FContext.CryptoProvider;
            int OutputSize = 0;
            byte[] OutputBuffer = null;
            provider.SignFinal(FContext, ref OutputBuffer, 0, ref OutputSize, null, null, null);
            int __temp_v1;
            if (FSpool != null)
                __temp_v1 = FSpool.Length;
            else
                __temp_v1 = 0;
            int SpoolLength = __temp_v1;
            SBUtils.__Global.SetLength(ref FSpool, SpoolLength + OutputSize);
            provider.SignFinal(FContext, ref FSpool, SpoolLength, ref OutputSize, null, null, null);
            SBUtils.__Global.SetLength(ref FSpool, SpoolLength + OutputSize);
            int __temp_v2;
            if (FSpool != null)
                __temp_v2 = FSpool.Length;
            else
                __temp_v2 = 0;
            // Writes everything gathered in the spool, not only the bytes from this last call, so
            // output from the Update calls is included.
            this.WriteToOutput(FSpool, 0, __temp_v2);
            FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
        }
    
        /// <summary>
        /// Verification needs EdDSA key material with a public key. The signature is handed to the
        /// provider at init time, so the Update calls carry only the message.
        /// </summary>
        protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
            if (!(FKeyMaterial is TElEdDSAKeyMaterial))
                throw new EElPublicKeyCryptoError("Bad key material");

            if (!FKeyMaterial.PublicKey)
                throw new EElPublicKeyCryptoError("Bad key material");

            // Clears leftover output from a previous operation before the new context opens.
            SBUtils.__Global.SetLength(ref FSpool, 0);
            SBCryptoProv.TElCPParameters Params = new TElCPParameters();
            try
            {
                this.AdjustContextProps(Params);

                // As in SignInit, the provider is picked for the detached form regardless of the
                // Detached argument.
                FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoVerifyDetached, 29707, Params).VerifyInit(29707,
                    FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params, null, null);
            }
            finally
            {
                // Copied through an object variable because FreeAndNil takes an object by
                // reference; this runs even if VerifyInit throws.
                object __temp_Params = Params;
                SBUtils.__Global.FreeAndNil(ref __temp_Params);
                Params = (TElCPParameters)(__temp_Params);
            }
        }

        /// <summary>
        /// Same two-pass append as SignUpdate: query the size, grow the spool, write at the old
        /// end, then trim to what was written.
        /// </summary>
        protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
            SBCryptoProv.TElCustomCryptoProvider provider = FContext.CryptoProvider;
            int OutputSize = 0;
            byte[] OutputBuffer = null;
            provider.VerifyUpdate(FContext, Buffer, Index, Size, ref OutputBuffer, 0, ref OutputSize, null, null, null);
            int __temp_v3;
            if (FSpool != null)
                __temp_v3 = FSpool.Length;
            else
                __temp_v3 = 0;
            int SpoolLength = __temp_v3;
            SBUtils.__Global.SetLength(ref FSpool, SpoolLength + OutputSize);
            provider.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, SpoolLength, ref OutputSize, null, null, null);
            SBUtils.__Global.SetLength(ref FSpool, SpoolLength + OutputSize);
        }

        /// <summary>
        /// Finishes verification and maps the provider's numeric status to a result value. Whatever
        /// the result, the spool is written out and the context released.
        /// </summary>
        protected internal override SBPublicKeyCrypto.TSBPublicKeyVerificationResult VerifyFinal()
        {
            SBPublicKeyCrypto.TSBPublicKeyVerificationResult Result;
            SBCryptoProv.TElCustomCryptoProvider provider = FContext.CryptoProvider;
            int OutputSize = 0;
            byte[] OutputBuffer = null;
            // The return value of this sizing call is not examined; only the second call's status
            // is mapped.
            provider.VerifyFinal(FContext, ref OutputBuffer, 0, ref OutputSize, null, null, null);
            int __temp_v4;
            if (FSpool != null)
                __temp_v4 = FSpool.Length;
            else
                __temp_v4 = 0;
            int SpoolLength = __temp_v4;
            SBUtils.__Global.SetLength(ref FSpool, SpoolLength + OutputSize);
            // The status maps 0 to success, 1 to invalid signature and 2 to key not found. Any
            // other value, negative ones included, becomes pkvrFailure.
            switch (provider.VerifyFinal(FContext, ref FSpool, SpoolLength, ref OutputSize, null, null, null))
            {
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
            // Trimming happens after the switch, so the mapped result does not depend on the spool
            // size.
            SBUtils.__Global.SetLength(ref FSpool, SpoolLength + OutputSize);
            int __temp_v5;
            if (FSpool != null)
                __temp_v5 = FSpool.Length;
            else
                __temp_v5 = 0;
            this.WriteToOutput(FSpool, 0, __temp_v5);
            FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
            return Result;
        }

        /// <summary>
        /// Only the detached operations are accepted; the four non-detached kinds throw before the
        /// key material is looked at. Detached signing returns a size based on the public share
        /// length, and every other accepted operation returns 0.
        /// </summary>
        protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, SBPublicKeyCrypto.TSBPublicKeyOperation Operation)
        {
            switch (Operation) {
                case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt:
                case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt:
                case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign:
                case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify:
                    throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
                default:
                    break;
            }

            if (!(this.KeyMaterial is TElEdDSAKeyMaterial))
                throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid key material type");
            
            // A size is estimated only for signing with a key that has a secret part; detached
            // verification needs no secret.
            if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached && !FKeyMaterial.SecretKey)
                throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Bad key material");

            int mlen;
            int result;
            if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached) {
                // The signature size is taken from the length of the public share. A 32-byte share
                // gives 64 and a 57-byte share gives 114, while any other length, a null share
                // (length 0) included, throws.
                byte[] __temp_v6 = (FKeyMaterial as TElEdDSAKeyMaterial).PublicShare;
                int __temp_v7;
                if (__temp_v6 != null)
                    __temp_v7 = __temp_v6.Length;
                else
                    __temp_v7 = 0;
                mlen = __temp_v7;
                if (mlen == 32)
                    result = 64;
                else if (mlen == 57)
                    result = 114;
                else
                    throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Bad key material");
            } else
                result = 0;

            return result;
        }

        /// <summary>
        /// The static helpers below forward to the MetaClass singleton, so their answers match what
        /// the constructors check.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return TElEdDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
        }

        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return TElEdDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
        }

        protected internal static string GetName()
        {
            return TElEdDSAPublicKeyCrypto.MetaClass.fInstance.GetName();
        }

        protected internal static string GetDescription()
        {
            return TElEdDSAPublicKeyCrypto.MetaClass.fInstance.GetDescription();
        }

        /// <summary>
        /// Returns the input flag and both encodings to binary defaults. It leaves the spool, the
        /// context and the key material alone.
        /// </summary>
        protected internal void Reset()
        {
            FInputIsHash = false;

            FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
            FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
        }

        /// <summary>
        /// Base properties go in first, then the EdDSA ones. The hashed flag is true only when FOID
        /// equals one of the two prehashed OIDs, and the context data is always added, even when it
        /// is null.
        /// </summary>
        protected internal override void AdjustContextProps(SBCryptoProv.TElCPParameters Params)
        {
            base.AdjustContextProps(Params);

            if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH) || SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH))
                Params.Add((byte[])(SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            else
                Params.Add((byte[])(SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA), SBCryptoProvUtils.__Global.GetBufferFromBool(false), 0);
                
            Params.Add((byte[])(SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT), FContextData, 0);
        }

        protected internal override bool GetSupportsEncryption()
        {
            return false;
        }

        protected internal override bool GetSupportsSigning()
        {
            return true;
        }

        /// <summary>
        /// While an operation is running (FBusy) the new material is silently ignored and no error
        /// is raised; at other times anything that is not EdDSA material throws.
        /// </summary>
        protected internal override void SetKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial Material)
        {
            if (FBusy)
                return;

            if (!(Material is TElEdDSAKeyMaterial))
                throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Bad key material");

            FKeyMaterial = Material;
        }

        /// <summary>
        /// Ignored while busy. Otherwise the stored value is replaced and, when a provider context
        /// already exists, the new value is also set on that context so the property applies there
        /// too.
        /// </summary>
        protected internal void SetContextData(byte[] Value)
        {
            if (FBusy)
                return;

            FContextData = SBUtils.__Global.CloneArray(Value);

            if(FContext != null)
                FContext.SetContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT), Value);
        }

        /// <summary>
        /// These shorter constructors all lead to the (OID, Manager, CryptoProvider) constructor
        /// with a null manager; the forms without an algorithm default to the Ed25519 OID.
        /// </summary>
        public TElEdDSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(OID, (SBCryptoProv.TElCustomCryptoProviderManager)null, CryptoProvider)
            {
            }

        public TElEdDSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(Alg, (SBCryptoProv.TElCustomCryptoProviderManager)null, CryptoProvider)
            {
            }

        /// <summary>
        /// Uses the default provider of the global default manager.
        /// </summary>
        public TElEdDSAPublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
        {
        }

        public TElEdDSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this((byte[])(SBConstants.__Global.SB_OID_EDDSA_ED25519), CryptoProvider)
            {
            }
            
        /// <summary>
        /// The OID is checked against the runtime metaclass, so an unsupported OID throws, with the
        /// OID in text form in the message, before FOID is set.
        /// </summary>
        public TElEdDSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
            {
                if (!((TElPublicKeyCrypto.MetaClass)this.GetMetaClass()).IsAlgorithmSupported(OID))
                    throw new EElPublicKeyCryptoError(String.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));

                FOID = OID;
            }
            
        /// <summary>
        /// The algorithm code is read as its OID.
        /// </summary>
        public TElEdDSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(SBConstants.__Global.GetOIDByAlgorithm(Alg), Manager, CryptoProvider)
        {
        }

        /// <summary>
        /// A manager without an OID gives the Ed25519 default.
        /// </summary>
        public TElEdDSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this((byte[])(SBConstants.__Global.SB_OID_EDDSA_ED25519), Manager, CryptoProvider)
            {
            }

        /// <summary>
        /// Releases the OID and spool arrays before the base class cleanup runs.
        /// </summary>
        public override void Destroy()
            {
                SBUtils.__Global.ReleaseArrays(ref FOID, ref FSpool);
                base.Destroy();
            }

        /// <summary>
        /// Loading and saving algorithm parameters are not offered for this class; both calls
        /// always throw.
        /// </summary>
        public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
        {
            throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid algorithm identifier");
        }

        public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
        {
            throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid algorithm identifier");
        }

        /// <summary>
        /// Setting this goes through SetContextData, so an assignment made while busy has no effect
        /// and the getter keeps returning the old value.
        /// </summary>
        public byte[] ContextData
        {
            get {
                return FContextData;
            }
            set {
                this.SetContextData(value);
            }
        }

        /// <summary>
        /// Returns the shared singleton. The constructor's OID check calls through this method, so
        /// an override here would change which OIDs are accepted.
        /// </summary>
        public override SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto.MetaClass.fInstance;
        }

        /// <summary>
        /// Describes the class and creates instances of it without needing an instance. The single
        /// fInstance is built when the type is initialised, and every caller in this class uses it.
        /// </summary>
        public class MetaClass :SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass
        {
            internal static readonly SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto.MetaClass fInstance = new TElEdDSAPublicKeyCrypto.MetaClass();

            /// <summary>
            /// returns the metaclass instance
            /// </summary>
            public static SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto.MetaClass Instance { get { return fInstance; } }

            /// <summary>
            /// returns the actual class
            /// </summary>
            public override System.Type ActualType { get{return typeof(SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto);} }

            /// <summary>
            /// metaclass' constructor
            /// </summary>
            public MetaClass()
            {
            }

            /// <summary>
            /// Exactly four integer codes are accepted; any other value returns false. The
            /// constructor that takes an integer first converts it to an OID and checks that, not
            /// this list.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(int Alg)
            {
                switch (Alg)
                {
                    case 88:
                    case 89:
                    case 90:
                    case 91:
                        return true;
                }

                return false;
            }

            /// <summary>
            /// Compares OID contents, not references, against the four EdDSA OIDs: two plain ones
            /// and two prehashed ones.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519) || 
                    SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH) ||
                    SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448) ||
                    SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH);
            }

            protected internal override string GetName()
            {
                return "EdDSA";
            }

            protected internal override string GetDescription()
            {
                return "Implements EdDSA signing functionality";
            }

            /// <summary>
            /// creates an instance for the given OID
            /// </summary>
            public override object @new(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                // Each @new overload matches one public constructor, so the same OID check and
                // defaults apply; an unsupported algorithm throws from the constructor instead of
                // returning null.
                return new TElEdDSAPublicKeyCrypto(OID, CryptoProvider);
            }
            /// <summary>
            /// creates an instance for the given algorithm
            /// </summary>
            public override object @new(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElEdDSAPublicKeyCrypto(Alg, CryptoProvider);
            }
            /// <summary>
            /// creates an instance for SB_OID_EDDSA_ED25519
            /// </summary>
            public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElEdDSAPublicKeyCrypto(CryptoProvider);
            }
            /// <summary>
            /// creates an instance for the given OID
            /// </summary>
            public override object @new(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElEdDSAPublicKeyCrypto(OID, Manager, CryptoProvider);
            }
            /// <summary>
            /// creates an instance for the given algorithm
            /// </summary>
            public override object @new(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElEdDSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
            }
            /// <summary>
            /// creates an instance for SB_OID_EDDSA_ED25519
            /// </summary>
            public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElEdDSAPublicKeyCrypto(Manager, CryptoProvider);
            }
            /// <summary>
            /// constructs an instance of the TElEdDSAPublicKeyCrypto
            /// </summary>
            public override object @new()
            {
                return new TElEdDSAPublicKeyCrypto();
            }
        }
    }
}
