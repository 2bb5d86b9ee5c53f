/*
 * Provides two parts for a Johab Korean encoding. TPlJohabHangul only declares which code points
 * it accepts. TPlJohabNonHangul rewrites row and cell pairs in the 0x21..0x7E range of its KS X
 * 1001 base into lead bytes from 0xD8 up, with cells spread over low and high ranges. ConvertFrom
 * does this in place through MapFrom, while MapTo holds the inverse cell mapping. Neither class
 * registers itself with __Global.
 */
using System;

using SBConstants;
using SBUtils;
using SBChSConvBase;

namespace SBChSCJK
{
// JOHAB implementation

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlJohabHangul : TPlCharset
{
public override bool CanConvert(uint Char)
{
  // Accepts the Hangul syllable block U+AC00..U+D7A3 and three ranges of conjoining jamo: initial
  // U+1100..1112, medial U+1160..1175 and final U+11A8..11C2.
  return Char >= 0xAC00 && Char <= 0xD7A3 || Char >= 0x1100 && Char <= 0x1112 || Char >= 0x1160 &&  Char <= 0x1175 || Char >= 0x11A8 && Char <= 0x11C2;
}

public override TPlCharset.MetaClass GetMetaClass()
{
  return MetaClass.fInstance;
}

public new class MetaClass : TPlCharset.MetaClass
{
  public new static MetaClass Instance
  {
    get
    {
      return fInstance;
    }
  }

  internal static readonly MetaClass fInstance;

  static MetaClass()
  {
    fInstance = new MetaClass();
  }

  public override Type ActualType
  {
    get
    {
      return typeof(TPlJohabHangul);
    }
  }

  public override object @new()
  {
    return new TPlJohabHangul();
  }

  public override object @new(int Shift)
  {
    return new TPlJohabHangul(Shift);
  }

  public override object @new(bool NoInit)
  {
    return new TPlJohabHangul(NoInit);
  }
}

public TPlJohabHangul()
{
}

public TPlJohabHangul(int Shift) : base(Shift)
{
}

public TPlJohabHangul(bool NoInit) : base(NoInit)
{
}
}

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlJohabNonHangul : TPlConvertingCharset
{
protected internal override void ConvertFrom(ref int C1, ref int C2)
{
  // A cell outside 0x21..0x7E is rejected by setting C1 to -1, as is any row not handled by the
  // branches below.
  if (C2 < 0x21 || C2 > 0x7e)
    C1 = -1;
  else if (C1 == 0x49)
  {
    MapFrom(ref C2, false);
    C1 = 0xD8;
  }
  else if (C1 == 0x7E)
  {
    MapFrom(ref C2, true);
    C1 = 0xD8;
  }
  else if (C1 >= 0x21 && C1 <= 0x2C)
  {
    // Two rows share each output lead byte: row 0x21 fills the low cells of lead 0xD9 and row 0x22
    // the high cells. This works because subtraction binds before >>, so (0x22-0x21)>>1 is 0, and
    // 0x22 is even. Example: C1=0x21, C2=0x30 becomes C1=0xD9, C2=0x40.
    MapFrom(ref C2, (C1 % 2) == 0);
    C1 = (C1-0x21 >> 1) + 0xD9;
  }
  else if (C1 >= 0x4A && C1 <= 0x7D)
  {
    // Here odd rows take the high cells, the reverse of the branch above. Example: C1=0x4B,
    // C2=0x21 gives C1=(1>>1)+0xE0=0xE0 and C2=0xA1.
    MapFrom(ref C2, (C1 % 2) > 0);
    C1 = (C1-0x4A >> 1) + 0xE0;
  }
  else
    C1 = -1;
}

protected internal override TPlCharset.MetaClass GetBaseCharsetClass()
{
  return csKS_X_1001.TPlKS_X_1001.MetaClass.Instance;
}

protected internal void MapFrom(ref int C2, bool HighC2)
{
  // High cells map 0x21..0x7E to 0xA1..0xFE. Low cells above 0x6E map 0x6F..0x7E to 0x91..0xA0,
  // and the rest map 0x21..0x6E to 0x31..0x7E, so low and high results never overlap.
  if (HighC2)
    C2 = C2-0x20 + 0xA0;
  else if (C2 > 0x6E)
    C2 = C2-0x6E + 0x90;
  else
    C2 = C2-0x20 + 0x30;
}

protected internal void MapTo(ref int C1, ref int C2, int HighC1)
{
  // Undoes MapFrom's cell ranges. Above 0xA0 is a high cell and also sets C1 to HighC1, 0x91..0xA0
  // returns to 0x6F..0x7E, and anything else goes back by C2-0x30+0x20. In every case 0x20 is then
  // added to C1; for example C2=0xB0 with HighC1=1 gives C1=0x21, C2=0x30.
  if (C2 > 0xA0)
  {
    C1 = HighC1;
    C2 = C2-0xA0+0x20;
  }
  else if (C2 > 0x90)
    C2 = C2-0x90+0x6E;
  else
    C2 = C2-0x30+0x20;
  C1 = C1+0x20;
}

public override TPlCharset.MetaClass GetMetaClass()
{
  return MetaClass.fInstance;
}

public new class MetaClass : TPlConvertingCharset.MetaClass
{
  public new static MetaClass Instance
  {
    get
    {
      return fInstance;
    }
  }

  internal static readonly MetaClass fInstance;

  static MetaClass()
  {
    fInstance = new MetaClass();
  }

  public override Type ActualType
  {
    get
    {
      return typeof(TPlJohabNonHangul);
    }
  }

  public override object @new()
  {
    return new TPlJohabNonHangul();
  }

  public override object @new(int Shift)
  {
    return new TPlJohabNonHangul(Shift);
  }

  public override object @new(bool NoInit)
  {
    return new TPlJohabNonHangul(NoInit);
  }
}

public TPlJohabNonHangul()
{
}

public TPlJohabNonHangul(int Shift) : base(Shift)
{
}

public TPlJohabNonHangul(bool NoInit) : base(NoInit)
{
}
}

}
