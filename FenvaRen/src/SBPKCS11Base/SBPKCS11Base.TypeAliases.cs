/*
 * Seven classes each hold one static Value of the named kind. The notification flag and key type
 * use uint, the user type and both storage-option names use int, the session state uses short, and
 * TCKAttributes holds a TPKCS11Attribute array.
 */
namespace SBPKCS11Base
{
internal static class TElPKCS11NotificationFlag
{
  public static uint Value;
}
internal static class TElPKCS11UserType
{
  public static int Value;
}
internal static class TElPKCS11KeyType
{
  public static uint Value;
}
internal static class TElPKCS11SessionState
{
  public static short Value;
}
internal static class TSBPKCS11StorageOption
{
  public static int Value;
}
internal static class TSBPKCS11StorageOptions
{
  public static int Value;
}
internal static class TCKAttributes
{
  public static SBPKCS11Common.TPKCS11Attribute[] Value;
}
}
