/*
 * Implements DSA signing and verification on top of a pluggable crypto provider. SignInit and
 * VerifyInit check the key material, pick a provider for the requested operation and open a
 * context in FContext. The Update and Final methods then stream data through that context and
 * collect whatever the provider emits in FSpool. Final writes FSpool to the output and releases
 * the context, so every operation needs a fresh Init before its Update and Final calls. The hash
 * algorithm reaches the provider as a context property, and a nested MetaClass singleton answers
 * the static capability queries and builds instances.
 */
using System;
using SBCryptoProv;
using SBPEM;
using SBPKCS5;
using SBHashFunction;
using SBPKCS8;
using SBAlgorithmIdentifier;
using SBUtils;
using SBConstants;
using SBSHA;
using SBRSA;
using SBDSA;
using SBStrUtils;
using SBASN1;
using SBASN1Tree;

namespace SBPublicKeyCrypto
{
    [SBTypes.PopulateAsyncMethods(true)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class TElDSAPublicKeyCrypto : TElPublicKeyCrypto
    {
        /// <summary>
        /// Signature algorithm OID fixed at construction; the constructors throw rather than leave
        /// it empty.
        /// </summary>
        protected internal byte[] FOID;
        /// <summary>
        /// Accumulates provider output from every Update and Final call of one operation; each Init
        /// empties it and Final writes it out.
        /// </summary>
        protected internal byte[] FSpool;
        /// <summary>
        /// Requires DSA key material that holds a secret key, otherwise it throws before any
        /// provider or context is touched.
        /// </summary>
        protected internal override void SignInit(bool Detached)
        {
            if (!(FKeyMaterial is TElDSAKeyMaterial))
                throw new EElPublicKeyCryptoError("Bad key material");
            if (!FKeyMaterial.SecretKey)
                throw new EElPublicKeyCryptoError("Bad key material");
            // Clears output left over from an earlier operation so this signature starts from an
            // empty spool.
            SBUtils.__Global.SetLength(ref FSpool, 0);
            TElCPParameters Params = new TElCPParameters();
            try
            {
                AdjustContextProps(Params);
                TSBPublicKeyOperation Operation;
                if (Detached)
                    Operation = TSBPublicKeyOperation.pkoSignDetached;
                else
                    Operation = TSBPublicKeyOperation.pkoSign;
                // The detached flag changes both the provider lookup and the SignInit call; the
                // resulting context is what SignUpdate and SignFinal read from FContext.
                FContext = GetSuitableCryptoProvider(Operation, 29698, Params).SignInit(29698, FKeyMaterial.FCryptoKey, Detached, Params, null, null);
            }
            finally
            {
                // Runs even when provider lookup or SignInit throws. The round trip through an
                // object local exists because FreeAndNil takes its argument as ref object.
                object ParamsObj = Params;
                SBUtils.__Global.FreeAndNil(ref ParamsObj);
                Params = (TElCPParameters)ParamsObj;
            }
        }

        /// <summary>
        /// Two-pass call: the first passes a null buffer with L = 0, and the L it returns is used
        /// as the room to reserve. The second writes into FSpool at the old end, and the spool is
        /// then cut to the L actually reported.
        /// </summary>
        protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
        {
            byte[] B = null;
            TElCustomCryptoProvider P = FContext.CryptoProvider;
            int L = 0;
            P.SignUpdate(FContext, Buffer, Index, Size, ref B, 0, ref L, null, null, null);
            int Tmp = FSpool == null ? 0 : FSpool.Length;
            // Example: with 10 bytes already spooled and L reported as 4, the spool grows to 14
            // and the second call writes from offset 10.
            SBUtils.__Global.SetLength(ref FSpool, Tmp + L);
            P.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, Tmp, ref L, null, null, null);
            SBUtils.__Global.SetLength(ref FSpool, Tmp + L);
        }

        /// <summary>
        /// Same reserve-write-trim pattern as SignUpdate, then the whole spool goes to the output
        /// in one write.
        /// </summary>
        protected internal override void SignFinal()
        {
            byte[] B = null;
            TElCustomCryptoProvider P = FContext.CryptoProvider;
            int L = 0;
            P.SignFinal(FContext, ref B, 0, ref L, null, null, null);
            int Tmp = FSpool == null ? 0 : FSpool.Length;
            SBUtils.__Global.SetLength(ref FSpool, Tmp + L);
            P.SignFinal(FContext, ref FSpool, Tmp, ref L, null, null, null);
            SBUtils.__Global.SetLength(ref FSpool, Tmp + L);
            WriteToOutput(FSpool, 0, FSpool == null ? 0 : FSpool.Length);
            // The context is released here, so SignUpdate or SignFinal called after this point
            // need a new SignInit first.
            FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
        }

        /// <summary>
        /// Mirror of SignInit, except a public key is required and the signature bytes are handed
        /// to the provider at init time rather than at the end.
        /// </summary>
        protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
            if (!(FKeyMaterial is TElDSAKeyMaterial))
                throw new EElPublicKeyCryptoError("Bad key material");
            if (!FKeyMaterial.PublicKey)
                throw new EElPublicKeyCryptoError("Bad key material");
            SBUtils.__Global.SetLength(ref FSpool, 0);
            TElCPParameters Params = new TElCPParameters();
            try
            {
                AdjustContextProps(Params);
                TSBPublicKeyOperation Operation;
                if (Detached)
                    Operation = TSBPublicKeyOperation.pkoVerifyDetached;
                else
                    Operation = TSBPublicKeyOperation.pkoVerify;
                FContext = GetSuitableCryptoProvider(Operation, 29698, Params).VerifyInit(29698, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params, null, null);
            }
            finally
            {
                object ParamsObj = Params;
                SBUtils.__Global.FreeAndNil(ref ParamsObj);
                Params = (TElCPParameters)ParamsObj;
            }
        }

