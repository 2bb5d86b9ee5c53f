/*
 * Declares Big5-HKSCS as a mixed charset built from two parts, the Big5 table and the HKSCS data
 * table. Both parts use a shift of zero. The static constructor registers the charset with
 * __Global, and the nested MetaClass singleton builds instances with any of the three
 * constructors.
 */
using System;

using SBConstants;
using SBUtils;
using SBChSConvBase;

namespace SBChSCJK
{

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlBigFiveHKSCS : TPlMixedCharset
{
/// <summary>
/// Order matters: GetCharsetClass(0) returns Big5 and GetCharsetClass(1) returns HKSCS.
/// GetCharsetsCount must stay equal to this array's length, or GetCharsetClass will index past its
/// end.
/// </summary>
private static readonly TPlCharset.MetaClass[] CharsetArr = new TPlCharset.MetaClass[] { 
  csBigFive.TPlBigFive.MetaClass.Instance, csHKSCS.TPlHKSCSData.MetaClass.Instance };

static TPlBigFiveHKSCS()
{
  // A static constructor runs once, before the first instance is created or a static member of
  // TPlBigFiveHKSCS is used. Touching only the nested MetaClass does not run it.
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
  return "Big5-HKSCS,Big5HKSCS,Big5_HKSCS";
}

public override string GetDescription()
{
  return "Chinese Traditional (Big5 HKSCS)";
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
      return typeof(TPlBigFiveHKSCS);
    }
  }

  public override object @new()
  {
    return new TPlBigFiveHKSCS();
  }

  public override object @new(int Shift)
  {
    return new TPlBigFiveHKSCS(Shift);
  }

  public override object @new(bool NoInit)
  {
    return new TPlBigFiveHKSCS(NoInit);
  }
}

public override TPlCharset.MetaClass GetMetaClass()
{
  return MetaClass.fInstance;
}

public TPlBigFiveHKSCS()
{
}

public TPlBigFiveHKSCS(int Shift) : base(Shift)
{
}

public TPlBigFiveHKSCS(bool NoInit) : base(NoInit)
{
}
}

}//namespace
