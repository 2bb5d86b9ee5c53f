/*
 * COM-visible enums for Authenticode signing. They cover the digest algorithm (MD5, SHA-1, SHA-2
 * and SHA-3 sizes), the statement type, legacy or trusted timestamps and a validity result.
 */
using System.Runtime.InteropServices;

namespace SBAuthenticode
{
    [ComVisible(true)]
    public enum TSBAuthenticodeDigestAlgorithm
    {
        /// <summary>
        /// acdUnknown is 0, so an unset algorithm reads as unknown.
        /// </summary>
        acdUnknown = 0,
        acdMD5 = 1,
        acdSHA1 = 2,
        acdSHA224 = 3,
        acdSHA256 = 4,
        acdSHA384 = 5,
        acdSHA512 = 6,
        acdSHA3_224 = 7,
        acdSHA3_256 = 8,
        acdSHA3_384 = 9,
        acdSHA3_512 = 10
    }

    [ComVisible(true)]
    public enum TSBAuthenticodeStatementType
    {
        acsUnknown = 0,
        acsIndividual = 1,
        acsCommercial = 2
    }

    [ComVisible(true)]
    public enum TSBAuthenticodeTimestampType
    {
        actLegacy = 0,
        actTrusted = 1
    }

    [ComVisible(true)]
    public enum TSBAuthenticodeValidity
    {
        /// <summary>
        /// acvUnknown is 0, so a validity that was never set is not counted as valid.
        /// </summary>
        acvUnknown = 0,
        acvValid = 1,
        acvInvalid = 2,
        acvCorrupted = 3,
        acvNoSigner = 4,
        acvFileChanged = 5
    }
}
