/*
 * Parses SSH key text into the fields of TElSSHKey: the algorithm, the public and private key
 * components, the comment and the key format. ParsePublicKey first clears the previous key, then
 * sends text that begins with BEGIN_MARKER to the IETF parser. If that does not apply, it tries
 * the SSH1 parser, and otherwise reads the single-line kfOpenSSH form: an algorithm prefix, a
 * Base64 body and a trailing comment. ParsePuttyPrivateKey reads a kfPuTTY file one named field at
 * a time, moving Index forward and shrinking Size as each field is used, and checks a MAC over the
 * public and private parts. Both paths rely on ParsePublicKeyRSA, ParsePublicKeyDSS or
 * ParsePublicKeyECDSA to fill the FRSA*, FDSS* or ECC fields, which the kfPuTTY path then
 * re-encodes.
 */
using System;
using SBTypes;

namespace SBSSHKeyStorage
{
    /// <summary>
    /// SSH key reader class.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
    public partial class TElSSHKey : SBUtils.TSBDisposableBase
    {
		/// <summary>
		/// FAlgorithm takes one of these codes, and KeyAlgorithmUnknown marks a key whose type was
		/// not recognised or was reset.
		/// </summary>
		private const int KeyAlgorithmRSA = 0;
		private const int KeyAlgorithmDSS = 1;
		private const int KeyAlgorithmECDSA = 2;
		private const int KeyAlgorithmUnknown = 65535;
		/// <summary>
		/// ParsePuttyPrivateKey returns these codes, or 0 on success; a bad MAC is also reported as
		/// ErrorInvalidPassphrase.
		/// </summary>
		private const int ErrorInvalidKeyFormat = 3330;
		private const int ErrorUnsupportedAlgorithm = 3333;
		private const int ErrorInvalidPassphrase = 3337;

		protected internal int FAlgorithm;
		/// <summary>
		/// ParsePublicKey empties FKeyBlob on each call.
		/// </summary>
		protected internal byte[] FKeyBlob;
		/// <summary>
		/// In the kfPuTTY path this holds the RSA public key encoded by TElRSAKeyMaterial, or, for
		/// DSS, only Y saved as an ASN.1 INTEGER.
		/// </summary>
		protected internal byte[] FPublicKeyBlob;
		/// <summary>
		/// FIsPublic is set as soon as a kfPuTTY public part has been parsed, even if the private
		/// part fails later; FIsPrivate is set only when the whole kfPuTTY file passes.
		/// </summary>
		protected internal bool FIsPrivate;
		protected internal bool FIsPublic;
		/// <summary>
		/// Filled from the kfPuTTY comment field, or from the text after the first space of a
		/// one-line public key.
		/// </summary>
		protected internal byte[] FComment;
		protected internal byte[] FSubject;
		protected internal SBStringList.TElStringList FHeaders;
		protected internal TSBSSHKeyFormat FKeyFormat;
		protected internal byte[] FRSAPublicExponent;
		protected internal byte[] FRSAPrivateExponent;
		protected internal byte[] FRSAPublicModulus;
		protected internal byte[] FRSAIQMP;
		protected internal byte[] FRSAP;
		protected internal byte[] FRSAQ;
		protected internal byte[] FDSSP;
		protected internal byte[] FDSSQ;
		protected internal byte[] FDSSG;
		protected internal byte[] FDSSY;
		protected internal byte[] FDSSX;
		/// <summary>
		/// Index into SSH2CurveIdentifierStrings of the matched curve, or -1 while the curve is
		/// unmatched.
		/// </summary>
		protected internal int FCurveID;
		protected internal byte[] FECCD;
		protected internal byte[] FECCQX;
		protected internal byte[] FECCQY;
		protected internal SBX509.TElX509Certificate FCert;
		protected internal byte[] FSSHKeyBlob;
		protected internal SBPublicKeyCrypto.TElPublicKeyMaterial FKeyMaterial;
		protected internal int FKeyProtectionAlgorithm;
		protected internal bool FUsePlatformKeyGeneration;
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal int FKDFRounds;
		protected internal int FPrivKeyOffset;
		protected internal bool FPreserveLoadedKeyParams;
		protected internal byte[] FKDFSalt;
		protected internal uint FEncryptionCheckInt;

