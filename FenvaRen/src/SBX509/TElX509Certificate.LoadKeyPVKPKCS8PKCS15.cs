/*
 * Loads a private key into the certificate object from three encodings: a PVK key file image,
 * PKCS#8 data and a password-protected PKCS#15 structure, plus a stream wrapper for PKCS#15. The
 * PVK and PKCS#8 loaders return integer status codes with 0 for success, while the PKCS#15 loaders
 * throw EElX509Error. Each loader ends by handing decoded key bytes to LoadKeyFromBuffer, which
 * fills FKeyMaterial. The PKCS#15 loader also reads the public modulus and exponent from
 * FKeyMaterial, so the certificate's RSA public key must already be loaded before it is called.
 */
using System;

using SBASN1Tree;
using SBPKCS8;
using SBPublicKeyCrypto;
using SBRC4;
using SBUtils;
using static SBASN1Tree.__Global;
using static SBConstants.__Global;
using static SBEncoding.__Global;
using static SBMSKeyBlob.__Global;
using static SBPEM.__Global;
using static SBUtils.__Global;
using static SBX509.__Global;

namespace SBX509
{

	#region TElX509Certificate

	public partial class TElX509Certificate : TSBControlBase
	{

		/// <summary>
		/// Decodes a PVK image from Buffer[StartIndex..StartIndex+Count) and loads its key blob. It
		/// returns 20482 when neither password-derived key passes PVK_CheckKey, and 20481 on any
		/// header or length mismatch or when the loaded material reports no secret key. Otherwise
		/// it returns the status of ParseMSKeyBlob. Base64 input, in wide-character or plain form,
		/// is decoded first and passed back in through the two-argument overload.
		/// </summary>
		public unsafe int LoadKeyFromBufferPVK(byte[] Buffer, int StartIndex, int Count, string Password)
		{

			byte[] key = null;
			// RC4 state that PVK_CheckKey prepares from the derived key; it is then used to
			// decrypt the rest of the blob.
			TRC4Context Context = new TRC4Context();
			byte[] ms = null;
			byte[] decodedkeyblob = null;
			byte[] DecodedBuffer = null;
			byte[] tmpBuffer = null;
			// Starts as Count, and the Base64 decoders update it to the decoded length.
			int tmpCount = Count;
			int ret;
			int len;

			try
			{
				// The sub-range is copied out so that offset 0 below is the start of the key data;
				// when the range spans the whole buffer, a clone is taken instead.
				if (StartIndex != 0 || (Count < (Buffer == null ? 0 : Buffer.Length)))
				{
					SetLength(ref DecodedBuffer, Count);
					SBMove(Buffer, StartIndex, DecodedBuffer, 0, Count);
				}
				else DecodedBuffer = CloneArray(Buffer);

				// len tracks the bytes not yet consumed: it starts at Count and shrinks as the
				// header, salt, 8-byte prefix and 4 check bytes are passed.
				len = Count;

				if (IsBase64UnicodeSequence(DecodedBuffer, 0, DecodedBuffer == null ? 0 : DecodedBuffer.Length))
				{
					SetLength(ref tmpBuffer, tmpCount);
					Base64UnicodeDecode(DecodedBuffer, ref tmpBuffer, ref tmpCount);
				}
				else
				{
					if (IsBase64Sequence(DecodedBuffer, 0, DecodedBuffer == null ? 0 : DecodedBuffer.Length))
					{
						SetLength(ref tmpBuffer, tmpCount);
						Base64Decode(DecodedBuffer, ref tmpBuffer, ref tmpCount);
					}
					else tmpBuffer = DecodedBuffer;
				}

				SetLength(ref tmpBuffer, tmpCount);

				// tmpBuffer differs from DecodedBuffer only when a Base64 branch produced a new
				// array, so raw binary input falls through to the header parse.
				if (tmpBuffer != DecodedBuffer) return LoadKeyFromBufferPVK(tmpBuffer, Password);

				// Default status for every structural rejection below.
				ret = 20481;

				// The six header fields are read as 32-bit values with BitConverter at offsets 0,
				// 4, 8, 12, 16 and 20.
				if (len - sizeof(TPVKHeader) >= 0)
				{
					TPVKHeader Header;

					Header.magic = (uint)BitConverter.ToInt32(DecodedBuffer, 0);
					Header.reserved = (uint)BitConverter.ToInt32(DecodedBuffer, 4);
					Header.keytype = (uint)BitConverter.ToInt32(DecodedBuffer, 8);
					Header.encrypted = (uint)BitConverter.ToInt32(DecodedBuffer, 12);
					Header.saltlen = (uint)BitConverter.ToInt32(DecodedBuffer, 16);
					Header.keylen = (uint)BitConverter.ToInt32(DecodedBuffer, 20);

					// !DWORD($B0B5F11E) and DWORD(0) and (DWORD(1) or DWORD(2)) and (DWORD(0) or DWORD(1)) and (DWORD(0) or DWORD(16))
					if (Header.magic == 0xB0B5F11E && Header.reserved == 0 && (Header.keytype == 1 || Header.keytype == 2)
						&& (Header.encrypted == 0 || Header.encrypted == 1) && (Header.saltlen == 0 || Header.saltlen == 16))
					{
						// The input must be exactly header plus salt plus blob, with nothing
						// trailing. For example, saltlen 16 and keylen 596 require
						// sizeof(TPVKHeader) + 612 bytes.
						if (len == sizeof(TPVKHeader) + (int)Header.saltlen + (int)Header.keylen)
						{
							SetLength(ref decodedkeyblob, (int)Header.keylen);
							// A blob shorter than 8 bytes cannot hold the prefix copied below and
							// is rejected with 20481.
							if (Header.keylen >= 8)
							{
								int pointer = (int)(sizeof(TPVKHeader) + Header.saltlen);
								len -= (int)(sizeof(TPVKHeader) + Header.saltlen);

								// The first 8 blob bytes are copied as-is on both the plain and
								// the encrypted path.
								SBMove(DecodedBuffer, pointer, decodedkeyblob, 0, 8);

								pointer += 8;
								len -= 8;

								byte[] Salt = null;

								// Only encrypted 1 together with saltlen 16 is decrypted.
								// Encrypted 1 with saltlen 0, or encrypted 0 with a 16-byte salt,
								// takes the plain copy in the else branch.
								if ((Header.encrypted == 1) && (Header.saltlen == 16))
								{
									SetLength(ref key, 16);

									// key here holds the 16 salt bytes that follow the header, not
									// a cipher key.
									SBMove(DecodedBuffer, sizeof(TPVKHeader), key, 0, key == null ? 0 : key.Length);

									if (len >= 4)
									{
										// Derivation is tried first with the flag false; if
										// PVK_CheckKey rejects that result, it is tried once more
										// with the flag true. Only when both attempts fail is
										// 20482 returned.
										Salt = PVK_DeriveKey(BytesOfString(Password), key, false);

										if (!PVK_CheckKey(Salt, DecodedBuffer, pointer, ref decodedkeyblob, 8, ref Context))
										{
											Salt = PVK_DeriveKey(BytesOfString(Password), key, true);

											if (!PVK_CheckKey(Salt, DecodedBuffer, pointer, ref decodedkeyblob, 8, ref Context)) return 20482;
										}

										// Skips the 4 bytes consumed by the check. The remainder,
										// keylen minus 12 bytes, is RC4-decrypted: for keylen 596
										// that is 584 bytes.
										pointer += 4;
										len -= 4;

										SetLength(ref tmpBuffer, len);
										SBMove(DecodedBuffer, pointer, tmpBuffer, 0, tmpBuffer == null ? 0 : tmpBuffer.Length);

										/* decrypt the key blob */
										SBRC4.__Global.Decrypt(ref Context, tmpBuffer, ref tmpBuffer, (uint)len);

										// The decrypted bytes land at offset 12. Bytes 8 to 11 are
										// not written here; the blob was passed to PVK_CheckKey
										// along with offset 8.
										SBMove(tmpBuffer, 0, decodedkeyblob, 12, len);
									}
									else return 20481;
								}
								else SBMove(DecodedBuffer, pointer, decodedkeyblob, 8, decodedkeyblob == null ? 0 : decodedkeyblob.Length - 8);

								int msLen = 0;
								int keySize;

								// This first call serves only to fill msLen, which sizes ms for
								// the second call; the second call's status becomes ret.
								ParseMSKeyBlob(decodedkeyblob, ref ms, ref msLen, out keySize);

								SetLength(ref ms, msLen);
								ret = ParseMSKeyBlob(decodedkeyblob, ref ms, ref msLen, out keySize);

								if (ret == 0)
								{
									SetLength(ref ms, msLen);
									// The result of LoadKeyFromBuffer is ignored; success is
									// judged from FKeyMaterial instead.
									LoadKeyFromBuffer(ms);

									// Key material that loaded but does not report a secret key
									// turns the result into 20481.
									if ((FKeyMaterial != null) && (!FKeyMaterial.SecretKey)) 
										ret = 20481;
								}
							}
							else ret = 20481;
						}
						else ret = 20481;
					}
					else ret = 20481;
				}
				else ret = 20481;
			}
			finally
			{
				// Runs on every exit, including the early returns and the return from the
				// recursive call.
				ReleaseArrays(ref tmpBuffer, ref decodedkeyblob, ref ms);
			}

			return ret;
		}

