/*
 * Keeps a list of SSH tunnels that belong to one SSH class, the connections opened through each
 * tunnel, and the SSH error type. Membership is two-way: adding a tunnel to a list sets the
 * tunnel's back-reference, and assigning a tunnel's TunnelList removes it from the old list and
 * adds it to the new one. A tunnel opens through its list's SSH class, and only after checking
 * that the class is present and active. Opening, closing and signalling all run between
 * WaitToWrite and Done on that class's shared resource. Connection events go to their handlers,
 * and a connection's close is reported to its tunnel first.
 */
using SBUtils;
using SBSSHCommon;
using System;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Globalization;

namespace SBSSHCommon {
/// <summary>
/// Ordered tunnel collection. Tunnels reach the SSH class through FSSHClass when they open, but
/// nothing in this class assigns that field.
/// </summary>
[ToolboxItem(true), ComVisible(true)]
public class TElSSHTunnelList : TSBControlBase
{
    /// <summary>
    /// Holds tunnels in insertion order. Add refuses an entry that is already present, so each
    /// tunnel, and at most one null, appears once.
    /// </summary>
    protected internal ArrayList FList = new ArrayList();
    protected internal TElSSHClass FSSHClass = null;

    protected internal int GetCount() 
    {
        return FList.Count;
    }

    /// <summary>
    /// Returns -1 for a tunnel already in the list, otherwise the index ArrayList.Add gives it. Add
    /// only sets the tunnel's back-reference and does not take it off another list; SetTunnelList
    /// does that first.
    /// </summary>
    protected internal int Add(TElCustomSSHTunnel Tunnel) 
    {
        if (FList.IndexOf(Tunnel) >= 0)
        {
            int Result = -1;
            return Result;
        }
        if (Tunnel != null)
        {
            Tunnel.FTunnelList = this;
        }
        return FList.Add(Tunnel);
    }

    /// <summary>
    /// Only removes the entry; the tunnel's FTunnelList still points here. An index outside the
    /// list makes ArrayList.RemoveAt throw.
    /// </summary>
    protected internal void Remove(int Index) 
    {
        FList.RemoveAt(Index);
    }

    /// <summary>
    /// Removes the first matching entry and does nothing if the tunnel is absent. The tunnel's
    /// back-reference is left as is, so SetTunnelList clears it itself.
    /// </summary>
    protected internal void Remove(TElCustomSSHTunnel Tunnel) 
    {
        FList.Remove(
            Tunnel);
    }

    /// <summary>
    /// An index at or past Count gives null instead of throwing. A negative index still reaches the
    /// ArrayList and throws.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public TElCustomSSHTunnel GetTunnels(int Index) 
    {
        TElCustomSSHTunnel Result;
        if (Index >= FList.Count)
            Result = null;
        else Result = FList[Index] as TElCustomSSHTunnel;
        return Result;
    }

    public TElSSHTunnelList(System.ComponentModel.Component AOwner) : base()
    {
        FDisposed = false;
    }

	public TElSSHTunnelList() : this((System.ComponentModel.Component)null)
	{
	}

