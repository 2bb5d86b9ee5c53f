/*
 * Builds, parses, signs and verifies PKCS#10 certificate requests, and exports the request's
 * private key as PEM or PVK. Generate creates or checks the key material, sets both algorithm
 * identifiers and may add a SHA-1 subject key identifier. WriteCertificateRequest then encodes the
 * request info, signs it and wraps it, and the result is parsed back through LoadFromBuffer so
 * every field matches the encoded bytes. Loading runs LoadFromBuffer, then ParseRequest,
 * CreateKeyMaterial and ProcessAttributes, filling the name, attributes, extensions, key material,
 * signed bytes (FTBS) and signature. FSource holds the last encoded or loaded DER that the save
 * methods return. Many buffer methods take two passes: a first call reports the size, the buffer
 * is resized, and a second call fills it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBMSKeyBlob;
using SBTypes;
using SBX509;
using SBEncoding;
using SBRDN;
using SBPEM;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBPKCS7Utils;
using SBAlgorithmIdentifier;
using SBRandom;
using SBHashFunction;
using SBRC4;
using SBASN1;
using SBStreams;
using SBASN1Tree;
using SBStrUtils;
using SBCryptoProv;
using System.ComponentModel;
using SBX509Ext;

namespace SBPKCS10
{
	
	[PopulateAsyncMethods(true)]
	[ToolboxItem(true)]
	[ComVisible(true)]
	public class TElCertificateRequest : TSBControlBase
	{
		/// <summary>
		/// Bit flags kept in FOptions and tested with bitwise AND, so they combine. For example 1 |
		/// 4 = 5 turns on both the subject key identifier and UTF8 string tagging.
		/// </summary>
		private const short SB_PKCS10_OPTION_USE_SKID = 1;
		private const short SB_PKCS10_OPTION_LEGACY_EKU = 2;
		private const short SB_PKCS10_OPTION_UTF8_STRINGS = 4;
		
		/// <summary>
		/// Bit that SetupExtensions ORs into FExtensions.Included; it makes the extension writer
		/// emit the subject key identifier extension.
		/// </summary>
		private const int EXT_SUBJECT_KEY_IDENTIFIER = 2;
		
		/// <summary>
		/// DER tag bytes passed to CheckType while parsing. 48 is the constructed SEQUENCE tag and
		/// 160 is the context-specific [0] constructed tag that carries the request attributes.
		/// </summary>
		private const byte ASN1_TAG_BOOLEAN = 1;
		private const byte ASN1_TAG_INTEGER = 2;
		private const byte ASN1_TAG_BIT_STRING = 3;
		private const byte ASN1_TAG_OCTET_STRING = 4;
		private const byte ASN1_TAG_OBJECT_IDENTIFIER = 6;
		private const byte ASN1_TAG_SEQUENCE = 48;
		private const byte ASN1_TAG_A0 = 160;
		
		/// <summary>
		/// Integer algorithm codes. They are compared with the codes a caller passes to Generate
		/// and with the Algorithm property of identifier objects.
		/// </summary>
		private const int SB_ALGORITHM_AS_RSA = 0;
		private const int SB_ALGORITHM_AS_DSA = 4;
		private const int SB_ALGORITHM_AS_RSASSAPSS = 11;
		private const int SB_ALGORITHM_AS_EC = 21;
		private const int SB_ALGORITHM_AS_GOST94 = 23;
		private const int SB_ALGORITHM_AS_GOST2001 = 24;
		private const int SB_ALGORITHM_SGN_DSA_SHA1 = 5;
		private const int SB_ALGORITHM_SGN_DSA_SHA256 = 35;
		private const int SB_CERT_ALGORITHM_RECOMMENDED_ECDSA = 16;
		private const int SB_ALGORITHM_PK_GOST94 = 29700;
		private const int SB_ALGORITHM_DGST_SHA1 = 28929;
		private const int SB_ALGORITHM_UNKNOWN = 65535;
		private const int SB_CERT_ALGORITHM_UNKNOWN = 32767;
		
		private const int SB_SBSYMMETRIC_ALGORITHM_AES256 = 28675;
		private const int SB_SBSYMMETRIC_ALGORITHM_NULL = 28682;
		
		/// <summary>
		/// Return values of DetectCertReqFileFormat. A result of 0 means neither the binary parse
		/// nor the PEM parse succeeded.
		/// </summary>
		private const int SB_CERTIFICATE_FILE_TYPE_BIN = 1;
		private const int SB_CERTIFICATE_FILE_TYPE_PEM = 2;
		
		/// <summary>
		/// When a password is given, SaveKeyToBufferPVK writes SALT_SIZE random bytes between the
		/// PVK header and the key blob.
		/// </summary>
		private const int SALT_SIZE = 16;
		private const uint MAGIC_NO = 0xB0B5F11E;
		private const byte PVK_ALGTYPE_RSA = 1;
		private const byte PVK_ALGTYPE_DSA = 2;
		private const uint PVK_KEYTYPE_PRIVATEEXCHANGE = 1;
		private const uint PVK_KEYTYPE_PRIVATESIGNATURE = 2;
		
		/// <summary>
		/// Status codes returned by the PVK save and key load methods, which report failures this
		/// way instead of throwing.
		/// </summary>
		private const int ERROR_SUCCESS = 0;
		private const int SB_X509_ERROR_NO_PRIVATE_KEY = 20483;
		private const int SB_X509_ERROR_UNSUPPORTED_ALGORITHM = 20484;
		private const int SB_X509_ERROR_INVALID_PRIVATE_KEY = 20485;
		private const int SB_X509_ERROR_INTERNAL_ERROR = 20486;
		private const int SB_X509_ERROR_BUFFER_TOO_SMALL = 20487;
		
		/// <summary>
		/// Encoded request from the last Generate or successful load. SaveToBuffer copies from it,
		/// and ClearInfo empties it before a parse, so it stays empty if that parse fails.
		/// </summary>
		private byte[] FSource;
		private TElRelativeDistinguishedName FName;
		private TElPKCS7Attributes FAttributes;
		private int FVersion;
		/// <summary>
		/// Raw subject public key bytes from the last parse, with a leading zero unused-bits byte
		/// removed.
		/// </summary>
		private byte[] FPublicKey;
		private TElAlgorithmIdentifier FSignatureAlgorithmIdentifier;
		private TElAlgorithmIdentifier FAlgorithmIdentifier;
		private byte[] FSignature;
		private TElCertificateExtensions FExtensions;
		/// <summary>
		/// Owned by this object and freed whenever it is replaced. It can hold a private key after
		/// Generate or a key load, but only a public key right after a request is parsed.
		/// </summary>
		private TElPublicKeyMaterial FKeyMaterial;
		/// <summary>
		/// Exact DER bytes of CertificationRequestInfo, copied out of the parsed input.
		/// ValidateSignature hashes these bytes instead of a re-encoding, so retagging the subject
		/// later does not change what gets verified.
		/// </summary>
		private byte[] FTBS;
		private short FOptions;
		/// <summary>
		/// When true, Generate keeps the existing FKeyMaterial instead of creating a new key, and
		/// checks that it holds a secret key of the requested type.
		/// </summary>
		private bool FPreserveKeyMaterial;
		
		/// <summary>
		/// Resets parsed state before a load. The name, attribute and extension containers are
		/// emptied in place and kept, while the algorithm identifiers and key material are freed
		/// and set to null.
		/// </summary>
		protected void ClearInfo()
		{
			
			this.FName.Count = 0;
			this.FAttributes.Count = 0;
			this.FVersion = 0;
			SBUtils.__Global.SetLength(ref this.FPublicKey, 0);
			SBUtils.__Global.SetLength(ref this.FSignature, 0);
			
			
			if (this.FAlgorithmIdentifier != null)
			{
				object tempObj = this.FAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
				
			}
			
			if (this.FSignatureAlgorithmIdentifier != null)
			{
				object tempObj = this.FSignatureAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
				
			}
			
			
			if (this.FKeyMaterial != null)
			{
				object tempObj = this.FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FKeyMaterial = (TElPublicKeyMaterial) tempObj;
				
			}
			
			SBUtils.__Global.SetLength(ref this.FSource, 0);
			this.FExtensions.ClearExtensions();
		}
		
		/// <summary>
		/// Produces the outer CertificationRequest SEQUENCE. The info must be encoded first because
		/// the signature is computed over exactly those bytes. Sign also sets FSignature, which
		/// WriteSignature then wraps.
		/// </summary>
		protected byte[] WriteCertificateRequest()
		{
			
			TElCertificateRequest self = this;
			byte[][] Lst = null;
			
			SBUtils.__Global.SetLength(ref Lst, 3);
			Lst[0] = self.WriteCertificationRequestInfo();
			this.FSignature = self.Sign(Lst[0]);
			Lst[1] = self.WriteSignatureAlgorithm();
			Lst[2] = self.WriteSignature();
			
			byte[] result = SBASN1.__Global.WriteArraySequence(Lst);
			Lst = null;
			return result;
		}
		
		/// <summary>
		/// Encodes the version, subject, SubjectPublicKeyInfo and [0] attribute block in the order
		/// PKCS#10 gives for CertificationRequestInfo.
		/// </summary>
		protected byte[] WriteCertificationRequestInfo()
		{
			
			TElCertificateRequest self = this;
			byte[][] Lst = null;
			
			SBUtils.__Global.SetLength(ref Lst, 4);
			// The second argument is the ASN.1 INTEGER tag. The value comes from FVersion, which
			// ParseRequest sets from the first content byte.
			Lst[0] = SBASN1.__Global.WriteInteger(this.FVersion, (byte) 2);
			Lst[1] = self.WriteName(this.FName);
			Lst[2] = self.WriteSubjectPublicKeyInfo();
			Lst[3] = self.WriteAttributes();
			
			byte[] result = SBASN1.__Global.WriteArraySequence(Lst);
			Lst = null;
			return result;
		}
		
		/// <summary>
		/// Returns empty bytes when no signature algorithm is set. Otherwise the first SaveToBuffer
		/// call, made with a null buffer and Size 0, only reports the length, and the second call
		/// fills the resized buffer.
		/// </summary>
		protected byte[] WriteSignatureAlgorithm()
		{
			byte[] result = default(byte[]);
			if (this.FSignatureAlgorithmIdentifier == null)
			{
				
				result = SBUtils.__Global.EmptyArray();
				return result;
				
			}
			int Size = 0;
			this.FSignatureAlgorithmIdentifier.SaveToBuffer(ref result, ref Size);
			
			SBUtils.__Global.SetLength(ref result, Size);
			if (Size > 0)
			{
				this.FSignatureAlgorithmIdentifier.SaveToBuffer(ref result, ref Size);
				
				SBUtils.__Global.SetLength(ref result, Size);
				
			}
			
			return result;
			
		}
		
		protected byte[] WriteSignature()
		{
			// The signature is wrapped as an ASN.1 BIT STRING. On the way back in, ParseRequest
			// drops a leading zero byte from the bit string content before storing FSignature.
			byte[] result = SBASN1.__Global.WriteBitString(this.FSignature);
			return result;
		}
		
		/// <summary>
		/// Encodes a distinguished name. If SaveToTag fails, the result stays an empty array and no
		/// exception is raised.
		/// </summary>
		protected byte[] WriteName(TElRelativeDistinguishedName Name)
		{
			int i;
			// With the UTF8-strings option, which the constructor sets by default, every RDN tag
			// is overwritten before encoding. Email attributes get tag 22 (IA5String), the
			// country tag 19 (PrintableString, as X.520 defines it) and all others get tag 12
			// (UTF8String). This changes the caller's Subject object itself, not a copy.
			if ((this.FOptions & SB_PKCS10_OPTION_UTF8_STRINGS) != 0)
			{
				for (i = 0; i < Name.Count; i++)
				{
					if (SBUtils.__Global.CompareContent(Name.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_EMAIL))
					{
						Name.set_Tags(i, 22);
					}
					else if (SBUtils.__Global.CompareContent(Name.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_COUNTRY))
					{
						Name.set_Tags(i, 19);
					}
					else
					{
						Name.set_Tags(i, 12);
					}
				}
				
			}
			
			byte[] result = SBUtils.__Global.EmptyArray();
			
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			
			try
			{
				if (Name.SaveToTag(Tag))
				{
					// i starts at 0 so the first SaveToBuffer call only measures. The buffer is
					// then sized to i and filled by the second call.
					i = 0;
					
					Tag.SaveToBuffer(ref result, ref i);
					
					SBUtils.__Global.SetLength(ref result, i);
					Tag.SaveToBuffer(ref result, ref i);
					
					SBUtils.__Global.SetLength(ref result, i);
				}
				
			}
			
			finally { object tempObj1 = Tag; SBUtils.__Global.FreeAndNil(ref tempObj1); Tag = (TElASN1ConstrainedTag) tempObj1; }
			return result;
		}
		
		/// <summary>
		/// Encodes SEQUENCE { algorithm identifier, BIT STRING public key }, and returns empty
		/// bytes when no key algorithm is set. RSA material has RawPublicKey set before saving, the
		/// same mode CreateKeyMaterial uses when reading the key back.
		/// </summary>
		protected byte[] WriteSubjectPublicKeyInfo()
		{
			byte[][] Lst = null;
			
			byte[] OutData = null;
			
			byte[] AlgBuf = null;
			byte[] result;
			if (this.FAlgorithmIdentifier == null)
			{
				
				result = SBUtils.__Global.EmptyArray();
				return result;
				
			}
			try
			{
				if (this.FKeyMaterial is TElRSAKeyMaterial)
				{
					((TElRSAKeyMaterial) this.FKeyMaterial).RawPublicKey = true;
					
				}
				
				int i = 0;
				
				// Two-pass save: the first call with a null buffer reports the length in i, and
				// the second fills OutData after it is resized.
				this.FKeyMaterial.SavePublic(ref OutData, 0, ref i);
				
				SBUtils.__Global.SetLength(ref OutData, i);
				this.FKeyMaterial.SavePublic(ref OutData, 0, ref i);
				
				SBUtils.__Global.SetLength(ref OutData, i);
				
				OutData = SBASN1.__Global.WriteBitString(OutData);
				
				i = 0;
				
				// i is reset to 0 so this identifier save also starts with a size query.
				this.FAlgorithmIdentifier.SaveToBuffer(ref AlgBuf, ref i);
				
				SBUtils.__Global.SetLength(ref AlgBuf, i);
				this.FAlgorithmIdentifier.SaveToBuffer(ref AlgBuf, ref i);
				
				SBUtils.__Global.SetLength(ref AlgBuf, i);
				
				SBUtils.__Global.SetLength(ref Lst, 2);
				Lst[0] = AlgBuf;
				Lst[1] = OutData;
				
				result = SBASN1.__Global.WriteArraySequence(Lst);
			}
			
			finally { SBUtils.__Global.ReleaseArrays(ref OutData, ref AlgBuf); Lst = null; }
			return result;
		}
		
		/// <summary>
		/// Encodes the [0] attribute block. Each FAttributes entry becomes SEQUENCE { OID, SET of
		/// its values }, and the values go in as already-encoded bytes. The scratch arrays Tmp and
		/// TmpLst are reused on every pass; this works because each entry is fully encoded before
		/// the next pass overwrites them.
		/// </summary>
		protected byte[] WriteAttributes()
		{
			
			TElCertificateRequest self = this;
			byte[][] Result = null;
			
			byte[][] Tmp = null;
			
			byte[][] TmpLst = null;
			
			try
			{
				SBUtils.__Global.SetLength(ref Result, this.FAttributes.Count);
				
				SBUtils.__Global.SetLength(ref TmpLst, 1);
				SBUtils.__Global.SetLength(ref Tmp, 2);
				
				for (int i = 0; i < this.FAttributes.Count; i++)
				{
					Tmp[0] = SBASN1.__Global.WriteOID(this.FAttributes[i]);
					
					// TmpLst is resized to the value count of the current attribute, so an
					// attribute with no values produces an empty SET.
					SBUtils.__Global.SetLength(ref TmpLst, this.FAttributes.get_Values(i).Count);
					
					for (int j = 0; j < this.FAttributes.get_Values(i).Count; j++)
					{
						TmpLst[j] = this.FAttributes.get_Values(i)[j];
					}
					
					Tmp[1] = SBASN1.__Global.WriteSet(TmpLst);
					Result[i] = SBASN1.__Global.WriteArraySequence(Tmp);
				}
				
				// An extension request is appended when any standard extension is flagged in
				// Included or any other extension exists. Result grows by one slot, and
				// WriteExtensionRequest fills that last slot using Tmp and TmpLst as scratch
				// space.
				if (this.FExtensions.Included == 0 ? this.FExtensions.OtherCount > 0 : true)
				{
					SBUtils.__Global.SetLength(ref Result, (Result != null ? Result.Length : 0) + 1);
					
					self.WriteExtensionRequest(Tmp, TmpLst, Result);
				}
				
				// WriteA0 wraps the list in the [0] context tag that ParseRequest accepts as the
				// optional fourth field of the request info.
				return SBASN1.__Global.WriteA0(Result);
			}
			
			finally { Result = null; Tmp = null; TmpLst = null; }
		}
		
		/// <summary>
		/// Signs S with FKeyMaterial under FSignatureAlgorithmIdentifier. InputIsHash is false, so
		/// the engine hashes S itself using the identifier's hash algorithm. It throws when the
		/// identifier or the key is missing, or when the identifier is not a signature algorithm.
		/// </summary>
		protected byte[] Sign(byte[] S)
		{
			if (this.FSignatureAlgorithmIdentifier != null ? !(this.FKeyMaterial != null) : true)
			{
				throw new EElCertificateRequestError("Private key is not available");
			}
			
			if (!this.FSignatureAlgorithmIdentifier.IsSignatureAlgorithm)
			{
				throw new EElCertificateRequestError("Invalid signature algorithm");
			}
			
			TElPublicKeyCryptoFactory Factory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider) null);
			TElPublicKeyCrypto CryptoEngine;
			
			try
			{
				// CreateInstance can return null for an algorithm the factory does not handle.
				// That case is reported below as an invalid public key algorithm.
				CryptoEngine = Factory.CreateInstance(this.FSignatureAlgorithmIdentifier.Algorithm);
			}
			
			finally { object tempObj = Factory; SBUtils.__Global.FreeAndNil(ref tempObj); Factory = (TElPublicKeyCryptoFactory) tempObj; }
			if (CryptoEngine == null)
			{
				throw new EElCertificateRequestError("Invalid public key algorithm");
			}
			
			int OutBufSize;
			byte[] Signature = null;
			
			try
			{
				CryptoEngine.KeyMaterial = this.FKeyMaterial;
				
				CryptoEngine.InputIsHash = false;
				
				CryptoEngine.HashAlgorithm = this.FSignatureAlgorithmIdentifier.SignatureHashAlgorithm;
				// RSA signing turns on UseAlgorithmPrefix, and ValidateSignature sets the same
				// flag on RSA engines so signing and verification agree.
				if (this.FSignatureAlgorithmIdentifier is TElRSAAlgorithmIdentifier)
				{
					((TElRSAPublicKeyCrypto) CryptoEngine).UseAlgorithmPrefix = true;
					
				}
				
				// For RSA-PSS, the parameters held by the signature identifier are loaded into the
				// engine before signing.
				if (this.FSignatureAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
				{
					
					CryptoEngine.LoadParameters(this.FSignatureAlgorithmIdentifier);
					
				}
				
				
				// With OutBufSize 0, the first SignDetached call only reports the signature
				// length. The second call fills the resized array.
				OutBufSize = 0;
				CryptoEngine.SignDetached(S, 0, S != null ? S.Length : 0, ref Signature, 0, ref OutBufSize);
				SBUtils.__Global.SetLength(ref Signature, OutBufSize);
				
				CryptoEngine.SignDetached(S, 0, S != null ? S.Length : 0, ref Signature, 0, ref OutBufSize);
				SBUtils.__Global.SetLength(ref Signature, OutBufSize);
			}
			
			finally { object tempObj1 = CryptoEngine; SBUtils.__Global.FreeAndNil(ref tempObj1); CryptoEngine = (TElPublicKeyCrypto) tempObj1; }
			return Signature;
		}
		
		/// <summary>
		/// Looks for attributes with either extension-request OID and parses the first value of
		/// each. The expected shape is a SEQUENCE of Extension SEQUENCE { OID, optional BOOLEAN
		/// critical, OCTET STRING value }, and each entry found is handed to the reader, which
		/// fills FExtensions. Entries of any other shape are skipped without error, but an
		/// extension-request attribute with no values throws.
		/// </summary>
		protected void ProcessAttributes()
		{
			for (int i = 0; i < this.FAttributes.Count; i++)
			{
				if (SBUtils.__Global.CompareContent(this.FAttributes[i], SBConstants.__Global.SB_OID_CERT_EXTENSIONS) || SBUtils.__Global.CompareContent(this.FAttributes[i], SBConstants.__Global.SB_OID_CERT_EXTENSIONS_MS))
				{
					
					TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
					TElExtensionReader Reader = new TElExtensionReader(this.FExtensions, false);
					try
					{
						if (this.FAttributes.get_Values(i).Count == 0)
						{
							throw new EElCertificateRequestError("Invalid PKCS10 data");
						}
						
						byte[] OutData = this.FAttributes.get_Values(i)[0];
						if (Tag.LoadFromBuffer(OutData))
						{
							if (Tag.Count == 1 && Tag.GetField(0).CheckType(ASN1_TAG_SEQUENCE, true))
							{
								
								TElASN1ConstrainedTag TmpTag = (TElASN1ConstrainedTag) Tag.GetField(0);
								
								for (int j = 0; j < TmpTag.Count; j++)
								{
									if (TmpTag.GetField(j).CheckType(ASN1_TAG_SEQUENCE, true))
									{
										
										TElASN1ConstrainedTag TmpTag2 = (TElASN1ConstrainedTag) TmpTag.GetField(j);
										
										int k = 0;
										// k walks the fields of one extension so the optional
										// critical flag can be skipped when it is absent.
										if (k < TmpTag2.Count ? TmpTag2.GetField(k).CheckType(ASN1_TAG_OBJECT_IDENTIFIER, false) : false)
										{
											byte[] Id = ((TElASN1SimpleTag) TmpTag2.GetField(k)).Content;
											
											k = k + 1;
											TElASN1SimpleTag SimpleField;
											bool Critical;
											if (k < TmpTag2.Count ? TmpTag2.GetField(k).CheckType(ASN1_TAG_BOOLEAN, false) : false)
											{
												
												SimpleField = (TElASN1SimpleTag) TmpTag2.GetField(k);
												
												// Critical is true only for one content byte equal
												// to 255, the DER encoding of TRUE. A content byte
												// of 1, or content of any other length, counts as
												// not critical.
												Critical = (SimpleField.Content != null ? SimpleField.Content.Length : 0) == 1 ? SimpleField.Content[0] == 255 : false;
												
												k = k + 1;
											}
											else
											{
												Critical = false;
											}
											
											// An extension with no OCTET STRING after its OID (and
											// optional flag) is ignored.
											if (k < TmpTag2.Count ? TmpTag2.GetField(k).CheckType(ASN1_TAG_OCTET_STRING, false) : false)
											{
												byte[] Content = ((TElASN1SimpleTag) TmpTag2.GetField(k)).Content;
												Reader.ParseExtension(Id, Critical, Content);
											}
											
										}
										
									}
								}
								
							}
						}
					}
					
					finally { object tempObj1 = Tag; SBUtils.__Global.FreeAndNil(ref tempObj1); Tag = (TElASN1ConstrainedTag) tempObj1; object tempObj2 = Reader; SBUtils.__Global.FreeAndNil(ref tempObj2); Reader = (TElExtensionReader) tempObj2; }
				}
			}
			
		}
		
		/// <summary>
		/// Builds key material for a parsed public key from its algorithm identifier. RSA, RSA-PSS
		/// and RSA-OAEP all use RSA material in raw public key mode. Any algorithm not listed gives
		/// null, so FKeyMaterial stays null after such a parse. Parameters from the identifier are
		/// loaded before the key bytes.
		/// </summary>
		protected TElPublicKeyMaterial CreateKeyMaterial(byte[] KeyBlob, TElAlgorithmIdentifier KeyAlgorithm)
		{
			TElPublicKeyMaterial result;
			if (KeyAlgorithm is TElRSAAlgorithmIdentifier || KeyAlgorithm is TElRSAPSSAlgorithmIdentifier || KeyAlgorithm is TElRSAOAEPAlgorithmIdentifier)
			{
				result = new TElRSAKeyMaterial();
				((TElRSAKeyMaterial) result).RawPublicKey = true;
			}
			else if (KeyAlgorithm is TElDSAAlgorithmIdentifier)
			{
				result = new TElDSAKeyMaterial();
				
			}
			else if (KeyAlgorithm is TElECAlgorithmIdentifier)
			{
				result = new TElECKeyMaterial();
				
			}
			else if (KeyAlgorithm.Algorithm == SB_ALGORITHM_AS_GOST94)
			{
				result = new TElGOST94KeyMaterial();
				
			}
			else if (KeyAlgorithm.Algorithm == SB_ALGORITHM_AS_GOST2001)
			{
				result = new TElGOST2001KeyMaterial();
				
			}
			else
			{
				result = null;
			}
			
			if (result != null)
			{
				result.LoadParameters(KeyAlgorithm);
				((TElPublicKeyMaterial) result).LoadPublic(KeyBlob, 0, KeyBlob != null ? KeyBlob.Length : 0);
				
			}
			
			return result;
		}
		
		/// <summary>
		/// When the USE_SKID option is set, flags the subject key identifier extension and sets it
		/// to the SHA-1 hash of the saved public key bytes. The `is` test is false for null, so
		/// without key material nothing happens. Generate calls this before encoding the request.
		/// </summary>
		protected void SetupExtensions()
		{
			byte[] KeyData = null;
			
			int size;
			
			TElHashFunction Hash;
			
			byte[] Key;
			
			try
			{
				if ((SB_PKCS10_OPTION_USE_SKID & this.FOptions) == SB_PKCS10_OPTION_USE_SKID && this.FKeyMaterial is TElPublicKeyMaterial)
				{
					this.FExtensions.Included = this.FExtensions.Included | EXT_SUBJECT_KEY_IDENTIFIER;
					size = 0;
					
					this.FKeyMaterial.SavePublic(ref KeyData, 0, ref size);
					
					SBUtils.__Global.SetLength(ref KeyData, size);
					this.FKeyMaterial.SavePublic(ref KeyData, 0, ref size);
					
					Hash = new TElHashFunction(SB_ALGORITHM_DGST_SHA1, (TElCustomCryptoProvider) null);
					try
					{
						
						// Only size bytes are hashed, the length reported by the second SavePublic
						// call.
						Hash.Update(KeyData, 0, size);
						Key = Hash.Finish();
					}
					
					finally { object tempObj1 = Hash; SBUtils.__Global.FreeAndNil(ref tempObj1); Hash = (TElHashFunction) tempObj1; }
					this.FExtensions.SubjectKeyIdentifier.KeyIdentifier = Key;
				}
				
			}
			
			finally { KeyData = null; Key = null; }
		}
		
		/// <summary>
		/// Runs after a key is loaded. It frees both identifiers and builds a new public key
		/// identifier only for RSA, DSA or EC material, filling it through SaveParameters. Any
		/// other key type leaves FAlgorithmIdentifier null. The signature identifier is always left
		/// null here, so Generate has to set one before anything can be signed.
		/// </summary>
		protected void AdjustAlgorithmValues()
		{
			
			if (this.FKeyMaterial == null)
			{
				return;
				
			}
			
			if (this.FAlgorithmIdentifier != null)
			{
				object tempObj = this.FAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
				
			}
			
			if (this.FSignatureAlgorithmIdentifier != null)
			{
				object tempObj = this.FSignatureAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
				
			}
			
			if (this.FKeyMaterial is TElRSAKeyMaterial)
			{
				this.FAlgorithmIdentifier = new TElRSAAlgorithmIdentifier();
				
			}
			else if (this.FKeyMaterial is TElDSAKeyMaterial)
			{
				this.FAlgorithmIdentifier = new TElDSAAlgorithmIdentifier();
				
			}
			else if (this.FKeyMaterial is TElECKeyMaterial)
			{
				this.FAlgorithmIdentifier = new TElECAlgorithmIdentifier();
				
			}
			
			if (this.FAlgorithmIdentifier != null)
			{
				this.FKeyMaterial.SaveParameters(this.FAlgorithmIdentifier);
				
			}
		}
		
		/// <summary>
		/// Picks the DSA signature hash from the key size. Any nonzero size up to 1024 gives
		/// DSA-SHA1, 1025 to 3072 gives DSA-SHA256, and 0 or more than 3072 keeps the caller's
		/// choice. For example, Bits = 2048 returns SB_ALGORITHM_SGN_DSA_SHA256.
		/// </summary>
		protected int AdjustDSASignatureAlgorithm(int Bits, int SignatureAlgorithm)
		{
			int result;
			if (Bits == 0)
			{
				result = SignatureAlgorithm;
			}
			else if (Bits <= 1024)
			{
				result = SB_ALGORITHM_SGN_DSA_SHA1;
			}
			else if (Bits <= 2048)
			{
				result = SB_ALGORITHM_SGN_DSA_SHA256;
			}
			else if (Bits <= 3072)
			{
				result = SB_ALGORITHM_SGN_DSA_SHA256;
			}
			else
			{
				result = SignatureAlgorithm;
			}
			
			return result;
		}
		
		/// <summary>
		/// Size in bits reported by the key material, or 0 when there is none.
		/// </summary>
		protected int GetPublicKeySize()
		{
			int result;
			if (this.FKeyMaterial != null)
			{
				result = this.FKeyMaterial.Bits;
			}
			else
			{
				result = 0;
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns SB_ALGORITHM_UNKNOWN until a signature identifier exists; GetPublicKeyAlgorithm
		/// below does the same for the key identifier.
		/// </summary>
		protected int GetSignatureAlgorithm()
		{
			int result;
			if (this.FSignatureAlgorithmIdentifier != null)
			{
				result = this.FSignatureAlgorithmIdentifier.Algorithm;
			}
			else
			{
				result = SB_ALGORITHM_UNKNOWN;
			}
			
			return result;
		}
		
		protected int GetPublicKeyAlgorithm()
		{
			int result;
			if (this.FAlgorithmIdentifier != null)
			{
				result = this.FAlgorithmIdentifier.Algorithm;
			}
			else
			{
				result = SB_ALGORITHM_UNKNOWN;
			}
			
			return result;
		}
		
		/// <summary>
		/// Starts with UTF8 string tagging as the only option, no key material and no algorithm
		/// identifiers. FSource stays null until a load or Generate, and SaveToBuffer treats null
		/// as length 0.
		/// </summary>
		public TElCertificateRequest(TSBComponentBase Owner) : base()
		{
			
			FName = new TElRelativeDistinguishedName();
			FAttributes = new TElPKCS7Attributes();
			FExtensions = new TElCertificateExtensions();
			
			FDisposed = false;
			
			this.FKeyMaterial = null;
			this.FSignatureAlgorithmIdentifier = null;
			this.FAlgorithmIdentifier = null;
			FOptions = SB_PKCS10_OPTION_UTF8_STRINGS;
			this.FPreserveKeyMaterial = false;
			
		}
		
		public TElCertificateRequest() : this((TSBComponentBase) null)
		{
		}
		
		/// <summary>
		/// Frees the key material, both identifiers, and the extension, name and attribute
		/// containers, releases the byte arrays, and only then calls base.Destroy.
		/// </summary>
		public override void Destroy()
		{
			if (this.FKeyMaterial != null)
			{
				object tempObj = this.FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FKeyMaterial = (TElPublicKeyMaterial) tempObj;
				
			}
			
			if (this.FSignatureAlgorithmIdentifier != null)
			{
				object tempObj = this.FSignatureAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
				
			}
			
			if (this.FAlgorithmIdentifier != null)
			{
				object tempObj = this.FAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
				
			}
			
			object tempObj1 = FExtensions;
			SBUtils.__Global.FreeAndNil(ref tempObj1);
			FExtensions = (TElCertificateExtensions) tempObj1;
			object tempObj2 = FName;
			SBUtils.__Global.FreeAndNil(ref tempObj2);
			FName = (TElRelativeDistinguishedName) tempObj2;
			object tempObj3 = FAttributes;
			SBUtils.__Global.FreeAndNil(ref tempObj3);
			FAttributes = (TElPKCS7Attributes) tempObj3;
			
			SBUtils.__Global.ReleaseArrays(ref FSource, ref this.FPublicKey, ref this.FSignature, ref this.FTBS);
			
			base.Destroy();
		}
		
		/// <summary>
		/// Opens the file read-only with shared reads and delegates to the stream overload. If
		/// DefaultExceptionHandler returns false, the exception is dropped and 0 is returned.
		/// </summary>
		public static int DetectCertReqFileFormat(string FileName)
		{
			int result = 0;
			try
			{
				System.IO.FileStream FStream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
				try
				{
					result = TElCertificateRequest.DetectCertReqFileFormat(FStream);
				}
				
				finally { FStream.Close(); }
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				
			}
			
			return result;
		}
		
		/// <summary>
		/// Copies the rest of the stream into memory and puts the caller's position back, so the
		/// caller's stream is left where it was. It tries a binary load on a temporary request,
		/// then a PEM load, returning 1, 2, or 0 when both fail quietly. LoadFromBuffer also
		/// accepts bare base64, so base64 without PEM armor is reported as binary.
		/// </summary>
		public static int DetectCertReqFileFormat(System.IO.Stream Stream)
		{
			int result = 0;
			
			System.IO.MemoryStream MemStream = new System.IO.MemoryStream();
			try
			{
				
				// The position is cast to int, so this expects stream positions that fit in an
				// int.
				int Pos = (int) Stream.Position;
				SBStreams.__Global.CopyStream(Stream, MemStream, Stream.Length - Stream.Position);
				MemStream.Position = 0;
				
				Stream.Position = Pos;
				
				TElCertificateRequest TmpReq = new TElCertificateRequest((TSBComponentBase) null);
				try
				{
					try
					{
						
						TmpReq.LoadFromStream(MemStream);
						result = SB_CERTIFICATE_FILE_TYPE_BIN;
						
						return result;
					}
					catch (System.Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
						{
							throw;
						}
						
					}
					
					
					// Rewinds because the failed binary attempt has already read MemStream to the
					// end.
					MemStream.Position = 0;
					try
					{
						
						TmpReq.LoadFromStreamPEM(MemStream);
						result = SB_CERTIFICATE_FILE_TYPE_PEM;
						
						return result;
					}
					catch (System.Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
						{
							throw;
						}
						
					}
					
				}
				finally { object tempObj1 = TmpReq; SBUtils.__Global.FreeAndNil(ref tempObj1); TmpReq = (TElCertificateRequest) tempObj1; }
			}
			
			finally { MemStream.Close(); }
			
			return result;
		}
		
		/// <summary>
		/// After the license check, decodes UTF-16 base64, plain base64 or raw DER, then parses
		/// exactly one top-level element. FSource keeps only that element's Size bytes, so any
		/// trailing data is dropped. ClearInfo runs before parsing, so a failed load leaves the
		/// object cleared.
		/// </summary>
		public void LoadFromBuffer(byte[] Buffer)
		{
			
			TElCertificateRequest self = this;
			byte[] OutBuf = null;
			
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			
			try
			{
				int OutBufSize;
				if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer, 0, (Buffer != null) ? Buffer.Length : 0))
				{
					// Base64 decodes to fewer bytes than its input, so the input length is a safe
					// upper bound. The decode call then sets OutBufSize to the real decoded
					// length.
					OutBufSize = (Buffer != null) ? Buffer.Length : 0;
					SBUtils.__Global.SetLength(ref OutBuf, OutBufSize);
					
					SBEncoding.__Global.Base64UnicodeDecode(Buffer, ref OutBuf, ref OutBufSize);
					
				}
				else if (SBPEM.__Global.IsBase64Sequence(Buffer, 0, (Buffer != null) ? Buffer.Length : 0))
				{
					OutBufSize = (Buffer != null) ? Buffer.Length : 0;
					SBUtils.__Global.SetLength(ref OutBuf, OutBufSize);
					
					SBEncoding.__Global.Base64Decode(Buffer, ref OutBuf, ref OutBufSize);
					
				}
				else
				{
					OutBuf = SBUtils.__Global.CloneArray(Buffer);
					
					OutBufSize = (Buffer != null) ? Buffer.Length : 0;
				}
				
				
				self.ClearInfo();
				TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
				int Size;
				try
				{
					// Size is the byte length of the first element; a value of zero or less means
					// the buffer did not hold one.
					Size = Tag.LoadFromBufferSingle(OutBuf, 0, OutBufSize);
					if (Size > 0)
					{
						if (Tag.Count == 1 && Tag.GetField(0).CheckType(ASN1_TAG_SEQUENCE, true))
						{
							// OutBuf is passed along so ParseRequest can copy the raw signed bytes
							// out by offset.
							self.ParseRequest((TElASN1ConstrainedTag) Tag.GetField(0), OutBuf);
						}
						else
						{
							self.RaiseInvalidData();
						}
					}
					else
					{
						self.RaiseInvalidData();
					}
					
				}
				
				finally { object tempObj3 = Tag; SBUtils.__Global.FreeAndNil(ref tempObj3); Tag = (TElASN1ConstrainedTag) tempObj3; }
				FSource = SBUtils.__Global.CloneArray(OutBuf, 0, Size);
			}
			
			finally { SBUtils.__Global.ReleaseArray(ref OutBuf); }
		}
		
		/// <summary>
		/// Decodes PEM with an empty passphrase in two passes, size query first and then the real
		/// decode. A nonzero code throws. The label returned in Description is not checked, so PEM
		/// with any label is accepted.
		/// </summary>
		public void LoadFromBufferPEM(byte[] Buffer)
		{
			
			TElCertificateRequest self = this;
			string Description = null;
			
			byte[] OutVal = null;
			
			int OutSize = 0;
			
			SBPEM.__Global.Decode(Buffer, ref OutVal, "", ref OutSize, ref Description);
			
			SBUtils.__Global.SetLength(ref OutVal, OutSize);
			int Code = SBPEM.__Global.Decode(Buffer, ref OutVal, "", ref OutSize, ref Description);
			if (Code != 0)
			{
				throw new EElCertificateRequestError("Invalid PEM data");
			}
			
			self.LoadFromBuffer(OutVal);
			SBUtils.__Global.ReleaseArray(ref OutVal);
		}
		
		/// <summary>
		/// A Count of 0 means everything from the current position to the end of the stream. The
		/// bytes are then parsed by LoadFromBuffer.
		/// </summary>
		public void LoadFromStream(System.IO.Stream Stream, int Count = 0)
		{
			
			TElCertificateRequest self = this;
			byte[] Buf = null;
			
			if (Count == 0)
			{
				Count = (int) (Stream.Length - Stream.Position);
				
			}
			
			SBUtils.__Global.SetLength(ref Buf, Count);
			Stream.Read(Buf, 0, (Buf != null) ? Buf.Length : 0);
			self.LoadFromBuffer(Buf);
			
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		
		/// <summary>
		/// Same as LoadFromStream, except the bytes are decoded as PEM first.
		/// </summary>
		public void LoadFromStreamPEM(System.IO.Stream Stream, int Count = 0)
		{
			
			TElCertificateRequest self = this;
			byte[] Buf = null;
			
			if (Count == 0)
			{
				Count = (int) (Stream.Length - Stream.Position);
				
			}
			
			SBUtils.__Global.SetLength(ref Buf, Count);
			Stream.Read(Buf, 0, (Buf != null) ? Buf.Length : 0);
			self.LoadFromBufferPEM(Buf);
			
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		
		/// <summary>
		/// Generates a request from integer algorithm codes. It replaces both identifiers, creates
		/// or checks the key, writes parameters and extensions, encodes and signs the request, and
		/// then reparses it. DSA codes may have their signature algorithm changed to fit the key
		/// size.
		/// </summary>
		public void Generate(int PublicKeyAlgorithm, int Bits, int SignatureAlgorithm)
		{
			
			TElCertificateRequest self = this;
			byte[] Empty = null;
			
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			try
			{
				if (this.FSignatureAlgorithmIdentifier != null)
				{
					object tempObj = this.FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					this.FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
					
				}
				
				if (this.FAlgorithmIdentifier != null)
				{
					object tempObj = this.FAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					this.FAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
					
				}
				
				if (PublicKeyAlgorithm == SB_ALGORITHM_AS_DSA)
				{
					
					SignatureAlgorithm = self.AdjustDSASignatureAlgorithm(Bits, SignatureAlgorithm);
				}
				
				this.FSignatureAlgorithmIdentifier = TElAlgorithmIdentifier.CreateByAlgorithm(SignatureAlgorithm);
				this.FAlgorithmIdentifier = TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm);
				// Without PreserveKeyMaterial, the old key is freed and a new one of the requested
				// type is generated with Bits. For EC, Bits picks the curve: ≤192 secp192r1, ≤224
				// secp224r1, ≤256 secp256r1, ≤384 secp384r1, otherwise secp521r1. For example,
				// Bits = 300 selects secp384r1.
				if (!this.FPreserveKeyMaterial)
				{
					if (this.FKeyMaterial != null)
					{
						object tempObj = this.FKeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						this.FKeyMaterial = (TElPublicKeyMaterial) tempObj;
						
					}
					
					if (PublicKeyAlgorithm == SB_ALGORITHM_AS_RSA || PublicKeyAlgorithm == SB_ALGORITHM_AS_RSASSAPSS)
					{
						this.FKeyMaterial = new TElRSAKeyMaterial();
						
					}
					else if (PublicKeyAlgorithm == SB_ALGORITHM_AS_DSA)
					{
						this.FKeyMaterial = new TElDSAKeyMaterial();
						
					}
					else if (PublicKeyAlgorithm == SB_ALGORITHM_AS_EC)
					{
						this.FKeyMaterial = new TElECKeyMaterial();
						if (Bits <= 192)
						{
							((TElECKeyMaterial) this.FKeyMaterial).CurveOID = (byte[]) SBConstants.__Global.SB_OID_EC_SECP192R1;
							
						}
						else if (Bits <= 224)
						{
							((TElECKeyMaterial) this.FKeyMaterial).CurveOID = (byte[]) SBConstants.__Global.SB_OID_EC_SECP224R1;
							
						}
						else if (Bits <= 256)
						{
							((TElECKeyMaterial) this.FKeyMaterial).CurveOID = (byte[]) SBConstants.__Global.SB_OID_EC_SECP256R1;
							
						}
						else if (Bits <= 384)
						{
							((TElECKeyMaterial) this.FKeyMaterial).CurveOID = (byte[]) SBConstants.__Global.SB_OID_EC_SECP384R1;
							
						}
						else
						{
							((TElECKeyMaterial) this.FKeyMaterial).CurveOID = (byte[]) SBConstants.__Global.SB_OID_EC_SECP521R1;
							
						}
						
					}
					else if (PublicKeyAlgorithm == SB_ALGORITHM_AS_GOST94)
					{
						this.FKeyMaterial = new TElGOST94KeyMaterial();
						
					}
					else if (PublicKeyAlgorithm == SB_ALGORITHM_AS_GOST2001)
					{
						this.FKeyMaterial = new TElGOST2001KeyMaterial();
						
					}
					else
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
					
					this.FKeyMaterial.Generate(Bits);
					
				}
				else
				{
					
					// With PreserveKeyMaterial, the existing key must be present, must contain a
					// secret key, and must match the family of the requested algorithm.
					if (this.FKeyMaterial == null)
					{
						throw new EElCertificateRequestError("Private key is not available");
						
					}
					
					if (this.FKeyMaterial is TElPublicKeyMaterial ? !this.FKeyMaterial.SecretKey : false)
					{
						throw new EElCertificateRequestError("Private key is not available");
						
					}
					
					if ((PublicKeyAlgorithm == SB_ALGORITHM_AS_RSA || PublicKeyAlgorithm == SB_ALGORITHM_AS_RSASSAPSS) ? !(this.FKeyMaterial is TElRSAKeyMaterial) : false)
					{
						
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
					if (PublicKeyAlgorithm == SB_ALGORITHM_AS_DSA ? !(this.FKeyMaterial is TElDSAKeyMaterial) : false)
					{
						
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
					if (PublicKeyAlgorithm == SB_ALGORITHM_AS_EC ? !(this.FKeyMaterial is TElECKeyMaterial) : false)
					{
						
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
					if (PublicKeyAlgorithm == SB_ALGORITHM_AS_GOST94 ? !(this.FKeyMaterial is TElGOST94KeyMaterial) : false)
					{
						
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
					if (PublicKeyAlgorithm == SB_ALGORITHM_AS_GOST2001 ? !(this.FKeyMaterial is TElGOST2001KeyMaterial) : false)
					{
						
						throw new EElCertificateRequestError("Invalid public key algorithm");
						
					}
					
				}
				
				
				// The key's parameters are written into the public key identifier so the encoded
				// SubjectPublicKeyInfo carries them.
				this.FKeyMaterial.SaveParameters(this.FAlgorithmIdentifier);
				self.SetupExtensions();
				
				// Empty holds the freshly signed DER, which is also copied into FSource.
				Empty = self.WriteCertificateRequest();
				
				SBUtils.__Global.SetLength(ref FSource, Empty != null ? Empty.Length : 0);
				
				SBUtils.__Global.SBMove(Empty, 0, FSource, 0, FSource != null ? FSource.Length : 0);
				
				// The key is cloned before LoadFromBuffer because loading frees FKeyMaterial and
				// replaces it with public material rebuilt from the encoding. The clone is put
				// back afterwards, so the generated key is still there for the key save methods.
				TElPublicKeyMaterial tempC = this.FKeyMaterial.Clone() as TElPublicKeyMaterial;
				// Reparsing sets FTBS, FSignature, the identifiers and FSource from the encoded
				// bytes, so ValidateSignature works right after Generate.
				self.LoadFromBuffer(Empty);
				if (this.FKeyMaterial != null)
				{
					object tempObj = this.FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					this.FKeyMaterial = (TElPublicKeyMaterial) tempObj;
					
				}
				
				this.FKeyMaterial = tempC;
			}
			
			finally { SBUtils.__Global.ReleaseArray(ref Empty); }
		}
		
		/// <summary>
		/// Overload that takes identifier objects. It stores clones of both, so the caller keeps
		/// ownership of the arguments. Otherwise it follows the same create-or-check, encode,
		/// reparse and restore steps as the integer overload.
		/// </summary>
		public void Generate(TElAlgorithmIdentifier PublicKeyAlgorithm, int Bits, TElAlgorithmIdentifier SignatureAlgorithm)
		{
			
			TElCertificateRequest self = this;
			byte[] Empty = null;
			
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			try
			{
				if (this.FSignatureAlgorithmIdentifier != null)
				{
					object tempObj = this.FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					this.FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
					
				}
				
				if (this.FAlgorithmIdentifier != null)
				{
					object tempObj = this.FAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					this.FAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
					
				}
				
				this.FSignatureAlgorithmIdentifier = SignatureAlgorithm.Clone();
				this.FAlgorithmIdentifier = PublicKeyAlgorithm.Clone();
				if (!this.FPreserveKeyMaterial)
				{
					
					if (this.FKeyMaterial != null)
					{
						object tempObj = this.FKeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						this.FKeyMaterial = (TElPublicKeyMaterial) tempObj;
						
					}
					
					if (PublicKeyAlgorithm is TElRSAAlgorithmIdentifier || PublicKeyAlgorithm is TElRSAPSSAlgorithmIdentifier)
					{
						this.FKeyMaterial = new TElRSAKeyMaterial();
						
						// RSA-PSS parameters are loaded into the new RSA material both before and
						// after key generation.
						if (PublicKeyAlgorithm is TElRSAPSSAlgorithmIdentifier)
						{
							
							this.FKeyMaterial.LoadParameters(PublicKeyAlgorithm);
							
						}
						
					}
					else if (PublicKeyAlgorithm is TElDSAAlgorithmIdentifier)
					{
						this.FKeyMaterial = new TElDSAKeyMaterial();
						
					}
					else if (PublicKeyAlgorithm is TElECAlgorithmIdentifier)
					{
						this.FKeyMaterial = new TElECKeyMaterial();
						((TElECKeyMaterial) this.FKeyMaterial).LoadParameters(PublicKeyAlgorithm);
						
					}
					else if (PublicKeyAlgorithm is TElGOST3410AlgorithmIdentifier)
					{
						
						if (PublicKeyAlgorithm.Algorithm == SB_ALGORITHM_PK_GOST94)
						{
							this.FKeyMaterial = new TElGOST94KeyMaterial();
							
						}
						else
						{
							this.FKeyMaterial = new TElGOST2001KeyMaterial();
						}
						
						this.FKeyMaterial.LoadParameters(PublicKeyAlgorithm);
						
					}
					else
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
					this.FKeyMaterial.Generate(Bits);
					
					if (PublicKeyAlgorithm is TElRSAPSSAlgorithmIdentifier)
					{
						
						this.FKeyMaterial.LoadParameters(PublicKeyAlgorithm);
						
					}
					
				}
				else
				{
					
					if (this.FKeyMaterial == null)
					{
						throw new EElCertificateRequestError("Private key is not available");
						
					}
					
					if (this.FKeyMaterial is TElPublicKeyMaterial ? !this.FKeyMaterial.SecretKey : false)
					{
						throw new EElCertificateRequestError("Private key is not available");
						
					}
					
					if ((PublicKeyAlgorithm is TElRSAAlgorithmIdentifier || PublicKeyAlgorithm is TElRSAOAEPAlgorithmIdentifier) ? !(this.FKeyMaterial is TElRSAKeyMaterial) : false)
					{
						
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
					if (PublicKeyAlgorithm is TElDSAAlgorithmIdentifier ? !(this.FKeyMaterial is TElDSAKeyMaterial) : false)
					{
						
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
					if (PublicKeyAlgorithm is TElECAlgorithmIdentifier ? !(this.FKeyMaterial is TElECKeyMaterial) : false)
					{
						
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
					if (PublicKeyAlgorithm.Algorithm == SB_ALGORITHM_AS_GOST94 ? !(this.FKeyMaterial is TElGOST94KeyMaterial) : false)
					{
						
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
					if (PublicKeyAlgorithm.Algorithm == SB_ALGORITHM_AS_GOST2001 ? !(this.FKeyMaterial is TElGOST2001KeyMaterial) : false)
					{
						
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					
				}
				
				
				this.FKeyMaterial.SaveParameters(this.FAlgorithmIdentifier);
				self.SetupExtensions();
				
				Empty = self.WriteCertificateRequest();
				
				SBUtils.__Global.SetLength(ref FSource, Empty != null ? Empty.Length : 0);
				
				SBUtils.__Global.SBMove(Empty, 0, FSource, 0, FSource != null ? FSource.Length : 0);
				
				// Same clone-and-restore as in the integer overload: LoadFromBuffer replaces
				// FKeyMaterial with public material from the encoding.
				TElPublicKeyMaterial tempC = this.FKeyMaterial.Clone() as TElPublicKeyMaterial;
				self.LoadFromBuffer(Empty);
				if (this.FKeyMaterial != null)
				{
					object tempObj = this.FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					this.FKeyMaterial = (TElPublicKeyMaterial) tempObj;
					
				}
				
				this.FKeyMaterial = tempC;
			}
			
			finally { SBUtils.__Global.ReleaseArray(ref Empty); }
		}
		
		/// <summary>
		/// Writes the bytes of FSource. Nothing is written if no request has been generated or
		/// loaded yet.
		/// </summary>
		public void SaveToStream(System.IO.Stream Stream)
		{
			
			TElCertificateRequest self = this;
			byte[] Temp;
			
			self.SaveToBuffer(out Temp);
			Stream.Write(Temp, 0, (Temp != null) ? Temp.Length : 0);
			
			SBUtils.__Global.ReleaseArray(ref Temp);
		}
		
		/// <summary>
		/// Writes the private key as produced by GetPrivateKey. Without a secret key, the buffer is
		/// empty and nothing is written.
		/// </summary>
		public void SaveKeyToStream(System.IO.Stream Stream)
		{
			
			TElCertificateRequest self = this;
			byte[] Temp;
			
			self.GetPrivateKey(out Temp);
			Stream.Write(Temp, 0, (Temp != null) ? Temp.Length : 0);
			
			SBUtils.__Global.ReleaseArray(ref Temp);
		}
		
		/// <summary>
		/// Size -1 tells the two-argument overload to allocate Buffer to the exact length itself.
		/// </summary>
		public bool SaveToBuffer(out byte[] Buffer)
		{
			
			TElCertificateRequest self = this;
			int Empty = -1;
			
			Buffer = null;
			return self.SaveToBuffer(ref Buffer, ref Empty);
		}
		
		/// <summary>
		/// Size -1 allocates Buffer to the length of FSource and copies into it. A Size smaller
		/// than FSource sets Size to the needed length and returns false without copying; otherwise
		/// the bytes go into the caller's buffer and Size is set. For example, a 600-byte FSource
		/// with Size 512 returns false and sets Size to 600.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			
			bool result;
			if (Size < (FSource != null ? FSource.Length : 0) && Size != -1)
			{
				Size = FSource != null ? FSource.Length : 0;
				result = false;
			}
			else
			{
				if (Size == -1)
				{
					Size = FSource != null ? FSource.Length : 0;
					
					SBUtils.__Global.SetLength(ref Buffer, Size);
					
				}
				else
				{
					Size = FSource != null ? FSource.Length : 0;
				}
				
				SBUtils.__Global.SBMove(FSource, 0, Buffer, 0, Size);
				result = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// Calls once to learn the size and returns early if that fails. Otherwise it resizes
		/// Buffer, encodes again and trims Buffer to the final Size.
		/// </summary>
		public bool SaveToBufferPEM(out byte[] Buffer)
		{
			
			TElCertificateRequest self = this;
			int Size = -1;
			
			Buffer = null;
			bool result = self.SaveToBufferPEM(ref Buffer, ref Size);
			if (!result)
			{
				return result;
				
			}
			
			SBUtils.__Global.SetLength(ref Buffer, Size);
			result = self.SaveToBufferPEM(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			
			return result;
		}
		
		/// <summary>
		/// Takes the DER from SaveToBuffer and PEM-encodes it under the CERTIFICATE REQUEST label
		/// without encryption.
		/// </summary>
		public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size)
		{
			
			TElCertificateRequest self = this;
			byte[] ToSave = null;
			
			self.SaveToBuffer(out ToSave);
			bool result = SBPEM.__Global.Encode(ToSave, ref Buffer, ref Size, "CERTIFICATE REQUEST", false, "");
			SBUtils.__Global.ReleaseArray(ref ToSave);
			
			return result;
		}
		
		public void SaveToStreamPEM(System.IO.Stream Stream)
		{
			
			TElCertificateRequest self = this;
			byte[] Temp = null;
			
			int Size = 0;
			
			// Size query with an empty buffer; the second call fills Temp, and Size bytes are
			// written.
			self.SaveToBufferPEM(ref Temp, ref Size);
			
			SBUtils.__Global.SetLength(ref Temp, Size);
			self.SaveToBufferPEM(ref Temp, ref Size);
			Stream.Write(Temp, 0, Size);
			
			SBUtils.__Global.ReleaseArray(ref Temp);
		}
		
		/// <summary>
		/// A non-empty passphrase selects AES-256 in CBC mode. A null or empty passphrase selects
		/// the null algorithm, giving unencrypted PEM.
		/// </summary>
		public void SaveKeyToStreamPEM(System.IO.Stream Stream, string Passphrase)
		{
			if ((Passphrase != null ? Passphrase.Length : 0) > 0)
			{
				
				this.SaveKeyToStreamPEM(Stream, SB_SBSYMMETRIC_ALGORITHM_AES256, TSBSymmetricCryptoMode.cmCBC, Passphrase);
			}
			else
			{
				
				this.SaveKeyToStreamPEM(Stream, SB_SBSYMMETRIC_ALGORITHM_NULL, TSBSymmetricCryptoMode.cmDefault, Passphrase);
			}
		}
		
		public void SaveKeyToStreamPEM(System.IO.Stream Stream, int EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode, string Passphrase)
		{
			
			TElCertificateRequest self = this;
			byte[] KeyData = null;
			
			int Size = 0;
			
			self.SaveKeyToBufferPEM(ref KeyData, EncryptionAlgorithm, EncryptionMode, ref Size, Passphrase);
			
			SBUtils.__Global.SetLength(ref KeyData, Size);
			self.SaveKeyToBufferPEM(ref KeyData, EncryptionAlgorithm, EncryptionMode, ref Size, Passphrase);
			Stream.Write(KeyData, 0, Size);
			
			SBUtils.__Global.ReleaseArray(ref KeyData);
		}
		
		/// <summary>
		/// Same passphrase rule as the stream overload: AES-256 CBC for a non-empty passphrase, the
		/// null algorithm otherwise.
		/// </summary>
		public bool SaveKeyToBufferPEM(out byte[] Buffer, string Passphrase)
		{
			bool result;
			if ((Passphrase != null ? Passphrase.Length : 0) > 0)
			{
				result = this.SaveKeyToBufferPEM(out Buffer, SB_SBSYMMETRIC_ALGORITHM_AES256, TSBSymmetricCryptoMode.cmCBC, Passphrase);
			}
			else
			{
				result = this.SaveKeyToBufferPEM(out Buffer, SB_SBSYMMETRIC_ALGORITHM_NULL, TSBSymmetricCryptoMode.cmDefault, Passphrase);
			}
			
			return result;
		}
		
		/// <summary>
		/// Starts from an empty buffer and Size 0 to measure, resizes, encodes, and trims Buffer to
		/// the final Size.
		/// </summary>
		public bool SaveKeyToBufferPEM(out byte[] Buffer, int EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode, string Passphrase)
		{
			
			TElCertificateRequest self = this;
			Buffer = null;
			SBUtils.__Global.SetLength(ref Buffer, 0);
			
			int Size = 0;
			
			self.SaveKeyToBufferPEM(ref Buffer, EncryptionAlgorithm, EncryptionMode, ref Size, Passphrase);
			
			SBUtils.__Global.SetLength(ref Buffer, Size);
			bool result = self.SaveKeyToBufferPEM(ref Buffer, EncryptionAlgorithm, EncryptionMode, ref Size, Passphrase);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			
			return result;
		}
		
		/// <summary>
		/// This overload always asks for AES-256 CBC, even when Passphrase is empty.
		/// </summary>
		public bool SaveKeyToBufferPEM(ref byte[] Buffer, ref int Size, string Passphrase)
		{
			
			TElCertificateRequest self = this;
			return self.SaveKeyToBufferPEM(ref Buffer, SB_SBSYMMETRIC_ALGORITHM_AES256, TSBSymmetricCryptoMode.cmCBC, ref Size, Passphrase);
		}
		
		/// <summary>
		/// Gets the private key DER and returns false when there is none. It then picks the PEM
		/// label from the key type and encodes, with encryption if an algorithm is given. Both GOST
		/// key types share one label, and unknown types get the generic PRIVATE KEY label.
		/// </summary>
		public bool SaveKeyToBufferPEM(ref byte[] Buffer, int EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode, ref int Size, string Passphrase)
		{
			
			TElCertificateRequest self = this;
			byte[] KeyData = null;
			
			bool result = false;
			
			int KeyDataSize = 0;
			// With KeyDataSize 0 this call only measures. A size still 0 afterwards means there is
			// no secret key.
			self.SaveKeyToBuffer(ref KeyData, ref KeyDataSize);
			if (KeyDataSize == 0)
			{
				return result;
			}
			
			try
			{
				
				SBUtils.__Global.SetLength(ref KeyData, KeyDataSize);
				self.SaveKeyToBuffer(ref KeyData, ref KeyDataSize);
				
				SBUtils.__Global.SetLength(ref KeyData, KeyDataSize);
				string Header;
				if (this.FKeyMaterial is TElRSAKeyMaterial)
				{
					Header = "RSA PRIVATE KEY";
					
				}
				else if (this.FKeyMaterial is TElDSAKeyMaterial)
				{
					Header = "DSA PRIVATE KEY";
				}
				else if (this.FKeyMaterial is TElECKeyMaterial)
				{
					Header = "EC PRIVATE KEY";
				}
				else if (this.FKeyMaterial is TElGOST94KeyMaterial)
				{
					Header = "GOST PRIVATE KEY";
				}
				else if (this.FKeyMaterial is TElGOST2001KeyMaterial)
				{
					Header = "GOST PRIVATE KEY";
				}
				else
				{
					Header = "PRIVATE KEY";
				}
				
				result = SBPEM.__Global.EncodeEx(KeyData, ref Buffer, ref Size, Header, EncryptionAlgorithm, EncryptionMode, Passphrase);
			}
			
			finally { SBUtils.__Global.ReleaseArray(ref KeyData); }
			
			return result;
		}
		
		/// <summary>
		/// Measures with Size 0, resizes, and returns the status of the second call with Buffer
		/// trimmed to Size.
		/// </summary>
		public int SaveKeyToBufferPVK(out byte[] Buffer, string Password, bool UseStrongEncryption = true)
		{
			
			TElCertificateRequest self = this;
			int Size = 0;
			
			Buffer = null;
			int result = self.SaveKeyToBufferPVK(ref Buffer, ref Size, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			
			result = self.SaveKeyToBufferPVK(ref Buffer, ref Size, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			
			return result;
		}
		
		/// <summary>
		/// Writes the PVK layout: header, then the salt when a password is given, then the key blob
		/// from WriteMSKeyBlob. With a password, the blob from offset 8 on is RC4-encrypted with a
		/// key derived from the password and salt, and the first 8 bytes stay plain. Only RSA and
		/// DSA keys are supported. A small buffer gets SB_X509_ERROR_BUFFER_TOO_SMALL with Size set
		/// to the needed total.
		/// </summary>
		public unsafe int SaveKeyToBufferPVK(ref byte[] Buffer, ref int Size, string Password, bool UseStrongEncryption = true)
		{
			
			TElCertificateRequest self = this;
			byte[] KeyData = null;
			
			byte[] KeyBlob = null;
			
			byte[] Salt = null;
			
			byte[] DeriveKey = null;
			
			byte[] EncryptedBlob = null;
			
			try
			{
				
				int KeyDataSize = 0;
				
				self.SaveKeyToBuffer(ref KeyData, ref KeyDataSize);
				if (KeyDataSize == 0)
				{
					
					return SB_X509_ERROR_NO_PRIVATE_KEY;
					
				}
				
				SBUtils.__Global.SetLength(ref KeyData, KeyDataSize);
				if (!self.SaveKeyToBuffer(ref KeyData, ref KeyDataSize))
				{
					
					return SB_X509_ERROR_NO_PRIVATE_KEY;
				}
				
				SBUtils.__Global.SetLength(ref KeyData, KeyDataSize);
				byte AlgId;
				// PublicKeyAlgorithm reads FAlgorithmIdentifier, so a request without a key
				// identifier is reported as unsupported.
				if (this.PublicKeyAlgorithm == SB_ALGORITHM_AS_RSA)
				{
					AlgId = PVK_ALGTYPE_RSA;
				}
				else if (this.PublicKeyAlgorithm == SB_ALGORITHM_AS_DSA)
				{
					AlgId = PVK_ALGTYPE_DSA;
				}
				else
				{
					
					return SB_X509_ERROR_UNSUPPORTED_ALGORITHM;
				}
				
				int KeyBlobSize = 0;
				
				SBMSKeyBlob.__Global.WriteMSKeyBlob(KeyData, ref KeyBlob, ref KeyBlobSize, AlgId);
				if (KeyBlobSize <= 0)
				{
					
					return SB_X509_ERROR_INVALID_PRIVATE_KEY;
				}
				
				SBUtils.__Global.SetLength(ref KeyBlob, KeyBlobSize);
				if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(KeyData, ref KeyBlob, ref KeyBlobSize, AlgId))
				{
					
					return SB_X509_ERROR_INVALID_PRIVATE_KEY;
				}
				
				// The blob must be at least 8 bytes, the plain part kept in front of the encrypted
				// area.
				if (KeyBlobSize < 8)
				{
					
					return SB_X509_ERROR_INTERNAL_ERROR;
				}
				
				TPVKHeader Header = new TPVKHeader();
				if ((Password != null ? Password.Length : 0) > 0)
				{
					// Needed size is blob plus salt plus header. For example, a 600-byte blob
					// needs 616 bytes plus sizeof(TPVKHeader).
					if (Size < KeyBlobSize + SALT_SIZE + sizeof(TPVKHeader))
					{
						
						Size = KeyBlobSize + SALT_SIZE + sizeof(TPVKHeader);
						return SB_X509_ERROR_BUFFER_TOO_SMALL;
					}
					
					Salt = self.GenerateSalt();
					
					// The last argument is the inverse of UseStrongEncryption, so passing false
					// selects the weaker derived key.
					DeriveKey = SBX509.__Global.PVK_DeriveKey(SBUtils.__Global.BytesOfString(Password), Salt, !UseStrongEncryption);
					
					SBUtils.__Global.SetLength(ref EncryptedBlob, KeyBlobSize - 8);
					
					SBUtils.__Global.SBMove(KeyBlob, 8, EncryptedBlob, 0, EncryptedBlob != null ? EncryptedBlob.Length : 0);
					
					self.RC4Encrypt(DeriveKey, ref EncryptedBlob);
					
					SBUtils.__Global.SBMove(EncryptedBlob, 0, KeyBlob, 8, KeyBlobSize - 8);
					
					Header.encrypted = 1;
					Header.saltlen = SALT_SIZE;
				}
				else
				{
					if (Size < KeyBlobSize + sizeof(TPVKHeader))
					{
						
						Size = KeyBlobSize + sizeof(TPVKHeader);
						return SB_X509_ERROR_BUFFER_TOO_SMALL;
					}
					
					Header.encrypted = 0;
					Header.saltlen = 0;
				}
				
				
				Header.magic = MAGIC_NO;
				Header.reserved = 0;
				// RSA keys are marked as exchange keys, DSA keys as signature keys.
				if (AlgId == PVK_ALGTYPE_RSA)
				{
					Header.keytype = PVK_KEYTYPE_PRIVATEEXCHANGE;
				}
				else
				{
					Header.keytype = PVK_KEYTYPE_PRIVATESIGNATURE;
				}
				
				Header.keylen = (uint) KeyBlobSize;
				
				SBUtils.__Global.SBMove(SBX509.__Global.PVKHeaderToByteArray(Header), 0, Buffer, 0, sizeof(TPVKHeader));
				
				// Without a password saltlen is 0, so nothing is copied from the null Salt.
				SBUtils.__Global.SBMove(Salt, 0, Buffer, sizeof(TPVKHeader), (int) Header.saltlen);
				
				SBUtils.__Global.SBMove(KeyBlob, 0, Buffer, sizeof(TPVKHeader) + (int) Header.saltlen, KeyBlobSize);
				
				Size = sizeof(TPVKHeader) + (int) Header.saltlen + KeyBlobSize;
				return ERROR_SUCCESS;
			}
			
			finally { SBUtils.__Global.ReleaseArrays(ref KeyData, ref KeyBlob, ref EncryptedBlob, ref Salt, ref DeriveKey); }
		}
		
		/// <summary>
		/// Two-pass save; the stream is written only when the second call returns ERROR_SUCCESS
		/// (0).
		/// </summary>
		public int SaveKeyToStreamPVK(System.IO.Stream Stream, string Password, bool UseStrongEncryption = true)
		{
			
			TElCertificateRequest self = this;
			byte[] KeyData = null;
			int Size = 0;
			
			int result = self.SaveKeyToBufferPVK(ref KeyData, ref Size, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref KeyData, Size);
			
			result = self.SaveKeyToBufferPVK(ref KeyData, ref Size, Password, UseStrongEncryption);
			if (result == 0)
			{
				Stream.Write(KeyData, 0, Size);
			}
			
			SBUtils.__Global.ReleaseArray(ref KeyData);
			
			return result;
		}
		
		/// <summary>
		/// Parses a private key with an empty passphrase through the factory. A parse exception
		/// returns SB_X509_ERROR_INVALID_PRIVATE_KEY unless the handler rethrows it. On success the
		/// old key is freed and AdjustAlgorithmValues rebuilds the identifiers, which also clears
		/// the signature identifier.
		/// </summary>
		public int LoadKeyFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			
			TElCertificateRequest self = this;
			TElPublicKeyMaterial Key;
			try
			{
				
				TElPublicKeyCryptoFactory Factory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider) null);
				try
				{
					
					Key = Factory.CreateKeyInstance(Buffer, StartIndex, Size, "");
				}
				
				finally { object tempObj = Factory; SBUtils.__Global.FreeAndNil(ref tempObj); Factory = (TElPublicKeyCryptoFactory) tempObj; }
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				
				return SB_X509_ERROR_INVALID_PRIVATE_KEY;
			}
			
			
			
			if (this.FKeyMaterial != null)
			{
				object tempObj1 = this.FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObj1);
				this.FKeyMaterial = (TElPublicKeyMaterial) tempObj1;
				
			}
			
			this.FKeyMaterial = Key;
			
			self.AdjustAlgorithmValues();
			
			return ERROR_SUCCESS;
		}
		
		/// <summary>
		/// Same as LoadKeyFromBuffer but passes Passphrase to the factory, for encrypted key data.
		/// </summary>
		public int LoadKeyFromBufferPEM(byte[] Buffer, int StartIndex, int Size, string Passphrase)
		{
			
			TElCertificateRequest self = this;
			TElPublicKeyMaterial Key;
			try
			{
				
				TElPublicKeyCryptoFactory Factory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider) null);
				try
				{
					
					Key = Factory.CreateKeyInstance(Buffer, StartIndex, Size, Passphrase);
				}
				
				finally { object tempObj = Factory; SBUtils.__Global.FreeAndNil(ref tempObj); Factory = (TElPublicKeyCryptoFactory) tempObj; }
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				
				return SB_X509_ERROR_INVALID_PRIVATE_KEY;
			}
			
			
			
			if (this.FKeyMaterial != null)
			{
				object tempObj1 = this.FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObj1);
				this.FKeyMaterial = (TElPublicKeyMaterial) tempObj1;
				
			}
			
			this.FKeyMaterial = Key;
			
			self.AdjustAlgorithmValues();
			
			return ERROR_SUCCESS;
		}
		
		/// <summary>
		/// A Count of 0 reads the rest of the stream; otherwise it is capped to what remains. For
		/// example, Count 1000 with 300 bytes left reads 300.
		/// </summary>
		public int LoadKeyFromStream(System.IO.Stream Stream, int Count = 0)
		{
			
			byte[] Buffer = null;
			
			if (Count == 0)
			{
				Count = (int) (Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int) SBUtils.__Global.Min((long) Count, Stream.Length - Stream.Position);
			}
			
			SBUtils.__Global.SetLength(ref Buffer, Count);
			Stream.Read(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
			
			TElCertificateRequest self = this;
			int result = self.LoadKeyFromBuffer(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
			
			SBUtils.__Global.ReleaseArray(ref Buffer);
			
			return result;
		}
		
		public int LoadKeyFromStreamPEM(System.IO.Stream Stream, string Passphrase, int Count = 0)
		{
			
			byte[] Buffer = null;
			
			if (Count == 0)
			{
				Count = (int) (Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int) SBUtils.__Global.Min((long) Count, Stream.Length - Stream.Position);
			}
			
			SBUtils.__Global.SetLength(ref Buffer, Count);
			Stream.Read(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
			
			TElCertificateRequest self = this;
			int result = self.LoadKeyFromBufferPEM(Buffer, 0, (Buffer != null) ? Buffer.Length : 0, Passphrase);
			
			SBUtils.__Global.ReleaseArray(ref Buffer);
			
			return result;
		}
		
		/// <summary>
		/// Verifies FSignature over FTBS with FKeyMaterial. The hash algorithm comes from the type
		/// of the signature identifier; it hashes FTBS itself, then tells the engine InputIsHash.
		/// Returns false when there is no identifier, the hash is unsupported, or no engine exists
		/// for the algorithm.
		/// </summary>
		public bool ValidateSignature()
		{
			
			byte[] Hash = default(byte[]);
			
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			
			bool result;
			if (this.FSignatureAlgorithmIdentifier == null)
			{
				result = false;
				return result;
			}
			
			try
			{
				int Algorithm;
				if (this.FSignatureAlgorithmIdentifier is TElRSAAlgorithmIdentifier)
				{
					Algorithm = ((TElRSAAlgorithmIdentifier) this.FSignatureAlgorithmIdentifier).HashAlgorithm;
				}
				else if (this.FSignatureAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
				{
					Algorithm = ((TElRSAPSSAlgorithmIdentifier) this.FSignatureAlgorithmIdentifier).HashAlgorithm;
				}
				else if (this.FSignatureAlgorithmIdentifier is TElDSAAlgorithmIdentifier)
				{
					Algorithm = ((TElDSAAlgorithmIdentifier) this.FSignatureAlgorithmIdentifier).SignatureHashAlgorithm;
				}
				else if (this.FSignatureAlgorithmIdentifier is TElECDSAAlgorithmIdentifier)
				{
					// For the recommended-ECDSA code, the hash is the one the EC key recommends,
					// which requires EC key material.
					if (this.FSignatureAlgorithmIdentifier.Algorithm == SB_CERT_ALGORITHM_RECOMMENDED_ECDSA)
					{
						Algorithm = (this.FKeyMaterial as TElECKeyMaterial).RecommendedHashAlgorithm;
					}
					else
					{
						Algorithm = ((TElECDSAAlgorithmIdentifier) this.FSignatureAlgorithmIdentifier).HashAlgorithm;
					}
					
				}
				else if (this.FSignatureAlgorithmIdentifier is TElGOST3411WithGOST3410AlgorithmIdentifier)
				{
					Algorithm = ((TElGOST3411WithGOST3410AlgorithmIdentifier) this.FSignatureAlgorithmIdentifier).SignatureHashAlgorithm;
				}
				else
				{
					Algorithm = SB_CERT_ALGORITHM_UNKNOWN;
				}
				
				
				// SB_CERT_ALGORITHM_UNKNOWN from an unrecognised identifier type ends here with
				// false, provided the hash check rejects it.
				if (!TElHashFunction.IsAlgorithmSupported(Algorithm, (TElCustomCryptoProvider) null))
				{
					result = false;
					return result;
				}
				
				TElHashFunction Hasher = new TElHashFunction(Algorithm, (TElCustomCryptoProvider) null);
				try
				{
					
					Hasher.Update(this.FTBS, 0, this.FTBS != null ? this.FTBS.Length : 0);
					Hash = Hasher.Finish();
				}
				
				finally { object tempObj = Hasher; SBUtils.__Global.FreeAndNil(ref tempObj); Hasher = (TElHashFunction) tempObj; }
				TElPublicKeyCryptoFactory Factory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider) null);
				TElPublicKeyCrypto CryptoEngine;
				try
				{
					CryptoEngine = Factory.CreateInstance(this.FSignatureAlgorithmIdentifier.Algorithm);
				}
				
				finally { object tempObj1 = Factory; SBUtils.__Global.FreeAndNil(ref tempObj1); Factory = (TElPublicKeyCryptoFactory) tempObj1; }
				try
				{
					if (CryptoEngine != null)
					{
						CryptoEngine.InputIsHash = true;
						
						if (CryptoEngine is TElRSAPublicKeyCrypto)
						{
							((TElRSAPublicKeyCrypto) CryptoEngine).UseAlgorithmPrefix = true;
							
						}
						
						if (this.FSignatureAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
						{
							
							CryptoEngine.LoadParameters(this.FSignatureAlgorithmIdentifier);
							
						}
						
					}
					else
					{
						result = false;
						return result;
					}
					
					
					// After a parse this is the public key rebuilt from the request; after
					// Generate it is the restored clone of the signing key.
					CryptoEngine.KeyMaterial = this.FKeyMaterial;
					result = CryptoEngine.VerifyDetached(Hash, 0, Hash != null ? Hash.Length : 0, this.FSignature, 0, this.FSignature != null ? this.FSignature.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
				}
				
				finally { object tempObj2 = CryptoEngine; SBUtils.__Global.FreeAndNil(ref tempObj2); CryptoEngine = (TElPublicKeyCrypto) tempObj2; }
			}
			
			finally { SBUtils.__Global.ReleaseArray(ref Hash); }
			
			return result;
		}
		
		/// <summary>
		/// Copies the RSA modulus and exponent when both caller buffers are large enough. Otherwise
		/// it reports the needed sizes and returns false, so a 256-byte modulus with
		/// PublicModulusSize 128 gives false and 256. Non-RSA material returns false and leaves
		/// both sizes unchanged.
		/// </summary>
		public bool GetRSAParams(ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize)
		{
			TElRSAKeyMaterial key;
			if (this.FKeyMaterial is TElRSAKeyMaterial)
			{
				key = this.FKeyMaterial as TElRSAKeyMaterial;
				if ((key.PublicModulus != null ? key.PublicModulus.Length : 0) > PublicModulusSize || (key.PublicExponent != null ? key.PublicExponent.Length : 0) > PublicExponentSize)
				{
					PublicModulusSize = key.PublicModulus != null ? key.PublicModulus.Length : 0;
					PublicExponentSize = key.PublicExponent != null ? key.PublicExponent.Length : 0;
					return false;
				}
				else
				{
					PublicModulusSize = key.PublicModulus != null ? key.PublicModulus.Length : 0;
					PublicExponentSize = key.PublicExponent != null ? key.PublicExponent.Length : 0;
					SBUtils.__Global.SBMove(key.PublicModulus, 0, PublicModulus, 0, PublicModulusSize);
					
					SBUtils.__Global.SBMove(key.PublicExponent, 0, PublicExponent, 0, PublicExponentSize);
					
					return true;
				}
				
			}
			else
			{
				return false;
			}
			
		}
		
		/// <summary>
		/// The result is fixed before the export: PSize 0 gives false, so the call acts as a size
		/// query, and any other PSize gives true. ExportPublicKey updates all four sizes.
		/// Exceptions become false unless the handler rethrows.
		/// </summary>
		public bool GetDSAParams(ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize)
		{
			TElDSAKeyMaterial key;
			if (this.FKeyMaterial is TElDSAKeyMaterial)
			{
				key = this.FKeyMaterial as TElDSAKeyMaterial;
				try
				{
					bool result = PSize != 0;
					
					key.ExportPublicKey(ref P, 0, ref PSize, ref Q, 0, ref QSize, ref G, 0, ref GSize, ref Y, 0, ref YSize);
					return result;
				}
				catch (System.Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					
					return false;
				}
				
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Both SaveKeyToBuffer overloads forward to the matching GetPrivateKey overload.
		/// </summary>
		public bool SaveKeyToBuffer(out byte[] Buffer)
		{
			
			TElCertificateRequest self = this;
			return self.GetPrivateKey(out Buffer);
		}
		
		public bool SaveKeyToBuffer(ref byte[] Buffer, ref int Size)
		{
			
			TElCertificateRequest self = this;
			return self.GetPrivateKey(ref Buffer, ref Size);
		}
		
		public bool GetPrivateKey(out byte[] Buffer)
		{
			
			TElCertificateRequest self = this;
			int Size = -1;
			
			Buffer = null;
			return self.GetPrivateKey(ref Buffer, ref Size);
		}
		
		/// <summary>
		/// With Size -1, measures, allocates, saves, and returns true. Otherwise SaveSecret writes
		/// into the caller's buffer and updates Size, and the result is true only if the caller's
		/// Size was positive, so Size 0 works as a false-returning size query. Without a secret key
		/// it returns false.
		/// </summary>
		public bool GetPrivateKey(ref byte[] Buffer, ref int Size)
		{
			bool result = false;
			if (this.FKeyMaterial != null ? this.FKeyMaterial.SecretKey : false)
			{
				try
				{
					if (Size != -1)
					{
						if (Size > 0)
						{
							result = true;
						}
						else
						{
							result = false;
						}
						
						this.FKeyMaterial.SaveSecret(ref Buffer, 0, ref Size);
						
					}
					else
					{
						Size = 0;
						this.FKeyMaterial.SaveSecret(ref Buffer, 0, ref Size);
						
						SBUtils.__Global.SetLength(ref Buffer, Size);
						this.FKeyMaterial.SaveSecret(ref Buffer, 0, ref Size);
						
						SBUtils.__Global.SetLength(ref Buffer, Size);
						result = true;
					}
					
				}
				catch (System.Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					
					result = false;
				}
				
			}
			else
			{
				result = false;
			}
			
			return result;
		}
		
		/// <summary>
		/// Stores a clone, so the caller keeps ownership of the argument. RSA clones are put in raw
		/// public key mode as in CreateKeyMaterial. Unlike the key load methods, it does not
		/// rebuild the algorithm identifiers.
		/// </summary>
		public void SetKeyMaterial(TElPublicKeyMaterial KeyMaterial)
		{
			if (this.FKeyMaterial != null)
			{
				object tempObj = this.FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FKeyMaterial = (TElPublicKeyMaterial) tempObj;
				
			}
			
			FKeyMaterial = KeyMaterial.Clone() as TElPublicKeyMaterial;
			
			if (this.FKeyMaterial is TElRSAKeyMaterial)
			{
				((TElRSAKeyMaterial) this.FKeyMaterial).RawPublicKey = true;
			}
		}
		
		/// <summary>
		/// Returns the live name object. WriteName may retag its entries in place during encoding.
		/// </summary>
		public TElRelativeDistinguishedName Subject
		{
			get
			{
				return FName;
			}
		}
		
		public TElPKCS7Attributes Attributes
		{
			get
			{
				return FAttributes;
			}
		}
		
		public int Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}
		
		public int PublicKeyAlgorithm
		{
			get
			{
				
				TElCertificateRequest self = this;
				return self.GetPublicKeyAlgorithm();
			}
		}
		
		public int SignatureAlgorithm
		{
			get
			{
				
				TElCertificateRequest self = this;
				return self.GetSignatureAlgorithm();
			}
		}
		
		public TElAlgorithmIdentifier PublicKeyAlgorithmIdentifier
		{
			get
			{
				return FAlgorithmIdentifier;
			}
		}
		
		public TElAlgorithmIdentifier SignatureAlgorithmIdentifier
		{
			get
			{
				return FSignatureAlgorithmIdentifier;
			}
		}
		
		public TElCertificateExtensions Extensions
		{
			get
			{
				return FExtensions;
			}
		}
		
		public int PublicKeySize
		{
			get
			{
				
				TElCertificateRequest self = this;
				return self.GetPublicKeySize();
			}
		}
		
		/// <summary>
		/// Bitmask of the SB_PKCS10_OPTION flags; the default is UTF8 strings only.
		/// </summary>
		public short Options
		{
			get
			{
				return FOptions;
			}
			set
			{
				FOptions = value;
			}
		}
		
		public bool PreserveKeyMaterial
		{
			get
			{
				return FPreserveKeyMaterial;
			}
			set
			{
				FPreserveKeyMaterial = value;
			}
		}
		
		/// <summary>
		/// Returns the owned instance. This object frees it on replacement or Destroy.
		/// </summary>
		public TElPublicKeyMaterial KeyMaterial
		{
			get
			{
				return FKeyMaterial;
			}
		}
		
		private void RaiseInvalidData()
		{
			throw new EElCertificateRequestError("Invalid PKCS10 data");
		}
		
		/// <summary>
		/// Requires SEQUENCE { info, signature algorithm, BIT STRING }. The info needs an INTEGER,
		/// a name SEQUENCE and a key SEQUENCE, plus an optional [0] attribute block, and more than
		/// four fields is rejected. RaiseInvalidData always throws, so code after each check runs
		/// only when the shape is valid.
		/// </summary>
		private void ParseRequest(TElASN1ConstrainedTag Root, byte[] BinaryBuf)
		{
			
			TElCertificateRequest self = this;
			if (!Root.CheckType(ASN1_TAG_SEQUENCE, true) || Root.Count != 3)
			{
				self.RaiseInvalidData();
				
			}
			
			TElASN1ConstrainedTag SeqTag;
			byte[] TmpBuf = null;
			try
			{
				if (!Root.GetField(0).CheckType(ASN1_TAG_SEQUENCE, true))
				{
					self.RaiseInvalidData();
					
				}
				
				SeqTag = (TElASN1ConstrainedTag) Root.GetField(0);
				
				if (SeqTag.Count < 3 || !SeqTag.GetField(0).CheckType(ASN1_TAG_INTEGER, false) || !SeqTag.GetField(1).CheckType(ASN1_TAG_SEQUENCE, true) || !SeqTag.GetField(2).CheckType(ASN1_TAG_SEQUENCE, true) || (SeqTag.Count == 4 ? !SeqTag.GetField(3).CheckType(ASN1_TAG_A0, true) : false) || SeqTag.Count > 4)
				{
					
					self.RaiseInvalidData();
				}
				
				
				
				TmpBuf = ((TElASN1SimpleTag) SeqTag.GetField(0)).Content;
				if ((TmpBuf != null ? TmpBuf.Length : 0) > 0)
				{
					// Only the first content byte is taken, so an INTEGER with content 00 gives
					// version 0.
					this.FVersion = TmpBuf[0];
				}
				else
				{
					this.FVersion = 0;
				}
				
				this.FName.LoadFromTag((TElASN1ConstrainedTag) SeqTag.GetField(1), false);
				
				TElASN1ConstrainedTag KeyTag = (TElASN1ConstrainedTag) SeqTag.GetField(2);
				if (KeyTag.Count != 2)
				{
					self.RaiseInvalidData();
					
				}
				
				if (!KeyTag.GetField(0).CheckType(ASN1_TAG_SEQUENCE, true))
				{
					self.RaiseInvalidData();
					
				}
				
				if (!KeyTag.GetField(1).CheckType(ASN1_TAG_BIT_STRING, false))
				{
					self.RaiseInvalidData();
					
				}
				
				TmpBuf = ((TElASN1SimpleTag) KeyTag.GetField(1)).Content;
				// BIT STRING content begins with an unused-bits byte. A leading 0 is removed; a
				// nonzero leading byte is kept as part of the key.
				if ((TmpBuf != null ? TmpBuf.Length : 0) > 0 ? TmpBuf[0] == 0 : false)
				{
					
					TmpBuf = SBUtils.__Global.CloneArray(TmpBuf, 1, (TmpBuf != null ? TmpBuf.Length : 0) - 1);
				}
				
				if (this.FAlgorithmIdentifier != null)
				{
					object tempObj = this.FAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					this.FAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
					
				}
				
				this.FAlgorithmIdentifier = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag) KeyTag.GetField(0));
				if (this.FKeyMaterial != null)
				{
					object tempObj = this.FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					this.FKeyMaterial = (TElPublicKeyMaterial) tempObj;
					
				}
				
				// Null when the key algorithm is not one CreateKeyMaterial knows.
				this.FKeyMaterial = self.CreateKeyMaterial(TmpBuf, FAlgorithmIdentifier);
				this.FPublicKey = SBUtils.__Global.CloneArray(TmpBuf);
				if (SeqTag.Count == 4)
				{
					
					// Attributes are first parsed generically into FAttributes, then
					// ProcessAttributes pulls the extension request out of them.
					SBPKCS7Utils.__Global.ProcessAttributes(SeqTag.GetField(3), this.FAttributes);
					
					self.ProcessAttributes();
				}
				
				// TagOffset and TagSize locate the whole info element in BinaryBuf, header
				// included, so FTBS holds exactly the signed bytes.
				SBUtils.__Global.SetLength(ref this.FTBS, (int) Root.GetField(0).TagSize);
				
				SBUtils.__Global.SBMove(BinaryBuf, (int) Root.GetField(0).TagOffset, this.FTBS, 0, this.FTBS != null ? this.FTBS.Length : 0);
				
				if (!Root.GetField(1).CheckType(ASN1_TAG_SEQUENCE, true))
				{
					self.RaiseInvalidData();
					
				}
				
				if (this.FSignatureAlgorithmIdentifier != null)
				{
					object tempObj = this.FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					this.FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier) tempObj;
					
				}
				
				this.FSignatureAlgorithmIdentifier = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag) Root.GetField(1));
				if (!Root.GetField(2).CheckType(ASN1_TAG_BIT_STRING, false))
				{
					self.RaiseInvalidData();
					
				}
				
				TmpBuf = ((TElASN1SimpleTag) Root.GetField(2)).Content;
				// Same unused-bits handling as for the public key: only a leading zero byte is
				// dropped.
				if ((TmpBuf != null ? TmpBuf.Length : 0) > 0 ? TmpBuf[0] == 0 : false)
				{
					
					TmpBuf = SBUtils.__Global.CloneArray(TmpBuf, 1, (TmpBuf != null ? TmpBuf.Length : 0) - 1);
				}
				
				this.FSignature = SBUtils.__Global.CloneArray(TmpBuf);
			}
			
			finally { SBUtils.__Global.ReleaseArray(ref TmpBuf); }
		}
		
		/// <summary>
		/// Writes SEQUENCE { extension-request OID, SET { Extensions } } into the last slot of Lst.
		/// The LEGACY_EKU option selects SB_OID_CERT_EXTENSIONS_MS instead of the standard OID.
		/// Index 0 of each scratch array and index 1 of TmpLst are overwritten.
		/// </summary>
		private void WriteExtensionRequest(byte[][] TmpLst, byte[][] SetLst, byte[][] Lst)
		{
			
			TElCertificateRequest self = this;
			TElExtensionWriter Writer = new TElExtensionWriter(this.FExtensions, false);
			try
			{
				if ((SB_PKCS10_OPTION_LEGACY_EKU & self.Options) == SB_PKCS10_OPTION_LEGACY_EKU)
				{
					TmpLst[0] = SBASN1.__Global.WriteOID((byte[]) SBConstants.__Global.SB_OID_CERT_EXTENSIONS_MS);
				}
				else
				{
					TmpLst[0] = SBASN1.__Global.WriteOID((byte[]) SBConstants.__Global.SB_OID_CERT_EXTENSIONS);
				}
				
				SetLst[0] = Writer.WriteExtensions();
				TmpLst[1] = SBASN1.__Global.WriteSet(SetLst);
				Lst[(Lst != null ? Lst.Length : 0) - 1] = SBASN1.__Global.WriteArraySequence(TmpLst);
			}
			
			finally { object tempObj = Writer; SBUtils.__Global.FreeAndNil(ref tempObj); Writer = (TElExtensionWriter) tempObj; }
		}
		
		/// <summary>
		/// Returns SALT_SIZE (16) bytes from the library's random generator.
		/// </summary>
		private byte[] GenerateSalt()
		{
			byte[] result = default(byte[]);
			
			SBUtils.__Global.SetLength(ref result, SALT_SIZE);
			
			SBRandom.__Global.SBRndGenerate(ref result, result != null ? result.Length : 0);
			
			return result;
		}
		
		/// <summary>
		/// Encrypts Buffer in place with a fresh RC4 context keyed by Key. The output goes to a
		/// temporary array and is copied back over Buffer.
		/// </summary>
		private void RC4Encrypt(byte[] Key, ref byte[] Buffer)
		{
			
			TRC4Context rc4 = default(TRC4Context);
			byte[] tempOut = null;
			
			SBRC4.__Global.Initialize(ref rc4, Key);
			SBRC4.__Global.Encrypt(ref rc4, Buffer, ref tempOut, (Buffer != null) ? (uint) Buffer.Length : 0);
			
			SBUtils.__Global.SBMove(tempOut, 0, Buffer, 0, Buffer != null ? Buffer.Length : 0);
			SBUtils.__Global.ReleaseArray(ref tempOut);
		}
	}
}
