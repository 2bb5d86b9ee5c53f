/*
 * Implements group operations on a 448-bit Edwards curve and its twisted form, along with the
 * multiword scalar helpers that drive scalar multiplication. Points move between affine,
 * extensible (X, Y, Z, T, U), Niels (A, B, C) and projective Niels representations, and every
 * formula is a fixed sequence of FE448 field calls. The twist and untwist routines double as they
 * convert, and serialization, deserialization and Elligator each funnel one batched product
 * through a single FE448_Isr call. The validators, the equality test and the table lookup combine
 * IsZero flags or masks rather than branching on field values. The scalar code recodes bits into
 * wNAF control entries or comb windows, fills the matching table of odd multiples, and shares the
 * curve order, which is set up once under a global lock.
 */
using System;
using SBUtils;

namespace SBEdMath {
    public partial class __Global {

        /// <summary>
        /// Extensible points keep X·Y = Z·T·U, which GE448_ValidateExtensible and
        /// GE448_ValidateTwistedExtensible test as their second condition. The identity (0, 1, 1,
        /// 0, 0) satisfies it because both sides are zero.
        /// </summary>
        internal static void GE448_TwistedExtensible_Identity(ref TSBGroupElement448_TwistedExtensible a) {
            FE448_Zero(ref a.X);
            FE448_One(ref a.Y);
            FE448_One(ref a.Z);
            FE448_Zero(ref a.T);
            FE448_Zero(ref a.U);
        }
        
        /// <summary>
        /// Sets every field to zero, which is not the identity in Niels form. The lookup routines
        /// start from this value, so an index that matches no entry returns it.
        /// </summary>
        internal static void GE448_TwistedNiels_Zero(ref TSBGroupElement448_TwistedNiels n) {
            FE448_Zero(ref n.A);
            FE448_Zero(ref n.B);
            FE448_Zero(ref n.C);
        }
        
        internal static void GE448_TwistedProjectiveNiels_Zero(ref TSBGroupElement448_TwistedProjectiveNiels p) {
            GE448_TwistedNiels_Zero(ref p.N);
            FE448_Zero(ref p.Z);
        }
        
        /// <summary>
        /// Setting Z to 1 and copying x into T and y into U makes X·Y = Z·T·U hold at once, since
        /// x·y = 1·x·y.
        /// </summary>
        internal static void GE448_AffineToExtensible(ref TSBGroupElement448_Extensible b, TSBGroupElement448_Affine a) {
            FE448_Copy(ref b.X, a.X);
            FE448_Copy(ref b.Y, a.Y);
            FE448_One(ref b.Z);
            FE448_Copy(ref b.T, a.X);
            FE448_Copy(ref b.U, a.Y);
        }
        
        /// <summary>
        /// Uses the same mapping as the untwisted version. The affine x and y become X and Y, the T
        /// and U fields get copies of them, and Z = 1.
        /// </summary>
        internal static void GE448_TwistedAffineToTwistedExtensible(ref TSBGroupElement448_TwistedExtensible b, TSBGroupElement448_TwistedAffine a) {
            FE448_Copy(ref b.X, a.X);
            FE448_Copy(ref b.Y, a.Y);
            FE448_One(ref b.Z);
            FE448_Copy(ref b.T, a.X);
            FE448_Copy(ref b.U, a.Y);
        }
        
        /// <summary>
        /// Adds a Niels point in place, treating its Z as 1, and computes the result with seven
        /// FE448_Mul calls and no division. The fields of d serve as scratch, so each field must be
        /// read before it is overwritten. At the end, T and U hold the two factors whose product
        /// with Z gives X·Y, which keeps the extensible invariant.
        /// </summary>
        internal static void GE448_AddTwistedNielsToTwistedExtensible(ref TSBGroupElement448_TwistedExtensible d, TSBGroupElement448_TwistedNiels e) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            // Y−X is paired with A and X+Y with B. The subtraction routine swaps these pairings,
            // and that is its only change on this side.
            FE448_Sub(ref fe_448_2, d.Y, d.X);
            FE448_Mul(ref fe_448, e.A, fe_448_2);
            FE448_Add(ref fe_448_2, d.X, d.Y);
            FE448_Mul(ref d.Y, e.B, fe_448_2);
            FE448_Mul(ref fe_448_2, d.U, d.T);
            FE448_Mul(ref d.X, e.C, fe_448_2);
            // New U = A(Y−X) + B(X+Y) and new T = B(X+Y) − A(Y−X). Both must be computed while
            // fe_448 and d.Y still hold the two products.
            FE448_Add(ref d.U, fe_448, d.Y);
            FE448_Sub(ref d.T, d.Y, fe_448);
            // d.X holds C·T·U at this point. The new Z becomes (Z − C·T·U)(Z + C·T·U), and those
            // two factors also scale X and Y.
            FE448_Sub(ref d.Y, d.Z, d.X);
            FE448_Add(ref fe_448, d.X, d.Z);
            FE448_Mul(ref d.Z, fe_448, d.Y);
            FE448_Mul(ref d.X, d.Y, d.T);
            FE448_Mul(ref d.Y, fe_448, d.U);
        }
        
