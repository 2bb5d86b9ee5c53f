/*
 * Translates the library's integer algorithm constants into other forms: OID byte arrays, display
 * names, and related constants. Those related constants are the hash inside a signature constant,
 * the HMAC over a hash and the reverse, and the ECDSA signature for a hash. Each method is a
 * self-contained switch lookup that keeps no state of its own, so calls can come in any order.
 * Unmatched input goes to a default branch. That branch either delegates to GetOIDBySigAlgorithm,
 * prints a hex text, or returns SB_CERT_ALGORITHM_UNKNOWN. GetAlgorithmNameByOID chains
 * GetAlgorithmByOID into the name table, and the HMAC pair of methods are exact inverses of each
 * other.
 */
using System.Windows.Forms;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;


namespace SBConstants {
public partial class __Global {
		/// <summary>
		/// Maps an algorithm constant to the OID byte array that identifies it. Public-key, MGF,
		/// symmetric, hash, MAC, GOST key and AEAD constants are handled directly. Anything not
		/// listed goes to GetOIDBySigAlgorithm, so combined hash-with-signature constants such as
		/// SB_CERT_ALGORITHM_SHA256_RSASIG get their OID from that method, not from this switch. C#
		/// requires every case label in one switch to be a distinct constant, so adding a constant
		/// whose value collides with an existing label will not compile.
		/// </summary>
		public static byte[] GetOIDByAlgorithm (int Algorithm) {
			byte[] Result = SBUtils.__Global.EmptyArray();
			switch (Algorithm) {
				// Signature algorithms
				case SB_CERT_ALGORITHM_PK_RSA:
				// The key-type constant and its plain counterpart are stacked as two labels and
				// share one OID, so the returned array alone does not tell which of the two was
				// passed in. The same holds for the DSA, DH and ElGamal pairs below.
				case SB_CERT_ALGORITHM_RSA: Result = SB_OID_RSAENCRYPTION; break;
				// RIPEMD-160 with RSA is resolved here directly, so it gets
				// SB_OID_RSASIGNATURE_RIPEMD160 from this switch. The other hash-with-RSA
				// constants have no case here and are left to the default branch.
				case SB_CERT_ALGORITHM_RIPEMD160_RSASIG: Result = SB_OID_RSASIGNATURE_RIPEMD160; break;
				case SB_CERT_ALGORITHM_PK_DSA:
				case SB_CERT_ALGORITHM_DSA: Result = SB_OID_DSA; break;
				case SB_CERT_ALGORITHM_PK_DH:
				case SB_CERT_ALGORITHM_DH: Result = SB_OID_DH; break;
				case SB_CERT_ALGORITHM_PK_ELGAMAL:
				case SB_CERT_ALGORITHM_ELGAMAL: Result = SB_OID_ELGAMAL; break;
				// The generic EC key constant and the ECDSA key constant map to different OIDs.
				// PK_EC gets the EC key identifier, while PK_ECDSA gets the recommended-ECDSA one.
				case SB_CERT_ALGORITHM_PK_EC: Result = SB_OID_EC_KEY; break;
				case SB_CERT_ALGORITHM_PK_ECDSA: Result = SB_OID_ECDSA_RECOMMENDED; break;
				// MGF
				case SB_CERT_ALGORITHM_MGF1: Result = SB_OID_MGF1; break;
				// Each hash-specific MGF1 variant has its own OID constant. The bare MGF1 label
				// above returns the generic MGF1 identifier, with no hash bound to it.
				case SB_CERT_ALGORITHM_SHA1_MGF1: Result = SB_OID_MGF1_SHA1; break;
				case SB_CERT_ALGORITHM_SHA224_MGF1: Result = SB_OID_MGF1_SHA224; break;
				case SB_CERT_ALGORITHM_SHA256_MGF1: Result = SB_OID_MGF1_SHA256; break;
				case SB_CERT_ALGORITHM_SHA384_MGF1: Result = SB_OID_MGF1_SHA384; break;
				case SB_CERT_ALGORITHM_SHA512_MGF1: Result = SB_OID_MGF1_SHA512; break;
				case SB_CERT_ALGORITHM_RIPEMD160_MGF1: Result = SB_OID_MGF1_RIPEMD160; break;
				case SB_CERT_ALGORITHM_WHIRLPOOL_MGF1: Result = SB_OID_MGF1_WHIRLPOOL; break;
				// Sym. algorithms
				case SB_CERT_ALGORITHM_SYMM_RC4: Result = SB_OID_RC4; break;
				case SB_CERT_ALGORITHM_SYMM_RC2: Result = SB_OID_RC2_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_3DES: Result = SB_OID_DES_EDE3_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_DES: Result = SB_OID_DES_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_AES128: Result = SB_OID_AES128_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_AES192: Result = SB_OID_AES192_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_AES256: Result = SB_OID_AES256_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_BLOWFISH: Result = SB_OID_BLOWFISH_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_CAMELLIA128: Result = SB_OID_CAMELLIA128_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_CAMELLIA192: Result = SB_OID_CAMELLIA192_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_CAMELLIA256: Result = SB_OID_CAMELLIA256_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_CAST128: Result = SB_OID_CAST5_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_SERPENT128: Result = SB_OID_SERPENT128_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_SERPENT192: Result = SB_OID_SERPENT192_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_SERPENT256: Result = SB_OID_SERPENT256_CBC; break;
				case SB_CERT_ALGORITHM_SYMM_CHACHA20: Result = SB_OID_CHACHA20_ELDOS; break;
				case SB_CERT_ALGORITHM_SYMM_IDENTITY: Result = SB_OID_IDENTITY_ELDOS; break;
				case SB_CERT_ALGORITHM_SYMM_TWOFISH128:
				// Plain Twofish is stacked on the 128-bit label, so SB_CERT_ALGORITHM_SYMM_TWOFISH
				// and SYMM_TWOFISH128 both return the 128-bit Twofish OID. The 192- and 256-bit
				// sizes each have their own; the order of these cases has no effect on the result.
				case SB_CERT_ALGORITHM_SYMM_TWOFISH: Result = SB_OID_TWOFISH128_ELDOS; break;
				case SB_CERT_ALGORITHM_SYMM_TWOFISH256: Result = SB_OID_TWOFISH256_ELDOS; break;
				case SB_CERT_ALGORITHM_SYMM_TWOFISH192: Result = SB_OID_TWOFISH192_ELDOS; break;
				// The unspecified-symmetric constant gets its own identifier here instead of
				// falling through to GetOIDBySigAlgorithm.
				case SB_CERT_ALGORITHM_SYMM_UNSPECIFIED: Result = SB_OID_SYMMETRIC_ELDOS; break;
				// Hash algorithms
				case SB_CERT_ALGORITHM_SHA1: Result = SB_OID_SHA1; break;
				case SB_CERT_ALGORITHM_MD2: Result = SB_OID_MD2; break;
				case SB_CERT_ALGORITHM_MD4: Result = SB_OID_MD4; break;
				case SB_CERT_ALGORITHM_MD5: Result = SB_OID_MD5; break;
				case SB_CERT_ALGORITHM_SHA224: Result = SB_OID_SHA224; break;
				case SB_CERT_ALGORITHM_SHA256: Result = SB_OID_SHA256; break;
				case SB_CERT_ALGORITHM_SHA384: Result = SB_OID_SHA384; break;
				case SB_CERT_ALGORITHM_SHA512: Result = SB_OID_SHA512; break;
				case SB_CERT_ALGORITHM_SHA3_224: Result = SB_OID_SHA3_224; break;
				case SB_CERT_ALGORITHM_SHA3_256: Result = SB_OID_SHA3_256; break;
				case SB_CERT_ALGORITHM_SHA3_384: Result = SB_OID_SHA3_384; break;
				case SB_CERT_ALGORITHM_SHA3_512: Result = SB_OID_SHA3_512; break;
				case SB_CERT_ALGORITHM_SHAKE128: Result = SB_OID_SHAKE_128; break;
				case SB_CERT_ALGORITHM_SHAKE256: Result = SB_OID_SHAKE_256; break;
				// The fixed-length and variable-length SHAKE constants are separate cases with
				// separate OIDs. Choosing SHAKE128 or SHAKE128_LEN therefore changes the
				// identifier returned.
				case SB_CERT_ALGORITHM_SHAKE128_LEN: Result = SB_OID_SHAKE_128_LEN; break;
				case SB_CERT_ALGORITHM_SHAKE256_LEN: Result = SB_OID_SHAKE_256_LEN; break;
				case SB_CERT_ALGORITHM_BLAKE2S128: Result = SB_OID_BLAKE2S_128; break;
				case SB_CERT_ALGORITHM_BLAKE2S160: Result = SB_OID_BLAKE2S_160; break;
				case SB_CERT_ALGORITHM_BLAKE2S224: Result = SB_OID_BLAKE2S_224; break;
				case SB_CERT_ALGORITHM_BLAKE2S256: Result = SB_OID_BLAKE2S_256; break;
				case SB_CERT_ALGORITHM_BLAKE2B160: Result = SB_OID_BLAKE2B_160; break;
				case SB_CERT_ALGORITHM_BLAKE2B256: Result = SB_OID_BLAKE2B_256; break;
				case SB_CERT_ALGORITHM_BLAKE2B384: Result = SB_OID_BLAKE2B_384; break;
				case SB_CERT_ALGORITHM_BLAKE2B512: Result = SB_OID_BLAKE2B_512; break;
				case SB_CERT_ALGORITHM_RIPEMD160: Result = SB_OID_RIPEMD160; break;
				// Poly1305 sits in the hash block and gets its OID here.
				// SB_CERT_ALGORITHM_MAC_POLY1305, which the HMAC table below pairs with it, has no
				// case in this switch and so reaches GetOIDBySigAlgorithm.
				case SB_CERT_ALGORITHM_POLY1305: Result = SB_OID_POLY1305_ELDOS; break;
				case SB_CERT_ALGORITHM_SSL3: Result = SB_OID_SSL3; break;
				case SB_CERT_ALGORITHM_GOST_R3411_94: Result = SB_OID_GOST_R3411_1994; break;
				case SB_CERT_ALGORITHM_WHIRLPOOL: Result = SB_OID_WHIRLPOOL; break;
				// MAC algorithms
				case SB_CERT_ALGORITHM_MAC_HMAC_MD5: Result = SB_OID_HMACMD5; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA1: Result = SB_OID_HMACSHA1; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA224: Result = SB_OID_HMACSHA224; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA256: Result = SB_OID_HMACSHA256; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA384: Result = SB_OID_HMACSHA384; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA512: Result = SB_OID_HMACSHA512; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_224: Result = SB_OID_ELDOS_ALGS_HMAC_SHA3_224; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_256: Result = SB_OID_ELDOS_ALGS_HMAC_SHA3_256; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_384: Result = SB_OID_ELDOS_ALGS_HMAC_SHA3_384; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_512: Result = SB_OID_ELDOS_ALGS_HMAC_SHA3_512; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S128: Result = SB_OID_HMACBLAKE2S_128; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S160: Result = SB_OID_HMACBLAKE2S_160; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S224: Result = SB_OID_HMACBLAKE2S_224; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S256: Result = SB_OID_HMACBLAKE2S_256; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B160: Result = SB_OID_HMACBLAKE2B_160; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B256: Result = SB_OID_HMACBLAKE2B_256; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B384: Result = SB_OID_HMACBLAKE2B_384; break;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B512: Result = SB_OID_HMACBLAKE2B_512; break;
				case SB_CERT_ALGORITHM_MAC_UMAC32: Result = SB_OID_UMAC32; break;
				case SB_CERT_ALGORITHM_MAC_UMAC64: Result = SB_OID_UMAC64; break;
				case SB_CERT_ALGORITHM_MAC_UMAC96: Result = SB_OID_UMAC96; break;
				case SB_CERT_ALGORITHM_MAC_UMAC128: Result = SB_OID_UMAC128; break;
				// The GOST 28147-89 cipher constant is listed beside its MAC form, and the two map
				// to different OIDs. Passing the cipher constant where the MAC is meant yields the
				// cipher's identifier.
				case SB_CERT_ALGORITHM_SYMM_GOST_28147_89: Result = SB_OID_GOST_28147_1989; break;
				case SB_CERT_ALGORITHM_MAC_GOST_28147_89: Result = SB_OID_GOST_28147_1989_MAC; break;
				// Key algorithms
				case SB_CERT_ALGORITHM_GOST_R3410_94: Result = SB_OID_GOST_R3410_1994; break;
				// Only the GOST key algorithms are under this heading. The RSA, DSA, DH, ElGamal
				// and EC key constants are handled at the top of the switch.
				case SB_CERT_ALGORITHM_GOST_R3410_01: Result = SB_OID_GOST_R3410_2001; break;
				// AEAD algorithms
				case SB_CERT_ALGORITHM_AEAD_CHACHA20_POLY1305: Result = SB_OID_AEAD_CHACHA20_POLY1305; break;
				// Each AES key size and mode has its own constant, so AES-128 GCM and AES-128 CCM
				// return different OIDs. The plain SYMM_AES128 case above returns the CBC
				// identifier.
				case SB_CERT_ALGORITHM_AEAD_AES128_GCM: Result = SB_OID_AES128_GCM; break;
				case SB_CERT_ALGORITHM_AEAD_AES192_GCM: Result = SB_OID_AES192_GCM; break;
				case SB_CERT_ALGORITHM_AEAD_AES256_GCM: Result = SB_OID_AES256_GCM; break;
				case SB_CERT_ALGORITHM_AEAD_AES128_CCM: Result = SB_OID_AES128_CCM; break;
				case SB_CERT_ALGORITHM_AEAD_AES192_CCM: Result = SB_OID_AES192_CCM; break;
				case SB_CERT_ALGORITHM_AEAD_AES256_CCM: Result = SB_OID_AES256_CCM; break;
				default:
					// Any constant without a case above, including combined hash-with-signature
					// constants, is resolved by GetOIDBySigAlgorithm. Whatever that method returns
					// for it, recognised or not, becomes this method's result.
					Result = GetOIDBySigAlgorithm(Algorithm);
					break;
			}
			return Result;
		}




