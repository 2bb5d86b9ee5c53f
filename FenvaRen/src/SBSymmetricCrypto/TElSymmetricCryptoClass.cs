/*
 * Holds one shared TElSymmetricCrypto.MetaClass reference, null until assigned.
 */
using System.Security.Cryptography;
using SBUtils;
using System.Runtime.CompilerServices;

namespace SBSymmetricCrypto
{
    internal static class TElSymmetricCryptoClass
    {
        public static TElSymmetricCrypto.MetaClass Value;
    }
}
