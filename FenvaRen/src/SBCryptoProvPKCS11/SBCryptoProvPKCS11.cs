/*
 * Adapts a PKCS#11 module, loaded from a library path, to the generic crypto-provider interface.
 * It creates key, object and container wrappers and opens init/update/final contexts for
 * encryption, decryption, hashing, MACs, signing and verification, then forwards each token step
 * to the module's C_ functions on the session stored in the context or key. Symmetric, digest and
 * MAC data are streamed to the token chunk by chunk. Public-key encryption, decryption, signing
 * and verification collect their input in the context's spool and act on it only at the final
 * step. Keys, objects and contexts are kept in lists under FLock when StoreKeys is on, and opened
 * containers are always kept there. EnterCS/LeaveCS serialize module calls through FTokenLock only
 * when the ThreadSafe option is set.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SBCryptoProvPKCS11 {

[System.Runtime.InteropServices.ComVisible(true)]
public partial class TElPKCS11CryptoProvider : SBCryptoProv.TElExternalCryptoProvider
{
/// <summary>
/// Keys created or cloned by this provider while StoreKeys is on. ReleaseKey and DeleteKey remove
/// entries, and Deinit empties and frees the list.
/// </summary>
private ArrayList FKeys;
/// <summary>
/// Opened key containers. Every successful OpenKeyContainer adds one whatever StoreKeys says.
/// ClearContainers closes each entry before it empties the list.
/// </summary>
private ArrayList FContainers;
/// <summary>
/// Contexts started here while StoreKeys is on. ReleaseCryptoContext removes an entry before it
/// frees the context.
/// </summary>
private ArrayList FContexts;
/// <summary>
/// Crypto objects created or cloned here while StoreKeys is on, mirroring FKeys for
/// TElPKCS11CryptoObject wrappers.
/// </summary>
private ArrayList FObjects;
/// <summary>
/// Writer lock taken around every change to the four lists above. Deinit frees it only after the
/// Clear* helpers, which still need it, have run.
/// </summary>
private SBSharedResource.TElSharedResource FLock;
/// <summary>
/// Lock that serializes calls into the module. EnterCS and LeaveCS take and release it only while
/// the ThreadSafe option is set.
/// </summary>
private SBSharedResource.TElSharedResource FTokenLock;
/// <summary>
/// Path of the PKCS#11 library. SetProviderProp changes it and reloads the driver, Clone copies it,
/// and GetProviderProp returns it as UTF-8.
/// </summary>
private string FDLLPath;
/// <summary>
/// Loaded module. Null means no driver is loaded, and CheckDriverAvailability turns that into an
/// error. Init sets it to null and Deinit unloads it.
/// </summary>
protected internal SBPKCS11Base.TElPKCS11Module FModule;
/// <summary>
/// Provider-level session, 0 after Init. It is copied into each new key and object, and it is used
/// for the support checks, random generation, session acquire/release and the per-operation login.
/// </summary>
protected internal uint FSessionHandle;
/// <summary>
/// Backing delegate for the OnAttributesPrepared event. The add and remove accessors at the end of
/// the class combine handlers into it and remove them from it.
/// </summary>
protected internal TSBPKCS11CryptoProviderAttributesPreparedEvent FOnAttributesPrepared;

/// <summary>
/// Empties only the list of references. The keys themselves are neither dropped nor freed here. The
/// finally block releases FLock even if Clear throws.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]private void ClearKeys()
        {
			FLock.WaitToWrite();
            try
            {
				FKeys.Clear();
            }
            finally
            {
            	FLock.Done();
            } /* try-finally */
        }
