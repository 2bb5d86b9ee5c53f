/*
 * Defines Korean CP949 as a mix of three parts: KS X 1001, the UHC table and ISO 8859-1. Each part
 * takes its own shift from CharsetShiftArr, and the static constructor registers the charset with
 * __Global. Position i in CharsetArr pairs with position i in CharsetShiftArr, and
 * GetCharsetsCount returns 3 to match both arrays.
 */
using System;

using SBConstants;
using SBUtils;
using SBChSConvBase;

namespace SBChSCJK
{

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP949 : TPlMixedCharset
{
private static readonly TPlCharset.MetaClass[] CharsetArr = new TPlCharset.MetaClass[] { 
  csKS_X_1001.TPlKS_X_1001.MetaClass.Instance, csUHC.TPlUHC.MetaClass.Instance, SBChSConvBase.TPlISO_8859_1.MetaClass.Instance };

/// <summary>
/// Only KS X 1001 at index 0 gets a shift of 0x80; the UHC and ISO 8859-1 parts use 0. Adding a
/// part needs an entry here, an entry in CharsetArr and a larger count.
/// </summary>
private static readonly int [] CharsetShiftArr = new int[] { 0x80, 0, 0 };

static TPlCP949()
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
  // Comma-separated list of names offered for this charset, including several KS C 5601 spellings
  // and the bare number 949.
  return "ks_c_5601-1987,csKSC56011987,iso-ir-149,korean,ks_c_5601,ks_c_5601_1987,ks_c_5601-1989,KSC_5601,KSC5601,cp949,949";
}

public override string GetDescription()
{
  return "Korean (CP949)";
}

public override string GetCategory()
{
  return "Korean";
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
      return typeof(TPlCP949);
    }
  }

  public override object @new()
  {
    return new TPlCP949();
  }

  public override object @new(int Shift)
  {
    return new TPlCP949(Shift);
  }

  public override object @new(bool NoInit)
  {
    return new TPlCP949(NoInit);
  }
}

public override TPlCharset.MetaClass GetMetaClass()
{
  return MetaClass.fInstance;
}

public TPlCP949()
{
}

public TPlCP949(int Shift) : base(Shift)
{
}

public TPlCP949(bool NoInit) : base(NoInit)
{
}
}

}
