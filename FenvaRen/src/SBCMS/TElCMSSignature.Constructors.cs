/*
 * Builds, loads, copies and tears down CMS signature objects, and starts asynchronous signing. The
 * three constructors give a fresh unsigned signature, a signed one copied from a PKCS#7 signer, or
 * one parsed from encoded bytes; UpdateOwner and Assign re-point or copy an existing object, and
 * Destroy frees what it owns. The two InitiateAsyncSign methods fill the container's certificates
 * or the request parameters from SigningOptions bits, then leave the signature in cssUnsigned
 * until a later step finishes it. EncodeAsyncData and DecodeAsyncData pack and unpack the
 * identifier and caller data carried with an async request. Countersignatures and timestamps are
 * created with this object as their subject and kept in its lists.
 */
using System;
using System.Collections;
using System.ComponentModel;
using SBUtils;
using SBTSPClient;
using SBTypes;

namespace SBCMS 
{
	/// <summary>
	///  Used for creation, counter-signing, processing timestamps and validation of advanced electronic signatures according to CMS format.
	/// </summary>
	public partial class TElCMSSignature : SBUtils.TSBDisposableBase 
	{
		/// <summary>
		/// Starts PKCS#1-style async signing through SignSubject, passing Pars, AdditionalData and
		/// the State reference on. When the subject is another signature, that parent must already
		/// be signed, or error 9251 is raised.
		/// </summary>
		protected internal void InitiateAsyncSignPKCS1(
			SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain, SBDCSec.TElDCParameters Pars, byte[] AdditionalData, 
			ref SBDC.TElDCAsyncState State)
		{
			if (SBUtils.__Global.GetTimeLen() != 1u)
				__Global.TickCounter();

			if ((FSubject is TElCMSSignature) && ((FSubject as TElCMSSignature).FState != TSBCMSSignatureState.cssSigned))
				throw new EElCMSError(9251, "No signed data found");

			// Certificates are only added when the signed data container exists and a certificate
			// is given; IndexOf checks stop the same certificate being added twice.
			var Containers = GetSignedData();
			if ((Containers != null) && (Cert != null))
			{
				// SigningOptions bit 16 decides whether the signing certificate itself goes into
				// the container.
				if (((SigningOptions & 16) == 16) &&
					(Containers.Certificates.IndexOf(Cert) < 0))
					Containers.Certificates.Add(Cert, true);

				// Chain certificates are added whenever Chain is non-null, whatever bit 16 says,
				// but still only when Cert is non-null.
				if (Chain != null)
					for (var i = 0; i <= Chain.Count - 1; i  ++)
						if (Containers.Certificates.IndexOf(Chain[i]) < 0)
							Containers.Certificates.Add(Chain[i], true);
			}

			// With bit 32 set, the signing certificate attribute is emptied and rebuilt from Cert,
			// so an older value does not stay alongside the new one.
			if ((Cert != null) && ((SigningOptions & 32) == 32))
			{
				FSigningCertificate.Clear();
				AddSigningCertificateAttribute(Cert);
			}

			AdjustAttributes();

			this.SignSubject(Cert, false, null, false, null, true, Pars, AdditionalData, ref State);
			// Only a request has been started here, so the object is marked unsigned; it must not
			// count as signed until the async result is applied.
			FState = TSBCMSSignatureState.cssUnsigned;
		}