		/// <summary>
		/// Returns a display name for an algorithm constant. Several constants share a name:
		/// SB_CERT_ALGORITHM_RSA and SB_CERT_ALGORITHM_PK_RSA both give "RSA", so a name cannot be
		/// used to recover the constant. Every path returns a literal or a formatted string. A
		/// value with no case in either switch therefore produces text rather than an exception or
		/// null.
		/// </summary>
		public static string GetAlgorithmNameByAlgorithm (int Algorithm) {
			switch (Algorithm) {
				// Signature algorithms
				case SB_CERT_ALGORITHM_RSA: return "RSA";
				case SB_CERT_ALGORITHM_MD2_RSASIG: return "MD2 with RSA encryption";
				case SB_CERT_ALGORITHM_MD5_RSASIG: return "MD5 with RSA encryption";
				case SB_CERT_ALGORITHM_SHA1_RSASIG: return "SHA-1 with RSA encryption";
				case SB_CERT_ALGORITHM_DSA: return "DSA";
				case SB_CERT_ALGORITHM_SHA1_DSA: return "SHA-1 with DSA";
				case SB_CERT_ALGORITHM_SHA224_DSA: return "SHA-224 with DSA";
				case SB_CERT_ALGORITHM_SHA256_DSA: return "SHA-256 with DSA";
				case SB_CERT_ALGORITHM_SHA3_224_DSA: return "SHA3-224 with DSA";
				case SB_CERT_ALGORITHM_SHA3_256_DSA: return "SHA3-256 with DSA";
				case SB_CERT_ALGORITHM_BLAKE2S_224_DSA: return "BLAKE2S-224 with DSA";
				case SB_CERT_ALGORITHM_BLAKE2S_256_DSA: return "BLAKE2S-256 with DSA";
				case SB_CERT_ALGORITHM_DH: return "DH";
				case SB_CERT_ALGORITHM_SHA224_RSASIG: return "SHA-224 with RSA encryption";
				case SB_CERT_ALGORITHM_SHA256_RSASIG: return "SHA-256 with RSA encryption";
				case SB_CERT_ALGORITHM_SHA384_RSASIG: return "SHA-384 with RSA encryption";
				case SB_CERT_ALGORITHM_SHA512_RSASIG: return "SHA-512 with RSA encryption";
				case SB_CERT_ALGORITHM_SHA3_224_RSASIG: return "SHA3-224 with RSA encryption";
				case SB_CERT_ALGORITHM_SHA3_256_RSASIG: return "SHA3-256 with RSA encryption";
				case SB_CERT_ALGORITHM_SHA3_384_RSASIG: return "SHA3-384 with RSA encryption";
				case SB_CERT_ALGORITHM_SHA3_512_RSASIG: return "SHA3-512 with RSA encryption";
				case SB_CERT_ALGORITHM_BLAKE2S128_RSASIG: return "BLAKE2S-128 with RSA encryption";
				case SB_CERT_ALGORITHM_BLAKE2S160_RSASIG: return "BLAKE2S-160 with RSA encryption";
				case SB_CERT_ALGORITHM_BLAKE2S224_RSASIG: return "BLAKE2S-224 with RSA encryption";
				case SB_CERT_ALGORITHM_BLAKE2S256_RSASIG: return "BLAKE2S-256 with RSA encryption";
				case SB_CERT_ALGORITHM_BLAKE2B160_RSASIG: return "BLAKE2B-160 with RSA encryption";
				case SB_CERT_ALGORITHM_BLAKE2B256_RSASIG: return "BLAKE2B-256 with RSA encryption";
				case SB_CERT_ALGORITHM_BLAKE2B384_RSASIG: return "BLAKE2B-384 with RSA encryption";
				case SB_CERT_ALGORITHM_BLAKE2B512_RSASIG: return "BLAKE2B-512 with RSA encryption";
				// RSA-PSS and RSA-OAEP are named here only in their hash-free form. Hash-specific
				// PSS constants such as SB_CERT_ALGORITHM_SHA256_RSAPSS have no case in either
				// switch and come out in the hex form.
				case SB_CERT_ALGORITHM_RSAPSS: return "RSA-PSS";
				case SB_CERT_ALGORITHM_RSAOAEP: return "RSA-OAEP";
				case SB_CERT_ALGORITHM_RIPEMD160_RSASIG: return "RIPEMD-160 with RSA signature";
				case SB_CERT_ALGORITHM_ELGAMAL: return "ElGamal";
				case SB_CERT_ALGORITHM_SHA1_ECDSA: return "SHA-1 with ECDSA";
				// Three distinct ECDSA-related constants carry three distinct names. ECDSA is
				// "Recommended ECDSA", EC_SPECIFIED below is "Specified ECDSA", and PK_ECDSA
				// further down is plain "ECDSA".
				case SB_CERT_ALGORITHM_ECDSA: return "Recommended ECDSA";
				case SB_CERT_ALGORITHM_SHA224_ECDSA: return "SHA-224 with ECDSA";
				case SB_CERT_ALGORITHM_SHA256_ECDSA: return "SHA-256 with ECDSA";
				case SB_CERT_ALGORITHM_SHA384_ECDSA: return "SHA-384 with ECDSA";
				case SB_CERT_ALGORITHM_SHA512_ECDSA: return "SHA-512 with ECDSA";
				case SB_CERT_ALGORITHM_SHA3_224_ECDSA: return "SHA3-224 with ECDSA";
				case SB_CERT_ALGORITHM_SHA3_256_ECDSA: return "SHA3-256 with ECDSA";
				case SB_CERT_ALGORITHM_SHA3_384_ECDSA: return "SHA3-384 with ECDSA";
				case SB_CERT_ALGORITHM_SHA3_512_ECDSA: return "SHA3-512 with ECDSA";
				case SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA: return "BLAKE2S-128 with ECDSA";
				case SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA: return "BLAKE2S-160 with ECDSA";
				case SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA: return "BLAKE2S-224 with ECDSA";
				case SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA: return "BLAKE2S-256 with ECDSA";
				case SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA: return "BLAKE2B-160 with ECDSA";
				case SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA: return "BLAKE2B-256 with ECDSA";
				case SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA: return "BLAKE2B-384 with ECDSA";
				case SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA: return "BLAKE2B-512 with ECDSA";
				// PK algorithms
				case SB_CERT_ALGORITHM_EC: return "EC";
				case SB_CERT_ALGORITHM_EC_SPECIFIED: return "Specified ECDSA";
				// The two GOST constant pairs differ only in which standard comes first. The
				// R3410-first constants return just the signature standard, and the R3411-first
				// constants return the hash-with-signature text. GetHashAlgorithmBySigAlgorithm
				// extracts a hash only from the R3411-first pair.
				case SB_CERT_ALGORITHM_GOST_R3410_94_R3411_94: return "GOST R 34.10-94";
				case SB_CERT_ALGORITHM_GOST_R3410_01_R3411_94: return "GOST R 34.10-01";
				case SB_CERT_ALGORITHM_GOST_R3411_94_R3410_94: return "GOST R 34.11 with R 34.10-94";
				case SB_CERT_ALGORITHM_GOST_R3411_94_R3410_01: return "GOST R 34.11 with R 34.10-01";
				case SB_CERT_ALGORITHM_WHIRLPOOL_RSASIG: return "Whirlpool with RSA encryption";
				case SB_CERT_ALGORITHM_ED25519: return "Ed25519";
				case SB_CERT_ALGORITHM_ED448: return "Ed448";
				case SB_CERT_ALGORITHM_ED25519PH: return "Ed25519ph";
				case SB_CERT_ALGORITHM_ED448PH: return "Ed448ph";
				// Sym. algorithms
				case SB_CERT_ALGORITHM_SYMM_RC4: return "RC4";
				case SB_CERT_ALGORITHM_SYMM_DES: return "DES";
				case SB_CERT_ALGORITHM_SYMM_3DES: return "Triple DES";
				case SB_CERT_ALGORITHM_SYMM_RC2: return "RC2";
				case SB_CERT_ALGORITHM_SYMM_AES128: return "AES 128";
				case SB_CERT_ALGORITHM_SYMM_AES192: return "AES 192";
				case SB_CERT_ALGORITHM_SYMM_AES256: return "AES 256";
				case SB_CERT_ALGORITHM_SYMM_IDENTITY: return "Identity";
				case SB_CERT_ALGORITHM_SYMM_BLOWFISH: return "Blowfish";
				case SB_CERT_ALGORITHM_SYMM_TWOFISH: return "Twofish";
				case SB_CERT_ALGORITHM_SYMM_CAMELLIA: return "Camellia";
				case SB_CERT_ALGORITHM_SYMM_CAST128: return "CAST-128";
				case SB_CERT_ALGORITHM_SYMM_IDEA: return "IDEA";
				case SB_CERT_ALGORITHM_SYMM_SERPENT: return "Serpent";
				case SB_CERT_ALGORITHM_SYMM_TWOFISH128: return "Twofish 128";
				case SB_CERT_ALGORITHM_SYMM_TWOFISH192: return "Twofish 192";
				case SB_CERT_ALGORITHM_SYMM_TWOFISH256: return "Twofish 256";
				case SB_CERT_ALGORITHM_SYMM_CAMELLIA128: return "Camellia 128";
				case SB_CERT_ALGORITHM_SYMM_CAMELLIA192: return "Camellia 192";
				case SB_CERT_ALGORITHM_SYMM_CAMELLIA256: return "Camellia 256";
				case SB_CERT_ALGORITHM_SYMM_SERPENT128: return "Serpent 128";
				case SB_CERT_ALGORITHM_SYMM_SERPENT192: return "Serpent 192";
				case SB_CERT_ALGORITHM_SYMM_SERPENT256: return "Serpent 256";
				case SB_CERT_ALGORITHM_SYMM_SEED: return "SEED";
				case SB_CERT_ALGORITHM_SYMM_RABBIT: return "Rabbit";
				case SB_CERT_ALGORITHM_SYMM_CHACHA20: return "ChaCha20";
				// The unspecified symmetric constant gets the generic name "Symmetric" rather than
				// the hex fallback, as MAC_HMAC_UNSPECIFIED gets "HMAC" below.
				case SB_CERT_ALGORITHM_SYMM_UNSPECIFIED: return "Symmetric";
				case SB_CERT_ALGORITHM_SYMM_GOST_28147_89: return "GOST 28149-89";
				// Hash algorithms
				case SB_CERT_ALGORITHM_SHA1: return "SHA-1";
				case SB_CERT_ALGORITHM_MD5: return "MD5";
				case SB_CERT_ALGORITHM_MD2: return "MD2";
				case SB_CERT_ALGORITHM_SHA256: return "SHA-256";
				case SB_CERT_ALGORITHM_SHA384: return "SHA-384";
				case SB_CERT_ALGORITHM_SHA512: return "SHA-512";
				case SB_CERT_ALGORITHM_SHA224: return "SHA-224";
				case SB_CERT_ALGORITHM_SHA3_256: return "SHA3-256";
				case SB_CERT_ALGORITHM_SHA3_384: return "SHA3-384";
				case SB_CERT_ALGORITHM_SHA3_512: return "SHA3-512";
				case SB_CERT_ALGORITHM_SHA3_224: return "SHA3-224";
				case SB_CERT_ALGORITHM_SHAKE128: return "SHAKE-128";
				case SB_CERT_ALGORITHM_SHAKE256: return "SHAKE-256";
				// The _LEN variants are told apart from fixed SHAKE only by the
				// "(variable-length)" suffix; without it both would read SHAKE-128 or SHAKE-256.
				case SB_CERT_ALGORITHM_SHAKE128_LEN: return "SHAKE-128 (variable-length)";
				case SB_CERT_ALGORITHM_SHAKE256_LEN: return "SHAKE-256 (variable-length)";
				case SB_CERT_ALGORITHM_BLAKE2S128: return "BLAKE2S-128";
				case SB_CERT_ALGORITHM_BLAKE2S160: return "BLAKE2S-160";
				case SB_CERT_ALGORITHM_BLAKE2S224: return "BLAKE2S-224";
				case SB_CERT_ALGORITHM_BLAKE2S256: return "BLAKE2S-256";
				case SB_CERT_ALGORITHM_BLAKE2B160: return "BLAKE2B-160";
				case SB_CERT_ALGORITHM_BLAKE2B256: return "BLAKE2B-256";
				case SB_CERT_ALGORITHM_BLAKE2B384: return "BLAKE2B-384";
				case SB_CERT_ALGORITHM_BLAKE2B512: return "BLAKE2B-512";
				case SB_CERT_ALGORITHM_MD4: return "MD4";
				case SB_CERT_ALGORITHM_RIPEMD160: return "RIPEMD-160";
				case SB_CERT_ALGORITHM_CRC32: return "CRC-32";
				case SB_CERT_ALGORITHM_SSL3: return "SSL 3";
				case SB_CERT_ALGORITHM_GOST_R3411_94: return "GOST R 34.11-94";
				case SB_CERT_ALGORITHM_WHIRLPOOL: return "Whirlpool";
				case SB_CERT_ALGORITHM_POLY1305: return "Poly1305";
				// MAC algorithms
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA1: return "HMAC SHA-1";
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA224: return "HMAC SHA-224";
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA256: return "HMAC SHA-256";
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA384: return "HMAC SHA-384";
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA512: return "HMAC SHA-512";
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_224: return "HMAC SHA3-224";
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_256: return "HMAC SHA3-256";
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_384: return "HMAC SHA3-384";
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_512: return "HMAC SHA3-512";
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S128: return "HMAC BLAKE2S-128";
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S160: return "HMAC BLAKE2S-160";
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S224: return "HMAC BLAKE2S-224";
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S256: return "HMAC BLAKE2S-256";
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B160: return "HMAC BLAKE2B-160";
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B256: return "HMAC BLAKE2B-256";
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B384: return "HMAC BLAKE2B-384";
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B512: return "HMAC BLAKE2B-512";
				case SB_CERT_ALGORITHM_MAC_HMAC_MD5: return "HMAC MD5";
				// HMAC over RIPEMD-160 uses the constant MAC_HMAC_RIPEMD, which has no digest size
				// in its name. GetHMACAlgorithmByHashAlgorithm maps SB_CERT_ALGORITHM_RIPEMD160 to
				// it.
				case SB_CERT_ALGORITHM_MAC_HMAC_RIPEMD: return "HMAC RIPEMD";
				case SB_CERT_ALGORITHM_MAC_HMAC_UNSPECIFIED: return "HMAC";
				case SB_CERT_ALGORITHM_MAC_UMAC32: return "UMAC-32";
				case SB_CERT_ALGORITHM_MAC_UMAC64: return "UMAC-64";
				case SB_CERT_ALGORITHM_MAC_UMAC96: return "UMAC-96";
				case SB_CERT_ALGORITHM_MAC_UMAC128: return "UMAC-128";
				case SB_CERT_ALGORITHM_MAC_GOST_28147_89: return "GOST 28147-89";
				case SB_CERT_ALGORITHM_MAC_GOST_R3411_94: return "GOST R 34.11-94";
				// Key algorithms
				case SB_CERT_ALGORITHM_PK_RSA: return "RSA";
				case SB_CERT_ALGORITHM_PK_DSA: return "DSA";
				case SB_CERT_ALGORITHM_PK_ELGAMAL: return "ElGamal";
				case SB_CERT_ALGORITHM_GOST_R3410_94: return "GOST R 34.10-94";
				case SB_CERT_ALGORITHM_PK_EC: return "EC";
				case SB_CERT_ALGORITHM_PK_ECDSA: return "ECDSA";
				case SB_CERT_ALGORITHM_PK_DH: return "DH";
				case SB_CERT_ALGORITHM_SRP: return "SRP";
				case SB_CERT_ALGORITHM_ECDH: return "ECDH";
				case SB_CERT_ALGORITHM_GOST_R3410_01: return "GOST R 34.10-01";
				// AEAD algorithms
				case SB_CERT_ALGORITHM_AEAD_CHACHA20_POLY1305: return "ChaCha20/Poly1305";
				case SB_CERT_ALGORITHM_AEAD_AES128_GCM: return "AES-128 GCM";
				case SB_CERT_ALGORITHM_AEAD_AES192_GCM: return "AES-192 GCM";
				case SB_CERT_ALGORITHM_AEAD_AES256_GCM: return "AES-256 GCM";
				case SB_CERT_ALGORITHM_AEAD_AES128_CCM: return "AES-128 CCM";
				case SB_CERT_ALGORITHM_AEAD_AES192_CCM: return "AES-192 CCM";
				case SB_CERT_ALGORITHM_AEAD_AES256_CCM: return "AES-256 CCM";
				// PKCS #12 ciphers
				case SB_CERT_ALGORITHM_P12_SHA1_RC4_128: return "SHA1-RC4-128";
				case SB_CERT_ALGORITHM_P12_SHA1_RC4_40: return "SHA1-RC4-40";
				case SB_CERT_ALGORITHM_P12_SHA1_3DES: return "SHA1-3DES";
				case SB_CERT_ALGORITHM_P12_SHA1_RC2_128: return "SHA1-RC2-128";
				case SB_CERT_ALGORITHM_P12_SHA1_RC2_40: return "SHA1-RC2-40";
				// PKCS #5 ciphers
				case SB_CERT_ALGORITHM_P5_MD2_DES: return "MD2-DES";
				case SB_CERT_ALGORITHM_P5_MD2_RC2: return "MD2-RC2";
				case SB_CERT_ALGORITHM_P5_MD5_DES: return "MD5-DES";
				case SB_CERT_ALGORITHM_P5_MD5_RC2: return "MD5-RC2";
				case SB_CERT_ALGORITHM_P5_SHA1_DES: return "SHA1-DES";
				case SB_CERT_ALGORITHM_P5_SHA1_RC2: return "SHA1-RC2";
				default:
					// This inner switch is reached only when the outer one found no match. If one
					// of these values were also added to the outer switch, the outer case would
					// win and the inner one would never run.
					switch (Algorithm) {
						case SB_CERT_ALGORITHM_MGF1: return "MGF-1";
						case SB_CERT_ALGORITHM_SHA1_MGF1:  return "SHA-1 with MGF-1";
						case SB_CERT_ALGORITHM_P5_PBES1: return "PBES1";
						case SB_CERT_ALGORITHM_P5_PBES2: return "PBES2";
						case SB_CERT_ALGORITHM_P5_PBKDF1: return "PBKDF1";
						case SB_CERT_ALGORITHM_P5_PBKDF2: return "PBKDF2";
						case SB_CERT_ALGORITHM_P5_PBMAC1: return "PBMAC1";
						// Unmatched values are formatted as uppercase hex padded to at least four
						// digits. For example, 255 gives "Unknown (0x00FF)" and 74565 gives
						// "Unknown (0x12345)". A negative int such as -1 prints its 32-bit
						// two's-complement form, "Unknown (0xFFFFFFFF)".
						default: return string.Format("Unknown (0x{0:X4})", Algorithm);
					}
			}
		}