	/// <summary>
	/// Detaches every tunnel before freeing the list. Setting TunnelList to null runs
	/// SetTunnelList, which removes that tunnel from FList, so the loop walks from the end to keep
	/// the remaining indices valid. With 3 tunnels, tmp1 is 2 and it visits indices 2, 1 and 0. An
	/// empty list gives tmp1 = -1, and the loop body never runs.
	/// </summary>
	public override void Destroy() 
    {
        int tmp1 = FList.Count - 1;
        int i = 0;
        if (i <= tmp1) do 
        {
            (FList[tmp1 - i] as TElCustomSSHTunnel).TunnelList = null;
            ++i;
        } while (i != tmp1 + 1);

        base.Destroy();
        // FreeAndNil takes an object by ref, so the field goes through a local and is cast back
        // afterwards.
        object tmpRefParam5 = FList;
        SBUtils.__Global.FreeAndNil(ref tmpRefParam5);
        FList = (ArrayList)tmpRefParam5;
    }

    
    /// <summary>
    /// Returns the first tunnel whose kind matches the lower-cased type: "shell" and "command"
    /// match by class alone, and "subsystem" also needs Subsystem to equal the lower-cased name.
    /// The stored Subsystem is compared as is, so only a lower-case stored name can match. Any
    /// other type string, or no match, returns null.
    /// </summary>
    public TElCustomSSHTunnel FindTunnel(string SubSystemType, string SubSystemName) 
    {
        TElCustomSSHTunnel Result = null;
        string stype = SubSystemType.ToLower(CultureInfo.InvariantCulture);
        string sname = SubSystemName.ToLower(CultureInfo.InvariantCulture);
        int tmp1 = FList.Count - 1;
        int i = 0;
        if (i <= tmp1) do 
        {
            // && binds tighter than ||, so the three clauses are separate and the name test
            // belongs only to the subsystem clause.
            if (stype == "shell" && ((FList[i] as TElCustomSSHTunnel) is TElShellSSHTunnel) || 
                stype == "command" && ((FList[i] as TElCustomSSHTunnel) is TElCommandSSHTunnel) ||
                (stype == "subsystem" && ((FList[i] as TElCustomSSHTunnel) is TElSubsystemSSHTunnel) &&
                (FList[i] as TElSubsystemSSHTunnel).Subsystem == sname))
            {
                Result = FList[i] as TElCustomSSHTunnel;
                break;
            }
            ++i;
        } while (i != tmp1 + 1);

        return Result;
    }

    public TElSSHClass SSHClass 
    {
        get { return FSSHClass; }
    }

    /// <summary>
    /// IndexerName makes the indexer's property name Tunnels instead of Item.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Tunnels")]
    public TElCustomSSHTunnel this[int Index] 
    {
        get {  return GetTunnels(Index);}
    }

    public int Count 
    {
        get { return GetCount(); }
    }
}
}

namespace SBSSHCommon {
 /// <summary>
 /// Base for tunnel kinds. It holds the connections opened through it, the open, close and error
 /// handlers, and the back-reference to its list, which is also the route to the SSH class.
 /// </summary>
 [ToolboxItem(false), ComVisible(true)]
public class TElCustomSSHTunnel : TSBControlBase
{
    protected internal TTunnelEvent FOnOpen = null;
    protected internal TTunnelEvent FOnClose = null;
    protected internal TTunnelErrorEvent FOnError = null;
    /// <summary>
    /// Filled by AddConnection. Destroy frees every connection still in it.
    /// </summary>
    protected internal ArrayList FConnections = new ArrayList();
    /// <summary>
    /// Only stored and exposed here.
    /// </summary>
    protected internal bool FAutoOpen = true;
    protected internal TElSSHTunnelList FTunnelList = null;

    protected System.Collections.ArrayList GetConnectionsInt() 
    {
        return FConnections;
    }

    /// <summary>
    /// Replaces the list object itself. ConnectionsList returns this same live list, so changes
    /// made through it show up in ConnectionCount and the indexer.
    /// </summary>
    protected void SetConnectionsInt(System.Collections.ArrayList Value) 
    {
        FConnections = Value;
    }

    protected internal int GetConnectionCount() 
    {
        return FConnections.Count;
    }

    /// <summary>
    /// Same rule as GetTunnels: an index past the end gives null, and a negative one throws.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public TElSSHTunnelConnection GetConnectionsIntPrp(int Index) 
    {
        TElSSHTunnelConnection Result;
        if (Index >= FConnections.Count)
            Result = null;
        else Result = FConnections[Index] as TElSSHTunnelConnection;
        return Result;
    }

