/*
 * Translates between three numbering schemes for algorithms: certificate-algorithm values,
 * normalized values formed as a family base plus an offset (SB_ALGORITHM_PK_BASE,
 * SB_ALGORITHM_DGST_BASE and others), and a small set of key codes.
 * GetCertAlgorithmFromNormalizedAlgorithms builds a certificate value from a public-key and a hash
 * value, and NormalizeAlgorithmConstant reduces a certificate value back to its public-key value.
 * GetKeyAlgorithmBySigAlgorithm and GetSigAlgorithmByKeyAlgorithm move between certificate values
 * and key codes, and the MGF1 pair maps hash values to MGF1 constants and back. The Is*Algorithm
 * tests classify a normalized value by masking off its low byte and comparing it with a family
 * base. All methods are static, share no state and may be called in any order; unmatched input
 * gets a fallback or, in NormalizeAlgorithmConstant, comes back unchanged, and nothing throws.
 */
namespace SBConstants
{
	public partial class __Global
	{
		/// <summary>
		/// Looks up the certificate value through a nested switch: the outer one picks the
		/// public-key family, the inner one the hash. For example, PKAlg SB_ALGORITHM_PK_BASE + 1
		/// with HashAlg SB_ALGORITHM_DGST_BASE + 4 gives 8, and NormalizeAlgorithmConstant(8)
		/// returns SB_ALGORITHM_PK_BASE + 1 again.
		/// </summary>
		public static int GetCertAlgorithmFromNormalizedAlgorithms(int PKAlg, int HashAlg)
		{
			// Any pair with no matching case, whether the outer or the inner switch misses, leaves
			// this value as the result.
			int Result = SB_CERT_ALGORITHM_UNKNOWN;
			int Alg = HashAlg;
			switch (PKAlg)
			{
				case SB_ALGORITHM_PK_BASE + 1:
					// Every result in this table except 0 appears in the first group of
					// GetKeyAlgorithmBySigAlgorithm, which maps it to key code 0.
					switch (Alg)
					{
						// A hash of 0x7FFF selects the value that NormalizeAlgorithmConstant maps
						// back to this same family; here 0 returns SB_ALGORITHM_PK_BASE + 1.
						case 0x7FFF:
							Result = 0;
							break;
						case SB_ALGORITHM_DGST_BASE + 3:
							Result = 1;
							break;
						case SB_ALGORITHM_DGST_BASE + 2:
							Result = 2;
							break;
						case SB_ALGORITHM_DGST_BASE + 1:
							Result = 3;
							break;
						case SB_ALGORITHM_DGST_BASE + 7:
							Result = 7;
							break;
						case SB_ALGORITHM_DGST_BASE + 4:
							Result = 8;
							break;
						case SB_ALGORITHM_DGST_BASE + 5:
							Result = 9;
							break;
						case SB_ALGORITHM_DGST_BASE + 6:
							Result = 10;
							break;
						case SB_ALGORITHM_DGST_BASE + 9:
							Result = 13;
							break;
						case SB_ALGORITHM_DGST_BASE + 13:
							Result = SB_CERT_ALGORITHM_WHIRLPOOL_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 15:
							Result = SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 18:
							Result = SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 16:
							Result = SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 17:
							Result = SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 19:
							Result = SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 20:
							Result = SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 21:
							Result = SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 22:
							Result = SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 23:
							Result = SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 24:
							Result = SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 25:
							Result = SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION;
							break;
						case SB_ALGORITHM_DGST_BASE + 26:
							Result = SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION;
							break;
					}
					break;
				// Only eight hash values are accepted for this family; others, such as
				// SB_ALGORITHM_DGST_BASE + 5, leave the result at SB_CERT_ALGORITHM_UNKNOWN.
				case SB_ALGORITHM_PK_BASE + 2:
					switch (HashAlg)
					{
						case 0x7FFF:
							Result = 4;
							break;
						case SB_ALGORITHM_DGST_BASE + 1:
							Result = 5;
							break;
						case SB_ALGORITHM_DGST_BASE + 7:
							Result = 34;
							break;
						case SB_ALGORITHM_DGST_BASE + 4:
							Result = SB_CERT_ALGORITHM_ID_DSA_SHA256;
							break;
						case SB_ALGORITHM_DGST_BASE + 15:
							Result = 60;
							break;
						case SB_ALGORITHM_DGST_BASE + 18:
							Result = SB_CERT_ALGORITHM_ID_DSA_SHA3_256;
							break;
						case SB_ALGORITHM_DGST_BASE + 21:
							Result = SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_224;
							break;
						case SB_ALGORITHM_DGST_BASE + 22:
							Result = SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_256;
							break;
					}
					break;
				// Both public-key values share one table, but NormalizeAlgorithmConstant sends
				// SB_CERT_ALGORITHM_EC and the named ECDSA results to SB_ALGORITHM_PK_BASE + 5, so
				// a round trip that starts from SB_ALGORITHM_PK_BASE + 6 does not come back to it.
				case SB_ALGORITHM_PK_BASE + 5:
				case SB_ALGORITHM_PK_BASE + 6:
					switch (HashAlg)
					{
						case 0x7FFF:
							Result = SB_CERT_ALGORITHM_EC;
							break;
						case SB_ALGORITHM_DGST_BASE + 7:
							Result = SB_CERT_ALGORITHM_SHA224_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 4:
							Result = SB_CERT_ALGORITHM_SHA256_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 5:
							Result = SB_CERT_ALGORITHM_SHA384_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 6:
							Result = SB_CERT_ALGORITHM_SHA512_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 9:
							Result = 32;
							break;
						case SB_ALGORITHM_DGST_BASE + 15:
							Result = SB_CERT_ALGORITHM_SHA3_224_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 18:
							Result = SB_CERT_ALGORITHM_SHA3_256_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 16:
							Result = SB_CERT_ALGORITHM_SHA3_384_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 17:
							Result = SB_CERT_ALGORITHM_SHA3_512_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 19:
							Result = SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 20:
							Result = SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 21:
							Result = SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 22:
							Result = SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 23:
							Result = SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 24:
							Result = SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 25:
							Result = SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 26:
							Result = SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA;
							break;
						case SB_ALGORITHM_DGST_BASE + 1:
							Result = SB_CERT_ALGORITHM_SHA1_ECDSA;
							break;
					}
					break;
				// Each of the two families that follow accepts only the 0x7FFF hash and
				// SB_ALGORITHM_DGST_BASE + 12.
				case SB_ALGORITHM_PK_BASE + 4:
					switch (HashAlg)
					{
						case 0x7FFF:
							Result = SB_CERT_ALGORITHM_GOST_R3410_1994;
							break;
						case SB_ALGORITHM_DGST_BASE + 12:
							Result = SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994;
							break;
					}
					break;
				case SB_ALGORITHM_PK_BASE + 10:
					switch (HashAlg)
					{
						case 0x7FFF:
							Result = 24;
							break;
						case SB_ALGORITHM_DGST_BASE + 12:
							Result = SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001;
							break;
					}
					break;
				// These last two families accept only the 0x7FFF hash; any other hash gives
				// SB_CERT_ALGORITHM_UNKNOWN.
				case SB_ALGORITHM_PK_BASE + 7:
					switch (HashAlg)
					{
						case 0x7FFF:
							Result = 6;
							break;
					}
					break;
				case SB_ALGORITHM_PK_BASE + 3:
					switch (HashAlg)
					{
						case 0x7FFF:
							Result = SB_CERT_ALGORITHM_ID_ELGAMAL;
							break;
					}
					break;

			}

			return Result;
		}