/// <summary>
/// Builds the parameter set that describes an OAEP decryption for another provider. It carries the
/// context's hash algorithm OID, its hash-function OID, its input-is-hash flag and the OAEP scheme
/// marker, so provider selection and the actual Decrypt see the same settings.
/// </summary>
private void AddOAEPParams(SBCryptoProv.TElCPParameters Pars, TElPKCS11CryptoContext TokenCtx)
        {
            Pars.Add((byte[])( SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            Pars.Add((byte[])( SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM), SBConstants.__Global.GetOIDByAlgorithm(TokenCtx.FHashAlgorithm), 0);
            Pars.Add((byte[])( SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX), SBCryptoProvUtils.__Global.GetBufferFromBool(TokenCtx.FInputIsHash), 0);
            Pars.Add((byte[])( SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID), TokenCtx.FHashFuncOID, 0);
            Pars.Add((byte[])( SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME), (byte[])(__Global.SB_ALGSCHEME_OAEP), 0);
        }
/// <summary>
/// PSS counterpart of AddOAEPParams. The input is always marked as already hashed, because
/// SignPKIPSS receives the prepared signing source and not raw data.
/// </summary>
private void AddPSSParams(SBCryptoProv.TElCPParameters Pars, TElPKCS11CryptoContext TokenCtx)
        {
            Pars.Add((byte[])( SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            Pars.Add((byte[])( SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM), SBConstants.__Global.GetOIDByAlgorithm(TokenCtx.FHashAlgorithm), 0);
            Pars.Add((byte[])( SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            Pars.Add((byte[])( SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID), TokenCtx.FHashFuncOID, 0);
            Pars.Add((byte[])( SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME), (byte[])(__Global.SB_ALGSCHEME_PSS), 0);
        }
/// <summary>
/// Closes every container with null parameters and then empties the list, all under the write lock.
/// With an empty list the loop body never runs. With three entries, stop becomes 2 and then 3, so i
/// visits 0, 1 and 2.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]private void ClearContainers()
        {
			FLock.WaitToWrite();
            try
            {
				int i, stop;
				// stop starts at Count-1 and is raised by one before the loop, so do/while exits
				// when i reaches Count. The i <= stop guard skips the loop when Count is 0.
				stop = FContainers.Count - (int)( 1);
				i = (int)( 0);
				if (i <= stop) {
					stop++;
					do {
						(FContainers[i] as TElPKCS11CryptoKeyContainer).Close((SBCryptoProv.TElCPParameters)null);
						i++;
					} while (!(i == stop));
				} /* for */
				FContainers.Clear();
            }
            finally
            {
            	FLock.Done();
            } /* try-finally */
        }

/// <summary>
/// Forgets the tracked contexts without freeing them. The write lock keeps this from racing with
/// registration in the Init methods.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]private void ClearContexts()
        {
			FLock.WaitToWrite();
            try
            {
				FContexts.Clear();
            }
            finally
            {
            	FLock.Done();
            } /* try-finally */
        }

/// <summary>
/// Forgets the tracked crypto objects without dropping or freeing them, under the same write lock
/// as the other lists.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]private void ClearObjects()
        {
			FLock.WaitToWrite();
            try
            {
				FObjects.Clear();
            }
            finally
            {
            	FLock.Done();
            } /* try-finally */
        }

/// <summary>
/// Raw RSA decryption on the token with the CKM_RSA_PKCS mechanism. Contexts flagged for OAEP go to
/// DecryptPKIOAEP instead. A too-small OutSize or a null OutBuffer is answered as a size query: the
/// required length is written back and false is returned without any token call.
/// </summary>
[System.Security.SecurityCriticalAttribute()]private bool DecryptPKI(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            bool Result = false;
            byte[] buf = null;
			// Throws when no module is loaded, before any context or buffer is examined.
			CheckDriverAvailability();
            // Rejects contexts that are not PKCS#11 contexts, because the token fields used below
            // exist only on TElPKCS11CryptoContext.
            if (!((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext)) {
                throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            }
            TElPKCS11CryptoContext TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;

            // OAEP dispatch comes before the size check because the OAEP path does its own size
            // check with a different formula.
            if (TokenCtx.FUseOAEP) {
                Result = DecryptPKIOAEP(Context, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
                return Result;
            }
            Result = false;
            // Required output is the modulus length in bytes, ((Bits-1)>>3)+1. For 2048 bits that
            // is 255+1 = 256, and for 1025 bits it is 128+1 = 129. A smaller OutSize is
            // overwritten with that value.
            if (OutSize < ((TokenCtx.FKey.Bits - 1) >> 3) + 1) {
                OutSize = ((TokenCtx.FKey.Bits - 1) >> 3) + 1;
                return Result;
            }
            // The mechanism structure is laid out with the module's alignment, pointer size and
            // long size, so the native library reads its fields at the offsets it expects.
            SBPKCS11Common.SB_CK_MECHANISM Mechanism = new SBPKCS11Common.SB_CK_MECHANISM(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
            try {
                int HashLength;
                // Only RSA is accepted. Any other context algorithm throws before the token is
                // touched, and the finally block below still frees the mechanism.
                if (TokenCtx.Algorithm == (int) ( SBConstants.__Global.SB_ALGORITHM_CNT_RSA)) {
                    Mechanism.mechanism = SBPKCS11Defs.__Global.CKM_RSA_PKCS;
                    Mechanism.pParameter = SBDynStruct.__Global.NullPtr();
                    Mechanism.ulParameterLen = 0;
                    // The required output length here is taken from the input size, not from the
                    // key. The second check compares it with OutSize.
                    HashLength = Size;
                } else {
                    throw new EElPKCS11CryptoProviderError(88073, "Certificate algorithm ({0}) does not support encryption", TokenCtx.Algorithm);
                }
                // A null OutBuffer is also treated as a size query. OutSize receives HashLength
                // and false is returned without opening a token operation.
                if ((HashLength > OutSize) || (OutBuffer == null)) {
                    OutSize = HashLength;
                    Result = false;
                } else {
                    // C_DecryptInit, the optional login and C_Decrypt run under one EnterCS, so
                    // another thread cannot start a different operation on the same session
                    // between them when ThreadSafe is on.
                    EnterCS();
                    try {
                        IntPtr ptr = Mechanism.GetPointer();
                        // Starts the decryption on the key's own session with the key's object
                        // handle. PKCS11CheckError raises on any non-success return, so nothing
                        // below runs after a failed init.
                        SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnDecryptInit), SBPKCS11Base.__Global.C_DecryptInit(FModule.HLib, (TokenCtx.FKey as TElPKCS11CryptoKey).FSessionHandle, ptr, (TokenCtx.FKey as TElPKCS11CryptoKey).FHandle));

						// Must follow C_DecryptInit: keys that demand authentication per operation
						// get the operation PIN for the operation just started.
						OptionallyAuthenticateOperation((TokenCtx.FKey as TElPKCS11CryptoKey).FHandle);

						int SrcLen;
                        // With NormalizeSourceLength on, the ciphertext is brought to the modulus
                        // length first. For a 256-byte modulus, a 255-byte input gets one leading
                        // zero, and a 258-byte input starting with two zero bytes loses them.
                        if ((((FOptions as TElPKCS11CryptoProviderOptions)) as TElPKCS11CryptoProviderOptions).NormalizeSourceLength) {
                            SrcLen = ((TokenCtx.FKey.Bits - 1) >> 3) + 1;
                            if (Size < SrcLen) {
                                SBUtils.__Global.SetLength(ref buf, SrcLen);
                                // The zero-fill count (SrcLen - Size) is cast to byte. Only the
                                // leading gap is cleared before the input is copied in behind it.
                                SBUtils.__Global.FillChar(buf, 0, (byte) (SrcLen - Size), 0);
                                SBUtils.__Global.SBMove(Buffer, StartIndex, buf, (SrcLen - Size), Size);
                            } else if (Size > SrcLen) {
                                int ZeroSkip = 0;
                                // Leading zeros are skipped only while the rest is still longer
                                // than the modulus. A non-zero leading byte stops trimming, so buf
                                // can stay longer than SrcLen.
                                while ((Buffer[StartIndex + ZeroSkip] == 0) && ((Size - ZeroSkip) > SrcLen) && (ZeroSkip < Size)) {
                                    ZeroSkip++;
                                }
                                SBUtils.__Global.SetLength(ref buf, Size - ZeroSkip);
                                SBUtils.__Global.SBMove(Buffer, StartIndex + ZeroSkip, buf, 0, Size - ZeroSkip);
                            } else {
                                buf = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
                            } /* if */
                        } else {
                            buf = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
                        } /* if */

						// l carries OutSize in as the output capacity and comes back as the number
						// of plaintext bytes the token wrote.
						uint l = (uint)(OutSize);
						// Both arrays are pinned so the addresses given to native code stay valid
						// during the call. The handles are freed in finally before the return code
						// is checked.
						GCHandle h1 = GCHandle.Alloc(buf, GCHandleType.Pinned);
						GCHandle h2 = GCHandle.Alloc(OutBuffer, GCHandleType.Pinned);

						uint rv;
						try
						{
							// Output goes to OutBuffer starting at OutStartIndex. The input length
							// is that of the prepared buf, which can differ from Size after
							// normalization.
							rv = SBPKCS11Base.__Global.C_Decrypt(FModule.HLib, (TokenCtx.FKey as TElPKCS11CryptoKey).FSessionHandle, Marshal.UnsafeAddrOfPinnedArrayElement(buf, 0), (uint)(buf != null ? buf.Length : 0), Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex), ref l);
						}
						finally
						{
							h1.Free();
							h2.Free();
						}
						
						// The return code is checked only after unpinning, so a failure still
						// releases both GC handles.
						SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnDecrypt), rv);

						// Reports the token's actual plaintext length, which is usually shorter
						// than the modulus-sized capacity.
						OutSize = (int)l;

						Result = true;
					} finally{
                        LeaveCS();
                    } /* try-finally */
                } /* if */
            } finally{
                // The mechanism is freed on every path, including the unsupported-algorithm throw.
                // FreeAndNil takes an object by ref, hence the round trip through o1.
                object o1 = Mechanism;
                SBUtils.__Global.FreeAndNil(ref o1);
                Mechanism = (SBPKCS11Common.SB_CK_MECHANISM)o1;
            } /* try-finally */
            return Result;
        }
/// <summary>
/// Decrypts OAEP in software: the key's secret is exported from the token, imported into a key of
/// the provider the manager picks for RSA decryption with these OAEP parameters, and that
/// provider's Decrypt writes OutBuffer and OutSize. The size check uses (Bits&gt;&gt;3)+1, so a
/// 2048-bit key asks for 257 bytes.
/// </summary>
[System.Security.SecurityCriticalAttribute()]private bool DecryptPKIOAEP(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            bool Result = false;
            byte[] buf = null;
            int HashLength;
            TElPKCS11CryptoContext TokenCtx;
            HashLength = ((((Context as TElPKCS11CryptoContext)).FKey.Bits) >> 3) + 1;
            if (OutSize < HashLength) {
                OutSize = HashLength;
                return Result;
            }

            TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;

            // The secret must leave the token for this path, so a non-exportable key throws before
            // any parameters or providers are created.
            if (!TokenCtx.FKey.IsExportable) {
                throw new EElPKCS11CryptoProviderError(88107, "Failed to export secret key");
            }
            SBCryptoProv.TElCPParameters ECPars = new SBCryptoProv.TElCPParameters();
            try {
                AddOAEPParams(ECPars, TokenCtx);

                // The provider is chosen with the token key and the OAEP parameters, so the
                // manager can pick one able to take that key and scheme.
                SBCryptoProv.TElCustomCryptoProvider ECProv1 = ReturnCryptoProviderManager().GetSuitableProvider((int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotDecrypt), (int) ( SBConstants.__Global.SB_ALGORITHM_CNT_RSA), (int) ( 0), TokenCtx.FKey, ECPars);
                // A fresh, empty RSA key on the chosen provider receives the exported secret. It
                // is released in the finally block whatever Decrypt does.
                SBCryptoProv.TElCustomCryptoKey Key1 = ECProv1.CreateKey((int) ( SBConstants.__Global.SB_ALGORITHM_CNT_RSA), (int) ( 0), ((SBCryptoProv.TElCPParameters)null));
                try {
                    int KeySize = 0;
                    // Two-call export: the first call with KeySize 0 reports the needed size, buf
                    // is sized to it, and the second call fills it.
                    TokenCtx.FKey.ExportSecret(ref buf, 0, ref KeySize, null);
                    SBUtils.__Global.SetLength(ref buf, KeySize);
                    TokenCtx.FKey.ExportSecret(ref buf, 0, ref KeySize, null);

                    // The imported secret is the only link between the token key and Key1, so Key1
                    // is dropped right after use.
                    Key1.ImportSecret(buf, 0, KeySize, null);

					// The same ECPars used for provider selection configure the decryption. Output
					// and size go straight to the caller's ref parameters.
					ECProv1.Decrypt((int) ( SBConstants.__Global.SB_ALGORITHM_CNT_RSA), (int)( 0), Key1, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize, ECPars, null, null);
                } finally{
					ECProv1.ReleaseKey(ref Key1);
				} /* try-finally */
            } finally{
                // The parameter set is freed after the key is released, even if export, import or
                // decryption threw.
                object o1 = ECPars;
                SBUtils.__Global.FreeAndNil(ref o1);
                ECPars = (SBCryptoProv.TElCPParameters)o1;
            } /* try-finally */
            return Result;
        }
/// <summary>
/// PSS signing done in software, with the same export/import pattern as DecryptPKIOAEP. The
/// prepared input is signed by the provider the manager picks for RSA signing with PSS parameters.
/// The size check also uses (Bits&gt;&gt;3)+1, for example 129 for a 1024-bit key.
/// </summary>
[System.Security.SecurityCriticalAttribute()]private bool SignPKIPSS(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            bool Result = false;
            byte[] buf = null;
            int HashLength;
            TElPKCS11CryptoContext TokenCtx;
            HashLength = ((((Context as TElPKCS11CryptoContext)).FKey.Bits) >> 3) + 1;
            if (OutSize < HashLength) {
                OutSize = HashLength;
                return Result;
            }

            TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;

            // Signing in software needs the raw key, so a non-exportable token key throws before
            // any provider is looked up.
            if (!TokenCtx.FKey.IsExportable) {
                throw new EElPKCS11CryptoProviderError(88107, "Failed to export secret key");
            }
            SBCryptoProv.TElCPParameters SignPars = new SBCryptoProv.TElCPParameters();
            try {
                AddPSSParams(SignPars, TokenCtx);

                SBCryptoProv.TElCustomCryptoProvider SignProv1 = ReturnCryptoProviderManager().GetSuitableProvider((int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotSign), (int) ( SBConstants.__Global.SB_ALGORITHM_CNT_RSA), (int) ( 0), TokenCtx.FKey, SignPars);
                SBCryptoProv.TElCustomCryptoKey Key1 = SignProv1.CreateKey((int) ( SBConstants.__Global.SB_ALGORITHM_CNT_RSA), (int) ( 0), ((SBCryptoProv.TElCPParameters)null));
                try {
                    int KeySize = 0;
                    // Same two-step export as in DecryptPKIOAEP: ask for the size, allocate,
                    // export again.
                    TokenCtx.FKey.ExportSecret(ref buf, 0, ref KeySize, null);
                    SBUtils.__Global.SetLength(ref buf, KeySize);
                    TokenCtx.FKey.ExportSecret(ref buf, 0, ref KeySize, null);

                    Key1.ImportSecret(buf, 0, KeySize, null);

					// The true argument asks the chosen provider for a detached signature. The
					// result lands directly in the caller's OutBuffer and OutSize.
					SignProv1.Sign((int)( SBConstants.__Global.SB_ALGORITHM_CNT_RSA), Key1, true, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize, SignPars, null, null);
                } finally{
					SignProv1.ReleaseKey(ref Key1);
				} /* try-finally */
            } finally{
                object o1 = SignPars;
                SBUtils.__Global.FreeAndNil(ref o1);
                SignPars = (SBCryptoProv.TElCPParameters)o1;
            } /* try-finally */
            return Result;
        }

/// <summary>
/// Starts a token signing operation with the context's special mechanism, which takes no
/// parameters. SignUpdate can then stream raw data to C_SignUpdate on the key's session. SignInit
/// calls it only when FSpecSignMechanism is not -1.
/// </summary>
[System.Security.SecurityCriticalAttribute()]private void InitSigningForImplicitHashing(SBCryptoProv.TElCustomCryptoContext Context)
        {
            TElPKCS11CryptoContext TokenCtx;
            TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;

            SBPKCS11Common.SB_CK_MECHANISM Mech = new SBPKCS11Common.SB_CK_MECHANISM(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
            try {
                Mech.mechanism = (uint)TokenCtx.FSpecSignMechanism;
                Mech.pParameter = SBDynStruct.__Global.NullPtr();
                Mech.ulParameterLen = 0;
                IntPtr ptr = Mech.GetPointer();
                EnterCS();
                try {
                    // C_SignInit and the optional per-operation login share one EnterCS section,
                    // so the login applies to the operation this call just started.
                    SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnSignInit), SBPKCS11Base.__Global.C_SignInit(FModule.HLib, (TokenCtx.FKey as TElPKCS11CryptoKey).FSessionHandle, ptr, (TokenCtx.FKey as TElPKCS11CryptoKey).FHandle));

                    OptionallyAuthenticateOperation((TokenCtx.FKey as TElPKCS11CryptoKey).FHandle);
                } finally{
                    LeaveCS();
                } /* try-finally */

            } finally{
                object o1 = Mech;
                SBUtils.__Global.FreeAndNil(ref o1);
                Mech = (SBPKCS11Common.SB_CK_MECHANISM)o1;
            } /* try-finally */
        }
/// <summary>
/// Wraps a hash and its algorithm OID in nested tag-length headers for signing. Each length is the
/// array length cast to a single byte. Example with a 9-byte OID and a 32-byte hash: 11 bytes, then
/// 13, then wrapped to 15; the hash part adds 34 for 49, and the outer wrap gives 51.
/// </summary>
private byte[] AddAlgorithmPrefix(byte[] OID, byte[] Hash)
        {
            byte[] Result = null;
            Result = SBUtils.__Global.SBConcatArrays((byte) (6), (byte)(OID != null ? OID.Length : 0), OID);
            // Appends a fixed two-byte element after the OID block, inside the same inner wrapper.
            Result = SBUtils.__Global.SBConcatArrays(Result, SBUtils.__Global.BytesOfString("\u0005\0"));
            Result = SBUtils.__Global.SBConcatArrays((byte) (48), (byte)(Result != null ? Result.Length : 0), Result);
            Result = SBUtils.__Global.SBConcatArrays(Result, SBUtils.__Global.SBConcatArrays((byte) (4), (byte)(Hash != null ? Hash.Length : 0), Hash));
            Result = SBUtils.__Global.SBConcatArrays((byte) (48), (byte)(Result != null ? Result.Length : 0), Result);
            return Result;
        }
/// <summary>
/// Unloads the current module through the shared ModuleList, if there is one, and loads the library
/// at FDLLPath. FModule is nulled before loading, so a failed load leaves the provider reporting
/// "Driver not found".
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]private void ResetDriver()
        {
            if (FModule != null) {
                SBPKCS11Base.__Global.ModuleList.UnloadModule(FModule);
            }
            FModule = null;

			// AutoDetectStructAlignment is read from the current options, so it must be set before
			// the path is assigned to take effect.
			FModule = SBPKCS11Base.__Global.ModuleList.LoadModule(FDLLPath, SBPKCS11Base.TSBPKCS11ProcAccess.ppaAuto, false, true, ((FOptions as TElPKCS11CryptoProviderOptions)).AutoDetectStructAlignment);
		}
        /// <summary>
        /// Guard used by DecryptPKI. Other entry points do not call it and use FModule directly.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute()]private void CheckDriverAvailability()
        {
            if (FModule == null) {
                throw new EElPKCS11CryptoProviderError(88106, "Driver not found");
            }
        }
/// <summary>
/// Supplies the PKCS#11 options class. The many casts of FOptions to TElPKCS11CryptoProviderOptions
/// throughout the class rely on this.
/// </summary>
protected override SBCryptoProv.TElCustomCryptoProviderOptions CreateOptions()
        {
            return new TElPKCS11CryptoProviderOptions();
        }





/// <summary>
/// Reads FThreadSafe on every call, so the option must keep the same value between a paired EnterCS
/// and LeaveCS, or the lock is taken without being released, or released without being taken.
/// </summary>
protected internal void EnterCS()
        {
			if (((FOptions as TElPKCS11CryptoProviderOptions)).FThreadSafe) {
                FTokenLock.WaitToWrite();
			}
        }

/// <summary>
/// Releases FTokenLock only when ThreadSafe is on. Every caller here puts it in a finally block
/// after EnterCS.
/// </summary>
protected internal void LeaveCS()
        {
			if (((FOptions as TElPKCS11CryptoProviderOptions)).FThreadSafe) {
                FTokenLock.Done();
			}
        }

/// <summary>
/// Uses the manager assigned to this provider if there is one, otherwise the library's default
/// manager. OAEP decryption, PSS signing, property lookups and key unwrapping all find other
/// providers through it.
/// </summary>
protected internal SBCryptoProv.TElCustomCryptoProviderManager ReturnCryptoProviderManager()
        {
            SBCryptoProv.TElCustomCryptoProviderManager Result;
            if (FCryptoProviderManager != null) {
                Result = FCryptoProviderManager;
            } else {
                Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
            }
            return Result;
        }
/// <summary>
/// Makes 8 random bytes, turns them into text with BinaryToString and returns that text as UTF-8.
/// RandBuf is released in finally after the result has been built.
/// </summary>
protected internal byte[] GenerateKeyID()
        {
            byte[] RandBuf = null;
            SBUtils.__Global.SetLength(ref RandBuf, 8);
			try {
	            SBRandom.__Global.SBRndGenerate(RandBuf, 0, RandBuf != null ? RandBuf.Length : 0);
	            string Hash = SBUtils.__Global.BinaryToString(RandBuf);
	            return SBStrUtils.__Global.StrToUTF8(Hash);
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref RandBuf);
			}
        }
/// <summary>
/// Marks the provider-level session as acquired in the module's session list. ReleaseSession is the
/// matching call, and both look the session up by FSessionHandle.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]protected internal void AcquireSession()
        {
            SBPKCS11Base.TElPKCS11SessionInfo SessInfo = FModule.GetSessionByHandle(FSessionHandle);
            SessInfo.AcquireSession();
        }

[System.Security.SecuritySafeCriticalAttribute()]protected internal void ReleaseSession()
        {
            FModule.GetSessionByHandle(FSessionHandle).ReleaseSession();
        }

/// <summary>
/// Checks support, creates an encryption context and starts C_EncryptInit with the context's
/// mechanism and actual key handle. This runs for every algorithm, so public-key encryption is
/// already initialized when EncryptFinalInt spools into C_Encrypt. On failure the context is
/// released and the exception is rethrown.
/// </summary>
[System.Security.SecurityCriticalAttribute()]protected internal SBCryptoProv.TElCustomCryptoContext EncryptInitInt(int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            SBCryptoProv.TElCustomCryptoContext Result;
            if (IsOperationSupported((int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotEncrypt), Algorithm, Mode, Key, Params)) {
                Result = new TElPKCS11CryptoContext(Algorithm, Mode, Key, TSBPKCS11CryptoContextOperation.ccoEncrypt, this, Params);
                FLock.WaitToWrite();
                try {
                    // The context is registered before the token call, so the failure path can
                    // find it and remove it through ReleaseCryptoContext.
                    if (FOptions.StoreKeys) {
                        FContexts.Add(Result);
                    }

                    try {
                        EnterCS();
                        try {
                            // The mechanism structure and key handle are prepared by the context's
                            // constructor. Here they are only passed to the token.
                            IntPtr ptr = ((Result as TElPKCS11CryptoContext)).FMechanism.GetPointer();
                            try {
                                SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnEncryptInit), SBPKCS11Base.__Global.C_EncryptInit(FModule.HLib, ((Result as TElPKCS11CryptoContext)).FSessionHandle, ptr, ((Result as TElPKCS11CryptoContext)).FActualKeyHandle));
                            } finally{
                            } /* try-finally */
                        } finally{
                            LeaveCS();
                        } /* try-finally */
                    } catch{
                        ReleaseCryptoContext(ref Result);
                        throw;
                    }
                } finally{
                    FLock.Done();
                } /* try-finally */
            } else {
                throw new EElPKCS11CryptoProviderError(88067, "Unsupported operation");
            } /* if */
            return Result;
        }
