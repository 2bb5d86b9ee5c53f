// Stand-in for the server program's RSGlobalConfig (COM class 65C6DABF-AF6E-4468-BF5F-948762FDD4CE).
// Every instance is a view of the one server state, as every instance of the COM class is of the one
// server process: setters take effect at once, SaveConfig persists the state in the machine
// configuration (FTP\EventPoolCount, FTP\Servers), and the state is read from there again whenever the
// RoboFTPServer service has been started anew, as the server does when it starts. It holds no licence.
using System;
using System.Collections.Generic;
using System.Globalization;
using FenvaRen;
using ServiceManager;

namespace RoboFTPServer;

/// <summary>
/// All instances share static state under one lock. The constructor reloads that state when Servers
/// is unset or the service record's Started value differs from the one last loaded. SaveConfig
/// clears FTP\Servers and saves each server in turn. Save rewrites one server's numbered key by its
/// 1-based place in Servers, throwing if it is not there. Load builds each server with its users,
/// keys, folders and shares through ConfigStore.
/// </summary>
public class RSGlobalConfig
{
    private const string ServiceName = "RoboFTPServer";
    private static readonly object sync = new object();
    private static RSServerCollection servers;
    private static int eventPoolCount;
    private static string loadedRun;

    public RSGlobalConfig()
    {
        lock (sync)
        {
            Dictionary<string, string> service = ServiceRecords.Read(ServiceName);
            string run = null;
            if (service != null)
                service.TryGetValue("Started", out run);
            if (servers == null || run != loadedRun)
            {
                Load();
                loadedRun = run;
            }
        }
    }

    public RSServerCollection Servers => servers;

    public string InstallDir => Configuration().InstallDir.TrimEnd('\\');

    /// <summary>The stand-in holds no licence.</summary>
    public bool IsLicensed => false;

    public int EventPoolCount
    {
        get { return eventPoolCount; }
        set { eventPoolCount = value; }
    }

    public string Version => "3.5";

    public void SaveConfig()
    {
        lock (sync)
        {
            IConfigManager ftp = Configuration().DescendPath("FTP", true);
            ftp.Write("EventPoolCount", eventPoolCount);
            ftp.DeleteKey("Servers");
            for (int i = 1; i <= servers.Count; i++)
                Save(servers[i]);
        }
    }

    internal static void Save(RSServerConfig server)
    {
        lock (sync)
        {
            int index = servers.items.IndexOf(server) + 1;
            if (index == 0)
                throw new InvalidOperationException("The server is not in Servers.");
            IConfigManager ftp = Configuration().DescendPath("FTP", true);
            ftp.Write("EventPoolCount", eventPoolCount);
            IConfigManager list = ftp.DescendPath("Servers", true);
            list.Write("Count", servers.Count);
            list.DeleteKey(index.ToString());
            IConfigManager key = list.DescendPath(index.ToString(), true);
            ConfigStore.Write(key, server, server.events);
            ConfigStore.WriteList(key, "RestrictedHosts", server.RestrictedHosts, (k, host) => k.Write("Value", host));
            ConfigStore.WriteList(key, "Users", server.Users, (k, user) =>
            {
                ConfigStore.Write(k, user, user.events);
                ConfigStore.WriteList(k, "PublicKeys", user.PublicKeys, (kk, publicKey) => kk.Write("Value", publicKey));
                ConfigStore.WriteList(k, "VirtualFolders", user.VirtualFolders, (kk, folder) => ConfigStore.Write(kk, folder, null));
                ConfigStore.WriteList(k, "Shares", user.Shares, (kk, share) =>
                {
                    kk.Write("Path", share.Path);
                    kk.Write("Expires", share.Expires.ToOADate().ToString(CultureInfo.InvariantCulture));
                    kk.Write("Permissions", share.Permissions);
                });
            });
        }
    }

    private static void Load()
    {
        IConfigManager ftp = Configuration().DescendPath("FTP", true);
        eventPoolCount = ftp.Read("EventPoolCount", 0);
        servers = new RSServerCollection();
        ConfigStore.ReadList(ftp, "Servers", servers, key =>
        {
            RSServerConfig server = new RSServerConfig();
            ConfigStore.Read(key, server, server.events);
            ConfigStore.ReadList(key, "RestrictedHosts", server.RestrictedHosts, k => k.Read("Value", ""));
            ConfigStore.ReadList(key, "Users", server.Users, k =>
            {
                RSUserConfig user = new RSUserConfig();
                ConfigStore.Read(k, user, user.events);
                ConfigStore.ReadList(k, "PublicKeys", user.PublicKeys, kk => kk.Read("Value", ""));
                ConfigStore.ReadList(k, "VirtualFolders", user.VirtualFolders, kk =>
                {
                    RSVirtualFolder folder = new RSVirtualFolder();
                    ConfigStore.Read(kk, folder, null);
                    return folder;
                });
                ConfigStore.ReadList(k, "Shares", user.Shares, kk => new RSFolderShare
                {
                    Path = kk.Read("Path", ""),
                    Expires = DateTime.FromOADate(double.Parse(kk.Read("Expires", "0"), CultureInfo.InvariantCulture)),
                    Permissions = kk.Read("Permissions", 0)
                });
                return user;
            });
            // A starting server starts the listeners that are set to run.
            server.Listening = server.RunServer;
            return server;
        });
    }

    private static IConfigManager Configuration()
    {
        return new RoboConfigManager<RoboXMLConfig>("Robo-FTP_Server 3.5", ConfigScope.Machine, true);
    }
}
