/*
 * Verifies a PGP cleartext-signed message as it streams in, writing the signed text to the output
 * and checking the signatures that follow it. Input chunks pass through DataAvailable, are
 * converted to UTF-8 when another encoding is set, and enter ProcessBlock, which moves through
 * states: header line, armor headers, then text hashing in SeparateText. When a line starting with
 * two dashes arrives, the rest goes to an internal dearmoring stream whose decoded bytes pile up
 * in FSignatures. When that stream finishes, CheckSignatures parses those bytes as signature
 * packets, verifies each against the keyring using two parallel hash pools, and raises the key ID
 * and signature events. Initialize resets per-message state and wires the dearmoring callbacks
 * before data is processed.
 */
using System;
using System.Collections;
using SBPGPStreams;
using SBPGPMD;
using SBPGPExceptions;
using SBPGPEntities;
using SBPGPKeys;
using SBStringList;
using SBUtils;
using SBPGPUtils;
using SBStrUtils;
using SBHashFunction;
using SBPGPConstants;
using TSBPGPHashingPool = SBPGPMD.TElPGPHashingPool;

namespace SBPGPStreams
{
	/// <summary>
	/// Each instance owns its headers list, both hash pools, the signature entity list and the
	/// dearmoring stream; all are created in the constructor and freed in Destroy.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPClearTextVerifyingStream : TElPGPStream
	{
	    #region Constructors and destructors

		public TElPGPClearTextVerifyingStream()
		{
			FHeaders = new TElStringList();
			FSignatureEntities = new TSBDisposableObjectList();
			FHashingPool = new TSBPGPHashingPool();
			FBuggyHashingPool = new TSBPGPHashingPool();
			FDearmoringStream = new TElPGPDearmoringStream();
			// UTF-8 input needs no conversion; Initialize recomputes FASCIICharSize from whichever
			// encoding is set by then.
			FInputEncoding = SB_PGP_ENCODING_UTF8;
			FASCIICharSize = 1;
		}

		/// <summary>
		/// Signature entities are freed before the list that holds them, then the other owned
		/// objects.
		/// </summary>
		public override void  Destroy()
		{
			DestroySignatureEntities();

            object temp = FSignatureEntities;
			SBUtils.__Global.FreeAndNil(ref temp);
            FSignatureEntities = (ArrayList)temp;
            temp = FDearmoringStream;
			SBUtils.__Global.FreeAndNil(ref temp);
            FDearmoringStream = (TElPGPDearmoringStream)temp;
            temp = FHashingPool;
			SBUtils.__Global.FreeAndNil(ref temp);
            FHashingPool = (TSBPGPHashingPool)temp;
            temp = FBuggyHashingPool;
			SBUtils.__Global.FreeAndNil(ref temp);
            FBuggyHashingPool = (TSBPGPHashingPool)temp;
            temp = FHeaders;
			SBUtils.__Global.FreeAndNil(ref temp);
            FHeaders = (TElStringList)temp;
			SBUtils.__Global.ReleaseArray(ref FUnicodeSpool);
            SBUtils.__Global.ReleaseArray(ref FSignatures);

			// The keyring was supplied through the Keyring property, so only the reference is
			// dropped here.
			FKeyring = null;
		    base.Destroy();
		}

	    #endregion
	    
	    /// <summary>
	    /// Pumps one step of input. Once dearmoring has begun, every call is forwarded to the
	    /// dearmoring stream, which pulls input itself through OnDearmoringStreamRead.
	    /// </summary>
	    public override void  DataAvailable()
		{
			byte[] buffer = null;		
			try 
			{
				if (FState == STATE_DEARMORING)
				{
					FDearmoringStream.DataAvailable();
					return;
				}

				bool last = false;
				// Up to CHUNK_SIZE raw input bytes are read per call.
				SBUtils.__Global.SetLength(ref buffer, CHUNK_SIZE);
				int count = ReadFromInput(ref buffer, CHUNK_SIZE, ref last);

				if (FInputEncoding == SB_PGP_ENCODING_UTF8)
				{
					ProcessBlock(buffer, 0, count);
				}
				else
				{
					// Non-UTF-8 input is appended to FUnicodeSpool first, so bytes the converter
					// does not consume are carried into the next call.
					int spoolSize = LengthOf(FUnicodeSpool);
					SBUtils.__Global.SetLength(ref FUnicodeSpool, spoolSize + count);
					SBUtils.__Global.SBMove(buffer, 0, FUnicodeSpool, spoolSize, count);

					spoolSize = LengthOf(FUnicodeSpool);

					count = 0;
					// spoolSize goes in as the spool length and is then treated as the count of
					// bytes consumed; the first call sets count, the buffer is resized to it, and
					// the second call fills it.
					SBPGPUtils.__Global.UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref spoolSize, buffer, 0, ref count);
					SBUtils.__Global.SetLength(ref buffer, count);
					SBPGPUtils.__Global.UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref spoolSize, buffer, 0, ref count);
					SBUtils.__Global.SetLength(ref buffer, count);

					// Example: a 7-byte spool with spoolSize returned as 6 leaves its last byte at
					// index 0 and a spool of length 1.
					if (spoolSize < LengthOf(FUnicodeSpool))
						SBUtils.__Global.SBMove(FUnicodeSpool, spoolSize, FUnicodeSpool, 0, LengthOf(FUnicodeSpool) - spoolSize);
					SBUtils.__Global.SetLength(ref FUnicodeSpool, (LengthOf(FUnicodeSpool) - spoolSize));

					ProcessBlock(buffer, 0, count);
				}
				// At end of input the state must equal STATE_FINALIZED; otherwise the message is
				// treated as cut short and an exception is raised.
				if (last)
				{
                    if (FState != STATE_FINALIZED) 
                    {
                        throw new EElPGPVerifyingStreamException("Unexpected end of data");
                    }
                    NFinalize();
					if (FOnFinish != null)
					{
                        FOnFinish(this);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buffer);
			}
		}

