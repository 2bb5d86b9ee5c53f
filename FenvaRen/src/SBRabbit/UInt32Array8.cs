/*
 * Holds one shared uint array whose length is whatever the assigner chooses.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBRabbit
{
    internal static class UInt32Array8
    {
        public static uint[] Value;
    }
}