		/// <summary>
		/// Names an OID in two steps. GetAlgorithmByOID first turns it into an algorithm constant,
		/// with false as its second argument. GetAlgorithmNameByAlgorithm then looks that constant
		/// up. Any constant that comes back without a name case is shown in the "Unknown (0x....)"
		/// form.
		/// </summary>
		public static string GetAlgorithmNameByOID (byte[] OID) {
			return GetAlgorithmNameByAlgorithm(GetAlgorithmByOID(OID, false));
		}

		/// <summary>
		/// Extracts the digest constant from a combined hash-with-signature constant, for the RSA,
		/// DSA, ECDSA, RSA-PSS, GOST and Whirlpool-RSA variants. Bare scheme constants such as
		/// SB_CERT_ALGORITHM_RSA, SB_CERT_ALGORITHM_RSAPSS or SB_CERT_ALGORITHM_ECDSA carry no hash
		/// and return SB_CERT_ALGORITHM_UNKNOWN. A caller has to test for that value before using
		/// the result as a hash.
		/// </summary>
		public static int GetHashAlgorithmBySigAlgorithm (int Algorithm) {
			switch (Algorithm) {
				case SB_CERT_ALGORITHM_MD2_RSASIG: return SB_CERT_ALGORITHM_MD2;
				case SB_CERT_ALGORITHM_MD5_RSASIG: return SB_CERT_ALGORITHM_MD5;
				case SB_CERT_ALGORITHM_SHA1_RSASIG: return SB_CERT_ALGORITHM_SHA1;
				// Several signature families share the same hash result. SHA1_RSASIG, SHA1_DSA,
				// SHA1_ECDSA and SHA1_RSAPSS all return SB_CERT_ALGORITHM_SHA1, so the signature
				// scheme is not recoverable from the result.
				case SB_CERT_ALGORITHM_SHA1_DSA: return SB_CERT_ALGORITHM_SHA1;
				case SB_CERT_ALGORITHM_SHA224_DSA: return SB_CERT_ALGORITHM_SHA224;
				case SB_CERT_ALGORITHM_SHA256_DSA: return SB_CERT_ALGORITHM_SHA256;
				case SB_CERT_ALGORITHM_SHA3_224_DSA: return SB_CERT_ALGORITHM_SHA3_224;
				case SB_CERT_ALGORITHM_SHA3_256_DSA: return SB_CERT_ALGORITHM_SHA3_256;
				case SB_CERT_ALGORITHM_BLAKE2S_224_DSA: return SB_CERT_ALGORITHM_BLAKE2S224;
				case SB_CERT_ALGORITHM_BLAKE2S_256_DSA: return SB_CERT_ALGORITHM_BLAKE2S256;
				case SB_CERT_ALGORITHM_SHA224_RSASIG: return SB_CERT_ALGORITHM_SHA224;
				case SB_CERT_ALGORITHM_SHA256_RSASIG: return SB_CERT_ALGORITHM_SHA256;
				case SB_CERT_ALGORITHM_SHA384_RSASIG: return SB_CERT_ALGORITHM_SHA384;
				case SB_CERT_ALGORITHM_SHA512_RSASIG: return SB_CERT_ALGORITHM_SHA512;
				case SB_CERT_ALGORITHM_SHA3_224_RSASIG: return SB_CERT_ALGORITHM_SHA3_224;
				case SB_CERT_ALGORITHM_SHA3_256_RSASIG: return SB_CERT_ALGORITHM_SHA3_256;
				case SB_CERT_ALGORITHM_SHA3_384_RSASIG: return SB_CERT_ALGORITHM_SHA3_384;
				case SB_CERT_ALGORITHM_SHA3_512_RSASIG: return SB_CERT_ALGORITHM_SHA3_512;
				case SB_CERT_ALGORITHM_BLAKE2S128_RSASIG: return SB_CERT_ALGORITHM_BLAKE2S128;
				case SB_CERT_ALGORITHM_BLAKE2S160_RSASIG: return SB_CERT_ALGORITHM_BLAKE2S160;
				case SB_CERT_ALGORITHM_BLAKE2S224_RSASIG: return SB_CERT_ALGORITHM_BLAKE2S224;
				case SB_CERT_ALGORITHM_BLAKE2S256_RSASIG: return SB_CERT_ALGORITHM_BLAKE2S256;
				case SB_CERT_ALGORITHM_BLAKE2B160_RSASIG: return SB_CERT_ALGORITHM_BLAKE2B160;
				case SB_CERT_ALGORITHM_BLAKE2B256_RSASIG: return SB_CERT_ALGORITHM_BLAKE2B256;
				case SB_CERT_ALGORITHM_BLAKE2B384_RSASIG: return SB_CERT_ALGORITHM_BLAKE2B384;
				case SB_CERT_ALGORITHM_BLAKE2B512_RSASIG: return SB_CERT_ALGORITHM_BLAKE2B512;
				// RIPEMD-160 appears only for RSA and RSA-PSS; this table has no DSA or ECDSA
				// RIPEMD case.
				case SB_CERT_ALGORITHM_RIPEMD160_RSASIG: return SB_CERT_ALGORITHM_RIPEMD160;
				// Each ECDSA case round-trips through GetSigAlgorithmByHashAlgorithm with base
				// SB_CERT_ALGORITHM_EC. For example, SHA256_ECDSA yields SHA256 here, and the pair
				// (EC, SHA256) yields SHA256_ECDSA there. SHA1_ECDSA comes back the same way.
				case SB_CERT_ALGORITHM_SHA1_ECDSA: return SB_CERT_ALGORITHM_SHA1;
				case SB_CERT_ALGORITHM_SHA224_ECDSA: return SB_CERT_ALGORITHM_SHA224;
				case SB_CERT_ALGORITHM_SHA256_ECDSA: return SB_CERT_ALGORITHM_SHA256;
				case SB_CERT_ALGORITHM_SHA384_ECDSA: return SB_CERT_ALGORITHM_SHA384;
				case SB_CERT_ALGORITHM_SHA512_ECDSA: return SB_CERT_ALGORITHM_SHA512;
				case SB_CERT_ALGORITHM_SHA3_224_ECDSA: return SB_CERT_ALGORITHM_SHA3_224;
				case SB_CERT_ALGORITHM_SHA3_256_ECDSA: return SB_CERT_ALGORITHM_SHA3_256;
				case SB_CERT_ALGORITHM_SHA3_384_ECDSA: return SB_CERT_ALGORITHM_SHA3_384;
				case SB_CERT_ALGORITHM_SHA3_512_ECDSA: return SB_CERT_ALGORITHM_SHA3_512;
				case SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA: return SB_CERT_ALGORITHM_BLAKE2S128;
				case SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA: return SB_CERT_ALGORITHM_BLAKE2S160;
				case SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA: return SB_CERT_ALGORITHM_BLAKE2S224;
				case SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA: return SB_CERT_ALGORITHM_BLAKE2S256;
				case SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA: return SB_CERT_ALGORITHM_BLAKE2B160;
				case SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA: return SB_CERT_ALGORITHM_BLAKE2B256;
				case SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA: return SB_CERT_ALGORITHM_BLAKE2B384;
				case SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA: return SB_CERT_ALGORITHM_BLAKE2B512;
				// Hash-specific RSA-PSS constants are handled like the RSASIG ones, so
				// SHA384_RSAPSS returns SHA384. GetSigAlgorithmByHashAlgorithm has no path back to
				// them.
				case SB_CERT_ALGORITHM_SHA1_RSAPSS: return SB_CERT_ALGORITHM_SHA1;
				case SB_CERT_ALGORITHM_SHA224_RSAPSS: return SB_CERT_ALGORITHM_SHA224;
				case SB_CERT_ALGORITHM_SHA256_RSAPSS: return SB_CERT_ALGORITHM_SHA256;
				case SB_CERT_ALGORITHM_SHA384_RSAPSS: return SB_CERT_ALGORITHM_SHA384;
				case SB_CERT_ALGORITHM_SHA512_RSAPSS: return SB_CERT_ALGORITHM_SHA512;
				case SB_CERT_ALGORITHM_SHA3_224_RSAPSS: return SB_CERT_ALGORITHM_SHA3_224;
				case SB_CERT_ALGORITHM_SHA3_256_RSAPSS: return SB_CERT_ALGORITHM_SHA3_256;
				case SB_CERT_ALGORITHM_SHA3_384_RSAPSS: return SB_CERT_ALGORITHM_SHA3_384;
				case SB_CERT_ALGORITHM_SHA3_512_RSAPSS: return SB_CERT_ALGORITHM_SHA3_512;
				case SB_CERT_ALGORITHM_BLAKE2S_128_RSAPSS: return SB_CERT_ALGORITHM_BLAKE2S128;
				case SB_CERT_ALGORITHM_BLAKE2S_160_RSAPSS: return SB_CERT_ALGORITHM_BLAKE2S160;
				case SB_CERT_ALGORITHM_BLAKE2S_224_RSAPSS: return SB_CERT_ALGORITHM_BLAKE2S224;
				case SB_CERT_ALGORITHM_BLAKE2S_256_RSAPSS: return SB_CERT_ALGORITHM_BLAKE2S256;
				case SB_CERT_ALGORITHM_BLAKE2B_160_RSAPSS: return SB_CERT_ALGORITHM_BLAKE2B160;
				case SB_CERT_ALGORITHM_BLAKE2B_256_RSAPSS: return SB_CERT_ALGORITHM_BLAKE2B256;
				case SB_CERT_ALGORITHM_BLAKE2B_384_RSAPSS: return SB_CERT_ALGORITHM_BLAKE2B384;
				case SB_CERT_ALGORITHM_BLAKE2B_512_RSAPSS: return SB_CERT_ALGORITHM_BLAKE2B512;
				case SB_CERT_ALGORITHM_RIPEMD160_RSAPSS: return SB_CERT_ALGORITHM_RIPEMD160;
				// Both GOST R 34.11 signature constants, over R 34.10-94 and R 34.10-2001 keys,
				// share the one hash GOST R 34.11-94.
				case SB_CERT_ALGORITHM_GOST_R3411_94_R3410_94:
				case SB_CERT_ALGORITHM_GOST_R3411_94_R3410_01: return SB_CERT_ALGORITHM_GOST_R3411_94;
				case SB_CERT_ALGORITHM_WHIRLPOOL_RSASIG: return SB_CERT_ALGORITHM_WHIRLPOOL;
				// Any other value returns SB_CERT_ALGORITHM_UNKNOWN rather than throwing; this
				// covers key constants and bare hash constants too. Passing
				// SB_CERT_ALGORITHM_SHA256 itself therefore yields UNKNOWN, not SHA256.
				default: return SB_CERT_ALGORITHM_UNKNOWN;
			}
		}

