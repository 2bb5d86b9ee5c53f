using System.Security.Cryptography;
using SBCRL;
using SBCRLStorage;
using SBX509;
using SBX509Ext;
using SBASN1;
using SBUtils;
using SBASN1Tree;
using SBCustomCertStorage;
using SBRSA;
using SBDSA;
using SBConstants;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;


namespace SBCertValidator {
	#region Types

	// Zero is wahIgnore, so an unset field means weak algorithms produce neither warning nor
	// error.
	[ComVisible(true)]
	#region TSBWeakAlgorithmHandlingMode

	public enum TSBWeakAlgorithmHandlingMode : int {
		/// <summary>
		/// No warnings or errors will be throw if the certificate being validated uses a weak algorithm.
		/// </summary>
		wahIgnore = 0,

		/// <summary>
		/// A warning will be thrown if the certificate being verified uses a weak algorithm.
		/// </summary>
		wahWarning = 1,

		/// <summary>
		/// An error will be thrown if the certificate being verified uses a weak algorithm. Validation will fail.
		/// </summary>
		wahError = 2,
	}
	#endregion

	// csvsOptimistic is 0, so a default-initialised field yields the optimistic strategy even
	// though csvsSmart is described as the default.
	[ComVisible(true)]
	#region TSBX509CrossCertificationValidationStrategy

	public enum TSBX509CrossCertificationValidationStrategy : int {
		/// <summary>
		/// An optimistic cross-certification validation strategy. 
		/// Use this strategy to try to establish OK in any situation - usually not recommended. 
		/// Sometimes results in cross-certification paths where some certificates are invalid.
		/// </summary>
		csvsOptimistic = 0,

		/// <summary>
		/// A pessimictic cross-certification strategy. 
		/// Use this strategy to try to establish OK only if all certificates in the path are valid. 
		/// Will not validate certificates which could not be checked against the CRLs.
		/// </summary>
		csvsPessimistic = 1,

		/// <summary>
		/// The default value. Similar to optimistic approach, but tries to refrain from checking 
		/// certificates that are not compulsory to check (e.g OK to validate without looking at CRLs).
		/// </summary>
		csvsSmart = 2,

		/// <summary>
		/// No cross-certification is used during the verification. Use at your own risk.
		/// </summary>
		csvsNoCrossCertification = 3,
	}
	#endregion

	// rcpPreferCRL is 0 and becomes the choice of any unset field.
	[ComVisible(true)]
	#region TSBX509RevocationCheckPreference

	public enum TSBX509RevocationCheckPreference : int {
		/// <summary>
		/// CRLs are always preferred over OCSP for certificate revocation checking. OCSP will be used only if CRL info is unavailable.
		/// </summary>
		rcpPreferCRL = 0,
		/// <summary>
		/// OCSP is always preferred over CRLs for certificate revocation checking. CRLs will be used only if OCSP info is unavailable.
		/// </summary>
		rcpPreferOCSP = 1,
		/// <summary>
		/// Both CRL and OCSP-based results are checked when validating a certificate.
		/// </summary>
		rcpCheckBoth = 2,
	}
	#endregion

	#region TSBOCSPResponseSignerValidEvent
	/// <summary>
	/// SignerValid is ref, letting a handler overrule the validator's verdict on the OCSP response
	/// signer.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBOCSPResponseSignerValidEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBOCSPClient.TElOCSPResponse Response, SBX509.TElX509Certificate SignerCertificate, ref bool SignerValid);

	#endregion TSBOCSPResponseSignerValidEvent

	#region TSBAfterCertificateProcessingEvent
	/// <summary>
	/// Validity, Reason and DoContinue are all ref: a handler may rewrite the outcome and set
	/// DoContinue to false to stop.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBAfterCertificateProcessingEvent(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue);

	#endregion TSBAfterCertificateProcessingEvent

	#region TSBAfterCertificateValidationEvent
	/// <summary>
	/// Same override rules as the processing event, but the CA certificate used for the check is
	/// also supplied.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBAfterCertificateValidationEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue);

	#endregion TSBAfterCertificateValidationEvent

	#region TSBAfterCRLUseEvent
	/// <summary>
	/// Notification only: no ref parameters, so the CRL choice cannot be changed here.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBAfterCRLUseEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBCRL.TElAbstractCRL CRL);

	#endregion TSBAfterCRLUseEvent

	#region TSBAfterOCSPResponseUseEvent
	/// <summary>
	/// Notification only; the response used cannot be replaced.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBAfterOCSPResponseUseEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBOCSPClient.TElOCSPResponse Response);

