/*
 * Holds the charset layer's shared constants and error codes, and the registry of charset
 * metaclasses. RegisterCharset adds a metaclass once. UnregisterCharset and FinalizeCharsets
 * create a throwaway instance of each entry so they can call FinalizeCharset before removing it.
 * RegisterCharsetLibrary reports each registered charset's category, description and aliases to a
 * callback, handing over CreateCharset as the factory. EElCharsetError carries the charset error
 * codes, and TPlCharsetInfo is a plain record of one charset's registration data.
 */
using System;
using SBUtils;
using System.Runtime.CompilerServices;
using System.Collections;
using System.IO;

namespace SBChSConvBase {





[System.Runtime.InteropServices.ComVisible(true)]
public class __Global
{
  /// <summary>
  /// Shared empty defaults: a zero-length byte array, a 256-entry bit set with every bit clear, and
  /// an empty conversion table.
  /// </summary>
  public static readonly byte[] cNilHiBytes = new byte[0];
  public static readonly BitArray cNilPrefixes = new BitArray(256, false);
  public static readonly TPlConversionTable cNilConvTable = new TPlConversionTable(0, 0, null, 0, null);
  public static TCriticalSection BackGeneratorLock = new TCriticalSection();
  public const int ERROR_FACILITY_CHS = 0x23000;
  public const int ERROR_CHS_ERROR_FLAG = 0x800;
  /// <summary>
  /// 0x23000 | 0x800 | 1 gives 0x23801; the next code gives 0x23802.
  /// </summary>
  public const int SB_CHS_ERROR_INVALID_INPUT_DATA = ERROR_FACILITY_CHS | ERROR_CHS_ERROR_FLAG | 1;
  public const int SB_CHS_ERROR_CHARSET_UNDEFINED = ERROR_FACILITY_CHS | ERROR_CHS_ERROR_FLAG | 2;
  public const string rsWriteError = "Stream write error";
  public const string rsReadError = "Stream read error";
  public const string cBaseResNameSpace = "EldoS.SecureBlackbox.Unicode";
  /// <summary>
  /// Number of Unicode code points, 0 through 0x10FFFF.
  /// </summary>
  public const int UCS_Count = 0x110000;
  public const int UCSCharByteOrderLE32 = 0xfeff;
  /// <summary>
  /// 0xFEFF read as a 32-bit value in the opposite byte order appears as 0xFFFE0000.
  /// </summary>
  public const uint UCSCharByteOrderBE32 = 0xfffe0000;
  public const int UCSCharByteOrderLE16 = 0xfeff;
  public const int UCSCharByteOrderBE16 = 0xfffe;
  public const int UCSCharIgnore = 0xffff;
  /// <summary>
  /// 0xFFFD is the Unicode replacement character.
  /// </summary>
  public const int UCSCharIllegal = 0xfffd;
  public const int SB_MAX_CHARACTER_LENGTH = 16;
  /// <summary>
  /// Freed by FinalizeCharsets.
  /// </summary>
  internal static Hashtable ConversionTablesHashTable;
  /// <summary>
  /// Registered charset metaclasses in registration order.
  /// </summary>
  internal static ArrayList CharsetsList = new ArrayList();
  
  internal const string rsAbstractNotImplemented = "Abstract Error: not implemented method \"{0}.{1}\"";
  
  /// <summary>
  /// If the list is missing, Initialize forces __Global's type initializer, which creates
  /// CharsetsList, to run. Registering the same metaclass again has no effect.
  /// </summary>
  public static void RegisterCharset(TPlCharset.MetaClass CharsetClass)
  {
    if (CharsetsList == null)
      Initialize();
    if (CharsetsList.IndexOf(CharsetClass) >=  0)
      return;
    CharsetsList.Add(CharsetClass);
  }
  
