/*
 * Wraps a Windows CryptoAPI key, or key material held in memory as blobs and parameter arrays,
 * behind the library's generic crypto key interface. Public material comes in as FPublicKeyBlob,
 * and RefreshPublicKeyValues parses it into the RSA modulus and exponent or the DSA Y value.
 * Secret material lives in FPrivateKeyBlob, which is loaded from Windows by
 * LoadPrivateKeyFromWin32 only when export is first needed. Provider contexts get their PINs from
 * SetProvPINs, and option flags on the owning TElWin32CryptoProvider control context caching and
 * the provider choice for long RSA keys. Mode handling, algorithm changes and preparation raise an
 * unsupported-feature error, and disposal clears the key at most once.
 */
using System;
using System.Security;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using SBUtils;
using SBWinCrypt;
using SBRSA;
using SBCryptoProv;
using SBECCommon;
using SBASN1Tree;
using SBSHA;
using SBRandom;
using SBConstants;

namespace SBCryptoProvWin32
{
	internal partial class TElWin32CryptoKey : TElCustomCryptoKey
	{
		/// <summary>
		/// Provider type values passed to CryptAcquireContext, and the two CryptSetProvParam
		/// parameter ids that SetProvPINs uses to hand PINs to the provider.
		/// </summary>
		private const uint PROV_RSA_AES = 24;
		private const int PROV_RSA_FULL = 1;
		private const uint PP_KEYEXCHANGE_PIN = 32;
		private const uint PP_SIGNATURE_PIN = 33;
		/// <summary>
		/// Algorithm identifiers compared against FAlgorithm to choose the RSA or DSA branch in
		/// parsing, generation and Equals.
		/// </summary>
		private const int SB_ALGORITHM_PK_RSA = 29697;
		private const int SB_ALGORITHM_PK_DSA = 29698;
		private const byte SB_ASN1_INTEGER = 2;
		/// <summary>
		/// Error codes carried by the EElWin32CryptoProviderError exceptions raised in this class.
		/// </summary>
		private const int SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_FEATURE = 88066;
		private const int SB_CRYPTOPROVIDER_ERROR_INVALID_KEY_MATERIAL = 88070;
		private const int SB_CRYPTOPROVIDER_ERROR_BUFFER_TOO_SMALL = 88080;
		private const int SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_KEY_MATERIAL = 88085;
		private const int SB_CRYPTOPROVIDER_ERROR_EXPORT_SECRET_FAILED = 88107;
		/// <summary>
		/// Curve identifiers that SaveCNGPublicKeyBlob maps one-to-one onto the three CNG
		/// public-key magic headers below.
		/// </summary>
		private const int SB_EC_NIST_P256 = 25101;
		private const int SB_EC_NIST_P384 = 25102;
		private const int SB_EC_NIST_P521 = 25103;
		private const uint BCRYPT_ECDSA_PUBLIC_P256_MAGIC = 0x31534345;
		private const uint BCRYPT_ECDSA_PUBLIC_P384_MAGIC = 0x33534345;
		private const uint BCRYPT_ECDSA_PUBLIC_P521_MAGIC = 0x35534345;
		/// <summary>
		/// Library cipher mode values on the SB side and Windows cipher mode values on the CRYPT
		/// side, translated by GetWin32CipherMode.
		/// </summary>
		private const int SB_SYMENC_MODE_DEFAULT = 0;
		private const int SB_SYMENC_MODE_CBC = 2;
		private const int SB_SYMENC_MODE_CFB8 = 3;
		private const int SB_SYMENC_MODE_ECB = 5;
		private const uint CRYPT_MODE_CBC = 1;
		private const uint CRYPT_MODE_ECB = 2;
		private const uint CRYPT_MODE_CFB = 4;

