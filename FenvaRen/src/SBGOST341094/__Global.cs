/*
 * Big-number helpers that generate signature domain values. Procedure_A grows a prime of about
 * Size bits from a fixed small prime by repeatedly doubling the bit length. Procedure_B runs it
 * twice to get primes q and q', then finds a 1024-bit prime P whose P-1 is a multiple of q*q'.
 * Procedure_C derives an element A from P and Q. Random words come from a linear congruential
 * sequence seeded by x0 and c, and the seed is carried forward between calls through return
 * values. Powers of two are cached in an array owned by each procedure call and freed in its
 * finally block; byte-array conversion helpers sit alongside.
 */
using System.Runtime.InteropServices;
using SBMath;
using SBRandom;
using SBStrUtils;
using SBUtils;

namespace SBGOST341094
{
  [ComVisible(true)]
  public class __Global
  {
    /// <summary>
    /// Returns the cached number for exponent N, created on first request by shifting a fresh
    /// number left N bits. The cache grows to N+1 slots when needed, with new slots starting null.
    /// Entries stay owned by the array, so callers must not destroy the returned value; the owner
    /// frees everything with SetLength_BI(ref aPow2, 0).
    /// </summary>
    private static TLInt GetPowerOfTwo(int N, ref TLInt[] aPow2)
    {
      int count = aPow2 == null ? 0 : aPow2.Length;
      if (N >= count)
      {
        if (count == 0)
          aPow2 = new TLInt[N + 1];
        else
        {
          System.Array.Resize(ref aPow2, N + 1);
        }
        for (int index = count; index <= N; ++index)
          aPow2[index] = null;
      }
      if (aPow2[N] == null)
      {
        SBMath.__Global.LCreate(out aPow2[N]);
        SBMath.__Global.LShlEx(ref aPow2[N], N);
      }
      return aPow2[N];
    }

    /// <summary>
    /// Same caching as GetPowerOfTwo; Procedure_B uses this copy with its own cache array.
    /// </summary>
    private static TLInt GetPowerOfTwoB(int N, ref TLInt[] aPow2)
    {
      int count = aPow2 == null ? 0 : aPow2.Length;
      if (N >= count)
      {
        if (count == 0)
          aPow2 = new TLInt[N + 1];
        else
        {
          System.Array.Resize(ref aPow2, N + 1);
        }
        for (int index = count; index <= N; ++index)
          aPow2[index] = null;
      }
      if (aPow2[N] == null)
      {
        SBMath.__Global.LCreate(out aPow2[N]);
        SBMath.__Global.LShlEx(ref aPow2[N], N);
      }
      return aPow2[N];
    }

    /// <summary>
    /// Resizes an array of numbers and manages what it holds: growing creates a number in each new
    /// slot, and shrinking destroys the numbers in dropped slots before trimming. Example: going
    /// from length 3 to 1 destroys slots 1 and 2, and Size 0 releases every element.
    /// </summary>
    internal static void SetLength_BI(ref TLInt[] Arr, int Size)
    {
      TLInt[] current = Arr;
      int oldLength = current != null ? current.Length : 0;
      if (Size == oldLength)
        return;
      if (Size > oldLength)
      {
        if (oldLength == 0)
          Arr = new TLInt[Size];
        else
        {
          System.Array.Resize(ref Arr, Size);
        }
        for (int index = oldLength; index <= Size - 1; ++index)
          SBMath.__Global.LCreate(out Arr[index]);
      }
      else
      {
        for (int index = Size; index <= oldLength - 1; ++index)
          SBMath.__Global.LDestroy(ref Arr[index]);
        System.Array.Resize(ref Arr, Size);
      }
    }

    /// <summary>
    /// Allocates when Arr is null and returns at once when the length already matches.
    /// </summary>
    internal static void SetLength_BA(ref byte[] Arr, int Size)
    {
      byte[] current = Arr;
      if ((current == null ? 0 : current.Length) == Size)
        return;
      if (Arr == null)
        Arr = new byte[Size];
      else
        SBUtils.__Global.SetLength(ref Arr, Size);
    }

