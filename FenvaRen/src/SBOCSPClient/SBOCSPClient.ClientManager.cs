/*
 * Chooses OCSP clients by location and supplies one client that carries out its request through an
 * event rather than a transport. TElFileOCSPClient builds the request and writes it to a stream.
 * It then hands that stream and an empty output stream to the OnOCSPValidationNeeded handler and
 * parses whatever the handler wrote back. TElOCSPClientManager keeps registered factories in order
 * and returns a client from the first one that supports a location.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
namespace SBOCSPClient
{
using SBTypes;
using SBUtils;
using SBOCSPCommon;

[SBTypes.PopulateAsyncMethods(true)]
[ToolboxItem(true)]
[ComVisible(true)]
public class TElFileOCSPClient : SBOCSPClient.TElOCSPClient
{
    private TSBOCSPValidationNeededEvent FOnOCSPValidationNeeded;
    
    /// <summary>
    /// Reports every URI as unsupported, whatever its value.
    /// </summary>
    public override bool SupportsLocation( string URI)
    {
        return false;
    }
    
    /// <summary>
    /// Returns an error code; ServerResult is set only on the ProcessReply path. With no handler
    /// attached, it returns 79877 (the value of SB_OCSP_ERROR_NO_PARAMETERS) before building any
    /// request or stream.
    /// </summary>
    public override int PerformRequest(ref short ServerResult, ref byte[] Reply)
    {
        TElFileOCSPClient Self = this;
        byte[] Request = null;
        int Result;
        if (FOnOCSPValidationNeeded == null)
        {
            Result = 79877;
            return Result;
        }

        MemoryStream InStream = new MemoryStream();
        MemoryStream OutStream = new MemoryStream();
        try
        {
            Self.CreateRequest(ref Request);
            InStream.Write(Request, 0, Request != null ? Request.Length : 0);
            // Rewinds so the handler reads the request from its first byte.
            InStream.Position = 0L;
            // Handled starts true, so a handler that never touches it counts as having answered;
            // setting it to false returns SB_OCSP_ERROR_NO_REPLY.
            bool Handled = true;
            FOnOCSPValidationNeeded(this, Self.URL, InStream, OutStream, ref Handled);
            if (!Handled)
            {
                Result = SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_REPLY;
                return Result;
            }

            // Reply is sized to everything the handler wrote; an empty output stream returns
            // SB_OCSP_ERROR_WRONG_DATA.
            SBUtils.Unit.SetLength(ref Reply, (int)OutStream.Length);
            if ((Reply != null ? Reply.Length : 0) == 0)
            {
                Result = SBOCSPCommon.__Global.SB_OCSP_ERROR_WRONG_DATA;
                return Result;
            }

            OutStream.Position = 0L;
            OutStream.Read(Reply, 0, Reply != null ? Reply.Length : 0);
            Result = Self.ProcessReply(Reply, ref ServerResult);
        }
        finally
        {
            // Both streams are released in finally, so early returns and exceptions from the
            // handler or ProcessReply still free them.
            object _TmpStream = InStream;
            SBUtils.Unit.FreeAndNil(ref _TmpStream);
            InStream = (MemoryStream)_TmpStream;
            _TmpStream = OutStream;
            SBUtils.Unit.FreeAndNil(ref _TmpStream);
            OutStream = (MemoryStream)_TmpStream;
        }

        return Result;
    }
    
    public event TSBOCSPValidationNeededEvent OnOCSPValidationNeeded
    {
        add
        {
            FOnOCSPValidationNeeded = (TSBOCSPValidationNeededEvent)Delegate.Combine(FOnOCSPValidationNeeded, value);
        }

        remove
        {
            FOnOCSPValidationNeeded = (TSBOCSPValidationNeededEvent)Delegate.Remove(FOnOCSPValidationNeeded, value);
        }
    }
    
    public TElFileOCSPClient(TSBComponentBase Owner) : base(Owner)
    {
    }
    
    public TElFileOCSPClient()
    {
    }
}

[ComVisible(true)]
public abstract class TElCustomOCSPClientFactory
{
    public abstract bool SupportsLocation( string URI);
    
    public abstract TElOCSPClient GetClientInstance( object Validator);
    
    protected TElCustomOCSPClientFactory()
    {
    }
}

[ComVisible(true)]
public class TElOCSPClientManager : TSBDisposableBase
{
    private System.Collections.ArrayList FFactoryList;
    
    public TElOCSPClientManager()
    {
        FFactoryList = new System.Collections.ArrayList();
    }
    
    public override void Destroy()
    {
        object _TmpFFactoryList = FFactoryList;
        SBUtils.Unit.FreeAndNil(ref _TmpFFactoryList);
        FFactoryList = (System.Collections.ArrayList)_TmpFFactoryList;
        base.Destroy();
    }
    
    /// <summary>
    /// Factories are tried in registration order, and the first whose SupportsLocation returns true
    /// supplies the client. Returns null when none matches or nothing is registered.
    /// </summary>
    public TElOCSPClient FindOCSPClientByLocation( string Location,  object Validator)
    {
        TElOCSPClient Result = null;
        for (int i = 0; i < FFactoryList.Count; i++)
        {
            TElCustomOCSPClientFactory Factory = FFactoryList[i] as TElCustomOCSPClientFactory;
            if (Factory.SupportsLocation(Location))
            {
                Result = Factory.GetClientInstance(Validator);
                break;
            }
        }

        return Result;
    }
    
    public void RegisterOCSPClientFactory( TElCustomOCSPClientFactory Factory)
    {
        // The IndexOf check stops a factory from being registered twice;
        // UnregisterOCSPClientFactory removes it and does nothing if it is absent.
        if (FFactoryList.IndexOf(Factory) < 0)
        {
            FFactoryList.Add(Factory);
        }
    }
    
    public void UnregisterOCSPClientFactory( TElCustomOCSPClientFactory Factory)
    {
        FFactoryList.Remove(Factory);
    }
}

}
