/*
 * Big-endian UTF-16. It keeps the inherited encoding logic but swaps each 16-bit unit before the
 * little-endian write, registers under its own aliases, and marks fByteOrderBE true.
 */
using System;
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace SBChSConv {
  [ComVisible(true)]
  public class TPlUTF16BE : TPlUTF16 {
    static TPlUTF16BE() 
    {
      SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
    /// <summary>
    /// base.Reset clears the shared state, then the
    /// byte order is forced to big endian.
    /// </summary>
    protected internal override void Reset() 
    {
      base.Reset();
      this.fByteOrderBE = true;
    }
    protected internal override void WriteChar(UInt16 Char) 
    {
      // PutWordLE writes the low byte first, so swapping beforehand puts the high byte first:
      // 0xFEFF becomes 0xFFFE and is written FE FF.
      base.WriteChar(__Global.SwapWord(Char));
    }
    protected internal override String GetAliases() 
    {
      return "utf-16BE,unicodeFFFE,1201";
    }
    new public class MetaClass : TPlUTF16.MetaClass {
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
          return typeof(TPlUTF16BE);
        }
      }
      static MetaClass()
      {
        fInstance = new TPlUTF16BE.MetaClass();
      }
      public override Object @new() 
      {
        return new TPlUTF16BE();
      }
      public override Object @new(bool NoInit) 
      {
        return new TPlUTF16BE(NoInit);
      }
      public override Object @new(int Shift) 
      {
        return new TPlUTF16BE(Shift);
      }
    }
    /// <summary>
    /// Only this constructor sets the flag itself. The NoInit and Shift constructors leave it to
    /// the base constructors and to Reset.
    /// </summary>
    public TPlUTF16BE()  : base()
    {
      fByteOrderBE = true;
    }
    public TPlUTF16BE(bool NoInit) : base(NoInit)
    {
    }
    public TPlUTF16BE(int Shift) : base(Shift)
    {
    }
    public override String GetDescription() 
    {
      return "Unicode (UTF-16 Big Endian)";
    }
    public override TPlCharset.MetaClass GetMetaClass() 
    {
      return TPlUTF16BE.MetaClass.fInstance;
    }
  }
}