/// <summary>
/// Creates a decryption context. Only symmetric algorithms start C_DecryptInit here. Public-key
/// decryption is deferred to DecryptFinalInt, where DecryptPKI runs the init, decrypt and login
/// together over the spooled ciphertext.
/// </summary>
[System.Security.SecurityCriticalAttribute()]protected internal SBCryptoProv.TElCustomCryptoContext DecryptInitInt(int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            SBCryptoProv.TElCustomCryptoContext Result;
            if (IsOperationSupported((int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotDecrypt), Algorithm, Mode, Key, Params)) {
                Result = new TElPKCS11CryptoContext(Algorithm, Mode, Key, TSBPKCS11CryptoContextOperation.ccoDecrypt, this, Params);
                FLock.WaitToWrite();
                try {
                    if (FOptions.StoreKeys) {
                        FContexts.Add(Result);
                    }
                    if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm)) {
                        EnterCS();
                        try {
                            IntPtr ptr = ((Result as TElPKCS11CryptoContext)).FMechanism.GetPointer();
                            try {
                                SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnDecryptInit), SBPKCS11Base.__Global.C_DecryptInit(FModule.HLib, ((Result as TElPKCS11CryptoContext)).FSessionHandle, ptr, ((Result as TElPKCS11CryptoContext)).FActualKeyHandle));
                            } finally{
                            } /* try-finally */
                        } finally{
                            LeaveCS();
                        } /* try-finally */
                    }
                } finally{
                    FLock.Done();
                } /* try-finally */
            } else {
                throw new EElPKCS11CryptoProviderError(88067, "Unsupported operation");
            } /* if */
            return Result;
        }


/// <summary>
/// For symmetric contexts, passes each chunk straight to C_EncryptUpdate and returns the produced
/// bytes. For public-key contexts, appends the chunk to the spool and produces nothing until
/// EncryptFinal. Contexts of any other type are left untouched and OutSize is unchanged.
/// </summary>
[System.Security.SecurityCriticalAttribute()]protected internal void EncryptUpdateInt(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            // l starts at OutSize and is passed as the output capacity. It comes back as the
            // number of bytes the token produced for this chunk.
            uint l = (uint)OutSize;
            if ((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext) {
                TElPKCS11CryptoContext TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;
                if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctSymCrypto) {
                    EnterCS();
                    try {
                        // InBuffer and OutBuffer are pinned in nested blocks, so each handle is
                        // freed even if pinning or the token call fails.
                        GCHandle h1 = GCHandle.Alloc(InBuffer, GCHandleType.Pinned);
                        try
                        {
                            GCHandle h2 = GCHandle.Alloc(OutBuffer, GCHandleType.Pinned);
                            try
                            {
                                IntPtr InBufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(InBuffer, InStartIndex);
                                IntPtr OutBufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex);
                                SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnEncryptUpdate), SBPKCS11Base.__Global.C_EncryptUpdate(FModule.HLib, TokenCtx.FSessionHandle, InBufferPtr, (uint)InSize, OutBufferPtr, ref l));
                            } finally{
                                h2.Free();
                            } /* try-finally */
                        } finally{
                            h1.Free();
                        } /* try-finally */

                        // OutSize is updated only after PKCS11CheckError has passed, so a failed
                        // chunk leaves the caller's value as it was.
                        OutSize = (int)l;
                    } finally{
                        LeaveCS();
                    } /* try-finally */
                } else if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctPKICrypto) {
                    // A null OutBuffer is the caller's size query. The answer is 1, not 0, and the
                    // chunk is not spooled, so the data must be passed again with a buffer.
                    if (OutBuffer != null) {
                        int SpoolLen = TokenCtx.FSpool != null ? TokenCtx.FSpool.Length : 0;
                        // The spool grows by InSize on every call. With 100 bytes spooled and a
                        // 28-byte chunk it becomes 128 bytes, and the chunk is copied to offset
                        // 100.
                        SBUtils.__Global.SetLength(ref TokenCtx.FSpool, SpoolLen + InSize);
                        SBUtils.__Global.SBMove(InBuffer, InStartIndex, TokenCtx.FSpool, SpoolLen, InSize);
                        OutSize = (int) ( 0);
                    } else {
                        OutSize = (int) ( 1);
                    } /* if */
                } /* if */
            } else {
                throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            } /* if */
        }
/// <summary>
/// Mirror of EncryptUpdateInt for decryption, except that contexts that are neither symmetric nor
/// public-key throw "Unsupported operation" here instead of being ignored.
/// </summary>
[System.Security.SecurityCriticalAttribute()]protected internal void DecryptUpdateInt(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            uint l = (uint)OutSize;
            if (!((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext)) {
                throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            }
            TElPKCS11CryptoContext TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;

            if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctPKICrypto) {
                // Ciphertext is only collected here. DecryptFinalInt hands the whole spool to
                // DecryptPKI. A null OutBuffer answers the size query with 1 and spools nothing.
                if (OutBuffer != null) {
                    int SpoolLen = TokenCtx.FSpool != null ? TokenCtx.FSpool.Length : 0;
                    SBUtils.__Global.SetLength(ref TokenCtx.FSpool, SpoolLen + InSize);
                    SBUtils.__Global.SBMove(InBuffer, InStartIndex, TokenCtx.FSpool, SpoolLen, InSize);
                    OutSize = (int) ( 0);
                } else {
                    OutSize = (int) ( 1);
                } /* if */
            } else if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctSymCrypto) {
                EnterCS();
                try {
					TokenCtx = (Context as TElPKCS11CryptoContext);
					GCHandle h1 = GCHandle.Alloc(InBuffer, GCHandleType.Pinned);
					try
					{					
						GCHandle h2 = GCHandle.Alloc(OutBuffer, GCHandleType.Pinned);
						try
						{
							IntPtr InBufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(InBuffer, InStartIndex);
							IntPtr OutBufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex);
							// Streams the chunk to the decryption that DecryptInitInt started on
							// the context's session. l returns how many plaintext bytes the token
							// released.
							SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnDecryptUpdate), SBPKCS11Base.__Global.C_DecryptUpdate(FModule.HLib, TokenCtx.FSessionHandle, InBufferPtr, (uint)InSize, OutBufferPtr, ref l));
						}
						finally
						{
							h2.Free();
						}
					}
					finally
					{
						h1.Free();
					}

                    OutSize = (int)l;
                } finally{
                    LeaveCS();
                } /* try-finally */
            } else {
                throw new EElPKCS11CryptoProviderError(88067, "Unsupported operation");
            }
        }



/// <summary>
/// Finishes encryption. Symmetric contexts get C_EncryptFinal with Size as capacity. Public-key
/// contexts encrypt the whole spool with C_Encrypt: first with a null output to learn the length,
/// then into Buffer. A null Buffer makes the call a pure size query. Other context types leave Size
/// unchanged.
/// </summary>
[System.Security.SecurityCriticalAttribute()]protected internal void EncryptFinalInt(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            byte[] b = SBUtils.__Global.EmptyArray();
            if ((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext) {
                TElPKCS11CryptoContext TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;
                uint l;
                if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctSymCrypto) {
                    EnterCS();
                    try {
                        // Size goes in as the space left at StartIndex and comes back as the
                        // trailing bytes the token wrote, which can be 0.
                        l = (uint)Size;
						GCHandle h = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
						try
						{
							IntPtr ptr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);

							SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnEncryptFinal), SBPKCS11Base.__Global.C_EncryptFinal(FModule.HLib, TokenCtx.FSessionHandle, ptr, ref l));

							Size = (int)l;
						}
						finally
						{
							h.Free();
						}
					} finally{
                        LeaveCS();
                    } /* try-finally */
                } else if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctPKICrypto) {
                    EnterCS();
                    try {
                        // l starts at 0 and the output pointer is null, so C_Encrypt only reports
                        // the ciphertext length in l.
                        l = 0;
                        b = TokenCtx.FSpool;

						GCHandle h1 = GCHandle.Alloc(b, GCHandleType.Pinned);
						IntPtr ptr;

						try
						{
							ptr = Marshal.UnsafeAddrOfPinnedArrayElement(b, 0);
							SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnEncrypt), SBPKCS11Base.__Global.C_Encrypt(FModule.HLib, TokenCtx.FSessionHandle, ptr, (uint)(b != null ? b.Length : 0), IntPtr.Zero, ref l));
						}
						finally
						{
							h1.Free();
						}

                        // Size query. The length the token reported is returned, and 0 is turned
                        // into 1, the same non-zero reply the Update methods give.
                        if (Buffer == null) {
                            Size = (int)l;
                            if (Size == 0) {
                                Size = (int) ( 1);
                            }
                        } else {
                            // A buffer smaller than the reported length throws. For a 256-byte
                            // modulus, a Size of 200 fails here before the second C_Encrypt.
                            if ((uint) Size < l) {
                                throw new EElPKCS11CryptoProviderError(88080, "Buffer is too small");
                            }

							GCHandle h2 = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
							GCHandle h3 = GCHandle.Alloc(b, GCHandleType.Pinned);
							try
							{
								ptr = Marshal.UnsafeAddrOfPinnedArrayElement(b, 0);
								IntPtr ptr2 = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
								
								// The second C_Encrypt writes the ciphertext at StartIndex, using
								// l, still holding the reported length, as capacity.
								SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnEncrypt), SBPKCS11Base.__Global.C_Encrypt(FModule.HLib, TokenCtx.FSessionHandle, ptr, (uint)(b != null ? b.Length : 0), ptr2, ref l));
							}
							finally
							{
								h3.Free();
								h2.Free();
							}

							// The actual ciphertext length from the token becomes the caller's
							// Size.
							Size = (int)l;
                        } /* if */
                    } finally{
                        LeaveCS();
                    } /* try-finally */
                }
            } else {
                throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            } /* if */
        }
