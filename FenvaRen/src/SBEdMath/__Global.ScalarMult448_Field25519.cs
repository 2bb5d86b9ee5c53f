/*
 * Provides arithmetic for Curve448 scalars and points, and for 25519 field elements held as ten
 * signed limbs. Scalars are multiplied modulo the shared Barrett prime G_Curve448_PrimeOrder,
 * which the public wrappers set up lazily while its PrimeLow array is still empty. Points are
 * multiplied by scalars in four ways: bit-by-bit double-and-add, a signed 5-bit fixed window over
 * a table of odd multiples, a comb over a precomputed fixed-base table, and a variable-time wNAF
 * walk that combines a variable point with a fixed base. Every routine that reads a
 * TElFixedBaseTable448 calls one of the table's Require methods before touching its arrays. The
 * field helpers Add, Sub and Neg leave limbs uncarried, and FE25519_Mul carries its result back
 * into range.
 */
using System;

namespace SBEdMath
{
  using SBUtils;

  public partial class __Global
  {
    /// <summary>
    /// Uses the shared Curve448 order as the modulus. A null or empty PrimeLow counts as not yet
    /// initialized, so InitializeCurve448Order runs before the call is delegated.
    /// </summary>
    public static void SC448_BarrettMulOrMac(ref uint[] accum, int nwords_accum, uint[] a,
       int nwords_a, uint[] b, int nwords_b, uint doMac)
    {
      if ((G_Curve448_PrimeOrder.PrimeLow == null ? 0 : G_Curve448_PrimeOrder.PrimeLow.Length) == 0)
        InitializeCurve448Order();

      SC448_BarrettMulOrMac(ref accum, nwords_accum, a, nwords_a, b, nwords_b, G_Curve448_PrimeOrder, doMac);
    }

    /// <summary>
    /// Computes a·b modulo prime, or a·b + accum when doMac is nonzero, and writes it into the
    /// first nwords_accum words of accum. It works in Horner fashion over b, starting from b's most
    /// significant word. Each step multiplies the running product by 2^32 with a one-word shift,
    /// adds a times the current word, and Barrett-reduces, so the buffer only needs one word more
    /// than the larger of a and the prime.
    /// </summary>
    internal static void SC448_BarrettMulOrMac(ref uint[] accum, int nwords_accum, uint[] a,
       int nwords_a, uint[] b, int nwords_b, TSBBarrettPrime prime, uint doMac)
    {
      uint[] product = null;
      int nwords_product, i;
      uint c2, c3;
      c2 = 0;
      c3 = 0;

      // Product has enough words to hold the larger of the input
      // and the prime, plus one extra word, or the whole
      // accumulator when doing a MAC.

      if (nwords_a > prime.WordsCount)
        nwords_product = nwords_a;
      else
        nwords_product = prime.WordsCount;

      // The extra word absorbs the word shift of each Horner step. For example, nwords_a = 14 with
      // a 14-word prime gives a 15-word buffer.
      nwords_product++;

      // A MAC adds all nwords_accum words of accum into the product, so the buffer must be at
      // least that long. A plain multiply ignores the accumulator's size here.
      if (nwords_product < nwords_accum && doMac != 0)
        nwords_product = nwords_accum;

      SBUtils.__Global.SetLength(ref product, nwords_product);

      // The Horner loop accumulates onto the buffer, so it has to start from zero.
      for (i = 0; i < nwords_product; i++)
        product[i] = 0;

      for (i = nwords_b - 1; i >= 0; i--)
      {
        // Shift up by one word, then multiply-accumulate

        for (int j = nwords_product - 2; j >= 0; j--) product[j + 1] = product[j];

        // The shift above drops product[nwords_product - 1], so the previous reduction has to
        // leave that top word empty. Word 0 is cleared to take the low part of the new multiply.
        product[0] = 0;

        // The carry word c2 that overflows the buffer is not lost: it goes to the reduction as the
        // value above the top word.
        c2 = SC448_WideMac(ref product, 0, nwords_product, a, nwords_a, b[i], 0);

        // Barrett reduce after each Mul

        SC448_BarrettReduce(ref product, nwords_product, c2, prime);
      }

      // When doing a MAC, add the accumulator and reduce again.

      if (doMac > 0)
      {
        // c3 is the carry out of adding accum, and it is reduced together with the sum, just as c2
        // is inside the loop.
        c3 = SC448_AddNrPacked(ref product, accum, nwords_accum);
        SC448_BarrettReduce(ref product, nwords_product, c3, prime);
      }

      // Copy the result into the accumulator.

      for (i = 0; i < nwords_product && i < nwords_accum; i++)
        accum[i] = product[i];

      // Clear high words in accumulator

      for (; i < nwords_accum; i++) accum[i] = 0;
    }

    /// <summary>
    /// Computes scalar·working by right-to-left double-and-add over all 32·SCALAR448_WORDS bits.
    /// pow2k holds 2^k·P for the current bit k and is added into working whenever that bit is set.
    /// For example, a low word of 5 (binary 101) adds P at bit 0, skips 2P, then adds 4P, leaving
    /// 5P.
    /// </summary>
    public static void GE448_ScalarMult
      (ref TSBGroupElement448_Extensible working, uint[] scalar)
    {
      TSBGroupElement448_Extensible pow2k =
        new TSBGroupElement448_Extensible();


      if ((scalar == null ? 0 : scalar.Length) != SCALAR448_WORDS)
        throw new EElBasicCryptoError(SEDIncorrectParamLength);

      // The input point is copied out first, because working is reset to the identity next and
      // becomes the accumulator.
      GE448_Extensible_Copy(ref pow2k, working);

      GE448_Extensible_Identity(ref working);

      for (int i = 0; i < scalar.Length; i++)
      {
        uint scalarPart = scalar[i];

        for (int j = 0; j <= 31; j++)
        {
          if ((scalarPart & 1) > 0)
            GE448_AddExtensible(ref working, pow2k);

          GE448_DoubleExtensible(ref pow2k);

          scalarPart = scalarPart >> 1;

        }
      }
    }

