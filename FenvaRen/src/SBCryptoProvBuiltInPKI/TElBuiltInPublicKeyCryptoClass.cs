/*
 * Holds one shared static TElBuiltInPublicKeyCrypto.MetaClass reference, which stays null until
 * assigned.
 */
using System.Security.Cryptography;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBCryptoProvBuiltInPKI
{
    internal static class TElBuiltInPublicKeyCryptoClass
    {
        public static TElBuiltInPublicKeyCrypto.MetaClass Value;
    }
}
