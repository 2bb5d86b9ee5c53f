/*
 * Declares the Greek IBM-875 charset on TPlTableCharset rather than TPlASCII and registers its
 * metaclass singleton at class initialisation. Unlike the ASCII-based charsets, its GetMetaClass
 * and ActualType override the base members, so they give this class's answers even through
 * base-typed references.
 */
using System;
using SBChSConvBase;

namespace csCP875
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP875: TPlTableCharset
  {
static TPlCP875()
  {
  __Global.RegisterCharset(MetaClass.Instance);
  }
protected internal override string GetAliases()
  {
  return "ibm875,ibm-875,cp875,875";
  }
#pragma warning disable 626, 109
          
public override string GetCategory()
  {
  return "South European";
  }
          
public override string GetDescription()
  {
  return "Greek (IBM-875)";
  }
  
public override TPlCharset.MetaClass GetMetaClass()
  {
  // Returns the concrete singleton typed as the base TPlCharset.MetaClass, as the override
  // signature requires.
  return TPlCP875.MetaClass.fInstance;
  }
#pragma warning restore 626, 109
  
  
public TPlCP875()
  {
  }
  
public TPlCP875(int Shift): base(Shift)
  {
  }
  
public TPlCP875(bool NoInit): base(NoInit)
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
      return typeof(TPlCP875);
      }
    }
  
static MetaClass()
    {
    fInstance = new MetaClass();
    }
  
public override object @new()
    {
    return new TPlCP875();
    }
  
/// <summary>
/// Forwards Shift to the matching constructor, which passes it straight to TPlTableCharset.
/// </summary>
public override object @new(int Shift)
    {
    return new TPlCP875(Shift);
    }
  
public override object @new(bool NoInit)
    {
    return new TPlCP875(NoInit);
    }
  
  }
  
    #endregion
  }
}
