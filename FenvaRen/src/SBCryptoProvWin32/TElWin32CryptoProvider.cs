/*
 * Implements a crypto provider that carries out signing, verification and algorithm queries
 * through the Windows CryptoAPI and CNG provider descriptions held in FProviderInfos. Keys and
 * contexts it creates are tracked in FKeys and FContexts under FLock when the StoreKeys option is
 * on, and are released through ReleaseKey and ReleaseCryptoContext. Signing and verification are
 * detached only: the Update calls either spool a ready hash or feed a hash context, and the Final
 * calls turn that into a sign source once and pass it to SignPKI or VerifyPKI. Requests for
 * algorithms this provider can't serve are passed to the provider manager. OAEP decryption and PSS
 * signing go to another provider by exporting the key secret into a temporary key there.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using SBUtils;
using SBWinCrypt;
using SBASN1;
using SBASN1Tree;
using SBMath;
using SBConstants;
using SBDSA;
using SBCryptoProvWin32;
using SBCryptoProv;

namespace SBCryptoProvWin32
{
    [ComVisible(true)]
    public partial class TElWin32CryptoProvider : SBCryptoProv.TElExternalCryptoProvider
    {
        public class MetaClass : SBCryptoProv.TElExternalCryptoProvider.MetaClass
        {

            /// <summary>
            /// The single descriptor, built once by the static constructor. Instance, SetAsDefault
            /// and GetMetaClass all hand out this same object.
            /// </summary>
            internal static readonly TElWin32CryptoProvider.MetaClass fInstance;

            public MetaClass()
            {
            }

            public static TElWin32CryptoProvider.MetaClass Instance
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
                    return typeof(TElWin32CryptoProvider);
                }
            }

            /// <summary>
            /// Runs before the first use of MetaClass, so fInstance is never null when Instance or
            /// the provider's static SetAsDefault reads it.
            /// </summary>
            static MetaClass()
            {
                fInstance = new TElWin32CryptoProvider.MetaClass();
            }

            /// <summary>
            /// Passes the shared descriptor rather than this one, so the registration is the same
            /// whichever MetaClass object the call is made on.
            /// </summary>
            public override void SetAsDefault()
            {
                DoSetAsDefault(Instance);
            }

            /// <summary>
            /// Factory used through the descriptor. The overload that takes Options passes them to
            /// the base constructor.
            /// </summary>
            public override Object @new()
            {
                return new TElWin32CryptoProvider();
            }

            public override Object @new(SBCryptoProv.TElCustomCryptoProviderOptions Options)
            {
                return new TElWin32CryptoProvider(Options);
            }


        }

        /// <summary>
        /// Keys this provider created or cloned, kept only while FOptions.StoreKeys is true. Read
        /// and written under FLock, emptied by ClearKeys, and cut down one key at a time by
        /// ReleaseKey.
        /// </summary>
        protected internal ArrayList FKeys;
        /// <summary>
        /// Sign and verify contexts tracked for later release. Guarded by FLock the same way as
        /// FKeys and emptied by ClearContexts.
        /// </summary>
        protected internal ArrayList FContexts;
        /// <summary>
        /// Write lock shared by FKeys and FContexts. It is created in Init and freed in Deinit, so
        /// the key and context methods need Init to have run first.
        /// </summary>
        protected internal SBSharedResource.TElSharedResource FLock;
        /// <summary>
        /// Set to true by Init and exposed through the TryEnhancedCryptoProvider property.
        /// </summary>
        protected internal bool FTryEnhancedCryptoProvider;
        /// <summary>
        /// When true, signature sizes are asked from the native signing call. When false, the fixed
        /// SB_MAX_OPRESULT_SIZE is assumed.
        /// </summary>
        protected internal bool FNativeSizeCalculation;
        /// <summary>
        /// Returned by GetProviderProp for the window-handle property, as an integer buffer. Init
        /// sets it to 0.
        /// </summary>
        protected internal uint FWindowHandle;
        /// <summary>
        /// TElWin32ProviderInfo entries scanned by the support queries. Each entry is disposed by
        /// ClearProviderInfos.
        /// </summary>
        protected internal ArrayList FProviderInfos;
        /// <summary>
        /// Text of the most recent native signing failure. SignFinal puts it into the exception it
        /// throws.
        /// </summary>
        protected internal String FLastSigningError;
        /// <summary>
        /// Win32 error code that goes with FLastSigningError, taken from Marshal.GetLastWin32Error
        /// right after the failed call.
        /// </summary>
        protected internal uint FLastSigningErrorCode;


        #region Методы

        /// <summary>
        /// Builds a CNG-backed provider description and keeps it only if InitCNG succeeds. The
        /// FIPSCompliant flag is passed through so the entry can be excluded later in FIPS mode.
        /// Returns InitCNG's result.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool AddCNGProviderInfo(bool FIPSCompliant)
        {
            TElWin32ProviderInfo vProviderInfo = new TElWin32ProviderInfo();
            vProviderInfo.FCNGProviderInfo = true;
            bool Result = vProviderInfo.InitCNG(true, FIPSCompliant);
            if (Result)
                FProviderInfos.Add(vProviderInfo);
            else
            {
                // A failed description is disposed and freed here, so FProviderInfos never holds a
                // half-initialised entry.
                vProviderInfo.SecurityCriticalDispose();
                Object tempObject;
                tempObject = vProviderInfo; SBUtils.__Global.FreeAndNil(ref tempObject); vProviderInfo = (TElWin32ProviderInfo)tempObject;
            }
            return Result;
        }

        /// <summary>
        /// Disposes every provider description twice over, first its security-critical part and
        /// then the object itself, and empties the list. FLock is not taken here.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void ClearProviderInfos()
        {
            for(int vIdx = 0, stop = FProviderInfos.Count - 1; vIdx <= stop; vIdx++)
            {
                ((TElWin32ProviderInfo)(FProviderInfos[vIdx])).SecurityCriticalDispose();
                ((TElWin32ProviderInfo)(FProviderInfos[vIdx])).Dispose();
            }

            FProviderInfos.Clear();
        }

        /// <summary>
        /// Frees every tracked key and empties FKeys while holding the write lock. The lock is
        /// released in finally, so a key whose Free throws doesn't leave the lock held.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void ClearKeys()
        {
            FLock.WaitToWrite();
            try
            {
                for(int vIdx = 0, stop = FKeys.Count - 1; vIdx <= stop; vIdx++)
                {
                    ((TElCustomCryptoKey)(FKeys[vIdx])).Free();
                }

                FKeys.Clear();
            }
            finally
            {
                FLock.Done();
            }
        }

        /// <summary>
        /// Same pattern as ClearKeys, applied to the tracked contexts.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void ClearContexts()
        {
            FLock.WaitToWrite();
            try
            {
                for(int vIdx = 0, stop = FContexts.Count - 1; vIdx <= stop; vIdx++)
                {
                    ((TElCustomCryptoContext)(FContexts[vIdx])).Free();
                }

                FContexts.Clear();
            }
            finally
            {
                FLock.Done();
            }
        }

        /// <summary>
        /// Creates a Win32 key for an OID without asking IsAlgorithmSupported first, unlike the
        /// public CreateKey. AlgParams and Params are not read. The key is still tracked when
        /// StoreKeys is set.
        /// </summary>
        [SecuritySafeCritical]
        protected internal TElCustomCryptoKey InternalCreateKey(byte[] AlgOID, byte[] AlgParams, TElCPParameters Params = null)
        {
            TElCustomCryptoKey result = new TElWin32CryptoKey(this);
            ((TElWin32CryptoKey)(result)).FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
            if (FOptions.StoreKeys)
            {
                FLock.WaitToWrite();
                try
                {
                    FKeys.Add(result);
                }
                finally
                {
                    FLock.Done();
                }
            }

            return result;
        }

        /// <summary>
        /// Signs a native hash object with CryptSignHash and writes the signature to OutBuf at
        /// OutBufStartIndex. On return OutBufSize holds the bytes written, or the size needed when
        /// the buffer is too small, or 0 after a native failure. The result is false in both of the
        /// last two cases.
        /// </summary>
        [SecurityCritical]
        protected internal bool TrySignHash(TElCustomCryptoContext Context, IntPtr Hash, uint KeySpec, ref byte[] OutBuf, int OutBufStartIndex, ref int OutBufSize)
        {
            byte[] buf = null;
            uint sigSize = 0;
            bool result;
            // Size step. In native mode, CryptSignHash with a null output pointer only reports the
            // signature length in sigSize. Otherwise the largest result size is assumed.
            if (FNativeSizeCalculation)
                result = SBWinCrypt.__Global.CryptSignHash(Hash, KeySpec, null, 0, IntPtr.Zero, ref sigSize) != 0;
            else
            {
                sigSize = (uint)(__Global.SB_MAX_OPRESULT_SIZE);
                result = true;
            }

            if (result)
            {
                // Algorithm 29698 gets 16 spare bytes, because its raw signature is re-encoded
                // below and the encoded form can be longer than the raw one.
                if (Context.Algorithm == 29698)
                    sigSize = sigSize + 16;
                // Size probe: when the caller's space is short, the required size is reported with
                // no signing done. For example, a native size of 40 for algorithm 29698 asks for
                // 56 bytes.
                if (OutBufSize < (int)(sigSize))
                {
                    OutBufSize = (int)(sigSize);
                    result = false;
                }
                else
                {
                    SBUtils.__Global.SetLength(ref buf, (int)(sigSize));
                    // The managed buffer is pinned so the native call can write through a fixed
                    // address. It is unpinned in finally even if the call throws.
                    GCHandle gcHandle = GCHandle.Alloc(buf, GCHandleType.Pinned);
                    try
                    {
                        // This call also updates sigSize to the real signature length, which the
                        // branches below use in place of the estimate.
                        result = SBWinCrypt.__Global.CryptSignHash(Hash, KeySpec, null, 0, gcHandle.AddrOfPinnedObject(), ref sigSize) != 0;
                    }
                    finally
                    {
                        gcHandle.Free();
                    }
                    if (!result)
                    {
                        // The error must be read straight after the failed native call, before any
                        // other call can overwrite it. SignFinal reports these two fields.
                        FLastSigningErrorCode = (uint)(Marshal.GetLastWin32Error());
                        FLastSigningError = String.Format("Win32 error: {0}", FLastSigningErrorCode);
                        OutBufSize = 0;
                        return result;
                    }

                    // CryptoAPI returns signature bytes in little-endian order, so for every
                    // algorithm except 29698 they are copied in reverse. For example, with 256
                    // bytes, buf[255] lands at OutBuf[start] and buf[0] at OutBuf[start+255].
                    if (Context.Algorithm != 29698)
                    {
                        for(int i = 0, stop = ((int)(sigSize)) - 1; i <= stop; i++)
                            OutBuf[i + OutBufStartIndex] = buf[(int)(sigSize) - i - 1];
                        OutBufSize = (int)(sigSize);
                    }
                    else
                        if (sigSize == 40)
                        {
                            // When algorithm 29698 returns exactly 40 bytes, the whole buffer is
                            // reversed in place by swapping i with 39-i for i from 0 to 19. After
                            // that, bytes 20–39 form r2 and bytes 0–19 form s2.
                            for(int i = 0, stop = ((int)(((int)((sigSize>>1))) - 1)); i <= stop; i++)
                            {
                                byte ch = buf[(int)(sigSize) - i - 1];
                                buf[(int)(sigSize) - i - 1] = buf[i];
                                buf[i] = ch;
                            }

                            int valSize = 0;
                            byte[] r2 = SBUtils.__Global.CloneArray(buf, 20, 20);
                            byte[] s2 = SBUtils.__Global.CloneArray(buf, 0, 20);
                            // EncodeSignature is called twice. The first call learns the encoded
                            // length in valSize, the buffer is resized to it, and the second call
                            // fills it.
                            SBDSA.__Global.EncodeSignature(r2, s2, ref buf, ref valSize);
                            SBUtils.__Global.SetLength(ref buf, valSize);
                            SBDSA.__Global.EncodeSignature(r2, s2, ref buf, ref valSize);
                            // The encoded length can be larger than the raw 40 bytes. If it
                            // doesn't fit, the needed size is reported and the result is false.
                            if (valSize <= OutBufSize)
                            {
                                Array.Copy((Array)(buf), 0, (Array)(OutBuf), OutBufStartIndex, valSize);
                                OutBufSize = valSize;
                            }
                            else
                            {
                                OutBufSize = valSize;
                                result = false;
                            }

                        }
                        else
                            if ((int)(sigSize) <= OutBufSize)
                            {
                                // For algorithm 29698 with a length other than 40, the bytes are
                                // copied unchanged, without reversal or encoding.
                                OutBufSize = (int)(sigSize);
                                Array.Copy((Array)(buf), 0, (Array)(OutBuf), OutBufStartIndex, OutBufSize);
                            }
                            else
                            {
                                OutBufSize = (int)(sigSize);
                                result = false;
                            }

                }

            }
            else
                OutBufSize = 0;
            return result;
        }

        /// <summary>
        /// Decrypts with OAEP on another provider. The key's secret is exported, imported into a
        /// temporary key from the provider the manager finds for operation 2 on algorithm 29697,
        /// and the decryption runs there. Returns false only from the size check. Other failures
        /// come out as exceptions.
        /// </summary>
        [SecurityCritical]
        protected internal bool DecryptPKIOAEP(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            byte[] tempSecret = null;
            bool result = false;
            // Minimum output space is the key size in bytes plus one. For example, a 2048-bit key
            // needs 2048>>3 + 1 = 257 bytes, and OutSize is set to that when it is smaller.
            int tempSecretLen = (((TElWin32CryptoContext)(Context)).FKey.Bits >> 3) + 1;
            if (OutSize < tempSecretLen)
            {
                OutSize = tempSecretLen;
                return result;
            }

            TElWin32CryptoContext winCtx = (TElWin32CryptoContext)(Context);
            // The route through another provider only works with an exportable secret, so
            // non-exportable keys raise an error here.
            if (!winCtx.FKey.IsExportable)
                throw new EElWin32CryptoProviderError(88107, "Failed to export secret key");
            TElCPParameters tempPars1 = new TElCPParameters();
            try
            {
                FillParams(tempPars1, winCtx);
                // The parameter set from FillParams is given to the manager so that the chosen
                // provider can honour the OAEP scheme and hash settings.
                TElCustomCryptoProvider hProvider = ReturnCryptoProviderManager().GetSuitableProvider(2, 29697, 0, winCtx.FKey, tempPars1);
                TElCustomCryptoKey tempKey = hProvider.CreateKey(29697, 0, null);
                try
                {
                    int secretSz = 0;
                    // Two-step export. The first call reports the secret length in secretSz, the
                    // array is sized to it, and the second call fills it.
                    winCtx.FKey.ExportSecret(ref tempSecret, 0, ref secretSz, null);
                    SBUtils.__Global.SetLength(ref tempSecret, secretSz);
                    winCtx.FKey.ExportSecret(ref tempSecret, 0, ref secretSz, null);
                    tempKey.ImportSecret(tempSecret, 0, secretSz, null);
                    hProvider.Decrypt(29697, 0, tempKey, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize, tempPars1, null, null);
                    result = true;
                }
                finally
                {
                    // The temporary key is released by the provider that created it, including
                    // when the import or decryption throws.
                    hProvider.ReleaseKey(ref tempKey);
                }
            }
            finally
            {
                Object tempObject;
                tempObject = tempPars1; SBUtils.__Global.FreeAndNil(ref tempObject); tempPars1 = (TElCPParameters)tempObject;
            }
            return result;
        }

        /// <summary>
        /// PSS counterpart of DecryptPKIOAEP. It needs the same minimum OutSize of key
        /// bits&gt;&gt;3 plus one and an exportable key. The secret is moved into a temporary key
        /// from the provider found for operation 4 on algorithm 29697, and the detached sign runs
        /// there with the parameters from FillParams2.
        /// </summary>
        [SecurityCritical]
        protected internal bool SignPKIPSS(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            byte[] tempSecret = null;
            bool result = false;
            int tempSecretLen = (((TElWin32CryptoContext)(Context)).FKey.Bits >> 3) + 1;
            if (OutSize < tempSecretLen)
            {
                OutSize = tempSecretLen;
                return result;
            }

            TElWin32CryptoContext winCtx = (TElWin32CryptoContext)(Context);
            if (!winCtx.FKey.IsExportable)
                throw new EElWin32CryptoProviderError(88107, "Failed to export secret key");
            TElCPParameters tempPars1 = new TElCPParameters();
            try
            {
                FillParams2(tempPars1, winCtx);
                TElCustomCryptoProvider hProvider = ReturnCryptoProviderManager().GetSuitableProvider(4, 29697, 0, winCtx.FKey, tempPars1);
                TElCustomCryptoKey tempKey = hProvider.CreateKey(29697, 0, null);
                try
                {
                    int secretSz = 0;
                    // Same two-pass export as in DecryptPKIOAEP: first the size, then the bytes.
                    winCtx.FKey.ExportSecret(ref tempSecret, 0, ref secretSz, null);
                    SBUtils.__Global.SetLength(ref tempSecret, secretSz);
                    winCtx.FKey.ExportSecret(ref tempSecret, 0, ref secretSz, null);
                    tempKey.ImportSecret(tempSecret, 0, secretSz, null);
                    hProvider.Sign(29697, tempKey, true, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize, tempPars1, null, null);
                    result = true;
                }
                finally
                {
                    // The temporary key is released in finally so it doesn't outlive a failed
                    // import or sign.
                    hProvider.ReleaseKey(ref tempKey);
                }
            }
            finally
            {
                Object tempObject;
                tempObject = tempPars1; SBUtils.__Global.FreeAndNil(ref tempObject); tempPars1 = (TElCPParameters)tempObject;
            }
            return result;
        }

        /// <summary>
        /// Extracts the raw digest from an encoded hash buffer and updates DefHashAlgorithm from
        /// its algorithm identifier. Input that doesn't match the expected layout comes back as an
        /// unchanged copy, and DefHashAlgorithm is left alone.
        /// </summary>
        [SecuritySafeCritical]
        protected internal byte[] TryDecodeASN1EncodedHash(byte[] HashBuffer, ref int DefHashAlgorithm)
        {
            byte[] AlgOID = null;
            byte[] AlgParams = null;
            // The copy is the fallback result for every early return. A null HashBuffer gives an
            // empty copy.
            byte[] tmp = SBUtils.__Global.CloneArray(HashBuffer, 0, ((HashBuffer == null) ? 0 : ((System.Array)HashBuffer).Length));
            TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // Input that can't be parsed at all is treated as a plain hash.
                if (!tag.LoadFromBuffer(HashBuffer))
                    return tmp;

                // Exactly one top-level element of tag type 48 is required.
                if ((tag.Count != 1) || !tag.GetField(0).CheckType(48, true))
                    return tmp;

                TElASN1ConstrainedTag outerTag = (TElASN1ConstrainedTag)(tag.GetField(0));
                // The element must hold exactly two fields: field 0 of tag type 48, read as the
                // algorithm identifier, and field 1 of tag type 4, which holds the digest.
                if ((outerTag.Count != 2) || !outerTag.GetField(0).CheckType(48, true) || !outerTag.GetField(1).CheckType(4, false))
                    return tmp;

                // A non-zero status from ProcessAlgorithmIdentifier means the identifier couldn't
                // be read, so the buffer is again treated as a plain hash.
                if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(outerTag.GetField(0), ref AlgOID, ref AlgParams, false) != 0)
                    return tmp;

                // The OID may name a signature algorithm instead of a hash. In that case the hash
                // it uses is looked up.
                int Algorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
                if (!SBConstants.__Global.IsHashAlgorithm(Algorithm))
                    Algorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Algorithm);
                // DefHashAlgorithm changes only when the lookup gives something other than 32767.
                // The digest is extracted either way.
                if (Algorithm != 32767)
                    DefHashAlgorithm = Algorithm;
                tmp = ((TElASN1SimpleTag)(outerTag.GetField(1))).Content;
            }
            finally
            {
                Object tempObject;
                tempObject = tag; SBUtils.__Global.FreeAndNil(ref tempObject); tag = (SBASN1Tree.TElASN1ConstrainedTag)tempObject;
            }
            return tmp;
        }

        /// <summary>
        /// Uses the manager assigned to this provider when there is one, and otherwise the default
        /// manager. Every delegation and provider lookup in this class goes through here.
        /// </summary>
        [SecuritySafeCritical]
        protected internal TElCustomCryptoProviderManager ReturnCryptoProviderManager()
        {
            TElCustomCryptoProviderManager result;
            if (FCryptoProviderManager != null)
                result = FCryptoProviderManager;
            else
                result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
            return result;
        }

        /// <summary>
        /// Encodes R and S into Sig at SigIndex using SigSize as the space available. SigSize
        /// always comes back as the encoded length, but bytes are copied only when that length
        /// fits. For example, with SigSize 8 and an encoded length of 70, nothing is written and
        /// SigSize becomes 70.
        /// </summary>
        protected internal void EncodeECDSASignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
        {
            byte[] tmpBuf = null;
            byte[] tmpR = null;
            byte[] tmpS = null;
            try
            {
                tmpR = SBStrUtils.__Global.Copy(R, RIndex, RSize);
                tmpS = SBStrUtils.__Global.Copy(S, SIndex, SSize);
                // The scratch buffer gets the caller's size as its starting capacity, and temp
                // carries the result length back from EncodeSignature.
                SBUtils.__Global.SetLength(ref tmpBuf, SigSize);
                int temp = SigSize;
                SBDSA.__Global.EncodeSignature(tmpR, tmpS, ref tmpBuf, ref temp);
                // Copying only when the result fits means Sig is never written past the space the
                // caller gave.
                if (temp <= SigSize)
                    SBUtils.__Global.SBMove(tmpBuf, 0, Sig, SigIndex, temp);

                SigSize = temp;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref tmpR);
                SBUtils.__Global.ReleaseArray(ref tmpS);
                SBUtils.__Global.ReleaseArray(ref tmpBuf);
            }
        }

        /// <summary>
        /// Reverse of EncodeECDSASignature. R and S are copied out only when both decoded parts fit
        /// their given sizes. RSize and SSize always come back as the decoded lengths, so a caller
        /// can retry with larger buffers.
        /// </summary>
        protected internal void DecodeECDSASignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
        {
            byte[] tmpR = null;
            byte[] tmpS = null;
            byte[] tmpSig = null;
            try
            {
                tmpSig = SBStrUtils.__Global.Copy(Sig, SigIndex, SigSize);
                SBUtils.__Global.SetLength(ref tmpR, RSize);
                SBUtils.__Global.SetLength(ref tmpS, SSize);
                int tempR = RSize;
                int tempS = SSize;
                SBDSA.__Global.DecodeSignature(tmpSig, ref tmpR, ref tempR, ref tmpS, ref tempS);
                // If either part is too large, neither buffer is written, so the caller never sees
                // a half-copied pair.
                if ((tempR <= RSize) && (tempS <= SSize))
                {
                    SBUtils.__Global.SBMove(tmpR, 0, R, RIndex, tempR);
                    SBUtils.__Global.SBMove(tmpS, 0, S, SIndex, tempS);
                }

                RSize = tempR;
                SSize = tempS;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref tmpR);
                SBUtils.__Global.ReleaseArray(ref tmpS);
                SBUtils.__Global.ReleaseArray(ref tmpSig);
            }
        }

        /// <summary>
        /// Supplies the Win32-specific options object that IsAlgorithmSupported and
        /// IsOperationSupported cast FOptions to.
        /// </summary>
        [SecuritySafeCritical]
        protected override TElCustomCryptoProviderOptions CreateOptions()
        {
            return new TElWin32CryptoProviderOptions();
        }



        /// <summary>
        /// Maps an OID, through its algorithm constant, to the matching CALG identifier buffer. An
        /// OID without an entry raises an unsupported-algorithm error with the OID in text form.
        /// </summary>
        private byte[] ConvertOID2ID(byte[] OID)
        {
            int algID = SBConstants.__Global.GetAlgorithmByOID(OID, true);
            byte[] result;
            switch (algID)
            {
                case 29697:
                    result = (byte[])__Global.CALG_RSA_KEYX_ID; break;
                case 28674:
                    result = (byte[])__Global.CALG_DES_ID;
                    break;
                case 28675:
                    result = (byte[])__Global.CALG_3DES_ID;
                    break;
                case 28676:
                    result = (byte[])__Global.CALG_RC2_ID;
                    break;
                case 28673:
                    result = (byte[])__Global.CALG_RC4_ID;
                    break;
                case 28677:
                    result = (byte[])__Global.CALG_AES_128_ID;
                    break;
                case 28678:
                    result = (byte[])__Global.CALG_AES_192_ID;
                    break;
                case 28679:
                    result = (byte[])__Global.CALG_AES_256_ID;
                    break;
                default:
                    throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
            }
            return result;
        }

        /// <summary>
        /// Builds the parameters DecryptPKIOAEP gives to the other provider: the hash algorithm OID
        /// and hash-function OID from the context, the flag values, and the OAEP scheme.
        /// </summary>
        private void FillParams(TElCPParameters Pars, TElWin32CryptoContext WinCtx)
        {
            Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(WinCtx.FHashAlgorithm), 0);
            Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(WinCtx.FInputIsHash), 0);
            Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, WinCtx.FHashFuncOID, 0);
            Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, (byte[])__Global.SB_ALGSCHEME_OAEP, 0);
        }

        /// <summary>
        /// Builds the PSS signing parameters: the context's hash algorithm and hash-function OIDs,
        /// input marked as already hashed, and the PSS scheme.
        /// </summary>
        private void FillParams2(TElCPParameters Pars, TElWin32CryptoContext WinCtx)
        {
            Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(WinCtx.FHashAlgorithm), 0);
            Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, WinCtx.FHashFuncOID, 0);
            Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, (byte[])__Global.SB_ALGSCHEME_PSS, 0);
        }

        #endregion


        #region Методы

        /// <summary>
        /// Creates the collections and the lock and sets the default flags before any other member
        /// runs. RefreshProviderInfos is called last, after every field has its starting value.
        /// </summary>
        [SecuritySafeCritical]
        public override void Init()
        {
            FKeys = new ArrayList();
            FContexts = new ArrayList();
            FLock = new SBSharedResource.TElSharedResource();
            FTryEnhancedCryptoProvider = true;
            FNativeSizeCalculation = false;
            FWindowHandle = 0;
            FProviderInfos = new ArrayList();
            FLastSigningError = "";
            FLastSigningErrorCode = 0;
            RefreshProviderInfos();
        }

        /// <summary>
        /// Tears down in dependency order. ClearKeys and ClearContexts take FLock, so they must run
        /// before the lock itself is freed. FreeAndNil leaves each field null afterwards.
        /// </summary>
        [SecuritySafeCritical]
        public override void Deinit()
        {
            ClearKeys();
            ClearContexts();
            ClearProviderInfos();
            Object tempObject;
            tempObject = FKeys; SBUtils.__Global.FreeAndNil(ref tempObject); FKeys = (ArrayList)tempObject;
            tempObject = FContexts; SBUtils.__Global.FreeAndNil(ref tempObject); FContexts = (ArrayList)tempObject;
            tempObject = FLock; SBUtils.__Global.FreeAndNil(ref tempObject); FLock = (SBSharedResource.TElSharedResource)tempObject;
            tempObject = FProviderInfos; SBUtils.__Global.FreeAndNil(ref tempObject); FProviderInfos = (ArrayList)tempObject;
        }

        /// <summary>
        /// Static shortcut that registers this provider type as the default through the shared
        /// descriptor.
        /// </summary>
        [SecuritySafeCritical]
        public static void SetAsDefault()
        {
            TElWin32CryptoProvider.MetaClass.fInstance.SetAsDefault();
        }

        /// <summary>
        /// Reports whether any provider description can serve an algorithm. The answer depends on
        /// the option switches, FIPS mode, the mode for symmetric ciphers, and some mapping for MAC
        /// algorithms and algorithm 28706.
        /// </summary>
        [SecuritySafeCritical]
        public override bool IsAlgorithmSupported(int Algorithm, int Mode)
        {
            // The constant is normalised first, so every test below works on the same form of the
            // algorithm.
            int algNorm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
            #pragma warning disable 618,612
            TElWin32CryptoProviderOptions opt = ((TElWin32CryptoProviderOptions)(FOptions));
            #pragma warning restore 618,612
            bool result;
            // An algorithm family disabled in the options is refused before any provider is looked
            // at.
            if
            (
                SBConstants.__Global.IsSymmetricKeyAlgorithm(algNorm) && !opt.FUseForSymmetricKeyOperations ||
                (SBConstants.__Global.IsHashAlgorithm(algNorm) ||
                                            SBConstants.__Global.IsMACAlgorithm(algNorm)) && !opt.FUseForHashingOperations ||
                SBConstants.__Global.IsPublicKeyAlgorithm(algNorm) && !opt.FUseForPublicKeyOperations
            )
            {
                result = false;
                return result;
            }
            result = false;
            bool hmac;
            bool directHash;
            // A MAC is checked through its underlying hash, and HMAC support in the provider is
            // required for it. Algorithm 29448 sets directHash, which lets one provider-level
            // check settle the question.
            if (SBConstants.__Global.IsMACAlgorithm(algNorm))
            {
                hmac = true;
                directHash = algNorm == 29448;
                algNorm = SBConstants.__Global.GetHashAlgorithmByHMACAlgorithm(algNorm);
            }
            else
            {
                hmac = false;
                directHash = false;
            }
            // Symmetric algorithms are accepted only with mode 0, 1 or 2. Other modes give false
            // without scanning the providers.
            if
            (
                SBConstants.__Global.IsSymmetricKeyAlgorithm(algNorm) && !((Mode == 0) || (Mode == 1) || (Mode == 2))
            )
                return result;
            // For algorithm 28706, any provider that lists some symmetric algorithm counts as
            // support.
            bool rsaKeyxSupported = algNorm == 28706;
            for(int prov = 0, stop = FProviderInfos.Count - 1; prov <= stop; prov++)
            {
                TElWin32ProviderInfo provInfo = (TElWin32ProviderInfo)(FProviderInfos[prov]);
                // In FIPS mode, providers not marked FIPS-compliant are skipped entirely.
                if (opt.FFIPSMode && !provInfo.FFIPSCompliant)
                    continue;
                // Direct-hash MAC request: it is enough that the provider supports algorithm
                // 29448. The per-algorithm list is not searched.
                if (hmac && directHash && provInfo.IsAlgorithmSupported(29448, 0, 0, opt.FFIPSMode))
                {
                    result = true;
                    break;
                }
                for(int i = 0, stop1 = provInfo.FSupportedAlgorithms.Count - 1; i <= stop1; i++)
                {
                    TElWin32AlgorithmInfo algInfo = (TElWin32AlgorithmInfo)(provInfo.FSupportedAlgorithms[i]);
                    // An entry matches when its algorithm equals the normalised one. For a MAC,
                    // the provider must also support 29448, and in FIPS mode the entry itself must
                    // be FIPS-compliant.
                    if
                    (
                        algInfo.FAlgorithm == algNorm &&
                        (!hmac || (provInfo.IsAlgorithmSupported(29448, 0, 0, opt.FFIPSMode))) &&
                        (opt.FFIPSMode ? algInfo.FFIPSCompliant : true)
                    )
                    {
                        result = true;
                        break;
                    }
                    // This shortcut ignores FIPS compliance of the entry. It still needs the
                    // provider to have passed the provider-level FIPS filter.
                    if (rsaKeyxSupported && SBConstants.__Global.IsSymmetricKeyAlgorithm(algInfo.FAlgorithm))
                    {
                        result = true;
                        break;
                    }
                }

                if (result)
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts the OID to an algorithm constant and uses the integer overload. AlgParams does
        /// not affect the answer.
        /// </summary>
        [SecuritySafeCritical]
        public override bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
        {
            return IsAlgorithmSupported(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode);
        }

        /// <summary>
        /// Checks whether some provider can perform an operation. A found operation is accepted
        /// only if the key is null, a TElWin32CryptoKey, or the algorithm is a MAC.
        /// </summary>
        [SecuritySafeCritical]
        public override bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
        {
            #pragma warning disable 618,612
            TElWin32CryptoProviderOptions opt = ((TElWin32CryptoProviderOptions)(FOptions));
            #pragma warning restore 618,612
            // Same option gates as IsAlgorithmSupported, plus one more: public-key operations 1, 5
            // and 6 need FUseForNonPrivateOperations to be on.
            if
            (
                SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && !opt.FUseForSymmetricKeyOperations ||
                (SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)) && !opt.FUseForHashingOperations ||
                SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && !opt.FUseForPublicKeyOperations ||
                SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) &&
                (Operation == 1 || Operation == 5 || Operation == 6) &&
                !opt.FUseForNonPrivateOperations
            )
            {
                return false;
            }
            bool result = false;
            for(int prov = 0, stop = FProviderInfos.Count - 1; prov <= stop; prov++)
            {
                if (opt.FFIPSMode && !((TElWin32ProviderInfo)(FProviderInfos[prov])).FFIPSCompliant)
                {
                    continue;
                }

                // Operation 11 is checked as operation 0 and returns true at once, so it skips the
                // key-type test at the end.
                if (Operation == 11)
                {
                    if (((TElWin32ProviderInfo)(FProviderInfos[prov])).IsAlgorithmSupported(Algorithm, Mode, 0, opt.FFIPSMode))
                    {
                        return true;
                    }
                }
                else
                    if (((TElWin32ProviderInfo)(FProviderInfos[prov])).IsAlgorithmSupported(Algorithm, Mode, Operation, opt.FFIPSMode))
                    {
                        result = true;
                        break;
                    }
            }

            // Keys from other providers are refused except for MAC algorithms.
            return result &&
                (
                    (!(Key != null && (!((Key) is TElWin32CryptoKey)))) ||
                    (SBConstants.__Global.IsMACAlgorithm(Algorithm))
                );
        }

        /// <summary>
        /// Converts the OID and uses the integer overload. Mode 0 is passed there whatever Mode was
        /// given.
        /// </summary>
        [SecuritySafeCritical]
        public override bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
        {
            return IsOperationSupported(Operation, SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), 0, Key, Params);
        }

        /// <summary>
        /// Answers default key size, block size and digest size from the first provider description
        /// that knows the algorithm. A supported algorithm with any other property ID gives an
        /// empty buffer. Unsupported algorithms are passed to the manager.
        /// </summary>
        [SecuritySafeCritical]
        public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
        {
            byte[] result;
            if (IsAlgorithmSupported(Algorithm, Mode))
            {
                result = SBUtils.__Global.EmptyArray();
                if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE))
                {
                    for(int prov = 0, stop = FProviderInfos.Count - 1; prov <= stop; prov++)
                    {
                        // GetAlgorithmInfo is called with Operation 0 and with FIPS filtering off,
                        // so the first description that lists the algorithm answers.
                        TElWin32AlgorithmInfo alg = ((TElWin32ProviderInfo)(FProviderInfos[prov])).GetAlgorithmInfo(Algorithm, Mode, 0, false, 0);
                        if (alg != null)
                        {
                            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
                                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(alg.FDefaultKeySize);
                            else
                                if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
                                    result = SBCryptoProvUtils.__Global.GetBufferFromInteger(alg.FDefaultBlockSize);
                                else
                                    if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE))
                                        result = SBCryptoProvUtils.__Global.GetBufferFromInteger(alg.FBits);
                            // Stops at the first description that has the algorithm, so the order
                            // of FProviderInfos decides the answer.
                            break;
                        }

                    }

                }

            }
            else
                result = ReturnCryptoProviderManager().GetAlgorithmProperty(Algorithm, Mode, PropID);
            return result;
        }

        /// <summary>
        /// OID form of GetAlgorithmProperty. It answers only default key size and block size; other
        /// property IDs give an empty buffer when the algorithm is supported.
        /// </summary>
        [SecuritySafeCritical]
        public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
        {
            byte[] result;
            if (IsAlgorithmSupported(AlgOID, AlgParams, Mode))
            {
                result = SBUtils.__Global.EmptyArray();
                if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
                {
                    // The constant is looked up with false as the second argument here, while
                    // IsAlgorithmSupported looks up the same OID with true.
                    int alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
                    for(int prov = 0, stop = FProviderInfos.Count - 1; prov <= stop; prov++)
                    {
                        TElWin32AlgorithmInfo algInfo = ((TElWin32ProviderInfo)(FProviderInfos[prov])).GetAlgorithmInfo(alg, Mode, 0, false, 0);
                        if (algInfo != null)
                        {
                            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
                                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(algInfo.FDefaultKeySize);
                            else
                                if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
                                    result = SBCryptoProvUtils.__Global.GetBufferFromInteger(algInfo.FDefaultBlockSize);
                            break;
                        }

                    }

                }

            }
            else
                result = ReturnCryptoProviderManager().GetAlgorithmProperty(AlgOID, AlgParams, Mode, PropID);
            return result;
        }

        /// <summary>
        /// Gives class 3 for anything this provider supports in mode 0. Anything else is answered
        /// by the manager.
        /// </summary>
        [SecuritySafeCritical]
        public override int GetAlgorithmClass(int Algorithm)
        {
            int result;
            if (IsAlgorithmSupported(Algorithm, 0))
                result = 3;
            else
                result = ReturnCryptoProviderManager().GetAlgorithmClass(Algorithm);
            return result;
        }

        /// <summary>
        /// Same rule for an OID: class 3 when supported here, otherwise the manager's answer.
        /// </summary>
        [SecuritySafeCritical]
        public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
        {
            int result;
            if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
                result = 3;
            else
                result = ReturnCryptoProviderManager().GetAlgorithmClass(AlgOID, AlgParams);
            return result;
        }

        /// <summary>
        /// Creates the shared instance on the first call and registers it as a global object. Later
        /// calls return that same object.
        /// </summary>
        [SecuritySafeCritical]
        public override TElCustomCryptoProvider GetDefaultInstance()
        {
            if (__Global.Win32CryptoProv == null)
            {
                __Global.Win32CryptoProv = new TElWin32CryptoProvider();
                SBUtils.__Global.RegisterGlobalObject(__Global.Win32CryptoProv);
            }

            return __Global.Win32CryptoProv;
        }

        /// <summary>
        /// Creates an empty Win32 key for a supported algorithm and mode, and raises an
        /// unsupported-algorithm error otherwise. The key is added to FKeys only when StoreKeys is
        /// on, so ReleaseKey is still needed to dispose it.
        /// </summary>
        [SecuritySafeCritical]
        public override TElCustomCryptoKey CreateKey(int Algorithm, int Mode, TElCPParameters Params = null)
        {
            TElCustomCryptoKey result;
            if (IsAlgorithmSupported(Algorithm, Mode))
            {
                result = new TElWin32CryptoKey(this);
                ((TElWin32CryptoKey)(result)).FAlgorithm = Algorithm;
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FKeys.Add(result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }

            }
            else
                throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
            return result;
        }

        /// <summary>
        /// OID form of CreateKey. Support is checked in mode 0, and the error text holds the OID.
        /// </summary>
        [SecuritySafeCritical]
        public override TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, TElCPParameters Params = null)
        {
            TElCustomCryptoKey result;
            if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
            {
                result = new TElWin32CryptoKey(this);
                ((TElWin32CryptoKey)(result)).FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FKeys.Add(result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }

            }
            else
                throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
            return result;
        }

        /// <summary>
        /// Only keys this provider owns can be cloned here. The clone is tracked like a new key.
        /// </summary>
        [SecuritySafeCritical]
        public override TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key)
        {
            if (!OwnsObject(Key))
                throw new EElWin32CryptoProviderError(88070, "Invalid key material");
            TElCustomCryptoKey result = Key.Clone(null);
            if (FOptions.StoreKeys)
            {
                FLock.WaitToWrite();
                try
                {
                    // Checked before adding so the same object is never listed twice.
                    if (FKeys.IndexOf(result) < 0)
                        FKeys.Add(result);
                }
                finally
                {
                    FLock.Done();
                }
            }

            return result;
        }

        /// <summary>
        /// Keys this provider doesn't own are left untouched, including their reference. Owned keys
        /// are removed from FKeys under the lock, then disposed, freed and set to null outside it.
        /// </summary>
        [SecuritySafeCritical]
        public override void ReleaseKey(ref TElCustomCryptoKey Key)
        {
            if (OwnsObject(Key))
            {
                FLock.WaitToWrite();
                int idx;
                try
                {
                    idx = FKeys.IndexOf(Key);
                    if (idx >= 0)
                        FKeys.RemoveAt(idx);
                }
                finally
                {
                    FLock.Done();
                }
                // Only Win32 keys carry the extra security-critical part, so other owned keys are
                // just freed.
                if (((Key) is TElWin32CryptoKey))
                    ((TElWin32CryptoKey)(Key)).SecurityCriticalDispose();
                Object tempObject;
                tempObject = Key; SBUtils.__Global.FreeAndNil(ref tempObject); Key = (TElCustomCryptoKey)tempObject;
            }

        }

        /// <summary>
        /// Keys can't be deleted through this provider; every call raises an error.
        /// </summary>
        [SecuritySafeCritical]
        public override void DeleteKey(ref TElCustomCryptoKey Key)
        {
            throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }

        /// <summary>
        /// Converts the OID to an algorithm constant and passes everything to the integer overload.
        /// </summary>
        [SecuritySafeCritical]
        public override TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            return EncryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode, Key, Params, ProgressFunc, ProgressData);
        }

        /// <summary>
        /// Starts a detached signing context. Unsupported requests and non-detached ones raise
        /// errors. The new context is tracked in FContexts when StoreKeys is set.
        /// </summary>
        [SecuritySafeCritical]
        public override TElCustomCryptoContext SignInit(int Algorithm, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            TElCustomCryptoContext result;
            if (IsOperationSupported(4, Algorithm, 0, Key, Params))
            {
                // Only the detached mode exists in this provider, and the contexts it creates are
                // always marked ccoSignDetached.
                if (!Detached)
                    throw new EElWin32CryptoProviderError(88066, "Feature not available");
                result = new TElWin32CryptoContext(Algorithm, 0, Key, TSBWin32CryptoContextOperation.ccoSignDetached, this, Params);
                // Context tracking follows the StoreKeys option as well, since there is no
                // separate option for contexts.
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FContexts.Add(result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }

            }
            else
                throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
            return result;
        }

        /// <summary>
        /// OID form of SignInit, with the same detached-only rule and tracking.
        /// </summary>
        [SecuritySafeCritical]
        public override TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            TElCustomCryptoContext result;
            if (IsOperationSupported(4, AlgOID, AlgParams, 0, Key, Params))
            {
                if (!Detached)
                    throw new EElWin32CryptoProviderError(88066, "Feature not available");
                result = new TElWin32CryptoContext(AlgOID, AlgParams, 0, Key, TSBWin32CryptoContextOperation.ccoSignDetached, this, Params);
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FContexts.Add(result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }

            }
            else
                throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
            return result;
        }

        /// <summary>
        /// Converts the OID and uses the integer VerifyInit.
        /// </summary>
        [SecuritySafeCritical]
        public override TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            return VerifyInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Key, SigBuffer, SigStartIndex, SigSize, Params, ProgressFunc, ProgressData);
        }

        /// <summary>
        /// Feeds data into a detached sign context and never produces output. A null OutBuffer is a
        /// size probe and gets OutSize 1. Otherwise OutSize is 0 and the data is either spooled or
        /// hashed.
        /// </summary>
        [SecuritySafeCritical]
        public override void SignUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            if (!((Context) is TElWin32CryptoContext))
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            if (((TElWin32CryptoContext)(Context)).FOperation == TSBWin32CryptoContextOperation.ccoSignDetached)
                if (OutBuffer != null)
                {
                    TElWin32CryptoContext winCtx = (TElWin32CryptoContext)(Context);
                    // When the input is already a hash, pieces are appended to FSpool. For
                    // example, a 20-byte spool plus a 12-byte call grows to 32 bytes at offsets
                    // 0–31.
                    if (winCtx.FInputIsHash)
                    {
                        // A spool that has never been allocated counts as length 0.
                        int sz = ((winCtx.FSpool == null) ? 0 : ((System.Array)winCtx.FSpool).Length);
                        SBUtils.__Global.SetLength(ref winCtx.FSpool, sz + InSize);
                        SBUtils.__Global.SBMove(InBuffer, InStartIndex, winCtx.FSpool, sz, InSize);
                        OutSize = 0;
                    }
                    else
                    {
                        // Otherwise the bytes go to the context's hash context, whose own provider
                        // does the hashing.
                        winCtx.FHashContext.CryptoProvider.HashUpdate(winCtx.FHashContext, InBuffer, InStartIndex, InSize, Params, null, null);
                        OutSize = 0;
                    }

                }
                else
                    OutSize = 1;
        }

        /// <summary>
        /// Same spool-or-hash feeding as SignUpdate, used for verification contexts, which are also
        /// marked ccoSignDetached.
        /// </summary>
        [SecuritySafeCritical]
        public override void VerifyUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            if (!((Context) is TElWin32CryptoContext))
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            if (((TElWin32CryptoContext)(Context)).FOperation == TSBWin32CryptoContextOperation.ccoSignDetached)
                if (OutBuffer != null)
                {
                    TElWin32CryptoContext winCtx = (TElWin32CryptoContext)(Context);
                    if (winCtx.FInputIsHash)
                    {
                        int sz = ((winCtx.FSpool == null) ? 0 : ((System.Array)winCtx.FSpool).Length);
                        SBUtils.__Global.SetLength(ref winCtx.FSpool, sz + InSize);
                        SBUtils.__Global.SBMove(InBuffer, InStartIndex, winCtx.FSpool, sz, InSize);
                        OutSize = 0;
                    }
                    else
                    {
                        winCtx.FHashContext.CryptoProvider.HashUpdate(winCtx.FHashContext, InBuffer, InStartIndex, InSize, Params, null, null);
                        OutSize = 0;
                    }

                }
                else
                    OutSize = 1;
        }

        /// <summary>
        /// Produces the detached signature. FSignSource is built once, from the spool or from the
        /// final hash, and then SignPKI runs. A null Buffer only reports the needed size.
        /// </summary>
        [SecuritySafeCritical]
        public override void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            byte[] hashBytes = null;
            if (!((Context) is TElWin32CryptoContext))
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            if (((TElWin32CryptoContext)(Context)).FOperation == TSBWin32CryptoContextOperation.ccoSignDetached)
            {
                TElWin32CryptoContext winCtx = (TElWin32CryptoContext)(Context);
                // The source is built only while it is still empty, so a size probe followed by
                // the real call reuses it and doesn't ask a released hash context twice.
                if (((winCtx.FSignSource == null) ? 0 : ((System.Array)winCtx.FSignSource).Length) == 0)
                {
                    if (winCtx.FInputIsHash)
                        winCtx.FSignSource = SBUtils.__Global.CloneArray(winCtx.FSpool);
                    else
                    {
                        if (winCtx.FHashContext != null)
                        {
                            hashBytes = winCtx.FHashContext.CryptoProvider.HashFinal(winCtx.FHashContext, null, null, null);
                            // After the final hash is read, the hash context is released and
                            // FHashContext is cleared by the ref call.
                            if (winCtx.FHashContext.CryptoProvider != null)
                                winCtx.FHashContext.CryptoProvider.ReleaseCryptoContext(ref winCtx.FHashContext);
                        }
                        else
                            hashBytes = SBUtils.__Global.EmptyArray();
                        winCtx.FSignSource = SBUtils.__Global.CloneArray(hashBytes);
                    }

                }

                int destSize;
                // In native mode SignPKI is run with a destination size of 0 to learn the size.
                // Otherwise the fixed maximum is used, plus 16 for algorithm 29698, as in
                // TrySignHash.
                if (FNativeSizeCalculation)
                {
                    destSize = 0;
                    SignPKI(winCtx, winCtx.FSignSource, 0, ((winCtx.FSignSource == null) ? 0 : ((System.Array)winCtx.FSignSource).Length), ref hashBytes, 0, ref destSize);
                }
                else
                {
                    destSize = __Global.SB_MAX_OPRESULT_SIZE;
                    if (Context.Algorithm == 29698)
                        destSize = destSize + 16;
                }

                // A null Buffer asks only for the size, and the reply is never 0. This keeps it
                // apart from a finished call that produced nothing.
                if (Buffer == null)
                {
                    Size = destSize;
                    if (Size == 0)
                        Size = 1;
                }
                else
                    if (Size < destSize)
                        throw new EElWin32CryptoProviderError(88080, "Buffer too small");
                    else
                    {
                        // Size now holds the caller's space. SignPKI replaces it with the bytes
                        // actually written.
                        bool signRes = SignPKI(winCtx, winCtx.FSignSource, 0, ((winCtx.FSignSource == null) ? 0 : ((System.Array)winCtx.FSignSource).Length), ref Buffer, StartIndex, ref Size);
                        // The error built from FLastSigningError and FLastSigningErrorCode reports
                        // the details of the most recent native signing failure.
                        if (!signRes)
                            throw new EElWin32CryptoProviderError(88113, (int)(FLastSigningErrorCode), "Signing failed: {0}", FLastSigningError);
                    }

            }

        }

        /// <summary>
        /// Verifies once and caches the result in the context. Further calls return
        /// FOperationResult without running VerifyPKI again. Contexts not marked ccoSignDetached
        /// get 3.
        /// </summary>
        [SecuritySafeCritical]
        public override int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            if (!((Context) is TElWin32CryptoContext))
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            int result;
            if (((TElWin32CryptoContext)(Context)).FOperation == TSBWin32CryptoContextOperation.ccoSignDetached)
            {
                TElWin32CryptoContext winCtx = (TElWin32CryptoContext)(Context);
                if (winCtx.FOperationDone)
                    result = winCtx.FOperationResult;
                else
                {
                    // The sign source is built the same way as in SignFinal: it comes from the
                    // spool or the finished hash, and is made only when still empty.
                    if (((winCtx.FSignSource == null) ? 0 : ((System.Array)winCtx.FSignSource).Length) == 0)
                    {
                        if (winCtx.FInputIsHash)
                            winCtx.FSignSource = SBUtils.__Global.CloneArray(winCtx.FSpool);
                        else
                        {
                            byte[] Hash;
                            if (winCtx.FHashContext != null)
                            {
                                Hash = SBUtils.__Global.CloneArray(winCtx.FHashContext.CryptoProvider.HashFinal(winCtx.FHashContext, null, null, null));
                                if (winCtx.FHashContext.CryptoProvider != null)
                                    winCtx.FHashContext.CryptoProvider.ReleaseCryptoContext(ref winCtx.FHashContext);
                            }
                            else
                                Hash = SBUtils.__Global.EmptyArray();
                            winCtx.FSignSource = SBUtils.__Global.CloneArray(Hash);
                        }

                    }

                    // The verification compares the sign source with the signature kept in the
                    // context. Buffer is not read.
                    int Res = VerifyPKI(winCtx, winCtx.FSignSource, winCtx.FSignature);
                    winCtx.FOperationResult = Res;
                    winCtx.FOperationDone = true;
                    result = Res;
                }

            }
            else
                result = 3;
            return result;
        }

        /// <summary>
        /// Only hash OIDs are accepted. A lookup result of 32767 raises an unsupported-algorithm
        /// error, and any other result goes to the integer HashInit.
        /// </summary>
        [SecuritySafeCritical]
        public override TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            int Algorithm = SBConstants.__Global.GetHashAlgorithmByOID(AlgOID);
            if (Algorithm == 32767)
                throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
            return HashInit(Algorithm, Key, Params, ProgressFunc, ProgressData);
        }

        /// <summary>
        /// Accepts only Win32 contexts whose CryptoProvider is this instance. The context is
        /// removed from FContexts under the lock, then disposed and set to null outside it.
        /// </summary>
        [SecuritySafeCritical]
        public override void ReleaseCryptoContext(ref TElCustomCryptoContext Context)
        {
            if (
                !((Context) is TElWin32CryptoContext) ||
                (!(((TElWin32CryptoContext)(Context)).CryptoProvider == this)))
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            // A context that isn't tracked, for example one made while StoreKeys was off, is just
            // not found here and is still disposed.
            FLock.WaitToWrite();
            int Idx;
            try
            {
                Idx = FContexts.IndexOf(Context);
                if (Idx >= 0)
                    FContexts.RemoveAt(Idx);
            }
            finally
            {
                FLock.Done();
            }
            ((TElWin32CryptoContext)(Context)).SecurityCriticalDispose();
            Object tempObject;
            tempObject = Context; SBUtils.__Global.FreeAndNil(ref tempObject); Context = (TElCustomCryptoContext)tempObject;
        }

        public override TElCustomCryptoObject CreateObject(TElCPParameters Params = null)
        {
            TElCustomCryptoObject result = default(TElCustomCryptoObject); return result;
        }

        public override TElCustomCryptoObject CloneObject(TElCustomCryptoObject Obj)
        {
            TElCustomCryptoObject result = default(TElCustomCryptoObject); return result;
        }

        public override void ReleaseObject(ref TElCustomCryptoObject Obj)
        {
        }

        public override void DeleteObject(ref TElCustomCryptoObject Obj)
        {
        }

        /// <summary>
        /// This provider has no key containers. Creating, releasing and deleting one all raise a
        /// feature-not-available error.
        /// </summary>
        [SecuritySafeCritical]
        public override TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
        {
            throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }

        [SecuritySafeCritical]
        public override TElCustomCryptoKeyContainer OpenKeyContainer(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
        {
            return null;
        }

        [SecuritySafeCritical]
        public override void ReleaseKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer)
        {
            throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }

        [SecuritySafeCritical]
        public override void DeleteKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer)
        {
            throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }

        public override int ListKeyContainers(SBStringList.TElStringList IDList, TElCPParameters Params = null)
        {
            return 0;
        }

        public override int ListKeyContainers(SBStringList.TElStringList IDList, int StartIndex, int MaxCount, TElCPParameters Params = null)
        {
            return 0;
        }

        /// <summary>
        /// This provider generates no random data. Each of the four random-number members raises an
        /// unsupported-operation error.
        /// </summary>
        [SecuritySafeCritical]
        public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, TElCPParameters Params = null)
        {
            throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
        }

        [SecuritySafeCritical]
        public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize)
        {
            throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
        }

        [SecuritySafeCritical]
        public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size)
        {
            throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
        }

        [SecuritySafeCritical]
        public override int RandomGenerate(int MaxValue)
        {
            throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
        }

        /// <summary>
        /// The window-handle property is read from FWindowHandle as an integer buffer. Every other
        /// property ID is answered by the base class.
        /// </summary>
        [SecuritySafeCritical]
        public override byte[] GetProviderProp(byte[] PropID, byte[] Default = null)
        {
            byte[] result;
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_WINDOW_HANDLE))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)(FWindowHandle));
            else
                result = base.GetProviderProp(PropID, Default);
            return result;
        }

        /// <summary>
        /// A value for the window-handle property is not forwarded to the base class. All other
        /// properties are stored there.
        /// </summary>
        [SecuritySafeCritical]
        public override void SetProviderProp(byte[] PropID, byte[] Value)
        {
            if (!SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_WINDOW_HANDLE))
                base.SetProviderProp(PropID, Value);
        }

        #endregion


        #region Свойства

        /// <summary>
        /// Exposes FTryEnhancedCryptoProvider, which Init sets to true.
        /// </summary>
        public bool TryEnhancedCryptoProvider
        {
            get
            {
                return FTryEnhancedCryptoProvider;
            }

            set
            {
                FTryEnhancedCryptoProvider = value;
            }

        }

        /// <summary>
        /// Chooses between asking CryptSignHash and SignPKI for the exact signature size, and
        /// assuming the fixed maximum. This affects what a size probe to SignFinal reports.
        /// </summary>
        public bool NativeSizeCalculation
        {
            get
            {
                return FNativeSizeCalculation;
            }

            set
            {
                FNativeSizeCalculation = value;
            }

        }

        #endregion


        #region Конструкторы и деструкторы

        /// <summary>
        /// Returns the shared descriptor, so every instance reports the same MetaClass.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoProvider.MetaClass GetMetaClass()
        {
            return TElWin32CryptoProvider.MetaClass.fInstance;
        }

        /// <summary>
        /// Leaves setup to the base class. The collections and the lock used by this class are
        /// created in Init.
        /// </summary>
        public TElWin32CryptoProvider()
        {
        }

        /// <summary>
        /// Hands the options to the base class. Init still creates the collections, the lock and
        /// the provider list.
        /// </summary>
        public TElWin32CryptoProvider(SBCryptoProv.TElCustomCryptoProviderOptions Options)
            : base(Options)
        {
        }

        #endregion
    }

}