    /// <summary>
    /// Computes scalar·working with a signed fixed window of 5 bits.
    /// SC448_ConvertToSignedWindowForm recodes the scalar with the 28-word adjustment constant, and
    /// each 5-bit window value w then selects the odd multiple (2w − 31)·P from a 16-entry table,
    /// negated when w &lt; 16. Windows are read from bit 445 down to bit 0 in steps of 5, with five
    /// doublings between them.
    /// </summary>
    public static void GE448_ScalarMultTwisted(ref TSBGroupElement448_TwistedExtensible working, uint[] scalar)
    {
      uint[] signedWindow = null;

      uint[] adjustment = null;
      TSBGroupElement448_TwistedExtensible twoPower =
        new TSBGroupElement448_TwistedExtensible();

      TSBGroupElement448_TwistedProjectiveNiels convPNiels =
        new TSBGroupElement448_TwistedProjectiveNiels();

      int val, val2;
      uint val3;

      SBUtils.__Global.SetLength(ref signedWindow, SCALAR448_WORDS);
      SBUtils.__Global.SetLength(ref adjustment, 28);

      // 112 bytes: SBMove on a uint[] counts elements, so 28 words.
      SBUtils.__Global.SBMove(__Global.SCALARMUL448_FIXED_WINDOW_ADJUSTMENT, 0, adjustment, 0,
        28);

      SC448_ConvertToSignedWindowForm(ref signedWindow, scalar,
        SCALAR448_WORDS, adjustment, SCALAR448_WORDS);


      // Copy the point to twoPower
      GE448_TwistedExtensible_Copy(ref twoPower, working);

      // Double it to get 2*P
      GE448_DoubleTwistedExtensible(ref twoPower);

      // Create lookup table of odd multiples P, 3*P, 5*P, .. 31*P
      TSBGroupElement448_TwistedProjectiveNiels[] lookup_table = new TSBGroupElement448_TwistedProjectiveNiels[16];
      // convPNiels holds 2P in Niels form as the step between table entries. The loop leaves
      // lookup_table[i] = (2i + 1)·P, so entry 3 is 7P and entry 15 is 31P. working serves as
      // scratch here; it ends as 31P and is overwritten by the first window.
      GE448_TwistedExtensibleToTwistedPNiels(ref convPNiels, twoPower);

      GE448_TwistedExtensibleToTwistedPNiels(ref lookup_table[0], working);

      for (int i = 1; i < 16; i++)
      {
        GE448_AddTwistedPNielsToTwistedExtensible(ref working, convPNiels);

        GE448_TwistedExtensibleToTwistedPNiels(ref lookup_table[i], working);
      }

      // Read first window (warm start)
      val = 445;

      // The top window starts at bit 445 = 13·32 + 29, so only bits 29 to 31 of word 13 contribute
      // and no second word is read.
      val2 = (int)(((signedWindow[val / 32] >>
        (val % 32)) & 31));

      // Conditional negation applied after the
      // constant-time lookup
      val3 = (uint)((val2 >> 4) - 1);

      // val3 is 0 when bit 4 of the window is set and all ones when it is clear; XORing with it
      // turns a low window into 15 minus its low four bits. For example, w = 19 gives index 3 (7P)
      // with no negation mask, and w = 3 gives index 12 (25P) with the all-ones mask, so −25P.
      // Both match 2w − 31.
      val2 ^= (int)val3;

      // Both the table index and the sign come from masks rather than from branches on the digit.
      GE448_ConstantTimeLookupTwistedPNiels(ref convPNiels, lookup_table,
        16, val2 & 15);

      GE448_CondNegateTwistedPNiels(ref convPNiels, val3);

      // The first digit is loaded directly, so working never needs to start at the identity.
      GE448_TwistedPNielsToTwistedExtensible(ref working, convPNiels);

      // Do remaining windows
      for (int i = 445 - 5; i >= 0; i = i - 5)
      {

        // Five doublings multiply the accumulator by 32, moving it past the 5-bit window that is
        // about to be added.
        for (int j = 0; j <= 4; j++)
        {
          // Pure doubling
          GE448_DoubleTwistedExtensible(ref working);
        }

        // Read next window
        val2 = (int)(signedWindow[i / 32] >> (i % 32));

        // For cross-word windows, pull in the
        // bits from the next word
        if ((i / 32) < 13 && (i % 32) >= 27)
          val2 = val2 ^
            (int)(signedWindow[(i / 32) + 1] << (32 - (i % 32)));

        // A window starting at bit 28 or later of a word takes its upper bits from the next word,
        // and XOR works as OR because the two shifted parts do not overlap. For example, i = 60
        // reads bits 28–31 of word 1 plus bit 0 of word 2 as bit 4. At i % 32 = 27 the extra bits
        // land above bit 4 and this mask drops them.
        val2 &= 31;

        // The same digit-to-index-and-sign mapping as for the first window.
        val3 = (uint)((val2 >> 4) - 1);

        val2 ^= (int)val3;

        GE448_ConstantTimeLookupTwistedPNiels(ref convPNiels, lookup_table,
          16, val2 & 15);

        GE448_CondNegateTwistedPNiels(ref convPNiels, val3);

        GE448_AddTwistedPNielsToTwistedExtensible(ref working, convPNiels);
      }
    }

