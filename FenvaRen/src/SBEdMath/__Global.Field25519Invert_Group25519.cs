/*
 * Arithmetic modulo 2^255-19 and twisted Edwards group formulas built on it. A field element is
 * held in ten signed limbs, with V0, V2, V4, V6 and V8 at 26 bits and the odd limbs at 25 bits.
 * Squaring and scalar multiplication form 64-bit partial sums, then carry them back into int
 * limbs. Invert and Pow22523 are fixed chains of FE25519_Sq and FE25519_Mul calls.
 * CryptoScalarMultGeneric25519 runs a Montgomery ladder over these primitives. The GE25519_*
 * routines convert between point representations. They double a point or add and subtract cached
 * or precomputed points, and return the unfinished P1P1 form for the caller to convert.
 */
namespace SBEdMath
{
    public partial class __Global
    {

        /// <summary>
        /// Writes f squared into h by schoolbook multiplication. Every limb of f is read before any
        /// limb of h is written, so calls such as FE25519_Sq(ref t1, t1) are valid.
        /// </summary>
        internal static void FE25519_Sq(ref TSBFieldElement25519 h, TSBFieldElement25519 f)
        {
            TSBFieldElement25519_Ex h0;
            TSBFieldElement25519_Ex b;

            // Cross products are doubled. A product of two odd limbs gets another factor of 2
            // because both limbs sit at half-bit offsets. Terms past limb 9 wrap around times 19
            // because 2^255 is 19 modulo p. Example: f1*f9 is cross (2), odd×odd (2) and wraps
            // (19), giving 76. f6*f6 is a plain square that wraps, giving 19.
            h0.V0 = (long)(f.V0) * (long)(f.V0) + (long)(f.V1) * (long)(f.V9) * 76 + (long)(f.V2) * (long)(f.V8) * 38 +
                (long)(f.V3) * (long)(f.V7) * 76 + (long)(f.V4) * (long)(f.V6) * 38 + (long)(f.V5) * (long)(f.V5) * 38;
            h0.V1 = (long)(f.V0) * (long)(f.V1) * 2 + (long)(f.V2) * (long)(f.V9) * 38 + (long)(f.V3) * (long)(f.V8) * 38 +
                (long)(f.V4) * (long)(f.V7) * 38 + (long)(f.V5) * (long)(f.V6) * 38;
            h0.V2 = (long)(f.V0) * (long)(f.V2) * 2 + (long)(f.V1) * (long)(f.V1) * 2 + (long)(f.V3) * (long)(f.V9) * 76 +
                (long)(f.V4) * (long)(f.V8) * 38 + (long)(f.V5) * (long)(f.V7) * 76 + (long)(f.V6) * (long)(f.V6) * 19;
            h0.V3 = (long)(f.V0) * (long)(f.V3) * 2 + (long)(f.V1) * (long)(f.V2) * 2 + (long)(f.V4) * (long)(f.V9) * 38 +
                (long)(f.V5) * (long)(f.V8) * 38 + (long)(f.V6) * (long)(f.V7) * 38;
            h0.V4 = (long)(f.V0) * (long)(f.V4) * 2 + (long)(f.V1) * (long)(f.V3) * 4 + (long)(f.V2) * (long)(f.V2) +
                (long)(f.V5) * (long)(f.V9) * 76 + (long)(f.V6) * (long)(f.V8) * 38 + (long)(f.V7) * (long)(f.V7) * 38;
            h0.V5 = (long)(f.V0) * (long)(f.V5) * 2 + (long)(f.V1) * (long)(f.V4) * 2 + (long)(f.V2) * (long)(f.V3) * 2 +
                (long)(f.V6) * (long)(f.V9) * 38 + (long)(f.V7) * (long)(f.V8) * 38;
            h0.V6 = (long)(f.V0) * (long)(f.V6) * 2 + (long)(f.V1) * (long)(f.V5) * 4 + (long)(f.V2) * (long)(f.V4) * 2 +
                (long)(f.V3) * (long)(f.V3) * 2 + (long)(f.V7) * (long)(f.V9) * 76 + (long)(f.V8) * (long)(f.V8) * 19;
            h0.V7 = (long)(f.V0) * (long)(f.V7) * 2 + (long)(f.V1) * (long)(f.V6) * 2 + (long)(f.V2) * (long)(f.V5) * 2 +
                (long)(f.V3) * (long)(f.V4) * 2 + (long)(f.V8) * (long)(f.V9) * 38;
            h0.V8 = (long)(f.V0) * (long)(f.V8) * 2 + (long)(f.V1) * (long)(f.V7) * 4 + (long)(f.V2) * (long)(f.V6) * 2 +
                (long)(f.V3) * (long)(f.V5) * 4 + (long)(f.V4) * (long)(f.V4) + (long)(f.V9) * (long)(f.V9) * 38;
            h0.V9 = (long)(f.V0) * (long)(f.V9) * 2 + (long)(f.V1) * (long)(f.V8) * 2 + (long)(f.V2) * (long)(f.V7) * 2 +
                (long)(f.V3) * (long)(f.V6) * 2 + (long)(f.V4) * (long)(f.V5) * 2;

            // Each carry adds half the limb radix before shifting, so the carry is rounded. It
            // then subtracts the masked high part of b, which is the amount moved into the next
            // limb, leaving the limb near zero. Two chains run interleaved, 0→1→2→3→4 and
            // 4→5→6→7→8→9→0→1. V4 is carried a second time after receiving the carry from V3.
            b.V0 = h0.V0 + (1 << 25); h0.V1 += (b.V0 >> 26); h0.V0 -= (b.V0 & Top38Bits);
            b.V4 = h0.V4 + (1 << 25); h0.V5 += (b.V4 >> 26); h0.V4 -= (b.V4 & Top38Bits);
            b.V1 = h0.V1 + (1 << 24); h0.V2 += (b.V1 >> 25); h0.V1 -= (b.V1 & Top39Bits);
            b.V5 = h0.V5 + (1 << 24); h0.V6 += (b.V5 >> 25); h0.V5 -= (b.V5 & Top39Bits);
            b.V2 = h0.V2 + (1 << 25); h0.V3 += (b.V2 >> 26); h0.V2 -= (b.V2 & Top38Bits);
            b.V6 = h0.V6 + (1 << 25); h0.V7 += (b.V6 >> 26); h0.V6 -= (b.V6 & Top38Bits);
            b.V3 = h0.V3 + (1 << 24); h0.V4 += (b.V3 >> 25); h0.V3 -= (b.V3 & Top39Bits);
            b.V7 = h0.V7 + (1 << 24); h0.V8 += (b.V7 >> 25); h0.V7 -= (b.V7 & Top39Bits);
            b.V4 = h0.V4 + (1 << 25); h0.V5 += (b.V4 >> 26); h0.V4 -= (b.V4 & Top38Bits);
            b.V8 = h0.V8 + (1 << 25); h0.V9 += (b.V8 >> 26); h0.V8 -= (b.V8 & Top38Bits);
            // The carry out of V9 has weight 2^255, so it re-enters V0 multiplied by 19.
            b.V9 = h0.V9 + (1 << 24); h0.V0 += (b.V9 >> 25) * 19; h0.V9 -= (b.V9 & Top39Bits);
            // V0 may have grown from the folded carry, so it is carried once more into V1.
            b.V0 = h0.V0 + (1 << 25); h0.V1 += (b.V0 >> 26); h0.V0 -= (b.V0 & Top38Bits);

            // After the carry chain every limb fits in an int, so the narrowing keeps the value.
            h.V0 = (int)h0.V0; h.V1 = (int)h0.V1; h.V2 = (int)h0.V2; h.V3 = (int)h0.V3; h.V4 = (int)h0.V4;
            h.V5 = (int)h0.V5; h.V6 = (int)h0.V6; h.V7 = (int)h0.V7; h.V8 = (int)h0.V8; h.V9 = (int)h0.V9;
        }

