using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Security;
using System.ServiceProcess;
using System.Web;

using SBBzip2Utils;
using SBUtils;

namespace SBBzip2Types
{
    /// <summary>
    /// Format and state constants shared by the compressor and decompressor records below.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class __Global
    {
        public const string CRLF = "\r\n";

        /// <summary>
        /// The stream header bytes are 'B', 'Z', 'h', then the block size as an ASCII digit added
        /// to BZ_HDR_0, so level 9 is written as 0x39.
        /// </summary>
        public const int BZ_HDR_B = 0x42;		/* 'B' */
        public const int BZ_HDR_Z = 0x5a;		/* 'Z' */
        public const int BZ_HDR_h = 0x68;		/* 'h' */
        public const int BZ_HDR_0 = 0x30;		/* '0' */

        /// <summary>
        /// This is 256 byte values plus RUNA/RUNB plus an end-of-block symbol, minus the one MTF
        /// value that runs replace.
        /// </summary>
        public const int BZ_MAX_ALPHA_SIZE = 258;
        public const int BZ_MAX_CODE_LEN = 23;

        /// <summary>
        /// RUNA and RUNB encode run lengths of MTF zero in bijective base 2, so they take the two
        /// lowest symbol values.
        /// </summary>
        public const int BZ_RUNA = 0;
        public const int BZ_RUNB = 1;

        public const int BZ_N_GROUPS = 6;
        /// <summary>
        /// Each selector covers BZ_G_SIZE MTF symbols, so the selector count grows with block
        /// length.
        /// </summary>
        public const int BZ_G_SIZE = 50;
        public const int BZ_N_ITERS = 4;

        /// <summary>
        /// For the largest block of 900000 bytes this is 2 + 900000 / 50 = 18002 selectors; the
        /// extra 2 absorbs a partial final group.
        /// </summary>
        public const int BZ_MAX_SELECTORS = (2 + (900000 / BZ_G_SIZE));

        public const int BZ_LESSER_ICOST = 0;
        public const int BZ_GREATER_ICOST = 15;

        /// <summary>
        /// Action codes passed in by the caller. Status codes returned are zero or positive for
        /// progress and negative for errors.
        /// </summary>
        public const int BZ_RUN = 0;
        public const int BZ_FLUSH = 1;
        public const int BZ_FINISH = 2;

        public const int BZ_OK = 0;
        public const int BZ_RUN_OK = 1;
        public const int BZ_FLUSH_OK = 2;
        public const int BZ_FINISH_OK = 3;
        public const int BZ_STREAM_END = 4;
        public const int BZ_SEQUENCE_ERROR = (-1);
        public const int BZ_PARAM_ERROR = (-2);
        public const int BZ_MEM_ERROR = (-3);
        public const int BZ_DATA_ERROR = (-4);
        public const int BZ_DATA_ERROR_MAGIC = (-5);
        public const int BZ_IO_ERROR = (-6);
        public const int BZ_UNEXPECTED_EOF = (-7);
        public const int BZ_OUTBUFF_FULL = (-8);
        public const int BZ_CONFIG_ERROR = (-9);

        /// <summary>
        /// A sentinel outside every status range, so it cannot be confused with a real result.
        /// </summary>
        public const int BZ_NULL = (-999);

        /*-- Constants for the compression state machine. --*/

        public const int BZ_M_IDLE = 1;
        /// <summary>
        /// Compressor mode values. The Flushing and Finishing modes must stay distinct so a later
        /// action can be checked against the mode.
        /// </summary>
        public const int BZ_M_RUNNING = 2;
        public const int BZ_M_FLUSHING = 3;
        public const int BZ_M_FINISHING = 4;

        /// <summary>
        /// These tell the compressor whether it is currently draining output or accepting input.
        /// </summary>
        public const int BZ_S_OUTPUT = 1;
        public const int BZ_S_INPUT = 2;

        public const int BZ_N_RADIX = 2;
        public const int BZ_N_QSORT = 12;
        public const int BZ_N_SHELL = 18;
        /// <summary>
        /// The block buffer is padded by 2 + 12 + 18 + 2 = 34 bytes so comparisons during sorting
        /// can read past the block end without index checks.
        /// </summary>
        public const int BZ_N_OVERSHOOT = (BZ_N_RADIX + BZ_N_QSORT + BZ_N_SHELL + 2);

        /// <summary>
        /// Decompressor resume points. Each BZ_X_* value marks where a bit read may suspend, so the
        /// numbers must stay unique; their order follows the stream layout.
        /// </summary>
        public const int BZ_X_IDLE = 1;
        public const int BZ_X_OUTPUT = 2;

        public const int BZ_X_MAGIC_1 = 10;
        public const int BZ_X_MAGIC_2 = 11;
        public const int BZ_X_MAGIC_3 = 12;
        public const int BZ_X_MAGIC_4 = 13;
        public const int BZ_X_BLKHDR_1 = 14;
        public const int BZ_X_BLKHDR_2 = 15;
        public const int BZ_X_BLKHDR_3 = 16;
        public const int BZ_X_BLKHDR_4 = 17;
        public const int BZ_X_BLKHDR_5 = 18;
        public const int BZ_X_BLKHDR_6 = 19;
        public const int BZ_X_BCRC_1 = 20;
        public const int BZ_X_BCRC_2 = 21;
        public const int BZ_X_BCRC_3 = 22;
        public const int BZ_X_BCRC_4 = 23;
        public const int BZ_X_RANDBIT = 24;
        public const int BZ_X_ORIGPTR_1 = 25;
        public const int BZ_X_ORIGPTR_2 = 26;
        public const int BZ_X_ORIGPTR_3 = 27;
        public const int BZ_X_MAPPING_1 = 28;
        public const int BZ_X_MAPPING_2 = 29;
        public const int BZ_X_SELECTOR_1 = 30;
        public const int BZ_X_SELECTOR_2 = 31;
        public const int BZ_X_SELECTOR_3 = 32;
        public const int BZ_X_CODING_1 = 33;
        public const int BZ_X_CODING_2 = 34;
        public const int BZ_X_CODING_3 = 35;
        public const int BZ_X_MTF_1 = 36;
        public const int BZ_X_MTF_2 = 37;
        public const int BZ_X_MTF_3 = 38;
        public const int BZ_X_MTF_4 = 39;
        public const int BZ_X_MTF_5 = 40;
        public const int BZ_X_MTF_6 = 41;
        public const int BZ_X_ENDHDR_2 = 42;
        public const int BZ_X_ENDHDR_3 = 43;
        public const int BZ_X_ENDHDR_4 = 44;
        public const int BZ_X_ENDHDR_5 = 45;
        public const int BZ_X_ENDHDR_6 = 46;
        public const int BZ_X_CCRC_1 = 47;
        public const int BZ_X_CCRC_2 = 48;
        public const int BZ_X_CCRC_3 = 49;
        public const int BZ_X_CCRC_4 = 50;

        /*-- Constants for the fast MTF decoder. --*/

        public const int MTFA_SIZE = 4096;
        public const int MTFL_SIZE = 16;

        /// <summary>
        /// This caps how many unconsumed trailing bytes are kept after a stream ends.
        /// </summary>
        public const int BZ_MAX_UNUSED = 5000;

        /*-- Subsidiary stuff for no-file compression or decompression --*/

        public static System.IO.FileStream NOFILE = null;
    }

