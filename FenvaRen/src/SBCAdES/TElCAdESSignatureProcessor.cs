/*
 * Creates, upgrades and checks layered electronic signatures held in a CMS signature object.
 * Create* methods fill default signed attributes, sign, then add signature, validation or archival
 * timestamps in order, while UpgradeTo* methods add only the missing layers to an already signed
 * object. Both rely on PerformCompleteChainValidation, which recursively validates the signer
 * chains of the signature, its timestamps and countersignatures, and can write certificate and
 * revocation references or values back. The Is* checks record each missing element as an integer
 * code in a shared set. Revocation data reported by validator events builds up in per-signature
 * state that SetSignature resets.
 */
namespace SBCAdES {
using System;
using System.Collections;
using System.Runtime.InteropServices;
using SBTypes;
using SBUtils;
using SBConstants;
using SBCMS;
using SBCRL;
using SBCRLStorage;
using SBCustomCertStorage;
using SBCertValidator;
using SBOCSPClient;
using SBPKICommon;
using SBPublicKeyCrypto;
using SBTSPClient;
using SBX509;
using static SBUtils.__Global;
using static SBConstants.__Global;

    /// <summary>
    /// <para>Handles the information about CAdES signatures.</para>
    /// </summary>
    [PopulateAsyncMethods(true)]
    [ComVisible(true)]
    public class TElCAdESSignatureProcessor : TSBComponentBase {
        /// <summary>
        /// The signature being created, upgraded or checked. Methods that guard it throw error 9474
        /// when it is null. It is replaced only through the constructor or SetSignature, and
        /// SetSignature also resets the state derived from it.
        /// </summary>
        protected TElCMSSignature FSignature;
        /// <summary>
        /// Integer codes for missing elements, added by the Is* checks and CheckDefaultAttributes.
        /// PrepareValidation swaps in a fresh set at the start of every check chain, so the set
        /// holds only the codes of the most recent check.
        /// </summary>
        protected TElSet FCompatibilityErrors;
        /// <summary>
        /// When true, PrepareDefaultAttributes also sets signing option bit 128 and switches the
        /// certificate fingerprint algorithm to SHA-256. Both constructors turn it on.
        /// </summary>
        protected bool FForceSigningCertificateV2;
        /// <summary>
        /// Time at which certificate chains are validated. EmptyDateTime, the constructors'
        /// default, makes CollectSingleRevocationInfo use the current UTC time instead.
        /// CheckCompletenessOfValidationInfo overrides it for the length of its check.
        /// </summary>
        protected DateTime FValidationMoment;
        /// <summary>
        /// Passed unchanged to the certificate validator's Validate call as its complete-chain
        /// argument in CollectSingleRevocationInfo.
        /// </summary>
        protected bool FForceCompleteChainValidation;
        /// <summary>
        /// When true, a non-valid result does not stop the recursive walk and the creation and
        /// upgrade methods do not throw 9491. The validator is also relaxed after the level-check
        /// settings are applied. Exceptions from its Validate call are swallowed unless
        /// DefaultExceptionHandler asks for a rethrow.
        /// </summary>
        protected bool FIgnoreChainValidationErrors;
        /// <summary>
        /// The signed message that owns FSignature. Its certificates seed the chain-building store
        /// and are searched by the baseline signing-certificate check. In baseline mode, collected
        /// certificates, CRLs and OCSP responses are appended to its lists.
        /// </summary>
        protected TElSignedCMSMessage FCMS;
        /// <summary>
        /// Raised after CollectSingleRevocationInfo configures a validator. A handler may hand back
        /// a different validator instance through its ref parameter.
        /// </summary>
        protected TSBCAdESCertValidatorPreparedEvent FOnCertValidatorPrepared;
        /// <summary>
        /// Raised in CollectSingleRevocationInfo's finally block with the final validity and
        /// reason, even when validation threw.
        /// </summary>
        protected TSBCAdESCertValidatorFinishedEvent FOnCertValidatorFinished;
        /// <summary>
        /// Raised by Sign just before signing, with the signature, the certificate and the chain.
        /// </summary>
        protected TSBCAdESBeforeSignEvent FOnBeforeSign;
        /// <summary>
        /// Raised before each signature timestamp is requested, with the TSP client about to be
        /// used.
        /// </summary>
        protected TSBCAdESBeforeAddTimestampEvent FOnBeforeAddTimestamp;
        /// <summary>
        /// Raised before each validation or archival timestamp, with the timestamp type that will
        /// be added.
        /// </summary>
        protected TSBCAdESBeforeAddValidationTimestampEvent FOnBeforeAddValidationTimestamp;
        /// <summary>
        /// In remote signing mode, receives the hash through RemoteSignCallback and is expected to
        /// return the signed hash through its ref parameter.
        /// </summary>
        protected TSBCAdESRemoteSignEvent FOnRemoteSign;
        /// <summary>
        /// Caller-supplied certificates, CRLs and OCSP responses. Its certificates join the
        /// chain-building store, and all of its elements are offered to every validator.
        /// SetSignature does not clear it, so it carries over between signatures.
        /// </summary>
        protected TElCAdESRevocationInfo FCustomRevocationInfo;
        /// <summary>
        /// Gathers every certificate, CRL and OCSP response the validators used while one signature
        /// is processed, each kept once. The reference and value writers walk its certificate list.
        /// SetSignature clears it.
        /// </summary>
        protected TElCAdESRevocationInfo FCachedRevocationInfo;
        /// <summary>
        /// Together with FReportInvalidTimestamps, enables recursion into the signers of every
        /// timestamp attached to a signature.
        /// </summary>
        protected bool FDeepTimestampValidation;
        /// <summary>
        /// Enables recursion into countersignatures during PerformRecursiveSignatureValidation.
        /// </summary>
        protected bool FDeepCountersignatureValidation;
        /// <summary>
        /// Exposed through LastValidationResult. The constructors and SetSignature reset it to
        /// casvUnknown.
        /// </summary>
        protected TSBCMSAdvancedSignatureValidity FLastValidationResult;
        /// <summary>
        /// List of TElCAdESRevocationInfo objects, each pairing a certificate with the CRLs and
        /// OCSP responses a validator used for it. The AfterCRLUse and AfterOCSPResponseUse
        /// handlers fill it, and the reference writers search it by certificate. SetSignature and
        /// Destroy free its entries one by one.
        /// </summary>
        protected ArrayList FKnownCertValidations;
        /// <summary>
        /// Optional store of trust anchors, added as trusted to each validator when a CMS message
        /// is given. Its certificates are also exempt from the incomplete-chain rule in
        /// PerformRecursiveSignatureValidation. Destroy only drops the reference, so the caller
        /// keeps ownership.
        /// </summary>
        protected TElCustomCertStorage FTrustedCertificates;
        /// <summary>
        /// Copied into the validator's CheckCRL and CheckOCSP switches, unless level-check mode
        /// forces both on.
        /// </summary>
        protected bool FPerformRevocationCheck;
        /// <summary>
        /// Copied into the validator's OfflineMode. CheckCompletenessOfValidationInfo forces it on
        /// for its check and restores it afterwards.
        /// </summary>
        protected bool FOfflineMode;
        /// <summary>
        /// When false, a chain certificate ends the walk with asvIncomplete if it meets three
        /// conditions: it has no recorded revocation data, it carries extension flag 4096 or 8192,
        /// and it is not in FTrustedCertificates.
        /// </summary>
        protected bool FAllowPartialValidationInfo;
        /// <summary>
        /// Decides what happens when a signature to be updated already has reference or value
        /// elements and a validation timestamp. True leaves it validated but unchanged; false
        /// throws 9489.
        /// </summary>
        protected bool FSkipValidationTimestampedSignatures;
        /// <summary>
        /// Delay in seconds that AllowGracePeriod sleeps between adding a signature timestamp and
        /// collecting revocation data. Zero means no delay.
        /// </summary>
        protected int FGracePeriod;
        /// <summary>
        /// When true, a timestamp that fails Validate against its source throws 9490 instead of
        /// being passed over.
        /// </summary>
        protected bool FReportInvalidTimestamps;
        /// <summary>
        /// When true, the signing certificate itself also gets a certificate reference and value.
        /// Otherwise only its revocation reference is written.
        /// </summary>
        protected bool FAddReferenceToSigningCert;
        /// <summary>
        /// When true, chain certificates with no recorded revocation data still get references and
        /// values.
        /// </summary>
        protected bool FAddReferencesToIrrevocableCerts;
        /// <summary>
        /// Switches reference writing from the issuer-chain walk to every certificate in
        /// FCachedRevocationInfo.
        /// </summary>
        protected bool FAddReferencesToAllUsedCertsAndRevInfo;
        /// <summary>
        /// Chooses version 3 over version 2 archival timestamps in UpgradeToA. On its own it also
        /// makes CanUpgradeToA and CanUpgradeToExtendedA return true.
        /// </summary>
        protected bool FUseArchivalTimestampV3;
        /// <summary>
        /// Set only while Validate(TElCMSTimestamp) checks a version 3 archival timestamp, and
        /// freed afterwards. While it is set, FilterValidationInfo drops every validation element
        /// its index does not list.
        /// </summary>
        protected TElATSHashIndexProcessor FCurrATSHashIndexProcessor;
        /// <summary>
        /// When true, Sign calls SignRemote with RemoteSignCallback instead of signing locally.
        /// </summary>
        protected bool FRemoteSigningMode;
        /// <summary>
        /// Supplies the ExternalHashCalculation flag for remote signing. It is owned here and freed
        /// in Destroy.
        /// </summary>
        protected TElRemoteSigningParams FRemoteSigningParams;
        
        //// Common methods
        protected void PrepareValidation() {
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            FCompatibilityErrors = new TElSet();
        }
        
        /// <summary>
        /// Checks the attributes every level needs, adding one code per missing item and returning
        /// false if any is missing. Each check runs whatever the earlier ones found, so every
        /// missing item is recorded. For example, a signature lacking both content type and message
        /// digest leaves codes 4 and 2.
        /// </summary>
        protected bool CheckDefaultAttributes(bool BaselineProfileMode) {
            bool Result = true;
            
            if ((FSignature.ContentType == null) 
                || (FSignature.ContentType.Length == 0)) {
                FCompatibilityErrors.Add(4);
                Result = false;
            }
            
            if ((FSignature.MessageDigest == null) 
                || (FSignature.MessageDigest.Length == 0)) {
                FCompatibilityErrors.Add(2);
                Result = false;
            }
            
            // The signing-certificate attribute must be both present and among the signed
            // attributes. Either failure gives code 8.
            if (!FSignature.SigningCertificate.Included || !FSignature.SigningCertificate.Signed) {
                FCompatibilityErrors.Add(8);
                Result = false;
            }
            
            // A policy store attribute without a policy attribute is rejected with code 65536.
            if (FSignature.SignaturePolicyStore.Included && !FSignature.SignaturePolicy.Included) {
                FCompatibilityErrors.Add(65536);
                Result = false;
            }
            
            // Baseline mode adds stricter checks. The signing-certificate attribute must match one
            // certificate carried in the CMS message, and a signing time must be set. A failed
            // match adds code 8 as well.
            if (BaselineProfileMode) {
                if (FSignature.SigningCertificate.Included) {
                    bool Found = false;
                    // Scans FCMS.Certificates in order. Corresponds decides the match, and the
                    // scan stops at the first hit.
                    for (int i = 0; i <= FCMS.Certificates.Count - 1; i++) {
                        TElX509Certificate Cert = FCMS.Certificates[i];
                        
                        if (FSignature.SigningCertificate.Corresponds(Cert)) {
                            Found = true;
                            break;
                        }
                    }
                    
                    if (!Found) {
                        FCompatibilityErrors.Add(8);
                        Result = false;
                    }
                }
                
                // An empty signing time is an error only in baseline mode, with code 32768.
                if (IsEmptyDateTime(FSignature.SigningTime)) {
                    FCompatibilityErrors.Add(32768);
                    Result = false;
                }
            }
            
            
            return Result;
        }
        
        /// <summary>
        /// Resets signing options and signed attributes before a fresh signature. The options value
        /// is rebuilt from 284, keeping only bit 64 from before. With bit 64 set the result is
        /// 284|64|1|32|2 = 383, or 511 with bit 128; without bit 64 it is 319, or 447 with bit 128.
        /// </summary>
        protected void PrepareDefaultAttributes(byte[] ContentType) {
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            // Read before the assignment below, which would otherwise erase the caller's bit 64.
            bool SigCertIncluded = (FSignature.SigningOptions & 64) == 64;
            FSignature.SigningOptions = 284;
            if (SigCertIncluded) {
                FSignature.SigningOptions = FSignature.SigningOptions | 64;
            }
            FSignature.SigningOptions = FSignature.SigningOptions | 1;
            FSignature.ContentType = CloneArray(ContentType);
            FSignature.SigningOptions = FSignature.SigningOptions | 32;
            FSignature.SigningOptions = FSignature.SigningOptions | 2;
            // The signing time is taken when the attributes are prepared, not when Sign or
            // SignRemote later produces the signature value.
            FSignature.SigningTime = UTCNow();
            // The signing-certificate attribute is always marked signed, which
            // CheckDefaultAttributes later requires.
            FSignature.SigningCertificate.Signed = true;
            if (FForceSigningCertificateV2) {
                FSignature.SigningOptions = FSignature.SigningOptions | 128;
                FSignature.FingerprintAlgorithm = SB_ALGORITHM_DGST_SHA256;
            }
            
        }

