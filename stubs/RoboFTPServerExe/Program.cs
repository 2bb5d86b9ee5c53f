// Stand-in for the server program RoboFTPServer.exe: "-Service ACCOUNT:MODE [PASSWORD]" registers the
// RoboFTPServer service (MODE Automatic, Manual or Disabled) with the service stand-in, "-UnRegServer"
// removes it. There is no server to run.
using System;
using ServiceManager;

namespace RoboFTPServer;

internal static class Program
{
    private const string ServiceName = "RoboFTPServer";

    private static int Main(string[] args)
    {
        try
        {
            if (args.Length == 1 && args[0].Equals("-UnRegServer", StringComparison.OrdinalIgnoreCase))
            {
                ServiceRecords.Remove(ServiceName);
                return 0;
            }
            if (args.Length >= 2 && args[0].Equals("-Service", StringComparison.OrdinalIgnoreCase) && args[1].LastIndexOf(':') > 0)
            {
                string account = args[1].Substring(0, args[1].LastIndexOf(':'));
                string mode = args[1].Substring(args[1].LastIndexOf(':') + 1);
                // The service database names the start modes and the network service account so.
                if (mode.Equals("Automatic", StringComparison.OrdinalIgnoreCase))
                    mode = "Auto";
                else if (!mode.Equals("Manual", StringComparison.OrdinalIgnoreCase) && !mode.Equals("Disabled", StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("Unknown start mode " + mode);
                if (account.Equals("NetworkService", StringComparison.OrdinalIgnoreCase))
                    account = @"NT AUTHORITY\NetworkService";
                ServiceRecords.Install(ServiceName, account, mode);
                return 0;
            }
            Console.Error.WriteLine("Usage: RoboFTPServer -Service ACCOUNT:Automatic|Manual|Disabled [PASSWORD] | -UnRegServer");
            return 1;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }
}
