/*
 * Server event kinds numbered implicitly from 0; inserting or reordering members shifts every
 * later value, e.g. ListDirEvent is 15.
 */
using System.Runtime.InteropServices;

namespace RoboFTPServer;

public enum ServerEvents
{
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
