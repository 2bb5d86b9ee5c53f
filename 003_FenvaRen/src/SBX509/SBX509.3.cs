using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace SBX509 
{
// ************************* Pure structures **************************
[StructLayout(LayoutKind.Sequential, Pack=1)]
[ComVisible(true)]
public struct TPVKHeader 
{
	/// <summary>
	/// Pack=1 keeps these six 32-bit fields at offsets 0, 4, 8, 12, 16 and 20, a 24-byte header
	/// with no padding, so the layout must not be reordered.
	/// </summary>
	public UInt32 magic;
	public UInt32 reserved;
	public UInt32 keytype;
	public UInt32 encrypted;
	public UInt32 saltlen;
	public UInt32 keylen;
}

/// <summary>
/// Handlers of TSBCertificateValidateEvent set Validity by reference; any value other than cvOk
/// selects the matching error.
/// </summary>
[ComVisible(true)]
public enum TSBCertificateValidity
{
  /// <summary>
  /// The certificate is treated as valid.
  /// </summary>
  cvOk = 0,
  /// <summary>
  /// Generate a 'self-signed certificate' error
  /// </summary>
  cvSelfSigned = 1,
  /// <summary>
  /// Generate a 'certificate is invalid' error
  /// </summary>
  cvInvalid = 2,
  /// <summary>
  /// Generate 'unable to build certificate chain' error
  /// </summary>
  cvStorageError = 3,
  /// <summary>
  /// Generate 'unable to validate issuer chain' error
  /// </summary>
  cvChainUnvalidated = 4
}

/// <summary>
/// Levels are ordered low to high, so numeric comparison between them follows that order.
/// </summary>
internal enum TSBCertSecurityLevel
{
  cslLow = 0,
  cslMedium = 1,
  cslHigh = 2
}
  
/// <summary>
/// Callback type.
/// </summary>
[ComVisible(true)]
public delegate void TSBCertificateValidateEvent (
            object Sender, 
            TElX509Certificate X509Certificate,  
            ref TSBCertificateValidity Validity, 
            ref int Reason);
  
/// <summary>
/// NotBefore and NotAfter bound a period; nothing in this type checks that NotBefore precedes
/// NotAfter.
/// </summary>
[ComVisible(true)]
public struct TValidity
{
  public DateTime NotBefore; 
  public DateTime NotAfter;
}
}

namespace SBX509Ext
{
  
/// <summary>
/// Types of names supported by SecureBlackbox.
/// </summary>
[ComVisible(true)]
public enum TSBGeneralName
{
  /// <summary>
  /// Specifies that a name is in RFC 822 format. One of the email addresses combines local-part and domain part separated by the '@' symbol
  /// </summary>
  gnRFC822Name = 0,
  /// <summary>
  /// Specifies that a name is a DNS domain name
  /// </summary>
  gnDNSName = 1,
  /// <summary>
  /// Specifies that a name is a X.501 Distinguished Name of named person
  /// </summary>
  gnDirectoryName = 2,
  /// <summary>
  /// Specifies that a name is an EDI name as defined in ITU-T Rec. X.400
  /// </summary>
  gnEdiPartyName = 3,
  /// <summary>
  /// Specifies that a name is an Uniform Resource Identifier (URI)
  /// </summary>
  gnUniformResourceIdentifier = 4,
  /// <summary>
  /// Specifies that a name is an IP address
  /// </summary>
  gnIPAddress = 5,
  /// <summary>
  /// Specifies that a name is an OID (Registered ID) of any kind
  /// </summary>
  gnRegisteredID = 6,
  /// <summary>
  /// Specifies that a name is defined by the other name form
  /// </summary>
  gnOtherName = 7,
  /// <summary>
  /// This member breaks the documented sequence but keeps value 8, so gnPermanentIdentifier stays
  /// at 9; renumbering would shift persisted or exchanged values.
  /// </summary>
  gnUnknown = 8,
  /// <summary>
  /// Specifies that a name is a Permanent Identifier name form which provides an unambiguous identifier for unique and permanent association with a named thing
  /// </summary>
  gnPermanentIdentifier = 9
}
}


