using System.Runtime.InteropServices;

namespace RoboFTPServer;

[TypeIdentifier("1F562E8C-E3D2-4459-8613-1CEAD4B24545", "RoboFTPServer.UserAuth")]
public enum UserAuth
{
    /// <summary>
    /// Values 0 to 9 follow declared order; reordering changes what the server receives.
    /// </summary>
    AuthNTLM,
    AuthEither,
    AuthAnonymous,
    AuthCert,
    AuthPassword,
    AuthBoth,
    AuthBothNTLM,
    AuthNTLMGroup,
    AuthBothNTLMGroup,
    AuthEitherNTLM
}
