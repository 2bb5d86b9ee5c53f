// GOST R 34.10-2001 unit (key generation, signing, verification, VKO key derivation). It was
// stranded in the DNSSEC collector file SBDNSSEC/SBDNSSEC.Code.cs; the built-in PKI provider uses it.
namespace SBGOST341001
{
	#pragma warning disable 1591
	/// <summary>
	/// Implements GOST R 34.10-2001 signatures over a prime field: key-pair generation, signing,
	/// verification and derivation of a shared point from a UKM. Each method turns its big-endian
	/// byte buffers (curve coefficients A and B, base point X, Y, order N, modulus P) into TLInt
	/// values, works on them with SBMath and SBECMath, and writes results back through ref buffers
	/// with size parameters. When an output buffer is too small, a method writes the sizes it needs
	/// and returns false without computing anything. Every TLInt is created with LCreate before the
	/// try and released with LDestroy in the finally, including on early returns and exceptions.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Message of the EElECError that Sign and DeriveKey throw when the private key buffer has
		/// more bytes than the order N.
		/// </summary>
		internal const string SInvalidECParameter = "Invalid EC parameter";
		
		/// <summary>
		/// Produces a private key d and the public point Q = d·G, where G = (X, Y) is the base
		/// point; Fld is passed through unchanged to the point multiplication.
		/// </summary>
		public static bool Generate(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int Fld, ref byte[] D, ref int DSize, ref byte[] Qx, ref int QxSize, ref byte[] Qy, ref int QySize)
		{
			bool result = false;
			// Sizes in bytes are bit counts rounded up, e.g. a 256-bit N gives (256 + 7) >> 3 = 32
			// and a 255-bit N also gives 32.
			int orderSize = SBUtils.__Global.BufferBitCount(N, 0, N != null ? N.Length : 0) + 7 >> 3;
			int fieldSize = SBUtils.__Global.BufferBitCount(P, 0, P != null ? P.Length : 0) + 7 >> 3;
			// All three sizes are reported together, so the caller can reallocate every buffer and
			// call again.
			if (DSize < orderSize || QxSize < fieldSize || QySize < fieldSize) {
				DSize = orderSize;
				QxSize = fieldSize;
				QySize = fieldSize;
				return result;
			}
			SBUtils.__Global.IntCheckA();
			SBMath.TLInt baseX;
			SBMath.__Global.LCreate(out baseX);
			SBMath.TLInt baseY;
			SBMath.__Global.LCreate(out baseY);
			SBMath.TLInt curveA;
			SBMath.__Global.LCreate(out curveA);
			SBMath.TLInt curveB;
			SBMath.__Global.LCreate(out curveB);
			SBMath.TLInt order;
			SBMath.__Global.LCreate(out order);
			SBMath.TLInt modulus;
			SBMath.__Global.LCreate(out modulus);
			SBMath.TLInt privateKey;
			SBMath.__Global.LCreate(out privateKey);
			SBMath.TLInt publicX;
			SBMath.__Global.LCreate(out publicX);
			SBMath.TLInt publicY;
			SBMath.__Global.LCreate(out publicY);
			SBMath.TLInt random;
			SBMath.__Global.LCreate(out random);
			try {
				SBUtils.__Global.PointerToLInt(ref modulus, P, P != null ? P.Length : 0);
				SBUtils.__Global.PointerToLInt(ref order, N, N != null ? N.Length : 0);
				SBECCommon.__Global.BufferToFieldElement(X, ref baseX, modulus);
				SBECCommon.__Global.BufferToFieldElement(Y, ref baseY, modulus);
				SBECCommon.__Global.BufferToFieldElement(A, ref curveA, modulus);
				SBECCommon.__Global.BufferToFieldElement(B, ref curveB, modulus);
				// A random value of order.Length digits reduced mod n, redrawn while the result is
				// zero, keeps d in the range 1..n-1.
				do {
					SBMath.__Global.LGenerate(ref random, order.Length);
					SBMath.__Global.LModEx(random, order, ref privateKey);
				} while(SBMath.__Global.LNull(privateKey));
				SBECMath.__Global.ECPFpExpJA(baseX, baseY, modulus, curveA, privateKey, ref publicX, ref publicY, Fld);
				SBUtils.__Global.LIntToPointerTrunc(privateKey, ref D, ref DSize);
				SBUtils.__Global.LIntToPointerTrunc(publicX, ref Qx, ref QxSize);
				SBUtils.__Global.LIntToPointerTrunc(publicY, ref Qy, ref QySize);
				result = true;
			} finally {
				SBMath.__Global.LDestroy(ref baseX);
				SBMath.__Global.LDestroy(ref baseY);
				SBMath.__Global.LDestroy(ref curveA);
				SBMath.__Global.LDestroy(ref curveB);
				SBMath.__Global.LDestroy(ref order);
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref privateKey);
				SBMath.__Global.LDestroy(ref publicX);
				SBMath.__Global.LDestroy(ref publicY);
				SBMath.__Global.LDestroy(ref random);
			}
			return result;
		}
		
		public static bool Sign(byte[] hash, byte[] D, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int Fld, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			bool result = false;
			SBUtils.__Global.IntCheckA();
			SBMath.TLInt hashValue;
			SBMath.__Global.LCreate(out hashValue);
			SBMath.TLInt baseX;
			SBMath.__Global.LCreate(out baseX);
			SBMath.TLInt baseY;
			SBMath.__Global.LCreate(out baseY);
			SBMath.TLInt curveA;
			SBMath.__Global.LCreate(out curveA);
			SBMath.TLInt curveB;
			SBMath.__Global.LCreate(out curveB);
			SBMath.TLInt order;
			SBMath.__Global.LCreate(out order);
			SBMath.TLInt modulus;
			SBMath.__Global.LCreate(out modulus);
			SBMath.TLInt privateKey;
			SBMath.__Global.LCreate(out privateKey);
			SBMath.TLInt sigR;
			SBMath.__Global.LCreate(out sigR);
			SBMath.TLInt sigS;
			SBMath.__Global.LCreate(out sigS);
			SBMath.TLInt pointX;
			SBMath.__Global.LCreate(out pointX);
			SBMath.TLInt pointY;
			SBMath.__Global.LCreate(out pointY);
			SBMath.TLInt nonce;
			SBMath.__Global.LCreate(out nonce);
			SBMath.TLInt scratch;
			SBMath.__Global.LCreate(out scratch);
			SBMath.TLInt temp;
			SBMath.__Global.LCreate(out temp);
			try {
				SBUtils.__Global.PointerToLInt(ref modulus, P, P != null ? P.Length : 0);
				SBUtils.__Global.PointerToLInt(ref order, N, N != null ? N.Length : 0);
				// The order's byte length bounds the private key, the nonce length and the sizes
				// of both signature halves.
				int orderSize = (int)(SBMath.__Global.LBitCount(order) + 7 >> 3);
				int keyLength = D != null ? D.Length : 0;
				if (keyLength > orderSize) {
					throw new SBECMath.EElECError(SInvalidECParameter);
				}
				// This check runs before any curve data is loaded, so a size query returns quickly
				// with RSize and SSize set.
				if (SSize < orderSize || RSize < orderSize) {
					RSize = orderSize;
					SSize = orderSize;
					return result;
				}
				SBECCommon.__Global.BufferToFieldElement(X, ref baseX, modulus);
				SBECCommon.__Global.BufferToFieldElement(Y, ref baseY, modulus);
				SBECCommon.__Global.BufferToFieldElement(A, ref curveA, modulus);
				SBECCommon.__Global.BufferToFieldElement(B, ref curveB, modulus);
				SBUtils.__Global.PointerToLInt(ref privateKey, D, keyLength);
				SBUtils.__Global.PointerToLInt(ref temp, hash, hash != null ? hash.Length : 0);
				// The hash is read as one big integer and reduced mod n to give e. An e of zero is
				// replaced by 1 so that it never multiplies the nonce term away.
				SBMath.__Global.LModEx(temp, order, ref hashValue);
				if (SBMath.__Global.LNull(hashValue)) {
					SBMath.__Global.LInc(ref hashValue);
				}
				// Each pass draws a fresh nonce k and repeats until both r and s are nonzero.
				while (true) {
					// The draw length is orderSize rounded up in steps of four bytes, e.g. 32
					// bytes gives (32 + 3) >> 2 = 8 and 33 gives 9.
					SBMath.__Global.LGenerate(ref nonce, orderSize + 3 >> 2);
					// k is the draw mod n, and a zero remainder becomes 1, so k always lies in
					// 1..n-1.
					SBMath.__Global.LModEx(nonce, order, ref temp);
					if (SBMath.__Global.LNull(temp)) {
						SBMath.__Global.LAdd(temp, 1u, ref nonce);
					} else {
						SBMath.__Global.LCopy(ref nonce, temp);
					}
					SBECMath.__Global.ECPFpExpJA(baseX, baseY, modulus, curveA, nonce, ref pointX, ref pointY, Fld);
					// r is the x-coordinate of k·G reduced mod n.
					SBMath.__Global.LModEx(pointX, order, ref sigR);
					if (!SBMath.__Global.LNull(sigR)) {
						// s = (r·d + k·e) mod n. pointY and pointX are reused as scratch here,
						// which is only correct because r has already been taken from pointX.
						SBMath.__Global.LMult(sigR, privateKey, ref temp);
						SBMath.__Global.LMult(nonce, hashValue, ref pointY);
						SBMath.__Global.LAdd(temp, pointY, ref pointX);
						SBMath.__Global.LModEx(pointX, order, ref sigS);
						if (!SBMath.__Global.LNull(sigS)) {
							break;
						}
					}
				}
				SBUtils.__Global.LIntToPointerTrunc(sigR, ref R, ref RSize);
				SBUtils.__Global.LIntToPointerTrunc(sigS, ref S, ref SSize);
				result = true;
			} finally {
				SBMath.__Global.LDestroy(ref hashValue);
				SBMath.__Global.LDestroy(ref baseX);
				SBMath.__Global.LDestroy(ref baseY);
				SBMath.__Global.LDestroy(ref curveA);
				SBMath.__Global.LDestroy(ref curveB);
				SBMath.__Global.LDestroy(ref order);
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref privateKey);
				SBMath.__Global.LDestroy(ref sigR);
				SBMath.__Global.LDestroy(ref sigS);
				SBMath.__Global.LDestroy(ref pointX);
				SBMath.__Global.LDestroy(ref pointY);
				SBMath.__Global.LDestroy(ref nonce);
				SBMath.__Global.LDestroy(ref scratch);
				SBMath.__Global.LDestroy(ref temp);
			}
			return result;
		}
		
		public static bool Verify(byte[] hash, byte[] Qx, byte[] Qy, byte[] R, byte[] S, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int Fld)
		{
			bool result = false;
			SBUtils.__Global.IntCheckA();
			SBMath.TLInt hashValue;
			SBMath.__Global.LCreate(out hashValue);
			SBMath.TLInt pointX;
			SBMath.__Global.LCreate(out pointX);
			SBMath.TLInt pointY;
			SBMath.__Global.LCreate(out pointY);
			SBMath.TLInt curveA;
			SBMath.__Global.LCreate(out curveA);
			SBMath.TLInt curveB;
			SBMath.__Global.LCreate(out curveB);
			SBMath.TLInt order;
			SBMath.__Global.LCreate(out order);
			SBMath.TLInt modulus;
			SBMath.__Global.LCreate(out modulus);
			SBMath.TLInt publicX;
			SBMath.__Global.LCreate(out publicX);
			SBMath.TLInt publicY;
			SBMath.__Global.LCreate(out publicY);
			SBMath.TLInt sigR;
			SBMath.__Global.LCreate(out sigR);
			SBMath.TLInt sigS;
			SBMath.__Global.LCreate(out sigS);
			SBMath.TLInt inverse;
			SBMath.__Global.LCreate(out inverse);
			SBMath.TLInt firstX;
			SBMath.__Global.LCreate(out firstX);
			SBMath.TLInt firstY;
			SBMath.__Global.LCreate(out firstY);
			SBMath.TLInt secondX;
			SBMath.__Global.LCreate(out secondX);
			SBMath.TLInt secondY;
			SBMath.__Global.LCreate(out secondY);
			SBMath.TLInt firstFactor;
			SBMath.__Global.LCreate(out firstFactor);
			SBMath.TLInt secondFactor;
			SBMath.__Global.LCreate(out secondFactor);
			SBMath.TLInt temp;
			SBMath.__Global.LCreate(out temp);
			try {
				SBUtils.__Global.PointerToLInt(ref modulus, P, P != null ? P.Length : 0);
				SBUtils.__Global.PointerToLInt(ref order, N, N != null ? N.Length : 0);
				SBECCommon.__Global.BufferToFieldElement(X, ref pointX, modulus);
				SBECCommon.__Global.BufferToFieldElement(Y, ref pointY, modulus);
				SBECCommon.__Global.BufferToFieldElement(A, ref curveA, modulus);
				SBECCommon.__Global.BufferToFieldElement(B, ref curveB, modulus);
				int fieldSize = (int)(SBMath.__Global.LBitCount(modulus) + 7 >> 3);
				// Public-key coordinates with more bytes than the modulus make the method return
				// false rather than raise an error.
				int publicXLength = Qx != null ? Qx.Length : 0;
				bool tooLong;
				if (publicXLength > fieldSize) {
					tooLong = true;
				} else {
					int publicYLength = Qy != null ? Qy.Length : 0;
					tooLong = publicYLength > fieldSize;
				}
				if (tooLong) {
					return result;
				}
				SBECCommon.__Global.BufferToFieldElement(Qx, ref publicX, modulus);
				SBECCommon.__Global.BufferToFieldElement(Qy, ref publicY, modulus);
				SBUtils.__Global.PointerToLInt(ref sigR, R, R != null ? R.Length : 0);
				SBUtils.__Global.PointerToLInt(ref sigS, S, S != null ? S.Length : 0);
				SBUtils.__Global.PointerToLInt(ref temp, hash, hash != null ? hash.Length : 0);
				SBMath.__Global.LModEx(temp, order, ref hashValue);
				if (SBMath.__Global.LNull(hashValue)) {
					SBMath.__Global.LInc(ref hashValue);
				}
				// Signatures with r or s equal to zero or greater than n are rejected before any
				// curve arithmetic.
				if (SBMath.__Global.LGreater(sigR, order) || SBMath.__Global.LGreater(sigS, order) || SBMath.__Global.LNull(sigR) || SBMath.__Global.LNull(sigS)) {
					return result;
				}
				// LGCD of e and n leaves v in inverse, and v is used as e^-1 mod n.
				SBMath.__Global.LGCD(hashValue, order, ref temp, ref inverse);
				SBMath.__Global.LMult(sigS, inverse, ref temp);
				SBMath.__Global.LModEx(temp, order, ref firstFactor);
				// z2 is -r·v mod n, formed as n minus (r·v mod n). For example, with n = 11 and
				// r·v mod n = 3, z2 = 8.
				SBMath.__Global.LMult(sigR, inverse, ref secondFactor);
				SBMath.__Global.LModEx(secondFactor, order, ref temp);
				SBMath.__Global.LSub(order, temp, ref secondFactor);
				// C = z1·G + z2·Q. pointX and pointY still hold G at this point and are then
				// overwritten by the sum.
				SBECMath.__Global.ECPFpExpJA(pointX, pointY, modulus, curveA, firstFactor, ref firstX, ref firstY, Fld);
				SBECMath.__Global.ECPFpExpJA(publicX, publicY, modulus, curveA, secondFactor, ref secondX, ref secondY, Fld);
				SBECMath.__Global.ECPFpAdd(firstX, firstY, secondX, secondY, modulus, curveA, ref pointX, ref pointY, Fld);
				// An empty x-coordinate from the addition is treated as a failed verification.
				if (pointX.Length == 0) {
					return result;
				}
				// The signature holds when the x-coordinate of C, reduced mod n, equals r.
				SBMath.__Global.LModEx(pointX, order, ref temp);
				result = SBMath.__Global.LEqual(temp, sigR);
			} finally {
				SBMath.__Global.LDestroy(ref hashValue);
				SBMath.__Global.LDestroy(ref inverse);
				SBMath.__Global.LDestroy(ref pointX);
				SBMath.__Global.LDestroy(ref pointY);
				SBMath.__Global.LDestroy(ref curveA);
				SBMath.__Global.LDestroy(ref curveB);
				SBMath.__Global.LDestroy(ref order);
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref publicX);
				SBMath.__Global.LDestroy(ref publicY);
				SBMath.__Global.LDestroy(ref sigR);
				SBMath.__Global.LDestroy(ref sigS);
				SBMath.__Global.LDestroy(ref firstX);
				SBMath.__Global.LDestroy(ref firstY);
				SBMath.__Global.LDestroy(ref secondX);
				SBMath.__Global.LDestroy(ref secondY);
				SBMath.__Global.LDestroy(ref firstFactor);
				SBMath.__Global.LDestroy(ref secondFactor);
				SBMath.__Global.LDestroy(ref temp);
			}
			return result;
		}
		
		public static bool DeriveKey(byte[] ukm, byte[] D, byte[] Qx, byte[] Qy, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int Fld, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			bool result = false;
			SBUtils.__Global.IntCheckA();
			SBMath.TLInt baseX;
			SBMath.__Global.LCreate(out baseX);
			SBMath.TLInt baseY;
			SBMath.__Global.LCreate(out baseY);
			SBMath.TLInt curveA;
			SBMath.__Global.LCreate(out curveA);
			SBMath.TLInt curveB;
			SBMath.__Global.LCreate(out curveB);
			SBMath.TLInt order;
			SBMath.__Global.LCreate(out order);
			SBMath.TLInt modulus;
			SBMath.__Global.LCreate(out modulus);
			SBMath.TLInt keyingMaterial;
			SBMath.__Global.LCreate(out keyingMaterial);
			SBMath.TLInt privateKey;
			SBMath.__Global.LCreate(out privateKey);
			SBMath.TLInt publicX;
			SBMath.__Global.LCreate(out publicX);
			SBMath.TLInt publicY;
			SBMath.__Global.LCreate(out publicY);
			SBMath.TLInt sharedX;
			SBMath.__Global.LCreate(out sharedX);
			SBMath.TLInt sharedY;
			SBMath.__Global.LCreate(out sharedY);
			SBMath.TLInt scalar;
			SBMath.__Global.LCreate(out scalar);
			SBMath.TLInt product;
			SBMath.__Global.LCreate(out product);
			try {
				SBUtils.__Global.PointerToLInt(ref modulus, P, P != null ? P.Length : 0);
				SBUtils.__Global.PointerToLInt(ref order, N, N != null ? N.Length : 0);
				int orderSize = (int)(SBMath.__Global.LBitCount(order) + 7 >> 3);
				int keyLength = D != null ? D.Length : 0;
				if (keyLength > orderSize) {
					throw new SBECMath.EElECError(SInvalidECParameter);
				}
				// Both output buffers are checked against the order's byte length even though they
				// receive point coordinates.
				if (SSize < orderSize || RSize < orderSize) {
					RSize = orderSize;
					SSize = orderSize;
					return result;
				}
				SBECCommon.__Global.BufferToFieldElement(X, ref baseX, modulus);
				SBECCommon.__Global.BufferToFieldElement(Y, ref baseY, modulus);
				SBECCommon.__Global.BufferToFieldElement(A, ref curveA, modulus);
				SBECCommon.__Global.BufferToFieldElement(B, ref curveB, modulus);
				SBUtils.__Global.PointerToLInt(ref privateKey, D, keyLength);
				SBUtils.__Global.PointerToLInt(ref keyingMaterial, ukm, ukm != null ? ukm.Length : 0);
				SBECCommon.__Global.BufferToFieldElement(Qx, ref publicX, modulus);
				SBECCommon.__Global.BufferToFieldElement(Qy, ref publicY, modulus);
				// The scalar is (UKM·d) mod n, and the shared point is scalar·Q for the peer's
				// public point Q. Its x-coordinate goes to R and its y-coordinate to S.
				SBMath.__Global.LMult(keyingMaterial, privateKey, ref product);
				SBMath.__Global.LModEx(product, order, ref scalar);
				SBECMath.__Global.ECPFpExpJA(publicX, publicY, modulus, curveA, scalar, ref sharedX, ref sharedY, Fld);
				SBUtils.__Global.LIntToPointerTrunc(sharedX, ref R, ref RSize);
				SBUtils.__Global.LIntToPointerTrunc(sharedY, ref S, ref SSize);
				result = true;
			} finally {
				SBMath.__Global.LDestroy(ref baseX);
				SBMath.__Global.LDestroy(ref baseY);
				SBMath.__Global.LDestroy(ref curveA);
				SBMath.__Global.LDestroy(ref curveB);
				SBMath.__Global.LDestroy(ref order);
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref privateKey);
				SBMath.__Global.LDestroy(ref keyingMaterial);
				SBMath.__Global.LDestroy(ref publicX);
				SBMath.__Global.LDestroy(ref publicY);
				SBMath.__Global.LDestroy(ref sharedX);
				SBMath.__Global.LDestroy(ref sharedY);
				SBMath.__Global.LDestroy(ref scalar);
				SBMath.__Global.LDestroy(ref product);
			}
			return result;
		}
		
		#pragma warning restore 1591
	}
	
	#pragma warning disable 1591
	/// <summary>
	/// Inherits every static member of __Global and adds nothing, so the same functions can also be
	/// called through Unit.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
	#pragma warning restore 1591
}
