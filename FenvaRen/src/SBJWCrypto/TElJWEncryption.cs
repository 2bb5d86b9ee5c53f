/*
 * Encrypts the Plaintext bytes into JWE messages and decrypts such messages back into Plaintext,
 * in both the dot-separated compact form and the JSON form. Encryption runs EncryptInitHeaders,
 * EncryptGetAlgorithm, EncryptPrepareCEK, EncryptRecipient/EncryptCEK for each recipient, then
 * EncryptData. Decryption enters through DecryptString, DecryptCompact or DecryptJSON, then goes
 * through DecryptParsed, DecryptCEK and DecryptData. The steps pass their intermediate values
 * through instance fields: the FEncoded* base64url strings, the content key FCEK and the FActual*
 * algorithms. Each public call releases these fields when it finishes, so one instance can run
 * only one operation at a time. FDecryptExceptions decides whether decryption helpers rethrow
 * errors or turn them into TSBJWDecryptionResult codes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using SBCryptoProv;
using SBHashFunction;
using SBJSON;
using SBPKCS5;
using SBPublicKeyCrypto;
using SBStringList;
using SBSymmetricCrypto;
using SBZlib;
using static SBConstants.__Global;
using static SBEncoding.__Global;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBZlib.__Global;

namespace SBJWCrypto
{
	/// <summary>
	///  The <b>TElJWEncryption</b> class implements the JWE content encryption
	///  algorithms.
	/// </summary>
	[System.ComponentModel.ToolboxItem(true)]
	[ComVisible(true)]
	public class TElJWEncryption : TElJWCryptoBase
	{
		/// <summary>
		/// Settings read by the encryption path. FKeyAlgorithm left at jwkalUnknown means
		/// EncryptGetAlgorithm asks each key for its own algorithm.
		/// </summary>
		protected internal TSBJWEncAlgorithm FEncAlgorithm;
		protected internal TSBJWKeyAlgorithm FKeyAlgorithm;
		protected internal TSBJWCompression FCompression;
		/// <summary>
		/// Extra authenticated data. It is joined to the encoded header with a "." when the AAD is
		/// built, in both directions. Only the JSON paths pass it: EncryptToCompact and
		/// DecryptCompact use an empty array instead.
		/// </summary>
		protected internal byte[] FAddAuthData;
		/// <summary>
		/// Per-recipient header templates, indexed by position in the key set during
		/// EncryptToJSON(KeySet). After a JSON decryption that has "recipients", it is replaced by
		/// copies of each recipient's "header" object, or by an empty object where a recipient has
		/// none.
		/// </summary>
		protected internal TElJsonArray FPerRecipientHeaders;
		/// <summary>
		/// Party info bytes fed into the ECDH key derivation when encrypting. They are written to
		/// the "apu"/"apv" headers only when non-empty, so the receiver can rebuild the same
		/// derivation input.
		/// </summary>
		protected internal byte[] FECDH_PartyUInfo;
		protected internal byte[] FECDH_PartyVInfo;
		/// <summary>
		/// PBES2 settings used only when encrypting. The setters raise values below 1000 iterations
		/// or 8 salt bytes to those minimums. Decryption takes the count and salt from the message
		/// headers instead.
		/// </summary>
		protected internal int FPBES2_IterationCount;
		protected internal int FPBES2_SaltSize;
		/// <summary>
		/// True by default. TryDecrypt sets it to false for the length of one call, so helpers
		/// return failure codes instead of rethrowing, and restores it in a finally block.
		/// </summary>
		protected internal bool FDecryptExceptions;
		/// <summary>
		/// Written only by TryDecrypt. The plain Decrypt overloads discard their results, so after
		/// them Results still holds whatever an earlier TryDecrypt stored.
		/// </summary>
		protected internal TSBJWDecryptionResult[] FResults;
		/// <summary>
		/// Algorithms that actually applied to the last message. Decryption reads them from the
		/// headers. EncryptToJSON(KeySet) sets the key algorithm separately for each recipient, and
		/// JSON decryption resets it to jwkalUnknown when recipients used different algorithms.
		/// </summary>
		protected internal TSBJWEncAlgorithm FActualEncAlgorithm;
		protected internal TSBJWKeyAlgorithm FActualKeyAlgorithm;
		protected internal TSBJWCompression FActualCompression;
		/// <summary>
		/// Base64url parts of the message being processed, shared between steps as scratch state.
		/// Every public encrypt or decrypt path releases them before returning.
		/// </summary>
		protected internal string FEncodedAuthTag;
		protected internal string FEncodedCipherText;
		protected internal string FEncodedEncryptedKey;
		protected internal string FEncodedHeader;
		protected internal string FEncodedIV;
		/// <summary>
		/// Content encryption key. EncryptPrepareCEK or DecryptCEK sets it, and the data step then
		/// uses it. EncryptData releases it once the ciphertext exists, so a new CEK is produced
		/// for every message.
		/// </summary>
		protected internal byte[] FCEK;
		/// <summary>
		///  The <b>TElJWEncryption</b> class constructor.
		/// </summary>
		public TElJWEncryption() : base()
		{
			FEncAlgorithm = TSBJWEncAlgorithm.jwealA128CBC_HS256;
			FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalUnknown;
			FCompression = TSBJWCompression.jwcNone;
			FActualEncAlgorithm = TSBJWEncAlgorithm.jwealA128CBC_HS256;
			FActualKeyAlgorithm = TSBJWKeyAlgorithm.jwkalUnknown;
			FActualCompression = TSBJWCompression.jwcNone;
			FAddAuthData = EmptyArray();
			FPerRecipientHeaders = new TElJsonArray();
			// CheckHeaderParams validates this comma-separated list, and SetParamsList loads it
			// into FPerRecipientHeaderParamsList. Assigning the PerRecipientHeaderParams property
			// later goes through the same method.
			SetPerRecipientHeaderParams("alg,kid,epk,apu,apv,tag,iv,p2s,p2c");
			FECDH_PartyUInfo = EmptyArray();
			FECDH_PartyVInfo = EmptyArray();
			// The defaults already meet the minimums enforced by SetPBES2_IterationCount and
			// SetPBES2_SaltSize. The fields are set directly here, so the setters are not
			// involved.
			FPBES2_IterationCount = 4096;
			FPBES2_SaltSize = 16;
			FDecryptExceptions = true;
		}

		/// <summary>
		///  The <b>TElJWEncryption</b> class destructor.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArray(ref FAddAuthData);
			{
				// The library FreeAndNil takes an object reference. The array is therefore moved
				// through an object variable, and the nulled value is cast back into the field.
				object T4 = FPerRecipientHeaders;
				FreeAndNil(ref T4);
				FPerRecipientHeaders = (TElJsonArray)T4;
			}
			ReleaseString(ref FPerRecipientHeaderParams);
			ReleaseArray(ref FECDH_PartyUInfo);
			ReleaseArray(ref FECDH_PartyVInfo);
			base.Destroy();
		}

		/// <summary>
		///  Decrypts the specified input data in the JWE Compact Serialization and saves the result in the <see cref="Plaintext" /> property.
		/// </summary>
		/// <param name="Source">Input data in the JWE Compact Serialization.</param>
		/// <param name="Key">Key to use for decryption.</param>
		public void Decrypt(string Source, TElJWKey Key)
		{
			// DecryptString checks for '{', so this overload also accepts JSON text.
			// FDecryptExceptions is normally true here, so failures surface as exceptions and the
			// result array is dropped.
			TElJWEncryption self = this;
			self.DecryptString(Source, Key, null);
		}

		/// <summary>
		///  Decrypts the specified input data in the JWE Compact Serialization and saves the result in the <see cref="Plaintext" /> property.
		/// </summary>
		/// <param name="Source">Input data in the JWE Compact Serialization.</param>
		/// <param name="KeySet">Keys to use for decryption.</param>
		public void Decrypt(string Source, TElJWKeySet KeySet)
		{
			TElJWEncryption self = this;
			self.DecryptString(Source, null, KeySet);
		}

		/// <summary>
		///  Decrypts the specified input data in the JWE JSON Serialization and saves the result in the <see cref="Plaintext" /> property.
		/// </summary>
		/// <param name="Source">Input data in the JWE JSON Serialization.</param>
		/// <param name="Key">Key to use for decryption.</param>
		public void Decrypt(TElJsonObject Source, TElJWKey Key)
		{
			TElJWEncryption self = this;
			self.DecryptJSON(Source, Key, null);
		}

		/// <summary>
		///  Decrypts the specified input data in the JWE JSON Serialization and saves the result in the <see cref="Plaintext" /> property.
		/// </summary>
		/// <param name="Source">Input data in the JWE JSON Serialization.</param>
		/// <param name="KeySet">Keys to use for decryption.</param>
		public void Decrypt(TElJsonObject Source, TElJWKeySet KeySet)
		{
			TElJWEncryption self = this;
			self.DecryptJSON(Source, null, KeySet);
		}

		/// <summary>
		///  Encrypts the value of the <see cref="Plaintext" /> property to the JWE Compact Serialization.
		/// </summary>
		/// <param name="Key">Key to use for encryption.</param>
		/// <returns>The encrypted data in the JWE Compact Serialization.</returns>
		public string EncryptToCompact(TElJWKey Key)
		{
			// Builds a single-recipient message and joins the five parts. The AAD is always empty
			// here, because the compact form has nowhere to carry it.
			TElJWEncryption self = this;
			TElJsonObject protectedHeader = new TElJsonObject();
			try
			{
				TElJsonObject unprotectedHeader = new TElJsonObject();
				try
				{
					self.EncryptSingleRecipient(protectedHeader, unprotectedHeader, EmptyArray(), Key);
					// For jwkalDirect and jwkalECDH_ES, EncryptCEK leaves FEncodedEncryptedKey
					// empty, so the second part is blank and the output contains two adjacent
					// dots. DecryptCompact keeps empty tokens so it can read this back.
					var result = FEncodedHeader + "." + FEncodedEncryptedKey + "." + FEncodedIV + "." + FEncodedCipherText + "." + FEncodedAuthTag;
					// Clears the per-message scratch fields before returning, so a later
					// decryption on the same instance starts from clean state.
					ReleaseString(ref FEncodedAuthTag);
					ReleaseString(ref FEncodedCipherText);
					ReleaseString(ref FEncodedEncryptedKey);
					ReleaseString(ref FEncodedHeader);
					ReleaseString(ref FEncodedIV);
					ReleaseArray(ref FCEK);
					return result;
				}
				finally
				{
					FreeAndNil(ref unprotectedHeader);
				}
			}
			finally
			{
				FreeAndNil(ref protectedHeader);
			}
		}

		/// <summary>
		///  Encrypts the value of the <see cref="Plaintext" /> property to the JWE Compact Serialization, using the specified password as a key source.
		/// </summary>
		/// <param name="Password">Password to use for encryption.</param>
		/// <returns>The encrypted data in the JWE Compact Serialization.</returns>
		public string EncryptToCompact(string Password)
		{
			TElJWEncryption self = this;
			// CreatePasswordKey in the base class wraps the password in a key object. The key is
			// freed once the compact string has been built, whether or not encryption succeeded.
			TElJWKey password = self.CreatePasswordKey(Password);
			try
			{
				return self.EncryptToCompact(password);
			}
			finally
			{
				FreeAndNil(ref password);
			}
		}

		/// <summary>
		///  Encrypts the value of the <see cref="Plaintext" /> property to the JWE JSON Serialization.
		/// </summary>
		/// <param name="Key">Key to use for encryption.</param>
		/// <returns>The encrypted data in the JWE JSON Serialization.</returns>
		public TElJsonObject EncryptToJSON(TElJWKey Key)
		{
			// The caller owns the returned object. The catch block frees it only when an exception
			// occurs, and then rethrows.
			TElJWEncryption self = this;
			TElJsonObject result = new TElJsonObject();
			try
			{
				TElJsonObject protectedHeader = new TElJsonObject();
				try
				{
					TElJsonObject unprotectedHeader = new TElJsonObject();
					try
					{
						// Unlike the compact path, this passes FAddAuthData. When it is non-empty,
						// EncryptData includes it in the authenticated data and the "aad" member
						// below carries it to the receiver.
						self.EncryptSingleRecipient(protectedHeader, unprotectedHeader, FAddAuthData, Key);
						// The JSON form leaves out optional members that would be empty, such as
						// "protected", "unprotected", "encrypted_key" and "aad". DecryptJSON
						// treats each of these as optional when it reads them back.
						if (!StringIsEmpty(FEncodedHeader))
							result.SetStringValue("protected", FEncodedHeader);
						
						if (unprotectedHeader.Count > 0)
							result.SetObject("unprotected", unprotectedHeader);
						
						if (!StringIsEmpty(FEncodedEncryptedKey))
							result.SetStringValue("encrypted_key", FEncodedEncryptedKey);
						
						if (GetLength(FAddAuthData) > 0)
							result.SetStringValue("aad", Base64ToBase64Url(Base64EncodeArray(FAddAuthData, true)));
						
						if (!StringIsEmpty(FEncodedIV))
							result.SetStringValue("iv", FEncodedIV);
						
						result.SetStringValue("ciphertext", FEncodedCipherText);
						if (!StringIsEmpty(FEncodedIV))
							result.SetStringValue("tag", FEncodedAuthTag);
						
						ReleaseString(ref FEncodedAuthTag);
						ReleaseString(ref FEncodedCipherText);
						ReleaseString(ref FEncodedEncryptedKey);
						ReleaseString(ref FEncodedHeader);
						ReleaseString(ref FEncodedIV);
						ReleaseArray(ref FCEK);
					}
					finally
					{
						FreeAndNil(ref unprotectedHeader);
					}
				}
				finally
				{
					FreeAndNil(ref protectedHeader);
				}
				return result;
			}
			catch (System.Exception)
			{
				FreeAndNil(ref result);
				throw;
			}
		}

		/// <summary>
		///  Encrypts the value of the <see cref="Plaintext" /> property to the JWE JSON Serialization, using recipient-specific headers stored in the <see cref="PerRecipientHeaders" /> property, if the values are not <c>null</c>.
		/// </summary>
		/// <param name="KeySet">Keys to use for encryption.</param>
		/// <returns>The encrypted data in the JWE JSON Serialization.</returns>
		public TElJsonObject EncryptToJSON(TElJWKeySet KeySet)
		{
			TElJWEncryption self = this;
			// An empty algorithm array means no explicit algorithm applies to any key. Every
			// recipient's algorithm then comes from EncryptGetAlgorithm, that is, from the
			// KeyAlgorithm property or from the key itself.
			TSBJWKeyAlgorithm[] keyAlgorithms = new TSBJWKeyAlgorithm[0];
			return self.EncryptToJSON(KeySet, keyAlgorithms);
		}

		/// <summary>
		///  Encrypts the value of the <see cref="Plaintext" /> property to the JWE JSON Serialization, using the <see cref="KeyAlgorithm" /> property value or algorithms specified in the <paramref name="KeyAlgorithms" /> parameter.
		/// </summary>
		/// <param name="KeySet">Keys to use for encryption.</param>
		/// <param name="KeyAlgorithms">Algorithms to use with the respective keys.</param>
		/// <returns>The encrypted data in the JWE JSON Serialization.</returns>
		public TElJsonObject EncryptToJSON(TElJWKeySet KeySet, TSBJWKeyAlgorithm[] KeyAlgorithms)
		{
			// Encrypts one CEK for every key in KeySet and one shared ciphertext. Each recipient
			// gets its own "encrypted_key" and "header" entry in the "recipients" array.
			TElJWEncryption self = this;
			TElJsonObject result = new TElJsonObject();
			try
			{
				TElJsonArray recipients = new TElJsonArray();
				try
				{
					TElJsonObject protectedHeader = new TElJsonObject();
					try
					{
						TElJsonObject unprotectedHeader = new TElJsonObject();
						try
						{
							// Rejects empty plaintext before any recipient work, and copies the
							// configured headers into the working headers.
							self.EncryptInitHeaders(protectedHeader, unprotectedHeader);
							// If KeySet is empty, no CEK is ever prepared. The EncryptData call
							// below then fails the CEK length check with "Invalid key
							// information".
							for (int i = 0; i < KeySet.Count; i++)
							{
								TElJsonObject recipient = new TElJsonObject();
								TElJsonObject perRecipientHeader = new TElJsonObject();
								try
								{
									// Template i, if present and non-null, seeds this recipient's
									// header. Recipients beyond the end of the template list start
									// with an empty header.
									if (i < FPerRecipientHeaders.Length)
									{
										TElJsonObject perRecipientTemplate = FPerRecipientHeaders.GetObjectIfExists(i);
										if (perRecipientTemplate != null)
											perRecipientHeader.Assign(perRecipientTemplate);
										
									}
									
									var key = KeySet.GetKey(i);
									// KeyAlgorithms is matched by index. For example, with one
									// algorithm and three keys, key 0 uses the given algorithm and
									// keys 1 and 2 fall back to EncryptGetAlgorithm.
									if (i < GetLength(KeyAlgorithms))
										FActualKeyAlgorithm = KeyAlgorithms[i];
									else
										FActualKeyAlgorithm = self.EncryptGetAlgorithm(key);
									
									self.SetStringValueInHeaders(protectedHeader, unprotectedHeader, perRecipientHeader, "alg", __Global.SKeyAlgorithmValues[(int)FActualKeyAlgorithm]);
									// Only the first recipient prepares the CEK and may write into
									// the shared protected and unprotected headers, for example
									// "epk" for ECDH-ES. Later recipients pass null shared
									// headers, so their values go only into their own header, and
									// they wrap the same FCEK.
									if (i == 0)
									{
										self.EncryptPrepareCEK(key, protectedHeader, unprotectedHeader, perRecipientHeader);
										self.EncryptRecipient(key, protectedHeader, unprotectedHeader, perRecipientHeader);
									}
									else
										self.EncryptRecipient(key, null, null, perRecipientHeader);
									
									if (!StringIsEmpty(FEncodedEncryptedKey))
										recipient.SetStringValue("encrypted_key", FEncodedEncryptedKey);
									
									if (perRecipientHeader.Count > 0)
										recipient.SetObject("header", perRecipientHeader);
									
									// Cleared after each recipient so that a following recipient
									// whose algorithm produces no wrapped key does not repeat this
									// one's value.
									ReleaseString(ref FEncodedEncryptedKey);
								}
								finally
								{
									FreeAndNil(ref perRecipientHeader);
								}
								recipients.Append(recipient);
							}
							
							result.SetArray("recipients", recipients);
							// Must come after the loop. The protected header is serialized and
							// used as AAD inside EncryptData, so every value the first recipient
							// added has to be in place first. EncryptData also releases FCEK,
							// which the recipients need.
							self.EncryptData(FAddAuthData, protectedHeader, unprotectedHeader);
							if (!StringIsEmpty(FEncodedHeader))
								result.SetStringValue("protected", FEncodedHeader);
							
							if (unprotectedHeader.Count > 0)
								result.SetObject("unprotected", unprotectedHeader);
							
							if (GetLength(FAddAuthData) > 0)
								result.SetStringValue("aad", Base64ToBase64Url(Base64EncodeArray(FAddAuthData, true)));
							
							if (!StringIsEmpty(FEncodedIV))
								result.SetStringValue("iv", FEncodedIV);
							
							result.SetStringValue("ciphertext", FEncodedCipherText);
							if (!StringIsEmpty(FEncodedAuthTag))
								result.SetStringValue("tag", FEncodedAuthTag);
							
							ReleaseString(ref FEncodedAuthTag);
							ReleaseString(ref FEncodedCipherText);
							ReleaseString(ref FEncodedHeader);
							ReleaseString(ref FEncodedIV);
							ReleaseArray(ref FCEK);
						}
						finally
						{
							FreeAndNil(ref unprotectedHeader);
						}
					}
					finally
					{
						FreeAndNil(ref protectedHeader);
					}
				}
				finally
				{
					FreeAndNil(ref recipients);
				}
				return result;
			}
			catch (System.Exception)
			{
				FreeAndNil(ref result);
				throw;
			}
		}
		
		/// <summary>
		/// Same as Decrypt, but failures become codes in FResults instead of exceptions. Returns
		/// true when at least one entry is jwdrSuccess.
		/// </summary>
		public bool TryDecrypt(string Source, TElJWKey Key)
		{
			TElJWEncryption self = this;
			FDecryptExceptions = false;
			try
			{
				FResults = self.DecryptString(Source, Key, null);
				return self.IsDecryptionSuccess(FResults);
			}
			finally
			{
				FDecryptExceptions = true;
			}
		}
		
		public bool TryDecrypt(string Source, TElJWKeySet KeySet)
		{
			TElJWEncryption self = this;
			FDecryptExceptions = false;
			try
			{
				FResults = self.DecryptString(Source, null, KeySet);
				return self.IsDecryptionSuccess(FResults);
			}
			finally
			{
				FDecryptExceptions = true;
			}
		}
		
		public bool TryDecrypt(TElJsonObject Source, TElJWKey Key)
		{
			TElJWEncryption self = this;
			FDecryptExceptions = false;
			try
			{
				FResults = self.DecryptJSON(Source, Key, null);
				return self.IsDecryptionSuccess(FResults);
			}
			finally
			{
				FDecryptExceptions = true;
			}
		}
		
		public bool TryDecrypt(TElJsonObject Source, TElJWKeySet KeySet)
		{
			TElJWEncryption self = this;
			FDecryptExceptions = false;
			try
			{
				FResults = self.DecryptJSON(Source, null, KeySet);
				return self.IsDecryptionSuccess(FResults);
			}
			finally
			{
				FDecryptExceptions = true;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TSBJWCompression ActualCompression
		{
			get { return FActualCompression; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TSBJWEncAlgorithm ActualEncAlgorithm
		{
			get { return FActualEncAlgorithm; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TSBJWKeyAlgorithm ActualKeyAlgorithm
		{
			get { return FActualKeyAlgorithm; }
		}

		/// <summary>
		/// The getter and setter expose the field directly, so the array is not copied. Changing
		/// the returned array changes the AAD of the next JSON operation.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] AddAuthData
		{
			get { return FAddAuthData; }
			set { FAddAuthData = value; }
		}

		/// <summary>
		/// Parses the stored bytes as JSON on every read. The setter stores the object's written
		/// text as bytes.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TElJsonObject AddAuthDataAsJSON
		{
			get { return GetAddAuthDataAsJSON(); }
			set { SetAddAuthDataAsJSON(value); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AddAuthDataAsString
		{
			get { return GetAddAuthDataAsString(); }
			set { SetAddAuthDataAsString(value); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] ECDH_PartyUInfo
		{
			get { return FECDH_PartyUInfo; }
			set { FECDH_PartyUInfo = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ECDH_PartyUInfoAsString
		{
			get { return GetECDH_PartyUInfoAsString(); }
			set { SetECDH_PartyUInfoAsString(value); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] ECDH_PartyVInfo
		{
			get { return FECDH_PartyVInfo; }
			set { FECDH_PartyVInfo = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ECDH_PartyVInfoAsString
		{
			get { return GetECDH_PartyVInfoAsString(); }
			set { SetECDH_PartyVInfoAsString(value); }
		}

		/// <summary>
		/// Values below 1000 are stored as 1000, so reading the property back can return a value
		/// different from the one assigned.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PBES2_IterationCount
		{
			get { return FPBES2_IterationCount; }
			set { SetPBES2_IterationCount(value); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PBES2_SaltSize
		{
			get { return FPBES2_SaltSize; }
			set { SetPBES2_SaltSize(value); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TElJsonArray PerRecipientHeaders
		{
			// The setter copies the given array's contents into the existing FPerRecipientHeaders
			// instance. The getter therefore keeps returning the same object.
			get { return FPerRecipientHeaders; }
			set { SetPerRecipientHeaders(value); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PerRecipientHeaderParams
		{
			get { return FPerRecipientHeaderParams; }
			set { SetPerRecipientHeaderParams(value); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] Plaintext
		{
			get { return GetData(); }
			set { SetData(value); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TElJsonObject PlaintextAsJSON
		{
			get { return GetDataAsJSON(); }
			set { SetDataAsJSON(value); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PlaintextAsString
		{
			get { return GetDataAsString(); }
			set { SetDataAsString(value); }
		}

		/// <summary>
		/// Filled only by TryDecrypt. Holds one entry for compact input, or one entry per element
		/// of "recipients" for JSON input.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TSBJWDecryptionResult[] Results
		{
			get { return FResults; }
		}

		[DefaultValue(TSBJWCompression.jwcNone)]
		public TSBJWCompression Compression
		{
			get { return FCompression; }
			set { FCompression = value; }
		}

		[DefaultValue(TSBJWEncAlgorithm.jwealA128CBC_HS256)]
		public TSBJWEncAlgorithm EncAlgorithm
		{
			get { return FEncAlgorithm; }
			set { FEncAlgorithm = value; }
		}

		[DefaultValue(TSBJWKeyAlgorithm.jwkalUnknown)]
		public TSBJWKeyAlgorithm KeyAlgorithm
		{
			get { return FKeyAlgorithm; }
			set { FKeyAlgorithm = value; }
		}

		/// <summary>
		/// Appends the 16-byte tag to the ciphertext, because DecryptAEAD reads the tag from the
		/// end of its input. EncryptAES_GCM splits its output the same way.
		/// </summary>
		protected internal bool DecryptAES_GCM(int AlgID, byte[] Ciphertext, byte[] CEK, byte[] IV, byte[] AD, byte[] AuthTag, ref byte[] Content)
		{
			TElJWEncryption self = this;
			bool result = false;
			int tagSize = 16;
			int outSize = GetLength(Ciphertext);
			SetLength(ref Ciphertext, outSize + tagSize);
			SBMove(AuthTag, 0, Ciphertext, outSize, tagSize);
			TElAESSymmetricCrypto aesProcessor = new TElAESSymmetricCrypto(AlgID, TSBSymmetricCryptoMode.cmGCM, self.GetCPM(), null);
			try
			{
				aesProcessor.Padding = TSBSymmetricCipherPadding.cpNone;
				aesProcessor.TagSize = tagSize;
				TElSymmetricKeyMaterial symmetricMaterial = new TElSymmetricKeyMaterial(self.GetCPM());
				try
				{
					symmetricMaterial.Key = CEK;
					aesProcessor.KeyMaterial = symmetricMaterial;
					aesProcessor.Nonce = IV;
					outSize = 0;
					SetLength(ref Content, 0);
					// The first call, made with an empty buffer, only reports the needed size in
					// outSize. The buffer is then sized and the call is repeated.
					aesProcessor.DecryptAEAD(AD, 0, GetLength(AD), Ciphertext, 0, GetLength(Ciphertext), ref Content, 0, ref outSize);
					if (outSize > 0)
					{
						SetLength(ref Content, outSize);
						aesProcessor.DecryptAEAD(AD, 0, GetLength(AD), Ciphertext, 0, GetLength(Ciphertext), ref Content, 0, ref outSize);
					}
					
					// A zero-length result counts as failure, including empty plaintext.
					// Encryption refuses empty plaintext, so normal messages never produce it.
					if (outSize > 0)
					{
						result = true;
						SetLength(ref Content, outSize);
					}
					
				}
				finally
				{
					FreeAndNil(ref symmetricMaterial);
				}
			}
			finally
			{
				FreeAndNil(ref aesProcessor);
			}
			return result;
		}

		/// <summary>
		/// Recovers FCEK for the current recipient according to FActualKeyAlgorithm. Then it checks
		/// that the key size matches the content algorithm.
		/// </summary>
		protected internal TSBJWDecryptionResult DecryptCEK(TElJWKey Key, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			TSBJWDecryptionResult result = TSBJWDecryptionResult.jwdrSuccess;
			byte[] encryptedKey = Base64DecodeArray(Base64UrlToBase64(FEncodedEncryptedKey));
			try
			{
				// The expected CEK size in bytes. For example, a table entry of 256 bits gives 32.
				int cekDerivedSize = __Global.EncAlgBits[(int)(FActualEncAlgorithm)] / 8;
				switch (FActualKeyAlgorithm)
				{
					case TSBJWKeyAlgorithm.jwkalDirect:
						// Direct mode uses the shared key itself as the CEK. A wrong key size is
						// caught only by the length check below.
						FCEK = Key.KeyValue;
						break;
					case TSBJWKeyAlgorithm.jwkalRSA1_5:
					case TSBJWKeyAlgorithm.jwkalRSA_OAEP:
					case TSBJWKeyAlgorithm.jwkalRSA_OAEP_256:
						result = self.DecryptCEK_RSA(Key, encryptedKey);
						break;
					case TSBJWKeyAlgorithm.jwkalA128KW:
					case TSBJWKeyAlgorithm.jwkalA192KW:
					case TSBJWKeyAlgorithm.jwkalA256KW:
						result = self.DecryptCEK_AES(Key.KeyValue, encryptedKey);
						break;
					case TSBJWKeyAlgorithm.jwkalECDH_ES:
						// Plain ECDH-ES derives the CEK directly, at the content algorithm's size.
						// It ignores encryptedKey, which is empty in this mode.
						result = self.DecryptDeriveECDHKey(Key, cekDerivedSize, ProtectedHeader, UnprotectedHeader, PerRecipientHeader, ref FCEK);
						break;
					case TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW:
					case TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW:
					case TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW:
						result = self.DecryptCEK_ECDH(Key, encryptedKey, ProtectedHeader, UnprotectedHeader, PerRecipientHeader);
						break;
					case TSBJWKeyAlgorithm.jwkalA128GCMKW:
					case TSBJWKeyAlgorithm.jwkalA192GCMKW:
					case TSBJWKeyAlgorithm.jwkalA256GCMKW:
						result = self.DecryptCEK_AES_GCM(Key.KeyValue, encryptedKey, ProtectedHeader, UnprotectedHeader, PerRecipientHeader);
						break;
					case TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW:
					case TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW:
					case TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW:
						result = self.DecryptCEK_PBES2(Key.KeyValue, encryptedKey, ProtectedHeader, UnprotectedHeader, PerRecipientHeader);
						break;
				}
				
				// Turns a successful unwrap into jwdrFailure when the CEK size is wrong. For
				// example, a 16-byte direct key fails where 32 bytes are expected, so the data
				// step never slices a short key.
				if ((self.IsDecryptionSuccess(result)) && ((int)(cekDerivedSize) != GetLength(FCEK)))
					result = TSBJWDecryptionResult.jwdrFailure;
				
			}
			finally
			{
				ReleaseArray(ref encryptedKey);
			}
			return result;
		}

		protected internal TSBJWDecryptionResult DecryptCEK_AES(byte[] Key, byte[] EncryptedKey)
		{
			TSBJWDecryptionResult result = TSBJWDecryptionResult.jwdrSuccess;
			int algID;
			// The ECDH-ES key-wrap variants share this method with the plain AES key-wrap
			// algorithms. Anything that is not a 128 or 192 variant falls through to AES-256.
			if ((FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalA128KW) || (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW))
				algID = SB_ALGORITHM_CNT_AES128;
			else if ((FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalA192KW) || (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW))
				algID = SB_ALGORITHM_CNT_AES192;
			else
				algID = SB_ALGORITHM_CNT_AES256;
			
			try
			{
				// An unwrap failure throws here. The catch turns it into jwdrFailure when
				// exceptions are disabled.
				FCEK = TElAESSymmetricCrypto.KeyWrapDecrypt(algID, EncryptedKey, Key, TElAESSymmetricCrypto.MetaClass.Instance.GetDefaultKeyWrapIV());
			}
			catch (System.Exception)
			{
				if (FDecryptExceptions)
					throw;
				
				result = TSBJWDecryptionResult.jwdrFailure;
			}
			return result;
		}

		/// <summary>
		/// Unwraps a CEK that was encrypted with AES-GCM. The "iv" and "tag" header values
		/// EncryptCEK_AES_GCM wrote are the nonce and the tag, and the additional data is empty.
		/// </summary>
		protected internal TSBJWDecryptionResult DecryptCEK_AES_GCM(byte[] Key, byte[] EncryptedKey, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			byte[] initVector = null;
			byte[] authTag = null;
			TSBJWDecryptionResult result = TSBJWDecryptionResult.jwdrSuccess;
			int cipherAlgID;
			if (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalA128GCMKW)
				cipherAlgID = SB_ALGORITHM_CNT_AES128;
			else if (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalA192GCMKW)
				cipherAlgID = SB_ALGORITHM_CNT_AES192;
			else
				cipherAlgID = SB_ALGORITHM_CNT_AES256;
			
			try
			{
				// Errors from reading or decoding the headers become jwdrInvalidInput. Errors from
				// the GCM step further down become jwdrFailure.
				authTag = Base64DecodeArray(Base64UrlToBase64(self.GetStringValueFromHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, FDecryptExceptions, "tag", EmptyString)));
				initVector = Base64DecodeArray(Base64UrlToBase64(self.GetStringValueFromHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, FDecryptExceptions, "iv", EmptyString)));
			}
			catch (System.Exception)
			{
				if (FDecryptExceptions)
					throw;
				
				result = TSBJWDecryptionResult.jwdrInvalidInput;
			}
			if (self.IsDecryptionSuccess(result))
			{
				try
				{
					if (!self.DecryptAES_GCM(cipherAlgID, EncryptedKey, Key, initVector, EmptyArray(), authTag, ref FCEK))
						result = TSBJWDecryptionResult.jwdrFailure;
					
				}
				catch (System.Exception)
				{
					if (FDecryptExceptions)
						throw;
					
					result = TSBJWDecryptionResult.jwdrFailure;
				}
			}
			
			ReleaseArray(ref authTag);
			ReleaseArray(ref initVector);
			return result;
		}

		protected internal TSBJWDecryptionResult DecryptCEK_ECDH(TElJWKey Key, byte[] EncryptedKey, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			byte[] derivedKey = null;
			int keysize;
			// Wrap key sizes in bytes: 16 for A128KW, 24 for A192KW, 32 otherwise. DecryptCEK_AES
			// picks its wrap cipher from the same FActualKeyAlgorithm, so the derived key always
			// fits it.
			if (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW)
				keysize = 16;
			else if (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW)
				keysize = 24;
			else
				keysize = 32;
			
			TSBJWDecryptionResult result = self.DecryptDeriveECDHKey(Key, keysize, ProtectedHeader, UnprotectedHeader, PerRecipientHeader, ref derivedKey);
			if (self.IsDecryptionSuccess(result))
				result = self.DecryptCEK_AES(derivedKey, EncryptedKey);
			
			ReleaseArray(ref derivedKey);
			return result;
		}

		protected internal TSBJWDecryptionResult DecryptCEK_PBES2(byte[] Key, byte[] EncryptedKey, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			byte[] derivedKey = null;
			int wrapAlgID = 0;
			TSBJWDecryptionResult result = TSBJWDecryptionResult.jwdrSuccess;
			// Salt and count come from the "p2s" and "p2c" headers that EncryptCEK_PBES2 wrote.
			byte[] salt = Base64DecodeArray(Base64UrlToBase64(self.GetStringValueFromHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, FDecryptExceptions, "p2s", EmptyString)));
			int iterationCount = self.GetIntValueFromHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, FDecryptExceptions, "p2c", -1);
			// A missing or empty salt, or a count that is absent (default -1) or not positive,
			// gives jwdrInvalidInput without any key derivation. The 1000 minimum applied by the
			// setter is not enforced on received counts.
			if ((GetLength(salt) == 0) || (iterationCount <= 0))
				result = TSBJWDecryptionResult.jwdrInvalidInput;
			else
			{
				try
				{
					derivedKey = self.DerivePBES2Key(Key, salt, iterationCount, ref wrapAlgID);
					// The wrap cipher size chosen by DerivePBES2Key matches the derived key
					// length, for example AES-128 with a 128-bit key.
					FCEK = TElAESSymmetricCrypto.KeyWrapDecrypt(wrapAlgID, EncryptedKey, derivedKey, TElAESSymmetricCrypto.MetaClass.Instance.GetDefaultKeyWrapIV());
				}
				catch (System.Exception)
				{
					if (FDecryptExceptions)
						throw;
					
					result = TSBJWDecryptionResult.jwdrFailure;
				}
			}
			
			ReleaseArray(ref derivedKey);
			ReleaseArray(ref salt);
			return result;
		}

		protected internal TSBJWDecryptionResult DecryptCEK_RSA(TElJWKey Key, byte[] EncryptedKey)
		{
			TElJWEncryption self = this;
			TElRSAKeyMaterial rsaKey = new TElRSAKeyMaterial(self.GetCPM(), null);
			try
			{
				Key.SaveToKeyMaterial(rsaKey, false);
				TElRSAPublicKeyCrypto rsaCrypto = new TElRSAPublicKeyCrypto(self.GetCPM(), null);
				try
				{
					// SetupRSA picks PKCS#1 or OAEP from the key algorithm. Its MGF and salt
					// settings are copied onto the key material so both objects agree.
					SetupRSA(rsaCrypto, FActualKeyAlgorithm);
					rsaKey.MGFAlgorithm = rsaCrypto.MGFAlgorithm;
					rsaKey.SaltSize = rsaCrypto.SaltSize;
					rsaCrypto.KeyMaterial = rsaKey;
					int outSize = 0;
					SetLength(ref FCEK, 0);
					// Two-pass pattern: the first call sizes FCEK and the second fills it. A zero
					// output size on either pass ends in jwdrFailure.
					rsaCrypto.Decrypt(EncryptedKey, 0, GetLength(EncryptedKey), ref FCEK, 0, ref outSize);
					if (outSize > 0)
					{
						SetLength(ref FCEK, outSize);
						rsaCrypto.Decrypt(EncryptedKey, 0, GetLength(EncryptedKey), ref FCEK, 0, ref outSize);
					}
					
					if (outSize > 0)
					{
						SetLength(ref FCEK, outSize);
						return TSBJWDecryptionResult.jwdrSuccess;
					}
					else
						return TSBJWDecryptionResult.jwdrFailure;
					
				}
				finally
				{
					FreeAndNil(ref rsaCrypto);
				}
			}
			finally
			{
				FreeAndNil(ref rsaKey);
			}
		}

		protected internal TSBJWDecryptionResult[] DecryptCompact(string Source, TElJWKey Key, TElJWKeySet KeySet)
		{
			TElJWEncryption self = this;
			// Compact input holds exactly one recipient, so the result array has exactly one
			// entry.
			TSBJWDecryptionResult[] results = new TSBJWDecryptionResult[1];
			TElJsonObject header = null;
			results[0] = TSBJWDecryptionResult.jwdrSuccess;
			TElStringTokenizer tokenizer = new TElStringTokenizer();
			try
			{
				tokenizer.Delimiters = ".";
				tokenizer.TrimSpaces = true;
				// Empty tokens are kept so that an empty encrypted-key part (direct or ECDH-ES)
				// still takes its own position. The ciphertext part alone must be non-empty, and
				// tokens after the fifth are not read.
				tokenizer.ReturnEmptyTokens = true;
				tokenizer.SourceString = Source;
				if ((!tokenizer.GetNext(ref FEncodedHeader)) || (!tokenizer.GetNext(ref FEncodedEncryptedKey)) || (!tokenizer.GetNext(ref FEncodedIV)) || (!tokenizer.GetNext(ref FEncodedCipherText)) || (StringIsEmpty(FEncodedCipherText)) || (!tokenizer.GetNext(ref FEncodedAuthTag)))
				{
					if (FDecryptExceptions)
						throw new EElJWCryptoError("Invalid compact encoded encrypted JSON");
					
					results[0] = TSBJWDecryptionResult.jwdrInvalidInput;
				}
				
				if (self.IsDecryptionSuccess(results[0]))
				{
					// In the compact form the protected header is the only header. "enc" and "zip"
					// are therefore read from it alone, and the unprotected and per-recipient
					// slots are null.
					results[0] = self.DecryptGetProtectedHeader(ref header);
					try
					{
						if (self.IsDecryptionSuccess(results[0]))
							results[0] = self.DecryptGetHeadersValues(header, null);
						
						if (self.IsDecryptionSuccess(results[0]))
							results[0] = self.DecryptParsed(Key, KeySet, EmptyArray(), header, null, null);
						
					}
					finally
					{
						FreeAndNil(ref header);
					}
				}
				
				// The parts are released whether decryption succeeded or not, so no message data
				// stays in the fields.
				ReleaseString(ref FEncodedHeader);
				ReleaseString(ref FEncodedEncryptedKey);
				ReleaseString(ref FEncodedIV);
				ReleaseString(ref FEncodedCipherText);
				ReleaseString(ref FEncodedAuthTag);
			}
			finally
			{
				FreeAndNil(ref tokenizer);
			}
			return results;
		}

		/// <summary>
		/// Authenticates and decrypts the shared ciphertext with FCEK, then decompresses it into
		/// FData.
		/// </summary>
		protected internal TSBJWDecryptionResult DecryptData(byte[] AAD)
		{
			TElJWEncryption self = this;
			byte[] content = null;
			byte[] iv = Base64DecodeArray(Base64UrlToBase64(FEncodedIV));
			byte[] aad;
			// The AAD is the ASCII encoded header, plus "." and the extra AAD when one is present.
			// It is rebuilt exactly as EncryptData builds it, so the tag covers the same bytes.
			if (GetLength(AAD) > 0)
				aad = BytesOfString(FEncodedHeader + "." + StringOfBytes(AAD));
			else
				aad = BytesOfString(FEncodedHeader);
			
			byte[] ciphertext = Base64DecodeArray(Base64UrlToBase64(FEncodedCipherText));
			byte[] authTag = Base64DecodeArray(Base64UrlToBase64(FEncodedAuthTag));
			TSBJWDecryptionResult result;
			switch (FActualEncAlgorithm)
			{
				case TSBJWEncAlgorithm.jwealA128CBC_HS256:
				case TSBJWEncAlgorithm.jwealA192CBC_HS384:
				case TSBJWEncAlgorithm.jwealA256CBC_HS512:
					result = self.DecryptData_CBC(ciphertext, iv, aad, authTag, ref content);
					break;
				// Any content algorithm that is not one of the CBC-HMAC variants is handled as
				// GCM.
				default:
					result = self.DecryptData_GCM(ciphertext, iv, aad, authTag, ref content);
					break;
			}
			// Decompression runs only after the tag has been verified, so FData is never filled
			// from data that failed authentication.
			if (self.IsDecryptionSuccess(result))
				result = self.DecryptDecompress(content, FActualCompression);
			
			ReleaseArray(ref ciphertext);
			ReleaseArray(ref iv);
			ReleaseArray(ref aad);
			ReleaseArray(ref authTag);
			ReleaseArray(ref content);
			return result;
		}

		/// <summary>
		/// Verifies the HMAC first and decrypts only on a match. DecryptCEK has already checked the
		/// CEK length, so both halves are complete.
		/// </summary>
		protected internal TSBJWDecryptionResult DecryptData_CBC(byte[] Ciphertext, byte[] IV, byte[] AD, byte[] AuthTag, ref byte[] Content)
		{
			TElJWEncryption self = this;
			byte[] encKey = null;
			byte[] macKey = null;
			int cekSize = __Global.EncAlgBits[(int)(FActualEncAlgorithm)] / 8;
			int encAlgID = __Global.EncAlgID[(int)(FActualEncAlgorithm)];
			int hashAlgID = __Global.EncHashAlgID[(int)(FActualEncAlgorithm)];
			// The CEK is split in half: the first half is the MAC key and the second half is the
			// AES key. For example, a 32-byte CEK gives 16 + 16.
			int keyPartSize = cekSize / 2;
			SetLength(ref macKey, keyPartSize);
			SBMove(FCEK, 0, macKey, 0, keyPartSize);
			// HMAC input is AAD || IV || ciphertext || AAD length in bits as a big-endian 64-bit
			// value. For example, a 40-byte AAD appends the value 320.
			byte[] dataToHash = SBConcatMultipleArrays(new byte[][] { AD, IV, Ciphertext, GetByteArrayFromInt64BE(GetLength(AD) * 8L) });
			byte[] computedHMAC = self.CalcHMACSHA(hashAlgID, macKey, dataToHash);
			// The HMAC is truncated to half the CEK size, for example 16 bytes for a 32-byte CEK,
			// matching the tag EncryptData_CBC produced.
			SetLength(ref computedHMAC, keyPartSize);
			TSBJWDecryptionResult result;
			// The comparison does not stop at the first differing byte. A mismatch returns
			// jwdrInvalidAuthTag and no decryption is attempted.
			if (ConstantTimeEquals(AuthTag, computedHMAC))
			{
				SetLength(ref encKey, keyPartSize);
				SBMove(FCEK, keyPartSize, encKey, 0, keyPartSize);
				TElAESSymmetricCrypto aesProcessor = new TElAESSymmetricCrypto(encAlgID, TSBSymmetricCryptoMode.cmCBC, self.GetCPM(), null);
				try
				{
					aesProcessor.Padding = TSBSymmetricCipherPadding.cpPKCS5;
					TElSymmetricKeyMaterial symKeyMaterial = new TElSymmetricKeyMaterial(self.GetCPM());
					try
					{
						symKeyMaterial.Key = encKey;
						symKeyMaterial.IV = IV;
						aesProcessor.KeyMaterial = symKeyMaterial;
						int outSize = 0;
						SetLength(ref Content, 0);
						aesProcessor.Decrypt(Ciphertext, 0, GetLength(Ciphertext), ref Content, 0, ref outSize);
						SetLength(ref Content, outSize);
						aesProcessor.Decrypt(Ciphertext, 0, GetLength(Ciphertext), ref Content, 0, ref outSize);
						SetLength(ref Content, outSize);
					}
					finally
					{
						FreeAndNil(ref symKeyMaterial);
					}
				}
				finally
				{
					FreeAndNil(ref aesProcessor);
				}
				result = TSBJWDecryptionResult.jwdrSuccess;
			}
			else
				result = TSBJWDecryptionResult.jwdrInvalidAuthTag;
			
			ReleaseArray(ref encKey);
			ReleaseArray(ref macKey);
			ReleaseArray(ref dataToHash);
			ReleaseArray(ref computedHMAC);
			return result;
		}

		/// <summary>
		/// GCM uses the whole CEK as the AES key and checks the tag inside DecryptAES_GCM. Any
		/// failure there, including an empty result, is reported as jwdrInvalidAuthTag.
		/// </summary>
		protected internal TSBJWDecryptionResult DecryptData_GCM(byte[] Ciphertext, byte[] IV, byte[] AD, byte[] AuthTag, ref byte[] Content)
		{
			TElJWEncryption self = this;
			int encAlgID = __Global.EncAlgID[(int)(FActualEncAlgorithm)];
			if (self.DecryptAES_GCM(encAlgID, Ciphertext, FCEK, IV, AD, AuthTag, ref Content))
				return TSBJWDecryptionResult.jwdrSuccess;
			else
				return TSBJWDecryptionResult.jwdrInvalidAuthTag;
			
		}

		/// <summary>
		/// Places the decrypted content into FData, inflating it first when the "zip" header asked
		/// for deflate.
		/// </summary>
		protected internal TSBJWDecryptionResult DecryptDecompress(byte[] Data, TSBJWCompression Compression)
		{
			TZlibContext decompressionState = new TZlibContext();
			TSBJWDecryptionResult result = TSBJWDecryptionResult.jwdrSuccess;
			switch (Compression)
			{
				case TSBJWCompression.jwcNone:
					// Without compression, FData takes the decrypted array itself, not a copy.
					FData = Data;
					break;
				case TSBJWCompression.jwcDeflate:
					// The inflate buffer is sized at 50 times the input, for example 200 bytes
					// gives 10000. Decompress then replaces retSize with the number of bytes
					// actually produced.
					uint retSize = (uint)GetLength(Data);
					retSize *= 50;
					SetLength(ref FData, (int)retSize);
					InitializeDecompressionEx(ref decompressionState, false);
					try
					{
						Decompress(ref decompressionState, Data, (uint)GetLength(Data), ref FData, ref retSize);
					}
					catch (System.Exception)
					{
						// On an inflate error the size is set to zero, so the finally block leaves
						// FData empty rather than partly filled.
						retSize = 0;
						if (FDecryptExceptions)
							throw;
						
						result = TSBJWDecryptionResult.jwdrInvalidCompression;
					}
					finally
					{
						// Trims FData to the produced size and finalizes the zlib context on every
						// path.
						SetLength(ref FData, (int)retSize);
						FinalizeDecompressionEx(ref decompressionState);
					}
					break;
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the ECDH-derived key on the receiving side. It uses the sender's ephemeral key
		/// from "epk" and the optional "apu"/"apv" values.
		/// </summary>
		protected internal TSBJWDecryptionResult DecryptDeriveECDHKey(TElJWKey Key, int KeySize, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, ref byte[] DerivedKey)
		{
			TElJWEncryption self = this;
			byte[] partyUInfo = null;
			byte[] partyVInfo = null;
			TElJWKey ephemeralKey = new TElJWKey(this);
			try
			{
				// Without a usable "epk" no key can be derived, so the party info is not read and
				// the failure code is returned.
				var result = self.DecryptGetECDHEphemeralKey(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, ephemeralKey);
				if (self.IsDecryptionSuccess(result))
				{
					try
					{
						partyUInfo = Base64DecodeArray(Base64UrlToBase64(self.GetStringValueFromHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, false, "apu", EmptyString)));
						partyVInfo = Base64DecodeArray(Base64UrlToBase64(self.GetStringValueFromHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, false, "apv", EmptyString)));
					}
					catch (System.Exception)
					{
						if (FDecryptExceptions)
							throw;
						
						result = TSBJWDecryptionResult.jwdrInvalidInput;
					}
				}
				
				if (self.IsDecryptionSuccess(result))
				{
					try
					{
						// The ephemeral key acts as the public half and the recipient's key as the
						// secret half. EncryptDeriveECDHKey uses the two keys in the opposite
						// roles, so both sides reach the same shared secret.
						DerivedKey = self.DeriveECDHKey(ephemeralKey, Key, partyUInfo, partyVInfo, KeySize);
					}
					catch (System.Exception)
					{
						if (FDecryptExceptions)
							throw;
						
						result = TSBJWDecryptionResult.jwdrFailure;
					}
				}
				
				return result;
			}
			finally
			{
				{
					object T4 = ephemeralKey;
					FreeAndNil(ref T4);
					ephemeralKey = (TElJWKey)T4;
				}
				ReleaseArray(ref partyUInfo);
				ReleaseArray(ref partyVInfo);
			}
		}

		protected internal TSBJWDecryptionResult DecryptGetECDHEphemeralKey(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, TElJWKey Key)
		{
			TElJWEncryption self = this;
			// Starts as jwdrInvalidInput and changes to success only after "epk" exists and loads
			// as an elliptic-curve key. A missing "epk" therefore leaves jwdrInvalidInput.
			TSBJWDecryptionResult result = TSBJWDecryptionResult.jwdrInvalidInput;
			try
			{
				TElJsonObject epkHeader = self.GetObjectValueFromHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, FDecryptExceptions, "epk");
				if (epkHeader != null)
				{
					try
					{
						Key.LoadFromJSON(epkHeader, TSBJWKeyUse.jwuseUnknown, TSBJWKeyType.jwkEllipticCurve);
						result = TSBJWDecryptionResult.jwdrSuccess;
					}
					catch (System.Exception)
					{
						if (FDecryptExceptions)
							throw;
						
					}
				}
				
			}
			catch (System.Exception)
			{
				if (FDecryptExceptions)
					throw;
				
			}
			return result;
		}

		protected internal TSBJWDecryptionResult DecryptGetHeadersValues(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader)
		{
			TElJWEncryption self = this;
			TSBJWDecryptionResult result = TSBJWDecryptionResult.jwdrSuccess;
			try
			{
				// "enc" is read with the required flag and "zip" without it. Both come from the
				// shared headers only, never from a per-recipient header.
				FActualEncAlgorithm = __Global.ParseEncAlgorithm(self.GetStringValueFromHeaders(ProtectedHeader, UnprotectedHeader, null, true, "enc", EmptyString));
				FActualCompression = __Global.ParseCompression(self.GetStringValueFromHeaders(ProtectedHeader, UnprotectedHeader, null, false, "zip", EmptyString));
			}
			catch (System.Exception)
			{
				if (FDecryptExceptions)
					throw;
				
				result = TSBJWDecryptionResult.jwdrInvalidInput;
			}
			return result;
		}

		/// <summary>
		/// Works out the key size GetKey uses to select a candidate key. The table value is used
		/// when it is non-zero.
		/// </summary>
		protected internal int DecryptGetKeyBits(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			int result = __Global.KeyAlgBits[(int)(FActualKeyAlgorithm)];
			if (result == 0)
			{
				switch (FActualKeyAlgorithm)
				{
					case TSBJWKeyAlgorithm.jwkalECDH_ES:
					case TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW:
					case TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW:
					case TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW:
						TElJWKey epkKey = new TElJWKey(this);
						try
						{
							// ECDH key sizes come from the sender's ephemeral key. An unreadable
							// "epk" gives -1.
							if (self.IsDecryptionSuccess(self.DecryptGetECDHEphemeralKey(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, epkKey)))
								result = epkKey.Bits;
							else
								result = -1;
							
						}
						finally
						{
							FreeAndNil(ref epkKey);
						}
						break;
					case TSBJWKeyAlgorithm.jwkalDirect:
						// A direct key must be as long as the content algorithm's key, so that bit
						// count is used.
						result = __Global.EncAlgBits[(int)(FActualEncAlgorithm)];
						break;
				}
			}
			
			return result;
		}

		protected internal TSBJWDecryptionResult DecryptGetProtectedHeader(ref TElJsonObject Header)
		{
			TSBJWDecryptionResult result = TSBJWDecryptionResult.jwdrSuccess;
			// A JSON message may have no "protected" member. In that case an empty header object
			// is created so later lookups have something to search, and the caller frees it either
			// way.
			if (!StringIsEmpty(FEncodedHeader))
			{
				try
				{
					Header = __Global.GetJSONObject(TElJsonEntity.Read(__Global.Base64UrlDecode(FEncodedHeader)), true);
				}
				catch (System.Exception)
				{
					if (FDecryptExceptions)
						throw new EElJWCryptoError("Invalid encoded JSON signing/encryption header");
					
					result = TSBJWDecryptionResult.jwdrInvalidInput;
				}
			}
			else
				Header = new TElJsonObject();
			
			return result;
		}

		/// <summary>
		/// Reads the shared members once, then decrypts either each entry of "recipients" or the
		/// object itself as a single recipient. Returns one result code per recipient.
		/// </summary>
		protected internal TSBJWDecryptionResult[] DecryptJSON(TElJsonObject Source, TElJWKey Key, TElJWKeySet KeySet)
		{
			TElJWEncryption self = this;
			byte[] aad = null;
			TSBJWDecryptionResult[] results = new TSBJWDecryptionResult[1];
			TSBJWKeyAlgorithm[] algs = new TSBJWKeyAlgorithm[0];
			TElJsonObject protectedHeader = null;
			TElJsonObject unprotectedHeader = null;
			results[0] = TSBJWDecryptionResult.jwdrSuccess;
			try
			{
				FEncodedHeader = __Global.GetJSONValueIfExists(Source, "protected", EmptyString);
				unprotectedHeader = Source.GetObjectIfExists("unprotected");
				aad = __Global.GetJSONByteArrayUrl(Source, "aad", false);
				FEncodedIV = __Global.GetJSONValueIfExists(Source, "iv", EmptyString);
				// "ciphertext" is read with GetJSONValue, while every other member uses an
				// IfExists variant with a default. With exceptions disabled, a missing
				// "ciphertext" ends as jwdrInvalidInput.
				FEncodedCipherText = __Global.GetJSONValue(Source, "ciphertext");
				FEncodedAuthTag = __Global.GetJSONValueIfExists(Source, "tag", EmptyString);
				results[0] = self.DecryptGetProtectedHeader(ref protectedHeader);
			}
			catch (System.Exception)
			{
				// Cleared so the finally block further down does not free a header that may never
				// have been assigned.
				protectedHeader = null;
				if (FDecryptExceptions)
					throw;
				
				results[0] = TSBJWDecryptionResult.jwdrInvalidInput;
			}
			try
			{
				if (self.IsDecryptionSuccess(results[0]))
				{
					// Sets FActualEncAlgorithm and FActualCompression for all recipients, since
					// these values come from the shared headers.
					self.DecryptGetHeadersValues(protectedHeader, unprotectedHeader);
					TElJsonArray recipients = Source.GetArrayIfExists("recipients");
					if (recipients != null)
					{
						TElJsonArray headers = new TElJsonArray();
						try
						{
							// One result and one algorithm slot per recipient. Every recipient is
							// tried, even after an earlier one succeeded, and all of them decrypt
							// the same ciphertext.
							SetLength(ref results, recipients.Length);
							SetLength(ref algs, recipients.Length);
							for (int j = 0; j < recipients.Length; j++)
							{
								results[j] = self.DecryptParsedJSON(recipients.GetObject(j), Key, KeySet, aad, protectedHeader, unprotectedHeader, headers);
								algs[j] = FActualKeyAlgorithm;
							}
							
							// Exposes the received per-recipient headers through
							// PerRecipientHeaders, in recipient order.
							FPerRecipientHeaders.Clear();
							FPerRecipientHeaders.Assign(headers);
						}
						finally
						{
							FreeAndNil(ref headers);
						}
						// If any recipient's algorithm differs from the last one processed,
						// ActualKeyAlgorithm becomes jwkalUnknown. For example, [RSA_OAEP, A128KW]
						// yields unknown, while [A128KW, A128KW] keeps A128KW.
						for (int j = 0; j < recipients.Length; j++)
						{
							if (algs[j] != FActualKeyAlgorithm)
							{
								FActualKeyAlgorithm = TSBJWKeyAlgorithm.jwkalUnknown;
								break;
							}
						}
						
					}
					else if (Source.ValueExists("header"))
					{
						if (FDecryptExceptions)
							throw new EElJWCryptoError(System.String.Format("Header \"{0}\" must not exists", "header"));
						
						results[0] = TSBJWDecryptionResult.jwdrInvalidInput;
					}
					else
						results[0] = self.DecryptParsedJSON(Source, Key, KeySet, aad, protectedHeader, unprotectedHeader, null);
					
				}
				
			}
			finally
			{
				FreeAndNil(ref protectedHeader);
			}
			ReleaseArray(ref aad);
			ReleaseString(ref FEncodedHeader);
			ReleaseString(ref FEncodedIV);
			ReleaseString(ref FEncodedCipherText);
			ReleaseString(ref FEncodedAuthTag);
			return results;
		}

		protected internal TSBJWDecryptionResult DecryptParsed(TElJWKey Key, TElJWKeySet KeySet, byte[] AAD, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			TSBJWDecryptionResult result = TSBJWDecryptionResult.jwdrSuccess;
			// "alg" is resolved across all three header levels, so a per-recipient value counts as
			// much as a shared one. An unrecognised value gives jwdrInvalidInput.
			FActualKeyAlgorithm = __Global.ParseKeyAlgorithm(self.GetStringValueFromHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, true, "alg", EmptyString));
			if (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalUnknown)
			{
				if (FDecryptExceptions)
					throw new EElJWCryptoError("Unknown key encrypt/agreement algorithm");
				
				result = TSBJWDecryptionResult.jwdrInvalidInput;
			}
			
			if (self.IsDecryptionSuccess(result))
			{
				string keyId = self.GetStringValueFromHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, false, "kid", EmptyString);
				int i = 0;
				// Tries candidate keys in turn by index, filtering by "kid", key type and key
				// size, and stops at the first key whose CEK unwrap and data decryption both
				// succeed.
				while (true)
				{
					TElJWKey key = self.GetKey(keyId, __Global.KeyAlgKeys[(int)(FActualKeyAlgorithm)], self.DecryptGetKeyBits(ProtectedHeader, UnprotectedHeader, PerRecipientHeader), i, Key, KeySet);
					if (key != null)
					{
						result = self.DecryptCEK(key, ProtectedHeader, UnprotectedHeader, PerRecipientHeader);
						if (self.IsDecryptionSuccess(result))
							result = self.DecryptData(AAD);
						
						if (self.IsDecryptionSuccess(result))
							break;
						
					}
					else
					{
						// Returns jwdrKeyNotFound only when not even the first candidate exists.
						// When later candidates run out, the result of the last failed attempt is
						// kept.
						if (i == 0)
							result = TSBJWDecryptionResult.jwdrKeyNotFound;
						
						break;
					}
					i++;
					// With a single Key and no KeySet, only one attempt is made. With a KeySet, at
					// most KeySet.Count attempts are made. For example, with 3 keys where key 0
					// fails its tag check and key 1 succeeds, the loop ends at i = 1 with success.
					if (KeySet == null)
						break;
					
					if (i >= KeySet.Count)
						break;
					
				}
			}
			
			return result;
		}

		protected internal TSBJWDecryptionResult DecryptParsedJSON(TElJsonObject Source, TElJWKey Key, TElJWKeySet KeySet, byte[] AAD, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonArray PerRecipientHeaders)
		{
			TElJWEncryption self = this;
			TElJsonObject perRecipientHeader = null;
			TSBJWDecryptionResult result = TSBJWDecryptionResult.jwdrSuccess;
			try
			{
				// Each recipient's "encrypted_key" goes into the shared field that DecryptCEK
				// reads. It is released again at the end, so it does not leak into the next
				// recipient.
				FEncodedEncryptedKey = __Global.GetJSONValueIfExists(Source, "encrypted_key", EmptyString);
				perRecipientHeader = Source.GetObjectIfExists("header");
			}
			catch (System.Exception)
			{
				if (FDecryptExceptions)
					throw;
				
				result = TSBJWDecryptionResult.jwdrInvalidInput;
			}
			if (self.IsDecryptionSuccess(result))
				result = self.DecryptParsed(Key, KeySet, AAD, ProtectedHeader, UnprotectedHeader, perRecipientHeader);
			
			// A header entry is appended for every recipient, even when decryption failed. An
			// empty object stands in where there is none, so indexes stay aligned with
			// "recipients".
			if (PerRecipientHeaders != null)
			{
				if (perRecipientHeader != null)
					PerRecipientHeaders.Append(perRecipientHeader.Clone());
				else
					PerRecipientHeaders.Append(new TElJsonObject());
				
			}
			
			ReleaseString(ref FEncodedEncryptedKey);
			return result;
		}

		protected internal TSBJWDecryptionResult[] DecryptString(string Source, TElJWKey Key, TElJWKeySet Keys)
		{
			TElJWEncryption self = this;
			TSBJWDecryptionResult[] results;
			// A '{' anywhere selects JSON parsing. Compact messages consist of base64url parts and
			// dots and never contain that character.
			if (StringIndexOf(Source, '{') >= 0)
			{
				TElJsonObject obj = __Global.GetJSONObject(TElJsonEntity.Read(Source), true);
				try
				{
					results = self.DecryptJSON(obj, Key, Keys);
				}
				finally
				{
					FreeAndNil(ref obj);
				}
			}
			else
				results = self.DecryptCompact(Source, Key, Keys);
			
			return results;
		}

		/// <summary>
		/// Derives KeySize bytes from an ECDH shared secret. It runs hash rounds over a counter,
		/// the shared secret and an info block built from the algorithm name and the party info.
		/// </summary>
		protected internal byte[] DeriveECDHKey(TElJWKey PublicKey, TElJWKey SecretKey, byte[] PartyUInfo, byte[] PartyVInfo, int KeySize)
		{
			TElJWEncryption self = this;
			byte[] zz = null;
			byte[] result = null;
			TElECDHPublicKeyCrypto ecdhAgree = new TElECDHPublicKeyCrypto(self.GetCPM(), null);
			try
			{
				ecdhAgree.OutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
				ecdhAgree.InputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
				TElECKeyMaterial ecKey = new TElECKeyMaterial(self.GetCPM(), null);
				try
				{
					PublicKey.SaveToKeyMaterial(ecKey, true);
					// The public point is copied before SecretKey is loaded into the same key
					// material, which replaces its contents.
					byte[] encodedPublic = SBCopy(ecKey.Q);
					SecretKey.SaveToKeyMaterial(ecKey, false);
					ecdhAgree.KeyMaterial = ecKey;
					int outSize = 0;
					SetLength(ref zz, 0);
					// Two-pass agreement: the first call sizes zz and the second computes the
					// shared secret.
					ecdhAgree.Decrypt(encodedPublic, 0, GetLength(encodedPublic), ref zz, 0, ref outSize);
					SetLength(ref zz, outSize);
					ecdhAgree.Decrypt(encodedPublic, 0, GetLength(encodedPublic), ref zz, 0, ref outSize);
					SetLength(ref zz, outSize);
					ReleaseArray(ref encodedPublic);
					string encAlg;
					// Plain ECDH-ES binds the derivation to the "enc" name, because the output is
					// the CEK itself. The key-wrap variants bind it to the "alg" name instead.
					if (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalECDH_ES)
						encAlg = __Global.SEncAlgorithmValues[(int)(FActualEncAlgorithm)];
					else
						encAlg = __Global.SKeyAlgorithmValues[(int)(FActualKeyAlgorithm)];
					
					// Info block: name length || name || apu length || apu || apv length || apv ||
					// key size in bits, each length as a 32-bit big-endian value. For example,
					// KeySize 16 writes 128.
					byte[] otherInfo = SBConcatMultipleArrays(new byte[][] { GetByteArrayFromDWordBE((uint)(encAlg != null ? encAlg.Length : 0)), BytesOfString(encAlg), GetByteArrayFromDWordBE((uint)GetLength(PartyUInfo)), PartyUInfo, GetByteArrayFromDWordBE((uint)GetLength(PartyVInfo)), PartyVInfo, GetByteArrayFromDWordBE((uint)(KeySize * 8)) });
					// Number of 32-byte SHA-256 rounds, rounded up. For example, KeySize 16 gives
					// 1 round and KeySize 64 gives 2. The result is then truncated to KeySize.
					int repCount = (KeySize + 31) / 32;
					if (repCount < 1)
						repCount = 1;
					
					SetLength(ref result, repCount * 32);
					for (int j = 1; j <= repCount; j++)
					{
						TElHashFunction hash = new TElHashFunction(SB_ALGORITHM_DGST_SHA256, (TElCPParameters)null, self.GetCPM(), null);
						try
						{
							// Round j hashes its counter (starting at 1) || shared secret || info
							// block, and the digest fills the slice at offset (j-1)*32.
							hash.Update(GetByteArrayFromDWordBE((uint)j));
							hash.Update(zz);
							hash.Update(otherInfo);
							byte[] hashData = hash.Finish();
							SBMove(hashData, 0, result, (j - 1) * 32, 32);
						}
						finally
						{
							object T4 = hash;
							FreeAndNil(ref T4);
							hash = (TElHashFunction)T4;
						}
					}
					
					SetLength(ref result, KeySize);
				}
				finally
				{
					FreeAndNil(ref ecKey);
				}
			}
			finally
			{
				FreeAndNil(ref ecdhAgree);
			}
			return result;
		}

		/// <summary>
		/// Derives the PBES2 wrapping key from the password bytes and returns it. It also reports
		/// the matching AES wrap algorithm through WrapAlgID.
		/// </summary>
		protected internal byte[] DerivePBES2Key(byte[] Key, byte[] Salt, int IterationCount, ref int WrapAlgID)
		{
			int keyLen;
			int prf;
			if (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW)
			{
				// Key length in bits, paired with the same-size AES key wrap. Anything that is not
				// the 256 or 384 variant falls through to the 256-bit branch.
				keyLen = 128;
				WrapAlgID = SB_ALGORITHM_CNT_AES128;
				prf = 29443;
			}
			else if (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW)
			{
				keyLen = 192;
				WrapAlgID = SB_ALGORITHM_CNT_AES192;
				prf = 29444;
			}
			else
			{
				keyLen = 256;
				WrapAlgID = SB_ALGORITHM_CNT_AES256;
				prf = 29445;
			}
			
			TElPKCS5PBE pkcs5 = new TElPKCS5PBE(SB_ALGORITHM_CNT_AES128, prf, true);
			try
			{
				pkcs5.PseudoRandomFunction = prf;
				pkcs5.IterationCount = IterationCount;
				// The salt input is the "alg" name, a zero byte and then the random salt, so a
				// salt cannot be reused across different PBES2 algorithms.
				pkcs5.Salt = BytesOfString(__Global.SKeyAlgorithmValues[(int)(FActualKeyAlgorithm)] + "\0" + StringOfBytes(Salt));
				// The key bytes are decoded as UTF-8 back into the password text that DeriveKey
				// takes.
				string password = UTF8ToStr(Key);
				byte[] result = pkcs5.DeriveKey(password, keyLen);
				ReleaseString(ref password);
				return result;
			}
			finally
			{
				object T4 = pkcs5;
				FreeAndNil(ref T4);
				pkcs5 = (TElPKCS5PBE)T4;
			}
		}

		/// <summary>
		/// Encrypts with AES-GCM using a 16-byte tag and splits the output, which is ciphertext
		/// followed by tag, into its two parts.
		/// </summary>
		protected internal void EncryptAES_GCM(int AlgID, byte[] Content, byte[] CEK, byte[] IV, byte[] AD, ref byte[] CipherText, ref byte[] AuthTag)
		{
			TElJWEncryption self = this;
			int tagSize = 16;
			TElAESSymmetricCrypto aesProcessor = new TElAESSymmetricCrypto(AlgID, TSBSymmetricCryptoMode.cmGCM, self.GetCPM(), null);
			try
			{
				aesProcessor.Padding = TSBSymmetricCipherPadding.cpNone;
				aesProcessor.TagSize = tagSize;
				TElSymmetricKeyMaterial symmetricMaterial = new TElSymmetricKeyMaterial(self.GetCPM());
				try
				{
					symmetricMaterial.Key = CEK;
					aesProcessor.KeyMaterial = symmetricMaterial;
					aesProcessor.Nonce = IV;
					int outSize = 0;
					SetLength(ref CipherText, 0);
					aesProcessor.EncryptAEAD(AD, 0, GetLength(AD), Content, 0, GetLength(Content), ref CipherText, 0, ref outSize);
					SetLength(ref CipherText, outSize);
					aesProcessor.EncryptAEAD(AD, 0, GetLength(AD), Content, 0, GetLength(Content), ref CipherText, 0, ref outSize);
					SetLength(ref CipherText, outSize);
					// For example, 100 bytes of content give 116 bytes of output. The tag is then
					// bytes 100 to 115, and the ciphertext is cut back to 100 bytes.
					int tagOffset = outSize - tagSize;
					SetLength(ref AuthTag, tagSize);
					SBMove(CipherText, tagOffset, AuthTag, 0, tagSize);
					SetLength(ref CipherText, tagOffset);
				}
				finally
				{
					FreeAndNil(ref symmetricMaterial);
				}
			}
			finally
			{
				FreeAndNil(ref aesProcessor);
			}
		}

		/// <summary>
		/// Wraps FCEK for one recipient and stores the base64url result in FEncodedEncryptedKey.
		/// Helpers may also add values such as "iv", "tag", "epk", "p2s" or "p2c" to the headers.
		/// </summary>
		protected internal void EncryptCEK(TElJWKey Key, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			byte[] encryptedKey = EmptyArray();
			switch (FActualKeyAlgorithm)
			{
				case TSBJWKeyAlgorithm.jwkalRSA1_5:
				case TSBJWKeyAlgorithm.jwkalRSA_OAEP:
				case TSBJWKeyAlgorithm.jwkalRSA_OAEP_256:
					encryptedKey = self.EncryptCEK_RSA(Key);
					break;
				case TSBJWKeyAlgorithm.jwkalA128KW:
				case TSBJWKeyAlgorithm.jwkalA192KW:
				case TSBJWKeyAlgorithm.jwkalA256KW:
					encryptedKey = self.EncryptCEK_AES(Key.KeyValue);
					break;
				// ECDH-ES without key wrap sends no encrypted key, since the CEK was itself
				// derived. The same holds for jwkalDirect, which has no case here.
				case TSBJWKeyAlgorithm.jwkalECDH_ES:
					break;
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW:
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW:
					encryptedKey = self.EncryptCEK_ECDH(Key, ProtectedHeader, UnprotectedHeader, PerRecipientHeader);
					break;
				case TSBJWKeyAlgorithm.jwkalA128GCMKW:
				case TSBJWKeyAlgorithm.jwkalA192GCMKW:
				case TSBJWKeyAlgorithm.jwkalA256GCMKW:
					encryptedKey = self.EncryptCEK_AES_GCM(Key.KeyValue, ProtectedHeader, UnprotectedHeader, PerRecipientHeader);
					break;
				case TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW:
				case TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW:
				case TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW:
					encryptedKey = self.EncryptCEK_PBES2(Key.KeyValue, ProtectedHeader, UnprotectedHeader, PerRecipientHeader);
					break;
			}
			// An empty wrapped key becomes an empty string, which the compact form shows as a
			// blank part and the JSON form omits.
			if (GetLength(encryptedKey) > 0)
			{
				FEncodedEncryptedKey = Base64ToBase64Url(Base64EncodeArray(encryptedKey, false));
				ReleaseArray(ref encryptedKey);
			}
			else
				FEncodedEncryptedKey = EmptyString;
			
		}

		protected internal byte[] EncryptCEK_AES(byte[] Key)
		{
			int AlgID;
			if ((FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalA128KW) || (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW))
				AlgID = SB_ALGORITHM_CNT_AES128;
			else if ((FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalA192KW) || (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW))
				AlgID = SB_ALGORITHM_CNT_AES192;
			else
				AlgID = SB_ALGORITHM_CNT_AES256;
			
			// Wraps FCEK, not the Key argument. Key is the key-encryption key.
			return TElAESSymmetricCrypto.KeyWrapEncrypt(AlgID, FCEK, Key, TElAESSymmetricCrypto.MetaClass.Instance.GetDefaultKeyWrapIV());
		}

		protected internal byte[] EncryptCEK_AES_GCM(byte[] Key, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			int cipherAlgID;
			byte[] authTag = null;
			switch (FActualKeyAlgorithm)
			{
				case TSBJWKeyAlgorithm.jwkalA128GCMKW:
					cipherAlgID = SB_ALGORITHM_CNT_AES128;
					break;
				case TSBJWKeyAlgorithm.jwkalA192GCMKW:
					cipherAlgID = SB_ALGORITHM_CNT_AES192;
					break;
				case TSBJWKeyAlgorithm.jwkalA256GCMKW:
					cipherAlgID = SB_ALGORITHM_CNT_AES256;
					break;
				default:
					throw new EElJWCryptoError("Unknown encryption algorithm");
			}
			// A fresh random 12-byte nonce is used for each wrap. The nonce and the GCM tag go
			// into the headers, because the wrapped key itself carries neither.
			byte[] initVector = self.GetRandom(12);
			byte[] encryptedCEK = null;
			self.EncryptAES_GCM(cipherAlgID, FCEK, Key, initVector, EmptyArray(), ref encryptedCEK, ref authTag);
			self.SetStringValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "tag", Base64ToBase64Url(Base64EncodeArray(authTag, true)));
			self.SetStringValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "iv", Base64ToBase64Url(Base64EncodeArray(initVector, true)));
			ReleaseArray(ref authTag);
			ReleaseArray(ref initVector);
			return encryptedCEK;
		}

		protected internal byte[] EncryptCEK_ECDH(TElJWKey Key, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			int keysize;
			if (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW)
				keysize = 16;
			else if (FActualKeyAlgorithm == TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW)
				keysize = 24;
			else
				keysize = 32;
			
			// Derives a 16, 24 or 32-byte wrap key through ECDH (writing "epk" and any
			// "apu"/"apv"), then wraps FCEK with it using the size-matched AES key wrap.
			byte[] derivedKey = self.EncryptDeriveECDHKey(Key, keysize, ProtectedHeader, UnprotectedHeader, PerRecipientHeader);
			byte[] result = self.EncryptCEK_AES(derivedKey);
			ReleaseArray(ref derivedKey);
			return result;
		}

		protected internal byte[] EncryptCEK_PBES2(byte[] Key, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			int wrapAlgID = 0;
			// A fresh random salt is used per message. "p2s" and "p2c" are written out so the
			// receiver can repeat the same derivation.
			byte[] salt = self.GetRandom(FPBES2_SaltSize);
			byte[] derivedKey = self.DerivePBES2Key(Key, salt, FPBES2_IterationCount, ref wrapAlgID);
			byte[] result = TElAESSymmetricCrypto.KeyWrapEncrypt(wrapAlgID, FCEK, derivedKey, TElAESSymmetricCrypto.MetaClass.Instance.GetDefaultKeyWrapIV());
			self.SetStringValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "p2s", Base64ToBase64Url(Base64EncodeArray(salt, true)));
			self.SetIntValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "p2c", FPBES2_IterationCount);
			ReleaseArray(ref derivedKey);
			ReleaseArray(ref salt);
			return result;
		}

		protected internal byte[] EncryptCEK_RSA(TElJWKey Key)
		{
			TElJWEncryption self = this;
			TElRSAKeyMaterial rsaKey = new TElRSAKeyMaterial(self.GetCPM(), null);
			try
			{
				// The second argument here is true, while DecryptCEK_RSA passes false when it
				// loads the key.
				Key.SaveToKeyMaterial(rsaKey, true);
				TElRSAPublicKeyCrypto rsaCrypto = new TElRSAPublicKeyCrypto(self.GetCPM(), null);
				try
				{
					SetupRSA(rsaCrypto, FActualKeyAlgorithm);
					rsaKey.MGFAlgorithm = rsaCrypto.MGFAlgorithm;
					rsaKey.SaltSize = rsaCrypto.SaltSize;
					rsaCrypto.KeyMaterial = rsaKey;
					int outSize = 0;
					byte[] encKey = null;
					SetLength(ref encKey, 0);
					// Two-pass pattern: the first call sizes encKey and the second fills it.
					rsaCrypto.Encrypt(FCEK, 0, GetLength(FCEK), ref encKey, 0, ref outSize);
					SetLength(ref encKey, outSize);
					rsaCrypto.Encrypt(FCEK, 0, GetLength(FCEK), ref encKey, 0, ref outSize);
					SetLength(ref encKey, outSize);
					return encKey;
				}
				finally
				{
					FreeAndNil(ref rsaCrypto);
				}
			}
			finally
			{
				FreeAndNil(ref rsaKey);
			}
		}

		/// <summary>
		/// Returns Data itself when there is no compression. Otherwise it returns a new array
		/// holding the deflate stream.
		/// </summary>
		protected internal byte[] EncryptCompress(byte[] Data, TSBJWCompression Compression)
		{
			byte[] outData = null;
			TZlibContext compressionState = new TZlibContext();
			byte[] result = null;
			switch (Compression)
			{
				case TSBJWCompression.jwcNone:
					result = Data;
					break;
				case TSBJWCompression.jwcDeflate:
					uint sourceSize = (uint)GetLength(Data);
					// The output buffer is the input size plus 10% plus 20 bytes. For example,
					// 1000 bytes give 1120.
					uint retSize = sourceSize + sourceSize / 10 + 20;
					uint outSize = retSize;
					SetLength(ref result, (int)retSize);
					SetLength(ref outData, (int)outSize);
					InitializeCompressionEx(ref compressionState, 9);
					CompressEx(ref compressionState, Data, sourceSize, ref result, ref retSize, true);
					// Finalizing can emit trailing bytes into outData. These are appended after
					// the retSize bytes CompressEx already wrote.
					FinalizeCompressionEx(ref compressionState, ref outData, ref outSize);
					SetLength(ref result, (int)(retSize + outSize));
					if (outSize > 0)
						SBMove(outData, 0, result, (int)retSize, (int)outSize);
					
					break;
			}
			return result;
		}

		protected internal void EncryptData(byte[] AAD, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader)
		{
			TElJWEncryption self = this;
			// "enc" and "zip" must be in place before the protected header is serialized, because
			// the serialized header becomes the AAD and the receiver reads both values from it.
			self.SetStringValueInHeaders(ProtectedHeader, UnprotectedHeader, null, "enc", __Global.SEncAlgorithmValues[(int)(FEncAlgorithm)]);
			if (FCompression != TSBJWCompression.jwcNone)
				self.SetStringValueInHeaders(ProtectedHeader, UnprotectedHeader, null, "zip", __Global.SCompressionValues[(int)(FCompression)]);
			
			FEncodedHeader = __Global.Base64UrlEncode(ProtectedHeader.Write());
			// Generates the IV and sets FEncodedIV as a side effect.
			byte[] IV = self.EncryptPrepareIV();
			byte[] aad;
			if (GetLength(AAD) > 0)
				aad = BytesOfString(FEncodedHeader + "." + StringOfBytes(AAD));
			else
				aad = BytesOfString(FEncodedHeader);
			
			// Compression runs before encryption. Encryption uses FEncAlgorithm and FCompression,
			// the configured values, not the FActual* fields.
			byte[] plaintext = self.EncryptCompress(FData, FCompression);
			switch (FEncAlgorithm)
			{
				case TSBJWEncAlgorithm.jwealA128CBC_HS256:
				case TSBJWEncAlgorithm.jwealA192CBC_HS384:
				case TSBJWEncAlgorithm.jwealA256CBC_HS512:
					self.EncryptData_CBC(plaintext, IV, aad);
					break;
				case TSBJWEncAlgorithm.jwealA128GCM:
				case TSBJWEncAlgorithm.jwealA192GCM:
				case TSBJWEncAlgorithm.jwealA256GCM:
					self.EncryptData_GCM(plaintext, IV, aad);
					break;
				default:
					throw new EElJWCryptoError("Unknown encryption algorithm");
			}
			ReleaseArray(ref IV);
			ReleaseArray(ref aad);
			// FCEK is released here, so EncryptData must be the last step that needs the CEK.
			ReleaseArray(ref FCEK);
			ReleaseArray(ref plaintext);
		}

		protected internal void EncryptData_CBC(byte[] Content, byte[] IV, byte[] AD)
		{
			TElJWEncryption self = this;
			byte[] encKey = null;
			byte[] macKey = null;
			byte[] cipherText = null;
			int cekSize = __Global.EncAlgBits[(int)(FEncAlgorithm)] / 8;
			int encAlgID = __Global.EncAlgID[(int)(FEncAlgorithm)];
			int hashAlgID = __Global.EncHashAlgID[(int)(FEncAlgorithm)];
			// The CEK must be exactly the size the content algorithm expects. A key set with no
			// recipients (FCEK never set) or a direct key of the wrong size fails here.
			if (GetLength(FCEK) != cekSize)
				throw new EElJWCryptoError("Invalid key information");
			
			int keyPartSize = cekSize / 2;
			SetLength(ref macKey, keyPartSize);
			SBMove(FCEK, 0, macKey, 0, keyPartSize);
			SetLength(ref encKey, keyPartSize);
			SBMove(FCEK, keyPartSize, encKey, 0, keyPartSize);
			TElAESSymmetricCrypto aesProcessor = new TElAESSymmetricCrypto(encAlgID, TSBSymmetricCryptoMode.cmCBC, self.GetCPM(), null);
			try
			{
				aesProcessor.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				TElSymmetricKeyMaterial symKeyMaterial = new TElSymmetricKeyMaterial(self.GetCPM());
				try
				{
					symKeyMaterial.Key = encKey;
					symKeyMaterial.IV = IV;
					aesProcessor.KeyMaterial = symKeyMaterial;
					int outSize = 0;
					SetLength(ref cipherText, 0);
					aesProcessor.Encrypt(Content, 0, GetLength(Content), ref cipherText, 0, ref outSize);
					SetLength(ref cipherText, outSize);
					aesProcessor.Encrypt(Content, 0, GetLength(Content), ref cipherText, 0, ref outSize);
					SetLength(ref cipherText, outSize);
				}
				finally
				{
					FreeAndNil(ref symKeyMaterial);
				}
			}
			finally
			{
				FreeAndNil(ref aesProcessor);
			}
			// Encrypts first and then computes the MAC over AAD || IV || ciphertext || AAD bit
			// length. This is the same input DecryptData_CBC checks, and the result is truncated
			// to half the CEK size.
			byte[] dataToHash = SBConcatMultipleArrays(new byte[][] { AD, IV, cipherText, GetByteArrayFromInt64BE(GetLength(AD) * 8L) });
			byte[] computedHMAC = self.CalcHMACSHA(hashAlgID, macKey, dataToHash);
			SetLength(ref computedHMAC, keyPartSize);
			self.EncryptSetCiphertext(cipherText, computedHMAC);
			ReleaseArray(ref encKey);
			ReleaseArray(ref macKey);
			ReleaseArray(ref cipherText);
			ReleaseArray(ref dataToHash);
			ReleaseArray(ref computedHMAC);
		}

		protected internal void EncryptData_GCM(byte[] Content, byte[] IV, byte[] AD)
		{
			TElJWEncryption self = this;
			byte[] cipherData = null;
			byte[] authTag = null;
			int cekSize = __Global.EncAlgBits[(int)(FEncAlgorithm)] / 8;
			int encAlgID = __Global.EncAlgID[(int)(FEncAlgorithm)];
			if (GetLength(FCEK) != cekSize)
				throw new EElJWCryptoError("Invalid key information");
			
			self.EncryptAES_GCM(encAlgID, Content, FCEK, IV, AD, ref cipherData, ref authTag);
			self.EncryptSetCiphertext(cipherData, authTag);
		}

		protected internal byte[] EncryptDeriveECDHKey(TElJWKey Key, int KeySize, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			TElJWKey ephemeralKey = new TElJWKey(this);
			byte[] zz;
			try
			{
				// The ephemeral key copies the recipient key's type and size, so the curves match
				// for the agreement.
				ephemeralKey.Generate(Key.KeyType, Key.Bits);
				// The recipient key acts as the public half and the new ephemeral key as the
				// secret half. The ephemeral public key is then published as "epk".
				zz = self.DeriveECDHKey(Key, ephemeralKey, FECDH_PartyUInfo, FECDH_PartyVInfo, KeySize);
				if (GetLength(FECDH_PartyUInfo) > 0)
					self.SetStringValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "apu", Base64ToBase64Url(Base64EncodeArray(FECDH_PartyUInfo, true)));
				
				if (GetLength(FECDH_PartyVInfo) > 0)
					self.SetStringValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "apv", Base64ToBase64Url(Base64EncodeArray(FECDH_PartyVInfo, true)));
				
				self.SetObjectValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "epk", ephemeralKey.SaveToJSON(true, true));
			}
			finally
			{
				{
					object T4 = ephemeralKey;
					FreeAndNil(ref T4);
					ephemeralKey = (TElJWKey)T4;
				}
			}
			return zz;
		}

		protected internal TSBJWKeyAlgorithm EncryptGetAlgorithm(TElJWKey Key)
		{
			// The KeyAlgorithm property takes precedence over what the key itself suggests. If
			// neither gives an algorithm, the call fails with "Invalid key type".
			TSBJWKeyAlgorithm result = FKeyAlgorithm;
			if (result == TSBJWKeyAlgorithm.jwkalUnknown)
				result = Key.GetKeyAlgorithm();
			
			if (result == TSBJWKeyAlgorithm.jwkalUnknown)
				throw new EElJWCryptoError("Invalid key type");
			
			return result;
		}

		protected internal void EncryptInitHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader)
		{
			// Empty plaintext is refused for every encryption path. This also avoids the
			// zero-length GCM output that DecryptAES_GCM treats as failure.
			if (GetLength(FData) == 0)
				throw new EElJWCryptoError("Cannot perform the operation on empty plaintext");
			
			// Copies the configured headers into working objects, so values added during
			// encryption do not change the configured ones.
			ProtectedHeader.Assign(FProtectedHeader);
			UnprotectedHeader.Assign(FUnprotectedHeader);
		}

		protected internal void EncryptPrepareCEK(TElJWKey Key, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			// Direct keys must already have the content algorithm's size, and ECDH-ES derives
			// exactly that size. Every other algorithm gets a fresh random CEK of that size.
			int cekSize = __Global.EncAlgBits[(int)(FEncAlgorithm)] / 8;
			switch (FActualKeyAlgorithm)
			{
				case TSBJWKeyAlgorithm.jwkalDirect:
					if (cekSize == GetLength(Key.KeyValue))
						FCEK = Key.KeyValue;
					else
						throw new EElJWCryptoError("Invalid key information");
					
					break;
				case TSBJWKeyAlgorithm.jwkalECDH_ES:
					FCEK = self.EncryptDeriveECDHKey(Key, cekSize, ProtectedHeader, UnprotectedHeader, PerRecipientHeader);
					break;
				default:
					FCEK = self.GetRandom(cekSize);
					break;
			}
		}

		protected internal byte[] EncryptPrepareIV()
		{
			TElJWEncryption self = this;
			// The IV length comes from the content algorithm's entry in EncIVSize.
			byte[] IV = self.GetRandom(__Global.EncIVSize[(int)(FEncAlgorithm)]);
			FEncodedIV = Base64ToBase64Url(Base64EncodeArray(IV, false));
			return IV;
		}

		protected internal void EncryptRecipient(TElJWKey Key, TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader)
		{
			TElJWEncryption self = this;
			self.UpdateHeadersFromKey(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, Key);
			// "alg" is written again after UpdateHeadersFromKey, so the chosen algorithm is what
			// ends up in the header.
			self.SetStringValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "alg", __Global.SKeyAlgorithmValues[(int)(FActualKeyAlgorithm)]);
			self.EncryptCEK(Key, ProtectedHeader, UnprotectedHeader, PerRecipientHeader);
		}

		protected internal void EncryptSetCiphertext(byte[] Value, byte[] AuthTag)
		{
			FEncodedCipherText = Base64ToBase64Url(Base64EncodeArray(Value, false));
			FEncodedAuthTag = Base64ToBase64Url(Base64EncodeArray(AuthTag, false));
		}

		/// <summary>
		/// Order matters: headers first, then the algorithm, the CEK, the wrapped key, and finally
		/// the data step, which uses and then releases the CEK.
		/// </summary>
		protected internal void EncryptSingleRecipient(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, byte[] AAD, TElJWKey Key)
		{
			TElJWEncryption self = this;
			if (Key == null)
				throw new EElJWCryptoError("Key must be provided");
			
			self.EncryptInitHeaders(ProtectedHeader, UnprotectedHeader);
			FActualKeyAlgorithm = self.EncryptGetAlgorithm(Key);
			self.EncryptPrepareCEK(Key, ProtectedHeader, UnprotectedHeader, null);
			self.EncryptRecipient(Key, ProtectedHeader, UnprotectedHeader, null);
			self.EncryptData(AAD, ProtectedHeader, UnprotectedHeader);
		}

		protected internal TElJsonObject GetAddAuthDataAsJSON()
		{
			return __Global.GetJSONObject(TElJsonEntity.Read(FAddAuthData), true);
		}

		protected internal string GetAddAuthDataAsString()
		{
			return UTF8ToStr(FAddAuthData);
		}

		protected internal string GetECDH_PartyUInfoAsString()
		{
			return UTF8ToStr(FECDH_PartyUInfo);
		}

		protected internal string GetECDH_PartyVInfoAsString()
		{
			return UTF8ToStr(FECDH_PartyVInfo);
		}
		
		protected internal bool IsDecryptionSuccess(TSBJWDecryptionResult AResult)
		{
			return (AResult == TSBJWDecryptionResult.jwdrSuccess);
		}
		
		/// <summary>
		/// True when at least one entry is jwdrSuccess. A null or empty array gives false.
		/// </summary>
		protected internal bool IsDecryptionSuccess(TSBJWDecryptionResult[] Results)
		{
			TElJWEncryption self = this;
			bool result = GetLength(Results) > 0;
			if (result)
			{
				result = false;
				for (int j = 0; j < GetLength(Results); j++)
				{
					if (self.IsDecryptionSuccess(Results[j]))
					{
						result = true;
						break;
					}
				}
				
			}
			return result;
		}

		protected internal void SetAddAuthDataAsJSON(TElJsonObject Value)
		{
			FAddAuthData = BytesOfString(Value.Write());
		}

		protected internal void SetAddAuthDataAsString(string Value)
		{
			FAddAuthData = StrToUTF8(Value);
		}

		protected internal void SetECDH_PartyUInfoAsString(string Value)
		{
			FECDH_PartyUInfo = StrToUTF8(Value);
		}

		protected internal void SetECDH_PartyVInfoAsString(string Value)
		{
			FECDH_PartyVInfo = StrToUTF8(Value);
		}

		protected internal void SetPBES2_IterationCount(int Value)
		{
			// Raises low values to the minimum. For example, 500 becomes 1000, while 5000 is kept.
			if (Value < 1000)
				FPBES2_IterationCount = 1000;
			else
				FPBES2_IterationCount = Value;
			
		}

		protected internal void SetPBES2_SaltSize(int Value)
		{
			// Raises low values to the minimum. For example, a salt size of 4 becomes 8.
			if (Value < 8)
				FPBES2_SaltSize = 8;
			else
				FPBES2_SaltSize = Value;
			
		}

		protected internal void SetPerRecipientHeaders(TElJsonArray Value)
		{
			FPerRecipientHeaders.Assign(Value);
		}

		protected internal void SetPerRecipientHeaderParams(string Value)
		{
			CheckHeaderParams(Value);
			FPerRecipientHeaderParams = Value;
			SetParamsList(FPerRecipientHeaderParamsList, Value);
		}

		protected internal static void SetupRSA(TElRSAPublicKeyCrypto Crypto, TSBJWKeyAlgorithm Algorithm)
		{
			// Sets the padding scheme for each RSA algorithm. RSA_OAEP_256 also sets a different
			// MGF algorithm and a 32-byte salt size. Other algorithms leave the crypto object
			// unchanged.
			switch (Algorithm)
			{
				case TSBJWKeyAlgorithm.jwkalRSA1_5:
					Crypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
					Crypto.MGFAlgorithm = 0;
					break;
				case TSBJWKeyAlgorithm.jwkalRSA_OAEP:
					Crypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
					Crypto.MGFAlgorithm = 0;
					break;
				case TSBJWKeyAlgorithm.jwkalRSA_OAEP_256:
					Crypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
					Crypto.MGFAlgorithm = 516;
					Crypto.SaltSize = 32;
					break;
			}
		}

		/// <summary>
		/// Class members take precedence over the static imports, so every GetLength call in this
		/// class comes here, and a null array counts as length 0.
		/// </summary>
		private static int GetLength(System.Array Value)
		{
			return Value != null ? Value.Length : 0;
		}

		/// <summary>
		/// Arrays of different lengths return false at once. For equal lengths, every byte is
		/// compared and the differences are ORed together, so the time taken does not depend on
		/// where a mismatch occurs.
		/// </summary>
		private static bool ConstantTimeEquals(byte[] A, byte[] B)
		{
			int len = GetLength(A);
			if (len != GetLength(B))
				return false;
			
			int diff = 0;
			for (int i = 0; i < len; i++)
				diff |= A[i] ^ B[i];
			
			return diff == 0;
		}

		/// <summary>
		/// Lets typed references go through the object-reference FreeAndNil from SBUtils without
		/// the caller having to cast.
		/// </summary>
		private static void FreeAndNil<T>(ref T Value) where T : class
		{
			object T4 = Value;
			SBUtils.__Global.FreeAndNil(ref T4);
			Value = (T)T4;
		}
	}
}
