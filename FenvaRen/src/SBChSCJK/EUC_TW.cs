/*
 * Builds EUC-TW on the custom EUC base from three parts: ASCII, CNS 11643 plane 1, and the
 * prefixed multi-plane CNS 11643 charset defined alongside it. GetCharsetClass and GetCharsetShift
 * read parallel arrays by the same index. The static constructor registers the charset under the
 * euc-tw aliases.
 */
using System;

using SBConstants;
using SBUtils;
using SBChSConvBase;

namespace SBChSCJK
{

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlEUC_TW : TPlCustomEUCCharset
{
/// <summary>
/// Index 2 is TPlCNS_11643 itself. Characters it encodes carry that class's plane prefix byte
/// (0xA1..0xA7 or 0xAF) ahead of the plane's bytes.
/// </summary>
private static readonly TPlCharset.MetaClass[] CharsetArr = new TPlCharset.MetaClass[] { 
  TPlASCII.MetaClass.Instance, csCNS_11643_1.TPlCNS_11643_1.MetaClass.Instance, TPlCNS_11643.MetaClass.Instance };

/// <summary>
/// Plane 1 at index 1 uses shift 128; ASCII and the multi-plane part use 0.
/// </summary>
private static readonly int[] CharsetShiftArr = new int[] { 0, 128, 0 };

static TPlEUC_TW()
{
  __Global.RegisterCharset(MetaClass.Instance);
}

protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
{
  return CharsetArr[Index];
}

protected internal override int GetCharsetsCount()
{
  return 3;
}

protected internal override int GetCharsetShift(int Index)
{
  return CharsetShiftArr[Index];
}

protected internal override string GetAliases()
{
  return "euc-tw,euc_tw,euctw,csEUCTW";
}

public override string GetDescription()
{
  return "Chinese Traditional (EUC-TW)";
}

public override string GetCategory()
{
  return "Chinese";
}

public class MetaClass : TPlCustomEUCCharset.MetaClass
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
      return typeof(TPlEUC_TW);
    }
  }

  public override object @new()
  {
    return new TPlEUC_TW();
  }

  public override object @new(bool NoInit)
  {
    return new TPlEUC_TW(NoInit);
  }

  public override object @new(int Shift)
  {
    return new TPlEUC_TW(Shift);
  }
}

public override TPlCharset.MetaClass GetMetaClass()
{
  return MetaClass.fInstance;
}

public TPlEUC_TW()
{
}

public TPlEUC_TW(bool NoInit) : base(NoInit)
{
}

public TPlEUC_TW(int Shift) : base(Shift)
{
}
}

}//namespace
