// -------------------------------------------------
// TElZipWinZipAesBaseUnit
//

namespace SBArcZip
{
using System;
using SBUtils;
using SBCryptoProv;
using SBHashFunction;
using SBSymmetricCrypto;
using SBCryptoProvManager;
using static SBUtils.__Global;

[System.Runtime.InteropServices.ComVisible(true)]
public class TElZipWinZipAesBaseUnit : TElZipProcessingUnit
{
    /// <summary>
    /// A non-empty stored password takes priority over the OnPasswordNeeded event in
    /// DoPasswordNeeded.
    /// </summary>
    protected string FPassword;
    protected TSBZipPasswordNeededEvent FOnPasswordNeeded;
    // Hash routines
    protected TElHashFunction FHMACCtx;
    /// <summary>
    /// Key material for FHMACCtx; Destroy frees it together with FHMACCtx, and only when FHMACCtx
    /// is not null.
    /// </summary>
    protected TElHMACKeyMaterial FHMACKey;
    // AES CTR mode introduced by WinZip
    protected TElSymmetricCrypto FAESCtx;
    /// <summary>
    /// Key material for FAESCtx; it is freed together with FAESCtx in the same way.
    /// </summary>
    protected TElSymmetricKeyMaterial FAESKey;
    /// <summary>
    /// Both buffers start empty and are emptied again when a FIPS-compliant provider manager
    /// switches on FUseOwnCtr.
    /// </summary>
    protected byte[] FCTRTail;
    protected byte[] FCounter;
    // WinZip with FIPS
    protected bool FUseOwnCtr;


    // -------- Protected methods ------------ //
    protected byte[] PRFHMACSHA1(byte [] APassword, byte [] Salt)
    {
        // Same as PBKDF2's HMAC
        TElHMACKeyMaterial km = new TElHMACKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
        km.Key = APassword;

        // The function is keyed by km, so the result is a keyed digest of Salt using APassword as
        // the key.
        TElHashFunction hf = new TElHashFunction(29441, km, FCryptoProviderManager, (TElCustomCryptoProvider)null);
        try
        {
            hf.Update(Salt);
            return hf.Finish();
        }
        finally
        {
            // The finally block frees both the hash function and the key material, even if Update
            // or Finish throws.
            object TempObj = hf;
            FreeAndNil(ref TempObj);
            hf = (TElHashFunction)TempObj;
            TempObj = km;
            FreeAndNil(ref TempObj);
            km = (TElHMACKeyMaterial)TempObj;
        }
    }


    /// <summary>
    /// Builds the result in 20-byte blocks. For block i, the first input is Salt followed by the
    /// 32-bit value i+1. Each of 1000 rounds runs PRFHMACSHA1 on the previous output and XORs it
    /// into Key, and Key becomes block i. Blocks are concatenated and cut to KeySize.
    /// </summary>
    protected byte[] DeriveKeyPBKDF2(byte [] APassword, byte [] Salt, int KeySize)
    {
        var _tempobj_ = this;
        // Derive a key of a specified KeySize for a password.
        // Use 1000 iterations to make it secure (WinZip specification).

        byte [] Key = null;
        byte [] Buffer = null;
        // Calculate the size of the key to be returned
        int hLen, i, j;
        int l;
        // A null salt is treated as empty, so the first round input is just the 4-byte block
        // number.
        int SaltLen = (Salt != null) ? Salt.Length : 0;

        // Always use SHA1 for HMAC-SHA1
        hLen = ((KeySize - 1) / 20 + 1);
        byte[] Result = null;
        SetLength(ref Result, hLen * 20);
        SetLength(ref Key, 20);
        int blocks = hLen - 1;
        i = (int)0;
        if (i <= blocks)
        {
            do
            {
                // Key gathers the XOR of all rounds, so it must start from zero for each block.
                FillByteArray(Key, (int)0, (int)20, (byte)(0));
                SetLength(ref Buffer, SaltLen + 4);
                SBMove(Salt, (int)0, Buffer, (int)0, SaltLen);
                // The block number is written right after the salt, at offset SaltLen.
                GetBytes32((uint)(i + 1), ref Buffer, SaltLen);
                int cnt = 1000 - 1;
                j = (int)0;
                if (j <= cnt)
                {
                    do
                    {
                        // Only the first round hashes the salt and counter; later rounds hash the
                        // previous round's output. This assumes each output has at least 20 bytes,
                        // because the XOR below reads 20.
                        Buffer = _tempobj_.PRFHMACSHA1(APassword, Buffer);
                        int counter = 20 - 1;
                        l = (int)0;
                        if (l <= counter)
                        {
                            do
                            {
                                Key[l] = (byte)((byte)((UInt32)(Key[l]) ^ (UInt32)(Buffer[l])));
                                l++;
                            }
                            while (!(l == counter + 1));
                        }

                        j++;
                    }
                    while (!(j == cnt + 1));
                }

                SBMove(Key, (int)0, Result, (int)(i * 20), (int)20);
                i++;
            }
            while (!(i == blocks + 1));
        }

        // Drops the surplus bytes of the last block.
        SetLength(ref Result, KeySize);
        ReleaseArrays(ref Key, ref Buffer);
        // Return the derived key
        return Result;
    }


