/*
 * Holds one shared static TElCustomCryptoProvider.MetaClass reference, null until assigned.
 */
using System.Security.Cryptography;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBCryptoProv
{
    internal static class TElCustomCryptoProviderClass
    {
        public static TElCustomCryptoProvider.MetaClass Value;
    }
}