    /// <summary>
    /// Lets COM callers and this namespace reach the constants through the name Unit.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Unit : __Global
    {
    }

    /// <summary>
    /// Compressor state for one stream. It is reached through strm.state_e and points back to the
    /// stream in strm.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class EState
    {
        public bz_stream strm; /* pointer back to the struct bz_stream */
        public int mode; /* mode this stream is in, and whether inputting */
        /* or outputting data */
        public int state; /* remember what state I'm in */
        public uint avail_in_expect; /* number of bytes in == expect */

        /// <summary>
        /// block, mtfv and zbits view these word arrays at other element sizes, so their lifetimes
        /// are tied to arr1 and arr2.
        /// </summary>
        public SBBzip2Utils.TSBUInt32Array arr1, arr2, ftab;
        public int origPtr;
        public SBBzip2Utils.TSBUInt32ArrayPointer ptr;
        public SBBzip2Utils.TSBByteonUInt32Array block; /* current block being sorted */
        public SBBzip2Utils.TSBUInt16onUInt32Array mtfv;
        public SBBzip2Utils.TSBByteonUInt32Array zbits; /* for holding compressed output */
        public int workFactor; /* compress on slow route if blocksize */
        /* exceeds this */

        public uint state_in_ch; /* holds current char while in output state */
        public int state_in_len; /* holds length while in output state */

        /// <summary>
        /// These count down through the randomisation table when a block is randomised.
        /// </summary>
        public int rNToGo;
        public int rTPos;

        public int nblock; /* uncompressed bytes in this block */
        /// <summary>
        /// Input is cut into a new block once nblock reaches this limit, which is derived from
        /// blockSize100k.
        /// </summary>
        public int nblockMAX; /* if nblock would exceed, then abort */

        public int numZ; /* total compressed bytes emitted (sort of)*/
        public int state_out_pos; /* position while in output state */

        public int nInUse; /* number of symbols in use */
        /// <summary>
        /// Every per-symbol array has one extra slot beyond its count, so index 256 is valid.
        /// Indexing stays 0-based.
        /// </summary>
        public bool[] inUse = new bool[256 + 1]; /* true for symbols in use */
        public byte[] unseqToSeq = new byte[256 + 1]; /* mapping compressor-->original code */
        public uint bsBuff; /* bit buffer for writer */
        public int bsLive; /* the usual */
        /// <summary>
        /// combinedCRC folds in each block's blockCRC once that block is finished.
        /// </summary>
        public uint blockCRC, combinedCRC; /* final and combined */
        public int verbosity;
        public int blockNo;
        public int blockSize100k;
        public int nMTF; /* MTF-encoded block */
        public int[] mtfFreq = new int[__Global.BZ_MAX_ALPHA_SIZE + 1];

        /* stuff for coding the MTF values */
        public byte[] selector = new byte[__Global.BZ_MAX_SELECTORS + 1]; /* selector table */
        public byte[] selectorMtf = new byte[__Global.BZ_MAX_SELECTORS + 1];  /* selector table */
        public SBBzip2Utils.TSBByteArray[] len = new SBBzip2Utils.TSBByteArray[__Global.BZ_N_GROUPS + 1]; /* code lengths       */
        public SBBzip2Utils.TSBInt32Array[] code = new SBBzip2Utils.TSBInt32Array[__Global.BZ_N_GROUPS + 1]; /* code vectors       */
        public SBBzip2Utils.TSBInt32Array[] rfreq = new SBBzip2Utils.TSBInt32Array[__Global.BZ_N_GROUPS + 1];
        /// <summary>
        /// 259 by 5 entries. This matches the alphabet size and the group-cost packing, each with
        /// one spare slot.
        /// </summary>
        public uint[,] len_pack = new uint[__Global.BZ_MAX_ALPHA_SIZE + 1, 4 + 1];
    }

