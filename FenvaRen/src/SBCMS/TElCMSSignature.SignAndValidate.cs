using System;
using System.Collections;
using SBUtils;
using SBCustomCertStorage;
using SBX509;
using SBRDN;
using SBCRL;
using SBCRLStorage;
using SBPKCS7;
using SBPKCS7Utils;
using SBHashFunction;
using SBCryptoProv;
using SBCertValidator;
using SBTSPClient;
using SBOCSPClient;
using SBCMSUtils;
using SBPKICommon;
using SBDC;
using SBDCSec;

namespace SBCMS
{
	public partial class TElCMSSignature : TSBDisposableBase
	{
		/// <summary>
		/// Adds timestamp computed for the signed message (None signature).
		/// 
		/// </summary>
		/// <param name="TSPClient">TSP client that should be used.</param>
		/// <returns>
		/// Index of the added timestamp.
		/// </returns>
		public int AddContentTimestamp(TElCustomTSPClient TSPClient)
		{
			// Adds a content timestamp over the enclosing signed message's content. Returns its
			// index, or -1 if the TSP client reports success but returns an empty token; then
			// nothing is added.
			TElCMSSignature m = this;
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				__Global.TickCounter();
			}
			int result = 0;
			object parent;
			TElHashFunction hf = default;
			byte[] imprint = default;
			object o;
			int seconds = 0, fractions = 0;
			byte[] timestamp = default;
			TElCMSTimestamp ts;
			int status = 0;
			try
			{
				result = -1;
				// search for signed message
				parent = FSubject;
				// Walk up through nested signatures, such as countersignatures, until the owning
				// signed message is reached. Any other kind of subject ends the search with null.
				while (parent != null)
				{
					if (parent is TElSignedCMSMessage)
						break;
					else if (parent is TElCMSSignature)
						parent = (parent as TElCMSSignature).FSubject;
					else
						parent = null;
				}
				if (parent == null)
				{
					throw new EElCMSError(9251, "No signed data found");
				}
				// calculate content imprint
				hf = new TElHashFunction(TSPClient.HashAlgorithm, (TElCustomCryptoProvider)null);
				try
				{
					// Flag 16384 in SigningOptions is passed through to AddToDigest and changes
					// how the content is fed to the hash, so the imprint must be computed with the
					// same option set as when the signature is verified.
					m.AddToDigest(hf, (parent as TElSignedCMSMessage).FContent, (16384 & m.SigningOptions) == 16384);
					imprint = hf.Finish();
				}
				finally
				{
					// The hash object is freed through a temporary object reference because
					// FreeAndNil takes a ref object. The field is then reassigned so that it ends
					// up null.
					o = hf;
					SBUtils.__Global.FreeAndNil(ref o);
					hf = (TElHashFunction)o;
				}
				// A nonzero status is raised as error 9265 with the client's status code embedded.
				// A zero status with an empty token is not an error.
				status = TSPClient.Timestamp(imprint, out seconds, out fractions, out timestamp);
				if (status != 0)
				{
					throw new EElCMSError(9265, status, "Failed to timestamp signature (error {0})", status);
				}
				if ((timestamp != null ? timestamp.Length : 0) > 0)
				{
					ts = new TElCMSTimestamp(this, timestamp);
					ts.FTimestampType = TSBCMSTimestampType.cvtContent;
					result = FContentTimestamps.Add(ts);
				}
			}
			finally
			{
				// The imprint and token buffers are released on both the success and the failure
				// path. The stored TElCMSTimestamp keeps its own reference to the token that was
				// passed to it.
				SBUtils.__Global.ReleaseArray(ref imprint);
				SBUtils.__Global.ReleaseArray(ref timestamp);
			}
			return result;
		}
		
		/// <summary>
		/// Adds timestamp computed for the signed message (None signature).
		/// 
		/// </summary>
		/// <param name="Timestamp">The timestamp to be added.</param>
		/// <returns>
		/// Index of the added timestamp.
		/// </returns>
		public int AddContentTimestamp(byte[] Timestamp)
		{
			// No TSP request is made and the token is not checked here. The bytes are stored as
			// given and tagged as a content timestamp.
			TElCMSTimestamp ts = new TElCMSTimestamp(this, Timestamp);
			ts.FTimestampType = TSBCMSTimestampType.cvtContent;
			return FContentTimestamps.Add(ts);
		}
		
