// Stand-in for System.ServiceProcess.ServiceController (Mono throws NotImplementedException): the
// members the programs call, acting on the service records of ServiceManager.ServiceRecords. There is
// no service process behind it: starting a service marks it running, stopping marks it stopped.
using System;
using System.Threading;
using ServiceManager;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message) { }
    }

    public class ServiceController
    {
        private readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
        }

        /// <summary>Throws InvalidOperationException when the service is not installed, as Windows does.</summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (!ServiceRecords.Installed(serviceName))
                    throw new InvalidOperationException("Service " + serviceName + " was not found on computer '.'.");
                string state;
                ServiceRecords.Read(serviceName).TryGetValue("State", out state);
                return state == "Running" ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public void Start()
        {
            if (Status == ServiceControllerStatus.Running)
                throw new InvalidOperationException("Cannot start service " + serviceName + " on computer '.'. An instance of the service is already running.");
            ServiceRecords.Set(serviceName, "Started", DateTime.UtcNow.Ticks.ToString());
            ServiceRecords.Set(serviceName, "State", "Running");
        }

        public void Stop()
        {
            if (Status == ServiceControllerStatus.Stopped)
                throw new InvalidOperationException("Cannot stop " + serviceName + " service on computer '.'. The service has not been started.");
            ServiceRecords.Set(serviceName, "State", "Stopped");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                    throw new System.ServiceProcess.TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        /// <summary>Status is read from the records on every call, so there is nothing cached to refresh.</summary>
        public void Refresh()
        {
        }

        public void Close()
        {
        }
    }
}
