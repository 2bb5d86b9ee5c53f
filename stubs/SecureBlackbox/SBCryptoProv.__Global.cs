// Replacement for the lost unit-level part of SBCryptoProv (its __Global class): the property
// identifiers that keys, contexts, objects and providers are queried and set with, and the
// error raised when no registered provider can do an operation. The identifiers are byte
// strings compared by content (CompareContent); each is its own name in lower case, except
// the scheme values, which keep the texts the code itself uses elsewhere ("pkcs#1", "oaep"...).
using System;
using SBConstants;

namespace SBCryptoProv
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		public const int SB_ALGORITHM_PK_GOSTR3410 = 29700;
		public const int SB_ALGORITHM_DGST_GOSTR3411 = 28940;

		public static readonly TByteArrayConst SB_PROVPROP_DLL_PATH = (TByteArrayConst)"provprop.dll-path";
		public static readonly TByteArrayConst SB_PROVPROP_SESSION_HANDLE = (TByteArrayConst)"provprop.session-handle";
		public static readonly TByteArrayConst SB_PROVPROP_WINDOW_HANDLE = (TByteArrayConst)"provprop.window-handle";
		public static readonly TByteArrayConst SB_ALGPROP_BLOCK_SIZE = (TByteArrayConst)"algprop.block-size";
		public static readonly TByteArrayConst SB_ALGPROP_DEFAULT_KEY_SIZE = (TByteArrayConst)"algprop.default-key-size";
		public static readonly TByteArrayConst SB_ALGPROP_DIGEST_SIZE = (TByteArrayConst)"algprop.digest-size";
		public static readonly TByteArrayConst SB_CTXPROP_AEADCHACHA20POLY1305_AAD = (TByteArrayConst)"ctxprop.aeadchacha20poly1305-aad";
		public static readonly TByteArrayConst SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE = (TByteArrayConst)"ctxprop.aeadchacha20poly1305-poly1305mode";
		public static readonly TByteArrayConst SB_CTXPROP_AEADCHACHA20POLY1305_TAG = (TByteArrayConst)"ctxprop.aeadchacha20poly1305-tag";
		public static readonly TByteArrayConst SB_CTXPROP_AEAD_ASSOCIATED_DATA = (TByteArrayConst)"ctxprop.aead-associated-data";
		public static readonly TByteArrayConst SB_CTXPROP_AEAD_NONCE = (TByteArrayConst)"ctxprop.aead-nonce";
		public static readonly TByteArrayConst SB_CTXPROP_AEAD_TAG_SIZE = (TByteArrayConst)"ctxprop.aead-tag-size";
		public static readonly TByteArrayConst SB_CTXPROP_ALGORITHM_SCHEME = (TByteArrayConst)"ctxprop.algorithm-scheme";
		public static readonly TByteArrayConst SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE = (TByteArrayConst)"ctxprop.ccm-associated-data-size";
		public static readonly TByteArrayConst SB_CTXPROP_CCM_PAYLOAD_SIZE = (TByteArrayConst)"ctxprop.ccm-payload-size";
		public static readonly TByteArrayConst SB_CTXPROP_CHACHA20_COUNTER = (TByteArrayConst)"ctxprop.chacha20-counter";
		public static readonly TByteArrayConst SB_CTXPROP_CTR_LITTLE_ENDIAN = (TByteArrayConst)"ctxprop.ctr-little-endian";
		public static readonly TByteArrayConst SB_CTXPROP_EC_PLAIN_ECDSA = (TByteArrayConst)"ctxprop.ec-plain-ecdsa";
		public static readonly TByteArrayConst SB_CTXPROP_EDDSA_CONTEXT = (TByteArrayConst)"ctxprop.eddsa-context";
		public static readonly TByteArrayConst SB_CTXPROP_EDDSA_HASHED_EDDSA = (TByteArrayConst)"ctxprop.eddsa-hashed-eddsa";
		public static readonly TByteArrayConst SB_CTXPROP_GOST28147_1989_PARAMETERS = (TByteArrayConst)"ctxprop.gost28147-1989-parameters";
		public static readonly TByteArrayConst SB_CTXPROP_GOST28147_1989_PARAMSET = (TByteArrayConst)"ctxprop.gost28147-1989-paramset";
		public static readonly TByteArrayConst SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING = (TByteArrayConst)"ctxprop.gost28147-1989-use-key-meshing";
		public static readonly TByteArrayConst SB_CTXPROP_GOST3410_CEK_MAC = (TByteArrayConst)"ctxprop.gost3410-cek-mac";
		public static readonly TByteArrayConst SB_CTXPROP_GOST3410_EPHEMERAL_KEY = (TByteArrayConst)"ctxprop.gost3410-ephemeral-key";
		public static readonly TByteArrayConst SB_CTXPROP_GOST3410_UKM = (TByteArrayConst)"ctxprop.gost3410-ukm";
		public static readonly TByteArrayConst SB_CTXPROP_GOSTR3411_1994_PARAMETERS = (TByteArrayConst)"ctxprop.gostr3411-1994-parameters";
		public static readonly TByteArrayConst SB_CTXPROP_GOSTR3411_1994_PARAMSET = (TByteArrayConst)"ctxprop.gostr3411-1994-paramset";
		public static readonly TByteArrayConst SB_CTXPROP_HASH_ALGORITHM = (TByteArrayConst)"ctxprop.hash-algorithm";
		public static readonly TByteArrayConst SB_CTXPROP_HASH_FUNC_OID = (TByteArrayConst)"ctxprop.hash-func-oid";
		public static readonly TByteArrayConst SB_CTXPROP_INPUT_IS_HASH = (TByteArrayConst)"ctxprop.input-is-hash";
		public static readonly TByteArrayConst SB_CTXPROP_MACALGORITHM = (TByteArrayConst)"ctxprop.macalgorithm";
		public static readonly TByteArrayConst SB_CTXPROP_MGF_ALGORITHM = (TByteArrayConst)"ctxprop.mgf-algorithm";
		public static readonly TByteArrayConst SB_CTXPROP_PADDING_TYPE = (TByteArrayConst)"ctxprop.padding-type";
		public static readonly TByteArrayConst SB_CTXPROP_SALT_SIZE = (TByteArrayConst)"ctxprop.salt-size";
		public static readonly TByteArrayConst SB_CTXPROP_SHAKE_OUTPUT_LENGTH = (TByteArrayConst)"ctxprop.shake-output-length";
		public static readonly TByteArrayConst SB_CTXPROP_SKIP_KEYSTREAM_BYTES = (TByteArrayConst)"ctxprop.skip-keystream-bytes";
		public static readonly TByteArrayConst SB_CTXPROP_STR_LABEL = (TByteArrayConst)"ctxprop.str-label";
		public static readonly TByteArrayConst SB_CTXPROP_TRAILER_FIELD = (TByteArrayConst)"ctxprop.trailer-field";
		public static readonly TByteArrayConst SB_CTXPROP_USE_ALGORITHM_PREFIX = (TByteArrayConst)"ctxprop.use-algorithm-prefix";
		public static readonly TByteArrayConst SB_KEYPROP_DH_G = (TByteArrayConst)"keyprop.dh-g";
		public static readonly TByteArrayConst SB_KEYPROP_DH_P = (TByteArrayConst)"keyprop.dh-p";
		public static readonly TByteArrayConst SB_KEYPROP_DH_PEER_Y = (TByteArrayConst)"keyprop.dh-peer-y";
		public static readonly TByteArrayConst SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS = (TByteArrayConst)"keyprop.dh-preserve-group-params";
		public static readonly TByteArrayConst SB_KEYPROP_DH_X = (TByteArrayConst)"keyprop.dh-x";
		public static readonly TByteArrayConst SB_KEYPROP_DH_Y = (TByteArrayConst)"keyprop.dh-y";
		public static readonly TByteArrayConst SB_KEYPROP_DSA_G = (TByteArrayConst)"keyprop.dsa-g";
		public static readonly TByteArrayConst SB_KEYPROP_DSA_P = (TByteArrayConst)"keyprop.dsa-p";
		public static readonly TByteArrayConst SB_KEYPROP_DSA_Q = (TByteArrayConst)"keyprop.dsa-q";
		public static readonly TByteArrayConst SB_KEYPROP_DSA_QBITS = (TByteArrayConst)"keyprop.dsa-qbits";
		public static readonly TByteArrayConst SB_KEYPROP_DSA_STRICT_VALIDATION = (TByteArrayConst)"keyprop.dsa-strict-validation";
		public static readonly TByteArrayConst SB_KEYPROP_DSA_X = (TByteArrayConst)"keyprop.dsa-x";
		public static readonly TByteArrayConst SB_KEYPROP_DSA_Y = (TByteArrayConst)"keyprop.dsa-y";
		public static readonly TByteArrayConst SB_KEYPROP_EC_A = (TByteArrayConst)"keyprop.ec-a";
		public static readonly TByteArrayConst SB_KEYPROP_EC_B = (TByteArrayConst)"keyprop.ec-b";
		public static readonly TByteArrayConst SB_KEYPROP_EC_BP = (TByteArrayConst)"keyprop.ec-bp";
		public static readonly TByteArrayConst SB_KEYPROP_EC_COMPRESS_POINTS = (TByteArrayConst)"keyprop.ec-compress-points";
		public static readonly TByteArrayConst SB_KEYPROP_EC_CURVE = (TByteArrayConst)"keyprop.ec-curve";
		public static readonly TByteArrayConst SB_KEYPROP_EC_CURVE_INT = (TByteArrayConst)"keyprop.ec-curve-int";
		public static readonly TByteArrayConst SB_KEYPROP_EC_D = (TByteArrayConst)"keyprop.ec-d";
		public static readonly TByteArrayConst SB_KEYPROP_EC_FIELD = (TByteArrayConst)"keyprop.ec-field";
		public static readonly TByteArrayConst SB_KEYPROP_EC_FIELD_BITS = (TByteArrayConst)"keyprop.ec-field-bits";
		public static readonly TByteArrayConst SB_KEYPROP_EC_FIELD_INT = (TByteArrayConst)"keyprop.ec-field-int";
		public static readonly TByteArrayConst SB_KEYPROP_EC_FIELD_TYPE = (TByteArrayConst)"keyprop.ec-field-type";
		public static readonly TByteArrayConst SB_KEYPROP_EC_FIELD_TYPE_INT = (TByteArrayConst)"keyprop.ec-field-type-int";
		public static readonly TByteArrayConst SB_KEYPROP_EC_H = (TByteArrayConst)"keyprop.ec-h";
		public static readonly TByteArrayConst SB_KEYPROP_EC_HYBRID_POINTS = (TByteArrayConst)"keyprop.ec-hybrid-points";
		public static readonly TByteArrayConst SB_KEYPROP_EC_K1 = (TByteArrayConst)"keyprop.ec-k1";
		public static readonly TByteArrayConst SB_KEYPROP_EC_K2 = (TByteArrayConst)"keyprop.ec-k2";
		public static readonly TByteArrayConst SB_KEYPROP_EC_K3 = (TByteArrayConst)"keyprop.ec-k3";
		public static readonly TByteArrayConst SB_KEYPROP_EC_K4 = (TByteArrayConst)"keyprop.ec-k4";
		public static readonly TByteArrayConst SB_KEYPROP_EC_M = (TByteArrayConst)"keyprop.ec-m";
		public static readonly TByteArrayConst SB_KEYPROP_EC_N = (TByteArrayConst)"keyprop.ec-n";
		public static readonly TByteArrayConst SB_KEYPROP_EC_P = (TByteArrayConst)"keyprop.ec-p";
		public static readonly TByteArrayConst SB_KEYPROP_EC_Q = (TByteArrayConst)"keyprop.ec-q";
		public static readonly TByteArrayConst SB_KEYPROP_EC_QX = (TByteArrayConst)"keyprop.ec-qx";
		public static readonly TByteArrayConst SB_KEYPROP_EC_QY = (TByteArrayConst)"keyprop.ec-qy";
		public static readonly TByteArrayConst SB_KEYPROP_EC_SEED = (TByteArrayConst)"keyprop.ec-seed";
		public static readonly TByteArrayConst SB_KEYPROP_EC_SUBGROUP_BITS = (TByteArrayConst)"keyprop.ec-subgroup-bits";
		public static readonly TByteArrayConst SB_KEYPROP_EC_X = (TByteArrayConst)"keyprop.ec-x";
		public static readonly TByteArrayConst SB_KEYPROP_EC_Y = (TByteArrayConst)"keyprop.ec-y";
		public static readonly TByteArrayConst SB_KEYPROP_EDDSA_PUBLIC_KEY = (TByteArrayConst)"keyprop.eddsa-public-key";
		public static readonly TByteArrayConst SB_KEYPROP_EDDSA_SECRET_KEY = (TByteArrayConst)"keyprop.eddsa-secret-key";
		public static readonly TByteArrayConst SB_KEYPROP_EDDSA_STRICT_VALIDATION = (TByteArrayConst)"keyprop.eddsa-strict-validation";
		public static readonly TByteArrayConst SB_KEYPROP_ELGAMAL_G = (TByteArrayConst)"keyprop.elgamal-g";
		public static readonly TByteArrayConst SB_KEYPROP_ELGAMAL_P = (TByteArrayConst)"keyprop.elgamal-p";
		public static readonly TByteArrayConst SB_KEYPROP_ELGAMAL_X = (TByteArrayConst)"keyprop.elgamal-x";
		public static readonly TByteArrayConst SB_KEYPROP_ELGAMAL_Y = (TByteArrayConst)"keyprop.elgamal-y";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_A = (TByteArrayConst)"keyprop.gost-r3410-1994-a";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_C = (TByteArrayConst)"keyprop.gost-r3410-1994-c";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_D = (TByteArrayConst)"keyprop.gost-r3410-1994-d";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_P = (TByteArrayConst)"keyprop.gost-r3410-1994-p";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_Q = (TByteArrayConst)"keyprop.gost-r3410-1994-q";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_X = (TByteArrayConst)"keyprop.gost-r3410-1994-x";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_X0 = (TByteArrayConst)"keyprop.gost-r3410-1994-x0";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_Y = (TByteArrayConst)"keyprop.gost-r3410-1994-y";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET = (TByteArrayConst)"keyprop.gost-r3410-digest-paramset";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET = (TByteArrayConst)"keyprop.gost-r3410-encryption-paramset";
		public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_PARAMSET = (TByteArrayConst)"keyprop.gost-r3410-paramset";
		public static readonly TByteArrayConst SB_KEYPROP_HASH_ALGORITHM = (TByteArrayConst)"keyprop.hash-algorithm";
		public static readonly TByteArrayConst SB_KEYPROP_ID = (TByteArrayConst)"keyprop.id";
		public static readonly TByteArrayConst SB_KEYPROP_ISSUER = (TByteArrayConst)"keyprop.issuer";
		public static readonly TByteArrayConst SB_KEYPROP_KEYFORMAT = (TByteArrayConst)"keyprop.keyformat";
		public static readonly TByteArrayConst SB_KEYPROP_LABEL = (TByteArrayConst)"keyprop.label";
		public static readonly TByteArrayConst SB_KEYPROP_MGF_ALGORITHM = (TByteArrayConst)"keyprop.mgf-algorithm";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_CREATE_FREE_OBJECT = (TByteArrayConst)"keyprop.pkcs11-create-free-object";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_CREATE_PUBLIC = (TByteArrayConst)"keyprop.pkcs11-create-public";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_ID = (TByteArrayConst)"keyprop.pkcs11-id";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_KEY_HANDLE = (TByteArrayConst)"keyprop.pkcs11-key-handle";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_LABEL = (TByteArrayConst)"keyprop.pkcs11-label";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_PERSISTENT = (TByteArrayConst)"keyprop.pkcs11-persistent";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_PRIVATE = (TByteArrayConst)"keyprop.pkcs11-private";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_PUBKEY_HANDLE = (TByteArrayConst)"keyprop.pkcs11-pubkey-handle";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_PUBLIC_KEY_FIRST = (TByteArrayConst)"keyprop.pkcs11-public-key-first";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_SENSITIVE = (TByteArrayConst)"keyprop.pkcs11-sensitive";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_SESSION_HANDLE = (TByteArrayConst)"keyprop.pkcs11-session-handle";
		public static readonly TByteArrayConst SB_KEYPROP_PKCS11_SUBJECT = (TByteArrayConst)"keyprop.pkcs11-subject";
		public static readonly TByteArrayConst SB_KEYPROP_RSA_D = (TByteArrayConst)"keyprop.rsa-d";
		public static readonly TByteArrayConst SB_KEYPROP_RSA_E = (TByteArrayConst)"keyprop.rsa-e";
		public static readonly TByteArrayConst SB_KEYPROP_RSA_M = (TByteArrayConst)"keyprop.rsa-m";
		public static readonly TByteArrayConst SB_KEYPROP_RSA_RAWKEY = (TByteArrayConst)"keyprop.rsa-rawkey";
		public static readonly TByteArrayConst SB_KEYPROP_SALT_SIZE = (TByteArrayConst)"keyprop.salt-size";
		public static readonly TByteArrayConst SB_KEYPROP_SERIAL_NUMBER = (TByteArrayConst)"keyprop.serial-number";
		public static readonly TByteArrayConst SB_KEYPROP_STD_FORMAT = (TByteArrayConst)"keyprop.std-format";
		public static readonly TByteArrayConst SB_KEYPROP_STRLABEL = (TByteArrayConst)"keyprop.strlabel";
		public static readonly TByteArrayConst SB_KEYPROP_SUBJECT = (TByteArrayConst)"keyprop.subject";
		public static readonly TByteArrayConst SB_KEYPROP_TRAILER_FIELD = (TByteArrayConst)"keyprop.trailer-field";
		public static readonly TByteArrayConst SB_KEYPROP_WIN32_CERTCONTEXT = (TByteArrayConst)"keyprop.win32-certcontext";
		public static readonly TByteArrayConst SB_KEYPROP_WIN32_CNG_KEY_HANDLE = (TByteArrayConst)"keyprop.win32-cng-key-handle";
		public static readonly TByteArrayConst SB_KEYPROP_WIN32_CNG_PROV_HANDLE = (TByteArrayConst)"keyprop.win32-cng-prov-handle";
		public static readonly TByteArrayConst SB_KEYPROP_WIN32_CONTAINERNAME = (TByteArrayConst)"keyprop.win32-containername";
		public static readonly TByteArrayConst SB_KEYPROP_WIN32_KEYEXCHANGEPIN = (TByteArrayConst)"keyprop.win32-keyexchangepin";
		public static readonly TByteArrayConst SB_KEYPROP_WIN32_PROVIDERNAME = (TByteArrayConst)"keyprop.win32-providername";
		public static readonly TByteArrayConst SB_KEYPROP_WIN32_SIGNATUREPIN = (TByteArrayConst)"keyprop.win32-signaturepin";
		public static readonly TByteArrayConst SB_OBJPROP_ID = (TByteArrayConst)"objprop.id";
		public static readonly TByteArrayConst SB_OBJPROP_ISSUER = (TByteArrayConst)"objprop.issuer";
		public static readonly TByteArrayConst SB_OBJPROP_LABEL = (TByteArrayConst)"objprop.label";
		public static readonly TByteArrayConst SB_OBJPROP_OBJECT_TYPE = (TByteArrayConst)"objprop.object-type";
		public static readonly TByteArrayConst SB_OBJPROP_PKCS11_OBJ_HANDLE = (TByteArrayConst)"objprop.pkcs11-obj-handle";
		public static readonly TByteArrayConst SB_OBJPROP_PKCS11_SESSION_HANDLE = (TByteArrayConst)"objprop.pkcs11-session-handle";
		public static readonly TByteArrayConst SB_OBJPROP_SERIAL_NUMBER = (TByteArrayConst)"objprop.serial-number";
		public static readonly TByteArrayConst SB_OBJPROP_SUBJECT = (TByteArrayConst)"objprop.subject";
		public static readonly TByteArrayConst SB_OBJTYPE_DATA = (TByteArrayConst)"objtype.data";
		public static readonly TByteArrayConst SB_OBJTYPE_UNKNOWN = (TByteArrayConst)"objtype.unknown";
		public static readonly TByteArrayConst SB_OBJTYPE_X509CERTIFICATE = (TByteArrayConst)"objtype.x509certificate";
		public static readonly TByteArrayConst SB_CONTAINERPROP_ID = (TByteArrayConst)"containerprop.id";
		public static readonly TByteArrayConst SB_ALGSCHEME_OAEP = (TByteArrayConst)"oaep";
		public static readonly TByteArrayConst SB_ALGSCHEME_PKCS1 = (TByteArrayConst)"pkcs#1";
		public static readonly TByteArrayConst SB_ALGSCHEME_PSS = (TByteArrayConst)"pss";

		/// <summary>
		/// Raised by the provider manager when no enabled provider supports the operation. The
		/// code is the manager's own (88088, between 88087 and 88089 of the same family).
		/// </summary>
		public static void RaiseNoSuitableProvError(int Operation, int Algorithm, int Mode)
		{
			throw new EElCryptoProviderManagerError(88088, String.Format(SBCryptoProvRS.__Global.SNoSuitableProviderInt, Operation, Algorithm, Mode));
		}

		public static void RaiseNoSuitableProvError(int Operation, string AlgOID, string AlgParams, int Mode)
		{
			throw new EElCryptoProviderManagerError(88088, String.Format(SBCryptoProvRS.__Global.SNoSuitableProviderStr, Operation, AlgOID, AlgParams, Mode));
		}
	}

	/// <summary>
	/// Operation codes passed to IsOperationSupported and GetSuitableProvider. The numbers are
	/// those the providers test literally (1 encrypt ... 6 verify detached, 7 hash, 9 key
	/// derivation, 11 key creation).
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public enum TSBCryptoProviderOperationType : int
	{
		cpotEncrypt = 1,
		cpotDecrypt = 2,
		cpotSign = 3,
		cpotSignDetached = 4,
		cpotVerify = 5,
		cpotVerifyDetached = 6,
		cpotHash = 7,
		cpotGenerateKeyPair = 8,
		cpotDeriveKey = 9,
		cpotCreateKey = 11,
	}

	/// <summary>
	/// Algorithm classes returned by GetAlgorithmClass; 1-4 are the numbers the built-in
	/// provider returns (2 is what TElSymmetricCrypto tests for a stream cipher).
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public enum TSBCryptoProviderAlgorithmClass : int
	{
		acUnknown = 0,
		acBlock = 1,
		acStream = 2,
		acPublicKey = 3,
		acHash = 4,
		acSymmetricKey = 5,
	}
}
