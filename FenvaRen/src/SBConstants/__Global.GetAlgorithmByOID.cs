/*
 * Maps an object identifier, given as raw bytes, to one integer algorithm code by testing it
 * against a long run of known OID constants in turn. The first constant whose content matches
 * decides the result, and an OID that matches none falls through to the code 32767. Several OIDs
 * share a code, so the mapping cannot be reversed to recover the exact OID. When the caller asks
 * for it, the chosen code, including the fallback, is passed through NormalizeAlgorithmConstant
 * before it is returned.
 */
namespace SBConstants
{
    public partial class __Global
    {
        /// <summary>
        /// Returns the algorithm code for OID, or 32767 when no branch matches.
        /// UseCryptoProvConstants defaults to false, and then the raw code from the chain is
        /// returned unchanged. When it is true, the code is converted by NormalizeAlgorithmConstant
        /// as the last step, so both kinds of caller share one lookup table. Results mix plain
        /// literals with named constants: 0 for plain RSA encryption, small numbers such as 4 for
        /// DSA or 24 for the 2001 signature, and larger values elsewhere.
        /// </summary>
        public static int GetAlgorithmByOID(byte[] OID, bool UseCryptoProvConstants = false)
        {
            // Every branch of the chain below, including the final else, assigns this variable.
            // That is why the code can declare it without an initial value and still read it
            // afterwards.
            int result;
            // The tests run in source order, and the first match ends the search. For example, an
            // OID whose bytes equal SB_OID_SHA256_RSAENCRYPTION fails the first five tests and
            // then returns 8 from the sixth. When nothing matches, every test runs before the
            // fallback, so an unknown OID costs the most. Some OIDs deliberately give the same
            // code: both SHA1 RSA variants give 3, both RIPEMD160 RSA variants give 13, HMACSHA1
            // and HMACSHA1_PKCS give 29441, and both GOST 2001 entries give 24. In hexadecimal the
            // literal codes fall into groups by their high byte: ciphers use 0x70xx, such as 28673
            // = 0x7001; hashes use 0x71xx, such as 28929 = 0x7101; PBE schemes use 0x72xx; MACs
            // use 0x73xx; and AEAD modes use 0x75xx. The EC key code 29701 is 0x7405.
            if (SBUtils.__Global.CompareContent(OID, SB_OID_RSAENCRYPTION))
                result = 0;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MD5_RSAENCRYPTION))
                result = 2;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION))
                result = 3;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION2))
                result = 3;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA224_RSAENCRYPTION))
                result = 7;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA256_RSAENCRYPTION))
                result = 8;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA384_RSAENCRYPTION))
                result = 9;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA512_RSAENCRYPTION))
                result = 10;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_224_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_256_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_384_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_512_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_128_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_160_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_224_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_256_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_160_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_256_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_384_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_512_RSAENCRYPTION_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_RSASIGNATURE_RIPEMD160))
                result = 13;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_RSASIGNATURE_RIPEMD160_ISO9796))
                result = 13;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DSA))
                result = 4;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DSA_SHA1))
                result = 5;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DSA_SHA224))
                result = 34;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DSA_SHA256))
                result = SB_CERT_ALGORITHM_ID_DSA_SHA256;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DSA_SHA3_224_INT))
                result = 60;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DSA_SHA3_256_INT))
                result = SB_CERT_ALGORITHM_ID_DSA_SHA3_256;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DSA_BLAKE2S_224_INT))
                result = SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_224;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DSA_BLAKE2S_256_INT))
                result = SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_256;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_SHA1))
                result = SB_CERT_ALGORITHM_SHA1_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_RECOMMENDED))
                result = SB_CERT_ALGORITHM_RECOMMENDED_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_SHA224))
                result = SB_CERT_ALGORITHM_SHA224_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_SHA256))
                result = SB_CERT_ALGORITHM_SHA256_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_SHA384))
                result = SB_CERT_ALGORITHM_SHA384_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_SHA512))
                result = SB_CERT_ALGORITHM_SHA512_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_SHA3_224_INT))
                result = SB_CERT_ALGORITHM_SHA3_224_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_SHA3_256_INT))
                result = SB_CERT_ALGORITHM_SHA3_256_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_SHA3_384_INT))
                result = SB_CERT_ALGORITHM_SHA3_384_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_SHA3_512_INT))
                result = SB_CERT_ALGORITHM_SHA3_512_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_BLAKE2S_128_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_BLAKE2S_160_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_BLAKE2S_224_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_BLAKE2S_256_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_BLAKE2B_160_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_BLAKE2B_256_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_BLAKE2B_384_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_BLAKE2B_512_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA1))
                result = SB_CERT_ALGORITHM_SHA1_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA224))
                result = SB_CERT_ALGORITHM_SHA224_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA256))
                result = SB_CERT_ALGORITHM_SHA256_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA384))
                result = SB_CERT_ALGORITHM_SHA384_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA512))
                result = SB_CERT_ALGORITHM_SHA512_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA3_224_INT))
                result = SB_CERT_ALGORITHM_SHA3_224_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA3_256_INT))
                result = SB_CERT_ALGORITHM_SHA3_256_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA3_384_INT))
                result = 58;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA3_512_INT))
                result = SB_CERT_ALGORITHM_SHA3_512_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2S_128_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2S_160_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2S_224_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2S_256_INT))
                result = SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2B_160_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2B_256_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2B_384_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2B_512_INT))
                result = SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA_PLAIN;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ECDSA_PLAIN_RIPEMD160))
                result = 32;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_EC_KEY))
                result = 29701;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_RSAPSS))
                result = SB_CERT_ALGORITHM_ID_RSAPSS;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DH))
                result = 6;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ELGAMAL))
                result = SB_CERT_ALGORITHM_ID_ELGAMAL;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MGF1))
                result = SB_CERT_MGF1;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MGF1_SHA1))
                result = SB_CERT_MGF1_SHA1;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MGF1_SHA224))
                result = SB_CERT_MGF1_SHA224;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MGF1_SHA256))
                result = SB_CERT_MGF1_SHA256;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MGF1_SHA384))
                result = SB_CERT_MGF1_SHA384;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MGF1_SHA512))
                result = SB_CERT_MGF1_SHA512;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MGF1_RIPEMD160))
                result = SB_CERT_MGF1_RIPEMD160;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MGF1_WHIRLPOOL))
                result = SB_CERT_MGF1_WHIRLPOOL;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_RC4))
                result = 28673;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DES_EDE3_CBC))
                result = 28675;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_RC2_CBC))
                result = 28676;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_DES_CBC))
                result = 28674;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_AES128_CBC))
                result = 28677;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_AES192_CBC))
                result = 28678;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_AES256_CBC))
                result = 28679;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SERPENT128_CBC))
                result = 28700;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SERPENT192_CBC))
                result = 28701;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SERPENT256_CBC))
                result = 28702;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_CAMELLIA128_CBC))
                result = 28697;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_CAMELLIA192_CBC))
                result = 28698;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_CAMELLIA256_CBC))
                result = 28699;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_CAST5_CBC))
                result = 28691;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLOWFISH_CBC))
                result = 28688;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_RABBIT))
                result = 28705;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SEED))
                result = 28704;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_CHACHA20_ELDOS))
                result = 28708;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_IDENTITY_ELDOS))
                result = 28682;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_TWOFISH128_ELDOS))
                result = 28694;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_TWOFISH256_ELDOS))
                result = 28696;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_TWOFISH192_ELDOS))
                result = 28695;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SYMMETRIC_ELDOS))
                result = 28706;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA1))
                result = 28929;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MD2))
                result = 28931;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MD4))
                result = 28936;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_MD5))
                result = 28930;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA224))
                result = 28935;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA256))
                result = 28932;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA384))
                result = 28933;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA512))
                result = 28934;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_224))
                result = 28943;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_256))
                result = 28946;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_384))
                result = 28944;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_512))
                result = 28945;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHAKE_128))
                result = 28955;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHAKE_256))
                result = 28956;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHAKE_128_LEN))
                result = 28957;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SHAKE_256_LEN))
                result = 28958;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_128))
                result = 28947;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_160))
                result = 28948;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_224))
                result = 28949;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_256))
                result = 28950;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_160))
                result = 28951;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_256))
                result = 28952;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_384))
                result = 28953;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_512))
                result = 28954;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_RIPEMD160))
                result = 28937;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_POLY1305_ELDOS))
                result = 28942;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACMD5))
                result = 29446;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACSHA1))
                result = 29441;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACSHA1_PKCS))
                result = 29441;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACSHA224))
                result = 29442;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACSHA256))
                result = 29443;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACSHA384))
                result = 29444;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACSHA512))
                result = 29445;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ELDOS_ALGS_HMAC_SHA3_224))
                result = 29463;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ELDOS_ALGS_HMAC_SHA3_256))
                result = 29464;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ELDOS_ALGS_HMAC_SHA3_384))
                result = 29465;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_ELDOS_ALGS_HMAC_SHA3_512))
                result = 29466;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACBLAKE2S_128))
                result = 29467;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACBLAKE2S_160))
                result = 29468;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACBLAKE2S_224))
                result = 29469;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACBLAKE2S_256))
                result = 29470;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACBLAKE2B_160))
                result = 29471;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACBLAKE2B_256))
                result = 29472;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACBLAKE2B_384))
                result = 29473;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_HMACBLAKE2B_512))
                result = 29474;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_SSL3))
                result = 28939;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_UMAC32))
                result = 29456;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_UMAC64))
                result = 29457;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_UMAC96))
                result = 29458;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_UMAC128))
                result = 29459;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_GOST_28147_1989))
                result = 28707;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_GOST_28147_1989_MAC))
                result = 29460;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_GOST_R3411_1994))
                result = 28940;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_GOST_R3410_1994))
                result = SB_CERT_ALGORITHM_GOST_R3410_1994;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_GOST_R3410_2001))
                result = 24;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994))
                result = SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001))
                result = 24;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_WHIRLPOOL))
                result = 28941;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_WHIRLPOOL_RSAENCRYPTION_ELDOS))
                result = SB_CERT_ALGORITHM_WHIRLPOOL_RSA_ENCRYPTION;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_AEAD_CHACHA20_POLY1305))
                result = 29953;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_AES128_GCM))
                result = 29954;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_AES192_GCM))
                result = 29955;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_AES256_GCM))
                result = 29956;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_AES128_CCM))
                result = 29957;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_AES192_CCM))
                result = 29958;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_AES256_CCM))
                result = 29959;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_MD2_DES))
                result = 29217;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_MD2_RC2))
                result = 29218;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_MD5_DES))
                result = 29219;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_MD5_RC2))
                result = 29220;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_SHA1_DES))
                result = 29221;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_SHA1_RC2))
                result = 29222;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBES2))
                result = 29250;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBKDF2))
                result = 29266;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBMAC1))
                result = 29281;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_SHA1_RC4_128))
                result = 29185;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_SHA1_RC4_40))
                result = 29186;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_SHA1_3DES))
                result = 29187;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_SHA1_RC2_128))
                result = 29188;
            else if (SBUtils.__Global.CompareContent(OID, SB_OID_PBE_SHA1_RC2_40))
                result = 29189;
            else
                result = 32767;
            
            // This runs after the chain, so it also rewrites the 32767 fallback. Callers that use
            // this flag should compare against the normalized form of the not-found value, not
            // against 32767 directly.
            if (UseCryptoProvConstants)
                result = NormalizeAlgorithmConstant(result);
            // A new OID must get its own else-if above the final else. If the new constant had the
            // same bytes as an earlier one, the earlier branch would win and the new one would
            // never be reached.
            return result;
        }
    }
}
