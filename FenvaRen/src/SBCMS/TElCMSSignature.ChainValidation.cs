/*
 * Checks a CMS signature's signing certificate chain and the revocation evidence stored with it,
 * and fills in the signer's signature-algorithm fields. ValidateCertificateChain either hands the
 * work to an external validator or walks from the end-entity certificate up to a self-signed root,
 * checking each link's signature, validity period, trust and revocation status. Revocation proof
 * comes from RevocationRefs entries, which FindCRL and FindOCSPResponse match against
 * RevocationValues, and event handlers supply missing items. CheckCertWithOCSP calls back into
 * ValidateCertificateChain to validate the responder's own chain. Each item check passes through
 * DoItemValidated, so a handler can overrule the verdict.
 */
using System;
using System.Collections;
using SBUtils;
using SBPKICommon;
using SBPublicKeyCrypto;
using SBX509;
using SBPKCS7;
using SBPKCS7Utils;
using SBConstants;
using SBCertValidator;
using SBCRL;
using SBOCSPCommon;
using SBOCSPClient;
using SBCustomCertStorage;
using SBCMSUtils;

#pragma warning disable
namespace SBCMS
{
	public partial class TElCMSSignature : TSBDisposableBase
	{
		/// <summary>
		/// Returns true only when each certificate hash, revocation-info hash and
		/// unsigned-attribute hash listed in the index is found among hashes recomputed from the
		/// message and signer with the index's hash algorithm. Extra message items that the index
		/// does not list do not fail the check. Any exception, including one from a malformed
		/// index, makes the method return false.
		/// </summary>
		private bool VerifyATSHashIndex(TElSignedCMSMessage Msg, TElPKCS7Signer Signer, byte[] ATSHashIndexValue, ref TElPKCS7Attributes TmpAttrs)
		{
			bool Result = false;
			try
			{
				TElATSHashIndexProcessor ATSHashIndexProcessor = new TElATSHashIndexProcessor();
				TElByteArrayList IndexHashValues = new TElByteArrayList();
				int RV;
				int i;
				byte[] Value;
				object TmpObj;
				try
				{
					// A null index value is loaded as zero length.
					ATSHashIndexProcessor.Load(ATSHashIndexValue, 0, ATSHashIndexValue != null ? ((Array)ATSHashIndexValue).Length : 0);
					// This count-minus-one / do-while form visits indices 0..Count-1 and skips the
					// body when Count is 0; the same pattern is used throughout the file.
					RV = Msg.Certificates.Count - 1;
					i = 0;
					if (i <= RV)
					{
						RV++;
						do
						{
							Value = Msg.Certificates[i].GetCertificateHash(ATSHashIndexProcessor.HashAlgorithm);
							IndexHashValues.Add(Value);

							i++;
						}
						while (!(i == RV));
					}

					RV = ATSHashIndexProcessor.GetCertHashesCount() - 1;
					i = 0;
					if (i <= RV)
					{
						RV++;
						do
						{
							// The first index entry with no matching message certificate ends the
							// check with false, and the finally block still frees both helpers.
							if (IndexHashValues.IndexOf(ATSHashIndexProcessor.GetCertHash(i)) < 0)
								return Result;

							i++;
						}
						while (!(i == RV));
					}

					// Cleared so that certificate hashes cannot match revocation-info entries.
					IndexHashValues.Clear();
					RV = Msg.CRLs.Count - 1;
					i = 0;
					if (i <= RV)
					{
						RV++;
						do
						{
							Value = Msg.CRLs[i].GetCRLHash(ATSHashIndexProcessor.HashAlgorithm);
							IndexHashValues.Add(Value);

							i++;
						}
						while (!(i == RV));
					}

					// CRL and OCSP hashes share one list, so an index entry may match either kind.
					RV = Msg.OCSPResponses.Count - 1;
					i = 0;
					if (i <= RV)
					{
						RV++;
						do
						{
							Value = Msg.OCSPResponses[i].GetOCSPResponseHash(ATSHashIndexProcessor.HashAlgorithm);
							IndexHashValues.Add(Value);

							i++;
						}
						while (!(i == RV));
					}

					RV = ATSHashIndexProcessor.GetRevInfoHashesCount() - 1;
					i = 0;
					if (i <= RV)
					{
						RV++;
						do
						{
							if (IndexHashValues.IndexOf(ATSHashIndexProcessor.GetRevInfoHash(i)) < 0)
								return Result;

							i++;
						}
						while (!(i == RV));
					}

					IndexHashValues.Clear();
					TmpAttrs = new TElPKCS7Attributes();
					try
					{
						// Works on a copy, so recalculating the raw encodings does not touch the
						// signer's own attribute list.
						Signer.UnauthenticatedAttributes.Copy(TmpAttrs);
						TmpAttrs.RecalculateRawAttributeSequences();
						RV = TmpAttrs.Count - 1;
						i = 0;
						if (i <= RV)
						{
							RV++;
							do
							{
								Value = this.CalculateHash(TmpAttrs.get_RawAttributeSequences(i), 0, TmpAttrs.get_RawAttributeSequences(i) != null ? ((Array)TmpAttrs.get_RawAttributeSequences(i)).Length : 0, ATSHashIndexProcessor.HashAlgorithm);
								IndexHashValues.Add(Value);

								i++;
							}
							while (!(i == RV));
						}
					}
					finally
					{
						// TmpAttrs is the caller's ref variable, so the freed result is written
						// back to the caller too.
						TmpObj = TmpAttrs;
						SBUtils.__Global.FreeAndNil(ref TmpObj);
						TmpAttrs = (TElPKCS7Attributes)TmpObj;
					}

					RV = ATSHashIndexProcessor.GetAttributeHashesCount() - 1;
					i = 0;
					if (i <= RV)
					{
						RV++;
						do
						{
							if (IndexHashValues.IndexOf(ATSHashIndexProcessor.GetAttributeHash(i)) < 0)
								return Result;

							i++;
						}
						while (!(i == RV));
					}

					Result = true;
				}
				finally
				{
					TmpObj = ATSHashIndexProcessor;
					SBUtils.__Global.FreeAndNil(ref TmpObj);
					ATSHashIndexProcessor = (TElATSHashIndexProcessor)TmpObj;
					TmpObj = IndexHashValues;
					SBUtils.__Global.FreeAndNil(ref TmpObj);
					IndexHashValues = (TElByteArrayList)TmpObj;
				}
			}
			catch (Exception E)
			{
			}

			return Result;
		}
		/// <summary>
		/// Strips a DER OCTET STRING header only when the first byte is the 0x04 tag and the second
		/// byte equals the remaining length (short form). For example, {04 03 AA BB CC} gives {AA
		/// BB CC}, while {04 05 AA BB CC} fails the length test and is returned as a full copy. Any
		/// other input, including long-form lengths, is copied unchanged.
		/// </summary>
		private byte[] UnwrapOctetString(byte[] Value)
		{
			byte[] Result;
			if ((Value != null ? ((Array)Value).Length : 0) >= 2 && Value[0] == 0x04)
			{
				if (Value[1] == (Value != null ? ((Array)Value).Length : 0) - 2)
				{
					Result = SBUtils.__Global.CloneArray(Value, 2, (Value != null ? ((Array)Value).Length : 0) - 2);
				}
				else
					Result = SBUtils.__Global.CloneArray(Value);
			}
			else
				Result = SBUtils.__Global.CloneArray(Value);

			return Result;
		}
		/// <summary>
		/// Lets the handler overrule the verdict for a certificate, CRL or OCSP response through
		/// the ref Valid flag; with no handler, Valid keeps its computed value.
		/// </summary>
		private void DoItemValidated(TSBCMSItemType ItemType, object Item, /* var */ ref bool Valid, TSBCMSItemValidatedEvent ItemValidatedHandler)
		{
			if (ItemValidatedHandler != null)
			{
				ItemValidatedHandler(this, ItemType, Item, ref Valid);
			}
		}

