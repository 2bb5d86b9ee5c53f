// Stand-in for the server program's RSUserConfig, RSVirtualFolder, RSFolderShare and RSSession: a user
// account of one server, its virtual folders, shared folders, SSH public keys and per-user event scripts,
// and its connected sessions (none: no client can connect to the stand-in).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace RoboFTPServer;

public interface IRSUserConfig
{
    string this[ServerEvents serverEvent] { get; set; }
}

public class RSUserConfig : IRSUserConfig
{
    internal readonly Dictionary<ServerEvents, string> events = new Dictionary<ServerEvents, string>();

    public string Name { get; set; } = "";
    public string PasswordHash { get; set; } = "";

    /// <summary>Sets the password; the server keeps only its hash (SHA-256 of the UTF-8 text, hex).</summary>
    public string Password
    {
        set
        {
            using (SHA256 sha = SHA256.Create())
                PasswordHash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(value))).Replace("-", "");
        }
    }
    public UserAuth Auth { get; set; }
    public string Domain { get; set; } = "";
    public string Home { get; set; } = "";
    public int MaxTransferRate { get; set; }
    /// <summary>"" when the account never expires.</summary>
    public string ExpirationDate { get; set; } = "";
    public bool LockedOut { get; set; }
    public RSStringCollection PublicKeys { get; } = new RSStringCollection();
    public RSVirtualFolderCollection VirtualFolders { get; } = new RSVirtualFolderCollection();
    public RSSessionCollection Sessions { get; } = new RSSessionCollection();
    /// <summary>Sub-folders of the home folder the user shares.</summary>
    public RSFolderShareCollection Shares { get; } = new RSFolderShareCollection();

    /// <summary>The script run on the event for this user, "" for none.</summary>
    public string this[ServerEvents serverEvent]
    {
        get { string script; return events.TryGetValue(serverEvent, out script) ? script : ""; }
        set { events[serverEvent] = value ?? ""; }
    }
}

public class RSVirtualFolder : IRSVirtualFolder
{
    public string Name { get; set; } = "";
    public string Relative { get; set; } = "";
    public string Resolved { get; set; } = "";
    public int Permissions { get; set; } = (int)RoboPermissions.PermissionsAll;
}

/// <summary>A shared sub-folder: its path, when the share ends (DateTime.FromOADate(0) = never) and the
/// RoboPermissions it grants.</summary>
public class RSFolderShare
{
    public string Path { get; set; } = "";
    public DateTime Expires { get; set; } = DateTime.FromOADate(0);
    public int Permissions { get; set; }
}

public class RSSession
{
    public string Login { get; internal set; }
    public string RemoteIP { get; internal set; }
    public string Protocol { get; internal set; }
    public DateTime LogonTime { get; internal set; }
    public int UID { get; internal set; }
}