		/// <summary>
		/// Picks the MAC constant built over a given hash constant. It is the exact inverse of
		/// GetHashAlgorithmByHMACAlgorithm for all twenty listed pairs, so SHA256 goes to
		/// MAC_HMAC_SHA256 and back to SHA256. Hashes without a case here return
		/// SB_CERT_ALGORITHM_UNKNOWN; examples are MD2, MD4, Whirlpool and the SHAKE variants.
		/// </summary>
		public static int GetHMACAlgorithmByHashAlgorithm (int Algorithm) {
			switch (Algorithm) {
				case SB_CERT_ALGORITHM_SHA1: return SB_CERT_ALGORITHM_MAC_HMAC_SHA1;
				case SB_CERT_ALGORITHM_MD5: return SB_CERT_ALGORITHM_MAC_HMAC_MD5;
				case SB_CERT_ALGORITHM_SHA224: return SB_CERT_ALGORITHM_MAC_HMAC_SHA224;
				case SB_CERT_ALGORITHM_SHA256: return SB_CERT_ALGORITHM_MAC_HMAC_SHA256;
				case SB_CERT_ALGORITHM_SHA384: return SB_CERT_ALGORITHM_MAC_HMAC_SHA384;
				case SB_CERT_ALGORITHM_SHA512: return SB_CERT_ALGORITHM_MAC_HMAC_SHA512;
				case SB_CERT_ALGORITHM_SHA3_224: return SB_CERT_ALGORITHM_MAC_HMAC_SHA3_224;
				case SB_CERT_ALGORITHM_SHA3_256: return SB_CERT_ALGORITHM_MAC_HMAC_SHA3_256;
				case SB_CERT_ALGORITHM_SHA3_384: return SB_CERT_ALGORITHM_MAC_HMAC_SHA3_384;
				case SB_CERT_ALGORITHM_SHA3_512: return SB_CERT_ALGORITHM_MAC_HMAC_SHA3_512;
				case SB_CERT_ALGORITHM_BLAKE2S128: return SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S128;
				case SB_CERT_ALGORITHM_BLAKE2S160: return SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S160;
				case SB_CERT_ALGORITHM_BLAKE2S224: return SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S224;
				case SB_CERT_ALGORITHM_BLAKE2S256: return SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S256;
				case SB_CERT_ALGORITHM_BLAKE2B160: return SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B160;
				case SB_CERT_ALGORITHM_BLAKE2B256: return SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B256;
				case SB_CERT_ALGORITHM_BLAKE2B384: return SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B384;
				case SB_CERT_ALGORITHM_BLAKE2B512: return SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B512;
				// RIPEMD-160 maps to MAC_HMAC_RIPEMD, the only RIPEMD MAC constant in this file.
				case SB_CERT_ALGORITHM_RIPEMD160: return SB_CERT_ALGORITHM_MAC_HMAC_RIPEMD;
				// Poly1305 is mapped to its own MAC constant, MAC_POLY1305, rather than to an HMAC
				// variant. The reverse table maps it back to SB_CERT_ALGORITHM_POLY1305.
				case SB_CERT_ALGORITHM_POLY1305: return SB_CERT_ALGORITHM_MAC_POLY1305;
				default: return SB_CERT_ALGORITHM_UNKNOWN;
			}
		}

