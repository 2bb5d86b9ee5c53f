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
