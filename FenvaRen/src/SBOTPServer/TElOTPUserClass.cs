/*
 * One class holds a single static field of the TElOTPUser MetaClass type.
 */
namespace SBOTPServer
{
internal static class TElOTPUserClass
{
  public static SBOTPServer.TElOTPUser.MetaClass Value;
}
}
