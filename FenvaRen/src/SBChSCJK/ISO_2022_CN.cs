/*
 * Describes ISO-2022-CN to the custom ISO 2022 base through four index-aligned tables: the part
 * charsets, the escape sequence that designates each part, the group each part belongs to, and
 * per-group shift and single-shift strings. A part's group number selects which entry of
 * GroupShiftStrings and GroupSingleShiftStrings applies to it. The static constructor registers
 * the charset with __Global.
 */
using System;

using SBConstants;
using SBUtils;
using SBChSConvBase;

namespace SBChSCJK
{

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlISO_2022_CN : TPlCustomISO_2022Charset
{
private static readonly TPlCharset.MetaClass[] CharsetArr = new TPlCharset.MetaClass[] { 
  TPlASCII.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance, csCNS_11643_1.TPlCNS_11643_1.MetaClass.Instance, csCNS_11643_2.TPlCNS_11643_2.MetaClass.Instance };

/// <summary>
/// ASCII at index 0 has an empty designation. Each other entry begins with the ESC byte 0x1B and
/// belongs to the part at the same index in CharsetArr.
/// </summary>
private static readonly TByteArrayConst[] CharsetDesignations = new TByteArrayConst[] {
  "", "\x1B$)A", "\x1B$)G", "\x1B$*H" };

/// <summary>
/// ASCII is group 0, GB 2312 and CNS plane 1 share group 1, and CNS plane 2 alone is group 2. Each
/// value must be a valid index into both group string tables, which have 3 entries.
/// </summary>
private static readonly int[] CharsetGroupArr = new int[] { 0, 1, 1, 2 };

/// <summary>
/// Group 0 uses control character 15 and group 1 uses control character 14 as shift strings. Group
/// 2 has an empty shift string and a non-empty single-shift string instead.
/// </summary>
private static readonly TByteArrayConst[] GroupShiftStrings = new TByteArrayConst[]
  { (TByteArrayConst)(char)15, (TByteArrayConst)(char)14, "" };

/// <summary>
/// Only group 2 has a single-shift string, ESC followed by N.
/// </summary>
private static readonly TByteArrayConst[] GroupSingleShiftStrings = new TByteArrayConst[]
  { "", "", "\x1BN" };

static TPlISO_2022_CN()
{
  __Global.RegisterCharset(MetaClass.Instance);
}

protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
{
  return CharsetArr[Index];
}

protected internal override int GetCharsetsCount()
{
  return 4;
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
  return 3;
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
  return "iso-2022-cn";
}

public override string GetDescription()
{
  return "Chinese Simplified (ISO-2022-CN)";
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
      return typeof(TPlISO_2022_CN);
    }
  }

  public override object @new()
  {
    return new TPlISO_2022_CN();
  }

  public override object @new(bool NoInit)
  {
    return new TPlISO_2022_CN(NoInit);
  }

  public override object @new(int Shift)
  {
    return new TPlISO_2022_CN(Shift);
  }
}

public override TPlCharset.MetaClass GetMetaClass()
{
  return MetaClass.fInstance;
}

public TPlISO_2022_CN()
{
}

public TPlISO_2022_CN(bool NoInit) : base(NoInit)
{
}

public TPlISO_2022_CN(int Shift) : base(Shift)
{
}
}

}
