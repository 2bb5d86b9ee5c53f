/*
 * Lazily creates one shared extended built-in crypto provider, registers it as a global object on
 * first request, and returns that same instance on every later call.
 */
using System.Security.Cryptography;

namespace SBCryptoProvBuiltInEx
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public static class __Global
    {
        internal static SBCryptoProv.TElCustomCryptoProvider BuiltInCryptoProvEx = null;

        public static SBCryptoProv.TElCustomCryptoProvider BuiltInCryptoProviderEx()
        {
            if (BuiltInCryptoProvEx == null) {
                BuiltInCryptoProvEx = new TElBuiltInExtendedCryptoProvider();
                SBUtils.__Global.RegisterGlobalObject(BuiltInCryptoProvEx);
            }
            return BuiltInCryptoProvEx;
        }
    }
}
