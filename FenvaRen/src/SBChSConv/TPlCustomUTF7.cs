/*
 * Common state for UTF-7 charsets: whether output is in direct or base64 mode, the bits still
 * waiting to fill a base64 digit, and the shift-in and shift-out bytes. The base64 tables and the
 * direct-character test are virtual methods on the MetaClass that throw unless a subclass's
 * MetaClass overrides them. WriteLineEnd reaches them through the virtual GetMetaClass, so it uses
 * the concrete charset's tables.
 */
using System;
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace SBChSConv {
  [ComVisible(true)]
  public partial class TPlCustomUTF7 : TPlCharset {
    private TPlUTF7State fState;
    /// <summary>
    /// Pending bits not yet written as a base64 digit; fTailBits says how many of its low bits
    /// count.
    /// </summary>
    private int fTail;
    private int fTailBits;
    protected internal byte fShiftIn;
    protected internal byte fShiftOut;
    static TPlCustomUTF7()
    {
    }
    protected internal static bool IsInDirectSet(uint Char) 
    {
      return TPlCustomUTF7.MetaClass.fInstance.IsInDirectSet(Char);
    }
    protected internal static int GetBase64(byte Char) 
    {
      return TPlCustomUTF7.MetaClass.fInstance.GetBase64(Char);
    }
    protected internal static byte GetBase64Char(int Index) 
    {
      return TPlCustomUTF7.MetaClass.fInstance.GetBase64Char(Index);
    }
    protected internal override uint WriteLineEnd() 
    {
      TPlCustomUTF7 self = this;
      uint result = 0;
      if (self.fState == TPlUTF7State.usBase64)
      {
        if (self.fTailBits > 0)
        {
          result = 1;
          // Leftover bits are left-aligned in six bits. For example, fTailBits 4 with fTail 0b1011
          // gives 0b101100 = 44, which is written as base64 digit 44.
          self.Buffer.PutByte(((TPlCustomUTF7.MetaClass)self.GetMetaClass()).GetBase64Char((self.fTail << (6 - self.fTailBits)) & 0x3F));
          self.fTailBits = 0;
        }
        // A literal '-' closes base64 mode. The result counts the bytes written: 2 when a digit
        // was flushed, 1 otherwise, and 0 in direct mode.
        self.Buffer.PutByte(0x2D);
        ++result;
      }
      self.fState = TPlUTF7State.usDirect;
      return result;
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
          return typeof(TPlCustomUTF7);
        }
      }
      static MetaClass()
      {
        fInstance = new TPlCustomUTF7.MetaClass();
      }
      protected internal virtual bool IsInDirectSet(uint Char) 
      {
        throw new Exception("abstract method");
      }
      protected internal virtual int GetBase64(byte Char) 
      {
        throw new Exception("abstract method");
      }
      protected internal virtual byte GetBase64Char(int Index) 
      {
        throw new Exception("abstract method");
      }
      public override Object @new() 
      {
        return new TPlCustomUTF7();
      }
      public override Object @new(bool NoInit) 
      {
        return new TPlCustomUTF7(NoInit);
      }
      public override Object @new(int Shift) 
      {
        return new TPlCustomUTF7(Shift);
      }
    }
    public TPlCustomUTF7()  : base()
    {
      fState = TPlUTF7State.usDirect;
    }
    public TPlCustomUTF7(bool NoInit) : base(NoInit)
    {
    }
    public TPlCustomUTF7(int Shift) : base(Shift)
    {
    }
    public override TPlCharset.MetaClass GetMetaClass() 
    {
      return TPlCustomUTF7.MetaClass.fInstance;
    }
  }
}