    /// <summary>
    /// Keeps both sides in step. Assigning the current list is a no-op, so the tunnel is not added
    /// twice. Moving takes it off the old list before adding it to the new one. Assigning null
    /// removes it and clears the field.
    /// </summary>
    protected internal void SetTunnelList(TElSSHTunnelList Value) 
    {
        if (Value == FTunnelList)
            return;
            
        if (Value != null && FTunnelList != null)
        {
            FTunnelList.Remove(this);
            FTunnelList = Value;
            Value.Add(this);
        }
        else if (Value != null && FTunnelList == null)
        {
            FTunnelList = Value;
            Value.Add(this);
        }
        else if (Value == null && FTunnelList != null)
        {
            FTunnelList.Remove(this);
            FTunnelList = null;
        }
    }

    /// <summary>
    /// Hands the tunnel to the SSH class's ConnectTunnel. Open calls this with the lock held and
    /// passes only Data, so Params stays null unless an override supplies it. Needs FTunnelList and
    /// its FSSHClass to be non-null.
    /// </summary>
    protected internal virtual void InternalOpen(object Data, SBSSHCommon.TElCustomSSHTunnelParams Params = null) 
    {
        FTunnelList.FSSHClass.ConnectTunnel(this, Data, Params);
    }

    /// <summary>
    /// Tells the SSH class about the new connection before the user's OnOpen handler runs. Without
    /// a list or SSH class, the first line throws NullReferenceException.
    /// </summary>
    public void DoOpen(TElSSHTunnelConnection Connection) 
    {
        FTunnelList.FSSHClass.DoTunnelOpen(Connection);
        if (FOnOpen != null)
            FOnOpen(this, Connection);
    }

    public void DoClose(TElSSHTunnelConnection Connection) 
    {
        if (FOnClose != null)
            FOnClose(this, Connection);
    }

    /// <summary>
    /// Open raises 701 when the tunnel has no list or SSH class, and 702 when that class is not
    /// active. Nothing is thrown, and with no handler the error is silently dropped.
    /// </summary>
    public void DoError(int Error, object Data) 
    {
        if (FOnError != null)
            FOnError(this, Error, Data);
    }

	public TElCustomSSHTunnel(System.ComponentModel.Component AOwner) : base()
	{
	    FDisposed = false;
	}
	
	public TElCustomSSHTunnel() : this((System.ComponentModel.Component)null)
	{
	}

	/// <summary>
	/// Leaves its list first, then frees each connection. Each connection is removed from the front
	/// before it is freed, so the loop shrinks the list on every pass. Null entries are removed
	/// without being freed. A connection's own Destroy removes it from its parent's FChannels, not
	/// from this list.
	/// </summary>
	public override void Destroy() 
    {
        TunnelList = null;
        while (FConnections.Count > 0) 
        {
            TElSSHTunnelConnection C = FConnections[0] as TElSSHTunnelConnection;
            FConnections.RemoveAt(0);
            if (C != null) 
            {
               object tmpRefParam2 = C;
               SBUtils.__Global.FreeAndNil(ref tmpRefParam2);
               C = (TElSSHTunnelConnection)tmpRefParam2;
            }
        }

        object tmpRefParam3 = FConnections;
        SBUtils.__Global.FreeAndNil(ref tmpRefParam3);
        FConnections = (ArrayList)tmpRefParam3;
        
        base.Destroy();
	}


    public void AddConnection(TElSSHTunnelConnection Conn) 
    {
        FConnections.Add(Conn);
    }

    public void RemoveConnection(TElSSHTunnelConnection Conn) 
    {
        FConnections.Remove(Conn);
    }

    /// <summary>
    /// Reports a missing list or SSH class, or an inactive SSH class, through DoError and returns
    /// without opening. Otherwise InternalOpen runs between WaitToWrite and Done, and the finally
    /// block calls Done even if InternalOpen throws.
    /// </summary>
    public void Open(object Data = null) 
    {
        if (FTunnelList == null || FTunnelList.FSSHClass == null)
        {
            DoError(701, Data);
            return;
        }
        if (FTunnelList != null && FTunnelList.FSSHClass != null && !FTunnelList.FSSHClass.FActive)
        {
            DoError(702, Data);
            return;
        }
        FTunnelList.FSSHClass.FSharedResource.WaitToWrite();
        try
        {
            InternalOpen(Data);
        }
        finally
        {
            FTunnelList.FSSHClass.FSharedResource.Done();
        }
    }
	
