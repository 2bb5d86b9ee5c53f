/*
 * Computes message digests, HMACs, and the UMAC, GOST 28147-89 and Poly1305 MACs behind a single
 * init, update and finish cycle, selected by an integer algorithm identifier. The constructor
 * records the algorithm and key, then calls InitializeDigest. Update feeds chunks to UpdateDigest,
 * and Finish calls FinalizeDigest and returns a copy of FDigest. Each step switches on FAlgorithm
 * and works only on the context fields that algorithm uses. Callers must call Reset before hashing
 * a new message. Clone builds a fresh instance with the same algorithm and key, then copies every
 * context's running state into it.
 */
using System;
using SBCryptoProv;
using SBUtils;
using SBSHA2;
using SBCryptoProvUtils;
using SBBLAKE2;
using SBMD;
using SBGOST2814789;
using SBUMAC;
using SBPoly1305;
using SBConstants;
using SBGOSTCommon;
using SBGOST341194;
using SBStrUtils;
using SBSHA;
using SBRIPEMD;
using SBWhirlpool;
using SBSHA3;
using SBCRC;
using System.IO;
using System.Runtime.InteropServices;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;
using static SBMD.__Global;
using static SBSHA.__Global;
using static SBSHA2.__Global;
using static SBSHA3.__Global;
using static SBBLAKE2.__Global;
using static SBRIPEMD.__Global;
using static SBWhirlpool.__Global;
using static SBCRC.__Global;
using static SBPoly1305.__Global;
using static SBStrUtils.__Global;

namespace SBCryptoProvBuiltInHash
{
	/// <summary>
	/// The class provides a family of secure hash functions and message authentication codes.
	/// </summary>
	[ComVisible(true)]
	public class TElBuiltInHashFunction : TSBDisposableBase
	{
		/// <summary>
		/// Algorithm identifiers checked by every switch in this class. They must agree with the
		/// values the library's GetDigestSizeBits and IsMACAlgorithm receive, because FAlgorithm is
		/// passed to those functions unchanged.
		/// </summary>
		private const int SB_ALGORITHM_DGST_SHA1 = 28929;
		private const int SB_ALGORITHM_DGST_MD5 = 28930;
		private const int SB_ALGORITHM_DGST_MD2 = 28931;
		private const int SB_ALGORITHM_DGST_SHA256 = 28932;
		private const int SB_ALGORITHM_DGST_SHA384 = 28933;
		private const int SB_ALGORITHM_DGST_SHA512 = 28934;
		private const int SB_ALGORITHM_DGST_SHA224 = 28935;
		private const int SB_ALGORITHM_DGST_RIPEMD160 = 28937;
		private const int SB_ALGORITHM_DGST_CRC32 = 28938;
		private const int SB_ALGORITHM_DGST_MD5_SHA1 = 28939;
		private const int SB_ALGORITHM_DGST_GOSTR3411_1994 = 28940;
		private const int SB_ALGORITHM_DGST_WHIRLPOOL = 28941;
		private const int SB_ALGORITHM_DGST_SHA3_224 = 28943;
		private const int SB_ALGORITHM_DGST_SHA3_384 = 28944;
		private const int SB_ALGORITHM_DGST_SHA3_512 = 28945;
		private const int SB_ALGORITHM_DGST_SHA3_256 = 28946;
		private const int SB_ALGORITHM_DGST_BLAKE2S_128 = 28947;
		private const int SB_ALGORITHM_DGST_BLAKE2S_160 = 28948;
		private const int SB_ALGORITHM_DGST_BLAKE2S_224 = 28949;
		private const int SB_ALGORITHM_DGST_BLAKE2S_256 = 28950;
		private const int SB_ALGORITHM_DGST_BLAKE2B_160 = 28951;
		private const int SB_ALGORITHM_DGST_BLAKE2B_256 = 28952;
		private const int SB_ALGORITHM_DGST_BLAKE2B_384 = 28953;
		private const int SB_ALGORITHM_DGST_BLAKE2B_512 = 28954;
		private const int SB_ALGORITHM_DGST_SHAKE128 = 28955;
		private const int SB_ALGORITHM_DGST_SHAKE256 = 28956;
		private const int SB_ALGORITHM_DGST_SHAKE128_256 = 28957;
		private const int SB_ALGORITHM_DGST_SHAKE256_512 = 28958;
		private const int SB_ALGORITHM_DGST_SHA1_HMAC = 29441;
		private const int SB_ALGORITHM_DGST_SHA224_HMAC = 29442;
		private const int SB_ALGORITHM_DGST_SHA256_HMAC = 29443;
		private const int SB_ALGORITHM_DGST_SHA384_HMAC = 29444;
		private const int SB_ALGORITHM_DGST_SHA512_HMAC = 29445;
		private const int SB_ALGORITHM_DGST_MD5_HMAC = 29446;
		private const int SB_ALGORITHM_DGST_RIPEMD160_HMAC = 29447;
		private const int SB_ALGORITHM_MAC_UMAC32 = 29456;
		private const int SB_ALGORITHM_MAC_UMAC64 = 29457;
		private const int SB_ALGORITHM_MAC_UMAC96 = 29458;
		private const int SB_ALGORITHM_MAC_UMAC128 = 29459;
		private const int SB_ALGORITHM_MAC_GOST_28147_89 = 29460;
		private const int SB_ALGORITHM_MAC_POLY1305 = 29462;
		private const int SB_ALGORITHM_DGST_SHA3_224_HMAC = 29463;
		private const int SB_ALGORITHM_DGST_SHA3_256_HMAC = 29464;
		private const int SB_ALGORITHM_DGST_SHA3_384_HMAC = 29465;
		private const int SB_ALGORITHM_DGST_SHA3_512_HMAC = 29466;
		private const int SB_ALGORITHM_DGST_BLAKE2S_128_HMAC = 29467;
		private const int SB_ALGORITHM_DGST_BLAKE2S_160_HMAC = 29468;
		private const int SB_ALGORITHM_DGST_BLAKE2S_224_HMAC = 29469;
		private const int SB_ALGORITHM_DGST_BLAKE2S_256_HMAC = 29470;
		/// <summary>
		/// The four BLAKE2b HMAC identifiers are consecutive, from 29471 to 29474. The block-size
		/// test in InitializeDigest checks them as a single range, so it depends on this ordering.
		/// </summary>
		private const int SB_ALGORITHM_DGST_BLAKE2B_160_HMAC = 29471;
		private const int SB_ALGORITHM_DGST_BLAKE2B_256_HMAC = 29472;
		private const int SB_ALGORITHM_DGST_BLAKE2B_384_HMAC = 29473;
		private const int SB_ALGORITHM_DGST_BLAKE2B_512_HMAC = 29474;
		/// <summary>
		/// GetDigestSizeBits(byte[]) compares against this value to detect an OID that maps to no
		/// algorithm.
		/// </summary>
		private const int SB_ALGORITHM_UNKNOWN = 32767;

		/// <summary>
		/// Error codes carried by the exceptions thrown for a bad HMAC key, a rejected property
		/// value and an algorithm this class cannot handle.
		/// </summary>
		private const int SB_ERROR_HF_INVALID_KEY = 88070;
		private const int SB_ERROR_HF_INVALID_PROP_VALUE = 88077;
		private const int SB_ERROR_HF_UNSUPPORTED_ALGORITHM = 88081;

		/// <summary>
		/// Set once by the constructor, with no setter. It decides which branch every switch takes
		/// and which context fields hold live state.
		/// </summary>
		private int FAlgorithm;
		
		// and the corresponding contexts
		private TMD2Context FCtxMD2;
		/// <summary>
		/// Shared by plain MD5, MD5 HMAC and the combined MD5_SHA1 digest. In the combined digest
		/// it runs next to FCtxSHA1 over the same data.
		/// </summary>
		private TMD5Context FCtxMD5;
		private TSHA1Context FCtxSHA1;
		/// <summary>
		/// SHA-224 and SHA-256 share this context. The matching Initialize call decides which
		/// variant it computes.
		/// </summary>
		private TSHA256Context FCtxSHA256;
		/// <summary>
		/// SHA-384 and SHA-512 share this context in the same way. InitializeSHA384 or
		/// InitializeSHA512 selects the variant.
		/// </summary>
		private TSHA512Context FCtxSHA512;
		/// <summary>
		/// Serves the SHA3 digests, their HMAC forms and all SHAKE variants. The length passed to
		/// InitializeSHA3 sets what FinalizeSHA3 returns for the fixed-size digests.
		/// </summary>
		private TSHA3Context FCtxSHA3;
		/// <summary>
		/// Also used briefly in InitializeDigest to shorten an over-long BLAKE2s HMAC key. The main
		/// switch then initializes it again before any message data arrives.
		/// </summary>
		private TBlake2SContext FCtxBlake2S;
		private TBlake2BContext FCtxBlake2B;
		private TRMD160Context FCtxRMD160;
		private TWhirlpoolContext FCtxWhirlpool;
		/// <summary>
		/// Running CRC register for the CRC32 algorithm. It is passed into and returned from each
		/// CRC32 call, so chunked updates give the same result as a single call.
		/// </summary>
		private uint FCRC32;
		/// <summary>
		/// Holds the entire Poly1305 message, because the tag is computed in one call at finish
		/// time. InitializeDigest replaces it with a new empty stream.
		/// </summary>
		private MemoryStream FPoly1305Data;
		/// <summary>
		/// Result of the most recent FinalizeDigest. Finish returns a clone of it, so later calls
		/// do not change arrays already handed out.
		/// </summary>
		private byte[] FDigest;
		