    /// <summary>
    /// Computes scalar·base with a comb over the precomputed twisted Niels table: FN combs of FT
    /// teeth spaced FS bits apart, processed in FS passes with one doubling between passes. The
    /// scalar is first rescheduled into BitLengthScalar, whose length is ceil(nbits/32) words but
    /// at least SCALAR448_WORDS. If the schedule returns 0, the method returns 0 at once and leaves
    /// OutV untouched. Otherwise it returns that same value after the walk.
    /// </summary>
    public static uint GE448_ScalarMultTwistedFixedBase(
     ref TSBGroupElement448_TwistedExtensible OutV, uint[] scalar,
     int nbits, TElFixedBaseTable448 table)
    {
        uint[] BitLengthScalar = null;
        TSBGroupElement448_TwistedNiels NielsPoint =
          new TSBGroupElement448_TwistedNiels();

        int fn, ft, fs;

        table.RequireTwistedFixedBase();
        fn = table.FN;
        ft = table.FT;
        fs = table.FS;

        int bitlen = (nbits + 32 - 1) / 32;
        if (bitlen < __Global.SCALAR448_WORDS)
          bitlen = __Global.SCALAR448_WORDS;

        SBUtils.__Global.SetLength(ref BitLengthScalar, bitlen);

        uint bits = SC448_ScheduleScalarForCombs(ref BitLengthScalar, scalar,
           nbits, table);

        if (bits == 0)
          return bits;


        for (int i = 0; i < fs; i++)
        {
          // Double before every pass but the first
          if (i > 0) GE448_DoubleTwistedExtensible(ref OutV);

          for (int tr = 0; tr < fn; tr++)
          {
            uint k = 0;
            for (int j = 0; j < ft; j++)
            {
              // Tooth j of comb tr in pass i reads bit fs − 1 − i + j·fs + tr·fs·ft, so the passes
              // move from the highest offset in each spacing block down to 0. For example, fs = 3,
              // ft = 2, tr = 0, i = 0 reads bits 2 and 5.
              int bit_ind = fs - 1 - i + (j * fs) +
                          (tr * fs * ft);
              // Positions past the scheduled buffer count as zero teeth.
              if (bit_ind < bitlen * 32)
              {
                k |= ((uint)(BitLengthScalar[bit_ind / 32] >>
                    (bit_ind % 32)) & 1) << j;
              }
            }

            // high_bit is 0 when the top tooth is set and all ones when it is clear. The XOR
            // followed by the mask to ft − 1 bits folds k into a table index plus a sign. For
            // example, with ft = 5, k = 10110 gives index 6 unnegated, and k = 00110 gives index 9
            // with the negation mask set.
            var high_bit = (k >> (ft - 1)) - 1;
            k ^= high_bit;
            k &= (uint)((1 << (ft - 1)) - 1);

            // Comb tr owns the 2^(ft−1) consecutive entries that start at tr·2^(ft−1).
            GE448_ConstantTimeLookupTwistedNiels(ref NielsPoint,
              table.FTwistedNielsTable, tr * (1 << (ft - 1)),
              1 << (ft - 1), (int)k);

            GE448_CondNegateTwistedNiels(ref NielsPoint, high_bit);

            // The very first point is loaded instead of added
            if (i > 0 || tr > 0)
            {
              GE448_AddTwistedNielsToTwistedExtensible(ref OutV, NielsPoint);
            }
            else
            {
              // Because of this load, whatever value OutV held on entry is ignored.
              GE448_TwistedNielsToTwistedExtensible(ref OutV,
                NielsPoint);
            }
          }
        }

        return bits;
    }