        /// <summary>
        /// Same as FE25519_Sq, except every 64-bit partial sum is doubled before carrying, so h
        /// becomes 2*f^2. GE25519_P2_Double uses this for its 2*Z^2 term.
        /// </summary>
        internal static void FE25519_Sq2(ref TSBFieldElement25519 h, TSBFieldElement25519 f)
        {
            TSBFieldElement25519_Ex h0;
            TSBFieldElement25519_Ex b;

            h0.V0 = (long)(f.V0) * (long)(f.V0) + (long)(f.V1) * (long)(f.V9) * 76 + (long)(f.V2) * (long)(f.V8) * 38 +
                (long)(f.V3) * (long)(f.V7) * 76 + (long)(f.V4) * (long)(f.V6) * 38 + (long)(f.V5) * (long)(f.V5) * 38;
            h0.V1 = (long)(f.V0) * (long)(f.V1) * 2 + (long)(f.V2) * (long)(f.V9) * 38 + (long)(f.V3) * (long)(f.V8) * 38 +
                (long)(f.V4) * (long)(f.V7) * 38 + (long)(f.V5) * (long)(f.V6) * 38;
            h0.V2 = (long)(f.V0) * (long)(f.V2) * 2 + (long)(f.V1) * (long)(f.V1) * 2 + (long)(f.V3) * (long)(f.V9) * 76 +
                (long)(f.V4) * (long)(f.V8) * 38 + (long)(f.V5) * (long)(f.V7) * 76 + (long)(f.V6) * (long)(f.V6) * 19;
            h0.V3 = (long)(f.V0) * (long)(f.V3) * 2 + (long)(f.V1) * (long)(f.V2) * 2 + (long)(f.V4) * (long)(f.V9) * 38 +
                (long)(f.V5) * (long)(f.V8) * 38 + (long)(f.V6) * (long)(f.V7) * 38;
            h0.V4 = (long)(f.V0) * (long)(f.V4) * 2 + (long)(f.V1) * (long)(f.V3) * 4 + (long)(f.V2) * (long)(f.V2) +
                (long)(f.V5) * (long)(f.V9) * 76 + (long)(f.V6) * (long)(f.V8) * 38 + (long)(f.V7) * (long)(f.V7) * 38;
            h0.V5 = (long)(f.V0) * (long)(f.V5) * 2 + (long)(f.V1) * (long)(f.V4) * 2 + (long)(f.V2) * (long)(f.V3) * 2 +
                (long)(f.V6) * (long)(f.V9) * 38 + (long)(f.V7) * (long)(f.V8) * 38;
            h0.V6 = (long)(f.V0) * (long)(f.V6) * 2 + (long)(f.V1) * (long)(f.V5) * 4 + (long)(f.V2) * (long)(f.V4) * 2 +
                (long)(f.V3) * (long)(f.V3) * 2 + (long)(f.V7) * (long)(f.V9) * 76 + (long)(f.V8) * (long)(f.V8) * 19;
            h0.V7 = (long)(f.V0) * (long)(f.V7) * 2 + (long)(f.V1) * (long)(f.V6) * 2 + (long)(f.V2) * (long)(f.V5) * 2 +
                (long)(f.V3) * (long)(f.V4) * 2 + (long)(f.V8) * (long)(f.V9) * 38;
            h0.V8 = (long)(f.V0) * (long)(f.V8) * 2 + (long)(f.V1) * (long)(f.V7) * 4 + (long)(f.V2) * (long)(f.V6) * 2 +
                (long)(f.V3) * (long)(f.V5) * 4 + (long)(f.V4) * (long)(f.V4) + (long)(f.V9) * (long)(f.V9) * 38;
            h0.V9 = (long)(f.V0) * (long)(f.V9) * 2 + (long)(f.V1) * (long)(f.V8) * 2 + (long)(f.V2) * (long)(f.V7) * 2 +
                (long)(f.V3) * (long)(f.V6) * 2 + (long)(f.V4) * (long)(f.V5) * 2;
            // The doubling happens on the unreduced 64-bit sums, so one carry pass handles both
            // the square and the factor of 2.
            h0.V0 += h0.V0;
            h0.V1 += h0.V1;
            h0.V2 += h0.V2;
            h0.V3 += h0.V3;
            h0.V4 += h0.V4;
            h0.V5 += h0.V5;
            h0.V6 += h0.V6;
            h0.V7 += h0.V7;
            h0.V8 += h0.V8;
            h0.V9 += h0.V9;

            b.V0 = h0.V0 + (1 << 25); h0.V1 += (b.V0 >> 26); h0.V0 -= (b.V0 & Top38Bits);
            b.V4 = h0.V4 + (1 << 25); h0.V5 += (b.V4 >> 26); h0.V4 -= (b.V4 & Top38Bits);
            b.V1 = h0.V1 + (1 << 24); h0.V2 += (b.V1 >> 25); h0.V1 -= (b.V1 & Top39Bits);
            b.V5 = h0.V5 + (1 << 24); h0.V6 += (b.V5 >> 25); h0.V5 -= (b.V5 & Top39Bits);
            b.V2 = h0.V2 + (1 << 25); h0.V3 += (b.V2 >> 26); h0.V2 -= (b.V2 & Top38Bits);
            b.V6 = h0.V6 + (1 << 25); h0.V7 += (b.V6 >> 26); h0.V6 -= (b.V6 & Top38Bits);
            b.V3 = h0.V3 + (1 << 24); h0.V4 += (b.V3 >> 25); h0.V3 -= (b.V3 & Top39Bits);
            b.V7 = h0.V7 + (1 << 24); h0.V8 += (b.V7 >> 25); h0.V7 -= (b.V7 & Top39Bits);
            b.V4 = h0.V4 + (1 << 25); h0.V5 += (b.V4 >> 26); h0.V4 -= (b.V4 & Top38Bits);
            b.V8 = h0.V8 + (1 << 25); h0.V9 += (b.V8 >> 26); h0.V8 -= (b.V8 & Top38Bits);
            b.V9 = h0.V9 + (1 << 24); h0.V0 += (b.V9 >> 25) * 19; h0.V9 -= (b.V9 & Top39Bits);
            b.V0 = h0.V0 + (1 << 25); h0.V1 += (b.V0 >> 26); h0.V0 -= (b.V0 & Top38Bits);

            h.V0 = (int)h0.V0; h.V1 = (int)h0.V1; h.V2 = (int)h0.V2; h.V3 = (int)h0.V3;
            h.V4 = (int)h0.V4; h.V5 = (int)h0.V5; h.V6 = (int)h0.V6; h.V7 = (int)h0.V7;
            h.V8 = (int)h0.V8; h.V9 = (int)h0.V9;
        }