	/// <summary>
	/// IndexerName makes this indexer's property name Connections.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Connections")] public TElSSHTunnelConnection this[int Index]
	{
	    get {  return GetConnectionsIntPrp(Index);}
	}

    public int ConnectionCount 
    {
        get {  return GetConnectionCount(); }
    }

    public System.Collections.ArrayList ConnectionsList 
    {
        get { return GetConnectionsInt();}
    }

    public bool AutoOpen 
    {
        get { return FAutoOpen; }
        set { FAutoOpen = value; }
    }

    public TElSSHTunnelList TunnelList 
    {
        get { return FTunnelList; }
        set { SetTunnelList(value); }
    }

    public event TTunnelEvent OnOpen{
		 add {
			FOnOpen = (TTunnelEvent)SBUtils.__Global.CombineDelegates(FOnOpen, value);
		  }
		 remove {
			FOnOpen = (TTunnelEvent)SBUtils.__Global.RemoveDelegates(FOnOpen, value);
		  }
	}

    public event TTunnelEvent OnClose{
		 add {
			FOnClose = (TTunnelEvent)SBUtils.__Global.CombineDelegates(FOnClose, value);
		  }
		 remove {
			FOnClose = (TTunnelEvent)SBUtils.__Global.RemoveDelegates(FOnClose, value);
		  }
	}

    public event TTunnelErrorEvent OnError{
		 add {
			FOnError = (TTunnelErrorEvent)SBUtils.__Global.CombineDelegates(FOnError, value);
		  }
		 remove {
			FOnError = (TTunnelErrorEvent)SBUtils.__Global.RemoveDelegates(FOnError, value);
		  }
	}
}
}


namespace SBSSHCommon {
/// <summary>
/// One SSH channel inside a tunnel. It holds the channel numbers, the close flags, the outgoing
/// window buffers, exit information and per-channel events. Subclasses implement the send methods.
/// </summary>
[ComVisible(true)]
public abstract class TElSSHTunnelConnection : TSBDisposableBase
{
    protected internal TElSSHClass FParent = null;
    protected internal uint FLocalChannel = 0;
    /// <summary>
    /// Signals, EOF and the tunnel close are addressed with this remote number.
    /// </summary>
    protected internal uint FRemoteChannel = 0;
    protected internal bool FLocalChannelClosed = false;
    protected internal bool FRemoteChannelClosed = false;
    protected internal int FInternalType = 0;
    protected internal int FInternalState = 0;
    protected internal int FExitStatus = 0;
    protected internal string FExitSignal = "";
    protected internal string FExitMessage = "";
    /// <summary>
    /// Stays ctReturn unless SetCloseType changes it.
    /// </summary>
    protected internal TSSHCloseType FCloseType = TSSHCloseType.ctReturn;
    protected internal uint FWindowSize = 0;
    protected internal int FMaxPacketSize = 0;
    /// <summary>
    /// The array can be longer than its length field; FWindowBufferLength, not Length, counts the
    /// buffered bytes. Close and CloseLocal read the length fields to decide whether data is still
    /// pending.
    /// </summary>
    protected internal byte[] FWindowBuffer = new byte[] {};
    protected internal byte[] FExtWindowBuffer = new byte[] {};
    protected internal int FWindowBufferLength = 0;
    protected internal int FExtWindowBufferLength = 0;
    protected internal int FLocalWindowSize = 0;
    protected internal object FData;
    /// <summary>
    /// CloseLocal sets FSendEOFWhenDataIsSent when it has to defer the EOF. Nothing in this class
    /// reads either flag.
    /// </summary>
    protected internal bool FCloseWhenDataIsSent = false;
    protected internal bool FSendEOFWhenDataIsSent = false;
    /// <summary>
    /// SetParent overwrites this with the parent's UseUTF8 when a parent is assigned.
    /// </summary>
    protected internal bool FUseUTF8 = true;
    protected bool FReturnExitStatus = false;
    protected bool FReturnExitSignal = false;
    protected bool FEOFSent = false;
    protected System.Text.Encoding FCustomEncoding = null;
    protected internal TElCustomSSHTunnel FTunnel = null;
    
