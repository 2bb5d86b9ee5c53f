// Lost constants of the PKCS #11 units (SBPKCS11Base, SBPKCS11Common, SBPKCS11Manager): the
// Cryptoki attribute, object-class, certificate-type and return values of the PKCS #11 v2.20 standard,
// under the several names the units read them by, and the function table (CK_FUNCTION_LIST order).
using System.Runtime.InteropServices;

namespace SBPKCS11Common
{
	[ComVisible(true)]
	public class __Global
	{
		public const uint CKA_CLASS = 0x0, CKA_TOKEN = 0x1, CKA_PRIVATE = 0x2, CKA_CERTIFICATE_TYPE = 0x80, CKA_MODIFIABLE = 0x170;
		public const uint CKO_DATA = 0, CKO_CERTIFICATE = 1, CKO_PUBLIC_KEY = 2, CKO_PRIVATE_KEY = 3, CKO_SECRET_KEY = 4, CKO_DOMAIN_PARAMETERS = 6;
		public const uint CKC_X_509 = 0, CKC_X_509_ATTR_CERT = 1, CKC_WTLS = 2;
		public const uint CKR_OK = 0, CKR_FUNCTION_FAILED = 0x6, CKR_ATTRIBUTE_TYPE_INVALID = 0x12, CKR_ATTRIBUTE_VALUE_INVALID = 0x13,
			CKR_TOKEN_WRITE_PROTECTED = 0xE2, CKR_USER_ALREADY_LOGGED_IN = 0x100;

		/// <summary>The Cryptoki entry points in CK_FUNCTION_LIST order (indexed by TSBPKCS11Function).</summary>
		public static readonly string[] PKCS11_FuncNames = new string[] {
			"C_Initialize", "C_Finalize", "C_GetInfo", "C_GetFunctionList", "C_GetSlotList", "C_GetSlotInfo", "C_GetTokenInfo",
			"C_GetMechanismList", "C_GetMechanismInfo", "C_InitToken", "C_InitPIN", "C_SetPIN", "C_OpenSession", "C_CloseSession",
			"C_CloseAllSessions", "C_GetSessionInfo", "C_GetOperationState", "C_SetOperationState", "C_Login", "C_Logout",
			"C_CreateObject", "C_CopyObject", "C_DestroyObject", "C_GetObjectSize", "C_GetAttributeValue", "C_SetAttributeValue",
			"C_FindObjectsInit", "C_FindObjects", "C_FindObjectsFinal", "C_EncryptInit", "C_Encrypt", "C_EncryptUpdate",
			"C_EncryptFinal", "C_DecryptInit", "C_Decrypt", "C_DecryptUpdate", "C_DecryptFinal", "C_DigestInit", "C_Digest",
			"C_DigestUpdate", "C_DigestKey", "C_DigestFinal", "C_SignInit", "C_Sign", "C_SignUpdate", "C_SignFinal",
			"C_SignRecoverInit", "C_SignRecover", "C_VerifyInit", "C_Verify", "C_VerifyUpdate", "C_VerifyFinal",
			"C_VerifyRecoverInit", "C_VerifyRecover", "C_DigestEncryptUpdate", "C_DecryptDigestUpdate", "C_SignEncryptUpdate",
			"C_DecryptVerifyUpdate", "C_GenerateKey", "C_GenerateKeyPair", "C_WrapKey", "C_UnwrapKey", "C_DeriveKey",
			"C_SeedRandom", "C_GenerateRandom", "C_GetFunctionStatus", "C_CancelFunction", "C_WaitForSlotEvent" };
	}
}

namespace SBPKCS11Base
{
	/// <summary>Cryptoki functions, in the order of SBPKCS11Common.__Global.PKCS11_FuncNames.</summary>
	[ComVisible(true)]
	public enum TSBPKCS11Function
	{
		fnInitialize, fnFinalize, fnGetInfo, fnGetFunctionList, fnGetSlotList, fnGetSlotInfo, fnGetTokenInfo,
		fnGetMechanismList, fnGetMechanismInfo, fnInitToken, fnInitPIN, fnSetPIN, fnOpenSession, fnCloseSession,
		fnCloseAllSessions, fnGetSessionInfo, fnGetOperationState, fnSetOperationState, fnLogin, fnLogout,
		fnCreateObject, fnCopyObject, fnDestroyObject, fnGetObjectSize, fnGetAttributeValue, fnSetAttributeValue,
		fnFindObjectsInit, fnFindObjects, fnFindObjectsFinal, fnEncryptInit, fnEncrypt, fnEncryptUpdate,
		fnEncryptFinal, fnDecryptInit, fnDecrypt, fnDecryptUpdate, fnDecryptFinal, fnDigestInit, fnDigest,
		fnDigestUpdate, fnDigestKey, fnDigestFinal, fnSignInit, fnSign, fnSignUpdate, fnSignFinal,
		fnSignRecoverInit, fnSignRecover, fnVerifyInit, fnVerify, fnVerifyUpdate, fnVerifyFinal,
		fnVerifyRecoverInit, fnVerifyRecover, fnDigestEncryptUpdate, fnDecryptDigestUpdate, fnSignEncryptUpdate,
		fnDecryptVerifyUpdate, fnGenerateKey, fnGenerateKeyPair, fnWrapKey, fnUnwrapKey, fnDeriveKey,
		fnSeedRandom, fnGenerateRandom, fnGetFunctionStatus, fnCancelFunction, fnWaitForSlotEvent
	}

