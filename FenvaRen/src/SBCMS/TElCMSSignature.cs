/*
 * Turns the raw attribute lists of the wrapped PKCS#7 signer into typed CMS signature properties.
 * AdjustSignerInfo first clears the state it derives, then walks the unauthenticated (unsigned)
 * attributes and then the authenticated (signed) attributes of FPKCS7Signer. It matches each
 * attribute's OID against known identifiers and parses the values into countersignatures,
 * timestamps, reference and value objects, or simple fields. An attribute whose OID is unknown, or
 * whose parsing sets no done flag, is copied as-is into a custom attribute list. Parse exceptions
 * go to DefaultExceptionHandler, which decides whether to rethrow or skip the value.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using SBUtils;
using SBASN1Tree;
using SBX509;
using SBPKCS7;
using SBPKICommon;
using static SBUtils.__Global;
using static SBASN1Tree.__Global;
using static SBConstants.__Global;
using static SBStrUtils.__Global;

namespace SBCMS
{
	/// <summary>
	/// Represents a single CMS signature.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElCMSSignature : TSBDisposableBase
	{
	/// <summary>
	/// Source signer whose UnauthenticatedAttributes and AuthenticatedAttributes lists
	/// AdjustSignerInfo reads; it must be assigned before that method runs.
	/// </summary>
	protected internal TElPKCS7Signer FPKCS7Signer;
	protected internal bool FDestroyPKCS7Signer;
	/// <summary>
	/// Filled by AdjustSignerInfo with one nested TElCMSSignature per countersignature value found
	/// in the unsigned attributes.
	/// </summary>
	protected internal ArrayList FCountersignatures;
	protected internal ArrayList FTimestamps;
	protected internal ArrayList FContentTimestamps;
	/// <summary>
	/// Holds every unsigned-attribute timestamp of the ESC, certs-and-CRLs and archive kinds; they
	/// are told apart by each item's FTimestampType.
	/// </summary>
	protected internal ArrayList FValidationTimestamps;
	/// <summary>
	/// Receives copies of signed attributes that AdjustSignerInfo does not map to a typed property.
	/// </summary>
	protected internal SBPKCS7Utils.TElPKCS7Attributes FCustomSignedAttributes;
	/// <summary>
	/// Receives copies of unsigned attributes that AdjustSignerInfo does not map to a typed
	/// property.
	/// </summary>
	protected internal SBPKCS7Utils.TElPKCS7Attributes FCustomUnsignedAttributes;
	protected internal Object FSubject;
	protected internal TSBCMSSignatureState FState;
	protected internal int FPublicKeyAlgorithm;
	protected internal int FSigningOptions;
	protected internal byte[] FContentType;
	protected internal string FMimeType;
	protected internal DateTime FSigningTime;
	protected internal TElCMSSignaturePolicy FSignaturePolicy;
	protected internal TElCMSSigningCertificate FSigningCertificate;
	protected internal TElCMSContentHints FContentHints;
	protected internal byte[] FContentIdentifier;
	protected internal TElCMSContentReference FContentReference;
	protected internal TElCMSCommitmentTypeIndication FCommitmentTypeIndication;
	protected internal TElCMSSignerLocation FSignerLocation;
	protected internal TElCMSCertificateRefs FCertificateRefs;
	protected internal SBCustomCertStorage.TElCustomCertStorage FCertificateValues;
	protected internal TElCMSRevocationRefs FRevocationRefs;
	protected internal TElCMSRevocationValues FRevocationValues;
	protected internal byte[] FMessageDigest;
	protected internal  TElCMSSignerAttributes FSignerAttributes;
	protected internal TElCMSSignaturePolicyStore FSignaturePolicyStore;
	protected internal TSBCMSBeforeSignEvent FOnBeforeSign;
	protected internal TSBCMSBeforeVerifyEvent FOnBeforeVerify;
	protected internal SBCMSUtils.TSBCMSCertificateNeededEvent FOnCertificateNeeded;
	protected internal TSBCMSCertificateTrustedEvent FOnIsCertificateTrusted;
	protected internal TSBProgressEvent FOnProgress;
	protected internal TSBCMSCRLNeededEvent FOnCRLNeeded;
	protected internal TSBCMSOCSPResponseNeededEvent FOnOCSPResponseNeeded;
	protected internal TSBCMSItemValidatedEvent FOnItemValidated;
	protected internal bool FUsePSS;
	protected internal bool FUseCachedDigests;
	protected internal int FFingerprintAlgorithm;
	protected internal TSBCMSAdvancedSignatureValidity FLastValidationResult;
	protected internal SBCustomCertStorage.TElCustomCertStorage FInternalCertStorage;
	protected internal SBCustomCertStorage.TElCustomCertStorage FInternalTrustedCertStorage;
	protected internal bool FAuthenticodeMode;
	protected internal bool FLiberalMode;
	/// <summary>
	/// Set to true by AdjustSignerInfo when an archive timestamp of the second or third kind is
	/// parsed.
	/// </summary>
	protected internal bool FPreserveUnsignedAttributes;
	protected internal SBCustomCertStorage.TElCustomCertStorage FValCertificates;
	protected internal SBCRLStorage.TElMemoryCRLStorage FValCRLs;
	protected internal ArrayList FValOCSPs;
	protected internal TSBCertificateValidity FValLastValidity;
	protected internal int FValLastReason;
	/// <summary>
	/// Rebuilds the typed properties from FPKCS7Signer's attributes; unrecognized attributes are
	/// appended to the custom lists, one entry per attribute with all of its values.
	/// </summary>
	protected internal void AdjustSignerInfo()
	{
		byte[] ms = null;
		int tp = 0;
		// Derived collections are emptied before parsing so that they reflect only the signer's
		// current unsigned attributes.
		ClearCountersignatures();
		ClearTimestamps();
		FCertificateRefs.Clear();
		FCertificateValues.Clear();
		FSignaturePolicyStore.Clear();
		FSignaturePolicyStore.Included = false;
		ClearValidationTimestamps();
		int i = FPKCS7Signer.UnauthenticatedAttributes.Count;
		for (i = 0; i <= (int) FPKCS7Signer.UnauthenticatedAttributes.Count - 1;i++)
		{
			bool done = false;
			// A countersignature attribute can carry several values; each one becomes a child
			// signature built with this object as its parent.
			if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_COUNTER_SIGNATURE))
			{
				for (int j = 0; j <= (int) FPKCS7Signer.UnauthenticatedAttributes.get_Values(i).Count - 1; j++)
				{
					// Each value is handled through CloneArray and released with ReleaseArray
					// after the attempt, whether the parse succeeded or not.
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[j]);
					try
					{
						TElCMSSignature cs = new TElCMSSignature(this, ms);
						FCountersignatures.Add(cs);
						done = true;
					}
					catch (Exception E)
					{
						// When the handler returns false the bad value is skipped and the loop
						// moves on; done is set only by values that parsed, so the attribute
						// counts as recognized if at least one value loaded.
						if (DefaultExceptionHandler(E))
							throw;
					}
					ReleaseArray(ref ms);
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_TIMESTAMP_TOKEN))
			{
				for (int j = 0; j <= (int) FPKCS7Signer.UnauthenticatedAttributes.get_Values(i).Count - 1; j++)
				{
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[j]);
					try
					{
						TElCMSTimestamp tmsp = new TElCMSTimestamp(this, ms);
						FTimestamps.Add(tmsp);
						done = true;
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E))
							throw;
					}
					ReleaseArray(ref ms);
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_CERTIFICATE_REFS))
			{
				// Only the first value of the certificate-references attribute is read; any
				// further values are ignored.
				try
				{
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[0]);
					try
					{
						FCertificateRefs.SetValue(ms);
						FCertificateRefs.Included = true;
						done = true;
					}
					finally
					{
            ReleaseArray(ref ms);
					}
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_CERTIFICATE_VALUES))
			{
				try
				{
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[0]);
					// The value is expected to hold exactly one element, a constructed SEQUENCE
					// (ASN.1 tag 48) whose items are encoded certificates; any other shape adds no
					// certificates.
					TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						if (tag.LoadFromBuffer(ms))
						{
							if ((tag.Count == 1) && tag.GetField(0).CheckType(48, true))
							{
								TElASN1ConstrainedTag seqTag = (TElASN1ConstrainedTag)tag.GetField(0);
								for (int j = 0; j <= (int) seqTag.Count - 1; j++)
								{
									// ms is reused as the output buffer for each item: tp is reset
									// to 0 before encoding, and SetLength trims the buffer to tp
									// so LoadFromBuffer sees only that item's bytes.
									tp = 0;
									seqTag.GetField(j).SaveToBuffer(ref ms, ref tp);
									SetLength(ref ms, tp);
									seqTag.GetField(j).SaveToBuffer(ref ms, ref tp);
									SetLength(ref ms, tp);
									TElX509Certificate cert = new TElX509Certificate(null);
									try
									{
										cert.LoadFromBuffer(ms);
										// A certificate that fails to load is passed to the
										// handler and, if not rethrown, skipped; the remaining
										// items are still processed.
										FCertificateValues.Add(cert, true);
									}
									catch (Exception E)
									{
										if (DefaultExceptionHandler(E))
											throw;
									}
									finally
									{
										// The local certificate object is always freed here, after
										// FCertificateValues.Add has been called for it.
										Object temp = cert;
				            FreeAndNil(ref temp);
										cert = (TElX509Certificate)temp;
									}
								}
							}
						}
					}
					finally
					{
						Object temp = tag;
		        FreeAndNil(ref temp);
						tag = (TElASN1ConstrainedTag)temp;
						ReleaseArray(ref ms);
					}
					// done is set once the buffer has been processed without an exception, even if
					// it did not have the expected SEQUENCE shape, so such a value is not copied
					// to the custom list.
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_REVOCATION_REFS))
			{
				try
				{
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[0]);
					try
					{
						FRevocationRefs.SetValue(ms);
						FRevocationRefs.Included = true;
						done = true;
					}
					finally
					{
            ReleaseArray(ref ms);
					}
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_REVOCATION_VALUES))
			{
				try
				{
					// Like certificate references, only the first value is used.
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[0]);
					FRevocationValues.SetValue(ms);
					FRevocationValues.Included = true;
					done = true;
					ReleaseArray(ref ms);
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_ESCTIMESTAMP))
			{
				for (int j = 0; j <= (int) FPKCS7Signer.UnauthenticatedAttributes.get_Values(i).Count - 1; j++)
				{
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[j]);
					try
					{
						TElCMSTimestamp tmsp = new TElCMSTimestamp(this, ms);
						// Each value of this attribute becomes a timestamp tagged cvtESC and is
						// stored with the other validation timestamps.
						tmsp.FTimestampType = TSBCMSTimestampType.cvtESC;
						FValidationTimestamps.Add(tmsp);
						done = true;
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E))
							throw;
					}
					ReleaseArray(ref ms);
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_CERTCRLTIMESTAMP))
			{
				for (int j = 0; j <= (int) FPKCS7Signer.UnauthenticatedAttributes.get_Values(i).Count - 1; j++)
				{
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[j]);
					try
					{
						TElCMSTimestamp tmsp = new TElCMSTimestamp(this, ms);
						// Values of this attribute are tagged cvtCertsAndCRLs.
						tmsp.FTimestampType = TSBCMSTimestampType.cvtCertsAndCRLs;
						FValidationTimestamps.Add(tmsp);
						done = true;
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E))
							throw;
					}
					ReleaseArray(ref ms);
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_ARCHIVETIMESTAMP))
			{
				for (int j = 0; j <= (int) FPKCS7Signer.UnauthenticatedAttributes.get_Values(i).Count - 1; j++)
				{
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[j]);
					try
					{
						TElCMSTimestamp tmsp = new TElCMSTimestamp(this, ms);
						// Values of this attribute are tagged cvtArchive.
						tmsp.FTimestampType = TSBCMSTimestampType.cvtArchive;
						FValidationTimestamps.Add(tmsp);
						done = true;
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E))
							throw;
					}
					ReleaseArray(ref ms);
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_ARCHIVETIMESTAMP2))
			{
				for (int j = 0; j <= (int) FPKCS7Signer.UnauthenticatedAttributes.get_Values(i).Count - 1; j++)
				{
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[j]);
					try
					{
						TElCMSTimestamp tmsp = new TElCMSTimestamp(this, ms);
						// Values of this attribute are tagged cvtArchive2.
						tmsp.FTimestampType = TSBCMSTimestampType.cvtArchive2;
						FValidationTimestamps.Add(tmsp);
						done = true;
						// force saving unsigned attributes to keep revocation data
						FPreserveUnsignedAttributes = true;
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E))
							throw;
					}
					ReleaseArray(ref ms);
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_ARCHIVETIMESTAMP3))
			{
				for (int j = 0; j <= (int) FPKCS7Signer.UnauthenticatedAttributes.get_Values(i).Count - 1; j++)
				{
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[j]);
					try
					{
						TElCMSTimestamp tmsp = new TElCMSTimestamp(this, ms);
						// Values of this attribute are tagged cvtArchive3.
						tmsp.FTimestampType = TSBCMSTimestampType.cvtArchive3;
						FValidationTimestamps.Add(tmsp);
						done = true;
						// force saving unsigned attributes to keep revocation data
						FPreserveUnsignedAttributes = true;
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E))
							throw;
					}
					ReleaseArray(ref ms);
				}
			}
			else if (CompareContent(FPKCS7Signer.UnauthenticatedAttributes[i], SB_OID_SIGNATURE_POLICY_STORE))
			{
				try
				{
					// Only the first value is read; Included marks the policy store as present
					// after a successful SetValue.
					ms = CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[0]);
					try
					{
						FSignaturePolicyStore.SetValue(ms);
						FSignaturePolicyStore.Included = true;
						done = true;
					}
					finally
					{
            ReleaseArray(ref ms);
					}
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}

			// Reached for unknown OIDs and for known ones whose parsing did not set done, so the
			// raw attribute is kept.
			if (!done)
			{
				// Grows the list by one slot and fills the last index; for example, Count 2
				// becomes 3 and the attribute goes to index 2, with its values list cleared and
				// then refilled with a copy of each value.
				FCustomUnsignedAttributes.Count = FCustomUnsignedAttributes.Count + 1;
				tp = (int)FCustomUnsignedAttributes.Count - 1;
				FCustomUnsignedAttributes[tp] = CloneArray(FPKCS7Signer.UnauthenticatedAttributes[i]);
				FCustomUnsignedAttributes.get_Values(tp).Clear();
				for (int j = 0; j <= (int) FPKCS7Signer.UnauthenticatedAttributes.get_Values(i).Count - 1; j++)
					FCustomUnsignedAttributes.get_Values(tp).Add(CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(i)[j]));
			}
		}
		// Signed-attribute properties are reset before the second pass so that absent attributes
		// leave them empty or not included; the signing time falls back to FromOADate(0).
		FSigningCertificate.Clear();
		FSigningTime = DateTime.FromOADate(0);
		FContentType = EmptyArray();
		FContentHints.Included = false;
		FContentReference.Included = false;
		FSignaturePolicy.Included = false;
		FSignaturePolicy.Signed = false;
		FContentIdentifier = EmptyArray();
		FCommitmentTypeIndication.Clear();
		FSignerLocation.Clear();
		FSignerAttributes.Clear();
		FMessageDigest = EmptyArray();
        ClearContentTimestamps();
        // Second pass over the signed attributes, using the same OID dispatch and done-flag rule
        // as the unsigned pass.
        for (i = 0; i <= (int) FPKCS7Signer.AuthenticatedAttributes.Count - 1; i++)
		{
			bool done = false;
			if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_CONTENT_TYPE))
			{
				try
				{
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					// ASN1ReadSimpleValue returns the inner content and writes the ASN.1 tag to
					// tp; the content type is accepted only for tag 6, OBJECT IDENTIFIER.
					ms = SBASN1Tree.__Global.ASN1ReadSimpleValue(ms, ref tp);
					if (tp == 6)
					{
						FContentType = CloneArray(ms);
						done = true;
					}
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
				ReleaseArray(ref ms);
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_SIGNING_TIME))
			{
				try
				{
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					ms = SBASN1Tree.__Global.ASN1ReadSimpleValue(ms, ref tp);
					// Tag 23 is UTCTime and 24 is GeneralizedTime; with any other tag done is
					// still set, and FSigningTime keeps its reset value.
					if (tp == 23)
						FSigningTime = UTCTimeToDateTime(StringOfBytes(ms), false);
					else
					if (tp == 24)
						FSigningTime = GeneralizedTimeToDateTime(StringOfBytes(ms));
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
				ReleaseArray(ref ms);
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_SIGNING_CERTIFICATE))
			{
				try
				{
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					// The certificate type is set before SetValue, so the same object parses both
					// the ESS signing-certificate OID and its version 2 OID.
					FSigningCertificate.SigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificate;
					FSigningCertificate.SetValue(ms);
					FSigningCertificate.Included = true;
					FSigningCertificate.Signed = true;
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
					// Reached only when the handler swallows the error; Clear drops partly set
					// state, and because done stays false the raw attribute goes to the custom
					// list.
					FSigningCertificate.Clear();
				}
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_SIGNING_CERTIFICATEV2))
			{
				try
				{
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					FSigningCertificate.SigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificateV2;
					FSigningCertificate.SetValue(ms);
					FSigningCertificate.Included = true;
					FSigningCertificate.Signed = true;
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
					FSigningCertificate.Clear();
				}
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_CONTENT_HINTS))
			{
				try
				{
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					// Content hints are parsed from the first value and marked as included and
					// signed.
					FContentHints.SetValue(ms);
					FContentHints.Included = true;
					FContentHints.Signed = true;
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_MIME_TYPE))
			{
				try
				{
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					ms = SBASN1Tree.__Global.ASN1ReadSimpleValue(ms, ref tp);
					// Tag 12 is UTF8String; with any other tag done stays false and the attribute
					// is kept as a custom one.
					if (tp == 12)
					{
						FMimeType = UTF8ToStr(ms);
						done = true;
					}
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_CONTENT_IDENTIFIER))
			{
				// This branch has no exception handler of its own, so a parse error here leaves
				// AdjustSignerInfo. Tag 4, OCTET STRING, is required.
				ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
				ms = SBASN1Tree.__Global.ASN1ReadSimpleValue(ms, ref tp);
				if (tp == 4)
				{
					FContentIdentifier = CloneArray(ms);
					done = true;
				}
				ReleaseArray(ref ms);
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_CONTENT_REFERENCE))
			{
				try
				{
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					// Content reference, and the policy, location and signer-attribute branches
					// below, each read only their first value.
					FContentReference.SetValue(ms);
					FContentReference.Included = true;
					FContentReference.Signed = true;
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_SIGNATURE_POLICY))
			{
				try
				{
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					FSignaturePolicy.SetValue(ms);
					FSignaturePolicy.Included = true;
					FSignaturePolicy.Signed = true;
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_COMMITMENT_TYPE))
			{
				try
				{
					// The commitment-type indication takes the whole values list rather than the
					// first value alone.
					FCommitmentTypeIndication.SetValues(FPKCS7Signer.AuthenticatedAttributes.get_Values(i));
					FCommitmentTypeIndication.Included = true;
					FCommitmentTypeIndication.Signed = true;
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_SIGNER_LOCATION))
			{
				try
				{
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					FSignerLocation.SetValue(ms);
					FSignerLocation.Included = true;
					FSignerLocation.Signed = true;
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_SIGNER_ATTRIBUTES) ||
				CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_SIGNER_ATTRIBUTESV2))
			{
				try
				{
					// Version 2 is chosen when the V2 OID matched; otherwise this branch was
					// entered through the version 1 OID.
					if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_SIGNER_ATTRIBUTESV2))
						FSignerAttributes.Version = TSBCMSSignerAttributesVersion.saVersion2;
					else
						FSignerAttributes.Version = TSBCMSSignerAttributesVersion.saVersion1;
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					FSignerAttributes.SetValue(ms);
					FSignerAttributes.Included = true;
					FSignerAttributes.Signed = true;
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_CONTENT_TIMESTAMP))
			{
				// Each value becomes a timestamp tagged cvtContent; unlike the unsigned
				// timestamps, these values are passed on without a CloneArray call.
				for (int j = 0; j <= (int) FPKCS7Signer.AuthenticatedAttributes.get_Values(i).Count - 1; j++)
				{
					ms = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[j];
					try
					{
						TElCMSTimestamp tmsp = new TElCMSTimestamp(this, ms);
						tmsp.FTimestampType = TSBCMSTimestampType.cvtContent;
						FContentTimestamps.Add(tmsp);
						done = true;
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E))
							throw;
					}
				}
			}
			else if (CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SB_OID_MESSAGE_DIGEST))
			{
				try
				{
					// UnformatAttributeValue writes a tag to tp that is not checked here, so any
					// value that unformats without an exception is taken as the message digest.
					FMessageDigest = UnformatAttributeValue(FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0], out tp);
					done = true;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E))
						throw;
				}
			}

			// Same copy-out rule as in the unsigned pass, targeting FCustomSignedAttributes.
			if (!done)
			{
				FCustomSignedAttributes.Count = FCustomSignedAttributes.Count + 1;
				tp = (int)FCustomSignedAttributes.Count - 1;
				FCustomSignedAttributes[tp] = CloneArray(FPKCS7Signer.AuthenticatedAttributes[i]);
				FCustomSignedAttributes.get_Values(tp).Clear();
				for (int j = 0; j <= (int) FPKCS7Signer.AuthenticatedAttributes.get_Values(i).Count - 1; j++)
					FCustomSignedAttributes.get_Values(tp).Add(CloneArray(FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[j]));
			}
		}
	}
  }
}
