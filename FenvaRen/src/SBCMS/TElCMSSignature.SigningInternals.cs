/*
 * Produces the signer's signature and prepares the signer-info fields for a CMS signed message, a
 * counter-signature or a timestamp chain. SignSubject takes the digest of whatever the signature
 * covers (the content or the parent signature's EncryptedDigest) and, when signed attributes are
 * present, places it in a messageDigest attribute and hashes the re-encoded attributes instead. It
 * then signs locally through a public-key crypto object, through a caller callback, or by building
 * an asynchronous PKCS#1 request. AdjustAttributes must run beforehand to fill
 * FPKCS7Signer.AuthenticatedAttributes. The CalculateDigest overloads, AddToDigest and the
 * subject-chain walkers GetSignedData and GetMessage support this path.
 */
#pragma warning disable
namespace SBCMS
{
	using System;
	
	using SBUtils;
	using SBPKCS7;
	using SBPublicKeyCrypto;
	
	using SBConstants;
	using SBStrUtils;
	using SBX509;
	using SBASN1;
	using SBASN1Tree;
	using SBHashFunction;
	using SBPKCS7Utils;
	using SBRandom;
	using SBDC;
	using SBDCDef;
	using SBDCSec;
	using SBRDN;
	using SBAES;
	using SBCustomCertStorage;
	using SBTypes;
	using SBCryptoProv;

