/*
 * Hashes the data that flows through a zip processing unit and passes the data on unchanged.
 * InitializeProcessing fills the shared FHashFunctions list. When there is a processing entry, it
 * adds one hash function per distinct algorithm among the entry's signatures; otherwise it adds
 * one for the HashAlgorithm property. ProcessBlock feeds each block to every function in the list
 * and then outputs it. FinalizeProcessing finishes each function, stores the digest in FHash and
 * in the ContentHash of matching signatures, then frees the functions, so InitializeProcessing
 * must run before any blocks arrive.
 */
namespace SBArcZip
{
using System;
using SBUtils;
using SBHashFunction;
using SBCryptoProv;
using static SBUtils.__Global;
using static SBZipUtils.__Global;

/// <summary>
///   The class that encapsulates data hashing
///   for an Electronic Signature-enabled unit.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public partial class TElZipStrongEncryptionHashingUnit : TElZipProcessingUnit
{
    /// <summary>
    /// Sentinel algorithm value. InitializeProcessing sets hashalgo to it to mark a duplicate, and
    /// it also compares the converted algorithm against it, so a conversion that yields this value
    /// creates no hash function.
    /// </summary>
    private const int HashAlgorithmUnknown = 32767;

    // The hash algorithm and the resulting hash
    internal uint FHashAlgorithm;
    /// <summary>
    /// Digest from the most recently finished hash function; with several functions, it holds the
    /// last one's digest after FinalizeProcessing.
    /// </summary>
    internal byte[] FHash;
    /// <summary>
    /// Frees every hash function and then empties the list, so the list never holds freed objects;
    /// it is called before new functions are built and after they are finished.
    /// </summary>
    internal void ClearHashFunctions()
    {
        int i;
        {
            int stop = FHashFunctions.Count - 1;
            i = (int)0;
            // The guard skips the do-while loop on an empty list, where stop is -1.
            if (i <= stop)
            {
                do
                {
                    ((TElHashFunction)(FHashFunctions[i])).Free();
                    i++;
                }
                while (!(i == stop + 1));
            }
        }

        FHashFunctions.Clear();
        return;
    }


    // ************** TElZipStrongEncryptionHashingUnit Methods *************** //

    public TElZipStrongEncryptionHashingUnit() : base()
    {
        FHashFunctions = new TSBDisposableObjectList();
        FHash = EmptyArray();
    }

    // -------- Public methods ------------ //
    public override void Destroy()
    {
        // Finalizing an unfinished run first stores pending digests before the hash functions and
        // the list are freed.
        var _tempobj_ = this;

        if (FProcessingInProgress)
            FinalizeProcessing();
        _tempobj_.ClearHashFunctions();
        object TempObj = FHashFunctions;
        // FreeAndNil works on an object reference, so the field goes through a temporary and is
        // assigned the result afterwards.
        FreeAndNil(ref TempObj);
        FHashFunctions = (TSBDisposableObjectList)TempObj;
        ReleaseArray(ref FHash);

        base.Destroy();
        return;
    }


    /// <summary>
    /// Leftover functions from an earlier run are cleared after the base initialization, so each
    /// run starts with an empty list.
    /// </summary>
    public override void InitializeProcessing()
    {
        var _tempobj_ = this;

        base.InitializeProcessing();
        _tempobj_.ClearHashFunctions();
        if (FProcessingEntry != null)
        {
            // Initialize hash functions for signatures
            int i;
            {
                int stop = (int)FProcessingEntry.SignatureCount - 1;
                i = (int)0;
                if (i <= stop)
                {
                    do
                    {
                        // Converts the signature's zip hash algorithm code to the library's
                        // algorithm identifier, so it can be compared with
                        // TElHashFunction.Algorithm.
                        int hashalgo = ZipHashAlgorithmToSBB((int)FProcessingEntry.get_Signatures(i).HashAlgorithm);
                        // Only create one hash function for one algorithm.
                        int j;
                        int Stop2;
                        {
                            Stop2 = FHashFunctions.Count - 1;
                            j = (int)0;
                            if (j <= Stop2)
                            {
                                do
                                {
                                    // If a function for this algorithm already exists, hashalgo
                                    // becomes the sentinel and none is added; signatures with
                                    // algorithms A, B, A yield two functions, A and B.
                                    if (((TElHashFunction)(FHashFunctions[j])).Algorithm == hashalgo)
                                    {
                                        hashalgo = HashAlgorithmUnknown;
                                        break;
                                    }

                                    j++;
                                }
                                while (!(j == Stop2 + 1));
                            }
                        }

                        if (hashalgo != HashAlgorithmUnknown)
                        {
                            TElHashFunction hf = new TElHashFunction(hashalgo, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
                            FHashFunctions.Add(hf);
                        }

                        i++;
                    }
                    while (!(i == stop + 1));
                }
            }
        }
        else
        {
            // Without an entry, the HashAlgorithm property chooses the single algorithm.
            int hashalgo = ZipHashAlgorithmToSBB((int)_tempobj_.FHashAlgorithm);
            if (hashalgo != HashAlgorithmUnknown)
            {
                // Create a hash function
                TElHashFunction hf = new TElHashFunction(hashalgo, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
                FHashFunctions.Add(hf);
            }
        }

        return;
    }


    public override void ProcessBlock(byte [] Buffer, System.Int32 Index, ref System.Int32 Size)
    {
        // A block with zero or negative Size is neither hashed nor output; Size itself is never
        // changed.
        if (Size > 0)
        {
            int i;
            {
                int stop = FHashFunctions.Count - 1;
                i = (int)0;
                if (i <= stop)
                {
                    do
                    {
                        ((TElHashFunction)(FHashFunctions[i])).Update(Buffer, Index, Size);
                        i++;
                    }
                    while (!(i == stop + 1));
                }
            }

            // Data is output only after every hash function has seen it, and it is passed on
            // unmodified.
            DoOutputData(Buffer, Index, Size);
        }

        return;
    }


    public override void FinalizeProcessing()
    {
        var _tempobj_ = this;

        // Save the hash and let the hash functions go
        int i;
        {
            int stop = FHashFunctions.Count - 1;
            i = (int)0;
            if (i <= stop)
            {
                do
                {
                    // FHash is overwritten on each iteration, so Hash gives the current function's
                    // digest in the inner loop.
                    FHash = ((TElHashFunction)(FHashFunctions[i])).Finish();
                    if (FProcessingEntry != null)
                    {
                        // Check the algorithms
                        int j;
                        {
                            int stop2 = (int)FProcessingEntry.SignatureCount - 1;
                            j = (int)0;
                            if (j <= stop2)
                            {
                                do
                                {
                                    // Every signature whose converted algorithm matches this
                                    // function receives its digest; there is one function per
                                    // algorithm, so each signature gets the digest for its own
                                    // algorithm.
                                    if (ZipHashAlgorithmToSBB((int)FProcessingEntry.get_Signatures(j).HashAlgorithm) == ((TElHashFunction)(FHashFunctions[i])).Algorithm)
                                       _tempobj_.FProcessingEntry.get_Signatures(j).ContentHash = _tempobj_.Hash;
                                    j++;
                                }
                                while (!(j == stop2 + 1));
                            }
                        }
                    }

                    i++;
                }
                while (!(i == stop + 1));
            }
        }

        // Functions are freed before the base finalization; FHash keeps the last digest.
        _tempobj_.ClearHashFunctions();
        base.FinalizeProcessing();
        return;
    }


    // -------- Public properties ------------ //
    public uint HashAlgorithm
    {
        get
        {
            return FHashAlgorithm;
        }

        set
        {
            FHashAlgorithm = value;
        }
    }
    public byte[] Hash
    {
        get
        {
            return FHash;
        }
    }
}
}
