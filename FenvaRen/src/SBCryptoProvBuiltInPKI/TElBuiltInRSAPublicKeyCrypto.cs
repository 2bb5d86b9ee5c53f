/*
 * Performs RSA signing, verification, encryption and decryption with PKCS #1 v1.5 padding (plus an
 * SSL3 variant without the DigestInfo prefix), PSS for signatures and OAEP for encryption, chosen
 * from an OID or integer id at construction or through CryptoType. Each operation runs as Init,
 * Update, Final: Update either feeds an internal hash object or collects raw bytes in FSpool, and
 * Final runs the RSA primitive and passes the result to WriteToOutput. Key data and padding
 * parameters come from FKeyMaterial properties unless the matching instance field holds a
 * non-default value. VerifyInit stores the expected value in FSignature for VerifyFinal to
 * compare.
 */
using System;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBASN1Tree;
using SBRSA;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;
using static SBStrUtils.__Global;
using static SBCryptoProvBuiltInPKI.__Global;

namespace SBCryptoProvBuiltInPKI{
	[ComVisible(true)]
	public class TElBuiltInRSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		/// <summary>
		/// OID set by a constructor or replaced by SetCryptoType; GetUsedHashFunction reads it to
		/// infer the digest for PKCS #1 signatures.
		/// </summary>
		private byte[] FOID;
		/// <summary>
		/// Support flags are set by the constructors and SetCryptoType and checked by the sign,
		/// encrypt and decrypt methods and by VerifyInit and VerifyFinal.
		/// </summary>
		private bool FSupportsEncryption;
		private bool FSupportsSigning;
		private TSBBuiltInRSAPublicKeyCryptoType FCryptoType;
		private bool FUseAlgorithmPrefix;
		/// <summary>
		/// Collects raw input between Update and Final for encryption and decryption, and for
		/// signing or verifying when FInputIsHash is set; each Init empties it.
		/// </summary>
		private byte[] FSpool;
		/// <summary>
		/// Exists only between SignInit or VerifyInit and the matching Final, which frees it; it
		/// stays null when the caller supplies a ready hash.
		/// </summary>
		private SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
		/// <summary>
		/// Filled by VerifyInit: for PKCS #1 it holds the digest recovered from the signature, for
		/// SSL3 the whole recovered block, for PSS the raw signature. VerifyFinal consumes it, and
		/// an empty value makes PKCS #1 verification fail.
		/// </summary>
		private byte[] FSignature;
		private byte[] FHashFuncOID;
		/// <summary>
		/// 32767 means no explicit choice, so the hash is derived from FOID or key properties;
		/// VerifyInit may store here the hash it finds in a signature.
		/// </summary>
		private int FHashAlgorithm;  //Integer enum value of the hash function to be used
		private int FMGFAlgorithm; //Integer enum value of the MGF algorithm to be used
		/// <summary>
		/// Zero, the Reset value, makes PSS read the salt size from the key's salt-size property
		/// instead.
		/// </summary>
		private int FSaltSize;
		/// <summary>
		/// Zero makes PSS read the trailer field from the key; only a resolved value of 1 is
		/// accepted.
		/// </summary>
		private int FTrailerField;
		/// <summary>
		/// When true, SignFinal checks each new PKCS #1 signature against the key before emitting
		/// it.
		/// </summary>
		private bool FAutoVerifyCreatedSignatures;

		/// <summary>
		/// Default buffer given to GetKeyProp when the key has no salt-size property during PSS
		/// signing.
		/// </summary>
		private static readonly byte[] SignDefaultSaltSize = new byte[4] { 0, 0, 0, 20 };

		/// <summary>
		/// Same role as SignDefaultSaltSize, used during PSS verification.
		/// </summary>
		private static readonly byte[] VerifyDefaultSaltSize = new byte[4] { 0, 0, 0, 20 };

		/// <summary>
		/// Always true, so in SignFinal only the SSL3 type and UseAlgorithmPrefix decide whether
		/// the DigestInfo prefix is added.
		/// </summary>
		protected bool AlgorithmPrefixNeeded()
		{
			return true;
		}

