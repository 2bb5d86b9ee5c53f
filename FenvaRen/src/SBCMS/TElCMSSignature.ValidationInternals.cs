/*
 * Validates a CMS signature and builds the hash imprints used for its validation timestamps.
 * InternalValidate checks the signature value, finds the signer certificate and can check it
 * against the signing time and its chain. Depending on Options bits, it also recurses into
 * countersignatures and the signatures inside timestamps. While it runs, it swaps the caller's
 * certificate storages into FInternalCertStorage and FInternalTrustedCertStorage, which the
 * HandleChildren* callbacks read and extend. CalculateValidationTimestampImprint feeds one of four
 * fixed sequences of signature parts into a hash, chosen by timestamp type, and can also produce
 * alternative digests from extra hash objects.
 */
using System;

using SBUtils;
using SBX509;
using SBPKCS7;
using SBPKCS7Utils;
using SBCMSUtils;
using SBHashFunction;
using SBCryptoProv;
using SBCustomCertStorage;
using SBCertValidator;
using SBPKICommon;
using SBTSPClient;
using SBConstants;
using SBASN1Tree;
using SBRandom;
using SBCRL;
using SBOCSPClient;

namespace SBCMS
{
	public partial class TElCMSSignature
	{
		/// <summary>
		/// Returns the first failure found, or casvValid if every requested check passes. Most
		/// later checks only replace the result while it is still casvValid, but the
		/// signer-not-found and missing-timestamp checks overwrite it in any case. Each result is
		/// also stored in FLastValidationResult. Nested signatures are validated by calling this
		/// same method on them, with the same storages, handlers and Options.
		/// </summary>
		protected internal SBPKICommon.TSBCMSAdvancedSignatureValidity InternalValidate(
			SBCustomCertStorage.TElCustomCertStorage AvailCerts,
			SBCustomCertStorage.TElCustomCertStorage TrustedCerts,
			SBCMSUtils.TSBCMSCertificateNeededEvent CertNeededHandler,
			TSBCMSCertificateTrustedEvent CertTrustHandler,
			TSBCMSCRLNeededEvent CRLNeededHandler,
			TSBCMSOCSPResponseNeededEvent OCSPResponseNeededHandler,
			TSBCMSItemValidatedEvent ItemValidatedHandler,
			short Options,
			SBCertValidator.TElX509CertificateValidator Validator)
		{
			TElCMSSignature ip;
			SBCustomCertStorage.TElCertificateLookup lookup;
			SBX509.TElX509Certificate cert;
			int n, i, j;
			SBPKICommon.TSBCMSSignatureValidity sigVal;
			SBPKICommon.TSBCMSAdvancedSignatureValidity childVal;
			bool b;
			SBPKICommon.TSBCMSAdvancedSignatureValidity localValidationResult;
			SBCustomCertStorage.TElCustomCertStorage oldAvailCerts;
			SBCustomCertStorage.TElCustomCertStorage oldTrustedCerts;
			object obj;

			ip = this;

			// Starts as valid, so each check below can tell whether an earlier step has already
			// failed.
			localValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid;
			oldAvailCerts = FInternalCertStorage;
			oldTrustedCerts = FInternalTrustedCertStorage;
			// The previous storages are saved and put back in the finally block. Callbacks that
			// run during validation therefore see the caller's storages, and a nested call on
			// another signature object cannot leave its storages installed.
			FInternalCertStorage = AvailCerts;
			FInternalTrustedCertStorage = TrustedCerts;
			try
			{
				// The basic signature check maps onto the advanced result codes. For example,
				// csvInvalid becomes casvSignatureCorrupted.
				sigVal = ip.InternalValidate(CertNeededHandler);
				switch (sigVal)
				{
					case SBPKICommon.TSBCMSSignatureValidity.csvValid:
						FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid;
						break;
					case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
						FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
						break;
					case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
						FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
						break;
					case SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure:
						FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvFailure;
						break;
				}

				if (FLastValidationResult != SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid)
				{
					localValidationResult = FLastValidationResult;
				}

				// validating signer
				lookup = new SBCustomCertStorage.TElCertificateLookup(null);
				try
				{
					// Lookup options start at 2, and bit 1024 of FSigningOptions adds 4 to them.
					lookup.Options = 2;

					if ((FSigningOptions & 1024) == 1024)
						lookup.Options = (short)(lookup.Options | 4);

					// The signer is matched either by issuer name plus serial number or by subject
					// key identifier, depending on how the SignerInfo identifies it.
					if (FPKCS7Signer.Issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
					{
						lookup.Criteria = 1025;
						lookup.IssuerRDN.Assign(FPKCS7Signer.Issuer.Issuer);
						lookup.SerialNumber = FPKCS7Signer.Issuer.SerialNumber;
					}
					else
					{
						lookup.Criteria = 128;
						lookup.SubjectKeyIdentifier = FPKCS7Signer.Issuer.SubjectKeyIdentifier;
					}

					// FindFirst returns the index of the first match in the caller's available
					// certificates, or a negative value when nothing matches.
					n = FInternalCertStorage.FindFirst(lookup);
				}
				finally
				{
					// The lookup is freed through an object variable because FreeAndNil takes a
					// ref object.
					obj = lookup;
					SBUtils.__Global.FreeAndNil(ref obj);
					lookup = (SBCustomCertStorage.TElCertificateLookup)obj;
				}

				// When no certificate matches, the result becomes casvSignerNotFound even if the
				// signature check had already failed.
				if (n >= 0)
				{
					cert = FInternalCertStorage[n];

					// An OLE date of zero means no signing time is present, so the period check is
					// skipped. The check also runs only when Options bit 4 is set and no earlier
					// failure has occurred.
					if ((ip.SigningTime.ToOADate() != 0) &&
						((Options & 4) == 4) &&
						(localValidationResult == SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid))
					{
						// Both ends of the period are inclusive. A signing time one second past
						// ValidTo gives casvCertificateExpired.
						if (!((ip.SigningTime >= cert.ValidFrom) && (ip.SigningTime <= cert.ValidTo)))
						{
							FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvCertificateExpired;
							localValidationResult = FLastValidationResult;
						}
					}
					// Chain validation runs only when Options bit 2 is set and the result is still
					// valid. Its outcome replaces the result directly, whether it is valid or not.
					if (((Options & 2) == 2) &&
						(localValidationResult == SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid))
					{
						FLastValidationResult = ip.ValidateCertificateChain(
							cert,
							true,
							-1,
							System.DateTime.FromOADate(0),
							Validator,
							Options,
							cert,
							CertTrustHandler,
							CertNeededHandler,
							CRLNeededHandler,
							OCSPResponseNeededHandler,
							ItemValidatedHandler);
						localValidationResult = FLastValidationResult;
					}
				}
				else
				{
					FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
					localValidationResult = FLastValidationResult;
				}

				// With Options bit 16 set, a signature that carries no signature timestamps is
				// reported as casvTimestampInfoNotFound.
				if (((Options & 16) == 16)
					&& (ip.TimestampCount == 0))
				{
					FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvTimestampInfoNotFound;
					localValidationResult = FLastValidationResult;
				}

				// validating countersignatures
				if ((Options & 1) == 1)
				{
					// Every countersignature is validated, even after a failure, so that each one
					// reaches its own handlers. Only the first failure changes this signature's
					// result, to casvBadCountersignature.
					for (i = 0; i <= ip.CountersignatureCount - 1; i++)
					{
						childVal = ip[i].InternalValidate(AvailCerts, TrustedCerts, CertNeededHandler, CertTrustHandler,
							CRLNeededHandler, OCSPResponseNeededHandler, ItemValidatedHandler, Options, Validator);
						if ((localValidationResult == SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid) &&
							(childVal != SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid))
						{
							FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvBadCountersignature;
							localValidationResult = FLastValidationResult;
						}
					}

					// Each signature timestamp is checked twice. First its own Validate result is
					// passed to the item-validated handler, which may change it through the ref
					// argument. Then every signature inside the timestamp is validated
					// recursively. A failure at either level gives casvBadTimestamp.
					for (i = 0; i <= ip.TimestampCount - 1; i++)
					{
						b = ip.get_Timestamps(i).Validate();
						ip.DoItemValidated(TSBCMSItemType.citTimestamp, ip.get_Timestamps(i), ref b, ItemValidatedHandler);
						if ((localValidationResult == SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid) && (!(b)))
						{
							FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
							localValidationResult = FLastValidationResult;
						}
						for (j = 0; j <= ip.get_Timestamps(i).SignatureCount - 1; j++)
						{
							childVal = ip.get_Timestamps(i)[j].InternalValidate(AvailCerts, TrustedCerts, CertNeededHandler, CertTrustHandler,
								CRLNeededHandler, OCSPResponseNeededHandler, ItemValidatedHandler, Options, Validator);
							if ((localValidationResult == SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid) &&
								(childVal != SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid))
							{
								FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
								localValidationResult = FLastValidationResult;
							}
						}
					}

					// Validation timestamps go through the same two-level check as signature
					// timestamps. These loops run only when Options bit 1 is set.
					for (i = 0; i <= ip.ValidationTimestampCount - 1; i++)
					{
						b = ip.get_ValidationTimestamps(i).Validate();
						ip.DoItemValidated(TSBCMSItemType.citTimestamp, ip.get_ValidationTimestamps(i), ref b, ItemValidatedHandler);
						if ((localValidationResult == SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid) && (!(b)))
						{
							FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
							localValidationResult = FLastValidationResult;
						}
						for (j = 0; j <= ip.get_ValidationTimestamps(i).SignatureCount - 1; j++)
						{
							childVal = ip.get_ValidationTimestamps(i)[j].InternalValidate(AvailCerts, TrustedCerts, CertNeededHandler, CertTrustHandler,
								CRLNeededHandler, OCSPResponseNeededHandler, ItemValidatedHandler, Options, Validator);
							if ((localValidationResult == SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid) &&
								(childVal != SBPKICommon.TSBCMSAdvancedSignatureValidity.casvValid))
							{
								FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
								localValidationResult = FLastValidationResult;
							}
						}
					}
				}
			}
			finally
			{
				// The caller's previous storages are restored even when validation throws.
				FInternalCertStorage = oldAvailCerts;
				FInternalTrustedCertStorage = oldTrustedCerts;
			}

			return localValidationResult;
		}

		/// <summary>
		/// Forwards a child's trust query to this signature's own handler, with this object as
		/// sender. A certificate that ends up trusted is added to the internal trusted storage, and
		/// the IndexOf check keeps it from being added twice.
		/// </summary>
		protected internal void HandleChildrenIsCertificateTrusted(
			object Sender, 
			SBX509.TElX509Certificate Cert,
			ref bool Trusted)
		{
			if (FOnIsCertificateTrusted != null)
				FOnIsCertificateTrusted(this, Cert, ref Trusted);
			// FInternalTrustedCertStorage is the storage that InternalValidate swapped in, so this
			// handler expects to run during validation.
			if ((Trusted) && (FInternalTrustedCertStorage.IndexOf(Cert) < 0))
				FInternalTrustedCertStorage.Add(Cert, true);
		}

		protected internal void HandleChildrenItemValidated(
			object Sender, 
			TSBCMSItemType ItemType,
			object Item,
			ref bool Valid)
		{
			if (FOnItemValidated != null)
				FOnItemValidated(this, ItemType, Item, ref Valid);
		}

		/// <summary>
		/// Resolves a child's certificate request, first from the internal storage and only then
		/// through the user's handler. A certificate returned by the handler is added to the
		/// storage, so the same lookup later succeeds without calling the handler again.
		/// </summary>
		protected internal void HandleChildrenCertificateNeeded(
			object Sender,
			SBCustomCertStorage.TElCertificateLookup Lookup,
			ref SBX509.TElX509Certificate Cert)
		{
			int index;

			// Cert is cleared first, so the caller gets null when neither the storage nor the
			// handler supplies a certificate.
			Cert = (SBX509.TElX509Certificate)(null);

			index = FInternalCertStorage.FindFirst(Lookup);

			if (index >= 0) 
				Cert = FInternalCertStorage[index];

			if (Cert == null) 
			{
				if (FOnCertificateNeeded != null)
					FOnCertificateNeeded(this, Lookup, ref Cert);

				if ((Cert != null) && (FInternalCertStorage != null) && (FInternalCertStorage.IndexOf(Cert) < 0))
					FInternalCertStorage.Add(Cert, true);
			}
		}

		/// <summary>
		/// Passes a child's CRL request on to this signature's handler with this object as sender.
		/// Crl stays unchanged when no handler is set.
		/// </summary>
		protected internal void HandleChildrenCRLNeeded(
			object Sender, 
			TElCMSCRLValidatedID ID,
			SBX509.TElX509Certificate Cert,
			ref SBCRL.TElAbstractCRL Crl)
		{
			if (FOnCRLNeeded != null)
				FOnCRLNeeded(this, ID, Cert, ref Crl);
		}

		/// <summary>
		/// Passes a child's OCSP request on in the same way as CRL requests.
		/// </summary>
		protected internal void HandleChildrenOCSPResponseNeeded(
			object Sender, 
			TElCMSOCSPResponsesID ID,
			SBX509.TElX509Certificate Cert,
			ref SBOCSPClient.TElOCSPResponse Ocsp)
		{
			if (FOnOCSPResponseNeeded != null)
				FOnOCSPResponseNeeded(this, ID, Cert, ref Ocsp);
		}

		/// <summary>
		/// A certificate-needed handler that always answers with no certificate.
		/// </summary>
		protected internal void HandleCertNeededEmpty(
			object Sender, 
			SBCustomCertStorage.TElCertificateLookup Lookup, 
			ref SBX509.TElX509Certificate Cert)
		{
			Cert = (SBX509.TElX509Certificate)(null);
		}

		/// <summary>
		/// Returns the digest that a validation timestamp of the given type must match. With
		/// CalcBuggyValue set, BuggyValue and AnotherBuggyValue receive the digests of the
		/// alternative hash objects. IgnoreTimestampsAfter equal to OLE date zero disables time
		/// filtering. Index limits which archive timestamps are included, with -1 meaning no limit.
		/// For cvtArchive3, ATSHashIndex is built when it is empty and checked when bit 65536 of
		/// SigningOptions is set.
		/// </summary>
		protected internal byte[] CalculateValidationTimestampImprint(
			TSBCMSTimestampType TimestampType,
			int HashAlgorithm,
			int Index,
			bool CalcBuggyValue,
			ref byte[] BuggyValue,
			ref byte[] AnotherBuggyValue,
			System.DateTime IgnoreTimestampsAfter,
			ref byte[] ATSHashIndex)
		{
			TElCMSSignature sig;
			byte[] sigs = null;
			SBPKCS7Utils.TElPKCS7Attributes unsigned = null;
			SBHashFunction.TElHashFunction h1 = null;
			SBHashFunction.TElHashFunction h = null;
			SBHashFunction.TElHashFunction h2;
			SBHashFunction.TElHashFunction hTemp;
			int i;
			TElClientTSPInfo tspInfo;
			SBPKCS7.IElPKCS7SignedDataCommon signedData;
			int j, cnt, cnt2;
			object obj;

			sig = this;

			// AnotherBuggyValue stays empty unless a third hash object h1 is created and
			// CalcBuggyValue is set.
			AnotherBuggyValue = SBUtils.__Global.EmptyArray();
			h1 = null;
			// h produces the main result and h2 the BuggyValue digest. Both use the requested
			// algorithm and no explicit crypto provider.
			h = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			h2 = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);

			try
			{
				// For cvtESC, the hashed sequence is the signature value, then the signature
				// timestamps, then the certificate and revocation references. After that come the
				// matching attributes stored in the unsigned attribute set.
				if (TimestampType == TSBCMSTimestampType.cvtESC)
				{
					sigs = FPKCS7Signer.EncryptedDigest;
					h.Update(sigs);
					if (CalcBuggyValue)
						h2.Update(sigs);
					// h1 is cloned after the signature value, so it starts from the same state as
					// h. It is used only in the first pass over the timestamps and references.
					h1 = h.Clone();

					if (sig.TimestampCount > 0)
					{
						for (i = 0; i <= sig.TimestampCount - 1; i++)
						{
							// A timestamp is included when no cutoff is given or when its time is
							// at or before the cutoff. For example, with a cutoff of 10:00, a
							// 09:59 timestamp is hashed and a 10:01 one is skipped.
							if ((IgnoreTimestampsAfter == System.DateTime.FromOADate(0)) ||
								(sig.get_Timestamps(i).Info.Time <= IgnoreTimestampsAfter))
							{
								sigs = sig.get_Timestamps(i).Save();
								sig.UpdateAttributeHash(
									null,
									SBConstants.__Global.SB_OID_TIMESTAMP_TOKEN,
									sigs,
									"01-signature-timestamp",
									h1,
									true,
									h,
									CalcBuggyValue,
									h2);

								SBUtils.__Global.ReleaseArray(ref sigs);
							}
						}
					}

					// Bit 512 of FSigningOptions changes how the revocation references are
					// written. It is set before they are hashed just below.
					if ((FSigningOptions & 512) == 512)
					{
						FRevocationRefs.AddASN1ExplicitTagsForEmptyRecords = true;
						FRevocationRefs.WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent;
					}
					sig.UpdateAttributeHash(
						sig.CertificateRefs,
						SBUtils.__Global.EmptyArray(),
						SBUtils.__Global.EmptyArray(),
						"02-certificate-references",
						h1,
						true,
						h,
						CalcBuggyValue,
						h2);
					sig.UpdateAttributeHash(
						sig.RevocationRefs,
						SBUtils.__Global.EmptyArray(),
						SBUtils.__Global.EmptyArray(),
						"03-revocation-references",
						h1,
						true,
						h,
						CalcBuggyValue,
						h2);

					unsigned = new SBPKCS7Utils.TElPKCS7Attributes();
					try
					{
						// The unsigned attributes are either regenerated from the signature's
						// current state or copied as stored in the SignerInfo.
						if (!FPreserveUnsignedAttributes)
						{
							sig.SaveUnsignedAttributes(unsigned);
						}
						else
						{
							FPKCS7Signer.UnauthenticatedAttributes.Copy(unsigned);
						}
						// Sorting makes the hash order depend on attribute content and not on the
						// order the attributes were stored in.
						unsigned.SortLexicographically();

						for (i = 0; i <= unsigned.Count - 1; i++)
						{
							// In this second pass, timestamp tokens, certificate references and
							// revocation references are hashed with h in the slot where the first
							// pass used h1. The same cutoff time applies to the timestamps.
							if (SBUtils.__Global.CompareContent(unsigned[i], SBConstants.__Global.SB_OID_TIMESTAMP_TOKEN))
							{
								tspInfo = new TElClientTSPInfo();
								try
								{
									if (unsigned.get_Values(i).Count > 0)
									{
										tspInfo.ParseCMS(unsigned.get_Values(i)[0], false);
									}

									// The cutoff uses the time parsed from the attribute itself,
									// since these attributes are not TElCMSSignature timestamp
									// objects.
									if ((IgnoreTimestampsAfter == System.DateTime.FromOADate(0)) ||
										(tspInfo.Time <= IgnoreTimestampsAfter))
									{
										sig.UpdateAttributeHash(
											null,
											SBConstants.__Global.SB_OID_TIMESTAMP_TOKEN,
											unsigned.get_Values(i)[0],
											"101-signature-timestamp",
											h,
											false,
											h,
											CalcBuggyValue,
											h2);
									}
								}
								finally
								{
									obj = tspInfo;
									SBUtils.__Global.FreeAndNil(ref obj);
									tspInfo = (TElClientTSPInfo)obj;
								}
							}
							else if (SBUtils.__Global.CompareContent(unsigned[i], SBConstants.__Global.SB_OID_CERTIFICATE_REFS))
								sig.UpdateAttributeHash(
									null,
									SBConstants.__Global.SB_OID_CERTIFICATE_REFS,
									unsigned.get_Values(i)[0],
									"xxx",
									h,
									false,
									h,
									CalcBuggyValue,
									h2);
							else if (SBUtils.__Global.CompareContent(unsigned[i], SBConstants.__Global.SB_OID_REVOCATION_REFS))
								sig.UpdateAttributeHash(
									null,
									SBConstants.__Global.SB_OID_REVOCATION_REFS,
									unsigned.get_Values(i)[0],
									"yyy",
									h,
									false,
									h,
									CalcBuggyValue,
									h2);
						}
					}
					finally
					{
						obj = unsigned;
						SBUtils.__Global.FreeAndNil(ref obj);
						unsigned = (SBPKCS7Utils.TElPKCS7Attributes)obj;
					}

					// Swapping the two means the final BuggyValue comes from the h1 clone and
					// AnotherBuggyValue from the original h2.
					hTemp = h1;
					h1 = h2;
					h2 = hTemp;
				}
				else if (TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
				{
					// For cvtCertsAndCRLs, only certificate and revocation references are hashed:
					// first from the signature's properties, then from the stored unsigned
					// attributes. The h1/h2 swap is the same as for cvtESC.
					if ((FSigningOptions & 512) == 512)
					{
						FRevocationRefs.AddASN1ExplicitTagsForEmptyRecords = true;
						FRevocationRefs.WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent;
					}

					h1 = h.Clone();
					sig.UpdateAttributeHash(
						sig.CertificateRefs,
						SBUtils.__Global.EmptyArray(),
						SBUtils.__Global.EmptyArray(),
						"",
						h1,
						true,
						h,
						CalcBuggyValue,
						h2);
					sig.UpdateAttributeHash(
						sig.RevocationRefs,
						SBUtils.__Global.EmptyArray(),
						SBUtils.__Global.EmptyArray(),
						"",
						h1,
						true,
						h,
						CalcBuggyValue,
						h2);

					unsigned = new SBPKCS7Utils.TElPKCS7Attributes();
					try
					{
						if (!FPreserveUnsignedAttributes)
						{
							sig.SaveUnsignedAttributes(unsigned);
						}
						else
						{
							FPKCS7Signer.UnauthenticatedAttributes.Copy(unsigned);
						}
						unsigned.SortLexicographically();

						for (i = 0; i <= unsigned.Count - 1; i++)
						{
							if (SBUtils.__Global.CompareContent(unsigned[i], SBConstants.__Global.SB_OID_CERTIFICATE_REFS))
								sig.UpdateAttributeHash(
									null,
									SBConstants.__Global.SB_OID_CERTIFICATE_REFS,
									unsigned.get_Values(i)[0],
									"xxx",
									h,
									false,
									h,
									CalcBuggyValue,
									h2);
							else if (SBUtils.__Global.CompareContent(unsigned[i], SBConstants.__Global.SB_OID_REVOCATION_REFS))
								sig.UpdateAttributeHash(
									null,
									SBConstants.__Global.SB_OID_REVOCATION_REFS,
									unsigned.get_Values(i)[0],
									"yyy",
									h,
									false,
									h,
									CalcBuggyValue,
									h2);
						}
					}
					finally
					{
						obj = unsigned;
						SBUtils.__Global.FreeAndNil(ref obj);
						unsigned = (SBPKCS7Utils.TElPKCS7Attributes)obj;
					}

					hTemp = h1;
					h1 = h2;
					h2 = hTemp;
				}
				else if (TimestampType == TSBCMSTimestampType.cvtArchive)
				{
					// Climbs the FSubject chain through enclosing signatures, for example from a
					// countersignature to its parent, until it reaches the message holding the
					// content.
					object o = sig.FSubject;
					while ((!(o is SBCMS.TElSignedCMSMessage)) && (!(o is SBCMS.TElSignedAndEnvelopedCMSMessage)))
					{
						if (o is SBCMS.TElCMSSignature)
							o = (o as SBCMS.TElCMSSignature).FSubject;
						else if (o == null)
							break;
					}

					// A null at the top of the chain means this signature is not attached to a
					// signed message.
					if (o == null)
					{
						throw new EElCMSError(9251, "No signed data found");
					}
					else
					{
						// For cvtArchive, the hash covers the content, the signed attributes, the
						// signature value, the timestamps, all references and values, then the
						// ESC, certs-and-CRLs and archive validation timestamps, in that order.
						// Bit 16384 of SigningOptions is passed to AddToDigest.
						sig.AddToDigest(h, (o as TElSignedCMSMessage).FContent,
							((sig.SigningOptions & 16384) == 16384));
						if (CalcBuggyValue)
							sig.AddToDigest(h2, (o as TElSignedCMSMessage).FContent,
								((sig.SigningOptions & 16384) == 16384));
						// Each byte array is released right after hashing, so sigs can be reused
						// for the next part.
						sigs = FPKCS7Signer.AuthenticatedAttributesPlain;
						h.Update(sigs);
						if (CalcBuggyValue)
							h2.Update(sigs);
						SBUtils.__Global.ReleaseArray(ref sigs);
						sigs = FPKCS7Signer.EncryptedDigest;
						h.Update(sigs);
						if (CalcBuggyValue)
							h2.Update(sigs);
						SBUtils.__Global.ReleaseArray(ref sigs);
						// Signature timestamps are not filtered by IgnoreTimestampsAfter in this
						// branch.
						for (i = 0; i <= sig.TimestampCount - 1; i++)
						{
							sigs = sig.get_Timestamps(i).Save();
							sig.UpdateAttributeHash(
								null,
								SBConstants.__Global.SB_OID_TIMESTAMP_TOKEN,
								sigs,
								"",
								null,
								true,
								h,
								CalcBuggyValue,
								h2);
							SBUtils.__Global.ReleaseArray(ref sigs);
						}
						sig.UpdateAttributeHash(
							sig.CertificateRefs,
							SBUtils.__Global.EmptyArray(),
							SBUtils.__Global.EmptyArray(),
							"",
							null,
							true,
							h,
							CalcBuggyValue,
							h2);

						if ((FSigningOptions & 512) == 512)
						{
							FRevocationRefs.AddASN1ExplicitTagsForEmptyRecords = true;
							FRevocationRefs.WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent;
						}
						sig.UpdateAttributeHash(
							sig.RevocationRefs,
							SBUtils.__Global.EmptyArray(),
							SBUtils.__Global.EmptyArray(),
							"",
							null,
							true,
							h,
							CalcBuggyValue,
							h2);
						sigs = sig.SaveCertValuesAttribute(sig.CertificateValues);
						sig.UpdateAttributeHash(
							null,
							SBConstants.__Global.SB_OID_CERTIFICATE_VALUES,
							sigs,
							"",
							null,
							true,
							h,
							CalcBuggyValue,
							h2);
						SBUtils.__Global.ReleaseArray(ref sigs);
						sig.UpdateAttributeHash(
							sig.RevocationValues,
							SBUtils.__Global.EmptyArray(),
							SBUtils.__Global.EmptyArray(),
							"",
							null,
							true,
							h,
							CalcBuggyValue,
							h2);

						// Validation timestamps are hashed by type in three separate passes. All
						// ESC timestamps come first, then all certs-and-CRLs timestamps, then
						// archive timestamps, regardless of how they are mixed in the list.
						for (i = 0; i <= sig.ValidationTimestampCount - 1; i++)
						{
							if (sig.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC)
							{
								sigs = sig.get_ValidationTimestamps(i).Save();
								sig.UpdateAttributeHash(
									null,
									SBConstants.__Global.SB_OID_ESCTIMESTAMP,
									sigs,
									"",
									null,
									true,
									h,
									CalcBuggyValue,
									h2);
								SBUtils.__Global.ReleaseArray(ref sigs);
							}
						}
						for (i = 0; i <= sig.ValidationTimestampCount - 1; i++)
						{
							if (sig.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
							{
								sigs = sig.get_ValidationTimestamps(i).Save();
								sig.UpdateAttributeHash(
									null,
									SBConstants.__Global.SB_OID_CERTCRLTIMESTAMP,
									sigs,
									"",
									null,
									true,
									h,
									CalcBuggyValue,
									h2);
								SBUtils.__Global.ReleaseArray(ref sigs);
							}
						}
						for (i = 0; i <= sig.ValidationTimestampCount - 1; i++)
						{
							// Only archive timestamps at positions before Index are included. With
							// Index 2, entries 0 and 1 can be hashed, so an archive timestamp
							// never covers itself or later ones.
							if (Index != -1 && (i >= Index)) break;
							if (sig.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive)
							{
								sigs = sig.get_ValidationTimestamps(i).Save();
								sig.UpdateAttributeHash(
									null,
									SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP,
									sigs,
									"",
									null,
									true,
									h,
									CalcBuggyValue,
									h2);
								SBUtils.__Global.ReleaseArray(ref sigs);
							}
						}
					}
				}
				else if (TimestampType == TSBCMSTimestampType.cvtArchive2)
				{
					// cvtArchive2 needs the signed data as well as the parent message. It throws
					// the same error when either one is missing.
					signedData = sig.GetSignedData();
					if (signedData == null)
					{
						throw new EElCMSError(9251, "No signed data found");
					}
					else
					{
						object o = sig.FSubject;
						while ((!(o is SBCMS.TElSignedCMSMessage)) && (!(o is SBCMS.TElSignedAndEnvelopedCMSMessage)))
						{
							if (o is SBCMS.TElCMSSignature)
								o = (o as SBCMS.TElCMSSignature).FSubject;
							else if (o == null)
								break;
						}

						if (o == null)
						{
							throw new EElCMSError(9251, "No signed data found");
						}
						else
						{
							// When bit 4096 of SigningOptions is clear, the content is wrapped in
							// the encoded prefix and postfix of the signed data. Unlike the
							// cvtArchive branch, h2 is always updated here, not only when
							// CalcBuggyValue is set.
							if ((sig.SigningOptions & 4096) == 0)
							{
								sigs = signedData.EnvelopedContentPrefix;
								h.Update(sigs);
								h2.Update(sigs);
								SBUtils.__Global.ReleaseArray(ref sigs);
							}

							sig.AddToDigest(h, (o as TElSignedCMSMessage).FContent, false);
							sig.AddToDigest(h2, (o as TElSignedCMSMessage).FContent, false);

							if ((sig.SigningOptions & 4096) == 0)
							{
								sigs = signedData.EnvelopedContentPostfix;
								h.Update(sigs);
								h2.Update(sigs);
								SBUtils.__Global.ReleaseArray(ref sigs);
							}

							// After the content come the encoded certificate and CRL sets, then
							// this signer's archival encoding.
							h.Update(signedData.EncodedCertificates);
							h2.Update(signedData.EncodedCertificates);
							h.Update(signedData.EncodedCRLs);
							h2.Update(signedData.EncodedCRLs);

							h.Update(sig.FPKCS7Signer.ArchivalEncodedValue);
							h2.Update(sig.FPKCS7Signer.ArchivalEncodedValue);

							unsigned = new SBPKCS7Utils.TElPKCS7Attributes();
							try
							{
								sig.FPKCS7Signer.UnauthenticatedAttributes.Copy(unsigned);

								// When Index is given, archive-2 and archive-3 attributes are
								// removed if they are not older than validation timestamp Index.
								// The n-th such attribute is matched with the n-th archive-2 or
								// archive-3 entry in ValidationTimestamps.
								if (Index >= 0)
								{
									cnt = 0;
									// remove all timestamps after index
									i = 0;
									// i advances only when nothing is removed, because Remove
									// shifts the next attribute into position i.
									while (i < unsigned.Count)
									{
										if (SBUtils.__Global.CompareContent(unsigned[i], SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP2) ||
											SBUtils.__Global.CompareContent(unsigned[i], SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP3))
										{
											bool removing = false;
											cnt2 = 0;
											for (j = 0; j <= sig.ValidationTimestampCount - 1; j++)
											{
												if ((sig.get_ValidationTimestamps(j).TimestampType == TSBCMSTimestampType.cvtArchive2) ||
													(sig.get_ValidationTimestamps(j).TimestampType == TSBCMSTimestampType.cvtArchive3))
												{
													// cnt2 counts archive entries in
													// ValidationTimestamps until it reaches the
													// attribute's ordinal cnt. For example, with archive
													// entries at times T1 < T2 < T3 and Index pointing
													// at the T2 entry, the first attribute is kept and
													// the other two are removed.
													if (cnt2 == cnt)
													{
														if (SBUtils.__Global.DateTimeCompare(sig.get_ValidationTimestamps(j).Info.Time, sig.get_ValidationTimestamps(Index).Info.Time) >= 0)
															removing = true;
														break;
													}
													else
														cnt2++;
												}
											}
											if (removing)
											{
												unsigned.Remove(i);
											}
											else
											{
												i++;
											}
											// cnt counts archive attributes seen, including
											// removed ones, so ordinals stay aligned with the
											// ValidationTimestamps list.
											cnt++;
										}
										else
										{
											i++;
										}
									}
								}


								// For the BuggyValue digest, the remaining attributes are
								// serialized as one buffer. Its first byte is set to 0xA1 before
								// it is hashed into h2.
								if (CalcBuggyValue)
								{
									int xb = 0;
									unsigned.SaveToBuffer(ref sigs, ref xb);
									SBUtils.__Global.SetLength(ref sigs, xb);
									unsigned.SaveToBuffer(ref sigs, ref xb);
									SBUtils.__Global.SetLength(ref sigs, xb);
									sigs[0] = 0xA1;
									h2.Update(sigs);
									SBUtils.__Global.ReleaseArray(ref sigs);
								}

								// The AnotherBuggyValue digest clones h before sorting and hashes
								// the raw attribute sequences in their stored order.
								if (CalcBuggyValue)
								{
									unsigned.RecalculateRawAttributeSequences();
									h1 = h.Clone();
									j = unsigned.Count - 1;
									for (i = 0; i <= j; i++)
									{
										h1.Update(unsigned.get_RawAttributeSequences(i));
									}
								}

								// The main digest hashes each raw attribute sequence after a
								// lexicographic sort.
								unsigned.SortLexicographically();
								j = unsigned.Count - 1;
								for (i = 0; i <= j; i++)
								{
									h.Update(unsigned.get_RawAttributeSequences(i));
								}
							}
							finally
							{
								obj = unsigned;
								SBUtils.__Global.FreeAndNil(ref obj);
								unsigned = (SBPKCS7Utils.TElPKCS7Attributes)obj;
							}
						}
					}
				}
				else if (TimestampType == TSBCMSTimestampType.cvtArchive3)
				{
					signedData = sig.GetSignedData();
					if (signedData == null)
					{
						throw new EElCMSError(9251, "No signed data found");
					}
					else
					{
						// The cvtArchive3 climb stops only at TElSignedCMSMessage. Other message
						// types are not accepted as the end of the chain.
						object o = sig.FSubject;

						while (!(o is SBCMS.TElSignedCMSMessage))
						{
							if (o is SBCMS.TElCMSSignature)
								o = (o as SBCMS.TElCMSSignature).FSubject;
							else if (o == null)
								break;
						}

						if (o == null)
						{
							throw new EElCMSError(9251, "No signed data found");
						}
						else
						{
							// Firstly, the signed data's contentType
							sigs = SBASN1Tree.__Global.FormatAttributeValue(6, signedData.ContentType);
							// The hash starts with the signed data's content type, encoded as an
							// attribute value.
							h.Update(sigs);

							// The content is hashed separately in ho. Only ho's finished digest
							// goes into h, not the raw content.
							SBHashFunction.TElHashFunction ho = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
							try
							{
								sig.AddToDigest(ho, (o as TElSignedCMSMessage).FContent, true);
								sigs = ho.Finish();
							}
							finally
							{
								obj = ho;
								SBUtils.__Global.FreeAndNil(ref obj);
								ho = (SBHashFunction.TElHashFunction)obj;
							}
							h.Update(sigs);

							h.Update(sig.FPKCS7Signer.ArchivalEncodedValue);
							// A missing or empty ATSHashIndex is built from the message and
							// returned to the caller through the ref parameter.
							if ((ATSHashIndex == null) || (ATSHashIndex.Length == 0))
							{
								ATSHashIndex = sig.BuildValidationDataHashIndex(o as TElSignedCMSMessage,
									sig.FPKCS7Signer, HashAlgorithm, ref unsigned);
							}
							else if (
								((this.SigningOptions & 65536) == 65536)
								&& !sig.VerifyATSHashIndex(o as TElSignedCMSMessage,
									sig.FPKCS7Signer, ATSHashIndex, ref unsigned))
							{
								// When the supplied index fails verification, 32 random bytes are
								// mixed into the hash. The result then differs from any stored
								// imprint, and validation fails.
								SBUtils.__Global.SetLength(ref sigs, 32);
								SBRandom.__Global.SBRndGenerate(sigs, 0, sigs.Length);
								h.Update(sigs, 0, sigs.Length);
							}
							// The hash ends with the index, whether it was built here or supplied
							// by the caller.
							h.Update(ATSHashIndex);
						}
					}
				}

				// BuggyValue is assigned only when CalcBuggyValue is set; otherwise the caller's
				// value stays unchanged.
				sigs = h.Finish();
				if (CalcBuggyValue)
				{
					BuggyValue = h2.Finish();
					if (h1 != null)
					{
						AnotherBuggyValue = h1.Finish();
					}
				}
			}
			finally
			{
				// All three hash objects are freed here, including h1, which may be null or may
				// hold the swapped-in h2.
				obj = h;
				SBUtils.__Global.FreeAndNil(ref obj);
				h = (SBHashFunction.TElHashFunction)obj;
				obj = h2;
				SBUtils.__Global.FreeAndNil(ref obj);
				h2 = (SBHashFunction.TElHashFunction)obj;
				obj = h1;
				SBUtils.__Global.FreeAndNil(ref obj);
				h1 = (SBHashFunction.TElHashFunction)obj;
			}

			return sigs;
		}

		/// <summary>
		/// Collects the certificates, CRLs and OCSP responses carried in the message and registers
		/// them with the validator. The three lists are cleared first, so they hold only this
		/// message's elements.
		/// </summary>
		protected internal void PrepareValidator(
			SBCMS.TElSignedCMSMessage Msg,
			SBCertValidator.TElX509CertificateValidator Validator,
			short Options)
		{
			int i;

			FValCertificates.Clear();
			FValCRLs.Clear();
			FValOCSPs.Clear();

			Msg.ExtractAllValidationElements(FValCertificates, FValCRLs, FValOCSPs);

			Validator.AddKnownCertificates(FValCertificates);
			Validator.AddKnownCRLs(FValCRLs);
			// OCSP responses are added one at a time, each cast from the list's element type.
			for (i = 0; i <= FValOCSPs.Count - 1; i++)
			{
				Validator.AddKnownOCSPResponses(FValOCSPs[i] as SBOCSPClient.TElOCSPResponse);
			}
		}

		protected internal int GetCountersignatureCount()
		{
			return FCountersignatures.Count;
		}

		protected internal int GetTimestampCount()
		{
			return FTimestamps.Count;
		}

		protected internal int GetContentTimestampCount()
		{
			return FContentTimestamps.Count;
		}

		protected internal int GetValidationTimestampCount()
		{
			return FValidationTimestamps.Count;
		}

		protected internal SBPKCS7Utils.TElPKCS7Issuer GetSigner()
		{
			return FPKCS7Signer.Issuer;
		}

		protected internal byte[] GetContent()
		{
			return FPKCS7Signer.Content;
		}

		/// <summary>
		/// Resolves the digest algorithm from its OID. If the field holds a signature algorithm OID
		/// instead, the hash of that signature algorithm is returned.
		/// </summary>
		protected internal int GetDigestAlgorithm()
		{
			const int unknownAlgorithm = 32767;
			int alg;

			alg = SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm);
			if (alg == unknownAlgorithm)
			{
				// The fallback runs only when the hash lookup gives the unknown value. If the
				// signature lookup is also unknown, 32767 is returned.
				alg = SBConstants.__Global.GetSigAlgorithmByOID(FPKCS7Signer.DigestAlgorithm);
				if (alg != unknownAlgorithm)
					alg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(alg);
			}
			return alg;
		}

		protected internal byte[] GetEncryptedDigest()
		{
			return FPKCS7Signer.EncryptedDigest;
		}

		protected internal void SetDigestAlgorithm(int Value)
		{
			FPKCS7Signer.DigestAlgorithm = SBConstants.__Global.GetOIDByHashAlgorithm(Value);
		}

		protected internal int GetSignatureAlgorithm()
		{
			return SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm, false);
		}

		protected internal bool GetSignedAttributesPresent()
		{
			return FPKCS7Signer.AuthenticatedAttributes.Count > 0;
		}

		protected internal void SetContentType(byte[] V)
		{
			FContentType = SBUtils.__Global.CloneArray(V);
		}

		protected internal void SetContentIdentifier(byte[] V)
		{
			FContentIdentifier = SBUtils.__Global.CloneArray(V);
		}
	}
}
