// Replacement for the lost part of the SBDSA unit functions (the rest is in src/SBDSA/__Global.cs):
// domain parameter and key generation, signing for any subgroup size, and signature checking
// (FIPS 186), over BouncyCastle's big integers. Values are unsigned big-endian byte arrays as in
// the rest of the unit; the private key blob is the unit's own SEQUENCE { 0, P, Q, G, Y, X }.
using System;
using BigInt = Org.BouncyCastle.Math.BigInteger;

namespace SBDSA
{
	public partial class __Global
	{
		private static readonly Org.BouncyCastle.Security.SecureRandom DSARandom = new Org.BouncyCastle.Security.SecureRandom();

		private static BigInt ToBigInt(byte[] Value, int Start, int Count)
		{
			if ((Value == null) || (Count <= 0))
				return BigInt.Zero;
			return new BigInt(1, Value, Start, Count);
		}

		private static byte[] FromBigInt(BigInt Value)
		{
			return Value.ToByteArrayUnsigned();
		}

		/// <summary>
		/// Makes P (PBits long), Q (QBits long, dividing P - 1), G of order Q, a random X below Q and
		/// Y = G^X mod P.
		/// </summary>
		internal static void GenerateKeyParams(int PBits, int QBits, out byte[] P, out byte[] Q, out byte[] G, out byte[] Y, out byte[] X)
		{
			BigInt LQ = new BigInt(QBits, 64, DSARandom);
			BigInt LP;
			while (true)
			{
				BigInt Candidate = new BigInt(PBits, DSARandom).SetBit(PBits - 1);
				// P = Candidate - (Candidate mod 2Q) + 1 is one more than a multiple of 2Q
				LP = Candidate.Subtract(Candidate.Mod(LQ.ShiftLeft(1))).Add(BigInt.One);
				if ((LP.BitLength == PBits) && LP.IsProbablePrime(64))
					break;
			}
			BigInt E = LP.Subtract(BigInt.One).Divide(LQ);
			BigInt LG;
			BigInt H = BigInt.Two;
			while ((LG = H.ModPow(E, LP)).Equals(BigInt.One))
				H = H.Add(BigInt.One);
			BigInt LX;
			do
				LX = new BigInt(QBits, DSARandom);
			while ((LX.SignValue == 0) || (LX.CompareTo(LQ) >= 0));
			P = FromBigInt(LP);
			Q = FromBigInt(LQ);
			G = FromBigInt(LG);
			X = FromBigInt(LX);
			Y = FromBigInt(LG.ModPow(LX, LP));
		}

		/// <summary>
		/// Generates a Bits-long key (a 160-bit Q up to 1024 bits, 256 bits above) and its private
		/// key blob. Buffers too small for the result get the sizes needed and false.
		/// </summary>
		public static bool Generate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize,
			ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, ref byte[] PrivateKeyBlob, ref int PrivateKeyBlobSize,
			SBMath.TSBMathProgressFunc ProgressFunc = null, object Data = null)
		{
			int QBits = Bits > 1024 ? 256 : 160;
			if ((PSize < (Bits >> 3)) || (YSize < (Bits >> 3)) || (GSize < (Bits >> 3)) || (XSize < (QBits >> 3)) || (QSize < (QBits >> 3)))
			{
				PSize = Bits >> 3;
				YSize = PSize;
				GSize = PSize;
				QSize = QBits >> 3;
				XSize = QSize;
				PrivateKeyBlobSize = 0;
				return false;
			}
			byte[] P1, Q1, G1, Y1, X1;
			GenerateKeyParams(Bits, QBits, out P1, out Q1, out G1, out Y1, out X1);
			byte[] Blob = null;
			int BlobSize = 0;
			EncodePrivateKey(P1, Q1, G1, Y1, X1, ref Blob, ref BlobSize);
			SBUtils.__Global.SetLength(ref Blob, BlobSize);
			if (!EncodePrivateKey(P1, Q1, G1, Y1, X1, ref Blob, ref BlobSize))
				return false;
			SBUtils.__Global.SetLength(ref Blob, BlobSize);
			PSize = P1.Length;
			QSize = Q1.Length;
			GSize = G1.Length;
			YSize = Y1.Length;
			XSize = X1.Length;
			PrivateKeyBlobSize = BlobSize;
			P = P1;
			Q = Q1;
			G = G1;
			Y = Y1;
			X = X1;
			PrivateKeyBlob = Blob;
			return true;
		}

