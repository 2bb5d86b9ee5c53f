/*
 * Translates between hash algorithm object identifiers, held as byte arrays, and the integer
 * algorithm codes used by the rest of the SBConstants global class. GetHashAlgorithmByOID maps an
 * OID to a code, and GetOIDByHashAlgorithm maps a code back to its OID constant. Both directions
 * carry the same 28 pairs, so a pair added to one method must be added to the other, or the round
 * trip breaks.
 */
namespace SBConstants
{
    public partial class __Global
    {
        /// <summary>
        /// Compares the given bytes against each known OID constant in turn with SBUtils content
        /// comparison and returns the code of the first match. If nothing matches, it returns
        /// 32767.
        /// </summary>
        public static int GetHashAlgorithmByOID(byte[] OID)
        {
            // The checks run in sequence and stop at the first hit, so the order matters only if
            // two constants could hold equal content.
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA1))
                return 28929;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_MD2))
                return 28931;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_MD4))
                return 28936;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_MD5))
                return 28930;
            // The codes do not follow the order of the checks. For example, SHA224 gives 28935
            // while SHA256 gives 28932, so each code must be read from its own line.
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA224))
                return 28935;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA256))
                return 28932;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA384))
                return 28933;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA512))
                return 28934;
            // For SHA3 the code order is not size order: 256 maps to 28946, after 384 (28944) and
            // 512 (28945).
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_224))
                return 28943;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_256))
                return 28946;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_384))
                return 28944;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHA3_512))
                return 28945;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHAKE_128))
                return 28955;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHAKE_256))
                return 28956;
            // The _LEN variants of SHAKE are separate OIDs with their own codes (28957, 28958),
            // distinct from the plain SHAKE codes (28955, 28956).
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHAKE_128_LEN))
                return 28957;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_SHAKE_256_LEN))
                return 28958;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_128))
                return 28947;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_160))
                return 28948;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_224))
                return 28949;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_256))
                return 28950;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_160))
                return 28951;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_256))
                return 28952;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_384))
                return 28953;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_512))
                return 28954;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_RIPEMD160))
                return 28937;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_GOST_R3411_1994))
                return 28940;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_WHIRLPOOL))
                return 28941;
            if (SBUtils.__Global.CompareContent(OID, SB_OID_POLY1305_ELDOS))
                return 28942;

            // unknown algorithm
            return 32767;
        }

        /// <summary>
        /// Inverse of GetHashAlgorithmByOID. For example, 28930 returns SB_OID_MD5, and passing
        /// SB_OID_MD5 to the other method gives 28930 again.
        /// </summary>
        public static byte[] GetOIDByHashAlgorithm(int Algorithm)
        {
            // The cases cover 28929 through 28958, except 28938 and 28939, which have no case and
            // fall to default like any other unlisted value.
            switch (Algorithm)
            {
                case 28929: return (byte[])SB_OID_SHA1;
                case 28930: return (byte[])SB_OID_MD5;
                case 28931: return (byte[])SB_OID_MD2;
                case 28932: return (byte[])SB_OID_SHA256;
                case 28933: return (byte[])SB_OID_SHA384;
                case 28934: return (byte[])SB_OID_SHA512;
                case 28935: return (byte[])SB_OID_SHA224;
                case 28936: return (byte[])SB_OID_MD4;
                case 28937: return (byte[])SB_OID_RIPEMD160;
                case 28940: return (byte[])SB_OID_GOST_R3411_1994;
                case 28941: return (byte[])SB_OID_WHIRLPOOL;
                case 28942: return (byte[])SB_OID_POLY1305_ELDOS;
                case 28943: return (byte[])SB_OID_SHA3_224;
                case 28944: return (byte[])SB_OID_SHA3_384;
                case 28945: return (byte[])SB_OID_SHA3_512;
                case 28946: return (byte[])SB_OID_SHA3_256;
                case 28947: return (byte[])SB_OID_BLAKE2S_128;
                case 28948: return (byte[])SB_OID_BLAKE2S_160;
                case 28949: return (byte[])SB_OID_BLAKE2S_224;
                case 28950: return (byte[])SB_OID_BLAKE2S_256;
                case 28951: return (byte[])SB_OID_BLAKE2B_160;
                case 28952: return (byte[])SB_OID_BLAKE2B_256;
                case 28953: return (byte[])SB_OID_BLAKE2B_384;
                case 28954: return (byte[])SB_OID_BLAKE2B_512;
                case 28955: return (byte[])SB_OID_SHAKE_128;
                case 28956: return (byte[])SB_OID_SHAKE_256;
                case 28957: return (byte[])SB_OID_SHAKE_128_LEN;
                case 28958: return (byte[])SB_OID_SHAKE_256_LEN;
                // The 32767 "unknown" code from GetHashAlgorithmByOID lands here too, so an
                // unknown OID round-trips to an empty array rather than to null.
                default: return SBUtils.__Global.EmptyArray();
            }
        }
    }
}
