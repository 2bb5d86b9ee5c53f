/*
 * Runs RSA signing, verification, encryption, decryption and key unwrapping by handing the work to
 * a crypto provider context set up for one of four schemes: PKCS#1, PSS, OAEP or pure. A
 * constructor picks the scheme and its capability flags from an OID or algorithm number. Property
 * setters store scheme parameters in fields and also push them into a live context if one exists.
 * Each operation runs in order: Init checks the key and flags, builds parameters through
 * AdjustContextProps and opens FContext; Update calls append provider output to FSpool; Final
 * appends the last output, writes the whole spool to the output (except for verify) and releases
 * the context.
 */
#pragma warning disable 1587

#region Using directives

using System;

using SBStrUtils;

using SBCryptoProv;
using System.Security.Cryptography;
using SBConstants;

#endregion

#pragma warning disable 1587

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElRSAPublicKeyCrypto : TElPublicKeyCrypto 
    {

		/// <summary>
		/// Set by the constructors to the OID they resolved, or to an empty array before the
		/// number-based constructor resolves one; released in Destroy.
		/// </summary>
		protected internal byte[] FOID;
		/// <summary>
		/// Set by the constructors and SetCryptoType, and read by EncryptInit and DecryptInit,
		/// which throw "Unsupported operation" when it is false; OAEP and PKCS#1 set it, PSS clears
		/// it.
		/// </summary>
		protected internal bool FSupportsEncryption;
		/// <summary>
		/// Set by the constructors and SetCryptoType, and read by SignInit and VerifyInit; PSS and
		/// PKCS#1 set it, OAEP clears it.
		/// </summary>
		protected internal bool FSupportsSigning;
		/// <summary>
		/// Picks which scheme properties AdjustContextProps sends to the provider, and whether
		/// EstimateOutputSize rejects non-detached sign and verify.
		/// </summary>
		protected internal TSBRSAPublicKeyCryptoType FCryptoType;
		/// <summary>
		/// Reset sets this to true; it is sent to the provider on every Init through
		/// AdjustContextProps and pushed to a live context by its setter.
		/// </summary>
		protected internal bool FUseAlgorithmPrefix;
		/// <summary>
		/// Collects provider output across the Update calls of one operation; each Init empties it,
		/// and Final writes it all to the output in one call.
		/// </summary>
		protected internal byte[] FSpool;
		protected internal byte[] FHashFuncOID;
		/// <summary>
		/// Zero means AdjustContextProps leaves the salt-size property out of the parameters; any
		/// other value is sent as an integer buffer for PSS only.
		/// </summary>
		protected internal int FSaltSize;
		/// <summary>
		/// Zero means the trailer-field property is not sent; any other value goes to the provider
		/// only under PSS.
		/// </summary>
		protected internal int FTrailerField;
		/// <summary>
		/// Algorithm number for the mask generation function; AdjustContextProps turns it into an
		/// OID for PSS only and skips it when zero, while OAEP never sends it at Init.
		/// </summary>
		protected internal int FMGFAlgorithm;
		/// <summary>
		/// Sent as bytes to the provider under OAEP only; Reset sets it to an empty string.
		/// </summary>
		protected internal string FStrLabel;



		/// <summary>
		/// Fills Params before each Init: the prefix flag and hash-function OID go in for every
		/// scheme; non-pure schemes add the hash algorithm OID from FHashAlg and a scheme tag plus
		/// that scheme's own settings; pure uses SB_OID_SSL3 as its hash algorithm. For example,
		/// PSS with FSaltSize 20 and the other two fields at zero adds the scheme tag and a
		/// salt-size buffer only.
		/// </summary>
		protected internal override void AdjustContextProps(SBCryptoProv.TElCPParameters Params)
        {
			base.AdjustContextProps(Params);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(this.FUseAlgorithmPrefix), 0);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, this.FHashFuncOID, 0);
			// Only the pure scheme takes the else branch, so its hash algorithm never comes from
			// FHashAlg.
			if (this.FCryptoType != TSBRSAPublicKeyCryptoType.rsapktPure)
            {
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(this.FHashAlg), 0);
				if (this.FCryptoType == TSBRSAPublicKeyCryptoType.rsapktOAEP)
                {
					Params.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, __Global.SB_ALGSCHEME_OAEP, 0);
					// The label string is turned into bytes here, and GetStrLabel turns the
					// context's bytes back into a string.
					Params.Add(SBCryptoProv.__Global.SB_CTXPROP_STR_LABEL, SBUtils.__Global.BytesOfString(this.FStrLabel), 0);
				}
				else if (this.FCryptoType == TSBRSAPublicKeyCryptoType.rsapktPSS)
                {
					Params.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, __Global.SB_ALGSCHEME_PSS, 0);
					// Each of the three PSS settings is optional; a zero field is left out of
					// Params entirely, so it is not sent as a zero value.
					if (this.FSaltSize != 0)
                    {
						Params.Add(SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FSaltSize), 0);
					}
					if (this.FTrailerField != 0)
                    {
						Params.Add(SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD, SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FTrailerField), 0);
					}
					if (this.FMGFAlgorithm != 0)
                    {
						Params.Add(SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(this.FMGFAlgorithm), 0);
					}
				}
                else if (this.FCryptoType == TSBRSAPublicKeyCryptoType.rsapktPKCS1)
                {
					Params.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, __Global.SB_ALGSCHEME_PKCS1, 0);
				}
			}
            else
            {
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.SB_OID_SSL3, 0);
			}
		}

		/// <summary>
		/// Requires signing support, RSA key material holding a secret key, and a detached request;
		/// any failure throws before the spool or context is touched. On success FContext holds the
		/// signing context that SignUpdate and SignFinal use.
		/// </summary>
		protected internal override void SignInit(bool Detached)
        {
			if (!this.FSupportsSigning)
            {
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (!(this.FKeyMaterial is TElRSAKeyMaterial))
            {
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!(this.FKeyMaterial.SecretKey))
            {
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Non-detached signing is rejected outright, so Detached is always true when it
			// reaches the provider below.
			if (!Detached)
            {
				throw new EElPublicKeyCryptoError("Only detached signatures are supported");
			}
			// Emptying the spool keeps output from an earlier operation on this object out of the
			// new signature.
			SBUtils.__Global.SetLength(ref this.FSpool, 0);
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
            {
				this.AdjustContextProps(Params);
				// The provider is chosen for detached signing with the parameters just built, and
				// its context becomes FContext for the later Update and Final calls.
				this.FContext = this.GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoSignDetached, 29697, Params).SignInit(29697, this.FKeyMaterial.FCryptoKey, Detached, Params, (SBUtils.TSBProgressFunc)(null), null);
			}
			finally
            {
				// Params is freed in the finally block, so it is released whether provider lookup
				// or SignInit succeeds or throws.
				object __temp_stmt_1 = null;
				__temp_stmt_1 = Params;
				SBUtils.__Global.FreeAndNil(ref __temp_stmt_1);
				Params = (SBCryptoProv.TElCPParameters)(__temp_stmt_1);
			}
		}

		/// <summary>
		/// Uses two provider calls: the first, with a null destination and size 0, reports through
		/// DestSize how many bytes this chunk will produce; the spool then grows by that amount,
		/// and the second call writes at the old end. For example, with 10 spooled bytes and a
		/// reported size of 5, the spool grows to 15 and the write starts at index 10.
		/// </summary>
		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
        {
			byte[] Dest = null;
			SBCryptoProv.TElCustomCryptoProvider prov0 = FContext.CryptoProvider;
			int DestSize = 0;
			prov0.SignUpdate(this.FContext, Buffer, Index, Size, ref Dest, 0, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			int l = 0;
			byte[] FSpool = this.FSpool;
			if (FSpool != null)
				l = FSpool.Length;
			int oldSize = l;
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			prov0.SignUpdate(this.FContext, Buffer, Index, Size, ref this.FSpool, oldSize, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			// Trims the spool to the byte count the second call actually reported, in case it
			// wrote fewer bytes than the size query promised.
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
		}

		/// <summary>
		/// Runs the same size-query-then-write pattern for the provider's final output, sends the
		/// whole spool (all earlier Update output plus this final part) to the output, and then
		/// releases the context.
		/// </summary>
		protected internal override void SignFinal()
        {
			byte[] Dest = null;
			SBUtils.TSBProgressFunc progressFunc = null;
			if (this.FWorkingThread != null)
				progressFunc = new SBUtils.TSBProgressFunc((this.FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler);
			else
				progressFunc = null;
			SBCryptoProv.TElCustomCryptoProvider prov0 = FContext.CryptoProvider;
			int DestSize = 0;
			prov0.SignFinal(this.FContext, ref Dest, 0, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			int l = 0;
			byte[] FSpool = this.FSpool;
			if (FSpool != null)
				l = FSpool.Length;
			int oldSize = l;
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			prov0.SignFinal(this.FContext, ref this.FSpool, oldSize, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			// oldSize + DestSize equals the trimmed spool length, so the whole spool is written in
			// this single call.
			this.WriteToOutput(this.FSpool, 0, oldSize + DestSize);
			// Releasing through a ref clears FContext, so later property setters stop pushing
			// values to a provider context until the next Init.
			this.FContext.CryptoProvider.ReleaseCryptoContext(ref this.FContext);
		}

		/// <summary>
		/// Needs only RSA key material, not a secret key, so a public-only key can encrypt; the key
		/// kind is checked before the support flag.
		/// </summary>
		protected internal override void EncryptInit()
        {
			if (!(this.FKeyMaterial is TElRSAKeyMaterial))
            {
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!this.FSupportsEncryption)
            {
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			SBUtils.__Global.SetLength(ref this.FSpool, 0);
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
            {
				this.AdjustContextProps(Params);
				// The encryption context stored here is used by EncryptUpdate and EncryptFinal;
				// Params is freed in finally either way.
				this.FContext = this.GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoEncrypt, 29697, Params).EncryptInit(29697, 0, this.FKeyMaterial.FCryptoKey, Params, (SBUtils.TSBProgressFunc)(null), null);
			}
			finally
            {
				object __temp_stmt_3 = null;
				__temp_stmt_3 = Params;
				SBUtils.__Global.FreeAndNil(ref __temp_stmt_3);
				Params = (SBCryptoProv.TElCPParameters)(__temp_stmt_3);
			}
		}

		/// <summary>
		/// Size query with a null destination, then a grow of the spool and a second call that
		/// writes at the old end, then a trim to the reported count: the same pattern as
		/// SignUpdate.
		/// </summary>
		protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
        {
			byte[] Dest = null;
			SBCryptoProv.TElCustomCryptoProvider prov1 = FContext.CryptoProvider;
			int DestSize = 0;
			prov1.EncryptUpdate(this.FContext, Buffer, Index, Size, ref Dest, 0, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			int l = 0;
			byte[] FSpool = this.FSpool;
			if (FSpool != null)
				l = FSpool.Length;
			int oldSize = l;
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			prov1.EncryptUpdate(this.FContext, Buffer, Index, Size, ref this.FSpool, oldSize, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
		}

		/// <summary>
		/// Appends the provider's final ciphertext to the spool, writes the whole spool to the
		/// output and releases the context, which ends the operation.
		/// </summary>
		protected internal override void EncryptFinal()
        {
			byte[] Dest = null;
			SBUtils.TSBProgressFunc progressFunc = null;
			if (this.FWorkingThread != null)
				progressFunc = new SBUtils.TSBProgressFunc((this.FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler);
			else
				progressFunc = null;
			SBCryptoProv.TElCustomCryptoProvider prov2 = FContext.CryptoProvider;
			int DestSize = 0;
			prov2.EncryptFinal(this.FContext, ref Dest, 0, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			int l = 0;
			byte[] FSpool = this.FSpool;
			if (FSpool != null)
				l = FSpool.Length;
			int oldSize = l;
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			prov2.EncryptFinal(this.FContext, ref this.FSpool, oldSize, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			this.WriteToOutput(this.FSpool, 0, oldSize + DestSize);
			this.FContext.CryptoProvider.ReleaseCryptoContext(ref this.FContext);
		}

		/// <summary>
		/// Decryption needs a secret key on top of RSA key material and encryption support; the
		/// checks run in that order, and the first failure throws.
		/// </summary>
		protected internal override void DecryptInit()
        {
			if (!this.FSupportsEncryption)
            {
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (!(this.FKeyMaterial is TElRSAKeyMaterial))
            {
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!(this.FKeyMaterial.SecretKey))
            {
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref this.FSpool, 0);
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
            {
				this.AdjustContextProps(Params);
				// Opens the decryption context used by DecryptUpdate and DecryptFinal; Params is
				// released in finally on every path.
				this.FContext = this.GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoDecrypt, 29697, Params).DecryptInit(29697, 0, this.FKeyMaterial.FCryptoKey, Params, (SBUtils.TSBProgressFunc)(null), null);
			}
			finally
            {
				object __temp_stmt_7 = null;
				__temp_stmt_7 = Params;
				SBUtils.__Global.FreeAndNil(ref __temp_stmt_7);
				Params = (SBCryptoProv.TElCPParameters)(__temp_stmt_7);
			}
		}

		/// <summary>
		/// Appends this chunk's plaintext output with the two-call size-then-write pattern used by
		/// every Update method here.
		/// </summary>
		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
        {
			byte[] Dest = null;
			SBCryptoProv.TElCustomCryptoProvider prov3 = FContext.CryptoProvider;
			int DestSize = 0;
			prov3.DecryptUpdate(this.FContext, Buffer, Index, Size, ref Dest, 0, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			int l = 0;
			byte[] FSpool = this.FSpool;
			if (FSpool != null)
				l = FSpool.Length;
			int oldSize = l;
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			prov3.DecryptUpdate(this.FContext, Buffer, Index, Size, ref this.FSpool, oldSize, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
		}

		/// <summary>
		/// Completes decryption: final provider output is appended, the full spool is written out,
		/// and the context is released.
		/// </summary>
		protected internal override void DecryptFinal()
        {
			byte[] Dest = null;
			SBUtils.TSBProgressFunc progressFunc = null;
			if (this.FWorkingThread != null)
				progressFunc = new SBUtils.TSBProgressFunc((this.FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler);
			else
				progressFunc = null;
			SBCryptoProv.TElCustomCryptoProvider prov4 = FContext.CryptoProvider;
			int DestSize = 0;
			prov4.DecryptFinal(this.FContext, ref Dest, 0, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			int l = 0;
			byte[] FSpool = this.FSpool;
			if (FSpool != null)
				l = FSpool.Length;
			int oldSize = l;
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			prov4.DecryptFinal(this.FContext, ref this.FSpool, oldSize, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			this.WriteToOutput(this.FSpool, 0, oldSize + DestSize);
			this.FContext.CryptoProvider.ReleaseCryptoContext(ref this.FContext);
		}

		/// <summary>
		/// Verification needs RSA key material holding a public key and signing support; the
		/// signature bytes go to the provider here at Init, while the signed data arrives later
		/// through VerifyUpdate. Detached is not checked in this method.
		/// </summary>
		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
			if (!(this.FKeyMaterial is TElRSAKeyMaterial))
            {
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!(this.FKeyMaterial.PublicKey))
            {
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!this.FSupportsSigning)
            {
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			SBUtils.__Global.SetLength(ref this.FSpool, 0);
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
            {
				this.AdjustContextProps(Params);
				// Signature, Index and SigSize are passed through unchanged, so the provider reads
				// the signature from Signature[Index .. Index+SigSize).
				this.FContext = this.GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoVerifyDetached, 29697, Params).VerifyInit(29697, this.FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params, (SBUtils.TSBProgressFunc)(null), null);
			}
			finally
            {
				object __temp_stmt_11 = null;
				__temp_stmt_11 = Params;
				SBUtils.__Global.FreeAndNil(ref __temp_stmt_11);
				Params = (SBCryptoProv.TElCPParameters)(__temp_stmt_11);
			}
		}

		/// <summary>
		/// Feeds signed data to the provider and spools any bytes it returns, using the same
		/// two-call pattern as the other Update methods.
		/// </summary>
		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
			byte[] Dest = null;
			SBCryptoProv.TElCustomCryptoProvider prov5 = FContext.CryptoProvider;
			int DestSize = 0;
			prov5.VerifyUpdate(this.FContext, Buffer, Index, Size, ref Dest, 0, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			int l = 0;
			byte[] FSpool = this.FSpool;
			if (FSpool != null)
				l = FSpool.Length;
			int oldSize = l;
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			prov5.VerifyUpdate(this.FContext, Buffer, Index, Size, ref this.FSpool, oldSize, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
		}

		/// <summary>
		/// Unlike the other Final methods, this one returns the provider's verdict and never writes
		/// the spool to the output.
		/// </summary>
		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
        {
			byte[] Dest = null;
			SBUtils.TSBProgressFunc progressFunc = null;
			if (this.FWorkingThread != null)
				progressFunc = new SBUtils.TSBProgressFunc((this.FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler);
			else
				progressFunc = null;
			SBCryptoProv.TElCustomCryptoProvider prov6 = FContext.CryptoProvider;
			int DestSize = 0;
			prov6.VerifyFinal(this.FContext, ref Dest, 0, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			int l = 0;
			byte[] FSpool = this.FSpool;
			if (FSpool != null)
				l = FSpool.Length;
			int oldSize = l;
			SBUtils.__Global.SetLength(ref this.FSpool, oldSize + DestSize);
			int RetVal = prov6.VerifyFinal(this.FContext, ref this.FSpool, oldSize, ref DestSize, null, (SBUtils.TSBProgressFunc)(null), null);
			// The provider's integer result maps to a verdict: 0 success, 1 invalid signature, 2
			// key not found; any other value, negatives included, becomes a general failure.
			TSBPublicKeyVerificationResult result; switch (RetVal) { case 0:  result = TSBPublicKeyVerificationResult.pkvrSuccess; break;  case 1:  result = TSBPublicKeyVerificationResult.pkvrInvalidSignature; break;  case 2:  result = TSBPublicKeyVerificationResult.pkvrKeyNotFound; break;  default:  result = TSBPublicKeyVerificationResult.pkvrFailure; break; }; 
			// The context is released before returning, so FContext is cleared whatever the
			// verdict.
			this.FContext.CryptoProvider.ReleaseCryptoContext(ref this.FContext);
			return result;
		}

		/// <summary>
		/// Returns the RSA modulus length in whole bytes after rejecting requests that cannot work.
		/// For example, a 2048-bit key allows at most 256 input bytes to encrypt or decrypt, allows
		/// at most 245 bytes of hash input to sign, and estimates 256 output bytes.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
        {
			TElRSAPublicKeyCrypto __with_1 = this;
			// Non-detached sign and verify are refused for PKCS#1 and PSS; the pure and OAEP types
			// pass this check.
			if (new PList<TSBPublicKeyOperation>() { TSBPublicKeyOperation.pkoVerify, TSBPublicKeyOperation.pkoSign }.Contains(Operation))
            {
				if (__with_1.CryptoType == TSBRSAPublicKeyCryptoType.rsapktPKCS1 || __with_1.CryptoType == TSBRSAPublicKeyCryptoType.rsapktPSS)
                {
					throw new EElPublicKeyCryptoError("Only detached signatures are supported");
				}
			}
			if (!(__with_1.KeyMaterial is TElRSAKeyMaterial))
            {
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Bits >> 3 rounds down: a 2047-bit key gives a 255-byte limit, while 2048 bits gives
			// 256.
			if (new PList<TSBPublicKeyOperation>() { TSBPublicKeyOperation.pkoEncrypt, TSBPublicKeyOperation.pkoDecrypt }.Contains(Operation) && InSize > (__with_1.KeyMaterial.Bits >> 3))
            {
				throw new EElPublicKeyCryptoError("Input is too long");
			}
			// Only applies when signing pre-hashed input; reserves 11 bytes of the modulus, so
			// 1024 bits allows 128 - 11 = 117 bytes.
			if (Operation == TSBPublicKeyOperation.pkoSign && __with_1.InputIsHash && InSize > ((__with_1.KeyMaterial.Bits >> 3) - 11))
            {
				throw new EElPublicKeyCryptoError("Input is too long");
			}
			// Adding 7 before the shift rounds up to whole bytes: 2047 bits gives 256, 2048 gives
			// 256 and 2049 gives 257.
			return (__with_1.KeyMaterial.Bits + 7) >> 3;
		}

		/// <summary>
		/// The static query forwards to the shared MetaClass instance, so it always agrees with the
		/// metaclass override below.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
        {
			return TElRSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
			return TElRSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal static string GetName()
        {
			return TElRSAPublicKeyCrypto.MetaClass.fInstance.GetName();
		}

		protected internal static string GetDescription()
        {
			return TElRSAPublicKeyCrypto.MetaClass.fInstance.GetDescription();
		}

		/// <summary>
		/// Sets defaults: PKCS#1 type, binary encodings, prefix on, empty hash-function OID and
		/// label, zero PSS settings. Both support flags are cleared, so a constructor must set them
		/// after calling this.
		/// </summary>
		protected internal void Reset()
        {
			this.FSupportsEncryption = false;
			this.FSupportsSigning = false;
			this.FInputIsHash = false;
			this.FUseAlgorithmPrefix = true;
			this.FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
			this.FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			this.FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			this.FHashFuncOID = SBUtils.__Global.EmptyArray();
			this.FSaltSize = 0;
			this.FMGFAlgorithm = 0;
			this.FTrailerField = 0;
			this.FStrLabel = "";
		}

		protected internal override bool GetSupportsEncryption()
        {
			return this.FSupportsEncryption;
		}

		protected internal override bool GetSupportsSigning()
        {
			return this.FSupportsSigning;
		}

		/// <summary>
		/// Silently ignores the call while an operation is busy; otherwise it accepts only RSA key
		/// material and throws for any other kind.
		/// </summary>
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
        {
			if (this.FBusy)
            {
				return;
			}
			if (!(Material is TElRSAKeyMaterial))
            {
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			this.FKeyMaterial = Material;
		}

		/// <summary>
		/// Ignored while busy. Both support flags are set and then narrowed: PSS drops encryption
		/// and OAEP drops signing. If a context is live, the scheme tag is updated to match, and
		/// pure switches the context's hash algorithm to SB_OID_SSL3, as AdjustContextProps does at
		/// Init.
		/// </summary>
		protected internal void SetCryptoType(TSBRSAPublicKeyCryptoType Value)
        {
			if (this.FBusy)
            {
				return;
			}
			this.FCryptoType = Value;
			this.FSupportsEncryption = true;
			this.FSupportsSigning = true;
			if (Value == TSBRSAPublicKeyCryptoType.rsapktPSS)
            {
				this.FSupportsEncryption = false;
			}
            else if (Value == TSBRSAPublicKeyCryptoType.rsapktOAEP)
            {
				this.FSupportsSigning = false;
			}
			else if (Value == TSBRSAPublicKeyCryptoType.rsapktPure && this.FContext != null)
            {
				this.FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.SB_OID_SSL3);
			}
			if (this.FContext != null)
            {
				if (this.FCryptoType == TSBRSAPublicKeyCryptoType.rsapktOAEP)
                {
					this.FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, __Global.SB_ALGSCHEME_OAEP);
				}
				else if (this.FCryptoType == TSBRSAPublicKeyCryptoType.rsapktPSS)
                {
					this.FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, __Global.SB_ALGSCHEME_PSS);
				}
				else if (this.FCryptoType == TSBRSAPublicKeyCryptoType.rsapktPKCS1)
                {
					this.FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, __Global.SB_ALGSCHEME_PKCS1);
				}
			}
		}

		/// <summary>
		/// Ignored while busy; otherwise it stores the flag and forwards it as a boolean buffer to
		/// any live context.
		/// </summary>
		protected internal void SetUseAlgorithmPrefix(bool Value)
        {
			if (this.FBusy)
            {
				return;
			}
			this.FUseAlgorithmPrefix = Value;
			if (this.FContext != null)
            {
				this.FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
			}
		}

		/// <summary>
		/// Ignored while busy; the field gets the result of CloneArray, while a live context is
		/// given Value itself.
		/// </summary>
		protected internal void SetHashFuncOID(byte[] Value)
        {
			if (this.FBusy)
            {
				return;
			}
			this.FHashFuncOID = SBUtils.__Global.CloneArray(Value);
			if (this.FContext != null)
            {
				this.FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, Value);
			}
		}

		/// <summary>
		/// While busy it returns the cached field unchanged; otherwise a live context is asked for
		/// its current salt size, and the answer both refreshes the cache and is returned. With no
		/// context, the last stored value comes back.
		/// </summary>
		protected internal int GetSaltSize()
        {
			int result = this.FSaltSize;
			if (this.FBusy)
            {
				return result;
			}
			if (this.FContext != null)
            {
				this.FSaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(this.FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE, null), 0);
				result = this.FSaltSize;
			}
			return result;
		}

		/// <summary>
		/// Stores the value and, if a context is live, sends it as an integer buffer; a busy object
		/// ignores the call.
		/// </summary>
		protected internal void SetSaltSize(int Value)
        {
			if (this.FBusy)
            {
				return;
			}
			this.FSaltSize = Value;
			if (this.FContext != null)
            {
				this.FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FSaltSize));
			}
		}

		/// <summary>
		/// Reads the label back from a live context as a string and caches it; busy or context-free
		/// calls return the stored field.
		/// </summary>
		protected internal string GetStrLabel()
        {
			string result = this.FStrLabel;
			if (this.FBusy)
            {
				return result;
			}
			if (this.FContext != null)
            {
				this.FStrLabel = SBUtils.__Global.StringOfBytes(this.FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_STR_LABEL, null));
				result = this.FStrLabel;
			}
			return result;
		}

		/// <summary>
		/// Ignored while busy; stores the label and pushes its bytes to any live context.
		/// </summary>
		protected internal void SetStrLabel(string Value)
        {
			if (this.FBusy)
            {
				return;
			}
			this.FStrLabel = Value;
			if (this.FContext != null)
            {
				this.FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_STR_LABEL, SBUtils.__Global.BytesOfString(this.FStrLabel));
			}
		}

		/// <summary>
		/// Same read-back rule as GetSaltSize: a live, non-busy context supplies the trailer field
		/// and refreshes the cache.
		/// </summary>
		protected internal int GetTrailerField()
        {
			int result = this.FTrailerField;
			if (this.FBusy)
            {
				return result;
			}
			if (this.FContext != null)
            {
				this.FTrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(this.FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD, null), 0);
				result = this.FTrailerField;
			}
			return result;
		}

		/// <summary>
		/// Stores the trailer field and pushes it as an integer buffer to a live context; ignored
		/// while busy.
		/// </summary>
		protected internal void SetTrailerField(int Value)
        {
			if (this.FBusy)
            {
				return;
			}
			this.FTrailerField = Value;
			if (this.FContext != null)
            {
				this.FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD, SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FTrailerField));
			}
		}

		/// <summary>
		/// The context holds the mask generation function as an OID, so it is mapped back to an
		/// algorithm number before caching and returning it.
		/// </summary>
		protected internal int GetMGFAlgorithm()
        {
			int result = this.FMGFAlgorithm;
			if (this.FBusy)
            {
				return result;
			}
			if (this.FContext != null)
            {
				this.FMGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(this.FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM, null), false);
				result = this.FMGFAlgorithm;
			}
			return result;
		}

		/// <summary>
		/// Converts the algorithm number to an OID before pushing it to a live context; ignored
		/// while busy.
		/// </summary>
		protected internal void SetMGFAlgorithm(int Value)
        {
			if (this.FBusy)
            {
				return;
			}
			this.FMGFAlgorithm = Value;
			if (this.FContext != null)
            {
				this.FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(this.FMGFAlgorithm));
			}
		}

		/// <summary>
		/// Passes a null manager to the main OID-based constructor, which does all the scheme
		/// selection.
		/// </summary>
		public TElRSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(OID, (SBCryptoProv.TElCustomCryptoProviderManager)null, CryptoProvider)
        {
		}

		/// <summary>
		/// Passes a null manager to the main number-based constructor.
		/// </summary>
		public TElRSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(Alg, (SBCryptoProv.TElCustomCryptoProviderManager)null, CryptoProvider)
        {
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElRSAPublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// Defaults to the plain RSA encryption OID, which selects PKCS#1 with signing and
		/// encryption both enabled.
		/// </summary>
		public TElRSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(SBConstants.__Global.SB_OID_RSAENCRYPTION, CryptoProvider)
        {
			this.FHashFuncOID = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Resets state, then maps the OID to a scheme: the listed RSA and hash-with-RSA OIDs give
		/// PKCS#1 with both capabilities, the PSS OID gives signing only, the OAEP OID gives
		/// encryption only, and any other OID throws with its text form. The hash algorithm is then
		/// derived from the OID's algorithm number.
		/// </summary>
		public TElRSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
        {
			TElRSAPublicKeyCrypto __with_1 = this;
			// Reset has to run before the branches below, because it clears the support flags and
			// type that they set.
			Reset();
			FHashFuncOID = SBUtils.__Global.EmptyArray();
			this.FOID = OID;
			this.FSaltSize = 0;
			this.FMGFAlgorithm = 0;
			this.FTrailerField = 0;
			if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSA) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160_ISO9796) 
                || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160))
            {
				__with_1.FSupportsSigning = true;
				__with_1.FSupportsEncryption = true;
				__with_1.FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
			}
            else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAPSS))
            {
				__with_1.FSupportsSigning = true;
				__with_1.FSupportsEncryption = false;
				__with_1.FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
			}
            else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAOAEP))
            {
				__with_1.FSupportsSigning = false;
				__with_1.FSupportsEncryption = true;
				__with_1.FCryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
			}
            else
            {
				throw new EElPublicKeyCryptoError(String.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
			}
			// Runs only when the OID was accepted; the hash algorithm comes from the OID's
			// signature algorithm, so the plain encryption OID gets whatever
			// GetHashAlgorithmBySigAlgorithm returns for it.
			FHashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(SBConstants.__Global.GetAlgorithmByOID(OID, false));
		}

		/// <summary>
		/// Maps an algorithm number to a scheme and OID: numbers in the list give PKCS#1, 11 gives
		/// PSS and 12 gives OAEP. A number that yields no OID throws "Unsupported algorithm".
		/// </summary>
		public TElRSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
        {
			TElRSAPublicKeyCrypto __with_2 = this;
			Reset();
			FHashFuncOID = SBUtils.__Global.EmptyArray();
			// Starting from an empty OID lets the check at the end catch both unknown numbers and
			// listed numbers that neither OID table can resolve.
			this.FOID = SBUtils.__Global.EmptyArray();
			if (new PList<int>() { 0, 1, 2, 3, 7, 8, 9, 10, 48, 49, 50, 51, 62, 63, 64, 65, 66, 67, 68, 69, 13, 33 }.Contains(Alg))
            {
				__with_2.FSupportsSigning = true;
				__with_2.FSupportsEncryption = true;
				__with_2.FOID = SBConstants.__Global.GetOIDByPKAlgorithm(Alg);
				// The public-key table is tried first; the signature table is used only when it
				// returns an empty OID.
				if (SBUtils.__Global.Length(__with_2.FOID) == 0)
                {
					__with_2.FOID = SBConstants.__Global.GetOIDBySigAlgorithm(Alg);
				}
				__with_2.FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
			}
            else if (Alg == 11)
            {
				__with_2.FSupportsSigning = true;
				__with_2.FSupportsEncryption = false;
				__with_2.FOID = SBConstants.__Global.SB_OID_RSAPSS;
				__with_2.FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
			}
            else if (Alg == 12)
            {
				__with_2.FSupportsSigning = false;
				__with_2.FSupportsEncryption = true;
				__with_2.FOID = SBConstants.__Global.SB_OID_RSAOAEP;
				__with_2.FCryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
			}
			// Also catches listed numbers whose lookup in both tables gave an empty OID; the
			// support flags set above do not prevent the throw.
			if (SBUtils.__Global.CompareContent(FOID, SBUtils.__Global.EmptyArray()))
            {
				throw new EElPublicKeyCryptoError(String.Format("Unsupported algorithm: {0}", Alg));
			}
			FHashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Alg);
		}

		/// <summary>
		/// Uses the plain RSA encryption OID with the given manager and provider.
		/// </summary>
		public TElRSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(SBConstants.__Global.SB_OID_RSAENCRYPTION, Manager, CryptoProvider)
        {
			FHashFuncOID = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Releases the OID, spool and hash-function arrays before the base class tears down its
		/// own state.
		/// </summary>
		public override void Destroy()
        {
			SBUtils.__Global.ReleaseArrays(ref FOID, ref FSpool, ref FHashFuncOID);
			base.Destroy();
		}

		/// <summary>
		/// Copies scheme settings from an algorithm identifier through this object's properties, so
		/// setters that check busy ignore them during an operation and push them to a live context
		/// otherwise. Plain RSA identifiers carry only the hash, OAEP adds label and MGF, and PSS
		/// adds salt, trailer and MGF; other identifiers throw.
		/// </summary>
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
        {
			TElRSAPublicKeyCrypto __with_3 = this;
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier)
            {
				__with_3.HashAlgorithm = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier).HashAlgorithm;
			}
            else if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier)
            {
				__with_3.HashAlgorithm = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier).HashAlgorithm;
				__with_3.StrLabel = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier).StrLabel;
				__with_3.MGFAlgorithm = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier).MGF;
			}
            else if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
            {
				__with_3.HashAlgorithm = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).HashAlgorithm;
				__with_3.SaltSize = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).SaltSize;
				__with_3.TrailerField = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).TrailerField;
				__with_3.MGFAlgorithm = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).MGF;
			}
            else
            {
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}
		}

		/// <summary>
		/// Writes settings into an algorithm identifier through the getters, so values held in a
		/// live, non-busy context are read back and cached first. The field set per identifier type
		/// mirrors LoadParameters, and unknown identifier types throw.
		/// </summary>
		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
        {
			TElRSAPublicKeyCrypto __with_4 = this;
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier)
            {
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier).HashAlgorithm = __with_4.HashAlgorithm;
			}
            else if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier)
            {
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier).HashAlgorithm = __with_4.HashAlgorithm;
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier).StrLabel = __with_4.StrLabel;
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier).MGF = __with_4.MGFAlgorithm;
			}
            else if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
            {
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).HashAlgorithm = __with_4.HashAlgorithm;
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).SaltSize = __with_4.SaltSize;
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).TrailerField = __with_4.TrailerField;
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).MGF = __with_4.MGFAlgorithm;
			}
            else
            {
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}
		}

		/// <summary>
		/// Has a provider chosen for key decryption unwrap EncKey with this object's RSA key, then
		/// accepts the result only if its provider reports algorithm class 1 or 2, wrapping it as
		/// symmetric key material. Any other class releases the unwrapped key and throws, so the
		/// caller gets no key.
		/// </summary>
		public override SBCustomCrypto.TElKeyMaterial DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams)
        {
			TElRSAPublicKeyCrypto __with_5 = this;
			SBCryptoProv.TElCustomCryptoProvider Provider = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoDecryptKey, 29697, null);
			// The RSA key's own algorithm number is turned into an OID and passed with empty
			// parameters alongside the encrypted key's algorithm OID and parameters.
			SBCryptoProv.TElCustomCryptoKey Key = Provider.DecryptKey(EncKey, EncKeyStartIndex, EncKeySize, EncKeyAlgOID, EncKeyAlgParams, __with_5.KeyMaterial.FCryptoKey, SBConstants.__Global.GetOIDByAlgorithm(__with_5.KeyMaterial.FCryptoKey.Algorithm), SBUtils.__Global.EmptyArray(), null, null, null);
			int AlgCls = Key.CryptoProvider.GetAlgorithmClass(Key.Algorithm);
			SBCustomCrypto.TElKeyMaterial KeyMat = null;
			if ((AlgCls == 1) || (AlgCls == 2))
            {
				KeyMat = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Key, (SBCryptoProv.TElCustomCryptoProvider)null);
			}
            else
            {
				Key.CryptoProvider.ReleaseKey(ref Key);
				throw new EElPublicKeyCryptoError("Unsupported key material");
			}

			return KeyMat;
		}

		/// <summary>
		/// Setting the type goes through SetCryptoType, which also changes the support flags; a
		/// busy object ignores it.
		/// </summary>
		public TSBRSAPublicKeyCryptoType CryptoType
        {
			get { return FCryptoType; }
			set
            {
				TElRSAPublicKeyCrypto __with_1 = this;
				__with_1.SetCryptoType(value);
			}
		}

		public bool UseAlgorithmPrefix
        {
			get { return FUseAlgorithmPrefix; }
			set
            {
				TElRSAPublicKeyCrypto __with_2 = this;
				__with_2.SetUseAlgorithmPrefix(value);
			}
		}

		/// <summary>
		/// The getter returns the stored array itself; the setter stores it through SetHashFuncOID.
		/// </summary>
		public byte[] HashFuncOID
        {
			get { return FHashFuncOID; }
			set
            {
				TElRSAPublicKeyCrypto __with_3 = this;
				__with_3.SetHashFuncOID(value);
			}
		}

		/// <summary>
		/// Reads may refresh the cached value from a live context, so the result can differ from
		/// the last value set.
		/// </summary>
		public int SaltSize
        {
			get
            {
				TElRSAPublicKeyCrypto __with_4 = this;
				return __with_4.GetSaltSize();
			}
			set
            {
				TElRSAPublicKeyCrypto __with_5 = this;
				__with_5.SetSaltSize(value);
			}
		}

		/// <summary>
		/// Reads may refresh the cached label from a live context; writes are ignored while busy.
		/// </summary>
		public string StrLabel
        {
			get
            {
				TElRSAPublicKeyCrypto __with_6 = this;
				return __with_6.GetStrLabel();
			}
			set
            {
				TElRSAPublicKeyCrypto __with_7 = this;
				__with_7.SetStrLabel(value);
			}
		}

		public int TrailerField
        {
			get
            {
				TElRSAPublicKeyCrypto __with_8 = this;
				return __with_8.GetTrailerField();
			}
			set
            {
				TElRSAPublicKeyCrypto __with_9 = this;
				__with_9.SetTrailerField(value);
			}
		}

		/// <summary>
		/// Values are algorithm numbers, while the provider context holds them as OIDs; the getter
		/// and setter convert between the two.
		/// </summary>
		public int MGFAlgorithm
        {
			get
            {
				TElRSAPublicKeyCrypto __with_10 = this;
				return __with_10.GetMGFAlgorithm();
			}
			set
            {
				TElRSAPublicKeyCrypto __with_11 = this;
				__with_11.SetMGFAlgorithm(value);
			}
		}

		/// <summary>
		/// Returns the shared singleton, which the static IsAlgorithmSupported, GetName and
		/// GetDescription methods also use.
		/// </summary>
		public override SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass GetMetaClass() {
			return TElRSAPublicKeyCrypto.MetaClass.fInstance;
		}

		/// <summary>
		/// Gives class-level answers (supported algorithms, name, description) and factory methods
		/// that build instances without naming this type directly.
		/// </summary>
		public class MetaClass : SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass {

			/// <summary>
			/// One shared instance created when the class is first used; the Instance property and
			/// the static wrappers all return or use it.
			/// </summary>
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass() {
			}

			public static MetaClass Instance {
				get { return fInstance; }
			}

			public override System.Type ActualType {
				get { return typeof(TElRSAPublicKeyCrypto); }
			}

			/// <summary>
			/// Accepts the listed numbers, including 11 and 12 for PSS and OAEP, and also 29697,
			/// the algorithm number every Init passes to the provider.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int Alg)
            {
				return new PList<int>() { 0, 1, 2, 3, 7, 8, 9, 10, 48, 49, 50, 51, 62, 63, 64, 65, 66, 67, 68, 69, 11, 12 }.Contains(Alg) || (Alg == 29697);
			}

			/// <summary>
			/// Accepts the same OIDs the OID-based constructor handles, so every OID that passes
			/// here is also accepted there.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
				return
                    SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAPSS)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAOAEP)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160_ISO9796)
				    || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160);
			}

			protected internal override string GetName()
            {
				return "RSA";
			}

			protected internal override string GetDescription()
            {
				return "Implements base RSA encrypting and signing functionality";
			}

			/// <summary>
			/// Each factory overload forwards its arguments unchanged to the matching constructor,
			/// so the scheme selection and exceptions are the constructor's.
			/// </summary>
			public override object @new(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElRSAPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object @new(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElRSAPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElRSAPublicKeyCrypto(CryptoProvider);
			}

			public override object @new(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElRSAPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object @new(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElRSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElRSAPublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object @new() {
				return new TElRSAPublicKeyCrypto();
			}
		}
                
	}
}