    /// <summary>
    /// Reads Size bytes of Arr from Offset into Res through a temporary copy that is released
    /// afterwards.
    /// </summary>
    internal static void BA_to_PLInt(byte[] Arr, int Offset, int Size, ref TLInt Res)
    {
      byte[] Value = SBStrUtils.__Global.SBCopy(Arr, Offset, Size);
      SBUtils.__Global.PointerToLInt(ref Res, Value);
      SBUtils.__Global.ReleaseArray(ref Value);
    }

    /// <summary>
    /// Writes the bytes of V into Size bytes of Arr at Offset, right-aligned with zero-filled
    /// leading slots. Example: a value giving 3 bytes with Size 5 writes two zeros, then the 3
    /// bytes.
    /// </summary>
    internal static void PLInt_to_BA(TLInt V, byte[] Arr, int Offset, int Size)
    {
      byte[] bytes = null;
      string hex = SBMath.__Global.LToStr(V);
      string hexCopy = hex;
      int hexLength = hexCopy != null ? hexCopy.Length : 0;
      // Two hex digits make one byte, so 6 digits give 3 bytes; length is passed by reference, and
      // the padding below uses its value after the call.
      int length = hexLength >> 1;
      SBGOST341094.__Global.SetLength_BA(ref bytes, length);
      SBUtils.__Global.StringToBinary(hex, ref bytes, ref length);
      int pad = length < Size ? Size - length : 0;
      int padEnd = Offset + pad - 1;
      for (int index = Offset; index <= padEnd; ++index)
        Arr[index] = (byte) 0;
      int source = 0;
      for (int index = padEnd + 1; index <= Offset + Size - 1; ++index)
      {
        Arr[index] = bytes[source];
        ++source;
      }
    }

    /// <summary>
    /// Res receives A^E mod N; used by the primality tests and by Procedure_C.
    /// </summary>
    internal static void LModPower(TLInt A, TLInt E, TLInt N, ref TLInt Res)
    {
      SBMath.__Global.LMModPower(A, E, N, ref Res, null, null, true);
    }

    /// <summary>
    /// Converts a number to 32 bits through its text form, parsed with the $ prefix. More than 8
    /// digits cannot fit, so a 9-digit value such as 1FFFFFFFF raises EElMathException.
    /// </summary>
    internal static uint BigNum_to_Int(TLInt V)
    {
      string hex = SBMath.__Global.LToStr(V);
      string hexCopy = hex;
      if ((hex != null ? hexCopy.Length : 0) > 8)
        throw new SBMath.EElMathException("Number too large");
      return (uint) SBStrUtils.__Global.StrToInt("$" + hex);
    }

    /// <summary>
    /// Replaces invalid seeds with random draws below limit = 2^Bits. x0 must be nonzero and not
    /// above the limit, and c must also be odd. Example: with Bits 16 the limit is 65536, and c = 4
    /// is redrawn until an odd value appears. Valid inputs are kept, so the same x0 and c give the
    /// same result.
    /// </summary>
    internal static void Check_X0_C(int Bits, ref ulong x0, ref ulong c)
    {
      ulong limit = 1UL << Bits;
      while (x0 == 0UL || (uint) x0 > limit)
        x0 = (ulong) SBRandom.__Global.SBRndGenerate((uint) limit);
      while (c == 0UL || (uint) c > limit || c % 2UL == 0UL)
        c = (ulong) SBRandom.__Global.SBRndGenerate((uint) limit);
    }

