namespace SBSSHUtils {
[System.Runtime.InteropServices.ComVisible(true)]
public partial class __Global
{
  public const int MILLISECONDS_PER_DAY = 86400000; /* returns Integer */
  public const int SECONDS_PER_DAY = 86400; /* returns Integer */
  internal const string SInvalidSize = "Invalid size"; /* returns String */
  internal const int MAX_STRING_SIZE = 32768; /* returns Integer */

  public static byte[] WriteString(byte[] S, bool AddZero = false) {
    byte[] b;
    bool aAdd = false;
    if (AddZero && (S != null ? S.Length : 0) != 0 && S[0] >= 128) {
      b = SBUtils.__Global.SBConcatArrays((byte)0, S);
      aAdd = true;
    }
    else {
      b = S;
    }
    byte[] h = b;
    int i;
    if (h != null) {
      i = ((System.Array)h).Length;
    }
    else {
      i = 0;
    }
    uint len = (uint)(i);
    byte[] m2 = null;
    SBUtils.__Global.SetLength(ref m2, (int)(len + (uint)(4)));
    m2[0] = (byte)(len >> 24);
    m2[1] = (byte)(len >> 16 & 255u);
    m2[2] = (byte)(len >> 8 & 255u);
    m2[3] = (byte)(len & 255u);
    if (len > 0) {
      SBUtils.__Global.SBMove(b, 0, m2, 4, (int)len);
    }
    if (aAdd) {
      SBUtils.__Global.ReleaseArray(ref b);
    }
    return m2;
  }

  public static bool ReadBoolean(byte[] P, int Size) {
    bool cond;
    if (Size > 0) {
      byte a = P[0];
      int b = 0;
      if (0 >= 0) {
        cond = !(a == b);
      }
      else {
        cond = true;
      }
    }
    else {
      cond = false;
    }
    return cond;
  }

  public static bool ReadBoolean(byte[] P, int AIndex, int Size) {
    bool cond;
    if (Size > AIndex) {
      byte a = P[AIndex];
      int b = 0;
      if (0 >= 0) {
        cond = !(a == b);
      }
      else {
        cond = true;
      }
    }
    else {
      cond = false;
    }
    return cond;
  }

  public static System.DateTime EncodeTime(ushort Hour, ushort Min, ushort Sec, ushort MSec) {
    ushort a = (ushort)(Hour);
    int b = 23;
    bool cond;
    if (23 >= 0) {
      cond = a > (uint)(b);
    }
    else {
      cond = true;
    }
    if (cond) {
      Hour = 23;
    }
    ushort c = (ushort)(Min);
    int d = 59;
    bool cond1;
    if (59 >= 0) {
      cond1 = c > (uint)(d);
    }
    else {
      cond1 = true;
    }
    if (cond1) {
      Min = 59;
    }
    ushort e = (ushort)(Sec);
    int f = 59;
    bool cond2;
    if (59 >= 0) {
      cond2 = e > (uint)(f);
    }
    else {
      cond2 = true;
    }
    if (cond2) {
      Sec = 59;
    }
    ushort g = (ushort)(MSec);
    int h = 999;
    bool cond3;
    if (999 >= 0) {
      cond3 = g > (uint)(h);
    }
    else {
      cond3 = true;
    }
    if (cond3) {
      MSec = 999;
    }
    return (System.DateTime)(new System.DateTime(1, 1, 1, (int)Hour, (int)Min, (int)Sec, (int)MSec));
  }

  public static System.DateTime EncodeDate(ushort Year, ushort Mon, ushort Day) {
    return (System.DateTime)(new System.DateTime((int)Year, (int)Mon, (int)Day, 0, 0, 0, 0));
  }

  public static void DecodeTime(System.DateTime Time, ref ushort Hour, ref ushort Min, ref ushort Sec, ref ushort MSec) {
    Hour = (ushort)(Time.Hour);
    Min = (ushort)(Time.Minute);
    Sec = (ushort)(Time.Second);
    MSec = (ushort)(Time.Millisecond);
  }

  public static byte[] WriteSSH2MPInt(byte[] P, int Size) {
    byte[] a = null;
    int i1 = 0;
    while (Size > 0 && P[0 + i1] == 0) {
      i1++;
      Size--;
    }
    // Zero is written as an empty string, a zero 32-bit length (RFC 4251)
    if (Size == 0) {
      a = SBUtils.__Global.GetBytes32(0);
      return a;
    }
    if ((uint)(P[0 + i1]) >> 7 == 1) {
      a = SBUtils.__Global.GetBytes32((uint)(Size + 1));
      byte[] j = a;
      int k;
      if (j != null) {
        k = ((System.Array)j).Length;
      }
      else {
        k = 0;
      }
      SBUtils.__Global.SetLength(ref a, k + 1);
      byte[] m = a;
      int n;
      if (m != null) {
        n = ((System.Array)m).Length;
      }
      else {
        n = 0;
      }
      a[n - 1] = 0;
    }
    else {
      a = SBUtils.__Global.GetBytes32((uint)(Size));
    }
    byte[] o = a;
    int p;
    if (o != null) {
      p = ((System.Array)o).Length;
    }
    else {
      p = 0;
    }
    int xs = (int)(p);
    SBUtils.__Global.SetLength(ref a, xs + Size);
    SBUtils.__Global.SBMove(P, 0 + i1, a, xs, Size);
    return a;
  }

  public static byte[] WriteBoolean(bool B) {
    byte[] a = null;
    SBUtils.__Global.SetLength(ref a, 1);
    if (B) {
      a[0] = 1;
    }
    else {
      a[0] = 0;
    }
    return a;
  }
}
[System.Runtime.InteropServices.ComVisible(true)]
public class Unit : __Global
{
}
}
