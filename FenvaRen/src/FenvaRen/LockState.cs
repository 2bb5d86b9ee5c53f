/*
 * Lock state as one of three values: unlocked, read-locked or write-locked.
 */
namespace FenvaRen
{
    internal enum LockState
    {
        Unlocked = 0,
        ReadLocked = 1,
        WriteLocked = 2
    }
}