        /// <summary>
        /// Same two-pass spooling as SignUpdate, applied to the verification context.
        /// </summary>
        protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
            byte[] B = null;
            TElCustomCryptoProvider P = FContext.CryptoProvider;
            int L = 0;
            P.VerifyUpdate(FContext, Buffer, Index, Size, ref B, 0, ref L, null, null, null);
            int Tmp = FSpool == null ? 0 : FSpool.Length;
            SBUtils.__Global.SetLength(ref FSpool, Tmp + L);
            P.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, Tmp, ref L, null, null, null);
            SBUtils.__Global.SetLength(ref FSpool, Tmp + L);
        }

        /// <summary>
        /// The verdict comes only from the second VerifyFinal call; the first call's return value
        /// is ignored and serves only to learn L.
        /// </summary>
        protected internal override TSBPublicKeyVerificationResult VerifyFinal()
        {
            byte[] B = null;
            TElCustomCryptoProvider P = FContext.CryptoProvider;
            int L = 0;
            P.VerifyFinal(FContext, ref B, 0, ref L, null, null, null);
            int Tmp = FSpool == null ? 0 : FSpool.Length;
            SBUtils.__Global.SetLength(ref FSpool, Tmp + L);
            int vr = P.VerifyFinal(FContext, ref FSpool, Tmp, ref L, null, null, null);
            TSBPublicKeyVerificationResult Result;
            // Maps provider codes to results: 0 success, 1 invalid signature, 2 key not found, and
            // any other value, including negatives, is reported as a failure.
            switch (vr)
            {
                case 0:
                    Result = TSBPublicKeyVerificationResult.pkvrSuccess;
                    break;
                case 1:
                    Result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
                    break;
                case 2:
                    Result = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
                    break;
                default:
                    Result = TSBPublicKeyVerificationResult.pkvrFailure;
                    break;
            }
            SBUtils.__Global.SetLength(ref FSpool, Tmp + L);
            // Any bytes the provider emitted during verification are still written out before the
            // context is released.
            WriteToOutput(FSpool, 0, FSpool == null ? 0 : FSpool.Length);
            FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
            return Result;
        }

        /// <summary>
        /// These static forms forward to the MetaClass singleton, so they answer the same as the
        /// instance-level queries.
        /// </summary>
        protected internal static new bool IsAlgorithmSupported(int Alg)
        {
            return TElDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
        }

        protected internal static new bool IsAlgorithmSupported(byte[] OID)
        {
            return TElDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
        }

        protected internal static new string GetName()
        {
            return TElDSAPublicKeyCrypto.MetaClass.fInstance.GetName();
        }

        protected internal static new string GetDescription()
        {
            return TElDSAPublicKeyCrypto.MetaClass.fInstance.GetDescription();
        }

        /// <summary>
        /// Restores defaults: input is treated as raw data rather than a precomputed hash, and both
        /// encodings are binary.
        /// </summary>
        protected internal void Reset()
        {
            FInputIsHash = false;
            FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
            FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
        }

        /// <summary>
        /// Adds the OID of the current HashAlgorithm to the provider parameters, after the base
        /// properties, so both SignInit and VerifyInit pass the configured hash to the provider.
        /// </summary>
        protected internal override void AdjustContextProps(TElCPParameters Params)
        {
            base.AdjustContextProps(Params);
            Params.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(HashAlgorithm), 0);
        }

        /// <summary>
        /// Encryption is refused; only signing and verification are offered.
        /// </summary>
        protected internal override bool GetSupportsEncryption()
        {
            return false;
        }

        /// <summary>
        /// Upper bound of the output: a detached signature is a DER SEQUENCE of r and s, each at
        /// most the byte length of Q plus a sign byte and a two-byte header. Verification writes
        /// nothing; other operations are not offered.
        /// </summary>
        protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
        {
            if (!(FKeyMaterial is TElDSAKeyMaterial))
                throw new EElPublicKeyCryptoError("Bad key material");
            // A Q size of zero or less falls back to 256 bits so an estimate can still be
            // produced.
            int QBits = ((TElDSAKeyMaterial)FKeyMaterial).GetQBits();
            if (QBits <= 0)
                QBits = 256;
            // Rounds bits up to whole bytes, for example 160 gives 20 and 161 gives 21.
            int QLen = (QBits + 7) >> 3;
            switch (Operation)
            {
                case TSBPublicKeyOperation.pkoSignDetached:
                    // Example: a 256-bit Q gives QLen 32 and (32 + 3) * 2 + 4 = 74 bytes; a
                    // 160-bit Q gives 50. Non-detached signing falls to the default branch and
                    // throws.
                    return ((QLen + 3) << 1) + 4;
                case TSBPublicKeyOperation.pkoVerify:
                case TSBPublicKeyOperation.pkoVerifyDetached:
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
        /// While FBusy is set the call returns without changing the key. Otherwise only DSA key
        /// material is accepted and anything else throws.
        /// </summary>
        protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
        {
            if (FBusy)
                return;
            if (!(Material is TElDSAKeyMaterial))
                throw new EElPublicKeyCryptoError("Bad key material");
            FKeyMaterial = Material;
        }

        /// <summary>
        /// Convenience overloads pass a null manager to the full constructors.
        /// </summary>
        public TElDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : this(OID, (TElCustomCryptoProviderManager)null, CryptoProvider)
        {
        }

        public TElDSAPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : this(Alg, (TElCustomCryptoProviderManager)null, CryptoProvider)
        {
        }

        /// <summary>
        /// Uses the default provider of the global default manager.
        /// </summary>
        public TElDSAPublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
        {
        }

        /// <summary>
        /// Uses the plain DSA OID, then sets FHashAlg to 28929 after the OID constructor has run,
        /// replacing any hash derived there.
        /// </summary>
        public TElDSAPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : this((byte[])SBConstants.__Global.SB_OID_DSA, CryptoProvider)
        {
            FHashAlg = 28929;
        }

        /// <summary>
        /// Validates the OID through the MetaClass and throws with the OID text when it is
        /// unsupported. It then derives the algorithm number from the OID and the hash from that
        /// algorithm.
        /// </summary>
        public TElDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
        {
            FOID = OID;
            if (!((TElDSAPublicKeyCrypto.MetaClass)GetMetaClass()).IsAlgorithmSupported(OID))
                throw new EElPublicKeyCryptoError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
            int Alg = SBConstants.__Global.GetAlgorithmByOID(OID, false);
            int HashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Alg);
            // A lookup result of 32767 leaves FHashAlg at whatever the base constructor set.
            if (HashAlg != 32767)
                FHashAlg = HashAlg;
        }

        /// <summary>
        /// FOID starts empty and is filled only for a supported number. The public-key OID is tried
        /// first, with the signature OID as the fallback when the first is empty.
        /// </summary>
        public TElDSAPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
        {
            FOID = SBUtils.__Global.EmptyArray();
            if (((TElDSAPublicKeyCrypto.MetaClass)GetMetaClass()).IsAlgorithmSupported(Alg))
            {
                FOID = SBConstants.__Global.GetOIDByPKAlgorithm(Alg);
                if ((FOID == null ? 0 : FOID.Length) == 0)
                    FOID = SBConstants.__Global.GetOIDBySigAlgorithm(Alg);
            }

            // The hash is derived even for an unsupported number, but the empty-OID check below
            // then throws anyway.
            int HashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Alg);
            if (HashAlg != 32767)
                FHashAlg = HashAlg;
            // Example: 29698 is accepted by the MetaClass; if neither OID lookup yields bytes for
            // it, FOID stays empty and this still throws.
            if (SBUtils.__Global.CompareContent(FOID, SBUtils.__Global.EmptyArray()))
                throw new EElPublicKeyCryptoError(string.Format("Unsupported algorithm: {0}", Alg));
        }

        /// <summary>
        /// Same as the provider-only constructor but with an explicit manager; FHashAlg is again
        /// forced to 28929 afterwards.
        /// </summary>
        public TElDSAPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this((byte[])SBConstants.__Global.SB_OID_DSA, Manager, CryptoProvider)
        {
            FHashAlg = 28929;
        }

        /// <summary>
        /// Releases this class's buffers before handing off to the base teardown.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArrays(ref FOID, ref FSpool);
            base.Destroy();
        }

        /// <summary>
        /// Copies only the signature hash algorithm from a DSA identifier; any other identifier
        /// type throws.
        /// </summary>
        public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
        {
            if (AlgorithmIdentifier is TElDSAAlgorithmIdentifier)
                HashAlgorithm = AlgorithmIdentifier.SignatureHashAlgorithm;
            else
                throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
        }

        /// <summary>
        /// Only checks the identifier type and writes nothing into it.
        /// </summary>
        public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
        {
            if (!(AlgorithmIdentifier is TElDSAAlgorithmIdentifier))
                throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
        }

        /// <summary>
        /// Works on copies of the R and S ranges and a scratch buffer of SigSize bytes. The encoder
        /// reports in opLength the length it needs or produced.
        /// </summary>
        public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
        {
            byte[] Tmp = null;
            byte[] LocalR = SBStrUtils.__Global.Copy(R, RIndex, RSize);
            byte[] LocalS = SBStrUtils.__Global.Copy(S, SIndex, SSize);
            SBUtils.__Global.SetLength(ref Tmp, SigSize);
            int opLength = SigSize;
            SBDSA.__Global.EncodeSignature(LocalR, LocalS, ref Tmp, ref opLength);
            // Sig is written only when the result fits. Otherwise Sig is left untouched and the
            // required size is still returned in SigSize, so a caller can grow the buffer and
            // retry.
            if (opLength <= SigSize)
                SBUtils.__Global.SBMove(Tmp, 0, Sig, SigIndex, opLength);
            // Example: calling with SigSize 0 copies nothing and returns the length the encoder
            // reported.
            SigSize = opLength;
            SBUtils.__Global.ReleaseArrays(ref LocalR, ref LocalS, ref Tmp);
        }

        /// <summary>
        /// Decodes into scratch buffers sized by the caller's RSize and SSize, then reports the
        /// sizes the decoder returned.
        /// </summary>
        public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
        {
            byte[] LocalR = null;
            byte[] LocalS = null;
            byte[] LocalSig = SBStrUtils.__Global.Copy(Sig, SigIndex, SigSize);
            SBUtils.__Global.SetLength(ref LocalR, RSize);
            SBUtils.__Global.SetLength(ref LocalS, SSize);
            int opR = RSize;
            int opS = SSize;
            SBDSA.__Global.DecodeSignature(LocalSig, ref LocalR, ref opR, ref LocalS, ref opS);
            // Both values must fit before either is copied; if one overflows, neither R nor S is
            // modified, but both sizes are still updated.
            if ((opR <= RSize) && (opS <= SSize))
            {
                SBUtils.__Global.SBMove(LocalR, 0, R, RIndex, opR);
                SBUtils.__Global.SBMove(LocalS, 0, S, SIndex, opS);
            }

            RSize = opR;
            SSize = opS;
            SBUtils.__Global.ReleaseArrays(ref LocalR, ref LocalS, ref LocalSig);
        }

        /// <summary>
        /// Every instance returns the same singleton, which the constructors use to check OIDs and
        /// numbers.
        /// </summary>
        public override TElPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElDSAPublicKeyCrypto.MetaClass.fInstance;
        }

        /// <summary>
        /// Class-level descriptor: it holds the capability queries and factory methods, so callers
        /// can create and query the DSA implementation without naming the class.
        /// </summary>
        public class MetaClass : TElPublicKeyCrypto.MetaClass
        {
            internal static readonly new MetaClass fInstance;

            public MetaClass()
            {
            }

            public static new MetaClass Instance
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
                    return typeof(TElDSAPublicKeyCrypto);
                }

            }

            /// <summary>
            /// The singleton is created once in the static constructor, before any member of
            /// MetaClass is used.
            /// </summary>
            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            /// <summary>
            /// Accepts the listed algorithm numbers plus 29698; any other number is reported
            /// unsupported.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(int Alg)
            {
                bool Result;
                switch (Alg)
                {
                    case 4:
                    case 5:
                    case 34:
                    case 35:
                    case 60:
                    case 61:
                    case 86:
                    case 87:
                        {
                            Result = true;
                            break;
                        }

                    default:
                        {
                            Result = false;
                            break;
                        }

                }
                return Result ? true : Alg == 29698;
            }

            /// <summary>
            /// Accepts the plain DSA OID or one of the listed DSA-with-hash OIDs, compared by
            /// content.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA1) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA224) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA256) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA3_224_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA3_256_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_224_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_256_INT);
            }

            protected internal override string GetName()
            {
                return "DSA";
            }

            protected internal override string GetDescription()
            {
                return "Implements DSA signing functionality";
            }

            /// <summary>
            /// Each factory overload maps one-to-one onto the constructor with the same parameters,
            /// so the same validation and exceptions apply.
            /// </summary>
            public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElDSAPublicKeyCrypto(OID, CryptoProvider)
                ;
            }

            public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElDSAPublicKeyCrypto(Alg, CryptoProvider)
                ;
            }

            public override object @new(TElCustomCryptoProvider CryptoProvider)
            {
                return new TElDSAPublicKeyCrypto(CryptoProvider)
                ;
            }

            public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElDSAPublicKeyCrypto(OID, Manager, CryptoProvider)
                ;
            }

            public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElDSAPublicKeyCrypto(Alg, Manager, CryptoProvider)
                ;
            }

            public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElDSAPublicKeyCrypto(Manager, CryptoProvider)
                ;
            }

            public override object @new()
            {
                return new TElDSAPublicKeyCrypto()
                ;
            }

        }

    }
}