    protected internal TSSHDataEvent FOnData = null;
    protected internal TSSHErrorEvent FOnError = null;
    protected internal TSSHChannelCloseEvent FOnClose = null;
    protected internal TSSHDataEvent FOnExtendedData = null;
    protected internal TSSHWindowChangedEvent FOnWindowChanged = null;
    protected internal TSSHEOFEvent FOnEOF = null;

    public bool FLockFlag = false;
    public bool FDirtyFlag = false;

    public abstract void SendData(byte[] Buffer);
    public abstract void SendData(byte[] Buffer, int Offset, int Size);

    public abstract void SendExtendedData(byte[] Buffer);
    public abstract void SendExtendedData(byte[] Buffer, int Offset, int Size);

    protected virtual TElSSHClass GetParent() 
    {
        return FParent;
    }

    /// <summary>
    /// Copies UseUTF8 and CustomEncoding from the parent once, at assignment, so later changes on
    /// the parent do not reach this connection. Value must not be null, or the copy throws.
    /// </summary>
    protected virtual void SetParent(TElSSHClass Value) 
    {
        FParent = Value;
        FUseUTF8 = FParent.UseUTF8;
        FCustomEncoding = FParent.CustomEncoding;
    }

    protected virtual uint GetLocalChannel() 
    {
        return FLocalChannel;
    }

    protected virtual void SetLocalChannel(uint Value) 
    {
        FLocalChannel = Value;
    }

    protected virtual uint GetRemoteChannel() 
    {
        return FRemoteChannel;
    }

    protected virtual void SetRemoteChannel(uint Value) 
    {
        FRemoteChannel = Value;
    }

    protected virtual bool GetLocalChannelClosed() 
    {
        return FLocalChannelClosed;
    }

    protected virtual void SetLocalChannelClosed(bool Value) 
    {
        FLocalChannelClosed = Value;
    }

    protected virtual bool GetRemoteChannelClosed() 
    {
        return FRemoteChannelClosed;
    }

    protected virtual void SetRemoteChannelClosed(bool Value) 
    {
        FRemoteChannelClosed = Value;
    }

    protected virtual int GetInternalType() 
    {
        return FInternalType;
    }

    protected virtual void SetInternalType(int Value) 
    {
        FInternalType = Value;
    }

    protected virtual int GetInternalState() 
    {
        return FInternalState;
    }

    protected virtual void SetInternalState(int Value) 
    {
        FInternalState = Value;
    }

    protected virtual void SetExitStatus(int Value) 
    {
        FExitStatus = Value;
    }

    protected virtual void SetExitSignal(string Value) 
    {
        FExitSignal = Value;
    }

    protected virtual void SetExitMessage(string Value) 
    {
       FExitMessage = Value;
    }

    protected virtual TSSHCloseType GetCloseType() 
    {
        return FCloseType;
    }

    protected virtual void SetCloseType(TSSHCloseType Value) 
    {
        FCloseType = Value;
    }

    protected virtual uint GetWindowSize() 
    {
        return FWindowSize;
    }

    protected virtual void SetWindowSize(uint Value) 
    {
        FWindowSize = Value;
    }

    protected virtual int GetMaxPacketSize() 
    {
        return FMaxPacketSize;
    }

    protected virtual void SetMaxPacketSize(int Value) 
    {
        FMaxPacketSize = Value;
    }

    /// <summary>
    /// Grows the array only when it is shorter than NewLength and never shrinks it. Array 16 and
    /// NewLength 8 leave the array at 16 with a length of 8. NewLength 32 resizes the array to 32.
    /// </summary>
    protected virtual void SetWindowBufferLength(int NewLength) 
    {
        if ((FWindowBuffer == null ? 0 : FWindowBuffer.Length) < NewLength)
            SBUtils.__Global.SetLength(ref FWindowBuffer, NewLength);
        FWindowBufferLength = NewLength;
    }