namespace SBXMLCharsets 
{
/// <summary>
/// BUFFER_SIZE is 65536 bytes, sixteen BLOCK_SIZE units or eight BLOCK_SIZE2 units.
/// </summary>
[ComVisible(true)]
public static class __Global
{
  /// <summary>
  /// Buffer size in bytes
  /// </summary>
  public const int BUFFER_SIZE = 64*1024; 
  /// <summary>
  /// The {0} placeholder takes the character position, so this text must go through string
  /// formatting with one argument.
  /// </summary>
  internal const string SFXMLInvalidCharacterAtPosition = "Invalid character at position: {0}";
  internal const string SXMLUnexpectedEOF = "TElXMLCodec: unexpected end of file or invalid stream position";

  /// <summary>
  /// BLOCK_SIZE2 is exactly twice BLOCK_SIZE; keep that ratio if either changes.
  /// </summary>
  internal const int BLOCK_SIZE = 0x1000 /* 4096 */;
	internal const int BLOCK_SIZE2 = 0x2000 /* 8192 */;
}
}

namespace SBXMLCore 
{

// ************************* Pure structures and enums **************************

  /// <summary>
  /// Callback type.
  /// </summary>
  [ComVisible(true)]
  public delegate bool TElXMLValidationFunc (char c);

} // namespace SBXMLCore

namespace SBXMLPath 
{
// ************************* Pure structures and enums *************************
/// <summary>
  /// Callback type.
  /// </summary>
  [ComVisible(true)]
  public delegate void TSBXPathCustomFunctionEvent (
              object Sender, 
              string FunctionName,  
              ref ArrayList List);

} // namespace 


namespace SBXMLUtils 
{

// ******************************* Pure structures and enums ********************

  [ComVisible(true)]
  public enum TSBXMLDateTimeFormat
  {
  /// <summary> Only use the year (example '2005')</summary>
  xdfYear = 0,
  /// <summary> Combine year + month ('2005-11')</summary>
  xdfYearMonth = 1,
  /// <summary> Combine year + month + day ('2005-11-01')</summary>
  xdfFullDate = 2,
  /// <summary> Combine date with hours and minutes ('2005-11-01T15:55')</summary>
  xdfDateHoursMinutes = 3,
  /// <summary> Combine date with seconds ('2005-11-01T15:55:30)</summary>
  xdfDateTimeWithSeconds = 4,
  /// <summary> Combine date with seconds and second fractions ('2005-11-01T15:55:30.504')</summary>
  xdfDateTimeWithSecondFraction = 5,
  /// <summary> Do combine date, hours, second and second fractions ('2005-11-01T15:55:30.504')</summary>
  xdfFullDateTime = 6
  }

}  // namespace SBXMLUtils

namespace SBZIPSFXMaker 
{
// ************************* Pure structures and enums **************************
[ComVisible(true)]
public static class __Global
{
  //  File header values 
  public const int IMAGE_DOS_SIGNATURE =             0x5A4D; 
  /// <summary>
  /// The PE signature is the four bytes 'P','E',0,0 read as a little-endian 32-bit value.
  /// </summary>
  public const int IMAGE_NT_SIGNATURE	=                0x00004550;        
  public const int IMAGE_FILE_MACHINE_I386 =         0x014C;
  public const int IMAGE_FILE_EXECUTABLE_IMAGE =     0x0002; 
  public const int IMAGE_FILE_SYSTEM =               0x1000; 
  public const int IMAGE_FILE_DLL =                  0x2000; 

  //  Optional header signatures 
  public const int IMAGE_NT_OPTIONAL_HDR32_MAGIC =   0x010B; 

  //  Sub-system identifiers 
  public const int IMAGE_SUBSYSTEM_WINDOWS_GUI  =    2; 
  /// <summary>
  /// Only subsystems 2 and 3 are accepted, matching SB_ZIPSFX_INVALID_SUBSYSTEM.
  /// </summary>
  public const int IMAGE_SUBSYSTEM_WINDOWS_CUI  =    3; 

  //  Characteristic flags 
  public const int IMAGE_SCN_MEM_NOT_CACHED  =       0x04000000; 
  /// <summary>
  /// These are section flag bits and may be combined with bitwise OR.
  /// </summary>
  public const int IMAGE_SCN_MEM_NOT_PAGED  =        0x08000000; 
  public const int IMAGE_SCN_MEM_READ  =             0x40000000; 

