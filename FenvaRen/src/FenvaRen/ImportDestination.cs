/*
 * Import destination, one of CU (0), LM (1) or Original (2).
 */
namespace FenvaRen
{
    public enum ImportDestination
    {
        CU = 0,
        LM = 1,
        Original = 2
    }
}
