/*
 * Holds two shared static byte slots for status values, both zero until assigned.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBDNSSECTypes
{
    internal static class TSBDNSSecurityStatus
    {
        public static byte Value;
    }

    internal static class TSBDNSSecurityStatuses
    {
        public static byte Value;
    }
}