    protected virtual void SetExtWindowBufferLength(int NewLength) 
    {
        if ((FExtWindowBuffer == null ? 0 : FExtWindowBuffer.Length) < NewLength)
            SBUtils.__Global.SetLength(ref FExtWindowBuffer, NewLength);
        FExtWindowBufferLength = NewLength;
    }

    protected virtual int GetWindowBufferLength() 
    {
        return FWindowBufferLength;
    }

    protected virtual int GetExtWindowBufferLength() 
    {
        return FExtWindowBufferLength;
    }

    protected virtual int GetLocalWindowSize() 
    {
        return FLocalWindowSize;
    }

    protected virtual void SetLocalWindowSize(int Value) 
    {
        FLocalWindowSize = Value;
    }

    protected virtual bool GetCloseWhenDataIsSent() 
    {
        return FCloseWhenDataIsSent;
    }

    protected virtual void SetCloseWhenDataIsSent(bool Value) 
    {
        FCloseWhenDataIsSent = Value;
    }

    protected virtual bool GetSendEOFWhenDataIsSent() 
    {
        return FSendEOFWhenDataIsSent;
    }

    protected virtual void SetSendEOFWhenDataIsSent(bool Value) 
    {
        FSendEOFWhenDataIsSent = Value;
    }

    /// <summary>
    /// Always false here; HasUnsentData reports whatever an override returns.
    /// </summary>
    protected virtual bool GetHasUnsentData() 
    {
        return false;
    }

    protected virtual TElCustomSSHTunnel GetTunnel() 
    {
        return FTunnel;
    }

    protected internal virtual void DoData(byte[] Buffer) 
    {
        if (FOnData != null)
            FOnData(this, Buffer);
    }

    protected internal virtual void DoExtendedData(byte[] Buffer) 
    {
        if (FOnExtendedData != null)
            FOnExtendedData(this, Buffer);
    }

    /// <summary>
    /// The owning tunnel's DoClose runs before this connection's OnClose. The tunnel's handler gets
    /// the connection but not CloseType.
    /// </summary>
    protected internal virtual void DoClose(TSSHCloseType CloseType) 
    {
        if (FTunnel != null)
            FTunnel.DoClose(this);
        if (FOnClose != null)
            FOnClose(this, CloseType);
    }

    protected internal virtual void DoWindowChanged(int Cols, int Rows, int Width, int Height) 
    {
        if (FOnWindowChanged != null)
            FOnWindowChanged(this, Cols, Rows, Width, Height);
    }

    /// <summary>
    /// CloseChannel is passed by ref, so a handler can change the caller's decision.
    /// </summary>
    protected internal virtual void DoEOF(ref bool CloseChannel) 
    {
        if (FOnEOF != null)
            FOnEOF(this, ref CloseChannel);
    }

	/// <summary>
	/// Resets fields to the same values their initializers give, including zero-length window
	/// buffers.
	/// </summary>
	public TElSSHTunnelConnection() 
    {
        FLocalChannelClosed = false;
        FRemoteChannelClosed = false;
        FCloseWhenDataIsSent = false;
        FSendEOFWhenDataIsSent = false;
        FCloseType = TSSHCloseType.ctReturn;

        FParent = null;
        
        FWindowSize = 0;
        FLocalWindowSize = 0;
        SBUtils.__Global.SetLength(ref FWindowBuffer, 0);
        SBUtils.__Global.SetLength(ref FExtWindowBuffer, 0);
        FWindowBufferLength = 0;
        FExtWindowBufferLength = 0;
        
        FData = null;
        FUseUTF8 = true;
        
        FCustomEncoding = null;
        FDisposed = false;
        FReturnExitStatus = false;
        FReturnExitSignal = false;
        FEOFSent = false;
    }

