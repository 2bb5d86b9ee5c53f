/*
 * Implements the block-sorting and early encoding steps of a bzip2 compressor, plus a few decoder
 * helpers. BZ2_blockSort picks a sorter by block size. Blocks under 10000 bytes go to
 * fallbackSort. Larger blocks go to mainSort, which draws on mainQSort3, mainSimpleSort and
 * mainGtU and shares a work budget with them; if that budget goes negative, the block is sorted
 * again with fallbackSort. generateMTFValues then reads the sorted order left in s.ptr, after
 * makeMaps_e has built the symbol map, and writes move-to-front and run symbols plus their
 * frequencies into s. The DState helpers map decoded codes back to bytes and follow the tPos
 * chain.
 */
using System;
using SBUtils;
using SBBzip2Utils;
using SBBzip2Types;
using SBBzlib;
using System.Runtime.InteropServices;

namespace SBBzip2Common
{
    [ComVisible(true)]
    public partial class __Global
    {
        /// <summary>
        /// Constants for the fallback sorter.
        /// </summary>
        internal const int FALLBACK_QSORT_SMALL_THRESH = 10;
        /// <summary>
        /// Both quicksort stacks are allocated with one slot more than this. fallbackQSort3 asserts
        /// that sp stays below it before every pop, and pushing the larger part first keeps the
        /// depth low.
        /// </summary>
        internal const int FALLBACK_QSORT_STACK_SIZE = 100;

        /// <summary>
        /// Constants for the main sorter.
        /// </summary>
        public static readonly int[] incs = new int[] { 1, 4, 13, 40, 121, 364, 1093, 3280, 9841, 29524,
            88573, 265720, 797161, 2391484 };
        /// <summary>
        /// Ranges where hi - lo is below 20 skip partitioning and go straight to mainSimpleSort.
        /// </summary>
        internal const int MAIN_QSORT_SMALL_THRESH = 20;
        /// <summary>
        /// Once the compared depth d passes 14 bytes, mainQSort3 also hands the range to
        /// mainSimpleSort, whose mainGtU comparison can look as far as needed.
        /// </summary>
        internal const int MAIN_QSORT_DEPTH_THRESH = 14;
        /// <summary>
        /// Sized like the fallback stack; mainQSort3 checks it with AssertH code 1001 before every
        /// pop.
        /// </summary>
        internal const int MAIN_QSORT_STACK_SIZE = 100;

        /// <summary>
        /// Bit 21, since 2 * 1048576 = 2097152. CLEARMASK is its 32-bit complement (4294967295 -
        /// 2097152 = 4292870143), so ANDing with it clears only that bit.
        /// </summary>
        internal const int SETMASK = 2 * 1048576;
        internal const uint CLEARMASK = 4292870143;

        /// <summary>
        /// Insertion sort of fmap[lo..hi], keyed on eclass.
        /// </summary>
        /// <param name="fmap"></param>
        /// <param name="eclass"></param>
        /// <param name="lo">The lower index of the sort.</param>
        /// <param name="hi">The upper index of the sort.</param>
        internal static void fallbackSimpleSort(
            TSBUInt32Array fmap,
            TSBUInt32Array eclass,
            int lo, int hi)
        {
            // A one-element range needs no work.
            if (lo == hi)
                return;

            int i, j;
            uint tmp;
            uint ec_tmp;
            int fmap_i;

            // For more than four elements, a first pass with stride 4 moves entries long distances
            // cheaply, so the final stride-1 pass has less shifting to do.
            if (hi - lo > 3)
            {
                i = lo;
                // j walks down from hi - 4 to lo. Each fmap[j] slides right in steps of 4 past
                // entries with smaller keys, keeping the stride-4 subsequences to the right of j
                // sorted.
                j = hi - 4;
                if (j >= i)
                {
                    // i is set one below lo so that the do-while stops right after handling j ==
                    // lo.
                    i = i - 1;
                    do
                    {
                        tmp = (uint)fmap.GetData(j);
                        // The key of an entry is eclass at the index stored in fmap, so only fmap
                        // is reordered and eclass is only read.
                        ec_tmp = eclass.GetData((int)((uint)tmp));
                        fmap_i = j + 4;
                        while (fmap_i <= hi && ec_tmp > eclass.GetData((int)((uint)fmap.GetData(fmap_i))))
                        {
                            fmap.SetData(fmap.GetData(fmap_i), fmap_i - 4);
                            fmap_i = fmap_i + 4;
                        }
                        // Drops the saved entry into the gap left by the shifts.
                        fmap.SetData(tmp, fmap_i - 4);
                        j = j - 1;
                    } while (j != i);
                }
            }
            // Final stride-1 insertion pass over the whole range. For keys 3,1,2: j = lo+1 leaves
            // 1 before 2, then j = lo slides 3 past both, giving 1,2,3.
            i = lo;
            j = hi - 1;
            if (j >= i)
            {
                i = i - 1;
                do
                {
                    tmp = (uint)fmap.GetData(j);
                    ec_tmp = eclass.GetData((int)((uint)tmp));
                    fmap_i = j + 1;
                    while (fmap_i <= hi && ec_tmp > eclass.GetData((int)((uint)fmap.GetData(fmap_i))))
                    {
                        fmap.SetData(fmap.GetData(fmap_i), fmap_i - 1);
                        fmap_i = fmap_i + 1;
                    }
                    fmap.SetData(tmp, fmap_i - 1);
                    j = j - 1;
                } while (j != i);
            }
        }

        internal static void fswap(
            ref int zz1,
            ref int zz2)
        {
            // Exchanges two ints. Callers copy fmap entries into locals, swap them, then write
            // both back.
            int zztmp = zz1;
            zz1 = zz2;
            zz2 = zztmp;
        }

        internal static void fvswap(
            int zzp1,
            int zzp2,
            int zzn,
            TSBUInt32Array fmap)
        {
            // Swaps, pair by pair, the zzn entries starting at zzp1 with the zzn entries starting
            // at zzp2; nothing changes when zzn is 0. fallbackQSort3 uses it to move the
            // pivot-equal blocks from the range ends into the middle.
            int yyp1 = zzp1;
            int yyp2 = zzp2;
            int yyn = zzn;
            while (yyn > 0)
            {
                int swapFmapYYp11 = (int)fmap.GetData(yyp1);
                int swapFmapYYp21 = (int)fmap.GetData(yyp2);
                fswap(ref swapFmapYYp11, ref swapFmapYYp21);
                fmap.SetData((uint)swapFmapYYp11, yyp1);
                fmap.SetData((uint)swapFmapYYp21, yyp2);
                yyp1 = yyp1 + 1;
                yyp2 = yyp2 + 1;
                yyn = yyn - 1;
            }
        }