		/// <summary>
		/// Treats a null array as empty, so the length checks below need no separate null test.
		/// </summary>
		private static int BlobLength(byte[] Data)
		{
			return (Data != null) ? Data.Length : 0;
		}

		/// <summary>
		/// Passes the RSA exponents and modulus and the five DSS values to TrimParam; the RSA
		/// primes, FRSAIQMP and the ECC fields are not passed.
		/// </summary>
		protected internal void TrimParams()
        {
			TrimParam(ref FRSAPublicExponent);
			TrimParam(ref FRSAPrivateExponent);
			TrimParam(ref FRSAPublicModulus);
			TrimParam(ref FDSSP);
			TrimParam(ref FDSSQ);
			TrimParam(ref FDSSG);
			TrimParam(ref FDSSY);
			TrimParam(ref FDSSX);
		}
		
		/// <summary>
		/// Reads the fields in a fixed order: the algorithm id, encryption, comment, the public
		/// line count and its lines, the private line count and its lines, and the private MAC.
		/// Each ReadWord or ReadLines call returns the number of bytes it used, with 0 meaning the
		/// field is missing or malformed. That count advances Index and reduces Size, so every call
		/// reads only from the end of the previous field.
		/// </summary>
		protected internal int ParsePuttyPrivateKey(byte[] Buffer, int Index, int Size, string Passphrase)
		{
			int result = 0;
			
			int AlgLen = 0;
			int offs = 0;
			byte[] PlainBlob = null;
			byte[] KeyBlob = null;
			byte[] PublicKeyBlob = null;
			byte[] HMACBlob = null;
			TMessageDigest160 HMAC = new TMessageDigest160();
			
			try
			{
				offs = ReadWord(Buffer, Index, Size,
					SBSSHConstants.__Global.PUTTYKEY_ID_V2, ref KeyBlob);
				if (offs == 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				
				// The algorithm name must match in both length and bytes, so a longer name that
				// starts with the RSA name is rejected.
				if ((SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ALG_RSA) == BlobLength(KeyBlob)) &&
					SBUtils.__Global.CompareMem(KeyBlob, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.PUTTYKEY_ALG_RSA)))
				{
					FAlgorithm = KeyAlgorithmRSA;
				}
				else if ((SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ALG_DSS) == BlobLength(KeyBlob)) &&
					SBUtils.__Global.CompareMem(KeyBlob, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.PUTTYKEY_ALG_DSS)))
				{
					FAlgorithm = KeyAlgorithmDSS;
				}
				else
				{
					result = ErrorUnsupportedAlgorithm;
					return result;
				}
				
				Index += offs;
				Size -= offs;
				
				offs = ReadWord(Buffer, Index, Size,
					SBSSHConstants.__Global.PUTTYKEY_FIELD_ENCRYPTION, ref KeyBlob);
				
