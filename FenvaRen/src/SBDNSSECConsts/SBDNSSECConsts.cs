/*
 * Defines the numeric codes and message templates shared by the DNSSEC code: algorithm and digest
 * identifiers carried in signature and key records, result codes for name lookups and for
 * signature verification, error codes for record handling, and format strings for error messages.
 * The codes sit in separate numeric blocks. Lookup results run from 42752 to 42755, verification
 * results from 42768 to 42782, record errors from 42800 to 42817, and handler, timeout and
 * security errors start at 42832. Success is 0 for both lookups and verification, so it lies
 * outside every block.
 */
using System;

namespace SBDNSSECConsts
{
	/// <summary>
	/// The constants are declared on __Global, and Unit at the end derives from it, so the same
	/// members can be reached through either class name.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		// DS algorithms 
		public const int SB_DNS_ALGORITHM_RSAMD5 = 1;

		public const int SB_DNS_ALGORITHM_DH = 2;

		public const int SB_DNS_ALGORITHM_DSASHA1 = 3;

		public const int SB_DNS_ALGORITHM_RSASHA1 = 5;

		public const int SB_DNS_ALGORITHM_DSA_NSEC3_SHA1 = 6;

		public const int SB_DNS_ALGORITHM_RSASHA1_NSEC3_SHA1 = 7;

		public const int SB_DNS_ALGORITHM_RSASHA256 = 8;

		/// <summary>
		/// Values 4, 9 and 11 have no constant here, so a switch that lists only the named
		/// algorithm values sends them to its default branch.
		/// </summary>
		public const int SB_DNS_ALGORITHM_RSASHA512 = 10;

		public const int SB_DNS_ALGORITHM_ECC_GOST = 12;

		public const int SB_DNS_ALGORITHM_ECDSAP256SHA256 = 13;

		public const int SB_DNS_ALGORITHM_ECDSAP384SHA384 = 14;

		public const int SB_DNS_ALGORITHM_ED25519 = 15;

		public const int SB_DNS_ALGORITHM_ED448 = 16;

		/// <summary>
		/// Verify in TElDNSResourceRecordSet has no case for 252–254 or for 15–16, so signatures
		/// using them fall to its default branch and yield SB_DNS_VERIFY_UNKNOWN_ALGORITHM (42773).
		/// </summary>
		public const int SB_DNS_ALGORITHM_INDIRECT = 252;

		public const int SB_DNS_ALGORITHM_PRIVATEDNS = 253;

		public const int SB_DNS_ALGORITHM_PRIVATEOID = 254;

		// DS digests 
		public const int SB_DNS_DIGEST_SHA1 = 1;

		/// <summary>
		/// Digest codes form their own small numbering, so the value 1 here does not mean the same
		/// as algorithm value 1.
		/// </summary>
		public const int SB_DNS_DIGEST_SHA256 = 2;

		// Base codes for errors 
		public const int SB_DNS_CODE_BASE = 42752;

		public const int SB_DNS_RESULT_SUCCESS = 0;

		// DNS lookup results 
		public const int SB_DNS_RESULT_FIRST = 42752;

		/// <summary>
		/// FIRST and LAST are the inclusive ends of the four lookup codes, and each is an alias of
		/// a real code: FIRST is NAME_NOT_FOUND and LAST is TIMEOUT.
		/// </summary>
		public const int SB_DNS_RESULT_LAST = 42755;

		public const int SB_DNS_RESULT_NAME_NOT_FOUND = 42752;

		public const int SB_DNS_RESULT_INFO_NOT_FOUND = 42753;

		public const int SB_DNS_RESULT_SERVER_FAILURE = 42754;

		public const int SB_DNS_RESULT_TIMEOUT = 42755;

		public const int SB_DNS_VERIFY_SUCCESS = 0;

		/// <summary>
		/// FIRST aliases NO_SIGNATURE and LAST (42782) aliases BOGUS, which bounds fifteen
		/// verification codes.
		/// </summary>
		public const int SB_DNS_VERIFY_FIRST = 42768;

		public const int SB_DNS_VERIFY_NO_SIGNATURE = 42768;

		public const int SB_DNS_VERIFY_NO_SIGNED_RECORDS = 42769;

		public const int SB_DNS_VERIFY_INVALID_SIGNER = 42770;

		public const int SB_DNS_VERIFY_SIGNATURE_EXPIRED = 42771;

		public const int SB_DNS_VERIFY_SIGNATURE_NOT_YET_VALID = 42772;

		public const int SB_DNS_VERIFY_UNKNOWN_ALGORITHM = 42773;

		public const int SB_DNS_VERIFY_NO_KEY = 42774;

		public const int SB_DNS_VERIFY_INVALID_KEY = 42775;

		public const int SB_DNS_VERIFY_INVALID_SIGNATURE = 42776;

		public const int SB_DNS_VERIFY_FAILED = 42777;

		public const int SB_DNS_VERIFY_NOT_CHECKED = 42778;

		public const int SB_DNS_VERIFY_TIMEOUT = 42779;

		public const int SB_DNS_VERIFY_INSECURE = 42780;

		public const int SB_DNS_VERIFY_INDETERMINATE = 42781;

		public const int SB_DNS_VERIFY_BOGUS = 42782;

		public const int SB_DNS_VERIFY_LAST = 42782;

		// DNS record handling errors 
		public const int SB_DNS_ERROR_BASE = 42800;

		public const int SB_DNS_OUT_OF_BUFFER = 42800;

