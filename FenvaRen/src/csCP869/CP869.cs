/*
 * Declares the modern Greek IBM-869 charset on top of TPlASCII. Its static constructor hands the
 * metaclass singleton to __Global.RegisterCharset. The singleton's @new overloads then rebuild
 * instances through the matching constructors.
 */
using System;
using SBChSConvBase;

namespace csCP869
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP869: TPlASCII
  {
static TPlCP869()
  {
  __Global.RegisterCharset(MetaClass.Instance);
  }
protected internal override string GetAliases()
  {
  return "dos-869,ibm869,cp-gr,cp869,869,csIBM869";
  }
#pragma warning disable 626, 109
          
public override string GetCategory()
  {
  return "South European";
  }
          
public override string GetDescription()
  {
  return "Greek, Modern (IBM-869)";
  }
  
/// <summary>
/// Marked new rather than override, so a call through a TPlASCII reference reaches the base method;
/// only a TPlCP869-typed reference returns this metaclass.
/// </summary>
public virtual new TPlCP869.MetaClass GetMetaClass()
  {
  return TPlCP869.MetaClass.fInstance;
  }
#pragma warning restore 626, 109
  
  
public TPlCP869()
  {
  }
  
public TPlCP869(int Shift): base(Shift)
  {
  }
  
public TPlCP869(bool NoInit): base(NoInit)
  {
  }
  
  
    #region Class MetaClass

[global::System.Runtime.InteropServices.ComVisible(true)]
public new class MetaClass: TPlASCII.MetaClass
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
  
public virtual new System.Type ActualType
    {
    get
      {
      return typeof(TPlCP869);
      }
    }
  
static MetaClass()
    {
    fInstance = new MetaClass();
    }
  
public override object @new()
    {
    return new TPlCP869();
    }
  
public override object @new(int Shift)
    {
    return new TPlCP869(Shift);
    }
  
public override object @new(bool NoInit)
    {
    return new TPlCP869(NoInit);
    }
  
  }
  
    #endregion
  }
}
