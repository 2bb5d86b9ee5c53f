/*
 * Two classes each hold one static int Value, under similar names.
 */
namespace SBCAdES
{
internal static class TSBCAdESCompatibilityError
{
  public static int Value;
}
internal static class TSBCAdESCompatibilityErrors
{
  public static int Value;
}
}
