/*
 * Implements RSA over byte arrays: PKCS#1 v1.5 signing, verification and encryption, PSS signing,
 * key generation, DER encoding and decoding of private and public keys, and raw modular
 * exponentiation with optional blinding and a CRT path. Numeric work converts the big-endian byte
 * arrays to SBMath TLInt values with PointerToLInt, computes with SBMath, and writes back with
 * LIntToPointer; every TLInt comes from LCreate and must be released with LDestroy. Most methods
 * follow a size protocol: when a caller's size is too small, the needed size is written back and
 * false is returned, so callers decode or encode twice, first to learn sizes and then to fill
 * buffers. The External* generators depend on IntExternalGenerate, which always throws.
 */
using SBASN1Tree;
using SBConstants;
using SBCryptoProv;
using SBHashFunction;
using SBMath;
using SBRandom;
using SBStrUtils;
using SBUtils;
using System;

namespace SBRSA
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public partial class __Global
  {
    /// <summary>
    /// Static and readonly, so one instance is shared by every call; readonly fixes the reference
    /// only, not the single byte it holds.
    /// </summary>
    private static readonly byte[] ZeroByteArray = new byte[] { 0 };

    /// <summary>
    /// Raises Signature to PublicExponent modulo PublicModulus, cuts the result to the modulus
    /// length, and checks a PKCS#1 v1.5 type 1 block: 00 01, a run of FF bytes, a 00 separator,
    /// then exactly the bytes of Hash. A block that starts with 01 is also accepted, which covers a
    /// result whose leading zero byte did not survive the conversion back to bytes. Hash is
    /// compared as raw bytes, so the caller must pass exactly what follows the separator.
    /// </summary>
    public static bool ValidateSignature(byte[] Hash, byte[] PublicModulus, byte[] PublicExponent, byte[] Signature)
    {
      SBUtils.__Global.IntCheckA();
      SBMath.TLInt a;
      SBMath.__Global.LCreate(out a);
      SBMath.TLInt b;
      SBMath.__Global.LCreate(out b);
      SBMath.TLInt c;
      SBMath.__Global.LCreate(out c);
      SBMath.TLInt d;
      SBMath.__Global.LCreate(out d);
      // A null array is converted with length zero instead of being dereferenced.
      SBUtils.__Global.PointerToLInt(ref a, Signature, Signature != null ? Signature.Length : 0);
      SBUtils.__Global.PointerToLInt(ref b, PublicExponent, PublicExponent != null ? PublicExponent.Length : 0);
      SBUtils.__Global.PointerToLInt(ref c, PublicModulus, PublicModulus != null ? PublicModulus.Length : 0);
      SBMath.__Global.LMModPower(a, b, c, ref d, null, null, false);
      // Digits are 32-bit (Digits holds uint values), so four bytes per digit is enough room;
      // LIntToPointer then lowers size to the bytes it actually wrote.
      int size = d.Length * 4;
      byte[] Buffer = new byte[size];
      SBUtils.__Global.LIntToPointer(d, ref Buffer, ref size);
      SBMath.__Global.LDestroy(ref a);
      SBMath.__Global.LDestroy(ref b);
      SBMath.__Global.LDestroy(ref c);
      SBMath.__Global.LDestroy(ref d);
      SBUtils.__Global.SetLength(ref Buffer, size);
      int modulusLength = PublicModulus != null ? PublicModulus.Length : 0;
      // Keeps only the last modulusLength bytes when the conversion produced more than the modulus
      // holds. Example: a 128-byte modulus and size 132 move bytes 4..131 to the front and shrink
      // the buffer to 128.
      if (size > modulusLength)
      {
        SBUtils.__Global.SBMove(Buffer, size - modulusLength, Buffer, 0, modulusLength);
        SBUtils.__Global.SetLength(ref Buffer, modulusLength);
      }
      int bufferLength = Buffer != null ? Buffer.Length : 0;
      // Accepts either the 00 01 prefix or a lone 01 prefix; anything else fails before the
      // padding is scanned.
      if ((bufferLength < 2 || Buffer[0] != 0 || Buffer[1] != 1) && Buffer[0] != 1)
        return false;
      // size becomes the index of the first padding byte: 1 after a bare 01 prefix, 2 after 00 01.
      if (Buffer[0] == 1)
        size = 1;
      else
        size = 2;
      // Skips the whole FF run; the loop stops at the end of the buffer, so a block of only FF
      // bytes is caught by the next check.
      while (size < bufferLength && Buffer[size] == byte.MaxValue)
        ++size;
      // The FF run must end in a 00 separator that lies inside the buffer.
      if (size >= bufferLength || Buffer[size] != 0)
        return false;
      int hashLength = Hash != null ? Hash.Length : 0;
      // Whatever follows the separator must match the hash length exactly. Example: a 128-byte
      // block and a 20-byte hash need the separator at index 107, since 128 - 107 - 1 = 20.
      if (bufferLength - size - 1 != hashLength)
        return false;
      // Lengths already match, so CompareMem only compares the trailing bytes from offset
      // bufferLength - hashLength against Hash.
      return SBUtils.__Global.CompareMem(Buffer, bufferLength - hashLength, Hash, 0);
    }

    /// <summary>
    /// Same check, with the modulus and public exponent taken from a PKCS#1 private key blob.
    /// </summary>
    public static bool ValidateSignature(byte[] Hash, byte[] PrivateKeyBlob, byte[] Signature)
    {
      byte[] PublicModulus = null;
      byte[] PublicExponent = null;
      byte[] PrivateExponent = null;
      bool result = false;
      int PublicModulusSize = 0;
      int PublicExponentSize = 0;
      int PrivateExponentSize = 0;
      // First pass with null buffers and zero sizes: it fails the size test but still writes the
      // three needed lengths.
      DecodePrivateKey(PrivateKeyBlob, ref PublicModulus, ref PublicModulusSize, ref PublicExponent, ref PublicExponentSize, ref PrivateExponent, ref PrivateExponentSize);
      SBUtils.__Global.SetLength(ref PublicModulus, PublicModulusSize);
      SBUtils.__Global.SetLength(ref PublicExponent, PublicExponentSize);
      SBUtils.__Global.SetLength(ref PrivateExponent, PrivateExponentSize);
      // Second pass fills the buffers sized above; a blob that cannot be parsed makes this return
      // false.
      if (!DecodePrivateKey(PrivateKeyBlob, ref PublicModulus, ref PublicModulusSize, ref PublicExponent, ref PublicExponentSize, ref PrivateExponent, ref PrivateExponentSize))
        return result;
      SBUtils.__Global.SetLength(ref PublicModulus, PublicModulusSize);
      SBUtils.__Global.SetLength(ref PublicExponent, PublicExponentSize);
      SBUtils.__Global.SetLength(ref PrivateExponent, PrivateExponentSize);
      SBUtils.__Global.FillChar(PrivateExponent, 0, (byte) PrivateExponentSize, 0);
      // Only the modulus and public exponent take part in the check; the private exponent is
      // decoded because this DecodePrivateKey overload always returns all three.
      return ValidateSignature(Hash, PublicModulus, PublicExponent, Signature);
    }

    /// <summary>
    /// Generates a key from two SBMath primes and writes modulus, public exponent and private
    /// exponent as byte arrays. The modulus and private exponent buffers need Bits/8 bytes and the
    /// public exponent needs 4; when one is short, all three sizes are set to Bits/8 and false is
    /// returned.
    /// </summary>
    public static bool Generate(
      int Bits,
      ref byte[] PublicModulus,
      ref int PublicModulusSize,
      ref byte[] PublicExponent,
      ref int PublicExponentSize,
      ref byte[] PrivateExponent,
      ref int PrivateExponentSize)
    {
      SBUtils.__Global.IntCheckA();
      // Example: Bits = 1024 gives num = 128 bytes.
      int num = Bits >> 3;
      if (PublicModulusSize >= num && PrivateExponentSize >= num && PublicExponentSize >= 4)
      {
        SBMath.TLInt P;
        SBMath.__Global.LCreate(out P);
        SBMath.TLInt Q;
        SBMath.__Global.LCreate(out Q);
        SBMath.TLInt R;
        SBMath.__Global.LCreate(out R);
        SBMath.TLInt R1;
        SBMath.__Global.LCreate(out R1);
        SBMath.TLInt A;
        SBMath.__Global.LCreate(out A);
        SBMath.TLInt R2;
        SBMath.__Global.LCreate(out R2);
        // Each prime gets Bits >> 6 as its size argument, for example 16 for Bits = 1024.
        SBMath.__Global.LGenPrime(P, Bits >> 6, true, null, null, false);
        SBMath.__Global.LGenPrime(Q, Bits >> 6, true, null, null, false);
        SBMath.__Global.LMult(P, Q, ref R);
        // R1 is 1 here, so A = P - 1 and R2 = Q - 1; their product is the group order.
        SBMath.__Global.LSub(P, R1, ref A);
        SBMath.__Global.LSub(Q, R1, ref R2);
        SBMath.__Global.LMult(A, R2, ref R1);
        // A is reloaded from a string constant and becomes the public exponent that is written out
        // below.
        SBMath.__Global.LInit(ref A, "00010001");
        // LGCD is given the exponent and the product (P-1)(Q-1); its fourth output R2 is written
        // out as the private exponent, and its third output overwrites P, which is no longer
        // needed.
        SBMath.__Global.LGCD(A, R1, ref P, ref R2);
        // Each LIntToPointer call writes into the caller's array and updates the matching size to
        // the bytes written.
        SBUtils.__Global.LIntToPointer(R, ref PublicModulus, ref PublicModulusSize);
        SBUtils.__Global.LIntToPointer(A, ref PublicExponent, ref PublicExponentSize);
        SBUtils.__Global.LIntToPointer(R2, ref PrivateExponent, ref PrivateExponentSize);
        SBMath.__Global.LDestroy(ref P);
        SBMath.__Global.LDestroy(ref Q);
        SBMath.__Global.LDestroy(ref R);
        SBMath.__Global.LDestroy(ref R1);
        SBMath.__Global.LDestroy(ref A);
        SBMath.__Global.LDestroy(ref R2);
        return true;
      }
      PublicModulusSize = num;
      PrivateExponentSize = num;
      PublicExponentSize = num;
      return false;
    }

    /// <summary>
    /// Generates an RSA key of Bits bits with public exponent 65537 and writes the modulus,
    /// both exponents and the PKCS#1 RSAPrivateKey blob. When a buffer size is below what the
    /// key needs, the needed sizes are written back and false is returned. A progress callback
    /// that returns false cancels the generation, which also returns false.
    /// </summary>
    public static bool Generate(
      int Bits,
      ref byte[] PublicModulus,
      ref int PublicModulusSize,
      ref byte[] PublicExponent,
      ref int PublicExponentSize,
      ref byte[] PrivateExponent,
      ref int PrivateExponentSize,
      ref byte[] PrivateKeyBlob,
      ref int PrivateKeyBlobSize,
      SBMath.TSBMathProgressFunc ProgressFunc = null,
      object Data = null)
    {
      // Generates the primes with SBMath, then uses BouncyCastle BigInteger for the remaining key
      // arithmetic.
      SBUtils.__Global.IntCheckA();
      int num = Bits >> 3;
      // Upper estimate of the DER blob: four values of num bytes, half-size CRT values, and margin
      // for tags and lengths. Example: Bits = 2048 gives num = 256 and size = 1024 + 129 + 5 + 64
      // = 1222.
      int size = num * 4 + ((num >> 1) + 1) + 5 + 64;
      // On a short buffer every size is written back, with the public exponent size also set to
      // num, before false is returned.
      if (PublicModulusSize < num || PrivateExponentSize < num || PublicExponentSize < 4 || PrivateKeyBlobSize < size)
      {
        PublicModulusSize = num;
        PrivateExponentSize = num;
        PublicExponentSize = num;
        PrivateKeyBlobSize = size;
        return false;
      }
      SBMath.TLInt LP;
      SBMath.__Global.LCreate(out LP);
      SBMath.TLInt LQ;
      SBMath.__Global.LCreate(out LQ);
      try
      {
        // The public exponent is fixed at 65537 for this overload.
        Org.BouncyCastle.Math.BigInteger E = Org.BouncyCastle.Math.BigInteger.ValueOf(65537);
        Org.BouncyCastle.Math.BigInteger P, Q, P1, Q1;
        // Primes are drawn until they differ and 65537 is invertible modulo both P-1 and Q-1.
        do
        {
          SBMath.__Global.LGenPrime(LP, Bits >> 6, true, ProgressFunc, Data, true);
          SBMath.__Global.LGenPrime(LQ, Bits >> 6, true, ProgressFunc, Data, true);
          // LToStr output is parsed as base 16 to move each SBMath prime into a BigInteger.
          P = new Org.BouncyCastle.Math.BigInteger(SBMath.__Global.LToStr(LP), 16);
          Q = new Org.BouncyCastle.Math.BigInteger(SBMath.__Global.LToStr(LQ), 16);
          P1 = P.Subtract(Org.BouncyCastle.Math.BigInteger.One);
          Q1 = Q.Subtract(Org.BouncyCastle.Math.BigInteger.One);
        }
        while (P.Equals(Q) || !E.Gcd(P1).Equals(Org.BouncyCastle.Math.BigInteger.One) || !E.Gcd(Q1).Equals(Org.BouncyCastle.Math.BigInteger.One));
        // Ordering P above Q matches the coefficient passed below, Q.ModInverse(P), which is only
        // taken modulo the larger prime P.
        if (P.CompareTo(Q) < 0)
        {
          Org.BouncyCastle.Math.BigInteger T = P; P = Q; Q = T;
          T = P1; P1 = Q1; Q1 = T;
        }
        Org.BouncyCastle.Math.BigInteger N = P.Multiply(Q);
        // The inverse exists because the loop above guaranteed E is coprime to both P-1 and Q-1,
        // and so to their product.
        Org.BouncyCastle.Math.BigInteger D = E.ModInverse(P1.Multiply(Q1));
        // ToByteArrayUnsigned gives big-endian bytes with no sign byte, so a high first byte is
        // left as is here.
        byte[] BN = N.ToByteArrayUnsigned();
        byte[] BE = E.ToByteArrayUnsigned();
        byte[] BD = D.ToByteArrayUnsigned();
        // The sizes report the real lengths, which may be less than the checked minimums when a
        // value has leading zero bits.
        PublicModulusSize = BN.Length;
        PublicExponentSize = BE.Length;
        PrivateExponentSize = BD.Length;
        // Arrays are only grown, never shrunk, so a larger caller buffer keeps its tail bytes
        // beyond the reported size.
        if (PublicModulus == null || PublicModulus.Length < BN.Length)
          SBUtils.__Global.SetLength(ref PublicModulus, BN.Length);
        if (PublicExponent == null || PublicExponent.Length < BE.Length)
          SBUtils.__Global.SetLength(ref PublicExponent, BE.Length);
        if (PrivateExponent == null || PrivateExponent.Length < BD.Length)
          SBUtils.__Global.SetLength(ref PrivateExponent, BD.Length);
        SBUtils.__Global.SBMove(BN, 0, PublicModulus, 0, BN.Length);
        SBUtils.__Global.SBMove(BE, 0, PublicExponent, 0, BE.Length);
        SBUtils.__Global.SBMove(BD, 0, PrivateExponent, 0, BD.Length);
        // The blob carries the CRT values: D mod (P-1), D mod (Q-1) and Q inverse mod P, in the
        // field order EncodePrivateKey writes. The method's result is EncodePrivateKey's result.
        return EncodePrivateKey(BN, BE, BD, P.ToByteArrayUnsigned(), Q.ToByteArrayUnsigned(),
          D.Mod(P1).ToByteArrayUnsigned(), D.Mod(Q1).ToByteArrayUnsigned(), Q.ModInverse(P).ToByteArrayUnsigned(),
          ref PrivateKeyBlob, ref PrivateKeyBlobSize);
      }
      catch (SBMath.EElMathException)
      {
        return false;
      }
      finally
      {
        // Runs on every path, including the early return and the caught exception.
        SBMath.__Global.LDestroy(ref LP);
        SBMath.__Global.LDestroy(ref LQ);
      }
    }

    /// <summary>
    /// Generates a key into caller-owned TLInt values. Returns false at once if any argument is
    /// null; otherwise fills all six outputs and returns true, with exceptions from SBMath passing
    /// through after the temporaries are freed.
    /// </summary>
    public static bool Generate(
      int Bits,
      SBMath.TLInt PublicModulus,
      SBMath.TLInt PublicExponent,
      SBMath.TLInt PrivateExponent,
      SBMath.TLInt P,
      SBMath.TLInt Q,
      SBMath.TLInt U)
    {
      SBUtils.__Global.IntCheckA();
      bool result = PublicModulus != null && PublicExponent != null && PrivateExponent != null && P != null && Q != null && U != null;
      if (!result)
        return result;
      SBMath.TLInt A;
      SBMath.__Global.LCreate(out A);
      SBMath.TLInt R1;
      SBMath.__Global.LCreate(out R1);
      SBMath.TLInt R2;
      SBMath.__Global.LCreate(out R2);
      SBMath.TLInt R;
      SBMath.__Global.LCreate(out R);
      try
      {
        SBMath.__Global.LGenPrime(P, Bits >> 6, true, null, null, false);
        SBMath.__Global.LGenPrime(Q, Bits >> 6, true, null, null, false);
        // Swaps so that P ends up not greater than Q, using R as scratch; this is the opposite
        // order from the byte-array overload above.
        if (SBMath.__Global.LGreater(P, Q))
        {
          SBMath.__Global.LCopy(ref R, P);
          SBMath.__Global.LCopy(ref P, Q);
          SBMath.__Global.LCopy(ref Q, R);
        }
        // The modulus goes straight into the caller's PublicModulus.
        SBMath.__Global.LMult(P, Q, ref PublicModulus);
        // A is 1 here, so R1 = P - 1 and R2 = Q - 1.
        SBMath.__Global.LSub(P, A, ref R1);
        SBMath.__Global.LSub(Q, A, ref R2);
        // A is reused: it now holds (P-1)(Q-1).
        SBMath.__Global.LMult(R1, R2, ref A);
        // The exponent is written as a single 32-bit digit, so its Length is set to 1 to match.
        PublicExponent.Digits[0] = 65537U;
        PublicExponent.Length = 1;
        // As in the first overload, LGCD's fourth output is taken as the private exponent; R
        // receives the third output and is overwritten on the next call.
        SBMath.__Global.LGCD(PublicExponent, A, ref R, ref PrivateExponent);
        // U receives LGCD's fourth output for P and Q, and R is again scratch.
        SBMath.__Global.LGCD(P, Q, ref R, ref U);
      }
      finally
      {
        SBMath.__Global.LDestroy(ref A);
        SBMath.__Global.LDestroy(ref R1);
        SBMath.__Global.LDestroy(ref R2);
        SBMath.__Global.LDestroy(ref R);
      }
      return true;
    }

    /// <summary>
    /// Generates through IntExternalGenerate and copies modulus and exponents out. The needed size
    /// is Bits rounded up to whole bytes: Bits = 1023 and Bits = 1024 both give (Bits - 1 &gt;&gt;
    /// 3) + 1 = 128.
    /// </summary>
    public static bool ExternalGenerate(
      int Bits,
      ref byte[] PublicModulus,
      ref int PublicModulusSize,
      ref byte[] PublicExponent,
      ref int PublicExponentSize,
      ref byte[] PrivateExponent,
      ref int PrivateExponentSize)
    {
      byte[] generatedModulus = null;
      byte[] generatedExponent = null;
      byte[] generatedPrivateExponent = null;
      byte[] P = null;
      byte[] Q = null;
      byte[] DP = null;
      byte[] DQ = null;
      byte[] U = null;
      bool result = false;
      int requiredSize = (Bits - 1 >> 3) + 1;
      // On a short buffer all three sizes are set to requiredSize and false is returned without
      // generating.
      if (PublicModulusSize < requiredSize || PrivateExponentSize < requiredSize || PublicExponentSize < 4)
      {
        PublicModulusSize = requiredSize;
        PrivateExponentSize = requiredSize;
        PublicExponentSize = requiredSize;
      }
      else
      {
        try
        {
          try
          {
            // IntExternalGenerate, as shown below, always throws, so control goes to the finally
            // and then to the catch.
            IntExternalGenerate(Bits, ref generatedModulus, ref generatedExponent, ref generatedPrivateExponent, ref P, ref Q, ref DP, ref DQ, ref U);
            // Sizes are set to the generated lengths before copying, so they describe the arrays
            // handed back.
            PublicModulusSize = generatedModulus != null ? generatedModulus.Length : 0;
            PublicExponentSize = generatedExponent != null ? generatedExponent.Length : 0;
            PrivateExponentSize = generatedPrivateExponent != null ? generatedPrivateExponent.Length : 0;
            SBStrUtils.__Global.CopyOrCloneArray(generatedModulus, 0, generatedModulus != null ? generatedModulus.Length : 0, ref PublicModulus);
            SBStrUtils.__Global.CopyOrCloneArray(generatedExponent, 0, generatedExponent != null ? generatedExponent.Length : 0, ref PublicExponent);
            SBStrUtils.__Global.CopyOrCloneArray(generatedPrivateExponent, 0, generatedPrivateExponent != null ? generatedPrivateExponent.Length : 0, ref PrivateExponent);
            result = true;
          }
          finally
          {
            // Releases all eight temporary arrays, including the prime and CRT values that are
            // never handed back.
            SBUtils.__Global.ReleaseArrays(ref generatedModulus, ref generatedExponent, ref generatedPrivateExponent, ref P, ref Q, ref DP, ref DQ, ref U);
          }
        }
        catch (Exception ex)
        {
          // DefaultExceptionHandler decides between rethrowing and returning false.
          if (SBUtils.__Global.DefaultExceptionHandler(ex))
            throw;
          result = false;
        }
      }
      return result;
    }

    /// <summary>
    /// Blob-producing form of external generation: same size check and estimate as the BouncyCastle
    /// Generate overload, then the generated parts are copied out and encoded with
    /// EncodePrivateKey.
    /// </summary>
    public static bool ExternalGenerate(
      int Bits,
      ref byte[] PublicModulus,
      ref int PublicModulusSize,
      ref byte[] PublicExponent,
      ref int PublicExponentSize,
      ref byte[] PrivateExponent,
      ref int PrivateExponentSize,
      ref byte[] PrivateKeyBlob,
      ref int PrivateKeyBlobSize,
      SBMath.TSBMathProgressFunc ProgressFunc = null,
      object Data = null)
    {
      byte[] generatedModulus = null;
      byte[] generatedExponent = null;
      byte[] generatedPrivateExponent = null;
      byte[] P = null;
      byte[] Q = null;
      byte[] DP = null;
      byte[] DQ = null;
      byte[] U = null;
      int num = Bits >> 3;
      int size = num * 4 + ((num >> 1) + 1) + 5 + 64;
      bool result;
      // Needed sizes are reported exactly as in Generate, with the public exponent size also set
      // to num.
      if (PublicModulusSize < num || PrivateExponentSize < num || PublicExponentSize < 4 || PrivateKeyBlobSize < size)
      {
        PublicModulusSize = num;
        PrivateExponentSize = num;
        PublicExponentSize = num;
        PrivateKeyBlobSize = size;
        return false;
      }
      try
      {
        IntExternalGenerate(Bits, ref generatedModulus, ref generatedExponent, ref generatedPrivateExponent, ref P, ref Q, ref DP, ref DQ, ref U);
        try
        {
          PublicModulusSize = generatedModulus != null ? generatedModulus.Length : 0;
          // SBMove copies into the caller's arrays, which the size check above showed to be at
          // least num bytes, with the exponent at least 4.
          SBUtils.__Global.SBMove(generatedModulus, 0, PublicModulus, 0, PublicModulusSize);
          PublicExponentSize = generatedExponent != null ? generatedExponent.Length : 0;
          SBUtils.__Global.SBMove(generatedExponent, 0, PublicExponent, 0, PublicExponentSize);
          PrivateExponentSize = generatedPrivateExponent != null ? generatedPrivateExponent.Length : 0;
          SBUtils.__Global.SBMove(generatedPrivateExponent, 0, PrivateExponent, 0, PrivateExponentSize);
          // The blob is encoded from the generated arrays before the finally releases them.
          result = EncodePrivateKey(generatedModulus, generatedExponent, generatedPrivateExponent, P, Q, DP, DQ, U, ref PrivateKeyBlob, ref PrivateKeyBlobSize);
        }
        finally
        {
          SBUtils.__Global.ReleaseArrays(ref generatedModulus, ref generatedExponent, ref generatedPrivateExponent, ref P, ref Q, ref DP, ref DQ, ref U);
        }
      }
      catch (Exception ex)
      {
        // Same handling as the other overloads: rethrow or return false.
        if (SBUtils.__Global.DefaultExceptionHandler(ex))
          throw;
        result = false;
      }
      return result;
    }

    /// <summary>
    /// TLInt form of external generation: converts the generated byte arrays into the caller's
    /// TLInt outputs and returns true, or defers to DefaultExceptionHandler on an exception.
    /// </summary>
    public static bool ExternalGenerate(
      int Bits,
      SBMath.TLInt PublicModulus,
      SBMath.TLInt PublicExponent,
      SBMath.TLInt PrivateExponent,
      SBMath.TLInt P,
      SBMath.TLInt Q,
      SBMath.TLInt U)
    {
      byte[] generatedModulus = null;
      byte[] generatedExponent = null;
      byte[] generatedPrivateExponent = null;
      byte[] Prime1 = null;
      byte[] Prime2 = null;
      byte[] Exponent1 = null;
      byte[] Exponent2 = null;
      byte[] Coef = null;
      try
      {
        IntExternalGenerate(Bits, ref generatedModulus, ref generatedExponent, ref generatedPrivateExponent, ref Prime1, ref Prime2, ref Exponent1, ref Exponent2, ref Coef);
        try
        {
          // This PointerToLInt overload takes no length and fills the TLInt directly from the
          // whole array.
          SBUtils.__Global.PointerToLInt(ref PublicModulus, generatedModulus);
          SBUtils.__Global.PointerToLInt(ref PublicExponent, generatedExponent);
          SBUtils.__Global.PointerToLInt(ref PrivateExponent, generatedPrivateExponent);
          SBUtils.__Global.PointerToLInt(ref P, Prime1);
          SBUtils.__Global.PointerToLInt(ref Q, Prime2);
          SBUtils.__Global.PointerToLInt(ref U, Coef);
        }
        finally
        {
          SBUtils.__Global.ReleaseArrays(ref generatedModulus, ref generatedExponent, ref generatedPrivateExponent, ref Prime1, ref Prime2, ref Exponent1, ref Exponent2, ref Coef);
        }
        return true;
      }
      catch (Exception ex)
      {
        if (SBUtils.__Global.DefaultExceptionHandler(ex))
          throw;
        return false;
      }
    }

    /// <summary>
    /// Reports false, in line with IntExternalGenerate throwing; callers can check it before using
    /// the External* methods.
    /// </summary>
    public static bool ExternalGenerationSupported() => false;

    /// <summary>
    /// PKCS#1 v1.5 type 1 signing: pads Hash as 00 01 FF..FF 00 Hash to the significant length of
    /// the modulus, then raises it to the private exponent modulo the modulus, with optional
    /// blinding. Hash is placed as given, so any DigestInfo wrapping must already be inside it.
    /// </summary>
    public static bool Sign(
      byte[] Hash,
      byte[] PublicModulus,
      byte[] PrivateExponent,
      ref byte[] Signature,
      ref int SignatureSize,
      TElRSAAntiTimingParams AntiTimingParams)
    {
      SBUtils.__Global.IntCheckA();
      int Count = Hash != null ? Hash.Length : 0;
      int ModulusSize = PublicModulus != null ? PublicModulus.Length : 0;
      // The output must hold the full modulus length, leading zero bytes included; when it cannot,
      // the needed size is written back.
      if (SignatureSize < ModulusSize)
      {
        SignatureSize = ModulusSize;
        return false;
      }
      // Counts leading zero bytes of the modulus so that the padded block has the modulus's
      // significant length.
      int index = 0;
      while (PublicModulus[index] == 0 && index < ModulusSize)
        ++index;
      int MessageSize = ModulusSize - index;
      // Eleven bytes are needed beyond the hash: three fixed bytes plus at least eight FF bytes.
      // Example: a 128-byte modulus allows a hash of up to 117 bytes.
      if (Count > MessageSize - 11)
      {
        SignatureSize = 0;
        return false;
      }
      byte[] Message = new byte[MessageSize];
      // The hash is right-aligned; the header, padding and separator are written in front of it
      // afterwards.
      SBUtils.__Global.SBMove(Hash, 0, Message, MessageSize - Count, Count);
      Message[0] = 0;
      Message[1] = 1;
      // Example: MessageSize = 128 and Count = 35 put FF at indices 2..91, the 00 separator at 92
      // and the hash at 93..127.
      int paddingEnd = MessageSize - Count - 2;
      for (index = 2; index <= paddingEnd; ++index)
        Message[index] = byte.MaxValue;
      Message[MessageSize - Count - 1] = 0;
      SBMath.TLInt Source;
      SBMath.__Global.LCreate(out Source);
      SBMath.TLInt R2;
      SBMath.__Global.LCreate(out R2);
      SBMath.TLInt R1;
      SBMath.__Global.LCreate(out R1);
      SBMath.TLInt A;
      SBMath.__Global.LCreate(out A);
      SBMath.TLInt R;
      SBMath.__Global.LCreate(out R);
      SBMath.TLInt C;
      SBMath.__Global.LCreate(out C);
      SBMath.TLInt Temp;
      SBMath.__Global.LCreate(out Temp);
      try
      {
        SBUtils.__Global.PointerToLInt(ref Source, Message, Message.Length);
        SBUtils.__Global.PointerToLInt(ref R1, PrivateExponent, PrivateExponent != null ? PrivateExponent.Length : 0);
        SBUtils.__Global.PointerToLInt(ref A, PublicModulus, PublicModulus != null ? PublicModulus.Length : 0);
        // Blinding: when AntiTimingParams is null, C and R keep whatever LCreate gave them and are
        // still multiplied in below.
        if (AntiTimingParams != null)
          AntiTimingParams.GetNextBlindingPair(C, R);
        // The block is multiplied by C modulo the modulus before exponentiation, and the result by
        // R afterwards, so the exponentiation never runs on the padded block itself.
        SBMath.__Global.LMult(Source, C, ref Temp);
        SBMath.__Global.LModEx(Temp, A, ref Source);
        SBMath.__Global.LMModPower(Source, R1, A, ref R2, null, null, false);
        SBMath.__Global.LMult(R2, R, ref Temp);
        SBMath.__Global.LModEx(Temp, A, ref R2);
        // Writes the signature and updates SignatureSize to the bytes written.
        SBUtils.__Global.LIntToPointer(R2, ref Signature, ref SignatureSize);
      }
      finally
      {
        SBMath.__Global.LDestroy(ref Source);
        SBMath.__Global.LDestroy(ref R2);
        SBMath.__Global.LDestroy(ref R1);
        SBMath.__Global.LDestroy(ref A);
        SBMath.__Global.LDestroy(ref R);
        SBMath.__Global.LDestroy(ref C);
        SBMath.__Global.LDestroy(ref Temp);
      }
      return true;
    }

    /// <summary>
    /// PKCS#1 v1.5 type 2 encryption: builds 00 02, random padding, 00, then InBuffer at the
    /// significant length of the modulus, and raises it to PublicExponent modulo PublicModulus.
    /// </summary>
    public static bool Encrypt(
      byte[] InBuffer,
      byte[] PublicModulus,
      byte[] PublicExponent,
      ref byte[] OutBuffer,
      ref int OutSize)
    {
      int significantSize = PublicModulus != null ? PublicModulus.Length : 0;
      int index = 0;
      // Skips leading zero bytes of the modulus; the size check is done first, so an all-zero or
      // empty modulus does not index past the end.
      while (significantSize > 0 && PublicModulus[index] == 0)
      {
        --significantSize;
        ++index;
      }
      int inputLength = InBuffer != null ? InBuffer.Length : 0;
      // This check comes before the output size check, so an input that is too long sets OutSize
      // to 0 even when the buffer is also short.
      if (inputLength > significantSize - 11)
      {
        OutSize = 0;
        return false;
      }
      int modulusLength = PublicModulus != null ? PublicModulus.Length : 0;
      if (OutSize < modulusLength)
      {
        OutSize = modulusLength;
        return false;
      }
      byte[] Message = new byte[significantSize];
      Message[0] = 0;
      Message[1] = 2;
      // Example: a 64-byte block with a 16-byte input fills indices 2..46 with padding, puts the
      // separator at 47, and places the input at 48..63.
      int paddingEnd = Message.Length - inputLength - 2;
      for (index = 2; index <= paddingEnd; ++index)
        Message[index] = (byte) (SBRandom.__Global.SBRndGenerate(255U) + 1U);
      Message[Message.Length - inputLength - 1] = 0;
      SBUtils.__Global.SBMove(InBuffer, 0, Message, Message.Length - inputLength, inputLength);
      SBMath.TLInt Source;
      SBMath.__Global.LCreate(out Source);
      SBMath.TLInt Exponent;
      SBMath.__Global.LCreate(out Exponent);
      SBMath.TLInt Modulus;
      SBMath.__Global.LCreate(out Modulus);
      SBMath.TLInt Result;
      SBMath.__Global.LCreate(out Result);
      SBUtils.__Global.PointerToLInt(ref Source, Message, Message.Length);
      SBUtils.__Global.PointerToLInt(ref Exponent, PublicExponent, PublicExponent != null ? PublicExponent.Length : 0);
      SBUtils.__Global.PointerToLInt(ref Modulus, PublicModulus, PublicModulus != null ? PublicModulus.Length : 0);
      SBMath.__Global.LMModPower(Source, Exponent, Modulus, ref Result, null, null, false);
      // Uses the truncating variant of LIntToPointer to write into OutBuffer and update OutSize.
      SBUtils.__Global.LIntToPointerTrunc(Result, ref OutBuffer, ref OutSize);
      SBMath.__Global.LDestroy(ref Source);
      SBMath.__Global.LDestroy(ref Exponent);
      SBMath.__Global.LDestroy(ref Modulus);
      SBMath.__Global.LDestroy(ref Result);
      return true;
    }

    /// <summary>
    /// Parses a DER PKCS#1 private key: one SEQUENCE of 4 to 9 INTEGERs, a version equal to zero,
    /// then the modulus, public exponent and private exponent. Contents are copied as stored, so a
    /// leading 00 sign byte stays part of the value. When parsing succeeds, the three sizes are
    /// always set to the real lengths, but copying happens and true is returned only if every
    /// caller size was large enough.
    /// </summary>
    public static bool DecodePrivateKey(
      byte[] Buffer,
      ref byte[] PublicModulus,
      ref int PublicModulusSize,
      ref byte[] PublicExponent,
      ref int PublicExponentSize,
      ref byte[] PrivateExponent,
      ref int PrivateExponentSize)
    {
      bool result = false;
      SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
      try
      {
        // A blob that does not parse returns false with the sizes untouched.
        if (!tag.LoadFromBuffer(Buffer))
          return result;
        // Tag 48 is a constructed SEQUENCE.
        if (tag.Count < 1 || tag.GetField(0).TagId != 48 || !tag.GetField(0).IsConstrained)
          return result;
        SBASN1Tree.TElASN1ConstrainedTag sequence = (SBASN1Tree.TElASN1ConstrainedTag) tag.GetField(0);
        // Accepting 4 to 9 fields lets this read both the 4-field blob of the three-value
        // EncodePrivateKey and the full 9-field form.
        if (sequence.Count < 4 || sequence.Count > 9)
          return result;
        for (int index = 0; index < sequence.Count; ++index)
        {
          // Every field must be a primitive INTEGER (tag 2), including any CRT fields this
          // overload then ignores.
          if (sequence.GetField(index).TagId != 2 || sequence.GetField(index).IsConstrained)
            return result;
        }
        byte[] content = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(0)).Content;
        // The version must be exactly one zero byte.
        if ((content != null ? content.Length : 0) != 1 || content[0] != 0)
          return result;
        byte[] modulusContent = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(1)).Content;
        byte[] publicExponentContent = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(2)).Content;
        byte[] privateExponentContent = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(3)).Content;
        int modulusLength = modulusContent != null ? modulusContent.Length : 0;
        int publicExponentLength = publicExponentContent != null ? publicExponentContent.Length : 0;
        int privateExponentLength = privateExponentContent != null ? privateExponentContent.Length : 0;
        // The size test is computed before the sizes are overwritten, since the overwrite loses
        // the caller's capacities.
        result = PublicModulusSize >= modulusLength && PublicExponentSize >= publicExponentLength && PrivateExponentSize >= privateExponentLength;
        PublicModulusSize = modulusLength;
        PublicExponentSize = publicExponentLength;
        PrivateExponentSize = privateExponentLength;
        if (result)
        {
          SBUtils.__Global.SBMove(modulusContent, 0, PublicModulus, 0, PublicModulusSize);
          SBUtils.__Global.SBMove(publicExponentContent, 0, PublicExponent, 0, PublicExponentSize);
          SBUtils.__Global.SBMove(privateExponentContent, 0, PrivateExponent, 0, PrivateExponentSize);
        }
        return result;
      }
      finally
      {
        // FreeAndNil takes an object by ref, so the tag goes through a local of type object and
        // the cleared value is copied back.
        object obj = tag;
        SBUtils.__Global.FreeAndNil(ref obj);
        tag = (SBASN1Tree.TElASN1ConstrainedTag) obj;
      }
    }

    /// <summary>
    /// Full PKCS#1 private key parse: exactly 9 INTEGERs, a version of zero, then modulus, both
    /// exponents, both primes, both CRT exponents and the coefficient. Follows the same size
    /// protocol as the three-value overload, across all eight outputs.
    /// </summary>
    public static bool DecodePrivateKey(
      byte[] Buffer,
      ref byte[] PublicModulus,
      ref int PublicModulusSize,
      ref byte[] PublicExponent,
      ref int PublicExponentSize,
      ref byte[] PrivateExponent,
      ref int PrivateExponentSize,
      ref byte[] P,
      ref int PSize,
      ref byte[] Q,
      ref int QSize,
      ref byte[] E1,
      ref int E1Size,
      ref byte[] E2,
      ref int E2Size,
      ref byte[] U,
      ref int USize)
    {
      bool result = false;
      SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
      try
      {
        if (!tag.LoadFromBuffer(Buffer))
          return result;
        if (tag.Count < 1 || tag.GetField(0).TagId != 48 || !tag.GetField(0).IsConstrained)
          return result;
        SBASN1Tree.TElASN1ConstrainedTag sequence = (SBASN1Tree.TElASN1ConstrainedTag) tag.GetField(0);
        // A 4-field blob from the three-value EncodePrivateKey is rejected here.
        if (sequence.Count != 9)
          return result;
        for (int index = 0; index <= 8; ++index)
        {
          if (sequence.GetField(index).TagId != 2 || sequence.GetField(index).IsConstrained)
            return result;
        }
        byte[] content = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(0)).Content;
        if ((content != null ? content.Length : 0) != 1 || content[0] != 0)
          return result;
        byte[] modulusContent = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(1)).Content;
        byte[] publicExponentContent = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(2)).Content;
        byte[] privateExponentContent = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(3)).Content;
        byte[] pContent = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(4)).Content;
        byte[] qContent = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(5)).Content;
        byte[] e1Content = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(6)).Content;
        byte[] e2Content = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(7)).Content;
        byte[] uContent = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(8)).Content;
        int modulusLength = modulusContent != null ? modulusContent.Length : 0;
        int publicExponentLength = publicExponentContent != null ? publicExponentContent.Length : 0;
        int privateExponentLength = privateExponentContent != null ? privateExponentContent.Length : 0;
        int pLength = pContent != null ? pContent.Length : 0;
        int qLength = qContent != null ? qContent.Length : 0;
        int e1Length = e1Content != null ? e1Content.Length : 0;
        int e2Length = e2Content != null ? e2Content.Length : 0;
        int uLength = uContent != null ? uContent.Length : 0;
        // All eight capacities must suffice; one short buffer means no output is copied at all,
        // though every size is still updated.
        result = PublicModulusSize >= modulusLength && PublicExponentSize >= publicExponentLength && PrivateExponentSize >= privateExponentLength && PSize >= pLength && QSize >= qLength && E1Size >= e1Length && E2Size >= e2Length && USize >= uLength;
        PublicModulusSize = modulusLength;
        PublicExponentSize = publicExponentLength;
        PrivateExponentSize = privateExponentLength;
        PSize = pLength;
        QSize = qLength;
        E1Size = e1Length;
        E2Size = e2Length;
        USize = uLength;
        if (result)
        {
          SBUtils.__Global.SBMove(modulusContent, 0, PublicModulus, 0, PublicModulusSize);
          SBUtils.__Global.SBMove(publicExponentContent, 0, PublicExponent, 0, PublicExponentSize);
          SBUtils.__Global.SBMove(privateExponentContent, 0, PrivateExponent, 0, PrivateExponentSize);
          SBUtils.__Global.SBMove(pContent, 0, P, 0, PSize);
          SBUtils.__Global.SBMove(qContent, 0, Q, 0, QSize);
          SBUtils.__Global.SBMove(e1Content, 0, E1, 0, E1Size);
          SBUtils.__Global.SBMove(e2Content, 0, E2, 0, E2Size);
          SBUtils.__Global.SBMove(uContent, 0, U, 0, USize);
        }
        return result;
      }
      finally
      {
        object obj = tag;
        SBUtils.__Global.FreeAndNil(ref obj);
        tag = (SBASN1Tree.TElASN1ConstrainedTag) obj;
      }
    }

    /// <summary>
    /// Builds a DER SEQUENCE with a version INTEGER of zero followed by eight INTEGERs in PKCS#1
    /// private key order, and saves it through SaveToBuffer, whose result is returned.
    /// </summary>
    public static bool EncodePrivateKey(
      byte[] PublicModulus,
      byte[] PublicExponent,
      byte[] PrivateExponent,
      byte[] Prime1,
      byte[] Prime2,
      byte[] Exponent1,
      byte[] Exponent2,
      byte[] Coef,
      ref byte[] OutBuffer,
      ref int OutSize)
    {
      SBASN1Tree.TElASN1ConstrainedTag elasN1ConstrainedTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
      // Tag 48 is a constructed SEQUENCE, and tag 2 below is INTEGER.
      elasN1ConstrainedTag.TagId = 48;
      byte[] ForInclusion = SBUtils.__Global.GetByteArrayFromByte((byte) 0);
      SBASN1Tree.TElASN1SimpleTag simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
      simpleTag.TagId = 2;
      simpleTag.Content = ForInclusion;
      SBUtils.__Global.ReleaseArray(ref ForInclusion);
      bool result;
      try
      {
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        // asymWriteInteger fills each INTEGER field; AddField(false) adds a primitive field, and
        // the cast to TElASN1SimpleTag relies on that.
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, PublicModulus);
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, PublicExponent);
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, PrivateExponent);
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, Prime1);
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, Prime2);
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, Exponent1);
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, Exponent2);
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, Coef);
        // OutBuffer and OutSize pass straight to SaveToBuffer, so the output sizing rules are its
        // own.
        result = elasN1ConstrainedTag.SaveToBuffer(ref OutBuffer, ref OutSize);
      }
      finally
      {
        object obj = elasN1ConstrainedTag;
        SBUtils.__Global.FreeAndNil(ref obj);
        elasN1ConstrainedTag = (SBASN1Tree.TElASN1ConstrainedTag) obj;
      }
      return result;
    }

    /// <summary>
    /// Builds the short 4-field form: version, modulus, public exponent and private exponent. The
    /// three-value DecodePrivateKey reads it back, but the eight-value overload and IsValidKey
    /// reject it because they need 9 fields.
    /// </summary>
    public static bool EncodePrivateKey(
      byte[] PublicModulus,
      byte[] PublicExponent,
      byte[] PrivateExponent,
      ref byte[] OutBuffer,
      ref int OutSize)
    {
      SBASN1Tree.TElASN1ConstrainedTag elasN1ConstrainedTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
      elasN1ConstrainedTag.TagId = 48;
      byte[] ForInclusion = SBUtils.__Global.GetByteArrayFromByte((byte) 0);
      SBASN1Tree.TElASN1SimpleTag simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
      simpleTag.TagId = 2;
      simpleTag.Content = ForInclusion;
      SBUtils.__Global.ReleaseArray(ref ForInclusion);
      bool result;
      try
      {
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, PublicModulus);
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, PublicExponent);
        simpleTag = (SBASN1Tree.TElASN1SimpleTag) elasN1ConstrainedTag.GetField(elasN1ConstrainedTag.AddField(false));
        SBASN1Tree.__Global.asymWriteInteger(simpleTag, PrivateExponent);
        result = elasN1ConstrainedTag.SaveToBuffer(ref OutBuffer, ref OutSize);
      }
      finally
      {
        object obj = elasN1ConstrainedTag;
        SBUtils.__Global.FreeAndNil(ref obj);
        elasN1ConstrainedTag = (SBASN1Tree.TElASN1ConstrainedTag) obj;
      }
      return result;
    }

    /// <summary>
    /// Checks a full PKCS#1 private key blob: both primes pass LIsPrime, their product equals the
    /// modulus, and e·d leaves a remainder of 1 modulo (P-1)(Q-1) or modulo that product divided by
    /// R. Example: p = 5, q = 11, e = 3, d = 7 gives e·d = 21; 21 mod 40 fails, but with R = 2 the
    /// quotient is 20 and 21 mod 20 = 1, so the key passes.
    /// </summary>
    public static bool IsValidKey(byte[] Blob)
    {
      byte[] PublicModulus = null;
      byte[] PublicExponent = null;
      byte[] PrivateExponent = null;
      byte[] Prime1 = null;
      byte[] Prime2 = null;
      byte[] E1 = null;
      byte[] E2 = null;
      byte[] U = null;
      bool result = false;
      int PublicModulusSize = 0;
      int PublicExponentSize = 0;
      int PrivateExponentSize = 0;
      int PSize = 0;
      int QSize = 0;
      int E1Size = 0;
      int E2Size = 0;
      int USize = 0;
      // The first call only learns sizes; its false result is expected because every capacity is
      // zero.
      DecodePrivateKey(Blob, ref PublicModulus, ref PublicModulusSize, ref PublicExponent, ref PublicExponentSize, ref PrivateExponent, ref PrivateExponentSize, ref Prime1, ref PSize, ref Prime2, ref QSize, ref E1, ref E1Size, ref E2, ref E2Size, ref U, ref USize);
      // Only the first five sizes must be positive; the CRT exponents and coefficient may be
      // empty, which gives zero-length arrays below.
      if (PublicModulusSize <= 0 || PublicExponentSize <= 0 || PrivateExponentSize <= 0 || PSize <= 0 || QSize <= 0)
        return result;
      PublicModulus = new byte[PublicModulusSize];
      PublicExponent = new byte[PublicExponentSize];
      PrivateExponent = new byte[PrivateExponentSize];
      Prime1 = new byte[PSize];
      Prime2 = new byte[QSize];
      E1 = new byte[E1Size];
      E2 = new byte[E2Size];
      U = new byte[USize];
      if (!DecodePrivateKey(Blob, ref PublicModulus, ref PublicModulusSize, ref PublicExponent, ref PublicExponentSize, ref PrivateExponent, ref PrivateExponentSize, ref Prime1, ref PSize, ref Prime2, ref QSize, ref E1, ref E1Size, ref E2, ref E2Size, ref U, ref USize))
        return result;
      SBMath.TLInt A;
      SBMath.__Global.LCreate(out A);
      SBMath.TLInt R1;
      SBMath.__Global.LCreate(out R1);
      SBMath.TLInt B;
      SBMath.__Global.LCreate(out B);
      SBMath.TLInt C;
      SBMath.__Global.LCreate(out C);
      SBMath.TLInt R2;
      SBMath.__Global.LCreate(out R2);
      SBMath.TLInt Temp;
      SBMath.__Global.LCreate(out Temp);
      SBMath.TLInt R;
      SBMath.__Global.LCreate(out R);
      try
      {
        SBUtils.__Global.PointerToLInt(ref B, Prime1);
        SBUtils.__Global.PointerToLInt(ref C, Prime2);
        // Primality is checked before the product, so a composite factor fails here first.
        if (!SBMath.__Global.LIsPrime(B, null, null, false))
          return result;
        if (!SBMath.__Global.LIsPrime(C, null, null, false))
          return result;
        SBUtils.__Global.PointerToLInt(ref R2, PublicModulus);
        SBMath.__Global.LMult(B, C, ref Temp);
        if (!SBMath.__Global.LEqual(Temp, R2))
          return result;
        SBUtils.__Global.PointerToLInt(ref A, PrivateExponent);
        SBUtils.__Global.PointerToLInt(ref R1, PublicExponent);
        // B and C become P-1 and Q-1 in place.
        SBMath.__Global.LDec(ref B);
        SBMath.__Global.LDec(ref C);
        SBMath.__Global.LGCD(B, C, ref R, ref R2);
        SBMath.__Global.LMult(B, C, ref Temp);
        // Divides (P-1)(Q-1), kept in Temp, by R, the third output of LGCD on P-1 and Q-1, leaving
        // the quotient in B.
        SBMath.__Global.LDiv(Temp, R, ref B, ref C);
        SBMath.__Global.LMult(A, R1, ref R2);
        // C becomes (e·d mod B) - 1 and, two steps later, B becomes (e·d mod Temp) - 1; a zero in
        // either one means the remainder was 1.
        SBMath.__Global.LModEx(R2, B, ref C);
        SBMath.__Global.LDec(ref C);
        SBMath.__Global.LModEx(R2, Temp, ref B);
        SBMath.__Global.LDec(ref B);
        result = SBMath.__Global.LNull(B) || SBMath.__Global.LNull(C);
      }
      finally
      {
        SBMath.__Global.LDestroy(ref A);
        SBMath.__Global.LDestroy(ref R1);
        SBMath.__Global.LDestroy(ref B);
        SBMath.__Global.LDestroy(ref C);
        SBMath.__Global.LDestroy(ref R2);
        SBMath.__Global.LDestroy(ref Temp);
        SBMath.__Global.LDestroy(ref R);
      }
      return result;
    }

    /// <summary>
    /// Reads an RSA public key from DER. By default it expects a SEQUENCE holding an algorithm
    /// SEQUENCE whose first field is the rsaEncryption OID, followed by a BIT STRING that wraps a
    /// SEQUENCE of modulus and exponent INTEGERs. With InnerValuesOnly the buffer is that inner
    /// SEQUENCE alone. Sizes follow the protocol of the other decoders, and INTEGER contents are
    /// copied as stored.
    /// </summary>
    public static bool DecodePublicKey(
      byte[] Buffer,
      ref byte[] PublicModulus,
      ref int PublicModulusSize,
      ref byte[] PublicExponent,
      ref int PublicExponentSize,
      ref byte[] AlgID,
      bool InnerValuesOnly = false)
    {
      bool result = false;
      if (!InnerValuesOnly)
      {
        SBASN1Tree.TElASN1ConstrainedTag outerTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
        try
        {
          // The buffer must hold exactly one top-level SEQUENCE; CheckType's second argument
          // selects constructed (true) or primitive (false).
          if (outerTag.LoadFromBuffer(Buffer, 0, Buffer != null ? Buffer.Length : 0) && outerTag.Count == 1 && outerTag.GetField(0).CheckType(48, true))
          {
            SBASN1Tree.TElASN1ConstrainedTag sequence = (SBASN1Tree.TElASN1ConstrainedTag) outerTag.GetField(0);
            // Tag 3 is BIT STRING.
            if (sequence.Count == 2 && sequence.GetField(0).CheckType(48, true) && sequence.GetField(1).CheckType(3, false))
            {
              SBASN1Tree.TElASN1ConstrainedTag algorithmTag = (SBASN1Tree.TElASN1ConstrainedTag) sequence.GetField(0);
              // Tag 6 is OBJECT IDENTIFIER, and its content must equal SB_OID_RSAENCRYPTION byte
              // for byte.
              if (algorithmTag.GetField(0).CheckType(6, false) && SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag) algorithmTag.GetField(0)).Content, SBConstants.__Global.SB_OID_RSAENCRYPTION))
              {
                // AlgID is set as soon as the OID matches, even when a later step fails.
                AlgID = ((SBASN1Tree.TElASN1SimpleTag) algorithmTag.GetField(0)).Content;
                byte[] data = ((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(1)).Content;
                // The BIT STRING content begins with one extra byte, which EncodePublicKey
                // prepends as a zero; Copy takes the remaining length-1 bytes so that the parse
                // below starts at the key SEQUENCE.
                data = SBStrUtils.__Global.Copy(data, 1, (data != null ? data.Length : 0) - 1);
                SBASN1Tree.TElASN1ConstrainedTag keyTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                try
                {
                  if (keyTag.LoadFromBuffer(data) && keyTag.Count == 1 && keyTag.GetField(0).CheckType(48, true))
                  {
                    SBASN1Tree.TElASN1ConstrainedTag keySequence = (SBASN1Tree.TElASN1ConstrainedTag) keyTag.GetField(0);
                    if (keySequence.Count == 2 && keySequence.GetField(0).CheckType(2, false) && keySequence.GetField(0).CheckType(2, false))
                    {
                      byte[] modulusContent = ((SBASN1Tree.TElASN1SimpleTag) keySequence.GetField(0)).Content;
                      int modulusLength = modulusContent != null ? modulusContent.Length : 0;
                      byte[] exponentContent = ((SBASN1Tree.TElASN1SimpleTag) keySequence.GetField(1)).Content;
                      int exponentLength = exponentContent != null ? exponentContent.Length : 0;
                      // When a buffer is short, both needed sizes are written back and false is
                      // returned before anything is copied.
                      if (PublicModulusSize < modulusLength || PublicExponentSize < exponentLength)
                      {
                        PublicModulusSize = modulusLength;
                        PublicExponentSize = exponentLength;
                        return result;
                      }
                      data = ((SBASN1Tree.TElASN1SimpleTag) keySequence.GetField(0)).Content;
                      PublicModulusSize = data != null ? data.Length : 0;
                      SBUtils.__Global.SBMove(data, 0, PublicModulus, 0, PublicModulusSize);
                      data = ((SBASN1Tree.TElASN1SimpleTag) keySequence.GetField(1)).Content;
                      PublicExponentSize = data != null ? data.Length : 0;
                      SBUtils.__Global.SBMove(data, 0, PublicExponent, 0, PublicExponentSize);
                      result = true;
                    }
                  }
                }
                finally
                {
                  object obj = keyTag;
                  SBUtils.__Global.FreeAndNil(ref obj);
                  keyTag = (SBASN1Tree.TElASN1ConstrainedTag) obj;
                }
              }
            }
          }
        }
        finally
        {
          object obj = outerTag;
          SBUtils.__Global.FreeAndNil(ref obj);
          outerTag = (SBASN1Tree.TElASN1ConstrainedTag) obj;
        }
      }
      else
      {
        SBASN1Tree.TElASN1ConstrainedTag keyTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
        try
        {
          // Inner form: the buffer must hold exactly one SEQUENCE of two primitive fields, the
          // modulus and then the exponent.
          if (keyTag.LoadFromBuffer(Buffer) && keyTag.Count == 1 && keyTag.GetField(0).CheckType(48, true))
          {
            SBASN1Tree.TElASN1ConstrainedTag keySequence = (SBASN1Tree.TElASN1ConstrainedTag) keyTag.GetField(0);
            if (keySequence.Count == 2 && keySequence.GetField(0).CheckType(2, false) && keySequence.GetField(0).CheckType(2, false))
            {
              byte[] modulusContent = ((SBASN1Tree.TElASN1SimpleTag) keySequence.GetField(0)).Content;
              int modulusLength = modulusContent != null ? modulusContent.Length : 0;
              byte[] exponentContent = ((SBASN1Tree.TElASN1SimpleTag) keySequence.GetField(1)).Content;
              int exponentLength = exponentContent != null ? exponentContent.Length : 0;
              // Same size protocol as the wrapped form.
              if (PublicModulusSize < modulusLength || PublicExponentSize < exponentLength)
              {
                PublicModulusSize = modulusLength;
                PublicExponentSize = exponentLength;
                return result;
              }
              byte[] data = ((SBASN1Tree.TElASN1SimpleTag) keySequence.GetField(0)).Content;
              PublicModulusSize = data != null ? data.Length : 0;
              SBUtils.__Global.SBMove(data, 0, PublicModulus, 0, PublicModulusSize);
              data = ((SBASN1Tree.TElASN1SimpleTag) keySequence.GetField(1)).Content;
              PublicExponentSize = data != null ? data.Length : 0;
              SBUtils.__Global.SBMove(data, 0, PublicExponent, 0, PublicExponentSize);
              result = true;
            }
          }
        }
        finally
        {
          object obj = keyTag;
          SBUtils.__Global.FreeAndNil(ref obj);
          keyTag = (SBASN1Tree.TElASN1ConstrainedTag) obj;
        }
      }
      return result;
    }

    /// <summary>
    /// Writes an RSA public key as DER. The default form is SEQUENCE { SEQUENCE { OID AlgID, NULL
    /// }, BIT STRING { 00, SEQUENCE { INTEGER modulus, INTEGER exponent } } }; with InnerValuesOnly
    /// only the inner SEQUENCE is written. Both integers pass through FormatIntegerValue so they
    /// read as positive.
    /// </summary>
    public static bool EncodePublicKey(
      byte[] PublicModulus,
      byte[] PublicExponent,
      byte[] AlgID,
      ref byte[] OutBuffer,
      ref int OutSize,
      bool InnerValuesOnly = false)
    {
      byte[] keyData = null;
      bool result = false;
      if (!InnerValuesOnly)
      {
        SBASN1Tree.TElASN1ConstrainedTag outerTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
        try
        {
          outerTag.TagId = 48;
          SBASN1Tree.TElASN1ConstrainedTag algorithmTag = (SBASN1Tree.TElASN1ConstrainedTag) outerTag.GetField(outerTag.AddField(true));
          algorithmTag.TagId = 48;
          SBASN1Tree.TElASN1SimpleTag simpleTag = (SBASN1Tree.TElASN1SimpleTag) algorithmTag.GetField(algorithmTag.AddField(false));
          simpleTag.TagId = 6;
          simpleTag.Content = AlgID;
          simpleTag = (SBASN1Tree.TElASN1SimpleTag) algorithmTag.GetField(algorithmTag.AddField(false));
          // Tag 5 is NULL, the empty algorithm parameters.
          simpleTag.TagId = 5;
          simpleTag.Content = SBUtils.__Global.EmptyArray();
          SBASN1Tree.TElASN1ConstrainedTag keyTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
          keyTag.TagId = 48;
          try
          {
            simpleTag = (SBASN1Tree.TElASN1SimpleTag) keyTag.GetField(keyTag.AddField(false));
            simpleTag.TagId = 2;
            // FormatIntegerValue prepends 00 when the top bit is set, so the modulus is not read
            // as negative.
            simpleTag.Content = FormatIntegerValue(PublicModulus);
            simpleTag = (SBASN1Tree.TElASN1SimpleTag) keyTag.GetField(keyTag.AddField(false));
            simpleTag.TagId = 2;
            simpleTag.Content = FormatIntegerValue(PublicExponent);
            // First SaveToBuffer with a null buffer and zero size only learns the length; the
            // buffer is then allocated and the second call fills it.
            int keyDataSize = 0;
            keyTag.SaveToBuffer(ref keyData, ref keyDataSize);
            SBUtils.__Global.SetLength(ref keyData, keyDataSize);
            if (!keyTag.SaveToBuffer(ref keyData, ref keyDataSize))
              return result;
            SBUtils.__Global.SetLength(ref keyData, keyDataSize);
            // The leading zero byte is the BIT STRING's count of unused bits; DecodePublicKey
            // skips exactly this one byte.
            keyData = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromByte((byte) 0), keyData);
          }
          finally
          {
            object obj = keyTag;
            SBUtils.__Global.FreeAndNil(ref obj);
            keyTag = (SBASN1Tree.TElASN1ConstrainedTag) obj;
          }
          simpleTag = (SBASN1Tree.TElASN1SimpleTag) outerTag.GetField(outerTag.AddField(false));
          simpleTag.TagId = 3;
          // The BIT STRING gets a copy of keyData rather than the local array itself.
          simpleTag.Content = SBUtils.__Global.CloneArray(keyData);
          // The outer save uses the caller's buffer and size, so its sizing rules apply to
          // OutBuffer and OutSize.
          result = outerTag.SaveToBuffer(ref OutBuffer, ref OutSize);
        }
        finally
        {
          object obj = outerTag;
          SBUtils.__Global.FreeAndNil(ref obj);
          outerTag = (SBASN1Tree.TElASN1ConstrainedTag) obj;
        }
      }
      else
      {
        SBASN1Tree.TElASN1ConstrainedTag keyTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
        keyTag.TagId = 48;
        try
        {
          SBASN1Tree.TElASN1SimpleTag simpleTag = (SBASN1Tree.TElASN1SimpleTag) keyTag.GetField(keyTag.AddField(false));
          simpleTag.TagId = 2;
          simpleTag.Content = FormatIntegerValue(PublicModulus);
          simpleTag = (SBASN1Tree.TElASN1SimpleTag) keyTag.GetField(keyTag.AddField(false));
          simpleTag.TagId = 2;
          simpleTag.Content = FormatIntegerValue(PublicExponent);
          result = keyTag.SaveToBuffer(ref OutBuffer, ref OutSize);
        }
        finally
        {
          object obj = keyTag;
          SBUtils.__Global.FreeAndNil(ref obj);
          keyTag = (SBASN1Tree.TElASN1ConstrainedTag) obj;
        }
      }
      return result;
    }

    /// <summary>
    /// PSS signing with a PKCS#1 private key blob: decodes the modulus and both exponents with the
    /// usual two-pass sizing, then hands them to the component overload. KeyBlobStart and
    /// KeyBlobSize are not applied to the decode, which reads KeyBlob from its start.
    /// </summary>
    public static bool SignPSS(
      byte[] HashValue,
      int HashValueStart,
      int HashValueSize,
      int HashAlgorithm,
      int SaltSize,
      byte[] KeyBlob,
      int KeyBlobStart,
      int KeyBlobSize,
      ref byte[] Signature,
      int SignatureStart,
      ref int SignatureSize,
      TElRSAAntiTimingParams AntiTimingParams)
    {
      byte[] PublicModulus = null;
      byte[] PublicExponent = null;
      byte[] PrivateExponent = null;
      bool result = false;
      int PublicModulusSize = 0;
      int PublicExponentSize = 0;
      int PrivateExponentSize = 0;
      DecodePrivateKey(KeyBlob, ref PublicModulus, ref PublicModulusSize, ref PublicExponent, ref PublicExponentSize, ref PrivateExponent, ref PrivateExponentSize);
      // The first decode only reports sizes; any zero length means the blob did not parse or lacks
      // a value, and false is returned.
      if (PublicModulusSize <= 0 || PublicExponentSize <= 0 || PrivateExponentSize <= 0)
        return result;
      PublicModulus = new byte[PublicModulusSize];
      PublicExponent = new byte[PublicExponentSize];
      PrivateExponent = new byte[PrivateExponentSize];
      return DecodePrivateKey(KeyBlob, ref PublicModulus, ref PublicModulusSize, ref PublicExponent, ref PublicExponentSize, ref PrivateExponent, ref PrivateExponentSize) && SignPSS(HashValue, HashValueStart, HashValueSize, HashAlgorithm, SaltSize, PublicModulus, 0, PublicModulusSize, PublicExponent, 0, PublicExponentSize, PrivateExponent, 0, PrivateExponentSize, ref Signature, SignatureStart, ref SignatureSize, AntiTimingParams);
    }

    /// <summary>
    /// PSS signing from separate key parts: finds the modulus bit length, asks EncodePSS for an
    /// encoded message one bit shorter than the modulus, and signs it with SignRSASP1. Each key
    /// part is first copied out of its source array at the given start and size.
    /// </summary>
    public static bool SignPSS(
      byte[] HashValue,
      int HashValueStart,
      int HashValueSize,
      int HashAlgorithm,
      int SaltSize,
      byte[] PublicModulus,
      int PublicModulusStart,
      int PublicModulusSize,
      byte[] PublicExponent,
      int PublicExponentStart,
      int PublicExponentSize,
      byte[] PrivateExponent,
      int PrivateExponentStart,
      int PrivateExponentSize,
      ref byte[] Signature,
      int SignatureStart,
      ref int SignatureSize,
      TElRSAAntiTimingParams AntiTimingParams)
    {
      byte[] modulus = null;
      byte[] publicExponent = null;
      byte[] privateExponent = null;
      bool result = false;
      SBMath.TLInt Source;
      SBMath.__Global.LCreate(out Source);
      SBUtils.__Global.SetLength(ref modulus, PublicModulusSize);
      SBUtils.__Global.SBMove(PublicModulus, PublicModulusStart, modulus, 0, PublicModulusSize);
      SBUtils.__Global.PointerToLInt(ref Source, modulus, PublicModulusSize);
      // The bit count of the modulus decides the encoded message size; the TLInt is only needed
      // for this and is freed right away.
      int bits = (int) SBMath.__Global.LBitCount(Source);
      SBMath.__Global.LDestroy(ref Source);
      // A zero modulus has no bits; SignatureSize is set to 0 and false returned.
      if (bits == 0)
      {
        SignatureSize = 0;
        return result;
      }
      --bits;
      // The encoded message length is the bit count minus one, rounded up to whole bytes. Example:
      // a 2048-bit modulus gives 2047 bits and (2047 + 7) >> 3 = 256 bytes; a 1025-bit modulus
      // gives 1024 bits and 128 bytes.
      int encodedSize = bits + 7 >> 3;
      // A 1-bit modulus gives encodedSize 0 and returns false with SignatureSize unchanged; only a
      // real shortfall reports the needed size.
      if (encodedSize <= 0 || SignatureSize < encodedSize)
      {
        if (encodedSize > 0)
          SignatureSize = encodedSize;
        return result;
      }
      byte[] encodedMessage = new byte[encodedSize];
      // EncodePSS receives the bit count so it can fit the message into the bits that remain; its
      // failure ends the method with false.
      if (!EncodePSS(HashValue, HashValueStart, HashValueSize, HashAlgorithm, SaltSize, bits, ref encodedMessage, 0, ref encodedSize))
        return result;
      SBUtils.__Global.SetLength(ref publicExponent, PublicExponentSize);
      SBUtils.__Global.SBMove(PublicExponent, PublicExponentStart, publicExponent, 0, PublicExponentSize);
      SBUtils.__Global.SetLength(ref privateExponent, PrivateExponentSize);
      SBUtils.__Global.SBMove(PrivateExponent, PrivateExponentStart, privateExponent, 0, PrivateExponentSize);
      // Whether the signature fits and how large it is is left to SignRSASP1.
      return SignRSASP1(encodedMessage, encodedSize, modulus, PublicModulusSize, publicExponent, PublicExponentSize, privateExponent, PrivateExponentSize, ref Signature, SignatureStart, ref SignatureSize, AntiTimingParams);
    }

    /// <summary>
    /// Computes InBuffer raised to Exponent modulo Modulus with blinding: the input is multiplied
    /// by R and reduced before the exponentiation, and the result by K and reduced afterwards. When
    /// AntiTimingParams is null, R and K keep whatever LCreate gave them. The output must hold
    /// ModulusSize bytes; otherwise that size is written back and false is returned.
    /// </summary>
    public static bool PerformExponentiation(
      byte[] Modulus,
      int ModulusStartIndex,
      int ModulusSize,
      byte[] Exponent,
      int ExponentStartIndex,
      int ExponentSize,
      byte[] InBuffer,
      int InStartIndex,
      int InSize,
      byte[] OutBuffer,
      int OutStartIndex,
      ref int OutSize,
      TElRSAAntiTimingParams AntiTimingParams)
    {
      SBUtils.__Global.IntCheckA();
      bool result;
      if (OutSize >= ModulusSize)
      {
        SBMath.TLInt Source;
        SBMath.__Global.LCreate(out Source);
        SBMath.TLInt ExponentInt;
        SBMath.__Global.LCreate(out ExponentInt);
        SBMath.TLInt ModulusInt;
        SBMath.__Global.LCreate(out ModulusInt);
        SBMath.TLInt Result;
        SBMath.__Global.LCreate(out Result);
        SBMath.TLInt R;
        SBMath.__Global.LCreate(out R);
        SBMath.TLInt K;
        SBMath.__Global.LCreate(out K);
        SBMath.TLInt Temp;
        SBMath.__Global.LCreate(out Temp);
        try
        {
          SBUtils.__Global.PointerToLInt(ref Source, InBuffer, InStartIndex, InSize);
          SBUtils.__Global.PointerToLInt(ref ExponentInt, Exponent, ExponentStartIndex, ExponentSize);
          SBUtils.__Global.PointerToLInt(ref ModulusInt, Modulus, ModulusStartIndex, ModulusSize);
          if (AntiTimingParams != null)
            AntiTimingParams.GetNextBlindingPair(R, K);
          SBMath.__Global.LMult(Source, R, ref Temp);
          SBMath.__Global.LModEx(Temp, ModulusInt, ref Source);
          SBMath.__Global.LMModPower(Source, ExponentInt, ModulusInt, ref Result, null, null, false);
          SBMath.__Global.LMult(Result, K, ref Temp);
          SBMath.__Global.LModEx(Temp, ModulusInt, ref Result);
          // Writes into OutBuffer from OutStartIndex and updates OutSize to the bytes written.
          SBUtils.__Global.LIntToPointer(Result, ref OutBuffer, OutStartIndex, ref OutSize);
          result = true;
        }
        finally
        {
          SBMath.__Global.LDestroy(ref Source);
          SBMath.__Global.LDestroy(ref ExponentInt);
          SBMath.__Global.LDestroy(ref ModulusInt);
          SBMath.__Global.LDestroy(ref Result);
          SBMath.__Global.LDestroy(ref R);
          SBMath.__Global.LDestroy(ref K);
          SBMath.__Global.LDestroy(ref Temp);
        }
      }
      else
      {
        OutSize = ModulusSize;
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Private-key exponentiation through the CRT values of a 9-field PKCS#1 blob: m1 = s^dP mod p,
    /// m2 = s^dQ mod q, h = qInv·(m1 - m2) mod p and result = m2 + h·q, with the same blinding pair
    /// as the other overload. The result is cut to the modulus length and copied to OutBuffer at
    /// OutStartIndex.
    /// </summary>
    public static bool PerformExponentiation(
      byte[] Blob,
      int BlobStartIndex,
      int BlobSize,
      byte[] InBuffer,
      int InStartIndex,
      int InSize,
      byte[] OutBuffer,
      int OutStartIndex,
      ref int OutSize,
      TElRSAAntiTimingParams AntiTimingParams)
    {
      byte[] PublicModulus = null;
      byte[] PublicExponent = null;
      byte[] PrivateExponent = null;
      byte[] Prime1 = null;
      byte[] Prime2 = null;
      byte[] Exponent1 = null;
      byte[] Exponent2 = null;
      byte[] Coef = null;
      SBUtils.__Global.IntCheckA();
      bool result = false;
      int PublicModulusSize = 0;
      int PublicExponentSize = 0;
      int PrivateExponentSize = 0;
      int PSize = 0;
      int QSize = 0;
      int E1Size = 0;
      int E2Size = 0;
      int USize = 0;
      // Decodes from a copy of the blob's range, first with null buffers to learn the eight sizes.
      DecodePrivateKey(SBUtils.__Global.CloneArray(Blob, BlobStartIndex, BlobSize), ref PublicModulus, ref PublicModulusSize, ref PublicExponent, ref PublicExponentSize, ref PrivateExponent, ref PrivateExponentSize, ref Prime1, ref PSize, ref Prime2, ref QSize, ref Exponent1, ref E1Size, ref Exponent2, ref E2Size, ref Coef, ref USize);
      // Every value, CRT parts included, must be present; a short 4-field blob fails here.
      if (PublicModulusSize <= 0 || PublicExponentSize <= 0 || PrivateExponentSize <= 0 || PSize <= 0 || QSize <= 0 || E1Size <= 0 || E2Size <= 0 || USize <= 0)
        return result;
      // Output capacity is checked against the modulus length before any arithmetic.
      if (OutSize < PublicModulusSize)
      {
        OutSize = PublicModulusSize;
        return result;
      }
      SBUtils.__Global.SetLength(ref PublicModulus, PublicModulusSize);
      SBUtils.__Global.SetLength(ref PublicExponent, PublicExponentSize);
      SBUtils.__Global.SetLength(ref PrivateExponent, PrivateExponentSize);
      SBUtils.__Global.SetLength(ref Prime1, PSize);
      SBUtils.__Global.SetLength(ref Prime2, QSize);
      SBUtils.__Global.SetLength(ref Exponent1, E1Size);
      SBUtils.__Global.SetLength(ref Exponent2, E2Size);
      SBUtils.__Global.SetLength(ref Coef, USize);
      if (DecodePrivateKey(SBUtils.__Global.CloneArray(Blob, BlobStartIndex, BlobSize), ref PublicModulus, ref PublicModulusSize, ref PublicExponent, ref PublicExponentSize, ref PrivateExponent, ref PrivateExponentSize, ref Prime1, ref PSize, ref Prime2, ref QSize, ref Exponent1, ref E1Size, ref Exponent2, ref E2Size, ref Coef, ref USize))
      {
        SBMath.TLInt N;
        SBMath.__Global.LCreate(out N);
        SBMath.TLInt D;
        SBMath.__Global.LCreate(out D);
        SBMath.TLInt P;
        SBMath.__Global.LCreate(out P);
        SBMath.TLInt Q;
        SBMath.__Global.LCreate(out Q);
        SBMath.TLInt DP;
        SBMath.__Global.LCreate(out DP);
        SBMath.TLInt DQ;
        SBMath.__Global.LCreate(out DQ);
        SBMath.TLInt QInv;
        SBMath.__Global.LCreate(out QInv);
        SBMath.TLInt M1;
        SBMath.__Global.LCreate(out M1);
        SBMath.TLInt M2;
        SBMath.__Global.LCreate(out M2);
        SBMath.TLInt Source;
        SBMath.__Global.LCreate(out Source);
        SBMath.TLInt Acc;
        SBMath.__Global.LCreate(out Acc);
        SBMath.TLInt Temp;
        SBMath.__Global.LCreate(out Temp);
        SBMath.TLInt Blinding;
        SBMath.__Global.LCreate(out Blinding);
        SBMath.TLInt Unblinding;
        SBMath.__Global.LCreate(out Unblinding);
        byte[] modulusCopy;
        int size;
        byte[] output;
        try
        {
          // The copy is kept only for its length, which caps the output after the TLInt values are
          // destroyed.
          modulusCopy = SBUtils.__Global.CloneArray(PublicModulus, 0, PublicModulusSize);
          SBUtils.__Global.PointerToLInt(ref N, PublicModulus, PublicModulusSize);
          SBUtils.__Global.PointerToLInt(ref D, PrivateExponent, PrivateExponentSize);
          SBUtils.__Global.PointerToLInt(ref P, Prime1, PSize);
          SBUtils.__Global.PointerToLInt(ref Q, Prime2, QSize);
          SBUtils.__Global.PointerToLInt(ref DP, Exponent1, E1Size);
          SBUtils.__Global.PointerToLInt(ref DQ, Exponent2, E2Size);
          SBUtils.__Global.PointerToLInt(ref QInv, Coef, USize);
          SBUtils.__Global.PointerToLInt(ref Source, InBuffer, InStartIndex, InSize);
          if (AntiTimingParams != null)
            AntiTimingParams.GetNextBlindingPair(Blinding, Unblinding);
          // Blinding: the input is multiplied by Blinding modulo N before both CRT
          // exponentiations, and Unblinding is applied to the recombined result.
          SBMath.__Global.LMult(Source, Blinding, ref Temp);
          SBMath.__Global.LModEx(Temp, N, ref Source);
          SBMath.__Global.LMModPower(Source, DP, P, ref M1, null, null, false);
          SBMath.__Global.LMModPower(Source, DQ, Q, ref M2, null, null, false);
          // Builds (m1 - m2) mod p without a negative value. If m1 is not greater than m2, the
          // difference m2 - m1 is subtracted from P. Example: p = 11, m1 = 3, m2 = 7 give Acc = 4
          // and Temp = 7, which equals -4 mod 11.
          if (SBMath.__Global.LGreater(M1, M2))
          {
            SBMath.__Global.LSub(M1, M2, ref Temp);
          }
          else
          {
            SBMath.__Global.LSub(M2, M1, ref Acc);
            // When m1 equals m2, Acc is zero and Temp becomes P itself, which the reduction modulo
            // P below turns into zero.
            if (SBMath.__Global.LGreater(P, Acc))
            {
              SBMath.__Global.LSub(P, Acc, ref Temp);
            }
            else
            {
              // A difference of at least P is reduced first. If it is an exact multiple, Temp ends
              // as P, and the next reduction gives zero.
              SBMath.__Global.LModEx(Acc, P, ref Temp);
              SBMath.__Global.LSub(P, Temp, ref Acc);
              SBMath.__Global.LCopy(ref Temp, Acc);
            }
          }
          // h = qInv·Temp mod P.
          SBMath.__Global.LMult(Temp, QInv, ref Acc);
          SBMath.__Global.LModEx(Acc, P, ref Temp);
          // DQ is no longer needed after the exponentiation, so it is reused to hold h·q.
          SBMath.__Global.LMult(Temp, Q, ref DQ);
          // m2 + h·q is the CRT result; it is then multiplied by Unblinding and reduced modulo N.
          SBMath.__Global.LAdd(M2, DQ, ref Acc);
          SBMath.__Global.LMult(Acc, Unblinding, ref Temp);
          SBMath.__Global.LModEx(Temp, N, ref Acc);
          // Four bytes per 32-bit digit bound the size; LIntToPointer lowers size to the bytes
          // written.
          size = Acc.Length * 4;
          output = new byte[size];
          SBUtils.__Global.LIntToPointer(Acc, ref output, ref size);
        }
        finally
        {
          SBMath.__Global.LDestroy(ref N);
          SBMath.__Global.LDestroy(ref D);
          SBMath.__Global.LDestroy(ref P);
          SBMath.__Global.LDestroy(ref Q);
          SBMath.__Global.LDestroy(ref DP);
          SBMath.__Global.LDestroy(ref DQ);
          SBMath.__Global.LDestroy(ref QInv);
          SBMath.__Global.LDestroy(ref M1);
          SBMath.__Global.LDestroy(ref M2);
          SBMath.__Global.LDestroy(ref Source);
          SBMath.__Global.LDestroy(ref Acc);
          SBMath.__Global.LDestroy(ref Temp);
          SBMath.__Global.LDestroy(ref Blinding);
          SBMath.__Global.LDestroy(ref Unblinding);
        }
        SBUtils.__Global.SetLength(ref output, size);
        int modulusLength = modulusCopy != null ? modulusCopy.Length : 0;
        // As in ValidateSignature, extra leading bytes are dropped so only the last modulusLength
        // bytes are kept.
        if (size > modulusLength)
        {
          SBUtils.__Global.SBMove(output, size - modulusLength, output, 0, modulusLength);
          SBUtils.__Global.SetLength(ref output, modulusLength);
        }
        // OutSize reports at most the modulus length, and that many bytes are copied to the
        // caller's buffer.
        OutSize = (int) SBUtils.__Global.Min((long) (output != null ? output.Length : 0), (long) modulusLength);
        SBUtils.__Global.SBMove(output, 0, OutBuffer, OutStartIndex, OutSize);
        result = true;
      }
      else
        result = false;
      return result;
    }

    /// <summary>
    /// Always throws with error code 513; every External* method reaches this and then goes through
    /// DefaultExceptionHandler.
    /// </summary>
    internal static void IntExternalGenerate(
      int Bits,
      ref byte[] PublicModulus,
      ref byte[] PublicExponent,
      ref byte[] PrivateExponent,
      ref byte[] P,
      ref byte[] Q,
      ref byte[] DP,
      ref byte[] DQ,
      ref byte[] U)
    {
      throw new SBUtils.ESecureBlackboxError(513, "Method not implemented for the active platform: SBRSA.IntExternalGenerate()");
    }

    /// <summary>
    /// Mask generation: hashes the seed bytes, InBuffer from StartIndex for Count bytes, each
    /// followed by a 4-byte counter written by GetBytes32 from zero upward. It joins the digests
    /// until Needed bytes exist and then truncates. Example: a 20-byte digest and Needed = 50 use
    /// counters 0, 1 and 2, giving 60 bytes cut to 50.
    /// </summary>
    internal static byte[] MGF1(
      byte[] InBuffer,
      int StartIndex,
      int Count,
      int Needed,
      int HashAlg)
    {
      byte[] result = SBUtils.__Global.EmptyArray();
      byte[] digest = SBUtils.__Global.EmptyArray();
      int digestSize = TElHashFunction.GetDigestSizeBits(HashAlg, (TElCustomCryptoProvider) null);
      // An unknown hash algorithm, reported as -1 bits, or Needed = 0 returns an empty array
      // without hashing.
      if (digestSize == -1 || Needed == 0)
        return result;
      digestSize >>= 3;
      // The seed is copied once; only the four counter bytes after it change from one round to the
      // next.
      byte[] Buffer = new byte[Count + 4];
      SBUtils.__Global.SBMove(InBuffer, StartIndex, Buffer, 0, Count);
      uint counter = 0;
      TElHashFunction hashFunction = new TElHashFunction(HashAlg, (TElCustomCryptoProvider) null);
      while ((result != null ? result.Length : 0) < Needed)
      {
        SBUtils.__Global.GetBytes32(counter, ref Buffer, Count);
        // Reset is called before each round so every digest covers only the current seed and
        // counter.
        hashFunction.Reset();
        hashFunction.Update(Buffer, 0, Count + 4);
        digest = hashFunction.Finish();
        int offset = result != null ? result.Length : 0;
        SBUtils.__Global.SetLength(ref result, offset + digestSize);
        SBUtils.__Global.SBMove(digest, 0, result, offset, digestSize);
        ++counter;
        SBUtils.__Global.ReleaseArray(ref digest);
      }
      object obj = hashFunction;
      SBUtils.__Global.FreeAndNil(ref obj);
      hashFunction = (TElHashFunction) obj;
      // Cuts the whole digests down to exactly Needed bytes.
      SBUtils.__Global.SetLength(ref result, Needed);
      return result;
    }

    /// <summary>
    /// Public-key step of signature verification: raises Signature to PublicExponent modulo
    /// PublicModulus into EMessage through PerformExponentiation, with no anti-timing parameters.
    /// EMessage must hold PublicModulusSize bytes; otherwise the needed size is written back and
    /// false is returned.
    /// </summary>
    internal static bool VerifyRSAVP1(
      byte[] Signature,
      int SignatureStart,
      int SignatureSize,
      byte[] PublicModulus,
      int PublicModulusStart,
      int PublicModulusSize,
      byte[] PublicExponent,
      int PublicExponentStart,
      int PublicExponentSize,
      ref byte[] EMessage,
      int EMessageStart,
      ref int EMessageSize)
    {
      bool result = false;
      if (EMessageSize < PublicModulusSize)
      {
        EMessageSize = PublicModulusSize;
        return result;
      }
      return PerformExponentiation(PublicModulus, PublicModulusStart, PublicModulusSize, PublicExponent, PublicExponentStart, PublicExponentSize, Signature, SignatureStart, SignatureSize, EMessage, EMessageStart, ref EMessageSize, null);
    }

    /// <summary>
    /// Prepares big-endian bytes as DER INTEGER content that reads as non-negative. An empty input
    /// becomes a single 00, an input whose first byte has the top bit set gets 00 in front, and any
    /// other input is copied as is. Example: 80 01 becomes 00 80 01 and 7F stays 7F; extra leading
    /// zeros are not removed.
    /// </summary>
    internal static byte[] FormatIntegerValue(byte[] Buffer)
    {
      int length = Buffer != null ? Buffer.Length : 0;
      byte[] result = null;
      if (length == 0)
      {
        result = SBUtils.__Global.GetByteArrayFromByte((byte) 0);
      }
      else if (Buffer[0] >= 128)
      {
        SBUtils.__Global.SetLength(ref result, length + 1);
        SBUtils.__Global.SBMove(Buffer, 0, result, 1, length);
        result[0] = 0;
      }
      else
      {
        SBUtils.__Global.SetLength(ref result, length);
        SBUtils.__Global.SBMove(Buffer, 0, result, 0, length);
      }
      return result;
    }
  }
}
