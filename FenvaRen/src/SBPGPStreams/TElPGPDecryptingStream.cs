/*
 * Decrypts an OpenPGP message as a stream. A TElPGPStreamProcessor reads input through FInputFunc
 * and reports packets to OnProcessorPacket, which collects session-key packets until the encrypted
 * data packet appears (tag 9, or tag 18 with integrity protection). That packet's bytes return via
 * OnProcessorWrite to ProcessBlock, which buffers the CFB prefix until FindSessionKey can try the
 * keys, then decrypts each later block with FDecryptionCrypto. WriteDecryptedData outputs the
 * plaintext; under integrity protection it holds back 22 bytes for NFinalize to check. FState is 0
 * before start, 1 once processing starts, 3 while gathering the prefix, 2 while decrypting and 255
 * after finish.
 */
using System;
using System.Collections.Generic;
using SBPGPKeys;
using SBPGPEntities;
using SBUtils;
using SBPGPConstants;
using SBStrUtils;
using SBConstants;
using SBSymmetricCrypto;
using SBPGPUtils;
using System.IO;
using SBPGPExceptions;
using SBPGPMD;
using SBHashFunction;

namespace SBPGPStreams
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElPGPDecryptingStream : TElPGPStream
	{
		protected internal SBPGPKeys.TElPGPKeyring FKeyring;
		protected internal TSBPGPPassphraseEvent FOnPassphrase;
		protected internal TSBPGPKeyPassphraseEvent FOnKeyPassphrase;
		protected internal TSBPGPKeyIDsEvent FOnKeyIDs;
		protected internal TNotifyEvent FOnDecryptionStart;
		protected internal SBPGPEntities.TElPGPStreamProcessor FStreamProcessor;
		protected internal SBPGPEntities.TElPGPSymmetricallyEncrypted FSymEnc;
		protected internal bool FIntegrityProtected;
		protected internal int FAlgorithm;
		protected internal SBPGPConstants.TSBPGPProtectionType FProtection;
		/// <summary>
		/// Ciphertext gathered while FState is 3. CheckSessionKey and InitializeDecryptionCrypto
		/// read its leading block size + 2 bytes, and InitializeDecryptionCrypto strips them on
		/// success.
		/// </summary>
		protected internal byte[] FCFBPrefix;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FDecryptionCrypto;
		protected internal SBHashFunction.TElHashFunction FHashFunction;
		/// <summary>
		/// Holds up to 22 plaintext bytes withheld from output. At the end it must be exactly the
		/// 2-byte header 211, 20 followed by a 20-byte digest.
		/// </summary>
		protected internal byte[] FProtCache;
		protected internal bool FSymmetricallyEncrypted;
		/// <summary>
		/// Tag of the most recent packet reported by the processor, read by
		/// OnProcessorPacketProcessed.
		/// </summary>
		protected internal byte FLastPacket;
		/// <summary>
		/// Set once the encrypted data packet has been processed. ProcessBlock then stops waiting
		/// for a full prefix, and DataAvailable stops forwarding input.
		/// </summary>
		protected internal bool FNoMoreData;
		/// <summary>
		/// Frees every collected session-key entity, from last to first, then empties both lists so
		/// a new message starts with none.
		/// </summary>
		protected internal void ClearESK()
		{
			for (int index = FSKESKEntities.Count - 1; index >= 0; index--)
			{
				((TElPGPEntity)(FSKESKEntities[index] as TElPGPEntity)).Free();
			}
			FSKESKEntities.Clear();
			for (int index = FPKESKEntities.Count - 1; index >= 0; index--)
			{
				((TElPGPEntity)(FPKESKEntities[index] as TElPGPEntity)).Free();
			}
			FPKESKEntities.Clear();
		}

		/// <summary>
		/// Returns the stream to its start state for a new message; FState 0 makes the next
		/// DataAvailable rewire the processor callbacks.
		/// </summary>
		protected override void Initialize()
		{
			TElPGPDecryptingStream __self = this;
			FState = 0;
			ClearESK();
			SBUtils.__Global.SetLength(ref FCFBPrefix, 0);
			SBUtils.__Global.SetLength(ref FProtCache, 0);
			FProcessedLength = 0;
			FNoMoreData = false;
		}

		protected override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
			int sz = 0;
			int TotSize = 0;
			TElPGPDecryptingStream __self = this;
			// State 3 appends the block to the prefix buffer. The key search runs once at least 18
			// bytes are held, or earlier when the packet has ended; until then the bytes just wait
			// for the next call.
			if (FState == 3)
			{
				sz = (FCFBPrefix != null ? FCFBPrefix.Length : 0);
				SBUtils.__Global.SetLength(ref FCFBPrefix, sz + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FCFBPrefix, sz, Size);
				if (__self.IsPrefixComplete() || FNoMoreData)
				{
					if (__self.FindSessionKey())
					{
						// Switching to state 2 first means later calls decrypt straight through.
						// Whatever FCFBPrefix still holds is decrypted now and the buffer is
						// emptied.
						FState = 2;
						TotSize = (FCFBPrefix != null ? FCFBPrefix.Length : 0);
						// FTempBuffer only grows, so it is reused across calls whenever it is
						// already large enough.
						if ((int)FTempBufferSize < TotSize)
						{
							SBUtils.__Global.SetLength(ref FTempBuffer, TotSize);
							FTempBufferSize = (uint)TotSize;
						}
						// TotSize is in/out: it gives the input length and receives the number of
						// plaintext bytes produced.
						FDecryptionCrypto.DecryptUpdate(FCFBPrefix, 0, TotSize, ref FTempBuffer, 0, ref TotSize);
						__self.WriteDecryptedData(FTempBuffer, 0, TotSize);
						SBUtils.__Global.SetLength(ref FCFBPrefix, 0);
					}
					else
					{
						throw new EElPGPDecryptionStreamException("No appropriate OpenPGP secret key for decryption found");
					}
				}
			}
			else if (FState == 2)
			{
				// State 2 sends every block straight through the decryptor; other states ignore
				// the block.
				TotSize = Size;
				if ((int)FTempBufferSize < TotSize)
				{
					SBUtils.__Global.SetLength(ref FTempBuffer, TotSize);
					FTempBufferSize = (uint)TotSize;
				}
				FDecryptionCrypto.DecryptUpdate(Buffer, Index, TotSize, ref FTempBuffer, 0, ref TotSize);
				__self.WriteDecryptedData(FTempBuffer, 0, TotSize);
			}
			
		}

		/// <summary>
		/// With integrity protection, the withheld 22 bytes must be the hash packet: header 211,
		/// 20, then a 20-byte digest over the decrypted prefix, all the plaintext and the two
		/// header bytes. The hash was started in InitializeDecryptionCrypto. Any mismatch raises
		/// EElPGPIntegrityViolationException. Only after the checks pass is the encrypted-data
		/// entity freed.
		/// </summary>
		protected override void NFinalize()
		{
			byte[] Dummy = null;
			try
			{
				if (FIntegrityProtected)
				{
					SBUtils.__Global.SetLength(ref Dummy, 0);
					if (((FProtCache) != null ? FProtCache.Length : 0) != 22)
						throw new EElPGPIntegrityViolationException("Message was tampered");
					if ((FProtCache[0] != 211) || (FProtCache[1] != 20))
						throw new EElPGPIntegrityViolationException("Message was tampered");
					// The two header bytes are hashed last, after all the plaintext that
					// WriteDecryptedData fed in.
					FHashFunction.Update(FProtCache, 0, 2);
					Dummy = SBPGPMD.__Global.MDFinalize(ref FHashFunction);
					if ((Dummy == null) || (((Dummy) != null ? Dummy.Length : 0) != 20) || (!SBUtils.__Global.CompareMem(Dummy, 0, FProtCache, 2, 20)))
						throw new EElPGPIntegrityViolationException("Message was tampered");
				}
				object SymEnc = FSymEnc;
				SBUtils.__Global.FreeAndNil(ref SymEnc);
				FSymEnc = (TElPGPSymmetricallyEncrypted)SymEnc;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Dummy);
			}
		}

		/// <summary>
		/// Pulls up to MaxSize bytes from the caller's input function into the processor's buffer
		/// and adds the count to FProcessedLength. With no input function, Written keeps the value
		/// the processor passed in.
		/// </summary>
		protected internal void OnProcessorRead(Object Sender, Object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			if (FInputFunc != null)
				Written = FInputFunc(ref Buffer, MaxSize, ref Last);
			FProcessedLength += Written;
		}

		/// <summary>
		/// Body bytes of the encrypted data packet, still encrypted, arrive here and go through the
		/// state handling in ProcessBlock.
		/// </summary>
		protected internal void OnProcessorWrite(Object Sender, Object UserData, byte[] Buffer, int Index, int Size)
		{
			ProcessBlock(Buffer, Index, Size);
		}

		/// <summary>
		/// Chooses the entity the processor should fill for each packet tag. Tags 1 and 3 add
		/// public-key and symmetric-key session-key entities, tag 10 is skipped, and tags 9 or 18
		/// start the encrypted data. Any other tag raises an exception.
		/// </summary>
		protected internal void OnProcessorPacket(Object Sender, byte PacketType, ref TElPGPEntity Entity, 
			ref bool Stop)
		{
			byte[] PacketData = null;
			try
			{
				FLastPacket = PacketType;
				switch (PacketType)
				{
					case 9:
					case 18:

						// With no session-key packets before the data, a fixed six-byte
						// symmetric-key session-key packet is loaded, so the key search still has
						// one entry to try.
						if ((FPKESKEntities.Count == 0) && (FSKESKEntities.Count == 0))
						{
							Entity = new TElPGPSymmetricKeyEncryptedSessionKeyEntity();
							MemoryStream ms = new MemoryStream();
							SBUtils.__Global.SetLength(ref PacketData, 6);
							PacketData[0] = 140;
							PacketData[1] = 4;
							PacketData[2] = 4;
							PacketData[3] = 1;
							PacketData[4] = 0;
							PacketData[5] = 1;
							ms.Write(PacketData,0,6);
							ms.Position = 0;
							try
							{
								((TElPGPSymmetricKeyEncryptedSessionKeyEntity)Entity).LoadFromStream(ms);
							}
							finally
							{
								object msObj = ms;
								SBUtils.__Global.FreeAndNil(ref msObj);
								ms = (MemoryStream)msObj;
							}
							FSKESKEntities.Add(Entity);
						}
						// The data entity is handed back to the processor, whose writes then reach
						// ProcessBlock in state 3.
						FSymEnc = new TElPGPSymmetricallyEncrypted();
						FSymEnc.ForceUndefLenProcessing = FIgnoreDataPacketLengthTag;
						Entity = FSymEnc;
						FState = 3;
						// Tag 18 means the plaintext ends with a hash packet, which NFinalize
						// checks.
						FIntegrityProtected = (PacketType == 18);
						// True when any symmetric-key entry exists, including the fixed one added
						// above.
						FSymmetricallyEncrypted = FSKESKEntities.Count > 0;

						// Key IDs from the public-key packets are reported in arrival order; the
						// array is empty when none came.
						byte[][] KeyIDs = new byte[FPKESKEntities.Count][];
						for (int I = 0, LimitI_ = FPKESKEntities.Count - 1; I <= LimitI_; I++)
							KeyIDs[I] = ((TElPGPPublicKeyEncryptedSessionKeyEntity)(FPKESKEntities[I] as TElPGPPublicKeyEncryptedSessionKeyEntity)).KeyID;
						if (FOnKeyIDs != null)
							FOnKeyIDs(this,KeyIDs);
						break;
					case 3:
						Entity = new TElPGPSymmetricKeyEncryptedSessionKeyEntity();
						FSKESKEntities.Add(Entity);
						break;
					case 1:
						Entity = new TElPGPPublicKeyEncryptedSessionKeyEntity();
						FPKESKEntities.Add(Entity);
						break;
					case 10:
						break;
					default:
						throw (new EElPGPDecryptionStreamException("Unexpected packet"));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref PacketData);
			}
		}

		/// <summary>
		/// After the encrypted data packet, processing stops and FNoMoreData is set. A prefix still
		/// short of 18 bytes is then flushed with an empty block, so ProcessBlock runs the key
		/// search on what it has.
		/// </summary>
		protected internal void OnProcessorPacketProcessed(
			Object Sender, 
			TElPGPEntity Entity, 
			ref bool Continue)
		{
			Continue = !((FLastPacket == 9) ||
				(FLastPacket == 18));
			this.FNoMoreData = (FLastPacket == 9) ||
				(FLastPacket == 18);
			if ((FNoMoreData) && (FState == 3))
				ProcessBlock(SBUtils.__Global.EmptyArray(),0,0);
		}

		/// <summary>
		/// Runs the integrity check before marking the stream finished. An exception there leaves
		/// FState unchanged and skips FOnFinish.
		/// </summary>
		protected internal void OnProcessorFinish(Object Sender)
		{
			NFinalize();
			FState = 255; // means finish
			if (FOnFinish != null)
				FOnFinish(this);
		}				

		/// <summary>
		/// Without integrity protection, plaintext goes straight to output. With it, the last 22
		/// bytes seen so far stay in FProtCache, and everything before them is written and hashed.
		/// Example: with the cache full and Size 10, sz becomes 12. The first 10 cached bytes are
		/// written and hashed, the other 12 shift to the front, nothing from Buffer is written, and
		/// Buffer's 10 bytes fill the cache's tail.
		/// </summary>
		protected internal void WriteDecryptedData(byte[] Buffer, int Index, int Size)
		{
			int sz = 0, pos = 0;
			TElPGPDecryptingStream __self = this;
			if (FIntegrityProtected)
			{
				sz = (FProtCache != null ? FProtCache.Length : 0);
				// Fewer than 22 bytes in total: keep them all.
				if ((sz + Size) < 22)
				{
					SBUtils.__Global.SetLength(ref FProtCache, sz + Size);
					SBUtils.__Global.SBMove(Buffer, Index, FProtCache, sz, Size);
				}
				else
				{
					pos = Index;
					// Top the cache up to 22 bytes first, consuming that many bytes of Buffer.
					if (sz < 22)
					{
						SBUtils.__Global.SetLength(ref FProtCache, 22);
						SBUtils.__Global.SBMove(Buffer, pos, FProtCache, sz, 22 - sz);
						pos += 22 - sz;
						Size -= 22 - sz;
					}
					// sz is how many cached bytes must stay. For example, with Size 100 it is 0,
					// so the whole cache and 78 buffer bytes are written, and the last 22 buffer
					// bytes become the new cache.
					sz = (int)SBUtils.__Global.Max((long)(22 - Size), 0L);
					__self.WriteToOutput(FProtCache, 0, 22 - sz);
					FHashFunction.Update(FProtCache, 0, 22 - sz);
					SBUtils.__Global.SBMove(FProtCache, 22 - sz, FProtCache, 0, sz);
					__self.WriteToOutput(Buffer, pos, Size - 22 + sz);
					FHashFunction.Update(Buffer, pos, Size - 22 + sz);
					pos += Size - 22 + sz;
					SBUtils.__Global.SBMove(Buffer, pos, FProtCache, sz, 22 - sz);
				}
			}
			else
			{
				__self.WriteToOutput(Buffer, Index, Size);
			}
		}

		protected internal void SetKeyring(SBPGPKeys.TElPGPKeyring Value)
		{
			FKeyring = Value;
		}

		public TElPGPDecryptingStream()
			:
			base()
		{
			FStreamProcessor = new SBPGPEntities.TElPGPStreamProcessor();
			// The processor is set to async mode; later input reaches it through DataAvailable.
			FStreamProcessor.AsyncMode = true;
			FPKESKEntities = new TSBDisposableObjectList();
			FSKESKEntities = new TSBDisposableObjectList();
			FHashFunction = null;
			FDecryptionCrypto = null;
		}

		/// <summary>
		/// Releases the session-key entities, any live decryptor and hash, the lists, the processor
		/// and the buffers, then runs the base class cleanup.
		/// </summary>
		public override void Destroy()
		{
			TElPGPDecryptingStream __self = this;
			ClearESK();
			if (FDecryptionCrypto != null)
				SBPGPUtils.__Global.SymmetricFinalize(ref FDecryptionCrypto);
			if (FHashFunction != null)
				SBPGPMD.__Global.MDFinalize(ref FHashFunction);
			object obj = FPKESKEntities;
			SBUtils.__Global.FreeAndNil(ref obj);
			FPKESKEntities = (TSBDisposableObjectList)obj;
			obj = FSKESKEntities;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSKESKEntities = (TSBDisposableObjectList)obj;
			obj = FStreamProcessor;
			SBUtils.__Global.FreeAndNil(ref obj);
			FStreamProcessor = (SBPGPEntities.TElPGPStreamProcessor)obj;
			SBUtils.__Global.ReleaseArray(ref FCFBPrefix);
			SBUtils.__Global.ReleaseArray(ref FProtCache);
			FKeyring = null;
			FSymEnc = null;
			base.Destroy();
		}

		/// <summary>
		/// The first call wires the processor callbacks and starts Process. Later calls forward new
		/// input until the encrypted data packet is done.
		/// </summary>
		public override void DataAvailable()
		{
			if (FState == 0)
			{
				FStreamProcessor.FOnRead = this.OnProcessorRead;
				FStreamProcessor.FOnPacket = this.OnProcessorPacket;
				FStreamProcessor.FOnWrite = this.OnProcessorWrite;
				FStreamProcessor.FOnFinish = this.OnProcessorFinish;
				FStreamProcessor.FOnPacketProcessed = this.OnProcessorPacketProcessed;
				FState = 1;
				FStreamProcessor.Process(null, null);
			}
			else if (!FNoMoreData)
			{
				FStreamProcessor.DataAvailable();
			}
		}

		public SBPGPKeys.TElPGPKeyring Keyring
		{
			get { return FKeyring; }
			set{ SetKeyring(value); }
		}

		public bool IntegrityProtected
		{
			get { return FIntegrityProtected; }
		}

		public int Algorithm
		{
			get { return FAlgorithm; }
		}

		public SBPGPConstants.TSBPGPProtectionType Protection
		{
			get { return FProtection; }
		}

		public bool SymmetricallyEncrypted
		{
			get { return FSymmetricallyEncrypted; }
		}
		#region Events Accessors

		public event TSBPGPPassphraseEvent OnPassphrase
		{
			add
			{
				FOnPassphrase = System.Delegate.Combine(FOnPassphrase, value) as TSBPGPPassphraseEvent;
			}
			remove
			{
				FOnPassphrase = System.Delegate.Remove(FOnPassphrase, value) as TSBPGPPassphraseEvent;
			}
		}

		public event TSBPGPKeyPassphraseEvent OnKeyPassphrase
		{
			add
			{
				FOnKeyPassphrase = System.Delegate.Combine(FOnKeyPassphrase, value) as TSBPGPKeyPassphraseEvent;
			}
			remove
			{
				FOnKeyPassphrase = System.Delegate.Remove(FOnKeyPassphrase, value) as TSBPGPKeyPassphraseEvent;
			}
		}

		public event TSBPGPKeyIDsEvent OnKeyIDs
		{
			add
			{
				FOnKeyIDs = System.Delegate.Combine(FOnKeyIDs, value) as TSBPGPKeyIDsEvent;
			}
			remove
			{
				FOnKeyIDs = System.Delegate.Remove(FOnKeyIDs, value) as TSBPGPKeyIDsEvent;
			}
		}

		public event TNotifyEvent OnDecryptionStart
		{
			add
			{
				FOnDecryptionStart = System.Delegate.Combine(FOnDecryptionStart, value) as TNotifyEvent;
			}
			remove
			{
				FOnDecryptionStart = System.Delegate.Remove(FOnDecryptionStart, value) as TNotifyEvent;
			}
		}

		#endregion Events Accessors

		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return TElPGPDecryptingStream.MetaClass.fInstance;
		}

		public new class MetaClass : TElPGPStream.MetaClass
		{
			public MetaClass()
				: base()
			{
			}

			internal static new readonly MetaClass fInstance;

			public static new MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get { return typeof(TElPGPDecryptingStream); }
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public object @new()
			{
				return new TElPGPDecryptingStream();
			}
		}

		/// <summary>
		/// Tests a candidate key without touching FDecryptionCrypto. It decrypts the first block
		/// size + 2 prefix bytes with a zero IV on a temporary cipher and returns true when the
		/// last two bytes repeat bytes sz - 2 and sz - 1. For a 16-byte block, bytes 16 and 17 must
		/// equal bytes 14 and 15. Fewer buffered bytes raise an internal exception, and an
		/// algorithm that cannot be set up gives false.
		/// </summary>
		private bool CheckSessionKey(int Alg, byte[] Key)
		{
			SBSymmetricCrypto.TElSymmetricCrypto m = null;
			byte[] Res = null;
			byte[] CFBPrefix = null;
			bool Valid = false;

			try
			{
				int sz = SBPGPUtils.__Global.SKGetBlockSize(Alg);
				if ((FCFBPrefix != null ? FCFBPrefix.Length : 0) < (sz + 2))
					throw new EElPGPInternalException(String.Format("Internal exception {0}", 6));
				SBUtils.__Global.SetLength(ref Res, sz);
				SBUtils.__Global.FillChar(Res, sz, (byte)0, 0);
				SBPGPUtils.__Global.SymmetricInitialize(Alg, ref m, Key, Res);
				int i;
				if (m != null)
				{
					SBUtils.__Global.SetLength(ref CFBPrefix, sz + 2);
					SBUtils.__Global.SetLength(ref Res, sz + 2);
					SBUtils.__Global.SBMove(FCFBPrefix, 0, CFBPrefix, 0, sz + 2);
					i = sz + 2;
					m.Decrypt(CFBPrefix, 0, sz + 2, ref Res, 0, ref i);
					SBPGPUtils.__Global.SymmetricFinalize(ref m);
					Valid = (Res[sz - 2] == Res[sz]) && (Res[sz - 1] == Res[sz + 1]);
				}
				else
				{
					i = 0;
					Valid = false;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Res, ref CFBPrefix);
			}
			return Valid;
		}

		/// <summary>
		/// Sets up FDecryptionCrypto for the rest of the data, using the same repeated-bytes check
		/// as CheckSessionKey, then strips the sz + 2 prefix bytes from FCFBPrefix. On failure the
		/// decryptor is finalized and false is returned.
		/// </summary>
		private bool InitializeDecryptionCrypto(int Alg, byte[] Key)
		{
			byte[] Res = null;
			bool Initialized;
			try
			{
				Initialized = false;
				int sz = SBPGPUtils.__Global.SKGetBlockSize(Alg);
				SBUtils.__Global.SetLength(ref Res, sz);
				SBUtils.__Global.FillChar(Res, sz, (byte)0, 0);
				if (FDecryptionCrypto != null)
					SBPGPUtils.__Global.SymmetricFinalize(ref FDecryptionCrypto);
				SBPGPUtils.__Global.SymmetricInitialize(Alg, ref FDecryptionCrypto,Key, Res);
				FDecryptionCrypto.InitializeDecryption();
				SBUtils.__Global.SetLength(ref Res, sz + 2);
				int i = sz + 2;
				FDecryptionCrypto.DecryptUpdate(FCFBPrefix, 0, sz + 2, ref Res, 0, ref i);
				if ((Res[sz - 2] == Res[sz]) && (Res[sz - 1] == Res[sz + 1]))
				{
					// We're done
					Initialized = true;
					// Without integrity protection, the cipher restarts with ciphertext bytes 2 to
					// sz + 1 as its IV, so the data after the prefix decrypts from a fresh CFB
					// state.
					if (!FIntegrityProtected)
					{
						FDecryptionCrypto.KeyMaterial.IV = SBStrUtils.__Global.SBCopy(FCFBPrefix, 2, sz);
						FDecryptionCrypto.InitializeDecryption();
					}
					else
					{
						// With integrity protection the stream continues unbroken. Only data
						// packet version 1 is accepted, and the hash starts over the decrypted
						// prefix.
						if (FSymEnc.Version != 1)
							throw new EElPGPDecryptionStreamException("Unsupported version");

						if (FHashFunction != null)
							SBPGPMD.__Global.MDFinalize(ref FHashFunction);
						SBPGPMD.__Global.MDInitialize(ref FHashFunction, 2);
						FHashFunction.Update(Res, 0, sz + 2);
					}
					// remove prefix
					SBUtils.__Global.SBMove(FCFBPrefix, sz + 2, FCFBPrefix, 0, (FCFBPrefix != null ? FCFBPrefix.Length : 0) - sz - 2);
					SBUtils.__Global.SetLength(ref FCFBPrefix, (FCFBPrefix != null ? FCFBPrefix.Length : 0) - sz - 2);
				}
				else
				{
					// cleanup.
					SBPGPUtils.__Global.SymmetricFinalize(ref FDecryptionCrypto);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Res);
			}
			return Initialized;
		}

		/// <summary>
		/// Decrypts an encrypted session key with the given key and a zero IV. The result is sized
		/// to the input length, and an empty array is returned when the algorithm cannot be set up.
		/// </summary>
		private byte[] DecryptEncryptedKey(int Alg, byte[] EncryptedKey, byte[] Key)
		{
			TElSymmetricCrypto m = null;
			int l;
			byte[] CFBPrefix = null;
			byte[] Res = null;
			try
			{
				int sz = SBPGPUtils.__Global.SKGetBlockSize(Alg);
				SBUtils.__Global.SetLength(ref CFBPrefix, sz);
				SBUtils.__Global.FillByteArray(CFBPrefix, (byte)0);
				SBPGPUtils.__Global.SymmetricInitialize(Alg, ref m, Key, CFBPrefix);
				if (m != null)
				{
					l = (int)(EncryptedKey != null ? EncryptedKey.Length : 0);
					SBUtils.__Global.SetLength(ref Res, l);
					m.Decrypt(EncryptedKey, 0, l, ref Res, 0, ref l);
					SBPGPUtils.__Global.SymmetricFinalize(ref m);
					
				}
				else
				{
					Res = SBUtils.__Global.EmptyArray();
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref CFBPrefix);
			}
			return Res;
		}

		/// <summary>
		/// 18 bytes cover block size + 2 for blocks of up to 16 bytes.
		/// </summary>
		private bool IsPrefixComplete()
		{
			bool Complete;
			Complete = ((FCFBPrefix) != null ? FCFBPrefix.Length : 0) >= 18;
			return Complete;
		}
	}
}
