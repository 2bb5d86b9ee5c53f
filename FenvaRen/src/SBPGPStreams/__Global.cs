/*
 * Gathers the constants shared by the PGP stream classes: the cleartext-signature header texts,
 * the state numbers each stream kind's state machine steps through, and an armor block size. Each
 * stream kind numbers its own states from 0, so a state value only has meaning together with the
 * stream kind that set it.
 */
using System.Runtime.InteropServices;
using SBConstants;

namespace SBPGPStreams
{
    [ComVisible(true)]
    public static class __Global
    {
        #region Cleartext signature strings

        /// <summary>
        /// The header text ends in CR LF, so it covers a whole line including its terminator, while
        /// HASHLINE is only a prefix with no line ending.
        /// </summary>
        internal static readonly SBConstants.TByteArrayConst HEADER = (SBConstants.TByteArrayConst)"-----BEGIN PGP SIGNED MESSAGE-----\r\n";
        internal static readonly SBConstants.TByteArrayConst HASHLINE = (SBConstants.TByteArrayConst)"Hash: ";
        #endregion

        /// <summary>
        /// 255 lies above every per-stream state value, so it can mark a finished stream of any
        /// kind without colliding with them.
        /// </summary>
        internal const int STATE_STRM_OVER = 255;

        #region stState (states)

        internal const int STATE_STRM_START = 0;
        #endregion


        #region Envelope stream specific states

        /// <summary>
        /// Envelope, encrypt, unenvelope, dearmor, decrypt and cleartext-verify states all start at
        /// 0, equal to STATE_STRM_START, and go up in steps of one.
        /// </summary>
        internal const int STATE_STRM_ENVELOPE_START = 0;
        internal const int STATE_STRM_ENVELOPE_DATA = 1;
        #endregion


        #region Decrypt stream specific states

        internal const int STATE_STRM_DECRYPT_START = 0;
        internal const int STATE_STRM_DECRYPT_ESKS = 1;
        internal const int STATE_STRM_DECRYPT_DATA = 2;
        internal const int STATE_STRM_DECRYPT_DATA_PREFIX = 3;
        #endregion


        #region Encrypt stream specific states

        internal const int STATE_STRM_ENCRYPT_START = 0;
        internal const int STATE_STRM_ENCRYPT_DATA = 1;
        #endregion


        #region Unenvelope stream specific states

        internal const int STATE_STRM_UNENVELOPE_START = 0;
        internal const int STATE_STRM_UNENVELOPE_DATA = 1;
        #endregion


        #region Dearmor stream specific states

        internal const int STATE_STRM_DEARMOR_START = 0;
        internal const int STATE_STRM_DEARMOR_HEADERS = 1;
        internal const int STATE_STRM_DEARMOR_DATA = 2;
        internal const int STATE_STRM_DEARMOR_CRC = 3;
        internal const int STATE_STRM_DEARMOR_FOOTER = 4;
        #endregion


        #region Cleartext verify stream specific states

        internal const int STATE_STRM_CLEARTEXT_VERIFY_START = 0;
        internal const int STATE_STRM_CLEARTEXT_VERIFY_HEADER = 1;
        internal const int STATE_STRM_CLEARTEXT_VERIFY_DATA = 2;
        internal const int STATE_STRM_CLEARTEXT_VERIFY_SIG = 3;
        #endregion


        #region Onepass verify stream specific states

        /// <summary>
        /// The one-pass verify states skip 1 and run 0, 2, 3.
        /// </summary>
        internal const int STATE_STRM_ONEPASS_VERIFY_START = 0;
        internal const int STATE_STRM_ONEPASS_VERIFY_CONT = 2;
        internal const int STATE_STRM_ONEPASS_VERIFY_SIGPKT = 3;
        #endregion


        internal const int SB_PGP_ARMOR_BLOCK_SIZE = 16;
    }


}
