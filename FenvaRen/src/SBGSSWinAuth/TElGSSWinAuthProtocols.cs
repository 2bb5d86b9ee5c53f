/*
 * Holds one shared static short protocols value, zero until assigned.
 */
using System.Security;
using System.Security.Cryptography;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBGSSWinAuth
{
    internal static class TElGSSWinAuthProtocols
    {
        public static short Value;
    }
}