	/// <summary>
	/// Removes itself from the parent's FChannels so the parent no longer lists it, then releases
	/// the exit strings and both buffers. It stays in its tunnel's FConnections.
	/// </summary>
	public override void Destroy() 
    {
        if (FParent != null)
            FParent.FChannels.Remove(this);
            
        SBUtils.__Global.ReleaseString(ref FExitSignal);
        SBUtils.__Global.ReleaseString(ref FExitMessage);
        SBUtils.__Global.ReleaseArray(ref FWindowBuffer);
        SBUtils.__Global.ReleaseArray(ref FExtWindowBuffer);

		base.Destroy();
	}
	
	/// <summary>
	/// Needs a parent. The signal goes to the remote channel between WaitToWrite and Done.
	/// </summary>
	public void SendSignal(byte[] Signal) 
    {
        FParent.FSharedResource.WaitToWrite();
        try
        {
            FParent.SendTunnelSignal(FRemoteChannel, Signal);
        }
        finally
        {
            FParent.FSharedResource.Done();
        }
    }

    /// <summary>
    /// DoClose fires here unless the caller asked to flush and either window buffer still holds
    /// data. CloseTunnel is called in both cases with the same flag. For example, FlushCachedData
    /// true with FWindowBufferLength 10 skips DoClose and calls CloseTunnel(this, true).
    /// </summary>
    public void Close(bool FlushCachedData = false) 
    {
        FParent.FSharedResource.WaitToWrite();
        try
        {
            if (!FlushCachedData || (FWindowBufferLength == 0 && FExtWindowBufferLength == 0))
            {
                DoClose(TSSHCloseType.ctReturn);
            }
            FParent.CloseTunnel(this, FlushCachedData);
        }
        finally
        {
            FParent.FSharedResource.Done();
        }
    }

    /// <summary>
    /// Stores the exit status and its flag before closing, so both are set when CloseTunnel runs.
    /// </summary>
    public void Close(int ExitStatus, bool FlushCachedData) 
    {
        FExitStatus = ExitStatus;
        FReturnExitStatus = true;
        Close(FlushCachedData);
    }

    /// <summary>
    /// Stores the signal, message and flag before closing, so all three are set when CloseTunnel
    /// runs.
    /// </summary>
    public void Close(string ExitSignal, string ExitMessage, bool FlushCachedData) 
    {
        FExitSignal = ExitSignal;
        FExitMessage = ExitMessage;
        FReturnExitSignal = true;
        Close(FlushCachedData);
    }

    /// <summary>
    /// Sends EOF on the remote channel and marks it sent. When flushing with bytes in the main
    /// window buffer, it only sets FSendEOFWhenDataIsSent and returns; FEOFSent stays false, and
    /// the finally block still calls Done. The extended buffer is not checked here.
    /// </summary>
    public void CloseLocal(bool FlushCachedData = false) 
    {
        FParent.FSharedResource.WaitToWrite();
        try
        {
            if (FlushCachedData && (FWindowBufferLength > 0))
            {
                FSendEOFWhenDataIsSent = true;
                return;
            }
            FParent.SendTunnelEOF(FRemoteChannel);
            FEOFSent = true;
        }
        finally
        {
            FParent.FSharedResource.Done();
        }
    }

    /// <summary>
    /// Always true here; overrides decide otherwise.
    /// </summary>
    public virtual bool CanSend()
    {
        return true;
    }

    public TElCustomSSHTunnel Tunnel 
    {
        get { return FTunnel; }
        set { FTunnel = value; }
    }

    public object Data 
    {
        get { return FData; }
        set { FData = value; }
    }
        
    public bool UseUTF8 
    {
        get { return FUseUTF8;}
        set { FUseUTF8 = value;}
    }

    public System.Text.Encoding CustomEncoding 
    {
        get { return FCustomEncoding; }
        set { FCustomEncoding = value; }
    }
        
    public bool HasUnsentData 
    {
        get { return GetHasUnsentData();}
    }
    
    public bool EOFSent 
    {
        get { return FEOFSent; }
    }

    public int ExitStatus 
    {
        get { return FExitStatus; }
    }

