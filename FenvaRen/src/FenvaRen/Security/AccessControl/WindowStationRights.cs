/*
 * Window station access rights as combinable flags. Station-specific bits are 0x1–0x200 with no
 * 0x80, and the composites combine them with standard bits.
 */
using System;

namespace FenvaRen.Security.AccessControl
{
    [Flags]
    public enum WindowStationRights
    {
        EnumDesktops = 0x1,
        ReadAttributes = 0x2,
        AccessClipboard = 0x4,
        CreateDesktop = 0x8,
        WriteAttributes = 0x10,
        AccessGlobalAtoms = 0x20,
        ExitWindows = 0x40,
        Enumerate = 0x100,
        ReadScreen = 0x200,
        Delete = 0x10000,
        ReadPermissions = 0x20000,
        WritePermissions = 0x40000,
        TakeOwnership = 0x80000,
        Synchronize = 0x100000,
        /// <summary>
        /// 0x20303 is ReadPermissions plus ReadScreen, Enumerate, ReadAttributes and EnumDesktops,
        /// and AllAccess 0xF037F is 0xF0000 plus every station bit.
        /// </summary>
        Read = 0x20303,
        Write = 0x2001C,
        Execute = 0x20060,
        AllAccess = 0xF037F
    }
}