		/// <summary>
		/// Reduces a certificate value to a key code, 0, 4, 11, 21, 23 or 24, by listing each
		/// family's certificate values. These are the inputs GetSigAlgorithmByKeyAlgorithm accepts,
		/// so 26 gives 24 and 24 gives back 26. Values with no case, including 0 and 4, which
		/// GetCertAlgorithmFromNormalizedAlgorithms returns for a 0x7FFF hash, give 0x7FFF.
		/// </summary>
		public static int GetKeyAlgorithmBySigAlgorithm(int SigAlg)
		{
			switch (SigAlg)
			{
				case 1:
				case 2:
				case 3:
				case 7:
				case 8:
				case 9:
				case 10:
				case 13:
				case 33: //SB_CERT_ALGORITHM_WHIRLPOOL_RSA_ENCRYPTION
				case 48: //SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION
				case 49: //SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION
				case 50: //SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION
				case 51: //SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION
				case 62: //SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION
				case 63: //SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION
				case 64: //SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION
				case 65: //SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION
				case 66: //SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION
				case 67: //SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION
				case 68: //SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION
				case 69: //SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION
					return 0;
				case 5:
				case 34:
				case 35: //SB_CERT_ALGORITHM_ID_DSA_SHA256
				case 60:
				case 61: //SB_CERT_ALGORITHM_ID_DSA_SHA3_256
				case 86: //SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_224
				case 87: //SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_256
					return 4;
				case 11: //SB_CERT_ALGORITHM_ID_RSAPSS
					return 11;
				case 15: //SB_CERT_ALGORITHM_SHA1_ECDSA
				case 16: //SB_CERT_ALGORITHM_RECOMMENDED_ECDSA
				case 17: //SB_CERT_ALGORITHM_SHA224_ECDSA
				case 18: //SB_CERT_ALGORITHM_SHA256_ECDSA
				case 19: //SB_CERT_ALGORITHM_SHA384_ECDSA
				case 20: //SB_CERT_ALGORITHM_SHA512_ECDSA
				case 22: //SB_CERT_ALGORITHM_SPECIFIED_ECDSA
				case 52: //SB_CERT_ALGORITHM_SHA3_224_ECDSA
				case 53: //SB_CERT_ALGORITHM_SHA3_256_ECDSA
				case 54: //SB_CERT_ALGORITHM_SHA3_384_ECDSA
				case 55: //SB_CERT_ALGORITHM_SHA3_512_ECDSA
				case 70: //SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA
				case 71: //SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA
				case 72: //SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA
				case 73: //SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA
				case 74: //SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA
				case 75: //SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA
				case 76: //SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA
				case 77: //SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA
					return 21;
				case 25: //SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994
					return 23;
				case 26: //SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001
					return 24;
			}
			return 0x7FFF;
		}

