/*
 * Supplies a TPlTableCharset subclass and its metaclass factory, without registering itself. No
 * static constructor here calls __Global.RegisterCharset, and the class declares no aliases,
 * category or description.
 */
using System;
using SBChSConvBase;

namespace csGBK
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlGBKData: TPlTableCharset
  {
#pragma warning disable 626, 109
  
public override TPlCharset.MetaClass GetMetaClass()
  {
  return TPlGBKData.MetaClass.fInstance;
  }
#pragma warning restore 626, 109
  
  
public TPlGBKData()
  {
  }
  
public TPlGBKData(int Shift): base(Shift)
  {
  }
  
public TPlGBKData(bool NoInit): base(NoInit)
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
  
/// <summary>
/// Overridden, so code holding only a TPlTableCharset.MetaClass reference can still learn that this
/// metaclass builds TPlGBKData.
/// </summary>
public override System.Type ActualType
    {
    get
      {
      return typeof(TPlGBKData);
      }
    }
  
static MetaClass()
    {
    // Created once by the static constructor; GetMetaClass and Instance both return this same
    // object.
    fInstance = new MetaClass();
    }
  
public override object @new()
    {
    return new TPlGBKData();
    }
  
public override object @new(int Shift)
    {
    return new TPlGBKData(Shift);
    }
  
public override object @new(bool NoInit)
    {
    return new TPlGBKData(NoInit);
    }
  
  }
  
    #endregion
  }
}