	public partial class TElCMSSignature : TSBDisposableBase 
	{
/// <summary>
/// Signs for Cert and writes the result into FPKCS7Signer. With AsyncOperation set, no signature is
/// made: State receives a distributed-crypto request and an async-ID unsigned attribute is added.
/// Cert may be null only on the async path.
/// </summary>
protected internal void SignSubject(TElX509Certificate Cert, bool Remote, TSBCMSRemoteSignCallback SignCallback, bool ExternalHashCalculation, object Param, bool AsyncOperation, TElDCParameters DCPars, byte[] AdditionalData, ref TElDCAsyncState State)
{
	byte[] Digest = null;
	byte[] SignatureValue = null;
	byte[] AsyncID = null;
	string AsyncRequest = null;
	
	try
	{
		// calculating encapsulated content digest
		if (FSubject is TElCMSSignature)
		{
			// A counter-signature covers the parent signer's EncryptedDigest, hashed with this
			// signer's digest algorithm.
			Digest = CalculateDigest(FPKCS7Signer.DigestAlgorithm, ((TElCMSSignature)(FSubject)).FPKCS7Signer.EncryptedDigest);
		}
		else if ((FSubject is TElSignedCMSMessage) || (FSubject is TElSignedAndEnvelopedCMSMessage))
		{
			if (FUseCachedDigests)
			{
				// Reuses a hash cached by an earlier signer for the same algorithm. An empty
				// result falls through to hashing the content below.
				Digest = ((TElSignedCMSMessage)(FSubject)).FContentHash.GetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false));
			}
			else
			{
				SBUtils.__Global.SetLength(ref Digest, 0);
			}
		
			if (Digest == null || (Digest.Length == 0))
			{
				Digest = CalculateDigest(((TElSignedCMSMessage)(FSubject)).FContent);

				// Caches the fresh hash so later signers using the same algorithm can skip
				// re-reading the content.
				if (Digest != null && (Digest.Length > 0))
				{
					((TElSignedCMSMessage)(FSubject)).FContentHash.SetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), Digest);
				}
			}
		}

		// Signed attributes are built when any exist or when SigningOptions bit 1 is set. In that
		// case the signature covers the attributes rather than the content digest.
		if ((FPKCS7Signer.AuthenticatedAttributes.Count > 0) || ((SigningOptions & 1) == 1))
		{
			// calculating authenticated attributes digest
			int hi = -1;
			int ci, i1, k1, m1;
			for (i1 = 0, m1 = FPKCS7Signer.AuthenticatedAttributes.Count - 1, k1 = i1; k1 <= m1; k1++)
			{
				if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[k1], SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
				{
					hi = k1;
					break;
				}
			}
		
			// With no existing messageDigest attribute, an empty slot is appended at the end. It
			// is filled either directly or by the shift below.
			if (hi == -1)
			{
				hi = FPKCS7Signer.AuthenticatedAttributes.Count;
				FPKCS7Signer.AuthenticatedAttributes.Count = hi + 1;
			}

			ci = -1;
			// With SigningOptions bit 64 set, messageDigest is placed just before the
			// signing-certificate attribute, if one exists.
			if ((SigningOptions & 64) == 64)
			{
				for (i1 = 0, m1 = FPKCS7Signer.AuthenticatedAttributes.Count - 1, k1 = i1; k1 <= m1; k1++)
				{
					if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[k1], SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE))
					{
						ci = k1;
						break;
					}
				}
			}
		
			if (ci < 0)
			{
				FPKCS7Signer.AuthenticatedAttributes[hi] = SBConstants.__Global.SB_OID_MESSAGE_DIGEST;
				FPKCS7Signer.AuthenticatedAttributes.get_Values(hi).Clear();
				FPKCS7Signer.AuthenticatedAttributes.get_Values(hi).Add(WrapOctetString(Digest));
			}
			else
			{
				// Shifts entries ci..hi-1 up one place, overwriting slot hi. Example: [A, SC, B,
				// MD] with ci=1, hi=3 becomes [A, SC, SC, B], and then MD is written at index 1,
				// giving [A, MD, SC, B].
				for (i1 = ci, k1 = hi - 1, m1 = i1; k1 >= m1; k1--)
				{
					FPKCS7Signer.AuthenticatedAttributes[k1 + 1] = FPKCS7Signer.AuthenticatedAttributes[k1];
					FPKCS7Signer.AuthenticatedAttributes.get_Values(k1 + 1).Clear();
					FPKCS7Signer.AuthenticatedAttributes.get_Values(k1 + 1).AddRange(FPKCS7Signer.AuthenticatedAttributes.get_Values(k1));
				}

				FPKCS7Signer.AuthenticatedAttributes[ci] = SBConstants.__Global.SB_OID_MESSAGE_DIGEST;
				FPKCS7Signer.AuthenticatedAttributes.get_Values(ci).Clear();
				FPKCS7Signer.AuthenticatedAttributes.get_Values(ci).Add(WrapOctetString(Digest));
			}
		
			// Re-encodes the attributes so that AuthenticatedAttributesPlain reflects the new
			// messageDigest value before it is hashed.
			FPKCS7Signer.RecalculateAuthenticatedAttributes(true);

			// From here on, Digest is the hash of the encoded attributes, not the content hash.
			Digest = CalculateDigest(FPKCS7Signer.DigestAlgorithm, FPKCS7Signer.AuthenticatedAttributesPlain);
		}
		else
		{
			// Without signed attributes there is nothing to hand over for external hashing, so
			// that remote mode is rejected.
			if (Remote && ExternalHashCalculation)
			{
				throw new EElCMSError(9291, "Unsupported signing mode");
			}
		}

		// now computing signature on digest
		if (!AsyncOperation)
		{
			int tmp;
			// 32767 in FPublicKeyAlgorithm means the algorithm is taken from the certificate.
			if (FPublicKeyAlgorithm == 32767)
			{
				tmp = Cert.PublicKeyAlgorithm;
			}
			else
			{
				tmp = FPublicKeyAlgorithm;
			}
			// For this algorithm family the key material's own hash algorithm must equal the
			// signer's digest algorithm, otherwise signing is refused.
			if ((SBConstants.__Global.NormalizeAlgorithmConstant(tmp) == 29698) && (SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm) != ((TElDSAKeyMaterial)Cert.KeyMaterial).HashAlgorithm))
			{
				throw new EElCMSError(9223, "Invalid hash algorithm");
			}
		
			// Algorithm 21 is turned into a combined signature algorithm chosen by the digest
			// algorithm.
			if (tmp == 21)
			{
				tmp = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(tmp, SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm));
			}
		
			TElPublicKeyCrypto PK = null;
			TElPublicKeyCryptoFactory Factory;
			bool UsePSS;
			if (!Remote)
			{
				Factory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider)null);
				try
				{
					PK = Factory.CreateInstance(tmp);
					if (PK == null)
					{
						throw new EElCMSError(9248, tmp, "Unsupported algorithm: {0}", tmp);
					}

					// preparing a PK object for signing
					try
					{
						UsePSS = ((PK is TElRSAPublicKeyCrypto) && FUsePSS);
						PK.KeyMaterial = Cert.KeyMaterial;
						// Digest already holds a hash, so the crypto object must not hash it
						// again.
						PK.InputIsHash = true;
						PK.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false);
						if (UsePSS)
						{
							((TElRSAPublicKeyCrypto)(PK)).CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
							// PSS parameters come from the key material when the key is in PSS
							// format. Otherwise the salt length equals the digest length, for
							// example 32 bytes for a 32-byte digest, with fixed MGF and trailer
							// values.
							if ((PK.KeyMaterial is TElRSAKeyMaterial) && (((TElRSAKeyMaterial)PK.KeyMaterial).KeyFormat == TSBRSAKeyFormat.rsaPSS))
							{
								((TElRSAPublicKeyCrypto)(PK)).SaltSize = ((TElRSAKeyMaterial)PK.KeyMaterial).SaltSize;
								((TElRSAPublicKeyCrypto)(PK)).MGFAlgorithm = ((TElRSAKeyMaterial)PK.KeyMaterial).MGFAlgorithm;
								((TElRSAPublicKeyCrypto)(PK)).TrailerField = ((TElRSAKeyMaterial)PK.KeyMaterial).TrailerField;
							}
							else
							{
								((TElRSAPublicKeyCrypto)(PK)).SaltSize = (Digest != null) ? Digest.Length : 0;
								((TElRSAPublicKeyCrypto)(PK)).MGFAlgorithm = 513;
								((TElRSAPublicKeyCrypto)(PK)).TrailerField = 1;
							}
						}

						// Lets the caller adjust the configured crypto object before it signs.
						if (FOnBeforeSign != null)
						{
							FOnBeforeSign(this, PK);
						}

						// signing content hash
						int dsz = 0;
						// The first call only reports the required size in dsz. The buffer is then
						// sized and the second call writes the signature. SetLength trims to the
						// final length.
						PK.SignDetached(Digest, 0, (Digest != null) ? Digest.Length : 0, ref SignatureValue, 0, ref dsz);
						SBUtils.__Global.SetLength(ref SignatureValue, dsz);
						PK.SignDetached(Digest, 0, (Digest != null) ? Digest.Length : 0, ref SignatureValue, 0, ref dsz);
						SBUtils.__Global.SetLength(ref SignatureValue, dsz);
						SetDigestEncryptionAlgorithm(tmp, PK, UsePSS, Cert, SignatureValue);
					}
					finally
					{
						object PKObj = PK;
						SBUtils.__Global.FreeAndNil(ref PKObj);
						PK=null;
					}
				}
				finally
				{
					object FactoryObj = Factory;
					SBUtils.__Global.FreeAndNil(ref FactoryObj);
					Factory=null;
				}
			}
			else
			{
				// Remote path: no crypto object is created, and PK stays null.
				UsePSS = FUsePSS;
				byte[] ToSign;
				// With external hashing the callback receives the encoded attributes and computes
				// the hash itself. Otherwise it receives the finished digest.
				if (ExternalHashCalculation)
				{
					ToSign = FPKCS7Signer.AuthenticatedAttributesPlain;
				}
				else
				{
					ToSign = Digest;
				}
			
				bool tmpResult;
				if (SignCallback != null)
				{
					tmpResult = SignCallback(this, Param, ToSign, ref SignatureValue);
				}
				else
				{
					tmpResult = false;
				}
				// A missing callback counts as failure as well.
				if (!tmpResult)
				{
					throw new EElCMSError(9266, "Remote signing failed");
				}
			
				SetDigestEncryptionAlgorithm(tmp, PK, UsePSS, Cert, SignatureValue);
			}

			// Only the synchronous paths fill the issuer-and-serial identifier; the async branch
			// leaves it unchanged.
			AdjustIssuerFields(Cert);
		}
		else
		{
			int tmp;
			if ((FPublicKeyAlgorithm == 32767) && (Cert != null))
			{
				tmp = Cert.PublicKeyAlgorithm;
			}
			else
			{
				tmp = FPublicKeyAlgorithm;
			}
		
			tmp = SBConstants.__Global.NormalizeAlgorithmConstant(tmp);
			// Only the normalized algorithm 29697 is accepted for asynchronous signing, matching
			// the PKCS#1 request built below.
			if (tmp != 29697)
			{
				throw new EElCMSError(9248, tmp, "Unsupported algorithm: {0}", tmp);
			}

			// A fresh GUID ties the pending request to this signature. It is encoded together with
			// the caller's AdditionalData as request payload.
			AsyncID = SBUtils.__Global.BytesOfString(SBUtils.__Global.GenerateGUID());
			byte[] add = EncodeAsyncData(AsyncID, AdditionalData);
			
			// The digest is cloned because Digest is released in the finally block while the
			// request may still hold its copy.
			State = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", SBUtils.__Global.CloneArray(Digest, 0, (Digest != null) ? Digest.Length : 0), SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), true, add, DCPars, ref AsyncRequest);
			
			int ord = FCustomUnsignedAttributes.Count;
			FCustomUnsignedAttributes.Count = ord + 1;
			FCustomUnsignedAttributes[ord] = __Global.SB_OID_ELDOS_PKI_CMS_ASYNCID;
			// Stores the async ID as a PrintableString-tagged (19) unsigned attribute so the
			// completed signature can be matched to its request later.
			FCustomUnsignedAttributes.get_Values(ord).Add(SBASN1Tree.__Global.FormatAttributeValue(19, AsyncID));
			
			// SigningOptions bit 8192 selects the bare RSA OID over the hash-specific RSA
			// signature OID.
			if ((SigningOptions & 8192) == 8192)
			{
				FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAENCRYPTION;
			}
			else
			{
				FPKCS7Signer.DigestEncryptionAlgorithm = GetRSASignatureOID(DigestAlgorithm);
			}
		}
	}
	finally
	{
		// Runs on both success and exception, so the digest, the signature buffer and the async ID
		// never outlive the call.
		SBUtils.__Global.ReleaseArrays(ref Digest, ref SignatureValue);
		SBUtils.__Global.ReleaseArray(ref AsyncID);
	}
}
/// <summary>
/// Rebuilds FPKCS7Signer.AuthenticatedAttributes from the configured properties; k is the insert
/// position that each Insert call receives by reference.
/// </summary>
protected internal void AdjustAttributes()
{
	int k = 0;
	
	// Clears any earlier attributes, so repeated calls do not accumulate duplicates.
	FPKCS7Signer.AuthenticatedAttributes.Count = 0;
	// SigningOptions bit 64 moves the common attributes ahead of signing-time; otherwise they
	// follow it.
	if ((SigningOptions & 64) == 64)
	{
		ApplyCommonSignedAttributes(ref k);
	}

	byte[] TempArr;
	if ((SigningOptions & 2) == 2)
	{
		// adding signing-time
		if (((SigningOptions & 8) == 8) || (SigningTime < DateTime.FromOADate(18264)) || (SigningTime >= DateTime.FromOADate(54789)))
		{
			TempArr = SBASN1.__Global.WritePrimitive(24, SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(FSigningTime)));
		}
		else
		{
			TempArr = SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FSigningTime, false));
		}
		Insert(SBConstants.__Global.SB_OID_SIGNING_TIME, TempArr, ref k);
	}
	if ((SigningOptions & 64) != 64)
	{
		ApplyCommonSignedAttributes(ref k);
	}
	if (FSigningCertificate.Included)
	{
		// adding signing certificate reference
		TempArr = FSigningCertificate.GetValue();
		if (FSigningCertificate.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate)
		{
			Insert(SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE, TempArr, ref k);
		}
		else if (FSigningCertificate.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificateV2)
		{
			Insert(SBConstants.__Global.SB_OID_SIGNING_CERTIFICATEV2, TempArr, ref k);
		}
	}

	if (FContentHints.Included)
	{
		// adding content hints
		TempArr = FContentHints.GetValue();
		Insert(SBConstants.__Global.SB_OID_CONTENT_HINTS, TempArr, ref k);
	}

	if ((FMimeType != null) && (FMimeType.Length > 0))
	{
		// adding mime-type
		TempArr = SBASN1.__Global.WritePrimitive(12, SBStrUtils.__Global.StrToUTF8(FMimeType));
		Insert(SBConstants.__Global.SB_OID_MIME_TYPE, TempArr, ref k);
	}
	if (FSignaturePolicyStore.Included)
	{
		TempArr = FSignaturePolicyStore.GetValue();
		Insert(SBConstants.__Global.SB_OID_SIGNATURE_POLICY_STORE, TempArr, ref k);
	}

	// Written only when a non-empty identifier is set; null and empty are both skipped.
	if (FContentIdentifier != null && FContentIdentifier.Length > 0)
	{
		// adding content identifier
		Insert(SBConstants.__Global.SB_OID_CONTENT_IDENTIFIER, SBASN1.__Global.WriteOctetString(FContentIdentifier), ref k);
	}

	if (FContentReference.Included)
	{
		// adding content reference
		TempArr = FContentReference.GetValue();
		Insert(SBConstants.__Global.SB_OID_CONTENT_REFERENCE, TempArr, ref k);
	}

	if (FSignaturePolicy.Included)
	{
		// adding signature policy
		TempArr = FSignaturePolicy.GetValue();
		Insert(SBConstants.__Global.SB_OID_SIGNATURE_POLICY, TempArr, ref k);
	}

	if (FCommitmentTypeIndication.Included)
	{
		// adding commitment type indication
		TElByteArrayList CommitmentValues = new TElByteArrayList();
		try
		{
			FCommitmentTypeIndication.GetValues(CommitmentValues);
			Insert(SBConstants.__Global.SB_OID_COMMITMENT_TYPE, CommitmentValues, ref k);
		}
		finally
		{
			object ListObj = CommitmentValues;
			SBUtils.__Global.FreeAndNil(ref ListObj);
			CommitmentValues=null;
		}
	}

	if (FSignerLocation.Included)
	{
		// adding signer location
		TempArr = FSignerLocation.GetValue();
		Insert(SBConstants.__Global.SB_OID_SIGNER_LOCATION, TempArr, ref k);
	}

	if (FSignerAttributes.Included)
	{
		// adding signer attributes
		TempArr = FSignerAttributes.GetValue();
		if (FSignerAttributes.Version == TSBCMSSignerAttributesVersion.saVersion2)
		{
			Insert(SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTESV2, TempArr, ref k);
		}
		else
		{
			Insert(SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTES, TempArr, ref k);
		}
	}

	// adding content timestamps
	int ij1, nj1, mj1;
	// Each content timestamp is finalized with BeforeSave before being serialized, and each one
	// becomes its own attribute.
	for (ij1 = 0, nj1 = ContentTimestampCount - 1, mj1 = ij1; mj1 <= nj1; mj1++)
	{
		get_ContentTimestamps(mj1).BeforeSave();
		TempArr = get_ContentTimestamps(mj1).Save();
		Insert(SBConstants.__Global.SB_OID_CONTENT_TIMESTAMP, TempArr, ref k);
	}

	// adding custom authenticated attributes
	k = FPKCS7Signer.AuthenticatedAttributes.Count;
	FPKCS7Signer.AuthenticatedAttributes.Count = k + FCustomSignedAttributes.Count;
	int i1, m1;
	for (i1 = 0, m1 = FCustomSignedAttributes.Count - 1; i1 <= m1; i1++)
	{
		FPKCS7Signer.AuthenticatedAttributes[k + i1] = FCustomSignedAttributes[i1];
		FPKCS7Signer.AuthenticatedAttributes.get_Values(k + i1).Clear();
		int j1, n1, l1;
		// Copies each value reference into the signer's list; the outer Clear drops values left in
		// the reused slot.
		for (j1 = 0, n1 = FCustomSignedAttributes.get_Values(i1).Count - 1, l1 = j1; l1 <= n1; l1++)
		{
			FPKCS7Signer.AuthenticatedAttributes.get_Values(k + i1).Add(FCustomSignedAttributes.get_Values(i1)[l1]);
		}
	}

	// Re-encodes the attribute set so the plain encoding matches the list just built.
	FPKCS7Signer.RecalculateAuthenticatedAttributes(true);
	k = FPKCS7Signer.UnauthenticatedAttributes.Count;
}
/// <summary>
/// Hashes a byte array with the algorithm named by AlgID. The OID is tried as a hash OID, then as a
/// signature OID mapped to its hash, and finally handed unchanged to TElHashFunction. Progress is
/// reported at 0 and at the full length, and cancellation raises an exception.
/// </summary>
protected internal byte[] CalculateDigest(byte[] AlgID, byte[] Data)
{
	if (!DoProgress(((Data!=null)?Data.Length:0), 0)) RaiseCancelledByUserException();
	TElHashFunction HashFunc = null;
	int HashAlg;
	HashAlg = SBConstants.__Global.GetHashAlgorithmByOID(AlgID);
	if (HashAlg == 32767)
	{
		HashAlg = SBConstants.__Global.GetSigAlgorithmByOID(AlgID);
		if (HashAlg != 32767)
			HashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(HashAlg);
	}

	if (HashAlg != 32767)
		HashFunc = new TElHashFunction(HashAlg, (TElCustomCryptoProvider)null);
	else
		HashFunc = new TElHashFunction(AlgID, (TElCustomCryptoProvider)null);

	byte[] tmp;
	try
	{
		HashFunc.Update(Data, 0, (Data!=null)?Data.Length:0);

		tmp = HashFunc.Finish();
	}
	finally
	{
		object HashObj = HashFunc;
		SBUtils.__Global.FreeAndNil(ref HashObj);
		HashFunc = null;
	}

	if (!DoProgress(((Data!=null)?Data.Length:0), ((Data!=null)?Data.Length:0))) RaiseCancelledByUserException();
	return tmp;
}
/// <summary>
/// Returns the content digest for FPKCS7Signer.DigestAlgorithm. Content flagged as a hash is
/// returned as-is; otherwise a matching precomputed hash is cloned, or the content is streamed
/// through the hash in 64 KiB blocks.
/// </summary>
protected internal byte[] CalculateDigest(TElCMSContent Data)
{
	TElHashFunction hash = null;
	byte[] buffer = null;
	byte[] result = null;

	if (Data.ContentIsHash)
	{
		// The content itself is the digest, so Size bytes are read and returned without hashing.
		SBUtils.__Global.SetLength(ref result, (int)Data.Size);
		Data.Read(ref result, 0, (result != null) ? result.Length : 0, 0);
		return  result;
	}

	// obtaining hash algorithm
	int HashAlg = SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm);
	if (HashAlg == 32767)
	{
		HashAlg = SBConstants.__Global.GetSigAlgorithmByOID(FPKCS7Signer.DigestAlgorithm);
		if (HashAlg != 32767)
			HashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(HashAlg);
	}
				
	int ii1, ki1, ji1;
	for (ii1 = 0, ki1 = Data.KnownHashCount - 1, ji1 = ii1; ji1 <= ki1; ji1++)
	{
		// The first precomputed hash with the same algorithm wins; its value is cloned so the
		// caller owns the result.
		if (Data[ji1].HashAlgorithm == HashAlg) 
		{
			result = SBUtils.__Global.CloneArray(Data[ji1].HashValue);
			return result;
		}
	}

	SBUtils.__Global.SetLength(ref buffer, 65536);
	try
	{
		if (!DoProgress(Data.Size, 0)) 
		{
			RaiseCancelledByUserException();
		}
		
		if (HashAlg != 32767)
			hash = new TElHashFunction(HashAlg, (TElCustomCryptoProvider)null);
		else
			hash = new TElHashFunction(FPKCS7Signer.DigestAlgorithm, (TElCustomCryptoProvider)null);
		
		try
		{
			long pos;
			int numBytesRead;
			pos = 0;
			bool CheckAuthData = false;
			while (pos < Data.Size)
			{
				numBytesRead = Data.Read(ref buffer, 0, (buffer != null) ? buffer.Length : 0, pos);

				// In Authenticode mode the DER tag and length header at the start of the first
				// block are skipped. Example: 30 82 01 00 gives LenSize 0x82, so 2 length bytes
				// follow and offset is 4. A long-form length wider than 4 bytes leaves offset 0.
				if ((FAuthenticodeMode) && !CheckAuthData)
				{
					int offset = 0;
					if (numBytesRead >= 2)
					{
						byte LenSize = buffer[1];
						if (LenSize <= 128)
						{
							offset = 2;
						}
						else
						{
							LenSize -= 128;
							if (LenSize <= 4)
							{
								offset = LenSize + 2;
							}
						}
					}
					if (offset < numBytesRead)
					{
						hash.Update(buffer, offset, numBytesRead - offset);
					}
					CheckAuthData = true;
				}
				else
				{
					hash.Update(buffer, 0, numBytesRead);
				}

				pos += numBytesRead;
				if (!DoProgress(Data.Size, pos))
				{
					RaiseCancelledByUserException();
				}

				// A zero-byte read before Size is reached would loop forever, so it is treated as
				// truncated content. The check follows the progress report.
				if (numBytesRead == 0)
				{
					throw new EElCMSError(9281, "Unexpected end of data");
				}
			}
			result = hash.Finish();
		}
		finally
		{
			object HashObj = hash;
			SBUtils.__Global.FreeAndNil(ref HashObj);
			hash = null;
		}

		if (!DoProgress(Data.Size, Data.Size)) 
		{
			RaiseCancelledByUserException();
		}
	}
	finally
	{	
		SBUtils.__Global.ReleaseArray(ref buffer);
	}

	return result;
}
/// <summary>
/// Feeds content into a hash the caller owns and finishes. Non-empty RawContent is hashed directly
/// unless ContentOnly is set; otherwise the content is streamed in 64 KiB blocks, without progress
/// reporting.
/// </summary>
protected internal void AddToDigest(TElHashFunction HashFunc, TElCMSContent Data, bool ContentOnly)
{
	byte[] buffer = null;

	byte[] content = Data.RawContent;
	if (((content != null) ? content.Length : 0) > 0 && !ContentOnly)
	{
		HashFunc.Update(content, 0, (content != null) ? content.Length : 0);
	}
	else
	{
		try
		{
			SBUtils.__Global.SetLength(ref buffer, 65536);

			long pos = 0;
			int numBytesRead;
			while (pos < Data.Size)
			{
				numBytesRead = Data.Read(ref buffer, 0, (buffer != null) ? buffer.Length : 0, pos);

				HashFunc.Update(buffer, 0, numBytesRead);

				pos = pos + numBytesRead;
				if (numBytesRead == 0)
				{
					throw new EElCMSError(9281, "Unexpected end of data");
				}
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref buffer);
		}
	}
}
/// <summary>
/// Identifies the signer by issuer and serial number (version 1). The issuer RDN values and OIDs
/// are cloned, and tags and groups are copied, entry by entry.
/// </summary>
protected internal void AdjustIssuerFields(TElX509Certificate Cert)
{
	FPKCS7Signer.Version = 1;
	FPKCS7Signer.Issuer.SerialNumber = SBX509.__Global.GetOriginalSerialNumber(Cert);
	FPKCS7Signer.Issuer.Issuer.Count = Cert.IssuerRDN.Count;
	int i, n, n1;
	for (i = 0, n = Cert.IssuerRDN.Count - 1, n1 = i; n1 <= n; n1++)
	{
		FPKCS7Signer.Issuer.Issuer[n1] = SBUtils.__Global.CloneArray(Cert.IssuerRDN[n1]);
		FPKCS7Signer.Issuer.Issuer.set_OIDs(n1, SBUtils.__Global.CloneArray(Cert.IssuerRDN.get_OIDs(n1)));
		FPKCS7Signer.Issuer.Issuer.set_Tags(n1, Cert.IssuerRDN.get_Tags(n1));
		FPKCS7Signer.Issuer.Issuer.set_Groups(n1, Cert.IssuerRDN.get_Groups(n1));
	}
}
/// <summary>
/// Follows nested signatures down to the enclosing message and returns its signed-data structure.
/// Returns null when the message has no FMessage or the chain ends in any other object, including
/// null.
/// </summary>
protected internal IElPKCS7SignedDataCommon GetSignedData()
{
	IElPKCS7SignedDataCommon result = null;
	object tmpSubject = FSubject;

	while (true)
	{
		if (tmpSubject is TElCMSSignature)
		{
			tmpSubject = ((TElCMSSignature)(tmpSubject)).FSubject;
		}
		else if (tmpSubject is TElSignedAndEnvelopedCMSMessage)
		{
			if (((TElSignedAndEnvelopedCMSMessage)(tmpSubject)).FMessage != null)
			{
				result = ((TElSignedAndEnvelopedCMSMessage)(tmpSubject)).FMessage.SignedAndEnvelopedData;
			}
			break;
		}
		else if (tmpSubject is TElSignedCMSMessage)
		{
			if (((TElSignedCMSMessage)(tmpSubject)).FMessage != null)
			{
				result = ((TElSignedCMSMessage)(tmpSubject)).FMessage.SignedData;
			}
			break;
		}
		else
		{
			break;
		}
	}

	return result;
}
/// <summary>
/// Like GetSignedData, but it also passes through timestamps and returns the message object itself.
/// Any other element, including a null subject, raises error 9282.
/// </summary>
protected internal TElSignedCMSMessage GetMessage()
{
	TElSignedCMSMessage result = null;
	object tmpSubject = FSubject;

	while (true)
	{
		if (tmpSubject is TElCMSSignature)
		{
			tmpSubject = ((TElCMSSignature)(tmpSubject)).FSubject;
		}
		else if ((tmpSubject is TElSignedCMSMessage) || (tmpSubject is TElSignedAndEnvelopedCMSMessage))
		{
			// The as-cast yields null for a signed-and-enveloped message that is not also a
			// TElSignedCMSMessage.
			result = tmpSubject as TElSignedCMSMessage;
			break;
		}
		else if (tmpSubject is TElCMSTimestamp)
		{
			tmpSubject = ((TElCMSTimestamp)(tmpSubject)).FSubject;
		}
		else
		{
			throw new EElCMSError(9282, "Unknown element in signature chain");
		}
	}

	return result;
}
	}
}
