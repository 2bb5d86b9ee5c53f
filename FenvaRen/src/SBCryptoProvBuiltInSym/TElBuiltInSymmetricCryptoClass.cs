/*
 * Holds one shared static TElBuiltInSymmetricCrypto.MetaClass reference, null until assigned.
 */
using SBSymmetricCrypto;
using System.Runtime.CompilerServices;

namespace SBCryptoProvBuiltInSym
{
    internal static class TElBuiltInSymmetricCryptoClass
    {
        public static TElBuiltInSymmetricCrypto.MetaClass Value;
    }
}
