/*
 * Declares a TPlTableCharset subclass paired with a MetaClass singleton that reports its type and
 * builds instances through three @new overloads mirroring its constructors. Unlike the KOI8
 * classes, it has no static constructor calling RegisterCharset and overrides no aliases, category
 * or description.
 */
using System;

namespace csISO_IR_165
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public class TPlISO_IR_165Data: SBChSConvBase.TPlTableCharset
  {            
    /// <summary>
    /// Overrides the base method, so calls through a TPlCharset reference also get this class's
    /// MetaClass singleton.
    /// </summary>
    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
      return TPlISO_IR_165Data.MetaClass.fInstance;
    }


    public  TPlISO_IR_165Data()
    {}

    public  TPlISO_IR_165Data( int Shift):
      base(Shift)
    {}

    public  TPlISO_IR_165Data( bool NoInit):
      base(NoInit)
    {}

    public class MetaClass: SBChSConvBase.TPlTableCharset.MetaClass
    {
      internal static readonly TPlISO_IR_165Data.MetaClass fInstance;

      public  MetaClass()
      {}

      public static MetaClass Instance
      { get
        {
          return fInstance;
        }
      }

      public override System.Type ActualType
      { get
        {
          return typeof(TPlISO_IR_165Data);
        }
      }

      static MetaClass()
      {
        fInstance = new TPlISO_IR_165Data.MetaClass();
      }

      public override object @new()
      {
        return new TPlISO_IR_165Data();
      }
      
      public override object @new(int Shift)
      {
        return new TPlISO_IR_165Data(Shift);
      }

      public override object @new(bool NoInit)
      {
        return new TPlISO_IR_165Data(NoInit);
      }
    }
  }
}
