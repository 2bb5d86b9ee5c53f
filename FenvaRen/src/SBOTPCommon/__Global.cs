/*
 * Shared one-time-password constants: the error message texts, numeric identifiers for the
 * HMAC-based and time-based schemes, and the algorithms accepted for time-based passwords.
 */
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBHMAC;
using SBSHA;
using SBUtils;

namespace SBOTPCommon
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public static class __Global
    {
        public const string SB_OTP_ERROR_NOT_SUPPORTED_ALGORITHM = "Algorithm is not supported";

        public const string SB_OTP_ERROR_KEY_EMPTY = "Key secret is not set";

        public const string SB_OTP_ERROR_NO_PASSWORD_LENGTH = "Password length is not set";

        public const string SB_OTP_ERROR_DATA_TOO_LONG = "Hashed data is too long";

        public const string SB_OTP_ERROR_DATA_EMPTY = "Hashed data is empty";

        public const string SB_OTP_ERROR_COUNTER_INCORRECT = "Counter value is incorrect";

        public const string SB_OTP_NO_USER_STORAGE = "User storage is not set";

        public const string SB_OTP_EMPTY_USER_STORAGE = "User storage is empty";

        public const string SB_OTP_NO_FIND_USER = "User is not found in storage";

        public const string SB_OTP_NOT_IMPLEMENTED = "Not implemented";

        public const string SB_OTP_INVALID_TYPE_CAST = "Invalid type cast";

        /// <summary>
        /// The two scheme identifiers are derived from this base: 30465 is the base plus 1 and
        /// 30466 is the base plus 2.
        /// </summary>
        public const int SB_ALGORITHM_OTP_BASE = 30464;

        public const short SB_ALGORITHM_OTP_HMAC_BASED = 30465;

        public const short SB_ALGORITHM_OTP_TIME_BASED = 30466;

        /// <summary>
        /// Holds three algorithm identifiers, stored as int, unlike the short scheme constants
        /// above.
        /// </summary>
        public static readonly int[] SB_TOTP_SUPPORTED_ALGORITHMS = new int[3] {29441,  29443,  29445};
    }
}
