/*
 * Concrete UTF-7 charset. Its MetaClass supplies the direct-character set and the base64 digit
 * tables that TPlCustomUTF7 leaves abstract. The parameterless constructor sets '+' (43) as the
 * shift-in byte and '-' (45) as the shift-out byte, and the static constructor registers the
 * charset. The static IsInDirectSet, GetBase64 and GetBase64Char hide the base versions and
 * forward to this class's MetaClass singleton.
 */
using System;
using System.Runtime.InteropServices;
using SBChSConvBase;
using Axantum.TypeHelpers;

namespace SBChSConv {
  [ComVisible(true)]
  public class TPlUTF7 : TPlCustomUTF7 {
    static TPlUTF7()
    {
      SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
    protected internal static new bool IsInDirectSet(uint Char) 
    {
      return TPlUTF7.MetaClass.fInstance.IsInDirectSet(Char);
    }
    protected internal static new int GetBase64(byte Char) 
    {
      return TPlUTF7.MetaClass.fInstance.GetBase64(Char);
    }
    protected internal static new byte GetBase64Char(int Index) 
    {
      return TPlUTF7.MetaClass.fInstance.GetBase64Char(Index);
    }
    protected internal override String GetAliases() 
    {
      return "utf-7,unicode-1-1-utf-7,csUnicode11,csUnicode11UTF7,UTF7,x-unicode-2-0-utf-7,65000";
    }
    new public class MetaClass : TPlCustomUTF7.MetaClass {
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
          return typeof(TPlUTF7);
        }
      }
      static MetaClass()
      {
        fInstance = new TPlUTF7.MetaClass();
      }
      protected internal override bool IsInDirectSet(uint Char) 
      {
        return Set<byte>.op_In((byte)Char, __Global.UTF7DirectSet);
      }
      /// <summary>
      /// Maps an ASCII byte to its 6-bit base64 value, and anything else to -1. 'A'-'Z' give 0-25,
      /// 'a'-'z' 26-51, '0'-'9' 52-61, '+' 62 and '/' 63. For example, 'c' (99) gives 99 - 97 + 26
      /// = 28.
      /// </summary>
      protected internal override int GetBase64(byte Char) 
      {
        int res;
        switch (Char)
        {
          case 43:
            res = 62;
            break;
          case 47:
            res = 63;
            break;
          default:
            if (Char >= 48 && Char <= 57)
              res = Char - 48 + 52;
            else if (Char >= 65 && Char <= 90)
              res = Char - 65;
            else if (Char >= 97 && Char <= 122)
              res = Char - 97 + 26;
            else
              res = -1;
            break;
        }
        return res;
      }
      /// <summary>
      /// Looks the digit up in UTF7Base64Chars; WriteLineEnd passes values already masked to 0-63.
      /// </summary>
      protected internal override byte GetBase64Char(int Index) 
      {
        return (byte)(__Global.UTF7Base64Chars[Index]);
      }
      public override Object @new() 
      {
        return new TPlUTF7();
      }
      public override Object @new(bool NoInit) 
      {
        return new TPlUTF7(NoInit);
      }
      public override Object @new(int Shift) 
      {
        return new TPlUTF7(Shift);
      }
    }
    /// <summary>
    /// Only this constructor sets the shift bytes; the other two leave them as the base
    /// constructors set them.
    /// </summary>
    public TPlUTF7()  : base()
    {
      fShiftIn = 43;
      fShiftOut = 45;
    }
    public TPlUTF7(bool NoInit) : base(NoInit)
    {
    }
    public TPlUTF7(int Shift) : base(Shift)
    {
    }
    public override String GetCategory() 
    {
      return "Unicode";
    }
    public override String GetDescription() 
    {
      return "Unicode (UTF-7)";
    }
    public override TPlCharset.MetaClass GetMetaClass() 
    {
      return TPlUTF7.MetaClass.fInstance;
    }
  }
}
