/*
 * Declares the Thai charset as a TPlASCII subclass and registers its metaclass singleton with
 * __Global when the class is first initialised. Its aliases, category and description are exposed
 * as plain strings.
 */
using System;
using SBChSConvBase;

namespace csCP874
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP874: TPlASCII
  {
static TPlCP874()
  {
  __Global.RegisterCharset(MetaClass.Instance);
  }
protected internal override string GetAliases()
  {
  // One comma-separated string holding six names.
  return "windows-874,cp874,dos-874,ibm874,tis-620,874";
  }
#pragma warning disable 626, 109
          
public override string GetCategory()
  {
  return "South-West Asian";
  }
          
public override string GetDescription()
  {
  return "Thai (ISO-8859-11/TIS-620/Windows-874)";
  }
  
public virtual new TPlCP874.MetaClass GetMetaClass()
  {
  return TPlCP874.MetaClass.fInstance;
  }
#pragma warning restore 626, 109
  
  
public TPlCP874()
  {
  }
  
public TPlCP874(int Shift): base(Shift)
  {
  }
  
public TPlCP874(bool NoInit): base(NoInit)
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
  
/// <summary>
/// Declared new, so reading ActualType through a TPlASCII.MetaClass reference yields the base
/// value; only a TPlCP874.MetaClass reference yields typeof(TPlCP874).
/// </summary>
public virtual new System.Type ActualType
    {
    get
      {
      return typeof(TPlCP874);
      }
    }
  
static MetaClass()
    {
    // Runs before the first static member access, so Instance already holds the singleton when the
    // outer static constructor reads it.
    fInstance = new MetaClass();
    }
  
public override object @new()
    {
    return new TPlCP874();
    }
  
public override object @new(int Shift)
    {
    return new TPlCP874(Shift);
    }
  
public override object @new(bool NoInit)
    {
    return new TPlCP874(NoInit);
    }
  
  }
  
    #endregion
  }
}