	    #region Properties

		/// <summary>
		/// Searched by CheckSignatures for each signer key ID; when null, every signature is
		/// reported as svNoKey.
		/// </summary>
		public TElPGPKeyring Keyring 
		{
			get
			{
				return FKeyring;
			}
			set
			{
				FKeyring = value; 
			}
		}

		/// <summary>
		/// Encoding code of the input; SB_PGP_ENCODING_UTF8 skips conversion. Initialize reads it
		/// to set FASCIICharSize.
		/// </summary>
		public int InputEncoding
		{
			get
			{
				return FInputEncoding;
			}
			set
			{
				FInputEncoding = value;
			}
		}

	    #endregion

	    #region Events

	    /// <summary>
	    /// Raised from CheckSignatures with the signer key ID of every parsed signature before any
	    /// key lookup, so a handler can still set Keyring.
	    /// </summary>
	    public event TSBPGPKeyIDsEvent OnKeyIDs
		{
			add
			{
				FOnKeyIDs = Delegate.Combine(FOnKeyIDs, value) as TSBPGPKeyIDsEvent;
			}
			remove
			{
				FOnKeyIDs = Delegate.Remove(FOnKeyIDs, value) as TSBPGPKeyIDsEvent;
			}
		}
		
		/// <summary>
		/// Raised after verification with the signatures and their validities, index for index.
		/// </summary>
		public event TSBPGPSignaturesEvent OnSignatures
		{
			add
			{
				FOnSignatures = Delegate.Combine(FOnSignatures, value) as TSBPGPSignaturesEvent;
			}
			remove
			{
				FOnSignatures = Delegate.Remove(FOnSignatures, value) as TSBPGPSignaturesEvent;
			}
		}

	    #endregion

	    #region Implementation