  /// <summary>
  /// Error codes are derived offsets: the maker base is 13312 + 240 = 13552, so SB_ZIPSFX_NO_STUB
  /// is 13553 and SB_ZIPSFX_COPYRIGHT_TOO_LONG is 13562.
  /// </summary>
  public const int SB_ZIPSFX_ERROR_BASE  =                13312;                  // Base for error codes in this library
  public const int SB_ZIPSFX_MAKER_ERROR_BASE  =                (SB_ZIPSFX_ERROR_BASE + 240);     // Base for all errors generated by TElZipSFXMaker class
  public const int SB_ZIPSFX_NO_STUB  =                         (SB_ZIPSFX_MAKER_ERROR_BASE + 1);  // No stub stream is specified
  public const int SB_ZIPSFX_INVALID_DOS_SIGNATURE  =           (SB_ZIPSFX_MAKER_ERROR_BASE + 2);  // Invalid signature in stub DOS header
  public const int SB_ZIPSFX_INVALID_PE_SIGNATURE  =            (SB_ZIPSFX_MAKER_ERROR_BASE + 3);  // Invalid signature in PE header
  public const int SB_ZIPSFX_INVALID_MACHINE_SPECIFIER  =       (SB_ZIPSFX_MAKER_ERROR_BASE + 4);  // Invalid machine specifier in PE header
  public const int SB_ZIPSFX_INVALID_CHARACTERISTICS  =         (SB_ZIPSFX_MAKER_ERROR_BASE + 5);  // Invalid machine characteristics specifier in PE header
  public const int SB_ZIPSFX_INVALID_OPTIONAL_SIGNATURE  =      (SB_ZIPSFX_MAKER_ERROR_BASE + 6);  // Invalid optional signature in stub
  public const int SB_ZIPSFX_INVALID_SUBSYSTEM  =               (SB_ZIPSFX_MAKER_ERROR_BASE + 7);  // Invalid subsystem value (only GUI and console are supported)
  public const int SB_ZIPSFX_NO_SECTIONS  =                     (SB_ZIPSFX_MAKER_ERROR_BASE + 8);  // No sections exist in the stub
  public const int SB_ZIPSFX_TITLE_TOO_LONG  =                  (SB_ZIPSFX_MAKER_ERROR_BASE + 9);  // Unable to store title in the resource: too long
  public const int SB_ZIPSFX_COPYRIGHT_TOO_LONG  =              (SB_ZIPSFX_MAKER_ERROR_BASE + 10);  // Unable to store copyright in the resource: too long
// ************************* Constants ******************************************
  //  Strings
  public const string SErrNoStubStreamSpecified = "No stub stream specified";
  /// <summary>
  /// Each message takes one format argument; the width in {0:X4} or {0:X8} matches the field size
  /// being reported.
  /// </summary>
  public const string SErrInvalidDOSSignature = "Invalid DOS signature value: 0x{0:X4} (expected 'MZ' - $5A4D)";
  public const string SErrInvalidPESignature = "Invalid PE signature value: 0x{0:X8} (expected 'PE\\0\\0' - $00004550)";
  public const string SErrInvalidMachineSpecifier = "Invalid machine specifier: 0x{0:X4} (expected x86 - $014C)";        
  public const string SErrInvalidCharacteristics = "Invalid characteristics: 0x{0:X4} (either EXE bit is not set or DLL or driver bits are set)";        
  public const string SErrInvalidOptionalSignature = "Invalid optional signature value: 0x{0:X4} (expected PE32 - $010B)";
  public const string SErrInvalidSubsystem = "Invalid subsystem specifier: 0x{0:X4} (expected Win32 GUI = 2 or Win32 Console = 3)";
  public const string SErrNoSections = "There must be at least one section defined";
  /// <summary>
  /// The 255-character limit in these two messages pairs with SB_ZIPSFX_TITLE_TOO_LONG and
  /// SB_ZIPSFX_COPYRIGHT_TOO_LONG.
  /// </summary>
  public const string SErrTitleTooLong = "Title could not be more than 255 characters length";
  public const string SErrCopyrightTooLong = "Copyright could not be more than 255 characters length";
}
} // namespace SBZIPSFXMaker

namespace SBZipUtils 
{
// *************** Pure structures and enums ***************

[ComVisible(true)]
public struct TSBZIPEncryptionContext
{
	/// <summary>
	/// The three 32-bit values together hold the whole cipher state and are updated as a unit per
	/// processed byte.
	/// </summary>
	public UInt32 K0;
	public UInt32 K1;
	public UInt32 K2;
} 
} // namespace SBZipUtils

