/*
 * Runs public key encryption, decryption, signing, detached signing, verification and detached
 * verification over byte buffers or streams, either synchronously or on a worker thread. The
 * cryptography itself sits in virtual Init/Update/Final hooks, which all throw in this base class.
 * The synchronous and Begin methods check the busy flag, operation support and the key's role,
 * decode input into FInputSpool (Base64 when configured) and usually size the output with
 * EstimateOutputSize. An Internal method then runs the hooks inside a Base64 output setup and
 * finalization, and output leaves through WriteToOutput into FOutput or FOutputStream. Begin
 * methods raise FBusy and start a TElPublicKeyCryptoWorkingThread; End methods poll
 * FAsyncOperationFinished, which OnThreadTerminate raises after copying the worker's results.
 */
using System;
using System.IO;
using SBCryptoProv;

namespace SBPublicKeyCrypto
{
    [SBTypes.PopulateAsyncMethods(true)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class TElPublicKeyCrypto : SBCustomCrypto.TElCustomCrypto
    {
        /// <summary>
        /// Key used by every operation. Encrypt, verify and detached verify require its PublicKey
        /// flag; decrypt, sign and detached sign require SecretKey. Its FCryptoKey and FProvider
        /// also steer GetSuitableCryptoProvider.
        /// </summary>
        protected internal TElPublicKeyMaterial FKeyMaterial;
        /// <summary>
        /// Result buffer. In buffer mode WriteToOutput appends each output chunk here and the
        /// public method copies it out afterwards. In stream mode it only serves as scratch space
        /// for the final Base64 tail.
        /// </summary>
        protected internal byte[] FOutput;
        /// <summary>
        /// Destination used while FOutputIsStream is set. WriteToOutput and the Base64 finalization
        /// write to it directly, so the stream Internal methods store the caller's stream here
        /// before any hook runs.
        /// </summary>
        protected internal System.IO.Stream FOutputStream;
        /// <summary>
        /// Routes output: true sends bytes straight to FOutputStream, false accumulates them in
        /// FOutput. The End methods also compare it with their own variant, so a buffer Begin must
        /// be ended with the buffer overload and a stream Begin with the parameterless one.
        /// </summary>
        protected internal bool FOutputIsStream;
        /// <summary>
        /// When set, detached signing and detached verification take the message bytes raw and skip
        /// Base64 decoding even under Base64 input encoding. The flag is also passed to the crypto
        /// context as SB_CTXPROP_INPUT_IS_HASH.
        /// </summary>
        protected internal bool FInputIsHash;
        /// <summary>
        /// Applies to all decoded input, including the signature in detached verification, which is
        /// Base64-decoded whenever this is Base64, regardless of FInputIsHash.
        /// </summary>
        protected internal TSBPublicKeyCryptoEncoding FInputEncoding;
        /// <summary>
        /// With Base64, output goes through FOutB64Ctx without line breaks, and buffer size
        /// estimates are scaled to whole 4-character groups.
        /// </summary>
        protected internal TSBPublicKeyCryptoEncoding FOutputEncoding;
        /// <summary>
        /// Decoder state shared by DecodeInput and the streaming loops. Each decoding pass
        /// initializes it first, so a signature and a message are decoded one after the other and
        /// never interleaved.
        /// </summary>
        protected internal SBEncoding.TSBBase64Context FInB64Ctx;
        /// <summary>
        /// Encoder state for Base64 output. Each Internal method initializes it before the hooks
        /// run and finalizes it afterwards, and WriteToOutput feeds it in between, so output from
        /// two operations must not overlap in time.
        /// </summary>
        protected internal SBEncoding.TSBBase64Context FOutB64Ctx;
        /// <summary>
        /// Decoded input. Buffer operations fill it once before the Internal method runs; streaming
        /// loops reuse it per chunk as the decoding target. In detached verification it first
        /// carries the decoded signature into VerifyInit and is then overwritten with the message.
        /// </summary>
        protected internal byte[] FInputSpool;
        /// <summary>
        /// True from a Begin call until the matching End method or CancelAsyncOperation clears it.
        /// While set, the operation methods throw "Async operation pending" and the property
        /// setters return without effect.
        /// </summary>
        protected internal bool FBusy;
        /// <summary>
        /// Polled every 50 ms by the End methods and CancelAsyncOperation. Begin methods reset it
        /// to false before starting the worker, so a flag left from an earlier run cannot end the
        /// wait early.
        /// </summary>
        protected internal bool FAsyncOperationFinished;
        /// <summary>
        /// Invoked from OnThreadTerminate with the success flag only, after the success, error and
        /// verification fields have been filled in.
        /// </summary>
        protected internal TSBAsyncOperationFinishedEvent FOnAsyncOperationFinished;
        /// <summary>
        /// Explicit provider, tried first by GetSuitableCryptoProvider whenever it supports the
        /// requested operation.
        /// </summary>
        protected internal TElCustomCryptoProvider FCryptoProvider;
        /// <summary>
        /// Optional manager. When present it filters the key's own provider through
        /// IsProviderAllowed and supplies the fallback provider; when null the global default
        /// manager is the last resort.
        /// </summary>
        protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
        /// <summary>
        /// Provider context currently held. Reset and Destroy release it through the provider that
        /// owns it, and InputIsHash and HashAlgorithm changes are pushed into it while it exists.
        /// </summary>
        protected internal TElCustomCryptoContext FContext;
        /// <summary>
        /// Copied from the worker in OnThreadTerminate; a false value makes the End methods clear
        /// FBusy and throw.
        /// </summary>
        protected internal bool FAsyncOperationSucceeded;
        /// <summary>
        /// Error text copied from the worker; when it is empty the End methods throw a generic
        /// "Async operation failed" instead.
        /// </summary>
        protected internal string FAsyncOperationError;
        /// <summary>
        /// Operation recorded by the last Begin call. Each End method refuses to run unless this
        /// matches its own operation.
        /// </summary>
        protected internal TSBPublicKeyOperation FAsyncOperation;
        /// <summary>
        /// Verification outcome copied from the worker; returned by EndVerify and EndVerifyDetached
        /// on success.
        /// </summary>
        protected internal TSBPublicKeyVerificationResult FVerificationResult;
        /// <summary>
        /// Worker for the pending async operation, or null once OnThreadTerminate has run.
        /// CancelAsyncOperation only waits when it is non-null.
        /// </summary>
        protected internal SBThreading.TElThread FWorkingThread;
        /// <summary>
        /// Hash algorithm id kept for when no context exists; GetHashAlgorithm prefers the value
        /// read back from a live context.
        /// </summary>
        protected internal int FHashAlg;
        /// <summary>
        /// Adds the current InputIsHash flag, encoded by GetBufferFromBool, to a provider parameter
        /// list under SB_CTXPROP_INPUT_IS_HASH. It is virtual, so a subclass can add further
        /// context properties to the same list.
        /// </summary>
        protected internal virtual void AdjustContextProps(SBCryptoProv.TElCPParameters Params)
        {
            Params.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH, SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash), 0);
        }

        protected internal virtual void SaveContextProps()
        {
        }

        /// <summary>
        /// Replaces FInputSpool with InSize bytes of InData starting at InIndex, Base64-decoding
        /// them first when FInputEncoding is Base64. The decoder is freshly initialized and
        /// finalized within the call, so the bytes must form a complete Base64 text: for example, 8
        /// characters decode to at most 6 bytes, and fewer with padding. Rejected text throws
        /// EElPublicKeyCryptoError.
        /// </summary>
        protected internal void DecodeInput(byte[] InData, int InIndex, int InSize)
        {
            // Binary input is copied as is into a spool resized to exactly InSize.
            if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBinary)
            {
                SBUtils.__Global.SetLength(ref FInputSpool, InSize);
                SBUtils.__Global.SBMove(InData, InIndex, FInputSpool, 0, InSize);
            }
            else
            {
                SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);

                int outSize = 0;
                // The first decode call starts with outSize 0 and only learns how many bytes the
                // text yields, so its return value is ignored. The spool is then resized to that
                // count and the same text is decoded again into it.
                SBEncoding.__Global.B64Decode(ref FInB64Ctx, InData, InIndex, InSize,
                    ref FInputSpool, 0, ref outSize);

