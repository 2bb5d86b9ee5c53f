/*
 * Holds a shared value as string, byte array and 64-bit integer; Assign takes all three from
 * another item, passing the array through CloneArray.
 */
namespace SBUtils
{
    internal class TElSharedValueItem : TSBDisposableBase
    {
    protected internal string FVS;
    protected internal byte[] FVA;
    protected internal long FVI;
    protected internal void Assign(TElSharedValueItem Src)
    {
        FVS = Src.FVS;
        FVA = __Global.CloneArray(Src.FVA);
        FVI = Src.FVI;
    }
    
    public TElSharedValueItem() : base()
    {
    }
    
    }
}
