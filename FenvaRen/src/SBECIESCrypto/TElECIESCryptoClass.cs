/*
 * One class holds a single static field of the TElECIESCrypto MetaClass type.
 */
namespace SBECIESCrypto
{
internal static class TElECIESCryptoClass
{
  public static SBECIESCrypto.TElECIESCrypto.MetaClass Value;
}
}
