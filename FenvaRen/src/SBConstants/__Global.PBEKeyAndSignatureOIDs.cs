/*
 * Translates between object identifiers held as byte arrays and the library's integer algorithm
 * codes, in three groups: password-based encryption, public-key algorithms and signature
 * algorithms. Each group has a forward lookup and a reverse lookup. The forward lookup tests the
 * input against OID constants one after another with CompareContent and returns the code of the
 * first match, or 32767 when nothing matches. The reverse lookup switches on the code and returns
 * the matching OID constant, or an empty array when the code is unknown. The methods keep no state
 * and do not call each other; they are tied together only by the code values they share, so a new
 * algorithm must be added to both directions with the same number.
 */
using static SBUtils.__Global;

namespace SBConstants
{
	public partial class __Global
	{

		/// <summary>
		/// Maps a PBE OID to its numeric code by testing the whole byte content against thirteen
		/// known constants in turn. It returns 32767 when none match, so callers must test for that
		/// value rather than for a negative or zero result. Every code it can return has exactly
		/// one case in GetOIDByPBEAlgorithm that gives back the same OID, so a round trip through
		/// both methods reproduces the input for every recognised OID.
		/// </summary>
		public static int GetPBEAlgorithmByOID(byte[] OID)
		{
			// Assigned on every branch of the chain below, so the single return needs no default
			// initialisation.
			int result;
			// Each test runs only when all earlier ones failed, and the first match decides the
			// code. For example, an OID equal to SB_OID_PBE_SHA1_RC4_40 fails the SHA1_3DES and
			// SHA1_RC4_128 tests, matches the third and yields 29186. SB_OID_PBES2 and
			// SB_OID_PBKDF2 are checked last and get 29250 and 29266, apart from the 2918x and
			// 2921x/2922x groups used for the others.
			if (CompareContent(OID, SB_OID_PBE_SHA1_3DES))
				result = 29187;
			else
				if (CompareContent(OID, SB_OID_PBE_SHA1_RC4_128))
					result = 29185;
				else
					if (CompareContent(OID, SB_OID_PBE_SHA1_RC4_40))
						result = 29186;
					else
						if (CompareContent(OID, SB_OID_PBE_SHA1_RC2_128))
							result = 29188;
						else
							if (CompareContent(OID, SB_OID_PBE_SHA1_RC2_40))
								result = 29189;
							else
								if (CompareContent(OID, SB_OID_PBE_MD2_DES))
									result = 29217;
								else
									if (CompareContent(OID, SB_OID_PBE_MD2_RC2))
										result = 29218;
									else
										if (CompareContent(OID, SB_OID_PBE_MD5_DES))
											result = 29219;
										else
											if (CompareContent(OID, SB_OID_PBE_MD5_RC2))
												result = 29220;
											else
												if (CompareContent(OID, SB_OID_PBE_SHA1_DES))
													result = 29221;
												else
													if (CompareContent(OID, SB_OID_PBE_SHA1_RC2))
														result = 29222;
													else
														if (CompareContent(OID, SB_OID_PBES2))
															result = 29250;
														else
															if (CompareContent(OID, SB_OID_PBKDF2))
																result = 29266;
															else
																result = 32767;
			// Either one of the thirteen codes or 32767; this method never signals an unknown OID
			// in any other way.
			return result;
		}

