/*
 * Defines the KOI8-RU charset for Russian, Belarusian and Ukrainian as a TPlASCII subclass that
 * registers its MetaClass singleton in its static constructor and supplies alias, category and
 * description text. The nested MetaClass reports the type and creates instances through @new
 * overloads that forward to the matching constructors.
 */
using System;

namespace csKOI8RU
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public class TPlKOI8RU: SBChSConvBase.TPlASCII
  {
    /// <summary>
    /// Runs once, before first use of the type or when forced through
    /// RuntimeHelpers.RunClassConstructor; reading Instance first runs the nested static
    /// constructor, so the registered singleton is never null.
    /// </summary>
    static TPlKOI8RU()
    {
      SBChSConvBase.__Global.RegisterCharset(TPlKOI8RU.MetaClass.Instance);
    }

    /// <summary>
    /// Comma-separated with no spaces: three names, with no numeric alias.
    /// </summary>
    protected internal override string GetAliases()
    {
      return "koi8-ru,csKOI8RU,koi8ru";
    }

    public override string GetCategory()
    {
      return SBChSConvConsts.__Global.SCyrillicCategory;
    }

    public override string GetDescription()
    {
      return "Cyrillic/Russian-Belarusian-Ukrainian (KOI8-RU)";
    }

    public virtual TPlKOI8RU.MetaClass GetMetaClass()
    {
      return TPlKOI8RU.MetaClass.fInstance;
    }


    public  TPlKOI8RU()
    {}

    public  TPlKOI8RU( int Shift):
      base(Shift)
    {}

    public  TPlKOI8RU( bool NoInit):
      base(NoInit)
    {}

    public class MetaClass: SBChSConvBase.TPlASCII.MetaClass
    {
      internal static readonly TPlKOI8RU.MetaClass fInstance;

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
          return typeof(TPlKOI8RU);
        }
      }

      static MetaClass()
      {
        fInstance = new TPlKOI8RU.MetaClass();
      }

      public override object @new()
      {
        return new TPlKOI8RU();
      }
      
      public override object @new(int Shift)
      {
        return new TPlKOI8RU(Shift);
      }

      public override object @new(bool NoInit)
      {
        return new TPlKOI8RU(NoInit);
      }
    }
  }
}
