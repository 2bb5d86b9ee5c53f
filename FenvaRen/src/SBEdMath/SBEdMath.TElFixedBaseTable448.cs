/*
 * Builds and caches precomputed multiples of a fixed GE448 base point so that multiplying that
 * point by a scalar can use table lookups. The constructor only converts the base point to
 * extensible and twisted-extensible forms. The three tables (a signed comb table with its
 * scalar-adjustment words, a table of odd multiples, and a table of successive doublings) are
 * built lazily by the Require methods, each under the global lock with a second check inside it.
 * Each Precompute method fills a local array and assigns it to its field only after a memory
 * barrier, so a thread that sees a non-empty field also sees finished entries. GetInstance and
 * GetGoldilocksInstance each hand out one shared object for their base point.
 */
namespace SBEdMath
{
using SBUtils;

[System.Runtime.InteropServices.ComVisibleAttribute(true)]public class TElFixedBaseTable448 : SBUtils.TSBDisposableBase
{
    /* TElFixedBaseTable448 - This class stores pre-derived values for fixed-base GE448 scalar multiplication. */

    protected internal SBEdMath.TSBGroupElement448_Affine FBasePoint;
    /// <summary>
    /// Set once in the constructor; the doubling table starts from this point.
    /// </summary>
    protected internal SBEdMath.TSBGroupElement448_Extensible FExtBasePoint;
    /// <summary>
    /// Twisted form derived from FExtBasePoint in the constructor; the comb and odd-multiple tables
    /// both start from it.
    /// </summary>
    protected internal SBEdMath.TSBGroupElement448_TwistedExtensible FTwExtBasePoint;

    /// <summary>
    /// Holds n&lt;&lt;(t-1) entries, one block of 2^(t-1) signed tooth combinations per comb index
    /// i, each scaled by its inverted Z so that the entry no longer carries a Z coordinate.
    /// </summary>
    protected internal SBEdMath.TSBGroupElement448_TwistedNiels[] FTwistedNielsTable;
    /// <summary>
    /// Two 14-word halves (28 words); PrecomputeTwistedFixedBase puts the order-reduced value of
    /// 2^(n*t*s)-1 in the half chosen by its parity.
    /// </summary>
    protected internal uint[] FScalarAdjustments;
    /// <summary>
    /// Entry k holds (2k+1) times the base point, so tbits = 5 gives 32 entries, from 1P to 63P.
    /// </summary>
    protected internal SBEdMath.TSBGroupElement448_TwistedNiels[] FWnaf;
    protected internal int FWnafBitsPre;

    /// <summary>
    /// FN, FT and FS record the comb parameters of the last accepted PrecomputeTwistedFixedBase
    /// call and are set before the table itself is built.
    /// </summary>
    protected internal int FN;
    protected internal int FT;
    protected internal int FS;
    /// <summary>
    /// Entry i is 2^i times the extensible base point, for i = 0 to 447.
    /// </summary>
    protected internal SBEdMath.TSBGroupElement448_Extensible[] FDoubleExtensibleTable;

    /// <summary>
    /// Double-checked lazy build: the lock-free test keeps the common case cheap, and the test
    /// repeated under the lock stops two threads from both building the table.
    /// </summary>
    protected internal void RequireTwistedFixedBase()
    {
        if (FTwistedNielsTable == null || FTwistedNielsTable.Length == 0)
        {
            /* The precomputed table does not exist yet, so we create it. */
            global::SBUtils.__Global.AcquireGlobalLock();
            try
            {
                if (FTwistedNielsTable == null || FTwistedNielsTable.Length == 0)
                {
                    // With n = 8, t = 4 and s = 14, n*t*s = 448 passes the size check and yields a
                    // 64-entry table; the returned value is discarded.
                    uint temp = (uint) PrecomputeTwistedFixedBase(8, 4, 14);
                }
            }
            finally
            {
                global::SBUtils.__Global.ReleaseGlobalLock();
            }
        }
    }

    protected internal void RequireTwistedFixedBaseWnaf()
    {
        if (FWnaf == null || FWnaf.Length == 0)
        {
            /* The precomputed table does not exist yet, so we create it */
            global::SBUtils.__Global.AcquireGlobalLock();
            try
            {
                if (FWnaf == null || FWnaf.Length == 0)
                {
                    // tbits = 5 asks for a 32-entry odd-multiple table; the result is ignored.
                    bool temp = PrecomputeTwistedFixedBaseWnaf(5);
                }
            }
            finally
            {
                global::SBUtils.__Global.ReleaseGlobalLock();
            }
        }
    }

    protected internal void RequireDoubleExtensibleTable()
    {
        if (FDoubleExtensibleTable == null || FDoubleExtensibleTable.Length == 0)
        {
            /* The precomputed table does not exist yet, so we create it */
            global::SBUtils.__Global.AcquireGlobalLock();
            try
            {
                if (FDoubleExtensibleTable == null || FDoubleExtensibleTable.Length == 0)
                {
                    PrecomputeDoubleExtensibleTable();
                }
            }
            finally
            {
                global::SBUtils.__Global.ReleaseGlobalLock();
            }
        }
    }

    /// <summary>
    /// Builds the signed comb table: for each of n blocks it sums t teeth P_k (each 2^s times the
    /// one before), then walks all 2^(t-1) sign patterns in Gray-code order so that each next entry
    /// needs only one addition or subtraction of 2·P_k.
    /// </summary>
    protected internal uint PrecomputeTwistedFixedBase(int n, int t, int s)
    {
        TSBGroupElement448_TwistedExtensible RunningSum = default(TSBGroupElement448_TwistedExtensible), Doubled = default(TSBGroupElement448_TwistedExtensible);
        TSBGroupElement448_TwistedProjectiveNiels nd = default(TSBGroupElement448_TwistedProjectiveNiels);
        uint[] rx = null;
        TSBFieldElement448 t1r = default(TSBFieldElement448);
        TSBGroupElement448_TwistedProjectiveNiels[] PointsAndDoubledPoints;
        TSBFieldElement448[] nr, ni;
        int rxlen, rxpos;
        uint ret;
        int i, j;
        int k, m;
        int last, kLast, mLast;
        int shift, bits, adj;
        // Rejected parameters return 0 before any field is touched, so an earlier table and
        // earlier FN, FT and FS values stay as they were.
        if (n < 1 || t < 1 || s < 1 || n * t * s < 446)
        {
            ret = 0;
            return ret;
        }

        uint[] tempconst = global::SBEdMath.__Global.G_Curve448_PrimeOrder.PrimeLow;
        int tempconst_Length = tempconst != null ? tempconst.Length : 0;
        // The group order must be initialised here because the Barrett reduction and the
        // adjustment step below read it.
        if (tempconst_Length == 0) { global::SBEdMath.__Global.InitializeCurve448Order(); };

        FN = n;
        FT = t;
        FS = s;
        global::SBEdMath.__Global.GE448_TwistedExtensible_Copy(ref RunningSum, FTwExtBasePoint);

        PointsAndDoubledPoints = new TSBGroupElement448_TwistedProjectiveNiels[t - 1];
        nr = new TSBFieldElement448[n << (t-1)];
        ni = new TSBFieldElement448[n << (t-1)];
        TSBGroupElement448_TwistedNiels[] tbl = new TSBGroupElement448_TwistedNiels[n << (t-1)];

        SBUtils.__Global.SetLength(ref FScalarAdjustments, 28);
        // One word more than n*t*s needs; for 448 bits this gives rxlen = 15.
        rxlen = n * t * s / 32 + 1;
        SBUtils.__Global.SetLength(ref rx, rxlen);
        rxpos = rxlen - 1;
        /*FOR*/
        shift = 0;
        if (shift <= rxpos)
        {
            rxpos++;
            do
            {
                rx[shift] = 0xffffffff;
                shift++;
            } while (shift != rxpos);
        }

        // After every word is set to all ones, adding 2^(n*t*s mod 32) to the top word wraps it,
        // leaving 2^(n*t*s)-1; for 448 the top word becomes 0xffffffff+1 = 0, giving 2^448-1.
        rx[rxlen - 1] = rx[rxlen - 1] + ((uint)1 << (int)(n * t * s % 32));

        global::SBEdMath.__Global.SC448_BarrettReduce(ref rx, rxlen, 0, global::SBEdMath.__Global.G_Curve448_PrimeOrder);

        // An odd reduced value is copied into words 14 to 27 and the even case into words 0 to 13;
        // adj then names the other half.
        bits = (int)(14 * (rx[0] & 1));

        adj = (int)(14 * (~rx[0] & 1));
        /*FOR*/
        shift = 0;
        do
        {
            FScalarAdjustments[bits + shift] = rx[shift];
            shift++;
        } while (shift != 14);

        // The other half is filled from rx and the low words of the order, and the order's top bit
        // is added back when PrimeShift is above zero.
        global::SBEdMath.__Global.SC448_SubNrExtPacked(ref FScalarAdjustments, adj, rx, 14, global::SBEdMath.__Global.G_Curve448_PrimeOrder.PrimeLow, global::SBEdMath.__Global.G_Curve448_PrimeOrder.LowWordsCount, 0xffffffff);
        if (global::SBEdMath.__Global.G_Curve448_PrimeOrder.PrimeShift > 0)
            FScalarAdjustments[adj + (int)global::SBEdMath.__Global.G_Curve448_PrimeOrder.WordsCount - 1] += (uint)1 << (int)global::SBEdMath.__Global.G_Curve448_PrimeOrder.PrimeShift;

        last = n - 1;
        /*FOR*/
        i = 0;
        if (i <= last)
        {
            last++;
            do
            {
                // For tooth k, Doubled collects the sum of teeth 0 to k, and RunningSum is then
                // advanced by s doublings to the next tooth.
                kLast = t - 1;
                /*FOR*/
                k = 0;
                if (k <= kLast)
                {
                    kLast++;
                    do
                    {
                        if (k > 0)
                        {
                            global::SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref nd, RunningSum);
                            global::SBEdMath.__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref Doubled, nd);
                        }
                        else
                        {
                            global::SBEdMath.__Global.GE448_TwistedExtensible_Copy(ref Doubled, RunningSum);
                        }

                        // The final tooth of the final block needs no further doublings, so the k
                        // loop stops here.
                        if (k == t - 1 && i == n - 1)
                            break;

                        global::SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref RunningSum);
                        // The first doubling gives 2·P_k, which is kept because flipping a tooth's
                        // sign means adding or subtracting twice that tooth.
                        if (k < t - 1)
                            global::SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref PointsAndDoubledPoints[k], RunningSum);

                        mLast = s - 2;
                        /*FOR*/
                        m = 0;
                        if (m <= mLast)
                        {
                            mLast++;
                            do
                            {
                                // These s-1 doublings plus the one above advance by 2^s; if s = 1
                                // this loop is skipped.
                                global::SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref RunningSum);
                                m++;
                            } while (m != mLast);
                        }

                        k++;
                    } while (k != kLast);
                }

                k = 0;
                do
                {
                    // j is the Gray code of k, so consecutive j values differ in exactly one bit.
                    j = k ^ (k >> 1);
                    // A set index bit means the matching tooth is added and a cleared bit means it
                    // is subtracted; for t = 4 and i = 0, j = 0 stores P0+P1+P2+P3 at index 7.
                    adj = ((i + 1) << (t - 1)) - 1 ^ j;
                    global::SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref nd, Doubled);
                    global::SBEdMath.__Global.GE448_TwistedNiels_Copy(ref tbl[adj], nd.N);
                    global::SBEdMath.__Global.FE448_Copy(ref nr[adj], nd.Z);

                    if (k >= (1 << (t - 1)) - 1)
                        break;

                    // The single bit that differs between the Gray codes of k and k+1, turned into
                    // its position by the loop below; for k = 0 the bit is 1 and the position is
                    // 0.
                    bits = k + 1 ^ (k + 1 >> 1) ^ j;

                    shift = 0;
                    while (bits > 1)
                    {
                        bits >>= 1;
                        shift++;
                    }

                    // If the tooth is currently negated, adding 2·P turns it positive, otherwise
                    // subtracting flips it negative; k = 0 to 1 subtracts 2·P0, giving
                    // -P0+P1+P2+P3 at index 6.
                    if ((j & (1 << shift)) > 0)
                        global::SBEdMath.__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref Doubled, PointsAndDoubledPoints[shift]);
                    else
                        global::SBEdMath.__Global.GE448_SubTwistedPNielsFromTwistedExtensible(ref Doubled, PointsAndDoubledPoints[shift]);

                    k++;
                } while (true);
                i++;
            } while (i != last);
        }

        // One batch inversion of all Z values takes the place of one inversion per entry; each A,
        // B and C is then multiplied by its inverse and fully reduced.
        global::SBEdMath.__Global.FE448_SimultaneousInvert(ref ni, nr, (n << (t - 1)));
        last = (n << (t-1)) - 1;
        /*FOR*/
        i = 0;
        if (i <= last)
        {
            last++;
            do
            {
                global::SBEdMath.__Global.FE448_Mul(ref t1r, tbl[i].A, ni[i]);
                global::SBEdMath.__Global.FE448_StrongReduce(ref t1r);
                global::SBEdMath.__Global.FE448_Copy(ref tbl[i].A, t1r);
                global::SBEdMath.__Global.FE448_Mul(ref t1r, tbl[i].B, ni[i]);
                global::SBEdMath.__Global.FE448_StrongReduce(ref t1r);
                global::SBEdMath.__Global.FE448_Copy(ref tbl[i].B, t1r);
                global::SBEdMath.__Global.FE448_Mul(ref t1r, tbl[i].C, ni[i]);
                global::SBEdMath.__Global.FE448_StrongReduce(ref t1r);
                global::SBEdMath.__Global.FE448_Copy(ref tbl[i].C, t1r);
                i++;
            } while (i != last);
        }

        // Entries must be visible to other threads before the lock-free check in
        // RequireTwistedFixedBase can see a non-empty table.
        System.Threading.Thread.MemoryBarrier();
        FTwistedNielsTable = tbl;

        // Returns the bitwise complement of FE448_IsZero applied to the first inverted Z; a
        // rejected parameter set returns 0 earlier.
        ret = ~global::SBEdMath.__Global.FE448_IsZero(ni[0]);
        return ret;
    }

    /// <summary>
    /// Builds the odd multiples P, 3P, 5P and so on by repeatedly adding 2P, then removes each
    /// entry's Z with one batch inversion as in the comb table; it always returns true.
    /// </summary>
    protected internal bool PrecomputeTwistedFixedBaseWnaf(int tbits)
    {
        SBEdMath.TSBGroupElement448_TwistedExtensible p = default(SBEdMath.TSBGroupElement448_TwistedExtensible);
        SBEdMath.TSBGroupElement448_TwistedProjectiveNiels pp = default(SBEdMath.TSBGroupElement448_TwistedProjectiveNiels);
        SBEdMath.TSBGroupElement448_TwistedProjectiveNiels d = default(SBEdMath.TSBGroupElement448_TwistedProjectiveNiels);
        SBEdMath.TSBFieldElement448 t1 = default(SBEdMath.TSBFieldElement448);
        SBEdMath.TSBFieldElement448[] rxa;
        int j, k;
        bool result;

        result = true;

        FWnafBitsPre = tbits;
        SBEdMath.TSBGroupElement448_TwistedNiels[] wnaf = new SBEdMath.TSBGroupElement448_TwistedNiels[1 << tbits];
        rxa = new SBEdMath.TSBFieldElement448[1 << tbits];
        SBEdMath.TSBFieldElement448[] rxd = new SBEdMath.TSBFieldElement448[1 << tbits];

        SBEdMath.__Global.GE448_TwistedExtensible_Copy(ref p, FTwExtBasePoint);

        SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref pp, p);
        SBEdMath.__Global.FE448_Copy(ref rxa[0], pp.Z);

        SBEdMath.__Global.GE448_TwistedNiels_Copy(ref wnaf[0], pp.N);
        if (tbits > 0)
        {
            SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref p);
            SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref d, p);

            // 2P is kept in d before p becomes 3P, because every later entry adds d to the one
            // before it.
            SBEdMath.__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref p, pp);
            SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref pp, p);
            SBEdMath.__Global.FE448_Copy(ref rxa[1], pp.Z);
            SBEdMath.__Global.GE448_TwistedNiels_Copy(ref wnaf[1], pp.N);
            j = (1 << tbits) - 1;
            k = 2;
            if (k <= j)
            {
                j++;
                do
                {
                    SBEdMath.__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref p, d);
                    SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref pp, p);
                    SBEdMath.__Global.FE448_Copy(ref rxa[k], pp.Z);
                    SBEdMath.__Global.GE448_TwistedNiels_Copy(ref wnaf[k], pp.N);
                    k++;
                } while (k != j);
            }
        }

        // Batch inversion of all 2^tbits Z values, reused to scale A, B and C of each entry.
        SBEdMath.__Global.FE448_SimultaneousInvert(ref rxd, rxa, (1 << tbits));
        j = (1 << tbits) - 1;
        k = 0;
        if (k <= j)
        {
            j++;
            do
            {
                SBEdMath.__Global.FE448_Mul(ref t1, wnaf[k].A, rxd[k]);
                SBEdMath.__Global.FE448_StrongReduce(ref t1);
                SBEdMath.__Global.FE448_Copy(ref wnaf[k].A, t1);
                SBEdMath.__Global.FE448_Mul(ref t1, wnaf[k].B, rxd[k]);
                SBEdMath.__Global.FE448_StrongReduce(ref t1);
                SBEdMath.__Global.FE448_Copy(ref wnaf[k].B, t1);
                SBEdMath.__Global.FE448_Mul(ref t1, wnaf[k].C, rxd[k]);
                SBEdMath.__Global.FE448_StrongReduce(ref t1);
                SBEdMath.__Global.FE448_Copy(ref wnaf[k].C, t1);
                k++;
            } while (k != j);
        }

        // Barrier before publishing, for the same reason as in the comb table build.
        System.Threading.Thread.MemoryBarrier();
        FWnaf = wnaf;
        return result;
    }

    /// <summary>
    /// Doubles the extensible base point 447 times, keeping every step, so tbl[i] = 2^i·B; it
    /// returns early if a table already exists.
    /// </summary>
    protected internal void PrecomputeDoubleExtensibleTable()
    {
        SBEdMath.TSBGroupElement448_Extensible t = default(SBEdMath.TSBGroupElement448_Extensible);
        if (FDoubleExtensibleTable != null && FDoubleExtensibleTable.Length > 0)
        {
            return;
        }

        SBEdMath.__Global.GE448_Extensible_Copy(ref t, FExtBasePoint);
        SBEdMath.TSBGroupElement448_Extensible[] tbl = new SBEdMath.TSBGroupElement448_Extensible[448];
        SBEdMath.__Global.GE448_Extensible_Copy(ref tbl[0], t);
        int c = tbl.Length;
        for (int i = 1; i < c; i++)
        {
            SBEdMath.__Global.GE448_DoubleExtensible(ref t);
            SBEdMath.__Global.GE448_Extensible_Copy(ref tbl[i], t);
        }
        System.Threading.Thread.MemoryBarrier();
        FDoubleExtensibleTable = tbl;

    }

    /// <summary>
    /// Only the point forms are prepared here; every table is built on first use through the
    /// Require methods.
    /// </summary>
    public TElFixedBaseTable448(SBEdMath.TSBGroupElement448_Affine BasePoint)  :  base()
    {
        SBEdMath.__Global.GE448_Affine_Copy(ref FBasePoint, BasePoint);
        SBEdMath.__Global.GE448_AffineToExtensible(ref FExtBasePoint, BasePoint);
        SBEdMath.__Global.GE448_TwistEven(ref FTwExtBasePoint, FExtBasePoint);
    }

    /// <summary>
    /// Dropping the table references means a later Require call on this object would rebuild them;
    /// the adjustment words are released through ReleaseArray.
    /// </summary>
    public override void Destroy()
    {
        FTwistedNielsTable = null;
        FWnaf = null;
        FDoubleExtensibleTable = null;
        SBUtils.__Global.ReleaseArray(ref FScalarAdjustments);
        base.Destroy();
    }

    /// <summary>
    /// Lazily creates one shared table object for the standard base point under the global lock,
    /// with the same check before and after taking the lock as the Require methods.
    /// </summary>
    public static TElFixedBaseTable448 GetInstance()
    {
        SBEdMath.TSBGroupElement448_Affine bp = default(SBEdMath.TSBGroupElement448_Affine);

        if (SBEdMath.__Global.G_FixedBaseTable448 == null)
        {
            global::SBUtils.__Global.AcquireGlobalLock();
            try
            {
                if (SBEdMath.__Global.G_FixedBaseTable448 == null)
                {
                    SBEdMath.__Global.GE448_BasePoint(ref bp);
                    SBEdMath.__Global.G_FixedBaseTable448 = new TElFixedBaseTable448(bp);
                    global::SBUtils.__Global.RegisterGlobalObject(SBEdMath.__Global.G_FixedBaseTable448);
                }
            }
            finally
            {
                global::SBUtils.__Global.ReleaseGlobalLock();
            }
        }

        return SBEdMath.__Global.G_FixedBaseTable448;
    }
    
    /// <summary>
    /// Same pattern as GetInstance but for the Goldilocks base point, kept in its own global slot.
    /// </summary>
    public static TElFixedBaseTable448 GetGoldilocksInstance()
    {
        SBEdMath.TSBGroupElement448_Affine bp = default(SBEdMath.TSBGroupElement448_Affine);

        if (SBEdMath.__Global.G_FixedBaseTable448_Goldilocks == null)
        {
            global::SBUtils.__Global.AcquireGlobalLock();
            try
            {
                if (SBEdMath.__Global.G_FixedBaseTable448_Goldilocks == null)
                {
                    SBEdMath.__Global.GE448_BasePoint_Goldilocks(ref bp);
                    SBEdMath.__Global.G_FixedBaseTable448_Goldilocks = new TElFixedBaseTable448(bp);
                    global::SBUtils.__Global.RegisterGlobalObject(SBEdMath.__Global.G_FixedBaseTable448_Goldilocks);
                }
            }
            finally
            {
                global::SBUtils.__Global.ReleaseGlobalLock();
            }
        }

        return SBEdMath.__Global.G_FixedBaseTable448_Goldilocks;
    }
}
} // namespace SBEdMath
