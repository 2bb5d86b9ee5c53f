/*
 * Turns a numeric SSH packet code into a readable name with one switch over integer literals. Each
 * code used by more than one key exchange or user authentication variant returns all of its
 * candidate names joined with slashes. Only the integer reaches this method, so it has no way to
 * choose among them. Any code not listed gets a fixed unknown marker rather than an exception.
 */
namespace SBSSHConstants
{
    public partial class __Global
    {
        /// <summary>
        /// Converts an SSH packet code to a friendly name
        /// </summary>
        /// <param name="Code">SSH packet code</param>
        /// <returns>Machine friendly name of the SSH packet</returns>
        public static string GetSSHPacketNameByCode(int Code)
        {
            // There is no range check: negative values and values above 100 fall through to
            // default like any other unlisted code.
            switch (Code)
            {
                case 1: return "SSH2_MSG_DISCONNECT";
                case 2: return "SSH2_MSG_IGNORE";
                case 3: return "SSH2_MSG_UNIMPLEMENTED";
                case 4: return "SSH2_MSG_DEBUG";
                case 5: return "SSH2_MSG_SERVICE_REQUEST";
                case 6: return "SSH2_MSG_SERVICE_ACCEPT";
                case 20: return "SSH2_MSG_KEXINIT";
                case 21: return "SSH2_MSG_NEWKEYS";
                // Code 30 means something different under each key exchange method, and the
                // negotiated method is not passed in, so every candidate name is returned
                // together.
                case 30: return "SSH2_MSG_KEXDH_INIT/SSH2_MSG_KEXRSA_PUBKEY/SSH2_MSG_KEX_ECDH_INIT/SSH_MSG_KEXGSS_INIT";
                case 31: return "SSH2_MSG_KEXDH_REPLY/SSH2_MSG_KEXRSA_SECRET/SSH2_MSG_KEX_ECDH_REPLY/SSH2_MSG_KEX_DH_GEX_GROUP/SSH_MSG_KEXGSS_CONTINUE";
                case 32: return "SSH2_MSG_KEX_DH_GEX_INIT/SSH2_MSG_KEXRSA_DONE/SSH_MSG_KEXGSS_COMPLETE";
                case 33: return "SSH2_MSG_KEX_DH_GEX_REPLY/SSH_MSG_KEXGSS_HOSTKEY";
                case 34: return "SSH2_MSG_KEX_DH_GEX_REQUEST/SSH_MSG_KEXGSS_ERROR";
                case 40: return "SSH_MSG_KEXGSS_GROUPREQ";
                case 41: return "SSH_MSG_KEXGSS_GROUP";
                case 50: return "SSH2_MSG_USERAUTH_REQUEST";
                case 51: return "SSH2_MSG_USERAUTH_FAILURE";
                case 52: return "SSH2_MSG_USERAUTH_SUCCESS";
                case 53: return "SSH2_MSG_USERAUTH_BANNER";
                // As with the key exchange codes, the meaning of 60 depends on the authentication
                // method in use, so all candidate names are listed.
                case 60: return "SSH2_MSG_USERAUTH_PK_OK/SSH2_MSG_USERAUTH_INFO_REQUEST/SSH2_MSG_USERAUTH_PASSWD_CHANGEREQ/SSH_MSG_USERAUTH_GSSAPI_RESPONSE";
                case 61: return "SSH2_MSG_USERAUTH_INFO_RESPONSE/SSH_MSG_USERAUTH_GSSAPI_TOKEN";
                // Code 62 has no case of its own and goes to default.
                case 63: return "SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE";
                case 64: return "SSH_MSG_USERAUTH_GSSAPI_ERROR";
                case 65: return "SSH_MSG_USERAUTH_GSSAPI_ERRTOK";
                case 66: return "SSH_MSG_USERAUTH_GSSAPI_MIC";
                case 80: return "SSH2_MSG_GLOBAL_REQUEST";
                case 81: return "SSH2_MSG_REQUEST_SUCCESS";
                case 82: return "SSH2_MSG_REQUEST_FAILURE";
                case 90: return "SSH2_MSG_CHANNEL_OPEN";
                case 91: return "SSH2_MSG_CHANNEL_OPEN_CONFIRMATION";
                case 92: return "SSH2_MSG_CHANNEL_OPEN_FAILURE";
                case 93: return "SSH2_MSG_CHANNEL_WINDOW_ADJUST";
                case 94: return "SSH2_MSG_CHANNEL_DATA";
                case 95: return "SSH2_MSG_CHANNEL_EXTENDED_DATA";
                case 96: return "SSH2_MSG_CHANNEL_EOF";
                case 97: return "SSH2_MSG_CHANNEL_CLOSE";
                case 98: return "SSH2_MSG_CHANNEL_REQUEST";
                case 99: return "SSH2_MSG_CHANNEL_SUCCESS";
                case 100: return "SSH2_MSG_CHANNEL_FAILURE";
                // For example, 7, 62 or 101 all end here, so every int gets a string back.
                default:
                    return "SSH2_MSG_<UNKNOWN>";
            }
        }
    }
}
