/*
 * Encrypts data into PKCS#7 messages in three forms: enveloped data for ordinary ciphers and
 * authenticated-enveloped data for AEAD algorithms, both with recipients taken from a certificate
 * storage, and plain encrypted data under a key the caller supplies. Each Encrypt overload follows
 * the same order: estimate the output size, which can also pick the algorithm; create the message;
 * size the key, IV and nonce buffers; fill them with random bytes; add recipients and originator
 * data; encrypt the content; write the algorithm parameters; save. Buffer overloads encrypt in one
 * pass through EncryptContent. Stream overloads wrap the source in a chunked encrypting stream
 * that the message reads while it saves. Results are integer codes, zero on success.
 */
using System;
namespace SBMessages
{
using System.ComponentModel;

using System.Runtime.InteropServices;
using System.Text;
using SBUtils;
using SBConstants;
using SBASN1Tree;
using SBASN1;
using SBCRLStorage;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBRandom;
using SBCustomCertStorage;
using SBPKCS7Utils;
using SBPKCS7;
using SBMessages;
using SBTypes;

#region Unit Body
	/// <summary>
	/// A class for encrypting PKCS#7 messages. 
	/// </summary>
	[ToolboxItem(true)]
	[SBTypes.PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public partial class TElMessageEncryptor : TElMessageProcessor
	{
		#region fields
		/// <summary>
		/// Recipient certificates. The setter stores the reference as given, and Destroy only drops
		/// it, so the caller keeps ownership of the storage.
		/// </summary>
		private SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		private Int32 FAlgorithm;
		private Int32 FBitsInKey;
		private Boolean FUseUndefSize;
		private Boolean FUseImplicitContentEncoding;
		/// <summary>
		/// Bit 0 set keeps the Algorithm the caller chose; clear lets CalculateEstimatedSize
		/// replace it. Bit 1 clear saves the whole message; set saves only the inner enveloped
		/// structure.
		/// </summary>
		private Int16 FEncryptionOptions;
		private SBCustomCertStorage.TElCustomCertStorage FOriginatorCertificates;
		private SBCRLStorage.TElCustomCRLStorage FOriginatorCRLs;
		/// <summary>
		/// Created in the constructor and freed in Destroy, so this list is never null while the
		/// object is alive. Its contents are only counted and copied into the message for AEAD
		/// algorithms.
		/// </summary>
		private SBPKCS7Utils.TElPKCS7Attributes FAuthAttributes;
		private SBPKCS7Utils.TElPKCS7Attributes FUnprotectedAttributes;
		#endregion
		
		#region methods
		/// <summary>
		/// FreeAndNil takes a ref object, so the typed reference goes through an object local and
		/// the result (normally null) is written back cast to T.
		/// </summary>
		private static void FreeAndNilObject<T>(ref T Obj) where T : class
		{
			object obj = Obj;
			SBUtils.__Global.FreeAndNil(ref obj);
			Obj = (T) obj;
		}
		
		/// <summary>
		/// The three buffers must already have their final lengths, set by AdjustKeyAndIVLengths; a
		/// null buffer gets a length of 0 and nothing is written. Only the bytes are filled, never
		/// resized.
		/// </summary>
		protected void GenerateContentKey(ref Byte[] KeyBuffer, ref Byte[] IVBuffer, ref Byte[] NonceBuffer)
		{
			SBRandom.__Global.SBRndGenerate(KeyBuffer, 0, (KeyBuffer == null) ? 0 : KeyBuffer.Length);
			SBRandom.__Global.SBRndGenerate(IVBuffer, 0, (IVBuffer == null) ? 0 : IVBuffer.Length);
			SBRandom.__Global.SBRndGenerate(NonceBuffer, 0, (NonceBuffer == null) ? 0 : NonceBuffer.Length);
			// For algorithm codes 28674 and 28675 only, each key byte is adjusted so that it holds
			// an odd number of set bits.
			if ((FAlgorithm == 28674) || (FAlgorithm == 28675)) 
			{
				int I = ((KeyBuffer == null) ? 0 : KeyBuffer.Length) - 1;
				int i = 0;
				if (i <= I)
				{
					I++;
					do 
					{
						Boolean parity = false;
						int J = 7;
						int j = 0;
						if (j <= J)
						{
							J++;
							do 
							{
								// The inner loop counts the set bits of one byte by toggling
								// parity for each of bits 0 to 7.
								if ((KeyBuffer[i] & (1 << j)) > 0)
								{
									parity = !parity;
								}
								j++;
							} while (j != J);
						}
						// An even count is made odd by setting bit 0. For example 0x06 has two set
						// bits and becomes 0x07 with three. A byte whose bit 0 is already set and
						// whose count is even is left unchanged, because OR with 1 changes
						// nothing.
						if (!parity)
						{
							KeyBuffer[i] = (byte) (KeyBuffer[i] | 1);
						}
						i++;
					} while (i != I);
				}
			}
		}
		
		/// <summary>
		/// Returns the ciphertext and fills Mac with the authentication tag for AEAD algorithms. An
		/// empty result means failure: no cipher could be created, or an exception was swallowed.
		/// The Encrypt overloads map that to code 8201.
		/// </summary>
		protected Byte[] EncryptContent(Byte[] AssociatedData, Byte[] InBuffer, Byte[] Key, Byte[] IV, Byte[] Nonce, ref Byte[] Mac)
		{
			int cryptSize = 0;
			byte[] tag = new byte[16];
			byte[] result = SBUtils.__Global.EmptyArray();
			try 
			{
				SBSymmetricCrypto.TElSymmetricCryptoFactory factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
				SBSymmetricCrypto.TElSymmetricCrypto crypto;
				try 
				{
					factory.CryptoProviderManager = FCryptoProviderManager;
					// AEAD algorithms get their cipher from GetAEADCrypto; all others come from
					// the factory. Algorithm 28673 uses the default mode and every other code uses
					// CBC. The factory is freed as soon as the cipher exists.
					if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
					{
						crypto = __Global.GetAEADCrypto(factory, FAlgorithm);
					}
					else
					{
						crypto = factory.CreateInstance(FAlgorithm, (FAlgorithm == 28673) ? SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault : SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
					}
				}
				finally
				{
					FreeAndNilObject(ref factory);
				}
				if (crypto != null)
				{
					try 
					{
						SBSymmetricCrypto.TElSymmetricKeyMaterial keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider) null);
						try 
						{
							keyMaterial.Key = Key;
							keyMaterial.IV = IV;
							crypto.KeyMaterial = keyMaterial;
							crypto.OnProgress += HandleProgress;
							// Code 29953 takes the branch that casts the cipher to the
							// ChaCha20-Poly1305 class to set its Poly1305 mode and AAD and to read
							// its Tag.
							if (FAlgorithm == 29953)
							{
								crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
								crypto.TagSize = 16;
								crypto.Nonce = Nonce;
								crypto.InitializeEncryption();
								((crypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
								((crypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto)).AAD = AssociatedData;
								cryptSize = 0;
								// The first call runs with cryptSize 0 and an empty result, so it
								// reports the needed size in cryptSize. The result is then resized
								// and the second call writes the data. The same two-pass pattern
								// is used for EncryptAEAD, Encrypt and SaveToBuffer below.
								crypto.EncryptUpdate(InBuffer, 0, (InBuffer == null) ? 0 : InBuffer.Length, ref result, 0, ref cryptSize);
								SBUtils.__Global.SetLength(ref result, cryptSize);
								crypto.EncryptUpdate(InBuffer, 0, (InBuffer == null) ? 0 : InBuffer.Length, ref result, 0, ref cryptSize);
								SBUtils.__Global.SetLength(ref result, cryptSize);
								// The tag is copied byte by byte into Mac, which has just been
								// sized to TagSize, so Mac gets exactly 16 bytes.
								tag = (crypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Tag;
								SBUtils.__Global.SetLength(ref Mac, crypto.TagSize);
								int I = crypto.TagSize - 1;
								int i = 0;
								if (i <= I)
								{
									I++;
									do 
									{
										Mac[i] = tag[i];
										i++;
									} while (i != I);
								}
							}
							else
							{
								if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
								{
									crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
									crypto.TagSize = 16;
									crypto.Nonce = Nonce;
									cryptSize = 0;
									// EncryptAEAD appends the tag to the ciphertext. After the
									// second call the last TagSize bytes are moved into Mac and
									// the result is cut back to the data alone.
									crypto.EncryptAEAD(AssociatedData, 0, (AssociatedData == null) ? 0 : AssociatedData.Length, InBuffer, 0, (InBuffer == null) ? 0 : InBuffer.Length, ref result, 0, ref cryptSize);
									SBUtils.__Global.SetLength(ref result, cryptSize);
									crypto.EncryptAEAD(AssociatedData, 0, (AssociatedData == null) ? 0 : AssociatedData.Length, InBuffer, 0, (InBuffer == null) ? 0 : InBuffer.Length, ref result, 0, ref cryptSize);
									SBUtils.__Global.SetLength(ref Mac, crypto.TagSize);
									// With 100 bytes of input, cryptSize is 116: EncDataLength is
									// 100, bytes 100 to 115 become Mac, and the result keeps 100
									// bytes.
									int EncDataLength = cryptSize - crypto.TagSize;
									SBUtils.__Global.SBMove(result, EncDataLength, Mac, 0, crypto.TagSize);
									SBUtils.__Global.SetLength(ref result, EncDataLength);
								}
								else
								{
									// Non-AEAD ciphers use PKCS5 padding, so the output is longer
									// than the input. For example, 20 bytes under a 16-byte block
									// become 32.
									crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
									cryptSize = 0;
									crypto.Encrypt(InBuffer, 0, (InBuffer == null) ? 0 : InBuffer.Length, ref result, 0, ref cryptSize);
									SBUtils.__Global.SetLength(ref result, cryptSize);
									crypto.Encrypt(InBuffer, 0, (InBuffer == null) ? 0 : InBuffer.Length, ref result, 0, ref cryptSize);
									SBUtils.__Global.SetLength(ref result, cryptSize);
								}
							}
						}
						finally
						{
							FreeAndNilObject(ref keyMaterial);
						}
					}
					finally
					{
						FreeAndNilObject(ref crypto);
					}
				}
				else
				{
					// A null cipher returns the empty array set at the start, and the caller
					// treats that as failure.
					return result;
				}
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides whether the exception is rethrown. If it is not,
				// the method returns an empty array instead of a partial result.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				result = SBUtils.__Global.EmptyArray();
			}
			
			return result;
		}
		
		protected Int32 GetAppropriateEnvDataVersion()
		{
			// Version 0 is used only when there are no originator certificates, no originator CRLs
			// and no unprotected attributes. Any one of them gives 2. Null storages count as
			// empty. The attribute list is assumed non-null, which the constructor ensures.
			if (((FOriginatorCertificates == null || FOriginatorCertificates.Count == 0) && (FOriginatorCRLs == null || FOriginatorCRLs.Count == 0)) && FUnprotectedAttributes.Count == 0)
			{
				return 0;
			}
			else
			{
				return 2;
			}
		}
		
		protected Int32 ChooseEncryptionAlgorithm(SBTypes.TSBUInt32Pair[][] Algs, ref Int32 Bits)
		{
			// Algs is not read: the result is always the AES-128 code with 128 bits, whatever is
			// passed.
			Int32 Result = SBConstants.__Global.SB_ALGORITHM_CNT_AES128;
			Bits = 128;
			return Result;
		}
		
		protected Int32 CalculateEstimatedSize(Int32 InSize)
		{
			Byte[] tmp = null;
			Int32 bitsInKey = 0;
			int estimatedSize = 0;
			SBTypes.TSBUInt32Pair[][] Algs = new SBTypes.TSBUInt32Pair[0][];
			// FCertStorage must be non-null here; the Encrypt overloads check that before calling.
			// Recipients whose key material is neither RSA nor GOST 2001 add nothing to the
			// estimate.
			int I = FCertStorage.Count - 1;
			int i = 0;
			if (i <= I)
			{
				I++;
				do 
				{
					if (FCertStorage[i].KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
					{
						// The RSA key size in bytes stands for the encrypted key. A 2048-bit key
						// adds 256.
						estimatedSize += (FCertStorage[i].KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).Bits >> 3;
						int J = FCertStorage[i].IssuerRDN.Count - 1;
						int j = 0;
						if (j <= J)
						{
							J++;
							do 
							{
								// For each issuer RDN entry this adds the OID length and value
								// length, plus the serial number length again on every entry.
								estimatedSize += (FCertStorage[i].IssuerRDN.get_OIDs(j) == null ? 0 : FCertStorage[i].IssuerRDN.get_OIDs(j).Length) + (FCertStorage[i].IssuerRDN[j] == null ? 0 : FCertStorage[i].IssuerRDN[j].Length) + (FCertStorage[i].SerialNumber == null ? 0 : FCertStorage[i].SerialNumber.Length);
								j++;
							} while (j != J);
						}
						// Example: a 2048-bit RSA recipient with 3 RDN entries, each with a 3-byte
						// OID and a 10-byte value, and a 16-byte serial adds 256 + 3 × (3 + 10 +
						// 16) + 3 × 20 = 403.
						estimatedSize += FCertStorage[i].IssuerRDN.Count * 20;
					}
					else
					{
						if (FCertStorage[i].KeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial)
						{
							estimatedSize += 320;
						}
					}
					i++;
				} while (i != I);
			}
			// Side effect: with bit 0 of EncryptionOptions clear, FAlgorithm and FBitsInKey are
			// replaced here. The callers run this estimate before they check IsAEADAlgorithm, so
			// the choice made here decides the message type.
			if ((1 & EncryptionOptions) == 0)
			{
				Int32 alg = ChooseEncryptionAlgorithm(Algs, ref bitsInKey);
				FBitsInKey = bitsInKey;
				FAlgorithm = alg;
			}
			if (FOriginatorCertificates != null)
			{
				I = FOriginatorCertificates.Count - 1;
				i = 0;
				if (i <= I)
				{
					I++;
					do 
					{
						// Each originator certificate adds its encoded size plus 32 bytes.
						estimatedSize += FOriginatorCertificates[i].CertificateSize;
						estimatedSize += 32;
						i++;
					} while (i != I);
				}
			}
			if (FOriginatorCRLs != null)
			{
				I = FOriginatorCRLs.Count - 1;
				i = 0;
				if (i <= I)
				{
					I++;
					do 
					{
						int j = 0;
						// With tmp null and j 0, SaveToBuffer is used as a size query: j returns
						// the encoded CRL length, and tmp is reused on each pass.
						FOriginatorCRLs[i].SaveToBuffer(ref tmp, ref j);
						estimatedSize += j;
						estimatedSize += 32;
						i++;
					} while (i != I);
				}
			}
			// Authenticated attributes are counted only for AEAD algorithms, because only the
			// authenticated-enveloped form carries them. This uses FAlgorithm after any change
			// made above.
			if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
			{
				I = FAuthAttributes.Count - 1;
				i = 0;
				if (i <= I)
				{
					I++;
					do 
					{
						estimatedSize += (FAuthAttributes[i] == null) ? 0 : FAuthAttributes[i].Length;
						int J = FAuthAttributes.get_Values(i).Count - 1;
						int j = 0;
						if (j <= J)
						{
							J++;
							do 
							{
								estimatedSize += (FAuthAttributes.get_Values(i)[j] == null) ? 0 : FAuthAttributes.get_Values(i)[j].Length;
								estimatedSize += 16;
								j++;
							} while (j != J);
						}
						estimatedSize += 16;
						i++;
					} while (i != I);
				}
			}
			// Each attribute adds its type length plus 16, and each of its values adds its length
			// plus 16.
			I = FUnprotectedAttributes.Count - 1;
			i = 0;
			if (i <= I)
			{
				I++;
				do 
				{
					estimatedSize += (FUnprotectedAttributes[i] == null) ? 0 : FUnprotectedAttributes[i].Length;
					int J = FUnprotectedAttributes.get_Values(i).Count - 1;
					int j = 0;
					if (j <= J)
					{
						J++;
						do 
						{
							estimatedSize += (FUnprotectedAttributes.get_Values(i)[j] == null) ? 0 : FUnprotectedAttributes.get_Values(i)[j].Length;
							estimatedSize += 16;
							j++;
						} while (j != J);
					}
					estimatedSize += 16;
					i++;
				} while (i != I);
			}
			// The input size and a fixed 512 bytes are added last. With the recipient from the RSA
			// example and 1000 bytes of input: 403 + 1000 + 512 = 1915.
			estimatedSize += InSize;
			estimatedSize += 512;
			return estimatedSize;
		}
		
		protected void SetupAlgorithmParams(SBPKCS7.TElPKCS7EncryptedContent EncryptedContent, Byte[] Key, Byte[] IV, Byte[] Nonce, Int32 MacSize)
		{
			Byte[] buffer = null;
			// Sets ContentEncryptionAlgorithmParams from the algorithm code. The RC2 helper gets
			// the key length in bytes and the IV. Code 28673 gets a fixed two-byte value. Code
			// 28707 gets a SEQUENCE of the IV and FGOSTParamSet. AEAD codes get the nonce. All
			// others get the IV as an OCTET STRING.
			if (FAlgorithm == 28676)
			{
				EncryptedContent.ContentEncryptionAlgorithmParams = FillRC2Params((Key == null) ? 0 : Key.Length, IV);
			}
			else
			{
				if (FAlgorithm == 28673)
				{
					EncryptedContent.ContentEncryptionAlgorithmParams = SBUtils.__Global.BytesOfString("\u0005\u0000");
				}
				else
				{
					if (FAlgorithm == 28707)
					{
						SBASN1Tree.TElASN1ConstrainedTag cgostDataParams = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
						try 
						{
							cgostDataParams.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
							// AddField returns the new field's index; GetField and AsSimpleTag
							// turn it into a simple tag whose type and content are set next.
							SBASN1Tree.TElASN1SimpleTag ivTag = (SBASN1Tree.TElASN1CustomTag.AsSimpleTag(cgostDataParams.GetField(cgostDataParams.AddField(false))));
							ivTag.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
							ivTag.Content = IV;
							SBASN1Tree.TElASN1SimpleTag gostParamSetTag = (SBASN1Tree.TElASN1CustomTag.AsSimpleTag(cgostDataParams.GetField(cgostDataParams.AddField(false))));
							gostParamSetTag.TagId = SBASN1.__Global.SB_ASN1_OBJECT;
							gostParamSetTag.Content = FGOSTParamSet;
							Int32 Size = 0;
							// The first SaveToBuffer call only reports the size; the buffer is
							// then sized and the second call encodes into it.
							cgostDataParams.SaveToBuffer(ref buffer, 0, ref Size);
							SBUtils.__Global.SetLength(ref buffer, Size);
							cgostDataParams.SaveToBuffer(ref buffer, 0, ref Size);
							SBUtils.__Global.SetLength(ref buffer, Size);
							EncryptedContent.ContentEncryptionAlgorithmParams = buffer;
						}
						finally
						{
							FreeAndNilObject(ref cgostDataParams);
						}
					}
					else
					{
						if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
						{
							if (FAlgorithm == 29953)
							{
								// Code 29953 encodes only the nonce as a single OCTET STRING, with
								// no tag size.
								SBASN1Tree.TElASN1SimpleTag cchacha20poly1305Otheralgorithm = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
								try 
								{
									cchacha20poly1305Otheralgorithm.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
									cchacha20poly1305Otheralgorithm.Content = Nonce;
									Int32 S = 0;
									cchacha20poly1305Otheralgorithm.SaveToBuffer(ref buffer, 0, ref S);
									SBUtils.__Global.SetLength(ref buffer, S);
									cchacha20poly1305Otheralgorithm.SaveToBuffer(ref buffer, 0, ref S);
									SBUtils.__Global.SetLength(ref buffer, S);
									EncryptedContent.ContentEncryptionAlgorithmParams = buffer;
								}
								finally
								{
									FreeAndNilObject(ref cchacha20poly1305Otheralgorithm);
								}
							}
							else
							{
								// Other AEAD algorithms encode a SEQUENCE of the nonce as an OCTET
								// STRING and the MAC size as an INTEGER. MacSize is cast to one
								// byte, so a 16-byte tag is stored as the single byte 16.
								SBASN1Tree.TElASN1ConstrainedTag cotherParams = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
								try 
								{
									cotherParams.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
									SBASN1Tree.TElASN1SimpleTag ivTag = (SBASN1Tree.TElASN1CustomTag.AsSimpleTag(cotherParams.GetField(cotherParams.AddField(false))));
									ivTag.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
									ivTag.Content = Nonce;
									SBASN1Tree.TElASN1SimpleTag gostParamSetTag = (SBASN1Tree.TElASN1CustomTag.AsSimpleTag(cotherParams.GetField(cotherParams.AddField(false))));
									gostParamSetTag.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
									gostParamSetTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte) MacSize);
									Int32 S = 0;
									cotherParams.SaveToBuffer(ref buffer, 0, ref S);
									SBUtils.__Global.SetLength(ref buffer, S);
									cotherParams.SaveToBuffer(ref buffer, 0, ref S);
									SBUtils.__Global.SetLength(ref buffer, S);
									EncryptedContent.ContentEncryptionAlgorithmParams = buffer;
								}
								finally
								{
									FreeAndNilObject(ref cotherParams);
								}
							}
						}
						else
						{
							// Non-AEAD, non-GOST algorithms get a tag byte 4, one length byte and
							// the IV. A 16-byte IV gives 18 bytes: 4, 16, then the IV.
							EncryptedContent.ContentEncryptionAlgorithmParams = SBUtils.__Global.SBConcatArrays((byte) 4, (byte) ((IV == null) ? 0 : IV.Length), IV);
						}
					}
				}
			}
		}
		
		protected System.IO.Stream CreateEncryptingStream(Byte[] AssociatedData, System.IO.Stream Source, Int64 SourceCount, Byte[] Key, Byte[] IV, Byte[] Nonce)
		{
			System.IO.Stream result;
			if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
			{
				// AEAD streams take the associated data and the nonce; the IV is not passed.
				// SourceCount is narrowed to Int32.
				result = new TElChunkedEncryptingStream(AssociatedData, Source, FAlgorithm, Key, Nonce, (Int32) SourceCount, FCryptoProviderManager);
			}
			else
			{
				// The GOST code with a non-empty parameter set uses the constructor that takes
				// FGOSTParamSet and a count of 0. Every other case passes the IV and the source
				// count.
				result = (FAlgorithm == 28707) && (((FGOSTParamSet == null) ? 0 : FGOSTParamSet.Length) > 0) ? new TElChunkedEncryptingStream(Source, FAlgorithm, Key, IV, FGOSTParamSet, 0, FCryptoProviderManager) : new TElChunkedEncryptingStream(Source, FAlgorithm, Key, IV, (Int32) SourceCount, FCryptoProviderManager);
			}
			((result as TElChunkedEncryptingStream)).OnProgress += OnEncStreamProgress;
			return result;
		}
		
		protected void OnEncStreamProgress(object Sender, Int64 Total, Int64 Current, ref Boolean Cancel)
		{
			// Cancel starts false, so without an FOnProgress handler the stream is never
			// cancelled. A handler can set it to true to stop the work.
			Cancel = false;
			if (FOnProgress != null)
			{
				FOnProgress(this, Total, Current, ref Cancel);
			}
		}
		
		protected Boolean SetRecipients(SBPKCS7.TElPKCS7Message Msg, Byte[] Key)
		{
			Boolean result = false;
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData)
			{
				int I = FCertStorage.Count - 1;
				int i = 0;
				if (i <= I)
				{
					I++;
					do 
					{
						// Each certificate gets a new recipient slot. If FillRecipient cannot fill
						// it, the slot is removed at once, so the slots that stay line up with the
						// certificates that succeeded.
						int idx = Msg.EnvelopedData.AddRecipient();
						SBPKCS7.TElPKCS7Recipient recp = Msg.EnvelopedData[idx];
						if (!(FillRecipient(recp, FCertStorage[i], Key)))
						{
							Msg.EnvelopedData.RemoveRecipient(idx);
						}
						i++;
					} while (i != I);
				}
				// True when at least one recipient was kept. With 3 certificates of which one
				// fails, 2 recipients remain and the result is true. Content types other than the
				// two enveloped forms always give false.
				result = Msg.EnvelopedData.RecipientCount > 0;
			}
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData)
			{
				int I = FCertStorage.Count - 1;
				int i = 0;
				if (i <= I)
				{
					I++;
					do 
					{
						int idx = Msg.AuthEnvelopedData.AddRecipient();
						SBPKCS7.TElPKCS7Recipient recp = Msg.AuthEnvelopedData[idx];
						if (!(FillRecipient(recp, FCertStorage[i], Key)))
						{
							Msg.AuthEnvelopedData.RemoveRecipient(idx);
						}
						i++;
					} while (i != I);
				}
				result = Msg.AuthEnvelopedData.RecipientCount > 0;
			}
			return result;
		}
		
		protected void SetOtherInfo(SBPKCS7.TElPKCS7Message Msg)
		{
			Int32 I;
			Int32 i;
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData)
			{
				if (FOriginatorCertificates != null)
				{
					I = FOriginatorCertificates.Count - 1;
					i = 0;
					if (i <= I)
					{
						I++;
						do 
						{
							// Originator certificates and CRLs are added to the message one by
							// one; null storages are skipped.
							Msg.EnvelopedData.OriginatorCertificates.Add(FOriginatorCertificates[i], false);
							i++;
						} while (i != I);
					}
				}
				if (FOriginatorCRLs != null)
				{
					I = FOriginatorCRLs.Count - 1;
					i = 0;
					if (i <= I)
					{
						I++;
						do 
						{
							Msg.EnvelopedData.OriginatorCRLs.Add(FOriginatorCRLs[i]);
							i++;
						} while (i != I);
					}
				}
				// The encryptor's attribute list is copied into the message's list. Encrypt reads
				// the authenticated attributes back from the message afterwards, so this method
				// must run before the associated data is taken.
				FUnprotectedAttributes.Copy(Msg.EnvelopedData.UnprotectedAttributes);
			}
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData)
			{
				if (FOriginatorCertificates != null)
				{
					I = FOriginatorCertificates.Count - 1;
					i = 0;
					if (i <= I)
					{
						I++;
						do 
						{
							Msg.AuthEnvelopedData.OriginatorCertificates.Add(FOriginatorCertificates[i], false);
							i++;
						} while (i != I);
					}
				}
				if (FOriginatorCRLs != null)
				{
					I = FOriginatorCRLs.Count - 1;
					i = 0;
					if (i <= I)
					{
						I++;
						do 
						{
							Msg.AuthEnvelopedData.OriginatorCRLs.Add(FOriginatorCRLs[i]);
							i++;
						} while (i != I);
					}
				}
				// Authenticated attributes are copied only into the authenticated-enveloped form,
				// and the unprotected list becomes its unauthenticated attributes.
				FAuthAttributes.Copy(Msg.AuthEnvelopedData.AuthenticatedAttributes);
				FUnprotectedAttributes.Copy(Msg.AuthEnvelopedData.UnauthenticatedAttributes);
			}
		}
		
		protected void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			// Only the reference is stored; the storage is read again on each Encrypt call, so
			// changes made to it between calls take effect.
			FCertStorage = Value;
		}
		
		protected void SetOriginatorCertificates(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FOriginatorCertificates = Value;
		}
		
		protected void SetOriginatorCRLs(SBCRLStorage.TElCustomCRLStorage Value)
		{
			FOriginatorCRLs = Value;
		}
		
		public TElMessageEncryptor(System.ComponentModel.Component AOwner)
		{
			byte[] data = null;
			SBUtils.__Global.SetLength(ref data, 12);
			UInt32 TickCount = SBUtils.__Global.GetTickCount();
			double Value2 = DateTime.Now.ToOADate();
			Array.Copy(BitConverter.GetBytes(TickCount), 0, data, 0, 4);
			Array.Copy(BitConverter.GetBytes(Value2), 0, data, 4, 8);
			// The default algorithm is set through the property. EncryptionOptions is set to 1
			// below, so by default the estimate keeps this choice.
			Algorithm = 28675;
			FUseUndefSize = true;
			FUseOAEP = false;
			FUseImplicitContentEncoding = false;
			FDisposed = false;
			FErrorInfo = "";
			FEncryptionOptions = 1;
			FOriginatorCertificates = null;
			FOriginatorCRLs = null;
			// Both attribute lists are owned by this object and created here, which lets later
			// code use them without null checks.
			FAuthAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FUnprotectedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
		}
		
		public TElMessageEncryptor() : this(null)
		{
		}
		
		/// <summary>
		/// The attribute lists are freed because this object owns them. The storages are only set
		/// to null, because they belong to the caller.
		/// </summary>
		public override void Destroy()
		{
			FreeAndNilObject(ref FAuthAttributes);
			FreeAndNilObject(ref FUnprotectedAttributes);
			FCertStorage = null;
			FOriginatorCertificates = null;
			FOriginatorCRLs = null;
			base.Destroy();
		}

		/// <summary>
		/// Encrypts InBuffer content and puts it to OutBuffer.
		/// </summary>
		/// <param name="InBuffer">  input buffer with data  </param>
		/// <param name="OutBuffer"> output buffer for encrypted data  </param>
		/// <param name="OutSize">   size of output buffer  </param>
		/// <returns>  zero if function success result code on error  </returns>
		/// <remarks> 
		/// On 8196 result code (insufficient buffer space) OutSize will
		/// reflect the required size of the buffer. In this case function
		/// won't change OutBuffer argument: it must be not NULL.<p>If 
		/// function success OutSize will reflect the size of the buffer 
		/// got from the function.</p>
		/// </remarks>
		public Int32 Encrypt(Byte[] InBuffer, ref Byte[] OutBuffer, ref Int32 OutSize)
		{
			byte[] KeyBuffer = null;
			byte[] IVBuffer = null;
			byte[] NonceBuffer = null;
			SBUtils.__Global.CheckLicenseKey(8);
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				__Global.TickCounter();
			}
			FErrorInfo = "";
			// Without any recipient certificate no enveloped message can be built, so the method
			// returns 8199 before doing any work.
			if (FCertStorage == null || FCertStorage.Count <= 0)
			{
				return 8199;
			}
			Int32 EstimatedSize;
			try 
			{
				// The estimate also fixes FAlgorithm when bit 0 of EncryptionOptions is clear. An
				// exception that DefaultExceptionHandler does not rethrow gives code 8201 with
				// OutSize 0.
				EstimatedSize = CalculateEstimatedSize((InBuffer == null) ? 0 : InBuffer.Length);
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				OutSize = 0;
				return 8201;
			}
			
			// If the caller's buffer is smaller than the estimate, OutSize is set to the needed
			// size and 8196 is returned before anything is built, so the caller can allocate that
			// size and call again.
			if (EstimatedSize > OutSize)
			{
				OutSize = EstimatedSize;
				return 8196;
			}
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			Msg.UseUndefSize = FUseUndefSize;
			SBPKCS7.TElPKCS7EnvelopedData EnvelopedData;
			SBPKCS7.TElPKCS7AuthEnvelopedData AuthEnvelopedData;
			SBPKCS7.TElPKCS7EncryptedContent EncryptedContent;
			// AEAD algorithms produce authenticated-enveloped data at version 0. All others
			// produce enveloped data whose version comes from GetAppropriateEnvDataVersion.
			if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
			{
				Msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData;
				EnvelopedData = null;
				AuthEnvelopedData = Msg.AuthEnvelopedData;
				AuthEnvelopedData.Version = 0;
				EncryptedContent = AuthEnvelopedData.AuthEncryptedContent;
			}
			else
			{
				Msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData;
				AuthEnvelopedData = null;
				EnvelopedData = Msg.EnvelopedData;
				EnvelopedData.Version = GetAppropriateEnvDataVersion();
				EncryptedContent = EnvelopedData.EncryptedContent;
			}
			// AdjustKeyAndIVLengths sizes the three buffers for the current algorithm; if it
			// fails, the message is freed and 8200 is returned.
			if (!AdjustKeyAndIVLengths(ref KeyBuffer, ref IVBuffer, ref NonceBuffer))
			{
				Int32 RetVal = 8200;
				FreeAndNilObject(ref Msg);
				return RetVal;
			}
			// The content key must be random before SetRecipients, because each recipient entry is
			// built from KeyBuffer.
			GenerateContentKey(ref KeyBuffer, ref IVBuffer, ref NonceBuffer);
			if (!(SetRecipients(Msg, KeyBuffer)))
			{
				FreeAndNilObject(ref Msg);
				return 8199;
			}
			SetOtherInfo(Msg);
			byte[] adata = SBUtils.__Global.EmptyArray();
			// Associated data is the plain encoding of the authenticated attributes, and only when
			// there are any. Otherwise the AEAD cipher gets an empty array.
			if (AuthEnvelopedData != null && AuthEnvelopedData.AuthenticatedAttributes.Count > 0)
			{
				adata = AuthEnvelopedData.AuthenticatedAttributesPlain;
			}
			EncryptedContent.ContentType = (byte[]) SBPKCS7.__Global.SB_OID_PKCS7_DATA;
			EncryptedContent.ContentEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
			EncryptedContent.UseImplicitContentEncoding = UseImplicitContentEncoding;
			byte[] Mac = SBUtils.__Global.EmptyArray();
			Byte[] encContent = EncryptContent(adata, InBuffer, KeyBuffer, IVBuffer, NonceBuffer, ref Mac);
			// An empty ciphertext is how EncryptContent reports failure, so it gives 8201 and the
			// message is freed.
			if ((encContent == null ? 0 : encContent.Length) == 0)
			{
				FreeAndNilObject(ref Msg);
				return 8201;
			}
			EncryptedContent.EncryptedContent = encContent;
			// Parameters are written after encryption so that the MAC size is known. For non-AEAD
			// algorithms Mac stays empty and MacSize is 0.
			SetupAlgorithmParams(EncryptedContent, KeyBuffer, IVBuffer, NonceBuffer, (Mac == null) ? 0 :Mac.Length);
			if (AuthEnvelopedData != null)
			{
				AuthEnvelopedData.Mac = Mac;
			}
			Int32 result = 0;
			// Bit 1 clear saves the full message. Bit 1 set saves only the enveloped or
			// authenticated-enveloped structure. A failed save returns 8196.
			if ((2 & FEncryptionOptions) == 0)
			{
				if (!Msg.SaveToBuffer(ref OutBuffer, ref OutSize))
				{
					result = 8196;
				}
			}
			else
			{
				if (AuthEnvelopedData != null)
				{
					if (!AuthEnvelopedData.SaveToBuffer(ref OutBuffer, 0, ref OutSize))
					{
						result = 8196;
					}
				}
				else
				{
					if (!EnvelopedData.SaveToBuffer(ref OutBuffer, 0, ref OutSize))
					{
						result = 8196;
					}
				}
			}
			FreeAndNilObject(ref Msg);
			return result;
		}


		/// <summary>
		/// Encrypts specified InBuffer with specified key and puts it to OutBuffer.
		/// </summary>
		/// <param name="InBuffer">  input buffer with data  </param>
		/// <param name="OutBuffer"> output buffer for encrypted data  </param>
		/// <param name="OutSize">   size of output buffer  </param>
		/// <param name="Key">       								        </param>
		/// <returns>  zero if function success result code on error  </returns>
		/// <remarks> 
		/// On 8196 result code (insufficient buffer space) OutSize will
		/// reflect the required size of the buffer. In this case function
		/// won't change OutBuffer argument: it must be not NULL.<p>If 
		/// function success OutSize will reflect the size of the buffer 
		/// got from the function.</p>
		/// </remarks>
		public Int32 Encrypt(Byte[] InBuffer, ref Byte[] OutBuffer, ref Int32 OutSize, byte[] Key)
		{
			byte[] KeyBuffer = null;
			byte[] IVBuffer = null;
			byte[] NonceBuffer = null;
			SBUtils.__Global.CheckLicenseKey(5);
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				__Global.TickCounter();
			}
			int InKeySize = (Key == null) ? 0 : Key.Length;
			FErrorInfo = "";
			// The key-based form has no authenticated variant, so AEAD algorithms are refused with
			// 8237.
			if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
			{
				return 8237;
			}
			Int32 EstimatedSize = 0;
			// The estimate here is the input length plus 400, with no recipients to count. For
			// 1000 bytes of input, OutSize must be at least 1400.
			EstimatedSize += (InBuffer == null) ? 0 : InBuffer.Length;
			EstimatedSize += 400;
			if (EstimatedSize > OutSize)
			{
				OutSize = EstimatedSize;
				return 8196;
			}
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			Msg.UseUndefSize = FUseUndefSize;
			Msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctEncryptedData;
			SBPKCS7.TElPKCS7EncryptedData EncrData = Msg.EncryptedData;
			EncrData.Version = 0;
			if (!AdjustKeyAndIVLengths(ref KeyBuffer, ref IVBuffer, ref NonceBuffer))
			{
				Int32 RetVal = 8200;
				FreeAndNilObject(ref Msg);
				return RetVal;
			}
			// The caller's key must be exactly as long as the buffer AdjustKeyAndIVLengths sized
			// for the algorithm; any other length, including null, gives 8202.
			if (InKeySize != ((KeyBuffer == null) ? 0 : KeyBuffer.Length))
			{
				FreeAndNilObject(ref Msg);
				return 8202;
			}
			GenerateContentKey(ref KeyBuffer, ref IVBuffer, ref NonceBuffer);
			// The random key is overwritten with the caller's key, so only the IV and nonce stay
			// random, and the parity adjustment does not apply to the caller's bytes.
			SBUtils.__Global.SBMove(Key, 0, KeyBuffer, 0, (KeyBuffer == null) ? 0 : KeyBuffer.Length);
			SBPKCS7.TElPKCS7EncryptedContent EncryptedContent = EncrData.EncryptedContent;
			EncryptedContent.ContentType = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
			EncryptedContent.ContentEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
			EncryptedContent.UseImplicitContentEncoding = UseImplicitContentEncoding;
			byte[] Mac = SBUtils.__Global.EmptyArray();
			Byte[] encContent = EncryptContent(SBUtils.__Global.EmptyArray(), InBuffer, KeyBuffer, IVBuffer, NonceBuffer, ref Mac);
			if ((encContent == null ? 0 : encContent.Length) == 0)
			{
				FreeAndNilObject(ref Msg);
				return 8201;
			}
			EncryptedContent.EncryptedContent = encContent;
			SetupAlgorithmParams(EncryptedContent, KeyBuffer, IVBuffer, NonceBuffer, (Mac == null) ? 0 : Mac.Length);
			Int32 result = 0;
			if (!Msg.SaveToBuffer(ref OutBuffer, ref OutSize))
			{
				result = 8196;
			}
			FreeAndNilObject(ref Msg);
			return result;
		}

		public Int32 Encrypt(Byte[] InBuffer, Int32 InStartIndex, Int32 InSize, Byte[] OutBuffer, Int32 OutStartIndex, ref Int32 OutSize)
		{
			// The input slice is copied into a new array, and a temporary output array of the
			// caller's OutSize is created, so the inner overload's size check compares against the
			// space the caller said it has.
			Byte[] TempInBuffer = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
			Byte[] TempOutBuffer = null;
			Int32 Result = 0;
			try 
			{
				SBUtils.__Global.SetLength(ref TempOutBuffer, OutSize);
				Result = Encrypt(TempInBuffer, ref TempOutBuffer, ref OutSize);
				if (Result == 0)
				{
					// On success OutSize holds the real output length, and only that many bytes
					// are copied to OutBuffer at OutStartIndex. On 8196 OutBuffer is untouched and
					// OutSize holds the needed size.
					SBUtils.__Global.SBMove(TempOutBuffer, 0, OutBuffer, OutStartIndex, OutSize);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref TempInBuffer, ref TempOutBuffer);
			}
			return Result;
		}

		public Int32 Encrypt(Byte[] InBuffer, Int32 InStartIndex, Int32 InSize, Byte[] OutBuffer, Int32 OutStartIndex, ref Int32 OutSize, byte[] Key)
		{
			Byte[] TempInBuffer = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
			Byte[] TempOutBuffer = null;
			Int32 Result = 0;
			try 
			{
				SBUtils.__Global.SetLength(ref TempOutBuffer, OutSize);
				Result = Encrypt(TempInBuffer, ref TempOutBuffer, ref OutSize, Key);
				if (Result == 0)
				{
					SBUtils.__Global.SBMove(TempOutBuffer, 0, OutBuffer, OutStartIndex, OutSize);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref TempInBuffer, ref TempOutBuffer);
			}
			return Result;
		}

		/// <summary>
		/// Encrypts input stream and puts it to output stream.
		/// </summary>
		/// <param name="InStream">									 </param>
		/// <param name="OutStream">								 </param>
		/// <returns>  zero if function success result code on error  </returns>
		public Int32 Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream, long InCount = 0)
		{
			byte[] KeyBuffer = null;
			byte[] IVBuffer = null;
			byte[] NonceBuffer = null;
			// Code 29953 is not streamed: the input is read into memory and encrypted through the
			// recipient-based buffer overload, and this branch returns before the steps below.
			if (FAlgorithm == 29953)
			{
				byte[] ComprVal = null;
				// An InCount of 0 means the whole stream is read. Any other value reads exactly
				// that many bytes.
				if (InCount == 0)
				{
					ComprVal = SBStreams.__Global.StreamReadAll(InStream);
				}
				else
				{
					SBUtils.__Global.SetLength(ref ComprVal, (Int32) InCount);
					SBStreams.__Global.StreamRead(InStream, ref ComprVal, 0, (Int32) InCount);
				}
				// The buffer is sized by the estimate, so the buffer overload's size check passes
				// on the first call.
				Int32 OutputSize = CalculateEstimatedSize((ComprVal == null) ? 0 : ComprVal.Length);
				Byte[] txtmp = null;
				SBUtils.__Global.SetLength(ref txtmp, OutputSize);
				Int32 retVal = Encrypt(ComprVal, 0, (ComprVal == null) ? 0 : ComprVal.Length, txtmp, 0, ref OutputSize);
				if (retVal == 0)
				{
					OutStream.Write(txtmp, 0, OutputSize);
				}
				return retVal;
			}
			SBUtils.__Global.CheckLicenseKey(6);
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				__Global.TickCounter();
			}
			FErrorInfo = "";
			if (FCertStorage == null || FCertStorage.Count <= 0)
			{
				return 8199;
			}
			try 
			{
				// The estimate is discarded; the call is made for its side effect of choosing the
				// algorithm and to catch failures, which return 8201, before the message is built.
				CalculateEstimatedSize(0);
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				return 8201;
			}
			
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			Msg.UseUndefSize = FUseUndefSize;
			SBPKCS7.TElPKCS7AuthEnvelopedData AuthEnvelopedData;
			SBPKCS7.TElPKCS7EncryptedContent EncryptedContent;
			if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
			{
				Msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData;
				AuthEnvelopedData = Msg.AuthEnvelopedData;
				AuthEnvelopedData.Version = 0;
				EncryptedContent = AuthEnvelopedData.AuthEncryptedContent;
			}
			else
			{
				Msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData;
				AuthEnvelopedData = null;
				SBPKCS7.TElPKCS7EnvelopedData EnvelopedData = Msg.EnvelopedData;
				EnvelopedData.Version = GetAppropriateEnvDataVersion();
				EncryptedContent = EnvelopedData.EncryptedContent;
			}
			if (!AdjustKeyAndIVLengths(ref KeyBuffer, ref IVBuffer, ref NonceBuffer))
			{
				Int32 RetVal = 8200;
				FreeAndNilObject(ref Msg);
				return RetVal;
			}
			GenerateContentKey(ref KeyBuffer, ref IVBuffer, ref NonceBuffer);
			if (!(SetRecipients(Msg, KeyBuffer)))
			{
				FreeAndNilObject(ref Msg);
				return 8199;
			}
			SetOtherInfo(Msg);
			byte[] adata = SBUtils.__Global.EmptyArray();
			if (AuthEnvelopedData != null && AuthEnvelopedData.AuthenticatedAttributes.Count > 0)
			{
				adata = AuthEnvelopedData.AuthenticatedAttributesPlain;
			}
			EncryptedContent.ContentType = (byte[]) SBPKCS7.__Global.SB_OID_PKCS7_DATA;
			EncryptedContent.ContentEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
			EncryptedContent.UseImplicitContentEncoding = UseImplicitContentEncoding;
			try 
			{
				System.IO.Stream encStream = CreateEncryptingStream(adata, InStream, InCount, KeyBuffer, IVBuffer, NonceBuffer);
				if (encStream != null)
				{
					try 
					{
						// The message reads the encrypted content from encStream while
						// SaveToStream runs, so no ciphertext exists before the save.
						EncryptedContent.DataSource.Init(encStream, 0, encStream.Length);
						Int32 TagSize;
						if (AuthEnvelopedData != null)
						{
							// The tag is only known once the whole stream has been encrypted. The
							// MAC source is therefore declared virtual with TagSize bytes and
							// filled on demand through HandleMacNeeded during the save.
							TagSize = (encStream as TElChunkedEncryptingStream).FCrypto.TagSize;
							AuthEnvelopedData.MacDataSource.InitVirtual(TagSize);
							AuthEnvelopedData.MacDataSource.OnVirtualDataNeeded += (encStream as TElChunkedEncryptingStream).HandleMacNeeded;
						}
						else
						{
							TagSize = 0;
						}
						SetupAlgorithmParams(EncryptedContent, KeyBuffer, IVBuffer, NonceBuffer, TagSize);
						try 
						{
							// A save failure that DefaultExceptionHandler does not rethrow gives
							// 8213. Failures while the encrypting stream is being set up give
							// 8200.
							Msg.SaveToStream(OutStream);
							return 0;
						}
						catch (Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
								throw;
							return 8213;
						}
						
					}
					finally
					{
						FreeAndNilObject(ref encStream);
					}
				}
				else
				{
					return 8200;
				}
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				return 8200;
			}
			finally
			{
				FreeAndNilObject(ref Msg);
			}
		}


		/// <summary>
		/// Encrypts input stream with specified key and puts it to output stream.
		/// </summary>
		/// <param name="InStream">							</param>
		/// <param name="OutStream">							</param>
		/// <param name="Key">							</param>
		/// <returns>  zero if function success result code on error  </returns>
		public Int32 Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream, byte[] Key, long InCount = 0)
		{
			byte[] KeyBuffer = null;
			byte[] IVBuffer = null;
			byte[] NonceBuffer = null;
			// Code 29953 is handled by reading the input into memory and calling the
			// recipient-based buffer overload, so Key is not used on this path.
			if (FAlgorithm == 29953)
			{
				byte[] ComprValKey = null;
				if (InCount == 0)
				{
					ComprValKey = SBStreams.__Global.StreamReadAll(InStream);
				}
				else
				{
					SBUtils.__Global.SetLength(ref ComprValKey, (Int32) InCount);
					SBStreams.__Global.StreamRead(InStream, ref ComprValKey, 0, (Int32) InCount);
				}
				Int32 OutputSize = CalculateEstimatedSize((ComprValKey == null) ? 0 : ComprValKey.Length);
				Byte[] txtmp = null;
				SBUtils.__Global.SetLength(ref txtmp, OutputSize);
				Int32 retVal = Encrypt(ComprValKey, 0, (ComprValKey == null) ? 0 : ComprValKey.Length, txtmp, 0, ref OutputSize);
				if (retVal == 0)
				{
					OutStream.Write(txtmp, 0, OutputSize);
				}
				return retVal;
			}
			SBUtils.__Global.CheckLicenseKey(7);
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				__Global.TickCounter();
			}
			int InKeySize = (Key == null) ? 0 : Key.Length;
			FErrorInfo = "";
			if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
			{
				return 8237;
			}
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			Msg.UseUndefSize = FUseUndefSize;
			Msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctEncryptedData;
			SBPKCS7.TElPKCS7EncryptedData EncrData = Msg.EncryptedData;
			EncrData.Version = 0;
			if (!AdjustKeyAndIVLengths(ref KeyBuffer, ref IVBuffer, ref NonceBuffer))
			{
				Int32 RetVal = 8200;
				FreeAndNilObject(ref Msg);
				return RetVal;
			}
			if (InKeySize != ((KeyBuffer == null) ? 0 : KeyBuffer.Length))
			{
				FreeAndNilObject(ref Msg);
				return 8202;
			}
			GenerateContentKey(ref KeyBuffer, ref IVBuffer, ref NonceBuffer);
			SBUtils.__Global.SBMove(Key, 0, KeyBuffer, 0, (KeyBuffer == null) ? 0 : KeyBuffer.Length);
			SBPKCS7.TElPKCS7EncryptedContent EncryptedContent = EncrData.EncryptedContent;
			EncryptedContent.ContentType = (byte[]) SBPKCS7.__Global.SB_OID_PKCS7_DATA;
			EncryptedContent.ContentEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
			EncryptedContent.UseImplicitContentEncoding = UseImplicitContentEncoding;
			// Parameters are written before the stream is created, with a MAC size of 0, since
			// this form never uses an AEAD algorithm.
			SetupAlgorithmParams(EncryptedContent, KeyBuffer, IVBuffer, NonceBuffer, 0);
			try 
			{
				System.IO.Stream encStream = CreateEncryptingStream(SBUtils.__Global.EmptyArray(), InStream, InCount, KeyBuffer, IVBuffer, NonceBuffer);
				if (encStream != null)
				{
					try 
					{
						EncryptedContent.DataSource.Init(encStream, 0, encStream.Length);
						try 
						{
							Msg.SaveToStream(OutStream);
							return 0;
						}
						catch (Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
								throw;
							return 8213;
						}
						
					}
					finally
					{
						FreeAndNilObject(ref encStream);
					}
				}
				else
				{
					return 8200;
				}
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				return 8200;
			}
			finally
			{
				FreeAndNilObject(ref Msg);
			}
		}
		#endregion
		
		#region properties
		/// <summary>
		/// GOST 28147 parameters.
		/// </summary>
		public Byte[] GOSTParamSet
		{
			get
			{
				return FGOSTParamSet;
			}
			set
			{
				// Writes go through SetGOSTParamSet. The stored value is used by
				// SetupAlgorithmParams and decides which stream constructor CreateEncryptingStream
				// picks for code 28707.
				SetGOSTParamSet(value);
			}
		}
		
		/// <summary>
		/// Storage for recipients certificates.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				SetCertStorage(value);
			}
		}
		
		/// <summary>
		/// Algorithm used for bulk encryption.
		/// </summary>
		public Int32 Algorithm
		{
			get
			{
				return FAlgorithm;
			}
			set
			{
				// The value is stored without checks. CalculateEstimatedSize can still replace it
				// when bit 0 of EncryptionOptions is clear.
				FAlgorithm = value;
			}
		}
		
		/// <summary>
		/// Number of bits in the content encryption key.
		/// </summary>
		public Int32 BitsInKey
		{
			get
			{
				return FBitsInKey;
			}
			set
			{
				FBitsInKey = value;
			}
		}
		
		public Boolean UseUndefSize
		{
			get
			{
				return FUseUndefSize;
			}
			set
			{
				FUseUndefSize = value;
			}
		}
		
		public Boolean UseOAEP
		{
			get
			{
				return FUseOAEP;
			}
			set
			{
				FUseOAEP = value;
			}
		}
		
		/// <summary>
		/// Defaults to 1 in the constructor: the chosen algorithm is kept and the full message is
		/// saved.
		/// </summary>
		public Int16 EncryptionOptions
		{
			get
			{
				return FEncryptionOptions;
			}
			set
			{
				FEncryptionOptions = value;
			}
		}
		
		public Boolean UseImplicitContentEncoding
		{
			get
			{
				return FUseImplicitContentEncoding;
			}
			set
			{
				FUseImplicitContentEncoding = value;
			}
		}
		
		public SBCustomCertStorage.TElCustomCertStorage OriginatorCertificates
		{
			get
			{
				return FOriginatorCertificates;
			}
			set
			{
				SetOriginatorCertificates(value);
			}
		}
		
		public SBCRLStorage.TElCustomCRLStorage OriginatorCRLs
		{
			get
			{
				return FOriginatorCRLs;
			}
			set
			{
				SetOriginatorCRLs(value);
			}
		}
		
		/// <summary>
		/// Returns the owned list itself, so callers add attributes to it directly before calling
		/// Encrypt.
		/// </summary>
		public SBPKCS7Utils.TElPKCS7Attributes UnprotectedAttributes
		{
			get
			{
				return FUnprotectedAttributes;
			}
		}
		
		public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes
		{
			get
			{
				return FAuthAttributes;
			}
		}
		
		/// <summary>
		/// Returns the same list as UnprotectedAttributes; both names read and change one
		/// collection.
		/// </summary>
		public SBPKCS7Utils.TElPKCS7Attributes UnauthenticatedAttributes
		{
			get
			{
				return FUnprotectedAttributes;
			}
		}
		
		#endregion
	}
#endregion
}