		/// <summary>
		/// The hash as a number: its leftmost bits, as many as Q has (FIPS 186-3 4.6).
		/// </summary>
		private static BigInt HashToBigInt(byte[] Hash, int HashStart, int HashSize, BigInt LQ)
		{
			int QBytes = (LQ.BitLength + 7) >> 3;
			BigInt Z = ToBigInt(Hash, HashStart, Math.Min(HashSize, QBytes));
			if ((HashSize >= QBytes) && ((LQ.BitLength & 7) != 0))
				Z = Z.ShiftRight(8 - (LQ.BitLength & 7));
			return Z;
		}

		/// <summary>
		/// DSA signing for a subgroup of any size. R and S too small for Q get its length and false.
		/// </summary>
		public static bool SignEx(byte[] Hash, int HashSize, byte[] P, int PSize, byte[] Q, int QSize, byte[] G, int GSize, byte[] X, int XSize,
			ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			SBUtils.__Global.IntCheckA();
			BigInt LP = ToBigInt(P, 0, PSize), LQ = ToBigInt(Q, 0, QSize), LG = ToBigInt(G, 0, GSize), LX = ToBigInt(X, 0, XSize);
			if ((LQ.CompareTo(BigInt.One) <= 0) || (LG.CompareTo(LP) > 0) || (LQ.CompareTo(LP) > 0) || (LX.CompareTo(LP) > 0))
				return false;
			int QBytes = (LQ.BitLength + 7) >> 3;
			if ((RSize < QBytes) || (SSize < QBytes))
			{
				RSize = QBytes;
				SSize = QBytes;
				return false;
			}
			BigInt Z = HashToBigInt(Hash, 0, HashSize, LQ);
			BigInt LR, LS;
			do
			{
				BigInt K;
				do
					K = new BigInt(LQ.BitLength + 64, DSARandom).Mod(LQ);
				while (K.SignValue == 0);
				LR = LG.ModPow(K, LP).Mod(LQ);
				LS = K.ModInverse(LQ).Multiply(Z.Add(LX.Multiply(LR))).Mod(LQ);
			}
			while ((LR.SignValue == 0) || (LS.SignValue == 0));
			byte[] RBytes = FromBigInt(LR), SBytes = FromBigInt(LS);
			RSize = RBytes.Length;
			SSize = SBytes.Length;
			SBUtils.__Global.SBMove(RBytes, 0, R, 0, RSize);
			SBUtils.__Global.SBMove(SBytes, 0, S, 0, SSize);
			return true;
		}

		/// <summary>
		/// DSA verification: 0 &lt; R, S &lt; Q and (G^u1 * Y^u2 mod P) mod Q = R.
		/// </summary>
		public static bool ValidateSignature(byte[] Hash, byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] R, byte[] S)
		{
			BigInt LP = ToBigInt(P, 0, SBUtils.__Global.Length(P)), LQ = ToBigInt(Q, 0, SBUtils.__Global.Length(Q));
			BigInt LG = ToBigInt(G, 0, SBUtils.__Global.Length(G)), LY = ToBigInt(Y, 0, SBUtils.__Global.Length(Y));
			BigInt LR = ToBigInt(R, 0, SBUtils.__Global.Length(R)), LS = ToBigInt(S, 0, SBUtils.__Global.Length(S));
			if ((LQ.SignValue == 0) || (LP.SignValue == 0) || (LR.SignValue == 0) || (LS.SignValue == 0) || (LR.CompareTo(LQ) >= 0) || (LS.CompareTo(LQ) >= 0))
				return false;
			BigInt W = LS.ModInverse(LQ);
			BigInt U1 = HashToBigInt(Hash, 0, SBUtils.__Global.Length(Hash), LQ).Multiply(W).Mod(LQ);
			BigInt U2 = LR.Multiply(W).Mod(LQ);
			BigInt V = LG.ModPow(U1, LP).Multiply(LY.ModPow(U2, LP)).Mod(LP).Mod(LQ);
			return V.Equals(LR);
		}
	}
}