		protected internal IntPtr FCertContext;
		/// <summary>
		/// When non-empty, GetIsExportable answers true without asking Windows, and ExportSecret
		/// copies this blob directly.
		/// </summary>
		protected internal byte[] FPrivateKeyBlob;
		/// <summary>
		/// Encoded public key that both RefreshPublicKeyValues and ExportPublic read; the RSA and
		/// DSA fields below are derived from it.
		/// </summary>
		protected internal byte[] FPublicKeyBlob;
		protected internal bool FRawPublicKey;
		/// <summary>
		/// RSA modulus and exponent, filled by RefreshPublicKeyValues and compared in Equals.
		/// </summary>
		protected internal byte[] FRSAM;
		protected internal byte[] FRSAE;
		/// <summary>
		/// DSA domain parameters and public value; all are normalised by TrimParams and compared in
		/// Equals.
		/// </summary>
		protected internal byte[] FDSAP;
		protected internal byte[] FDSAQ;
		protected internal byte[] FDSAG;
		protected internal byte[] FDSAY;
		protected internal int FAlgorithm;
		protected internal IntPtr FHandle;
		protected internal IntPtr FProv;
		protected internal IntPtr FCNGKeyHandle;
		protected internal IntPtr FCachedProv;
		protected internal IntPtr FCachedAESProv;
		protected internal uint FCachedKeySpec;
		protected internal IntPtr FCachedCNGKeyHandle;
		/// <summary>
		/// Symmetric key bytes and IV. GetValue and GetIV return these arrays directly, while
		/// SetValue stores a copy.
		/// </summary>
		protected internal byte[] FValue;
		protected internal byte[] FIV;
		protected internal bool FReleaseProv;
		protected internal int FProvType;
		protected internal string FProvName;
		protected internal string FContName;
		protected internal string FUserProvName;
		protected internal string FUserContName;
		/// <summary>
		/// PINs applied to a provider context by SetProvPINs; an empty or null array means no PIN
		/// is set.
		/// </summary>
		protected internal byte[] FKeyExchangePIN;
		protected internal byte[] FSignaturePIN;
		protected internal bool FImportedPrivateKey;
		protected internal bool FGeneratedPrivateKey;
		protected internal bool FReleaseContainer;
		/// <summary>
		/// Set by Persistentiate and not otherwise changed in this class.
		/// </summary>
		protected internal bool FDoPersistentiate;
		protected internal uint FLastKeySpec;
		protected internal uint FLastPubKeySpec;
		/// <summary>
		/// Guard that lets SecurityCriticalDispose run its cleanup at most once.
		/// </summary>
		protected internal bool FSecCriticalDisposed;
		protected internal TElECDomainParameters FECDomainParameters;
		protected internal bool FECPublicKey;
		protected internal bool FECSecretKey;
		/// <summary>
		/// EC public point coordinates and private scalar, read by Equals and, for QX and QY, by
		/// SaveCNGPublicKeyBlob.
		/// </summary>
		protected internal byte[] FECQX;
		protected internal byte[] FECQY;
		protected internal byte[] FECQ;
		protected internal byte[] FECD;
		protected internal bool FECCompressPoints;
		protected internal bool FECHybridPoints;
		protected internal bool FECStrictKeyValidation;
		protected internal int FHashAlgorithm;

		/// <summary>
		/// Opens container FContName with the default AES-type provider and no flags, and returns
		/// true when CryptAcquireContext returns nonzero. FLastKeySpec becomes 2 whether or not the
		/// call succeeded. PINs are applied only on success, because they need a valid context
		/// handle.
		/// </summary>
		[SecuritySafeCritical]
		protected internal bool AcquireKeyContextAES(ref IntPtr Prov)
		{
			TElWin32CryptoKey self = this;
			bool result;
			result = !(SBWinCrypt.__Global.CryptAcquireContext(ref Prov, FContName, null, PROV_RSA_AES, 0) == 0);
			FLastKeySpec = 2;
			if (result)
				self.SetProvPINs(Prov);
			return result;
		}