		/// <summary>
		/// Picks one certificate value per key code. Key codes 0 and 4 become 3 and 5, which
		/// GetKeyAlgorithmBySigAlgorithm turns back into 0 and 4. The other direction collapses a
		/// family to one member: 8 gives key code 0, which gives 3.
		/// </summary>
		public static int GetSigAlgorithmByKeyAlgorithm(int KeyAlg)
		{
			switch (KeyAlg)
			{
				case 0:
					return 3;
				case 4:
					return 5;
				case 11:
					return 11;
				case 21:
					return SB_CERT_ALGORITHM_SHA1_ECDSA;
				case 23:
					return SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994;
				case 24:
					return 26;
			}
			return 0x7FFF;
		}

		/// <summary>
		/// Masking with 0x7FFFFF00 clears the low eight bits and the top bit, so any value from
		/// SB_ALGORITHM_CNT_BASE to SB_ALGORITHM_CNT_BASE + 255 matches, provided the base itself
		/// has its low eight bits clear; the other Is*Algorithm tests work the same way with their
		/// own base.
		/// </summary>
		public static bool IsSymmetricKeyAlgorithm(int Algorithm)
		{
			return (Algorithm & 0x7FFFFF00) == SB_ALGORITHM_CNT_BASE;
		}

		/// <summary>
		/// For example, SB_ALGORITHM_DGST_BASE + 4 masks to SB_ALGORITHM_DGST_BASE and passes,
		/// while a certificate value such as 8 masks to 0 and fails unless that base is zero.
		/// </summary>
		public static bool IsHashAlgorithm(int Algorithm)
		{
			return (Algorithm & 0x7FFFFF00) == SB_ALGORITHM_DGST_BASE;
		}

		public static bool IsMACAlgorithm(int Algorithm)
		{
			return (Algorithm & 0x7FFFFF00) == SB_ALGORITHM_MAC_BASE;
		}

		/// <summary>
		/// Works on normalized values, so a certificate value has to go through
		/// NormalizeAlgorithmConstant first; for example, 35 becomes SB_ALGORITHM_PK_BASE + 2.
		/// </summary>
		public static bool IsPublicKeyAlgorithm(int Algorithm)
		{
			return (Algorithm & 0x7FFFFF00) == SB_ALGORITHM_PK_BASE;
		}
 
		public static bool IsAEADAlgorithm(int Algorithm)
		{
			return (Algorithm & 0x7FFFFF00) == SB_ALGORITHM_AEAD_BASE;
		}

