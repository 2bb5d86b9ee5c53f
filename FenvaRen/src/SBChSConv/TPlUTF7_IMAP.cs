/*
 * Defines the IMAP variant of UTF-7 on top of TPlCustomUTF7. It supplies the variant's shift
 * bytes, base64 alphabet, set of directly encoded characters and alias names. A nested MetaClass
 * singleton holds these lookups and also acts as the factory for instances. The class's static
 * helpers forward to that singleton, and the static constructor registers it in the charset list.
 */
using ae = Axantum.TypeHelpers;
using SBUtils;

namespace SBChSConv {





[System.Runtime.InteropServices.ComVisible(true)]
public class TPlUTF7_IMAP : SBChSConv.TPlCustomUTF7
{
  /// <summary>
  /// Runs on first use of the type, so the charset is registered before any instance or helper call
  /// is used.
  /// </summary>
  static TPlUTF7_IMAP()
  {
    SBChSConvBase.__Global.RegisterCharset(TPlUTF7_IMAP.MetaClass.Instance);
  }
  
  protected internal static bool IsInDirectSet(uint Char)
  {
    return TPlUTF7_IMAP.MetaClass.fInstance.IsInDirectSet(Char);
  }
  
  
  protected internal static int GetBase64(byte Char)
  {
    return TPlUTF7_IMAP.MetaClass.fInstance.GetBase64(Char);
  }
  
  
  protected internal static byte GetBase64Char(int Index)
  {
    return TPlUTF7_IMAP.MetaClass.fInstance.GetBase64Char(Index);
  }
  
  
  /// <summary>
  /// Comma-separated alternative names under which this charset is registered.
  /// </summary>
  protected internal override string GetAliases()
  {
    return "imap4-utf-7,x-imap4-modified-utf7,elmo-imap4-use-modified-utf7";
  }
  
  /// <summary>
  /// Only this constructor sets the shift bytes; the NoInit and Shift overloads leave them to the
  /// base class.
  /// </summary>
  public TPlUTF7_IMAP() : base()
  {
    fShiftIn = 38;
    fShiftOut = 45;
  }
  
  public TPlUTF7_IMAP(bool NoInit) : base(NoInit)
  {
  }
  
  public TPlUTF7_IMAP(int Shift) : base(Shift)
  {
  }
  
  public override string GetCategory()
  {
    return "Unicode";
  }
  
  public override string GetDescription()
  {
    return "Unicode (UTF-7)";
  }
  
  public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
  {
    return TPlUTF7_IMAP.MetaClass.fInstance;
  }
  
  public class MetaClass : SBChSConv.TPlCustomUTF7.MetaClass
  {
    /// <summary>
    /// Single shared instance, created by the static constructor below and returned by Instance and
    /// GetMetaClass.
    /// </summary>
    internal static readonly TPlUTF7_IMAP.MetaClass fInstance;
    
    public MetaClass() : base()
    {
    }
    
    public static TPlUTF7_IMAP.MetaClass Instance { get { return fInstance; } }
    
    public override System.Type ActualType
    {
      get
      {
        return typeof(TPlUTF7_IMAP);
      }
    }
    
    static MetaClass()
    {
      TPlUTF7_IMAP.MetaClass.fInstance = new TPlUTF7_IMAP.MetaClass();
    }
    
    protected internal override bool IsInDirectSet(uint Char)
    {
      // The cast keeps only the low 8 bits, so a value such as 0x141 is tested as 0x41.
      return ((ae.Set<byte>)__Global.IMAPDirectSet).op_In(
        (byte)Char);
    }
    
    /// <summary>
    /// Decodes one base64 character of this alphabet: 'A'-'Z' map to 0-25, 'a'-'z' to 26-51,
    /// '0'-'9' to 52-61, '+' to 62 and ',' to 63. For example, 'c' gives 28 and '5' gives 57; any
    /// other byte gives -1.
    /// </summary>
    protected internal override int GetBase64(byte Char)
    {
      int Result;
      switch (Char)
      {
        case (byte)'+' :
          Result = 62;
          break;
        case (byte)',' :
          Result = 63;
          break;
        default :
          if ((Char >= (byte)'0') && (Char <= (byte)'9'))
            Result = Char - (byte)'0' + 52;
          else if ((Char >= (byte)'A') && (Char <= (byte)'Z'))
            Result = Char - (byte)'A';
          else if ((Char >= (byte)'a') && (Char <= (byte)'z'))
            Result = Char - (byte)'a' + 26;
          else
            Result = -1;
          break;
        }
      return Result;
    }
    
    protected internal override byte GetBase64Char(int Index)
    {
      // Looks up the character for a 6-bit index in IMAPBase64Chars, with no range check here.
      return (byte)__Global.IMAPBase64Chars[Index];
    }
    
    /// <summary>
    /// Factory overloads used by the charset registry; each simply forwards to the matching
    /// constructor.
    /// </summary>
    public override object @new()
    {
      return new TPlUTF7_IMAP();
    }
    
    public override object @new(bool NoInit)
    {
      return new TPlUTF7_IMAP(NoInit);
    }
    
    public override object @new(int Shift)
    {
      return new TPlUTF7_IMAP(Shift);
    }
  }
}

} // SBChSConv namespace
