/*
 * Produces and checks JSON Web Signatures in compact and JSON serializations. Signing goes through
 * Sign, which settles the algorithm, base64url-encodes header and payload, and passes the joined
 * signing input to SignCalc; SignCalc's HMAC, RSA or ECDSA helper produces the signature bytes.
 * The public SignTo methods then assemble the output from the FEncoded fields. Validation enters
 * through Validate, chooses JSON or compact parsing in ValidateString, and sends each signature
 * through ValidateParsed, which finds keys, calls ValidateCalc and writes headers, algorithm and
 * payload back onto the object. The FEncoded strings carry state between these steps and are
 * released by the outer method once its output is built.
 */
using System;
using System.ComponentModel;

using SBPublicKeyCrypto;

namespace SBJWCrypto
{
	/// <summary> JSON Web Signature (JWS) class </summary>
	[ToolboxItem(true), System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElJWSignature : SBJWCrypto.TElJWCryptoBase
	{
		/// <summary>
		/// Algorithm requested for signing; Sign uses it first when it is not jwsalUnknown.
		/// Validation overwrites it with the parsed alg, or with jwsalUnknown when several passing
		/// signatures disagree.
		/// </summary>
		protected internal TSBJWSignAlgorithm FAlgorithm;
		/// <summary>
		/// When true, compact output leaves the payload part empty and JSON output omits "payload".
		/// Validation sets it when the received payload is empty and then keeps FData instead of
		/// decoding.
		/// </summary>
		protected internal bool FDetachedContent;
		/// <summary>
		/// Per-signature protected headers, indexed like the key set in SignToJSON(KeySet); after a
		/// passing multi-signature validation it holds one header per signature.
		/// </summary>
		protected internal SBJSON.TElJsonArray FProtectedHeaders;
		/// <summary>
		/// Counterpart of FProtectedHeaders for unprotected headers; validation appends an empty
		/// object for a signature without a "header" member so the indexes of both arrays stay
		/// aligned.
		/// </summary>
		protected internal SBJSON.TElJsonArray FUnprotectedHeaders;

		/// <summary>
		/// Decides both whether jwvrNotSigned counts as success and whether an alg of "none" is
		/// accepted at all during validation.
		/// </summary>
		protected internal bool FAcceptNotSigned;
		/// <summary>
		/// Results of the latest Validate call, one entry per signature, exposed through
		/// ValidationResults.
		/// </summary>
		protected internal TSBJWValidationResult[] FResults;
		/// <summary>
		/// Algorithm of the signature just parsed in multi-signature validation, read by
		/// ValidateJSON right after each ValidateParsed call.
		/// </summary>
		protected internal TSBJWSignAlgorithm FActualAlgorithm;
		/// <summary>
		/// Base64url strings built or parsed during one operation and handed between helpers; the
		/// outer public method releases them once its result is ready.
		/// </summary>
		protected internal string FEncodedHeader;
		protected internal string FEncodedPayload;
		protected internal string FEncodedSignature;

		/// <summary>
		/// jwvrSuccess always passes, jwvrNotSigned passes only while FAcceptNotSigned is set, and
		/// every other value fails.
		/// </summary>
		protected internal bool IsValidationSuccess(TSBJWValidationResult AResult)
		{
			bool Result;
			TSBJWValidationResult _r0 = AResult;
			Result =
				(_r0 == TSBJWValidationResult.jwvrSuccess) ? true :
				((_r0 == TSBJWValidationResult.jwvrNotSigned) ? this.FAcceptNotSigned : false);
			return Result;
		}

		/// <summary>
		/// Passes when at least one entry passes, so [jwvrFailure, jwvrSuccess] yields true, while
		/// a null or empty array yields false.
		/// </summary>
		protected internal bool IsValidationSuccess(TSBJWValidationResult[] Results)
		{
			bool Result;
			if ((Results != null ? Results.Length : 0) > 0)
			{
				Result = false;
				{
					int stop2 = ((Results != null ? Results.Length : 0) - 1);
					if (stop2 >= 0) {
						for (int i = 0; i <= stop2; i++) {
							if (this.IsValidationSuccess(Results[i])) {
								Result = true;
								break;
							}
						}
					}
				}
			}
			else
			  Result = false;
			return Result;
		}

		/// <summary>
		/// Assigns into the array this object already owns instead of storing Value, so
		/// FProtectedHeaders is never replaced by the caller's object.
		/// </summary>
		protected internal void SetProtectedHeaders(SBJSON.TElJsonArray Value)
		{
			this.FProtectedHeaders.Assign(Value);
		}

		/// <summary>
		/// Same as SetProtectedHeaders, for the unprotected header array.
		/// </summary>
		protected internal void SetUnprotectedHeadersHeaders(SBJSON.TElJsonArray Value)
		{
			this.FUnprotectedHeaders.Assign(Value);
		}

		/// <summary>
		/// Fills FEncodedHeader, FEncodedPayload and FEncodedSignature for one signer; callers read
		/// these fields afterwards and release them.
		/// </summary>
		protected internal void Sign(SBJSON.TElJsonObject ProtectedHeader, SBJSON.TElJsonObject UnprotectedHeader, SBJWCrypto.TElJWKey Key)
		{
			// Working copy of the protected header, so alg and key entries are added to this
			// object rather than to ProtectedHeader.
			SBJSON.TElJsonObject Headers = new SBJSON.TElJsonObject();
			string SigningInput = null;
			try
			{
				Headers.Assign(ProtectedHeader);
				TSBJWSignAlgorithm Algorithm = FAlgorithm;
				// Precedence is FAlgorithm, then alg from the headers, then the key's own
				// algorithm, and finally jwsalNone. For example, with FAlgorithm unknown, no alg
				// header and a key reporting jwsalRS256, the token is signed with RS256.
				if (Algorithm == TSBJWSignAlgorithm.jwsalUnknown)
				  Algorithm = __Global.ParseSignAlgorithm(this.GetStringValueFromHeaders(Headers, UnprotectedHeader, null, false, "alg", ""));
				if ((Algorithm == TSBJWSignAlgorithm.jwsalUnknown) && (Key != null))
				  Algorithm = Key.GetSignAlgorithm();
				if (Algorithm == TSBJWSignAlgorithm.jwsalUnknown)
				  Algorithm = TSBJWSignAlgorithm.jwsalNone;

				// alg is written before the key headers are added and again after, so the value
				// chosen above is the last alg written whatever UpdateHeadersFromKey sets.
				this.SetStringValueInHeaders(Headers, UnprotectedHeader, null, "alg", __Global.SSignAlgorithmValues[(int)(Algorithm)]);
				this.UpdateHeadersFromKey(Headers, UnprotectedHeader, null, Key);
				this.SetStringValueInHeaders(Headers, UnprotectedHeader, null, "alg", __Global.SSignAlgorithmValues[(int)(Algorithm)]);

				// An empty header encodes as an empty string, leaving a signing input that starts
				// with ".".
				if (Headers.Count > 0)
				  this.FEncodedHeader = __Global.Base64UrlEncode(Headers.Write());
				else
				  this.FEncodedHeader = "";

				// The payload is encoded from FData even for detached content, so the signature
				// always covers the data; only the output step leaves it out.
				this.FEncodedPayload = __Global.Base64UrlEncodeBytes(this.FData);
				SigningInput = this.FEncodedHeader + "." + this.FEncodedPayload;
				
				this.FEncodedSignature = this.SignCalc(SigningInput, Algorithm, Key);
			}
			finally
			{
				// The signing input and the temporary header object are released even when signing
				// throws.
				SBUtils.__Global.ReleaseString(ref SigningInput);
				object Temp = Headers;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Headers = (SBJSON.TElJsonObject)Temp;
			}
		}

		/// <summary>
		/// Returns the base64url signature for SigningInput, or an empty string for jwsalNone, so
		/// an unsigned token ends with an empty third part.
		/// </summary>
		protected internal string SignCalc(string SigningInput, TSBJWSignAlgorithm Algorithm, SBJWCrypto.TElJWKey Key)
		{
			string Result;
			byte[] Signature = null;
			if (Algorithm != TSBJWSignAlgorithm.jwsalNone)
			{
				// The signing input is converted to bytes here and wiped in the finally block once
				// the helper has used it.
				byte[] BinarySigningInput = SBUtils.__Global.BytesOfString(SigningInput);
				try
				{
					// RS and PS variants share SignCalcRSASSA; SetupRSASSA chooses PKCS#1 or PSS
					// padding from the algorithm.
					switch (Algorithm)
					{
						case TSBJWSignAlgorithm.jwsalHS256:
						case TSBJWSignAlgorithm.jwsalHS384:
						case TSBJWSignAlgorithm.jwsalHS512:
							Signature = this.SignCalcHMACSHA(BinarySigningInput, Algorithm, Key);
							break;
						case TSBJWSignAlgorithm.jwsalRS256:
						case TSBJWSignAlgorithm.jwsalRS384:
						case TSBJWSignAlgorithm.jwsalRS512:
							Signature = this.SignCalcRSASSA(BinarySigningInput, Algorithm, Key);
							break;
						case TSBJWSignAlgorithm.jwsalES256:
						case TSBJWSignAlgorithm.jwsalES384:
						case TSBJWSignAlgorithm.jwsalES512:
							Signature = this.SignCalcECDSA(BinarySigningInput, Algorithm, Key);
							break;
						case TSBJWSignAlgorithm.jwsalPS256:
						case TSBJWSignAlgorithm.jwsalPS384:
						case TSBJWSignAlgorithm.jwsalPS512:
							Signature = this.SignCalcRSASSA(BinarySigningInput, Algorithm, Key);
							break;
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref BinarySigningInput);
				}
				// The raw bytes are encoded as standard Base64, converted to the URL-safe form,
				// and then released.
				Result = SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(Signature, false));
				SBUtils.__Global.ReleaseArray(ref Signature);
			}
			else
			  Result = "";
			return Result;
		}

		/// <summary>
		/// Loads the JWK into EC key material and signs with the hash chosen by SetupECDSA; the key
		/// material and the crypto object are freed in nested finally blocks.
		/// </summary>
		protected internal byte[] SignCalcECDSA(byte[] SigningInput, TSBJWSignAlgorithm Algorithm, SBJWCrypto.TElJWKey Key)
		{
			byte[] Result = null;
			SBPublicKeyCrypto.TElECKeyMaterial KM = new TElECKeyMaterial(this.GetCPM(), null);
			{
				try
				{
					// Passes false here, where the validation path passes true.
					Key.SaveToKeyMaterial(KM, false);
					TElECDSAPublicKeyCrypto Crypto = new TElECDSAPublicKeyCrypto(SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256, null);
					{
						try
						{
							Crypto.KeyMaterial = KM;
							SetupECDSA(Crypto, Algorithm);
							int SigLength = 0;
							// The first SignDetached call runs with a zero-length buffer and
							// leaves a size in SigLength. The buffer is sized to that value for
							// the second call, and the last SetLength trims the array to the
							// length the second call reports.
							SBUtils.__Global.SetLength(ref Result, 0);
							Crypto.SignDetached(SigningInput, 0, SigningInput != null ? SigningInput.Length : 0, ref Result, 0, ref SigLength);
							SBUtils.__Global.SetLength(ref Result, SigLength);
							Crypto.SignDetached(SigningInput, 0, SigningInput != null ? SigningInput.Length : 0, ref Result, 0, ref SigLength);
							SBUtils.__Global.SetLength(ref Result, SigLength);
						}
						finally
						{
							object Temp = Crypto;
							SBUtils.__Global.FreeAndNil(ref Temp);
							Crypto = (TElECDSAPublicKeyCrypto)Temp;
						}
					}
				}
				finally
				{
					object Temp = KM;
					SBUtils.__Global.FreeAndNil(ref Temp);
					KM = (TElECKeyMaterial)Temp;
				}
			}
			return Result;
		}

		/// <summary>
		/// Chooses the numeric code for CalcHMACSHA by variant and MACs the signing input with the
		/// key's raw KeyValue; any algorithm outside HS256, HS384 and HS512 falls back to the HS256
		/// code.
		/// </summary>
		protected internal byte[] SignCalcHMACSHA(byte[] SigningInput, TSBJWSignAlgorithm Algorithm, SBJWCrypto.TElJWKey Key)
		{
			int Alg;
			switch (Algorithm)
			{
				case TSBJWSignAlgorithm.jwsalHS256:
					Alg = 29443;
					break;
				case TSBJWSignAlgorithm.jwsalHS384:
					Alg = 29444;
					break;
				case TSBJWSignAlgorithm.jwsalHS512:
					Alg = 29445;
					break;
				default :
					Alg = 29443;
					break;
			}
			return this.CalcHMACSHA(Alg, Key.KeyValue, SigningInput);
		}

		/// <summary>
		/// Same two-pass SignDetached pattern as SignCalcECDSA but with RSA key material; hash and
		/// padding come from SetupRSASSA.
		/// </summary>
		protected internal byte[] SignCalcRSASSA(byte[] SigningInput, TSBJWSignAlgorithm Algorithm, SBJWCrypto.TElJWKey Key)
		{
			byte[] Result = null;
			SBPublicKeyCrypto.TElRSAKeyMaterial KM = new TElRSAKeyMaterial(this.GetCPM(), null);
			{
				try
				{
					Key.SaveToKeyMaterial(KM, false);
					TElRSAPublicKeyCrypto Crypto = new TElRSAPublicKeyCrypto(this.GetCPM(), null);
					{
						try
						{
							Crypto.KeyMaterial = KM;
							SetupRSASSA(Crypto, Algorithm);
							int SigLength = 0;
							SBUtils.__Global.SetLength(ref Result, 0);
							Crypto.SignDetached(SigningInput, 0, SigningInput != null ? SigningInput.Length : 0, ref Result, 0, ref SigLength);
							SBUtils.__Global.SetLength(ref Result, SigLength);
							Crypto.SignDetached(SigningInput, 0, SigningInput != null ? SigningInput.Length : 0, ref Result, 0, ref SigLength);
							SBUtils.__Global.SetLength(ref Result, SigLength);
						}
						finally
						{
							object Temp = Crypto;
							SBUtils.__Global.FreeAndNil(ref Temp);
							Crypto = (TElRSAPublicKeyCrypto)Temp;
						}
					}
				}
				finally
				{
					object Temp = KM;
					SBUtils.__Global.FreeAndNil(ref Temp);
					KM = (TElRSAKeyMaterial)Temp;
				}
			}
			return Result;
		}

		/// <summary>
		/// Sets the hash code for ES256, ES384 or ES512; any other algorithm leaves the value the
		/// crypto object was constructed with.
		/// </summary>
		protected internal static void SetupECDSA(SBPublicKeyCrypto.TElECDSAPublicKeyCrypto Crypto, TSBJWSignAlgorithm Algorithm)
		{
			switch (Algorithm)
			{
				case TSBJWSignAlgorithm.jwsalES256:
					Crypto.HashAlgorithm = 28932;
					break;
				case TSBJWSignAlgorithm.jwsalES384:
					Crypto.HashAlgorithm = 28933;
					break;
				case TSBJWSignAlgorithm.jwsalES512:
					Crypto.HashAlgorithm = 28934;
					break;
			}
		}

		/// <summary>
		/// The first switch chooses the hash by size and is shared by RS and PS. The second chooses
		/// padding: PKCS#1 with MGF cleared for RS, and PSS with a per-size MGF code and salt for
		/// PS.
		/// </summary>
		protected internal static void SetupRSASSA(SBPublicKeyCrypto.TElRSAPublicKeyCrypto Crypto, TSBJWSignAlgorithm Algorithm)
		{
			switch (Algorithm)
			{
				case TSBJWSignAlgorithm.jwsalRS256:
				case TSBJWSignAlgorithm.jwsalPS256:
					Crypto.HashAlgorithm = 28932;
					break;
				case TSBJWSignAlgorithm.jwsalRS384:
				case TSBJWSignAlgorithm.jwsalPS384:
					Crypto.HashAlgorithm = 28933;
					break;
				case TSBJWSignAlgorithm.jwsalRS512:
				case TSBJWSignAlgorithm.jwsalPS512:
					Crypto.HashAlgorithm = 28934;
					break;
			}
			switch (Algorithm)
			{
				case TSBJWSignAlgorithm.jwsalRS256:
				case TSBJWSignAlgorithm.jwsalRS384:
				case TSBJWSignAlgorithm.jwsalRS512:
					Crypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
					Crypto.MGFAlgorithm = 0;
					break;
				case TSBJWSignAlgorithm.jwsalPS256:
				case TSBJWSignAlgorithm.jwsalPS384:
				case TSBJWSignAlgorithm.jwsalPS512:
					Crypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
					switch (Algorithm)
					{
						case TSBJWSignAlgorithm.jwsalPS256:
							// Salt size grows with the variant: 32 for PS256, 48 for PS384 and 64
							// for PS512.
							Crypto.MGFAlgorithm = 516;
							Crypto.SaltSize = 32;
							break;
						case TSBJWSignAlgorithm.jwsalPS384:
							Crypto.MGFAlgorithm = 517;
							Crypto.SaltSize = 48;
							break;
						case TSBJWSignAlgorithm.jwsalPS512:
							Crypto.MGFAlgorithm = 518;
							Crypto.SaltSize = 64;
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Dispatches to the helper for the algorithm and maps its public-key result to a JW result
		/// through the VerificationResults table; an unlisted algorithm is mapped from
		/// pkvrInvalidSignature.
		/// </summary>
		protected internal TSBJWValidationResult ValidateCalc(string SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, SBJWCrypto.TElJWKey Key)
		{
			TSBJWValidationResult Result;
			byte[] BinarySigningInput = SBUtils.__Global.BytesOfString(SigningInput);
			try
			{
				TSBPublicKeyVerificationResult VerificationResult;
				switch (Algorithm)
				{
					case TSBJWSignAlgorithm.jwsalHS256:
					case TSBJWSignAlgorithm.jwsalHS384:
					case TSBJWSignAlgorithm.jwsalHS512:
						VerificationResult = this.ValidateCalcHMACSHA(BinarySigningInput, Signature, Algorithm, Key);
						break;
					case TSBJWSignAlgorithm.jwsalRS256:
					case TSBJWSignAlgorithm.jwsalRS384:
					case TSBJWSignAlgorithm.jwsalRS512:
						VerificationResult = this.ValidateCalcRSASSA(BinarySigningInput, Signature, Algorithm, Key);
						break;
					case TSBJWSignAlgorithm.jwsalES256:
					case TSBJWSignAlgorithm.jwsalES384:
					case TSBJWSignAlgorithm.jwsalES512:
						VerificationResult = this.ValidateCalcECDSA(BinarySigningInput, Signature, Algorithm, Key);
						break;
					case TSBJWSignAlgorithm.jwsalPS256:
					case TSBJWSignAlgorithm.jwsalPS384:
					case TSBJWSignAlgorithm.jwsalPS512:
						VerificationResult = this.ValidateCalcRSASSA(BinarySigningInput, Signature, Algorithm, Key);
						break;
					default :
						VerificationResult = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
						break;
				}
				Result = __Global.VerificationResults[(int)(VerificationResult)];
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref BinarySigningInput);
			}
			return Result;
		}

		protected internal TSBPublicKeyVerificationResult ValidateCalcECDSA(byte[] SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, SBJWCrypto.TElJWKey Key)
		{
			TSBPublicKeyVerificationResult Result;
			SBPublicKeyCrypto.TElECKeyMaterial KM = new TElECKeyMaterial(this.GetCPM(), null);
			{
				try
				{
					// Passes true here, where the signing path passes false.
					Key.SaveToKeyMaterial(KM, true);
					TElECDSAPublicKeyCrypto Crypto = new TElECDSAPublicKeyCrypto(SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256, this.GetCPM(), null);
					{
						try
						{
							Crypto.KeyMaterial = KM;
							SetupECDSA(Crypto, Algorithm);
							// The received signature bytes are used as decoded; a null signature
							// is passed with length zero.
							Result = Crypto.VerifyDetached(SigningInput, 0, SigningInput != null ? SigningInput.Length : 0, Signature, 0, Signature != null ? Signature.Length : 0);
						}
						finally
						{
							object Temp = Crypto;
							SBUtils.__Global.FreeAndNil(ref Temp);
							Crypto = (TElECDSAPublicKeyCrypto)Temp;
						}
					}
				}
				finally
				{
					object Temp = KM;
					SBUtils.__Global.FreeAndNil(ref Temp);
					KM = (TElECKeyMaterial)Temp;
				}
			}
			return Result;
		}

		/// <summary>
		/// HMAC has no separate verify step; the MAC is recomputed with the same key and compared
		/// with the received bytes.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult ValidateCalcHMACSHA(byte[] SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, SBJWCrypto.TElJWKey Key)
		{
			byte[] CalcSignature = this.SignCalcHMACSHA(SigningInput, Algorithm, Key);
			TSBPublicKeyVerificationResult Result;
			if (FixedTimeEquals(Signature, CalcSignature))
			  Result = TSBPublicKeyVerificationResult.pkvrSuccess;
			else
			  Result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
			return Result;
		}

		/// <summary>
		/// Returns false at once when lengths differ. Otherwise it visits every byte and ORs the
		/// XOR differences, so equal-length inputs take the same number of steps wherever they
		/// differ. For example, {1,2} against {1,3} gives Diff 0 and then 1, so false. Null counts
		/// as length zero, so null equals an empty array.
		/// </summary>
		private static bool FixedTimeEquals(byte[] A, byte[] B)
		{
			int LenA = A != null ? A.Length : 0;
			int LenB = B != null ? B.Length : 0;
			if (LenA != LenB)
			  return false;
			int Diff = 0;
			for (int i = 0; i < LenA; i++)
			  Diff |= A[i] ^ B[i];
			return Diff == 0;
		}

		/// <summary>
		/// Like ValidateCalcECDSA but with RSA key material; hash and PKCS#1 or PSS padding come
		/// from SetupRSASSA.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult ValidateCalcRSASSA(byte[] SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, SBJWCrypto.TElJWKey Key)
		{
			TSBPublicKeyVerificationResult Result;
			SBPublicKeyCrypto.TElRSAKeyMaterial KM = new TElRSAKeyMaterial(this.GetCPM(), null);
			{
				try
				{
					Key.SaveToKeyMaterial(KM, true);
					TElRSAPublicKeyCrypto Crypto = new TElRSAPublicKeyCrypto(this.GetCPM(), null);
					{
						try
						{
							Crypto.KeyMaterial = KM;
							SetupRSASSA(Crypto, Algorithm);
							Result = Crypto.VerifyDetached(SigningInput, 0, SigningInput != null ? SigningInput.Length : 0, Signature, 0, Signature != null ? Signature.Length : 0);
						}
						finally
						{
							object Temp = Crypto;
							SBUtils.__Global.FreeAndNil(ref Temp);
							Crypto = (TElRSAPublicKeyCrypto)Temp;
						}
					}
				}
				finally
				{
					object Temp = KM;
					SBUtils.__Global.FreeAndNil(ref Temp);
					KM = (TElRSAKeyMaterial)Temp;
				}
			}
			return Result;
		}

		/// <summary>
		/// Parses header.payload.signature and validates its one signature; the result array always
		/// has exactly one entry, which starts as jwvrFailure.
		/// </summary>
		protected internal TSBJWValidationResult[] ValidateCompact(string Source, SBJWCrypto.TElJWKey Key, SBJWCrypto.TElJWKeySet KeySet)
		{
			TSBJWValidationResult[] Result = new TSBJWValidationResult[1];
			Result[0] = TSBJWValidationResult.jwvrFailure;

			SBStringList.TElStringTokenizer Tokenizer = new SBStringList.TElStringTokenizer();
			try
			{
				Tokenizer.Delimiters = ".";
				Tokenizer.TrimSpaces = true;
				// Empty tokens are kept, so "H..S" yields an empty payload part, which
				// ValidateParsed treats as detached content.
				Tokenizer.ReturnEmptyTokens = true;
				Tokenizer.SourceString = Source;
				// If any of the three parts cannot be read, the input is rejected with
				// EElJWCryptoError.
				if ((!Tokenizer.GetNext(ref FEncodedHeader)) ||
					(!Tokenizer.GetNext(ref FEncodedPayload)) ||
					(!Tokenizer.GetRest(ref FEncodedSignature)))
				  throw new SBJWCrypto.EElJWCryptoError("Invalid compact encoded signed JSON");
				// Each token starts attached; ValidateParsed sets the flag when the payload is empty.
				this.FDetachedContent = false;

				byte[] Signature;
				// An empty signature part, as produced for alg none, becomes an empty byte array
				// instead of being decoded.
				if (SBStrUtils.__Global.StringIsEmpty(FEncodedSignature))
				  Signature = SBUtils.__Global.EmptyArray();
				else
				  Signature = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(FEncodedSignature));

				// The compact form has no unprotected header and only one signature, so the header
				// arrays are null and ValidateParsed writes directly to FProtectedHeader.
				Result[0] = this.ValidateParsed(Signature, null, Key, KeySet, null, null);

				SBUtils.__Global.ReleaseArray(ref Signature);
				SBUtils.__Global.ReleaseString(ref FEncodedHeader);
				SBUtils.__Global.ReleaseString(ref FEncodedPayload);
				SBUtils.__Global.ReleaseString(ref FEncodedSignature);
			}
			finally
			{
				object Temp = Tokenizer;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Tokenizer = (SBStringList.TElStringTokenizer)Temp;
			}
			return Result;
		}

		/// <summary>
		/// Handles general JSON with a "signatures" array, as well as flattened JSON with
		/// protected, header and signature on the top-level object. The payload is read once from
		/// the top level and shared by all signatures.
		/// </summary>
		protected internal TSBJWValidationResult[] ValidateJSON(SBJSON.TElJsonObject Source, SBJWCrypto.TElJWKey Key, SBJWCrypto.TElJWKeySet KeySet)
		{
			TSBJWValidationResult[] Result = new TSBJWValidationResult[0];
			TSBJWSignAlgorithm[] Algorithms = new TSBJWSignAlgorithm[0];
			this.FEncodedPayload = __Global.GetJSONValueIfExists(Source, "payload", "");
			// Reset once per token, so a detached payload stays detached for every signer.
			this.FDetachedContent = false;
			SBJSON.TElJsonArray Headers = Source.GetArrayIfExists("signatures");
			if (Headers != null)
			{
				// With several signatures, each is validated into its own slot and its headers are
				// collected in temporary arrays, which are copied onto the object only if at least
				// one signature passes.
				if (Headers.Length > 1)
				{
					Result = new TSBJWValidationResult[Headers.Length];
					Algorithms = new TSBJWSignAlgorithm[Headers.Length];
					SBJSON.TElJsonArray ProtectedHeaders = new SBJSON.TElJsonArray();
					try
					{
						SBJSON.TElJsonArray UnprotectedHeaders = new SBJSON.TElJsonArray();
						try
						{
							{
								int stop272 = (Headers.Length - 1);
								if (stop272 >= 0) {
									for (int i = 0; i <= stop272; i++) {
										Result[i] = this.ValidateParsedJSON(Headers.GetObject(i), Key, KeySet, ProtectedHeaders, UnprotectedHeaders);
										// ValidateParsed set FActualAlgorithm for this signature
										// because both header arrays were passed.
										Algorithms[i] = this.FActualAlgorithm;
									}
								}
							}
							if (this.IsValidationSuccess(Result))
							{
								{
									int stop273 = (Headers.Length - 1);
									if (stop273 >= 0) {
										for (int i = 0; i <= stop273; i++) {
											// Every algorithm is compared with the last
											// signature's, which is still in FActualAlgorithm.
											// [RS256, ES256] leaves jwsalUnknown, while [RS256,
											// RS256] keeps RS256.
											if (Algorithms[i] != this.FActualAlgorithm)
											{
												this.FActualAlgorithm = TSBJWSignAlgorithm.jwsalUnknown;
												break;
											}
										}
									}
								}
								this.FAlgorithm = this.FActualAlgorithm;
								// The single-header fields are cleared because multi-signature
								// results live only in the arrays.
								this.FProtectedHeader.Clear();
								this.FProtectedHeaders.Assign(ProtectedHeaders);
								this.FUnprotectedHeader.Clear();
								this.FUnprotectedHeaders.Assign(UnprotectedHeaders);
							}
						}
						finally
						{
							object Temp = UnprotectedHeaders;
							SBUtils.__Global.FreeAndNil(ref Temp);
							UnprotectedHeaders = (SBJSON.TElJsonArray)Temp;
						}
					}
					finally
					{
						object Temp = ProtectedHeaders;
						SBUtils.__Global.FreeAndNil(ref Temp);
						ProtectedHeaders = (SBJSON.TElJsonArray)Temp;
					}
				}
				else
				{
					// A one-element "signatures" array is handled like a single signature, so
					// results go to FProtectedHeader and FUnprotectedHeader rather than to the
					// arrays.
					Result = new TSBJWValidationResult[1];
					Result[0] = this.ValidateParsedJSON(Headers.GetObject(0), Key, KeySet, null, null);
				}
			}
			else
			{
				Result = new TSBJWValidationResult[1];
				Result[0] = this.ValidateParsedJSON(Source, Key, KeySet, null, null);
			}
			// The payload string is released only after every signature has used it.
			SBUtils.__Global.ReleaseString(ref FEncodedPayload);
			return Result;
		}

		/// <summary>
		/// Decodes FEncodedHeader, reads alg and kid, tries keys until one verifies, then records
		/// headers, algorithm and payload. It relies on callers having set FEncodedHeader and
		/// FEncodedPayload beforehand.
		/// </summary>
		protected internal TSBJWValidationResult ValidateParsed(byte[] Signature, SBJSON.TElJsonObject UnprotectedHeader, SBJWCrypto.TElJWKey Key, SBJWCrypto.TElJWKeySet KeySet, SBJSON.TElJsonArray ProtectedHeaders, SBJSON.TElJsonArray UnprotectedHeaders)
		{
			TSBJWValidationResult Result = TSBJWValidationResult.jwvrFailure;
			SBJSON.TElJsonObject Header;
			if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader))
			{
				try
				{
					// Any failure to decode or parse the header is reported as one
					// EElJWCryptoError; an empty header part gives an empty header object.
					Header = __Global.GetJSONObject(SBJSON.TElJsonEntity.Read(__Global.Base64UrlDecode(FEncodedHeader)), true);
				}
				catch (Exception)
				{
					throw new SBJWCrypto.EElJWCryptoError("Invalid encoded JSON signing/encryption header");
				}
			}
			else
			  Header = new SBJSON.TElJsonObject();

			try
			{
				// An alg that is missing or not recognized throws instead of returning a result.
				TSBJWSignAlgorithm Algorithm = __Global.ParseSignAlgorithm(this.GetStringValueFromHeaders(Header, UnprotectedHeader, null, true, "alg", ""));
				if (Algorithm == TSBJWSignAlgorithm.jwsalUnknown)
				  throw new SBJWCrypto.EElJWCryptoError("Unknown signing algorithm");

				if (Algorithm != TSBJWSignAlgorithm.jwsalNone)
				{
					string KeyID = this.GetStringValueFromHeaders(Header, UnprotectedHeader, null, false, "kid", "");
					// An empty payload part marks the content detached, and the payload is rebuilt
					// from FData, so Payload must be set before validating such a token.
					if (SBStrUtils.__Global.StringIsEmpty(FEncodedPayload))
					{
						this.FDetachedContent = true;
						this.FEncodedPayload = __Global.Base64UrlEncodeBytes(FData);
					}

					// A direct Key is tried first. When KeySet is given, a failure clears UseKey,
					// so the next round calls GetKey again with index 0 and no direct key; later
					// failures step KeyIndex. With Key null, index 0 failing moves KeyIndex to 1
					// and GetKey is asked for that index, and a pass there stops the loop.
					SBJWCrypto.TElJWKey UseKey = Key;
					int KeyIndex = 0;
					while (true)
					{
						SBJWCrypto.TElJWKey ValidationKey = this.GetKey(KeyID, __Global.SignAlgKeys[(int)(Algorithm)], __Global.SignAlgBits[(int)(Algorithm)], KeyIndex, UseKey, KeySet);
						if (ValidationKey != null)
						{
							Result = this.ValidateCalc(this.FEncodedHeader + "." + this.FEncodedPayload, Signature, Algorithm, ValidationKey);
							if (this.IsValidationSuccess(Result))
							  break;

							if (KeySet != null)
							{
								if (UseKey == null)
								  KeyIndex++;
								else
								  UseKey = null;
							}
						}
						else
						{
							// jwvrKeyNotFound is reported only when nothing was found at index 0;
							// if earlier keys were found and failed, the last of their results
							// stays.
							if (KeyIndex == 0)
							  Result = TSBJWValidationResult.jwvrKeyNotFound;

							break;
						}

						// Without a key set there is exactly one attempt.
						if (KeySet == null)
						  break;
					}
				}
				else
				{
					// alg "none" is rejected with an exception unless AcceptNotSigned is set; in
					// that case no key is looked up and the result is jwvrNotSigned.
					if (!this.FAcceptNotSigned)
					  throw new SBJWCrypto.EElJWCryptoError("Signing algorithm \"none\" does not allowed");

					Result = TSBJWValidationResult.jwvrNotSigned;
				}

				// Both arrays present means multi-signature mode: headers are appended as clones,
				// with an empty object standing in for a missing unprotected header so the indexes
				// match.
				if ((ProtectedHeaders != null) && (UnprotectedHeaders != null))
				{
					this.FActualAlgorithm = Algorithm;
					ProtectedHeaders.Append(Header.Clone());
					if (UnprotectedHeader != null)
					  UnprotectedHeaders.Append(UnprotectedHeader.Clone());
					else
					  UnprotectedHeaders.Append(new SBJSON.TElJsonObject());
				}
				else
				{
					// Single-signature mode writes to the single-header fields and empties both
					// arrays, so they hold nothing from an earlier token.
					this.FAlgorithm = Algorithm;
					this.FProtectedHeader.Assign(Header);
					if (UnprotectedHeader != null)
					  this.FUnprotectedHeader.Assign(UnprotectedHeader);
					else
					  this.FUnprotectedHeader.Clear();
					this.FProtectedHeaders.Clear();
					this.FUnprotectedHeaders.Clear();
				}

				// Attached content replaces FData with the decoded payload; detached content keeps
				// the FData the caller supplied.
				if (!this.FDetachedContent)
				  this.FData = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(FEncodedPayload));
			}
			finally
			{
				// The decoded header is freed whether validation returns or throws.
				object Temp = Header;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Header = (SBJSON.TElJsonObject)Temp;
			}
			return Result;
		}

		/// <summary>
		/// Reads protected, signature and header from one signature object; a missing protected
		/// member gives an empty header string, and a missing header member gives null.
		/// </summary>
		protected internal TSBJWValidationResult ValidateParsedJSON(SBJSON.TElJsonObject Source, SBJWCrypto.TElJWKey Key, SBJWCrypto.TElJWKeySet KeySet, SBJSON.TElJsonArray ProtectedHeaders, SBJSON.TElJsonArray UnprotectedHeaders)
		{
			FEncodedHeader = __Global.GetJSONValueIfExists(Source, "protected", "");
			byte[] Signature = __Global.GetJSONByteArrayUrl(Source, "signature", false);
			SBJSON.TElJsonObject UnprotectedHeader = Source.GetObjectIfExists("header");
			TSBJWValidationResult Result = this.ValidateParsed(Signature, UnprotectedHeader, Key, KeySet, ProtectedHeaders, UnprotectedHeaders);
			SBUtils.__Global.ReleaseArray(ref Signature);
			SBUtils.__Global.ReleaseString(ref FEncodedHeader);
			return Result;
		}

		/// <summary>
		/// Input containing '{' anywhere is parsed as JSON; otherwise it is treated as compact,
		/// whose base64url parts never contain that character.
		/// </summary>
		protected internal TSBJWValidationResult[] ValidateString(string Source, SBJWCrypto.TElJWKey Key, SBJWCrypto.TElJWKeySet Keys)
		{
			TSBJWValidationResult[] Result;
			if (SBStrUtils.__Global.StringIndexOf(Source, '{') >= 0)
			{
				SBJSON.TElJsonObject Headers = __Global.GetJSONObject(SBJSON.TElJsonEntity.Read(Source), true);
				try
				{
					Result = this.ValidateJSON(Headers, Key, Keys);
				}
				finally
				{
					object Temp = Headers;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Headers = (SBJSON.TElJsonObject)Temp;
				}
			}
			else
			  Result = this.ValidateCompact(Source, Key, Keys);
			return Result;
		}

		/// <summary>
		/// FAlgorithm starts as jwsalUnknown so Sign falls back to the header or the key;
		/// AcceptNotSigned starts false, so "none" tokens throw until it is enabled.
		/// </summary>
		public TElJWSignature() : base()
		{
			FAlgorithm = TSBJWSignAlgorithm.jwsalUnknown;
			FProtectedHeaders = new SBJSON.TElJsonArray();
			FUnprotectedHeaders = new SBJSON.TElJsonArray();
			FAcceptNotSigned = false;
		}

		/// <summary>
		/// Frees the two header arrays this object owns before the base class cleanup.
		/// </summary>
		public override void Destroy()
		{
			object Temp = FProtectedHeaders;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FProtectedHeaders = (SBJSON.TElJsonArray)Temp;
			Temp = FUnprotectedHeaders;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FUnprotectedHeaders = (SBJSON.TElJsonArray)Temp;
			base.Destroy();
		}

		/// <summary> Signs JSON Web Signature with one key </summary>
		/// <param name="Key"> Key to use for signing</param>
		public string SignToCompact(SBJWCrypto.TElJWKey Key)
		{
			// Compact output carries only the protected header, so no unprotected header is
			// passed.
			this.Sign(FProtectedHeader, null, Key);
			string Result;
			// Detached output leaves the middle part empty, as in "H..S", which ValidateCompact
			// later reads as detached.
			if (this.FDetachedContent)
			  Result = FEncodedHeader + ".." + FEncodedSignature;
			else
			  Result = FEncodedHeader + "." + FEncodedPayload + "." + FEncodedSignature;
			SBUtils.__Global.ReleaseString(ref FEncodedHeader);
			SBUtils.__Global.ReleaseString(ref FEncodedPayload);
			SBUtils.__Global.ReleaseString(ref FEncodedSignature);
			return Result;
		}

		/// <summary> Signs JSON Web Signature with one key </summary>
		/// <param name="Key"> Key to use for signing </param>
		public SBJSON.TElJsonObject SignToJSON(SBJWCrypto.TElJWKey Key)
		{
			SBJSON.TElJsonObject Result = new SBJSON.TElJsonObject();
			try
			{
				// Sign receives this separate object rather than FUnprotectedHeader itself, and
				// the object is freed in the finally block.
				SBJSON.TElJsonObject UnprotectedHeader = new SBJSON.TElJsonObject();
				try
				{
					UnprotectedHeader.Assign(FUnprotectedHeader);
					this.Sign(FProtectedHeader, UnprotectedHeader, Key);
					// Empty members are left out, so an unsigned token has no "signature" and an
					// empty protected header gives no "protected".
					if (!FDetachedContent)
					  Result.SetStringValue("payload", FEncodedPayload);

					if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader))
					  Result.SetStringValue("protected", FEncodedHeader);

					if (UnprotectedHeader.Count > 0)
					  Result.SetObject("header", UnprotectedHeader);

					if (!SBStrUtils.__Global.StringIsEmpty(FEncodedSignature))
					  Result.SetStringValue("signature", FEncodedSignature);
				}
				finally
				{
					object Temp = UnprotectedHeader;
					SBUtils.__Global.FreeAndNil(ref Temp);
					UnprotectedHeader = (SBJSON.TElJsonObject)Temp;
				}
			}
			catch (Exception)
			{
				// On failure the partly built result is freed and the exception rethrown; the
				// encoded strings are released only on the success path.
				object Temp = Result;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Result = (SBJSON.TElJsonObject)Temp;
				throw;
			}
			SBUtils.__Global.ReleaseString(ref FEncodedHeader);
			SBUtils.__Global.ReleaseString(ref FEncodedPayload);
			SBUtils.__Global.ReleaseString(ref FEncodedSignature);
			return Result;
		}

		/// <summary> Creates JSON Web Signature with multiple signatures </summary>
		/// <param name="KeySet"> Key set (array of keys) to use for signing</param>
		public SBJSON.TElJsonObject SignToJSON(SBJWCrypto.TElJWKeySet KeySet)
		{
			if (KeySet.Count == 0)
			  throw new SBJWCrypto.EElJWCryptoError("Cannot perform the operation with empty key set");

			SBJSON.TElJsonObject Result = new SBJSON.TElJsonObject();
			try
			{
				if (!this.FDetachedContent)
				{
					this.FEncodedPayload = __Global.Base64UrlEncodeBytes(FData);
					Result.SetStringValue("payload", FEncodedPayload);
				}
				SBJSON.TElJsonArray Signatures = new SBJSON.TElJsonArray();
				try
				{
					{
						int stop280 = (KeySet.Count - 1);
						if (stop280 >= 0) {
							for (int i = 0; i <= stop280; i++) {
								SBJSON.TElJsonObject UnprotectedHeader = new SBJSON.TElJsonObject();
								try
								{
									SBJSON.TElJsonObject ProtectedHeader;
									// Entry i of FProtectedHeaders is used for key i when present,
									// otherwise FProtectedHeader. With three keys and one array
									// entry, keys 1 and 2 both use FProtectedHeader. The
									// unprotected header follows the same rule.
									if (i < FProtectedHeaders.Length)
									  ProtectedHeader = FProtectedHeaders.GetObjectIfExists(i);
									else
									  ProtectedHeader = null;
									if (ProtectedHeader == null)
									  ProtectedHeader = FProtectedHeader;
									SBJSON.TElJsonObject CurUnprotectedHeader;
									if (i < FUnprotectedHeaders.Length)
									  CurUnprotectedHeader = FUnprotectedHeaders.GetObjectIfExists(i);
									else
									  CurUnprotectedHeader = null;
									if (CurUnprotectedHeader == null)
									  CurUnprotectedHeader = FUnprotectedHeader;
									UnprotectedHeader.Assign(CurUnprotectedHeader);
									// Sign also rewrites FEncodedPayload from FData, giving the
									// same value for every key.
									this.Sign(ProtectedHeader, UnprotectedHeader, KeySet.GetKey(i));
									SBJSON.TElJsonObject Signature = new SBJSON.TElJsonObject();
									try
									{								
										if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader))
										  Signature.SetStringValue("protected", FEncodedHeader);
										if (UnprotectedHeader.Count > 0)
										  Signature.SetObject("header", UnprotectedHeader);
										if (!SBStrUtils.__Global.StringIsEmpty(FEncodedSignature))
										  Signature.SetStringValue("signature", FEncodedSignature);
										Signatures.Append(Signature);
									}
									catch (Exception)
									{
										object Temp = Signature;
										SBUtils.__Global.FreeAndNil(ref Temp);
										Signature = (SBJSON.TElJsonObject)Temp;
										throw;
									}
								}
								finally
								{
									object Temp = UnprotectedHeader;
									SBUtils.__Global.FreeAndNil(ref Temp);
									UnprotectedHeader = (SBJSON.TElJsonObject)Temp;
								}
								// Per-signature strings are released before the next key, so each
								// entry starts empty.
								SBUtils.__Global.ReleaseString(ref FEncodedHeader);
								SBUtils.__Global.ReleaseString(ref FEncodedSignature);
							}
						}
					}
					Result.SetArray("signatures", Signatures);
				}
				finally
				{
					object Temp = Signatures;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Signatures = (SBJSON.TElJsonArray)Temp;
				}
				SBUtils.__Global.ReleaseString(ref FEncodedPayload);
			}
			catch (Exception)
			{
				object Temp = Result;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Result = (SBJSON.TElJsonObject)Temp;
				throw;
			}
			return Result;
		}

		/// <summary> Signs JSON Web Signature with one key </summary>
		/// <param name="Key"> Key to use for signing</param>
		public string SignToJSONString(SBJWCrypto.TElJWKey Key)
		{
			// Builds the object, returns its text, and frees the object even when GetText throws.
			SBJSON.TElJsonObject JSON = this.SignToJSON(Key);
			try
			{
				return JSON.GetText();
			}
			finally
			{
				object Temp = JSON;
				SBUtils.__Global.FreeAndNil(ref Temp);
				JSON = (SBJSON.TElJsonObject)Temp;
			}
		}

		/// <summary>
		/// Key-set counterpart of SignToJSONString; an empty set throws from SignToJSON(KeySet).
		/// </summary>
		public string SignToJSONString(SBJWCrypto.TElJWKeySet KeySet)
		{
			SBJSON.TElJsonObject JSON = this.SignToJSON(KeySet);
			try
			{
				return JSON.GetText();
			}
			finally
			{
				object Temp = JSON;
				SBUtils.__Global.FreeAndNil(ref Temp);
				JSON = (SBJSON.TElJsonObject)Temp;
			}
		}

		/// <summary> Verifies JSON Web Signature </summary>
		/// <param name="Source"> Signed JSON Web Signature </param>
		/// <param name="Key"> Key to use for verification</param>
		public bool Validate(string Source, SBJWCrypto.TElJWKey Key)
		{
			// Results are kept in FResults for ValidationResults; the return value is true when
			// any signature passes under IsValidationSuccess.
			this.FResults = this.ValidateString(Source, Key, null);
			return this.IsValidationSuccess(FResults);
		}

		/// <summary> Verifies JSON Web Signature with one or multiple signatures </summary>
		/// <param name="Source"> Signed JSON Web Signature</param>
		/// <param name="KeySet"> Key set (array of keys) to use for verification</param>
		public bool Validate(string Source, SBJWCrypto.TElJWKeySet KeySet)
		{
			// A key set lets ValidateParsed try several keys for each signature.
			this.FResults = this.ValidateString(Source, null, KeySet);
			return this.IsValidationSuccess(FResults);
		}

		/// <summary> Verifies JSON Web Signature </summary>
		/// <param name="Source"> Signed JSON Web Signature</param>
		/// <param name="Key"> Key to use for verification</param>
		public bool Validate(SBJSON.TElJsonObject Source, SBJWCrypto.TElJWKey Key)
		{
			// Skips the '{' test and validates the parsed object directly.
			this.FResults = this.ValidateJSON(Source, Key, null);
			return this.IsValidationSuccess(FResults);
		}

		/// <summary> Verifies JSON Web Signature with one or multiple signatures </summary>
		/// <param name="Source"> Signed JSON Web Signature</param>
		/// <param name="KeySet"> Key set (array of keys) to use for verification</param>
		public bool Validate(SBJSON.TElJsonObject Source, SBJWCrypto.TElJWKeySet KeySet)
		{
			this.FResults = this.ValidateJSON(Source, null, KeySet);
			return this.IsValidationSuccess(FResults);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false)]
		public byte[] Payload
		{
			get
			{
				// Delegates to the base data storage, which Sign encodes and validation fills for
				// attached content.
				return this.GetData();
			}

			set
			{
				this.SetData(value);
			}
		}

		[Browsable( false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SBJSON.TElJsonObject PayloadAsJSON
		{
			get
			{
				return this.GetDataAsJSON();
			}

			set
			{
				this.SetDataAsJSON(value);
			}
		}

		[Browsable( false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PayloadAsString
		{
			get
			{
				return this.GetDataAsString();
			}

			set
			{
				this.SetDataAsString(value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false)]
		public SBJSON.TElJsonArray ProtectedHeaders
		{
			get
			{
				// Returns the live array, so changes to it affect later SignToJSON(KeySet) calls.
				return FProtectedHeaders;
			}

			set
			{
				this.SetProtectedHeaders(value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false)]
		public SBJSON.TElJsonArray UnprotectedHeaders
		{
			get
			{
				return FUnprotectedHeaders;
			}

			set
			{
				this.SetUnprotectedHeadersHeaders(value);
			}
		}

		[Browsable( false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TSBJWValidationResult[] ValidationResults
		{
			get
			{
				// Null before any Validate call; otherwise holds one entry per signature of the
				// last validated token.
				return this.FResults;
			}
		}

		[DefaultValue(TSBJWSignAlgorithm.jwsalUnknown)]
		public TSBJWSignAlgorithm Algorithm
		{
			get
			{
				// After validation it reports the parsed alg rather than the value set before.
				return FAlgorithm;
			}

			set
			{
				FAlgorithm = value;
			}
		}

		[DefaultValue(false)]
		public bool DetachedContent
		{
			get
			{
				// Read by the signing methods; validation also sets it from the token.
				return FDetachedContent;
			}

			set
			{
				FDetachedContent = value;
			}
		}

		[DefaultValue(false)]
		public bool AcceptNotSigned
		{
			get
			{
				return FAcceptNotSigned;
			}

			set
			{
				FAcceptNotSigned = value;
			}
		}
	}
}