		/// <summary>
		/// Adds validation timestamp computed for the signed message (None signature).
		/// 
		/// </summary>
		/// <param name="TSPClient">TSP client used to obtain timestamp.</param>
		/// <param name="TimestampType">Type of the timestamp to be added.</param>
		/// <returns>
		/// Index of the added timestamp.
		/// </returns>
		public int AddValidationTimestamp(TElCustomTSPClient TSPClient, TSBCMSTimestampType TimestampType)
		{
			// Adds a validation timestamp of the given type. Returns the new index, or -1 when the
			// TSP client returns an empty token.
			TElCMSSignature dd = this;
			byte[] message = null;
			byte[] unsignedAttrs = null;
			byte[] validationData = null;

			SBUtils.__Global.SetLength(ref validationData, 0);
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				__Global.TickCounter();
			}
			// Only the default signature state is accepted. Any other state is reported as "No
			// signed data found".
			if (dd.State != default(TSBCMSSignatureState))
			{
				throw new EElCMSError(9251, "No signed data found");
			}
			// Content timestamps belong in a separate list and must be added through
			// AddContentTimestamp.
			if (TimestampType == TSBCMSTimestampType.cvtContent)
			{
				throw new EElCMSError(9228, "Invalid timestamp type");
			}
			// When a loaded (not newly added) archive V2 timestamp is present, only archive V2 or
			// V3 timestamps may be added after it. FNew tells timestamps created in this session
			// apart from loaded ones.
			if (!(TimestampType == TSBCMSTimestampType.cvtArchive2 || TimestampType == TSBCMSTimestampType.cvtArchive3))
			{
				for (int i = 0, stop = (dd.ValidationTimestampCount - 1); i <= stop; i++)
				{
					if (dd.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2 && 
						!dd.get_ValidationTimestamps(i).FNew)
					{
						throw new EElCMSError(9228, "Only validation timestamps of archival timestamp V2 type can be added to a signature that already contains archival timestamp(s) V2");
					}
				}
			}

			byte[] imprint = default;
			bool isnew = default;
			bool messagenew = default;
			IElPKCS7SignedDataCommon sd;
			byte[] attrNew = default;
			int index = -1;
			int status = default;
			int tspSeconds = default;
			int tspFractions = default;
			byte[] timestamp = default;
			TElCMSTimestamp ts;
			object o;
			int attrIndex;
			int size;