        internal static int fmin(int a, int b)
        {
            int fminReturn_;
            if (a < b)
                fminReturn_ = a;
            else
                fminReturn_ = b;
            return fminReturn_;
        }

        internal static void fpush(
            int lz,
            int hz,
            ref int[] stackLo,
            ref int[] stackHi,
            ref int sp)
        {
            // There is no bound check here. fallbackQSort3 instead asserts that sp is below
            // FALLBACK_QSORT_STACK_SIZE at the top of each loop pass.
            stackLo[sp] = lz;
            stackHi[sp] = hz;
            sp++;
        }

        internal static void fpop(
            ref int lz,
            ref int hz,
            ref int[] stackLo,
            ref int[] stackHi,
            ref int sp)
        {
            // sp counts the used slots, so it is decremented first to reach the top entry. Callers
            // must only pop while sp > 0.
            sp--;
            lz = stackLo[sp];
            hz = stackHi[sp];
        }

        internal static void fallbackQSort3(
            TSBUInt32Array fmap,
            TSBUInt32Array eclass,
            int loSt, int hiSt)
        {
            // ltLo and gtHi mark the inner ends of the pivot-equal blocks gathered at each side;
            // unLo and unHi bound the part not yet scanned.
            int lo = 0, hi = 0, unLo, ltLo, unHi, gtHi, n, m;
            uint med;
            int[] stackLo = new int[FALLBACK_QSORT_STACK_SIZE + 1], // Referenced by fpop, fpush with stackLo as an input.
                stackHi = new int[FALLBACK_QSORT_STACK_SIZE + 1]; // Referenced by fpop, fpush with stackHi as an input.
            int sp = 0;
            uint r = 0;
            int zztmp1, zztmp2;

            // The whole range starts as the only pending job. The loop ends once every pushed
            // sub-range has been handled.
            fpush(loSt, hiSt, ref stackLo, ref stackHi, ref sp);

            while (sp > 0)
            {
                // Each pass can push two jobs after one pop, so the stack can grow; this check
                // stops with code 1004 before it overflows.
                SBBzlib.__Global.AssertH(sp < FALLBACK_QSORT_STACK_SIZE, 1004);

                fpop(ref lo, ref hi, ref stackLo, ref stackHi, ref sp);

                // Ranges with hi - lo below 10 go to insertion sort.
                if ((hi - lo) < FALLBACK_QSORT_SMALL_THRESH)
                {
                    fallbackSimpleSort(fmap, eclass, lo, hi);
                    continue;
                }

                // Random partitioning.  Median of 3 sometimes fails to
                // avoid bad cases.  Median of 9 seems to help but
                // looks rather expensive.  This too seems to work but
                // is cheaper.  Guidance for the magic constants
                // 7621 and 32768 is taken from Sedgewick's algorithms
                // book, chapter 35.
                r = ((r * 7621) + 1) % 32768;
                // The generator value mod 3 picks lo, the middle or hi as the pivot position.
                // Starting from r = 0, r becomes 1 and 1 % 3 = 1 picks the middle; next r = 7622,
                // and 7622 % 3 = 2 picks hi.
                int yyr2 = (int)(r % 3);
                if (yyr2 == 0)
                    med = eclass.GetData((int)fmap.GetData(lo));
                else
                    if (yyr2 == 1)
                    med = eclass.GetData((int)fmap.GetData((lo + hi) >> 1));
                else
                    med = eclass.GetData((int)fmap.GetData(hi));

                // Layout during the scan: [lo, ltLo) equals med, [ltLo, unLo) is less, (unHi,
                // gtHi] is greater, (gtHi, hi] equals med.
                unLo = ltLo = lo;
                unHi = gtHi = hi;

                while (true)
                {
                    // Left scan. Equal keys are swapped into the left equal block, smaller keys
                    // are skipped, and the first larger key stops the scan.
                    while (true)
                    {
                        if (unLo > unHi)
                            break;
                        n = (int)(eclass.GetData((int)fmap.GetData(unLo))) - (int)med;
                        if (n == 0)
                        {
                            zztmp1 = (int)fmap.GetData(unLo);
                            zztmp2 = (int)fmap.GetData(ltLo);
                            fswap(ref zztmp1, ref zztmp2);
                            fmap.SetData((uint)zztmp1, unLo);
                            fmap.SetData((uint)zztmp2, ltLo);
                            ltLo = ltLo + 1;
                            unLo = unLo + 1;
                            continue;
                        }
                        if (n > 0) break;
                        unLo = unLo + 1;
                    }

                    // Right scan, mirroring the left one. Equal keys go to the right equal block,
                    // larger keys are skipped, and the first smaller key stops it.
                    while (true)
                    {
                        if (unLo > unHi)
                            break;
                        n = (int)(eclass.GetData((int)fmap.GetData(unHi))) - (int)med;
                        if (n == 0)
                        {
                            zztmp1 = (int)fmap.GetData(unHi);
                            zztmp2 = (int)fmap.GetData(gtHi);
                            fswap(ref zztmp1, ref zztmp2);
                            fmap.SetData((uint)zztmp1, unHi);
                            fmap.SetData((uint)zztmp2, gtHi);
                            gtHi = gtHi - 1;
                            unHi = unHi - 1;
                            continue;
                        }
                        if (n < 0) break;
                        unHi = unHi - 1;
                    }

                    // The scans have crossed, so every entry is classified.
                    if (unLo > unHi)
                        break;

                    // fmap[unLo] is greater than med and fmap[unHi] is less, so swapping them lets
                    // both scans continue.
                    zztmp1 = (int)fmap.GetData(unLo);
                    zztmp2 = (int)fmap.GetData(unHi);
                    fswap(ref zztmp1, ref zztmp2);
                    fmap.SetData((uint)zztmp1, unLo);
                    fmap.SetData((uint)zztmp2, unHi);
                    unLo = unLo + 1;
                    unHi = unHi - 1;
                }

                SBBzlib.__Global.AssertD(unHi == unLo - 1, "fallbackQSort3(2)");

                // There are no less or greater entries, so the whole range holds one key and is
                // already in order.
                if (gtHi < ltLo)
                    continue;

                // Moves the left equal block to just before the greater part by swapping it with
                // the tail of the less part. Only min(equal count, less count) entries need
                // exchanging.
                n = fmin(ltLo - lo, unLo - ltLo);
                fvswap(lo, unLo - n, n, fmap);

                // Does the same for the right equal block, swapping it with the head of the
                // greater part.
                m = fmin(hi - gtHi, gtHi - unHi);
                fvswap(unLo, hi - m + 1, m, fmap);

                // n becomes the last index of the less part and m the first index of the greater
                // part. The equal keys between them are in their final place and are not pushed.
                n = lo + unLo - ltLo - 1;
                m = hi - (gtHi - unHi) + 1;

                // The larger part is pushed first, so the smaller one is popped next, which keeps
                // stack depth near the logarithm of the range size.
                if ((n - lo) > (hi - m))
                {
                    fpush(lo, n, ref stackLo, ref stackHi, ref sp);
                    fpush(m, hi, ref stackLo, ref stackHi, ref sp);
                }
                else
                {
                    fpush(m, hi, ref stackLo, ref stackHi, ref sp);
                    fpush(lo, n, ref stackLo, ref stackHi, ref sp);
                }
            }

            SBUtils.__Global.ReleaseArray(ref stackLo);
            SBUtils.__Global.ReleaseArray(ref stackHi);
        }

