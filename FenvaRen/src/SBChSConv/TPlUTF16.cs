/*
 * Little-endian UTF-16 encoder, registered in the charset registry by its static constructor.
 * Every 16-bit unit goes through the virtual WriteChar, so a subclass can change the byte order
 * while ConvertFromUCS and WriteFileHeader stay shared.
 */
using System;
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace SBChSConv {
  [ComVisible(true)]
  public partial class TPlUTF16 : TPlCustomUTF {
    static TPlUTF16()
    {
      SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
    protected internal override uint WriteFileHeader() 
    {
      // The byte order mark also goes through WriteChar, giving FF FE here and FE FF in a subclass
      // that swaps.
      WriteChar(0xFEFF);
      return 2;
    }
    protected internal virtual void WriteChar(UInt16 Char) 
    {
      TPlUTF16 self = this;
      self.Buffer.PutWordLE(Char);
    }
    protected internal override String GetAliases() 
    {
      return "utf-16,,utf-16LE,unicode,iso-10646-utf-16,utf16,1200";
    }
    /// <summary>
    /// Values above 0x10FFFF are rejected with -1; otherwise the result is the number of bytes
    /// written.
    /// </summary>
    public override int ConvertFromUCS(uint Char) 
    {
      if (Char > 0x10ffff)
        return -1;
      else if (Char > 0xffff)
      {
        // Supplementary code points become a surrogate pair. For U+1F600: 0x1F600 - 0x10000 =
        // 0xF600, the high unit is (0xF600 >> 10) | 0xD800 = 0xD83D, and the low unit is (0xF600 &
        // 0x3FF) | 0xDC00 = 0xDE00.
        Char -= 0x10000;
        WriteChar((UInt16)(((Char >> 10) & 0x03ff) | 0xD800));
        WriteChar((UInt16)((Char & 0x3ff) | 0xDC00));
        return 4;
      }
      WriteChar((ushort)Char);
      return 2;
    }
    public override string GetDescription() 
    {
      return "Unicode (UTF-16)";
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
          return typeof(TPlUTF16);
        }
      }
      static MetaClass()
      {
        fInstance = new TPlUTF16.MetaClass();
      }
      public override Object @new() 
      {
        return new TPlUTF16();
      }
      public override Object @new(int Shift) 
      {
        return new TPlUTF16(Shift);
      }
      public override Object @new(bool NoInit) 
      {
        return new TPlUTF16(NoInit);
      }
    }
    public TPlUTF16()  : base()
    {
    }
    public TPlUTF16(int Shift) : base(Shift)
    {
    }
    public TPlUTF16(bool NoInit) : base(NoInit)
    {
    }
    public override TPlCharset.MetaClass GetMetaClass() 
    {
      return TPlUTF16.MetaClass.fInstance;
    }
  }
}
