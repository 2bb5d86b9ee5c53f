/*
 * Declares a TPlTableCharset subclass and its metaclass singleton; the singleton's @new overloads
 * mirror the three constructors. Unlike the ASCII-based charsets, it has no static constructor,
 * aliases, category or description, so it does not register itself.
 */
using System;
using SBChSConvBase;

namespace csGB_2312
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlGB_2312: TPlTableCharset
  {
#pragma warning disable 626, 109
  
/// <summary>
/// Overrides the base member, so calls through TPlCharset return this singleton.
/// </summary>
public override TPlCharset.MetaClass GetMetaClass()
  {
  return TPlGB_2312.MetaClass.fInstance;
  }
#pragma warning restore 626, 109
  
  
public TPlGB_2312()
  {
  }
  
public TPlGB_2312(int Shift): base(Shift)
  {
  }
  
public TPlGB_2312(bool NoInit): base(NoInit)
  {
  }
  
  
    #region Class MetaClass

[global::System.Runtime.InteropServices.ComVisible(true)]
public new class MetaClass: TPlTableCharset.MetaClass
  {
  
internal static readonly MetaClass fInstance;
  
  
public MetaClass()
    {
    }
  
public static MetaClass Instance
    {
    get
      {
      return fInstance;
      }
    }
  
public override System.Type ActualType
    {
    get
      {
      return typeof(TPlGB_2312);
      }
    }
  
static MetaClass()
    {
    fInstance = new MetaClass();
    }
  
public override object @new()
    {
    return new TPlGB_2312();
    }
  
public override object @new(int Shift)
    {
    return new TPlGB_2312(Shift);
    }
  
/// <summary>
/// The NoInit flag goes unchanged through the constructor to TPlTableCharset.
/// </summary>
public override object @new(bool NoInit)
    {
    return new TPlGB_2312(NoInit);
    }
  
  }
  
    #endregion
  }
}