                SBUtils.__Global.SetLength(ref FInputSpool, outSize);
                // The second pass does the real decoding; false means the text is not valid
                // Base64.
                if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, InData, InIndex, InSize,
                    ref FInputSpool, 0, ref outSize))
                {
                    throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
                }
                // Finalization uses the same size-then-fill pattern and appends any remaining
                // bytes after the outSize already decoded. When finalSize stays 0, the first
                // call's result is kept and there is no second call.
                int finalSize = 0;
                bool result = SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, outSize, ref finalSize);
                if (finalSize > 0)
                {
                    SBUtils.__Global.SetLength(ref FInputSpool, outSize + finalSize);
                    result = SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, outSize, ref finalSize);
                }
                // result is false when the only finalization call or the filling call reported an
                // error.
                if (!result)
                {
                    throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
                }
            }
        }

        /// <summary>
        /// Collects the worker's outcome into the shared fields and drops the worker reference
        /// before the finished flag is raised. A poller that wakes on that flag therefore already
        /// sees the final success, error and verification values. The cast assumes FWorkingThread
        /// is the TElPublicKeyCryptoWorkingThread a Begin method created.
        /// </summary>
        protected internal void OnThreadTerminate(object Sender)
        {
            TElPublicKeyCryptoWorkingThread thread;
            thread = FWorkingThread as TElPublicKeyCryptoWorkingThread;
            FAsyncOperationSucceeded = thread.Success;
            FAsyncOperationError = thread.ErrorMessage;
            FVerificationResult = thread.VerificationResult;
            FWorkingThread = null;
            // End methods and CancelAsyncOperation poll this flag, so it must be set on every path
            // that ends the worker. It is set before the handler runs, so a handler may call an
            // End method to complete the operation.
            FAsyncOperationFinished = true;
            // The handler runs on the thread that calls this method and gets only the success
            // flag. The error text and verification result must be read through the End methods.
            if (FOnAsyncOperationFinished != null)
            {
                FOnAsyncOperationFinished(this, FAsyncOperationSucceeded);
            }
        }

        /// <summary>
        /// Encrypts the whole FInputSpool in one EncryptUpdate call between EncryptInit and
        /// EncryptFinal. Output written through WriteToOutput during those calls lands in FOutput
        /// or FOutputStream. With Base64 output, the encoder is opened first and its tail appended
        /// last. If the update throws, EncryptFinal still runs, but the exception then propagates
        /// and no Base64 tail is produced.
        /// </summary>
        protected internal void InternalEncrypt()
        {
            // FOutput is emptied first so a buffer caller receives only this operation's output.
            SBUtils.__Global.SetLength(ref FOutput, 0);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0,
                    SBTypes.TSBEOLMarker.emNone, false);
            }

            EncryptInit();
            try
            {
                // A null spool is passed as length 0, so empty input still goes through init, one
                // update and final.
                EncryptUpdate(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length));
            }
            finally
            {
                EncryptFinal();
            }
            // Base64 finalization. outputSize is what FOutput already holds; the first call
            // reports how many tail characters remain, FOutput grows by that many, and the second
            // call writes them at offset outputSize. For example, 340 characters already present
            // plus a 4-character tail give a 344-byte FOutput.
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                int finalSize = 0;
                int outputSize = ((FOutput == null) ? 0 : FOutput.Length);
                SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, outputSize,
                    ref finalSize);
                SBUtils.__Global.SetLength(ref FOutput, outputSize + finalSize);
                SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, outputSize,
                    ref finalSize);

                // In stream mode WriteToOutput already sent the earlier characters to the stream
                // and FOutput started empty, so FOutput now holds only the tail. That tail is
                // written, then FOutput is emptied again.
                if (FOutputIsStream)
                {
                    FOutputStream.Write(FOutput, 0, ((FOutput == null) ? 0 : FOutput.Length));
                    SBUtils.__Global.SetLength(ref FOutput, 0);
                }
            }
        }

        /// <summary>
        /// Reads the input into memory with a single Read call, decodes it into FInputSpool, and
        /// runs the buffer encryption with output redirected to OutStream. Only the bytes that Read
        /// actually returns are decoded.
        /// </summary>
        protected internal void InternalEncrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {

            byte[] input = null;
            // The target is set before decoding so that the whole result, including any Base64
            // tail, goes to OutStream.
            FOutputStream = OutStream;
            FOutputIsStream = true;
            if (Count == 0)
            {
                // Count 0 means the rest of the stream: with Length 1000 and Position 200, 800
                // bytes are requested. This needs a stream that supports Length and Position.
                Count = (int)(InStream.Length - InStream.Position);
            }
            SBUtils.__Global.SetLength(ref input, Count);
            int read = InStream.Read(input, 0, Count);
            DecodeInput(input, 0, read);
            // The temporary array is released once its contents have been decoded into
            // FInputSpool.
            SBUtils.__Global.ReleaseArray(ref input);
            InternalEncrypt();
        }

        /// <summary>
        /// Same shape as the buffer InternalEncrypt, but through the Decrypt hooks: one
        /// DecryptUpdate over the whole spool, DecryptFinal in a finally block, then the Base64
        /// tail appended to FOutput or written to the stream.
        /// </summary>
        protected internal void InternalDecrypt()
        {
            SBUtils.__Global.SetLength(ref FOutput, 0);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0,
                    SBTypes.TSBEOLMarker.emNone, false);
            }
            DecryptInit();
            try
            {
                DecryptUpdate(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length));
            }
            finally
            {
                // DecryptFinal runs even when DecryptUpdate throws. The update's exception still
                // propagates afterwards, unless DecryptFinal throws its own exception, which then
                // replaces it.
                DecryptFinal();
            }
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                int finalSize = 0;
                int outputSize = ((FOutput == null) ? 0 : FOutput.Length);
                SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, outputSize,
                    ref finalSize);
                SBUtils.__Global.SetLength(ref FOutput, outputSize + finalSize);
                SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, outputSize,
                    ref finalSize);

                // As in encryption: in stream mode only the tail is still in FOutput, so it is
                // written and FOutput is emptied.
                if (FOutputIsStream)
                {
                    FOutputStream.Write(FOutput, 0, (FOutput == null) ? 0 : FOutput.Length);
                    SBUtils.__Global.SetLength(ref FOutput, 0);
                }
            }
        }

        /// <summary>
        /// Mirrors the stream InternalEncrypt. The remaining input is read at once (Count 0 meaning
        /// up to the end), decoded into the spool, then decrypted with output sent to OutStream.
        /// </summary>
        protected internal void InternalDecrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            byte[] input = null;
            FOutputStream = OutStream;
            FOutputIsStream = true;
            if (Count == 0)
            {
                Count = (int)(InStream.Length - InStream.Position);
            }
            SBUtils.__Global.SetLength(ref input, Count);
            int read = InStream.Read(input, 0, Count);
            DecodeInput(input, 0, read);
            SBUtils.__Global.ReleaseArray(ref input);
            InternalDecrypt();
        }

        /// <summary>
        /// Signs the whole spool with SignInit(false), inside the same Base64 output bracket as
        /// encryption. InternalSignDetached differs only by passing true.
        /// </summary>
        protected internal void InternalSign()
        {
            SBUtils.__Global.SetLength(ref FOutput, 0);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0,
                    SBTypes.TSBEOLMarker.emNone, false);
            }

            // false selects the non-detached form; what that means for the produced output is up
            // to the overriding hook.
            SignInit(false);
            try
            {
                SignUpdate(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length));
            }
            finally
            {
                SignFinal();
            }
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                int finalSize = 0;
                int outputSize = ((FOutput == null) ? 0 : FOutput.Length);
                SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, outputSize,
                    ref finalSize);
                SBUtils.__Global.SetLength(ref FOutput, outputSize + finalSize);
                SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, outputSize,
                    ref finalSize);

                if (FOutputIsStream)
                {
                    FOutputStream.Write(FOutput, 0, ((FOutput == null) ? 0 : FOutput.Length));
                    SBUtils.__Global.SetLength(ref FOutput, 0);
                }
            }
        }

        /// <summary>
        /// Unlike the encrypt and decrypt stream paths, this one streams the input in chunks of up
        /// to SB_PKC_BUFFER_SIZE bytes. One decoder is kept across all chunks, each decoded chunk
        /// goes to SignUpdate, and the decoder's last bytes are signed after the loop. SignFinal
        /// and the Base64 output tail run in the finally block.
        /// </summary>
        protected internal void InternalSign(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            byte[] input = null;

            int read;
            int finalSize;
            if (Count == 0)
            {
                Count = (int)(InStream.Length - InStream.Position);
            }
            // Called once Count has its default value; the return value is discarded here. The
            // base version throws, so a subclass must override it for this path to reach SignInit.
            EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoSign);
            FOutputStream = OutStream;
            FOutputIsStream = true;
            // The decoder is opened once for the whole stream, and its state carries over from one
            // chunk to the next.
            if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
            }
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0,
                    SBTypes.TSBEOLMarker.emNone, false);
            }
            SignInit(false);
            // Each Read asks for the smaller of the buffer length and the remaining Count. With a
            // buffer of B bytes and Count 2B+5, the reads request B, B and 5 bytes.
            SBUtils.__Global.SetLength(ref input, __Global.SB_PKC_BUFFER_SIZE);
            try
            {
                // Count is reduced by the raw bytes read, not the decoded bytes. For Base64 input,
                // Count therefore measures encoded text. A Read that returns 0 before Count
                // reaches 0 ends the loop.
                while (Count > 0)
                {
                    read = InStream.Read(input, 0, (int)SBUtils.__Global.Min(((input == null) ? 0 : input.Length), Count));
                    if (read == 0) break;
                    if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
                    {
                        int q = 0;
                        // Per-chunk decoding uses the size-then-fill pattern of DecodeInput but
                        // without finalizing, so the decoder keeps going with the next chunk.
                        SBEncoding.__Global.B64Decode(ref FInB64Ctx, input, 0, read,
                            ref FInputSpool, 0, ref q);
                        SBUtils.__Global.SetLength(ref FInputSpool, q);
                        if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, input, 0, read,
                            ref FInputSpool, 0, ref q))
                        {
                            throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
                        }
                        SignUpdate(FInputSpool, 0, q);
                    }
                    else
                    {
                        SignUpdate(input, 0, read);
                    }
                    Count -= read;
                }
                // After the loop the decoder is finalized into the start of the spool. Any bytes
                // it still yields are signed, and a false result means the text ended in invalid
                // Base64.
                if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
                {
                    int q = 0;
                    SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0,
                        ref q);
                    SBUtils.__Global.SetLength(ref FInputSpool, q);
                    if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0,
                        ref q))
                    {
                        throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
                    }
                    if (q > 0)
                    {
                        SignUpdate(FInputSpool, 0, q);
                    }
                }
            }
            finally
            {
                // SignFinal runs even when reading or decoding failed. The Base64 tail is then
                // still written to the stream before the original exception continues, unless
                // SignFinal itself throws.
                SignFinal();
                SBUtils.__Global.ReleaseArray(ref input);
                if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
                {
                    finalSize = 0;
                    // FOutput is used as scratch from offset 0: the first call sizes the tail, the
                    // array is set to that size, and a non-empty tail is produced and written
                    // straight to OutStream.
                    SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0,
                        ref finalSize);
                    SBUtils.__Global.SetLength(ref FOutput, finalSize);
                    if (finalSize > 0)
                    {
                        SBUtils.__Global.SetLength(ref FOutput, finalSize);
                        SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0,
                            ref finalSize);
                        FOutputStream.Write(FOutput, 0, finalSize);
                    }
                }
            }
        }

        /// <summary>
        /// Buffer detached signing, the same as InternalSign except that SignInit receives true.
        /// The public method already filled the spool raw when InputIsHash was set, so no decoding
        /// happens here in either case.
        /// </summary>
        protected internal void InternalSignDetached()
        {
            SBUtils.__Global.SetLength(ref FOutput, 0);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0,
                    SBTypes.TSBEOLMarker.emNone, false);
            }

            SignInit(true);
            try
            {
                SignUpdate(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length));
            }
            finally
            {
                SignFinal();
            }
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                int finalSize = 0;
                int outputSize = ((FOutput == null) ? 0 : FOutput.Length);
                SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, outputSize,
                    ref finalSize);
                SBUtils.__Global.SetLength(ref FOutput, outputSize + finalSize);
                SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, outputSize,
                    ref finalSize);
                
                if (FOutputIsStream)
                {
                    FOutputStream.Write(FOutput, 0, ((FOutput == null) ? 0 : FOutput.Length));
                    SBUtils.__Global.SetLength(ref FOutput, 0);
                }
            }
        }

        /// <summary>
        /// Chunked like the stream InternalSign. When InputIsHash is set, Base64 decoding of the
        /// message is skipped entirely, and raw chunks go to SignUpdate even under Base64 input
        /// encoding. FOutput is also emptied before signing starts.
        /// </summary>
        protected internal void InternalSignDetached(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            byte[] input = null;
            int read;
            int finalSize;

            if (Count == 0)
            {
                Count = (int)(InStream.Length - InStream.Position);
            }
            EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoSignDetached);
            FOutputStream = OutStream;
            FOutputIsStream = true;
            // The decoder is opened only when the loop will use it; the same condition guards the
            // per-chunk decoding and the finalization below.
            if ((!FInputIsHash) && (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64))
            {
                SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
            }
            SBUtils.__Global.SetLength(ref FOutput, 0);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0,
                    SBTypes.TSBEOLMarker.emNone, false);
            }

            SignInit(true);
            SBUtils.__Global.SetLength(ref input, __Global.SB_PKC_BUFFER_SIZE);
            
            try
            {
                // Count falls by the raw bytes read, and a Read that returns 0 stops the loop
                // without an error, just as in the non-detached loop.
                while (Count > 0)
                {
                    read = InStream.Read(input, 0, (int)SBUtils.__Global.Min(((input == null) ? 0 : input.Length), Count));
                    if (read == 0) break;

                    if ((FInputIsHash == false) && (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64))
                    {
                        int q = 0;
                        SBEncoding.__Global.B64Decode(ref FInB64Ctx, input, 0, read,
                            ref FInputSpool, 0, ref q);
                        SBUtils.__Global.SetLength(ref FInputSpool, q);
                        if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, input, 0, read,
                            ref FInputSpool, 0, ref q))
                        {
                            throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
                        }
                        SignUpdate(FInputSpool, 0, q);
                    }
                    else
                    {
                        SignUpdate(input, 0, read);
                    }
                    Count -= read;
                }
                // Finalization runs under the same condition as decoding, so raw hash input never
                // touches FInB64Ctx.
                if ((FInputIsHash == false) && (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64))
                {
                    int q = 0;
                    SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref q);
                    SBUtils.__Global.SetLength(ref FInputSpool, q);
                    if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref q))
                    {
                        throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
                    }
                    if (q > 0)
                    {
                        SignUpdate(FInputSpool, 0, q);
                    }
                }
            }
            finally
            {
                SignFinal();
                SBUtils.__Global.ReleaseArray(ref input);
                if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
                {
                    finalSize = 0;
                    // Unlike the non-detached stream path, FOutput is resized only when the tail
                    // is non-empty, and the tail is then written to OutStream.
                    SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref finalSize);
                    if (finalSize > 0)
                    {
                        SBUtils.__Global.SetLength(ref FOutput, finalSize);
                        SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref finalSize);
                        FOutputStream.Write(FOutput, 0, finalSize);
                    }
                }
            }
        }
        /// <summary>
        /// Verifies the whole spool in the non-detached form, so VerifyInit gets no separate
        /// signature. Output from the hooks is collected inside the Base64 bracket, as in
        /// encryption, and the result is what VerifyFinal returns.
        /// </summary>
        protected internal TSBPublicKeyVerificationResult InternalVerify()
        {
            SBUtils.__Global.SetLength(ref FOutput, 0);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0,
                    SBTypes.TSBEOLMarker.emNone, false);
            }

            TSBPublicKeyVerificationResult result;
            // An EElCryptoProviderInvalidSignatureError from VerifyInit becomes
            // pkvrInvalidSignature and returns at once: no update, no final and no Base64 tail, so
            // FOutput stays empty. The general catch only rethrows, so every other exception
            // passes through unchanged.
            try
            {
                VerifyInit(false, null, 0, 0);
            }
            catch (SBCryptoProv.EElCryptoProviderInvalidSignatureError)
            {
                result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
                return result;
            }
            catch (System.Exception)
            {
                throw;
            }

            try
            {
                VerifyUpdate(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length));
            }
            finally
            {
                // result is assigned inside finally. If VerifyUpdate threw, that value is dropped
                // and the exception propagates.
                result = VerifyFinal();
            }
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                int finalSize = 0;
                int outputSize = ((FOutput == null) ? 0 : FOutput.Length);
                SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, outputSize,
                    ref finalSize);
                SBUtils.__Global.SetLength(ref FOutput, outputSize + finalSize);
                SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, outputSize,
                    ref finalSize);

                if (FOutputIsStream)
                {
                    FOutputStream.Write(FOutput, 0, ((FOutput == null) ? 0 : FOutput.Length));
                    SBUtils.__Global.SetLength(ref FOutput, 0);
                }
            }
            return result;
        }

        /// <summary>
        /// Streams the input chunk by chunk into VerifyUpdate, with the same Base64 decoding and
        /// output handling as the stream signing path. VerifyFinal supplies the result from inside
        /// the finally block.
        /// </summary>
        protected internal TSBPublicKeyVerificationResult InternalVerify(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            byte[] input = null;
            if (Count == 0)
            {
                Count = (int)(InStream.Length - InStream.Position);
            }
            FOutputStream = OutStream;
            FOutputIsStream = true;
            if ((FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64))
            {
                SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
            }
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0,
                    SBTypes.TSBEOLMarker.emNone, false);
            }

            // This call has no catch, so an invalid-signature error raised at init reaches the
            // caller as an exception rather than becoming pkvrInvalidSignature.
            VerifyInit(false, null, 0, 0);
            SBUtils.__Global.SetLength(ref input, __Global.SB_PKC_BUFFER_SIZE);
            int read;
            int finalSize;
            TSBPublicKeyVerificationResult result;
            try
            {
                while (Count > 0)
                {
                    read = InStream.Read(input, 0, (int)SBUtils.__Global.Min(((input == null) ? 0 : input.Length), Count));
                    if (read == 0) break;

                    if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
                    {
                        int q = 0;
                        SBEncoding.__Global.B64Decode(ref FInB64Ctx, input, 0, read, ref FInputSpool, 0, ref q);
                        SBUtils.__Global.SetLength(ref FInputSpool, q);
                        if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, input, 0, read, ref FInputSpool, 0, ref q))
                        {
                            throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
                        }
                        VerifyUpdate(FInputSpool, 0, q);
                    }
                    else
                    {
                        VerifyUpdate(input, 0, read);
                    }
                    Count -= read;
                }
                if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
                {
                    int q = 0;
                    SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref q);
                    SBUtils.__Global.SetLength(ref FInputSpool, q);
                    if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref q))
                    {
                        throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
                    }
                    if (q > 0)
                    {
                        VerifyUpdate(FInputSpool, 0, q);
                    }
                }
            }
            finally
            {
                // VerifyFinal's value is stored even when the loop threw, but then the exception
                // continues and the value is never returned.
                result = VerifyFinal();
                SBUtils.__Global.ReleaseArray(ref input);
                if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
                {
                    finalSize = 0;
                    SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref finalSize);
                    if (finalSize > 0)
                    {
                        SBUtils.__Global.SetLength(ref FOutput, finalSize);
                        SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref finalSize);
                        FOutputStream.Write(FOutput, 0, finalSize);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finishes a detached verification whose VerifyInit has already received the signature. It
        /// feeds the spool, which by now holds the message, to VerifyUpdate and returns
        /// VerifyFinal's result, and it touches neither FOutput nor the output encoder.
        /// VerifyDetached and BeginVerifyDetached call VerifyInit before this runs.
        /// </summary>
        protected internal TSBPublicKeyVerificationResult InternalVerifyDetached()
        {
            TSBPublicKeyVerificationResult result;
            try
            {
                VerifyUpdate(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length));
            }
            finally
            {
                result = VerifyFinal();
            }
            return result;
        }

        /// <summary>
        /// Reads and decodes the whole signature, starts the verifier with it, then streams the
        /// message in chunks. Base64 message text is decoded chunk by chunk unless InputIsHash
        /// is set.
        /// </summary>
        protected internal TSBPublicKeyVerificationResult InternalVerifyDetached(System.IO.Stream InStream, System.IO.Stream SigStream, int InCount = 0, int SigCount = 0)
        {
            byte[] signature = null;
            // Each count of 0 means the rest of its own stream, computed as Length minus Position,
            // so both streams must support those properties in that case.
            if (InCount == 0)
            {
                InCount = (int)(InStream.Length - InStream.Position);
            }
            if (SigCount == 0)
            {
                SigCount = (int)(SigStream.Length - SigStream.Position);
            }
            SBUtils.__Global.SetLength(ref signature, SigCount);
            // Reads until SigCount bytes arrive or the stream ends. DecodeInput below is given the
            // number of bytes actually read.
            int sigRead = SBStreams.__Global.StreamRead(SigStream, ref signature, 0, SigCount);
            // The signature is Base64-decoded whenever InputEncoding is Base64, independent of
            // InputIsHash, and it must be complete Base64 on its own.
            DecodeInput(signature, 0, sigRead);
            // DecodeInput finalized FInB64Ctx on the signature, so the decoder is opened afresh
            // before any message text is decoded.
            if ((!FInputIsHash) && (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64))
            {
                SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
            }

            // The decoded signature is handed to VerifyInit here, and afterwards the spool becomes
            // the per-chunk decoding target. There is no catch, so an invalid-signature error at
            // init propagates as an exception.
            VerifyInit(true, FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length));
            // Computed once so that the loop and the finalization agree on whether message text is
            // decoded.
            bool decodingInput = (!FInputIsHash) && (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64);
            byte[] input = null;
            int read;
            SBUtils.__Global.SetLength(ref input, __Global.SB_PKC_BUFFER_SIZE);
            TSBPublicKeyVerificationResult result;
            try
            {
                // InCount is reduced by raw bytes read. A Read that returns 0 early ends the loop.
                while (InCount > 0)
                {
                    read = InStream.Read(input, 0, (int)SBUtils.__Global.Min(((input == null) ? 0 : input.Length), InCount));
                    if (read == 0) break;

                    if (decodingInput)
                    {
                        int q = 0;
                        SBEncoding.__Global.B64Decode(ref FInB64Ctx, input, 0, read, ref FInputSpool, 0, ref q);
                        SBUtils.__Global.SetLength(ref FInputSpool, q);
                        if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, input, 0, read, ref FInputSpool, 0, ref q))
                        {
                            throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
                        }
                        VerifyUpdate(FInputSpool, 0, q);
                    }
                    else
                    {
                        VerifyUpdate(input, 0, read);
                    }
                    InCount -= read;
                }
                if (decodingInput)
                {
                    int q = 0;
                    SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref q);
                    SBUtils.__Global.SetLength(ref FInputSpool, q);
                    if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref q))
                    {
                        throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
                    }
                    if (q > 0)
                    {
                        VerifyUpdate(FInputSpool, 0, q);
                    }
                }
            }
            finally
            {
                // The read buffer is released after VerifyFinal; FInputSpool still holds the last
                // decoded chunk.
                result = VerifyFinal();
                SBUtils.__Global.ReleaseArray(ref input);
            }
            return result;
        }

        /// <summary>
        /// These hooks all throw "Unsupported operation" here; a subclass overrides the
        /// Init/Update/Final sets it supports. The Internal methods call Init, then Update one or
        /// more times, then Final from a finally block, so Final can be reached after a failed
        /// Update.
        /// </summary>
        protected internal virtual void SignInit(bool Detached)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        protected internal virtual void SignUpdate(byte[] Buffer, int Index, int Size)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        protected internal virtual void SignFinal()
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        protected internal virtual void EncryptInit()
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        protected internal virtual void EncryptUpdate(byte[] Buffer, int Index, int Size)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        protected internal virtual void EncryptFinal()
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        protected internal virtual void DecryptInit()
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        protected internal virtual void DecryptUpdate(byte[] Buffer, int Index, int Size)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        protected internal virtual void DecryptFinal()
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        /// <summary>
        /// Detached is true only on the detached paths, which also pass the decoded signature; the
        /// non-detached verify paths pass null with size 0.
        /// </summary>
        protected internal virtual void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        protected internal virtual void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        /// <summary>
        /// Its return value becomes the verification result of every Internal verify method.
        /// </summary>
        protected internal virtual TSBPublicKeyVerificationResult VerifyFinal()
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        /// <summary>
        /// Buffer operations pass the decoded spool and treat the return value as a byte count
        /// before Base64 scaling. Stream operations pass a null buffer with only a size and ignore
        /// the return value.
        /// </summary>
        protected internal virtual int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        /// <summary>
        /// Output sink for the hooks between Init and Final. Base64 output is encoded through
        /// FOutB64Ctx, which is why a tail remains for finalization, and then appended to FOutput
        /// or written to FOutputStream; binary output goes to the same place unchanged. For
        /// example, appending 20 bytes to a 100-byte FOutput grows it to 120 and copies the chunk
        /// to offset 100.
        /// </summary>
        protected internal virtual void WriteToOutput(byte[] Buffer, int Index, int Size)
        {
            byte[] outBuffer = null;

            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                int encodedSize = 0;
                // The first encode call sizes the output and the second fills outBuffer. Both
                // calls take the same input, so encodedSize ends up as the number of characters
                // actually produced.
                SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Buffer, Index, Size, ref outBuffer,
                    0, ref encodedSize);
                SBUtils.__Global.SetLength(ref outBuffer, encodedSize);
                SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Buffer, Index, Size, ref outBuffer,
                    0, ref encodedSize);
                if (FOutputIsStream)
                {
                    FOutputStream.Write(outBuffer, 0, encodedSize);
                }
                else
                {
                    int oldLength = ((FOutput == null) ? 0 : FOutput.Length);
                    SBUtils.__Global.SetLength(ref FOutput, oldLength + encodedSize);
                    SBUtils.__Global.SBMove(outBuffer, 0, FOutput, oldLength,
                        encodedSize);
                }

                SBUtils.__Global.ReleaseArray(ref outBuffer);
            }
            else if (FOutputIsStream)
            {
                FOutputStream.Write(Buffer, Index, Size);
            }
            else
            {
                int oldLength = ((FOutput == null) ? 0 : FOutput.Length);
                SBUtils.__Global.SetLength(ref FOutput, oldLength + Size);
                SBUtils.__Global.SBMove(Buffer, Index, FOutput, oldLength, Size);
            }
        }

        /// <summary>
        /// Returns the object to idle output state: FOutput empty, no target stream, buffer mode,
        /// and the context released through the provider that owns it. A context whose
        /// CryptoProvider is null is kept.
        /// </summary>
        protected internal void Reset()
        {
            SBUtils.__Global.SetLength(ref FOutput, 0);
            FOutputStream = null;
            FOutputIsStream = false;
            if ((FContext != null) && (FContext.CryptoProvider != null))
            {
                FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
            }
        }

        /// <summary>
        /// These static queries always go to the base MetaClass singleton, whose methods return
        /// false, "Empty" and the base description; a subclass's metaclass is not consulted from
        /// here.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return TElPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
        }

        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return TElPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
        }

        protected internal static string GetName()
        {
            return TElPublicKeyCrypto.MetaClass.fInstance.GetName();
        }

        protected internal static string GetDescription()
        {
            return TElPublicKeyCrypto.MetaClass.fInstance.GetDescription();
        }

        /// <summary>
        /// Picks a provider in a fixed order. FCryptoProvider comes first if it supports the
        /// operation. Otherwise, when a manager is set, the key's own provider is used if the
        /// manager allows it and it supports the operation, else the manager's choice. Without a
        /// manager, the key's provider is used if it supports the operation, else the global
        /// default manager decides. Every support test passes the numeric operation type, the
        /// algorithm, 0, the key's crypto key (null without key material) and Pars.
        /// </summary>
        protected internal virtual SBCryptoProv.TElCustomCryptoProvider GetSuitableCryptoProvider(TSBPublicKeyOperation Operation, int Algorithm, SBCryptoProv.TElCPParameters Pars)
        {
            int opType = OperationTypeByKeyOpType(Operation);
            SBCryptoProv.TElCustomCryptoKey key = null;
            if (FKeyMaterial != null)
            {
                key = FKeyMaterial.FCryptoKey;
            }
            SBCryptoProv.TElCustomCryptoProvider suitableProvider;
            if ((FCryptoProvider != null) &&
                FCryptoProvider.IsOperationSupported(opType, Algorithm, 0, key, Pars))
            {
                suitableProvider = FCryptoProvider;
            }
            else if (FCryptoProviderManager != null)
            {
                if ((FKeyMaterial != null) && (FKeyMaterial.FProvider != null) &&
                    FCryptoProviderManager.IsProviderAllowed(FKeyMaterial.FProvider) &&
                    FKeyMaterial.FProvider.IsOperationSupported(opType, Algorithm, 0, key, Pars))
                {
                    suitableProvider = FKeyMaterial.FProvider;
                }
                else
                {
                    suitableProvider = FCryptoProviderManager.GetSuitableProvider(opType, Algorithm, 0,
                        key, Pars);
                }
            }
            else if ((FKeyMaterial != null) && (FKeyMaterial.FProvider != null) &&
                FKeyMaterial.FProvider.IsOperationSupported(opType, Algorithm, 0, key, Pars))
            {
                suitableProvider = FKeyMaterial.FProvider;
            }
            else
            {
                suitableProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(
                    opType, Algorithm, 0, key, Pars);
            }
            return suitableProvider;
        }

        /// <summary>
        /// The base version throws. The public operation methods read SupportsEncryption or
        /// SupportsSigning before anything else except the busy check, so on the base class they
        /// fail there with "Unsupported operation".
        /// </summary>
        protected internal virtual bool GetSupportsEncryption()
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        protected internal virtual bool GetSupportsSigning()
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        /// <summary>
        /// Ignored while busy, so the running operation keeps the key it started with; the caller
        /// gets no exception telling it the change was dropped.
        /// </summary>
        protected internal virtual void SetKeyMaterial(TElPublicKeyMaterial Material)
        {
            if (FBusy)
            {
                return;
            }
            FKeyMaterial = Material;
        }

        /// <summary>
        /// Besides storing the flag, pushes it into an existing context so it applies at once, not
        /// only to a context built later. Ignored while busy.
        /// </summary>
        protected internal void SetInputIsHash(bool Value)
        {
            if (FBusy)
            {
                return;
            }
            FInputIsHash = Value;
            if (FContext != null)
            {
                FContext.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH,
                    SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
            }
        }

        /// <summary>
        /// Ignored while busy, so the setting cannot change under a running operation.
        /// </summary>
        protected internal void SetInputEncoding(TSBPublicKeyCryptoEncoding Value)
        {
            if (FBusy)
            {
                return;
            }
            FInputEncoding = Value;
        }

        /// <summary>
        /// Ignored while busy, for the same reason as the input encoding.
        /// </summary>
        protected internal void SetOutputEncoding(TSBPublicKeyCryptoEncoding Value)
        {
            if (FBusy)
            {
                return;
            }
            FOutputEncoding = Value;
        }

        /// <summary>
        /// Replaces the whole handler list, whereas the event accessors combine handlers. Ignored
        /// while busy.
        /// </summary>
        protected internal void SetOnAsyncOperationFinished(TSBAsyncOperationFinishedEvent Value)
        {
            if (FBusy)
            {
                return;
            }
            FOnAsyncOperationFinished = Value;
        }

        /// <summary>
        /// While busy it returns the fixed value 0x7fff without touching the context. Otherwise a
        /// live context wins, and its hash OID property is mapped back to an algorithm id; without
        /// a context, FHashAlg is returned.
        /// </summary>
        protected internal int GetHashAlgorithm()
        {
            int result;
            if (FBusy)
            {
                result = 0x7fff;
                return result;
            }
            if (FContext != null)
            {
                result = SBConstants.__Global.GetAlgorithmByOID(FContext.GetContextProp(
                    (byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, null), false);
            }
            else
            {
                result = FHashAlg;
            }
            return result;
        }

        /// <summary>
        /// Stores the id and, when a context exists, writes the matching OID into it. The two stay
        /// in step, and GetHashAlgorithm reads the value back from the context.
        /// </summary>
        protected internal void SetHashAlgorithm(int Value)
        {
            if (FBusy)
            {
                return;
            }
            FHashAlg = Value;
            if (FContext != null)
            {
                FContext.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM,
                    SBConstants.__Global.GetOIDByHashAlgorithm(Value));
            }
        }

        /// <summary>
        /// Missing key material always fails. Valid is read only when the global
        /// G_CheckKeyIntegrityBeforeUse flag is set.
        /// </summary>
        protected internal void OptionallyCheckKeyMaterialValidity()
        {
            if (FKeyMaterial == null)
            {
                throw new EElPublicKeyCryptoError("Key not found");
            }
            if (__Global.G_CheckKeyIntegrityBeforeUse && (!FKeyMaterial.Valid))
            {
                throw new EElPublicKeyCryptoError("The key is invalid");
            }
        }
        public TElPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider)
        {
        }

        public TElPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider)
        {
        }

        /// <summary>
        /// Uses the default provider of the global default manager.
        /// </summary>
        public TElPublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
        {
        }

        /// <summary>
        /// Starts idle: binary input and output, no key, not busy, an empty error text and
        /// FCryptoProviderManager null, so GetSuitableCryptoProvider takes its no-manager branches.
        /// </summary>
        public TElPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
        {
            FKeyMaterial = null;
            FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
            FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
            FBusy = false;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FOnAsyncOperationFinished = null;
            FWorkingThread = null;
            FAsyncOperationError = "";
            FCryptoProvider = CryptoProvider;
        }

        public TElPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider)
        {
        }

        public TElPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider)
        {
        }

        /// <summary>
        /// Same initial state as the provider-only constructor, plus a manager that
        /// GetSuitableCryptoProvider consults before falling back to the global default manager.
        /// </summary>
        public TElPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
        {
            FKeyMaterial = null;
            FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
            FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
            FBusy = false;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FOnAsyncOperationFinished = null;
            FWorkingThread = null;
            FAsyncOperationError = "";
            FCryptoProvider = CryptoProvider;
            FCryptoProviderManager = Manager;
        }

        /// <summary>
        /// Releases the context through its owning provider, frees both work arrays and drops every
        /// reference before the base class cleans up. FWorkingThread is only set to null here;
        /// Terminate is not called on it.
        /// </summary>
        public override void Destroy()
        {
            if ((FContext != null) && (FContext.CryptoProvider != null))
            {
                FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
            }
            SBUtils.__Global.ReleaseArrays(ref FOutput, ref FInputSpool);
            FKeyMaterial = null;
            FOutputStream = null;
            FCryptoProvider = null;
            FCryptoProviderManager = null;
            FContext = null;
            FWorkingThread = null;
            base.Destroy();
        }

        /// <summary>
        /// Both parameter methods are empty in the base class; a subclass overrides them to read or
        /// write its algorithm parameters.
        /// </summary>
        public virtual void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
        {
        }

        public virtual void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
        {
        }

        /// <summary>
        /// Synchronous detached verification. After the usual checks, the signature is decoded into
        /// the spool and handed to VerifyInit; the message then replaces it, and
        /// InternalVerifyDetached finishes the job. An invalid-signature error from VerifyInit
        /// returns pkvrInvalidSignature before the message is even looked at.
        /// </summary>
        public TSBPublicKeyVerificationResult VerifyDetached(byte[] InBuffer, int InIndex, int InSize, byte[] SigBuffer, int SigIndex, int SigSize)
        {
            TSBPublicKeyVerificationResult result;

            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            DecodeInput(SigBuffer, SigIndex, SigSize);

            try
            {
                VerifyInit(true, FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length));
            }
            catch (SBCryptoProv.EElCryptoProviderInvalidSignatureError)
            {
                result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
                return result;
            }
            catch (System.Exception)
            {
                throw;
            }
            // With InputIsHash the message bytes are copied raw even under Base64 input encoding,
            // although the signature above was still decoded.
            if (!FInputIsHash)
            {
                DecodeInput(InBuffer, InIndex, InSize);
            }
            else
            {
                SBUtils.__Global.SetLength(ref FInputSpool, InSize);
                SBUtils.__Global.SBMove(InBuffer, InIndex, FInputSpool, 0, InSize);
            }
            return InternalVerifyDetached();
        }
        /// <summary>
        /// Only the checks happen here; reading, decoding and verifying both streams all take place
        /// in InternalVerifyDetached.
        /// </summary>
        public TSBPublicKeyVerificationResult VerifyDetached(System.IO.Stream InStream, System.IO.Stream SigStream, int InCount = 0, int SigCount = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();
            return InternalVerifyDetached(InStream, SigStream, InCount, SigCount);
        }

        /// <summary>
        /// Shared buffer pattern, also used by Decrypt, Sign, SignDetached and Verify: check,
        /// decode into the spool, estimate, then either answer a size query or run the operation
        /// and copy FOutput into OutBuffer at OutIndex. OutBuffer is not resized, so it must have
        /// room for OutSize bytes from OutIndex on.
        /// </summary>
        public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsEncryption)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            DecodeInput(InBuffer, InIndex, InSize);

            // The estimate is based on the decoded input, not on the caller's possibly Base64
            // bytes.
            int ResultSize = EstimateOutputSize(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length), TSBPublicKeyOperation.pkoEncrypt);

            SBUtils.__Global.SetLength(ref FOutput, 0);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                // Rounds up to whole 4-character Base64 groups: an estimate of 256 bytes becomes
                // (256 + 2) / 3 * 4 = 86 * 4 = 344.
                ResultSize = (ResultSize + 2) / 3 * 4;
            }
            // A too-small OutSize of 0 is a size query: OutSize receives the estimate and the
            // method returns without encrypting, although the input has already been decoded. Any
            // other too-small size throws. For example, OutSize 0 with an estimate of 344 returns
            // OutSize 344, and a second call with a 344-byte buffer proceeds.
            if (ResultSize > OutSize)
            {
                if (OutSize == 0)
                {
                    OutSize = ResultSize;
                    return;
                }
                else
                {
                    throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }

            FOutputIsStream = false;
            InternalEncrypt();
            // The real output must fit in the space the caller offered. If the estimate was too
            // low, this throws after the work has been done.
            if (((FOutput == null) ? 0 : FOutput.Length) > OutSize)
            {
                throw new EElPublicKeyCryptoError("Internal error");
            }
            // OutSize shrinks to the real length, which may be below the estimate.
            OutSize = ((FOutput == null) ? 0 : FOutput.Length);
            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
        }
        /// <summary>
        /// EstimateOutputSize sees the caller's Count, which is still 0 when the rest of the stream
        /// is meant, because the default is only computed inside InternalEncrypt. Its return value
        /// is ignored.
        /// </summary>
        public void Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsEncryption)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoEncrypt);

            InternalEncrypt(InStream, OutStream, Count);
        }

        /// <summary>
        /// Same flow as the buffer Encrypt, but it needs a secret key and asks the estimate for
        /// pkoDecrypt.
        /// </summary>
        public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            int ResultSize;

            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsEncryption)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            DecodeInput(InBuffer, InIndex, InSize);

            ResultSize = EstimateOutputSize(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length), TSBPublicKeyOperation.pkoDecrypt);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                ResultSize = (ResultSize + 2) / 3 * 4;
            }
            if (ResultSize > OutSize)
            {
                if (OutSize == 0)
                {
                    OutSize = ResultSize;
                    return;
                }
                else
                {
                    throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }

            FOutputIsStream = false;
            InternalDecrypt();
            if (((FOutput == null) ? 0 : FOutput.Length) > OutSize)
            {
                throw new EElPublicKeyCryptoError("Internal error");
            }
            OutSize = ((FOutput == null) ? 0 : FOutput.Length);
            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
        }
        /// <summary>
        /// Same as the stream Encrypt, but it needs a secret key; the estimate again sees Count
        /// before its default is applied.
        /// </summary>
        public void Decrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsEncryption)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoDecrypt);

            InternalDecrypt(InStream, OutStream, Count);
        }

        /// <summary>
        /// Buffer signing with the shared size-query flow; a secret key is required.
        /// </summary>
        public void Sign(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            DecodeInput(InBuffer, InIndex, InSize);

            int ResultSize = EstimateOutputSize(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length), TSBPublicKeyOperation.pkoSign);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                ResultSize = (ResultSize + 2) / 3 * 4;
            }
            if (ResultSize > OutSize)
            {
                if (OutSize == 0)
                {
                    OutSize = ResultSize;
                    return;
                }
                else
                {
                    throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }

            FOutputIsStream = false;
            InternalSign();
            if (((FOutput == null) ? 0 : FOutput.Length) > OutSize)
            {
                throw new EElPublicKeyCryptoError("Internal error");
            }
            OutSize = ((FOutput == null) ? 0 : FOutput.Length);
            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
        }
        /// <summary>
        /// No estimate is made here, because the stream InternalSign makes that call itself once
        /// Count has its default.
        /// </summary>
        public void Sign(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            InternalSign(InStream, OutStream, Count);
        }

        /// <summary>
        /// The spool is filled raw when InputIsHash is set and through DecodeInput otherwise, and
        /// the estimate is based on whichever bytes ended up there.
        /// </summary>
        public void SignDetached(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            // Raw copy for hash input, so a Base64 input encoding is not applied to it.
            if (!FInputIsHash)
            {
                DecodeInput(InBuffer, InIndex, InSize);
            }
            else
            {
                SBUtils.__Global.SetLength(ref FInputSpool, InSize);
                SBUtils.__Global.SBMove(InBuffer, InIndex, FInputSpool, 0, InSize);
            }

            int ResultSize = EstimateOutputSize(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length), TSBPublicKeyOperation.pkoSignDetached);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                ResultSize = (ResultSize + 2) / 3 * 4;
            }
            if (ResultSize > OutSize)
            {
                if (OutSize == 0)
                {
                    OutSize = ResultSize;
                    return;
                }
                else
                {
                    throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }

            FOutputIsStream = false;
            InternalSignDetached();
            if (((FOutput == null) ? 0 : FOutput.Length) > OutSize)
            {
                throw new EElPublicKeyCryptoError("Internal error");
            }
            OutSize = ((FOutput == null) ? 0 : FOutput.Length);
            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
        }
        /// <summary>
        /// The estimate is made inside InternalSignDetached, after Count has its default.
        /// </summary>
        public void SignDetached(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            InternalSignDetached(InStream, OutStream, Count);
        }

        /// <summary>
        /// Non-detached verification that can also produce output, following the shared buffer
        /// flow; the decoded input goes to InternalVerify.
        /// </summary>
        public TSBPublicKeyVerificationResult Verify(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            TSBPublicKeyVerificationResult Verify;

            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            DecodeInput(InBuffer, InIndex, InSize);

            // The estimate is asked for the pkoVerify operation.
            int ResultSize = EstimateOutputSize(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length), TSBPublicKeyOperation.pkoVerify);
            if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
            {
                ResultSize = (ResultSize + 2) / 3 * 4;
            }
            // A size query returns pkvrFailure together with the filled-in OutSize, and nothing
            // has been verified yet. The caller has to recognise this case by the changed OutSize.
            if (ResultSize > OutSize)
            {
                if (OutSize == 0)
                {
                    OutSize = ResultSize;
                    Verify = TSBPublicKeyVerificationResult.pkvrFailure;
                    return Verify;
                }
                else
                {
                    throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }

            FOutputIsStream = false;
            // InternalVerify may return pkvrInvalidSignature early with FOutput empty, in which
            // case OutSize becomes 0 and nothing is copied.
            Verify = InternalVerify();
            if (((FOutput == null) ? 0 : FOutput.Length) > OutSize)
            {
                throw new EElPublicKeyCryptoError("Internal error");
            }
            OutSize = ((FOutput == null) ? 0 : FOutput.Length);
            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
            return Verify;
        }
        /// <summary>
        /// All reading, decoding and output happen in InternalVerify; no estimate is made on this
        /// path.
        /// </summary>
        public TSBPublicKeyVerificationResult Verify(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            return InternalVerify(InStream, OutStream, Count);
        }

        /// <summary>
        /// Throws in the base class; a subclass overrides it to return the decrypted key as key
        /// material.
        /// </summary>
        public virtual SBCustomCrypto.TElKeyMaterial DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        /// <summary>
        /// All validation, decoding and estimation run on the calling thread, so bad input or a
        /// missing key throws here while FBusy is still false. Only then is the object switched to
        /// busy and the worker started with StreamInput false and no streams.
        /// </summary>
        public void BeginEncrypt(byte[] InBuffer, int InIndex, int InSize)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsEncryption)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            DecodeInput(InBuffer, InIndex, InSize);
            EstimateOutputSize(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length), TSBPublicKeyOperation.pkoEncrypt);
            // FBusy is raised before the worker exists, so setters and further operations are
            // locked for the whole run.
            FBusy = true;
            FOutputIsStream = false;
            // Reset before the start so the End method waits for this run, not for a flag left
            // over from the previous one.
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoEncrypt;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = false;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoEncrypt;
            // FreeOnTerminate leaves the thread's disposal to the thread itself; this object keeps
            // only the reference, which OnThreadTerminate clears.
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }
        /// <summary>
        /// Only the checks run here. The streams, the unchanged Count (0 still meaning the rest of
        /// the stream) and the operation are stored on the worker before it is resumed.
        /// </summary>
        public void BeginEncrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsEncryption)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoEncrypt);
            FBusy = true;
            FOutputIsStream = true;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoEncrypt;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).InStream = InStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).OutStream = OutStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Count = Count;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoEncrypt;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }

        /// <summary>
        /// Blocks the caller, sleeping 50 ms between checks, until the worker reports finished. On
        /// failure, FBusy is cleared and the stored error is thrown. On success, a too-small
        /// OutSize of 0 returns false with OutSize set and FBusy still true, so the call can be
        /// repeated with a buffer. A non-zero but too-small OutSize throws, also with FBusy still
        /// set. Otherwise the bytes are copied, FBusy is cleared and true is returned.
        /// </summary>
        public bool EndEncrypt(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            // Matches only a buffer BeginEncrypt. After a stream BeginEncrypt this throws, and the
            // parameterless EndEncrypt must be used instead.
            if ((FOutputIsStream == true) || (FAsyncOperation != TSBPublicKeyOperation.pkoEncrypt))
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            bool result = false;
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }

            if (OutSize < ((FOutput == null) ? 0 : FOutput.Length))
            {
                if (OutSize == 0)
                {
                    OutSize = ((FOutput == null) ? 0 : FOutput.Length);
                    return result;
                }
                else
                {
                    throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }

            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, ((FOutput == null) ? 0 : FOutput.Length));

            OutSize = ((FOutput == null) ? 0 : FOutput.Length);
            FBusy = false;
            result = true;
            return result;
        }

        /// <summary>
        /// Stream counterpart: waits, turns a failure into EElPublicKeyCryptoAsyncError, and clears
        /// FBusy. The output has already gone to OutStream.
        /// </summary>
        public void EndEncrypt()
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            if ((FOutputIsStream == false) || (FAsyncOperation != TSBPublicKeyOperation.pkoEncrypt))
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }
            FBusy = false;
        }

        /// <summary>
        /// Same as the buffer BeginEncrypt, but it needs a secret key and records pkoDecrypt, which
        /// only EndDecrypt accepts.
        /// </summary>
        public void BeginDecrypt(byte[] InBuffer, int InIndex, int InSize)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsEncryption)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            DecodeInput(InBuffer, InIndex, InSize);
            EstimateOutputSize(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length), TSBPublicKeyOperation.pkoDecrypt);
            FBusy = true;
            FOutputIsStream = false;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoDecrypt;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = false;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoDecrypt;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }
        /// <summary>
        /// Stream form: the checks, an estimate with the raw Count, then the streams are handed to
        /// the worker.
        /// </summary>
        public void BeginDecrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsEncryption)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoDecrypt);
            FBusy = true;
            FOutputIsStream = true;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoDecrypt;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).InStream = InStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).OutStream = OutStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Count = Count;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoDecrypt;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }

        /// <summary>
        /// Example: if the worker left 128 bytes in FOutput and OutSize is 0, OutSize becomes 128
        /// and false is returned while still busy. The next call with a 128-byte buffer copies the
        /// bytes, clears FBusy and returns true.
        /// </summary>
        public bool EndDecrypt(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            if ((FOutputIsStream == true) || (FAsyncOperation != TSBPublicKeyOperation.pkoDecrypt))
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            bool result = false;
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }

            if (OutSize < ((FOutput == null) ? 0 : FOutput.Length))
            {
                if (OutSize == 0)
                {
                    OutSize = ((FOutput == null) ? 0 : FOutput.Length);
                    return result;
                }
                else
                {
                    throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }

            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, ((FOutput == null) ? 0 : FOutput.Length));

            OutSize = ((FOutput == null) ? 0 : FOutput.Length);
            FBusy = false;
            result = true;
            return result;
        }

        /// <summary>
        /// Waits for a stream BeginDecrypt and reports its failure; the output is already in
        /// OutStream.
        /// </summary>
        public void EndDecrypt()
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            if ((FOutputIsStream == false) || (FAsyncOperation != TSBPublicKeyOperation.pkoDecrypt))
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }
            FBusy = false;
        }

        /// <summary>
        /// Buffer async signing: decode and estimate on the caller's thread, then start the worker
        /// for pkoSign.
        /// </summary>
        public void BeginSign(byte[] InBuffer, int InIndex, int InSize)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            DecodeInput(InBuffer, InIndex, InSize);
            EstimateOutputSize(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length), TSBPublicKeyOperation.pkoSign);
            FBusy = true;
            FOutputIsStream = false;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoSign;
            FWorkingThread =
                new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = false;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoSign;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }
        /// <summary>
        /// Stream async signing. The estimate here sees Count before any default; the streams and
        /// Count go to the worker.
        /// </summary>
        public void BeginSign(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoSign);
            FBusy = true;
            FOutputIsStream = true;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoSign;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).InStream = InStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).OutStream = OutStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Count = Count;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoSign;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }

        /// <summary>
        /// Same waiting, error and size-query rules as EndEncrypt, for a buffer BeginSign.
        /// </summary>
        public bool EndSign(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            if ((FOutputIsStream == true) || (FAsyncOperation != TSBPublicKeyOperation.pkoSign))
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            bool result = false;
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }

            if (OutSize < ((FOutput == null) ? 0 : FOutput.Length))
            {
                if (OutSize == 0)
                {
                    OutSize = ((FOutput == null) ? 0 : FOutput.Length);
                    return result;
                }
                else
                {
                    throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }

            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, ((FOutput == null) ? 0 : FOutput.Length));

            OutSize = ((FOutput == null) ? 0 : FOutput.Length);
            FBusy = false;
            result = true;
            return result;
        }

        /// <summary>
        /// Completes a stream BeginSign; only failure is reported, because the signature is already
        /// in OutStream.
        /// </summary>
        public void EndSign()
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            if ((FOutputIsStream == false) || (FAsyncOperation != TSBPublicKeyOperation.pkoSign))
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }
            FBusy = false;
        }

        /// <summary>
        /// Starts buffer detached signing. With InputIsHash set the input is taken raw even when
        /// InputEncoding is Base64.
        /// </summary>
        public void BeginSignDetached(byte[] InBuffer, int InIndex, int InSize)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            if (!FInputIsHash)
            {
                DecodeInput(InBuffer, InIndex, InSize);
            }
            else
            {
                SBUtils.__Global.SetLength(ref FInputSpool, InSize);
                SBUtils.__Global.SBMove(InBuffer, InIndex, FInputSpool, 0, InSize);
            }
            // The estimate covers the spool exactly as prepared above, whether raw or decoded.
            EstimateOutputSize(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length), TSBPublicKeyOperation.pkoSignDetached);
            FBusy = true;
            FOutputIsStream = false;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            // Recorded as pkoSignDetached, distinct from pkoSign, so EndSign refuses this run and
            // EndSignDetached must be used.
            FAsyncOperation = TSBPublicKeyOperation.pkoSignDetached;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = false;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoSignDetached;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }
        /// <summary>
        /// Stream form: the checks and an estimate with the raw Count, then the streams are handed
        /// to the worker for pkoSignDetached.
        /// </summary>
        public void BeginSignDetached(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.SecretKey == false))
            {
                throw new EElPublicKeyCryptoError("Secret key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoSignDetached);
            FBusy = true;
            FOutputIsStream = true;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoSignDetached;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).InStream = InStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).OutStream = OutStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Count = Count;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoSignDetached;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }

        /// <summary>
        /// Same waiting, error and size-query rules as EndEncrypt, for a buffer BeginSignDetached.
        /// </summary>
        public bool EndSignDetached(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            if ((FOutputIsStream == true) || (FAsyncOperation != TSBPublicKeyOperation.pkoSignDetached))
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            bool result = false;
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }

            if (OutSize < ((FOutput == null) ? 0 : FOutput.Length))
            {
                if (OutSize == 0)
                {
                    OutSize = ((FOutput == null) ? 0 : FOutput.Length);
                    return result;
                }
                else
                {
                    throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }

            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, ((FOutput == null) ? 0 : FOutput.Length));

            OutSize = ((FOutput == null) ? 0 : FOutput.Length);
            FBusy = false;
            result = true;
            return result;
        }

        /// <summary>
        /// Completes a stream BeginSignDetached and reports only failure.
        /// </summary>
        public void EndSignDetached()
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            if ((FOutputIsStream == false) || (FAsyncOperation != TSBPublicKeyOperation.pkoSignDetached))
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }
            FBusy = false;
        }

        /// <summary>
        /// Records pkoVerify with buffer output, pairing it with the EndVerify overload that
        /// returns both output and verification result.
        /// </summary>
        public void BeginVerify(byte[] InBuffer, int InIndex, int InSize)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            DecodeInput(InBuffer, InIndex, InSize);
            EstimateOutputSize(FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length), TSBPublicKeyOperation.pkoVerify);
            FBusy = true;
            FOutputIsStream = false;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoVerify;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = false;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoVerify;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }
        /// <summary>
        /// Stream form of async verification; the output will go to OutStream, and EndVerify()
        /// returns the result.
        /// </summary>
        public void BeginVerify(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoVerify);
            FBusy = true;
            FOutputIsStream = true;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoVerify;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).InStream = InStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).OutStream = OutStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Count = Count;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoVerify;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }

        /// <summary>
        /// Besides copying the output, it sets VerificationResult to the value OnThreadTerminate
        /// took from the worker, but only on the successful copy path. A size query returns false
        /// and leaves VerificationResult unchanged.
        /// </summary>
        public bool EndVerify(ref byte[] OutBuffer, int OutIndex, ref int OutSize, ref TSBPublicKeyVerificationResult VerificationResult)
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            if ((FOutputIsStream == true) || (FAsyncOperation != TSBPublicKeyOperation.pkoVerify))
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            bool result = false;
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }

            if (OutSize < ((FOutput == null) ? 0 : FOutput.Length))
            {
                if (OutSize == 0)
                {
                    OutSize = ((FOutput == null) ? 0 : FOutput.Length);
                    return result;
                }
                else
                {
                    throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }

            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, ((FOutput == null) ? 0 : FOutput.Length));

            OutSize = ((FOutput == null) ? 0 : FOutput.Length);
            VerificationResult = FVerificationResult;
            FBusy = false;
            result = true;
            return result;
        }

        /// <summary>
        /// Returns the worker's verification result after a stream BeginVerify; a failed run throws
        /// instead of returning a result.
        /// </summary>
        public TSBPublicKeyVerificationResult EndVerify()
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            if ((FOutputIsStream == false) || (FAsyncOperation != TSBPublicKeyOperation.pkoVerify))
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }

            TSBPublicKeyVerificationResult result = FVerificationResult;
            FBusy = false;
            return result;
        }

        /// <summary>
        /// Unlike the other Begin methods, part of the operation runs on the calling thread. The
        /// signature is decoded and passed to VerifyInit before the worker starts, and any
        /// exception from VerifyInit, including an invalid signature, reaches the caller while
        /// FBusy is still false. The message then replaces the signature in the spool, and no
        /// output size is estimated.
        /// </summary>
        public void BeginVerifyDetached(byte[] InBuffer, int InIndex, int InSize, byte[] SigBuffer, int SigIndex, int SigSize)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            DecodeInput(SigBuffer, SigIndex, SigSize);
            VerifyInit(true, FInputSpool, 0, ((FInputSpool == null) ? 0 : FInputSpool.Length));

            // Hash input is copied raw, exactly as in the synchronous VerifyDetached.
            if (!FInputIsHash)
            {
                DecodeInput(InBuffer, InIndex, InSize);
            }
            else
            {
                SBUtils.__Global.SetLength(ref FInputSpool, InSize);
                SBUtils.__Global.SBMove(InBuffer, InIndex, FInputSpool, 0, InSize);
            }

            FBusy = true;
            FOutputIsStream = false;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoVerifyDetached;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = false;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoVerifyDetached;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }
        /// <summary>
        /// Nothing is read or decoded here. Both streams and both counts go to the worker, and
        /// FOutputIsStream is set although no output stream is given to it.
        /// </summary>
        public void BeginVerifyDetached(System.IO.Stream InStream, System.IO.Stream SigStream, int InCount = 0, int SigCount = 0)
        {
            if (FBusy)
            {
                throw new EElPublicKeyCryptoError("Async operation pending");
            }
            if (!this.SupportsSigning)
            {
                throw new EElPublicKeyCryptoError("Unsupported operation");
            }
            if ((FKeyMaterial == null) || (FKeyMaterial.PublicKey == false))
            {
                throw new EElPublicKeyCryptoError("Public key not found");
            }
            OptionallyCheckKeyMaterialValidity();

            FBusy = true;
            FOutputIsStream = true;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FAsyncOperationError = "";
            FAsyncOperation = TSBPublicKeyOperation.pkoVerifyDetached;
            FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).StreamInput = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).InStream = InStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).SigStream = SigStream;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Count = InCount;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).SigCount = SigCount;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Operation = TSBPublicKeyOperation.pkoVerifyDetached;
            FWorkingThread.FreeOnTerminate = true;
            (FWorkingThread as TElPublicKeyCryptoWorkingThread).Resume();
        }

        /// <summary>
        /// Checks only the operation, not FOutputIsStream, so it completes both the buffer and the
        /// stream BeginVerifyDetached.
        /// </summary>
        public TSBPublicKeyVerificationResult EndVerifyDetached()
        {
            if (!FBusy)
            {
                throw new EElPublicKeyCryptoError("No async operation pending");
            }
            if (FAsyncOperation != TSBPublicKeyOperation.pkoVerifyDetached)
            {
                throw new EElPublicKeyCryptoError("Incorrect function call");
            }
            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }
            if (!FAsyncOperationSucceeded)
            {
                FBusy = false;
                if (((FAsyncOperationError == null) ? 0 : FAsyncOperationError.Length) > 0)
                {
                    throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
                }
                else
                {
                    throw new EElPublicKeyCryptoAsyncError("Async operation failed");
                }
            }

            TSBPublicKeyVerificationResult result = FVerificationResult;
            FBusy = false;
            return result;
        }

        /// <summary>
        /// Calls Terminate on the worker, then polls every 50 ms until the finished flag is raised.
        /// If FWorkingThread is already null because the worker has finished, there is nothing to
        /// wait for. FBusy is cleared in every case, and any result or error of the cancelled run
        /// is not reported.
        /// </summary>
        public void CancelAsyncOperation()
        {
            if ((FBusy) && (FWorkingThread != null))
            {
                FWorkingThread.Terminate();
                while (true)
                {
                    if (FAsyncOperationFinished)
                        break;

                    SBThreading.__Global.Sleep(50);
                }
            }
            FBusy = false;
        }
        /// <summary>
        /// The setter goes through SetKeyMaterial and is ignored while busy.
        /// </summary>
        public TElPublicKeyMaterial KeyMaterial
        {
            get
            {
                return FKeyMaterial;
            }
            set
            {
                SetKeyMaterial(value);
            }
        }

        /// <summary>
        /// Both capability properties call virtual getters that throw in the base class.
        /// </summary>
        public bool SupportsEncryption
        {
            get
            {
                return GetSupportsEncryption();
            }
        }

        public bool SupportsSigning
        {
            get
            {
                return GetSupportsSigning();
            }
        }

        /// <summary>
        /// Setting it while a context exists also updates that context's input-is-hash property.
        /// </summary>
        public bool InputIsHash
        {
            get
            {
                return FInputIsHash;
            }
            set
            {
                this.SetInputIsHash(value);
            }
        }

        /// <summary>
        /// Read by DecodeInput and the streaming loops; the setter is ignored while busy.
        /// </summary>
        public TSBPublicKeyCryptoEncoding InputEncoding
        {
            get
            {
                return FInputEncoding;
            }
            set
            {
                this.SetInputEncoding(value);
            }
        }

        public TSBPublicKeyCryptoEncoding OutputEncoding
        {
            get
            {
                return FOutputEncoding;
            }
            set
            {
                this.SetOutputEncoding(value);
            }
        }

        public bool Busy
        {
            get
            {
                return FBusy;
            }
        }

        /// <summary>
        /// While busy, the getter returns 0x7fff instead of the current algorithm.
        /// </summary>
        public int HashAlgorithm
        {
            get
            {
                return this.GetHashAlgorithm();
            }
            set
            {
                this.SetHashAlgorithm(value);
            }
        }

        /// <summary>
        /// Set by OnThreadTerminate before the finish handler runs.
        /// </summary>
        public bool AsyncOperationFinished
        {
            get
            {
                return FAsyncOperationFinished;
            }
        }
        /// <summary>
        /// The add and remove accessors combine delegates directly and, unlike
        /// SetOnAsyncOperationFinished, are not blocked while busy.
        /// </summary>
        public event TSBAsyncOperationFinishedEvent OnAsyncOperationFinished
        {
            add
            {
                FOnAsyncOperationFinished = (TSBAsyncOperationFinishedEvent)Delegate.Combine(FOnAsyncOperationFinished, value);
            }
            remove
            {
                FOnAsyncOperationFinished = (TSBAsyncOperationFinishedEvent)Delegate.Remove(FOnAsyncOperationFinished, value);
            }
        }
        /// <summary>
        /// Virtual; the base version returns the base singleton.
        /// </summary>
        public virtual TElPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElPublicKeyCrypto.MetaClass.fInstance;
        }

        /// <summary>
        /// Turns the operation into the integer type passed to IsOperationSupported and
        /// GetSuitableProvider: encrypt 1, decrypt 2, sign 3, detached sign 4, verify 5, detached
        /// verify 6, key derivation 9, and 0 for any other value. For example, pkoVerifyDetached
        /// yields 6.
        /// </summary>
        private int OperationTypeByKeyOpType(TSBPublicKeyOperation OpType)
        {
            TSBPublicKeyOperation operation = OpType;
            int result;
            switch (operation)
            {

                case TSBPublicKeyOperation.pkoEncrypt: 
                    {
                        result = 1;
                        break;
                    }

                case TSBPublicKeyOperation.pkoDecrypt: 
                    {
                        result = 2;
                        break;
                    }

                case TSBPublicKeyOperation.pkoSign: 
                    {
                        result = 3;
                        break;
                    }

                case TSBPublicKeyOperation.pkoSignDetached: 
                    {
                        result = 4;
                        break;
                    }

                case TSBPublicKeyOperation.pkoVerify: 
                    {
                        result = 5;
                        break;
                    }

                case TSBPublicKeyOperation.pkoVerifyDetached: 
                    {
                        result = 6;
                        break;
                    }

                case TSBPublicKeyOperation.pkoDeriveKey: 
                    {
                        result = 9;
                        break;
                    }

                default: 
                    {
                        result = 0;
                        break;
                    }
            }
            return result;
        }

        public class MetaClass
        {
            internal static readonly TElPublicKeyCrypto.MetaClass fInstance;
            public MetaClass():
                base()
            {
            }

            public static TElPublicKeyCrypto.MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public virtual Type ActualType
            {
                get
                {
                    return typeof(TElPublicKeyCrypto);
                }
            }
            /// <summary>
            /// Runs once, before first use of the class, and creates the instance that Instance and
            /// the static queries return.
            /// </summary>
            static MetaClass()
            {
                fInstance = new TElPublicKeyCrypto.MetaClass();
            }

            /// <summary>
            /// Base answers: no algorithm id or OID is reported as supported.
            /// </summary>
            protected internal virtual bool IsAlgorithmSupported(int Alg)
            {
                return false;
            }

            protected internal virtual bool IsAlgorithmSupported(byte[] OID)
            {
                return false;
            }

            protected internal virtual string GetName()
            {
                return "Empty";
            }

            protected internal virtual string GetDescription()
            {
                return "Base class for public key encryption. Do not instantiate.";
            }

            /// <summary>
            /// Factories return object, so callers cast the result; here they always construct the
            /// base type.
            /// </summary>
            public virtual object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPublicKeyCrypto(OID, CryptoProvider);
            }

            public virtual object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPublicKeyCrypto(Alg, CryptoProvider);
            }

            public virtual object @new(TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPublicKeyCrypto(CryptoProvider);
            }


            public virtual object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPublicKeyCrypto(OID, Manager, CryptoProvider);
            }

            public virtual object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPublicKeyCrypto(Alg, Manager, CryptoProvider);
            }

            public virtual object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPublicKeyCrypto(Manager, CryptoProvider);
            }


            public virtual object @new()
            {
                return new TElPublicKeyCrypto();
            }

        }
    }
}
