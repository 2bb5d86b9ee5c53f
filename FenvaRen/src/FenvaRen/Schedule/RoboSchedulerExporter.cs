using System.Collections;
using Quartz.Simpl;

namespace FenvaRen.Schedule
{
    /// <summary>
    /// Exports the service's scheduler over remoting as a RoboSchedulerWrapper, so every remote
    /// call is checked against the caller's rights. Secured and Impersonate come from
    /// quartz.scheduler.exporter.secured and .impersonate and must match the client's channel
    /// (RoboSchedulerProxyFactory).
    /// </summary>
    public class RoboSchedulerExporter : RemotingSchedulerExporter
    {
        RoboSchedulerWrapper wrapper;

        public bool Secured { get; set; }
        public bool Impersonate { get; set; }

        public override void Bind(IRemotableQuartzScheduler scheduler)
        {
            wrapper = new RoboSchedulerWrapper(scheduler);
            base.Bind(wrapper);
        }

        public override void UnBind(IRemotableQuartzScheduler scheduler)
        {
            base.UnBind(wrapper ?? scheduler);
        }

        protected override IDictionary CreateConfiguration()
        {
            IDictionary props = base.CreateConfiguration();
            if (Secured)
            {
                props["secure"] = "true";
                if (Impersonate)
                {
                    props["impersonate"] = "true";
                }
            }
            return props;
        }
    }
}
