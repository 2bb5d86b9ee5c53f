/*
 * One class holds a single static array of TSBJWKeyAlgorithm values.
 */
namespace SBJWCrypto
{
internal static class TSBJWKeyAlgorithms
{
  public static SBJWCrypto.TSBJWKeyAlgorithm[] Value;
}
}
