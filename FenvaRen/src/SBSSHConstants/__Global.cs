/*
 * Shared constants for an SSH client or server: local error codes, authentication method bit
 * flags, algorithm indices bounded by FIRST/LAST markers, wire message numbers for the first and
 * second protocol versions, buffer limits, compression names and fixed message texts. The class
 * holds no state and no methods, so nothing here has a call order. Every member is a public const,
 * so other assemblies bake the values in when they compile. Renumbering or retexting a member
 * therefore needs all dependents rebuilt. Several algorithm families keep one shared curve order,
 * so an index in one family maps to another by a fixed offset.
 */
using System.Runtime;
using System.Runtime.InteropServices;



namespace SBSSHConstants
{
    // Global constants 
    // Used in most files
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class __Global
    {
        #region Constants

        /// <summary>
        /// Local error codes 1 to 11 describe failures this code detects itself. They sit below
        /// 101, so they never overlap the reason-based codes that follow.
        /// </summary>
        public const int ERROR_SSH_INVALID_IDENTIFICATION_STRING = 1;
        public const int ERROR_SSH_INVALID_VERSION = 2;
        public const int ERROR_SSH_INVALID_MESSAGE_CODE = 3;
        public const int ERROR_SSH_INVALID_CRC = 4;
        public const int ERROR_SSH_INVALID_PACKET_TYPE = 5;
        public const int ERROR_SSH_INVALID_PACKET = 6;
        public const int ERROR_SSH_UNSUPPORTED_CIPHER = 7;
        public const int ERROR_SSH_UNSUPPORTED_AUTH_TYPE = 8;
        public const int ERROR_SSH_INVALID_RSA_CHALLENGE = 9;
        public const int ERROR_SSH_AUTHENTICATION_FAILED = 10;
        public const int ERROR_SSH_INVALID_PACKET_SIZE = 11;
        /// <summary>
        /// Codes 101 to 115 equal a disconnect reason from the SSH_DISCONNECT_ group plus 100. For
        /// example, SSH_DISCONNECT_MAC_ERROR 5 gives 105 and SSH_DISCONNECT_ILLEGAL_USER_NAME 15
        /// gives 115. Reason 4 is the reserved one, so no 104 is defined.
        /// </summary>
        public const int ERROR_SSH_HOST_NOT_ALLOWED_TO_CONNECT = 101;
        public const int ERROR_SSH_PROTOCOL_ERROR = 102;
        public const int ERROR_SSH_KEY_EXCHANGE_FAILED = 103;
        public const int ERROR_SSH_INVALID_MAC = 105;

        public const int ERROR_SSH_COMPRESSION_ERROR = 106;
        public const int ERROR_SSH_SERVICE_NOT_AVAILABLE = 107;
        public const int ERROR_SSH_PROTOCOL_VERSION_NOT_SUPPORTED = 108;
        public const int ERROR_SSH_HOST_KEY_NOT_VERIFIABLE = 109;
        public const int ERROR_SSH_CONNECTION_LOST = 110;
        public const int ERROR_SSH_APPLICATION_CLOSED = 111;
        public const int ERROR_SSH_TOO_MANY_CONNECTIONS = 112;
        public const int ERROR_SSH_AUTH_CANCELLED_BY_USER = 113;
        public const int ERROR_SSH_NO_MORE_AUTH_METHODS_AVAILABLE = 114;
        public const int ERROR_SSH_ILLEGAL_USERNAME = 115;
        /// <summary>
        /// Codes 200 and up lie outside the reason-based band. They cannot be taken for a peer's
        /// disconnect reason plus 100.
        /// </summary>
        public const int ERROR_SSH_INTERNAL_ERROR = 200;
        public const int ERROR_SSH_NOT_CONNECTED = 222;
        /// <summary>
        /// The 500 and 600 bands give further local codes. Keep any new code clear of both the 1 to
        /// 11 range and the 101 to 115 range.
        /// </summary>
        public const int ERROR_SSH_CONNECTION_CANCELLED_BY_USER = 501;
        public const int ERROR_SSH_FORWARD_DISALLOWED = 502;
        public const int ERROR_SSH_ONKEYVALIDATE_NOT_ASSIGNED = 503;
        public const int ERROR_SSH_GSSKEX_SERVER_ERROR_MESSAGE = 601;
        public const int ERROR_SSH_GSSAPI_SERVER_ERROR_MESSAGE = 603;

        /// <summary>
        /// Each authentication type is a distinct bit, so a set of allowed methods fits in one
        /// short. For example, PUBLICKEY | PASSWORD = 2 | 4 = 6, and membership is tested with (set
        /// &amp; SSH_AUTH_TYPE_PASSWORD) != 0. All eight flags together make 255.
        /// </summary>
        public const short SSH_AUTH_TYPE_RHOSTS = 1;
        public const short SSH_AUTH_TYPE_PUBLICKEY = 2;
        public const short SSH_AUTH_TYPE_PASSWORD = 4;
        public const short SSH_AUTH_TYPE_HOSTBASED = 8;
        public const short SSH_AUTH_TYPE_KEYBOARD = 16;
        public const short SSH_AUTH_TYPE_GSSAPI_WITH_MIC = 32;
        public const short SSH_AUTH_TYPE_GSSAPI_KEYEX = 64;
        /// <summary>
        /// The highest flag is 128. A ninth flag would be 256, which still fits in a short.
        /// </summary>
        public const short SSH_AUTH_TYPE_PUBLICKEYAGENT = 128;

        /// <summary>
        /// Encryption algorithm indices run without gaps from SSH_EA_FIRST to SSH_EA_LAST, here 0
        /// to 36, which is 37 values. FIRST shares its value with 3DES, so a loop from FIRST to
        /// LAST inclusive visits every cipher once.
        /// </summary>
        public const short SSH_EA_FIRST = 0;
        public const short SSH_EA_3DES = 0;
        public const short SSH_EA_BLOWFISH = 1;
        public const short SSH_EA_TWOFISH256 = 2;
        public const short SSH_EA_TWOFISH192 = 3;
        public const short SSH_EA_TWOFISH128 = 4;
        public const short SSH_EA_AES256 = 5;
        public const short SSH_EA_AES192 = 6;
        public const short SSH_EA_AES128 = 7;
        public const short SSH_EA_SERPENT256 = 8;
        public const short SSH_EA_SERPENT192 = 9;
        public const short SSH_EA_SERPENT128 = 10;
        public const short SSH_EA_ARCFOUR = 11;
        public const short SSH_EA_IDEA = 12;
        public const short SSH_EA_CAST128 = 13;
        public const short SSH_EA_NONE = 14;
        public const short SSH_EA_DES = 15;
        public const short SSH_EA_AES128_CTR = 16;
        public const short SSH_EA_AES192_CTR = 17;
        public const short SSH_EA_AES256_CTR = 18;
        public const short SSH_EA_3DES_CTR = 19;
        public const short SSH_EA_BLOWFISH_CTR = 20;
        public const short SSH_EA_TWOFISH128_CTR = 21;
        public const short SSH_EA_TWOFISH192_CTR = 22;
        public const short SSH_EA_TWOFISH256_CTR = 23;
        public const short SSH_EA_SERPENT128_CTR = 24;
        public const short SSH_EA_SERPENT192_CTR = 25;
        public const short SSH_EA_SERPENT256_CTR = 26;
        public const short SSH_EA_IDEA_CTR = 27;
        public const short SSH_EA_CAST128_CTR = 28;
        public const short SSH_EA_ARCFOUR128 = 29;
        public const short SSH_EA_ARCFOUR256 = 30;
        public const short SSH_EA_AES128_GCM = 31;
        public const short SSH_EA_AES256_GCM = 32;
        public const short SSH_EA_AES128_GCM_OPENSSH = 33;
        public const short SSH_EA_AES256_GCM_OPENSSH = 34;
        public const short SSH_EA_CHACHA20 = 35;
        /// <summary>
        /// The last cipher and SSH_EA_LAST are both 36. Appending a cipher means raising LAST by
        /// hand, or a FIRST..LAST loop will skip the new entry.
        /// </summary>
        public const short SSH_EA_CHACHA20_OPENSSH = 36;
        public const short SSH_EA_LAST = 36;

        /// <summary>
        /// Compression indices 0 to 2, with NONE as FIRST. Each matches one of the
        /// STR_COMPRESS_ALG_ names further down.
        /// </summary>
        public const short SSH_CA_FIRST = 0;
        public const short SSH_CA_NONE = 0;
        public const short SSH_CA_ZLIB = 1;
        public const short SSH_CA_ZLIB_DELAYED = 2;
        public const short SSH_CA_LAST = 2;

        /// <summary>
        /// MAC algorithm indices run 0 to 18 without gaps, 19 values in all. SSH_MA_NONE sits at 4,
        /// inside the range, so a FIRST..LAST loop includes it.
        /// </summary>
        public const short SSH_MA_FIRST = 0;
        public const short SSH_MA_HMAC_SHA1 = 0;
        public const short SSH_MA_HMAC_SHA1_96 = 1;
        public const short SSH_MA_HMAC_MD5 = 2;
        public const short SSH_MA_HMAC_MD5_96 = 3;
        public const short SSH_MA_NONE = 4;
        public const short SSH_MA_HMAC_RIPEMD160 = 5;
        public const short SSH_MA_HMAC_RIPEMD = 6;
        public const short SSH_MA_HMAC_RIPEMD_OPENSSH = 7;
        public const short SSH_MA_HMAC_SHA256 = 8;
        public const short SSH_MA_HMAC_SHA256_96 = 9;
        public const short SSH_MA_UMAC32 = 10;
        public const short SSH_MA_UMAC64 = 11;
        public const short SSH_MA_UMAC96 = 12;
        public const short SSH_MA_UMAC128 = 13;
        public const short SSH_MA_HMAC_SHA2_256 = 14;
        public const short SSH_MA_HMAC_SHA2_512 = 15;
        public const short SSH_MA_AES128_GCM = 16;
        public const short SSH_MA_AES256_GCM = 17;
        /// <summary>
        /// SSH_MA_LAST is a literal 18 rather than a reference to POLY1305. Adding a MAC means
        /// raising it by hand.
        /// </summary>
        public const short SSH_MA_POLY1305 = 18;
        public const short SSH_MA_LAST = 18;

        /// <summary>
        /// Curve indices 0 to 12. The same curve order is repeated in the ECDH key exchange, ECDSA
        /// and certificate-based ECDSA ranges below, each starting at its own FIRST value.
        /// </summary>
        public const short SSH_EC_FIRST = 0;
        public const short SSH_EC_NIST_P256 = 0;
        public const short SSH_EC_NIST_P384 = 1;
        public const short SSH_EC_NIST_P521 = 2;
        public const short SSH_EC_NIST_K163 = 3;
        public const short SSH_EC_NIST_P192 = 4;
        public const short SSH_EC_NIST_P224 = 5;
        public const short SSH_EC_NIST_K233 = 6;
        public const short SSH_EC_NIST_B233 = 7;
        public const short SSH_EC_NIST_K283 = 8;
        public const short SSH_EC_NIST_K409 = 9;
        public const short SSH_EC_NIST_B409 = 10;
        public const short SSH_EC_NIST_K571 = 11;
        public const short SSH_EC_CURVE25519 = 12;
        /// <summary>
        /// LAST refers to the CURVE25519 member by name, so it tracks that member's value. A curve
        /// appended after it needs LAST retargeted.
        /// </summary>
        public const short SSH_EC_LAST = SSH_EC_CURVE25519;

        /// <summary>
        /// Key exchange indices 0 to 23 leave no gaps. SSH_KEX_FIRST is 0, which is GROUP_EXCHANGE,
        /// not DH_GROUP, because group exchange is numbered before the fixed group.
        /// </summary>
        public const short SSH_KEX_FIRST = 0;
        public const short SSH_KEX_DH_GROUP = 1;
        public const short SSH_KEX_DH_GROUP_EXCHANGE = 0;
        public const short SSH_KEX_DH_GROUP_14 = 2;
        public const short SSH_KEX_DH_GROUP_EXCHANGE256 = 3;
        /// <summary>
        /// SSH_KEX_COMMON_LAST closes the four Diffie-Hellman variants, 0 to 3. The RSA methods
        /// follow at 4 and 5.
        /// </summary>
        public const short SSH_KEX_COMMON_LAST = 3;

        public const short SSH_KEX_RSA1024_SHA1 = 4;
        public const short SSH_KEX_RSA2048_SHA256 = 5;
        /// <summary>
        /// The ECDH index equals the curve index plus SSH_KEX_ECDH_FIRST (6). For example,
        /// NIST_P384 is curve 1, so its ECDH key exchange is 1 + 6 = 7, and CURVE25519 is 12 + 6 =
        /// 18. Keep both lists in the same order.
        /// </summary>
        public const short SSH_KEX_ECDH_FIRST = 6;
        public const short SSH_KEX_ECDH_NIST_P256 = 6;
        public const short SSH_KEX_ECDH_NIST_P384 = 7;
        public const short SSH_KEX_ECDH_NIST_P521 = 8;
        public const short SSH_KEX_ECDH_NIST_K163 = 9;
        public const short SSH_KEX_ECDH_NIST_P192 = 10;
        public const short SSH_KEX_ECDH_NIST_P224 = 11;
        public const short SSH_KEX_ECDH_NIST_K233 = 12;
        public const short SSH_KEX_ECDH_NIST_B233 = 13;
        public const short SSH_KEX_ECDH_NIST_K283 = 14;
        public const short SSH_KEX_ECDH_NIST_K409 = 15;
        public const short SSH_KEX_ECDH_NIST_B409 = 16;
        public const short SSH_KEX_ECDH_NIST_K571 = 17;
        public const short SSH_KEX_ECDH_CURVE25519 = 18;
        public const short SSH_KEX_ECDH_LAST = SSH_KEX_ECDH_CURVE25519;

        /// <summary>
        /// These two Curve25519 and Curve448 methods have their own indices outside
        /// SSH_KEX_ECDH_FIRST..LAST. A loop over the ECDH range does not include them.
        /// </summary>
        public const short SSH_KEX_CURVE25519 = 19;
        public const short SSH_KEX_CURVE448 = 20;

        /// <summary>
        /// The GSS key exchange methods close the range at 21 to 23, and SSH_KEX_LAST points at
        /// SSH_KEX_GSS_LAST. A method added after them must move both markers.
        /// </summary>
        public const short SSH_KEX_GSS_FIRST = 21;
        public const short SSH_KEX_GSS_GROUP_EXCHANGE = 21;
        public const short SSH_KEX_GSS_GROUP = 22;
        public const short SSH_KEX_GSS_GROUP_14 = 23;
        public const short SSH_KEX_GSS_LAST = 23;

        public const short SSH_KEX_LAST = SSH_KEX_GSS_LAST;

        /// <summary>
        /// Public key algorithm indices run 0 to 36 without gaps, with DSS as FIRST. The plain
        /// RSA/DSS, X.509, SPKI and PGP signing variants take 0 to 7.
        /// </summary>
        public const short SSH_PK_FIRST = 0;
        public const short SSH_PK_DSS = 0;
        public const short SSH_PK_RSA = 1;
        public const short SSH_PK_X509_SIGN_RSA = 2;
        public const short SSH_PK_X509_SIGN_DSS = 3;
        public const short SSH_PK_SPKI_SIGN_RSA = 4;
        public const short SSH_PK_SPKI_SIGN_DSS = 5;
        public const short SSH_PK_PGP_SIGN_RSA = 6;
        public const short SSH_PK_PGP_SIGN_DSS = 7;
        /// <summary>
        /// The ECDSA index equals the curve index plus 8. For example, NIST_P384 (curve 1) is 9 and
        /// CURVE25519 (curve 12) is 20.
        /// </summary>
        public const short SSH_PK_ECDSA_FIRST = 8;
        public const short SSH_PK_ECDSA_NIST_P256 = 8;
        public const short SSH_PK_ECDSA_NIST_P384 = 9;
        public const short SSH_PK_ECDSA_NIST_P521 = 10;
        public const short SSH_PK_ECDSA_NIST_K163 = 11;
        public const short SSH_PK_ECDSA_NIST_P192 = 12;
        public const short SSH_PK_ECDSA_NIST_P224 = 13;
        public const short SSH_PK_ECDSA_NIST_K233 = 14;
        public const short SSH_PK_ECDSA_NIST_B233 = 15;
        public const short SSH_PK_ECDSA_NIST_K283 = 16;
        public const short SSH_PK_ECDSA_NIST_K409 = 17;
        public const short SSH_PK_ECDSA_NIST_B409 = 18;
        public const short SSH_PK_ECDSA_NIST_K571 = 19;
        public const short SSH_PK_ECDSA_CURVE25519 = 20;
        public const short SSH_PK_ECDSA_LAST = SSH_PK_ECDSA_CURVE25519;
        /// <summary>
        /// Three certificate-carrying RSA/DSS variants sit between the two ECDSA blocks, at 21 to
        /// 23.
        /// </summary>
        public const short SSH_PK_X509_SSH_RSA = 21;
        public const short SSH_PK_X509_SSH_DSS = 22;
        public const short SSH_PK_X509_RSA2048_SHA256 = 23;
        /// <summary>
        /// The certificate-based ECDSA index equals the curve index plus 24. For example, NIST_P384
        /// (curve 1) is 25 and NIST_K571 (curve 11) is 35.
        /// </summary>
        public const short SSH_PK_X509_ECDSA_SHA2_FIRST = 24;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_P256 = 24;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_P384 = 25;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_P521 = 26;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_K163 = 27;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_P192 = 28;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_P224 = 29;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_K233 = 30;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_B233 = 31;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_K283 = 32;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_K409 = 33;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_B409 = 34;
        public const short SSH_PK_X509_ECDSA_SHA2_NIST_K571 = 35;
        public const short SSH_PK_X509_ECDSA_SHA2_CURVE25519 = 36;
        public const short SSH_PK_X509_ECDSA_SHA2_LAST = SSH_PK_X509_ECDSA_SHA2_CURVE25519;

        /// <summary>
        /// SSH_PK_LAST ends the whole public key range at 36. SSH_PK_NULL is LAST + 1, so a
        /// FIRST..LAST loop never yields it, and it can stand for "no algorithm" without clashing
        /// with a real index.
        /// </summary>
        public const short SSH_PK_LAST = SSH_PK_X509_ECDSA_SHA2_CURVE25519;
        public const short SSH_PK_NULL = 37;

        /// <summary>
        /// Two tunnel error sets share values: 1 and 2 appear in both the first pair and the next
        /// group. A C# switch cannot list two case labels with the same constant value, so code
        /// must tell the sets apart by context.
        /// </summary>
        public const int SSH_TUNNEL_ERROR_FORWARD_DISALLOWED = 1;
        public const int SSH_TUNNEL_ERROR_SERVER_ERROR = 2;
        /// <summary>
        /// Values 1 to 4 equal the SSH2 channel open failure reason codes, so a reason received
        /// from the peer can be compared with them directly.
        /// </summary>
        public const int SSH_TUNNEL_ERROR_ADMINISTRATIVELY_PROHIBITED = 1;
        public const int SSH_TUNNEL_ERROR_CONNECT_FAILED = 2;
        public const int SSH_TUNNEL_ERROR_UNKNOWN_CHANNEL_TYPE = 3;
        public const int SSH_TUNNEL_ERROR_RESOURCE_SHORTAGE = 4;
        /// <summary>
        /// Tunnel codes 700 to 705 are local states, kept above the peer reason codes 1 to 4.
        /// </summary>
        public const int SSH_TUNNEL_ERROR_ALREADY_CONNECTED = 700;
        public const int SSH_TUNNEL_ERROR_NOT_BOUND_TO_SSH_CLASS = 701;
        public const int SSH_TUNNEL_ERROR_SSH_NOT_CONNECTED = 702;
        public const int SSH_TUNNEL_ERROR_UNSUPPORTED_BY_SSH_VERSION = 703;
        public const int SSH_TUNNEL_ERROR_UNSUPPORTED_ACTION = 704;
        public const int SSH_TUNNEL_ERROR_OPEN_FAILED = 705;

        /// <summary>
        /// 16 * 16384 + 1024 = 263168. The inbound buffer is sized this way because of this
        /// arithmetic.
        /// </summary>
        public const int IN_BUFFER_SIZE = 16*16384 + 1024;
        /// <summary>
        /// 16 * 8192 + 1000 = 132072, about half the inbound size.
        /// </summary>
        public const int OUT_BUFFER_SIZE = 16*8192 + 1000;
        /// <summary>
        /// The compression buffer is tied to OUT_BUFFER_SIZE, so changing the outbound size resizes
        /// it as well.
        /// </summary>
        public const int COMPR_BUFFER_SIZE = OUT_BUFFER_SIZE;
        /// <summary>
        /// SSH limits an identification line to 255 characters. The version line must fit within
        /// this size.
        /// </summary>
        public const int IDENTIFICATION_STRING_SIZE = 255;
        /// <summary>
        /// Upper bounds for certificate and OCSP data lengths and for the number of certificates.
        /// Input beyond them is to be refused, not stored.
        /// </summary>
        public const int SB_SSH_MAX_CERT_LENGTH = 32768;
        public const int SB_SSH_MAX_OCSP_LENGTH = 32768;
        public const int SB_SSH_MAX_CERT_COUNT = 1000;

        /// <summary>
        /// Message numbers for the first protocol version, as they appear on the wire. Numbers 26
        /// and 38 are not defined.
        /// </summary>
        public const int SSH1_MSG_NONE = 0;
        public const int SSH1_MSG_DISCONNECT = 1;
        public const int SSH1_MSG_PUBLIC_KEY = 2;
        public const int SSH1_MSG_SESSION_KEY = 3;
        public const int SSH1_MSG_USER = 4;
        public const int SSH1_MSG_AUTH_RHOSTS = 5;
        public const int SSH1_MSG_AUTH_RSA = 6;
        public const int SSH1_MSG_AUTH_RSA_CHALLENGE = 7;
        public const int SSH1_MSG_AUTH_RSA_RESPONSE = 8;
        public const int SSH1_MSG_AUTH_PASSWORD = 9;
        public const int SSH1_MSG_REQUEST_PTY = 10;
        public const int SSH1_MSG_WINDOW_SIZE = 11;
        public const int SSH1_MSG_EXEC_SHELL = 12;
        public const int SSH1_MSG_EXEC_CMD = 13;
        public const int SSH1_MSG_SUCCESS = 14;
        public const int SSH1_MSG_FAILURE = 15;
        public const int SSH1_MSG_STDIN_DATA = 16;
        public const int SSH1_MSG_STDOUT_DATA = 17;
        public const int SSH1_MSG_STDERR_DATA = 18;
        public const int SSH1_MSG_EOF = 19;
        public const int SSH1_MSG_EXIT_STATUS = 20;
        public const int SSH1_MSG_CHANNEL_OPEN_CONFIRMATION = 21;
        public const int SSH1_MSG_CHANNEL_OPEN_FAILURE = 22;
        public const int SSH1_MSG_CHANNEL_DATA = 23;
        public const int SSH1_MSG_CHANNEL_CLOSE = 24;
        public const int SSH1_MSG_CHANNEL_CLOSE_CONFIRMATION = 25;
        public const int SSH1_MSG_X11_OPEN = 27;
        public const int SSH1_MSG_PORT_FORWARD_REQUEST = 28;
        public const int SSH1_MSG_PORT_OPEN = 29;
        public const int SSH1_MSG_AGENT_REQUEST_FORWARDING = 30;
        public const int SSH1_MSG_AGENT_OPEN = 31;
        public const int SSH1_MSG_IGNORE = 32;
        public const int SSH1_MSG_EXIT_CONFIRMATION = 33;
        public const int SSH1_MSG_X11_REQUEST_FORWARDING = 34;
        public const int SSH1_MSG_AUTH_RHOSTS_RSA = 35;
        public const int SSH1_MSG_DEBUG = 36;
        public const int SSH1_MSG_REQUEST_COMPRESSION = 37;
        public const int SSH1_MSG_AUTH_TIS = 39;
        public const int SSH1_MSG_AUTH_TIS_CHALLENGE = 40;
        public const int SSH1_MSG_AUTH_TIS_RESPONSE = 41;

        /// <summary>
        /// Cipher numbers for the first protocol version, as sent on the wire. They are a separate
        /// numbering from the SSH_EA_ indices above, and 4 is not defined.
        /// </summary>
        public const int SSH1_CIPHER_NONE = 0;
        public const int SSH1_CIPHER_IDEA = 1;
        public const int SSH1_CIPHER_DES = 2;
        public const int SSH1_CIPHER_3DES = 3;
        public const int SSH1_CIPHER_RC4 = 5;
        public const int SSH1_CIPHER_BLOWFISH = 6;

        /// <summary>
        /// Authentication method numbers for the first protocol version, separate from the
        /// SSH_AUTH_TYPE_ bit flags.
        /// </summary>
        public const int SSH1_AUTH_RHOSTS = 1;
        public const int SSH1_AUTH_RSA = 2;
        public const int SSH1_AUTH_PASSWORD = 3;
        public const int SSH1_AUTH_RHOSTS_RSA = 4;
        public const int SSH1_AUTH_TIS = 5;
        public const int SSH1_AUTH_KERBEROS = 6;

        /// <summary>
        /// Message numbers for the second protocol version. Some names share a number because SSH
        /// reserves 30 to 49 for the negotiated key exchange method and 60 to 79 for the current
        /// authentication method.
        /// </summary>
        public const int SSH2_MSG_DISCONNECT = 1;
        public const int SSH2_MSG_IGNORE = 2;
        public const int SSH2_MSG_UNIMPLEMENTED = 3;
        public const int SSH2_MSG_DEBUG = 4;
        public const int SSH2_MSG_SERVICE_REQUEST = 5;
        public const int SSH2_MSG_SERVICE_ACCEPT = 6;
        public const int SSH2_MSG_KEXINIT = 20;
        public const int SSH2_MSG_NEWKEYS = 21;
        /// <summary>
        /// The values 30, 31 and 32 are reused by the DH, group exchange, RSA, ECDH and GSS key
        /// exchanges. A received number is only meaningful together with the key exchange in
        /// progress, and a switch cannot list these names side by side.
        /// </summary>
        public const int SSH2_MSG_KEXDH_INIT = 30;
        public const int SSH2_MSG_KEXDH_REPLY = 31;
        public const int SSH2_MSG_KEX_DH_GEX_REQUEST = 34;
        public const int SSH2_MSG_KEX_DH_GEX_GROUP = 31;
        public const int SSH2_MSG_KEX_DH_GEX_INIT = 32;
        public const int SSH2_MSG_KEX_DH_GEX_REPLY = 33;
        public const int SSH2_MSG_KEXRSA_PUBKEY = 30;
        public const int SSH2_MSG_KEXRSA_SECRET = 31;
        public const int SSH2_MSG_KEXRSA_DONE = 32;
        public const int SSH2_MSG_KEX_ECDH_INIT = 30;
        public const int SSH2_MSG_KEX_ECDH_REPLY = 31;
        public const int SSH2_MSG_USERAUTH_REQUEST = 50;
        public const int SSH2_MSG_USERAUTH_FAILURE = 51;
        public const int SSH2_MSG_USERAUTH_SUCCESS = 52;
        public const int SSH2_MSG_USERAUTH_BANNER = 53;
        /// <summary>
        /// PK_OK, INFO_REQUEST and PASSWD_CHANGEREQ are all 60. Which one was received depends on
        /// the authentication method last requested.
        /// </summary>
        public const int SSH2_MSG_USERAUTH_PK_OK = 60;
        public const int SSH2_MSG_USERAUTH_INFO_REQUEST = 60;
        public const int SSH2_MSG_USERAUTH_PASSWD_CHANGEREQ = 60;
        public const int SSH2_MSG_USERAUTH_INFO_RESPONSE = 61;
        public const int SSH2_MSG_GLOBAL_REQUEST = 80;
        public const int SSH2_MSG_REQUEST_SUCCESS = 81;
        public const int SSH2_MSG_REQUEST_FAILURE = 82;
        public const int SSH2_MSG_CHANNEL_OPEN = 90;
        public const int SSH2_MSG_CHANNEL_OPEN_CONFIRMATION = 91;
        public const int SSH2_MSG_CHANNEL_OPEN_FAILURE = 92;
        public const int SSH2_MSG_CHANNEL_WINDOW_ADJUST = 93;
        public const int SSH2_MSG_CHANNEL_DATA = 94;
        public const int SSH2_MSG_CHANNEL_EXTENDED_DATA = 95;
        public const int SSH2_MSG_CHANNEL_EOF = 96;
        public const int SSH2_MSG_CHANNEL_CLOSE = 97;
        public const int SSH2_MSG_CHANNEL_REQUEST = 98;
        public const int SSH2_MSG_CHANNEL_SUCCESS = 99;
        public const int SSH2_MSG_CHANNEL_FAILURE = 100;

        /// <summary>
        /// GSS key exchange messages reuse the method-specific 30 to 49 band. Their 30 to 34
        /// overlap the KEXDH and GEX numbers above.
        /// </summary>
        public const int SSH_MSG_KEXGSS_INIT = 30;
        public const int SSH_MSG_KEXGSS_CONTINUE = 31;
        public const int SSH_MSG_KEXGSS_COMPLETE = 32;
        public const int SSH_MSG_KEXGSS_HOSTKEY = 33;
        public const int SSH_MSG_KEXGSS_ERROR = 34;
        public const int SSH_MSG_KEXGSS_GROUPREQ = 40;
        public const int SSH_MSG_KEXGSS_GROUP = 41;

        /// <summary>
        /// GSSAPI authentication messages use the method-specific 60 to 79 band, so 60 and 61 also
        /// match PK_OK and INFO_RESPONSE.
        /// </summary>
        public const int SSH_MSG_USERAUTH_GSSAPI_RESPONSE = 60;
        public const int SSH_MSG_USERAUTH_GSSAPI_TOKEN = 61;
        public const int SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE = 63;
        public const int SSH_MSG_USERAUTH_GSSAPI_ERROR = 64;
        public const int SSH_MSG_USERAUTH_GSSAPI_ERRTOK = 65;
        public const int SSH_MSG_USERAUTH_GSSAPI_MIC = 66;

        /// <summary>
        /// Data type code for the stderr stream in extended channel data.
        /// </summary>
        public const int SSH_EXTENDED_DATA_STDERR = 1;

        /// <summary>
        /// Disconnect reason codes 1 to 15 as sent on the wire. Adding 100 to one gives the
        /// matching ERROR_SSH_ code above.
        /// </summary>
        public const int SSH_DISCONNECT_HOST_NOT_ALLOWED_TO_CONNECT = 1;
        public const int SSH_DISCONNECT_PROTOCOL_ERROR = 2;
        public const int SSH_DISCONNECT_KEY_EXCHANGE_FAILED = 3;
        public const int SSH_DISCONNECT_RESERVED = 4;
        public const int SSH_DISCONNECT_MAC_ERROR = 5;
        public const int SSH_DISCONNECT_COMPRESSION_ERROR = 6;
        public const int SSH_DISCONNECT_SERVICE_NOT_AVAILABLE = 7;
        public const int SSH_DISCONNECT_PROTOCOL_VERSION_NOT_SUPPORTED = 8;
        public const int SSH_DISCONNECT_HOST_KEY_NOT_VERIFIABLE = 9;
        public const int SSH_DISCONNECT_CONNECTION_LOST = 10;
        public const int SSH_DISCONNECT_BY_APPLICATION = 11;
        public const int SSH_DISCONNECT_TOO_MANY_CONNECTIONS = 12;
        public const int SSH_DISCONNECT_AUTH_CANCELLED_BY_USER = 13;
        public const int SSH_DISCONNECT_NO_MORE_AUTH_METHODS_AVAILABLE = 14;
        public const int SSH_DISCONNECT_ILLEGAL_USER_NAME = 15;

        public const int SSH2_HASH_ALG_SHA1 = 1;

        /// <summary>
        /// Compression algorithm names as exchanged during key exchange. The delayed zlib name
        /// turns compression on only after user authentication succeeds.
        /// </summary>
        public const string STR_COMPRESS_ALG_NONE = "none";
        public const string STR_COMPRESS_ALG_ZLIB = "zlib";
        public const string STR_COMPRESS_ALG_ZLIB_DELAYED = "zlib@openssh.com";

        /// <summary>
        /// Internal connection kinds. The 0 value NONE is the default for an unset int field.
        /// </summary>
        public const int SSH2_CONN_INTERNAL_TYPE_NONE = 0;
        public const int SSH2_CONN_INTERNAL_TYPE_SESSION = 1;
        public const int SSH_CONN_INTERNAL_TYPE_COMMAND = 2;
        public const int SSH_CONN_INTERNAL_TYPE_SHELL = 3;

        /// <summary>
        /// Connection setup states, 0 to 11. Each request-sent state is one below its confirmed
        /// state. For example, PTY_REQUEST_SENT 2 is followed by PTY_ALLOCATED 3, and
        /// SHELL_REQUEST_SENT 6 by SHELL_STARTED 7.
        /// </summary>
        public const int SSH2_CONN_INTERNAL_STATE_BEFORE = 0;
        public const int SSH2_CONN_INTERNAL_STATE_SESSION_OPENED = 1;
        public const int SSH2_CONN_INTERNAL_STATE_PTY_REQUEST_SENT = 2;
        public const int SSH2_CONN_INTERNAL_STATE_PTY_ALLOCATED = 3;
        public const int SSH2_CONN_INTERNAL_STATE_ENVIRONMENT_SENT = 4;
        public const int SSH2_CONN_INTERNAL_STATE_ENVIRONMENT_PASSED = 5;
        public const int SSH2_CONN_INTERNAL_STATE_SHELL_REQUEST_SENT = 6;
        public const int SSH2_CONN_INTERNAL_STATE_SHELL_STARTED = 7;
        public const int SSH2_CONN_INTERNAL_STATE_EXEC_REQUEST_SENT = 8;
        public const int SSH2_CONN_INTERNAL_STATE_SUBSYSTEM_REQUEST_SENT = 9;
        public const int SSH2_CONN_INTERNAL_STATE_X_REQUEST_SENT = 10;
        public const int SSH2_CONN_INTERNAL_STATE_BOUND_X_REQUEST_SENT = 11;

        /// <summary>
        /// Session types for the first protocol version. NONE is 3, not 0, so a field left at its
        /// default of 0 matches none of them.
        /// </summary>
        public const int SSH1_SESS_TYPE_SHELL = 1;
        public const int SSH1_SESS_TYPE_COMMAND = 2;
        public const int SSH1_SESS_TYPE_NONE = 3;

        /// <summary>
        /// Authentication states start at 1. A field left at its default of 0 holds none of these
        /// states.
        /// </summary>
        public const int SSH2_AUTH_STATE_NONE = 1;
        public const int SSH2_AUTH_STATE_PK = 2;
        public const int SSH2_AUTH_STATE_HOSTBASED = 3;
        public const int SSH2_AUTH_STATE_PASSWORD = 4;

        /// <summary>
        /// Declared uint because the value exceeds int.MaxValue and would not fit in an int
        /// constant.
        /// </summary>
        public const uint SSHCOMKEY_ORIG_MAGIC = 0xEBF96F3F;

        /// <summary>
        /// Fixed text fragments of remote software identification. The "0.9." entry is a prefix of
        /// the "0.9.7" entry, so a prefix or substring test for the shorter one also matches the
        /// longer one.
        /// </summary>
        public const string SSH_LEGACY_NOS_SERVER = "NOS-SSH";
        public const string SSH_LEGACY_TECTIA_LEGACY = "SSH Secure Shell Windows NT Server";
        public const string SSH_LEGACY_OPENSSH_361P2 = "OpenSSH_3.6.1p2";
        public const string SSH_LEGACY_TRU64 = "Tru64";
        public const string SSH_LEGACY_MOD_SFTP_097 = "mod_sftp/0.9.7";
        public const string SSH_LEGACY_MOD_SFTP_09X = "mod_sftp/0.9.";
        public const string SSH_LEGACY_SECURELINK = "SecureLink SSH Server";
        public const string SSH_LEGACY_INTEGRATED = "Integrated SSH Server";

        /// <summary>
        /// Key file header names, each including its trailing colon and space, so a line prefix
        /// test must include the space as well.
        /// </summary>
        public const string SSHKEY_HEADER_SUBJECT = "Subject: ";
        public const string SSHKEY_HEADER_COMMENT = "Comment: ";

        /// <summary>
        /// Fixed English message texts. Being const strings, they are compiled into callers, and
        /// edits reach them only after a rebuild.
        /// </summary>
        public const string SInvalidTunnelType = "Invalid tunnel type";
        public const string SInvalidSize = "Invalid size";
        public const string SDisconnectInvalidPacketSize = "Invalid packet size";
        public const string SDisconnectConnectionClosed = "Connection closed";
        public const string SDisconnectInvalidPacket = "Invalid packet";
        public const string SDisconnectInvalidCRC = "Invalid CRC checksum";
        public const string SDisconnectInvalidPacketType = "Invalid packet type";
        public const string SDisconnectUnsupportedCipher = "Unsupported cipher";
        public const string SDisconnectUnsupportedAuthType = "Unsupported AUTH type";
        public const string SDisconnectInvalidRSAChallenge = "Invalid RSA challenge";
        public const string SDisconnectAuthenticationFailed = "Authentication failed";
        public const string SDisconnectInternalError = "Internal error";
        public const string SDisconnectHostKeyNotVerifiable = "Host key not verifiable";
        public const string SDisconnectInvalidMAC = "Invalid MAC";
        public const string SDisconnectKeyExchangeFailed = "Key exchange failed";
        public const string SDisconnectNoMoreAuthMethodsAvailable = "No more authentication methods available";
        public const string SDisconnectInvalidChannelID = "Invalid channel ID";
        public const string SDisconnectBadService = "Bad service id";
        /// <summary>
        /// The text states the exception is used and handled internally, so a caller that sees it
        /// is meant to ignore it.
        /// </summary>
        public const string SInternalUsedException = "Internally used and handled exception. Please ignore.";
        public const string SForbidden = "Forbidden";
        public const string SCertAlgDoesNotMatchSSH = "Certificate algorithm does not match the negotiated one";
        public const string SBadCertificate = "Bad certificate";
        public const string SOnKeyValidateNotAssigned = "OnKeyValidate event handler is not assigned to the event";
        /// <summary>
        /// A longer form of the OnKeyValidate message. It tells the developer which event to
        /// handle.
        /// </summary>
        public const string SUnassignedValidationHandler = "Key validation handler is not assigned. Please handle the OnKeyValidate event and implement proper key validation code there.";
        public const string SNullArgument = "Listing argument shouldn't be equal to null";
        public const string SCannotInitializeObfuscation = "Cannot initialize obfuscation";
        /// <summary>
        /// Message text for a curve outside the SSH_EC_FIRST..SSH_EC_LAST range.
        /// </summary>
        public const string SUnsupportedCurve = "Unsupported ECDSA curve";

        #endregion
    }
}
