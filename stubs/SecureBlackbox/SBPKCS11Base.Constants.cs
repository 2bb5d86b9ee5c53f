// Lost constants of the PKCS #11 units (SBPKCS11Base, SBPKCS11Common, SBPKCS11Manager): the
// Cryptoki attribute, object-class, certificate-type and return values of the PKCS #11 v2.20 standard,
// under the several names the units read them by, and the function table (CK_FUNCTION_LIST order).
// SBPKCS11Defs holds the standard's numbers (attributes, object classes, key and certificate types,
// mechanisms, return values, flags, user types); SBPKCS11Constants and SBPKCS11 are the two other unit
// names the code reads the same numbers by.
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

namespace SBPKCS11Defs
{
	/// <summary>Cryptoki numbers of the PKCS #11 standard (v2.20, with the v2.40 SHA-224 additions).</summary>
	[ComVisible(true)]
	public class __Global
	{
		// Attribute types (CKA_)
		public const uint CKA_CLASS = 0x0, CKA_TOKEN = 0x1, CKA_PRIVATE = 0x2, CKA_LABEL = 0x3, CKA_APPLICATION = 0x10,
			CKA_VALUE = 0x11, CKA_OBJECT_ID = 0x12, CKA_CERTIFICATE_TYPE = 0x80, CKA_ISSUER = 0x81, CKA_SERIAL_NUMBER = 0x82,
			CKA_AC_ISSUER = 0x83, CKA_OWNER = 0x84, CKA_ATTR_TYPES = 0x85, CKA_TRUSTED = 0x86, CKA_CERTIFICATE_CATEGORY = 0x87,
			CKA_JAVA_MIDP_SECURITY_DOMAIN = 0x88, CKA_URL = 0x89, CKA_HASH_OF_SUBJECT_PUBLIC_KEY = 0x8A,
			CKA_HASH_OF_ISSUER_PUBLIC_KEY = 0x8B, CKA_CHECK_VALUE = 0x90, CKA_KEY_TYPE = 0x100, CKA_SUBJECT = 0x101,
			CKA_ID = 0x102, CKA_SENSITIVE = 0x103, CKA_ENCRYPT = 0x104, CKA_DECRYPT = 0x105, CKA_WRAP = 0x106,
			CKA_UNWRAP = 0x107, CKA_SIGN = 0x108, CKA_SIGN_RECOVER = 0x109, CKA_VERIFY = 0x10A, CKA_VERIFY_RECOVER = 0x10B,
			CKA_DERIVE = 0x10C, CKA_START_DATE = 0x110, CKA_END_DATE = 0x111, CKA_MODULUS = 0x120, CKA_MODULUS_BITS = 0x121,
			CKA_PUBLIC_EXPONENT = 0x122, CKA_PRIVATE_EXPONENT = 0x123, CKA_PRIME_1 = 0x124, CKA_PRIME_2 = 0x125,
			CKA_EXPONENT_1 = 0x126, CKA_EXPONENT_2 = 0x127, CKA_COEFFICIENT = 0x128, CKA_PRIME = 0x130, CKA_SUBPRIME = 0x131,
			CKA_BASE = 0x132, CKA_PRIME_BITS = 0x133, CKA_SUBPRIME_BITS = 0x134, CKA_VALUE_BITS = 0x160, CKA_VALUE_LEN = 0x161,
			CKA_EXTRACTABLE = 0x162, CKA_LOCAL = 0x163, CKA_NEVER_EXTRACTABLE = 0x164, CKA_ALWAYS_SENSITIVE = 0x165,
			CKA_KEY_GEN_MECHANISM = 0x166, CKA_MODIFIABLE = 0x170, CKA_EC_PARAMS = 0x180, CKA_EC_POINT = 0x181,
			CKA_ALWAYS_AUTHENTICATE = 0x202, CKA_WRAP_WITH_TRUSTED = 0x210;
		// Object classes (CKO_)
		public const uint CKO_DATA = 0, CKO_CERTIFICATE = 1, CKO_PUBLIC_KEY = 2, CKO_PRIVATE_KEY = 3, CKO_SECRET_KEY = 4,
			CKO_HW_FEATURE = 5, CKO_DOMAIN_PARAMETERS = 6, CKO_MECHANISM = 7, CKO_VENDOR_DEFINED = 0x80000000;
		// Certificate types (CKC_)
		public const uint CKC_X_509 = 0, CKC_X_509_ATTR_CERT = 1, CKC_WTLS = 2;
		// Key types (CKK_)
		public const uint CKK_RSA = 0, CKK_DSA = 1, CKK_DH = 2, CKK_EC = 3, CKK_X9_42_DH = 4, CKK_KEA = 5,
			CKK_GENERIC_SECRET = 0x10, CKK_RC2 = 0x11, CKK_RC4 = 0x12, CKK_DES = 0x13, CKK_DES2 = 0x14, CKK_DES3 = 0x15,
			CKK_CAST128 = 0x18, CKK_RC5 = 0x19, CKK_IDEA = 0x1A, CKK_AES = 0x1F, CKK_BLOWFISH = 0x20, CKK_TWOFISH = 0x21;
		// User types (CKU_)
		public const uint CKU_SO = 0, CKU_USER = 1, CKU_CONTEXT_SPECIFIC = 2;
		// Mechanisms (CKM_)
		public const uint CKM_RSA_PKCS_KEY_PAIR_GEN = 0x0, CKM_RSA_PKCS = 0x1, CKM_RSA_9796 = 0x2, CKM_RSA_X_509 = 0x3,
			CKM_MD2_RSA_PKCS = 0x4, CKM_MD5_RSA_PKCS = 0x5, CKM_SHA1_RSA_PKCS = 0x6, CKM_RIPEMD128_RSA_PKCS = 0x7,
			CKM_RIPEMD160_RSA_PKCS = 0x8, CKM_RSA_PKCS_OAEP = 0x9, CKM_RSA_PKCS_PSS = 0xD, CKM_SHA1_RSA_PKCS_PSS = 0xE,
			CKM_DSA_KEY_PAIR_GEN = 0x10, CKM_DSA = 0x11, CKM_DSA_SHA1 = 0x12, CKM_DH_PKCS_KEY_PAIR_GEN = 0x20,
			CKM_DH_PKCS_DERIVE = 0x21, CKM_SHA256_RSA_PKCS = 0x40, CKM_SHA384_RSA_PKCS = 0x41, CKM_SHA512_RSA_PKCS = 0x42,
			CKM_SHA256_RSA_PKCS_PSS = 0x43, CKM_SHA384_RSA_PKCS_PSS = 0x44, CKM_SHA512_RSA_PKCS_PSS = 0x45,
			CKM_SHA224_RSA_PKCS = 0x46, CKM_SHA224_RSA_PKCS_PSS = 0x47,
			CKM_RC2_KEY_GEN = 0x100, CKM_RC2_ECB = 0x101, CKM_RC2_CBC = 0x102, CKM_RC2_CBC_PAD = 0x105,
			CKM_RC4_KEY_GEN = 0x110, CKM_RC4 = 0x111, CKM_DES_KEY_GEN = 0x120, CKM_DES_ECB = 0x121, CKM_DES_CBC = 0x122,
			CKM_DES_CBC_PAD = 0x125, CKM_DES2_KEY_GEN = 0x130, CKM_DES3_KEY_GEN = 0x131, CKM_DES3_ECB = 0x132,
			CKM_DES3_CBC = 0x133, CKM_DES3_CBC_PAD = 0x136, CKM_MD2 = 0x200, CKM_MD2_HMAC = 0x201, CKM_MD5 = 0x210,
			CKM_MD5_HMAC = 0x211, CKM_SHA_1 = 0x220, CKM_SHA_1_HMAC = 0x221, CKM_RIPEMD128 = 0x230, CKM_RIPEMD160 = 0x240,
			CKM_RIPEMD160_HMAC = 0x241, CKM_SHA256 = 0x250, CKM_SHA256_HMAC = 0x251, CKM_SHA224 = 0x255,
			CKM_SHA224_HMAC = 0x256, CKM_SHA384 = 0x260, CKM_SHA384_HMAC = 0x261, CKM_SHA512 = 0x270, CKM_SHA512_HMAC = 0x271,
			CKM_CAST128_KEY_GEN = 0x320, CKM_CAST128_ECB = 0x321, CKM_CAST128_CBC = 0x322, CKM_CAST128_CBC_PAD = 0x325,
			CKM_IDEA_KEY_GEN = 0x340, CKM_IDEA_ECB = 0x341, CKM_IDEA_CBC = 0x342, CKM_IDEA_CBC_PAD = 0x345,
			CKM_GENERIC_SECRET_KEY_GEN = 0x350, CKM_EC_KEY_PAIR_GEN = 0x1040, CKM_ECDSA = 0x1041, CKM_ECDSA_SHA1 = 0x1042,
			CKM_ECDH1_DERIVE = 0x1050, CKM_AES_KEY_GEN = 0x1080, CKM_AES_ECB = 0x1081, CKM_AES_CBC = 0x1082,
			CKM_AES_CBC_PAD = 0x1085, CKM_AES_CTR = 0x1086, CKM_BLOWFISH_KEY_GEN = 0x1090, CKM_BLOWFISH_CBC = 0x1091,
			CKM_TWOFISH_KEY_GEN = 0x1092, CKM_TWOFISH_CBC = 0x1093, CKM_VENDOR_DEFINED = 0x80000000;
		// Return values (CKR_)
		public const uint CKR_OK = 0x0, CKR_CANCEL = 0x1, CKR_HOST_MEMORY = 0x2, CKR_SLOT_ID_INVALID = 0x3,
			CKR_GENERAL_ERROR = 0x5, CKR_FUNCTION_FAILED = 0x6, CKR_ARGUMENTS_BAD = 0x7, CKR_NO_EVENT = 0x8,
			CKR_ATTRIBUTE_READ_ONLY = 0x10, CKR_ATTRIBUTE_SENSITIVE = 0x11, CKR_ATTRIBUTE_TYPE_INVALID = 0x12,
			CKR_ATTRIBUTE_VALUE_INVALID = 0x13, CKR_DATA_INVALID = 0x20, CKR_DATA_LEN_RANGE = 0x21, CKR_DEVICE_ERROR = 0x30,
			CKR_DEVICE_MEMORY = 0x31, CKR_DEVICE_REMOVED = 0x32, CKR_FUNCTION_NOT_SUPPORTED = 0x54,
			CKR_KEY_HANDLE_INVALID = 0x60, CKR_MECHANISM_INVALID = 0x70, CKR_OBJECT_HANDLE_INVALID = 0x82,
			CKR_OPERATION_ACTIVE = 0x90, CKR_OPERATION_NOT_INITIALIZED = 0x91, CKR_PIN_INCORRECT = 0xA0,
			CKR_SESSION_HANDLE_INVALID = 0xB3, CKR_SIGNATURE_INVALID = 0xC0, CKR_SIGNATURE_LEN_RANGE = 0xC1,
			CKR_TOKEN_NOT_PRESENT = 0xE0, CKR_TOKEN_NOT_RECOGNIZED = 0xE1, CKR_TOKEN_WRITE_PROTECTED = 0xE2,
			CKR_USER_ALREADY_LOGGED_IN = 0x100, CKR_USER_NOT_LOGGED_IN = 0x101, CKR_BUFFER_TOO_SMALL = 0x150,
			CKR_CRYPTOKI_NOT_INITIALIZED = 0x190, CKR_CRYPTOKI_ALREADY_INITIALIZED = 0x191;
		// Flags (CKF_): C_Initialize, slot, token, session, mechanism and C_WaitForSlotEvent flags
		public const uint CKF_LIBRARY_CANT_CREATE_OS_THREADS = 0x1, CKF_OS_LOCKING_OK = 0x2;
		public const uint CKF_TOKEN_PRESENT = 0x1, CKF_REMOVABLE_DEVICE = 0x2, CKF_HW_SLOT = 0x4;
		public const uint CKF_RNG = 0x1, CKF_WRITE_PROTECTED = 0x2, CKF_LOGIN_REQUIRED = 0x4, CKF_USER_PIN_INITIALIZED = 0x8,
			CKF_PROTECTED_AUTHENTICATION_PATH = 0x100, CKF_TOKEN_INITIALIZED = 0x400;
		public const uint CKF_RW_SESSION = 0x2, CKF_SERIAL_SESSION = 0x4;
		public const uint CKF_HW = 0x1, CKF_ENCRYPT = 0x100, CKF_DECRYPT = 0x200, CKF_DIGEST = 0x400, CKF_SIGN = 0x800,
			CKF_SIGN_RECOVER = 0x1000, CKF_VERIFY = 0x2000, CKF_VERIFY_RECOVER = 0x4000, CKF_GENERATE = 0x8000,
			CKF_GENERATE_KEY_PAIR = 0x10000, CKF_WRAP = 0x20000, CKF_UNWRAP = 0x40000, CKF_DERIVE = 0x80000;
		public const uint CKF_DONT_BLOCK = 0x1;
	}
}

