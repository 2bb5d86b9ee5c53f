/*
 * Outcome status numbered 0–3, with Pending (0) as the default.
 */
namespace FenvaRen
{
    public enum Status
    {
        Pending = 0,
        Error = 1,
        Good = 2,
        Warning = 3
    }
}