/// <summary>
/// Finishes decryption. Public-key contexts decrypt the spool through DecryptPKI in two passes. The
/// first, with an empty buffer and OutLen 0, only learns the size, for example 256 for a 2048-bit
/// raw RSA key or 257 with OAEP. Symmetric contexts call C_DecryptFinal, and any other context type
/// reports Size 0.
/// </summary>
[System.Security.SecurityCriticalAttribute()]protected internal void DecryptFinalInt(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            byte[] TmpBuf = null;
            if (!((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext)) {
                throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            }
            TElPKCS11CryptoContext TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;

            if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctPKICrypto) {
                int OutLen = 0;
                DecryptPKI(TokenCtx, TokenCtx.FSpool, 0, TokenCtx.FSpool != null ? TokenCtx.FSpool.Length : 0, ref TmpBuf, 0, ref OutLen);
                // With no buffer the learned size is returned, and 0 is turned into 1, matching
                // the Update methods' size-query reply.
                if (Buffer == null) {
                    Size = OutLen;
                    if (Size == 0) {
                        Size = (int) ( 1);
                    }
                } else {
                    if (Size < OutLen) {
                        throw new EElPKCS11CryptoProviderError(88080, "Buffer is too small");
                    }
                    // The second pass decrypts into the caller's buffer and sets Size to the
                    // plaintext length.
                    DecryptPKI(TokenCtx, TokenCtx.FSpool, 0, TokenCtx.FSpool != null ? TokenCtx.FSpool.Length : 0, ref Buffer, StartIndex, ref Size);
                } /* if */
            } else if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctSymCrypto) {
                EnterCS();
                try {
                    // Size is the capacity at StartIndex for any bytes the token still holds back,
                    // and it is replaced by the count actually written.
                    uint l = (uint)Size;
					GCHandle h = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
					try
					{
						IntPtr ptr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
						SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnDecryptFinal), SBPKCS11Base.__Global.C_DecryptFinal(FModule.HLib, TokenCtx.FSessionHandle, ptr, ref l));
					}
					finally
					{
						h.Free();
					}
					Size = (int)l;
				} finally{
                    LeaveCS();
                } /* try-finally */
            } else {
                Size = (int) ( 0);
            }
        }
/// <summary>
/// Creates a hashing context. Plain hash algorithms start C_DigestInit. MAC algorithms start
/// C_SignInit with the context's actual key handle, which is why HashUpdateInt and HashFinalInt
/// branch between digest and sign calls. The per-operation login runs after either init.
/// </summary>
[System.Security.SecurityCriticalAttribute()]protected internal SBCryptoProv.TElCustomCryptoContext HashInitInt(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            SBCryptoProv.TElCustomCryptoContext Result;
            if (IsOperationSupported((int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotHash), Algorithm, (int) ( 0), Key, Params)) {
                Result = new TElPKCS11CryptoContext(Algorithm, (int) ( 0), Key, TSBPKCS11CryptoContextOperation.ccoHash, this, Params);
                FLock.WaitToWrite();
                try {
                    if (FOptions.StoreKeys) {
                        FContexts.Add(Result);
                    }
                    EnterCS();
                    try {
                       IntPtr ptr = ((Result as TElPKCS11CryptoContext)).FMechanism.GetPointer();
                        try {
                            if (!SBConstants.__Global.IsMACAlgorithm(Algorithm)) {
                                SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnDigestInit), SBPKCS11Base.__Global.C_DigestInit(FModule.HLib, ((Result as TElPKCS11CryptoContext)).FSessionHandle, ptr));
                            } else {
                                SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnSignInit), SBPKCS11Base.__Global.C_SignInit(FModule.HLib, ((Result as TElPKCS11CryptoContext)).FSessionHandle, ptr, ((Result as TElPKCS11CryptoContext)).FActualKeyHandle));
                            } /* if */
                        } finally{
                        } /* try-finally */

						OptionallyAuthenticateOperation(((Result as TElPKCS11CryptoContext)).FActualKeyHandle);

					} finally{
                        LeaveCS();
                    } /* try-finally */
                } finally{
                    FLock.Done();
                } /* try-finally */
            } else {
                throw new EElPKCS11CryptoProviderError(88067, "Unsupported operation");
            } /* if */
            return Result;
        }
/// <summary>
/// Maps the OID to a hash algorithm. An unknown OID throws with the OID in text form, and a known
/// one goes through the public HashInit overload. AlgParams is not consulted.
/// </summary>
[System.Security.SecurityCriticalAttribute()]protected internal SBCryptoProv.TElCustomCryptoContext HashInitInt(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            int Algorithm = SBConstants.__Global.GetHashAlgorithmByOID(AlgOID);
            if (Algorithm == (int) ( SBConstants.__Global.SB_ALGORITHM_UNKNOWN)) {
                throw new EElPKCS11CryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
            }
            return HashInit(Algorithm, Key, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// Feeds a chunk to the running digest or MAC. The context type set at init picks C_DigestUpdate
/// for hashes and C_SignUpdate for HMAC contexts. Any other type throws, after the buffer is pinned
/// and the lock is held; the finally blocks undo both.
/// </summary>
[System.Security.SecurityCriticalAttribute()]protected internal void HashUpdateInt(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            if (!((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext))
            {
				throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            }

            EnterCS();
            try {
                TElPKCS11CryptoContext TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;

				GCHandle h = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
				try
				{
					IntPtr ptr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);

					if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctHash) {
						SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnDigestUpdate), SBPKCS11Base.__Global.C_DigestUpdate(FModule.HLib, TokenCtx.FSessionHandle, ptr, (uint)Size));
					} else if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctHMAC) {
						SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnSignUpdate), SBPKCS11Base.__Global.C_SignUpdate(FModule.HLib, TokenCtx.FSessionHandle, ptr, (uint)Size));
					} else {
						throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
					}
				}
				finally
				{
					h.Free();
				}
			} finally{
				LeaveCS();
			} /* try-finally */
		}
/// <summary>
/// Pre-sizes the result from the algorithm's digest size in bits divided by 8, for example 256 bits
/// to 32 bytes. The token fills it and reports the real length in l, and the result is trimmed to l
/// and returned as a fresh copy.
/// </summary>
[System.Security.SecurityCriticalAttribute()]protected internal byte[] HashFinalInt(SBCryptoProv.TElCustomCryptoContext Context, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            byte[] Result = null;
            if (!((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext)) {
                throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            }
            EnterCS();
            try {
				TElPKCS11CryptoContext TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;
                uint l;
                if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctHash) {
                    // The capacity handed to C_DigestFinal is exactly the expected digest length,
                    // so a token returning more would be reported through PKCS11CheckError rather
                    // than truncated here.
                    l = (uint)(SBUtils.__Global.GetDigestSizeBits(TokenCtx.FAlgorithm) >> 3);
                    SBUtils.__Global.SetLength(ref Result, (int)l);
					GCHandle h = GCHandle.Alloc(Result, GCHandleType.Pinned);
					try
					{
						IntPtr ptr = Marshal.UnsafeAddrOfPinnedArrayElement(Result, 0);
						SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnDigestFinal), SBPKCS11Base.__Global.C_DigestFinal(FModule.HLib, TokenCtx.FSessionHandle, ptr, ref l));
					}
					finally
					{
						h.Free();
					}

					SBUtils.__Global.SetLength(ref Result, (int)l);
					return SBUtils.__Global.CloneArray(Result);
				} else if (TokenCtx.FContextType == TSBPKCS11CryptoContextType.cctHMAC) {
					// HMAC contexts end through C_SignFinal because HashInitInt started them with
					// C_SignInit. The capacity is also taken from the algorithm's digest size.
					l = (uint)(SBUtils.__Global.GetDigestSizeBits(TokenCtx.FAlgorithm) >> 3);
					SBUtils.__Global.SetLength(ref Result, (int)l);
					GCHandle h2 = GCHandle.Alloc(Result, GCHandleType.Pinned);
					try
					{
						IntPtr ptr2 = Marshal.UnsafeAddrOfPinnedArrayElement(Result, 0);
						SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnSignFinal), SBPKCS11Base.__Global.C_SignFinal(FModule.HLib, TokenCtx.FSessionHandle, ptr2, ref l));
					}
					finally
					{
						h2.Free();
					}
					
					SBUtils.__Global.SetLength(ref Result, (int)l);
					return SBUtils.__Global.CloneArray(Result);
				} else {
					throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
				}
			} finally{
				LeaveCS();
			} /* try-finally */
		}

		/// <summary>
		/// Logs in with the configured operation PIN for keys that demand authentication on each
		/// use. It does nothing when no PIN is set, when the key's CKA_ALWAYS_AUTHENTICATE
		/// attribute is false or missing, or when the provider session is not found. Each caller in
		/// this file invokes it right after its C_*Init call.
		/// </summary>
		[System.Security.SecurityCriticalAttribute()]protected internal void OptionallyAuthenticateOperation(uint Handle)
        {
            string str = ((FOptions as TElPKCS11CryptoProviderOptions)).FOperationPIN;
            if ((str == null ? 0 : str.Length) == 0) {
                return;
            }
            // The attribute is read through the provider session FSessionHandle with default
            // false, so an object without the attribute is treated as not needing a login.
            bool b = SBPKCS11Base.TElPKCS11Utils.GetBooleanAttribute(FModule, this.FSessionHandle, Handle, SBPKCS11Defs.__Global.CKA_ALWAYS_AUTHENTICATE, false);
            if (!b) {
                return;
            }
            SBPKCS11Base.TElPKCS11SessionInfo SessInfo = FModule.GetSessionByHandle(FSessionHandle);
            if (SessInfo == null) {
                return;
            }
            string pin;
            int pinLen;
            if ((((FOptions as TElPKCS11CryptoProviderOptions)) as TElPKCS11CryptoProviderOptions).FOperationPIN.Length > 0) {
                pin = (((FOptions as TElPKCS11CryptoProviderOptions)) as TElPKCS11CryptoProviderOptions).FOperationPIN;
                pinLen = (int)(((FOptions as TElPKCS11CryptoProviderOptions)) as TElPKCS11CryptoProviderOptions).FOperationPIN.Length;
            } else {
                pin = "";
                pinLen = 0;
            }
            // The login goes to the provider session's handle with the PIN and its character count
            // as length.
            uint rv = SBPKCS11Base.__Global.C_Login(FModule.HLib, SessInfo.Handle, 2, pin, (uint)pinLen);
            // A zero return and CKR_OPERATION_NOT_INITIALIZED are both accepted. Any other code is
            // raised through PKCS11CheckError as a login failure.
            if ((rv != 0) && (rv != SBPKCS11Defs.__Global.CKR_OPERATION_NOT_INITIALIZED)) {
                SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnLogin), rv);
            }
        }

/// <summary>
/// Creates fresh locks and lists and clears the module and session. No library is loaded here: the
/// module appears only once a DLL path is set through SetProviderProp.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void Init()
        {
            FModule = null;
            FLock = new SBSharedResource.TElSharedResource();
            FTokenLock = new SBSharedResource.TElSharedResource();
            FKeys = new ArrayList();
            FContainers = new ArrayList();
            FContexts = new ArrayList();
            FObjects = new ArrayList();
            FSessionHandle = 0;
        }