    /// <summary>
    /// Builds a chain of primes by halving bit lengths. A fixed prime seeds the smallest size, and
    /// each larger prime p is built as q*N+1 from the prime q one level below. Returns the next
    /// seed of the random sequence, stores the prime for Size in res_P and the one below it in
    /// res_Q.
    /// </summary>
    internal static int Procedure_A(int Bits, int Size, ref ulong x0, ref ulong c, ref TLInt res_P, ref TLInt res_Q)
    {
      TLInt[] aPow2 = null;
      TLInt[] res = null;
      TLInt[] primes = null;
      SBUtils.__Global.IntCheckA();
      SBGOST341094.__Global.Check_X0_C(Bits, ref x0, ref c);
      TLInt cValue;
      SBMath.__Global.LCreate(out cValue);
      TLInt multiplier;
      SBMath.__Global.LCreate(out multiplier);
      TLInt testValue;
      SBMath.__Global.LCreate(out testValue);
      TLInt two;
      SBMath.__Global.LCreate(out two);
      TLInt nk;
      SBMath.__Global.LCreate(out nk);
      TLInt prod;
      SBMath.__Global.LCreate(out prod);
      TLInt prodB;
      SBMath.__Global.LCreate(out prodB);
      TLInt quot;
      SBMath.__Global.LCreate(out quot);
      TLInt remainder;
      SBMath.__Global.LCreate(out remainder);
      TLInt sum;
      SBMath.__Global.LCreate(out sum);
      TLInt nValue;
      SBMath.__Global.LCreate(out nValue);
      try
      {
        // Modulus 2^Bits for the congruential sequence.
        TLInt pOf2N = SBGOST341094.__Global.GetPowerOfTwo(Bits, ref aPow2);
        SBMath.__Global.LInit(ref two, "2");
        // c and x0 enter as 8-digit hex text of their int casts.
        SBMath.__Global.LInit(ref cValue, SBUtils.__Global.IntToHex((int) c, 8));
        if (Bits == 16)
          SBMath.__Global.LInit(ref multiplier, SBUtils.__Global.IntToHex(19381, 4));
        else
          SBMath.__Global.LInit(ref multiplier, SBUtils.__Global.IntToHex(97781173, 8));
        // Example: Size 512 with Bits 32 gives sizes 512, 256, 128, 64, 32; halving stops there
        // because 32 is below 33, so last is 4.
        int[] sizes = new int[1];
        SBGOST341094.__Global.SetLength_BI(ref res, 1);
        SBMath.__Global.LInit(ref res[0], SBUtils.__Global.IntToHex((int) x0, 8));
        sizes[0] = Size;
        int minSize;
        if (Bits == 16)
        {
          minSize = 17;
        }
        else
        {
          minSize = 33;
        }
        for (int index = 0; index <= 99999; ++index)
        {
          if (sizes[index] >= minSize)
          {
            int[] previous = sizes;
            SBUtils.__Global.SetLength(ref sizes, (previous != null ? previous.Length : 0) + 1);
            sizes[index + 1] = sizes[index] >> 1;
          }
          else
            break;
        }
        int[] allSizes = sizes;
        int last = (allSizes != null ? allSizes.Length : 0) - 1;
        SBGOST341094.__Global.SetLength_BI(ref primes, last + 1);
        if (Bits == 16)
          SBMath.__Global.LInit(ref primes[last], "8003");
        else
          SBMath.__Global.LInit(ref primes[last], "8000000B");
        // Works upward from the level just above the fixed prime; level 0 is the requested Size.
        int level = last - 1;
        while (true)
        {
          bool flag = true;
          // Number of Bits-wide words for this level, e.g. 64 bits at Bits 32 gives 2. res needs
          // words+1 slots because each step fills res[index+1].
          int words = sizes[level] / Bits;
          SBGOST341094.__Global.SetLength_BI(ref res, words + 1);
          while (flag)
          {
            SBMath.__Global.LZero(ref sum);
            // Congruential step: res[i+1] = (res[i]*multiplier + c) mod 2^Bits.
            for (int index = 0; index <= words - 1; ++index)
            {
              SBMath.__Global.LMult(res[index], multiplier, ref nk);
              SBMath.__Global.LAdd(nk, cValue, ref prod);
              SBMath.__Global.LMod(prod, pOf2N, ref res[index + 1]);
            }
            // Joins the words into one number: sum = Σ res[i]*2^(Bits*i), so sum < 2^(Bits*words).
            for (int index = 0; index <= words - 1; ++index)
            {
              SBMath.__Global.LMult(res[index], SBGOST341094.__Global.GetPowerOfTwo(Bits * index, ref aPow2), ref nk);
              SBMath.__Global.LAdd(sum, nk, ref prod);
              SBMath.__Global.LCopy(ref sum, prod);
            }
            // The last word becomes the next seed, so a retry or the next level continues the
            // sequence instead of repeating it.
            SBMath.__Global.LCopy(ref res[0], res[words]);
            // nk = floor(2^(t-1)/q), with t this level's size and q the prime one level below; the
            // remainder is not used.
            SBMath.__Global.LDiv(SBGOST341094.__Global.GetPowerOfTwo(sizes[level] - 1, ref aPow2), primes[level + 1], ref nk, ref prod);
            // quot = floor(2^(t-1)*sum / (q*2^(Bits*words))), a random offset below 2^(t-1)/q
            // scaled from sum.
            SBMath.__Global.LMult(SBGOST341094.__Global.GetPowerOfTwo(sizes[level] - 1, ref aPow2), sum, ref prod);
            SBMath.__Global.LMult(SBGOST341094.__Global.GetPowerOfTwo(Bits * words, ref aPow2), primes[level + 1], ref prodB);
            SBMath.__Global.LDiv(prod, prodB, ref quot, ref remainder);
            SBMath.__Global.LAdd(nk, quot, ref nValue);
            // N is made even so that q*N+1 is odd when q is odd.
            if (!SBMath.__Global.LEven(nValue))
              SBMath.__Global.LAdd(nValue, 1U, ref nValue);
            int step = 0;
            // Tries p = q*(N+step)+1 for step 0, 2, 4 and so on; if p exceeds 2^t, the outer loop
            // draws a new sum.
            while (true)
            {
              SBMath.__Global.LAdd(nValue, (uint) step, ref nk);
              SBMath.__Global.LMult(primes[level + 1], nk, ref prod);
              SBMath.__Global.LAdd(prod, 1U, ref primes[level]);
              if (SBMath.__Global.LGreater(primes[level], SBGOST341094.__Global.GetPowerOfTwo(sizes[level], ref aPow2)))
                break;
              // prodB = 2^(q*(N+step)) mod p and quot = 2^(N+step) mod p; the candidate is
              // accepted when prodB equals testValue and quot does not.
              SBGOST341094.__Global.LModPower(two, prod, primes[level], ref prodB);
              SBGOST341094.__Global.LModPower(two, nk, primes[level], ref quot);
              if (SBMath.__Global.LEqual(prodB, testValue) && !SBMath.__Global.LEqual(quot, testValue))
              {
                // Accepted: move to the next larger size, with flag false to leave the retry loop
                // and recompute words.
                --level;
                if (level >= 0)
                {
                  flag = false;
                  break;
                }
                // All levels done: the current seed word becomes the return value so a following
                // call continues the sequence.
                int nextX0 = SBStrUtils.__Global.StrToInt("$" + SBMath.__Global.LToStr(res[0]));
                SBMath.__Global.LCopy(ref res_P, primes[0]);
                SBMath.__Global.LCopy(ref res_Q, primes[1]);
                return nextX0;
              }
              step += 2;
            }
          }
        }
      }
      finally
      {
        // Size 0 destroys every number held in the three arrays, including cached powers returned
        // earlier.
        SBGOST341094.__Global.SetLength_BI(ref res, 0);
        SBGOST341094.__Global.SetLength_BI(ref primes, 0);
        SBGOST341094.__Global.SetLength_BI(ref aPow2, 0);
        SBMath.__Global.LDestroy(ref cValue);
        SBMath.__Global.LDestroy(ref multiplier);
        SBMath.__Global.LDestroy(ref testValue);
        SBMath.__Global.LDestroy(ref two);
        SBMath.__Global.LDestroy(ref nk);
        SBMath.__Global.LDestroy(ref prod);
        SBMath.__Global.LDestroy(ref prodB);
        SBMath.__Global.LDestroy(ref quot);
        SBMath.__Global.LDestroy(ref remainder);
        SBMath.__Global.LDestroy(ref sum);
        SBMath.__Global.LDestroy(ref nValue);
      }
    }

