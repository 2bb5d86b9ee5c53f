/*
 * Defines GB 18030 as a mix of five parts: ASCII, the GB 18030 data table, GBK data, GB 2312 and
 * TPlGB_18030Code. The static constructor registers the charset with __Global. CharsetArr and
 * CharsetShiftArr are read in parallel by index, and GetCharsetsCount returns 5 to match them.
 */
using System;

using SBConstants;
using SBUtils;
using SBChSConvBase;

namespace SBChSCJK
{

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlGB_18030 : TPlMixedCharset
{
/// <summary>
/// Array position is the index passed to GetCharsetClass, with ASCII at 0 and TPlGB_18030Code last
/// at 4.
/// </summary>
private static readonly TPlCharset.MetaClass[] CharsetArr = new TPlCharset.MetaClass[] { 
  TPlASCII.MetaClass.Instance, csGB_18030.TPlGB_18030Data.MetaClass.Instance, csGBK.TPlGBKData.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance, TPlGB_18030Code.MetaClass.Instance };
/// <summary>
/// Only GB 2312 at index 3 gets shift 128, and the other four parts use 0. A new entry in
/// CharsetArr needs a matching entry here and a larger count.
/// </summary>
private static readonly int[] CharsetShiftArr = new int[] { 0, 0, 0, 128, 0 };

static TPlGB_18030()
{
  __Global.RegisterCharset(MetaClass.Instance);
}

protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
{
  return CharsetArr[Index];
}

protected internal override int GetCharsetsCount()
{
  return 5;
}

protected internal override int GetCharsetShift(int Index)
{
  return CharsetShiftArr[Index];
}

protected internal override string GetAliases()
{
  return "gb18030";
}

public override string GetDescription()
{
  return "Chinese Simplified (GB-18030)";
}

public override string GetCategory()
{
  return "Chinese";
}

public class MetaClass : TPlMixedCharset.MetaClass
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
      return typeof(TPlGB_18030);
    }
  }

  public override object @new()
  {
    return new TPlGB_18030();
  }

  public override object @new(int Shift)
  {
    return new TPlGB_18030(Shift);
  }

  public override object @new(bool NoInit)
  {
    return new TPlGB_18030(NoInit);
  }
}

public override TPlCharset.MetaClass GetMetaClass()
{
  return MetaClass.fInstance;
}

public TPlGB_18030()
{
}

public TPlGB_18030(int Shift) : base(Shift)
{
}

public TPlGB_18030(bool NoInit) : base(NoInit)
{
}
}

}
