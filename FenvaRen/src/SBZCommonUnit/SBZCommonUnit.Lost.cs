// Lost part of SBZCommonUnit, written anew: Adler-32 over a range (RFC 1950).
namespace SBZCommonUnit
{
  public partial class __Global
  {
    /// <summary>
    /// Continues an Adler-32 checksum from adler over len bytes of buf starting at index; a null
    /// buf returns 1.
    /// </summary>
    public static uint adler32(uint adler, byte[] buf, uint index, uint len)
    {
      uint s1 = adler & 0xFFFF;
      uint s2 = adler >> 16;
      if (buf == null)
        return 1;
      while (len > 0)
      {
        // Each pass takes at most NMAX bytes, and both sums are reduced modulo BASE after every
        // pass.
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
      // s2 goes in the high 16 bits and s1 in the low 16 bits.
      return (s2 << 16) | s1;
    }
  }
}
