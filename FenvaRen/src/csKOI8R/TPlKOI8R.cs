/*
 * Defines the KOI8-R Cyrillic charset as a TPlASCII subclass that registers its MetaClass
 * singleton from its static constructor and supplies alias, category and description text. The
 * nested MetaClass reports the type and creates instances through @new overloads that forward to
 * the three constructors.
 */
using System;

namespace csKOI8R
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public class TPlKOI8R: SBChSConvBase.TPlASCII
  {
    /// <summary>
    /// Runs once, before first use of the type or when forced through
    /// RuntimeHelpers.RunClassConstructor; reading Instance triggers the nested static constructor
    /// first, so a non-null singleton is registered.
    /// </summary>
    static TPlKOI8R()
    {
      SBChSConvBase.__Global.RegisterCharset(TPlKOI8R.MetaClass.Instance);
    }

    /// <summary>
    /// Comma-separated with no spaces: six names, the last being the numeric 20866.
    /// </summary>
    protected internal override string GetAliases()
    {
      return "koi8-r,csKOI8R,koi,koi8,koi8r,20866";
    }

    public override string GetCategory()
    {
      return SBChSConvConsts.__Global.SCyrillicCategory;
    }

    public override string GetDescription()
    {
      return "Cyrillic (KOI8-R)";
    }

    public virtual TPlKOI8R.MetaClass GetMetaClass()
    {
      return TPlKOI8R.MetaClass.fInstance;
    }


    public  TPlKOI8R()
    {}

    public  TPlKOI8R( int Shift):
      base(Shift)
    {}

    public  TPlKOI8R( bool NoInit):
      base(NoInit)
    {}

    public class MetaClass: SBChSConvBase.TPlASCII.MetaClass
    {
      internal static readonly TPlKOI8R.MetaClass fInstance;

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
          return typeof(TPlKOI8R);
        }
      }

      static MetaClass()
      {
        fInstance = new TPlKOI8R.MetaClass();
      }

      public override object @new()
      {
        return new TPlKOI8R();
      }
      
      public override object @new(int Shift)
      {
        return new TPlKOI8R(Shift);
      }

      public override object @new(bool NoInit)
      {
        return new TPlKOI8R(NoInit);
      }
    }
  }
}
