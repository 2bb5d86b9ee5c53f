/*
 * Holds one shared static short failure-info value, zero until assigned.
 */
using SBTypes;
using SBPKICommon;
using System.Runtime.CompilerServices;

namespace SBTSPCommon
{
    internal static class TSBTSPFailureInfo
    {
        public static short Value;
    }
}