/// <summary>
/// Tears down in dependency order. The lists are cleared first, closing every container, then
/// freed. The module is unloaded if ModuleList still exists, and the locks go last because the
/// Clear* helpers need FLock.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void Deinit()
        {
            ClearKeys();
            ClearContainers();
            ClearContexts();
            ClearObjects();
            object o1 = FKeys;
            SBUtils.__Global.FreeAndNil(ref o1);
            FKeys = (ArrayList)o1;
            o1 = FContainers;
            SBUtils.__Global.FreeAndNil(ref o1);
            FContainers = (ArrayList)o1;
            o1 = FContexts;
            SBUtils.__Global.FreeAndNil(ref o1);
            FContexts = (ArrayList)o1;
            o1 = FObjects;
            SBUtils.__Global.FreeAndNil(ref o1);
            FObjects = (ArrayList)o1;
			// Both the module and the global ModuleList are checked, so Deinit can run with no
			// driver loaded or after the list itself is gone.
			if ((FModule != null) && (SBPKCS11Base.__Global.ModuleList != null))
			{
				SBPKCS11Base.__Global.ModuleList.UnloadModule(FModule);
			}
			FModule = null;
            o1 = FLock;
            SBUtils.__Global.FreeAndNil(ref o1);
            FLock = (SBSharedResource.TElSharedResource)o1;
            o1 = FTokenLock;
            SBUtils.__Global.FreeAndNil(ref o1);
            FTokenLock = (SBSharedResource.TElSharedResource)o1;
        }
/// <summary>
/// Static shortcut that routes through the metaclass singleton, which calls DoSetAsDefault with
/// this provider type's metaclass.
/// </summary>
public static void SetAsDefault()
        {
			TElPKCS11CryptoProvider.MetaClass.fInstance.SetAsDefault();
        }

/// <summary>
/// Factory descriptor for this provider type. It reports the concrete type and builds instances
/// with or without an options object, and one shared instance is held in fInstance.
/// </summary>
public class MetaClass : SBCryptoProv.TElExternalCryptoProvider.MetaClass {
    internal static readonly TElPKCS11CryptoProvider.MetaClass fInstance = new TElPKCS11CryptoProvider.MetaClass();
    

									
									
    public  MetaClass() {
    }
    
    public static TElPKCS11CryptoProvider.MetaClass Instance {
        get {
            return fInstance;
        }
    }

	public override Type ActualType {
		get { return typeof(TElPKCS11CryptoProvider); }
	}
	
	public override void SetAsDefault()
    {
        DoSetAsDefault(Instance);
    }
	
	public override object @new(SBCryptoProv.TElCustomCryptoProviderOptions Options)
    {		
        return new TElPKCS11CryptoProvider(Options);
    }
    
    public override object @new()
    {
        return new TElPKCS11CryptoProvider();
    }

}
public override SBCryptoProv.TElCustomCryptoProvider.MetaClass GetMetaClass() {
            return TElPKCS11CryptoProvider.MetaClass.fInstance;
        }

/// <summary>
/// Builds a new provider with copied options, path and session handle, and loads its own module
/// reference from the same path. That load passes false for alignment autodetection whatever the
/// options say. Tracked keys, objects, contexts and containers are not carried over.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoProvider Clone()
        {
            SBCryptoProv.TElCustomCryptoProvider Result = new TElPKCS11CryptoProvider();
            Result.Options.Assign(FOptions);
            (Result as TElPKCS11CryptoProvider).FDLLPath = FDLLPath;
            (Result as TElPKCS11CryptoProvider).FModule = SBPKCS11Base.__Global.ModuleList.LoadModule(FDLLPath, SBPKCS11Base.TSBPKCS11ProcAccess.ppaAuto, false, true, false);
            (Result as TElPKCS11CryptoProvider).FSessionHandle = FSessionHandle;
            return Result;
        }

/// <summary>
/// Answers whether an algorithm and mode can run here. The option gates are checked first, then,
/// unless IgnoreReportedSupportedAlgorithms is set, the slot behind the provider session. Success
/// needs any mechanism that the converter maps to the pair to appear in the slot's mechanism list.
/// With two candidates and five slot mechanisms that is at most ten comparisons, stopping at the
/// first match.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override bool IsAlgorithmSupported(int Algorithm, int Mode)
        {
            bool Result;
            Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
            // && binds tighter than ||, so this rejects a symmetric algorithm without
            // FUseForSymmetricKeyOperations, a hash or MAC without FUseForHashingOperations, or a
            // public-key algorithm without FUseForPublicKeyOperations.
            if ((SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && !((FOptions as TElPKCS11CryptoProviderOptions)).FUseForSymmetricKeyOperations) || (SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)) && !((FOptions as TElPKCS11CryptoProviderOptions)).FUseForHashingOperations || (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && !((FOptions as TElPKCS11CryptoProviderOptions)).FUseForPublicKeyOperations)) {
                Result = false;
                return Result;
            }
            if (!((FOptions as TElPKCS11CryptoProviderOptions)).FIgnoreReportedSupportedAlgorithms) {
                SBPKCS11Base.TElPKCS11SessionInfo SessInfo = FModule.GetSessionByHandle(FSessionHandle);
                if (SessInfo == null) {
                    // A provider session handle unknown to the module is an error here, not a
                    // plain "unsupported".
                    throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
                }
                Result = false;
                ArrayList Algs = new ArrayList();
                try {
                    SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Algorithm, Mode, Algs);
                    int AlgCount = Algs.Count - (int)( 1), AlgIdx = (int)( 0);
                    if (AlgIdx <= AlgCount) {
                        AlgCount++;
                        do {
                            int MechCount = SessInfo.Slot.SupportedPKCS11MechanismCount - (int)( 1), MechIdx = (int)( 0);
                            if (MechIdx <= MechCount) {
                                MechCount++;
                                do {
                                    if (((Algs[AlgIdx] as SBPKCS11Base.TElPKCS11AlgorithmInfo)).Mechanism == SessInfo.Slot.get_SupportedPKCS11Mechanisms(MechIdx)) {
                                        Result = true;
                                        break;
                                    }
                                    MechIdx++;
                                } while (!(MechIdx == MechCount));
                            } /* for */
                            // Result is checked after the inner loop because the break above only
                            // leaves that loop, and this break stops the outer one.
                            if (Result) {
                                break;
                            }
                            AlgIdx++;
                        } while (!(AlgIdx == AlgCount));
                    } /* for */
                } finally{
                    object o1 = Algs;
                    SBUtils.__Global.FreeAndNil(ref o1);
                    Algs = (ArrayList)o1;
                } /* try-finally */
            } else {
                Result = true;
            }
            return Result;
        }
/// <summary>
/// Converts the OID and checks the numeric form. AlgParams plays no part in the answer.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
        {
            return IsAlgorithmSupported(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode);
        }

/// <summary>
/// Decides whether a given operation can run. Beyond the option gates, public-key encrypt, verify
/// and detached verify also need FUseForNonPrivateOperations. Unlike IsAlgorithmSupported, the
/// algorithm constant is used as passed, without normalization.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override bool IsOperationSupported(int Operation, int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
        {
            bool Result;
            bool Disabled;
            if ((SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && !((FOptions as TElPKCS11CryptoProviderOptions)).FUseForSymmetricKeyOperations) || (SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)) && !((FOptions as TElPKCS11CryptoProviderOptions)).FUseForHashingOperations || (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && !((FOptions as TElPKCS11CryptoProviderOptions)).FUseForPublicKeyOperations)) {
                Disabled = true;
            } else {
                Disabled = SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && (Operation == (int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotEncrypt) || Operation == (int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotVerify) || Operation == (int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotVerifyDetached)) && !((FOptions as TElPKCS11CryptoProviderOptions)).FUseForNonPrivateOperations;
            }
            if (Disabled) {
                Result = false;
                return Result;
            }
            if (!((FOptions as TElPKCS11CryptoProviderOptions)).FIgnoreReportedSupportedAlgorithms) {
                SBPKCS11Base.TElPKCS11SessionInfo SessInfo = FModule.GetSessionByHandle(FSessionHandle);
                if (SessInfo == null) {
                    throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
                }
                int Count, i;
                // Key-pair generation counts as supported as soon as the converter knows any
                // mechanism for the algorithm and mode. The slot's mechanism list is not consulted
                // for it.
                if (Operation == (int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotGenerateKeyPair)) {
                    ArrayList Algs = new ArrayList();
                    try {
                        SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Algorithm, Mode, Algs);
                        Result = (Algs.Count > 0);
                    } finally{
                        object o1 = Algs;
                        SBUtils.__Global.FreeAndNil(ref o1);
                        Algs = (ArrayList)o1;
                    } /* try-finally */
                    return Result;
                }
                Result = false;
                // For other operations the converter returns one entry index for the algorithm,
                // mode and operation, or a negative value when it has none. That entry's mechanism
                // must appear in the slot.
                int AlgInd = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Algorithm, Mode, Operation, true);
                if (AlgInd >= 0) {
                    Count = SessInfo.Slot.SupportedPKCS11MechanismCount - (int)( 1);
                    i = (int)( 0);
                    if (i <= Count) {
                        Count++;
                        do {
                            if (SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AlgInd].Mechanism == SessInfo.Slot.get_SupportedPKCS11Mechanisms(i)) {
                                Result = true;
                                break;
                            }
                            i++;
                        } while (!(i == Count));
                    } /* for */
                } /* if */
                // A signing request that found no direct mechanism gets a second chance. If the
                // parameters say the input is not yet hashed and name a hash algorithm, a combined
                // hash-and-sign mechanism for that pair is looked up and matched against the slot.
                if (!Result && Operation == (int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotSign) && Params != null) {
                    bool InputIsHash = false;
                    int HashFunc = (int) ( SBConstants.__Global.SB_ALGORITHM_UNKNOWN);
                    Count = Params.Count - (int)( 1);
                    i = (int)( 0);
                    if (i <= Count) {
                        Count++;
                        do {
                            // The parameter scan keeps the last value seen for each property.
                            // HashFunc stays unknown if the hash OID does not map to an algorithm.
                            if (SBUtils.__Global.CompareContent(Params.get_OIDs(i), SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) {
                                InputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Params[i], false);
                            } else if (SBUtils.__Global.CompareContent(Params.get_OIDs(i), SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) {
                                HashFunc = SBConstants.__Global.GetAlgorithmByOID(Params[i], false);
                            } /* if */
                            i++;
                        } while (!(i == Count));
                    } /* for */
                    if (!InputIsHash && HashFunc != (int) ( SBConstants.__Global.SB_ALGORITHM_UNKNOWN)) {
                        AlgInd = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().FindSignatureAlgorithmInfo(Algorithm, HashFunc);
                        if (AlgInd >= 0) {
                            Count = SessInfo.Slot.SupportedPKCS11MechanismCount - (int)( 1);
                            i = (int)( 0);
                            if (i <= Count) {
                                Count++;
                                do {
                                    if (SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AlgInd].Mechanism == SessInfo.Slot.get_SupportedPKCS11Mechanisms(i)) {
                                        Result = true;
                                        break;
                                    }
                                    i++;
                                } while (!(i == Count));
                            } /* for */
                        } /* if */
                    } /* if */
                } /* if */
				// A supplied key must also be a PKCS#11 key, and a null key passes. This key check
				// exists only on the slot-checking path: with reported algorithms ignored, any key
				// is accepted.
				Result = Result && ((Key != null) ? (Key as TElPKCS11CryptoKey) is TElPKCS11CryptoKey : true);
            } else {
                Result = true;
            }
            return Result;
        }
/// <summary>
/// Maps the OID and checks the numeric form. The Mode argument is replaced by 0 and AlgParams is
/// not used.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
        {
            return IsOperationSupported(Operation, SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), (int) ( 0), Key, Params);
        }
/// <summary>
/// For algorithms this provider supports, an empty array is returned for any property. Otherwise
/// the question goes to the provider manager.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
        {
            byte[] Result;
            if (IsAlgorithmSupported(Algorithm, Mode)) {
                Result = SBUtils.__Global.EmptyArray();
            } else {
                Result = ReturnCryptoProviderManager().GetAlgorithmProperty(Algorithm, Mode, PropID);
            }
            return Result;
        }
[System.Security.SecuritySafeCriticalAttribute()]public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
        {
            byte[] Result;
            if (IsAlgorithmSupported(AlgOID, AlgParams, Mode)) {
                Result = SBUtils.__Global.EmptyArray();
            } else {
                Result = ReturnCryptoProviderManager().GetAlgorithmProperty(AlgOID, AlgParams, Mode, PropID);
            }
            return Result;
        }
