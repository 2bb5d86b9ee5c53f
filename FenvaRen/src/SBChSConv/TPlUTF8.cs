/*
 * UTF-8 encoder, registered by its static constructor. The file header is the three-byte mark EF
 * BB BF. ConvertFromUCS writes code points up to 0x7FFFFFFF in up to six bytes, taking the length
 * from UTF8Ranges and the first byte's marker bits from UT8LeadBytes.
 */
using System;
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace SBChSConv {
  [ComVisible(true)]
  public partial class TPlUTF8 : TPlCharset {
    private static readonly byte[] ByteOrderMark = new byte[3] {239, 187, 191};
    static TPlUTF8()
    {
      SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
    protected internal override uint WriteFileHeader() 
    {
      TPlUTF8 self = this;
      self.Buffer.Put(ByteOrderMark, 0, 3);
      return 3;
    }
    protected internal override String GetAliases() 
    {
      return "utf-8,iso-10646-utf-8,utf8,unicode-1-1-utf-8,unicode-2-0-utf-8,x-unicode-2-0-utf-8,65001";
    }
    public override int ConvertFromUCS(uint Char) 
    {
      TPlUTF8 self = this;
      byte[] ss = new byte[7];
      int res;
      // Values above 0x7FFFFFFF return -1, which the converter treats as illegal.
      if (Char > 2147483647)
        return -1;
      // Scans down from 6 to the largest length whose lower bound in UTF8Ranges the value reaches.
      // res is then both the byte count and the return value.
      res = 6;
      while(true)
      {
        if (Char >= __Global.UTF8Ranges[res])
          break;
        --res;
      }
      // Bytes are filled from last to first, six bits each. If 0xE9 takes two bytes, index 1 gets
      // (0xE9 & 0x3F) | 0x80 = 0xA9, Char becomes 3, and index 0 gets 3 OR UT8LeadBytes[2].
      uint i = (uint)(res - 1);
      while(true)
      {
        byte val = (byte)(Char);
        Char >>= 6;
        if (i == 0)
          val = (byte)(val | __Global.UT8LeadBytes[res]);
        else
          val = (byte)((val & ((UInt32)0x3F)) | 0x80);
        ss[i] = val;
        if (i == 0)
          break;
        --i;
      }
      self.Buffer.Put(ss, 0, res);
      return res;
    }
    public override String GetCategory() 
    {
      return "Unicode";
    }
    public override String GetDescription() 
    {
      return "Unicode (UTF-8)";
    }
    new public class MetaClass : TPlCharset.MetaClass {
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
          return typeof(TPlUTF8);
        }
      }
      static MetaClass()
      {
        fInstance = new TPlUTF8.MetaClass();
      }
      public override Object @new() 
      {
        return new TPlUTF8();
      }
      public override Object @new(int Shift) 
      {
        return new TPlUTF8(Shift);
      }
      public override Object @new(bool NoInit) 
      {
        return new TPlUTF8(NoInit);
      }
    }
    public TPlUTF8()  : base()
    {
    }
    public TPlUTF8(int Shift) : base(Shift)
    {
    }
    public TPlUTF8(bool NoInit) : base(NoInit)
    {
    }
    public override TPlCharset.MetaClass GetMetaClass() 
    {
      return TPlUTF8.MetaClass.fInstance;
    }
  }
}
