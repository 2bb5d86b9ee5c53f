/*
 * Ten authentication choices numbered 0 to 9 in order, so AuthNTLM is the default zero value.
 */
using System.Runtime.InteropServices;

namespace RoboFTPServer;

public enum UserAuth
{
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
