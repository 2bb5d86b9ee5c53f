// Stand-in for the server program's RSServerConfig: one listener's settings (FTP/FTPS/HTTP(S) or SFTP),
// its users and event scripts. Settings are live; SaveConfig persists the server and the shared global
// values (the event pool size) in the machine configuration; StartServer/StopServer record the
// listener's state (no listener runs here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace RoboFTPServer;

public interface IRSServerConfig
{
    string this[ServerEvents serverEvent] { get; set; }
}

public class RSServerConfig : IRSServerConfig
{
    internal readonly Dictionary<ServerEvents, string> events = new Dictionary<ServerEvents, string>();

    public string Name { get; set; } = "";
    public string BindAddress { get; set; } = "";
    public string Banner { get; set; } = "";
    public string LogoutMsg { get; set; } = "";
    public string RootDirectory { get; set; } = "";
    public string PasvIP { get; set; } = "";
    public string CertPath { get; set; } = "";
    public string DisabledCommands { get; set; } = "";
    public string RSAKeyPath { get; set; } = "";
    public string DSAKeyPath { get; set; } = "";
    public string ECDSAKeyPath { get; set; } = "";
    public string LogFilePath { get; set; } = "";
    public string ConfigSyncSlaves { get; set; } = "";
    public string ConfigSyncSlaveID { get; set; } = "";
    public int FTPPort { get; set; } = 21;
    public int SSHPort { get; set; } = 22;
    public int HTTPPort { get; set; } = 80;
    public int HTTPSPort { get; set; } = 443;
    public int ImplicitPort { get; set; } = 990;
    public int MaxConnections { get; set; }
    public int PerUserConnections { get; set; }
    public int Timeout { get; set; }
    public int MinPasvPort { get; set; }
    public int MaxPasvPort { get; set; }
    public int SecurityLevel { get; set; }
    public int RotatedLogFiles { get; set; }
    public int LogFileMaxSize { get; set; }
    public int MaxFailedLogins { get; set; }
    public int ConfigSyncBehavior { get; set; }
    public bool RunServer { get; set; }
    public bool FTPRequireSSL { get; set; }
    public bool LogEvents { get; set; }
    public bool LogResolveIP { get; set; }
    public bool ExtendedLogging { get; set; }
    public bool LoginDisabled { get; set; }
    public RestrictBehaviors RestrictHostsBehavior { get; set; }
    public ServerEvtScriptModes ServerEventScriptMode { get; set; }
    public RSStringCollection RestrictedHosts { get; } = new RSStringCollection();
    public RSUserCollection Users { get; } = new RSUserCollection();

    /// <summary>Whether the listener was started; a stand-in records it, nothing listens.</summary>
    internal bool Listening { get; set; }

    /// <summary>The script run on the event, "" for none.</summary>
    public string this[ServerEvents serverEvent]
    {
        get { string script; return events.TryGetValue(serverEvent, out script) ? script : ""; }
        set { events[serverEvent] = value ?? ""; }
    }

    public void SaveConfig()
    {
        RSGlobalConfig.Save(this);
    }

    public void StartServer()
    {
        Listening = true;
    }

    public void StopServer()
    {
        Listening = false;
    }

    /// <summary>Disconnects the session of that protocol and id.</summary>
    public void BootSession(string protocol, int uid)
    {
        foreach (RSUserConfig user in Users)
            foreach (RSSession session in user.Sessions)
                if (session.Protocol == protocol && session.UID == uid)
                {
                    user.Sessions.items.Remove(session);
                    return;
                }
        throw new ArgumentException("No session " + protocol + " " + uid);
    }

    /// <summary>
    /// Sends the file or folder at localPath to a config-sync slave's HTTP listener, logging on as
    /// slaveId with password reversedId: each file goes by HTTP PUT under its name relative to
    /// localPath's folder; a missing path sends nothing.
    /// </summary>
    public void PushConfig(string host, int port, string slaveId, string reversedId, int timeoutSeconds, string localPath)
    {
        using (TcpClient probe = new TcpClient())
        {
            bool connected;
            try
            {
                connected = probe.ConnectAsync(host, port).Wait(timeoutSeconds * 1000);
            }
            catch (AggregateException)
            {
                connected = false;
            }
            if (!connected)
                throw new Exception("Connection error: 1150 (" + host + ":" + port + ")");
        }
        string root = Path.GetDirectoryName(Path.GetFullPath(localPath).TrimEnd(Path.DirectorySeparatorChar));
        string[] files = Directory.Exists(localPath) ? Directory.GetFiles(localPath, "*", SearchOption.AllDirectories) : File.Exists(localPath) ? new[] { localPath } : new string[0];
        using (WebClient client = new WebClient())
        {
            client.Credentials = new NetworkCredential(slaveId, reversedId);
            foreach (string file in files)
            {
                string relative = Path.GetFullPath(file).Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                try
                {
                    client.UploadFile(new UriBuilder("http", host, port, relative).Uri, "PUT", file);
                }
                catch (WebException ex)
                {
                    throw new Exception("Upload error: " + relative + ": " + ex.Message, ex);
                }
            }
        }
    }
}