  /// <summary>
  /// A metaclass that is not registered is ignored. Otherwise a new instance is created with NoInit
  /// false and finalized before the entry is removed.
  /// </summary>
  public static void UnregisterCharset(TPlCharset.MetaClass CharsetClass)
  {
    if (CharsetsList == null)
      return;
    int index = CharsetsList.IndexOf(CharsetClass);
    if (index >=  0)
    {
      TPlCharset TempCharset = ((CharsetsList[index] as TPlCharset.MetaClass).@new(false) as TPlCharset);
      TempCharset.FinalizeCharset();
      CharsetsList.RemoveAt(index);
    }
  }
  
  /// <summary>
  /// Each charset is instantiated with NoInit true just to read its category, description and
  /// aliases. These go to the callback along with the metaclass and CreateCharset as its create
  /// procedure.
  /// </summary>
  public static void RegisterCharsetLibrary(TCharsetLibraryRegProc RegistrationProc)
  {
    int n = CharsetsList.Count - 1;
    for (int i = 0; i <= n; i++)
    {
      TPlCharset TempCharset = (CharsetsList[i] as TPlCharset.MetaClass).@new(true) as TPlCharset;
      RegistrationProc(TempCharset.GetCategory(), TempCharset.GetDescription(), TempCharset.GetAliases(), CharsetsList[i] as TPlCharset.MetaClass, new TCharsetCreateProc(CreateCharset));
    }
  }
  
  /// <summary>
  /// Always throws. For example, ("TPlUTF7_IMAP", "GetAliases") gives: Abstract Error: not
  /// implemented method "TPlUTF7_IMAP.GetAliases".
  /// </summary>
  public static void AbstractError(string ClassName, string Method)
  {
    throw new Exception(
      string.Format(rsAbstractNotImplemented, ClassName, Method));
  }
  
  public static void Initialize()
  {
    RuntimeHelpers.RunClassConstructor(typeof(__Global).TypeHandle);
  }
  
  internal static IPlCharset CreateCharset(TPlCharset.MetaClass Handle)
  {
    return (Handle != null) ? (Handle.@new() as TPlCharset) : null;
  }
  
  /// <summary>
  /// Walks the list from the last entry down to index 0, finalizing each entry through a fresh
  /// instance and removing it. The list ends empty.
  /// </summary>
  internal static void FinalizeCharsets()
  {
    int i = 0;
    int step = CharsetsList.Count - 1;
    if (step >=  i)
    {
      // Stop marker -1: with 3 entries, step runs 2, 1, 0 and the loop ends when step reaches -1.
      i--;
      do
      {
        TPlCharset TempCharset = (CharsetsList[step] as TPlCharset.MetaClass).@new(false) as TPlCharset;
        TempCharset.FinalizeCharset();
        CharsetsList.RemoveAt(step);
        step--;
      } while(!(step == i));
    }
    if (ConversionTablesHashTable != null)
    {
      object TempObj = ConversionTablesHashTable;
      SBUtils.__Global.FreeAndNil(ref TempObj);
      ConversionTablesHashTable = (Hashtable)TempObj;
    }
  }
  
  internal const int cToMultiByteSize = 2;

