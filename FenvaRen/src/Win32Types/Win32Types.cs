/*
 * Win32 message numbers, notification structures and flags in managed form: list-view messages,
 * common-dialog commands and notifications, child-from-point flags and folder view modes. Several
 * codes are offsets from a base member, so changing a base shifts every code after it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Win32Types
{

internal enum ListViewMsg: uint
{
   /// <summary>
   /// This is the base of the list-view messages, so LVM_GETHEADER is 0x1000 + 31 = 0x101F.
   /// </summary>
   LVM_FIRST = 0x1000,
   LVM_GETHEADER = LVM_FIRST + 31,
   LVM_SETITEM = LVM_FIRST + 76,
   LVM_INSERTITEM = LVM_FIRST + 77,

}

internal struct NMHDR
{
    public IntPtr hwndFrom;
    public IntPtr idFrom;
    public UInt32 code;
}

/// <summary>
/// Begins with an NMHDR, so the common header fields come first.
/// </summary>
internal struct NMHEADER
{
    internal NMHDR hdr;                   // Required. Notification code and associated data.
    internal int iItem;                   // Index of column changed.
    internal int iButton;                 // Button over which the click occurred.
    internal IntPtr pItem;
}


/// <summary>
/// Bits can be combined, for example CWP_SKIPINVISIBLE | CWP_SKIPDISABLED gives 3.
/// </summary>
[Flags]
internal enum ChildFromPointFlags
{
   None = 0x00000000,
   CWP_SKIPINVISIBLE = 0x00000001,
   CWP_SKIPDISABLED = 0x00000002,
   CWP_SKIPTRANSPARENT = 0x00000004
}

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
/// Uses the same numbers as FolderViewMode, so Tiles equals FolderViewMode.Title at 0x702E.
/// </summary>
internal enum DefaultViewType
{
   Icons = 0x7029,
   List = 0x702B,
   Details = 0x702C,
   Thumbnails = 0x702D,
   Tiles = 0x702E
}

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
    /// The unchecked cast wraps -601 to 0xFFFFFDA7, and the codes count down, so CDN_FILEOK is
    /// 0xFFFFFDA2.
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

public enum FileDialogType
{
   OpenFileDlg,
   SaveFileDlg
}
}
