/*
 * Decrypts one ZIP strong-encryption entry that arrives in chunks, passing the plaintext on
 * through DoOutputData. ProcessBlock first collects a variable-length header across calls with
 * LoadHeaderBlock and parses it with ParseHeader. It then looks for the master session key in
 * order: a key already held, a key derived from a password, and a recipient key blob decrypted
 * with a certificate's RSA private key. For each candidate, InitializeFileDecryption decrypts the
 * random data, derives the file key from it and checks a CRC32 over the decrypted validation data;
 * a failed check moves on to the next source. The resulting cipher decrypts all later bytes, and
 * FinalizeProcessing flushes its tail and frees it; InitializeProcessing resets the header state
 * before each entry.
 */
using System;
using SBArcZip;
using SBAlgorithmIdentifier;
using SBPublicKeyCrypto;
using SBRandom;
using SBSymmetricCrypto;
using SBUtils;
using SBX509;
using SBZipUtils;
using SBStrUtils;

namespace SBArcZip
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElZipStrongEncryptionDecryptingUnit : TElZipStrongEncryptionBaseUnit
	{
		/// <summary>
		/// Key that decrypts the random data block. InitializeProcessing does not clear it, so a
		/// key left from an earlier entry is tried first when its length equals the key length in
		/// bytes.
		/// </summary>
		protected byte[] FMasterSessionKey;
		
		protected bool FHeaderLoaded;
		
		/// <summary>
		/// Raw header bytes gathered across ProcessBlock calls until FHeaderLoaded is set;
		/// ParseHeader reads every header field from this buffer.
		/// </summary>
		protected byte[] FHeaderData;
		
		protected uint FIVSize;
		
		protected byte[] FIV;
		
		protected uint FRemainingSize;
		
		protected uint FFormat;
		
		protected uint FAlgorithmID;
		
		protected uint FKeyLength;
		
		protected uint FFlags;
		
		protected uint FErdSize;
		
		/// <summary>
		/// Encrypted random data read from the header; DecryptRandomData turns it into FRandomData,
		/// which feeds the file key derivation.
		/// </summary>
		protected byte[] FErd;
		
		protected byte[] FRandomData;
		
		protected uint FCertificateDataSize;
		
		protected byte[] FCertificateData;
		
		protected uint FValidationDataSize;
		
		/// <summary>
		/// Encrypted validation block; its decrypted form ends with a 4-byte CRC32 of the bytes
		/// before it.
		/// </summary>
		protected byte[] FValidationData;
		
		protected uint FValidationCRC32;
		
		protected TElX509Certificate FRecipient;
		
		protected uint FRecipientCount;
		
		/// <summary>
		/// One identifier per recipient, compared with a certificate's ZIP identifier by
		/// RecipientIndex; FRecipientKeyBlobs at the same index holds that recipient's encrypted
		/// key.
		/// </summary>
		protected byte[][] FRecipientHashes;
		
		protected byte[][] FRecipientKeyBlobs;
		
		protected uint FHashAlgorithm;
		
		protected uint FHashSize;
		
		protected long FFileSize;
		
		protected uint FFileCRC32;
		
		protected TSBZipPrivateKeyNeededEvent FOnPrivateKeyNeeded;
		
		protected TElSymmetricCrypto FFileCrypto;
		
		protected TElSymmetricKeyMaterial FFileKey;
		
		/// <summary>
		/// With no IV in the header, the IV is built from FFileCRC32 at byte 0 and the 64-bit
		/// FFileSize at byte 4, so FileCRC32 and FileSize must be set beforehand. Len 16 gives a
		/// zeroed 16-byte buffer with bytes 12 to 15 left at zero; Len 8 keeps only the first 8 of
		/// the 12 bytes.
		/// </summary>
		protected byte[] GetIV(int Len)
		{
			byte[] result = null;
			if (FIVSize == 0)
			{
				if (Len < 12)
				{
					SBUtils.__Global.SetLength(ref result, 12);
				}
				else
				{
					SBUtils.__Global.SetLength(ref result, Len);
					SBUtils.__Global.FillChar(result, (result != null) ? result.Length : 0, (byte)0);
				}
				SBZipUtils.__Global.UINT32ToBuffer(ref result, 0, FFileCRC32);
				SBZipUtils.__Global.UINT64ToBuffer(ref result, 4, (ulong)(FFileSize));
				SBUtils.__Global.SetLength(ref result, Len);
			}
			else
			{
				SBUtils.__Global.SetLength(ref result, Len);
				SBUtils.__Global.FillChar(result, (result != null) ? result.Length : 0, (byte)0);
				if (Len > FIVSize)
				{
					Len = (int)(FIVSize);
				}
				SBUtils.__Global.SBMove(FIV, 0, result, 0, Len);
			}
			return result;
		}
		
		/// <summary>
		/// Reads bit value 256 of the header flags: OAEP counts as used when that bit is clear, not
		/// when it is set.
		/// </summary>
		protected bool GetOAEPUsed()
		{
			return (FFlags & 256) == 0;
		}
		
		protected bool GetTripleDESUsed()
		{
			return (FFlags & 16384) != 0;
		}
		
		protected bool GetPasswordUsed()
		{
			return (FFlags & 1) != 0;
		}
		
		protected bool GetPublicKeyUsed()
		{
			return (FFlags & 2) != 0;
		}
		
		/// <summary>
		/// Resumable: each stage copies only what Size allows, advances Index and Size past what it
		/// took, and returns early when data runs out. The next call continues from the bytes
		/// already held in FHeaderData.
		/// </summary>
		protected void LoadHeaderBlock(byte[] Buffer, ref int Index, ref int Size)
		{
			int Len = 0;
			int BytesLeft = 0;
			if ((FHeaderData != null ? FHeaderData.Length : 0) < 2)
			{
				Len = (FHeaderData != null ? FHeaderData.Length : 0);
				BytesLeft = 2 - Len;
				if (Size < BytesLeft)
				{
					BytesLeft = Size;
				}
				if (BytesLeft > 0)
				{
					SBUtils.__Global.SetLength(ref FHeaderData, Len + BytesLeft);
					SBUtils.__Global.SBMove(Buffer, Index, FHeaderData, Len, BytesLeft);
					Index += BytesLeft;
					Size = Size - BytesLeft;
				}
				if ((FHeaderData != null ? FHeaderData.Length : 0) < 2)
				{
					return;
				}
			}
			// Needed length is the IV-size field plus 6, covering the 2-byte size field, the IV
			// and a 4-byte length that follows it. With an IV size of 16, this stage needs 22
			// bytes.
			int NeededLength = (int)(SBZipUtils.__Global.BufferToUINT16(FHeaderData, 0) + 6);
			if ((FHeaderData != null ? FHeaderData.Length : 0) < NeededLength)
			{
				Len = (FHeaderData != null ? FHeaderData.Length : 0);
				BytesLeft = NeededLength - (FHeaderData != null ? FHeaderData.Length : 0);
				if (BytesLeft > Size)
				{
					BytesLeft = Size;
				}
				if (BytesLeft > 0)
				{
					SBUtils.__Global.SetLength(ref FHeaderData, Len + BytesLeft);
					SBUtils.__Global.SBMove(Buffer, Index, FHeaderData, Len, BytesLeft);
					Index += BytesLeft;
					Size = Size - BytesLeft;
				}
				if ((FHeaderData != null ? FHeaderData.Length : 0) < NeededLength)
				{
					return;
				}
			}
			// The 4-byte length just after the IV gives the size of the rest of the header. In the
			// example above, a value of 100 makes the whole header 122 bytes.
			NeededLength += (int)(SBZipUtils.__Global.BufferToUINT32(FHeaderData, NeededLength - 4));
			if (NeededLength > 65536)
			{
				throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
			}
			if ((FHeaderData != null ? FHeaderData.Length : 0) < NeededLength)
			{
				Len = (FHeaderData != null ? FHeaderData.Length : 0);
				BytesLeft = NeededLength - (FHeaderData != null ? FHeaderData.Length : 0);
				if (BytesLeft > Size)
				{
					BytesLeft = Size;
				}
				if (BytesLeft > 0)
				{
					SBUtils.__Global.SetLength(ref FHeaderData, Len + BytesLeft);
					SBUtils.__Global.SBMove(Buffer, Index, FHeaderData, Len, BytesLeft);
					Index += BytesLeft;
					Size = Size - BytesLeft;
				}
				if ((FHeaderData != null ? FHeaderData.Length : 0) < NeededLength)
				{
					return;
				}
			}
			// Only set once every byte is held. Index and Size now point at the first encrypted
			// file byte for the caller.
			FHeaderLoaded = true;
		}
		
		/// <summary>
		/// Reads the header in this order: IV size and IV, a 4-byte length, then format, algorithm,
		/// bit length, flags, ERD size, ERD, recipient count, optional hash fields and recipients,
		/// and finally the validation data. Bad format, a mismatch with the entry's recorded
		/// algorithm or key length, or any size overrunning the buffer throws an error.
		/// </summary>
		protected void ParseHeader()
		{
			int Offset = 0;
			int BytesLeft = (FHeaderData != null ? FHeaderData.Length : 0);
			FIVSize = SBZipUtils.__Global.BufferToUINT16(FHeaderData, 0);
			SBUtils.__Global.SetLength(ref FIV, (int)(FIVSize));
			if (FIVSize > 0)
			{
				SBUtils.__Global.SBMove(FHeaderData, 2, FIV, 0, (int)(FIVSize));
			}
			// Skips the 2-byte IV size, the IV and the 4-byte length, so Offset lands on the
			// format field.
			Offset += (int)(FIVSize + 2 + 4);
			BytesLeft -= (int)(FIVSize + 2 + 4);
			FFormat = SBZipUtils.__Global.BufferToUINT16(FHeaderData, Offset);
			if (FFormat != 3)
			{
				throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
			}
			FAlgorithmID = SBZipUtils.__Global.BufferToUINT16(FHeaderData, Offset + 2);
			if (FProcessingEntry != null && FAlgorithmID != FProcessingEntry.StrongEncryptionInfo.EncryptionAlgorithm)
			{
				throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
			}
			FKeyLength = SBZipUtils.__Global.BufferToUINT16(FHeaderData, Offset + 4);
			if (FProcessingEntry != null && FKeyLength != FProcessingEntry.StrongEncryptionInfo.KeyLength)
			{
				throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
			}
			// Bit lengths 168 and 112 are widened to 192 and 128, so that FKeyLength >> 3 gives
			// whole key byte counts of 24 and 16.
			if (FKeyLength == 168)
			{
				FKeyLength = 192;
			}
			else
			{
				if (FKeyLength == 112)
				{
					FKeyLength = 128;
				}
			}
			FFlags = SBZipUtils.__Global.BufferToUINT16(FHeaderData, Offset + 6);
			FErdSize = SBZipUtils.__Global.BufferToUINT16(FHeaderData, Offset + 8);
			if (FErdSize > (uint)(BytesLeft - 12))
			{
				throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
			}
			SBUtils.__Global.SetLength(ref FErd, (int)(FErdSize));
			SBUtils.__Global.SBMove(FHeaderData, Offset + 10, FErd, 0, (int)(FErdSize));
			// Skips the ten bytes of the five 16-bit fields plus the ERD, landing on the 4-byte
			// recipient count.
			Offset += (int)(10 + FErdSize);
			BytesLeft -= (int)(10 + FErdSize);
			FRecipientCount = SBZipUtils.__Global.BufferToUINT32(FHeaderData, Offset);
			if (FRecipientCount != 0)
			{
				if (BytesLeft < 8)
				{
					throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
				}
				// Hash algorithm and size are read at Offset + 4 and + 6 without first moving past
				// the count. The following += 8 then covers the count and both fields together.
				FHashAlgorithm = SBZipUtils.__Global.BufferToUINT16(FHeaderData, (Offset + 4));
				FHashSize = SBZipUtils.__Global.BufferToUINT16(FHeaderData, Offset + 6);
				Offset += 8;
				BytesLeft -= 8;
				SBUtils.__Global.SetLength(ref FRecipientHashes, (int)(FRecipientCount));
				SBUtils.__Global.SetLength(ref FRecipientKeyBlobs, (int)(FRecipientCount));
				int LastIndex = (int)(FRecipientCount - 1);
				for (int i = 0; i <= LastIndex; i++)
				{
					if (BytesLeft < 2)
					{
						throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
					}
					// Each recipient record is a 2-byte length In, then FHashSize identifier
					// bytes, then In - FHashSize key blob bytes. In must cover the hash, and the
					// record must fit in BytesLeft.
					int In = (int)(SBZipUtils.__Global.BufferToUINT16(FHeaderData, Offset));
					if (BytesLeft < (In + 2))
					{
						throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
					}
					if (FHashSize > (uint)In)
					{
						throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
					}
					SBUtils.__Global.SetLength(ref FRecipientHashes[i], (int)(FHashSize));
					SBUtils.__Global.SetLength(ref FRecipientKeyBlobs[i], (In - (int)(FHashSize)));
					SBUtils.__Global.SBMove(FHeaderData, Offset + 2, FRecipientHashes[i], 0, (int)(FHashSize));
					SBUtils.__Global.SBMove(FHeaderData, Offset + (int)(FHashSize) + 2, FRecipientKeyBlobs[i], 0, In - (int)(FHashSize));
					// Each key blob must be at least 12 bytes long and must carry the expected
					// 32-bit values at offsets 0 and 8. Otherwise a fatal error is thrown rather
					// than the ordinary one.
					if ((FRecipientKeyBlobs[i] != null ? FRecipientKeyBlobs[i].Length : 0) < 12 || SBZipUtils.__Global.BufferToUINT32(FRecipientKeyBlobs[i], 0) != 513 || SBZipUtils.__Global.BufferToUINT32(FRecipientKeyBlobs[i], 8) != 41984)
					{
						throw new SBZipUtils.EElZipFatalError(124960, @"Invalid encrypted data");
					}
					Offset += In + 2;
					BytesLeft -= In + 2;
				}
			}
			else
			{
				// With no recipients, only the 4-byte count is skipped, and no hash fields follow.
				Offset += 4;
				BytesLeft -= 4;
			}
			if (BytesLeft < 2)
			{
				throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
			}
			FValidationDataSize = SBZipUtils.__Global.BufferToUINT16(FHeaderData, Offset);
			if (BytesLeft < 2 + FValidationDataSize)
			{
				throw new SBZipUtils.EElZipError(124960, @"Invalid encrypted data");
			}
			SBUtils.__Global.SetLength(ref FValidationData, (int)(FValidationDataSize));
			SBUtils.__Global.SBMove(FHeaderData, Offset + 2, FValidationData, 0, (int)(FValidationDataSize));
		}
		
		/// <summary>
		/// Decrypts FErd into FRandomData using the master session key with PKCS5 padding. Any
		/// decryption failure that DefaultExceptionHandler does not rethrow is reported as an
		/// invalid password, since a wrong key is the usual cause.
		/// </summary>
		protected void DecryptRandomData()
		{
			byte[] Key = null;
			TElSymmetricCrypto SC = null;
			if (TripleDESUsed)
			{
				SC = ZipCipherInstance(26115);
			}
			else
			{
				SC = ZipCipherInstance(FAlgorithmID);
			}
			if (SC == null)
			{
				throw new SBZipUtils.EElZipError(124943, @"Decryption failed");
			}
			TElSymmetricKeyMaterial KM = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
			try
			{
				if (SC.BlockSize > 1)
				{
					KM.IV = GetIV(SC.BlockSize);
				}
				if (TripleDESUsed)
				{
					SBUtils.__Global.SetLength(ref Key, 24);
				}
				else
				{
					// Key size is FKeyLength / 8 bytes; for example 256 gives 32. Triple DES
					// always takes 24 bytes, so FMasterSessionKey must hold at least that many
					// bytes.
					SBUtils.__Global.SetLength(ref Key, (int)((FKeyLength >> 3)));
				}
				SBUtils.__Global.SBMove(FMasterSessionKey, 0, Key, 0, Key != null ? Key.Length : 0);
				KM.Key = Key;
				SC.KeyMaterial = KM;
				SC.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
				SBUtils.__Global.SetLength(ref FRandomData, FErd != null ? FErd.Length : 0);
				int RandomLength = (FRandomData != null ? FRandomData.Length : 0);
				try
				{
					SC.Decrypt(FErd, 0, RandomLength, ref FRandomData, 0, ref RandomLength);
				}
				catch (Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					throw new SBZipUtils.EElZipError(124937, "Invalid password");
				}
				// Trims to the length actually produced once the padding is removed.
				SBUtils.__Global.SetLength(ref FRandomData, RandomLength);
			}
			finally
			{
				// Frees the temporary cipher and key material and releases the key copy on every
				// path, including failure.
				object Obj = SC;
				SBUtils.__Global.FreeAndNil(ref Obj);
				SC = (TElSymmetricCrypto)Obj;
				Obj = KM;
				SBUtils.__Global.FreeAndNil(ref Obj);
				KM = (TElSymmetricKeyMaterial)Obj;
				SBUtils.__Global.ReleaseArray(ref Key);
			}
		}
		
		/// <summary>
		/// Must follow ParseHeader and needs FMasterSessionKey set. On any failure it frees
		/// FFileCrypto and FFileKey before rethrowing, so ProcessBlock can try another key source
		/// from a clean state.
		/// </summary>
		protected void InitializeFileDecryption()
		{
			byte[] IV = null;
			byte[] IVKeyMaterial = null;
			DecryptRandomData();
			FFileCrypto = ZipCipherInstance(FAlgorithmID);
			if (FFileCrypto == null)
			{
				throw new SBZipUtils.EElZipError(124943, @"Decryption failed");
			}
			FFileKey = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
			try
			{
				if (FFileCrypto.BlockSize > 1)
				{
					FFileKey.IV = GetIV(FFileCrypto.BlockSize);
				}
				// Key material is the 12-byte CRC32 and size block, or the stored IV, followed by
				// the decrypted random data. The file key is derived from this with the same bit
				// length as the header.
				if (FIVSize == 0)
				{
					IV = GetIV(12);
				}
				else
				{
					IV = FIV;
				}
				SBUtils.__Global.SetLength(ref IVKeyMaterial, (IV != null ? IV.Length : 0) + (FRandomData != null ? FRandomData.Length : 0));
				SBUtils.__Global.SBMove(IV, 0, IVKeyMaterial, 0, IV != null ? IV.Length : 0);
				SBUtils.__Global.SBMove(FRandomData, 0, IVKeyMaterial, (IV != null ? IV.Length : 0), FRandomData != null ? FRandomData.Length : 0);
				FFileKey.Key = DeriveKey(IVKeyMaterial, (int)(FKeyLength));
				FFileCrypto.KeyMaterial = FFileKey;
				FFileCrypto.InitializeDecryption();
				// Validation data is decrypted without padding so that every byte comes out,
				// including the trailing CRC32. It passes through the same cipher that later
				// decrypts the file data, so the file bytes continue that cipher's state.
				FFileCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				SBUtils.__Global.SetLength(ref IVKeyMaterial, (int)(FValidationDataSize));
				int Written = (int)(FValidationDataSize);
				FFileCrypto.DecryptUpdate(FValidationData, 0, (int)(FValidationDataSize), ref IVKeyMaterial, 0, ref Written);
				if (Written != FValidationDataSize)
				{
					throw new SBZipUtils.EElZipError(124943, @"Decryption failed");
				}
				FValidationCRC32 = SBZipUtils.__Global.BufferToUINT32(IVKeyMaterial, Written - 4);
				try
				{
					// CRC32 runs over all but the last 4 decrypted bytes, starting from 0xFFFFFFFF
					// with a final inversion. It must equal the stored value, or the key is
					// treated as a wrong password.
					if ((SBCRC.__Global.CRC32(IVKeyMaterial, 0, Written - 4, 4294967295) ^ 4294967295) != FValidationCRC32)
					{
						throw new SBZipUtils.EElZipError(124937, "Invalid password");
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref IVKeyMaterial);
				}
				// PKCS5 padding applies to the file data from here on, and FinalizeProcessing
				// strips it.
				FFileCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
			}
			catch (Exception)
			{
				object Obj = FFileCrypto;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FFileCrypto = (TElSymmetricCrypto)Obj;
				Obj = FFileKey;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FFileKey = (TElSymmetricKeyMaterial)Obj;
				throw;
			}
		}
		
		/// <summary>
		/// Returns an empty array when the certificate has no private key. The RSA object is
		/// created in one of two modes, chosen by OAEPUsed, and is always freed.
		/// </summary>
		protected byte[] DecryptMasterKey(byte[] KeyData, TElX509Certificate Certificate)
		{
			byte[] result = null;
			TElRSAPublicKeyCrypto RSA = null;
			byte[] DerivedKey = null;
			byte[] Decrypted = null;
			int Size = 0;
			result = SBUtils.__Global.EmptyArray();
			if (!Certificate.PrivateKeyExists)
			{
				return result;
			}
			if (!(Certificate.PublicKeyAlgorithmIdentifier is TElRSAAlgorithmIdentifier))
			{
				throw new SBZipUtils.EElZipError(124944, @"Invalid certificate algorithm");
			}
			if (OAEPUsed)
			{
				RSA = new TElRSAPublicKeyCrypto((byte)(12), FCryptoProviderManager, null);
			}
			else
			{
				RSA = new TElRSAPublicKeyCrypto((byte)(0), FCryptoProviderManager, null);
			}
			try
			{
				// Drops the 12-byte blob prefix and reverses the remaining bytes. For a 140-byte
				// blob, L is 128, DerivedKey[0] is KeyData[139] and DerivedKey[127] is
				// KeyData[12].
				SBUtils.__Global.SetLength(ref DerivedKey, (KeyData != null ? KeyData.Length : 0) - 12);
				int DerivedLength = (DerivedKey != null ? DerivedKey.Length : 0);
				for (int i = 0; i < DerivedLength; i++)
				{
					DerivedKey[i] = KeyData[11 + DerivedLength - i];
				}
				try
				{
					RSA.KeyMaterial = Certificate.KeyMaterial;
					Size = 0;
					// The first call, with Size 0, only learns the output length; the buffer is
					// then sized and the call repeated.
					RSA.Decrypt(DerivedKey, 0, (DerivedKey != null ? DerivedKey.Length : 0), ref Decrypted, 0, ref Size);
					SBUtils.__Global.SetLength(ref Decrypted, Size);
					RSA.Decrypt(DerivedKey, 0, (DerivedKey != null ? DerivedKey.Length : 0), ref Decrypted, 0, ref Size);
					SBUtils.__Global.SetLength(ref Decrypted, Size);
					result = Decrypted;
				}
				catch (SBUtils.ESecureBlackboxError E)
				{
					// Library errors are rewrapped as a decryption failure that keeps the inner
					// error code and message.
					throw new SBZipUtils.EElZipError(124943, E.ErrorCode, "Decryption failed\r\n" + E.Message);
				}
				catch (Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					throw new SBZipUtils.EElZipError(124943, @"Decryption failed");
				}
			}
			finally
			{
				object Obj = RSA;
				SBUtils.__Global.FreeAndNil(ref Obj);
				RSA = (TElRSAPublicKeyCrypto)Obj;
				SBUtils.__Global.ReleaseArray(ref DerivedKey);
				SBUtils.__Global.ReleaseArray(ref Decrypted);
			}
			return result;
		}
		
		/// <summary>
		/// Returns the first recipient whose identifier equals the certificate's, or -1. With zero
		/// recipients, the uint subtraction wraps and the cast gives -1, so the loop does not run.
		/// </summary>
		protected int RecipientIndex(TElX509Certificate Certificate)
		{
			int LastIndex = (int)(FRecipientCount - 1);
			for (int i = 0; i <= LastIndex; i++)
			{
				if (SBUtils.__Global.CompareMem(Certificate.GetZIPCertIdentifier(), FRecipientHashes[i]))
				{
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// The event is skipped when the current recipient already has a private key and matches a
		/// header entry. Otherwise the handler gets FRecipient and can load a suitable certificate
		/// into it.
		/// </summary>
		protected void DoPrivateKeyNeeded()
		{
			if (FRecipient.PrivateKeyExists && RecipientIndex(FRecipient) >= 0)
			{
				return;
			}
			if (FOnPrivateKeyNeeded != null)
			{
				FOnPrivateKeyNeeded(this, FProcessingEntry, FRecipient);
			}
		}
		
		public TElZipStrongEncryptionDecryptingUnit() : base()
		{
			FFileCrypto = null;
			FFileKey = null;
			FOnPasswordNeeded = null;
			FPassword = "";
			// This certificate is freed in Destroy; whatever object Recipient holds at that time
			// is the one freed.
			FRecipient = new TElX509Certificate(null);
		}
		
		public override void Destroy()
		{
			// Flushes any pending output before the cipher it needs is freed.
			if (FProcessingInProgress)
			{
				FinalizeProcessing();
			}
			object Obj;
			if (FFileCrypto != null)
			{
				Obj = FFileCrypto;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FFileCrypto = (TElSymmetricCrypto)Obj;
			}
			if (FFileKey != null)
			{
				Obj = FFileKey;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FFileKey = (TElSymmetricKeyMaterial)Obj;
			}
			Obj = FRecipient;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FRecipient = (TElX509Certificate)Obj;
			SBUtils.__Global.ReleaseArray(ref FMasterSessionKey, true);
			SBUtils.__Global.ReleaseArray(ref FHeaderData);
			SBUtils.__Global.ReleaseArray(ref FIV, true);
			SBUtils.__Global.ReleaseArray(ref FErd, true);
			SBUtils.__Global.ReleaseArray(ref FRandomData, true);
			SBUtils.__Global.ReleaseArray(ref FCertificateData);
			SBUtils.__Global.ReleaseArray(ref FValidationData, true);
			// Arrays are walked by FRecipientCount, which InitializeProcessing resets together
			// with the arrays themselves.
			int LastIndex = (int)(FRecipientCount - 1);
			for (int i = 0; i <= LastIndex; i++)
			{
				SBUtils.__Global.ReleaseArray(ref FRecipientHashes[i]);
				SBUtils.__Global.ReleaseArray(ref FRecipientKeyBlobs[i]);
			}
			SBUtils.__Global.SetLength(ref FRecipientHashes, 0);
			SBUtils.__Global.SetLength(ref FRecipientKeyBlobs, 0);
			base.Destroy();
		}
		
		/// <summary>
		/// Must run before each entry: it clears the header state so that the next ProcessBlock
		/// call reads a fresh header, and it frees any cipher left from the previous entry.
		/// </summary>
		public override void InitializeProcessing()
		{
			base.InitializeProcessing();
			FHeaderLoaded = false;
			SBUtils.__Global.SetLength(ref FHeaderData, 0);
			SBUtils.__Global.SetLength(ref FRecipientHashes, 0);
			SBUtils.__Global.SetLength(ref FRecipientKeyBlobs, 0);
			FRecipientCount = 0;
			object Obj;
			if (FFileCrypto != null)
			{
				Obj = FFileCrypto;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FFileCrypto = (TElSymmetricCrypto)Obj;
			}
			if (FFileKey != null)
			{
				Obj = FFileKey;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FFileKey = (TElSymmetricKeyMaterial)Obj;
			}
		}
		
		/// <summary>
		/// Header bytes are taken first and Index and Size advance past them, so one call can both
		/// finish the header and decrypt the data that follows it.
		/// </summary>
		public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			byte[] Data = null;
			string Pass = null;
			bool Abort = false;
			if (!FHeaderLoaded)
			{
				LoadHeaderBlock(Buffer, ref Index, ref Size);
				if (!FHeaderLoaded)
				{
					return;
				}
				ParseHeader();
				bool Decrypted = false;
				// A leftover master key is tried only when its byte length matches this entry's
				// key length.
				if ((FMasterSessionKey != null ? FMasterSessionKey.Length : 0) == (FKeyLength >> 3))
				{
					try
					{
						InitializeFileDecryption();
						Decrypted = true;
					}
					catch (Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
						{
							throw;
						}
						// Clearing the key after a failure keeps a stale key from being reused;
						// the same reset follows each attempt.
						SBUtils.__Global.SetLength(ref FMasterSessionKey, 0);
					}
				}
				if (!Decrypted && PasswordUsed)
				{
					DoPasswordNeeded(FProcessingEntry, ref Pass, ref Abort);
					if ((Pass != null ? Pass.Length : 0) > 0)
					{
						FPassword = Pass;
						if (TripleDESUsed)
						{
							// With triple DES, a 192-bit key is always derived, matching the 24
							// bytes DecryptRandomData copies.
							FMasterSessionKey = DeriveKey(SBUtils.__Global.BytesOfString(Pass), 192);
						}
						else
						{
							FMasterSessionKey = DeriveKey(SBUtils.__Global.BytesOfString(Pass), (int)(FKeyLength));
						}
						try
						{
							InitializeFileDecryption();
							Decrypted = true;
						}
						catch (Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
							{
								throw;
							}
							SBUtils.__Global.SetLength(ref FMasterSessionKey, 0);
						}
					}
				}
				if (!Decrypted && PublicKeyUsed)
				{
					// Clearing Pass means a failure on the public-key path is reported through the
					// recipient errors below, not as an invalid password.
					SBUtils.__Global.SetLength(ref Pass, 0);
					DoPrivateKeyNeeded();
					int RI = RecipientIndex(FRecipient);
					if (FRecipient.PrivateKeyExists && RI >= 0)
					{
						FMasterSessionKey = DecryptMasterKey(FRecipientKeyBlobs[RI], FRecipient);
						try
						{
							InitializeFileDecryption();
							Decrypted = true;
						}
						catch (Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
							{
								throw;
							}
							SBUtils.__Global.SetLength(ref FMasterSessionKey, 0);
						}
					}
				}
				// Picks the most specific error: a password was tried, then a matching recipient
				// existed, then a certificate was required, and otherwise no password was given.
				if (!Decrypted)
				{
					if ((Pass != null ? Pass.Length : 0) > 0)
					{
						throw new SBZipUtils.EElZipError(124937, @"Invalid password");
					}
					if (RecipientIndex(FRecipient) >= 0)
					{
						throw new SBZipUtils.EElZipError(124938, @"Invalid recipient key");
					}
					if (PublicKeyUsed)
					{
						throw new SBZipUtils.EElZipError(124941, @"Decryption failed : no certificate");
					}
					throw new SBZipUtils.EElZipError(124940, @"Decryption failed : no password specified");
				}
			}
			if (Size > 0)
			{
				int Decrypted = 0;
				// Same two-pass pattern as the RSA decryption: the first call learns the output
				// size in Decrypted, then the buffer is sized and the call is repeated. Output is
				// emitted only when bytes were produced, since the cipher may hold back a partial
				// block.
				FFileCrypto.DecryptUpdate(Buffer, Index, Size, ref Data, 0, ref Decrypted);
				if (Decrypted > 0)
				{
					SBUtils.__Global.SetLength(ref Data, Decrypted);
					FFileCrypto.DecryptUpdate(Buffer, Index, Size, ref Data, 0, ref Decrypted);
					DoOutputData(Data, 0, Decrypted);
					SBUtils.__Global.ReleaseArray(ref Data);
				}
			}
		}
		
		/// <summary>
		/// Flushes the final block with PKCS5 padding in effect, then frees the file cipher and
		/// key. When no cipher was set up, only the base finalization runs.
		/// </summary>
		public override void FinalizeProcessing()
		{
			int Decrypted = 0;
			byte[] Buffer = null;
			if (FFileCrypto != null)
			{
				FFileCrypto.FinalizeDecryption(ref Buffer, 0, ref Decrypted);
				if (Decrypted > 0)
				{
					SBUtils.__Global.SetLength(ref Buffer, Decrypted);
					FFileCrypto.FinalizeDecryption(ref Buffer, 0, ref Decrypted);
					DoOutputData(Buffer, 0, Decrypted);
					SBUtils.__Global.ReleaseArray(ref Buffer);
				}
				object Obj = FFileCrypto;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FFileCrypto = (TElSymmetricCrypto)Obj;
				Obj = FFileKey;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FFileKey = (TElSymmetricKeyMaterial)Obj;
			}
			base.FinalizeProcessing();
		}
		
		/// <summary>
		/// Used to build the IV when the header holds none, so it must match the entry before
		/// processing starts.
		/// </summary>
		public uint FileCRC32
		{
			get
			{
				return FFileCRC32;
			}
			set
			{
				FFileCRC32 = value;
			}
			
		}
		
		public long FileSize
		{
			get
			{
				return FFileSize;
			}
			set
			{
				FFileSize = value;
			}
			
		}
		
		public string Password
		{
			get
			{
				return FPassword;
			}
			set
			{
				FPassword = value;
			}
			
		}
		
		/// <summary>
		/// This and the three flag properties below reflect the header flags, so they mean
		/// something only after ParseHeader has run.
		/// </summary>
		public bool OAEPUsed
		{
			get
			{
				return GetOAEPUsed();
			}
			
		}
		
		public bool TripleDESUsed
		{
			get
			{
				return GetTripleDESUsed();
			}
			
		}
		
		public bool PasswordUsed
		{
			get
			{
				return GetPasswordUsed();
			}
			
		}
		
		public bool PublicKeyUsed
		{
			get
			{
				return GetPublicKeyUsed();
			}
			
		}
		
		public TElX509Certificate Recipient
		{
			get
			{
				return FRecipient;
			}
			set
			{
				FRecipient = value;
			}
			
		}
		
		public TSBZipPrivateKeyNeededEvent OnPrivateKeyNeeded
		{
			get
			{
				return FOnPrivateKeyNeeded;
			}
			set
			{
				FOnPrivateKeyNeeded = value;
			}
			
		}
	}
	
}
