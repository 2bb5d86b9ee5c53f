using System.Runtime.InteropServices;

namespace RoboFTPServer;

[TypeIdentifier("1F562E8C-E3D2-4459-8613-1CEAD4B24545", "RoboFTPServer.RestrictBehaviors")]
public enum RestrictBehaviors
{
    /// <summary>
    /// Members take implicit values 0, 1, 2, which must match the server's type library.
    /// </summary>
    RestrictNone,
    RestrictExcept,
    RestrictOnly
}
