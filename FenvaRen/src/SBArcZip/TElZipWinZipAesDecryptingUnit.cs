/*
 * Sets up state for decrypting an entry. InitializeProcessing takes the salt size from the entry's
 * key size, clears the header and authentication-code buffers and flags, and works out how much
 * data remains once the salt and 12 more bytes are subtracted from the compressed size. Destroy
 * finalizes an unfinished run before releasing those buffers, and FinalizeProcessing defers to the
 * base unit.
 */
namespace SBArcZip
{
using SBUtils;
using SBZipUtils;
using static SBUtils.__Global;

/// <summary>
///   The unit that performs decryption of items
///   encrypted with WinZip's AES.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElZipWinZipAesDecryptingUnit : TElZipWinZipAesBaseUnit
{
    /// <summary>
    /// 8, 12 or 16 bytes for key sizes 128, 192 or 256; any other key size throws.
    /// </summary>
    protected uint FSaltSize;
    protected byte[] FHeaderData;
    protected bool FHeaderRead;
    protected bool FAuthCodeRead;
    // amount of data to decrypt
    protected ulong FDataToProcess;
    // data read from the stream
    protected byte[] FStreamHMAC;

    // -------- Public methods ------------ //
    public TElZipWinZipAesDecryptingUnit() : base()
    {

    }


    public override void Destroy()
    {
        if (FProcessingInProgress)
            FinalizeProcessing();
        ReleaseArray(ref FHeaderData);
        ReleaseArray(ref FStreamHMAC);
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

        FHeaderRead = false;
        SetLength(ref FHeaderData, 0);
        // Entries too short to hold the salt and the 12 extra bytes are rejected before the
        // subtraction, so it cannot wrap around.
        if (FProcessingEntry.CompressedSize < (ulong)FSaltSize + 12ul)
            throw new EElZipError(124944, "Invalid compressed size");
        // Example: a 256-bit key gives a salt of 16, so a compressed size of 100 leaves 100 - 16 -
        // 12 = 72 bytes.
        FDataToProcess = FProcessingEntry.CompressedSize - FSaltSize - 12ul;
        SetLength(ref FStreamHMAC, 0);
        FAuthCodeRead = false;
        return;
    }


    public override void FinalizeProcessing()
    {
        base.FinalizeProcessing();
        return;
    }
}
}