		/// <summary>
		/// Maps a certificate value to the normalized public-key value of its family through a
		/// chain of else-if tests, so a value is claimed by the first list that contains it.
		/// SB_CERT_ALGORITHM_ID_RSAPSS and SB_CERT_ALGORITHM_ID_RSAOAEP join the
		/// SB_ALGORITHM_PK_BASE + 1 group alongside the hash-specific values.
		/// </summary>
		public static int NormalizeAlgorithmConstant(int Value)
		{
			// Literal and named values sit side by side in these lists; for example, both 8 and
			// SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION return SB_ALGORITHM_PK_BASE + 1.
			if ((Value == 0) ||
			   (Value == 1) ||
			   (Value == 2) ||
			   (Value == 3) ||
			   (Value == 7) ||
			   (Value == 8) ||
			   (Value == 9) ||
			   (Value == 10) ||
			   (Value == SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION) ||
			   (Value == SB_CERT_ALGORITHM_ID_RSAPSS) ||
			   (Value == SB_CERT_ALGORITHM_ID_RSAOAEP) ||
			   (Value == 13) ||
			   (Value == SB_CERT_ALGORITHM_WHIRLPOOL_RSA_ENCRYPTION))
				return SB_ALGORITHM_PK_BASE + 1;
			else
				if ((Value == 4) || (Value == 5) ||
					(Value == 34) ||
					(Value == 35) ||
					(Value == 60) ||
					(Value == 61) ||
					(Value == 86) ||
					(Value == 87))
					return SB_ALGORITHM_PK_BASE + 2;
				else
					if ((Value == SB_CERT_ALGORITHM_EC) ||
						(Value == SB_CERT_ALGORITHM_SHA1_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_RECOMMENDED_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_SHA224_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_SHA256_ECDSA) ||
					    (Value == SB_CERT_ALGORITHM_SHA384_ECDSA) ||
					    (Value == SB_CERT_ALGORITHM_SHA512_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_SHA3_224_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_SHA3_256_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_SHA3_384_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_SHA3_512_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA) ||
						(Value == SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA) ||
					    (Value == SB_CERT_ALGORITHM_SPECIFIED_ECDSA))
						return SB_ALGORITHM_PK_BASE + 5;
				else
					if (Value == 6)
						return SB_ALGORITHM_PK_BASE + 7;
				else
					if (Value == 14)
						return SB_ALGORITHM_PK_BASE + 3;
				else
					if ((Value == SB_CERT_ALGORITHM_GOST_R3410_1994) ||
						(Value == SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994))
						return SB_ALGORITHM_PK_BASE + 4;
				else
					if ((Value == 24) || (Value == SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001))
						return SB_ALGORITHM_PK_BASE + 10;
				else
					if (Value == SB_CERT_ALGORITHM_UNKNOWN)
						return 0x7FFF;
			// Input that matches no list comes back unchanged. This includes an already normalized
			// value such as SB_ALGORITHM_PK_BASE + 1, provided it equals none of the listed
			// constants, and under that same proviso a second call gives the same result as the
			// first.
			return Value;
		}

		/// <summary>
		/// Maps seven hash values to their MGF1 constants. Every other hash falls back to
		/// SB_CERT_MGF1, including SB_ALGORITHM_DGST_BASE + 15, which
		/// GetCertAlgorithmFromNormalizedAlgorithms accepts.
		/// </summary>
		public static int MGF1AlgorithmByHash(int Value)
		{
			switch (Value)
			{
				case SB_ALGORITHM_DGST_BASE + 1: 
					return __Global.SB_CERT_MGF1_SHA1;
				case SB_ALGORITHM_DGST_BASE + 7:
					return __Global.SB_CERT_MGF1_SHA224;
				case SB_ALGORITHM_DGST_BASE + 4:
					return __Global.SB_CERT_MGF1_SHA256;
				case SB_ALGORITHM_DGST_BASE + 5:
					return __Global.SB_CERT_MGF1_SHA384;
				case SB_ALGORITHM_DGST_BASE + 6:
					return __Global.SB_CERT_MGF1_SHA512;
				case SB_ALGORITHM_DGST_BASE + 9:
					return __Global.SB_CERT_MGF1_RIPEMD160;
				case SB_ALGORITHM_DGST_BASE + 13:
					return __Global.SB_CERT_MGF1_WHIRLPOOL;
			}
			return __Global.SB_CERT_MGF1;
		}

		/// <summary>
		/// Inverts MGF1AlgorithmByHash for its seven constants; for example, SB_CERT_MGF1_SHA256
		/// gives SB_ALGORITHM_DGST_BASE + 4, which maps back to SB_CERT_MGF1_SHA256. Because the
		/// seven are case labels, they must be distinct compile-time constants, so each lookup has
		/// exactly one answer.
		/// </summary>
		public static int HashAlgorithmByMGF1(int Value)
		{
			switch (Value)
			{
				case __Global.SB_CERT_MGF1_SHA1:
					return SB_ALGORITHM_DGST_BASE + 1;
				case __Global.SB_CERT_MGF1_SHA224:
					return SB_ALGORITHM_DGST_BASE + 7;
				case __Global.SB_CERT_MGF1_SHA256:
					return SB_ALGORITHM_DGST_BASE + 4;
				case __Global.SB_CERT_MGF1_SHA384:
					return SB_ALGORITHM_DGST_BASE + 5;
				case __Global.SB_CERT_MGF1_SHA512:
					return SB_ALGORITHM_DGST_BASE + 6;
				case __Global.SB_CERT_MGF1_RIPEMD160:
					return SB_ALGORITHM_DGST_BASE + 9;
				case __Global.SB_CERT_MGF1_WHIRLPOOL:
					return SB_ALGORITHM_DGST_BASE + 13;
			}
			// Any other value, SB_CERT_MGF1 included if it matches none of the cases, yields
			// SB_ALGORITHM_DGST_BASE + 1. A hash that MGF1AlgorithmByHash did not know therefore
			// comes back as this value rather than as itself.
			return SB_ALGORITHM_DGST_BASE + 1;
		}

	}
}
