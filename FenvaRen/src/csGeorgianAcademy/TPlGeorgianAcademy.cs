/*
 * Defines the Georgian Academy charset as a TPlASCII subclass with a single alias. First use of
 * the class registers its metaclass singleton with __Global. Because GetMetaClass and ActualType
 * are declared new, their answers reach only callers whose reference is typed as this class or its
 * metaclass.
 */
using System;
using SBChSConvBase;

namespace csGeorgianAcademy
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlGeorgianAcademy: TPlASCII
  {
static TPlGeorgianAcademy()
  {
  // Touching MetaClass.Instance runs MetaClass's static constructor first, so the registered
  // singleton is never null.
  __Global.RegisterCharset(MetaClass.Instance);
  }
protected internal override string GetAliases()
  {
  return "georgian-academy";
  }
#pragma warning disable 626, 109
          
public override string GetCategory()
  {
  return "South European";
  }
          
public override string GetDescription()
  {
  return "Georgian (Academy)";
  }
  
/// <summary>
/// Hides rather than overrides; through a TPlASCII reference the base method runs.
/// </summary>
public virtual new TPlGeorgianAcademy.MetaClass GetMetaClass()
  {
  return TPlGeorgianAcademy.MetaClass.fInstance;
  }
#pragma warning restore 626, 109
  
  
public TPlGeorgianAcademy()
  {
  }
  
public TPlGeorgianAcademy(int Shift): base(Shift)
  {
  }
  
public TPlGeorgianAcademy(bool NoInit): base(NoInit)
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
      return typeof(TPlGeorgianAcademy);
      }
    }
  
static MetaClass()
    {
    fInstance = new MetaClass();
    }
  
public override object @new()
    {
    // Builds an instance with the parameterless constructor, which also leads TPlASCII to run its
    // own parameterless constructor.
    return new TPlGeorgianAcademy();
    }
  
public override object @new(int Shift)
    {
    return new TPlGeorgianAcademy(Shift);
    }
  
public override object @new(bool NoInit)
    {
    return new TPlGeorgianAcademy(NoInit);
    }
  
  }
  
    #endregion
  }
}