        /// <summary>
        /// Multiplies each limb by 121666 in 64-bit arithmetic and carries once. The constant is
        /// below 2^17, so products stay well within a long, and a single pass over the limbs
        /// restores their widths.
        /// </summary>
        internal static void FE25519_Mul121666(ref TSBFieldElement25519 h, TSBFieldElement25519 f)
        {
            TSBFieldElement25519_Ex h0;
            TSBFieldElement25519_Ex b;

            h0.V0 = f.V0 * 121666L; h0.V1 = f.V1 * 121666L; h0.V2 = f.V2 * 121666L; h0.V3 = f.V3 * 121666L; h0.V4 = f.V4 * 121666L;
            h0.V5 = f.V5 * 121666L; h0.V6 = f.V6 * 121666L; h0.V7 = f.V7 * 121666L; h0.V8 = f.V8 * 121666L; h0.V9 = f.V9 * 121666L;

            // The carry starts at V9, so its wrap into V0 times 19 lands before V0 itself is
            // carried. Odd limbs are carried first, then even limbs.
            b.V9 = h0.V9 + (1 << 24); h0.V0 += (b.V9 >> 25) * 19; h0.V9 -= (b.V9 & Top39Bits);
            b.V1 = h0.V1 + (1 << 24); h0.V2 += (b.V1 >> 25); h0.V1 -= (b.V1 & Top39Bits);
            b.V3 = h0.V3 + (1 << 24); h0.V4 += (b.V3 >> 25); h0.V3 -= (b.V3 & Top39Bits);
            b.V5 = h0.V5 + (1 << 24); h0.V6 += (b.V5 >> 25); h0.V5 -= (b.V5 & Top39Bits);
            b.V7 = h0.V7 + (1 << 24); h0.V8 += (b.V7 >> 25); h0.V7 -= (b.V7 & Top39Bits);
            b.V0 = h0.V0 + (1 << 25); h0.V1 += (b.V0 >> 26); h0.V0 -= (b.V0 & Top38Bits);
            b.V2 = h0.V2 + (1 << 25); h0.V3 += (b.V2 >> 26); h0.V2 -= (b.V2 & Top38Bits);
            b.V4 = h0.V4 + (1 << 25); h0.V5 += (b.V4 >> 26); h0.V4 -= (b.V4 & Top38Bits);
            b.V6 = h0.V6 + (1 << 25); h0.V7 += (b.V6 >> 26); h0.V6 -= (b.V6 & Top38Bits);
            b.V8 = h0.V8 + (1 << 25); h0.V9 += (b.V8 >> 26); h0.V8 -= (b.V8 & Top38Bits);

            h.V0 = (int)h0.V0; h.V1 = (int)h0.V1; h.V2 = (int)h0.V2; h.V3 = (int)h0.V3;
            h.V4 = (int)h0.V4; h.V5 = (int)h0.V5; h.V6 = (int)h0.V6; h.V7 = (int)h0.V7;
            h.V8 = (int)h0.V8; h.V9 = (int)h0.V9;
        }

