/*
 * Provides the U2F building blocks shared by client and server code: error codes and message
 * texts, builders and parsers for the binary register and authenticate messages exchanged with a
 * token, JSON builders and parsers for client data, challenges and JS API requests and responses,
 * and ECDSA checks of registration and authentication signatures. Binary traffic flows from
 * U2FFormat*RequestMessage into U2FFormatRequestMessageFrame, and replies pass through
 * U2FGetStatusCodeFromResponseMessageFrame and U2FParse*ResponseMessage before
 * U2FVerify*Signature. Each U2FJSONLoadU2F* function resets its ref outputs, rejects a wrong
 * "type" string and returns the JS API version it detected. The matching save functions take that
 * version back to choose the field layout. The class holds only constants, so calls share no state
 * beyond the lists and keys the caller passes in.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace SBU2FCommon
{
	/// <summary>
	/// Static container for the U2F constants and routines; ComVisible exposes it to COM clients as
	/// well.
	/// </summary>
	[ComVisible(true)]
	public class __Global
	{
	#region Const definitions
		/// <summary>
		/// Facility base for every U2F error code: a code is this base plus a group flag plus a
		/// small index, e.g. 0x22000 + 0x800 + 0x01 = 0x22801.
		/// </summary>
		public const int ERROR_FACILITY_U2F = 139264; //0x22000
		
	#region Error flags
		/// <summary>
		/// Group flag for the SB_U2F_ERROR_* codes that the parsing and verification routines raise
		/// through EElU2FError and EElU2FJSAPIError.
		/// </summary>
		public const int ERROR_U2F_ERROR_FLAG = 2048; //0x800
		/// <summary>
		/// Group flag for server-side verification results, giving codes of the form 0x229xx.
		/// </summary>
		public const int ERROR_U2F_SERVER_ERROR_FLAG = 2304; //0x900
		/// <summary>
		/// The server flag plus 0x30; adding a JS API error number from 1 to 5 yields the
		/// SB_U2F_SERVER_ERROR_CLIENT_* codes produced by U2FJSAPIErrorToServerError.
		/// </summary>
		public const int ERROR_U2F_SERVER_ERROR_CLIENT_JSAPI_ERROR_FLAG = 2352; //0x930
		/// <summary>
		/// Group flag for client and device errors, giving codes of the form 0x22Axx.
		/// </summary>
		public const int ERROR_U2F_CLIENT_ERROR_FLAG = 2560; //0xA00
	#endregion
		
	#region U2F Errors
		public const int SB_U2F_ERROR_INDEX_OUT_OF_BOUNDS = 141313; //0x22801
		public const int SB_U2F_ERROR_INVALID_REGISTRATION_RESPONSE_DATA = 141314; //0x22802
		public const int SB_U2F_ERROR_REGISTRATION_RESPONSE_DATA_TOO_SMALL = 141315; //0x22803
		public const int SB_U2F_ERROR_AUTH_RESPONSE_DATA_TOO_SMALL = 141316; //0x22804
		public const int SB_U2F_ERROR_ATTESTATION_CERTIFICATE_PARSE_FAILED = 141317; //0x22805
		public const int SB_U2F_ERROR_INVALID_ATTESTATION_CERTIFICATE_TYPE = 141318; //0x22806
		public const int SB_U2F_ERROR_INVALID_USER_PUBLIC_KEY = 141319; //0x22807
		public const int SB_U2F_ERROR_NO_RESPONSE_DATA = 141320; //0x22808
		public const int SB_U2F_ERROR_INVALID_U2F_REGISTER_REQUEST_TYPE = 141321; //0x22809
		public const int SB_U2F_ERROR_INVALID_U2F_REGISTER_RESPONSE_TYPE = 141322; //0x2280A
		public const int SB_U2F_ERROR_INVALID_U2F_AUTH_REQUEST_TYPE = 141323; //0x2280B
		public const int SB_U2F_ERROR_INVALID_U2F_AUTH_RESPONSE_TYPE = 141324; //0x2280C
		public const int SB_U2F_ERROR_INVALID_USER_CLASS = 141324; //0x2280C
	#endregion
	
	#region U2F Server Errors
		public const int SB_U2F_SERVER_ERROR_OK = 0;
		public const int SB_U2F_SERVER_ERROR_NO_USERINFO = 141569; //0x22901
		public const int SB_U2F_SERVER_ERROR_WRONG_CLIENT_DATATYPE = 141570; //0x22902
		public const int SB_U2F_SERVER_ERROR_UNKNOWN_CHALLENGE = 141571; //0x22903
		public const int SB_U2F_SERVER_ERROR_WRONG_APPID = 141572; //0x22904
		public const int SB_U2F_SERVER_ERROR_INVALID_SIGNATURE = 141573; //0x22905
		public const int SB_U2F_SERVER_ERROR_ATTESTATION_CERT_NOT_VALID = 141574; //0x22906
		public const int SB_U2F_SERVER_ERROR_ATTESTATION_CERT_NOT_ACCEPTED = 141575; //0x22907
		public const int SB_U2F_SERVER_ERROR_KEY_ALREADY_REGISTERED = 141576; //0x22908
		public const int SB_U2F_SERVER_ERROR_UNKNOWN_KEY = 141577; //0x22909
		public const int SB_U2F_SERVER_ERROR_AUTH_REPLAY_DETECTED = 141578; //0x2290A
		public const int SB_U2F_SERVER_ERROR_BAD_RESPONSE = 141579; //0x2290B
		public const int SB_U2F_SERVER_ERROR_BAD_CLIENT_DATA = 141580; //0x2290C
		public const int SB_U2F_SERVER_ERROR_BAD_SIGNATURE = 141581; //0x2290D
		public const int SB_U2F_SERVER_ERROR_BAD_REGISTRATION_DATA = 141582; //0x2290E
		public const int SB_U2F_SERVER_ERROR_BAD_SIGNATURE_DATA = 141583; //0x2290F
	#endregion
	
	#region U2F JS API Error codes
		/// <summary>
		/// Raw errorCode values as carried in a JSON responseData object; they lie outside the
		/// facility range until U2FJSAPIErrorToServerError maps them into it.
		/// </summary>
		public const int SB_U2F_JSAPI_ERROR_OK = 0;
		public const int SB_U2F_JSAPI_ERROR_OTHER_ERROR = 1;
		public const int SB_U2F_JSAPI_ERROR_BAD_REQUEST = 2;
		public const int SB_U2F_JSAPI_ERROR_CONFIGURATION_UNSUPPORTED = 3;
		public const int SB_U2F_JSAPI_ERROR_DEVICE_INELIGIBLE = 4;
		public const int SB_U2F_JSAPI_ERROR_TIMEOUT = 5;
	#endregion
	
	#region U2F Server Client Errors
		/// <summary>
		/// Each one is facility + client JS API flag + the JS API number, e.g. 0x22000 + 0x930 + 2
		/// = 0x22932 for BAD_REQUEST.
		/// </summary>
		public const int SB_U2F_SERVER_ERROR_CLIENT_OTHER_ERROR = 141617; //0x22931
		public const int SB_U2F_SERVER_ERROR_CLIENT_BAD_REQUEST = 141618; //0x22932
		public const int SB_U2F_SERVER_ERROR_CLIENT_CONFIGURATION_UNSUPPORTED = 141619; //0x22933
		public const int SB_U2F_SERVER_ERROR_CLIENT_DEVICE_INELIGIBLE = 141620; //0x22934
		public const int SB_U2F_SERVER_ERROR_CLIENT_TIMEOUT = 141621; //0x22935
	#endregion
	
	#region U2F Client Errors
		public const int SB_U2F_CLIENT_ERROR_DEVICE_NOT_OPEN = 141825; //0x22A01
		public const int SB_U2F_CLIENT_ERROR_WINK_NOT_SUPPORTED = 141826; //0x22A02
		public const int SB_U2F_CLIENT_ERROR_INVALID_DEVICE_LOCK_TIME = 141827; //0x22A03
		public const int SB_U2F_CLIENT_ERROR_DEVICE_REPORTED_ERROR = 141828; //0x22A04
		public const int SB_U2F_CLIENT_ERROR_NO_REGISTERED_DEVICE_FOUND = 141829; //0x22A05
		public const int SB_U2F_CLIENT_ERROR_NO_U2F_DEVICES = 141830; //0x22A06
		public const int SB_U2F_CLIENT_ERROR_U2F_DEVICE_NOT_CHOSEN = 141831; //0x22A07
		public const int SB_U2F_CLIENT_ERROR_UNSUPPORTED_PROTOCOL_VERSION = 141832; //0x22A08
	#endregion
	
		public const int MAX_U2F_DEVICE_LOCK_TIME = 30000;

	#region U2F Protocol Constants
		/// <summary>
		/// Command bytes that U2FFormatRequestMessageFrame places in byte 1 of a request frame.
		/// </summary>
		public const int U2F_CMD_REGISTER = 1;
		public const int U2F_CMD_AUTHENTICATE = 2;
		public const int U2F_CMD_VERSION = 3;
		public const int U2F_CMD_CHECK_REGISTER = 4;
		public const int U2F_CMD_AUTHENTICATE_BATCH = 5;
		
		/// <summary>
		/// Vendor command range; the value 255 of U2F_CMD_VENDOR_LAST also serves as the one-byte
		/// mask when U2FFormatRequestMessageFrame splits the length.
		/// </summary>
		public const int U2F_CMD_VENDOR_FIRST = 192; //0xC0
		public const int U2F_CMD_VENDOR_LAST = 255; //0xFF
		
		/// <summary>
		/// Required value of byte 0 of a registration response; U2FParseRegistrationResponseMessage
		/// throws on any other value.
		/// </summary>
		public const int U2F_REGISTER_ID = 5;
		public const int U2F_REGISTER_HASH_ID = 0;
		
		public const int U2F_AUTH_ENFORCE = 3;
		public const int U2F_AUTH_CHECK_ONLY = 7;
		/// <summary>
		/// Bit 0 of a user-presence byte, such as the one U2FParseAuthResponseMessage returns and
		/// U2FVerifyAuthenticationSignature signs over.
		/// </summary>
		public const int U2F_AUTH_FLAG_TUP = 1;
		
		/// <summary>
		/// Status words a device appends as the last two bytes of a response;
		/// U2FGetStatusCodeFromResponseMessageFrame reads them and U2FStatusCodeToMessage gives
		/// text for the four error words.
		/// </summary>
		public const int U2F_SW_NO_ERROR = 36864; //0x9000
		public const int U2F_SW_WRONG_DATA = 27264; //0x6A80
		public const int U2F_SW_CONDITIONS_NOT_SATISFIED = 27013; //0x6985
		public const int U2F_SW_COMMAND_NOT_ALLOWED = 27014; //0x6986
		public const int U2F_SW_INS_NOT_SUPPORTED = 27904; //0x6D00
		
		/// <summary>
		/// Values for the "typ" field of client data as written by U2FJSONFormatClientData.
		/// </summary>
		public const string U2F_REGISTER_TYPE = "navigator.id.finishEnrollment";
		public const string U2F_AUTHENTICATE_TYPE = "navigator.id.getAssertion";
		
		public const string U2F_VERSION = "U2F_V2";
		
		/// <summary>
		/// Bit flags summed into TElU2FUserKey.Transports; U2FJSONLoadRegisteredKey maps "bt",
		/// "ble", "nfc" and "usb" to them and U2FJSONSaveRegisteredKey maps them back.
		/// </summary>
		public const short uftBT = 1;
		public const short uftBLE = 2;
		public const short uftNFC = 4;
		public const short uftUSB = 8;

		/// <summary>
		/// JS API versions returned by the U2FJSONLoad* functions and passed as JSAPIVersion to the
		/// save functions; v1.0 keeps appID and challenge inside each sign request, while v1.1 puts
		/// them at top level and lists keys under registeredKeys.
		/// </summary>
		public const short U2F_JSAPI_v1_0 = 1;
		public const short U2F_JSAPI_v1_1 = 2;
	#endregion
	
	#region U2F Exception Messages
		/// <summary>
		/// The {0} entries are format strings that take one argument; the rest are fixed texts
		/// paired with the error codes above.
		/// </summary>
		public const string SFU2FIndexOutOfBounds = "Index out of bounds ({0}).";
		public const string SFU2FUnsupportedProtocolVersion = "Unsupported U2F protocol version: {0}";
		public const string SU2FDeviceNotOpened = "Device not opened";
		public const string SU2FClientWinkNotSupported = "Wink command not supported by the device";
		public const string SU2FInvalidLockTime = "Invalid lock time";
		public const string SU2FKeyOwnerDeviceNotFound = "No devices, registered on the server, have been found";
		public const string SU2FNoU2FDevices = "No U2F devices detected";
		public const string SU2FDeviceNotChosen = "U2F device not specified";
		public const string SU2FInvalidRegistrationResponseData = "Invalid registration response data";
		public const string SU2FRegistrationResponseDataTooSmall = "Registration response data is too small";
		public const string SU2FAuthResponseDataTooSmall = "Authentication response data is too small";
		public const string SU2FAttestationCertificateParseFailed = "Failed to parse attestation certificate in registration response";
		public const string SU2FInvalidAttestationCertificateType = "Invalid attestation certificate type";
		public const string SU2FInvalidUserPublicKey = "Invalid user public key";
		public const string SU2FMissingResponseData = "Response data is missing";
		public const string SU2FInvalidU2FRegisterRequestMessageType = "Invalid U2F register request message type";
		public const string SU2FInvalidU2FRegisterResponseMessageType = "Invalid U2F register response message type";
		public const string SU2FInvalidU2FSignRequestMessageType = "Invalid U2F sign request message type";
		public const string SU2FInvalidU2FSignResponseMessageType = "Invalid U2F sign response message type";
		
		/// <summary>
		/// Texts for device status words; SU2FStatusCode is a prefix that U2FStatusCodeToMessage
		/// joins with the text of any other status code.
		/// </summary>
		public const string SU2FStatusWrongData = "The request was rejected due to an invalid key handle";
		public const string SU2FStatusConditionsNotSatisfied = "The request was rejected due to test-of-user-presence being required";
		public const string SU2FStatusCommandNotAllowed = "Command not allowed";
		public const string SU2FStatusINSNotSupported = "INS value not supported";
		public const string SU2FStatusCode = "U2F error, status code: ";
	#endregion
	
		/// <summary>
		/// Byte sizes of binary message fields; U2F_EC_POINT_SIZE is the 0x04 prefix byte plus two
		/// 32-byte coordinates, which is how U2FVerifyAuthenticationSignature splits the user
		/// public key.
		/// </summary>
		internal const int U2F_EC_KEY_SIZE = 32;
		internal const int U2F_EC_POINT_SIZE = 65;
		internal const int U2F_MAX_KH_SIZE = 128;
		internal const int U2F_MAX_ATT_CERT_SIZE = 2048;
		internal const int U2F_MAX_EC_SIG_SIZE = 72;
		internal const int U2F_CTR_SIZE = 4;
		internal const int U2F_APPID_SIZE = 32;
		internal const int U2F_CHAL_SIZE = 32;
		internal const int U2F_POINT_UNCOMPRESSED = 0x04;
	#endregion
	
	#region U2F Protocol Functions
		/// <summary>
		/// Builds a request frame of Count + 7 bytes: a zero byte, Cmd, P1, P2, a 3-byte big-endian
		/// payload length, then Count bytes of RequestData taken from StartIndex.
		/// </summary>
		public static byte[] U2FFormatRequestMessageFrame(byte Cmd, byte P1, byte P2, byte[] RequestData, 
			int StartIndex, int Count)
		{
			byte[] Result = null;
			
			SBUtils.__Global.SetLength(ref Result, Count + 7);
			
			Result[0] = 0;
			Result[1] = Cmd;
			Result[2] = P1;
			Result[3] = P2;
			// Each length byte is masked to 8 bits; for Count = 300 (0x12C), bytes 4 to 6 become
			// 0x00, 0x01, 0x2C and the payload starts at index 7.
			Result[4] = (byte)((Count >> 16) & U2F_CMD_VENDOR_LAST);
			Result[5] = (byte)((Count >> 8) & U2F_CMD_VENDOR_LAST);
			Result[6] = (byte)(Count & U2F_CMD_VENDOR_LAST);
			
			// StartIndex + Count has to lie within RequestData, since the copy takes exactly Count
			// bytes.
			SBUtils.__Global.SBMove(RequestData, StartIndex, Result, 7, Count);
			
			return Result;
		}
		
		/// <summary>
		/// Returns the status word stored big-endian in the last two of the Count bytes that start
		/// at StartIndex; the response body lies before it.
		/// </summary>
		public static ushort U2FGetStatusCodeFromResponseMessageFrame(byte[] ResponseData, 
			int StartIndex, int Count)
		{
			ushort Result;
			
			// A reply shorter than two bytes has no status word, so it is reported as
			// U2F_SW_WRONG_DATA without reading the array.
			if (Count < 2)
				Result = U2F_SW_WRONG_DATA;
			else
				Result = SBUtils.__Global.GetWordBEFromByteArray(ResponseData, 
					StartIndex + Count - 2);
			
			return Result;
		}
		
		/// <summary>
		/// Maps a status word to text; U2F_SW_NO_ERROR has no case of its own, so it falls to the
		/// default branch like any unlisted word.
		/// </summary>
		public static string U2FStatusCodeToMessage(ushort StatusCode)
		{
			string Result;
			
			switch (StatusCode)
			{
				case U2F_SW_WRONG_DATA:
					Result = SU2FStatusWrongData;
					break;
				case U2F_SW_CONDITIONS_NOT_SATISFIED:
					Result = SU2FStatusConditionsNotSatisfied;
					break;
				case U2F_SW_COMMAND_NOT_ALLOWED:
					Result = SU2FStatusCommandNotAllowed;
					break;
				case U2F_SW_INS_NOT_SUPPORTED:
					Result = SU2FStatusINSNotSupported;
					break;
				default:
					// Unlisted words get the generic prefix followed by IntToStr of the code.
					Result = SU2FStatusCode + SBStrUtils.__Global.IntToStr(StatusCode);
					break;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Returns a 64-byte payload: the digest of ChallengeParameter in bytes 0 to 31, then the
		/// digest of ApplicationParameter in bytes 32 to 63.
		/// </summary>
		public static byte[] U2FFormatRegistrationRequestMessage(byte[] ChallengeParameter, byte[] ApplicationParameter)
		{
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 64);
			
			// Algorithm identifier 28932 with no explicit provider; every hash object and both
			// signature checks in this class use this same identifier, so their digests agree.
			SBHashFunction.TElHashFunction HashFunction = new SBHashFunction.TElHashFunction(28932, 
				(SBCryptoProv.TElCustomCryptoProvider)null);
			byte[] HashFunctionResult = null;
			
			try
			{
				HashFunction.Update(ChallengeParameter);
				HashFunctionResult = HashFunction.Finish();
				// Only the first 32 bytes of each digest are copied into the payload.
				SBUtils.__Global.SBMove(HashFunctionResult, 0, Result, 0, 32);
				
				// Reset discards the challenge state so the second digest covers
				// ApplicationParameter alone.
				HashFunction.Reset();
				HashFunction.Update(ApplicationParameter);
				HashFunctionResult = HashFunction.Finish();
				SBUtils.__Global.SBMove(HashFunctionResult, 0, Result, 32, 32);
			}
			finally
			{
				// FreeAndNil takes an object by ref, so the typed local passes through an object
				// temporary and receives the cleared value back; every finally block in this class
				// repeats this pattern.
				object TempObj = HashFunction;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				HashFunction = (SBHashFunction.TElHashFunction)TempObj;
				SBUtils.__Global.ReleaseArray(ref HashFunctionResult);
			}
			
			return Result;
		}
		
		/// <summary>
		/// Splits a raw registration response: byte 0 is U2F_REGISTER_ID, bytes 1 to 65 the user
		/// public key, byte 66 the key handle length L, then L key handle bytes, a DER attestation
		/// certificate, and the signature up to Count.
		/// </summary>
		public static void U2FParseRegistrationResponseMessage(byte[] Msg, int Count, ref byte[] UserPublicKey, 
			ref byte[] KeyHandle, ref byte[] AttestationCertificate, ref byte[] Signature)
		{
			int i;
			int j;
			
			// The marker byte is checked before the length checks that follow.
			if (Msg[0] != U2F_REGISTER_ID)
				throw new EElU2FError(SB_U2F_ERROR_INVALID_REGISTRATION_RESPONSE_DATA, 
					SU2FInvalidRegistrationResponseData);

			// Replies under 100 bytes are rejected before any fixed offset is used.
			if (Count < 100)
				throw new EElU2FError(SB_U2F_ERROR_REGISTRATION_RESPONSE_DATA_TOO_SMALL, 
					SU2FRegistrationResponseDataTooSmall);
			
			// The key handle has to end within Count: with L = 64 it occupies indexes 67 to 130,
			// so 67 + 64 = 131 must not exceed Count.
			if (67 + Msg[66] > Count)
				throw new EElU2FError(SB_U2F_ERROR_REGISTRATION_RESPONSE_DATA_TOO_SMALL, 
					SU2FRegistrationResponseDataTooSmall);
			
			SBUtils.__Global.SetLength(ref UserPublicKey, U2F_EC_POINT_SIZE);
			SBUtils.__Global.SBMove(Msg, 1, UserPublicKey, 0, U2F_EC_POINT_SIZE);
			
			SBUtils.__Global.SetLength(ref KeyHandle, Msg[66]);
			SBUtils.__Global.SBMove(Msg, 67, KeyHandle, 0, KeyHandle != null ? KeyHandle.Length : 0);
			
			// i is now the certificate start, e.g. 131 when L = 64.
			i = 67 + (KeyHandle != null ? KeyHandle.Length : 0);
			
			SBASN1Tree.TElASN1ConstrainedTag AttCert = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			
			try
			{
				// Parses one ASN.1 element starting at i within the Count - i bytes that remain;
				// the code uses the returned value as the certificate length, and -1 means nothing
				// parsed.
				j = AttCert.LoadFromBufferSingle(Msg, i, Count - i);
				
				if (j == -1)
					throw new EElU2FError(SB_U2F_ERROR_ATTESTATION_CERTIFICATE_PARSE_FAILED, 
						SU2FAttestationCertificateParseFailed);

				SBUtils.__Global.SetLength(ref AttestationCertificate, j);
				SBUtils.__Global.SBMove(Msg, i, AttestationCertificate, 0, 
					AttestationCertificate != null ? AttestationCertificate.Length : 0);
				
				// i moves past the certificate, e.g. from 131 to 731 for a 600-byte certificate,
				// which makes i the signature start.
				i += (AttestationCertificate != null ? AttestationCertificate.Length : 0);
			}
			finally
			{
				object TempObj = AttCert;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				AttCert = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
			}
			
			// Everything left becomes the signature: with Count = 802 and i = 731 it is 71 bytes.
			SBUtils.__Global.SetLength(ref Signature, Count - i);
			SBUtils.__Global.SBMove(Msg, i, Signature, 0, Signature != null ? Signature.Length : 0);
		}
		
		/// <summary>
		/// Builds an authenticate payload of 65 + L bytes: the 32-byte challenge digest, the
		/// 32-byte application digest, one key handle length byte, and the key handle.
		/// </summary>
		public static byte[] U2FFormatAuthRequestMessage(byte[] ChallengeParameter, byte[] ApplicationParameter, 
			byte[] KeyHandle)
		{
			byte[] Result = null;
			// 65 here counts the 64 digest bytes plus the length byte; it shares the value of
			// U2F_EC_POINT_SIZE.
			SBUtils.__Global.SetLength(ref Result, 
				U2F_EC_POINT_SIZE + (KeyHandle != null ? KeyHandle.Length : 0));
			
			SBHashFunction.TElHashFunction HashFunction = new SBHashFunction.TElHashFunction(28932, 
				(SBCryptoProv.TElCustomCryptoProvider)null);
			byte[] HashFunctionResult = null;
			
			try
			{
				HashFunction.Update(ChallengeParameter);
				HashFunctionResult = HashFunction.Finish();
				SBUtils.__Global.SBMove(HashFunctionResult, 0, Result, 0, 32);
				
				HashFunction.Reset();
				HashFunction.Update(ApplicationParameter);
				HashFunctionResult = HashFunction.Finish();
				SBUtils.__Global.SBMove(HashFunctionResult, 0, Result, 32, 32);
			}
			finally
			{
				object TempObj = HashFunction;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				HashFunction = (SBHashFunction.TElHashFunction)TempObj;
				SBUtils.__Global.ReleaseArray(ref HashFunctionResult);
			}
			
			// A null KeyHandle writes length 0 and copies nothing, giving a 65-byte payload.
			Result[64] = (byte)(KeyHandle != null ? KeyHandle.Length : 0);
			SBUtils.__Global.SBMove(KeyHandle, 0, Result, U2F_EC_POINT_SIZE, 
				(KeyHandle != null ? KeyHandle.Length : 0));
			
			return Result;
		}
		
		/// <summary>
		/// Splits an authenticate response: byte 0 is the user-presence byte, bytes 1 to 4 a
		/// big-endian counter, and the rest the signature.
		/// </summary>
		public static void U2FParseAuthResponseMessage(byte[] Msg, int Count, 
			ref byte UserPresence, ref uint Counter, ref byte[] Signature)
		{
			// Below 10 bytes the reply is rejected, which keeps the counter read in range and
			// leaves at least 5 bytes of signature.
			if (Count < 10)
				throw new EElU2FError(SB_U2F_ERROR_AUTH_RESPONSE_DATA_TOO_SMALL, 
					SU2FAuthResponseDataTooSmall);
			
			UserPresence = (byte)Msg[0];
			// Bytes 00 00 01 02 at offsets 1 to 4 give Counter = 258.
			Counter = SBUtils.__Global.GetDWordBEFromByteArray(Msg, 1);
			
			// With Count = 76 the signature is the 71 bytes from offset 5.
			SBUtils.__Global.SetLength(ref Signature, Count - 5);
			SBUtils.__Global.SBMove(Msg, 5, Signature, 0, 
				Signature != null ? Signature.Length : 0);
		}
	#endregion
		
	#region JSON Client Data Serialization/Deserialization
		/// <summary>
		/// Serialises client data with the keys typ, challenge, cid_pubkey and origin; this
		/// overload stores cid_pubkey as a plain string.
		/// </summary>
		public static string U2FJSONFormatClientData(string DataType, string Challenge, 
			string Origin, string CIDPubkey)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.SetStringValue("typ", DataType);
				Obj.SetStringValue("challenge", Challenge);
				Obj.SetStringValue("cid_pubkey", CIDPubkey);
				Obj.SetStringValue("origin", Origin);
				
				return Obj.Text;
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
		
		/// <summary>
		/// Overload that stores cid_pubkey as a nested object whose kty, crv, x and y hold the
		/// base64url form of the key's byte fields.
		/// </summary>
		public static string U2FJSONFormatClientData(string DataType, string Challenge, 
			string Origin, TElU2FJwkKey CIDPubkey)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.SetStringValue("typ", DataType);
				Obj.SetStringValue("challenge", Challenge);
				
				SBJSON.TElJsonObject PubKey = new SBJSON.TElJsonObject();
				Obj.SetObject("cid_pubkey", PubKey);
				
				PubKey.SetStringValue("kty", U2FBase64UrlEncodeBytes(CIDPubkey.KTY));
				PubKey.SetStringValue("crv", U2FBase64UrlEncodeBytes(CIDPubkey.CRV));
				PubKey.SetStringValue("x", U2FBase64UrlEncodeBytes(CIDPubkey.X));
				PubKey.SetStringValue("y", U2FBase64UrlEncodeBytes(CIDPubkey.Y));
				
				Obj.SetStringValue("origin", Origin);
				
				return Obj.Text;
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
		
		/// <summary>
		/// Reverse of U2FJSONFormatClientData for the string form; only cid_pubkey has an empty
		/// default, while typ, challenge and origin are read without one.
		/// </summary>
		public static void U2FJSONParseClientData(string ClientData,
			ref string DataType, ref string Challenge, ref string Origin, ref string CIDPubkey)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.Text = ClientData;
				
				DataType = Obj.GetStringValue("typ");
				Challenge = Obj.GetStringValue("challenge");
				Origin = Obj.GetStringValue("origin");
				CIDPubkey = Obj.GetStringValue("cid_pubkey", "");
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
	#endregion
	
	#region JSON UI Interaction Function
		/// <summary>
		/// Registration challenge JSON with challenge, appID and version;
		/// U2FJSONParseRegistrationChallenge reads the same three keys back.
		/// </summary>
		public static string U2FJSONFormatRegistrationChallenge(string Challenge, string AppID, 
			string Version)
		{
			string Result = "";
			
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject ();
			
			try
			{
				Obj.SetStringValue("challenge", Challenge);
				Obj.SetStringValue("appID", AppID);
				Obj.SetStringValue("version", Version);
				
				Result = Obj.Text;
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Fills the three ref strings from the keys that U2FJSONFormatRegistrationChallenge
		/// writes.
		/// </summary>
		public static void U2FJSONParseRegistrationChallenge(string RegChallenge, ref string Challenge, 
			ref string AppID, ref string Version)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.Text = RegChallenge;
				
				Challenge = Obj.GetStringValue("challenge");
				AppID = Obj.GetStringValue("appID");
				Version = Obj.GetStringValue("version");
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
		
		/// <summary>
		/// Same three-key layout as the registration challenge; only the calling context differs.
		/// </summary>
		public static string U2FJSONFormatAuthenticationChallenge(string Challenge, string AppID, string Version)
		{
			string Result = "";
			
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.SetStringValue("challenge", Challenge);
				Obj.SetStringValue("appID", AppID);
				Obj.SetStringValue("version", Version);
				
				Result = Obj.Text;
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Mirror of U2FJSONFormatAuthenticationChallenge.
		/// </summary>
		public static void U2FJSONParseAuthenticationChallenge(string AuthChallenge, ref string Challenge, 
			ref string AppID, ref string Version)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.Text = AuthChallenge;
				
				Challenge = Obj.GetStringValue("challenge");
				AppID = Obj.GetStringValue("appID");
				Version = Obj.GetStringValue("version");
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
	#endregion
	
	#region JSON JS Interaction Functions
		/// <summary>
		/// Parses a u2f_register_request: fills RegisterRequests, appends any existing keys to
		/// UserKeys and AppIDs, and returns the detected JS API version.
		/// </summary>
		public static short U2FJSONLoadU2FRegisterRequest(string U2FRegisterRequest, ref string AppId,
			TElU2FJSRegisterRequests RegisterRequests, TElU2FUserKeys UserKeys, SBStringList.TElStringList AppIDs,
			ref int TimeoutSeconds, ref int RequestID)
		{
			short Result = U2F_JSAPI_v1_1;
			AppId = SBStrUtils.__Global.EmptyString;
			TimeoutSeconds = 0;
			RequestID = 0;
			
			// Only RegisterRequests is cleared; UserKeys and AppIDs keep their prior entries and
			// receive new ones at the end.
			RegisterRequests.Clear();
			
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			// Collects per-entry challenges from a v1.0 signRequests array; it is local and freed
			// in finally, so those challenges are not returned.
			SBStringList.TElStringList Challenges = new SBStringList.TElStringList();
			
			try
			{
				Obj.Text = U2FRegisterRequest;
				
				// A missing type reads as empty, so it is rejected as well.
				if (Obj.GetStringValue("type", "") != "u2f_register_request")
					throw new EElU2FJSAPIError(SB_U2F_ERROR_INVALID_U2F_REGISTER_REQUEST_TYPE, 
						SU2FInvalidU2FRegisterRequestMessageType);
				
				AppId = Obj.GetStringValue("appID", "");
				
				// First guess: a non-empty top-level appID means v1.1, otherwise v1.0.
				Result = ((AppId != null) ? AppId.Length : 0) > 0 ? 
					U2F_JSAPI_v1_1 : U2F_JSAPI_v1_0;
				
				TimeoutSeconds = (int)Obj.GetIntegerValue("timeoutSeconds", 0);
				RequestID = (int)Obj.GetIntegerValue("requestId", 0);
				
				U2FJSONLoadRegisterRequests(Obj.GetArrayIfExists("registerRequests"),
					RegisterRequests);
				
				// The key array overrides that guess: signRequests means v1.0, else registeredKeys
				// means v1.1; with neither, the appID guess stands, e.g. appID "x" and no arrays
				// gives v1.1 with no keys loaded.
				if (Obj.GetArrayIfExists("signRequests") != null)
				{
					Result = U2F_JSAPI_v1_0;
					U2FJSONLoadSignRequests(Obj.GetArrayIfExists("signRequests"),
						Challenges, AppIDs, UserKeys);
				}
				else if (Obj.GetArrayIfExists("registeredKeys") != null)
				{
					Result = U2F_JSAPI_v1_1;
					U2FJSONLoadRegisteredKeys(Obj.GetArrayIfExists("registeredKeys"),
						AppIDs, UserKeys);
				}
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
				TempObj = Challenges;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Challenges = (SBStringList.TElStringList)TempObj;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Writes a register request in the layout selected by JSAPIVersion, the counterpart of
		/// U2FJSONLoadU2FRegisterRequest.
		/// </summary>
		public static string U2FJSONSaveU2FRegisterRequest(string AppID, TElU2FJSRegisterRequests RegisterRequests,
			TElU2FUserKeys UserKeys, int TimeoutSeconds, int RequestID, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.SetStringValue("type", "u2f_register_request");
				
				// Any version other than v1.0 carries appID at top level.
				if (JSAPIVersion != U2F_JSAPI_v1_0)
					Obj.SetStringValue("appID", AppID);
				
				Obj.SetArray("registerRequests", U2FJSONSaveRegisterRequests(RegisterRequests, JSAPIVersion));	
				
				// v1.0 lists existing keys as sign requests with an empty challenge; v1.1 lists
				// them as registeredKeys with an empty AppID, so no per-key appID is written.
				if (JSAPIVersion == U2F_JSAPI_v1_0)
					Obj.SetArray("signRequests", U2FJSONSaveSignRequests("", AppID, UserKeys));
				else
					Obj.SetArray("registeredKeys", U2FJSONSaveRegisteredKeys("", UserKeys));
				
				// A timeout of zero or less and a zero requestId are left out; the loaders read
				// absent fields as 0, so those values still round-trip.
				if (TimeoutSeconds > 0)
					Obj.SetIntegerValue("timeoutSeconds", TimeoutSeconds);
				
				if (RequestID != 0)
					Obj.SetIntegerValue("requestId", RequestID);
				
				return Obj.Text;
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
		
		/// <summary>
		/// Parses a u2f_register_response that holds either an error or registration data,
		/// returning the version reported by the branch taken.
		/// </summary>
		public static short U2FJSONLoadU2FRegisterResponse(string U2FRegisterResponse, ref string Version, 
			ref string ClientData, ref byte[] RegistrationData, ref int ErrorCode, ref string ErrorMessage, 
			ref int RequestID)
		{
			short Result = U2F_JSAPI_v1_1;
			
			// All outputs start empty or zero so the fields of the branch not taken read as empty.
			Version = SBStrUtils.__Global.EmptyString;
			ClientData = SBStrUtils.__Global.EmptyString;
			RegistrationData = SBUtils.__Global.EmptyArray();
			ErrorCode = 0;
			ErrorMessage = SBStrUtils.__Global.EmptyString;
			RequestID = 0;
			
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.Text = U2FRegisterResponse;
				
				if (Obj.GetStringValue("type", "") != "u2f_register_response")
					throw new EElU2FJSAPIError(SB_U2F_ERROR_INVALID_U2F_REGISTER_RESPONSE_TYPE, 
						SU2FInvalidU2FRegisterResponseMessageType);
				
				SBJSON.TElJsonObject ResponseData = Obj.GetObjectIfExists("responseData");
				
				if (ResponseData == null)
					throw new EElU2FJSAPIError(SB_U2F_ERROR_NO_RESPONSE_DATA, 
						SU2FMissingResponseData);
					
				// The presence of errorCode, not its value, picks the error branch, so even
				// errorCode 0 goes there; that branch always reports v1.1, while the data branch
				// reports v1.0 when version is empty.
				if (ResponseData.GetValueIfExists("errorCode") != null)
					Result = U2FJSONLoadError(ResponseData, ref ErrorCode, 
						ref ErrorMessage);
				else
					Result = U2FJSONLoadRegisterResponse(ResponseData, ref Version, 
						ref ClientData, ref RegistrationData);
				
				// requestId is read last, so if a branch throws, RequestID stays 0.
				RequestID = (int)Obj.GetIntegerValue("requestId", 0);	
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Wraps U2FJSONSaveRegisterResponse with the message type and an optional requestId.
		/// </summary>
		public static string U2FJSONSaveU2FRegisterResponse(string Version, string ClientData,
			byte[] RegistrationData, int RequestID, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.SetStringValue("type", "u2f_register_response");
				
				Obj.SetObject("responseData", U2FJSONSaveRegisterResponse(Version, ClientData,
					RegistrationData, JSAPIVersion));
				
				if (RequestID != 0)
					Obj.SetIntegerValue("requestId", RequestID);
				
				return Obj.Text;
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
		
		/// <summary>
		/// Same envelope as a successful response, with responseData holding errorCode and an
		/// optional errorMessage.
		/// </summary>
		public static string U2FJSONSaveU2FRegisterResponseError(int ErrorCode, string ErrorMessage, int RequestID, 
			short JSAPIVersion)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.SetStringValue("type", "u2f_register_response");
				
				Obj.SetObject("responseData", U2FJSONSaveError(ErrorCode, ErrorMessage, 
					JSAPIVersion));
				
				if (RequestID != 0)
					Obj.SetIntegerValue("requestId", RequestID);
				
				return Obj.Text;
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
		
		/// <summary>
		/// Parses a u2f_sign_request; keys are appended to UserKeys and AppIDs, and for v1.0 the
		/// per-entry challenges go to the caller's Challenges list.
		/// </summary>
		public static short U2FJSONLoadU2FSignRequest(string U2FSignRequest, ref string Challenge,
			ref string AppId, TElU2FUserKeys UserKeys, SBStringList.TElStringList Challenges,
			SBStringList.TElStringList AppIDs, ref int TimeoutSeconds, ref int RequestID)
		{
			short Result = U2F_JSAPI_v1_1;
			AppId = SBStrUtils.__Global.EmptyString;
			Challenge = SBStrUtils.__Global.EmptyString;
			TimeoutSeconds = 0;
			RequestID = 0;
			
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.Text = U2FSignRequest;
				
				if (Obj.GetStringValue("type", "") != "u2f_sign_request")
					throw new EElU2FJSAPIError(SB_U2F_ERROR_INVALID_U2F_AUTH_REQUEST_TYPE, 
						SU2FInvalidU2FSignRequestMessageType);
				
				AppId = Obj.GetStringValue("appID", "");
				Challenge = Obj.GetStringValue("challenge", "");
				
				// A non-empty top-level appID or challenge gives a v1.1 guess, which the key
				// arrays below override as in the register request loader.
				Result = (((AppId != null) ? AppId.Length : 0) > 0 ||
					((Challenge != null) ? Challenge.Length : 0) > 0) ?
					U2F_JSAPI_v1_1 : U2F_JSAPI_v1_0;
				
				TimeoutSeconds = (int)Obj.GetIntegerValue("timeoutSeconds", 0);
				RequestID = (int)Obj.GetIntegerValue("requestId", 0);
				
				// In the v1.0 branch the top-level Challenge keeps whatever was read above,
				// usually empty, while each entry's own challenge lands in Challenges.
				if (Obj.GetArrayIfExists("signRequests") != null)
				{
					Result = U2F_JSAPI_v1_0;
					
					U2FJSONLoadSignRequests(Obj.GetArrayIfExists("signRequests"),
						Challenges, AppIDs, UserKeys);
				}
				else if (Obj.GetArrayIfExists("registeredKeys") != null)
				{
					Result = U2F_JSAPI_v1_1;
					U2FJSONLoadRegisteredKeys(Obj.GetArrayIfExists("registeredKeys"),
						AppIDs, UserKeys);
				}
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Writes a sign request in the layout selected by JSAPIVersion.
		/// </summary>
		public static string U2FJSONSaveU2FSignRequest(string Challenge, string AppID, 
			TElU2FUserKeys UserKeys, int TimeoutSeconds, int RequestID, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.SetStringValue("type", "u2f_sign_request");
				
				// v1.1 puts appID and challenge at top level; v1.0 instead copies both into every
				// sign request entry.
				if (JSAPIVersion != U2F_JSAPI_v1_0)
				{
					Obj.SetStringValue("appID", AppID);
					Obj.SetStringValue("challenge", Challenge);
				}
				
				if (JSAPIVersion == U2F_JSAPI_v1_0)
					Obj.SetArray("signRequests", U2FJSONSaveSignRequests(Challenge, 
						AppID, UserKeys));
				else
					Obj.SetArray("registeredKeys", U2FJSONSaveRegisteredKeys("", UserKeys));
				
				if (TimeoutSeconds > 0)
					Obj.SetIntegerValue("timeoutSeconds", TimeoutSeconds);
				
				if (RequestID != 0)
					Obj.SetIntegerValue("requestId", RequestID);
				
				return Obj.Text;
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
		
		/// <summary>
		/// Parses a u2f_sign_response that holds either an error or signature data; outputs reset
		/// and branch choice work as in U2FJSONLoadU2FRegisterResponse.
		/// </summary>
		public static short U2FJSONLoadU2FSignResponse(string U2FSignResponse, ref byte[] KeyHandle, 
			ref byte[] SignatureData, ref string ClientData, ref int ErrorCode, ref string ErrorMessage, 
			ref int RequestID)
		{
			short Result = U2F_JSAPI_v1_1;
			
			KeyHandle = SBUtils.__Global.EmptyArray();
			SignatureData = SBUtils.__Global.EmptyArray();
			ClientData = SBStrUtils.__Global.EmptyString;
			ErrorCode = 0;
			ErrorMessage = SBStrUtils.__Global.EmptyString;
			RequestID = 0;
			
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.Text = U2FSignResponse;
				
				if (Obj.GetStringValue("type", "") != "u2f_sign_response")
					throw new EElU2FJSAPIError(SB_U2F_ERROR_INVALID_U2F_AUTH_RESPONSE_TYPE,
						SU2FInvalidU2FSignResponseMessageType);
				
				SBJSON.TElJsonObject ResponseData = Obj.GetObjectIfExists("responseData");
				
				if (ResponseData == null)
					throw new EElU2FJSAPIError(SB_U2F_ERROR_NO_RESPONSE_DATA,
						SU2FMissingResponseData);
				
				// As with register responses, the mere presence of errorCode selects the error
				// branch.
				if (ResponseData.GetValueIfExists("errorCode") != null)
					Result = U2FJSONLoadError(ResponseData, ref ErrorCode,
						ref ErrorMessage);
				else
					Result = U2FJSONLoadSignResponse(ResponseData, ref KeyHandle,
						ref SignatureData, ref ClientData);
				
				RequestID = (int)Obj.GetIntegerValue("requestId", 0);
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Wraps U2FJSONSaveSignResponse with the message type and an optional requestId.
		/// </summary>
		public static string U2FJSONSaveU2FSignResponse(byte[] KeyHandle, byte[] SignatureData,
			string ClientData, int RequestID, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.SetStringValue("type", "u2f_sign_response");
				
				Obj.SetObject("responseData", U2FJSONSaveSignResponse(KeyHandle, SignatureData,
					ClientData, JSAPIVersion));
				
				if (RequestID != 0)
					Obj.SetIntegerValue("requestId", RequestID);
				
				return Obj.Text;
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
		
		/// <summary>
		/// Error form of the sign response, with the same envelope as the success form.
		/// </summary>
		public static string U2FJSONSaveU2FSignResponseError(int ErrorCode, string ErrorMessage,
			int RequestID, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			try
			{
				Obj.SetStringValue("type", "u2f_sign_response");
				
				Obj.SetObject("responseData", U2FJSONSaveError(ErrorCode, ErrorMessage, 
					JSAPIVersion));
				
				if (RequestID != 0)
					Obj.SetIntegerValue("requestId", RequestID);
				
				return Obj.Text;
			}
			finally
			{
				object TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (SBJSON.TElJsonObject)TempObj;
			}
		}
		
		/// <summary>
		/// Maps a JS API error number to a facility code: 0 stays 0, 1 to 5 map to 0x22931 to
		/// 0x22935, and any other value maps to the other-error code, e.g. 5 gives 141621 and 42
		/// gives 141617.
		/// </summary>
		public static int U2FJSAPIErrorToServerError(int ErrorCode)
		{
			int Result;
			
			switch (ErrorCode)
			{
				case SB_U2F_JSAPI_ERROR_OK:
					Result = 0;
					break;
				case SB_U2F_JSAPI_ERROR_OTHER_ERROR:
					Result = SB_U2F_SERVER_ERROR_CLIENT_OTHER_ERROR;
					break;
				case SB_U2F_JSAPI_ERROR_BAD_REQUEST:
					Result = SB_U2F_SERVER_ERROR_CLIENT_BAD_REQUEST;
					break;
				case SB_U2F_JSAPI_ERROR_CONFIGURATION_UNSUPPORTED:
					Result = SB_U2F_SERVER_ERROR_CLIENT_CONFIGURATION_UNSUPPORTED;
					break;
				case SB_U2F_JSAPI_ERROR_DEVICE_INELIGIBLE:
					Result = SB_U2F_SERVER_ERROR_CLIENT_DEVICE_INELIGIBLE;
					break;
				case SB_U2F_JSAPI_ERROR_TIMEOUT:
					Result = SB_U2F_SERVER_ERROR_CLIENT_TIMEOUT;
					break;
				default:
					Result = SB_U2F_SERVER_ERROR_CLIENT_OTHER_ERROR;
					break;
			}
			
			return Result;
		}
	#endregion
	
	#region U2F Utilities
		/// <summary>
		/// Encodes bytes as standard Base64 and converts the result to the URL-safe alphabet;
		/// U2FBase64UrlDecodeBytes reverses both steps for key handles, registration, signature and
		/// client data.
		/// </summary>
		public static string U2FBase64UrlEncodeBytes(byte[] Value)
		{
			return SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(Value, false));
		}
		
		public static byte[] U2FBase64UrlDecodeBytes(string Value)
		{
			return SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(Value));
		}
	#endregion
	
	#region U2F Signature Processing
		/// <summary>
		/// Checks a registration signature over the digest of 0x00, H(ApplicationParameter),
		/// H(ChallengeParameter), KeyHandle and UserPublicKey, using the EC key of the attestation
		/// certificate.
		/// </summary>
		public static SBPublicKeyCrypto.TSBPublicKeyVerificationResult U2FVerifyRegistrationSignature(byte[] ChallengeParameter, 
			byte[] ApplicationParameter, byte[] KeyHandle, byte[] UserPublicKey, byte[] Signature, 
			SBX509.TElX509Certificate AttestationCertificate)
		{
			byte[] DataToVerify = null;
			
			// A certificate without EC key material is rejected before any hashing is done.
			if (!(AttestationCertificate.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial))
				throw new EElU2FError(SB_U2F_ERROR_INVALID_ATTESTATION_CERTIFICATE_TYPE, 
					SU2FInvalidAttestationCertificateType);
			
			// Two hash objects: HashFunction produces the parameter digests, and DataHashFunction
			// accumulates the message that was signed.
			SBHashFunction.TElHashFunction DataHashFunction = new SBHashFunction.TElHashFunction(28932, 
				(SBCryptoProv.TElCustomCryptoProvider)null);
			SBHashFunction.TElHashFunction HashFunction = new SBHashFunction.TElHashFunction(28932, 
				(SBCryptoProv.TElCustomCryptoProvider)null);
			
			try
			{
				// DataToVerify is reused: first as the one-byte zero prefix, then as each
				// parameter digest, and finally as the digest to verify.
				SBUtils.__Global.SetLength(ref DataToVerify, 1);
				DataToVerify[0] = 0;
				DataHashFunction.Update(DataToVerify);
				
				// Here the application digest comes before the challenge digest, the reverse of
				// the order in U2FFormatRegistrationRequestMessage.
				HashFunction.Update(ApplicationParameter);
				DataToVerify = HashFunction.Finish();
				// Whole digests are fed in, not the 32-byte slices the request builders copy.
				DataHashFunction.Update(DataToVerify);
				
				HashFunction.Reset();
				HashFunction.Update(ChallengeParameter);
				DataToVerify = HashFunction.Finish();
				DataHashFunction.Update(DataToVerify);
				
				DataHashFunction.Update(KeyHandle);
				DataHashFunction.Update(UserPublicKey);
				
				DataToVerify = DataHashFunction.Finish();
			}
			finally
			{
				object TempObj = HashFunction;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				HashFunction = (SBHashFunction.TElHashFunction)TempObj;
				TempObj = DataHashFunction;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				DataHashFunction = (SBHashFunction.TElHashFunction)TempObj;
			}
				
			// The cast cannot give null because the type check above has already passed.
			SBPublicKeyCrypto.TElECKeyMaterial Material = AttestationCertificate.KeyMaterial 
				as SBPublicKeyCrypto.TElECKeyMaterial;
			
			SBPublicKeyCrypto.TElECDSAPublicKeyCrypto PublicKeyCrypto = 
				new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(21, (SBCryptoProv.TElCustomCryptoProviderManager)null, 
					(SBCryptoProv.TElCustomCryptoProvider)null);
			
			try
			{
				PublicKeyCrypto.KeyMaterial = Material;
				PublicKeyCrypto.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				PublicKeyCrypto.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				// With InputIsHash and the same algorithm identifier, VerifyDetached receives the
				// digest computed above rather than the raw message.
				PublicKeyCrypto.InputIsHash = true;
				PublicKeyCrypto.HashAlgorithm = 28932;
				
				// The verification result is returned to the caller; the finally block then frees
				// the crypto object and DataToVerify.
				return PublicKeyCrypto.VerifyDetached(DataToVerify, 0, DataToVerify != null ? DataToVerify.Length : 0,
					Signature, 0, Signature != null ? Signature.Length : 0);
			}
			finally
			{
				object TempObj = PublicKeyCrypto;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				PublicKeyCrypto = (SBPublicKeyCrypto.TElECDSAPublicKeyCrypto)TempObj;
				SBUtils.__Global.ReleaseArray(ref DataToVerify);
			}
		}
	
		/// <summary>
		/// Checks an authentication signature over the digest of H(ApplicationParameter),
		/// UserPresence, the 4-byte big-endian Counter and H(ChallengeParameter), using the user's
		/// own public key.
		/// </summary>
		public static SBPublicKeyCrypto.TSBPublicKeyVerificationResult U2FVerifyAuthenticationSignature(byte[] ChallengeParameter, 
			byte[] ApplicationParameter, byte[] UserPublicKey, byte[] Signature, byte UserPresence, uint Counter)
		{
			// The key has to be exactly 65 bytes with 0x04 first, the uncompressed point form the
			// import below slices.
			if ((UserPublicKey == null) || 
				(((UserPublicKey != null) ? UserPublicKey.Length : 0) != U2F_EC_POINT_SIZE) ||
				(UserPublicKey[0] != U2F_POINT_UNCOMPRESSED))
				throw new EElU2FError(SB_U2F_ERROR_INVALID_USER_PUBLIC_KEY, SU2FInvalidUserPublicKey);
				
			SBHashFunction.TElHashFunction DataHashFunction = new SBHashFunction.TElHashFunction(28932, 
				(SBCryptoProv.TElCustomCryptoProvider)null);
			SBHashFunction.TElHashFunction HashFunction = new SBHashFunction.TElHashFunction(28932, 
				(SBCryptoProv.TElCustomCryptoProvider)null);
			byte[] DataToVerify = null;
			
			try
			{
				HashFunction.Update(ApplicationParameter);
				DataToVerify = HashFunction.Finish();
				DataHashFunction.Update(DataToVerify);
				
				// DataToVerify shrinks to 5 bytes: presence then counter, e.g. presence 1 and
				// counter 258 give 01 00 00 01 02.
				SBUtils.__Global.SetLength(ref DataToVerify, 5);
				DataToVerify[0] = UserPresence;
				SBUtils.__Global.GetByteArrayFromDWordBE(Counter, DataToVerify, 1);
				DataHashFunction.Update(DataToVerify);
				
				// The challenge digest goes last here, after presence and counter, whereas the
				// registration check places it before the key handle.
				HashFunction.Reset();
				HashFunction.Update(ChallengeParameter);
				DataToVerify = HashFunction.Finish();
				DataHashFunction.Update(DataToVerify);
				
				DataToVerify = DataHashFunction.Finish();
			}
			finally
			{
				object TempObj = HashFunction;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				HashFunction = (SBHashFunction.TElHashFunction)TempObj;
				TempObj = DataHashFunction;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				DataHashFunction = (SBHashFunction.TElHashFunction)TempObj;
			}
				
			// The key material comes from UserPublicKey, not from a certificate, and is freed
			// together with the crypto object.
			SBPublicKeyCrypto.TElECKeyMaterial Material = 
				new SBPublicKeyCrypto.TElECKeyMaterial();
			
			SBPublicKeyCrypto.TElECDSAPublicKeyCrypto PublicKeyCrypto = 
				new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(21, (SBCryptoProv.TElCustomCryptoProviderManager)null, 
					(SBCryptoProv.TElCustomCryptoProvider)null);
			
			try
			{
				// The curve identifier 25101 is set before import; X is taken from bytes 1 to 32
				// and Y from bytes 33 to 64.
				Material.Curve = 25101;
				Material.ImportPublicKey(UserPublicKey, 1, 32, UserPublicKey, 33, 32);
				PublicKeyCrypto.KeyMaterial = Material;
				PublicKeyCrypto.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				PublicKeyCrypto.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				PublicKeyCrypto.InputIsHash = true;
				PublicKeyCrypto.HashAlgorithm = 28932;
				
				return PublicKeyCrypto.VerifyDetached(DataToVerify, 0, DataToVerify != null ? DataToVerify.Length : 0,
					Signature, 0, Signature != null ? Signature.Length : 0);
			}
			finally
			{
				object TempObj = PublicKeyCrypto;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				PublicKeyCrypto = (SBPublicKeyCrypto.TElECDSAPublicKeyCrypto)TempObj;
				TempObj = Material;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Material = (SBPublicKeyCrypto.TElECKeyMaterial)TempObj;
				SBUtils.__Global.ReleaseArray(ref DataToVerify);
			}
		}
	#endregion
	
	#region JSON load/import routines
		/// <summary>
		/// Reads one registeredKeys entry into UserKey and returns its appID, or empty when the
		/// entry has none.
		/// </summary>
		internal static void U2FJSONLoadRegisteredKey(SBJSON.TElJsonObject Obj, ref string AppID, TElU2FUserKey UserKey)
		{
			AppID = SBStrUtils.__Global.EmptyString;
			
			// A non-object element leaves AppID empty and UserKey unchanged, though the caller has
			// already added that key.
			if (Obj == null)
				return;
				
			UserKey.Version = Obj.GetStringValue("version", "");
			UserKey.KeyHandle = U2FBase64UrlDecodeBytes(Obj.GetStringValue("keyHandle", ""));
			// Transports is reset, then each recognised string adds its flag and other strings are
			// ignored, e.g. ["usb","nfc"] gives 8 + 4 = 12.
			UserKey.Transports = 0;
			
			SBJSON.TElJsonArray Arr = Obj.GetArrayIfExists("transports");
			
			if (Arr != null)
				for (int i = 0, loopTo = Arr.Length - 1; i <= loopTo; i++)
				{
					string s = Arr.GetStringValue(i, "");
					
					if (s == "bt")
						UserKey.Transports += uftBT;
					else if (s == "ble")
						UserKey.Transports += uftBLE;
					else if (s == "nfc")
						UserKey.Transports += uftNFC;
					else if (s == "usb")
						UserKey.Transports += uftUSB;
				}
				
			AppID = Obj.GetStringValue("appID", "");
		}
	
		/// <summary>
		/// Builds one registeredKeys entry; the returned object belongs to the caller, which
		/// appends it to an array.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveRegisteredKey(string AppID, TElU2FUserKey UserKey)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			Obj.SetStringValue("version", UserKey.Version);
			Obj.SetStringValue("keyHandle", U2FBase64UrlEncodeBytes(UserKey.KeyHandle));

			// The transports array is written only when at least one flag is set.
			if (UserKey.Transports != 0)
			{
				SBStringList.TElStringList Strings = new SBStringList.TElStringList();
				
				try
				{
					// Flags are tested in the fixed order bt, ble, nfc, usb, so Transports = 12 is
					// written as ["nfc","usb"].
					if ((uftBT & UserKey.Transports) == uftBT)
						Strings.Add("bt");
						
					if ((uftBLE & UserKey.Transports) == uftBLE)
						Strings.Add("ble");
						
					if ((uftNFC & UserKey.Transports) == uftNFC)
						Strings.Add("nfc");
						
					if ((uftUSB & UserKey.Transports) == uftUSB)
						Strings.Add("usb");
						
					Obj.SetArray("transports", new SBJSON.TElJsonArray(Strings));
				}
				finally
				{
					object TempObj = Strings;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Strings = (SBStringList.TElStringList)TempObj;
				}
			}

			// appID is written only when non-empty; both callers in this class pass an empty AppID
			// through U2FJSONSaveRegisteredKeys, so it is left out there.
			if (((AppID != null) ? AppID.Length : 0) > 0)
				Obj.SetStringValue("appID", AppID);
			
			return Obj;
		}
		
		/// <summary>
		/// Adds one new UserKey and one AppIDs entry per array element, so the two lists grow by
		/// the same count; a null array changes neither.
		/// </summary>
		internal static void U2FJSONLoadRegisteredKeys(SBJSON.TElJsonArray Arr, SBStringList.TElStringList AppIDs,
			TElU2FUserKeys UserKeys)
		{
			string AppID = null;
			
			if (Arr == null)
				return;
			
			for (int i = 0, loopTo = Arr.Length - 1; i <= loopTo; i++)
			{
				TElU2FUserKey UserKey = UserKeys.Add();
				U2FJSONLoadRegisteredKey(Arr.GetObjectIfExists(i), ref AppID, UserKey);
				AppIDs.Add(AppID);
			}
		}
		
		/// <summary>
		/// One entry per user key in index order, all sharing the same AppID.
		/// </summary>
		internal static SBJSON.TElJsonArray U2FJSONSaveRegisteredKeys(string AppID, TElU2FUserKeys UserKeys)
		{
			SBJSON.TElJsonArray Result = new SBJSON.TElJsonArray();
			
			for (int i = 0, loopTo = UserKeys.Count - 1; i <= loopTo; i++)
				Result.Append(U2FJSONSaveRegisteredKey(AppID, UserKeys[i]));
				
			return Result;
		}
		
		/// <summary>
		/// Reads one v1.0 sign request entry; a non-object element leaves Challenge and AppID empty
		/// and UserKey unchanged.
		/// </summary>
		internal static void U2FJSONLoadSignRequest(SBJSON.TElJsonObject Obj, ref string Challenge, 
			ref string AppID, TElU2FUserKey UserKey)
		{
			Challenge = SBStrUtils.__Global.EmptyString;
			AppID = SBStrUtils.__Global.EmptyString;
			
			if (Obj == null)
				return;
			
			UserKey.Version = Obj.GetStringValue("version", "");
			Challenge = Obj.GetStringValue("challenge", "");
			UserKey.KeyHandle = U2FBase64UrlDecodeBytes(Obj.GetStringValue("keyHandle", ""));
			AppID = Obj.GetStringValue("appID", "");
		}
		
		/// <summary>
		/// Builds one v1.0 sign request entry holding version, challenge, base64url key handle and
		/// appID.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveSignRequest(string Challenge, string AppID, 
			TElU2FUserKey UserKey)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			Obj.SetStringValue("version", UserKey.Version);
			Obj.SetStringValue("challenge", Challenge);
			Obj.SetStringValue("keyHandle", U2FBase64UrlEncodeBytes(UserKey.KeyHandle));
			Obj.SetStringValue("appID", AppID);
			
			return Obj;
		}
		
		/// <summary>
		/// Adds one entry to each of UserKeys, Challenges and AppIDs per array element, keeping the
		/// three lists in step.
		/// </summary>
		internal static void U2FJSONLoadSignRequests(SBJSON.TElJsonArray Arr, SBStringList.TElStringList Challenges,
			SBStringList.TElStringList AppIDs, TElU2FUserKeys UserKeys)
		{
			string Challenge = null;
			string AppID = null;
			
			if (Arr == null)
				return;
			
			for (int i = 0, loopTo = Arr.Length - 1; i <= loopTo; i++)
			{
				TElU2FUserKey UserKey = UserKeys.Add();
				U2FJSONLoadSignRequest(Arr.GetObjectIfExists(i), ref Challenge,
					ref AppID, UserKey);
				Challenges.Add(Challenge);
				AppIDs.Add(AppID);
			}
		}
		
		/// <summary>
		/// Every entry carries the same Challenge and AppID; only the key fields differ.
		/// </summary>
		internal static SBJSON.TElJsonArray U2FJSONSaveSignRequests(string Challenge, 
			string AppID, TElU2FUserKeys UserKeys)
		{
			SBJSON.TElJsonArray Obj = new SBJSON.TElJsonArray();
			
			for (var i = 0; i < UserKeys.Count; i++)
				Obj.Append(U2FJSONSaveSignRequest(Challenge, AppID, UserKeys[i]));
			
			return Obj;
		}
		
		/// <summary>
		/// Reads version, challenge and appID, with missing keys giving empty strings.
		/// </summary>
		internal static void U2FJSONLoadRegisterRequest(SBJSON.TElJsonObject Obj, TElU2FJSRegisterRequest Req)
		{
			Req.Version = Obj.GetStringValue("version", "");
			Req.Challenge = Obj.GetStringValue("challenge", "");
			Req.ApplicationID = Obj.GetStringValue("appID", "");
		}
		
		/// <summary>
		/// appID goes into the entry only for v1.0, because v1.1 carries it at top level.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveRegisterRequest(TElU2FJSRegisterRequest Req,
			short JSAPIVersion)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			Obj.SetStringValue("version", Req.Version);
			Obj.SetStringValue("challenge", Req.Challenge);
			
			if (JSAPIVersion == U2F_JSAPI_v1_0)
				Obj.SetStringValue("appID", Req.ApplicationID);
				
			return Obj;
		}
		
		/// <summary>
		/// Each request is freed and the exception rethrown if loading or Add throws; on success it
		/// stays in RegisterRequests.
		/// </summary>
		internal static void U2FJSONLoadRegisterRequests(SBJSON.TElJsonArray Arr, 
			TElU2FJSRegisterRequests RegisterRequests)
		{
			if (Arr == null)
				return;
			
			for (int i = 0, loopTo = Arr.Length - 1; i <= loopTo; i++)
			{
				TElU2FJSRegisterRequest Req = new TElU2FJSRegisterRequest();
				
				try
				{
					U2FJSONLoadRegisterRequest(Arr.GetObjectIfExists(i), Req);
					RegisterRequests.Add(Req);
				}
				catch (Exception)
				{
					object TempObj = Req;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Req = (TElU2FJSRegisterRequest)TempObj;
					throw;
				}
			}
		}
		
		internal static SBJSON.TElJsonArray U2FJSONSaveRegisterRequests(TElU2FJSRegisterRequests RegisterRequests,
			short JSAPIVersion)
		{
			SBJSON.TElJsonArray Result = new SBJSON.TElJsonArray();
			
			for (int i = 0, loopTo = RegisterRequests.Count - 1; i <= loopTo; i++)
				Result.Append(U2FJSONSaveRegisterRequest(RegisterRequests[i], JSAPIVersion));
			
			return Result;
		}
		
		/// <summary>
		/// Reads errorCode and errorMessage, defaulting to 0 and empty; the version reported is
		/// always v1.1.
		/// </summary>
		internal static short U2FJSONLoadError(SBJSON.TElJsonObject Obj, ref int ErrorCode, ref string ErrorMessage)
		{
			short Result = U2F_JSAPI_v1_1;
			
			if (Obj == null)
			{
				ErrorCode = 0;
				ErrorMessage = SBStrUtils.__Global.EmptyString;
				
				return Result;
			}
			
			ErrorCode = (int)Obj.GetIntegerValue("errorCode", 0);
			ErrorMessage = Obj.GetStringValue("errorMessage", "");
			
			return Result;
		}
		
		/// <summary>
		/// errorCode is always written, errorMessage only when non-empty.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveError(int ErrorCode, string ErrorMessage, 
			short JSAPIVersion)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			Obj.SetIntegerValue("errorCode", ErrorCode);
			
			if (((ErrorMessage != null) ? ErrorMessage.Length : 0) > 0)
				Obj.SetStringValue("errorMessage", ErrorMessage);
			
			return Obj;
		}
	
		/// <summary>
		/// Reads registrationData and clientData from responseData; a missing or empty version
		/// marks the reply as v1.0.
		/// </summary>
		internal static short U2FJSONLoadRegisterResponse(SBJSON.TElJsonObject Obj, ref string Version,
			ref string ClientData, ref byte[] RegistrationData)
		{
			short Result = U2F_JSAPI_v1_1;
			
			if (Obj == null)
			{
				Version = SBStrUtils.__Global.EmptyString;
				ClientData = SBStrUtils.__Global.EmptyString;
				RegistrationData = SBUtils.__Global.EmptyArray();
				
				return Result;
			}
			
			Version = Obj.GetStringValue("version", "");
			
			if (((Version != null) ? Version.Length : 0) == 0)
				Result = U2F_JSAPI_v1_0;
			
			RegistrationData = U2FBase64UrlDecodeBytes(Obj.GetStringValue("registrationData", ""));
			// clientData is base64url-decoded and the bytes read as UTF-8, the reverse of
			// U2FJSONSaveRegisterResponse.
			ClientData = SBStrUtils.__Global.UTF8ToStr(U2FBase64UrlDecodeBytes(Obj.GetStringValue("clientData", "")));
			
			return Result;
		}
		
		/// <summary>
		/// Writes version only for versions other than v1.0, matching how
		/// U2FJSONLoadRegisterResponse detects v1.0.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveRegisterResponse(string Version, 
			string ClientData, byte[] RegistrationData, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			if (JSAPIVersion != U2F_JSAPI_v1_0)
				Obj.SetStringValue("version", Version);
				
			Obj.SetStringValue("registrationData", U2FBase64UrlEncodeBytes(RegistrationData));
			Obj.SetStringValue("clientData", U2FBase64UrlEncodeBytes(SBStrUtils.__Global.StrToUTF8(ClientData)));
			
			return Obj;
		}
		
		/// <summary>
		/// Decodes keyHandle, signatureData and clientData; the version reported is always v1.1.
		/// </summary>
		internal static short U2FJSONLoadSignResponse(SBJSON.TElJsonObject Obj, ref byte[] KeyHandle,
			ref byte[] SignatureData, ref string ClientData)
		{
			short Result = U2F_JSAPI_v1_1;
			
			KeyHandle = U2FBase64UrlDecodeBytes(Obj.GetStringValue("keyHandle", ""));
			SignatureData = U2FBase64UrlDecodeBytes(Obj.GetStringValue("signatureData", ""));
			ClientData = SBStrUtils.__Global.UTF8ToStr(U2FBase64UrlDecodeBytes(Obj.GetStringValue("clientData", "")));
			
			return Result;
		}
		
		/// <summary>
		/// Mirror of U2FJSONLoadSignResponse; JSAPIVersion does not change this layout.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveSignResponse(byte[] KeyHandle, 
			byte[] SignatureData, string ClientData, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Obj = new SBJSON.TElJsonObject();
			
			Obj.SetStringValue("keyHandle", U2FBase64UrlEncodeBytes(KeyHandle));
			Obj.SetStringValue("signatureData", U2FBase64UrlEncodeBytes(SignatureData));
			Obj.SetStringValue("clientData", U2FBase64UrlEncodeBytes(SBStrUtils.__Global.StrToUTF8(ClientData)));
			
			return Obj;
		}
	#endregion
	}
}