	    /// <summary>
	    /// Read callback for the dearmoring stream. Armored bytes left at the front of FBuffer by
	    /// SeparateText are served first; new input is read only once FBuffer is empty. Last is
	    /// updated only on a real input read.
	    /// </summary>
	    internal void OnDearmoringStreamRead(Object Sender, Object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			if (LengthOf(FBuffer) > 0)
			{
				Written = (int)SBUtils.__Global.Min(MaxSize, LengthOf(FBuffer));
				SBUtils.__Global.SBMove(FBuffer, 0, Buffer, 0, Written);
				SBUtils.__Global.SBMove(FBuffer, Written, FBuffer, 0, LengthOf(FBuffer) - Written);
				SBUtils.__Global.SetLength(ref FBuffer, (LengthOf(FBuffer) - Written));
			}
			else
			{
				if (FInputEncoding == SB_PGP_ENCODING_UTF8)
				{
					Written = ReadFromInput(ref Buffer, MaxSize, ref Last);
				} 
				else 
				{
					// For other encodings MaxSize * FASCIICharSize input bytes are read so the
					// converted armor comes out near MaxSize; converted bytes beyond MaxSize stay
					// in FBuffer for the next call.
					int read = ReadFromInput(ref Buffer, MaxSize * FASCIICharSize, ref Last);
					
					int spoolSize = LengthOf(FUnicodeSpool);
					SBUtils.__Global.SetLength(ref FUnicodeSpool, spoolSize + read);
					SBUtils.__Global.SBMove(Buffer, 0, FUnicodeSpool, spoolSize, read);
					spoolSize = LengthOf(FUnicodeSpool);
					read = 0;
					SBPGPUtils.__Global.UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref spoolSize, FBuffer, 0, ref read);
					SBUtils.__Global.SetLength(ref FBuffer, read);
					SBPGPUtils.__Global.UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref spoolSize, FBuffer, 0, ref read);
					SBUtils.__Global.SetLength(ref FBuffer, read);

					if (spoolSize < LengthOf(FUnicodeSpool))
						SBUtils.__Global.SBMove(FUnicodeSpool, spoolSize, FUnicodeSpool, 0, LengthOf(FUnicodeSpool) - spoolSize);
					SBUtils.__Global.SetLength(ref FUnicodeSpool, (LengthOf(FUnicodeSpool) - spoolSize));

					Written = (int) SBUtils.__Global.Min(MaxSize, read);
					SBUtils.__Global.SBMove(FBuffer, 0, Buffer, 0, Written);
					SBUtils.__Global.SBMove(FBuffer, Written, FBuffer, 0, LengthOf(FBuffer) - Written);
					SBUtils.__Global.SetLength(ref FBuffer, (LengthOf(FBuffer) - Written));
				}
			}
		}

		/// <summary>
		/// Appends each decoded block from the dearmoring stream to FSignatures, which
		/// OnProcessorRead later drains.
		/// </summary>
		internal void OnDearmoringStreamWrite(Object Sender, Object UserData, byte[] Buffer, int Index, int Size)
		{
			int spoolSize = LengthOf(FSignatures);
			SBUtils.__Global.SetLength(ref FSignatures, spoolSize + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FSignatures, spoolSize, Size);
		}

		/// <summary>
		/// The dearmoring stream was given UTF-8 input, so its byte count is scaled by
		/// FASCIICharSize to input bytes before the signatures are checked.
		/// </summary>
		internal void OnDearmoringStreamFinish(Object Sender)
		{
			FProcessedLength += FDearmoringStream.ProcessedLength * FASCIICharSize;

			CheckSignatures();
		}

		/// <summary>
		/// Hands the packet processor up to MaxSize queued signature bytes and removes them from
		/// the queue; Last becomes true once the queue is empty, including when it started empty.
		/// </summary>
		internal void OnProcessorRead(Object Sender, Object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
            Written = (int)SBUtils.__Global.Min(MaxSize, LengthOf(FSignatures));
			if (Written > 0) 
			{
                SBUtils.__Global.SBMove(FSignatures, 0, Buffer, 0, Written);
				SBUtils.__Global.SBMove(FSignatures, Written, FSignatures, 0, LengthOf(FSignatures) - Written);
				SBUtils.__Global.SetLength(ref FSignatures, LengthOf(FSignatures) - Written);
			}
			Last = LengthOf(FSignatures) == 0;
		}

		/// <summary>
		/// Signature packets get a fresh entity for the processor to fill, kept in
		/// FSignatureEntities; marker packets are left alone, and any other packet type aborts.
		/// </summary>
		internal void OnProcessorPacket(Object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
		{
			if (PacketType == PGP_PT_SIGNATURE)
			{
				Entity = new TElPGPSignatureEntity();
				FSignatureEntities.Add(Entity);
			}
			else if (PacketType != PGP_PT_MARKER)
			{
				throw new EElPGPVerifyingStreamException("Unexpected packet");
			}
		}

		/// <summary>
		/// Ends the pumping loop in CheckSignatures.
		/// </summary>
		internal void OnProcessorFinish(Object Sender)
		{
			FProcessorFinished = true;
		}

		/// <summary>
		/// Frees every entity the list holds and empties it, so the list can be reused.
		/// </summary>
		protected void DestroySignatureEntities()
		{
			for (int i = 0; i <= FSignatureEntities.Count - 1; i++)
			{
				(FSignatureEntities[i] as TElPGPSignatureEntity).Free();
			}
			FSignatureEntities.Clear();
		}

		/// <summary>
		/// Resets per-message state: empty headers and pools, first-line and line-beginning flags
		/// set, no queued signatures and an empty spool.
		/// </summary>
		protected override void Initialize()
		{
			FHeaders.Clear();
			FHashingPool.Clear();
			FBuggyHashingPool.Clear();
			FFirstLine = true;
			FLineBeginning = true;
			SBUtils.__Global.SetLength(ref FSignatures, 0);

			FDearmoringStream.OnRead += OnDearmoringStreamRead;
			FDearmoringStream.OnWrite += OnDearmoringStreamWrite;
			FDearmoringStream.OnFinish += OnDearmoringStreamFinish;
			// This class converts input to UTF-8 before handing it on, so the dearmoring stream
			// never converts again.
			FDearmoringStream.InputEncoding = SB_PGP_ENCODING_UTF8;

			FState = STATE_INITIALIZED;
			FProcessedLength = 0;

			SBUtils.__Global.SetLength(ref FUnicodeSpool, 0);

			// Bytes per ASCII character in the input encoding, used to turn counts of consumed
			// UTF-8 header and armor bytes back into input byte counts.
			FASCIICharSize = SBPGPUtils.__Global.BytesInEncoding(FInputEncoding);
		}

		/// <summary>
		/// Until the blank line closing the armor headers is seen, data only accumulates in
		/// FBuffer; hash contexts are then created once, from the complete header list, before any
		/// text is hashed. In STATE_DEARMORING nothing happens here.
		/// </summary>
		protected override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
			if ((FState == STATE_INITIALIZED) || (FState == STATE_SEPARATING_HEADERS))
			{
				WriteToInternalBuffer(Buffer, Index, Size);

				if (CheckHeaderAndSeparateHeaders())
				{
					CreateHashContexts();
					FState = STATE_HASHES_CREATED;
					SeparateText();
				}
			}
			else if (FState == STATE_HASHES_CREATED)
			{
				WriteToInternalBuffer(Buffer, Index, Size);
				SeparateText();
			}
		}

		/// <summary>
		/// Releases hash contexts and signature entities; both CheckSignatures and the end-of-input
		/// path in DataAvailable call it.
		/// </summary>
		protected override void NFinalize()
		{
			FHashingPool.Clear();
			FBuggyHashingPool.Clear();
			DestroySignatureEntities();
		}

		/// <summary>
		/// Runs after the armored block is decoded. A stream processor in async mode is pumped with
		/// DataAvailable until OnProcessorFinish fires, turning FSignatures into entities through
		/// OnProcessorPacket.
		/// </summary>
		protected void CheckSignatures()
		{
			TElPGPSignature[] sigs = null;
			TSBPGPSignatureValidity[] val = null;
			byte[] issuer = new byte[8];
			TElPGPCustomPublicKey key = null;
			try
			{
				TElPGPStreamProcessor sp = new TElPGPStreamProcessor();
				sp.OnRead += OnProcessorRead;
				sp.OnPacket += OnProcessorPacket;
				sp.OnFinish += OnProcessorFinish;
				sp.AsyncMode = true;

				FProcessorFinished = false;

				sp.Process(null, null);

				try
				{
					for (; ; )
					{
						if (FProcessorFinished)
							break;
						sp.DataAvailable();
					}
				}
				finally
				{
                    object temp = sp;
					SBUtils.__Global.FreeAndNil(ref temp);
                    sp = (TElPGPStreamProcessor)temp;
				}
			}
			catch (Exception E)
			{
				// Errors the default handler marks for rethrow propagate unchanged; any other
				// parsing failure clears state and becomes an invalid-signature error.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
				    throw;
				}
                NFinalize();
                throw new EElPGPDearmoringStreamException("Invalid signature");
            }

			// Entities are wrapped as signatures and their signer key IDs gathered, index for
			// index, for the OnKeyIDs event.
			sigs = new TElPGPSignature[FSignatureEntities.Count];
			val = new TSBPGPSignatureValidity[FSignatureEntities.Count];
			byte[][] issuers = new byte[FSignatureEntities.Count][];
			for (int i = 0; i <= FSignatureEntities.Count - 1; i++)
			{
				sigs[i] = new TElPGPSignature(FSignatureEntities[i] as TElPGPSignatureEntity);

				issuer = sigs[i].SignerKeyID();

				issuers[i] = issuer;
			}

			if (FOnKeyIDs != null)
			{
				FOnKeyIDs(this, issuers);
			}

			try
			{
				for (int i = 0; i <= LengthOf(sigs) - 1; i++)
				{
					if (FKeyring != null)
					{
						issuer = sigs[i].SignerKeyID();
						if (FKeyring.FindPublicKeyByID(issuer, ref key, 0) > 0)
						{
							// Index hi is valid in both pools because CreateHashContexts adds the
							// same algorithms to each in the same order. Verifying a clone leaves
							// the pool's context unchanged for later signatures using the same
							// algorithm.
							int hi = FHashingPool.GetContextByAlgorithm(sigs[i].HashAlgorithm);
							if (hi >= 0)
							{
								TElHashFunction hf = FHashingPool[hi].Clone();
								// A match on the standard text hash marks the signature strictly
								// valid; otherwise the alternate hash, which keeps trailing tabs,
								// is tried, and a match there is valid but not strict; failing
								// both gives svCorrupted.
								if (key.Verify(hf, sigs[i]))
								{
									val[i] = TSBPGPSignatureValidity.svValid;
									sigs[i].StrictlyValid = true;
								}
								else
								{
								    hf = FBuggyHashingPool[hi].Clone();
									if (key.Verify(hf, sigs[i]))
									{
										val[i] = TSBPGPSignatureValidity.svValid;
										sigs[i].StrictlyValid = false;
									}
									else
									{
										val[i] = TSBPGPSignatureValidity.svCorrupted;
									}
								}
							}
							else
							{
								// The signature's hash algorithm was not set up from the armor
								// headers, so no digest exists for it.
								val[i] = TSBPGPSignatureValidity.svUnknownAlgorithm;
							}
						}
						else
						{
							val[i] = TSBPGPSignatureValidity.svNoKey;
						}
					}
					else
					{
						val[i] = TSBPGPSignatureValidity.svNoKey;
					}
				}

				if (FOnSignatures != null)
				{
					FOnSignatures(this, sigs, val);
				}
			}
			finally
			{
				// Signature objects are freed even if verification or an event handler throws.
				for (int i = 0; i <= LengthOf(sigs) - 1; i++)
				{
                    object temp = sigs[i];
					SBUtils.__Global.FreeAndNil(ref temp);
                    sigs[i] = (TElPGPSignature)temp;
				}
			}
			
			NFinalize();

            if (FOnFinish != null) 
			{
			  FOnFinish(this);
			}
		}
		
		/// <summary>
		/// Builds hash contexts from armor headers starting with HASHLINE: the rest of each is
		/// split on commas, and each name is upper-cased, trimmed and mapped with Str2HashAlg;
		/// unknown names (-1) are skipped. Two recognized names separated by a comma add two
		/// contexts to each pool.
		/// </summary>
		protected void CreateHashContexts()
		{
			string hn = null;
			bool noHashHeader = true;

			FHashingPool.Clear();
            FBuggyHashingPool.Clear();

			for (int i = 0; i <= FHeaders.Count - 1; i++)
			{
			    string h = FHeaders[i];
				if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(SBPGPStreams.__Global.HASHLINE), 0, SBUtils.__Global.BytesOfString(h), 0, SBUtils.__Global.ConstLength(SBPGPStreams.__Global.HASHLINE)))
				{
					noHashHeader = false;

					h = SBStrUtils.__Global.StringSubstring(h, SBUtils.__Global.ConstLength(SBPGPStreams.__Global.HASHLINE));

					try
					{
					    while (LengthOf(h) > 0)
                        {
                            int hi = SBStrUtils.__Global.StringIndexOf(h, ',');
                            if (hi >= 0)
                            {
                                hn = SBStrUtils.__Global.StringSubstring(h, 0, hi);
                                h = SBStrUtils.__Global.StringSubstring(h, hi + 1, LengthOf(h) - hi);
                            }
                            else
                            {
                                hn = string.Copy(h);
                                h = "";
                            }
                            hn = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringToUpper(hn));
                            hi = SBPGPUtils.__Global.Str2HashAlg(hn);
                            if (hi != -1)
                            {
                                FHashingPool.Add(hi, true);
                                FBuggyHashingPool.Add(hi, true);
                            }
                        }
					}
					finally
					{
					    SBUtils.__Global.ReleaseString(ref h);
					    SBUtils.__Global.ReleaseString(ref hn);
					}
				}
			}

			// With no hash header at all, MD5 is used; if headers were present but none named a
			// known algorithm, verification cannot proceed.
			if (noHashHeader)
			{
				FHashingPool.Add(TSB_HASH_MD5, true);
				FBuggyHashingPool.Add(TSB_HASH_MD5, true);
			}
			else if (FHashingPool.Count == 0)
			{
				throw new EElPGPUnsupportedAlgorithmException("Unsupported hash algorithm");
			}
		}

		/// <summary>
		/// Consumes the cleartext header line and armor headers from FBuffer as far as the data
		/// allows, returning true only once the empty line ending the headers has been removed.
		/// False means more data is needed; FState records how far parsing got, so the next call
		/// resumes there.
		/// </summary>
		private Boolean CheckHeaderAndSeparateHeaders()
		{
		    Boolean bResult = false;
			byte[] h = null;
			try
			{
				int bufferStart = 0;
				int bufferEnd = LengthOf(FBuffer);

				if (FState == STATE_INITIALIZED)
				{
					/* Skip whitespace */
					while ((bufferStart < bufferEnd) && 
							((FBuffer[bufferStart] == '\n') || (FBuffer[bufferStart] == '\r') || (FBuffer[bufferStart] == ' ') || (FBuffer[bufferStart] == '\t')))
					{
						bufferStart++;
					}

					/* if there isn't enough data */
					int intHeaderStart = SBUtils.__Global.ConstLength(SBPGPConstants.__Global.CLEARTEXT_ID);
					// Leading whitespace is not removed on this early return, so it is skipped
					// again on the next call.
					if ((bufferEnd - bufferStart) < intHeaderStart)
					{
						return bResult;
					}

					/* check for header */
					if (!SBUtils.__Global.CompareMem(FBuffer, bufferStart, (byte[])SBPGPConstants.__Global.CLEARTEXT_ID, 0, intHeaderStart))
					{
						throw new EElPGPVerifyingStreamException("Invalid header line");
					}

					bufferStart += intHeaderStart;

					/* find EOL */
					int bufferEol = bufferStart;
					// Only the four bytes after the identifier are searched for LF, and all bytes
					// before it must be CR, so at most three CRs may precede the line end.
					while ((bufferEol < bufferEnd) && (bufferEol < bufferStart + 4) && (FBuffer[bufferEol] != '\n'))
					{
						bufferEol++;
					}

					/* not enough data, no EOL yet */
					if ((bufferEol == bufferEnd) && (bufferEol < bufferStart + 4))
					{
						return bResult;
					}

					if (bufferEol == bufferStart + 4)
					{
						throw new EElPGPVerifyingStreamException("Invalid header line");
					}

					for (int i = bufferStart; i <= bufferEol - 1; i++)
					{
						if (FBuffer[i] != '\r')
						{
							throw new EElPGPVerifyingStreamException("Invalid header line");
						}
					}

					if (bufferEol < bufferEnd - 1)
					{ //remove header line and remove it
						SBUtils.__Global.SBMove(FBuffer, bufferEol + 1, FBuffer, 0, bufferEnd - bufferEol - 1);
					}

					bufferEnd = bufferEnd - bufferEol - 1;
					SBUtils.__Global.SetLength(ref FBuffer, bufferEnd);

					// The header line and leading whitespace are ASCII, so bytes consumed times
					// FASCIICharSize gives the input bytes they occupied.
					FProcessedLength = FProcessedLength + (bufferEol + 1) * FASCIICharSize;
					
					bufferStart = 0;
					FState = STATE_SEPARATING_HEADERS;
				}

				if (FState == STATE_SEPARATING_HEADERS)
				{
					for (; ; )
					{
						int headerStart = bufferStart;

						/* find EOL */
						while ((bufferStart < bufferEnd) && (FBuffer[bufferStart] != '\n')) 
						{
							bufferStart++;
						}

						if (bufferStart == bufferEnd)
						{
							// An incomplete header line stays in FBuffer and is retried, but more
							// than 1024 buffered bytes with no line end are rejected.
							if (bufferEnd > 1024)
							{
								throw new EElPGPVerifyingStreamException("Invalid header line");
							}
							bufferStart = headerStart;
							break;
						}

						int headerEnd = bufferStart - 1;
						// Trailing CRs are dropped, so a line of only CRs counts as the empty
						// separator line.
						while ((headerEnd >= headerStart) && (FBuffer[headerEnd] == '\r'))
						{
							headerEnd--;
						}
						bufferStart++;

						if (headerEnd < headerStart)
						{ /* empty line - beginnig of data */
							bResult = true;
							break;
						}

						SBUtils.__Global.SetLength(ref h, headerEnd - headerStart + 1);
						SBUtils.__Global.SBMove(FBuffer, headerStart, h, 0, headerEnd - headerStart + 1);
						FHeaders.Add(SBStrUtils.__Global.UTF8ToStr(h));
					}

					// Everything before bufferStart (just past the separator line, or at the start
					// of an incomplete header) is counted and removed from FBuffer.
					FProcessedLength = FProcessedLength + SBPGPUtils.__Global.SizeOfMessageInEncoding(FInputEncoding, FBuffer, 0, bufferStart);

					SBUtils.__Global.SBMove(FBuffer, bufferStart, FBuffer, 0, bufferEnd - bufferStart);
					SBUtils.__Global.SetLength(ref FBuffer, bufferEnd - bufferStart);
				}
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref h);
			}

		    return bResult;
		}

		/// <summary>
		/// Turns buffered text into the signed text: complete lines lose trailing CRs, spaces and
		/// tabs and a leading "- " escape, and a CRLF is placed before every line but the first, so
		/// the line end before the armor is excluded. The result is hashed by FHashingPool and
		/// written to output; FBuggyHashingPool gets the same bytes plus each complete line's
		/// trailing tabs.
		/// </summary>
		private void SeparateText()
		{
			byte[] outp = null;
            byte[] h = null;
			try
			{
				int bufferStart = 0;
				int bufferEnd = LengthOf(FBuffer);

				// Room for all buffered bytes plus one CRLF; grown below when a line would not
				// fit.
				int output = bufferEnd + 2;
				SBUtils.__Global.SetLength(ref outp, output);
				int outpc = 0;

				for (; ; )
				{
					// A line starting with two dashes begins the armored signature: text so far is
					// flushed, the armor is moved to the front of FBuffer for
					// OnDearmoringStreamRead, and dearmoring starts.
					if (FLineBeginning && (bufferEnd - bufferStart >= 2) && ((FBuffer[bufferStart] == '-') && (FBuffer[bufferStart + 1] == '-')))
					{
						if (outpc > 0)
						{
							FHashingPool.Update(outp, 0, outpc);
							WriteToOutput(outp, 0, outpc);
						}

						FProcessedLength = FProcessedLength + SBPGPUtils.__Global.SizeOfMessageInEncoding(FInputEncoding, FBuffer, 0, bufferStart);

						SBUtils.__Global.SBMove(FBuffer, bufferStart, FBuffer, 0, bufferEnd - bufferStart);
						SBUtils.__Global.SetLength(ref FBuffer, (bufferEnd - bufferStart));
						FState = STATE_DEARMORING;
						FDearmoringStream.Process(null, null);

						return;
					}

					int lineStart = bufferStart;
					
					/* find EOL */ 
					while ((bufferStart < bufferEnd) && (FBuffer[bufferStart] != '\n')) 
					{
						bufferStart++;
					}

					// With no line end, the rest is a partial line that may still grow with the
					// next chunk.
					bool lineComplete = (bufferStart != bufferEnd);

					int lineEnd = bufferStart - 1;
					bufferStart++;
					while ((lineEnd >= lineStart) && (FBuffer[lineEnd] == '\r'))
					{
						lineEnd--;
					}


					/* remove trailing space/tabs */
					SBUtils.__Global.SetLength(ref h, 0);

					// Walking backward over trailing spaces and tabs, each tab is inserted at the
					// front of h so tabs keep their order. Example: a line ending "x \t \t" leaves
					// "x" for the standard hash and h holding two tabs for the alternate one.
					while ((lineEnd >= lineStart) && ((FBuffer[lineEnd] == ' ') || FBuffer[lineEnd] == '\t'))
					{
						if (FBuffer[lineEnd] == '\t')
						{
							SBUtils.__Global.SetLength(ref h, LengthOf(h) + 1);
							for (int i = LengthOf(h) - 1; i >= 1; i--)
							{
								h[i] = h[i - 1];
							}
							h[0] = FBuffer[lineEnd];
						}

						lineEnd--;
					}


					// A line needs two bytes for CRLF plus lineEnd - lineStart + 1 bytes of text.
					if (output - outpc < 3 + lineEnd - lineStart)
					{
						output = output + 3 + lineEnd - lineStart;
						SBUtils.__Global.SetLength(ref outp, output);
					}
					// lineStart < bufferEnd avoids a CRLF for an empty remainder after the last
					// line end, since that line may still turn out to be the armor.
					if (FLineBeginning && !FFirstLine && (lineStart < bufferEnd)) /* RFC2440, 7.1 */
					{
						outp[outpc] = 13; /* CR */
						outp[outpc + 1] = 10; /* LF */

						FBuggyHashingPool.Update(outp, outpc, 2);

						outpc = (outpc + 2);
					}

					// The "- " escape is checked only at a line's start; clearing FLineBeginning
					// keeps a later piece of the same line from being checked again.
					if (FLineBeginning && (lineEnd >= lineStart + 1) && (FBuffer[lineStart] == '-') && (FBuffer[lineStart + 1] == ' '))
					{
						lineStart = (lineStart + 2);
						FLineBeginning = false;
					}

					if (lineEnd >= lineStart)
					{
						SBUtils.__Global.SBMove(FBuffer, lineStart, outp, outpc, lineEnd - lineStart + 1);
						FBuggyHashingPool.Update(FBuffer, lineStart, lineEnd - lineStart + 1);
						outpc = (outpc + lineEnd - lineStart + 1);
					}

					// After a partial line, the next bytes continue it unless nothing of it was
					// seen yet. Example: a buffer ending in "ab" with no LF leaves FLineBeginning
					// false, so a following "cd\n" joins that line without a CRLF.
					FLineBeginning = lineComplete || (FLineBeginning && (lineStart == bufferEnd));

					if (lineComplete)
					{
						FFirstLine = false;
					}

					if (!lineComplete)
					{
						// Trailing whitespace and CRs of a partial line stay in FBuffer, because
						// more text on the same line would make them part of it.
						if (lineEnd < bufferEnd - 1)
						{ //remove processed text
							SBUtils.__Global.SBMove(FBuffer, lineEnd + 1, FBuffer, 0, bufferEnd - lineEnd - 1);
						}

						SBUtils.__Global.SetLength(ref FBuffer, (bufferEnd - lineEnd - 1));

						FProcessedLength = FProcessedLength + (lineEnd + 1) * FASCIICharSize;
						break;
					}
					else
					{
						// Tabs are hashed only once the line is known to end here.
						if (LengthOf(h) > 0)
						{
							FBuggyHashingPool.Update(h, 0, LengthOf(h));
						}
					}
				}

				if (outpc > 0)
				{
					FHashingPool.Update(outp, 0, outpc);
					WriteToOutput(outp, 0, outpc);
				}
			}
			finally
			{
                SBUtils.__Global.ReleaseArrays(ref outp, ref h);
			}
		}

		/// <summary>
		/// Null-safe length, so arrays and strings not yet allocated count as empty.
		/// </summary>
		private static int LengthOf(Array arr)
		{
			return (arr != null) ? arr.Length : 0;
		}

		private static int LengthOf(string str)
		{
			return (str != null) ? str.Length : 0;
		}

		/// <summary>
		/// States of ProcessBlock, advanced by CheckHeaderAndSeparateHeaders and SeparateText.
		/// </summary>
		const int STATE_INITIALIZED = 0;
		const int STATE_SEPARATING_HEADERS = 1;
		const int STATE_HASHES_CREATED = 2;
		const int STATE_DEARMORING = 3;
		const int STATE_FINALIZED = 255;

		const int SB_PGP_ENCODING_UTF8 = 2;
		const int CHUNK_SIZE = 65536;
		const byte PGP_PT_SIGNATURE = 2;
		const byte PGP_PT_MARKER = 10;
		const int TSB_HASH_MD5 = 1;

	    /// <summary>
	    /// Hash contexts fed with the standard signed text.
	    /// </summary>
	    internal TSBPGPHashingPool FHashingPool;
		/// <summary>
		/// Raw non-UTF-8 input bytes not yet converted.
		/// </summary>
		internal byte[] FUnicodeSpool;
		/// <summary>
		/// Parallel contexts with the same algorithms and order, fed the text with trailing tabs
		/// kept.
		/// </summary>
		internal TSBPGPHashingPool FBuggyHashingPool;
		internal TElStringList FHeaders;
		internal bool FFirstLine;
		/// <summary>
		/// True when the next buffered byte starts a line; governs the dash checks and CRLF
		/// insertion.
		/// </summary>
		internal bool FLineBeginning;
		internal TElPGPDearmoringStream FDearmoringStream;
		internal int FInputEncoding;
		internal int FASCIICharSize;
		/// <summary>
		/// Decoded armor bytes queued for the packet processor.
		/// </summary>
		internal byte[] FSignatures;
		/// <summary>
		/// Entities created per signature packet and freed by DestroySignatureEntities.
		/// </summary>
		internal ArrayList FSignatureEntities;
		internal bool FProcessorFinished;
		internal TElPGPKeyring FKeyring;
		internal TSBPGPKeyIDsEvent FOnKeyIDs;
		internal TSBPGPSignaturesEvent FOnSignatures;
		
	    #endregion

        #region RTTI
		public class MetaClass : TElPGPStream.MetaClass
		{
			public MetaClass()
			{
			}

			public static TElPGPClearTextVerifyingStream.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType 
            {
				get
				{
				    return typeof(TElPGPClearTextVerifyingStream);
				}
			}

			public object @new()
			{
				return new TElPGPClearTextVerifyingStream();
			}

			internal static readonly TElPGPClearTextVerifyingStream.MetaClass fInstance;

			static MetaClass()
			{
				fInstance = new TElPGPClearTextVerifyingStream.MetaClass();
			}
		}
            
		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return TElPGPClearTextVerifyingStream.MetaClass.fInstance;
		}
       #endregion
	}
}
