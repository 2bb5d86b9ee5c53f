/*
 * DSA key handling over byte arrays: signing a hash, checking domain parameters and keys, and
 * converting a private key to and from an ASN.1 DER SEQUENCE. Public methods take byte arrays plus
 * size arguments; when an output is too small they write the sizes needed and return false, so a
 * caller can call once to learn the sizes and again with buffers that fit. Arithmetic runs on
 * SBMath TLInt values, each created with LCreate and released with LDestroy in a finally block.
 * Key generation goes through IntExternalGenerate, which in this code always throws. Private keys
 * are written by EncodePrivateKey as six INTEGERs, and DecodePrivateKey reads them back, falling
 * back to a PKCS#8-style layout when the six-INTEGER parse throws.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System;
using SBMath;
using SBSHA;
using SBRandom;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBASN1;
using SBASN1Tree;
namespace SBDSA
{
	[ComVisible(true)]
	public partial class __Global
	{
		/// <summary>
		/// Generates a key with a 160-bit Q through IntExternalGenerate. P, Y, G and X must each
		/// hold Bits/8 bytes and Q must hold 20; for Bits = 1024 that is 128 bytes each. If any
		/// buffer is short, all five sizes are overwritten with these needs and false is returned
		/// without generating anything. On success each size is the actual length produced, which
		/// may be smaller than the buffer.
		/// </summary>
		public static bool ExternalGenerate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
		{
			byte[] P1 = null;
			byte[] Q1 = null;
			byte[] G1 = null;
			byte[] Y1 = null;
			byte[] X1 = null;
			bool result = false;
			SBUtils.__Global.IntCheckA();
			if (((PSize < (Bits >> 3)) || (YSize < (Bits >> 3))) || ((GSize < (Bits >> 3)) || (XSize < (Bits >> 3)) || (QSize < 20)))
			{
				PSize = Bits >> 3;
				YSize = PSize;
				GSize = PSize;
				XSize = PSize;
				QSize = 20;
				return false;
			}
			try
			{
				// QBits is fixed at 160 here, matching the 20-byte Q requirement above.
				IntExternalGenerate(Bits, 160, ref P1, ref Q1, ref G1, ref Y1, ref X1);
				// A null result reports size 0.
				PSize = ((P1 != null)?((System.Array) P1).Length : 0);
				QSize = ((Q1 != null)?((System.Array) Q1).Length : 0);
				GSize = ((G1 != null)?((System.Array) G1).Length : 0);
				YSize = ((Y1 != null)?((System.Array) Y1).Length : 0);
				XSize = ((X1 != null)?((System.Array) X1).Length : 0);
				// CopyOrCloneArray writes into the caller's ref arrays. The intermediates P1..X1
				// are released in finally whether this succeeds or throws.
				SBStrUtils.__Global.CopyOrCloneArray(P1, 0, ((P1 != null)?((System.Array) P1).Length : 0), ref P);
				SBStrUtils.__Global.CopyOrCloneArray(Q1, 0, ((Q1 != null)?((System.Array) Q1).Length : 0), ref Q);
				SBStrUtils.__Global.CopyOrCloneArray(G1, 0, ((G1 != null)?((System.Array) G1).Length : 0), ref G);
				SBStrUtils.__Global.CopyOrCloneArray(Y1, 0, ((Y1 != null)?((System.Array) Y1).Length : 0), ref Y);
				SBStrUtils.__Global.CopyOrCloneArray(X1, 0, ((X1 != null)?((System.Array) X1).Length : 0), ref X);
				result = true;
			}
			catch (System.Exception E)
			{
				// DefaultExceptionHandler decides for each exception whether it propagates; when
				// it returns false, the failure becomes a false result.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				else
				{
					result = false;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref P1, ref Q1, ref G1, ref Y1, ref X1);
			}
			return result;
		}
		/// <summary>
		/// Same flow as the first overload, but it also encodes the private key into PrivateKeyBlob
		/// through EncodePrivateKey.
		/// </summary>
		public static bool ExternalGenerate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, ref byte[] PrivateKeyBlob, ref int PrivateKeyBlobSize, SBMath.TSBMathProgressFunc ProgressFunc = null, System.Object Data = null)
		{
			byte[] P1 = null;
			byte[] Q1 = null;
			byte[] G1 = null;
			byte[] Y1 = null;
			byte[] X1 = null;
			bool result = false;
			SBUtils.__Global.IntCheckA();
			// r is the byte length of P, and the blob needs pbbs = 4r + 85 bytes; for example Bits
			// = 1024 gives r = 128 and pbbs = 597.
			int r = Bits >> 3;
			int pbbs = (((r * 4) + 21) + 64);
			// A short blob on its own also makes every size be rewritten, and no key is generated.
			if ((((PSize < r) || (YSize < r)) || ((GSize < r) || (XSize < r) || (QSize < 20))) || (PrivateKeyBlobSize < pbbs))
			{
				PSize = Bits >> 3;
				YSize = PSize;
				GSize = PSize;
				XSize = PSize;
				QSize = 20;
				PrivateKeyBlobSize = pbbs;
				return false;
			}
			try
			{
				IntExternalGenerate(Bits, 160, ref P1, ref Q1, ref G1, ref Y1, ref X1);
				PSize = ((P1 != null)?((System.Array) P1).Length : 0);
				QSize = ((Q1 != null)?((System.Array) Q1).Length : 0);
				GSize = ((G1 != null)?((System.Array) G1).Length : 0);
				YSize = ((Y1 != null)?((System.Array) Y1).Length : 0);
				XSize = ((X1 != null)?((System.Array) X1).Length : 0);
				SBStrUtils.__Global.CopyOrCloneArray(P1, 0, ((P1 != null)?((System.Array) P1).Length : 0), ref P);
				SBStrUtils.__Global.CopyOrCloneArray(Q1, 0, ((Q1 != null)?((System.Array) Q1).Length : 0), ref Q);
				SBStrUtils.__Global.CopyOrCloneArray(G1, 0, ((G1 != null)?((System.Array) G1).Length : 0), ref G);
				SBStrUtils.__Global.CopyOrCloneArray(Y1, 0, ((Y1 != null)?((System.Array) Y1).Length : 0), ref Y);
				SBStrUtils.__Global.CopyOrCloneArray(X1, 0, ((X1 != null)?((System.Array) X1).Length : 0), ref X);
				// This takes the intermediate arrays, so it must run before the finally block
				// releases them; it updates PrivateKeyBlobSize through its ref argument.
				EncodePrivateKey(P1, Q1, G1, Y1, X1, ref PrivateKeyBlob, ref PrivateKeyBlobSize);
				result = true;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				else
				{
					result = false;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref P1, ref Q1, ref G1, ref Y1, ref X1);
			}
			return result;
		}
		/// <summary>
		/// Like ExternalGenerate, but the caller chooses the Q size.
		/// </summary>
		public static bool ExternalGenerateEx(int PBits, int QBits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, SBMath.TSBMathProgressFunc ProgressFunc = null, System.Object Data = null)
		{
			byte[] P1 = null;
			byte[] Q1 = null;
			byte[] G1 = null;
			byte[] Y1 = null;
			byte[] X1 = null;
			bool result = false;
			SBUtils.__Global.IntCheckA();
			// QBits must be from 160 to 512 in steps of 8, and PBits a multiple of 32; (2048, 256)
			// passes, while (2048, 100) or (1000, 160) fails. This rejection leaves every size as
			// the caller gave it.
			if ((((QBits > 512) || (QBits < 160)) || ((PBits & 31) != 0)) || ((QBits & 7) != 0))
			{
				return false;
			}
			// X is sized by Q, not by P. For (2048, 256) the needs are 256 bytes for P, G and Y,
			// and 32 bytes for Q and X.
			if ((((PSize < (PBits >> 3)) || (YSize < (PBits >> 3))) || ((GSize < (PBits >> 3)) || (XSize < (QBits >> 3)) || (QSize < (QBits >> 3)))))
			{
				PSize = PBits >> 3;
				QSize = QBits >> 3;
				YSize = PSize;
				GSize = PSize;
				XSize = QSize;
				return false;
			}
			try
			{
				IntExternalGenerate(PBits, QBits, ref P1, ref Q1, ref G1, ref Y1, ref X1);
				PSize = ((P1 != null)?((System.Array) P1).Length : 0);
				QSize = ((Q1 != null)?((System.Array) Q1).Length : 0);
				GSize = ((G1 != null)?((System.Array) G1).Length : 0);
				YSize = ((Y1 != null)?((System.Array) Y1).Length : 0);
				XSize = ((X1 != null)?((System.Array) X1).Length : 0);
				SBStrUtils.__Global.CopyOrCloneArray(P1, 0, ((P1 != null)?((System.Array) P1).Length : 0), ref P);
				SBStrUtils.__Global.CopyOrCloneArray(Q1, 0, ((Q1 != null)?((System.Array) Q1).Length : 0), ref Q);
				SBStrUtils.__Global.CopyOrCloneArray(G1, 0, ((G1 != null)?((System.Array) G1).Length : 0), ref G);
				SBStrUtils.__Global.CopyOrCloneArray(Y1, 0, ((Y1 != null)?((System.Array) Y1).Length : 0), ref Y);
				SBStrUtils.__Global.CopyOrCloneArray(X1, 0, ((X1 != null)?((System.Array) X1).Length : 0), ref X);
				result = true;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				else
				{
					result = false;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref P1, ref Q1, ref G1, ref Y1, ref X1);
			}
			return result;
		}
		/// <summary>
		/// Signs Hash with the private X and the parameters P, Q, G, producing R and S. Each of R
		/// and S needs room for 20 bytes; otherwise both sizes are set to 20 and false is returned.
		/// Hash is read as a single integer.
		/// </summary>
		public static bool Sign(byte[] Hash, byte[] P, int PSize, byte[] Q, int QSize, byte[] G, int GSize, byte[] X, int XSize, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			bool result = false;
			SBUtils.__Global.IntCheckA();
			if ((RSize < 20) || (SSize < 20))
			{
				RSize = 20;
				SSize = 20;
				return false;
			}
			// Nine working values are created before the try, and all are destroyed in finally,
			// including on the early false returns inside it.
			TLInt K = new TLInt();
			SBMath.__Global.LCreate(out K);
			TLInt R1 = new TLInt();
			SBMath.__Global.LCreate(out R1);
			TLInt S1 = new TLInt();
			SBMath.__Global.LCreate(out S1);
			TLInt T = new TLInt();
			SBMath.__Global.LCreate(out T);
			TLInt T1 = new TLInt();
			SBMath.__Global.LCreate(out T1);
			TLInt LP = new TLInt();
			SBMath.__Global.LCreate(out LP);
			TLInt LG = new TLInt();
			SBMath.__Global.LCreate(out LG);
			TLInt LQ = new TLInt();
			SBMath.__Global.LCreate(out LQ);
			TLInt LX = new TLInt();
			SBMath.__Global.LCreate(out LX);
			try
			{
				SBUtils.__Global.PointerToLInt(ref LP, P, ((P != null)?((System.Array) P).Length : 0));
				SBUtils.__Global.PointerToLInt(ref LG, G, ((G != null)?((System.Array) G).Length : 0));
				SBUtils.__Global.PointerToLInt(ref LQ, Q, ((Q != null)?((System.Array) Q).Length : 0));
				SBUtils.__Global.PointerToLInt(ref LX, X, ((X != null)?((System.Array) X).Length : 0));
				// Rejects keys where G, Q or X exceeds P.
				if ((SBMath.__Global.LGreater(LG, LP) || SBMath.__Global.LGreater(LQ, LP)) || SBMath.__Global.LGreater(LX, LP))
				{
					result = false;
					return result;
				}
				// With Q = 1, every K mod Q would be zero and the nonce loop below would never
				// end.
				if ((LQ.Length == 1) && (LQ.Digits[0] <= 1u))
				{
					result = false;
					return result;
				}
				// The random value is 8 bytes longer than Q before it is reduced mod Q; a 160-bit
				// Q gives (160 + 7) / 8 + 8 = 28 bytes.
				int KBytes = (int) ((SBMath.__Global.LBitCount(LQ) + 7u) >> 3) + 8;
				// Redraws until K mod Q is non-zero, so K lies in 1..Q-1.
				do
				{
					SBRandom.__Global.SBRndGenerateLInt(R1, KBytes);
					SBMath.__Global.LMod(R1, LQ, ref K);
				}
				while ((K.Length == 1) && (K.Digits[0] == 0u));
				// T = (G^K mod P) mod Q becomes R. R1 is reused as scratch for each intermediate
				// step.
				SBMath.__Global.LMModPower(LG, K, LP, ref R1, null, null, false);
				SBMath.__Global.LMod(R1, LQ, ref T);
				// S1 = X*R + H.
				SBMath.__Global.LMult(LX, T, ref R1);
				SBUtils.__Global.PointerToLInt(ref T1, Hash, ((Hash != null)?((System.Array) Hash).Length : 0));
				SBMath.__Global.LAdd(R1, T1, ref S1);
				// T1 from LGCD is used as the inverse of K modulo Q, giving S = K^-1 (H + X R) mod
				// Q.
				SBMath.__Global.LGCD(K, LQ, ref R1, ref T1);
				SBMath.__Global.LMult(T1, S1, ref R1);
				SBMath.__Global.LMod(R1, LQ, ref S1);
				RSize = 20;
				SSize = 20;
				SBUtils.__Global.LIntToPointer(T, ref R, ref RSize);
				SBUtils.__Global.LIntToPointer(S1, ref S, ref SSize);
				result = true;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref T1);
				SBMath.__Global.LDestroy(ref R1);
				SBMath.__Global.LDestroy(ref K);
				SBMath.__Global.LDestroy(ref S1);
				SBMath.__Global.LDestroy(ref T);
				SBMath.__Global.LDestroy(ref LP);
				SBMath.__Global.LDestroy(ref LG);
				SBMath.__Global.LDestroy(ref LQ);
				SBMath.__Global.LDestroy(ref LX);
			}
			return result;
		}
		/// <summary>
		/// Each key size is taken as the full length of its array, or 0 for null.
		/// </summary>
		public static bool Sign(byte[] Hash, byte[] P, byte[] Q, byte[] G, byte[] X, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			return Sign(Hash, P, ((P != null)?((System.Array) P).Length : 0), Q, ((Q != null)?((System.Array) Q).Length : 0), G, ((G != null)?((System.Array) G).Length : 0), X, ((X != null)?((System.Array) X).Length : 0), ref R, ref RSize, ref S, ref SSize);
		}
		/// <summary>
		/// Tries the six-INTEGER layout first. It falls back to the JKS layout only when that parse
		/// throws and DefaultExceptionHandler does not rethrow. A false return from the classic
		/// parse, meaning buffers too small, does not trigger the fallback. If both parses throw
		/// and are swallowed, all five sizes are zeroed.
		/// </summary>
		public static bool DecodePrivateKey(byte[] Buffer, byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
		{
			bool result = false;
			try
			{
				result = DecodePrivateKeyClassic(Buffer, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize);
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				else
				{
					try
					{
						result = DecodePrivateKeyJKS(Buffer, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize);
					}
					catch (System.Exception E1)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E1))
						{
							throw;
						}
						else
						{
							result = false;
							PSize = 0;
							QSize = 0;
							GSize = 0;
							YSize = 0;
							XSize = 0;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Writes SEQUENCE { INTEGER 0, P, Q, G, Y, X } in DER, where tag 48 is SEQUENCE and tag 2
		/// is INTEGER. This is exactly the layout DecodePrivateKeyClassic accepts.
		/// </summary>
		public static bool EncodePrivateKey(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X, ref byte[] OutBuffer, ref int OutSize)
		{
			bool result = false;
			TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
			Seq.TagId = 48;
			TElASN1SimpleTag I = TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
			I.TagId = 2;
			// The version INTEGER is a single zero byte, which the decoder checks for.
			I.Content = SBUtils.__Global.GetByteArrayFromByte(0);
			try
			{
				I = TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SBASN1Tree.__Global.asymWriteInteger(I, P);
				I = TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SBASN1Tree.__Global.asymWriteInteger(I, Q);
				I = TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SBASN1Tree.__Global.asymWriteInteger(I, G);
				I = TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SBASN1Tree.__Global.asymWriteInteger(I, Y);
				I = TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SBASN1Tree.__Global.asymWriteInteger(I, X);
				// SaveToBuffer reports the encoded length through OutSize, and its result is
				// returned as is.
				result = Seq.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				// FreeAndNil takes an object by ref, hence the temporary and the cast back.
				object __tmpSeq = Seq;
				SBUtils.__Global.FreeAndNil(ref __tmpSeq);
				Seq = (TElASN1ConstrainedTag) __tmpSeq;
			}
			return result;
		}
		/// <summary>
		/// Both signature conversions pass straight through to SBUtils.
		/// </summary>
		public static bool DecodeSignature(byte[] Blob, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			return SBUtils.__Global.DecodeDSASignature(Blob, ref R, ref RSize, ref S, ref SSize);
		}
		public static bool EncodeSignature(byte[] R, byte[] S, ref byte[] Blob, ref int BlobSize)
		{
			return SBUtils.__Global.EncodeDSASignature(R, S, ref Blob, ref BlobSize);
		}
		/// <summary>
		/// Checks DSA parameters and keys, cheapest tests first, returning false at the first
		/// failure. StrictMode adds primality of P and Q, G^Q mod P = 1 and, for a secret key, G^X
		/// mod P = Y. Y is read only once the earlier checks pass, and X only when Secret is true.
		/// </summary>
		public static bool IsValidKey(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X, bool Secret, bool StrictMode = false)
		{
			bool result = false;
			TLInt LP = new TLInt();
			SBMath.__Global.LCreate(out LP);
			TLInt LQ = new TLInt();
			SBMath.__Global.LCreate(out LQ);
			TLInt LG = new TLInt();
			SBMath.__Global.LCreate(out LG);
			TLInt LY = new TLInt();
			SBMath.__Global.LCreate(out LY);
			TLInt LX = new TLInt();
			SBMath.__Global.LCreate(out LX);
			TLInt T = new TLInt();
			SBMath.__Global.LCreate(out T);
			try
			{
				SBUtils.__Global.PointerToLInt(ref LP, P);
				SBUtils.__Global.PointerToLInt(ref LQ, Q);
				if (StrictMode && (!SBMath.__Global.LIsPrime(LP, null, null, false) || !SBMath.__Global.LIsPrime(LQ, null, null, false)))
				{
					result = false;
					return result;
				}
				// Q's bit length must be a multiple of 8, such as 160 or 256.
				if ((SBMath.__Global.LBitCount(LQ) & 7u) != 0u)
				{
					result = false;
					return result;
				}
				// P needs at least 512 bits, in steps of 64; 1024 passes, while 1000 and 448 fail.
				uint BC = (uint)SBMath.__Global.LBitCount(LP);
				if ((BC < 512u) || ((BC & 63u) != 0u))
				{
					result = false;
					return result;
				}
				// A remainder of 1 means Q divides P - 1.
				SBMath.__Global.LMod(LP, LQ, ref T);
				if ((T.Length != 1) || (T.Digits[0] != 1u))
				{
					result = false;
					return result;
				}
				SBUtils.__Global.PointerToLInt(ref LG, G);
				// G must be strictly below P; G equal to P fails.
				if (!SBMath.__Global.LGreater(LP, LG))
				{
					result = false;
					return result;
				}
				if (StrictMode)
				{
					// G^Q mod P must be the single digit 1, so the order of G divides Q.
					SBMath.__Global.LMModPower(LG, LQ, LP, ref T, null, null, false);
					if ((T.Length > 1) || (T.Digits[0] != 1u))
					{
						result = false;
						return result;
					}
				}
				SBUtils.__Global.PointerToLInt(ref LY, Y);
				if (!SBMath.__Global.LGreater(LP, LY))
				{
					result = false;
					return result;
				}
				if (Secret)
				{
					SBUtils.__Global.PointerToLInt(ref LX, X);
					// X must be strictly below Q.
					if (!SBMath.__Global.LGreater(LQ, LX))
					{
						result = false;
						return result;
					}
					if (StrictMode)
					{
						// Confirms that Y is the public value belonging to X.
						SBMath.__Global.LMModPower(LG, LX, LP, ref T, null, null, false);
						if (!SBMath.__Global.LEqual(T, LY))
						{
							result = false;
							return result;
						}
					}
				}
				result = true;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref LP);
				SBMath.__Global.LDestroy(ref LQ);
				SBMath.__Global.LDestroy(ref LG);
				SBMath.__Global.LDestroy(ref LY);
				SBMath.__Global.LDestroy(ref LX);
				SBMath.__Global.LDestroy(ref T);
			}
			return result;
		}
		/// <summary>
		/// Reports false, in line with IntExternalGenerate throwing in this code.
		/// </summary>
		public static bool ExternalGenerationSupported()
		{
			return false;
		}
		/// <summary>
		/// Builds a 160-bit candidate Q from a 25-byte random seed and returns the seed in Seed,
		/// which must hold at least 25 bytes. The SHA-1 digest of the seed is XORed with the digest
		/// of the seed with its last byte plus one.
		/// </summary>
		internal static void GenerateDSAQ(ref TLInt Q, ref byte[] Seed)
		{
			byte[] Buffer = new byte[25];
			byte[] P = new byte[20];
			// Random state is reseeded from the time on every call.
			SBRandom.__Global.SBRndSeedTime();
			int _4i = 24;
			for (int i = 0; i <= _4i; i++)
			{
				Buffer[i] = (byte) SBRandom.__Global.SBRndGenerate(256u);
			}
			TMessageDigest160 D1 = SBSHA.__Global.HashSHA1(Buffer, 25u);
			// The byte cast wraps, so 255 becomes 0. The next change restores the seed, so Seed
			// receives the bytes that were hashed first.
			Buffer[24] = (byte) (Buffer[24] + 1);
			TMessageDigest160 D2 = SBSHA.__Global.HashSHA1(Buffer, 25u);
			Buffer[24] = (byte) (Buffer[24] - 1);
			byte[] B1 = SBUtils.__Global.DigestToByteArray160(D1);
			byte[] B2 = SBUtils.__Global.DigestToByteArray160(D2);
			int _65i = 19;
			for (int i = 0; i <= _65i; i++)
			{
				P[i] = (byte) (B1[i] ^ B2[i]);
			}
			try
			{
				// Forcing these bits means neither the first nor the last byte can be zero,
				// whatever the XOR produced.
				P[0] = (byte) (P[0] | 128);
				P[19] = (byte) (P[19] | 1);
				SBUtils.__Global.PointerToLInt(ref Q, P, 20);
				SBUtils.__Global.SBMove(Buffer, 0, Seed, 0, 25);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref B1, ref B2);
			}
		}
		/// <summary>
		/// Sets P to Q times a random even B of (Bits - 160) / 8 bytes, plus remainder, a freshly
		/// created TLInt that nothing here assigns; for Bits = 1024, B has 108 bytes. B belongs to
		/// the caller and keeps the multiplier.
		/// </summary>
		internal static void GenerateDSAP(ref TLInt P, TLInt Q, ref TLInt B, int Bits)
		{
			TLInt quotient = new TLInt();
			SBMath.__Global.LCreate(out quotient);
			TLInt remainder = new TLInt();
			SBMath.__Global.LCreate(out remainder);
			SBRandom.__Global.SBRndGenerateLInt(B, (Bits - 160) >> 3);
			// Clearing bit 0 of the lowest digit makes B even.
			B.Digits[0] = B.Digits[0] & 4294967294u;
			SBMath.__Global.LMult(Q, B, ref quotient);
			SBMath.__Global.LAdd(quotient, remainder, ref P);
			SBMath.__Global.LDestroy(ref quotient);
			SBMath.__Global.LDestroy(ref remainder);
		}
		/// <summary>
		/// Always throws error 513, so every ExternalGenerate overload reaches its catch block.
		/// </summary>
		internal static void IntExternalGenerate(int PBits, int QBits, ref byte[] P, ref byte[] Q, ref byte[] G, ref byte[] Y, ref byte[] X)
		{
			throw new ESecureBlackboxError(513, "Method not implemented for the active platform: SBDSA.IntExternalGenerate()");
		}
		/// <summary>
		/// Reads SEQUENCE { INTEGER 0, P, Q, G, Y, X }. Malformed input throws
		/// ESecureBlackboxError. A well-formed key with a buffer too small returns false but still
		/// reports the needed sizes. Each size is the INTEGER content length less one leading zero
		/// byte; a 129-byte P content starting with 0x00 reports 128.
		/// </summary>
		internal static bool DecodePrivateKeyClassic(byte[] Buffer, byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
		{
			bool result = false;
			byte[] IntBuf = SBUtils.__Global.EmptyArray();
			TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Seq holds the top-level elements, and the key SEQUENCE must be the first of
				// them.
				if (!Seq.LoadFromBuffer(Buffer))
				{
					throw new ESecureBlackboxError(515, "");
				}
				if (((Seq.Count < 1) || (Seq.GetField(0).TagId != 48)) || !Seq.GetField(0).IsConstrained)
				{
					throw new ESecureBlackboxError(516, "");
				}
				TElASN1ConstrainedTag Seq1 = TElASN1CustomTag.AsConstrainedTag(Seq.GetField(0));
				if (Seq1.Count != 6)
				{
					throw new ESecureBlackboxError(516, "");
				}
				int _3i = 5;
				// All six fields must be primitive INTEGERs.
				for (int i = 0; i <= _3i; i++)
				{
					if ((Seq1.GetField(i).TagId != 2) || Seq1.GetField(i).IsConstrained)
					{
						throw new ESecureBlackboxError(516, "");
					}
				}
				IntBuf = TElASN1CustomTag.AsSimpleTag(Seq1.GetField(0)).Content;
				// The version must be exactly one zero byte.
				if ((((IntBuf != null)?((System.Array) IntBuf).Length : 0) != 1) || (IntBuf[0] != 0))
				{
					throw new ESecureBlackboxError(516, "");
				}
				// The fit check allows one byte for a possible leading zero, before the exact
				// sizes are worked out below.
				if (((((PSize < ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(1)).Content)).Length - 1) || (QSize < ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(2)).Content)).Length - 1)) || (GSize < ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(3)).Content)).Length - 1)) || (YSize < ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(4)).Content)).Length - 1)) || (XSize < ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(5)).Content)).Length - 1))
				{
					result = false;
				}
				else
				{
					result = true;
				}
				PSize = ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(1)).Content)).Length;
				QSize = ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(2)).Content)).Length;
				GSize = ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(3)).Content)).Length;
				YSize = ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(4)).Content)).Length;
				XSize = ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(5)).Content)).Length;
				// 1 when the content starts with a zero byte; it is used both to shorten the size
				// and as the copy offset.
				int P1 = ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(1)).Content)[0] == 0) ? 1 : 0;
				int Q1 = ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(2)).Content)[0] == 0) ? 1 : 0;
				int G1 = ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(3)).Content)[0] == 0) ? 1 : 0;
				int Y1 = ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(4)).Content)[0] == 0) ? 1 : 0;
				int X1 = ((TElASN1CustomTag.AsSimpleTag(Seq1.GetField(5)).Content)[0] == 0) ? 1 : 0;
				PSize = PSize - P1;
				QSize = QSize - Q1;
				GSize = GSize - G1;
				YSize = YSize - Y1;
				XSize = XSize - X1;
				// Copies happen only when every buffer passed the check, so a false result leaves
				// all the arrays untouched.
				if (result)
				{
					SBUtils.__Global.SBMove(TElASN1CustomTag.AsSimpleTag(Seq1.GetField(1)).Content, P1, P, 0, PSize);
					SBUtils.__Global.SBMove(TElASN1CustomTag.AsSimpleTag(Seq1.GetField(2)).Content, Q1, Q, 0, QSize);
					SBUtils.__Global.SBMove(TElASN1CustomTag.AsSimpleTag(Seq1.GetField(3)).Content, G1, G, 0, GSize);
					SBUtils.__Global.SBMove(TElASN1CustomTag.AsSimpleTag(Seq1.GetField(4)).Content, Y1, Y, 0, YSize);
					SBUtils.__Global.SBMove(TElASN1CustomTag.AsSimpleTag(Seq1.GetField(5)).Content, X1, X, 0, XSize);
				}
			}
			finally
			{
				object __tmpSeq = Seq;
				SBUtils.__Global.FreeAndNil(ref __tmpSeq);
				Seq = (TElASN1ConstrainedTag) __tmpSeq;
			}
			return result;
		}

		/// <summary>
		/// The layout Java keystores use: a PKCS#8 PrivateKeyInfo, SEQUENCE { INTEGER 0,
		/// SEQUENCE { OID, SEQUENCE { P, Q, G } }, OCTET STRING { INTEGER X } }. Y is not stored
		/// there and is computed as G^X mod P. Sizes work as in DecodePrivateKeyClassic: they are
		/// always reported, and the values copied only when every buffer is large enough.
		/// </summary>
		internal static bool DecodePrivateKeyJKS(byte[] Buffer, byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
		{
			TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
			// Inner parses the OCTET STRING's content, which carries the INTEGER X.
			TElASN1ConstrainedTag Inner = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Any structural mismatch throws error 516, which DecodePrivateKey turns into a
				// zero-size failure unless the handler rethrows.
				if (!Seq.LoadFromBuffer(Buffer) || (Seq.Count < 1) || (Seq.GetField(0).TagId != 48) || !Seq.GetField(0).IsConstrained)
					throw new ESecureBlackboxError(516, "");
				TElASN1ConstrainedTag Info = TElASN1CustomTag.AsConstrainedTag(Seq.GetField(0));
				// Field 0 is the version INTEGER, field 1 the algorithm SEQUENCE, and field 2 the
				// OCTET STRING (tag 4).
				if ((Info.Count < 3) || (Info.GetField(0).TagId != 2) || (Info.GetField(1).TagId != 48) || !Info.GetField(1).IsConstrained || (Info.GetField(2).TagId != 4))
					throw new ESecureBlackboxError(516, "");
				TElASN1ConstrainedTag AlgId = TElASN1CustomTag.AsConstrainedTag(Info.GetField(1));
				if ((AlgId.Count < 2) || (AlgId.GetField(1).TagId != 48) || !AlgId.GetField(1).IsConstrained)
					throw new ESecureBlackboxError(516, "");
				TElASN1ConstrainedTag Params = TElASN1CustomTag.AsConstrainedTag(AlgId.GetField(1));
				if (Params.Count != 3)
					throw new ESecureBlackboxError(516, "");
				for (int i = 0; i < 3; i++)
				{
					if ((Params.GetField(i).TagId != 2) || Params.GetField(i).IsConstrained)
						throw new ESecureBlackboxError(516, "");
				}
				if (!Inner.LoadFromBuffer(TElASN1CustomTag.AsSimpleTag(Info.GetField(2)).Content) || (Inner.Count < 1) || (Inner.GetField(0).TagId != 2) || Inner.GetField(0).IsConstrained)
					throw new ESecureBlackboxError(516, "");
				byte[] VP = TrimZero(TElASN1CustomTag.AsSimpleTag(Params.GetField(0)).Content);
				byte[] VQ = TrimZero(TElASN1CustomTag.AsSimpleTag(Params.GetField(1)).Content);
				byte[] VG = TrimZero(TElASN1CustomTag.AsSimpleTag(Params.GetField(2)).Content);
				byte[] VX = TrimZero(TElASN1CustomTag.AsSimpleTag(Inner.GetField(0)).Content);
				// BigInteger(1, bytes) reads each array as a positive magnitude.
				// ToByteArrayUnsigned returns Y with no sign byte, so its length compares directly
				// with YSize.
				byte[] VY = new Org.BouncyCastle.Math.BigInteger(1, VG).ModPow(new Org.BouncyCastle.Math.BigInteger(1, VX), new Org.BouncyCastle.Math.BigInteger(1, VP)).ToByteArrayUnsigned();
				bool result = (PSize >= VP.Length) && (QSize >= VQ.Length) && (GSize >= VG.Length) && (YSize >= VY.Length) && (XSize >= VX.Length);
				PSize = VP.Length;
				QSize = VQ.Length;
				GSize = VG.Length;
				YSize = VY.Length;
				XSize = VX.Length;
				if (result)
				{
					SBUtils.__Global.SBMove(VP, 0, P, 0, PSize);
					SBUtils.__Global.SBMove(VQ, 0, Q, 0, QSize);
					SBUtils.__Global.SBMove(VG, 0, G, 0, GSize);
					SBUtils.__Global.SBMove(VY, 0, Y, 0, YSize);
					SBUtils.__Global.SBMove(VX, 0, X, 0, XSize);
				}
				return result;
			}
			finally
			{
				// Both trees are freed on every path, including the throwing ones.
				object __tmpSeq = Seq;
				SBUtils.__Global.FreeAndNil(ref __tmpSeq);
				object __tmpInner = Inner;
				SBUtils.__Global.FreeAndNil(ref __tmpInner);
			}
		}

		// Drops the DER sign byte of an INTEGER's content.
		private static byte[] TrimZero(byte[] V)
		{
			// A lone zero byte is kept, so the value zero stays one byte long. At most one leading
			// zero is dropped, and null becomes an empty array.
			if ((V != null) && (V.Length > 1) && (V[0] == 0))
			{
				byte[] R = new byte[V.Length - 1];
				System.Array.Copy(V, 1, R, 0, R.Length);
				return R;
			}
			return V ?? new byte[0];
		}
	}
}
