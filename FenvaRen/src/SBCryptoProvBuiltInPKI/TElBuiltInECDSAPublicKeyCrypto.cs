/*
 * Signs and verifies ECDSA signatures using the curve parameters held by the key material. The
 * input is either a message streamed through a built-in hash or pre-hashed bytes gathered in a
 * spool. SignInit or VerifyInit checks the key and picks the digest through GetUsedHashFunction;
 * the Update calls feed data; SignFinal or VerifyFinal reads the curve properties from the key and
 * calls the SBECDSA routines. Signatures are DER-encoded through the SBDSA encode and decode
 * helpers, or, when PlainECDSA is set, written as r followed by s. A nested MetaClass singleton
 * lists the accepted algorithm ids and OIDs, validates constructor arguments and creates
 * instances.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltIn;
using SBECDSA;

using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBConstants.__Global;
using static SBCryptoProv.__Global;


namespace SBCryptoProvBuiltInPKI
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElBuiltInECDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
    {
        /// <summary>
        /// HashUnknown is the sentinel meaning "no explicit digest", which makes
        /// GetUsedHashFunction derive the digest from FOID instead.
        /// </summary>
        private const Int32 HashUnknown = 32767;
        private const Int32 HashSHA1 = 28929;
        private const Int32 HashSHA256 = 28932;
        private const Int32 HashSHA384 = 28933;
        private const Int32 HashSHA512 = 28934;
        private const Int32 HashSHA224 = 28935;
        private const Int32 HashRIPEMD160 = 28937;

        /// <summary>
        /// Algorithm ids that SetKeyMaterial accepts for a key; the MetaClass accepts only
        /// AlgPkECDSA as a constructor algorithm.
        /// </summary>
        private const Int32 AlgPkEC = 29701;
        private const Int32 AlgPkECDSA = 29702;
        private const Int32 AlgPkECDH = 29705;

        /// <summary>
        /// Error codes passed to EElBuiltInCryptoProviderError for the failures raised below.
        /// </summary>
        private const Int32 ErrorBadKeyMaterial = 88070;
        private const Int32 ErrorBufferTooSmall = 88080;
        private const Int32 ErrorUnsupportedAlgorithm = 88081;

        /// <summary>
        /// Signature algorithm OID. The OID constructor clones it; Reset leaves it empty, so
        /// instances built from an algorithm id get their digest from FHashAlgorithm.
        /// </summary>
        protected internal byte[] FOID;
        /// <summary>
        /// Explicit digest id. Any value other than HashUnknown overrides the OID; the algorithm-id
        /// constructor sets it to SHA-1.
        /// </summary>
        protected internal Int32 FHashAlgorithm;
        /// <summary>
        /// Holds the raw input while FInputIsHash is true. Both Init methods clear it, and
        /// VerifyFinal clears it again after use.
        /// </summary>
        protected internal byte[] FSpool;
        /// <summary>
        /// Created in SignInit or VerifyInit only when the input is not already a hash. It is freed
        /// in the Final methods, in Reset and in Destroy, so Update without a preceding Init has no
        /// hash to feed.
        /// </summary>
        protected internal TElBuiltInHashFunction FHashFunction;
        /// <summary>
        /// Copy of the signature taken in VerifyInit and read in VerifyFinal.
        /// </summary>
        protected internal byte[] FSignature;
        /// <summary>
        /// Chosen at Final time: true means r and s are concatenated raw, false means DER encoding;
        /// it also sets the mode flag passed to SignEx and VerifyEx.
        /// </summary>
        protected internal bool FPlainECDSA;

        /// <summary>
        /// An explicit FHashAlgorithm always wins; otherwise the OID is matched in turn. For
        /// example, with FHashAlgorithm at HashUnknown and FOID equal to SB_OID_ECDSA_SHA384, the
        /// result is HashSHA384. An OID that matches nothing leaves HashUnknown.
        /// </summary>
        protected internal Int32 GetUsedHashFunction()
        {
            Int32 result = 0;

            result = HashUnknown;
            if (FHashAlgorithm != HashUnknown)
                result = FHashAlgorithm;
            else
            {
                if (CompareContent(FOID, SB_OID_ECDSA_SHA1))
                    result = HashSHA1;
                else
                    if (CompareContent(FOID, SB_OID_ECDSA_SHA224))
                        result = HashSHA224;
                    else
                        if (CompareContent(FOID, SB_OID_ECDSA_SHA256))
                            result = HashSHA256;
                        else
                            if (CompareContent(FOID, SB_OID_ECDSA_SHA384))
                                result = HashSHA384;
                            else
                                if (CompareContent(FOID, SB_OID_ECDSA_SHA512))
                                    result = HashSHA512;
                                else
                                    if (CompareContent(FOID, SB_OID_ECDSA_RECOMMENDED))
                                    {
                                        {
                                            // For the "recommended" OID the digest follows the
                                            // curve size. A 256-bit key gives SHA-256 and a
                                            // 521-bit key exceeds 512 but still gives SHA-512.
                                            // Without key material the digest cannot be chosen
                                            // yet, so key material must be set before SignInit or
                                            // VerifyInit for this OID.
                                            if (FKeyMaterial == null)
                                                result = HashUnknown;
                                            else
                                            {
                                                // Assumes the key material is a
                                                // TElBuiltInECCryptoKey. For example, a 283-bit key
                                                // is above 256 and at most 384, so it gives SHA-384.
                                                Int32 msg = ((TElBuiltInECCryptoKey)(FKeyMaterial)).Bits;
                                                if (msg <= 160)
                                                    result = HashSHA1;
                                                else
                                                    if (msg <= 224)
                                                        result = HashSHA224;
                                                    else
                                                        if (msg <= 256)
                                                            result = HashSHA256;
                                                        else
                                                            if (msg <= 384)
                                                                result = HashSHA384;
                                                            else
                                                                if (msg <= 512)
                                                                    result = HashSHA512;
                                                                else
                                                                    result = HashSHA512;
                                            }
                                        }
                                    }
                                    else
                                        if (CompareContent(FOID, SB_OID_ECDSA_PLAIN_SHA1))
                                            result = HashSHA1;
                                        else
                                            if (CompareContent(FOID, SB_OID_ECDSA_PLAIN_SHA224))
                                                result = HashSHA224;
                                            else
                                                if (CompareContent(FOID, SB_OID_ECDSA_PLAIN_SHA256))
                                                    result = HashSHA256;
                                                else
                                                    if (CompareContent(FOID, SB_OID_ECDSA_PLAIN_SHA384))
                                                        result = HashSHA384;
                                                    else
                                                        if (CompareContent(FOID, SB_OID_ECDSA_PLAIN_SHA512))
                                                            result = HashSHA512;
                                                        else
                                                            if (CompareContent(FOID, SB_OID_ECDSA_PLAIN_RIPEMD160))
                                                                result = HashRIPEMD160;
            }

            return result;
        }

        /// <summary>
        /// Encryption is never offered; this class only signs and verifies.
        /// </summary>
        protected override bool GetSupportsEncryption()
        {
            bool result = false;
            result = false;
            return result;
        }

        protected override bool GetSupportsSigning()
        {
            bool result = false;
            result = true;
            return result;
        }

        /// <summary>
        /// Only EC, ECDSA and ECDH keys are accepted; any other algorithm throws
        /// ErrorBadKeyMaterial and leaves the previous key in place.
        /// </summary>
        protected override void SetKeyMaterial(TElCustomCryptoKey Material)
        {
            if (!((Material.Algorithm == AlgPkEC) || (Material.Algorithm == AlgPkECDSA) || (Material.Algorithm == AlgPkECDH)))
                throw new EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Bad key material");
            FKeyMaterial = Material;
        }

        /// <summary>
        /// These static helpers forward to the MetaClass singleton, so the answers are the same
        /// with or without an instance.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(Int32 Alg)
        {
            return TElBuiltInECDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
        }

        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return TElBuiltInECDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
        }

        protected internal static string GetName()
        {
            return TElBuiltInECDSAPublicKeyCrypto.MetaClass.fInstance.GetName();
        }

        protected internal static string GetDescription()
        {
            return TElBuiltInECDSAPublicKeyCrypto.MetaClass.fInstance.GetDescription();
        }

        /// <summary>
        /// Passes straight to the base class, which collects the signature into FOutput or the
        /// output stream.
        /// </summary>
        protected override void WriteToOutput(byte[] Buffer, Int32 Index, Int32 Size)
        {
            base.WriteToOutput(Buffer, Index, Size);
        }

        /// <summary>
        /// Returns the object to its defaults: unknown digest, empty OID, raw-message input and no
        /// live hash. The constructors call it first and then set FOID or FHashAlgorithm.
        /// FreeAndNil goes through an object temporary because the ref argument must match its
        /// declared type.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            FHashAlgorithm = HashUnknown;
            FOID = EmptyArray();
            FInputIsHash = false;
            if (FHashFunction != null)
            {
                object copyTemp = FHashFunction;
                FreeAndNil(ref copyTemp);
                FHashFunction = (TElBuiltInHashFunction)copyTemp;
            }
        }

        /// <summary>
        /// FHashAlgorithm stays HashUnknown here, so the digest comes from this OID. The OID is
        /// cloned so that later changes to the caller's array have no effect. It is validated after
        /// the state is set, and an unlisted OID throws ErrorUnsupportedAlgorithm with the OID
        /// text.
        /// </summary>
        public TElBuiltInECDSAPublicKeyCrypto(byte[] OID)
            : base()
        {
            Reset();
            FOID = CloneArray(OID);
            FPlainECDSA = false;
            if (!((TElBuiltInECDSAPublicKeyCrypto.MetaClass)GetMetaClass()).IsAlgorithmSupported(OID))
                throw new EElBuiltInCryptoProviderError(ErrorUnsupportedAlgorithm, "Unsupported algorithm ({0})", OIDToStr(OID));
        }

        /// <summary>
        /// With no OID to imply a digest, SHA-1 is set explicitly. Only AlgPkECDSA passes the
        /// MetaClass check.
        /// </summary>
        public TElBuiltInECDSAPublicKeyCrypto(Int32 Alg)
            : base()
        {
            Reset();
            FHashAlgorithm = HashSHA1;
            FPlainECDSA = false;
            if (!((TElBuiltInECDSAPublicKeyCrypto.MetaClass)GetMetaClass()).IsAlgorithmSupported(Alg))
                throw new EElBuiltInCryptoProviderError(ErrorUnsupportedAlgorithm, "Unsupported algorithm ({0})", Alg);
        }

        /// <summary>
        /// Equivalent to passing AlgPkECDSA, so it uses SHA-1 unless HashAlgorithm is changed.
        /// </summary>
        public TElBuiltInECDSAPublicKeyCrypto()
            : this(AlgPkECDSA)
        {
        }

        /// <summary>
        /// Releases the OID, spool, stored signature and any live hash before the base cleanup.
        /// </summary>
        public override void Destroy()
        {
            ReleaseArray(ref FOID);
            ReleaseArray(ref FSpool);
            ReleaseArray(ref FSignature);
            if (FHashFunction != null)
            {
                object copyTemp = FHashFunction;
                FreeAndNil(ref copyTemp);
                FHashFunction = (TElBuiltInHashFunction)copyTemp;
            }
            base.Destroy();
        }

        /// <summary>
        /// Follows a size protocol: SigSize is the capacity on entry and always holds the encoded
        /// length on exit, and bytes are copied into Sig only when they fit. SignFinal relies on
        /// this by calling once with SigSize 0 to learn the length, then again with a buffer of
        /// that size.
        /// </summary>
        public void EncodeSignature(byte[] R, Int32 RIndex, Int32 RSize, byte[] S, Int32 SIndex, Int32 SSize,
            ref byte[] Sig, Int32 SigIndex, ref Int32 SigSize)
        {
            byte[] E = null;
            byte[] L = default(byte[]), M = default(byte[]);
            try
            {
                L = Copy(R, RIndex, RSize);
                M = Copy(S, SIndex, SSize);
                SetLength(ref E, SigSize);
                Int32 I = SigSize;
                SBDSA.__Global.EncodeSignature(L, M, ref E, ref I);
                if (I <= SigSize)
                    SBMove(E, 0, Sig, SigIndex, I);
                SigSize = I;
            }
            finally
            {
                ReleaseArray(ref L);
                ReleaseArray(ref M);
                ReleaseArray(ref E);
            }
        }

        /// <summary>
        /// Uses the same size protocol as EncodeSignature for both halves. R and S are written only
        /// when both fit, while RSize and SSize always receive the decoded lengths.
        /// </summary>
        public void DecodeSignature(byte[] Sig, Int32 SigIndex, Int32 SigSize, ref byte[] R, Int32 RIndex, ref Int32 RSize,
            ref byte[] S, Int32 SIndex, ref Int32 SSize)
        {
            byte[] Z = null;
            byte[] Tt = null;
            byte[] X = default(byte[]);
            try
            {
                X = Copy(Sig, SigIndex, SigSize);
                SetLength(ref Z, RSize);
                SetLength(ref Tt, SSize);
                Int32 I = RSize;
                Int32 L = SSize;
                SBDSA.__Global.DecodeSignature(X, ref Z, ref I, ref Tt, ref L);
                if ((I <= RSize) && (L <= SSize))
                {
                    SBMove(Z, 0, R, RIndex, I);
                    SBMove(Tt, 0, S, SIndex, L);
                }
                RSize = I;
                SSize = L;
            }
            finally
            {
                ReleaseArray(ref Z);
                ReleaseArray(ref Tt);
                ReleaseArray(ref X);
            }
        }

        /// <summary>
        /// Signing needs a secret key; a missing or public-only key throws before any state
        /// changes. The spool is emptied so that data from an earlier operation is not signed.
        /// </summary>
        public override void SignInit(bool Detached)
        {
            TElBuiltInECDSAPublicKeyCrypto msg = this;
            if ((FKeyMaterial == null) || (!(FKeyMaterial.IsSecret)))
                throw new EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Bad key material");
            SetLength(ref FSpool, 0);
            if (!FInputIsHash)
            {
                FHashFunction = new TElBuiltInHashFunction(msg.GetUsedHashFunction(), (TElCPParameters)null, (TElCustomCryptoKey)null);
            }
        }

        /// <summary>
        /// In hash-input mode each call appends to the spool; two 16-byte calls give a 32-byte
        /// spool. Otherwise the data goes to the hash created by SignInit.
        /// </summary>
        public override void SignUpdate(byte[] Buffer, Int32 Index, Int32 Size)
        {
            if (FInputIsHash)
            {
                Int32 L = (FSpool == null ? 0 : FSpool.Length);
                SetLength(ref FSpool, L + Size);
                SBMove(Buffer, Index, FSpool, L, Size);
            }
            else
                FHashFunction.Update(Buffer, Index, Size);
        }

        /// <summary>
        /// FFinished guards the signing step, so a second call only copies the finished output
        /// again. The digest comes either from the spool or from finishing the hash, which is then
        /// freed.
        /// </summary>
        public override void SignFinal(ref byte[] Buffer, Int32 StartIndex, ref Int32 Size)
        {
            TElBuiltInECDSAPublicKeyCrypto cap = this;
            byte[] R = null;
            byte[] S = null;
            byte[] E = null;
            byte[] O = null;
            byte[] Q = null;
            byte[] M = null;
            byte[] Nt = null;
            byte[] T = null;
            byte[] K = null;
            byte[] L = null;
            byte[] Z = null;
            try
            {
                if (!FFinished)
                {
                    if (FInputIsHash)
                    {
                        SetLength(ref R, (FSpool == null ? 0 : FSpool.Length));
                        SBMove(FSpool, 0, R, 0, (R == null ? 0 : R.Length));
                    }
                    else
                    {
                        R = FHashFunction.Finish();
                        {
                            {
                                object copyTemp = FHashFunction;
                                FreeAndNil(ref copyTemp);
                                FHashFunction = (TElBuiltInHashFunction)copyTemp;
                            }
                        }
                    }
                    Q = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_N), null);
                    T = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_P), null);
                    O = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_D), null);
                    M = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_A), null);
                    Nt = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_B), null);
                    K = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_X), null);
                    L = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_Y), null);
                    // The two integer field properties are read with a default argument of 0 and
                    // are not part of the emptiness check below.
                    Int32 I = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_FIELD_INT), null), 0);
                    Int32 SS = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_FIELD_TYPE_INT), null), 0);
                    Int32 A = 0;
                    // The mode flag for SignEx is 1 in plain mode and 0 in DER mode.
                    if (FPlainECDSA)
                        A = 1;
                    else
                        A = 0;
                    // Every byte-array curve property used for signing, including the private
                    // value read as SB_KEYPROP_EC_D, must be present and non-empty, or signing
                    // stops with ErrorBadKeyMaterial.
                    if ((Q == null) || (Q.Length == 0) || (O == null) || (O.Length == 0) || (M == null) || (M.Length == 0) || (Nt == null) || (Nt.Length == 0) ||
                        (K == null) || (K.Length == 0) || (L == null) || (L.Length == 0) || (T == null) || (T.Length == 0))
                    {
                        throw new EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Bad key material");
                    }
                    // SignEx is called twice. The first call, with null outputs and zero sizes,
                    // reports the lengths of r and s in J and MM; a zero length means failure. The
                    // second call fills buffers of those lengths.
                    Int32 J = 0;
                    Int32 MM = 0;
                    SBECDSA.__Global.SignEx(R, O, M, Nt, K, L, Q, T, SS, I, A, ref S, ref J, ref E, ref MM);
                    if ((J == 0) || (MM == 0))
                        throw new EElBuiltInCryptoProviderError("Signing failed");
                    SetLength(ref S, J);
                    SetLength(ref E, MM);
                    if (!(SBECDSA.__Global.SignEx(R, O, M, Nt, K, L, Q, T, SS, I, A, ref S, ref J, ref E, ref MM)))
                        throw new EElBuiltInCryptoProviderError("Signing failed");
                    Int32 N;
                    // Plain layout is r then s; for example, J = 32 and MM = 32 give a 64-byte
                    // signature. VerifyFinal reads it back by splitting at the midpoint.
                    if (FPlainECDSA)
                    {
                        N = J + MM;
                        SetLength(ref Z, N);
                        SBMove(S, 0, Z, 0, J);
                        SBMove(E, 0, Z, J, MM);
                    }
                    else
                    {
                        // The DER path uses the two-call protocol of EncodeSignature: N = 0 learns
                        // the length, then Z is sized and filled.
                        N = 0;
                        cap.EncodeSignature(S, 0, J, E, 0, MM, ref Z, 0, ref N);
                        SetLength(ref Z, N);
                        cap.EncodeSignature(S, 0, J, E, 0, MM, ref Z, 0, ref N);
                    }
                    if (N == 0)
                        throw new EElBuiltInCryptoProviderError("Signing failed");
                    // The signature is appended to the output once, and FFinished marks it done so
                    // repeated calls do not sign again.
                    WriteToOutput(Z, 0, N);
                    FFinished = true;
                }
                // For buffer output, a null Buffer only reports the needed Size. A Size at least
                // the output length copies the output and sets Size to it. For example, with 72
                // output bytes, Size 80 copies 72 and Size 64 throws ErrorBufferTooSmall.
                if (!FOutputIsStream)
                {
                    if (Buffer == null)
                        Size = (FOutput == null ? 0 : FOutput.Length);
                    else
                        if (Size >= (FOutput == null ? 0 : FOutput.Length))
                        {
                            Size = (FOutput == null ? 0 : FOutput.Length);
                            SBMove(FOutput, 0, Buffer, StartIndex, Size);
                        }
                        else
                            throw new EElBuiltInCryptoProviderError(ErrorBufferTooSmall, "Buffer too small");
                }
            }
            finally
            {
                // All temporaries are released even when signing throws, including the copy of the
                // private value held in O.
                ReleaseArray(ref R);
                ReleaseArray(ref S);
                ReleaseArray(ref E);
                ReleaseArray(ref Q);
                ReleaseArray(ref O);
                ReleaseArray(ref M);
                ReleaseArray(ref Nt);
                ReleaseArray(ref K);
                ReleaseArray(ref L);
                ReleaseArray(ref T);
                ReleaseArray(ref Z);
            }
        }

        /// <summary>
        /// Verification needs a public key. The signature is copied from Signature at Index for
        /// SigSize bytes and kept in FSignature until VerifyFinal. The spool is cleared and a hash
        /// is created as in SignInit.
        /// </summary>
        public override void VerifyInit(bool Detached, byte[] Signature, Int32 Index, Int32 SigSize)
        {
            TElBuiltInECDSAPublicKeyCrypto st = this;
            byte[] Z = null;
            if ((FKeyMaterial == null) || (!(FKeyMaterial.IsPublic)))
                throw new EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Bad key material");
            try
            {
                SetLength(ref FSpool, 0);
                SetLength(ref Z, SigSize);
                SBMove(Signature, Index, Z, 0, SigSize);
                Int32 I = SigSize;
                SetLength(ref FSignature, I);
                SBMove(Z, 0, FSignature, 0, I);
                if (!FInputIsHash)
                {
                    FHashFunction = new TElBuiltInHashFunction(st.GetUsedHashFunction(), (TElCPParameters)null, (TElCustomCryptoKey)null);
                }
            }
            finally
            {
                ReleaseArray(ref Z);
            }
        }

        /// <summary>
        /// Mirrors SignUpdate: in hash-input mode it appends to the spool, otherwise it feeds the
        /// hash created by VerifyInit.
        /// </summary>
        public override void VerifyUpdate(byte[] Buffer, Int32 Index, Int32 Size)
        {
            if (FInputIsHash)
            {
                Int32 L = (FSpool == null ? 0 : FSpool.Length);
                SetLength(ref FSpool, L + Size);
                SBMove(Buffer, Index, FSpool, L, Size);
            }
            else
                FHashFunction.Update(Buffer, Index, Size);
        }

        /// <summary>
        /// Returns 0 for a valid signature and 1 otherwise. An empty or undecodable signature
        /// yields 1 rather than an exception, while missing curve properties throw
        /// ErrorBadKeyMaterial.
        /// </summary>
        public override Int32 VerifyFinal()
        {
            Int32 result = 0;
            byte[] R = default(byte[]), SS = default(byte[]), Q = default(byte[]), Z = default(byte[]), M = default(byte[]),
                E = default(byte[]), O = default(byte[]), P = default(byte[]), K = null, S = null, H = null;
            if (!(FKeyMaterial.IsPublic))
            {
                throw new EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Bad key material");
            }
            try
            {
                if (!(FInputIsHash))
                {
                    H = FHashFunction.Finish();
                    {
                        {
                            object copyTemp = FHashFunction;
                            FreeAndNil(ref copyTemp);
                            FHashFunction = (TElBuiltInHashFunction)copyTemp;
                        }
                    }
                }
                else
                    {
                        // The spool is moved into H and then emptied, so a second VerifyFinal in
                        // hash-input mode sees no input.
                        SetLength(ref H, (FSpool == null ? 0 : FSpool.Length));
                        SBMove(FSpool, 0, H, 0, (FSpool == null ? 0 : FSpool.Length));
                        SetLength(ref FSpool, 0);
                    }
                if (FSignature != null && FSignature.Length > 0)
                {

                    Int32 I = 0;
                    Int32 J = 0;
                    Int32 L = 0;
                    // A plain signature is split at half its length, with any odd byte going to s;
                    // for example, 64 bytes give 32 and 32, and 65 bytes give 32 and 33.
                    if (FPlainECDSA)
                    {
                        I = FSignature.Length >> 1;
                        J = FSignature.Length - I;
                        SetLength(ref K, I);
                        SetLength(ref S, J);
                        SBMove(FSignature, 0, K, 0, I);
                        SBMove(FSignature, I, S, 0, J);
                        L = 1;
                    }
                    else
                    {
                        // Two-call decode: the first call with zero sizes learns the lengths of r
                        // and s, and a non-positive length means the signature is treated as
                        // invalid. The second call fills buffers of those lengths, and they are
                        // then trimmed to the decoded sizes.
                        L = 0;
                        I = 0;
                        J = 0;
                        DecodeSignature(FSignature, 0, (FSignature == null ? 0 : FSignature.Length), ref K, 0, ref I, ref S, 0, ref J);
                        if ((I <= 0) || (J <= 0))
                        {
                            result = 1;
                            return result;
                        }
                        SetLength(ref K, I);
                        SetLength(ref S, J);
                        DecodeSignature(FSignature, 0, (FSignature == null ? 0 : FSignature.Length), ref K, 0, ref I, ref S, 0, ref J);
                        if ((I <= 0) || (J <= 0))
                        {
                            result = 1;
                            return result;
                        }
                        SetLength(ref K, I);
                        SetLength(ref S, J);
                    }
                    // Unlike signing, verification also reads SB_KEYPROP_EC_QX and
                    // SB_KEYPROP_EC_QY and does not read SB_KEYPROP_EC_D.
                    Q = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_N), null);
                    R = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_P), null);
                    M = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_A), null);
                    E = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_B), null);
                    O = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_X), null);
                    P = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_Y), null);
                    Z = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_QX), null);
                    SS = FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_QY), null);
                    Int32 M1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_FIELD_INT), null), 0);
                    Int32 SS1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp((byte[])(SB_KEYPROP_EC_FIELD_TYPE_INT), null), 0);
                    if ((Z == null) || (Z.Length == 0) || (SS == null) || (SS.Length == 0) || (Q == null) || (Q.Length == 0) || (M == null) || (M.Length == 0) ||
                        (E == null) || (E.Length == 0) || (O == null) || (O.Length == 0) || (P == null) || (P.Length == 0) || (R == null) || (R.Length == 0))
                    {
                        throw new EElBuiltInCryptoProviderError(ErrorBadKeyMaterial, "Bad key material");
                    }
                    // VerifyEx returning true maps to 0; false maps to 1.
                    if (SBECDSA.__Global.VerifyEx(H, Z, SS, K, S, M, E, O, P, Q, R, SS1, M1, L))
                        result = 0;
                    else
                        result = 1;
                }
                else
                    result = 1;
            }
            finally
            {
                ReleaseArray(ref K);
                ReleaseArray(ref S);
                ReleaseArray(ref H);
                ReleaseArray(ref Q);
                ReleaseArray(ref Z);
                ReleaseArray(ref SS);
                ReleaseArray(ref M);
                ReleaseArray(ref E);
                ReleaseArray(ref R);
                ReleaseArray(ref O);
                ReleaseArray(ref P);
            }
            return result;
        }

        /// <summary>
        /// Read when SignInit or VerifyInit creates the hash, so a change applies from the next
        /// Init. Reset puts it back to HashUnknown.
        /// </summary>
        public Int32 HashAlgorithm
        {
            get
            {
                return FHashAlgorithm;
            }
            set
            {
                FHashAlgorithm = value;
            }
        }

        /// <summary>
        /// Read in SignFinal and VerifyFinal, so it may be changed after Init as long as it is set
        /// before Final.
        /// </summary>
        public bool PlainECDSA
        {
            get
            {
                return FPlainECDSA;
            }
            set
            {
                FPlainECDSA = value;
            }
        }

        /// <summary>
        /// Upper bound of the output for an ECDSA signature.
        /// </summary>
        public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
        {
            // A key is required because the estimate depends on its size in bits.
            if (KeyMaterial == null)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            // Len is the key size in bytes plus one; a 256-bit key gives (263 >> 3) + 1 = 33, and
            // the signing estimate is then ((33 + 3) << 1) + 4 = 76.
            long Len = ((KeyMaterial.Bits + 7) >> 3) + 1;
            switch (Operation)
            {
                case TSBBuiltInPublicKeyOperation.pkoSign:
                case TSBBuiltInPublicKeyOperation.pkoSignDetached:
                    // r and s as a DER SEQUENCE of two INTEGERs (or plain, which is shorter).
                    return ((Len + 3) << 1) + 4;
                // Every operation other than signing returns 0.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The constructors cast this result to check their arguments, so subclasses must return a
        /// compatible MetaClass.
        /// </summary>
        public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance;
        }

        public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
        {
            static internal readonly MetaClass fInstance;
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
                    return typeof(TElBuiltInECDSAPublicKeyCrypto);
                }
            }

            static MetaClass()
            {
                fInstance = new TElBuiltInECDSAPublicKeyCrypto.MetaClass();
            }

            /// <summary>
            /// Only AlgPkECDSA is accepted here, although SetKeyMaterial also takes EC and ECDH
            /// keys.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(Int32 Alg)
            {
                bool result = false;
                result = Alg == AlgPkECDSA;
                return result;
            }

            /// <summary>
            /// The twelve OIDs here are the same ones GetUsedHashFunction maps to digests, so any
            /// accepted OID resolves to a hash; the recommended OID also needs key material to be
            /// set.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                bool result = false;
                result = ((CompareContent(OID, SB_OID_ECDSA_SHA1))
                    || (CompareContent(OID, SB_OID_ECDSA_SHA224))
                    || (CompareContent(OID, SB_OID_ECDSA_SHA256))
                    || (CompareContent(OID, SB_OID_ECDSA_SHA384))
                    || (CompareContent(OID, SB_OID_ECDSA_SHA512))
                    || (CompareContent(OID, SB_OID_ECDSA_RECOMMENDED))
                    || (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA1))
                    || (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA224))
                    || (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA256))
                    || (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA384))
                    || (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA512))
                    || (CompareContent(OID, SB_OID_ECDSA_PLAIN_RIPEMD160)));
                return result;
            }

            protected internal override string GetName()
            {
                return "ECDSA";
            }

            protected internal override string GetDescription()
            {
                return "Implements ECDSA signing functionality";
            }

            /// <summary>
            /// Each factory forwards to the constructor with the same arguments, so the validation
            /// and defaults described there apply.
            /// </summary>
            public override Object @new(byte[] OID)
            {
                return new TElBuiltInECDSAPublicKeyCrypto(OID);
            }

            public override Object @new(Int32 Alg)
            {
                return new TElBuiltInECDSAPublicKeyCrypto(Alg);
            }

            public override Object @new()
            {
                return new TElBuiltInECDSAPublicKeyCrypto();
            }
        }

    }
}
