// Lost parts of SBZCommonUnit, written anew: the allocator delegates of the stream record, the
// table records its alias holders name, and Adler-32 over a range (RFC 1950).
namespace SBZCommonUnit
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public delegate byte[] TAlloc(byte[] AppData, int Items, int Size);

  [System.Runtime.InteropServices.ComVisible(true)]
  public delegate void TFree(byte[] AppData, byte[] Block);

  [System.Runtime.InteropServices.ComVisible(true)]
  public struct ptr_table_s
  {
    public byte[] org_ptr;
    public byte[] new_ptr;
  }

  [System.Runtime.InteropServices.ComVisible(true)]
  public struct static_tree_desc_s
  {
    public ct_data_s[] static_tree;
    public int extra_base;
    public int elems;
    public int max_length;
  }

  [System.Runtime.InteropServices.ComVisible(true)]
  public struct tree_desc_s
  {
    public ct_data_s[] dyn_tree;
    public int max_code;
    public static_tree_desc_s stat_desc;
  }

  public partial class __Global
  {
    public static uint adler32(uint adler, byte[] buf, uint index, uint len)
    {
      uint s1 = adler & 0xFFFF;
      uint s2 = adler >> 16;
      if (buf == null)
        return 1;
      while (len > 0)
      {
        uint k = len < NMAX ? len : NMAX;
        len -= k;
        while (k >= 16)
        {
          Do16(ref s1, buf, (int)index, ref s2);
          index += 16;
          k -= 16;
        }
        while (k > 0)
        {
          s1 += buf[index++];
          s2 += s1;
          k--;
        }
        s1 %= BASE;
        s2 %= BASE;
      }
      return (s2 << 16) | s1;
    }
  }
}