		/// <summary>
		/// Reverses GetHMACAlgorithmByHashAlgorithm case for case. MAC_HMAC_UNSPECIFIED, the UMAC
		/// constants and the GOST MAC constants have no case and return SB_CERT_ALGORITHM_UNKNOWN.
		/// A hash constant passed in by mistake returns UNKNOWN as well.
		/// </summary>
		public static int GetHashAlgorithmByHMACAlgorithm (int Algorithm) {
			switch (Algorithm) {
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA1: return SB_CERT_ALGORITHM_SHA1;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA224: return SB_CERT_ALGORITHM_SHA224;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA256: return SB_CERT_ALGORITHM_SHA256;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA384: return SB_CERT_ALGORITHM_SHA384;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA512: return SB_CERT_ALGORITHM_SHA512;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_224: return SB_CERT_ALGORITHM_SHA3_224;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_256: return SB_CERT_ALGORITHM_SHA3_256;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_384: return SB_CERT_ALGORITHM_SHA3_384;
				case SB_CERT_ALGORITHM_MAC_HMAC_SHA3_512: return SB_CERT_ALGORITHM_SHA3_512;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S128: return SB_CERT_ALGORITHM_BLAKE2S128;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S160: return SB_CERT_ALGORITHM_BLAKE2S160;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S224: return SB_CERT_ALGORITHM_BLAKE2S224;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2S256: return SB_CERT_ALGORITHM_BLAKE2S256;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B160: return SB_CERT_ALGORITHM_BLAKE2B160;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B256: return SB_CERT_ALGORITHM_BLAKE2B256;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B384: return SB_CERT_ALGORITHM_BLAKE2B384;
				case SB_CERT_ALGORITHM_MAC_HMAC_BLAKE2B512: return SB_CERT_ALGORITHM_BLAKE2B512;
				case SB_CERT_ALGORITHM_MAC_HMAC_MD5: return SB_CERT_ALGORITHM_MD5;
				// The RIPEMD HMAC constant returns RIPEMD-160 specifically, matching the forward
				// mapping above.
				case SB_CERT_ALGORITHM_MAC_HMAC_RIPEMD: return SB_CERT_ALGORITHM_RIPEMD160;
				case SB_CERT_ALGORITHM_MAC_POLY1305: return SB_CERT_ALGORITHM_POLY1305;
				default: return SB_CERT_ALGORITHM_UNKNOWN;
			}
		}

