// Replacement for lost members of the crypto library's SBCMS unit: the signer-attributes and signature-policy-store
// properties (their encoded values kept as given), and the parts of TElCMSSignature the rest of the unit calls but
// the bundled code lacks: progress and cancellation, local signing around SignSubject, the signing-certificate attribute,
// writing the unsigned attributes back (the inverse of how the constructor reads them), certificate values, basic
// signature validation, and the content decryption of TElSignedAndEnvelopedCMSMessage.
using System;
using System.Collections;
using SBASN1Tree;
using SBCustomCertStorage;
using SBPKCS7Utils;
using SBPublicKeyCrypto;
using SBX509;

namespace SBCMS
{
	/// <summary>The signer-attributes attribute (CAdES), version 1 or 2, kept as its encoded value.</summary>
	public class TElCMSSignerAttributes : TElCMSProperty
	{
		protected internal TSBCMSSignerAttributesVersion FVersion = TSBCMSSignerAttributesVersion.saVersion1;

		protected internal override byte[] GetObjectID()
		{
			return (FVersion == TSBCMSSignerAttributesVersion.saVersion2) ? SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTESV2 : SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTES;
		}

		protected internal override byte[] GetValue()
		{
			return SBUtils.__Global.CloneArray(FValue);
		}

		public void Clear()
		{
			FValue = SBUtils.__Global.EmptyArray();
			FVersion = TSBCMSSignerAttributesVersion.saVersion1;
			FIncluded = false;
		}