/// <summary>
/// Any algorithm that this provider supports with mode 0 is classed as symmetric-key here.
/// Unsupported ones are classified by the provider manager.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override int GetAlgorithmClass(int Algorithm)
        {
            int Result;
            if (IsAlgorithmSupported(Algorithm, (int) ( 0))) {
                Result = (int) ( SBCryptoProv.TSBCryptoProviderAlgorithmClass.acSymmetricKey);
            } else {
                Result = ReturnCryptoProviderManager().GetAlgorithmClass(Algorithm);
            }
            return Result;
        }
[System.Security.SecuritySafeCriticalAttribute()]public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
        {
            int Result;
            if (IsAlgorithmSupported(AlgOID, AlgParams, (int) ( 0))) {
                Result = (int) ( SBCryptoProv.TSBCryptoProviderAlgorithmClass.acSymmetricKey);
            } else {
                Result = ReturnCryptoProviderManager().GetAlgorithmClass(AlgOID, AlgParams);
            }
            return Result;
        }
/// <summary>
/// Only two properties are readable: the DLL path as UTF-8 text and the session handle widened to a
/// 64-bit buffer. Any other ID throws with the ID in text form.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override byte[] GetProviderProp(byte[] PropID, byte[] Default = null)
        {
            byte[] Result;
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_DLL_PATH)) {
                Result = SBStrUtils.__Global.StrToUTF8(FDLLPath);
            } else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE)) {
                Result = SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FSessionHandle);
            } else {
                throw new EElPKCS11CryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
            };
            return Result;
        }
/// <summary>
/// Setting the DLL path reloads the driver only when the new path differs, compared
/// case-insensitively, so assigning "X.dll" over "x.DLL" does nothing. Setting the session handle
/// stores it, truncated to 32 bits, and refreshes that session's slot mechanisms if the slot has
/// none listed yet.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void SetProviderProp(byte[] PropID, byte[] Value)
        {
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_DLL_PATH)) {
                string NewPath = SBStrUtils.__Global.UTF8ToStr(Value);
                if (String.Compare(FDLLPath, NewPath, true) != (int) ( 0)) {
                    FDLLPath = NewPath;
                    ResetDriver();
                }
            } else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE)) {
                uint NewProp = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0);
                if (NewProp != FSessionHandle) {
                    FSessionHandle = NewProp;
                    if (FModule != null) {
                        // Walks the module's open sessions and stops at the first whose handle
                        // equals the new value. If none matches, only FSessionHandle changes.
                        int SessCount = FModule.SessionCount - (int)( 1), i = (int)( 0);
                        if (i <= SessCount) {
                            SessCount++;
                            do {
                                if (FModule[i].Handle == FSessionHandle) {
                                    SBPKCS11Base.TElPKCS11SlotInfo Slot = FModule[i].Slot;
                                    if (Slot != null) {
                                        // The refresh runs only for an empty mechanism list, so
                                        // later support checks against this slot have data without
                                        // re-querying a filled list.
                                        if (Slot.SupportedPKCS11MechanismCount == (int) ( 0)) {
                                            Slot.RefreshSupportedAlgorithms();
                                        }
                                    } /* if */
                                    break;
                                } /* if */
                                i++;
                            } while (!(i == SessCount));
                        } /* for */
                    } /* if */
                } /* if */
            } else {
                throw new EElPKCS11CryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
            } /* if */
        }
/// <summary>
/// Returns the process-wide provider, creating it on first use and registering it as a global
/// object. Later calls return the same instance.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoProvider GetDefaultInstance()
        {
            if (__Global.PKCS11CryptoProv == null) {
                __Global.PKCS11CryptoProv = new TElPKCS11CryptoProvider();
                SBUtils.__Global.RegisterGlobalObject(__Global.PKCS11CryptoProv);
            }
            return __Global.PKCS11CryptoProv;
        }




/// <summary>
/// Creates an empty PKCS#11 key wrapper bound to the current provider session. The algorithm
/// constant is normalized before the support check and stored in normalized form, and the key is
/// added to FKeys while StoreKeys is on.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoKey CreateKey(int Algorithm, int Mode, SBCryptoProv.TElCPParameters Params = null)
        {
            SBCryptoProv.TElCustomCryptoKey Result;
            Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
            if (IsAlgorithmSupported(Algorithm, Mode)) {
                Result = new TElPKCS11CryptoKey(this);
                (Result as TElPKCS11CryptoKey).FAlgorithm = Algorithm;
                (Result as TElPKCS11CryptoKey).FSessionHandle = FSessionHandle;
                if (FOptions.StoreKeys) {
                    FLock.WaitToWrite();
                    try {
                        FKeys.Add(Result);
                    } finally{
                        FLock.Done();
                    } /* try-finally */
                } /* if */
            } else {
                throw new EElPKCS11CryptoProviderError(88081, Algorithm, "Unsupported algorithm ({0})", Algorithm);
            } /* if */
            return Result;
        }
/// <summary>
/// OID variant of CreateKey. Support is checked with mode 0, and the stored algorithm comes from
/// GetAlgorithmByOID with its flag set to false, not true as in the support check.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCPParameters Params = null)
        {
            SBCryptoProv.TElCustomCryptoKey Result;
            if (IsAlgorithmSupported(AlgOID, AlgParams, (int) ( 0))) {
                Result = new TElPKCS11CryptoKey(this);
                (Result as TElPKCS11CryptoKey).FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
                (Result as TElPKCS11CryptoKey).FSessionHandle = FSessionHandle;
                if (FOptions.StoreKeys) {
                    FLock.WaitToWrite();
                    try {
                        FKeys.Add(Result);
                    } finally{
                        FLock.Done();
                    } /* try-finally */
                } /* if */
            } else {
                throw new EElPKCS11CryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
            } /* if */
            return Result;
        }
/// <summary>
/// Clones a key this provider owns and registers the clone unless the list already holds that
/// instance. A key from another provider throws "Invalid key material".
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoKey CloneKey(SBCryptoProv.TElCustomCryptoKey Key)
        {
            if (!OwnsObject(Key)) {
                throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
            }
            SBCryptoProv.TElCustomCryptoKey Result = Key.Clone(null);
            if (FOptions.StoreKeys) {
                FLock.WaitToWrite();
                try {
                    if (FKeys.IndexOf(Result) < (int) ( 0)) {
                        FKeys.Add(Result);
                    } /* if */
                } finally{
                    FLock.Done();
                } /* try-finally */
            } /* if */
            return Result;
        }
/// <summary>
/// Unregisters an owned key, calls its DropObject and frees the wrapper, then writes the freed
/// reference back through Key. A key this provider does not own is left as it was.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void ReleaseKey(ref SBCryptoProv.TElCustomCryptoKey Key)
        {
        	SBCryptoProv.TElCustomCryptoKey theKey = Key;
			if (OwnsObject(Key)) {
                FLock.WaitToWrite();
                int idx;
                try {
                    idx = FKeys.IndexOf(theKey);
                    if (idx >= (int) ( 0)) {
                        FKeys.RemoveAt(idx);
                    }
                } finally{
                    FLock.Done();
                } /* try-finally */
                (theKey as TElPKCS11CryptoKey).DropObject();
                object o1 = theKey;
                SBUtils.__Global.FreeAndNil(ref o1);
                theKey = (SBCryptoProv.TElCustomCryptoKey)o1;

			}
			Key = theKey;
        }
/// <summary>
/// Like ReleaseKey, but the key's object on the token is removed through the key's own session
/// before the wrapper is freed. Keys this provider does not own are ignored.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void DeleteKey(ref SBCryptoProv.TElCustomCryptoKey Key)
        {
			if (OwnsObject(Key)) {
                FLock.WaitToWrite();
                int idx;
                try {
                    idx = FKeys.IndexOf(Key);
                    if (idx >= (int) ( 0)) {
                        FKeys.RemoveAt(idx);
                    }
                } finally{
                    FLock.Done();
                } /* try-finally */
                SBPKCS11Base.TElPKCS11SessionInfo SessInfo = (Key as TElPKCS11CryptoKey).GetSession();
                EnterCS();
				SBPKCS11Base.TElPKCS11Object Obj;
				try {
                    // The token object is looked up by the key's handle and removed from the
                    // session under EnterCS, so the lookup and removal are not interleaved with
                    // other module calls.
                    Obj = SessInfo.AcquireObject((Key as TElPKCS11CryptoKey).FHandle);
                    try {
                        SessInfo.RemoveObject(Obj);
                    } finally {} /* try-finally */
                } finally{
                    LeaveCS();
                } /* try-finally */
                object o1 = Key;
                SBUtils.__Global.FreeAndNil(ref o1);
                Key = (SBCryptoProv.TElCustomCryptoKey)o1;
            }
        }
/// <summary>
/// Unwraps an encrypted key. The wrapped bytes are decrypted with the PKCS#11 key, a key is created
/// on the provider suited to EncKeyAlgOID, and the plaintext becomes its Value. A non-PKCS#11
/// unwrapping key throws at once.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, SBCryptoProv.TElCustomCryptoKey Key, byte[] KeyAlgOID, byte[] KeyAlgParams, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            SBCryptoProv.TElCustomCryptoProvider Prov;
            SBCryptoProv.TElCustomCryptoKey Result;
            byte[] ActualEncKey = null;
            if (!((Key as TElPKCS11CryptoKey) is TElPKCS11CryptoKey)) {
                throw new EElPKCS11CryptoProviderError(88085, "Unsupported key material");
            }

            int ActualEncKeySize = 0;

            // First pass with a null output and size 0, and with no parameters or progress
            // callback, only to learn the plaintext length.
            Decrypt(KeyAlgOID, KeyAlgParams, (int) ( 0), Key, EncKey, EncKeyStartIndex, EncKeySize, ref ActualEncKey, (int) ( 0), ref ActualEncKeySize, (SBCryptoProv.TElCPParameters)null, (SBUtils.TSBProgressFunc)null, (object)null);

            SBUtils.__Global.SetLength(ref ActualEncKey, ActualEncKeySize);

            // Second pass into the sized buffer with the caller's parameters. ActualEncKeySize
            // ends as the real length and the buffer is trimmed to it.
            Decrypt(KeyAlgOID, KeyAlgParams, (int) ( 0), Key, EncKey, EncKeyStartIndex, EncKeySize, ref ActualEncKey, (int) ( 0), ref ActualEncKeySize, Params, ProgressFunc, ProgressData);

            SBUtils.__Global.SetLength(ref ActualEncKey, ActualEncKeySize);

            Prov = ReturnCryptoProviderManager().GetSuitableProvider(EncKeyAlgOID, EncKeyAlgParams, (int) ( 0));
            Result = Prov.CreateKey(EncKeyAlgOID, EncKeyAlgParams, Params);
            Result.Value = ActualEncKey;

            return Result;
        }
/// <summary>
/// Creates an empty PKCS#11 object wrapper on the provider session, registered in FObjects while
/// StoreKeys is on.
/// </summary>
public override SBCryptoProv.TElCustomCryptoObject CreateObject(SBCryptoProv.TElCPParameters Params = null)
        {
            SBCryptoProv.TElCustomCryptoObject Result = new TElPKCS11CryptoObject(this);
            (Result as TElPKCS11CryptoObject).FSessionHandle = FSessionHandle;
            if (FOptions.StoreKeys) {
                FLock.WaitToWrite();
                try {
                    FObjects.Add(Result);
                } finally{
                    FLock.Done();
                } /* try-finally */
            } /* if */
            return Result;
        }
/// <summary>
/// Object counterpart of CloneKey: ownership is required and the clone is registered only if it is
/// not already listed.
/// </summary>
public override SBCryptoProv.TElCustomCryptoObject CloneObject(SBCryptoProv.TElCustomCryptoObject Obj)
        {
            if (!OwnsObject(Obj)) {
                throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
            }
            SBCryptoProv.TElCustomCryptoObject Result = Obj.Clone(null);
            if (FOptions.StoreKeys) {
                FLock.WaitToWrite();
                try {
                    if (FObjects.IndexOf(Result) < (int) ( 0)) {
                        FObjects.Add(Result);
                    } /* if */
                } finally{
                    FLock.Done();
                } /* try-finally */
            } /* if */
            return Result;
        }
