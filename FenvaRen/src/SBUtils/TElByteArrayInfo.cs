/*
 * Pairs a byte array with its owning manager, a length and a vacancy flag; it has no behavior.
 */
namespace SBUtils
{
using SBUtils;
using SBStrUtils;

    internal class TElByteArrayInfo : TSBDisposableBase
    {
    protected internal TElByteArrayManager FOwner;
    protected internal byte[] FArray;
    protected internal int FLength;
    protected internal bool FVacant;
    public TElByteArrayInfo() : base()
    {
    }
    
    }
}