		public TSBCMSSignerAttributesVersion Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}
	}

	/// <summary>The signature-policy-store attribute, kept as its encoded value.</summary>
	public class TElCMSSignaturePolicyStore : TElCMSProperty
	{
		protected internal override byte[] GetObjectID()
		{
			return SBConstants.__Global.SB_OID_SIGNATURE_POLICY_STORE;
		}

		protected internal override byte[] GetValue()
		{
			return SBUtils.__Global.CloneArray(FValue);
		}

		public void Clear()
		{
			FValue = SBUtils.__Global.EmptyArray();
			FIncluded = false;
		}
	}

	public partial class TElCMSSignature
	{
		protected internal bool DoProgress(long Total, long Current)
		{
			bool Cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
			return !Cancel;
		}

		protected internal void RaiseCancelledByUserException()
		{
			throw new EElCMSError("Cancelled by user");
		}

		/// <summary>
		/// Signs the subject with Cert (locally, or through SignCallback when Remote): the signer and chain
		/// certificates go into the message as the signing options ask, the signed attributes are rebuilt, and
		/// the signature is computed.
		/// </summary>
		protected internal void InternalSign(TElX509Certificate Cert, TElCustomCertStorage Chain, bool Remote, TSBCMSRemoteSignCallback SignCallback, bool ExternalHashCalculation, object Param)
		{
			if ((FSubject is TElCMSSignature) && ((FSubject as TElCMSSignature).FState != TSBCMSSignatureState.cssSigned))
				throw new EElCMSError(9251, "No signed data found");
			var Containers = GetSignedData();
			if ((Containers != null) && (Cert != null))
			{
				if (((SigningOptions & 16) == 16) && (Containers.Certificates.IndexOf(Cert) < 0))
					Containers.Certificates.Add(Cert, true);
				if (Chain != null)
					for (int i = 0; i < Chain.Count; i++)
						if (Containers.Certificates.IndexOf(Chain[i]) < 0)
							Containers.Certificates.Add(Chain[i], true);
			}
			if ((Cert != null) && ((SigningOptions & 32) == 32))
			{
				FSigningCertificate.Clear();
				AddSigningCertificateAttribute(Cert);
			}
			AdjustAttributes();
			SBDC.TElDCAsyncState State = null;
			SignSubject(Cert, Remote, SignCallback, ExternalHashCalculation, Param, false, null, SBUtils.__Global.EmptyArray(), ref State);
			FState = TSBCMSSignatureState.cssSigned;
		}

		/// <summary>The signing-certificate attribute for Cert: ESSCertIDv2 with SHA-256 under option 128, else ESSCertID (SHA-1).</summary>
		protected internal void AddSigningCertificateAttribute(TElX509Certificate Cert)
		{
			bool V2 = (SigningOptions & 128) == 128;
			FSigningCertificate.SigningCertificateType = V2 ? TSBCMSSigningCertificateType.sctESSSigningCertificateV2 : TSBCMSSigningCertificateType.sctESSSigningCertificate;
			TElCMSSignerIdentifier ID = FSigningCertificate[FSigningCertificate.AddCertID()];
			ID.SignerIdentifierType = V2 ? TSBCMSSignerIdentifierType.sitESSCertIDV2 : TSBCMSSignerIdentifierType.sitESSCertID;
			ID.Import(Cert, V2 ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA256 : SBConstants.__Global.SB_ALGORITHM_DGST_SHA1);
			FSigningCertificate.Included = true;
		}

		/// <summary>Writes the unsigned attributes into the signer before the message is saved.</summary>
		protected internal void BeforeSave()
		{
			if (!FPreserveUnsignedAttributes)
				SaveUnsignedAttributes(FPKCS7Signer.UnauthenticatedAttributes);
		}

		private static void AddAttribute(TElPKCS7Attributes Attributes, byte[] OID, byte[] Value)
		{
			int Index = Attributes.Count;
			Attributes.Count = Index + 1;
			Attributes[Index] = OID;
			Attributes.get_Values(Index).Add(Value);
		}

		/// <summary>
		/// Countersignatures, signature timestamps, validation references and values, validation timestamps,
		/// the signature policy store and the custom unsigned attributes, each under its attribute OID.
		/// </summary>
		protected internal void SaveUnsignedAttributes(TElPKCS7Attributes Attributes)
		{
			Attributes.Count = 0;
			for (int i = 0; i < FCountersignatures.Count; i++)
			{
				TElCMSSignature Cs = FCountersignatures[i] as TElCMSSignature;
				Cs.BeforeSave();
				TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					SBPKCS7.__Global.SaveSignerInfo(Tag, Cs.FPKCS7Signer);
					byte[] Buffer = null;
					int Size = 0;
					Tag.SaveToBuffer(ref Buffer, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);
					Tag.SaveToBuffer(ref Buffer, ref Size);
					AddAttribute(Attributes, SBConstants.__Global.SB_OID_COUNTER_SIGNATURE, Buffer);
				}
				finally
				{
					object Obj = Tag;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			for (int i = 0; i < FTimestamps.Count; i++)
				AddAttribute(Attributes, SBConstants.__Global.SB_OID_TIMESTAMP_TOKEN, (FTimestamps[i] as TElCMSTimestamp).Save());
			if (FCertificateRefs.Included)
				AddAttribute(Attributes, SBConstants.__Global.SB_OID_CERTIFICATE_REFS, FCertificateRefs.GetValue());
			if (FRevocationRefs.Included)
				AddAttribute(Attributes, SBConstants.__Global.SB_OID_REVOCATION_REFS, FRevocationRefs.GetValue());
			if (FCertificateValues.Count > 0)
				AddAttribute(Attributes, SBConstants.__Global.SB_OID_CERTIFICATE_VALUES, SaveCertValuesAttribute(FCertificateValues));
			if (FRevocationValues.Included)
				AddAttribute(Attributes, SBConstants.__Global.SB_OID_REVOCATION_VALUES, FRevocationValues.GetValue());
			for (int i = 0; i < FValidationTimestamps.Count; i++)
			{
				TElCMSTimestamp Ts = FValidationTimestamps[i] as TElCMSTimestamp;
				byte[] OID;
				switch (Ts.FTimestampType)
				{
					case TSBCMSTimestampType.cvtESC: OID = SBConstants.__Global.SB_OID_ESCTIMESTAMP; break;
					case TSBCMSTimestampType.cvtCertsAndCRLs: OID = SBConstants.__Global.SB_OID_CERTCRLTIMESTAMP; break;
					case TSBCMSTimestampType.cvtArchive2: OID = SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP2; break;
					case TSBCMSTimestampType.cvtArchive3: OID = SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP3; break;
					default: OID = SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP; break;
				}
				AddAttribute(Attributes, OID, Ts.Save());
			}
			if (FSignaturePolicyStore.Included && !FSignaturePolicyStore.Signed)
				AddAttribute(Attributes, SBConstants.__Global.SB_OID_SIGNATURE_POLICY_STORE, FSignaturePolicyStore.GetValue());
			for (int i = 0; i < FCustomUnsignedAttributes.Count; i++)
			{
				int Index = Attributes.Count;
				Attributes.Count = Index + 1;
				Attributes[Index] = FCustomUnsignedAttributes[i];
				Attributes.get_Values(Index).AddRange(FCustomUnsignedAttributes.get_Values(i));
			}
		}

		/// <summary>The certificate-values attribute value: a SEQUENCE of the certificates.</summary>
		protected internal byte[] SaveCertValuesAttribute(TElCustomCertStorage Storage)
		{
			byte[][] Certs = new byte[Storage.Count][];
			for (int i = 0; i < Storage.Count; i++)
				Certs[i] = Storage[i].CertificateBinary;
			return SBASN1.__Global.WriteArraySequence(Certs);
		}

		/// <summary>
		/// Checks the signature alone: the signer certificate (found in the message, the storages, or through
		/// CertNeededHandler), the message digest attribute against the content, and the signature value.
		/// </summary>
		protected internal SBPKICommon.TSBCMSSignatureValidity InternalValidate(SBCMSUtils.TSBCMSCertificateNeededEvent CertNeededHandler)
		{
			TElX509Certificate Cert = FindSigningCertificate(CertNeededHandler);
			if (Cert == null)
				return SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound;
			byte[] Digest;
			if (FSubject is TElCMSSignature)
				Digest = CalculateDigest(FPKCS7Signer.DigestAlgorithm, (FSubject as TElCMSSignature).FPKCS7Signer.EncryptedDigest);
			else if (FSubject is TElSignedCMSMessage)
				Digest = CalculateDigest((FSubject as TElSignedCMSMessage).FContent);
			else
				return SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure;
			if (FPKCS7Signer.AuthenticatedAttributes.Count > 0)
			{
				int Index = FPKCS7Signer.AuthenticatedAttributes.FindAttribute(SBConstants.__Global.SB_OID_MESSAGE_DIGEST);
				if ((Index < 0) || (FPKCS7Signer.AuthenticatedAttributes.get_Values(Index).Count == 0) ||
					!SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes.get_Values(Index)[0], WrapOctetString(Digest)))
					return SBPKICommon.TSBCMSSignatureValidity.csvInvalid;
				Digest = CalculateDigest(FPKCS7Signer.DigestAlgorithm, FPKCS7Signer.AuthenticatedAttributesPlain);
			}
			TElPublicKeyCryptoFactory Factory = new TElPublicKeyCryptoFactory(null);
			TElPublicKeyCrypto PK = null;
			try
			{
				PK = Factory.CreateInstance(FPKCS7Signer.DigestEncryptionAlgorithm);
				if (PK == null)
					return SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure;
				PK.KeyMaterial = Cert.KeyMaterial;
				PK.InputIsHash = true;
				PK.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false);
				if ((PK is TElRSAPublicKeyCrypto) && SBUtils.__Global.CompareContent(FPKCS7Signer.DigestEncryptionAlgorithm, SBConstants.__Global.SB_OID_RSAPSS))
					((TElRSAPublicKeyCrypto)PK).CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
				byte[] Signature = FPKCS7Signer.EncryptedDigest;
				TSBPublicKeyVerificationResult Res = PK.VerifyDetached(Digest, 0, Digest.Length, Signature, 0, (Signature != null) ? Signature.Length : 0);
				return (Res == TSBPublicKeyVerificationResult.pkvrSuccess) ? SBPKICommon.TSBCMSSignatureValidity.csvValid : SBPKICommon.TSBCMSSignatureValidity.csvInvalid;
			}
			finally
			{
				object Obj = PK;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = Factory;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}
	}

	public partial class TElSignedAndEnvelopedCMSMessage
	{
		/// <summary>
		/// Decrypts the content, and each signer's encrypted digest, with the content key (EK, or the imported
		/// SymKey) and the content's algorithm and IV. Returns 0, or 9267 when the cipher is unknown or fails.
		/// </summary>
		protected internal int DecryptContentAndSignersDigest(byte[] EK, SBSymmetricCrypto.TElSymmetricKeyMaterial SymKey)
		{
			SBPKCS7.TElPKCS7EncryptedContent Content = FMessage.SignedAndEnvelopedData.EncryptedContent;
			int Algorithm = SBConstants.__Global.GetAlgorithmByOID(Content.ContentEncryptionAlgorithm, false);
			byte[] IV = SBUtils.__Global.EmptyArray();
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams) && (Tag.Count == 1))
				{
					if (Tag.GetField(0).CheckType(0x04, false))
						IV = TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content;
					else if (Tag.GetField(0).CheckType(0x30, true) && (TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).Count > 0))
					{
						TElASN1ConstrainedTag Seq = TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
						IV = TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.Count - 1)).Content;
					}
				}
			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			SBSymmetricCrypto.TElSymmetricKeyMaterial Key = SymKey;
			if (Key == null)
			{
				Key = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
				Key.Key = EK;
			}
			Key.IV = IV;
			try
			{
				byte[] Plain = Decrypt(Algorithm, Key, Content.EncryptedContent);
				if (Plain == null)
					return 9267;
				FContent.Init(Plain, 0, Plain.Length);
				for (int i = 0; i < FMessage.SignedAndEnvelopedData.SignerCount; i++)
				{
					SBPKCS7.TElPKCS7Signer Signer = FMessage.SignedAndEnvelopedData.get_Signers(i);
					byte[] Digest = Decrypt(Algorithm, Key, Signer.EncryptedDigest);
					if (Digest == null)
						return 9267;
					Signer.EncryptedDigest = Digest;
				}
				return 0;
			}
			finally
			{
				if (Key != SymKey)
				{
					object Obj = Key;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
		}

		private byte[] Decrypt(int Algorithm, SBSymmetricCrypto.TElSymmetricKeyMaterial Key, byte[] Data)
		{
			SBSymmetricCrypto.TElSymmetricCrypto Crypto = SBMessages.TElContentCipher.Create(Algorithm, FCryptoProviderManager);
			if (Crypto == null)
				return null;
			try
			{
				Crypto.KeyMaterial = Key;
				Crypto.Padding = (Algorithm == SBConstants.__Global.SB_ALGORITHM_CNT_RC4) ? SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone : SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
				byte[] Result = null;
				int Size = 0;
				int Len = (Data != null) ? Data.Length : 0;
				Crypto.Decrypt(Data, 0, Len, ref Result, 0, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				Crypto.Decrypt(Data, 0, Len, ref Result, 0, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				return Result;
			}
			finally
			{
				object Obj = Crypto;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}
	}
}