/// <summary>
/// Object counterpart of ReleaseKey: unregister, call DropObject, free, and write the result back.
/// Objects this provider does not own pass through unchanged.
/// </summary>
public override void ReleaseObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
        {
        	SBCryptoProv.TElCustomCryptoObject theObj = Obj;
			if (OwnsObject(Obj)) {
                FLock.WaitToWrite();
                int idx;
                try {
                    idx = FObjects.IndexOf(theObj);
                    if (idx >= (int) ( 0)) {
                        FObjects.RemoveAt(idx);
                    }
                } finally{
                    FLock.Done();
                } /* try-finally */
                (theObj as TElPKCS11CryptoObject).DropObject();
                object o1 = theObj;
                SBUtils.__Global.FreeAndNil(ref o1);
                theObj = (SBCryptoProv.TElCustomCryptoObject)o1;
			}
			Obj = theObj;
        }
/// <summary>
/// Object counterpart of DeleteKey: the underlying token object is removed through the object's
/// session before the wrapper is freed.
/// </summary>
public override void DeleteObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
        {
			if (OwnsObject(Obj)) {
                FLock.WaitToWrite();
                int idx;
                try {
                    idx = FObjects.IndexOf(Obj);
                    if (idx >= (int) ( 0)) {
                        FObjects.RemoveAt(idx);
                    }
                } finally{
                    FLock.Done();
                } /* try-finally */
                SBPKCS11Base.TElPKCS11SessionInfo SessInfo = (Obj as TElPKCS11CryptoObject).GetSession();
				EnterCS();
                SBPKCS11Base.TElPKCS11Object PKCS11Obj;
                try {
                    PKCS11Obj = SessInfo.AcquireObject((Obj as TElPKCS11CryptoObject).FHandle);
                    try {
                        SessInfo.RemoveObject(PKCS11Obj);
                    } finally {} /* try-finally */
                } finally{
                    LeaveCS();
                } /* try-finally */
                object o1 = Obj;
                SBUtils.__Global.FreeAndNil(ref o1);
                Obj = (SBCryptoProv.TElCustomCryptoObject)o1;
            }
        }
/// <summary>
/// Public entry for numeric algorithms. All work, including the token init, happens in
/// EncryptInitInt.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
        	return EncryptInitInt(Algorithm, Mode, Key, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// OID entry: the OID is mapped without the flag used by the support checks, then handled by the
/// numeric overload, so AlgParams is not used.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            return EncryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Mode, Key, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// Public entry for numeric algorithms. DecryptInitInt starts the token operation only for
/// symmetric algorithms.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
        	return DecryptInitInt(Algorithm, Mode, Key, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// OID entry that builds the decryption context directly from the OID and parameters. Unlike the
/// numeric overload, it makes no C_DecryptInit call and does not hold FLock beyond registration.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            SBCryptoProv.TElCustomCryptoContext Result;
            if (IsOperationSupported((int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotDecrypt), AlgOID, AlgParams, Mode, Key, Params)) {
                Result = new TElPKCS11CryptoContext(AlgOID, AlgParams, Mode, Key, TSBPKCS11CryptoContextOperation.ccoDecrypt, this, Params);
                if (FOptions.StoreKeys) {
                    FLock.WaitToWrite();
                    try {
                        FContexts.Add(Result);
                    } finally{
                        FLock.Done();
                    } /* try-finally */
                } /* if */
            } else {
                throw new EElPKCS11CryptoProviderError(88067, "Unsupported operation");
            } /* if */
            return Result;
        }
/// <summary>
/// Only detached signing is offered: a non-detached request throws "Feature not available" after
/// the support check passes. When the context has a special sign mechanism, the token's signing
/// operation starts here so SignUpdate can stream to it.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoContext SignInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, bool Detached, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            SBCryptoProv.TElCustomCryptoContext Result;
            if (IsOperationSupported((int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotSign), Algorithm, (int) ( 0), Key, Params)) {
                if (!Detached) {
                    throw new EElPKCS11CryptoProviderError(88066, "Feature not available");
                }
                Result = new TElPKCS11CryptoContext(Algorithm, (int) ( 0), Key, TSBPKCS11CryptoContextOperation.ccoSignDetached, this, Params);
                if (FOptions.StoreKeys) {
                    FLock.WaitToWrite();
                    try {
                        FContexts.Add(Result);
                    } finally{
                        FLock.Done();
                    } /* try-finally */
                } /* if */
                if ((Result as TElPKCS11CryptoContext).FSpecSignMechanism != -1) {
                    InitSigningForImplicitHashing(Result);
                }
            } else {
                throw new EElPKCS11CryptoProviderError(88067, "Unsupported operation");
            } /* if */
            return Result;
        }
/// <summary>
/// OID variant of SignInit with the same detached-only rule and the same early token init for
/// special mechanisms.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, bool Detached, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            SBCryptoProv.TElCustomCryptoContext Result;
            if (IsOperationSupported((int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotSign), AlgOID, AlgParams, (int) ( 0), Key, Params)) {
                if (!Detached) {
                    throw new EElPKCS11CryptoProviderError(88066, "Feature not available");
                }
                Result = new TElPKCS11CryptoContext(AlgOID, AlgParams, (int) ( 0), Key, TSBPKCS11CryptoContextOperation.ccoSignDetached, this, Params);
                if (FOptions.StoreKeys) {
                    FLock.WaitToWrite();
                    try {
                        FContexts.Add(Result);
                    } finally{
                        FLock.Done();
                    } /* try-finally */
                } /* if */
                if ((Result as TElPKCS11CryptoContext).FSpecSignMechanism != -1) {
                    InitSigningForImplicitHashing(Result);
                }
            } else {
                throw new EElPKCS11CryptoProviderError(88067, "Unsupported operation");
            } /* if */
            return Result;
        }
/// <summary>
/// Builds a detached-verification context around the public half of the key when GetPublic yields
/// one, else the key itself, and keeps a copy of the signature. A separately obtained public key is
/// marked for release with the context.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoContext VerifyInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            SBCryptoProv.TElCustomCryptoContext Result = null;
            if (IsOperationSupported((int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotVerifyDetached), Algorithm, (int) ( 0), Key, Params)) {
                SBCryptoProv.TElCustomCryptoKey PubKey = (Key as TElPKCS11CryptoKey).GetPublic();
                if (PubKey == null) {
                    PubKey = Key;
                }
				try {
                    Result = new TElPKCS11CryptoContext(Algorithm, (int) ( 0), PubKey, TSBPKCS11CryptoContextOperation.ccoVerifyDetached, this, Params);
                    (Result as TElPKCS11CryptoContext).FSignature = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigSize);
                    if (PubKey != Key) {
                        (Result as TElPKCS11CryptoContext).FReleaseKeyObject = true;
                    } /* if */
                    if (FOptions.StoreKeys) {
                        FLock.WaitToWrite();
                        try {
                            FContexts.Add(Result);
                        } finally{
                            FLock.Done();
                        } /* try-finally */
                    } /* if */
                } catch (Exception E) {
                    // The default handler decides whether the error propagates. If it does not,
                    // the separately fetched public key is released and Result is returned as it
                    // stood, null when the context constructor itself threw.
                    if (SBUtils.__Global.DefaultExceptionHandler(E)) {
                        throw;
                    }
                    if (PubKey != Key) {
                        PubKey.CryptoProvider.ReleaseKey(ref PubKey);
                    }
                }
            } else {
                throw new EElPKCS11CryptoProviderError(88067, "Unsupported operation");
            } /* if */
            return Result;
        }
/// <summary>
/// OID variant of VerifyInit with the same public-key substitution, signature copy, ownership flag
/// and error handling.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            SBCryptoProv.TElCustomCryptoContext Result = null;
            if (IsOperationSupported((int) ( SBCryptoProv.TSBCryptoProviderOperationType.cpotVerifyDetached), AlgOID, AlgParams, (int) ( 0), Key, Params)) {
                SBCryptoProv.TElCustomCryptoKey PubKey = (Key as TElPKCS11CryptoKey).GetPublic();
                if (PubKey == null) {
                    PubKey = Key;
                }
                try {
                    Result = new TElPKCS11CryptoContext(AlgOID, AlgParams, (int) ( 0), PubKey, TSBPKCS11CryptoContextOperation.ccoVerifyDetached, this, Params);
                    (Result as TElPKCS11CryptoContext).FSignature = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigSize);
                    if (PubKey != Key) {
                        (Result as TElPKCS11CryptoContext).FReleaseKeyObject = true;
                    } /* if */
                    if (FOptions.StoreKeys) {
                        FLock.WaitToWrite();
                        try {
                            FContexts.Add(Result);
                        } finally{
                            FLock.Done();
                        } /* try-finally */
                    } /* if */
                } catch (Exception E) {
                    if (SBUtils.__Global.DefaultExceptionHandler(E)) {
                        throw;
                    }
                    if (PubKey != Key) {
                        PubKey.CryptoProvider.ReleaseKey(ref PubKey);
                    }
                }
            } else {
                throw new EElPKCS11CryptoProviderError(88067, "Unsupported operation");
            } /* if */
            return Result;
        }
/// <summary>
/// Thin public wrapper: all behavior lives in EncryptUpdateInt.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void EncryptUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
			EncryptUpdateInt(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// Thin public wrapper: all behavior lives in DecryptUpdateInt.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void DecryptUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
			DecryptUpdateInt(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize, Params, ProgressFunc, ProgressData);
        }

/// <summary>
/// Streams data for a public-key signature. Pre-hashed input is spooled. Otherwise it goes either
/// to the token through the special mechanism's C_SignUpdate or to the context's separate hash
/// context. A null OutBuffer answers the size query with 1. Contexts that are not public-key
/// contexts are left untouched.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void SignUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            if (!((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext)) {
                throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            }
            if (((Context as TElPKCS11CryptoContext)).FContextType == TSBPKCS11CryptoContextType.cctPKICrypto) {
                if (OutBuffer != null) {
                    TElPKCS11CryptoContext TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;
                    if (TokenCtx.FInputIsHash) {
                        int SpoolLen = TokenCtx.FSpool != null ? TokenCtx.FSpool.Length : 0;
                        SBUtils.__Global.SetLength(ref TokenCtx.FSpool, SpoolLen + InSize);
                        SBUtils.__Global.SBMove(InBuffer, InStartIndex, TokenCtx.FSpool, SpoolLen, InSize);
                        OutSize = 0;
                    } else {
                        if (TokenCtx.FSpecSignMechanism != -1) {
                            EnterCS();
                            try {
                                GCHandle h = GCHandle.Alloc(InBuffer, GCHandleType.Pinned);
                                try {
                                    // The chunk goes to the key's session, where
                                    // InitSigningForImplicitHashing started the operation, not to
                                    // the provider session.
                                    SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnSignUpdate), SBPKCS11Base.__Global.C_SignUpdate(FModule.HLib, (TokenCtx.FKey as TElPKCS11CryptoKey).FSessionHandle, Marshal.UnsafeAddrOfPinnedArrayElement(InBuffer, InStartIndex), (uint)InSize));
                                } finally{
                                    h.Free();
                                } /* try-finally */
                            } finally{
                                LeaveCS();
                            } /* try-finally */
                        } else {
                            TokenCtx.FHashContext.CryptoProvider.HashUpdate(TokenCtx.FHashContext, InBuffer, InStartIndex, InSize, Params, null, null);
                        }
                        OutSize = 0;
                    }
                } else {
                    OutSize = (int) ( 1);
                } /* if */
            }
        }
/// <summary>
/// Verification counterpart of SignUpdate. There is no token-side special mechanism path: input is
/// either spooled as a hash or fed to the context's hash context, and a null OutBuffer answers 1.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void VerifyUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            if (!((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext)) {
                throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            }
            if (((Context as TElPKCS11CryptoContext)).FContextType == TSBPKCS11CryptoContextType.cctPKICrypto) {
                if (OutBuffer != null) {
                    TElPKCS11CryptoContext TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;
                    if (TokenCtx.FInputIsHash) {
						int SpoolLen = TokenCtx.FSpool != null ? TokenCtx.FSpool.Length : 0;
                        SBUtils.__Global.SetLength(ref TokenCtx.FSpool, SpoolLen + InSize);
                        SBUtils.__Global.SBMove(InBuffer, InStartIndex, TokenCtx.FSpool, SpoolLen, InSize);
                        OutSize = 0;
                    } else {
                        TokenCtx.FHashContext.CryptoProvider.HashUpdate(TokenCtx.FHashContext, InBuffer, InStartIndex, InSize, Params, null, null);
                        OutSize = 0;
                    }
                } else {
                    OutSize = (int) ( 1);
                } /* if */
            }
        }



