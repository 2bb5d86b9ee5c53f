// Replacement for the lost half of the crypto library's SBSSHConstants unit: the key-file markers and
// prefixes, the PuTTY key-file field names and the tables that map the SSH algorithm indexes
// (SSH_EA_*, SSH_MA_*, SSH_PK_*, curve indexes 0..12) to the library's algorithm and curve codes.
// Written from the callers in SBSSHKeyStorage and SBSSHCommon; the strings are the SSH standards' names.
using SBConstants;
using C = SBConstants.__Global;

namespace SBSSHConstants
{
	public partial class __Global
	{
		// OpenSSH one-line public keys ("ssh-rsa AAAA... comment") and PEM envelopes
		public static readonly byte[] RSA_ID_SPACE = SBUtils.__Global.BytesOfString("ssh-rsa ");
		public static readonly byte[] DSS_ID_SPACE = SBUtils.__Global.BytesOfString("ssh-dss ");
		public static readonly byte[] SSH_ECDSA_ID = SBUtils.__Global.BytesOfString("ecdsa-sha2-");
		public static readonly byte[] BEGIN_MARKER = SBUtils.__Global.BytesOfString("-----BEGIN ");

		// IETF (RFC 4716) envelopes
		public static readonly TByteArrayConst SSHKEY_BEGIN_MARKER = "---- BEGIN SSH2 PUBLIC KEY ----";
		public static readonly TByteArrayConst SSHKEY_END_MARKER = "---- END SSH2 PUBLIC KEY ----";
		public static readonly TByteArrayConst SSHKEY_PRIVATE_BEGIN_MARKER = "---- BEGIN SSH2 ENCRYPTED PRIVATE KEY ----";
		public static readonly TByteArrayConst SSHKEY_PRIVATE_END_MARKER = "---- END SSH2 ENCRYPTED PRIVATE KEY ----";

		// Wire-format key blob heads: the length-prefixed algorithm name. The ECDSA heads stop before the
		// curve identifier, which the callers append; their length word counts "ecdsa-sha2-" plus an
		// 8-character identifier (nistp256...) or the 10-character "curve25519".
		public static readonly TByteArrayConst SSHKEY_PREFIX_RSA = "\x00\x00\x00\x07ssh-rsa";
		public static readonly TByteArrayConst SSHKEY_PREFIX_DSS = "\x00\x00\x00\x07ssh-dss";
		public static readonly TByteArrayConst SSHKEY_PREFIX_ECDSA = "\x00\x00\x00\u0013ecdsa-sha2-";
		public static readonly TByteArrayConst SSHKEY_PREFIX_ECDSA_CURVE25519 = "\x00\x00\x00\u0015ecdsa-sha2-";

		// PuTTY private key files (version 2)
		public const string PUTTYKEY_ALG_RSA = "ssh-rsa";
		public const string PUTTYKEY_ALG_DSS = "ssh-dss";
		public const string PUTTYKEY_ENCRYPTION_AES = "aes256-cbc";
		public const string PUTTYKEY_ENCRYPTION_NONE = "none";
		public static readonly byte[] PUTTYKEY_ID_V2 = SBUtils.__Global.BytesOfString("PuTTY-User-Key-File-2: ");
		public static readonly byte[] PUTTYKEY_FIELD_ENCRYPTION = SBUtils.__Global.BytesOfString("Encryption: ");
		public static readonly byte[] PUTTYKEY_FIELD_COMMENT = SBUtils.__Global.BytesOfString("Comment: ");
		public static readonly byte[] PUTTYKEY_FIELD_PUBLICLINES = SBUtils.__Global.BytesOfString("Public-Lines: ");
		public static readonly byte[] PUTTYKEY_FIELD_PRIVATELINES = SBUtils.__Global.BytesOfString("Private-Lines: ");
		public static readonly byte[] PUTTYKEY_FIELD_PRIVATEMAC = SBUtils.__Global.BytesOfString("Private-MAC: ");
		public static readonly TByteArrayConst PUTTYKEY_MAC_BEGIN = "putty-private-key-file-mac-key";

		// Curve indexes 0..12 (RFC 5656 names; the order of SSH_PK_ECDSA_NIST_P256..SSH_PK_ECDSA_CURVE25519)
		public static readonly string[] SSH2CurveIdentifierStrings = new string[] {
			"nistp256", "nistp384", "nistp521", "1.3.132.0.1", "1.2.840.10045.3.1.1", "1.3.132.0.33",
			"1.3.132.0.26", "1.3.132.0.27", "1.3.132.0.16", "1.3.132.0.36", "1.3.132.0.37", "1.3.132.0.38",
			"curve25519" };
		public static readonly int[] SSH2EllipticCurvesConversionTable = new int[] {
			C.SB_EC_NIST_P256, C.SB_EC_NIST_P384, C.SB_EC_NIST_P521, C.SB_EC_NIST_K163, C.SB_EC_NIST_P192,
			C.SB_EC_NIST_P224, C.SB_EC_NIST_K233, C.SB_EC_NIST_B233, C.SB_EC_NIST_K283, C.SB_EC_NIST_K409,
			C.SB_EC_NIST_B409, C.SB_EC_NIST_K571, C.SB_EC_CURVE25519 };

