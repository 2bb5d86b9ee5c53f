/*
 * Declares a COM-imported interface, identified by its GUID, whose three string properties are
 * marshaled as BSTRs and whose integer property passes without marshaling.
 */
using System;
using System.Runtime.InteropServices;

namespace RoboFTPServer;

[ComImport]
[Guid("63BD7CDA-2AAD-4093-98EB-84C023B460D9")]
public interface IRSVirtualFolder
{
    string Name { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

    string Relative { [DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(2)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

    string Resolved { [DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(3)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

    /// <summary>
    /// The getter and setter share dispatch number 8, not 4.
    /// </summary>
    int Permissions { [DispId(8)] get; [DispId(8)] [param: In] set; }
}