        internal static bool mainGtU(
            uint i1, uint i2,
            TSBByteonUInt32Array block,
            TSBUInt16onUInt32Array quadrant,
            uint nblock,
            ref int budget)
        {
            // Returns true when the rotation starting at i1 sorts after the one at i2. The two
            // positions must differ, since equal ones would match all the way round.
            SBBzlib.__Global.AssertD((i1 != i2), "mainGtU");

            // The first twelve bytes are compared inline, with no wrapping and no quadrant check;
            // the first differing byte decides.
            byte c1 = block.GetData((int)i1);
            byte c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            c1 = block.GetData((int)i1);
            c2 = block.GetData((int)i2);
            if (c1 != c2) return (c1 > c2);
            i1 = i1 + 1; i2 = i2 + 1;

            // k starts at nblock + 8 and drops by 8 per pass, so the loop runs (nblock + 8) / 8 +
            // 1 times. For nblock 16, k goes 24, 16, 8, 0, -8: four passes over 32 bytes, enough
            // to cover a full rotation.
            int k = (int)(nblock + 8);

            do
            {
                // From here on, each byte comparison is followed by a comparison of the quadrant
                // values at the same indices, which can break ties when bytes match.
                c1 = block.GetData((int)i1);
                c2 = block.GetData((int)i2);
                if (c1 != c2) return (c1 > c2);
                ushort s1 = quadrant.GetData((int)i1);
                ushort s2 = quadrant.GetData((int)i2);
                if (s1 != s2) return (s1 > s2);
                i1 = i1 + 1; i2 = i2 + 1;

                c1 = block.GetData((int)i1);
                c2 = block.GetData((int)i2);
                if (c1 != c2) return (c1 > c2);
                s1 = quadrant.GetData((int)i1);
                s2 = quadrant.GetData((int)i2);
                if (s1 != s2) return (s1 > s2);
                i1 = i1 + 1; i2 = i2 + 1;

                c1 = block.GetData((int)i1);
                c2 = block.GetData((int)i2);
                if (c1 != c2) return (c1 > c2);
                s1 = quadrant.GetData((int)i1);
                s2 = quadrant.GetData((int)i2);
                if (s1 != s2) return (s1 > s2);
                i1 = i1 + 1; i2 = i2 + 1;

                c1 = block.GetData((int)i1);
                c2 = block.GetData((int)i2);
                if (c1 != c2) return (c1 > c2);
                s1 = quadrant.GetData((int)i1);
                s2 = quadrant.GetData((int)i2);
                if (s1 != s2) return (s1 > s2);
                i1 = i1 + 1; i2 = i2 + 1;

                c1 = block.GetData((int)i1);
                c2 = block.GetData((int)i2);
                if (c1 != c2) return (c1 > c2);
                s1 = quadrant.GetData((int)i1);
                s2 = quadrant.GetData((int)i2);
                if (s1 != s2) return (s1 > s2);
                i1 = i1 + 1; i2 = i2 + 1;

                c1 = block.GetData((int)i1);
                c2 = block.GetData((int)i2);
                if (c1 != c2) return (c1 > c2);
                s1 = quadrant.GetData((int)i1);
                s2 = quadrant.GetData((int)i2);
                if (s1 != s2) return (s1 > s2);
                i1 = i1 + 1; i2 = i2 + 1;

                c1 = block.GetData((int)i1);
                c2 = block.GetData((int)i2);
                if (c1 != c2) return (c1 > c2);
                s1 = quadrant.GetData((int)i1);
                s2 = quadrant.GetData((int)i2);
                if (s1 != s2) return (s1 > s2);
                i1 = i1 + 1; i2 = i2 + 1;

                c1 = block.GetData((int)i1);
                c2 = block.GetData((int)i2);
                if (c1 != c2) return (c1 > c2);
                s1 = quadrant.GetData((int)i1);
                s2 = quadrant.GetData((int)i2);
                if (s1 != s2) return (s1 > s2);
                i1 = i1 + 1; i2 = i2 + 1;

                // Indices wrap only here, after eight steps, so reads run past nblock before
                // wrapping. The block and quadrant data must be readable beyond it.
                if (i1 >= nblock) i1 -= nblock;
                if (i2 >= nblock) i2 -= nblock;

                k -= 8;
                // Each eight-byte pass costs one unit of the caller's budget. A negative budget is
                // what makes the callers abandon the main sort.
                budget = budget - 1;
            }
            while (k >= 0);

            // Every compared position matched for a whole rotation, so i1 is not greater.
            return false;
        }

