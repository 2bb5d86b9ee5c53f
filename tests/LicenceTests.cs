using System.Configuration;
using System.Net;
using System.Net.Sockets;
using FenvaRen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The licence on this machine: the licence DLL stand-in holds none and the licence server stand-in refuses.
    /// </summary>
    public class LicenceTests
    {
        /// <summary>
        /// Starts the licence server stand-in on a free loopback port and points FenvaRen's LicenseServiceUrl setting at it.
        /// </summary>
        private static HttpListener StartLicenseServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = LicenseServer.Program.Start(port);
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(RoboLicenseServer).Assembly.GetType("FenvaRen.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["LicenseServiceUrl"] = string.Format("http://127.0.0.1:{0}/activate_roboftp/soap-service-new.php", port);
            return listener;
        }

        [Fact]
        public void ActivationIsRefusedByTheLicenseServer()
        {
            HttpListener listener = StartLicenseServer();
            try
            {
                RoboLicenseServer server = new RoboLicenseServer();
                Assert.True(RoboLicenseServer.ServerReachable);
                Assert.Equal("", server.GetSiteKey(new RoboLicenseInternals().SiteCode));
                Assert.Contains("refused", server.ErrorText);
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void GatesThatAskTheLicenceStayClosed()
        {
            // The Amazon S3 site type of SiteSettingsForm asks IsLicenseEval() || IsLicenseEnterprise().
            Assert.False(ProcessUtils.IsLicenseEval() || ProcessUtils.IsLicenseEnterprise());
            Assert.False(ProcessUtils.IsLicenseNormal());
            Assert.False(LicenseUtils.IsLicensed(1));
            uint nMaxCopies;
            Assert.False(ProcessUtils.GetMaxNumberCopies(out nMaxCopies));
        }
    }
}
