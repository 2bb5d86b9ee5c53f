/*
 * Signs and verifies messages with Ed25519 (plain, context and prehash forms), Ed448 (plain and
 * prehash) and a Goldilocks scheme on the 448-bit curve, and derives or generates keys for each.
 * Each signer checks buffer lengths, hashes the private key to get a secret scalar and nonce
 * material, encodes R from the nonce times the base point into the front of the signature, hashes
 * R, the public key and the message into a challenge, and writes S behind R. Each verifier
 * recomputes the same challenge and rebuilds a point from S, the challenge and the public key to
 * compare against R. Curve and scalar arithmetic come from SBEdMath. The domain prefixes shared by
 * the context and prehash variants are static fields filled once in the static constructor.
 */
namespace SBEdDSA
{
	[global::System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// An Ed25519 private seed and an encoded public key are both 32 bytes; every Ed25519
		/// method below rejects other lengths.
		/// </summary>
		public const int SB_ED25519_RAW_KEY_LENGTH = 32;
		/// <summary>
		/// A signature is R (32 bytes) followed by S (32 bytes).
		/// </summary>
		public const int SB_ED25519_SIGNATURE_LENGTH = 64;
		/// <summary>
		/// Ed448 keys are 57 bytes, one more than the 56-byte field encoding, and signatures are
		/// two 57-byte halves, 2 × 57 = 114.
		/// </summary>
		public const int SB_ED448_RAW_KEY_LENGTH = 57;
		public const int SB_ED448_SIGNATURE_LENGTH = 114;
		public const int SB_GOLDILOCKS_RAW_KEY_LENGTH = 56;
		public const int SB_GOLDILOCKS_PUBLIC_KEY_LENGTH = 56;
		/// <summary>
		/// The Goldilocks private key packs three parts: the serialized secret scalar at 0..55, the
		/// public key encoding at 56..111 and the 32-byte seed at 112..143, so 56 + 56 + 32 = 144.
		/// </summary>
		public const int SB_GOLDILOCKS_PRIVATE_KEY_LENGTH = 144;
		/// <summary>
		/// A Goldilocks signature is the 56-byte encoded R at 0..55 followed by the 56-byte S at
		/// 56..111.
		/// </summary>
		public const int SB_GOLDILOCKS_SIGNATURE_LENGTH = 112;

		/// <summary>
		/// Domain prefix hashed ahead of the length byte and context in Ed25519ctx; it differs from
		/// the prehash prefix only in its final flag byte (0 here, 1 there), so the two variants
		/// never hash the same input.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_ED25519_CTX_SEED;

		internal static readonly SBConstants.TByteArrayConst SB_ED25519_PH_SEED;

		/// <summary>
		/// The Ed448 prefixes follow the same scheme: the same text with a trailing 0 byte for the
		/// plain form and a 1 byte for the prehash form, and the context length and context follow
		/// it.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_ED448_SEED;

		internal static readonly SBConstants.TByteArrayConst SB_ED448_PH_SEED;

		/// <summary>
		/// Goldilocks prefixes hashed before the seed: one when turning a seed into a secret
		/// scalar, the other when deriving a signing nonce.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_GOLDILOCKS_DERIVEPK_SEED;

		internal static readonly SBConstants.TByteArrayConst SB_GOLDILOCKS_SIGNONCE_SEED;

		internal const string SEDDSABadKeyParamLength = "Bad key parameter length";

		internal const string SEDDSABadPublicKeyParamLength = "Bad public key parameter length";

		internal const string SEDDSABadSecretKeyParamLength = "Bad secret key parameter length";

		internal const string SEDDSABadSignatureParamLength = "Bad signature parameter length";

		internal const string SEDDSABadMessageHashLength = "Bad message hash length";

		internal const string SEDDSABadContextParamLength = "Bad context parameter length";

		internal const string SEDDSAInvalidSecretKey = "Invalid secret key";

		/// <summary>
		/// Signs Msg[StartIndex..StartIndex+Count) and writes 64 bytes into Signature; a longer
		/// Signature buffer is accepted and only its first 64 bytes are written. Throws
		/// EElBasicCryptoError on wrong key lengths. The hash object is freed in the finally block
		/// on every path.
		/// </summary>
		public static void Ed25519_Sign(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			SBEdMath.TSBGroupElement25519_P3 point = (SBEdMath.TSBGroupElement25519_P3)default(SBEdMath.TSBGroupElement25519_P3);
			if (((PrivateKey == null) ? 0 : PrivateKey.Length) != 32 || ((PublicKey == null) ? 0 : PublicKey.Length) != 32)
			{
				throw new SBUtils.EElBasicCryptoError("Bad key parameter length");
			}
			if (((Signature != null) ? Signature.Length : 0) < 64)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				// Hashes the 32-byte seed; the first half of the digest becomes the secret scalar
				// and the second half (bytes 32..63) feeds the nonce hash below.
				hash.Update(PrivateKey);
				byte[] expandedKey = hash.Finish();
				// Clamping: clears the low three bits so the scalar is a multiple of 8, and in the
				// top byte clears bit 7 and sets bit 6. Example: a top byte of 0xFF becomes (0xFF
				// & 0x3F) | 0x40 = 0x7F, and a first byte of 0x07 becomes 0x00.
				expandedKey[0] = (byte)(expandedKey[0] & 0xF8);
				expandedKey[31] = (byte)((expandedKey[31] & 0x3F) | 0x40);
				// Reset is needed between each hash pass because the same hash object is reused
				// for the nonce and the challenge.
				hash.Reset();
				hash.Update(expandedKey, 32, 32);
				hash.Update(Msg, StartIndex, Count);
				// The nonce depends only on the secret second half of the expanded key and the
				// message, so signing the same message twice gives the same signature.
				byte[] nonce = hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(nonce);
				// R = nonce × B is encoded straight into Signature[0..31]; this has to happen
				// before the challenge hash, which reads those bytes back.
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref point, nonce);
				SBEdMath.__Global.GE25519_P3_ToBytes(Signature, point);
				hash.Reset();
				hash.Update(Signature, 0, 32);
				hash.Update(PublicKey, 0, 32);
				hash.Update(Msg, StartIndex, Count);
				// Challenge = hash(R ‖ public key ‖ message), reduced in place modulo the group
				// order.
				byte[] challenge = hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(challenge);
				// Writes S into Signature[32..63] from the challenge, the clamped scalar in the
				// first 32 bytes of expandedKey and the nonce, completing the 64-byte signature.
				SBEdMath.__Global.SC25519_MulAdd(Signature, 32, challenge, expandedKey, nonce);
			}
			finally
			{
				// FreeAndNil takes an object by ref, so the hash goes through an object-typed
				// local and back; afterwards hash holds whatever FreeAndNil left there.
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (SBHashFunction.TElHashFunction)hashObject;
			}
		}

		/// <summary>
		/// Ed25519 with a context string: same flow as Ed25519_Sign, but both hashes are prefixed
		/// with the context prefix, a one-byte context length and the context itself. The context
		/// must be 1 to 255 bytes; null counts as length 0 and is rejected.
		/// </summary>
		public static void Ed25519ctx_Sign(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			SBEdMath.TSBGroupElement25519_P3 point = (SBEdMath.TSBGroupElement25519_P3)default(SBEdMath.TSBGroupElement25519_P3);
			if (((PrivateKey == null) ? 0 : PrivateKey.Length) != 32 || ((PublicKey == null) ? 0 : PublicKey.Length) != 32)
			{
				throw new SBUtils.EElBasicCryptoError("Bad key parameter length");
			}
			// The length is sent as a single byte, so 255 is the largest value it can encode; a
			// 256-byte context would wrap to (byte)256 = 0.
			if (((Context == null) ? 0 : Context.Length) == 0 || ((Context == null) ? 0 : Context.Length) > 255)
			{
				throw new SBUtils.EElBasicCryptoError("Bad context parameter length");
			}
			if (((Signature != null) ? Signature.Length : 0) < 64)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				hash.Update(PrivateKey);
				byte[] expandedKey = hash.Finish();
				expandedKey[0] = (byte)(expandedKey[0] & 0xF8);
				expandedKey[31] = (byte)((expandedKey[31] & 0x3F) | 0x40);
				hash.Reset();
				hash.Update((byte[])SB_ED25519_CTX_SEED);
				// Built once and reused for both the nonce and the challenge hash, so both carry
				// the same domain prefix.
				byte[] contextLength = SBUtils.__Global.GetByteArrayFromByte((byte)((Context != null) ? Context.Length : 0));
				hash.Update(contextLength);
				hash.Update(Context);
				hash.Update(expandedKey, 32, 32);
				hash.Update(Msg, StartIndex, Count);
				byte[] nonce = hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(nonce);
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref point, nonce);
				SBEdMath.__Global.GE25519_P3_ToBytes(Signature, point);
				hash.Reset();
				hash.Update((byte[])SB_ED25519_CTX_SEED);
				hash.Update(contextLength);
				hash.Update(Context);
				hash.Update(Signature, 0, 32);
				hash.Update(PublicKey, 0, 32);
				hash.Update(Msg, StartIndex, Count);
				byte[] challenge = hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(challenge);
				SBEdMath.__Global.SC25519_MulAdd(Signature, 32, challenge, expandedKey, nonce);
			}
			finally
			{
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (SBHashFunction.TElHashFunction)hashObject;
			}
		}

		/// <summary>
		/// Prehash Ed25519: the message is reduced to a 64-byte digest first, and that digest takes
		/// the message's place in both hashes. When MsgIsHash is true, Msg[StartIndex..] must
		/// already hold exactly 64 bytes of digest. Unlike the ctx form, an empty or null context
		/// is allowed here; only lengths above 255 are rejected.
		/// </summary>
		public static void Ed25519ph_Sign(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			SBEdMath.TSBGroupElement25519_P3 point = (SBEdMath.TSBGroupElement25519_P3)default(SBEdMath.TSBGroupElement25519_P3);
			byte[] msgHash = null;
			if (((PrivateKey == null) ? 0 : PrivateKey.Length) != 32 || ((PublicKey == null) ? 0 : PublicKey.Length) != 32)
			{
				throw new SBUtils.EElBasicCryptoError("Bad key parameter length");
			}
			if (((Context != null) ? Context.Length : 0) > 255)
			{
				throw new SBUtils.EElBasicCryptoError("Bad context parameter length");
			}
			if (((Signature != null) ? Signature.Length : 0) < 64)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				if (MsgIsHash)
				{
					// A caller-supplied digest is accepted only at exactly 64 bytes; any other
					// Count throws before anything is written to Signature.
					if (Count != 64)
					{
						throw new SBUtils.EElBasicCryptoError("Bad message hash length");
					}
					SBUtils.__Global.SetLength(ref msgHash, Count);
					SBUtils.__Global.SBMove(Msg, StartIndex, msgHash, 0, Count);
				}
				else
				{
					// Hashes the raw message with the same hash object; the Reset afterwards
					// clears it for the private-key hash that follows.
					hash.Update(Msg, StartIndex, Count);
					msgHash = hash.Finish();
					hash.Reset();
				}
				hash.Update(PrivateKey);
				byte[] expandedKey = hash.Finish();
				expandedKey[0] = (byte)(expandedKey[0] & 0xF8);
				expandedKey[31] = (byte)((expandedKey[31] & 0x3F) | 0x40);
				hash.Reset();
				// Uses the prehash prefix (trailing byte 1) rather than the ctx one, so a prehash
				// signature cannot pass as a ctx signature over the same bytes.
				hash.Update((byte[])SB_ED25519_PH_SEED);
				byte[] contextLength = SBUtils.__Global.GetByteArrayFromByte((byte)((Context != null) ? Context.Length : 0));
				hash.Update(contextLength);
				hash.Update(Context);
				hash.Update(expandedKey, 32, 32);
				hash.Update(msgHash);
				byte[] nonce = hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(nonce);
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref point, nonce);
				SBEdMath.__Global.GE25519_P3_ToBytes(Signature, point);
				hash.Reset();
				hash.Update((byte[])SB_ED25519_PH_SEED);
				hash.Update(contextLength);
				hash.Update(Context);
				hash.Update(Signature, 0, 32);
				hash.Update(PublicKey, 0, 32);
				hash.Update(msgHash);
				byte[] challenge = hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(challenge);
				SBEdMath.__Global.SC25519_MulAdd(Signature, 32, challenge, expandedKey, nonce);
			}
			finally
			{
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (SBHashFunction.TElHashFunction)hashObject;
			}
		}

		/// <summary>
		/// Returns true only when Signature is a valid Ed25519 signature over
		/// Msg[StartIndex..StartIndex+Count) for PublicKey. Wrong key or signature lengths throw,
		/// while a malformed S or an undecodable public key returns false. Signature must be
		/// exactly 64 bytes here, whereas signing accepts longer buffers.
		/// </summary>
		public static bool Ed25519_Verify(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, byte[] Signature)
		{
			SBEdMath.TSBGroupElement25519_P3 publicPoint = (SBEdMath.TSBGroupElement25519_P3)default(SBEdMath.TSBGroupElement25519_P3);
			SBEdMath.TSBGroupElement25519_P2 checkPoint = (SBEdMath.TSBGroupElement25519_P2)default(SBEdMath.TSBGroupElement25519_P2);
			byte[] scalarS = null;
			byte[] encodedCheck = null;
			if (((PublicKey != null) ? PublicKey.Length : 0) != 32)
			{
				throw new SBUtils.EElBasicCryptoError("Bad public key parameter length");
			}
			if (((Signature != null) ? Signature.Length : 0) != 64)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			bool result;
			try
			{
				// Requires the top three bits of S's last byte to be zero, bounding S below 2^253.
				// For example, 0x1F passes and 0x20 fails. The public key must also decode to a
				// curve point, or the method returns false before any hashing.
				if ((Signature[63] & 0xE0) != 0 || !SBEdMath.__Global.GE25519_FromBytes_Negative_Vartime(ref publicPoint, PublicKey))
				{
					result = false;
					return result;
				}
				// S is copied out of Signature[32..63] into its own 32-byte buffer for the double
				// scalar multiplication.
				SBUtils.__Global.SetLength(ref scalarS, 32);
				SBUtils.__Global.SBMove(Signature, 32, scalarS, 0, 32);
				// Rebuilds the same challenge the signer used: hash(R ‖ public key ‖ message),
				// then reduced.
				hash.Update(Signature, 0, 32);
				hash.Update(PublicKey, 0, 32);
				hash.Update(Msg, StartIndex, Count);
				byte[] challenge = hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(challenge);
				// Combines the challenge, the decoded public point and S into one point with a
				// variable-time routine; only public inputs are involved in verification.
				SBEdMath.__Global.GE25519_Double_ScalarMult_Vartime(ref checkPoint, challenge, publicPoint, scalarS);
				SBUtils.__Global.SetLength(ref encodedCheck, 32);
				SBEdMath.__Global.GE25519_ToBytes(encodedCheck, checkPoint);
				// The signature is accepted when the encoding of that point equals the R stored in
				// Signature[0..31].
				result = SBUtils.__Global.CompareMem(encodedCheck, 0, Signature, 0, 32);
			}
			finally
			{
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (SBHashFunction.TElHashFunction)hashObject;
			}
			return result;
		}

		/// <summary>
		/// Verifies signatures made by Ed25519ctx_Sign. The context must match the signer's exactly
		/// and be 1 to 255 bytes. Length errors throw; a bad S bound or undecodable key returns
		/// false.
		/// </summary>
		public static bool Ed25519ctx_Verify(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, byte[] Signature)
		{
			SBEdMath.TSBGroupElement25519_P3 publicPoint = (SBEdMath.TSBGroupElement25519_P3)default(SBEdMath.TSBGroupElement25519_P3);
			SBEdMath.TSBGroupElement25519_P2 checkPoint = (SBEdMath.TSBGroupElement25519_P2)default(SBEdMath.TSBGroupElement25519_P2);
			byte[] scalarS = null;
			byte[] encodedCheck = null;
			if (((PublicKey != null) ? PublicKey.Length : 0) != 32)
			{
				throw new SBUtils.EElBasicCryptoError("Bad public key parameter length");
			}
			if (((Signature != null) ? Signature.Length : 0) != 64)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			if (((Context == null) ? 0 : Context.Length) == 0 || ((Context == null) ? 0 : Context.Length) > 255)
			{
				throw new SBUtils.EElBasicCryptoError("Bad context parameter length");
			}
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			bool result;
			try
			{
				if ((Signature[63] & 0xE0) != 0 || !SBEdMath.__Global.GE25519_FromBytes_Negative_Vartime(ref publicPoint, PublicKey))
				{
					result = false;
					return result;
				}
				SBUtils.__Global.SetLength(ref scalarS, 32);
				SBUtils.__Global.SBMove(Signature, 32, scalarS, 0, 32);
				// The prefix, length byte and context come before R, the public key and the
				// message in the same order as in the signer's challenge hash. Any difference in
				// order produces a different challenge, and verification then fails.
				hash.Update((byte[])SB_ED25519_CTX_SEED);
				hash.Update(SBUtils.__Global.GetByteArrayFromByte((byte)((Context != null) ? Context.Length : 0)));
				hash.Update(Context);
				hash.Update(Signature, 0, 32);
				hash.Update(PublicKey, 0, 32);
				hash.Update(Msg, StartIndex, Count);
				byte[] challenge = hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(challenge);
				SBEdMath.__Global.GE25519_Double_ScalarMult_Vartime(ref checkPoint, challenge, publicPoint, scalarS);
				SBUtils.__Global.SetLength(ref encodedCheck, 32);
				SBEdMath.__Global.GE25519_ToBytes(encodedCheck, checkPoint);
				result = SBUtils.__Global.CompareMem(encodedCheck, 0, Signature, 0, 32);
			}
			finally
			{
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (SBHashFunction.TElHashFunction)hashObject;
			}
			return result;
		}

		/// <summary>
		/// Verifies signatures made by Ed25519ph_Sign; result starts false and stays false when S
		/// fails the bound check or the public key does not decode. Only in the accepted branch
		/// does a MsgIsHash input with Count other than 64 throw, so a malformed signature returns
		/// false before the digest length is ever checked.
		/// </summary>
		public static bool Ed25519ph_Verify(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey, byte[] Signature)
		{
			SBEdMath.TSBGroupElement25519_P3 publicPoint = (SBEdMath.TSBGroupElement25519_P3)default(SBEdMath.TSBGroupElement25519_P3);
			SBEdMath.TSBGroupElement25519_P2 checkPoint = (SBEdMath.TSBGroupElement25519_P2)default(SBEdMath.TSBGroupElement25519_P2);
			byte[] scalarS = null;
			byte[] encodedCheck = null;
			byte[] msgHash = null;
			bool result = false;
			if (((PublicKey != null) ? PublicKey.Length : 0) != 32)
			{
				throw new SBUtils.EElBasicCryptoError("Bad public key parameter length");
			}
			if (((Signature != null) ? Signature.Length : 0) != 64)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			if (((Context != null) ? Context.Length : 0) > 255)
			{
				throw new SBUtils.EElBasicCryptoError("Bad context parameter length");
			}
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				// The whole verification is nested inside this condition rather than returning
				// early, which is why result is initialized to false above.
				if ((Signature[63] & 0xE0) == 0 && SBEdMath.__Global.GE25519_FromBytes_Negative_Vartime(ref publicPoint, PublicKey))
				{
					if (MsgIsHash)
					{
						if (Count != 64)
						{
							throw new SBUtils.EElBasicCryptoError("Bad message hash length");
						}
						SBUtils.__Global.SetLength(ref msgHash, Count);
						SBUtils.__Global.SBMove(Msg, StartIndex, msgHash, 0, Count);
					}
					else
					{
						hash.Update(Msg, StartIndex, Count);
						msgHash = hash.Finish();
						// Reset is required because the same hash object is reused right after for
						// the challenge.
						hash.Reset();
					}
					SBUtils.__Global.SetLength(ref scalarS, 32);
					SBUtils.__Global.SBMove(Signature, 32, scalarS, 0, 32);
					hash.Update((byte[])SB_ED25519_PH_SEED);
					hash.Update(SBUtils.__Global.GetByteArrayFromByte((byte)((Context != null) ? Context.Length : 0)));
					hash.Update(Context);
					hash.Update(Signature, 0, 32);
					hash.Update(PublicKey, 0, 32);
					hash.Update(msgHash);
					byte[] challenge = hash.Finish();
					SBEdMath.__Global.SC25519_Reduce(challenge);
					SBEdMath.__Global.GE25519_Double_ScalarMult_Vartime(ref checkPoint, challenge, publicPoint, scalarS);
					SBUtils.__Global.SetLength(ref encodedCheck, 32);
					SBEdMath.__Global.GE25519_ToBytes(encodedCheck, checkPoint);
					result = SBUtils.__Global.CompareMem(encodedCheck, 0, Signature, 0, 32);
				}
			}
			finally
			{
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (SBHashFunction.TElHashFunction)hashObject;
			}
			return result;
		}

		/// <summary>
		/// Fills the 32-byte PublicKey with the encoding of the clamped secret scalar times the
		/// base point; the 32-byte seed in PrivateKey is only read. This gives the same public key
		/// that the signers hash into their challenge.
		/// </summary>
		public static void Ed25519_DerivePublicFromPrivateKey(byte[] PrivateKey, byte[] PublicKey)
		{
			SBEdMath.TSBGroupElement25519_P3 point = (SBEdMath.TSBGroupElement25519_P3)default(SBEdMath.TSBGroupElement25519_P3);
			if (((PrivateKey == null) ? 0 : PrivateKey.Length) != 32 || ((PublicKey == null) ? 0 : PublicKey.Length) != 32)
			{
				throw new SBUtils.EElBasicCryptoError("Bad key parameter length");
			}
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				hash.Update(PrivateKey);
				byte[] expandedKey = hash.Finish();
				// Same clamping as in signing, so the derived public key matches the scalar the
				// signers use.
				expandedKey[0] = (byte)(expandedKey[0] & 0xF8);
				expandedKey[31] = (byte)((expandedKey[31] & 0x3F) | 0x40);
				// Passes the full expanded digest; only its clamped first half is the secret
				// scalar, the second half is nonce material.
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref point, expandedKey);
				SBEdMath.__Global.GE25519_P3_ToBytes(PublicKey, point);
			}
			finally
			{
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (SBHashFunction.TElHashFunction)hashObject;
			}
		}

		/// <summary>
		/// Overwrites PrivateKey with 32 random bytes from SBRndGenerate, then derives the matching
		/// PublicKey; both buffers must already be exactly 32 bytes.
		/// </summary>
		public static void Ed25519_GenerateKeys(byte[] PublicKey, byte[] PrivateKey)
		{
			if (((PrivateKey == null) ? 0 : PrivateKey.Length) != 32 || ((PublicKey == null) ? 0 : PublicKey.Length) != 32)
			{
				throw new SBUtils.EElBasicCryptoError("Bad key parameter length");
			}
			SBRandom.__Global.SBRndGenerate(PrivateKey, 0, 32);
			Ed25519_DerivePublicFromPrivateKey(PrivateKey, PublicKey);
		}

		/// <summary>
		/// Ed448 signing: the SHA-3 context is finalized to 114-byte outputs, and the context
		/// string is always hashed with its prefix, so an empty or null context still goes through
		/// the prefix path with length 0. PublicKey and PrivateKey must be 57 bytes, and Signature
		/// must be exactly 114. No hash object is allocated; the SHA-3 state is a local value
		/// reinitialized before each pass.
		/// </summary>
		public static void Ed448_Sign(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			SBSHA3.TSHA3Context shake = (SBSHA3.TSHA3Context)default(SBSHA3.TSHA3Context);
			uint[] secretScalar = null;
			uint[] challengeScalar = null;
			uint[] nonceScalar = null;
			SBEdMath.TSBGroupElement448_Extensible point = (SBEdMath.TSBGroupElement448_Extensible)default(SBEdMath.TSBGroupElement448_Extensible);
			byte[] encodedS = null;
			if (((PrivateKey == null) ? 0 : PrivateKey.Length) != 57 || ((PublicKey == null) ? 0 : PublicKey.Length) != 57)
			{
				throw new SBUtils.EElBasicCryptoError("Bad key parameter length");
			}
			if (((Context != null) ? Context.Length : 0) > 255)
			{
				throw new SBUtils.EElBasicCryptoError("Bad context parameter length");
			}
			if (((Signature == null) ? 0 : Signature.Length) != 114)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			SBSHA3.__Global.InitializeSHA3(ref shake, 32);
			SBSHA3.__Global.HashSHA3(ref shake, PrivateKey, 0, 57u);
			// Expands the 57-byte seed to 114 bytes. Bytes 0..56 carry the secret scalar and bytes
			// 57..113 are the nonce prefix hashed below.
			byte[] expandedKey = SBSHA3.__Global.FinalizeSHAKE(ref shake, 114);
			// Clamping for the 448-bit scalar clears the two low bits (a multiple of 4) and sets
			// bit 7 of byte 55. Example: 0x03 becomes 0x00 and 0x00 at byte 55 becomes 0x80.
			expandedKey[0] = (byte)(expandedKey[0] & 0xFC);
			expandedKey[55] = (byte)(expandedKey[55] | 0x80);
			// Scalars are held as 14 32-bit words, 14 × 32 = 448 bits.
			SBUtils.__Global.SetLength(ref secretScalar, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref secretScalar, expandedKey);
			SBSHA3.__Global.InitializeSHA3(ref shake, 32);
			SBSHA3.__Global.HashSHA3(ref shake, (byte[])SB_ED448_SEED, 0, (uint)SB_ED448_SEED.Length());
			byte[] contextLength = SBUtils.__Global.GetByteArrayFromByte((byte)((Context != null) ? Context.Length : 0));
			SBSHA3.__Global.HashSHA3(ref shake, contextLength, 0, (uint)((contextLength != null) ? ((uint)contextLength.Length) : 0u));
			SBSHA3.__Global.HashSHA3(ref shake, Context, 0, (uint)((Context != null) ? ((uint)Context.Length) : 0u));
			// Only the upper half of the expanded key (57 bytes from offset 57) enters the nonce
			// hash, keeping the nonce tied to the key and the message.
			SBSHA3.__Global.HashSHA3(ref shake, expandedKey, 57, 57u);
			SBSHA3.__Global.HashSHA3(ref shake, Msg, StartIndex, (uint)Count);
			byte[] nonceHash = SBSHA3.__Global.FinalizeSHAKE(ref shake, 114);
			SBUtils.__Global.SetLength(ref nonceScalar, 14);
			// The 114-byte digest is reduced modulo the group order into the 14-word nonce scalar.
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref nonceScalar, nonceHash, (nonceHash != null) ? nonceHash.Length : 0);
			SBEdMath.__Global.GE448_ScalarMultFixedBase(ref point, nonceScalar, SBEdMath.TElFixedBaseTable448.GetInstance());
			// Writes the encoded R into the first 57 bytes of Signature, which the challenge hash
			// reads back below.
			SBEdMath.__Global.GE448_Extensible_ToBytes(Signature, point);
			SBSHA3.__Global.InitializeSHA3(ref shake, 32);
			SBSHA3.__Global.HashSHA3(ref shake, (byte[])SB_ED448_SEED, 0, (uint)SB_ED448_SEED.Length());
			SBSHA3.__Global.HashSHA3(ref shake, contextLength, 0, (uint)((contextLength != null) ? ((uint)contextLength.Length) : 0u));
			SBSHA3.__Global.HashSHA3(ref shake, Context, 0, (uint)((Context != null) ? ((uint)Context.Length) : 0u));
			// Challenge input order is prefix, length byte, context, R, public key, then message,
			// which the verifier must repeat exactly.
			SBSHA3.__Global.HashSHA3(ref shake, Signature, 0, 57u);
			SBSHA3.__Global.HashSHA3(ref shake, PublicKey, 0, 57u);
			SBSHA3.__Global.HashSHA3(ref shake, Msg, StartIndex, (uint)Count);
			byte[] challengeHash = SBSHA3.__Global.FinalizeSHAKE(ref shake, 114);
			SBUtils.__Global.SetLength(ref challengeScalar, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref challengeScalar, challengeHash, (challengeHash != null) ? challengeHash.Length : 0);
			// Combines the nonce, the challenge and the secret scalar into S in nonceScalar,
			// overwriting the nonce.
			SBEdMath.__Global.SC448_BarrettMulOrMac(ref nonceScalar, 14, challengeScalar, 14, secretScalar, 14, uint.MaxValue);
			SBUtils.__Global.SetLength(ref encodedS, 56);
			// S is serialized to 56 bytes and copied to Signature[57..112]; the last byte of the
			// 57-byte S slot is set to zero explicitly.
			SBEdMath.__Global.SC448_BarrettSerialize(ref encodedS, nonceScalar, 56);
			SBUtils.__Global.SBMove(encodedS, 0, Signature, 57, 56);
			Signature[113] = 0;
		}

		/// <summary>
		/// Prehash Ed448: the message is first reduced to a 64-byte digest (or taken as-is when
		/// MsgIsHash is true, which then requires Count = 64), and that digest replaces the message
		/// in both the nonce and the challenge hash. Everything else follows Ed448_Sign but uses
		/// the prehash prefix.
		/// </summary>
		public static void Ed448ph_Sign(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			SBSHA3.TSHA3Context shake = (SBSHA3.TSHA3Context)default(SBSHA3.TSHA3Context);
			uint[] secretScalar = null;
			uint[] challengeScalar = null;
			uint[] nonceScalar = null;
			SBEdMath.TSBGroupElement448_Extensible point = (SBEdMath.TSBGroupElement448_Extensible)default(SBEdMath.TSBGroupElement448_Extensible);
			byte[] encodedS = null;
			byte[] msgHash = null;
			if (((PrivateKey == null) ? 0 : PrivateKey.Length) != 57 || ((PublicKey == null) ? 0 : PublicKey.Length) != 57)
			{
				throw new SBUtils.EElBasicCryptoError("Bad key parameter length");
			}
			if (((Context != null) ? Context.Length : 0) > 255)
			{
				throw new SBUtils.EElBasicCryptoError("Bad context parameter length");
			}
			if (((Signature == null) ? 0 : Signature.Length) != 114)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			if (MsgIsHash)
			{
				if (Count != 64)
				{
					throw new SBUtils.EElBasicCryptoError("Bad message hash length");
				}
				SBUtils.__Global.SetLength(ref msgHash, Count);
				SBUtils.__Global.SBMove(Msg, StartIndex, msgHash, 0, Count);
			}
			else
			{
				// The digest comes from the same SHA-3 setup as the other passes, finalized to 64
				// bytes instead of 114.
				SBSHA3.__Global.InitializeSHA3(ref shake, 32);
				SBSHA3.__Global.HashSHA3(ref shake, Msg, StartIndex, (uint)Count);
				msgHash = SBSHA3.__Global.FinalizeSHAKE(ref shake, 64);
			}
			SBSHA3.__Global.InitializeSHA3(ref shake, 32);
			SBSHA3.__Global.HashSHA3(ref shake, PrivateKey, 0, 57u);
			byte[] expandedKey = SBSHA3.__Global.FinalizeSHAKE(ref shake, 114);
			expandedKey[0] = (byte)(expandedKey[0] & 0xFC);
			expandedKey[55] = (byte)(expandedKey[55] | 0x80);
			SBUtils.__Global.SetLength(ref secretScalar, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref secretScalar, expandedKey);
			SBSHA3.__Global.InitializeSHA3(ref shake, 32);
			// The prehash prefix ends in byte 1 rather than 0, separating these signatures from
			// plain Ed448 ones over the same input.
			SBSHA3.__Global.HashSHA3(ref shake, (byte[])SB_ED448_PH_SEED, 0, (uint)SB_ED448_PH_SEED.Length());
			byte[] contextLength = SBUtils.__Global.GetByteArrayFromByte((byte)((Context != null) ? Context.Length : 0));
			SBSHA3.__Global.HashSHA3(ref shake, contextLength, 0, (uint)((contextLength != null) ? ((uint)contextLength.Length) : 0u));
			SBSHA3.__Global.HashSHA3(ref shake, Context, 0, (uint)((Context != null) ? ((uint)Context.Length) : 0u));
			SBSHA3.__Global.HashSHA3(ref shake, expandedKey, 57, 57u);
			SBSHA3.__Global.HashSHA3(ref shake, msgHash, 0, (uint)((msgHash != null) ? ((uint)msgHash.Length) : 0u));
			byte[] nonceHash = SBSHA3.__Global.FinalizeSHAKE(ref shake, 114);
			SBUtils.__Global.SetLength(ref nonceScalar, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref nonceScalar, nonceHash, (nonceHash != null) ? nonceHash.Length : 0);
			SBEdMath.__Global.GE448_ScalarMultFixedBase(ref point, nonceScalar, SBEdMath.TElFixedBaseTable448.GetInstance());
			SBEdMath.__Global.GE448_Extensible_ToBytes(Signature, point);
			SBSHA3.__Global.InitializeSHA3(ref shake, 32);
			SBSHA3.__Global.HashSHA3(ref shake, (byte[])SB_ED448_PH_SEED, 0, (uint)SB_ED448_PH_SEED.Length());
			SBSHA3.__Global.HashSHA3(ref shake, contextLength, 0, (uint)((contextLength != null) ? ((uint)contextLength.Length) : 0u));
			SBSHA3.__Global.HashSHA3(ref shake, Context, 0, (uint)((Context != null) ? ((uint)Context.Length) : 0u));
			SBSHA3.__Global.HashSHA3(ref shake, Signature, 0, 57u);
			SBSHA3.__Global.HashSHA3(ref shake, PublicKey, 0, 57u);
			SBSHA3.__Global.HashSHA3(ref shake, msgHash, 0, (uint)((msgHash != null) ? ((uint)msgHash.Length) : 0u));
			byte[] challengeHash = SBSHA3.__Global.FinalizeSHAKE(ref shake, 114);
			SBUtils.__Global.SetLength(ref challengeScalar, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref challengeScalar, challengeHash, (challengeHash != null) ? challengeHash.Length : 0);
			SBEdMath.__Global.SC448_BarrettMulOrMac(ref nonceScalar, 14, challengeScalar, 14, secretScalar, 14, uint.MaxValue);
			SBUtils.__Global.SetLength(ref encodedS, 56);
			SBEdMath.__Global.SC448_BarrettSerialize(ref encodedS, nonceScalar, 56);
			SBUtils.__Global.SBMove(encodedS, 0, Signature, 57, 56);
			Signature[113] = 0;
		}

		/// <summary>
		/// Returns true when Signature is a valid Ed448 signature over the message and context for
		/// PublicKey. Length errors throw; any decoding failure returns false. Comparison is done
		/// on the twisted curve: both [S]B and R + [k]A are carried there and then compared.
		/// </summary>
		public static bool Ed448_Verify(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, byte[] Signature)
		{
			SBSHA3.TSHA3Context shake = (SBSHA3.TSHA3Context)default(SBSHA3.TSHA3Context);
			SBEdMath.TSBGroupElement448_TwistedExtensible publicTwisted = (SBEdMath.TSBGroupElement448_TwistedExtensible)default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			SBEdMath.TSBGroupElement448_TwistedExtensible rTwisted = (SBEdMath.TSBGroupElement448_TwistedExtensible)default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			SBEdMath.TSBGroupElement448_TwistedExtensible sBase = (SBEdMath.TSBGroupElement448_TwistedExtensible)default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			SBEdMath.TSBGroupElement448_TwistedProjectiveNiels rNiels = (SBEdMath.TSBGroupElement448_TwistedProjectiveNiels)default(SBEdMath.TSBGroupElement448_TwistedProjectiveNiels);
			SBEdMath.TSBGroupElement448_Extensible publicPoint = (SBEdMath.TSBGroupElement448_Extensible)default(SBEdMath.TSBGroupElement448_Extensible);
			SBEdMath.TSBGroupElement448_Extensible rPoint = (SBEdMath.TSBGroupElement448_Extensible)default(SBEdMath.TSBGroupElement448_Extensible);
			uint[] rScalar = null;
			uint[] challengeScalar = null;
			uint[] scalarS = null;
			byte[] encodedS = null;
			if (((PublicKey != null) ? PublicKey.Length : 0) != 57)
			{
				throw new SBUtils.EElBasicCryptoError("Bad public key parameter length");
			}
			if (((Signature != null) ? Signature.Length : 0) != 114)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			if (((Context != null) ? Context.Length : 0) > 255)
			{
				throw new SBUtils.EElBasicCryptoError("Bad context parameter length");
			}
			// Three gates before any hashing: the final signature byte must be zero (the signer
			// always writes 0 there), the public key must decode, and R must decode from the start
			// of Signature.
			if (Signature[113] == 0 && SBEdMath.__Global.GE448_Extensible_FromBytes(ref publicPoint, PublicKey) && SBEdMath.__Global.GE448_Extensible_FromBytes(ref rPoint, Signature))
			{
				SBUtils.__Global.SetLength(ref encodedS, 57);
				SBUtils.__Global.SBMove(Signature, 57, encodedS, 0, 57);
				SBUtils.__Global.SetLength(ref scalarS, 14);
				// The 57-byte S from Signature[57..113] must deserialize with a nonzero result;
				// otherwise the method falls through to return false.
				if (SBEdMath.__Global.SC448_BarrettDeserialize(ref scalarS, encodedS) != 0)
				{
					SBSHA3.__Global.InitializeSHA3(ref shake, 32);
					SBSHA3.__Global.HashSHA3(ref shake, (byte[])SB_ED448_SEED, 0, (uint)SB_ED448_SEED.Length());
					byte[] contextLength = SBUtils.__Global.GetByteArrayFromByte((byte)((Context != null) ? Context.Length : 0));
					SBSHA3.__Global.HashSHA3(ref shake, contextLength, 0, (uint)((contextLength != null) ? ((uint)contextLength.Length) : 0u));
					SBSHA3.__Global.HashSHA3(ref shake, Context, 0, (uint)((Context != null) ? ((uint)Context.Length) : 0u));
					SBSHA3.__Global.HashSHA3(ref shake, Signature, 0, 57u);
					SBSHA3.__Global.HashSHA3(ref shake, PublicKey, 0, 57u);
					SBSHA3.__Global.HashSHA3(ref shake, Msg, StartIndex, (uint)Count);
					byte[] challengeHash = SBSHA3.__Global.FinalizeSHAKE(ref shake, 114);
					SBUtils.__Global.SetLength(ref challengeScalar, 14);
					SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref challengeScalar, challengeHash, (challengeHash != null) ? challengeHash.Length : 0);
					SBUtils.__Global.SetLength(ref rScalar, 14);
					SBEdMath.__Global.SC448_BarrettDeserialize(ref rScalar, Signature);
					// Left side: S times the base point, computed on the twisted curve over the
					// full 448-bit scalar.
					SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref sBase, scalarS, 448, SBEdMath.TElFixedBaseTable448.GetInstance());
					// Right side: the public point is moved to the twisted form, multiplied by the
					// challenge, and R (also twisted and converted to the Niels form the add
					// routine takes) is added to it.
					SBEdMath.__Global.GE448_TwistEven(ref publicTwisted, publicPoint);
					SBEdMath.__Global.GE448_ScalarMultTwisted(ref publicTwisted, challengeScalar);
					SBEdMath.__Global.GE448_TwistEven(ref rTwisted, rPoint);
					SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref rNiels, rTwisted);
					SBEdMath.__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref publicTwisted, rNiels);
					// Both sides get one doubling each, so the result rests on equality of the
					// doubled points.
					SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref sBase);
					SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref publicTwisted);
					return SBEdMath.__Global.GE448_EqualTwistedExtensible(publicTwisted, sBase);
				}
			}
			return false;
		}

		/// <summary>
		/// Verifies Ed448ph_Sign signatures. The message digest (or the caller's 64-byte digest
		/// when MsgIsHash is true) is formed only after R, the key and S have been accepted. A
		/// wrong digest length therefore throws only for signatures that already passed those
		/// checks.
		/// </summary>
		public static bool Ed448ph_Verify(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey, byte[] Signature)
		{
			SBSHA3.TSHA3Context shake = (SBSHA3.TSHA3Context)default(SBSHA3.TSHA3Context);
			SBEdMath.TSBGroupElement448_TwistedExtensible publicTwisted = (SBEdMath.TSBGroupElement448_TwistedExtensible)default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			SBEdMath.TSBGroupElement448_TwistedExtensible rTwisted = (SBEdMath.TSBGroupElement448_TwistedExtensible)default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			SBEdMath.TSBGroupElement448_TwistedExtensible sBase = (SBEdMath.TSBGroupElement448_TwistedExtensible)default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			SBEdMath.TSBGroupElement448_TwistedProjectiveNiels rNiels = (SBEdMath.TSBGroupElement448_TwistedProjectiveNiels)default(SBEdMath.TSBGroupElement448_TwistedProjectiveNiels);
			SBEdMath.TSBGroupElement448_Extensible publicPoint = (SBEdMath.TSBGroupElement448_Extensible)default(SBEdMath.TSBGroupElement448_Extensible);
			SBEdMath.TSBGroupElement448_Extensible rPoint = (SBEdMath.TSBGroupElement448_Extensible)default(SBEdMath.TSBGroupElement448_Extensible);
			uint[] rScalar = null;
			uint[] challengeScalar = null;
			uint[] scalarS = null;
			byte[] encodedS = null;
			byte[] msgHash = null;
			if (((PublicKey != null) ? PublicKey.Length : 0) != 57)
			{
				throw new SBUtils.EElBasicCryptoError("Bad public key parameter length");
			}
			if (((Signature != null) ? Signature.Length : 0) != 114)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			if (((Context != null) ? Context.Length : 0) > 255)
			{
				throw new SBUtils.EElBasicCryptoError("Bad context parameter length");
			}
			if (Signature[113] == 0 && SBEdMath.__Global.GE448_Extensible_FromBytes(ref publicPoint, PublicKey) && SBEdMath.__Global.GE448_Extensible_FromBytes(ref rPoint, Signature))
			{
				SBUtils.__Global.SetLength(ref encodedS, 57);
				SBUtils.__Global.SBMove(Signature, 57, encodedS, 0, 57);
				SBUtils.__Global.SetLength(ref scalarS, 14);
				if (SBEdMath.__Global.SC448_BarrettDeserialize(ref scalarS, encodedS) != 0)
				{
					// Must produce the same 64-byte digest the signer hashed, whether supplied by
					// the caller or computed here.
					if (MsgIsHash)
					{
						if (Count != 64)
						{
							throw new SBUtils.EElBasicCryptoError("Bad message hash length");
						}
						SBUtils.__Global.SetLength(ref msgHash, Count);
						SBUtils.__Global.SBMove(Msg, StartIndex, msgHash, 0, Count);
					}
					else
					{
						SBSHA3.__Global.InitializeSHA3(ref shake, 32);
						SBSHA3.__Global.HashSHA3(ref shake, Msg, StartIndex, (uint)Count);
						msgHash = SBSHA3.__Global.FinalizeSHAKE(ref shake, 64);
					}
					SBSHA3.__Global.InitializeSHA3(ref shake, 32);
					SBSHA3.__Global.HashSHA3(ref shake, (byte[])SB_ED448_PH_SEED, 0, (uint)SB_ED448_PH_SEED.Length());
					byte[] contextLength = SBUtils.__Global.GetByteArrayFromByte((byte)((Context != null) ? Context.Length : 0));
					SBSHA3.__Global.HashSHA3(ref shake, contextLength, 0, (uint)((contextLength != null) ? ((uint)contextLength.Length) : 0u));
					SBSHA3.__Global.HashSHA3(ref shake, Context, 0, (uint)((Context != null) ? ((uint)Context.Length) : 0u));
					SBSHA3.__Global.HashSHA3(ref shake, Signature, 0, 57u);
					SBSHA3.__Global.HashSHA3(ref shake, PublicKey, 0, 57u);
					SBSHA3.__Global.HashSHA3(ref shake, msgHash, 0, (uint)((msgHash != null) ? ((uint)msgHash.Length) : 0u));
					byte[] challengeHash = SBSHA3.__Global.FinalizeSHAKE(ref shake, 114);
					SBUtils.__Global.SetLength(ref challengeScalar, 14);
					SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref challengeScalar, challengeHash, (challengeHash != null) ? challengeHash.Length : 0);
					SBUtils.__Global.SetLength(ref rScalar, 14);
					SBEdMath.__Global.SC448_BarrettDeserialize(ref rScalar, Signature);
					SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref sBase, scalarS, 448, SBEdMath.TElFixedBaseTable448.GetInstance());
					SBEdMath.__Global.GE448_TwistEven(ref publicTwisted, publicPoint);
					SBEdMath.__Global.GE448_ScalarMultTwisted(ref publicTwisted, challengeScalar);
					SBEdMath.__Global.GE448_TwistEven(ref rTwisted, rPoint);
					SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref rNiels, rTwisted);
					SBEdMath.__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref publicTwisted, rNiels);
					SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref sBase);
					SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref publicTwisted);
					return SBEdMath.__Global.GE448_EqualTwistedExtensible(publicTwisted, sBase);
				}
			}
			return false;
		}

		/// <summary>
		/// Expands the 57-byte seed to 114 bytes, clamps the first part and writes the encoded
		/// scalar × base point into the 57-byte PublicKey. The clamping matches the signers, so the
		/// result agrees with the public key they hash.
		/// </summary>
		public static void Ed448_DerivePublicFromPrivateKey(byte[] PrivateKey, byte[] PublicKey)
		{
			SBSHA3.TSHA3Context shake = (SBSHA3.TSHA3Context)default(SBSHA3.TSHA3Context);
			SBEdMath.TSBGroupElement448_Extensible point = (SBEdMath.TSBGroupElement448_Extensible)default(SBEdMath.TSBGroupElement448_Extensible);
			uint[] secretScalar = null;
			if (((PrivateKey == null) ? 0 : PrivateKey.Length) != 57 || ((PublicKey == null) ? 0 : PublicKey.Length) != 57)
			{
				throw new SBUtils.EElBasicCryptoError("Bad key parameter length");
			}
			SBSHA3.__Global.InitializeSHA3(ref shake, 32);
			SBSHA3.__Global.HashSHA3(ref shake, PrivateKey, 0, 57u);
			byte[] expandedKey = SBSHA3.__Global.FinalizeSHAKE(ref shake, 114);
			expandedKey[0] = (byte)(expandedKey[0] & 0xFC);
			expandedKey[55] = (byte)(expandedKey[55] | 0x80);
			SBUtils.__Global.SetLength(ref secretScalar, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref secretScalar, expandedKey);
			SBEdMath.__Global.GE448_ScalarMultFixedBase(ref point, secretScalar, SBEdMath.TElFixedBaseTable448.GetInstance());
			SBEdMath.__Global.GE448_Extensible_ToBytes(PublicKey, point);
		}

		/// <summary>
		/// Fills PrivateKey with 57 random bytes and derives PublicKey from them; both buffers must
		/// already be 57 bytes.
		/// </summary>
		public static void Ed448_GenerateKeys(byte[] PublicKey, byte[] PrivateKey)
		{
			if (((PrivateKey == null) ? 0 : PrivateKey.Length) != 57 || ((PublicKey == null) ? 0 : PublicKey.Length) != 57)
			{
				throw new SBUtils.EElBasicCryptoError("Bad key parameter length");
			}
			SBRandom.__Global.SBRndGenerate(PrivateKey, 0, 57);
			Ed448_DerivePublicFromPrivateKey(PrivateKey, PublicKey);
		}

		/// <summary>
		/// Builds a 144-byte Goldilocks private key from a 32-byte seed. The seed is stored at
		/// 112..143, the reduced secret scalar serialized at 0..55 and the public key encoding at
		/// 56..111. Later calls read these offsets: Goldilocks_GetPublicKeyFromPrivateKey and the
		/// signer.
		/// </summary>
		public static void Goldilocks_DerivePrivateKey(byte[] Proto, byte[] PrivateKey)
		{
			uint[] secretScalar = null;
			SBEdMath.TSBGroupElement448_TwistedExtensible point = (SBEdMath.TSBGroupElement448_TwistedExtensible)default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			SBEdMath.TSBFieldElement448 publicElement = (SBEdMath.TSBFieldElement448)default(SBEdMath.TSBFieldElement448);
			byte[] encodedPublic = null;
			if (((Proto == null) ? 0 : Proto.Length) != 32 || ((PrivateKey == null) ? 0 : PrivateKey.Length) != 144)
			{
				throw new SBUtils.EElBasicCryptoError("Bad key parameter length");
			}
			// The seed is stored first and is later reused by Goldilocks_Sign as nonce key
			// material.
			SBUtils.__Global.SBMove(Proto, 0, PrivateKey, 112, 32);
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				// Secret scalar = hash(prefix ‖ seed) reduced modulo the group order, so the same
				// seed always gives the same key.
				hash.Update((byte[])SB_GOLDILOCKS_DERIVEPK_SEED);
				hash.Update(Proto);
				byte[] digest = hash.Finish();
				SBUtils.__Global.SetLength(ref secretScalar, 14);
				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref secretScalar, digest, (digest != null) ? digest.Length : 0);
				// Writes 56 bytes of the scalar into PrivateKey; the public key encoding goes into
				// the next 56 bytes afterwards.
				SBEdMath.__Global.SC448_BarrettSerialize(ref PrivateKey, secretScalar, 56);
				// Uses the Goldilocks fixed-base table rather than the Ed448 one, with all 448
				// scalar bits.
				SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref point, secretScalar, 448, SBEdMath.TElFixedBaseTable448.GetGoldilocksInstance());
				SBEdMath.__Global.GE448_UntwistAndDoubleAndSerialize(ref publicElement, point);
				SBUtils.__Global.SetLength(ref encodedPublic, 56);
				SBEdMath.__Global.FE448_ToBytes(encodedPublic, publicElement);
				SBUtils.__Global.SBMove(encodedPublic, 0, PrivateKey, 56, 56);
			}
			finally
			{
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (SBHashFunction.TElHashFunction)hashObject;
			}
		}

		/// <summary>
		/// Copies bytes 56..111 of a 144-byte private key into a 56-byte public key buffer; no
		/// curve arithmetic is done, so the result is only as valid as the private key's stored
		/// public half.
		/// </summary>
		public static void Goldilocks_GetPublicKeyFromPrivateKey(byte[] PrivateKey, byte[] PublicKey)
		{
			if (((PrivateKey != null) ? PrivateKey.Length : 0) != 144)
			{
				throw new SBUtils.EElBasicCryptoError("Bad secret key parameter length");
			}
			if (((PublicKey != null) ? PublicKey.Length : 0) != 56)
			{
				throw new SBUtils.EElBasicCryptoError("Bad public key parameter length");
			}
			SBUtils.__Global.SBMove(PrivateKey, 56, PublicKey, 0, 56);
		}

		/// <summary>
		/// Signs with a 144-byte Goldilocks private key and writes R to Signature[0..55] and S to
		/// Signature[56..111]; longer signature buffers are accepted. Throws when the stored scalar
		/// in PrivateKey does not deserialize.
		/// </summary>
		public static void Goldilocks_Sign(byte[] Msg, int StartIndex, int Count, byte[] PrivateKey, byte[] Signature)
		{
			uint[] secretScalar = null;
			uint[] nonceScalar = null;
			uint[] challengeScalar = null;
			SBEdMath.TSBGroupElement448_TwistedExtensible point = (SBEdMath.TSBGroupElement448_TwistedExtensible)default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			SBEdMath.TSBFieldElement448 nonceElement = (SBEdMath.TSBFieldElement448)default(SBEdMath.TSBFieldElement448);
			byte[] encoded = null;
			if (((PrivateKey != null) ? PrivateKey.Length : 0) != 144)
			{
				throw new SBUtils.EElBasicCryptoError("Bad secret key parameter length");
			}
			if (((Signature != null) ? Signature.Length : 0) < 112)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				SBUtils.__Global.SetLength(ref secretScalar, 14);
				SBUtils.__Global.SetLength(ref nonceScalar, 14);
				SBUtils.__Global.SetLength(ref challengeScalar, 14);
				// A zero result from deserializing bytes 0..55 is treated as an invalid key and
				// stops signing before any output is written.
				if (SBEdMath.__Global.SC448_BarrettDeserialize(ref secretScalar, PrivateKey) == 0)
				{
					throw new SBUtils.EElBasicCryptoError("Invalid secret key");
				}
				// The nonce hash wraps the message between two copies of the stored seed, after
				// the nonce prefix.
				hash.Update((byte[])SB_GOLDILOCKS_SIGNONCE_SEED);
				hash.Update(PrivateKey, 112, 32);
				hash.Update(Msg, StartIndex, Count);
				hash.Update(PrivateKey, 112, 32);
				byte[] digest = hash.Finish();
				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref nonceScalar, digest, (digest != null) ? digest.Length : 0);
				// R is computed on the twisted curve with the Goldilocks table, doubled once, then
				// untwisted, doubled again and serialized to a field element.
				SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref point, nonceScalar, 448, SBEdMath.TElFixedBaseTable448.GetGoldilocksInstance());
				SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref point);
				SBEdMath.__Global.GE448_UntwistAndDoubleAndSerialize(ref nonceElement, point);
				SBUtils.__Global.SetLength(ref encoded, 56);
				SBEdMath.__Global.FE448_ToBytes(encoded, nonceElement);
				hash.Reset();
				// Challenge = hash(public key from bytes 56..111 ‖ encoded R ‖ message), with no
				// prefix, matching Goldilocks_Verify.
				hash.Update(PrivateKey, 56, 56);
				hash.Update(encoded);
				hash.Update(Msg, StartIndex, Count);
				digest = hash.Finish();
				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref challengeScalar, digest, (digest != null) ? digest.Length : 0);
				// The challenge is negated before being combined with the secret scalar and the
				// nonce in nonceScalar.
				SBEdMath.__Global.SC448_BarrettNegate(ref challengeScalar, 14);
				SBEdMath.__Global.SC448_BarrettMulOrMac(ref nonceScalar, 14, challengeScalar, 14, secretScalar, 14, uint.MaxValue);
				// Passes nonceScalar as both addends; the carry out of the add goes into the
				// Barrett reduction so the 14-word value stays reduced.
				uint carry = SBEdMath.__Global.SC448_AddNrExtPacked(ref nonceScalar, nonceScalar, 14, nonceScalar, 0, 14, uint.MaxValue);
				SBEdMath.__Global.SC448_BarrettReduce(ref nonceScalar, 14, carry);
				// R must be copied into Signature before encoded is reused as the buffer for S on
				// the next line; swapping the order would lose R.
				SBUtils.__Global.SBMove(encoded, 0, Signature, 0, 56);
				SBEdMath.__Global.SC448_BarrettSerialize(ref encoded, nonceScalar, 56);
				SBUtils.__Global.SBMove(encoded, 0, Signature, 56, 56);
			}
			finally
			{
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (SBHashFunction.TElHashFunction)hashObject;
			}
		}

		/// <summary>
		/// Verifies a Goldilocks signature for a 56-byte public key. Length errors throw. A public
		/// key or R that is not a valid field element, an S that fails to deserialize or a point
		/// that fails twisting leaves result false.
		/// </summary>
		public static bool Goldilocks_Verify(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, byte[] Signature)
		{
			SBEdMath.TSBFieldElement448 publicElement = (SBEdMath.TSBFieldElement448)default(SBEdMath.TSBFieldElement448);
			SBEdMath.TSBFieldElement448 rElement = (SBEdMath.TSBFieldElement448)default(SBEdMath.TSBFieldElement448);
			uint[] scalarS = null;
			uint[] challengeScalar = null;
			SBEdMath.TSBGroupElement448_TwistedExtensible point = (SBEdMath.TSBGroupElement448_TwistedExtensible)default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			byte[] encodedS = null;
			if (((PublicKey != null) ? PublicKey.Length : 0) != 56)
			{
				throw new SBUtils.EElBasicCryptoError("Bad public key parameter length");
			}
			if (((Signature != null) ? Signature.Length : 0) < 112)
			{
				throw new SBUtils.EElBasicCryptoError("Bad signature parameter length");
			}
			bool result = false;
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				if (SBEdMath.__Global.FE448_FromBytes(ref publicElement, PublicKey))
				{
					SBUtils.__Global.SetLength(ref scalarS, 14);
					SBUtils.__Global.SetLength(ref challengeScalar, 14);
					SBUtils.__Global.SetLength(ref encodedS, 56);
					// S is taken from Signature[56..111], the slot Goldilocks_Sign writes it to.
					SBUtils.__Global.SBMove(Signature, 56, encodedS, 0, 56);
					if (SBEdMath.__Global.SC448_BarrettDeserialize(ref scalarS, encodedS) != 0)
					{
						// Same challenge input order as the signer: public key, R, message.
						hash.Update(PublicKey);
						hash.Update(Signature, 0, 56);
						hash.Update(Msg, StartIndex, Count);
						byte[] digest = hash.Finish();
						SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref challengeScalar, digest, (digest != null) ? digest.Length : 0);
						// R is decoded only after the challenge is computed; both it and the
						// twisted public point must succeed before the point check runs.
						if (SBEdMath.__Global.FE448_FromBytes(ref rElement, Signature) && SBEdMath.__Global.GE448_DeserializeAndTwistApprox(ref point, publicElement) != 0)
						{
							// Computes a variable-time combination of the challenge times the
							// public point and S times the Goldilocks base, each scalar taken as
							// 446 bits, using only public data.
							SBEdMath.__Global.GE448_LinearComboVarFixedVartime(ref point, challengeScalar, 446, scalarS, 446, SBEdMath.TElFixedBaseTable448.GetGoldilocksInstance());
							// Reuses publicElement to hold the serialized result, which is then
							// compared with R; FE448_Equal returns nonzero on a match.
							SBEdMath.__Global.GE448_UntwistAndDoubleAndSerialize(ref publicElement, point);
							result = SBEdMath.__Global.FE448_Equal(rElement, publicElement) != 0;
						}
					}
				}
			}
			finally
			{
				object hashObject = hash;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hash = (SBHashFunction.TElHashFunction)hashObject;
			}
			return result;
		}

		public __Global()
		{
		}

		static __Global()
		{
			SB_ED25519_CTX_SEED = (SBConstants.TByteArrayConst)"SigEd25519 no Ed25519 collisions\0";
			SB_ED25519_PH_SEED = (SBConstants.TByteArrayConst)"SigEd25519 no Ed25519 collisions\u0001";
			SB_ED448_SEED = (SBConstants.TByteArrayConst)"SigEd448\0";
			SB_ED448_PH_SEED = (SBConstants.TByteArrayConst)"SigEd448\u0001";
			SB_GOLDILOCKS_DERIVEPK_SEED = (SBConstants.TByteArrayConst)"derivepk";
			SB_GOLDILOCKS_SIGNONCE_SEED = (SBConstants.TByteArrayConst)"signonce";
		}
	}
}
