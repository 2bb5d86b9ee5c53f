/*
 * Declares fixed byte-array constants, each made from a text identifier shaped like a mail address
 * under one shared domain. The field names group them into certificate entries, a long run of
 * P7-prefixed options, one prefix-style value and one request-data identifier. Nothing here reads
 * or checks the values; the literal text is the whole definition.
 */
namespace SBDCPKIConstants
{
	using System.Runtime.InteropServices;
	using SBConstants;
	#region Import Section
	
	
	#endregion
	
	#region Used Types
	#endregion
	
	#region Global Constants
	
	/// <summary>
	/// Holds only static readonly fields, so each constant is built once when the class is first
	/// used and cannot be reassigned afterwards.
	/// </summary>
	[ComVisible(true)]
	public class __Global 
	{
		/// <summary>
		/// Each string literal is turned into a TByteArrayConst at assignment. Editing the text
		/// changes the value that every user of the field sees, and old data carrying the former
		/// text would no longer match.
		/// </summary>
		public static readonly TByteArrayConst SB_OID_DC_CERTIFICATE = "certificate@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_SIGNING_CERTIFICATE = "signing-certificate@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_SIGNING_CERT_INFO = "signing-cert-info@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_REQUESTED_CERTIFICATES = "requested-certificates@secureblackbox.com";
		/// <summary>
		/// From here the field names carry a P7 prefix and the texts a matching dcp7 prefix. The
		/// pairing is only a naming pattern that nothing in the code checks.
		/// </summary>
		public static readonly TByteArrayConst SB_OID_DC_P7_SIGNING_TIME = "dcp7signingtime@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_CONTENT_TYPE = "dcp7contenttype@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INCLUDE_CERTIFICATES = "dcp7includecerts@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INCLUDE_CHAIN = "dcp7includechain@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_TIMESTAMP = "dcp7timestamp@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_USE_GENERALIZED_TIME_FORMAT = "dcp7usegentimeformat@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_USE_UNDEF_SIZE = "dcp7useundefsize@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_SIGNED_ATTRIBUTES = "dcp7signedattrs@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_UNSIGNED_ATTRIBUTES = "dcp7unsignedattrs@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INSERT_MESSAGE_DIGESTS = "dcp7insertmd@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INSERT_CONTENT_TYPE = "dcp7insertct@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INSERT_SIGNINGCERT_ATTR = "dcp7insertsigningcert@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_FORCE_SIGNINGCERT_V2 = "dcp7forcesigningcertv2@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INCLUDE_CRLS = "dcp7includecrls@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INCLUDE_REVINFO_TO_ATTRS = "dcp7includerevinfotoattrs@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_IGNORE_TIMESTAMP_FAILURE = "dcp7ignoretsfailure@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_NO_OUTER_CONTENT_INFO = "dcp7noouterci@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INSERT_SIGNING_TIME = "dcp7insertsigningtime@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_USE_IMPLICIT_CONTENT = "dcp7useimplcontent@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_TIMESTAMP_SERVICE_ID = "dcp7tssid@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_TIMESTAMP_HASH_ALGORITHM = "dcp7tshashalg@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_SGNDATA_VERSION = "dcp7sgndataversion@secureblackbox.com";
		/// <summary>
		/// Its text alone ends in a hyphen. That trailing character is part of the constant and
		/// must stay if the value is edited.
		/// </summary>
		public static readonly TByteArrayConst SB_OID_DC_P7_CUSTOMOP_PFX = "dcp7customop@secureblackbox.com-";
		
		
		/// <summary>
		/// Set apart from the P7 group; its name and text follow neither prefix.
		/// </summary>
		public static readonly TByteArrayConst SB_OID_DC_REQ_DATA = "dcrd@secureblackbox.com";
		
	}
	
	#endregion
	
	#region Global Variables
	
	#endregion
	#region Types declaration
	#endregion
	#region Class Forward declarations
	#endregion
	#region Class Unit
	/// <summary>
	/// Adds no members, so every constant is reachable through either Unit or __Global.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
	#endregion
}