		/// <summary>
		/// Re-derives the parameter fields from FPublicKeyBlob. An empty or null blob leaves them
		/// unchanged, and algorithms other than RSA and DSA are ignored. RSA decoding takes two
		/// passes: the first only measures, and the second fills arrays of the measured size.
		/// </summary>
		[SecuritySafeCritical]
		protected internal void RefreshPublicKeyValues()
		{
			TElWin32CryptoKey self = this;
			byte[] VParsed = null;
			byte[] VIgnoredParsed = null;
			if (FPublicKeyBlob != null && FPublicKeyBlob.Length > 0)
			{
				if (self.Algorithm == SB_ALGORITHM_PK_RSA)
				{
					int M = 0;
					int E = 0;
					// Both output buffers are null here, and only the lengths written to M and E
					// are used. For example, a 256-byte modulus with exponent 65537 gives M = 256
					// and E = 3.
					SBRSA.__Global.DecodePublicKey(FPublicKeyBlob, ref VIgnoredParsed, ref M, ref VIgnoredParsed, ref E, ref VParsed, FRawPublicKey);
					// A zero length from the measuring pass means the blob could not be read, so
					// both values are cleared rather than left holding stale data.
					if (M <= 0 || E <= 0)
					{
						SBUtils.__Global.SetLength(ref FRSAM, 0);
						SBUtils.__Global.SetLength(ref FRSAE, 0);
						return;
					}
					SBUtils.__Global.SetLength(ref FRSAM, M);
					SBUtils.__Global.SetLength(ref FRSAE, E);
					if (SBRSA.__Global.DecodePublicKey(FPublicKeyBlob, ref FRSAM, ref M, ref FRSAE, ref E, ref VParsed, FRawPublicKey))
					{
						// The second pass may report shorter actual lengths than the first, so
						// both arrays are cut to what was written before trimming.
						SBUtils.__Global.SetLength(ref FRSAM, M);
						SBUtils.__Global.SetLength(ref FRSAE, E);
						self.TrimParams();
					}
					else
					{
						SBUtils.__Global.SetLength(ref FRSAM, 0);
						SBUtils.__Global.SetLength(ref FRSAE, 0);
					}
				}
				else
				{
					if (self.Algorithm == SB_ALGORITHM_PK_DSA)
					{
						TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							bool Found = false;
							// For DSA the blob must be exactly one ASN.1 INTEGER, whose content
							// becomes Y. Any other shape, or a parse failure, empties FDSAY.
							if (Tag.LoadFromBuffer(FPublicKeyBlob, 0, FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0))
							{
								if (Tag.Count == 1 && Tag.GetField(0).CheckType(SB_ASN1_INTEGER, false))
								{
									FDSAY = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content;
									Found = true;
								}
							}
							if (!Found)
							{
								SBUtils.__Global.SetLength(ref FDSAY, 0);
							}
						}
						finally
						{
							// FreeAndNil takes an object by reference, so the tag is passed
							// through an object-typed local.
							object TagObject = Tag;
							SBUtils.__Global.FreeAndNil(ref TagObject);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs every RSA and DSA parameter through TrimParam. All six are processed even when only
		/// one algorithm's fields were just updated.
		/// </summary>
		[SecuritySafeCritical]
		protected internal void TrimParams()
		{
			FRSAM = __Global.TrimParam(FRSAM);
			FRSAE = __Global.TrimParam(FRSAE);
			FDSAP = __Global.TrimParam(FDSAP);
			FDSAQ = __Global.TrimParam(FDSAQ);
			FDSAG = __Global.TrimParam(FDSAG);
			FDSAY = __Global.TrimParam(FDSAY);
		}

		[SecuritySafeCritical]
		protected internal bool IsContextCachingEnabled()
		{
			// Context caching follows the FCacheKeyContexts option only when the owner is a
			// TElWin32CryptoProvider; under any other provider it is off.
			return (FCryptoProvider is TElWin32CryptoProvider) ? ((FCryptoProvider as TElWin32CryptoProvider).Options as TElWin32CryptoProviderOptions).FCacheKeyContexts : false;
		}

		/// <summary>
		/// Returns Info, or the enhanced full-RSA provider entry in place of the base full-RSA one.
		/// This needs KeyBits above 1024, FUseEnhancedCSP, and either the force or the auto-select
		/// option. When auto-select is on, it alone decides, by OS major version 6 or later. For
		/// example, 2048 bits with auto-select on an OS reporting major version 5 keeps Info even
		/// if force is also set.
		/// </summary>
		[SecuritySafeCritical]
		protected internal TElWin32ProviderInfo SubstituteRSAProviderIfNeeded(TElWin32ProviderInfo Info, int KeyBits)
		{
			TElWin32ProviderInfo Result = Info;
			if (KeyBits > 1024 && ((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FForceEnhancedCSPForLongKeys || (FCryptoProvider.Options as TElWin32CryptoProviderOptions).FAutoSelectEnhancedCSP) && (FCryptoProvider.Options as TElWin32CryptoProviderOptions).FUseEnhancedCSP)
			{
				if (Result.FProviderType == PROV_RSA_FULL && Result.FProviderName == "Microsoft Base Cryptographic Provider v1.0")
				{
					bool B = false;
					if ((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FAutoSelectEnhancedCSP)
					{
						B = false;
						uint I = ((uint)(Environment.OSVersion.Version.Major));
						if (I >= 6)
							B = true;
					}
					else
						if ((FCryptoProvider.Options as TElWin32CryptoProviderOptions).FForceEnhancedCSPForLongKeys)
							B = true;
					// When the provider list has no enhanced full-RSA entry, the loop finds
					// nothing and the original Info is returned.
					if (B)
						for (int i = 0, _end_ = (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos.Count - 1; i <= _end_; i++)
						{
							TElWin32ProviderInfo Candidate = (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos[i] as TElWin32ProviderInfo;
							if (Candidate.FProviderType == PROV_RSA_FULL && Candidate.FProviderName == "Microsoft Enhanced Cryptographic Provider v1.0")
							{
								Result = Candidate;
								break;
							}
						}
				}
			}
			return Result;
		}

		/// <summary>
		/// Resets the key and frees the EC domain parameters. The flag is set in finally, so a
		/// throwing Reset still prevents a second attempt.
		/// </summary>
		[SecuritySafeCritical]
		protected internal void SecurityCriticalDispose()
		{
			if (!FSecCriticalDisposed)
			{
				try
				{
					this.Reset();
					object DomainParameters = FECDomainParameters;
					SBUtils.__Global.FreeAndNil(ref DomainParameters);
					// FreeAndNil clears only the local, so the result is copied back to make the
					// field null as well.
					FECDomainParameters = DomainParameters as TElECDomainParameters;
				}
				finally
				{
					FSecCriticalDisposed = true;
				}
			}
		}

		/// <summary>
		/// Applies the key exchange PIN before the signature PIN, skipping either one when it is
		/// empty.
		/// </summary>
		[SecuritySafeCritical]
		protected internal void SetProvPINs(IntPtr Prov)
		{
			TElWin32CryptoKey self = this;
			if (FKeyExchangePIN != null && FKeyExchangePIN.Length > 0)
				self.SetProvPIN(Prov, PP_KEYEXCHANGE_PIN, FKeyExchangePIN);
			if (FSignaturePIN != null && FSignaturePIN.Length > 0)
				self.SetProvPIN(Prov, PP_SIGNATURE_PIN, FSignaturePIN);
		}

		/// <summary>
		/// A cached private blob is enough to answer true. Otherwise Windows is consulted through
		/// LoadPrivateKeyFromWin32, called with true here and with false in ExportSecret.
		/// </summary>
		[SecuritySafeCritical]
		protected override bool GetIsExportable()
		{
			TElWin32CryptoKey self = this;
			bool result;
			if (FPrivateKeyBlob != null && FPrivateKeyBlob.Length > 0)
				result = true;
			else
				result = self.LoadPrivateKeyFromWin32(true);
			return result;
		}

		[SecuritySafeCritical]
		protected override bool GetIsPersistent()
		{
			return true;
		}

		[SecuritySafeCritical]
		protected override bool GetIsValid()
		{
			return true;
		}

		[SecuritySafeCritical]
		protected override int GetAlgorithm()
		{
			return FAlgorithm;
		}

		/// <summary>
		/// Keys of this class report no key container.
		/// </summary>
		[SecuritySafeCritical]
		protected override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		/// <summary>
		/// Cipher mode cannot be read or written through this interface; GetMode and SetMode both
		/// throw.
		/// </summary>
		[SecuritySafeCritical]
		protected override int GetMode()
		{
			throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_FEATURE, "Feature not available");
		}

		[SecuritySafeCritical]
		protected override void SetMode(int Value)
		{
			throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_FEATURE, "Feature not available");
		}

		[SecuritySafeCritical]
		protected override byte[] GetIV()
		{
			return FIV;
		}

		[SecuritySafeCritical]
		protected override byte[] GetValue()
		{
			return FValue;
		}

		[SecuritySafeCritical]
		protected override void SetValue(byte[] Value)
		{
			FValue = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Passes a PIN to the provider as a zero-terminated byte string. A 4-byte PIN becomes a
		/// 5-byte buffer whose index 4 is 0. The buffer is pinned so its address stays fixed during
		/// the native call and is unpinned in finally.
		/// </summary>
		[SecurityCritical]
		protected void SetProvPIN(IntPtr Prov, uint PinParamConst, byte[] Value)
		{
			byte[] _PinCopy = null;
			SBUtils.__Global.SetLength(ref _PinCopy, (Value != null ? Value.Length : 0) + 1);
			SBUtils.__Global.SBMove(Value, 0, _PinCopy, 0, Value != null ? Value.Length : 0);
			_PinCopy[(_PinCopy != null ? _PinCopy.Length : 0) - 1] = 0;
			var gch = GCHandle.Alloc(_PinCopy, GCHandleType.Pinned);
			try
			{
				SBWinCrypt.__Global.CryptSetProvParam(Prov, PinParamConst, Marshal.UnsafeAddrOfPinnedArrayElement(_PinCopy, 0), 0);
			}
			finally
			{
				gch.Free();
			}
		}

		/// <summary>
		/// With Disposing true, the security-critical cleanup runs only if neither dispose flag is
		/// set, and the base Dispose runs in finally even if that cleanup throws. With Disposing
		/// false, nothing is done here.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			TElWin32CryptoKey self = this;
			if (Disposing)
			{
				try
				{
					if ((FDisposed || FSecCriticalDisposed) == false)
						self.SecurityCriticalDispose();
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		/// <summary>
		/// Returns null, so no key handle string is exposed.
		/// </summary>
		protected override string GetKeyHandle()
		{
			string Result = default(string);
			return Result;
		}

		/// <summary>
		/// For symmetric algorithms this fills FValue with Bits / 8 random bytes, so 256 gives 32
		/// and 130 gives 16, with leftover bits dropped. RSA is delegated to GenerateRSAKeyPair,
		/// and every other algorithm throws.
		/// </summary>
		[SecuritySafeCritical]
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElWin32CryptoKey self = this;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
			{
				// FAlgorithm is saved and restored around Reset, so the key keeps its algorithm
				// whatever Reset clears.
				int SavedAlgorithm = FAlgorithm;
				Reset();
				FAlgorithm = SavedAlgorithm;
				SBUtils.__Global.SetLength(ref FValue, Bits >> 3);
				SBRandom.__Global.SBRndGenerate(FValue, 0, FValue != null ? FValue.Length : 0);
			}
			else
				if (FAlgorithm == SB_ALGORITHM_PK_RSA)
					self.GenerateRSAKeyPair(Bits, Params);
				else
					throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_FEATURE, "Feature not available");
		}

		[SecuritySafeCritical]
		public override void ChangeAlgorithm(int Algorithm)
		{
			throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_FEATURE, "Feature not available");
		}

		/// <summary>
		/// Uses the usual size-query protocol. A zero Size or null Buffer only reports the length
		/// needed. A large enough Size copies the blob to StartIndex and sets Size to the bytes
		/// written; a smaller Size throws. For example, a 270-byte blob with Size 300 copies 270
		/// bytes and sets Size to 270.
		/// </summary>
		[SecuritySafeCritical]
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			TElWin32CryptoKey self = this;
			// Symmetric keys have no public blob, so the value and IV are handed to
			// InternalExportPublic instead.
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
				self.InternalExportPublic(FAlgorithm, FValue, FIV, ref Buffer, StartIndex, ref Size);
			else
				if (Size == 0 || Buffer == null)
					Size = FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0;
				else
					if (Size >= (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0))
					{
						Size = FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0;
						SBUtils.__Global.SBMove(FPublicKeyBlob, 0, Buffer, StartIndex, Size);
					}
					else
						throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_BUFFER_TOO_SMALL, "Buffer too small");
		}

		/// <summary>
		/// Uses the same size-query protocol as ExportPublic on the private blob, loading it from
		/// Windows first if it is empty. A non-exportable key gives Size 0 rather than throwing.
		/// </summary>
		[SecuritySafeCritical]
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			TElWin32CryptoKey self = this;
			if (self.IsExportable)
			{
				if ((FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0) == 0)
					self.LoadPrivateKeyFromWin32(false);
				if (Size == 0 || Buffer == null)
					Size = FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0;
				else
					if (Size >= (FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0))
					{
						Size = FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0;
						SBUtils.__Global.SBMove(FPrivateKeyBlob, 0, Buffer, StartIndex, Size);
					}
					else
						throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_BUFFER_TOO_SMALL, "Buffer too small");
			}
			else
				Size = 0;
		}

		/// <summary>
		/// Delegates to Clone with the same parameters; no separate public-only copy is made here.
		/// </summary>
		[SecuritySafeCritical]
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			return this.Clone(Params);
		}

		/// <summary>
		/// Clearing the public part clears the whole key through Reset.
		/// </summary>
		[SecuritySafeCritical]
		public override void ClearPublic()
		{
			this.Reset();
		}

		/// <summary>
		/// Key attributes are not stored: GetKeyAttribute returns null whatever Default is, and
		/// SetKeyAttribute does nothing.
		/// </summary>
		[SecuritySafeCritical]
		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			byte[] Result = default(byte[]);
			return Result;
		}