namespace SBPKCS11Constants
{
	/// <summary>The same Cryptoki numbers under this unit name.</summary>
	[ComVisible(true)]
	public class __Global : SBPKCS11Defs.__Global
	{
	}
}

namespace SBPKCS11
{
	/// <summary>The same Cryptoki numbers under this unit name.</summary>
	[ComVisible(true)]
	public class __Global : SBPKCS11Defs.__Global
	{
	}
}

namespace SBPKCS11Manager
{
	[ComVisible(true)]
	public static class CKC
	{
		public const uint CKC_X_509 = 0, CKC_X_509_ATTR_CERT = 1, CKC_WTLS = 2;
	}

	[ComVisible(true)]
	public static class CKA
	{
		public const uint CKA_LABEL = 0x3, CKA_APPLICATION = 0x10, CKA_VALUE = 0x11, CKA_OBJECT_ID = 0x12, CKA_CERTIFICATE_TYPE = 0x80,
			CKA_ISSUER = 0x81, CKA_SERIAL_NUMBER = 0x82, CKA_AC_ISSUER = 0x83, CKA_OWNER = 0x84, CKA_ATTR_TYPES = 0x85,
			CKA_TRUSTED = 0x86, CKA_CERTIFICATE_CATEGORY = 0x87, CKA_SUBJECT = 0x101, CKA_ID = 0x102, CKA_SENSITIVE = 0x103,
			CKA_ENCRYPT = 0x104, CKA_DECRYPT = 0x105, CKA_WRAP = 0x106, CKA_UNWRAP = 0x107, CKA_SIGN = 0x108,
			CKA_SIGN_RECOVER = 0x109, CKA_VERIFY = 0x10A, CKA_VERIFY_RECOVER = 0x10B, CKA_START_DATE = 0x110,
			CKA_END_DATE = 0x111, CKA_EXTRACTABLE = 0x162, CKA_ALWAYS_AUTHENTICATE = 0x202, CKA_TOKEN = 0x1, CKA_PRIVATE = 0x2,
			CKA_MODIFIABLE = 0x170;
	}
}