    /// <summary>
    /// Computes scalar_var·working + scalar_pre·B in variable time, where B's multiples come from
    /// table.FWnaf. Both scalars are recoded into wNAF steps, with width 4 for the variable point
    /// and FWnafBitsPre for the fixed base. Each step holds a bit position Power and an odd signed
    /// digit AddEnd. The walk doubles once per bit from the highest Power down, and adds or
    /// subtracts a table entry whenever a step's Power is reached.
    /// </summary>
    public static void GE448_LinearComboVarFixedVartime(ref TSBGroupElement448_TwistedExtensible working, uint[] scalar_var,
                          int nbits_var, uint[] scalar_pre,
                          int nbits_pre, TElFixedBaseTable448 table)
    {
      table.RequireTwistedFixedBaseWnaf();

      TSBScalarMultVarTimeControl448[] calc_step_var;
      TSBScalarMultVarTimeControl448[] calc_step_pre;

      int wnaf_bits_pre = table.FWnafBitsPre;

      // Each buffer allows one step per (width + 1) bits, plus three spare entries.
      calc_step_var = new TSBScalarMultVarTimeControl448[nbits_var / (4 + 1) + 3];
      calc_step_pre = new TSBScalarMultVarTimeControl448[nbits_pre / (wnaf_bits_pre + 1) + 3];

      int num_var, num_pre;

      // The walk relies on each recoded list ending with a Power below every remaining i, which
      // keeps var_i and pre_i inside their arrays.
      num_var = SC448_RecodeWnaf(calc_step_var, scalar_var, nbits_var,
        4);
      num_pre = SC448_RecodeWnaf(calc_step_pre, scalar_pre, nbits_pre,
        wnaf_bits_pre);

      // working is overwritten right after the table is built, so the table has to be prepared
      // before the first load.
      TSBGroupElement448_TwistedProjectiveNiels[] cached =
        new TSBGroupElement448_TwistedProjectiveNiels[16];


      // Create windowed table of odd multiples of the 'working' point
      SC448_PrepareWnafTable(cached, ref working, 4);

      int var_i = 0;
      int pre_i = 0;

      // top position of the slider algorithm
      int top = calc_step_var[0].Power;

      // The accumulator starts from the higher of the two leading steps instead of from the
      // identity, so no doublings are spent above the top digit.
      if (top > calc_step_pre[0].Power)
      {
        // Load 'var' into the accumulator if it's the highest one
        GE448_TwistedPNielsToTwistedExtensible(ref working, cached[calc_step_var[0].AddEnd >> 1]);
        ++var_i;
      }
      else
        if (top == calc_step_pre[0].Power && top >= 0)
      {
        // If equal, start with both

        GE448_TwistedPNielsToTwistedExtensible(ref working, cached[calc_step_var[0].AddEnd >> 1]);

        GE448_AddTwistedNielsToTwistedExtensible(ref working,
          table.FWnaf[calc_step_pre[0].AddEnd >> 1]);

        ++var_i;
        ++pre_i;
      }
      else
      {
        // Load into 'pre_comp' otherwise
        top = calc_step_pre[0].Power;
        // This branch is also taken when both leading Powers are negative; the entry it loads is
        // then replaced by the identity below.
        GE448_TwistedNielsToTwistedExtensible(ref working,
          table.FWnaf[calc_step_pre[0].AddEnd >> 1]);

        ++pre_i;
      }

      if (top < 0)
      {
        // Both scalars are zero
        GE448_TwistedExtensible_Identity(ref working);
        return;
      }

      // Walk down from the top digit in WNAF form
      for (int i = top - 1; i >= 0; i--)
      {
        // Each iteration doubles first and then adds any digits at bit i, so a digit at Power p is
        // doubled exactly p times after it enters.
        GE448_DoubleTwistedExtensible(ref working);

        // AddEnd >> 1 maps an odd digit to its table slot; for example, 7 maps to entry 3.
        if (i == calc_step_var[var_i].Power)
        {
          // A positive digit adds its entry, and a negative one subtracts the entry for its
          // absolute value; for example, −5 subtracts entry 2.
          if (calc_step_var[var_i].AddEnd > 0)
            GE448_AddTwistedPNielsToTwistedExtensible(ref working,
              cached[calc_step_var[var_i].AddEnd >> 1]);
          else
            GE448_SubTwistedPNielsFromTwistedExtensible(ref working,
              cached[(-calc_step_var[var_i].AddEnd) >> 1]);
          ++var_i;
        }

        if (i == calc_step_pre[pre_i].Power)
        {
          if (calc_step_pre[pre_i].AddEnd > 0)
            GE448_AddTwistedNielsToTwistedExtensible(ref working,
              table.FWnaf[calc_step_pre[pre_i].AddEnd >> 1]);
          else
            GE448_SubTwistedNielsFromTwistedExtensible(ref working,
              table.FWnaf[(-calc_step_pre[pre_i].AddEnd) >> 1]);
          ++pre_i;
        }
      }
    }

    /// <summary>
    /// Uses the shared Curve448 order, initializing it first when PrimeLow is null or empty.
    /// </summary>
    public static uint SC448_BarrettDeserialize(ref uint[] x, byte[] serial)
    {
      if ((G_Curve448_PrimeOrder.PrimeLow == null ? 0 : G_Curve448_PrimeOrder.PrimeLow.Length) == 0)
        InitializeCurve448Order();

      return SC448_BarrettDeserialize(ref x, serial, G_Curve448_PrimeOrder);
    }

    /// <summary>
    /// Reads the little-endian bytes of serial into the words of x and, at the same time, adds
    /// prime.PrimeLow into the low words with a running 64-bit carry. The returned mask is all ones
    /// when no carry leaves the top of the prime's width, and 0 when one does.
    /// </summary>
    internal static uint SC448_BarrettDeserialize(ref uint[] x, byte[] serial,
      TSBBarrettPrime prime)
    {
      // len is the byte count that is read. When PrimeShift > 0, the unused bytes of the top word
      // are dropped; for example, PrimeShift = 8 removes (32 − 8)/8 = 3 bytes.
      int len = (int)prime.WordsCount * 4;

      if (prime.PrimeShift > 0)
        len -= (int)((32 - prime.PrimeShift) / 8);

      ulong accum = 0;

      for (int i = 0; i <= (int)(len >> 2) - 1; i++)
      {
        // This shift keeps only the carry from the previous word; on the first pass accum is 0.
        accum >>= 32;

        uint temp = 0;
        int j;
        for (j = 0; j < 4 && (4 * i + j < len); j++)
          temp |= (((uint)serial[4 * i + j]) << (8 * j));

        x[i] = temp;

        accum += temp;

        // Words above LowWordsCount add only the serialized word and the carry.
        if (i < prime.LowWordsCount)
          accum += prime.PrimeLow[i];
      }

      // The carry is taken from above bit PrimeShift of the last word when PrimeShift is nonzero,
      // and from above its 32 bits otherwise.
      if (prime.PrimeShift != 0)
        accum >>= (int)prime.PrimeShift;
      else
        accum >>= 32;

      // A branch-free zero test. Negating a positive accum sets the sign bit, and the two
      // arithmetic shifts of 32 spread it to −1, while 0 stays 0. The complement then yields 0
      // when there is a carry and all ones when there is none. A single shift by 64 would not
      // work, because C# masks a long's shift count to six bits.
      long caster = (long)accum;
      caster = -caster;
      caster >>= 32;
      caster >>= 32;
      accum = (uint)~caster;

      return (uint)accum;
    }

