/*
 * UTF-32 charset. Encoding writes each code point as four little-endian bytes through the virtual
 * WriteChar. Decoding reads four bytes at a time, lets a byte order mark set fByteOrderBE, and
 * swaps later words while it is true. A byte order mark decodes to 0xFFFF and a failed read to
 * 0xFFFD with a zero result, which the converter treats as "write nothing" and "no character".
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace SBChSConv {
  [ComVisible(true)]
  public partial class TPlUTF32 : TPlCustomUTF {
    static TPlUTF32()
    {
      SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
    protected internal override uint WriteFileHeader() 
    {
      // Written as FF FE 00 00 here; a subclass that swaps in WriteChar gets 00 00 FE FF.
      WriteChar(0xfeff);
      return 4;
    }
    protected internal virtual void WriteChar(UInt32 Char) 
    {
      TPlUTF32 self = this;
      // Low byte first: 0x1F600 gives 00 F6 01 00.
      byte[] res = new byte[4] {
        (byte)((Char) & 255),
        (byte)((Char >> 8) & 255),
        (byte)((Char >> 16) & 255),
        (byte)((Char >> 24) & 255)
      };
      self.Buffer.Put(res, 0, 4);
    }
    protected internal override String GetAliases() 
    {
      return "utf-32,utf-32LE,utf32";
    }
    public override int ConvertFromUCS(uint Char) 
    {
      // Anything above 0x10FFFF returns -1, so the converter treats it as illegal.
      if (Char > 0x10ffff)
        return -1;
      WriteChar(Char);
      return 4;
    }
    public override int ConvertToUCS(Stream Stream, out UInt32 Char) 
    {
      TPlUTF32 self = this;
      bool ReadOk = false;
      UInt32 src = self.Buffer.GetLong(Stream, ref ReadOk);
      int result;
      if (ReadOk)
      {
        // A mark in either order fixes the byte order for the rest of the input. Without a mark,
        // the order set by Reset or by an earlier mark applies.
        result = 4;
        //BOM or always big endian or little
        if (src == 0xFeFF)
        {
          self.fByteOrderBE = false;
          src = 0xffff;
        }
        else if (src == 0xFFFE0000)
        {
          self.fByteOrderBE = true;
          src = 0xffff;
        }
        else if (self.fByteOrderBE)
          src = __Global.SwapLong(src);
          
      }
      else
      {
        // A failed read returns 0 with 0xFFFD, which the converter takes as the end of the data.
        src = 0xfffd;
        result = 0;
      }
      Char = src;
      return result;
    }
    public override String GetDescription() 
    {
      return "Unicode (UTF-32)";
    }
    new public class MetaClass : TPlCustomUTF.MetaClass {
      new internal static readonly MetaClass fInstance;
      public MetaClass() : base() { }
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
          return typeof(TPlUTF32);
        }
      }
      static MetaClass()
      {
        fInstance = new TPlUTF32.MetaClass();
      }
      public override Object @new() 
      {
        return new TPlUTF32();
      }
      public override Object @new(int Shift) 
      {
        return new TPlUTF32(Shift);
      }
      public override Object @new(bool NoInit) 
      {
        return new TPlUTF32(NoInit);
      }
    }
    public TPlUTF32() : base()
    {
    }
    public TPlUTF32(int Shift) : base(Shift)
    {
    }
    public TPlUTF32(bool NoInit) : base(NoInit)
    {
    }
    public override TPlCharset.MetaClass GetMetaClass() 
    {
      return TPlUTF32.MetaClass.fInstance;
    }
  }
}