		/// <summary>
		/// The caller's key object. This class keeps only a reference: InitializeDigest reads it
		/// for HMAC, UMAC and GOST MAC, and FinalizeDigest reads it for the UMAC IV and the
		/// Poly1305 key.
		/// </summary>
		private TElCustomCryptoKey FKeyMaterial;
		/// <summary>
		/// The HMAC key as actually used, after any shortening, so the inner and outer pads come
		/// from the same bytes.
		/// </summary>
		private byte[] FHMACKey;
		/// <summary>
		/// True for MAC algorithms other than the four UMAC sizes. It switches InitializeDigest and
		/// FinalizeDigest into the pad-building path.
		/// </summary>
		private bool FUseHMAC;
		/// <summary>
		/// Length in bytes of both HMAC pads. It is only set when FUseHMAC is true.
		/// </summary>
		private int FHMACBlockSize;
		/// <summary>
		/// Output length in bytes for SHAKE128_256 and SHAKE256_512. InitializeDigest sets it to 32
		/// or 64, and the SHAKE output length property can change it between initialization and
		/// finish.
		/// </summary>
		private int FShakeOutputLength;
		
		/// <summary>
		/// UMAC engine, created anew on each initialization from the current key value.
		/// </summary>
		private TElUMAC FCtxUMAC;
		/// <summary>
		/// Holds a TElGOSTMD for the GOST R 34.11-94 digest or a TElGOST for the 28147-89 MAC. The
		/// cast in each switch branch depends on FAlgorithm matching the kind of object stored.
		/// </summary>
		private TElGOSTBase FCtxGOST;
		