		/// <summary>
		/// Loads the private key from a PKCS#8 ASN.1 data.
		/// </summary>
		/// <remarks>
		/// This method is functionally equivalent to <see cref="LoadKeyFromBufferPKCS8(byte[], int, int, string)">LoadKeyFromBufferPKCS8</see>, reading the whole buffer.
		/// </remarks>
		/// <param name="Buffer">A buffer to read from.</param>
		/// <param name="Password">The password to use to unprotect the private key.</param>
		/// <returns>An integer value indicating success or failure.</returns>
		public int LoadKeyFromBufferPKCS8(byte[] Buffer, string Password)
		{
			return LoadKeyFromBufferPKCS8(Buffer, 0, Buffer == null ? 0 : Buffer.Length, Password);
		}

		/// <summary>
		/// Loads the private key from a PKCS#8 ASN.1 data.
		/// </summary>
		/// <remarks>
		/// Use this method to load the private key from a buffer containing a
		/// PKCS#8 ASN.1 description.
		/// </remarks>
		/// <param name="Buffer">The input buffer.</param>
		/// <param name="StartIndex">The index of the first byte of the buffer to decode.</param>
		/// <param name="Count">The number of bytes to read from the buffer.</param>
		/// <param name="Password">The password to use to unprotect the private key.</param>
		/// <returns>An integer value indicating success or failure.</returns>
		public int LoadKeyFromBufferPKCS8(byte[] Buffer, int StartIndex, int Count, string Password)
		{
			int result;
			TElPKCS8PrivateKey PKCS8 = new TElPKCS8PrivateKey();
			try
			{
				// Any non-zero status from the PKCS#8 parser is returned unchanged, and nothing is
				// loaded.
				result = PKCS8.LoadFromBuffer(Buffer, StartIndex, Count, Password);
				if (result != 0) return result;
				// The status of this load is ignored, so the method returns 0 once parsing has
				// succeeded.
				LoadKeyFromBuffer(PKCS8.KeyMaterial, 0, PKCS8.KeyMaterial == null ? 0 : PKCS8.KeyMaterial.Length);
			}
			finally
			{
				// FreeAndNil takes an object by reference, so PKCS8 is routed through an object
				// local and then read back.
				object Tmp = PKCS8;
				FreeAndNil(ref Tmp);
				PKCS8 = (TElPKCS8PrivateKey)Tmp;
			}
			return result;
		}

