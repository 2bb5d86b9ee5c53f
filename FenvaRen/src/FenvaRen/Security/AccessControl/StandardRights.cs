/*
 * Standard access bits. Read, Write and Execute all equal ReadPermissions, Required (0xF0000) ORs
 * the first four, and All (0x1F0000) adds Synchronize.
 */
namespace FenvaRen.Security.AccessControl
{
    public enum StandardRights
    {
        Delete = 0x10000,
        ReadPermissions = 0x20000,
        WritePermissions = 0x40000,
        TakeOwnership = 0x80000,
        Synchronize = 0x100000,
        Read = 0x20000,
        Write = 0x20000,
        Execute = 0x20000,
        Required = 0xF0000,
        All = 0x1F0000
    }
}