        internal static void mainSimpleSort(
            TSBUInt32ArrayPointer ptr,
            TSBByteonUInt32Array block,
            TSBUInt16onUInt32Array quadrant,
            int nblock,
            int lo, int hi, int d,
            ref int budget)
        {
            // Shell sort of ptr[lo..hi], ordered by the rotations at ptr[x] + d, with mainGtU as
            // the comparison.
            int bigN = hi - lo + 1;
            if (bigN < 2)
                return;

            int hp = 0;

            // Picks the largest increment in incs (1, 4, 13, 40, ..., each 3h + 1) that is below
            // bigN. For bigN = 2, incs[0] = 1 moves hp to 1, incs[1] = 4 stops the loop, and hp
            // drops back to 0, so only h = 1 is used.
            while (incs[hp] < bigN)
                hp = hp + 1;
            hp = hp - 1;

            int h;
            uint vd;
            int j;
            int zij;
            int zHj;

            while (hp >= 0)
            {
                h = incs[hp];

                // Each pass of the for loop does three insertions, bumping i by hand between them;
                // the loop header's i++ gives the third step.
                for (int i = lo + h; i <= hi; i++)
                {
                    vd = ptr.GetData(i);
                    j = i;
                    while (true)
                    {
                        // Compares the entry h places back with the one being inserted, both
                        // offset by depth d.
                        zij = (int)ptr.GetData(j - h) + d;
                        zHj = (int)vd + d;
                        if (!mainGtU((uint)zij, (uint)zHj, block, quadrant, (uint)nblock, ref budget))
                            break;
                        ptr.SetData(ptr.GetData(j - h), j);
                        j = j - h;
                        // Stops once j lies in the first h slots of the range, where no element
                        // exists h places back.
                        if (j <= (lo + h - 1))
                            break;
                    }
                    ptr.SetData(vd, j);

                    i++;
                    if (i > hi)
                        break;

                    vd = ptr.GetData(i);
                    j = i;
                    while (true)
                    {
                        zij = (int)ptr.GetData(j - h) + d;
                        zHj = (int)vd + d;
                        if (!mainGtU((uint)zij, (uint)zHj, block, quadrant, (uint)nblock, ref budget))
                            break;
                        ptr.SetData(ptr.GetData(j - h), j);
                        j = j - h;
                        if (j <= (lo + h - 1))
                            break;
                    }
                    ptr.SetData(vd, j);

                    i++;
                    if (i > hi)
                        break;

                    vd = ptr.GetData(i);
                    j = i;
                    while (true)
                    {
                        zij = (int)ptr.GetData(j - h) + d;
                        zHj = (int)vd + d;
                        if (!mainGtU((uint)zij, (uint)zHj, block, quadrant, (uint)nblock, ref budget))
                            break;
                        ptr.SetData(ptr.GetData(j - h), j);
                        j = j - h;
                        if (j <= (lo + h - 1))
                            break;
                    }
                    ptr.SetData(vd, j);

                    // The budget is checked once per three insertions. On a negative budget the
                    // range is left partly sorted, and mainQSort3 returns at once as well.
                    if (budget < 0)
                        return;
                }
                hp = hp - 1;
            }
        }

        internal static void mainQSort3(
            TSBUInt32ArrayPointer ptr,
            TSBByteonUInt32Array block,
            TSBUInt16onUInt32Array quadrant,
            int nblock,
            int loSt, int hiSt, int dSt,
            ref int budget)
        {
            // Explicit stacks of pending (lo, hi, d) jobs; each partition pushes up to three jobs.
            int[] stackLo = new int[MAIN_QSORT_STACK_SIZE + 1];
            int[] stackHi = new int[MAIN_QSORT_STACK_SIZE + 1];

            int lo = 0, hi = 0, d = 0, unLo, ltLo, unHi, gtHi, n, m, med;
            int[] stackD = new int[MAIN_QSORT_STACK_SIZE + 1];

            // Scratch slots for the three sub-ranges of one partition, ordered by size before they
            // are pushed.
            int[] nextLo = new int[3];
            int[] nextHi = new int[3];
            int[] nextD = new int[3];

            int sp = 0;
            int zztmp1, zztmp2;
            byte zn1, zn2, zn3;
            mpush((uint)loSt, (uint)hiSt, (uint)dSt, stackLo, ref sp, stackHi, stackD);

            while (sp > 0)
            {
                SBBzlib.__Global.AssertH(sp < MAIN_QSORT_STACK_SIZE, 1001);

                mpop(ref lo, ref hi, ref d, ref sp, stackLo, stackHi, stackD);

                // Small ranges, and ranges whose common prefix already passes 14 bytes, are
                // finished by shell sort; a negative budget then aborts the whole sort.
                if ((hi - lo) < MAIN_QSORT_SMALL_THRESH ||
                    d > MAIN_QSORT_DEPTH_THRESH)
                {
                    mainSimpleSort(ptr, block, quadrant, nblock, lo, hi, d, ref budget);
                    if (budget < 0)
                        return;
                    continue;
                }

                // The pivot is the median of the bytes at depth d for the first, last and middle
                // entries.
                zn1 = block.GetData((int)ptr.GetData(lo) + d);
                zn2 = block.GetData((int)ptr.GetData(hi) + d);
                zn3 = block.GetData((int)ptr.GetData((lo + hi) >> 1) + d);
                med = mmed3(zn1, zn2, zn3);

                block.SetData(zn1, (int)ptr.GetData(lo) + d);
                block.SetData(zn2, (int)ptr.GetData(hi) + d);
                block.SetData(zn3, (int)ptr.GetData((lo + hi) >> 1) + d);

                // Same four-region layout as fallbackQSort3, keyed on the byte at depth d.
                unLo = ltLo = lo;
                unHi = gtHi = hi;

                while (true)
                {
                    while (true)
                    {
                        if (unLo > unHi)
                            break;

                        // The byte is widened to int, so the plain subtraction gives a negative,
                        // zero or positive n.
                        n = block.GetData((int)ptr.GetData(unLo) + d) - med;

                        if (n == 0)
                        {
                            zztmp1 = (int)ptr.GetData(unLo);
                            zztmp2 = (int)ptr.GetData(ltLo);
                            mswap(ref zztmp1, ref zztmp2);
                            ((TSBArrayPointer)ptr).SetData(zztmp1, unLo);
                            ((TSBArrayPointer)ptr).SetData(zztmp2, ltLo);
                            ltLo = ltLo + 1;
                            unLo = unLo + 1;
                            continue;
                        }
                        if (n > 0)
                            break;

                        unLo = unLo + 1;
                    }

                    while (true)
                    {
                        if (unLo > unHi)
                            break;

                        n = block.GetData((int)ptr.GetData(unHi) + d) - med;

                        if (n == 0)
                        {
                            zztmp1 = (int)ptr.GetData(unHi);
                            zztmp2 = (int)ptr.GetData(gtHi);
                            mswap(ref zztmp1, ref zztmp2);
                            ((TSBArrayPointer)ptr).SetData(zztmp1, unHi);
                            ((TSBArrayPointer)ptr).SetData(zztmp2, gtHi);
                            gtHi = gtHi - 1;
                            unHi = unHi - 1;
                        }
                        else
                            if (n < 0)
                            break;
                        else
                            unHi = unHi - 1;
                    }

                    if (unLo > unHi)
                        break;

                    zztmp1 = (int)ptr.GetData(unLo);
                    zztmp2 = (int)ptr.GetData(unHi);
                    mswap(ref zztmp1, ref zztmp2);
                    ((TSBArrayPointer)ptr).SetData(zztmp1, unLo);
                    ((TSBArrayPointer)ptr).SetData(zztmp2, unHi);
                    unLo = unLo + 1;
                    unHi = unHi - 1;
                }

                SBBzlib.__Global.AssertD(unHi == unLo - 1, "mainQSort3(2)");

                // Every entry has the same byte at depth d, so the same range is retried one byte
                // deeper instead of being split.
                if (gtHi < ltLo)
                {
                    mpush((uint)lo, (uint)hi, (uint)(d + 1), stackLo, ref sp, stackHi, stackD);
                    continue;
                }

                // Moves both equal blocks from the ends into the middle, as in fallbackQSort3.
                n = mmin(ltLo - lo, unLo - ltLo);
                mvswap(lo, unLo - n, n, ptr);
                m = mmin(hi - gtHi, gtHi - unHi);
                mvswap(unLo, hi - m + 1, m, ptr);

                n = lo + unLo - ltLo - 1;
                m = hi - (gtHi - unHi) + 1;

                // The less and greater parts keep depth d, while the equal middle still has to be
                // compared from d + 1.
                nextLo[0] = lo; nextHi[0] = n; nextD[0] = d;
                nextLo[1] = m; nextHi[1] = hi; nextD[1] = d;
                nextLo[2] = n + 1; nextHi[2] = m - 1; nextD[2] = d + 1;

                // Three compare-and-swap steps sort the jobs by size, largest first; the asserts
                // below confirm that order.
                if (mnextsize((uint)0, nextHi, nextLo) < mnextsize((uint)1, nextHi, nextLo))
                    mnextswap((uint)0, (uint)1, nextLo, nextHi, nextD);

                if (mnextsize((uint)1, nextHi, nextLo) < mnextsize((uint)2, nextHi, nextLo))
                    mnextswap((uint)1, (uint)2, nextLo, nextHi, nextD);

                if (mnextsize((uint)0, nextHi, nextLo) < mnextsize((uint)1, nextHi, nextLo))
                    mnextswap((uint)0, (uint)1, nextLo, nextHi, nextD);

                SBBzlib.__Global.AssertD(mnextsize((uint)0, nextHi, nextLo) >= mnextsize((uint)1, nextHi, nextLo), "mainQSort3(8)");
                SBBzlib.__Global.AssertD(mnextsize((uint)1, nextHi, nextLo) >= mnextsize((uint)2, nextHi, nextLo), "mainQSort3(9)");

                // The largest job is pushed first, so the smallest is popped next, which keeps the
                // stack shallow.
                mpush((uint)nextLo[0], (uint)nextHi[0], (uint)nextD[0], stackLo, ref sp, stackHi, stackD);
                mpush((uint)nextLo[1], (uint)nextHi[1], (uint)nextD[1], stackLo, ref sp, stackHi, stackD);
                mpush((uint)nextLo[2], (uint)nextHi[2], (uint)nextD[2], stackLo, ref sp, stackHi, stackD);
            }
        }

