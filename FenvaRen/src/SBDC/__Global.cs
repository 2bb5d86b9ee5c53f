/*
 * Holds the DC module's constants: error codes, signature type and parameter names, and operation
 * and certificate-option strings. It also provides helpers that turn booleans, operation kinds and
 * requested-certificate options into text and back. DCStrToBool and its UTF-8 byte-array wrapper
 * return a caller default on input they don't recognize, while StrToBoolean throws instead.
 * Operation and certificate-option parsing lowercases both sides before comparing, so matching
 * ignores case. Unrecognized operations become dcUnknown, and unrecognized certificate options
 * become rcoNone.
 */
using SBConstants;
using SBStrUtils;
using SBUtils;
namespace SBDC
{
	[System.Runtime.InteropServices.ComVisible(true)]public class __Global
	{
		/// <summary>
		/// Each error code below is this facility value plus 1 through 5, for example 131073 =
		/// 131072 + 1.
		/// </summary>
		public const int ERROR_FACILITY_DC = 131072;
		public const int SB_DC_ERROR_BAD_ASYNC_STATE = 131073;
		public const int SB_DC_ERROR_BAD_ASYNC_DATA = 131074;
		public const int SB_DC_ERROR_REMOTE_ERROR = 131075;
		public const int SB_DC_ERROR_DC_MODULE_UNAVAILABLE = 131076;
		public const int SB_DC_ERROR_REQUEST_UNAUTHENTICATED = 131077;
		
		public const string SB_AST_STANDARD = "standard";
		public const string SB_ASST_PKCS1SIG = "pkcs1sig";
		public const string SB_ASST_PKCS7SIG = "pkcs7sig";
		
		public const string SB_DC_SIGTYPE_PKCS1 = "pkcs1";
		public const string SB_DC_SIGPARAM_HASHALG = "HashAlg";
		public const string SB_DC_SIGPARAM_SIGNING_CERTIFICATE = "SigningCertificate";
		public const string SB_DC_SIGPARAM_OTHER_CERTIFICATE = "OtherCertificate";
		
		internal const string SInvalidFormat = "Invalid format";
		internal const string SDocumentElementExpected = "Document element expected";
		internal const string SRequiredNodeNotFound = "Required node not found";
		internal const string SUnsupportedMessageType = "Unsupported message type";
		internal const string SBadBooleanValue = "Bad boolean value";
		internal const string SBadObjectType = "Bad object type";
		internal const string SBadStateFormat = "Bad asynchronous state format";
		internal const string SEncodingObjectNotFound = "Encoding object not found";
		
		
		
		
		/// <summary>
		/// Both tables list the same four options in the same order, so position i in one pairs
		/// with position i in the other.
		/// </summary>
		public static readonly byte[] SB_DC_REQUESTED_CERTIFICATES_OPTION_TO_CODE = new byte[]{(byte) TSBDCRequestedCertificatesOption.rcoNone, (byte) TSBDCRequestedCertificatesOption.rcoSigningOnly, (byte) TSBDCRequestedCertificatesOption.rcoChain, (byte) TSBDCRequestedCertificatesOption.rcoAllAvailable};
		
		public static readonly TSBDCRequestedCertificatesOption[] SB_DC_REQUESTED_CERTIFICATES_OPTION_FROM_CODE = new TSBDCRequestedCertificatesOption[]{TSBDCRequestedCertificatesOption.rcoNone, TSBDCRequestedCertificatesOption.rcoSigningOnly, TSBDCRequestedCertificatesOption.rcoChain, TSBDCRequestedCertificatesOption.rcoAllAvailable};
		internal const string OP_STR_RAWSIGN = "Sign.Raw";
		internal const string OP_STR_PKCS7SIGN = "Sign.PKCS7";
		internal const string OP_STR_UNKNOWN = "Unknown";
		
		/// <summary>
		/// RequestedCertificatesToStr and StrToRequestedCertificates spell these words as literals
		/// instead of using the constants, so renaming one needs the same change in both places.
		/// </summary>
		internal const string RC_STR_NONE = "None";
		internal const string RC_STR_SIGNING_ONLY = "Signing";
		internal const string RC_STR_CHAIN = "Chain";
		internal const string RC_STR_ALL = "All";
		internal const string RC_STR_UNKNOWN = "Unknown";
		
		
		/// <summary>
		/// Gives the lowercase words "true" and "false", the exact forms DCStrToBool matches.
		/// </summary>
		public static string DCBoolToStr(bool B)
		{
			string Result;
			if (B)
			{
				Result = "true";
			}
			else
			{
				Result = "false";
			}
			return Result;
		}
		
		/// <summary>
		/// Only text that StringEquals matches to "true" or "false" is recognized, and anything
		/// else yields Def, so DCStrToBool("yes", true) returns true.
		/// </summary>
		public static bool DCStrToBool(string S, bool Def)
		{
			bool Result;
			if (SBStrUtils.__Global.StringEquals(S, "true"))
			{
				Result = true;
			}
			else if (SBStrUtils.__Global.StringEquals(S, "false"))
			{
				Result = false;
			}
			else
			{
				Result = Def;
			}
			return Result;
		}
		
		/// <summary>
		/// Encodes the word form as UTF-8, so true becomes the four bytes of "true".
		/// </summary>
		public static byte[] DCBoolToByteArray(bool B)
		{
			byte[] Result;
			Result = SBStrUtils.__Global.StrToUTF8(DCBoolToStr(B));
			return Result;
		}
		
		/// <summary>
		/// Decodes the bytes as UTF-8 and applies the same default rule as DCStrToBool.
		/// </summary>
		public static bool DCByteArrayToBool(byte[] S, bool Def)
		{
			bool Result;
			Result = DCStrToBool(SBStrUtils.__Global.UTF8ToStr(S), Def);
			return Result;
		}
		
		/// <summary>
		/// Process-wide counter shared by all callers and advanced by TickCounter.
		/// </summary>
		internal static long G_TickCounter = 0;
		
		
		
		internal static void TickCounter()
		{
			G_TickCounter++;
		}
		
		internal static string BooleanToStr(bool V)
		{
			string Result;
			// Index 1 is used for true and 0 for false, so the spelling depends on the order of
			// BooleanStrings.
			Result = SBConstants.Unit.BooleanStrings[(V)?1:0];
			return Result;
		}
		
		/// <summary>
		/// Lowercases the input first, so "TRUE" and "False" are accepted, unlike the
		/// default-returning DCStrToBool. Any other value throws EElDCMessageError with
		/// SBadBooleanValue.
		/// </summary>
		internal static bool StrToBoolean(string S)
		{
			bool Result;
			string LowerS;
			LowerS = SBStrUtils.__Global.LowerCase(S);
			if (LowerS == "true")
			{
				Result = true;
			}
			else if (LowerS == "false")
			{
				Result = false;
			}
			else
			{
				throw new EElDCMessageError(SBDC.__Global.SBadBooleanValue);
			}
			return Result;
		}
		
		
		
		/// <summary>
		/// Any value other than the two signing kinds, dcUnknown included, yields "Unknown".
		/// </summary>
		internal static string OperationTypeToStr(TSBDCOperation Op)
		{
			string Result;
			if (Op == TSBDCOperation.dcRawSign)
			{
				Result = OP_STR_RAWSIGN;
			}
			else if (Op == TSBDCOperation.dcPKCS7Sign)
			{
				Result = OP_STR_PKCS7SIGN;
			}
			else
			{
				Result = OP_STR_UNKNOWN;
			}
			return Result;
		}
		
		
		
		/// <summary>
		/// Both sides are lowercased, so "sign.raw" gives dcRawSign and "SIGN.PKCS7" gives
		/// dcPKCS7Sign. "Unknown" or any other text gives dcUnknown, so dcUnknown survives a round
		/// trip.
		/// </summary>
		internal static TSBDCOperation StrToOperationType(string Op)
		{
			TSBDCOperation Result;
			if (SBUtils.Unit.CompareStr(SBStrUtils.__Global.LowerCase(Op), SBStrUtils.__Global.LowerCase(OP_STR_RAWSIGN)) == 0)
			{
				Result = TSBDCOperation.dcRawSign;
			}
			else if (SBUtils.Unit.CompareStr(SBStrUtils.__Global.LowerCase(Op), SBStrUtils.__Global.LowerCase(OP_STR_PKCS7SIGN)) == 0)
			{
				Result = TSBDCOperation.dcPKCS7Sign;
			}
			else
			{
				Result = TSBDCOperation.dcUnknown;
			}
			return Result;
		}
		
		internal static string RequestedCertificatesToStr(TSBDCRequestedCertificatesOption Rc)
		{
			string Result;
			switch (Rc)
			{
				
				case TSBDCRequestedCertificatesOption.rcoNone: 
					Result = "None";
					break;
				
				case TSBDCRequestedCertificatesOption.rcoSigningOnly: 
					Result = "Signing";
					break;
				
				case TSBDCRequestedCertificatesOption.rcoChain: 
					Result = "Chain";
					break;
				
				case TSBDCRequestedCertificatesOption.rcoAllAvailable: 
					Result = "All";
					break;
				
				// Reached only for values outside the four named options.
				default: 
					Result = "Unknown";
					break;
				
			}
			return Result;
		}
		
		/// <summary>
		/// For example "CHAIN" gives rcoChain. Unrecognized text, including the "Unknown" that
		/// RequestedCertificatesToStr emits for out-of-range values, falls back to rcoNone.
		/// </summary>
		internal static TSBDCRequestedCertificatesOption StrToRequestedCertificates(string Rc)
		{
			TSBDCRequestedCertificatesOption Result;
			if (SBUtils.Unit.CompareStr(SBStrUtils.__Global.LowerCase(Rc), SBStrUtils.__Global.LowerCase("None")) == 0)
			{
				Result = TSBDCRequestedCertificatesOption.rcoNone;
			}
			else if (SBUtils.Unit.CompareStr(SBStrUtils.__Global.LowerCase(Rc), SBStrUtils.__Global.LowerCase("Signing")) == 0)
			{
				Result = TSBDCRequestedCertificatesOption.rcoSigningOnly;
			}
			else if (SBUtils.Unit.CompareStr(SBStrUtils.__Global.LowerCase(Rc), SBStrUtils.__Global.LowerCase("Chain")) == 0)
			{
				Result = TSBDCRequestedCertificatesOption.rcoChain;
			}
			else if (SBUtils.Unit.CompareStr(SBStrUtils.__Global.LowerCase(Rc), SBStrUtils.__Global.LowerCase("All")) == 0)
			{
				Result = TSBDCRequestedCertificatesOption.rcoAllAvailable;
			}
			else
			{
				Result = TSBDCRequestedCertificatesOption.rcoNone;
			}
			return Result;
		}
		
		
		
	}
	/// <summary>
	/// Declares no members, so it exposes the same statics as __Global under another name.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]public class Unit : SBDC.__Global
	{
	}
}
