/*
 * Holds two separate shared TElStringList slots, TStrings and TStringList, both null until
 * assigned.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBStringList
{
    internal static class TStrings
    {
        public static TElStringList Value;
    }

    internal static class TStringList
    {
        public static TElStringList Value;
    }
}
