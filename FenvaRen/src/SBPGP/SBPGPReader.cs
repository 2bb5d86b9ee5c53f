/*
 * Reads OpenPGP data: it decrypts, decompresses, dearmors, extracts literal data and checks
 * signatures, and it also verifies detached signatures. DecryptAndVerify calls Synchronize
 * repeatedly, and each call pushes up to 64 KiB of source bytes through a chain of processing
 * units. Each unit reports the inner stream it finds to ProcessingUnitNewStream. That method wires
 * keyrings, passphrase callbacks and info callbacks onto the stream, and appends a further unit
 * unless the stream is terminal. Literal data leaves the last unit into FDestStream, which
 * UnenvelopingStreamInfo picks from OutputStream, OutputFile or the events, or which buffers a tar
 * archive for later extraction. Hash algorithms announced during parsing fill three hashing pools,
 * and these are checked against the collected signatures after the loop ends. Shared fields are
 * reset at the start of each public operation, so calls on one instance must not overlap.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Windows.Forms;
using SBTypes;
using SBUtils;
using SBDiskFSAdapter;
using SBCustomFSAdapter;
using SBRandom;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBMath;
using SBPGPStreams;
using SBPGPKeys;
using SBPGPEntities;
using SBPGPMD;
using SBPGPUtils;
using SBStreams;
using SBStrUtils;
using SBHashFunction;
using SBConstants;
using SBSHA;
using SBMD;
using SBPGP;
using SBPGPConstants;
using SBPGPExceptions;
using SBTar;

namespace SBPGP
{
    /// <summary>
    /// Each processing unit receives a copy of this value when it is created. The constructor
    /// selects mcsGreedy.
    /// </summary>
    public enum TSBPGPMemoryConsumptionStrategy { mcsGreedy, mcsConservative }

    [PopulateAsyncMethods(true)]
    [ToolboxItem(true)]
    [ComVisible(true)]
    public partial class TElPGPReader : TSBComponentBase
    {
        /// <summary>
        /// Set only when the unit chain reports itself finished. It holds the first unit's skipped
        /// length plus its processed length.
        /// </summary>
        private long FProcessedLength;
        /// <summary>
        /// Counts the bytes Synchronize has read from the source since DecryptAndVerify last reset
        /// it. Progress reports use it when the input length is undefined.
        /// </summary>
        private long FTotalRead;
        /// <summary>
        /// True only while DecryptAndVerifyFile or VerifyDetachedFile is running. It makes output
        /// selection use file names from OutputFile or OnRequestOutputFile instead of streams from
        /// OutputStream or OnCreateOutputStream.
        /// </summary>
        private bool FFileInput;
        private bool FOutputFileOpened;
        private string FOutputFile;
        private TSBPGPArmoredEvent FOnArmored;
        private TSBPGPCompressedEvent FOnCompressed;
        private TSBPGPEncryptedEvent FOnEncrypted;
        private TSBPGPCreateOutputStreamEvent FOnCreateOutputStream;
        private TSBPGPRequestOutputFileEvent FOnRequestOutputFile;
        private TSBPGPSignedEvent FOnSigned;
        private TSBPGPProgressEvent FOnProgress;
        private SBPGPStreams.TSBPGPPassphraseEvent FOnPassphrase;
        private SBPGPStreams.TSBPGPKeyPassphraseEvent FOnKeyPassphrase;
        private SBPGPStreams.TSBPGPSignaturesEvent FOnSignatures;
        private TSBPGPFileExtractionStartEvent FOnFileExtractionStart;
        private TSBPGPMultipleFilesFoundEvent FOnMultipleFilesFound;
        private SBPGPEntities.TSBPGPTemporaryStreamEvent FOnTemporaryStream;
        private TElPGPKeyring FDecryptingKeys;
        private TElPGPKeyring FVerifyingKeys;
        private TElPGPHashingPool FHashingPool;
        /// <summary>
        /// A text hashing pool with CompMode off. Signatures whose class is canonical text are
        /// checked against it first.
        /// </summary>
        private TElPGPHashingPool FTextHashingPool;
        /// <summary>
        /// A second text hashing pool with CompMode on. It is fed the same algorithms and data as
        /// FTextHashingPool, and verification falls back to it when a text signature does not
        /// verify against the first pool.
        /// </summary>
        private TElPGPHashingPool FBuggyTextHashingPool;
        /// <summary>
        /// Belongs to the caller. When it is set, literal data goes here and is never freed by the
        /// reader, because FFreeOnExit is set to false.
        /// </summary>
        private Stream FOutputStream;
        private string FPassphrase;
        private string FKeyPassphrase;
        private int FEncryptionAlgorithm;
        private int FCompressionAlgorithm;
        private TSBPGPProtectionType FProtection;
        private TSBPGPMemoryConsumptionStrategy FMemoryConsumptionStrategy;
        private bool FIgnoreDataPacketLengths;
        private TElCustomFileSystemAdapter FDefaultFSAdapter;
        private TElCustomFileSystemAdapter FFileSystemAdapter;
        /// <summary>
        /// When true, stream sizes are ignored. FBytesLeft becomes -1 and reading continues until
        /// Read returns 0.
        /// </summary>
        private bool FUndefInputLength;
        /// <summary>
        /// Receives the decrypted literal data, or the buffered tar archive, of the current
        /// operation. DecryptAndVerify frees it in its finally block only when FFreeOnExit is true.
        /// </summary>
        protected Stream FDestStream;
        protected Stream FSourceStream;
        protected bool FFreeOnExit;
        /// <summary>
        /// Set by UnenvelopingStreamInfo when FDestStream is a temporary buffer whose tar entries
        /// must be extracted after processing ends.
        /// </summary>
        protected bool FIsTarArchive;
        /// <summary>
        /// The number of source bytes still to be read. A negative value means the length is
        /// undefined. For example, 150000 becomes 84464 after the first Synchronize call and 18928
        /// after the second.
        /// </summary>
        protected long FBytesLeft;

        /// <summary>
        /// A unit raises this when it recognises a new stream. Atomic marks streams whose output is
        /// final, namely literal data and cleartext-signed text. Every other stream yields further
        /// packets, so the block at the end appends a new unit to parse that stream's output.
        /// </summary>
        private void ProcessingUnitNewStream(object Sender, TElPGPStream Stream, ref bool Atomic)
        {
            if (((object)Stream is TElPGPUnenvelopingStream)
                || (object)Stream is TElPGPClearTextVerifyingStream)
                Atomic = true;
            else
                Atomic = false;

            // Decrypting streams receive the decryption keyring and the reader's own handlers.
            // Passphrase requests, key IDs and the start of decryption are therefore routed
            // through the reader's fields and events.
            if ((object)Stream is TElPGPDecryptingStream)
            {
                ((object)Stream as TElPGPDecryptingStream).Keyring = FDecryptingKeys;

                ((object)Stream as TElPGPDecryptingStream).FOnPassphrase = StreamPassphrase;
                ((object)Stream as TElPGPDecryptingStream).FOnKeyPassphrase = StreamKeyPassphrase;
                ((object)Stream as TElPGPDecryptingStream).FOnKeyIDs = StreamKeyIDs;
                ((object)Stream as TElPGPDecryptingStream).FOnDecryptionStart = StreamProcessingStart;
            }
            else if ((object)Stream is TElPGPUnenvelopingStream)
            {
                ((object)Stream as TElPGPUnenvelopingStream).HashingPool = FHashingPool;
                ((object)Stream as TElPGPUnenvelopingStream).TextHashingPool = FTextHashingPool;
                ((object)Stream as TElPGPUnenvelopingStream).BuggyTextHashingPool = FBuggyTextHashingPool;

                ((object)Stream as TElPGPUnenvelopingStream).FOnInfo = UnenvelopingStreamInfo;
            }
            else if ((object)Stream is TElPGPDearmoringStream)
            {
                ((object)Stream as TElPGPDearmoringStream).FOnInfo = StreamInfo;
            }
            else if ((object)Stream is TElPGPClearTextVerifyingStream)
            {
                ((object)Stream as TElPGPClearTextVerifyingStream).FOnKeyIDs = StreamKeyIDs;
                ((object)Stream as TElPGPClearTextVerifyingStream).FOnSignatures = StreamSignatures;
                ((object)Stream as TElPGPClearTextVerifyingStream).Keyring = FVerifyingKeys;

                // A cleartext-signed message carries no file name. Output is therefore chosen here
                // with an empty name and a zero timestamp, in the same way as
                // UnenvelopingStreamInfo chooses it but without the tar branch.
                if (!FFileInput)
                {

                    // OutputStream takes precedence over OnCreateOutputStream. If neither supplies
                    // a stream, FDestStream stays null and Synchronize discards the text.
                    if (FOutputStream != null)
                    {
                        FDestStream = FOutputStream;
                        FFreeOnExit = false;
                    }
                    else
                    {
                        // The handler may return a stream and may set FFreeOnExit so that the
                        // reader frees the stream at the end.
                        if (FOnCreateOutputStream != null)
                            FOnCreateOutputStream(this, "", new DateTime(0), ref FDestStream, ref FFreeOnExit);
                    }

                    if (FOnFileExtractionStart != null)
                        FOnFileExtractionStart(this, "", new DateTime(0));
                }
                else
                {
                    // OutputFile takes precedence. OnRequestOutputFile is asked only when
                    // OutputFile is empty. If both leave the name empty, no file is opened.
                    string OutputFileName = FOutputFile;
                    if ((SBStrUtils.__Global.SBLength(OutputFileName) == 0) && FOnRequestOutputFile != null)
                        FOnRequestOutputFile(this, "", new DateTime(0), ref OutputFileName);

                    if (SBStrUtils.__Global.SBLength(OutputFileName) > 0)
                    {
                        // FileMode.Create truncates an existing file of that name. The reader owns
                        // the new stream and closes it in DecryptAndVerify's finally block.
                        FDestStream = new FileStream(OutputFileName, FileMode.Create);
                        FFreeOnExit = true;
                    }

                    if (FOnFileExtractionStart != null)
                        FOnFileExtractionStart(this, "", new DateTime(0));
                }
            }
            else if ((object)Stream is TElPGPDecompressingStream)
            {
                ((object)Stream as TElPGPDecompressingStream).FOnDecompressionStart = StreamProcessingStart;
                // The algorithm is recorded as soon as the stream appears. StreamProcessingStart
                // overwrites it again once decompression begins.
                FCompressionAlgorithm = ((object)Stream as TElPGPDecompressingStream).Algorithm;

                if (FOnCompressed != null)
                    FOnCompressed(this);
            }

            // Only non-terminal streams get a follower unit. Each nested layer therefore adds one
            // unit, and that unit parses the output of the layer just found.
            if (!Atomic)
                FProcessingUnits.Add(CreateProcessingUnit());
        }

        /// <summary>
        /// A unit calls this when it finishes. Its remaining output is drained into the next unit,
        /// and that unit is then finalized, so finalization cascades down the chain. The method
        /// does nothing when the sender is not in the list (index -1) or is the last unit.
        /// </summary>
        private void ProcessingUnitFinish(object Sender)
        {
            byte[] InBuffer = null;

            int NextUnitIndex = FProcessingUnits.IndexOf(Sender);

            if ((NextUnitIndex >= 0) && (NextUnitIndex < FProcessingUnits.Count - 1))
            {
                SBUtils.__Global.SetLength(ref InBuffer, 65536);
                try
                {
                    int BytesRead;
                    do
                    {
                        // Each pass moves at most 64 KiB. The loop stops after a Read returns 0,
                        // and that zero-length Write is passed on once.
                        BytesRead = (FProcessingUnits[NextUnitIndex] as TElPGPProcessingUnit).Read(ref InBuffer, 65536);
                        (FProcessingUnits[NextUnitIndex + 1] as TElPGPProcessingUnit).Write(InBuffer, 0, BytesRead);
                    }
                    while (BytesRead != 0);
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref InBuffer);
                }

                (FProcessingUnits[NextUnitIndex + 1] as TElPGPProcessingUnit).NFinalize();
            }
        }

        private void ProcessingUnitSignature(object Sender, TElPGPSignatureEntity Sig)
        {
            // Signature packets found inside the message accumulate here. FSignatures holds the
            // wrappers, and ClearSignatures frees them.
            FSignatures.Add(new TElPGPSignature(Sig));
        }

        /// <summary>
        /// SigClass 0 is a signature over binary data and SigClass 1 is a signature over canonical
        /// text, as in the OpenPGP signature types. Any other class adds nothing to the pools.
        /// </summary>
        private void ProcessingUnitHashAlgorithm(object Sender, int HashAlg, int SigClass)
        {
            if (SigClass == 0)
            {
                // Adding the algorithm makes the pool start hashing the literal data with it.
                FHashingPool.Add(HashAlg, true);
            }
            else if (SigClass == 1)
            {
                // Every text algorithm goes into both text pools, once with CompMode off and once
                // with it on. This lets DecryptAndVerify retry a failing text signature against
                // the second context.
                FTextHashingPool.Add(HashAlg, true);
                FTextHashingPool.DataIsText = true;
                FTextHashingPool.CompMode = false;
                FBuggyTextHashingPool.Add(HashAlg, true);
                FBuggyTextHashingPool.DataIsText = true;
                FBuggyTextHashingPool.CompMode = true;
            }
        }

        /// <summary>
        /// KeyPassphrase takes precedence and is offered for every secret key. Only when it is
        /// empty is OnKeyPassphrase asked. With no handler the request is cancelled.
        /// </summary>
        private void StreamKeyPassphrase(Object Sender, TElPGPCustomSecretKey Key, ref string Passphrase, ref bool Cancel)
        {
            if (SBStrUtils.__Global.SBLength(FKeyPassphrase) > 0)
            {
                Passphrase = FKeyPassphrase;
                Cancel = false;
            }
            else if (FOnKeyPassphrase != null)
                FOnKeyPassphrase(this, Key, ref Passphrase, ref Cancel);
            else
                Cancel = true;
        }

        /// <summary>
        /// Treats a null and an empty Passphrase alike. A stored non-empty value is returned
        /// without asking, otherwise OnPassphrase is asked, and with no handler the request is
        /// cancelled.
        /// </summary>
        private void StreamPassphrase(object Sender, ref string Passphrase, ref bool Cancel)
        {
            string StoredPassphrase = FPassphrase;
            int PassphraseLength;
            if (StoredPassphrase != null)
                PassphraseLength = StoredPassphrase.Length;
            else
                PassphraseLength = 0;

            if (PassphraseLength > 0)
            {
                Passphrase = FPassphrase;
                Cancel = false;
            }
            else if (FOnPassphrase != null)
                FOnPassphrase(this, ref Passphrase, ref Cancel);
            else
                Cancel = true;
        }

        /// <summary>
        /// Only a dearmoring sender raises OnArmored, which passes on its armor boundary line and
        /// header values.
        /// </summary>
        private void StreamInfo(object Sender)
        {
            if ((Sender is TElPGPDearmoringStream) && (FOnArmored != null))
                FOnArmored(this, (Sender as TElPGPDearmoringStream).Boundary, (Sender as TElPGPDearmoringStream).Headers);
        }

        /// <summary>
        /// Called once the literal data header (file name and timestamp) is known. It chooses
        /// FDestStream and whether the data is a tar archive to unpack later. When FinalRetVal is
        /// false, OnFileExtractionStart is suppressed here, because each tar entry gets its own
        /// call during extraction.
        /// </summary>
        private void UnenvelopingStreamInfo(object Sender)
        {
            FIsTarArchive = false;
            bool RetVal = true;

            if (!FFileInput)
            {
                bool FinalRetVal = true;

                // In stream mode OutputStream takes precedence even over a .tar name. The archive
                // is then written out as is and never unpacked.
                if (FOutputStream != null)
                {
                    FDestStream = FOutputStream;
                    FFreeOnExit = false;
                    RetVal = true;
                }
                else if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.SBExtractFileExt((Sender as TElPGPUnenvelopingStream)
                    .Filename).ToLower(CultureInfo.InvariantCulture), ".tar") == 0)
                {
                    // The extension is compared after lower-casing, so ".TAR" matches too.
                    // Unpacking is the default. OnMultipleFilesFound can set RetVal false, and
                    // then the archive is handed to OnCreateOutputStream as a single file.
                    RetVal = true;

                    if (FOnMultipleFilesFound != null)
                        FOnMultipleFilesFound(this, (Sender as TElPGPUnenvelopingStream).Filename, ref RetVal);

                    if (RetVal)
                    {
                        FIsTarArchive = true;
                        FDestStream = null;

                        // OnTemporaryStream may supply the buffer and set FFreeOnExit. Otherwise a
                        // MemoryStream owned by the reader holds the whole archive until the
                        // extraction step in DecryptAndVerify.
                        if (FOnTemporaryStream != null)
                            FOnTemporaryStream(this, ref FDestStream, ref FFreeOnExit);

                        if (FDestStream == null)
                        {
                            FDestStream = new MemoryStream();
                            FFreeOnExit = true;
                        }

                        FinalRetVal = false;
                    }
                    else
                    {
                        if (FOnCreateOutputStream != null)
                            FOnCreateOutputStream(this, (Sender as TElPGPUnenvelopingStream).Filename,
                                (Sender as TElPGPUnenvelopingStream).Timestamp, ref FDestStream, ref FFreeOnExit);
                    }
                }
                else
                {
                    // An ordinary file name: the handler gets the name and timestamp from the
                    // literal data header and supplies the destination.
                    if (FOnCreateOutputStream != null)
                        FOnCreateOutputStream(this, (Sender as TElPGPUnenvelopingStream).Filename,
                            (Sender as TElPGPUnenvelopingStream).Timestamp, ref FDestStream, ref FFreeOnExit);
                }

                if (FinalRetVal && FOnFileExtractionStart != null)
                    FOnFileExtractionStart(this, (Sender as TElPGPUnenvelopingStream).Filename,
                      (Sender as TElPGPUnenvelopingStream).Timestamp);
            }
            else
            {
                bool FinalRetVal = true;

                // In file mode the tar branch applies only while OutputFile is empty. With
                // OutputFile set, the archive is written verbatim to that file.
                if ((SBStrUtils.__Global.SBLength(FOutputFile) == 0)
                    && (SBUtils.__Global.CompareStr(SBStrUtils.__Global.SBExtractFileExt(
                        (Sender as TElPGPUnenvelopingStream).Filename).ToLower(CultureInfo.InvariantCulture), ".tar") == 0))
                {
                    RetVal = true;
                    if (FOnMultipleFilesFound != null)
                        FOnMultipleFilesFound(this, (Sender as TElPGPUnenvelopingStream).Filename, ref RetVal);

                    if (RetVal)
                    {
                        FIsTarArchive = true;
                        FDestStream = null;

                        if (FOnTemporaryStream != null)
                            FOnTemporaryStream(this, ref FDestStream, ref FFreeOnExit);

                        if (FDestStream == null)
                        {
                            FDestStream = new MemoryStream();
                            FFreeOnExit = true;
                        }

                        FinalRetVal = false;
                    }
                }

                if (FinalRetVal)
                {
                    // Chooses the name in the same way as the cleartext branch of
                    // ProcessingUnitNewStream, except that the real file name and timestamp are
                    // offered to OnRequestOutputFile.
                    string OutputFileName = FOutputFile;
                    if ((SBStrUtils.__Global.SBLength(OutputFileName) == 0) && FOnRequestOutputFile != null)
                        FOnRequestOutputFile(this,
                          (Sender as TElPGPUnenvelopingStream).Filename,
                          (Sender as TElPGPUnenvelopingStream).Timestamp, ref OutputFileName);

                    if (SBStrUtils.__Global.SBLength(OutputFileName) > 0)
                    {
                        FDestStream = new FileStream(OutputFileName, FileMode.Create);
                        FFreeOnExit = true;
                    }

                    if (FOnFileExtractionStart != null)
                        FOnFileExtractionStart(this,
                          (Sender as TElPGPUnenvelopingStream).Filename,
                          (Sender as TElPGPUnenvelopingStream).Timestamp);
                }
            }
        }

        /// <summary>
        /// Key IDs from a decrypting stream raise OnEncrypted, together with its
        /// integrity-protection and symmetric-encryption flags. Key IDs from a cleartext verifying
        /// stream raise OnSigned with stCleartext. Key IDs from other senders are ignored.
        /// </summary>
        private void StreamKeyIDs(object Sender, byte[][] KeyIDs)
        {
            if (Sender is TElPGPDecryptingStream)
            {
                if (FOnEncrypted != null)
                    FOnEncrypted(this, KeyIDs,
                        (Sender as TElPGPDecryptingStream).IntegrityProtected,
                        (Sender as TElPGPDecryptingStream).SymmetricallyEncrypted);
            }
            else if ((Sender is TElPGPClearTextVerifyingStream) && FOnSigned != null)
                FOnSigned(this, KeyIDs, TSBPGPSignatureType.stCleartext);
        }

        private void StreamSignatures(object Sender, TElPGPSignature[] Signatures, TSBPGPSignatureValidity[] Validities)
        {
            if (FOnSignatures != null)
                FOnSignatures(this, Signatures, Validities);
        }

        /// <summary>
        /// Records the encryption algorithm and protection type once decryption starts, so the
        /// EncryptionAlgorithm and Protection properties reflect the message after processing.
        /// </summary>
        private void StreamProcessingStart(object Sender)
        {
            if (Sender is TElPGPDecryptingStream)
            {
                FEncryptionAlgorithm = (Sender as TElPGPDecryptingStream).Algorithm;
                FProtection = (Sender as TElPGPDecryptingStream).Protection;
            }
            else if (Sender is TElPGPDecompressingStream)
            {
                FCompressionAlgorithm = (Sender as TElPGPDecompressingStream).Algorithm;
            }
        }

        /// <summary>
        /// Frees every wrapper and then empties the list. The loop shape used throughout this class
        /// sets X to Count-1, skips the body when the list is empty, and otherwise raises X to
        /// Count and runs the body exactly Count times.
        /// </summary>
        private void ClearSignatures()
        {
            int X = FSignatures.Count - 1;
            int i = 0;
            if (i <= X)
            {
                X++;
                do
                {
                    (FSignatures[i] as TElPGPSignature).Free();
                    i++;
                }
                while (i != X);
            }

            FSignatures.Clear();
        }

        /// <summary>
        /// Cancel stays false when no OnProgress handler is attached, so processing continues.
        /// </summary>
        private void DoProgress(long Processed, long Total, out bool Cancel)
        {
            Cancel = false;
            if (FOnProgress != null)
                FOnProgress(this, Processed, Total, ref Cancel);
        }

        /// <summary>
        /// Besides storing the keyring, this updates every decrypting stream already in the chain.
        /// A keyring assigned during an operation therefore applies to the decryption in progress.
        /// </summary>
        private void SetDecryptingKeys(TElPGPKeyring Value)
        {
            FDecryptingKeys = Value;
            int X = FProcessingUnits.Count - 1;
            int i = 0;
            if (i <= X)
            {
                X++;
                do
                {
                    if ((object)(FProcessingUnits[i] as TElPGPProcessingUnit).Stream is TElPGPDecryptingStream)
                        ((object)(FProcessingUnits[i] as TElPGPProcessingUnit).Stream as TElPGPDecryptingStream).Keyring = Value;
                    i++;
                }
                while (i != X);
            }
        }

        /// <summary>
        /// Like SetDecryptingKeys, this updates any cleartext verifying stream already in the
        /// chain.
        /// </summary>
        private void SetVerifyingKeys(TElPGPKeyring Value)
        {
            FVerifyingKeys = Value;

            int X = FProcessingUnits.Count - 1;
            int i = 0;
            if (i <= X)
            {
                X++;
                do
                {
                    if ((object)(FProcessingUnits[i] as TElPGPProcessingUnit).Stream is TElPGPClearTextVerifyingStream)
                        ((object)(FProcessingUnits[i] as TElPGPProcessingUnit).Stream as TElPGPClearTextVerifyingStream).Keyring = Value;
                    i++;
                }
                while (i != X);
            }
        }

        /// <summary>
        /// Frees the units, which own their streams, and then empties the list. DecryptAndVerify
        /// calls it before starting and again in a finally block when processing ends.
        /// </summary>
        protected void ClearProcessingUnits()
        {
            int X = FProcessingUnits.Count - 1;
            int i = 0;
            if (i <= X)
            {
                X++;
                do
                {
                    (FProcessingUnits[i] as TElPGPProcessingUnit).Free();
                    i++;
                }
                while (i != X);
            }

            FProcessingUnits.Clear();
        }

        /// <summary>
        /// The memory strategy and the data packet length flag are copied when the unit is created.
        /// Changing these properties affects only units created afterwards.
        /// </summary>
        protected TElPGPProcessingUnit CreateProcessingUnit()
        {
            TElPGPProcessingUnit Result = new TElPGPProcessingUnit();

            Result.OnNewStream += ProcessingUnitNewStream;
            Result.OnFinish += ProcessingUnitFinish;
            Result.OnSignature += ProcessingUnitSignature;
            Result.OnHashAlgorithm += ProcessingUnitHashAlgorithm;
            Result.FMemoryConsumptionStrategy = FMemoryConsumptionStrategy;
            Result.FIgnoreDataPacketLengths = FIgnoreDataPacketLengths;
            return Result;
        }

        /// <summary>
        /// Performs one step of processing. It reads up to 64 KiB into the first unit, finalizes
        /// that unit when the input is exhausted, pumps every unit's output into the next one, and
        /// drains a terminal last unit into FDestStream. An empty chain is a no-op.
        /// </summary>
        protected void Synchronize()
        {
            byte[] InBuffer = null;

            if (FProcessingUnits.Count == 0)
                return;

            bool UndefinedLength = FBytesLeft < 0;

            SBUtils.__Global.SetLength(ref InBuffer, 65536);
            bool SomethingGot = false;
            bool FinalizeFailed = false;
            try
            {
                long SizeToRead;
                // With a known length, a read never goes past FBytesLeft. For example, FBytesLeft
                // of 34464 reads at most 34464 bytes even though the buffer holds 65536.
                if (UndefinedLength)
                    SizeToRead = 65536;
                else
                    SizeToRead = SBPGPUtils.__Global.Min64(65536, FBytesLeft);

                // The cast to int cannot overflow, because SizeToRead never exceeds 65536.
                int BytesRead = FSourceStream.Read(InBuffer, 0, (int)SizeToRead);
                if (!UndefinedLength)
                    FBytesLeft -= BytesRead;

                FTotalRead += BytesRead;

                (FProcessingUnits[0] as TElPGPProcessingUnit).Write(InBuffer, 0, BytesRead);

                try
                {
                    bool AtEnd;
                    // With an undefined length, a zero-byte read is the only end signal. With a
                    // known length, the end is reached when the limit is used up or when the
                    // stream position reaches its size.
                    if (UndefinedLength)
                        AtEnd = BytesRead == 0;
                    else
                        // finalize only when the byte limit or the end of the source data has really been reached
                        AtEnd = (FBytesLeft == 0) || (SBStreams.__Global.StreamPosition(FSourceStream) >= SBStreams.__Global.StreamSize(FSourceStream));

                    if (AtEnd)
                        (FProcessingUnits[0] as TElPGPProcessingUnit).NFinalize();
                }
                catch (Exception E)
                {
                    // If the default handler does not ask to rethrow, the failure is recorded, and
                    // after the buffer is released the method throws EElPGPReaderException
                    // instead.
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;

                    FinalizeFailed = true;
                }

                if (BytesRead != 0)
                    SomethingGot = true;

                // Pumps each unit into its successor until the unit has nothing buffered. Data
                // that one unit produces in this pass can therefore reach the end of the chain in
                // the same call.
                int LastIndex = FProcessingUnits.Count - 2;
                for (int i = 0; i <= LastIndex; i++)
                {
                    do
                    {
                        BytesRead = (FProcessingUnits[i] as TElPGPProcessingUnit).Read(ref InBuffer, 65536);
                        (FProcessingUnits[i + 1] as TElPGPProcessingUnit).Write(InBuffer, 0, BytesRead);

                        if (BytesRead > 0)
                            SomethingGot = true;
                    }
                    while (BytesRead != 0);
                }

                // Only a terminal last unit is drained to the destination. A non-terminal last
                // unit keeps its output until a follower unit is appended for its inner stream.
                if ((FProcessingUnits[FProcessingUnits.Count - 1] as TElPGPProcessingUnit).Atomic)
                {
                    do
                    {
                        BytesRead = (FProcessingUnits[FProcessingUnits.Count - 1] as TElPGPProcessingUnit).Read(ref InBuffer, 65536);

                        if (BytesRead > 0)
                            SomethingGot = true;

                        if (FDestStream != null)
                            FDestStream.Write(InBuffer, 0, BytesRead);
                    }
                    while (BytesRead != 0);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref InBuffer);
            }

            // Nothing moving through the chain under a known length means the data ran out before
            // the message was complete. For example, a truncated input with FBytesLeft still
            // positive but a Read returning 0 ends here.
            if ((!SomethingGot && !UndefinedLength) || FinalizeFailed)
                throw new EElPGPReaderException("Unexpected end of data");
        }

        /// <summary>
        /// Looks up the signer's key in VerifyingKeys and checks the signature against the
        /// finalized hash context. The result is svNoKey when there is no keyring or no matching
        /// key, and otherwise svValid or svCorrupted.
        /// </summary>
        protected TSBPGPSignatureValidity VerifySignature(TElPGPSignature Signature, TElHashFunction HashFunction)
        {
            TElPGPCustomPublicKey PublicKey = null;
            byte[] KeyID = new byte[8];

            if (FVerifyingKeys == null)
                return TSBPGPSignatureValidity.svNoKey;

            KeyID = Signature.SignerKeyID();
            int Index = FVerifyingKeys.FindPublicKeyByID(KeyID, ref PublicKey, 0);

            TSBPGPSignatureValidity Result;
            if (Index > 0)
            {
                // Verify gets a clone of the pooled context, so several signatures using the same
                // hash algorithm can each be checked against the same pool entry.
                TElHashFunction ClonedHashFunction = HashFunction.Clone();
                if (PublicKey.Verify(ClonedHashFunction, Signature))
                    Result = TSBPGPSignatureValidity.svValid;
                else
                    Result = TSBPGPSignatureValidity.svCorrupted;
            }
            else
                Result = TSBPGPSignatureValidity.svNoKey;

            return Result;
        }

        /// <summary>
        /// A caller-supplied adapter takes precedence. The built-in disk adapter is used only while
        /// FileSystemAdapter is null.
        /// </summary>
        protected TElCustomFileSystemAdapter CurrentFSAdapter()
        {
            if (FFileSystemAdapter == null)
                return FDefaultFSAdapter;
            else
                return FFileSystemAdapter;
        }

        protected void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
        {
            FFileSystemAdapter = Value;
        }

        /// <summary>
        /// An encryption algorithm of -1, a compression algorithm of 0 and ptNone together mean
        /// that nothing has been seen yet. The reader creates and owns the lists, the three hashing
        /// pools and the default disk adapter, and Destroy frees them.
        /// </summary>
        public TElPGPReader(System.ComponentModel.Component AOwner)
        {
            FProcessingUnits = new TSBDisposableObjectList();
            FSignatures = new TSBDisposableObjectList();
            FHashingPool = new TElPGPHashingPool();
            FTextHashingPool = new TElPGPHashingPool();
            FBuggyTextHashingPool = new TElPGPHashingPool();
            FFileSystemAdapter = null;
            FDefaultFSAdapter = new TElDiskFileSystemAdapter();
            FFileInput = false;
            FOutputFileOpened = false;
            FEncryptionAlgorithm = -1;
            FCompressionAlgorithm = 0;
            FProcessedLength = 0;
            FProtection = TSBPGPProtectionType.ptNone;
            FMemoryConsumptionStrategy = TSBPGPMemoryConsumptionStrategy.mcsGreedy;
            FIgnoreDataPacketLengths = false;
            FUndefInputLength = false;
        }

        public TElPGPReader() : this((System.ComponentModel.Component)null)
        {
        }

        /// <summary>
        /// The default adapter is freed here; a caller-supplied FileSystemAdapter belongs to the
        /// caller and is only released.
        /// </summary>
        public override void Destroy()
        {
            // Units and signatures are freed before the lists that hold them.
            ClearProcessingUnits();
            object Temp = FProcessingUnits;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FProcessingUnits = (TSBDisposableObjectList)Temp;

            ClearSignatures();
            Temp = FSignatures;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FSignatures = (TSBDisposableObjectList)Temp;

            Temp = FHashingPool;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FHashingPool = (TElPGPHashingPool)Temp;
            Temp = FTextHashingPool;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FTextHashingPool = (TElPGPHashingPool)Temp;
            Temp = FBuggyTextHashingPool;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FBuggyTextHashingPool = (TElPGPHashingPool)Temp;
            Temp = FDefaultFSAdapter;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FDefaultFSAdapter = (TElCustomFileSystemAdapter)Temp;

            SBUtils.__Global.ReleaseString(ref FOutputFile);
            // Keyrings, OutputStream and a caller-supplied adapter belong to the caller, so only
            // the references are dropped.
            FDecryptingKeys = null;
            FVerifyingKeys = null;
            FOutputStream = null;

            SBUtils.__Global.ReleaseString(ref FPassphrase, true);
            SBUtils.__Global.ReleaseString(ref FKeyPassphrase, true);

            FFileSystemAdapter = null;

            base.Destroy();
        }

        /// <summary>
        /// Opens the file through the current adapter and runs DecryptAndVerify with FFileInput
        /// set, so output is written to files named by OutputFile or OnRequestOutputFile. An
        /// adapter error code is turned into an exception before any state changes.
        /// </summary>
        public void DecryptAndVerifyFile(string ASourceFile)
        {
            TElCustomFileSystemAdapter FSA = CurrentFSAdapter();
            int RequestResult = FSA.GetFileStream(ASourceFile, 1u, TSBFileShareMode.ssmDenyWrite,
              ref FSourceStream);

            if (RequestResult != 0)
                SBCustomFSAdapter.__Global.RaiseVFSAdapterError(RequestResult, ASourceFile);

            FFileInput = true;
            FOutputFileOpened = false;

            try
            {
                DecryptAndVerify(FSourceStream);
            }
            finally
            {
                // The source stream is freed even when processing throws. FFileInput is reset so
                // that later stream-based calls choose outputs through the stream events again.
                object Temp = FSourceStream;
                SBUtils.__Global.FreeAndNil(ref Temp);
                FSourceStream = (Stream)Temp;
                FFileInput = false;
            }
        }

        /// <summary>
        /// Opens both files through the current adapter and runs VerifyDetached on them. Both
        /// streams are freed afterwards.
        /// </summary>
        public void VerifyDetachedFile(string ASourceFile, string ASignatureFile)
        {
            Stream SignatureStream = null;

            TElCustomFileSystemAdapter FSA = CurrentFSAdapter();
            int RequestResult = FSA.GetFileStream(ASourceFile,
                1u, TSBFileShareMode.ssmDenyWrite, ref FSourceStream);

            if (RequestResult != 0)
                SBCustomFSAdapter.__Global.RaiseVFSAdapterError(RequestResult, ASourceFile);

            RequestResult = FSA.GetFileStream(ASignatureFile,
                1u, TSBFileShareMode.ssmDenyWrite, ref SignatureStream);

            // If the signature file cannot be opened, the already opened source file is freed
            // before the error is raised.
            if (RequestResult != 0)
            {
                object Temp = FSourceStream;
                SBUtils.__Global.FreeAndNil(ref Temp);
                FSourceStream = (Stream)Temp;
                SBCustomFSAdapter.__Global.RaiseVFSAdapterError(RequestResult, ASignatureFile);
            }

            FFileInput = true;

            try
            {
                VerifyDetached(FSourceStream, SignatureStream);
            }
            finally
            {
                object Temp = FSourceStream;
                SBUtils.__Global.FreeAndNil(ref Temp);
                FSourceStream = (Stream)Temp;

                Temp = SignatureStream;
                SBUtils.__Global.FreeAndNil(ref Temp);
                SignatureStream = (Stream)Temp;

                FFileInput = false;
            }
        }

        /// <summary>
        /// Processes a whole OpenPGP message from ASourceStream. Count 0 means the rest of the
        /// stream, or an undefined length when UndefInputLength is set. After the unit loop ends,
        /// collected signatures are reported and verified, and a buffered tar archive is unpacked
        /// entry by entry.
        /// </summary>
        public void DecryptAndVerify(Stream ASourceStream, long Count = 0)
        {
            string FileName = null;
            string OutputFileName = null;

            // The license checks run before any reader state is modified.
            SBUtils.__Global.CheckLicenseKey(11);
            if (!SBUtils.__Global.SwSPackageIncluded(2))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

            if (1u - SBUtils.__Global.GetTimeLen() != 0u)
                SBPGPUtils.__Global.TickCounter();

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            FIsTarArchive = false;
            FDestStream = null;
            FSourceStream = ASourceStream;

            // For example, a stream of size 1000 at position 200 with Count 0 gives FBytesLeft =
            // 800, and an explicit Count of 300 gives 300.
            if (Count == 0)
                if (FUndefInputLength)
                    FBytesLeft = -1;
                else
                    FBytesLeft = SBStreams.__Global.StreamSize(FSourceStream) - SBStreams.__Global.StreamPosition(FSourceStream);
            else
                FBytesLeft = Count;

            // The units, signatures, algorithm results, hashing pools and read counter are all
            // reset here, so nothing from a previous operation leaks into this one.
            ClearProcessingUnits();
            ClearSignatures();

            FEncryptionAlgorithm = -1;
            FCompressionAlgorithm = 0;
            FProtection = TSBPGPProtectionType.ptNone;

            FHashingPool.Clear();
            FTextHashingPool.Clear();
            FBuggyTextHashingPool.Clear();

            FTotalRead = 0;

            // The chain starts with one unit. Further units are appended by
            // ProcessingUnitNewStream as layers are discovered.
            FProcessingUnits.Add(CreateProcessingUnit());

            int X;
            int i;
            try
            {
                try
                {
                    bool Finished;
                    long Processed;
                    long Total;
                    bool RetVal;
                    do
                    {
                        Finished = true;

                        Synchronize();

                        X = FProcessingUnits.Count - 1;
                        i = 0;
                        if (i <= X)
                        {
                            X++;
                            do
                            {
                                // Finished starts true and stays true only if every unit reports
                                // Finished.
                                Finished = Finished && (FProcessingUnits[i] as TElPGPProcessingUnit).Finished;
                                i++;
                            }
                            while (i != X);
                        }

                        if (FProcessingUnits.Count > 0)
                        {
                            // The chain also counts as finished when only its last unit is done.
                            // ProcessedLength is taken from the first unit at that moment.
                            Finished = !Finished ? (FProcessingUnits[FProcessingUnits.Count - 1] as TElPGPProcessingUnit).Finished : true;
                            if (Finished)
                                FProcessedLength = (FProcessingUnits[0] as TElPGPProcessingUnit).SkippedLength + (FProcessingUnits[0] as TElPGPProcessingUnit).ProcessedLength;
                        }

                        // Total is -1 for undefined input. Otherwise it is the current position
                        // plus the bytes still left, for example 65536 + 34464 = 100000.
                        if (FUndefInputLength)
                        {
                            Processed = FTotalRead;
                            Total = -1;
                        }
                        else
                        {
                            Processed = SBStreams.__Global.StreamPosition(FSourceStream);
                            Total = Processed + FBytesLeft;
                        }

                        // The loop runs until the chain is finished or an OnProgress handler sets
                        // Cancel. Cancelling does not throw: units are still freed and any
                        // signatures collected so far are still reported.
                        DoProgress(Processed, Total, out RetVal);
                    } while (!(!Finished ? RetVal : true));
                }
                finally
                {
                    // Freeing the units here, even after an exception, releases every stream in
                    // the chain before signatures are verified.
                    ClearProcessingUnits();
                }

                if (FSignatures.Count > 0)
                {
                    // OnSigned receives the signer key IDs in the order the signatures were found,
                    // before any verification result is known.
                    byte[][] SigKeyIDs = new byte[FSignatures.Count][];
                    X = FSignatures.Count - 1;
                    i = 0;
                    if (i <= X)
                    {
                        X++;
                        do
                        {
                            SigKeyIDs[i] = (FSignatures[i] as TElPGPSignature).SignerKeyID();
                            i++;
                        }
                        while (i != X);
                    }

                    if (FOnSigned != null)
                        FOnSigned(this, SigKeyIDs, TSBPGPSignatureType.stNormal);

                    TElPGPSignature[] SigArr = new TElPGPSignature[FSignatures.Count];
                    TSBPGPSignatureValidity[] ValidityArr = new TSBPGPSignatureValidity[FSignatures.Count];

                    X = FSignatures.Count - 1;
                    i = 0;
                    if (i <= X)
                    {
                        X++;
                        do
                        {
                            TSBPGPSignatureValidity Val;
                            int HashingPoolIndex;
                            // Only document signatures can be checked against the hashed data.
                            // Every other signature is reported as svCorrupted without a key
                            // lookup.
                            if ((FSignatures[i] as TElPGPSignature).IsDocumentSignature())
                            {

                                if (!(FSignatures[i] as TElPGPSignature).IsTextSignature)
                                {
                                    // A binary signature uses FHashingPool. If no context exists
                                    // for its hash algorithm, the result is svUnknownAlgorithm.
                                    HashingPoolIndex = FHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm);

                                    if (HashingPoolIndex >= 0)
                                    {
                                        Val = VerifySignature(FSignatures[i] as TElPGPSignature,
                                          FHashingPool[HashingPoolIndex]);
                                    }
                                    else
                                        Val = TSBPGPSignatureValidity.svUnknownAlgorithm;

                                    SigArr[i] = FSignatures[i] as TElPGPSignature;
                                    ValidityArr[i] = Val;
                                }
                                else
                                {
                                    HashingPoolIndex = FTextHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm);

                                    if (HashingPoolIndex >= 0)
                                    {
                                        Val = VerifySignature(FSignatures[i] as TElPGPSignature,
                                          FTextHashingPool[HashingPoolIndex]);
                                    }
                                    else
                                        Val = TSBPGPSignatureValidity.svUnknownAlgorithm;

                                    // Any result other than svValid, svNoKey included, triggers a
                                    // second attempt against the CompMode text context, and the
                                    // second result replaces the first.
                                    if (Val != TSBPGPSignatureValidity.svValid)
                                    {
                                        HashingPoolIndex = FBuggyTextHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm);

                                        if (HashingPoolIndex >= 0)
                                        {
                                            Val = VerifySignature(FSignatures[i] as TElPGPSignature,
                                              FBuggyTextHashingPool[HashingPoolIndex]);
                                        }
                                        else
                                            Val = TSBPGPSignatureValidity.svUnknownAlgorithm;
                                    }

                                    SigArr[i] = FSignatures[i] as TElPGPSignature;
                                    ValidityArr[i] = Val;
                                }
                            }
                            else
                            {
                                SigArr[i] = FSignatures[i] as TElPGPSignature;
                                ValidityArr[i] = TSBPGPSignatureValidity.svCorrupted;
                            }
                            i++;
                        }
                        while (i != X);
                    }

                    if (FOnSignatures != null)
                        FOnSignatures(this, SigArr, ValidityArr);

                    // Only the temporary arrays are released. The signature objects stay owned by
                    // FSignatures until the next ClearSignatures or Destroy.
                    Object TempObj = SigArr;
                    SBUtils.__Global.SetLength(ref TempObj, 0);
                    SigArr = (TElPGPSignature[])TempObj;

                    TempObj = ValidityArr;
                    SBUtils.__Global.SetLength(ref TempObj, 0);
                    ValidityArr = (TSBPGPSignatureValidity[])TempObj;
                }

                // The buffered archive is rewound and read with the low-level tar reader. Each
                // entry is offered to the caller as a separate output.
                if (FIsTarArchive)
                {
                    FDestStream.Position = 0;
                    TElTarReaderLow TarReader = new TElTarReaderLow(FDestStream);
                    try
                    {
                        X = TarReader.FilesCount - 1;
                        i = 0;
                        if (i <= X)
                        {
                            X++;
                            do
                            {
                                TElFileTarHeaderLow Header;
                                try
                                {
                                    Header = TarReader[i];
                                }
                                catch (Exception E)
                                {
                                    // A header that cannot be read stops extraction of the
                                    // remaining entries unless the default handler asks for the
                                    // exception to be rethrown.
                                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                                        throw;

                                    break;
                                }

                                FileName = Header.Name;
                                DateTime FileTimeStamp = Header.MTime;

                                Stream NewTarStream = null;

                                bool FreeStream = true;

                                // In stream mode OnCreateOutputStream supplies each entry's stream
                                // and may clear FreeStream to keep ownership. In file mode only
                                // OnRequestOutputFile names the file, because OutputFile is never
                                // consulted for entries.
                                if (!FFileInput)
                                {
                                    if (FOnCreateOutputStream != null)
                                        FOnCreateOutputStream(this, FileName, FileTimeStamp, ref NewTarStream, ref FreeStream);
                                }
                                else
                                {
                                    OutputFileName = "";

                                    if (FOnRequestOutputFile != null)
                                        FOnRequestOutputFile(this, FileName, FileTimeStamp, ref OutputFileName);

                                    if (SBStrUtils.__Global.SBLength(OutputFileName) > 0)
                                    {
                                        NewTarStream = new FileStream(OutputFileName, FileMode.Create);
                                        FreeStream = true;
                                    }
                                }

                                // An entry with no destination is skipped silently and the loop
                                // moves on to the next index.
                                if (NewTarStream != null)
                                {
                                    if (FOnFileExtractionStart != null)
                                        FOnFileExtractionStart(this, FileName, FileTimeStamp);

                                    TarReader.ExtractToStream(i, NewTarStream);

                                    if (FreeStream)
                                    {
                                        Object Temp = NewTarStream;
                                        SBUtils.__Global.FreeAndNil(ref Temp);
                                        NewTarStream = (Stream)Temp;
                                    }
                                }
                                i++;
                            }
                            while (i != X);
                        }
                    }
                    finally
                    {
                        Object Temp = TarReader;
                        SBUtils.__Global.FreeAndNil(ref Temp);
                        TarReader = (TElTarReaderLow)Temp;
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref FileName);
                SBUtils.__Global.ReleaseString(ref OutputFileName);

                // This also frees the MemoryStream or temporary stream that held a tar archive,
                // when the reader owns it. In every case FDestStream is cleared so that the next
                // operation starts with no destination.
                if (FFreeOnExit)
                {
                    Object Temp = FDestStream;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    FDestStream = (Stream)Temp;
                }

                FDestStream = null;
                FIsTarArchive = false;
            }
        }

        /// <summary>
        /// Verifies detached signatures in ASignatureStream over the bytes of ASourceStream. The
        /// signature data is buffered, dearmored if needed and parsed. The source is hashed with
        /// every needed algorithm, and the results go to OnSignatures. Encryption and compression
        /// results are reset because no message layers are involved.
        /// </summary>
        public void VerifyDetached(Stream ASourceStream, Stream ASignatureStream,
            long SourceStreamCount = 0, long SignatureStreamCount = 0)
        {
            byte[] SigStreamBuffer = null;
            byte[] InBuffer = null;

            SBUtils.__Global.CheckLicenseKey(11);
            if (!SBUtils.__Global.SwSPackageIncluded(2))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

            if (1u - SBUtils.__Global.GetTimeLen() != 0u)
                SBPGPUtils.__Global.TickCounter();

            // The counts follow the same rule as DecryptAndVerify: 0 means the rest of the stream,
            // or -1 when UndefInputLength is set.
            if (SourceStreamCount == 0)
                if (FUndefInputLength)
                    SourceStreamCount = -1;
                else
                    SourceStreamCount = SBStreams.__Global.StreamSize(ASourceStream) - SBStreams.__Global.StreamPosition(ASourceStream);

            if (SignatureStreamCount == 0)
                if (FUndefInputLength)
                    SignatureStreamCount = -1;
                else
                    SignatureStreamCount = SBStreams.__Global.StreamSize(ASignatureStream) - SBStreams.__Global.StreamPosition(ASignatureStream);

            FEncryptionAlgorithm = -1;
            FCompressionAlgorithm = 0;
            FProtection = TSBPGPProtectionType.ptNone;

            ClearSignatures();

            MemoryStream TempMemStream = new MemoryStream();
            int SigBufferSize;
            // With a known length the buffer is exactly the signature length. Otherwise it is 64
            // KiB. Only one Read is issued, so only what that call returns is parsed.
            if (SignatureStreamCount < 0)
                SigBufferSize = 65536;
            else
                SigBufferSize = (int)SignatureStreamCount;

            SBUtils.__Global.SetLength(ref SigStreamBuffer, SigBufferSize);
            int SigStreamBufferLength;
            if (SigStreamBuffer != null)
                SigStreamBufferLength = SigStreamBuffer.Length;
            else
                SigStreamBufferLength = 0;

            int ReadBytes = ASignatureStream.Read(SigStreamBuffer, 0, SigStreamBufferLength);

            TempMemStream.Write(SigStreamBuffer, 0, ReadBytes);

            byte[][] SigKeyIDs = new byte[0][];

            // A binary OpenPGP packet starts with a tag byte whose top bit is set. A clear top bit
            // is taken to mean ASCII armor, which is dearmored into a new memory stream.
            if (SigStreamBufferLength > 0 && (SigStreamBuffer[0] & 0x80) == 0)
            {
                // decode armored part
                MemoryStream DearmoredStream = new MemoryStream();
                TempMemStream.Position = 0;
                try
                {
                    try
                    {
                        // With an undefined length, -1 is passed on as the count to the dearmoring
                        // stream.
                        DearmorStream(TempMemStream, DearmoredStream, (int)SignatureStreamCount);
                    }
                    finally
                    {
                        Object Temp = TempMemStream;
                        SBUtils.__Global.FreeAndNil(ref Temp);
                        TempMemStream = (MemoryStream)Temp;
                        SBUtils.__Global.ReleaseArray(ref SigStreamBuffer);
                    }
                }
                catch (Exception)
                {
                    // The dearmored buffer is freed here only on failure. On success it replaces
                    // TempMemStream and is freed in the finally block below.
                    Object Temp = DearmoredStream;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    DearmoredStream = (MemoryStream)Temp;
                    throw;
                }
                TempMemStream = DearmoredStream;
            }
            TempMemStream.Position = 0;
            TElPGPSignatureEntity SignatureEntity = new TElPGPSignatureEntity();

            try
            {
                // Signature packets are read one after another until the buffered data is
                // exhausted. Empty signature data therefore yields no signatures.
                while (true)
                {
                    if (TempMemStream.Position >= TempMemStream.Length)
                        break;


                    // A single entity object is reused. Each TElPGPSignature wrapper is built from
                    // the entity's contents just after each load.
                    SignatureEntity.LoadFromStream(TempMemStream);

                    FSignatures.Add(new TElPGPSignature(SignatureEntity));

                    int SigKeyIDsLength;
                    if (SigKeyIDs != null)
                        SigKeyIDsLength = SigKeyIDs.Length;
                    else
                        SigKeyIDsLength = 0;

                    // The key-ID array grows by one per signature, so index i matches the ith
                    // signature added to FSignatures.
                    SBUtils.__Global.SetLength(ref SigKeyIDs, SigKeyIDsLength + 1);

                    if (SigKeyIDs != null)
                        SigKeyIDsLength = SigKeyIDs.Length;
                    else
                        SigKeyIDsLength = 0;

                    SigKeyIDs[SigKeyIDsLength - 1] = SignatureEntity.KeyID;
                }


            }
            finally
            {
                Object Temp = TempMemStream;
                SBUtils.__Global.FreeAndNil(ref Temp);
                TempMemStream = (MemoryStream)Temp;
                Temp = SignatureEntity;
                SBUtils.__Global.FreeAndNil(ref Temp);
                SignatureEntity = (TElPGPSignatureEntity)Temp;
            }

            // OnSigned fires with stDetached even when no signature was parsed, in which case the
            // array is empty.
            if (FOnSigned != null)
                FOnSigned(this, SigKeyIDs, TSBPGPSignatureType.stDetached);


            // The pools are reset and configured before use: the binary pool with text mode off,
            // the two text pools with text mode on, and CompMode off and on respectively.
            FHashingPool.Clear();
            FTextHashingPool.Clear();
            FBuggyTextHashingPool.Clear();
            FHashingPool.DataIsText = false;
            FTextHashingPool.DataIsText = true;
            FTextHashingPool.CompMode = false;
            FBuggyTextHashingPool.DataIsText = true;
            FBuggyTextHashingPool.CompMode = true;

            bool HashingPoolsFilled = false;
            bool TextHashingPoolsFilled = false;
            int X = FSignatures.Count - 1;
            int i = 0;
            if (i <= X)
            {
                X++;
                do
                {
                    // Each signature adds its hash algorithm to the binary pool or to both text
                    // pools. The flags record which pools need the source data at all.
                    if (!(FSignatures[i] as TElPGPSignature).IsTextSignature)
                    {
                        FHashingPool.Add((FSignatures[i] as TElPGPSignature).HashAlgorithm, true);
                        HashingPoolsFilled = true;
                    }
                    else
                    {
                        FTextHashingPool.Add((FSignatures[i] as TElPGPSignature).HashAlgorithm, true);
                        FBuggyTextHashingPool.Add((FSignatures[i] as TElPGPSignature).HashAlgorithm, true);
                        TextHashingPoolsFilled = true;
                    }
                    i++;
                }
                while (i != X);
            }

            SBUtils.__Global.SetLength(ref InBuffer, 65536);
            long SizeToRead;
            uint SourceBytesRead;
            // Hashes the source in chunks of at most 64 KiB. For example, 150000 bytes are read as
            // 65536, 65536 and 18928, and the count then reaches 0. A zero-byte read ends the loop
            // in either mode.
            while (true)
            {
                if (FUndefInputLength)
                    SizeToRead = 65536;
                else
                    SizeToRead = SBPGPUtils.__Global.Min64(65536, SourceStreamCount);

                SourceBytesRead = (uint)ASourceStream.Read(InBuffer, 0, (int)SizeToRead);

                if (SourceBytesRead == 0)
                    break;

                if (HashingPoolsFilled)
                    FHashingPool.Update(InBuffer, 0, (int)SourceBytesRead);

                if (TextHashingPoolsFilled)
                {
                    FTextHashingPool.Update(InBuffer, 0, (int)SourceBytesRead);
                    FBuggyTextHashingPool.Update(InBuffer, 0, (int)SourceBytesRead);
                }

                if (FUndefInputLength)
                {
                    if (SourceBytesRead == 0)
                        break;
                }
                else
                {
                    SourceStreamCount -= SourceBytesRead;
                    if (SourceStreamCount <= 0)
                        break;
                }
            }

            SBUtils.__Global.ReleaseArray(ref InBuffer);

            // Only pools that received an algorithm are finalized, and only finalized contexts are
            // passed to VerifySignature.
            if (HashingPoolsFilled)
                FHashingPool.NFinalize();

            if (TextHashingPoolsFilled)
            {
                FTextHashingPool.NFinalize();
                FBuggyTextHashingPool.NFinalize();
            }

            TElPGPSignature[] SigArr = new TElPGPSignature[FSignatures.Count];
            TSBPGPSignatureValidity[] ValidityArr = new TSBPGPSignatureValidity[FSignatures.Count];

            X = FSignatures.Count - 1;
            i = 0;
            if (i <= X)
            {
                X++;
                do
                {
                    int HashingPoolIndex;
                    TSBPGPSignatureValidity Val;
                    if ((FSignatures[i] as TElPGPSignature).IsTextSignature)
                    {
                        HashingPoolIndex = FTextHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm);

                        if (HashingPoolIndex < 0)
                            Val = TSBPGPSignatureValidity.svUnknownAlgorithm;
                        else
                        {
                            Val = VerifySignature(FSignatures[i] as TElPGPSignature,
                              FTextHashingPool[HashingPoolIndex]);

                            // Unlike DecryptAndVerify, the CompMode text context is tried only
                            // when the first check returns svCorrupted. A svNoKey result is kept
                            // as it is.
                            if (Val == TSBPGPSignatureValidity.svCorrupted)
                            {
                                HashingPoolIndex = FBuggyTextHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm);

                                if (HashingPoolIndex >= 0)
                                {
                                    Val = VerifySignature(FSignatures[i] as TElPGPSignature,
                                      FBuggyTextHashingPool[HashingPoolIndex]);
                                }
                            }
                        }

                        SigArr[i] = FSignatures[i] as TElPGPSignature;
                        ValidityArr[i] = Val;
                    }
                    else
                    {
                        // A binary signature is checked once against FHashingPool. If no context
                        // exists for its algorithm, the result is svUnknownAlgorithm.
                        HashingPoolIndex = FHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm);

                        if (HashingPoolIndex < 0)
                            Val = TSBPGPSignatureValidity.svUnknownAlgorithm;
                        else
                            Val = VerifySignature(FSignatures[i] as TElPGPSignature,
                              FHashingPool[HashingPoolIndex]);

                        SigArr[i] = FSignatures[i] as TElPGPSignature;
                        ValidityArr[i] = Val;
                    }
                    i++;
                }
                while (i != X);
            }

            // Signatures and validities are passed as parallel arrays, so the validity at index i
            // belongs to the signature at index i.
            if (FOnSignatures != null)
                FOnSignatures(this, SigArr, ValidityArr);


            Object TempObj = SigArr;
            SBUtils.__Global.SetLength(ref TempObj, 0);
            SigArr = (TElPGPSignature[])TempObj;
            TempObj = ValidityArr;
            SBUtils.__Global.SetLength(ref TempObj, 0);
            ValidityArr = (TSBPGPSignatureValidity[])TempObj;
        }

        /// <summary>
        /// Returns -1 until a decrypting stream starts in the current operation. Each
        /// DecryptAndVerify or VerifyDetached call resets it.
        /// </summary>
        public int EncryptionAlgorithm
        {
            get { return FEncryptionAlgorithm; }
        }

        /// <summary>
        /// Returns 0 until a compressed layer is met. Each operation resets it.
        /// </summary>
        public int CompressionAlgorithm
        {
            get { return FCompressionAlgorithm; }
        }

        public TSBPGPProtectionType Protection
        {
            get { return FProtection; }
        }

        /// <summary>
        /// Updated only when the unit chain finishes. A cancelled or failed run leaves the value
        /// from the earlier run.
        /// </summary>
        public long ProcessedLength
        {
            get { return FProcessedLength; }
        }

        /// <summary>
        /// When set, it receives the literal data in stream mode instead of a stream from
        /// OnCreateOutputStream, and the reader never frees it.
        /// </summary>
        public Stream OutputStream
        {
            get { return FOutputStream; }
            set { FOutputStream = value; }
        }

        /// <summary>
        /// The setter also updates decrypting streams already in the current chain.
        /// </summary>
        public TElPGPKeyring DecryptingKeys
        {
            get { return FDecryptingKeys; }
            set { SetDecryptingKeys(value); }
        }

        /// <summary>
        /// The setter also updates cleartext verifying streams already in the current chain.
        /// VerifySignature reads the current value when verifying.
        /// </summary>
        public TElPGPKeyring VerifyingKeys
        {
            get { return FVerifyingKeys; }
            set { SetVerifyingKeys(value); }
        }

        /// <summary>
        /// Used only by the file-based methods. When empty, OnRequestOutputFile is asked for the
        /// name.
        /// </summary>
        public string OutputFile
        {
            get { return FOutputFile; }
            set { FOutputFile = value; }
        }

        public string Passphrase
        {
            get { return FPassphrase; }
            set { FPassphrase = value; }
        }

        public string KeyPassphrase
        {
            get { return FKeyPassphrase; }
            set { FKeyPassphrase = value; }
        }

        /// <summary>
        /// Read when each processing unit is created, so a change applies to units created
        /// afterwards.
        /// </summary>
        public TSBPGPMemoryConsumptionStrategy MemoryConsumptionStrategy
        {
            get { return FMemoryConsumptionStrategy; }
            set { FMemoryConsumptionStrategy = value; }
        }

        /// <summary>
        /// Null selects the reader's built-in disk adapter. A non-null adapter is never freed by
        /// the reader.
        /// </summary>
        public TElCustomFileSystemAdapter FileSystemAdapter
        {
            get { return FFileSystemAdapter; }
            set { SetFileSystemAdapter(value); }
        }

        /// <summary>
        /// Like MemoryConsumptionStrategy, this is copied into each unit when the unit is created.
        /// </summary>
        public bool IgnoreDataPacketLengths
        {
            get { return FIgnoreDataPacketLengths; }
            set { FIgnoreDataPacketLengths = value; }
        }

        /// <summary>
        /// When true, stream sizes are ignored for both DecryptAndVerify and VerifyDetached.
        /// Progress then reports bytes read with a total of -1.
        /// </summary>
        public bool UndefInputLength
        {
            get { return FUndefInputLength; }
            set { FUndefInputLength = value; }
        }

        public event TSBPGPArmoredEvent OnArmored
        {
            add { FOnArmored += value; }
            remove { FOnArmored -= value; }
        }

        public event TSBPGPCompressedEvent OnCompressed
        {
            add { FOnCompressed += value; }
            remove { FOnCompressed -= value; }
        }

        public event TSBPGPEncryptedEvent OnEncrypted
        {
            add { FOnEncrypted += value; }
            remove { FOnEncrypted -= value; }
        }

        public event TSBPGPCreateOutputStreamEvent OnCreateOutputStream
        {
            add { FOnCreateOutputStream += value; }
            remove { FOnCreateOutputStream -= value; }
        }

        public event TSBPGPRequestOutputFileEvent OnRequestOutputFile
        {
            add { FOnRequestOutputFile += value; }
            remove { FOnRequestOutputFile -= value; }
        }

        public event SBPGPStreams.TSBPGPKeyPassphraseEvent OnKeyPassphrase
        {
            add { FOnKeyPassphrase += value; }
            remove { FOnKeyPassphrase -= value; }
        }

        public event SBPGPStreams.TSBPGPPassphraseEvent OnPassphrase
        {
            add { FOnPassphrase += value; }
            remove { FOnPassphrase -= value; }
        }

        public event TSBPGPProgressEvent OnProgress
        {
            add { FOnProgress += value; }
            remove { FOnProgress -= value; }
        }

        public event TSBPGPSignedEvent OnSigned
        {
            add { FOnSigned += value; }
            remove { FOnSigned -= value; }
        }

        public event SBPGPStreams.TSBPGPSignaturesEvent OnSignatures
        {
            add { FOnSignatures += value; }
            remove { FOnSignatures -= value; }
        }

        public event TSBPGPFileExtractionStartEvent OnFileExtractionStart
        {
            add { FOnFileExtractionStart += value; }
            remove { FOnFileExtractionStart -= value; }
        }

        /// <summary>
        /// Raised for literal data named with a .tar extension. Setting the flag to false makes the
        /// archive be written as one output instead of being unpacked.
        /// </summary>
        public event TSBPGPMultipleFilesFoundEvent OnMultipleFilesFound
        {
            add { FOnMultipleFilesFound += value; }
            remove { FOnMultipleFilesFound -= value; }
        }

        /// <summary>
        /// Lets the caller supply the stream that buffers a tar archive before extraction. Without
        /// a handler, or when the handler returns null, a MemoryStream is used.
        /// </summary>
        public event SBPGPEntities.TSBPGPTemporaryStreamEvent OnTemporaryStream
        {
            add { FOnTemporaryStream += value; }
            remove { FOnTemporaryStream -= value; }
        }

        /// <summary>
        /// Dearmors InStream into OutStream using a dearmoring stream. That stream is freed
        /// afterwards even when ProcessStream throws.
        /// </summary>
        private void DearmorStream(Stream InStream, Stream OutStream, int Count = 0)
        {
            TElPGPDearmoringStream ArmorStream = new TElPGPDearmoringStream();
            try
            {
                ArmorStream.ProcessStream(InStream, OutStream, Count);
            }
            finally
            {
                Object Temp = ArmorStream;
                SBUtils.__Global.FreeAndNil(ref Temp);
                ArmorStream = (TElPGPDearmoringStream)Temp;
            }
        }
    }
}