        /// <summary>
        /// Computes z^(p-2), the inverse of z modulo p by Fermat's little theorem; z = 0 yields 0.
        /// Trace of exponents: t0 = z^2, t1 = z^8, t1 = z^9, t0 = z^11, t2 = z^22, t1 = z^31 =
        /// z^(2^5-1). Each block below squares a run k times and multiplies by a shorter run,
        /// growing 2^5-1 to 2^10-1, 2^20-1, 2^40-1, 2^50-1, 2^100-1, 2^200-1 and 2^250-1.
        /// </summary>
        internal static void FE25519_Invert(ref TSBFieldElement25519 outV, TSBFieldElement25519 z)
        {
            TSBFieldElement25519 t0 = new TSBFieldElement25519();
            TSBFieldElement25519 t1 = new TSBFieldElement25519();
            TSBFieldElement25519 t2 = new TSBFieldElement25519();
            TSBFieldElement25519 t3 = new TSBFieldElement25519();

            FE25519_Sq(ref t0, z);
            FE25519_Sq(ref t1, t0);
            FE25519_Sq(ref t1, t1);
            FE25519_Mul(ref t1, z, t1);
            FE25519_Mul(ref t0, t0, t1);
            FE25519_Sq(ref t2, t0);
            FE25519_Mul(ref t1, t1, t2);
            FE25519_Sq(ref t2, t1);
            // The single square above plus these four loop iterations give five squarings,
            // shifting the exponent left by 5 bits. Later loops follow the same count: 1 + (upper
            // bound + 1).
            for (int i = 0; i <= 3; i++)
                FE25519_Sq(ref t2, t2);
            FE25519_Mul(ref t1, t2, t1);
            FE25519_Sq(ref t2, t1);
            for (int i = 0; i <= 8; i++)
                FE25519_Sq(ref t2, t2);
            FE25519_Mul(ref t2, t2, t1);
            FE25519_Sq(ref t3, t2);
            for (int i = 0; i <= 18; i++)
                FE25519_Sq(ref t3, t3);
            FE25519_Mul(ref t2, t3, t2);
            for (int i = 0; i <= 9; i++)
                FE25519_Sq(ref t2, t2);
            FE25519_Mul(ref t1, t2, t1);
            FE25519_Sq(ref t2, t1);
            for (int i = 0; i <= 48; i++)
                FE25519_Sq(ref t2, t2);
            FE25519_Mul(ref t2, t2, t1);
            FE25519_Sq(ref t3, t2);
            for (int i = 0; i <= 98; i++)
                FE25519_Sq(ref t3, t3);
            FE25519_Mul(ref t2, t3, t2);
            for (int i = 0; i <= 49; i++)
                FE25519_Sq(ref t2, t2);
            FE25519_Mul(ref t1, t2, t1);
            // Five squarings turn z^(2^250-1) into z^(2^255-32). Multiplying by t0 = z^11 gives
            // z^(2^255-21), which is p-2.
            for (int i = 0; i <= 4; i++)
                FE25519_Sq(ref t1, t1);
            FE25519_Mul(ref outV, t1, t0);
        }

