/*
 * Three classes each hold one static short Value, two of them under similar transport names.
 */
namespace SBU2FCommon
{
internal static class TSBU2FTransport
{
  public static short Value;
}
internal static class TSBU2FTransports
{
  public static short Value;
}
internal static class TSBU2FJSAPIVersion
{
  public static short Value;
}
}
