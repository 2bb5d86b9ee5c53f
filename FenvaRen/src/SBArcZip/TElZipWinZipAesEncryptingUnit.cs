/*
 * Encrypts entries for WinZip AES. InitializeProcessing takes the salt size from the entry's key
 * size and clears FHeaderWritten. FinalizeProcessing relies on ProcessBlock and the inherited HMAC
 * and AES contexts. If no block was processed, it sends an empty one through ProcessBlock, then
 * outputs the first 10 bytes of the finished HMAC. After that it frees the HMAC and AES contexts
 * and their keys before the base finalization.
 */
namespace SBArcZip
{
using SBUtils;
using SBHashFunction;
using SBSymmetricCrypto;
using SBZipUtils;
using static SBUtils.__Global;

/// <summary>
///   The unit that performs encryption of items
///   to be understood by WinZip's AES.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public partial class TElZipWinZipAesEncryptingUnit : TElZipWinZipAesBaseUnit
{
    protected bool FHeaderWritten;
    /// <summary>
    /// 8, 12 or 16 bytes for key sizes 128, 192 or 256; any other key size throws in
    /// InitializeProcessing.
    /// </summary>
    protected int FSaltSize;


    // -------- Public methods ------------ //
    public TElZipWinZipAesEncryptingUnit() : base()
    {
        FHeaderWritten = false;
        FSaltSize = 0;
    }


    public override void Destroy()
    {
        if (FProcessingInProgress)
            FinalizeProcessing();
        base.Destroy();
        return;
    }

    
    public override void InitializeProcessing()
    {
        base.InitializeProcessing();
        // The key size determines the size of the salt
        if (FProcessingEntry.WinZipAesKeySize == 128u)
        {
            FSaltSize = 8;
        }
        else
            if (FProcessingEntry.WinZipAesKeySize == 192u)
            {
                FSaltSize = 12;
            }
            else
                if (FProcessingEntry.WinZipAesKeySize == 256u)
                {
                    FSaltSize = 16;
                }
                else
                    throw new EElZipError(124944, "Invalid key size");

        FHeaderWritten = false;
        return;
    }


    public override void FinalizeProcessing()
    {
        byte[] Data = null;
        int Size;

        if (!FHeaderWritten)
        {
            Size = (int)0;
            SetLength(ref Data, 0);
            // An entry with no data still goes through ProcessBlock once, with a zero-length
            // block, so that step runs before the HMAC is finished.
            ProcessBlock(Data, 0, ref Size);
        }

        Data = FHMACCtx.Finish();
        // Only the first 10 bytes of the HMAC digest are output.
        DoOutputData(Data, 0, 10);
        ReleaseArray(ref Data);
        // The contexts and keys are freed here, so Destroy's null checks skip them later.
        object TempObj = FHMACCtx;
        FreeAndNil(ref TempObj);
        FHMACCtx = (TElHashFunction)TempObj;
        TempObj = FHMACKey;
        FreeAndNil(ref TempObj);
        FHMACKey = (TElHMACKeyMaterial)TempObj;
        TempObj = FAESCtx;
        FreeAndNil(ref TempObj);
        FAESCtx = (TElSymmetricCrypto)TempObj;
        TempObj = FAESKey;
        FreeAndNil(ref TempObj);
        FAESKey = (TElSymmetricKeyMaterial)TempObj;
        base.FinalizeProcessing();
        return;
    }

}
}