/// <summary>
/// Thin public wrapper: all behavior lives in EncryptFinalInt.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void EncryptFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
        	EncryptFinalInt(Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// Thin public wrapper: all behavior lives in DecryptFinalInt.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void DecryptFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
        	DecryptFinalInt(Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// Completes a public-key signature in two calls that share one prepared signing source. The first
/// call builds FSignSource from the spool or from the finished hash context, adds the algorithm
/// prefix when asked, and reports the size. The second signs into Buffer. A SignPKI result of false
/// throws "Signing failed".
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void SignFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
			byte[] TmpBuf = null;
            if (!((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext)) {
                throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            }
            if (((Context as TElPKCS11CryptoContext)).FContextType == TSBPKCS11CryptoContextType.cctPKICrypto) {
                TElPKCS11CryptoContext TokenCtx = (Context as TElPKCS11CryptoContext) as TElPKCS11CryptoContext;

                // An empty FSignSource means it has not been built yet. This lets the size query
                // and the real call reuse one source instead of finishing the hash context twice.
                if ((TokenCtx.FSignSource != null ? TokenCtx.FSignSource.Length : 0) == 0) {
                    if (TokenCtx.FInputIsHash) {
                        TokenCtx.FSignSource = SBUtils.__Global.CloneArray(TokenCtx.FSpool);
                    } else {
                        byte[] Hash;
                        if (TokenCtx.FHashContext != null) {
                            // The hash is copied and the hash context released right away, so
                            // later calls depend on FSignSource, not on the context.
                            Hash = SBUtils.__Global.CloneArray(TokenCtx.FHashContext.CryptoProvider.HashFinal(TokenCtx.FHashContext, null, null, null));
                            if (TokenCtx.FHashContext.CryptoProvider != null) {
                                TokenCtx.FHashContext.CryptoProvider.ReleaseCryptoContext(ref TokenCtx.FHashContext);
                            }
                        } else {
                            Hash = SBUtils.__Global.EmptyArray();
                        } /* if */
                        TokenCtx.FSignSource = SBUtils.__Global.CloneArray(Hash);
                    } /* if */
                    // The prefix is added only when the context asks for it and the algorithm is
                    // none of the three listed constants. The OID used comes from the context's
                    // hash function.
                    if (TokenCtx.FUseAlgorithmPrefix && (TokenCtx.Algorithm != 29698) && (TokenCtx.Algorithm != 29701) && (TokenCtx.Algorithm != 29702)) {
                        TokenCtx.FSignSource = AddAlgorithmPrefix(TokenCtx.GetUsedHashFunctionOID(), TokenCtx.FSignSource);
                    } /* if */
                } /* if */
                int SigLen = 0;

				// Size-query pass with an empty buffer and SigLen 0. SignPKI reports the signature
				// length in SigLen.
				SignPKI(TokenCtx, TokenCtx.FSignSource, 0, TokenCtx.FSignSource != null ? TokenCtx.FSignSource.Length : 0, ref TmpBuf, 0, ref SigLen);

                // A null Buffer returns that length, and 0 is turned into 1, the same non-zero
                // reply used by the other size queries.
                if (Buffer == null) {
                    Size = (int)(SigLen);
                    if (Size == 0) {
                        Size = (int) ( 1);
                    }
				} else {
					
                    // A buffer smaller than the reported signature length throws before any
                    // signing happens.
                    if (Size < SigLen) {
                        throw new EElPKCS11CryptoProviderError(88080, "Buffer is too small");
                    }
                    bool Signed = SignPKI(TokenCtx, TokenCtx.FSignSource, 0, TokenCtx.FSignSource != null ? TokenCtx.FSignSource.Length : 0, ref Buffer, StartIndex, ref Size);
                    if (!Signed) {
                        throw new EElPKCS11CryptoProviderError(88094, "Signing failed");
                    }
                } /* if */
            }
        }
/// <summary>
/// Thin public wrapper: all behavior lives in VerifyFinalInt.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override int VerifyFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
        	return VerifyFinalInt(Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// Public numeric entry: all behavior lives in HashInitInt.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoContext HashInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
        	return HashInitInt(Algorithm, Key, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// Public OID entry. It goes through HashInitInt's OID overload, which maps the OID and returns to
/// the numeric path.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
        	return HashInitInt(AlgOID, AlgParams, Key, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// Thin public wrapper: all behavior lives in HashUpdateInt.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void HashUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
        	HashUpdateInt(Context, Buffer, StartIndex, Size, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// Thin public wrapper: all behavior lives in HashFinalInt.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override byte[] HashFinal(SBCryptoProv.TElCustomCryptoContext Context, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
        	return HashFinalInt(Context, Params, ProgressFunc, ProgressData);
        }
/// <summary>
/// Frees a context created by this provider. Contexts of another type or provider throw. The
/// context is removed from FContexts if listed, then freed, and the reference is written back
/// through Context.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void ReleaseCryptoContext(ref SBCryptoProv.TElCustomCryptoContext Context)
        {
            if (!((Context as TElPKCS11CryptoContext) is TElPKCS11CryptoContext) || Context.CryptoProvider != this) {
                throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
            }
            FLock.WaitToWrite();
            int idx;
            try {
                idx = FContexts.IndexOf(Context);
                if (idx >= (int) ( 0)) {
                    FContexts.RemoveAt(idx);
                } /* if */
            } finally{
                FLock.Done();
            } /* try-finally */
            object o1 = Context;
            SBUtils.__Global.FreeAndNil(ref o1);
            Context = (SBCryptoProv.TElCustomCryptoContext)o1;
        }
/// <summary>
/// Creating key containers is not offered by this provider and always throws.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, SBCryptoProv.TElCPParameters Params = null)
        {
            throw new EElPKCS11CryptoProviderError(88066, "Feature not available");
        }




/// <summary>
/// Only one unnamed container exists: a non-empty ID throws "Key container not found". Only the
/// default and instant access modes are accepted. A container that fails to open is freed before
/// the exception propagates, and a successful one is always tracked, whatever StoreKeys says.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override SBCryptoProv.TElCustomCryptoKeyContainer OpenKeyContainer(string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, bool ReadOnly, SBCryptoProv.TElCPParameters Params = null)
        {
            string ContainerID = ID;
            if (ContainerID == null ? false : ContainerID.Length != (int) ( 0))
            {
                throw new EElPKCS11CryptoProviderError(88114, "Key container not found");
            } /* if */

			if (AccessMode != SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault &&
				AccessMode != SBCryptoProv.TSBKeyContainerAccessMode.kcamInstant )
			{
				throw new EElPKCS11CryptoProviderError(88115, "Unsupported key container access mode");
			}

            SBCryptoProv.TElCustomCryptoKeyContainer Result = new TElPKCS11CryptoKeyContainer(this);
            try {
                (Result as TElPKCS11CryptoKeyContainer).Open(ID, AccessMode, ReadOnly, Params);
            } catch {
                object o1 = Result;
                SBUtils.__Global.FreeAndNil(ref o1);
                Result = (SBCryptoProv.TElCustomCryptoKeyContainer)o1;
                throw;
            }
            FLock.WaitToWrite();
            try {
                FContainers.Add(Result);
            } finally {
                FLock.Done();
            } /* try-finally */
            return Result;
        }


/// <summary>
/// Unregisters an owned container, closes it with null parameters, frees it and writes the result
/// back. Containers this provider does not own are left alone.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void ReleaseKeyContainer(ref SBCryptoProv.TElCustomCryptoKeyContainer KeyContainer)
        {
            if (OwnsObject(KeyContainer)) {
                FLock.WaitToWrite();
				int idx;
				try {
                    idx = FContainers.IndexOf(KeyContainer);
                    if (idx >= (int) ( 0)) {
                        FContainers.RemoveAt(idx);
                    }
                } finally{
                    FLock.Done();
                } /* try-finally */
                (KeyContainer as TElPKCS11CryptoKeyContainer).Close((SBCryptoProv.TElCPParameters)null);
                object o1 = KeyContainer;
                SBUtils.__Global.FreeAndNil(ref o1);
                KeyContainer = (SBCryptoProv.TElCustomCryptoKeyContainer)o1;
            }
        }

/// <summary>
/// Deleting key containers is not offered and always throws.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void DeleteKeyContainer(ref SBCryptoProv.TElCustomCryptoKeyContainer KeyContainer)
        {
            throw new EElPKCS11CryptoProviderError(88066, "Feature not available");
        }
/// <summary>
/// Always reports exactly one container with an empty ID, matching OpenKeyContainer's rule. The
/// count is 1 even when no list is passed.
/// </summary>
public override int ListKeyContainers(SBStringList.TElStringList IDList, SBCryptoProv.TElCPParameters Params = null)
        {
            int Result = (int) ( 1);
            if (IDList != null) {
                IDList.Add("");
            }
            return Result;
        }
/// <summary>
/// Paged listing of the single container: it appears only on a page that starts at 0 with room for
/// at least one entry. StartIndex 0 with MaxCount 5 returns 1; StartIndex 1, or MaxCount 0, returns
/// 0.
/// </summary>
public override int ListKeyContainers(SBStringList.TElStringList IDList, int StartIndex, int MaxCount, SBCryptoProv.TElCPParameters Params = null)
        {
            int Result;
            if (StartIndex == (int) ( 0) && MaxCount > (int) ( 0)) {
                Result = (int) ( 1);
                if (IDList != null) {
                    IDList.Add("");
                }
            } else {
                Result = (int) ( 0);
            };
            return Result;
        }

/// <summary>
/// Initialization simply seeds the token's generator with the given data and ignores Params.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, SBCryptoProv.TElCPParameters Params = null)
        {
            RandomSeed(BaseData, BaseStartIndex, BaseDataSize);
        }
/// <summary>
/// Seeds the token's generator through the provider session. An unknown session throws. Data is
/// pinned so the pointer at DataStartIndex stays valid for C_SeedRandom.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize)
        {
            SBPKCS11Base.TElPKCS11SessionInfo SessInfo = FModule.GetSessionByHandle(FSessionHandle);
            if (SessInfo == null) {
                throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
            }
            GCHandle h = GCHandle.Alloc(Data, GCHandleType.Pinned);
            try {
				IntPtr dataPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Data, DataStartIndex);
                SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnSeedRandom), SBPKCS11Base.__Global.C_SeedRandom(FModule.HLib, SessInfo.Handle, dataPtr, (uint)DataSize));
            } finally{
                h.Free();
            } /* try-finally */
        }
/// <summary>
/// Fills Size bytes of the existing Buffer from StartIndex with token-generated random data. The
/// array is never resized, so it must already have room.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size)
        {
            SBPKCS11Base.TElPKCS11SessionInfo SessInfo = FModule.GetSessionByHandle(FSessionHandle);
            if (SessInfo == null) {
                throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
            }
			GCHandle h = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
            try {
				IntPtr dataPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
                SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int) ( SBPKCS11Base.TSBPKCS11Function.fnGenerateRandom), SBPKCS11Base.__Global.C_GenerateRandom(FModule.HLib, SessInfo.Handle, dataPtr, (uint)Size));
            } finally{
                h.Free();
            } /* try-finally */
        }
/// <summary>
/// Bounded random integers are not offered and always throw.
/// </summary>
[System.Security.SecuritySafeCriticalAttribute()]public override int RandomGenerate(int MaxValue)
        {
            throw new EElPKCS11CryptoProviderError(88067, "Unsupported operation");
        }
/// <summary>
/// Public event whose accessors combine handlers into FOnAttributesPrepared and remove them from
/// it.
/// </summary>
public event TSBPKCS11CryptoProviderAttributesPreparedEvent OnAttributesPrepared
        {
            add
            {
                FOnAttributesPrepared = System.Delegate.Combine(FOnAttributesPrepared, value) as TSBPKCS11CryptoProviderAttributesPreparedEvent;
            }
            remove
            {
                FOnAttributesPrepared = System.Delegate.Remove(FOnAttributesPrepared, value) as TSBPKCS11CryptoProviderAttributesPreparedEvent;
            }
        }
/// <summary>
/// Passes the options to the base class, which builds the provider state.
/// </summary>
public TElPKCS11CryptoProvider(SBCryptoProv.TElCustomCryptoProviderOptions Options) : base(Options)
	{
	}

/// <summary>
/// Default constructor. The base class supplies default options through CreateOptions.
/// </summary>
public TElPKCS11CryptoProvider() : base()
	{
	}

} /* TElPKCS11CryptoProvider */

} /* SBCryptoProvPKCS11 */
