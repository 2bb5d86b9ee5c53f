/*
 * Tunnel component classes that each hold the settings one kind of channel needs: command lists,
 * environment lists, subsystem names, host and port pairs, and terminal info. They share the
 * inherited tunnel list, whose FSSHClass supplies the active flag and the FSharedResource lock.
 * Open and Close check that the list and SSH class are attached, then that the class is active,
 * reporting 701 or 702 through DoError otherwise. Only after both checks do they take the write
 * lock around the inherited operation. Tunnels that hold terminal info subscribe to its changes
 * and push a resize to each open connection. Destroy frees the owned string lists before calling
 * the base.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;



using SBUtils;
using SBConstants;
using SBTypes;
using SBSSHCommon;
using SBStringList;
using SBSSHTerm;

namespace SBSSHCommon
{
	[System.ComponentModel.ToolboxItem(true)]
	[ ComVisible(true) ]
	public class TElCommandSSHTunnel : TElCustomSSHTunnel
	{

		/// <summary>
		/// The handler is stored once in the constructor so the same delegate is passed to both
		/// AddChangeNotification and RemoveChangeNotification.
		/// </summary>
		private TSBTerminalChangeNotificationEvent TerminalChangeHandler;

		/// <summary>
		/// Command and CommandB read and write only entry 0 of this list. Further entries are
		/// reachable only through Commands.
		/// </summary>
		private TElStringList FCommands;

		/// <summary>
		/// This is changed only through SetActiveCommand. It starts at 0 even while the list is
		/// empty.
		/// </summary>
		private int FActiveCommand;

		private TElStringList FEnvironment;

		private TElTerminalInfo FTerminalInfo;

		private bool FRequestTerminal;

		/// <summary>
		/// Runs on each terminal info change, but only while a tunnel list with an SSH class is
		/// attached and terminal info is set. It sends the current Cols, Rows, Width and Height to
		/// each connection's parent on that connection's remote channel.
		/// </summary>
		protected void TerminalChange(object Sender)
		{
			if ((FTunnelList != null && FTunnelList.SSHClass != null) && FTerminalInfo != null)
			{
				int i = 0;
				int cnt = ConnectionCount - 1;
				// cnt starts as ConnectionCount - 1, so with zero connections it is -1 and this
				// guard skips the loop. Without it, the do-while would run once against a
				// connection that does not exist. With 3 connections, cnt becomes 3 and i visits
				// 0, 1 and 2.
				if (((i) <= (cnt)))
				{
					cnt++;
					do
					{
						this[i].FParent.SendTerminalResize(this[i].FRemoteChannel, FTerminalInfo.Cols, FTerminalInfo.Rows, FTerminalInfo.Width, FTerminalInfo.Height);
						i++;
					}
					while (!(i == cnt));
				}
			}
		}

		/// <summary>
		/// Out-of-range values are ignored without an error. With 3 commands, 2 is accepted, while
		/// 3 or -1 leaves the current value unchanged.
		/// </summary>
		protected void SetActiveCommand(int Value)
		{
			if ((Value >= 0) && (Value < FCommands.Count))
			{
				FActiveCommand = Value;
			}
		}

		/// <summary>
		/// Returns the first command whatever ActiveCommand holds, or an empty string when the list
		/// is empty.
		/// </summary>
		protected string GetCommand()
		{
			string res;
			if ((FCommands.Count) > (0))
			{
				res = FCommands[0];
			}
			else
			{
				res = "";
			}
			return res;
		}

		/// <summary>
		/// An empty list gains the command as its first entry; otherwise entry 0 is overwritten and
		/// the other entries stay as they are.
		/// </summary>
		protected void SetCommand(string ACommand)
		{
			if ((FCommands.Count == 0))
			{
				FCommands.Add(ACommand);
			}
			else
			{
				FCommands[0] = ACommand;
			}
		}

		protected byte[] GetCommandB()
		{
			// ASCII encoding replaces any character outside 0 to 127 with '?', so non-ASCII
			// commands do not round-trip through this form.
			return Encoding.ASCII.GetBytes(GetCommand());
		}

		protected void SetCommandB(byte[] ACommand)
		{
			// When decoding, bytes above 127 likewise become '?'.
			SetCommand(Encoding.ASCII.GetString(ACommand, 0, ((ACommand != null)) ? ((Array)ACommand).Length : (0)));
		}

		protected TElTerminalInfo GetTerminalInfo()
		{
			return FTerminalInfo;
		}

		/// <summary>
		/// The old info is detached first so it stops calling TerminalChange on this tunnel. The
		/// new info, if any, is then subscribed. Assigning null only detaches.
		/// </summary>
		protected void SetTerminalInfo(TElTerminalInfo Info)
		{
			if ((FTerminalInfo != Info) && (FTerminalInfo != null))
			{
				FTerminalInfo.RemoveChangeNotification(TerminalChangeHandler);
			}
			FTerminalInfo = Info;
			if (FTerminalInfo != null)
			{
				FTerminalInfo.AddChangeNotification(TerminalChangeHandler);
			}
		}

		/// <summary>
		/// Terminal requests are on by default and the command and environment lists start empty.
		/// </summary>
		public TElCommandSSHTunnel( /*TComponent*/ Component AOwner) : base(AOwner)
		{
			FCommands = new TElStringList();
			FEnvironment = new TElStringList();
			TerminalChangeHandler = TerminalChange;
			FActiveCommand = 0;
			FDisposed = false;
			FRequestTerminal = true;
		}

		public TElCommandSSHTunnel() : this( /*(TComponent)*/null)
		{

		}

		/// <summary>
		/// After this, Commands and Environment return null. The base is destroyed last so the
		/// owned lists are freed while this object is still intact.
		/// </summary>
		public override void Destroy()
		{
			object obj = FEnvironment;
			SBUtils.__Global.FreeAndNil(ref obj);
			FEnvironment = (TElStringList)obj;
			obj = FCommands;
			SBUtils.__Global.FreeAndNil(ref obj);
			FCommands = (TElStringList)obj;
			base.Destroy();
		}

		public byte[] CommandB
		{
			get
			{
				return GetCommandB();
			}
			set
			{
				SetCommandB(value);
			}
		}

		public string Command
		{
			get
			{
				return GetCommand();
			}
			set
			{
				SetCommand(value);
			}
		}

		/// <summary>
		/// Returns the live list, so edits made through it change what Command returns and what
		/// SetActiveCommand accepts.
		/// </summary>
		public TElStringList Commands
		{
			get
			{
				return FCommands;
			}
		}

		public int ActiveCommand
		{
			get
			{
				return FActiveCommand;
			}
			set
			{
				SetActiveCommand(value);
			}
		}

		public TElStringList Environment
		{
			get
			{
				return FEnvironment;
			}
		}

		public TElTerminalInfo TerminalInfo
		{
			get
			{
				return GetTerminalInfo();
			}
			set
			{
				SetTerminalInfo(value);
			}
		}

		public bool RequestTerminal
		{
			get
			{
				return FRequestTerminal;
			}
			set
			{
				FRequestTerminal = value;
			}
		}
	}

	//********************************************************
	//*
	//*  TElSubsystemSSHTunnel implementation
	//* 
	//********************************************************
	[System.ComponentModel.ToolboxItem(true)]
	[ ComVisible(true) ]
	public class TElSubsystemSSHTunnel : TElCustomSSHTunnel
	{
		/// <summary>
		/// Starts as an empty array. The string form is converted through StringOfBytes and
		/// BytesOfString on every access.
		/// </summary>
		private byte[] FSubsystem;

		private TElStringList FEnvironment;

		private string GetSubsystem()
		{
			return SBUtils.__Global.StringOfBytes(FSubsystem);
		}

		private void SetSubsystem(string AValue)
		{
			FSubsystem = SBUtils.__Global.BytesOfString(AValue);
		}

		public TElSubsystemSSHTunnel( /*TComponent*/ Component AOwner) : base(AOwner)
		{
			FEnvironment = new TElStringList();
			SBUtils.__Global.SetLength(ref FSubsystem, 0);
			FDisposed = false;
		}

		public TElSubsystemSSHTunnel() : this( /*(TComponent)*/null)
		{

		}

		public override void Destroy()
		{
			object obj = FEnvironment;
			SBUtils.__Global.FreeAndNil(ref obj);
			FEnvironment = (TElStringList)obj;
			base.Destroy();
		}

		/// <summary>
		/// The getter hands out the stored array itself, so changes made to it by the caller show
		/// up in Subsystem.
		/// </summary>
		public byte[] SubsystemB
		{
			get
			{
				return FSubsystem;
			}
			set
			{
				FSubsystem = value;
			}
		}

		public string Subsystem
		{
			get
			{
				return GetSubsystem();
			}
			set
			{
				SetSubsystem(value);
			}
		}

		public TElStringList Environment
		{
			get
			{
				return FEnvironment;
			}
		}
	}

	//********************************************************
	//*
	//*  TElRemotePortForwardSSHTunnel implementation
	//* 
	//********************************************************
	[System.ComponentModel.ToolboxItem(true)]
	[ ComVisible(true) ]
	public class TElRemotePortForwardSSHTunnel : TElCustomSSHTunnel
	{
		private string FHost;

		private int FRemotePort;

		private byte[] FToHost;

		private int FToPort;

		/// <summary>
		/// Starts at 0 and is publicly settable.
		/// </summary>
		private int FBoundPort;

		private bool FUseDefaultBindAddress;

		private TNotifyEvent FOnSetupSucceeded;

		private TNotifyEvent FOnSetupFailed;

		/// <summary>
		/// Calls every handler combined into the event, with this tunnel as sender. It does nothing
		/// when none is attached.
		/// </summary>
		public void DoSetupSucceeded()
		{
			if (FOnSetupSucceeded != null)
			{
				FOnSetupSucceeded(this);
			}
		}

		public void DoSetupFailed()
		{
			if (FOnSetupFailed != null)
			{
				FOnSetupFailed(this);
			}
		}

		public string GetToHost()
		{
			return SBUtils.__Global.StringOfBytes(FToHost);
		}

		public void SetToHost(string AValue)
		{
			FToHost = SBUtils.__Global.BytesOfString(AValue);
		}

		public TElRemotePortForwardSSHTunnel( /*TComponent*/ Component AOwner) : base(AOwner)
		{
			SBUtils.__Global.SetLength(ref FToHost, 0);
			FBoundPort = 0;
			FUseDefaultBindAddress = true;
		}

		public TElRemotePortForwardSSHTunnel() : this( /*(TComponent)*/null)
		{

		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// The lock taken here is released in the finally block even if CancelTunnel throws. On the
		/// two error paths no lock is taken and the method returns after DoError.
		/// </summary>
		public void Close()
		{
			if (FTunnelList == null || FTunnelList.FSSHClass == null)
			{
				DoError(701, null);
				return;
			}
			if ((FTunnelList != null && FTunnelList.FSSHClass != null) && !FTunnelList.FSSHClass.FActive)
			{
				DoError(702, null);
				return;
			}
			FTunnelList.FSSHClass.FSharedResource.WaitToWrite();
			try
			{
				FTunnelList.FSSHClass.CancelTunnel(this);
			}
			finally
			{
				FTunnelList.FSSHClass.FSharedResource.Done();
			}
		}

		public byte[] ToHostB
		{
			get
			{
				return FToHost;
			}
			set
			{
				FToHost = value;
			}
		}

		public string Host
		{
			get
			{
				return FHost;
			}
			set
			{
				FHost = value;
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
				FRemotePort = value;
			}
		}

		public string ToHost
		{
			get
			{
				return GetToHost();
			}
			set
			{
				SetToHost(value);
			}
		}

		public int ToPort
		{
			get
			{
				return FToPort;
			}
			set
			{
				FToPort = value;
			}
		}

		public int BoundPort
		{
			get
			{
				return FBoundPort;
			}
			set
			{
				FBoundPort = value;
			}
		}

		public bool UseDefaultBindAddress
		{
			get
			{
				return FUseDefaultBindAddress;
			}
			set
			{
				FUseDefaultBindAddress = value;
			}
		}

		public event TNotifyEvent OnSetupSucceeded
		{
			add
			{
				FOnSetupSucceeded = Delegate.Combine(FOnSetupSucceeded, value) as TNotifyEvent;
			}
			remove
			{
				FOnSetupSucceeded = Delegate.Remove(FOnSetupSucceeded, value) as TNotifyEvent;
			}
		}

		public event TNotifyEvent OnSetupFailed
		{
			add
			{
				FOnSetupFailed = Delegate.Combine(FOnSetupFailed, value) as TNotifyEvent;
			}
			remove
			{
				FOnSetupFailed = Delegate.Remove(FOnSetupFailed, value) as TNotifyEvent;
			}
		}
	}

	//********************************************************
	//*
	//*  TElLocalPortForwardSSHTunnel implementation
	//* 
	//********************************************************
	[System.ComponentModel.ToolboxItem(true)]
	[ ComVisible(true) ]
	public class TElLocalPortForwardSSHTunnel : TElCustomSSHTunnel
	{
		private int FPort;

		private string FHost;

		private byte[] FToHost;

		private int FToPort;

		public string GetToHost()
		{
			return SBUtils.__Global.StringOfBytes(FToHost);
		}

		public void SetToHost(string AValue)
		{
			FToHost = SBUtils.__Global.BytesOfString(AValue);
		}

		public TElLocalPortForwardSSHTunnel( /*TComponent*/ Component AOwner) : base(AOwner)
		{
			SBUtils.__Global.SetLength(ref FToHost, 0);
		}

		public TElLocalPortForwardSSHTunnel() : this( /*(TComponent)*/null)
		{

		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Data is passed along to DoError on both error paths. The params object is built from
		/// OrigHost and OrigPort, used for InternalOpen, and freed in the inner finally. That
		/// happens before the outer finally releases the shared write lock, so the request lives
		/// only while the lock is held.
		/// </summary>
		public void Open(object Data, string OrigHost, int OrigPort)
		{
			if (FTunnelList == null || FTunnelList.FSSHClass == null)
			{
				DoError(701, Data);
				return;
			}
			if ((FTunnelList != null && FTunnelList.FSSHClass != null) && !FTunnelList.FSSHClass.FActive)
			{
				DoError(702, Data);
				return;
			}
			FTunnelList.FSSHClass.FSharedResource.WaitToWrite();
			try
			{
				TElLocalPortForwardSSHTunnelParams AReq = new TElLocalPortForwardSSHTunnelParams(OrigHost, OrigPort);
				try
				{
					InternalOpen(Data, AReq);
				}
				finally
				{
					object obj = AReq;
					SBUtils.__Global.FreeAndNil(ref obj);
					AReq = (TElLocalPortForwardSSHTunnelParams)obj;
				}
			}
			finally
			{
				FTunnelList.FSSHClass.FSharedResource.Done();
			}
		}

		/// <summary>
		/// A protected view of the inherited FAutoOpen field; this class adds no logic to it.
		/// </summary>
		protected bool AutoOpen
		{
			get
			{
				return FAutoOpen;
			}
			set
			{
				FAutoOpen = value;
			}
		}

		public byte[] ToHostB
		{
			get
			{
				return FToHost;
			}
			set
			{
				FToHost = value;
			}
		}

		public int Port
		{
			get
			{
				return FPort;
			}
			set
			{
				FPort = value;
			}
		}

		public string Host
		{
			get
			{
				return FHost;
			}
			set
			{
				FHost = value;
			}
		}

		public string ToHost
		{
			get
			{
				return GetToHost();
			}
			set
			{
				SetToHost(value);
			}
		}

		public int ToPort
		{
			get
			{
				return FToPort;
			}
			set
			{
				FToPort = value;
			}
		}
	}

	//********************************************************
	//*
	//*  TElLocalPortForwardSSHTunnelParams implementation
	//* 
	//********************************************************

	[ComVisible(true)]
	public class TElLocalPortForwardSSHTunnelParams : TElCustomSSHTunnelParams
	{

		private string FOrigHost;

		private int FOrigPort;

		/// <summary>
		/// Both values are fixed here; the class exposes them only through read-only properties.
		/// </summary>
		public TElLocalPortForwardSSHTunnelParams(string OrigHost, int OrigPort)
		{
			FOrigHost = OrigHost;
			FOrigPort = OrigPort;
		}

		public string OrigHost
		{
			get
			{
				return FOrigHost;
			}
		}

		public int OrigPort
		{
			get
			{
				return FOrigPort;
			}
		}
	}

	//********************************************************
	//*
	//*  TElX11ForwardSSHTunnel implementation
	//* 
	//********************************************************
	[System.ComponentModel.ToolboxItem(true)]
	[ ComVisible(true) ]
	public class TElX11ForwardSSHTunnel : TElCustomSSHTunnel
	{

		private TSBTerminalChangeNotificationEvent TerminalChangeHandler;

		/// <summary>
		/// This and FCookie are not set by the constructor and stay null until assigned.
		/// </summary>
		private byte[] FAuthenticationProtocol;

		private int FScreenNumber;

		private byte[] FCookie;

		private TElTerminalInfo FTerminalInfo;

		/// <summary>
		/// Limited by SetTarget to null or a shell, subsystem or command tunnel.
		/// </summary>
		private TElCustomSSHTunnel FTarget;

		private TElStringList FEnvironment;

		private bool FRequestTerminal;

		protected TElTerminalInfo GetTerminalInfo()
		{
			return FTerminalInfo;
		}

		protected void SetTerminalInfo(TElTerminalInfo Info)
		{
			if ((FTerminalInfo != Info) && (FTerminalInfo != null))
			{
				FTerminalInfo.RemoveChangeNotification(TerminalChangeHandler);
			}
			FTerminalInfo = Info;
			if (FTerminalInfo != null)
			{
				FTerminalInfo.AddChangeNotification(TerminalChangeHandler);
			}
		}

		/// <summary>
		/// Null clears the target. Any other tunnel type raises EElSSHError before the assignment,
		/// leaving the previous target in place.
		/// </summary>
		protected void SetTarget(TElCustomSSHTunnel Value)
		{
			if (Value != null && !(((Value) is TElShellSSHTunnel) || ((Value) is TElSubsystemSSHTunnel) || ((Value) is TElCommandSSHTunnel)))
			{
				throw new EElSSHError("Session-requesting tunnel objects are only allowed");
			}
			FTarget = Value;
		}

		/// <summary>
		/// Works the same way as the command tunnel's handler: nothing is sent without an attached
		/// SSH class and terminal info, and the loop is skipped when there are no connections.
		/// </summary>
		protected void TerminalChange(object Sender)
		{
			if ((FTunnelList != null && FTunnelList.SSHClass != null) && FTerminalInfo != null)
			{
				int i = 0;
				int cnt = ConnectionCount - 1;
				if (((i) <= (cnt)))
				{
					cnt++;
					do
					{
						this[i].FParent.SendTerminalResize(this[i].FRemoteChannel, FTerminalInfo.Cols, FTerminalInfo.Rows, FTerminalInfo.Width, FTerminalInfo.Height);
						i++;
					}
					while (!(i == cnt));
				}
			}
		}

		/// <summary>
		/// Terminal requests default to on and no target is set.
		/// </summary>
		public TElX11ForwardSSHTunnel( /*TComponent*/ Component AOwner) : base(AOwner)
		{
			FEnvironment = new TElStringList();
			TerminalChangeHandler = TerminalChange;
			FRequestTerminal = true;
			FTarget = null;
		}

		public TElX11ForwardSSHTunnel() : this( /*(TComponent)*/null)
		{

		}

		public override void Destroy()
		{
			object obj = FEnvironment;
			SBUtils.__Global.FreeAndNil(ref obj);
			FEnvironment = (TElStringList)obj;
			base.Destroy();
		}

		public byte[] AuthenticationProtocol
		{
			get
			{
				return FAuthenticationProtocol;
			}
			set
			{
				FAuthenticationProtocol = value;
			}
		}

		public byte[] Cookie
		{
			get
			{
				return FCookie;
			}
			set
			{
				FCookie = value;
			}
		}

		public int ScreenNumber
		{
			get
			{
				return FScreenNumber;
			}
			set
			{
				FScreenNumber = value;
			}
		}

		public TElTerminalInfo TerminalInfo
		{
			get
			{
				return GetTerminalInfo();
			}
			set
			{
				SetTerminalInfo(value);
			}
		}

		public TElStringList Environment
		{
			get
			{
				return FEnvironment;
			}
		}

		public bool RequestTerminal
		{
			get
			{
				return FRequestTerminal;
			}
			set
			{
				FRequestTerminal = value;
			}
		}

		public TElCustomSSHTunnel Target
		{
			get
			{
				return FTarget;
			}
			set
			{
				SetTarget(value);
			}
		}
	}

	//********************************************************
	//*
	//*  TElAuthenticationAgentSSHTunnel implementation
	//* 
	//********************************************************
	[System.ComponentModel.ToolboxItem(true)]
	[ ComVisible(true) ]
	public class TElAuthenticationAgentSSHTunnel : TElCustomSSHTunnel
	{

		public TElAuthenticationAgentSSHTunnel( /*TComponent*/ Component AOwner) : base(AOwner)
		{

		}

		/// <summary>
		/// Unlike the other tunnel classes, this parameterless constructor does not chain to the
		/// owner constructor. It invokes the base's parameterless constructor implicitly.
		/// </summary>
		public TElAuthenticationAgentSSHTunnel()
		{

		}
	}
}