        /// <summary>
        /// Raises z to 2^252-3 with the same ladder of runs as FE25519_Invert. Here t0 first
        /// reaches z^31 by squaring z^11 and multiplying by z^9. It then climbs to z^(2^250-1)
        /// before the final three steps.
        /// </summary>
        internal static void FE25519_Pow22523(ref TSBFieldElement25519 h, TSBFieldElement25519 z)
        {
            TSBFieldElement25519 t0 = new TSBFieldElement25519();
            TSBFieldElement25519 t1 = new TSBFieldElement25519();
            TSBFieldElement25519 t2 = new TSBFieldElement25519();

            FE25519_Sq(ref t0, z);
            FE25519_Sq(ref t1, t0);
            FE25519_Sq(ref t1, t1);
            FE25519_Mul(ref t1, z, t1);
            FE25519_Mul(ref t0, t0, t1);
            FE25519_Sq(ref t0, t0);
            FE25519_Mul(ref t0, t1, t0);
            FE25519_Sq(ref t1, t0);
            for (int i = 0; i <= 3; i++)
                FE25519_Sq(ref t1, t1);
            FE25519_Mul(ref t0, t1, t0);
            FE25519_Sq(ref t1, t0);
            for (int i = 0; i <= 8; i++)
                FE25519_Sq(ref t1, t1);
            FE25519_Mul(ref t1, t1, t0);
            FE25519_Sq(ref t2, t1);
            for (int i = 0; i <= 18; i++)
                FE25519_Sq(ref t2, t2);
            FE25519_Mul(ref t1, t2, t1);
            for (int i = 0; i <= 9; i++)
                FE25519_Sq(ref t1, t1);
            FE25519_Mul(ref t0, t1, t0);
            FE25519_Sq(ref t1, t0);
            for (int i = 0; i <= 48; i++)
                FE25519_Sq(ref t1, t1);
            FE25519_Mul(ref t1, t1, t0);
            FE25519_Sq(ref t2, t1);
            for (int i = 0; i <= 98; i++)
                FE25519_Sq(ref t2, t2);
            FE25519_Mul(ref t1, t2, t1);
            for (int i = 0; i <= 49; i++)
                FE25519_Sq(ref t1, t1);
            FE25519_Mul(ref t0, t1, t0);
            // Two squarings give z^(2^252-4), and the final multiply by z gives z^(2^252-3).
            FE25519_Sq(ref t0, t0);
            FE25519_Sq(ref t0, t0);
            FE25519_Mul(ref h, t0, z);
        }

