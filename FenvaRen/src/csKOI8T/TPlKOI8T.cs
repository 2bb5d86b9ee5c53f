/*
 * Defines the KOI8-T Cyrillic charset for Tajik as a TPlASCII subclass whose static constructor
 * registers its MetaClass singleton, and which supplies alias, category and description text. The
 * nested MetaClass reports the type and builds instances through @new overloads that forward to
 * the three constructors.
 */
using System;

namespace csKOI8T
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public class TPlKOI8T: SBChSConvBase.TPlASCII
  {
    /// <summary>
    /// Runs once, before first use of the type or when forced through
    /// RuntimeHelpers.RunClassConstructor; reading Instance first runs the nested static
    /// constructor, so a non-null singleton is registered.
    /// </summary>
    static TPlKOI8T()
    {
      SBChSConvBase.__Global.RegisterCharset(TPlKOI8T.MetaClass.Instance);
    }

    /// <summary>
    /// A single name with no comma, unlike the other KOI8 charsets.
    /// </summary>
    protected internal override string GetAliases()
    {
      return "koi8-t";
    }

    public override string GetCategory()
    {
      return SBChSConvConsts.__Global.SCyrillicCategory;
    }

    public override string GetDescription()
    {
      return "Cyrillic/Tajik (KOI8-T)";
    }

    public virtual TPlKOI8T.MetaClass GetMetaClass()
    {
      return TPlKOI8T.MetaClass.fInstance;
    }


    public  TPlKOI8T()
    {}

    public  TPlKOI8T( int Shift):
      base(Shift)
    {}

    public  TPlKOI8T( bool NoInit):
      base(NoInit)
    {}

    public class MetaClass: SBChSConvBase.TPlASCII.MetaClass
    {
      internal static readonly TPlKOI8T.MetaClass fInstance;

      public  MetaClass()
      {}

      public static MetaClass Instance
      { get
        {
          return fInstance;
        }
      }

      public virtual System.Type ActualType
      { get
        {
          return typeof(TPlKOI8T);
        }
      }

      static MetaClass()
      {
        fInstance = new TPlKOI8T.MetaClass();
      }

      public override object @new()
      {
        return new TPlKOI8T();
      }
      
      public override object @new(int Shift)
      {
        return new TPlKOI8T(Shift);
      }

      public override object @new(bool NoInit)
      {
        return new TPlKOI8T(NoInit);
      }
    }
  }
}