    /// <summary>
    /// Uses the same right-to-left bit walk as GE448_ScalarMult, but instead of doubling a running
    /// point it adds a precomputed entry for each set bit. The table is indexed by the global bit
    /// number 32·i + j; for example, bit 3 of word 1 adds entry 35.
    /// </summary>
    public static void GE448_ScalarMultFixedBase(ref TSBGroupElement448_Extensible working, uint[] scalar,
                         TElFixedBaseTable448 FixedBase)
    {
      int i, j, k;
      int index;

      // Note that initial scalar must have length 14 words exactly.

      if ((scalar == null ? 0 : scalar.Length) != __Global.SCALAR448_WORDS)
        throw new EElBasicCryptoError(SEDIncorrectParamLength);

      FixedBase.RequireDoubleExtensibleTable();

      GE448_Extensible_Identity(ref working);

      index = 0;
      for (i = 0; i < scalar.Length; i++)
      {
        var curr = scalar[i];

        for (j = 0; j <= 31; j++)
        {
          if ((curr & 1) > 0)
            GE448_AddExtensible(ref working, FixedBase.FDoubleExtensibleTable[index]);

          curr = curr >> 1;

          ++index;
        }
      }
    }

    internal static void FE25519_One(ref TSBFieldElement25519 h)
    {
      h.V0 = 1; h.V1 = 0;
      h.V2 = 0; h.V3 = 0;
      h.V4 = 0; h.V5 = 0;
      h.V6 = 0; h.V7 = 0;
      h.V8 = 0; h.V9 = 0;
    }

    internal static void FE25519_Zero(ref TSBFieldElement25519 h00)
    {
      h00.V0 = 0; h00.V1 = 0;
      h00.V2 = 0; h00.V3 = 0;
      h00.V4 = 0; h00.V5 = 0;
      h00.V6 = 0; h00.V7 = 0;
      h00.V8 = 0; h00.V9 = 0;
    }

    internal static void FE25519_Copy(ref TSBFieldElement25519 h, TSBFieldElement25519 h1)
    {
      h.V0 = h1.V0;
      h.V1 = h1.V1;
      h.V2 = h1.V2;
      h.V3 = h1.V3;
      h.V4 = h1.V4;
      h.V5 = h1.V5;
      h.V6 = h1.V6;
      h.V7 = h1.V7;
      h.V8 = h1.V8;
      h.V9 = h1.V9;
    }

    /// <summary>
    /// Returns bit 0 of the first byte that FE25519_ToBytes writes, as 0 or 1. The limbs are signed
    /// and may be uncarried, so parity is read from the encoding rather than from V0.
    /// </summary>
    internal static int FE25519_IsNegative(TSBFieldElement25519 f)
    {
      byte[] s = null;
      SBUtils.__Global.SetLength(ref s, 32);

      FE25519_ToBytes(s, f);
      int result = s[0] & 1;

      SBUtils.__Global.ReleaseArray(ref s);

      return result;
    }

    /// <summary>
    /// Tests the 32 encoded bytes rather than the limbs, since Add, Sub and Neg leave the limbs
    /// uncarried.
    /// </summary>
    internal static bool FE25519_IsNonZero(TSBFieldElement25519 f)
    {
      byte[] s = null;
      bool result = false;

      SBUtils.__Global.SetLength(ref s, 32);

      FE25519_ToBytes(s, f);

      for (int i = 0; i <= s.Length - 1; i++)
      {
        if (s[i] != 0)
        {
          result = true;
          break;
        }
      }

      SBUtils.__Global.ReleaseArray(ref s);
      return result;
    }

    /// <summary>
    /// Swaps f and g when b is 1 and leaves both unchanged when b is 0, without branching. x = −b
    /// is either the all-ones or the zero mask, and each limb pair exchanges its masked XOR
    /// difference. b must be 0 or 1, because any other value gives a partial mask.
    /// </summary>
    internal static void FE25519_CondSwap(ref TSBFieldElement25519 f, ref TSBFieldElement25519 g, int b)
    {
      int i;
      uint x;

      x = (uint)-b;

      i = (f.V0 ^ g.V0) & (int)x;
      f.V0 = f.V0 ^ i;
      g.V0 = g.V0 ^ i;

      i = (f.V1 ^ g.V1) & (int)x;
      f.V1 = f.V1 ^ i;
      g.V1 = g.V1 ^ i;

      i = (f.V2 ^ g.V2) & (int)x;
      f.V2 = f.V2 ^ i;
      g.V2 = g.V2 ^ i;

      i = (f.V3 ^ g.V3) & (int)x;
      f.V3 = f.V3 ^ i;
      g.V3 = g.V3 ^ i;

      i = (f.V4 ^ g.V4) & (int)x;
      f.V4 = f.V4 ^ i;
      g.V4 = g.V4 ^ i;

      i = (f.V5 ^ g.V5) & (int)x;
      f.V5 = f.V5 ^ i;
      g.V5 = g.V5 ^ i;

      i = (f.V6 ^ g.V6) & (int)x;
      f.V6 = f.V6 ^ i;
      g.V6 = g.V6 ^ i;

      i = (f.V7 ^ g.V7) & (int)x;
      f.V7 = f.V7 ^ i;
      g.V7 = g.V7 ^ i;

      i = (f.V8 ^ g.V8) & (int)x;
      f.V8 = f.V8 ^ i;
      g.V8 = g.V8 ^ i;

      i = (f.V9 ^ g.V9) & (int)x;
      f.V9 = f.V9 ^ i;
      g.V9 = g.V9 ^ i;
    }