        /// <summary>
        /// Validates one signature and, as the flags allow, the signers of its timestamps and
        /// countersignatures by calling itself. Every result is folded through bnb, so the worst
        /// outcome wins. When InsertReferences or InsertValues is set, it rewrites the signature's
        /// reference and value elements and sets SigUpdated, telling the caller to re-encode the
        /// enclosing timestamp. Any non-valid result returns at once unless
        /// FIgnoreChainValidationErrors is set.
        /// </summary>
        protected TSBCAdESSignatureValidity PerformRecursiveSignatureValidation(TElCMSSignature Signature, TElCustomCertStorage CertStorage, bool InsertReferences, bool InsertValues, bool BaselineProfileMode, bool LevelCompatibilityCheckValidation, ref bool SigUpdated) {
            TSBCAdESSignatureValidity Result;
            // Receives each nested call's SigUpdated flag. Every nested call resets it to false
            // first, so a value from an earlier sibling never carries over.
            bool Upd = false;
            TElCAdESRevocationInfo RevocationInfoRef;
            
            SigUpdated = false;
            bool SkipValidation = false;
            
            // A signature that already has any reference or value element and at least one
            // validation timestamp is not rewritten. The flag below picks between skipping the
            // rewrite and refusing with 9489. Validation itself still runs in both cases.
            if ((Signature.CertificateRefs.Included 
                    || Signature.RevocationRefs.Included
                    || Signature.CertificateValues.Count > 0
                    || Signature.RevocationValues.Included) 
                        && (Signature.ValidationTimestampCount > 0)) {
                
                if (FSkipValidationTimestampedSignatures) {
                    SkipValidation = true;
                } else {
                    throw new EElCAdESSignatureProcessorError(9489, 
                        "Cannot modify a signature that contains validation timestamps");
                }
            }
            
            
            
            // The signer certificate must be found in CertStorage. Otherwise 9473 is thrown before
            // any validity is computed.
            TElX509Certificate SigningCert = GetSigningCertificate(Signature, CertStorage);
            if (SigningCert != null) {
                // The signature's own check maps csvValid and csvInvalid to their counterparts.
                // Every other outcome counts as incomplete.
                switch (Signature.Validate()) {
                    case SBPKICommon.TSBCMSSignatureValidity.csvValid:
                        Result = TSBCAdESSignatureValidity.asvValid;
                        break;

                    case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
                        Result = TSBCAdESSignatureValidity.asvInvalid;
                        break;

                    default:
                        Result = TSBCAdESSignatureValidity.asvIncomplete;
                        break;
                }

                // Chain and revocation checking follows only a valid signature value, unless
                // errors are ignored. It also fills FCachedRevocationInfo, which the reference and
                // value writers below read, so it must run before them.
                if ((Result == TSBCAdESSignatureValidity.asvValid) || FIgnoreChainValidationErrors) {
                    Result = bnb(Result, CollectSingleRevocationInfo(FCMS, SigningCert, FCachedRevocationInfo, LevelCompatibilityCheckValidation));
                }
            } else {
                throw new EElCAdESSignatureProcessorError(9473, 
                    "Signing certificate not found");
            }
            
            // Stops before writing anything when the signature value or its chain is not valid.
            if ((Result != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors) {
                return Result;
            }
            
            // SigUpdated is raised as soon as a rewrite is requested, even if nothing ends up
            // being added.
            if (((InsertReferences || InsertValues) && !SkipValidation)) {
                SigUpdated = true;
                // Outside baseline mode, references and values live in the signature's own
                // attributes. In baseline mode, only values are written, into the CMS message's
                // shared lists.
                if (!BaselineProfileMode) {
                    // Requested references are rebuilt from empty lists. When references are not
                    // requested, both reference attributes are marked as not included.
                    if (InsertReferences) {
                        Signature.CertificateRefs.Clear();
                        Signature.RevocationRefs.Clear();
                        Signature.CertificateRefs.Included = true;
                        Signature.RevocationRefs.Included = true;
                    } else {
                        Signature.CertificateRefs.Included = false;
                        Signature.RevocationRefs.Included = false;
                    }
                    
                    // Requested values also start from empty lists. When values are not requested,
                    // only the revocation values attribute is marked as not included.
                    if (InsertValues) {
                        Signature.CertificateValues.Clear();
                        Signature.RevocationValues.Clear();
                        Signature.RevocationValues.Included = true;
                    } else {
                        Signature.RevocationValues.Included = false;
                    }
                    
                    // All-used mode references every certificate in FCachedRevocationInfo, pairing
                    // each with the first FKnownCertValidations entry that lists it. A revocation
                    // reference slot is added even when no entry is found, and it is then left
                    // unfilled.
                    if (FAddReferencesToAllUsedCertsAndRevInfo) {
                        for (int j = 0; j <= FCachedRevocationInfo.Certificates.Count - 1; j++) {
                            TElX509Certificate Cert = FCachedRevocationInfo.Certificates[j];
                            RevocationInfoRef = null;
                            for (int k = 0; k <= FKnownCertValidations.Count - 1; k++) {
                                if ((FKnownCertValidations[k] as TElCAdESRevocationInfo).Certificates.IndexOf(Cert) >= 0) {
                                    RevocationInfoRef = FKnownCertValidations[k] as TElCAdESRevocationInfo;
                                    break;
                                }
                            }
                            
                            if (InsertReferences) {
                                // Certificate references are built with a SHA-1 digest.
                                int ind = Signature.CertificateRefs.Add();
                                Signature.CertificateRefs[ind].Import(Cert, SB_ALGORITHM_DGST_SHA1);
                                ind = Signature.RevocationRefs.Add();
                                if (RevocationInfoRef != null) {
                                    Signature.RevocationRefs[ind].Import2(RevocationInfoRef.CRLs, RevocationInfoRef.FOCSPResponses);
                                }
                            }
                            
                            if (InsertValues) {
                                Signature.CertificateValues.Add(Cert, false);
                                if (RevocationInfoRef != null) {
                                    // Copies each CRL and OCSP response of the matching entry into
                                    // new slots of the revocation values attribute, one slot per
                                    // element.
                                    for (int k = 0; k <= RevocationInfoRef.CRLs.Count - 1; k++) {
                                        int ind = Signature.RevocationValues.AddCRL();
                                        Signature.RevocationValues[ind].Assign(RevocationInfoRef.CRLs[k]);
                                    }
                                    
                                    for (int k = 0; k <= RevocationInfoRef.OCSPResponseCount - 1; k++) {
                                        int ind = Signature.RevocationValues.AddOCSPResponse();
                                        Signature.RevocationValues.get_OCSPResponses(ind).Assign(RevocationInfoRef[k]);
                                    }
                                }
                            }
                        }
                    } else {
                        // Default mode walks up the issuer chain from the signing certificate,
                        // looking up each issuer in FCachedRevocationInfo.Certificates. For a
                        // chain of signer, intermediate and root, it visits them in that order as
                        // long as each issuer is present in that list.
                        TElX509Certificate CurrentCert = SigningCert;
                        while (CurrentCert != null) {
                            bool Found = false;
                            RevocationInfoRef = null;
                            // Looks for the first FKnownCertValidations entry whose certificate
                            // list holds this certificate, to find its recorded CRLs and OCSP
                            // responses.
                            for (int j = 0; j <= FKnownCertValidations.Count - 1; j++) {
                                if ((FKnownCertValidations[j] as TElCAdESRevocationInfo).Certificates.IndexOf(CurrentCert) >= 0) {
                                    Found = true;
                                    RevocationInfoRef = FKnownCertValidations[j] as TElCAdESRevocationInfo;
                                    break;
                                }
                            }
                            
                            // A certificate ends the walk as incomplete when all of these hold: it
                            // has no recorded revocation data, it carries extension flag 4096 or
                            // 8192, it is not in FTrustedCertificates, and
                            // FAllowPartialValidationInfo is off. References already written for
                            // earlier certificates stay in place.
                            if (!Found) {
                                if (((CurrentCert.Extensions.Included & 4096) == 4096 || (CurrentCert.Extensions.Included & 8192) == 8192)
                                        && !(FTrustedCertificates != null && FTrustedCertificates.IndexOf(CurrentCert) >= 0)
                                        && !FAllowPartialValidationInfo) {
                                    Result = TSBCAdESSignatureValidity.asvIncomplete;
                                    break;
                                }
                            }
                            
                            // Certificates without recorded revocation data are written only when
                            // FAddReferencesToIrrevocableCerts is set.
                            if (Found || FAddReferencesToIrrevocableCerts) {
                                if (InsertReferences) {
                                    int ind;
                                    // The comparison is by identity. The signing certificate gets
                                    // a certificate reference only when FAddReferenceToSigningCert
                                    // is set, yet its revocation reference slot below is always
                                    // added.
                                    if ((object)CurrentCert != (object)SigningCert || FAddReferenceToSigningCert) {
                                        ind = Signature.CertificateRefs.Add();
                                        Signature.CertificateRefs[ind].Import(CurrentCert, SB_ALGORITHM_DGST_SHA1);
                                    }
                                    ind = Signature.RevocationRefs.Add();
                                    if (RevocationInfoRef != null) {
                                        Signature.RevocationRefs[ind].Import2(RevocationInfoRef.CRLs, RevocationInfoRef.FOCSPResponses);
                                    }
                                }
                                
                                if (InsertValues) {
                                    // The same identity rule applies to values: the signing
                                    // certificate's value is skipped unless
                                    // FAddReferenceToSigningCert is set.
                                    if ((object)CurrentCert != (object)SigningCert || FAddReferenceToSigningCert) {
                                        Signature.CertificateValues.Add(CurrentCert, false);
                                    }
                                    if (RevocationInfoRef != null) {
                                        for (int j = 0; j <= RevocationInfoRef.CRLs.Count - 1; j++) {
                                            int ind = Signature.RevocationValues.AddCRL();
                                            Signature.RevocationValues[ind].Assign(RevocationInfoRef.CRLs[j]);
                                        }
                                        
                                        for (int j = 0; j <= RevocationInfoRef.OCSPResponseCount - 1; j++) {
                                            int ind = Signature.RevocationValues.AddOCSPResponse();
                                            Signature.RevocationValues.get_OCSPResponses(ind).Assign(RevocationInfoRef[j]);
                                        }
                                    }
                                }
                            }
                            
                            
                            // Moves on to the issuer. A negative index means the issuer was not
                            // collected, and the loop ends.
                            int IssuerInd = FCachedRevocationInfo.Certificates.GetIssuerCertificate(CurrentCert);
                            if (IssuerInd >= 0) {
                                CurrentCert = FCachedRevocationInfo.Certificates[IssuerInd];
                            } else {
                                CurrentCert = null;
                            }
                        }
                        
                    }
                } else {
                    // Baseline mode writes no references at all. Values go only to the CMS
                    // message, and each certificate, CRL and OCSP response is appended only if
                    // IndexOf does not already find it there.
                    if (InsertValues) {
                        for (int j = 0; j <= FCachedRevocationInfo.Certificates.Count - 1; j++) {
                            TElX509Certificate Cert = FCachedRevocationInfo.Certificates[j];
                            RevocationInfoRef = null;
                            for (int k = 0; k <= FKnownCertValidations.Count - 1; k++) {
                                if ((FKnownCertValidations[k] as TElCAdESRevocationInfo).Certificates.IndexOf(Cert) >= 0) {
                                    RevocationInfoRef = FKnownCertValidations[k] as TElCAdESRevocationInfo;
                                    break;
                                }
                            }
                            
                            if (FCMS.Certificates.IndexOf(Cert) < 0) {
                                FCMS.Certificates.Add(Cert, false);
                            }
                            
                            if (RevocationInfoRef != null) {
                                for (int k = 0; k <= RevocationInfoRef.CRLs.Count - 1; k++) {
                                    if (FCMS.CRLs.IndexOf(RevocationInfoRef.CRLs[k]) < 0) {
                                        FCMS.CRLs.Add(RevocationInfoRef.CRLs[k]);
                                    }
                                }
                                
                                for (int k = 0; k <= RevocationInfoRef.OCSPResponseCount - 1; k++) {
                                    if (FCMS.OCSPResponses.IndexOf(RevocationInfoRef[k]) < 0) {
                                        FCMS.OCSPResponses.Add(RevocationInfoRef[k]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            // Checked again because the chain walk above can turn a valid result into
            // asvIncomplete.
            if ((Result != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors)
                return Result;
            
            // Timestamp recursion runs when either flag is set, so ReportInvalidTimestamps alone
            // still descends into timestamp signers. When reporting is on, each timestamp is first
            // checked against its source, and a mismatch throws 9490.
            if (FReportInvalidTimestamps || FDeepTimestampValidation) {
                // Validate all chained timestamps
                for (int i = 0; i <= Signature.TimestampCount - 1; i++) {
                    if (FReportInvalidTimestamps && !Signature.get_Timestamps(i).Validate()) {
                        throw new EElCAdESSignatureProcessorError(9490, 
                            "Timestamp does not match the timestamped source");
                    }
                    
                    for (int j = 0; j <= Signature.get_Timestamps(i).SignatureCount - 1; j++) {
                        Result = bnb(Result, PerformRecursiveSignatureValidation(Signature.get_Timestamps(i)[j], CertStorage, InsertReferences, InsertValues, BaselineProfileMode, LevelCompatibilityCheckValidation, ref Upd));
                        if ((Result != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors) {
                            return Result;
                        }
                        
                        // A rewritten nested signer changes the timestamp's encoded content, so
                        // the timestamp is re-encoded right after that signer is processed.
                        if (Upd) {
                            Signature.get_Timestamps(i).UpdateCMS();
                        }
                    }
                }
                
                // Validate all chained content timestamps
                for (int i = 0; i <= Signature.ContentTimestampCount - 1; i++) {
                    if (FReportInvalidTimestamps && !Signature.get_ContentTimestamps(i).Validate()) {
                        throw new EElCAdESSignatureProcessorError(9490, 
                            "Timestamp does not match the timestamped source");
                    }
                    
                    for (int j = 0; j <= Signature.get_ContentTimestamps(i).SignatureCount - 1; j++) {
                        Result = bnb(Result, PerformRecursiveSignatureValidation(Signature.get_ContentTimestamps(i)[j], CertStorage, InsertReferences, InsertValues, BaselineProfileMode, LevelCompatibilityCheckValidation, ref Upd));
                        if ((Result != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors) {
                            return Result;
                        }
                        
                        if (Upd) {
                            Signature.get_ContentTimestamps(i).UpdateCMS();
                        }
                    }
                }

                // Validate all validation timestamps
                for (int i = 0; i <= Signature.ValidationTimestampCount - 1; i++) {
                    if (FReportInvalidTimestamps && !Signature.get_ValidationTimestamps(i).Validate()) {
                        throw new EElCAdESSignatureProcessorError(9490, 
                            "Timestamp does not match the timestamped source");
                    }
                    
                    for (int j = 0; j <= Signature.get_ValidationTimestamps(i).SignatureCount - 1; j++) {
                        Result = bnb(Result, PerformRecursiveSignatureValidation(Signature.get_ValidationTimestamps(i)[j], CertStorage, InsertReferences, InsertValues, BaselineProfileMode, LevelCompatibilityCheckValidation, ref Upd));
                        if ((Result != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors) {
                            return Result;
                        }
                        
                        if (Upd) {
                            Signature.get_ValidationTimestamps(i).UpdateCMS();
                        }
                    }
                }
            }
            
            
            
            // Countersignatures are walked with the same flags and the same early-return rule.
            if (FDeepCountersignatureValidation) {
                for (int i = 0; i <= Signature.CountersignatureCount - 1; i++) {
                    Result = bnb(Result, PerformRecursiveSignatureValidation(Signature[i], CertStorage, InsertReferences, InsertValues, BaselineProfileMode, LevelCompatibilityCheckValidation, ref Upd));
                    if ((Result != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors) {
                        return Result;
                    }
                }
            }
            
            return Result;
        }
        
        /// <summary>
        /// Entry point for every validation and update. It gathers all certificates of the CMS
        /// message plus the custom revocation certificates into a temporary store, filters that
        /// store when an archival hash index is active, and runs the recursive walk from
        /// FSignature. The top-level SigUpdated flag is discarded, and the store is freed even when
        /// validation throws.
        /// </summary>
        protected TSBCAdESSignatureValidity PerformCompleteChainValidation(bool InsertReferences, bool InsertValues, bool BaselineProfileMode, bool LevelCompatibilityCheckValidation) {
            bool Upd = false;

            if (FSignature == null)
                throw new EElCAdESSignatureProcessorError(9474, "No signature object found");

            TElMemoryCertStorage CertStorage = new TElMemoryCertStorage(null);

            try {
                FCMS.ExtractAllCertificates(CertStorage);
                // Custom certificates are exported after the message's own, so both sources can
                // supply the signer and its chain.
                FCustomRevocationInfo.Certificates.ExportTo(CertStorage);
                // Filtering happens before the walk, so GetSigningCertificate sees only
                // certificates the archival index lists.
                FilterValidationInfo(CertStorage, null, null);
                return PerformRecursiveSignatureValidation(FSignature, CertStorage, InsertReferences, InsertValues, BaselineProfileMode, LevelCompatibilityCheckValidation, ref Upd);
            } finally {
                object Temp = CertStorage;
                FreeAndNil(ref Temp);
                CertStorage = (TElMemoryCertStorage) Temp;
            }
        }
        
        /// <summary>
        /// Validates one certificate's chain with a freshly built validator. It then merges every
        /// certificate, CRL and OCSP response the validator used into RevInfo, skipping ones
        /// already there. Known elements come from the CMS message, RevInfo itself,
        /// FCustomRevocationInfo and the trusted store. At the same time, the validator's use
        /// events feed FKnownCertValidations, which pairs each certificate with its revocation
        /// data.
        /// </summary>
        protected TSBCAdESSignatureValidity CollectSingleRevocationInfo(TElSignedCMSMessage CMS, TElX509Certificate Cert, TElCAdESRevocationInfo RevInfo, bool LevelCompatibilityCheckValidation) {
            TSBCAdESSignatureValidity Result;
            TSBCertificateValidity Validity;
            int Reason;
            bool ReleaseObject;

            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            // The result starts as incomplete. Only cvOk turns it valid, and only cvInvalid with a
            // reason other than 32 turns it invalid. Every other outcome, including a swallowed
            // exception, stays incomplete.
            Result = TSBCAdESSignatureValidity.asvIncomplete;
            Validity = TSBCertificateValidity.cvChainUnvalidated;
            Reason = 0;
            ReleaseObject = true;
            TElX509CertificateValidator CertValidator = new TElX509CertificateValidator();
            TElMemoryCertStorage TempCertStorage = new TElMemoryCertStorage();
            TElMemoryCRLStorage TempCRLStorage = new TElMemoryCRLStorage();
            ArrayList TempOCSPResponseStorage = new ArrayList();

            try {
                // System stores are searched for chain elements while IgnoreSystemTrust is set.
                // Trusted certificates are added only from FTrustedCertificates below.
                CertValidator.UseSystemStorages = true;
                CertValidator.IgnoreSystemTrust = true;
                CertValidator.CheckCRL = FPerformRevocationCheck;
                CertValidator.CheckOCSP = FPerformRevocationCheck;
                CertValidator.OfflineMode = FOfflineMode;
                // Level-check mode is used by the deep Is* checks. It forces CRL and OCSP checking
                // on whatever FPerformRevocationCheck says. It makes a revocation check mandatory
                // without making either kind mandatory on its own. It also switches on the Ignore*
                // key-usage and constraint flags.
                if (LevelCompatibilityCheckValidation) {
                    CertValidator.MandatoryCRLCheck = false;
                    CertValidator.MandatoryOCSPCheck = false;
                    CertValidator.MandatoryRevocationCheck = true;
                    CertValidator.CheckCRL = true;
                    CertValidator.CheckOCSP = true;
                    CertValidator.CheckValidityPeriodForTrusted = false;
                    CertValidator.IgnoreCAKeyUsage = true;
                    CertValidator.IgnoreRevocationKeyUsage = true;
                    CertValidator.IgnoreSSLKeyUsage = true;
                    CertValidator.IgnoreCABasicConstraints = true;
                    CertValidator.IgnoreCANameConstraints = true;
                    CertValidator.ValidateInvalidCertificates = true;
                    CertValidator.ForceCompleteChainValidationForTrusted = true;
                    CertValidator.ForceRevocationCheckForRoot = true;
                    CertValidator.ImplicitlyTrustSelfSignedCertificates = true;
                    CertValidator.LookupCRLByNameIfDPNotPresent = true;
                }
                // Applied after the level-check block, so when both modes are on these values win.
                // For example, MandatoryRevocationCheck ends false and
                // ForceCompleteChainValidationForTrusted ends false.
                if (FIgnoreChainValidationErrors) {
                    CertValidator.MandatoryCRLCheck = false;
                    CertValidator.MandatoryOCSPCheck = false;
                    CertValidator.MandatoryRevocationCheck = false;
                    CertValidator.CheckValidityPeriodForTrusted = false;
                    CertValidator.IgnoreCAKeyUsage = true;
                    CertValidator.ValidateInvalidCertificates = true;
                    CertValidator.ForceCompleteChainValidationForTrusted = false;
                    CertValidator.ImplicitlyTrustSelfSignedCertificates = true;
                }
                // With no message, none of the known elements or trusted certificates are added.
                // The validator then works only with what the prepared handler and the system
                // stores give it.
                if (CMS != null) {
                    CMS.ExtractAllValidationElements(TempCertStorage, TempCRLStorage, TempOCSPResponseStorage);
                    // Filtered before being handed over, so an active archival hash index
                    // restricts what the validator may use.
                    FilterValidationInfo(TempCertStorage, TempCRLStorage, TempOCSPResponseStorage);
                    CertValidator.AddKnownCertificates(TempCertStorage);
                    CertValidator.AddKnownCRLs(TempCRLStorage);
                    for (int i = 0; i <= TempOCSPResponseStorage.Count - 1; i++) {
                        CertValidator.AddKnownOCSPResponses(TempOCSPResponseStorage[i] as TElOCSPResponse);
                    }
                    // RevInfo, when given, offers again the data gathered for earlier certificates
                    // in the same pass.
                    if (RevInfo != null) {
                        CertValidator.AddKnownCertificates(RevInfo.Certificates);
                        CertValidator.AddKnownCRLs(RevInfo.CRLs);
                        for (int i = 0; i <= RevInfo.OCSPResponseCount - 1; i++) {
                            CertValidator.AddKnownOCSPResponses(RevInfo[i]);
                        }
                    }
                    CertValidator.AddKnownCertificates(FCustomRevocationInfo.Certificates);
                    CertValidator.AddKnownCRLs(FCustomRevocationInfo.CRLs);
                    for (int i = 0; i <= FCustomRevocationInfo.OCSPResponseCount - 1; i++) {
                        CertValidator.AddKnownOCSPResponses(FCustomRevocationInfo[i]);
                    }
                    if (FTrustedCertificates != null) {
                        CertValidator.AddTrustedCertificates(FTrustedCertificates);
                    }
                }
                
                // The handler may swap in its own validator. The original is then freed and
                // ReleaseObject turns false, so the finally block does not free the handler's
                // instance.
                DoCertValidatorPrepared(ref CertValidator, Cert, ref ReleaseObject);
                // Set after the handler runs, so this value and the two event hooks apply to
                // whichever validator the handler left.
                CertValidator.CacheValidationResults = false;
                CertValidator.OnAfterCRLUse += new TSBAfterCRLUseEvent(HandleCertValidatorAfterCRLUse);
                CertValidator.OnAfterOCSPResponseUse += new TSBAfterOCSPResponseUseEvent(HandleCertValidatorAfterOCSPResponseUse);
                DateTime TempDateTime;
                try {
                    // An empty FValidationMoment means validation at the current UTC time.
                    if (!DateTimeEquals(FValidationMoment, EmptyDateTime())) {
                        TempDateTime = FValidationMoment;
                    } else {
                        TempDateTime = UTCNow();
                    }
                    CertValidator.Validate(Cert, null, FForceCompleteChainValidation, TempDateTime, ref Validity, ref Reason);
                } catch (System.Exception E) {
                    if (DefaultExceptionHandler(E)) {
                        throw;
                    }
                    if (!FIgnoreChainValidationErrors) {
                        throw;
                    }
                }
                
                if (Validity == TSBCertificateValidity.cvOk) {
                    Result = TSBCAdESSignatureValidity.asvValid;
                } else if ((Validity == TSBCertificateValidity.cvInvalid) && (Reason != 32)) {
                    Result = TSBCAdESSignatureValidity.asvInvalid;
                }

                // Used certificates are merged by IndexOf, so each is kept once.
                for (int i = 0; i <= CertValidator.UsedCertificates.Count - 1; i++) {
                    if (RevInfo.Certificates.IndexOf(CertValidator.UsedCertificates[i]) < 0) {
                        RevInfo.Certificates.Add(CertValidator.UsedCertificates[i], false);
                    }
                }

                for (int i = 0; i <= CertValidator.UsedCRLs.Count - 1; i++) {
                    bool Found = false;
                    
                    // CRLs are matched with SameCRL instead of by reference, so an equal CRL from
                    // another source is not added twice.
                    for (int j = 0; j <= RevInfo.CRLs.Count - 1; j++) {
                        if (RevInfo.CRLs[j].SameCRL(CertValidator.UsedCRLs[i], true)) {
                            Found = true;
                            break;
                        }
                    }

                    if (!Found) {
                        RevInfo.CRLs.Add(CertValidator.UsedCRLs[i]);
                    }
                }
                
                for (int i = 0; i <= CertValidator.UsedOCSPResponses.Count - 1; i++) {
                    bool Found = false;
                    
                    // OCSP responses are matched with EqualsTo in the same way.
                    for (int j = 0; j <= RevInfo.OCSPResponseCount - 1; j++) {
                        if ((CertValidator.UsedOCSPResponses[i] as TElOCSPResponse).EqualsTo(RevInfo[j])) {
                            Found = true;
                            break;
                        }
                    }

                    if (!Found) {
                        RevInfo.AddOCSPResponse(CertValidator.UsedOCSPResponses[i] as TElOCSPResponse);
                    }
                }
            } finally {
                // The temporary stores are freed before the finished event, which still receives
                // the validator.
                object Temp = TempCertStorage;
                FreeAndNil(ref Temp);
                TempCertStorage = (TElMemoryCertStorage) Temp;
                Temp = TempCRLStorage;
                FreeAndNil(ref Temp);
                TempCRLStorage = (TElMemoryCRLStorage) Temp;
                Temp = TempOCSPResponseStorage;
                FreeAndNil(ref Temp);
                TempOCSPResponseStorage = (ArrayList) Temp;
                DoCertValidatorFinished(CertValidator, Cert, Validity, Reason);
                // Only a validator this method created is freed. One supplied by the prepared
                // handler is left to its owner.
                if (ReleaseObject) {
                    Temp = CertValidator;
                    FreeAndNil(ref Temp);
                    CertValidator = (TElX509CertificateValidator) Temp;
                }
            }            
            return Result;
        }
        
        /// <summary>
        /// Answers whether the embedded data are enough to validate the signature at
        /// AValidationMoment. It runs the full walk offline, without inserting anything, in
        /// level-check mode, and restores OfflineMode and ValidationMoment afterwards. Only
        /// asvValid gives true. An exception that DefaultExceptionHandler does not rethrow gives
        /// false.
        /// </summary>
        protected bool CheckCompletenessOfValidationInfo(bool CheckRefs, bool CheckValues, bool InsertRefs, bool InsertValues, bool BaselineProfileMode, DateTime AValidationMoment) {
            bool Result = false;
            
            try {
                bool PrevOfflineMode = OfflineMode;
                DateTime PrevValidationMoment = ValidationMoment;
                try {
                    // Forced offline for the check. The inner finally block puts back the caller's
                    // settings even if validation throws.
                    OfflineMode = true;
                    ValidationMoment = AValidationMoment;
                    Result = PerformCompleteChainValidation(false, false, BaselineProfileMode, true) == TSBCAdESSignatureValidity.asvValid;
                } finally {
                    OfflineMode = PrevOfflineMode;
                    ValidationMoment = PrevValidationMoment;
                }
                
            } catch (System.Exception E) {
                if (DefaultExceptionHandler(E)) {
                    throw;
                }
            }
            
            return Result;
        }

        /// <summary>
        /// Picks the moment the deep Is* checks validate at. It takes the latest validation
        /// timestamp time, otherwise the latest signature timestamp time, otherwise the claimed
        /// signing time. For validation timestamps at 10:00 and 12:00 it returns 12:00. The
        /// timestamps are not validated here.
        /// </summary>
        protected DateTime GetXLValidationMoment() {
            DateTime Result = EmptyDateTime();
            
            for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                if (DateTimeAfter(FSignature.get_ValidationTimestamps(i).Info.Time, Result)) {
                    Result = FSignature.get_ValidationTimestamps(i).Info.Time;
                }
            }
            
            // Signature timestamps are consulted only when no validation timestamp gave a time.
            if (IsEmptyDateTime(Result)) {
                for (int i = 0; i <= FSignature.TimestampCount - 1; i++) {
                    if (DateTimeAfter(FSignature.get_Timestamps(i).Info.Time, Result)) {
                        Result = FSignature.get_Timestamps(i).Info.Time;
                    }
                }
            }
            
            if (IsEmptyDateTime(Result)) {
                Result = FSignature.SigningTime;
            }
            
            return Result;
        }

        /// <summary>
        /// Removes, in place, every certificate, CRL and OCSP response the active archival hash
        /// index does not list. With no index, or for a null list, nothing changes. The index
        /// advances only past kept items, because removal shifts the rest down. For [A, B, C] with
        /// B unlisted, A is kept, B is removed, and C, now at index 1, is checked next.
        /// </summary>
        protected void FilterValidationInfo(TElCustomCertStorage Certificates, TElCustomCRLStorage CRLs, ArrayList OCSPs) {
            if (FCurrATSHashIndexProcessor == null)
                return;

            if (Certificates != null) {
                int i = 0;
                while (i < Certificates.Count) {
                    if (!FCurrATSHashIndexProcessor.CertPresent(Certificates[i])) {
                        Certificates.Remove(i);
                    } else {
                        i++;
                    }
                }
            }

            if (CRLs != null) {
                int i = 0;
                while (i < CRLs.Count) {
                    if (!FCurrATSHashIndexProcessor.CRLPresent(CRLs[i])) {
                        CRLs.Remove(i);
                    } else {
                        i++;
                    }
                }
            }

            if (OCSPs != null) {
                int i = 0;
                while (i < OCSPs.Count) {
                    if (!FCurrATSHashIndexProcessor.OCSPResponsePresent(OCSPs[i] as TElOCSPResponse)) {
                        OCSPs.RemoveAt(i);
                    } else {
                        i++;
                    }
                }
            }
        }
        
        /// <summary>
        /// Finds the signer's certificate in Certs from the signer identifier. Issuer name plus
        /// serial number uses criteria 1025; a subject key identifier uses criteria 128. Other
        /// identifier types leave the criteria unset. Returns the first match, or null when none is
        /// found.
        /// </summary>
        protected TElX509Certificate GetSigningCertificate(TElCMSSignature Sig, TElCustomCertStorage Certs) {
            TElX509Certificate Result = null;
            TElCertificateLookup Lookup = new TElCertificateLookup(null);
            try {
                if (Sig.Signer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber) {
                    Lookup.Criteria = 1025;
                    Lookup.IssuerRDN.Assign(Sig.Signer.Issuer);
                    Lookup.SerialNumber = CloneArray(Sig.Signer.SerialNumber);
                } else if (Sig.Signer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier) {
                    Lookup.Criteria = 128;
                    Lookup.SubjectKeyIdentifier = CloneArray(Sig.Signer.SubjectKeyIdentifier);
                }
                Lookup.Options = 3;
                
                int Index = Certs.FindFirst(Lookup);
                if (Index >= 0) {
                    Result = Certs[Index];
                }
            } finally {
                object Temp = Lookup;
                FreeAndNil(ref Temp);
                Lookup = (TElCertificateLookup) Temp;
            }
            
            return Result;
        }
        
        /// <summary>
        /// Lets the prepared handler inspect or replace the validator. A replacement is detected by
        /// identity. The original validator is then freed and ReleaseObject cleared, so the caller
        /// does not free the handler's one. With several handlers attached, the ref argument passes
        /// from one handler to the next.
        /// </summary>
        protected void DoCertValidatorPrepared(ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert, ref bool ReleaseObject) {
            ReleaseObject = true;
            
            TElX509CertificateValidator TempCertValidator = CertValidator;
            if (FOnCertValidatorPrepared != null) {
                FOnCertValidatorPrepared(this, ref TempCertValidator, Cert);
                if ((object) TempCertValidator != (object) CertValidator) {
                    object Temp = CertValidator;
                    FreeAndNil(ref Temp);
                    CertValidator = TempCertValidator;
                    ReleaseObject = false;
                }
            }
        }
        
        protected void DoCertValidatorFinished(TElX509CertificateValidator CertValidator, TElX509Certificate Cert, TSBCertificateValidity Validity, int Reason) {
            if (FOnCertValidatorFinished != null) {
                FOnCertValidatorFinished(this, CertValidator, Cert, Validity, Reason);
            }
        }

        /// <summary>
        /// Records a CRL the validator used for Certificate. The first FKnownCertValidations entry
        /// listing the certificate gains the CRL, unless it already holds that same object. If no
        /// entry lists the certificate, a new entry with just this certificate and CRL is appended.
        /// </summary>
        protected void HandleCertValidatorAfterCRLUse(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElAbstractCRL CRL) {
            bool Found = false;
            
            for (int i = 0; i <= FKnownCertValidations.Count - 1; i++) {
                if ((FKnownCertValidations[i] as TElCAdESRevocationInfo).Certificates.IndexOf(Certificate) >= 0) {
                    if ((FKnownCertValidations[i] as TElCAdESRevocationInfo).CRLs.IndexOf(CRL) < 0) {
                        (FKnownCertValidations[i] as TElCAdESRevocationInfo).CRLs.Add(CRL);
                    }
                    
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                TElCAdESRevocationInfo Temp = new TElCAdESRevocationInfo();
                Temp.Certificates.Add(Certificate, true);
                Temp.CRLs.Add(CRL);
                FKnownCertValidations.Add(Temp);
            }
        }
        
        /// <summary>
        /// Groups OCSP responses the same way, but detects duplicates with EqualsTo rather than by
        /// object identity.
        /// </summary>
        protected void HandleCertValidatorAfterOCSPResponseUse(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response) {
            bool Found = false;
            
            for (int i = 0; i <= FKnownCertValidations.Count - 1; i++) {
                if ((FKnownCertValidations[i] as TElCAdESRevocationInfo).Certificates.IndexOf(Certificate) >= 0) {
                    bool Found2 = false;
                    
                    for (int j = 0; j <= (FKnownCertValidations[i] as TElCAdESRevocationInfo).OCSPResponseCount - 1; j++) {
                        if ((FKnownCertValidations[i] as TElCAdESRevocationInfo)[j].EqualsTo(Response)) {
                            Found2 = true;
                            break;
                        }
                    }
                    
                    if (!Found2) {
                        (FKnownCertValidations[i] as TElCAdESRevocationInfo).AddOCSPResponse(Response);
                    }
                    
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                TElCAdESRevocationInfo Temp = new TElCAdESRevocationInfo();
                Temp.Certificates.Add(Certificate, true);
                Temp.AddOCSPResponse(Response);
                FKnownCertValidations.Add(Temp);
            }
        }
        
        /// <summary>
        /// Signs FSignature with Cert and the optional Chain after the before-sign event. Throws
        /// 9474 without a signature and 9505 if it is already signed. In remote mode the hash goes
        /// out through RemoteSignCallback to the OnRemoteSign handler, and ExternalHashCalculation
        /// comes from FRemoteSigningParams.
        /// </summary>
        protected void Sign(TElX509Certificate Cert, TElCustomCertStorage Chain) {
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State == TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (FOnBeforeSign != null) {
                FOnBeforeSign(this, FSignature, Cert, Chain);
            }

            if (FRemoteSigningMode) {
                FSignature.SignRemote(Cert, RemoteSignCallback, FRemoteSigningParams.ExternalHashCalculation, this, Chain);
            } else {                
                FSignature.Sign(Cert, Chain);
            }           
        }
        
        /// <summary>
        /// Blocks the calling thread for GracePeriod seconds; for example, 5 gives a 5000 ms sleep.
        /// Used between adding a signature timestamp and collecting revocation data. A negative
        /// GracePeriod yields a negative delay other than -1, which Thread.Sleep rejects.
        /// </summary>
        protected void AllowGracePeriod() {
            if (FGracePeriod != 0) {
                System.Threading.Thread.Sleep(FGracePeriod * 1000);
            }
        }
        
        /// <summary>
        /// ORs all recorded codes into one value. A missing content type (4) plus a missing
        /// baseline signing time (32768) gives 32772; with no errors the result is 0.
        /// </summary>
        protected int GetCompatibilityErrors() {
            int Result = 0;
            
            for (int i = 0; i <= FCompatibilityErrors.Count - 1; i++) {
                Result = Result | (int) FCompatibilityErrors[i];
            }
            
            return Result;
        }
        
        /// <summary>
        /// The signing time the signer put in its attributes, or EmptyDateTime when there is no
        /// signature.
        /// </summary>
        protected DateTime GetClaimedSigningTime() {
            DateTime Result;
            
            if (FSignature != null) {
                Result = FSignature.SigningTime;
            } else {
                Result = EmptyDateTime();
            }
            
            return Result;
        }

        /// <summary>
        /// Earliest signature timestamp time among timestamps that pass Validate. The time
        /// comparison comes first, so timestamps no earlier than the current pick are never
        /// validated. Example: 12:00 valid gives 12:00; 09:00 invalid keeps 12:00; 10:00 valid then
        /// gives 10:00.
        /// </summary>
        protected DateTime GetCertifiedSigningTime() {
            DateTime Result = EmptyDateTime();
            if (FSignature != null) {
                for (int i = 0; i <= FSignature.TimestampCount - 1; i++) {
                    if ((DateTimeEquals(Result, EmptyDateTime()) || (DateTimeCompare(Result, FSignature.get_Timestamps(i).Info.Time) > 0)) && FSignature.get_Timestamps(i).Validate()) {
                        Result = FSignature.get_Timestamps(i).Info.Time;
                    }
                }
            }
            
            return Result;
        }
        
        /// <summary>
        /// Latest time among version 2 and 3 archival timestamps that pass Validate. Version 1
        /// archival timestamps are not considered, and without any match the result stays
        /// EmptyDateTime.
        /// </summary>
        protected DateTime GetLastArchivalTime() {
            DateTime Result = EmptyDateTime();
            if (FSignature != null) {
                for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                    if ((((FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2)
                                || (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive3))
                                && (DateTimeCompare(Result, FSignature.get_ValidationTimestamps(i).Info.Time) < 0))
                            && FSignature.get_ValidationTimestamps(i).Validate()) {
                        Result = FSignature.get_ValidationTimestamps(i).Info.Time;
                    }
                }
            }
            
            return Result;
        }

        /// <summary>
        /// Earliest time among cvtESC and cvtCertsAndCRLs validation timestamps that pass Validate,
        /// or EmptyDateTime when there is none.
        /// </summary>
        protected DateTime GetCertifiedValidationTime() {
            DateTime Result = EmptyDateTime();
            if (FSignature != null) {
                for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                    if ((((FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC)
                                || (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs))
                                && (DateTimeEquals(Result, EmptyDateTime()) || (DateTimeCompare(Result, FSignature.get_ValidationTimestamps(i).Info.Time) > 0)))
                            && FSignature.get_ValidationTimestamps(i).Validate()) {
                        Result = FSignature.get_ValidationTimestamps(i).Info.Time;
                    }
                }
            }
            
            return Result;
        }
        
        /// <summary>
        /// Switches to another signature and drops all per-signature state: the error set, the
        /// cached revocation data, the last result and the known-validations list, whose entries
        /// are freed first. Custom revocation data, trusted certificates and settings are kept.
        /// </summary>
        protected void SetSignature(TElCMSSignature Sig) {

            FSignature = Sig;
            FCMS = Sig.GetSignedCMSMessage();
            FCompatibilityErrors = new TElSet();
            FCachedRevocationInfo.Clear();
            FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
            for (int i = 0; i <= FKnownCertValidations.Count - 1; i++) {
                (FKnownCertValidations[i] as TElCAdESRevocationInfo).Free();
            }
            FKnownCertValidations.Clear();
        }
        
        /// <summary>
        /// Forwards the hash to OnRemoteSign, which returns the signed hash by reference. It always
        /// reports success, and with no handler SignedHash is left as received.
        /// </summary>
        protected bool RemoteSignCallback(object Sender, object Param, byte[] Hash, ref byte[] SignedHash) {
            if (FOnRemoteSign != null) {
                FOnRemoteSign(this, Hash, ref SignedHash);
            }

            return true;
        }
        
        /// <summary>
        /// Binds the processor to Sig and its CMS message, so Sig must not be null. Deep timestamp
        /// and countersignature validation, revocation checks, skipping of validation-timestamped
        /// signatures, invalid-timestamp reporting and version 3 archival timestamps start on. The
        /// reference options, partial info and remote signing start off.
        /// </summary>
        public TElCAdESSignatureProcessor(TElCMSSignature Sig):base(){
            FSignature = Sig;
            FCompatibilityErrors = new TElSet();
            FCMS = Sig.GetSignedCMSMessage();
            FForceSigningCertificateV2 = true;
            FForceCompleteChainValidation = true;
            FValidationMoment = EmptyDateTime();
            FIgnoreChainValidationErrors = false;
            FCustomRevocationInfo = new TElCAdESRevocationInfo();
            FCachedRevocationInfo = new TElCAdESRevocationInfo();
            FDeepTimestampValidation = true;
            FDeepCountersignatureValidation = true;
            FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
            FKnownCertValidations = new ArrayList();
            FTrustedCertificates = null;
            FPerformRevocationCheck = true;
            FOfflineMode = false;
            FAllowPartialValidationInfo = false;
            FSkipValidationTimestampedSignatures = true;
            FGracePeriod = 0;
            FReportInvalidTimestamps = true;
            FAddReferenceToSigningCert = false;
            FAddReferencesToIrrevocableCerts = false;
            FAddReferencesToAllUsedCertsAndRevInfo = false;
            FUseArchivalTimestampV3 = true;
            FCurrATSHashIndexProcessor = null;
            FRemoteSigningParams = new TElRemoteSigningParams();
            FRemoteSigningMode = false;
        }

        /// <summary>
        /// Sets the same defaults without a signature. The Signature property must be assigned
        /// before creating, upgrading or checking; otherwise the guarded methods throw 9474.
        /// </summary>
        public TElCAdESSignatureProcessor():base(){
            FSignature = null;
            FCompatibilityErrors = new TElSet();
            FCMS = null;
            FForceSigningCertificateV2 = true;
            FForceCompleteChainValidation = true;
            FValidationMoment = EmptyDateTime();
            FIgnoreChainValidationErrors = false;
            FCustomRevocationInfo = new TElCAdESRevocationInfo();
            FCachedRevocationInfo = new TElCAdESRevocationInfo();
            FDeepTimestampValidation = true;
            FDeepCountersignatureValidation = true;
            FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
            FKnownCertValidations = new ArrayList();
            FTrustedCertificates = null;
            FPerformRevocationCheck = true;
            FOfflineMode = false;
            FAllowPartialValidationInfo = false;
            FSkipValidationTimestampedSignatures = true;
            FGracePeriod = 0;
            FReportInvalidTimestamps = true;
            FAddReferenceToSigningCert = false;
            FAddReferencesToIrrevocableCerts = false;
            FAddReferencesToAllUsedCertsAndRevInfo = false;
            FUseArchivalTimestampV3 = true;
            FCurrATSHashIndexProcessor = null;
            FRemoteSigningParams = new TElRemoteSigningParams();
            FRemoteSigningMode = false;
        }

        /// <summary>
        /// Frees the objects this processor owns: each known-validation entry and its list, both
        /// revocation-info holders and the remote signing parameters. The signature, the message
        /// and the trusted store are only dropped, so their owners keep them.
        /// </summary>
        public override void Destroy() {
            for (int i = 0; i <= FKnownCertValidations.Count - 1; i++) {
                (FKnownCertValidations[i] as TElCAdESRevocationInfo).Free();
            }
            object Temp = FKnownCertValidations;
            FreeAndNil(ref Temp);
            FKnownCertValidations = (ArrayList) Temp;
            
            Temp = FCachedRevocationInfo;
            FreeAndNil(ref Temp);
            FCachedRevocationInfo = (TElCAdESRevocationInfo) Temp;
            Temp = FCustomRevocationInfo;
            FreeAndNil(ref Temp);
            FCustomRevocationInfo = (TElCAdESRevocationInfo) Temp;
            Temp = FRemoteSigningParams;
            FreeAndNil(ref Temp);
            FRemoteSigningParams = (TElRemoteSigningParams) Temp;
            
            FSignature = null;
            FCompatibilityErrors = new TElSet();
            FCMS = null;
            FTrustedCertificates = null;

            base.Destroy();
        }
        
        /// <summary>
        /// Validates without changing the signature. Exceptions that DefaultExceptionHandler does
        /// not ask to rethrow become asvIncomplete.
        /// </summary>
        public TSBCAdESSignatureValidity Validate() {
            try {
                return PerformCompleteChainValidation(false, false, false, false);
            } catch (System.Exception E) {
                if (DefaultExceptionHandler(E)) {
                    throw;
                }
                return TSBCAdESSignatureValidity.asvIncomplete;
            }
        }
        
        /// <summary>
        /// Validates the signature as seen by one archival timestamp. Non-archival types are
        /// refused with 9508, and a timestamp that does not match its source throws 9490 when
        /// reporting is on. For version 3, the timestamp's hash index restricts which certificates,
        /// CRLs and OCSP responses validation may use. Older versions fall back to Validate.
        /// </summary>
        public TSBCAdESSignatureValidity Validate(TElCMSTimestamp ArchivalTimestamp) {
            TSBCAdESSignatureValidity Result;
            
            if ((ArchivalTimestamp.TimestampType != TSBCMSTimestampType.cvtArchive)
                && (ArchivalTimestamp.TimestampType != TSBCMSTimestampType.cvtArchive2)
                && (ArchivalTimestamp.TimestampType != TSBCMSTimestampType.cvtArchive3)) {
                throw new EElCAdESSignatureProcessorError(9508, 
                    "Only archival timestamps (version 1-3) are accepted by this method");
            }
            
            if (FReportInvalidTimestamps && !ArchivalTimestamp.Validate()) {
                throw new EElCAdESSignatureProcessorError(9490, 
                    "Timestamp does not match the timestamped source");
            }

            if (ArchivalTimestamp.TimestampType == TSBCMSTimestampType.cvtArchive3) {
                // The processor lives only for this call and is freed in the finally block, so
                // FilterValidationInfo stops filtering once this method returns.
                FCurrATSHashIndexProcessor = new TElATSHashIndexProcessor();
                try {
                    if (ArchivalTimestamp.SignatureCount > 0) {
                        // Only the first signer's unsigned attributes are searched, and the first
                        // hash-index attribute found is used.
                        for (int i = 0; i <= ArchivalTimestamp[0].CustomUnsignedAttributes.Count - 1; i++) {
                            if (CompareContent(ArchivalTimestamp[0].CustomUnsignedAttributes[i], SB_OID_ATSHASHINDEX)) {
                                // Uses the attribute's first value. A null value is loaded with
                                // length 0.
                                byte[] Content = ArchivalTimestamp[0].CustomUnsignedAttributes.get_Values(i)[0];
                                try {
                                    FCurrATSHashIndexProcessor.Load(Content, 0, Content != null ? Content.Length : 0);
                                } catch (System.Exception E) {
                                    if (DefaultExceptionHandler(E)) {
                                        throw;
                                    }
                                    // A hash index that cannot be loaded is recorded as code
                                    // 16384, and validation continues. The error set is not reset
                                    // here, so this code joins whatever the last check left.
                                    FCompatibilityErrors.Add(16384);
                                }
                                
                                // An index built with a hash algorithm different from the
                                // timestamp's is discarded by clearing it.
                                if (FCurrATSHashIndexProcessor.HashAlgorithm != ArchivalTimestamp.Info.HashAlgorithm) {
                                    FCurrATSHashIndexProcessor.Clear();
                                }
                                
                                break;
                            }
                        }
                    }
                    
                    try {
                        Result = PerformCompleteChainValidation(false, false, false, false);
                    } catch (System.Exception E) {
                        if (DefaultExceptionHandler(E)) {
                            throw;
                        }
                        Result = TSBCAdESSignatureValidity.asvIncomplete;
                    }
                } finally {
                    object Temp = FCurrATSHashIndexProcessor;
                    FreeAndNil(ref Temp);
                    FCurrATSHashIndexProcessor = (TElATSHashIndexProcessor) Temp;
                }
            } else {
                // Version 1 and 2 archival timestamps are validated without any filtering.
                Result = Validate();
            }
            
            return Result;
        }
        
        public void UpdateValidationInformation(bool UpdateRefs, bool UpdateValues) {
            UpdateValidationInformation(UpdateRefs, UpdateValues, false);
        }
        
        /// <summary>
        /// Refreshes the references and values of an existing signature. Any update is refused with
        /// 9506 once the signature is X, timestamped XL or A. A non-valid result throws 9491 unless
        /// errors are ignored. The Is* calls in the guard overwrite the error set as a side effect.
        /// </summary>
        public void UpdateValidationInformation(bool UpdateRefs, bool UpdateValues, bool BaselineProfileMode) {
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            // The level checks run only when an update is requested, and evaluation stops at the
            // first one that holds.
            if (((UpdateRefs || UpdateValues) 
                        && (IsX() || IsTimestampedXL() || IsA()))) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(UpdateRefs, UpdateValues, BaselineProfileMode, false);
            
            if ((Res != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors)
                throw new EElCAdESSignatureProcessorError(9491, 
                    "Collected validation information is not complete");
        }
        
        ////***BES***
        public void CreateBES(TElX509Certificate Cert) {
            // The shorter overloads pass a null chain and an empty content type to the full form.
            CreateBES(Cert, null, EmptyArray());
        }
        
        public void CreateBES(TElX509Certificate Cert, TElCustomCertStorage Chain) {
            CreateBES(Cert, Chain, EmptyArray());
        }
        
        /// <summary>
        /// Builds the basic form. Only an unsigned signature is accepted (9505 otherwise); then the
        /// default attributes are prepared and the signature is produced.
        /// </summary>
        public void CreateBES(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType) {
            if (FSignature.State != TSBCMSSignatureState.cssUnsigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            PrepareDefaultAttributes(ContentType);
            Sign(Cert, Chain);
        }
        
        
        ////***EPES***
        public void CreateEPES(TElX509Certificate Cert, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash) {
            CreateEPES(Cert, EmptyArray(), PolicyID, PolicyHashAlg, PolicyHash);
        }
        
        public void CreateEPES(TElX509Certificate Cert, byte[] ContentType, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash) {
            CreateEPES(Cert, null, ContentType, PolicyID, PolicyHashAlg, PolicyHash, "", "", new int[0], "");
        }
        
        /// <summary>
        /// Builds the policy-based form: default attributes plus a signed signature-policy
        /// attribute, then signing. Qualifiers are added only for non-empty inputs. A URI gives one
        /// URI qualifier, and any text, organization or notice number gives one user notice
        /// qualifier. For example, an empty URI with UNNumbers {1, 2} gives a single user notice
        /// with two notice numbers.
        /// </summary>
        public void CreateEPES(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash, string URI, string UNOrganization, int[] UNNumbers, string ExplicitText) {
            if (FSignature.State != TSBCMSSignatureState.cssUnsigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            PrepareDefaultAttributes(ContentType);
            
            FSignature.SignaturePolicy.Included = true;
            FSignature.SignaturePolicy.Signed = true;
            FSignature.SignaturePolicy.PolicyIdentifier = CloneArray(PolicyID);
            // The value 32767 is replaced with SHA-1 before it is stored as the policy hash
            // algorithm.
            if (PolicyHashAlg == 32767) {
                PolicyHashAlg = SB_ALGORITHM_DGST_SHA1;
            }
            FSignature.SignaturePolicy.PolicyHash.HashAlgorithm = PolicyHashAlg;
            FSignature.SignaturePolicy.PolicyHash.HashValue = CloneArray(PolicyHash);
            if ((URI != null && URI.Length > 0) 
                        || (UNOrganization != null && UNOrganization.Length > 0) 
                        || (UNNumbers != null && UNNumbers.Length > 0) 
                            || (ExplicitText != null && ExplicitText.Length > 0)) {
                if (URI != null && URI.Length > 0) {
                    int Ind = FSignature.SignaturePolicy.AddQualifier();
                    FSignature.SignaturePolicy[Ind].QualifierType = TSBSigPolicyQualifierType.spqtURI;
                    FSignature.SignaturePolicy[Ind].URI = URI;
                }
                
                if ((ExplicitText != null && ExplicitText.Length > 0) 
                            || (UNOrganization != null && UNOrganization.Length > 0) 
                                || (UNNumbers != null && UNNumbers.Length > 0)) {
                    int Ind = FSignature.SignaturePolicy.AddQualifier();
                    FSignature.SignaturePolicy[Ind].QualifierType = TSBSigPolicyQualifierType.spqtUserNotice;
                    // ExplicitText and Organization are copied even when empty or null, as long as
                    // some user-notice input is present.
                    FSignature.SignaturePolicy[Ind].ExplicitText = ExplicitText;
                    FSignature.SignaturePolicy[Ind].Organization = UNOrganization;
                    int NumberCount = UNNumbers != null ? UNNumbers.Length : 0;
                    for (int i = 0; i <= NumberCount - 1; i++) {
                        int Ind2 = FSignature.SignaturePolicy[Ind].AddNoticeNumber();
                        FSignature.SignaturePolicy[Ind][Ind2] = UNNumbers[i];
                    }
                }
            }
            
            Sign(Cert, Chain);
        }
        
        ////***T***
        public void CreateT(TElX509Certificate Cert, TElCustomTSPClient TSPClient) {
            // Uses a null chain and an empty content type.
            CreateT(Cert, null, EmptyArray(), TSPClient);
        }
        
        /// <summary>
        /// Adds a signature timestamp after signing, so the timestamp is requested only once Sign
        /// has produced the signature. OnBeforeAddTimestamp is raised first.
        /// </summary>
        public void CreateT(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient) {
            if (FSignature.State != TSBCMSSignatureState.cssUnsigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            PrepareDefaultAttributes(ContentType);
            Sign(Cert, Chain);
            if (FOnBeforeAddTimestamp != null) {
                FOnBeforeAddTimestamp(this, FSignature, TSPClient);
            }
            FSignature.AddTimestamp(TSPClient);
        }
        
        ////***C***
        public void CreateC(TElX509Certificate Cert, TElCustomTSPClient TSPClient) {
            // References only, no embedded values.
            CreateC(Cert, null, EmptyArray(), TSPClient, false);
        }
        
        /// <summary>
        /// Builds the signature-timestamped form plus validation data. After the grace period it
        /// validates the chain, always writing references and also writing values when
        /// InsertCertAndRevValues is set. A non-valid result throws 9491 unless errors are ignored,
        /// and the signed, timestamped signature stays in place.
        /// </summary>
        public void CreateC(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, bool InsertCertAndRevValues) {
            CreateT(Cert, Chain, ContentType, TSPClient);
            // The sleep sits between the signature timestamp and revocation collection, so the
            // collected data are gathered at least GracePeriod seconds after timestamping.
            AllowGracePeriod();
            TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, InsertCertAndRevValues, false, false);
            if ((Res != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors)
                throw new EElCAdESSignatureProcessorError(9491, 
                    "Collected validation information is not complete");
        }
        
        ////***X TYPE1 and TYPE2***
        public void CreateXType1(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXType1(Cert, null, EmptyArray(), TSPClient, ValidationTSPClient);
        }
        
        /// <summary>
        /// Builds the reference-only C form, then adds a cvtESC validation timestamp.
        /// </summary>
        public void CreateXType1(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateC(Cert, Chain, ContentType, TSPClient, false);
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtESC, ValidationTSPClient);
            }
            
            FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtESC);
        }
        
        public void CreateXType2(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXType2(Cert, null, EmptyArray(), TSPClient, ValidationTSPClient);
        }

        /// <summary>
        /// Same as CreateXType1, but with a cvtCertsAndCRLs validation timestamp.
        /// </summary>
        public void CreateXType2(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateC(Cert, Chain, ContentType, TSPClient, false);
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtCertsAndCRLs, ValidationTSPClient);
            }
            FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtCertsAndCRLs);
        }
        
        /// <summary>
        /// CreateX is the type 1 variant.
        /// </summary>
        public void CreateX(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXType1(Cert, TSPClient, ValidationTSPClient);
        }

        public void CreateX(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXType1(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
        }
        
        ////***X-Long TYPE1 and TYPE2***
        public void CreateXLType1(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXLType1(Cert, null, EmptyArray(), TSPClient, ValidationTSPClient);
        }

        /// <summary>
        /// Like CreateXType1, but the C step also embeds certificate and revocation values before
        /// the cvtESC timestamp.
        /// </summary>
        public void CreateXLType1(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateC(Cert, Chain, ContentType, TSPClient, true);
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtESC, ValidationTSPClient);
            }
            FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtESC);
        }
        
        public void CreateXLType2(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXLType2(Cert, null, EmptyArray(), TSPClient, ValidationTSPClient);
        }

        /// <summary>
        /// XL form with a cvtCertsAndCRLs validation timestamp.
        /// </summary>
        public void CreateXLType2(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateC(Cert, Chain, ContentType, TSPClient, true);
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtCertsAndCRLs, ValidationTSPClient);
            }
            FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtCertsAndCRLs);
        }
        
        /// <summary>
        /// CreateXL is the type 1 variant.
        /// </summary>
        public void CreateXL(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXLType1(Cert, TSPClient, ValidationTSPClient);
        }
        
        public void CreateXL(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXLType1(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
        }

        public void CreateXLBase(TElX509Certificate Cert, TElCustomTSPClient TSPClient) {
            CreateC(Cert, null, EmptyArray(), TSPClient, true);
        }
        
        /// <summary>
        /// Embeds references and values without adding any validation timestamp.
        /// </summary>
        public void CreateXLBase(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient) {
            CreateC(Cert, Chain, ContentType, TSPClient, true);
        }
        
        ////***Baseline***
        public void CreateBaselineB(TElX509Certificate Cert) {
            // The baseline B and T creators delegate unchanged to the BES and T creators.
            CreateBES(Cert);
        }

        public void CreateBaselineB(TElX509Certificate Cert, TElCustomCertStorage Chain) {
            CreateBES(Cert, Chain);
        }
        
        public void CreateBaselineB(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType) {
            CreateBES(Cert, Chain, ContentType);
        }
        
        public void CreateBaselineT(TElX509Certificate Cert, TElCustomTSPClient TSPClient) {
            CreateT(Cert, TSPClient);
        }
        
        public void CreateBaselineT(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient) {
            CreateT(Cert, Chain, ContentType, TSPClient);
        }

        public void CreateBaselineLT(TElX509Certificate Cert, TElCustomTSPClient TSPClient) {
            CreateBaselineLT(Cert, null, EmptyArray(), TSPClient);
        }
        
        /// <summary>
        /// Baseline long-term form: signature timestamp, grace period, then validation in baseline
        /// mode, which writes no references and appends values to the CMS message's lists.
        /// </summary>
        public void CreateBaselineLT(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient) {
            CreateBaselineT(Cert, Chain, ContentType, TSPClient);
            AllowGracePeriod();
            TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, true, true, false);
            if ((Res != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors)
                throw new EElCAdESSignatureProcessorError(9491, 
                    "Collected validation information is not complete");
        }
        
        public void CreateBaselineLTA(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient) {
            CreateBaselineLTA(Cert, null, TSPClient, ArchivalTSPClient);
        }
        
        /// <summary>
        /// Long-term form plus a version 3 archival timestamp, added only after the values are in
        /// place. ContentType is always empty here.
        /// </summary>
        public void CreateBaselineLTA(TElX509Certificate Cert, TElCustomCertStorage Chain, TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient) {
            CreateBaselineT(Cert, Chain, EmptyArray(), TSPClient);
            AllowGracePeriod();
            TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, true, true, false);
            if ((Res != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors)
                throw new EElCAdESSignatureProcessorError(9491, 
                    "Collected validation information is not complete");
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtArchive3, ArchivalTSPClient);
            }
            FSignature.AddValidationTimestamp(ArchivalTSPClient, TSBCMSTimestampType.cvtArchive3);
        }
        
        ////***Extended***
        public void CreateExtendedBES(TElX509Certificate Cert) {
            // The Extended* creators delegate unchanged to the corresponding level methods.
            CreateBES(Cert);
        }

        public void CreateExtendedBES(TElX509Certificate Cert, TElCustomCertStorage Chain) {
            CreateBES(Cert, Chain);
        }
        
        public void CreateExtendedBES(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType) {
            CreateBES(Cert, Chain, ContentType);
        }
        
        public void CreateExtendedEPES(TElX509Certificate Cert, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash) {
            CreateEPES(Cert, PolicyID, PolicyHashAlg, PolicyHash);
        }
        
        public void CreateExtendedEPES(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, byte[] PolicyID, int PolicyHashAlg, byte[] PolicyHash, string URI, string UNOrganization, int[] UNNumbers, string ExplicitText) {
            CreateEPES(Cert, Chain, ContentType, PolicyID, PolicyHashAlg, PolicyHash, URI, UNOrganization, UNNumbers, ExplicitText);
        }
        
        public void CreateExtendedT(TElX509Certificate Cert, TElCustomTSPClient TSPClient) {
            CreateT(Cert, TSPClient);
        }
        
        public void CreateExtendedT(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient) {
            CreateT(Cert, Chain, ContentType, TSPClient);
        }

        public void CreateExtendedC(TElX509Certificate Cert, TElCustomTSPClient TSPClient) {
            CreateC(Cert, TSPClient);
        }
        
        public void CreateExtendedC(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, bool InsertCertAndRevValues) {
            CreateC(Cert, Chain, ContentType, TSPClient, InsertCertAndRevValues);
        }

        public void CreateExtendedXType1(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXType1(Cert, TSPClient, ValidationTSPClient);
        }
        
        public void CreateExtendedXType1(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXType1(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
        }
        
        public void CreateExtendedXType2(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXType2(Cert, TSPClient, ValidationTSPClient);
        }
        
        public void CreateExtendedXType2(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXType2(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
        }
        
        public void CreateExtendedX(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateX(Cert, TSPClient, ValidationTSPClient);
        }

        public void CreateExtendedX(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateX(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
        }

        public void CreateExtendedXLType1(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXLType1(Cert, TSPClient, ValidationTSPClient);
        }
        
        public void CreateExtendedXLType1(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXLType1(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
        }
        
        public void CreateExtendedXLType2(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXLType2(Cert, TSPClient, ValidationTSPClient);
        }

        public void CreateExtendedXLType2(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXLType2(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
        }
        
        public void CreateExtendedXL(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXL(Cert, TSPClient, ValidationTSPClient);
        }
        
        public void CreateExtendedXL(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            CreateXL(Cert, Chain, ContentType, TSPClient, ValidationTSPClient);
        }
        
        public void CreateExtendedXLBase(TElX509Certificate Cert, TElCustomTSPClient TSPClient) {
            CreateXLBase(Cert, TSPClient);
        }

        public void CreateExtendedXLBase(TElX509Certificate Cert, TElCustomCertStorage Chain, byte[] ContentType, TElCustomTSPClient TSPClient) {
            CreateXLBase(Cert, Chain, ContentType, TSPClient);
        }

        public void CreateExtendedA(TElX509Certificate Cert, TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient) {
            CreateExtendedA(Cert, null, TSPClient, ArchivalTSPClient);
        }
        
        /// <summary>
        /// Same sequence as CreateBaselineLTA, including baseline-mode validation that writes
        /// values into the CMS message rather than into signature attributes.
        /// </summary>
        public void CreateExtendedA(TElX509Certificate Cert, TElCustomCertStorage Chain, TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient) {
            CreateExtendedT(Cert, Chain, EmptyArray(), TSPClient);
            AllowGracePeriod();
            TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, true, true, false);
            if ((Res != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors)
                throw new EElCAdESSignatureProcessorError(9491, 
                    "Collected validation information is not complete");
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtArchive3, ArchivalTSPClient);
            }
            FSignature.AddValidationTimestamp(ArchivalTSPClient, TSBCMSTimestampType.cvtArchive3);
        }
        
        //// Upgrade checks
        public bool CanUpgradeToT() {
            // True only when the signature is none of T, C, X, timestamped XL or A. Every Is* call
            // resets and refills the error set, so CompatibilityErrors afterwards reflects the
            // last check run.
            return !IsT() && !IsC() && !IsX() && !IsTimestampedXL() && !IsA();
        }
        
        public bool CanUpgradeToC() {
            // C and X upgrades are blocked once an X, timestamped XL or archival layer exists.
            return !IsX() && !IsTimestampedXL() && !IsA();
        }
        
        public bool CanUpgradeToX() {
            return !IsX() && !IsTimestampedXL() && !IsA();
        }

        public bool CanUpgradeToXType1() {
            return CanUpgradeToX();
        }
        
        public bool CanUpgradeToXType2() {
            return CanUpgradeToX();
        }
        
        public bool CanUpgradeToXL() {
            // XL has the same blockers as C and X.
            return !IsX() && !IsTimestampedXL() && !IsA();
        }
        
        public bool CanUpgradeToXLType1() {
            return CanUpgradeToXL();
        }
        
        public bool CanUpgradeToXLType2() {
            return CanUpgradeToXL();
        }
        
        public bool CanUpgradeToA() {
            // True when the signature is XL or A, or is not X, or version 3 archival timestamps
            // are enabled. It is false only for an X signature that lacks XL values, is not
            // already archived, and has version 2 selected.
            return ((IsXL() || IsA()) 
                        || !IsX() || FUseArchivalTimestampV3);
        }
        
        ////***Baseline***
        public bool CanUpgradeToBaselineLTA() {
            // No precondition is checked for the baseline archival upgrade.
            return true;
        }
        
        ////***Extended***
        public bool CanUpgradeToExtendedT() {
            // The extended checks mirror the plain ones through the Is* aliases.
            return !IsExtendedT() && !IsExtendedC() && !IsExtendedX() 
                        && !IsTimestampedExtendedXL() && !IsExtendedA();
        }
        
        public bool CanUpgradeToExtendedC() {
            return !IsExtendedX() && !IsTimestampedExtendedXL() 
                        && !IsExtendedA();
        }
        
        public bool CanUpgradeToExtendedX() {
            return !IsExtendedX() && !IsTimestampedExtendedXL() 
                        && !IsExtendedA();
        }
        
        public bool CanUpgradeToExtendedXType1() {
            return CanUpgradeToExtendedX();
        }

        public bool CanUpgradeToExtendedXType2() {
            return CanUpgradeToExtendedX();
        }
        
        public bool CanUpgradeToExtendedXL() {
            return !IsExtendedX() && !IsTimestampedExtendedXL() 
                        && !IsExtendedA();
        }
        
        public bool CanUpgradeToExtendedXLType1() {
            return CanUpgradeToExtendedXL();
        }

        public bool CanUpgradeToExtendedXLType2() {
            return CanUpgradeToExtendedXL();
        }
        
        public bool CanUpgradeToExtendedA() {
            return ((IsExtendedXL() || IsExtendedA()) 
                        || !IsExtendedX() || FUseArchivalTimestampV3);
        }
        
        ////***T***
        public void UpgradeToT(TElCustomTSPClient TSPClient) {
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (!CanUpgradeToT()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (IsT()) {
                throw new EElCAdESSignatureProcessorError(9507, 
                    "Cannot upgrade CAdES-T signature to CAdES-T subtype");
            }
            
            if (FOnBeforeAddTimestamp != null) {
                FOnBeforeAddTimestamp(this, FSignature, TSPClient);
            }
            FSignature.AddTimestamp(TSPClient);
        }
        
        ////***C***
        public void UpgradeToC() {
            // Writes references only.
            UpgradeToC(false);
        }
        
        /// <summary>
        /// Writes references into a signed T signature, and values too when asked. A missing
        /// signature timestamp throws 9492, and incomplete data throws 9491 unless errors are
        /// ignored.
        /// </summary>
        public void UpgradeToC(bool InsertCertAndRevValues) {
            if (!CanUpgradeToC()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (!IsT()) {
                throw new EElCAdESSignatureProcessorError(9492, 
                    "CAdES-C signature MUST contain a signature timestamp attribute");
            }
            
            TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, InsertCertAndRevValues, false, false);
            if ((Res != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors)
                throw new EElCAdESSignatureProcessorError(9491, 
                    "Collected validation information is not complete");
        }
        
        /// <summary>
        /// Adds the signature timestamp first when it is absent and sleeps for the grace period
        /// afterwards, then writes references only.
        /// </summary>
        public void UpgradeToC(TElCustomTSPClient TSPClient) {
            if (!CanUpgradeToC()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (!IsT()) {
                UpgradeToT(TSPClient);
                AllowGracePeriod();
            }
            
            UpgradeToC(false);
        }
        
        /// <summary>
        /// As the overload above, but InsertCertAndRevValues decides whether values are embedded as
        /// well.
        /// </summary>
        public void UpgradeToC(TElCustomTSPClient TSPClient, bool InsertCertAndRevValues) {
            if (!CanUpgradeToC()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (!IsT()) {
                UpgradeToT(TSPClient);
                AllowGracePeriod();
            }
            
            UpgradeToC(InsertCertAndRevValues);
        }
        
        ////***X TYPE1 and TYPE2***
        public void UpgradeToX(TElCustomTSPClient ValidationTSPClient) {
            // UpgradeToX is the type 1 variant.
            UpgradeToXType1(ValidationTSPClient);
        }
        
        public void UpgradeToX(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            UpgradeToXType1(TSPClient, ValidationTSPClient);
        }
        
        /// <summary>
        /// Adds a cvtESC validation timestamp, first writing references when the signature is not
        /// yet C. That step needs an existing signature timestamp; otherwise UpgradeToC throws
        /// 9492.
        /// </summary>
        public void UpgradeToXType1(TElCustomTSPClient ValidationTSPClient) {
            if (!CanUpgradeToX()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (!IsC()) {
                UpgradeToC(false);
            }
            
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtESC, ValidationTSPClient);
            }
            FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtESC);
        }
        
        /// <summary>
        /// Runs the full chain from a signed signature. UpgradeToT runs unconditionally, so a
        /// signature that already has a signature timestamp fails with 9506. After the grace period
        /// it writes references, and the inner UpgradeToXType1 then finds C done and only adds the
        /// timestamp.
        /// </summary>
        public void UpgradeToXType1(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            if (!CanUpgradeToX()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            UpgradeToT(TSPClient);
            AllowGracePeriod();
            UpgradeToC(false);
            UpgradeToXType1(ValidationTSPClient);
        }

        /// <summary>
        /// cvtCertsAndCRLs variant of UpgradeToXType1.
        /// </summary>
        public void UpgradeToXType2(TElCustomTSPClient ValidationTSPClient) {
            if (!CanUpgradeToX()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (!IsC()) {
                UpgradeToC(false);
            }
            
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtCertsAndCRLs, ValidationTSPClient);
            }
            FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtCertsAndCRLs);
        }

        /// <summary>
        /// cvtCertsAndCRLs variant of the full chain; it fails with 9506 in UpgradeToT when a
        /// signature timestamp already exists.
        /// </summary>
        public void UpgradeToXType2(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            if (!CanUpgradeToX()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            UpgradeToT(TSPClient);
            AllowGracePeriod();
            UpgradeToC(false);
            UpgradeToXType2(ValidationTSPClient);
        }
        
        ////***X-Long TYPE1 and TYPE2***
        public void UpgradeToXL(TElCustomTSPClient ValidationTSPClient) {
            // UpgradeToXL is the type 1 variant.
            UpgradeToXLType1(ValidationTSPClient);
        }
        
        public void UpgradeToXL(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            UpgradeToXLType1(TSPClient, ValidationTSPClient);
        }

        /// <summary>
        /// Makes sure references and values are embedded, without adding a validation timestamp. A
        /// signature that is already C with certificate values and revocation values is left
        /// untouched.
        /// </summary>
        public void UpgradeToXLBase() {
            if (!CanUpgradeToXL()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (!(IsC() 
                        && (FSignature.CertificateValues.Count > 0) 
                            && FSignature.RevocationValues.Included)) {
                UpgradeToC(true);
            }
        }
        
        /// <summary>
        /// Same, but UpgradeToC adds a signature timestamp first if it is missing.
        /// </summary>
        public void UpgradeToXLBase(TElCustomTSPClient TSPClient) {
            if (!CanUpgradeToXL()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (!(IsC() 
                        && (FSignature.CertificateValues.Count > 0) 
                            && FSignature.RevocationValues.Included)) {
                UpgradeToC(TSPClient, true);
            }
        }
        
        /// <summary>
        /// Embeds references and values unless already present, then adds a cvtESC validation
        /// timestamp.
        /// </summary>
        public void UpgradeToXLType1(TElCustomTSPClient ValidationTSPClient) {
            if (!CanUpgradeToXL()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (!(IsC() 
                        && (FSignature.CertificateValues.Count > 0) 
                            && FSignature.RevocationValues.Included)) {
                UpgradeToC(true);
            }
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtESC, ValidationTSPClient);
            }
            FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtESC);
        }
        
        /// <summary>
        /// Runs T, the grace period and C with values explicitly, so the inner call finds them
        /// present and only adds the timestamp. A signature that already has a signature timestamp
        /// fails in UpgradeToT.
        /// </summary>
        public void UpgradeToXLType1(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            if (!CanUpgradeToXL()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }

            UpgradeToT(TSPClient);
            AllowGracePeriod();
            UpgradeToC(true);
            UpgradeToXLType1(ValidationTSPClient);
        }
        
        /// <summary>
        /// cvtCertsAndCRLs variant of UpgradeToXLType1.
        /// </summary>
        public void UpgradeToXLType2(TElCustomTSPClient ValidationTSPClient) {
            if (!CanUpgradeToXL()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (!(IsC() 
                        && (FSignature.CertificateValues.Count > 0) 
                            && FSignature.RevocationValues.Included)) {
                UpgradeToC(true);
            }
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtCertsAndCRLs, ValidationTSPClient);
            }
            FSignature.AddValidationTimestamp(ValidationTSPClient, TSBCMSTimestampType.cvtCertsAndCRLs);
        }
        
        /// <summary>
        /// cvtCertsAndCRLs variant of the full XL chain.
        /// </summary>
        public void UpgradeToXLType2(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient) {
            if (!CanUpgradeToXL()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            UpgradeToT(TSPClient);
            AllowGracePeriod();
            UpgradeToC(true);
            UpgradeToXLType2(ValidationTSPClient);
        }
        
        ////***A***
        public void UpgradeToA(TElCustomTSPClient ArchivalTSPClient) {
            if (!CanUpgradeToA()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (!IsTimestampedXL()) {
                TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, true, false, false);
                if ((Res != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors)
                    throw new EElCAdESSignatureProcessorError(9491, 
                        "Collected validation information is not complete");
            }
            TSBCMSTimestampType Type;
            
            if (FUseArchivalTimestampV3) {
                Type = TSBCMSTimestampType.cvtArchive3;
            } else {
                Type = TSBCMSTimestampType.cvtArchive2;
            }
            
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, Type, ArchivalTSPClient);
            }
            FSignature.AddValidationTimestamp(ArchivalTSPClient, Type);
        }

        /// <summary>
        /// Goes through XL with a cvtESC validation timestamp before archiving.
        /// </summary>
        public void UpgradeToA(TElCustomTSPClient ValidationTSPClient, TElCustomTSPClient ArchivalTSPClient) {
            if (!CanUpgradeToA()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            UpgradeToXL(ValidationTSPClient);
            UpgradeToA(ArchivalTSPClient);
        }
        
        /// <summary>
        /// Adds a new signature timestamp, then the XL layer, then the archival timestamp.
        /// </summary>
        public void UpgradeToA(TElCustomTSPClient TSPClient, TElCustomTSPClient ValidationTSPClient, TElCustomTSPClient ArchivalTSPClient) {
            if (!CanUpgradeToA()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            UpgradeToXL(TSPClient, ValidationTSPClient);
            UpgradeToA(ArchivalTSPClient);
        }
        
        ////***Baseline***
        public void UpgradeToBaselineLTA(TElCustomTSPClient ArchivalTSPClient) {
            // Passes a null signature-timestamp client, so no extra signature timestamp is added.
            UpgradeToBaselineLTA(null, ArchivalTSPClient);
        }
        
        /// <summary>
        /// Baseline archival upgrade: an optional new signature timestamp, then baseline-mode value
        /// collection unless a deep IsBaselineLT check already passes, then a version 3 archival
        /// timestamp. The deep check itself runs an offline validation at GetXLValidationMoment and
        /// rewrites the error set.
        /// </summary>
        public void UpgradeToBaselineLTA(TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient) {
            if (!CanUpgradeToBaselineLTA()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }

            if (FSignature == null)
                throw new EElCAdESSignatureProcessorError(9474,
                    "No signature object found");

            if (FSignature.State != TSBCMSSignatureState.cssSigned)
                throw new EElCAdESSignatureProcessorError(9505,
                    "Bad signature state");
            
            // A null TSPClient skips the extra signature timestamp.
            if (TSPClient != null) {
                if (FOnBeforeAddTimestamp != null) {
                    FOnBeforeAddTimestamp(this, FSignature, TSPClient);
                }
                FSignature.AddTimestamp(TSPClient);
            }
            
            if (!IsBaselineLT(true)) {
                TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, true, true, false);
                if ((Res != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors)
                    throw new EElCAdESSignatureProcessorError(9491, 
                        "Collected validation information is not complete");
            }

            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtArchive3, ArchivalTSPClient);
            }
            FSignature.AddValidationTimestamp(ArchivalTSPClient, TSBCMSTimestampType.cvtArchive3);
        }
        
        ////***Extended***
        public void UpgradeToExtendedA(TElCustomTSPClient ArchivalTSPClient) {
            // Passes a null signature-timestamp client.
            UpgradeToExtendedA(null, ArchivalTSPClient);
        }
        
        /// <summary>
        /// Extended archival upgrade. The skip test uses a deep timestamped-XL check, but missing
        /// data are still collected in baseline mode, into the CMS message.
        /// </summary>
        public void UpgradeToExtendedA(TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient) {
            if (!CanUpgradeToExtendedA()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            if (TSPClient != null) {
                if (FOnBeforeAddTimestamp != null) {
                    FOnBeforeAddTimestamp(this, FSignature, TSPClient);
                }
                FSignature.AddTimestamp(TSPClient);
            }
            
            if (!IsTimestampedExtendedXL(true)) {
                TSBCAdESSignatureValidity Res = PerformCompleteChainValidation(true, true, true, false);
                if ((Res != TSBCAdESSignatureValidity.asvValid) && !FIgnoreChainValidationErrors)
                    throw new EElCAdESSignatureProcessorError(9491, 
                        "Collected validation information is not complete");
            }
            if (FOnBeforeAddValidationTimestamp != null) {
                FOnBeforeAddValidationTimestamp(this, FSignature, TSBCMSTimestampType.cvtArchive3, ArchivalTSPClient);
            }
            FSignature.AddValidationTimestamp(ArchivalTSPClient, TSBCMSTimestampType.cvtArchive3);
        }

        /// <summary>
        /// Repeats the guards and delegates to UpgradeToA with one archival client, so references
        /// and values are collected only if the signature is not yet timestamped XL.
        /// </summary>
        public void Archive(TElCustomTSPClient ArchivalTSPClient) {
            if (!CanUpgradeToA()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            UpgradeToA(ArchivalTSPClient);
        }
        
        /// <summary>
        /// Repeats the guards and delegates to the baseline archival upgrade without a new
        /// signature timestamp.
        /// </summary>
        public void ArchiveBaseline(TElCustomTSPClient ArchivalTSPClient) {
            if (!CanUpgradeToBaselineLTA()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            UpgradeToBaselineLTA(ArchivalTSPClient);
        }
        
        /// <summary>
        /// Repeats the guards and delegates to the extended archival upgrade without a new
        /// signature timestamp.
        /// </summary>
        public void ArchiveExtended(TElCustomTSPClient ArchivalTSPClient) {
            if (!CanUpgradeToExtendedA()) {
                throw new EElCAdESSignatureProcessorError(9506, 
                    "Signature cannot be upgraded to the specified level");
            }
            
            if (FSignature == null) {
                throw new EElCAdESSignatureProcessorError(9474, 
                    "No signature object found");
            }
            
            if (FSignature.State != TSBCMSSignatureState.cssSigned) {
                throw new EElCAdESSignatureProcessorError(9505, 
                    "Bad signature state");
            }
            
            UpgradeToExtendedA(ArchivalTSPClient);
        }
        
        
        //// Check methods
        public bool IsBES() {
            // Checks only the default attributes, without the baseline rules.
            PrepareValidation();
            return CheckDefaultAttributes(false);
        }
        
        /// <summary>
        /// Default attributes plus a signature-policy attribute that is both present and signed;
        /// otherwise code 16.
        /// </summary>
        public bool IsEPES() {
            PrepareValidation();
            
            bool Result = CheckDefaultAttributes(false);
            
            if (!FSignature.SignaturePolicy.Included || !FSignature.SignaturePolicy.Signed) {
                FCompatibilityErrors.Add(16);
                Result = false;
            }
            
            return Result;
        }
        
        /// <summary>
        /// Default attributes plus at least one cvtGeneric entry among the signature timestamps;
        /// otherwise code 32.
        /// </summary>
        public bool IsT() {
            PrepareValidation();
            
            bool Result = CheckDefaultAttributes(false);
            
            bool Found = false;
            for (int i = 0; i <= FSignature.TimestampCount - 1; i++) {
                if (FSignature.get_Timestamps(i).TimestampType == TSBCMSTimestampType.cvtGeneric) {
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                FCompatibilityErrors.Add(32);
                Result = false;
            }
            
            return Result;
        }

        public bool IsC() {
            return IsC(false);
        }

        /// <summary>
        /// T plus both reference attributes (codes 64 and 128). DeepCheck is tried only when the
        /// shallow check passes. It validates offline at GetXLValidationMoment and adds 8192 when
        /// the embedded data are not enough.
        /// </summary>
        public bool IsC(bool DeepCheck) {
            bool Result = IsT();
            
            if (!FSignature.CertificateRefs.Included) {
                FCompatibilityErrors.Add(64);
                Result = false;
            }
            
            if (!FSignature.RevocationRefs.Included) {
                FCompatibilityErrors.Add(128);
                Result = false;
            }
            
            if (Result && DeepCheck) {
                DateTime LoadedValidationMoment = GetXLValidationMoment();
                Result = CheckCompletenessOfValidationInfo(true, false, false, false, false, LoadedValidationMoment);
                if (!Result) {
                    FCompatibilityErrors.Add(8192);
                }
            }
            
            return Result;
        }
        
        public bool IsX() {
            return IsX(false);
        }

        /// <summary>
        /// C plus a cvtESC or cvtCertsAndCRLs validation timestamp, else code 1024. DeepCheck is
        /// passed through to IsC.
        /// </summary>
        public bool IsX(bool DeepCheck) {
            bool Result = IsC(DeepCheck);
            
            bool Found = false;
            for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                if ((FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC) 
                        || (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)) {
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                Result = false;
                FCompatibilityErrors.Add(1024);
            }
            
            return Result;
        }
        
        public bool IsXType1() {
            return IsXType1(false);
        }

        /// <summary>
        /// Type 1 needs a cvtESC validation timestamp specifically.
        /// </summary>
        public bool IsXType1(bool DeepCheck) {
            bool Result = IsC(DeepCheck);
            
            bool Found = false;
            for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC) {
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                Result = false;
                FCompatibilityErrors.Add(1024);
            }
            
            return Result;
        }
        
        public bool IsXType2() {
            return IsXType2(false);
        }

        /// <summary>
        /// Type 2 needs a cvtCertsAndCRLs validation timestamp specifically.
        /// </summary>
        public bool IsXType2(bool DeepCheck) {
            bool Result = IsC(DeepCheck);
            
            bool Found = false;
            for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs) {
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                Result = false;
                FCompatibilityErrors.Add(1024);
            }
            
            return Result;
        }

        public bool IsXL() {
            return IsXL(false);
        }

        /// <summary>
        /// Starts from IsT rather than IsC and adds checks for certificate values (256) and
        /// revocation values (512). No validation timestamp is required. DeepCheck validates
        /// offline as in IsC.
        /// </summary>
        public bool IsXL(bool DeepCheck) {
            bool Result = IsT();
            
            if (!FSignature.CertificateRefs.Included) {
                FCompatibilityErrors.Add(64);
                Result = false;
            }
            
            if (!FSignature.RevocationRefs.Included) {
                FCompatibilityErrors.Add(128);
                Result = false;
            }
            
            if (FSignature.CertificateValues.Count == 0) {
                FCompatibilityErrors.Add(256);
                Result = false;
            }
            
            if (!FSignature.RevocationValues.Included) {
                FCompatibilityErrors.Add(512);
                Result = false;
            }
            
            if (Result && DeepCheck) {
                DateTime LoadedValidationMoment = GetXLValidationMoment();
                Result = CheckCompletenessOfValidationInfo(true, true, false, false, false, LoadedValidationMoment);
                if (!Result) {
                    FCompatibilityErrors.Add(8192);
                }
            }
            
            return Result;
        }
        
        public bool IsXLType1() {
            return IsXLType1(false);
        }

        /// <summary>
        /// XL elements plus a cvtESC validation timestamp. The deep check runs only after all
        /// shallow ones pass.
        /// </summary>
        public bool IsXLType1(bool DeepCheck) {
            bool Result = IsT();
            
            if (!FSignature.CertificateRefs.Included) {
                FCompatibilityErrors.Add(64);
                Result = false;
            }
            
            if (!FSignature.RevocationRefs.Included) {
                FCompatibilityErrors.Add(128);
                Result = false;
            }
            
            if (FSignature.CertificateValues.Count == 0) {
                FCompatibilityErrors.Add(256);
                Result = false;
            }
            
            if (!FSignature.RevocationValues.Included) {
                FCompatibilityErrors.Add(512);
                Result = false;
            }
            
            bool Found = false;
            for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC) {
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                Result = false;
                FCompatibilityErrors.Add(1024);
            }
            
            if (Result && DeepCheck) {
                DateTime LoadedValidationMoment = GetXLValidationMoment();
                Result = CheckCompletenessOfValidationInfo(true, true, false, false, false, LoadedValidationMoment);
                if (!Result) {
                    FCompatibilityErrors.Add(8192);
                }
            }
            
            return Result;
        }
        
        public bool IsXLType2() {
            return IsXLType2(false);
        }
        
        /// <summary>
        /// XL elements plus a cvtCertsAndCRLs validation timestamp.
        /// </summary>
        public bool IsXLType2(bool DeepCheck) {
            bool Result = IsT();

            if (!FSignature.CertificateRefs.Included) {
                FCompatibilityErrors.Add(64);
                Result = false;
            }
            
            if (!FSignature.RevocationRefs.Included) {
                FCompatibilityErrors.Add(128);
                Result = false;
            }
            
            if (FSignature.CertificateValues.Count == 0) {
                FCompatibilityErrors.Add(256);
                Result = false;
            }
            
            if (!FSignature.RevocationValues.Included) {
                FCompatibilityErrors.Add(512);
                Result = false;
            }
            
            bool Found = false;
            for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs) {
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                Result = false;
                FCompatibilityErrors.Add(1024);
            }
            
            if (Result && DeepCheck) {
                DateTime LoadedValidationMoment = GetXLValidationMoment();
                Result = CheckCompletenessOfValidationInfo(true, true, false, false, false, LoadedValidationMoment);
                if (!Result) {
                    FCompatibilityErrors.Add(8192);
                }
            }
            
            return Result;
        }
        
        
        public bool IsTimestampedXL() {
            return IsTimestampedXL(false);
        }

        /// <summary>
        /// XL elements plus either kind of X validation timestamp, else code 1024.
        /// </summary>
        public bool IsTimestampedXL(bool DeepCheck) {
            bool Result = IsT();
            
            if (!FSignature.CertificateRefs.Included) {
                FCompatibilityErrors.Add(64);
                Result = false;
            }
            
            if (!FSignature.RevocationRefs.Included) {
                FCompatibilityErrors.Add(128);
                Result = false;
            }
            
            if (FSignature.CertificateValues.Count == 0) {
                FCompatibilityErrors.Add(256);
                Result = false;
            }
            
            if (!FSignature.RevocationValues.Included) {
                FCompatibilityErrors.Add(512);
                Result = false;
            }
            
            bool Found = false;
            for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                if ((FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC) 
                        || (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)) {
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                Result = false;
                FCompatibilityErrors.Add(1024);
            }
            
            if (Result && DeepCheck) {
                DateTime LoadedValidationMoment = GetXLValidationMoment();
                Result = CheckCompletenessOfValidationInfo(true, true, false, false, false, LoadedValidationMoment);
                if (!Result) {
                    FCompatibilityErrors.Add(8192);
                }
            }

            return Result;
        }

        public bool IsA() {
            return IsA(false);
        }

        /// <summary>
        /// XL elements plus an archival timestamp of version 1, 2 or 3, else code 2048. No X
        /// timestamp is required.
        /// </summary>
        public bool IsA(bool DeepCheck) {
            bool Result = IsT();
            
            if (!FSignature.CertificateRefs.Included) {
                FCompatibilityErrors.Add(64);
                Result = false;
            }
            
            if (!FSignature.RevocationRefs.Included) {
                FCompatibilityErrors.Add(128);
                Result = false;
            }
            
            if (FSignature.CertificateValues.Count == 0) {
                FCompatibilityErrors.Add(256);
                Result = false;
            }
            
            if (!FSignature.RevocationValues.Included) {
                FCompatibilityErrors.Add(512);
                Result = false;
            }
            
            bool Found = false;
            for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                if ((FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive)
                    || (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive2)
                    || (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive3)) {
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                Result = false;
                FCompatibilityErrors.Add(2048);
            }
            
            if (Result && DeepCheck) {
                DateTime LoadedValidationMoment = GetXLValidationMoment();
                Result = CheckCompletenessOfValidationInfo(true, true, false, false, false, LoadedValidationMoment);
                if (!Result) {
                    FCompatibilityErrors.Add(8192);
                }
            }
            
            return Result;
        }
        
        ////***Baseline***
        public bool IsBaselineB() {
            // Baseline default attributes, which add the signing-certificate match and
            // signing-time checks.
            PrepareValidation();
            return CheckDefaultAttributes(true);
        }
        
        /// <summary>
        /// Baseline attributes plus a cvtGeneric signature timestamp, else code 32.
        /// </summary>
        public bool IsBaselineT() {
            PrepareValidation();
            
            bool Result = CheckDefaultAttributes(true);
            
            bool Found = false;
            for (int i = 0; i <= FSignature.TimestampCount - 1; i++) {
                if (FSignature.get_Timestamps(i).TimestampType == TSBCMSTimestampType.cvtGeneric) {
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                FCompatibilityErrors.Add(32);
                Result = false;
            }
            
            return Result;
        }

        public bool IsBaselineLT() {
            return IsBaselineLT(false);
        }

        /// <summary>
        /// Baseline T with no reference or value attributes in the signature itself, and no
        /// validation timestamp other than version 3 archival. Each offending timestamp adds 4096,
        /// so a signature with one cvtESC and one cvtArchive3 timestamp fails. Only the deep check,
        /// run in baseline mode, tests whether the validation data in the CMS message are enough.
        /// </summary>
        public bool IsBaselineLT(bool DeepCheck) {
            bool Result = IsBaselineT();
            
            if (FSignature.CertificateRefs.Included 
                        || FSignature.RevocationRefs.Included 
                            || (FSignature.CertificateValues.Count > 0) 
                                || FSignature.RevocationValues.Included) {
                Result = false;
                FCompatibilityErrors.Add(4096);
            }
            
            for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                if (FSignature.get_ValidationTimestamps(i).TimestampType != TSBCMSTimestampType.cvtArchive3) {
                    Result = false;
                    FCompatibilityErrors.Add(4096);
                }
            }
            
            if (Result && DeepCheck) {
                DateTime LoadedValidationMoment = GetXLValidationMoment();
                Result = CheckCompletenessOfValidationInfo(true, true, false, false, true, LoadedValidationMoment);
                if (!Result) {
                    FCompatibilityErrors.Add(8192);
                }
            }
            
            return Result;
        }
        
        public bool IsBaselineLTA() {
            return IsBaselineLTA(false);
        }

        /// <summary>
        /// LT plus at least one version 3 archival timestamp, else code 2048. DeepCheck is passed
        /// to IsBaselineLT.
        /// </summary>
        public bool IsBaselineLTA(bool DeepCheck) {
            bool Result = IsBaselineLT(DeepCheck);
            
            bool Found = false;
            for (int i = 0; i <= FSignature.ValidationTimestampCount - 1; i++) {
                if (FSignature.get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive3) {
                    Found = true;
                    break;
                }
            }
            
            if (!Found) {
                FCompatibilityErrors.Add(2048);
                Result = false;
            }
            
            return Result;
        }
        
        ////***Extended***
        public bool IsExtendedBES() {
            // The Extended* checks delegate unchanged to the plain checks.
            return IsBES();
        }

        public bool IsExtendedEPES() {
            return IsEPES();
        }

        public bool IsExtendedT() {
            return IsT();
        }
        
        public bool IsExtendedC() {
            return IsC();
        }
        
        public bool IsExtendedC(bool DeepCheck) {
            return IsC(DeepCheck);
        }
        
        public bool IsExtendedX() {
            return IsX();
        }

        public bool IsExtendedX(bool DeepCheck) {
            return IsX(DeepCheck);
        }

        public bool IsExtendedXType1() {
            return IsXType1();
        }

        public bool IsExtendedXType1(bool DeepCheck) {
            return IsXType1(DeepCheck);
        }
        
        public bool IsExtendedXType2() {
            return IsXType2();
        }

        public bool IsExtendedXType2(bool DeepCheck) {
            return IsXType2(DeepCheck);
        }

        public bool IsExtendedXL() {
            return IsXL();
        }

        public bool IsExtendedXL(bool DeepCheck) {
            return IsXL(DeepCheck);
        }
        
        public bool IsExtendedXLType1() {
            return IsXLType1();
        }

        public bool IsExtendedXLType1(bool DeepCheck) {
            return IsXLType1(DeepCheck);
        }
        
        public bool IsExtendedXLType2() {
            return IsXLType2();
        }

        public bool IsExtendedXLType2(bool DeepCheck) {
            return IsXLType2(DeepCheck);
        }
        
        public bool IsTimestampedExtendedXL() {
            return IsTimestampedXL();
        }

        public bool IsTimestampedExtendedXL(bool DeepCheck) {
            return IsTimestampedXL(DeepCheck);
        }

        public bool IsExtendedA() {
            return IsA();
        }

        public bool IsExtendedA(bool DeepCheck) {
            return IsA(DeepCheck);
        }
        
        //// Properties
        public TElCMSSignature Signature {
            get {
                return FSignature;
            }
            
            // Assigning a signature resets all per-signature state through SetSignature.
            set {
                SetSignature(value);
            }
        }
        
        public int CompatibilityErrors {
            // Recomputed from the current error set on each read, so it reflects the most recent
            // check.
            get {
                return GetCompatibilityErrors();
            }
        }
        
        public bool ForceSigningCertificateV2 {
            get {
                return FForceSigningCertificateV2;
            }
            
            set {
                FForceSigningCertificateV2 = value;
            }
        }

        /// <summary>
        /// EmptyDateTime means the current UTC time at each validation.
        /// </summary>
        public DateTime ValidationMoment {
            get {
                return FValidationMoment;
            }
            
            set {
                FValidationMoment = value;
            }
        }
        
        public bool ForceCompleteChainValidation {
            get {
                return FForceCompleteChainValidation;
            }
            
            set {
                FForceCompleteChainValidation = value;
            }
        }
        
        public bool IgnoreChainValidationErrors {
            get {
                return FIgnoreChainValidationErrors;
            }
            
            set {
                FIgnoreChainValidationErrors = value;
            }
        }
        
        public bool PerformRevocationCheck {
            get {
                return FPerformRevocationCheck;
            }
            
            set {
                FPerformRevocationCheck = value;
            }
        }
        
        public bool OfflineMode {
            get {
                return FOfflineMode;
            }
            
            set {
                FOfflineMode = value;
            }
        }

        public DateTime ClaimedSigningTime {
            get {
                return GetClaimedSigningTime();
            }
        }
        
        public DateTime CertifiedSigningTime {
            get {
                return GetCertifiedSigningTime();
            }
        }
        
        public DateTime LastArchivalTime {
            get {
                return GetLastArchivalTime();
            }
        }
        
        public DateTime CertifiedValidationTime {
            get {
                return GetCertifiedValidationTime();
            }
        }
        
        public bool DeepTimestampValidation {
            get {
                return FDeepTimestampValidation;
            }
            
            set {
                FDeepTimestampValidation = value;
            }
        }
        
        public bool DeepCountersignatureValidation {
            get {
                return FDeepCountersignatureValidation;
            }
            
            set {
                FDeepCountersignatureValidation = value;
            }
        }
        
        /// <summary>
        /// The reference is read-only, but the returned object can be filled before validating or
        /// upgrading.
        /// </summary>
        public TElCAdESRevocationInfo CustomRevocationInfo {
            get {
                return FCustomRevocationInfo;
            }
        }
        
        /// <summary>
        /// Not owned: Destroy drops the reference without freeing it.
        /// </summary>
        public TElCustomCertStorage TrustedCertificates {
            get {
                return FTrustedCertificates;
            }
            
            set {
                FTrustedCertificates = value;
            }
        }
        
        public bool AllowPartialValidationInfo {
            get {
                return FAllowPartialValidationInfo;
            }
            
            set {
                FAllowPartialValidationInfo = value;
            }
        }
        
        public bool SkipValidationTimestampedSignatures {
            get {
                return FSkipValidationTimestampedSignatures;
            }
            
            set {
                FSkipValidationTimestampedSignatures = value;
            }
        }
        
        /// <summary>
        /// In seconds; see AllowGracePeriod.
        /// </summary>
        public int GracePeriod {
            get {
                return FGracePeriod;
            }
            
            set {
                FGracePeriod = value;
            }
        }
        
        public bool ReportInvalidTimestamps {
            get {
                return FReportInvalidTimestamps;
            }
            
            set {
                FReportInvalidTimestamps = value;
            }
        }
        
        public bool AddReferenceToSigningCert {
            get {
                return FAddReferenceToSigningCert;
            }
            
            set {
                FAddReferenceToSigningCert = value;
            }
        }
        
        public bool AddReferencesToIrrevocableCerts {
            get {
                return FAddReferencesToIrrevocableCerts;
            }
            
            set {
                FAddReferencesToIrrevocableCerts = value;
            }
        }
        
        public bool AddReferencesToAllUsedCertsAndRevInfo {
            get {
                return FAddReferencesToAllUsedCertsAndRevInfo;
            }
            
            set {
                FAddReferencesToAllUsedCertsAndRevInfo = value;
            }
        }
        
        public TSBCMSAdvancedSignatureValidity LastValidationResult {
            get {
                return FLastValidationResult;
            }
        }
        
        public bool UseArchivalTimestampV3 {
            get {
                return FUseArchivalTimestampV3;
            }
            
            set {
                FUseArchivalTimestampV3 = value;
            }
        }
        
        public bool RemoteSigningMode {
            get {
                return FRemoteSigningMode;
            }
            
            set {
                FRemoteSigningMode = value;
            }
        }
        
        /// <summary>
        /// Owned by this processor and freed in Destroy.
        /// </summary>
        public TElRemoteSigningParams RemoteSigningParams {
            get {
                return FRemoteSigningParams;
            }
        }
        
        //// Events
        public event TSBCAdESCertValidatorPreparedEvent OnCertValidatorPrepared {
            // Each event accessor combines or removes handlers, so several handlers may be
            // attached and are called in order.
            add {
                FOnCertValidatorPrepared = (TSBCAdESCertValidatorPreparedEvent) Delegate.Combine(FOnCertValidatorPrepared, value);
            }
            
            remove {
                FOnCertValidatorPrepared = (TSBCAdESCertValidatorPreparedEvent) Delegate.Remove(FOnCertValidatorPrepared, value);
            }
        }
        
        public event TSBCAdESCertValidatorFinishedEvent OnCertValidatorFinished {
            add {
                FOnCertValidatorFinished = (TSBCAdESCertValidatorFinishedEvent) Delegate.Combine(FOnCertValidatorFinished, value);
            }
            
            remove {
                FOnCertValidatorFinished = (TSBCAdESCertValidatorFinishedEvent) Delegate.Remove(FOnCertValidatorFinished, value);
            }
        }
        
        public event TSBCAdESBeforeSignEvent OnBeforeSign {
            add {
                FOnBeforeSign = (TSBCAdESBeforeSignEvent) Delegate.Combine(FOnBeforeSign, value);
            }
            
            remove {
                FOnBeforeSign = (TSBCAdESBeforeSignEvent) Delegate.Remove(FOnBeforeSign, value);
            }
        }
        
        public event TSBCAdESBeforeAddTimestampEvent OnBeforeAddTimestamp {
            add {
                FOnBeforeAddTimestamp = (TSBCAdESBeforeAddTimestampEvent) Delegate.Combine(FOnBeforeAddTimestamp, value);
            }
            
            remove {
                FOnBeforeAddTimestamp = (TSBCAdESBeforeAddTimestampEvent) Delegate.Remove(FOnBeforeAddTimestamp, value);
            }
        }
        
        public event TSBCAdESBeforeAddValidationTimestampEvent OnBeforeAddValidationTimestamp {
            add {
                FOnBeforeAddValidationTimestamp = (TSBCAdESBeforeAddValidationTimestampEvent) Delegate.Combine(FOnBeforeAddValidationTimestamp, value);
            }
            
            remove {
                FOnBeforeAddValidationTimestamp = (TSBCAdESBeforeAddValidationTimestampEvent) Delegate.Remove(FOnBeforeAddValidationTimestamp, value);
            }
        }
        
        public event TSBCAdESRemoteSignEvent OnRemoteSign {
            add {
                FOnRemoteSign = (TSBCAdESRemoteSignEvent) Delegate.Combine(FOnRemoteSign, value);
            }
            
            remove {
                FOnRemoteSign = (TSBCAdESRemoteSignEvent) Delegate.Remove(FOnRemoteSign, value);
            }
        }

        /// <summary>
        /// Combines two results with the worst one winning: invalid beats incomplete, which beats
        /// valid. For example, (asvValid, asvIncomplete) gives asvIncomplete and (asvIncomplete,
        /// asvInvalid) gives asvInvalid.
        /// </summary>
        private TSBCAdESSignatureValidity bnb(TSBCAdESSignatureValidity Res1, TSBCAdESSignatureValidity Res2) {
            TSBCAdESSignatureValidity Result;
            
            if ((Res1 == TSBCAdESSignatureValidity.asvInvalid) || (Res2 == TSBCAdESSignatureValidity.asvInvalid)) {
                Result = TSBCAdESSignatureValidity.asvInvalid;
            } else if ((Res1 == TSBCAdESSignatureValidity.asvIncomplete) || (Res2 == TSBCAdESSignatureValidity.asvIncomplete)) {
                Result = TSBCAdESSignatureValidity.asvIncomplete;
            } else {
                Result = TSBCAdESSignatureValidity.asvValid;
            }
            
            return Result;
        }
    }
}
