/*
 * Desktop access rights as combinable flags. Bits 0x1–0x100 are desktop-specific, 0x10000–0x100000
 * are standard rights, and the last four members are composites.
 */
using System;

namespace FenvaRen.Security.AccessControl
{
    [Flags]
    public enum DesktopRights
    {
        ReadObjects = 0x1,
        CreateWindow = 0x2,
        CreateMenu = 0x4,
        HookControl = 0x8,
        JournalRecord = 0x10,
        JournalPlayback = 0x20,
        Enumerate = 0x40,
        WriteObjects = 0x80,
        SwitchDesktop = 0x100,
        Delete = 0x10000,
        ReadPermissions = 0x20000,
        WritePermissions = 0x40000,
        TakeOwnership = 0x80000,
        Synchronize = 0x100000,
        /// <summary>
        /// 0x20041 is ReadPermissions | Enumerate | ReadObjects, and AllAccess 0xF01FF is the four
        /// standard bits 0xF0000 plus every desktop bit 0x1FF.
        /// </summary>
        Read = 0x20041,
        Write = 0x200BE,
        Execute = 0x20100,
        AllAccess = 0xF01FF
    }
}
