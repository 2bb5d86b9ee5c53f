namespace SBCMS
{

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public partial class TElCMSSignature : SBUtils.TSBDisposableBase
{
	/// <summary>
	/// Completes the asynchronous sign operation.
	/// </summary>
	/// <param name="AsyncState">The state of the asynchronous.</param>
	public void CompleteAsyncSign(SBDC.TElDCAsyncState AsyncState)
	{
		byte[] oid = null;
		byte[] val = null;
		byte[] keyAttr = null;
		byte[] AdditionalData = null;
		try
		{
			var pkcs1Sig = AsyncState.SubtypePresent("pkcs1sig");
			var pkcs7Sig = AsyncState.SubtypePresent("pkcs7sig");

			// Only the "standard" state type is accepted, compared case-insensitively, and it must
			// carry a pkcs1sig or pkcs7sig subtype; any other state is rejected before the
			// messages are examined.
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(AsyncState.StateType), SBStrUtils.__Global.LowerCase("standard")) != 0 || (!pkcs1Sig && !pkcs7Sig))
				throw new SBCMS.EElCMSError(131073, "Bad asynchronous state");

			SBDC.TElDCOperationResponseMessage successMsg = null;
			// The loop below runs from 0 to Count-1 as a do-while; stop is bumped by one so the
			// exit test "I == stop" fires after the last index. An empty message list skips the
			// loop and leaves successMsg null.
			var stop = AsyncState.Messages.Count - 1;
			var I = 0;
			if (I <= stop)
			{
				stop++;

				do
				{
					// The first response whose operation matches the requested subtype wins:
					// operation 1 for a PKCS#1 signature, operation 2 for a PKCS#7 one. An error
					// message met before any match aborts with its own text and code.
					if (AsyncState.Messages[I] is SBDC.TElDCOperationResponseMessage && ((pkcs1Sig && (int)(AsyncState.Messages[I] as SBDC.TElDCOperationResponseMessage).Operation == 1) || (pkcs7Sig && (int)(AsyncState.Messages[I] as SBDC.TElDCOperationResponseMessage).Operation == 2)))
					{
						successMsg = (AsyncState.Messages[I] as SBDC.TElDCOperationResponseMessage);
						break;
					}
					else if (AsyncState.Messages[I] is SBDC.TElDCErrorMessage)
						throw new SBCMS.EElCMSError(131075, (AsyncState.Messages[I] as SBDC.TElDCErrorMessage).ErrorMessage, (AsyncState.Messages[I] as SBDC.TElDCErrorMessage).Code);

						I++;
				}
				while (!(I == stop));
			}

			AdditionalData = SBDCDef.__Global.DefaultDCRequestFactory().ExtractAdditionalData(AsyncState);
			// A missing matching response or empty additional data are both treated as corrupt
			// state, so later steps can rely on both being present.
			if ((successMsg == null) || (AdditionalData == null || ((System.Array)AdditionalData).Length == 0))
				throw new SBCMS.EElCMSError(131074, "Bad asynchronous data");

			// The response must still reference the request it answers; a response detached from
			// its request is rejected.
			if ((successMsg.OriginalMessage == null) || !(successMsg.OriginalMessage is SBDC.TElDCOperationRequestMessage))
				throw new SBCMS.EElCMSError(131074, "Bad asynchronous data");

			// AdditionalData is passed both as input and as output, so after this call it holds
			// the decoded value rather than the raw bytes; oid receives the async identifier that
			// is checked against the stored attribute.
			DecodeAsyncData(AdditionalData, ref oid, ref AdditionalData);
			if (pkcs1Sig)
			{
				// keyAttrI stays -1 if no async-id attribute is found; keyAttr then stays null and
				// the check below throws before Remove is reached.
				var keyAttrI = -1;
				var result = 0;
				stop = FPKCS7Signer.UnauthenticatedAttributes.Count - 1;
				I = 0;
				if (I <= stop)
				{
					stop++;

					do
					{
						if (SBUtils.__Global.CompareContent(FPKCS7Signer.UnauthenticatedAttributes[I], __Global.SB_OID_ELDOS_PKI_CMS_ASYNCID))
						{
							// Only the first value of the async-id attribute is used, and it is
							// cloned so later edits to the attribute list do not alter it.
							keyAttr = SBUtils.__Global.CloneArray(FPKCS7Signer.UnauthenticatedAttributes.get_Values(I)[0]);
							keyAttrI = I;
							break;
						}
							I++;
					}
					while (!(I == stop));
				}

				keyAttr = SBASN1Tree.__Global.UnformatAttributeValue(keyAttr, out result);
				// The identifier stored in the signer when the request was made must equal the one
				// returned with the response; otherwise the response belongs to another signing
				// operation.
				if (keyAttr == null || ((System.Array)keyAttr).Length == 0 || !SBUtils.__Global.CompareContent(oid, keyAttr))
					throw new SBCMS.EElCMSError(131074, "Bad asynchronous data");

				// The async-id marker is removed from both the signer's unsigned attributes and
				// the custom list, so it does not end up in the finished signature or get written
				// back on the next save.
				FPKCS7Signer.UnauthenticatedAttributes.Remove(keyAttrI);
				stop = FCustomUnsignedAttributes.Count - 1;
				I = 0;
				if (I <= stop)
				{
					stop++;

					do
					{
						if (SBUtils.__Global.CompareContent(FCustomUnsignedAttributes[I], __Global.SB_OID_ELDOS_PKI_CMS_ASYNCID))
						{
							FCustomUnsignedAttributes.Remove(I);
							break;
						}
							I++;
					}
					while (!(I == stop));
				}

				// For a PKCS#1 result the remote service returns only the raw signature value,
				// which is placed into the existing signer structure.
				FPKCS7Signer.EncryptedDigest = successMsg.OperationResult;
				var CertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
				try
				{
					SBX509.TElX509Certificate SigningCert = null;
					var CACert = new SBX509.TElX509Certificate(null);
					try
					{
						stop = successMsg.KeysRDN.Count - 1;
						I = 0;
						if (I <= stop)
						{
							stop++;

							do
							{
								val = successMsg.KeysRDN[I];
								// Only the first signing-certificate entry is loaded. Without
								// option bit 16 the loop stops right after it, so no certificates
								// are collected and the message certificate list is left
								// unchanged.
								if (((SigningCert == null) && SBUtils.__Global.CompareContent(successMsg.KeysRDN.get_OIDs(I), SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE)))
								{
									SigningCert = new SBX509.TElX509Certificate(null);
									SigningCert.LoadFromBuffer(val);
									// Option bit 16 makes the returned signing certificate and the
									// CA certificates get added to the message.
									if ((SigningOptions & 16) == 16)
										CertStorage.Add(SigningCert, false);
									else
										break;
								}
								else if ((SigningOptions & 16) == 16 && SBUtils.__Global.CompareContent(successMsg.KeysRDN.get_OIDs(I), SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE))
								{
									// One CACert object is reused for every CA entry and reloaded
									// each time; this relies on CertStorage.Add with false keeping
									// its own copy rather than the object itself.
									CACert.LoadFromBuffer(val);
									CertStorage.Add(CACert, false);
								}

									I++;
							}
							while (!(I == stop));
						}

						if (SigningCert == null)
							throw new SBCMS.EElCMSError(9252, "No signing certificate available");

						// Issuer fields of the signer are taken from the returned signing
						// certificate, so the signature refers to the certificate actually used
						// remotely.
						AdjustIssuerFields(SigningCert);
						var MessageBase = GetMessage();
						stop = CertStorage.Count - 1;
						I = 0;
						if (I <= stop)
						{
							stop++;

							do
							{
								// A certificate already in the message is not added again, which
								// keeps the certificate set free of duplicates.
								if (MessageBase.Certificates.IndexOf(CertStorage[I]) < 0)
									MessageBase.Certificates.Add(CertStorage[I], false);

								I++;
							}
							while (!(I == stop));
						}
					}
					finally
					{
						// The temporary certificates are freed whether or not the steps above
						// throw; what stays in the message are the copies added earlier.
						object TempObj = CACert;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						CACert = (SBX509.TElX509Certificate)TempObj;
						if (SigningCert != null)
						{
							TempObj = SigningCert;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							SigningCert = (SBX509.TElX509Certificate)TempObj;
						}
					}
				}
				finally
				{
					object TempObj = CertStorage;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					CertStorage = (SBCustomCertStorage.TElMemoryCertStorage)TempObj;
				}
			}
			else if (pkcs7Sig)
			{
				var Msg = new SBPKCS7.TElPKCS7Message();
				try
				{
					// For a PKCS#7 result the whole signed message comes back from the remote side
					// and replaces the local base message.
					if (Msg.LoadFromBuffer(successMsg.OperationResult) != 0)
						throw new SBCMS.EElCMSError(131074, "Bad asynchronous data");

					// On success Msg is not freed here because the CMS message now uses it; it is
					// freed only when loading or switching throws.
					GetMessage().SwitchBaseMessage(Msg);
				}
				catch (Exception)
				{
					object TempObj = Msg;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Msg = (SBPKCS7.TElPKCS7Message)TempObj;
					throw;
				}
			}
		}
		finally
		{
			// Only the working arrays are released; AdditionalData is left as is because its
			// reference was replaced during decoding.
			SBUtils.__Global.ReleaseArrays(ref val, ref oid, ref keyAttr);
		}
	}

	/// <summary>
	/// Extracts the additional data from this state.
	/// </summary>
	/// <param name="State">The state.</param>
	/// <returns>The additional data.</returns>
	public static byte[] ExtractAdditionalDataFromAsyncState(SBDC.TElDCAsyncState State)
	{
		byte[] oid = null;
		byte[] val = null;
		// The stored data is wrapped together with an identifier; only the decoded value is
		// returned, and oid is dropped.
		byte[] AdditionalData = SBDCDef.__Global.DefaultDCRequestFactory().ExtractAdditionalData(State);
		DecodeAsyncData(AdditionalData, ref oid, ref val);
		// The value is cloned before val is released, so the caller gets an array that the release
		// call does not touch.
		AdditionalData = SBUtils.__Global.CloneArray(val);
		SBUtils.__Global.ReleaseArray(ref oid);
		SBUtils.__Global.ReleaseArray(ref val);
		return AdditionalData;
	}

	public void UpdateCMS()
	{
		// Runs the message's pre-save step so that changes made to this signature are written into
		// the underlying signed message.
		var msg = GetSignedCMSMessage();

		msg.BeforeSave();
	}

	/// <summary>
	/// Retrieves the content protected by the signature.
	/// </summary>
	public byte[] Content
	{
		get
		{
			return GetContent();
		}
	}

	/// <summary>
	/// Retrieves signer details.
	/// </summary>
	public SBPKCS7Utils.TElPKCS7Issuer Signer
	{
		get
		{
			return GetSigner();
		}
	}

	/// <summary>
	/// Specifies the algorithm to be used when calculating content digest, or retrieves this algorithm used to calculate content digest.
	/// </summary>
	public int DigestAlgorithm
	{
		get
		{
			return GetDigestAlgorithm();
		}

		set
		{
			SetDigestAlgorithm(value);
		}
	}

	/// <summary>
	/// Retrieves encrypted content digest.
	/// </summary>
	public byte[] EncryptedDigest
	{
		get
		{
			return GetEncryptedDigest();
		}
	}

	/// <summary>
	/// Specifies the algorithm to be used for signing, or retrieves this algorithm.
	/// </summary>
	public int PublicKeyAlgorithm
	{
		get
		{
			return FPublicKeyAlgorithm;
		}

		set
		{
			FPublicKeyAlgorithm = value;
		}
	}

	/// <summary>
	/// Specifies the algorithm to be usedwhen calculating fingerprints (SigningCertificate and CertID), <br />or retrieves this algorithm.
	/// </summary>
	public int FingerprintAlgorithm
	{
		get
		{
			return FFingerprintAlgorithm;
		}

		set
		{
			FFingerprintAlgorithm = value;
		}
	}

	/// <summary>
	/// Specifies the attributes that do not belong to standard, <br />or retrieves these attributes.
	/// </summary>
	public SBPKCS7Utils.TElPKCS7Attributes CustomSignedAttributes
	{
		get
		{
			return FCustomSignedAttributes;
		}
	}

	/// <summary>
	/// Specifies the unsigned attributes that do not belong to standard, <br />or retrieves these attributes.
	/// </summary>
	public SBPKCS7Utils.TElPKCS7Attributes CustomUnsignedAttributes
	{
		get
		{
			return FCustomUnsignedAttributes;
		}
	}

	/// <summary>
	/// Indicates whether signed attributes are present.
	/// </summary>
	public bool SignedAttributesPresent
	{
		get
		{
			return GetSignedAttributesPresent();
		}
	}

	/// <summary>
	/// Retrieves the algorithm used to calculate signature value.
	/// </summary>
	public int SignatureAlgorithm
	{
		get
		{
			return GetSignatureAlgorithm();
		}
	}

	/// <summary>
	/// Provides zero-based indexed access to TElCMSSignature objects representing countersignatures.
	/// </summary>
	[IndexerName("Countersignatures")]
	public TElCMSSignature this[int Index]
	{
		get
		{
			return GetCountersignature(Index);
		}
	}

	/// <summary>
	/// Provides zero-based indexed access to signature timestamps.
	/// </summary>
	public TElCMSTimestamp get_Timestamps(int Index)
	{
		return GetTimestamp(Index);
	}

	/// <summary>
	/// Provides zero-based indexed access to Content TimeStamp objects.
	/// </summary>
	public TElCMSTimestamp get_ContentTimestamps(int Index)
	{
		return GetContentTimestamp(Index);
	}

	/// <summary>
	/// Provides zero-based indexed access to signature-validation-data timestamps.
	/// </summary>
	public TElCMSTimestamp get_ValidationTimestamps(int Index)
	{
		return GetValidationTimestamp(Index);
	}

	/// <summary>
	/// Retrieves the number of countersignatures.
	/// </summary>
	public int CountersignatureCount
	{
		get
		{
			return GetCountersignatureCount();
		}
	}

	/// <summary>
	/// Retrieves the number of signature timestamps.
	/// </summary>
	public int TimestampCount
	{
		get
		{
			return GetTimestampCount();
		}
	}

	/// <summary>
	/// Retrieves the number of signature content timestamps.<br />
	/// Content timestamps are timestamps calculated over the message prior to signing.
	/// </summary>
	public int ContentTimestampCount
	{
		get
		{
			return GetContentTimestampCount();
		}
	}

	/// <summary>
	/// Retrieves the validity of the whole signature.
	/// </summary>
	public SBPKICommon.TSBCMSAdvancedSignatureValidity LastValidationResult
	{
		get
		{
			return FLastValidationResult;
		}
	}

	/// <summary>
	/// The last validity code that followed from certificate path validation. Read this property to check the validity of the signer certificate.
	/// </summary>
	public SBX509.TSBCertificateValidity LastValidatorValidity
	{
		get
		{
			return FValLastValidity;
		}
	}

	/// <summary>
	/// The last reason code that followed from certificate path validation.
	/// </summary>
	public int LastValidatorReason
	{
		get
		{
			return FValLastReason;
		}
	}

	/// <summary>
	/// Specifies the content type of the signed data, or retrieves the signed data content type.
	/// </summary>
	public byte[] ContentType
	{
		get
		{
			return FContentType;
		}

		set
		{
			SetContentType(value);
		}
	}

	/// <summary>
	/// Specifies the signingtime signed attribute, or retrieves its value.
	/// </summary>
	public System.DateTime SigningTime
	{
		get
		{
			return FSigningTime;
		}

		set
		{
			FSigningTime = value;
		}
	}

	/// <summary>
	/// Contains signature policy that was applied while computing signed or unsigned attributes.
	/// </summary>
	public TElCMSSignaturePolicy SignaturePolicy
	{
		get
		{
			return FSignaturePolicy;
		}
	}

	/// <summary>
	/// Contains the contenthints attribute (required for advanced signatures).
	/// </summary>
	public TElCMSContentHints ContentHints
	{
		get
		{
			return FContentHints;
		}
	}

	/// <summary>
	/// Specifies the content identifier.
	/// </summary>
	public byte[] ContentIdentifier
	{
		get
		{
			return FContentIdentifier;
		}

		set
		{
			SetContentIdentifier(value);
		}
	}

	/// <summary>
	/// Contains the contentreference (signed) attribute (required to provide advanced signatures).
	/// </summary>
	public TElCMSContentReference ContentReference
	{
		get
		{
			return FContentReference;
		}
	}

	/// <summary>
	/// Contains manually assigned commitmenttypeindication attribute.
	/// </summary>
	public TElCMSCommitmentTypeIndication CommitmentTypeIndication
	{
		get
		{
			return FCommitmentTypeIndication;
		}

		set
		{
			FCommitmentTypeIndication = value;
		}
	}

	/// <summary>
	/// Contains manually assigned signerlocation attribute.
	/// </summary>
	public TElCMSSignerLocation SignerLocation
	{
		get
		{
			return FSignerLocation;
		}
	}

	/// <summary>
	/// Contains manually assigned signingcertificate/ESSSigningCert attribute.
	/// </summary>
	public TElCMSSigningCertificate SigningCertificate
	{
		get
		{
			return FSigningCertificate;
		}
	}

	/// <summary>
	/// Retrieves the messagedigest attribute.
	/// </summary>
	public byte[] MessageDigest
	{
		get
		{
			return FMessageDigest;
		}
	}

	/// <summary>
	/// Specifies the mime type attribute.
	/// </summary>
	public string MimeType
	{
		get
		{
			return FMimeType;
		}

		set
		{
			FMimeType = value;
		}
	}

	/// <summary>
	/// Contains the CertificateRefs attribute.<br />This attribute is required for some profiles of advanced signatures.
	/// </summary>
	public TElCMSCertificateRefs CertificateRefs
	{
		get
		{
			return FCertificateRefs;
		}
	}

	/// <summary>
	/// Contains the CertificateValues attribute.<br />This attribute is required for some profiles of advanced signatures.
	/// </summary>
	public SBCustomCertStorage.TElCustomCertStorage CertificateValues
	{
		get
		{
			return FCertificateValues;
		}
	}

	/// <summary>
	/// Contains the RevocationRefs attribute.<br />This attribute is required for some profiles of advanced signatures.
	/// </summary>
	public TElCMSRevocationRefs RevocationRefs
	{
		get
		{
			return FRevocationRefs;
		}
	}

	/// <summary>
	/// Contains the RevocationValues attribute.
	/// </summary>
	public TElCMSRevocationValues RevocationValues
	{
		get
		{
			return FRevocationValues;
		}
	}

	/// <summary>
	/// Contains the signer attributes.
	/// </summary>
	public TElCMSSignerAttributes SignerAttributes
	{
		get
		{
			return FSignerAttributes;
		}
	}

	public TElCMSSignaturePolicyStore SignaturePolicyStore
	{
		get
		{
			return FSignaturePolicyStore;
		}
	}

	/// <summary>
	/// Retrieves the number of signature-validation-data timestamps.
	/// </summary>
	public int ValidationTimestampCount
	{
		get
		{
			return GetValidationTimestampCount();
		}
	}

	public TSBCMSSignatureState State
	{
		get
		{
			return FState;
		}
	}

	/// <summary>
	/// Specifies custom signing options, or retrieves the options used while signing.
	/// </summary>
	public int SigningOptions
	{
		get
		{
			return FSigningOptions;
		}

		set
		{
			FSigningOptions = value;
		}
	}

	/// <summary>
	/// Specifies whether to use the PSS signature padding.
	/// </summary>
	public bool UsePSS
	{
		get
		{
			return FUsePSS;
		}

		set
		{
			FUsePSS = value;
		}
	}

	/// <summary>
	/// Determines whether cached hashes should be used when checking digest hash values.
	/// </summary>
	public bool UseCachedDigests
	{
		get
		{
			return FUseCachedDigests;
		}

		set
		{
			FUseCachedDigests = value;
		}
	}

	/// <summary>
	/// Determines whether minor format errors should be tolerated.
	/// </summary>
	public bool LiberalMode
	{
		get
		{
			return FLiberalMode;
		}

		set
		{
			FLiberalMode = value;
		}
	}

	/// <summary>
	/// Determines whether to force Authenticode compliance.
	/// </summary>
	public bool AuthenticodeMode
	{
		get
		{
			return FAuthenticodeMode;
		}

		set
		{
			FAuthenticodeMode = value;
		}
	}

	/// <summary>
	/// This event is fired just before a signature is created.
	/// </summary>
	public event TSBCMSBeforeSignEvent OnBeforeSign
	{
		add
		{
			FOnBeforeSign = (TSBCMSBeforeSignEvent)System.Delegate.Combine(FOnBeforeSign, value);
		}

		remove
		{
			FOnBeforeSign = (TSBCMSBeforeSignEvent)System.Delegate.Remove(FOnBeforeSign, value);
		}
	}

	/// <summary>
	/// This event is fired just before verification is started.
	/// </summary>
	public event TSBCMSBeforeVerifyEvent OnBeforeVerify
	{
		add
		{
			FOnBeforeVerify = (TSBCMSBeforeVerifyEvent)System.Delegate.Combine(FOnBeforeVerify, value);
		}

		remove
		{
			FOnBeforeVerify = (TSBCMSBeforeVerifyEvent)System.Delegate.Remove(FOnBeforeVerify, value);
		}
	}

	/// <summary>
	/// This event is fired when a signer certificate is needed for this signature.
	/// </summary>
	public event SBCMSUtils.TSBCMSCertificateNeededEvent OnCertificateNeeded
	{
		add
		{
			FOnCertificateNeeded = (SBCMSUtils.TSBCMSCertificateNeededEvent)System.Delegate.Combine(FOnCertificateNeeded, value);
		}

		remove
		{
			FOnCertificateNeeded = (SBCMSUtils.TSBCMSCertificateNeededEvent)System.Delegate.Remove(FOnCertificateNeeded, value);
		}
	}

	/// <summary>
	/// This event is fired when the signer certificate needs to be checked for trust.
	/// </summary>
	public event TSBCMSCertificateTrustedEvent OnIsCertificateTrusted
	{
		add
		{
			FOnIsCertificateTrusted = (TSBCMSCertificateTrustedEvent)System.Delegate.Combine(FOnIsCertificateTrusted, value);
		}

		remove
		{
			FOnIsCertificateTrusted = (TSBCMSCertificateTrustedEvent)System.Delegate.Remove(FOnIsCertificateTrusted, value);
		}
	}

	/// <summary>
	/// This event is fired when the signature object wants to check the signer certificate revocation with a CRL.
	/// </summary>
	public event TSBCMSCRLNeededEvent OnCRLNeeded
	{
		add
		{
			FOnCRLNeeded = (TSBCMSCRLNeededEvent)System.Delegate.Combine(FOnCRLNeeded, value);
		}

		remove
		{
			FOnCRLNeeded = (TSBCMSCRLNeededEvent)System.Delegate.Remove(FOnCRLNeeded, value);
		}
	}

	/// <summary>
	/// This event is fired when the signature object wish to check the certificate revocation status with OCSP.
	/// </summary>
	public event TSBCMSOCSPResponseNeededEvent OnOCSPResponseNeeded
	{
		add
		{
			FOnOCSPResponseNeeded = (TSBCMSOCSPResponseNeededEvent)System.Delegate.Combine(FOnOCSPResponseNeeded, value);
		}

		remove
		{
			FOnOCSPResponseNeeded = (TSBCMSOCSPResponseNeededEvent)System.Delegate.Remove(FOnOCSPResponseNeeded, value);
		}
	}

	/// <summary>
	/// Arises when the signature is validated.
	/// </summary>
	public event TSBCMSItemValidatedEvent OnItemValidated
	{
		add
		{
			FOnItemValidated = (TSBCMSItemValidatedEvent)System.Delegate.Combine(FOnItemValidated, value);
		}

		remove
		{
			FOnItemValidated = (TSBCMSItemValidatedEvent)System.Delegate.Remove(FOnItemValidated, value);
		}
	}

	/// <summary>
	/// This event reports the progress of signing, verification or validation.
	/// </summary>
	public event SBUtils.TSBProgressEvent OnProgress
	{
		add
		{
			FOnProgress = (SBUtils.TSBProgressEvent)System.Delegate.Combine(FOnProgress, value);
		}

		remove
		{
			FOnProgress = (SBUtils.TSBProgressEvent)System.Delegate.Remove(FOnProgress, value);
		}
	}

	/// <summary>
	/// Feeds the encoded type and value of an attribute into the hash function.
	/// </summary>
	/// <param name="Attribute">The attribute to be hashed.</param>
	/// <param name="OID">The OID of the attribute, used when Attribute is not given.</param>
	/// <param name="Value">The raw value of the attribute, used when Attribute is not given.</param>
	/// <param name="DumpFName">The dump file name.</param>
	/// <param name="HashFunc">The hash function.</param>
	/// <param name="IncludeInBuggyHashCalculation">Determines whether or not to include the value in the buggy hash calculation.</param>
	/// <param name="Func">The hash function used when HashFunc is not given.</param>
	/// <param name="CalcBuggyValue">Determines whether or not to calculate buggy value.</param>
	/// <param name="BuggyFunc">The buggy hash function.</param>
	private void UpdateAttributeHash(TElCMSProperty Attribute, byte[] OID, byte[] Value, [Optional] [DefaultParameterValue("")] string DumpFName, [Optional] [DefaultParameterValue(null)] SBHashFunction.TElHashFunction HashFunc, [Optional] [DefaultParameterValue(true)] bool IncludeInBuggyHashCalculation, SBHashFunction.TElHashFunction Func, bool CalcBuggyValue, SBHashFunction.TElHashFunction BuggyFunc)
	{
		// Hashes the DER encoding of the attribute type as an OBJECT IDENTIFIER, then the values
		// as a SET, as two separate chunks rather than as one wrapped SEQUENCE.
		byte[] buffer = null;
		var attrTag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
		try
		{
			if (Attribute != null)
				attrTag.Content = Attribute.GetObjectID();
			else
				attrTag.Content = OID;
			attrTag.TagId = SBASN1.__Global.SB_ASN1_OBJECT_IDENTIFIER;
			var bufferLength = 0;
			// SaveToBuffer is called twice: the first call with an empty buffer only reports the
			// length needed, the second writes into the buffer sized to that length. Every encoder
			// call in this file follows the same pattern.
			attrTag.SaveToBuffer(ref buffer, ref bufferLength);
			SBUtils.__Global.SetLength(ref buffer, bufferLength);
			attrTag.SaveToBuffer(ref buffer, ref bufferLength);
			SBUtils.__Global.SetLength(ref buffer, bufferLength);
			// HashFunc takes precedence over Func whenever it is given; only one of them receives
			// each chunk.
			if (HashFunc != null)
				HashFunc.Update(buffer, 0, bufferLength);
			else
				Func.Update(buffer, 0, bufferLength);
			if (Attribute != null)
				attrTag.Content = Attribute.GetValue();
			else
				attrTag.Content = SBUtils.__Global.CloneArray(Value);
			attrTag.TagId = SBASN1.__Global.SB_ASN1_SET;
			bufferLength = 0;
			attrTag.SaveToBuffer(ref buffer, ref bufferLength);
			SBUtils.__Global.SetLength(ref buffer, bufferLength);
			attrTag.SaveToBuffer(ref buffer, ref bufferLength);
			SBUtils.__Global.SetLength(ref buffer, bufferLength);
			if (HashFunc != null)
				HashFunc.Update(buffer, 0, bufferLength);
			else
				Func.Update(buffer, 0, bufferLength);
			// The alternative digest takes the raw content of the SET tag (the attribute values
			// without a tag or length header), and only for attributes the caller marks as
			// included.
			if ((CalcBuggyValue == true) && IncludeInBuggyHashCalculation)
			{
				BuggyFunc.Update(attrTag.Content, 0, attrTag.Content != null ? ((System.Array)attrTag.Content).Length : 0);
			}
		}
		finally
		{
			object TempObj = attrTag;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			attrTag = (SBASN1Tree.TElASN1SimpleTag)TempObj;
			SBUtils.__Global.ReleaseArray(ref buffer);
		}
	}

	/// <summary>
	/// Feeds an encoded attribute sequence into the hash function.
	/// </summary>
	/// <param name="OID">The object identifier.</param>
	/// <param name="Value">The attribute value.</param>
	/// <param name="Func">The hash function.</param>
	private void UpdateAttributeSequenceHash(byte[] OID, byte[] Value, SBHashFunction.TElHashFunction Func)
	{
		byte[] buffer = null;
		// Unlike UpdateAttributeHash, this hashes the complete SEQUENCE { OID, SET } encoding,
		// header included.
		var seq = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
		try
		{
			seq.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
			SBASN1Tree.TElASN1SimpleTag fld = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(seq.GetField(seq.AddField(false)));
			fld.TagId = SBASN1.__Global.SB_ASN1_OBJECT_IDENTIFIER;
			fld.Content = OID;
			fld = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(seq.GetField(seq.AddField(false)));
			fld.TagId = SBASN1.__Global.SB_ASN1_SET;
			fld.Content = Value;
			var bufferLength = 0;
			seq.SaveToBuffer(ref buffer, ref bufferLength);
			SBUtils.__Global.SetLength(ref buffer, bufferLength);
			seq.SaveToBuffer(ref buffer, ref bufferLength);
			SBUtils.__Global.SetLength(ref buffer, bufferLength);
			Func.Update(buffer, 0, bufferLength);
		}
		finally
		{
			object TempObj = seq;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			seq = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
			SBUtils.__Global.ReleaseArray(ref buffer);
		}
	}

	/// <summary>
	/// Calculates the hash value using a specified hash algorithm.
	/// </summary>
	/// <param name="Buffer">The buffer.</param>
	/// <param name="StartIndex">The index to start calculation at.</param>
	/// <param name="Count">The number of bytes to calculate.</param>
	/// <param name="Alg">The hash algorithm to use.</param>
	/// <returns>The hash value.</returns>
	private byte[] CalculateHash(byte[] Buffer, int StartIndex, int Count, int Alg)
	{
		// A fresh hash object is used on every call, so earlier calls leave no state behind; it is
		// freed even if Update throws.
		var hf = new SBHashFunction.TElHashFunction(Alg, (SBCryptoProv.TElCustomCryptoProvider)null);
		try
		{
			hf.Update(Buffer, StartIndex, Count);
			return hf.Finish();
		}
		finally
		{
			hf.Free();
		}
	}

	/// <summary>
	/// Builds the encoded index of hashes over the certificates, revocation data and unsigned attributes.
	/// </summary>
	/// <param name="Msg">The signed CMS message.</param>
	/// <param name="Signer">The signer.</param>
	/// <param name="HashAlgorithm">The hash algorithm.</param>
	/// <param name="TmpAttrs">The temporary attributes.</param>
	/// <returns>The encoded hash index.</returns>
	private byte[] BuildValidationDataHashIndex(TElSignedCMSMessage Msg, SBPKCS7.TElPKCS7Signer Signer, int HashAlgorithm, ref SBPKCS7Utils.TElPKCS7Attributes TmpAttrs)
	{
		var self = this;
		byte[] hash = null;
		byte[] buffer = null;
		byte[] result = null;
		var EncValAttributes = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
		try
		{
			EncValAttributes.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
			SBASN1Tree.TElASN1ConstrainedTag HashAlg = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(EncValAttributes.GetField(EncValAttributes.AddField(true)));
			// The algorithm identifier is written with empty parameters; the final argument
			// decides how those empty parameters are encoded.
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(HashAlg, SBConstants.__Global.GetOIDByAlgorithm(HashAlgorithm), SBUtils.__Global.EmptyArray(), 0, true);
			SBASN1Tree.TElASN1ConstrainedTag CertTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(EncValAttributes.GetField(EncValAttributes.AddField(true)));
			CertTag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
			var l_ = Msg.Certificates.Count - 1;
			for (var i = 0; i <= l_; i++)
			{
				var bufferLength = 0;
				Msg.Certificates[i].SaveToBuffer(ref buffer, ref bufferLength);
				SBUtils.__Global.SetLength(ref buffer, bufferLength);
				Msg.Certificates[i].SaveToBuffer(ref buffer, ref bufferLength);
				SBUtils.__Global.SetLength(ref buffer, bufferLength);
				// Each certificate is hashed over its full encoding, and the buffer is released
				// straight away so it can be reused by the next item.
				hash = self.CalculateHash(buffer, 0, bufferLength, HashAlgorithm);
				SBUtils.__Global.ReleaseArray(ref buffer);
				SBASN1Tree.TElASN1SimpleTag fld = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(CertTag.GetField(CertTag.AddField(false)));
				fld.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
				fld.Content = hash;
				SBUtils.__Global.ReleaseArray(ref hash);
			}

			SBASN1Tree.TElASN1ConstrainedTag CRLTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(EncValAttributes.GetField(EncValAttributes.AddField(true)));
			CRLTag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
			l_ = Msg.CRLs.Count - 1;
			for (var i = 0; i <= l_; i++)
			{
				int bufferLength = 0;
				Msg.CRLs[i].SaveToBuffer(ref buffer, ref bufferLength);
				SBUtils.__Global.SetLength(ref buffer, bufferLength);
				Msg.CRLs[i].SaveToBuffer(ref buffer, ref bufferLength);
				SBUtils.__Global.SetLength(ref buffer, bufferLength);
				hash = self.CalculateHash(buffer, 0, bufferLength, HashAlgorithm);
				SBUtils.__Global.ReleaseArray(ref buffer);
				SBASN1Tree.TElASN1SimpleTag statusInfoCrlsrefOID = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(CRLTag.GetField(CRLTag.AddField(false)));
				statusInfoCrlsrefOID.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
				statusInfoCrlsrefOID.Content = hash;
				SBUtils.__Global.ReleaseArray(ref hash);
			}

			{
				var TmpSeq = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					// Each OCSP response is wrapped as a context-specific [1] item holding the
					// OCSP response OID followed by the response bytes, and that wrapper is what
					// gets hashed. The same TmpSeq is reused for every response, with only the
					// content replaced.
					TmpSeq.TagId = 0xA1;
					SBASN1Tree.TElASN1SimpleTag OCSPRefOID = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(TmpSeq.GetField(TmpSeq.AddField(false)));
					OCSPRefOID.TagId = SBASN1.__Global.SB_ASN1_OBJECT_IDENTIFIER;
					OCSPRefOID.Content = (byte[])SBOCSPCommon.__Global.SB_OID_OCSP_RESPONSE;
					SBASN1Tree.TElASN1SimpleTag OCSPRef = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(TmpSeq.GetField(TmpSeq.AddField(false)));
					// The response bytes are already full DER, so no extra header is written
					// around them.
					OCSPRef.WriteHeader = false;
					var l2_ = Msg.OCSPResponses.Count - 1;
					for (var i = 0; i <= l2_; i++)
					{
						var bufferLength = 0;
						Msg.OCSPResponses[i].Save(ref buffer, 0, ref bufferLength);
						SBUtils.__Global.SetLength(ref buffer, bufferLength);
						Msg.OCSPResponses[i].Save(ref buffer, 0, ref bufferLength);
						SBUtils.__Global.SetLength(ref buffer, bufferLength);
						OCSPRef.Content = buffer;
						SBUtils.__Global.ReleaseArray(ref buffer);
						bufferLength = 0;
						TmpSeq.SaveToBuffer(ref buffer, ref bufferLength);
						SBUtils.__Global.SetLength(ref buffer, bufferLength);
						TmpSeq.SaveToBuffer(ref buffer, ref bufferLength);
						SBUtils.__Global.SetLength(ref buffer, bufferLength);
						hash = self.CalculateHash(buffer, 0, bufferLength, HashAlgorithm);
						SBUtils.__Global.ReleaseArray(ref buffer);
						// OCSP hashes go into the same sequence as the CRL hashes, after them, so
						// the revocation section lists CRLs first and then OCSP responses.
						SBASN1Tree.TElASN1SimpleTag statusInfoOCSPrefOID = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(CRLTag.GetField(CRLTag.AddField(false)));
						statusInfoOCSPrefOID.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
						statusInfoOCSPrefOID.Content = hash;
						SBUtils.__Global.ReleaseArray(ref hash);
					}
				}
				finally
				{
					object TempObj = TmpSeq;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					TmpSeq = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
				}
			}

			SBASN1Tree.TElASN1ConstrainedTag AttrTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(EncValAttributes.GetField(EncValAttributes.AddField(true)));
			AttrTag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
			TmpAttrs = new SBPKCS7Utils.TElPKCS7Attributes();
			try
			{
				// When unsigned attributes are being preserved, the attributes as stored in the
				// signer are hashed; otherwise they are rebuilt from the current properties, so
				// the hashes reflect what will be saved.
				if (!FPreserveUnsignedAttributes)
					self.SaveUnsignedAttributes(TmpAttrs);
				else
					FPKCS7Signer.UnauthenticatedAttributes.Copy(TmpAttrs);
				// Raw sequences are recomputed first so that each hash covers the current encoding
				// of its attribute rather than one stored earlier.
				TmpAttrs.RecalculateRawAttributeSequences();
				var l3_ = TmpAttrs.Count - 1;
				for (var i = 0; i <= l3_; i++)
				{
					buffer = TmpAttrs.get_RawAttributeSequences(i);
					hash = self.CalculateHash(buffer, 0, buffer != null ? ((System.Array)buffer).Length : 0, HashAlgorithm);
					SBASN1Tree.TElASN1SimpleTag unsignedAttributesRefOID = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(AttrTag.GetField(AttrTag.AddField(false)));
					unsignedAttributesRefOID.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
					unsignedAttributesRefOID.Content = hash;
					SBUtils.__Global.ReleaseArray(ref hash);
				}
			}
			finally
			{
				// TmpAttrs is freed here and set to nil, so the caller's reference is always null
				// once this method returns.
				object TempObj = TmpAttrs;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				TmpAttrs = (SBPKCS7Utils.TElPKCS7Attributes)TempObj;
			}

			{
				var bufferLength = 0;
				EncValAttributes.SaveToBuffer(ref result, ref bufferLength);
				SBUtils.__Global.SetLength(ref result, bufferLength);
				EncValAttributes.SaveToBuffer(ref result, ref bufferLength);
				SBUtils.__Global.SetLength(ref result, bufferLength);
			}
		}
		finally
		{
			object TempObj = EncValAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			EncValAttributes = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
		}

		return result;
	}
}
}
