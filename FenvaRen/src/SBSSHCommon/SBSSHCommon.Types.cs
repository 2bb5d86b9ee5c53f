/*
 * Declares the shared SSH types: an interface for containers of authentication handlers, state and
 * option enums, the COM-visible events used by SSH sessions and tunnels, and plain structs holding
 * negotiated SSH-1 and SSH-2 parameters, handshake inputs and key-exchange values for DH, ECDH,
 * Curve25519, Curve448 and RSA. The structs carry data only. The ref and out parameters of the
 * delegates are how handlers feed decisions and data back, such as whether to validate a key,
 * allow a tunnel or close a channel, or how many bytes were received.
 */
using System;
using System.Runtime.InteropServices;
using SBMath;
using SBStringList;
using SBCustomCertStorage;
using SBOCSPStorage;
using SBSSHKeyStorage;

namespace SBSSHCommon
{
	/// <summary>
	/// GetControl returns a TElSSHClass, and handlers are added, removed or fetched by index
	/// through the other three members.
	/// </summary>
	[ComVisible(true)]
	public interface IElSSHAuthHandlerContainer
	{
		TElSSHClass GetControl();
		void AddAuthHandler(TElSSHAuthHandler Handler);
		void RemoveAuthHandler(TElSSHAuthHandler Handler);
		TElSSHAuthHandler GetAuthHandler(int index);
	}

	[ComVisible(true)]
	public enum TSSH1State : int
	{
		/// <summary>
		/// stNotEncrypted is the zero value and so the default of a fresh field.
		/// </summary>
		stNotEncrypted = 0,
		stEncrypted = 1
	}

	[ComVisible(true)]
	public enum TSBSSHAuthOrder : int
	{
		aoDefault = 0,
		aoKbdIntLast = 1,
		aoCustom = 2
	}

	[ComVisible(true)]
	public enum TSSHCloseType : int
	{
		/// <summary>
		/// Carried by TSSHChannelCloseEvent to say how a channel closed.
		/// </summary>
		ctReturn = 0,
		ctSignal = 1,
		ctError = 2
	}

	[ComVisible(true)]
	public enum TSSHReceiveState : int
	{
		/// <summary>
		/// Values rise from header, to record, to MAC wanted.
		/// </summary>
		rsRecordHeaderWanted = 0,
		rsRecordWanted = 1,
		rsMACWanted = 2
	}

	[ComVisible(true)]
	public enum TSSHStandardAlgorithmPriorityTemplate : int
	{
		sapDefault = 0,
		sapDefinite = 1,
		sapUniform = 2
	}

	[ComVisible(true)]
	public enum TSSHTunnelType : int
	{
		/// <summary>
		/// ttLocalPortToRemoteAddress is 0 and so the default tunnel type.
		/// </summary>
		ttLocalPortToRemoteAddress = 0,
		ttRemotePortToLocalAddress = 1,
		ttX11 = 2,
		ttAuthenticationAgent = 3,
		ttSubsystem = 4,
		ttCommand = 5,
		ttShell = 6
	}

	/// <summary>
	/// AuthType is a plain int, not an enum value, and AuthParam is an untyped object.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSSHAuthenticationAttemptEvent(object Sender, int AuthType, object AuthParam);
	[ComVisible(true)]
	public delegate void TSSHAuthenticationFailedEvent(object Sender, int AuthenticationType);
	/// <summary>
	/// Responses is a reference-type list passed without ref, so a handler can change its contents
	/// but cannot replace it for the caller.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSSHAuthenticationKeyboardEvent(object Sender, TElStringList Prompts, bool[] Echo, TElStringList Responses);
	[ComVisible(true)]
	public delegate void TSSHAuthenticationStartEvent(object Sender, int SupportedAuths);
	[ComVisible(true)]
	public delegate void TSSHBannerEvent(object Sender, byte[] Text, byte[] Language);
	/// <summary>
	/// Validate is ref, so the handler returns its decision through it.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSSHCertificateValidateEvent(object Sender, TElCustomCertStorage CertStorage, TElOCSPResponseStorage OCSPStorage, ref bool Validate);
	[ComVisible(true)]
	public delegate void TSSHChannelCloseEvent(object Sender, TSSHCloseType CloseType);
	[ComVisible(true)]
	public delegate void TSSHCloseConnectionEvent(object Sender);
	[ComVisible(true)]
	public delegate void TSSHCommandExecutionEvent(object Sender, string Command, int CommandIdx);
	[ComVisible(true)]
	public delegate void TSSHDataEvent(object Sender, byte[] Buffer);
	/// <summary>
	/// CloseChannel is ref, so the caller sees the handler's value after the call.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSSHEOFEvent(object Sender, ref bool CloseChannel);
	[ComVisible(true)]
	public delegate void TSSHErrorEvent(object Sender, int ErrorCode);
	[ComVisible(true)]
	public delegate void TSSHKexInitReceivedEvent(object Sender, TElStringList KexLines);
	[ComVisible(true)]
	public delegate void TSSHKeyValidateEvent(object Sender, TElSSHKey ServerKey, ref bool Validate);
	/// <summary>
	/// Returns bool and takes no sender, unlike the other events here.
	/// </summary>
	[ComVisible(true)]
	public delegate bool TSSHMessageLoopEvent();
	[ComVisible(true)]
	public delegate void TSSHOpenConnectionEvent(object Sender);
	/// <summary>
	/// NewPassword and Cancel are both ref outputs read by the caller.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSSHPasswordChangeRequestEvent(object Sender, string Prompt, ref string NewPassword, ref bool Cancel);
	[ComVisible(true)]
	public delegate void TSSHPrivateKeyNeededEvent(object Sender, TElSSHKey Key, ref bool Skip);
	/// <summary>
	/// Written is out, so every handler must set it; Buffer is ref, so a handler may replace the
	/// array, and MaxSize is passed in beside it.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSSHReceiveEvent(object Sender, ref byte[] Buffer, int MaxSize, out int Written);
	[ComVisible(true)]
	public delegate void TSSHSendEvent(object Sender, byte[] Buffer);
	/// <summary>
	/// Allow is ref, so the handler's value is the answer to the tunnel request.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSSHTunnelRequestEvent(object Sender, TElCustomSSHTunnel Tunnel, ref bool Allow);
	/// <summary>
	/// Carries four ints: columns, rows, width and height.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSSHWindowChangedEvent(object Sender, int Cols, int Rows, int Width, int Height);
	[ComVisible(true)]
	public delegate void TTunnelDataEvent(object Sender, TElSSHTunnelConnection TunnelConnection, byte[] Buffer);
	[ComVisible(true)]
	public delegate void TTunnelErrorEvent(object Sender, int Error, object Data);
	[ComVisible(true)]
	public delegate void TTunnelEvent(object Sender, TElSSHTunnelConnection TunnelConnection);

