/*
 * Holds a shared uint slot, zero by default, and a TElPublicKeyCrypto.MetaClass reference that
 * stays null until assigned.
 */
using System.Security.Cryptography;

using SBUtils;
using SBConstants;
using SBSymmetricCrypto;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBPublicKeyCrypto
{
    internal static class SB_PKC_CK_ULONG
    {
        public static uint Value;
    }

    internal static class TElPublicKeyCryptoClass
    {
        public static TElPublicKeyCrypto.MetaClass Value;
    }
}
