/*
 * Big-endian UTF-32. It swaps each 32-bit value before the little-endian write, and sets
 * fByteOrderBE true in the parameterless constructor and in Reset. The inherited decoder therefore
 * swaps words unless a little-endian byte order mark appears.
 */
using System;
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace SBChSConv {
  [ComVisible(true)]
  public class TPlUTF32BE : TPlUTF32 {
    static TPlUTF32BE()
    {
      SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
    /// <summary>
    /// The converter calls Reset before every conversion that does not keep state, so each such
    /// conversion starts big-endian again.
    /// </summary>
    protected internal override void Reset() 
    {
      base.Reset();
      this.fByteOrderBE = true;
    }
    protected internal override void WriteChar(UInt32 Char) 
    {
      // SwapLong reverses the bytes, so 0x1F600 is written 00 01 F6 00 and the header mark 00 00
      // FE FF.
      base.WriteChar(__Global.SwapLong(Char));
    }
    protected internal override String GetAliases() 
    {
      return "utf-32BE,utf32BE";
    }
    new public class MetaClass : TPlUTF32.MetaClass {
      new internal static readonly MetaClass fInstance;
      public MetaClass() 
        : base()
      {
      }
      public static new MetaClass Instance 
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
          return typeof(TPlUTF32BE);
        }
      }
      static MetaClass()
      {
        fInstance = new TPlUTF32BE.MetaClass();
      }
      public override Object @new() 
      {
        return new TPlUTF32BE();
      }
      public override Object @new(bool NoInit) 
      {
        return new TPlUTF32BE(NoInit);
      }
      public override Object @new(int Shift) 
      {
        return new TPlUTF32BE(Shift);
      }
    }
    public TPlUTF32BE()  : base()
    {
      fByteOrderBE = true;
    }
    public TPlUTF32BE(bool NoInit) : base(NoInit)
    {
    }
    public TPlUTF32BE(int Shift) : base(Shift)
    {
    }
    public override String GetDescription() 
    {
      return "Unicode (UTF-32 Big Endian)";
    }
    public override TPlCharset.MetaClass GetMetaClass() 
    {
      return TPlUTF32BE.MetaClass.fInstance;
    }
  }
}
