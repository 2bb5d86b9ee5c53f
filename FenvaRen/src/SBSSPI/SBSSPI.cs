/*
 * Holds shared static slots: an int status and a long timestamp, both zero by default, and two
 * separate SecurityHandle slots, CredHandle and CtxtHandle.
 */
using System.Security.Principal;
using System.Security.Permissions;
using System.Security;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBSSPI
{
    /// <summary>
    /// This is a signed int, while SBWinCrypt.SECURITY_STATUS holds a uint, so code importing both
    /// namespaces must qualify the name.
    /// </summary>
    internal static class SECURITY_STATUS
    {
        public static int Value;
    }

    internal static class TimeStamp
    {
        public static long Value;
    }

    internal static class CredHandle
    {
        public static SecurityHandle Value;
    }

    internal static class CtxtHandle
    {
        public static SecurityHandle Value;
    }
}
