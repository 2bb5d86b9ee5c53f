using System.Runtime.InteropServices;

namespace RoboFTPServer;

[TypeIdentifier("1F562E8C-E3D2-4459-8613-1CEAD4B24545", "RoboFTPServer.ServerEvents")]
public enum ServerEvents
{
    /// <summary>
    /// Implicit values run 0 to 15 in declared order, matching the server's type library; inserting
    /// or reordering members shifts them.
    /// </summary>
    LogonEvent,
    LogoffEvent,
    ChgDirEvent,
    UploadCompleteEvent,
    DownloadCompleteEvent,
    ServerStartEvent,
    DeleteCompleteEvent,
    RenameCompleteEvent,
    EmailShareInvite,
    NoEvent,
    PostEvent,
    PostReceivedEvent,
    PostCompleteEvent,
    UploadBeginEvent,
    DownloadBeginEvent,
    ListDirEvent
}