        internal static void BZ2_blockSort(EState s)
        {
            TSBUInt32ArrayPointer ptr = s.ptr;
            TSBByteonUInt32Array block = s.block;
            TSBUInt32Array ftab = s.ftab;
            int nblock = s.nblock;
            int verb = s.verbosity;
            int wfact = s.workFactor;

            // quadrant is a 16-bit view over the same base array as block. Setting its Offset
            // below places it past the block data, and it is freed at the end of this method.
            TSBUInt16onUInt32Array quadrant = new TSBUInt16onUInt32Array(block.Base_Array, "block.Base_Array");
            int qzfa;
            int zbigN, zhp, zj;

            // Blocks under 10000 bytes always use fallbackSort, with no budget involved.
            if (nblock < 10000)
            {
                fallbackSort(s.arr1, s.arr2, ftab, nblock, verb);
            }
            else
            {
                // The quadrant starts nblock + 34 units into the shared array, rounded up to an
                // even number: nblock 10001 gives 10035, then 10036.
                qzfa = nblock + 34;
                if ((qzfa & 0x1) != 0)
                    qzfa++;
                quadrant.Offset = qzfa;

                // workFactor is clamped to the range 1..100.
                if (wfact < 1) wfact = 1;
                if (wfact > 100) wfact = 100;

                // The budget is nblock times (wfact - 1) / 3, using integer division. With wfact
                // 30 and nblock 100000, 29 / 3 = 9 and the budget is 900000; any wfact from 1 to 3
                // gives a budget of 0.
                zbigN = nblock * ((wfact - 1) / 3);
                zj = zbigN;

                mainSort(ptr, block, quadrant, ftab, nblock, verb, ref zj);

                // mainSort drove the budget negative through too many costly comparisons, so the
                // block is sorted again from scratch with fallbackSort.
                if (zj < 0)
                {
                    fallbackSort(s.arr1, s.arr2, ftab, nblock, verb);
                }
            }

            // origPtr becomes the first index in s.ptr whose entry is 0, the sorted slot of the
            // rotation that starts at the block's first byte; -1 means not found yet.
            s.origPtr = -1;
            zbigN = (int)s.nblock - 1;
            zhp = 0;
            if (zhp <= zbigN)
            {
                zbigN++;
                do
                {
                    if (ptr.GetData(zhp) == 0)
                    {
                        s.origPtr = zhp;
                        break;
                    }
                    zhp = zhp + 1;
                } while (zhp != zbigN);
            }

            // FreeAndNil takes an object by reference, so quadrant passes through a local of type
            // object and is cast back afterwards.
            object dummy = quadrant;
            SBUtils.__Global.FreeAndNil(ref dummy);
            quadrant = (TSBUInt16onUInt32Array)dummy;

            // Stops with code 1003 if no sorted position holds 0.
            SBBzlib.__Global.AssertH(s.origPtr != -1, 1003);
        }

