/*
 * Defines the KOI8-U Cyrillic charset for Ukrainian as a TPlASCII subclass that registers its
 * MetaClass singleton in its static constructor and supplies alias, category and description text.
 * The nested MetaClass reports the type and creates instances through @new overloads that forward
 * to the matching constructors.
 */
using System;

namespace csKOI8U
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public class TPlKOI8U: SBChSConvBase.TPlASCII
  {
    /// <summary>
    /// Runs once, before first use of the type or when forced through
    /// RuntimeHelpers.RunClassConstructor; reading Instance first runs the nested static
    /// constructor, so a non-null singleton is registered.
    /// </summary>
    static TPlKOI8U()
    {
      SBChSConvBase.__Global.RegisterCharset(TPlKOI8U.MetaClass.Instance);
    }

    /// <summary>
    /// Comma-separated with no spaces: four names, ending with the numeric 21866.
    /// </summary>
    protected internal override string GetAliases()
    {
      return "koi8-u,csKOI8U,koi8u,21866";
    }

    public override string GetCategory()
    {
      return SBChSConvConsts.__Global.SCyrillicCategory;
    }

    public override string GetDescription()
    {
      return "Cyrillic/Ukrainian (KOI8-U)";
    }

    public virtual TPlKOI8U.MetaClass GetMetaClass()
    {
      return TPlKOI8U.MetaClass.fInstance;
    }


    public  TPlKOI8U()
    {}

    public  TPlKOI8U( int Shift):
      base(Shift)
    {}

    public  TPlKOI8U( bool NoInit):
      base(NoInit)
    {}

    public class MetaClass: SBChSConvBase.TPlASCII.MetaClass
    {
      internal static readonly TPlKOI8U.MetaClass fInstance;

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
          return typeof(TPlKOI8U);
        }
      }

      static MetaClass()
      {
        fInstance = new TPlKOI8U.MetaClass();
      }

      public override object @new()
      {
        return new TPlKOI8U();
      }
      
      public override object @new(int Shift)
      {
        return new TPlKOI8U(Shift);
      }

      public override object @new(bool NoInit)
      {
        return new TPlKOI8U(NoInit);
      }
    }
  }
}