		/// <summary>
		/// Returns the first stored CRL that the reference ID matches. If none matches, it asks the
		/// handler and drops the handler's answer unless the ID matches it, so null means no usable
		/// CRL.
		/// </summary>
		private TElAbstractCRL FindCRL(TElCMSCRLValidatedID ID, TElX509Certificate CheckedCert, TSBCMSCRLNeededEvent CRLNeededHandler)
		{
			TElAbstractCRL Result = null;
			int RV = this.RevocationValues.CRLCount - 1;
			int i = 0;
			if (i <= RV)
			{
				RV++;
				do
				{
					if (ID.CRLMatches(this.RevocationValues[i]))
					{
						Result = this.RevocationValues[i];
						break;
					}

					i++;
				}
				while (!(i == RV));
			}

			if (Result == null && CRLNeededHandler != null)
			{
				CRLNeededHandler(this, ID, CheckedCert, ref Result);
				if (Result != null && (!ID.CRLMatches(Result)))
					Result = null;
			}

			return Result;
		}
		/// <summary>
		/// Same lookup as FindCRL, but for OCSP responses: stored values first, then the handler,
		/// whose answer must also match the ID.
		/// </summary>
		private TElOCSPResponse FindOCSPResponse(TElCMSOCSPResponsesID ID, TElX509Certificate CheckedCert, TSBCMSOCSPResponseNeededEvent OCSPResponseNeededHandler)
		{
			TElOCSPResponse Result = null;
			int RV = this.RevocationValues.OCSPResponseCount - 1;
			int i = 0;
			if (i <= RV)
			{
				RV++;
				do
				{
					if (ID.OCSPResponseMatches(this.RevocationValues.get_OCSPResponses(i)))
					{
						Result = this.RevocationValues.get_OCSPResponses(i);
						break;
					}

					i++;
				}
				while (!(i == RV));
			}

			if (Result == null && OCSPResponseNeededHandler != null)
			{
				OCSPResponseNeededHandler(this, ID, CheckedCert, ref Result);
				if (Result != null && (!ID.OCSPResponseMatches(Result)))
					Result = null;
			}

			return Result;
		}
		/// <summary>
		/// Gives casvValid when the walk reaches a self-signed certificate that verifies and is
		/// trusted, or when it meets a trusted intermediate while option bit 64 is set. The first
		/// failing link sets the result and stops the walk. CmsSignatureChain true means the
		/// signer's chain: it is checked at the earliest timestamp or signing time and uses one
		/// RevocationRefs entry per link. False means a chain checked at TimeToCheck, such as an
		/// OCSP responder's, which uses RevRefIndex for every link.
		/// </summary>
		private TSBCMSAdvancedSignatureValidity ValidateCertificateChain(TElX509Certificate EndEntityCert, bool CmsSignatureChain, int RevRefIndex, DateTime TimeToCheck, TElX509CertificateValidator Validator, short Options, TElX509Certificate Cert, TSBCMSCertificateTrustedEvent CertTrustHandler, TSBCMSCertificateNeededEvent CertNeededHandler, TSBCMSCRLNeededEvent CRLNeededHandler, TSBCMSOCSPResponseNeededEvent OCSPResponseNeededHandler, TSBCMSItemValidatedEvent ItemValidatedHandler)
		{
			TSBCMSAdvancedSignatureValidity Result;
			if (Validator != null)
			{
				// With an external validator, none of the options, handlers or stored revocation
				// data below are used.
				Result = this.ValidateWithValidator(EndEntityCert, Validator);
			}
			else
			{
				Result = TSBCMSAdvancedSignatureValidity.casvValid;
				bool Fail = false;
				TElX509Certificate CurrCert = EndEntityCert;
				DateTime SignTime;
				int RV;
				int i;
				ArrayList UsedCert = new ArrayList();
				DateTime ExpirationTime;
				int RevIndex;
				int CertIndex;
				TElX509Certificate IssuerCert;
				TElCertificateLookup Inst;
				object TmpObj;
				bool TrustFlag;
				bool Valid;
				bool Result1;
				bool Result2;
				TElAbstractCRL CRL;
				int i1;
				TElOCSPResponse OCSP;
				if (CmsSignatureChain)
				{
					// Starts from a fixed far value so that any timestamp or signing time lowers
					// it.
					SignTime = DateTime.FromOADate(182623.0);
					RV = this.TimestampCount - 1;
					i = 0;
					if (i <= RV)
					{
						RV++;
						do
						{
							// Keeps the earliest timestamp time.
							if (this.get_Timestamps(i).FInfo.Time < SignTime)
							{
								SignTime = this.get_Timestamps(i).FInfo.Time;
							}

							i++;
						}
						while (!(i == RV));
					}

					// Option bit 32 leaves the signer's claimed signing time out of the minimum.
					if (((32) & Options) == 0 && this.SigningTime < SignTime)
					{
						SignTime = this.SigningTime;
					}

					// ExpirationTime is the moment that the validity and revocation checks test
					// against. CheckCertWithCRL may move it forward to a CRL's ThisUpdate, and the
					// new time then applies to the next link up.
					ExpirationTime = SignTime;
					RevIndex = 0;
				}
				else
				{
					RevIndex = RevRefIndex;
					ExpirationTime = TimeToCheck;
				}

				try
				{
					while (true)
					{
						if (CurrCert.SelfSigned)
							break;

						// Meeting a certificate a second time means the issuer lookup has looped,
						// which is reported as failure.
						if (UsedCert.IndexOf(CurrCert) >= 0)
						{
							Result = TSBCMSAdvancedSignatureValidity.casvFailure;
							Fail = true;
							break;
						}
						else
							UsedCert.Add(CurrCert);

						// Option bit 4 turns on validity-period checks against ExpirationTime,
						// both here and in the CRL and OCSP checks.
						if (((4) & Options) == 4)
						{
							if (ExpirationTime < CurrCert.ValidFrom || ExpirationTime > CurrCert.ValidTo)
							{
								Result = TSBCMSAdvancedSignatureValidity.casvCertificateExpired;
								Fail = true;
								break;
							}
						}

						// With option bit 64, reaching a trusted intermediate ends the walk early.
						// Fail is set only to skip the root check below, so Result keeps
						// casvValid.
						if (((64) & Options) == 64)
						{
							TrustFlag = false;
							if (this.FInternalTrustedCertStorage != null && this.FInternalTrustedCertStorage.IndexOf(CurrCert) >= 0)
							{
								TrustFlag = true;
							}
							else
								if (CertTrustHandler != null)
								{
									CertTrustHandler(this, CurrCert, ref TrustFlag);
								}

							if (TrustFlag)
							{
								Fail = true;
								break;
							}
						}

						// The issuer comes from the internal store first. Only when it is absent
						// is the certificate-needed handler asked, with a lookup by issuer name
						// and, when the authority key identifier extension is present, by its key
						// identifier.
						CertIndex = this.FInternalCertStorage.GetIssuerCertificate(CurrCert);
						IssuerCert = null;
						if (CertIndex < 0)
						{
							if (CertNeededHandler != null)
							{
								Inst = new TElCertificateLookup(null);
								try
								{
									Inst.Options = 2;
									Inst.Criteria = 2;
									Inst.SubjectRDN.Assign(CurrCert.IssuerRDN);
									if (((1) & CurrCert.Extensions.Included) == 1)
									{
										Inst.Criteria = Inst.Criteria + 128;
										Inst.SubjectKeyIdentifier = CurrCert.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
									}

									CertNeededHandler(this, Inst, ref IssuerCert);
								}
								finally
								{
									TmpObj = Inst;
									SBUtils.__Global.FreeAndNil(ref TmpObj);
									Inst = (TElCertificateLookup)TmpObj;
								}
							}
						}
						else
							IssuerCert = this.FInternalCertStorage[CertIndex];

						if (IssuerCert != null)
						{
							// The link's signature is checked against the issuer, and then the
							// handler may overrule that result.
							Valid = CurrCert.ValidateWithCA(IssuerCert);
							this.DoItemValidated(TSBCMSItemType.citCertificate, CurrCert, ref Valid, ItemValidatedHandler);
							if (!Valid)
							{
								Result = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;
								Fail = true;
								break;
							}
							else
							{

								// Option bit 8 requires revocation proof for each non-root
								// certificate. Result1 means proven good and Result2 means
								// revoked.
								if (((8) & Options) == 8)
								{
									Result1 = false;
									Result2 = false;
									// When RevIndex is past the last reference entry, neither flag
									// can be set, and the link fails with casvRevInfoNotFound.
									if (RevIndex < this.RevocationRefs.RefCount)
									{
										RV = this.RevocationRefs[RevIndex].CRLIDCount - 1;
										i1 = 0;
										if (i1 <= RV)
										{
											RV++;
											do
											{
												CRL = this.FindCRL(this.RevocationRefs[RevIndex][i1], CurrCert, CRLNeededHandler);
												if (CRL != null)
												{
													Result1 = this.CheckCertWithCRL(CurrCert, IssuerCert, CRL, ref ExpirationTime, ref Result2, Options, ItemValidatedHandler);
												}

												// Stops at the first CRL that proves either status.
												if (Result2 || Result1)
													break;

												i1++;
											}
											while (!(i1 == RV));
										}

										// If no referenced CRL decided the status, the handler is
										// asked with a null ID for any CRL that covers the
										// certificate.
										if ((Result1 == false && Result2 == false) && CRLNeededHandler != null)
										{
											CRL = null;
											CRLNeededHandler(this, null, CurrCert, ref CRL);
											if (CRL != null && this.CheckCertWithCRL(CurrCert, IssuerCert, CRL, ref ExpirationTime, ref Result2, Options, ItemValidatedHandler))
											{
												Result1 = true;
											}
										}

										// OCSP is consulted only when the CRLs decided nothing.
										if (Result1 == false && Result2 == false)
										{

											RV = this.RevocationRefs[RevIndex].OCSPIDCount - 1;
											i1 = 0;
											if (i1 <= RV)
											{
												RV++;
												do
												{
													OCSP = this.FindOCSPResponse(this.RevocationRefs[RevIndex].get_OCSPIDs(i1), CurrCert, OCSPResponseNeededHandler);
													if (OCSP != null)
													{
														Result1 = this.CheckCertWithOCSP(CurrCert, IssuerCert, OCSP, RevIndex, ref ExpirationTime, ref Result2, CertNeededHandler, Options, ItemValidatedHandler, Validator, Cert, CertTrustHandler, CRLNeededHandler, OCSPResponseNeededHandler);
													}

													if (Result1 == true || Result2 == true)
														break;

													i1++;
												}
												while (!(i1 == RV));
											}
										}

										if ((Result1 == false && Result2 == false) && OCSPResponseNeededHandler != null)
										{
											OCSP = null;
											OCSPResponseNeededHandler(this, null, CurrCert, ref OCSP);
											if (OCSP != null && this.CheckCertWithOCSP(CurrCert, IssuerCert, OCSP, RevIndex, ref ExpirationTime, ref Result2, CertNeededHandler, Options, ItemValidatedHandler, Validator, Cert, CertTrustHandler, CRLNeededHandler, OCSPResponseNeededHandler))
											{
												Result1 = true;
											}
										}
									}

									// A revoked flag outranks a good result from the same step.
									if (Result1 == false && Result2 == false)
									{
										Result = TSBCMSAdvancedSignatureValidity.casvRevInfoNotFound;
										Fail = true;
										break;
									}
									else
										if (Result2)
									{
										Result = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;
										Fail = true;
										break;
									}
								}

								// Moves up one link. RevIndex advances only for the signer's
								// chain, so the nth reference entry belongs to the nth certificate
								// counted from the end entity.
								CurrCert = IssuerCert;
								if (CmsSignatureChain)
								{
									RevIndex++;
								}
							}
						}
						else
						{
							Result = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;
							Fail = true;
							break;
						}
					}
				}
				finally
				{
					TmpObj = UsedCert;
					SBUtils.__Global.FreeAndNil(ref TmpObj);
					UsedCert = (ArrayList)TmpObj;
				}

				// Reached only when the walk ended at a self-signed certificate without failure.
				// The root's own signature is checked first. With option 64 its trust then comes
				// from the trusted store or the handler; otherwise it is trusted by default.
				if (!Fail && CurrCert != null && CurrCert.SelfSigned)
				{

					Valid = CurrCert.Validate();
					this.DoItemValidated(TSBCMSItemType.citCertificate, CurrCert, ref Valid, ItemValidatedHandler);
					if (Valid)
					{
						if (((64) & Options) == 64)
						{

							TrustFlag = false;
							if (this.FInternalTrustedCertStorage != null && this.FInternalTrustedCertStorage.IndexOf(CurrCert) >= 0)
							{
								TrustFlag = true;
							}
							else
								if (CertTrustHandler != null)
							{
								CertTrustHandler(this, CurrCert, ref TrustFlag);
							}
						}
						else
							TrustFlag = true;

						if (TrustFlag)
						{
							Result = TSBCMSAdvancedSignatureValidity.casvValid;
						}
						else
							Result = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;
					}
					else
						Result = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;
				}
			}

			return Result;
		}
		/// <summary>
		/// Returns true when the CRL, signed by IssuerCert and accepted, does not list CheckedCert
		/// and is newer than TimeToCheck, or time checks are off; TimeToCheck then advances to the
		/// CRL's ThisUpdate. A listed entry sets Revoked when its revocation date is at or before
		/// TimeToCheck, and the method returns false either way. Example: with TimeToCheck 10:00, a
		/// CRL from 12:00 without the entry gives true and moves TimeToCheck to 12:00, while a CRL
		/// from 09:00 proves nothing when option 4 is set.
		/// </summary>
		private bool CheckCertWithCRL(TElX509Certificate CheckedCert, TElX509Certificate IssuerCert, TElAbstractCRL Crl, ref DateTime TimeToCheck, /* var */ ref bool Revoked, short Options, TSBCMSItemValidatedEvent ItemValidatedHandler)
		{
			bool Result = false;
			Revoked = false;
			bool Valid = Crl.Validate(IssuerCert) == 0;
			// With time checks on, the CRL must have been issued strictly inside the issuer's
			// validity period.
			if (Valid && ((4) & Options) == 4)
			{
				Valid = (Crl.ThisUpdate > IssuerCert.ValidFrom && Crl.ThisUpdate < IssuerCert.ValidTo);
			}

			this.DoItemValidated(TSBCMSItemType.citCRL, Crl, ref Valid, ItemValidatedHandler);
			if (Valid)
			{
				TElRevocationItem RI = Crl.GetCertItem(CheckedCert);
				if ((Crl.ThisUpdate > TimeToCheck || ((4) & Options) == 0) && RI == null)
				{
					Result = true;
					TimeToCheck = Crl.ThisUpdate;
				}
				else
					if (RI != null)
				{
					// A revocation dated after TimeToCheck leaves Revoked false but still advances
					// TimeToCheck; the result stays false.
					Revoked = (RI.RevocationDate <= TimeToCheck);
					TimeToCheck = Crl.ThisUpdate;
					object TmpObj = RI;
					SBUtils.__Global.FreeAndNil(ref TmpObj);
					RI = (TElRevocationItem)TmpObj;
				}
			}

			return Result;
		}
		/// <summary>
		/// Returns true when an accepted response for CheckedCert and IssuerCert exists and its
		/// responder certificate is either IssuerCert itself or has a chain that
		/// ValidateCertificateChain accepts at the response's ProducedAt. Revoked is set when the
		/// response reports revocation at or before TimeToCheck. The response's certificate-needed
		/// event is replaced by the caller's handler during the check and restored in the finally
		/// block.
		/// </summary>
		private bool CheckCertWithOCSP(TElX509Certificate CheckedCert, TElX509Certificate IssuerCert, TElOCSPResponse Ocsp, int RevRefIndex, /* var */ ref DateTime TimeToCheck, /* var */ ref bool Revoked, TSBCMSCertificateNeededEvent CertNeededHandler, short Options, TSBCMSItemValidatedEvent ItemValidatedHandler, TElX509CertificateValidator Validator, TElX509Certificate Cert, TSBCMSCertificateTrustedEvent CertTrustHandler, TSBCMSCRLNeededEvent CRLNeededHandler, TSBCMSOCSPResponseNeededEvent OCSPResponseNeededHandler)
		{

			byte[] ch;
			byte[] ih;
			bool Result = false;
			Revoked = false;
			TSBCMSCertificateNeededEvent SavedEvent = Ocsp.OnCertificateNeeded;
			try
			{
				Ocsp.OnCertificateNeeded = CertNeededHandler;
				// Validate here may call the swapped-in handler to find the response signer.
				bool Valid = Ocsp.Validate() == TSBCMSSignatureValidity.csvValid;
				if (Valid && ((4) & Options) == 4)
				{
					Valid = (Ocsp.ProducedAt > IssuerCert.ValidFrom && Ocsp.ProducedAt < IssuerCert.ValidTo);
				}

				this.DoItemValidated(TSBCMSItemType.citOCSPResponse, Ocsp, ref Valid, ItemValidatedHandler);
				if (Valid)
				{
					int Index = Ocsp.FindResponse(CheckedCert, IssuerCert);
					if (Index >= 0)
					{
						TElOCSPSingleResponse SingleResp = Ocsp[Index];
						// A good status (0) passes when TimeToCheck is at or before ThisUpdate, or
						// strictly between ThisUpdate and a non-zero NextUpdate, or when time
						// checks are off. For example, with option 4 set, a TimeToCheck after
						// ThisUpdate and no NextUpdate fails. A revoked status (1) passes this
						// test at any revocation time, and that time is weighed below. Any other
						// status leaves the result false.
						if ((SingleResp.CertStatus == 0 && (((TimeToCheck > SingleResp.ThisUpdate && (SingleResp.NextUpdate != DateTime.FromOADate(0.0) && TimeToCheck < SingleResp.NextUpdate)) || TimeToCheck <= SingleResp.ThisUpdate) || ((4) & Options) == 0)) || (SingleResp.CertStatus == 1 && SingleResp.RevocationTime > TimeToCheck) || (SingleResp.CertStatus == 1 && SingleResp.RevocationTime <= TimeToCheck))
						{
							TElCertificateLookup Inst = new TElCertificateLookup(null);
							TElX509Certificate SearchCert;
							try
							{
								// Lookup criteria are built from what the responder ID carries: a
								// key hash, a name, or both.
								Inst.Criteria = 0;
								Inst.Options = 2;
								if ((Ocsp.ResponderID.SHA1KeyHash != null ? ((Array)Ocsp.ResponderID.SHA1KeyHash).Length : 0) > 0)
								{
									Inst.Criteria = Inst.Criteria | 2048;
									Inst.PublicKeyHash = Ocsp.ResponderID.SHA1KeyHash;
									Inst.PublicKeyHashAlgorithm = 28929;
								}

								if (Ocsp.ResponderID.Name.Count > 0)
								{
									Inst.Criteria = Inst.Criteria | 2;
									Inst.SubjectRDN.Assign(Ocsp.ResponderID.Name);
								}

								SearchCert = null;
								// The internal store is searched before the certificates embedded
								// in the response.
								Index = this.FInternalCertStorage.FindFirst(Inst);
								if (Index >= 0)
								{
									SearchCert = this.FInternalCertStorage[Index];
								}
								else
								{
									Index = Ocsp.Certificates.FindFirst(Inst);
									if (Index >= 0)
									{
										SearchCert = Ocsp.Certificates[Index];
									}
								}
							}
							finally
							{
								object TmpObj = Inst;
								SBUtils.__Global.FreeAndNil(ref TmpObj);
								Inst = (TElCertificateLookup)TmpObj;
							}

							if (SearchCert != null)
							{
								ch = SBUtils.__Global.DigestToByteArray160(SearchCert.GetHashSHA1());
								ih = SBUtils.__Global.DigestToByteArray160(IssuerCert.GetHashSHA1());
								// A responder certificate equal in size and SHA-1 hash to the
								// issuer is the issuer itself and needs no further chain. Any
								// other responder gets a full chain check using the same reference
								// entry and the response's production time.
								if (!(SearchCert.CertificateSize == IssuerCert.CertificateSize && SBUtils.__Global.CompareContent(ch, ih)))
								{
									Result = this.ValidateCertificateChain(SearchCert, false, RevRefIndex, Ocsp.ProducedAt, Validator, Options, Cert, CertTrustHandler, CertNeededHandler, CRLNeededHandler, OCSPResponseNeededHandler, ItemValidatedHandler) == TSBCMSAdvancedSignatureValidity.casvValid;
								}
								else
									Result = true;

								SBUtils.__Global.ReleaseArrays(ref ch, ref ih);
								// Only a revoked status dated at or before TimeToCheck sets
								// Revoked; a later revocation counts as good.
								if (Result && SingleResp.CertStatus == 1 && SingleResp.RevocationTime <= TimeToCheck)
								{
									Result = true;
									Revoked = true;
								}
							}
						}
					}
				}
			}
			finally
			{
				Ocsp.OnCertificateNeeded = SavedEvent;
			}

			return Result;
		}
		/// <summary>
		/// Runs the external validator at the current time rather than the signing time and maps
		/// its result to a CMS verdict. For invalid or unvalidated chains, the reason bits are
		/// tested in a fixed order and the first set bit decides; for example, reason 1|8 gives
		/// casvCertificateCorrupted. The raw result and reason are kept in FValLastValidity and
		/// FValLastReason.
		/// </summary>
		private TSBCMSAdvancedSignatureValidity ValidateWithValidator(TElX509Certificate EndEntityCert, TElX509CertificateValidator Validator)
		{
			TSBCertificateValidity ValidationResult = TSBCertificateValidity.cvOk;
			int ValidationResultEx = 0;
			Validator.Validate(EndEntityCert, null, true, DateTime.Now, ref ValidationResult, ref ValidationResultEx);
			TSBCMSAdvancedSignatureValidity Result;
			if (ValidationResult == TSBCertificateValidity.cvOk)
			{
				Result = TSBCMSAdvancedSignatureValidity.casvValid;
			}
			else
				if (ValidationResult == TSBCertificateValidity.cvSelfSigned)
			{
				Result = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;
			}
			else
				if (ValidationResult == TSBCertificateValidity.cvInvalid || ValidationResult == TSBCertificateValidity.cvChainUnvalidated)
			{
				if (((1) & ValidationResultEx) == 1)
				{
					Result = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;
				}
				else
					if (((2) & ValidationResultEx) == 2)
				{
					Result = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;
				}
				else
					if (((8) & ValidationResultEx) == 8)
				{
					Result = TSBCMSAdvancedSignatureValidity.casvCertificateExpired;
				}
				else
					if (((16) & ValidationResultEx) == 16)
				{
					Result = TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
				}
				else
					if (((32) & ValidationResultEx) == 32)
				{
					Result = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;
				}
				else
					if (((64) & ValidationResultEx) == 64)
				{
					Result = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;
				}
				else
					if (((128) & ValidationResultEx) == 128)
				{
					Result = TSBCMSAdvancedSignatureValidity.casvRevInfoNotFound;
				}
				else
					if (((1024) & ValidationResultEx) == 1024)
				{
					Result = TSBCMSAdvancedSignatureValidity.casvCertificateMalformed;
				}
				else
					if (((2048) & ValidationResultEx) == 2048)
				{
					Result = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;
				}
				else
					if (ValidationResult == TSBCertificateValidity.cvChainUnvalidated)
				{
					Result = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;
				}
				else
					Result = TSBCMSAdvancedSignatureValidity.casvUnknown;
			}
			else
				Result = TSBCMSAdvancedSignatureValidity.casvFailure;

			FValLastValidity = ValidationResult;
			FValLastReason = ValidationResultEx;
			return Result;
		}
		/// <summary>
		/// Prefixes Value with the 0x04 tag and a one-byte length, so {AA BB} becomes {04 02 AA BB}
		/// and a null input gives {04 00}. The single length byte matches the short form that
		/// UnwrapOctetString strips.
		/// </summary>
		private byte[] WrapOctetString(byte[] Value)
		{
			byte[] Result = default(byte[]);
			SBUtils.__Global.SetLength(ref Result, (Value != null ? ((Array)Value).Length : 0) + 2);
			Result[0] = 0x04;
			Result[1] = (byte)(Value != null ? ((Array)Value).Length : 0);
			SBUtils.__Global.SBMove(Value, 0, Result, 2, Value != null ? ((Array)Value).Length : 0);
			return Result;
		}
		/// <summary>
		/// Maps a hash-algorithm constant to the RSA signature OID for that hash; any constant not
		/// listed falls back to the plain RSA encryption OID.
		/// </summary>
		private byte[] GetRSASignatureOID(int HashAlg)
		{
			switch (HashAlg)
			{
				case 28929: 
					return (byte[])SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION;
				case 28930: 
					return (byte[])SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION;
				case 28931: 
					return (byte[])SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION;
				case 28932: 
					return (byte[])SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION;
				case 28933: 
					return (byte[])SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION;
				case 28934: 
					return (byte[])SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION;
				case 28935: 
					return (byte[])SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION;
				case 28946: 
					return (byte[])SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT;
				case 28944: 
					return (byte[])SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT;
				case 28945: 
					return (byte[])SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT;
				case 28943: 
					return (byte[])SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT;
				case 28947: 
					return (byte[])SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT;
				case 28948: 
					return (byte[])SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT;
				case 28949: 
					return (byte[])SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT;
				case 28950: 
					return (byte[])SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT;
				case 28951: 
					return (byte[])SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT;
				case 28952: 
					return (byte[])SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT;
				case 28953: 
					return (byte[])SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT;
				case 28954: 
					return (byte[])SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT;
				case 28936: 
					return (byte[])SBConstants.__Global.SB_OID_MD4_RSAENCRYPTION;
				case 28937: 
					return (byte[])SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160;
				default: 
					return (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION;
			}
		}
		/// <summary>
		/// Sets the signer's digest-encryption algorithm and parameters, then stores EncDigest as
		/// the encrypted digest. The algorithm family comes from the crypto object's type or, when
		/// Crypto is null, from the normalized Alg constant.
		/// </summary>
		private void SetDigestEncryptionAlgorithm(int Alg, TElPublicKeyCrypto Crypto, bool ForcePSS, TElX509Certificate Cert, byte[] EncDigest)
		{
			// Parameters are cleared first, so only the PSS branch leaves any set. If no branch
			// matches, the algorithm OID keeps its earlier value.
			FPKCS7Signer.DigestEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
			int NormalizedAlg = SBConstants.__Global.NormalizeAlgorithmConstant(Alg);
			if ((Crypto is TElRSAPublicKeyCrypto) || (Crypto == null && NormalizedAlg == 29697))
			{
				if (ForcePSS)
				{
					FPKCS7Signer.DigestEncryptionAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAPSS;
					if (Crypto != null)
					{
						// PSS parameters come from the crypto object or, without one, from the
						// certificate's RSA key material, always paired with the signature's own
						// DigestAlgorithm.
						FPKCS7Signer.DigestEncryptionAlgorithmParams = TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(this.DigestAlgorithm, (Crypto as TElRSAPublicKeyCrypto).SaltSize, (Crypto as TElRSAPublicKeyCrypto).MGFAlgorithm, (Crypto as TElRSAPublicKeyCrypto).TrailerField);
					}
					else
						FPKCS7Signer.DigestEncryptionAlgorithmParams = TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(this.DigestAlgorithm, (Cert.KeyMaterial as TElRSAKeyMaterial).SaltSize, (Cert.KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm, (Cert.KeyMaterial as TElRSAKeyMaterial).TrailerField);
				}
				else
					if (((8192) & this.SigningOptions) == 8192)
				{
					// Signing option 8192 selects the bare RSA encryption OID instead of the
					// hash-specific one.
					FPKCS7Signer.DigestEncryptionAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION;
				}
				else
				{
					FPKCS7Signer.DigestEncryptionAlgorithm = this.GetRSASignatureOID(this.DigestAlgorithm);
				}
			}
			else
				if ((Crypto is TElDSAPublicKeyCrypto) || (Crypto == null && NormalizedAlg == 29698))
			{
				FPKCS7Signer.DigestEncryptionAlgorithm = (byte[])SBConstants.__Global.SB_OID_DSA;
			}
			else
				if ((Crypto is TElECDSAPublicKeyCrypto) || (Crypto == null && (NormalizedAlg == 29702 || NormalizedAlg == 29701)))
			{
				// The ECDSA OID is derived from the digest algorithm already set on the signer, so
				// FPKCS7Signer.DigestAlgorithm must be assigned before this call.
				FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.GetOIDBySigAlgorithm(SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(21, SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm)));
			}

			FPKCS7Signer.EncryptedDigest = EncDigest;
		}

	}
}

#pragma warning restore
