// Lost class of SBAlgorithmIdentifier, written anew: the id-ecPublicKey algorithm identifier with
// its ECParameters (RFC 3279 / SEC 1): a named curve OID, implicitlyCA (NULL), or a specified
// curve (prime or characteristic-two field, curve coefficients, base point, order, cofactor and
// optional hash).
using System;
using SBASN1Tree;

namespace SBAlgorithmIdentifier
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElECAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		// 1.2.840.10045.1.1 prime-field, 1.2.840.10045.1.2 characteristic-two-field and its bases.
		static readonly byte[] OIDPrimeField = { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x01 };
		static readonly byte[] OIDCharTwoField = { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x02 };
		static readonly byte[] OIDGnBasis = { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x02, 0x03, 0x01 };
		static readonly byte[] OIDTpBasis = { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x02, 0x03, 0x02 };
		static readonly byte[] OIDPpBasis = { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x02, 0x03, 0x03 };

		/// <summary>
		/// LoadParameters sets FieldTypeFp for the prime-field OID and FieldTypeF2m for the
		/// characteristic-two OID. SaveParameters writes the characteristic-two form only for
		/// FieldTypeF2m and the prime form for any other value.
		/// </summary>
		internal const int FieldTypeFp = 24577;
		internal const int FieldTypeF2m = 24578;

		/// <summary>
		/// FCurve holds the named-curve OID content. SaveParameters picks the parameter form from
		/// the two flags below: implicitlyCA when FImplicitCurve is set, even if FSpecifiedCurve is
		/// also set; otherwise a specified curve when FSpecifiedCurve is set; otherwise the named
		/// OID.
		/// </summary>
		internal byte[] FCurve;
		internal bool FImplicitCurve;
		internal bool FSpecifiedCurve;
		internal int FFieldType;
		internal int FHashAlgorithm;
		internal byte[] FP;
		/// <summary>
		/// FM and FK1..FK3 come from the characteristic-two parameters. On save, FK2 and FK3 both
		/// zero selects the trinomial basis.
		/// </summary>
		internal int FM;
		internal int FK1;
		internal int FK2;
		internal int FK3;
		internal int FK4;
		internal byte[] FA;
		internal byte[] FB;
		/// <summary>
		/// Holds the seed BIT STRING content without its leading unused-bits byte; LoadParameters
		/// resets it to empty when there is no seed.
		/// </summary>
		internal byte[] FSeed;
		/// <summary>
		/// FX and FY are read only by SaveParameters, and only when FBase is empty, to build an
		/// uncompressed point.
		/// </summary>
		internal byte[] FBase;
		internal byte[] FX;
		internal byte[] FY;
		internal byte[] FN;
		internal int FH;
		/// <summary>
		/// LoadParameters derives both flags from the first byte of the loaded base point.
		/// </summary>
		internal bool FCompressPoints;
		internal bool FHybridPoints;
		/// <summary>
		/// Set from the input, but SaveParameters does not write it: it writes version 2 when a
		/// hash is present and 1 otherwise.
		/// </summary>
		internal int FVersion;

		/// <summary>
		/// The defaults give the named-curve form with an empty OID, a prime field, no hash (32767
		/// is the value SaveParameters treats as none) and cofactor 1.
		/// </summary>
		public TElECAlgorithmIdentifier() : base()
		{
			this.AlgorithmOID = (byte[])SBConstants.__Global.SB_OID_EC_KEY;
			FCurve = SBUtils.__Global.EmptyArray();
			FFieldType = FieldTypeFp;
			FHashAlgorithm = 32767;
			FH = 1;
			FVersion = 1;
		}

		/// <summary>
		/// Returns field Index as a primitive tag with id TagId. An index past the end or a wrong
		/// type throws, so a malformed structure fails instead of reading the wrong field.
		/// </summary>
		static TElASN1SimpleTag Simple(TElASN1ConstrainedTag Tag, int Index, byte TagId)
		{
			if (Index >= Tag.Count || !Tag.GetField(Index).CheckType(TagId, false))
				throw new EElAlgorithmIdentifierError(__Global.SInvalidAlgorithmParameters);
			return TElASN1CustomTag.AsSimpleTag(Tag.GetField(Index));
		}

		/// <summary>
		/// Same check as Simple, but for a constructed SEQUENCE (0x30).
		/// </summary>
		static TElASN1ConstrainedTag Sequence(TElASN1ConstrainedTag Tag, int Index)
		{
			if (Index >= Tag.Count || !Tag.GetField(Index).CheckType(0x30, true))
				throw new EElAlgorithmIdentifierError(__Global.SInvalidAlgorithmParameters);
			return TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Index));
		}

		/// <summary>
		/// Tag is the AlgorithmIdentifier SEQUENCE and field 1 holds its parameters: an OID, a
		/// NULL, or an ECParameters SEQUENCE. Anything else makes Sequence throw.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			FImplicitCurve = false;
			FSpecifiedCurve = false;
			// With no parameters both flags end up false and FCurve keeps its old value, so the
			// identifier saves as a named curve.
			if (Tag.Count < 2)
				return;
			TElASN1CustomTag Params = Tag.GetField(1);
			if (Params.CheckType(0x06, false))
			{
				FCurve = TElASN1CustomTag.AsSimpleTag(Params).Content;
				return;
			}
			if (Params.CheckType(0x05, false))
			{
				FImplicitCurve = true;
				return;
			}
			TElASN1ConstrainedTag Spec = Sequence(Tag, 1);
			FSpecifiedCurve = true;
			FVersion = SBASN1Tree.__Global.ASN1ReadInteger(Simple(Spec, 0, 0x02));

			TElASN1ConstrainedTag FieldID = Sequence(Spec, 1);
			byte[] FieldOID = Simple(FieldID, 0, 0x06).Content;
			if (SBUtils.__Global.CompareContent(FieldOID, OIDPrimeField))
			{
				FFieldType = FieldTypeFp;
				FP = __Global.ReadASN1TagData(Simple(FieldID, 1, 0x02));
			}
			else if (SBUtils.__Global.CompareContent(FieldOID, OIDCharTwoField))
			{
				FFieldType = FieldTypeF2m;
				TElASN1ConstrainedTag Char2 = Sequence(FieldID, 1);
				FM = SBASN1Tree.__Global.ASN1ReadInteger(Simple(Char2, 0, 0x02));
				byte[] Basis = Simple(Char2, 1, 0x06).Content;
				// A trinomial reads one integer into FK1, a pentanomial reads three into FK1..FK3,
				// and a Gaussian basis reads none. Any other basis OID throws.
				FK1 = 0; FK2 = 0; FK3 = 0; FK4 = 0;
				if (SBUtils.__Global.CompareContent(Basis, OIDTpBasis))
					FK1 = SBASN1Tree.__Global.ASN1ReadInteger(Simple(Char2, 2, 0x02));
				else if (SBUtils.__Global.CompareContent(Basis, OIDPpBasis))
				{
					TElASN1ConstrainedTag Penta = Sequence(Char2, 2);
					FK1 = SBASN1Tree.__Global.ASN1ReadInteger(Simple(Penta, 0, 0x02));
					FK2 = SBASN1Tree.__Global.ASN1ReadInteger(Simple(Penta, 1, 0x02));
					FK3 = SBASN1Tree.__Global.ASN1ReadInteger(Simple(Penta, 2, 0x02));
				}
				else if (!SBUtils.__Global.CompareContent(Basis, OIDGnBasis))
					throw new EElAlgorithmIdentifierError(__Global.SUnsupportedAlgorithmParameters);
			}
			else
				throw new EElAlgorithmIdentifierError(__Global.SUnsupportedAlgorithmParameters);

			TElASN1ConstrainedTag Curve = Sequence(Spec, 2);
			FA = Simple(Curve, 0, 0x04).Content;
			FB = Simple(Curve, 1, 0x04).Content;
			FSeed = SBUtils.__Global.EmptyArray();
			// The seed is optional and is taken only when the third curve field is a BIT STRING.
			if (Curve.Count > 2 && Curve.GetField(2).CheckType(0x03, false))
			{
				// The BIT STRING's first content byte counts the unused bits.
				byte[] Bits = TElASN1CustomTag.AsSimpleTag(Curve.GetField(2)).Content;
				// For example, content {00, AA, BB} gives the seed {AA, BB}. Empty content leaves
				// the seed empty.
				if (Bits != null && Bits.Length > 0)
					FSeed = SBUtils.__Global.CloneArray(Bits, 1, Bits.Length - 1);
			}

			FBase = Simple(Spec, 3, 0x04).Content;
			// In SEC 1 point encoding, a first byte of 02 or 03 marks a compressed point and 06 or
			// 07 a hybrid one.
			FCompressPoints = FBase != null && FBase.Length > 0 && (FBase[0] == 2 || FBase[0] == 3);
			FHybridPoints = FBase != null && FBase.Length > 0 && (FBase[0] == 6 || FBase[0] == 7);
			FN = __Global.ReadASN1TagData(Simple(Spec, 4, 0x02));
			FH = 1;
			// The cofactor is optional, so the hash SEQUENCE sits at index 5 or 6. For example,
			// with six fields where field 5 is a SEQUENCE, FH stays 1 and the hash is read from
			// index 5.
			int Index = 5;
			if (Spec.Count > Index && Spec.GetField(Index).CheckType(0x02, false))
			{
				FH = SBASN1Tree.__Global.ASN1ReadInteger(Spec.GetField(Index));
				Index++;
			}
			if (Spec.Count > Index && Spec.GetField(Index).CheckType(0x30, true))
			{
				TElASN1ConstrainedTag Hash = TElASN1CustomTag.AsConstrainedTag(Spec.GetField(Index));
				FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Simple(Hash, 0, 0x06).Content);
			}
		}

		/// <summary>
		/// Appends a new primitive child with the given id; the caller sets its content afterwards.
		/// </summary>
		static TElASN1SimpleTag AddSimple(TElASN1ConstrainedTag Tag, byte TagId)
		{
			TElASN1SimpleTag Result = TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			Result.TagId = TagId;
			return Result;
		}

		static TElASN1ConstrainedTag AddSequence(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag Result = TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			Result.TagId = 0x30;
			return Result;
		}

		static void AddInteger(TElASN1ConstrainedTag Tag, int Value)
		{
			// ToByteArray gives minimal little-endian two's complement, and reversing it gives the
			// big-endian DER form. For example, 128 becomes {80, 00}, reversed to {00, 80}, so the
			// value stays positive; 1 becomes {01}.
			byte[] Content = new System.Numerics.BigInteger(Value).ToByteArray();
			Array.Reverse(Content);
			AddSimple(Tag, 0x02).Content = Content;
		}

		/// <summary>
		/// Writes the fields in the order LoadParameters reads them, so saved output can be loaded
		/// back.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			if (FImplicitCurve)
			{
				AddSimple(Tag, 0x05);
				return;
			}
			if (!FSpecifiedCurve)
			{
				AddSimple(Tag, 0x06).Content = FCurve;
				return;
			}
			TElASN1ConstrainedTag Spec = AddSequence(Tag);
			// A hash is written only when it is not 32767 and maps to a non-empty OID. This also
			// selects version 2 instead of 1.
			bool WithHash = FHashAlgorithm != 32767 && SBUtils.__Global.GetLength(SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm)) > 0;
			AddInteger(Spec, WithHash ? 2 : 1);

			TElASN1ConstrainedTag FieldID = AddSequence(Spec);
			if (FFieldType == FieldTypeF2m)
			{
				AddSimple(FieldID, 0x06).Content = OIDCharTwoField;
				TElASN1ConstrainedTag Char2 = AddSequence(FieldID);
				AddInteger(Char2, FM);
				// A Gaussian basis is never written, so one loaded from input is saved as a
				// trinomial with FK1 = 0.
				if (FK2 == 0 && FK3 == 0)
				{
					AddSimple(Char2, 0x06).Content = OIDTpBasis;
					AddInteger(Char2, FK1);
				}
				else
				{
					AddSimple(Char2, 0x06).Content = OIDPpBasis;
					TElASN1ConstrainedTag Penta = AddSequence(Char2);
					AddInteger(Penta, FK1);
					AddInteger(Penta, FK2);
					AddInteger(Penta, FK3);
				}
			}
			else
			{
				AddSimple(FieldID, 0x06).Content = OIDPrimeField;
				// P and N are byte arrays, so they go through WriteASN1TagData rather than
				// AddInteger.
				__Global.WriteASN1TagData(AddSimple(FieldID, 0x02), FP);
			}

			TElASN1ConstrainedTag Curve = AddSequence(Spec);
			AddSimple(Curve, 0x04).Content = FA;
			AddSimple(Curve, 0x04).Content = FB;
			if (SBUtils.__Global.GetLength(FSeed) > 0)
				AddSimple(Curve, 0x03).Content = SBUtils.__Global.SBConcatArrays(new byte[] { 0 }, FSeed);

			byte[] BasePoint = FBase;
			// For example, an empty FBase with FX {01} and FY {02} writes {04, 01, 02}.
			if (SBUtils.__Global.GetLength(BasePoint) == 0 && SBUtils.__Global.GetLength(FX) > 0)
				BasePoint = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.SBConcatArrays(new byte[] { 4 }, FX), FY);
			AddSimple(Spec, 0x04).Content = BasePoint;
			__Global.WriteASN1TagData(AddSimple(Spec, 0x02), FN);
			// The cofactor is always written, even when it is 1, although LoadParameters treats it
			// as optional.
			AddInteger(Spec, FH);
			if (WithHash)
			{
				TElASN1ConstrainedTag Hash = AddSequence(Spec);
				AddSimple(Hash, 0x06).Content = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			}
		}

		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			// Accepts only SB_OID_EC_KEY.
			return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_KEY);
		}

		internal override bool GetIsSignatureAlgorithm()
		{
			// The identifier reports only a public-key role.
			return false;
		}

		internal override bool GetIsPublicKeyAlgorithm()
		{
			return true;
		}

		internal override bool GetIsEncryptionAlgorithm()
		{
			return false;
		}

		public override void Assign(TElAlgorithmIdentifier Source)
		{
			// Base fields are assigned first; the source must then be a TElECAlgorithmIdentifier
			// or an exception is thrown.
			base.Assign(Source);
			TElECAlgorithmIdentifier Src = Source as TElECAlgorithmIdentifier;
			if (Src == null)
				throw new EElAlgorithmIdentifierError(__Global.SInvalidAlgorithmIdentifier);
			// Array fields go through CloneArray and scalars are copied directly.
			FCurve = SBUtils.__Global.CloneArray(Src.FCurve);
			FImplicitCurve = Src.FImplicitCurve;
			FSpecifiedCurve = Src.FSpecifiedCurve;
			FFieldType = Src.FFieldType;
			FHashAlgorithm = Src.FHashAlgorithm;
			FP = SBUtils.__Global.CloneArray(Src.FP);
			FM = Src.FM;
			FK1 = Src.FK1;
			FK2 = Src.FK2;
			FK3 = Src.FK3;
			FK4 = Src.FK4;
			FA = SBUtils.__Global.CloneArray(Src.FA);
			FB = SBUtils.__Global.CloneArray(Src.FB);
			FSeed = SBUtils.__Global.CloneArray(Src.FSeed);
			FBase = SBUtils.__Global.CloneArray(Src.FBase);
			FX = SBUtils.__Global.CloneArray(Src.FX);
			FY = SBUtils.__Global.CloneArray(Src.FY);
			FN = SBUtils.__Global.CloneArray(Src.FN);
			FH = Src.FH;
			FCompressPoints = Src.FCompressPoints;
			FHybridPoints = Src.FHybridPoints;
			FVersion = Src.FVersion;
		}

		/// <summary>Length of the DER encoding of this identifier.</summary>
		public int EstimateOutputSize()
		{
			byte[] Buffer = null;
			int Size = 0;
			// Passes a null buffer with size 0 and returns the length that SaveToBuffer leaves in
			// Size.
			SaveToBuffer(ref Buffer, ref Size);
			return Size;
		}

		/// <summary>
		/// The array setters store values through CloneArray, while the getters return the field
		/// itself.
		/// </summary>
		public byte[] Curve { get { return FCurve; } set { FCurve = SBUtils.__Global.CloneArray(value); } }
		public bool ImplicitCurve { get { return FImplicitCurve; } set { FImplicitCurve = value; } }
		public bool SpecifiedCurve { get { return FSpecifiedCurve; } set { FSpecifiedCurve = value; } }
		public int FieldType { get { return FFieldType; } set { FFieldType = value; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public byte[] P { get { return FP; } set { FP = SBUtils.__Global.CloneArray(value); } }
		public int M { get { return FM; } set { FM = value; } }
		public int K1 { get { return FK1; } set { FK1 = value; } }
		public int K2 { get { return FK2; } set { FK2 = value; } }
		public int K3 { get { return FK3; } set { FK3 = value; } }
		public int K4 { get { return FK4; } set { FK4 = value; } }
		public byte[] A { get { return FA; } set { FA = SBUtils.__Global.CloneArray(value); } }
		public byte[] B { get { return FB; } set { FB = SBUtils.__Global.CloneArray(value); } }
		public byte[] Seed { get { return FSeed; } set { FSeed = SBUtils.__Global.CloneArray(value); } }
		public byte[] Base { get { return FBase; } set { FBase = SBUtils.__Global.CloneArray(value); } }
		public byte[] X { get { return FX; } set { FX = SBUtils.__Global.CloneArray(value); } }
		public byte[] Y { get { return FY; } set { FY = SBUtils.__Global.CloneArray(value); } }
		public byte[] N { get { return FN; } set { FN = SBUtils.__Global.CloneArray(value); } }
		public int H { get { return FH; } set { FH = value; } }
		public bool CompressPoints { get { return FCompressPoints; } set { FCompressPoints = value; } }
		public bool HybridPoints { get { return FHybridPoints; } set { FHybridPoints = value; } }
	}
}