  internal const int cToMultiByte_Page_Offset = 0;
  internal const int cToMultiByte_Char_Offset = 1;
  internal const int CFUBufferSize = 32;
  internal static readonly SBConstants.TByteArrayConst ASCIIAdditionalFromUCS = (SBConstants.TByteArrayConst)("\u00A0\0 ¡\0!¢\0c¤\0$¥\0Y¦\0|©\0Cª\0a«\0<\u00AD\0-®\0R²\02³\03·\0.¸\0,¹\01º\0" +
    "o»\0>À\0AÁ\0AÂ\0AÃ\0AÄ\0AÅ\0AÆ\0AÇ\0CÈ\0EÉ\0EÊ\0EË\0EÌ\0IÍ\0IÎ\0IÏ\0IÐ\0DÑ" +
    "\0NÒ\0OÓ\0OÔ\0OÕ\0OÖ\0OØ\0OÙ\0UÚ\0UÛ\0UÜ\0UÝ\0Yà\0aá\0aâ\0aã\0aä\0aå\0aæ\0aç" +
    "\0cè\0eé\0eê\0eë\0eì\0ií\0iî\0iï\0iñ\0nò\0oó\0oô\0oõ\0oö\0oø\0où\0uú\0uû\0uü" +
    "\0uý\0yÿ\0y\0\u0001A\u0001\u0001a\u0002\u0001A\u0003\u0001a\u0004\u0001A\u0005\u0001a\u0006\u0001C\u0007" +
    "\u0001c\u0008\u0001C\t\u0001c\n\u0001C\u000B\u0001c\u000C\u0001C\r\u0001c\u000E\u0001D\u000F\u0001d\u0010\u0001D\u0011\u0001d\u0012" +
    "\u0001E\u0013\u0001e\u0014\u0001E\u0015\u0001e\u0016\u0001E\u0017\u0001e\u0018\u0001E\u0019\u0001e\u001A\u0001E\u001B\u0001e\u001C\u0001G\u001D" +
    "\u0001g\u001E\u0001G\u001F\u0001g \u0001G!\u0001g\"\u0001G#\u0001g$\u0001H%\u0001h&\u0001H'\u0001h(\u0001I)\u0001i*\u0001" +
    "I+\u0001i,\u0001I-\u0001i.\u0001I/\u0001i0\u0001I1\u0001i4\u0001J5\u0001j6\u0001K7\u0001k9\u0001L:\u0001l;\u0001" +
    "L<\u0001l=\u0001L>\u0001lA\u0001LB\u0001lC\u0001ND\u0001nE\u0001NF\u0001nG\u0001NH\u0001nL\u0001OM\u0001oN\u0001" +
    "OO\u0001oP\u0001OQ\u0001oR\u0001OS\u0001oT\u0001RU\u0001rV\u0001RW\u0001rX\u0001RY\u0001rZ\u0001S[\u0001s\\\u0001" +
    "S]\u0001s^\u0001S_\u0001s`\u0001Sa\u0001sb\u0001Tc\u0001td\u0001Te\u0001tf\u0001Tg\u0001th\u0001Ui\u0001uj\u0001" +
    "Uk\u0001ul\u0001Um\u0001un\u0001Uo\u0001up\u0001Uq\u0001ur\u0001Us\u0001ut\u0001Wu\u0001wv\u0001Yw\u0001yx\u0001" +
    "Yy\u0001Zz\u0001z{\u0001Z|\u0001z}\u0001Z~\u0001z\u0080\u0001b\u0089\u0001D\u0091\u0001F\u0092\u0001f\u0097\u0001I\u009A\u0001l\u009F\u0001" +
    "O\u00A0\u0001O¡\u0001o«\u0001t®\u0001T¯\u0001U°\u0001u¶\u0001zÍ\u0001AÎ\u0001aÏ\u0001IÐ\u0001iÑ\u0001OÒ\u0001o" +
    "Ó\u0001UÔ\u0001uÕ\u0001UÖ\u0001u×\u0001UØ\u0001uÙ\u0001UÚ\u0001uÛ\u0001UÜ\u0001uÞ\u0001Aß\u0001"+
    "aä\u0001Gå\u0001gæ\u0001Gç\u0001gè\u0001Ké\u0001kê\u0001Oë\u0001oì\u0001Oí\u0001oð\u0001ja\u0002" +
    "g¹\u0002'º\u0002\"¼\u0002'Ä\u0002^Æ\u0002^È\u0002'Ë\u0002`Í\u0002_Ü\u0002~\0\u0003`\u0002\u0003^\u0003\u0003~\u000E\u0003\"" +
    "1\u0003_2\u0003_\0  \u0001  \u0002  \u0003  \u0004  \u0005  \u0006  \u0010 -\u0011 -\u0013 -\u0014 -\u0018 '\u0019 '\u001A" +
    " ,\u001C \"\u001D \"\u001E \"\" .& .2 '5 `9 <: >\"!T\u0001ÿ!\u0002ÿ\"\u0003ÿ#\u0004ÿ$\u0005ÿ%\u0006ÿ&\u0007ÿ'\u0008ÿ(\tÿ)" +
    "\nÿ*\u000Bÿ+\u000Cÿ,\rÿ-\u000Eÿ.\u000Fÿ/\u0010ÿ0\u0011ÿ1\u0012ÿ2\u0013ÿ3\u0014ÿ4\u0015ÿ5\u0016ÿ6\u0017ÿ7\u0018ÿ8\u0019ÿ9\u001A" +
    "ÿ:\u001Bÿ;\u001Cÿ<\u001Dÿ=\u001Eÿ> ÿ@!ÿA\"ÿB#ÿC$ÿD%ÿE&ÿF'ÿG(ÿH)ÿI*ÿJ+ÿK,ÿL-ÿM.ÿN/ÿO0ÿP1ÿQ2ÿ" +
    "R3ÿS4ÿT5ÿU6ÿV7ÿW8ÿX9ÿY:ÿZ;ÿ[<ÿ\\=ÿ]>ÿ^?ÿ_@ÿ`AÿaBÿbCÿcDÿdEÿeFÿfGÿgHÿhIÿiJÿjKÿ" +
    "kLÿlMÿmNÿnOÿoPÿpQÿqRÿrSÿsTÿtUÿuVÿvWÿwXÿxYÿyZÿz[ÿ{\\ÿ|]ÿ}^ÿ~");
}

// end of __Global

[System.Runtime.InteropServices.ComVisible(true)]
public class Unit : __Global
{
  public Unit() : base()
  {
  }
}

/// <summary>
/// Every constructor passes its arguments unchanged to the matching ESecureBlackboxError
/// constructor and adds no state of its own.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class EElCharsetError : SBUtils.ESecureBlackboxError
{
  public EElCharsetError(string AMessage) : base(AMessage)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
  {
  }
  
  public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
  {
  }
  
  public EElCharsetError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
  {
  }
  
  public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
  {
  }
  
  public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
  {
  }
  
  public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
  {
  }
  
  public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
  {
  }
  
  public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
  {
  }
}

} // SBChSConvBase namespace