        /// <summary>
        /// Computes the Curve25519 u-coordinate of the scalar N times the point P and writes its 32
        /// little-endian bytes into Q. Each of N, P and Q must be exactly 32 bytes long. A null or
        /// wrong-length array raises EElBasicCryptoError before any work is done, and N itself is
        /// not modified.
        /// </summary>
        internal static void CryptoScalarMultGeneric25519(byte[] N, byte[] P, byte[] Q)
        {
            TSBFieldElement25519 x1 = new TSBFieldElement25519(), x2 = new TSBFieldElement25519(), z2 = new TSBFieldElement25519(),
                x3 = new TSBFieldElement25519(), z3 = new TSBFieldElement25519(), t0 = new TSBFieldElement25519(), t1 = new TSBFieldElement25519();
            byte[] EScalar = new byte[32];

            int i;
            int bit;
            int swap;

            if ((N == null ? 0 : N.Length) != 32 || (P == null ? 0 : P.Length) != 32 || (Q == null ? 0 : Q.Length) != 32)
                throw new SBUtils.EElBasicCryptoError(SEDIncorrectParamLength);
            for (i = 0; i <= 31; i++) EScalar[i] = N[i];
            // Clamping on the copy clears the low three bits and the top bit, then sets bit 254.
            // Scalar bit 254 is therefore always 1, which fixes the ladder's loop length.
            EScalar[0] &= 248; EScalar[31] &= 127; EScalar[31] |= 64;

            // Ladder state starts as (x2:z2) = (1:0), the point at infinity, and (x3:z3) = (P:1).
            // These two differ by P throughout the loop.
            FE25519_FromBytes(ref x1, P); FE25519_One(ref x2); FE25519_Zero(ref z2); FE25519_Copy(ref x3, x1); FE25519_One(ref z3);
            swap = 0;

            for (i = 254; i >= 0; --i)
            {
                unchecked
                {
                    // Selects bit i of the little-endian scalar. Example: i = 254 reads byte 31
                    // shifted right by 6.
                    bit = (int)((uint)(EScalar[i / 8] >> (i & 7)));
                }
                // swap holds the previous bit, so the XOR swaps the pair only when the current bit
                // differs from the last. The ladder therefore does no branching on secret bits,
                // only conditional swaps.
                bit &= 1; swap ^= bit;
                FE25519_CondSwap(ref x2, ref x3, swap); FE25519_CondSwap(ref z2, ref z3, swap); swap = bit;
                // One combined differential add and double. x2/z2 becomes 2*(x2:z2). x3/z3 becomes
                // the sum of both points, using x1 as the known difference. The statements reuse
                // t0, t1 and the outputs as scratch, so their order cannot be rearranged.
                FE25519_Sub(ref t0, x3, z3); FE25519_Sub(ref t1, x2, z2); FE25519_Add(ref x2, x2, z2); FE25519_Add(ref z2, x3, z3); FE25519_Mul(ref z3, t0, x2);
                FE25519_Mul(ref z2, z2, t1); FE25519_Sq(ref t0, t1); FE25519_Sq(ref t1, x2); FE25519_Add(ref x3, z3, z2); FE25519_Sub(ref z2, z3, z2);
                FE25519_Mul(ref x2, t1, t0); FE25519_Sub(ref t1, t1, t0); FE25519_Sq(ref z2, z2); FE25519_Mul121666(ref z3, t1); FE25519_Sq(ref x3, x3);
                // Since t1 = x2^2 - t0 here, t0 + 121666*t1 equals x2^2 + 121665*t1 in terms of
                // the pre-multiply square, the standard ladder form for z2.
                FE25519_Add(ref t0, t0, z3); FE25519_Mul(ref z3, x1, z2); FE25519_Mul(ref z2, t1, t0);
            }

            // Undoes any swap still pending after bit 0 so that (x2:z2) holds N*P.
            FE25519_CondSwap(ref x2, ref x3, swap); FE25519_CondSwap(ref z2, ref z3, swap);

            // Projective to affine: multiplies x2 by the inverse of z2. If z2 is zero the inverse
            // is zero, and Q becomes all zeros.
            FE25519_Invert(ref z2, z2); FE25519_Mul(ref x2, x2, z2); FE25519_ToBytes(Q, x2);

            // ORs all output bytes together and throws if the result is entirely zero.
            byte result = 0;
            for (i = 0; i <= 31; i++) result |= Q[i];
            int value = 0;
            if ((result) == value) throw new SBUtils.EElBasicCryptoError(SEDAbortAllZeroResult);
        }

