/*
 * Supplies socket-layer support: an exception type, integer constants for socket states, socket
 * types, SOCKS versions, proxy authentication schemes and error codes, message texts, and a few
 * static helpers. EElSocketError adds no behaviour and hands every argument combination straight
 * to ESecureBlackboxError. ResolveHostName turns a host name or address literal into a single
 * IPAddress with an IPv6 preference switch. CheckLookupResult turns a DNS lookup outcome into a
 * boolean or an exception. Clp2 rounds an integer up to a power of two. Unit derives from
 * __Global, so every constant and helper can be reached through either class name.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.InteropServices;
using StkConstants = SBConstants;
using StkTypes = SBTypes;
using StkUtils = SBUtils;
using StkDNSSECUtils = SBDNSSECUtils;

namespace SBSocket
{
	//-------------------------------------------------------
	// * TElSocketError - SocketError exception class
	//-------------------------------------------------------

	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElSocketError : StkUtils.ESecureBlackboxError
	{
		/// <summary>
		/// Each overload only forwards its arguments to the matching ESecureBlackboxError
		/// constructor; overloads differ by whether a supplementary code, an inner exception or one
		/// to four format parameters of string or int type are given.
		/// </summary>
		public EElSocketError(System.String AMessage) : base(AMessage)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// ASupplErrorCode carries a second code beside AErrorCode; the overloads below that take
		/// it mirror the format-parameter overloads above that do not.
		/// </summary>
		public EElSocketError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// AInsertErrorCodeToMessage is passed on unchanged; how it alters the message text is up
		/// to the base class.
		/// </summary>
		public EElSocketError(System.Int32 AErrorCode, System.String AMessage, System.Boolean AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.Int32 Param2, System.Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3, System.Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1, System.String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.String Param1, System.String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit:__Global
	{
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
	/// <summary>
	/// Socket states numbered in sequence from 0 (issNotASocket) to 6 (issConnecting); each value
	/// is the previous one plus one, so inserting a state shifts every later number.
	/// </summary>
	public const System.Int32 issNotASocket = (System.Int32) (0);
	public const System.Int32 issInitializing = (System.Int32) (issNotASocket + 1);
	public const System.Int32 issInitialized = (System.Int32) (issInitializing + 1);
	public const System.Int32 issBound = (System.Int32) (issInitialized + 1);
	public const System.Int32 issConnected = (System.Int32) (issBound + 1);
	public const System.Int32 issListening = (System.Int32) (issConnected + 1);
	public const System.Int32 issConnecting = (System.Int32) (issListening + 1);
	/// <summary>
	/// Socket kinds: stream is 0, datagram is 1.
	/// </summary>
	public const System.Int32 istStream = (System.Int32) (0);
	public const System.Int32 istDatagram = (System.Int32) (istStream + 1);
	/// <summary>
	/// SOCKS version selector values: 0 and 1.
	/// </summary>
	public const System.Int32 elSocks4 = (System.Int32) (0);
	public const System.Int32 elSocks5 = (System.Int32) (elSocks4 + 1);
	/// <summary>
	/// SOCKS authentication modes: none is 0, user code is 1.
	/// </summary>
	public const System.Int32 saNoAuthentication = (System.Int32) (0);
	public const System.Int32 saUsercode = (System.Int32) (saNoAuthentication + 1);
	/// <summary>
	/// wtaFirst and wtaLast add 0 to a real member, so they alias wtaNoAuthentication (0) and
	/// wtaNTLM (3) and give the inclusive range 0..3; a scheme added after NTLM needs wtaLast moved
	/// onto it.
	/// </summary>
	public const System.Int32 wtaFirst = (System.Int32) (0);
	public const System.Int32 wtaNoAuthentication = (System.Int32) (wtaFirst + 0);
	public const System.Int32 wtaBasic = (System.Int32) (wtaNoAuthentication + 1);
	public const System.Int32 wtaDigest = (System.Int32) (wtaBasic + 1);
	public const System.Int32 wtaNTLM = (System.Int32) (wtaDigest + 1);
	public const System.Int32 wtaLast = (System.Int32) (wtaNTLM + 0);
	/// <summary>
	/// Two policy values, 0 and 1.
	/// </summary>
	public const System.Int32 bpFlexible = (System.Int32) (0);
	public const System.Int32 bpStrict = (System.Int32) (bpFlexible + 1);

	/// <summary>
	/// Error codes combine the facility 0x17000 with an index; protocol-level codes also set the
	/// 0x800 flag, so SB_SOCKET_ERROR_WINSOCK_INIT_FAILED is 0x17000 | 0x800 | 1 = 0x17801, while
	/// SB_SOCKET_ERROR_CONN_CLOSED_BY_USER (0x17001) lacks the flag.
	/// </summary>
	public const System.Int32 ERROR_FACILITY_SOCKET = (System.Int32) 0x00017000;
	public const System.Int32 ERROR_SOCKET_PROTOCOL_ERROR_FLAG = (System.Int32) 0x00000800;
	public const System.Int32 SB_SOCKET_ERROR_CONN_CLOSED_BY_USER = (System.Int32) 0x00017001;
	public const System.Int32 SB_SOCKET_ERROR_WINSOCK_INIT_FAILED = (System.Int32) 0x00017801;
	public const System.Int32 SB_SOCKET_ERROR_WRONG_SOCKET_STATE = (System.Int32) 0x00017802;
	public const System.Int32 SB_SOCKET_ERROR_NOT_A_SOCKET = (System.Int32) 0x00017803;
	public const System.Int32 SB_SOCKET_ERROR_INVALID_ADDRESS = (System.Int32) 0x00017804;
	public const System.Int32 SB_SOCKET_ERROR_ACCEPT_FAILED = (System.Int32) 0x00017805;
	public const System.Int32 SB_SOCKET_ERROR_ADDRESS_FAMILY_MISMATCH = (System.Int32) 0x00017806;
	public const System.Int32 SB_SOCKET_ERROR_INVALID_SOCKET_TYPE = (System.Int32) 0x00017807;
	public const System.Int32 SB_SOCKET_ERROR_SOCKS_NEGOTIATION_FAILED = (System.Int32) 0x00017808;
	public const System.Int32 SB_SOCKET_ERROR_SOCKS_AUTH_FAILED = (System.Int32) 0x00017809;
	public const System.Int32 SB_SOCKET_ERROR_SOCKS_FAILED_TO_RESOLVE_DESTINATION_ADDRESS = (System.Int32) 0x0001780A;
	public const System.Int32 SB_SOCKET_ERROR_DNS_SECURITY_FAILURE = (System.Int32) 0x0001780B;
	public const System.Int32 SB_SOCKET_ERROR_DNS_TIMEOUT = (System.Int32) 0x0001780C;
	public const System.Int32 SB_SOCKET_ERROR_WEBTUNNEL_NEGOTIATION_FAILED = (System.Int32) 0x0001780D;
	public const System.Int32 SB_SOCKET_ERROR_TIMEOUT = (System.Int32) 0x0001780E;
	public const System.Int32 SB_SOCKET_ERROR_NO_PROXY_HEADER = (System.Int32) 0x0001780F;
	public const System.Int32 SB_SOCKET_ERROR_WRONG_PROXY_HEADER = (System.Int32) 0x00017810;
	public const System.Int32 SB_SOCKET_ERROR_PRELIMINARY_DISCONNECTION = (System.Int32) 0x00017811;
	/// <summary>
	/// Address family and protocol values for the HAProxy header fields; PROT_TCP and PROT_STREAM
	/// share 1, and PROT_UDP and PROT_DGRAM share 2, so either name can be used.
	/// </summary>
	public const System.Int32 SB_HAPROXY_AF_UNSPEC = (System.Int32) 0x00000000;
	public const System.Int32 SB_HAPROXY_AF_INET = (System.Int32) 0x00000001;
	public const System.Int32 SB_HAPROXY_AF_INET6 = (System.Int32) 0x00000002;
	public const System.Int32 SB_HAPROXY_AF_UNIX = (System.Int32) 0x00000003;
	public const System.Int32 SB_HAPROXY_PROT_UNSPEC = (System.Int32) 0x00000000;
	public const System.Int32 SB_HAPROXY_PROT_TCP = (System.Int32) 0x00000001;
	public const System.Int32 SB_HAPROXY_PROT_STREAM = (System.Int32) 0x00000001;
	public const System.Int32 SB_HAPROXY_PROT_UDP = (System.Int32) 0x00000002;
	public const System.Int32 SB_HAPROXY_PROT_DGRAM = (System.Int32) 0x00000002;
	/// <summary>
	/// Command values: LOCAL is 0 and PROXY is 1.
	/// </summary>
	public const System.Int32 SB_HAPROXY_CMD_LOCAL = (System.Int32) 0x00000000;
	public const System.Int32 SB_HAPROXY_CMD_PROXY = (System.Int32) 0x00000001;
	public const System.Int32 SB_MAX_PROXY_HEADER_SIZE = (System.Int32) 536;
	/// <summary>
	/// Raw Winsock-style numbers kept as literals, alongside the codes below.
	/// </summary>
	public const System.Int32 SOCKET_ERROR = (System.Int32) (-1);
	public const System.Int32 WSAETIMEDOUT = (System.Int32) 10060;
	public const System.Int32 WSAEWOULDBLOCK = (System.Int32) 10035;
	public const System.Int32 WSAECONNRESET = (System.Int32) 10054;
	public const System.Int32 WSAEISCONN = (System.Int32) 10056;
	public const System.Int32 WSAEADDRINUSE = (System.Int32) 10048;
	public const System.Int32 WSAEINPROGRESS = (System.Int32) 10036;
	public const System.Int32 WSAESHUTDOWN = (System.Int32) 10058;
	/// <summary>
	/// These take their values from the .NET SocketError enum, so they compare directly with what
	/// GetSocketExceptionErrorCode returns for a SocketException.
	/// </summary>
	public const System.Int32 SB_SOCKET_ERROR_CODE_TIMEDOUT = (System.Int32) System.Net.Sockets.SocketError.TimedOut;
	public const System.Int32 SB_SOCKET_ERROR_CODE_WOULDBLOCK = (System.Int32) System.Net.Sockets.SocketError.WouldBlock;
	public const System.Int32 SB_SOCKET_ERROR_CODE_CONNRESET = (System.Int32) System.Net.Sockets.SocketError.ConnectionReset;
	public const System.Int32 SB_SOCKET_ERROR_CODE_ADDRINUSE = (System.Int32) System.Net.Sockets.SocketError.AddressAlreadyInUse;
	public const System.Int32 SB_SOCKET_ERROR_CODE_ISCONN = (System.Int32) System.Net.Sockets.SocketError.IsConnected;
	public const System.Int32 SB_SOCKET_ERROR_CODE_INPROGRESS = (System.Int32) System.Net.Sockets.SocketError.InProgress;
	public const System.Int32 SB_SOCKET_ERROR_CODE_SHUTDOWN = (System.Int32) System.Net.Sockets.SocketError.Shutdown;

	/// <summary>
	/// Byte constants built from string literals through TByteArrayConst's conversion: a V1 prefix,
	/// three protocol tokens and a separate V2 byte sequence.
	/// </summary>
	internal static readonly StkConstants.TByteArrayConst HAPROXY_HEADER_V1 = (StkConstants.TByteArrayConst)"PROXY ";
	internal static readonly StkConstants.TByteArrayConst HAPROXY_PROTOCOL_TCP4 = (StkConstants.TByteArrayConst)"TCP4";
	internal static readonly StkConstants.TByteArrayConst HAPROXY_PROTOCOL_TCP6 = (StkConstants.TByteArrayConst)"TCP6";
	internal static readonly StkConstants.TByteArrayConst HAPROXY_PROTOCOL_UNKNOWN = (StkConstants.TByteArrayConst)"UNKNOWN";
	internal static readonly StkConstants.TByteArrayConst HAPROXY_HEADER_V2 = (StkConstants.TByteArrayConst)"\r\n\r\n\0\r\nQUIT\n";

	internal const System.Int32 DEF_BUFFER_SIZE = 16384; // 16K
	internal const System.Int32 DEF_TIMEOUT = 60 * 1000; // 60 sec.
	/// <summary>
	/// Shutdown direction values: receive 0, send 1, both 2.
	/// </summary>
	internal const System.Int32 SD_RECEIVE = 0;
	internal const System.Int32 SD_SEND = 1;
	internal const System.Int32 SD_BOTH = 2;

	/// <summary>
	/// Multicast socket option numbers 9 to 13, in sequence.
	/// </summary>
	internal const System.Int32 IP_MULTICAST_IF = 9;
	internal const System.Int32 IP_MULTICAST_TTL = 10;
	internal const System.Int32 IP_MULTICAST_LOOP = 11;
	internal const System.Int32 IP_ADD_MEMBERSHIP = 12;
	internal const System.Int32 IP_DROP_MEMBERSHIP = 13;

	/// <summary>
	/// Holds a whole header line, field name included, not just the agent value.
	/// </summary>
	internal const System.String sDefaultUserAgent = "User-agent: SecureBlackbox";

	// messages
	internal const System.String sWinsockInitFailed = "Winsock initialization failed";
	internal const System.String sNotASocket = "Not a socket";
	internal const System.String sInvalidAddress = "Invalid address";
	internal const System.String sAcceptFailed = "Accept failed";
	internal const System.String sAddressFamilyMismatch = "Socket handle is IPv6 and could not be used with IPv4 address";
	/// <summary>
	/// Uses a C-style %d placeholder, unlike the indexed {0}/{1} placeholders of sWrongSocketState
	/// and sInvalidSocketType, so it must go through a formatter that understands that style.
	/// </summary>
	internal const System.String sSocksNegotiationFailed = "Socks negotiation failed with error %d";
	internal const System.String sSocketNotConnected = "Socket not connected";
	internal const System.String sTimeout = "Timeout";
	internal const System.String sOperationFailed = "Operation failed";
	internal const System.String sInternalError = "Internal error";
	internal const System.String sCantReceiveProxyHeader = "Could not receive expected proxy header";
	internal const System.String sInvalidProxyHeader = "Expected proxy header not valid";
	internal const System.String sNoDNSServers = "No DNS servers specified and no system servers obtained";
	internal const System.String sWrongSocketState = "Wrong socket state {0} in {1}";
	/// <summary>
	/// sInvalidSocketType's placeholders take the socket type first and the sending part second.
	/// </summary>
	internal const System.String sInvalidSocketType = "Invalid socket type {0} in {1}"; // parameters: 1) s type; 2) sending part

	/// <summary>
	/// SocketsIPv6Enabled determines whether IPv6 is supported by the system
	/// </summary>
	internal static System.Boolean SocketsIPv6Enabled = false;
	
	/// <summary>
	/// A null Socket reference serves as the invalid-socket marker, so comparing against this value
	/// is a null check.
	/// </summary>
	public static System.Net.Sockets.Socket INVALID_SOCKET()
	{
		return null;
	}
	
	/// <summary>
	/// Rounds x up to the next power of two by smearing the highest set bit of x-1 into every lower
	/// bit and adding one. Example: x = 5 gives 4, then 4|2 = 6, 6|1 = 7, so the result is 8; x = 8
	/// gives 7 and returns 8 unchanged. x = 0 makes x-1 all ones, so the result is 0.
	/// </summary>
	internal static System.Int32 Clp2(System.Int32 x)
	{
		x = x - 1;
		x |= (x >> 1);
		x |= (x >> 2);
		x |= (x >> 4);
		x |= (x >> 8);
		x |= (x >> 16);
		return x + 1;
	}

	internal const System.String cLocalHostName = "localhost";
	internal const System.String cLocalHostAddrV4 = "127.0.0.1";
	internal const System.String cLocalHostAddrV6 = "::1";

	/// <summary>
	/// Returns one address for HostName, or null when none of a usable family exists. An IPv4
	/// literal is returned at once whatever UseIPv6 is. An IPv6 literal is returned only when
	/// UseIPv6 is true; otherwise it falls through to the DNS lookup below.
	/// </summary>
	internal static System.Net.IPAddress ResolveHostName(System.String HostName, System.Boolean UseIPv6)
	{
		System.Net.IPAddress Result;

		if (System.Net.IPAddress.TryParse(HostName, out Result))
		{
			// An IPv6 literal with UseIPv6 false is discarded here instead of being returned.
			if ((Result.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) && (!UseIPv6))
			{
				Result = null;
			}
			else
			{
				return Result;
			}
		}

		Result = null;

		// Dns.GetHostEntry throws on lookup failure, and nothing here catches it, so callers see
		// the exception rather than a null result.
		System.Net.IPHostEntry Host = System.Net.Dns.GetHostEntry(HostName);

		// Attempt to get IPv6 address first, if enabled
		if ((System.Net.Sockets.Socket.OSSupportsIPv6) && (UseIPv6))
		{
			// The first IPv6 entry in list order wins, used only when both the OS and the caller
			// allow IPv6.
			for (System.Int32 i = 0,  stop = Host.AddressList.Length - 1; i <= stop; i++)
			{
				if (Host.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
				{
					Result = Host.AddressList[i];
					return Result;
				}
			}
		}

		// Otherwise, return first IPv4 address found
		for (System.Int32 i = 0,  stop = Host.AddressList.Length - 1; i <= stop; i++)
		{
			if (Host.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
			{
				Result = Host.AddressList[i];
				return Result;
			}
		}

		return Result;
	}

	/// <summary>
	/// Converts the SocketError enum to int, matching the SB_SOCKET_ERROR_CODE_* constants.
	/// </summary>
	internal static System.Int32 GetSocketExceptionErrorCode(System.Net.Sockets.SocketException E)
	{
		return (System.Int32)E.SocketErrorCode;
	}

	/// <summary>
	/// Returns true only when LookupResult is 0. Any other result returns false unless one of the
	/// throws below fires first.
	/// </summary>
	internal static System.Boolean CheckLookupResult(System.Boolean UseSecurity, System.Byte AllowedStatuses, System.Int32 LookupResult, System.Byte SecurityStatus)
	{
		// This result value raises the DNSSEC timeout error whether or not security checking is
		// on.
		if (LookupResult == 42755)
		{
			throw new StkDNSSECUtils.EElDNSSECTimeoutError();
		}

		// With UseSecurity set and any result except 42754, AllowedStatuses acts as a bit mask
		// that must share at least one bit with SecurityStatus. Example: allowed 0x03 and status
		// 0x04 give 0, so the security failure is thrown with the status attached.
		if (UseSecurity && LookupResult != 42754)
		{
			if ((AllowedStatuses & SecurityStatus) == 0)
			{
				throw new StkDNSSECUtils.EElDNSSECSecurityFailureError(SecurityStatus);
			}
		}

		return LookupResult == 0;
	}

	}

} // namespace SBSocket
