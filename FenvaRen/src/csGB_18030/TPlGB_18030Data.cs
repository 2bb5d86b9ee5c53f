/*
 * Provides a TPlTableCharset subclass for GB 18030 data, with a metaclass singleton whose @new
 * overloads mirror its three constructors. The class has no static constructor of its own, so
 * nothing here registers it with __Global or gives it aliases.
 */
using System;
using SBChSConvBase;

namespace csGB_18030
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlGB_18030Data: TPlTableCharset
  {
#pragma warning disable 626, 109
  
/// <summary>
/// An override, so lookups through a TPlCharset reference return this singleton, not the base one.
/// </summary>
public override TPlCharset.MetaClass GetMetaClass()
  {
  return TPlGB_18030Data.MetaClass.fInstance;
  }
#pragma warning restore 626, 109
  
  
public TPlGB_18030Data()
  {
  }
  
public TPlGB_18030Data(int Shift): base(Shift)
  {
  }
  
public TPlGB_18030Data(bool NoInit): base(NoInit)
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
      return typeof(TPlGB_18030Data);
      }
    }
  
static MetaClass()
    {
    fInstance = new MetaClass();
    }
  
public override object @new()
    {
    return new TPlGB_18030Data();
    }
  
/// <summary>
/// Passes Shift through to the constructor with the same parameter, and from there to
/// TPlTableCharset.
/// </summary>
public override object @new(int Shift)
    {
    return new TPlGB_18030Data(Shift);
    }
  
public override object @new(bool NoInit)
    {
    return new TPlGB_18030Data(NoInit);
    }
  
  }
  
    #endregion
  }
}
