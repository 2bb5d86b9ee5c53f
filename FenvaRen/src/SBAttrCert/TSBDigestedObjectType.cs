/*
 * Digested object kind, numbered 0–2, with unknown as 0.
 */
using System.Runtime.InteropServices;

namespace SBAttrCert
{
    [ComVisible(true)]
    public enum TSBDigestedObjectType
    {
        dotUnknown = 0,
        dotPublicKey = 1,
        dotPublicKeyCert = 2
    }
}