	#endregion TSBAfterOCSPResponseUseEvent

	#region TSBBeforeCertificateProcessingEvent
	/// <summary>
	/// Validity and Reason are passed by value, so changes made by the handler are discarded.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBBeforeCertificateProcessingEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TSBCertificateValidity Validity, int Reason);

	#endregion TSBBeforeCertificateProcessingEvent

	#region TSBBeforeCertificateRetrieverUseEvent
	/// <summary>
	/// Retriever is ref so a handler can substitute its own retriever for this location.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBBeforeCertificateRetrieverUseEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location, ref SBCertRetriever.TElCustomCertificateRetriever Retriever);

	#endregion TSBBeforeCertificateRetrieverUseEvent

	#region TSBBeforeCertificateValidationEvent
	/// <summary>
	/// Raised before each certificate is checked against its CA; nothing can be altered.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBBeforeCertificateValidationEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate);

	#endregion TSBBeforeCertificateValidationEvent

	#region TSBBeforeCRLRetrieverUseEvent
	/// <summary>
	/// Retriever is ref so a handler can substitute the CRL retriever for this location.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBBeforeCRLRetrieverUseEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location, ref SBCRLStorage.TElCustomCRLRetriever Retriever);

	#endregion TSBBeforeCRLRetrieverUseEvent

	#region TSBBeforeOCSPClientUseEvent
	/// <summary>
	/// OCSPClient is ref so a handler can supply a configured client for OCSPLocation.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBBeforeOCSPClientUseEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, string OCSPLocation, ref SBOCSPClient.TElOCSPClient OCSPClient);

	#endregion TSBBeforeOCSPClientUseEvent

	#region TSBCACertificateFoundEvent
	/// <summary>
	/// Trusted reports whether the found CA is trusted; setting Proceed to false stops use of it.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBCACertificateFoundEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, bool Trusted, ref bool Proceed);

	#endregion TSBCACertificateFoundEvent

	#region TSBCACertificateNeededEvent
	/// <summary>
	/// Lets a handler provide the missing issuer through CACertificate.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBCACertificateNeededEvent(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TElX509Certificate CACertificate);

	#endregion TSBCACertificateNeededEvent

	#region TSBCACertificateRetrievedEvent
	/// <summary>
	/// Notification after a CA certificate was fetched from Location.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBCACertificateRetrievedEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location, SBX509.TElX509Certificate CACertificate);

	#endregion TSBCACertificateRetrievedEvent

	#region TSBCertificateFoundInCacheEvent
	/// <summary>
	/// Setting IgnoreCache to true discards the cached Validity and Reason and forces fresh
	/// validation.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBCertificateFoundInCacheEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TSBCertificateValidity Validity, int Reason, ref bool IgnoreCache);

	#endregion TSBCertificateFoundInCacheEvent

	#region TSBCRLNeededEvent
	/// <summary>
	/// A handler provides extra CRLs through the ref storage.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBCRLNeededEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, ref SBCRLStorage.TElCustomCRLStorage CRLs);

	#endregion TSBCRLNeededEvent

	#region TSBCRLRetrievedEvent
	/// <summary>
	/// Notification after a CRL was fetched from Location.
	/// </summary>
	[ComVisible(true)]

	public delegate void TSBCRLRetrievedEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location, SBCRL.TElAbstractCRL CRL);

	#endregion TSBCRLRetrievedEvent

	#region TSBCertificateValidatorCRLErrorEvent
	/// <summary>
	/// ErrorCode reports why the retriever failed for Location.
	/// </summary>
	[ComVisible(true)]
	
	public delegate void TSBCertificateValidatorCRLErrorEvent(object Sender, SBX509.TElX509Certificate Certificate, string Location, SBCRLStorage.TElCustomCRLRetriever Retriever, int ErrorCode);
	#endregion TSBCertificateValidatorCRLErrorEvent

	#region TSBCertificateValidatorOCSPErrorEvent
	/// <summary>
	/// ErrorCode reports why the OCSP client failed for Location.
	/// </summary>
	[ComVisible(true)]
	
	public delegate void TSBCertificateValidatorOCSPErrorEvent(object Sender, SBX509.TElX509Certificate Certificate, string Location, SBOCSPClient.TElOCSPClient Client, int ErrorCode);
	#endregion TSBCertificateValidatorOCSPErrorEvent

	#endregion Types
}
