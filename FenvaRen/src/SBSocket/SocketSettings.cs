/*
 * Holds socket buffer settings that can mirror onto an attached socket, and a component that sends
 * a series of port knocks to a host before a connection is made or after it ends.
 * TElSocketSettings takes its starting values from the socket it is given, or uses fixed defaults
 * when there is none; most of its setters store the value and then push it to that socket.
 * TElPortKnock parses comma-separated rule strings into two ordered lists of port and protocol
 * entries. On each Knock call it copies its SOCKS, web tunnel and binding settings onto one
 * internal TElSocket, then walks the chosen list in order, sending a one-byte UDP datagram or
 * starting a TCP connect for each entry. DNS events from the internal socket are raised again with
 * the component as sender.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using SBSocket;
using SBTypes;
using SBUtils;
using SBStringList;
using SBDNSSECTypes;

#endregion

namespace SBSocket
{

#region DTElSocketSettings

/// <summary>
/// Keeps its own copy of each setting, so values can be read and set with or without a socket
/// attached.
/// </summary>
[ComVisible(true)]
public class TElSocketSettings
{
	/// <summary>
	/// May be null. In that case the setters only store their values and nothing is forwarded.
	/// </summary>
	private TElSocket FSocket;
	/// <summary>
	/// Unlike the buffer and Nagle settings, this flag is only stored here and is never passed to
	/// FSocket.
	/// </summary>
	private bool FExpectHAProxyHeader;
	private bool FAutoAdjustBuffersSize;
	private int FMinBufferSize;
	private int FMaxBufferSize;
	private double FBuffersAdjustStep;
	private int FRecvBufferSize;
	private int FSendBufferSize;
	private bool FUseNagle;
	
	
	private bool GetAutoAdjustBuffersSize()

	{
		return FAutoAdjustBuffersSize;
	}

	/// <summary>
	/// Every forwarding setter follows this pattern: it updates the local copy first, then writes
	/// to the socket only if one was given to the constructor.
	/// </summary>
	void SetAutoAdjustBuffersSize(bool Value)
	{
		FAutoAdjustBuffersSize = Value;
		if (FSocket != null)
		{
			FSocket.AutoAdjustBuffersSize = Value;
		}
	}

	private int GetMinBufferSize()

	{
		return FMinBufferSize;
	}

	void SetMinBufferSize(int Value)
	{
		FMinBufferSize = Value;
		if (FSocket != null)
		{
			FSocket.MinBufferSize = Value;
		}
	}

	private int GetMaxBufferSize()

	{
		return FMaxBufferSize;
	}

	void SetMaxBufferSize(int Value)
	{
		FMaxBufferSize = Value;
		if (FSocket != null)
		{
			FSocket.MaxBufferSize = Value;
		}
	}

	private double GetBuffersAdjustStep()

	{
		return FBuffersAdjustStep;
	}

	void SetBuffersAdjustStep(double Value)
	{
		FBuffersAdjustStep = Value;
		if (FSocket != null)
		{
			FSocket.BuffersAdjustStep = Value;
		}
	}

	private int GetSendBufferSize()

	{
		return FSendBufferSize;
	}

	void SetSendBufferSize(int Value)
	{
		FSendBufferSize = Value;
		if (FSocket != null)
		{
			FSocket.SendBufferSize = Value;
		}
	}

	private int GetRecvBufferSize()

	{
		return FRecvBufferSize;
	}

	void SetRecvBufferSize(int Value)
	{
		FRecvBufferSize = Value;
		if (FSocket != null)
		{
			FSocket.RecvBufferSize = Value;
		}
	}

	private bool GetUseNagle()

	{
		return FUseNagle;
	}

	/// <summary>
	/// Nagle is pushed through the socket's IntSetUseNagle method rather than through a property
	/// assignment.
	/// </summary>
	void SetUseNagle(bool Value)
	{
		FUseNagle = Value;
		if (FSocket != null)
		{
			FSocket.IntSetUseNagle(Value);
		}
	}

	// constructors and desctructors region
	
	public TElSocketSettings(TElSocket Socket)
	{
		// With a socket, the buffer settings start as that socket's current values, so reading a
		// property before setting it matches the socket.
		FSocket = Socket;
		if (FSocket != null)
		{
			FAutoAdjustBuffersSize = FSocket.AutoAdjustBuffersSize;
			FMinBufferSize = FSocket.MinBufferSize;
			FMaxBufferSize = FSocket.MaxBufferSize;
			FBuffersAdjustStep = FSocket.BuffersAdjustStep;
			FRecvBufferSize = FSocket.RecvBufferSize;
			FSendBufferSize = FSocket.SendBufferSize;
		}
		else
		{
			// Without a socket, the defaults are a minimum of 8192, a maximum of 512 * 1024 =
			// 524288, a step of 0.15, and both buffer sizes 0.
			FAutoAdjustBuffersSize = false;
			FMinBufferSize = 8192;
			FMaxBufferSize = 512 * 1024;
			FBuffersAdjustStep = 0.15;
			FRecvBufferSize = 0;
			FSendBufferSize = 0;
		}
	}

	public bool AutoAdjustBuffersSize
	{
		get { return GetAutoAdjustBuffersSize(); }
		set { SetAutoAdjustBuffersSize(value); }
	}

	public int MinBufferSize
	{
		get { return GetMinBufferSize(); }
		set { SetMinBufferSize(value); }
	}

	public int MaxBufferSize
	{
		get { return GetMaxBufferSize(); }
		set { SetMaxBufferSize(value); }
	}

	public double BuffersAdjustStep
	{
      get { return GetBuffersAdjustStep(); }
      set { SetBuffersAdjustStep(value); }
    }

	public int SendBufferSize
	{
		get { return GetSendBufferSize(); }
		set { SetSendBufferSize(value); }
	}

	public int RecvBufferSize
	{
		get { return GetRecvBufferSize(); }
		set { SetRecvBufferSize(value); }
	}

	public bool UseNagle
	{
		get { return GetUseNagle(); }
		set { SetUseNagle(value); }
	}

	public bool ExpectHAProxyHeader
	{
		get { return FExpectHAProxyHeader; }
		set { FExpectHAProxyHeader = value; }
	}


}

#endregion DTElSocketSettings

}

namespace SBPortKnock
{

#region Global Unit Stuff

/// <summary>
/// Holds the message text used by the setters when a knock rule string fails to parse.
/// </summary>
[ComVisible(true)]
public class __Global
{
  // constants
  internal const string SErrorParsingKnockRules = "Error occured when trying to parse the knock rule";
}

#endregion Global Unit Stuff

#region External Unit "SBPortKnock" Static Class
/// <summary>
/// Has no members of its own; it only inherits the constant from __Global.
/// </summary>
[ComVisible(true)]
public class Unit : __Global
{
}
#endregion Unit "SBPortKnock" Static Class

/// <summary>
/// Each constructor passes its arguments unchanged to the matching ESecureBlackboxError
/// constructor.
/// </summary>
[ComVisible(true)]
public class EElPortKnockError :  ESecureBlackboxError
{
  #region Constructors / Destructors

  public EElPortKnockError(string AMessage) : base (AMessage) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessage) : base (AErrorCode, AMessage) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
  {
  }
  
  public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
  {
  }
  
  #endregion // Constructors / Destructors
}

/// <summary>
/// One knock target. Protocol is 1 for UDP and 0 for TCP, as set by ParseRuleString and tested in
/// Knock.
/// </summary>
internal class TElPortKnockEntry 
{

	#region Variables
	protected internal int Port;
	protected internal int Protocol;
	#endregion // Variables

	#region Constructors and Destructors
	public TElPortKnockEntry()
	{
	}
	#endregion // Constructors and Destructors
}

/// <summary>
/// A component that sends knock sequences over an internal socket, routing them through SOCKS or a
/// web tunnel when configured.
/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
[ToolboxItem(true)]
[ComVisible(true)]
public class TElPortKnock : TSBControlBase
{
#region Variables
	/// <summary>
	/// Created in the constructor and reused for every knock. Its proxy settings are overwritten at
	/// the start of each Knock call.
	/// </summary>
	protected TElSocket FSocket;
    protected string FAddress;
    /// <summary>
    /// Filled from BeforeConnectRules. FAfterList is filled from AfterDisconnectRules, and each
    /// list keeps the order the rules were written in.
    /// </summary>
    protected ArrayList FBeforeList;
    protected ArrayList FAfterList;
    /// <summary>
    /// Keeps the rule text exactly as it was assigned, including text that failed to parse.
    /// </summary>
    protected string FBeforeConnectRules;
    protected string FAfterDisconnectRules;

    /// <summary>
    /// Owned by this component. SetSocketBinding copies into it, and Knock hands this same object
    /// to the socket.
    /// </summary>
    protected TElClientSocketBinding FSocketBinding;
	protected TSBDNSKeyNeededEvent FOnDNSKeyNeeded;
	protected TSBDNSKeyValidateEvent FOnDNSKeyValidate;
    protected TSBDNSResolveEvent FOnDNSResolve;
  
	// of for socks/web tunneling
	protected int FSocksAuthentication;
	protected string FSocksPassword;
	protected int FSocksPort;
	protected bool FSocksResolveAddress;
	protected string FSocksServer;
	protected string FSocksUserCode;
	protected int FSocksVersion;
	protected bool FUseSocks;
	protected bool FSocksUseIPv6;
	protected bool FUseWebTunneling;
	protected string FWebTunnelAddress;
	protected int FWebTunnelAuthentication;
	protected string FWebTunnelPassword;
	protected int FWebTunnelPort;
	protected string FWebTunnelUserId;
	protected TElStringList FWebTunnelRequestHeaders;
	protected TElStringList FWebTunnelResponseHeaders;
    protected string FWebTunnelResponseBody;
	/// <summary>
	/// Set to 0 before each knock and read back from the socket afterwards, so it reflects the last
	/// knock that was attempted.
	/// </summary>
	protected int FProxyResult; // end of socks/web tunneling


#endregion Variables

#region Property Access Methods

    /// <summary>
    /// The IPv6 properties have no field here; they read and write the internal socket directly.
    /// </summary>
    protected bool GetUseIPv6()
	{
		return FSocket.UseIPv6;
	}
	
    protected bool GetUsingIPv6()
	{
		return FSocket.UsingIPv6;
	}

    protected void SetUseIPv6( bool Value)
	{
		FSocket.UseIPv6 = Value;
	}

    protected TElDNSSettings GetDNS()
	{
		return FSocket.DNS;
	}

    /// <summary>
    /// Copies into the socket's existing DNS settings object through Assign instead of replacing
    /// the reference.
    /// </summary>
    protected void SetDNS( TElDNSSettings AValue)
	{
      FSocket.DNS.Assign(AValue);
	}

    //implementing additional methods

    protected void SetUseSocks( bool Value)
	{
      // SOCKS and web tunneling exclude each other. Turning one on clears the other through its
      // property, while turning one off leaves the other unchanged.
      this.FUseSocks = Value;
      if (Value)
      	this.UseWebTunneling = false;
	}
	
	
    protected void SetUseWebTunneling( bool Value)
	{
      this.FUseWebTunneling = Value;
      if (Value)
      	this.UseSocks = false;		
	}

    /// <summary>
    /// Copies the values through Assign, so the caller keeps ownership of Value and the field keeps
    /// the same object.
    /// </summary>
    protected void SetSocketBinding( TElClientSocketBinding Value) 
    {
      this.FSocketBinding.Assign(Value);
    }

    #endregion Property Access Methods

    // instance methods
	#region Event dispatchers

    protected void HandleDNSKeyNeeded( System.Object  Sender, string Owner, ushort KeyTag, byte Algorithm, ref TElDNSPublicKeyRecord Key,
        ref bool ReleaseKey) 
    {
      // Raised again with this component as sender; the socket's Sender is dropped. Without a
      // subscriber, Key and ReleaseKey stay as the socket passed them.
      if (FOnDNSKeyNeeded != null)
        FOnDNSKeyNeeded(this, Owner, KeyTag, Algorithm, ref Key, ref ReleaseKey);
    }

    protected void HandleDNSKeyValidate( System.Object  Sender, TElDNSPublicKeyRecord Key, ref bool Valid) 
    {
      // Unlike the other two handlers, a missing subscriber is not ignored here. Any key
      // validation request then throws error 42832 instead of leaving Valid unchanged.
      if (FOnDNSKeyValidate != null)
        FOnDNSKeyValidate(this, Key, ref Valid);
      else
        throw new EElPortKnockError(42832, "DNS key validation handler is not assigned. Please handle the OnDNSKeyValidate event and implement proper key validation code there.");
    }

    /// <summary>
    /// Forwards the resolve result unchanged and does nothing when no handler is attached.
    /// </summary>
    protected void HandleDNSResolve( System.Object  Sender, string HostName, TElDNSResourceRecordSet Response, int aResult, Byte SecurityStatus) 
    {
      if (FOnDNSResolve != null)
        FOnDNSResolve(this, HostName, Response, aResult, SecurityStatus);
    }
	#endregion


	#region Other utility functions	
	/// <summary>
	/// Parses rules such as "7000, 8000:udp,9000:TCP" into (7000,TCP), (8000,UDP), (9000,TCP). It
	/// returns false on a colon entry whose port fails to parse, or whose suffix is neither udp nor
	/// tcp (for example "8000:icmp"). With AddTo null it only validates.
	/// </summary>
	protected  static bool ParseRuleString( string value, bool After, TElPortKnock AddTo)
	{
		int ErrCode = 0; 
		int K = 0;
		bool Result;
		Result = false;
      // The target list is cleared first, so parsing replaces the old entries instead of appending
      // to them. On failure, the entries parsed before the bad one remain in the list.
      if (AddTo != null)
        AddTo.ClearPorts(After);
      // A null split result adds nothing and still returns true, leaving an empty list.
      string[] Parts = SBStrUtils.__Global.StringSplit(value, ',');
      if (Parts != null)
      foreach (string prt in Parts)
      {
      	string PortStr = SBStrUtils.__Global.StringTrim(prt);
      	int ColonPos = SBStrUtils.__Global.StringIndexOf(PortStr, ':');
        // A bare entry that Val cannot parse (ErrCode nonzero) is skipped silently, so "abc,7000"
        // is accepted and yields only 7000.
        if (ColonPos < 0)
        {
          SBUtils.__Global.Val(PortStr, ref K, ref ErrCode);
          if (ErrCode == 0)
          {
            if (AddTo != null) AddTo.AddPort(K, 0, After);
          }
        }
        else
        {
          // The port is the text before the first colon.
          SBUtils.__Global.Val(SBStrUtils.__Global.StringSubstring(PortStr, 0, ColonPos - 0), ref K, ref ErrCode);
          // Only the whole entry was trimmed, so "8000: udp" keeps the space in its protocol text
          // and is rejected.
          string Prot = PortStr.Substring( ColonPos + 1, PortStr.Length - ColonPos - 1).ToLower(CultureInfo.InvariantCulture);
          if (ErrCode == 0)
          {
            if (Prot == "udp")
              {if (AddTo != null) AddTo.AddPort(K, 1, After);}
            else if (Prot == "tcp")
              {if (AddTo != null) AddTo.AddPort(K, 0, After);}
            else
              return Result;
          }
          else return Result;
      }
      }
      // Reached only when no colon entry was rejected. Port 0 passes here but is dropped later by
      // AddPort.
      return true;
	}

    /// <summary>
    /// The string is stored before parsing. After a failure, the property returns the rejected text
    /// while the list holds a partial parse.
    /// </summary>
    protected void SetBeforeConnectRules( string value)
	{
		FBeforeConnectRules = value;
		if (!ParseRuleString(value, false, this))
		throw new EElPortKnockError(__Global.SErrorParsingKnockRules);
	}

    protected void SetAfterDisconnectRules( string value)
	{
		FAfterDisconnectRules = value;
		if ( !ParseRuleString(value, true, this) )
		throw new EElPortKnockError(__Global.SErrorParsingKnockRules);		
	}
	
    /// <summary>
    /// Port 0 is ignored, so a rule of "0" produces no knock. Any other integer, negative ones
    /// included, is stored as given.
    /// </summary>
    protected void AddPort( int Port,  int Protocol, bool AddToCloseList)
	{
		ArrayList L;
		if (Port == 0)
			return;
      if (AddToCloseList)
        L = FAfterList;
      else
        L = FBeforeList;
      TElPortKnockEntry o = new TElPortKnockEntry();
      o.Port = Port;
      o.Protocol = Protocol;
      L.Add( o );		
	}

    /// <summary>
    /// Each slot is set to null and its entry freed before Clear. The guard skips the do-while loop
    /// for an empty list, where tmpStep is -1.
    /// </summary>
    protected void ClearPorts(bool KnockToClose)
	{
		ArrayList List;
		if (KnockToClose)
			List = FAfterList;
		else
			List = FBeforeList;
		int tmpStep = List.Count - 1;
		int I = 0;
		if (I <= tmpStep) do
		{
			
		  TElPortKnockEntry entry = List[I] as TElPortKnockEntry;
      List[I] = null;
      object temp = entry;
          SBUtils.__Global.FreeAndNil(ref temp);
          entry = (TElPortKnockEntry)temp;

          I++;
		}
		while (I != tmpStep + 1);
      List.Clear();
	}

    #endregion

    #region Public Methods
    // CONSTRUCTOR / DESTRUCTOR
    public TElPortKnock(TSBComponentBase AOwner)
    {
      FBeforeList = new ArrayList();
      FAfterList = new ArrayList();

      FSocket = new TElSocket();
      FSocket.OnDNSKeyNeeded += HandleDNSKeyNeeded;
      FSocket.OnDNSKeyValidate += HandleDNSKeyValidate;
      FSocket.OnDNSResolve += HandleDNSResolve;
      
      FUseSocks = false;
      FSocksPort = 1080;
      FSocksUserCode = "";
      FSocksPassword = "";
      FSocksVersion = 1;
      FWebTunnelPort = 3128;
      FProxyResult = 0;
      FWebTunnelResponseBody = "";
      
      FSocketBinding = new TElClientSocketBinding();
      FWebTunnelRequestHeaders = new TElStringList();
      FWebTunnelResponseHeaders = new TElStringList();
    }

    public TElPortKnock() : this(null)
    {
    }

    /// <summary>
    /// Both entry lists are emptied and their entries freed before the lists themselves are freed.
    /// After that the socket, the header lists and the binding are released, and base.Destroy runs
    /// last.
    /// </summary>
    public override void Destroy()
    {
      TElPortKnock self = this;
        //now let all other stuff die
		self.ClearPorts(true);
        self.ClearPorts(false);
        object temp = FBeforeList;
        SBUtils.__Global.FreeAndNil(ref temp);
        FBeforeList = (ArrayList)temp;
        
        temp = FAfterList;
        SBUtils.__Global.FreeAndNil(ref temp);
        FAfterList = (ArrayList)temp;
        
        temp = FSocket;
        SBUtils.__Global.FreeAndNil(ref temp);
        FSocket = (TElSocket)temp;
        
        temp = FWebTunnelRequestHeaders;
        SBUtils.__Global.FreeAndNil(ref temp);
        FWebTunnelRequestHeaders = (TElStringList)temp;
        
        temp = FWebTunnelResponseHeaders;
        SBUtils.__Global.FreeAndNil(ref temp);
        FWebTunnelResponseHeaders = (TElStringList)temp;
        
        temp = FSocketBinding;
        SBUtils.__Global.FreeAndNil(ref temp);
        FSocketBinding = (TElClientSocketBinding)temp;
  
	  base.Destroy();
    }

    // utility methods
    public static bool TestRuleString( string RuleString)
    {
      // Runs the same grammar as the rule setters but passes no component, so nothing is stored
      // and only the result is returned.
      return ParseRuleString(RuleString, false, null);
    }

    // engine methods

    public void Knock( string ConnectionAddress, bool KnockToClose)
    {
		// Failed knocks are not retried. The first socket error stops the sequence and leaves the
		// remaining entries unsent.
		TElPortKnock self = this;
		int I = 0; // counter
		int Sent = 0;
        byte[] Buf = null;
		ArrayList KLst;

		if (KnockToClose)
			KLst = FAfterList;
		else
			KLst = FBeforeList;

		string LAddr;
		// A non-empty Address property overrides the address passed in. For example, Address "gw"
		// with argument "host" knocks on "gw".
		if (!SBStrUtils.__Global.StringIsEmpty(FAddress))
			LAddr = FAddress;
		else
			LAddr = ConnectionAddress;

		// These are copied on every call, so proxy changes made between calls take effect at the
		// next Knock. Any values set directly on InternalSocket are overwritten.
		FSocket.UseSocks = self.UseSocks;
		FSocket.SocksAuthentication = self.SocksAuthentication;
		FSocket.SocksPassword = self.SocksPassword;
		FSocket.SocksUserCode = self.SocksUserCode;
		FSocket.SocksPort = self.SocksPort;
		FSocket.SocksResolveAddress = self.SocksResolveAddress;
		FSocket.SocksServer = self.SocksServer;
		FSocket.SocksPort = self.SocksPort;
		FSocket.SocksVersion = self.SocksVersion;
    FSocket.SocksUseIPv6 = FSocksUseIPv6;
		FSocket.UseWebTunneling = self.UseWebTunneling;
		FSocket.WebTunnelAddress = self.WebTunnelAddress;
		FSocket.WebTunnelPort = self.WebTunnelPort;
		FSocket.WebTunnelAuthentication = self.WebTunnelAuthentication;
		FSocket.WebTunnelUserId = self.WebTunnelUserId;
		FSocket.WebTunnelPassword = self.WebTunnelPassword;
		FSocket.WebTunnelRequestHeaders.Assign(self.WebTunnelRequestHeaders);
		// The binding object itself is handed over, not a copy, so the socket shares SocketBinding
		// with this component.
		FSocket.OutgoingLocalBinding = self.SocketBinding;
		
		// Entries are visited in rule order. An empty list sends nothing because the guard skips
		// the loop.
		int tmpStep = KLst.Count - 1;
		if (I <= tmpStep) do
		{
          TElPortKnockEntry Entry = KLst[I] as TElPortKnockEntry;
			FProxyResult = 0;
			// The port and socket type are set per entry, so TCP and UDP knocks can be mixed in
			// one sequence.
			FSocket.Port = Entry.Port;
			FSocket.SocketType = Entry.Protocol;
			try
			{
				try
				{
					// For UDP, the socket is bound, sends a one-byte buffer to the port, and is
					// closed again.
					if ( Entry.Protocol == 1 )
					{
						FSocket.Bind(true);
						SBUtils.__Global.SetLength(ref Buf, 1);
						FSocket.SendTo(Buf, 0, 1, ref Sent, LAddr, (ushort)Entry.Port);
						FSocket.Close(true);
					}
					else
					{
						// For TCP, a connect is started and the socket is shut down and closed
						// right after. No wait for the connection to complete appears here.
						FSocket.Address = LAddr;
						FSocket.StartAsyncConnect();
	                    FSocket.ShutdownSocket(TElShutdownDirection.sdSendAndReceive);
						FSocket.Close(true);
					}
				}
				finally
				{
					// This runs even when the knock throws, so ProxyResult and the tunnel response
					// reflect the failing entry.
					FProxyResult = FSocket.ProxyResult;
					FWebTunnelResponseHeaders.Assign(FSocket.WebTunnelResponseHeaders);
					FWebTunnelResponseBody = FSocket.WebTunnelResponseBody;
				}
			}
			catch (EElSocketError E)
			{
				throw new EElPortKnockError(E.ErrorCode, E.Message);
			}
              I++;
			}
		while (I != tmpStep + 1);
    }

    #endregion Public Methods

    #region Properties

    #region Run-Time Only

    /// <summary>
    /// Read live from the internal socket.
    /// </summary>
    [Browsable(false)]
    public bool UsingIPv6
    {
      get
      {
        return GetUsingIPv6();
      }
    }

    /// <summary>
    /// Changes made here to proxy or tunnel settings are replaced on the next Knock, which copies
    /// this component's values over them.
    /// </summary>
    [Browsable(false)]
    public TElSocket InternalSocket
    {
      get 
      { 
        return FSocket; 
      }
    }

    /// <summary>
    /// When empty, Knock uses its ConnectionAddress argument instead.
    /// </summary>
    public string Address
    {
      get 
      { 
        return FAddress; 
      }
      set
      {
        FAddress = value;
      }
    }

    /// <summary>
    /// Assigning parses at once and throws EElPortKnockError on bad rules. The getter returns the
    /// text last assigned.
    /// </summary>
    public string BeforeConnectRules
    {
      get 
      { 
        return FBeforeConnectRules; 
      }
      set
      {
        TElPortKnock self = this;
        self.SetBeforeConnectRules(value);
      }
    }

    public string AfterDisconnectRules
    {
      get 
      { 
        return FAfterDisconnectRules; 
      }
      set
      {
        TElPortKnock self = this;
        self.SetAfterDisconnectRules(value);
      }
    }

    /// <summary>
    /// The result from the last knock attempted. It is 0 before any knock.
    /// </summary>
    public int ProxyResult
    {
      get 
      { 
        return FProxyResult; 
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

    //implementing the additional methods

    public bool UseIPv6
    {
      get 
      { 
        return GetUseIPv6(); 
      }
      set
      {
        TElPortKnock self = this;
        self.SetUseIPv6(value);
      }
    }

    /// <summary>
    /// The setter also turns off UseWebTunneling when set to true.
    /// </summary>
    public bool UseSocks
    {
      get 
      { 
        return FUseSocks; 
      }
      set
      {
        TElPortKnock self = this;
        self.SetUseSocks(value);
      }
    }
      
    /// <summary>
    /// The getter returns the socket's live settings object. The setter copies the given settings
    /// into it.
    /// </summary>
    public TElDNSSettings DNS
    {
      get 
      { 
        TElPortKnock self = this;
        return self.GetDNS();
      }
      set
      {
        TElPortKnock self = this;
        self.SetDNS(value);
      }
    }
      
    /// <summary>
    /// The setter also turns off UseSocks when set to true.
    /// </summary>
    public bool UseWebTunneling
    {
      get 
      { 
        return FUseWebTunneling; 
      }
      set
      {
        TElPortKnock self = this;
        self.SetUseWebTunneling(value);
      }
    }
      
    public string WebTunnelAddress
    {
      get 
      { 
        return FWebTunnelAddress; 
      }
      set
      {
        FWebTunnelAddress = value;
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
    /// Read-only reference; callers edit its contents, which Knock copies to the socket on every
    /// call.
    /// </summary>
    public TElStringList WebTunnelRequestHeaders
    {
      get 
      { 
        return FWebTunnelRequestHeaders; 
      }
    }
      
    /// <summary>
    /// Refilled from the socket after each knock attempt, so it holds the headers from the last
    /// entry tried.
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
    /// The setter copies into the owned object instead of replacing it.
    /// </summary>
    public TElClientSocketBinding SocketBinding
    {
      get 
      { 
        return FSocketBinding; 
      }
      set
      {
        TElPortKnock self = this;
        self.SetSocketBinding(value);
      }
    }

    #endregion Run-Time Only

    #endregion // Published

    #region Events
    /// <summary>
    /// Handlers are combined into the field that HandleDNSKeyNeeded checks. The other two events
    /// use their own fields the same way.
    /// </summary>
    public event TSBDNSKeyNeededEvent OnDNSKeyNeeded 
    {
        add
        {
            FOnDNSKeyNeeded = (TSBDNSKeyNeededEvent)Delegate.Combine(FOnDNSKeyNeeded, value);
        }
        remove
        {
            FOnDNSKeyNeeded = (TSBDNSKeyNeededEvent)Delegate.Remove(FOnDNSKeyNeeded, value);
        }
    }

    public event TSBDNSKeyValidateEvent OnDNSKeyValidate 
    {
        add
        {
            FOnDNSKeyValidate = (TSBDNSKeyValidateEvent)Delegate.Combine(FOnDNSKeyValidate, value);
        }
        remove
        {
            FOnDNSKeyValidate = (TSBDNSKeyValidateEvent)Delegate.Remove(FOnDNSKeyValidate, value);
        }
    }

    public event TSBDNSResolveEvent OnDNSResolve 
    {
        add
        {
            FOnDNSResolve = (TSBDNSResolveEvent)Delegate.Combine(FOnDNSResolve, value);
        }
        remove
        {
            FOnDNSResolve = (TSBDNSResolveEvent)Delegate.Remove(FOnDNSResolve, value);
        }
    }
    #endregion
}

}
