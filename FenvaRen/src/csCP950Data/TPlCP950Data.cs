/*
 * Declares a TPlTableCharset subclass and a metaclass singleton that can create it through any of
 * its three constructors. It has no static constructor and gives no aliases, category or
 * description, so nothing here registers it with __Global.
 */
using System;
using SBChSConvBase;

namespace csCP950Data
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP950Data: TPlTableCharset
  {
#pragma warning disable 626, 109
  
/// <summary>
/// Because this overrides the base member, a caller holding a TPlCharset reference still gets this
/// class's metaclass.
/// </summary>
public override TPlCharset.MetaClass GetMetaClass()
  {
  return TPlCP950Data.MetaClass.fInstance;
  }
#pragma warning restore 626, 109
  
  
public TPlCP950Data()
  {
  }
  
public TPlCP950Data(int Shift): base(Shift)
  {
  }
  
public TPlCP950Data(bool NoInit): base(NoInit)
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
  
public override Type ActualType
    {
    get
      {
      return typeof(TPlCP950Data);
      }
    }
  
static MetaClass()
    {
    fInstance = new MetaClass();
    }
  
public override object @new()
    {
    return new TPlCP950Data();
    }
  
public override object @new(int Shift)
    {
    return new TPlCP950Data(Shift);
    }
  
public override object @new(bool NoInit)
    {
    return new TPlCP950Data(NoInit);
    }
  
  }
  
    #endregion
  }
}