    /// <summary>
    /// Builds P = q*q'*N+1 below 2^1024, where q comes from a 256-bit Procedure_A run and q' from a
    /// 512-bit run seeded with the value the first run returned. On return res_P holds P and res_Q
    /// holds q.
    /// </summary>
    internal static void Procedure_B(int Bits, ref ulong x0, ref ulong c, ref TLInt res_P, ref TLInt res_Q)
    {
      TLInt[] aPow2 = null;
      TLInt[] res = null;
      TLInt[] primes = null;
      SBUtils.__Global.IntCheckA();
      SBGOST341094.__Global.Check_X0_C(Bits, ref x0, ref c);
      TLInt cValue;
      SBMath.__Global.LCreate(out cValue);
      TLInt multiplier;
      SBMath.__Global.LCreate(out multiplier);
      TLInt zero;
      SBMath.__Global.LCreate(out zero);
      TLInt one;
      SBMath.__Global.LCreate(out one);
      TLInt two;
      SBMath.__Global.LCreate(out two);
      TLInt work;
      SBMath.__Global.LCreate(out work);
      TLInt prod;
      SBMath.__Global.LCreate(out prod);
      TLInt powA;
      SBMath.__Global.LCreate(out powA);
      TLInt exp;
      SBMath.__Global.LCreate(out exp);
      TLInt powB;
      SBMath.__Global.LCreate(out powB);
      TLInt sum;
      SBMath.__Global.LCreate(out sum);
      TLInt nValue;
      SBMath.__Global.LCreate(out nValue);
      TLInt qPrime;
      SBMath.__Global.LCreate(out qPrime);
      TLInt qqProd;
      SBMath.__Global.LCreate(out qqProd);
      TLInt nMin;
      SBMath.__Global.LCreate(out nMin);
      TLInt qqShift;
      SBMath.__Global.LCreate(out qqShift);
      try
      {
        // itsz2n is the last word index of a 1024-bit number: 64 words (0..63) at Bits 16 or 32
        // words (0..31) at Bits 32. res gets 65 slots to cover index itsz2n+1.
        int itsz2n;
        if (Bits == 16)
        {
          SBMath.__Global.LInit(ref multiplier, SBUtils.__Global.IntToHex(19381, 4));
          itsz2n = 63;
        }
        else
        {
          SBMath.__Global.LInit(ref multiplier, SBUtils.__Global.IntToHex(97781173, 8));
          itsz2n = 31;
        }
        SBMath.__Global.LInit(ref zero, "0");
        SBMath.__Global.LInit(ref one, "1");
        SBMath.__Global.LInit(ref two, "2");
        SBMath.__Global.LInit(ref cValue, SBUtils.__Global.IntToHex((int) c, 8));
        int s2n = 1024;
        // Each run's second prime lands in work, which is then reused as scratch.
        ulong x0_1 = (ulong) SBGOST341094.__Global.Procedure_A(Bits, 256, ref x0, ref c, ref res_Q, ref work);
        int seed = SBGOST341094.__Global.Procedure_A(Bits, 512, ref x0_1, ref c, ref qPrime, ref work);
        SBMath.__Global.LMult(res_Q, qPrime, ref qqProd);
        // nMin = ceil(2^1023 / (q*q')): a nonzero remainder in work raises the floor by one.
        SBMath.__Global.LDiv(SBGOST341094.__Global.GetPowerOfTwoB(s2n - 1, ref aPow2), qqProd, ref nMin, ref work);
        if (SBMath.__Global.LGreater(work, zero))
          SBMath.__Global.LAdd(nMin, 1U, ref nMin);
        // qqShift = q*q'*2^1024, the divisor that scales the random sum into an offset.
        SBMath.__Global.LMult(qqProd, SBGOST341094.__Global.GetPowerOfTwoB(s2n, ref aPow2), ref qqShift);
        SBGOST341094.__Global.SetLength_BI(ref res, 65);
        SBMath.__Global.LInit(ref res[0], SBUtils.__Global.IntToHex(seed, 8));
        while (true)
        {
          // Same word generation as in Procedure_A, with the last word carried into res[0].
          for (int index = 0; index <= itsz2n; ++index)
          {
            SBMath.__Global.LMult(res[index], multiplier, ref work);
            SBMath.__Global.LAdd(work, cValue, ref prod);
            SBMath.__Global.LMod(prod, SBGOST341094.__Global.GetPowerOfTwoB(Bits, ref aPow2), ref res[index + 1]);
          }
          SBMath.__Global.LZero(ref sum);
          for (int index = 0; index <= itsz2n; ++index)
          {
            SBMath.__Global.LMult(res[index], SBGOST341094.__Global.GetPowerOfTwoB(Bits * index, ref aPow2), ref work);
            SBMath.__Global.LAdd(sum, work, ref prod);
            SBMath.__Global.LCopy(ref sum, prod);
          }
          SBMath.__Global.LCopy(ref res[0], res[itsz2n + 1]);
          SBMath.__Global.LMult(SBGOST341094.__Global.GetPowerOfTwoB(s2n - 1, ref aPow2), sum, ref work);
          // prod = floor(2^1023*sum / qqShift) is added to nMin to give the starting N, which is
          // then made even.
          SBMath.__Global.LDiv(work, qqShift, ref prod, ref powA);
          SBMath.__Global.LAdd(nMin, prod, ref nValue);
          if (!SBMath.__Global.LEven(nValue))
            SBMath.__Global.LAdd(nValue, 1U, ref nValue);
          int step = 0;
          // Tries P = q*q'*(N+step)+1 for step 0, 2, 4 and so on; going above 2^1024 discards the
          // sum and regenerates it.
          while (true)
          {
            SBMath.__Global.LAdd(nValue, (uint) step, ref work);
            SBMath.__Global.LMult(qqProd, work, ref prod);
            SBMath.__Global.LAdd(prod, 1U, ref res_P);
            if (SBMath.__Global.LGreater(res_P, SBGOST341094.__Global.GetPowerOfTwoB(s2n, ref aPow2)))
              break;
            // Accepts when 2^(q*q'*(N+step)) mod P is 1 and 2^(q*(N+step)) mod P is not; res_P
            // already holds the accepted P.
            SBGOST341094.__Global.LModPower(two, prod, res_P, ref powA);
            SBMath.__Global.LMult(work, res_Q, ref exp);
            SBGOST341094.__Global.LModPower(two, exp, res_P, ref powB);
            if (SBMath.__Global.LEqual(powA, one) && !SBMath.__Global.LEqual(powB, one))
              return;
            step += 2;
          }
        }
      }
      finally
      {
        SBGOST341094.__Global.SetLength_BI(ref res, 0);
        SBGOST341094.__Global.SetLength_BI(ref primes, 0);
        SBGOST341094.__Global.SetLength_BI(ref aPow2, 0);
        SBMath.__Global.LDestroy(ref cValue);
        SBMath.__Global.LDestroy(ref multiplier);
        SBMath.__Global.LDestroy(ref one);
        SBMath.__Global.LDestroy(ref two);
        SBMath.__Global.LDestroy(ref work);
        SBMath.__Global.LDestroy(ref prod);
        SBMath.__Global.LDestroy(ref powA);
        SBMath.__Global.LDestroy(ref exp);
        SBMath.__Global.LDestroy(ref powB);
        SBMath.__Global.LDestroy(ref sum);
        SBMath.__Global.LDestroy(ref nValue);
        SBMath.__Global.LDestroy(ref qPrime);
        SBMath.__Global.LDestroy(ref qqProd);
        SBMath.__Global.LDestroy(ref nMin);
        SBMath.__Global.LDestroy(ref qqShift);
      }
    }