        internal static void BZ2_bsInitWrite(
            EState s)
        {
            // Resets both bit-writer fields that bsW works on, so a block's output starts from an
            // empty buffer.
            s.bsLive = 0;
            s.bsBuff = 0;
        }

        internal static void bsPutUInt32(
            EState s,
            uint u)
        {
            // Writes the value most significant byte first: 0x01020304 goes out as 01, 02, 03, 04.
            bsW(s, 8, (u >> 24) & 0xffu);
            bsW(s, 8, (u >> 16) & 0xffu);
            bsW(s, 8, (u >> 8) & 0xffu);
            bsW(s, 8, u & 0xffu);
        }

        internal static void bsPutUChar(
            EState s,
            byte c)
        {
            bsW(s, 8, c);
        }

        internal static void makeMaps_e(
            EState s)
        {
            int i;
            // Gives each byte value marked in inUse the next compact code, in increasing byte
            // order. If only bytes 97 and 99 occur, unseqToSeq[97] = 0, unseqToSeq[99] = 1 and
            // nInUse = 2; entries for unused bytes are left untouched.
            s.nInUse = 0;
            int iMax = 255;
            i = 0;
            // The i <= iMax guard with a do-while ending at iMax + 1 makes a counted loop over
            // 0..255.
            if (i <= iMax)
            {
                iMax++;
                do
                {
                    if (s.inUse[i])
                    {
                        s.unseqToSeq[i] = (byte)s.nInUse;
                        s.nInUse = s.nInUse + 1;
                    }
                    i++;
                } while (i != iMax);
            }
        }

        internal static void generateMTFValues(
            EState s)
        {
            TSBUInt32ArrayPointer ptr = s.ptr;
            TSBByteonUInt32Array block = s.block;
            TSBUInt16onUInt32Array mtfv = s.mtfv;

            // yy is the move-to-front list of compact codes; its 257 slots cover up to 256
            // symbols.
            TSBByteArray yy = new TSBByteArray(257);
            TSBByteArrayPointer yyPtr = new TSBByteArrayPointer(yy, "yy");

            makeMaps_e(s);
            // Output alphabet: 0 and 1 encode run lengths, 2..nInUse stand for list positions
            // 1..nInUse-1, and EOB = nInUse + 1 ends the block.
            int EOB = s.nInUse + 1;
            int i, j, ii, yyj;
            byte tmp, yyjn, yyPtr_tmp;

            // mtfFreq is cleared for every output symbol from 0 to EOB inclusive.
            i = EOB;
            int iMax = i;
            i = 0;
            if (i <= iMax)
            {
                iMax++;
                do
                {
                    s.mtfFreq[i] = 0;
                    i = i + 1;
                } while (i != iMax);
            }

            // j counts the current run of symbols equal to the front of yy, and mtfv_i is the next
            // write slot in mtfv.
            j = 0;
            int mtfv_i = 0;

            // The list starts as the identity, with code c at position c.
            iMax = s.nInUse - 1;
            i = 0;
            if (i <= iMax)
            {
                iMax++;
                do
                {
                    yy.SetData((byte)i, i);
                    i = i + 1;
                } while (i != iMax);
            }

            iMax = s.nblock - 1;
            i = 0;
            if (i <= iMax)
            {
                iMax++;
                do
                {
                    // The number of symbols written never exceeds the number of sorted positions
                    // consumed so far.
                    SBBzlib.__Global.AssertD(mtfv_i <= i, "generateMTFValues(1)");
                    // The output byte for sorted slot i is the byte just before rotation start
                    // ptr[i], wrapping from 0 to nblock - 1.
                    ii = (int)ptr.GetData(i);
                    ii--;
                    if (ii < 0)
                        ii = ii + (int)s.nblock;

                    byte zj = s.unseqToSeq[block.GetData(ii)];
                    SBBzlib.__Global.AssertD(zj < s.nInUse, "generateMTFValues(2a)");

                    // Repeating the front symbol only lengthens the run; nothing is written yet.
                    if (yy.GetData(0) == zj)
                    {
                        j = j + 1;
                    }
                    else
                    {
                        // An open run of j repeats is flushed first, lowest digit first. Symbol 0
                        // counts 1 and symbol 1 counts 2 times the place value (1, 2, 4, ...). For
                        // j = 5: j becomes 4, which is even, so 0 is written; then j = (4 - 2) >>
                        // 1 = 1, which is odd, so 1 is written, and the loop stops. Check: 1·1 +
                        // 2·2 = 5.
                        if (j > 0)
                        {
                            j = j - 1;
                            while (true)
                            {
                                if ((j & 1) != 0)
                                {
                                    mtfv.SetData(1, mtfv_i);
                                    mtfv_i = mtfv_i + 1;
                                    s.mtfFreq[1] = s.mtfFreq[1] + 1;
                                }
                                else
                                {
                                    mtfv.SetData(0, mtfv_i);
                                    mtfv_i = mtfv_i + 1;
                                    s.mtfFreq[0] = s.mtfFreq[0] + 1;
                                };

                                if (j < 2)
                                    break;

                                j = (j - 2) >> 1;
                            }
                            j = 0;
                        }

                        // Move-to-front: starting at position 1, entries shift one slot right
                        // until zj is reached, then zj goes to position 0. With yy = c0, c1, c2
                        // and zj = c2: yy[1] takes c0, c1 moves to slot 2, the loop stops at
                        // offset 2, and yy becomes c2, c0, c1.
                        tmp = yy.GetData(1);
                        yy.SetData(yy.GetData(0), 1);
                        yyPtr.Offset = 1;
                        yyjn = zj;
                        while (yyjn != tmp)
                        {
                            yyPtr.IncOffset(1);
                            yyPtr_tmp = tmp;
                            tmp = yyPtr.GetAtPtr();
                            yyPtr.SetAtPtr(yyPtr_tmp);
                        }
                        yy.SetData(tmp, 0);
                        yyj = yyPtr.Offset;

                        // The offset found is at least 1, because position 0 was handled as a run.
                        // It is written as offset + 1 so it cannot collide with run symbols 0 and
                        // 1; offset 2 in the example above is written as 3.
                        mtfv.SetData((ushort)(yyj + 1), mtfv_i);
                        mtfv_i = mtfv_i + 1;
                        s.mtfFreq[yyj + 1]++;
                    }
                    i++;
                } while (i != iMax);
            }

            // Flushes a run still open at the end of the block, with the same encoding as above.
            if (j > 0)
            {
                j--;
                while (true)
                {
                    if ((j & 1) != 0)
                    {
                        mtfv.SetData(1, mtfv_i);
                        mtfv_i = mtfv_i + 1;
                        s.mtfFreq[1] = s.mtfFreq[1] + 1;
                    }
                    else
                    {
                        mtfv.SetData(0, mtfv_i);
                        mtfv_i = mtfv_i + 1;
                        s.mtfFreq[0] = s.mtfFreq[0] + 1;
                    };

                    if (j < 2)
                        break;

                    j = (j - 2) >> 1;
                }
            }

            // EOB closes the symbol list, and nMTF records how many symbols were written, EOB
            // included.
            mtfv.SetData((ushort)EOB, mtfv_i);
            mtfv_i = mtfv_i + 1;
            s.mtfFreq[EOB]++;

            s.nMTF = mtfv_i;

            // Uses the same release pattern through object locals as BZ2_blockSort.
            object dummy = yy;
            SBUtils.__Global.FreeAndNil(ref dummy);
            yy = (TSBByteArray)dummy;
            dummy = yyPtr;
            SBUtils.__Global.FreeAndNil(ref dummy);
            yyPtr = (TSBByteArrayPointer)dummy;
        }

