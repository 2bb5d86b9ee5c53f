// Replacement for the lost SBSRP unit functions: SRP-6a as used by TLS (RFC 5054) on the
// TSRPContext of SBSRP.cs, i.e. the verifier, the client and server key values and the premaster
// secret. The standard groups are the RFC 5054 primes, taken from BouncyCastle; big-number work is
// done with BouncyCastle's BigInteger and written back into the context's TLInt values.
using System;
using System.Text;
using SBMath;
using BigInt = Org.BouncyCastle.Math.BigInteger;
using Groups = Org.BouncyCastle.Tls.Crypto.Srp6StandardGroups;

namespace SBSRP
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		public static readonly byte[] TSRPPrimes_1024 = Groups.rfc5054_1024.N.ToByteArrayUnsigned();
		public static readonly byte[] TSRPPrimes_1536 = Groups.rfc5054_1536.N.ToByteArrayUnsigned();
		public static readonly byte[] TSRPPrimes_2048 = Groups.rfc5054_2048.N.ToByteArrayUnsigned();
		public static readonly byte[] TSRPPrimes_3072 = Groups.rfc5054_3072.N.ToByteArrayUnsigned();
		public static readonly byte[] TSRPPrimes_4096 = Groups.rfc5054_4096.N.ToByteArrayUnsigned();
		public static readonly byte[] TSRPPrimes_6144 = Groups.rfc5054_6144.N.ToByteArrayUnsigned();
		public static readonly byte[] TSRPPrimes_8192 = Groups.rfc5054_8192.N.ToByteArrayUnsigned();

		private static readonly Org.BouncyCastle.Security.SecureRandom SRPRandom = new Org.BouncyCastle.Security.SecureRandom();

		/// <summary>
		/// TLInt digits are little-endian 32-bit words.
		/// </summary>
		private static BigInt ToBig(TLInt A)
		{
			if ((A == null) || (A.Length <= 0))
				return BigInt.Zero;
			byte[] Bytes = new byte[A.Length * 4];
			for (int i = 0; i < A.Length; i++)
			{
				uint W = A.Digits[A.Length - 1 - i];
				Bytes[i * 4] = (byte)(W >> 24);
				Bytes[i * 4 + 1] = (byte)(W >> 16);
				Bytes[i * 4 + 2] = (byte)(W >> 8);
				Bytes[i * 4 + 3] = (byte)W;
			}
			return new BigInt(1, Bytes);
		}

		private static void FromBig(BigInt V, TLInt A)
		{
			byte[] Bytes = V.ToByteArrayUnsigned();
			Array.Clear(A.Digits, 0, A.Digits.Length);
			int Words = Math.Max(1, (Bytes.Length + 3) / 4);
			for (int i = 0; i < Bytes.Length; i++)
				A.Digits[i / 4] |= (uint)Bytes[Bytes.Length - 1 - i] << (8 * (i % 4));
			A.Length = Words;
			A.Sign = true;
		}

		private static byte[] Hash(params byte[][] Parts)
		{
			using (System.Security.Cryptography.SHA1 SHA = System.Security.Cryptography.SHA1.Create())
			{
				for (int i = 0; i < Parts.Length; i++)
					SHA.TransformBlock(Parts[i], 0, Parts[i].Length, null, 0);
				SHA.TransformFinalBlock(new byte[0], 0, 0);
				return SHA.Hash;
			}
		}

		/// <summary>
		/// A value left-padded with zeros to the length of N (PAD() of RFC 5054).
		/// </summary>
		private static byte[] Pad(BigInt V, BigInt N)
		{
			byte[] Bytes = V.ToByteArrayUnsigned();
			int Len = (N.BitLength + 7) / 8;
			if (Bytes.Length >= Len)
				return Bytes;
			byte[] Result = new byte[Len];
			Array.Copy(Bytes, 0, Result, Len - Bytes.Length, Bytes.Length);
			return Result;
		}

		private static BigInt HashToBig(params byte[][] Parts)
		{
			return new BigInt(1, Hash(Parts));
		}

		private static BigInt ComputeX(string UserName, string Password, byte[] Salt)
		{
			byte[] Inner = Hash(Encoding.UTF8.GetBytes(UserName + ":" + Password));
			return HashToBig(Salt ?? new byte[0], Inner);
		}

		/// <summary>
		/// k = SHA1(N | PAD(g)).
		/// </summary>
		private static BigInt ComputeK(BigInt N, BigInt G)
		{
			return HashToBig(N.ToByteArrayUnsigned(), Pad(G, N));
		}

		private static BigInt RandomBelow(BigInt N)
		{
			BigInt R;
			do
				R = new BigInt(N.BitLength, SRPRandom).Mod(N);
			while (R.SignValue == 0);
			return R;
		}

		public static void LInitBytes(TLInt A, byte[] Value)
		{
			FromBig(new BigInt(1, Value ?? new byte[0]), A);
		}

		/// <summary>
		/// The value as big-endian bytes without leading zeros.
		/// </summary>
		public static byte[] LIntToBytes(TLInt A)
		{
			return ToBig(A).ToByteArrayUnsigned();
		}

		/// <summary>
		/// The TLS form of a value (premaster secret, A, B): its bytes without leading zeros.
		/// </summary>
		public static byte[] SrpLIntToBytesImplicit(TLInt A)
		{
			return LIntToBytes(A);
		}

		public static void SrpInitContext(ref TSRPContext Context)
		{
			Context.Salt = SBUtils.__Global.EmptyArray();
			SBMath.__Global.LCreate(out Context.A);
			SBMath.__Global.LCreate(out Context.A_Small);
			SBMath.__Global.LCreate(out Context.B);
			SBMath.__Global.LCreate(out Context.B_Small);
			SBMath.__Global.LCreate(out Context.V);
			SBMath.__Global.LCreate(out Context.U);
			SBMath.__Global.LCreate(out Context.N);
			SBMath.__Global.LCreate(out Context.K);
			SBMath.__Global.LCreate(out Context.G);
			SBMath.__Global.LCreate(out Context.X);
			SBMath.__Global.LCreate(out Context.S);
			Context.Initialized = false;
		}

		public static void SrpDestroyContext(ref TSRPContext Context)
		{
			SBUtils.__Global.ReleaseArray(ref Context.Salt);
			SBMath.__Global.LDestroy(ref Context.A);
			SBMath.__Global.LDestroy(ref Context.A_Small);
			SBMath.__Global.LDestroy(ref Context.B);
			SBMath.__Global.LDestroy(ref Context.B_Small);
			SBMath.__Global.LDestroy(ref Context.V);
			SBMath.__Global.LDestroy(ref Context.U);
			SBMath.__Global.LDestroy(ref Context.N);
			SBMath.__Global.LDestroy(ref Context.K);
			SBMath.__Global.LDestroy(ref Context.G);
			SBMath.__Global.LDestroy(ref Context.X);
			SBMath.__Global.LDestroy(ref Context.S);
			Context.Initialized = false;
		}

		/// <summary>
		/// v = g^x mod N with x = SHA1(salt | SHA1(user ":" password)).
		/// </summary>
		public static byte[] SrpGenerateVerifier(string UserName, string Password, byte[] N, byte[] G, byte[] Salt)
		{
			BigInt LN = new BigInt(1, N), LG = new BigInt(1, G);
			return LG.ModPow(ComputeX(UserName, Password, Salt), LN).ToByteArrayUnsigned();
		}

		public static void SrpPrepareClientX(string UserName, string Password, byte[] Salt, ref TLInt X)
		{
			FromBig(ComputeX(UserName, Password, Salt), X);
		}

		/// <summary>
		/// Server side with N, g, salt and v loaded: k, the secret b and B = k*v + g^b mod N.
		/// </summary>
		public static void SrpPrepareServerPreKeyTLS(ref TSRPContext Context)
		{
			BigInt N = ToBig(Context.N), G = ToBig(Context.G), V = ToBig(Context.V);
			BigInt K = ComputeK(N, G);
			BigInt B_Small = RandomBelow(N);
			FromBig(K, Context.K);
			FromBig(B_Small, Context.B_Small);
			FromBig(K.Multiply(V).Add(G.ModPow(B_Small, N)).Mod(N), Context.B);
		}

		public static void SrpServerInit(ref TSRPContext Context)
		{
			SrpPrepareServerPreKeyTLS(ref Context);
			Context.Initialized = true;
		}

		/// <summary>
		/// Server side once the client's A is in: u = SHA1(PAD(A) | PAD(B)), S = (A * v^u)^b mod N.
		/// </summary>
		public static void SrpPrepareServerKeyTLS(ref TSRPContext Context)
		{
			BigInt N = ToBig(Context.N), A = ToBig(Context.A), B = ToBig(Context.B), V = ToBig(Context.V);
			BigInt U = HashToBig(Pad(A, N), Pad(B, N));
			FromBig(U, Context.U);
			FromBig(A.Multiply(V.ModPow(U, N)).Mod(N).ModPow(ToBig(Context.B_Small), N), Context.S);
		}

		/// <summary>
		/// Client side with N, g, salt, B and x loaded: the secret a, A = g^a mod N, u and
		/// S = (B - k*g^x)^(a + u*x) mod N.
		/// </summary>
		public static void SrpPrepareClientKeyTLS(ref TSRPContext Context)
		{
			BigInt N = ToBig(Context.N), G = ToBig(Context.G), B = ToBig(Context.B), X = ToBig(Context.X);
			BigInt K = ComputeK(N, G);
			BigInt A_Small = RandomBelow(N);
			BigInt A = G.ModPow(A_Small, N);
			BigInt U = HashToBig(Pad(A, N), Pad(B, N));
			BigInt Base = B.Subtract(K.Multiply(G.ModPow(X, N))).Mod(N);
			FromBig(K, Context.K);
			FromBig(A_Small, Context.A_Small);
			FromBig(A, Context.A);
			FromBig(U, Context.U);
			FromBig(Base.ModPow(A_Small.Add(U.Multiply(X)), N), Context.S);
		}
	}
}
