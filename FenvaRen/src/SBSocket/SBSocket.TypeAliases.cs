/*
 * Declares shared static slots for socket settings: six int values, zero until assigned, and three
 * slots that each hold a TElClientSocketBinding.
 */
using System.Net.Sockets;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBSocket
{
    internal static partial class TElSocketState
    {
        /// <summary>
        /// TElSocketState and TElSocketType are partial, so any other declaration of them must not
        /// add a second Value.
        /// </summary>
        public static int Value;
    }

    internal static partial class TElSocketType
    {
        public static int Value;
    }

    internal static class TElSocksVersion
    {
        public static int Value;
    }

    internal static class TElSocksAuthentication
    {
        public static int Value;
    }

    internal static class TElWebTunnelAuthentication
    {
        public static int Value;
    }

    internal static class TElBandwidthPolicy
    {
        public static int Value;
    }

    /// <summary>
    /// TElSocketBinding, ElClientSocketBinding and ElSocketBinding are three independent fields of
    /// one type; setting one does not update the others.
    /// </summary>
    internal static class TElSocketBinding
    {
        public static TElClientSocketBinding Value;
    }

    internal static class ElClientSocketBinding
    {
        public static TElClientSocketBinding Value;
    }

    internal static class ElSocketBinding
    {
        public static TElClientSocketBinding Value;
    }
}