    /// <summary>
    /// Computes A = r^((P-1)/Q) mod P for a random r strictly between lowBound and P-1, retrying
    /// while A equals lowBound. The remainder of the division lands in rnd and is overwritten by
    /// the first draw.
    /// </summary>
    internal static void Procedure_C(TLInt P, TLInt Q, ref TLInt A)
    {
      SBUtils.__Global.IntCheckA();
      TLInt pMinus1;
      SBMath.__Global.LCreate(out pMinus1);
      TLInt exp;
      SBMath.__Global.LCreate(out exp);
      TLInt rnd;
      SBMath.__Global.LCreate(out rnd);
      TLInt lowBound;
      SBMath.__Global.LCreate(out lowBound);
      try
      {
        SBMath.__Global.LSub(P, 1U, ref pMinus1);
        SBMath.__Global.LDiv(pMinus1, Q, ref exp, ref rnd);
        while (true)
        {
          // rnd is drawn with P's length, and draws outside the range are simply repeated.
          SBMath.__Global.LGenerate(ref rnd, P.Length);
          if (SBMath.__Global.LGreater(rnd, lowBound) && SBMath.__Global.LGreater(pMinus1, rnd))
          {
            SBGOST341094.__Global.LModPower(rnd, exp, P, ref A);
            if (!SBMath.__Global.LEqual(A, lowBound))
              break;
          }
        }
      }
      finally
      {
        SBMath.__Global.LDestroy(ref pMinus1);
        SBMath.__Global.LDestroy(ref exp);
        SBMath.__Global.LDestroy(ref rnd);
        SBMath.__Global.LDestroy(ref lowBound);
      }
    }
  }
}