    /// <summary>
    /// Subtracts limb by limb with no carrying, so limbs may go negative or exceed their nominal 26
    /// or 25 bits until a later carry step, such as the one in FE25519_Mul.
    /// </summary>
    internal static void FE25519_Sub(ref TSBFieldElement25519 h, TSBFieldElement25519 f, TSBFieldElement25519 g)
    {
      h.V0 = f.V0 - g.V0;
      h.V1 = f.V1 - g.V1;
      h.V2 = f.V2 - g.V2;
      h.V3 = f.V3 - g.V3;
      h.V4 = f.V4 - g.V4;
      h.V5 = f.V5 - g.V5;
      h.V6 = f.V6 - g.V6;
      h.V7 = f.V7 - g.V7;
      h.V8 = f.V8 - g.V8;
      h.V9 = f.V9 - g.V9;
    }

    /// <summary>
    /// Adds limb by limb with no carrying, with the same growth of the limbs as in FE25519_Sub.
    /// </summary>
    internal static void FE25519_Add(ref TSBFieldElement25519 h, TSBFieldElement25519 f, TSBFieldElement25519 g)
    {
      h.V0 = f.V0 + g.V0;
      h.V1 = f.V1 + g.V1;
      h.V2 = f.V2 + g.V2;
      h.V3 = f.V3 + g.V3;
      h.V4 = f.V4 + g.V4;
      h.V5 = f.V5 + g.V5;
      h.V6 = f.V6 + g.V6;
      h.V7 = f.V7 + g.V7;
      h.V8 = f.V8 + g.V8;
      h.V9 = f.V9 + g.V9;
    }

    /// <summary>
    /// Sets f to g when b is 1 and keeps f when b is 0. x holds the limbwise XOR difference masked
    /// by −b, so XORing it into f either turns f into g or changes nothing. b must be 0 or 1.
    /// </summary>
    internal static void FE25519_CondMov(ref TSBFieldElement25519 f, TSBFieldElement25519 g, int b)
    {
      TSBFieldElement25519 x;

      x.V0 = f.V0 ^ g.V0;
      x.V1 = f.V1 ^ g.V1;
      x.V2 = f.V2 ^ g.V2;
      x.V3 = f.V3 ^ g.V3;
      x.V4 = f.V4 ^ g.V4;
      x.V5 = f.V5 ^ g.V5;
      x.V6 = f.V6 ^ g.V6;
      x.V7 = f.V7 ^ g.V7;
      x.V8 = f.V8 ^ g.V8;
      x.V9 = f.V9 ^ g.V9;

      b = -b;

      x.V0 &= b;
      x.V1 &= b;
      x.V2 &= b;
      x.V3 &= b;
      x.V4 &= b;
      x.V5 &= b;
      x.V6 &= b;
      x.V7 &= b;
      x.V8 &= b;
      x.V9 &= b;

      f.V0 = f.V0 ^ x.V0;
      f.V1 = f.V1 ^ x.V1;
      f.V2 = f.V2 ^ x.V2;
      f.V3 = f.V3 ^ x.V3;
      f.V4 = f.V4 ^ x.V4;
      f.V5 = f.V5 ^ x.V5;
      f.V6 = f.V6 ^ x.V6;
      f.V7 = f.V7 ^ x.V7;
      f.V8 = f.V8 ^ x.V8;
      f.V9 = f.V9 ^ x.V9;
    }

    /// <summary>
    /// Negates each limb, leaving the result uncarried with limbs of opposite sign.
    /// </summary>
    internal static void FE25519_Neg(ref TSBFieldElement25519 h, TSBFieldElement25519 f)
    {
      h.V0 = -f.V0;
      h.V1 = -f.V1;
      h.V2 = -f.V2;
      h.V3 = -f.V3;
      h.V4 = -f.V4;
      h.V5 = -f.V5;
      h.V6 = -f.V6;
      h.V7 = -f.V7;
      h.V8 = -f.V8;
      h.V9 = -f.V9;
    }