        /// <summary>
        /// Sets h to the neutral point (0, 1) in projective form with Z = 1.
        /// </summary>
        internal static void GE25519_P2_Zero(ref TSBGroupElement25519_P2 h)
        {
            FE25519_Zero(ref h.X);
            FE25519_One(ref h.Y);
            FE25519_One(ref h.Z);
        }

        /// <summary>
        /// Same neutral point in extended form; T = X*Y/Z is also zero.
        /// </summary>
        internal static void GE25519_P3_Zero(ref TSBGroupElement25519_P3 h)
        {
            FE25519_Zero(ref h.X);
            FE25519_One(ref h.Y);
            FE25519_One(ref h.Z);
            FE25519_Zero(ref h.T);
        }

        /// <summary>
        /// Precomputed identity: y+x = 1, y-x = 1 and the xy product term is 0, matching the point
        /// (0, 1).
        /// </summary>
        internal static void GE25519_Precomp_Zero(ref TSBGroupElement25519_Precomp h)
        {
            FE25519_One(ref h.YplusX);
            FE25519_One(ref h.YminusX);
            FE25519_Zero(ref h.xy2d);
        }

        /// <summary>
        /// Drops T. A P3 value can then be fed to GE25519_P2_Double, which does not use T.
        /// </summary>
        internal static void GE25519_P3_to_P2(ref TSBGroupElement25519_P2 r, TSBGroupElement25519_P3 p)
        {
            FE25519_Copy(ref r.X, p.X);
            FE25519_Copy(ref r.Y, p.Y);
            FE25519_Copy(ref r.Z, p.Z);
        }

        /// <summary>
        /// Builds the cached form used by GE25519_Add and GE25519_Sub. It keeps Y+X, Y-X and Z, and
        /// stores T already multiplied by the constant FE25519_D2, so each addition saves that
        /// multiply.
        /// </summary>
        internal static void GE25519_P3_to_Cached(ref TSBGroupElement25519_Cached r, TSBGroupElement25519_P3 p)
        {
            FE25519_Add(ref r.YplusX, p.Y, p.X);
            FE25519_Sub(ref r.YminusX, p.Y, p.X);
            FE25519_Copy(ref r.Z, p.Z);
            FE25519_Mul(ref r.T2d, p.T, FE25519_D2);
        }

        /// <summary>
        /// A P1P1 value stands for the point (X/Z, Y/T). Cross-multiplying gives projective X:Y:Z
        /// without a division.
        /// </summary>
        internal static void GE25519_P1P1_to_P2(ref TSBGroupElement25519_P2 r, TSBGroupElement25519_P1P1 p)
        {
            FE25519_Mul(ref r.X, p.X, p.T);
            FE25519_Mul(ref r.Y, p.Y, p.Z);
            FE25519_Mul(ref r.Z, p.Z, p.T);
        }

        /// <summary>
        /// Same conversion as GE25519_P1P1_to_P2, plus T = X*Y, which restores the extended
        /// coordinate needed for further additions.
        /// </summary>
        internal static void GE25519_P1P1_to_P3(ref TSBGroupElement25519_P3 r, TSBGroupElement25519_P1P1 p)
        {
            FE25519_Mul(ref r.X, p.X, p.T);
            FE25519_Mul(ref r.Y, p.Y, p.Z);
            FE25519_Mul(ref r.Z, p.Z, p.T);
            FE25519_Mul(ref r.T, p.X, p.Y);
        }

        /// <summary>
        /// Doubles p into P1P1 form using A = X^2, B = Y^2 and C = 2*Z^2. Output is X = (X+Y)^2 -
        /// (A+B), Y = B+A, Z = B-A and T = C - (B-A). r.Y briefly holds X+Y as scratch before
        /// taking its final value.
        /// </summary>
        internal static void GE25519_P2_Double(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P2 p)
        {
            TSBFieldElement25519 t0 = new TSBFieldElement25519();

            FE25519_Sq(ref r.X, p.X);
            FE25519_Sq(ref r.Z, p.Y);
            FE25519_Sq2(ref r.T, p.Z);
            FE25519_Add(ref r.Y, p.X, p.Y);
            FE25519_Sq(ref t0, r.Y);
            FE25519_Add(ref r.Y, r.Z, r.X);
            FE25519_Sub(ref r.Z, r.Z, r.X);
            FE25519_Sub(ref r.X, t0, r.Y);
            FE25519_Sub(ref r.T, r.T, r.Z);
        }

