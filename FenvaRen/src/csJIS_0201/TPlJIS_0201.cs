/*
 * Declares a TPlASCII subclass with a MetaClass singleton, created by the nested type's static
 * constructor, whose @new overloads build instances with the matching constructor. It has no
 * static constructor of its own and so does not call RegisterCharset itself.
 */
using System;

namespace csJIS_0201
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public class TPlJIS_0201: SBChSConvBase.TPlASCII
  {
    public virtual TPlJIS_0201.MetaClass GetMetaClass()
    {
      return TPlJIS_0201.MetaClass.fInstance;
    }


    public  TPlJIS_0201()
    {}

    public  TPlJIS_0201( int Shift):
      base(Shift)
    {}

    public  TPlJIS_0201( bool NoInit):
      base(NoInit)
    {}

    public class MetaClass: SBChSConvBase.TPlASCII.MetaClass
    {
      internal static readonly TPlJIS_0201.MetaClass fInstance;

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
          return typeof(TPlJIS_0201);
        }
      }

      /// <summary>
      /// Runs before the first access to fInstance or Instance, so neither returns null.
      /// </summary>
      static MetaClass()
      {
        fInstance = new TPlJIS_0201.MetaClass();
      }

      public override object @new()
      {
        return new TPlJIS_0201();
      }
      
      public override object @new(int Shift)
      {
        return new TPlJIS_0201(Shift);
      }

      public override object @new(bool NoInit)
      {
        return new TPlJIS_0201(NoInit);
      }
    }
  }
}
