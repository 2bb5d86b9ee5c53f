/*
 * Holds two shared short validation-option slots and one int status slot, all zero until assigned.
 */
using SBTypes;
using SBStringList;
using SBConstants;

namespace SBPKICommon
{
    internal static class TSBCMSValidationOption
    {
        public static short Value;
    }

    internal static class TSBCMSValidationOptions
    {
        public static short Value;
    }

    internal static class TSBPKIStatus
    {
        public static int Value;
    }
}
