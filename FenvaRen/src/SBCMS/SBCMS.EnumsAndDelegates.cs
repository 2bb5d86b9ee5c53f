using SBUtils;
using SBASN1;
using SBPublicKeyCrypto;
using System.Security.Cryptography;
using SBSHA;
using SBMD;
using SBX509;
using SBCRL;
using SBOCSPClient;
using SBCRLStorage;
using SBTSPClient;
using SBCertValidator;
using SBCMS;
using SBConstants;
using SBASN1Tree;
using SBCustomCertStorage;
using SBEncoding;
using System.Runtime.InteropServices;
using System.Security;


namespace SBCMS {
	// Selects which ASN.1 string type is used when writing directory strings; 0 gives
	// TeletexString.
	[ComVisible(true)]
	#region TSBASN1DirectoryStringEncoding

	public enum TSBASN1DirectoryStringEncoding : int {
		dseTeletexString = 0,
		dsePrintableString = 1,
		dseUniversalString = 2,
		dseUTF8String = 3,
		dseBMPString = 4,
	}
	#endregion

	// Lets a handler configure the crypto object right before signing.
	[ComVisible(true)]
	#region TSBCMSBeforeSignEvent

	public delegate void TSBCMSBeforeSignEvent(object Sender, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto);
	#endregion

	// Lets a handler configure the crypto object right before verification.
	[ComVisible(true)]
	#region TSBCMSBeforeVerifyEvent

	public delegate void TSBCMSBeforeVerifyEvent(object Sender, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto);
	#endregion

	// A handler supplies the CRL for Cert through the ref parameter.
	[ComVisible(true)]
	#region TSBCMSCRLNeededEvent

	public delegate void TSBCMSCRLNeededEvent(object Sender, TElCMSCRLValidatedID ID, SBX509.TElX509Certificate Cert, ref SBCRL.TElAbstractCRL Crl);
	#endregion

	// A handler marks Cert as trusted by setting Trusted.
	[ComVisible(true)]
	#region TSBCMSCertificateTrustedEvent

	public delegate void TSBCMSCertificateTrustedEvent(object Sender, SBX509.TElX509Certificate Cert, ref bool Trusted);
	#endregion

	// Values tell a validation handler what type the untyped Item argument has.
	[ComVisible(true)]
	#region TSBCMSItemType

	public enum TSBCMSItemType : int {
		citCertificate = 0,
		citCRL = 1,
		citOCSPResponse = 2,
		citTimestamp = 3,
	}
	#endregion

	// Item must be cast according to ItemType; Valid may be overridden by the handler.
	[ComVisible(true)]
	#region TSBCMSItemValidatedEvent

	public delegate void TSBCMSItemValidatedEvent(object Sender, TSBCMSItemType ItemType, object Item, ref bool Valid);
	#endregion

	// A handler supplies the OCSP response for Cert through the ref parameter.
	[ComVisible(true)]
	#region TSBCMSOCSPResponseNeededEvent

	public delegate void TSBCMSOCSPResponseNeededEvent(object Sender, TElCMSOCSPResponsesID ID, SBX509.TElX509Certificate Cert, ref SBOCSPClient.TElOCSPResponse Ocsp);
	#endregion

	// Returns true on success, with the signature in SignedHash; Param is passed through
	// unchanged.
	[ComVisible(true)]
	#region TSBCMSRemoteSignCallback

	public delegate bool TSBCMSRemoteSignCallback(object Sender, object Param, byte[] Hash, ref byte[] SignedHash);
	#endregion

	// The default 0 writes both reference kinds, even when empty.
	[ComVisible(true)]
	#region TSBCMSRevocationRefsWriteMode

	public enum TSBCMSRevocationRefsWriteMode : int {
		/// <summary>
		/// Writes both OCSP and CRL references. Each of them can be empty, depending on information available.
		/// </summary>
		rrwmWriteAll = 0,
		/// <summary>
		/// Writes CRL reference if available. OCSP reference and OtherRevRefs extension is omitted.
		/// </summary>
		rrwmWriteCRLIfPresent = 1,
		/// <summary>
		/// Writes OCSP reference and OtherRevRefs extension if available. CRL reference is omitted.
		/// </summary>
		rrwmWriteOCSPIfPresent = 2,
	}
	#endregion

	[ComVisible(true)]
	#region TSBCMSSignaturePolicyStoreType

	public enum TSBCMSSignaturePolicyStoreType : int {
		pstDocument = 0,
		pstURI = 1,
	}
	#endregion

	// cssSigned is 0, so an unset field reads as signed.
	[ComVisible(true)]
	#region TSBCMSSignatureState

	public enum TSBCMSSignatureState : int {
		cssSigned = 0,
		cssUnsigned = 1,
	}
	#endregion

	[ComVisible(true)]
	#region TSBCMSSignerAttributesVersion

	public enum TSBCMSSignerAttributesVersion : int {
		saVersion1 = 0,
		saVersion2 = 1,
	}
	#endregion

	[ComVisible(true)]
	#region TSBCMSSignerIdentifierType

	public enum TSBCMSSignerIdentifierType : int {
		sitESSCertID = 0,
		sitOtherCertID = 1,
		sitESSCertIDV2 = 2,
	}
	#endregion

	[ComVisible(true)]
	#region TSBCMSSigningCertificateType

	public enum TSBCMSSigningCertificateType : int {
		sctESSSigningCertificate = 0,
		sctOtherSigningCertificate = 1,
		sctESSSigningCertificateV2 = 2,
	}
	#endregion

	// Numbering must stay fixed since cvtArchive2 and cvtArchive3 follow cvtArchive in order.
	[ComVisible(true)]
	#region TSBCMSTimestampType

	public enum TSBCMSTimestampType : int {
		cvtGeneric = 0,
		cvtESC = 1,
		cvtCertsAndCRLs = 2,
		cvtArchive = 3,
		/// <summary>
		/// the archive timestamp (v2)
		/// </summary>
		cvtArchive2 = 4,
		/// <summary>
		/// the archive timestamp (v3)
		/// </summary>
		cvtArchive3 = 5,
		/// <summary>
		/// the content timestamp
		/// </summary>
		cvtContent = 6,

	}
	#endregion

	// spqtURI is 0 and is the default for an unset qualifier type.
	[ComVisible(true)]
	#region TSBSigPolicyQualifierType

	public enum TSBSigPolicyQualifierType : int {
		/// <summary>
		/// Qualifier contains a URI
		/// </summary>
		spqtURI = 0,
		/// <summary>
		/// Qualifier contains a user notice
		/// </summary>
		spqtUserNotice = 1,
		/// <summary>
		/// Qualifier contains a custom structure which is not CMS or ASN.1 specific
		/// </summary>
		spqtCustom = 2,
	}
	#endregion

}
