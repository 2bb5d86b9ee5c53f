/*
 * Implements password-based encryption in the PKCS#5 style, in a v1 form (PBES1) and a v2 form
 * (PBES2). One constructor parses an encryption OID and its DER parameters into salt, iteration
 * count, key length, IV and cipher fields. The other picks a cipher, generates a random salt (and,
 * for v2, a random IV), and writes the matching parameters. Encrypt, Decrypt and DeriveKey then
 * read those shared fields to derive a key from the password and run the symmetric cipher. FIndex
 * selects entries in parallel global tables that decide which scheme, hash and block cipher apply.
 */
using System;
using System.Drawing;
using System.IO.Compression;
using System.Security.Cryptography;


using SBUtils;
using SBConstants;
using SBASN1Tree;


namespace SBPKCS5
{
	/// <summary>
	/// This class represents PKCS#5 v2.0 Password-Based Encryption.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElPKCS5PBE : TSBDisposableBase 
	{
		/// <summary>
		/// Cipher id passed to the symmetric crypto factory; Algorithm exposes it.
		/// </summary>
		private int FAlgorithm;

		/// <summary>
		/// Derived key length in bytes for PBES2, e.g. 16 for AES-128; PBES1 always derives 16
		/// bytes instead.
		/// </summary>
		private int FKeyLength;

		/// <summary>
		/// 2048
		/// </summary>
		private int FIterationCount;
		
		/// <summary>
		/// 8 bytes
		/// </summary>
		private byte[] FSalt;

		/// <summary>
		/// Key derivation id: 29266 routes DeriveKey and the PBES2 paths to DeriveKeyKDF2; any
		/// other value makes DeriveKey use DeriveKeyKDF1.
		/// </summary>
		private int FKeyDerivationFunction;

		/// <summary>
		/// PRF id used by DeriveKeyKDF2; it must appear in SB_PKCS5_PR_FUNCTIONS, and only MAC ids
		/// produce output.
		/// </summary>
		private int FPseudoRandomFunction;

		/// <summary>
		/// Output length in bytes of the PRF, which is also the block length of DeriveKeyKDF2; 20
		/// when set with PRF 29441.
		/// </summary>
		private int FPseudoRandomFunctionSize;

		/// <summary>
		/// Hash id used only by DeriveKeyKDF1.
		/// </summary>
		private int FHashFunction;

		/// <summary>
		/// Index into the parallel tables SB_PKCS5_SUPPORTED_OIDs, SB_PKCS5_SUPPORTED_ALGs,
		/// SB_PKCS5_PBES_FUNCTIONS, SB_PKCS5_HASH_FUNCTIONS and SB_PKCS5_BLOCK_FUNCTIONS, searched
		/// over indices 0 to 6.
		/// </summary>
		private int FIndex;

		/// <summary>
		/// IV for the PBES2 cipher; PBES1 takes its IV from the derived key instead.
		/// </summary>
		private byte[] FIV;

		/// <summary>
		/// Encryption scheme OID, taken from the caller or from the table at FIndex.
		/// </summary>
		private byte[] FEncryptionAlgorithm;

		/// <summary>
		/// DER parameters for FEncryptionAlgorithm, either as supplied or as written by
		/// WriteESParams during construction.
		/// </summary>
		private byte[] FEncryptionAlgorithmParams;

		/// <summary>
		/// Cipher OID written into the PBES2 parameters by WriteES2Params.
		/// </summary>
		private byte[] FSymmetricAlgorithm;

		/// <summary>
		/// Selects the parameter writer: sbP5v1 gives WriteES1Params, anything else WriteES2Params.
		/// </summary>
		private TSBPKCS5Version FVersion;

		/// <summary>
		/// Hashes Password followed by FSalt, then rehashes that digest, FIterationCount times in
		/// total, and keeps the first Size bytes of the final digest.
		/// </summary>
		private void DeriveKeyKDF1(byte[] Password, int Size, ref byte[] Key)
		{
			int DigestSize;

			try
			{
				DigestSize = SBHashFunction.TElHashFunction.GetDigestSizeBits(FHashFunction, null);
			}
			catch (SBHashFunction.EElHashFunctionUnsupportedError E)
			{
				throw new EElPKCS5UnsupportedError(E.Message);
			}

			// The result is a prefix of a single digest, so Size cannot exceed it; with a 160-bit
			// digest, Size 16 passes and Size 24 throws.
			if ((DigestSize / 8) < Size)
			{
				throw new EElPKCS5InternalError("Digest too short");
			}

			// The salt must be exactly 8 bytes and at least one hash round is required.
			if ((FSalt == null || FSalt.Length != 8) || (FIterationCount <= 0))
			{
				throw new EElPKCS5InvalidParameterError("Invalid salt or iteration count");
			}

			SBHashFunction.TElHashFunction Hash;
			try
			{
				Hash = new SBHashFunction.TElHashFunction(FHashFunction, (SBCryptoProv.TElCustomCryptoProvider)null);
			}
			catch (SBHashFunction.EElHashFunctionUnsupportedError E)
			{
				throw new EElPKCS5UnsupportedError(E.Message);
			}

			byte[] dK;
			try
			{
				int i;
				int k;

				// Round one hashes Password||Salt; each later round hashes the previous digest
				// only.
				dK = SBUtils.Unit.SBConcatArrays(Password, FSalt);

				k = FIterationCount - 1;
				i = 0;

				// Runs for i = 0 to FIterationCount - 1, so a count of 2048 gives 2048 hash calls.
				if (i <= k)
						{
						do
						{
							Hash.Reset();
							Hash.Update(dK, 0, dK.Length);
							dK = Hash.Finish();

							i++;
						}
						while (i != k+1);

					}

			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides whether the original exception is rethrown;
				// otherwise it is replaced by a generic internal error.
				if (SBUtils.Unit.DefaultExceptionHandler(E))
					throw;
				throw new EElPKCS5InternalError("Internal error");
			}
			finally
			{
				object refHash = Hash;
				SBUtils.Unit.FreeAndNil(ref refHash);
				Hash = (SBHashFunction.TElHashFunction)(refHash);
			}

			// Trims the digest to the requested size, e.g. 20 bytes down to 16 for PBES1.
			SBUtils.Unit.SetLength(ref dK, Size);
			Key = dK;
		}
		
		/// <summary>
		/// Builds the key from hashLen-sized blocks: for block i, U1 = PRF(Password, Salt || 32-bit
		/// i), each next U is PRF(Password, previous U), and the block is the XOR of all
		/// FIterationCount values of U.
		/// </summary>
		private void DeriveKeyKDF2(byte[] Password, int Size, ref byte[] Key)
		{
			byte[] tempKey = null;
			byte[] block = null;

			try
			{
				int hashLen, blocksNum;
				try
				{
					hashLen = this.FPseudoRandomFunctionSize;
					// Rounds the block count up: Size 24 with hashLen 20 gives (23 / 20) + 1 = 2
					// blocks, i.e. 40 bytes, later cut to 24.
					blocksNum = (Size - 1) / hashLen + 1;
				}
				catch (SBHashFunction.EElHashFunctionUnsupportedError E)
				{
					throw new EElPKCS5UnsupportedError(E.Message);
				}
				// Key is rebuilt from empty, so any array the caller passed in is discarded.
				SBUtils.Unit.SetLength(ref Key, 0);

				int lastByte = blocksNum;
				int i = 1;
				if (i <= lastByte)
				{
					do
					{
						SBUtils.Unit.SetLength(ref block, hashLen);
						SBUtils.Unit.FillChar(block, hashLen, (byte)0, 0);
						// The block counter starts at 1, and a fresh zeroed block is the starting
						// XOR accumulator.
						byte[] iBytes = SBUtils.Unit.GetBytes32((uint)(i));

						// Only the first PRF call uses salt plus counter; later calls chain on the
						// previous PRF output held in tempKey.
						tempKey = SBUtils.Unit.SBConcatArrays(FSalt, iBytes);
						SBUtils.Unit.ReleaseArray(ref iBytes);

						int lastCount = this.FIterationCount - 1;
						int j = 0;
						if (j <= lastCount)
						{
							do
							{
								// The password travels as a string here, and PRFHMAC turns it back
								// into HMAC key bytes.
								tempKey = this.PRF(SBUtils.Unit.StringOfBytes(Password), tempKey);

								// XORs as many bytes as the PRF returned; a null result
								// contributes nothing.
								int lastK = (tempKey != null ? tempKey.Length : 0) - 1;
								int k = 0;
								if (k <= lastK)
								{
									do
									{
										block[k] = (Byte)((byte)block[k] ^ (byte)(tempKey[k]));
										k = k + 1;
									}
									while (k != lastK + 1);
								}
								j = j + 1;
							}
							while (j != lastCount + 1);
						}

						// Blocks are appended in counter order, so block 1 supplies the first
						// hashLen key bytes.
						Key = SBUtils.Unit.SBConcatArrays(Key, block);
						i = i + 1;
					}
					while (i != lastByte + 1);
				}

				// Cuts the concatenated blocks to the requested length.
				SBUtils.Unit.SetLength(ref Key, Size);
			}
			finally
			{
				SBUtils.Unit.ReleaseArrays(ref tempKey, ref block);
			}
		}

		/// <summary>
		/// Returns the index among the 7 table entries (0 to 6) whose OID matches, or -1 if none
		/// does.
		/// </summary>
		private int FindAlgIndexByOID(byte[] OID)
		{
			int Result = -1, lastAlg = 6, i = 0;
			if (i <= lastAlg)
			{
				do
				{
					if (SBUtils.Unit.CompareContent(__Global.SB_PKCS5_SUPPORTED_OIDs[i], OID))
					{
						Result = i;
						break;
					}
					i = i + 1;
				}
				while (i != lastAlg + 1);
			}

			return Result;
		}

		/// <summary>
		/// Parses PBES1 parameters, a SEQUENCE of an OCTET STRING salt and an INTEGER iteration
		/// count, and loads hash and cipher ids from the tables at FIndex, which must already be
		/// set.
		/// </summary>
		private void ProcessPBES1Params(byte[] Params)
		{
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Params, 0, Params != null ? Params.Length : 0))
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}

				// Requires exactly one top-level SEQUENCE (tag 48) holding an OCTET STRING (tag 4)
				// followed by an INTEGER (tag 2), with nothing else.
				if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(48, true)) ||
					((TElASN1ConstrainedTag)Tag.GetField(0)).Count != 2 ||
					!((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0).CheckType(4, false) ||
					!((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1).CheckType(2, false))
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}

				FSalt = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0)).Content;
				FIterationCount = SBASN1Tree.Unit.ASN1ReadInteger((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1));

				if (FSalt == null || FSalt.Length != 8 || FIterationCount <= 0)
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}
			}
			finally
			{
				object refTag = Tag;
				SBUtils.Unit.FreeAndNil(ref refTag);
				Tag = (TElASN1ConstrainedTag)(refTag);
			} // finally

			// Runs only after the tag is freed and the checks pass; a parse failure leaves these
			// two fields untouched.
			FHashFunction = __Global.SB_PKCS5_HASH_FUNCTIONS[FIndex];
			FAlgorithm = __Global.SB_PKCS5_BLOCK_FUNCTIONS[FIndex];
		}
		
		/// <summary>
		/// Parses PBES2 parameters, a SEQUENCE of two AlgorithmIdentifier SEQUENCEs: the key
		/// derivation function first, then the encryption scheme.
		/// </summary>
		private void ProcessPBES2Params(byte[] Params)
		{
			byte[] KDF_OID = null, KDF_Params = null;
			byte[] ES_OID = null, ES_Params = null;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Params, 0, Params != null ? Params.Length : 0))
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}

				// Both inner fields must be constructed SEQUENCEs; ProcessAlgorithmIdentifier then
				// splits each into OID and parameter bytes.
				if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(48, true)) ||
					((TElASN1ConstrainedTag)Tag.GetField(0)).Count != 2 ||
					!((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0).CheckType(48, true) ||
					!((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1).CheckType(48, true))
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}

				TElASN1ConstrainedTag Tag1;
				Tag1 = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0));

				if (SBPKCS7Utils.Unit.ProcessAlgorithmIdentifier(Tag1, ref KDF_OID, ref KDF_Params, false) != 0)
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}

				Tag1 = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1));

				if (SBPKCS7Utils.Unit.ProcessAlgorithmIdentifier(Tag1, ref ES_OID, ref ES_Params, false) != 0)
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}

				// Key derivation is processed before the cipher, so the key length that
				// ProcessESParams derives from the cipher replaces any keyLength read from the
				// PBKDF2 parameters.
				this.ProcessKDFParams(KDF_OID, KDF_Params);
				this.ProcessESParams(ES_OID, ES_Params);
			}
			finally
			{
				object refTag = Tag;
				SBUtils.Unit.FreeAndNil(ref refTag);
				Tag = (TElASN1ConstrainedTag)(refTag);
				SBUtils.Unit.ReleaseArrays(ref KDF_OID, ref KDF_Params, ref ES_OID, ref ES_Params);
			} // finally
		}

		/// <summary>
		/// Derives 16 bytes with DeriveKeyKDF1 and uses bytes 0–7 as the cipher key and bytes 8–15
		/// as the IV, then decrypts with the table cipher.
		/// </summary>
		private void DecryptPBES1(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
		{
			byte[] Key = null, TempKey = null, IV = null;

			try
			{
				DeriveKeyKDF1(SBUtils.Unit.BytesOfString(Password), 16, ref Key);


				SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
				SBSymmetricCrypto.TElSymmetricKeyMaterial KeyM = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
				SBSymmetricCrypto.TElSymmetricCrypto SCrypto;
				try
				{
					// Fixed 8 + 8 split of the 16-byte derived key.
					SBUtils.Unit.SetLength(ref TempKey, 8);
					SBUtils.Unit.SetLength(ref IV, 8);
					SBUtils.Unit.SBMove(Key, 0, TempKey, 0, 8);
					SBUtils.Unit.SBMove(Key, 8, IV, 0, 8);
					// The factory returns null for a cipher id it cannot build, which becomes an
					// unsupported-algorithm error.
					SCrypto = Factory.CreateInstance(FAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
					if (SCrypto == null)
					{
						throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.IntToStr(__Global.SB_PKCS5_BLOCK_FUNCTIONS[FIndex])));
					}
					
					KeyM.Key = TempKey;
					KeyM.IV = IV;

					try
					{
						SCrypto.KeyMaterial = KeyM;
						SCrypto.Decrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
					}
					finally
					{
						object refSCrypto = SCrypto;
						SBUtils.Unit.FreeAndNil(ref refSCrypto);
						SCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)(refSCrypto);
					} // finally
				}
				finally
				{
					object refFactory = Factory;
					SBUtils.Unit.FreeAndNil(ref refFactory);
					Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)(refFactory);
					object refKeyM = KeyM;
					SBUtils.Unit.FreeAndNil(ref refKeyM);
					KeyM = (SBSymmetricCrypto.TElSymmetricKeyMaterial)(refKeyM);
				} // finally

			}
			finally
			{
				SBUtils.Unit.ReleaseArrays(ref Key, ref TempKey, ref IV);
			}

		}
		
		/// <summary>
		/// Derives FKeyLength bytes with PBKDF2 and decrypts with the cipher and IV taken from the
		/// parsed or generated PBES2 parameters.
		/// </summary>
		private void DecryptPBES2(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
		{
			byte[] Key = null;
			try
			{
				// Only the PBKDF2 id is accepted here; anything else is rejected before any crypto
				// object is created.
				if (FKeyDerivationFunction == 29266)
				{
					DeriveKeyKDF2(SBUtils.Unit.BytesOfString(Password), FKeyLength, ref Key);
				}
				else
				{
					throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.IntToStr(FKeyDerivationFunction)));
				}
				SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
				SBSymmetricCrypto.TElSymmetricKeyMaterial KeyM = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
				SBSymmetricCrypto.TElSymmetricCrypto SCrypto;
				try
				{
					SCrypto = 
						Factory.CreateInstance(FAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
					if (SCrypto == null)
					{
						throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.IntToStr(__Global.SB_PKCS5_BLOCK_FUNCTIONS[FIndex])));
					}

					KeyM.Key = Key;
					// Uses the stored FIV, so Encrypt and Decrypt on the same object share one IV.
					KeyM.IV = FIV;

					SCrypto.KeyMaterial = KeyM;
					try
					{
						SCrypto.Decrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
					}
					finally
					{
						object refSCrypto = SCrypto;
						SBUtils.Unit.FreeAndNil(ref refSCrypto);
						SCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)(refSCrypto);
					} // finally
				}
				finally
				{
					object refKeyM = KeyM;
					SBUtils.Unit.FreeAndNil(ref refKeyM);
					KeyM = (SBSymmetricCrypto.TElSymmetricKeyMaterial)(refKeyM);
					object refFactory = Factory;
					SBUtils.Unit.FreeAndNil(ref refFactory);
					Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)(refFactory);
				} // finally
			}
			finally
			{
				SBUtils.Unit.ReleaseArray(ref Key);
			}
		}

		/// <summary>
		/// Encrypting mirror of DecryptPBES1: same 16-byte KDF1 key split into an 8-byte key and an
		/// 8-byte IV.
		/// </summary>
		private void EncryptPBES1(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
		{
			byte[] Key = null;
			byte[] TempKey = null, IV = null;

			try
			{
				DeriveKeyKDF1(SBUtils.Unit.BytesOfString(Password), 16, ref Key);

				SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
				SBSymmetricCrypto.TElSymmetricKeyMaterial KeyM = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);

				SBSymmetricCrypto.TElSymmetricCrypto SCrypto;
				try
				{
					SBUtils.Unit.SetLength(ref TempKey, 8);
					SBUtils.Unit.SetLength(ref IV, 8);
					SBUtils.Unit.SBMove(Key, 0, TempKey, 0, 8);
					SBUtils.Unit.SBMove(Key, 8, IV, 0, 8);
					SCrypto = Factory.CreateInstance(FAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);

					if (SCrypto == null)
					{
						throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.IntToStr(__Global.SB_PKCS5_BLOCK_FUNCTIONS[FIndex])));
					}

					KeyM.Key = TempKey;
					KeyM.IV = IV;
					try
					{
						SCrypto.KeyMaterial = KeyM;
						SCrypto.Encrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
					}
					finally
					{
						object refSCrypto = SCrypto;
						SBUtils.Unit.FreeAndNil(ref refSCrypto);
						SCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)(refSCrypto);
					} // finally
				}
				finally
				{
					object refKeyM = KeyM;
					SBUtils.Unit.FreeAndNil(ref refKeyM);
					KeyM = (SBSymmetricCrypto.TElSymmetricKeyMaterial)(refKeyM);
					object refFactory = Factory;
					SBUtils.Unit.FreeAndNil(ref refFactory);
					Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)(refFactory);
				} // finally

			}
			finally
			{
				SBUtils.Unit.ReleaseArray(ref Key);
			}
		}

		/// <summary>
		/// Encrypting mirror of DecryptPBES2, using FKeyLength bytes of PBKDF2 output and FIV.
		/// </summary>
		private void EncryptPBES2(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
		{
			byte[] Key = null;
			try
			{
				if (FKeyDerivationFunction == 29266)
				{
					DeriveKeyKDF2(SBUtils.Unit.BytesOfString(Password), FKeyLength, ref Key);
				}
				else
				{
					throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.IntToStr(FKeyDerivationFunction)));
				}

				SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
				SBSymmetricCrypto.TElSymmetricKeyMaterial KeyM = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
				SBSymmetricCrypto.TElSymmetricCrypto SCrypto;
				try
				{
					SCrypto =
						Factory.CreateInstance(FAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
					if (SCrypto == null)
					{
						throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.IntToStr(__Global.SB_PKCS5_BLOCK_FUNCTIONS[FIndex])));
					}

					KeyM.Key = Key;
					KeyM.IV = FIV;

					SCrypto.KeyMaterial = KeyM;
					try
					{
						SCrypto.Encrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
					}
					finally
					{
						object refSCrypto = SCrypto;
						SBUtils.Unit.FreeAndNil(ref refSCrypto);
						SCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)(refSCrypto);
					} // finally
				}
				finally
				{
					object refKeyM = KeyM;
					SBUtils.Unit.FreeAndNil(ref refKeyM);
					KeyM = (SBSymmetricCrypto.TElSymmetricKeyMaterial)(refKeyM);
					object refFactory = Factory;
					SBUtils.Unit.FreeAndNil(ref refFactory);
					Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)(refFactory);
				} // finally
			}
			finally
			{
				SBUtils.Unit.ReleaseArray(ref Key);
			}
		}

		/// <summary>
		/// Accepts only the PBKDF2 OID; any other key derivation OID is reported as unsupported.
		/// </summary>
		private void ProcessKDFParams(byte[] OID, byte[] Params)
		{
			if (SBUtils.Unit.CompareContent(SBConstants.Unit.SB_OID_PBKDF2, OID))
			{
				ProcessPBKDF2Params(Params);
			} // if
			else
			{
				throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.OIDToStr(OID)));
			}
		}

		/// <summary>
		/// Reads PBKDF2 parameters in order: salt and iteration count are required, then an
		/// optional key length and an optional PRF AlgorithmIdentifier; any field left over is
		/// rejected.
		/// </summary>
		private void ProcessPBKDF2Params(byte[] Params)
		{
			byte[] PRFOID = null, PRFParams = null;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Params, 0, Params != null ? Params.Length : 0))
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}

				if (Tag.Count != 1 ||
					!(Tag.GetField(0).CheckType(48, true)))
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}

				TElASN1ConstrainedTag K = (TElASN1ConstrainedTag)Tag.GetField(0);

				// n walks the SEQUENCE fields; each optional field advances it only when present.
				int n = 0;
				// salt
				if (n >= K.Count || !K.GetField(n).CheckType(4, false))
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}

				FSalt = ((TElASN1SimpleTag)K.GetField(n)).Content;
				n = n + 1;
				// iteration counter
				if (n >= K.Count || !K.GetField(n).CheckType(2, false))
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}

				// The salt is stored as read, with no length check, unlike the 8-byte rule in
				// PBES1.
				FIterationCount = SBASN1Tree.Unit.ASN1ReadInteger((TElASN1SimpleTag)K.GetField(n));
				// The key length is optional and recognised only as an INTEGER directly after the
				// count.
				n = n + 1;
				// key length
				if (n < K.Count && K.GetField(n).CheckType(2, false))
				{
					FKeyLength = SBASN1Tree.Unit.ASN1ReadInteger((TElASN1SimpleTag)K.GetField(n));
					n = n + 1;
				}

				// prf algorithm identifier
				if (n < K.Count && K.GetField(n).CheckType(48, true))
				{
					// A PRF that is present must be the SB_OID_RSA_HMACSHA1 OID; any other OID
					// throws as unsupported.
					if (SBPKCS7Utils.Unit.ProcessAlgorithmIdentifier(K.GetField(n), ref PRFOID, ref PRFParams, false) != 0)
					{
						throw new EElPKCS5InvalidParameterError("Invalid parameters");
					}

					if (!SBUtils.Unit.CompareContent(PRFOID, SBConstants.Unit.SB_OID_RSA_HMACSHA1))
					{
						throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.OIDToStr(PRFOID)));
					}

					n = n + 1;
				}
				else if (n >= K.Count)
				{
					// With no PRF field the HMAC-SHA1 OID is assumed, with NULL parameters.
					PRFOID = SBConstants.Unit.SB_OID_RSA_HMACSHA1;
					PRFParams = SBUtils.Unit.BytesOfString("\x05\x00");
				}

				// The PRF id and its 20-byte output are set no matter which of the branches above
				// ran.
				FPseudoRandomFunction = 29441;
				FPseudoRandomFunctionSize = 20;

				// A field that is neither a key length nor a PRF identifier stays unconsumed and
				// fails here.
				if (n < K.Count)
				{
					throw new EElPKCS5InvalidParameterError("Invalid parameters");
				}
			}
			finally
			{
				object refTag = Tag;
				SBUtils.Unit.FreeAndNil(ref refTag);
				Tag = (TElASN1ConstrainedTag)(refTag);
				SBUtils.Unit.ReleaseArrays(ref PRFOID, ref PRFParams);
			} // finally

			// Set only after parsing succeeds, which selects DeriveKeyKDF2 for later derivation.
			FKeyDerivationFunction = 29266;
		}

		/// <summary>
		/// Maps the cipher OID to an algorithm and gets IV and key length: RC2 through its own
		/// parameter parser, the others from an OCTET STRING IV plus a fixed key size.
		/// </summary>
		private void ProcessESParams(byte[] OID, byte[] Params)
		{
			int Algorithm = SBConstants.Unit.GetAlgorithmByOID(OID, false);

			if (Algorithm == SBConstants.Unit.SB_ALGORITHM_UNKNOWN)
			{
				throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.OIDToStr(OID)));
			} // if

			byte[] IV = null;
			int KeyLength = 0;

			if (Algorithm == SBConstants.Unit.SB_ALGORITHM_CNT_RC2)
			{
				if (!SBRC2.Unit.ParseASN1Params(Params, ref IV, ref KeyLength))
				{
					return;
				}

				// Converts the RC2 key length from bits to bytes, e.g. 128 to 16.
				KeyLength = KeyLength >> 3;
			} // if
			else
			{
				TElASN1ConstrainedTag  Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (!Tag.LoadFromBuffer(Params, 0, Params != null ? Params.Length : 0))
					{
						throw new EElPKCS5UnsupportedError("Invalid parameters");
					}

					// Non-RC2 parameters must be exactly one OCTET STRING, which is copied as the
					// IV.
					if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(4, false)))
					{
						throw new EElPKCS5UnsupportedError("Invalid parameters");
					}

					IV = SBUtils.Unit.CloneArray(((TElASN1SimpleTag)Tag.GetField(0)).Content);
				}
				finally
				{
					object refTag = Tag;
					SBUtils.Unit.FreeAndNil(ref refTag);
					Tag = (TElASN1ConstrainedTag)(refTag);
				}

				// Key sizes in bytes: DES 8, 3DES 24, AES 16, 24 or 32; any other cipher throws.
				if (Algorithm == SBConstants.Unit.SB_ALGORITHM_CNT_DES)
				{
					KeyLength = 8;
				} // if
				else if (Algorithm == SBConstants.Unit.SB_ALGORITHM_CNT_3DES)
				{
					KeyLength = 24;
				} // if
				else if (Algorithm == SBConstants.Unit.SB_ALGORITHM_CNT_AES128)
				{
					KeyLength = 16;
				} // if
				else if (Algorithm == SBConstants.Unit.SB_ALGORITHM_CNT_AES192)
				{
					KeyLength = 24;
				} // if
				else if (Algorithm == SBConstants.Unit.SB_ALGORITHM_CNT_AES256)
				{
					KeyLength = 32;
				} // if
				else
				{
					throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.OIDToStr(OID)));
				}
			} // else

			// All four fields are assigned together at the end, so a thrown error leaves them
			// unchanged.
			FKeyLength = KeyLength;
			FIV = IV;
			FSymmetricAlgorithm = OID;
			FAlgorithm = Algorithm;
		}
		
		/// <summary>
		/// Chooses the v1 or v2 parameter layout by FVersion.
		/// </summary>
		private byte[] WriteESParams()
		{
			byte[] ESParams;
			if (this.FVersion == TSBPKCS5Version.sbP5v1)
			{
				ESParams = this.WriteES1Params();
			}
			else
			{
				ESParams = this.WriteES2Params();
			}
			return ESParams;
		}

		/// <summary>
		/// PBES2-params (RFC 8018, A.4): SEQUENCE { AlgorithmIdentifier { PBKDF2, SEQUENCE { salt,
		/// iterationCount, keyLength (RC2 only) } }, AlgorithmIdentifier { cipher OID, params } },
		/// where the cipher params are RC2-CBC-Parameter for RC2 and the IV as an OCTET STRING
		/// otherwise. The PRF is left at its default, HMAC-SHA1, the only one read back.
		/// </summary>
		private byte[] WriteES2Params()
		{
			byte[] Result = null;
			byte[] KDFParams = null;
			byte[] CipherParams = null;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				bool IsRC2 = FAlgorithm == SBConstants.Unit.SB_ALGORITHM_CNT_RC2;
				// PBKDF2-params.
				Tag.TagId = 48;
				TElASN1SimpleTag K = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				K.TagId = 4;
				K.Content = FSalt;
				K = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				K.TagId = 2;
				SBASN1Tree.Unit.ASN1WriteInteger(K, FIterationCount);
				// The PBKDF2 keyLength field is written only for RC2; other ciphers imply their
				// key size through their OID.
				if (IsRC2)
				{
					K = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
					K.TagId = 2;
					SBASN1Tree.Unit.ASN1WriteInteger(K, FKeyLength);
				}
				// Serialises the PBKDF2 parameters, then clears Tag so the same object can be
				// reused for the cipher parameters.
				KDFParams = SaveTag(Tag);
				Tag.Clear();
				// Cipher parameters.
				if (IsRC2)
				{
					// Converts bytes back to bits, e.g. FKeyLength 16 gives 128.
					int Bits = FKeyLength << 3;
					Tag.TagId = 48;
					K = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
					K.TagId = 2;
					// Writes the RC2 parameter version: 40 bits becomes 160, 64 becomes 120, 128
					// becomes 58, and any other size is written as the bit count itself.
					SBASN1Tree.Unit.ASN1WriteInteger(K, Bits == 40 ? 160 : Bits == 64 ? 120 : Bits == 128 ? 58 : Bits);
					K = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
					K.TagId = 4;
					K.Content = FIV;
					CipherParams = SaveTag(Tag);
				}
				else
				{
					TElASN1SimpleTag IVTag = TElASN1SimpleTag.CreateInstance();
					try
					{
						IVTag.TagId = 4;
						IVTag.Content = FIV;
						int L = 0;
						// The first save gets the needed length in L, the buffer is sized to L and
						// saved again, then trimmed to the final L.
						IVTag.SaveToBuffer(ref CipherParams, ref L);
						SBUtils.Unit.SetLength(ref CipherParams, L);
						IVTag.SaveToBuffer(ref CipherParams, ref L);
						SBUtils.Unit.SetLength(ref CipherParams, L);
					}
					finally
					{
						object refIV = IVTag;
						SBUtils.Unit.FreeAndNil(ref refIV);
					}
				}
				// Reuses Tag as the outer SEQUENCE of the two AlgorithmIdentifiers, in the order
				// ProcessPBES2Params expects.
				Tag.Clear();
				Tag.TagId = 48;
				SBPKCS7Utils.Unit.SaveAlgorithmIdentifier((TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true)), SBConstants.Unit.SB_OID_PBKDF2, KDFParams);
				SBPKCS7Utils.Unit.SaveAlgorithmIdentifier((TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true)), FSymmetricAlgorithm, CipherParams);
				Result = SaveTag(Tag);
			}
			finally
			{
				object refTag = Tag;
				SBUtils.Unit.FreeAndNil(ref refTag);
				Tag = (TElASN1ConstrainedTag)(refTag);
				SBUtils.Unit.ReleaseArrays(ref KDFParams, ref CipherParams);
			}

			return Result;
		}

		/// <summary>
		/// Encodes a tag into an exact-size array: the first save reports the length, the second
		/// fills the buffer.
		/// </summary>
		private static byte[] SaveTag(TElASN1ConstrainedTag Tag)
		{
			byte[] Result = null;
			int L = 0;
			Tag.SaveToBuffer(ref Result, ref L);
			SBUtils.Unit.SetLength(ref Result, L);
			Tag.SaveToBuffer(ref Result, ref L);
			SBUtils.Unit.SetLength(ref Result, L);
			return Result;
		}

		/// <summary>
		/// Encodes SEQUENCE { salt, iterationCount }, the layout that ProcessPBES1Params reads
		/// back.
		/// </summary>
		private byte[] WriteES1Params()
		{
			byte[] Result = null;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = 48;
				TElASN1SimpleTag K = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				K.TagId = 4;
				K.Content = FSalt;
				K = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				K.TagId = 2;
				SBASN1Tree.Unit.ASN1WriteInteger(K, FIterationCount);
				int L = 0;

				Tag.SaveToBuffer(ref Result, ref L);
				SBUtils.Unit.SetLength(ref Result, L);
				Tag.SaveToBuffer(ref Result, ref L);
				SBUtils.Unit.SetLength(ref Result, L);
			}
			finally
			{
				object refTag = Tag;
				SBUtils.Unit.FreeAndNil(ref refTag);
				Tag = (TElASN1ConstrainedTag)(refTag);
			}

			return Result;
		}

		/// <summary>
		/// Checks that the PRF is listed as supported, then computes it only for MAC algorithms;
		/// for a supported non-MAC id it returns null.
		/// </summary>
		private byte[] PRF(string Password, byte[] Salt)
		{
			byte[] Result = null;
			if (!this.IsPRFSupported(FPseudoRandomFunction))
			{
				throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.IntToStr(FPseudoRandomFunction)));
			}

			if (SBConstants.Unit.IsMACAlgorithm(FPseudoRandomFunction))
			{
				Result = this.PRFHMAC(Password, Salt, FPseudoRandomFunction);
			}

			return Result;
		}

		/// <summary>
		/// Computes an HMAC of Salt keyed with the password bytes, with a null Salt treated as
		/// empty input.
		/// </summary>
		private byte[] PRFHMAC(string Password, byte[] Salt, int Algorithm)
		{
			SBHashFunction.TElHMACKeyMaterial H = new SBHashFunction.TElHMACKeyMaterial(null);
			H.Key = SBUtils.Unit.BytesOfString(Password);
			SBHashFunction.TElHashFunction F =
				new SBHashFunction.TElHashFunction(Algorithm, H);
			F.Update(Salt, 0, Salt != null ? Salt.Length : 0);
			byte[] Result = F.Finish();
			object refF = F;
			SBUtils.Unit.FreeAndNil(ref refF);
			F = (SBHashFunction.TElHashFunction)(refF);
			refF = H;
			SBUtils.Unit.FreeAndNil(ref refF);
			H = (SBHashFunction.TElHMACKeyMaterial)(refF);
			return Result;
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not affect the salt.
		/// </summary>
		private void SetSalt(byte[] V)
		{
			FSalt = SBUtils.Unit.CloneArray(V);
		}

		/// <summary>
		/// Does nothing when the value is unchanged; an unsupported value throws and leaves the
		/// current PRF in place.
		/// </summary>
		private void SetPseudoRandomFunction(int Value)
		{
			if (FPseudoRandomFunction != Value)
			{
				if (this.IsPRFSupported(Value))
				{
					FPseudoRandomFunction = Value;
					if (SBConstants.Unit.IsMACAlgorithm(Value))
					{
						// Output size comes from the digest size in bits, e.g. 160 bits gives 20
						// bytes; a supported non-MAC value keeps the previous size.
						FPseudoRandomFunctionSize =
							SBHashFunction.TElHashFunction.GetDigestSizeBits(Value, null) / 8;
					}
				}
				else
				{
					throw new EElPKCS5UnsupportedError(String.Format(
						"Unsupported pseudorandom function: {0}", SBStrUtils.Unit.IntToStr(Value)));
				}
			}
		}

		/// <summary>
		/// Constructor used when a PKCS#5 PBE parameters need to be parsed. 
		/// </summary>
		/// <param name="OID">
		/// Encryption algorithm OID.
		/// </param>
		/// <param name="Params">
		/// Encryption algorithm parameters.
		/// </param>
		public TElPKCS5PBE(byte[] OID, byte[] Params)
		{
			// Parses existing parameters: FIndex must be found first, because both parameter
			// parsers and later dispatch read the tables at that index.
			FIndex = this.FindAlgIndexByOID(OID);
			if (FIndex < 0)
			{
				throw new EElPKCS5UnsupportedError(
					7169,
					"Unsupported algorithm: %s",
					SBStrUtils.Unit.OIDToStr(OID));
			} // if

			FEncryptionAlgorithm = OID;
			FEncryptionAlgorithmParams = Params;

			// The PBES table entry at FIndex chooses the v1 or v2 parser; any other value throws.
			if (__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29249)
			{
				this.ProcessPBES1Params(Params);
				this.FVersion = TSBPKCS5Version.sbP5v1;
			} // if
			else if (__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29250)
			{
				this.ProcessPBES2Params(Params);
				this.FVersion = TSBPKCS5Version.sbP5v2;
			} // else if
			else
			{
				throw new EElPKCS5UnsupportedError(
					7169,
					"Unsupported algorithm: %d",
					__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex]);
			} // else
		}

		/// <summary>
		/// Builds a new scheme with a random 8-byte salt and 2048 iterations: v2 accepts DES, 3DES,
		/// RC2 and the three AES sizes, v1 only DES and RC2.
		/// </summary>
		public TElPKCS5PBE(int StreamAlg, int HashAlg, bool UseNewVersion = true)
		{
				if (UseNewVersion)
				{
					// The v2 path always uses table index 6, whose PBES entry the dispatch in
					// Encrypt and Decrypt depends on.
					FIndex = 6;
					switch (StreamAlg)
					{
						case SBConstants.Unit.SB_ALGORITHM_CNT_DES:
							FKeyLength = 8;
							FSymmetricAlgorithm = SBConstants.Unit.SB_OID_DES_CBC;
							FAlgorithm = SBConstants.Unit.SB_ALGORITHM_CNT_DES;
							break;
						case SBConstants.Unit.SB_ALGORITHM_CNT_3DES:
							FKeyLength = 24;
							FSymmetricAlgorithm = SBConstants.Unit.SB_OID_DES_EDE3_CBC;
							FAlgorithm = SBConstants.Unit.SB_ALGORITHM_CNT_3DES;
							break;
						case SBConstants.Unit.SB_ALGORITHM_CNT_RC2:
							FKeyLength = 16;
							FSymmetricAlgorithm = SBConstants.Unit.SB_OID_RC2_CBC;
							FAlgorithm = SBConstants.Unit.SB_ALGORITHM_CNT_RC2;
							break;
						case SBConstants.Unit.SB_ALGORITHM_CNT_AES128:
							FKeyLength = 16;
							FSymmetricAlgorithm = SBConstants.Unit.SB_OID_AES128_CBC;
							FAlgorithm = SBConstants.Unit.SB_ALGORITHM_CNT_AES128;
							break;
						case SBConstants.Unit.SB_ALGORITHM_CNT_AES192:
							FKeyLength = 24;
							FSymmetricAlgorithm = SBConstants.Unit.SB_OID_AES192_CBC;
							FAlgorithm = SBConstants.Unit.SB_ALGORITHM_CNT_AES192;
							break;
						case SBConstants.Unit.SB_ALGORITHM_CNT_AES256:
							FKeyLength = 32;
							FSymmetricAlgorithm = SBConstants.Unit.SB_OID_AES256_CBC;
							FAlgorithm = SBConstants.Unit.SB_ALGORITHM_CNT_AES256;
							break;
						default:
							throw new EElPKCS5UnsupportedError(7169,
								"Unsupported algorithm: %d", StreamAlg);
					}
					FKeyDerivationFunction = 29266;
					FPseudoRandomFunction = 29441;
					FPseudoRandomFunctionSize = 20;
					FHashFunction = 28929;
					// The IV matches the cipher block size: 16 bytes for AES, 8 for DES, 3DES and
					// RC2.
					int IVLen = (FAlgorithm == SBConstants.Unit.SB_ALGORITHM_CNT_AES128 ||
						FAlgorithm == SBConstants.Unit.SB_ALGORITHM_CNT_AES192 ||
						FAlgorithm == SBConstants.Unit.SB_ALGORITHM_CNT_AES256) ? 16 : 8;
					SBUtils.Unit.SetLength(ref FIV, IVLen);
					SBRandom.Unit.SBRndGenerate(FIV, 0, IVLen);
					FVersion = TSBPKCS5Version.sbP5v2;

					TElASN1ConstrainedTag ASN1Tag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						ASN1Tag.TagId = 48;
					}
					finally
					{
						object refASN1Tag = ASN1Tag;
						SBUtils.Unit.FreeAndNil(ref refASN1Tag);
						ASN1Tag = (TElASN1ConstrainedTag)(refASN1Tag);
					}
				}
				else
				{
					switch (StreamAlg)
					{
						case SBConstants.Unit.SB_ALGORITHM_CNT_DES:
							FKeyLength = 8;
							FSymmetricAlgorithm = SBConstants.Unit.SB_OID_DES_CBC;
							FAlgorithm = SBConstants.Unit.SB_ALGORITHM_CNT_DES;
							// v1 uses fixed table indices, 2 for DES and 5 for RC2, which fix the
							// hash and cipher that Encrypt and Decrypt use.
							FIndex = 2;
							break;
						case SBConstants.Unit.SB_ALGORITHM_CNT_RC2:
							FKeyLength = 16;
							FSymmetricAlgorithm = SBConstants.Unit.SB_OID_RC2_CBC;
							FAlgorithm = SBConstants.Unit.SB_ALGORITHM_CNT_RC2;
							FIndex = 5;
							break;
						default:
							throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.IntToStr(StreamAlg)));
					}
					// Any value other than 29266 makes DeriveKey use DeriveKeyKDF1.
					FKeyDerivationFunction = 29265;
					FHashFunction = 28929;
					FVersion = TSBPKCS5Version.sbP5v1;
				}

				// The scheme OID is taken from the table after FIndex is settled in either branch.
				FEncryptionAlgorithm = __Global.SB_PKCS5_SUPPORTED_OIDs[FIndex];

				FIterationCount = 2048;
				SBUtils.Unit.SetLength(ref FSalt, 8);
				SBRandom.Unit.SBRndGenerate(FSalt, 0, 8);
				// Must run last, since the writers read the salt, iteration count, IV, key length
				// and cipher fields set above.
				this.FEncryptionAlgorithmParams = this.WriteESParams();
		}

		/// <summary>
		/// Releases the owned arrays before the base cleanup.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.Unit.ReleaseArrays(ref FSalt, ref FIV, ref FEncryptionAlgorithm, ref FEncryptionAlgorithmParams, ref FSymmetricAlgorithm);
			base.Destroy();
		}

		/// <summary>
		/// Calling with OutCount 0 only reports the needed output size, InCount, without
		/// decrypting; otherwise the PBES table entry at FIndex picks v1 or v2.
		/// </summary>
		public void Decrypt(byte[] InBuffer, int InStartIndex, int InCount, 
			byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
		{
            SBUtils.Unit.CheckLicenseKey(3);

				// This size query is answered before the scheme is checked, so it succeeds even
				// for an unsupported entry.
				if (OutCount == 0)
				{
					OutCount = InCount;
				}
				else if (__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29249)
				{
					DecryptPBES1(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
				} // else
				else if (__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29250)
				{
					DecryptPBES2(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
				} // else
				else
				{
					throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.IntToStr(__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex])));
				} // else
		}

		/// <summary>
		/// Calling with OutCount 0 only reports a size bound of InCount + 32, e.g. 100 input bytes
		/// give 132; otherwise the scheme is dispatched as in Decrypt.
		/// </summary>
		public void Encrypt(byte[] InBuffer, int InStartIndex, int InCount, 
			byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
		{
            SBUtils.Unit.CheckLicenseKey(5);
				if (OutCount == 0)
				{
					OutCount = InCount + 32;
				}
				else if (__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29249)
				{
					EncryptPBES1(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
				} // else
				else if (__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29250)
				{
					EncryptPBES2(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
				} // else
				else
				{
					throw new EElPKCS5UnsupportedError(String.Format("Unsupported algorithm: %s", SBStrUtils.Unit.IntToStr(__Global.SB_PKCS5_PBES_FUNCTIONS[FIndex])));
				} // else
		}

		

		/// <summary>
		/// Rounds bits up to whole bytes: 128 gives (127 &gt;&gt; 3) + 1 = 16, and 100 gives (99
		/// &gt;&gt; 3) + 1 = 13.
		/// </summary>
		public byte[] DeriveKey(string Password, int Bits)
		{
			int size = (((Bits - 1) >> 3) + 1);

			byte[] Key = null;
			// The password is encoded with StrToUTF8 here, while the Encrypt and Decrypt paths
			// convert it with BytesOfString.
			if (this.FKeyDerivationFunction == 29266)
			{
				this.DeriveKeyKDF2(SBStrUtils.Unit.StrToUTF8(Password), size, ref Key);
			} // if
			else
			{
				this.DeriveKeyKDF1(SBStrUtils.Unit.StrToUTF8(Password), size, ref Key);
			} // else

			return Key;
		}

		/// <summary>
		/// Same as the string overload but takes the password bytes as given.
		/// </summary>
		public byte[] DeriveKey(byte[] Password, int Bits)
		{
			int size = (((Bits - 1) >> 3) + 1);

			byte[] Key = null;
			if (this.FKeyDerivationFunction == 29266)
			{
				this.DeriveKeyKDF2(Password, size, ref Key);
			} // if
			else
			{
				this.DeriveKeyKDF1(Password, size, ref Key);
			} // else

			return Key;
		}
		
		/// <summary>
		/// Linear search of SB_PKCS5_PR_FUNCTIONS; a null table gives false.
		/// </summary>
		public bool IsPRFSupported(int Alg)
		{
			bool Result = false;
			int lastAlg = __Global.SB_PKCS5_PR_FUNCTIONS != null ? __Global.SB_PKCS5_PR_FUNCTIONS.Length - 1 : -1, i = 0;
			if (i <= lastAlg)
			{
			  do
			  {
				if (Alg == __Global.SB_PKCS5_PR_FUNCTIONS[i])
				{
				  Result = true;
				  break;
				} // if
				i++;
			  }
			  while (i != lastAlg+1);
			}
			return Result;
		}

		/// <summary>
		/// Checks the algorithm id against table indices 0 to 6 of SB_PKCS5_SUPPORTED_ALGs.
		/// </summary>
		public static bool IsAlgorithmSupported(int Alg)
		{
			bool Result = false;
			int lastAlg = 6, i = 0;
			if (i <= lastAlg)
			{
			  do
			  {
				if (Alg == __Global.SB_PKCS5_SUPPORTED_ALGs[i])
				{
				  Result = true;
				  break;
				} // if
				i++;
			  }
			  while (i != lastAlg+1);
			}
			return Result;
		}

		/// <summary>
		/// Checks the OID against table indices 0 to 6 of SB_PKCS5_SUPPORTED_OIDs.
		/// </summary>
		public static bool IsAlgorithmSupported(byte[] OID)
		{
			bool Result = false;
			int lastAlg = 6, i = 0;
			if (i <= lastAlg)
			{
			  do
			  {
				if (SBUtils.Unit.CompareContent(OID, __Global.SB_PKCS5_SUPPORTED_OIDs[i]))
				{
				  Result = true;
				  break;
				} // if
				i++;
			  }
			  while (i != lastAlg+1);
			}
			return Result;
		}

		/// <summary>
		/// Relies on the OID and algorithm tables being parallel: the id is taken from the index
		/// where the OID matched, or SB_ALGORITHM_UNKNOWN is returned.
		/// </summary>
		public static int GetAlgorithmByOID(byte[] OID)
		{
			int Result = SBConstants.Unit.SB_ALGORITHM_UNKNOWN;
			int lastAlg = 6, i = 0;
			if (i <= lastAlg)
			{
			  do
			  {
				if (SBUtils.Unit.CompareContent(OID, __Global.SB_PKCS5_SUPPORTED_OIDs[i]))
				{
				  Result = __Global.SB_PKCS5_SUPPORTED_ALGs[i];
				  break;
				} // if
				i++;
			  }
			  while (i != lastAlg+1);
			}
			return Result;
		}

		/// <summary>
		/// Returns the encryption algorithm ID for this object.
		/// </summary>
		public int Algorithm
		{
			get
			{
				return FAlgorithm;
			}
		}

		/// <summary>
		/// sbP5v1 or sbP5v2, fixed by the constructor.
		/// </summary>
		public TSBPKCS5Version Version
        {
			get
            {
				return this.FVersion;
            }
        }

		/// <summary>
		/// Returns Encryption Algorithm OID.
		/// </summary>
		public byte[] EncryptionAlgorithmOID
		{
			get
			{
				return FEncryptionAlgorithm;
			}
		}

		/// <summary>
		/// Returns Encryption Algorithm Parameters.
		/// </summary>
		public byte[] EncryptionAlgorithmParams
		{
			// Encoded once at construction, so later changes to Salt or IterationCount are not
			// reflected here.
			get
			{
				return FEncryptionAlgorithmParams;
			}
		}

		/// <summary>
		/// Gets/sets the eight-byte salt used by this encryption scheme.
		/// </summary>
		public byte[] Salt
		{
			get
			{
				return FSalt;
			}
			set
			{
				// Copies the value through SetSalt; PBES1 derivation still requires exactly 8
				// bytes.
				SetSalt(value);
			}
		}

		/// <summary>
		/// Gets/sets the iteration count.
		/// </summary>
		public int IterationCount
		{
			get
			{
				return FIterationCount;
			}
			set
			{
				// Not checked here; DeriveKeyKDF1 rejects values of zero or below.
				FIterationCount = value;
			}
		}

		/// <summary>
		/// Gets/sets pseudorandom function used for key derivation.
		/// </summary>
		public int PseudoRandomFunction
		{
			get
			{
				return FPseudoRandomFunction;
			}
			set
			{
				// Goes through SetPseudoRandomFunction so the PRF output size stays in step.
				SetPseudoRandomFunction(value);
			}
		}
	}
}