namespace Win32Types
{

internal enum ListViewMsg: uint
{
   /// <summary>
   /// Message values are offsets from LVM_FIRST: LVM_GETHEADER is 0x101F, LVM_SETITEM 0x104C,
   /// LVM_INSERTITEM 0x104D.
   /// </summary>
   LVM_FIRST = 0x1000,
   LVM_GETHEADER = LVM_FIRST + 31,
   LVM_SETITEM = LVM_FIRST + 76,
   LVM_INSERTITEM = LVM_FIRST + 77,

}

/// <summary>
/// Field order and types mirror the native header, so it can be read straight from a notification
/// pointer.
/// </summary>
internal struct NMHDR
{
    public IntPtr hwndFrom;
    public IntPtr idFrom;
    public UInt32 code;
}

internal struct NMHEADER
{
    /// <summary>
    /// hdr must stay first so a pointer to this struct is also a valid pointer to its NMHDR.
    /// </summary>
    internal NMHDR hdr;                   // Required. Notification code and associated data.
    internal int iItem;                   // Index of column changed.
    internal int iButton;                 // Button over which the click occurred.
    internal IntPtr pItem;
}


/// <summary>
/// Values are distinct bits and may be combined; None means no window is skipped.
/// </summary>
[Flags]
internal enum ChildFromPointFlags
{
   None = 0x00000000,
   CWP_SKIPINVISIBLE = 0x00000001,
   CWP_SKIPDISABLED = 0x00000002,
   CWP_SKIPTRANSPARENT = 0x00000004
}

/// <summary>
/// Values start at 0x7028 and step by one; DefaultViewType reuses the same numbers under other
/// names.
/// </summary>
public enum FolderViewMode
{
   Default = 0x7028,
   Icon = 0x7029,
   SmallIcon = 0x702A,
   List = 0x702B,
   Details = 0x702C,
   Thumbnails = 0x702D,
   Title = 0x702E,
   Thumbstrip = 0x702F
}

/// <summary>
/// Icons and Tiles share values with FolderViewMode.Icon and FolderViewMode.Title.
/// </summary>
internal enum DefaultViewType
{
   Icons = 0x7029,
   List = 0x702B,
   Details = 0x702C,
   Thumbnails = 0x702D,
   Tiles = 0x702E
}

/// <summary>
/// CDM_FIRST is 1124, so the commands run from 1124 to 1130.
/// </summary>
internal enum DialogChangeProperties : uint
{
    CDM_FIRST = (1024 + 100),
    // Commands -- requests to the dialog
    CDM_GETSPEC = (CDM_FIRST + 0x0000),
    CDM_GETFILEPATH = (CDM_FIRST + 0x0001),
    CDM_GETFOLDERPATH = (CDM_FIRST + 0x0002),
    CDM_GETFOLDERIDLIST = (CDM_FIRST + 0x0003),
    CDM_SETCONTROLTEXT = (CDM_FIRST + 0x0004),
    CDM_HIDECONTROL = (CDM_FIRST + 0x0005),
    CDM_SETDEFEXT = (CDM_FIRST + 0x0006)
}

internal enum DialogChangeStatus : uint
{
    /// <summary>
    /// Notification codes count downward from -601 as unsigned values: CDN_INITDONE is -601 and
    /// CDN_INCLUDEITEM is -608.
    /// </summary>
    CDN_FIRST = unchecked((uint)-601),
    
    CDN_INITDONE = (CDN_FIRST - 0x0000),
    CDN_SELCHANGE = (CDN_FIRST - 0x0001),
    CDN_FOLDERCHANGE = (CDN_FIRST - 0x0002),
    CDN_SHAREVIOLATION = (CDN_FIRST - 0x0003),
    CDN_HELP = (CDN_FIRST - 0x0004),
    CDN_FILEOK = (CDN_FIRST - 0x0005),
    CDN_TYPECHANGE = (CDN_FIRST - 0x0006),
    CDN_INCLUDEITEM = (CDN_FIRST - 0x0007)
}

/// <summary>
/// OpenFileDlg is 0 and SaveFileDlg is 1 by implicit numbering.
/// </summary>
public enum FileDialogType
{
   OpenFileDlg,
   SaveFileDlg
}
}