    /// <summary>
    /// Resolution order: the stored password wins; otherwise the event is asked; if no handler is
    /// set, an empty passphrase with Cancel set to true is returned.
    /// </summary>
    protected void DoPasswordNeeded(object Param, ref string Passphrase, ref bool Cancel)
    {
        if (!string.IsNullOrEmpty(FPassword))
        {
            Passphrase = FPassword;
            Cancel = false;
        }
        else
        {
            if (FOnPasswordNeeded != null)
                FOnPasswordNeeded((object)(this), Param, ref Passphrase, ref Cancel);
            else
            {
                Passphrase = "";
                Cancel = true;
            }
        }
    }




    // -------- Public methods ------------ //
    public TElZipWinZipAesBaseUnit() : base()
    {
        // Contexts and keys start as null and counters as empty; they are assigned elsewhere, and
        // Destroy frees only the ones that were assigned.
        FOnPasswordNeeded = null;
        FPassword = "";
        FHMACCtx = null;
        FHMACKey = null;
        FAESCtx = null;
        FAESKey = null;
        SetLength(ref FCounter, 0);
        SetLength(ref FCTRTail, 0);
        FUseOwnCtr = false;

        return;
    }


    /// <summary>
    /// Finalizing first lets any pending output be produced before the contexts and keys are freed.
    /// </summary>
    public override void Destroy()
    {
        if (FProcessingInProgress)
            FinalizeProcessing();
        object TempObj;
        if (FHMACCtx != null)
        {
            TempObj = FHMACCtx;
            FreeAndNil(ref TempObj);
            FHMACCtx = (TElHashFunction)TempObj;
            TempObj = FHMACKey;
            FreeAndNil(ref TempObj);
            FHMACKey = (TElHMACKeyMaterial)TempObj;
        }
        if (FAESCtx != null)
        {
            TempObj = FAESCtx;
            FreeAndNil(ref TempObj);
            FAESCtx = (TElSymmetricCrypto)TempObj;
            TempObj = FAESKey;
            FreeAndNil(ref TempObj);
            FAESKey = (TElSymmetricKeyMaterial)TempObj;
        }
        ReleaseArray(ref FCTRTail);
        ReleaseArray(ref FCounter);

        base.Destroy();
        return;
    }


    public override void InitializeProcessing()
    {
        base.InitializeProcessing();
        // A FIPS-compliant provider manager switches on FUseOwnCtr with an empty counter and tail;
        // any other manager, or none, switches it off for this run.
        if (FCryptoProviderManager != null && (FCryptoProviderManager is TElFIPSCompliantCryptoProviderManager))
        {
            SetLength(ref FCounter, 0);
            SetLength(ref FCTRTail, 0);
            FUseOwnCtr = true;
        }
        else
        {
            FUseOwnCtr = false;
        }
        return;
    }


    // -------- Public properties ------------ //
    public string Password
    {
        get
        {
            return FPassword;
        }

        set
        {
            FPassword = value;
        }
    }
    public TSBZipPasswordNeededEvent OnPasswordNeeded
    {
        get
        {
            return FOnPasswordNeeded;
        }

        set
        {
            FOnPasswordNeeded = value;
        }
    }
}
}
