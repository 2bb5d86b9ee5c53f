// Lost types of SBU2FClient: the U2F raw-message command codes, the status words the HID device
// class tests, and the control byte of an authenticate request. Their values are the U2F protocol
// constants SBU2FCommon declares (U2F_CMD_*, U2F_SW_*, U2F_AUTH_*).
using System.Runtime.InteropServices;

namespace SBU2FClient
{
	[ComVisible(true)]
	public enum U2FCommandCode : int
	{
		cmdRegister = SBU2FCommon.__Global.U2F_CMD_REGISTER,
		cmdAuthenticate = SBU2FCommon.__Global.U2F_CMD_AUTHENTICATE,
		cmdVersion = SBU2FCommon.__Global.U2F_CMD_VERSION,
	}

	[ComVisible(true)]
	public enum U2FProtocolStatusWord : int
	{
		SW_NO_ERROR = SBU2FCommon.__Global.U2F_SW_NO_ERROR,
		SW_CONDITIONS_NOT_SATISFIED = SBU2FCommon.__Global.U2F_SW_CONDITIONS_NOT_SATISFIED,
	}

	[ComVisible(true)]
	public enum U2FProtocolAuthenticateFlags : int
	{
		dflEnforceUserPresenceAndSign = SBU2FCommon.__Global.U2F_AUTH_ENFORCE,
	}
}