		[SecuritySafeCritical]
		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
		}

		/// <summary>
		/// Preparation is unsupported; both prepare calls throw, and cancelling is a no-op.
		/// </summary>
		[SecuritySafeCritical]
		public override void PrepareForEncryption(bool MultiUse = false)
		{
			throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_FEATURE, "Unsupported feature");
		}

		[SecuritySafeCritical]
		public override void PrepareForSigning(bool MultiUse = false)
		{
			throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_FEATURE, "Unsupported feature");
		}

		[SecuritySafeCritical]
		public override void CancelPreparation()
		{
		}

		/// <summary>
		/// No asynchronous operation is ever in progress, so this always reports false.
		/// </summary>
		[SecuritySafeCritical]
		public override bool AsyncOperationFinished()
		{
			return false;
		}

		/// <summary>
		/// Compares algorithm-specific values and returns false at once when the algorithms differ.
		/// Secret values are read through GetKeyProp, so a secret key that cannot be exported on
		/// either side raises an error instead of returning a result. Each comparison checks length
		/// first and is chained with &amp;&amp;, so after one mismatch CompareMem no longer runs,
		/// although the GetKeyProp calls still do.
		/// </summary>
		[SecuritySafeCritical]
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			TElWin32CryptoKey self = this;
			bool Result = false;
			if (self.Algorithm != Source.Algorithm)
				return Result;
			Result = true;
			if (Source.IsSecret && Source.IsExportable == false || self.IsSecret && self.IsExportable == false)
				throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_EXPORT_SECRET_FAILED, "Failed to export secret key");

			byte[] V1, VTmp;
			if (self.Algorithm == SB_ALGORITHM_PK_RSA)
			{
				// For RSA the MGF algorithm and key format properties must also match before the
				// modulus, exponent and private exponent are compared.
				Result = Result && SBUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM), Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM)) && SBUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT), Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT));
				V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M);
				Result = Result && (V1 != null ? V1.Length : 0) == (FRSAM != null ? FRSAM.Length : 0) && SBUtils.__Global.CompareMem(FRSAM, 0, V1, 0, FRSAM != null ? FRSAM.Length : 0);
				V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E);
				Result = Result && (V1 != null ? V1.Length : 0) == (FRSAE != null ? FRSAE.Length : 0) && SBUtils.__Global.CompareMem(FRSAE, 0, V1, 0, FRSAE != null ? FRSAE.Length : 0);
				V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D);
				VTmp = self.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D);
				Result = Result && (V1 != null ? V1.Length : 0) == (VTmp != null ? VTmp.Length : 0) && SBUtils.__Global.CompareMem(VTmp, 0, V1, 0, VTmp != null ? VTmp.Length : 0);
			}
			else
				if (self.Algorithm == SB_ALGORITHM_PK_DSA)
				{
					V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P);
					Result = Result && (V1 != null ? V1.Length : 0) == (FDSAP != null ? FDSAP.Length : 0) && SBUtils.__Global.CompareMem(FDSAP, 0, V1, 0, FDSAP != null ? FDSAP.Length : 0);
					V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q);
					Result = Result && (V1 != null ? V1.Length : 0) == (FDSAQ != null ? FDSAQ.Length : 0) && SBUtils.__Global.CompareMem(FDSAQ, 0, V1, 0, FDSAQ != null ? FDSAQ.Length : 0);
					V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G);
					Result = Result && (V1 != null ? V1.Length : 0) == (FDSAG != null ? FDSAG.Length : 0) && SBUtils.__Global.CompareMem(FDSAG, 0, V1, 0, FDSAG != null ? FDSAG.Length : 0);
					V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_X);
					VTmp = self.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_X);
					Result = Result && (V1 != null ? V1.Length : 0) == (VTmp != null ? VTmp.Length : 0) && SBUtils.__Global.CompareMem(VTmp, 0, V1, 0, VTmp != null ? VTmp.Length : 0);
					V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y);
					Result = Result && (V1 != null ? V1.Length : 0) == (FDSAY != null ? FDSAY.Length : 0) && SBUtils.__Global.CompareMem(FDSAY, 0, V1, 0, FDSAY != null ? FDSAY.Length : 0);
				}
				else
					if (__Global.IsECAlgorithm(FAlgorithm))
					{
						// The EC branch restarts Result from the curve comparison, then checks the
						// domain values P, A, B, N, X and Y, the private scalar and both public
						// coordinates.
						Result = SBUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT), Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT));
						V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P);
						Result = Result && (FECDomainParameters.P != null ? FECDomainParameters.P.Length : 0) == (V1 != null ? V1.Length : 0) && SBUtils.__Global.CompareMem(FECDomainParameters.P, 0, V1, 0, FECDomainParameters.P != null ? FECDomainParameters.P.Length : 0);
						V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A);
						Result = Result && (FECDomainParameters.A != null ? FECDomainParameters.A.Length : 0) == (V1 != null ? V1.Length : 0) && SBUtils.__Global.CompareMem(FECDomainParameters.A, 0, V1, 0, FECDomainParameters.A != null ? FECDomainParameters.A.Length : 0);
						V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B);
						Result = Result && (FECDomainParameters.B != null ? FECDomainParameters.B.Length : 0) == (V1 != null ? V1.Length : 0) && SBUtils.__Global.CompareMem(FECDomainParameters.B, 0, V1, 0, FECDomainParameters.B != null ? FECDomainParameters.B.Length : 0);
						V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N);
						Result = Result && (FECDomainParameters.N != null ? FECDomainParameters.N.Length : 0) == (V1 != null ? V1.Length : 0) && SBUtils.__Global.CompareMem(FECDomainParameters.N, 0, V1, 0, FECDomainParameters.N != null ? FECDomainParameters.N.Length : 0);
						V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X);
						Result = Result && (FECDomainParameters.X != null ? FECDomainParameters.X.Length : 0) == (V1 != null ? V1.Length : 0) && SBUtils.__Global.CompareMem(FECDomainParameters.X, 0, V1, 0, FECDomainParameters.X != null ? FECDomainParameters.X.Length : 0);
						V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y);
						Result = Result && (FECDomainParameters.Y != null ? FECDomainParameters.Y.Length : 0) == (V1 != null ? V1.Length : 0) && SBUtils.__Global.CompareMem(FECDomainParameters.Y, 0, V1, 0, FECDomainParameters.Y != null ? FECDomainParameters.Y.Length : 0);
						V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D);
						Result = Result && (FECD != null ? FECD.Length : 0) == (V1 != null ? V1.Length : 0) && SBUtils.__Global.CompareMem(FECD, 0, V1, 0, FECD != null ? FECD.Length : 0);
						V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX);
						Result = Result && (FECQX != null ? FECQX.Length : 0) == (V1 != null ? V1.Length : 0) && SBUtils.__Global.CompareMem(FECQX, 0, V1, 0, FECQX != null ? FECQX.Length : 0);
						V1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY);
						Result = Result && (FECQY != null ? FECQY.Length : 0) == (V1 != null ? V1.Length : 0) && SBUtils.__Global.CompareMem(FECQY, 0, V1, 0, FECQY != null ? FECQY.Length : 0);
					}
					else
						Result = false;
			return Result;
		}

		/// <summary>
		/// Only sets FDoPersistentiate. Update and Commit do nothing.
		/// </summary>
		[SecuritySafeCritical]
		public override void Persistentiate(TElCPParameters Params = null)
		{
			FDoPersistentiate = true;
		}

		[SecuritySafeCritical]
		public override void Update(TElCPParameters Params = null)
		{
		}

		[SecuritySafeCritical]
		public override void Commit(TElCPParameters Params = null)
		{
		}

		/// <summary>
		/// Builds a CNG ECC public key blob: a 4-byte little-endian magic, a 4-byte little-endian
		/// coordinate length, then X and Y. Only EC keys on the three NIST curves with both
		/// coordinates present are accepted; anything else throws.
		/// </summary>
		public byte[] SaveCNGPublicKeyBlob()
		{
			if (__Global.IsECAlgorithm(FAlgorithm) == false)
				throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_FEATURE, "Feature not available");

			int xLen = FECQX != null ? FECQX.Length : 0, yLen = FECQY != null ? FECQY.Length : 0;
			if ((xLen == 0) || (yLen == 0))
				throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_INVALID_KEY_MATERIAL, "Invalid key material");

			uint Header;
			if (FECDomainParameters.Curve == SB_EC_NIST_P256)
				Header = BCRYPT_ECDSA_PUBLIC_P256_MAGIC;
			else
				if (FECDomainParameters.Curve == SB_EC_NIST_P384)
					Header = BCRYPT_ECDSA_PUBLIC_P384_MAGIC;
				else
					if (FECDomainParameters.Curve == SB_EC_NIST_P521)
						Header = BCRYPT_ECDSA_PUBLIC_P521_MAGIC;
					else
						throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_KEY_MATERIAL, "Unsupported key material");

			byte[] CNGBlobX, CNGBlobY;
			int Len;
			// The shorter coordinate is left-padded with zero bytes to the longer one's length.
			// For example, a 31-byte QX and a 32-byte QY give Len 32 and a 72-byte result with one
			// leading zero before X.
			if (xLen < yLen)
			{
				CNGBlobY = SBUtils.__Global.CloneArray(FECQY);
				CNGBlobX = SBUtils.__Global.PrefixByteArray(FECQX, yLen - xLen, 0);
				Len = yLen;
			}
			else
				if (yLen < xLen)
				{
					CNGBlobX = SBUtils.__Global.CloneArray(FECQX);
					CNGBlobY = SBUtils.__Global.PrefixByteArray(FECQY, xLen - yLen, 0);
					Len = xLen;
				}
				else
				{
					CNGBlobX = SBUtils.__Global.CloneArray(FECQX);
					CNGBlobY = SBUtils.__Global.CloneArray(FECQY);
					Len = xLen;
				}

			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 8 + (2 * Len));
			SBUtils.__Global.SBMove(CNGBlobX, 0, Result, 8, Len);
			SBUtils.__Global.SBMove(CNGBlobY, 0, Result, 8 + Len, Len);
			// The header is written after the coordinates, which is fine because bytes 0 to 7 are
			// not touched by the two moves above.
			SBUtils.__Global.GetByteArrayFromDWordLE(Header, Result, 0);
			SBUtils.__Global.GetByteArrayFromDWordLE((uint)Len, Result, 4);

			return Result;
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElWin32CryptoKey.MetaClass.fInstance;
		}

		/// <summary>
		/// Maps library cipher modes onto Windows modes: default and CBC both become CBC, CFB8
		/// becomes CFB, and ECB stays ECB. Any other mode yields 0.
		/// </summary>
		private uint GetWin32CipherMode(int SBBMode)
		{
			switch (SBBMode)
			{
				case SB_SYMENC_MODE_DEFAULT:
				case SB_SYMENC_MODE_CBC:
					return CRYPT_MODE_CBC;
				case SB_SYMENC_MODE_CFB8:
					return CRYPT_MODE_CFB;
				case SB_SYMENC_MODE_ECB:
					return CRYPT_MODE_ECB;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Factory descriptor that lets generic code create TElWin32CryptoKey instances through a
		/// single shared instance.
		/// </summary>
		public new class MetaClass :TElCustomCryptoKey.MetaClass
		{
			internal readonly static MetaClass fInstance;

			public MetaClass()
			{
			}

			public static MetaClass Instance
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
					return typeof(TElWin32CryptoKey);
				}
			}

			/// <summary>
			/// The shared instance is built once in the static constructor, so Instance never
			/// returns null.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			/// <summary>
			/// Creates a new key bound to the given provider.
			/// </summary>
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElWin32CryptoKey(CryptoProvider);
			}
		}

	}
}
