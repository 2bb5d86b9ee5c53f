/*
 * Declares the state holders of a range-coded compressor: a public, COM-visible property set that
 * can be copied field by field, and internal classes for probability tables, price tables,
 * optimal-parse entries, range coder registers and an output buffer. TElLzmaEnc gathers these into
 * one encoder object, and its constructor allocates the nested tables and each of its 4096
 * TElOptimal entries up front. TElSaveState holds a second set of the same tables, using
 * rectangular rather than jagged arrays. No code here reads the tables; it only allocates them and
 * copies properties.
 */
namespace SBLzmaEnc
{
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// ComVisible(true) exposes this public type to COM clients; the internal classes further down
    /// are not affected by it.
    /// </summary>
    [ComVisible(true)]
    public class Unit : __Global
    {
        public Unit()
        {
        }
    }
    
    [ComVisible(true)]
    public class TElLzmaEncProps
    {
        public int level;
        
        public uint dictSize;

        public ulong reduceSize;
        
        public int lc;

        public int lp;
        
        public int pb;
        
        public int algo;
        
        public int fb;
        
        public int btMode;
        
        public int numHashBytes;
        
        public uint mc;
        
        public bool writeEndMark;
        
        public int numThreads;
        
        /// <summary>
        /// Copies all 13 fields from v. Every field is a value type, so the new object shares
        /// nothing with v, and later changes to either leave the other untouched. A null v throws
        /// NullReferenceException on the first read.
        /// </summary>
        public TElLzmaEncProps(TElLzmaEncProps v)
        {
            level = v.level;
            dictSize = v.dictSize;
            reduceSize = v.reduceSize;
            lc = v.lc;
            lp = v.lp;
            pb = v.pb;
            algo = v.algo;
            fb = v.fb;
            btMode = v.btMode;
            numHashBytes = v.numHashBytes;
            mc = v.mc;
            writeEndMark = v.writeEndMark;
            numThreads = v.numThreads;
        }
        
        /// <summary>
        /// Leaves every field at its default, so level, dictSize and the other numbers are zero and
        /// writeEndMark is false until the caller sets them.
        /// </summary>
        public TElLzmaEncProps()
        {
        }
    }
    
    #region Global Types
    
    internal class TElOptimal
    {
        public uint price;
        public uint state;
        public bool prev1IsChar;
        public int prev2;
        public uint posPrev2;
        public uint backPrev2;
        public uint posPrev;
        public uint backPrev;
        /// <summary>
        /// Allocated per instance, so each of the encoder's 4096 entries owns its own four-element
        /// backs array and a write to one entry never shows up in another.
        /// </summary>
        public uint[] backs =  new uint[4];
    }
    
    internal class TElLenEnc
    {
        internal uint[] choice;
        internal uint[] choice2;
        internal uint[] low;
        internal uint[] mid;
        internal uint[] high;
        
        /// <summary>
        /// choice and choice2 are one-element arrays rather than scalars; low and mid get 128 slots
        /// and high gets 256, and all of them start at zero.
        /// </summary>
        internal TElLenEnc()
        {
            choice = new uint[1];
            choice2 = new uint[1];
            low = new uint[128];
            mid = new uint[128];
            high = new uint[256];
        }
    }
    
    internal class TElLenPriceEnc
    {
        public TElLenEnc p;
        public uint tableSize;
        public uint[][] prices;
        public uint[] counters =  new uint[16];
        
        /// <summary>
        /// Builds prices as 16 separate rows of 272 entries, one row for each of the 16 counters,
        /// and gives the instance its own TElLenEnc in p; tableSize stays zero.
        /// </summary>
        public TElLenPriceEnc()
        {
            p = new TElLenEnc();
            prices = new uint[16][];
            for (int iPrices = 0; iPrices < 16; iPrices++) {
                prices[iPrices] = new uint[272];
            }
        }
    }
    
    /// <summary>
    /// Has no constructor, so range, low, cacheSize and the int positions buf and bufLim start at
    /// zero, and bufBase and outStream start as null until they are assigned.
    /// </summary>
    internal class TElRangeEnc
    {
        internal uint range;
        internal byte cache;
        internal ulong low;
        internal ulong cacheSize;
        internal int buf;
        internal int bufLim;
        internal byte[] bufBase;
        internal SBLzmaCommon.ISeqOutStream outStream;
        internal ulong processed;
        internal int res;
    }
    
    /// <summary>
    /// Keeps isMatch, isRep0Long and posSlotEncoder as rectangular arrays, while TElLzmaEnc holds
    /// the same 12×16, 12×16 and 4×64 shapes as jagged arrays; the array types differ, so moving
    /// data between the two has to go element by element.
    /// </summary>
    internal class TElSaveState
    {
        /// <summary>
        /// Unlike every other array in this class, this one is not allocated, so it stays null
        /// until assigned.
        /// </summary>
        public uint[] litProbs;
        public uint state;
        public uint[] reps =  new uint[4];
        public uint[,] isMatch =  new uint[12, 16];
        public uint[] isRep =  new uint[12];
        public uint[] isRepG0 =  new uint[12];
        public uint[] isRepG1 =  new uint[12];
        public uint[] isRepG2 =  new uint[12];
        public uint[,] isRep0Long =  new uint[12, 16];
        public uint[,] posSlotEncoder =  new uint[4, 64];
        public uint[] posEncoders =  new uint[114];
        public uint[] posAlignEncoder =  new uint[16];
        public TElLenPriceEnc lenEnc;
        public TElLenPriceEnc repLenEnc;
        