        /// <summary>
        /// Doubling needs no T, so P3 is narrowed to P2 first.
        /// </summary>
        internal static void GE25519_P3_Double(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p)
        {
            TSBGroupElement25519_P2 q = new TSBGroupElement25519_P2();
            GE25519_P3_to_P2(ref q, p);
            GE25519_P2_Double(ref r, q);
        }

        /// <summary>
        /// Adds a cached point q to p, producing P1P1. The terms are A = (Y1+X1)(Y2+X2), B =
        /// (Y1-X1)(Y2-X2), C = T1*q.T2d and D = 2*Z1*Z2. The results are X = A-B, Y = A+B, Z = D+C
        /// and T = D-C. r.X is used as scratch for Z1*Z2 before its final value.
        /// </summary>
        internal static void GE25519_Add(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Cached q)
        {
            TSBFieldElement25519 t0 = new TSBFieldElement25519();

            FE25519_Add(ref r.X, p.Y, p.X);
            FE25519_Sub(ref r.Y, p.Y, p.X);
            FE25519_Mul(ref r.Z, r.X, q.YplusX);
            FE25519_Mul(ref r.Y, r.Y, q.YminusX);
            FE25519_Mul(ref r.T, q.T2d, p.T);
            FE25519_Mul(ref r.X, p.Z, q.Z);
            FE25519_Add(ref t0, r.X, r.X);
            FE25519_Sub(ref r.X, r.Z, r.Y);
            FE25519_Add(ref r.Y, r.Z, r.Y);
            FE25519_Add(ref r.Z, t0, r.T);
            FE25519_Sub(ref r.T, t0, r.T);
        }

        /// <summary>
        /// Like GE25519_Add for a precomputed point whose Z is taken as 1, so D is simply 2*p.Z.
        /// q.xy2d plays the part of the cached T2d.
        /// </summary>
        internal static void GE25519_MAdd(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Precomp q)
        {
            TSBFieldElement25519 t0 = new TSBFieldElement25519();

            FE25519_Add(ref r.X, p.Y, p.X);
            FE25519_Sub(ref r.Y, p.Y, p.X);
            FE25519_Mul(ref r.Z, r.X, q.YplusX);
            FE25519_Mul(ref r.Y, r.Y, q.YminusX);
            FE25519_Mul(ref r.T, q.xy2d, p.T);
            FE25519_Add(ref t0, p.Z, p.Z);
            FE25519_Sub(ref r.X, r.Z, r.Y);
            FE25519_Add(ref r.Y, r.Z, r.Y);
            FE25519_Add(ref r.Z, t0, r.T);
            FE25519_Sub(ref r.T, t0, r.T);
        }

        /// <summary>
        /// Subtracts q by adding its negation. Negating swaps the roles of Y+X and Y-X and flips
        /// the sign of the T term. That is why the multipliers and the final Z/T add and sub are
        /// exchanged compared with GE25519_Add.
        /// </summary>
        internal static void GE25519_Sub(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Cached q)
        {
            TSBFieldElement25519 t0 = new TSBFieldElement25519();

            FE25519_Add(ref r.X, p.Y, p.X);
            FE25519_Sub(ref r.Y, p.Y, p.X);
            FE25519_Mul(ref r.Z, r.X, q.YminusX);
            FE25519_Mul(ref r.Y, r.Y, q.YplusX);
            FE25519_Mul(ref r.T, q.T2d, p.T);
            FE25519_Mul(ref r.X, p.Z, q.Z);
            FE25519_Add(ref t0, r.X, r.X);
            FE25519_Sub(ref r.X, r.Z, r.Y);
            FE25519_Add(ref r.Y, r.Z, r.Y);
            FE25519_Sub(ref r.Z, t0, r.T);
            FE25519_Add(ref r.T, t0, r.T);
        }

        /// <summary>
        /// Precomputed-point form of GE25519_Sub: Z taken as 1, and Y+X/Y-X exchanged and the C
        /// term negated to subtract q.
        /// </summary>
        internal static void GE25519_MSub(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Precomp q)
        {
            TSBFieldElement25519 t0 = new TSBFieldElement25519();

            FE25519_Add(ref r.X, p.Y, p.X);
            FE25519_Sub(ref r.Y, p.Y, p.X);
            FE25519_Mul(ref r.Z, r.X, q.YminusX);
            FE25519_Mul(ref r.Y, r.Y, q.YplusX);
            FE25519_Mul(ref r.T, q.xy2d, p.T);
            FE25519_Add(ref t0, p.Z, p.Z);
            FE25519_Sub(ref r.X, r.Z, r.Y);
            FE25519_Add(ref r.Y, r.Z, r.Y);
            FE25519_Sub(ref r.Z, t0, r.T);
            FE25519_Add(ref r.T, t0, r.T);
        }
    }
}
