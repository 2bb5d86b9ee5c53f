/*
 * Connects to a remote Quartz scheduler over .NET Remoting. GetProxy registers one static TCP
 * client channel built from CreateConfiguration, gets the proxy at Address, and sets its token
 * impersonation level when Secured is true. The same proxy is kept statically as
 * IRoboSchedulerExtensions, so SchedulerExtensions stays null until GetProxy has run. Set Address,
 * Timeout, Secured and Impersonate before the first call, because the channel is built only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quartz;
using Quartz.Simpl;
using Quartz.Spi;

using Common.Logging;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Quartz.Impl;
  
namespace FenvaRen.Schedule
{
  #region RemotableDefaultScheduler
  /// <summary>
  /// Creates the remoting proxy for the scheduler
  /// </summary>
  public class RoboSchedulerProxyFactory : IRemotableSchedulerProxyFactory
  {
    /// <summary>
    /// Remoting Address
    /// </summary>
    public string Address { private get; set; }

    /// <summary>
    /// remoting timeout
    /// </summary>
    public int Timeout { private get; set; }

    /// <summary>
    /// TRUE for remote
    /// </summary>
    public bool Secured { private get; set; }

    /// <summary>
    /// TRUE for remote
    /// </summary>
    public bool Impersonate { private get; set; }

    /// <summary>
    /// Shared by all instances; each GetProxy call replaces it with the newest proxy.
    /// </summary>
    static IRoboSchedulerExtensions storage;
    /// <summary>
    /// return subsystem inteface
    /// </summary>
    static public IRoboSchedulerExtensions SchedulerExtensions { get { return storage; } }


    private ILog logger = LogManager.GetLogger<RoboSchedulerProxyFactory>(); // create a logger for ourselves
    /// <summary>
    /// Static, so the channel is registered once per process; later calls reuse it even if Secured
    /// or Timeout changed.
    /// </summary>
    static TcpClientChannel channel;

    public RoboSchedulerProxyFactory()
    {
    }

    /// <summary>
    /// Create an IScheduler on the QuartzScheduler Ref
    /// </summary>
    /// <returns></returns>
    public IRemotableQuartzScheduler GetProxy()
    {
      if (channel == null)
      {
        IDictionary props = CreateConfiguration();
        BinaryClientFormatterSinkProvider CProvider = new BinaryClientFormatterSinkProvider(props, null);
 
        channel = new TcpClientChannel(props, CProvider);
        ChannelServices.RegisterChannel(channel, Secured);
      }

      IRemotableQuartzScheduler remoteScheduler = (IRemotableQuartzScheduler)Activator.GetObject(
        typeof(IRemotableQuartzScheduler), Address);

      // These properties belong to this proxy rather than to the shared channel, so the
      // impersonation level is applied on every call.
      IDictionary channelSinkProperties = ChannelServices.GetChannelSinkProperties(remoteScheduler);

      // enable impersonation...
      if (Secured)
      {
        if (Impersonate)
        {
          logger.Info("setting token authentication to impersonate");
          channelSinkProperties["tokenImpersonationLevel"] = "impersonation";
        }
        else
        {
          logger.Info("setting token authentication to identify");
          channelSinkProperties["tokenImpersonationLevel"] = "identification";
        }
      }
      else
        logger.Info("leaving remoting unsecured");

      // The cast assumes the remote scheduler also implements IRoboSchedulerExtensions.
      storage = (IRoboSchedulerExtensions)remoteScheduler;

      return remoteScheduler;
    }

    /// <summary>
    /// Create a configuration dictionary
    /// </summary>
    /// <returns></returns>
    protected virtual IDictionary CreateConfiguration()
    {
      IDictionary props = new Hashtable();

      props["name"] = "tcp";
      props["priority"] = "10";
      props["timeout"] = Timeout.ToString(); // milliseconds
      if (Secured)
      {
        props["secure"] = "true";
        // Without Impersonate no level is set here, while GetProxy still sets "identification" on
        // the proxy.
        if (Impersonate)
        {
          logger.Info("creating token authentication setting for impersonate");
          props["tokenImpersonationLevel"] = "impersonation";
        }
      }
      else
        logger.Info("creating remoting unsecured");
      return props;
    }
  }
    #endregion
}
