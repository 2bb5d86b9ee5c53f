/*
 * Extends the ISO-2022-CN tables with CNS 11643 planes 3 to 7, so the custom ISO 2022 base sees
 * nine parts in four groups. As in ISO-2022-CN, the parts are described by index-aligned arrays of
 * charsets, designation escapes and group numbers. Each group has a shift string and a
 * single-shift string, and the static constructor registers the charset with __Global.
 */
using System;

using SBConstants;
using SBUtils;
using SBChSConvBase;

namespace SBChSCJK
{

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlISO_2022_CN_EXT : TPlCustomISO_2022Charset
{
private static readonly TPlCharset.MetaClass[] CharsetArr = new TPlCharset.MetaClass[] { 
  TPlASCII.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance, 
  csCNS_11643_1.TPlCNS_11643_1.MetaClass.Instance, csCNS_11643_2.TPlCNS_11643_2.MetaClass.Instance, csCNS_11643_3.TPlCNS_11643_3.MetaClass.Instance, 
  csCNS_11643_4.TPlCNS_11643_4.MetaClass.Instance, csCNS_11643_5.TPlCNS_11643_5.MetaClass.Instance, csCNS_11643_6.TPlCNS_11643_6.MetaClass.Instance, 
  csCNS_11643_7.TPlCNS_11643_7.MetaClass.Instance };

/// <summary>
/// One designation per entry of CharsetArr. Planes 3 to 7 use the ESC $ + form, whose intermediate
/// byte differs from the ESC $ ) and ESC $ * forms used by the earlier parts.
/// </summary>
private static readonly TByteArrayConst[] CharsetDesignations = new TByteArrayConst[] {
  "", "\x1B$)A", 
  "\x1B$)G", "\x1B$*H", "\x1B$+I", 
  "\x1B$+J", "\x1B$+K", "\x1B$+L", 
  "\x1B$+M" };

/// <summary>
/// Planes 3 through 7 all fall in group 3, so they share one single-shift string. The first four
/// values are the same as in ISO-2022-CN.
/// </summary>
private static readonly int[] CharsetGroupArr = new int[] { 0, 1, 
  1, 2, 3, 
  3, 3, 3, 3 };

/// <summary>
/// Groups 2 and 3 carry empty shift strings. Their single-shift strings below differ only in the
/// final letter: N for group 2 and O for group 3.
/// </summary>
private static readonly TByteArrayConst[] GroupShiftStrings = new TByteArrayConst[]
  { (TByteArrayConst)(char)15, (TByteArrayConst)(char)14, "", "" };

private static readonly TByteArrayConst[] GroupSingleShiftStrings = new TByteArrayConst[]
  { "", "", "\x1BN", "\x1BO" };

static TPlISO_2022_CN_EXT()
{
  __Global.RegisterCharset(MetaClass.Instance);
}

protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
{
  return CharsetArr[Index];
}

protected internal override int GetCharsetsCount()
{
  // Must equal the length of CharsetArr, CharsetDesignations and CharsetGroupArr, which are all
  // nine entries long.
  return 9;
}

protected internal override byte[] GetCharsetDesignationString(int Index)
{
  return CharsetDesignations[Index];
}

protected internal override int GetCharsetGroup(int Index)
{
  return CharsetGroupArr[Index];
}

protected internal override int GetGroupsCount()
{
  // Four groups, matching the highest value 3 in CharsetGroupArr and the length of both group
  // string tables.
  return 4;
}

protected internal override byte[] GetGroupShiftString(int GroupIndex)
{
  return GroupShiftStrings[GroupIndex];
}

protected internal override byte[] GetGroupSingleShiftString(int GroupIndex)
{
  return GroupSingleShiftStrings[GroupIndex];
}

protected internal override string GetAliases()
{
  return "iso-2022-cn-ext";
}

public override string GetDescription()
{
  return "Chinese Simplified (ISO-2022-CN-EXT)";
}

public override string GetCategory()
{
  return "Chinese";
}

public class MetaClass : TPlCustomISO_2022Charset.MetaClass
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
      return typeof(TPlISO_2022_CN_EXT);
    }
  }

  public override object @new()
  {
    return new TPlISO_2022_CN_EXT();
  }

  public override object @new(bool NoInit)
  {
    return new TPlISO_2022_CN_EXT(NoInit);
  }

  public override object @new(int Shift)
  {
    return new TPlISO_2022_CN_EXT(Shift);
  }
}

public override TPlCharset.MetaClass GetMetaClass()
{
  return MetaClass.fInstance;
}

public TPlISO_2022_CN_EXT()
{
}

public TPlISO_2022_CN_EXT(bool NoInit) : base(NoInit)
{
}

public TPlISO_2022_CN_EXT(int Shift) : base(Shift)
{
}
}

}
