/*
 * Implements arithmetic modulo 2^448 - 2^224 - 1 on sixteen 28-bit limbs, and builds on it a
 * Montgomery ladder over x-coordinates, plus copy and identity helpers for several group-element
 * layouts. FE448_Mul is the core. FE448_Sq, FE448_Isr and FE448_Invert are fixed chains of its
 * calls. FE448_SimultaneousInvert spreads one FE448_Invert over many elements.
 * CryptoScalarMultGeneric448 runs the ladder with Mul, Sq and MulW, then finishes with a single
 * Invert and FE448_ToBytes. Results are only partly carried, so limbs L1 and L9 may end slightly
 * above 28 bits.
 */
using SBEdMath;

namespace SBEdMath
{
#region __Global

public partial class __Global
{
/// <summary>
/// Multiplies f by g modulo 2^448 - 2^224 - 1 using one Karatsuba level over 8-limb halves. Write f
/// = a0 + a1·X and g = b0 + b1·X with X = 2^224. Then X^2 reduces to X + 1, so the low half of h is
/// a0b0 + a1b1 and the high half is (a0+a1)(b0+b1) - a0b0. t0 and t1 accumulate these two columns
/// side by side. Note that g8 holds the half sums of f, and f8 holds those of g.
/// </summary>
internal static void FE448_Mul(ref TSBFieldElement448 h, TSBFieldElement448 f, TSBFieldElement448 g)
{
	ulong t0 = 0;
	ulong t1 = 0;

	TSBFieldElement448 g8 = new TSBFieldElement448();
	g8.L0 = f.L0 + f.L8;
	g8.L1 = f.L1 + f.L9;
	g8.L2 = f.L2 + f.L10;
	g8.L3 = f.L3 + f.L11;
	g8.L4 = f.L4 + f.L12;
	g8.L5 = f.L5 + f.L13;
	g8.L6 = f.L6 + f.L14;
	g8.L7 = f.L7 + f.L15;

	TSBFieldElement448 f8 = new TSBFieldElement448();
	f8.L0 = g.L0 + g.L8;
	f8.L1 = g.L1 + g.L9;
	f8.L2 = g.L2 + g.L10;
	f8.L3 = g.L3 + g.L11;
	f8.L4 = g.L4 + g.L12;
	f8.L5 = g.L5 + g.L13;
	f8.L6 = g.L6 + g.L14;
	f8.L7 = g.L7 + g.L15;

	// Column 0: temp is a0b0's term, t1 gets the product of the half sums, and t0 gets a1b1. a0b0
	// is then subtracted from the high column and added to the low one. The subtraction may wrap
	// the ulong below zero for a moment; ulong arithmetic is modulo 2^64, so the later additions
	// bring the column back to its value.
	ulong temp = (ulong)f.L0 * (ulong)g.L0;
	t1 += (ulong)g8.L0 * (ulong)f8.L0;
	t0 += (ulong)f.L8 * (ulong)g.L8;

	t1 -= temp;
	t0 += temp;

	// Products whose limb indices sum to 8 + k land one half higher. For the low column this gives
	// the high part of the half-sum product minus the high part of a0b0. For the high column, X^2
	// = X + 1 adds the high parts of a1b1 and of the half-sum product. temp carries the shared
	// half-sum term into both columns.
	temp = 0;
	t0 -= (ulong)f.L7 * (ulong)g.L1;
	temp += (ulong)g8.L7 * (ulong)f8.L1;
	t1 += (ulong)f.L15 * (ulong)g.L9;

	t0 -= (ulong)f.L6 * (ulong)g.L2;
	temp += (ulong)g8.L6 * (ulong)f8.L2;
	t1 += (ulong)f.L14 * (ulong)g.L10;

	t0 -= (ulong)f.L5 * (ulong)g.L3;
	temp += (ulong)g8.L5 * (ulong)f8.L3;
	t1 += (ulong)f.L13 * (ulong)g.L11;

	t0 -= (ulong)f.L4 * (ulong)g.L4;
	temp += (ulong)g8.L4 * (ulong)f8.L4;
	t1 += (ulong)f.L12 * (ulong)g.L12;

	t0 -= (ulong)f.L3 * (ulong)g.L5;
	temp += (ulong)g8.L3 * (ulong)f8.L5;
	t1 += (ulong)f.L11 * (ulong)g.L13;

	t0 -= (ulong)f.L2 * (ulong)g.L6;
	temp += (ulong)g8.L2 * (ulong)f8.L6;
	t1 += (ulong)f.L10 * (ulong)g.L14;

	t0 -= (ulong)f.L1 * (ulong)g.L7;
	temp += (ulong)g8.L1 * (ulong)f8.L7;
	t1 += (ulong)f.L9 * (ulong)g.L15;

	t1 += temp;
	t0 += temp;

	// The low 28 bits become output limb k and limb k+8; the rest shifts into the next column's
	// accumulators.
	h.L0 = (uint)t0 & POINT448_MASK;
	h.L8 = (uint)t1 & POINT448_MASK;
	t0 >>= 28;
	t1 >>= 28;

	temp = (ulong)f.L1 * (ulong)g.L0;
	t1 += (ulong)g8.L1 * (ulong)f8.L0;
	t0 += (ulong)f.L9 * (ulong)g.L8;

	temp += (ulong)f.L0 * (ulong)g.L1;
	t1 += (ulong)g8.L0 * (ulong)f8.L1;
	t0 += (ulong)f.L8 * (ulong)g.L9;

	t1 -= temp;
	t0 += temp;

	temp = 0;
	t0 -= (ulong)f.L7 * (ulong)g.L2;
	temp += (ulong)g8.L7 * (ulong)f8.L2;
	t1 += (ulong)f.L15 * (ulong)g.L10;

	t0 -= (ulong)f.L6 * (ulong)g.L3;
	temp += (ulong)g8.L6 * (ulong)f8.L3;
	t1 += (ulong)f.L14 * (ulong)g.L11;

	t0 -= (ulong)f.L5 * (ulong)g.L4;
	temp += (ulong)g8.L5 * (ulong)f8.L4;
	t1 += (ulong)f.L13 * (ulong)g.L12;

	t0 -= (ulong)f.L4 * (ulong)g.L5;
	temp += (ulong)g8.L4 * (ulong)f8.L5;
	t1 += (ulong)f.L12 * (ulong)g.L13;

	t0 -= (ulong)f.L3 * (ulong)g.L6;
	temp += (ulong)g8.L3 * (ulong)f8.L6;
	t1 += (ulong)f.L11 * (ulong)g.L14;

	t0 -= (ulong)f.L2 * (ulong)g.L7;
	temp += (ulong)g8.L2 * (ulong)f8.L7;
	t1 += (ulong)f.L10 * (ulong)g.L15;

	t1 += temp;
	t0 += temp;

	h.L1 = (uint)t0 & POINT448_MASK;
	h.L9 = (uint)t1 & POINT448_MASK;
	t0 >>= 28;
	t1 >>= 28;

	temp = (ulong)f.L2 * (ulong)g.L0;
	t1 += (ulong)g8.L2 * (ulong)f8.L0;
	t0 += (ulong)f.L10 * (ulong)g.L8;

	temp += (ulong)f.L1 * (ulong)g.L1;
	t1 += (ulong)g8.L1 * (ulong)f8.L1;
	t0 += (ulong)f.L9 * (ulong)g.L9;

	temp += (ulong)f.L0 * (ulong)g.L2;
	t1 += (ulong)g8.L0 * (ulong)f8.L2;
	t0 += (ulong)f.L8 * (ulong)g.L10;

	t1 -= temp;
	t0 += temp;

	temp = 0;
	t0 -= (ulong)f.L7 * (ulong)g.L3;
	temp += (ulong)g8.L7 * (ulong)f8.L3;
	t1 += (ulong)f.L15 * (ulong)g.L11;

	t0 -= (ulong)f.L6 * (ulong)g.L4;
	temp += (ulong)g8.L6 * (ulong)f8.L4;
	t1 += (ulong)f.L14 * (ulong)g.L12;

	t0 -= (ulong)f.L5 * (ulong)g.L5;
	temp += (ulong)g8.L5 * (ulong)f8.L5;
	t1 += (ulong)f.L13 * (ulong)g.L13;

	t0 -= (ulong)f.L4 * (ulong)g.L6;
	temp += (ulong)g8.L4 * (ulong)f8.L6;
	t1 += (ulong)f.L12 * (ulong)g.L14;

	t0 -= (ulong)f.L3 * (ulong)g.L7;
	temp += (ulong)g8.L3 * (ulong)f8.L7;
	t1 += (ulong)f.L11 * (ulong)g.L15;

	t1 += temp;
	t0 += temp;

	h.L2 = (uint)t0 & POINT448_MASK;
	h.L10 = (uint)t1 & POINT448_MASK;
	t0 >>= 28;
	t1 >>= 28;

	temp = (ulong)f.L3 * (ulong)g.L0;
	t1 += (ulong)g8.L3 * (ulong)f8.L0;
	t0 += (ulong)f.L11 * (ulong)g.L8;

	temp += (ulong)f.L2 * (ulong)g.L1;
	t1 += (ulong)g8.L2 * (ulong)f8.L1;
	t0 += (ulong)f.L10 * (ulong)g.L9;

	temp += (ulong)f.L1 * (ulong)g.L2;
	t1 += (ulong)g8.L1 * (ulong)f8.L2;
	t0 += (ulong)f.L9 * (ulong)g.L10;

	temp += (ulong)f.L0 * (ulong)g.L3;
	t1 += (ulong)g8.L0 * (ulong)f8.L3;
	t0 += (ulong)f.L8 * (ulong)g.L11;

	t1 -= temp;
	t0 += temp;

	temp = 0;
	t0 -= (ulong)f.L7 * (ulong)g.L4;
	temp += (ulong)g8.L7 * (ulong)f8.L4;
	t1 += (ulong)f.L15 * (ulong)g.L12;

	t0 -= (ulong)f.L6 * (ulong)g.L5;
	temp += (ulong)g8.L6 * (ulong)f8.L5;
	t1 += (ulong)f.L14 * (ulong)g.L13;

	t0 -= (ulong)f.L5 * (ulong)g.L6;
	temp += (ulong)g8.L5 * (ulong)f8.L6;
	t1 += (ulong)f.L13 * (ulong)g.L14;

	t0 -= (ulong)f.L4 * (ulong)g.L7;
	temp += (ulong)g8.L4 * (ulong)f8.L7;
	t1 += (ulong)f.L12 * (ulong)g.L15;

	t1 += temp;
	t0 += temp;

	h.L3 = (uint)t0 & POINT448_MASK;
	h.L11 = (uint)t1 & POINT448_MASK;
	t0 >>= 28;
	t1 >>= 28;

	temp = (ulong)f.L4 * (ulong)g.L0;
	t1 += (ulong)g8.L4 * (ulong)f8.L0;
	t0 += (ulong)f.L12 * (ulong)g.L8;

	temp += (ulong)f.L3 * (ulong)g.L1;
	t1 += (ulong)g8.L3 * (ulong)f8.L1;
	t0 += (ulong)f.L11 * (ulong)g.L9;

	temp += (ulong)f.L2 * (ulong)g.L2;
	t1 += (ulong)g8.L2 * (ulong)f8.L2;
	t0 += (ulong)f.L10 * (ulong)g.L10;

	temp += (ulong)f.L1 * (ulong)g.L3;
	t1 += (ulong)g8.L1 * (ulong)f8.L3;
	t0 += (ulong)f.L9 * (ulong)g.L11;

	temp += (ulong)f.L0 * (ulong)g.L4;
	t1 += (ulong)g8.L0 * (ulong)f8.L4;
	t0 += (ulong)f.L8 * (ulong)g.L12;

	t1 -= temp;
	t0 += temp;

	temp = 0;
	t0 -= (ulong)f.L7 * (ulong)g.L5;
	temp += (ulong)g8.L7 * (ulong)f8.L5;
	t1 += (ulong)f.L15 * (ulong)g.L13;

	t0 -= (ulong)f.L6 * (ulong)g.L6;
	temp += (ulong)g8.L6 * (ulong)f8.L6;
	t1 += (ulong)f.L14 * (ulong)g.L14;

	t0 -= (ulong)f.L5 * (ulong)g.L7;
	temp += (ulong)g8.L5 * (ulong)f8.L7;
	t1 += (ulong)f.L13 * (ulong)g.L15;

	t1 += temp;
	t0 += temp;

	h.L4 = (uint)t0 & POINT448_MASK;
	h.L12 = (uint)t1 & POINT448_MASK;
	t0 >>= 28;
	t1 >>= 28;

	temp = (ulong)f.L5 * (ulong)g.L0;
	t1 += (ulong)g8.L5 * (ulong)f8.L0;
	t0 += (ulong)f.L13 * (ulong)g.L8;

	temp += (ulong)f.L4 * (ulong)g.L1;
	t1 += (ulong)g8.L4 * (ulong)f8.L1;
	t0 += (ulong)f.L12 * (ulong)g.L9;

	temp += (ulong)f.L3 * (ulong)g.L2;
	t1 += (ulong)g8.L3 * (ulong)f8.L2;
	t0 += (ulong)f.L11 * (ulong)g.L10;

	temp += (ulong)f.L2 * (ulong)g.L3;
	t1 += (ulong)g8.L2 * (ulong)f8.L3;
	t0 += (ulong)f.L10 * (ulong)g.L11;

	temp += (ulong)f.L1 * (ulong)g.L4;
	t1 += (ulong)g8.L1 * (ulong)f8.L4;
	t0 += (ulong)f.L9 * (ulong)g.L12;

	temp += (ulong)f.L0 * (ulong)g.L5;
	t1 += (ulong)g8.L0 * (ulong)f8.L5;
	t0 += (ulong)f.L8 * (ulong)g.L13;

	t1 -= temp;
	t0 += temp;

	temp = 0;
	t0 -= (ulong)f.L7 * (ulong)g.L6;
	temp += (ulong)g8.L7 * (ulong)f8.L6;
	t1 += (ulong)f.L15 * (ulong)g.L14;

	t0 -= (ulong)f.L6 * (ulong)g.L7;
	temp += (ulong)g8.L6 * (ulong)f8.L7;
	t1 += (ulong)f.L14 * (ulong)g.L15;

	t1 += temp;
	t0 += temp;

	h.L5 = (uint)t0 & POINT448_MASK;
	h.L13 = (uint)t1 & POINT448_MASK;
	t0 >>= 28;
	t1 >>= 28;

	temp = (ulong)f.L6 * (ulong)g.L0;
	t1 += (ulong)g8.L6 * (ulong)f8.L0;
	t0 += (ulong)f.L14 * (ulong)g.L8;

	temp += (ulong)f.L5 * (ulong)g.L1;
	t1 += (ulong)g8.L5 * (ulong)f8.L1;
	t0 += (ulong)f.L13 * (ulong)g.L9;

	temp += (ulong)f.L4 * (ulong)g.L2;
	t1 += (ulong)g8.L4 * (ulong)f8.L2;
	t0 += (ulong)f.L12 * (ulong)g.L10;

	temp += (ulong)f.L3 * (ulong)g.L3;
	t1 += (ulong)g8.L3 * (ulong)f8.L3;
	t0 += (ulong)f.L11 * (ulong)g.L11;

	temp += (ulong)f.L2 * (ulong)g.L4;
	t1 += (ulong)g8.L2 * (ulong)f8.L4;
	t0 += (ulong)f.L10 * (ulong)g.L12;

	temp += (ulong)f.L1 * (ulong)g.L5;
	t1 += (ulong)g8.L1 * (ulong)f8.L5;
	t0 += (ulong)f.L9 * (ulong)g.L13;

	temp += (ulong)f.L0 * (ulong)g.L6;
	t1 += (ulong)g8.L0 * (ulong)f8.L6;
	t0 += (ulong)f.L8 * (ulong)g.L14;

	t1 -= temp;
	t0 += temp;

	temp = 0;
	t0 -= (ulong)f.L7 * (ulong)g.L7;
	temp += (ulong)g8.L7 * (ulong)f8.L7;
	t1 += (ulong)f.L15 * (ulong)g.L15;

	t1 += temp;
	t0 += temp;

	h.L6 = (uint)t0 & POINT448_MASK;
	h.L14 = (uint)t1 & POINT448_MASK;
	t0 >>= 28;
	t1 >>= 28;

	temp = (ulong)f.L7 * (ulong)g.L0;
	t1 += (ulong)g8.L7 * (ulong)f8.L0;
	t0 += (ulong)f.L15 * (ulong)g.L8;

	temp += (ulong)f.L6 * (ulong)g.L1;
	t1 += (ulong)g8.L6 * (ulong)f8.L1;
	t0 += (ulong)f.L14 * (ulong)g.L9;

	temp += (ulong)f.L5 * (ulong)g.L2;
	t1 += (ulong)g8.L5 * (ulong)f8.L2;
	t0 += (ulong)f.L13 * (ulong)g.L10;

	temp += (ulong)f.L4 * (ulong)g.L3;
	t1 += (ulong)g8.L4 * (ulong)f8.L3;
	t0 += (ulong)f.L12 * (ulong)g.L11;

	temp += (ulong)f.L3 * (ulong)g.L4;
	t1 += (ulong)g8.L3 * (ulong)f8.L4;
	t0 += (ulong)f.L11 * (ulong)g.L12;

	temp += (ulong)f.L2 * (ulong)g.L5;
	t1 += (ulong)g8.L2 * (ulong)f8.L5;
	t0 += (ulong)f.L10 * (ulong)g.L13;

	temp += (ulong)f.L1 * (ulong)g.L6;
	t1 += (ulong)g8.L1 * (ulong)f8.L6;
	t0 += (ulong)f.L9 * (ulong)g.L14;

	temp += (ulong)f.L0 * (ulong)g.L7;
	t1 += (ulong)g8.L0 * (ulong)f8.L7;
	t0 += (ulong)f.L8 * (ulong)g.L15;

	t1 -= temp;
	t0 += temp;

	h.L7 = (uint)t0 & POINT448_MASK;
	h.L15 = (uint)t1 & POINT448_MASK;
	t0 >>= 28;
	t1 >>= 28;

	// t0 is the carry out of limb 7 (weight 2^224) and t1 the carry out of limb 15 (weight 2^448).
	// Since 2^448 ≡ 2^224 + 1, t1 is added to both limb 8 and limb 0. For example, a top carry of
	// 5 adds 5 to limb 8 and 5 to limb 0.
	t0 += t1;

	t0 += h.L8;
	t1 += h.L0;

	h.L8 = (uint)t0 & POINT448_MASK;
	h.L0 = (uint)t1 & POINT448_MASK;

	// These last carries are added without masking, so L9 and L1 may end slightly above 28 bits.
	h.L9 += (uint)(t0 >> 28);
	h.L1 += (uint)(t1 >> 28);
}

internal static void FE448_Sq(ref TSBFieldElement448 h, TSBFieldElement448 f)
{
	FE448_Mul(ref h, f, f);
}

/// <summary>
/// Multiplies a by a word b split as b_hi·2^28 + b_lo. The b_hi part shifts a up one limb, so a.L15
/// wraps to limb 0 and limb 8 (2^448 ≡ 2^224 + 1). That is why limb 8 takes b_hi·(a.L15 + a.L7).
/// With b = 39081, as the ladder passes, b_hi is 0 and b_lo is 39081.
/// </summary>
internal static void FE448_MulW(ref TSBFieldElement448 c, TSBFieldElement448 a, ulong b)
{
	uint b_hi = (uint)(b >> 28);
	uint b_lo = (uint)b & POINT448_MASK;
	ulong temp = (ulong)b_lo * (ulong)a.L0;
	ulong temp8 = (ulong)b_lo * (ulong)a.L8;

	temp += (ulong)b_hi * (ulong)a.L15;
	temp8 += (ulong)b_hi * ((ulong)a.L15 + (ulong)a.L7);

	c.L0 = (uint)temp & POINT448_MASK;
	c.L8 = (uint)temp8 & POINT448_MASK;
	temp >>= 28;
	temp8 >>= 28;

	temp += (ulong)b_lo * (ulong)a.L1;
	temp8 += (ulong)b_lo * (ulong)a.L9;

	temp += (ulong)b_hi * (ulong)a.L0;
	temp8 += (ulong)b_hi * (ulong)a.L8;

	c.L1 = (uint)temp & POINT448_MASK;
	c.L9 = (uint)temp8 & POINT448_MASK;
	temp >>= 28;
	temp8 >>= 28;

	temp += (ulong)b_lo * (ulong)a.L2;
	temp8 += (ulong)b_lo * (ulong)a.L10;

	temp += (ulong)b_hi * (ulong)a.L1;
	temp8 += (ulong)b_hi * (ulong)a.L9;

	c.L2 = (uint)temp & POINT448_MASK;
	c.L10 = (uint)temp8 & POINT448_MASK;
	temp >>= 28;
	temp8 >>= 28;

	temp += (ulong)b_lo * (ulong)a.L3;
	temp8 += (ulong)b_lo * (ulong)a.L11;

	temp += (ulong)b_hi * (ulong)a.L2;
	temp8 += (ulong)b_hi * (ulong)a.L10;

	c.L3 = (uint)temp & POINT448_MASK;
	c.L11 = (uint)temp8 & POINT448_MASK;
	temp >>= 28;
	temp8 >>= 28;

	temp += (ulong)b_lo * (ulong)a.L4;
	temp8 += (ulong)b_lo * (ulong)a.L12;

	temp += (ulong)b_hi * (ulong)a.L3;
	temp8 += (ulong)b_hi * (ulong)a.L11;

	c.L4 = (uint)temp & POINT448_MASK;
	c.L12 = (uint)temp8 & POINT448_MASK;
	temp >>= 28;
	temp8 >>= 28;

	temp += (ulong)b_lo * (ulong)a.L5;
	temp8 += (ulong)b_lo * (ulong)a.L13;

	temp += (ulong)b_hi * (ulong)a.L4;
	temp8 += (ulong)b_hi * (ulong)a.L12;

	c.L5 = (uint)temp & POINT448_MASK;
	c.L13 = (uint)temp8 & POINT448_MASK;
	temp >>= 28;
	temp8 >>= 28;

	temp += (ulong)b_lo * (ulong)a.L6;
	temp8 += (ulong)b_lo * (ulong)a.L14;

	temp += (ulong)b_hi * (ulong)a.L5;
	temp8 += (ulong)b_hi * (ulong)a.L13;

	c.L6 = (uint)temp & POINT448_MASK;
	c.L14 = (uint)temp8 & POINT448_MASK;
	temp >>= 28;
	temp8 >>= 28;

	temp += (ulong)b_lo * (ulong)a.L7;
	temp8 += (ulong)b_lo * (ulong)a.L15;

	temp += (ulong)b_hi * (ulong)a.L6;
	temp8 += (ulong)b_hi * (ulong)a.L14;

	c.L7 = (uint)temp & POINT448_MASK;
	c.L15 = (uint)temp8 & POINT448_MASK;
	temp >>= 28;
	temp8 >>= 28;

	// temp is the carry out of limb 7, and temp8 the carry out of limb 15. As in FE448_Mul, temp8
	// counts at both limb 8 and limb 0.
	temp += temp8 + c.L8;
	c.L8 = (uint)temp & POINT448_MASK;
	c.L9 += (uint)(temp >> 28);
	temp8 += c.L0;
	c.L0 = (uint)temp8 & POINT448_MASK;
	c.L1 += (uint)(temp8 >> 28);
}

/// <summary>
/// Raises z to (p - 3)/4 = 2^446 - 2^222 - 1, with p = 2^448 - 2^224 - 1. So outV^2·z equals
/// z^((p-1)/2), which is 1 for a nonzero square and -1 for a non-square. The chain builds z^(2^k -
/// 1) for k = 3, 6, 9, 18, 19, 37, 74, 111, 222 and 223, then combines the last two.
/// </summary>
internal static void FE448_Isr(ref TSBFieldElement448 outV, TSBFieldElement448 z)
{
	TSBFieldElement448 b = new TSBFieldElement448(), c = new TSBFieldElement448(), d = new TSBFieldElement448(), t18 = new TSBFieldElement448(), t19 = new TSBFieldElement448();

	FE448_Sq(ref c, z);			// 2
	FE448_Mul(ref d, z, c);		// 3 
	FE448_Sq(ref c, d);			// 6
	FE448_Mul(ref d, z, c);		// 7
	FE448_Sq(ref t18, d);		// 14
	FE448_Sq(ref t19, t18);		// 28
	FE448_Sq(ref c, t19);		// 56               
	FE448_Mul(ref b, d, c);		// 63

	FE448_Sq(ref t18, b);		// 126 = 2*63
	FE448_Sq(ref t19, t18);		// 252 = 4*63
	FE448_Sq(ref c, t19);		// 504 = 8*63
	FE448_Mul(ref b, d, c);

	FE448_Sq(ref d, b);
	// Each pass squares twice, so the single squaring plus four passes shift b by 9 bits. The
	// multiply then yields z^(2^18 - 1).
	for (int i = 0; i <= 3; i++)
	{
		FE448_Sq(ref t19, d);
		FE448_Sq(ref d, t19);
	}
	FE448_Mul(ref c, d, b);
	FE448_Sq(ref b, c);
	FE448_Mul(ref t18, z, b);

	// Nine passes give 18 squarings of z^(2^19 - 1), so d becomes z^(2^37 - 1).
	for (int i = 0; i <= 8; i++)
	{
		FE448_Sq(ref t19, t18);
		FE448_Sq(ref t18, t19);
	}
	FE448_Mul(ref d, c, t18);

	FE448_Sq(ref b, d);
	// The squaring above plus 36 here shift z^(2^37 - 1) by 37 bits, so c becomes z^(2^74 - 1).
	for (int i = 0; i <= 17; i++)
	{
		FE448_Sq(ref t19, b);
		FE448_Sq(ref b, t19);
	}
	FE448_Mul(ref c, d, b);
	FE448_Sq(ref b, c);
	// Another 37-bit shift, multiplied by d = z^(2^37 - 1), gives c = z^(2^111 - 1).
	for (int i = 0; i <= 17; i++)
	{
		FE448_Sq(ref t19, b);
		FE448_Sq(ref b, t19);
	}
	FE448_Mul(ref c, d, b);
	FE448_Sq(ref b, c);
	// 111 squarings in total; d becomes z^(2^222 - 1).
	for (int i = 0; i <= 54; i++)
	{
		FE448_Sq(ref t19, b);
		FE448_Sq(ref b, t19);
	}
	FE448_Mul(ref d, c, b);
	FE448_Sq(ref b, d);
	// c = z^(2^223 - 1), used only for the final 223-bit shift.
	FE448_Mul(ref c, b, z);

	FE448_Sq(ref b, c);
	// 223 squarings in total. The product with d gives the exponent 2^222 - 1 + 2^446 - 2^223 =
	// 2^446 - 2^222 - 1.
	for (int i = 0; i <= 110; i++)
	{
		FE448_Sq(ref t19, b);
		FE448_Sq(ref b, t19);
	}
	FE448_Mul(ref outV, d, b);
}

/// <summary>
/// Inverts z as z^(p - 2). The chain repeats FE448_Isr's chain on w = z^2 (held in t0) and reaches
/// w^((p-3)/4) = z^((p-3)/2) in t2. Squaring that gives z^(p-3), and one more multiply by z gives
/// z^(p-2). A zero input yields zero, since every step is a product of powers of z.
/// </summary>
internal static void FE448_Invert(ref TSBFieldElement448 outV, TSBFieldElement448 z)
{
	TSBFieldElement448 t0 = new TSBFieldElement448();
	TSBFieldElement448 t1 = new TSBFieldElement448();
	TSBFieldElement448 t2 = new TSBFieldElement448();
	TSBFieldElement448 t3 = new TSBFieldElement448();
	TSBFieldElement448 t4 = new TSBFieldElement448();
	TSBFieldElement448 t5 = new TSBFieldElement448();

	FE448_Sq(ref t0, z);
	FE448_Sq(ref t5, t0);
	FE448_Mul(ref t4, t0, t5);
	FE448_Sq(ref t5, t4);
	FE448_Mul(ref t4, t0, t5);
	FE448_Sq(ref t5, t4);
	FE448_Sq(ref t1, t5);
	FE448_Sq(ref t5, t1);
	FE448_Mul(ref t3, t4, t5);

	FE448_Sq(ref t5, t3);
	FE448_Sq(ref t1, t5);
	FE448_Sq(ref t5, t1);
	FE448_Mul(ref t3, t4, t5);

	FE448_Sq(ref t5, t3);
	int i = 3;
	for (int j = 0; j <= i; j++)
	{
		FE448_Sq(ref t1, t5);
		FE448_Sq(ref t5, t1);
	}

	FE448_Mul(ref t4, t3, t5);
	FE448_Sq(ref t5, t4);
	FE448_Mul(ref t3, t0, t5);

	// t3 is w^(2^19 - 1) here. It seeds the 18-squaring loop directly, without the extra squaring
	// the other stages take.
	FE448_Copy(ref t5, t3);
	i = 8;
	for (int j = 0; j <= i; j++)
	{
		FE448_Sq(ref t1, t5);
		FE448_Sq(ref t5, t1);
	}

	FE448_Mul(ref t3, t4, t5);
	FE448_Sq(ref t5, t3);

	i = 17;
	for (int j = 0; j <= i; j++)
	{
		FE448_Sq(ref t1, t5);
		FE448_Sq(ref t5, t1);
	}

	FE448_Mul(ref t4, t3, t5);
	FE448_Sq(ref t5, t4);
	i = 17;
	for (int j = 0; j <= i; j++)
	{
		FE448_Sq(ref t1, t5);
		FE448_Sq(ref t5, t1);
	}

	FE448_Mul(ref t4, t3, t5);
	FE448_Sq(ref t5, t4);
	i = 54;
	for (int j = 0; j <= i; j++)
	{
		FE448_Sq(ref t1, t5);
		FE448_Sq(ref t5, t1);
	}

	FE448_Mul(ref t3, t4, t5);
	FE448_Sq(ref t5, t3);

	// t4 = w^(2^223 - 1), the base for the final 223-bit shift.
	FE448_Mul(ref t4, t0, t5);
	FE448_Sq(ref t5, t4);

	i = 110;
	for (int j = 0; j <= i; j++)
	{
		FE448_Sq(ref t1, t5);
		FE448_Sq(ref t5, t1);
	}

	FE448_Mul(ref t2, t3, t5);
	// t2 holds z^((p-3)/2); its square times z is z^(p-2).
	FE448_Sq(ref t0, t2);
	FE448_Mul(ref t2, t0, z);
	FE448_Copy(ref outV, t2);
}

/// <summary>
/// Returns 0 or 1: the lowest bit of byte 0 of the 56-byte encoding from FE448_ToBytes. The result
/// therefore follows the form that encoder writes.
/// </summary>
internal static int FE448_IsNegative(TSBFieldElement448 f)
{
	int outV;
	byte[] fenc = null;

	SBUtils.__Global.SetLength(ref fenc, 56);
	FE448_ToBytes(fenc, f);
	outV = (fenc[0] & 1);

	SBUtils.__Global.ReleaseArray(ref fenc);
	return outV;
}

/// <summary>
/// OutV must already hold at least n elements; it is filled in place. If any input is zero, the
/// total product and its inverse are zero, so every output becomes zero. The cost is one inversion
/// and 3(n - 1) multiplications.
/// </summary>
internal static void FE448_SimultaneousInvert(ref TSBFieldElement448[] OutV, TSBFieldElement448[] InV, int n)
{
	// This function carries out batch inversion of field elements, using the trick where you 
	// mult together all elements along with a sequence of accumulators, and then perform the inverse, followed by
	// unwinding the product list.

	TSBFieldElement448 t1 = new TSBFieldElement448();
	// With n = 0, OutV is left untouched; n = 1 needs no accumulation.
	if (n == 0)
	{
		return;
	}
	else if (n == 1)
	{
		FE448_Invert(ref OutV[0], InV[0]);
		return;
	}

	// OutV[k] collects InV[0]·…·InV[k-1], and OutV[0] then holds the product of all n. Example for
	// inputs a, b, c: OutV = [abc, a, ab], then OutV[0] becomes 1/(abc). At i = 2, OutV[2] =
	// ab/(abc) = 1/c and OutV[0] = 1/(ab). At i = 1, the pass gives 1/b and 1/a.
	FE448_Copy(ref OutV[1], InV[0]);
	int nMinus2 = n - 2;
	for (int i = 1; i <= nMinus2; i++)
	{
		FE448_Mul(ref OutV[i + 1], OutV[i], InV[i]);
	}

	FE448_Mul(ref OutV[0], OutV[n - 1], InV[n - 1]);
	FE448_Invert(ref t1, OutV[0]);
	FE448_Copy(ref OutV[0], t1);
	// At the top of each pass, OutV[0] is the inverse of InV[0]·…·InV[i].
	for (int i = n - 1; i >= 1; i--)
	{
		FE448_Mul(ref t1, OutV[i], OutV[0]);
		FE448_Copy(ref OutV[i], t1);
		FE448_Mul(ref t1, OutV[0], InV[i]);
		FE448_Copy(ref OutV[0], t1);
	}
}

/// <summary>
/// Writes to Q the encoded x-coordinate of the clamped scalar N times the point whose x is encoded
/// in P. All three buffers must be exactly 56 bytes. N is copied first, so clamping leaves the
/// caller's array unchanged.
/// </summary>
internal static void CryptoScalarMultGeneric448(byte[] N, byte[] P, byte[] Q)
{
	TSBFieldElement448 x1 = new TSBFieldElement448();
	TSBFieldElement448 x2 = new TSBFieldElement448();
	TSBFieldElement448 x3 = new TSBFieldElement448();
	TSBFieldElement448 z2 = new TSBFieldElement448();
	TSBFieldElement448 z3 = new TSBFieldElement448();
	TSBFieldElement448 t0 = new TSBFieldElement448();
	TSBFieldElement448 t1 = new TSBFieldElement448();

	byte[] n = new byte[56];

	if (N == null || N.Length != 56 || P == null || P.Length != 56 || Q == null || Q.Length != 56)
	{
		throw new SBUtils.ESecureBlackboxError(SEDIncorrectParamLength);
	}
	
	for (int i = 0; i <= 55; i++)
	{
		n[i] = N[i];
	}

	// 252 clears the two low bits, making the scalar a multiple of 4. 128 sets bit 447, so the
	// ladder always starts on a set top bit.
	n[0] &= 252;
	n[55] |= 128;

	// (x2:z2) starts as the point at infinity (1:0), and (x3:z3) as the input (x1:1); the ladder
	// keeps their difference equal to the input point.
	FE448_FromBytes(ref x1, P);
	FE448_One(ref x2);
	FE448_Zero(ref z2);
	FE448_Copy(ref x3, x1);
	FE448_One(ref z3);

	// swap holds the previous step's bit. One FE448_CondSwap call both undoes the previous
	// exchange and applies the new one, so the pair moves only when consecutive bits differ.
	uint swap = 0;
	for (int pos = 447; pos >= 0; --pos)
	{
		// Reads bit pos of the little-endian scalar: byte pos/8, bit pos mod 8. For example, pos =
		// 447 reads bit 7 of n[55], which clamping set to 1.
		uint b = (uint)n[pos / 8] >> (pos & 7);
		b &= 1;
		swap ^= (b);

		FE448_CondSwap(ref x2, ref x3, swap);
		FE448_CondSwap(ref z2, ref z3, swap);
		swap = (b);

		// Differential addition with A = x2+z2, B = x2-z2, C = x3+z3 and D = x3-z3. It forms DA
		// and CB, then sets x3 = (DA + CB)^2 and z3 = x1·(DA - CB)^2.
		FE448_Add(ref t0, x2, z2);
		FE448_Sub(ref t1, x2, z2);
		FE448_Sub(ref z2, x3, z3);
		FE448_Mul(ref x2, t0, z2);
		FE448_Add(ref z2, z3, x3);
		FE448_Mul(ref x3, t1, z2);
		FE448_Sub(ref z3, x2, x3);
		FE448_Sq(ref z2, z3);
		FE448_Mul(ref z3, x1, z2);
		FE448_Add(ref z2, x2, x3);
		FE448_Sq(ref x3, z2);
		// Doubling of (x2:z2) from A and B, saved in t0 and t1 before x2 and z2 were overwritten.
		// It computes AA, BB, x2 = AA·BB, E = AA - BB and z2 = E·(AA + 39081·E).
		FE448_Sq(ref z2, t0);
		FE448_Sq(ref t0, t1);
		FE448_Mul(ref x2, z2, t0);
		FE448_Sub(ref t1, z2, t0);
		FE448_MulW(ref t0, t1, 39081);
		FE448_Add(ref t0, t0, z2);
		FE448_Mul(ref z2, t1, t0);
	}
	
	// The loop leaves swap equal to bit 0, so one more conditional swap returns the result to
	// (x2:z2).
	FE448_CondSwap(ref x2, ref x3, swap);
	FE448_CondSwap(ref z2, ref z3, swap);

	// Computes x = x2/z2. If z2 is zero, Invert returns zero and Q encodes zero, which the check
	// below rejects.
	FE448_Invert(ref z2, z2);
	FE448_Mul(ref x1, x2, z2);
	FE448_ToBytes(Q, x1);
	// The OR of all output bytes is zero only when every byte is zero.
	byte bTest = 0;
	for (int i =0; i<=55; i++)
	{
		bTest |= Q[i];
	}
	if (bTest == 0)
	{
		// result should never be zero
		throw new SBUtils.ESecureBlackboxError(SEDAbortAllZeroResult);
	}
}

internal static void GE448_Affine_Copy(ref TSBGroupElement448_Affine b, TSBGroupElement448_Affine a)
{
	FE448_Copy(ref b.X, a.X);
	FE448_Copy(ref b.Y, a.Y);
}

/// <summary>
/// Copies all five coordinates through FE448_Copy; the twisted variant below does the same.
/// </summary>
internal static void GE448_Extensible_Copy(ref TSBGroupElement448_Extensible b, TSBGroupElement448_Extensible a)
{
	FE448_Copy(ref b.X, a.X);
	FE448_Copy(ref b.Y, a.Y);
	FE448_Copy(ref b.Z, a.Z);
	FE448_Copy(ref b.T, a.T);
	FE448_Copy(ref b.U, a.U);
}

internal static void GE448_TwistedExtensible_Copy(ref TSBGroupElement448_TwistedExtensible b, TSBGroupElement448_TwistedExtensible a)
{
	FE448_Copy(ref b.X, a.X);
	FE448_Copy(ref b.Y, a.Y);
	FE448_Copy(ref b.Z, a.Z);
	FE448_Copy(ref b.T, a.T);
	FE448_Copy(ref b.U, a.U);
}

internal static void GE448_TwistedNiels_Copy(ref TSBGroupElement448_TwistedNiels b, TSBGroupElement448_TwistedNiels a)
{
	FE448_Copy(ref b.A, a.A);
	FE448_Copy(ref b.B, a.B);
	FE448_Copy(ref b.C, a.C);
}

/// <summary>
/// Copies the nested niels part with its own helper, then the Z coordinate.
/// </summary>
internal static void GE448_TwistedProjectiveNiels_Copy(ref TSBGroupElement448_TwistedProjectiveNiels b, TSBGroupElement448_TwistedProjectiveNiels a)
{
	GE448_TwistedNiels_Copy(ref b.N, a.N);
	FE448_Copy(ref b.Z, a.Z);
}

internal static void GE448_Affine_Identity(ref TSBGroupElement448_Affine a)
{
	FE448_Zero(ref a.X);
	FE448_One(ref a.Y);
}

/// <summary>
/// The same neutral point as the affine identity, lifted with Z = 1; T and U are set to zero.
/// </summary>
internal static void GE448_Extensible_Identity(ref TSBGroupElement448_Extensible a)
{
	FE448_Zero(ref a.X);
	FE448_One(ref a.Y);
	FE448_One(ref a.Z);
	FE448_Zero(ref a.T);
	FE448_Zero(ref a.U);
}

} //class __Global

#endregion //__Global

} //namespace SBEdMath