    /// <summary>
    /// Multiplies in radix 2^25.5: even limbs carry 26 bits and odd limbs 25, as the carry shifts
    /// below show. Output limb k sums f_i·g_j over i + j ≡ k mod 10. Products with i + j ≥ 10 wrap
    /// around multiplied by 19, since 2^255 ≡ 19 mod 2^255 − 19. Products of two odd limbs are
    /// doubled, because their weights add up to one bit more than the target limb's weight, which
    /// gives the factors 2, 19 and 38.
    /// </summary>
    internal static void FE25519_Mul(ref TSBFieldElement25519 _h,
      TSBFieldElement25519 f, TSBFieldElement25519 g)
    {
      TSBFieldElement25519_Ex h00, h;

      // h00 holds the ten partial products for one output limb and is reused for each limb in
      // turn.
      h00.V0 = (long)f.V0 * (long)g.V0;
      // f1·g9 lands in limb 0 because 1 + 9 = 10 wraps, and since both limbs are odd it is scaled
      // by 2·19 = 38.
      h00.V1 = 38 * (long)f.V1 * (long)g.V9;
      h00.V2 = 19 * (long)f.V2 * (long)g.V8;
      h00.V3 = 38 * (long)f.V3 * (long)g.V7;
      h00.V4 = 19 * (long)f.V4 * (long)g.V6;
      h00.V5 = 38 * (long)f.V5 * (long)g.V5;
      h00.V6 = 19 * (long)f.V6 * (long)g.V4;
      h00.V7 = 38 * (long)f.V7 * (long)g.V3;
      h00.V8 = 19 * (long)f.V8 * (long)g.V2;
      h00.V9 = 38 * (long)f.V9 * (long)g.V1;

      h.V0 = h00.V0 + h00.V1 + h00.V2 + h00.V3 + h00.V4 +
             h00.V5 + h00.V6 + h00.V7 + h00.V8 + h00.V9;

      h00.V0 = (long)f.V0 * (long)g.V1;
      h00.V1 = (long)f.V1 * (long)g.V0;
      h00.V2 = 19 * (long)f.V2 * (long)g.V9;
      h00.V3 = 19 * (long)f.V3 * (long)g.V8;
      h00.V4 = 19 * (long)f.V4 * (long)g.V7;
      h00.V5 = 19 * (long)f.V5 * (long)g.V6;
      h00.V6 = 19 * (long)f.V6 * (long)g.V5;
      h00.V7 = 19 * (long)f.V7 * (long)g.V4;
      h00.V8 = 19 * (long)f.V8 * (long)g.V3;
      h00.V9 = 19 * (long)f.V9 * (long)g.V2;

      h.V1 = h00.V0 + h00.V1 + h00.V2 + h00.V3 + h00.V4 +
             h00.V5 + h00.V6 + h00.V7 + h00.V8 + h00.V9;

      h00.V0 = (long)f.V0 * (long)g.V2;
      // f1·g1 lands in limb 2: both limbs are odd and there is no wrap, so it takes only the
      // factor 2.
      h00.V1 = 2 * (long)f.V1 * (long)g.V1;
      h00.V2 = (long)f.V2 * (long)g.V0;
      h00.V3 = 38 * (long)f.V3 * (long)g.V9;
      h00.V4 = 19 * (long)f.V4 * (long)g.V8;
      h00.V5 = 38 * (long)f.V5 * (long)g.V7;
      h00.V6 = 19 * (long)f.V6 * (long)g.V6;
      h00.V7 = 38 * (long)f.V7 * (long)g.V5;
      h00.V8 = 19 * (long)f.V8 * (long)g.V4;
      h00.V9 = 38 * (long)f.V9 * (long)g.V3;

      h.V2 = h00.V0 + h00.V1 + h00.V2 + h00.V3 + h00.V4 +
             h00.V5 + h00.V6 + h00.V7 + h00.V8 + h00.V9;

      h00.V0 = (long)f.V0 * (long)g.V3;
      h00.V1 = (long)f.V1 * (long)g.V2;
      h00.V2 = (long)f.V2 * (long)g.V1;
      h00.V3 = (long)f.V3 * (long)g.V0;
      h00.V4 = 19 * (long)f.V4 * (long)g.V9;
      h00.V5 = 19 * (long)f.V5 * (long)g.V8;
      h00.V6 = 19 * (long)f.V6 * (long)g.V7;
      h00.V7 = 19 * (long)f.V7 * (long)g.V6;
      h00.V8 = 19 * (long)f.V8 * (long)g.V5;
      h00.V9 = 19 * (long)f.V9 * (long)g.V4;

      h.V3 = h00.V0 + h00.V1 + h00.V2 + h00.V3 + h00.V4 +
             h00.V5 + h00.V6 + h00.V7 + h00.V8 + h00.V9;

      h00.V0 = (long)f.V0 * (long)g.V4;
      h00.V1 = 2 * (long)f.V1 * (long)g.V3;
      h00.V2 = (long)f.V2 * (long)g.V2;
      h00.V3 = 2 * (long)f.V3 * (long)g.V1;
      h00.V4 = (long)f.V4 * (long)g.V0;
      h00.V5 = 38 * (long)f.V5 * (long)g.V9;
      h00.V6 = 19 * (long)f.V6 * (long)g.V8;
      h00.V7 = 38 * (long)f.V7 * (long)g.V7;
      h00.V8 = 19 * (long)f.V8 * (long)g.V6;
      h00.V9 = 38 * (long)f.V9 * (long)g.V5;

      h.V4 = h00.V0 + h00.V1 + h00.V2 + h00.V3 + h00.V4 +
             h00.V5 + h00.V6 + h00.V7 + h00.V8 + h00.V9;

      h00.V0 = (long)f.V0 * (long)g.V5;
      h00.V1 = (long)f.V1 * (long)g.V4;
      h00.V2 = (long)f.V2 * (long)g.V3;
      h00.V3 = (long)f.V3 * (long)g.V2;
      h00.V4 = (long)f.V4 * (long)g.V1;
      h00.V5 = (long)f.V5 * (long)g.V0;
      h00.V6 = 19 * (long)f.V6 * (long)g.V9;
      h00.V7 = 19 * (long)f.V7 * (long)g.V8;
      h00.V8 = 19 * (long)f.V8 * (long)g.V7;
      h00.V9 = 19 * (long)f.V9 * (long)g.V6;

      h.V5 = h00.V0 + h00.V1 + h00.V2 + h00.V3 + h00.V4 +
             h00.V5 + h00.V6 + h00.V7 + h00.V8 + h00.V9;

      h00.V0 = (long)f.V0 * (long)g.V6;
      h00.V1 = 2 * (long)f.V1 * (long)g.V5;
      h00.V2 = (long)f.V2 * (long)g.V4;
      h00.V3 = 2 * (long)f.V3 * (long)g.V3;
      h00.V4 = (long)f.V4 * (long)g.V2;
      h00.V5 = 2 * (long)f.V5 * (long)g.V1;
      h00.V6 = (long)f.V6 * (long)g.V0;
      h00.V7 = 38 * (long)f.V7 * (long)g.V9;
      h00.V8 = 19 * (long)f.V8 * (long)g.V8;
      h00.V9 = 38 * (long)f.V9 * (long)g.V7;

      h.V6 = h00.V0 + h00.V1 + h00.V2 + h00.V3 + h00.V4 +
             h00.V5 + h00.V6 + h00.V7 + h00.V8 + h00.V9;

      h00.V0 = (long)f.V0 * (long)g.V7;
      h00.V1 = (long)f.V1 * (long)g.V6;
      h00.V2 = (long)f.V2 * (long)g.V5;
      h00.V3 = (long)f.V3 * (long)g.V4;
      h00.V4 = (long)f.V4 * (long)g.V3;
      h00.V5 = (long)f.V5 * (long)g.V2;
      h00.V6 = (long)f.V6 * (long)g.V1;
      h00.V7 = (long)f.V7 * (long)g.V0;
      h00.V8 = 19 * (long)f.V8 * (long)g.V9;
      h00.V9 = 19 * (long)f.V9 * (long)g.V8;

      h.V7 = h00.V0 + h00.V1 + h00.V2 + h00.V3 + h00.V4 +
             h00.V5 + h00.V6 + h00.V7 + h00.V8 + h00.V9;

      h00.V0 = (long)f.V0 * (long)g.V8;
      h00.V1 = 2 * (long)f.V1 * (long)g.V7;
      h00.V2 = (long)f.V2 * (long)g.V6;
      h00.V3 = 2 * (long)f.V3 * (long)g.V5;
      h00.V4 = (long)f.V4 * (long)g.V4;
      h00.V5 = 2 * (long)f.V5 * (long)g.V3;
      h00.V6 = (long)f.V6 * (long)g.V2;
      h00.V7 = 2 * (long)f.V7 * (long)g.V1;
      h00.V8 = (long)f.V8 * (long)g.V0;
      h00.V9 = 38 * (long)f.V9 * (long)g.V9;

      h.V8 = h00.V0 + h00.V1 + h00.V2 + h00.V3 + h00.V4 +
             h00.V5 + h00.V6 + h00.V7 + h00.V8 + h00.V9;

      h00.V0 = (long)f.V0 * (long)g.V9;
      h00.V1 = (long)f.V1 * (long)g.V8;
      h00.V2 = (long)f.V2 * (long)g.V7;
      h00.V3 = (long)f.V3 * (long)g.V6;
      h00.V4 = (long)f.V4 * (long)g.V5;
      h00.V5 = (long)f.V5 * (long)g.V4;
      h00.V6 = (long)f.V6 * (long)g.V3;
      h00.V7 = (long)f.V7 * (long)g.V2;
      h00.V8 = (long)f.V8 * (long)g.V1;
      h00.V9 = (long)f.V9 * (long)g.V0;

      h.V9 = h00.V0 + h00.V1 + h00.V2 + h00.V3 + h00.V4 +
             h00.V5 + h00.V6 + h00.V7 + h00.V8 + h00.V9;

      // Two interleaved carry chains run 0→1→2→3→4→5 and 4→5→6→7→8→9, and then 9 folds into 0 and
      // 0 carries into 1. Adding 2^25 (or 2^24) before shifting by 26 (or 25) rounds each carry,
      // leaving a signed limb centered on zero. For example, h.V0 = 3·2^25 gives a carry of
      // (3·2^25 + 2^25) >> 26 = 2.
      TSBFieldElement25519_Ex carry = new TSBFieldElement25519_Ex();

       carry.V0 = h.V0 + (long)(1 << 25);
       h.V1 += carry.V0 >> 26;
       h.V0 -= carry.V0 & Top38Bits;
       carry.V4 = h.V4 + (long)(1 << 25);
       h.V5 += carry.V4 >> 26;
       h.V4 -= carry.V4 & Top38Bits;

       carry.V1 = h.V1 + (long)(1 << 24);
       h.V2 += carry.V1 >> 25;
       h.V1 -= carry.V1 & Top39Bits;
       carry.V5 = h.V5 + (long)(1 << 24);
       h.V6 += carry.V5 >> 25;
       h.V5 -= carry.V5 & Top39Bits;

       carry.V2 = h.V2 + (long)(1 << 25);
       h.V3 += carry.V2 >> 26;
       h.V2 -= carry.V2 & Top38Bits;
       carry.V6 = h.V6 + (long)(1 << 25);
       h.V7 += carry.V6 >> 26;
       h.V6 -= carry.V6 & Top38Bits;

       carry.V3 = h.V3 + (long)(1 << 24);
       h.V4 += carry.V3 >> 25;
       h.V3 -= carry.V3 & Top39Bits;
       carry.V7 = h.V7 + (long)(1 << 24);
       h.V8 += carry.V7 >> 25;
       h.V7 -= carry.V7 & Top39Bits;

       carry.V4 = h.V4 + (long)(1 << 25);
       h.V5 += carry.V4 >> 26;
       h.V4 -= carry.V4 & Top38Bits;
       carry.V8 = h.V8 + (long)(1 << 25);
       h.V9 += carry.V8 >> 26;
       h.V8 -= carry.V8 & Top38Bits;

       // The carry out of limb 9 has weight 2^255, so it re-enters at limb 0 multiplied by 19.
       carry.V9 = h.V9 + (long)(1 << 24);
       h.V0 += (carry.V9 >> 25) * 19;
       h.V9 -= carry.V9 & Top39Bits;

       // Limb 0 may have grown from that fold, so one more carry moves its excess into limb 1.
       carry.V0 = h.V0 + (long)(1 << 25);
       h.V1 += carry.V0 >> 26;
       h.V0 -= carry.V0 & Top38Bits;

      // After the carry chain every limb lies close to the ±2^25 range, so the narrowing casts to
      // int keep the value.
      _h.V0 = (int)h.V0;
      _h.V1 = (int)h.V1;
      _h.V2 = (int)h.V2;
      _h.V3 = (int)h.V3;
      _h.V4 = (int)h.V4;
      _h.V5 = (int)h.V5;
      _h.V6 = (int)h.V6;
      _h.V7 = (int)h.V7;
      _h.V8 = (int)h.V8;
      _h.V9 = (int)h.V9;
    }
  }
}
