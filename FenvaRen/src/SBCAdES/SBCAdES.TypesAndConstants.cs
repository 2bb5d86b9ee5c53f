/*
 * Gathers the public CAdES vocabulary: a three-way signature validity result, three callback
 * shapes and a static class of constants. The callbacks take by ref whatever the handler is
 * expected to hand back, such as the signed hash or a replacement certificate validator. The
 * constants fall into three groups: bit flags for missing or misplaced signature elements, numeric
 * error codes built on one facility base, and message strings that are internal, so visible only
 * inside this assembly.
 */
using SBUtils;
using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBX509Ext;
using SBCRL;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using SBCMS;
using SBTSPClient;
using SBSHA;
using SBPublicKeyCrypto;
using SBRSA;
using SBConstants;
using SBCustomCertStorage;
using SBSHA;
using SBMD;
using SBDSA;
using SBOCSPClient;


namespace SBCAdES {
	#region Types

	// The attribute applies to the enum below; region directives between them are ignored by the
	// compiler.
	[ComVisible(true)]
	#region TSBCAdESSignatureValidity

	public enum TSBCAdESSignatureValidity : int {
		/// <summary>
		/// The signature is valid
		/// </summary>
		asvValid = 0,
		/// <summary>
		/// The signature is invalid
		/// </summary>
		asvInvalid = 1,
		/// <summary>
		/// The signature is valid, but validation info is not complete to meet the specified level's requirements
		/// </summary>
		asvIncomplete = 2,
	}
	#endregion

	// Hash comes in by value; the handler returns its signed form by assigning to SignedHash,
	// which is ref.
	[ComVisible(true)]
	#region TSBCAdESRemoteSignEvent

	public delegate void TSBCAdESRemoteSignEvent(object Sender, byte[] Hash, ref byte[] SignedHash);
	#endregion

	// CertValidator is ref, so the handler may replace the validator instance, not just configure
	// it.
	[ComVisible(true)]
	#region TSBCAdESCertValidatorPreparedEvent

	public delegate void TSBCAdESCertValidatorPreparedEvent(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert);
	#endregion

	// Validity and Reason arrive by value, so this handler can observe the outcome but not change
	// it.
	[ComVisible(true)]
	#region TSBCAdESCertValidatorFinishedEvent

	public delegate void TSBCAdESCertValidatorFinishedEvent(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason);
	#endregion

	#endregion Types

	[ComVisible(true)]
	public static class __Global {
		/// <summary>
		/// Each cerr value is a distinct power of two from 1 to 65536, so several can be OR-ed into
		/// one mask: cerrNoSignatureTimestamp | cerrNoRevocationValues gives 32 | 512 = 544, and
		/// (mask &amp; 512) != 0 then detects the second flag.
		/// </summary>
		public const int cerrUnknown = 1;
		public const int cerrNoMessageDigest = 2;
		public const int cerrNoContentType = 4;
		public const int cerrNoSigningCertificate = 8;
		public const int cerrNoSignaturePolicy = 16;
		public const int cerrNoSignatureTimestamp = 32;
		public const int cerrNoCertificateReferences = 64;
		public const int cerrNoRevocationReferences = 128;
		public const int cerrNoCertificateValues = 256;
		public const int cerrNoRevocationValues = 512;
		public const int cerrNoTimestampedValidationData = 1024;
		public const int cerrNoArchivalTimestamp = 2048;
		public const int cerrUnexpectedValidationElements = 4096;
		public const int cerrMissingValidationElements = 8192;
		public const int cerrInvalidATSHashIndex = 16384;
		public const int cerrNoSigningTime = 32768;
		public const int cerrMisplacedSigPolicyStore = 65536;
		/// <summary>
		/// 9472 is 0x2500; the codes below add small offsets to it, in groups 0x01 to 0x02 (9473 to
		/// 9474), 0x11 to 0x14 (9489 to 9492) and 0x21 to 0x24 (9505 to 9508).
		/// </summary>
		public const int ERROR_FACILITY_CADES = 9472;
		public const int SB_CADES_ERROR_NO_SIGNING_CERT = 9473;
		public const int SB_CADES_ERROR_NO_SIGNATURE = 9474;
		public const int SB_CADES_ERROR_CANT_MODIFIED_TIMESTAMPED_CONTENT = 9489;
		public const int SB_CADES_ERROR_TIMESTAMP_DOESNT_MATCH_SOURCE = 9490;
		public const int SB_CADES_ERROR_VALIDATION_INFO_INCOMPLETE = 9491;
		public const int SB_CADES_ERROR_C_MUST_CONTAIN_SIG_TIMESTAMP = 9492;
		public const int SB_CADES_ERROR_BAD_SIGNATURE_STATE = 9505;
		public const int SB_CADES_ERROR_CANT_UPGRADE_SIGNATURE_LEVEL = 9506;
		public const int SB_CADES_ERROR_CANT_UPGRADE_TO_SAME_LEVEL = 9507;
		public const int SB_CADES_ERROR_ONLY_ARCHIVAL_TIMESTAMP_ALLOWED = 9508;
		internal const string SChainValidationFailed = "Chain validation failed";
		internal const string SBadSignatureState = "Bad signature state";
		internal const string SCannotUpgradeTToT = "Cannot upgrade CAdES-T signature to CAdES-T subtype";
		internal const string SCMustContainSigTimestamp = "CAdES-C signature MUST contain a signature timestamp attribute";
		internal const string SXMustContainCertAndRevRefs = "CAdES-X signature MUST contain complete certificate and revocation references";
		internal const string SSigningCertNotFound = "Signing certificate not found";
		internal const string SNoSignatureFound = "No signature object found";
		internal const string SValidationInformationIncomplete = "Collected validation information is not complete";
		internal const string SCannotModifyValidationTimestampedSignature = "Cannot modify a signature that contains validation timestamps";
		internal const string STimestampDoesNotMatchSource = "Timestamp does not match the timestamped source";
		internal const string SSignatureCannotBeUpgradedToLevel = "Signature cannot be upgraded to the specified level";
		internal const string SOnlyArchivalTimestampsAreAccepted = "Only archival timestamps (version 1-3) are accepted by this method";
	}
}
