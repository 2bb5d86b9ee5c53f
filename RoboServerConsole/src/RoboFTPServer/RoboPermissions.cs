/*
 * Each permission is a distinct bit, so values combine with bitwise OR; PermissionsAll sets all
 * low 16 bits.
 */
using System.Runtime.InteropServices;

namespace RoboFTPServer;

public enum RoboPermissions
{
    PermissionList = 1,
    PermissionDownload = 2,
    PermissionUpload = 4,
    PermissionModify = 8,
    PermissionDeleteFile = 0x10,
    PermissionDeleteDir = 0x20,
    PermissionCreateDir = 0x40,
    PermissionPost = 0x80,
    PermissionShare = 0x100,
    PermissionsAll = 0xFFFF
}