		/// <summary>
		/// Puts the context for FAlgorithm into its starting state. For HMAC algorithms, it also
		/// derives the key, builds the inner pad and absorbs it, so the first Update continues an
		/// inner hash over H(ipad || message). The constructor and Reset both call it. Any
		/// identifier not handled in the main switch raises the unsupported-algorithm error.
		/// </summary>
		private void InitializeDigest(TElCPParameters Parameters = null /* = null */)
		{
			byte[] KeyMaterial = null;
			byte[] Key = null;
			object Obj;
			try
			{
				// The HMAC branch works out the pad length first, because both the key-shortening
				// test and the pad size depend on it.
				if (FUseHMAC)
				{
					// Block sizes follow the underlying hash: 128 for SHA-384/512 and BLAKE2b, the
					// Keccak rate for SHA3 (144, 136, 104, 72 for 224, 256, 384, 512), and 64 for
					// everything else, including the BLAKE2s HMAC variants.
					if ((FAlgorithm == SB_ALGORITHM_DGST_SHA384_HMAC) || (FAlgorithm == SB_ALGORITHM_DGST_SHA512_HMAC)
						|| ((FAlgorithm >= SB_ALGORITHM_DGST_BLAKE2B_160_HMAC) && (FAlgorithm <= SB_ALGORITHM_DGST_BLAKE2B_512_HMAC)))
						FHMACBlockSize = 128;
					else if (FAlgorithm == SB_ALGORITHM_DGST_SHA3_224_HMAC)
						FHMACBlockSize = 144;
					else if (FAlgorithm == SB_ALGORITHM_DGST_SHA3_256_HMAC)
						FHMACBlockSize = 136;
					else if (FAlgorithm == SB_ALGORITHM_DGST_SHA3_384_HMAC)
						FHMACBlockSize = 104;
					else if (FAlgorithm == SB_ALGORITHM_DGST_SHA3_512_HMAC)
						FHMACBlockSize = 72;
					else
						FHMACBlockSize = 64;
					// An HMAC key must be a TElBuiltInMACKey. A null FKeyMaterial also fails this
					// type test, so an HMAC instance with no key throws here.
					if (!(FKeyMaterial is TElBuiltInMACKey))
						throw new EElHashFunctionError(SB_ERROR_HF_INVALID_KEY, "Invalid key material");
					Key = FKeyMaterial.Value;
					// A key longer than the HMAC block is first hashed down to one digest, e.g. a
					// 100-byte key under SHA-256 HMAC becomes 32 bytes. The shortened key is
					// kept in FHMACKey so FinalizeDigest builds its outer pad from the same bytes
					// as the inner pad; the caller's key object is left unchanged.
					if ((Key != null) && (Key.Length > FHMACBlockSize))
					{
						// The test is strictly greater than the block size, so a key exactly one
						// block long is used as given. For example, a 120-byte key under SHA3-384
						// HMAC (block 104) becomes 48 bytes, while a 104-byte key stays as it is.
						Key = CloneArray(FKeyMaterial.Value);
						switch (FAlgorithm) 
						{
							case     SB_ALGORITHM_DGST_MD5_HMAC: Key = DigestToByteArray128(HashMD5(Key, (uint)Key.Length)); break;
							case     SB_ALGORITHM_DGST_SHA1_HMAC: Key = DigestToByteArray160(HashSHA1(Key, (uint)Key.Length)); break;
							case     SB_ALGORITHM_DGST_SHA224_HMAC: Key = DigestToByteArray224(HashSHA224(Key, 0, (uint)Key.Length)); break;
							case     SB_ALGORITHM_DGST_SHA3_224_HMAC: Key = HashSHA3(Key, 0, (uint)Key.Length, 28); break;
							case     SB_ALGORITHM_DGST_SHA256_HMAC: Key = DigestToByteArray256(HashSHA256(Key, 0, (uint)Key.Length)); break;
							case     SB_ALGORITHM_DGST_SHA3_256_HMAC: Key = HashSHA3(Key, 0, (uint)Key.Length, 32); break;
							case     SB_ALGORITHM_DGST_SHA384_HMAC: Key = DigestToByteArray384(HashSHA384(Key, 0, (uint)Key.Length)); break;
							case     SB_ALGORITHM_DGST_SHA3_384_HMAC: Key = HashSHA3(Key, 0, (uint)Key.Length, 48); break;
							case     SB_ALGORITHM_DGST_SHA512_HMAC: Key = DigestToByteArray512(HashSHA512(Key, 0, (uint)Key.Length)); break;
							case     SB_ALGORITHM_DGST_SHA3_512_HMAC: Key = HashSHA3(Key, 0, (uint)Key.Length, 64); break;
							case     SB_ALGORITHM_DGST_RIPEMD160_HMAC: Key = DigestToByteArray160(HashRMD160(Key, (uint)Key.Length)); break;
							// BLAKE2 keys are hashed unkeyed, to the variant's own digest length.
							case     SB_ALGORITHM_DGST_BLAKE2S_128_HMAC:
							case     SB_ALGORITHM_DGST_BLAKE2S_160_HMAC:
							case     SB_ALGORITHM_DGST_BLAKE2S_224_HMAC:
							case     SB_ALGORITHM_DGST_BLAKE2S_256_HMAC:
								// The digest length in bytes is the algorithm's bit size shifted
								// right by 3. For BLAKE2s-160 HMAC that is 160 >> 3 = 20, so a
								// 100-byte key (over the 64-byte block) shrinks to 20 bytes.
								InitializeBlake2S(ref FCtxBlake2S, GetDigestSizeBits(FAlgorithm) >> 3, EmptyArray());
								HashBlake2S(ref FCtxBlake2S, Key, 0, (uint)Key.Length);
								Key = FinalizeBlake2S(ref FCtxBlake2S);
								break;
							case     SB_ALGORITHM_DGST_BLAKE2B_160_HMAC:
							case     SB_ALGORITHM_DGST_BLAKE2B_256_HMAC:
							case     SB_ALGORITHM_DGST_BLAKE2B_384_HMAC:
							case     SB_ALGORITHM_DGST_BLAKE2B_512_HMAC:
								InitializeBlake2B(ref FCtxBlake2B, GetDigestSizeBits(FAlgorithm) >> 3, EmptyArray());
								HashBlake2B(ref FCtxBlake2B, Key, 0, (ulong)Key.Length);
								Key = FinalizeBlake2B(ref FCtxBlake2B);
								break;
							// Any HMAC identifier without a key-hashing branch here fails as soon
							// as it meets a long key, even though a short key would pass this
							// step.
							default: throw new EElHashFunctionUnsupportedError(SB_ERROR_HF_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", FAlgorithm);
						}
					}
					else
						Key = CloneArray(FKeyMaterial.Value);
					// FHMACKey gets its own CloneArray of Key before the finally block passes Key
					// to ReleaseArray. FinalizeDigest reads the key from FHMACKey, not from Key.
					FHMACKey = CloneArray(Key);
					// Inner pad: the key XORed over a block of 0x36 bytes. A 20-byte key for SHA-1
					// HMAC gives bytes 0 to 19 as key XOR 0x36, and bytes 20 to 63 stay 0x36.
					SetLength(ref KeyMaterial, FHMACBlockSize);
					// initialize inner and outer hashes
					FillChar(KeyMaterial, FHMACBlockSize, 0x36, 0);
					// A null key gives I = -1, so the loop does not run and the pad stays all
					// 0x36.
					int I = (Key != null ? Key.Length : 0) - 1;
					for (int J = 0; J <= I; J++)
						KeyMaterial[J] ^= Key[J];
				}
				else
					Key = EmptyArray();
				// Non-HMAC algorithms reach this switch with Key set to an empty array. Only the
				// HMAC branches read KeyMaterial, which holds the inner pad.
				switch (FAlgorithm)
				{
					case          SB_ALGORITHM_DGST_MD2: InitializeMD2(ref FCtxMD2); break;
					case          SB_ALGORITHM_DGST_MD5: InitializeMD5(ref FCtxMD5); break;
					case          SB_ALGORITHM_DGST_MD5_HMAC:
						InitializeMD5(ref FCtxMD5);
						// The whole pad block is absorbed before any message bytes. This is why
						// Update can simply add data to the same context.
						HashMD5(ref FCtxMD5, KeyMaterial, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_SHA1: InitializeSHA1(out FCtxSHA1); break;
					case          SB_ALGORITHM_DGST_SHA1_HMAC:
						InitializeSHA1(out FCtxSHA1);
						HashSHA1(ref FCtxSHA1, KeyMaterial, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_SHA224: InitializeSHA224(ref FCtxSHA256); break;
					case          SB_ALGORITHM_DGST_SHA224_HMAC:
						InitializeSHA224(ref FCtxSHA256);
						HashSHA224(ref FCtxSHA256, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_SHA256: InitializeSHA256(ref FCtxSHA256); break;
					case          SB_ALGORITHM_DGST_SHA256_HMAC:
						InitializeSHA256(ref FCtxSHA256);
						HashSHA256(ref FCtxSHA256, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_SHA512: InitializeSHA512(ref FCtxSHA512); break;
					case          SB_ALGORITHM_DGST_SHA512_HMAC:
						InitializeSHA512(ref FCtxSHA512);
						HashSHA512(ref FCtxSHA512, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_SHA384: InitializeSHA384(ref FCtxSHA512); break;
					case          SB_ALGORITHM_DGST_SHA384_HMAC:
						InitializeSHA384(ref FCtxSHA512);
						HashSHA384(ref FCtxSHA512, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_SHA3_224: InitializeSHA3(ref FCtxSHA3, 28); break;
					case          SB_ALGORITHM_DGST_SHA3_256: InitializeSHA3(ref FCtxSHA3, 32); break;
					case          SB_ALGORITHM_DGST_SHA3_384: InitializeSHA3(ref FCtxSHA3, 48); break;
					case          SB_ALGORITHM_DGST_SHA3_512: InitializeSHA3(ref FCtxSHA3, 64); break;
					// These lengths go to InitializeSHA3 unchanged. The output sizes of the plain
					// SHAKE variants are fixed later in FinalizeDigest, at 32 and 64 bytes.
					case          SB_ALGORITHM_DGST_SHAKE128: InitializeSHA3(ref FCtxSHA3, 16); break;
					case          SB_ALGORITHM_DGST_SHAKE256: InitializeSHA3(ref FCtxSHA3, 32); break;
					// The fixed-length SHAKE variants reset FShakeOutputLength on every
					// initialization, including Reset. An output length set through the property
					// before that point is therefore overwritten.
					case          SB_ALGORITHM_DGST_SHAKE128_256: 
						InitializeSHA3(ref FCtxSHA3, 16); 
						FShakeOutputLength = 32;
						break;
					case          SB_ALGORITHM_DGST_SHAKE256_512: 
						InitializeSHA3(ref FCtxSHA3, 32); 
						FShakeOutputLength = 64;
						break;
					case          SB_ALGORITHM_DGST_BLAKE2S_128: InitializeBlake2S(ref FCtxBlake2S, 16, EmptyArray()); break;
					case          SB_ALGORITHM_DGST_BLAKE2S_160: InitializeBlake2S(ref FCtxBlake2S, 20, EmptyArray()); break;
					case          SB_ALGORITHM_DGST_BLAKE2S_224: InitializeBlake2S(ref FCtxBlake2S, 28, EmptyArray()); break;
					case          SB_ALGORITHM_DGST_BLAKE2S_256: InitializeBlake2S(ref FCtxBlake2S, 32, EmptyArray()); break;
					case          SB_ALGORITHM_DGST_BLAKE2B_160: InitializeBlake2B(ref FCtxBlake2B, 20, EmptyArray()); break;
					case          SB_ALGORITHM_DGST_BLAKE2B_256: InitializeBlake2B(ref FCtxBlake2B, 32, EmptyArray()); break;
					case          SB_ALGORITHM_DGST_BLAKE2B_384: InitializeBlake2B(ref FCtxBlake2B, 48, EmptyArray()); break;
					case          SB_ALGORITHM_DGST_BLAKE2B_512: InitializeBlake2B(ref FCtxBlake2B, 64, EmptyArray()); break;
					case          SB_ALGORITHM_DGST_RIPEMD160: InitializeRMD160(ref FCtxRMD160); break;
					case          SB_ALGORITHM_DGST_RIPEMD160_HMAC:
						InitializeRMD160(ref FCtxRMD160);
						HashRMD160(ref FCtxRMD160, KeyMaterial, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_WHIRLPOOL: InitializeWhirlpool(ref FCtxWhirlpool); break;
					case          SB_ALGORITHM_DGST_SHA3_224_HMAC:
						InitializeSHA3(ref FCtxSHA3, 28);
						HashSHA3(ref FCtxSHA3, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_SHA3_256_HMAC:
						InitializeSHA3(ref FCtxSHA3, 32);
						HashSHA3(ref FCtxSHA3, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_SHA3_384_HMAC:
						InitializeSHA3(ref FCtxSHA3, 48);
						HashSHA3(ref FCtxSHA3, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_SHA3_512_HMAC:
						InitializeSHA3(ref FCtxSHA3, 64);
						HashSHA3(ref FCtxSHA3, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					// BLAKE2 HMAC variants start an unkeyed BLAKE2, like the outer hash in
					// FinalizeDigest; the key enters only through the pads.
					case          SB_ALGORITHM_DGST_BLAKE2S_128_HMAC:
						InitializeBlake2S(ref FCtxBlake2S, 16, EmptyArray());
						HashBlake2S(ref FCtxBlake2S, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_BLAKE2S_160_HMAC:
						InitializeBlake2S(ref FCtxBlake2S, 20, EmptyArray());
						HashBlake2S(ref FCtxBlake2S, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_BLAKE2S_224_HMAC:
						InitializeBlake2S(ref FCtxBlake2S, 28, EmptyArray());
						HashBlake2S(ref FCtxBlake2S, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_BLAKE2S_256_HMAC:
						InitializeBlake2S(ref FCtxBlake2S, 32, EmptyArray());
						HashBlake2S(ref FCtxBlake2S, KeyMaterial, 0, (uint)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_BLAKE2B_160_HMAC:
						InitializeBlake2B(ref FCtxBlake2B, 20, EmptyArray());
						HashBlake2B(ref FCtxBlake2B, KeyMaterial, 0, (ulong)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_BLAKE2B_256_HMAC:
						InitializeBlake2B(ref FCtxBlake2B, 32, EmptyArray());
						HashBlake2B(ref FCtxBlake2B, KeyMaterial, 0, (ulong)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_BLAKE2B_384_HMAC:
						InitializeBlake2B(ref FCtxBlake2B, 48, EmptyArray());
						HashBlake2B(ref FCtxBlake2B, KeyMaterial, 0, (ulong)FHMACBlockSize);
						break;
					case          SB_ALGORITHM_DGST_BLAKE2B_512_HMAC:
						InitializeBlake2B(ref FCtxBlake2B, 64, EmptyArray());
						HashBlake2B(ref FCtxBlake2B, KeyMaterial, 0, (ulong)FHMACBlockSize);
						break;

						// Message Authentication Code
					case          SB_ALGORITHM_MAC_UMAC32:
						// A UMAC engine left from an earlier initialization is freed before the
						// new one is built. The second constructor argument follows the variant's
						// size in bytes: 32 bits gives 4, 64 gives 8, 96 gives 12 and 128 gives
						// 16.
						if (FCtxUMAC != null)
						{
							Obj = FCtxUMAC;
							FreeAndNil(ref Obj);
							FCtxUMAC = (TElUMAC)Obj;
						}
						// The engine is built from the key value present at this moment, so a key
						// assigned through KeyMaterial only takes effect at the next Reset.
						FCtxUMAC = new TElUMAC(FKeyMaterial.Value, 4);
						break;
					case          SB_ALGORITHM_MAC_UMAC64:
						if (FCtxUMAC != null)
						{
							Obj = FCtxUMAC;
							FreeAndNil(ref Obj);
							FCtxUMAC = (TElUMAC)Obj;
						}
						FCtxUMAC = new TElUMAC(FKeyMaterial.Value, 8);
						break;
					case          SB_ALGORITHM_MAC_UMAC96:
						if (FCtxUMAC != null)
						{
							Obj = FCtxUMAC;
							FreeAndNil(ref Obj);
							FCtxUMAC = (TElUMAC)Obj;
						}
						FCtxUMAC = new TElUMAC(FKeyMaterial.Value, 12);
						break;
					case          SB_ALGORITHM_MAC_UMAC128:
						if (FCtxUMAC != null)
						{
							Obj = FCtxUMAC;
							FreeAndNil(ref Obj);
							FCtxUMAC = (TElUMAC)Obj;
						}
						FCtxUMAC = new TElUMAC(FKeyMaterial.Value, 16);
						break;
						
						// misc.
					case          SB_ALGORITHM_DGST_MD5_SHA1:
						// MD5_SHA1 starts both contexts, and UpdateDigest feeds each chunk to
						// both.
						InitializeSHA1(out FCtxSHA1);
						InitializeMD5(ref FCtxMD5);
						break;
					case          SB_ALGORITHM_DGST_GOSTR3411_1994:
						// The GOST digest object is kept across Reset, so substitution parameters
						// set through SetHashFunctionProp survive; only its running state is
						// restarted here.
						if (FCtxGOST == null)
							FCtxGOST = new TElGOSTMD();
						FCtxGOST.Reset();
						break;
					case          SB_ALGORITHM_MAC_GOST_28147_89:
						if (FCtxGOST == null)
							FCtxGOST = new TElGOST();
						(FCtxGOST as TElGOST).IV = FKeyMaterial.IV;
						(FCtxGOST as TElGOST).Key = FKeyMaterial.Value;
						FCtxGOST.Reset();
						break;
					// The CRC register starts with all bits set; CRC32 carries the running value
					// between Update calls, and FinalizeDigest inverts it.
					case     SB_ALGORITHM_DGST_CRC32: FCRC32 = 0xFFFFFFFF; break;
					// Poly1305 gathers the whole message; the tag is produced in FinalizeDigest.
					case     SB_ALGORITHM_MAC_POLY1305: FPoly1305Data = new MemoryStream(); break;
					// This also catches identifiers that IsAlgorithmSupported accepts but this
					// switch has no branch for, so the constructor throws for them.
					default: throw new EElHashFunctionUnsupportedError(SB_ERROR_HF_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", FAlgorithm);
				}
			}
			finally
			{
				// Both buffers are passed to ReleaseArray on every exit, including when an
				// exception above is thrown.
				ReleaseArray(ref KeyMaterial);
				ReleaseArray(ref Key);
			}
		}


		/// <summary>
		/// Adds Count bytes from Buffer, starting at StartIndex, to the running context of the
		/// current algorithm. The HMAC identifiers share branches with their plain hashes, because
		/// the inner pad was already absorbed at initialization.
		/// </summary>
		private void UpdateDigest(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] Block = null;
			try
			{
				switch (FAlgorithm)
				{
					case SB_ALGORITHM_DGST_MD2: HashMD2(ref FCtxMD2, Buffer, StartIndex, Count); break;
					// The MD5 and RIPEMD-160 routines used here take a buffer and a length with no
					// offset. The chunk is therefore copied out into Block first, and Block is
					// released in the finally block.
					case SB_ALGORITHM_DGST_MD5:
					case SB_ALGORITHM_DGST_MD5_HMAC:
						Block = CloneArray(Buffer, StartIndex, Count);
						HashMD5(ref FCtxMD5, Block, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_SHA1:
					case SB_ALGORITHM_DGST_SHA1_HMAC: HashSHA1(ref FCtxSHA1, Buffer, (uint)StartIndex, (uint)Count); break;
					case SB_ALGORITHM_DGST_SHA224:
					case SB_ALGORITHM_DGST_SHA224_HMAC: HashSHA224(ref FCtxSHA256, Buffer, StartIndex, (uint)Count); break;
					case SB_ALGORITHM_DGST_SHA256:
					case SB_ALGORITHM_DGST_SHA256_HMAC: HashSHA256(ref FCtxSHA256, Buffer, StartIndex, (uint)Count); break;
					case SB_ALGORITHM_DGST_SHA512:
					case SB_ALGORITHM_DGST_SHA512_HMAC: HashSHA512(ref FCtxSHA512, Buffer, StartIndex, (uint)Count); break;
					case SB_ALGORITHM_DGST_SHA384:
					case SB_ALGORITHM_DGST_SHA384_HMAC: HashSHA384(ref FCtxSHA512, Buffer, StartIndex, (uint)Count); break;
					case SB_ALGORITHM_DGST_SHA3_224:
					case SB_ALGORITHM_DGST_SHA3_256:
					case SB_ALGORITHM_DGST_SHA3_384:
					case SB_ALGORITHM_DGST_SHA3_512:
					case SB_ALGORITHM_DGST_SHA3_224_HMAC:
					case SB_ALGORITHM_DGST_SHA3_256_HMAC:
					case SB_ALGORITHM_DGST_SHA3_384_HMAC:
					case SB_ALGORITHM_DGST_SHA3_512_HMAC:
					case SB_ALGORITHM_DGST_SHAKE128:
					case SB_ALGORITHM_DGST_SHAKE256:
					case SB_ALGORITHM_DGST_SHAKE128_256:
					case SB_ALGORITHM_DGST_SHAKE256_512: HashSHA3(ref FCtxSHA3, Buffer, StartIndex, (uint)Count); break;
					case SB_ALGORITHM_DGST_BLAKE2S_128:
					case SB_ALGORITHM_DGST_BLAKE2S_160:
					case SB_ALGORITHM_DGST_BLAKE2S_224:
					case SB_ALGORITHM_DGST_BLAKE2S_256:
					case SB_ALGORITHM_DGST_BLAKE2S_128_HMAC:
					case SB_ALGORITHM_DGST_BLAKE2S_160_HMAC:
					case SB_ALGORITHM_DGST_BLAKE2S_224_HMAC:
					case SB_ALGORITHM_DGST_BLAKE2S_256_HMAC: HashBlake2S(ref FCtxBlake2S, Buffer, StartIndex, (uint)Count); break;
					case SB_ALGORITHM_DGST_BLAKE2B_160:
					case SB_ALGORITHM_DGST_BLAKE2B_256:
					case SB_ALGORITHM_DGST_BLAKE2B_384:
					case SB_ALGORITHM_DGST_BLAKE2B_512:
					case SB_ALGORITHM_DGST_BLAKE2B_160_HMAC:
					case SB_ALGORITHM_DGST_BLAKE2B_256_HMAC:
					case SB_ALGORITHM_DGST_BLAKE2B_384_HMAC:
					case SB_ALGORITHM_DGST_BLAKE2B_512_HMAC: HashBlake2B(ref FCtxBlake2B, Buffer, StartIndex, (ulong)Count); break;
					case SB_ALGORITHM_DGST_RIPEMD160:
					case SB_ALGORITHM_DGST_RIPEMD160_HMAC:
						Block = CloneArray(Buffer, StartIndex, Count);
						HashRMD160(ref FCtxRMD160, Block, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_WHIRLPOOL: HashWhirlpool(ref FCtxWhirlpool, Buffer, (uint)StartIndex, (uint)Count); break;
					case SB_ALGORITHM_MAC_UMAC32:
					case SB_ALGORITHM_MAC_UMAC64:
					case SB_ALGORITHM_MAC_UMAC96:
					// UMAC accumulates data in its own engine object. FCtxUMAC must have been
					// created by InitializeDigest before this point.
					case SB_ALGORITHM_MAC_UMAC128: FCtxUMAC.Update(Buffer, (uint)StartIndex, (uint)Count); break;
					case SB_ALGORITHM_DGST_MD5_SHA1:
						HashSHA1(ref FCtxSHA1, Buffer, (uint)StartIndex, (uint)Count);
						Block = CloneArray(Buffer, StartIndex, Count);
						HashMD5(ref FCtxMD5, Block, (uint)Count);
						break;
					// The cast matches the object InitializeDigest created for this algorithm.
					case SB_ALGORITHM_DGST_GOSTR3411_1994: (FCtxGOST as TElGOSTMD).Update(Buffer, (uint)StartIndex, (uint)Count); break;
					case SB_ALGORITHM_MAC_GOST_28147_89: (FCtxGOST as TElGOST).MAC_Block(Buffer, StartIndex, Count); break;
					// The previous register value goes in and the updated one comes back. The
					// final inversion waits until FinalizeDigest.
					case SB_ALGORITHM_DGST_CRC32: FCRC32 = CRC32(Buffer, StartIndex, Count, FCRC32); break;
					// Each chunk is appended to the gathered message; FinalizeDigest computes the
					// tag over all of it.
					case SB_ALGORITHM_MAC_POLY1305:
						FPoly1305Data.Write(Buffer, StartIndex, Count);
						break;
					default: throw new EElHashFunctionUnsupportedError(SB_ERROR_HF_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", FAlgorithm);
				}
			}
			finally
			{
				ReleaseArray(ref Block);
			}
		}


		/// <summary>
		/// Completes the current context and stores the result in FDigest. For HMAC it turns the
		/// inner digest into H(opad || inner). The contexts are not restarted, so Reset is needed
		/// before another message is hashed.
		/// </summary>
		private void FinalizeDigest()
		{
			byte[] KeyMaterial = null;
			try
			{
				if (FUseHMAC)
				{
					// The outer pad is the key XORed into 0x5C bytes. It reads FHMACKey, the key
					// InitializeDigest already shortened if it was longer than the block.
					SetLength(ref KeyMaterial, FHMACBlockSize);
					FillChar(KeyMaterial, FHMACBlockSize, 0x5C, 0);
					int I = (FHMACKey != null ? FHMACKey.Length : 0) - 1;
					for (int J = 0; J <= I; J++)
						KeyMaterial[J] ^= FHMACKey[J];
				}
				switch (FAlgorithm)
				{
					case SB_ALGORITHM_DGST_MD2: FDigest = DigestToByteArray128(FinalizeMD2(ref FCtxMD2)); break;
					case SB_ALGORITHM_DGST_MD5:
						FDigest = DigestToByteArray128(FinalizeMD5(ref FCtxMD5));
						break;
					// Each HMAC branch first finalizes the inner hash, then starts a new context
					// on the same field, absorbs the outer pad and the inner digest, and finalizes
					// again. For SHA-256 HMAC the outer pass hashes 64 + 32 = 96 bytes and yields
					// 32.
					case SB_ALGORITHM_DGST_MD5_HMAC:
						FDigest = DigestToByteArray128(FinalizeMD5(ref FCtxMD5));
						InitializeMD5(ref FCtxMD5);
						HashMD5(ref FCtxMD5, KeyMaterial, (uint)FHMACBlockSize);
						HashMD5(ref FCtxMD5, FDigest, (uint)FDigest.Length);
						FDigest = DigestToByteArray128(FinalizeMD5(ref FCtxMD5));
						break;
					case SB_ALGORITHM_DGST_SHA1:
						FDigest = DigestToByteArray160(FinalizeSHA1(ref FCtxSHA1));
						break;
					case SB_ALGORITHM_DGST_SHA1_HMAC:
						FDigest = DigestToByteArray160(FinalizeSHA1(ref FCtxSHA1));
						InitializeSHA1(out FCtxSHA1);
						HashSHA1(ref FCtxSHA1, KeyMaterial, (uint)FHMACBlockSize);
						HashSHA1(ref FCtxSHA1, FDigest, (uint)FDigest.Length);
						FDigest = DigestToByteArray160(FinalizeSHA1(ref FCtxSHA1));
						break;
					case SB_ALGORITHM_DGST_SHA224:
						FDigest = DigestToByteArray224(FinalizeSHA224(ref FCtxSHA256));
						break;
					case SB_ALGORITHM_DGST_SHA224_HMAC:
						FDigest = DigestToByteArray224(FinalizeSHA224(ref FCtxSHA256));
						InitializeSHA224(ref FCtxSHA256);
						HashSHA224(ref FCtxSHA256, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashSHA224(ref FCtxSHA256, FDigest, 0, (uint)FDigest.Length);
						FDigest = DigestToByteArray224(FinalizeSHA224(ref FCtxSHA256));
						break;
					case SB_ALGORITHM_DGST_SHA256:
						FDigest = DigestToByteArray256(FinalizeSHA256(ref FCtxSHA256));
						break;
					case SB_ALGORITHM_DGST_SHA256_HMAC:
						FDigest = DigestToByteArray256(FinalizeSHA256(ref FCtxSHA256));
						InitializeSHA256(ref FCtxSHA256);
						HashSHA256(ref FCtxSHA256, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashSHA256(ref FCtxSHA256, FDigest, 0, (uint)FDigest.Length);
						FDigest = DigestToByteArray256(FinalizeSHA256(ref FCtxSHA256));
						break;
					case SB_ALGORITHM_DGST_SHA512:
						FDigest = DigestToByteArray512(FinalizeSHA512(ref FCtxSHA512));
						break;
					case SB_ALGORITHM_DGST_SHA512_HMAC:
						FDigest = DigestToByteArray512(FinalizeSHA512(ref FCtxSHA512));
						InitializeSHA512(ref FCtxSHA512);
						HashSHA512(ref FCtxSHA512, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashSHA512(ref FCtxSHA512, FDigest, 0, (uint)FDigest.Length);
						FDigest = DigestToByteArray512(FinalizeSHA512(ref FCtxSHA512));
						break;
					case SB_ALGORITHM_DGST_SHA384:
						FDigest = DigestToByteArray384(FinalizeSHA384(ref FCtxSHA512));
						break;
					case SB_ALGORITHM_DGST_SHA384_HMAC:
						FDigest = DigestToByteArray384(FinalizeSHA384(ref FCtxSHA512));
						InitializeSHA384(ref FCtxSHA512);
						HashSHA384(ref FCtxSHA512, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashSHA384(ref FCtxSHA512, FDigest, 0, (uint)FDigest.Length);
						FDigest = DigestToByteArray384(FinalizeSHA384(ref FCtxSHA512));
						break;
					case SB_ALGORITHM_DGST_SHA3_224:
					case SB_ALGORITHM_DGST_SHA3_256:
					case SB_ALGORITHM_DGST_SHA3_384:
					case SB_ALGORITHM_DGST_SHA3_512:
						// The output length comes from the length given to InitializeSHA3: 28, 32,
						// 48 or 64 bytes.
						FDigest = FinalizeSHA3(ref FCtxSHA3);
						break;
					// Plain SHAKE128 and SHAKE256 always produce 32 and 64 bytes here, whatever
					// FShakeOutputLength holds.
					case SB_ALGORITHM_DGST_SHAKE128:
						FDigest = FinalizeSHAKE(ref FCtxSHA3, 32);
						break;
					case SB_ALGORITHM_DGST_SHAKE256:
						FDigest = FinalizeSHAKE(ref FCtxSHA3, 64);
						break;
					case SB_ALGORITHM_DGST_SHAKE128_256:
					case SB_ALGORITHM_DGST_SHAKE256_512:
						// Only these two variants use FShakeOutputLength. That value can come from
						// InitializeDigest or from SetHashFunctionProp called after it.
						FDigest = FinalizeSHAKE(ref FCtxSHA3, FShakeOutputLength);
						break;
					case SB_ALGORITHM_DGST_BLAKE2S_128:
					case SB_ALGORITHM_DGST_BLAKE2S_160:
					case SB_ALGORITHM_DGST_BLAKE2S_224:
					case SB_ALGORITHM_DGST_BLAKE2S_256:
						FDigest = FinalizeBlake2S(ref FCtxBlake2S);
						break;
					case SB_ALGORITHM_DGST_BLAKE2B_160:
					case SB_ALGORITHM_DGST_BLAKE2B_256:
					case SB_ALGORITHM_DGST_BLAKE2B_384:
					case SB_ALGORITHM_DGST_BLAKE2B_512:
						FDigest = FinalizeBlake2B(ref FCtxBlake2B);
						break;
					case SB_ALGORITHM_DGST_RIPEMD160:
						FDigest = DigestToByteArray160(FinalizeRMD160(ref FCtxRMD160));
						break;
					case SB_ALGORITHM_DGST_RIPEMD160_HMAC:
						FDigest = DigestToByteArray160(FinalizeRMD160(ref FCtxRMD160));
						InitializeRMD160(ref FCtxRMD160);
						HashRMD160(ref FCtxRMD160, KeyMaterial, (uint)FHMACBlockSize);
						HashRMD160(ref FCtxRMD160, FDigest, (uint)FDigest.Length);
						FDigest = DigestToByteArray160(FinalizeRMD160(ref FCtxRMD160));
						break;
					case SB_ALGORITHM_DGST_WHIRLPOOL:
						FDigest = DigestToByteArray512(FinalizeWhirlpool(ref FCtxWhirlpool));
						break;
					case SB_ALGORITHM_DGST_SHA3_224_HMAC:
						FDigest = FinalizeSHA3(ref FCtxSHA3);
						InitializeSHA3(ref FCtxSHA3, 28);
						HashSHA3(ref FCtxSHA3, KeyMaterial, 0, (uint)FHMACBlockSize);
						// The outer SHA3 pass uses the Keccak-rate block length as the pad size.
						// For SHA3-256 HMAC it hashes 136 + 32 = 168 bytes.
						HashSHA3(ref FCtxSHA3, FDigest, 0, (uint)FDigest.Length);
						FDigest = FinalizeSHA3(ref FCtxSHA3);
						break;
					case SB_ALGORITHM_DGST_SHA3_256_HMAC:
						FDigest = FinalizeSHA3(ref FCtxSHA3);
						InitializeSHA3(ref FCtxSHA3, 32);
						HashSHA3(ref FCtxSHA3, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashSHA3(ref FCtxSHA3, FDigest, 0, (uint)FDigest.Length);
						FDigest = FinalizeSHA3(ref FCtxSHA3);
						break;
					case SB_ALGORITHM_DGST_SHA3_384_HMAC:
						FDigest = FinalizeSHA3(ref FCtxSHA3);
						InitializeSHA3(ref FCtxSHA3, 48);
						HashSHA3(ref FCtxSHA3, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashSHA3(ref FCtxSHA3, FDigest, 0, (uint)FDigest.Length);
						FDigest = FinalizeSHA3(ref FCtxSHA3);
						break;
					case SB_ALGORITHM_DGST_SHA3_512_HMAC:
						FDigest = FinalizeSHA3(ref FCtxSHA3);
						InitializeSHA3(ref FCtxSHA3, 64);
						HashSHA3(ref FCtxSHA3, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashSHA3(ref FCtxSHA3, FDigest, 0, (uint)FDigest.Length);
						FDigest = FinalizeSHA3(ref FCtxSHA3);
						break;
					case SB_ALGORITHM_DGST_BLAKE2S_128_HMAC:
						FDigest = FinalizeBlake2S(ref FCtxBlake2S);
						InitializeBlake2S(ref FCtxBlake2S, 16, EmptyArray());
						HashBlake2S(ref FCtxBlake2S, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)FDigest.Length);
						FDigest = FinalizeBlake2S(ref FCtxBlake2S);
						break;
					case SB_ALGORITHM_DGST_BLAKE2S_160_HMAC:
						FDigest = FinalizeBlake2S(ref FCtxBlake2S);
						InitializeBlake2S(ref FCtxBlake2S, 20, EmptyArray());
						HashBlake2S(ref FCtxBlake2S, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)FDigest.Length);
						FDigest = FinalizeBlake2S(ref FCtxBlake2S);
						break;
					case SB_ALGORITHM_DGST_BLAKE2S_224_HMAC:
						FDigest = FinalizeBlake2S(ref FCtxBlake2S);
						InitializeBlake2S(ref FCtxBlake2S, 28, EmptyArray());
						HashBlake2S(ref FCtxBlake2S, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)FDigest.Length);
						FDigest = FinalizeBlake2S(ref FCtxBlake2S);
						break;
					case SB_ALGORITHM_DGST_BLAKE2S_256_HMAC:
						FDigest = FinalizeBlake2S(ref FCtxBlake2S);
						InitializeBlake2S(ref FCtxBlake2S, 32, EmptyArray());
						HashBlake2S(ref FCtxBlake2S, KeyMaterial, 0, (uint)FHMACBlockSize);
						HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)FDigest.Length);
						FDigest = FinalizeBlake2S(ref FCtxBlake2S);
						break;
					case SB_ALGORITHM_DGST_BLAKE2B_160_HMAC:
						FDigest = FinalizeBlake2B(ref FCtxBlake2B);
						InitializeBlake2B(ref FCtxBlake2B, 20, EmptyArray());
						HashBlake2B(ref FCtxBlake2B, KeyMaterial, 0, (ulong)FHMACBlockSize);
						HashBlake2B(ref FCtxBlake2B, FDigest, 0, (ulong)FDigest.Length);
						FDigest = FinalizeBlake2B(ref FCtxBlake2B);
						break;
					case SB_ALGORITHM_DGST_BLAKE2B_256_HMAC:
						FDigest = FinalizeBlake2B(ref FCtxBlake2B);
						InitializeBlake2B(ref FCtxBlake2B, 32, EmptyArray());
						HashBlake2B(ref FCtxBlake2B, KeyMaterial, 0, (ulong)FHMACBlockSize);
						HashBlake2B(ref FCtxBlake2B, FDigest, 0, (ulong)FDigest.Length);
						FDigest = FinalizeBlake2B(ref FCtxBlake2B);
						break;
					case SB_ALGORITHM_DGST_BLAKE2B_384_HMAC:
						FDigest = FinalizeBlake2B(ref FCtxBlake2B);
						InitializeBlake2B(ref FCtxBlake2B, 48, EmptyArray());
						HashBlake2B(ref FCtxBlake2B, KeyMaterial, 0, (ulong)FHMACBlockSize);
						HashBlake2B(ref FCtxBlake2B, FDigest, 0, (ulong)FDigest.Length);
						FDigest = FinalizeBlake2B(ref FCtxBlake2B);
						break;
					case SB_ALGORITHM_DGST_BLAKE2B_512_HMAC:
						FDigest = FinalizeBlake2B(ref FCtxBlake2B);
						InitializeBlake2B(ref FCtxBlake2B, 64, EmptyArray());
						HashBlake2B(ref FCtxBlake2B, KeyMaterial, 0, (ulong)FHMACBlockSize);
						HashBlake2B(ref FCtxBlake2B, FDigest, 0, (ulong)FDigest.Length);
						FDigest = FinalizeBlake2B(ref FCtxBlake2B);
						break;
					case SB_ALGORITHM_MAC_UMAC32:
					case SB_ALGORITHM_MAC_UMAC64:
					case SB_ALGORITHM_MAC_UMAC96:
					case SB_ALGORITHM_MAC_UMAC128:
						// The key object's IV is passed to Final_. The tag arrives in KeyMaterial,
						// which doubles as a scratch buffer here and is released in the finally
						// block.
						FCtxUMAC.Final_(FKeyMaterial.IV, out KeyMaterial);
						FDigest = CloneArray(KeyMaterial);
						break;
					case SB_ALGORITHM_DGST_MD5_SHA1:
						// The output is the MD5 digest followed by the SHA-1 digest, 16 + 20 = 36
						// bytes.
						FDigest = DigestToByteArray128(FinalizeMD5(ref FCtxMD5));
						FDigest = (byte[])((TByteArrayConst)FDigest + DigestToByteArray160(FinalizeSHA1(ref FCtxSHA1)));
						break;
					case SB_ALGORITHM_DGST_GOSTR3411_1994:
						(FCtxGOST as TElGOSTMD).Final(out KeyMaterial);
						// FDigest takes a clone, because KeyMaterial is released in the finally
						// block.
						FDigest = CloneArray(KeyMaterial);
						break;
					// The MAC length passed to MAC_Finalize is the algorithm's digest size in
					// bits.
					case SB_ALGORITHM_MAC_GOST_28147_89:
						(FCtxGOST as TElGOST).MAC_Finalize(GetDigestSizeBits(FAlgorithm), out KeyMaterial);
						FDigest = CloneArray(KeyMaterial);
						break;
					case     SB_ALGORITHM_DGST_CRC32:
						// The inverted register is the CRC, stored little-endian: 0x11223344 becomes
						// bytes 44 33 22 11.
						SetLength(ref FDigest, 4);
						FDigest[3] = (byte)(~FCRC32 >> 24);
						FDigest[2] = (byte)(~FCRC32 >> 16);
						FDigest[1] = (byte)(~FCRC32 >> 8);
						FDigest[0] = (byte)(~FCRC32);
						break;
					// The tag is computed over everything written to FPoly1305Data since the last
					// initialization, using the current key value.
					case SB_ALGORITHM_MAC_POLY1305: FDigest = GeneratePoly1305(FKeyMaterial.Value, FPoly1305Data.ToArray()); break;
					default: throw new EElHashFunctionUnsupportedError(SB_ERROR_HF_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", FAlgorithm);
				}
			}
			finally
			{
				// Releases the outer pad, or the scratch output buffer, on every exit path.
				ReleaseArray(ref KeyMaterial);
			}
        }
		
		/// <summary>
		/// The hash algorithm given by its OID.
		/// </summary>
		public TElBuiltInHashFunction(byte[] OID, TElCPParameters Parameters = null, TElCustomCryptoKey Key = null)
			: this(GetAlgorithmByOID(OID, true), Parameters, Key)
		{
		}

		/// <summary>
		/// Constructs the internal hash function object.
		/// </summary>
		/// <param name="Algorithm">Digest algorithm to use.</param>
		public TElBuiltInHashFunction(int Algorithm, TElCPParameters Parameters = null /* = null */
			, TElCustomCryptoKey Key = null)
		{
			// Support is decided by whether the library reports a positive digest size. Only after
			// that check are the fields set and initialization run.
			if (IsAlgorithmSupported(Algorithm))
			{
			    FAlgorithm = Algorithm;
			    // UMAC needs no HMAC pads, because its engine takes the key directly.
			    FUseHMAC = IsMACAlgorithm(FAlgorithm) && (FAlgorithm != SB_ALGORITHM_MAC_UMAC32)
			        && (FAlgorithm != SB_ALGORITHM_MAC_UMAC64) 
					&& (FAlgorithm != SB_ALGORITHM_MAC_UMAC96) 
					&& (FAlgorithm != SB_ALGORITHM_MAC_UMAC128);
			    FKeyMaterial = Key;
			    // Both engine fields start as null, so InitializeDigest creates them instead of
			    // freeing or reusing anything.
			    FCtxGOST = null;
			    FCtxUMAC = null;
			    // Any key or algorithm error from initialization propagates out of the
			    // constructor.
			    InitializeDigest(Parameters);
			}
			else
				throw new EElHashFunctionUnsupportedError(SB_ERROR_HF_UNSUPPORTED_ALGORITHM,
					"Unsupported algorithm ({0})", Algorithm);
		}
		
        /// <summary>
		/// Sets the value of the specified hash function property.
		/// </summary>
		/// <param name="PropID">
		/// The name of the property to be set. This can be either the standard property
		/// identifier or a custom property.
		/// </param>
		/// <param name="Value">Specifies the property value.</param>
		/// <exception cref="EElHashFunctionError">The property value is invalid.</exception>
        public void SetHashFunctionProp(byte[] PropID, byte[] Value)
        {
			// The GOST R 34.11-94 parameter properties apply only to that digest, whose engine
			// InitializeDigest has already created. Other property IDs fall through without error.
			if (FAlgorithm == SB_ALGORITHM_DGST_GOSTR3411_1994)
			{
				if (CompareContent(PropID, SB_CTXPROP_GOSTR3411_1994_PARAMSET))
				{
					// Each of the two recognised parameter-set OIDs loads a fixed substitution
					// block into the GOST engine. Any other Value throws.
					if (CompareContent(Value, SB_OID_GOST_R3411_1994_PARAM_CP_TEST))
						FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock("4E5764D1AB8DCBBF941A7A4D2CD11010D6A057358D38F2F70F49D15AEA2F8D9462EE4309B3F4A6A218C698E3C17CE57E706B0966F7023C8B5595BF2839B32ECC"));
					else if (CompareContent(Value, SB_OID_GOST_R3411_1994_PARAM_CP))
						FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock("A57477D14FFA66E354C7424A60ECB41982909D751D4FC90B3B122F547908A0AFD13E1A38C7B181C6E65605870325EBFE9C6DF86D2EABDE20BA893C92F8D353BC"));
					else 
						throw new EElHashFunctionError(SB_ERROR_HF_INVALID_PROP_VALUE, "Invalid property value");
				}
				else if (CompareContent(PropID, SB_CTXPROP_GOSTR3411_1994_PARAMETERS))
				{
					// Raw parameters are accepted only when Value is exactly 128 bytes. A null or
					// other-length Value is rejected before the engine is touched.
					if ((Value == null) || (Value.Length != 128))
						throw new EElHashFunctionError(SB_ERROR_HF_INVALID_PROP_VALUE, "Invalid property value");
					FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(StringOfBytes(Value)));
				}
			}
			// This test runs for every algorithm, including GOST. A later Reset restores the
			// default length for the two fixed-length SHAKE variants.
			if (CompareContent(PropID, SB_CTXPROP_SHAKE_OUTPUT_LENGTH))
				FShakeOutputLength = GetIntegerPropFromBuffer(Value, 0);
		}
		
        /// <summary>
		/// Retrieves the value of the specified hash function property.
		/// </summary>
		/// <param name="PropID">The name of the property to retrieve. This can be either the standard
		/// property identifier or a custom property.</param>
		/// <param name="Default">The value taken by the property by default.</param>
		/// <returns>The value of the specified property.</returns>
		public byte[] GetHashFunctionProp(byte[] PropID, byte[] Default)
		{
			byte[] result;
			// Only the SHAKE output length is answered, encoded from the current
			// FShakeOutputLength. Every other property ID returns Default unchanged.
			if (CompareContent(PropID, SB_CTXPROP_SHAKE_OUTPUT_LENGTH))
				result = GetBufferFromInteger(FShakeOutputLength);
			else
				result = Default;
			return result;
		}
		
        /// <summary>
        /// Frees the UMAC and GOST engines and releases the digest and HMAC key arrays before the
        /// base teardown.
        /// </summary>
        public override void Destroy() 
        {
			object Obj;
			if (FCtxUMAC != null)
			{
			    Obj = FCtxUMAC;
			    FreeAndNil(ref Obj);
			    FCtxUMAC = (TElUMAC)Obj;
			}
			if (FCtxGOST != null)
			{
			    Obj = FCtxGOST;
			    FreeAndNil(ref Obj);
			    FCtxGOST = (TElGOSTBase)Obj;
			}
			
			ReleaseArray(ref FDigest);
			ReleaseArray(ref FHMACKey);
			// Only the reference is cleared. The key object stays with whoever supplied it.
			FKeyMaterial = null;
			
            base.Destroy();
        }


		/// <summary>
		/// Reinitializes the hash function.
		/// </summary>
		public void Reset()
		{
			// Reruns full initialization, so the HMAC pads, the UMAC engine and the GOST MAC key
			// all come from the current KeyMaterial.
			InitializeDigest();
		}

        /// <summary>
		/// Updates the hash context with the new data chunk.
		/// </summary>
		/// <param name="Buffer">The data chunk buffer.</param>
		/// <param name="StartIndex">The position in the buffer where the data chunk starts.</param>
		/// <param name="Count">The length of the data chunk.</param>
		public void Update(byte[] Buffer, int StartIndex, int Count)
		{
			// Indexes are passed through unchecked, so the range rules are those of the hash
			// routine for the current algorithm.
			UpdateDigest(Buffer, StartIndex, Count);
		}

        /// <summary>
		/// Updates the hash context with the new data chunk.
		/// </summary>
		/// <param name="Stream">The data stream to read the data chunk from.</param>
		/// <param name="Count">The amount of data to be hashed.</param>
		public void Update(Stream Stream, long Count = 0 /* = 0 */)
		{
			// Reads the stream in chunks of up to 32768 bytes. A Count of 70000 gives reads of
			// 32768, 32768 and 4464. The stream must allow reading Length and Position.
			byte[] Buffer = null;
			try
			{
				SetLength(ref Buffer, 32768);
				// A Count of zero means the rest of the stream. A larger Count is capped at what
				// remains, and a negative Count leaves the loop without reading.
				if (Count == 0)
					Count = Stream.Length - Stream.Position;
				else
					Count = Math.Min(Count, Stream.Length - Stream.Position);
				while (Count > 0)
				{
					// A Read that returns 0 before Count reaches zero ends the loop.
					int TmpCount = Stream.Read(Buffer, 0, (int)Math.Min(Count, Buffer.Length));
					if (TmpCount == 0) break;
					UpdateDigest(Buffer, 0, TmpCount);
					Count -= TmpCount;
				}
			}
			finally
			{
				ReleaseArray(ref Buffer);
			}
		}

        /// <summary>
		/// Finalizes the hash context and returns the resulting hash value.
		/// </summary>
		/// <returns>The calculated hash value.</returns>
        public byte[] Finish()
        {
			FinalizeDigest();
            // The returned array is a clone, so the caller can change it without touching FDigest.
            return CloneArray(FDigest);
        }

		/// <summary>
		/// Creates an exact copy of the hash object.
		/// </summary>
		/// <returns>The copy of the current object.</returns>
		public TElBuiltInHashFunction Clone()
		{
			int I, J;
			object Obj;
			// The constructor runs InitializeDigest for the same algorithm and key. This gives the
			// copy its own UMAC, GOST and Poly1305 objects and an HMAC key derived the same way.
			// The lines below then overwrite the running state.
			TElBuiltInHashFunction result = new TElBuiltInHashFunction(FAlgorithm,
			    null /* Parameters */, FKeyMaterial);
			result.FAlgorithm = FAlgorithm;
			result.FUseHMAC = FUseHMAC;
			result.FHMACBlockSize = FHMACBlockSize;
			result.FCRC32 = FCRC32;
			result.FShakeOutputLength = FShakeOutputLength;
			// Every context of the copy is initialized, including those its algorithm never uses,
			// so the arrays written by SBMove below are already in place.
			InitializeMD2(ref result.FCtxMD2);
			InitializeMD5(ref result.FCtxMD5);
			InitializeSHA1(out result.FCtxSHA1);
			InitializeSHA224(ref result.FCtxSHA256);
			InitializeSHA256(ref result.FCtxSHA256);
			InitializeSHA512(ref result.FCtxSHA512);
			InitializeSHA384(ref result.FCtxSHA512);
			// The SHA3 and BLAKE2 targets are sized from the source's own hash lengths so their
			// buffers and state arrays match before copying; a BLAKE2 context the source never
			// started (hash length 0) is left unstarted, as BLAKE2 rejects that length.
			InitializeSHA3(ref result.FCtxSHA3, FCtxSHA3.HashLength);
			if (FCtxBlake2S.H != null)
				InitializeBlake2S(ref result.FCtxBlake2S, FCtxBlake2S.HashLength, EmptyArray());
			if (FCtxBlake2B.H != null)
				InitializeBlake2B(ref result.FCtxBlake2B, FCtxBlake2B.HashLength, EmptyArray());
			InitializeRMD160(ref result.FCtxRMD160);
			// Each fixed-size context is copied field by field. Buffers are moved only when the
			// source has one, with lengths of 16 bytes for MD2, 64 for MD5, SHA-1, SHA-256 and
			// RIPEMD-160, and 128 for SHA-512.
			result.FCtxMD2.Size = FCtxMD2.Size;
			if (FCtxMD2.Buffer != null)
				SBMove(FCtxMD2.Buffer, 0, result.FCtxMD2.Buffer, 0, 16);
			result.FCtxMD2.BufSize = FCtxMD2.BufSize;
			if (FCtxMD2.Checksum != null)
				SBMove(FCtxMD2.Checksum, 0, result.FCtxMD2.Checksum, 0, 16);
			if (FCtxMD2.State != null)
				SBMove(FCtxMD2.State, 0, result.FCtxMD2.State, 0, 16);
			result.FCtxMD5.Size = FCtxMD5.Size;
			if (FCtxMD5.Buffer != null)
				SBMove(FCtxMD5.Buffer, 0, result.FCtxMD5.Buffer, 0, 64);
			result.FCtxMD5.BufSize = FCtxMD5.BufSize;
			result.FCtxMD5.A = FCtxMD5.A;
			result.FCtxMD5.B = FCtxMD5.B;
			result.FCtxMD5.C = FCtxMD5.C;
			result.FCtxMD5.D = FCtxMD5.D;
			result.FCtxSHA1.Size = FCtxSHA1.Size;
			if (FCtxSHA1.Buffer != null)
				SBMove(FCtxSHA1.Buffer, 0, result.FCtxSHA1.Buffer, 0, 64);
			result.FCtxSHA1.BufSize = FCtxSHA1.BufSize;
			result.FCtxSHA1.A = FCtxSHA1.A;
			result.FCtxSHA1.B = FCtxSHA1.B;
			result.FCtxSHA1.C = FCtxSHA1.C;
			result.FCtxSHA1.D = FCtxSHA1.D;
			result.FCtxSHA1.E = FCtxSHA1.E;
			if (FCtxRMD160.Buffer != null)
				SBMove(FCtxRMD160.Buffer, 0, result.FCtxRMD160.Buffer, 0, 64);
			result.FCtxRMD160.BufSize = FCtxRMD160.BufSize;
			result.FCtxRMD160.MessageSizeLo = FCtxRMD160.MessageSizeLo;
			result.FCtxRMD160.MessageSizeHi = FCtxRMD160.MessageSizeHi;
			result.FCtxRMD160.h1 = FCtxRMD160.h1;
			result.FCtxRMD160.h2 = FCtxRMD160.h2;
			result.FCtxRMD160.h3 = FCtxRMD160.h3;
			result.FCtxRMD160.h4 = FCtxRMD160.h4;
			result.FCtxRMD160.h5 = FCtxRMD160.h5;
			if (FCtxSHA256.Buffer != null)
				SBMove(FCtxSHA256.Buffer, 0, result.FCtxSHA256.Buffer, 0, 64);
			result.FCtxSHA256.Size = FCtxSHA256.Size;
			result.FCtxSHA256.BufSize = FCtxSHA256.BufSize;
			result.FCtxSHA256.A = FCtxSHA256.A;
			result.FCtxSHA256.B = FCtxSHA256.B;
			result.FCtxSHA256.C = FCtxSHA256.C;
			result.FCtxSHA256.D = FCtxSHA256.D;
			result.FCtxSHA256.E = FCtxSHA256.E;
			result.FCtxSHA256.F = FCtxSHA256.F;
			result.FCtxSHA256.G = FCtxSHA256.G;
			result.FCtxSHA256.H = FCtxSHA256.H;
			if (FCtxSHA512.Buffer != null)
				SBMove(FCtxSHA512.Buffer, 0, result.FCtxSHA512.Buffer, 0, 128);
			result.FCtxSHA512.Size = FCtxSHA512.Size;
			result.FCtxSHA512.BufSize = FCtxSHA512.BufSize;
			result.FCtxSHA512.A = FCtxSHA512.A;
			result.FCtxSHA512.B = FCtxSHA512.B;
			result.FCtxSHA512.C = FCtxSHA512.C;
			result.FCtxSHA512.D = FCtxSHA512.D;
			result.FCtxSHA512.E = FCtxSHA512.E;
			result.FCtxSHA512.F = FCtxSHA512.F;
			result.FCtxSHA512.G = FCtxSHA512.G;
			result.FCtxSHA512.H = FCtxSHA512.H;
			// The SHA3 buffer copy uses the source's block length, and the A to D state arrays are
			// copied one element at a time up to the source's lengths.
			if (FCtxSHA3.Buffer != null)
				SBMove(FCtxSHA3.Buffer, 0, result.FCtxSHA3.Buffer, 0, FCtxSHA3.BlockLen);
			result.FCtxSHA3.Size = FCtxSHA3.Size;
			result.FCtxSHA3.BufSize = FCtxSHA3.BufSize;
			var sha3A = FCtxSHA3.A;
			int sha3ALength = sha3A != null ? sha3A.Length : 0;
			I = sha3ALength - 1;
			for (J = 0; J <= I; J++)
				result.FCtxSHA3.A[J] = FCtxSHA3.A[J];
			var sha3B = FCtxSHA3.B;
			int sha3BLength = sha3B != null ? sha3B.Length : 0;
			I = sha3BLength - 1;
			for (J = 0; J <= I; J++)
				result.FCtxSHA3.B[J] = FCtxSHA3.B[J];
			var sha3C = FCtxSHA3.C;
			int sha3CLength = sha3C != null ? sha3C.Length : 0;
			I = sha3CLength - 1;
			for (J = 0; J <= I; J++)
				result.FCtxSHA3.C[J] = FCtxSHA3.C[J];
			var sha3D = FCtxSHA3.D;
			int sha3DLength = sha3D != null ? sha3D.Length : 0;
			I = sha3DLength - 1;
			for (J = 0; J <= I; J++)
				result.FCtxSHA3.D[J] = FCtxSHA3.D[J];
			// BLAKE2 contexts copy buffer, H and T contents, then buffer fill and hash length.
			// This lets the copy continue mid-message.
			if (FCtxBlake2S.Buffer != null)
				SBMove(FCtxBlake2S.Buffer, 0, result.FCtxBlake2S.Buffer, 0, FCtxBlake2S.BlockLen);
			var blake2SH = FCtxBlake2S.H;
			int blake2SHLength = blake2SH != null ? blake2SH.Length : 0;
			I = blake2SHLength - 1;
			for (J = 0; J <= I; J++)
				result.FCtxBlake2S.H[J] = FCtxBlake2S.H[J];
			var blake2ST = FCtxBlake2S.T;
			int blake2STLength = blake2ST != null ? blake2ST.Length : 0;
			I = blake2STLength - 1;
			for (J = 0; J <= I; J++)
				result.FCtxBlake2S.T[J] = FCtxBlake2S.T[J];
			result.FCtxBlake2S.BufSize = FCtxBlake2S.BufSize;
			result.FCtxBlake2S.HashLength = FCtxBlake2S.HashLength;
			if (FCtxBlake2B.Buffer != null)
				SBMove(FCtxBlake2B.Buffer, 0, result.FCtxBlake2B.Buffer, 0, FCtxBlake2B.BlockLen);
			var blake2BH = FCtxBlake2B.H;
			int blake2BHLength = blake2BH != null ? blake2BH.Length : 0;
			I = blake2BHLength - 1;
			for (J = 0; J <= I; J++)
				result.FCtxBlake2B.H[J] = FCtxBlake2B.H[J];
			var blake2BT = FCtxBlake2B.T;
			int blake2BTLength = blake2BT != null ? blake2BT.Length : 0;
			I = blake2BTLength - 1;
			for (J = 0; J <= I; J++)
				result.FCtxBlake2B.T[J] = FCtxBlake2B.T[J];
			result.FCtxBlake2B.BufSize = FCtxBlake2B.BufSize;
			result.FCtxBlake2B.HashLength = FCtxBlake2B.HashLength;
			InitializeWhirlpool(ref result.FCtxWhirlpool);
			if (FCtxWhirlpool.Buffer != null)
			{
				SBMove(FCtxWhirlpool.BitsHashed, 0, result.FCtxWhirlpool.BitsHashed,
				    0, FCtxWhirlpool.BitsHashed.Length);
				SBMove(FCtxWhirlpool.Buffer, 0, result.FCtxWhirlpool.Buffer, 0, FCtxWhirlpool.Buffer.Length);
				// Whirlpool state is 64-bit words; SBMove of a ulong array counts words.
				SBMove(FCtxWhirlpool.State, 0, result.FCtxWhirlpool.State, 0, FCtxWhirlpool.State.Length);
			}
			result.FCtxWhirlpool.BufferSize = FCtxWhirlpool.BufferSize;
			// The gathered Poly1305 bytes are appended to the copy's stream, which its own
			// initialization left empty.
			if (FPoly1305Data != null)
				FPoly1305Data.WriteTo(result.FPoly1305Data);
			if (FCtxUMAC != null)
			{
				if (result.FCtxUMAC != null)
				{
					Obj = result.FCtxUMAC;
					FreeAndNil(ref Obj);
					result.FCtxUMAC = (TElUMAC)Obj;
				}
				// The UMAC engine built by the constructor is freed and replaced by a clone of the
				// source engine, which carries its absorbed data.
				result.FCtxUMAC = FCtxUMAC.Clone();
			}
			if (FCtxGOST != null)
			{
				if (result.FCtxGOST != null)
				{
					Obj = result.FCtxGOST;
					FreeAndNil(ref Obj);
					result.FCtxGOST = (TElGOSTBase)Obj;
				}
				// A new engine of the same subclass as the source is created, and Clone then
				// copies the source engine's state into it.
				if (FCtxGOST is TElGOSTMD)
					result.FCtxGOST = new TElGOSTMD();
				else
					result.FCtxGOST = new TElGOST();
				result.FCtxGOST.Clone(FCtxGOST);
			}
			return result;
		}


        /// <summary>
        /// <para>Checks if the given algorithm is supported by this module.</para>
        /// </summary>
        /// <remarks>
        ///   <para>
        /// This static (shared) function checks if the given algorithm is supported by this module.
        /// The algorithm is given in form of internal SBB constant (for example, SB_ALGORITHM_DGST_SHA1).
        /// If the specified algorithm is supported, the function returns true; otherwise it returns false.
        ///   </para>
        /// </remarks>
        /// <param name="Algorithm">Algorithm to check if it is supported, in form
        /// of internal SBB constant.</param>
        /// <returns>True if the algorithm is supported; otherwise false.</returns>
        public static bool IsAlgorithmSupported(int Algorithm)
        {
			// True only when the reported size is positive. An algorithm whose size is zero gives
			// false.
			return GetDigestSizeBits(Algorithm) > 0;
        }
        
        /// <summary>
        /// <para>Checks if the given algorithm is supported by this module.</para>
        /// </summary>
        /// <remarks>
        ///   <para>
        /// This static (shared) function checks if the given algorithm is supported by this module.
        /// The algorithm is given in form of OID, encoded in binary form.
        /// If the specified algorithm is supported, the function returns true; otherwise it returns false.
        ///   </para>
        /// </remarks>
        /// <param name="OID">Algorithm to check if it is supported, in form
        /// of OID.</param>
        /// <returns>True if the algorithm is supported; otherwise false.</returns>
        public static bool IsAlgorithmSupported(byte[] OID)
        {
			// The OID is first mapped to an identifier, and the integer overload then decides.
			int Algorithm = GetHashAlgorithmByOID(OID);
			return IsAlgorithmSupported(Algorithm);
		}

        /// <summary>
        /// <para>Returns the output digest size for the given algorithm.</para>
        /// </summary>
        /// <remarks>
        ///   <para>
        /// This static (shared) function returns the output digest size (in bits) for
        /// the given algorithm. The algorithm is given in form of
        /// internal SBB constant (for example, SB_ALGORITHM_DGST_SHA1).
        ///   </para>
        /// </remarks>
        /// <param name="Algorithm">Algorithm to get the digest size for, in form
        /// of internal SBB constant.</param>
        /// <returns>The digest size for the given algorithm.</returns>
		public static int GetDigestSizeBits(int Algorithm)
		{
			// The call is qualified so it reaches the library function rather than this method,
			// which has the same signature. A negative result raises the unsupported-algorithm
			// error.
			int result = SBUtils.__Global.GetDigestSizeBits(Algorithm);
			if (result < 0)
				throw new EElHashFunctionUnsupportedError(SB_ERROR_HF_UNSUPPORTED_ALGORITHM,
					"Unsupported algorithm ({0})", Algorithm);
			return result;
		}

        /// <summary>
        /// <para>Returns the output digest size for the given algorithm.</para>
        /// </summary>
        /// <remarks>
        ///   <para>
        /// This static (shared) function returns the output digest size (in bits) for
        /// the given algorithm. The algorithm is given in form of
        /// OID, encoded in binary form.
        ///   </para>
        /// </remarks>
        /// <param name="OID">Algorithm to get the digest size for, in form
        /// of OID.</param>
        /// <returns>The digest size for the given algorithm.</returns>
		public static int GetDigestSizeBits(byte[] OID)
		{
			// An OID with no matching algorithm throws, and the message shows the OID in text
			// form.
			int Algorithm = GetHashAlgorithmByOID(OID);
			if (Algorithm != SB_ALGORITHM_UNKNOWN)
				return GetDigestSizeBits(Algorithm);
			throw new EElHashFunctionUnsupportedError(SB_ERROR_HF_UNSUPPORTED_ALGORITHM,
				"Unsupported algorithm ({0})", OIDToStr(OID));
		}
        /// <summary>
        /// <para>Returns the algorithm id.</para>
        /// </summary>
        public int Algorithm { get { return FAlgorithm; } }
        
        /// <summary>
        /// <para>Specifies the key used when in HMAC mode.</para>
        /// </summary>
        /// <remarks>
        ///   <para>When used in HMAC (MAC) mode, hash function implementation
        /// employs the key material which it takes from this property
        /// that should be set to an instance of the <see cref="TElCustomCryptoKey">
        /// TElCustomCryptoKey</see> class.</para>
        ///   <para>The property is meaningless if the hash function implementation is 
        /// used in "normal" mode, as opposed to HMAC mode.</para>
        /// </remarks>
        public TElCustomCryptoKey KeyMaterial { get { return FKeyMaterial; } set { FKeyMaterial = value; } }
    }

}
