/*
 * Generates, encodes, decodes, signs with and verifies elliptic-curve keys given as raw big-endian
 * curve parameters. Key generation uses the SBMath big-integer routines. It converts the
 * parameters, draws a nonzero private scalar reduced by the order and multiplies the base point by
 * it; an external variant hands the work to a platform hook instead. EncodePrivateKey and
 * DecodePrivateKey turn a private scalar, public point and curve identifier into an ASN.1 sequence
 * and back, mapping identifiers to OIDs. SignEx and VerifyEx build a BouncyCastle curve through
 * MakeCurve and run its ECDSA signer. Methods that fill caller buffers report the sizes they need
 * and return false when the buffers are too small.
 */
using System;
using System.Runtime.InteropServices;
namespace SBECDSA
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Exception messages; SUnsupportedField is thrown by GenerateEx and MakeCurve when the
		/// field type or reduction polynomial is not handled.
		/// </summary>
		internal const string SInvalidECParameter = "Invalid EC parameter";
		internal const string SUnsupportedField = "Unsupported field";

		/// <summary>
		/// Field-type codes accepted as FldType: prime fields and binary (characteristic-two)
		/// fields; any other value is rejected when the curve or point routine is chosen.
		/// </summary>
		private const int SB_EC_FT_PRIME = 24577;
		private const int SB_EC_FT_BINARY = 24578;

		/// <summary>
		/// Curve identifiers that EncodePrivateKey maps to OIDs and DecodePrivateKey maps back;
		/// DecodePrivateKey reports -1 for an OID outside this set.
		/// </summary>
		private const int SB_EC_CURVE_SECP192R1 = 25097;
		private const int SB_EC_CURVE_SECP224R1 = 25099;
		private const int SB_EC_CURVE_SECP256R1 = 25101;
		private const int SB_EC_CURVE_SECP384R1 = 25102;
		private const int SB_EC_CURVE_SECP521R1 = 25103;
		private const int SB_EC_CURVE_SECT163K1 = 25108;
		private const int SB_EC_CURVE_SECT233K1 = 25113;
		private const int SB_EC_CURVE_SECT233R1 = 25114;
		private const int SB_EC_CURVE_SECT283K1 = 25116;
		private const int SB_EC_CURVE_SECT409K1 = 25118;
		private const int SB_EC_CURVE_SECT409R1 = 25119;
		private const int SB_EC_CURVE_SECT571K1 = 25120;
		private const int SB_EC_CURVE_X25519 = 25167;

		/// <summary>
		/// Creates a key pair: D is a nonzero random value reduced by N, and (Qx, Qy) is D times
		/// the base point (X, Y). Works as a two-call size query: when any of DSize, QxSize or
		/// QySize is smaller than needed, all three are set to the needed byte counts and false is
		/// returned without touching the buffers.
		/// </summary>
		public static bool GenerateEx(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FldType, int Fld, ref byte[] D, ref int DSize, ref byte[] Qx, ref int QxSize, ref byte[] Qy, ref int QySize)
		{
			bool result = false;
			SBUtils.__Global.IntCheckA();
			// A null N counts as length zero, so the bit count and NeededDSize come from an empty
			// buffer.
			int NLen = ((N != null) ? ((System.Array)N).Length : 0);
			// Bit count rounded up to whole bytes, e.g. a 233-bit N gives (233+7)>>3 = 30.
			int NeededDSize = SBUtils.__Global.BufferBitCount(N, 0, NLen) + 7 >> 3;
			int Len;
			int NeededQSize;

			if (FldType == SB_EC_FT_PRIME)
			{
				Len = ((P != null) ? ((System.Array)P).Length : 0);
				NeededQSize = SBUtils.__Global.BufferBitCount(P, 0, Len) + 7 >> 3;
			}
			else
			{
				Len = ((P != null) ? ((System.Array)P).Length : 0);
				// For a binary field P is the reduction polynomial, one bit longer than the field
				// degree, so one bit is dropped before rounding: a 234-bit P (degree 233) gives
				// (234+7-1)>>3 = 30 bytes per coordinate.
				NeededQSize = SBUtils.__Global.BufferBitCount(P, 0, Len) + 7 - 1 >> 3;
			}

			// Any one size being too small resets all three, so the caller can allocate every
			// buffer from a single failed call.
			if ((DSize < NeededDSize) || (QxSize < NeededQSize) || (QySize < NeededQSize))
			{
				DSize = NeededDSize;
				QxSize = NeededQSize;
				QySize = NeededQSize;
				return false;
			}

			// Every big integer is created before the try block so the finally block can destroy
			// all of them whichever step fails.
			SBMath.TLInt LX = default;
			SBMath.__Global.LCreate(out LX);
			SBMath.TLInt LY = default;
			SBMath.__Global.LCreate(out LY);
			SBMath.TLInt LA = default;
			SBMath.__Global.LCreate(out LA);
			SBMath.TLInt LB = default;
			SBMath.__Global.LCreate(out LB);
			SBMath.TLInt LN = default;
			SBMath.__Global.LCreate(out LN);
			SBMath.TLInt LP = default;
			SBMath.__Global.LCreate(out LP);
			SBMath.TLInt LD = default;
			SBMath.__Global.LCreate(out LD);
			SBMath.TLInt LQx = default;
			SBMath.__Global.LCreate(out LQx);
			SBMath.TLInt LQy = default;
			SBMath.__Global.LCreate(out LQy);
			SBMath.TLInt LRand = default;
			SBMath.__Global.LCreate(out LRand);

			try
			{
				// P and N are loaded as plain integers, while the coordinates and coefficients are
				// converted as field elements relative to LP, so LP must be filled first.
				Len = (P != null) ? ((System.Array)P).Length : 0;
				SBUtils.__Global.PointerToLInt(ref LP, P, Len);
				Len = (N != null) ? ((System.Array)N).Length : 0;
				SBUtils.__Global.PointerToLInt(ref LN, N, Len);
				SBECCommon.__Global.BufferToFieldElement(X, ref LX, LP);
				SBECCommon.__Global.BufferToFieldElement(Y, ref LY, LP);
				SBECCommon.__Global.BufferToFieldElement(A, ref LA, LP);
				SBECCommon.__Global.BufferToFieldElement(B, ref LB, LP);
				// Redraws until the reduced value is nonzero, so D is never zero; each draw has
				// the same length as LN before reduction by N.
				do
				{
					SBMath.__Global.LGenerate(ref LRand, LN.Length);
					SBMath.__Global.LModEx(LRand, LN, ref LD);
				}
				while (SBMath.__Global.LNull(LD));

				// Q = D times (X, Y), using the routine for the field type, with Fld passed
				// through unchanged. An unknown FldType throws here, after the size check has
				// already passed.
				if (FldType == SB_EC_FT_PRIME)
					SBECMath.__Global.ECPFpExpJA(LX, LY, LP, LA, LD, ref LQx, ref LQy, Fld);
				else if (FldType == SB_EC_FT_BINARY)
					SBECMath.__Global.ECPF2mPExpLDA(LX, LY, LA, LB, LP, LD, ref LQx, ref LQy, Fld);
				else
					throw new SBECMath.EElECError(SUnsupportedField);
				// Results are written only after the multiplication succeeded, so a thrown error
				// leaves D, Qx, Qy and their sizes as the caller passed them.
				SBUtils.__Global.LIntToPointerTrunc(LD, ref D, ref DSize);
				SBUtils.__Global.LIntToPointerTrunc(LQx, ref Qx, ref QxSize);
				SBUtils.__Global.LIntToPointerTrunc(LQy, ref Qy, ref QySize);
				result = true;
			}
			finally
			{
				// Runs on success and on exception alike; exceptions are not caught in this
				// method, so they reach the caller after cleanup.
				SBMath.__Global.LDestroy(ref LX);
				SBMath.__Global.LDestroy(ref LY);
				SBMath.__Global.LDestroy(ref LA);
				SBMath.__Global.LDestroy(ref LB);
				SBMath.__Global.LDestroy(ref LN);
				SBMath.__Global.LDestroy(ref LP);
				SBMath.__Global.LDestroy(ref LD);
				SBMath.__Global.LDestroy(ref LQx);
				SBMath.__Global.LDestroy(ref LQy);
				SBMath.__Global.LDestroy(ref LRand);
			}

			return result;
		}

		/// <summary>
		/// Same size protocol and outputs as GenerateEx, but the key comes from IntExternalGenerate
		/// working on copies of the inputs. Exceptions go to DefaultExceptionHandler: when it
		/// returns true the exception is rethrown, otherwise false is returned. As shown,
		/// IntExternalGenerate always throws, so the outcome depends on that handler.
		/// </summary>
		public static bool ExternalGenerateEx(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int CurveID, byte[] CurveOID, int FldType, int Fld, ref byte[] D, ref int DSize, ref byte[] Qx, ref int QxSize, ref byte[] Qy, ref int QySize)
		{
			bool result = default;
			try
			{
				SBUtils.__Global.IntCheckA();
				int NLen = ((N != null) ? ((System.Array)N).Length : 0);
				int NeededDSize = SBUtils.__Global.BufferBitCount(N, 0, NLen) + 7 >> 3;
				int Len;
				int NeededQSize;

				if (FldType == SB_EC_FT_PRIME)
				{
					Len = ((P != null) ? ((System.Array)P).Length : 0);
					NeededQSize = SBUtils.__Global.BufferBitCount(P, 0, Len) + 7 >> 3;
				}
				else
				{
					Len = ((P != null) ? ((System.Array)P).Length : 0);
					NeededQSize = SBUtils.__Global.BufferBitCount(P, 0, Len) + 7 - 1 >> 3;
				}

				if ((DSize < NeededDSize) || (QxSize < NeededQSize) || (QySize < NeededQSize))
				{
					DSize = NeededDSize;
					QxSize = NeededQSize;
					QySize = NeededQSize;
					return false;
				}

				byte[] TmpA = default;
				byte[] TmpB = default;
				byte[] TmpX = default;
				byte[] TmpY = default;
				byte[] TmpN = default;
				byte[] TmpP = default;
				byte[] TmpD = default;
				byte[] TmpQx = default;
				byte[] TmpQy = default;
				try
				{
					// The hook receives its own copies of the inputs, and every temporary is
					// released in the finally block whether or not it returns.
					TmpA = SBUtils.__Global.CloneArray(A);
					TmpB = SBUtils.__Global.CloneArray(B);
					TmpX = SBUtils.__Global.CloneArray(X);
					TmpY = SBUtils.__Global.CloneArray(Y);
					TmpN = SBUtils.__Global.CloneArray(N);
					TmpP = SBUtils.__Global.CloneArray(P);
					
					IntExternalGenerate(TmpA, TmpB, TmpX, TmpY, TmpN, TmpP, CurveID, CurveOID, FldType, Fld, out TmpD, out TmpQx, out TmpQy);

					// Output sizes come from the arrays the hook returned, not from the needed
					// sizes computed above.
					DSize = (TmpD != null) ? ((System.Array)TmpD).Length : 0;
					QxSize = (TmpQx != null) ? ((System.Array)TmpQx).Length : 0;
					QySize = (TmpQy != null) ? ((System.Array)TmpQy).Length : 0;
					SBStrUtils.__Global.CopyOrCloneArray(TmpD, 0, (TmpD != null) ? ((System.Array)TmpD).Length : 0, ref D);
					SBStrUtils.__Global.CopyOrCloneArray(TmpQx, 0, (TmpQx != null) ? ((System.Array)TmpQx).Length : 0, ref Qx);
					SBStrUtils.__Global.CopyOrCloneArray(TmpQy, 0, (TmpQy != null) ? ((System.Array)TmpQy).Length : 0, ref Qy);
					result = true;
				}
				finally
				{
					SBUtils.__Global.ReleaseArrays(
						ref TmpA, ref TmpB, ref TmpX, ref TmpY, ref TmpN, ref TmpP, ref TmpD, ref TmpQx, ref TmpQy);
				}
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				else
					result = false;
			}

			return result;
		}

		/// <summary>
		/// Writes a DER SEQUENCE of INTEGER 1, OCTET STRING D, context tag [0] holding the curve
		/// OID and context tag [1] holding a BIT STRING with the uncompressed point. The result of
		/// SaveToBuffer, which fills OutBuffer and OutSize, is returned.
		/// </summary>
		public static bool EncodePrivateKey(byte[] D, byte[] Qx, byte[] Qy, int Curve, ref byte[] OutBuffer, ref int OutSize)
		{
			byte[] Tmp = null;
			bool result = default;
			SBASN1Tree.TElASN1ConstrainedTag ASN1Cont = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				ASN1Cont.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
				// AddField(false) adds a simple tag and AddField(true) a constrained one; fields
				// are added in the order they appear in the encoded sequence.
				SBASN1Tree.TElASN1SimpleTag ASN1Simple = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1Cont.GetField(ASN1Cont.AddField(false)));
				ASN1Simple.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
				// Version number, stored as a single byte.
				ASN1Simple.Content = SBUtils.__Global.GetByteArrayFromByte(1);

				// Encode D value.
				ASN1Simple = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1Cont.GetField(ASN1Cont.AddField(false)));
				ASN1Simple.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;

				// D is copied byte for byte with no padding or leading-zero handling; a null D
				// gives an empty octet string.
				SBUtils.__Global.SetLength(ref Tmp, (D != null) ? ((System.Array)D).Length : 0);
				SBUtils.__Global.SBMove(D, 0, Tmp, 0, (D != null) ? ((System.Array)D).Length : 0);
				ASN1Simple.Content = SBUtils.__Global.CloneArray(Tmp);


				// Add OID
				SBASN1Tree.TElASN1ConstrainedTag ASN1InnerCont = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(
					ASN1Cont.GetField(ASN1Cont.AddField(true)));
				ASN1InnerCont.TagId = SBASN1.__Global.SB_ASN1_A0;

				ASN1Simple = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1InnerCont.GetField(ASN1InnerCont.AddField(false)));
				ASN1Simple.TagId = SBASN1.__Global.SB_ASN1_OBJECT;

				// Curve values matched by none of the branches leave the OID tag without content
				// assigned here.
				switch (Curve)
				{
					case SB_EC_CURVE_SECP256R1:
						ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECP256R1);
						break;
					case SB_EC_CURVE_SECP384R1:
						ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECP384R1);
						break;
					case SB_EC_CURVE_SECP521R1:
						ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECP521R1);
						break;
					default:
						switch (Curve)
						{
							case SB_EC_CURVE_SECT233K1:
								ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT233K1);
								break;
							case SB_EC_CURVE_SECT233R1:
								ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT233R1);
								break;
							case SB_EC_CURVE_SECT283K1:
								ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT283K1);
								break;
							case SB_EC_CURVE_SECT409K1:
								ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT409K1);
								break;
							case SB_EC_CURVE_SECT409R1:
								ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT409R1);
								break;
							case SB_EC_CURVE_SECT571K1:
								ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT571K1);
								break;
							case SB_EC_CURVE_X25519:
								ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_CURVE25519);
								break;
							default:
								switch (Curve)
								{
									case SB_EC_CURVE_SECP192R1:
										ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECP192R1);
										break;
									case SB_EC_CURVE_SECP224R1:
										ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECP224R1);
										break;
									case SB_EC_CURVE_SECT163K1:
										ASN1Simple.Content = SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT163K1);
										break;
								}
								break;
						}
						break;
				}

				// Add PublicKey
				ASN1InnerCont = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ASN1Cont.GetField(ASN1Cont.AddField(true)));
				ASN1InnerCont.TagId = SBASN1.__Global.SB_ASN1_A1;
				ASN1Simple = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1InnerCont.GetField(ASN1InnerCont.AddField(false)));

				SBUtils.__Global.SetLength(
					ref Tmp, ((Qx != null) ? ((System.Array)Qx).Length : 0) + ((Qy != null) ? ((System.Array)Qy).Length : 0) + 2);
				
				// Content is a leading 0 byte (which DecodePrivateKey skips), the 4 prefix of an
				// uncompressed point, then Qx and Qy; 32-byte coordinates give 66 bytes.
				Tmp[0] = 0;
				Tmp[1] = 4;
				SBUtils.__Global.SBMove(Qx, 0, Tmp, 2, (Qx != null) ? ((System.Array)Qx).Length : 0);
				SBUtils.__Global.SBMove(Qy, 0, Tmp, 2 + ((Qx != null) ? ((System.Array)Qx).Length : 0), (Qy != null) ? ((System.Array)Qy).Length : 0);
				ASN1Simple.TagId = SBASN1.__Global.SB_ASN1_BITSTRING;
				ASN1Simple.Content = SBUtils.__Global.CloneArray(Tmp);

				result = ASN1Cont.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				// FreeAndNil takes an object by reference, so the tag passes through a temporary
				// and ASN1Cont is reassigned from it.
				object Temp = ASN1Cont;
				SBUtils.__Global.FreeAndNil(ref Temp);
				ASN1Cont = (SBASN1Tree.TElASN1ConstrainedTag)Temp;
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}

			return result;
		}

		/// <summary>
		/// Reads the structure EncodePrivateKey writes; failed structure checks throw
		/// EElBasicCryptoError with an empty message. DSize, QxSize and QySize are always
		/// overwritten with the decoded lengths. Bytes are copied only when every buffer size was
		/// large enough, and that is the return value, so a first call with zero sizes acts as a
		/// size query. Curve is set only on a successful copy.
		/// </summary>
		public static bool DecodePrivateKey(byte[] Buffer, ref byte[] D, ref int DSize, ref byte[] Qx, ref int QxSize, ref byte[] Qy, ref int QySize, ref int Curve)
		{
			SBASN1Tree.TElASN1ConstrainedTag ASN1InnerCont2 = null;
			SBASN1Tree.TElASN1ConstrainedTag ASN1InnerCont = null;
			int Offset = 0;
			bool result = false;
			SBASN1Tree.TElASN1ConstrainedTag ASN1Cont = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// The loaded tree is a wrapper whose first field must be the constrained SEQUENCE
				// itself.
				if (!ASN1Cont.LoadFromBuffer(Buffer))
					throw new SBUtils.EElBasicCryptoError("");
				
				if ((ASN1Cont.Count < 1) ||
					(ASN1Cont.GetField(0).TagId != SBASN1.__Global.SB_ASN1_SEQUENCE) ||
					(!ASN1Cont.GetField(0).IsConstrained))
					throw new SBUtils.EElBasicCryptoError("");
				
				SBASN1Tree.TElASN1ConstrainedTag ASN1InternalCont = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ASN1Cont.GetField(0));

				// Requires at least the version INTEGER and the OCTET STRING D; the optional [0]
				// and [1] tags may follow in any order.
				if ((!ASN1InternalCont.CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true)) || (ASN1InternalCont.Count < 2) ||
					(!ASN1InternalCont.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false)) ||
					(!ASN1InternalCont.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false)))
					throw new SBUtils.EElBasicCryptoError("");

				int DataSize = 0;
				int OffsetSize = 0;

				if (ASN1InternalCont.Count > 2)
				{
					int I = ASN1InternalCont.Count - 1;
					int J = 2;

					if (J <= I)
					{
						I = I + 1;
						do
						{
							if (ASN1InternalCont.GetField(J).CheckType(SBASN1.__Global.SB_ASN1_A1, true))
							{
								ASN1InnerCont2 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ASN1InternalCont.GetField(J));
								if (ASN1InnerCont2.Count != 0)
								{
									byte[] PubContent = (SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1InnerCont2.GetField(0))).Content;
									DataSize = (PubContent != null) ? ((System.Array)PubContent).Length : 0;
									// Example: content 00 04 plus two 32-byte coordinates is 66
									// bytes; skipping the 0 gives Offset 1 and DataSize 65, then
									// the 4 gives DataSize (65-1)>>1 = 32 and Offset 2. Without
									// the 4 prefix DataSize stays 0 and no point is returned.
									if ((DataSize > 0) && (PubContent[0] == 0))
									{
										Offset = 1;
										DataSize = DataSize - 1;
									}
									else
										Offset = 0;
									
									if ((DataSize > 0) && (PubContent[Offset] == 4))
									{
										DataSize = DataSize - 1 >> 1;
										Offset = Offset + 1;
									}
									else
										DataSize = 0;
								}
							}
							if (ASN1InternalCont.GetField(J).CheckType(SBASN1.__Global.SB_ASN1_A0, true))
							{
								ASN1InnerCont = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ASN1InternalCont.GetField(J));
								// OffsetSize only records the OID length, so later code knows
								// whether an OID is there to match.
								if (ASN1InnerCont.Count != 0)
									OffsetSize = ((SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1InnerCont.GetField(0))).Content != null) ? ((System.Array)(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1InnerCont.GetField(0))).Content).Length : 0;
								else
									OffsetSize = 0;
							}

							J++;
						}
						while (J != I);
					}
				}

				byte[] DContent = (SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1InternalCont.GetField(1))).Content;
				int DLen = (DContent != null) ? ((System.Array)DContent).Length : 0;

				int I1;
				// A leading 0 byte of D is dropped, e.g. a 33-byte content starting with 0 yields
				// 32 bytes read from index 1.
				if ((DLen > 0) && (DContent[0] == 0))
				{
					I1 = 1;
					DLen = DLen - 1;
				}
				else
					I1 = 0;

				// Sizes are written back below whether or not the buffers are large enough.
				if ((DSize < DLen) || (QxSize < DataSize) || (QySize < DataSize))
					result = false;
				else
					result = true;

				DSize = DLen;
				QxSize = DataSize;
				QySize = DataSize;
				
				if (result)
				{
					SBUtils.__Global.SBMove((SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1InternalCont.GetField(1))).Content, I1, D, 0, DSize);
					// When no usable point was found QxSize is 0, and Qx and Qy are left
					// untouched.
					if (QxSize > 0)
					{
						SBUtils.__Global.SBMove((SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1InnerCont2.GetField(0))).Content,
							Offset, Qx, 0, QxSize);
						// Qy is read directly after Qx in the same content, using the same half
						// length.
						SBUtils.__Global.SBMove(
							(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1InnerCont2.GetField(0))).Content, Offset + QxSize, Qy, 0, QySize);
					}

					// Each known OID is compared over its own length against the start of the
					// content; the first match sets Curve, otherwise it stays -1.
					Curve = -1;
					if (OffsetSize > 0)
					{
						byte[] Tmp = (SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ASN1InnerCont.GetField(0))).Content;
						if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECP192R1), 0, Tmp, 0,
								SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECP192R1)))
							Curve = SB_EC_CURVE_SECP192R1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECP256R1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECP256R1)))
							Curve = SB_EC_CURVE_SECP256R1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECT163K1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT163K1)))
							Curve = SB_EC_CURVE_SECT163K1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECP224R1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECP224R1)))
							Curve = SB_EC_CURVE_SECP224R1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECT233K1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT233K1)))
							Curve = SB_EC_CURVE_SECT233K1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECT233R1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT233R1)))
							Curve = SB_EC_CURVE_SECT233R1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECT283K1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT283K1)))
							Curve = SB_EC_CURVE_SECT283K1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECP384R1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECP384R1)))
							Curve = SB_EC_CURVE_SECP384R1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECT409K1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT409K1)))
							Curve = SB_EC_CURVE_SECT409K1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECT409R1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT409R1)))
							Curve = SB_EC_CURVE_SECT409R1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECP521R1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECP521R1)))
							Curve = SB_EC_CURVE_SECP521R1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_SECT571K1), 0, Tmp,
									 0, SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT571K1)))
							Curve = SB_EC_CURVE_SECT571K1;
						else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_EC_CURVE25519), 0, Tmp, 0,
									 SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_CURVE25519)))
							Curve = SB_EC_CURVE_X25519;
					}
				}
			}
			finally
			{
				object Temp = ASN1Cont;
				SBUtils.__Global.FreeAndNil(ref Temp);
				ASN1Cont = (SBASN1Tree.TElASN1ConstrainedTag)Temp;
			}

			return result;
		}

		public static bool ExternalGenerationSupported()
		{
			// Always false, matching IntExternalGenerate, which throws on every call.
			return false;
		}

		// External/HW crypto
		internal static void IntExternalGenerate(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int CurveID, byte[] CurveOID, int FldType, int Fld, out byte[] D, out byte[] Qx, out byte[] Qy)
		{
			// Throws on every call; ExternalGenerateEx passes this through
			// DefaultExceptionHandler.
			throw new SBUtils.EElNotImplementedError("Method not implemented for the active platform: SBECDSA.IntExternalGenerate()");
		}

		// Builds the curve from the raw parameters: a prime field takes P as the modulus; a binary
		// field takes P as the reduction polynomial, whose degree is m and whose other set bits
		// (besides bit 0) give the trinomial or pentanomial exponents.
		private static Org.BouncyCastle.Math.EC.ECCurve MakeCurve(byte[] A, byte[] B, byte[] N, byte[] P, int FldType)
		{
			// All inputs are read as unsigned big-endian magnitudes, so a set high bit never makes
			// a value negative.
			Org.BouncyCastle.Math.BigInteger BA = new Org.BouncyCastle.Math.BigInteger(1, A);
			Org.BouncyCastle.Math.BigInteger BB = new Org.BouncyCastle.Math.BigInteger(1, B);
			Org.BouncyCastle.Math.BigInteger BN = new Org.BouncyCastle.Math.BigInteger(1, N);
			Org.BouncyCastle.Math.BigInteger BP = new Org.BouncyCastle.Math.BigInteger(1, P);
			if (FldType == SB_EC_FT_PRIME)
				return new Org.BouncyCastle.Math.EC.FpCurve(BP, BA, BB, BN, Org.BouncyCastle.Math.BigInteger.One);
			if (FldType == SB_EC_FT_BINARY)
			{
				// Degree of the polynomial: a 234-bit P describes degree 233.
				int M = BP.BitLength - 1;
				int[] Ks = new int[3];
				int Count = 0;
				// Middle exponents are collected from highest to lowest, so Ks ends up descending;
				// a fourth one throws.
				for (int I = M - 1; I > 0; I--)
				{
					if (BP.TestBit(I))
					{
						if (Count == 3)
							throw new SBECMath.EElECError(SUnsupportedField);
						Ks[Count++] = I;
					}
				}
				// One middle term is a trinomial. Three are passed in ascending order, e.g.
				// x^163+x^7+x^6+x^3+1 gives Ks = {7, 6, 3} and passes 3, 6, 7.
				if (Count == 1)
					return new Org.BouncyCastle.Math.EC.F2mCurve(M, Ks[0], BA, BB, BN, Org.BouncyCastle.Math.BigInteger.One);
				if (Count == 3)
					return new Org.BouncyCastle.Math.EC.F2mCurve(M, Ks[2], Ks[1], Ks[0], BA, BB, BN, Org.BouncyCastle.Math.BigInteger.One);
			}
			// Reached for any other FldType and for binary polynomials with zero or two middle
			// terms.
			throw new SBECMath.EElECError(SUnsupportedField);
		}

		/// <summary>
		/// Writes Value big-endian, left-padded with zeros to exactly Size bytes: a 31-byte value
		/// with Size 32 lands at index 1 after index 0 is cleared. Value must fit in Size bytes and
		/// Dest must hold at least Size bytes.
		/// </summary>
		private static void WriteFixed(Org.BouncyCastle.Math.BigInteger Value, byte[] Dest, int Size)
		{
			byte[] V = Value.ToByteArrayUnsigned();
			Array.Clear(Dest, 0, Size);
			Array.Copy(V, 0, Dest, Size - V.Length, V.Length);
		}

		/// <summary>
		/// ECDSA signature of Hash with the private scalar D over the curve (A, B, base point
		/// (X, Y), order N, field P of type FldType). The hash is cut to the bit length of N as
		/// X9.62 prescribes; Flags (1 for the plain BSI format, 0 for DER) only concerns how the
		/// caller frames r and s, both of which are written at the byte length of N. When R or S is
		/// missing or smaller than that, only RSize and SSize are set, and false is returned.
		/// </summary>
		public static bool SignEx(byte[] Hash, byte[] D, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FldType, int Fld, int Flags, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			// Byte length of N, e.g. a 521-bit N gives (521+7)>>3 = 66 bytes for each of r and s.
			int NLen = SBUtils.__Global.BufferBitCount(N, 0, (N != null) ? N.Length : 0) + 7 >> 3;
			// Both the array lengths and the declared sizes must reach NLen; a null array counts
			// as too small.
			if ((R == null) || (S == null) || (R.Length < NLen) || (S.Length < NLen) || (RSize < NLen) || (SSize < NLen))
			{
				RSize = NLen;
				SSize = NLen;
				return false;
			}
			// An unsupported field throws from MakeCurve; SignEx does not catch it.
			Org.BouncyCastle.Math.EC.ECCurve Curve = MakeCurve(A, B, N, P, FldType);
			Org.BouncyCastle.Math.EC.ECPoint G = Curve.CreatePoint(new Org.BouncyCastle.Math.BigInteger(1, X), new Org.BouncyCastle.Math.BigInteger(1, Y));
			Org.BouncyCastle.Crypto.Parameters.ECDomainParameters Domain = new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(Curve, G, new Org.BouncyCastle.Math.BigInteger(1, N));
			Org.BouncyCastle.Crypto.Signers.ECDsaSigner Signer = new Org.BouncyCastle.Crypto.Signers.ECDsaSigner();
			Signer.Init(true, new Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters(new Org.BouncyCastle.Math.BigInteger(1, D), Domain));
			// A null hash is signed as an empty one.
			Org.BouncyCastle.Math.BigInteger[] RS = Signer.GenerateSignature(Hash ?? new byte[0]);
			// r and s are below N, so they fit the NLen bytes WriteFixed pads them to.
			WriteFixed(RS[0], R, NLen);
			WriteFixed(RS[1], S, NLen);
			RSize = NLen;
			SSize = NLen;
			return true;
		}

		/// <summary>
		/// Checks the ECDSA signature (R, S) of Hash against the public point (Qx, Qy) over the
		/// curve described as for SignEx. A point off the curve or a malformed parameter gives
		/// false.
		/// </summary>
		public static bool VerifyEx(byte[] Hash, byte[] Qx, byte[] Qy, byte[] R, byte[] S, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FldType, int Fld, int Flags)
		{
			try
			{
				// Same domain construction as SignEx; in addition, Q is checked against the curve.
				Org.BouncyCastle.Math.EC.ECCurve Curve = MakeCurve(A, B, N, P, FldType);
				Org.BouncyCastle.Math.EC.ECPoint G = Curve.CreatePoint(new Org.BouncyCastle.Math.BigInteger(1, X), new Org.BouncyCastle.Math.BigInteger(1, Y));
				Org.BouncyCastle.Crypto.Parameters.ECDomainParameters Domain = new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(Curve, G, new Org.BouncyCastle.Math.BigInteger(1, N));
				// ValidatePoint throws ArgumentException for coordinates off the curve, which the
				// catch below turns into false.
				Org.BouncyCastle.Math.EC.ECPoint Q = Curve.ValidatePoint(new Org.BouncyCastle.Math.BigInteger(1, Qx), new Org.BouncyCastle.Math.BigInteger(1, Qy));
				Org.BouncyCastle.Crypto.Signers.ECDsaSigner Verifier = new Org.BouncyCastle.Crypto.Signers.ECDsaSigner();
				Verifier.Init(false, new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(Q, Domain));
				// R and S are read as unsigned big-endian, so leading zero padding from WriteFixed
				// does not change their value.
				return Verifier.VerifySignature(Hash ?? new byte[0], new Org.BouncyCastle.Math.BigInteger(1, R), new Org.BouncyCastle.Math.BigInteger(1, S));
			}
			catch (ArgumentException)
			{
				// Only ArgumentException is turned into false; other exceptions reach the caller.
				return false;
			}
		}
	}
}