		// SSH_EA_FIRST..SSH_EA_LAST -> cipher and mode
		public static readonly int[] SSH2CipherConversionTable = new int[] {
			C.SB_ALGORITHM_CNT_3DES, C.SB_ALGORITHM_CNT_BLOWFISH, C.SB_ALGORITHM_CNT_TWOFISH256, C.SB_ALGORITHM_CNT_TWOFISH192,
			C.SB_ALGORITHM_CNT_TWOFISH128, C.SB_ALGORITHM_CNT_AES256, C.SB_ALGORITHM_CNT_AES192, C.SB_ALGORITHM_CNT_AES128,
			C.SB_ALGORITHM_CNT_SERPENT256, C.SB_ALGORITHM_CNT_SERPENT192, C.SB_ALGORITHM_CNT_SERPENT128, C.SB_ALGORITHM_CNT_RC4,
			C.SB_ALGORITHM_CNT_IDEA, C.SB_ALGORITHM_CNT_CAST128, C.SB_ALGORITHM_CNT_IDENTITY, C.SB_ALGORITHM_CNT_DES,
			C.SB_ALGORITHM_CNT_AES128, C.SB_ALGORITHM_CNT_AES192, C.SB_ALGORITHM_CNT_AES256, C.SB_ALGORITHM_CNT_3DES,
			C.SB_ALGORITHM_CNT_BLOWFISH, C.SB_ALGORITHM_CNT_TWOFISH128, C.SB_ALGORITHM_CNT_TWOFISH192, C.SB_ALGORITHM_CNT_TWOFISH256,
			C.SB_ALGORITHM_CNT_SERPENT128, C.SB_ALGORITHM_CNT_SERPENT192, C.SB_ALGORITHM_CNT_SERPENT256, C.SB_ALGORITHM_CNT_IDEA,
			C.SB_ALGORITHM_CNT_CAST128, C.SB_ALGORITHM_CNT_RC4, C.SB_ALGORITHM_CNT_RC4, C.SB_ALGORITHM_CNT_AES128,
			C.SB_ALGORITHM_CNT_AES256, C.SB_ALGORITHM_CNT_AES128, C.SB_ALGORITHM_CNT_AES256, C.SB_ALGORITHM_CNT_CHACHA20,
			C.SB_ALGORITHM_CNT_CHACHA20 };
		public static readonly int[] SSH2CipherModeConversionTable = new int[] {
			2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 0, 2, 2, 0, 2,
			3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 0, 0, 5,
			5, 5, 5, 8, 8 };

		// SSH_MA_FIRST..SSH_MA_LAST -> MAC
		public static readonly int[] SSH2MacConversionTable = new int[] {
			C.SB_ALGORITHM_MAC_HMACSHA1, C.SB_ALGORITHM_MAC_HMACSHA1, C.SB_ALGORITHM_MAC_HMACMD5, C.SB_ALGORITHM_MAC_HMACMD5,
			C.SB_ALGORITHM_CNT_IDENTITY, C.SB_ALGORITHM_MAC_HMACRIPEMD, C.SB_ALGORITHM_MAC_HMACRIPEMD, C.SB_ALGORITHM_MAC_HMACRIPEMD,
			C.SB_ALGORITHM_MAC_HMACSHA256, C.SB_ALGORITHM_MAC_HMACSHA256, C.SB_ALGORITHM_UMAC32, C.SB_ALGORITHM_UMAC64,
			C.SB_ALGORITHM_UMAC96, C.SB_ALGORITHM_UMAC128, C.SB_ALGORITHM_MAC_HMACSHA256, C.SB_ALGORITHM_MAC_HMACSHA512,
			C.SB_ALGORITHM_CNT_AES128, C.SB_ALGORITHM_CNT_AES256, C.SB_ALGORITHM_MAC_POLY1305 };

		// SSH_PK_FIRST..SSH_PK_LAST -> public key algorithm
		public static readonly int[] SSH2PublicKeyConversionTable = new int[] {
			C.SB_ALGORITHM_PK_DSA, C.SB_ALGORITHM_PK_RSA, C.SB_ALGORITHM_PK_RSA, C.SB_ALGORITHM_PK_DSA,
			C.SB_ALGORITHM_PK_RSA, C.SB_ALGORITHM_PK_DSA, C.SB_ALGORITHM_PK_RSA, C.SB_ALGORITHM_PK_DSA,
			C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA,
			C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA,
			C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA,
			C.SB_ALGORITHM_PK_EDDSA, C.SB_ALGORITHM_PK_RSA, C.SB_ALGORITHM_PK_DSA, C.SB_ALGORITHM_PK_RSA,
			C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA,
			C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA,
			C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA, C.SB_ALGORITHM_PK_ECDSA,
			C.SB_ALGORITHM_PK_EDDSA };
	}
}