        /// <summary>
        /// Mirrors the addition but swaps A with B and exchanges the roles of Z−X′ and Z+X′. This
        /// matches adding the point after GE448_CondNegateTwistedNiels, which swaps A and B and
        /// negates C.
        /// </summary>
        internal static void GE448_SubTwistedNielsFromTwistedExtensible(ref TSBGroupElement448_TwistedExtensible d, TSBGroupElement448_TwistedNiels e) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            FE448_Sub(ref fe_448_2, d.Y, d.X);
            FE448_Mul(ref fe_448, e.B, fe_448_2);
            FE448_Add(ref fe_448_2, d.X, d.Y);
            FE448_Mul(ref d.Y, e.A, fe_448_2);
            FE448_Mul(ref fe_448_2, d.U, d.T);
            FE448_Mul(ref d.X, e.C, fe_448_2);
            FE448_Add(ref d.U, fe_448, d.Y);
            FE448_Sub(ref d.T, d.Y, fe_448);
            // Unlike the addition, d.Y takes X′+Z and fe_448 takes Z−X′. This is the sign flip on
            // the C term.
            FE448_Add(ref d.Y, d.X, d.Z);
            FE448_Sub(ref fe_448, d.Z, d.X);
            FE448_Mul(ref d.Z, fe_448, d.Y);
            FE448_Mul(ref d.X, d.Y, d.T);
            FE448_Mul(ref d.Y, fe_448, d.U);
        }
        
        /// <summary>
        /// Scales e.Z by the projective Niels Z before the affine-Niels formula runs. That formula
        /// treats the subtrahend as having Z = 1, so this step folds the extra denominator into e.
        /// </summary>
        internal static void GE448_SubTwistedPNielsFromTwistedExtensible(ref TSBGroupElement448_TwistedExtensible e, TSBGroupElement448_TwistedProjectiveNiels a) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            FE448_Mul(ref fe_448, e.Z, a.Z);
            FE448_Copy(ref e.Z, fe_448);
            GE448_SubTwistedNielsFromTwistedExtensible(ref e, a.N);
        }
        
        /// <summary>
        /// Doubles an untwisted extensible point and returns it in twisted coordinates. With x, y,
        /// z as the input fields, T ends as 2xy, U as x²+y², and the new Z is (y²−x²)(2z²−x²−y²).
        /// X, Y and Z are formed from these so that X·Y = Z·T·U.
        /// </summary>
        internal static void GE448_TwistAndDouble(ref TSBGroupElement448_TwistedExtensible b, TSBGroupElement448_Extensible a) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            FE448_Sq(ref b.X, a.X);
            FE448_Sq(ref b.Z, a.Y);
            FE448_Add(ref b.U, b.X, b.Z);
            // The value (x+y)² − (x²+y²) gives 2xy with one squaring in place of a multiplication.
            FE448_Add(ref b.T, a.Y, a.X);
            FE448_Sq(ref fe_448, b.T);
            FE448_Sub(ref b.T, fe_448, b.U);
            FE448_Sub(ref fe_448, b.Z, b.X);
            FE448_Sq(ref b.X, a.Z);
            // b.X is reused for z² here, after its x² has already gone into b.U and fe_448.
            FE448_Add(ref b.Z, b.X, b.X);
            FE448_Sub(ref b.Y, b.Z, b.U);
            FE448_Mul(ref b.Z, fe_448, b.Y);
            FE448_Mul(ref b.X, b.Y, b.T);
            FE448_Mul(ref b.Y, fe_448, b.U);
        }
        
        /// <summary>
        /// Follows the same steps as GE448_TwistAndDouble, but x²+y² and y²−x² trade places. U gets
        /// y²−x², the middle factor becomes 2z² − (y²−x²), and x²+y² scales Z and Y.
        /// </summary>
        internal static void GE448_UntwistAndDouble(ref TSBGroupElement448_Extensible b, TSBGroupElement448_TwistedExtensible a) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            FE448_Sq(ref b.X, a.X);
            FE448_Sq(ref b.Z, a.Y);
            FE448_Add(ref fe_448, b.X, b.Z);
            FE448_Add(ref b.T, a.Y, a.X);
            FE448_Sq(ref b.U, b.T);
            FE448_Sub(ref b.T, b.U, fe_448);
            FE448_Sub(ref b.U, b.Z, b.X);
            FE448_Sq(ref b.X, a.Z);
            FE448_Add(ref b.Z, b.X, b.X);
            FE448_Sub(ref b.Y, b.Z, b.U);
            FE448_Mul(ref b.Z, fe_448, b.Y);
            FE448_Mul(ref b.X, b.Y, b.T);
            FE448_Mul(ref b.Y, fe_448, b.U);
        }
        
        /// <summary>
        /// For x = y = 1, this gives A = 0, B = 2 and C = −78164, with Z set to 2. b.Z serves as
        /// scratch for the 78164·x·y product before it receives its final value, so the last two
        /// lines must stay in this order.
        /// </summary>
        internal static void GE448_TwistedAffineToTwistedPNiels(ref TSBGroupElement448_TwistedProjectiveNiels b, TSBGroupElement448_TwistedAffine a) {
            FE448_Sub(ref b.N.A, a.Y, a.X);
            FE448_Add(ref b.N.B, a.X, a.Y);
            FE448_Mul(ref b.N.C, a.Y, a.X);
            FE448_MulW(ref b.Z, b.N.C, 78164);
            FE448_Neg(ref b.N.C, b.Z);
            FE448_Set(ref b.Z, 2);
        }
        
        /// <summary>
        /// With Z = 2 from GE448_TwistedAffineToTwistedPNiels, A = y−x and B = x+y, this gives T =
        /// 2x, U = 2y, X = 4x, Y = 4y and Z = 4. The result is the affine point scaled by 4, and
        /// X·Y = 16xy = Z·T·U.
        /// </summary>
        internal static void GE448_TwistedPNielsToTwistedExtensible(ref TSBGroupElement448_TwistedExtensible e, TSBGroupElement448_TwistedProjectiveNiels d) {
            FE448_Add(ref e.U, d.N.B, d.N.A);
            FE448_Sub(ref e.T, d.N.B, d.N.A);
            FE448_Mul(ref e.X, d.Z, e.T);
            FE448_Mul(ref e.Y, d.Z, e.U);
            FE448_Sq(ref e.Z, d.Z);
        }
        
        /// <summary>
        /// Recovers X = B−A and Y = B+A with Z = 1 and no division. The coordinates carry whatever
        /// scale A and B were stored with, and T and U copy X and Y so that X·Y = Z·T·U.
        /// </summary>
        internal static void GE448_TwistedNielsToTwistedExtensible(ref TSBGroupElement448_TwistedExtensible e, TSBGroupElement448_TwistedNiels d) {
            FE448_Add(ref e.Y, d.B, d.A);
            FE448_Sub(ref e.X, d.B, d.A);
            FE448_One(ref e.Z);
            FE448_Copy(ref e.T, e.X);
            FE448_Copy(ref e.U, e.Y);
        }
        
        /// <summary>
        /// Writes a single field element to b. The value is (Y−Z)²·Z·X multiplied by FE448_Isr of
        /// (Y−Z)³(Y+Z)Z²X², so one Isr call covers all the division the encoding needs.
        /// </summary>
        internal static void GE448_SerializeExtensible(ref TSBFieldElement448 b, TSBGroupElement448_Extensible a) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_3 = default(TSBFieldElement448);
            FE448_Sub(ref fe_448, a.Y, a.Z);
            FE448_Add(ref b, a.Z, a.Y);
            FE448_Mul(ref fe_448_2, a.Z, a.X);
            FE448_Mul(ref fe_448_3, fe_448, fe_448_2);
            FE448_Mul(ref fe_448_2, fe_448_3, fe_448);
            FE448_Mul(ref fe_448, fe_448_3, b);
            FE448_Mul(ref fe_448_3, fe_448_2, fe_448);
            // fe_448_3 is the full product at this point. Everything after this uses its Isr, so
            // an input that makes it zero gives a zero b.
            FE448_Isr(ref fe_448, fe_448_3);
            FE448_Mul(ref b, fe_448_2, fe_448);
            FE448_Sq(ref fe_448_2, fe_448);
            FE448_Mul(ref fe_448, fe_448_3, fe_448_2);
        }
        
        /// <summary>
        /// Converts a twisted extensible point to an untwisted one with Z = 1. Several products of
        /// a.X, a.Y and a.Z, including (Z+X)(Z+Y)·Y, are combined so that one FE448_Isr call yields
        /// the common factor in b.U. Both X and Y are then scaled by that factor.
        /// </summary>
        internal static void GE448_Untwist(ref TSBGroupElement448_Extensible b, TSBGroupElement448_TwistedExtensible a) {
            FE448_Sq(ref b.Y, a.Z);
            FE448_Sq(ref b.Z, a.X);
            FE448_Add(ref b.U, b.Y, b.Z);
            FE448_Add(ref b.Z, a.Z, a.X);
            FE448_Mul(ref b.Y, b.Z, a.Y);
            FE448_Add(ref b.Z, a.Z, a.Y);
            FE448_Mul(ref b.X, b.Z, b.Y);
            FE448_Mul(ref b.T, b.X, b.U);
            FE448_Mul(ref b.Y, b.X, b.T);
            FE448_Isr(ref b.T, b.Y);
            FE448_Mul(ref b.U, b.X, b.T);
            FE448_Sq(ref b.X, b.T);
            FE448_Mul(ref b.T, b.Y, b.X);
            FE448_Mul(ref b.X, a.X, b.U);
            FE448_Mul(ref b.Y, a.Y, b.U);
            // b.Z still holds a.Z + a.Y here, the factor that zeroes the Isr input when it
            // vanishes. The IsZero flag is negated into a word and added to Y, so this case is
            // handled without a branch.
            uint res = FE448_IsZero(b.Z);
            uint mask = (uint)(-((int)(res)));
            FE448_AddW(ref b.Y, mask);
            FE448_One(ref b.Z);
            FE448_Copy(ref b.T, b.X);
            FE448_Copy(ref b.U, b.Y);
        }
        
        /// <summary>
        /// Maps an untwisted extensible point to twisted form with a single FE448_Isr call. Three
        /// flags patch the edge cases without branching: X is adjusted when a.Z−a.X is zero, Y when
        /// a.Z−a.Y is zero, and Z is set from the flag for a.Y being zero plus 1.
        /// </summary>
        internal static void GE448_TestOnlyTwist(ref TSBGroupElement448_TwistedExtensible b, TSBGroupElement448_Extensible a) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            FE448_Sq(ref b.U, a.Z);
            FE448_Sq(ref b.Y, a.X);
            FE448_Sub(ref b.Z, b.U, b.Y);
            // These two doublings set b.U to 4(Z²−X²). That value joins the batched product passed
            // to FE448_Isr.
            FE448_Add(ref b.Y, b.Z, b.Z);
            FE448_Add(ref b.U, b.Y, b.Y);
            FE448_Sub(ref b.Y, a.Z, a.X);
            FE448_Mul(ref b.X, b.Y, a.Y);
            FE448_Sub(ref b.Z, a.Z, a.Y);
            FE448_Mul(ref b.T, b.Z, b.X);
            FE448_Mul(ref fe_448_2, b.T, b.U);
            FE448_Mul(ref b.X, b.T, fe_448_2);
            FE448_Isr(ref fe_448, b.X);
            FE448_Mul(ref b.U, b.T, fe_448);
            FE448_Sq(ref fe_448_2, fe_448);
            FE448_Mul(ref b.T, b.X, fe_448_2);
            FE448_Add(ref fe_448_2, a.Y, a.X);
            FE448_Sub(ref fe_448, a.X, a.Y);
            FE448_Mul(ref b.X, b.T, fe_448);
            FE448_Add(ref fe_448, b.X, fe_448_2);
            FE448_Sub(ref b.T, fe_448_2, b.X);
            FE448_Mul(ref b.X, fe_448, b.U);
            // b.Y still holds a.Z − a.X from the earlier subtraction. Its IsZero flag is turned
            // into the word added to X.
            uint zero_mask = FE448_IsZero(b.Y);
            uint fix_mask = (uint)(-((int)(zero_mask)));
            FE448_AddW(ref b.X, fix_mask);
            FE448_Mul(ref b.Y, b.T, b.U);
            zero_mask = FE448_IsZero(b.Z);
            fix_mask = (uint)(-((int)(zero_mask)));
            FE448_AddW(ref b.Y, fix_mask);
            // In this step fix_mask holds the raw flag and zero_mask holds the flag plus 1. That
            // sum becomes the small integer Z is set to, so the value of Z depends on whether a.Y
            // is zero.
            fix_mask = FE448_IsZero(a.Y);
            zero_mask = (fix_mask + 1);
            FE448_Set(ref b.Z, zero_mask);
            FE448_Copy(ref b.T, b.X);
            FE448_Copy(ref b.U, b.Y);
        }

        /// <summary>
        /// Returns the OR of two IsZero flags: x·Isr(x)² − 1 is zero, or x itself is zero. Zero is
        /// accepted even though the first test may not hold for it.
        /// </summary>
        internal static uint GE448_IsSquare(TSBFieldElement448 x) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            FE448_Isr(ref fe_448, x);
            FE448_Sq(ref fe_448_2, fe_448);
            FE448_Mul(ref fe_448, x, fe_448_2);
            FE448_SubW(ref fe_448, 1);
            uint ret = FE448_IsZero(fe_448);
            uint ret2 = FE448_IsZero(x);
            return (ret | ret2);
        }
        
        /// <summary>
        /// Passes Z² − X² from the untwisted point to GE448_IsSquare.
        /// </summary>
        internal static uint GE448_IsEvenPt(TSBGroupElement448_Extensible a) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_3 = default(TSBFieldElement448);
            FE448_Sq(ref fe_448_3, a.Z);
            FE448_Sq(ref fe_448_2, a.X);
            FE448_Sub(ref fe_448, fe_448_3, fe_448_2);
            return GE448_IsSquare(fe_448);
        }
        
        /// <summary>
        /// The twisted form uses X² + Z² where the untwisted form uses Z² − X², and again passes it
        /// to GE448_IsSquare.
        /// </summary>
        internal static uint GE448_IsEvenTwisted(TSBGroupElement448_TwistedExtensible a) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_3 = default(TSBFieldElement448);
            FE448_Sq(ref fe_448_3, a.Z);
            FE448_Sq(ref fe_448_2, a.X);
            FE448_Add(ref fe_448, fe_448_2, fe_448_3);
            return GE448_IsSquare(fe_448);
        }
        
        /// <summary>
        /// Decodes the field element s into an affine point. a is written whether or not decoding
        /// succeeds, so the caller must check the returned flag before using the point. One
        /// FE448_Isr call on P = (1−s²)⁴·D, where D = 4s² − 39082(1+s²)², supplies both
        /// coordinates.
        /// </summary>
        internal static uint GE448_DeserializeAffine(ref TSBGroupElement448_Affine a, TSBFieldElement448 sz) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_3 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_4 = default(TSBFieldElement448);
            FE448_Sq(ref fe_448_2, sz);
            FE448_Copy(ref fe_448_4, fe_448_2);
            FE448_AddW(ref fe_448_4, 1);
            FE448_Sq(ref a.X, fe_448_4);
            FE448_MulW(ref fe_448_4, a.X, 39082);
            FE448_Neg(ref a.X, fe_448_4);
            FE448_Add(ref fe_448_4, fe_448_2, fe_448_2);
            FE448_Add(ref a.Y, fe_448_4, fe_448_4);
            // fe_448_4 now holds D = 4s² − 39082(1+s²)². The later products are built from this
            // value.
            FE448_Add(ref fe_448_4, a.Y, a.X);
            FE448_Copy(ref a.Y, fe_448_2);
            // This could be X <- 1-s^2 if doing simultaneous inversion.
            FE448_SubW(ref a.Y, 1);
            FE448_Neg(ref a.X, a.Y);
            FE448_Mul(ref a.Y, a.X, fe_448_4);
            FE448_Sq(ref fe_448_3, a.X);
            FE448_Mul(ref fe_448, fe_448_3, a.Y);
            FE448_Mul(ref a.Y, a.X, fe_448);
            // a.Y holds P = (1−s²)³·D·(1−s²) at this point, and the outputs come out as x =
            // 2s(1−s²)²·Isr(P) and y = (1+s²)(1−s²)³·D·Isr(P)².
            FE448_Isr(ref fe_448_4, a.Y);
            FE448_Mul(ref a.Y, fe_448_3, fe_448_4);
            FE448_Sq(ref fe_448_3, fe_448_4);
            FE448_Mul(ref fe_448_4, fe_448, fe_448_3);
            FE448_Mul(ref fe_448, a.X, fe_448_4);
            FE448_Add(ref fe_448_3, a.Y, a.Y);
            FE448_Mul(ref a.X, sz, fe_448_3);
            FE448_AddW(ref fe_448_2, 1);
            FE448_Mul(ref a.Y, fe_448_2, fe_448_4);
            FE448_SubW(ref fe_448, 1);
            // fe_448 equals P·Isr(P)² − 1, so the result is the same test GE448_IsSquare applies.
            // Unlike that method, it has no exception for zero, so P = 0 fails the test.
            return FE448_IsZero(fe_448);
        }
        
        /// <summary>
        /// Compares the coordinates directly, which works only for affine points. Both differences
        /// must test zero, and the two flags are ANDed before the conversion to bool.
        /// </summary>
        internal static bool GE448_EqualAffine(TSBGroupElement448_Affine a, TSBGroupElement448_Affine b) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            FE448_Sub(ref fe_448, a.X, b.X);
            uint c1 = FE448_IsZero(fe_448);
            FE448_Sub(ref fe_448, a.Y, b.Y);
            uint c2 = FE448_IsZero(fe_448);
            return ((c1 & c2) != 0);
        }
        
        /// <summary>
        /// Maps the field element r to an affine point. a.X starts as r², fe_448_2 as r⁴, and
        /// fe_448_3 as 1−r⁴. Several products of these with word constants are batched into one
        /// FE448_Isr call, and a final flag patches Y when a denominator term is zero. No validity
        /// flag is returned.
        /// </summary>
        internal static void GE448_Elligator2sInject(ref TSBGroupElement448_Affine a, TSBFieldElement448 r) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_3 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_4 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_5 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_6 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_7 = default(TSBFieldElement448);
            FE448_Sq(ref a.X, r);
            FE448_Sq(ref fe_448_2, a.X);
            FE448_Copy(ref a.Y, fe_448_2);
            FE448_SubW(ref a.Y, 1);
            FE448_Neg(ref fe_448_3, a.Y);
            FE448_Sq(ref fe_448, fe_448_3);
            FE448_MulW(ref fe_448_6, fe_448, 1527402724);
            FE448_MulW(ref fe_448_7, fe_448_2, 6108985600);
            FE448_Add(ref a.Y, fe_448_7, fe_448_6);
            // a.Y holds the sum of two word-constant multiples, one of r⁴ and one of (1−r⁴)², and
            // is reduced before the next steps use it. The same value is used again near the end
            // for Y.
            FE448_Reduce(ref a.Y);
            FE448_MulW(ref fe_448_7, fe_448, 6109454568);
            FE448_Sub(ref fe_448_6, a.Y, fe_448_7);
            FE448_MulW(ref fe_448_5, a.Y, 78160);
            FE448_Mul(ref fe_448_4, fe_448_6, fe_448_5);
            FE448_Mul(ref fe_448_7, fe_448_4, fe_448_3);
            FE448_Mul(ref fe_448_3, fe_448_4, fe_448_5);
            FE448_Mul(ref fe_448_4, fe_448_6, fe_448_7);
            FE448_Mul(ref fe_448_7, fe_448_4, fe_448_3);
            FE448_Mul(ref fe_448_3, fe_448_6, fe_448_7);
            // fe_448_3 collects the chained product of fe_448_4, fe_448_5, fe_448_6 and fe_448_7,
            // so this single FE448_Isr call serves both coordinates. fe_448_5, fe_448_7 and
            // fe_448_6 are then rebuilt from its result.
            FE448_Isr(ref fe_448_5, fe_448_3);
            FE448_Mul(ref fe_448_3, fe_448_4, fe_448_5);
            FE448_Sq(ref fe_448_4, fe_448_5);
            FE448_Mul(ref fe_448_5, fe_448_7, fe_448_4);
            FE448_Mul(ref fe_448_7, fe_448_6, fe_448_5);
            FE448_Mul(ref fe_448_6, fe_448_7, fe_448_5);
            FE448_Copy(ref fe_448_5, a.X);
            FE448_SubW(ref fe_448_5, 1);
            FE448_AddW(ref a.X, 1);
            FE448_Mul(ref fe_448_4, a.X, fe_448_7);
            FE448_Sub(ref a.X, fe_448_5, fe_448_4);
            FE448_Mul(ref fe_448_4, fe_448_3, a.X);
            FE448_MulW(ref fe_448_3, fe_448_4, 78160);
            FE448_Neg(ref a.X, fe_448_3);
            // 2r⁴ + (1−r⁴)² − 2 works out to r⁸ − 1. For r = 1 this gives 0, and fe_448 becomes 0
            // before the constant multiple of a.Y is added.
            FE448_Add(ref fe_448_3, fe_448_2, fe_448_2);
            FE448_Add(ref fe_448_2, fe_448_3, fe_448);
            FE448_SubW(ref fe_448_2, 2);
            FE448_Mul(ref fe_448, fe_448_2, fe_448_7);
            FE448_MulW(ref fe_448_2, fe_448, 3054649120);
            FE448_Add(ref fe_448, fe_448_2, a.Y);
            FE448_Mul(ref a.Y, fe_448_6, fe_448);
            // fe_448_7 is the Isr-derived factor used for both X and Y. When it is zero, the
            // negated IsZero flag is added to Y, with no branch.
            uint zero_mask = FE448_IsZero(fe_448_7);
            uint fix_mask = (uint)(-((int)(zero_mask)));
            FE448_AddW(ref a.Y, fix_mask);
        }
        
        /// <summary>
        /// Returns the IsZero flag of x² + y² − 1 + 39081·x²·y², which tests x² + y² = 1 −
        /// 39081x²y². For example, x = 0, y = 1 gives 0 + 1 − 1 + 0 = 0 and passes.
        /// </summary>
        internal static uint GE448_ValidateAffine(TSBGroupElement448_Affine a) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_3 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_4 = default(TSBFieldElement448);
            FE448_Sq(ref fe_448, a.Y);
            FE448_Sq(ref fe_448_3, a.X);
            FE448_Add(ref fe_448_4, fe_448_3, fe_448);
            FE448_SubW(ref fe_448_4, 1);
            FE448_MulW(ref fe_448_2, fe_448_3, 39081);
            FE448_Neg(ref fe_448_3, fe_448_2);
            FE448_Mul(ref fe_448_2, fe_448, fe_448_3);
            FE448_Sub(ref fe_448, fe_448_4, fe_448_2);
            return FE448_IsZero(fe_448);
        }
        
        /// <summary>
        /// Checks two conditions. First, Z·T·U = X·Y. Second, Z² + X² − Y² − 39082·T²U² = 0, where
        /// 39082 comes from 39081·T²U² plus one more T²U². Both IsZero flags are ANDed.
        /// </summary>
        internal static uint GE448_ValidateTwistedExtensible(TSBGroupElement448_TwistedExtensible ext) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_3 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_5 = default(TSBFieldElement448);
            FE448_Mul(ref fe_448_2, ext.T, ext.U);
            FE448_Mul(ref fe_448_5, ext.Z, fe_448_2);
            FE448_AddW(ref fe_448_5, 0);
            FE448_Mul(ref fe_448_3, ext.X, ext.Y);
            FE448_Neg(ref fe_448_2, fe_448_3);
            FE448_Add(ref fe_448_3, fe_448_2, fe_448_5);
            // c1 is the invariant check: −X·Y + Z·T·U must be zero.
            uint c1 = FE448_IsZero(fe_448_3);
            FE448_Sq(ref fe_448_5, ext.Y);
            FE448_Neg(ref fe_448_2, fe_448_5);
            FE448_AddW(ref fe_448_2, 0);
            FE448_Sq(ref fe_448_3, ext.X);
            FE448_Add(ref fe_448_5, fe_448_3, fe_448_2);
            FE448_Sq(ref fe_448, ext.U);
            FE448_Sq(ref fe_448_3, ext.T);
            FE448_Mul(ref fe_448_2, fe_448_3, fe_448);
            FE448_MulW(ref fe_448_3, fe_448_2, 39081);
            FE448_Neg(ref fe_448, fe_448_3);
            FE448_Add(ref fe_448_3, fe_448, fe_448_5);
            FE448_Neg(ref fe_448, fe_448_2);
            FE448_Add(ref fe_448_5, fe_448, fe_448_3);
            FE448_Sq(ref fe_448_2, ext.Z);
            FE448_Add(ref fe_448_3, fe_448_2, fe_448_5);
            // fe_448_3 is Z² + X² − Y² − 39082·T²U² at this point. For the identity (0, 1, 1, 0,
            // 0) this is 1 + 0 − 1 − 0 = 0.
            uint c2 = FE448_IsZero(fe_448_3);
            return (c1 & c2);
        }
        
        /// <summary>
        /// Applies the untwisted curve equation X² + Y² = Z² − 39081·T²U² together with the
        /// invariant Z·T·U = X·Y. With Z = 1, T = x and U = y, this reduces to the equation
        /// GE448_ValidateAffine checks.
        /// </summary>
        internal static uint GE448_ValidateExtensible(TSBGroupElement448_Extensible ext) {
            TSBFieldElement448 fe_448 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_2 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_3 = default(TSBFieldElement448);
            TSBFieldElement448 fe_448_5 = default(TSBFieldElement448);
            FE448_Sq(ref fe_448_3, ext.Y);
            FE448_Neg(ref fe_448_2, fe_448_3);
            FE448_AddW(ref fe_448_2, 0);
            FE448_Sq(ref fe_448, ext.Z);
            FE448_Add(ref fe_448_3, fe_448, fe_448_2);
            FE448_Sq(ref fe_448_5, ext.U);
            FE448_Sq(ref fe_448, ext.T);
            FE448_Mul(ref fe_448_2, fe_448, fe_448_5);
            FE448_MulW(ref fe_448_5, fe_448_2, 39081);
            FE448_Neg(ref fe_448, fe_448_5);
            FE448_Add(ref fe_448_2, fe_448, fe_448_3);
            FE448_Sq(ref fe_448, ext.X);
            FE448_Neg(ref fe_448_3, fe_448);
            FE448_Add(ref fe_448, fe_448_3, fe_448_2);
            // fe_448 is Z² − Y² − 39081T²U² − X² here, and it must be zero.
            uint c1 = FE448_IsZero(fe_448);
            FE448_Mul(ref fe_448_2, ext.T, ext.U);
            FE448_Mul(ref fe_448_3, ext.Z, fe_448_2);
            FE448_AddW(ref fe_448_3, 0);
            FE448_Mul(ref fe_448, ext.X, ext.Y);
            FE448_Neg(ref fe_448_2, fe_448);
            FE448_Add(ref fe_448, fe_448_2, fe_448_3);
            uint c2 = FE448_IsZero(fe_448);
            return (c1 & c2);
        }

        internal static void GE448_BasePoint(ref TSBGroupElement448_Affine BasePoint) {
            FE448_Copy(ref BasePoint.X, BASE_POINT448_X);
            FE448_Copy(ref BasePoint.Y, BASE_POINT448_Y);
        }
        
        /// <summary>
        /// Y is set directly to the small integer 19, and only X is copied from a constant table.
        /// </summary>
        internal static void GE448_BasePoint_Goldilocks(ref TSBGroupElement448_Affine BasePoint) {
            FE448_Copy(ref BasePoint.X, BASE_POINT448_GOLDILOCKS_X);
            FE448_Set(ref BasePoint.Y, 19);
        }

        // Non-redundant add for those libraries which have add with carry.
        // Returns carry.
        internal static uint SC448_AddNrPacked(ref uint[] a, uint[] c,  
                        int nwords) {
            // Adds c into a in place, word by word, using a 64-bit accumulator. The carry out is 0
            // or 1. For example, a = [0xFFFFFFFF] and c = [1] leave a = [0] and return 1. Both
            // arrays need at least nwords words.
            ulong carry = 0;
            for (int pos=0, pos_limit=(0 + nwords); (pos < pos_limit); pos++) {
                carry = ((carry 
                            + a[pos]) + c[pos]);
                a[pos] = (uint)(carry);
                carry = (carry >> 32);
            }
            return (uint)(carry);
        }

        // Returns borrrow (-1)
        internal static uint SC448_SubNrExtPacked(ref uint[] outRes, 
                        int outIdx, uint[] a, int nwords_a, 
                        uint[] c, int nwords_c, 
                        uint mask) {
            // A signed 64-bit accumulator lets the arithmetic shift carry −1 as a borrow. For
            // example, a = [0], c = [1] with an all-ones mask writes 0xFFFFFFFF and returns
            // 0xFFFFFFFF, while mask 0 copies a unchanged and returns 0. Output words start at
            // outIdx.
            long carryAccum = 0;
            int pos = 0;
            for (; (pos < nwords_c); pos++) {
                carryAccum = (carryAccum 
                            + ( (long)(a[pos]) - ((long)((long) (c[pos]) & (long)(long)(mask)))));
                outRes[(outIdx + pos)] = (uint)(carryAccum);
                carryAccum = (carryAccum >> 32);
            }
            // Words of a above nwords_c only absorb the borrow. If nwords_a ≤ nwords_c, this loop
            // does nothing.
            for (; (pos < nwords_a); pos++) {
                carryAccum = (carryAccum + (long)(a[pos]));
                outRes[(outIdx + pos)] = (uint)(carryAccum);
                carryAccum = (carryAccum >> 32);
            }
            return (uint)(carryAccum);
        }

        // Accumulates mier * mand + accum into accum.  Propogates carry.
        internal static uint SC448_WideMac(ref uint[] accum, 
                        int pos_accum, int nwords_accum, 
                        uint[] mier, int nwords_mier, 
                        uint mand, uint carry) {
            int pos = 0;
            for (; (pos < nwords_mier); pos++) {
                // The worst case is (2³²−1)² + 2(2³²−1) = 2⁶⁴−1, so the product plus the
                // accumulator word plus carry always fits in a ulong.
                ulong next = ((ulong)(mand) * (ulong)(mier[pos]));
                next = (next + accum[(pos + pos_accum)]);
                next = (next + carry);
                accum[(pos + pos_accum)] = (uint)(next);
                carry = (uint)((uint)((next >> 32)));
            }
            // After mier is used up, the carry moves on through accum up to nwords_accum words
            // counted from pos_accum. Any carry left after that is returned.
            for (; (pos < nwords_accum); pos++) {
                ulong next = ((ulong)(carry) + (ulong)(accum[(pos + pos_accum)]));
                accum[(pos + pos_accum)] = (uint)(next);
                carry = (uint)((uint)((next >> 32)));
            }
            return carry;
        }

        /// <summary>
        /// Fills the shared prime-order record once. The unlocked check skips the lock on later
        /// calls, and the check repeated under the lock stops two racing callers from both filling
        /// it.
        /// </summary>
        internal static void InitializeCurve448Order() {
            if (((G_Curve448_PrimeOrder.PrimeLow == null) 
                        || (((System.Array)(G_Curve448_PrimeOrder.PrimeLow)).Length == 0))) {
                SBUtils.__Global.AcquireGlobalLock();
                try {
                    if (((G_Curve448_PrimeOrder.PrimeLow == null) 
                                || (((System.Array)(G_Curve448_PrimeOrder.PrimeLow)).Length == 0))) {
                        G_Curve448_PrimeOrder.WordsCount = SCALAR448_WORDS;
                        G_Curve448_PrimeOrder.PrimeShift = 30;
                        G_Curve448_PrimeOrder.LowWordsCount = ((System.Array)(CURVE448_PRIME_ORDER_LOW)).Length;
                        // PrimeLow is written last, and it is the field both checks test. The
                        // record therefore counts as set only after the other fields have been
                        // assigned.
                        G_Curve448_PrimeOrder.PrimeLow = CURVE448_PRIME_ORDER_LOW;
                    }
                }
                finally {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }
        }

        /// <summary>
        /// doNegate 1 gives the swap mask 0xFFFFFFFF, and 0 gives 0. FE448_CondNeg receives the
        /// flag unchanged, so the two calls take differently shaped conditions.
        /// </summary>
        internal static void GE448_CondNegateTwistedNiels(ref TSBGroupElement448_TwistedNiels n, uint doNegate) {
            FE448_CondSwap(ref n.A, ref n.B, (uint)(-((int)(doNegate))));
            FE448_CondNeg(ref n.C, doNegate);
        }
        
        internal static void GE448_CondNegateTwistedPNiels(ref TSBGroupElement448_TwistedProjectiveNiels n, uint doNegate) {
            GE448_CondNegateTwistedNiels(ref n.N, doNegate);
        }
        
        internal static void GE448_ConstantTimeLookupTwistedPNiels( 
                    ref TSBGroupElement448_TwistedProjectiveNiels OutP, 
                    TSBGroupElement448_TwistedProjectiveNiels[] InP, 
                    int nin, int idx) {
            // Reads every entry and keeps the one at idx through masked swaps, so no branch or
            // memory index depends on idx. An out-of-range idx yields the zero element rather
            // than throwing.
            TSBGroupElement448_TwistedProjectiveNiels tmp = default(TSBGroupElement448_TwistedProjectiveNiels);
            GE448_TwistedProjectiveNiels_Zero(ref OutP);
            for (int pos = 0; (pos < nin); pos++) {
                GE448_TwistedProjectiveNiels_Copy(ref tmp, InP[pos]);
                // For pos = idx the xor is 0, and 0 − 1 wraps to 2⁶⁴−1, whose top bit gives 1. Any
                // other value below 2³² minus 1 stays under 2⁶³, giving 0. For example, pos 2 and
                // idx 3 give xor 1, then 0, so mask 0.
                uint mask = (uint)((((ulong)((uint)(pos ^ idx))) - 1UL) >> 63);
                FE448_CondSwap(ref OutP.N.A, ref tmp.N.A, mask);
                FE448_CondSwap(ref OutP.N.B, ref tmp.N.B, mask);
                FE448_CondSwap(ref OutP.N.C, ref tmp.N.C, mask);
                FE448_CondSwap(ref OutP.Z, ref tmp.Z, mask);
            }
        }
        
        internal static void GE448_ConstantTimeLookupTwistedNiels( 
                    ref TSBGroupElement448_TwistedNiels OutP, 
                    TSBGroupElement448_TwistedNiels[] InP, 
                    int inidx, 
                    int nin, int idx) {
            // Reads InP[inidx] to InP[inidx + nin - 1], so the caller must make sure those slots
            // exist. The entry at idx is kept through masked swaps; an out-of-range idx yields zero.
            TSBGroupElement448_TwistedNiels tmp = default(TSBGroupElement448_TwistedNiels);
            GE448_TwistedNiels_Zero(ref OutP);
            for (int pos = 0; (pos < nin); pos++) {
                GE448_TwistedNiels_Copy(ref tmp, InP[(inidx + pos)]);
                // The mask works as in the projective lookup. Only pos is compared with idx, so
                // idx is relative to inidx.
                uint mask = (uint)((((ulong)((uint)(pos ^ idx))) - 1UL) >> 63);
                FE448_CondSwap(ref OutP.A, ref tmp.A, mask);
                FE448_CondSwap(ref OutP.B, ref tmp.B, mask);
                FE448_CondSwap(ref OutP.C, ref tmp.C, mask);
            }
        }

        /// <summary>
        /// Returns 0 without writing scalar2 when the table's FN·FT·FS comb bits cannot cover nbits
        /// or any factor is below 1. Otherwise it copies and masks the scalar into a buffer of at
        /// least SCALAR448_WORDS words, converts it to signed window form and returns 0xffffffff.
        /// </summary>
        internal static uint SC448_ScheduleScalarForCombs(ref uint[] scalar2, uint[] scalar, int nbits, TElFixedBaseTable448 table) {
            uint ret = 0;
            uint[] scalar_temp = null;

            int combBits = (table.FN * table.FT * table.FS);
            if (((((combBits < nbits) 
                        || (table.FN < 1)) 
                        || (table.FT < 1)) 
                        || (table.FS < 1))) {
                ret = 0;
                return ret;
            }

            // Temporary storage for scalar.
            int rawWords = ((nbits + 32) - 1) / 32;
            // rawWords is nbits rounded up to words, so scalar must hold that many. For nbits =
            // 40, rawWords is 2.
            int wordsToProcess = rawWords;
            if ((wordsToProcess < SCALAR448_WORDS)) {
                wordsToProcess = SCALAR448_WORDS;
            }
            SBUtils.__Global.SetLength(ref scalar_temp, wordsToProcess);

            // Copy scalar down.
            int pos = 0;
            for (; (pos < rawWords); pos++) {
                scalar_temp[pos] = scalar[pos];
            }
            // Clears bits at and above nbits in the top copied word. For nbits = 40, 40 % 32 = 8,
            // so the mask is 0xFF. When nbits is a multiple of 32, no mask is needed.
            if (((pos > 0) 
                        && ((nbits % 32) > 0))) {
                scalar_temp[(pos - 1)] = ((uint)(scalar_temp[(pos - 1)]) & ((uint)((1u << (int)((nbits % 32))) - 1u)));
            }
            // Clear high words
            for (; (pos < wordsToProcess); pos++) {
                scalar_temp[pos] = 0;
            }

            // The conversion always works over at least SCALAR448_WORDS words, so short scalars
            // reach it zero-padded.
            SC448_ConvertToSignedWindowForm(ref scalar2, scalar_temp, 
                wordsToProcess, table.FScalarAdjustments, SCALAR448_WORDS);

            return 0xffffffff;
        }

        /// <summary>
        /// Scans bits from high to low into current. When current leaves the window bound
        /// ±(2&lt;&lt;tableBits), an odd digit with its bit position is emitted and current
        /// restarts at 0 or −1. Returns the number of entries, and the array also needs a slot for
        /// the Power −1 terminator.
        /// </summary>
        internal static int SC448_RecodeWnaf(TSBScalarMultVarTimeControl448[] control, uint[] scalar, int nbits, int tableBits) {
            int current = 0;
            int position = 0;
            for (int bitPos = (nbits - 1); (bitPos >= 0); bitPos--) {
                int bit = (int)((scalar[(bitPos / 32)] >> (bitPos % 32)) & 1u);
                current = ((2 * current) + bit);
                // With tableBits 0, the bound is 2. For the scalar 5 (binary 101, nbits 3),
                // current reaches 2 at bitPos 1, which emits Power 2 and AddEnd 1, and the
                // leftover 1 emits Power 0 and AddEnd 1. The result is 4 + 1 = 5, and the method
                // returns 2.
                if (((current >= (2 << tableBits)) 
                            || (current <= (-1 - (2 << tableBits))))) {
                    // Rounding up (current+1)>>1 and keeping −(current & 1) keeps the value. For
                    // example, current 3 at bitPos b becomes digit 1 at 2^(b+2) minus 1 at 2^b.
                    int delta = ((current + 1) >> 1);
                    current = -(current & 1);
                    int power = bitPos;
                    // Strips trailing zero bits so every emitted AddEnd is odd, moving the weight
                    // into power.
                    while (((delta & 1) == 0)) {
                        delta = (delta >> 1);
                        power++;
                    }
                    control[position].Power = (power + 1);
                    control[position].AddEnd = delta;
                    position++;
                }
            }
            // Emits whatever digit the final bits leave behind, at a power from its own trailing
            // zeros, since no later window flushes it.
            if ((current != 0)) {
                int power = 0;
                while (((current & 1) == 0)) {
                    current = (current >> 1);
                    power++;
                }
                control[position].Power = power;
                control[position].AddEnd = current;
                position++;
            }
            control[position].Power = -1;
            control[position].AddEnd = 0;
            return position;
        }

        /// <summary>
        /// Fills output with 1&lt;&lt;tbits entries: output[0] from working, output[1] from working
        /// doubled plus the original, and each later entry adds the doubled value again. With tbits
        /// 2 this gives P, 3P, 5P, 7P. working is modified and ends as the last multiple.
        /// </summary>
        internal static void SC448_PrepareWnafTable(TSBGroupElement448_TwistedProjectiveNiels[] output, ref TSBGroupElement448_TwistedExtensible working, int tbits) {
            TSBGroupElement448_TwistedProjectiveNiels twoTablePoint = default(TSBGroupElement448_TwistedProjectiveNiels);
            GE448_TwistedExtensibleToTwistedPNiels(ref output[0], working);

            if ((tbits == 0)) {
                return;
            }

            // twoTablePoint keeps the doubled value in projective Niels form, so every later entry
            // is one addition away from the one before it.
            GE448_DoubleTwistedExtensible(ref working);
            GE448_TwistedExtensibleToTwistedPNiels(ref twoTablePoint, working);
            GE448_AddTwistedPNielsToTwistedExtensible(ref working, output[0]);
            GE448_TwistedExtensibleToTwistedPNiels(ref output[1], working);

            // For tbits 1, pos_limit is 1 and the loop is skipped, which leaves two entries. For
            // tbits 2, pos_limit becomes 4, and pos 2 and 3 are filled.
            int pos = 2;
            int pos_limit = ((1 << (int)(tbits)) - 1);
            if ((pos < pos_limit)) {
                pos_limit += 1;
                do {
                    GE448_AddTwistedPNielsToTwistedExtensible(ref working, twoTablePoint);
                    GE448_TwistedExtensibleToTwistedPNiels(ref output[pos], working);
                    pos++;
                } while ((pos != pos_limit));
            }
        }
    }
}