		public const int SB_DNS_INVALID_MESSAGE_SIZE = 42801;

		public const int SB_DNS_INVALID_RESOURCE_TYPE = 42802;

		public const int SB_DNS_INVALID_OPERATION_CODE = 42803;

		public const int SB_DNS_INVALID_RESPONSE_CODE = 42804;

		public const int SB_DNS_UNKNOWN_QUESTION_CLASS = 42805;

		public const int SB_DNS_INVALID_IPv4_DATA_SIZE = 42806;

		public const int SB_DNS_INVALID_IPv6_DATA_SIZE = 42807;

		public const int SB_DNS_INVALID_INDEX = 42808;

		public const int SB_DNS_INVALID_WKS_DATA_SIZE = 42809;

		public const int SB_DNS_INVALID_PUBLIC_KEY_DATA_SIZE = 42810;

		public const int SB_DNS_INVALID_SIGNATURE_DATA_SIZE = 42811;

		public const int SB_DNS_INVALID_DELEGATION_SIGNER_DATA_SIZE = 42812;

		public const int SB_DNS_INVALID_SERVICE_LOCATION_FORMAT = 42813;

		public const int SB_DNS_SIGNATURE_NOT_FOUND = 42814;

		public const int SB_DNS_NO_RESOURCE_DATA = 42815;

		public const int SB_DNS_INVALID_IPv4_ADDRESS = 42816;

		public const int SB_DNS_INVALID_IPv6_ADDRESS = 42817;

		public const int SB_DNS_ERROR_UNASSIGNED_HANDLER = 42832;

		public const int SB_DNS_ERROR_TIMEOUT = 42833;

		public const int SB_DNS_ERROR_SECURITY_FAILURE = 42834;

		/// <summary>
		/// The messages use composite-format placeholders for string.Format. The {0} and {1} slots
		/// take the offset and the buffer size, in that order.
		/// </summary>
		public const string SDNSErrorOutOfBuffer = "Out of buffer. Offset: {0}. Buffer size: {1}";

		/// <summary>
		/// Twelve bytes is the size of the fixed DNS message header, so anything shorter cannot be
		/// parsed.
		/// </summary>
		public const string SDNSErrorInvalidMessageSize = "Invalid DNS message size: {0} (expected at least 12 bytes)";

		/// <summary>
		/// Both placeholders format the same argument, the second as four lowercase hex digits. For
		/// example, 255 gives "Unknown question class: 255 (0x00ff)".
		/// </summary>
		public const string SDNSErrorUnknownQuestionClass = "Unknown question class: {0} (0x{0:x4})";

		public const string SDNSErrorInvalidIPv4DataSize = "Invalid IPv4 (A) record data size: {0} (expected 4 bytes)";

		public const string SDNSErrorInvalidIPv6DataSize = "Invalid IPv6 (AAAA) record data size: {0} (expected 16 bytes)";

		public const string SDNSErrorInvalidIndex = "Invalid index value: {0}";

		public const string SDNSErrorInvalidWKSDataSize = "Invalid Well-Known-Service (WKS) record data size: {0} (expected at least 5 bytes)";

		public const string SDNSErrorInvalidPublicKeyDataSize = "Invalid Public Key (DNSKEY) record data size: {0} (expected at least 4 bytes)";

		/// <summary>
		/// The minimum sizes named in these messages are the fixed-field lengths that each record
		/// type needs before its variable part.
		/// </summary>
		public const string SDNSErrorInvalidSignatureDataSize = "Invalid Signature (RRSIG) record data size: {0} (expected at least 19 bytes)";

		public const string SDNSErrorInvalidDelegationSignerDataSize = "Invalid Delegation Signer (DS) record data size: {0} (expected at least 4 bytes)";

		public const string SDNSErrorInvalidServiceLocationFormat = "Invalid Service Location name format: {0} (expected _SERVICE._PROTOCOL.DOMAIN.NAME)";

		public const string SDNSErrorInvalidIPv4Address = "Invalid IPv4 address: {0}";

		public const string SDNSErrorInvalidIPv6Address = "Invalid IPv6 address or unsupported format: {0}";

		public const string SDNSErrorInvalidVerificationCode = "Invalid verification code: {0}";

		public const string SDNSErrorSecurityFailure = "Host name was resolved with unacceptable security status: {0}";

		public const string SDNSErrorInvalidSecurityStatus = "Invalid security status: {0}";

		/// <summary>
		/// These three messages take no arguments.
		/// </summary>
		public const string SDNSErrorInvalidResourceType = "Invalid resource type";

		public const string SDNSErrorInvalidOperationCode = "Invalid operation code";

		public const string SDNSErrorInvalidResponseCode = "Invalid response code";

		public const string SDNSErrorSocketError = "Socket error %d";

		public const string SDNSErrorSocketTimeout = "Socket timed out";

		public const string SDNSErrorSignatureNotFound = "The signature not found in the message";

		public const string SDNSErrorNoResourceData = "No resource data to store into the stream";

		public const string SDNSErrorNoServers = "DNS server(s) not specified";

		public const string SDNSErrorVerifyFailure = "Internal error while verifying signatures";

		public const string SDNSErrorUnassignedHandler = "DNS key validation handler is not assigned. Please handle the OnDNSKeyValidate event and implement proper key validation code there.";

		public const string SDNSErrorTimeout = "Timeout occured while resolving a host name";
	}

	/// <summary>
	/// Unit adds no members of its own.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
}
