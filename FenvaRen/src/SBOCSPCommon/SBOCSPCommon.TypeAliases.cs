/*
 * Holds shared static short slots for server error, certificate status and responder ID type, all
 * starting at zero, plus a short array that stays null until assigned.
 */
using System.Security.Permissions;
using SBX509;
using SBStringList;
using SBTypes;
using SBUtils;
using System.Runtime.CompilerServices;

namespace SBOCSPCommon
{
    internal static class TElOCSPServerError
    {
        public static short Value;
    }

    internal static class TElOCSPCertificateStatus
    {
        public static short Value;
    }

    internal static class TElResponderIDType
    {
        public static short Value;
    }

    internal static class TElOCSPReplyArray
    {
        public static short[] Value;
    }
}
