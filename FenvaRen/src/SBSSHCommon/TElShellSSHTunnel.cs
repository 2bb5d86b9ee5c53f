/*
 * Shell tunnel that adds a terminal description, an environment list and a request-terminal flag.
 * When the terminal description reports a change, the stored handler sends the terminal's columns,
 * rows, width and height as a resize for each connection. Each resize goes through that
 * connection's own parent and remote channel. Assigning TerminalInfo moves the handler's
 * subscription from the old description to the new one.
 */
using SBUtils;
using SBStringList;
using SBSSHCommon;
using System;
using System.ComponentModel;
using SBSSHTerm;
using System.Runtime.InteropServices;

namespace SBSSHCommon {
[ToolboxItem(true), ComVisible(true)]
public class TElShellSSHTunnel : TElCustomSSHTunnel
{
    private TElTerminalInfo FTerminalInfo = null;
    
    private TElStringList FEnvironment;

    /// <summary>
    /// Created once in the constructor and kept, so the same delegate instance is passed to both
    /// AddChangeNotification and RemoveChangeNotification.
    /// </summary>
    private TSBTerminalChangeNotificationEvent TerminalChangeHandler;
    private bool FRequestTerminal = true;
    
    /// <summary>
    /// Does nothing without a list, an SSH class or terminal info. With zero connections tmp1 is
    /// -1, and no resize is sent.
    /// </summary>
    protected void TerminalChange(object Sender) 
    {
        if (FTunnelList != null && FTunnelList.SSHClass != null && FTerminalInfo != null)
        {
            int tmp1 = ConnectionCount - 1;
            int i = 0;
            if (i <= tmp1) do 
            {
                this[i].FParent.SendTerminalResize(this[i].FRemoteChannel, 
                    FTerminalInfo.Cols, FTerminalInfo.Rows, FTerminalInfo.Width, FTerminalInfo.Height);
                ++i;
            } while (i != tmp1 + 1);

        }
    }

    protected  SBSSHTerm.TElTerminalInfo GetTerminalInfo() 
    {
        return FTerminalInfo;
    }

    /// <summary>
    /// Unsubscribes only from a different, non-null old object. Assigning the same object again
    /// skips removal but still calls AddChangeNotification. Assigning null just clears the field.
    /// </summary>
    protected void SetTerminalInfo(SBSSHTerm.TElTerminalInfo Info) 
    {
        if ((FTerminalInfo != Info) && (FTerminalInfo != null))
            FTerminalInfo.RemoveChangeNotification(TerminalChangeHandler);
        FTerminalInfo = Info;
        if (FTerminalInfo != null)
            FTerminalInfo.AddChangeNotification(TerminalChangeHandler);
    }
    
    public TElShellSSHTunnel(System.ComponentModel.Component AOwner) : base(AOwner)
    {
        FTerminalInfo = null;
        FEnvironment = new TElStringList();
        
        TerminalChangeHandler = new TSBTerminalChangeNotificationEvent(TerminalChange);
        FDisposed = false;
    }

	public TElShellSSHTunnel() : this((System.ComponentModel.Component)null)
	{
	}
	

	/// <summary>
	/// Frees the environment list before the base Destroy detaches the tunnel and frees its
	/// connections.
	/// </summary>
	public override void Destroy() 
    {
        object tmpRefParam2 = FEnvironment;
        SBUtils.__Global.FreeAndNil(ref tmpRefParam2);
        FEnvironment = (TElStringList)tmpRefParam2;		

        base.Destroy();
	}
	
    public SBSSHTerm.TElTerminalInfo TerminalInfo
    {
        get { return GetTerminalInfo();}
        set { SetTerminalInfo(value); }
    }
    
	public SBStringList.TElStringList Environment
	    {get { return FEnvironment;} }

    /// <summary>
    /// Defaults to true and is only stored here.
    /// </summary>
    public bool RequestTerminal 
    {
        get { return FRequestTerminal; }
        set { FRequestTerminal = value; }
    }
}
}