        internal static void makeMaps_d(
            DState s)
        {
            // Inverse of makeMaps_e: seqToUnseq[k] holds the k-th byte value set in inUse. With
            // bytes 97 and 99 in use, seqToUnseq[0] = 97 and seqToUnseq[1] = 99.
            s.nInUse = 0;
            int i;
            int iMax = 255;
            i = 0;
            if (i <= iMax)
            {
                iMax++;
                do
                {
                    if (s.inUse[i])
                    {
                        s.seqToUnseq[s.nInUse] = (byte)i;
                        s.nInUse = s.nInUse + 1;
                    }
                    i++;
                } while (i != iMax);
            }
        }

        private static void setBH(int zz, TSBUInt32Array bhtab)
        {
            // Position zz is stored in word zz >> 5 of the bit table, at bit zz & 31; for zz = 37
            // that is word 1, bit 5.
            bhtab.SetData(bhtab.GetData(zz >> 5) | ((uint)(1 << (zz & 31))), zz >> 5);
        }

        private static void clearBH(int zz, TSBUInt32Array bhtab)
        {
            // Clears only that bit and keeps the other 31 bits in the word.
            bhtab.SetData(bhtab.GetData(zz >> 5) & (uint)~((1 << (zz & 31))), zz >> 5);
        }

        private static bool isSetBH(int zz, TSBUInt32Array bhtab)
        {
            return (bhtab.GetData(zz >> 5) & (uint)(1 << (zz & 31))) != 0;
        }

        /// <summary>
        /// Returns the whole 32-bit word holding zz's bit, so a caller can test 32 positions at
        /// once.
        /// </summary>
        private static uint wordBH(int zz, TSBUInt32Array bhtab)
        {
            return bhtab.GetData(zz >> 5);
        }

        private static int unalignedBH(int zz)
        {
            // Nonzero when zz does not fall on a word boundary of the bit table.
            return zz & 31;
        }

        private static void mswap(ref int zz1, ref int zz2)
        {
            int zztmp = zz1;
            zz1 = zz2;
            zz2 = zztmp;
        }

        private static void mvswap(
            int zzp1,
            int zzp2,
            int zzn,
            TSBUInt32ArrayPointer ptr
            )
        {
            // Swaps, pair by pair, zzn entries starting at zzp1 with zzn entries starting at zzp2
            // in ptr; this is the pointer-array counterpart of fvswap.
            int yyp1 = zzp1;
            int yyp2 = zzp2;
            int yyn = zzn;
            while (yyn > 0)
            {
                int yyp11 = (int)ptr.GetData(yyp1);
                int yyp21 = (int)ptr.GetData(yyp2);
                mswap(ref yyp11, ref yyp21);
                ((TSBArrayPointer)ptr).SetData(yyp11, yyp1);
                ((TSBArrayPointer)ptr).SetData(yyp21, yyp2);
                yyp1 = yyp1 + 1;
                yyp2 = yyp2 + 1;
                yyn = yyn - 1;
            }
        }

        private static byte mmed3(byte a, byte b, byte c)
        {
            // Median of three bytes. For a = 5, b = 2, c = 3: the first swap gives a = 2, b = 5; b
            // > c sets b = 3; a is not above 3, so 3 is returned.
            byte swap;
            if (a > b)
            {
                swap = a;
                a = b;
                b = swap;
            }
            if (b > c)
            {
                b = c;
                if (a > b)
                {
                    b = a;
                }
            }
            return b;
        }

        private static int mmin(int a, int b)
        {
            int mminReturn_;
            if (a < b)
                mminReturn_ = a;
            else
                mminReturn_ = b;
            return mminReturn_;
        }

        private static void mpush(
            uint lz, uint hz, uint dz,
            int[] stackLo, ref int sp,
            int[] stackHi,
            int[] stackD
        )
        {
            // There is no bounds check here; mainQSort3 asserts before each pop. Values arrive as
            // uint and are stored as int.
            stackLo[sp] = (int)lz;
            stackHi[sp] = (int)hz;
            stackD[sp] = (int)dz;
            sp = sp + 1;
        }

        private static void mpop(
            ref int lz, ref int hz, ref int dz,
            ref int sp,
            int[] stackLo,
            int[] stackHi,
            int[] stackD
        )
        {
            // Callers must only pop while sp > 0; the three fields come from the same slot.
            sp = sp - 1;
            lz = stackLo[sp];
            hz = stackHi[sp];
            dz = stackD[sp];
        }

        private static int mnextsize(uint az, int[] nextHi, int[] nextLo)
        {
            // Returns hi - lo, one less than the element count. It is only used to compare jobs,
            // so the offset has no effect.
            return nextHi[(int)az] - nextLo[(int)az];
        }

        private static void mnextswap(uint az, uint bz, int[] nextLo, int[] nextHi, int[] nextD)
        {
            int reg;
            // Swaps all three fields, so each job keeps its own lo, hi and depth together.
            reg = nextLo[(int)az]; nextLo[(int)az] = nextLo[(int)bz]; nextLo[(int)bz] = reg;
            reg = nextHi[(int)az]; nextHi[(int)az] = nextHi[(int)bz]; nextHi[(int)bz] = reg;
            reg = nextD[(int)az]; nextD[(int)az] = nextD[(int)bz]; nextD[(int)bz] = reg;
        }