		/// <summary>
		/// Starts async PKCS#7 signing: it works out the digest to sign, builds a sign request with
		/// parameters taken from SigningOptions, and tags this signature with a fresh identifier as
		/// an unsigned attribute.
		/// </summary>
		protected internal void InitiateAsyncSignPKCS7(SBDCSec.TElDCParameters Pars, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
		{
			byte[] Digest = null;
			String ErrMsg = null;

			if (SBUtils.__Global.GetTimeLen() != 1u)
				__Global.TickCounter();

			if ((FSubject is TElCMSSignature) && ((FSubject as TElCMSSignature).FState != TSBCMSSignatureState.cssSigned))
				throw new EElCMSError(9251, "No signed data found");

			this.AdjustAttributes();

			int ContentVersion = 0;
			Boolean FUndefSize = true;
			// For a countersignature the digest is taken over the parent's EncryptedDigest, that
			// is its signature value, not over the message content.
			if (FSubject is TElCMSSignature)
				Digest = CalculateDigest(FPKCS7Signer.DigestAlgorithm, (FSubject as TElCMSSignature).FPKCS7Signer.EncryptedDigest);
			else if (FSubject is TElSignedCMSMessage)
			{
				// With FUseCachedDigests the message's stored content hash for this algorithm is
				// reused; otherwise Digest is emptied so the next block computes it.
				if (FUseCachedDigests)
					Digest = (FSubject as TElSignedCMSMessage).FContentHash.GetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false));
				else
					SBUtils.__Global.SetLength(ref Digest, 0);

				// An empty digest, from no cache or a cache miss, is computed from the content and
				// stored back, so later signers with the same algorithm can reuse it.
				if (SBUtils.__Global.ArrayLength(Digest) == 0)
				{
					Digest = CalculateDigest((FSubject as TElSignedCMSMessage).FContent);
					if (SBUtils.__Global.ArrayLength(Digest) > 0)
						(FSubject as TElSignedCMSMessage).FContentHash.SetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), Digest);
				}