    public string ExitSignal 
    {
        get { return FExitSignal; }
    }

    public string ExitMessage 
    {
        get { return FExitMessage; }
    }

    public bool ReturnExitStatus 
    {
        get { return FReturnExitStatus; }
        set { FReturnExitStatus = value; }
    }

    public bool ReturnExitSignal 
    {
        get { return FReturnExitSignal; }
        set {  FReturnExitSignal = value; }
    }

    public event TSSHDataEvent OnData{
		 add {
			FOnData = (TSSHDataEvent)SBUtils.__Global.CombineDelegates(FOnData, value);
		  }
		 remove {
			FOnData = (TSSHDataEvent)SBUtils.__Global.RemoveDelegates(FOnData, value);
		  }
	}

    public event TSSHDataEvent OnExtendedData {
		 add {
			FOnExtendedData = (TSSHDataEvent)SBUtils.__Global.CombineDelegates(FOnExtendedData, value);
		  }
		 remove {
			  FOnExtendedData = (TSSHDataEvent)SBUtils.__Global.RemoveDelegates( FOnExtendedData, value);
		  }
	}

    public event TSSHErrorEvent OnError {
		 add {
			FOnError = (TSSHErrorEvent)SBUtils.__Global.CombineDelegates(FOnError, value);
		  }
		 remove {
			  FOnError = (TSSHErrorEvent)SBUtils.__Global.RemoveDelegates(FOnError, value);
		  }
	}
    
    public event TSSHChannelCloseEvent OnClose {
		 add {
			FOnClose = (TSSHChannelCloseEvent)SBUtils.__Global.CombineDelegates(FOnClose, value);
		  }
		 remove {
			  FOnClose = (TSSHChannelCloseEvent)SBUtils.__Global.RemoveDelegates( FOnClose, value);
		  }
	}

    public event TSSHWindowChangedEvent OnWindowChanged {
		 add {
			  FOnWindowChanged = (TSSHWindowChangedEvent)SBUtils.__Global.CombineDelegates(FOnWindowChanged, value);
		  }
		 remove {
			  FOnWindowChanged = (TSSHWindowChangedEvent)SBUtils.__Global.RemoveDelegates(FOnWindowChanged, value);
		  }
	}

    public event TSSHEOFEvent OnEOF {
		 add {
			  FOnEOF = (TSSHEOFEvent)SBUtils.__Global.CombineDelegates(FOnEOF, value);
		  }
		 remove {
			  FOnEOF = (TSSHEOFEvent)SBUtils.__Global.RemoveDelegates(FOnEOF, value);
		  }
	}

    public class MetaClass {
          public MetaClass() {}

          public static MetaClass Instance {
             get { return fInstance; }
          }

          internal static readonly MetaClass fInstance = new MetaClass();

          public virtual System.Type ActualType {
             get { return typeof(TElSSHTunnelConnection); }
          }

          public virtual object @new() {
               throw new Exception("abstract method");
          }

       }
       /// <summary>
       /// Virtual so a subclass can return its own descriptor.
       /// </summary>
       public virtual MetaClass GetMetaClass() {
           return MetaClass.Instance;
       }

}
}

namespace SBSSHCommon {
/// <summary>
/// SSH error type. Every constructor only passes its arguments to ESecureBlackboxError and adds no
/// state.
/// </summary>
[ComVisible(true)]
public class EElSSHError : ESecureBlackboxError
{
    public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {

    }
    public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {

    }
    public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {

    }
    public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {

    }
    public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {

    }
    public EElSSHError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {

    }
    public EElSSHError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {

    }
    public EElSSHError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {

    }
    public EElSSHError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {

    }
    public EElSSHError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {

    }
    public EElSSHError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {

    }
    public EElSSHError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {

    }
    public EElSSHError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {

    }
    public EElSSHError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {

    }
    public EElSSHError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {

    }
    public EElSSHError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {

    }
    public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{

	}
	public EElSSHError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{

	}
	public EElSSHError(string AMessage) : base(AMessage)
	{

	}
}
}
