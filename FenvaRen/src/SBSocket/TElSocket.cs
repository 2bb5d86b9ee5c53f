/*
 * Wraps a System.Net.Sockets.Socket in a component that tracks its own connection state in FState
 * and can reach a remote host directly, through a SOCKS server or through an HTTP CONNECT tunnel.
 * Connect picks the route. SocksConnect and HTTPConnect first open a plain connection to the proxy
 * through AsyncConnect, with FRemoteAddress and FRemotePort swapped for the proxy's for that call.
 * They then run their handshake over SocksSendReceive and push any bytes received past the
 * handshake into FBuffer with ReturnData. Receive drains FBuffer before touching the socket, so
 * those bytes reach the caller first. Send and Receive share per-second bandwidth windows and
 * optional buffer resizing driven by measured throughput, while listening, accepting, datagram
 * SendTo and ReceiveFrom, DNS through an owned TElDNSSettings and graceful close build on the same
 * state field.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;

using SBConstants;
using SBDNSSECTypes;
using SBEncoding;
using SBHTTPAuth;
using SBPunycode;
using SBRandom;
using SBASN1Tree;
using SBStringList;
using SBStrUtils;
using SBTypes;
using SBUtils;

namespace SBSocket
{
	/// <summary>
	/// Socket component whose methods mostly check and advance FState; most operations return a
	/// numeric error code and store it in LastNetError instead of throwing, while a call in the
	/// wrong state throws EElSocketError.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[ToolboxItemAttribute(true)]
	[ComVisibleAttribute(true)]
	public class TElSocket : SBUtils.TSBControlBase
	{
		/// <summary>
		/// The live handle; null before Init and after Close, and replaced by the accepted handle
		/// in Accept(int).
		/// </summary>
		protected internal System.Net.Sockets.Socket FSocket;

		
		/// <summary>
		/// Error code handed from the connect callback thread to AsyncConnect; cleared to 0 before
		/// each BeginConnect there.
		/// </summary>
		protected internal int FLastAsyncError;
		protected internal bool FUseIPv6;
		protected internal bool FUsingIPv6;
		protected internal bool FUseNagle;
		/// <summary>
		/// FAutoAdjustBuffersSize through FBuffersAdjustStep control throughput-based resizing,
		/// where sizes move between the minimum and maximum in steps derived from
		/// FBuffersAdjustStep times the current size.
		/// </summary>
		protected internal bool FAutoAdjustBuffersSize;
		protected internal int FMinBufferSize;
		protected internal int FMaxBufferSize;
		protected internal double FBuffersAdjustStep;
		/// <summary>
		/// Milliseconds and bytes accumulated between successful calls while automatic resizing is
		/// on; once the time passes 1000 ms their ratio is the speed that drives resizing, and a
		/// resize clears both.
		/// </summary>
		protected internal int FTotalSentTime;
		protected internal int FTotalRecvTime;
		protected internal int FLastRecvTime;
		protected internal int FLastSentTime;
		protected internal int FTotalSentSize;
		protected internal int FTotalRecvSize;
		/// <summary>
		/// Speed from the previous evaluation, in bytes per millisecond, compared with the new one
		/// to choose between shrinking and growing.
		/// </summary>
		protected internal int FLastSendSpeed;
		protected internal int FLastRecvSpeed;
		/// <summary>
		/// Last size handed to the socket by SetSocketRecvBufferSize or SetSocketSendBufferSize,
		/// used as the base for the next step.
		/// </summary>
		protected internal int FAutoRecvBufferSize;
		protected internal int FAutoSendBufferSize;
		/// <summary>
		/// Explicit sizes; when positive they take precedence over the automatic maximum in Init
		/// and in the accepting Accept overload.
		/// </summary>
		protected internal int FRecvBufferSize;
		protected internal int FSendBufferSize;
		/// <summary>
		/// 0 makes Init create a stream socket and 1 a datagram socket; it can change only while
		/// FState is 0.
		/// </summary>
		protected internal int FSktType;
		/// <summary>
		/// State as set in this class: 0 no socket, 1 while Init creates one or StartAsyncConnect
		/// issues BeginConnect, 2 created but not bound or connected, 3 bound, 4 connected, 5
		/// listening, 6 asynchronous connect pending.
		/// </summary>
		protected internal int FState;
		protected internal TElDNSSettings FDNS;
		protected internal TSBDNSKeyNeededEvent FOnDNSKeyNeeded;
		protected internal TSBDNSKeyValidateEvent FOnDNSKeyValidate;
		protected internal TSBDNSResolveEvent FOnDNSResolve;
		protected internal string FRemoteAddress;
		protected internal int FRemotePort;
		protected internal string FBoundAddress;
		protected internal int FBoundPort;
		/// <summary>
		/// Bytes allowed per one-second window in each direction; 0 or less disables throttling.
		/// </summary>
		protected internal int FIncomingSpeedLimit;
		protected internal int FOutgoingSpeedLimit;
		/// <summary>
		/// Only value 1 enables window throttling in Send and Receive; the constructor sets 1, and
		/// any other value passes full lengths even with a limit set.
		/// </summary>
		protected internal int FBandwidthPolicy;
		/// <summary>
		/// Start tick and byte count of the current one-second bandwidth window, read by Send,
		/// Receive, CanSend and CanReceive; DoAfterConnect restarts both windows.
		/// </summary>
		protected internal uint FblLastSentTime;
		protected internal uint FblLastRecvTime;
		protected internal int FblLastSentSize;
		protected internal int FblLastRecvSize;
		/// <summary>
		/// Signalled by OnSocketConnectCallback when BeginConnect completes; AsyncConnect waits on
		/// it and resets it. Only the stream branch of Init creates it.
		/// </summary>
		protected internal ManualResetEvent FOpDoneFlag;
		protected internal TElClientSocketBinding FLocalBinding;
		protected internal TElClientSocketBinding FListenBinding;
		/// <summary>
		/// Read-ahead buffer consumed by Receive; bytes from FBufStart up to FBufLen are unread and
		/// are handed out before any new socket read.
		/// </summary>
		protected internal byte[] FBuffer;
		/// <summary>
		/// Both indices return to 0 once every buffered byte has been delivered, and on Init and
		/// Close.
		/// </summary>
		protected internal int FBufStart;
		protected internal int FBufLen;
		/// <summary>
		/// Set by Close when it is called in state 1 while no handle exists yet.
		/// </summary>
		protected internal bool CloseRequest;
		protected internal TElCustomProxyHeaderInfo FProxyHeaderInfo;
		protected internal bool FExpectHAProxyHeader;
		protected internal int FSocksAuthentication;
		protected internal string FSocksPassword;
		protected internal int FSocksPort;
		protected internal bool FSocksResolveAddress;
		protected internal string FSocksServer;
		protected internal string FSocksUserCode;
		/// <summary>
		/// 1 selects the handshake that writes version byte 5 in SocksConnect; any other value runs
		/// the version-4 exchange. The constructor sets 1.
		/// </summary>
		protected internal int FSocksVersion;
		protected internal bool FUseSocks;
		protected internal bool FSocksUseIPv6;
		protected internal bool FUseWebTunneling;
		protected internal string FWebTunnelAddress;
		protected internal int FWebTunnelAuthentication;
		protected internal string FWebTunnelPassword;
		protected internal int FWebTunnelPort;
		protected internal string FWebTunnelUserId;
		protected internal TElStringList FWebTunnelRequestHeaders;
		protected internal TElStringList FWebTunnelResponseHeaders;
		protected internal string FWebTunnelResponseBody;
		protected internal int FWebTunnelResponseBodyLen;
		/// <summary>
		/// HTTP status code of the last proxy reply in HTTPConnect; Connect and AsyncConnect reset
		/// it to 0.
		/// </summary>
		protected internal int FProxyResult;
		/// <summary>
		/// Keeps ShutdownSocket from running twice; Close clears it after a non-forced close.
		/// </summary>
		protected internal bool FShuttingDown;

		/// <summary>
		/// Most recent socket error code, or -1 for a non-socket exception that
		/// DefaultExceptionHandler chose not to rethrow; several methods and Close reset it to 0.
		/// </summary>
		public int LastNetError;

		/// <summary>
		/// Applies the send buffer size and records it as the base for automatic resizing; if
		/// DefaultExceptionHandler returns false the exception is swallowed and the value is still
		/// recorded.
		/// </summary>
		protected internal void SetSocketSendBufferSize(int Value)
		{
			try
			{
				FSocket.SendBufferSize = Value;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
			}
			
			// this way the real buffer size will be used
			FAutoSendBufferSize = Value;
		}

        /// <summary>
        /// Receive-side twin of SetSocketSendBufferSize with the same swallow-and-record behaviour.
        /// </summary>
        protected internal void SetSocketRecvBufferSize(int Value)
		{
			try
			{
				FSocket.ReceiveBufferSize = Value;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
			}

			// this way the real buffer size will be used
			FAutoRecvBufferSize = Value;
		}

        /// <summary>
        /// Joins the tunnel request headers, each followed by CRLF, for insertion into a CONNECT
        /// request; an empty list yields an empty string, and the entries A: 1 and B: 2 yield A: 1,
        /// CRLF, B: 2, CRLF.
        /// </summary>
        protected internal string GetRequestHeaders()
		{
			string Result = "";
			int tmp1 = FWebTunnelRequestHeaders.Count - 1;
			int i = 0;
			if (i <= tmp1)
			{
                tmp1++;
				do
				{
					Result = Result + FWebTunnelRequestHeaders[i] + "\r\n";
					i++;
				} while (i != tmp1);
			}
			return Result;
		}

        /// <summary>
        /// Completes a connect that was found already finished: sets state 4, clears the error and
        /// records the local endpoint before DoAfterConnect.
        /// </summary>
        protected internal void FinishAsyncConnect()
		{
			FState = 4;
			LastNetError = 0;
			FBoundAddress = (FSocket.LocalEndPoint as System.Net.IPEndPoint).Address.ToString();
			FBoundPort = (FSocket.LocalEndPoint as IPEndPoint).Port;
			DoAfterConnect();
		}

        /// <summary>
        /// Runs after every successful connect path and restarts both bandwidth windows from the
        /// connection time; an override that skips it keeps the windows of an earlier connection.
        /// </summary>
        protected internal virtual void DoAfterConnect()
        {
            FblLastSentTime = SBUtils.__Global.GetTickCount();
            FblLastRecvTime = FblLastSentTime;
            FblLastSentSize = 0;
            FblLastRecvSize = 0;
        }

        /// <summary>
        /// Opens an HTTP CONNECT tunnel to the stored target through the web tunnel proxy and
        /// returns 0 or an error code. It connects to the proxy and then loops, sending CONNECT and
        /// reading the reply; the loop repeats only while OK stays true, which happens across
        /// Digest or NTLM challenge rounds. On a 2xx reply the bytes after the header block go into
        /// FBuffer, and NextHeader carries a Digest header out to Connect for a second attempt.
        /// </summary>
        protected internal int HTTPConnect(int Timeout, ref string NextHeader)
		{
			TElSocket self = this;
			byte[] Buffer, Tmp, Tmp2;
			Buffer = null;
			Tmp = null;
			Tmp2 = null;
			string ExchangeBuffer = null;
			string tmpHdr = null;
			AUTH_SEQ ASeq = default(AUTH_SEQ);
			string Reply = null;
			int Res, Temp = 0;
			bool OK = false;

			FWebTunnelResponseHeaders.Clear();
			FWebTunnelResponseBody = "";

			// The proxy address replaces the target while AsyncConnect runs; OldAddr and OldPort
			// keep the target for the CONNECT line and are put back in the finally even when
			// connecting throws.
			string OldAddr = FRemoteAddress;
            ushort OldPort = (ushort)FRemotePort;
			FRemoteAddress = FWebTunnelAddress;
			FRemotePort = FWebTunnelPort;
			// Every mode except Basic (1) prepares an authentication sequence and starts with OK
			// true; AuthTerm in the finally releases it under the same condition.
			if (FWebTunnelAuthentication != 1)
			{
				SBHTTPAuth.__Global.AuthInit(ref ASeq);
				ASeq.RequestURI = string.Format("{0}:{1}", OldAddr, OldPort);
				ASeq.RequestMethod = 8;
				Reply = "";
				OK = true;
			}

			try
			{
				Temp = 2048;
				Res = self.AsyncConnect(Timeout);
			}
			finally
			{
				FRemoteAddress = OldAddr;
				FRemotePort = OldPort;
			}
			// Temp was set to 2048 before connecting, so Buffer holds 2048 bytes and serves as
			// both request and reply buffer.
			SBUtils.__Global.SetLength(ref Buffer, Temp);
			bool AuthSucceeded = true;
			try
			{
				// Only a successful connection to the proxy enters the exchange; otherwise the Res
				// from AsyncConnect is returned unchanged.
				if (FState == 4)
				{
					do
					{
						// Credentials are sent only when a mode is set and both user id and
						// password are non-empty; otherwise the bare CONNECT branch further down
						// is used.
						if ((FWebTunnelAuthentication != 0) && (!SBStrUtils.__Global.StringIsEmpty(FWebTunnelUserId)) && (!SBStrUtils.__Global.StringIsEmpty(FWebTunnelPassword)))
						{
							if (FWebTunnelAuthentication == 1)
							{
								// Basic 
								string UserPass = string.Format("{0}:{1}", FWebTunnelUserId, FWebTunnelPassword);
								// Base64Encode is called with Temp at 0, Tmp is cut to Temp, and
								// when Temp is positive the call is repeated to fill Tmp; the
								// ASCII text of Tmp becomes the Basic credential.
								Temp = 0;
								SBEncoding.__Global.Base64Encode(System.Text.Encoding.ASCII.GetBytes(UserPass), ref Tmp, ref Temp, false);
								SBUtils.__Global.SetLength(ref Tmp, Temp);
								if (Temp > 0)
								{
									SBEncoding.__Global.Base64Encode(System.Text.Encoding.ASCII.GetBytes(UserPass), ref Tmp, ref Temp, false);
									SBUtils.__Global.SetLength(ref Tmp, Temp);
								}
								var tmpRemoteAddr = default(System.Net.IPAddress);
								// An IPv6 literal target is bracketed in both the request line and
								// the Host header, as in CONNECT [::1]:443.
								var remoteAddrIsIPV6 = IPAddress.TryParse(OldAddr, out tmpRemoteAddr) && tmpRemoteAddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
								if (remoteAddrIsIPV6)
								{
									ExchangeBuffer = string.Format
									(
										"CONNECT [{0}]:{1} HTTP/1.1\r\nHost: [{0}]:{1}\r\n" + self.GetRequestHeaders() + "Proxy-Authorization: Basic {2}\r\n\r\n",
										OldAddr,
										OldPort.ToString(),
										System.Text.Encoding.ASCII.GetString(Tmp)
									);
								}
								else
								{
									ExchangeBuffer = string.Format
									(
										"CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n" + self.GetRequestHeaders() + "Proxy-Authorization: Basic {2}\r\n\r\n", 
										OldAddr, 
										OldPort.ToString(), 
										System.Text.Encoding.ASCII.GetString(Tmp, 0, Tmp.Length)
									);
								}
							}
							else
							{
								if (FWebTunnelAuthentication == 2)
								{
									// Digest 
									if ((Reply != null ? Reply.Length : 0) > 0)
									{
										// With a challenge from the previous reply a Digest header
										// is built and saved in NextHeader; on the first round
										// Reply is empty and a header passed in through NextHeader
										// is reused, which is how the second Connect attempt
										// answers the challenge.
										AuthSucceeded = SBHTTPAuth.__Global.AddAuthorizationHeader(ref tmpHdr, "Digest", Reply, FWebTunnelUserId, FWebTunnelPassword, ref OK, true, ref ASeq);
										NextHeader = tmpHdr;
									}
									else
										tmpHdr = NextHeader;
								}
								// NTLM 
								else if (FWebTunnelAuthentication == 3)
									AuthSucceeded = SBHTTPAuth.__Global.AddAuthorizationHeader(ref tmpHdr, "NTLM", Reply, FWebTunnelUserId, FWebTunnelPassword, ref OK, true, ref ASeq);

								// A header that cannot be built ends the exchange with the tunnel
								// error code and discards buffered data.
								if (!AuthSucceeded)
								{
									Res = 96269;
									FBufLen = 0;
									FBufStart = 0;
									break;
								}

								var tmpRemoteAddr = default(System.Net.IPAddress);
								var remoteAddrIsIPV6 = IPAddress.TryParse(OldAddr, out tmpRemoteAddr) && tmpRemoteAddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
								if (remoteAddrIsIPV6)
								{
									ExchangeBuffer = string.Format
									(
										"CONNECT [{0}]:{1} HTTP/1.1\r\nHost: [{0}]:{1}\r\nProxy-Connection: keep-alive\r\n" + self.GetRequestHeaders() + "{2}\r\n\r\n", 
										OldAddr, 
										OldPort.ToString(), 
										tmpHdr
									);
								}
								else
								{
									ExchangeBuffer = string.Format
									(
										"CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\nProxy-Connection: keep-alive\r\n" + self.GetRequestHeaders() + "{2}\r\n\r\n", 
										OldAddr, 
										OldPort.ToString(), 
										tmpHdr
									);
								}
							}
						}
						else
						{
							// Without credentials a bare CONNECT is sent; only the IPv6 form
							// carries the Proxy-Connection header.
							var tmpRemoteAddr = default(System.Net.IPAddress);
							var remoteAddrIsIPV6 = IPAddress.TryParse(OldAddr, out tmpRemoteAddr) && tmpRemoteAddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
							if (remoteAddrIsIPV6)
							{
								ExchangeBuffer = string.Format
								(
									"CONNECT [{0}]:{1} HTTP/1.1\r\nHost: [{0}]:{1}\r\nProxy-Connection: keep-alive\r\n" + self.GetRequestHeaders() + "\r\n", 
									OldAddr, 
									OldPort.ToString()
								);
							}
							else
							{
								ExchangeBuffer = string.Format
								(
									"CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n" + self.GetRequestHeaders() + "\r\n", 
									OldAddr, 
									OldPort.ToString()
								);
							}
						}
						// R is the ASCII request length in bytes, 0 when encoding yields null.
						byte[] tmp1 = System.Text.Encoding.ASCII.GetBytes(ExchangeBuffer);
						byte[] tmp2 = tmp1;
						int tmp3;
						if (tmp1 != null)
						{
							tmp3 = tmp2.Length;
						}
						else
						{
							tmp3 = 0;
						}
						int R = tmp3;
						SBUtils.__Global.SBMove(tmp1, 0, Buffer, 0, R);
						int WasSent = 0, WasRead = 0;
						// Sends the request and reads until a blank line ends the headers, the
						// reply overwriting Buffer; a failed exchange sets the tunnel error code
						// and leaves the loop.
						if (!self.SocksSendReceive(Timeout, ref Buffer, R, out WasSent, ref Buffer, 2048, out WasRead, true))
						{
							Res = 96269;
						}
						if (WasSent < 12)
						{
							Res = 96269;
						}
						if (Res == 96269)
						{
							break;
						}
						int P1 = 0, P2 = 0, ResultCode = 0;
						try
						{
							// Reads the status line by fixed offsets: for HTTP/1.1 407 offset 5
							// gives 1, offset 7 gives 1 and offsets 9 to 11 give 407. A parse
							// failure not rethrown by DefaultExceptionHandler leaves the zeros set
							// above.
							P1 = int.Parse(System.Text.Encoding.ASCII.GetString(Buffer, 5, 1));
							P2 = int.Parse(System.Text.Encoding.ASCII.GetString(Buffer, 7, 1));
							ResultCode = int.Parse(System.Text.Encoding.ASCII.GetString(Buffer, 9, 3));
						}
						catch (System.Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
							{
								throw;
							}
						}
						// Only HTTP/1.0 and HTTP/1.1 replies count as valid; the status code is
						// judged separately.
						if ((P1 == 1) && ((P2 == 0) || (P2 == 1)))
						{
							Res = 0;
						}
						else
						{
							Res = 96269;
						}
						// A 2xx status ends the authentication loop after this round.
						if (ResultCode / 100 == 2)
						{
							OK = false;
						}

						// we need this before receiving headers and body 
						int CL = self.GetContentLength(Buffer);

						// after the line with CRLFCRLF is a data stream waiting for us 
						byte[] XX = SBUtils.__Global.EmptyArray();
						// With a Content-Length the headers are parsed first so that
						// FWebTunnelResponseBodyLen tells how much body already arrived and only
						// the rest is read; a chunked body (-2) is read until its terminating zero
						// chunk.
						if (CL > 0)
						{
							self.ParseTunnelResponse(Buffer, WasRead);
							XX = self.ReceiveTunnelBody(Timeout, CL - FWebTunnelResponseBodyLen);
						}
						else if (CL == -2)
						{
							// chunked
							XX = self.ReceiveTunnelBody(Timeout, -1);
						}

						byte[] tmp4 = XX;
						int tmp5;
						if (XX != null)
						{
							tmp5 = tmp4.Length;
						}
						else
						{
							tmp5 = 0;
						}
						// Extra body bytes are appended after the WasRead bytes already held, and
						// WasRead grows to cover them so ParseTunnelResponse sees the whole reply.
						if (tmp5 > 0)
						{
							SBUtils.__Global.SetLength(ref Buffer, WasRead);
							Buffer = SBUtils.__Global.SBConcatArrays(Buffer, XX);
							int tmp6 = WasRead;
							byte[] tmp7 = XX;
							int tmp8;
							if (XX != null)
							{
								tmp8 = tmp7.Length;
							}
							else
							{
								tmp8 = 0;
							}
							WasRead = tmp6 + tmp8;
						}
						// Exposed through ProxyResult whether or not the tunnel succeeds.
						FProxyResult = ResultCode;

						self.ParseTunnelResponse(Buffer, WasRead);
						// A non-2xx status fails unless an authentication round is still pending;
						// in mode 0 any non-2xx status fails at once.
						if ((ResultCode / 100 != 2) && ((!OK) || (FWebTunnelAuthentication == 0)))
						{
							Res = 96269;
							FBufLen = 0;
							FBufStart = 0;
							OK = false;
						}

						if (Res == 0)
						{
							// The Proxy-Authenticate value becomes the challenge for the next
							// Digest or NTLM round.
							Reply = self.GetProxyAuthenticateValue(Buffer);
							if (ResultCode / 100 == 2)
							{
								SBUtils.__Global.SetLength(ref Tmp2, WasRead);
								SBUtils.__Global.SBMove(Buffer, 0, Tmp2, 0, WasRead);

								// Bytes after the first CRLFCRLF, or failing that LFLF, belong to
								// the tunnelled stream and go to the front of FBuffer; with
								// WasRead 50 and CRLFCRLF at 40, bytes 44 to 49 are returned.
								WasSent = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, Tmp2, 0);
								if (WasSent >= 0 && WasSent < (WasRead - 4 - 1))
									self.ReturnData(Buffer, WasSent + 4, WasRead - (WasSent + 4));
								else
								{
									WasSent = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFLFByteArray, Tmp2, 0);
									if (WasSent >= 0 && WasSent < (WasRead - 2 - 1))
										self.ReturnData(Buffer, WasSent + 2, WasRead - (WasSent + 2));
								}
							}
						}
					} while (OK);
				}
			}
			finally
			{
                // Cleanup runs whether the loop ended normally, by break or by exception.
                if (FWebTunnelAuthentication != 1)
                {
                    SBHTTPAuth.__Global.AuthTerm(ref ASeq);
                }

                // A tunnel that failed after the proxy connection was made is closed forcibly so
                // the socket does not stay connected to the proxy.
                if ((FState == 4) && (Res != 0))
                {
					self.Close(true);
				}
			}

			return Res;
		}


        /// <summary>
        /// Applies the choice only to a stream socket that exists (state 2 or later); NoDelay is
        /// the inverse of Value.
        /// </summary>
        protected internal void DoSetUseNagle(bool Value)
        {
            try
            {
                if ((FSktType == 0) && (FState >= 2))
                {
                    FSocket.NoDelay = !Value;
                }
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// PollRemainingDataForShutdown relies on this so its reads return instead of blocking.
        /// </summary>
        protected internal void SetNonBlocking()
        {
            FSocket.Blocking = false;
        }

        /// <summary>
        /// Puts Data in front of the unread buffered bytes and leaves FBuffer holding exactly the
        /// unread data: FBuffer ABCD with FBufStart 2 and FBufLen 4, returning XY, gives XYCD with
        /// FBufStart 0 and FBufLen 4.
        /// </summary>
        protected internal void ReturnData(byte[] Data, int Start, int DataLen)
        {
            SBUtils.__Global.SetLength(ref FBuffer, DataLen + (FBufLen - FBufStart));
            SBUtils.__Global.SBMove(FBuffer, FBufStart, FBuffer, DataLen, FBufLen - FBufStart);
            SBUtils.__Global.SBMove(Data, Start, FBuffer, 0, DataLen);
            FBufStart = 0;
            TElSocket tmp1 = this;
            byte[] tmp2 = FBuffer;
            int tmp3;
            if (tmp2 != null)
            {
                tmp3 = tmp2.Length;
            }
            else
            {
                tmp3 = 0;
            }
            tmp1.FBufLen = tmp3;
        }

        /// <summary>
        /// Like ReturnData but places Data after the unread bytes: the same ABCD with FBufStart 2,
        /// appending XY, gives CDXY.
        /// </summary>
        protected internal void AppendData(byte[] Data, int Start, int DataLen)
        {
            SBUtils.__Global.SetLength(ref FBuffer, DataLen + (FBufLen - FBufStart));
            SBUtils.__Global.SBMove(FBuffer, FBufStart, FBuffer, 0, FBufLen - FBufStart);
            SBUtils.__Global.SBMove(Data, Start, FBuffer, FBufLen - FBufStart, DataLen);
            FBufStart = 0;
            TElSocket tmp1 = this;
            byte[] tmp2 = FBuffer;
            int tmp3;
            if (tmp2 != null)
            {
                tmp3 = tmp2.Length;
            }
            else
            {
                tmp3 = 0;
            }
            tmp1.FBufLen = tmp3;
        }

        /// <summary>
        /// Connects to the SOCKS server with FRemoteAddress and FRemotePort swapped for the
        /// server's, then asks it to connect to the real target. Returns 0 on success, otherwise
        /// the proxy's reply code or an internal failure code, and closes the socket when a
        /// connected handshake fails. Bytes received beyond the proxy reply are pushed into
        /// FBuffer.
        /// </summary>
        protected internal int SocksConnect(int Timeout)
		{
			TElSocket self = this;
			byte[] Buffer = null;
			byte[] ResolvedBytes = null;

			byte[] EncodedHost;
			string IPAsString;
			ushort IPAsNumber;
			int Result;

			try
            {
                // The target host is kept both as a string and as ASCII bytes; the bytes feed the
                // name-based request forms.
                EncodedHost = System.Text.Encoding.ASCII.GetBytes(FRemoteAddress);
                IPAsString = FRemoteAddress;
				IPAsNumber = (ushort) FRemotePort;

				FRemoteAddress = FSocksServer;
				FRemotePort = FSocksPort;

				try
				{
					Result = self.AsyncConnect(Timeout);
				}
				finally
				{
					// Puts the target back from the saved ASCII bytes even when AsyncConnect
					// throws.
					FRemoteAddress = SBUtils.__Global.StringOfBytes(EncodedHost);
					FRemotePort = IPAsNumber;
				}

				IPAddress addr = null;

				if (self.State == 4)
				{
					// Default failure code; every early return below reports it unless a proxy
					// reply has replaced it.
					Result = 96264;
					const int BUF_SIZE = 1024;
					SBUtils.__Global.SetLength(ref Buffer, BUF_SIZE);

					try
					{
						int count, temp;
						if (FSocksVersion == 1)
						{
							count = 4;
							// The greeting written by PlaceIntToByteArray is sent as 4 bytes when
							// authentication is 1 and as 3 bytes when it is 0.
							if (FSocksAuthentication == 1)
							{
								SBUtils.__Global.PlaceIntToByteArray(ref Buffer, 0, 33554949u);
							}
							else if (FSocksAuthentication == 0)
							{
								SBUtils.__Global.PlaceIntToByteArray(ref Buffer, 0, 261u);
								count = 3;
							}

							if (!self.SocksSendReceive(Timeout, ref Buffer, count, out temp, ref Buffer, BUF_SIZE, out temp, false))
								return Result;

							// Method byte 255 in a version-5 reply means none of the offered
							// methods was accepted.
							if ((Buffer[0] == 5) && (Buffer[1] == ((byte)(255))))
								return Result;

							// Method 2 starts user name and password subnegotiation.
							if ((Buffer[0] == 5) && (Buffer[1] == ((byte)(2))))  // password or user name is expected
							{
								// username request
								// send credentials and receive result
								
								// unifying password and user name handling
								string ss = FSocksUserCode;
								int tmp1;
								if (ss != null)
								{
									tmp1 = ss.Length;
								}
								else
								{
									tmp1 = 0;
								}
								temp = tmp1;
								// Layout is 1, user length, user, password length, password: user
								// bob and password pw give 1,3,b,o,b,2,p,w, and count becomes 2 +
								// 3 + 3 = 8.
								Buffer[0] = 1;
								Buffer[1] = (byte)temp;
								if (temp > 0)
									SBUtils.__Global.SBMove(System.Text.Encoding.ASCII.GetBytes(FSocksUserCode), 0, Buffer, 2, temp);
								ss = FSocksPassword;
								int tmp2;
								if (ss != null)
								{
									tmp2 = ss.Length;
								}
								else
								{
									tmp2 = 0;
								}
								count = tmp2;
								Buffer[0 + temp + 2] = (byte)count;
								if (count > 0)
									SBUtils.__Global.SBMove(System.Text.Encoding.ASCII.GetBytes(FSocksPassword), 0, Buffer, 0 + temp + 3, count);
								count = count + temp + 3;
								if (!self.SocksSendReceive(Timeout, ref Buffer, count, out temp, ref Buffer, BUF_SIZE, out temp, false))
									return Result;

								// A non-zero status byte in the subnegotiation reply rejects the
								// credentials.
								if (Buffer[1] != 0)
									return Result;
							}

							// The request header is 4 bytes (5, 1, 0, address type) followed by
							// the address, so count starts at 8 for a 4-byte IPv4 address and
							// becomes 20 for a 16-byte IPv6 one; the port goes at offset count.
							count = 8;

							IPAddress _tmp;

							// trying to parse the host as an IP address
							addr = null;
							IPAddress.TryParse(IPAsString, out _tmp);
							if (null == (addr = _tmp))
							{
								// When the proxy resolves names, type 3 is used with a length byte
								// at offset 4 and the name from offset 5, so a 9-byte name gives
								// count 14 and a 16-byte request with the port.
								if (FSocksResolveAddress)
								{
									byte[] tmp3 = EncodedHost;
									int tmp4;
									if (EncodedHost != null)
									{
										tmp4 = tmp3.Length;
									}
									else
									{
										tmp4 = 0;
									}
									count = tmp4;
									SBUtils.__Global.SBMove(EncodedHost, 0, Buffer, 5, count);
									Buffer[4] = (byte) count;
									Buffer[2] = 0;
									Buffer[3] = 3;
									count = 5 + count;
								}
								else
								{
									try
									{
										// Otherwise the name is resolved locally with the connect
										// timeout, preferring IPv6 when SocksUseIPv6 is set; a
										// resolution failure not rethrown by
										// DefaultExceptionHandler returns the failure code.
										FDNS.SocketTimeout = Timeout;
										addr = FDNS.ResolveHostName(IPAsString, FSocksUseIPv6);
										addr.GetAddressBytes().CopyTo(Buffer, 4);
										if (addr.AddressFamily == AddressFamily.InterNetworkV6)
											count += 12;
									}
									catch (System.Exception E)
									{
										if (SBUtils.__Global.DefaultExceptionHandler(E))
										{
											throw;
										}
										return Result;
									}
									Buffer[2] = 0;
									if (addr.AddressFamily == AddressFamily.InterNetworkV6)
										Buffer[3] = 4;
									else
										Buffer[3] = 1;
								}
							}
							else // if tryparse succeeded
							{
								// An IP literal is sent as type 1 or 4 without any DNS lookup.
								addr.GetAddressBytes().CopyTo(Buffer, 4);

								if (addr.AddressFamily == AddressFamily.InterNetworkV6)
									count += 12;

								Buffer[2] = 0;
								
								if (addr.AddressFamily == AddressFamily.InterNetworkV6)
									Buffer[3] = 4;
								else
									Buffer[3] = 1;
							}

							Buffer[0] = 5;
							Buffer[1] = 1;

							// setting port
							Buffer[0 + count] = (byte)((uint)IPAsNumber >> 8 & 255u);
							// The port follows the address high byte first, so 443 is written as 1
							// then 187.
							Buffer[0 + count + 1] = (byte)(IPAsNumber & 255);
							count = count + 2;
							
							// sending request and receiving reply
							if (!self.SocksSendReceive(Timeout, ref Buffer, count, out temp, ref Buffer, BUF_SIZE, out temp, false))
								return Result;

							// The reply code byte becomes the result, so 0 means the proxy
							// connected.
							Result = Buffer[1];

							int sizeToSkip;
							// Reply length depends on its address type: 4 header bytes plus 4
							// address and 2 port bytes give 10 for IPv4, 4 + 16 + 2 give 22 for
							// IPv6, and a name of length n gives 4 + 1 + n + 2; an unknown type
							// returns without pushing data back.
							switch (Buffer[3] /*AddrType*/)
							{
								case 1: 
								{
									sizeToSkip = 10;
									break;
								}
								case 3: 
								{
									sizeToSkip = 4 + (1 + Buffer[4]) + 2;
									break;
								}
								case 4: 
								{
									sizeToSkip = 22;
									break;
								}
								default: 
								{
									sizeToSkip = -1;
									break;
								}
							}

							if (sizeToSkip == -1)
							{
								return Result;
							}

							// temp holds the number of reply bytes read; anything beyond the reply
							// is the start of the tunnelled stream.
							if (sizeToSkip < temp)
								self.ReturnData(Buffer, sizeToSkip, temp - sizeToSkip);
						}
						else
						{
							// Socks4/Socks4a connection process
							Buffer[0] = 4;
							// Version-4 request: 4, 1, port high, port low, a 4-byte address at
							// offset 4, then the user id from offset 8 and a terminating zero, so
							// a 1-byte user id gives count 10.
							Buffer[1] = 1;
							Buffer[2] = (byte)((uint)IPAsNumber >> 8 & 255u);
							Buffer[3] = (byte)(IPAsNumber & 255);

							// unifying user code handling
							string ss = FSocksUserCode;
							int tmp1;
							if (ss != null)
							{
								tmp1 = ss.Length;
							}
							else
							{
								tmp1 = 0;
							}
							temp = tmp1;
							if (temp > 0)
								SBUtils.__Global.SBMove(System.Text.Encoding.ASCII.GetBytes(FSocksUserCode), 0, Buffer, 8, temp);
							
							// store zero bytes on proper places
							count = temp + 8 + 1;
							Buffer[0 + count - 1] = 0;

							addr = null;
							try
							{
								// The version-4 request has room only for IPv4, so a parsed IPv6
								// literal is treated like a host name.
								IPAddress.TryParse(IPAsString, out addr);
								if (addr != null && addr.AddressFamily == AddressFamily.InterNetworkV6)
									addr = null;
							}
							catch (System.FormatException)
							{
							}
							if (null == addr)
							{
								if (FSocksResolveAddress)
								{
									byte[] tmp3 = EncodedHost;
									int tmp4;
									if (EncodedHost != null)
									{
										tmp4 = tmp3.Length;
									}
									else
									{
										tmp4 = 0;
									}
									temp = tmp4;
									// For resolution at the proxy the address field gets a fixed
									// constant and the host name follows the user id's zero with
									// its own zero, so a 1-byte user id and a 9-byte name give
									// count 10 + 9 + 1 = 20.
									SBUtils.__Global.PlaceIntToByteArray(ref Buffer, 4, 4278190080u);
									
									// actually putting a string
									SBUtils.__Global.SBMove(EncodedHost, 0, Buffer, 0 + count, temp);
									count = count + temp + 1;
									Buffer[0 + count - 1] = 0;
								}
								else
								{
									// trying to resolve the host name
									FDNS.SocketTimeout = Timeout;
									// Local resolution asks for IPv4 only; a null result returns
									// the failure code.
									addr = FDNS.ResolveHostName(IPAsString, false);
									if (addr == null)
										return Result;
									ResolvedBytes = addr.GetAddressBytes();
                                    // writing IPv4
									SBUtils.__Global.SBMove(ResolvedBytes, 0, Buffer, 4, ResolvedBytes.Length);
								}
							}
							else
							{
								addr.GetAddressBytes().CopyTo(Buffer, 4);
							}

							if (!self.SocksSendReceive(Timeout, ref Buffer, count, out temp, ref Buffer, BUF_SIZE, out temp, false))
								return Result;

							// Status byte 90 is the only success reply; bytes after the first 8
							// reply bytes go to FBuffer.
							if (Buffer[1] == 90)
								Result = 0;
							else // all errors
							{
								return Result;
							}

							if (Result == 0 && temp > 8)
								self.ReturnData(Buffer, 8, temp - 8);
						}
					}
					finally
					{
						// Any failure after the proxy connection was made closes it gracefully.
						if (Result != 0 && self.State == 4)
						{
							self.Close(false);
						}
					}
				}
			}
			finally
			{
				// Both buffers are released on every exit path, including the early returns.
				SBUtils.__Global.ReleaseArray(ref Buffer);
				SBUtils.__Global.ReleaseArray(ref ResolvedBytes);
			}

			return Result;
		}

        /// <summary>
        /// Creates the socket when state is 0 and FSocket is null, resets the read-ahead indices
        /// and applies buffer sizes; returns 0 or the creation error, and throws outside states 0
        /// and 2.
        /// </summary>
        protected internal int Init(bool UseIPv6)
        {
            if ((FState != 0) && (FState != 2))
            {
                throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "Init");
            }

            FBufStart = 0;
            FBufLen = 0;

            int tmp = 0;

            // An existing handle in state 0 is reused without creating a new one, and state still
            // moves to 2.
            if (FState == 0)
            {
                FState = 1;

                // creating a socket
                if (FSocket == null)
                {
                    try
                    {
                        switch (FSktType)
                        {
                            case 0:
                                {
                                    if (UseIPv6)
                                    {
                                        FSocket = new Socket(AddressFamily.InterNetworkV6, System.Net.Sockets.SocketType.Stream, ProtocolType.IP);
                                    }
                                    else
                                    {
                                        FSocket = new Socket(AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, ProtocolType.IP);
                                    }
                                    // Only the stream branch creates FOpDoneFlag, which
                                    // AsyncConnect waits on.
                                    FOpDoneFlag = new ManualResetEvent(false);
                                    break;
                                }
                            case 1:

                                if (UseIPv6)
                                {
                                    FSocket = new Socket(AddressFamily.InterNetworkV6, System.Net.Sockets.SocketType.Dgram, ProtocolType.IP);
                                }
                                else
                                {
                                    FSocket = new Socket(AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, ProtocolType.IP);
                                }
                                break;
                        }
                        // FUsingIPv6 records the family actually created; Close clears it.
                        if (UseIPv6)
                        {
                            FUsingIPv6 = true;
                        }
                    }
                    catch (System.Net.Sockets.SocketException E)
                    {
                        // A creation failure returns state to 0 and becomes the return value.
                        LastNetError = __Global.GetSocketExceptionErrorCode(E);
                        tmp = LastNetError;
                        FState = 0;
                    }
                    catch (System.Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                        {
                            throw;
                        }
                        LastNetError = -1;
                        tmp = -1;
                        FState = 0;
                    }
                }
            }
            if (tmp == 0)
                FState = 2;
            // Init passes false, so a freshly created stream socket gets NoDelay set regardless of
            // FUseNagle.
            DoSetUseNagle(false);


            // now, setting buffers
            if ((FSendBufferSize > 0))
            {
                // An explicit size takes precedence; otherwise automatic resizing starts from
                // MaxBufferSize.
                SetSocketSendBufferSize(FSendBufferSize);
            }
            else if ((FAutoAdjustBuffersSize))
            {
                SetSocketSendBufferSize(FMaxBufferSize);
            }

            if ((FRecvBufferSize > 0))
            {
                SetSocketRecvBufferSize(FRecvBufferSize);
            }
            else if ((FAutoAdjustBuffersSize))
            {
                SetSocketRecvBufferSize(FMaxBufferSize);
            }

            return tmp;
        }

		/// <summary>
		/// Sends sendBufSize bytes once and then reads into readBuf, both gated by Poll with what
		/// remains of Timeout milliseconds; Timeout 0 waits without limit. Returns true after the
		/// first read, or with NeedDoubleCRLF once CRLFCRLF or LFLF appears in the data gathered.
		/// Callers pass the same array for both buffers, so the reply overwrites the request.
		/// </summary>
		protected internal bool SocksSendReceive(int Timeout, ref byte[] sendBuf, int sendBufSize, out int wasSent, ref byte[] readBuf, int readBufSize, out int wasRead, bool NeedDoubleCRLF = false)
		{
			bool tmp;
			TElSocket self = this;
			int r = 0;
			byte[] b = null;
			wasSent = 0;
			wasRead = 0;

			uint tt = SBUtils.__Global.GetTickCount();

			uint diff;
			int sel, selErr;

			// write to socket in non-blocking mode
			while (true)
			{
				// The deadline is measured from one start tick shared by the send and receive
				// phases.
				diff = SBUtils.__Global.TickDiff(tt, SBUtils.__Global.GetTickCount());
				if (Timeout > 0 && (int)diff >= Timeout)
				{
					tmp = false;
					return tmp;
				}

				// Remaining time is converted to microseconds for Poll: Timeout 5000 with 1200 ms
				// gone gives 3800000, and -1 waits without limit.
				if (Timeout == 0)
					sel = -1;
				else
					sel = (Timeout - (int)diff) * 1000;

				selErr = -1;
				try
				{
					if (FSocket.Poll(sel, SelectMode.SelectWrite))
						selErr = 1;
					else
						selErr = 0;
				}
				catch (SocketException E)
				{
					LastNetError = __Global.GetSocketExceptionErrorCode(E);
					selErr = -1;
				}
				catch (System.Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					selErr = -1;
				}
				
				// A writable socket gets a single Send call and wasSent reports how much of the
				// request it took; a Poll timeout loops back to recheck the deadline.
				if (selErr != 0 && selErr != -1)
				{
					if (0 != self.Send(sendBuf, 0, sendBufSize, ref wasSent))
					{
						tmp = false;
						return tmp;
					}
					break;
				}
				if (selErr == -1)
				{
					tmp = false;
					return tmp;
				}
			}

			// now read response from the socket 
			int R = 0;
			// readBuf is zeroed before reading; with the shared array this clears the request only
			// after it was sent.
			SBUtils.__Global.FillChar(readBuf, readBufSize, (byte)0, 0);
			wasRead = 0;
			while (true)
			{				
				diff = SBUtils.__Global.TickDiff(tt, SBUtils.__Global.GetTickCount());
				if (Timeout > 0 && (int)diff >= Timeout)
				{
					tmp = false;
					return tmp;
				}

				if (Timeout == 0)
					sel = -1;
				else
					sel = (Timeout - (int)diff) * 1000;

				selErr = -1;
				try
				{
					if (FSocket.Poll(sel, SelectMode.SelectRead))
						selErr = 1;
					else
						selErr = 0;
				}
				catch (SocketException E)
				{
					LastNetError = __Global.GetSocketExceptionErrorCode(E);
					selErr = -1;
				}

				// Each read goes through Receive, so bytes already in FBuffer come first; a read
				// of 0 bytes fails the exchange.
				if (selErr != 0 && selErr != -1)
				{
					SBUtils.__Global.SetLength(ref b, readBufSize);

					if (0 != self.Receive(ref b, readBufSize, ref R) || R == 0)
					{
						tmp = false;
						return tmp;
					}
					
					// r and wasRead both track bytes stored so far, and readBufSize shrinks so the
					// next read fits the space left.
					SBUtils.__Global.SBMove(b, 0, readBuf, r, R);
					r += R;
					wasRead += R;
					readBufSize -= R;

					// Header mode rescans all data gathered so far on each read: with 10 bytes
					// read the CRLFCRLF scan tries offsets 0 to 6 and the LFLF scan offsets 0 to
					// 8.
					if (NeedDoubleCRLF)
					{
						int tmp1 = wasRead - 4;
						int i = 0;
						if (i <= tmp1)
						{
                            tmp1++;
							do
							{
								if (SBUtils.__Global.CompareMem(readBuf, i, (byte[])SBConstants.__Global.CRLFCRLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFCRLFByteArray)))
								{
									tmp = true;
									return tmp;
								}
								i++;
							} while (i != tmp1);
						}

						tmp1 = wasRead - 2;
						i = 0;
						if (i <= tmp1)
						{
                            tmp1++;
							do
							{
								if (SBUtils.__Global.CompareMem(readBuf, i, (byte[])SBConstants.__Global.LFLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.LFLFByteArray)))
								{
									tmp = true;
									return tmp;
								}
								i++;
							} while (i != tmp1);
						}
					}
					else // NeedDoubleCRLF == false
					{
						tmp = true;
						return tmp;
					}
				}
				else if (selErr == -1)
				{
					tmp = false;
					return tmp;
				}
			}
		}

        /// <summary>
        /// Runs on the callback thread when BeginConnect completes: it ends the connect, then under
        /// a lock on the socket object sets state 4 or stores the error code, and signals
        /// FOpDoneFlag so a waiting AsyncConnect wakes.
        /// </summary>
        protected internal void OnSocketConnectCallback(IAsyncResult ar)
        {
            try
            {
                TElSocket constr = ar.AsyncState as TElSocket;
                if (constr == null)
                    return;

                bool ok = false;
                int err = -1;

                try
                {
                    if (constr.FSocket != null)
                    {
                        constr.FSocket.EndConnect(ar);
                        ok = true;
                    }
                }
                catch (SocketException E)
                {
                    err = __Global.GetSocketExceptionErrorCode(E);
                }

                // The lock pairs with the Monitor section in StartAsyncConnect, which reads state
                // and error after BeginConnect returns.
                Monitor.Enter(constr);
                try
                {
                    if (ok)
                    {
                        constr.FState = 4;
                    }
                    else
                    {
                        constr.FLastAsyncError = err;
                    }
                    FOpDoneFlag.Set();
                }
                finally
                {
                    Monitor.Exit(constr);
                }
            }
            catch (System.Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Reads and discards incoming data after a shutdown until a read returns 0, an error other
        /// than 10035 occurs, or Timeout milliseconds pass; Timeout 0 means no limit.
        /// </summary>
        protected internal void PollRemainingDataForShutdown(int Timeout)
        {
            TElSocket self = this;
            byte[] Buffer = null;

            int Elapsed = 0;
            int BufLen = 65536;
            SBUtils.__Global.SetLength(ref Buffer, BufLen);

            self.SetNonBlocking();
            try
            {
                while (true)
                {
                    if (!((Elapsed < Timeout) || (Timeout == 0)))
                    {
                        break;
                    }
                    DateTime Start = DateTime.Now;
                    try
                    {
                        int Res = self.InternalReceive(ref Buffer, BufLen);
                        if (Res == 0)
                        {
                            break;
                        }
                        if (Res == -1)
                        {
                            int iResult = LastNetError;
                            // Code 10035 is retried after a 200 ms sleep; any other error ends the
                            // drain.
                            if (iResult == 10035)
                            {
                                Thread.Sleep(200);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    catch (SocketException E)
                    {
                        if (__Global.GetSocketExceptionErrorCode(E) == 10035)
                        {
                            Thread.Sleep(200);
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (System.Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                        {
                            throw;
                        }
                        break;
                    }
                    // Elapsed counts time spent inside iterations, rounded up through the +0.5: an
                    // iteration of 200.2 ms adds 201.
                    Elapsed += (int)System.Math.Round((System.DateTime.Now - Start).TotalMilliseconds + 0.5);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buffer);
            }
        }

        /// <summary>
        /// DNS callbacks are forwarded with this socket as sender, so user handlers attach to the
        /// socket rather than to the settings object.
        /// </summary>
        protected internal void HandleDNSKeyNeeded(object Sender, string Owner, ushort KeyTag, byte Algorithm, ref TElDNSPublicKeyRecord Key, ref bool ReleaseKey)
        {
            if (FOnDNSKeyNeeded != null)
                FOnDNSKeyNeeded(this, Owner, KeyTag, Algorithm, ref Key, ref ReleaseKey);
        }

        /// <summary>
        /// Unlike the other two forwarders, this one throws EElSocketError when no OnDNSKeyValidate
        /// handler is attached.
        /// </summary>
        protected internal void HandleDNSKeyValidate(object Sender, TElDNSPublicKeyRecord Key, ref bool Valid)
        {
            if (FOnDNSKeyValidate != null)
                FOnDNSKeyValidate(this, Key, ref Valid);
			else
				throw new EElSocketError(42832, "DNS key validation handler is not assigned. Please " +
					"handle the OnDNSKeyValidate event and implement proper key validation code there.");
        }

        protected internal void HandleDNSResolve(object Sender, string HostName, TElDNSResourceRecordSet Response, int ResolveResult, byte SecurityStatus)
        {
            if (FOnDNSResolve != null)
                FOnDNSResolve(this, HostName, Response, ResolveResult, SecurityStatus);
        }

		/// <summary>
		/// Assign is used so the binding object that Bind reads stays the owned one.
		/// </summary>
		protected internal void SetLocalBinding(TElClientSocketBinding value)
		{
			FLocalBinding.Assign(value);
		}

        protected internal void SetListenBinding(TElClientSocketBinding value)
		{
			FListenBinding.Assign(value);
		}

        /// <summary>
        /// Reverse lookup of the bound address, performed only while bound or connected; other
        /// states give an empty string.
        /// </summary>
        protected internal string GetLocalHostName()
		{
			TElSocket self = this;
			string Result = "";
			if ((self.State == 3) || (self.State == 4))
			{
				IPHostEntry HostEntry = System.Net.Dns.GetHostEntry(self.BoundAddress);
				if (HostEntry != null)
				{
					Result = HostEntry.HostName;
				}
			}

			return Result;
		}

        /// <summary>
        /// Stores the flag and applies it to the socket; the UseNagle property setter only stores
        /// it.
        /// </summary>
        protected internal void IntSetUseNagle(bool Value)
        {
            TElSocket tmp = this;
            FUseNagle = Value;
            tmp.DoSetUseNagle(Value);
        }

        /// <summary>
        /// Reads at most the bytes the socket reports as available, capped at DataLen, and returns
        /// the count from Socket.Receive.
        /// </summary>
        protected internal int InternalReceive(ref byte[] Data, int DataLen)
		{
			DataLen = (int) SBUtils.__Global.Min(FSocket.Available, DataLen);
            return FSocket.Receive(Data, DataLen, SocketFlags.None);
		}

        /// <summary>
        /// Address and port may change only in states 0, 2 and 3; the value is trimmed and stored
        /// in the form produced by SBPunycode ToASCII, which GetAddress turns back with ToUnicode.
        /// </summary>
        protected internal void SetAddress(string Value)
		{
            TElSocket self = this;
            switch (FState)
            {
                case 0:
                case 2:
                case 3:
                    break;
                default:
                    {
                        throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "SetAddress");
                    }
            }
            FRemoteAddress = SBPunycode.__Global.ToASCII(SBStrUtils.__Global.StringTrim(Value));
		}

		
        protected internal string GetAddress()
		{
			string tmp = SBPunycode.__Global.ToUnicode(FRemoteAddress);

			return tmp;
		}

        protected internal void SetWebTunnelRequestHeaders(TElStringList Value)
		{
			FWebTunnelRequestHeaders.Assign(Value);
		}

        protected internal void SetWebTunnelAddress(string Value)
		{
			FWebTunnelAddress = SBPunycode.__Global.ToASCII(Value);
		}

        protected internal string GetWebTunnelAddress()
		{
			string tmp = SBPunycode.__Global.ToUnicode(FWebTunnelAddress);
			return tmp;
		}

        /// <summary>
        /// Same state rule as SetAddress.
        /// </summary>
        protected internal void SetPort(int Value)
		{
            TElSocket self = this;
            switch (FState)
            {
                case 0:
                case 2:
                case 3:
                    break;
                default:
                    throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "SetPort");
            }

            FRemotePort = Value;
		}

        /// <summary>
        /// The proxy modes exclude each other: enabling SOCKS clears web tunneling through its
        /// property, whose setter receives false and does not touch UseSocks again.
        /// </summary>
        protected internal void SetUseSocks(bool Value)
		{
			TElSocket self = this;
			FUseSocks = Value;
			if (Value)
				self.UseWebTunneling = false;
		}

        protected internal void SetUseWebTunneling(bool Value)
		{
			TElSocket self = this;
			FUseWebTunneling = Value;
			if (Value)
				self.UseSocks = false;
		}

		
        /// <summary>
        /// The type can change only on a closed socket because Init reads it when creating the
        /// handle; setting the current value is allowed in any state.
        /// </summary>
        protected internal void SetSocketType(int Value)
		{
			TElSocket self = this;
			if (FSktType != Value)
			{
				if (FState != 0)
					throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "SetSocketType");
				FSktType = Value;
			}
		}

		
        /// <summary>
        /// Does nothing unless ExpectHAProxyHeader was set through ApplySettings.
        /// </summary>
        protected internal void ReceiveProxyHeader(int Timeout)
		{
			TElSocket self = this;
			if (FExpectHAProxyHeader)
				self.ReceiveHAProxyHeader(Timeout);
		}

		
        /// <summary>
        /// Reads one chunk of up to 536 bytes, parses it into a new header object and keeps the
        /// bytes after the header in FBuffer for Receive; throws when nothing is readable within
        /// Timeout, nothing arrives, or Parse returns less than 1. Receiving 80 bytes with a
        /// 50-byte header leaves 30 bytes buffered.
        /// </summary>
        protected internal void ReceiveHAProxyHeader(int Timeout)
		{
			TElSocket self = this;
			byte[] Data = null;
			int ParseResult = 0;
			SBUtils.__Global.SetLength(ref Data, 536);
			
			int DataLen = 536;
			if (!self.CanReceive(Timeout))
				throw new EElSocketError(96271, "Could not receive expected proxy header");
			
			self.Receive(ref Data, 536, ref DataLen);
			if (DataLen == 0)
				throw new EElSocketError(96271, "Could not receive expected proxy header");
			
			// The previous header object is freed before a new one takes its place.
			System.Object tmp1 = FProxyHeaderInfo;
			SBUtils.__Global.FreeAndNil(ref tmp1);
			FProxyHeaderInfo = (TElCustomProxyHeaderInfo)tmp1;
			FProxyHeaderInfo = new TElHAPROXYHeaderInfo();
			
			ParseResult = FProxyHeaderInfo.Parse(Data);
			if (ParseResult < 1)
				throw new EElSocketError(96272, "Expected proxy header not valid");
			
			if (ParseResult < DataLen)
			{
				FBufLen = DataLen - ParseResult;
				SBUtils.__Global.SetLength(ref FBuffer, FBufLen);
				SBUtils.__Global.SBMove(Data, ParseResult, FBuffer, 0, FBufLen);
			}
		}
		
        /// <summary>
        /// Through a proxy the handle's remote endpoint is the proxy, so an empty string is
        /// returned instead.
        /// </summary>
        protected internal string GetRemoteAddress()
		{
            if (FUseSocks || FUseWebTunneling)
			{
				string ret = "";
				return ret;
			}
    
			return (FSocket.RemoteEndPoint as System.Net.IPEndPoint).Address.ToString();
		}

        protected internal void SetDNS(TElDNSSettings ASettings)
		{
			FDNS.Assign(ASettings);
		}

        /// <summary>
        /// Sets defaults: a 16384-byte read-ahead buffer, SOCKS setting 1, bandwidth policy 1, one
        /// User-agent request header, and buffer resizing between 8192 and 524288 bytes in 15%
        /// steps.
        /// </summary>
        public TElSocket(System.ComponentModel.Component Owner)
		{
			FSocket = null;
			FUseIPv6 = false;
			FUsingIPv6 = false;
			FSktType = 0;
			FState = 0;
			// Receive compares request sizes against this buffer's current length to choose
			// between direct and buffered reads.
			SBUtils.__Global.SetLength(ref FBuffer, 16384);
			FSocksVersion = 1;
			FProxyResult = 0;
			FShuttingDown = false;

			FLocalBinding = new TElClientSocketBinding();
			FListenBinding = new TElClientSocketBinding();

			LastNetError = 0;
			
			FDNS = new TElDNSSettings();
			// The DNS settings' callbacks are routed through the Handle methods so that user
			// handlers attach to this socket's events.
			FDNS.OnKeyNeeded += new TSBDNSKeyNeededEvent(HandleDNSKeyNeeded);
            FDNS.OnKeyValidate += new TSBDNSKeyValidateEvent(HandleDNSKeyValidate);
			FDNS.OnResolve += new TSBDNSResolveEvent(HandleDNSResolve);

            FBandwidthPolicy = 1;

			FWebTunnelRequestHeaders = new TElStringList();
			FWebTunnelRequestHeaders.Add("User-agent: SecureBlackbox");

			FWebTunnelResponseHeaders = new TElStringList();

			FWebTunnelResponseBody = "";
			FWebTunnelResponseBodyLen = 0;

			FMinBufferSize = 8192;
			FMaxBufferSize = 524288;
			FBuffersAdjustStep = 0.15;

			FAutoRecvBufferSize = 0;
			FAutoSendBufferSize = 0;
			FRecvBufferSize = 0;
			FSendBufferSize = 0;
		}	
		
		public TElSocket() : this(null)
		{

		}

        /// <summary>
        /// Closes gracefully, which can wait up to 60000 ms in PollRemainingDataForShutdown, then
        /// frees the owned objects and the read-ahead buffer.
        /// </summary>
        public override void Destroy()
        {
            TElSocket tmp = this;

            tmp.Close(false);

            System.Object tmp1 = FLocalBinding;
            SBUtils.__Global.FreeAndNil(ref tmp1);
            FLocalBinding = (TElClientSocketBinding)tmp1;
            tmp1 = FListenBinding;
            SBUtils.__Global.FreeAndNil(ref tmp1);
            FListenBinding = (TElClientSocketBinding)tmp1;
            tmp1 = FDNS;
            SBUtils.__Global.FreeAndNil(ref tmp1);
            FDNS = (TElDNSSettings)tmp1;
            tmp1 = FWebTunnelRequestHeaders;
            SBUtils.__Global.FreeAndNil(ref tmp1);
            FWebTunnelRequestHeaders = (TElStringList)tmp1;
            tmp1 = FWebTunnelResponseHeaders;
            SBUtils.__Global.FreeAndNil(ref tmp1);
            FWebTunnelResponseHeaders = (TElStringList)tmp1;
            tmp1 = FProxyHeaderInfo;
            SBUtils.__Global.FreeAndNil(ref tmp1);
            FProxyHeaderInfo = (TElCustomProxyHeaderInfo)tmp1;
            SBUtils.__Global.ReleaseArray(ref FBuffer);
            base.Destroy();
        }

        public void ShutdownSocket()
        {
            TElSocket tmp = this;
            tmp.ShutdownSocket(TElShutdownDirection.sdSendAndReceive);
        }

        /// <summary>
        /// Shuts down once per connection, since FShuttingDown blocks repeats until a non-forced
        /// Close resets it; sdSendAndReceive, and any value other than sdReceive and sdSend, shuts
        /// both directions.
        /// </summary>
        public void ShutdownSocket(TElShutdownDirection Direction)
        {
            if (FSocket != null && !FShuttingDown)
            {
                FShuttingDown = true;
                try
                {
                    SocketShutdown HowShutDown;
                    if (Direction == TElShutdownDirection.sdReceive)
                    {
                        HowShutDown = SocketShutdown.Receive;
                    }
                    else if (Direction == TElShutdownDirection.sdSend)
                    {
                        HowShutDown = SocketShutdown.Send;
                    }
                    else
                    {
                        HowShutDown = SocketShutdown.Both;
                    }
                    FSocket.Shutdown(HowShutDown);
                }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                    {
                        throw;
                    }
                }
            }
        }

        public void Close(bool Forced)
        {
            TElSocket tmp = this;
            tmp.Close(Forced, 60000);
        }

        public void Close(bool Forced, int Timeout)
        {
            TElSocket tmp = this;
            tmp.Close(Forced, Timeout, false);
        }

        /// <summary>
        /// Forced closes the handle at once; otherwise it shuts down the send side (Gradually) or
        /// both sides, drains incoming data for up to Timeout ms and then closes. Either way
        /// buffered data is dropped, FSocket becomes null and state returns to 0.
        /// </summary>
        public void Close(bool Forced, int Timeout, bool Gradually)
        {
            TElSocket self = this;
            if (FSocket != null)
            {
                FBufStart = 0;
                FBufLen = 0;

                if (!Forced)
                {
                    // warm shutdown is neccesary in some cases (for secure protocols, for example,
                    // when the server must send an encrypted alert before the socket's shutdown)
                    if (Gradually)
                    {
                        // Shutting down only the send side still lets the peer's remaining data
                        // arrive during the drain below.
                        self.ShutdownSocket(TElShutdownDirection.sdSend);
                    }
                    else
                    {
                        self.ShutdownSocket(TElShutdownDirection.sdSendAndReceive);
                    }

                    // graceful close, which is more suitable for secured connections
                    try
                    {
                        self.PollRemainingDataForShutdown(Timeout);
                    }
                    catch (System.Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                        {
                            throw;
                        }
                    }

                    FShuttingDown = false;
                }

                // FSocket is cleared before the handle is closed, so the field never refers to a
                // closed socket.
                Socket tmp = FSocket;
                FSocket = null;
                tmp.Close();
                FUsingIPv6 = false;
                FState = 0;
            }
            else if (FState == 1)
            {
                // State 1 without a handle is only set inside Init; the request is flagged and
                // state reset.
                CloseRequest = true;
                FState = 0;
            }

            LastNetError = 0;
        }

        /// <summary>
        /// Begins a non-blocking connect and returns without waiting: 0 with state 6 while it is
        /// pending, or an error code on failure. When the callback has already set state 4,
        /// FinishAsyncConnect records the endpoint. AsyncConnectEx waits out state 6 until
        /// OnSocketConnectCallback moves it to 4.
        /// </summary>
        public int StartAsyncConnect()
        {
            TElSocket self = this;
            // initial check
            if (!(self.State == 0 || self.State == 2 || self.State == 3))
            {
                throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "StartAsyncConnect");
            }

            // finding out whether IPv6 is available or not (except if we're on the closed socket allowing us to reuse IPv6&/IPv4)
            bool UseIPv6;

            // An existing handle fixes the address family; otherwise IPv6 is used only when the OS
            // supports it and UseIPv6 is set.
            if (FSocket != null)
            {
                UseIPv6 = FUsingIPv6;
            }
            else
            {
                UseIPv6 = Socket.OSSupportsIPv6 && FUseIPv6;
            }

            // resolving the host name
            IPAddress addr = FDNS.ResolveHostName(FRemoteAddress, UseIPv6);
            if (addr == null)
            {
                throw new EElSocketError(96260, "Invalid address");
            }

            // an IPv4 address cannot be used with an IPv6 socket handle
            if (addr.AddressFamily == AddressFamily.InterNetwork)
            {
                // An IPv4 target forces an IPv4 socket, and an existing IPv6 handle is rejected.
                if (!FUsingIPv6)
                {
                    UseIPv6 = false;
                }
                else
                {
                    throw new EElSocketError(96262, "Socket handle is IPv6 and could not be used with IPv4 address");
                }
            }

            // creating a socket
            if (FSocket == null)
            {
                // A newly created handle is always a stream socket.
                self.SocketType = 0;
                // if we reinitialize socket hard we could use old IPv4-based preferences
                int err = self.Init(UseIPv6);
                if (err != 0)
                {
                    throw new EElSocketError(96259, "Not a socket");
                }
            }

            int Result = 0;

            // arbitrary binding (maybe, we were not bound previously)
            if ((FLocalBinding.LocalIntfAddress != null && FLocalBinding.LocalIntfAddress.Length != 0) && (FState != 3))
            {
                // Binds to the configured local interface first unless already bound; a bind error
                // is returned without connecting.
                Result = self.Bind(true, FLocalBinding.ReuseAddress);
                if (Result != 0)
                    return Result;
            }
            if ((self.State != 2 && self.State != 3))
            {
                throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "StartAsyncConnect");
            }

            LastNetError = 0;

            // connecting
            try
            {
                // LastNetError is preset to 10035 so that, when BeginConnect does not throw, the
                // check below treats the connect as in progress.
                FState = 1;
                Result = -1;
                LastNetError = 10035;
                FSocket.BeginConnect(new IPEndPoint(addr, self.Port), new AsyncCallback(OnSocketConnectCallback), this);
            }
            catch (SocketException E)
            {
                LastNetError = __Global.GetSocketExceptionErrorCode(E);
                Result = LastNetError;
                FState = 2;
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                {
                    throw;
                }
                LastNetError = -1;
                Result = -1;
                FState = 2;
            }

            if (Result != 0)
            {
                Monitor.Enter(this);
                int err = LastNetError;
                // 10035, 10036 and 10056 do not fail here: 10056 marks the socket connected, and
                // the others mark it pending (state 6) unless the callback already set 4.
                if ((err != 10035 && err != 10056 && err != 10036))
                {
                    FState = 2;
                    Result = err;
                }
                else if (err == 10056)
                {
                    FState = 4;
                }
                else if (FState != 4)
                {
                    FState = 6;
                    Result = 0;
                }
                Monitor.Exit(this);
            }
            else
            {
                FState = 4;
            }
            if (FState == 4)
            {
                self.FinishAsyncConnect();
            }
            else if (FState != 6)
            {
                Result = LastNetError;
            }
            return Result;
        }

        /// <summary>
        /// Connects to the stored address and port and blocks until the callback signals or Timeout
        /// ms pass, with 0 waiting without limit. Returns 0 with state 4, the error reported by the
        /// callback, or 10060 on timeout; SocksConnect and HTTPConnect use it to reach their proxy.
        /// </summary>
        public int AsyncConnect(int Timeout)
		{
			TElSocket self = this;
			FProxyResult = 0;
			if (FState != 0 && (FState != 2) && (FState != 3))
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "AsyncConnect");

			// finding out whether IPv6 is available or not (except if we're on the closed socket allowing us to reuse IPv6&/IPv4)
			bool UseIPv6;
			
			if (FSocket != null)
				UseIPv6 = FUsingIPv6;
			else
				UseIPv6 = System.Net.Sockets.Socket.OSSupportsIPv6 && FUseIPv6;

			// resolving the host name
			FDNS.SocketTimeout = Timeout;
			// DNS lookups share the connect timeout.
			System.Net.IPAddress addr = FDNS.ResolveHostName(FRemoteAddress.Trim(), UseIPv6);
			if (addr == null)
				throw new EElSocketError(96260, "Invalid address");

			// an IPv4 address cannot be used with an IPv6 socket handle
			if (addr.AddressFamily == AddressFamily.InterNetwork)
			{
				if (FUsingIPv6 == false)
				{
					UseIPv6 = false;
				}
				else
				{
					throw new EElSocketError(96262, "Socket handle is IPv6 and could not be used with IPv4 address");
				}
			}

			// creating a socket
			if (FSocket == null)
			{
				self.SocketType = 0;
				// if we reinitialize socket hard we could use old IPv4-based preferences
				if (self.Init(UseIPv6) != 0)
					throw new EElSocketError(96259, "Not a socket");
			}

			// arbitrary binding (maybe, we were not bound previously)
			int Result;
			if ((FLocalBinding.LocalIntfAddress != null && FLocalBinding.LocalIntfAddress.Length != 0) && FState != 3)
			{
				Result = self.Bind(true, FLocalBinding.ReuseAddress);
			}
			else
				Result = 0;
			
			if (Result != 0)
				return Result;

			// connecting
			try
			{
				// Cleared before BeginConnect so that an error from an earlier attempt cannot leak
				// into this one.
				FLastAsyncError = 0;
				FSocket.BeginConnect(new System.Net.IPEndPoint(addr, self.Port), new System.AsyncCallback(OnSocketConnectCallback), this); 
				bool Val;
				if (Timeout == 0)
				{
					Val = FOpDoneFlag.WaitOne();
				}
				else
				{
					Val = FOpDoneFlag.WaitOne(Timeout, false);
				}
				// The event is reset so the next connect waits for its own callback.
				FOpDoneFlag.Reset();
				// A timeout becomes SocketException 10060, handled by the catch below like any
				// socket error.
				if (!Val)
				{
					throw new SocketException(10060);
				}
				
				if (FState == 4)
				{
					FBoundAddress = ((FSocket.LocalEndPoint) as System.Net.IPEndPoint).Address.ToString();
					FBoundPort = ((FSocket.LocalEndPoint) as System.Net.IPEndPoint).Port;
					LastNetError = 0;
					Result = 0;
				}
				else
				{
					LastNetError = FLastAsyncError;
					Result = LastNetError;
				}
			}
			catch (SocketException E)
			{
				LastNetError = E.ErrorCode;
				Result = E.ErrorCode;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				LastNetError = -1;
				Result = -1;
			}
            
			if (Result == 0)
			{
				FState = 4;
			}

			if (FState == 4)
			{
				DoAfterConnect();
			}

			return Result;
		}

        public static void FinalizeWinSock()
        {
        }

        public static void InitializeWinSock()
        {
        }

        public string IPFromHost(string Host, bool UseIPv6)
		{
			IPAddress ADdr = FDNS.ResolveHostName(Host, UseIPv6);
			return ADdr.ToString();
		}

        /// <summary>
        /// Fills Data from FBuffer when it holds unread bytes, otherwise reads from the socket,
        /// returning 0 with Received set or an error code; only state 4 is accepted. Requests
        /// larger than FBuffer go straight into Data, while smaller ones fill FBuffer and then
        /// recurse to copy out, leaving surplus bytes for the next call.
        /// </summary>
        public int Receive(ref byte[] Data, int DataLen, ref int Received)
		{
			int tmp;
			TElSocket self = this;
			if (self.State != 4)
			{
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "Receive");
			}

			// Resizing runs once more than 1000 ms of receive time is measured: 3000000 bytes over
			// 1500 ms is 2000 bytes per ms, and if the previous speed was at most 2000 and the
			// size is above the minimum it shrinks, otherwise it grows while below the maximum.
			if (FAutoAdjustBuffersSize && FTotalRecvTime > 1000)
			{
				tmp = FTotalRecvSize / FTotalRecvTime;

				if (FLastRecvSpeed > 0)
				{
					if ((tmp >= FLastRecvSpeed) && (FAutoRecvBufferSize > FMinBufferSize))
					{
						// The step is Clp2 applied to the current size times the step factor,
						// rounded: 65536 times 0.15 passes 9830.
						self.SetSocketRecvBufferSize(FAutoRecvBufferSize - __Global.Clp2((int)System.Math.Round(FAutoRecvBufferSize * FBuffersAdjustStep)));

						FTotalRecvSize = 0;
						FTotalRecvTime = 0;
					}
					else if (FAutoRecvBufferSize < FMaxBufferSize)
					{
						self.SetSocketRecvBufferSize(FAutoRecvBufferSize + __Global.Clp2((int)System.Math.Round(FAutoRecvBufferSize * FBuffersAdjustStep)));

						FTotalRecvSize = 0;
						FTotalRecvTime = 0;
					}
				}

				FLastRecvSpeed = tmp;
				
				if (FLastRecvTime == 0)
					FLastRecvTime = (int)SBUtils.__Global.GetTickCount();
			}

			int ErrCode;
			uint CurrTime;
			// Buffered path: with 100 unread bytes and DataLen 40, Received is 40 and FBufStart
			// advances by 40; when a request covers all unread bytes both indices reset to 0.
			if (FBufLen > FBufStart) 
			{
				// no system call is needed
				ErrCode = 0;
				if (FBufLen - FBufStart > DataLen)
					Received = DataLen;
				else
					Received = FBufLen - FBufStart;

				SBUtils.__Global.SBMove(FBuffer, FBufStart, Data, 0, Received);

				if (Received < FBufLen - FBufStart)
				{
					FBufStart = FBufStart + Received;
				}
				else
				{
					FBufStart = 0;
					FBufLen = 0;
				}
			} 
			else
			{
				// Throttling under policy 1 allows at most IncomingSpeedLimit bytes per one-second
				// window: limit 10000 with 8000 already read allows min(DataLen, 2000), and with
				// 10000 read the loop sleeps 100 ms at a time until the window is 1000 ms old,
				// then opens a new one.
				if (FIncomingSpeedLimit > 0)
				{
					if (FBandwidthPolicy == 1)
					{
						tmp = 0;
						CurrTime = SBUtils.__Global.GetTickCount();
						while (true)
						{
							if (SBUtils.__Global.TickDiff(FblLastRecvTime, CurrTime) >= 1000)
							{
								FblLastRecvSize = 0;
								tmp = (int)SBUtils.__Global.Min(DataLen, FIncomingSpeedLimit);
								FblLastRecvTime = CurrTime;
								break;
							}
							else
							{
								tmp = (int) SBUtils.__Global.Min(DataLen, FIncomingSpeedLimit - FblLastRecvSize);
								if (tmp <= 0)
								{
									Thread.Sleep(100);
									CurrTime = SBUtils.__Global.GetTickCount();
								}
								else
									break;
							}
						}
					}
					else
						tmp = DataLen;
				}
				else
					tmp = DataLen;

				try
				{
					// A request larger than FBuffer is read directly into Data, limited to what is
					// available.
					if (tmp > FBuffer.Length)
					{
						tmp = (int) SBUtils.__Global.Min(FSocket.Available, tmp);

						ErrCode = self.InternalReceive(ref Data, tmp);
						FblLastRecvSize += ErrCode;
					}
					else
					{
						// Without a limit the whole FBuffer is filled so later small calls need no
						// system call; with a limit only tmp bytes are read.
						if (FIncomingSpeedLimit == 0)
							tmp = FBuffer.Length;
						ErrCode = self.InternalReceive(ref FBuffer, tmp);
						FblLastRecvSize += ErrCode;
						FBufLen = ErrCode;
						if (FBufLen > 0)
						{
							// The recursive call takes the buffered path and copies out at most
							// DataLen bytes.
							self.Receive(ref Data, DataLen, ref Received);
						}
						else
						{
							Received = 0;
						}
						return 0;
					}
				}
				catch (SocketException E)
				{
					Received = 0;
					LastNetError = __Global.GetSocketExceptionErrorCode(E);
					ErrCode = -1;
				}
				catch (System.Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					Received = 0;
					ErrCode = -1;
				}
				// -1 from a caught exception becomes the stored error code; otherwise ErrCode held
				// the byte count.
				if (ErrCode == -1)
				{
					Received = 0;
					ErrCode = LastNetError;
				}
				else
				{
					Received = ErrCode;
					ErrCode = 0;
				}
			}

			// Each successful call adds the time since the previous call and the bytes received to
			// the totals read above.
			if (FAutoAdjustBuffersSize && ErrCode == 0)
			{
				CurrTime = SBUtils.__Global.GetTickCount();
				int Diff = (int)SBUtils.__Global.TickDiff((uint)FLastRecvTime, CurrTime);
				FLastRecvTime = (int)CurrTime;

				FTotalRecvTime += Diff;
				FTotalRecvSize += Received;
			}

			return ErrCode;
		}

        /// <summary>
        /// Sends from Data at Start in a single call and returns 0 with Sent set to the bytes
        /// accepted, which can be fewer than Len, notably when a speed limit trims the request;
        /// only state 4 is accepted.
        /// </summary>
        public int Send(byte[] Data, int Start, int Len, ref int Sent)
		{
			TElSocket self = this;
			if (self.State != 4)
			{
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "Send");
			}
			int tmp;
			int ErrCode = Len;
			// Same one-second window scheme as Receive, applied to FblLastSentSize and
			// OutgoingSpeedLimit.
			if (FOutgoingSpeedLimit > 0)
			{
				if (FBandwidthPolicy == 1)
				{
					tmp = 0;
					uint CurrTime = SBUtils.__Global.GetTickCount();
					while (true)
					{
						if (SBUtils.__Global.TickDiff(FblLastSentTime, CurrTime) >= 1000)
						{
							FblLastSentSize = 0;
							tmp = (int) SBUtils.__Global.Min(ErrCode, FOutgoingSpeedLimit);
							FblLastSentTime = CurrTime;
							break;
						}
						else
						{
							tmp = (int) SBUtils.__Global.Min(ErrCode, FOutgoingSpeedLimit - FblLastSentSize);
							if (tmp <= 0)
							{
								Thread.Sleep(100);
								CurrTime = SBUtils.__Global.GetTickCount();
							}
							else
								break;
						}
					}
				}
				else
					tmp = ErrCode;
			}
			else
				tmp = ErrCode;
			// Same throughput-driven resizing as Receive, on the send side.
			if (FAutoAdjustBuffersSize && FTotalSentTime > 1000)
			{
				int Speed = FTotalSentSize / FTotalSentTime;

				if (FLastSendSpeed > 0)
				{
					if ((Speed >= FLastSendSpeed) && (FAutoSendBufferSize > FMinBufferSize))
					{
						self.SetSocketSendBufferSize(FAutoSendBufferSize - __Global.Clp2((int)System.Math.Round(FAutoSendBufferSize * FBuffersAdjustStep)));

						FTotalSentSize = 0;
						FTotalSentTime = 0;
					}
					else if (FAutoSendBufferSize < FMaxBufferSize)
					{
						self.SetSocketSendBufferSize(FAutoSendBufferSize + __Global.Clp2((int)System.Math.Round(FAutoSendBufferSize * FBuffersAdjustStep)));

						FTotalSentSize = 0;
						FTotalSentTime = 0;
					}
				}

				FLastSendSpeed = Speed;

				if (FLastSentTime == 0)
					FLastSentTime = (int)SBUtils.__Global.GetTickCount();
			}

			try
			{
				ErrCode = FSocket.Send(Data, Start, tmp, SocketFlags.None);
			}
			catch (SocketException E)
			{
				LastNetError = __Global.GetSocketExceptionErrorCode(E);
				ErrCode = -1;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				LastNetError = -1;
				ErrCode = -1;
			}
            
			if (ErrCode == -1) 
            {
				Sent = 0;
				ErrCode = LastNetError;
			}
			else 
			{
				Sent = ErrCode;
				FblLastSentSize += Sent;
				ErrCode = 0;
			}

			if (FAutoAdjustBuffersSize && ErrCode == 0)
			{
				uint CurrTime = SBUtils.__Global.GetTickCount();
				int Diff = (int)SBUtils.__Global.TickDiff((uint)FLastSentTime, CurrTime);
				FLastSentTime = (int)CurrTime;

				FTotalSentTime += Diff;
				FTotalSentSize += Sent;
			}
			
			return ErrCode;
		}

        /// <summary>
        /// On a connected socket this delegates to Receive and reports the stored remote address
        /// and port; on a bound socket it receives a datagram and reports its sender. Other states
        /// throw.
        /// </summary>
        public int ReceiveFrom(ref byte[] Data, int DataLen, ref int Received, ref string RemoteAddress, ref ushort RemotePort)
		{
			TElSocket self = this;
			int Code;

			if (self.State == 4)
			{
				Code = self.Receive(ref Data, DataLen, ref Received);
				RemoteAddress = FRemoteAddress;
				RemotePort = (ushort) FRemotePort;
			}
			else
			{
				if (!(self.State == 3))
				{
					throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "ReceiveFrom");
				}

                IPAddress tmpAddrAny;
                if (FSocket.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    tmpAddrAny = IPAddress.IPv6Any;
                }
                else
                {
                    tmpAddrAny = IPAddress.Any;
                }
                // The placeholder endpoint uses the socket's own family; ReceiveFrom replaces it
                // with the sender's endpoint.
                var ep = new IPEndPoint(tmpAddrAny, 0);
				EndPoint remote = ep;
				try
				{
					Received = FSocket.ReceiveFrom(Data, DataLen, SocketFlags.None, ref remote);
                    IPEndPoint sender = remote as IPEndPoint ?? ep;
                    RemotePort = (ushort)sender.Port;
                    RemoteAddress = sender.Address.ToString();
					Code = 0;
				}
				catch (SocketException E)
				{
					Received = 0;
					LastNetError = __Global.GetSocketExceptionErrorCode(E);
					Code = LastNetError;
				}
			}

			return Code;
		}

        /// <summary>
        /// On a connected socket this behaves as Send; otherwise it sends one datagram to
        /// RemoteAddress and RemotePort, binding first when a local interface is configured and, in
        /// state 0, creating the socket in the family of the resolved address.
        /// </summary>
        public int SendTo(byte[] Data, int Start, int Len, ref int Sent, string RemoteAddress, ushort RemotePort)
		{
			TElSocket self = this;
			int Code;

			if (self.State == 4)
			{
				Code = self.Send(Data, Start, Len, ref Sent);
				return Code;
			}

			switch (self.State)
			{
				case 0:
				case 2:
				case 3:
					break;
				default:
					throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "SendTo");
			}

			if (FLocalBinding.LocalIntfAddress != null && FLocalBinding.LocalIntfAddress.Length != 0)
			{
				string tmp = FRemoteAddress;
				try
				{
					Code = self.Bind(true);
					if (Code != 0)
					{
						Sent = 0;
						Code = LastNetError;
						return Code;
					}
				}
				finally
				{
					FRemoteAddress = tmp;
				}
			}

			// do not resolve addresses for sockets in STATE_BOUND
			// and use MapAddr6 if neccesary 
			IPAddress addr;
			// State 0 resolves through the DNS settings and creates a matching socket; other
			// states resolve with __Global.ResolveHostName and require the result to match the
			// existing handle's family.
			if (self.State == 0)
			{
				addr = FDNS.ResolveHostName(RemoteAddress, Socket.OSSupportsIPv6 && FUseIPv6);
				if (addr == null)
				{
					throw new EElSocketError(96260, "Invalid address");
				}
				if (addr.AddressFamily == AddressFamily.InterNetworkV6)
				{
					TElSocket tmp = this;
					if (tmp.Init(Socket.OSSupportsIPv6 && FUseIPv6) != 0)
					{
						throw new EElSocketError(96259, "Not a socket");
					}
				}
				else
				{
					if (self.Init(false) != 0)
					{
						throw new EElSocketError(96259, "Not a socket");
					}
				}
			}
			else
			{
				addr = __Global.ResolveHostName(RemoteAddress, FUsingIPv6);
				if (addr == null)
					throw new EElSocketError(96260, "Invalid address");

				if ((FUsingIPv6 && (addr.AddressFamily == AddressFamily.InterNetwork)) || (!FUsingIPv6 && (addr.AddressFamily == AddressFamily.InterNetworkV6)))
					throw new EElSocketError(96262, "Socket handle is IPv6 and could not be used with IPv4 address");
			}

			System.Net.IPEndPoint Remote = new IPEndPoint(addr, RemotePort);

			try
			{
				Sent = FSocket.SendTo(Data, Start, Len, SocketFlags.None, Remote);
				// An unbound socket gets its local endpoint from the first SendTo; it is recorded
				// here while state stays 2.
				if (FState == 2 && FSocket.LocalEndPoint != null)
				{
					FBoundPort = (FSocket.LocalEndPoint as System.Net.IPEndPoint).Port;
					FBoundAddress = (FSocket.LocalEndPoint as System.Net.IPEndPoint).Address.ToString();
					if ((FSocket.LocalEndPoint as System.Net.IPEndPoint).Address.AddressFamily == AddressFamily.InterNetworkV6)
					{
						FUsingIPv6 = true;
					}
				}
				Code = 0;
			}
			catch (SocketException E)
			{
				LastNetError = __Global.GetSocketExceptionErrorCode(E);
				Code = LastNetError;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				LastNetError = -1;
				Code = -1;
			}

			return Code;
		}

        /// <summary>
        /// Copies settings through the properties, so UseNagle is stored but not applied to an open
        /// handle; ExpectHAProxyHeader has no property and is set directly.
        /// </summary>
        public void ApplySettings(TElSocketSettings Settings)
		{
			TElSocket self = this;
			self.AutoAdjustBuffersSize = Settings.AutoAdjustBuffersSize;
			self.MinBufferSize = Settings.MinBufferSize;
			self.MaxBufferSize = Settings.MaxBufferSize;
			self.BuffersAdjustStep = Settings.BuffersAdjustStep;
			self.RecvBufferSize = Settings.RecvBufferSize;
			self.SendBufferSize = Settings.SendBufferSize;
			self.UseNagle = Settings.UseNagle;
			FExpectHAProxyHeader = Settings.ExpectHAProxyHeader;
		}

        /// <summary>
        /// Picks the route: SOCKS, HTTP tunnel or direct; for the tunnel a failed first attempt
        /// that left a Digest header in NextHeader is retried once with that header.
        /// </summary>
        public int Connect(int Timeout)
		{
			TElSocket self = this;
			FProxyResult = 0;
			int Result;
			if (FUseSocks)
			{
				Result = self.SocksConnect(Timeout);
			}
			else if (FUseWebTunneling)
			{
				string NextHeader = "";
				Result = self.HTTPConnect(Timeout, ref NextHeader);
				if ((Result != 0) && (NextHeader != null ? NextHeader.Length : 0) > 0)
					Result = self.HTTPConnect(Timeout, ref NextHeader);
			}
			else
			{
				Result = self.AsyncConnect(Timeout);
			}
			return Result;
		}

        /// <summary>
        /// Reports true without polling while FBuffer holds unread data, so that data must be
        /// drained with Receive; while the incoming window is full and WaitTime is 0 it returns
        /// false before polling. WaitTime is in ms, and -1 waits without limit.
        /// </summary>
        public bool CanReceive(int WaitTime = 0)
		{
			TElSocket self = this;

			// if we have part of data ready - they're ready for further processing
			if (FBufLen > FBufStart)
			{
				return true;
			}

			if ((self.State != 4) && (FSktType == 0))
			{
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "CanReceive");
			}

			// throttling if neccesary
			if (FIncomingSpeedLimit > 0)
			{
				uint ct = SBUtils.__Global.GetTickCount();
				if (FBandwidthPolicy == 1 && WaitTime == 0 && 
					SBUtils.__Global.TickDiff(FblLastRecvTime, ct) < 1000 && FblLastRecvSize >= FIncomingSpeedLimit)
					return false;
			}
			
			try
			{
				if (WaitTime != -1)
					WaitTime *= 1000;

				// using non-blocking sockets
				return FSocket.Poll(WaitTime, SelectMode.SelectRead);
			}
			catch (SocketException E)
			{
				LastNetError = E.ErrorCode;
				return false;
			}
		}

        /// <summary>
        /// Same throttling check as CanReceive, on the outgoing window; a failed Poll sets
        /// LastNetError and reports true.
        /// </summary>
        public bool CanSend(int WaitTime = 0)
		{
			TElSocket self = this;
			if ((self.State != 4) && (FSktType == 0))
			{
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "CanSend");
			}
			if (FOutgoingSpeedLimit > 0)
			{
				uint ct = SBUtils.__Global.GetTickCount();
				if (FBandwidthPolicy == 1 && WaitTime == 0 && 
					SBUtils.__Global.TickDiff(FblLastSentTime, ct) < 1000 && FblLastSentSize >= FOutgoingSpeedLimit)
					return false;
			}

			try
			{
				if (WaitTime != -1)
					WaitTime *= 1000;

				// using non-blocking sockets
				return FSocket.Poll(WaitTime, SelectMode.SelectWrite);
			}
			catch (SocketException E)
			{
				LastNetError = __Global.GetSocketExceptionErrorCode(E);
				return true;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				LastNetError = -1;
				return true;
			}
		}

        /// <summary>
        /// Has no state check; polls the listening handle for readability, which signals a pending
        /// connection.
        /// </summary>
        public bool CanAccept(int WaitTime = 0)
		{
			try
			{
				if (WaitTime != -1)
					WaitTime *= 1000;

				return FSocket.Poll(WaitTime, SelectMode.SelectRead);
			}
			catch (SocketException E)
			{
				LastNetError = __Global.GetSocketExceptionErrorCode(E);
				return false;
			}
		}

        public int Bind()
		{
			TElSocket self = this;
			return self.Bind(false);
		}

        public int Bind(bool Outgoing)
		{
			TElSocket self = this;
			return self.Bind(Outgoing, false);
		}

        /// <summary>
        /// Binds to the outgoing or listening interface and port, creating the socket in state 0,
        /// and sets state 3 on success. Returns 0 or an error code, and throws for states other
        /// than 0 and 2 or for an unresolvable interface address.
        /// </summary>
        public int Bind(bool Outgoing, bool ReuseAddress)
		{
			TElSocket self = this;
			if ((FState != 0) && (FState != 2))
			{
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "Bind");
			}

			// An empty interface address binds to the any-address of the preferred family.
			string Address = Outgoing ? FLocalBinding.LocalIntfAddress : FListenBinding.LocalIntfAddress;
			IPAddress addr;
			bool UseIPv6;
			if ((Address == null || Address.Length == 0))
			{
				UseIPv6 = Socket.OSSupportsIPv6 && FUseIPv6;
				if (UseIPv6)
					addr = IPAddress.IPv6Any;
				else
					addr = IPAddress.Any;
			}
			else
			{
				try
				{
					addr = __Global.ResolveHostName(Address, FUseIPv6);
				}
				catch (System.Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					throw new EElSocketError(96260, "Invalid address");
				}
				UseIPv6 = addr.AddressFamily == AddressFamily.InterNetworkV6;
			}	

			if (FState == 0)
			{
				// For an outgoing IPv6 bind the target is resolved first; an IPv4 target makes the
				// socket IPv4, and an unspecified interface then switches to the IPv4 any-address.
				if (Outgoing && UseIPv6)
				{
					IPAddress ip = FDNS.ResolveHostName(FRemoteAddress, true);
					if (ip != null)
					{
						UseIPv6 = ip.AddressFamily == AddressFamily.InterNetworkV6;
						if (UseIPv6 == false && (Address == null || Address.Length == 0))
						{
							addr = IPAddress.Any;
						}
					}
					else
					{
						throw new EElSocketError(96260, "Invalid address");
					}
				}
				if (self.Init(UseIPv6) != 0)
				{
					throw new EElSocketError(96259, "Not a socket");
				}
			}

			int LocErr = 0;
			try
			{
				int portValue;

				// A non-zero Port, or no range at all, binds that exact port (0 lets the system
				// choose); otherwise the range start is used, raised to at least 1.
				if (Outgoing)
				{
					if ((FLocalBinding.Port != 0 || (FLocalBinding.PortRangeFrom == 0 && FLocalBinding.PortRangeTo == 0)))
						portValue = FLocalBinding.Port;
					else
						portValue = (int) SBUtils.__Global.Max(FLocalBinding.PortRangeFrom, 1);
				}
				else
				{
					if ((FListenBinding.Port != 0 || (FListenBinding.PortRangeFrom == 0 && FListenBinding.PortRangeTo == 0)))
						portValue = FListenBinding.Port;
					else
						portValue = (int) SBUtils.__Global.Max(FListenBinding.PortRangeFrom, 1);
				}

				if (ReuseAddress)
				{
					FSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
				}
				else
				{
					FSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 0);
				}
				LocErr = 0;
				// Only an address-in-use error on a range moves to the next port: range 5000 to
				// 5002 tries 5000, 5001 and 5002 and then rethrows, and with PortRangeTo at 0 the
				// search runs up to 65535.
				while (true)
				{
					try
					{
						FSocket.Bind(new IPEndPoint(addr, portValue));
						break;
					}
					catch (SocketException E)
					{
						if (__Global.GetSocketExceptionErrorCode(E) == 10048) // WSAEADDRINUSE
						{
							if (Outgoing)
							{
								if (FLocalBinding.Port != 0 || (FLocalBinding.PortRangeFrom == 0 && FLocalBinding.PortRangeTo == 0))
									throw;
								++portValue; // retrying
								if ((FLocalBinding.PortRangeTo <= 0 && portValue > 65535) || (FLocalBinding.PortRangeTo > 0 && portValue > FLocalBinding.PortRangeTo))
									throw;
							}
							else
							{
								if (FListenBinding.Port != 0 || (FListenBinding.PortRangeFrom == 0 && FListenBinding.PortRangeTo == 0))
									throw;
								++portValue; // retrying
								if ((FListenBinding.PortRangeTo <= 0 && portValue > 65535) || (FListenBinding.PortRangeTo > 0 && portValue > FListenBinding.PortRangeTo))
									throw;
							}
						}
						else
							throw;
					}
				}

				FBoundAddress = ((FSocket.LocalEndPoint) as System.Net.IPEndPoint).Address.ToString();
				FBoundPort = ((FSocket.LocalEndPoint) as System.Net.IPEndPoint).Port;

				LocErr = 0;
			}
			catch (SocketException E)
			{
				LastNetError = __Global.GetSocketExceptionErrorCode(E);
				LocErr = LastNetError;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				LastNetError = -1;
				LocErr = -1;
			}

            if (LocErr == 0)
                FState = 3;

			return LocErr;
		}

        /// <summary>
        /// Requires state 3 and sets 5 on success, passing int.MaxValue as the backlog.
        /// </summary>
        public int Listen()
		{
			TElSocket self = this;
			if (self.State != 3)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "Listen");

			try
			{
				FSocket.Listen(int.MaxValue);
				FState = 5;
				return 0;
			}
			catch (SocketException E)
			{
				LastNetError = __Global.GetSocketExceptionErrorCode(E);
				return LastNetError;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				LastNetError = -1;
				return -1;
			}
		}

        /// <summary>
        /// Blocks on Socket.Accept and turns this instance into the accepted connection: the
        /// listening handle is closed and replaced, endpoints are recorded and state becomes 4.
        /// Timeout applies only to reading an HAProxy header.
        /// </summary>
        public int Accept(int Timeout)
		{
			TElSocket self = this;
			if (self.State != 5)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "Accept");

			int tmp;
			try
			{
				System.Net.Sockets.Socket temp = FSocket.Accept();

				if (temp == null)
					throw new System.Exception("");

				// From here on this instance no longer listens.
				FSocket.Close();

				FSocket = temp;
				FBoundAddress = ((FSocket.LocalEndPoint) as System.Net.IPEndPoint).Address.ToString();
				FBoundPort = ((FSocket.LocalEndPoint) as System.Net.IPEndPoint).Port;
				FRemoteAddress = ((FSocket.RemoteEndPoint) as System.Net.IPEndPoint).Address.ToString();
				FRemotePort = ((FSocket.RemoteEndPoint) as System.Net.IPEndPoint).Port;
				
				tmp = 0;
			}
			catch (SocketException E)
			{
				LastNetError = __Global.GetSocketExceptionErrorCode(E);
				tmp = LastNetError;
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				LastNetError = -1;
				tmp = -1;
			}
			// The HAProxy header is read only after a successful accept, once the state is 4.
			if (tmp == 0)
			{
				FState = 4;
				if (FExpectHAProxyHeader)
					self.ReceiveProxyHeader(Timeout);
			}
			
			return tmp;
		}

        /// <summary>
        /// Waits up to Timeout ms for a pending connection and wraps it in a new TElSocket in state
        /// 4, leaving this one listening; Socket stays null when nothing arrives in time. The new
        /// socket takes the IPv6 flags and buffer size settings but not the DNS, proxy or speed
        /// settings.
        /// </summary>
        public void Accept(int Timeout, ref TElSocket Socket)
		{
			TElSocket self = this;
			Socket = null;

			if (self.State != 5)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", self.State, "Accept");

			if (FSocket.Poll(Timeout * 1000, SelectMode.SelectRead))
			{
				System.Net.Sockets.Socket temp = FSocket.Accept();

				if (temp == null)
					throw new System.Exception("");

				Socket = new TElSocket();
				Socket.FState = 4;
				Socket.FSocket = temp;
				Socket.FUseIPv6 = FUseIPv6;
				Socket.FUsingIPv6 = FUsingIPv6;
				Socket.FBoundAddress = ((temp.LocalEndPoint) as System.Net.IPEndPoint).Address.ToString();
				Socket.FBoundPort = ((temp.LocalEndPoint) as System.Net.IPEndPoint).Port;
				Socket.FRemoteAddress = ((temp.RemoteEndPoint) as System.Net.IPEndPoint).Address.ToString();
				Socket.FRemotePort = ((temp.RemoteEndPoint) as System.Net.IPEndPoint).Port;

				// receiving proxy header if needed
				if (FExpectHAProxyHeader)
					Socket.ReceiveProxyHeader(Timeout);
			}

			// Buffer sizes are applied after any HAProxy header has been read.
			if (Socket != null)
			{
				// applying resource allocation settings
				if (FSendBufferSize > 0)
				{
					Socket.SetSocketSendBufferSize(FSendBufferSize);
				}
				else if (FAutoAdjustBuffersSize)
				{
					Socket.SetSocketSendBufferSize(FMaxBufferSize);
				}

				if (FRecvBufferSize > 0)
				{
					Socket.SetSocketRecvBufferSize(FRecvBufferSize);
				}
				else if (FAutoAdjustBuffersSize)
				{
					Socket.SetSocketRecvBufferSize(FMaxBufferSize);
				}
			}
		}

        /// <summary>
        /// Binds if needed and starts a non-blocking connect, then waits in Socket.Select until
        /// OnSocketConnectCallback moves state from 6 to 4, watching SecondarySocket and reporting
        /// it through SecEvent. Returns 0, the error that ended the wait, -1 when SecEvent asks to
        /// stop, or 10060 when Timeout ms pass (0 waits without limit).
        /// </summary>
        public int AsyncConnectEx(int Timeout, TElSocket SecondarySocket, bool SecSend, bool SecRecv, TElSocketSecondaryEvent SecEvent)
		{
			TElSocket self = this;
			int Result;

			// arbitrary binding
			if (!SBStrUtils.__Global.StringIsEmpty(FLocalBinding.LocalIntfAddress) && FState != 3)
			{
				Result = self.Bind(true, FLocalBinding.ReuseAddress);
			}
			else
				Result = 0;
			
			if (Result != 0)
				return Result;

			self.StartAsyncConnect();
			ArrayList Rd = new ArrayList(); ArrayList Wr = new ArrayList(); ArrayList Er = new ArrayList();
			int Elapsed = 0;
            while ((self.State == 6)
				 && (Elapsed < Timeout  || (Timeout == 0)))
			{
				Rd.Clear(); Wr.Clear(); Er.Clear();
				// Select trims the lists to the sockets that are ready, so they are rebuilt on
				// every pass.
				Wr.Add(FSocket);
				if (SecSend)
					Wr.Add(SecondarySocket.FSocket);
				if (SecRecv)
					Rd.Add(SecondarySocket.FSocket);
				Er.Add(FSocket); Er.Add(SecondarySocket.FSocket);
				int t2;
				if (((Timeout != 0)))
				{
					// Remaining time in microseconds; -1 lets Select wait without limit.
					t2 = (Timeout - Elapsed)*1000;
				}
				else
				{
					t2 = -1;
				}
				DateTime ST = DateTime.Now;

				int selRes = -1;

				try
				{
					Socket.Select(Rd, Wr, Er, t2);
					selRes = Rd.Count + Wr.Count + Er.Count;
				}
				catch (SocketException E)
				{
					LastNetError = __Global.GetSocketExceptionErrorCode(E);
					selRes = -1;
				}
				catch (System.Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					selRes = -1;
				}

				if (selRes > 0)
				{
					bool Break = false;

					// An error on the main socket ends the wait with the last stored error and
					// closes it.
					if (self.IsSocketInSet(FSocket, Er))
					{
						Result = LastNetError;
						FState = 2;
						self.Close(true);
						return Result;
					}

					// SecEvent receives 0 when the secondary socket is only readable and 2 when it
					// is writable.
					if (self.IsSocketInSet(SecondarySocket.FSocket, Rd) || self.IsSocketInSet(SecondarySocket.FSocket, Wr))
					{
						int tmp = 0;
						if (self.IsSocketInSet(SecondarySocket.FSocket, Rd))
							tmp = 0;
						if (self.IsSocketInSet(SecondarySocket.FSocket, Wr))
						{
							if (tmp == 0)
								tmp = 2;
							else
								tmp = 1;
						}

						Break = false;
						if (SecEvent != null)
							SecEvent(this, SecondarySocket, tmp, ref Break);
					}

					// Writability of the main socket means the connect progressed; the loop
					// condition rechecks State, which the callback sets to 4.
					if (self.IsSocketInSet(FSocket, Wr))
					{
						continue;
					}

					// Break set by SecEvent stops the wait with -1 and closes the socket.
					if (Break)
					{
						FState = 2;
						self.Close(true);
						Result = -1;
						return Result;
					}
				}
				else if (selRes == -1)
				{
					FState = 2;
					Result = LastNetError;
					return Result;
				}

				Elapsed += (int)System.Math.Round((DateTime.Now - ST).TotalMilliseconds + 0.5);
			}

			// Leaving the loop in any state but 4 is reported as a timeout.
			if (self.State == 4)
				Result = 0;
			else
			{
				FState = 2;
				LastNetError = 10060;
				Result = 10060;
			}

			if (FState == 4)
			{
				DoAfterConnect();
			}

			return Result;
		}

        [Browsable(false)]
        public string LocalHostName
		{
			get 
			{
				TElSocket self = this;
				return self.GetLocalHostName();
			}
		}

        /// <summary>
        /// Empty when connected through SOCKS or a web tunnel.
        /// </summary>
        [Browsable(false)]
		public string RemoteAddress
		{
			get 
			{
				TElSocket self = this;
				return self.GetRemoteAddress();
			}
		}

        [Browsable(false)]
        public int ProxyResult
		{
			get 
			{
				return FProxyResult;
			}
		}

        public int SocketType
        {
            get 
            {
                return FSktType;
            }
            set 
            {
                TElSocket self = this;
                self.SetSocketType(value);
            }
	    }

        /// <summary>
        /// See FState for the meaning of each value.
        /// </summary>
        [Browsable(false)]
        public int State
        {
            get 
            {
                return FState;
            }
        }

        [Browsable(false)]
        public bool UsingIPv6
        {
            get 
            {
                return FUsingIPv6;
            }
        }

        [Browsable(false)]
        public int BoundPort
        {
            get 
            {
                return FBoundPort;
            }
        }

        [Browsable(false)]
        public string BoundAddress
        {
            get 
            {
                return FBoundAddress;
            }
        }

        /// <summary>
        /// Null before Init and after Close.
        /// </summary>
        [Browsable(false)]
        public Socket NativeSocket
        {
            get 
            {
                return FSocket;
            }
        }

        /// <summary>
        /// Get returns the Unicode form; set is allowed only in states 0, 2 and 3.
        /// </summary>
        public string Address
        {
            get 
            {
                TElSocket self = this;
                return self.GetAddress();
            }
            set 
            {
                TElSocket self = this;
                self.SetAddress(value);
            }
        }

        public int Port
        {
            get 
            {
                return FRemotePort;
            }
            set 
            {
                TElSocket self = this;
                self.SetPort(value);
            }
        }

        /// <summary>
        /// Set copies into the owned binding through Assign.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TElClientSocketBinding ListenBinding
        {
            get 
            {
                return FListenBinding;
            }
            set 
            {
                TElSocket self = this;
                self.SetListenBinding(value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TElClientSocketBinding OutgoingLocalBinding
        {
            get 
            {
                return FLocalBinding;
            }
            set 
            {
                TElSocket self = this;
                self.SetLocalBinding(value);
            }
        }

        /// <summary>
        /// Bytes per one-second window; 0 turns incoming throttling off.
        /// </summary>
        public int IncomingSpeedLimit
        {
            get 
            {
                return FIncomingSpeedLimit;
            }
            set 
            {
                FIncomingSpeedLimit = value;
            }
        }

        public int OutgoingSpeedLimit
        {
            get 
            {
                return FOutgoingSpeedLimit;
            }
            set 
            {
                FOutgoingSpeedLimit = value;
            }
        }

        public int SocksAuthentication
        {
            get 
            {
                return FSocksAuthentication;
            }
            set 
            {
                FSocksAuthentication = value;
            }
        }

        public string SocksPassword
        {
            get 
            {
                return FSocksPassword;
            }
            set 
            {
                FSocksPassword = value;
            }
        }

        public int SocksPort
        {
            get 
            {
                return FSocksPort;
            }
            set 
            {
                FSocksPort = value;
            }
        }

        public bool SocksResolveAddress
        {
            get 
            {
                return FSocksResolveAddress;
            }
            set 
            {
                FSocksResolveAddress = value;
            }
        }

        public string SocksServer
        {
            get 
            {
                return FSocksServer;
            }
            set 
            {
                FSocksServer = value;
            }
        }

        public bool SocksUseIPv6
        {
            get 
            {
                return FSocksUseIPv6;
            }
            set 
            {
                FSocksUseIPv6 = value;
            }
        }

        public string SocksUserCode
        {
            get 
            {
                return FSocksUserCode;
            }
            set 
            {
                FSocksUserCode = value;
            }
        }

        public int SocksVersion
        {
            get 
            {
                return FSocksVersion;
            }
            set 
            {
                FSocksVersion = value;
            }
        }

        /// <summary>
        /// Setting true turns UseWebTunneling off.
        /// </summary>
        public bool UseSocks
        {
            get 
            {
                return FUseSocks;
            }
            set 
            {
                TElSocket self = this;
                self.SetUseSocks(value);
            }
        }

        public bool UseIPv6
        {
            get 
            {
                return FUseIPv6;
            }
            set 
            {
                FUseIPv6 = value;
            }
        }

        /// <summary>
        /// Stores the flag only; Init, IntSetUseNagle and DoSetUseNagle decide what reaches the
        /// handle.
        /// </summary>
        [DefaultValue(false)]
	    [Description("Specifies whether Nagle algorithm should be used.")]
        public bool UseNagle
        {
            get 
            {
                return FUseNagle;
            }
            set 
            {
                FUseNagle = value;
            }
	    }

        public bool UseWebTunneling
        {
            get 
            {
                return FUseWebTunneling;
            }
            set 
            {
                TElSocket self = this;
                self.SetUseWebTunneling(value);
            }
        }

        public string WebTunnelAddress
        {
            get 
            {
                TElSocket self = this;
                return self.GetWebTunnelAddress();
            }
            set 
            {
                TElSocket self = this;
                self.SetWebTunnelAddress(value);
            }
        }

        public int WebTunnelAuthentication
        {
            get 
            {
                return FWebTunnelAuthentication;
            }
            set 
            {
                FWebTunnelAuthentication = value;
            }
        }

        public string WebTunnelPassword
        {
            get 
            {
                return FWebTunnelPassword;
            }
            set 
            {
                FWebTunnelPassword = value;
            }
        }

        public int WebTunnelPort
        {
            get 
            {
                return FWebTunnelPort;
            }
            set 
            {
                FWebTunnelPort = value;
            }
        }

        public string WebTunnelUserId
        {
            get 
            {
                return FWebTunnelUserId;
            }
            set 
            {
                FWebTunnelUserId = value;
            }
        }

        /// <summary>
        /// Each entry is one header line without a line break; GetRequestHeaders adds the CRLFs.
        /// </summary>
        public TElStringList WebTunnelRequestHeaders
        {
            get 
            {
                return FWebTunnelRequestHeaders;
            }
            set 
            {
                TElSocket self = this;
                self.SetWebTunnelRequestHeaders(value);
            }
	    }

        /// <summary>
        /// Filled by ParseTunnelResponse during HTTPConnect and cleared at the start of each
        /// HTTPConnect.
        /// </summary>
        public TElStringList WebTunnelResponseHeaders
        {
            get 
            {
                return FWebTunnelResponseHeaders;
            }
        }

        public string WebTunnelResponseBody
        {
            get 
            {
                return FWebTunnelResponseBody;
            }
        }

        
        /// <summary>
        /// Enables throughput-based resizing in Send and Receive and makes Init start from
        /// MaxBufferSize when no explicit size is set.
        /// </summary>
        public bool AutoAdjustBuffersSize
        {
            get 
            {
                return FAutoAdjustBuffersSize;
            }
            set 
            {
                FAutoAdjustBuffersSize = value;
            }
	    }

        public int MinBufferSize
        {
            get 
            {
                return FMinBufferSize;
            }
            set 
            {
                FMinBufferSize = value;
            }
	    }

        public int MaxBufferSize
        {
            get 
            {
                return FMaxBufferSize;
            }
            set 
            {
                FMaxBufferSize = value;
            }
	    }

        public double BuffersAdjustStep
        {
            get 
            {
                return FBuffersAdjustStep;
            }
            set 
            {
                FBuffersAdjustStep = value;
            }
	    }

        public int SendBufferSize
        {
            get 
            {
                return FSendBufferSize;
            }
            set 
            {
                FSendBufferSize = value;
            }
	    }

        public int RecvBufferSize
        {
            get 
            {
                return FRecvBufferSize;
            }
            set 
            {
                FRecvBufferSize = value;
            }
	    }

        public TElCustomProxyHeaderInfo ProxyHeaderInfo
        {
            get 
            {
                return FProxyHeaderInfo;
            }
        }

        public TElDNSSettings DNS
        {
            get 
            {
                return FDNS;
            }
            set 
            {
                TElSocket self = this;
                self.SetDNS(value);
            }
	    }

        /// <summary>
        /// Handlers are combined into one delegate field that the Handle methods invoke with this
        /// socket as sender.
        /// </summary>
        public event TSBDNSKeyNeededEvent OnDNSKeyNeeded
        {
            add
            {
                FOnDNSKeyNeeded = (TSBDNSKeyNeededEvent)System.Delegate.Combine(FOnDNSKeyNeeded, value);

            }
            remove
            {
                FOnDNSKeyNeeded = (TSBDNSKeyNeededEvent)System.Delegate.Remove(FOnDNSKeyNeeded, value);

            }
        }

        public event TSBDNSKeyValidateEvent OnDNSKeyValidate
        {
            add
            {
                FOnDNSKeyValidate = (TSBDNSKeyValidateEvent)System.Delegate.Combine(FOnDNSKeyValidate, value);

            }
            remove
            {
                FOnDNSKeyValidate = (TSBDNSKeyValidateEvent)System.Delegate.Remove(FOnDNSKeyValidate, value);

            }
        }

        public event TSBDNSResolveEvent OnDNSResolve
        {
            add
            {
                FOnDNSResolve = (TSBDNSResolveEvent)System.Delegate.Combine(FOnDNSResolve, value);

            }
            remove
            {
                FOnDNSResolve = (TSBDNSResolveEvent)System.Delegate.Remove(FOnDNSResolve, value);

            }
        }

        private bool IsSocketInSet(Socket ASocket, ArrayList ASet)
		{
			return ASet.Contains(ASocket);
		}

        /// <summary>
        /// Returns the text after the scheme in the first Proxy-Authenticate header, up to CR: for
        /// a header Proxy-Authenticate: Digest realm=x followed by CRLF it returns realm=x, and
        /// with no such header an empty string.
        /// </summary>
        private string GetProxyAuthenticateValue(byte[] Buf)
		{
			string Result = "";
			string tmp = SBUtils.__Global.StringOfBytes(Buf);
			int i = SBStrUtils.__Global.StringIndexOf(tmp, "Proxy-Authenticate:");
			if (i >= 0)
			{
				// 19 is the length of Proxy-Authenticate: and the extra 1 skips the following
				// space.
				tmp = SBStrUtils.__Global.StringRemove(tmp, 0, i + 19 + 1);
				i = SBStrUtils.__Global.StringIndexOf(tmp, ' ');
				tmp = SBStrUtils.__Global.StringRemove(tmp, 0, i + 1);
				string ss = tmp;
				int tmp1;
				if (tmp != null)
				{
					tmp1 = ss.Length;
				}
				else
				{
					tmp1 = 0;
				}
				int tmp2 = tmp1 - 1;
				int i_2 = 0;
				if (i_2 <= tmp2)
				{
                    tmp2++;
					do
					{
						if (tmp[i_2] == '\r')
							break;
						Result += new string(tmp[i_2], 1);
						i_2++;
					} while (i_2 != tmp2);
				}
			}
			return Result;
		}

		
        /// <summary>
        /// Returns -2 for a chunked body, otherwise the Content-Length value, or -1 when neither
        /// header is present or the value is not a number; only the spellings chunked and Chunked
        /// are recognised.
        /// </summary>
        private int GetContentLength(byte[] Buf)
		{
			string Result = "";
			string tmp = SBUtils.__Global.StringOfBytes(Buf);
			int i = SBStrUtils.__Global.StringIndexOf(tmp, "Transfer-Encoding: chunked");
			if (i < 0)
				i = SBStrUtils.__Global.StringIndexOf(tmp, "Transfer-Encoding: Chunked");
			if (i >= 0)
			{
				int tmp1_2 = -2;
				return tmp1_2;
			}

			i = SBStrUtils.__Global.StringIndexOf(tmp, "Content-Length:");
			if (i >= 0)
			{
				// 15 is the length of Content-Length: and 1 more skips the space, so
				// Content-Length: 42 followed by CRLF leaves 42 once the text from CRLF on is
				// removed.
				tmp = SBStrUtils.__Global.StringRemove(tmp, 0, i + 15 + 1);
				i = SBStrUtils.__Global.StringIndexOf(tmp, "\r\n");
				string tmp1_3 = tmp;
				string tmp2_3 = tmp;
				int tmp3_7;
				if (tmp != null)
				{
					tmp3_7 = tmp2_3.Length;
				}
				else
				{
					tmp3_7 = 0;
				}
				tmp = SBStrUtils.__Global.StringRemove(tmp1_3, i, tmp3_7 - i + 0);
				string ss = tmp;
				int tmp3_11;
				if (tmp != null)
				{
					tmp3_11 = ss.Length;
				}
				else
				{
					tmp3_11 = 0;
				}
				int tmp2_5 = tmp3_11 - 1;
				int i_2 = 0;
				if (i_2 <= tmp2_5)
				{
                    tmp2_5++;
					do
					{
						if (tmp[i_2] == '\r')
							break;
						Result += new string(tmp[i_2], 1);
						i_2++;
					} while (i_2 != tmp2_5);
				}
			}
			return SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(Result), -1);
		}

		
        /// <summary>
        /// Splits a reply held in the first Size bytes of Buf at its first CRLFCRLF: the part after
        /// it becomes the response body and its length FWebTunnelResponseBodyLen, and the header
        /// block is split at CRLF boundaries into WebTunnelResponseHeaders, starting just past the
        /// position of the first CRLF. Without a CRLFCRLF nothing is stored.
        /// </summary>
        private void ParseTunnelResponse(byte[] Buf, int Size)
		{
			byte[] Buffer = null;
			SBUtils.__Global.SetLength(ref Buffer, Size);
			SBUtils.__Global.SBMove(Buf, 0, Buffer, 0, Size);
			int Res = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, Buffer, 0);
			if (Res < 0)
				return;

			byte[] tmp1 = Buffer;
			int tmp2 = Res + SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFCRLFByteArray);
			byte[] tmp3 = Buffer;
			int tmp4;
			if (Buffer != null)
			{
				tmp4 = tmp3.Length;
			}
			else
			{
				tmp4 = 0;
			}
			byte[] s = SBStrUtils.__Global.SBCopy(tmp1, tmp2, tmp4 - (Res + SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFCRLFByteArray)));
			FWebTunnelResponseBody = SBUtils.__Global.StringOfBytes(s);
			TElSocket tmp1_2 = this;
			byte[] tmp2_2 = s;
			int tmp3_14;
			if (s != null)
			{
				tmp3_14 = tmp2_2.Length;
			}
			else
			{
				tmp3_14 = 0;
			}
			tmp1_2.FWebTunnelResponseBodyLen = tmp3_14;

			// Buffer is cut to the header block so the line search below never reaches the body.
			SBUtils.__Global.SetLength(ref Buffer, Res);
			int CRLFLen = SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFByteArray);
			int StartPos = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFByteArray, Buffer, 0) + 1;
			do 
			{
				int prev = StartPos;
				StartPos = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFByteArray, Buffer, StartPos);
				string Header;
				if (StartPos == -1)
				{
					Header = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Buffer, prev, Res - prev));
				}
				else
				{
					Header = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Buffer, prev, StartPos - prev));
					StartPos += CRLFLen;
				}
				FWebTunnelResponseHeaders.Add(Header);
			} while (StartPos != -1);

			SBUtils.__Global.ReleaseArray(ref s);
		}

		
        /// <summary>
        /// Reads body bytes through Receive until Count have arrived or, with Count -1, until the
        /// data ends with the last chunk of a chunked body; stops early once Timeout ms of receive
        /// time pass (0 means no limit). Returns what was gathered, possibly empty.
        /// </summary>
        private byte[] ReceiveTunnelBody(int Timeout, int Count)
		{
			byte[] Result = default(byte[]);
			TElSocket self = this;
			int DataLen = 0;
			byte[] Data = null;
			SBUtils.__Global.SetLength(ref Result, 0);
			
			int Elapsed = 0;
			int cnt = 0;
			int BufLen = 65536;
			SBUtils.__Global.SetLength(ref Data, BufLen);
			try
			{
				while (true)
				{
					// cnt counts bytes gathered; Count -1 removes the byte limit.
					if (!(((Elapsed < Timeout) || (Timeout == 0)) && ((Count == -1) || (cnt < Count))))
					{
						break;
					}
					DateTime Start = DateTime.Now;
					int Res = self.Receive(ref Data, BufLen, ref DataLen);
					int _Length;
                    // A call that returns an error or 0 bytes adds nothing but still counts toward
                    // Elapsed.
                    if ((Res == 0) && (DataLen > 0))
					{
						cnt += DataLen;
						byte[] tmp1 = Result;
						int tmp2;
						if (Result != null)
						{
							tmp2 = tmp1.Length;
						}
						else
						{
							tmp2 = 0;
						}
						_Length = tmp2;
						SBUtils.__Global.SetLength(ref Result, _Length + DataLen);
						SBUtils.__Global.SBMove(Data, 0, Result, _Length, DataLen);
					}
					byte[] tmp3 = Result;
					int tmp4;
					if (Result != null)
					{
						tmp4 = tmp3.Length;
					}
					else
					{
						tmp4 = 0;
					}
					_Length = tmp4;
					// The chunked end check needs at least 5 bytes and compares them with 48, 13,
					// 10, 13, 10, the text 0 followed by two CRLFs.
					if (!((Count != -1) || _Length < 5 || Result[_Length - 1] != 10 || Result[_Length - 2] 
						!= 13 || Result[_Length - 3] != 10 || Result[_Length - 4] != 13 || Result[_Length - 5] != 48))
					{
						return Result;
					}
					Elapsed += (int)System.Math.Round((DateTime.Now - Start).TotalMilliseconds + 0.5);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
			return Result;
		}

    }
}