        private static uint weightOf(uint zz0)
        {
            uint weightOfReturn_;
            // In the packed value, the upper 24 bits hold the weight and the low 8 bits hold a
            // tree depth.
            weightOfReturn_ = zz0 & 0xffffff00;
            return weightOfReturn_;
        }
        private static uint depthOf(uint zz1)
        {
            uint depthOfReturn_;
            depthOfReturn_ = zz1 & 0x000000ff;
            return depthOfReturn_;
        }
        private static uint myMax(uint zz2, uint zz3)
        {
            return SBBzip2Utils.__Global.IfThenUInt32((zz2 > zz3), zz2, zz3);
        }
        private static uint addWeights(uint zw1, uint zw2)
        {
            // + binds tighter than |, so the summed weights are ORed with 1 + the larger depth;
            // the summed weights have a zero low byte, so the OR places the depth there. Example:
            // 0x302 and 0x501 give 0x800 | 3 = 0x803.
            return weightOf(zw1) + weightOf(zw2) | 1u + myMax(depthOf(zw1), depthOf(zw2));
        }

        private static void upHeap(int z, int[] heap, int[] weight)
        {
            int zz, tmp;
            // Sifts heap[z] toward index 1 while its weight is below its parent's weight (the
            // parent is at zz >> 1). There is no zz > 1 check, so the loop stops at the root only
            // if heap[0] names an entry whose weight is no larger than any other.
            zz = z;
            tmp = heap[zz];
            while (weight[tmp] < weight[heap[zz >> 1]]) {
                heap[zz] = heap[zz >> 1];
                zz >>= 1;
            }
            heap[zz] = tmp;
        }
        private static void addCosts(int nn, ref ushort icv, TSBUInt16onUInt32Array mtfv, int gs, ref uint cost01, EState s, ref uint cost23, ref uint cost45)
        {
            // Reads the symbol at gs + nn, returns it through icv, and adds its three len_pack
            // columns to the three running costs.
            icv = mtfv.GetData(gs + nn);
            cost01 = cost01 + s.len_pack[(int)icv, 0];
            cost23 = cost23 + s.len_pack[(int)icv, 1];
            cost45 = cost45 + s.len_pack[(int)icv, 2];
        }
        private static void incRFreq(int nn, EState s, int bt, TSBUInt16onUInt32Array mtfv, int gs)
        {
            // Counts one more occurrence of the symbol at gs + nn in frequency table bt.
            s.rfreq[bt].SetData(s.rfreq[bt].GetData(mtfv.GetData(gs + nn)) + 1, mtfv.GetData(gs + nn));
        }
        private static void putCode(int nn, ref ushort mtfv_i, TSBUInt16onUInt32Array mtfv, int gs, EState s, TSBByteArray s_len_sel_selCtr, TSBInt32Array s_code_sel_selCtr)
        {
            // Looks up the bit length and code for the symbol at gs + nn in the given tables and
            // writes them through bsW; mtfv_i returns the symbol.
            mtfv_i = mtfv.GetData(gs + nn);
            bsW(s, s_len_sel_selCtr.GetData(mtfv_i), (uint)s_code_sel_selCtr.GetData(mtfv_i));
        }
        /// <summary>
        /// The low 16 bits go into ll16. The remaining high bits are stored separately through setLL4.
        /// </summary>
        private static void setLL(uint i, uint n, DState s)
        {
            // low 16 bits
            s.ll16.SetData((ushort)(n & 0xffff), (int)i);
            // high bits
            setLL4((int)i, (int)(n >> 16), s);
        }
        private static bool getSmall(ref int cccc, DState s)
        {
            bool getSmallReturn_ = false;
            // A tPos at or beyond 100000 * blockSize100k lies outside the block. The true result
            // reports this and leaves cccc and tPos unchanged.
            if ((s.tPos >= 100000u * s.blockSize100k))
            {
                getSmallReturn_ = true;
                return getSmallReturn_;
            }
            // The output byte comes from looking up tPos in cftab, and the next position comes
            // from the ll tables through getLL.
            cccc = SBBzlib.__Global.BZ2_indexIntoF((int)s.tPos, ref s.cftab);
            s.tPos = getLL((int)s.tPos, s);
            return getSmallReturn_;
        }
        private static bool getFast(ref int ccc, DState s)
        {
            bool getFastReturn_ = false;
            // Same range check as in getSmall.
            if ((s.tPos >= 100000u * s.blockSize100k))
            {
                getFastReturn_ = true;
                return getFastReturn_;
            }
            // Each tt entry packs the output byte in its low 8 bits and the next position above
            // them: entry 0x00012341 gives ccc = 0x41 and tPos = 0x123.
            s.tPos = s.tt.GetData((int)s.tPos);
            ccc = (int)(s.tPos & 0xff);
            s.tPos = s.tPos >> 8;
            return getFastReturn_;
        }
        private static void saveState(DState s, int i, int j, int t, int alphaSize, int nGroups, int nSelectors, int EOB, int groupNo, int groupPos, int nextSym, int nblockMAX, int nblock, int es, int N, int curr, int zt, int zn, int zvec, int zj, int gSel, int gMinlen, TSBInt32Array gLimit, TSBInt32Array gBase, TSBInt32Array gPerm)
        {
            // Copies each decoder local, including the three table references, into the matching
            // s.save_* field, so the values survive the return and can be reloaded on a later
            // call.
            s.save_i = i;
            s.save_j = j;
            s.save_t = t;
            s.save_alphaSize = alphaSize;
            s.save_nGroups = nGroups;
            s.save_nSelectors = nSelectors;
            s.save_EOB = EOB;
            s.save_groupNo = groupNo;
            s.save_groupPos = groupPos;
            s.save_nextSym = nextSym;
            s.save_nblockMAX = nblockMAX;
            s.save_nblock = nblock;
            s.save_es = es;
            s.save_N = N;
            s.save_curr = curr;
            s.save_zt = zt;
            s.save_zn = zn;
            s.save_zvec = zvec;
            s.save_zj = zj;
            s.save_gSel = gSel;
            s.save_gMinlen = gMinlen;
            s.save_gLimit = gLimit;
            s.save_gBase = gBase;
            s.save_gPerm = gPerm;
        }
    }
}
