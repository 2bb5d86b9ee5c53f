/*
 * Arithmetic for 448-bit field elements held as sixteen limbs with a 28-bit radix, plus one
 * conditional table load for a ten-limb 25519 element. Most operations work limb by limb and then
 * call FE448_Reduce, which only carries and leaves limbs loosely bounded; FE448_StrongReduce gives
 * the canonical value, and FE448_IsZero depends on it. Subtraction and negation first add a
 * multiple of the modulus (POINT448_MASK2 per limb, or FE448_Bias) so unsigned limbs do not wrap.
 * The select helpers use bit masks instead of branches: CondMovPrecomp and CondSwap turn a 0/1
 * flag into a mask, while FE448_Mask and FE448_CondNeg need the mask already built.
 */
using System.Linq;

namespace SBEdMath
{
    public partial class __Global
    {
        /// <summary>
        /// Conditionally moves a precomputed table entry into a Point25519 field element when b is one
        /// </summary>
        internal static void FE25519_CondMovPrecomp(ref TSBFieldElement25519 f, int gPos, int b)
        {
            // Reads ten consecutive table words starting at gPos, so gPos plus 9 must be inside
            // GE25519_PRECOMP_TABLE_RAW.
            TSBFieldElement25519 masked = new TSBFieldElement25519();

            // The XOR difference between f and the table entry is taken first, so that masking it
            // and XORing it back into f yields either f unchanged or the table entry, with the
            // same work in both cases.
            masked.V0 = f.V0 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 0];
            masked.V1 = f.V1 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 1];
            masked.V2 = f.V2 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 2];
            masked.V3 = f.V3 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 3];
            masked.V4 = f.V4 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 4];
            masked.V5 = f.V5 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 5];
            masked.V6 = f.V6 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 6];
            masked.V7 = f.V7 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 7];
            masked.V8 = f.V8 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 8];
            masked.V9 = f.V9 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 9];

            // b must be 0 or 1: negating gives 0 or all ones (-1), which keeps or clears every
            // difference bit; any other b would mix bits of f and the entry.
            b = -b;
            masked.V0 &= b;
            masked.V1 &= b;
            masked.V2 &= b;
            masked.V3 &= b;
            masked.V4 &= b;
            masked.V5 &= b;
            masked.V6 &= b;
            masked.V7 &= b;
            masked.V8 &= b;
            masked.V9 &= b;

            // With all-ones mask, f ^ (f ^ t) leaves t in each limb; with zero mask f stays as it
            // was.
            f.V0 ^= masked.V0;
            f.V1 ^= masked.V1;
            f.V2 ^= masked.V2;
            f.V3 ^= masked.V3;
            f.V4 ^= masked.V4;
            f.V5 ^= masked.V5;
            f.V6 ^= masked.V6;
            f.V7 ^= masked.V7;
            f.V8 ^= masked.V8;
            f.V9 ^= masked.V9;
        }

        /// <summary>
        /// Sets a Point448 field element to zero
        /// </summary>
        internal static void FE448_Zero(
            ref TSBFieldElement448 h
            )
        {
            h.L0 = 0;
            h.L1 = 0;
            h.L2 = 0;
            h.L3 = 0;
            h.L4 = 0;
            h.L5 = 0;
            h.L6 = 0;
            h.L7 = 0;
            h.L8 = 0;
            h.L9 = 0;
            h.L10 = 0;
            h.L11 = 0;
            h.L12 = 0;
            h.L13 = 0;
            h.L14 = 0;
            h.L15 = 0;

        }

        /// <summary>
        /// Sets a Point448 field element to one
        /// </summary>
        internal static void FE448_One(
            ref TSBFieldElement448 h
            )
        {
            h.L0 = 1;
            h.L1 = 0;
            h.L2 = 0;
            h.L3 = 0;
            h.L4 = 0;
            h.L5 = 0;
            h.L6 = 0; 
            h.L7 = 0;
            h.L8 = 0;
            h.L9 = 0;
            h.L10 = 0;
            h.L11 = 0;
            h.L12 = 0;
            h.L13 = 0;
            h.L14 = 0;
            h.L15 = 0;
        }

        /// <summary>
        /// Sets a Point448 field element to the value of the parameter
        ///  -  Parameter x: A 64-bit unsigned integer
        /// </summary>
        internal static void FE448_Set(
            ref TSBFieldElement448 h, ulong x
            )
        {
            // L0 takes the masked low bits and L1 takes x shifted right by 28; the uint cast keeps
            // only bits 28 to 59 of x, so bits above 59 are lost.
            h.L0 = (uint) (x & POINT448_MASK);
            h.L1 = (uint)(x >> 28);
            h.L2 = 0;
            h.L3 = 0;
            h.L4 = 0;
            h.L5 = 0;
            h.L6 = 0;
            h.L7 = 0;
            h.L8 = 0;
            h.L9 = 0;
            h.L10 = 0;
            h.L11 = 0;
            h.L12 = 0;
            h.L13 = 0;
            h.L14 = 0;
            h.L15 = 0;
        }

        /// <summary>
        /// Copies parameter f to parameter h (for a Point448)
        /// </summary>
        internal static void FE448_Copy(
            ref TSBFieldElement448 h,
            TSBFieldElement448 f
            )
        {
            h = f;
        }

        /// <summary>
        /// Adds a multiple of reduction value p, intended to be added to the first operand
        /// for fast subtraction operations
        /// </summary>
        internal static void FE448_Bias(
            ref TSBFieldElement448 h,
            uint Amt
            )
        {
            // The product is computed in uint, so a large Amt wraps; callers in this file pass 1
            // or 2.
            uint reducePt = POINT448_MASK * Amt;
            
            h.L0 += reducePt;
            h.L1 += reducePt;
            h.L2 += reducePt;
            h.L3 += reducePt;
            h.L4 += reducePt;
            h.L5 += reducePt;
            h.L6 += reducePt;
            h.L7 += reducePt;
            h.L8 += reducePt;
            // Limb 8 sits at bit 224 (8 × 28), so lowering it by Amt adjusts the added constant at
            // that position, matching the extra handling limb 8 gets in FE448_Sub, FE448_Neg and
            // FE448_StrongReduce.
            h.L8 -= Amt;
            h.L9 += reducePt;
            h.L10 += reducePt;
            h.L11 += reducePt;
            h.L12 += reducePt;
            h.L13 += reducePt;
            h.L14 += reducePt;
            h.L15 += reducePt;

        }

        /// <summary>
        /// Reduce this field element's value modulo prime field's prime value
        /// </summary>
        internal static void FE448_Reduce(
            ref TSBFieldElement448 h
            )
        {
            // The bits of L15 above 28 are overflow past bit 448; they are folded back into limb 0
            // and limb 8, matching 2^448 ≡ 2^224 + 1 for the prime 2^448 − 2^224 − 1.
            uint c = h.L15 >> 28;

            // Added to L8 before L9 reads L8 >> 28, so any carry this addition causes moves on
            // into L9 in the same pass.
            h.L8 = h.L8 + c;
            // Limbs are updated from the top down so each one reads the lower limb's carry before
            // that limb is masked; going bottom up would read already masked values and drop
            // carries. Only one carry step is made per limb, so results may still slightly exceed
            // 28 bits.
            h.L15 = (h.L15 & POINT448_MASK) + (h.L14 >> 28);
            h.L14 = (h.L14 & POINT448_MASK) + (h.L13 >> 28);
            h.L13 = (h.L13 & POINT448_MASK) + (h.L12 >> 28);
            h.L12 = (h.L12 & POINT448_MASK) + (h.L11 >> 28);
            h.L11 = (h.L11 & POINT448_MASK) + (h.L10 >> 28);
            h.L10 = (h.L10 & POINT448_MASK) + (h.L9 >> 28);
            h.L9 = (h.L9 & POINT448_MASK) + (h.L8 >> 28);
            h.L8 = (h.L8 & POINT448_MASK) + (h.L7 >> 28);
            h.L7 = (h.L7 & POINT448_MASK) + (h.L6 >> 28);
            h.L6 = (h.L6 & POINT448_MASK) + (h.L5 >> 28);
            h.L5 = (h.L5 & POINT448_MASK) + (h.L4 >> 28);
            h.L4 = (h.L4 & POINT448_MASK) + (h.L3 >> 28);
            h.L3 = (h.L3 & POINT448_MASK) + (h.L2 >> 28);
            h.L2 = (h.L2 & POINT448_MASK) + (h.L1 >> 28);
            h.L1 = (h.L1 & POINT448_MASK) + (h.L0 >> 28);
            // c is added to limb 0 last, after L0's own carry has gone to L1.
            h.L0 = (h.L0 & POINT448_MASK) + c;

        }

        /// <summary>
        /// Sets h to f given that Mask is one of FFFF...FF or 000...00.
        /// </summary>
        internal static void FE448_Mask(
            ref TSBFieldElement448 h, 
            TSBFieldElement448 f,
            ulong Mask
            )
        {
            // Even limbs use the low 32 bits of Mask and odd limbs the high 32 bits; when Mask is
            // all ones or all zeros both halves are equal and h becomes f or zero.
            uint x = (uint)(Mask >> 32);
            uint y = (uint)Mask;

            h.L0 = f.L0 & y;
            h.L1 = f.L1 & x;
            h.L2 = f.L2 & y;
            h.L3 = f.L3 & x;
            h.L4 = f.L4 & y;
            h.L5 = f.L5 & x;
            h.L6 = f.L6 & y;
            h.L7 = f.L7 & x;
            h.L8 = f.L8 & y;
            h.L9 = f.L9 & x;
            h.L10 = f.L10 & y;
            h.L11 = f.L11 & x;
            h.L12 = f.L12 & y;
            h.L13 = f.L13 & x;
            h.L14 = f.L14 & y;
            h.L15 = f.L15 & x;
        }

        /// <summary>
        /// Subtracts g from f, adding 2p to avoid underflow
        /// </summary>
        internal static void FE448_Sub(
            ref TSBFieldElement448 h, TSBFieldElement448 f, TSBFieldElement448 g
            )
        {
            
            // Each limb of f is raised by POINT448_MASK2 before g is removed, so a limb of g
            // larger than the matching limb of f does not wrap, as long as it is no larger than
            // that sum.
            h.L0 = (POINT448_MASK2 + f.L0) - g.L0;
            h.L1 = (POINT448_MASK2 + f.L1) - g.L1;
            h.L2 = (POINT448_MASK2 + f.L2) - g.L2;
            h.L3 = (POINT448_MASK2 + f.L3) - g.L3;
            h.L4 = (POINT448_MASK2 + f.L4) - g.L4;
            h.L5 = (POINT448_MASK2 + f.L5) - g.L5;
            h.L6 = (POINT448_MASK2 + f.L6) - g.L6;
            h.L7 = (POINT448_MASK2 + f.L7) - g.L7;
            h.L8 = (POINT448_MASK2 + f.L8) - g.L8;
            h.L9 = (POINT448_MASK2 + f.L9) - g.L9;
            h.L10 = (POINT448_MASK2 + f.L10) - g.L10;
            h.L11 = (POINT448_MASK2 + f.L11) - g.L11;
            h.L12 = (POINT448_MASK2 + f.L12) - g.L12;
            h.L13 = (POINT448_MASK2 + f.L13) - g.L13;
            h.L14 = (POINT448_MASK2 + f.L14) - g.L14;
            h.L15 = (POINT448_MASK2 + f.L15) - g.L15;
            // Together with the per-limb POINT448_MASK2 this lowers the added constant at bit 224,
            // the same position Bias adjusts.
            h.L8 -= 2;

            // Reduce only carries, so the difference is loosely reduced, not canonical.
            FE448_Reduce(ref h);
        }

        /// <summary>
        /// Adds limb by limb and then carries once; inputs must leave enough headroom above 28 bits
        /// in each limb so the 32-bit sums do not wrap.
        /// </summary>
        internal static void FE448_Add(
            ref TSBFieldElement448 h, TSBFieldElement448 f, TSBFieldElement448 g
            )
        {
            h.L0 = f.L0 + g.L0;
            h.L1 = f.L1 + g.L1;
            h.L2 = f.L2 + g.L2;
            h.L3 = f.L3 + g.L3;
            h.L4 = f.L4 + g.L4;
            h.L5 = f.L5 + g.L5;
            h.L6 = f.L6 + g.L6;
            h.L7 = f.L7 + g.L7;
            h.L8 = f.L8 + g.L8;
            h.L9 = f.L9 + g.L9;
            h.L10 = f.L10 + g.L10;
            h.L11 = f.L11 + g.L11;
            h.L12 = f.L12 + g.L12;
            h.L13 = f.L13 + g.L13;
            h.L14 = f.L14 + g.L14;
            h.L15 = f.L15 + g.L15;

            FE448_Reduce(ref h);
        }

        /// <summary>
        /// Adds a small word to limb 0 and carries only into limb 1; no reduction follows, so L1
        /// may end up above 28 bits.
        /// </summary>
        internal static void FE448_AddW(
            ref TSBFieldElement448 h, uint x
            )
        {
            h.L0 += x;
            // The carry is taken before L0 is masked, e.g. L0 at the mask value plus x = 1 gives
            // 2^28, passes 1 to L1 and leaves L0 at 0.
            h.L1 += h.L0 >> 28;
            h.L0 &= POINT448_MASK;
        }

        /// <summary>
        /// Subtracts a small word from limb 0, then adds one bias and reduces so the result stays
        /// non-negative.
        /// </summary>
        internal static void FE448_SubW(
            ref TSBFieldElement448 h, uint x
            )
        {
            // This may wrap L0 below zero in uint; adding the bias next brings it back through
            // modular uint arithmetic, provided x is not larger than L0 plus the bias.
            h.L0 -= x;
            FE448_Bias(ref h, 1);
            FE448_Reduce(ref h);
        }

        /// <summary>
        /// Computes 2p-style zero minus g: the same sequence as FE448_Sub with f set to zero,
        /// ending with the same carry pass.
        /// </summary>
        internal static void FE448_Neg(
            ref TSBFieldElement448 h, TSBFieldElement448 g
            )
        {
            h.L0 = POINT448_MASK2 - g.L0;
            h.L1 = POINT448_MASK2 - g.L1;
            h.L2 = POINT448_MASK2 - g.L2;
            h.L3 = POINT448_MASK2 - g.L3;
            h.L4 = POINT448_MASK2 - g.L4;
            h.L5 = POINT448_MASK2 - g.L5;
            h.L6 = POINT448_MASK2 - g.L6;
            h.L7 = POINT448_MASK2 - g.L7;
            h.L8 = POINT448_MASK2 - g.L8;
            h.L9 = POINT448_MASK2 - g.L9;
            h.L10 = POINT448_MASK2 - g.L10;
            h.L11 = POINT448_MASK2 - g.L11;
            h.L12 = POINT448_MASK2 - g.L12;
            h.L13 = POINT448_MASK2 - g.L13;
            h.L14 = POINT448_MASK2 - g.L14;
            h.L15 = POINT448_MASK2 - g.L15;
            // Matches the limb-8 adjustment in FE448_Sub so the added constant stays a multiple of
            // the modulus.
            h.L8 -= 2;

            FE448_Reduce(ref h);

        }

        /// <summary>
        /// Swaps f and g when DoSwap is 1 and leaves them when it is 0, doing identical work either
        /// way.
        /// </summary>
        internal static void FE448_CondSwap(
            ref TSBFieldElement448 f, ref TSBFieldElement448 g, uint DoSwap
            )
        {
            uint mask;

            // Turns 1 into all ones and 0 into zero; any other value gives a partial mask and
            // mixes bits of f and g.
            DoSwap = (uint)(-(int)DoSwap);
            // mask holds the differing bits of the two limbs or zero; XORing it into both
            // exchanges them.
            mask = (f.L0 ^ g.L0) & DoSwap;
            f.L0 ^= mask;
            g.L0 ^= mask;
            mask = (f.L1 ^ g.L1) & DoSwap;
            f.L1 ^= mask;
            g.L1 ^= mask;
            mask = (f.L2 ^ g.L2) & DoSwap;
            f.L2 ^= mask;
            g.L2 ^= mask;
            mask = (f.L3 ^ g.L3) & DoSwap;
            f.L3 ^= mask;
            g.L3 ^= mask;
            mask = (f.L4 ^ g.L4) & DoSwap;
            f.L4 ^= mask;
            g.L4 ^= mask;
            mask = (f.L5 ^ g.L5) & DoSwap;
            f.L5 ^= mask;
            g.L5 ^= mask;
            mask = (f.L6 ^ g.L6) & DoSwap;
            f.L6 ^= mask;
            g.L6 ^= mask;
            mask = (f.L7 ^ g.L7) & DoSwap;
            f.L7 ^= mask;
            g.L7 ^= mask;
            mask = (f.L8 ^ g.L8) & DoSwap;
            f.L8 ^= mask;
            g.L8 ^= mask;
            mask = (f.L9 ^ g.L9) & DoSwap;
            f.L9 ^= mask;
            g.L9 ^= mask;
            mask = (f.L10 ^ g.L10) & DoSwap;
            f.L10 ^= mask;
            g.L10 ^= mask;
            mask = (f.L11 ^ g.L11) & DoSwap;
            f.L11 ^= mask;
            g.L11 ^= mask;
            mask = (f.L12 ^ g.L12) & DoSwap;
            f.L12 ^= mask;
            g.L12 ^= mask;
            mask = (f.L13 ^ g.L13) & DoSwap;
            f.L13 ^= mask;
            g.L13 ^= mask;
            mask = (f.L14 ^ g.L14) & DoSwap;
            f.L14 ^= mask;
            g.L14 ^= mask;
            mask = (f.L15 ^ g.L15) & DoSwap;
            f.L15 ^= mask;
            g.L15 ^= mask;
        }

        /// <summary>
        /// doNegate is used directly as a bit mask, so callers must pass 0 or all ones (as
        /// FE448_IsZero returns), not 0 or 1 as FE448_CondSwap takes.
        /// </summary>
        internal static void FE448_CondNeg(
            ref TSBFieldElement448 h, uint doNegate
            )
        {
            TSBFieldElement448 nA = new TSBFieldElement448();

            FE448_Neg(ref nA, h);
            // After the negation nA is raised by twice the bias, leaving larger limbs that are not
            // reduced.
            FE448_Bias(ref nA, 2);

            // Each bit comes from h where doNegate is 0 and from nA where it is 1, so both values
            // are always computed.
            h.L0 = (h.L0 & ~doNegate) | (nA.L0 & doNegate);
            h.L1 = (h.L1 & ~doNegate) | (nA.L1 & doNegate);
            h.L2 = (h.L2 & ~doNegate) | (nA.L2 & doNegate);
            h.L3 = (h.L3 & ~doNegate) | (nA.L3 & doNegate);
            h.L4 = (h.L4 & ~doNegate) | (nA.L4 & doNegate);
            h.L5 = (h.L5 & ~doNegate) | (nA.L5 & doNegate);
            h.L6 = (h.L6 & ~doNegate) | (nA.L6 & doNegate);
            h.L7 = (h.L7 & ~doNegate) | (nA.L7 & doNegate);
            h.L8 = (h.L8 & ~doNegate) | (nA.L8 & doNegate);
            h.L9 = (h.L9 & ~doNegate) | (nA.L9 & doNegate);
            h.L10 = (h.L10 & ~doNegate) | (nA.L10 & doNegate);
            h.L11 = (h.L11 & ~doNegate) | (nA.L11 & doNegate);
            h.L12 = (h.L12 & ~doNegate) | (nA.L12 & doNegate);
            h.L13 = (h.L13 & ~doNegate) | (nA.L13 & doNegate);
            h.L14 = (h.L14 & ~doNegate) | (nA.L14 & doNegate);
            h.L15 = (h.L15 & ~doNegate) | (nA.L15 & doNegate);
        }

        /// <summary>
        /// Brings h to its canonical value: it folds the top overflow, subtracts the modulus limb
        /// by limb with a signed borrow chain, then adds the modulus back only if that made the
        /// value negative. Only one subtraction is made, so a fully reduced result needs the folded
        /// value to be below twice the modulus.
        /// </summary>
        internal static void FE448_StrongReduce(
            ref TSBFieldElement448 h
            )
        {
            uint intermedC, reduce;
            long intermed;

            // Same fold as in FE448_Reduce: overflow above bit 448 goes into limb 8 and limb 0,
            // then L15 is cut to 28 bits.
            h.L8 += h.L15 >> 28;
            h.L0 += h.L15 >> 28;
            h.L15 &= POINT448_MASK;

            intermed = 0;

            // Each step subtracts POINT448_MASK from a limb; intermed is a signed long, so the
            // right shift is arithmetic and passes a borrow of -1 to the next limb when the
            // difference is negative.
            intermed += h.L0;
            intermed -= POINT448_MASK;
            h.L0 = (uint)(intermed & POINT448_MASK);
            // Example: if a limb minus the mask is -3, the stored limb takes the low 28 bits of -3
            // and intermed becomes -1, which is subtracted from the next limb.
            intermed >>= 28;

            intermed += h.L1;
            intermed -= POINT448_MASK;
            h.L1 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L2;
            intermed -= POINT448_MASK;
            h.L2 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L3;
            intermed -= POINT448_MASK;
            h.L3 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L4;
            intermed -= POINT448_MASK;
            h.L4 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L5;
            intermed -= POINT448_MASK;
            h.L5 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L6;
            intermed -= POINT448_MASK;
            h.L6 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L7;
            intermed -= POINT448_MASK;
            h.L7 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L8;
            intermed -= POINT448_MASK;
            // Limb 8 is lowered by one less than the others, so the modulus limb at bit 224 is the
            // mask minus one.
            intermed += 1;
            h.L8 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L9;
            intermed -= POINT448_MASK;
            h.L9 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L10;
            intermed -= POINT448_MASK;
            h.L10 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L11;
            intermed -= POINT448_MASK;
            h.L11 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L12;
            intermed -= POINT448_MASK;
            h.L12 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L13;
            intermed -= POINT448_MASK;
            h.L13 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L14;
            intermed -= POINT448_MASK;
            h.L14 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L15;
            intermed -= POINT448_MASK;
            h.L15 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            // After the last limb intermed is 0 if h was at least the modulus and -1 if it was
            // below; reduce is then the mask or 0.
            reduce = (uint)(intermed & POINT448_MASK);
            // intermedC is the limb-8 value of the modulus (mask minus one) when a borrow
            // occurred, else 0, mirroring the +1 made above.
            intermedC = (uint)(intermed & (POINT448_MASK - 1));

            // Second pass adds the modulus back only when the subtraction went negative, restoring
            // h; otherwise it adds zero and keeps h minus the modulus.
            intermed = 0;
            intermed += h.L0;
            intermed += reduce;
            h.L0 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L1;
            intermed += reduce;
            h.L1 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L2;
            intermed += reduce;
            h.L2 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L3;
            intermed += reduce;
            h.L3 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L4;
            intermed += reduce;
            h.L4 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L5;
            intermed += reduce;
            h.L5 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L6;
            intermed += reduce;
            h.L6 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L7;
            intermed += reduce;
            h.L7 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            // Limb 8 uses intermedC instead of reduce, matching its smaller modulus limb.
            intermed += h.L8;
            intermed += intermedC;
            h.L8 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L9;
            intermed += reduce;
            h.L9 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L10;
            intermed += reduce;
            h.L10 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L11;
            intermed += reduce;
            h.L11 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L12;
            intermed += reduce;
            h.L12 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L13;
            intermed += reduce;
            h.L13 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L14;
            intermed += reduce;
            h.L14 = (uint)(intermed & POINT448_MASK);
            intermed >>= 28;

            intermed += h.L15;
            intermed += reduce;
            h.L15 = (uint)(intermed & POINT448_MASK);

            intermed >>= 28;
        }

        /// <summary>
        /// Returns a mask: all ones if a is congruent to zero and 0 otherwise, in the form
        /// FE448_CondNeg expects.
        /// </summary>
        internal static uint FE448_IsZero(TSBFieldElement448 a)
        {
            TSBFieldElement448 reduced = new TSBFieldElement448();
            uint orL0L1;
            uint orL2L3;
            uint orL4L5;
            uint orL6L7;
            uint orL8L9;
            uint orL10L11;
            uint orL12L13;
            uint orL14L15;
            uint orAll;
            uint retVal;

            FE448_Copy(ref reduced, a);
            // Strong reduction is needed because a loosely reduced zero can be stored as the
            // modulus, whose limbs are not all zero.
            FE448_StrongReduce(ref reduced);

            orL0L1 = reduced.L0 | reduced.L1;
            orL2L3 = reduced.L2 | reduced.L3;
            orL4L5 = reduced.L4 | reduced.L5;
            orL6L7 = reduced.L6 | reduced.L7;
            orL8L9 = reduced.L8 | reduced.L9;
            orL10L11 = reduced.L10 | reduced.L11;
            orL12L13 = reduced.L12 | reduced.L13;
            orL14L15 = reduced.L14 | reduced.L15;

            orAll = orL0L1 | orL2L3 | orL4L5 | orL6L7 | orL8L9 | orL10L11 | orL12L13 | orL14L15;

            // orAll is zero only if all sixteen reduced limbs are zero.
            if (orAll == 0)
                retVal = ~((uint)0);
            else
                retVal = 0x00000000;

            return retVal;
        }
    }
}
