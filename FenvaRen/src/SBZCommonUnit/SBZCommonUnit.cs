using System;

namespace SBZCommonUnit
{
  using SBUtils;

  [System.Runtime.InteropServices.ComVisible(true)]
  public partial class __Global
  {
    public const int ENOUGH = 2048;
    public const int MAXD = 592;
    public const int LENGTH_CODES = 29;
    public const int LITERALS = 256;
    
    public const int L_CODES = 286;
    
    /// <summary>
    /// Heap holds all literal/length codes as leaves plus internal nodes, one slot spare: 2*286+1 =
    /// 573.
    /// </summary>
    public const int HEAP_SIZE = 2 * L_CODES + 1;
    public const int D_CODES = 30;
    public const int BL_CODES = 19;
    public const int MAX_BITS = 15;
    public const int ZLIB_VERNUM = 4640;
    
    public const int Z_NO_FLUSH = 0;
    public const int Z_PARTIAL_FLUSH = 1;
    public const int Z_SYNC_FLUSH = 2;
    public const int Z_FULL_FLUSH = 3;
    
    public const int Z_FINISH = 4;
    public const int Z_BLOCK = 5;
    
    public const int Z_OK = 0;
    public const int Z_STREAM_END = 1;
    public const int Z_NEED_DICT = 2;
    
    public const int Z_STREAM_ERROR = -2;
    public const int Z_DATA_ERROR = -3;
    public const int Z_MEM_ERROR = -4;
    public const int Z_BUF_ERROR = -5;
    public const int Z_VERSION_ERROR = -6;
    
    public const int MAX_PTR = 10;
    // 10*64K = 640K
    
    public const int MAX_WBITS = 16;
    
    // Additional pbulic constants for deflateInit2/inflateInit2 parameters
    public const int Z_RLE = 3;        // added for ZLIB-1.2.2
    public const int Z_FIXED = 4;      // added for ZLIB-1.2.2
      
    public const int Z_DEFLATED = 8;
    public const int PRESET_DICT = 0x20;
      
    /// <summary>
    /// Adler-32 sums are taken modulo this prime.
    /// </summary>
    internal const int BASE = 65521;  /* largest prime smaller than 65536 */
    /// <summary>
    /// Sums can run this many bytes unreduced without overflowing 32 bits.
    /// </summary>
    internal const int NMAX = 5552;
    /* NMAX is the largest n such that 255n(n+1)/2 + (n+1)(BASE-1) <= 2^32-1 */

    public static readonly byte[] ZLIB_VERSION = new byte[] { 49, 46, 50, 46, 51 };
    /// <summary>
    /// An empty array stands in for a null pointer where zlib passes one.
    /// </summary>
    public static readonly byte[] Z_NULL = new byte[] { };

    public static byte[] zlibVersion()
    {
      return ZLIB_VERSION;
    }

    /// <summary>
    /// Adds 16 bytes starting at bufIndex to the running Adler-32 sums: s1 collects bytes and s2
    /// collects each new s1.
    /// </summary>
    private static void Do16(ref uint s1, byte[] buf, int bufIndex, ref uint s2)
    {
      Do8(0, ref s1, buf, bufIndex, ref s2);
      Do8(8, ref s1, buf, bufIndex, ref s2);
    }

    private static void Do8(byte i, ref uint s1, byte[] buf, int bufIndex, ref uint s2)
    {
      Do4(i, ref s1, buf, bufIndex, ref s2);
      Do4((byte)(i + 4), ref s1, buf, bufIndex, ref s2);
    }

    private static void Do4(byte i, ref uint s1, byte[] buf, int bufIndex, ref uint s2)
    {
      Do2(i, ref s1, buf, bufIndex, ref s2);
      Do2((byte)(i + 2), ref s1, buf, bufIndex, ref s2);
    }

    private static void Do2(byte i, ref uint s1, byte[] buf, int bufIndex, ref uint s2)
    {
      Do1(i, ref s1, buf, bufIndex, ref s2);
      Do1((byte)(i + 1), ref s1, buf, bufIndex, ref s2);
    }

    private static void Do1(byte i, ref uint s1, byte[] buf, int bufIndex, ref uint s2)
    {
      s1 += buf[bufIndex + i];
      s2 += s1;
    }

    // ---------------------------------------------------------------------------

    public static ptr_table_s[] table = new ptr_table_s[MAX_PTR + 1];

    public static uint adler32(uint adler, byte[] buf, uint len)
    {
      return adler32(adler, buf, 0u, len);
    }

    public static byte[] zlibAllocMem(byte[] AppData, int Items, int Size)
    {
      // Items times Size is computed in int, so large products overflow.
      return new byte[Items * Size];
    }

    public static void zlibFreeMem(byte[] AppData, byte[] Block)
    {
      SBUtils.__Global.SetLength(ref Block, 0);
    }

    /// <summary>
    /// Negative zlib results are errors and raise an exception; zero and positive results pass
    /// through.
    /// </summary>
    public static int CCheck(int code)
    {
      int Result = code;
      if (code < 0)
      {
        throw new Exception("Compression error " + code);
      }
      return Result;
    }

    public static void ZlibMemCpy(byte[] dest, byte[] source, int count)
    {
      SBUtils.__Global.SBMove(source, 0, dest, 0, count);
    }
  }

  [System.Runtime.InteropServices.ComVisible(true)]
  public class Unit : __Global
  {
  }

  /// <summary>
  /// Freq/Code share offset 0 and Dad/Len share offset 4, so a node holds either counts during tree
  /// building or its final code.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
  [System.Runtime.InteropServices.ComVisible(true)]
  public struct ct_data_s
  {
    [System.Runtime.InteropServices.FieldOffset(0)]
    public int Freq;       /* frequency count */
    [System.Runtime.InteropServices.FieldOffset(4)]
    public int Dad;        /* father node in Huffman tree */

    [System.Runtime.InteropServices.FieldOffset(0)]
    public int Code;       /* bit string */
    [System.Runtime.InteropServices.FieldOffset(4)]
    public int Len;        /* length of bit string */

    public ct_data_s(int Value1, int Value2)
    {
      this.Code = Value1;
      this.Len = Value2;
    }
  }

  // --------------------------- TZStreamRec ---------------------
  [System.Runtime.InteropServices.ComVisible(true)]
  public class TZStreamRec
  {
    public byte[] next_in; // next input byte pointer
    public uint next_in_index;
    public int avail_in;   // number of bytes available at next_in
    public int total_in;   // total nb of input bytes read so far

    public byte[] next_out; // next output byte should be put there
    public uint next_out_index;
    public int avail_out;  // remaining free space at next_out
    public int total_out;  // total nb of bytes output so far

    public string msg;     // last error message, NULL if no error

    public object @internal;     // not visible byu applications

    public TAlloc zalloc;// used to allocate the internal state
    public TFree zfree;// used to free the internal state

    public byte[] AppData;    // private data object passed to zalloc and zfree

    public int data_type;  // best guess about the data type: ascii or binary
    public uint adler;  // adler32 value of the uncompressed data
    public int reserved;   // reserved for future use
    public bool deflate64;
  }
}