		/// <summary>
		/// Resolves the hash id. A set HashAlgorithm wins; otherwise, for non-PSS types, the
		/// signature OID in FOID names the digest, and the generic RSA OID gets the same value as
		/// the SHA-1 OIDs. Unknown OIDs give 32767, which callers such as SignInit and
		/// GetOIDByHashAlgorithm then receive unchanged.
		/// </summary>
		private int GetUsedHashFunction()
		{
			int Result;
			if (FHashAlgorithm == 32767)
			{
				if (CryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
				{
					if (CompareContent(FOID, SB_OID_RSAENCRYPTION))
					{
						Result = 28929;
					}
					else if (CompareContent(FOID, SB_OID_MD2_RSAENCRYPTION))
					{
						Result = 28931;
					}
					else if (CompareContent(FOID, SB_OID_MD5_RSAENCRYPTION))
					{
						Result = 28930;
					}
					else if (CompareContent(FOID, SB_OID_SHA1_RSAENCRYPTION) || CompareContent(FOID, SB_OID_SHA1_RSAENCRYPTION2) || CompareContent(FOID, SB_OID_SHA1_RSA))
					{
						Result = 28929;
					}
					else if (CompareContent(FOID, SB_OID_SHA224_RSAENCRYPTION))
					{
						Result = 28935;
					}
					else if (CompareContent(FOID, SB_OID_SHA256_RSAENCRYPTION))
					{
						Result = 28932;
					}
					else if (CompareContent(FOID, SB_OID_SHA384_RSAENCRYPTION))
					{
						Result = 28933;
					}
					else if (CompareContent(FOID, SB_OID_SHA512_RSAENCRYPTION))
					{
						Result = 28934;
					}
					else
					{
						Result = 32767;
					}
				}
				else
				{
					// The PSS branch is chosen by CryptoType, but the key's hash property is read
					// only when FOID is the PSS or OAEP OID; with no key set yet, the value also
					// used for the SHA-1 OIDs above is returned.
					if (CompareContent(FOID, SB_OID_RSAPSS) || CompareContent(FOID, SB_OID_RSAOAEP))
					{
						if (FKeyMaterial != null)
						{
							int hashAlgorithmByOID = GetHashAlgorithmByOID(FKeyMaterial.GetKeyProp(SB_KEYPROP_HASH_ALGORITHM, EmptyArray()));
							Result = hashAlgorithmByOID;
						}
						else
						{
							Result = 28929;
						}
					}
					else
					{
						Result = 32767;
					}
				}
			}
			else
			{
				Result = FHashAlgorithm;
			}
			return Result;
		}

		/// <summary>
		/// A non-empty HashFuncOID wins and is returned as a copy, so callers such as VerifyInit
		/// can release the result without touching the field; otherwise the OID is looked up from
		/// GetUsedHashFunction.
		/// </summary>
		private byte[] GetUsedHashFunctionOID()
		{
			byte[] Result;
			byte[] hashFuncOID = FHashFuncOID;

			if ((hashFuncOID?.Length ?? 0) > 0)
			{
			    Result = CloneArray(FHashFuncOID);
			}
			else
			{
			    Result = GetOIDByHashAlgorithm(GetUsedHashFunction());
			}
			return Result;
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not reach the field.
		/// </summary>
		private void SetHashFuncOID(byte[] V)
		{
			FHashFuncOID = CloneArray(V);
		}

		/// <summary>
		/// Wraps a digest in a DER DigestInfo, SEQUENCE { SEQUENCE { OID, NULL }, OCTET STRING
		/// digest }, built inside out. Each length is one short-form byte, so every part must stay
		/// below 128 bytes. Example: a 9-byte OID and a 32-byte digest give 06 09 plus 9 bytes plus
		/// 05 00, 13 bytes; the 30 0D header makes 15; 04 20 plus 32 gives 34; the 49-byte body
		/// gets 30 31, for 51 bytes in total.
		/// </summary>
		private byte[] AddAlgorithmPrefix(byte[] Hash)
		{
			// Build DigestType
			byte[] ResultBytes = GetUsedHashFunctionOID();

			// OID element: tag 0x06, one length byte, then the OID bytes.
			byte[] result = BytesOfString("\x0006" + new string((char)(short)(ResultBytes?.Length ?? 0),1));
			result = SBConcatArrays(result, ResultBytes);
			result = SBConcatArrays(result, BytesOfString("\x0005\0"));
			// Wraps the OID and the NULL parameters in the AlgorithmIdentifier SEQUENCE; the
			// character "0" is the byte 0x30.
			result = SBConcatArrays(BytesOfString("0" + new string((char)(short)(result?.Length ?? 0),1)), result);
			byte[] tmp = result;
			// Appends the digest as an OCTET STRING with tag 0x04.
			result = SBConcatArrays(tmp, SBConcatArrays(BytesOfString("\x0004" + new string((char)(short)(Hash?.Length ?? 0),1)), Hash));
			// Outer SEQUENCE around the AlgorithmIdentifier and the digest.
			result = SBConcatArrays(BytesOfString("0" + new string((char)(short)(result?.Length ?? 0),1)), result);
			return result;
		}

		/// <summary>
		/// Reverses AddAlgorithmPrefix. It returns the digest octets, puts the algorithm OID
		/// content in HashAlg, and puts the encoded parameters, or an empty array when there are
		/// none, in HashPar. Any structure other than one outer SEQUENCE holding an
		/// AlgorithmIdentifier SEQUENCE (one or two fields, OID first) and an OCTET STRING raises
		/// "Bad signature formatting". A field that passes the SEQUENCE check but is not
		/// constrained raises the key error instead.
		/// </summary>
		private byte[] RemoveAlgorithmPrefix(byte[] Value, ref byte[] HashAlg, ref byte[] HashPar)
		{
			var f = false;
			var tag = TElASN1ConstrainedTag.CreateInstance();
			var resultBytes = new byte[0];
			try
			{
				if (tag.LoadFromBuffer(Value, 0, Value?.Length ?? 0))
				{
					// 48 is the DER SEQUENCE tag 0x30, checked as constructed.
					if (tag.Count == 1 && tag.GetField(0).CheckType(48, true))
					{
						var customTag = tag.GetField(0);
                        if (!(customTag is TElASN1ConstrainedTag))
                        {
                            throw new EElCryptoKeyError(88070, "Invalid secret key");
                        }

                        var customTag1 = (TElASN1ConstrainedTag)customTag;
						if (customTag1.Count == 2 && 
							(customTag1.GetField(0).CheckType(48, true) && 
						     customTag1.GetField(1).CheckType(4, false)))
						{
							resultBytes = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(customTag1.GetField(1)).Content;
							customTag = customTag1.GetField(0);
							if (!(customTag is TElASN1ConstrainedTag))
							{
							    throw new EElCryptoKeyError(88070, "Invalid secret key");
							}

							customTag1 = (TElASN1ConstrainedTag) customTag;
							if (customTag1.Count <= 2 && customTag1.GetField(0).CheckType(6, false))
							{
								HashAlg = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(customTag1.GetField(0)).Content;
								if (customTag1.Count == 2)
								{
									// SaveToBuffer runs twice: the first call with k = 0 reports
									// the encoded size, the array is sized to it, and the second
									// call writes the bytes.
									int k = 0;
									customTag1.GetField(1).SaveToBuffer(ref HashPar, ref k);
									SetLength(ref HashPar, k);
									customTag1.GetField(1).SaveToBuffer(ref HashPar, ref k);
									SetLength(ref HashPar, k);
								}
								else
								{
									SetLength(ref HashPar, 0);
								}

								f = true;
							}
						}
					}
				}
			}
			finally
			{
				// The ASN.1 tree is freed on every path, including the throws above.
				object o = tag;
				FreeAndNil(ref o);
				tag = (TElASN1ConstrainedTag)o;
			}

			// f becomes true only after the OID has been read, so any failed nested check ends
			// here.
			if (!f)
			{
				throw new EElBuiltInCryptoProviderError("Bad signature formatting");
			}

			return resultBytes;
		}

		/// <summary>
		/// Returns the key's precomputed anti-timing parameters only when the provider is the
		/// built-in one with UseTimingAttackProtection on, the key is a built-in RSA key, and its
		/// parameters are initialized. Otherwise it returns null. Only the private-key operations
		/// (signing and decryption) pass this to the RSA routines.
		/// </summary>
		private SBRSA.TElRSAAntiTimingParams GetAntiTimingParams(SBCryptoProv.TElCustomCryptoKey KM)
		{
			return KM.CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider && 
				   KM is TElBuiltInRSACryptoKey && 
				   ((KM.CryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as
						 SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UseTimingAttackProtection && 
				   (KM as TElBuiltInRSACryptoKey).FAntiTimingParams.Initialized
						? (KM as TElBuiltInRSACryptoKey).FAntiTimingParams
						: null;
		}

        /// <summary>
        /// Reads AlignEncryptedDataToKeyLength from the key's provider when that is the built-in
        /// one, else from this object's provider when that is built-in, and otherwise returns true,
        /// including for a null key.
        /// </summary>
        private bool IsAlignmentNeeded(SBCryptoProv.TElCustomCryptoKey KM)
		{
			return KM?.CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider 
				? ((KM.CryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).AlignEncryptedDataToKeyLength 
				: (FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider 
						? ((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).AlignEncryptedDataToKeyLength 
						: true);
		}

		protected override bool GetSupportsEncryption()
		{
			return FSupportsEncryption;
		}

		protected override bool GetSupportsSigning()
		{
			return FSupportsSigning;
		}

		/// <summary>
		/// Accepts only keys whose Algorithm equals 29697 and keeps the reference it is given.
		/// </summary>
		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if (Material.Algorithm != 29697)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			FKeyMaterial = Material;
		}

		/// <summary>
		/// Sets both support flags to true and then narrows them: PSS drops encryption and OAEP
		/// drops signing. FOID is replaced by the generic PSS, OAEP or RSA encryption OID, so a
		/// digest implied by a signature OID given to the constructor no longer reaches
		/// GetUsedHashFunction.
		/// </summary>
		protected void SetCryptoType(TSBBuiltInRSAPublicKeyCryptoType Value)
		{
			FCryptoType = Value;
			FSupportsEncryption = true;
			FSupportsSigning = true;
			if (Value == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
			{
				FSupportsEncryption = false;
				FOID = SB_OID_RSAPSS;
			}
			else
            {
                switch ((Value))
                {
                    case TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP:
                        FSupportsSigning = false;
                        FOID = SB_OID_RSAOAEP;
                        break;
                    default:
                        FOID = SB_OID_RSAENCRYPTION;
                        break;
                }
            }
		}

		/// <summary>
		/// These static members forward to the singleton MetaClass, so the outer type answers the
		/// same queries without an instance.
		/// </summary>
		protected internal new static bool IsAlgorithmSupported(int Alg)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal new static bool IsAlgorithmSupported(byte[] OID)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal new static string GetName()
		{
			return MetaClass.fInstance.GetName();
		}

		protected internal new static string GetDescription()
		{
			return MetaClass.fInstance.GetDescription();
		}

		protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}

		/// <summary>
		/// Restores the defaults: PKCS #1 with prefix, both operations allowed, auto-verification
		/// on, and zero or empty values that make PSS and OAEP fall back to key properties.
		/// FHashAlgorithm is not reset here, which is why the constructors set it to 32767 right
		/// after.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();
			FSupportsEncryption = true;
			FSupportsSigning = true;
			FInputIsHash = false;
			FUseAlgorithmPrefix = true;
			FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
			FSaltSize = 0;
			FHashFuncOID = EmptyArray();
			FMGFAlgorithm = 0;
			FTrailerField = 0;
			FAutoVerifyCreatedSignatures = true;
		}

        /// <summary>
        /// Accepts PKCS #1 signature OIDs and the generic RSA OID (sign and encrypt), the PSS OID
        /// (sign only) or the OAEP OID (encrypt only); any other OID throws. FOID keeps the given
        /// OID, so GetUsedHashFunction can later derive the digest from it.
        /// </summary>
        public TElBuiltInRSAPublicKeyCrypto(byte[] OID) : base()
		{
			Reset();
			FHashAlgorithm = 32767;
			FOID = OID;
			if (CompareContent(OID, SB_OID_RSAENCRYPTION) || CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION) || 
				CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION2) || CompareContent(OID, SB_OID_MD2_RSAENCRYPTION) || 
				CompareContent(OID, SB_OID_MD5_RSAENCRYPTION) || CompareContent(OID, SB_OID_SHA1_RSA) || 
				CompareContent(OID, SB_OID_SHA224_RSAENCRYPTION) || CompareContent(OID, SB_OID_SHA256_RSAENCRYPTION) ||
				CompareContent(OID, SB_OID_SHA384_RSAENCRYPTION) || CompareContent(OID, SB_OID_SHA512_RSAENCRYPTION))
			{
				FSupportsSigning = true;
				FSupportsEncryption = true;
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
			}
			else if (CompareContent(OID, SB_OID_RSAPSS))
			{
				FSupportsSigning = true;
				FSupportsEncryption = false;
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
			}
			else if (CompareContent(OID, SB_OID_RSAOAEP))
			{
				FSupportsSigning = false;
				FSupportsEncryption = true;
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", OIDToStr(OID));
			}
		}

		/// <summary>
		/// Integer form of the OID constructor: ids 0–3 and 7–10 give PKCS #1, 11 gives PSS and 12
		/// gives OAEP. For PKCS #1 ids the OID is looked up as a public-key algorithm first, then
		/// as a signature algorithm.
		/// </summary>
		public TElBuiltInRSAPublicKeyCrypto(int Alg) : base()
		{
			Reset();
			FHashAlgorithm = 32767;
			FOID = EmptyArray();
			if (Alg == 0 || Alg == 1 || Alg == 2 ||
			    Alg == 3 || Alg == 7 || Alg == 8 ||
			    Alg == 9 || Alg == 10)
			{
				FSupportsSigning = true;
				FSupportsEncryption = true;
				FOID = GetOIDByPKAlgorithm(Alg);
				if ((FOID?.Length ?? 0) == 0)
				{
					FOID = GetOIDBySigAlgorithm(Alg);
				}

				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
			}
			else if (Alg == 11)
			{
				FSupportsSigning = true;
				FSupportsEncryption = false;
				FOID = SB_OID_RSAPSS;
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
			}
			else if (Alg == 12)
			{
				FSupportsSigning = false;
				FSupportsEncryption = true;
				FOID = SB_OID_RSAOAEP;
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
			}

			// Any id outside these sets leaves FOID empty, as does a PKCS #1 id found in neither
			// table; both cases throw.
			if (CompareContent(FOID, EmptyArray()))
			{
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
			}
		}

		/// <summary>
		/// Chains to the OID constructor with the generic RSA OID, giving a PKCS #1 instance that
		/// can both sign and encrypt.
		/// </summary>
		public TElBuiltInRSAPublicKeyCrypto() : this(SB_OID_RSAENCRYPTION)
		{
			FHashFuncOID = EmptyArray();
			FSaltSize = 0;
		}

		/// <summary>
		/// Releases the buffered arrays and any hash object left by an Init without a matching
		/// Final, then lets the base class clean up.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArray(ref FOID);
			ReleaseArray(ref FSpool);
			ReleaseArray(ref FSignature);
			ReleaseArray(ref FHashFuncOID);
			if (FHashFunction != null)
			{
				object o = FHashFunction;
				FreeAndNil(ref o);
				FHashFunction = o as SBCryptoProvBuiltInHash.TElBuiltInHashFunction;
			}
			base.Destroy();
		}

		/// <summary>
		/// Requires a signing-capable type and a secret key. Clears FSpool and, unless the caller
		/// supplies a ready hash, creates the hash chosen by GetUsedHashFunction so SignUpdate can
		/// stream data into it.
		/// </summary>
		public override void SignInit(bool Detached)
		{
			if (!FSupportsSigning)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			if (!FKeyMaterial.IsSecret)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			SetLength(ref FSpool, 0);
			if (!FInputIsHash)
			{
				FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(GetUsedHashFunction(), null, null);
			}
		}

		/// <summary>
		/// With FInputIsHash the bytes are appended to FSpool, so a digest may arrive in pieces;
		/// otherwise they go to the hash object, which exists only after SignInit.
		/// </summary>
		public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			if (!FSupportsSigning)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			if (FInputIsHash)
			{
				int k = FSpool?.Length ?? 0;
				SetLength(ref FSpool, k + Size);
				SBMove(Buffer, Index, FSpool, k, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Computes the signature once, guarded by FFinished, and hands it to WriteToOutput; for
		/// buffer output it then copies FOutput into Buffer. A null Buffer only reports the size in
		/// Size. A later call with a large enough buffer copies the same result without signing
		/// again, and a smaller Size throws "Buffer too small".
		/// </summary>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] HashValue = null;
			byte[] signatureValue = null;
			byte[] EStrLabel = null;
			byte[] SecretKey = null;
			if (!FSupportsSigning)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			try
			{
				if (!FFinished)
				{
					if (FInputIsHash)
					{
						SetLength(ref HashValue, FSpool?.Length ?? 0);
						SBMove(FSpool, 0, HashValue, 0, HashValue?.Length ?? 0);
					}
					else
					{
						// The hash object is freed right after Finish, so signing again needs a
						// new SignInit.
						HashValue = FHashFunction.Finish();
						object o = FHashFunction;
						FreeAndNil(ref o);
						FHashFunction = o as SBCryptoProvBuiltInHash.TElBuiltInHashFunction;
					}

					// ExportSecret runs twice: with NSize = 0 it reports the needed size, the
					// array is sized to it, and the second call fills it. NSize stays 0 when the
					// key has no secret part, which leads to "Secret key not found" below.
					int NSize = 0;
					FKeyMaterial.ExportSecret(ref SecretKey, 0, ref NSize, null);
                    SetLength(ref SecretKey, NSize);
					FKeyMaterial.ExportSecret(ref SecretKey, 0, ref NSize, null);
					int OutSize;
					if (CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
					{
						// PSS accepts keys in PKCS #1 or PSS format; the default argument makes a
						// key without a format property count as PKCS #1.
						EStrLabel = FKeyMaterial.GetKeyProp(SB_KEYPROP_KEYFORMAT, SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
						if (!CompareContent(EStrLabel, SB_KEYPROP_RSA_KEYFORMAT_PKCS1) && 
						    !CompareContent(EStrLabel, SB_KEYPROP_RSA_KEYFORMAT_PSS))
						{
							throw new EElBuiltInCryptoProviderError("Invalid key material type");
						}

						OutSize = 0;
						if (NSize > 0)
						{
							// Each PSS parameter comes from the instance field when it holds a
							// non-default value, else from the key property; only a trailer field
							// of 1 with an MGF consistent with the hash passes the check below.
							var hashAlgorithm = FHashAlgorithm != 32767 
								? FHashAlgorithm 
								: GetHashAlgorithmByOID(FKeyMaterial.GetKeyProp(SB_KEYPROP_HASH_ALGORITHM, EmptyArray()));
							var DLen = FSaltSize == 0
								? GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SB_KEYPROP_SALT_SIZE, SignDefaultSaltSize), 0)
								: FSaltSize;
							var ETFld = FTrailerField == 0
								? GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SB_KEYPROP_TRAILER_FIELD, null), 0)
								: FTrailerField;
							var EMGF = FMGFAlgorithm == 0 
								? GetAlgorithmByOID(FKeyMaterial.GetKeyProp(SB_KEYPROP_MGF_ALGORITHM, EmptyArray()), false) 
								: FMGFAlgorithm;
							if (ETFld != 1 || !IsConsistentMGF(EMGF, hashAlgorithm))
							{
								throw new EElBuiltInCryptoProviderError(88083, "Unsupported property value ({0})", IntToStr(ETFld) + "/" + IntToStr(EMGF));
							}

							// The first SignPSS call, with OutSize 0, sets OutSize to the needed
							// length; the array is then sized, and only the second call's failure
							// is reported.
							SBRSA.__Global.SignPSS(HashValue, 0, HashValue?.Length ?? 0, hashAlgorithm, DLen, 
									SecretKey, 0, NSize, ref signatureValue, 0, ref OutSize, GetAntiTimingParams(FKeyMaterial));
							SetLength(ref signatureValue, OutSize);
							if (!SBRSA.__Global.SignPSS(HashValue, 0, HashValue?.Length ?? 0, hashAlgorithm, DLen, 
								SecretKey, 0, NSize, ref signatureValue, 0, ref OutSize, GetAntiTimingParams(FKeyMaterial)))
							{
								throw new EElBuiltInCryptoProviderError("Signing failed");
							}
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");
						}

						WriteToOutput(signatureValue, 0, OutSize);
					}
					else
					{
						EStrLabel = FKeyMaterial.GetKeyProp(SB_KEYPROP_KEYFORMAT, SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
						if (!CompareContent(EStrLabel, SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
						{
							throw new EElBuiltInCryptoProviderError("Invalid key material type");
						}

						// The DigestInfo prefix is skipped for SSL3 and when UseAlgorithmPrefix is
						// false; HashValue is then signed exactly as given.
						if ((CryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3) &&
							FUseAlgorithmPrefix && AlgorithmPrefixNeeded())
						{
							HashValue = AddAlgorithmPrefix(HashValue);
						}

						OutSize = 0;
						if (NSize > 0)
						{
							SBRSA.__Global.Sign(HashValue, SecretKey, ref signatureValue, ref OutSize, GetAntiTimingParams(FKeyMaterial));
							SetLength(ref signatureValue, OutSize);
							if (!SBRSA.__Global.Sign(HashValue, SecretKey, ref signatureValue, ref OutSize, GetAntiTimingParams(FKeyMaterial)))
							{
								throw new EElBuiltInCryptoProviderError("Signing failed");
							}

							// The new signature is checked against the same key before output; a
							// mismatch raises the same "Signing failed" error, so it is never
							// written.
							if (FAutoVerifyCreatedSignatures && !SBRSA.__Global.ValidateSignature(HashValue, SecretKey, CloneArray(signatureValue, 0, OutSize)))
							{
								throw new EElBuiltInCryptoProviderError("Signing failed");
							}
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");
						}


						// With alignment on, a signature shorter than the modulus is left-padded
						// with zero bytes: for a 256-byte modulus and a 255-byte result, one zero
						// byte is prepended, giving 256.
						if (IsAlignmentNeeded(FKeyMaterial))    
						{
							byte[] m = FKeyMaterial.GetKeyProp(SB_KEYPROP_RSA_M, EmptyArray());
							if (OutSize < (m?.Length ?? 0))
							{
								var tempValue = CloneArray(signatureValue, 0, OutSize);
								signatureValue = PrefixByteArray(tempValue, (m?.Length ?? 0) - OutSize, 0);
								OutSize = signatureValue?.Length ?? 0;
							}

							WriteToOutput(signatureValue, 0, OutSize);
						}
						else
						{
							WriteToOutput(signatureValue, 0, OutSize);
						}
					}

					FFinished = true;
				}

				// For stream output WriteToOutput has already delivered the data, so nothing is
				// copied here.
				if (!FOutputIsStream)
				{
					if (Buffer == null)
					{
						Size = FOutput?.Length ?? 0;
					}
					else if (Size >= (FOutput?.Length ?? 0))
					{
						Size = FOutput?.Length ?? 0;
						SBMove(FOutput, 0, Buffer, StartIndex, Size);
					}
					else
					{
						throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}
				}
			}
			finally
			{
				// The temporary copies, including the exported secret key, are released whether
				// signing succeeds or throws.
				ReleaseArray(ref HashValue);
				ReleaseArray(ref signatureValue);
				ReleaseArray(ref EStrLabel);
				ReleaseArray(ref SecretKey);
			}
		}

		/// <summary>
		/// Only checks support and clears FSpool; encryption uses the public key, so no secret part
		/// is required.
		/// </summary>
		public override void EncryptInit()
		{
			if (!FSupportsEncryption)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// Input is only collected, because the whole message is encrypted as one block in
		/// EncryptFinal.
		/// </summary>
		public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			if (!FSupportsEncryption)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			int k = FSpool?.Length ?? 0;
			SetLength(ref FSpool, k + Size);
			SBMove(Buffer, Index, FSpool, k, Size);
		}

		/// <summary>
		/// Encrypts all of FSpool with the public modulus and exponent. OAEP takes its label from
		/// the key's label property, and its hash from HashAlgorithm or, when that is 32767, from
		/// the hash the key's MGF algorithm implies. PKCS #1 output is zero-padded to modulus
		/// length when alignment is on. There is no FFinished guard or buffer copy here; the result
		/// goes only through WriteToOutput.
		/// </summary>
		public override void EncryptFinal()
		{
			byte[] encryptedData = null;
			byte[] EStrLabel = null;
			byte[] LblH = null;
			byte[] M = null;
			byte[] E = null;
			if (!FSupportsEncryption)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			try
			{
				SetLength(ref LblH, 0);
				if (CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
				{                   
					EStrLabel = FKeyMaterial.GetKeyProp(SB_KEYPROP_KEYFORMAT, SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
					if (!CompareContent(EStrLabel, SB_KEYPROP_RSA_KEYFORMAT_PKCS1) && 
					    !CompareContent(EStrLabel, SB_KEYPROP_RSA_KEYFORMAT_OAEP))
					{
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					}

					int NSize = 0;
					LblH = FKeyMaterial.GetKeyProp(SB_KEYPROP_STRLABEL, EmptyArray());

					var hashAlgorithm = FHashAlgorithm != 32767
						? FHashAlgorithm
						: HashAlgorithmByMGF1(GetAlgorithmByOID(FKeyMaterial.GetKeyProp(SB_KEYPROP_MGF_ALGORITHM, EmptyArray()), false));

					M = FKeyMaterial.GetKeyProp(SB_KEYPROP_RSA_M, EmptyArray());
					E = FKeyMaterial.GetKeyProp(SB_KEYPROP_RSA_E, EmptyArray());

					// The first call, with an empty target and NSize 0, obtains the length; the
					// second fills the sized array.
					SBRSA.__Global.EncryptOAEP(FSpool, 0, FSpool?.Length ?? 0, 
						M, 0, M?.Length ?? 0, E, 0, E?.Length ?? 0, LblH, 
						0, LblH?.Length ?? 0, hashAlgorithm, encryptedData, 0, ref NSize);
					SetLength(ref encryptedData, NSize);
					if (!SBRSA.__Global.EncryptOAEP(FSpool, 0, FSpool?.Length ?? 0, M, 0, M?.Length ?? 0, E, 0, E?.Length ?? 0, LblH, 
							0, LblH?.Length ?? 0, hashAlgorithm, encryptedData, 0, ref NSize))
					{
						throw new EElBuiltInCryptoProviderError("Encryption failed");
					}

					WriteToOutput(encryptedData, 0, NSize);
				}
				else
				{
					EStrLabel = FKeyMaterial.GetKeyProp(SB_KEYPROP_KEYFORMAT, SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
					if (!CompareContent(EStrLabel, SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
					{
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					}

					M = FKeyMaterial.GetKeyProp(SB_KEYPROP_RSA_M, EmptyArray());
					E = FKeyMaterial.GetKeyProp(SB_KEYPROP_RSA_E, EmptyArray());
					int size = 0;
					// Same two-call size query, after which the result is left-padded to modulus
					// length when IsAlignmentNeeded says so.
					SBRSA.__Global.Encrypt(FSpool, M, E, ref encryptedData, ref size);
					SetLength(ref encryptedData, size);
					if (!SBRSA.__Global.Encrypt(FSpool, M, E, ref encryptedData, ref size))
					{
						throw new EElBuiltInCryptoProviderError("Encryption failed");
					}

					if (IsAlignmentNeeded(FKeyMaterial))
					{
						if (size < (M?.Length ?? 0))
						{
							var tempValue = CloneArray(encryptedData, 0, size);
							encryptedData = PrefixByteArray(tempValue, (M?.Length ?? 0) - size, 0);
							size = encryptedData?.Length ?? 0;
						}

						WriteToOutput(encryptedData, 0, size);
					}
					else
					{
						WriteToOutput(encryptedData, 0, size);
					}
				}
			}
			finally
			{
				ReleaseArray(ref encryptedData);
				ReleaseArray(ref EStrLabel);
				ReleaseArray(ref LblH);
				ReleaseArray(ref M);
				ReleaseArray(ref E);
			}
		}

		/// <summary>
		/// Unlike EncryptInit, this requires a secret key, since decryption uses the private key.
		/// </summary>
		public override void DecryptInit()
		{
			if (!FSupportsEncryption)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			if (!FKeyMaterial.IsSecret)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			SetLength(ref FSpool, 0);
		}

		public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			if (!FSupportsEncryption)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			int k = FSpool?.Length ?? 0;
			SetLength(ref FSpool, k + Size);
			SBMove(Buffer, Index, FSpool, k, Size);
		}

		/// <summary>
		/// Decrypts all of FSpool with the exported secret key, passing anti-timing parameters
		/// where GetAntiTimingParams provides them. OAEP resolves label and hash the same way as
		/// EncryptFinal, so both sides must end up with the same values. A key without a secret
		/// part throws "Secret key not found".
		/// </summary>
		public override void DecryptFinal()
		{
			byte[] encryptedData = null;
			byte[] temp = null;
			byte[] signatureValue = null;
			byte[] EStrLabel = null;
			byte[] LblH = null;
			byte[] SecretKey = null;
			if (!FSupportsEncryption)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			try
			{
				SetLength(ref temp, FSpool?.Length ?? 0);
				SBMove(FSpool, 0, temp, 0, FSpool?.Length ?? 0);
				int size = FSpool?.Length ?? 0;
				int NSize = 0;

				FKeyMaterial.ExportSecret(ref SecretKey, 0, ref NSize, null);
				SetLength(ref SecretKey, NSize);
				FKeyMaterial.ExportSecret(ref SecretKey, 0, ref NSize, null);
				int OutSize;
				if (CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
				{
					EStrLabel = FKeyMaterial.GetKeyProp(SB_KEYPROP_KEYFORMAT, SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
					if (!CompareContent(EStrLabel, SB_KEYPROP_RSA_KEYFORMAT_PKCS1) && 
					    !CompareContent(EStrLabel, SB_KEYPROP_RSA_KEYFORMAT_OAEP))
					{
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					}

					OutSize = 0;
					// The null default gives a key without a label property a null label, which is
					// passed with length 0.
					signatureValue = FKeyMaterial.GetKeyProp(SB_KEYPROP_STRLABEL, null);
					LblH = signatureValue;
					if (NSize > 0)
					{
						var hashAlgorithm = FHashAlgorithm != 32767 
							? FHashAlgorithm 
							: HashAlgorithmByMGF1(GetAlgorithmByOID(FKeyMaterial.GetKeyProp(SB_KEYPROP_MGF_ALGORITHM, EmptyArray()), false));
						SBRSA.__Global.DecryptOAEP(temp, 0, size, SecretKey, 0, NSize, LblH, 0, LblH?.Length ?? 0, 
										  hashAlgorithm, ref encryptedData, 0, ref OutSize, GetAntiTimingParams(FKeyMaterial));
						SetLength(ref encryptedData, OutSize);
						if (!SBRSA.__Global.DecryptOAEP(temp, 0, size, SecretKey, 0, NSize, LblH, 0, LblH?.Length ?? 0, 
							hashAlgorithm, ref encryptedData, 0, ref OutSize, GetAntiTimingParams(FKeyMaterial)))
						{
							throw new EElBuiltInCryptoProviderError("Decryption failed");
						}
					}
					else
					{
						throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");
					}

					WriteToOutput(encryptedData, 0, OutSize);
				}
				else
				{
					EStrLabel = FKeyMaterial.GetKeyProp(SB_KEYPROP_KEYFORMAT, SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
					if (!CompareContent(EStrLabel, SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
					{
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					}

					OutSize = 0;
					if (NSize > 0)
					{
						SBRSA.__Global.Decrypt(temp, SecretKey, ref encryptedData, ref OutSize, GetAntiTimingParams(FKeyMaterial));
						SetLength(ref encryptedData, OutSize);
						if (!SBRSA.__Global.Decrypt(temp, SecretKey, ref encryptedData, ref OutSize, GetAntiTimingParams(FKeyMaterial)))
						{
							throw new EElBuiltInCryptoProviderError("Decryption failed");
						}
					}
					else
					{
						throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");
					}

					WriteToOutput(encryptedData, 0, OutSize);
				}
			}
			finally
			{
				ReleaseArray(ref encryptedData);
				ReleaseArray(ref temp);
				ReleaseArray(ref EStrLabel);
				ReleaseArray(ref signatureValue);
				ReleaseArray(ref LblH);
				ReleaseArray(ref SecretKey);
			}
		}

		/// <summary>
		/// Processes the signature up front. For PKCS #1 and SSL3 it applies the public-key
		/// operation to recover the padded block; for PKCS #1 with UseAlgorithmPrefix it also
		/// strips the DigestInfo, and it stores the result in FSignature. For PSS it stores the raw
		/// signature. It then creates the hash named by the recovered or configured OID, so
		/// VerifyUpdate hashes the data with that algorithm.
		/// </summary>
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			byte[] hashOID = null;
			byte[] PaddedHashValue = null;
			byte[] EDecipheredSignature = null;
            byte[] eStrLabel = null;
			byte[] M = null;
			byte[] E = null;
			byte[] keyProp = null;
            if (!FSupportsSigning)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			if (!FKeyMaterial.IsPublic)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			try
			{
				SetLength(ref PaddedHashValue, SigSize);
				SBMove(Signature, Index, PaddedHashValue, 0, SigSize);
				SetLength(ref FSpool, 0);
				keyProp = FKeyMaterial.GetKeyProp(SB_KEYPROP_KEYFORMAT, SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
				switch (CryptoType)
				{
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1:
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3:
					{
						if (!CompareContent(keyProp, SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
						{
							throw new EElBuiltInCryptoProviderError("Invalid key material type");
						}

						SetLength(ref EDecipheredSignature, SigSize);
						SBMove(PaddedHashValue, 0, EDecipheredSignature, 0, SigSize);
						int NSize = 0;
						M = FKeyMaterial.GetKeyProp(SB_KEYPROP_RSA_M, EmptyArray());
						E = FKeyMaterial.GetKeyProp(SB_KEYPROP_RSA_E, EmptyArray());
						// Decrypt with the public modulus and exponent and no anti-timing
						// parameters reverses the signing operation; the first call sizes
						// PaddedHashValue and the second fills it.
						SBRSA.__Global.Decrypt(EDecipheredSignature, M, E, ref PaddedHashValue, ref NSize, null);
						SetLength(ref PaddedHashValue, NSize);
						if (SBRSA.__Global.Decrypt(EDecipheredSignature, M, E, ref PaddedHashValue, ref NSize, null))
						{
							SetLength(ref PaddedHashValue, NSize);
							if (CryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
							{
								if (UseAlgorithmPrefix)
								{
									PaddedHashValue = RemoveAlgorithmPrefix(PaddedHashValue, ref hashOID, ref eStrLabel);
									// DigestInfo parameters must be absent or an encoded NULL (05
									// 00); anything else is treated as an invalid signature.
									if ((eStrLabel?.Length ?? 0) > 0 && !CompareContent(eStrLabel, BytesOfString("\x0005\0")))
									{
										SetLength(ref FSignature, 0);
										throw new EElCryptoProviderInvalidSignatureError("Invalid signature");
									}
									// The OID is read first as a hash OID, then as a
									// signature-algorithm OID whose hash is looked up; 32767
									// remains when neither matches.
									var EHashFunc = GetHashAlgorithmByOID(hashOID);
									if (EHashFunc == 32767)
									{
										EHashFunc = GetSigAlgorithmByOID(hashOID);
										if (EHashFunc != 32767)
										{
											EHashFunc = GetHashAlgorithmBySigAlgorithm(EHashFunc);
										}
									}
									// With no preset hash, a signature OID given at construction
									// must agree with the digest found, while the generic RSA OID
									// accepts any. The found hash is then stored in FHashAlgorithm
									// and stays fixed for later operations. Example: an object
									// built with the SHA-256 signature OID, given a signature
									// whose DigestInfo names SHA-1, throws the mismatch error.
									if (FHashAlgorithm == 32767)
									{
										int expectedHashFunc = CompareContent(FOID, SB_OID_RSAENCRYPTION) ? 32767 : GetUsedHashFunction();
										if (expectedHashFunc != 32767 && expectedHashFunc != EHashFunc)
										{
											throw new EElBuiltInCryptoProviderError($"Hash algorithm mismatch ({EHashFunc})");
										}
										FHashAlgorithm = EHashFunc;
									}
									else if (FHashAlgorithm != EHashFunc)
									{
											throw new EElBuiltInCryptoProviderError($"Hash algorithm mismatch ({EHashFunc})");
									}
								}
								else
								{
									// Without the prefix the signature carries no OID, so the
									// configured one decides how the data is hashed.
									hashOID = GetUsedHashFunctionOID();
								}
							}
							SetLength(ref FSignature, PaddedHashValue?.Length ?? 0);
							SBMove(PaddedHashValue, 0, FSignature, 0, PaddedHashValue?.Length ?? 0);
						}
						else
						{
							// FSignature is cleared before the error, so a later VerifyFinal
							// cannot match a stale value.
							SetLength(ref FSignature, 0);
							throw new EElCryptoProviderInvalidSignatureError("Invalid signature");
                        }

                        break;
					}
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS:
					{
						if (!CompareContent(keyProp, SB_KEYPROP_RSA_KEYFORMAT_PKCS1) && !CompareContent(keyProp, SB_KEYPROP_RSA_KEYFORMAT_PSS))
						{
							throw new EElBuiltInCryptoProviderError("Invalid key material type");
						}

						SetLength(ref FSignature, SigSize);
						SBMove(PaddedHashValue, 0, FSignature, 0, SigSize);
						// PSS signatures carry no OID, so the digest comes from HashFuncOID,
						// HashAlgorithm or the key property through GetUsedHashFunctionOID.
						hashOID = GetUsedHashFunctionOID();
						break;
					}
					default:
						throw new EElBuiltInCryptoProviderError("Encryption type");
				}

				// With FInputIsHash the caller feeds the digest through VerifyUpdate into FSpool
				// instead.
				if (!FInputIsHash)
				{
					FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(hashOID, null, null);
				}
			}
			finally
			{
				ReleaseArray(ref PaddedHashValue);
				ReleaseArray(ref EDecipheredSignature);
				ReleaseArray(ref hashOID);
				ReleaseArray(ref eStrLabel);
				ReleaseArray(ref keyProp);
                ReleaseArray(ref M);
                ReleaseArray(ref E);
			}
		}

		/// <summary>
		/// Unlike SignUpdate, this does not check FSupportsSigning; it depends on VerifyInit having
		/// emptied FSpool or created the hash object.
		/// </summary>
		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				int k = FSpool?.Length ?? 0;
				SetLength(ref FSpool, k + Size);
				SBMove(Buffer, Index, FSpool, k, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Returns 0 for a matching signature and 1 otherwise, and throws only for configuration or
		/// key errors. PKCS #1 and SSL3 compare the computed digest byte by byte with FSignature,
		/// requiring equal, non-zero length. PSS verifies FSignature with the public key and
		/// parameters taken from fields or key properties.
		/// </summary>
		public override int VerifyFinal()
		{
			byte[] paddedHashValue = null;
			byte[] keyProp = null;
			byte[] M = null;
			byte[] E = null;
			byte[] SigMGF = null;
			if (!FSupportsSigning)
			{
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}

			try
			{
				if (!FInputIsHash)
				{
					// The hash object is freed after Finish, so each verification needs its own
					// VerifyInit.
					paddedHashValue = FHashFunction.Finish();
					object temp = FHashFunction;
					FreeAndNil(ref temp);
					FHashFunction = temp as SBCryptoProvBuiltInHash.TElBuiltInHashFunction;
				}
				else
				{
					SetLength(ref paddedHashValue, FSpool?.Length ?? 0);
					SBMove(FSpool, 0, paddedHashValue, 0, FSpool?.Length ?? 0);
				}
				keyProp = FKeyMaterial.GetKeyProp(SB_KEYPROP_KEYFORMAT, SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
				switch (CryptoType)
				{
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1:
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3:
					{
						if (!CompareContent(keyProp, SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
						{
							throw new EElBuiltInCryptoProviderError("Invalid key material type");
						}

						bool matches = ((FSignature?.Length ?? 0) > 0) && 
									 ((paddedHashValue?.Length ?? 0) == (FSignature?.Length ?? 0)) && 
									 (CompareMem(paddedHashValue, 0, FSignature, 0, paddedHashValue?.Length ?? 0));
						if (matches)
						{
							return 0;
						}
						return 1;
					}
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS:
					{
						if (!CompareContent(keyProp, SB_KEYPROP_RSA_KEYFORMAT_PKCS1) && 
						    !CompareContent(keyProp, SB_KEYPROP_RSA_KEYFORMAT_PSS))
						{
							throw new EElBuiltInCryptoProviderError("Invalid key material type");
						}

						// With HashAlgorithm unset, the digest id comes from the key's hash
						// property.
						var HLen = HashAlgorithm == 32767
							? GetHashAlgorithmByOID(FKeyMaterial.GetKeyProp(SB_KEYPROP_HASH_ALGORITHM, EmptyArray()))
							: HashAlgorithm;
						var DLen = FSaltSize == 0 
							? GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SB_KEYPROP_SALT_SIZE, VerifyDefaultSaltSize), 0) 
							: FSaltSize;
						int EMGF;
						// A key without an MGF property gets 513 here, and one without a trailer
						// property gets 1.
						if (FMGFAlgorithm == 0)
						{
							SigMGF = FKeyMaterial.GetKeyProp(SB_KEYPROP_MGF_ALGORITHM, EmptyArray());
							EMGF = (SigMGF?.Length ?? 0) > 0 ? GetAlgorithmByOID(SigMGF, false) : 513;
						}
						else
						{
							EMGF = FMGFAlgorithm;
						}
						int ETFld;
						if (FTrailerField == 0)
						{
							SigMGF = FKeyMaterial.GetKeyProp(SB_KEYPROP_TRAILER_FIELD, null);
							ETFld = (SigMGF?.Length ?? 0) > 0 ? GetIntegerPropFromBuffer(SigMGF, 0) : 1;
						}
						else
						{
							ETFld = FTrailerField;
						}
						// Same rule as signing: trailer field 1 and an MGF consistent with the
						// hash; the error text shows both values, such as "2/513".
						if (ETFld != 1 || !IsConsistentMGF(EMGF, HLen))
						{
							throw new EElBuiltInCryptoProviderError(
								88083, 
								"Unsupported property value ({0})", 
								IntToStr(ETFld) + "/" + IntToStr(EMGF));
						}
						M = FKeyMaterial.GetKeyProp(SB_KEYPROP_RSA_M, EmptyArray());
						E = FKeyMaterial.GetKeyProp(SB_KEYPROP_RSA_E, EmptyArray());
						return SBRSA.__Global.VerifyPSS(paddedHashValue, 0, paddedHashValue?.Length ?? 0, HLen, DLen, 
							M, 0, M?.Length ?? 0, E, 0, E?.Length ?? 0, FSignature, 0, FSignature?.Length ?? 0)
							? 0 :
							1;
					}
					default:
                    {
						throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", "");
                    }
				}
			}
			finally
			{
				ReleaseArray(ref paddedHashValue);
				ReleaseArray(ref keyProp);
				ReleaseArray(ref M);
				ReleaseArray(ref E);
				ReleaseArray(ref SigMGF);
			}
		}

		/// <summary>
		/// Sign and verify throw for PKCS #1 and PSS types, with the message that only detached
		/// signing is supported; otherwise the result is the modulus length in bytes. Encrypt or
		/// decrypt input longer than the modulus throws. Example: a 256-byte modulus allows 256
		/// input bytes and returns 256.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			if (Operation == TSBBuiltInPublicKeyOperation.pkoVerify || Operation == TSBBuiltInPublicKeyOperation.pkoSign)
			{
				switch (CryptoType)
				{
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1:
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS:
						throw new EElBuiltInCryptoProviderError("Only detached signing supported");
				}
			}

			var inputSize = (int)InSize;
			var m = FKeyMaterial.GetKeyProp(SB_KEYPROP_RSA_M, EmptyArray());
			if ((Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt || Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt) && inputSize > (m?.Length ?? 0))
			{
				throw new EElBuiltInCryptoProviderError("Input too long");
			}

			// 11 bytes is the minimum PKCS #1 v1.5 padding, so a 256-byte modulus allows at most
			// 245 bytes of hash input. Only types that passed the check above reach this test.
			if (Operation == TSBBuiltInPublicKeyOperation.pkoSign && FInputIsHash && inputSize > (m?.Length ?? 0) - 11)
			{
				throw new EElBuiltInCryptoProviderError("Input too long");
			}

			var result = m?.Length ?? 0;
			ReleaseArray(ref m);
			return result;
		}

		/// <summary>
		/// Setting CryptoType goes through SetCryptoType, which also resets the support flags and
		/// replaces FOID.
		/// </summary>
		public TSBBuiltInRSAPublicKeyCryptoType CryptoType
		{
			get { return FCryptoType; }
			set
			{
				SetCryptoType(value);
			}
		}

		/// <summary>
		/// When false, signing and PKCS #1 verification use the bare digest without a DigestInfo
		/// wrapper.
		/// </summary>
		public bool UseAlgorithmPrefix
		{
			get { return FUseAlgorithmPrefix; }
			set { FUseAlgorithmPrefix = value; }
		}

		/// <summary>
		/// The setter stores a copy. A non-empty value takes precedence over HashAlgorithm in
		/// GetUsedHashFunctionOID, which chooses the verification hash.
		/// </summary>
		public byte[] HashFuncOID
		{
			get { return FHashFuncOID; }
			set { SetHashFuncOID(value); }
		}

		/// <summary>
		/// 32767 leaves the choice to FOID and key properties. Any other value overrides them for
		/// PSS signing, verification and OAEP, and PKCS #1 verification then rejects a signature
		/// naming another digest.
		/// </summary>
		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		/// <summary>
		/// Zero means the salt size comes from the key, or from the default buffers above.
		/// </summary>
		public int SaltSize
		{
			get { return FSaltSize; }
			set { FSaltSize = value; }
		}

		/// <summary>
		/// Zero means the MGF comes from the key's MGF property.
		/// </summary>
		public int MGFAlgorithm
		{
			get { return FMGFAlgorithm; }
			set { FMGFAlgorithm = value; }
		}

		/// <summary>
		/// Zero means the trailer field comes from the key; any resolved value other than 1 is
		/// rejected.
		/// </summary>
		public int TrailerField
		{
			get { return FTrailerField; }
			set { FTrailerField = value; }
		}

		/// <summary>
		/// Applies only to PKCS #1 and SSL3 signing; PSS signatures are not re-checked.
		/// </summary>
		public bool AutoVerifyCreatedSignatures
		{
			get { return FAutoVerifyCreatedSignatures; }
			set { FAutoVerifyCreatedSignatures = value; }
		}

		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInRSAPublicKeyCrypto.MetaClass.fInstance;
		}

		new public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			/// <summary>
			/// Single shared instance, returned by Instance and GetMetaClass and used by the outer
			/// class's static forwarders.
			/// </summary>
			internal static readonly TElBuiltInRSAPublicKeyCrypto.MetaClass fInstance = new TElBuiltInRSAPublicKeyCrypto.MetaClass();

			public MetaClass() : base()
			{
			}

			public static new TElBuiltInRSAPublicKeyCrypto.MetaClass Instance
			{
				get { return fInstance; }
			}

            public override Type ActualType => typeof(TElBuiltInRSAPublicKeyCrypto);

            /// <summary>
            /// The same ids the integer constructor accepts for PKCS #1, PSS and OAEP.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return Alg == 0 || Alg == 1 || Alg == 2 || 
					   Alg == 3 || Alg == 7 || Alg == 8 || 
					   Alg == 9 || Alg == 10 || Alg == 11 || 
					   Alg == 12;
			}

			/// <summary>
			/// Lists the PKCS #1 signature OIDs, the generic RSA OID, and the PSS and OAEP OIDs.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return CompareContent(OID, SB_OID_RSAENCRYPTION) || CompareContent(OID, SB_OID_MD2_RSAENCRYPTION) || 
					   CompareContent(OID, SB_OID_MD5_RSAENCRYPTION) || CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION) || 
					   CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION2) || CompareContent(OID, SB_OID_SHA224_RSAENCRYPTION) || 
					   CompareContent(OID, SB_OID_SHA256_RSAENCRYPTION) || CompareContent(OID, SB_OID_SHA384_RSAENCRYPTION) || 
					   CompareContent(OID, SB_OID_SHA512_RSAENCRYPTION) || CompareContent(OID, SB_OID_RSAPSS) || 
					   CompareContent(OID, SB_OID_RSAOAEP) ? true : false;
			}

			protected internal override string GetName()
			{
				return "RSA";
			}

			protected internal override string GetDescription()
			{
				return "Implements base RSA encrypting and signing functionality";
			}

			public override object @new(byte[] OID)
			{
				return new TElBuiltInRSAPublicKeyCrypto
					(
						OID
					);
			}

			public override object @new(int Alg)
			{
				return new TElBuiltInRSAPublicKeyCrypto
					(
						Alg
					);
			}

			public override object @new()
			{
				return new TElBuiltInRSAPublicKeyCrypto
					(
					);
			}
		}
	}
}