namespace SBChSConv {

/// <summary>
/// Plain holder for one charset's registration data: its name, aliases, category, description,
/// metaclass handle and create procedure.
/// </summary>
internal class TPlCharsetInfo
{
  internal string fAliases;
  internal string fCategory;
  internal SBChSConvBase.TCharsetCreateProc fCreateProc;
  internal string fDescription;
  internal SBChSConvBase.TPlCharset.MetaClass fHandle;
  internal string fName;
  
  public TPlCharsetInfo() : base()
  {
  }
  
  public string Aliases
  {
    get { return fAliases; }
    set { fAliases = value; }
  }
  
  public string Category
  {
    get { return fCategory; }
    set { fCategory = value; }
  }
  
  /// <summary>
  /// Exposed as an event over the delegate field, so callers can only add or remove handlers, and
  /// several handlers combine into one multicast delegate.
  /// </summary>
  public event SBChSConvBase.TCharsetCreateProc CreateProc
  {
    add { fCreateProc += value; }
    remove { fCreateProc -= value; }
  }
  
  public string Description
  {
    get { return fDescription; }
    set { fDescription = value; }
  }
  
  public SBChSConvBase.TPlCharset.MetaClass Handle
  {
    get { return fHandle; }
    set { fHandle = value; }
  }
  
  public string Name
  {
    get { return fName; }
    set { fName = value; }
  }
}

} // SBChSConv namespace