		/// <summary>
		/// Reverse of GetPBEAlgorithmByOID: returns the OID constant for a PBE code, with the same
		/// thirteen code-to-OID pairs in the other direction. For example, 29186 returns
		/// SB_OID_PBE_SHA1_RC4_40, which GetPBEAlgorithmByOID maps back to 29186. Passing the 32767
		/// "not found" code, or any other unlisted number, lands in the default branch.
		/// </summary>
		public static byte[] GetOIDByPBEAlgorithm(int Algorithm)
		{
			byte[] result;
			// Case labels are listed in the same order as the forward chain, so a code added to
			// one method can be matched against its position in the other. Every label must equal
			// a value the forward lookup returns, or the round trip breaks.
			switch (Algorithm)
			{
				case 29187:
					result = (byte[])SB_OID_PBE_SHA1_3DES;
					break;
				case 29185:
					result = (byte[])SB_OID_PBE_SHA1_RC4_128;
					break;
				case 29186:
					result = (byte[])SB_OID_PBE_SHA1_RC4_40;
					break;
				case 29188:
					result = (byte[])SB_OID_PBE_SHA1_RC2_128;
					break;
				case 29189:
					result = (byte[])SB_OID_PBE_SHA1_RC2_40;
					break;
				case 29217:
					result = (byte[])SB_OID_PBE_MD2_DES;
					break;
				case 29218:
					result = (byte[])SB_OID_PBE_MD2_RC2;
					break;
				case 29219:
					result = (byte[])SB_OID_PBE_MD5_DES;
					break;
				case 29220:
					result = (byte[])SB_OID_PBE_MD5_RC2;
					break;
				case 29221:
					result = (byte[])SB_OID_PBE_SHA1_DES;
					break;
				case 29222:
					result = (byte[])SB_OID_PBE_SHA1_RC2;
					break;
				case 29250:
					result = (byte[])SB_OID_PBES2;
					break;
				case 29266:
					result = (byte[])SB_OID_PBKDF2;
					break;
				// An unknown code gives an empty array, not null, so callers can check the length
				// instead of guarding against a null reference.
				default:
					result = EmptyArray();
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps a public-key algorithm OID to a key algorithm code, again by sequential content
		/// comparison, with 32767 for no match. Several OIDs share one code: SB_OID_RSAENCRYPTION,
		/// SB_OID_EA_RSA and SB_OID_RSASIGNATURE_RIPEMD160_ISO9796 all give 0, and SB_OID_DSA and
		/// SB_OID_DSA_ALT both give 4. The rest use literals (6, 24) or named SB_CERT_ALGORITHM_*
		/// constants whose values are defined elsewhere.
		/// </summary>
		public static int GetPKAlgorithmByOID(byte[] OID)
		{
			int result;
			// Two alternative OIDs are accepted in one test with a short-circuit OR; the second
			// CompareContent runs only when the first fails. The ISO9796 OID on the next branch is
			// also sent to 0, so all three RSA forms are handled by callers as plain RSA keys.
			if ((CompareContent(OID, SB_OID_RSAENCRYPTION)) || CompareContent(OID, SB_OID_EA_RSA))
				result = 0;
			else
				if (CompareContent(OID, SB_OID_RSASIGNATURE_RIPEMD160_ISO9796))
					result = 0;
				else
					if ((CompareContent(OID, SB_OID_DSA)) || CompareContent(OID, SB_OID_DSA_ALT))
						result = 4;
					else
						if (CompareContent(OID, SB_OID_DH))
							result = 6;
						else
							if (CompareContent(OID, SB_OID_ELGAMAL))
								result = SB_CERT_ALGORITHM_ID_ELGAMAL;
							else
								if (CompareContent(OID, SB_OID_RSAPSS))
									result = SB_CERT_ALGORITHM_ID_RSAPSS;
								else
									if (CompareContent(OID, SB_OID_RSAOAEP))
										result = SB_CERT_ALGORITHM_ID_RSAOAEP;
									else
										if (CompareContent(OID, SB_OID_EC_KEY))
											result = SB_CERT_ALGORITHM_EC;
										else
											if (CompareContent(OID, SB_OID_GOST_R3410_1994))
												result = SB_CERT_ALGORITHM_GOST_R3410_1994;
											else
												if (CompareContent(OID, SB_OID_GOST_R3410_2001))
													result = 24;
												else
													result = 32767;
			// Either a recognised key code or 32767. Because some OIDs collapse into one code,
			// passing this result to GetOIDByPKAlgorithm gives the primary OID of that code, not
			// necessarily the input. For example, SB_OID_EA_RSA yields 0, and 0 yields
			// SB_OID_RSAENCRYPTION.
			return result;
		}

		/// <summary>
		/// Reverse of GetPKAlgorithmByOID: returns one OID per key algorithm code, or an empty
		/// array for an unknown code. It accepts more codes than the forward lookup's literal
		/// results: besides the small values, codes in the 29697–29705 range map onto the same RSA,
		/// DSA, DH, ELGAMAL and EC OIDs. This lets either numbering find the key OID.
		/// </summary>
		public static byte[] GetOIDByPKAlgorithm(int Algorithm)
		{
			byte[] result;
			// Labels 11, 12, 21 and 23 are literals here, while the forward lookup uses named
			// constants for RSAPSS, RSAOAEP, EC and GOST 1994. A round trip works only while those
			// constants keep the same numeric values as these labels.
			switch (Algorithm)
			{
				// Code 0 always comes back as SB_OID_RSAENCRYPTION, even when the forward lookup
				// produced 0 from SB_OID_EA_RSA or the ISO9796 OID.
				case 0:
				{
					result = (byte[])SB_OID_RSAENCRYPTION;
					break;
				}
				// As with RSA, code 4 always yields SB_OID_DSA, including for keys first
				// identified by SB_OID_DSA_ALT.
				case 4:
				{
					result = (byte[])SB_OID_DSA;
					break;
				}
				case 6:
				{
					result = (byte[])SB_OID_DH;
					break;
				}
				case 11:
				{
					result = (byte[])SB_OID_RSAPSS;
					break;
				}
				case 12:
				{
					result = (byte[])SB_OID_RSAOAEP;
					break;
				}
				// Stacked labels share one body, so both 14 and 29699 return the ELGAMAL OID.
				case 14:
				case 29699:
				{
					result = (byte[])SB_OID_ELGAMAL;
					break;
				}
				// Three codes, 21, 29701 and 29705, all select the single EC key OID; the curve or
				// use is not told apart at the OID level here.
				case 21:
				case 29701:
				case 29705:
				{
					result = (byte[])SB_OID_EC_KEY;
					break;
				}
				case 23:
				{
					result = (byte[])SB_OID_GOST_R3410_1994;
					break;
				}
				case 24:
				{
					result = (byte[])SB_OID_GOST_R3410_2001;
					break;
				}
				// The next three cases are the alternative-range codes for RSA, DSA and DH. They
				// give the same OIDs as 0, 4 and 6 above, so the mapping from code to OID is
				// many-to-one.
				case 29697:
				{
					result = (byte[])SB_OID_RSAENCRYPTION;
					break;
				}
				case 29698:
				{
					result = (byte[])SB_OID_DSA;
					break;
				}
				case 29703:
				{
					result = (byte[])SB_OID_DH;
					break;
				}
				// Any other code, including the 32767 "not found" value, gives an empty array
				// rather than null.
				default:
				{
					result = EmptyArray();
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Maps a signature algorithm OID to a signature code by testing it against a long, fixed
		/// sequence of constants covering RSA with
		/// MD2/MD5/SHA-1/SHA-2/SHA-3/BLAKE2/RIPEMD160/Whirlpool, DSA, ECDSA in its standard and
		/// "plain" forms, GOST and EdDSA. The first match decides the result, and 32767 means no
		/// match. Some bare key OIDs are accepted too: SB_OID_RSAENCRYPTION gives 0, SB_OID_DSA
		/// gives 4, and the GOST R3410 key OIDs give the same codes as their combined GOST
		/// R3411-with-R3410 OIDs.
		/// </summary>
		public static int GetSigAlgorithmByOID(byte[] OID)
		{
			// Assigned on every path through the chain; the final else sets the 32767 fallback.
			int result;
			// A new OID is added by putting another else-if before the final 32767 fallback,
			// giving it the same code that GetOIDBySigAlgorithm uses in its matching case.
			// Alternative OIDs for one algorithm share a code: SB_OID_SHA1_RSAENCRYPTION and
			// SB_OID_SHA1_RSAENCRYPTION2 both give 3, and SB_OID_SHA1_DSA and SB_OID_DSA_SHA1_ALT
			// both give 5. A few branches use literals (34, 60, 58, 32, 13) while their neighbours
			// use named constants; the reverse switch matches on the literal numbers.
			if (CompareContent(OID, SB_OID_RSAENCRYPTION))
				result = 0;
			else
				if (CompareContent(OID, SB_OID_MD2_RSAENCRYPTION))
					result = 1;
				else
					if (CompareContent(OID, SB_OID_MD5_RSAENCRYPTION))
						result = 2;
					else
						if (CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION))
							result = 3;
						else
							if (CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION2))
								result = 3;
							else
								if (CompareContent(OID, SB_OID_RSAPSS))
									result = SB_CERT_ALGORITHM_ID_RSAPSS;
								else
									if ((CompareContent(OID, SB_OID_SHA1_DSA)) || CompareContent(OID, SB_OID_DSA_SHA1_ALT))
										result = 5;
									else
										if (CompareContent(OID, SB_OID_DSA_SHA224))
											result = 34;
										else
											if (CompareContent(OID, SB_OID_DSA_SHA256))
												result = SB_CERT_ALGORITHM_ID_DSA_SHA256;
											else
												if (CompareContent(OID, SB_OID_DSA_SHA3_224_INT))
													result = 60;
												else
													if (CompareContent(OID, SB_OID_DSA_SHA3_256_INT))
														result = SB_CERT_ALGORITHM_ID_DSA_SHA3_256;
													else
														if (CompareContent(OID, SB_OID_DSA_BLAKE2S_224_INT))
															result = SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_224;
														else
															if (CompareContent(OID, SB_OID_DSA_BLAKE2S_256_INT))
																result = SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_256;
															else
																if (CompareContent(OID, SB_OID_DSA))
																	result = 4;
																else
																	if (CompareContent(OID, SB_OID_SHA224_RSAENCRYPTION))
																		result = 7;
																	else
																		if (CompareContent(OID, SB_OID_SHA256_RSAENCRYPTION))
																			result = 8;
																		else
																			if (CompareContent(OID, SB_OID_SHA384_RSAENCRYPTION))
																				result = 9;
																			else
																				if (CompareContent(OID, SB_OID_SHA512_RSAENCRYPTION))
																					result = 10;
																				else
																					if (CompareContent(OID, SB_OID_SHA3_224_RSAENCRYPTION_INT))
																						result = SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION;
																					else
																						if (CompareContent(OID, SB_OID_SHA3_256_RSAENCRYPTION_INT))
																							result = SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION;
																						else
																							if (CompareContent(OID, SB_OID_SHA3_384_RSAENCRYPTION_INT))
																								result = SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION;
																							else
																								if (CompareContent(OID, SB_OID_SHA3_512_RSAENCRYPTION_INT))
																									result = SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION;
																								else
																									if (CompareContent(OID, SB_OID_BLAKE2S_128_RSAENCRYPTION_INT))
																										result = SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION;
																									else
																										if (CompareContent(OID, SB_OID_BLAKE2S_160_RSAENCRYPTION_INT))
																											result = SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION;
																										else
																											if (CompareContent(OID, SB_OID_BLAKE2S_224_RSAENCRYPTION_INT))
																												result = SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION;
																											else
																												if (CompareContent(OID, SB_OID_BLAKE2S_256_RSAENCRYPTION_INT))
																													result = SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION;
																												else
																													if (CompareContent(OID, SB_OID_BLAKE2B_160_RSAENCRYPTION_INT))
																														result = SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION;
																													else
																														if (CompareContent(OID, SB_OID_BLAKE2B_256_RSAENCRYPTION_INT))
																															result = SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION;
																														else
																															if (CompareContent(OID, SB_OID_BLAKE2B_384_RSAENCRYPTION_INT))
																																result = SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION;
																															else
																																if (CompareContent(OID, SB_OID_BLAKE2B_512_RSAENCRYPTION_INT))
																																	result = SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION;
																																else
																																	if (CompareContent(OID, SB_OID_RSASIGNATURE_RIPEMD160))
																																		result = 13;
																																	else
																																		if (CompareContent(OID, SB_OID_ECDSA_SHA1))
																																			result = SB_CERT_ALGORITHM_SHA1_ECDSA;
																																		else
																																			if (CompareContent(OID, SB_OID_ECDSA_RECOMMENDED))
																																				result = SB_CERT_ALGORITHM_RECOMMENDED_ECDSA;
																																			else
																																				if (CompareContent(OID, SB_OID_ECDSA_SHA224))
																																					result = SB_CERT_ALGORITHM_SHA224_ECDSA;
																																				else
																																					if (CompareContent(OID, SB_OID_ECDSA_SHA256))
																																						result = SB_CERT_ALGORITHM_SHA256_ECDSA;
																																					else
																																						if (CompareContent(OID, SB_OID_ECDSA_SHA384))
																																							result = SB_CERT_ALGORITHM_SHA384_ECDSA;
																																						else
																																							if (CompareContent(OID, SB_OID_ECDSA_SHA512))
																																								result = SB_CERT_ALGORITHM_SHA512_ECDSA;
																																							else
																																								if (CompareContent(OID, SB_OID_ECDSA_SHA3_224_INT))
																																									result = SB_CERT_ALGORITHM_SHA3_224_ECDSA;
																																								else
																																									if (CompareContent(OID, SB_OID_ECDSA_SHA3_256_INT))
																																										result = SB_CERT_ALGORITHM_SHA3_256_ECDSA;
																																									else
																																										if (CompareContent(OID, SB_OID_ECDSA_SHA3_384_INT))
																																											result = SB_CERT_ALGORITHM_SHA3_384_ECDSA;
																																										else
																																											if (CompareContent(OID, SB_OID_ECDSA_SHA3_512_INT))
																																												result = SB_CERT_ALGORITHM_SHA3_512_ECDSA;
																																											else
																																												if (CompareContent(OID, SB_OID_ECDSA_BLAKE2S_128_INT))
																																													result = SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA;
																																												else
																																													if (CompareContent(OID, SB_OID_ECDSA_BLAKE2S_160_INT))
																																														result = SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA;
																																													else
																																														if (CompareContent(OID, SB_OID_ECDSA_BLAKE2S_224_INT))
																																															result = SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA;
																																														else
																																															if (CompareContent(OID, SB_OID_ECDSA_BLAKE2S_256_INT))
																																																result = SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA;
																																															else
																																																if (CompareContent(OID, SB_OID_ECDSA_BLAKE2B_160_INT))
																																																	result = SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA;
																																																else
																																																	if (CompareContent(OID, SB_OID_ECDSA_BLAKE2B_256_INT))
																																																		result = SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA;
																																																	else
																																																		if (CompareContent(OID, SB_OID_ECDSA_BLAKE2B_384_INT))
																																																			result = SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA;
																																																		else
																																																			if (CompareContent(OID, SB_OID_ECDSA_BLAKE2B_512_INT))
																																																				result = SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA;
																																																			else
																																																				if (CompareContent(OID, SB_OID_ECDSA_SPECIFIED))
																																																					result = SB_CERT_ALGORITHM_SPECIFIED_ECDSA;
																																																				else
																																																					if (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA1))
																																																						result = SB_CERT_ALGORITHM_SHA1_ECDSA_PLAIN;
																																																					else
																																																						if (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA224))
																																																							result = SB_CERT_ALGORITHM_SHA224_ECDSA_PLAIN;
																																																						else
																																																							if (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA256))
																																																								result = SB_CERT_ALGORITHM_SHA256_ECDSA_PLAIN;
																																																							else
																																																								if (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA384))
																																																									result = SB_CERT_ALGORITHM_SHA384_ECDSA_PLAIN;
																																																								else
																																																									if (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA512))
																																																										result = SB_CERT_ALGORITHM_SHA512_ECDSA_PLAIN;
																																																									else
																																																										if (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA3_224_INT))
																																																											result = SB_CERT_ALGORITHM_SHA3_224_ECDSA_PLAIN;
																																																										else
																																																											if (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA3_256_INT))
																																																												result = SB_CERT_ALGORITHM_SHA3_256_ECDSA_PLAIN;
																																																											else
																																																												if (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA3_384_INT))
																																																													result = 58;
																																																												else
																																																													if (CompareContent(OID, SB_OID_ECDSA_PLAIN_SHA3_512_INT))
																																																														result = SB_CERT_ALGORITHM_SHA3_512_ECDSA_PLAIN;
																																																													else
																																																														if (CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2S_128_INT))
																																																															result = SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA_PLAIN;
																																																														else
																																																															if (CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2S_160_INT))
																																																																result = SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA_PLAIN;
																																																															else
																																																																if (CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2S_224_INT))
																																																																	result = SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA_PLAIN;
																																																																else
																																																																	if (CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2S_256_INT))
																																																																		result = SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA_PLAIN;
																																																																	else
																																																																		if (CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2B_160_INT))
																																																																			result = SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA_PLAIN;
																																																																		else
																																																																			if (CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2B_256_INT))
																																																																				result = SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA_PLAIN;
																																																																			else
																																																																				if (CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2B_384_INT))
																																																																					result = SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA_PLAIN;
																																																																				else
																																																																					if (CompareContent(OID, SB_OID_ECDSA_PLAIN_BLAKE2B_512_INT))
																																																																						result = SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA_PLAIN;
																																																																					else
																																																																						if (CompareContent(OID, SB_OID_ECDSA_PLAIN_RIPEMD160))
																																																																							result = 32;
																																																																						else
																																																																							if (CompareContent(OID, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994))
																																																																								result = SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994;
																																																																							else
																																																																								if (CompareContent(OID, SB_OID_GOST_R3410_1994))
																																																																									result = SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994;
																																																																								else
																																																																									if (CompareContent(OID, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001))
																																																																										result = SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001;
																																																																									else
																																																																										if (CompareContent(OID, SB_OID_GOST_R3410_2001))
																																																																											result = SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001;
																																																																										else
																																																																											if (CompareContent(OID, SB_OID_WHIRLPOOL_RSAENCRYPTION_ELDOS))
																																																																												result = SB_CERT_ALGORITHM_WHIRLPOOL_RSA_ENCRYPTION;
																																																																											else
																																																																												if (CompareContent(OID, SB_OID_EDDSA_ED25519))
																																																																													result = SB_CERT_ALGORITHM_EDDSA_ED25519;
																																																																												else
																																																																													if (CompareContent(OID, SB_OID_EDDSA_ED448))
																																																																														result = SB_CERT_ALGORITHM_EDDSA_ED448;
																																																																													else
																																																																														if (CompareContent(OID, SB_OID_EDDSA_ED25519_PH))
																																																																															result = SB_CERT_ALGORITHM_EDDSA_ED25519_PH;
																																																																														else
																																																																															if (CompareContent(OID, SB_OID_EDDSA_ED448_PH))
																																																																																result = SB_CERT_ALGORITHM_EDDSA_ED448_PH;
																																																																															else
																																																																																result = 32767;
			// Either a signature code or 32767. Codes 0 and 4, which come from bare RSA and DSA
			// key OIDs, have no case in GetOIDBySigAlgorithm and so come back as an empty array
			// there.
			return result;
		}

		/// <summary>
		/// Reverse of GetSigAlgorithmByOID: returns the single OID constant for a signature code,
		/// or an empty array. Where several OIDs share a code, the one listed here is what callers
		/// get. For example, 3 always yields SB_OID_SHA1_RSAENCRYPTION, never the ...RSAENCRYPTION2
		/// form. Only codes with explicit cases produce an OID; 0 and 4 fall to the default.
		/// </summary>
		public static byte[] GetOIDBySigAlgorithm(int Algorithm)
		{
			byte[] result;
			// Cases are grouped by algorithm family rather than sorted by number. Each label must
			// stay equal to the value the forward chain assigns for the same OID, including values
			// the forward method takes from named SB_CERT_ALGORITHM_* constants.
			switch (Algorithm)
			{
				// The RSA group begins at 1; there is no case for 0, so the bare RSA key code from
				// the forward lookup produces an empty array here.
				case 1:
					result = (byte[])SB_OID_MD2_RSAENCRYPTION;
					break;
				case 2:
					result = (byte[])SB_OID_MD5_RSAENCRYPTION;
					break;
				// The canonical SHA-1 RSA OID is returned for code 3, even though the forward
				// lookup also maps SB_OID_SHA1_RSAENCRYPTION2 to 3.
				case 3:
					result = (byte[])SB_OID_SHA1_RSAENCRYPTION;
					break;
				case 11:
					result = (byte[])SB_OID_RSAPSS;
					break;
				// Code 12 returns SB_OID_RSAOAEP, although GetSigAlgorithmByOID has no RSAOAEP
				// test. Feeding that OID back into it yields 32767, not 12.
				case 12:
					result = (byte[])SB_OID_RSAOAEP;
					break;
				// For code 5, SB_OID_SHA1_DSA is returned whether the forward lookup matched it or
				// SB_OID_DSA_SHA1_ALT.
				case 5:
					result = (byte[])SB_OID_SHA1_DSA;
					break;
				case 34:
					result = (byte[])SB_OID_DSA_SHA224;
					break;
				case 35:
					result = (byte[])SB_OID_DSA_SHA256;
					break;
				case 60:
					result = (byte[])SB_OID_DSA_SHA3_224_INT;
					break;
				case 61:
					result = (byte[])SB_OID_DSA_SHA3_256_INT;
					break;
				case 86:
					result = (byte[])SB_OID_DSA_BLAKE2S_224_INT;
					break;
				case 87:
					result = (byte[])SB_OID_DSA_BLAKE2S_256_INT;
					break;
				case 7:
					result = (byte[])SB_OID_SHA224_RSAENCRYPTION;
					break;
				case 8:
					result = (byte[])SB_OID_SHA256_RSAENCRYPTION;
					break;
				case 9:
					result = (byte[])SB_OID_SHA384_RSAENCRYPTION;
					break;
				case 10:
					result = (byte[])SB_OID_SHA512_RSAENCRYPTION;
					break;
				// Codes 48–51 and 62–69 are the SHA-3 and BLAKE2 RSA variants. Their numbers run
				// in the same order as the forward chain, so each block can be checked against it
				// in sequence.
				case 48:
					result = (byte[])SB_OID_SHA3_224_RSAENCRYPTION_INT;
					break;
				case 49:
					result = (byte[])SB_OID_SHA3_256_RSAENCRYPTION_INT;
					break;
				case 50:
					result = (byte[])SB_OID_SHA3_384_RSAENCRYPTION_INT;
					break;
				case 51:
					result = (byte[])SB_OID_SHA3_512_RSAENCRYPTION_INT;
					break;
				case 62:
					result = (byte[])SB_OID_BLAKE2S_128_RSAENCRYPTION_INT;
					break;
				case 63:
					result = (byte[])SB_OID_BLAKE2S_160_RSAENCRYPTION_INT;
					break;
				case 64:
					result = (byte[])SB_OID_BLAKE2S_224_RSAENCRYPTION_INT;
					break;
				case 65:
					result = (byte[])SB_OID_BLAKE2S_256_RSAENCRYPTION_INT;
					break;
				case 66:
					result = (byte[])SB_OID_BLAKE2B_160_RSAENCRYPTION_INT;
					break;
				case 67:
					result = (byte[])SB_OID_BLAKE2B_256_RSAENCRYPTION_INT;
					break;
				case 68:
					result = (byte[])SB_OID_BLAKE2B_384_RSAENCRYPTION_INT;
					break;
				case 69:
					result = (byte[])SB_OID_BLAKE2B_512_RSAENCRYPTION_INT;
					break;
				case 13:
					result = (byte[])SB_OID_RSASIGNATURE_RIPEMD160;
					break;
				case 15:
					result = (byte[])SB_OID_ECDSA_SHA1;
					break;
				// Both 16 and 29702 give the recommended-ECDSA OID, so this is one of the places
				// where two codes lead to the same OID.
				case 16:
				case 29702:
					result = (byte[])SB_OID_ECDSA_RECOMMENDED;
					break;
				case 17:
					result = (byte[])SB_OID_ECDSA_SHA224;
					break;
				case 18:
					result = (byte[])SB_OID_ECDSA_SHA256;
					break;
				case 19:
					result = (byte[])SB_OID_ECDSA_SHA384;
					break;
				case 20:
					result = (byte[])SB_OID_ECDSA_SHA512;
					break;
				case 52:
					result = (byte[])SB_OID_ECDSA_SHA3_224_INT;
					break;
				case 53:
					result = (byte[])SB_OID_ECDSA_SHA3_256_INT;
					break;
				case 54:
					result = (byte[])SB_OID_ECDSA_SHA3_384_INT;
					break;
				case 55:
					result = (byte[])SB_OID_ECDSA_SHA3_512_INT;
					break;
				case 70:
					result = (byte[])SB_OID_ECDSA_BLAKE2S_128_INT;
					break;
				case 71:
					result = (byte[])SB_OID_ECDSA_BLAKE2S_160_INT;
					break;
				case 72:
					result = (byte[])SB_OID_ECDSA_BLAKE2S_224_INT;
					break;
				case 73:
					result = (byte[])SB_OID_ECDSA_BLAKE2S_256_INT;
					break;
				case 74:
					result = (byte[])SB_OID_ECDSA_BLAKE2B_160_INT;
					break;
				case 75:
					result = (byte[])SB_OID_ECDSA_BLAKE2B_256_INT;
					break;
				case 76:
					result = (byte[])SB_OID_ECDSA_BLAKE2B_384_INT;
					break;
				case 77:
					result = (byte[])SB_OID_ECDSA_BLAKE2B_512_INT;
					break;
				// Code 22 is the "specified" ECDSA form. The plain-signature codes that follow
				// (27–31, 56–59, 78–85 and 32) each map to their own ECDSA_PLAIN OID.
				case 22:
					result = (byte[])SB_OID_ECDSA_SPECIFIED;
					break;
				case 27:
					result = (byte[])SB_OID_ECDSA_PLAIN_SHA1;
					break;
				case 28:
					result = (byte[])SB_OID_ECDSA_PLAIN_SHA224;
					break;
				case 29:
					result = (byte[])SB_OID_ECDSA_PLAIN_SHA256;
					break;
				case 30:
					result = (byte[])SB_OID_ECDSA_PLAIN_SHA384;
					break;
				case 31:
					result = (byte[])SB_OID_ECDSA_PLAIN_SHA512;
					break;
				case 56:
					result = (byte[])SB_OID_ECDSA_PLAIN_SHA3_224_INT;
					break;
				case 57:
					result = (byte[])SB_OID_ECDSA_PLAIN_SHA3_256_INT;
					break;
				case 58:
					result = (byte[])SB_OID_ECDSA_PLAIN_SHA3_384_INT;
					break;
				case 59:
					result = (byte[])SB_OID_ECDSA_PLAIN_SHA3_512_INT;
					break;
				case 78:
					result = (byte[])SB_OID_ECDSA_PLAIN_BLAKE2S_128_INT;
					break;
				case 79:
					result = (byte[])SB_OID_ECDSA_PLAIN_BLAKE2S_160_INT;
					break;
				case 80:
					result = (byte[])SB_OID_ECDSA_PLAIN_BLAKE2S_224_INT;
					break;
				case 81:
					result = (byte[])SB_OID_ECDSA_PLAIN_BLAKE2S_256_INT;
					break;
				case 82:
					result = (byte[])SB_OID_ECDSA_PLAIN_BLAKE2B_160_INT;
					break;
				case 83:
					result = (byte[])SB_OID_ECDSA_PLAIN_BLAKE2B_256_INT;
					break;
				case 84:
					result = (byte[])SB_OID_ECDSA_PLAIN_BLAKE2B_384_INT;
					break;
				case 85:
					result = (byte[])SB_OID_ECDSA_PLAIN_BLAKE2B_512_INT;
					break;
				case 32:
					result = (byte[])SB_OID_ECDSA_PLAIN_RIPEMD160;
					break;
				// Codes 25 and 26 give the combined GOST R3411-with-R3410 OIDs, never the bare
				// GOST R3410 key OIDs, even though the forward lookup maps those key OIDs to the
				// same two codes.
				case 25:
					result = (byte[])SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994;
					break;
				case 26:
					result = (byte[])SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001;
					break;
				case 33:
					result = (byte[])SB_OID_WHIRLPOOL_RSAENCRYPTION_ELDOS;
					break;
				case 88:
					result = (byte[])SB_OID_EDDSA_ED25519;
					break;
				case 89:
					result = (byte[])SB_OID_EDDSA_ED448;
					break;
				case 90:
					result = (byte[])SB_OID_EDDSA_ED25519_PH;
					break;
				case 91:
					result = (byte[])SB_OID_EDDSA_ED448_PH;
					break;
				// Any unlisted code, including 32767 and the key-only codes 0 and 4, returns an
				// empty array instead of null.
				default:
					result = EmptyArray();
					break;
			}
			// Callers can check the length to find an unknown code. A non-empty result is one of
			// the OID constants above.
			return result;
		}

	}

}