		/// <summary>
		/// Builds a signature constant from a base public-key constant and a hash constant, but
		/// only ECDSA signatures are produced. Any base other than SB_CERT_ALGORITHM_EC, RSA or DSA
		/// for example, returns SB_CERT_ALGORITHM_UNKNOWN whatever the hash. With base EC, SHA256
		/// gives SHA256_ECDSA and MD5 gives UNKNOWN.
		/// </summary>
		public static int GetSigAlgorithmByHashAlgorithm (int BasePKAlg, int HashAlg) {
			int Result = SB_CERT_ALGORITHM_UNKNOWN;
			// The comparison is against SB_CERT_ALGORITHM_EC exactly. A caller holding a different
			// EC-related constant gets a match only if its value equals this one.
			if (BasePKAlg == SB_CERT_ALGORITHM_EC) {
				switch (HashAlg) {
					case SB_CERT_ALGORITHM_SHA224: Result = SB_CERT_ALGORITHM_SHA224_ECDSA; break;
					case SB_CERT_ALGORITHM_SHA256: Result = SB_CERT_ALGORITHM_SHA256_ECDSA; break;
					case SB_CERT_ALGORITHM_SHA384: Result = SB_CERT_ALGORITHM_SHA384_ECDSA; break;
					case SB_CERT_ALGORITHM_SHA512: Result = SB_CERT_ALGORITHM_SHA512_ECDSA; break;
					case SB_CERT_ALGORITHM_SHA3_224: Result = SB_CERT_ALGORITHM_SHA3_224_ECDSA; break;
					case SB_CERT_ALGORITHM_SHA3_256: Result = SB_CERT_ALGORITHM_SHA3_256_ECDSA; break;
					case SB_CERT_ALGORITHM_SHA3_384: Result = SB_CERT_ALGORITHM_SHA3_384_ECDSA; break;
					case SB_CERT_ALGORITHM_SHA3_512: Result = SB_CERT_ALGORITHM_SHA3_512_ECDSA; break;
					case SB_CERT_ALGORITHM_BLAKE2S128: Result = SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA; break;
					case SB_CERT_ALGORITHM_BLAKE2S160: Result = SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA; break;
					case SB_CERT_ALGORITHM_BLAKE2S224: Result = SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA; break;
					case SB_CERT_ALGORITHM_BLAKE2S256: Result = SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA; break;
					case SB_CERT_ALGORITHM_BLAKE2B160: Result = SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA; break;
					case SB_CERT_ALGORITHM_BLAKE2B256: Result = SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA; break;
					case SB_CERT_ALGORITHM_BLAKE2B384: Result = SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA; break;
					case SB_CERT_ALGORITHM_BLAKE2B512: Result = SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA; break;
					// SHA-1 is matched by an if in the default branch instead of a case label. The
					// effect is the same as a case, except that the labelled cases are all checked
					// first. Hashes with no ECDSA form here, such as MD5 or RIPEMD-160, leave
					// Result at UNKNOWN.
					default: if (HashAlg == SB_CERT_ALGORITHM_SHA1) Result = SB_CERT_ALGORITHM_SHA1_ECDSA; break;
				}
			} 
			// Result stays SB_CERT_ALGORITHM_UNKNOWN unless both the base and the hash matched. A
			// caller can test for that single value to detect an unsupported pair.
			return Result;
		}
	}
}
