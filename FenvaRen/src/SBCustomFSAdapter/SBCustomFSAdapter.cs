/*
 * Holds a shared uint open-mode slot that starts at zero and an object-typed handle slot that
 * accepts any reference and starts null.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBCustomFSAdapter
{
    internal static class TSBFileOpenMode
    {
        public static uint Value;
    }

    internal static class TElVFSHandle
    {
        public static object Value;
    }
}
