/*
 * Holds one shared static int mode value, zero until assigned.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBGOST2814789
{
    internal static class TElGOSTMode
    {
        public static int Value;
    }
}