			try
			{
				// Archive timestamps cover the serialized message, so the signature, the signer
				// and the message are all brought to their final encoded form first. Without this
				// step the imprint would be taken over stale bytes.
				if (TimestampType == TSBCMSTimestampType.cvtArchive2 || TimestampType == TSBCMSTimestampType.cvtArchive3)
				{
					dd.BeforeSave();
					FPKCS7Signer.Recalculate();
					dd.GetMessage().BeforeSave();
					messagenew = dd.GetMessage().FNew;
					isnew = true;
					// isnew stays true only if no archive V1 or V2 timestamp exists yet.
					// PreSerialize receives this flag together with the message's FNew flag.
					for (int i = 0, stop = (dd.ValidationTimestampCount - 1); i <= stop; i++)
					{
						if (dd.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive || 
							dd.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2)
						{
							isnew = false;
							break;
						}
					}
					sd = dd.GetSignedData();
					if (sd != null)
					{
						sd.PreSerialize(messagenew, isnew);
					}
				}
				
				// The boolean argument is true for archive V2, ESC and certs-and-CRLs timestamps.
				// The call also returns the raw message bytes, the unsigned attribute bytes and
				// the validation data used below for V3.
				imprint = dd.CalculateValidationTimestampImprint(TimestampType, TSPClient.HashAlgorithm, -1,
					TimestampType == TSBCMSTimestampType.cvtArchive2 || TimestampType == TSBCMSTimestampType.cvtESC || TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs,
					ref message, ref unsignedAttrs, DateTime.FromOADate(0d), ref validationData);
				// For archive V2 and ESC timestamps without flag 256, the raw message bytes from
				// the imprint calculation are sent instead of the computed digest.
				if ((TimestampType == TSBCMSTimestampType.cvtArchive2 || TimestampType == TSBCMSTimestampType.cvtESC) && (256 & dd.SigningOptions) == 0)
				{
					imprint = SBUtils.__Global.CloneArray(message);
				}
				// For archive V2 with flag 2048, the unsigned attribute bytes are sent instead.
				// This check runs after the flag 256 check, so when both apply it overrides it.
				if (TimestampType == TSBCMSTimestampType.cvtArchive2
					&& (2048 & dd.SigningOptions) == 2048)
				{
					imprint = SBUtils.__Global.CloneArray(unsignedAttrs);
				}
				index = -1;
				status = TSPClient.Timestamp(imprint, out tspSeconds, out tspFractions, out timestamp);
				if (status != 0)
				{
					throw new EElCMSError(9265, status, "Failed to timestamp signature (error {0})", status);
				}
				if ((timestamp != null ? timestamp.Length : 0) > 0)
				{
					// An archive V3 token is re-encoded so that it carries the hash index
					// attribute holding validationData. Flag 32768 picks the older hash-index OID;
					// otherwise the V2 OID is used.
					if (TimestampType == TSBCMSTimestampType.cvtArchive3)
					{
						SBPKCS7.TElPKCS7Message m = new SBPKCS7.TElPKCS7Message();
						try
						{
							status = m.LoadFromBuffer(timestamp);
							if (status == 0)
							{
								if ((32768 & dd.SigningOptions) == 32768)
								{
									attrNew = (byte[])SBConstants.__Global.SB_OID_ATSHASHINDEX;
								}
								else
								{
									attrNew = (byte[])SBConstants.__Global.SB_OID_ATSHASHINDEXV2;
								}
								if (m.ContentType == TSBPKCS7ContentType.ctSignedData && (m.SignedData.SignerCount > 0))
								{
									// The attribute is appended after the token's existing
									// unauthenticated attributes. Growing Count by one gives the
									// new slot its index. For example, 2 existing attributes put
									// the new one at index 2.
									attrIndex = m.SignedData[0].UnauthenticatedAttributes.Count;
									m.SignedData[0].UnauthenticatedAttributes.Count = (attrIndex + 1);
									m.SignedData[0].UnauthenticatedAttributes[attrIndex] = attrNew;
									m.SignedData[0].UnauthenticatedAttributes.get_Values(attrIndex).Add(validationData);
									size = 0;
									// This is a two-pass save. The first call with size 0 reports
									// the required size, the buffer is resized to it, and the
									// second call writes the bytes, with the final trim matching
									// the written length.
									m.SaveToBuffer(ref timestamp, ref size);
									SBUtils.__Global.SetLength(ref timestamp, size);
									m.SaveToBuffer(ref timestamp, ref size);
									SBUtils.__Global.SetLength(ref timestamp, size);
								}
								else if (m.ContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData && (m.SignedAndEnvelopedData.SignerCount > 0))
								{
									attrIndex = m.SignedAndEnvelopedData.get_Signers(0).UnauthenticatedAttributes.Count;
									m.SignedAndEnvelopedData.get_Signers(0).UnauthenticatedAttributes.Count = (attrIndex + 1);
									m.SignedAndEnvelopedData.get_Signers(0).UnauthenticatedAttributes[attrIndex] = attrNew;
									m.SignedAndEnvelopedData.get_Signers(0).UnauthenticatedAttributes.get_Values(attrIndex).Add(validationData);
									size = 0;
									m.SaveToBuffer(ref timestamp, ref size);
									SBUtils.__Global.SetLength(ref timestamp, size);
									m.SaveToBuffer(ref timestamp, ref size);
									SBUtils.__Global.SetLength(ref timestamp, size);
								}
								else
								{
									// A V3 token that is neither signed data nor
									// signed-and-enveloped data with at least one signer cannot
									// carry the attribute and is rejected.
									throw new EElCMSError(9229, "Invalid timestamp");
								}
							}
							else
							{
								throw new EElCMSError(9229, status, "Invalid timestamp");
							}
						}
						finally
						{
							o = m;
							SBUtils.__Global.FreeAndNil(ref o);
							m = (SBPKCS7.TElPKCS7Message)o;
						}
					}
					ts = new TElCMSTimestamp(this, timestamp);
					ts.FTimestampType = TimestampType;
					// Marking the timestamp as new lets RemoveValidationTimestamp and the archive
					// V2 check above tell it apart from loaded timestamps.
					ts.FNew = true;
					index = FValidationTimestamps.Add(ts);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref imprint);
				SBUtils.__Global.ReleaseArray(ref timestamp);
				SBUtils.__Global.ReleaseArray(ref message);
				SBUtils.__Global.ReleaseArray(ref unsignedAttrs);
			}
			return index;
		}
		
		/// <summary>
		/// Adds all data necessary to validate the signature.
		/// 
		/// </summary>
		/// <param name="Chain">Certificate chain (list of certificates leading to a trusted root).</param>
		/// <param name="CRLs">CRL lists to be used for checking revocation status of the certificates.</param>
		/// <param name="OCSPResponses">OCSP responses to be used for checking revocation status of the certificates.</param>
		/// <param name="ReferencesOnly">If true, only references are added (otherwise validation data is included).</param>
		public void AddCompleteValidationData(TElCustomCertStorage Chain, TElMemoryCRLStorage CRLs, ArrayList OCSPResponses, bool ReferencesOnly = true)
		{
			// Builds certificate and revocation references, and optionally their values, for the
			// signer's chain, ending at a self-signed certificate. Existing revocation refs and
			// values are cleared first, so repeated calls replace them. Certificate refs are not
			// cleared.
			TElCMSSignature p = this;
			FRevocationRefs.Clear();
			FRevocationValues.Clear();
			FRevocationRefs.Included = false;
			FRevocationValues.Included = false;
			ArrayList certs = new ArrayList();
			ArrayList crlLists = new ArrayList();
			ArrayList ocspLists = new ArrayList();
			int signerIndex;
			object o;
			try
			{
				TElCertificateLookup cl = new TElCertificateLookup(null);
				try
				{
					// find the signer certificate
					cl.Options = 2;
					cl.SubjectRDN.Assign(p.Signer.Issuer);
					cl.Criteria = 2;
					signerIndex = Chain.FindFirst(cl);
				}
				finally
				{
					o = cl;
					SBUtils.__Global.FreeAndNil(ref o);
					cl = (TElCertificateLookup)o;
				}
				if (signerIndex < 0)
				{
					throw new EElCMSError(9284, "Certificate chain is not complete");
				}
				// Index 0 of crlLists and ocspLists holds revocation data for the signer's own
				// certificate. Index i+1 holds data for certs[i]. The reference-building loop
				// below depends on this off-by-one pairing.
				ArrayList crls = new ArrayList();
				for (int i = 0, stop = (CRLs.Count - 1); i <= stop; i++)
				{
					if (SBRDN.__Global.CompareRDN(CRLs[i].Issuer, p.Signer.Issuer))
					{
						crls.Add(CRLs[i]);
					}
				}
				crlLists.Add(crls);
				// fill OCSP
				crls = new ArrayList();
				for (int i = 0, stop = (OCSPResponses.Count - 1); i <= stop; i++)
				{
					// find the corresponding responce
					int respIndex = (OCSPResponses[i] as TElOCSPResponse).FindResponse(p.Signer, Chain[signerIndex]);
					if (respIndex >= 0)
					{
						crls.Add(OCSPResponses[i]);
					}
				}
				ocspLists.Add(crls);
				// find chain
				ArrayList pathValidated = new ArrayList();
				try
				{
					// Walks issuer by issuer. A missing issuer fails with 9284, and revisiting a
					// certificate fails with 9283, which stops cycles in the chain. The walk stops
					// only at a self-signed certificate.
					do
					{
						// find the corresponding certificate
						if (signerIndex < 0)
						{
							throw new EElCMSError(9284, "Certificate chain is not complete");
						}
						if (pathValidated.IndexOf(Chain[signerIndex]) != -1)
						{
							throw new EElCMSError(9283, "Bad certificate chain");
						}
						// add the corresponding certificate
						certs.Add(Chain[signerIndex]);
						pathValidated.Add(Chain[signerIndex]);
						// add the corresponding CRls
						crls = new ArrayList();
						for (int i = 0, stop = (CRLs.Count - 1); i <= stop; i++)
						{
							if (SBRDN.__Global.CompareRDN(CRLs[i].Issuer, Chain[signerIndex].IssuerRDN))
							{
								crls.Add(CRLs[i]);
							}
						}
						crlLists.Add(crls);
						// find the issuer
						int issuerIndex = Chain.GetIssuerCertificate(Chain[signerIndex]);
						// The issuer may be missing. A null issuer is still passed to FindResponse
						// so that responses for the last certificate can be matched before the
						// next pass raises 9284.
						TElX509Certificate cert = (issuerIndex < 0) ? null : Chain[issuerIndex];
						// find the OCSP responces
						crls = new ArrayList();
						for (int i = 0, stop = (OCSPResponses.Count - 1); i <= stop; i++)
						{
							// find the corresponding responce
							int respIndex = (OCSPResponses[i] as TElOCSPResponse).FindResponse(Chain[signerIndex], cert);
							if (respIndex >= 0)
							{
								crls.Add(OCSPResponses[i]);
							}
						}
						ocspLists.Add(crls);
						if (Chain[signerIndex].SelfSigned)
							break;
						signerIndex = issuerIndex;
					} while (true);
				}
				finally
				{
					o = pathValidated;
					SBUtils.__Global.FreeAndNil(ref o);
					pathValidated = (ArrayList)o;
				}
				FCertificateRefs.Included = true;
				FRevocationRefs.Included = true;
				// The first revocation ref covers the signer itself and has no certificate ref of
				// its own. After it, each chain certificate adds one certificate ref and one
				// revocation ref. For example, a 3-certificate chain gives 3 certificate refs and
				// 4 revocation refs.
				signerIndex = FRevocationRefs.Add();
				FRevocationRefs[signerIndex].Import(crlLists[0] as ArrayList, ocspLists[0] as ArrayList);
				for (int i = 0, stop = (certs.Count - 1); i <= stop; i++)
				{
					signerIndex = FCertificateRefs.Add();
					FCertificateRefs[signerIndex].Import(certs[i] as TElX509Certificate, 28929);
					signerIndex = FRevocationRefs.Add();
					FRevocationRefs[signerIndex].Import(crlLists[i + 1] as ArrayList, ocspLists[i + 1] as ArrayList);
				}
				if (!(ReferencesOnly))
				{
					FRevocationValues.Included = true;
					for (int i = 0, stop = (certs.Count - 1); i <= stop; i++)
					{
						FCertificateValues.Add(certs[i] as TElX509Certificate, true);
						// Revocation values are taken from lists 0 to certs.Count-1, so the
						// signer's own list is included and the list at the last index
						// (certs.Count) is not added.
						crls = (crlLists[i] as ArrayList);
						for (int j = 0, stop1 = (crls.Count - 1); j <= stop1; j++)
						{
							signerIndex = FRevocationValues.AddCRL();
							FRevocationValues[signerIndex].Assign(crls[j] as TElAbstractCRL);
						}
						crls = (ocspLists[i] as ArrayList);
						for (int j = 0, stop1 = (crls.Count - 1); j <= stop1; j++)
						{
							signerIndex = FRevocationValues.AddOCSPResponse();
							FRevocationValues.get_OCSPResponses(signerIndex).Assign(crls[j] as TElOCSPResponse);
						}
					}
				}
			}
			finally
			{
				o = certs;
				SBUtils.__Global.FreeAndNil(ref o);
				certs = (ArrayList)o;
				o = crlLists;
				SBUtils.__Global.FreeAndNil(ref o);
				crlLists = (ArrayList)o;
				o = ocspLists;
				SBUtils.__Global.FreeAndNil(ref o);
				ocspLists = (ArrayList)o;
			}
		}
		
		/// <summary>
		/// Incremental form of AddCompleteValidationData. The first call must pass a null Cert and
		/// supplies the signer's own revocation data. Each later call adds one chain certificate
		/// together with its revocation data.
		/// </summary>
		public void AddCompleteValidationDataItem(TElX509Certificate Cert, TElMemoryCRLStorage CRLs, ArrayList OCSPResponses, bool ReferencesOnly = true)
		{
			FCertificateRefs.Included = true;
			FRevocationRefs.Included = true;
			FRevocationValues.Included = !ReferencesOnly;
			// A call counts as the first when no certificate refs and no revocation refs exist
			// yet. Passing a certificate at that point is rejected with 9224.
			if ((FCertificateRefs.CertIDCount == 0 && FRevocationRefs.RefCount == 0) && (Cert != null))
			{
				throw new EElCMSError(9224, "Empty certificate object is expected on the first call to this method");
			}
			int index = FRevocationRefs.Add();
			FRevocationRefs[index].Import2(CRLs, OCSPResponses);
			if (Cert != null)
			{
				index = FCertificateRefs.Add();
				FCertificateRefs[index].Import(Cert, 28929);
			}
			if (!(ReferencesOnly))
			{
				FRevocationValues.Included = true;
				if (Cert != null)
				{
					FCertificateValues.Add(Cert, true);
				}
				for (int i = 0, stop = (CRLs.Count - 1); i <= stop; i++)
				{
					index = FRevocationValues.AddCRL();
					FRevocationValues[index].Assign(CRLs[i]);
				}
				for (int i = 0, stop = (OCSPResponses.Count - 1); i <= stop; i++)
				{
					index = FRevocationValues.AddOCSPResponse();
					FRevocationValues.get_OCSPResponses(index).Assign(OCSPResponses[i] as TElOCSPResponse);
				}
			}
		}
		
		/// <summary>
		/// Removes one of the countersignatures.
		/// 
		/// </summary>
		/// <param name="Index">Index of countersignature to be removed (0-based). </param>
		public void RemoveCountersignature(int Index)
		{
			(FCountersignatures[Index] as TElCMSSignature).Free();
			// The element is freed before it is removed. The index must be valid, because
			// otherwise the indexer throws before anything is changed.
			FCountersignatures.RemoveAt(Index);
		}
		
		/// <summary>
		/// Removes one of the timestamps.
		/// 
		/// </summary>
		/// <param name="Index">Index of timestamp to be removed.</param>
		public void RemoveTimestamp(int Index)
		{
			(FTimestamps[Index] as TElCMSTimestamp).Free();
			FTimestamps.RemoveAt(Index);
		}
		
		/// <summary>
		/// Removes one of the timestamps.
		/// 
		/// </summary>
		/// <param name="Index">Index of timestamp to be removed.</param>
		public void RemoveContentTimestamp(int Index)
		{
			(FContentTimestamps[Index] as TElCMSTimestamp).Free();
			FContentTimestamps.RemoveAt(Index);
		}
		
		/// <summary>
		/// Removes one of the timestamps.
		/// 
		/// </summary>
		/// <param name="Index">Index of timestamp to be removed.</param>
		public void RemoveValidationTimestamp(int Index)
		{
			// Removing a loaded validation timestamp means the stored unsigned attributes can no
			// longer be written back unchanged, so preservation is turned off. Removing one that
			// was added in this session leaves preservation as it is.
			if (!(FValidationTimestamps[Index] as TElCMSTimestamp).FNew)
			{
				FPreserveUnsignedAttributes = false;
			}
			(FValidationTimestamps[Index] as TElCMSTimestamp).Free();
			FValidationTimestamps.RemoveAt(Index);
		}
		
		
		/// <summary>
		/// Clears the list of countersignatures.
		/// </summary>
		public void ClearCountersignatures()
		{
			for (int i = 0, stop = (FCountersignatures.Count - 1); i <= stop; i++)
			{
				(FCountersignatures[i] as TElCMSSignature).Free();
			}
			FCountersignatures.Clear();
		}
		
		/// <summary>
		/// Clears the list of timestamps.
		/// </summary>
		public void ClearTimestamps()
		{
			for (int i = 0, stop = (FTimestamps.Count - 1); i <= stop; i++)
			{
				(FTimestamps[i] as TElCMSTimestamp).Free();
			}
			FTimestamps.Clear();
		}
		
		/// <summary>
		/// Clears the list of timestamps.
		/// </summary>
		public void ClearContentTimestamps()
		{
			for (int i = 0, stop = (FContentTimestamps.Count - 1); i <= stop; i++)
			{
				(FContentTimestamps[i] as TElCMSTimestamp).Free();
			}
			FContentTimestamps.Clear();
		}
		
		/// <summary>
		/// Clears the list of timestamps.
		/// </summary>
		public void ClearValidationTimestamps()
		{
			// Clearing always turns off preservation of unsigned attributes, even when the list is
			// empty or holds only new timestamps.
			FPreserveUnsignedAttributes = false;
			for (int i = 0, stop = (FValidationTimestamps.Count - 1); i <= stop; i++)
			{
				(FValidationTimestamps[i] as TElCMSTimestamp).Free();
			}
			FValidationTimestamps.Clear();
		}
		
		/// <summary>
		/// Signs the message.
		/// 
		/// </summary>
		/// <param name="Cert">The signer certificate.</param>
		/// <param name="Chain">List of certificates that can be used for signing the signature.</param>
		public void Sign(TElX509Certificate Cert, TElCustomCertStorage Chain = null)
		{
			TElCMSSignature a = this;
			// This is local signing: no remote callback, no external hashing and no parameter.
			a.InternalSign(Cert, Chain, false, null, false, null);
		}
		
		/// <summary>
		/// Signs the message, using the remote signing feature (e.g. signature computed remotely). 
		/// 
		/// </summary>
		/// <param name="Cert">The certificate to be used for signing the message.</param>
		/// <param name="SignCallback">The signing procedure.</param>
		/// <param name="Param">Parameter passed to signing delegate (usually, TElCertificateStorage-derived object). This object must not be destroyed while any signing operation is in progress.</param>
		/// <param name="Chain">List of certificates that can be used for signing the message.</param>
		public void SignRemote(TElX509Certificate Cert, TSBCMSRemoteSignCallback SignCallback, object Param, TElCustomCertStorage Chain = null)
		{
			TElCMSSignature a = this;
			// The short overload always asks for the hash to be computed locally
			// (ExternalHashCalculation is false).
			a.SignRemote(Cert, SignCallback, false, Param, Chain);
		}
		
		/// <summary>
		/// Signs the message, using the remote signing feature (e.g. signature computed remotely). 
		/// 
		/// </summary>
		/// <param name="Cert">The certificate to be used for signing the message.</param>
		/// <param name="SignCallback">The signing procedure.</param>
		/// <param name="ExternalHashCalculation">Specifies whether or not the hash is calculated inside the remote signing provider.</param>
		/// <param name="Param">Parameter passed to signing delegate (usually, TElCertificateStorage-derived object). This object must not be destroyed while any signing operation is in progress.</param>
		/// <param name="Chain">List of certificates that can be used for signing the message.</param>
		public void SignRemote(TElX509Certificate Cert, TSBCMSRemoteSignCallback SignCallback, bool ExternalHashCalculation, object Param, TElCustomCertStorage Chain = null)
		{
			TElCMSSignature a = this;
			a.InternalSign(Cert, Chain, true, SignCallback, ExternalHashCalculation, Param);
		}
		
		/// <summary>
		/// Validates the signature message (without verifying the actual integrity of the signer's certificate). 
		/// </summary>
		public TSBCMSSignatureValidity Validate()
		{
			TElCMSSignature b = this;
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				__Global.TickCounter();
			}
			// The advanced result is kept in step with the basic result. A value not covered by
			// the switch leaves FLastValidationResult unchanged.
			TSBCMSSignatureValidity result = b.InternalValidate(FOnCertificateNeeded);
			switch (result)
			{
				case TSBCMSSignatureValidity.csvValid:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvValid;
					break;
				case TSBCMSSignatureValidity.csvInvalid:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
					break;
				case TSBCMSSignatureValidity.csvSignerNotFound:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
					break;
				case TSBCMSSignatureValidity.csvGeneralFailure:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvFailure;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Validates the signature message, and returns a more detailed error than <see cref="SBCMS.TElCMSSignature.Validate">Validate</see> (without verifying the actual integrity of the signer's certificate). 
		/// </summary>
		public TSBCMSAdvancedSignatureValidity Validate(short Options)
		{
			TElCMSSignature a = this;
			return a.Validate(null, Options);
		}
		
		/// <summary>
		/// Validates the signature message, and returns a more detailed error than Validate (without verifying the actual integrity of the signer's certificate). 
		/// </summary>
		public TSBCMSAdvancedSignatureValidity Validate(TElX509CertificateValidator Validator, short Options)
		{
			TElCMSSignature f = this;
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				__Global.TickCounter();
			}
			TElSignedCMSMessage sm = f.GetMessage();
			if (sm == null)
			{
				throw new EElCMSError(9251, "No signed message found");
			}
			// Temporary storages collect the message's certificates for the duration of validation
			// and are exposed through FInternalCertStorage for the child callbacks. Both fields
			// are reset to null in the finally blocks, so FindSigningCertificate sees them only
			// while validation is running.
			TElMemoryCertStorage certStorage = new TElMemoryCertStorage(null);
			TElMemoryCertStorage trustedCertStorage;
			TSBCMSAdvancedSignatureValidity result;
			object obj;
			try
			{
				trustedCertStorage = new TElMemoryCertStorage(null);
				try
				{
					FInternalCertStorage = certStorage;
					FInternalTrustedCertStorage = trustedCertStorage;
					sm.ExtractAllCertificates(certStorage);
					if (Validator != null)
					{
						f.PrepareValidator(sm, Validator, Options);
					}
					result = f.InternalValidate(certStorage, trustedCertStorage, HandleChildrenCertificateNeeded, HandleChildrenIsCertificateTrusted, HandleChildrenCRLNeeded, HandleChildrenOCSPResponseNeeded, HandleChildrenItemValidated, Options, Validator);
				}
				finally
				{
					obj = trustedCertStorage;
					SBUtils.__Global.FreeAndNil(ref obj);
					trustedCertStorage = (TElMemoryCertStorage)obj;
					FInternalTrustedCertStorage = null;
				}
			}
			finally
			{
				obj = certStorage;
				SBUtils.__Global.FreeAndNil(ref obj);
				certStorage = (TElMemoryCertStorage)obj;
				FInternalCertStorage = null;
			}
			return result;
		}
		
		/// <summary>
		/// Returns underlying signed CMS message object. 
		/// </summary>
		public TElSignedCMSMessage GetSignedCMSMessage()
		{
			TElCMSSignature a = this;
			return a.GetMessage();
		}
		
		public TElX509Certificate FindSigningCertificate(TSBCMSCertificateNeededEvent CertNeededHandler)
		{
			TElCMSSignature e = this;
			TElX509Certificate result = null;
			object o = this;
			// Searches outward from this signature through its certificate values, the internal
			// storage, timestamp certificates and finally the message's certificates and cert
			// storage. The first match wins.
			while (true)
			{
				if (o is TElCMSSignature)
				{
					result = e.LocateCertificate((o as TElCMSSignature).CertificateValues);
					if (result != null)
						break;
					if (FInternalCertStorage != null)
					{
						result = e.LocateCertificate(FInternalCertStorage);
						if (result != null)
							break;
					}
					o = (o as TElCMSSignature).FSubject;
				}
				else
				{
					if (o is TElCMSTimestamp)
					{
						result = e.LocateCertificate((o as TElCMSTimestamp).Certificates);
						if (result != null)
							break;
						o = (o as TElCMSTimestamp).FSubject;
					}
					else if (o is TElSignedCMSMessage)
					{
						result = e.LocateCertificate((o as TElSignedCMSMessage).Certificates);
						if (result == null)
							result = e.LocateCertificate((o as TElSignedCMSMessage).CertStorage);
						break;
					}
					else
						break;
				}
			}
			// The handler is consulted only when the local search fails. Flag 1024 adds option 4
			// to the lookup. The lookup criteria follow how the signer is identified: by issuer
			// and serial number, or by subject key identifier.
			if (result == null && CertNeededHandler != null)
			{
				TElCertificateLookup cl = new TElCertificateLookup(null);
				try
				{
					cl.Options = 2;
					if ((1024 & FSigningOptions) == 1024)
					{
						cl.Options = (short)(cl.Options | 4);
					}
					if (FPKCS7Signer.Issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber)
					{
						cl.Criteria = 1025;
						cl.IssuerRDN.Assign(FPKCS7Signer.Issuer.Issuer);
						cl.SerialNumber = FPKCS7Signer.Issuer.SerialNumber;
					}
					else
					{
						cl.Criteria = 128;
						cl.SubjectKeyIdentifier = FPKCS7Signer.Issuer.SubjectKeyIdentifier;
					}
					CertNeededHandler(this, cl, ref result);
				}
				finally
				{
					object o1 = cl;
					SBUtils.__Global.FreeAndNil(ref o1);
					cl = (TElCertificateLookup)o1;
				}
			}
			return result;
		}
		
		public TElX509Certificate FindSigningCertificate()
		{
			TElCMSSignature a = this;
			return a.FindSigningCertificate(HandleCertNeededEmpty);
		}
		
		/// <summary>
		/// Initiates asynchronous signature computation process.
		/// Based on value of FSelf.FSigningOptions and signing certificate type, signing the derived object
		/// is implemented either with PKCS#7 or non-PKCS#7 signature scheme.
		/// 
		/// </summary>
		/// <param name="Cert">The signer certificate.</param>
		/// <param name="Chain">List of certificates that can be used for signing the message (e.g. signer certificate chain).</param>
		/// <param name="State">The asynchronous state object to be used when calculating the signature.</param>
		public void InitiateAsyncSign(TElX509Certificate Cert, TElCustomCertStorage Chain, ref TElDCAsyncState State)
		{
			TElCMSSignature a = this;
			a.InitiateAsyncSignPKCS1(Cert, Chain, null, SBUtils.__Global.EmptyArray(), ref State);
		}
		
		/// <summary>
		/// Initiates asynchronous signature computation process.
		/// If Pars is not <see langword="null"/>, its <see cref="SBDCSec.TElDCParameters.AsyncSignMethod">AsyncSignMethod</see> is used. Otherwise, 
		/// based on value of FSelf.FSigningOptions and signing certificate type, signing the derived object
		/// is implemented either with PKCS#7 or non-PKCS#7 signature scheme. 
		/// 
		/// </summary>
		/// <param name="Cert">The signer certificate.</param>
		/// <param name="Chain">List of certificates that can be used for signing the message (e.g. signer certificate chain).</param>
		/// <param name="Pars">Additional signing options. Can be <see langword="null"/>.</param>
		/// <param name="State">The asynchronous state object to be used when calculating the signature.</param>
		public void InitiateAsyncSign(TElX509Certificate Cert, TElCustomCertStorage Chain, TElDCParameters Pars, ref TElDCAsyncState State)
		{
			TElCMSSignature a = this;
			// Without Pars the default selection of the signing method is used. Otherwise any
			// method other than PKCS1 or PKCS7 is rejected.
			if (Pars == null)
			{
				a.InitiateAsyncSign(Cert, Chain, ref State);
			}
			else if (Pars.AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS1)
			{
				a.InitiateAsyncSignPKCS1(Cert, Chain, Pars, SBUtils.__Global.EmptyArray(), ref State);
			}
			else if (Pars.AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7)
			{
				a.InitiateAsyncSignPKCS7(Pars, SBUtils.__Global.EmptyArray(), ref State);
			}
			else
			{
				throw new EElCMSError("Unsupported async signing method");
			}
		}
		
		/// <summary>
		/// Initiates asynchronous signature computation process.
		/// Based on value of FSelf.FSigningOptions and signing certificate type, signing the derived object
		/// is implemented either with PKCS#7 or non-PKCS#7 signature scheme.
		/// 
		/// </summary>
		/// <param name="State">The asynchronous state object to be used when calculating the signature.</param>
		public void InitiateAsyncSign(ref TElDCAsyncState State)
		{
			TElCMSSignature a = this;
			a.InitiateAsyncSign(null, null, ref State);
		}
		
		/// <summary>
		/// Initiates asynchronous signature computation process.
		/// Based on value of FSelf.FSigningOptions and signing certificate type, signing the derived object
		/// is implemented either with PKCS#7 or non-PKCS#7 signature scheme.
		/// 
		/// </summary>
		/// <param name="AsyncSignMethod">The method for asynchronous calculation of signature.</param>
		/// <param name="State">The asynchronous state object to be used when calculating the signature.</param>
		public void InitiateAsyncSign(TSBDCAsyncSignMethod AsyncSignMethod, ref TElDCAsyncState State)
		{
			TElCMSSignature a = this;
			if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS1)
			{
				a.InitiateAsyncSignPKCS1(null, null, null, SBUtils.__Global.EmptyArray(), ref State);
			}
			else if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7)
			{
				a.InitiateAsyncSignPKCS7(null, SBUtils.__Global.EmptyArray(), ref State);
			}
			else
			{
				throw new EElCMSError("Unsupported async signing method");
			}
		}
		
		/// <summary>
		/// Initiates asynchronous signature computation process.
		/// If Pars is not <see langword="null"/>, its <see cref="SBDCSec.TElDCParameters.AsyncSignMethod">AsyncSignMethod</see> is used. Otherwise, 
		/// based on value of FSelf.FSigningOptions and signing certificate type, signing the derived object
		/// is implemented either with PKCS#7 or non-PKCS#7 signature scheme.
		/// 
		/// </summary>
		/// <param name="Pars">Additional parameters for algorithm specific signing. Can be <see langword="null"/>.</param>
		/// <param name="State">The asynchronous state object to be used when calculating the signature.</param>
		public void InitiateAsyncSign(TElDCParameters Pars, ref TElDCAsyncState State)
		{
			TElCMSSignature a = this;
			a.InitiateAsyncSign(null, null, Pars, ref State);
		}
		
		/// <summary>
		/// Initiates asynchronous signature computation process.
		/// If Pars is not <see langword="null"/>, its <see cref="SBDCSec.TElDCParameters.AsyncSignMethod">AsyncSignMethod</see> is used. Otherwise, 
		/// based on value of FSelf.FSigningOptions and signing certificate type, signing the derived object
		/// is implemented either with PKCS#7 or non-PKCS#7 signature scheme. Note that additional data
		/// will be ignored if PKCS#7 signature schema is used.
		/// 
		/// </summary>
		/// <param name="Pars">Additional parameters for algorithm specific signing. Can be <see langword="null"/>.</param>
		/// <param name="AsyncSignMethod">The additional settings for asynchronous signature calculation. Ignored if Pars is not <see langword="null"/>.</param>
		/// <param name="AdditionalData">Additional data that must be signed (it is used for non-PKCS#7 signature formats).</param>
		/// <param name="State">The asynchronous state object to be used when calculating the signature.</param>
		public void InitiateAsyncSign(TElDCParameters Pars, TSBDCAsyncSignMethod AsyncSignMethod, byte [] AdditionalData, ref TElDCAsyncState State)
		{
			TElCMSSignature a = this;
			a.InitiateAsyncSign(null, null, Pars, AsyncSignMethod, AdditionalData, ref State);
		}
		
		/// <summary>
		/// Initiates asynchronous signature computation process.
		/// If Pars is not <see langword="null"/>, its <see cref="SBDCSec.TElDCParameters.AsyncSignMethod">AsyncSignMethod</see> is used. Otherwise, 
		/// based on value of FSelf.FSigningOptions and signing certificate type, signing the derived object
		/// is implemented either with PKCS#7 or non-PKCS#7 signature scheme. Note that additional data
		/// will be ignored if PKCS#7 signature schema is used.
		/// 
		/// </summary>
		/// <param name="Cert">The signer certificate.</param>
		/// <param name="Chain">List of certificates that can be used for signing the message (e.g. signer certificate chain).</param>
		/// <param name="Pars">Additional signing options. Can be <see langword="null"/>.</param>
		/// <param name="AsyncSignMethod">The method for asynchronous calculation of signature. Ignored if Pars is not <see langword="null"/>.</param>
		/// <param name="AdditionalData">Additional data that must be signed (it is used for non-PKCS#7 signature formats).</param>
		/// <param name="State">The asynchronous state object to be used when calculating the signature.</param>
		public void InitiateAsyncSign(TElX509Certificate Cert, TElCustomCertStorage Chain, TElDCParameters Pars, TSBDCAsyncSignMethod AsyncSignMethod, byte [] AdditionalData, ref TElDCAsyncState State)
		{
			TElCMSSignature a = this;
			if (Pars != null)
			{
				// When Pars is given, its method takes precedence over the AsyncSignMethod
				// argument.
				AsyncSignMethod = Pars.AsyncSignMethod;
			}
			if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS1)
			{
				a.InitiateAsyncSignPKCS1(Cert, Chain, Pars, AdditionalData, ref State);
			}
			else if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7)
			{
				// The PKCS7 path receives no certificate or chain. Cert and Chain are used only by
				// the PKCS1 path.
				a.InitiateAsyncSignPKCS7(Pars, AdditionalData, ref State);
			}
			else
			{
				throw new EElCMSError("Unsupported async signing method");
			}
		}
	}
}
