/*
 * Combinable permission bits; None (0) grants nothing.
 */
using System;

namespace FenvaRen.Schedule
{
    [Flags]
    public enum Permission : uint
    {
        None = 0x0,
        Read = 0x1,
        Write = 0x2,
        Delete = 0x10000,
        Execute = 0x20,
        Grant = 0x40000
    }
}