				ContentVersion = (FSubject as TElSignedCMSMessage).FContentVersion;
			}

			byte[] RandomChars;

			SBDCDef.TElDCPKCS7SignParameters SignPars = new SBDCDef.TElDCPKCS7SignParameters();
			try
			{

				// Each flag comes from one SigningOptions bit: 16 certificates, 32 signing
				// certificate attribute, 128 its V2 form, 1 message digests, 2 signing time, 4
				// content type, 8 generalized time. For example, options 1335 set 1, 2, 4, 16 and
				// 32 but not 8 or 128.
				SignPars.IncludeCertsToSgnData = (16 == (SigningOptions & 16));
				SignPars.IncludeCertChain = true;
				SignPars.InsertSigningCertificateAttr = (32 == (SigningOptions & 32));
				SignPars.ForceSigningCertificateV2Usage = (128 == (SigningOptions & 128));
				SignPars.InsertMessageDigests = ((SigningOptions & 1) == 1);
				SignPars.IgnoreTimestampFailure = true;
				SignPars.InsertSigningTime = ((SigningOptions & 2) == 2);
				SignPars.InsertContentType = ((SigningOptions & 4) == 4);
				SignPars.UseGeneralizedTimeFormat = ((SigningOptions & 8) == 8);
				SignPars.SgnDataVersion = (int) ContentVersion;
				SignPars.SigningTime = FSigningTime;
				// With no content type set, the standard PKCS#7 data OID is used.
				if (SBUtils.__Global.ArrayLength(FContentType) > 0)
					SignPars.ContentType = SBUtils.__Global.CloneArray(FContentType);
				else
					SignPars.ContentType = SBUtils.__Global.CloneArray(SBPKCS7.__Global.SB_OID_PKCS7_DATA);                
				SignPars.Timestamp = false;
				SignPars.UseUndefSize = FUndefSize;
				FCustomSignedAttributes.Copy(SignPars.CustomSignedAttributes);
				FCustomUnsignedAttributes.Copy(SignPars.CustomUnsignedAttributes);

				// A new GUID gives the request identifier; EncodeAsyncData packs it with the
				// caller's AdditionalData into the data sent with the request.
				RandomChars = SBUtils.__Global.BytesOfString(SBUtils.__Global.GenerateGUID());
				Byte[] AsyncData = EncodeAsyncData(RandomChars, AdditionalData);

				State = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS7SignRequest("MainOperation", Digest, 
					SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), SignPars, AsyncData, Pars, ref ErrMsg);

			}
			finally
			{
				// SignPars is freed whether or not request creation throws; the factory call has
				// finished with it by then.
				object Obj = SignPars;
				SBUtils.__Global.FreeAndNil(ref Obj);
				SignPars = (SBDCDef.TElDCPKCS7SignParameters) Obj;
			}

			//add the attribute with the message id
			int Index = FCustomUnsignedAttributes.Count;
			FCustomUnsignedAttributes.Count = Index + 1;
			FCustomUnsignedAttributes[Index] = __Global.SB_OID_ELDOS_PKI_CMS_ASYNCID;
			FCustomUnsignedAttributes.get_Values(Index).Add(SBASN1Tree.__Global.FormatAttributeValue(19, RandomChars));

			FState = TSBCMSSignatureState.cssUnsigned;
		}

		/// <summary>
		/// Encodes SigID and ExternalData as a DER SEQUENCE (tag 48) of two OCTET STRINGs (tag 4)
		/// in that order; DecodeAsyncData reads exactly this layout.
		/// </summary>
		protected internal static byte[] EncodeAsyncData(byte[] SigID, byte[] ExternalData)
		{
			byte[] Result = null;

			int Len;
			SBASN1Tree.TElASN1ConstrainedTag Tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				Tag.TagId = 48;
				SBASN1Tree.TElASN1SimpleTag InnerTag;
				InnerTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
				InnerTag.TagId = 4;
				// Both inputs are cloned, so later changes to the caller's arrays do not reach the
				// encoded tag.
				InnerTag.Content = SBUtils.__Global.CloneArray(SigID);

				InnerTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
				InnerTag.TagId = 4;
				InnerTag.Content = SBUtils.__Global.CloneArray(ExternalData);

				// The first SaveToBuffer, with Len 0 and no buffer, reports the size needed; the
				// buffer is then sized and the second call writes into it, and the last SetLength
				// trims to the bytes written.
				Len = 0;
				Tag.SaveToBuffer(ref Result, 0, ref Len);
				SBUtils.__Global.SetLength(ref Result, Len);
				Tag.SaveToBuffer(ref Result, 0, ref Len);
				SBUtils.__Global.SetLength(ref Result, Len);

			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag) Obj;
			}

			return Result;
		}

		/// <summary>
		/// Reverses EncodeAsyncData. Empty or null input is not an error and gives empty SigID and
		/// ExternalData; any other input must parse as a SEQUENCE of exactly two OCTET STRINGs.
		/// </summary>
		protected internal static void DecodeAsyncData(byte[] EncodedData, ref byte[] SigID, ref byte[] ExternalData)
		{
			if (SBUtils.__Global.ArrayLength(EncodedData) > 0)
			{
				bool Res = false;

				SBASN1Tree.TElASN1ConstrainedTag Tag = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					// Every condition must hold, including a child count of exactly 2, or Res
					// stays false; a third element or a wrong tag is rejected, not ignored.
					if (Tag.LoadFromBuffer(EncodedData, 0,  SBUtils.__Global.ArrayLength(EncodedData)))
						if (Tag.IsConstrained && Tag.GetField(0).CheckType(48, true) &&
							(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).Count == 2) &&
							SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(0).CheckType(4, false) && 
							SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(1).CheckType(4, false))
						{
							SigID = SBUtils.__Global.CloneArray(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(0)).Content);
							ExternalData = SBUtils.__Global.CloneArray(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(1)).Content);
							
							Res = true;
						}

				}
				finally
				{
					object Obj = Tag;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag) Obj;
				}

				// Parse failure is reported only after the tag is freed, as EElDCProcessingError;
				// SigID and ExternalData are then left as they were.
				if (!Res)
					throw new SBDCDef.EElDCProcessingError("Invalid async state parameters");
			}
			else
			{
				SBUtils.__Global.SetLength(ref SigID, 0);
				SBUtils.__Global.SetLength(ref ExternalData, 0);
			}
		}

		/// <summary>
		/// Re-binds this object to a new subject and signer: every attribute collection, timestamp
		/// list, countersignature and validation store is emptied, the signer is replaced by a copy
		/// of PKCS7Signer, and the state becomes signed. SigningOptions, FLiberalMode,
		/// FAuthenticodeMode and FUseCachedDigests keep their values.
		/// </summary>
		protected internal void UpdateOwner(object Subject, SBPKCS7.TElPKCS7Signer PKCS7Signer)
		{
			FSignaturePolicy.Clear();
			FSigningCertificate.Clear();
			FCustomSignedAttributes.Clear();
			FCustomUnsignedAttributes.Clear();
			FContentHints.Included = false;
			FContentReference.Included = false;
			FCommitmentTypeIndication.Clear();
			FSignerLocation.Clear();
			FCertificateRefs.Clear();
			FCertificateValues.Clear();
			FRevocationRefs.Clear();
			FRevocationValues.Clear();
			FSignerAttributes.Clear();
			FSignaturePolicyStore.Clear();
			ClearTimestamps();
			ClearContentTimestamps();
			ClearValidationTimestamps();
			ClearCountersignatures();

			FValCertificates.Clear();
			FValCRLs.Clear();
			FValOCSPs.Clear();

			SBUtils.__Global.ReleaseArrays(ref FContentType, ref FContentIdentifier, ref FMessageDigest);
			FMimeType = "";

			// Reset comes before Assign so no field of the old signer survives into the new copy.
			FPKCS7Signer.Reset();
			FPKCS7Signer.Assign(PKCS7Signer);

			FSubject = Subject;
			FState = TSBCMSSignatureState.cssSigned;
			// This placeholder is overwritten further down by the algorithm read from the new
			// signer's DigestEncryptionAlgorithm.
			FPublicKeyAlgorithm = 32767;
			FSigningTime = DateTime.FromOADate(0);
			FContentType = SBUtils.__Global.EmptyArray();
			FContentIdentifier = SBUtils.__Global.EmptyArray();
			FMessageDigest = SBUtils.__Global.EmptyArray();

			FUsePSS = false;
			FFingerprintAlgorithm = 28929;
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;

			FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
			FPublicKeyAlgorithm = SBConstants.__Global.GetPKAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm);
		
			FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
			FValLastReason = 0;

			// AdjustSignerInfo runs last, after the signer and fields it depends on are set.
			AdjustSignerInfo();
		}

		/// <summary>
		/// Returns null when the item at Index is not a TElCMSSignature; ArrayList throws for an
		/// index out of range.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElCMSSignature GetCountersignature(int Index)
		{
			return (FCountersignatures[Index] as TElCMSSignature);
		}

		/// <summary>
		/// As with countersignatures, an item of another type gives null and a bad index throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElCMSTimestamp GetTimestamp(int Index)
		{
			return (FTimestamps[Index] as TElCMSTimestamp);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElCMSTimestamp GetContentTimestamp(int Index)
		{
			return (FContentTimestamps[Index] as TElCMSTimestamp);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElCMSTimestamp GetValidationTimestamp(int Index)
		{
			return (FValidationTimestamps[Index] as TElCMSTimestamp);
		}

		/// <summary>
		///  Creates and initializes an instance of TElCMSSignature.
		///  Use this constructor for de novo signature object creation and subsequent signing.
		///  </summary>
		/// <summary>
		///  Subject is the parent object, which can be either SignedCMSMessage, CMSSignature or nothing, if
		///  the signature is not in any container.
		/// </summary>
		public TElCMSSignature(object Subject)
		{
			FPKCS7Signer = new SBPKCS7.TElPKCS7Signer();
			FPKCS7Signer.DigestAlgorithm = SBConstants.__Global.SB_OID_SHA1;
			FSubject = Subject;
			FDestroyPKCS7Signer = true;
			FState = TSBCMSSignatureState.cssUnsigned;
			FPublicKeyAlgorithm = 32767;
			FSigningTime = DateTime.FromOADate(0);
			FContentType = SBUtils.__Global.EmptyArray();
			FSignaturePolicy = new TElCMSSignaturePolicy();
			FSigningCertificate = new TElCMSSigningCertificate();
			FContentHints = new TElCMSContentHints();
			FContentIdentifier = SBUtils.__Global.EmptyArray();
			FContentReference = new TElCMSContentReference();
			FCommitmentTypeIndication = new TElCMSCommitmentTypeIndication();
			FSignerLocation = new TElCMSSignerLocation();
			FCertificateRefs = new TElCMSCertificateRefs();
			FCertificateValues = new SBCustomCertStorage.TElMemoryCertStorage();
			FRevocationRefs = new TElCMSRevocationRefs();
			FCountersignatures = new ArrayList();
			FTimestamps = new ArrayList();
			FContentTimestamps = new ArrayList();
			FValidationTimestamps = new ArrayList();
			FCustomSignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FCustomUnsignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FRevocationValues = new TElCMSRevocationValues();
			FSignerAttributes = new TElCMSSignerAttributes();
			FSignaturePolicyStore = new TElCMSSignaturePolicyStore();
			FMimeType = "";
			FUsePSS = false;
			FUseCachedDigests = false;
			FFingerprintAlgorithm = 28929;
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;

			// init message digest
			FMessageDigest = SBUtils.__Global.EmptyArray();

			FAuthenticodeMode = false;
			FLiberalMode = true;
			FPreserveUnsignedAttributes = false;

			FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;

			// init signing options
			FSigningOptions = 66743;
			FSigningOptions |= 256;

			FValCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
			FValCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			FValOCSPs = new ArrayList();

			FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
			FValLastReason = 0;

			// Every constructor ends here, after the signer exists, so AdjustSignerInfo never sees
			// a null signer.
			AdjustSignerInfo();
		}

		/// <summary>
		///  Creates and initializes an instance of TElCMSSignature.
		///  Use this constructor for de novo signature object creation.
		///  </summary>
		/// <summary>
		///  Subject is the parent object, which can be either SignedCMSMessage, CMSSignature or nothing, if
		///  the signature is not in any container.
		/// </summary>
		public TElCMSSignature(object Subject, SBPKCS7.TElPKCS7Signer PKCS7Signer)
		{
			FPKCS7Signer = new SBPKCS7.TElPKCS7Signer();
			FPKCS7Signer.Assign(PKCS7Signer);
			FSubject = Subject;
			FDestroyPKCS7Signer = true;
			FState = TSBCMSSignatureState.cssSigned;
			FPublicKeyAlgorithm = 32767;
			FSigningTime = DateTime.FromOADate(0);
			FContentType = SBUtils.__Global.EmptyArray();
			FSignaturePolicy = new TElCMSSignaturePolicy();
			FSigningCertificate = new TElCMSSigningCertificate();
			FContentHints = new TElCMSContentHints();
			FContentIdentifier = SBUtils.__Global.EmptyArray();
			FContentReference = new TElCMSContentReference();
			FCommitmentTypeIndication = new TElCMSCommitmentTypeIndication();
			FSignerLocation = new TElCMSSignerLocation();
			FCertificateRefs = new TElCMSCertificateRefs();
			FCertificateValues = new SBCustomCertStorage.TElMemoryCertStorage();
			FRevocationRefs = new TElCMSRevocationRefs();
			FCountersignatures = new ArrayList();
			FTimestamps = new ArrayList();
			FContentTimestamps = new ArrayList();
			FValidationTimestamps = new ArrayList();
			FCustomSignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FCustomUnsignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FRevocationValues = new TElCMSRevocationValues();
			FSignerAttributes = new TElCMSSignerAttributes();
			FSignaturePolicyStore = new TElCMSSignaturePolicyStore();

			// init message digest
			FMessageDigest = SBUtils.__Global.EmptyArray();

			FUsePSS = false;
			FUseCachedDigests = false;
			FAuthenticodeMode = false;
			FLiberalMode = true;
			FPreserveUnsignedAttributes = false;
			FFingerprintAlgorithm = 28929;
			FMimeType = "";
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;

			FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;

			// init signing options
			FSigningOptions = 1079;
			FSigningOptions |= 256;

			// The public key algorithm comes from the copied signer's DigestEncryptionAlgorithm,
			// not from a fixed value.
			FPublicKeyAlgorithm = SBConstants.__Global.GetPKAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm);

			FValCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
			FValCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			FValOCSPs = new ArrayList();

			FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
			FValLastReason = 0;

			AdjustSignerInfo();
		}

		/// <summary>
		///  Creates and initializes an instance of TElCMSSignature based on the provided signature data.
		///  Use this constructor for loading signatures from signed messages (TElCMSSignature(Data)) or
		///  for countersignature processing (TElCMSSignature((TElSignerInfo)Parent, Data)).
		///  </summary>
		/// <summary>
		///  Subject is the parent object, which can be either SignedCMSMessage, CMSSignature or nothing, if
		///  the signature is not in any container.
		/// </summary>
		public TElCMSSignature(object Subject, byte[] Data)
		{
			FSigningTime = DateTime.FromOADate(0);
			FContentType = SBUtils.__Global.EmptyArray();
			FSignaturePolicy = new TElCMSSignaturePolicy();
			FSigningCertificate = new TElCMSSigningCertificate();
			FContentHints = new TElCMSContentHints();
			FContentIdentifier = SBUtils.__Global.EmptyArray();
			FContentReference = new TElCMSContentReference();
			FCommitmentTypeIndication = new TElCMSCommitmentTypeIndication();
			FSignerLocation = new TElCMSSignerLocation();
			FCertificateRefs = new TElCMSCertificateRefs();
			FCertificateValues = new SBCustomCertStorage.TElMemoryCertStorage();
			FRevocationRefs = new TElCMSRevocationRefs();
			FCountersignatures = new ArrayList();
			FTimestamps = new ArrayList();
			FContentTimestamps = new ArrayList();
			FValidationTimestamps = new ArrayList();
			FCustomSignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FCustomUnsignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FRevocationValues = new TElCMSRevocationValues();
			FSignerAttributes = new TElCMSSignerAttributes();
			FSignaturePolicyStore = new TElCMSSignaturePolicyStore();
			FMessageDigest = SBUtils.__Global.EmptyArray();
			FMimeType = "";
			FUsePSS = false;
			FUseCachedDigests = false;
			FAuthenticodeMode = false;
			FLiberalMode = true;
			FPreserveUnsignedAttributes = false;
			FPKCS7Signer = null;
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;

			FFingerprintAlgorithm = 28929;

			FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;

			FSigningOptions = 1079;
			FSigningOptions |= 256;

			bool Res = false;
			var PTSL = -1;

			var AS = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Data must hold exactly one top-level element and it must be a SEQUENCE (tag 48);
				// only then is a signer created and ProcessSignerInfo run, with 0 meaning success.
				if (AS.LoadFromBuffer(Data))
					if (AS.Count ==  1 && AS.GetField(0).CheckType(48, true))
					{
						FPKCS7Signer = new SBPKCS7.TElPKCS7Signer();
						PTSL = SBPKCS7.__Global.ProcessSignerInfo(AS.GetField(0), FPKCS7Signer);
						if (PTSL == 0)
							Res = true;
					}
			}
			finally
			{
				object Obj = AS;
				SBUtils.__Global.FreeAndNil(ref Obj);
				AS = (SBASN1Tree.TElASN1ConstrainedTag) Obj;
			}

			if (! Res)
			{
				object Obj = FPKCS7Signer;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FPKCS7Signer = (SBPKCS7.TElPKCS7Signer) Obj;
				int R;
				// PTSL still -1 means the bytes failed to parse or had the wrong shape (error
				// 9226); any other value is ProcessSignerInfo's non-zero result (error 9227),
				// passed on in the exception.
				if (PTSL == -1)
					R = 9226;
				else
					R = 9227;
				throw new EElCMSError(R, PTSL, "Invalid countersignature");
			}

			FDestroyPKCS7Signer = true;
			FState = TSBCMSSignatureState.cssSigned;
			FSubject = Subject;
			FPublicKeyAlgorithm = SBConstants.__Global.GetPKAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm);

			FValCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
			FValCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			FValOCSPs = new ArrayList();

			FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
			FValLastReason = 0;

			AdjustSignerInfo();
		}

		/// <summary>
		/// Frees every owned helper and collection. The signer is freed only when
		/// FDestroyPKCS7Signer is set; FSubject and the internal storages are just dropped, as this
		/// object does not own them.
		/// </summary>
		public override void Destroy()
		{
			object o;
			if (FDestroyPKCS7Signer)
			{
				o = FPKCS7Signer;
				SBUtils.__Global.FreeAndNil(ref o);
				FPKCS7Signer = (SBPKCS7.TElPKCS7Signer) o;
			}

			o = FSignaturePolicy;
			SBUtils.__Global.FreeAndNil(ref o);
			FSignaturePolicy = (TElCMSSignaturePolicy) o;
			o = FSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref o);
			FSigningCertificate = (TElCMSSigningCertificate) o;
			o = FCustomSignedAttributes;
			SBUtils.__Global.FreeAndNil(ref o);
			FCustomSignedAttributes = (SBPKCS7Utils.TElPKCS7Attributes) o;
			o = FCustomUnsignedAttributes;
			SBUtils.__Global.FreeAndNil(ref o);
			FCustomUnsignedAttributes = (SBPKCS7Utils.TElPKCS7Attributes) o;
			o = FContentHints;
			SBUtils.__Global.FreeAndNil(ref o);
			FContentHints = (TElCMSContentHints) o;
			o = FContentReference;
			SBUtils.__Global.FreeAndNil(ref o);
			FContentReference = (TElCMSContentReference) o;
			o = FCommitmentTypeIndication;
			SBUtils.__Global.FreeAndNil(ref o);
			FCommitmentTypeIndication = (TElCMSCommitmentTypeIndication) o;
			o = FSignerLocation;
			SBUtils.__Global.FreeAndNil(ref o);
			FSignerLocation = (TElCMSSignerLocation) o;
			o = FCertificateRefs;
			SBUtils.__Global.FreeAndNil(ref o);
			FCertificateRefs = (TElCMSCertificateRefs) o;
			o = FCertificateValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FCertificateValues = (SBCustomCertStorage.TElCustomCertStorage) o;
			o = FRevocationRefs;
			SBUtils.__Global.FreeAndNil(ref o);
			FRevocationRefs = (TElCMSRevocationRefs) o;
			o = FRevocationValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FRevocationValues = (TElCMSRevocationValues) o;
			o = FSignerAttributes;
			SBUtils.__Global.FreeAndNil(ref o);
			FSignerAttributes = (TElCMSSignerAttributes) o;
			o = FSignaturePolicyStore;
			SBUtils.__Global.FreeAndNil(ref o);
			FSignaturePolicyStore = (TElCMSSignaturePolicyStore) o;
			// The lists are emptied of their items through the Clear helpers before the list
			// objects are freed.
			ClearTimestamps();
			ClearValidationTimestamps();
			ClearCountersignatures();
			o = FTimestamps;
			SBUtils.__Global.FreeAndNil(ref o);
			FTimestamps = (ArrayList) o;
			o = FContentTimestamps;
			SBUtils.__Global.FreeAndNil(ref o);
			FContentTimestamps = (ArrayList) o;
			o = FCountersignatures;
			SBUtils.__Global.FreeAndNil(ref o);
			FCountersignatures = (ArrayList) o;
			o = FValidationTimestamps;
			SBUtils.__Global.FreeAndNil(ref o);
			FValidationTimestamps = (ArrayList) o;

			o = FValCertificates;
			SBUtils.__Global.FreeAndNil(ref o);
			FValCertificates = (SBCustomCertStorage.TElCustomCertStorage) o;
			o = FValCRLs;
			SBUtils.__Global.FreeAndNil(ref o);
			FValCRLs = (SBCRLStorage.TElMemoryCRLStorage) o;
			o = FValOCSPs;
			SBUtils.__Global.FreeAndNil(ref o);
			FValOCSPs = (ArrayList) o;

			SBUtils.__Global.ReleaseArrays(ref FContentType, ref FContentIdentifier, ref FMessageDigest);

			FPKCS7Signer = null;
			FSubject = null;
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Copies the signer and scalar settings from Source. Countersignatures, timestamps, custom
		/// attributes and validation stores are emptied, not copied, and FSubject stays as it was.
		/// FPKCS7Signer must be non-null, which every constructor ensures.
		/// </summary>
		public void Assign(TElCMSSignature Source)
		{
			// Assign copies into the existing signer, so this object keeps its own signer instance
			// and no object is shared with Source.
			FPKCS7Signer.Assign(Source.FPKCS7Signer);
			FDestroyPKCS7Signer = Source.FDestroyPKCS7Signer;
			FState = Source.FState;
			FPublicKeyAlgorithm = Source.FPublicKeyAlgorithm;
			FSigningTime = Source.FSigningTime;
			FContentType = SBUtils.__Global.CloneArray(Source.FContentType);
			ClearCountersignatures();
			ClearTimestamps();
			ClearContentTimestamps();
			ClearValidationTimestamps();
			FCustomSignedAttributes.Count = 0;
			FCustomUnsignedAttributes.Count = 0;
			FMessageDigest = SBUtils.__Global.CloneArray(Source.FMessageDigest);
			FUsePSS = Source.FUsePSS;
			FUseCachedDigests = Source.FUseCachedDigests;
			FAuthenticodeMode = Source.FAuthenticodeMode;
			FLiberalMode = Source.FLiberalMode;
			FPreserveUnsignedAttributes = Source.FPreserveUnsignedAttributes;
			FFingerprintAlgorithm = Source.FFingerprintAlgorithm;
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;

			FLastValidationResult = Source.FLastValidationResult;
			FSigningOptions = Source.FSigningOptions;

			FValCertificates.Clear();
			FValCRLs.Clear();
			FValOCSPs.Clear();

			FValLastValidity = Source.FValLastValidity;
			FValLastReason = Source.FValLastReason;

			FMimeType = Source.FMimeType;

			AdjustSignerInfo();
		}

		/// <summary>
		///  Creates a countersignature for the current signature and returns the index of the countersignature.
		///  The function also adds the countersogntaure to the Countersignatures collection.
		/// </summary>
		public int AddCountersignature()
		{
			var Cs = new TElCMSSignature(this);
			// Bit 4 (InsertContentType) is cleared, so a countersignature built from these options
			// does not get a content type attribute.
			Cs.SigningOptions &= ~4;
			return FCountersignatures.Add(Cs);
		}

		/// <summary>
		///  Creates a countersignature with the provided signature data and returns the index of it.
		///  The function also adds the countersig to the FCountersignatures collection.
		/// </summary>
		public int AddCountersignature(byte[] Signature)
		{
			var Cs = new TElCMSSignature(this, Signature);
			return FCountersignatures.Add(Cs);
		}

		/// <summary>
		///  Adds a timestamp to the current signature, using its contents and the provided TSP client.
		///  Returns its index.
		/// </summary>
		public int AddTimestamp(TElCustomTSPClient TSPClient)
		{
			var Result = -1;

			if (SBUtils.__Global.GetTimeLen() != 1u)
				__Global.TickCounter();

			if (State != TSBCMSSignatureState.cssSigned)
				throw new EElCMSError(9251, "No signed data found");

			SBHashFunction.TElHashFunction Hsh;
			byte[] HV = null;
			byte[] HR = null;
			byte[] ReceivedTimestamp = null;
			try
			{

				Hsh = new SBHashFunction.TElHashFunction(TSPClient.HashAlgorithm);
				try
				{
					// The hash covers EncryptedDigest, the signature value, so the timestamp binds
					// this signature and not the signed content.
					HV = SBUtils.__Global.CloneArray(FPKCS7Signer.EncryptedDigest);
					Hsh.Update(HV, 0,  SBUtils.__Global.ArrayLength(HV));
					HR = Hsh.Finish();
				}
				finally
				{
					object Obj = Hsh;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Hsh = (SBHashFunction.TElHashFunction) Obj;
				}

				int Status;
				int FailureInfo;
				int TimestampingResult = TSPClient.Timestamp(HR, out Status, out FailureInfo, out ReceivedTimestamp);

				if (TimestampingResult != 0)
					throw new EElCMSError(9265, TimestampingResult, "Failed to timestamp signature (error {0})", TimestampingResult);

				// Now parse received timestamp and store it.
				// Add received timestamp to the FTimestamps array.
				if (SBUtils.__Global.ArrayLength(ReceivedTimestamp) > 0)
				{
					var Timestamp = new TElCMSTimestamp(this, ReceivedTimestamp);
					Result = FTimestamps.Add(Timestamp);
				}

			}
			finally
			{
				// The temporary arrays are released whether timestamping succeeded or threw.
				SBUtils.__Global.ReleaseArray(ref HV);
				SBUtils.__Global.ReleaseArray(ref HR);
				SBUtils.__Global.ReleaseArray(ref ReceivedTimestamp);
			}

			return Result;
		}

		/// <summary>
		///  Adds a timestamp to the current signature and returns its index.
		/// </summary>
		public int AddTimestamp(byte[] Timestamp)
		{
			var Ts = new TElCMSTimestamp(this, Timestamp);
			return FTimestamps.Add(Ts);
		}
	}
}
