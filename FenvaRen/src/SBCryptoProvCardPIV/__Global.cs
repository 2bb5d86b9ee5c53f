/*
 * Provides one PIV card crypto provider that is created on first use and registered globally. It
 * also has two helpers that strip leading zero bytes from byte arrays: one is limited to a given
 * size, and the other never returns an empty result.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using SBUtils;
using SBX509;
using SBPKCS11;
using SBPKCS11Manager;
using SBTypes;
using SBConstants;
using SBPKCS11Base;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBBlowfish;
using SBHMAC;
using SBDES;
using System.Runtime.CompilerServices;
using SBASN1;
using System.Security;

namespace SBCryptoProvCardPIV
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public static class __Global
    {
        /// <summary>
        /// Creates the provider on the first call and registers it with RegisterGlobalObject. Later
        /// calls return that same stored instance.
        /// </summary>
        public static TElCustomCryptoProvider PIVCardCryptoProvider()
        {
            if (PIVCardCryptoProv == null)
            {
                PIVCardCryptoProv = new TElPIVCardCryptoProvider((TElCustomCryptoProviderOptions)null);
                SBUtils.__Global.RegisterGlobalObject(PIVCardCryptoProv);
            }
            return PIVCardCryptoProv;
        }

        internal static TElCustomCryptoProvider PIVCardCryptoProv;

        internal static byte[] TruncateZeros(byte[] Buffer, int Size)
        {
            int i = 0;

            // Only the first Size bytes are scanned. For example, {0,0,5,9} with Size 3 stops at
            // index 2 and returns {5}.
            while (i < Size && Buffer[i] == 0)
                i++;

            return SBUtils.__Global.CloneArray(Buffer, i, Size - i);
        }

        internal static byte[] TrimParam(byte[] Par)
        {
            int i = 0;
            while ((i < SBUtils.__Global.Length(Par)) && (Par[i] == 0))
                i++;

            byte[] R = SBStrUtils.__Global.Copy(Par, i, SBUtils.__Global.Length(Par) - i);

            if (SBUtils.__Global.Length(R) == 0) {
                // Unlike TruncateZeros, an all-zero or empty input here yields a single zero byte.
                // For example, {0,0,0} becomes {0} and {0,3,4} becomes {3,4}.
                SBUtils.__Global.SetLength(ref R, 1);
                R[0] = 0;
            }
            return R;
        }
    }
}