		/// <summary>
		/// Loads the private key from a PKCS#15 
		/// ASN.1 data.
		/// </summary>
		/// <remarks>
		/// Use this method to load a private key from a PKCS#15 ASN.1 data.
		/// </remarks>
		/// <param name="Buffer">The buffer to read ASN.1 data from.</param>
		/// <param name="Password">The password to use to unprotect the private key.</param>
		public void LoadKeyFromBufferPKCS15(byte[] Buffer, string Password)
		{
			byte[] DecryptedBuffer = null;
			byte[] salt = null;
			byte[] Check = null;
			byte[] LocalKey = null;
			byte[] Encrypted = null;
			byte[] DerivedKey = null;
			byte[] RSAPrivKey = null;
			byte[] RSAModulus = null;
			byte[] RSAPubExp = null;
			byte[] key = null;
			byte[] Check1 = null;
			byte[] Check2 = null;
			byte[] Other = null;
			byte[] LocalKeyTemp = null;

			SetLength(ref Check, 0);
			SetLength(ref salt, 0);
			SetLength(ref LocalKey, 0);
			SetLength(ref Encrypted, 0);
			SetLength(ref DerivedKey, 0);

			int rounds = 0;
			int len;

			// The public modulus and exponent used at the end come from the current RSA key
			// material, so an RSA public key must already be present; otherwise 20495 is thrown.
			if (FKeyMaterial == null || !(FKeyMaterial is TElRSAKeyMaterial))
				throw new EElX509Error(20495, "Invalid key material");

			TElASN1ConstrainedTag PKCS15 = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// LoadFromBufferSingle returns -1 on a parse failure; that is the only value
				// rejected here.
				len = PKCS15.LoadFromBufferSingle(Buffer);
				if (len == -1)
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				// The walk descends: an outer SEQUENCE, then the PKCS#15 OID with a [0], a
				// SEQUENCE starting with an INTEGER, and that SEQUENCE's second field. Each shape
				// mismatch throws 513.
				if ((PKCS15.Count != 1) || (!PKCS15.GetField(0).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				bool Found = false;
				TElASN1ConstrainedTag ProtectedPrivateKey = (TElASN1ConstrainedTag)(PKCS15.GetField(0));

				if ((ProtectedPrivateKey.Count != 2) || (!ProtectedPrivateKey.GetField(0).CheckType(0x06, false)) ||
					(!CompareContent(SB_OID_PKCS15, (((TElASN1SimpleTag)(ProtectedPrivateKey.GetField(0))).Content))) || (!ProtectedPrivateKey.GetField(1).CheckType(0xA0, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				ProtectedPrivateKey = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(1));

				if ((ProtectedPrivateKey.Count != 1) || (!ProtectedPrivateKey.GetField(0).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				ProtectedPrivateKey = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(0));

				if ((ProtectedPrivateKey.Count < 2) || (!ProtectedPrivateKey.GetField(0).CheckType(0x02, false)) ||
					(!ProtectedPrivateKey.GetField(1).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				ProtectedPrivateKey = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(1));

				Found = false;
        
				// Each search takes the first child with the wanted context tag and skips the
				// rest. A missing first [0] is reported as 20483; later misses are reported as
				// 513.
				for (int I = 0; I <= ProtectedPrivateKey.Count - 1; I++)
				{
					if (ProtectedPrivateKey.GetField(I).CheckType(0xA0, true))
					{
						ProtectedPrivateKey = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(I));
						Found = true;
						break;
					}
				}

				if (!Found) throw new EElX509Error(20483, "Private key not found");

				Found = false;

				for (int I = 0; I <= ProtectedPrivateKey.Count - 1; I++)
				{
					if (ProtectedPrivateKey.GetField(I).CheckType(0xA0, true))
					{
						ProtectedPrivateKey = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(I));
						Found = true;
						break;
					}
				}

				if (!Found) throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				if ((ProtectedPrivateKey.Count < 1) || (!ProtectedPrivateKey.GetField(0).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				ProtectedPrivateKey = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(0));

				Found = false;

				for (int I = 0; I <= ProtectedPrivateKey.Count - 1; I++)
				{
					if (ProtectedPrivateKey.GetField(I).CheckType(0xA1, true))
					{
						ProtectedPrivateKey = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(I));
						Found = true;
						break;
					}
				}

				if (!Found) throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				if ((ProtectedPrivateKey.Count < 1) || (!ProtectedPrivateKey.GetField(0).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				ProtectedPrivateKey = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(0));

				Found = false;

				// The [2] element must start with an INTEGER, a SET and a SEQUENCE. The SET holds
				// the password recipient data and the SEQUENCE holds the encrypted content.
				for (int I = 0; I <= ProtectedPrivateKey.Count - 1; I++)
				{
					if (ProtectedPrivateKey.GetField(I).CheckType(0xA2, true))
					{
						ProtectedPrivateKey = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(I));
						Found = true;
						break;
					}
				}

				if (!Found) throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				if ((ProtectedPrivateKey.Count < 3) || (!ProtectedPrivateKey.GetField(0).CheckType(0x02, false)) || 
					(!ProtectedPrivateKey.GetField(1).CheckType(0x31, true)) || (!ProtectedPrivateKey.GetField(2).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				TElASN1ConstrainedTag PBESet = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(1));
				TElASN1ConstrainedTag Content = (TElASN1ConstrainedTag)(ProtectedPrivateKey.GetField(2));

				// context specific [3].
				if (!PBESet.GetField(0).CheckType(0xA3, true))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				PBESet = (TElASN1ConstrainedTag)(PBESet.GetField(0));

				// The [3] element must have exactly four fields: an INTEGER, a [0] with the key
				// derivation, a SEQUENCE with the key-encryption algorithm, and an OCTET STRING
				// with the wrapped key.
				if (PBESet.Count != 4)
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				if ((!PBESet.GetField(0).CheckType(0x02, false)) || (!PBESet.GetField(1).CheckType(0xA0, true)) || 
					(!PBESet.GetField(2).CheckType(0x30, true)) || (!PBESet.GetField(3).CheckType(0x04, false)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				TElASN1ConstrainedTag Recepient = (TElASN1ConstrainedTag)(PBESet.GetField(1));
				TElASN1ConstrainedTag Encryption = (TElASN1ConstrainedTag)(PBESet.GetField(2));
				Encrypted = ((TElASN1SimpleTag)(PBESet.GetField(3))).Content;

				// The unwrap below reads the last two 8-byte blocks, so it needs at least 16
				// bytes.
				if (Encrypted == null || Encrypted.Length < 16)
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				// Key derivation must be the PBKDF2 OID with parameters of exactly a salt OCTET
				// STRING and an INTEGER round count; any extra parameter fails the count check.
				if (Recepient.Count != 2 || !Recepient.GetField(0).CheckType(0x06, false) ||
					!CompareContent(((TElASN1SimpleTag)(Recepient.GetField(0))).Content, SB_OID_PBKDF2) ||
					!Recepient.GetField(1).CheckType(0x30, true))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				Recepient = (TElASN1ConstrainedTag)(Recepient.GetField(1));

				if ((Recepient.Count != 2) || (!Recepient.GetField(0).CheckType(0x04, false)) || (!Recepient.GetField(1).CheckType(0x02, false)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				salt = ((TElASN1SimpleTag)(Recepient.GetField(0))).Content;
				rounds = ASN1ReadInteger((TElASN1SimpleTag)(Recepient.GetField(1)));

				// The key-encryption algorithm must be the PWRI KEK OID wrapping DES-EDE3-CBC. Its
				// OCTET STRING, stored in LocalKey, is the IV for the last unwrap pass.
				if (Encryption.Count != 2 || !Encryption.GetField(0).CheckType(0x06, false) ||
					!CompareContent(((TElASN1SimpleTag)(Encryption.GetField(0))).Content, SB_OID_PWRI_KEK) ||
					!Encryption.GetField(1).CheckType(0x30, true))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				Encryption = (TElASN1ConstrainedTag)(Encryption.GetField(1));

				if (Encryption.Count != 2 || !Encryption.GetField(0).CheckType(0x06, false) ||
					!CompareContent(((TElASN1SimpleTag)(Encryption.GetField(0))).Content, SB_OID_DES_EDE3_CBC) ||
					!Encryption.GetField(1).CheckType(0x04, false))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				LocalKey = ((TElASN1SimpleTag)(Encryption.GetField(1))).Content;

				// Content must hold the data OID, a DES-EDE3-CBC SEQUENCE whose OCTET STRING
				// becomes the IV Check, and a primitive [0] with the encrypted key, which is
				// stored in DerivedKey.
				if (Content.Count != 3 || !Content.GetField(0).CheckType(0x06, false) ||
					!CompareContent(((TElASN1SimpleTag)(Content.GetField(0))).Content, SB_OID_DATA) ||
					!Content.GetField(1).CheckType(0x30, true) || !Content.GetField(2).CheckType(0x80, false))
				{
					// context specific [0], primitive.
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
				}
				DerivedKey = ((TElASN1SimpleTag)(Content.GetField(2))).Content;
				Content = (TElASN1ConstrainedTag)(Content.GetField(1));

				if (Content.Count != 2 || !Content.GetField(0).CheckType(0x06, false) ||
					!CompareContent(((TElASN1SimpleTag)(Content.GetField(0))).Content, SB_OID_DES_EDE3_CBC) ||
					!Content.GetField(1).CheckType(0x04, false))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				Check = ((TElASN1SimpleTag)(Content.GetField(1))).Content;
			}
			finally
			{
				object Tmp = PKCS15;
				FreeAndNil(ref Tmp);
				PKCS15 = (TElASN1ConstrainedTag)Tmp;
			}

			// Derives a 24-byte key from the password using the parsed salt and round count.
			PVK_DeriveKey15(Password, salt, rounds, 24, ref key);

			SetLength(ref Check1, 8);
			SetLength(ref Check2, 8);
			SetLength(ref Other, 8);

			SetLength(ref LocalKeyTemp, Encrypted == null ? 0 : Encrypted.Length);
			// Check1 and Check2 are the last two ciphertext blocks: for a 40-byte Encrypted, these
			// are bytes 24 to 31 and 32 to 39.
			SBMove(Encrypted, (Encrypted == null ? 0 : Encrypted.Length) - 16, Check1, 0, 8);
			SBMove(Encrypted, (Encrypted == null ? 0 : Encrypted.Length) - 8, Check2, 0, 8);

			/* Decrypt the local copy of the key using the master key, with last */
			/* 16 bytes (2 chunks) as local IV.                                 */
			EDE_CBC_Decrypt(key, Check1, Check2, 0, 8, ref Other, 0, false);
			// The previous call decrypted Check2 with Check1 as IV, giving Other. This call
			// decrypts all but the last block with Other as the IV; with 40 bytes it fills bytes 0
			// to 31 of LocalKeyTemp.
			EDE_CBC_Decrypt(key, Other, Encrypted, 0, (Encrypted == null ? 0 : Encrypted.Length) - 8, ref LocalKeyTemp, 0, false);

			/* Update the IV for the second decryption pass. */
			SBMove(Other, 0, LocalKeyTemp, (Encrypted == null ? 0 : Encrypted.Length) - 8, 8);

			/* Decrypt the wrapped key once more, using the local IV. */
			EDE_CBC_Decrypt(key, LocalKey, LocalKeyTemp, 0, LocalKeyTemp == null ? 0 : LocalKeyTemp.Length, ref Encrypted, 0, false);
		
			/* Verify the check value */
			if (Encrypted == null || Encrypted.Length < 7)
				throw new EElX509Error(20485, "No private key found");

			// The first unwrapped byte must equal 24, the length of the key copied below; any
			// other value is reported as a wrong password.
			if (Encrypted[0] != 24)
				throw new EElX509Error(20482, "Invalid password");

			// Bytes 1 to 3 are paired with bytes 4 to 6, and each pair OR'd together must give
			// 255; for example, 0x0F with 0xF0 passes.
			if (((Encrypted[1] | Encrypted[4]) != 255) || ((Encrypted[2] | Encrypted[5]) != 255) || ((Encrypted[3] | Encrypted[6]) != 255))
				throw new EElX509Error(20485, "No private key found");

			/* Get the derived key */
			if (Encrypted.Length < 28)
				throw new EElX509Error(20485, "No private key found");

			// Bytes 4 to 27 become the content key, replacing the password-derived key.
			SetLength(ref key, 24);
			SBMove(Encrypted, 4, key, 0, 24);

			SetLength(ref DecryptedBuffer, DerivedKey == null ? 0 : DerivedKey.Length);
			// Unlike the unwrap calls, this call passes true as the last argument. Its returned
			// length, not the input length, trims DecryptedBuffer.
			len = EDE_CBC_Decrypt(key, Check, DerivedKey, 0, DerivedKey == null ? 0 : DerivedKey.Length, ref DecryptedBuffer, 0, true);
			SetLength(ref DecryptedBuffer, len);

			PKCS15 = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!PKCS15.LoadFromBuffer(DecryptedBuffer))
					throw new EElX509Error(20485, "No private key found");

				if ((PKCS15.Count != 1) || (!PKCS15.GetField(0).CheckType(0x30, true)))
					throw new EElX509Error(20485, "No private key found");

				TElASN1ConstrainedTag PrivateKeyInfo = (TElASN1ConstrainedTag)(PKCS15.GetField(0));
				// The decrypted data must be one SEQUENCE of exactly five primitive fields; only
				// the first two are read.
				if (PrivateKeyInfo.Count != 5 || PrivateKeyInfo.GetField(0).IsConstrained || PrivateKeyInfo.GetField(1).IsConstrained || 
					PrivateKeyInfo.GetField(2).IsConstrained || PrivateKeyInfo.GetField(3).IsConstrained || PrivateKeyInfo.GetField(4).IsConstrained)
					throw new EElX509Error(20485, "No private key found");

				RSAModulus = ((TElASN1SimpleTag)(PrivateKeyInfo.GetField(0))).Content;
				RSAPubExp = ((TElASN1SimpleTag)(PrivateKeyInfo.GetField(1))).Content;
			}
			finally
			{
				object Tmp = PKCS15;
				FreeAndNil(ref Tmp);
				PKCS15 = (TElASN1ConstrainedTag)Tmp;
			}

			if ((RSAModulus == null || RSAModulus.Length == 0) || (RSAPubExp == null || RSAPubExp.Length == 0))
				throw new EElX509Error(20485, "No private key found");

			if (((TElRSAKeyMaterial)(FKeyMaterial)).PublicModulus == null || ((TElRSAKeyMaterial)(FKeyMaterial)).PublicModulus.Length == 0 ||
				((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent == null || ((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent.Length == 0)
				throw new EElX509Error(20495, "Invalid key material");

			int ret = 0;

			((TElRSAKeyMaterial)(FKeyMaterial)).EncodePrivateKey(((TElRSAKeyMaterial)(FKeyMaterial)).PublicModulus, 0, ((TElRSAKeyMaterial)(FKeyMaterial)).PublicModulus == null ? 
				0 : ((TElRSAKeyMaterial)(FKeyMaterial)).PublicModulus.Length, ((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent, 0, 
				((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent == null ? 0 : ((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent.Length, 
				((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent, 0, 0, RSAModulus, 0, RSAModulus == null ? 0 : RSAModulus.Length, RSAPubExp, 0, 
				RSAPubExp == null ? 0 : RSAPubExp.Length, ref RSAPrivKey, 0, ref ret);

			// The first call only sets ret, which sizes RSAPrivKey. The identical second call then
			// writes the key from the stored public modulus and exponent, a zero-length value and
			// the two decrypted fields.
			SetLength(ref RSAPrivKey, ret);

			((TElRSAKeyMaterial)(FKeyMaterial)).EncodePrivateKey(((TElRSAKeyMaterial)(FKeyMaterial)).PublicModulus, 0, ((TElRSAKeyMaterial)(FKeyMaterial)).PublicModulus == null ? 
				0 : ((TElRSAKeyMaterial)(FKeyMaterial)).PublicModulus.Length, ((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent, 0, 
				((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent == null ? 0 : ((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent.Length, 
				((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent, 0, 0, RSAModulus, 0, RSAModulus == null ? 0 : RSAModulus.Length, RSAPubExp, 0, 
				RSAPubExp == null ? 0 : RSAPubExp.Length, ref RSAPrivKey, 0, ref ret);

			// The method succeeds only if a private key now exists and the key material reports
			// itself valid.
			LoadKeyFromBuffer(RSAPrivKey, 0, ret);
			if (!PrivateKeyExists || !FKeyMaterial.Valid)
				throw new EElX509Error(20485, "No private key found");
		}

		/// <summary>
		/// Loads the private key from a PKCS#15 
		/// ASN.1 data.
		/// </summary>
		/// <remarks>This method is similar to the <see cref="LoadKeyFromBufferPKCS15">LoadKeyFromBufferPKCS15</see> method, except that it reads the
		/// data from a stream. This can be very helpful if you want to read the data from a connection directly, or if you want to
		/// read only part of the certificate data. 
		/// </remarks>
		/// <param name="Stream">The stream to read ASN.1 data from.</param>
		/// <param name="Password">The password to use to unprotect the private key.</param>
		/// <param name="Count">The amount of data to read from the stream.</param>
		public void LoadKeyFromStreamPKCS15(System.IO.Stream Stream, string Password, int Count = 0)
		{
			byte[] Buffer = null;
			// Count 0 means everything from the current position to the end; any other Count is
			// capped at the remaining length. Both cases need a stream that supports Length and
			// Position.
			if (Count == 0) Count = (int)(Stream.Length - Stream.Position);
			else Count = (int)Min(Stream.Length - Stream.Position, Count);
			SetLength(ref Buffer, Count);
			try
			{
				Stream.Read(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
				LoadKeyFromBufferPKCS15(Buffer, Password);
			}
			finally
			{
				// The buffer is released even when parsing throws.
				ReleaseArray(ref Buffer);
			}
		}
	}

	#endregion TElX509Certificate
}
