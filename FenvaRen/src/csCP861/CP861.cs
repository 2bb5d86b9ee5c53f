/*
 * Defines the Icelandic IBM-861 charset as a TPlASCII subclass. The static constructor passes the
 * metaclass singleton to __Global.RegisterCharset when the class is first initialised. That
 * singleton's @new overloads let the registry build instances through any of the three
 * constructors without naming TPlCP861.
 */
using System;
using SBChSConvBase;

namespace csCP861
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP861: TPlASCII
  {
static TPlCP861()
  {
  // Reading MetaClass.Instance runs the nested class's static constructor first, so fInstance is
  // already set when it is registered.
  __Global.RegisterCharset(MetaClass.Instance);
  }
protected internal override string GetAliases()
  {
  // All aliases come back as one comma-separated string.
  return "ibm861,cp-is,ibm-861,cp861,861,csIBM861";
  }
#pragma warning disable 626, 109
          
public override string GetCategory()
  {
  return "Central European";
  }
          
public override string GetDescription()
  {
  return "Icelandic (IBM-861)";
  }
  
public virtual new TPlCP861.MetaClass GetMetaClass()
  {
  return TPlCP861.MetaClass.fInstance;
  }
#pragma warning restore 626, 109
  
  
public TPlCP861()
  {
  }
  
public TPlCP861(int Shift): base(Shift)
  {
  }
  
public TPlCP861(bool NoInit): base(NoInit)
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
      return typeof(TPlCP861);
      }
    }
  
static MetaClass()
    {
    fInstance = new MetaClass();
    }
  
public override object @new()
    {
    return new TPlCP861();
    }
  
public override object @new(int Shift)
    {
    return new TPlCP861(Shift);
    }
  
public override object @new(bool NoInit)
    {
    return new TPlCP861(NoInit);
    }
  
  }
  
    #endregion
  }
}