    /// <summary>
    /// Decompressor state. It is resumable because every loop variable is kept in the save_* fields
    /// between calls.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class DState
    {
        public bz_stream strm;
        public int state;
        /// <summary>
        /// These hold a run from the inverse RLE step that has not yet been written out.
        /// </summary>
        public byte state_out_ch;
        public int state_out_len;
        public bool blockRandomised;
        public int rNToGo;
        public int rTPos;
        public uint bsBuff;
        public int bsLive;
        /// <summary>
        /// This is the digit taken from the stream header; it sizes tt, or ll16 and ll4 when
        /// smallDecompress is set.
        /// </summary>
        public uint blockSize100k;
        /// <summary>
        /// When set, the decoder uses ll16 and ll4 in place of tt, trading speed for less memory.
        /// </summary>
        public bool smallDecompress;
        public int currBlockNo;
        public int verbosity;

        /* stuff for holding the origPtr */
        public int origPtr;
        public uint tPos;
        public int k0;
        public int nblock_used;

        public SBBzip2Utils.TSBUInt16Array ll16;
        public SBBzip2Utils.TSBByteArray ll4;

        /* stored and calculated CRCs */
        public uint storedBlockCRC;
        public uint storedCombinedCRC;
        public uint calculatedBlockCRC;
        public uint calculatedCombinedCRC;

        /* map of bytes used in block */
        public int nInUse;
        public bool[] inUse = new bool[256 + 1];
        /// <summary>
        /// Each flag records whether any byte in one of the 16 ranges of 16 is used, matching the
        /// two-level bitmap in the stream.
        /// </summary>
        public bool[] inUse16 = new bool[16 + 1];
        public byte[] seqToUnseq = new byte[256 + 1];

        public byte[] mtfa = new byte[__Global.MTFA_SIZE + 1];
        public int[] mtfbase = new int[__Global.MTFL_SIZE + 1];

        public SBBzip2Utils.TSBUInt32Array tt;

        public int[] unzftab = new int[256 + 1];

        public byte[] selector = new byte[__Global.BZ_MAX_SELECTORS + 1];
        public byte[] selectorMtf = new byte[__Global.BZ_MAX_SELECTORS + 1];

        /// <summary>
        /// 256 + 2 entries give a cumulative table with an end sentinel plus one spare slot.
        /// </summary>
        public int[] cftab = new int[256 + 2];
        public int[] cftabCopy = new int[256 + 2];

        /* stuff for coding the MTF values */
        public int[] minLens = new int[__Global.BZ_N_GROUPS + 1];
        public SBBzip2Utils.TSBByteArray[] len = new SBBzip2Utils.TSBByteArray[__Global.BZ_N_GROUPS + 1];
        public SBBzip2Utils.TSBInt32Array[] limit = new SBBzip2Utils.TSBInt32Array[__Global.BZ_N_GROUPS + 1];
        public SBBzip2Utils.TSBInt32Array[] @base = new SBBzip2Utils.TSBInt32Array[__Global.BZ_N_GROUPS + 1];
        public SBBzip2Utils.TSBInt32Array[] perm = new SBBzip2Utils.TSBInt32Array[__Global.BZ_N_GROUPS + 1];

        /* save state if inflate/unRLE returns to the caller -
        - i.e. s->state == BZ_X_OUTPUT  or  s->state == BZ_X_IDLE
        */
        /* state indicators for this block */
        public int save_i;
        public int save_j;
        public int save_t;
        /* mid-block state for coding the block's MTF */
        public int save_alphaSize;
        public int save_nGroups;
        public int save_nSelectors;
        public int save_EOB;
        public int save_groupNo;
        public int save_groupPos;
        public int save_nextSym;
        public int save_nblockMAX;
        public int save_nblock;
        public int save_es;
        public int save_N;
        public int save_curr;
        public int save_zt;
        public int save_zn;
        public int save_zvec;
        public int save_zj;
        public int save_gSel;
        public int save_gMinlen;
        public SBBzip2Utils.TSBInt32Array save_gLimit, save_gBase, save_gPerm;
    }

    // Following struct is used for both compression and decompression.
    [System.Runtime.InteropServices.ComVisible(true)]
    public class bz_stream
    {
        /// <summary>
        /// Shared by both directions. Only one of state_e and state_d is expected to be in use for
        /// a given stream.
        /// </summary>
        public SBBzip2Utils.TSBByteArrayPointer next_in; /* next input byte */
        public int avail_in;  /* number of bytes available at next_in */
        /// <summary>
        /// The byte totals are split into low and high 32-bit halves, so callers carry the overflow
        /// of the low half into the high half.
        /// </summary>
        public int total_in_lo32; public int total_in_hi32; /* total nr of bytes read */

        public SBBzip2Utils.TSBByteArrayPointer next_out; /* next output byte should be written here */
        public int avail_out; /* number of bytes available at next_out */
        public int total_out_lo32; public int total_out_hi32; /* total nr of bytes written */

        public EState state_e;
        public DState state_d;
    }
}