	/// <summary>
	/// SSH 1 connection parameters.
	/// </summary>
	[ComVisible(true)]
	public struct TSSH1Params
	{
		/// <summary>
		/// Cipher and Auth are stored as ints, not enums.
		/// </summary>
		public int Cipher;
		public int Auth;
		public byte[] SessionID;
		public byte[] SessionKey;
	}// SSH1 Parameters

	/// <summary>
	/// SSH 2 connection parameters.
	/// </summary>
	[ComVisible(true)]
	public struct TSSH2Params
	{
		/// <summary>
		/// Algorithm choices are ints, and most come as separately stored CS and SC pairs.
		/// </summary>
		public int KexAlgorithm;
		public int ServerHostKeyAlgorithm;
		public int EncryptionAlgorithmCS;
		public int EncryptionAlgorithmSC;
		/// <summary>
		/// Block sizes are also kept as one CS and one SC value.
		/// </summary>
		public int EncCSBlockSize;
		public int EncSCBlockSize;
		public int MacAlgorithmCS;
		public int MacAlgorithmSC;
		/// <summary>
		/// MAC keys are byte arrays and are null in a default struct.
		/// </summary>
		public byte[] MacKeyCS;
		public byte[] MacKeySC;
		public int CompAlgorithmCS;
		public int CompAlgorithmSC;
		public int LanguageCS;
		public int LanguageSC;
		public int HashAlgorithm;
		/// <summary>
		/// SessionID also appears in TSSH1Params, as a byte array in both.
		/// </summary>
		public byte[] SessionID;
	}// SSH2 Parameters

	[ComVisible(true)]
	public struct THandshakeParams
	{
		/// <summary>
		/// Keeps every value as raw bytes, including P, G, E and F, whereas TDHParams holds similar
		/// names as TLInt.
		/// </summary>
		public byte[] ClientVersionString;
		public byte[] ServerVersionString;
		public byte[] ClientKexInit;
		public byte[] ServerKexInit;
		public byte[] PubHostKey;
		public byte[] Min;
		public byte[] Max;
		public byte[] N;
		public byte[] P;
		public byte[] G;
		public byte[] E;
		public byte[] F;
	}
	[ComVisible(true)]
	public struct TDHParams
	{
		/// <summary>
		/// Holds the DH values as TLInt big integers.
		/// </summary>
		public TLInt P;
		public TLInt G;
		public TLInt Q;
		public TLInt X;
		public TLInt E;
		public TLInt K;
	}
	[ComVisible(true)]
	public struct TECDHParams
	{
		/// <summary>
		/// CurveID is an int, while the private value, the point coordinates and K are byte arrays.
		/// </summary>
		public int CurveID;
		public byte[] D;
		public byte[] QX;
		public byte[] QY;
		public byte[] Q;
		public byte[] K;
	}
	[ComVisible(true)]
	public struct TC25519Params
	{
		/// <summary>
		/// Has the same three byte-array fields as TC448Params.
		/// </summary>
		public byte[] PrivateKey;
		public byte[] PublicKey;
		public byte[] K;
	}
	[ComVisible(true)]
	public struct TC448Params
	{
		public byte[] PrivateKey;
		public byte[] PublicKey;
		public byte[] K;
	}
	[ComVisible(true)]
	public struct TRSAParams
	{
		/// <summary>
		/// Holds only the modulus and the two exponents, with no further RSA factors.
		/// </summary>
		public TLInt Modulus;
		public TLInt PublicExponent;
		public TLInt PrivateExponent;
	}
}
