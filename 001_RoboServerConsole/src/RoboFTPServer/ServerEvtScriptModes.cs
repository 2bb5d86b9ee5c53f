using System.Runtime.InteropServices;

namespace RoboFTPServer;

[TypeIdentifier("1F562E8C-E3D2-4459-8613-1CEAD4B24545", "RoboFTPServer.ServerEvtScriptModes")]
public enum ServerEvtScriptModes
{
    /// <summary>
    /// Values 0, 1, 2 follow declared order and must match the server.
    /// </summary>
    SESModeNone,
    SESModeEach,
    SESModeAll
}
