/*
 * Four classes each hold one static Value: an array of byte arrays, an int array, and two ints.
 */
namespace SBCMC
{
internal static class TSBHashesList
{
  public static byte[][] Value;
}
internal static class TSBBodyPartList
{
  public static int[] Value;
}
internal static class TSBPKIPublicationAction
{
  public static int Value;
}
internal static class TSBPKIPublishMethod
{
  public static int Value;
}
}
