/*
 * Records how certificate validation proceeds and caches its outcomes.
 * TElX509CertificateValidatorLogger turns paired begin/end callbacks for certificate, CRL and OCSP
 * checks into an indented text log. TElX509CertificateValidationResult stores a copy of a
 * validator's settings together with a validity, a reason bit set and a validation time.
 * TElX509CachedCertificate keeps a list of such results and overwrites the outcome of an entry
 * whose settings match instead of adding a second one. TElCacheCertStorage clones certificates
 * into these cached objects under its write lock, and TElX509ChainEntryValidationResultList owns
 * per-chain-entry outcomes with optional de-duplication on insert.
 */
using SBUtils;
using SBStrUtils;
using SBStringList;
using System;
using System.Collections;
using System.ComponentModel;

using SBX509;
using SBOCSPClient;
using SBCRL;


namespace SBCertValidator
{
	/// <summary>
	/// Each Begin method writes its line at the current depth and then increments FCurrentIndent,
	/// while each End method decrements first and writes afterwards. A matched pair therefore lands
	/// at the same depth, and everything logged between them sits one level deeper. Calls must
	/// nest: an End without a Begin leaves the depth one lower for all later lines until Reset.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElX509CertificateValidatorLogger : TSBDisposableBase
	{
		/// <summary>
		/// Nesting depth used by AddLogEntry and by every Begin/End method; the constructor and
		/// Reset set it to 0.
		/// </summary>
		protected internal int FCurrentIndent;
		/// <summary>
		/// Accumulated log lines, one entry per call to LowLevelAddLogEntry, exposed through Log.
		/// </summary>
		protected internal TElStringList FLog;

		/// <summary>
		/// Returns two spaces per level, so Cnt = 3 gives six spaces. For a Cnt of 0 or less the
		/// loop is skipped and the result is empty, which also covers a depth that has been driven
		/// below zero.
		/// </summary>
		protected internal string GenerateSpaces(int Cnt)
		{
			string result;
			result = "";
			int stop = Cnt - 1;
			
			if (0 <= stop)
			{
				// stop is restored to Cnt so the do-while body runs exactly Cnt times.
				stop++;
				int i = 0;
				do
				{
					result += "  ";
					i++;
				} while (i != stop);
			}
			return result;
		}

		protected internal virtual void CertificateProcessingBegin(TElX509Certificate Cert, TSBCertificateValidity Validity, int Reason)
		{
			// Written before the increment so the start marker sits at the parent depth and the
			// nested lines indent under it.
			LowLevelAddLogEntry(FCurrentIndent, "Starting certificate processing (" + __Global.GetCertIdentifierForLogger(Cert) + ")");
			FCurrentIndent++;
		}

		protected internal virtual void CertificateProcessingEnd(TElX509Certificate Cert, TSBCertificateValidity Validity, int Reason)
		{
			// Decrementing before writing puts the finish marker at the same depth as its matching
			// start line.
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "Certificate processing finished (" + __Global.GetCertIdentifierForLogger(Cert) + "), general validity: " + GetValidityString(Validity) + ", general reason: " + GetValidityReasonString(Reason));
		}

		protected internal virtual void CertificateValidationBegin(TElX509Certificate Cert, TElX509Certificate CACert, TSBCertificateValidity Validity, int Reason)
		{
			LowLevelAddLogEntry(FCurrentIndent, "Starting validation of certificate (" + __Global.GetCertIdentifierForLogger(Cert) + ") with CA certificate (" + __Global.GetCertIdentifierForLogger(CACert) + "), starting validity: " + GetValidityString(Validity) + ", starting reason: " + GetValidityReasonString(Reason));
			FCurrentIndent++;
		}

