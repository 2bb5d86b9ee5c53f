/*
 * Four classes each hold one static Value: an int, two shorts under similar option names, and a
 * TElCertificateRequest reference.
 */
namespace SBPKCS10
{
internal static class TSBCertReqFileFormat
{
  public static int Value;
}
internal static class TSBCertificateRequestOption
{
  public static short Value;
}
internal static class TSBCertificateRequestOptions
{
  public static short Value;
}
internal static class ElCertificateRequest
{
  public static SBPKCS10.TElCertificateRequest Value;
}
}
