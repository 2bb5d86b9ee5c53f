/*
 * Holds user-facing text constants for charset conversion: error message templates, the category
 * names that charset classes return from GetCategory, and display descriptions for Unicode and
 * basic encodings. Unit adds nothing to __Global.
 */
namespace SBChSConvConsts
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public class __Global
  {
    /// <summary>
    /// Composite format strings with two slots: string.Format(SEncodingError, "KOI8-R",
    /// SIllegalCharacter) yields "KOI8-R encoding error: Illegal character"; adding a {2} slot
    /// would make two-argument Format calls throw FormatException.
    /// </summary>
    public const string SEncodingError = "{0} encoding error: {1}";
    public const string SDecodingError = "{0} decoding error: {1}";
    public const string SIllegalCharacter = "Illegal character";
    /// <summary>
    /// Category names; charset classes such as TPlKOI8R return these from GetCategory, so several
    /// charsets share one group label.
    /// </summary>
    public const string SUnicodeCategory = "Unicode";
    public const string SArabicCategory = "Arabic";
    public const string SBalticCategory = "Baltic";
    public const string SCelticCategory = "Celtic";
    public const string SCyrillicCategory = "Cyrillic";
    public const string SGreekCategory = "Greek";
    public const string SHebrewCategory = "Hebrew";
    public const string SNordicCategory = "Nordic";
    public const string SIcelandicCategory = "Icelandic";
    public const string STurkishCategory = "Turkish";
    public const string SRomanianCategory = "Romanian";
    public const string SVietnameseCategory = "Vietnamese";
    public const string SGeorgianCategory = "Georgian";
    public const string SArmenianCategory = "Armenian";
    public const string STajikCategory = "Tajik";
    public const string SThaiCategory = "Thai";
    public const string SUSCategory = "United States";
    public const string SCentralEuropeanCategory = "Central European";
    public const string SSouthEuropeanCategory = "South European";
    public const string SWesternEuropeanCategory = "Western European";
    public const string SChineseCategory = "Chinese";
    public const string SJapaneseCategory = "Japanese";
    public const string SKoreanCategory = "Korean";
    /// <summary>
    /// Descriptions in the same "Group (NAME)" form as the literal strings the KOI8 classes return
    /// from GetDescription.
    /// </summary>
    public const string SUTF32 = "Unicode (UTF-32)";
    public const string SUTF32BE = "Unicode (UTF-32 Big Endian)";
    public const string SUTF16 = "Unicode (UTF-16)";
    public const string SUTF16BE = "Unicode (UTF-16 Big Endian)";
    public const string SUTF8 = "Unicode (UTF-8)";
    public const string SUTF7 = "Unicode (UTF-7)";
    public const string SUS_ASCII = "US-ASCII (7 bit)";
    public const string SISO_8859_1 = "Western European (ISO-8859-1)";
  }

  [System.Runtime.InteropServices.ComVisible(true)]
  public class Unit: __Global
  {
  }
}
