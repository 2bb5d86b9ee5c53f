/*
 * Holds two shared static slots: a short tag value, zero by default, and a TElASN1Parser.MetaClass
 * reference that is null until set.
 */
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBASN1
{
    internal static class asn1TagType
    {
        public static short Value;
    }

    internal static class TElASN1ParserClass
    {
        public static TElASN1Parser.MetaClass Value;
    }
}