	[ComVisible(true)]
	public enum CK_ATTRIBUTE_TYPE : uint
	{
		CKA_SUBJECT = 0x101, CKA_SENSITIVE = 0x103, CKA_ENCRYPT = 0x104, CKA_DECRYPT = 0x105, CKA_WRAP = 0x106, CKA_UNWRAP = 0x107,
		CKA_SIGN = 0x108, CKA_SIGN_RECOVER = 0x109, CKA_VERIFY = 0x10A, CKA_CHECK_VALUE = 0x90, CKA_TRUSTED = 0x86,
		CKA_EXTRACTABLE = 0x162, CKA_NEVER_EXTRACTABLE = 0x164, CKA_ALWAYS_SENSITIVE = 0x165,
		CKA_ALWAYS_AUTHENTICATE = 0x202, CKA_WRAP_WITH_TRUSTED = 0x210
	}

	[ComVisible(true)]
	public static class TElPKCS11CryptokiConstants
	{
		public const uint CKA_VALUE = 0x11, CKA_SERIAL_NUMBER = 0x82, CKA_AC_ISSUER = 0x83, CKA_OWNER = 0x84, CKA_ATTR_TYPES = 0x85,
			CKA_TRUSTED = 0x86, CKA_KEY_TYPE = 0x100, CKA_SUBJECT = 0x101, CKA_ID = 0x102, CKA_ENCRYPT = 0x104, CKA_WRAP = 0x106,
			CKA_VERIFY = 0x10A, CKA_VERIFY_RECOVER = 0x10B, CKA_DERIVE = 0x10C, CKA_START_DATE = 0x110, CKA_END_DATE = 0x111,
			CKA_LOCAL = 0x163;
		public const uint CKO_PUBLIC_KEY = 2;
	}

	/// <summary>Certificate attributes by their own names (the CKA_ values).</summary>
	[ComVisible(true)]
	public enum TSBPKCS11AttributeType : uint
	{
		atValue = 0x11, atCertificateType = 0x80, atIssuer = 0x81, atSerialNumber = 0x82, atTrusted = 0x86,
		atCertificateCategory = 0x87, atURL = 0x89, atHashOfSubjectPublicKey = 0x8A, atHashOfIssuerPublicKey = 0x8B,
		atCheckValue = 0x90, atSubject = 0x101, atId = 0x102, atStartDate = 0x110, atEndDate = 0x111
	}

	[ComVisible(true)]
	public enum TSBPKCS11ObjectClass : uint
	{
		ocCertificate = 1
	}
}

namespace SBPKCS11Manager
{
	[ComVisible(true)]
	public static class CKA
	{
		public const uint CKA_LABEL = 0x3, CKA_APPLICATION = 0x10, CKA_VALUE = 0x11, CKA_OBJECT_ID = 0x12, CKA_CERTIFICATE_TYPE = 0x80,
			CKA_ISSUER = 0x81, CKA_SERIAL_NUMBER = 0x82, CKA_AC_ISSUER = 0x83, CKA_OWNER = 0x84, CKA_ATTR_TYPES = 0x85,
			CKA_TRUSTED = 0x86, CKA_CERTIFICATE_CATEGORY = 0x87, CKA_SUBJECT = 0x101, CKA_ID = 0x102, CKA_SENSITIVE = 0x103,
			CKA_ENCRYPT = 0x104, CKA_DECRYPT = 0x105, CKA_WRAP = 0x106, CKA_UNWRAP = 0x107, CKA_SIGN = 0x108,
			CKA_SIGN_RECOVER = 0x109, CKA_VERIFY = 0x10A, CKA_VERIFY_RECOVER = 0x10B, CKA_START_DATE = 0x110,
			CKA_END_DATE = 0x111, CKA_EXTRACTABLE = 0x162, CKA_ALWAYS_AUTHENTICATE = 0x202;
	}
}