		protected internal virtual void CertificateValidationEnd(TElX509Certificate Cert, TElX509Certificate CACert, TSBCertificateValidity Validity, int Reason)
		{
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "Certificate validation finished (" + __Global.GetCertIdentifierForLogger(Cert) + ") with CA certificate (" + __Global.GetCertIdentifierForLogger(CACert) + "), general validity: " + GetValidityString(Validity) + ", general reason: " + GetValidityReasonString(Reason));
		}

		/// <summary>
		/// The moment being checked against is formatted into the line so a log reader can see
		/// which instant the revocation check used.
		/// </summary>
		protected internal virtual void CertificateOCSPRevocationCheckBegin(TElX509Certificate Cert, DateTime ValidityMoment)
		{
			// Labels the certificate by its subject common name instead of
			// GetCertIdentifierForLogger, unlike the processing and validation entries.
			LowLevelAddLogEntry(FCurrentIndent, "Starting certificate OCSP check (CN=" + Cert.SubjectName.CommonName + ") (at " + __Global.DateTimeToStr(ValidityMoment) + ")");
			FCurrentIndent++;
		}

		protected internal virtual void CertificateOCSPRevocationCheckEnd(TElX509Certificate Cert, TSBCertificateValidity Validity, int Reason, bool OCSPExists)
		{
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "OCSP check completed for certificate (CN=" + Cert.SubjectName.CommonName + "), general validity: " + GetValidityString(Validity) + ", general reason: " + GetValidityReasonString(Reason) + ", OCSP exists: " + __Global.BoolToStr(OCSPExists, true));
		}

		protected internal virtual void CertificateCRLRevocationCheckBegin(TElX509Certificate Cert, DateTime ValidityMoment)
		{
			LowLevelAddLogEntry(FCurrentIndent, "Starting certificate CRL check (CN=" + Cert.SubjectName.CommonName + ") (at " + __Global.DateTimeToStr(ValidityMoment) + ")");
			FCurrentIndent++;
		}

		protected internal virtual void CertificateCRLRevocationCheckEnd(TElX509Certificate Cert, TSBCertificateValidity Validity, int Reason, bool CRLExists)
		{
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "CRL check completed for certificate (CN=" + Cert.SubjectName.CommonName + "), general validity: " + GetValidityString(Validity) + ", general reason: " + GetValidityReasonString(Reason) + ", CRL exists: " + __Global.BoolToStr(CRLExists, true));
		}

		protected internal virtual void CRLValidationBegin(TElAbstractCRL Crl, DateTime ValidationMoment)
		{
			// The CRL is labelled by the first common-name value of its issuer, looked up by OID.
			string crlIssuer = Crl.Issuer.GetFirstStringValueByOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
			LowLevelAddLogEntry(FCurrentIndent, "Starting CRL validation (CN=" + crlIssuer + ", this update=" + __Global.DateTimeToStr(Crl.ThisUpdate) + ", next update: " + __Global.DateTimeToStr(Crl.NextUpdate) + " (at " + __Global.DateTimeToStr(ValidationMoment) + ")");
			FCurrentIndent++;
		}

		protected internal virtual void CRLValidationEnd(TElAbstractCRL Crl, bool ValidationResult, int Reason)
		{
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "CRL validation finished, result: " + __Global.BoolToStr(ValidationResult, true) + ", general reason: " + GetValidityReasonString(Reason));
		}

		protected internal virtual void OCSPValidationBegin(TElOCSPResponse Ocsp, DateTime ValidationMoment)
		{
			// The responder is labelled by the first common-name value of the responder ID name.
			string ocspResponder = Ocsp.ResponderID.Name.GetFirstStringValueByOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
			LowLevelAddLogEntry(FCurrentIndent, "Starting OCSP validation (CN=" + ocspResponder + ", produced at=" + __Global.DateTimeToStr(Ocsp.ProducedAt) + ") (at " + __Global.DateTimeToStr(ValidationMoment) + ")");
			FCurrentIndent++;
		}

		protected internal virtual void OCSPValidationEnd(TElOCSPResponse Ocsp, bool ValidationResult, TSBCertificateValidity Validity, int Reason)
		{
			FCurrentIndent--;
			LowLevelAddLogEntry(FCurrentIndent, "OCSP validation finished, result: " + __Global.BoolToStr(ValidationResult, true) + ", general validity: " + GetValidityString(Validity) + ", general reason: " + GetValidityReasonString(Reason));
		}

		/// <summary>
		/// Free-form entries go at the current depth, so they appear nested under whichever
		/// Begin/End pair is open.
		/// </summary>
		protected internal virtual void AddLogEntry(string S)
		{
			LowLevelAddLogEntry(FCurrentIndent, S);
		}

		/// <summary>
		/// Every log line from this class passes through here, so an override of this method sees
		/// all output, including the indent level as a number.
		/// </summary>
		protected internal virtual void LowLevelAddLogEntry(int Indent, string S)
		{
			var TempVar = this;
			FLog.Add(TempVar.GenerateSpaces(Indent) + S);
		}

		/// <summary>
		/// Maps the validity enum to an upper-case label; any value without a case falls to
		/// UNKNOWN.
		/// </summary>
		protected internal virtual string GetValidityString(TSBCertificateValidity Validity)
		{
			string result;
			TSBCertificateValidity _0 = Validity;
			switch (_0)
			{
				case TSBCertificateValidity.cvOk:
					result = "VALID";
					break;
				case TSBCertificateValidity.cvSelfSigned:
					result = "SELF-SIGNED";
					break;
				case TSBCertificateValidity.cvInvalid:
					result = "INVALID";
					break;
				case TSBCertificateValidity.cvStorageError:
					result = "STORAGE ERROR";
					break;
				case TSBCertificateValidity.cvChainUnvalidated:
					result = "CHAIN UNVALIDATED";
					break;
				default:
					result = "UNKNOWN";
					break;
			}
			return result;
		}

		/// <summary>
		/// Builds a comma-separated list from the reason bit set, testing bits 1 through 8192 in
		/// ascending order. For example, 10 (2 | 8) accumulates "revoked, expired, " and the trim
		/// yields "revoked, expired". A value of 0 sets no tested bit and returns NIL, and bits
		/// above 8192 are ignored.
		/// </summary>
		protected internal virtual string GetValidityReasonString(int ValidityReason)
		{
			string result;
			result = "";
			if ((1 & ValidityReason) == 1)
			{
				result += "bad data, ";
			}
			if ((2 & ValidityReason) == 2)
			{
				result += "revoked, ";
			}
			if ((4 & ValidityReason) == 4)
			{
				result += "not yet valid, ";
			}
			if ((8 & ValidityReason) == 8)
			{
				result += "expired, ";
			}
			if ((16 & ValidityReason) == 16)
			{
				result += "invalid signature, ";
			}
			if ((32 & ValidityReason) == 32)
			{
				result += "unknown CA, ";
			}
			if ((64 & ValidityReason) == 64)
			{
				result += "CA unauthorized, ";
			}
			if ((128 & ValidityReason) == 128)
			{
				result += "CRL not verified, ";
			}
			if ((256 & ValidityReason) == 256)
			{
				result += "OCSP not verified, ";
			}
			if ((512 & ValidityReason) == 512)
			{
				result += "identity mismatch, ";
			}
			if ((1024 & ValidityReason) == 1024)
			{
				result += "no key usage, ";
			}
			if ((2048 & ValidityReason) == 2048)
			{
				result += " blocked, ";
			}
			if ((4096 & ValidityReason) == 4096)
			{
				result += " failure, ";
			}
			if ((8192 & ValidityReason) == 8192)
			{
				result += " chain loop, ";
			}
			// Keeps all but the last two characters, removing the comma and space left after the
			// final label.
			if (result.Length > 0)
			{
				result = SBStrUtils.__Global.StringSubstring(result, 0, result.Length - 2);
			}
			// Reached with an empty string only when no tested bit was set.
			if (result.Length == 0)
			{
				result = "NIL";
			}
			return result;
		}
		
		/// <summary>
		/// Starts with an empty log at depth 0.
		/// </summary>
		public TElX509CertificateValidatorLogger() : base()
		{
			FLog = new TElStringList();
			FCurrentIndent = 0;
		}
		
		/// <summary>
		/// FreeAndNil takes a ref object, so the field goes through an object-typed temporary and
		/// the value written back is cast to the list type.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FLog;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FLog = (TElStringList)TempObj;
			base.Destroy();
		}

		/// <summary>
		/// Clears both the text and the depth so the logger can be reused, and a run that left the
		/// depth unbalanced does not shift the next run's lines.
		/// </summary>
		public virtual void Reset()
		{
			FCurrentIndent = 0;
			FLog.Clear();
		}

		/// <summary>
		/// Returns the live list rather than a copy, so later entries appear in it and Reset
		/// empties it.
		/// </summary>
		public TElStringList Log
		{
			get
			{
				return FLog;
			}
		}
	}
	
	/// <summary>
	/// Pairs one validation outcome (Validity, Reason, LastValidatedTime) with the validator
	/// settings in force when it was produced, so a cached outcome can be matched to the same
	/// settings later.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElX509CertificateValidationResult : TSBDisposableBase
	{
		protected internal DateTime FLastValidatedTime;
		protected internal TSBCertificateValidity FValidity;
		/// <summary>
		/// Bit set in the form decoded by the logger's GetValidityReasonString; bit 1 is bad data
		/// and bit 2 is revoked.
		/// </summary>
		protected internal int FReason;

		/// <summary>
		/// This field and those below are copied from the validator at construction and compared
		/// together by EqualParams.
		/// </summary>
		protected internal bool FIgnoreSystemTrust;
		protected internal bool FUseSystemStorages;

		protected internal bool FCheckCRL;
		protected internal bool FCheckOCSP;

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
		protected internal bool FValidateInvalidCertificates;
		protected internal bool FForceCompleteChainValidationForTrusted;
		protected internal bool FForceRevocationCheckForRoot;
		protected internal bool FOfflineMode;
		/// <summary>
		/// Compared as an exact integer, so results produced under different grace periods are
		/// never equal.
		/// </summary>
		protected internal int FRevocationMomentGracePeriod;
		protected internal bool FImplicitlyTrustSelfSignedCertificates;
		protected internal bool FPromoteLongOCSPResponses;
		protected internal TSBX509RevocationCheckPreference FRevocationCheckPreference;
		protected internal bool FLookupCRLByNameIfDPNotPresent;
		protected internal bool FSkipSubjectNameIfAltNameExists;
		
		/// <summary>
		/// Copies each setting from Validator. The outcome fields keep their defaults until the
		/// caller assigns them, as TElCacheCertStorage.Add does right after construction.
		/// </summary>
		public TElX509CertificateValidationResult(TElX509CertificateValidator Validator) : base()
		{
			FIgnoreSystemTrust = Validator.IgnoreSystemTrust;
			FUseSystemStorages = Validator.UseSystemStorages;
			FCheckCRL = Validator.CheckCRL;
			FCheckOCSP = Validator.CheckOCSP;
			FCheckValidityPeriodForTrusted = Validator.CheckValidityPeriodForTrusted;
			FIgnoreCAKeyUsage = Validator.IgnoreCAKeyUsage;
			FIgnoreRevocationKeyUsage = Validator.IgnoreRevocationKeyUsage;
			FIgnoreSSLKeyUsage = Validator.IgnoreSSLKeyUsage;
			FIgnoreBadOCSPChains = Validator.IgnoreBadOCSPChains;
			FIgnoreCABasicConstraints = Validator.IgnoreCABasicConstraints;
			FIgnoreCANameConstraints = Validator.IgnoreCANameConstraints;
			FMandatoryCRLCheck = Validator.MandatoryCRLCheck;
			FMandatoryOCSPCheck = Validator.MandatoryOCSPCheck;
			FMandatoryRevocationCheck = Validator.MandatoryRevocationCheck;
			FValidateInvalidCertificates = Validator.ValidateInvalidCertificates;
			FForceCompleteChainValidationForTrusted = Validator.ForceCompleteChainValidationForTrusted;
			FForceRevocationCheckForRoot = Validator.ForceRevocationCheckForRoot;
			FOfflineMode = Validator.OfflineMode;
			FRevocationMomentGracePeriod = Validator.RevocationMomentGracePeriod;
			FImplicitlyTrustSelfSignedCertificates = Validator.ImplicitlyTrustSelfSignedCertificates;
			FPromoteLongOCSPResponses = Validator.PromoteLongOCSPResponses;
			FRevocationCheckPreference = Validator.RevocationCheckPreference;
			FLookupCRLByNameIfDPNotPresent = Validator.LookupCRLByNameIfDPNotPresent;
			FSkipSubjectNameIfAltNameExists = Validator.SkipSubjectNameIfAltNameExists;
		}
		
		/// <summary>
		/// Holds no owned objects, so disposal only defers to the base class.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// True when every copied setting matches. Validity, Reason and LastValidatedTime are not
		/// compared, so two results with equal settings but different outcomes count as equal here.
		/// Value's properties are read directly, so it must not be null.
		/// </summary>
		public bool EqualParams(TElX509CertificateValidationResult Value)
		{
			return FIgnoreSystemTrust == Value.IgnoreSystemTrust && FUseSystemStorages == Value.UseSystemStorages && FCheckCRL == Value.CheckCRL && FCheckOCSP == Value.CheckOCSP && FCheckValidityPeriodForTrusted == Value.CheckValidityPeriodForTrusted && FIgnoreCAKeyUsage == Value.IgnoreCAKeyUsage && FIgnoreRevocationKeyUsage == Value.IgnoreRevocationKeyUsage && FIgnoreSSLKeyUsage == Value.IgnoreSSLKeyUsage && FIgnoreBadOCSPChains == Value.IgnoreBadOCSPChains && FIgnoreCABasicConstraints == Value.IgnoreCABasicConstraints && FIgnoreCANameConstraints == Value.IgnoreCANameConstraints && FMandatoryCRLCheck == Value.MandatoryCRLCheck && FMandatoryOCSPCheck == Value.MandatoryOCSPCheck && FMandatoryRevocationCheck == Value.MandatoryRevocationCheck && FValidateInvalidCertificates == Value.ValidateInvalidCertificates && FForceCompleteChainValidationForTrusted == Value.ForceCompleteChainValidationForTrusted && FForceRevocationCheckForRoot == Value.ForceRevocationCheckForRoot && FOfflineMode == Value.OfflineMode && FRevocationMomentGracePeriod == Value.RevocationMomentGracePeriod && FImplicitlyTrustSelfSignedCertificates == Value.ImplicitlyTrustSelfSignedCertificates && FPromoteLongOCSPResponses == Value.PromoteLongOCSPResponses && FRevocationCheckPreference == Value.RevocationCheckPreference && FLookupCRLByNameIfDPNotPresent == Value.LookupCRLByNameIfDPNotPresent && FSkipSubjectNameIfAltNameExists == Value.SkipSubjectNameIfAltNameExists;
		}

		/// <summary>
		/// Start of the window in which FindResultByValidityMoment will return this result.
		/// </summary>
		public DateTime LastValidatedTime
		{
			get
			{
				return FLastValidatedTime;
			}
			set
			{
				FLastValidatedTime = value;
			}
		}

		public TSBCertificateValidity Validity
		{
			get
			{
				return FValidity;
			}
			set
			{
				FValidity = value;
			}
		}

		/// <summary>
		/// Reason bit set; the logger's GetValidityReasonString lists the meaning of each bit.
		/// </summary>
		public int Reason
		{
			get
			{
				return FReason;
			}
			set
			{
				FReason = value;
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

		public int RevocationMomentGracePeriod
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
	}

	/// <summary>
	/// Certificate subclass that carries its own cached validation results; it owns those entries
	/// and frees them in Destroy.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(false)]
	internal class TElX509CachedCertificate : TElX509Certificate
	{
		/// <summary>
		/// Holds TElX509CertificateValidationResult entries, at most one per distinct settings copy
		/// when filled only through AddValidationResult.
		/// </summary>
		protected internal ArrayList FValidationResults;

		protected internal int GetValidationResultCount()
		{
			return FValidationResults.Count;
		}

		/// <summary>
		/// Returns null for an out-of-range Index instead of throwing; the ValidationResults
		/// indexer goes through here.
		/// </summary>
		protected internal TElX509CertificateValidationResult GetValidationResult(int Index)
		{
			TElX509CertificateValidationResult result;
			if (Index >= 0 && Index < FValidationResults.Count)
			{
				result = FValidationResults[Index] as TElX509CertificateValidationResult;
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		/// <summary>
		/// AOwner goes to the base certificate, and the result list starts empty.
		/// </summary>
		public TElX509CachedCertificate(TSBComponentBase AOwner) : base(AOwner)
		{
			FValidationResults = new ArrayList();
		}
		
		/// <summary>
		/// Frees every result before the list itself, because the entries are owned by this
		/// certificate.
		/// </summary>
		public override void Destroy()
		{
			int stop = FValidationResults.Count - 1;
			
			if (0 <= stop)
			{
				stop++;
				int i = 0;
				do
				{
					object TempObj = FValidationResults[i] as TElX509CertificateValidationResult;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					i++;
				} while (i != stop);
			}
			
			object TempObj2 = FValidationResults;
			SBUtils.__Global.FreeAndNil(ref TempObj2);
			FValidationResults = (ArrayList)TempObj2;
			base.Destroy();
		}
		
		/// <summary>
		/// If an entry with equal settings exists, its Validity, Reason and LastValidatedTime are
		/// overwritten from Res and -1 is returned, and Res itself is not stored. Otherwise Res is
		/// appended and its new index is returned.
		/// </summary>
		public int AddValidationResult(TElX509CertificateValidationResult Res)
		{
			TElX509CachedCertificate _this = this;
			int result = -1;
			int stop = FValidationResults.Count - 1;
			
			if (0 <= stop)
			{
				stop++;
				int i = 0;
				do
				{
					if (Res.EqualParams(FValidationResults[i] as TElX509CertificateValidationResult))
					{
						_this[i].Validity = Res.Validity;
						_this[i].Reason = Res.Reason;
						_this[i].LastValidatedTime = Res.LastValidatedTime;
						return result;
					}
					i++;
				} while (i != stop);
			}
			return FValidationResults.Add(Res);
		}
		
		/// <summary>
		/// Detaches the entry before freeing it; entries after it shift down by one index. An
		/// invalid Index is ignored.
		/// </summary>
		public void RemoveValidationResult(int Index)
		{
			if (Index >= 0 && Index < FValidationResults.Count)
			{
				object Result = FValidationResults[Index] as TElX509CertificateValidationResult;
				FValidationResults.RemoveAt(Index);
				SBUtils.__Global.FreeAndNil(ref Result);
			}
		}
		
		/// <summary>
		/// Returns the first result whose window contains ValidityMoment, that is LastValidatedTime
		/// &lt;= moment &lt; LastValidatedTime + CacheValidityTime milliseconds. With a 60000 ms
		/// window starting at T, a moment of T + 30 s matches and T + 60 s does not. Entries with
		/// an empty time never match, and null is returned when none fits.
		/// </summary>
		public TElX509CertificateValidationResult FindResultByValidityMoment(DateTime ValidityMoment, int CacheValidityTime)
		{
			TElX509CachedCertificate _this = this;
			TElX509CertificateValidationResult result = null;
			int stop = FValidationResults.Count - 1;
			
			if (0 <= stop)
			{
				stop++;
				int i = 0;
				do
				{
					if (!SBUtils.__Global.IsEmptyDateTime(_this[i].LastValidatedTime) && SBUtils.__Global.DateTimeCompare(ValidityMoment, _this[i].LastValidatedTime) >= 0 && SBUtils.__Global.DateTimeCompare(ValidityMoment, SBUtils.__Global.DateTimeAddMillis(_this[i].LastValidatedTime, CacheValidityTime)) < 0)
					{
						result = _this[i];
						return result;
					}
					i++;
				} while (i != stop);
			}
			return result;
		}
		
		/// <summary>
		/// Only the first result is consulted: true when it is invalid, has the revoked bit 2 set,
		/// and was recorded strictly before ValidityMoment. The list should hold at least one
		/// result before this is called.
		/// </summary>
		public bool IsRevoked(DateTime ValidityMoment)
		{
			TElX509CachedCertificate _this = this;
			return _this[0].Validity == TSBCertificateValidity.cvInvalid && SBUtils.__Global.DateTimeCompare(_this[0].LastValidatedTime, ValidityMoment) < 0 && (_this[0].Reason & 2) != 0;
		}

		/// <summary>
		/// Read-only indexer exposed under the name ValidationResults.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ValidationResults")]
		public TElX509CertificateValidationResult this[int Index]
		{
			get
			{
				TElX509CachedCertificate _this = this;
				return _this.GetValidationResult(Index);
			}
		}

		public int ValidationResultCount
		{
			get
			{
				TElX509CachedCertificate _this = this;
				return _this.GetValidationResultCount();
			}
		}
		
		/// <summary>
		/// True only when exactly one result exists and it is invalid with bit 1 (bad data) set; a
		/// second result of any kind makes it false.
		/// </summary>
		public bool IsPermanentlyInvalid()
		{
			TElX509CachedCertificate _this = this;
			return _this.ValidationResultCount == 1 && _this[0].Validity == TSBCertificateValidity.cvInvalid && (_this[0].Reason & 1) != 0;
		}
		/// <summary>
		/// Returns the shared metaclass so that metaclass-driven code creates this subclass.
		/// </summary>
		public override TElX509Certificate.MetaClass GetMetaClass()
		{
			return TElX509CachedCertificate.MetaClass.fInstance;
		}
		
		public new class MetaClass : TElX509Certificate.MetaClass
		{
			public MetaClass() : base()
			{
			}
			
			internal static readonly TElX509CachedCertificate.MetaClass fInstance;

			public static TElX509CachedCertificate.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override Type ActualType
			{
				get
				{
					return typeof(TElX509CachedCertificate);
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElX509CachedCertificate.MetaClass();
			}
			
			public object @new(TSBComponentBase AOwner)
			{
				return new TElX509CachedCertificate(AOwner);
			}
		}
	}

	/// <summary>
	/// Memory certificate storage whose Add stores each certificate as a TElX509CachedCertificate
	/// carrying one initial validation result.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElCacheCertStorage : SBCustomCertStorage.TElMemoryCertStorage
	{
		/// <summary>
		/// When true, Add clones with the source's provider and then applies this storage's
		/// provider manager if one is set; when false, the clone is made with a null provider.
		/// </summary>
		protected bool FPreserveOriginalCryptoProvider;
		public TElCacheCertStorage(System.ComponentModel.Component Owner) : base((System.ComponentModel.Component)Owner)
		{
			FPreserveOriginalCryptoProvider = false;
		}
		
		public TElCacheCertStorage() : this((System.ComponentModel.Component)null)
		{
		}
		
		/// <summary>
		/// Takes the same write lock that Add uses. Each BeginWrite must be followed by EndWrite,
		/// or later writers keep waiting.
		/// </summary>
		public void BeginWrite()
		{
			FSharedResource.WaitToWrite();
		}
		
		public void EndWrite()
		{
			FSharedResource.Done();
		}
		
		/// <summary>
		/// Null certificates are ignored. The stored object is a new TElX509CachedCertificate
		/// filled by Clone, not the instance passed in.
		/// </summary>
		public void Add(TElX509Certificate X509Certificate, DateTime ValidityMoment, TSBCertificateValidity Validity, int Reason, TElX509CertificateValidator Validator)
		{
			if (X509Certificate == null)
			{
				return;
			}
			SBUtils.__Global.CheckLicenseKey();
			// Marks chains for rebuilding before the lock is taken.
			FRebuildChains = true;
			// The write lock covers both the clone and the insert, and finally releases it even if
			// Clone throws.
			FSharedResource.WaitToWrite();
			try
			{
				// Created without an owner.
				TElX509CachedCertificate NewCert = new TElX509CachedCertificate(null);
				if (FPreserveOriginalCryptoProvider)
				{
					X509Certificate.Clone(NewCert, false);
					if (FCryptoProviderManager != null)
					{
						NewCert.CryptoProviderManager = FCryptoProviderManager;
					}
				}
				else
				{
					X509Certificate.Clone(NewCert, (SBCryptoProv.TElCustomCryptoProvider)null);
				}
				// Copies Validator's settings and attaches the given outcome; ValidityMoment
				// becomes the start of this result's cache window.
				TElX509CertificateValidationResult ValidationResult = new TElX509CertificateValidationResult(Validator);
				ValidationResult.LastValidatedTime = ValidityMoment;
				ValidationResult.Validity = Validity;
				ValidationResult.Reason = Reason;
				// The stored copy is kept without a chain reference.
				NewCert.Chain = null;
				NewCert.AddValidationResult(ValidationResult);
				FCertificateList.Add(NewCert);
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		public bool PreserveOriginalCryptoProvider
		{
			get
			{
				return FPreserveOriginalCryptoProvider;
			}
			set
			{
				FPreserveOriginalCryptoProvider = value;
			}
		}
		/// <summary>
		/// Returns the shared metaclass for this storage type.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public new class MetaClass : SBCustomCertStorage.TElMemoryCertStorage.MetaClass
		{
			public MetaClass() : base()
			{
			}
			
			internal static readonly TElCacheCertStorage.MetaClass fInstance;

			public static TElCacheCertStorage.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public virtual Type ActualType
			{
				get
				{
					return typeof(TElCacheCertStorage);
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElCacheCertStorage.MetaClass();
			}
			
			public object @new(System.ComponentModel.Component Owner)
			{
				return new TElCacheCertStorage(Owner);
			}
			
            public object @new()
			{
				return new TElCacheCertStorage();
			}
		}
	}

	/// <summary>
	/// Outcome for one certificate in a chain: validity, reason bits, the Trusted and DoContinue
	/// flags, and a ValidationStack list that starts empty.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElX509ChainEntryValidationResult : TSBDisposableBase
	{
		/// <summary>
		/// Stored as given; Destroy does not free it, so the certificate stays owned by whoever
		/// passed it in.
		/// </summary>
		protected internal TElX509Certificate FCertificate;
		protected internal TSBCertificateValidity FValidity;
		protected internal int FReason;
		protected internal bool FTrusted;
		protected internal bool FDoContinue;
		protected internal ArrayList FValidationStack;
		
		public TElX509ChainEntryValidationResult(TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason, bool Trusted, bool DoContinue) : base()
		{
			FCertificate = Certificate;
			FValidity = Validity;
			FReason = Reason;
			FTrusted = Trusted;
			FDoContinue = DoContinue;
			FValidationStack = new ArrayList();
		}
		
		/// <summary>
		/// Frees only the stack list, not the certificate or any objects the stack holds.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FValidationStack;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FValidationStack = (ArrayList)TempObj;
			base.Destroy();
		}

		public TElX509Certificate Certificate
		{
			get
			{
				return FCertificate;
			}
		}

		public TSBCertificateValidity Validity
		{
			get
			{
				return FValidity;
			}
		}

		public int Reason
		{
			get
			{
				return FReason;
			}
		}

		public bool Trusted
		{
			get
			{
				return FTrusted;
			}
		}

		public bool DoContinue
		{
			get
			{
				return FDoContinue;
			}
		}

		/// <summary>
		/// Returns the live list; this class frees the list on destroy but not its items.
		/// </summary>
		public ArrayList ValidationStack
		{
			get
			{
				return FValidationStack;
			}
		}
	}

	/// <summary>
	/// Owning list of chain-entry results: Remove, Clear and Destroy dispose the entries they drop.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElX509ChainEntryValidationResultList : TSBDisposableBase
	{
		protected ArrayList FList;
		/// <summary>
		/// ArrayList indexing throws ArgumentOutOfRangeException for a bad Index; unlike the cached
		/// certificate's getter, there is no null fallback.
		/// </summary>
		protected TElX509ChainEntryValidationResult GetValidationResult(int Index)
		{
			return FList[Index] as TElX509ChainEntryValidationResult;
		}
		
		protected int GetCount()
		{
			return FList.Count;
		}
		
	    public TElX509ChainEntryValidationResultList()
	    {
		    FList = new ArrayList();
	    }
		
		/// <summary>
		/// Clear disposes every entry before the list object is freed.
		/// </summary>
		public override void Destroy()
		{
			TElX509ChainEntryValidationResultList _this = this;
			_this.Clear();
			object TempObj = FList;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FList = (ArrayList)TempObj;
			base.Destroy();
		}
		
		/// <summary>
		/// With CheckPresence set, returns the index of an existing entry whose certificate is the
		/// SameCertificate and whose Validity, Reason, DoContinue and Trusted all match, without
		/// adding anything. Otherwise, or when nothing matches, a new entry is appended and its
		/// index returned.
		/// </summary>
		public int Add(TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason, bool Trusted, bool DoContinue, bool CheckPresence)
		{
			TElX509ChainEntryValidationResultList _this = this;
			int i = -1;
			if (CheckPresence)
			{
				int stop = _this.Count - 1;
				
				if (0 <= stop)
				{
					stop++;
					int i2 = 0;
					do
					{
						if (_this[i2].Certificate.SameCertificate(Certificate) && _this[i2].Validity == Validity && _this[i2].Reason == Reason && _this[i2].DoContinue == DoContinue && _this[i2].Trusted == Trusted)
						{
							i = i2;
							break;
						}
						i2++;
					} while (i2 != stop);
				}
			}
			// i is still -1 when de-duplication was off or found no match.
			if (i == -1)
			{
				i = FList.Add(new TElX509ChainEntryValidationResult(Certificate, Validity, Reason, Trusted, DoContinue));
			}
			return i;
		}
		
		/// <summary>
		/// Disposes the entry and then removes it; entries after it shift down by one index.
		/// </summary>
		public void Remove(int Index)
		{
			(FList[Index] as TElX509ChainEntryValidationResult).Dispose();
			FList.RemoveAt(Index);
		}
		
		/// <summary>
		/// Disposes each entry, then empties the list; the list object itself stays usable
		/// afterwards.
		/// </summary>
		public void Clear()
		{
			int stop = FList.Count - 1;
			
			if (0 <= stop)
			{
				stop++;
				int i = 0;
				do
				{
					(FList[i] as TElX509ChainEntryValidationResult).Dispose();
					i++;
				} while (i != stop);
			}
			FList.Clear();
		}
		
		[System.Runtime.CompilerServices.IndexerName("ValidationResults")]
		public TElX509ChainEntryValidationResult this[int Index]
		{
			get
			{
				TElX509ChainEntryValidationResultList _this = this;
				return _this.GetValidationResult(Index);
			}
		}

		/// <summary>
		/// Number of entries currently held, read from the underlying list.
		/// </summary>
		public int Count
		{
			get
			{
				TElX509ChainEntryValidationResultList _this = this;
				return _this.GetCount();
			}
		}
	}
    
    
}
