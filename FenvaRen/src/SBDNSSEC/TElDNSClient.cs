using System;
using System.ComponentModel;
using System.IO;
using SBDNSSECTypes;
using SBDNSSECUtils;
using SBSocket;
using SBConstants;
using SBUtils;
using SBStreams;

namespace SBDNSSEC
{
	/// <summary>
	/// Sends DNS requests to a DNS server and receives the responses.
	/// </summary>
	[ToolboxItem(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSClient : SBUtils.TSBComponentBase 
	{
		/// <summary>
		/// Holds the ID of the most recent request.
		/// </summary>
		protected internal ushort FIDCounter;
		
		protected internal SBSocket.TElSocket FSocket;
		
		protected internal int FTimeout;
		
		protected internal bool FUseRecursion;
		
		protected internal bool FUseSecurity;
		
		protected internal TSBDNSClientSendingEvent FOnSending;
		
		protected internal TSBDNSClientTimeoutEvent FOnTimeout;
		
		protected internal virtual void DoSending(TElDNSMessage Request)
		{
			if (FOnSending != null)
				FOnSending(this, Request);
		}
		
		/// <summary>
		/// Returns true only when a handler asks to keep waiting. With no handler attached, the
		/// first timeout ends the lookup.
		/// </summary>
		protected internal virtual bool DoTimeout()
		{
			bool result = false;
			if (FOnTimeout != null)
			{
				FOnTimeout(this, ref result);
			}
			return result;
		}
		
		protected internal bool GetActive()
		{
			// The client counts as active only while the socket exists and is initialized or
			// bound.
			return (FSocket != null) && ((FSocket.State == SBSocket.TElSocketState.issInitialized) || (FSocket.State == SBSocket.TElSocketState.issBound));
		}
		
		/// <summary>
		/// Compares a reply's source with the server as IP addresses, so "::1" matches
		/// "0:0:0:0:0:0:0:1". A server given by host name is not compared.
		/// </summary>
		private static bool SameAddress(string Source, string Server)
		{
			System.Net.IPAddress A, B;
			if (!System.Net.IPAddress.TryParse(Server, out B))
				return true;
			return System.Net.IPAddress.TryParse(Source, out A) && A.Equals(B);
		}
		
		protected internal string GetAddress()
		{
			return FSocket.Address;
		}
		
		protected internal SBSocket.TElClientSocketBinding GetBinding()
		{
			return FSocket.OutgoingLocalBinding;
		}
		
		protected internal string GetBoundAddress()
		{
			return FSocket.BoundAddress;
		}
		
		protected internal ushort GetBoundPort()
		{
			return (ushort)(FSocket.BoundPort);
		}
		
		protected internal ushort GetPort()
		{
			return (ushort)(FSocket.Port);
		}
		
		protected internal void SetAddress(string Value)
		{
			FSocket.Address = Value;
		}
		
		protected internal void SetBinding(SBSocket.TElClientSocketBinding Value)
		{
			FSocket.OutgoingLocalBinding.Assign(Value);
		}
		
		protected internal void SetPort(ushort Value)
		{
			FSocket.Port = Value;
		}
		
		protected internal bool GetUseIPv6()
		{
			return FSocket.UseIPv6;
		}
		
		protected internal bool GetUsingIPv6()
		{
			return FSocket.UsingIPv6;
		}
		
		protected internal void SetUseIPv6(bool Value)
		{
			FSocket.UseIPv6 = Value;
		}
		
		/// <summary>
		/// The defaults are UDP on port 53, a 5000 ms wait per receive attempt, recursion
		/// requested, and no DNSSEC.
		/// </summary>
		public TElDNSClient()
			: base()
		{
			FIDCounter = 0;
			FTimeout = 5000;
			FUseRecursion = true;
			FUseSecurity = false;
			FSocket = new SBSocket.TElSocket();
			FSocket.Port = 53;
			FSocket.SocketType = SBSocket.TElSocketType.istDatagram;
		}
		
		public override void Destroy()
		{
			object vObject = FSocket;
			SBUtils.__Global.FreeAndNil(ref vObject);
			FSocket = (SBSocket.TElSocket)vObject;
			base.Destroy();
		}
		
		public void Activate()
		{
			if (!(Active))
			{
				FSocket.Bind(true, false);
			}
		}
		
		public void Deactivate()
		{
			if (Active)
			{
				FSocket.Close(true);
			}
		}

		/// <summary>
		/// Converts the enum to its numeric record code and delegates to the byte overload.
		/// </summary>
		public void Lookup(string Name, TSBDNSResourceType ResourceType, ref TElDNSMessage Response)
		{
			Lookup(Name, (byte)(SBDNSSECUtils.__Global.ResourceTypeToCode(ResourceType)), ref Response);
		}
		
		/// <summary>
		/// Sends a Request to the DNS server, pointing at the specified name (eg.: domain name) looking for a certain resource record (eg.: IP address).
		/// </summary>
		/// <param name="Name"> Name of the resource record being asked for. </param>
		/// <param name="ResourceCode"> ResourceCode you want to request. </param>
		/// <param name="Response"> Contains the TElDNSMessage which will be returned by the DNS server. </param>
		/// <remarks>
		/// Use this method to issue requests to the DNS server.
		/// This method takes three parameters. The first one is the Name which we are querying. This is usually the domain name.
		/// The second parameter is the Resource Code corresponding to the sort of records we are asking for. For example, if you are asking for IP addresses of a host of a domain, you should pass 1 as the record type
		/// (because 1 is the value to ask specifically for IP addresses).
		/// The third parameter is the Response given by the DNS server. The Response must be a variable of TElDNSMessage type.
		/// </remarks>
		public void Lookup(string Name, byte ResourceCode, ref TElDNSMessage Response)
		{
			string vAddress = null;
			ushort vPort = 0;
			if (Response != null)
				Response.Clear();
			// Remembers whether the caller had already activated the client. A socket opened here
			// is closed in the outer finally, so the client's state is unchanged after the call.
			bool vActive = Active;
			if (!(Active))
			{
				Activate();
			}
			try
			{
				TElDNSMessage vRequest = new TElDNSMessage();
				TElDNSQuestion vQuestion;
				int ec;
				object vObject;
				
				try
				{
					vRequest.MessageType = SBDNSSECTypes.TSBDNSMessageType.dnsQuery;
					vRequest.Operation = SBDNSSECTypes.TSBDNSOperationCode.dnsStandardQuery;
					vRequest.RecursionDesired = FUseRecursion;
					// The query ID comes from a cryptographic random source. Replies are matched
					// by this ID below, so it must be set before the request is written.
					byte[] vIDBytes = new byte[2];
					using (System.Security.Cryptography.RNGCryptoServiceProvider vRng = new System.Security.Cryptography.RNGCryptoServiceProvider())
					{
						vRng.GetBytes(vIDBytes);
					}
					FIDCounter = (ushort)((vIDBytes[0] << 8) | vIDBytes[1]);
					vRequest.ID = FIDCounter;
					vQuestion = vRequest.Questions.Add();
					
					vQuestion.Name = Name;
					
					vQuestion.ResourceCode = ResourceCode;
					// Asks for signed data by setting the DO bit in an OPT record that advertises
					// a 4096-byte UDP payload.
					if (FUseSecurity)
					{
						vRequest.Extensions.Enabled = true;
						vRequest.Extensions.PayloadSize = 4096;
						vRequest.Extensions.DNSSECOK = true;
					}
					// The handler runs after the request is fully built but before it is
					// serialized, so any changes it makes are sent.
					DoSending(vRequest);
					System.IO.MemoryStream vStream = new System.IO.MemoryStream();
					
					try
					{
						vRequest.Write(vStream);
						int vSent = 0;
						byte[] vBuf = SBUtils.__Global.GetMemoryStreamBuffer(vStream);
						ec = (int)(FSocket.SendTo(vBuf, 0, (int)(vStream.Length), ref vSent, FSocket.Address, (ushort)(FSocket.Port)));
						vBuf = null;
						// A short send is treated as a failure and reported with the socket's
						// error code.
						if (vSent != vStream.Length)
							throw new SBSocket.EElSocketError(ec, "Socket error %d", ec);
					}
					finally
					{
						vObject = vStream;
						SBUtils.__Global.FreeAndNil(ref vObject);
					}
					byte[] vBuf2;
					int vReceived;
					while (true)
					{
						// Each wait lasts up to FTimeout ms. If the OnTimeout handler returns
						// true, the client waits again; otherwise a timeout error (10060) is
						// raised.
						while (true)
						{
							if (FSocket.CanReceive(FTimeout))
								break;
							if (!this.DoTimeout())
								throw new SBSocket.EElSocketError(10060, "Socket timed out");
						}
						// Each datagram is read into a 16384-byte buffer. Any larger datagram is
						// cut to this size.
						vBuf2 = new byte[16384];
						vReceived = 0;
						ec = (int)(FSocket.ReceiveFrom(ref vBuf2, 16384, ref vReceived, ref vAddress, ref vPort));
						if (vReceived == 0)
							throw new SBSocket.EElSocketError(ec, "Socket error %d", ec);
						// Datagrams that are too short to hold an ID, come from another address or
						// port, or carry a different ID are discarded, and the loop keeps waiting.
						if ((vReceived >= 2) && SameAddress(vAddress, FSocket.Address) && (vPort == (ushort)(FSocket.Port)) && ((ushort)(SBUtils.__Global.SwapUInt16(vBuf2, 0)) == vRequest.ID))
							break;
					}
					// The buffer is trimmed to the received length so the parser sees only the
					// datagram bytes.
					SBUtils.__Global.SetLength(ref vBuf2, vReceived);
					bool vDelResp;
					// If the caller passed no Response, one is created here and owned by this call
					// until it is returned.
					if (Response == null)
					{
						Response = new TElDNSMessage();
						vDelResp = true;
					}
					else
						vDelResp = false;
					try
					{
						Response.Read(vBuf2);
					}
					catch (Exception cye)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(cye))
							throw;
						// When parsing fails and the exception is not rethrown, a Response created
						// here is freed and set to null. A Response supplied by the caller is left
						// as the failed parse left it.
						if (vDelResp)
						{
							vObject = Response;
							SBUtils.__Global.FreeAndNil(ref vObject);
							Response = (TElDNSMessage)vObject;
						}
					}
					SBUtils.__Global.ReleaseArray(ref vBuf2);
				}
				finally
				{
					vObject = vRequest;
					SBUtils.__Global.FreeAndNil(ref vObject);
				}
			}
			finally
			{
				if (!(vActive))
					Deactivate();
			}
		}
		
		public bool Active
		{
			get
			{
				return GetActive();
			}
		}
		
		public string BoundAddress
		{
			get
			{
				return GetBoundAddress();
			}
		}
		
		public ushort BoundPort
		{
			get
			{
				return GetBoundPort();
			}
		}
		
		public bool UsingIPv6
		{
			get
			{
				return GetUsingIPv6();
			}
		}
		
		[Description("")]
		public string Address
		{
			get
			{
				return GetAddress();
			}
			set
			{
				SetAddress(value);
			}
		}
		
		[Description("")]
		public SBSocket.TElClientSocketBinding Binding
		{
			get
			{
				return GetBinding();
			}
			set
			{
				SetBinding(value);
			}
		}
		
		[Description("")]
		[DefaultValue(53)]
		public ushort Port
		{
			get
			{
				return GetPort();
			}
			set
			{
				SetPort(value);
			}
		}
		
		[DefaultValue(5000)]
		[Description("Represents the maximum amount of time in milliseconds in which the DNS client requests will wait for a response.")]
		public int Timeout
		{
			get
			{
				return FTimeout;
			}
			set
			{
				FTimeout = value;
			}
		}
		
		[DefaultValue(false)]
		[Description("Specifies whether IPv6 protocols family should be used.")]
		public bool UseIPv6
		{
			get
			{
				return GetUseIPv6();
			}
			set
			{
				SetUseIPv6(value);
			}
		}
		
		[DefaultValue(true)]
		[Description("Specifies whether a recursion should be requested.")]
		public bool UseRecursion
		{
			get
			{
				return FUseRecursion;
			}
			set
			{
				FUseRecursion = value;
			}
		}
		
		[DefaultValue(false)]
		[Description("Specifies if signed responses should be requested.")]
		public bool UseSecurity
		{
			get
			{
				return FUseSecurity;
			}
			set
			{
				FUseSecurity = value;
			}
		}
		
		[Description("Occurs when a request is ready to be sent. This is the right place to tune it up.")]
		public event TSBDNSClientSendingEvent OnSending
		{
			add
			{
				FOnSending += value;
			}
			remove
			{
				FOnSending -= value;
			}
		}
		
		[Description("Occurs when the client is timed out while waiting for a response.")]
		public event TSBDNSClientTimeoutEvent OnTimeout
		{
			add
			{
				FOnTimeout += value;
			}
			remove
			{
				FOnTimeout -= value;
			}
		}

		public virtual TElDNSClient.MetaClass GetMetaClass()
		{
			return TElDNSClient.MetaClass.fInstance;
		}
		
		public class MetaClass 
		{
			internal static readonly TElDNSClient.MetaClass fInstance;
			
			public MetaClass(): base()
			{
			}
			
			public static TElDNSClient.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public virtual System.Type ActualType
			{
				get
				{
					return typeof(TElDNSClient);
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElDNSClient.MetaClass();
			}
			
			public virtual object @new()
			{
				return new TElDNSClient();
			}
		}
	}
}