				if (offs == 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				
				bool IsEncrypted = false;
				if ((SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_AES) == BlobLength(KeyBlob)) &&
					SBUtils.__Global.CompareMem(KeyBlob, SBUtils.__Global.BytesOfString(
					SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_AES)))
				{
					IsEncrypted = true;
				}
				else if ((SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_NONE) == BlobLength(KeyBlob)) &&
					SBUtils.__Global.CompareMem(KeyBlob, 
					SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_NONE)))
				{
					IsEncrypted = false;
				}
				else
				{
					result = ErrorUnsupportedAlgorithm;
					return result;
				}
				
				Index += offs;
				Size -= offs;
				
				offs = ReadWord(Buffer, Index, Size, 
					SBSSHConstants.__Global.PUTTYKEY_FIELD_COMMENT, ref KeyBlob);
				
				if (offs == 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				// The comment is copied because KeyBlob is reused by the next ReadWord.
				FComment = SBStrUtils.__Global.SBCopy(KeyBlob);
				
				Index += offs;
				Size -= offs;
				
				offs = ReadWord(Buffer, Index, Size, 
					SBSSHConstants.__Global.PUTTYKEY_FIELD_PUBLICLINES, ref KeyBlob);
				
				if (offs == 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				
				Index += offs;
				Size -= offs;
				// The field value is the number of Base64 lines that follow, and a nonzero offs is
				// treated as a failed conversion.
				SBUtils.__Global.Val(SBUtils.__Global.StringOfBytes(KeyBlob), ref AlgLen, ref offs);
				
				if (offs != 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				
				offs = ReadLines(Buffer, Index, Size, AlgLen, ref KeyBlob);
				
				if (offs == 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				Index += offs;
				Size -= offs;
				
				// This is a two-pass decode: the first call only reports the output length in
				// offs, the buffer is sized to it, and only the result of the second call is
				// checked.
				offs = 0;
				SBEncoding.__Global.Base64Decode(KeyBlob, ref PublicKeyBlob, ref offs);
				SBUtils.__Global.SetLength(ref PublicKeyBlob, offs);
				if (SBEncoding.__Global.Base64Decode(KeyBlob, ref PublicKeyBlob, ref offs) != 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				SBUtils.__Global.SetLength(ref PublicKeyBlob, offs);
				
				if (FAlgorithm == KeyAlgorithmRSA)
				{
					if (!ParsePublicKeyRSA(PublicKeyBlob, BlobLength(PublicKeyBlob)))
					{
						result = ErrorInvalidKeyFormat;
						return result;
					}
					// The parsed modulus and exponent are re-encoded into FPublicKeyBlob, again in
					// two passes: the first to learn the length in AlgLen, the second to write.
					SBPublicKeyCrypto.TElRSAKeyMaterial tmpRSA = new SBPublicKeyCrypto.TElRSAKeyMaterial();
					try
					{
						AlgLen = 0;
						tmpRSA.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBUtils.__Global.EmptyArray(),
							ref FPublicKeyBlob, ref AlgLen, true);
						SBUtils.__Global.SetLength(ref FPublicKeyBlob, AlgLen);
						tmpRSA.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBUtils.__Global.EmptyArray(),
							ref FPublicKeyBlob, ref AlgLen, true);
						SBUtils.__Global.SetLength(ref FPublicKeyBlob, AlgLen);
					}
					finally
					{
						object tmpObj = tmpRSA;
						SBUtils.__Global.FreeAndNil(ref tmpObj);
					}
				}
				else if (FAlgorithm == KeyAlgorithmDSS)
				{
					if (!ParsePublicKeyDSS(PublicKeyBlob, BlobLength(PublicKeyBlob)))
					{
						result = ErrorInvalidKeyFormat;
						return result;
					}
					
					// For DSS, FPublicKeyBlob receives only Y wrapped as an ASN.1 INTEGER, sized
					// by the same two-pass pattern.
					SBASN1Tree.TElASN1SimpleTag tmpDSS = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
					try
					{
						tmpDSS.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
						tmpDSS.Content = FDSSY;
						AlgLen = 0;
						tmpDSS.SaveToBuffer(ref FPublicKeyBlob, ref AlgLen);
						SBUtils.__Global.SetLength(ref FPublicKeyBlob, AlgLen);
						tmpDSS.SaveToBuffer(ref FPublicKeyBlob, ref AlgLen);
					}
					finally
					{
						object tmpObj = tmpDSS;
						SBUtils.__Global.FreeAndNil(ref tmpObj);
					}
				}
				
				FKeyFormat = TSBSSHKeyFormat.kfPuTTY;
				FIsPublic = true;
				
				offs = ReadWord(Buffer, Index, Size, 
					SBSSHConstants.__Global.PUTTYKEY_FIELD_PRIVATELINES, ref KeyBlob);
				if (offs == 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				
				Index += offs;
				Size -= offs;
				// The same count-then-lines scheme as the public part, this time for the private
				// blob.
				SBUtils.__Global.Val(SBUtils.__Global.StringOfBytes(KeyBlob), ref AlgLen, ref offs);
				
				if (offs != 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				
				offs = ReadLines(Buffer, Index, Size, AlgLen, ref KeyBlob);
				
				if (offs == 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				
				Index += offs;
				Size -= offs;
				offs = 0;
				SBEncoding.__Global.Base64Decode(KeyBlob, ref PlainBlob, ref offs);
				SBUtils.__Global.SetLength(ref PlainBlob, offs);
				if (SBEncoding.__Global.Base64Decode(KeyBlob, ref PlainBlob, ref offs) != 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				SBUtils.__Global.SetLength(ref PlainBlob, offs);
				
				if (IsEncrypted)
				{
					// An encrypted blob must be a whole number of 16-byte blocks; for example, 48
					// bytes pass and 50 bytes are rejected.
					if
						((offs % 16) > 0)
					{
						result = ErrorInvalidKeyFormat;
						return result;
					}
					
					// An encrypted file with a null or empty passphrase fails here, before any key
					// is derived.
					if (string.IsNullOrEmpty(Passphrase))
					{
						result = ErrorInvalidPassphrase;
						return result;
					}
					
					KeyBlob = __Global.PuTTYDeriveKey(Passphrase);
					// A false result from the blob processing step with the derived key is
					// reported as a wrong passphrase.
					if (!ProcessPuTTYPrivateKeyBlob(PlainBlob, 0, offs, KeyBlob))
					{
						result = ErrorInvalidPassphrase;
						return result;
					}
					
				}
				// This runs on the private blob for encrypted and unencrypted files alike.
				SchedulePuTTYPrivateKeyBlob(PlainBlob, 0, offs);
				
				offs = ReadWord(Buffer, Index, Size, 
					SBSSHConstants.__Global.PUTTYKEY_FIELD_PRIVATEMAC, ref KeyBlob);
				if (offs == 0)
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				
				bool HMACEnabled = true;
				// The stored MAC text must convert to a 160-bit digest, or the file is rejected as
				// malformed.
				if (!SBUtils.__Global.StrToDigest160(SBUtils.__Global.StringOfBytes(KeyBlob), ref HMAC))
				{
					result = ErrorInvalidKeyFormat;
					return result;
				}
				
				if (HMACEnabled)
				{
					KeyBlob = SBUtils.__Global.EmptyArray();
					
					// The MAC input is the algorithm name, the encryption name and the comment,
					// each written with WriteString. Then come a 32-bit length and the public
					// blob, then a 32-bit length and the private blob. For example, a 279-byte
					// public blob adds 4 length bytes followed by its 279 bytes.
					if (FAlgorithm == KeyAlgorithmRSA)
						KeyBlob = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.PUTTYKEY_ALG_RSA, false);
					else if (FAlgorithm == KeyAlgorithmDSS)
						KeyBlob = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.PUTTYKEY_ALG_DSS, false);
					
					if (IsEncrypted)
						KeyBlob = SBUtils.__Global.SBConcatArrays(KeyBlob, SBSSHUtils.__Global.WriteString(
							SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_AES, false));
					else
						KeyBlob = SBUtils.__Global.SBConcatArrays(KeyBlob, SBSSHUtils.__Global.WriteString(
							SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_NONE, false));
					
					KeyBlob = SBUtils.__Global.SBConcatArrays(KeyBlob, SBSSHUtils.__Global.WriteString(FComment, false));
					KeyBlob = SBUtils.__Global.SBConcatArrays(KeyBlob, SBUtils.__Global.GetBytes32((uint)BlobLength(PublicKeyBlob)));
					
					AlgLen = BlobLength(KeyBlob);
					// The array is grown in place and the blob is copied to its end, starting at
					// the old length AlgLen.
					SBUtils.__Global.SetLength(ref KeyBlob, AlgLen + BlobLength(PublicKeyBlob));
					
					SBUtils.__Global.SBMove(PublicKeyBlob, 0, KeyBlob, AlgLen, BlobLength(PublicKeyBlob));
					KeyBlob = SBUtils.__Global.SBConcatArrays(KeyBlob, SBUtils.__Global.GetBytes32((uint)BlobLength(PlainBlob)));
					
					AlgLen = BlobLength(KeyBlob);
					SBUtils.__Global.SetLength(ref KeyBlob, AlgLen + BlobLength(PlainBlob));
					
					SBUtils.__Global.SBMove(PlainBlob, 0, KeyBlob, AlgLen, BlobLength(PlainBlob));

					SBUtils.__Global.SetLength(ref HMACBlob, BlobLength(KeyBlob));
					SBUtils.__Global.SBMove(KeyBlob, 0, HMACBlob, 0, BlobLength(KeyBlob));
					
					TMessageDigest160 corr;
					
					// Unencrypted files are checked with an empty passphrase, so a mismatch there
					// also returns ErrorInvalidPassphrase.
					if (!IsEncrypted)
					{
						corr = __Global.PuTTYHMACSimple("", HMACBlob);
					}
					else
					{
						corr = __Global.PuTTYHMACSimple(Passphrase, HMACBlob);
					}
					
					if (!SBUtils.__Global.CompareMD160(corr, HMAC))
					{
						result = ErrorInvalidPassphrase;
						return result;
					}
				}

			}
			finally
			{
				
				// This runs on every exit, including the early error returns, so the temporary
				// buffers are released whichever way the method leaves.
				SBUtils.__Global.ReleaseArray(ref KeyBlob);
				SBUtils.__Global.ReleaseArrays(ref PublicKeyBlob, ref PlainBlob, ref HMACBlob);
				
			}
			
			// Reached only after every field and the MAC check have passed.
			FIsPrivate = true;
			return result;
		}

		/// <summary>
		/// Returns true when Buffer holds a public key in the IETF, SSH1 or one-line kfOpenSSH
		/// form.
		/// </summary>
		protected internal bool ParsePublicKey(byte[] Buffer, int Size)
        {
			bool result = false;
			byte[] Dec = null;
			byte[] Enc = null;
			byte[] Element = null;
			TElSSHKey __self = this;
			
			SBUtils.__Global.CheckLicenseKey(3);
			if (!SBUtils.__Global.SwSPackageIncluded(13) &&
				!SBUtils.__Global.SwSPackageIncluded(14))
			{
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
				
			// Every earlier key field, header and certificate is cleared first, so a failed parse
			// never leaves data from a previous key behind.
			SBUtils.__Global.SetLength(ref FKeyBlob, 0);
			SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
			FIsPrivate = false; FIsPublic = false;
			FAlgorithm = KeyAlgorithmUnknown;
			SBUtils.__Global.SetLength(ref FComment, 0);
			SBUtils.__Global.SetLength(ref FSubject, 0);
			FHeaders.Clear();
			if (FCert != null)
			{
				object CertObj = FCert;
				SBUtils.__Global.FreeAndNil(ref CertObj);
				FCert = null;
			}
			
			result = false;

			// Input shorter than the DSS prefix is rejected before any format is tried.
			if (Size < BlobLength(SBSSHConstants.__Global.DSS_ID_SPACE))
				return result;

			// Text starting with BEGIN_MARKER is handed to the IETF parser, and its result is
			// final, with no fallback to the other forms.
			if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.BEGIN_MARKER, 0, BlobLength(SBSSHConstants.__Global.BEGIN_MARKER)))
			{
				result = __self.ParsePublicKeyIETF(Buffer, Size);
				return result;
			}
			else if (__self.ParsePublicKeySSH1(Buffer, Size))
			{
				result = true;
				return result;
			}

			int offs, E2Off;

			// Set before the prefix checks, so it stays set even when the prefix turns out to be
			// unknown.
			FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
			if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.DSS_ID_SPACE, 0, BlobLength(SBSSHConstants.__Global.DSS_ID_SPACE)))
			{
				FAlgorithm = KeyAlgorithmDSS;
				offs = 8;
			}
			else if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.RSA_ID_SPACE, 0, BlobLength(SBSSHConstants.__Global.RSA_ID_SPACE)))
			{
				FAlgorithm = KeyAlgorithmRSA;
				offs = 8;
			}
			else if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, BlobLength(SBSSHConstants.__Global.SSH_ECDSA_ID)))
			{
				try
				{
					FCurveID = -1;
					// Tries curve indices 0 through 12, each name followed by a space, directly
					// after the ECDSA prefix; the first match wins.
					for (E2Off = 0;
						E2Off <= 12;
						E2Off++)
					{
						Element = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[E2Off] + " ");
						if (SBUtils.__Global.CompareMem(Buffer, BlobLength(SBSSHConstants.__Global.SSH_ECDSA_ID), Element, 0, BlobLength(Element)))
						{
							FCurveID = E2Off;
							break;
						}
					}
					
					if (FCurveID == -1)
					{
						FAlgorithm = KeyAlgorithmUnknown;
						result = false;
						return result;
					}
					
					FAlgorithm = KeyAlgorithmECDSA;
					// The Base64 body starts after the ECDSA prefix, the curve name and the space.
					offs = BlobLength(SBSSHConstants.__Global.SSH_ECDSA_ID) + BlobLength(Element);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Element);
				}
			}
			else
			{
				FAlgorithm = KeyAlgorithmUnknown;
				return result;
			}

			E2Off = offs;
			
			// The Base64 body runs up to the first space, or to Size if the line has no space.
			while ((E2Off < Size) && (Buffer[E2Off] != 0x20))
				E2Off++;
			
			// E1Off enters Base64Decode as the encoded length and comes back as the decoded
			// length; a nonzero return means the body is not valid Base64.
			int E1Off = E2Off - offs;
			SBUtils.__Global.SetLength(ref Dec, E2Off - offs);
			SBUtils.__Global.SetLength(ref Enc, E2Off - offs);
			SBUtils.__Global.SBMove(Buffer, offs, Enc, 0, E2Off - offs);
			
			if (SBEncoding.__Global.Base64Decode(Enc, ref Dec, ref E1Off) != 0)
				return result;
			SBUtils.__Global.SetLength(ref Dec, E1Off);
			
			// An algorithm that reached this point but is neither DSS nor RSA can only be ECDSA.
			if (FAlgorithm == KeyAlgorithmDSS)
				result = __self.ParsePublicKeyDSS(Dec, E1Off);
			else if (FAlgorithm == KeyAlgorithmRSA)
				result = __self.ParsePublicKeyRSA(Dec, E1Off);
			else
				result = __self.ParsePublicKeyECDSA(Dec, E1Off);
			
			SBUtils.__Global.ReleaseArray(ref Dec);
			
			if (result)
			{
				// The comment is the text after the space, up to the first CR or LF or the end of
				// the buffer. For example, with the space at 50 and a newline at 60, the comment
				// is the 9 bytes at positions 51 to 59.
				E1Off = E2Off + 1;
				while ((E1Off < Size) && (Buffer[E1Off] != 0x0D) && (Buffer[E1Off] != 0x0A))
					E1Off++;
				if (E1Off > E2Off)
				{
					SBUtils.__Global.SetLength(ref FComment, (E1Off - E2Off) - 1);
					SBUtils.__Global.SBMove(Buffer, E2Off + 1, FComment, 0, (E1Off - E2Off) - 1);
				}
				else
				{
					SBUtils.__Global.SetLength(ref FComment, 0);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Delegates to ParseIETFEnvelopedKey with the flag set to true and an empty string.
		/// </summary>
		protected internal bool ParsePublicKeyIETF(byte[] Buffer, int Size)
        {
			TElSSHKey __self = this;
			return __self.ParseIETFEnvelopedKey(Buffer, Size, true, "");
		}
    }
}
