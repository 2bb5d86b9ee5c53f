/*
 * Defines Windows-950 as a mix of the CP950 data table followed by Big5, both with a shift of
 * zero. The static constructor registers it with __Global, and the nested MetaClass singleton
 * creates instances. Array order decides which part sits at index 0 and which at index 1, and
 * GetCharsetsCount must stay at the array length of 2.
 */
using System;

using SBConstants;
using SBUtils;
using SBChSConvBase;

namespace SBChSCJK
{
// CP 950

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP950 : TPlMixedCharset
{
/// <summary>
/// CP950 data comes before Big5, so GetCharsetClass(0) returns the CP950 data part and
/// GetCharsetClass(1) returns Big5.
/// </summary>
private static readonly TPlCharset.MetaClass[] CharsetArr = new TPlCharset.MetaClass[] { 
  csCP950Data.TPlCP950Data.MetaClass.Instance, csBigFive.TPlBigFive.MetaClass.Instance };

static TPlCP950()
{
  __Global.RegisterCharset(MetaClass.Instance);
}

protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
{
  return CharsetArr[Index];
}

protected internal override int GetCharsetsCount()
{
  return 2;
}

protected internal override int GetCharsetShift(int Index)
{
  return 0;
}

protected internal override string GetAliases()
{
  return "cp950,windows-950,950";
}

public override string GetDescription()
{
  return "Chinese Traditional (Windows-950)";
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
      return typeof(TPlCP950);
    }
  }

  public override object @new()
  {
    return new TPlCP950();
  }

  public override object @new(int Shift)
  {
    return new TPlCP950(Shift);
  }

  public override object @new(bool NoInit)
  {
    return new TPlCP950(NoInit);
  }
}

public override TPlCharset.MetaClass GetMetaClass()
{
  return MetaClass.fInstance;
}

public TPlCP950()
{
}

public TPlCP950(int Shift) : base(Shift)
{
}

public TPlCP950(bool NoInit) : base(NoInit)
{
}
}

}