        public TElSaveState()
        {
            lenEnc = new TElLenPriceEnc();
            repLenEnc = new TElLenPriceEnc();
        }
    }
    
    internal partial class TElLzmaEnc
    {
        public object matchFinderObj;
        public SBLzmaCommon.IMatchFinder matchFinder;
        public uint optimumEndIndex;
        public uint optimumCurrentIndex;
        public uint longestMatchLength;
        public uint numPairs;
        public uint numAvail;
        public byte[] g_FastPos;
        public uint[] ProbPrices;
        public uint[] matches;
        public uint numFastBytes;
        public uint additionalOffset;
        public uint[] reps =  new uint[4];
        public uint state;
        public uint lc;
        public uint lp;
        public uint pb;
        public uint lpMask;
        public uint pbMask;
        public uint lclp;
        public uint[] litProbs;
        public bool fastMode;
        public bool writeEndMark;
        public bool finished;
        public bool multiThread;
        public bool needInit;
        public ulong nowPos64;
        public uint matchPriceCount;
        public uint alignPriceCount;
        public uint distTableSize;
        public uint dictSize;
        public int res;
        public byte[] pad =  new byte[128];
        /// <summary>
        /// All 4096 slots start null; the constructor fills each one.
        /// </summary>
        public TElOptimal[] opt =  new TElOptimal[4096];
        public TElRangeEnc rc;
        public uint[,] posSlotPrices =  new uint[4, 64];
        public uint[,] distancesPrices =  new uint[4, 128];
        public uint[] alignPrices =  new uint[16];
        public uint[][] isMatch;
        public uint[] isRep;
        public uint[] isRepG0;
        public uint[] isRepG1;
        public uint[] isRepG2;
        public uint[][] isRep0Long;
        public uint[][] posSlotEncoder;
        public uint[] posEncoders;
        public uint[] posAlignEncoder;
        public TElLenPriceEnc lenEnc;
        public TElLenPriceEnc repLenEnc;
        public byte[] pad2 =  new byte[128];
        public bool mtMode;
        public TElSaveState saveState;
        public SBLzmaCommon.TElMatchFinderMt matchFinderMt;
        public SBLzmaCommon.TElMatchFinder matchFinderBase;
        
        
        /// <summary>
        /// Sets up every table and helper object eagerly; litProbs is the only array field it does
        /// not touch, and matchFinderObj also stays null.
        /// </summary>
        public TElLzmaEnc()
        {
            matchFinder = new SBLzmaCommon.IMatchFinder();
            rc = new TElRangeEnc();
            matchFinderMt = new SBLzmaCommon.TElMatchFinderMt();
            matchFinderBase = new SBLzmaCommon.TElMatchFinder();
            lenEnc = new TElLenPriceEnc();
            repLenEnc = new TElLenPriceEnc();
            saveState = new TElSaveState();
            // arrays
            SBUtils.__Global.SetLength(ref ProbPrices, 128);
            SBUtils.__Global.SetLength(ref matches, 548);
            SBUtils.__Global.SetLength(ref isRep, 12);
            SBUtils.__Global.SetLength(ref isRepG0, 12);
            SBUtils.__Global.SetLength(ref isRepG1, 12);
            SBUtils.__Global.SetLength(ref isRepG2, 12);
            SBUtils.__Global.SetLength(ref posAlignEncoder, 16);
            SBUtils.__Global.SetLength(ref posEncoders, 114);
            SBUtils.__Global.SetLength(ref g_FastPos, 2048);
            // Builds isMatch, isRep0Long and posSlotEncoder row by row as jagged arrays with the
            // same 12×16, 12×16 and 4×64 shapes as the rectangular ones in TElSaveState.
            isMatch = new uint[12][];
            for (int iisMatch = 0; iisMatch < 12; iisMatch++) {
                isMatch[iisMatch] = new uint[16];
            }
            isRep0Long = new uint[12][];
            for (int iisRep0Long = 0; iisRep0Long < 12; iisRep0Long++) {
                isRep0Long[iisRep0Long] = new uint[16];
            }
            posSlotEncoder = new uint[4][];
            for (int iposSlotEncoder = 0; iposSlotEncoder < 4; iposSlotEncoder++) {
                posSlotEncoder[iposSlotEncoder] = new uint[64];
            }
            // Without this loop every opt entry would be null; creating one new TElOptimal per
            // slot keeps the 4096 entries independent of each other.
            for (int iopt = 0; iopt < 4096; iopt++) {
                opt[iopt] = new TElOptimal();
            }
        }
    }

    /// <summary>
    /// Pairs a byte array data with an int write position dataPos, a uint rem and an overflow flag;
    /// with no constructor these start as null, zero, zero and false.
    /// </summary>
    internal class TElSeqOutStreamBuf 
    {
        public SBLzmaCommon.ISeqOutStream funcTable;
        public byte[] data;
        public int dataPos;
        public uint rem;
        public bool overflow;
    }
    
    #endregion
}
