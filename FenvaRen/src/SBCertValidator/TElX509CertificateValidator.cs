/*
 * Validates X.509 certificates by walking the issuer graph one tree level at a time, starting at
 * the given certificate and moving up through every candidate CA. For each certificate it checks
 * blocking, trust, hash algorithm strength, validity period, CA constraints and signature, and
 * runs revocation checks through CRLs and OCSP. Candidate issuers come from caller storages, a
 * process-wide certificate cache, the certificate's own chain, trusted and known storages, system
 * stores and, as a last resort, online retrieval through pooled retrievers. The public Validate*
 * entry points reset per-run state and then call InternalValidate. CRL and OCSP signer checks call
 * InternalValidate again and share one ValidationStack list so that cycles are detected. Per-CA
 * and per-level results are merged by FilterResults according to the cross-certification strategy,
 * and event handlers can replace retrievers, supply missing CAs or CRLs, and override outcomes.
 */
using System;
using System.ComponentModel;
using SBCRL;
using SBCRLStorage;
using SBOCSPClient;
using SBCertRetriever;
using SBCustomCertStorage;
using System.Collections;
using SBRDN;
using SBX509;
using SBWinCertStorage;
using SBX509Ext;
using SBConstants;
using SBTypes;

namespace SBCertValidator
{
	/// <summary>
	/// Component that holds the validation settings, the caller-supplied storages, the pools of CRL
	/// retrievers, OCSP clients and certificate retrievers, and the record of certificates, CRLs
	/// and OCSP responses used in the last run; it is not reentrant, because a run resets shared
	/// fields such as FChainCertificates, FValidationStart and FCurrentValidityMoment.
	/// </summary>
	[PopulateAsyncMethods(true)]
	[ToolboxItem(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElX509CertificateValidator : SBUtils.TSBControlBase
	{
			/// <summary>
			/// Moment of the current Validate or ValidateForSSL call; FindSignerCertificate and
			/// FindCA use it to pick a fresh cached validation result for issuer candidates taken
			/// from the global cache.
			/// </summary>
			protected internal DateTime FCurrentValidityMoment;
			protected internal bool FCacheValidationResults;
			/// <summary>
			/// Pools of retrievers and clients; the Get* methods remove an entry while it is in
			/// use, and the callers add it back in a finally block, so a retriever found through a
			/// manager also joins the pool after its first use.
			/// </summary>
			protected internal ArrayList FCRLRetrievers;
			protected internal ArrayList FOCSPClients;
			protected internal ArrayList FCertificateRetrievers;
			/// <summary>
			/// Certificates imported from Certificate.Chain during InternalValidate; it is cleared
			/// at the start of each Validate call and searched for issuers and CRL signers.
			/// </summary>
			protected internal TElMemoryCertStorage FChainCertificates;
			/// <summary>
			/// CA certificates retrieved online or supplied through OnCACertificateNeeded; unlike
			/// FChainCertificates it is not cleared between Validate calls, so they stay available
			/// as issuer candidates for later runs.
			/// </summary>
			protected internal TElMemoryCertStorage FCachedCACertificates;
			/// <summary>
			/// Lists of caller-owned storages; ClearTrustedCertificates and the other Clear*
			/// methods only empty the lists and never free the storages in them.
			/// </summary>
			protected internal ArrayList FTrustedCertificates;
			protected internal ArrayList FBlockedCertificates;
			protected internal ArrayList FKnownCertificates;
			protected internal ArrayList FKnownCRLs;
			/// <summary>
			/// Holds copies made by AddKnownOCSPResponses, which this object owns and frees in
			/// ClearKnownOCSPResponses.
			/// </summary>
			protected internal ArrayList FKnownOCSPResponses;
			/// <summary>
			/// Record of what the last run touched, exposed through UsedCertificates, UsedCRLs and
			/// UsedOCSPResponses; FUsedOCSPResponses owns its entries, while the other two are only
			/// cleared.
			/// </summary>
			protected internal TElMemoryCertStorage FUsedCertificates;
			protected internal TElMemoryCRLStorage FUsedCRLs;
			protected internal ArrayList FUsedOCSPResponses;
			/// <summary>
			/// System store views; they stay null until InitializeWinStorages runs, which the entry
			/// points do when UseSystemStorages is true, and methods that read FWinStorageTrust or
			/// FWinStorageCA assume that has already happened.
			/// </summary>
			protected internal TElWinCertStorage FWinStorageTrust;
			protected internal TElWinCertStorage FWinStorageCA;
			protected internal TElWinCertStorage FWinStorageBlocked;
			/// <summary>
			/// When true, the system trust and CA stores are searched for issuers;
			/// FIgnoreSystemTrust keeps them searchable but stops certificates found there from
			/// counting as trusted.
			/// </summary>
			protected internal bool FUseSystemStorages;
			protected internal bool FIgnoreSystemTrust;
			protected internal TElCRLManager FCRLManager;
			protected internal TElOCSPClientManager FOCSPClientManager;
			protected internal TElCertificateRetrieverManager FCertRetrieverManager;
			protected internal bool FCheckOCSP;
			protected internal bool FCheckCRL;
			protected internal TSBCACertificateRetrievedEvent FOnCACertificateRetrieved;
			protected internal TSBCRLRetrievedEvent FOnCRLRetrieved;
			protected internal TSBCRLNeededEvent FOnCRLNeeded;
			protected internal TSBBeforeCertificateRetrieverUseEvent FOnBeforeCertificateRetrieverUse;
			protected internal TSBBeforeCRLRetrieverUseEvent FOnBeforeCRLRetrieverUse;
			protected internal TSBBeforeOCSPClientUseEvent FOnBeforeOCSPClientUse;
			protected internal TSBBeforeCertificateProcessingEvent FOnBeforeCertificateProcessing;
			protected internal TSBAfterCertificateProcessingEvent FOnAfterCertificateProcessing;
			protected internal TSBBeforeCertificateValidationEvent FOnBeforeCertificateValidation;
			protected internal TSBAfterCertificateValidationEvent FOnAfterCertificateValidation;
			protected internal TSBCACertificateNeededEvent FOnCACertificateNeeded;
			protected internal TSBCACertificateFoundEvent FOnCACertificateFound;
			protected internal TSBAfterCRLUseEvent FOnAfterCRLUse;
			protected internal TSBAfterOCSPResponseUseEvent FOnAfterOCSPResponseUse;
			protected internal TSBOCSPResponseSignerValidEvent FOnOCSPResponseSignerValid;
			protected internal TSBCertificateValidatorCRLErrorEvent FOnCRLError;
			protected internal TSBCertificateValidatorOCSPErrorEvent FOnOCSPError;
			protected internal TSBCertificateFoundInCacheEvent FOnCertificateFoundInCache;
			/// <summary>
			/// wahIgnore skips the algorithm check; wahError makes a weak-hash certificate invalid;
			/// any other mode only ORs reason bit 16384 into the result.
			/// </summary>
			protected internal TSBWeakAlgorithmHandlingMode FWeakAlgorithmHandlingMode;
			protected internal bool FCheckStrongAlgorithmForTrusted;
			protected internal bool FValidateInvalidCertificates;
			protected internal bool FCheckValidityPeriodForTrusted;
			protected internal bool FIgnoreCAKeyUsage;
			protected internal bool FIgnoreRevocationKeyUsage;
			protected internal bool FIgnoreSSLKeyUsage;
			protected internal bool FIgnoreBadOCSPChains;
			protected internal bool FIgnoreCABasicConstraints;
			protected internal bool FIgnoreCANameConstraints;
			protected internal bool FMandatoryCRLCheck;
			protected internal bool FMandatoryOCSPCheck;
			protected internal bool FMandatoryRevocationCheck;
			/// <summary>
			/// When false, a trusted certificate that passes its checks ends processing of its path
			/// instead of having its own issuers validated.
			/// </summary>
			protected internal bool FForceCompleteChainValidationForTrusted;
			protected internal bool FForceRevocationCheckForRoot;
			protected internal bool FOfflineMode;
			/// <summary>
			/// Grace period in seconds, used with AddSeconds in FindMatchingOCSP; the constructor
			/// sets 60.
			/// </summary>
			protected internal int FRevocationMomentGracePeriod;
			/// <summary>
			/// When true, a self-signed certificate with a good signature that would end as
			/// cvSelfSigned is reported as cvOk.
			/// </summary>
			protected internal bool FImplicitlyTrustSelfSignedCertificates;
			protected internal bool FPromoteLongOCSPResponses;
			/// <summary>
			/// Chooses whether CRL and OCSP both run, or one runs first and the other only as a
			/// fallback; see the revocation block in InternalValidate.
			/// </summary>
			protected internal TSBX509RevocationCheckPreference FRevocationCheckPreference;
			/// <summary>
			/// When true, RetrieveCRLs adds one implicit distribution point built from the issuer
			/// names, used only if no explicit point produced a CRL.
			/// </summary>
			protected internal bool FLookupCRLByNameIfDPNotPresent;
			protected internal bool FSkipSubjectNameIfAltNameExists;
			/// <summary>
			/// Caller logger; when it is null, GetDefaultLogger falls back to FInternalLogger,
			/// which this object creates and frees.
			/// </summary>
			protected internal TElX509CertificateValidatorLogger FLogger;
			protected internal TElX509CertificateValidatorLogger FInternalLogger;
			/// <summary>
			/// Controls how results from several candidate CAs are merged in FilterResults and when
			/// InternalValidate stops early; the constructor picks csvsSmart.
			/// </summary>
			protected internal TSBX509CrossCertificationValidationStrategy FCrossCertificationValidationStrategy;
			/// <summary>
			/// Limit in milliseconds measured from FValidationStart; 0 or less turns the check off.
			/// </summary>
			protected internal int FMaxValidationTime;
			/// <summary>
			/// Tick count taken by the entry points right before InternalValidate; nested
			/// InternalValidate calls for CRL and OCSP signers share the same budget.
			/// </summary>
			protected internal UInt32 FValidationStart;
			/// <summary>
			/// Lifetime of a cached result in milliseconds, added to LastValidatedTime with
			/// DateTimeAddMillis; the default 300000 keeps a result usable for five minutes.
			/// </summary>
			protected internal int FCacheValidityTime;
			/// <summary>
			/// Releases the internal storages and empties the caller-storage lists; called from
			/// Destroy, after which the fields involved must not be used.
			/// </summary>
			protected internal void DeleteStorages()
			{
				TElX509CertificateValidator Self = this;
				{ Object __temp_v = FChainCertificates; SBUtils.__Global.FreeAndNil(ref __temp_v); FChainCertificates = __temp_v as TElMemoryCertStorage; }
				{ Object __temp_v = FCachedCACertificates; SBUtils.__Global.FreeAndNil(ref __temp_v); FCachedCACertificates = __temp_v as TElMemoryCertStorage; }
				// Trusted, known and blocked lists are emptied before the lists themselves are
				// released, because the storages they reference belong to the caller.
				Self.ClearTrustedCertificates();
				{ Object __temp_v = FTrustedCertificates; SBUtils.__Global.FreeAndNil(ref __temp_v); FTrustedCertificates = __temp_v as ArrayList; }
				Self.ClearKnownCertificates();
				{ Object __temp_v = FKnownCertificates; SBUtils.__Global.FreeAndNil(ref __temp_v); FKnownCertificates = __temp_v as ArrayList; }
				Self.ClearBlockedCertificates();
				{ Object __temp_v = FBlockedCertificates; SBUtils.__Global.FreeAndNil(ref __temp_v); FBlockedCertificates = __temp_v as ArrayList; }
				Self.ClearKnownCRLs();
				{ Object __temp_v = FKnownCRLs; SBUtils.__Global.FreeAndNil(ref __temp_v); FKnownCRLs = __temp_v as ArrayList; }
				// ClearKnownOCSPResponses frees the owned response copies before the list itself
				// is released.
				Self.ClearKnownOCSPResponses();
				{ Object __temp_v = FKnownOCSPResponses; SBUtils.__Global.FreeAndNil(ref __temp_v); FKnownOCSPResponses = __temp_v as ArrayList; }
			}
			/// <summary>
			/// Frees every retriever that is currently in the pool and then releases the list.
			/// </summary>
			protected internal void DeleteCRLRetrievers()
			{
				int i__ = FCRLRetrievers.Count-1;
				for (int i = 0; i <= i__; i++)
					(FCRLRetrievers[i] as TElCustomCRLRetriever).Free();
				{ Object __temp_v = FCRLRetrievers; SBUtils.__Global.FreeAndNil(ref __temp_v); FCRLRetrievers = __temp_v as ArrayList; }
			}
			protected internal void DeleteOCSPClients()
			{
				int i__ = FOCSPClients.Count-1;
				for (int i = 0; i <= i__; i++)
					(FOCSPClients[i] as TElOCSPClient).Free();
				{ Object __temp_v = FOCSPClients; SBUtils.__Global.FreeAndNil(ref __temp_v); FOCSPClients = __temp_v as ArrayList; }
			}
			protected internal void DeleteCertificateRetrievers()
			{
				int i__ = FCertificateRetrievers.Count-1;
				for (int i = 0; i <= i__; i++)
					(FCertificateRetrievers[i] as TElCustomCertificateRetriever).Free();
				{ Object __temp_v = FCertificateRetrievers; SBUtils.__Global.FreeAndNil(ref __temp_v); FCertificateRetrievers = __temp_v as ArrayList; }
			}
			/// <summary>
			/// Adds a certificate to the used-certificate record unless an equal entry (by IndexOf)
			/// is already present, so repeated visits of the same certificate are recorded once.
			/// </summary>
			protected internal void AddUsedCertificate(TElX509Certificate Cert)
			{
				if (FUsedCertificates.IndexOf(Cert) < 0)
				{
					FUsedCertificates.Add(Cert, false);
				}
			}
			protected internal void AddUsedCRL(TElAbstractCRL Crl)
			{
				if (FUsedCRLs.IndexOf(Crl) < 0)
				{
					FUsedCRLs.Add(Crl);
				}
			}
			/// <summary>
			/// Records an OCSP response unless one that EqualsTo it is already listed; a copy is
			/// stored because PerformOCSPCheck frees its own response object right after use.
			/// </summary>
			protected internal void AddUsedOCSPResponse(TElOCSPResponse OcspResp)
			{
				Boolean FoundEqual = false;
				int i__ = FUsedOCSPResponses.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if ((FUsedOCSPResponses[i] as TElOCSPResponse).EqualsTo(OcspResp))
					{
						FoundEqual = true;
						break;
					}
				}
				if (!FoundEqual)
				{
					TElOCSPResponse Resp = new TElOCSPResponse();
					Resp.Assign(OcspResp);
					FUsedOCSPResponses.Add(Resp);
				}
			}
			/// <summary>
			/// Resets the record of used items at the start of a run; only the OCSP entries are
			/// freed, since they are copies owned by this list.
			/// </summary>
			protected internal void ClearUsedValidationInfo()
			{
				FUsedCertificates.Clear();
				FUsedCRLs.Clear();
				int i__ = FUsedOCSPResponses.Count-1;
				for (int i = 0; i <= i__; i++)
					(FUsedOCSPResponses[i] as TElOCSPResponse).Free();
				FUsedOCSPResponses.Clear();
			}
			/// <summary>
			/// Extends ValidationParametersChanged with the revocation settings;
			/// IsCertificateInCache applies it only when revocation checking is enabled, so a
			/// cached result produced with different revocation settings is not reused.
			/// </summary>
			protected internal Boolean RevocationBasedValidationParametersChanged(TElX509CertificateValidationResult Res)
			{
				TElX509CertificateValidator Self = this;
				bool Result = Self.ValidationParametersChanged(Res) || Self.CheckCRL != Res.CheckCRL || Self.CheckOCSP != Res.CheckOCSP || Self.IgnoreBadOCSPChains != Res.IgnoreBadOCSPChains || Self.MandatoryCRLCheck != Res.MandatoryCRLCheck || Self.MandatoryOCSPCheck != Res.MandatoryOCSPCheck || Self.MandatoryRevocationCheck != Res.MandatoryRevocationCheck || Self.ForceRevocationCheckForRoot != Res.ForceRevocationCheckForRoot || Self.OfflineMode != Res.OfflineMode || Self.RevocationCheckPreference != Res.RevocationCheckPreference;
				return Result;
			}
			/// <summary>
			/// Compares the settings stored in a cached result with the current ones; any
			/// difference makes that result unusable for this validator, and IsCertificateInCache
			/// then looks at the next stored result.
			/// </summary>
			protected internal Boolean ValidationParametersChanged(TElX509CertificateValidationResult Res)
			{
				TElX509CertificateValidator Self = this;
				bool Result = Res.IgnoreSystemTrust != Self.IgnoreSystemTrust || Res.UseSystemStorages != Self.UseSystemStorages || Res.CheckValidityPeriodForTrusted != Self.CheckValidityPeriodForTrusted || Res.IgnoreCAKeyUsage != Self.IgnoreCAKeyUsage || Res.IgnoreRevocationKeyUsage != Self.IgnoreRevocationKeyUsage || Res.IgnoreCABasicConstraints != Self.IgnoreCABasicConstraints || Res.IgnoreCANameConstraints != Self.IgnoreCANameConstraints || Res.ValidateInvalidCertificates != Self.ValidateInvalidCertificates || Res.ForceCompleteChainValidationForTrusted != Self.ForceCompleteChainValidationForTrusted || Res.RevocationMomentGracePeriod != Self.RevocationMomentGracePeriod || Res.ImplicitlyTrustSelfSignedCertificates != Self.ImplicitlyTrustSelfSignedCertificates || Res.LookupCRLByNameIfDPNotPresent != Self.LookupCRLByNameIfDPNotPresent || Res.SkipSubjectNameIfAltNameExists != Self.SkipSubjectNameIfAltNameExists || Res.IgnoreSSLKeyUsage != Self.IgnoreSSLKeyUsage;
				return Result;
			}
			/// <summary>
			/// Borrows a certificate retriever for a location: nothing in offline mode, otherwise
			/// the first pooled one that supports the location, else one from the shared manager;
			/// the caller must add it back to FCertificateRetrievers.
			/// </summary>
			protected internal TElCustomCertificateRetriever GetCertificateRetriever(TSBGeneralName NameType, String Location)
			{
				TElCustomCertificateRetriever Result = null;
				if (FOfflineMode)
				{
					return Result;
				}
				int i__ = FCertificateRetrievers.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if ((FCertificateRetrievers[i] as TElCustomCertificateRetriever).SupportsLocation(NameType, Location))
					{
						Result = FCertificateRetrievers[i] as TElCustomCertificateRetriever;
						// Removing the entry while it is in use keeps a nested lookup from handing
						// out the same retriever; FindCA puts it back in its finally block.
						FCertificateRetrievers.RemoveAt(i);
						break;
					}
				}
				if (Result == null)
				{
					Result = FCertRetrieverManager.FindCertificateRetrieverByLocation(NameType, Location, this);
				}
				return Result;
			}
			/// <summary>
			/// Same borrowing scheme as GetCertificateRetriever for OCSP clients; PerformOCSPCheck
			/// returns the client to the pool in a finally block.
			/// </summary>
			protected internal TElOCSPClient GetOCSPClient(String Location)
			{
				TElOCSPClient Result = null;
				if (FOfflineMode)
				{
					return Result;
				}
				int i__ = FOCSPClients.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if ((FOCSPClients[i] as TElOCSPClient).SupportsLocation(Location))
					{
						Result = FOCSPClients[i] as TElOCSPClient;
						FOCSPClients.RemoveAt(i);
						break;
					}
				}
				if (Result == null)
				{
					Result = FOCSPClientManager.FindOCSPClientByLocation(Location, this);
				}
				return Result;
			}
			/// <summary>
			/// Same borrowing scheme for CRL retrievers; RetrieveCRLs returns the retriever to
			/// FCRLRetrievers after use.
			/// </summary>
			protected internal TElCustomCRLRetriever GetCRLRetriever(TSBGeneralName NameType, String Location)
			{
				TElCustomCRLRetriever Result = null;
				if (FOfflineMode)
				{
					return Result;
				}
				int i__ = FCRLRetrievers.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if ((FCRLRetrievers[i] as TElCustomCRLRetriever).Supports(NameType, Location))
					{
						Result = FCRLRetrievers[i] as TElCustomCRLRetriever;
						FCRLRetrievers.RemoveAt(i);
						break;
					}
				}
				if (Result == null)
				{
					Result = FCRLManager.FindCRLRetriever(NameType, Location, this);
				}
				return Result;
			}
			/// <summary>
			/// Every log call goes through here, so setting Logger at any time redirects the output
			/// of later entries.
			/// </summary>
			protected internal TElX509CertificateValidatorLogger GetDefaultLogger()
			{
				TElX509CertificateValidatorLogger Result;
				if (FLogger != null)
				{
					Result = FLogger;
				}
				else
				{
					Result = FInternalLogger;
				}
				return Result;
			}
			/// <summary>
			/// Stores a final result in the process-wide cache under its write lock; a new entry is
			/// created for an unknown certificate, otherwise the result is appended to the existing
			/// entry.
			/// </summary>
			protected internal void AddCertificateToCache(TElX509Certificate Certificate, DateTime ValidityMoment, TSBCertificateValidity Validity, Int32 Reason)
			{
				// cvStorageError and cvChainUnvalidated results are not cached, so such
				// certificates get a full validation on the next call.
				if (Validity == TSBCertificateValidity.cvStorageError || Validity == TSBCertificateValidity.cvChainUnvalidated)
				{
					return;
				}
				TElCacheCertStorage Cache = __Global.GetCertificateCache();
				Cache.BeginWrite();
				try
				{
					int Idx = Cache.IndexOf(Certificate);
					if (Idx >= 0)
					{
						TElX509CachedCertificate CachedCertificate = (Cache[Idx] as TElX509CachedCertificate);
						TElX509CertificateValidationResult Res = new TElX509CertificateValidationResult(this);
						Res.LastValidatedTime = ValidityMoment;
						Res.Validity = Validity;
						Res.Reason = Reason;
						// A negative index means the entry did not accept the result, so the
						// unused result object is released here.
						if (CachedCertificate.AddValidationResult(Res) < 0)
						{
							{ Object __temp_v = Res; SBUtils.__Global.FreeAndNil(ref __temp_v); Res = __temp_v as TElX509CertificateValidationResult; }
						}
					}
					else
					{
						Cache.Add(Certificate, ValidityMoment, Validity, Reason, this);
					}
				}
				finally
				{
					Cache.EndWrite();
				}
			}
			/// <summary>
			/// Same as AddCertificateToCache but on the run's private interim cache; a null cache
			/// is ignored.
			/// </summary>
			protected internal void AddCertificateToInterimCache(TElCacheCertStorage Cache, TElX509Certificate Certificate, DateTime ValidityMoment, TSBCertificateValidity Validity, Int32 Reason)
			{
				if (Validity == TSBCertificateValidity.cvStorageError || Validity == TSBCertificateValidity.cvChainUnvalidated)
				{
					return;
				}
				if (Cache == null)
				{
					return;
				}
				Cache.BeginWrite();
				try
				{
					int Idx = Cache.IndexOf(Certificate);
					if (Idx >= 0)
					{
						TElX509CachedCertificate CachedCertificate = (Cache[Idx] as TElX509CachedCertificate);
						TElX509CertificateValidationResult Res = new TElX509CertificateValidationResult(this);
						Res.LastValidatedTime = ValidityMoment;
						Res.Validity = Validity;
						Res.Reason = Reason;
						if (CachedCertificate.AddValidationResult(Res) < 0)
						{
							{ Object __temp_v = Res; SBUtils.__Global.FreeAndNil(ref __temp_v); Res = __temp_v as TElX509CertificateValidationResult; }
						}
					}
					else
					{
						Cache.Add(Certificate, ValidityMoment, Validity, Reason, this);
					}
				}
				finally
				{
					Cache.EndWrite();
				}
			}
			/// <summary>
			/// Copies the interim cache into the process-wide cache; InternalValidate calls it only
			/// when the whole validation ended cvOk, so intermediate results from failed runs are
			/// never published.
			/// </summary>
			protected internal void PersistentiateInterimCache(TElCacheCertStorage Cache)
			{
				TElCacheCertStorage LocalCache = __Global.GetCertificateCache();
				LocalCache.BeginWrite();
				try
				{
					// The global write lock is taken before the interim read lock, and both are
					// released in reverse order by the nested finally blocks.
					Cache.BeginRead();
					try
					{
						int i__ = Cache.Count-1;
						for (int i = 0; i <= i__; i++)
						{
							TElX509CachedCertificate CachedCertificate = (Cache[i] as TElX509CachedCertificate);
							// Entries without results have nothing to publish and are skipped.
							if (CachedCertificate.ValidationResultCount < 1)
							{
								continue;
							}
							int Idx = LocalCache.IndexOf(CachedCertificate);
							if (Idx >= 0)
							{
								TElX509CachedCertificate LocalCachedCertificate = (LocalCache[Idx] as TElX509CachedCertificate);
								TElX509CertificateValidationResult Res = new TElX509CertificateValidationResult(this);
								// Only the first result of each interim entry is copied;
								// AddCertificateToInterimCache writes one result per certificate
								// visit.
								Res.LastValidatedTime = CachedCertificate[0].LastValidatedTime;
								Res.Validity = CachedCertificate[0].Validity;
								Res.Reason = CachedCertificate[0].Reason;
								if (LocalCachedCertificate.AddValidationResult(Res) < 0)
								{
									{ Object __temp_v = Res; SBUtils.__Global.FreeAndNil(ref __temp_v); Res = __temp_v as TElX509CertificateValidationResult; }
								}
							}
							else
							{
								LocalCache.Add(CachedCertificate, CachedCertificate[0].LastValidatedTime, CachedCertificate[0].Validity, CachedCertificate[0].Reason, this);
							}
						}
					}
					finally
					{
						Cache.EndRead();
					}
				}
				finally
				{
					LocalCache.EndWrite();
				}
			}
			/// <summary>
			/// Returns true when the global cache holds a result for Certificate that may be reused
			/// at ValidityMoment, passing its Validity and Reason back; Validity and Reason may
			/// already be written when the method returns false, so callers read them only on true.
			/// </summary>
			protected internal Boolean IsCertificateInCache(TElX509Certificate Certificate, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				bool Result = false;
				TElCacheCertStorage Cache = __Global.GetCertificateCache();
				Cache.BeginRead();
				try
				{
					int Idx = Cache.IndexOf(Certificate);
					if (Idx >= 0)
					{
						TElX509CachedCertificate CachedCertificate = (Cache[Idx] as TElX509CachedCertificate);
						// The cached certificate's own validity period must contain the moment;
						// outside it the cache entry is not consulted at all.
						Result = SBUtils.__Global.DateTimeCompare(CachedCertificate.ValidFrom, ValidityMoment) <= 0 && !(SBUtils.__Global.DateTimeCompare(ValidityMoment, CachedCertificate.ValidTo) > 0);
						if (!Result)
						{
							return Result;
						}
						// A permanently invalid or revoked entry answers at once from its first
						// result, without comparing settings or freshness.
						if (CachedCertificate.IsPermanentlyInvalid() || CachedCertificate.IsRevoked(ValidityMoment))
						{
							Validity = CachedCertificate[0].Validity;
							Reason = CachedCertificate[0].Reason;
							Result = true;
							return Result;
						}
						// Picks the first stored result produced with the same general settings;
						// if none matches, the certificate is validated again.
						Int32 ResultIndex = -1;
						int i__ = CachedCertificate.ValidationResultCount-1;
						for (int i = 0; i <= i__; i++)
						{
							if (!Self.ValidationParametersChanged(CachedCertificate[i]))
							{
								ResultIndex = i;
								break;
							}
						}
						if (ResultIndex < 0)
						{
							Result = false;
							return Result;
						}
						TElX509CertificateValidationResult Res = CachedCertificate[ResultIndex];
						Validity = Res.Validity;
						Reason = Res.Reason;
						// When revocation checking is on now, a result is reused only if it was
						// also produced with revocation checking and identical revocation
						// settings.
						if (Self.CheckCRL || Self.CheckOCSP || Self.MandatoryRevocationCheck)
						{
							if (Res.CheckCRL || Res.CheckOCSP || Res.MandatoryRevocationCheck)
							{
								// Freshness window: the moment must fall in [LastValidatedTime,
								// LastValidatedTime + FCacheValidityTime); with the default 300000
								// ms, a result stored at 10:00:00 is reused for moments up to
								// 10:04:59.999, and an empty LastValidatedTime never matches.
								Result = !SBUtils.__Global.IsEmptyDateTime(Res.LastValidatedTime) && !(SBUtils.__Global.DateTimeCompare(ValidityMoment, Res.LastValidatedTime) < 0) && SBUtils.__Global.DateTimeCompare(ValidityMoment, SBUtils.__Global.DateTimeAddMillis(Res.LastValidatedTime, FCacheValidityTime)) < 0 && !Self.RevocationBasedValidationParametersChanged(Res);
							}
							else
							{
								Result = false;
							}
						}
						else
						{
							Result = !SBUtils.__Global.IsEmptyDateTime(Res.LastValidatedTime) && !(SBUtils.__Global.DateTimeCompare(ValidityMoment, Res.LastValidatedTime) < 0) && SBUtils.__Global.DateTimeCompare(ValidityMoment, SBUtils.__Global.DateTimeAddMillis(Res.LastValidatedTime, FCacheValidityTime)) < 0;
						}
					}
				}
				finally
				{
					Cache.EndRead();
				}
				return Result;
			}
			/// <summary>
			/// Picks the newest usable CRL among those the storage matches for the certificate and
			/// distribution point: a CRL with a critical entry among its other extensions is
			/// skipped, and of the rest whose NextUpdate is not before the moment, the one with the
			/// latest ThisUpdate wins.
			/// </summary>
			protected internal TElAbstractCRL FindMatchingCRL(TElX509Certificate Certificate, TElDistributionPoint DistributionPoint, TElCustomCRLStorage Storage, DateTime ValidityMoment)
			{
				ArrayList Crls = new ArrayList();
				try
				{
					TElAbstractCRL Result = null;
					Storage.FindMatchingCRLs(Certificate, DistributionPoint, Crls);
					int i__ = Crls.Count-1;
					for (int i = 0; i <= i__; i++)
					{
						TElAbstractCRL Crl = Crls[i] as TElAbstractCRL;
						// Despite its name, this flag stays true when the CRL is usable and turns
						// false once a critical other extension is found.
						bool CRLisInvalid = true;
						int i__1 = Crl.Extensions.OtherCount-1;
						for (int i1 = 0; i1 <= i__1; i1++)
						{
							if (Crl.Extensions[i1].Critical)
							{
								CRLisInvalid = false;
								break;
							}
						}
						if (!CRLisInvalid)
						{
							continue;
						}
						// Example: CRLs with ThisUpdate T1 < T2 and both NextUpdate values at or
						// after the moment yield the T2 CRL; a CRL whose NextUpdate is before the
						// moment is never returned, so a null result means nothing current is
						// stored.
						if (Crl.NextUpdate >= ValidityMoment)
						{
							if (Result == null || Result.ThisUpdate < Crl.ThisUpdate)
							{
								Result = Crl;
							}
						}
					}
					return Result;
				}
				finally
				{
					{ Object __temp_v = Crls; SBUtils.__Global.FreeAndNil(ref __temp_v); Crls = __temp_v as ArrayList; }
				}
			}
			/// <summary>
			/// A certificate counts as trusted only when an equal certificate sits in a trusted
			/// storage, or in the system trust store while system storages are used and system
			/// trust is not ignored.
			/// </summary>
			protected internal Boolean CheckIfTrusted(TElX509Certificate Certificate)
			{
				TElX509CertificateValidator Self = this;
				bool Result = false;
				int i__ = FTrustedCertificates.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					int Index = Self.FindCertificateInStorage(Certificate, FTrustedCertificates[i] as TElCustomCertStorage);
					if (Index > -1)
					{
						Result = true;
						return Result;
					}
				}
				// FWinStorageTrust must already exist here; the entry points call
				// InitializeWinStorages whenever UseSystemStorages is true.
				if (FUseSystemStorages && !FIgnoreSystemTrust)
				{
					int Index = Self.FindCertificateInStorage(Certificate, FWinStorageTrust);
					if (Index > -1)
					{
						Result = true;
						return Result;
					}
				}
				return Result;
			}
			/// <summary>
			/// Downgrades Validity to cvInvalid and ORs reason 4 when ValidFrom is after the
			/// moment, and reason 8 when ValidTo is before it; it never sets cvOk, so earlier
			/// failures survive.
			/// </summary>
			protected internal void CheckValidityPeriod(TElX509Certificate Certificate, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref Int32 Reason)
			{
				Double MomentOA = ValidityMoment.ToOADate();
				// An unset DateTime converts to OLE Automation date 0, so it is replaced with the
				// current UTC time.
				if (MomentOA == 0)
				{
					MomentOA = DateTime.Now.ToUniversalTime().ToOADate();
				}
				if (Certificate.ValidFrom.ToOADate() > MomentOA)
				{
					Reason = Reason | 4;
					Validity = TSBCertificateValidity.cvInvalid;
				}
				if (Certificate.ValidTo.ToOADate() < MomentOA)
				{
					Reason = Reason | 8;
					Validity = TSBCertificateValidity.cvInvalid;
				}
			}
			/// <summary>
			/// Looks up the certificate that signed a CRL by issuer name and, when given, key
			/// identifier, trying sources in a fixed order and setting Trusted according to where
			/// it was found; the first hit wins, so the order decides which copy is used.
			/// </summary>
			protected internal TElX509Certificate FindSignerCertificate(TElCustomCertStorage AdditionalCertificates, TElRelativeDistinguishedName Signer, Byte[] SignerKeyIdentifier, ref Boolean Trusted)
			{
				TElX509Certificate Result = null;
				Trusted = false;
				TElCertificateLookup Search = new TElCertificateLookup(null);
				try
				{
					int Idx;
					// The lookup starts with the subject-name criterion 2; a non-empty key
					// identifier adds criterion bit 128 and option bit 2.
					Search.SubjectRDN.Assign(Signer);
					Search.Criteria = 2;
					Search.Options = 1;
					if ((SignerKeyIdentifier != null ? SignerKeyIdentifier.Length : 0) > 0)
					{
						Search.SubjectKeyIdentifier = SignerKeyIdentifier;
						Search.Criteria = Search.Criteria | 128;
						Search.Options = (short)(Search.Options | 2);
					}
					if (AdditionalCertificates != null)
					{
						Idx = AdditionalCertificates.FindFirst(Search);
						if (Idx != -1)
						{
							Result = AdditionalCertificates[Idx];
							return Result;
						}
					}
					// Cache hits count as trusted only if a result fresh at FCurrentValidityMoment
					// is cvOk with reason 0; otherwise the search moves on to the next source.
					TElMemoryCertStorage LocalCache = __Global.GetCertificateCache();
					LocalCache.BeginRead();
					TElX509CachedCertificate Cert;
					TElX509CertificateValidationResult Res;
					try
					{
						Idx = LocalCache.FindFirst(Search);
						if (Idx != -1)
						{
							Cert = (LocalCache[Idx] as TElX509CachedCertificate);
							Res = Cert.FindResultByValidityMoment(FCurrentValidityMoment, FCacheValidityTime);
							if (Res != null && Res.Validity == TSBCertificateValidity.cvOk && Res.Reason == 0)
							{
								Result = LocalCache[Idx];
								Trusted = true;
								return Result;
							}
						}
					}
					finally
					{
						LocalCache.EndRead();
					}
					// Chain certificates, cached CAs, the system CA store and known storages
					// return untrusted signers, which ValidateCRL then validates recursively.
					Idx = FChainCertificates.FindFirst(Search);
					if (Idx != -1)
					{
						Result = FChainCertificates[Idx];
						Trusted = false;
						return Result;
					}
					Idx = FCachedCACertificates.FindFirst(Search);
					if (Idx != -1)
					{
						Result = FCachedCACertificates[Idx];
						return Result;
					}
					int i__ = FTrustedCertificates.Count-1;
					for (int i = 0; i <= i__; i++)
					{
						Idx = (FTrustedCertificates[i] as TElCustomCertStorage).FindFirst(Search);
						if (Idx != -1)
						{
							Result = (FTrustedCertificates[i] as TElCustomCertStorage)[Idx];
							Trusted = true;
							return Result;
						}
					}
					if (FUseSystemStorages)
					{
						Idx = FWinStorageTrust.FindFirst(Search);
						if (Idx != -1)
						{
							Result = FWinStorageTrust[Idx];
							// The system trust store yields a trusted signer unless
							// IgnoreSystemTrust is set.
							Trusted = !FIgnoreSystemTrust;
							return Result;
						}
						Idx = FWinStorageCA.FindFirst(Search);
						if (Idx != -1)
						{
							Result = FWinStorageCA[Idx];
							return Result;
						}
					}
					i__ = FKnownCertificates.Count-1;
					for (int i = 0; i <= i__; i++)
					{
						Idx = (FKnownCertificates[i] as TElCustomCertStorage).FindFirst(Search);
						if (Idx != -1)
						{
							Result = (FKnownCertificates[i] as TElCustomCertStorage)[Idx];
							return Result;
						}
					}
				}
				finally
				{
					{ Object __temp_v = Search; SBUtils.__Global.FreeAndNil(ref __temp_v); Search = __temp_v as TElCertificateLookup; }
				}
				return Result;
			}
			/// <summary>
			/// Collects candidate issuers and returns the first trusted one, else the first found,
			/// else null; Trusted is reset to false and, as written, is not updated by this
			/// overload.
			/// </summary>
			protected internal TElX509Certificate FindCA(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, ref Boolean Trusted)
			{
				TElX509CertificateValidator Self = this;
				Trusted = false;
				TElX509Certificate Result = null;
				TElX509CACertificateList List = new TElX509CACertificateList();
				try
				{
					Self.FindCA(AdditionalCertificates, Certificate, List);
					if (List.Count > 0)
					{
						int i__ = List.Count-1;
						for (int i = 0; i <= i__; i++)
						{
							if (List[i].Trusted)
							{
								Result = List[i].Certificate;
								break;
							}
						}
						if (Result == null)
						{
							Result = List[0].Certificate;
						}
					}
				}
				finally
				{
					{ Object __temp_v = List; SBUtils.__Global.FreeAndNil(ref __temp_v); List = __temp_v as TElX509CACertificateList; }
				}
				return Result;
			}
			/// <summary>
			/// Fills Res with candidate issuers of Certificate from local sources in a fixed order
			/// and, only when none was found, tries the CA-issuer locations in the certificate's
			/// authority information access extension.
			/// </summary>
			protected internal void FindCA(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, TElX509CACertificateList Res)
			{
				TElX509CertificateValidator Self = this;
				Res.Clear();
				Self.GetDefaultLogger().AddLogEntry("Looking for CAs for the certificate (" + __Global.GetCertIdentifierForLogger(Certificate) + ")");
				ArrayList Resources = new ArrayList();
				try
				{
					// Under csvsNoCrossCertification the search stops at the first source that
					// yields any candidate; the other strategies gather candidates from every
					// local source.
					Self.AddIssuerCertificates(AdditionalCertificates, false, Certificate, Res);
					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification && Res.Count > 0)
					{
						return;
					}
					TElMemoryCertStorage Cache = __Global.GetCertificateCache();
					Cache.BeginRead();
					try
					{
						// Issuers found in the global cache are accepted only with a fresh cvOk
						// result with reason 0 and are added as untrusted.
						Cache.GetIssuerCertificates(Certificate, Resources, true);
						int i__ = Resources.Count-1;
						for (int i = 0; i <= i__; i++)
						{
							TElX509CachedCertificate Cert = Resources[i] as TElX509CachedCertificate;
							TElX509CertificateValidationResult Current = Cert.FindResultByValidityMoment(FCurrentValidityMoment, FCacheValidityTime);
							if (Current != null && Current.Validity == TSBCertificateValidity.cvOk && Current.Reason == 0)
							{
								Res.Add(Cert, false, true);
							}
						}
					}
					finally
					{
						Cache.EndRead();
					}
					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification && Res.Count > 0)
					{
						return;
					}
					Self.AddIssuerCertificates(FChainCertificates, false, Certificate, Res);
					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification && Res.Count > 0)
					{
						return;
					}
					int i__1 = FTrustedCertificates.Count-1;
					for (int i = 0; i <= i__1; i++)
					{
						Self.AddIssuerCertificates(FTrustedCertificates[i] as TElCustomCertStorage, true, Certificate, Res);
					}
					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification && Res.Count > 0)
					{
						return;
					}
					i__1 = FKnownCertificates.Count-1;
					for (int i = 0; i <= i__1; i++)
					{
						Self.AddIssuerCertificates(FKnownCertificates[i] as TElCustomCertStorage, false, Certificate, Res);
					}
					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification && Res.Count > 0)
					{
						return;
					}
					Self.AddIssuerCertificates(FCachedCACertificates, false, Certificate, Res);
					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification && Res.Count > 0)
					{
						return;
					}
					if (FUseSystemStorages)
					{
						// System trust-store issuers are trusted unless system trust is ignored;
						// system CA-store issuers never are.
						Self.AddIssuerCertificates(FWinStorageTrust, !FIgnoreSystemTrust, Certificate, Res);
						Self.AddIssuerCertificates(FWinStorageCA, false, Certificate, Res);
					}
					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification && Res.Count > 0)
					{
						return;
					}
					// Online retrieval runs only when no local source produced a candidate,
					// whatever the strategy.
					if (Res.Count > 0)
					{
						return;
					}
					Self.GetDefaultLogger().AddLogEntry("Failed to find any CA certificates locally, checking for its availability online");
					// Included bit 8192 is tested before AuthorityInformationAccess is read.
					if ((Certificate.Extensions.Included & 8192) == 8192)
					{
						Int32 AccessDescriptionCount = Certificate.Extensions.AuthorityInformationAccess.Count;
						if (AccessDescriptionCount > 0)
						{
							i__1 = AccessDescriptionCount-1;
							for (int i = 0; i <= i__1; i++)
							{
								TElAccessDescription AccessDescription = Certificate.Extensions.AuthorityInformationAccess[i];
								if (SBUtils.__Global.CompareContent(AccessDescription.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_CAISSUER))
								{
									TElGeneralName Location = AccessDescription.AccessLocation;
									if (Location != null)
									{
										String LocationStr;
										// URI locations are used as is and directory names are
										// turned into comma-separated DN strings; any other name
										// type gives an empty string and that entry is skipped.
										switch (Location.NameType)
										{
											case TSBGeneralName.gnUniformResourceIdentifier:
											{
												LocationStr = Location.UniformResourceIdentifier;
												break;
											}
											case TSBGeneralName.gnDirectoryName:
											{
												TElRDNConverter Converter = new TElRDNConverter();
												Converter.Separator = ",";
												Converter.InsertSeparatorPrefix = false;
												try
												{
													LocationStr = Converter.SaveToDNString(Location.DirectoryName);
												}
												finally
												{
													{ Object __temp_v = Converter; SBUtils.__Global.FreeAndNil(ref __temp_v); Converter = __temp_v as TElRDNConverter; }
												}
												break;
											}
											default:
											{
												LocationStr = "";
												break;
											}
										}
										Self.GetDefaultLogger().AddLogEntry("Online CA distribution point found: " + LocationStr);
										if (LocationStr != "")
										{
											TElX509Certificate RetrievedCA = null;
											TElCustomCertificateRetriever Retriever = Self.GetCertificateRetriever(Location.NameType, LocationStr);
											try
											{
												TElCustomCertificateRetriever UsedRetriever = Retriever;
												// The handler may replace the retriever or set it to
												// null to skip this location; the pooled retriever
												// still goes back to the pool in the finally block.
												TriggerBeforeCertificateRetrieverUse(Certificate, Location.NameType, LocationStr, ref UsedRetriever);
												if (UsedRetriever != null)
												{
													Self.GetDefaultLogger().AddLogEntry("Retrieving CA certificate from " + LocationStr);
													try
													{
														RetrievedCA = UsedRetriever.RetrieveCertificate(Certificate, Location.NameType, LocationStr);
														if (RetrievedCA != null)
														{
															Self.GetDefaultLogger().AddLogEntry("CA certificate retrieved successfully");
															FCachedCACertificates.Add(RetrievedCA, false);
															Res.Add(RetrievedCA, false, true);
														}
													}
													catch (Exception E)
													{
														Self.GetDefaultLogger().AddLogEntry("Failed to retrieve CA certificate due to exception: " + E.Message);
														// The failure is logged, and DefaultExceptionHandler
														// decides whether the exception is rethrown or the
														// next location is tried.
														if (SBUtils.__Global.DefaultExceptionHandler(E))
															throw; 
													}
												}
												else
												{
													Self.GetDefaultLogger().AddLogEntry("Could not find a proper retriever for location type, CA certificate can't be retrieved");
												}
											}
											finally
											{
												// Only the retriever obtained from
												// GetCertificateRetriever is returned to the pool; a
												// replacement supplied by the event handler is not
												// pooled.
												if (Retriever != null)
												{
													FCertificateRetrievers.Add(Retriever);
												}
											}
											// The first successful download ends the search; it
											// was already added to FCachedCACertificates, so later
											// runs find it locally.
											if (RetrievedCA != null)
											{
												Self.GetDefaultLogger().AddLogEntry("CA certificate (" + __Global.GetCertIdentifierForLogger(RetrievedCA) + ") retrieved successfully from the distribution point " + LocationStr);
												TriggerCACertificateRetrieved(Certificate, Location.NameType, LocationStr, RetrievedCA);
												return;
											}
										}
									}
								}
							}
						}
					}
				}
				finally
				{
					{ Object __temp_v = Resources; SBUtils.__Global.FreeAndNil(ref __temp_v); Resources = __temp_v as ArrayList; }
				}
			}
			/// <summary>
			/// Linear scan using Certificate.Equals; returns the first matching index or -1, and
			/// Storage must not be null.
			/// </summary>
			protected internal Int32 FindCertificateInStorage(TElX509Certificate Certificate, TElCustomCertStorage Storage)
			{
				Int32 Result = -1;
				int i__ = Storage.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if (Certificate.Equals(Storage[i]))
					{
						Result = i;
						return Result;
					}
				}
				return Result;
			}
			/// <summary>
			/// Same scan over a shared memory storage, under its read lock.
			/// </summary>
			protected internal Int32 FindCertificateInCache(TElX509Certificate Certificate, TElMemoryCertStorage Storage)
			{
				Int32 Result = -1;
				Storage.BeginRead();
				try
				{
					int Count = Storage.Count;
					int i__ = Count-1;
					for (int i = 0; i <= i__; i++)
					{
						if (Certificate.Equals(Storage.CertificateList[i] as TElX509Certificate))
						{
							Result = i;
							return Result;
						}
					}
				}
				finally
				{
					Storage.EndRead();
				}
				return Result;
			}
			/// <summary>
			/// Checks the caller's blocked storages first, then the system blocked store whenever
			/// it has been created, regardless of UseSystemStorages.
			/// </summary>
			protected internal Boolean CertificateIsBlocked(TElX509Certificate Certificate)
			{
				TElX509CertificateValidator Self = this;
				bool Result = false;
				int i__ = FBlockedCertificates.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if (Self.FindCertificateInStorage(Certificate, FBlockedCertificates[i] as TElCustomCertStorage) != -1)
					{
						Result = true;
						return Result;
					}
				}
				if (FWinStorageBlocked != null && !(Self.FindCertificateInStorage(Certificate, FWinStorageBlocked) == -1))
				{
					Result = true;
					return Result;
				}
				return Result;
			}
			/// <summary>
			/// Applies one OCSP response to Certificate: Found tells whether the response has a
			/// usable status for it, and a failed response validation or a revoked status
			/// downgrades Validity and ORs reason bits.
			/// </summary>
			protected internal void CheckOCSPResponse(TElOCSPResponse Response, TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, TElX509Certificate CACertificate, DateTime ValidityMoment, ArrayList ValidationStack, ref Boolean Found, ref TSBCertificateValidity Validity, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				Self.GetDefaultLogger().OCSPValidationBegin(Response, ValidityMoment);
				try
				{
					// FindResponse matches the entry by certificate and issuer, so a response for
					// another certificate leaves Found false and Validity untouched.
					int Idx = Response.FindResponse(Certificate, CACertificate);
					Found = (Idx != -1);
					if (Found)
					{
						Self.GetDefaultLogger().AddLogEntry("OCSP response contains a status for the certificate being checked");
						Self.AddUsedOCSPResponse(Response);
						// A failed signer or signature validation makes the result invalid with
						// reason 256 and error code 2001, but the status below is still read and
						// can add the revocation reason.
						if (!Self.ValidateOCSP(AdditionalCertificates, Certificate, CACertificate, Response, ValidityMoment, ValidationStack, ref Reason))
						{
							Self.GetDefaultLogger().AddLogEntry("OCSP response validation failed");
							TriggerOCSPError(Certificate, "", null, 2001);
							Validity = TSBCertificateValidity.cvInvalid;
							Reason = Reason | 256;
						}
						else
						{
							Self.GetDefaultLogger().AddLogEntry("OCSP response validated");
						}
						TElOCSPSingleResponse SingleResp = Response[Idx];
						if (SingleResp.CertStatus != TSBOCSPCertStatus.csGood)
						{
							// A revoked status counts only when its revocation time is at or
							// before the moment, or when no moment is given; a revocation after
							// the moment is treated as good.
							if (SingleResp.CertStatus == TSBOCSPCertStatus.csRevoked && (SBUtils.__Global.IsEmptyDateTime(ValidityMoment) || SingleResp.RevocationTime <= ValidityMoment))
							{
								Self.GetDefaultLogger().AddLogEntry("As per the OCSP response, the certificate is revoked");
								TriggerOCSPError(Certificate, "", null, 2005);
								Validity = TSBCertificateValidity.cvInvalid;
								Reason = Reason | 2;
							}
							else
							{
								// An unknown status clears Found, so callers treat the response as
								// not usable and may try other sources.
								if (SingleResp.CertStatus == TSBOCSPCertStatus.csUnknown)
								{
									Self.GetDefaultLogger().AddLogEntry("As per the OCSP response, the status of the certificate is unknown");
									Found = false;
								}
							}
						}
					}
					else
					{
						Self.GetDefaultLogger().AddLogEntry("OCSP entry not found for the certificate being checked");
					}
				}
				finally
				{
					// The end-of-check log entry is written even when validation throws.
					Self.GetDefaultLogger().OCSPValidationEnd(Response, Found, Validity, Reason);
				}
			}
			/// <summary>
			/// OCSP revocation check for Certificate issued by CACertificate: a matching known
			/// response is used first, otherwise every OCSP location in the authority information
			/// access extension is queried; OcspExistsForCert reports whether any OCSP source
			/// existed, which the revocation-preference logic in InternalValidate relies on.
			/// </summary>
			protected internal void PerformOCSPCheck(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, TElX509Certificate CACertificate, DateTime ValidityMoment, ArrayList ValidationStack, ref TSBCertificateValidity Validity, ref Int32 Reason, ref Boolean OcspExistsForCert)
			{
				TElX509CertificateValidator Self = this;
				TElOCSPClient Client = null;
				String OCSPAddress = null;
				Int16 ServerResult = 0;
				bool Found = false;
				Self.GetDefaultLogger().CertificateOCSPRevocationCheckBegin(Certificate, ValidityMoment);
				try
				{
					OcspExistsForCert = false;
					bool OCSPSuccessful = false;
					bool OCSPSourceFound = false;
					Byte[] Value = SBUtils.__Global.EmptyArray();
					try
					{
						// A known response that has no usable entry for this certificate still
						// sets OcspExistsForCert and is then dropped so that online sources are
						// tried.
						TElOCSPResponse Resp = Self.FindMatchingOCSP(Certificate, CACertificate, FKnownOCSPResponses, ValidityMoment);
						if (Resp != null)
						{
							Self.GetDefaultLogger().AddLogEntry("Matching OCSP response found in local storage");
							Self.CheckOCSPResponse(Resp, AdditionalCertificates, Certificate, CACertificate, ValidityMoment, ValidationStack, ref Found, ref Validity, ref Reason);
							OcspExistsForCert = true;
							TriggerAfterOCSPResponseUse(Certificate, CACertificate, Resp);
							if (!Found)
							{
								Self.GetDefaultLogger().AddLogEntry("...but it is not suitable for current validation");
								Resp = null;
							}
						}
						if (Resp == null)
						{
							Self.GetDefaultLogger().AddLogEntry("Getting OCSP status from online source(s), if they are specified in the certificate");
							// Included bit 8192 is tested before AuthorityInformationAccess is
							// read; without OCSP locations and without a known response, nothing
							// is flagged and Validity is left unchanged.
							if (Certificate.Extensions != null && Certificate.Extensions.AuthorityInformationAccess != null && ((Certificate.Extensions.Included & 8192) != 0) && Certificate.Extensions.AuthorityInformationAccess.Count > 0)
							{
								int i__ = Certificate.Extensions.AuthorityInformationAccess.Count-1;
								for (int i = 0; i <= i__; i++)
								{
									TElAccessDescription AccessDescription = Certificate.Extensions.AuthorityInformationAccess[i];
									if (SBUtils.__Global.CompareContent(AccessDescription.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
									{
										OcspExistsForCert = true;
										OCSPSourceFound = true;
										OCSPAddress = AccessDescription.AccessLocation.UniformResourceIdentifier;
										Self.GetDefaultLogger().AddLogEntry("OCSP responder found: " + OCSPAddress);
										// The loop does not stop after a good response: each OCSP
										// location is queried in turn unless one makes the
										// certificate invalid.
										TElOCSPClient PooledClient = Self.GetOCSPClient(OCSPAddress);
										try
										{
											Client = PooledClient;
											// The handler may swap the client or set it to null,
											// in which case error 2002 is reported for this
											// location.
											TriggerBeforeOCSPClientUse(Certificate, CACertificate, OCSPAddress, ref Client);
											if (Client != null)
											{
												Self.GetDefaultLogger().AddLogEntry("Retrieving OCSP response from " + OCSPAddress);
												Client.URL = OCSPAddress;
												TElMemoryCertStorage MCS = new TElMemoryCertStorage();
												try
												{
													TElMemoryCertStorage IssuerCS = new TElMemoryCertStorage();
													try
													{
														// Temporary storages hand the certificate and its
														// issuer to the client for this single request.
														MCS.Add(Certificate, false);
														IssuerCS.Add(CACertificate, false);
														Client.CertStorage = MCS;
														Client.IssuerCertStorage = IssuerCS;
														// Starts nonzero so that, when PerformRequest throws
														// and the exception is swallowed, the check below
														// treats the request as failed.
														int I = 79878;
														try
														{
															I = Client.PerformRequest(ref ServerResult, ref Value);
														}
														catch (Exception E)
														{
															if (SBUtils.__Global.DefaultExceptionHandler(E))
																throw; 
															Self.GetDefaultLogger().AddLogEntry("Failed to retrieve OCSP response: " + E.Message);
															TriggerOCSPError(Certificate, OCSPAddress, Client, 2003);
														}
														// Success needs both a zero return value and a zero
														// server result; anything else reports error 2003.
														if (I == 0 && ServerResult == 0)
														{
															Self.GetDefaultLogger().AddLogEntry("OCSP response received, checking the certificate against it");
															Resp = new TElOCSPResponse();
															try
															{
																// With PromoteLongOCSPResponses set, the response is
																// loaded from the raw bytes returned by
																// PerformRequest instead of being copied from
																// Client.Response.
																if (!FPromoteLongOCSPResponses)
																{
																	Resp.Assign(Client.Response);
																}
																else
																{
																	Resp.Load(Value, 0, Value != null ? Value.Length : 0);
																}
																Self.CheckOCSPResponse(Resp, AdditionalCertificates, Certificate, CACertificate, ValidityMoment, ValidationStack, ref Found, ref Validity, ref Reason);
																// A response without a usable entry ORs reason 256
																// and reports error 2004; it makes the certificate
																// invalid only when OCSP checking is mandatory.
																if (!Found)
																{
																	TriggerOCSPError(Certificate, OCSPAddress, Client, 2004);
																	if (Self.MandatoryOCSPCheck)
																	{
																		Validity = TSBCertificateValidity.cvInvalid;
																	}
																	Reason = Reason | 256;
																}
																TriggerAfterOCSPResponseUse(Certificate, CACertificate, Resp);
																// An invalid result ends the check at once; the
																// enclosing finally blocks still free the response,
																// detach the storages and return the client to the
																// pool.
																if (Validity == TSBCertificateValidity.cvInvalid)
																	return;
																OCSPSuccessful = true;
															}
															finally
															{
																{ Object __temp_v = Resp; SBUtils.__Global.FreeAndNil(ref __temp_v); Resp = __temp_v as TElOCSPResponse; }
															}
														}
														else
														{
															Self.GetDefaultLogger().AddLogEntry("Failed to retrieve OCSP response");
															TriggerOCSPError(Certificate, OCSPAddress, Client, 2003);
														}
													}
													finally
													{
														// The client's storage references are cleared before
														// the temporary storages are freed, because the
														// client returns to the pool and may be reused
														// later.
														Client.IssuerCertStorage = null;
														{ Object __temp_v = IssuerCS; SBUtils.__Global.FreeAndNil(ref __temp_v); IssuerCS = __temp_v as TElMemoryCertStorage; }
													}
												}
												finally
												{
													Client.CertStorage = null;
													{ Object __temp_v = MCS; SBUtils.__Global.FreeAndNil(ref __temp_v); MCS = __temp_v as TElMemoryCertStorage; }
												}
											}
											else
											{
												Self.GetDefaultLogger().AddLogEntry("OCSP responder type disabled or not supported");
												TriggerOCSPError(Certificate, OCSPAddress, Client, 2002);
											}
										}
										finally
										{
											if (PooledClient != null)
											{
												FOCSPClients.Add(PooledClient);
											}
										}
									}
								}
								// Example: two OCSP locations that both fail leave OCSPSuccessful
								// false, so error 2004 and reason 256 are added, and the
								// certificate becomes invalid only if MandatoryOCSPCheck is set.
								if (OCSPSourceFound && !OCSPSuccessful)
								{
									Self.GetDefaultLogger().AddLogEntry("Failed to obtain an appropriate OCSP response from any of the sources");
									TriggerOCSPError(Certificate, OCSPAddress, Client, 2004);
									Reason = Reason | 256;
									if (Self.MandatoryOCSPCheck)
									{
										Validity = TSBCertificateValidity.cvInvalid;
									}
								}
							}
						}
					}
					finally
					{
						SBUtils.__Global.ReleaseArray(ref Value);
					}
				}
				finally
				{
					Self.GetDefaultLogger().CertificateOCSPRevocationCheckEnd(Certificate, Validity, Reason, OcspExistsForCert);
				}
			}
			/// <summary>
			/// CRL revocation check: downloads or finds CRLs through RetrieveCRLs, validates each
			/// one, and marks the certificate revoked when a validated CRL lists it as revoked at
			/// the moment; CrlExistsForCert tells InternalValidate whether CRL information was
			/// expected.
			/// </summary>
			protected internal void PerformCRLCheck(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, TElX509Certificate CACertificate, DateTime ValidityMoment, ArrayList ValidationStack, ref TSBCertificateValidity Validity, ref Int32 Reason, ref Boolean CrlExistsForCert)
			{
				TElX509CertificateValidator Self = this;
				Self.GetDefaultLogger().CertificateCRLRevocationCheckBegin(Certificate, ValidityMoment);
				try
				{
					// With implicit lookup on, CRL information is always expected; otherwise it is
					// expected only when the certificate has a distribution points extension
					// (Included bit 4096).
					if (FLookupCRLByNameIfDPNotPresent)
					{
						Self.GetDefaultLogger().AddLogEntry("We are configured to look for implicit DPs if no CRL distribution points are available");
						CrlExistsForCert = true;
					}
					else
					{
						CrlExistsForCert = (Certificate.Extensions != null && Certificate.Extensions.CRLDistributionPoints != null && ((Certificate.Extensions.Included & 4096) != 0));
						if (CrlExistsForCert)
						{
							Self.GetDefaultLogger().AddLogEntry("There does exist a CRL for the current certificate");
						}
						else
						{
							Self.GetDefaultLogger().AddLogEntry("No CRLs are provided for the current certificate");
						}
					}
					TElCustomCRLStorage Crls = new TElMemoryCRLStorage();
					try
					{
						String Location;
						try
						{
							Self.GetDefaultLogger().AddLogEntry("Retrieving CRLs...");
							// RetrieveCRLs throws EElValidationFailedInternalError when a
							// mandatory explicit distribution point yields nothing; that failure
							// ends the check with reason 128.
							Location = Self.RetrieveCRLs(Certificate, CACertificate, Crls, ValidityMoment, ref Reason);
						}
						catch (EElValidationFailedInternalError E)
						{
							Self.GetDefaultLogger().AddLogEntry("There was a problem with retrieving CRLs: " + E.Message);
							if (Self.MandatoryCRLCheck)
							{
								Validity = TSBCertificateValidity.cvInvalid;
							}
							Reason = Reason | 128;
							return;
						}
						// Expected CRLs that could not be obtained add reason 128 and error 1004,
						// and stop the check as invalid only when CRL checking is mandatory.
						if (CrlExistsForCert && Crls.Count == 0)
						{
							Self.GetDefaultLogger().AddLogEntry("No CRLs have been successfully retrieved");
							TriggerCRLError(Certificate, Location, null, 1004);
							Reason = Reason | 128;
							if (Self.MandatoryCRLCheck)
							{
								Validity = TSBCertificateValidity.cvInvalid;
								return;
							}
						}
						Self.GetDefaultLogger().AddLogEntry("Validating the CRLs we've downloaded (" + SBStrUtils.__Global.IntToStr(Crls.Count) + ")");
						int i__ = Crls.Count-1;
						for (int i = 0; i <= i__; i++)
						{
							TElAbstractCRL Crl = Crls[i];
							// Every retrieved CRL is recorded as used, whether or not it then
							// passes validation.
							Self.AddUsedCRL(Crl);
							Self.GetDefaultLogger().AddLogEntry("Validating CRL #" + SBStrUtils.__Global.IntToStr(i + 1));
							if (Self.ValidateCRL(AdditionalCertificates, Crl, ValidityMoment, ValidationStack, ref Reason))
							{
								Self.GetDefaultLogger().AddLogEntry("CRL #" + SBStrUtils.__Global.IntToStr(i + 1) + " validated successfully");
								try
								{
									TElRevocationItem Item = Crl.GetCertItem(Certificate);
									if (Item != null)
									{
										bool ItemIsValid = true;
										// Included bit 1 is tested before ReasonCode is read; an
										// entry flagged RemoveFromCRL or with reason code 256 does
										// not count as a revocation.
										if ((Item.Extensions.Included & 1) == 1)
										{
											ItemIsValid = !Item.Extensions.ReasonCode.RemoveFromCRL && !(Item.Extensions.ReasonCode.Reason == 256);
										}
										// A counted entry revokes the certificate when its
										// revocation date is at or before the moment, or when no
										// moment is given; the loop then stops with reason 2 and
										// error 1005.
										if (ItemIsValid && (!SBUtils.__Global.IsEmptyDateTime(ValidityMoment) ? Item.RevocationDate <= ValidityMoment : true))
										{
											Self.GetDefaultLogger().AddLogEntry("Certificate is marked as revoked");
											TriggerCRLError(Certificate, Location, null, 1005);
											Validity = TSBCertificateValidity.cvInvalid;
											Reason = Reason | 2;
											break;
										}
										{ Object __temp_v = Item; SBUtils.__Global.FreeAndNil(ref __temp_v); Item = __temp_v as TElRevocationItem; }
									}
								}
								finally
								{
									// OnAfterCRLUse fires for each validated CRL, including the
									// one that revoked the certificate.
									TriggerAfterCRLUse(Certificate, CACertificate, Crl);
								}
							}
							else
							{
								Self.GetDefaultLogger().AddLogEntry("CRL #" + SBStrUtils.__Global.IntToStr(i + 1) + " failed validation");
								TriggerCRLError(Certificate, Location, null, 1001);
								Reason = Reason | 128;
								// An unverifiable CRL adds reason 128 and error 1001; without
								// mandatory CRL checking the loop continues with the next CRL.
								if (Self.MandatoryCRLCheck)
								{
									Validity = TSBCertificateValidity.cvInvalid;
									break;
								}
							}
						}
					}
					finally
					{
						{ Object __temp_v = Crls; SBUtils.__Global.FreeAndNil(ref __temp_v); Crls = __temp_v as TElCustomCRLStorage; }
					}
				}
				finally
				{
					Self.GetDefaultLogger().CertificateCRLRevocationCheckEnd(Certificate, Validity, Reason, CrlExistsForCert);
				}
			}
			/// <summary>
			/// The Trigger* methods forward to the event handlers when one is assigned; handlers
			/// receiving ref arguments can change what the validator does next.
			/// </summary>
			protected internal virtual void TriggerBeforeCertificateRetrieverUse(TElX509Certificate Certificate, TSBGeneralName NameType, String Location, ref TElCustomCertificateRetriever Retriever)
			{
				if (FOnBeforeCertificateRetrieverUse != null)
					FOnBeforeCertificateRetrieverUse(this, Certificate, NameType, Location, ref Retriever);
			}
			protected internal virtual void TriggerBeforeCRLRetrieverUse(TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, String Location, ref TElCustomCRLRetriever Retriever)
			{
				if (FOnBeforeCRLRetrieverUse != null)
					FOnBeforeCRLRetrieverUse(this, Certificate, CACertificate, NameType, Location, ref Retriever);
			}
			protected internal virtual void TriggerBeforeOCSPClientUse(TElX509Certificate Certificate, TElX509Certificate CACertificate, String OCSPLocation, ref TElOCSPClient Client)
			{
				if (FOnBeforeOCSPClientUse != null)
					FOnBeforeOCSPClientUse(this, Certificate, CACertificate, OCSPLocation, ref Client);
			}
			protected internal virtual void TriggerBeforeProcessing(TElX509Certificate Certificate, TSBCertificateValidity Validity, Int32 Reason)
			{
				if (FOnBeforeCertificateProcessing != null)
					FOnBeforeCertificateProcessing(this, Certificate, Validity, Reason);
			}
			/// <summary>
			/// The handler may change the certificate's accumulated validity and reason and flip
			/// DoContinue, which decides whether InternalValidate keeps walking up the tree.
			/// </summary>
			protected internal virtual void TriggerAfterProcessing(TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref Int32 Reason, ref Boolean DoContinue)
			{
				if (FOnAfterCertificateProcessing != null)
					FOnAfterCertificateProcessing(this, Certificate, ref Validity, ref Reason, ref DoContinue);
			}
			protected internal virtual void TriggerBeforeValidation(TElX509Certificate Certificate, TElX509Certificate CACertificate)
			{
				if (FOnBeforeCertificateValidation != null)
					FOnBeforeCertificateValidation(this, Certificate, CACertificate);
			}
			protected internal virtual void TriggerAfterValidation(TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TSBCertificateValidity Validity, ref Int32 Reason, ref Boolean DoContinue)
			{
				if (FOnAfterCertificateValidation != null)
					FOnAfterCertificateValidation(this, Certificate, CACertificate, ref Validity, ref Reason, ref DoContinue);
			}
			/// <summary>
			/// CACertificate is reset to null first, so with no handler the caller sees that no CA
			/// was supplied.
			/// </summary>
			protected internal virtual void TriggerCACertificateNeeded(TElX509Certificate Certificate, ref TElX509Certificate CACertificate)
			{
				CACertificate = null;
				if (FOnCACertificateNeeded != null)
					FOnCACertificateNeeded(this, Certificate, ref CACertificate);
			}
			/// <summary>
			/// Returns true by default; a handler that sets the result to false removes that
			/// candidate CA from the list in InternalValidate.
			/// </summary>
			protected internal virtual Boolean TriggerCACertificateFound(TElX509Certificate Certificate, TElX509Certificate CACertificate, Boolean Trusted)
			{
				Boolean Result = true;
				if (FOnCACertificateFound != null)
					FOnCACertificateFound(this, Certificate, CACertificate, Trusted, ref Result);
				return Result;
			}
			/// <summary>
			/// The handler may fill or replace the storage; RetrieveCRLs frees whatever object the
			/// reference points to afterwards.
			/// </summary>
			protected internal virtual void TriggerCRLNeeded(TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TElCustomCRLStorage CRLs)
			{
				if (FOnCRLNeeded != null)
					FOnCRLNeeded(this, Certificate, CACertificate, ref CRLs);
			}
			protected internal virtual void TriggerCACertificateRetrieved(TElX509Certificate Certificate, TSBGeneralName NameType, String Location, TElX509Certificate CACertificate)
			{
				if (FOnCACertificateRetrieved != null)
					FOnCACertificateRetrieved(this, Certificate, NameType, Location, CACertificate);
			}
			protected internal virtual void TriggerCRLRetrieved(TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, String Location, TElAbstractCRL CRL)
			{
				if (FOnCRLRetrieved != null)
					FOnCRLRetrieved(this, Certificate, CACertificate, NameType, Location, CRL);
			}
			protected internal virtual void TriggerAfterCRLUse(TElX509Certificate Certificate, TElX509Certificate CACertificate, TElAbstractCRL CRL)
			{
				if (FOnAfterCRLUse != null)
					FOnAfterCRLUse(this, Certificate, CACertificate, CRL);
			}
			protected internal virtual void TriggerAfterOCSPResponseUse(TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response)
			{
				if (FOnAfterOCSPResponseUse != null)
					FOnAfterOCSPResponseUse(this, Certificate, CACertificate, Response);
			}
			protected internal virtual void TriggerCRLError(TElX509Certificate Certificate, String Location, TElCustomCRLRetriever Retriever, Int32 ErrorCode)
			{
				if (FOnCRLError != null)
					FOnCRLError(this, Certificate, Location, Retriever, ErrorCode);
			}
			protected internal virtual void TriggerOCSPError(TElX509Certificate Certificate, String Location, TElOCSPClient Client, Int32 ErrorCode)
			{
				if (FOnOCSPError != null)
					FOnOCSPError(this, Certificate, Location, Client, ErrorCode);
			}
			/// <summary>
			/// SignerValid starts false in ValidateOCSP; a handler sets it true to accept a signer
			/// whose relation to the CA could not be confirmed.
			/// </summary>
			protected internal virtual void TriggerOCSPResponseSignerValid(TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response, TElX509Certificate SignerCertificate, ref Boolean SignerValid)
			{
				if (FOnOCSPResponseSignerValid != null)
					FOnOCSPResponseSignerValid(this, Certificate, CACertificate, Response, SignerCertificate, ref SignerValid);
			}
			/// <summary>
			/// Inverts the handler's answer: the handler sets its flag to true to reject the cached
			/// result, and this method then returns false so that a full validation runs.
			/// </summary>
			protected internal virtual Boolean TriggerCertificateFoundInCache(TElX509Certificate Certificate, TSBCertificateValidity Validity, Int32 Reason)
			{
				Boolean Result = false;
				if (FOnCertificateFoundInCache != null)
					FOnCertificateFoundInCache(this, Certificate, Validity, Reason, ref Result);
				return !Result;
			}
			/// <summary>
			/// Returns the first response in the list whose signer is acceptable and whose entry
			/// for the certificate is current at the moment, or null; responses without a signer
			/// certificate are skipped.
			/// </summary>
			protected internal TElOCSPResponse FindMatchingOCSP(TElX509Certificate Certificate, TElX509Certificate CACertificate, ArrayList OCSPResponses, DateTime ValidityMoment)
			{
				TElOCSPResponse Result = null;
				int i__ = OCSPResponses.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					TElOCSPResponse Resp = OCSPResponses[i] as TElOCSPResponse;
					TElX509Certificate SignerCert = Resp.GetSignerCertificate();
					if (SignerCert == null)
						continue;
					int SingleResponseIdx = Resp.FindResponse(Certificate, CACertificate);
					TElOCSPSingleResponse SingleResp = (SingleResponseIdx != -1 ? Resp[SingleResponseIdx] : null);
					if (SingleResp != null)
					{
						DateTime SingleRespNextUpdate = SingleResp.NextUpdate;
						DateTime SingleRespThisUpdate = SingleResp.ThisUpdate;
						// Without a CA certificate, the issuer can only match through
						// IgnoreBadOCSPChains.
						bool IssuerMatches = (CACertificate != null && SBRDN.__Global.CompareRDN(SignerCert.IssuerRDN, CACertificate.SubjectRDN)) || FIgnoreBadOCSPChains;
						// A delegated signer needs the extended key usage extension (Included bit
						// 2048) with OCSP signing as its only usage; IgnoreBadOCSPChains drops the
						// single-usage rule.
						bool DelegatedSignerOk = IssuerMatches && (SignerCert.Extensions.Included & 2048) == 2048 && SignerCert.Extensions.ExtendedKeyUsage.OCSPSigning && (SignerCert.Extensions.ExtendedKeyUsage.TotalUsageCount == 1 || FIgnoreBadOCSPChains);
						bool SignerOk = (CACertificate != null && CACertificate.Equals(SignerCert)) || DelegatedSignerOk;
						// Let G be the grace period in seconds. If ThisUpdate lies after moment −
						// G, the entry is accepted outright; otherwise NextUpdate must be set and
						// the moment must lie within [ThisUpdate, NextUpdate]. Example with G = 60
						// and moment 12:00:00: ThisUpdate 11:59:30 is accepted; ThisUpdate 11:50
						// with NextUpdate 12:10 is accepted.
						bool WithinUpdatePeriod = !(SingleRespThisUpdate > ValidityMoment.AddSeconds((double)(-(FRevocationMomentGracePeriod)))) ? (SingleRespNextUpdate != DateTime.FromOADate(0) && ValidityMoment >= SingleRespThisUpdate && ValidityMoment <= SingleRespNextUpdate) : true;
						// Without NextUpdate the entry is also accepted when the moment lies in
						// [ThisUpdate, ThisUpdate + G); ThisUpdate 11:50 with G = 60 needs a
						// moment before 11:51.
						bool WithinGracePeriod = SingleRespNextUpdate == DateTime.FromOADate(0) && ValidityMoment >= SingleRespThisUpdate && ValidityMoment < SingleRespThisUpdate.AddSeconds((double)(FRevocationMomentGracePeriod));
						if (SignerOk && (WithinUpdatePeriod || WithinGracePeriod))
						{
							Result = Resp;
							return Result;
						}
					}
				}
				return Result;
			}
			/// <summary>
			/// Fills DP with the certificate's issuer DN followed by each issuer alternative name,
			/// so RetrieveCRLs can search for a CRL by issuer name when no explicit distribution
			/// point yields one.
			/// </summary>
			protected internal void SetupImplicitDP(TElX509Certificate Certificate, TElDistributionPoint DP)
			{
				DP.Included = 1;
				DP.Name.Clear();
				DP.Name.Add();
				DP.Name[0].NameType = TSBGeneralName.gnDirectoryName;
				DP.Name[0].DirectoryName.Assign(Certificate.IssuerRDN);
				// Included bit 128 is tested before IssuerAlternativeName is read; names are
				// placed after the DN, hence index i + 1.
				if ((Certificate.Extensions.Included & 128) == 128)
				{
					int i__ = Certificate.Extensions.IssuerAlternativeName.Content.Count-1;
					for (int i = 0; i <= i__; i++)
					{
						DP.Name.Add();
						DP.Name[i + 1].Assign(Certificate.Extensions.IssuerAlternativeName.Content[i]);
					}
				}
			}
			/// <summary>
			/// Adds to Storage the CRLs found for each distribution point, from caches and known
			/// storages first and downloads second, and returns the location of the last successful
			/// download; a cache hit does not change the returned location.
			/// </summary>
			protected internal String RetrieveCRLs(TElX509Certificate Certificate, TElX509Certificate CACertificate, TElCustomCRLStorage Storage, DateTime ValidityMoment, ref Int32 Reason)
			{
				String Location = null;
				TElX509CertificateValidator Self = this;
				String Result = "";
				bool FreeCrl = false;
				TElAbstractCRL Crl = null;
				TElDistributionPoint DP = null;
				bool Found = false;
				TElCustomCRLStorage FetchedCRLs = new TElMemoryCRLStorage();
				TElDistributionPoint ImplicitDP = new TElDistributionPoint();
				try
				{
					TElCustomCRLRetriever Retriever = null;
					int Cnt;
					if ((Certificate.Extensions.Included & 4096) != 0)
					{
						Cnt = Certificate.Extensions.CRLDistributionPoints.Count;
					}
					else
					{
						Cnt = 0;
					}
					int Implicit;
					if (FLookupCRLByNameIfDPNotPresent)
					{
						Self.SetupImplicitDP(Certificate, ImplicitDP);
						Implicit = 1;
					}
					else
					{
						Implicit = 0;
					}
					// Example: two explicit points with implicit lookup on give indices 0 to 2,
					// and index 2 uses the implicit point only if neither explicit point produced
					// a CRL.
					int i__ = Cnt - 1 + Implicit;
					for (int i = 0; i <= i__; i++)
					{
						Self.GetDefaultLogger().AddLogEntry("Processing distribution point #" + SBStrUtils.__Global.IntToStr(i + 1));
						if (i < Cnt)
						{
							DP = Certificate.Extensions.CRLDistributionPoints[i];
						}
						else
						{
							if (!Found)
							{
								DP = ImplicitDP;
							}
							else
							{
								break;
							}
						}
						if (DP != null)
						{
							TElGeneralNames CRLAddresses;
							// A point's addresses come from its Name, else from its CRLIssuer; a
							// point with neither is logged as unsupported and skipped.
							if (DP.Name != null && DP.Name.Count > 0)
							{
								CRLAddresses = DP.Name;
							}
							else
							{
								if (DP.CRLIssuer != null && DP.CRLIssuer.Count > 0)
								{
									CRLAddresses = DP.CRLIssuer;
								}
								else
								{
									CRLAddresses = null;
								}
							}
							if (CRLAddresses != null)
							{
								bool URIFound = false;
								for (int j = 0; j <= CRLAddresses.Count - 1; j++)
								{
									TElGeneralName CRLAddress = CRLAddresses[j];
									if (CRLAddress != null)
									{
										Self.GetDefaultLogger().AddLogEntry("Looking for the CRL in the cache");
										// Expired entries are purged before each lookup, so a
										// stale cached CRL is not picked.
										FCRLManager.PurgeExpiredCRLs();
										Crl = Self.FindMatchingCRL(Certificate, DP, FCRLManager.CRLCache, ValidityMoment);
										// The used-CRL record of earlier runs is searched only
										// when the manager's CRL cache is disabled; the known
										// storages come next, and the first match wins.
										if (Crl == null && !FCRLManager.CRLCache.Enabled)
										{
											Crl = Self.FindMatchingCRL(Certificate, DP, FUsedCRLs, ValidityMoment);
										}
										if (Crl == null)
										{
											int SI__ = FKnownCRLs.Count-1;
											for (int SI = 0; SI <= SI__; SI++)
											{
												Crl = Self.FindMatchingCRL(Certificate, DP, (FKnownCRLs[SI] as TElCustomCRLStorage), ValidityMoment);
												if (Crl != null)
												{
													break;
												}
											}
										}
										if (Crl == null || Crl.NextUpdate < ValidityMoment)
										{
											// The address becomes a download location: a URI as
											// is, a directory name as a comma-separated DN; other
											// name types give an empty location and no download.
											switch (CRLAddress.NameType)
											{
												case TSBGeneralName.gnUniformResourceIdentifier:
												{
													Location = CRLAddress.UniformResourceIdentifier;
													break;
												}
												case TSBGeneralName.gnDirectoryName:
												{
													TElRDNConverter Converter = new TElRDNConverter();
													Converter.Separator = ",";
													Converter.InsertSeparatorPrefix = false;
													try
													{
														Location = Converter.SaveToDNString(CRLAddress.DirectoryName);
													}
													finally
													{
														{ Object __temp_v = Converter; SBUtils.__Global.FreeAndNil(ref __temp_v); Converter = __temp_v as TElRDNConverter; }
													}
													break;
												}
												default:
												{
													Location = "";
													Self.GetDefaultLogger().AddLogEntry("No suitable CRL found in the cache, using access point: " + Location);
													break;
												}
											}
										}
										else
										{
											Self.GetDefaultLogger().AddLogEntry("CRL found in the cache");
											Storage.Add(Crl);
											URIFound = true;
											Found = true;
											break;
										}
										if (Location != "")
										{
											Result = Location;
											// The handler may swap or null the retriever; the
											// pooled one goes back to FCRLRetrievers in the
											// finally block, and a replacement supplied by the
											// handler is not pooled.
											TElCustomCRLRetriever PooledRetriever = Self.GetCRLRetriever(CRLAddress.NameType, Location);
											try
											{
												Retriever = PooledRetriever;
												TriggerBeforeCRLRetrieverUse(Certificate, CACertificate, CRLAddress.NameType, Location, ref Retriever);
												if (Retriever != null)
												{
													Self.GetDefaultLogger().AddLogEntry("Retrieving CRL from " + Location);
													try
													{
														Crl = Retriever.GetCRL(Certificate, CACertificate, CRLAddress.NameType, Location);
														if (Crl != null)
														{
															Self.GetDefaultLogger().AddLogEntry("CRL retrieved");
															// A downloaded CRL whose NextUpdate is before the
															// moment is freed and rejected as if nothing had
															// been downloaded.
															if (Crl.NextUpdate < ValidityMoment)
															{
																Self.GetDefaultLogger().AddLogEntry("CRL's next update is before the validation moment (CRL is effectively expired): CRL will be rejected");
																{ Object __temp_v = Crl; SBUtils.__Global.FreeAndNil(ref __temp_v); Crl = __temp_v as TElAbstractCRL; }
															}
														}
														FreeCrl = (Crl != null);
													}
													catch (Exception E)
													{
														// DefaultExceptionHandler decides whether the
														// exception is rethrown; otherwise the failure adds
														// reason 128 and error 1003 and the next address is
														// tried.
														if (SBUtils.__Global.DefaultExceptionHandler(E))
															throw; 
														Self.GetDefaultLogger().AddLogEntry("Failed to retrieve CRL: " + E.Message);
														Crl = null;
														TriggerCRLError(Certificate, Location, Retriever, 1003);
														Reason = Reason | 128;
													}
												}
												else
												{
													Self.GetDefaultLogger().AddLogEntry("Access point type not supported/disabled");
													Crl = null;
													TriggerCRLError(Certificate, Location, null, 1002);
													Reason = Reason | 128;
												}
											}
											finally
											{
												if (PooledRetriever != null)
												{
													FCRLRetrievers.Add(PooledRetriever);
												}
											}
											if (Crl != null)
											{
												Self.GetDefaultLogger().AddLogEntry("CRL obtained");
												TriggerCRLRetrieved(Certificate, CACertificate, CRLAddress.NameType, Location, Crl);
												// A downloaded CRL goes into the manager's cache and
												// into Storage before the local object is released,
												// and the remaining addresses of this point are
												// skipped.
												FCRLManager.CRLCache.Add(Crl);
												Storage.Add(Crl);
												if (FreeCrl)
												{
													{ Object __temp_v = Crl; SBUtils.__Global.FreeAndNil(ref __temp_v); Crl = __temp_v as TElAbstractCRL; }
													FreeCrl = false;
												}
												Found = true;
												URIFound = true;
												break;
											}
											// After a failed download, the result is reset so that
											// the returned location names only a source that
											// succeeded.
											Result = "";
										}
									}
								}
								// With mandatory CRL checking, an explicit point that produced no
								// CRL from any address aborts retrieval with an exception that
								// PerformCRLCheck catches; the implicit point never aborts.
								if (!URIFound && Self.MandatoryCRLCheck && i < Cnt)
								{
									Result = "";
									TriggerCRLError(Certificate, "", null, 1004);
									throw new EElValidationFailedInternalError(1004, "CRL Retrieval failed from " + Location);
								}
							}
							else
							{
								Self.GetDefaultLogger().AddLogEntry("Unsupported/disabled CRL source");
							}
						}
					}
					// Only when nothing was found at all does OnCRLNeeded get the chance to
					// provide CRLs.
					if (Storage.Count == 0)
					{
						TriggerCRLNeeded(Certificate, CACertificate, ref FetchedCRLs);
						int i__1 = FetchedCRLs.Count-1;
						for (int i = 0; i <= i__1; i++)
						{
							Storage.Add(FetchedCRLs[i]);
						}
					}
				}
				finally
				{
					{ Object __temp_v = FetchedCRLs; SBUtils.__Global.FreeAndNil(ref __temp_v); FetchedCRLs = __temp_v as TElCustomCRLStorage; }
					{ Object __temp_v = ImplicitDP; SBUtils.__Global.FreeAndNil(ref __temp_v); ImplicitDP = __temp_v as TElDistributionPoint; }
				}
				return Result;
			}
			/// <summary>
			/// Decides whether an OCSP response can be relied on: its signer must be linked to the
			/// CA, its signature must verify, and an untrusted signer must itself validate as cvOk
			/// at the response's ProducedAt time; the response is kept on ValidationStack meanwhile
			/// so that a nested check cannot loop back to it.
			/// </summary>
			protected internal Boolean ValidateOCSP(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response, DateTime ValidityMoment, ArrayList ValidationStack, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				bool Result = false;
				TSBCertificateValidity LocalValidity = TSBCertificateValidity.cvInvalid;
				bool LocalTrusted = false;
				// A response already on the stack means a loop; it fails with 8192 added to
				// Reason.
				if (Self.OCSPResponsePresentInStack(Response, ValidationStack))
				{
					LocalValidity = TSBCertificateValidity.cvChainUnvalidated;
					Reason = Reason + 8192;
					return Result;
				}
				ValidationStack.Add(Response);
				try
				{
					TElX509Certificate SignerCert;
					bool ShouldValidateChain;
					// A response signed by the CA itself skips the signer key-usage policy checks
					// below, but the CA still goes through chain validation unless it is trusted.
					if (Response.IsSignerCertificate(CACertificate))
					{
						Self.GetDefaultLogger().AddLogEntry("OCSP response is signed with the CA certificate");
						SignerCert = CACertificate;
						ShouldValidateChain = false;
					}
					else
					{
						Self.GetDefaultLogger().AddLogEntry("OCSP response is signed with a dedicated certificate");
						SignerCert = Response.GetSignerCertificate();
						if (SignerCert != null)
						{
							// The explicit link holds when the signer's issuer name equals the
							// CA's subject or the CA's issuer.
							bool CAMatchesExplicitly = (!SBRDN.__Global.CompareRDN(SignerCert.IssuerRDN, CACertificate.SubjectRDN) ? SBRDN.__Global.CompareRDN(SignerCert.IssuerRDN, CACertificate.IssuerRDN) : true);
							bool CAMatchesImplicitly = false;
							bool CAMatchesByKeyIdentifier = false;
							if (!CAMatchesExplicitly)
							{
								CAMatchesByKeyIdentifier = false;
								// The key-based link finds the signer's issuer among the
								// additional certificates, else among the response's certificates
								// when it holds more than one, and compares that issuer's public
								// key with the CA's.
								TElX509Certificate Extracted = Self.FindCA(AdditionalCertificates, SignerCert, ref LocalTrusted);
								if (Extracted == null && Response.Certificates.Count > 1)
								{
									Extracted = Self.FindCA(Response.Certificates, SignerCert, ref LocalTrusted);
								}
								if (Extracted != null && CACertificate != null)
								{
									Byte[] CAPublicKey;
									Extracted.GetPublicKeyBlob(out CAPublicKey);
									Byte[] IssuerPublicKey;
									CACertificate.GetPublicKeyBlob(out IssuerPublicKey);
									CAMatchesByKeyIdentifier = SBUtils.__Global.CompareMem(CAPublicKey, IssuerPublicKey);
									SBUtils.__Global.ReleaseArray(ref CAPublicKey);
									SBUtils.__Global.ReleaseArray(ref IssuerPublicKey);
								}
								// The last fallback compares the signer's authority key identifier
								// with the CA's subject key identifier; both extensions must be
								// present (Included bits 1 and 2).
								if (!CAMatchesByKeyIdentifier)
								{
									CAMatchesImplicitly = ((SignerCert.Extensions.Included & 1) == 1 && (CACertificate.Extensions.Included & 2) == 2 && SBUtils.__Global.CompareContent(SignerCert.Extensions.AuthorityKeyIdentifier.Value, CACertificate.Extensions.SubjectKeyIdentifier.Value));
								}
							}
							// With no link found, the signer is dropped unless
							// OnOCSPResponseSignerValid accepts it, and the method then returns
							// false.
							if ((((CAMatchesImplicitly || CAMatchesByKeyIdentifier) || CAMatchesExplicitly) ? false : true))
							{
								Self.GetDefaultLogger().AddLogEntry("The credentials of the OCSP signing certificate are wrong and require explicit confirmation from user");
								bool IgnoreInvalid = false;
								TriggerOCSPResponseSignerValid(Certificate, CACertificate, Response, SignerCert, ref IgnoreInvalid);
								if (!IgnoreInvalid)
								{
									SignerCert = null;
								}
							}
						}
						ShouldValidateChain = true;
					}
					if (SignerCert != null)
					{
						Self.GetDefaultLogger().AddLogEntry("Checking OCSP response signature");
						// A nonzero Validate result means a bad signature and a false result.
						if ((Response.Validate(SignerCert) != 0))
						{
							return Result;
						}
						Self.GetDefaultLogger().AddLogEntry("OCSP signature is OK");
						if (!(Self.CheckIfTrusted(SignerCert)))
						{
							// An untrusted signer is validated recursively unless it is already on
							// the stack or carries the extension tested by HasOCSPNoCheckExtension
							// while inside its validity period; either exception counts as cvOk.
							if ((!(Self.CertificatePresentInStack(SignerCert, ValidationStack)) && !(Self.HasOCSPNoCheckExtension(SignerCert, ValidityMoment))))
							{
								Self.GetDefaultLogger().AddLogEntry("Validating OCSP signer chain");
								if (AdditionalCertificates == null)
								{
									Self.InternalValidate(SignerCert, Response.Certificates, false, Response.ProducedAt, ValidationStack, ref LocalValidity, ref Reason);
								}
								else
								{
									// Caller-supplied certificates and those embedded in the
									// response are merged into one temporary storage so that the
									// signer's chain can use both.
									TElCustomCertStorage IssuerCerts = new TElMemoryCertStorage(null);
									try
									{
										AdditionalCertificates.ExportTo(IssuerCerts);
										Response.Certificates.ExportTo(IssuerCerts);
										Self.InternalValidate(SignerCert, IssuerCerts, false, Response.ProducedAt, ValidationStack, ref LocalValidity, ref Reason);
									}
									finally
									{
										{ Object __temp_v = IssuerCerts; SBUtils.__Global.FreeAndNil(ref __temp_v); IssuerCerts = __temp_v as TElCustomCertStorage; }
									}
								}
							}
							else
							{
								LocalValidity = TSBCertificateValidity.cvOk;
								Self.GetDefaultLogger().AddLogEntry("OCSP signing certificate is already present in the validation stack or has ocsp-no-check extension, skipping further processing");
							}
							Result = (LocalValidity == TSBCertificateValidity.cvOk);
							if (Result)
							{
								Self.GetDefaultLogger().AddLogEntry("OCSP response validated successfully, just performing a couple of further policy checks");
								// Delegated signers with a KeyUsage extension need digital
								// signature or non-repudiation, and with an extended key usage
								// extension need OCSP signing; IgnoreRevocationKeyUsage disables
								// both rules, and a failure ORs reason 1024.
								if (ShouldValidateChain)
								{
									if ((SignerCert.Extensions.Included & 4) == 4)
									{
										if ((!(SignerCert.Extensions.KeyUsage.DigitalSignature) && !(SignerCert.Extensions.KeyUsage.NonRepudiation)) && !(FIgnoreRevocationKeyUsage))
										{
											LocalValidity = TSBCertificateValidity.cvInvalid;
											Reason = Reason | 1024;
											Result = false;
										}
									}
									if ((SignerCert.Extensions.Included & 2048) == 2048)
									{
										if ((!(SignerCert.Extensions.ExtendedKeyUsage.OCSPSigning) && !(FIgnoreRevocationKeyUsage)))
										{
											LocalValidity = TSBCertificateValidity.cvInvalid;
											Reason = Reason | 1024;
											Result = false;
										}
									}
								}
								if (!Result)
								{
									Self.GetDefaultLogger().AddLogEntry("Policy checks failed");
								}
							}
						}
						else
						{
							Self.GetDefaultLogger().AddLogEntry("OCSP response signed by a trusted certificate, skipping further validation");
							Result = true;
						}
					}
				}
				finally
				{
					// The response is removed from the stack on every exit path.
					ValidationStack.Remove(Response);
				}
				return Result;
			}
			/// <summary>
			/// Decides whether a CRL can be relied on: its signer must be found, its signature must
			/// verify, and an untrusted signer must validate as cvOk at the CRL's ThisUpdate time
			/// and allow CRL signing; the CRL stays on ValidationStack meanwhile to stop loops.
			/// </summary>
			protected internal Boolean ValidateCRL(TElCustomCertStorage AdditionalCertificates, TElAbstractCRL CRL, DateTime ValidityMoment, ArrayList ValidationStack, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				bool Result = false;
				Self.GetDefaultLogger().CRLValidationBegin(CRL, ValidityMoment);
				try
				{
					bool Trusted = false;
					TSBCertificateValidity LocalValidity = TSBCertificateValidity.cvInvalid;
					if (Self.CRLPresentInStack(CRL, ValidationStack))
					{
						Self.GetDefaultLogger().AddLogEntry("CRL found on stack: chain loop detected, exiting");
						LocalValidity = TSBCertificateValidity.cvChainUnvalidated;
						Reason = Reason + 8192;
						return Result;
					}
					ValidationStack.Add(CRL);
					try
					{
						TElX509Certificate SignerCert;
						// Included bit 1 is tested before the authority key identifier is read;
						// without it the signer is searched by issuer name alone.
						if ((CRL.Extensions.Included & 1) == 1)
						{
							SignerCert = Self.FindSignerCertificate(AdditionalCertificates, CRL.Issuer, CRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier, ref Trusted);
						}
						else
						{
							SignerCert = Self.FindSignerCertificate(AdditionalCertificates, CRL.Issuer, SBUtils.__Global.EmptyArray(), ref Trusted);
						}
						if (SignerCert != null)
						{
							if (CRL.Validate(SignerCert) != 0)
							{
								Self.GetDefaultLogger().AddLogEntry("Failed to validate CRL signature");
								return Result;
							}
							// A trusted signer ends validation with success; key usage is not
							// checked for it.
							if (!Trusted)
							{
								if (!Self.CertificatePresentInStack(SignerCert, ValidationStack))
								{
									Self.GetDefaultLogger().AddLogEntry("Validating CRL signer chain");
									// The signer chain is validated with CompleteChainValidation
									// off, at the CRL's ThisUpdate time, sharing the stack that
									// already holds this CRL.
									Self.InternalValidate(SignerCert, AdditionalCertificates, false, CRL.ThisUpdate, ValidationStack, ref LocalValidity, ref Reason);
								}
								else
								{
									Self.GetDefaultLogger().AddLogEntry("CRL signing certificate is already present in the validation stack, so performing no further validation");
									LocalValidity = TSBCertificateValidity.cvOk;
								}
								Result = (LocalValidity == TSBCertificateValidity.cvOk);
								if (Result)
								{
									Self.GetDefaultLogger().AddLogEntry("CRL validated successfully, just performing a couple of further policy checks");
									// Included bit 4 is tested before KeyUsage is read; without
									// CRL signing the CRL is rejected with reason 1024 unless
									// IgnoreRevocationKeyUsage is set.
									if ((SignerCert.Extensions.Included & 4) == 4)
									{
										if ((!(SignerCert.Extensions.KeyUsage.CRLSign) && !(FIgnoreRevocationKeyUsage)))
										{
											LocalValidity = TSBCertificateValidity.cvInvalid;
											Reason = Reason | 1024;
											Result = false;
										}
									}
									if (!Result)
									{
										Self.GetDefaultLogger().AddLogEntry("Policy checks failed");
									}
								}
							}
							else
							{
								Self.GetDefaultLogger().AddLogEntry("CRL signer is trusted, no further validation is needed");
								Result = true;
							}
						}
						else
						{
							Self.GetDefaultLogger().AddLogEntry("CRL signing certificate was not found");
						}
					}
					finally
					{
						ValidationStack.Remove(CRL);
					}
				}
				finally
				{
					Self.GetDefaultLogger().CRLValidationEnd(CRL, Result, Reason);
				}
				return Result;
			}
			/// <summary>
			/// Core validation. The certificate tree is walked breadth-first: PreviousList holds
			/// the certificates of the current level, each is checked against each of its candidate
			/// CAs, FilterResults merges the per-CA outcomes and keeps the CAs to follow, and those
			/// become the next level until no entries remain or a rule stops the walk; Validity and
			/// Reason end with the combined result.
			/// </summary>
			protected internal void InternalValidate(TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, DateTime ValidityMoment, ArrayList ValidationStack, ref TSBCertificateValidity Validity, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				TElX509Certificate CurrentCertificate = null;
				TElX509Certificate CA = null;
				bool Trusted = false;
				bool DoContinue = false;
				TSBCertificateValidity TotalCAsValidity = TSBCertificateValidity.cvOk;
				Int32 TotalCAsReason = 0;
				TElGeneralNames AltName = null;
				TSBCertificateValidity TempValidity = TSBCertificateValidity.cvOk;
				Int32 TempReason = 0;
				SBUtils.__Global.CheckLicenseKey(4);
				Int32 Level = 0;
				// A null certificate yields cvStorageError, and Reason is left untouched.
				if (Certificate == null)
				{
					Validity = TSBCertificateValidity.cvStorageError;
					return;
				}
				// A certificate already on the caller's stack means a nested CRL or OCSP check has
				// looped back; it reports cvChainUnvalidated and adds 8192.
				if (Self.CertificatePresentInStack(Certificate, ValidationStack))
				{
					Validity = TSBCertificateValidity.cvChainUnvalidated;
					Reason = Reason + 8192;
					return;
				}
				// A reusable cached result for the whole certificate short-circuits the run unless
				// OnCertificateFoundInCache rejects it.
				if (FCacheValidationResults && Self.IsCertificateInCache(Certificate, ValidityMoment, ref TempValidity, ref TempReason) && TriggerCertificateFoundInCache(Certificate, TempValidity, TempReason))
				{
					Self.GetDefaultLogger().AddLogEntry("Certificate " + Certificate.SubjectRDN.SaveToDNString() + " found in the cache (validity: " + Self.GetDefaultLogger().GetValidityString(TempValidity) + ", reason: " + Self.GetDefaultLogger().GetValidityReasonString(TempReason) + "), skipping the validation routine");
					Validity = TempValidity;
					Reason = TempReason;
					return;
				}
				// Example: with a limit of 5000 ms and 5500 ms elapsed since FValidationStart, the
				// run ends as cvInvalid with Reason replaced by 4096.
				if (FMaxValidationTime > 0)
				{
					if (SBUtils.__Global.TickDiff(FValidationStart, SBUtils.__Global.GetTickCount())>FMaxValidationTime)
					{
						Self.GetDefaultLogger().AddLogEntry("Maximum validation time (" + SBStrUtils.__Global.IntToStr(FMaxValidationTime) + "ms) exceeded, exiting");
						Validity = TSBCertificateValidity.cvInvalid;
						Reason = 4096;
						return;
					}
				}
				// CAResults holds the per-CA outcomes of one certificate, CurrentLevelResults one
				// merged outcome per certificate of the level, CurrentList the entries of the next
				// level, and InterimCache the per-certificate outcomes of this run.
				TElX509CACertificateList CAs = new TElX509CACertificateList();
				TElX509ChainEntryValidationResultList PreviousList = new TElX509ChainEntryValidationResultList();
				TElX509ChainEntryValidationResultList CurrentList = new TElX509ChainEntryValidationResultList();
				TElX509ChainEntryValidationResultList CAResults = new TElX509ChainEntryValidationResultList();
				TElX509ChainEntryValidationResultList CurrentLevelResults = new TElX509ChainEntryValidationResultList();
				TElCacheCertStorage InterimCache = new TElCacheCertStorage(null);
				try
				{
					// The tree starts with the certificate itself as cvOk with reason 0, and it
					// receives its own copy of the caller's stack so that each path tracks its
					// visited items separately.
					PreviousList.Add(Certificate, TSBCertificateValidity.cvOk, 0, false, true, false);
					if (ValidationStack != null)
					{
						int i__ = ValidationStack.Count-1;
						for (int i = 0; i <= i__; i++)
							PreviousList[0].ValidationStack.Add(ValidationStack[i]);
					}
					// Certificates shipped with the certificate become issuer candidates for this
					// and any nested validation in the same run.
					if (Certificate.Chain != null)
					{
						FChainCertificates.ImportFrom(Certificate.Chain, false);
					}
					bool Stop = false;
					// Result of the first trusted certificate met while the walk keeps going; it
					// may replace the final result once the loop ends.
					TSBCertificateValidity FirstTrustedValidity = TSBCertificateValidity.cvInvalid;
					int FirstTrustedReason = 0;
					while (true)
					{
						if (PreviousList.Count == 0)
							break;
						if (FMaxValidationTime > 0)
						{
							if (SBUtils.__Global.TickDiff(FValidationStart, SBUtils.__Global.GetTickCount())>FMaxValidationTime)
							{
								Self.GetDefaultLogger().AddLogEntry("Maximum validation time (" + SBStrUtils.__Global.IntToStr(FMaxValidationTime) + "ms) exceeded, exiting");
								Validity = TSBCertificateValidity.cvInvalid;
								Reason = 4096;
								return;
							}
						}
						Self.GetDefaultLogger().AddLogEntry("Starting validation of certificate tree level #" + SBStrUtils.__Global.IntToStr(Level) + " (total entries: " + SBStrUtils.__Global.IntToStr(PreviousList.Count) + ")");
						CurrentLevelResults.Clear();
						CurrentList.Clear();
						int i__ = PreviousList.Count-1;
						for (int i = 0; i <= i__; i++)
						{
							Self.GetDefaultLogger().AddLogEntry("Processing tree level #" + SBStrUtils.__Global.IntToStr(Level) + " entry #" + SBStrUtils.__Global.IntToStr(i + 1));
							CurrentCertificate = PreviousList[i].Certificate;
							// A certificate already on its own path's stack means the issuer graph
							// has a cycle; that path ends as cvChainUnvalidated with 8192 instead
							// of looping forever.
							if (Self.CertificatePresentInStack(CurrentCertificate, PreviousList[i].ValidationStack))
							{
								Self.GetDefaultLogger().AddLogEntry("Certificate entry found in the validation stack, indicating a cycle in the certificate chain (graph). Proceeding with this subchain will result in an infinite loop. Exiting with Storage Error/Failure sub-result.");
								CurrentLevelResults.Add(CurrentCertificate, TSBCertificateValidity.cvChainUnvalidated, 8192, false, true, false);
								continue;
							}
							if (FCacheValidationResults && Self.IsCertificateInCache(CurrentCertificate, ValidityMoment, ref TempValidity, ref TempReason) && TriggerCertificateFoundInCache(CurrentCertificate, TempValidity, TempReason))
							{
								Self.GetDefaultLogger().AddLogEntry("Certificate " + CurrentCertificate.SubjectRDN.SaveToDNString() + " found in the cache with validity " + Self.GetDefaultLogger().GetValidityString(TempValidity) + " and reason " + Self.GetDefaultLogger().GetValidityReasonString(TempReason));
								Self.GetDefaultLogger().AddLogEntry("Using the cached validation result for the current subpath and jumping over to the next subpath");
								// The cached outcome is combined with the current TotalCAsValidity
								// and TotalCAsReason, and that subpath is not followed further.
								Self.GetCumulativeValidity(TotalCAsValidity, TotalCAsReason, TempValidity, TempReason, ref TempValidity, ref TempReason);
								Self.GetDefaultLogger().AddLogEntry("Cumulative validity (current + cached) is " + Self.GetDefaultLogger().GetValidityString(TempValidity) + ", reason is " + Self.GetDefaultLogger().GetValidityReasonString(TempReason));
								CurrentLevelResults.Add(CurrentCertificate, TempValidity, TempReason, false, true, false);
								continue;
							}
							Self.GetDefaultLogger().AddLogEntry("Certificate " + CurrentCertificate.SubjectRDN.SaveToDNString() + " not present in the cache, or validation result caching is turned off. Running the full validation procedure.");
							// Pushing the certificate before its revocation checks lets nested CRL
							// and OCSP validations detect loops through it.
							PreviousList[i].ValidationStack.Add(CurrentCertificate);
							CAResults.Clear();
							bool CertTrusted = false;
							Trusted = false;
							TriggerBeforeProcessing(CurrentCertificate, PreviousList[i].Validity, PreviousList[i].Reason);
							Self.GetDefaultLogger().CertificateProcessingBegin(CurrentCertificate, PreviousList[i].Validity, PreviousList[i].Reason);
							Self.AddUsedCertificate(CurrentCertificate);
							// Each entry starts from the outcome carried up from the certificate
							// it was found for, so failures below it flow upward.
							TotalCAsValidity = PreviousList[i].Validity;
							TotalCAsReason = PreviousList[i].Reason;
							bool IgnoreValidity = false;
							// A blocked certificate is made invalid with reason bit 2048, and its
							// other checks are skipped unless ValidateInvalidCertificates is set.
							if (Self.CertificateIsBlocked(CurrentCertificate))
							{
								Self.GetDefaultLogger().AddLogEntry("Certificate is blocked");
								TotalCAsValidity = TSBCertificateValidity.cvInvalid;
								TotalCAsReason |= 2048;
								if (!FValidateInvalidCertificates)
								{
									IgnoreValidity = true;
								}
							}
							if (!IgnoreValidity)
							{
								CertTrusted = Self.CheckIfTrusted(CurrentCertificate);
							}
							if (CertTrusted)
							{
								Self.GetDefaultLogger().AddLogEntry("Certificate is explicitly trusted");
							}
							// Trusted certificates are checked only when
							// CheckStrongAlgorithmForTrusted is set; IsStrongAlgorithm looks at
							// the certificate's own signature hash.
							if (!IgnoreValidity && (CertTrusted ? Self.CheckStrongAlgorithmForTrusted : true) && FWeakAlgorithmHandlingMode != TSBWeakAlgorithmHandlingMode.wahIgnore && !Self.IsStrongAlgorithm(CurrentCertificate, CurrentCertificate))
							{
								TotalCAsReason |= 16384;
								if (FWeakAlgorithmHandlingMode == TSBWeakAlgorithmHandlingMode.wahError)
								{
									TotalCAsValidity = TSBCertificateValidity.cvInvalid;
									if (!FValidateInvalidCertificates)
									{
										IgnoreValidity = true;
									}
								}
							}
							// A trusted certificate inside its validity period skips its remaining
							// checks unless complete chain validation is forced for trusted
							// certificates.
							if (!IgnoreValidity && (CertTrusted ? Self.CheckValidityPeriodForTrusted : true))
							{
								Self.GetDefaultLogger().AddLogEntry("Checking validity period");
								Self.CheckValidityPeriod(CurrentCertificate, ValidityMoment, ref TotalCAsValidity, ref TotalCAsReason);
								if (CertTrusted && TotalCAsValidity == TSBCertificateValidity.cvOk && !(FForceCompleteChainValidationForTrusted))
								{
									IgnoreValidity = true;
								}
							}
							else
							{
								// Reached when checks are already being skipped, or for a trusted
								// certificate when CheckValidityPeriodForTrusted is off; without
								// forced complete validation the remaining checks are then
								// skipped.
								if (!FForceCompleteChainValidationForTrusted)
								{
									IgnoreValidity = true;
								}
							}
							// An invalid certificate gets no signature or revocation checks unless
							// ValidateInvalidCertificates is set.
							if ((TotalCAsValidity == TSBCertificateValidity.cvInvalid && !(FValidateInvalidCertificates)))
							{
								IgnoreValidity = true;
							}
							CAs.Clear();
							// A single null CA entry makes the loop below run once, handling the
							// certificate without looking for issuers.
							if (CurrentCertificate.SelfSigned || (CertTrusted && !FForceCompleteChainValidationForTrusted))
							{
								Self.GetDefaultLogger().AddLogEntry("Certificate is self-signed or trusted, no chain validation will be performed");
								CA = null;
								CAs.Add(null, false, false);
							}
							else
							{
								Self.GetDefaultLogger().AddLogEntry("Certificate is not self-signed, so looking for its CA(s)");
								Self.FindCA(AdditionalCertificates, CurrentCertificate, CAs);
								int i1 = 0;
								while (true)
								{
									if (i1 >= CAs.Count)
										break;
									// Candidates rejected by OnCACertificateFound are removed in
									// place; the index advances only when an entry is kept.
									if (!TriggerCACertificateFound(CurrentCertificate, CAs[i1].Certificate, CAs[i1].Trusted))
									{
										CAs.Remove(i1);
									}
									else
									{
										i1++;
									}
								}
								// With no candidates left, OnCACertificateNeeded may supply one,
								// which is also cached in FCachedCACertificates for later runs.
								if (CAs.Count == 0)
								{
									Self.GetDefaultLogger().AddLogEntry("No CA certificates have been found");
									CA = null;
									TriggerCACertificateNeeded(CurrentCertificate, ref CA);
									if (CA != null)
									{
										FCachedCACertificates.Add(CA, false);
									}
									// The entry is added even when the CA is null, so the loop
									// below runs once and reports the missing CA with reason 32.
									CAs.Add(CA, false, true);
								}
								else
								{
									Self.GetDefaultLogger().AddLogEntry(SBStrUtils.__Global.IntToStr(CAs.Count) + " CA certificate(s) have been found:");
									int i__1 = CAs.Count-1;
									for (int j = 0; j <= i__1; j++)
									{
										Self.GetDefaultLogger().AddLogEntry("  - " + __Global.GetCertIdentifierForLogger(CAs[j].Certificate) + (CAs[j].Trusted ? " (trusted)" : ""));
									}
								}
							}
							if (CAs.Count == 0)
							{
								Self.GetDefaultLogger().AddLogEntry("WARNING: Inconsistent state reached. CA list is empty while it shouldn't.");
							}
							int i__2 = CAs.Count-1;
							for (int i1 = 0; i1 <= i__2; i1++)
							{
								CA = CAs[i1].Certificate;
								Self.GetDefaultLogger().AddLogEntry("Processing CA certificate " + SBStrUtils.__Global.IntToStr(i1 + 1) + " of " + SBStrUtils.__Global.IntToStr(CAs.Count) + " (" + __Global.GetCertIdentifierForLogger(CA) + ")");
								// Every candidate CA starts from the same inherited outcome, so
								// one CA's failure does not leak into another's result.
								TSBCertificateValidity CurrentValidity = TotalCAsValidity;
								Int32 CurrentReason = TotalCAsReason;
								TriggerBeforeValidation(CurrentCertificate, CA);
								Self.GetDefaultLogger().CertificateValidationBegin(CurrentCertificate, CA, CurrentValidity, CurrentReason);
								if (CA != null)
								{
									Trusted = CAs[i1].Trusted;
									if (Trusted)
									{
										Self.GetDefaultLogger().AddLogEntry("The processed CA certificate is explicitly trusted");
									}
									else
									{
										Self.GetDefaultLogger().AddLogEntry("The processed CA certificate is not explicitly trusted");
									}
								}
								else
								{
									Self.GetDefaultLogger().AddLogEntry("CA entry is NULL, meaning this certificate is either self-signed (OK), or we were unable to retrieve a CA certificate for it (not that good)");
									if (CurrentCertificate.SelfSigned)
									{
										Self.GetDefaultLogger().AddLogEntry("This certificate is self-signed");
										if (CertTrusted)
										{
											Trusted = true;
										}
									}
								}
								if (!(IgnoreValidity))
								{
									// A self-signed certificate acts as its own CA: a bad
									// signature gives cvInvalid with reason 16, a good one cvOk if
									// trusted or cvSelfSigned otherwise.
									if (CurrentCertificate.SelfSigned)
									{
										Self.GetDefaultLogger().AddLogEntry("Certificate is self-signed and is a CA for itself");
										CA = CurrentCertificate;
										CertTrusted = Trusted;
										if (!(CurrentCertificate.Validate()))
										{
											Self.GetDefaultLogger().AddLogEntry("Certificate signature is invalid");
											CurrentReason = CurrentReason | 16;
											CurrentValidity = TSBCertificateValidity.cvInvalid;
										}
										else
										{
											Self.GetDefaultLogger().AddLogEntry("Certificate signature is OK");
											if (CertTrusted)
											{
												CurrentValidity = TSBCertificateValidity.cvOk;
											}
											else
											{
												CurrentValidity = TSBCertificateValidity.cvSelfSigned;
											}
										}
										if (FImplicitlyTrustSelfSignedCertificates && CurrentValidity == TSBCertificateValidity.cvSelfSigned)
										{
											CurrentValidity = TSBCertificateValidity.cvOk;
										}
									}
									else
									{
										// A missing CA makes the certificate invalid with reason
										// 32.
										if (CA == null)
										{
											Self.GetDefaultLogger().AddLogEntry("CA certificate not found for this certificate, can't proceed with chain validation");
											Self.GetDefaultLogger().AddLogEntry("(certificate expected: " + CurrentCertificate.IssuerRDN.SaveToDNString() + ")");
											CurrentValidity = TSBCertificateValidity.cvInvalid;
											CurrentReason = CurrentReason | 32;
										}
										else
										{
											// Clears reason bit 32 that may have been inherited,
											// since a CA has now been found for this certificate.
											CurrentReason = CurrentReason & (~32);
											Self.GetDefaultLogger().AddLogEntry("Checking CA certificate extensions");
											// Level is the number of certificates between the leaf
											// and the one being processed; it is checked against
											// the CA's path length limit.
											if (!Self.CheckCAConstraints(CurrentCertificate, CA, Level, ref AltName))
											{
												CurrentValidity = TSBCertificateValidity.cvInvalid;
												CurrentReason = CurrentReason | 64;
											}
											else
											{
												if (!CurrentCertificate.ValidateWithCA(CA))
												{
													Self.GetDefaultLogger().AddLogEntry("Certificate signature is invalid");
													CurrentReason = CurrentReason | 16;
													CurrentValidity = TSBCertificateValidity.cvInvalid;
												}
											}
										}
									}
									// Self-signed certificates get revocation checks only when
									// ForceRevocationCheckForRoot is set.
									if ((CurrentCertificate.SelfSigned ? FForceRevocationCheckForRoot : true))
									{
										Self.GetDefaultLogger().AddLogEntry("Running revocation check");
										bool RevocationCRLExists = false;
										bool RevocationOCSPExists = false;
										if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpCheckBoth)
										{
											Self.GetDefaultLogger().AddLogEntry("Revocation check preference: CRL and OCSP");
											// Each revocation check is skipped once the
											// certificate is already invalid, unless
											// ValidateInvalidCertificates is set.
											if (CheckCRL && (CurrentValidity == TSBCertificateValidity.cvInvalid ? FValidateInvalidCertificates : true))
											{
												Self.PerformCRLCheck(AdditionalCertificates, CurrentCertificate, CA, ValidityMoment, PreviousList[i].ValidationStack, ref CurrentValidity, ref CurrentReason, ref RevocationCRLExists);
											}
											if (CheckOCSP && (CurrentValidity == TSBCertificateValidity.cvInvalid ? FValidateInvalidCertificates : true))
											{
												Self.PerformOCSPCheck(AdditionalCertificates, CurrentCertificate, CA, ValidityMoment, PreviousList[i].ValidationStack, ref CurrentValidity, ref CurrentReason, ref RevocationOCSPExists);
											}
										}
										else
										{
											if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpPreferOCSP)
											{
												Self.GetDefaultLogger().AddLogEntry("Revocation check preference: OCSP then CRL");
												if (CheckOCSP && (CurrentValidity == TSBCertificateValidity.cvInvalid ? FValidateInvalidCertificates : true))
												{
													Self.PerformOCSPCheck(AdditionalCertificates, CurrentCertificate, CA, ValidityMoment, PreviousList[i].ValidationStack, ref CurrentValidity, ref CurrentReason, ref RevocationOCSPExists);
												}
												// The CRL fallback runs when no OCSP source existed,
												// or when OCSP flagged reason 256; a clean OCSP
												// answer makes the CRL check unnecessary.
												if ((RevocationOCSPExists ? (CurrentReason & 256) == 0x100 : true))
												{
													Self.GetDefaultLogger().AddLogEntry("OCSP check was not possible or unsuccessful, proceeding with CRL check");
													if (CheckCRL && (CurrentValidity == TSBCertificateValidity.cvInvalid ? FValidateInvalidCertificates : true))
													{
														Self.PerformCRLCheck(AdditionalCertificates, CurrentCertificate, CA, ValidityMoment, PreviousList[i].ValidationStack, ref CurrentValidity, ref CurrentReason, ref RevocationCRLExists);
													}
												}
											}
											else
											{
												if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpPreferCRL)
												{
													Self.GetDefaultLogger().AddLogEntry("Revocation check preference: CRL then OCSP");
													if (CheckCRL && (CurrentValidity == TSBCertificateValidity.cvInvalid ? FValidateInvalidCertificates : true))
													{
														Self.PerformCRLCheck(AdditionalCertificates, CurrentCertificate, CA, ValidityMoment, PreviousList[i].ValidationStack, ref CurrentValidity, ref CurrentReason, ref RevocationCRLExists);
													}
													// Mirror rule: OCSP runs when no CRL was expected or
													// the CRL check flagged reason 128.
													if ((RevocationCRLExists ? (CurrentReason & 128) == 0x80 : true))
													{
														Self.GetDefaultLogger().AddLogEntry("CRL check was not possible or unsuccessful, proceeding with OCSP check");
														if (CheckOCSP && (CurrentValidity == TSBCertificateValidity.cvInvalid ? FValidateInvalidCertificates : true))
														{
															Self.PerformOCSPCheck(AdditionalCertificates, CurrentCertificate, CA, ValidityMoment, PreviousList[i].ValidationStack, ref CurrentValidity, ref CurrentReason, ref RevocationOCSPExists);
														}
													}
												}
											}
										}
										// Applies only when MandatoryRevocationCheck is set
										// together with at least one of the mandatory CRL or OCSP
										// options. The certificate fails when the only existing
										// source failed (CRL-only with 128, or OCSP-only with
										// 256), or when both bits are set (384 = 128 | 256); one
										// failed source next to a clean one passes.
										if (((FMandatoryCRLCheck || FMandatoryOCSPCheck) && FMandatoryRevocationCheck) ? ((RevocationOCSPExists && !(RevocationCRLExists) && ((CurrentReason & 128) == 0x80)) || (RevocationCRLExists && !(RevocationOCSPExists) && ((CurrentReason & 256) == 0x100))) || ((RevocationOCSPExists || RevocationCRLExists) && ((CurrentReason & 384) == 384)) : false)
										{
											CurrentValidity = TSBCertificateValidity.cvInvalid;
											Self.GetDefaultLogger().AddLogEntry("Failed to retrieve adequate revocation information");
										}
										Self.GetDefaultLogger().AddLogEntry("Revocation check completed");
									}
								}
								// A cvOk outcome lets the walk continue above this CA; any other
								// outcome continues only under complete chain validation.
								Boolean DoContinueTemp = ((CurrentValidity == TSBCertificateValidity.cvOk ? true : CompleteChainValidation));
								// A self-signed certificate was its own CA; resetting it to null
								// keeps AppendResults from queueing the certificate again as its
								// own issuer.
								if (CA == CurrentCertificate)
								{
									CA = null;
								}
								Self.GetDefaultLogger().CertificateValidationEnd(CurrentCertificate, CA, CurrentValidity, CurrentReason);
								TriggerAfterValidation(CurrentCertificate, CA, ref CurrentValidity, ref CurrentReason, ref DoContinueTemp);
								// Each per-CA result stores the CA to visit next and receives a
								// copy of the path's stack.
								Int32 Pos = CAResults.Add(CA, CurrentValidity, CurrentReason, Trusted, DoContinueTemp, true);
								int i__3 = PreviousList[i].ValidationStack.Count-1;
								for (int i11 = 0; i11 <= i__3; i11++)
									CAResults[Pos].ValidationStack.Add(PreviousList[i].ValidationStack[i11]);
							}
							// FilterResults turns the per-CA results into this certificate's
							// outcome and prunes CAResults down to the CAs worth following.
							Self.FilterResults(CAResults, CurrentCertificate, CompleteChainValidation, ref TotalCAsValidity, ref TotalCAsReason, ref Trusted, ref DoContinue);
							CurrentLevelResults.Add(CurrentCertificate, TotalCAsValidity, TotalCAsReason, Trusted, DoContinue, false);
							// Under the pessimistic and no-cross-certification strategies, any
							// non-cvOk certificate ends the whole run unless complete chain
							// validation was requested.
							if ((TotalCAsValidity != TSBCertificateValidity.cvOk) && (!CompleteChainValidation) && ((FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsPessimistic) || (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification)))
							{
								Self.GetDefaultLogger().AddLogEntry("Current level CA validity is not OK. Current processing strategy instructs us to terminate the validation process.");
								Validity = TotalCAsValidity;
								Reason = TotalCAsReason;
								CurrentList.Clear();
								Stop = true;
							}
							else
							{
								if ((TotalCAsValidity == TSBCertificateValidity.cvOk) && CertTrusted)
								{
									Self.GetDefaultLogger().AddLogEntry("At least one CA certificate is trusted");
									// A trusted certificate with a cvOk outcome ends the walk
									// under the optimistic, smart and no-cross-certification
									// strategies, unless complete validation is requested or
									// forced; otherwise its result is remembered in
									// FirstTrustedValidity.
									if (!FForceCompleteChainValidationForTrusted && !(CompleteChainValidation) && ((FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic) || (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsSmart) || (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification)))
									{
										Self.GetDefaultLogger().AddLogEntry("We are instructed not to perform chain validation for it");
										Validity = TotalCAsValidity;
										Reason = TotalCAsReason;
										CurrentList.Clear();
										Stop = true;
									}
									else
									{
										Self.GetDefaultLogger().AddLogEntry("But we are instructed to continue the validation until the whole chain is processed");
										if (CertTrusted)
										{
											FirstTrustedValidity = TotalCAsValidity;
											FirstTrustedReason = TotalCAsReason;
										}
									}
								}
							}
							Self.GetDefaultLogger().CertificateProcessingEnd(CurrentCertificate, TotalCAsValidity, TotalCAsReason);
							// OnAfterCertificateProcessing can override both the outcome and the
							// decision to stop.
							DoContinue = !(Stop);
							TriggerAfterProcessing(CurrentCertificate, ref TotalCAsValidity, ref TotalCAsReason, ref DoContinue);
							Stop = !(DoContinue);
							// Per-certificate outcomes go to the interim cache and reach the
							// global cache only if the whole run succeeds.
							if (FCacheValidationResults)
							{
								Self.GetDefaultLogger().AddLogEntry("Adding certificate " + CurrentCertificate.SubjectRDN.SaveToDNString() + " to the interim cache");
								Self.AddCertificateToInterimCache(InterimCache, CurrentCertificate, ValidityMoment, TotalCAsValidity, TotalCAsReason);
							}
							if (Stop)
							{
								Self.GetDefaultLogger().AddLogEntry("Terminating CA validation loop");
								break;
							}
							else
							{
								// Only the surviving CAs become next-level entries, each carrying
								// its own stack.
								Self.AppendResults(CAResults, CurrentList);
							}
						}
						Self.GetDefaultLogger().AddLogEntry("Finished processing tree level #" + SBStrUtils.__Global.IntToStr(Level));
						Self.GetDefaultLogger().AddLogEntry("Generating cumulative 'per-level' results out of " + SBStrUtils.__Global.IntToStr(CurrentLevelResults.Count) + " individual results");
						// All certificates of the level are merged with no certificate argument,
						// which yields one outcome per tree level.
						Self.FilterResults(CurrentLevelResults, null, CompleteChainValidation, ref TotalCAsValidity, ref TotalCAsReason, ref Trusted, ref DoContinue);
						Self.GetDefaultLogger().AddLogEntry("Level validity is " + Self.GetDefaultLogger().GetValidityString(TotalCAsValidity) + ", reason is " + Self.GetDefaultLogger().GetValidityReasonString(TotalCAsReason) + "; flagging that as interim final validity.");
						// At level 0 the level outcome is the result itself; higher levels can
						// only degrade it.
						if (CurrentCertificate == Certificate)
						{
							Validity = TotalCAsValidity;
							Reason = TotalCAsReason;
						}
						else
						{
							// Example: a cvOk leaf whose level-1 CAs merge to cvInvalid with
							// reason 8 ends as cvChainUnvalidated with 8 ORed into Reason.
							if ((Validity == TSBCertificateValidity.cvOk && TotalCAsValidity != TSBCertificateValidity.cvOk))
							{
								Validity = TSBCertificateValidity.cvChainUnvalidated;
							}
							if (TotalCAsReason != 0)
							{
								Reason |= TotalCAsReason;
							}
						}
						if (Stop)
						{
							Self.GetDefaultLogger().AddLogEntry("Terminating main validation loop");
							break;
						}
						{ TElX509ChainEntryValidationResultList Tmp = PreviousList; PreviousList = CurrentList; CurrentList = Tmp; }
						Level++;
						Self.GetDefaultLogger().AddLogEntry("Proceeding to tree level #" + SBStrUtils.__Global.IntToStr(Level) + " with " + SBStrUtils.__Global.IntToStr(PreviousList.Count) + " certificates");
					}
					// A trusted certificate met along the way can override the final result:
					// unconditionally under the optimistic, smart and no-cross-certification
					// strategies, and under the pessimistic strategy only when the result is cvOk
					// or cvChainUnvalidated.
					if (FirstTrustedValidity == TSBCertificateValidity.cvOk)
					{
						Self.GetDefaultLogger().AddLogEntry("One of intermediary CA certificates is trusted, checking if we can pass that as the final validation result");
						if ((Self.CrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsOptimistic) || (Self.CrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsSmart) || (Self.CrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification))
						{
							Validity = FirstTrustedValidity;
							Reason = FirstTrustedReason;
							Self.GetDefaultLogger().AddLogEntry("Yes, the chosen strategy allows us to do that");
						}
						else
						{
							if (((Validity == TSBCertificateValidity.cvOk || Validity == TSBCertificateValidity.cvChainUnvalidated)))
							{
								Validity = FirstTrustedValidity;
								Reason = FirstTrustedReason;
								Self.GetDefaultLogger().AddLogEntry("Yes, the chosen strategy and final validity allow us to do that");
							}
						}
					}
					if (FCacheValidationResults)
					{
						Self.GetDefaultLogger().AddLogEntry("Adding checked certificate to the main cache with validity " + Self.GetDefaultLogger().GetValidityString(Validity) + " and reason " + Self.GetDefaultLogger().GetValidityReasonString(Reason));
						Self.AddCertificateToCache(Certificate, ValidityMoment, Validity, Reason);
						// The interim cache is published only after a cvOk run, so outcomes from
						// failed runs never enter the global cache.
						if (Validity == TSBCertificateValidity.cvOk)
						{
							Self.GetDefaultLogger().AddLogEntry("As the validation was successful, adding the contents of the interim cache to the main cache");
							Self.PersistentiateInterimCache(InterimCache);
						}
					}
				}
				finally
				{
					{ Object __temp_v = InterimCache; SBUtils.__Global.FreeAndNil(ref __temp_v); InterimCache = __temp_v as TElCacheCertStorage; }
					{ Object __temp_v = PreviousList; SBUtils.__Global.FreeAndNil(ref __temp_v); PreviousList = __temp_v as TElX509ChainEntryValidationResultList; }
					{ Object __temp_v = CurrentLevelResults; SBUtils.__Global.FreeAndNil(ref __temp_v); CurrentLevelResults = __temp_v as TElX509ChainEntryValidationResultList; }
					{ Object __temp_v = CAResults; SBUtils.__Global.FreeAndNil(ref __temp_v); CAResults = __temp_v as TElX509ChainEntryValidationResultList; }
					{ Object __temp_v = CurrentList; SBUtils.__Global.FreeAndNil(ref __temp_v); CurrentList = __temp_v as TElX509ChainEntryValidationResultList; }
					{ Object __temp_v = CAs; SBUtils.__Global.FreeAndNil(ref __temp_v); CAs = __temp_v as TElX509CACertificateList; }
				}
			}
			/// <summary>
			/// Merges several validation results into one validity, reason, trust flag and continue
			/// flag according to the cross-certification strategy, and removes from
			/// ValidationResults the entries that should not be followed further; Trusted is only
			/// ever set to true here, otherwise it keeps the caller's value.
			/// </summary>
			protected internal void FilterResults(TElX509ChainEntryValidationResultList ValidationResults, TElX509Certificate Certificate, bool CompleteChainValidation, ref TSBCertificateValidity Validity, ref Int32 Reason, ref Boolean Trusted, ref Boolean DoContinue)
			{
				TElX509CertificateValidator Self = this;
				TSBCertificateValidity TempValidity = TSBCertificateValidity.cvOk;
				Int32 TempReason = 0;
				int[] TempInts = new int[5];
				int[] TempInts2 = new int[5];
				String CertInfo = (Certificate != null ? " for certificate (" + __Global.GetCertIdentifierForLogger(Certificate) + ")" : "");
				Self.GetDefaultLogger().AddLogEntry("Processing CA validation results" + CertInfo + " and getting cumulative validity figures");
				Self.GetDefaultLogger().AddLogEntry("Total results to process: " + SBStrUtils.__Global.IntToStr(ValidationResults.Count));
				if (ValidationResults.Count > 1)
				{
					Self.GetDefaultLogger().AddLogEntry("This is a cross-certification scenario: several different CAs were found");
					Self.GetDefaultLogger().AddLogEntry(__Global.CrossCertificationValidationStrategyToStr(Self.CrossCertificationValidationStrategy) + " strategy will be applied to construct the final validation result if conflicting intermediary results are encountered");
					if (Self.CrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification)
					{
						Self.GetDefaultLogger().AddLogEntry("As cross certification validation strategy is set to 'no cross certification', only the first CA validation result will be considered, and the rest will be discarded");
					}
				}
				else
				{
					if (ValidationResults.Count == 0)
					{
						Self.GetDefaultLogger().AddLogEntry("The provided list is empty, meaning no CAs were found");
					}
				}
				// Under csvsNoCrossCertification the first result decides and the list is left
				// unpruned.
				if (ValidationResults.Count >= 1 && Self.CrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification)
				{
					Validity = ValidationResults[0].Validity;
					Reason = ValidationResults[0].Reason;
					Trusted = ValidationResults[0].Trusted;
					DoContinue = ValidationResults[0].DoContinue;
					Self.GetDefaultLogger().AddLogEntry("Cumulative validity for this set of results is " + Self.GetDefaultLogger().GetValidityString(Validity) + ", reason: " + Self.GetDefaultLogger().GetValidityReasonString(Reason) + ", trusted: " + __Global.BoolToStr(Trusted, true) + ", continuing: " + __Global.BoolToStr(DoContinue, true));
					return;
				}
				// For an empty list this provisional value survives only under
				// csvsNoCrossCertification; the strategy switch below replaces it, giving
				// cvStorageError with reason 0.
				if (ValidationResults.Count == 0)
				{
					Validity = TSBCertificateValidity.cvChainUnvalidated;
					Reason = 32;
				}
				bool Trust = false;
				int i__ = ValidationResults.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					// Counts and reason sums are indexed by the validity's integer value (0 cvOk,
					// 1 cvSelfSigned, 2 cvInvalid, 3 cvStorageError, 4 cvChainUnvalidated, as the
					// switch below reads them), so two invalid results with reasons 16 and 64 give
					// a reason of 80.
					TempInts[(int)ValidationResults[i].Validity]++;
					TempInts2[(int)ValidationResults[i].Validity] = TempInts2[(int)ValidationResults[i].Validity] + ValidationResults[i].Reason;
					if (ValidationResults[i].Validity == TSBCertificateValidity.cvOk)
					{
						// The first trusted cvOk result is remembered, to be reported when the
						// merged validity turns out cvOk.
						if ((ValidationResults[i].Trusted && !(Trust)))
						{
							Trust = true;
							TempValidity = ValidationResults[i].Validity;
							TempReason = ValidationResults[i].Reason;
						}
					}
				}
				// Optimistic and smart rank cvOk above cvInvalid, cvSelfSigned, cvChainUnvalidated
				// and cvStorageError; pessimistic ranks cvInvalid first and cvOk last.
				switch (FCrossCertificationValidationStrategy)
				{
					case TSBX509CrossCertificationValidationStrategy.csvsOptimistic:
					case TSBX509CrossCertificationValidationStrategy.csvsSmart:
					{
						if (TempInts[0] > 0)
						{
							Validity = TSBCertificateValidity.cvOk;
						}
						else
						{
							if (TempInts[2] > 0)
							{
								Validity = TSBCertificateValidity.cvInvalid;
							}
							else
							{
								if (TempInts[1] > 0)
								{
									Validity = TSBCertificateValidity.cvSelfSigned;
								}
								else
								{
									if (TempInts[4] > 0)
									{
										Validity = TSBCertificateValidity.cvChainUnvalidated;
									}
									else
									{
										Validity = TSBCertificateValidity.cvStorageError;
									}
								}
							}
						}
						Reason = TempInts2[(int)Validity];
						// Without complete chain validation, only cvOk results stay in the list to
						// be followed.
						if (!CompleteChainValidation)
						{
							int i1 = 0;
							while (true)
							{
								if (i1 >= ValidationResults.Count)
									break;
								if (ValidationResults[i1].Validity != TSBCertificateValidity.cvOk)
								{
									ValidationResults.Remove(i1);
								}
								else
								{
									i1++;
								}
							}
						}
						break;
					}
					case TSBX509CrossCertificationValidationStrategy.csvsPessimistic:
					{
						if (TempInts[2] > 0)
						{
							Validity = TSBCertificateValidity.cvInvalid;
						}
						else
						{
							if (TempInts[1] > 0)
							{
								Validity = TSBCertificateValidity.cvSelfSigned;
							}
							else
							{
								if (TempInts[4] > 0)
								{
									Validity = TSBCertificateValidity.cvChainUnvalidated;
								}
								else
								{
									if (TempInts[3] > 0)
									{
										Validity = TSBCertificateValidity.cvStorageError;
									}
									else
									{
										if (TempInts[0] > 0)
										{
											Validity = TSBCertificateValidity.cvOk;
										}
										else
										{
											Validity = TSBCertificateValidity.cvStorageError;
										}
									}
								}
							}
						}
						// The pessimistic strategy keeps nothing to follow when the merged result
						// is not cvOk, unless complete chain validation was requested.
						Reason = TempInts2[(int)Validity];
						if ((Validity != TSBCertificateValidity.cvOk && !(CompleteChainValidation)))
						{
							ValidationResults.Clear();
						}
						break;
					}
				}
				// A trusted cvOk result replaces the merged reason with its own and marks the
				// batch trusted.
				if ((Validity == TSBCertificateValidity.cvOk && Trust))
				{
					Trusted = true;
					Validity = TempValidity;
					Reason = TempReason;
				}
				// Entries with DoContinue false are dropped; DoContinue ends true if any entry is
				// left to follow.
				DoContinue = false;
				int j = 0;
				while (true)
				{
					if (j >= ValidationResults.Count)
						break;
					if (!ValidationResults[j].DoContinue)
					{
						ValidationResults.Remove(j);
					}
					else
					{
						j++;
						DoContinue = true;
					}
				}
				Self.GetDefaultLogger().AddLogEntry("Validation results processing finished, leaving " + SBStrUtils.__Global.IntToStr(ValidationResults.Count) + " next-level CA entries");
				Self.GetDefaultLogger().AddLogEntry("Cumulative validity for this batch " + Self.GetDefaultLogger().GetValidityString(Validity) + ", reason: " + Self.GetDefaultLogger().GetValidityReasonString(Reason) + ", trusted: " + __Global.BoolToStr(Trusted, true) + ", continuing: " + __Global.BoolToStr(DoContinue, true));
			}
			/// <summary>
			/// Copies the results of Piece into Total as next-level entries, each with its own copy
			/// of the stack; entries with a null certificate (self-signed or missing CA) are
			/// skipped.
			/// </summary>
			protected internal void AppendResults(TElX509ChainEntryValidationResultList Piece, TElX509ChainEntryValidationResultList Total)
			{
				int i__ = Piece.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if (Piece[i].Certificate != null)
					{
						int Pos = Total.Add(Piece[i].Certificate, Piece[i].Validity, Piece[i].Reason, Piece[i].Trusted, Piece[i].DoContinue, true);
						int i__1 = Piece[i].ValidationStack.Count-1;
						for (int i1 = 0; i1 <= i__1; i1++)
							Total[Pos].ValidationStack.Add(Piece[i].ValidationStack[i1]);
					}
				}
			}
			/// <summary>
			/// Combines two outcomes: cvInvalid wins, two cvOk give cvOk, equal values stay,
			/// cvStorageError yields to the other, cvOk yields to the other, and of two remaining
			/// values cvChainUnvalidated wins, else the first.
			/// </summary>
			protected internal void GetCumulativeValidity(TSBCertificateValidity Validity1, Int32 Reason1, TSBCertificateValidity Validity2, Int32 Reason2, ref TSBCertificateValidity TotalValidity, ref Int32 TotalReason)
			{
				if (Validity1 == TSBCertificateValidity.cvInvalid || Validity2 == TSBCertificateValidity.cvInvalid)
				{
					TotalValidity = TSBCertificateValidity.cvInvalid;
				}
				else
				{
					if (Validity1 == TSBCertificateValidity.cvOk && Validity2 == TSBCertificateValidity.cvOk)
					{
						TotalValidity = TSBCertificateValidity.cvOk;
					}
					else
					{
						if (Validity1 == Validity2)
						{
							TotalValidity = Validity1;
						}
						else
						{
							if (Validity1 == TSBCertificateValidity.cvStorageError)
							{
								TotalValidity = Validity2;
							}
							else
							{
								if (Validity2 == TSBCertificateValidity.cvStorageError)
								{
									TotalValidity = Validity1;
								}
								else
								{
									if (Validity1 == TSBCertificateValidity.cvOk)
									{
										TotalValidity = Validity2;
									}
									else
									{
										if (Validity2 == TSBCertificateValidity.cvOk)
										{
											TotalValidity = Validity1;
										}
										else
										{
											if ((Validity1 == TSBCertificateValidity.cvChainUnvalidated || Validity2 == TSBCertificateValidity.cvChainUnvalidated))
											{
												TotalValidity = TSBCertificateValidity.cvChainUnvalidated;
											}
											else
											{
												TotalValidity = Validity1;
											}
										}
									}
								}
							}
						}
					}
				}
				// Reasons are added, not ORed; 4 and 8 give 12.
				TotalReason = Reason1 + Reason2;
			}
			/// <summary>
			/// Stack lookups: the stack mixes certificates, CRLs and OCSP responses, so each check
			/// matches only items of its own type; a null stack holds nothing.
			/// </summary>
			protected internal Boolean CertificatePresentInStack(TElX509Certificate Cert, ArrayList Stack)
			{
				bool Result = false;
				if (Stack == null)
				{
					return Result;
				}
				int i__ = Stack.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if ((Stack[i] is TElX509Certificate && (Stack[i] as TElX509Certificate).Equals(Cert)))
					{
						Result = true;
						break;
					}
				}
				return Result;
			}
			protected internal Boolean CRLPresentInStack(TElAbstractCRL CRL, ArrayList Stack)
			{
				bool Result = false;
				if (Stack == null)
				{
					return Result;
				}
				int i__ = Stack.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if ((Stack[i] is TElAbstractCRL && (Stack[i] as TElAbstractCRL).Equals(CRL)))
					{
						Result = true;
						break;
					}
				}
				return Result;
			}
			protected internal Boolean OCSPResponsePresentInStack(TElOCSPResponse Resp, ArrayList Stack)
			{
				bool Result = false;
				if (Stack == null)
				{
					return Result;
				}
				int i__ = Stack.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if ((Stack[i] is TElOCSPResponse && (Stack[i] as TElOCSPResponse).EqualsTo(Resp)))
					{
						Result = true;
						break;
					}
				}
				return Result;
			}
			/// <summary>
			/// True only when the certificate is inside its validity period at the moment and its
			/// Included flags contain 16777216.
			/// </summary>
			protected internal Boolean HasOCSPNoCheckExtension(TElX509Certificate Cert, DateTime ValidityMoment)
			{
				TElX509CertificateValidator Self = this;
				TSBCertificateValidity TempValidity = TSBCertificateValidity.cvOk;
				Int32 TempReason = 0;
				Self.CheckValidityPeriod(Cert, ValidityMoment, ref TempValidity, ref TempReason);
				return Cert.Extensions != null && (Cert.Extensions.Included & 16777216) == 16777216 && TempValidity == TSBCertificateValidity.cvOk;
			}
			/// <summary>
			/// Defaults: CRL and OCSP checks on and mandatory, system storages on, revocation
			/// checks for roots, complete chain validation for trusted certificates, smart
			/// cross-certification strategy, 60-second revocation grace period and a five-minute
			/// result cache.
			/// </summary>
			public TElX509CertificateValidator() : base()
			{
				FTrustedCertificates = new ArrayList();
				FBlockedCertificates = new ArrayList();
				FKnownCertificates = new ArrayList();
				FKnownCRLs = new ArrayList();
				FKnownOCSPResponses = new ArrayList();
				FChainCertificates = new TElMemoryCertStorage();
				FCachedCACertificates = new TElMemoryCertStorage();
				FUsedCertificates = new TElMemoryCertStorage();
				FUsedCRLs = new TElMemoryCRLStorage();
				FUsedOCSPResponses = new ArrayList();
				FCRLRetrievers = new ArrayList();
				FOCSPClients = new ArrayList();
				FCertificateRetrievers = new ArrayList();
				FCheckCRL = true;
				FCheckOCSP = true;
				FMandatoryCRLCheck = true;
				FMandatoryOCSPCheck = true;
				FMandatoryRevocationCheck = true;
				FCheckValidityPeriodForTrusted = true;
				FIgnoreCAKeyUsage = false;
				FIgnoreCABasicConstraints = false;
				FIgnoreCANameConstraints = false;
				FIgnoreRevocationKeyUsage = false;
				FIgnoreSSLKeyUsage = false;
				FIgnoreBadOCSPChains = false;
				FWeakAlgorithmHandlingMode = TSBWeakAlgorithmHandlingMode.wahIgnore;
				FValidateInvalidCertificates = false;
				FForceCompleteChainValidationForTrusted = true;
				FForceRevocationCheckForRoot = true;
				FOfflineMode = false;
				FRevocationCheckPreference = TSBX509RevocationCheckPreference.rcpCheckBoth;
				FLookupCRLByNameIfDPNotPresent = false;
				FUseSystemStorages = true;
				FDisposed = false;
				// The three shared managers are acquired with AddRef here and released in Destroy,
				// so the calls must stay paired.
				FCRLManager = SBCRLStorage.__Global.CRLManagerAddRef();
				FOCSPClientManager = SBOCSPClient.__Global.OCSPClientManagerAddRef();
				FCertRetrieverManager = SBCertRetriever.__Global.CertificateRetrieverManagerAddRef();
				FRevocationMomentGracePeriod = 60;
				FImplicitlyTrustSelfSignedCertificates = false;
				FPromoteLongOCSPResponses = false;
				FSkipSubjectNameIfAltNameExists = true;
				FLogger = null;
				FInternalLogger = new TElX509CertificateValidatorLogger();
				FCacheValidityTime = 300000;
				FCacheValidationResults = true;
				FMaxValidationTime = 0;
				FCrossCertificationValidationStrategy = TSBX509CrossCertificationValidationStrategy.csvsSmart;
			}
			/// <summary>
			/// Releases the system stores, storages, pooled retrievers and clients, and used-item
			/// records, then releases the shared managers; pooled objects that are currently on
			/// loan are not in the lists and are not freed here.
			/// </summary>
			public override void Destroy()
			{
				TElX509CertificateValidator Self = this;
				{ Object __temp_v = FWinStorageTrust; SBUtils.__Global.FreeAndNil(ref __temp_v); FWinStorageTrust = __temp_v as TElWinCertStorage; }
				{ Object __temp_v = FWinStorageCA; SBUtils.__Global.FreeAndNil(ref __temp_v); FWinStorageCA = __temp_v as TElWinCertStorage; }
				{ Object __temp_v = FWinStorageBlocked; SBUtils.__Global.FreeAndNil(ref __temp_v); FWinStorageBlocked = __temp_v as TElWinCertStorage; }
				Self.DeleteStorages();
				Self.DeleteCRLRetrievers();
				Self.DeleteOCSPClients();
				Self.DeleteCertificateRetrievers();
				Self.ClearUsedValidationInfo();
				{ Object __temp_v = FUsedCertificates; SBUtils.__Global.FreeAndNil(ref __temp_v); FUsedCertificates = __temp_v as TElMemoryCertStorage; }
				{ Object __temp_v = FUsedCRLs; SBUtils.__Global.FreeAndNil(ref __temp_v); FUsedCRLs = __temp_v as TElMemoryCRLStorage; }
				{ Object __temp_v = FUsedOCSPResponses; SBUtils.__Global.FreeAndNil(ref __temp_v); FUsedOCSPResponses = __temp_v as ArrayList; }
				SBCRLStorage.__Global.CRLManagerRelease();
				SBOCSPClient.__Global.OCSPClientManagerRelease();
				SBCertRetriever.__Global.CertificateRetrieverManagerRelease();
				{ Object __temp_v = FInternalLogger; SBUtils.__Global.FreeAndNil(ref __temp_v); FInternalLogger = __temp_v as TElX509CertificateValidatorLogger; }
				base.Destroy();
			}
			/// <summary>
			/// Creates each system store view once, read-only and preloaded; trust stores, CA
			/// stores and the blocked store are kept separate, and existing views are reused
			/// unchanged.
			/// </summary>
			public void InitializeWinStorages()
			{
				if (FWinStorageTrust == null)
				{
					FWinStorageTrust = new TElWinCertStorage();
					FWinStorageTrust.ReadOnly = true;
					FWinStorageTrust.SystemStores.BeginUpdate();
					FWinStorageTrust.SystemStores.Add("Root");
					FWinStorageTrust.SystemStores.Add("Trust");
					FWinStorageTrust.SystemStores.Add("TrustedPublisher");
					FWinStorageTrust.SystemStores.Add("AuthRoot");
					FWinStorageTrust.SystemStores.Add("TrustedPeople");
					FWinStorageTrust.SystemStores.EndUpdate();
					FWinStorageTrust.PreloadCertificates();
				}
				if (FWinStorageCA == null)
				{
					FWinStorageCA = new TElWinCertStorage();
					FWinStorageCA.ReadOnly = true;
					FWinStorageCA.SystemStores.BeginUpdate();
					FWinStorageCA.SystemStores.Add("CA");
					FWinStorageCA.SystemStores.Add("UserDS");
					FWinStorageCA.SystemStores.Add("ADDRESSBOOK");
					FWinStorageCA.SystemStores.EndUpdate();
					FWinStorageCA.PreloadCertificates();
				}
				if (FWinStorageBlocked == null)
				{
					FWinStorageBlocked = new TElWinCertStorage();
					FWinStorageBlocked.ReadOnly = true;
					FWinStorageBlocked.SystemStores.BeginUpdate();
					FWinStorageBlocked.SystemStores.Add("Disallowed");
					FWinStorageBlocked.SystemStores.EndUpdate();
					FWinStorageBlocked.PreloadCertificates();
				}
			}
			/// <summary>
			/// Main entry point: records the moment, prepares system stores, resets per-run state
			/// and the time budget, then validates with no outer stack; FCachedCACertificates is
			/// kept between calls.
			/// </summary>
			public void Validate(TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				FCurrentValidityMoment = ValidityMoment;
				if (Self.UseSystemStorages)
					Self.InitializeWinStorages();
				SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
				Validity = TSBCertificateValidity.cvOk;
				Reason = 0;
				// Chain certificates and used-item records from earlier runs are dropped so they
				// cannot affect this one.
				FChainCertificates.Clear();
				Self.ClearUsedValidationInfo();
				FValidationStart = SBUtils.__Global.GetTickCount();
				Self.InternalValidate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, null, ref Validity, ref Reason);
			}
			/// <summary>
			/// Shorthand that validates at the current UTC time with no additional certificates and
			/// without complete chain validation.
			/// </summary>
			public void Validate(TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				Self.Validate(Certificate, null, false, DateTime.UtcNow, ref Validity, ref Reason);
			}
			/// <summary>
			/// S/MIME validation: an untrusted certificate must name the e-mail address among its
			/// subject alternative names (when it lists any) and allow signing and e-mail
			/// protection, and after those checks the chain is validated with Validate.
			/// </summary>
			public void ValidateForSMIME(TElX509Certificate Certificate, String EMailAddress, TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				Validity = TSBCertificateValidity.cvOk;
				Reason = 0;
				if (Self.UseSystemStorages)
					Self.InitializeWinStorages();
				// Addresses are compared trimmed and lower-cased on both sides.
				EMailAddress = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(EMailAddress));
				if (!(Self.CheckIfTrusted(Certificate)))
				{
					// The match starts true and becomes false only when the certificate lists at
					// least one e-mail name; an empty address or a certificate without such names
					// passes.
					bool EmailMatches = true;
					if (EMailAddress != "" && ((Certificate.Extensions.Included & 64) == 64))
					{
						TElAlternativeNameExtension AltName = Certificate.Extensions.SubjectAlternativeName;
						if (AltName.Content.Count > 0)
						{
							int P = 0;
							do
							{
								// FindNameByType searches from index P, so P++ resumes after each
								// mismatch until -1 is returned.
								P = AltName.Content.FindNameByType(TSBGeneralName.gnRFC822Name, P);
								if (P != -1)
								{
									EmailMatches = false;
									String CurrEmail = AltName.Content[P].RFC822Name;
									CurrEmail = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(CurrEmail));
									if (CurrEmail == EMailAddress)
									{
										EmailMatches = true;
										break;
									}
									P++;
								}
							}
							while (P != -1);
						}
					}
					if (EmailMatches)
					{
						bool UsageErrorFound = false;
						// Included bit 4 is tested before KeyUsage is read; without digital
						// signature or non-repudiation, reason 1024 is added.
						if ((Certificate.Extensions.Included & 4) == 4)
						{
							if (!(Certificate.Extensions.KeyUsage.DigitalSignature) && !(Certificate.Extensions.KeyUsage.NonRepudiation))
							{
								Validity = TSBCertificateValidity.cvInvalid;
								Reason = Reason | 1024;
								bool Cont = false;
								// Cont starts false, so the method returns unless an
								// OnAfterCertificateValidation handler sets it true.
								TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cont);
								if (!Cont)
								{
									return;
								}
								UsageErrorFound = true;
							}
						}
						// Included bit 2048 is tested before the extended key usage is read, and
						// e-mail protection must be listed; this check is skipped when a key-usage
						// error was already reported.
						if ((!UsageErrorFound && (Certificate.Extensions.Included & 2048) == 2048 && !(Certificate.Extensions.ExtendedKeyUsage.EmailProtection)))
						{
							Validity = TSBCertificateValidity.cvInvalid;
							Reason = Reason | 1024;
							bool Cont = false;
							TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cont);
							if (!Cont)
							{
								return;
							}
						}
					}
					if (!(EmailMatches))
					{
						Validity = TSBCertificateValidity.cvInvalid;
						Reason = Reason | 512;
						bool Cont = false;
						TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cont);
						if (!Cont)
						{
							return;
						}
					}
				}
				Self.Validate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, ref Validity, ref Reason);
			}
			public void ValidateForSSL(TElX509Certificate Certificate, String DomainName, String IPAddress, TSBHostRole HostRole, TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				Self.ValidateForSSL(Certificate, DomainName, IPAddress, HostRole, AdditionalCertificates, CompleteChainValidation, ValidityMoment, false, ref Validity, ref Reason);
			}
			/// <summary>
			/// TLS validation: an untrusted certificate must match the domain name or IP address
			/// and allow the host role's key usage before the chain is validated; each failure
			/// fires OnAfterCertificateValidation, whose handler may let the call continue.
			/// </summary>
			public void ValidateForSSL(TElX509Certificate Certificate, String DomainName, String IPAddress, TSBHostRole HostRole, TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, DateTime ValidityMoment, bool InternalValidation, ref TSBCertificateValidity Validity, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				FCurrentValidityMoment = ValidityMoment;
				Validity = TSBCertificateValidity.cvOk;
				Reason = 0;
				if (Self.UseSystemStorages)
					Self.InitializeWinStorages();
				// The trimmed domain is also converted to its ASCII (Punycode) form, and both
				// forms are tried against each certificate name.
				String ASCIIString = SBPunycode.__Global.ToASCII(SBStrUtils.__Global.StringTrim(DomainName));
				DomainName = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(DomainName));
				IPAddress = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(IPAddress));
				if (!(Self.CheckIfTrusted(Certificate)))
				{
					// Included bit 64 is tested before the subject alternative name extension is
					// read.
					bool HasSubjectAltNames = ((Certificate.Extensions.Included & 64) == 64);
					bool HostNameMatchesCert = false;
					if (HasSubjectAltNames)
					{
						TElAlternativeNameExtension AltName = Certificate.Extensions.SubjectAlternativeName;
						if (AltName.Content.Count > 0)
						{
							int P = 0;
							if (!(SBStrUtils.__Global.StringIsEmpty(DomainName)))
							{
								do
								{
									P = AltName.Content.FindNameByType(TSBGeneralName.gnDNSName, P);
									if (P != -1)
									{
										String CurrDNSName = AltName.Content[P].DNSName;
										CurrDNSName = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(CurrDNSName));
										if (SBStrUtils.__Global.DomainNameMatchesCertSN(DomainName, CurrDNSName) || SBStrUtils.__Global.DomainNameMatchesCertSN(ASCIIString, CurrDNSName))
										{
											HostNameMatchesCert = true;
											break;
										}
										P++;
									}
								}
								while (P != -1);
							}
							// IP addresses are compared as octet strings, so different textual
							// forms of the same address still match; an address that does not
							// parse gives no octets and is not compared.
							if ((!(HostNameMatchesCert) && !(SBStrUtils.__Global.StringIsEmpty(IPAddress))))
							{
								Byte[] OctetIP = SBX509Ext.__Global.IPAddressToOctets(IPAddress);
								if ((OctetIP != null ? OctetIP.Length : 0) != 0)
								{
									P = 0;
									while (true)
									{
										P = AltName.Content.FindNameByType(TSBGeneralName.gnIPAddress, P);
										if (P == -1)
										{
											break;
										}
										Byte[] OtherOctetIP = SBX509Ext.__Global.IPAddressToOctets(AltName.Content[P].IpAddress);
										if ((OtherOctetIP != null ? OtherOctetIP.Length : 0) != 0)
										{
											HostNameMatchesCert = SBUtils.__Global.CompareContent(OctetIP, OtherOctetIP);
											SBUtils.__Global.ReleaseArray(ref OtherOctetIP);
											if (HostNameMatchesCert)
											{
												break;
											}
										}
										P++;
									}
									SBUtils.__Global.ReleaseArray(ref OctetIP);
								}
							}
						}
					}
					TName Name;
					// The subject common name is consulted when no alternative names exist, or
					// when they did not match and SkipSubjectNameIfAltNameExists is off.
					if ((!FSkipSubjectNameIfAltNameExists && !HostNameMatchesCert) || !(HasSubjectAltNames))
					{
						Name = Certificate.SubjectName;
						String CommonName = Name.CommonName;
						String CurrCommonName = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(CommonName));
						// An empty domain never matches the common name; the IP comparison below
						// may still succeed.
						HostNameMatchesCert = (!(SBStrUtils.__Global.StringIsEmpty(DomainName)) && (!SBStrUtils.__Global.DomainNameMatchesCertSN(DomainName, CurrCommonName) ? SBStrUtils.__Global.DomainNameMatchesCertSN(ASCIIString, CurrCommonName) : true));
						if ((!(HostNameMatchesCert) && !(SBStrUtils.__Global.StringIsEmpty(IPAddress))))
						{
							Byte[] OctetIP = SBX509Ext.__Global.IPAddressToOctets(IPAddress);
							if ((OctetIP != null ? OctetIP.Length : 0) != 0)
							{
								Byte[] OtherOctetIP = SBX509Ext.__Global.IPAddressToOctets(CommonName);
								if ((OtherOctetIP != null ? OtherOctetIP.Length : 0) != 0)
								{
									HostNameMatchesCert = SBUtils.__Global.CompareContent(OctetIP, OtherOctetIP);
									SBUtils.__Global.ReleaseArray(ref OtherOctetIP);
								}
								SBUtils.__Global.ReleaseArray(ref OctetIP);
							}
						}
					}
					// Key usage is checked only after a name match and when IgnoreSSLKeyUsage is
					// off.
					if (((HostNameMatchesCert && !(FIgnoreSSLKeyUsage))))
					{
						bool UsageErrorFound = false;
						// A certificate with neither a KeyUsage nor an extended key usage
						// extension fails with reason 1024.
						bool Valid = ((Certificate.Extensions.Included & 4) == 4 || (Certificate.Extensions.Included & 2048) == 2048);
						if (!(Valid))
						{
							Validity = TSBCertificateValidity.cvInvalid;
							Reason = Reason | 1024;
							bool Cont = false;
							TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cont);
							if (!Cont)
							{
								return;
							}
							UsageErrorFound = true;
						}
						bool ValidKeyUsage = UsageErrorFound;
						if (!(UsageErrorFound))
						{
							if ((((Certificate.Extensions.Included & 4) == 4) && (Certificate.Extensions.KeyUsage.DigitalSignature)))
							{
								ValidKeyUsage = true;
							}
							if ((!(ValidKeyUsage) && (Certificate.Extensions.Included & 2048) == 2048 && (HostRole == TSBHostRole.hrServer || HostRole == TSBHostRole.hrBoth) && Certificate.Extensions.ExtendedKeyUsage.ServerAuthentication) || ((HostRole == TSBHostRole.hrClient || HostRole == TSBHostRole.hrBoth) && Certificate.Extensions.ExtendedKeyUsage.ClientAuthentication))
							{
								ValidKeyUsage = true;
							}
						}
						if ((!(UsageErrorFound) && !(ValidKeyUsage)))
						{
							Validity = TSBCertificateValidity.cvInvalid;
							Reason = Reason | 1024;
							bool Cont = false;
							TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cont);
							if (!Cont)
							{
								return;
							}
						}
					}
					if (!(HostNameMatchesCert))
					{
						Validity = TSBCertificateValidity.cvInvalid;
						Reason = Reason | 512;
						bool Cont = false;
						TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cont);
						if (!Cont)
						{
							return;
						}
					}
				}
				Validity = TSBCertificateValidity.cvOk;
				Reason = 0;
				// Nested callers pass InternalValidation true so that the chain certificates and
				// used-item records of the enclosing run are kept.
				if (!InternalValidation)
				{
					FChainCertificates.Clear();
					Self.ClearUsedValidationInfo();
				}
				SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
				FValidationStart = SBUtils.__Global.GetTickCount();
				Self.InternalValidate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, null, ref Validity, ref Reason);
			}
			/// <summary>
			/// Time-stamping validation: the certificate's key usages are checked first, and the
			/// chain is then validated with Validate.
			/// </summary>
			public void ValidateForTimestamping(TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref Int32 Reason)
			{
				TElX509CertificateValidator Self = this;
				Validity = TSBCertificateValidity.cvOk;
				Reason = 0;
				// Requires a KeyUsage extension allowing digital signature or non-repudiation, and
				// an extended key usage extension whose only usage is time stamping.
				bool Valid = ((Certificate.Extensions.Included & 4) == 4 && ((Certificate.Extensions.KeyUsage.DigitalSignature || Certificate.Extensions.KeyUsage.NonRepudiation) && ((Certificate.Extensions.Included & 2048) == 2048 && Certificate.Extensions.ExtendedKeyUsage.TotalUsageCount == 1 && (Certificate.Extensions.ExtendedKeyUsage.TimeStamping))));
				if (!(Valid))
				{
					Validity = TSBCertificateValidity.cvInvalid;
					Reason = Reason | 1024;
					bool Cont = false;
					TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cont);
					if (!Cont)
					{
						return;
					}
				}
				Self.Validate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, ref Validity, ref Reason);
			}
			/// <summary>
			/// Registers a caller-owned trusted storage by reference; null and already registered
			/// storages are ignored, and later changes to the storage take effect in the next run.
			/// </summary>
			public void AddTrustedCertificates(TElCustomCertStorage Storage)
			{
				if ((Storage != null && FTrustedCertificates.IndexOf(Storage) == -1))
				{
					FTrustedCertificates.Add(Storage);
				}
			}
			public void ClearTrustedCertificates()
			{
				FTrustedCertificates.Clear();
			}
			public void AddBlockedCertificates(TElCustomCertStorage Storage)
			{
				if ((Storage != null && FBlockedCertificates.IndexOf(Storage) == -1))
				{
					FBlockedCertificates.Add(Storage);
				}
			}
			public void ClearBlockedCertificates()
			{
				FBlockedCertificates.Clear();
			}
			public void AddKnownCertificates(TElCustomCertStorage Storage)
			{
				if ((Storage != null && FKnownCertificates.IndexOf(Storage) == -1))
				{
					FKnownCertificates.Add(Storage);
				}
			}
			public void ClearKnownCertificates()
			{
				FKnownCertificates.Clear();
			}
			public void AddKnownCRLs(TElCustomCRLStorage Storage)
			{
				if ((Storage != null && FKnownCRLs.IndexOf(Storage) == -1))
				{
					FKnownCRLs.Add(Storage);
				}
			}
			public void ClearKnownCRLs()
			{
				FKnownCRLs.Clear();
			}
			/// <summary>
			/// Stores a copy of the response, so the caller keeps ownership of its own object; no
			/// duplicate check is made.
			/// </summary>
			public void AddKnownOCSPResponses(TElOCSPResponse Response)
			{
				TElOCSPResponse NewResp = new TElOCSPResponse();
				NewResp.Assign(Response);
				FKnownOCSPResponses.Add(NewResp);
			}
			/// <summary>
			/// Frees the stored copies before emptying the list.
			/// </summary>
			public void ClearKnownOCSPResponses()
			{
				int i__ = FKnownOCSPResponses.Count-1;
				for (int i = 0; i <= i__; i++)
					(FKnownOCSPResponses[i] as TElOCSPResponse).Free();
				FKnownOCSPResponses.Clear();
			}
			/// <summary>
			/// Clears the process-wide result cache that every validator instance shares.
			/// </summary>
			public static void ResetCertificateCache()
			{
				TElCacheCertStorage Cache = __Global.GetCertificateCache();
				Cache.BeginWrite();
				try
				{
					Cache.Clear();
				}
				finally
				{
					Cache.EndWrite();
				}
			}
			/// <summary>
			/// Removes cached results older than CacheValidityTime milliseconds before ClearMoment,
			/// and drops certificates left without results.
			/// </summary>
			public static void ClearOutdatedCacheRecords(DateTime ClearMoment, Int32 CacheValidityTime)
			{
				TElCacheCertStorage Cache = __Global.GetCertificateCache();
				Cache.BeginWrite();
				try
				{
					if (Cache.Count == 0)
					{
						return;
					}
					int j__ = 0;
					int i__ = Cache.Count-1;
					if (i__ >= j__)
					{
						// Iterating from the end keeps removals from shifting entries that are
						// still to be visited.
						for (int i = i__; i >= j__; i--)
						{
							TElX509CachedCertificate CachedCert = (Cache[i] as TElX509CachedCertificate);
							if (CachedCert.ValidationResultCount > 0)
							{
								int j1__ = 0;
								int i1__ = CachedCert.ValidationResultCount-1;
								if (i1__ >= j1__)
								{
									for (int i1 = i1__; i1 >= j1__; i1--)
									{
										TElX509CertificateValidationResult Result = CachedCert[i1];
										// Example: a result validated at 10:00:00 with 300000 ms
										// is removed when ClearMoment is later than 10:05:00.
										if (SBUtils.__Global.DateTimeCompare(ClearMoment, SBUtils.__Global.DateTimeAddMillis(Result.LastValidatedTime, CacheValidityTime)) > 0)
										{
											CachedCert.RemoveValidationResult(i1);
										}
									}
								}
							}
							if (CachedCert.GetValidationResultCount() == 0)
							{
								((TElMemoryCertStorage)Cache).Remove(i);
							}
						}
					}
				}
				finally
				{
					Cache.EndWrite();
				}
			}
			/// <summary>
			/// Items touched by the last run; they are cleared at the start of the next Validate
			/// call.
			/// </summary>
			public TElMemoryCertStorage UsedCertificates
			{
				get
				{
					return FUsedCertificates;
				}
			}
			public TElMemoryCRLStorage UsedCRLs
			{
				get
				{
					return FUsedCRLs;
				}
			}
			public ArrayList UsedOCSPResponses
			{
				get
				{
					return FUsedOCSPResponses;
				}
			}
			/// <summary>
			/// These stay null until InitializeWinStorages has run.
			/// </summary>
			public TElWinCertStorage WinStorageTrust
			{
				get
				{
					return FWinStorageTrust;
				}
			}
			public TElWinCertStorage WinStorageCA
			{
				get
				{
					return FWinStorageCA;
				}
			}
			public TElWinCertStorage WinStorageBlocked
			{
				get
				{
					return FWinStorageBlocked;
				}
			}
			/// <summary>
			/// Setting null makes logging fall back to InternalLogger.
			/// </summary>
			public TElX509CertificateValidatorLogger Logger
			{
				get
				{
					return FLogger;
				}
				set
				{
					FLogger = value;
				}
			}
			public TElX509CertificateValidatorLogger InternalLogger
			{
				get
				{
					return FInternalLogger;
				}
			}
			public bool IgnoreSystemTrust
			{
				get
				{
					return FIgnoreSystemTrust;
				}
				set
				{
					FIgnoreSystemTrust = value;
				}
			}
			public bool UseSystemStorages
			{
				get
				{
					return FUseSystemStorages;
				}
				set
				{
					FUseSystemStorages = value;
				}
			}
			public bool CheckCRL
			{
				get
				{
					return FCheckCRL;
				}
				set
				{
					FCheckCRL = value;
				}
			}
			public bool CheckOCSP
			{
				get
				{
					return FCheckOCSP;
				}
				set
				{
					FCheckOCSP = value;
				}
			}
			public bool CheckStrongAlgorithmForTrusted
			{
				get
				{
					return FCheckStrongAlgorithmForTrusted;
				}
				set
				{
					FCheckStrongAlgorithmForTrusted = value;
				}
			}
			public bool CheckValidityPeriodForTrusted
			{
				get
				{
					return FCheckValidityPeriodForTrusted;
				}
				set
				{
					FCheckValidityPeriodForTrusted = value;
				}
			}
			public bool IgnoreCAKeyUsage
			{
				get
				{
					return FIgnoreCAKeyUsage;
				}
				set
				{
					FIgnoreCAKeyUsage = value;
				}
			}
			public bool IgnoreRevocationKeyUsage
			{
				get
				{
					return FIgnoreRevocationKeyUsage;
				}
				set
				{
					FIgnoreRevocationKeyUsage = value;
				}
			}
			public bool IgnoreSSLKeyUsage
			{
				get
				{
					return FIgnoreSSLKeyUsage;
				}
				set
				{
					FIgnoreSSLKeyUsage = value;
				}
			}
			public bool IgnoreBadOCSPChains
			{
				get
				{
					return FIgnoreBadOCSPChains;
				}
				set
				{
					FIgnoreBadOCSPChains = value;
				}
			}
			public bool IgnoreCABasicConstraints
			{
				get
				{
					return FIgnoreCABasicConstraints;
				}
				set
				{
					FIgnoreCABasicConstraints = value;
				}
			}
			public bool IgnoreCANameConstraints
			{
				get
				{
					return FIgnoreCANameConstraints;
				}
				set
				{
					FIgnoreCANameConstraints = value;
				}
			}
			public bool MandatoryCRLCheck
			{
				get
				{
					return FMandatoryCRLCheck;
				}
				set
				{
					FMandatoryCRLCheck = value;
				}
			}
			public bool MandatoryOCSPCheck
			{
				get
				{
					return FMandatoryOCSPCheck;
				}
				set
				{
					FMandatoryOCSPCheck = value;
				}
			}
			public bool MandatoryRevocationCheck
			{
				get
				{
					return FMandatoryRevocationCheck;
				}
				set
				{
					FMandatoryRevocationCheck = value;
				}
			}
			public bool ValidateInvalidCertificates
			{
				get
				{
					return FValidateInvalidCertificates;
				}
				set
				{
					FValidateInvalidCertificates = value;
				}
			}
			public bool ForceCompleteChainValidationForTrusted
			{
				get
				{
					return FForceCompleteChainValidationForTrusted;
				}
				set
				{
					FForceCompleteChainValidationForTrusted = value;
				}
			}
			public bool ForceRevocationCheckForRoot
			{
				get
				{
					return FForceRevocationCheckForRoot;
				}
				set
				{
					FForceRevocationCheckForRoot = value;
				}
			}
			public bool OfflineMode
			{
				get
				{
					return FOfflineMode;
				}
				set
				{
					FOfflineMode = value;
				}
			}
			/// <summary>
			/// Value in seconds, used by FindMatchingOCSP.
			/// </summary>
			public Int32 RevocationMomentGracePeriod
			{
				get
				{
					return FRevocationMomentGracePeriod;
				}
				set
				{
					FRevocationMomentGracePeriod = value;
				}
			}
			public bool ImplicitlyTrustSelfSignedCertificates
			{
				get
				{
					return FImplicitlyTrustSelfSignedCertificates;
				}
				set
				{
					FImplicitlyTrustSelfSignedCertificates = value;
				}
			}
			public bool PromoteLongOCSPResponses
			{
				get
				{
					return FPromoteLongOCSPResponses;
				}
				set
				{
					FPromoteLongOCSPResponses = value;
				}
			}
			public TSBX509RevocationCheckPreference RevocationCheckPreference
			{
				get
				{
					return FRevocationCheckPreference;
				}
				set
				{
					FRevocationCheckPreference = value;
				}
			}
			public bool LookupCRLByNameIfDPNotPresent
			{
				get
				{
					return FLookupCRLByNameIfDPNotPresent;
				}
				set
				{
					FLookupCRLByNameIfDPNotPresent = value;
				}
			}
			public bool SkipSubjectNameIfAltNameExists
			{
				get
				{
					return FSkipSubjectNameIfAltNameExists;
				}
				set
				{
					FSkipSubjectNameIfAltNameExists = value;
				}
			}
			public TSBWeakAlgorithmHandlingMode WeakAlgorithmHandlingMode
			{
				get
				{
					return FWeakAlgorithmHandlingMode;
				}
				set
				{
					FWeakAlgorithmHandlingMode = value;
				}
			}
			public TSBX509CrossCertificationValidationStrategy CrossCertificationValidationStrategy
			{
				get
				{
					return FCrossCertificationValidationStrategy;
				}
				set
				{
					FCrossCertificationValidationStrategy = value;
				}
			}
			/// <summary>
			/// Value in milliseconds.
			/// </summary>
			public int CacheValidityTime
			{
				get
				{
					return FCacheValidityTime;
				}
				set
				{
					FCacheValidityTime = value;
				}
			}
			public bool CacheValidationResults
			{
				get
				{
					return FCacheValidationResults;
				}
				set
				{
					FCacheValidationResults = value;
				}
			}
			/// <summary>
			/// Value in milliseconds; 0 turns the limit off.
			/// </summary>
			public int MaxValidationTime
			{
				get
				{
					return FMaxValidationTime;
				}
				set
				{
					FMaxValidationTime = value;
				}
			}
			/// <summary>
			/// Each event keeps a multicast delegate combined and removed with Delegate.Combine and
			/// Delegate.Remove; handlers with ref arguments see the values set by handlers before
			/// them.
			/// </summary>
			public event TSBCRLNeededEvent OnCRLNeeded
			{
				add
				{
					FOnCRLNeeded = Delegate.Combine(FOnCRLNeeded, value) as TSBCRLNeededEvent;
				}
				remove
				{
					FOnCRLNeeded = Delegate.Remove(FOnCRLNeeded, value) as TSBCRLNeededEvent;
				}
			}
			public event TSBCRLRetrievedEvent OnCRLRetrieved
			{
				add
				{
					FOnCRLRetrieved = Delegate.Combine(FOnCRLRetrieved, value) as TSBCRLRetrievedEvent;
				}
				remove
				{
					FOnCRLRetrieved = Delegate.Remove(FOnCRLRetrieved, value) as TSBCRLRetrievedEvent;
				}
			}
			public event TSBBeforeCRLRetrieverUseEvent OnBeforeCRLRetrieverUse
			{
				add
				{
					FOnBeforeCRLRetrieverUse = Delegate.Combine(FOnBeforeCRLRetrieverUse, value) as TSBBeforeCRLRetrieverUseEvent;
				}
				remove
				{
					FOnBeforeCRLRetrieverUse = Delegate.Remove(FOnBeforeCRLRetrieverUse, value) as TSBBeforeCRLRetrieverUseEvent;
				}
			}
			public event TSBBeforeCertificateRetrieverUseEvent OnBeforeCertificateRetrieverUse
			{
				add
				{
					FOnBeforeCertificateRetrieverUse = Delegate.Combine(FOnBeforeCertificateRetrieverUse, value) as TSBBeforeCertificateRetrieverUseEvent;
				}
				remove
				{
					FOnBeforeCertificateRetrieverUse = Delegate.Remove(FOnBeforeCertificateRetrieverUse, value) as TSBBeforeCertificateRetrieverUseEvent;
				}
			}
			public event TSBCACertificateRetrievedEvent OnCACertificateRetrieved
			{
				add
				{
					FOnCACertificateRetrieved = Delegate.Combine(FOnCACertificateRetrieved, value) as TSBCACertificateRetrievedEvent;
				}
				remove
				{
					FOnCACertificateRetrieved = Delegate.Remove(FOnCACertificateRetrieved, value) as TSBCACertificateRetrievedEvent;
				}
			}
			public event TSBBeforeOCSPClientUseEvent OnBeforeOCSPClientUse
			{
				add
				{
					FOnBeforeOCSPClientUse = Delegate.Combine(FOnBeforeOCSPClientUse, value) as TSBBeforeOCSPClientUseEvent;
				}
				remove
				{
					FOnBeforeOCSPClientUse = Delegate.Remove(FOnBeforeOCSPClientUse, value) as TSBBeforeOCSPClientUseEvent;
				}
			}
			public event TSBBeforeCertificateProcessingEvent OnBeforeCertificateProcessing
			{
				add
				{
					FOnBeforeCertificateProcessing = Delegate.Combine(FOnBeforeCertificateProcessing, value) as TSBBeforeCertificateProcessingEvent;
				}
				remove
				{
					FOnBeforeCertificateProcessing = Delegate.Remove(FOnBeforeCertificateProcessing, value) as TSBBeforeCertificateProcessingEvent;
				}
			}
			public event TSBAfterCertificateProcessingEvent OnAfterCertificateProcessing
			{
				add
				{
					FOnAfterCertificateProcessing = Delegate.Combine(FOnAfterCertificateProcessing, value) as TSBAfterCertificateProcessingEvent;
				}
				remove
				{
					FOnAfterCertificateProcessing = Delegate.Remove(FOnAfterCertificateProcessing, value) as TSBAfterCertificateProcessingEvent;
				}
			}
			public event TSBBeforeCertificateValidationEvent OnBeforeCertificateValidation
			{
				add
				{
					FOnBeforeCertificateValidation = Delegate.Combine(FOnBeforeCertificateValidation, value) as TSBBeforeCertificateValidationEvent;
				}
				remove
				{
					FOnBeforeCertificateValidation = Delegate.Remove(FOnBeforeCertificateValidation, value) as TSBBeforeCertificateValidationEvent;
				}
			}
			public event TSBAfterCertificateValidationEvent OnAfterCertificateValidation
			{
				add
				{
					FOnAfterCertificateValidation = Delegate.Combine(FOnAfterCertificateValidation, value) as TSBAfterCertificateValidationEvent;
				}
				remove
				{
					FOnAfterCertificateValidation = Delegate.Remove(FOnAfterCertificateValidation, value) as TSBAfterCertificateValidationEvent;
				}
			}
			public event TSBCACertificateNeededEvent OnCACertificateNeeded
			{
				add
				{
					FOnCACertificateNeeded = Delegate.Combine(FOnCACertificateNeeded, value) as TSBCACertificateNeededEvent;
				}
				remove
				{
					FOnCACertificateNeeded = Delegate.Remove(FOnCACertificateNeeded, value) as TSBCACertificateNeededEvent;
				}
			}
			public event TSBCACertificateFoundEvent OnCACertificateFound
			{
				add
				{
					FOnCACertificateFound = Delegate.Combine(FOnCACertificateFound, value) as TSBCACertificateFoundEvent;
				}
				remove
				{
					FOnCACertificateFound = Delegate.Remove(FOnCACertificateFound, value) as TSBCACertificateFoundEvent;
				}
			}
			public event TSBAfterCRLUseEvent OnAfterCRLUse
			{
				add
				{
					FOnAfterCRLUse = Delegate.Combine(FOnAfterCRLUse, value) as TSBAfterCRLUseEvent;
				}
				remove
				{
					FOnAfterCRLUse = Delegate.Remove(FOnAfterCRLUse, value) as TSBAfterCRLUseEvent;
				}
			}
			public event TSBAfterOCSPResponseUseEvent OnAfterOCSPResponseUse
			{
				add
				{
					FOnAfterOCSPResponseUse = Delegate.Combine(FOnAfterOCSPResponseUse, value) as TSBAfterOCSPResponseUseEvent;
				}
				remove
				{
					FOnAfterOCSPResponseUse = Delegate.Remove(FOnAfterOCSPResponseUse, value) as TSBAfterOCSPResponseUseEvent;
				}
			}
			public event TSBOCSPResponseSignerValidEvent OnOCSPResponseSignerValid
			{
				add
				{
					FOnOCSPResponseSignerValid = Delegate.Combine(FOnOCSPResponseSignerValid, value) as TSBOCSPResponseSignerValidEvent;
				}
				remove
				{
					FOnOCSPResponseSignerValid = Delegate.Remove(FOnOCSPResponseSignerValid, value) as TSBOCSPResponseSignerValidEvent;
				}
			}
			public event TSBCertificateValidatorCRLErrorEvent OnCRLError
			{
				add
				{
					FOnCRLError = Delegate.Combine(FOnCRLError, value) as TSBCertificateValidatorCRLErrorEvent;
				}
				remove
				{
					FOnCRLError = Delegate.Remove(FOnCRLError, value) as TSBCertificateValidatorCRLErrorEvent;
				}
			}
			public event TSBCertificateValidatorOCSPErrorEvent OnOCSPError
			{
				add
				{
					FOnOCSPError = Delegate.Combine(FOnOCSPError, value) as TSBCertificateValidatorOCSPErrorEvent;
				}
				remove
				{
					FOnOCSPError = Delegate.Remove(FOnOCSPError, value) as TSBCertificateValidatorOCSPErrorEvent;
				}
			}
			public event TSBCertificateFoundInCacheEvent OnCertificateFoundInCache
			{
				add
				{
					FOnCertificateFoundInCache = Delegate.Combine(FOnCertificateFoundInCache, value) as TSBCertificateFoundInCacheEvent;
				}
				remove
				{
					FOnCertificateFoundInCache = Delegate.Remove(FOnCertificateFoundInCache, value) as TSBCertificateFoundInCacheEvent;
				}
			}
			/// <summary>
			/// Hash algorithm identifiers that IsStrongAlgorithm accepts; any other identifier
			/// counts as weak.
			/// </summary>
			private static readonly uint[] StrongHashAlgorithms = new uint[] { 28932u, 28933u, 28934u, 28935u, 28943u, 28946u, 28944u, 28945u, 28947u, 28948u, 28949u, 28950u, 28951u, 28952u, 28953u, 28954u, 28955u, 28956u, 28957u, 28958u };
			/// <summary>
			/// Adds every certificate in Storage that IsIssuerCertificate accepts as an issuer of
			/// Certificate, with the given trust flag; a null storage or a self-signed certificate
			/// adds nothing.
			/// </summary>
			private void AddIssuerCertificates(TElCustomCertStorage Storage, bool Trusted, TElX509Certificate Certificate, TElX509CACertificateList Res)
			{
				if (Storage == null)
				{
					return;
				}
				if (Certificate.SelfSigned)
				{
					return;
				}
				int i__ = Storage.Count-1;
				for (int i = 0; i <= i__; i++)
				{
					if (SBCustomCertStorage.__Global.IsIssuerCertificate(Certificate, Storage[i], true))
					{
						Res.Add(Storage[i], Trusted, true);
					}
				}
			}
			/// <summary>
			/// Looks only at CurrentCertificate's signature hash identifier and accepts it when it
			/// is listed in StrongHashAlgorithms; negative identifiers never match.
			/// </summary>
			private bool IsStrongAlgorithm(TElX509Certificate Cert, TElX509Certificate CurrentCertificate)
			{
				int HashAlgorithm = CurrentCertificate.SignatureAlgorithmIdentifier.SignatureHashAlgorithm;
				bool Result = false;
				for (int i = 0; i < StrongHashAlgorithms.Length; i++)
				{
					if (HashAlgorithm >= 0 && HashAlgorithm == StrongHashAlgorithms[i])
					{
						Result = true;
						return Result;
					}
				}
				return Result;
			}
			/// <summary>
			/// Checks that CACert may issue Cert: basic constraints, name constraints and key
			/// usage, applied only to version 3 or later CAs; each can be switched off by its
			/// Ignore* setting, and AltName receives the subject alternative names used for the
			/// name check.
			/// </summary>
			private bool CheckCAConstraints(TElX509Certificate Cert, TElX509Certificate CACert, int CurrPathLen, ref TElGeneralNames AltName)
			{
				TElX509CertificateValidator Self = this;
				bool Result = true;
				// The basic constraints extension (Included bit 256) must be present, critical and
				// marked CA.
				if (!Self.IgnoreCABasicConstraints && CACert.Version >= 3)
				{
					if (!((CACert.Extensions.Included & 256) == 256 && CACert.Extensions.BasicConstraints.Critical && CACert.Extensions.BasicConstraints.CA))
					{
						Result = false;
					}
					else
					{
						// CurrPathLen is the tree level of Cert; with a limit of 0, the leaf's CA
						// at level 0 passes, while an intermediate at level 1 fails because 1 > 0.
						// A limit of -1 means no limit.
						if (CACert.Extensions.BasicConstraints.PathLenConstraint != -1 && CurrPathLen > CACert.Extensions.BasicConstraints.PathLenConstraint)
						{
							Result = false;
						}
					}
					if (!Result)
					{
						Self.GetDefaultLogger().AddLogEntry("Basic constraints are violated");
					}
				}
				// Name constraints apply only when the CA carries them (Included bit 512); the
				// subject DN and any alternative names must be acceptable.
				if (!FIgnoreCANameConstraints && CACert.Version >= 3 && (CACert.Extensions.Included & 512) == 512)
				{
					if ((Cert.Extensions.Included & 64) == 64)
					{
						AltName = Cert.Extensions.SubjectAlternativeName.Content;
					}
					else
					{
						AltName = null;
					}
					if (!CACert.Extensions.NameConstraints.AreNamesAcceptable(Cert.SubjectRDN, AltName))
					{
						Result = false;
						Self.GetDefaultLogger().AddLogEntry("Name constraints are violated");
					}
				}
				// A CA whose KeyUsage extension is present (Included bit 4) must allow certificate
				// signing.
				if (!Self.IgnoreCAKeyUsage && CACert.Version >= 3 && (CACert.Extensions.Included & 4) == 4 && !CACert.Extensions.KeyUsage.KeyCertSign)
				{
					Result = false;
					Self.GetDefaultLogger().AddLogEntry("Key usage is violated");
				}
				return Result;
			}
	}
}
