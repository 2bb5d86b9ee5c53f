/*
 * Reads a key file in the OpenSSH "openssh-key-v1" layout, decrypts its private section when a
 * password is given, and loads the RSA, DSA, ECDSA or Ed25519 parameters into this key's fields.
 * The header is walked with a running offset FromP, where each string or buffer is a 4-byte length
 * plus its bytes. The bcrypt KDF options and the password give an AES key and IV for the private
 * section. The check integers, the key type and the trailing padding of the decrypted section are
 * then verified. On success FKeyBlob, FComment and FKeyFormat are set and the method returns 0;
 * any rejection returns a nonzero code.
 */
using System;
using System.Security;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Lets offset arithmetic treat a null array as empty, so a missing field moves FromP by
		/// only its 4-byte prefix.
		/// </summary>
		private static int GetArrayLength(byte[] Arr)
		{
			return (Arr == null) ? 0 : Arr.Length;
		}

		private static int GetStringLength(string Str)
		{
			return (Str == null) ? 0 : Str.Length;
		}

		/// <summary>
		/// Buffer holds the file's binary content and Size bounds every header read. The result is
		/// 0 on success, 3330 for most rejections, and 3337 for a "none" cipher given a password or
		/// for mismatched check integers.
		/// </summary>
		protected internal int ParseNewOpenSSHPrivateKey(byte[] Buffer, int Size, string Password)
		{
			TElSSHKey _this = this;

			int Result = 0;
			int Rounds = 0;
			byte[] Salt = null;
			byte[] PrivateMaterial = null;
			byte[] Key = null;
			byte[] IV = null;
			object Obj;

			// A null password and an empty one are handled alike: the KDF options are not parsed
			// and no decryption is attempted.
			bool noPasswordSpecified = string.IsNullOrEmpty(Password);

			byte[] Tmp = SBStrUtils.__Global.StrToUTF8("openssh-key-v1");
			// The magic is followed by a zero byte, so the first field starts one byte after it.
			int FromP = GetArrayLength(Tmp) + 1;
			bool Flag1 = Size < GetArrayLength(Tmp);
			bool Flag2 = false;
			if (!Flag1)
				Flag2 = !SBUtils.__Global.CompareMem(Buffer, 0, Tmp, 0, GetArrayLength(Tmp));
			if (Flag1 || Flag2)
			{
				return 3330;
			}

			#region Release

			SBUtils.__Global.ReleaseArray(ref Tmp);

			#endregion

			try
			{
				// After each read, FromP skips the 4-byte length plus the content, so the next
				// field is read directly after it.
				string Cipher = SBSSHUtils.__Global.ReadString(Buffer, FromP, Size);
				FromP += GetStringLength(Cipher) + 4;
				if (!SBStrUtils.__Global.StringEquals(Cipher, "none") && !SBStrUtils.__Global.StringEquals(Cipher, "aes256-cbc"))
				{
					return 3330;
				}

				// Returning 3337 here keeps this case apart from the 3330 returned for a malformed
				// header.
				if (SBStrUtils.__Global.StringEquals(Cipher, "none") && !noPasswordSpecified)
				{
					return 3337;
				}

				string Kdf = SBSSHUtils.__Global.ReadString(Buffer, FromP, Size);
				FromP += GetStringLength(Kdf) + 4;
				if (!SBStrUtils.__Global.StringEquals(Kdf, "none") && !SBStrUtils.__Global.StringEquals(Kdf, "bcrypt"))
				{
					Result = 3330;
					return Result;
				}

				// The KDF options are always read, to advance FromP, but are parsed only when a
				// password was supplied.
				Tmp = SBSSHUtils.__Global.ReadBuffer(Buffer, FromP, Size);
				FromP += GetArrayLength(Tmp) + 4;
				if (!noPasswordSpecified)
				{
					Salt = SBSSHUtils.__Global.ReadBuffer(Tmp, 0, GetArrayLength(Tmp));
					if (GetArrayLength(Salt) != 16)
					{
						Result = 3330;
						return Result;
					}

					// The round count sits in the 4 bytes after the length-prefixed salt; for a
					// 24-byte options buffer it is read at offset 20 with 4 bytes remaining (24 -
					// 16 - 4).
					Rounds = _this.ReadLength(Tmp, GetArrayLength(Tmp) - GetArrayLength(Salt) - 4, GetArrayLength(Salt) + 4);

					SBUtils.__Global.ReleaseArray(ref Tmp);

					if (FPreserveLoadedKeyParams)
					{
						_this.SetKDFSalt(Salt);
						FKDFRounds = Rounds;
					}
				}

				// Only a file holding exactly one key is accepted.
				int keyCnt = _this.ReadLength(Buffer, Size - FromP, FromP);

				FromP += 4;
				if (keyCnt != 1)
				{
					Result = 3330;
					return Result;
				}

				// Public blob: its type string is kept for comparison, and KeyBlob is then
				// replaced by its second field, which the Ed25519 branch checks against the
				// private section.
				byte[] KeyBlob = SBSSHUtils.__Global.ReadBuffer(Buffer, FromP, Size);
				FromP += GetArrayLength(KeyBlob) + 4;
				Tmp = SBSSHUtils.__Global.ReadBuffer(KeyBlob, 0, GetArrayLength(KeyBlob));
				string SshKeyType = SBStrUtils.__Global.UTF8ToStr(Tmp);

				SBUtils.__Global.ReleaseArray(ref Tmp);
				Tmp = SBSSHUtils.__Global.ReadBuffer(KeyBlob, GetStringLength(SshKeyType) + 4, GetArrayLength(KeyBlob));
				SBUtils.__Global.ReleaseArray(ref KeyBlob);
				KeyBlob = Tmp;

				byte[] EncryptedMaterial = SBSSHUtils.__Global.ReadBuffer(Buffer, FromP, Size);

				FromP += GetArrayLength(EncryptedMaterial) + 4;
				if (SBStrUtils.__Global.StringEquals(Cipher, "none"))
				{
					PrivateMaterial = SBStrUtils.__Global.SBCopy(EncryptedMaterial);
				}
				else if (SBStrUtils.__Global.StringEquals(Cipher, "aes256-cbc"))
				{
					// 48 derived bytes are split into a 32-byte AES-256 key and a 16-byte CBC IV.
					Tmp = _this.BCrypt_PBKDF(Password, Salt, 48, Rounds);
					Key = SBStrUtils.__Global.SBCopy(Tmp, 0, 32);
					IV = SBStrUtils.__Global.SBCopy(Tmp, 32, 16);
					SBUtils.__Global.ReleaseArrays(ref Tmp, ref Salt, true);
				}
				else
				{
					Result = 3330;
					return Result;
				}

				int WrBytes = 0;
				if (!noPasswordSpecified)
				{
					SBSymmetricCrypto.TElSymmetricCryptoFactory Fact = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
					try
					{
						SBSymmetricCrypto.TElSymmetricCrypto SC = Fact.CreateInstance(28679, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						try
						{
							SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
							try
							{
								KeyMaterial.Key = Key;
								KeyMaterial.IV = IV;

								SBUtils.__Global.ReleaseArrays(ref Key, ref IV, true);

								SC.KeyMaterial = KeyMaterial;
								// No padding is removed by the cipher; the private section's own
								// padding is checked byte by byte after parsing.
								SC.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
								WrBytes = 0;
								// The first pass leaves a byte count in WrBytes that sizes
								// PrivateMaterial; the second pass fills it and the final
								// SetLength trims to the count written.
								SC.Decrypt(EncryptedMaterial, 0, GetArrayLength(EncryptedMaterial), ref PrivateMaterial, 0, ref WrBytes);
								SBUtils.__Global.SetLength(ref PrivateMaterial, WrBytes);
								SC.Decrypt(EncryptedMaterial, 0, GetArrayLength(EncryptedMaterial), ref PrivateMaterial, 0, ref WrBytes);
								SBUtils.__Global.SetLength(ref PrivateMaterial, WrBytes);
							}
							finally
							{
								// FreeAndNil takes an object by reference, so each local goes
								// through Obj and is cast back, which leaves it null.
								Obj = KeyMaterial;
								SBUtils.__Global.FreeAndNil(ref Obj);
								KeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)Obj;
							}
						}
						finally
						{
							Obj = SC;
							SBUtils.__Global.FreeAndNil(ref Obj);
							SC = (SBSymmetricCrypto.TElSymmetricCrypto)Obj;
						}
					}
					finally
					{
						Obj = Fact;
						SBUtils.__Global.FreeAndNil(ref Obj);
						Fact = (SBSymmetricCrypto.TElSymmetricCryptoFactory)Obj;
					}
				}

				// Offsets now count within the decrypted private section, not the file buffer.
				FromP = 0;
				int n1 = _this.ReadLength(PrivateMaterial, GetArrayLength(PrivateMaterial) - FromP, FromP);
				FromP += 4;
				int n2 = _this.ReadLength(PrivateMaterial, GetArrayLength(PrivateMaterial) - FromP, FromP);
				FromP += 4;
				// The two check integers match only when the section was decrypted with the right
				// key, so a mismatch is how a wrong password shows up.
				if (n1 != n2)
				{
					Result = 3337;
					return Result;
				}

				if (FPreserveLoadedKeyParams)
				{
					FEncryptionCheckInt = (uint)n1;
				}

				Tmp = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

				string keyType = SBStrUtils.__Global.UTF8ToStr(Tmp);
				SBUtils.__Global.ReleaseArray(ref Tmp);

				#region Compare param block

				// The key type inside the private section must match the one in the public blob.
				if (!SBStrUtils.__Global.StringEquals(keyType, SshKeyType))
				{
					Result = 3330;
					return Result;
				}
				#endregion

				// RSA fields are read in the order n, e, d, iqmp, p, q; only n, e and d go into
				// the encoded FKeyBlob.
				if (SBStrUtils.__Global.StringEquals(keyType, "ssh-rsa"))
				{
					_this.Algorithm = 0;

					FromP += GetStringLength(keyType) + 4;
					FRSAPublicModulus = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FRSAPublicModulus) + 4;
					FRSAPublicExponent = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FRSAPublicExponent) + 4;
					FRSAPrivateExponent = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FRSAPrivateExponent) + 4;
					FRSAIQMP = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FRSAIQMP) + 4;
					FRSAP = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FRSAP) + 4;
					FRSAQ = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FRSAQ) + 4;

					WrBytes = 0;
					SBRSA.__Global.EncodePrivateKey(FRSAPublicModulus, FRSAPublicExponent, FRSAPrivateExponent, ref FKeyBlob, ref WrBytes);
					SBUtils.__Global.SetLength(ref FKeyBlob, WrBytes);
					SBRSA.__Global.EncodePrivateKey(FRSAPublicModulus, FRSAPublicExponent, FRSAPrivateExponent, ref FKeyBlob, ref WrBytes);
					SBUtils.__Global.SetLength(ref FKeyBlob, WrBytes);
				}
				else if (SBStrUtils.__Global.StringEquals(keyType, "ssh-dss"))
				{
					_this.Algorithm = 1;

					FromP += GetStringLength(keyType) + 4;
					FDSSP = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FDSSP) + 4;
					FDSSQ = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FDSSQ) + 4;
					FDSSG = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FDSSG) + 4;
					FDSSY = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FDSSY) + 4;
					FDSSX = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FDSSX) + 4;

					WrBytes = 0;
					SBDSA.__Global.EncodePrivateKey(FDSSP, FDSSQ, FDSSG, FDSSY, FDSSX, ref FKeyBlob, ref WrBytes);
					SBUtils.__Global.SetLength(ref FKeyBlob, WrBytes);
					SBDSA.__Global.EncodePrivateKey(FDSSP, FDSSQ, FDSSG, FDSSY, FDSSX, ref FKeyBlob, ref WrBytes);
					SBUtils.__Global.SetLength(ref FKeyBlob, WrBytes);
				}
				else if (SBStrUtils.__Global.StringStartsWith(keyType, "ecdsa-sha2-"))
				{
					// Checks indices 0 to 12 of SSH2CurveIdentifierStrings against the end of the
					// key type, keeping the first that matches; -1 means no supported curve.
					FCurveID = -1;
					int i1 = 12;
					int i2 = 0;
					if (i2 <= i1)
					{
						i1++;

						do
						{
							if (SBStrUtils.__Global.StringEndsWith(keyType, SBSSHConstants.__Global.SSH2CurveIdentifierStrings[i2]))
							{
								FCurveID = i2;
								break;
							}

							i2++;

						} while (!(i2 == i1));
					}

					if (FCurveID == -1)
					{
						Result = 3330;
						return Result;
					}

					FAlgorithm = 2;

					// The tail from the key type string onward is handed to ParsePublicKeyECDSA,
					// which fills the public point fields used below.
					Tmp = SBStrUtils.__Global.SBCopy(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial) - FromP);

					if (!_this.ParsePublicKeyECDSA(Tmp, GetArrayLength(Tmp)))
					{
						Result = 3330;
						return Result;
					}
					SBUtils.__Global.ReleaseArray(ref Tmp);

					// FECCD is read straight after adding FPrivKeyOffset, so that value must be
					// the private scalar's offset relative to FromP.
					FromP += FPrivKeyOffset;

					FECCD = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FECCD) + 4;

					WrBytes = 0;
					SBECDSA.__Global.EncodePrivateKey(FECCD, FECCQX, FECCQY, FCurveID, ref FKeyBlob, ref WrBytes);
					SBUtils.__Global.SetLength(ref FKeyBlob, WrBytes);
					SBECDSA.__Global.EncodePrivateKey(FECCD, FECCQX, FECCQY, FCurveID, ref FKeyBlob, ref WrBytes);
					SBUtils.__Global.SetLength(ref FKeyBlob, WrBytes);
				}
				else if (SBStrUtils.__Global.StringEquals(keyType, "ssh-ed25519"))
				{
					_this.Algorithm = 2;

					FromP += GetStringLength(keyType) + 4;
					Tmp = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(Tmp) + 4;
					// The public key repeated in the private section must equal the one from the
					// public blob.
					if (SBUtils.__Global.CompareArrays(Tmp, KeyBlob) != 0)
					{
						Result = 3330;
						return Result;
					}

					SBUtils.__Global.ReleaseArray(ref Tmp);

					FECCD = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));

					FromP += GetArrayLength(FECCD) + 4;

					SBPublicKeyCrypto.TElECKeyMaterial ECMaterial = new SBPublicKeyCrypto.TElECKeyMaterial();
					try
					{
						ECMaterial.CompressPoints = true;
						// Q is built as the public key bytes with a leading byte of 2, one byte
						// longer than KeyBlob.
						SBUtils.__Global.SetLength(ref Tmp, GetArrayLength(KeyBlob) + 1);
						SBUtils.__Global.SBMove(KeyBlob, 0, Tmp, 1, GetArrayLength(KeyBlob));
						Tmp[0] = 2;
						SBUtils.__Global.ReleaseArray(ref KeyBlob);
						KeyBlob = Tmp;
						ECMaterial.Curve = 25167;
						ECMaterial.D = FECCD;
						ECMaterial.Q = KeyBlob;
						SBUtils.__Global.ReleaseArray(ref KeyBlob);

						if (!ECMaterial.Valid)
						{
							Result = 3330;
							return Result;
						}

						int tempFKeyBlobSize = 0;
						// The same two-pass sizing as above: a size pass, a resize, then the write
						// and a final trim.
						ECMaterial.SaveSecret(ref FKeyBlob, 0, ref tempFKeyBlobSize);
						SBUtils.__Global.SetLength(ref FKeyBlob, tempFKeyBlobSize);
						ECMaterial.SaveSecret(ref FKeyBlob, 0, ref tempFKeyBlobSize);
						SBUtils.__Global.SetLength(ref FKeyBlob, tempFKeyBlobSize);
						// The curve index is fixed to 12 for this key type, and the QX and QY
						// coordinates are copied out before ECMaterial is freed.
						FCurveID = 12;
						FECCQX = SBStrUtils.__Global.SBCopy(ECMaterial.QX);
						FECCQY = SBStrUtils.__Global.SBCopy(ECMaterial.QY);
					}
					finally
					{
						Obj = ECMaterial;
						SBUtils.__Global.FreeAndNil(ref Obj);
						ECMaterial = (SBPublicKeyCrypto.TElECKeyMaterial)Obj;
					}
				}
				else
				{
					Result = 3330;
					return Result;
				}

				// The comment follows the key parameters for every key type, so FromP must already
				// sit past the last parameter.
				FComment = SBSSHUtils.__Global.ReadBuffer(PrivateMaterial, FromP, GetArrayLength(PrivateMaterial));
				FromP += GetArrayLength(FComment) + 4;

				// Every byte left after the comment must count up from 1, so three leftover bytes
				// must be 1, 2, 3; any other value rejects the key.
				for (int i1 = GetArrayLength(PrivateMaterial) - 1, i2 = FromP; i2 <= i1; ++i2) {
					if (PrivateMaterial[i2] != i2 - FromP + 1) {
						Result = 3330;
						return Result;
					}
				}
				SBUtils.__Global.ReleaseArrays(ref EncryptedMaterial, ref PrivateMaterial);
				FKeyFormat = TSBSSHKeyFormat.kfOpenSSH2;
				_this.TrimParams();
				Result = 0;
			}
			catch (Exception E)
			{
				// Any parsing exception becomes 3330 unless DefaultExceptionHandler asks for it to
				// be rethrown.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}

				Result = 3330;
			}
			return Result;
		}
	}
}
