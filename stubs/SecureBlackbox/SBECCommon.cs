// Replacement for the crypto library's lost SBECCommon unit: elliptic-curve domain parameters
// with the standard named curves (SEC 2, X9.62, Brainpool, GOST R 34.10-2001 CryptoPro), whose
// parameters and OIDs come from BouncyCastle's curve tables, Curve25519 (RFC 7748), and the
// point/field-element helpers.
using System;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Math.EC;
using SBMath;
using BCInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBECCommon
{
	[ComVisible(true)]
	public class TElECDomainParameters
	{
		const int SB_EC_CUSTOM = 25088;
		const int SB_EC_FLD_CUSTOM = 24832;
		const int SB_EC_FLD_TYPE_UNKNOWN = 24576;
		const int SB_EC_FLD_TYPE_FP = 24577;
		const int SB_EC_FLD_TYPE_F2MP = 24578;

		int FCurve;
		byte[] FCurveOID;
		int FFieldType;
		int FField;
		byte[] FP, FA, FB, FX, FY, FN, FSeed;
		int FH, FM, FK1, FK2, FK3, FK4;

		public TElECDomainParameters()
		{
			Reset();
		}

		public void Reset()
		{
			FCurve = SB_EC_CUSTOM;
			FCurveOID = new byte[0];
			FFieldType = SB_EC_FLD_TYPE_FP;
			FField = SB_EC_FLD_CUSTOM;
			FP = FA = FB = FX = FY = FN = FSeed = new byte[0];
			FH = 1;
			FM = FK1 = FK2 = FK3 = FK4 = 0;
		}

		static byte[] Unsigned(BCInteger Value)
		{
			return Value.ToByteArrayUnsigned();
		}

		// Curve25519 (RFC 7748), a Montgomery curve B*v^2 = u^3 + A*u^2 + u, which BouncyCastle's
		// tables lack; its keys (the SSH key storage's curve25519) carry the 32-byte u only.
		const string Curve25519 = "curve25519";
		static readonly BCInteger P25519 = BCInteger.One.ShiftLeft(255).Subtract(BCInteger.ValueOf(19));

		// Fills the parameters from a named curve; false when the curve is unknown.
		bool LoadNamed(string Name)
		{
			if (Name == Curve25519)
			{
				FFieldType = SB_EC_FLD_TYPE_FP;
				FField = SB_EC_FLD_CUSTOM;
				FM = FK1 = FK2 = FK3 = FK4 = 0;
				FP = Unsigned(P25519);
				FA = Unsigned(BCInteger.ValueOf(486662));
				FB = Unsigned(BCInteger.One);
				FX = Unsigned(BCInteger.ValueOf(9));
				FY = Unsigned(new BCInteger("14781619447589544791020593568409986887264606134616475288964881837755586237401"));
				FN = Unsigned(BCInteger.One.ShiftLeft(252).Add(new BCInteger("27742317777372353535851937790883648493")));
				FH = 8;
				FSeed = new byte[0];
				return true;
			}
			X9ECParameters Params = (Name != null) ? ECNamedCurveTable.GetByName(Name) : null;
			if (Params == null)
				return false;
			ECCurve C = Params.Curve;
			FA = Unsigned(C.A.ToBigInteger());
			FB = Unsigned(C.B.ToBigInteger());
			ECPoint G = Params.G.Normalize();
			FX = Unsigned(G.AffineXCoord.ToBigInteger());
			FY = Unsigned(G.AffineYCoord.ToBigInteger());
			FN = Unsigned(Params.N);
			FH = Params.H.IntValue;
			FSeed = (Params.GetSeed() != null) ? Params.GetSeed() : new byte[0];
			FField = SB_EC_FLD_CUSTOM;
			if (C is F2mCurve)
			{
				F2mCurve B = (F2mCurve)C;
				FFieldType = SB_EC_FLD_TYPE_F2MP;
				FM = B.M;
				FK1 = B.K1;
				FK2 = B.K2;
				FK3 = B.K3;
				FK4 = 0;
				BCInteger Poly = BCInteger.One.ShiftLeft(FM).SetBit(FK1).SetBit(0);
				if (FK2 > 0)
					Poly = Poly.SetBit(FK2).SetBit(FK3);
				FP = Unsigned(Poly);
				int[] NistM = { 163, 233, 283, 409, 571 };
				int[] NistK1 = { 3, 74, 5, 87, 2 };
				for (int i = 0; i < NistM.Length; i++)
					if (FM == NistM[i] && FK1 == NistK1[i])
						FField = 24838 + i;
			}
			else
			{
				FFieldType = SB_EC_FLD_TYPE_FP;
				FM = FK1 = FK2 = FK3 = FK4 = 0;
				BCInteger Prime = C.Field.Characteristic;
				FP = Unsigned(Prime);
				string[] NistP = { "secp192r1", "secp224r1", "secp256r1", "secp384r1", "secp521r1" };
				for (int i = 0; i < NistP.Length; i++)
					if (ECNamedCurveTable.GetByName(NistP[i]).Curve.Field.Characteristic.Equals(Prime))
						FField = 24833 + i;
			}
			return true;
		}

		public int Curve
		{
			get { return FCurve; }
			set
			{
				LoadNamed(__Global.CurveName(value));
				FCurve = value;
				FCurveOID = __Global.GetOIDByCurve(value);
			}
		}

		public byte[] CurveOID
		{
			get { return FCurveOID; }
			set
			{
				FCurveOID = (value != null) ? (byte[])value.Clone() : new byte[0];
				int Id = __Global.GetCurveByOID(FCurveOID);
				if (Id != SB_EC_CUSTOM && LoadNamed(__Global.CurveName(Id)))
					FCurve = Id;
				else
				{
					string Name = (FCurveOID.Length > 0) ? ECNamedCurveTable.GetName(__Global.ToOid(FCurveOID)) : null;
					FCurve = SB_EC_CUSTOM;
					LoadNamed(Name);
				}
			}
		}

		public int FieldType { get { return FFieldType; } set { FFieldType = value; FCurve = SB_EC_CUSTOM; } }
		public int Field { get { return FField; } set { FField = value; } }
		public byte[] P { get { return FP; } set { FP = Copy(value); FCurve = SB_EC_CUSTOM; } }
		public byte[] A { get { return FA; } set { FA = Copy(value); FCurve = SB_EC_CUSTOM; } }
		public byte[] B { get { return FB; } set { FB = Copy(value); FCurve = SB_EC_CUSTOM; } }
		public byte[] X { get { return FX; } set { FX = Copy(value); FCurve = SB_EC_CUSTOM; } }
		public byte[] Y { get { return FY; } set { FY = Copy(value); FCurve = SB_EC_CUSTOM; } }
		public byte[] N { get { return FN; } set { FN = Copy(value); FCurve = SB_EC_CUSTOM; } }
		public byte[] Seed { get { return FSeed; } set { FSeed = Copy(value); } }
		public int H { get { return FH; } set { FH = value; } }
		public int M { get { return FM; } set { FM = value; FCurve = SB_EC_CUSTOM; } }
		public int K1 { get { return FK1; } set { FK1 = value; FCurve = SB_EC_CUSTOM; } }
		public int K2 { get { return FK2; } set { FK2 = value; FCurve = SB_EC_CUSTOM; } }
		public int K3 { get { return FK3; } set { FK3 = value; FCurve = SB_EC_CUSTOM; } }
		public int K4 { get { return FK4; } set { FK4 = value; FCurve = SB_EC_CUSTOM; } }

		static byte[] Copy(byte[] Value)
		{
			return (Value != null) ? (byte[])Value.Clone() : new byte[0];
		}

		/// <summary>Bits in a field element: the bit length of P, or M for a binary field.</summary>
		public int FieldBits
		{
			get { return (FFieldType == SB_EC_FLD_TYPE_F2MP) ? FM : new BCInteger(1, FP).BitLength; }
		}

		public int SubgroupBits
		{
			get { return new BCInteger(1, FN).BitLength; }
		}

		internal ECCurve ToCurve()
		{
			BCInteger N = new BCInteger(1, FN), H = BCInteger.ValueOf(FH);
			if (FFieldType == SB_EC_FLD_TYPE_F2MP)
				return new F2mCurve(FM, FK1, FK2, FK3, new BCInteger(1, FA), new BCInteger(1, FB), N, H);
			return new FpCurve(new BCInteger(1, FP), new BCInteger(1, FA), new BCInteger(1, FB), N, H);
		}

		/// <summary>
		/// Checks that the parameters describe a curve: a prime (or irreducible) field, a base point
		/// on the curve and of order N.
		/// </summary>
		public bool Check()
		{
			try
			{
				if (__Global.CurveName(FCurve) == Curve25519)
				{
					BCInteger U = new BCInteger(1, FX), V = new BCInteger(1, FY);
					return new BCInteger(1, FB).Multiply(V).Multiply(V).Subtract(U.Pow(3)).Subtract(new BCInteger(1, FA).Multiply(U).Multiply(U)).Subtract(U).Mod(P25519).SignValue == 0;
				}
				if (FFieldType == SB_EC_FLD_TYPE_FP && !new BCInteger(1, FP).IsProbablePrime(64))
					return false;
				if (FFieldType != SB_EC_FLD_TYPE_FP && FFieldType != SB_EC_FLD_TYPE_F2MP)
					return false;
				ECCurve C = ToCurve();
				ECPoint G = C.ValidatePoint(new BCInteger(1, FX), new BCInteger(1, FY));
				return G.Multiply(new BCInteger(1, FN)).IsInfinity;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
	}

	[ComVisible(true)]
	public class __Global
	{
		// Named curves by id, from SB_EC_SECP112R1 (25089) on; null where no parameters are known.
		static readonly string[] CurveNames = {
			"secp112r1", "secp112r2", "secp128r1", "secp128r2", "secp160k1", "secp160r1", "secp160r2",
			"secp192k1", "secp192r1", "secp224k1", "secp224r1", "secp256k1", "secp256r1", "secp384r1",
			"secp521r1", "sect113r1", "sect113r2", "sect131r1", "sect131r2", "sect163k1", "sect163r1",
			"sect163r2", "sect193r1", "sect193r2", "sect233k1", "sect233r1", "sect239k1", "sect283k1",
			"sect283r1", "sect409k1", "sect409r1", "sect571k1", "sect571r1", "prime192v2", "prime192v3",
			"prime239v1", "prime239v2", "prime239v3", "c2pnb163v1", "c2pnb163v2", "c2pnb163v3",
			"c2pnb176w1", "c2tnb191v1", "c2tnb191v2", "c2tnb191v3", null, null, "c2pnb208w1",
			"c2tnb239v1", "c2tnb239v2", "c2tnb239v3", null, null, "c2pnb272w1", "c2pnb304w1",
			"c2tnb359v1", "c2pnb368w1", "c2tnb431r1", null, "GostR3410-2001-CryptoPro-A",
			"GostR3410-2001-CryptoPro-B", "GostR3410-2001-CryptoPro-C", "GostR3410-2001-CryptoPro-XchA",
			"GostR3410-2001-CryptoPro-XchB", "brainpoolP160r1", "brainpoolP160t1", "brainpoolP192r1",
			"brainpoolP192t1", "brainpoolP224r1", "brainpoolP224t1", "brainpoolP256r1", "brainpoolP256t1",
			"brainpoolP320r1", "brainpoolP320t1", "brainpoolP384r1", "brainpoolP384t1", "brainpoolP512r1",
			"brainpoolP512t1", "curve25519" };

		const int FirstNamed = 25089;
		const int Custom = 25088;

		internal static string CurveName(int Curve)
		{
			int Index = Curve - FirstNamed;
			return (Index >= 0 && Index < CurveNames.Length) ? CurveNames[Index] : null;
		}

		internal static DerObjectIdentifier ToOid(byte[] OID)
		{
			return (DerObjectIdentifier)Asn1Object.FromByteArray(SBUtils.__Global.SBConcatArrays(new byte[] { 6, (byte)OID.Length }, OID));
		}

		public static byte[] GetOIDByCurve(int Curve)
		{
			string Name = CurveName(Curve);
			if (Name == "curve25519")
				return SBUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_CURVE25519);
			DerObjectIdentifier Oid = (Name != null) ? ECNamedCurveTable.GetOid(Name) : null;
			if (Oid == null)
				return new byte[0];
			byte[] Der = Oid.GetEncoded();
			return SBUtils.__Global.CloneArray(Der, 2, Der.Length - 2);
		}

		public static int GetCurveByOID(byte[] OID)
		{
			if (OID == null || OID.Length == 0 || OID.Length > 127)
				return Custom;
			for (int i = 0; i < CurveNames.Length; i++)
				if (SBUtils.__Global.CompareContent(GetOIDByCurve(FirstNamed + i), OID))
					return FirstNamed + i;
			return Custom;
		}

		/// <summary>Reads a big-endian field element into A, padded to the digits of P.</summary>
		public static void BufferToFieldElement(byte[] Buffer, ref TLInt A, TLInt P)
		{
			byte[] Le = new byte[((Buffer != null) ? Buffer.Length : 0) + 1];
			for (int i = 0; i < Le.Length - 1; i++)
				Le[i] = Buffer[Buffer.Length - 1 - i];
			SBMath.__Global.LFromBig(A, new System.Numerics.BigInteger(Le));
			if (A.Length < P.Length)
				A.Length = P.Length;
		}

		static byte[] Pad(BCInteger Value, int Size)
		{
			byte[] V = Value.ToByteArrayUnsigned();
			byte[] Result = new byte[Math.Max(Size, V.Length)];
			Array.Copy(V, 0, Result, Result.Length - V.Length, V.Length);
			return Result;
		}

		/// <summary>
		/// Decodes an encoded point (uncompressed, compressed or hybrid) into X and Y, each the size
		/// of a field element. When X or Y is too small, only the sizes are returned, with false.
		/// </summary>
		public static bool BufferToPoint(byte[] Buffer, TElECDomainParameters DomainParams, ref byte[] X, ref int XSize, ref byte[] Y, ref int YSize)
		{
			int Size = (DomainParams.FieldBits + 7) / 8;
			if (XSize < Size || YSize < Size)
			{
				XSize = Size;
				YSize = Size;
				return false;
			}
			byte[] Enc = (byte[])Buffer.Clone();
			if (Enc.Length > 0 && (Enc[0] == 6 || Enc[0] == 7))
				Enc[0] = 4;
			byte[] PX, PY;
			if (CurveName(DomainParams.Curve) == "curve25519")
			{
				// The key bytes after the format byte are u; v is not carried.
				PX = SBUtils.__Global.CloneArray(Enc, 1, Size);
				PY = new byte[Size];
			}
			else
			{
				ECPoint Point = DomainParams.ToCurve().DecodePoint(Enc).Normalize();
				PX = Pad(Point.AffineXCoord.ToBigInteger(), Size);
				PY = Pad(Point.AffineYCoord.ToBigInteger(), Size);
			}
			if (X == null || X.Length < Size)
				X = new byte[Size];
			if (Y == null || Y.Length < Size)
				Y = new byte[Size];
			Array.Copy(PX, X, Size);
			Array.Copy(PY, Y, Size);
			XSize = Size;
			YSize = Size;
			return true;
		}

		/// <summary>
		/// True when (QX, QY) lies on the curve in the subgroup of order N and, with a private key D,
		/// equals D times the base point.
		/// </summary>
		public static bool ValidateKey(TElECDomainParameters DomainParams, byte[] D, byte[] QX, byte[] QY)
		{
			try
			{
				ECCurve C = DomainParams.ToCurve();
				ECPoint Q = C.ValidatePoint(new BCInteger(1, QX), new BCInteger(1, QY));
				if (!Q.Multiply(new BCInteger(1, DomainParams.N)).IsInfinity)
					return false;
				if (D != null && D.Length > 0)
				{
					ECPoint G = C.CreatePoint(new BCInteger(1, DomainParams.X), new BCInteger(1, DomainParams.Y));
					return G.Multiply(new BCInteger(1, D)).Normalize().Equals(Q.Normalize());
				}
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
	}
}
