/*
 * One class holds a single static field typed as plain object.
 */
namespace SBHID
{
internal static class TSBHIDDeviceObject
{
  public static object Value;
}
}
