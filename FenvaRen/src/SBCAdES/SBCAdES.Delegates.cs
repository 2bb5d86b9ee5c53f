/*
 * COM-visible callback types for CAdES signing. Two receive the signature and a TSP client before
 * a timestamp or a typed validation timestamp is added, and one receives the signature,
 * certificate and chain storage before signing.
 */
using System.Runtime.InteropServices;

namespace SBCAdES
{
    [ComVisible(true)]
    public delegate void TSBCAdESBeforeAddTimestampEvent(object Sender, SBCMS.TElCMSSignature Signature, SBTSPClient.TElCustomTSPClient TSPClient);

    [ComVisible(true)]
    public delegate void TSBCAdESBeforeAddValidationTimestampEvent(object Sender, SBCMS.TElCMSSignature Signature, SBCMS.TSBCMSTimestampType TimestampType, SBTSPClient.TElCustomTSPClient TSPClient);

    [ComVisible(true)]
    public delegate void TSBCAdESBeforeSignEvent(object Sender, SBCMS.TElCMSSignature Signature, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain);
}
