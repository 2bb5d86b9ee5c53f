/*
 * Produces PGP output from a source stream or from files: encryption, attached, detached or
 * clear-text signing, or encryption and signing together, optionally compressed, armored or placed
 * after a self-extractor stub. Most operations set a bit mask, and CreateStreamSequence turns it
 * into a chain of processing streams in a fixed order: envelope, compress, encrypt, armor.
 * ProcessStreamSequence drives that chain, feeding it through StreamRead from a read cache and
 * collecting its output through StreamWrite into a write cache until StreamFinish sets FFinished.
 * Signing with an envelope takes two passes: CalculateHash digests the input into FHashingPool,
 * CalculateSignatures signs those digests per key, and then the input is rewound or read back from
 * a temporary copy. The file and multi-file methods open streams through a file system adapter,
 * and the multi-file ones first pack every input into one tar.
 */
namespace SBPGP
{
	using System;
	using System.Collections;
	using System.IO;
	using System.ComponentModel;
	using System.Resources;
	using System.Reflection;
	
	using SBUtils;
	using SBPGPConstants;
	using SBPGPStreams;
	using SBPGPEntities;
	using SBPGPKeys;
	using SBPGPExceptions;
	using SBStringList;
	using SBTar;
	using SBStreams;
	using SBPGPSFX;
	using SBCustomFSAdapter;
	using SBDiskFSAdapter;
	using SBHashFunction;
	using SBPGPMD;
	
	using System.Runtime.InteropServices;
	
	[SBTypes.PopulateAsyncMethods(true)]
	[ToolboxItem(true)]
	[ComVisible(true)]
	public partial class TElPGPWriter : TSBComponentBase
	{
		/// <summary>
		/// Buffers reads from the caller's source stream; its Stream is attached only while
		/// ProcessStreamSequence runs and is cleared in StreamFinish and in that method's finally
		/// block.
		/// </summary>
		private TElReadCachingStream FReadCache;
		/// <summary>
		/// Flushed in StreamFinish before being detached, so buffered output is written to the
		/// destination stream.
		/// </summary>
		private TElWriteCachingStream FWriteCache;
		/// <summary>
		/// Assembly searched for the stub when StubSource is ssResource; the constructors set it
		/// from their calling assembly.
		/// </summary>
		private Assembly FAssembly;
		
		/// <summary>
		/// Forwards a signing stream's passphrase request to OnKeyPassphrase, with this writer as
		/// sender; when no handler is set it sets Cancel, so the request is refused.
		/// </summary>
		private void StreamKeyPassphrase(
			object Sender, 
			TElPGPCustomSecretKey Key, 
			ref string Passphrase, 
			ref bool Cancel)
		{
			if(FOnKeyPassphrase != null)
				FOnKeyPassphrase(this, Key, ref Passphrase, ref Cancel);
			else
				Cancel = true;
		}
		
		/// <summary>
		/// Read callback of the first stream in the chain. When FBytesLeft is -1 the length is
		/// unknown: each call asks for MaxSize, and the data ends when the cache returns fewer
		/// bytes. When the length is known, each request is capped at what remains. Example:
		/// FBytesLeft 100000 with MaxSize 65536 reads 65536, leaves 34464 and keeps Last false; the
		/// next call asks for 34464 and sets Last.
		/// </summary>
		private void StreamRead(object Sender, object UserData, 
			ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			bool sizeIsKnown = (FBytesLeft >= 0);
			long toRead = (FBytesLeft > 0) ? SBPGPUtils.__Global.Min64(FBytesLeft, MaxSize) : MaxSize;

			Written = FReadCache.Read(Buffer, 0, (int)toRead);
			if(sizeIsKnown)
			{
				// Decrease FBytesLeft
				FBytesLeft -= Written;
				Last = FBytesLeft <= 0;
			}
			else
				Last = Written < toRead;

			FTotalRead += Written;

			// Progress reports the bytes read so far with a total of -1 when the length is
			// unknown; otherwise it reports the source position and size. A Cancel from the
			// handler ends the input early by setting Last.
			if(FOnProgress != null)
			{
				bool Cancel = false;
				if(!sizeIsKnown)
					FOnProgress(this, FTotalRead, -1, ref Cancel);
				else
					FOnProgress(this, SBStreams.__Global.StreamPosition(FInputStream), SBStreams.__Global.StreamSize(FInputStream), ref Cancel);
				if(!Last)
					Last = Cancel;
			}
		}
		
		/// <summary>
		/// Write callback of the last stream in the chain; its output goes through the write cache
		/// to the destination stream.
		/// </summary>
		private void StreamWrite(object Sender, object UserData, 
			byte[]Buffer, int Index, int Size)
		{
			FWriteCache.Write(Buffer, Index, Size);
		}
		
		/// <summary>
		/// Finish callback of the last stream. Setting FFinished stops the DataAvailable loop in
		/// ProcessStreamSequence, and the flush comes first so buffered output is written before
		/// the caches are detached.
		/// </summary>
		private void StreamFinish(object Sender)
		{
			FWriteCache.Flush();
			
			FReadCache.Stream = null;
			FWriteCache.Stream = null;

			FFinished = true;
		}

		/// <summary>
		/// Lets OnTemporaryStream supply buffers to the enveloping, compressing and encrypting
		/// streams; Stream stays null when no handler is set or the handler supplies none.
		/// </summary>
		private void StreamTempStream(object Sender, ref Stream Stream, ref bool FreeOnFinish)
		{
			Stream = null;
			if(FOnTemporaryStream != null)
				FOnTemporaryStream(this, ref Stream, ref FreeOnFinish);
		}

		/// <summary>
		/// Values outside 1 to 9 are ignored and the previous level is kept; the constructor starts
		/// at 9.
		/// </summary>
		private void SetCompressionLevel(int Value)
		{
			if(Value >= 1 && Value <= 9)
				FCompressionLevel = Value;
		}

		/// <summary>
		/// Frees every stream of the previous chain; it runs before a new chain is built and again
		/// in Destroy.
		/// </summary>
		protected void ClearStreams()
		{
			int Idx;

			for(Idx = 0; Idx <= FStreams.Count - 1; Idx++)
				((TElPGPStream)(FStreams[Idx])).Free();
			FStreams.Clear();
		}

		/// <summary>
		/// Frees the signatures of one operation; it runs before new ones are made, after Sign and
		/// EncryptAndSign finish, and in Destroy.
		/// </summary>
		protected void ClearSignatures()
		{
			int I;

			for(I = 0; I <= FSignatures.Count - 1; I++)
				((TElPGPSignature)(FSignatures[I])).Free();
			FSignatures.Clear();			
		}

		/// <summary>
		/// Asks OnGetStubStream for the self-extractor stub; without a handler, Stub stays null and
		/// FreeStub false. The handler decides whether the writer frees the stream it returns.
		/// </summary>
		protected virtual void DoGetStubStream(out Stream Stub, out bool FreeStub)
		{
			Stub = null;
			FreeStub = false;
			if(FOnGetStubStream != null)
				FOnGetStubStream(this, out Stub, out FreeStub);			
		}

		/// <summary>
		/// Opens the self-extractor stub according to StubSource. FreeStub starts true because the
		/// file and resource cases create streams the writer owns; only the stream case lets a
		/// handler change it.
		/// </summary>
		protected void GetStubStream(out Stream Stub, out bool FreeStub)
		{
			int ResIdx;
			byte[] StubArray;
			string ResName;
			string namespaceName;
			Stub = null;
			FreeStub = true;
			switch(FStubSource)
			{
				case TSBPGPStubSource.ssStream:
					DoGetStubStream(out Stub, out FreeStub);
					break;
				case TSBPGPStubSource.ssFile:
					Stub = new FileStream(FStubName, FileMode.Open, FileAccess.Read, 
						FileShare.Read);
					break;
				// For a resource, StubName is split at its last colon into a resource base name
				// and an entry name: "App.Stubs:Win" gives base "App.Stubs" and entry "Win".
				// Without a colon the base name is empty and the whole string is the entry, which
				// is read as a byte array.
				case TSBPGPStubSource.ssResource:
					ResIdx = FStubName.LastIndexOf(':');
					if (ResIdx < 0)
						{ namespaceName = ""; ResName = FStubName; }
					else
					{
						namespaceName = FStubName.Substring(0,ResIdx);
						ResName = FStubName.Substring(ResIdx+1);
					}
					ResourceManager manager = new ResourceManager(namespaceName, FAssembly);
					StubArray = manager.GetObject(ResName) as byte[];
					Stub = new MemoryStream(StubArray);
					break;
			}
		}

		/// <summary>
		/// Builds the processing chain for a bit mask. Bit 32 gives a single signing stream and
		/// returns at once, so every other bit is ignored. Otherwise the stages are created in a
		/// fixed order, envelope (1), compress (2), encrypt (4), armor (16), and each is linked to
		/// the next through PassTo, so data flows in that order. Bit 8 adds the precomputed
		/// signatures to the envelope, and bit 1024 turns on integrity protection.
		/// </summary>
		protected void CreateStreamSequence(uint Mask)
		{
			// Frees the previous operation's chain so ProcessStreamSequence sees only the new
			// streams.
			this.ClearStreams();
			
			TElPGPStream Prev = null;
			TElPGPStream Cur;

			if( (Mask & 32) > 0)	// Sign
			{
				Cur = new TElPGPSigningStream();
				Cur.UseOldPackets = FUseOldPackets;

				// A HashAlgorithm of 0 means none was chosen, so a fixed default is applied.
				if (FHashAlgorithm != 0)
					((TElPGPSigningStream)Cur).HashAlgorithm = FHashAlgorithm;
				else
					((TElPGPSigningStream)Cur).HashAlgorithm = 2;

				( (TElPGPSigningStream)Cur).Keyring = this.FSigningKeys;
				( (TElPGPSigningStream)Cur).OnKeyPassphrase += 
					new TSBPGPKeyPassphraseEvent(this.StreamKeyPassphrase);
				( (TElPGPSigningStream)Cur).Headers.Assign( FArmorHeaders );

				this.FStreams.Add( (Object)Cur );

				return; // Nothing else can be done
			}

			if( (Mask & 1) > 0)	// Envelope
			{
				Cur = new TElPGPEnvelopingStream();
				Cur.UseOldPackets = FUseOldPackets;
				( (TElPGPEnvelopingStream)Cur).OnTemporaryStream += 
					new TSBPGPTemporaryStreamEvent(this.StreamTempStream);
				( (TElPGPEnvelopingStream)Cur).Filename = this.FFilename;
				( (TElPGPEnvelopingStream)Cur).Timestamp = this.FTimestamp;
				( (TElPGPEnvelopingStream)Cur).TextMode = this.FInputIsText;

				// Adds the signatures made by CalculateSignatures, so that pass must run before
				// this chain is built.
				if( (Mask & 8) > 0)	// Has signatures
				{
					for(int I = 0; I <= FSignatures.Count - 1; I++)
						((TElPGPEnvelopingStream)Cur).AddSignature((TElPGPSignature)(FSignatures[I]));
					( (TElPGPEnvelopingStream)Cur).UseOnePassSignatures = FUseNewFeatures;
				}

				if(Prev != null)
					Prev.PassTo = Cur;
				Prev = Cur;

				this.FStreams.Add( (Object)Cur );
			}

			if( (Mask & 2) > 0 )	// Compress
			{
				Cur = new TElPGPCompressingStream();
				Cur.UseOldPackets = FUseOldPackets;

				( (TElPGPCompressingStream)Cur).OnTemporaryStream += 
					new TSBPGPTemporaryStreamEvent(this.StreamTempStream);
				((TElPGPCompressingStream)Cur).CompressionLevel = this.FCompressionLevel;
				((TElPGPCompressingStream)Cur).Algorithm = this.FCompressionAlgorithm;

				if(Prev != null)
					Prev.PassTo = Cur;
				Prev = Cur;

				this.FStreams.Add( (Object)Cur );
			}

			// The encryption stage is skipped when SymmetricKeyAlgorithm is 0, even when bit 4 is
			// set.
			if( (Mask & 4) > 0 && this.FSymmetricKeyAlgorithm != 0) // Encrypt
			{
				Cur = new TElPGPEncryptingStream();
				Cur.UseOldPackets = FUseOldPackets;
				
				( (TElPGPEncryptingStream)Cur).OnTemporaryStream += 
					new TSBPGPTemporaryStreamEvent(this.StreamTempStream);
				
				// Public keys are passed on only for etPublicKey and etBoth, and passphrases only
				// for etPassphrase and etBoth.
				if(EncryptionType == TSBPGPEncryptionType.etPublicKey ||
					EncryptionType == TSBPGPEncryptionType.etBoth)
					((TElPGPEncryptingStream)Cur).Keyring = FEncryptingKeys;
				
				if(FEncryptionType == TSBPGPEncryptionType.etPassphrase ||
					FEncryptionType == TSBPGPEncryptionType.etBoth)
					((TElPGPEncryptingStream)Cur).Passphrases.Assign(FPassphrases);

				((TElPGPEncryptingStream)Cur).Protection = FProtection;

				((TElPGPEncryptingStream)Cur).Algorithm = FSymmetricKeyAlgorithm;
				((TElPGPEncryptingStream)Cur).PassphraseAlgorithm = FSymmetricKeyAlgorithm;
				((TElPGPEncryptingStream)Cur).IntegrityProtected = ( Mask & 1024 ) != 0;
				if(Prev != null)
					Prev.PassTo = Cur;
				Prev = Cur;

				this.FStreams.Add( (Object)Cur );
			}

			// Armor is always the last stage, so Prev is not advanced after it.
			if( (Mask & 16) > 0)	// Armor
			{
				Cur = new TElPGPArmoringStream();

				( (TElPGPArmoringStream)Cur).Boundary =	this.FArmorBoundary;
				( (TElPGPArmoringStream)Cur).Headers.Assign( FArmorHeaders );

				if(Prev != null)
					Prev.PassTo = Cur;

				this.FStreams.Add( (Object)Cur );
			}
		}

		/// <summary>
		/// Runs the chain built by CreateStreamSequence from SrcStream to DestStream; an empty
		/// chain writes nothing.
		/// </summary>
		protected void ProcessStreamSequence(Stream SrcStream, Stream DestStream)
		{
			int StreamsCount = FStreams.Count;
			if(StreamsCount == 0)
				return;
			
			Stream Stub = null;
			bool FreeStub = false;
			TElPGPSFXMaker SFXMaker = null;
			// Self-extracting output puts a stub in front of the PGP data, and it is refused when
			// armor is on.
			if(this.FSFXEnabled)
			{
				if (FArmor)
				    throw new EElPGPWriterException("Self-extractable files do not support armoring");
				
				GetStubStream(out Stub, out FreeStub);
					
				SFXMaker = new TElPGPSFXMaker(Stub, DestStream);

				SFXMaker.Title = this.FSFXTitle;
				SFXMaker.Copyright = this.FSFXCopyright;
			}
			
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			try
			{
				// The stub is written before any PGP data; Update runs after the chain has written
				// its data.
				if(SFXMaker != null)
					SFXMaker.Execute();
				
				FInputStream = SrcStream;
				FOutputStream = DestStream;

				FReadCache.Stream = SrcStream;
				FWriteCache.Stream = DestStream;
				
				((TElPGPStream)FStreams[0]).FOnRead = new TSBPGPReadEvent(this.StreamRead);
				((TElPGPStream)FStreams[StreamsCount - 1]).FOnWrite = new TSBPGPWriteEvent(this.StreamWrite);
				((TElPGPStream)FStreams[StreamsCount - 1]).FOnFinish = new TNotifyEvent(this.StreamFinish);

				// The chain starts with Process and is then pumped with DataAvailable until
				// StreamFinish sets FFinished; FTotalRead restarts at 0 for the progress reports.
				FFinished = false;
				FTotalRead = 0;
				((TElPGPStream)(FStreams[0])).Process(null, null);
				while(!FFinished)
					((TElPGPStream)(FStreams[0])).DataAvailable();
				
				if(SFXMaker != null)
					SFXMaker.Update();
			}
			finally
			{
				// The caches are detached even on failure, so they never keep the caller's streams
				// after this returns; the stub is freed only when this writer owns it.
				FReadCache.Stream = null;
				FWriteCache.Stream = null;
				
				if (FreeStub)
				{
					FreeAndNil(ref Stub);
				}
				FreeAndNil(ref SFXMaker);
			}
		}

		/// <summary>
		/// First signing pass: digests the input into FHashingPool and can copy it to DestStream. A
		/// Count of 0 means everything from the current position to the end, or, when
		/// UndefInputLength is set, an unknown length (-1) that is read until a read returns 0.
		/// </summary>
		protected void CalculateHash(Stream SrcStream, Stream DestStream = null, long Count = 0)
		{
			byte[] Buffer = null;
			
			if(Count == 0)
			{
				if(FUndefInputLength)
					Count = -1;
				else
					Count = SBStreams.__Global.StreamSize(SrcStream) - SBStreams.__Global.StreamPosition(SrcStream);
			}

			// The pool gets an entry for each signing-capable secret key and subkey, using the
			// hash SelectSignatureHashAlgorithm also picks for the signature, so CreateSignature
			// can find a matching context. Keys are added here whether or not they are enabled.
			FHashingPool.Clear();
			
			for(int I = 0; I <= FSigningKeys.SecretCount - 1; I++)
			{
				if(SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(FSigningKeys.get_SecretKeys(I).PublicKeyAlgorithm))
					FHashingPool.Add( SelectSignatureHashAlgorithm(FSigningKeys.get_SecretKeys(I)), true);

				for(int J = 0; J <= FSigningKeys.get_SecretKeys(I).SubkeyCount - 1; J++)
				{
					if(SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(FSigningKeys.get_SecretKeys(I)[J].PublicKeyAlgorithm))
						FHashingPool.Add( SelectSignatureHashAlgorithm(FSigningKeys.get_SecretKeys(I)[J]), true);
				}
			}

			bool eof = Count < 0;

			FHashingPool.DataIsText = FInputIsText;
			FHashingPool.CompMode = FTextCompatibilityMode;
			FHashingPool.Reset();

			// Reads in 64 KiB chunks. Example: a Count of 150000 reads 65536, 65536 and 18928
			// bytes; Count then reaches 0 and the loop ends.
			SBUtils.__Global.SetLength(ref Buffer, 65536);
			for( ; ; )
			{
				long toRead = eof ? 65536 : SBPGPUtils.__Global.Min64(65536, Count);
				int read = SrcStream.Read(Buffer, 0, (int) toRead);
				FHashingPool.Update( Buffer, 0, read );
				if(DestStream != null)
					DestStream.Write(Buffer, 0, read);
				// A read of 0 ends the loop, also when the stream ends before a known Count.
				if(read == 0)
					break;
				if(!eof)
				{
					Count -= read;
					// A known Count ends the loop even if the stream holds more data.
					if(Count <= 0)
						break;
				}
			}
			
			// The contexts are finalized here so CreateSignature can clone a finished context for
			// each key.
			FHashingPool.NFinalize();
			SBUtils.__Global.ReleaseArray(ref Buffer);
		}

		/// <summary>
		/// Makes one signature for each enabled secret key and each enabled subkey whose algorithm
		/// can sign, using the digests in FHashingPool, so CalculateHash must run first. A null
		/// keyring leaves no signatures; a key that fails to sign throws from CreateSignature,
		/// which stops the whole pass.
		/// </summary>
		protected void CalculateSignatures()
		{
			this.ClearSignatures();
			if( FSigningKeys == null ) return;
			for(int I = 0; I <= FSigningKeys.SecretCount - 1; I++)
			{
				TElPGPSecretKey Key = FSigningKeys.get_SecretKeys(I);
				TElPGPSignature Signature;

				if(SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(Key.PublicKeyAlgorithm) && Key.Enabled)
				{
					Signature = CreateSignature(Key);
					if(Signature != null)
						FSignatures.Add((object) Signature);
				}
				
				for(int J = 0; J <= Key.SubkeyCount - 1; J++)
				{
					TElPGPSecretSubkey SubKey = Key[J];

					if(SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(SubKey.PublicKeyAlgorithm) && SubKey.Enabled)
					{
						Signature = CreateSignature(SubKey);
						if(Signature != null)
							FSignatures.Add((object) Signature);
					}
				}
			}
		}
		
		/// <summary>
		/// Picks the hash for one key's signature. For public key algorithm 17, the configured
		/// HashAlgorithm is used only when it is set and its digest is at least as long as the
		/// key's own hash; otherwise the key's hash is used. Example: a configured 160-bit digest
		/// against a 256-bit key hash gives the key's hash. For other keys, 0 means a default that
		/// depends on UseOldPackets.
		/// </summary>
		protected int SelectSignatureHashAlgorithm(TElPGPCustomSecretKey ForKey)
		{
			if( ForKey.PublicKeyAlgorithm == 17 )
				 return (FHashAlgorithm != 0 && SBUtils.__Global.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(FHashAlgorithm)) >=
					 SBUtils.__Global.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(ForKey.KeyHashAlgorithm))
					 ) ? FHashAlgorithm : ForKey.KeyHashAlgorithm;
			
			return FHashAlgorithm == 0 ? 
				( (this.FUseOldPackets) ? 1 : 2 ) :	FHashAlgorithm ;
		}

		/// <summary>
		/// Asks OnTemporaryStream for a buffer and falls back to a MemoryStream owned by the
		/// writer. FTempStream and FDestroyTempStream record the choice so the finally blocks of
		/// Sign and EncryptAndSign can free or reset it.
		/// </summary>
		protected Stream CreateTemporaryStream()
		{
			Stream result = null;
			FDestroyTempStream = false;
			if(FOnTemporaryStream != null)
				FOnTemporaryStream(this, ref result, ref FDestroyTempStream);
			if(result == null)
			{
				result = new System.IO.MemoryStream();
				FDestroyTempStream = true;
			}
			FTempStream = result;
			return result;
		}


		/// <summary>
		/// Packs the named inputs into one tar archive in a temporary stream, which is rewound to 0
		/// for the caller. SourceStreams may be null or shorter than SourceFileNames: a name with a
		/// non-null stream at the same index is archived from that stream, and every other name is
		/// opened as a file. DisposeStream tells the caller whether it must free the result.
		/// </summary>
		protected Stream PackFilesToTar(TElStringList SourceFileNames, ArrayList SourceStreams, out bool DisposeStream)
		{
			Stream inputStream = null;
			Stream result = null;
			TElCustomFileSystemAdapter fsa = CurrentFSAdapter();

			// Every stream needs a name, so a null name list is refused, and so are more streams
			// than names.
			if (SourceFileNames == null || 
				(SourceStreams != null && SourceStreams.Count > SourceFileNames.Count))
			{
				throw new EElPGPWriterException("All input streams must have corresponding names");
			}

			DisposeStream = false;
			if(FOnTemporaryStream != null)
				FOnTemporaryStream(this, ref result, ref DisposeStream);
			if(result == null)
			{
				result = new System.IO.MemoryStream();
				DisposeStream = true;
			}
			TElTarWriterLow TarWriter = new TElTarWriterLow(result);
			
			try
			{
				for (int I = 0; I <= SourceFileNames.Count - 1; I++)
				{
					if (SourceStreams != null && I < SourceStreams.Count && SourceStreams[I] != null)
					{
						string fname;
						// Only entries given as streams follow PreserveFilePaths; files opened
						// here are always stored under their bare file name.
						if (PreserveFilePaths)
							fname = SourceFileNames[I];
						else
							fname = SBStrUtils.__Global.SBExtractFileName(SourceFileNames[I]);
						TarWriter.AddFile(SourceStreams[I] as System.IO.Stream,
							fname, SBUtils.__Global.UTCNow(), 0);
					}
					else
					{
						try
						{
							int ec;
							ec = fsa.GetFileStream(SourceFileNames[I], 1u /* source */, 
								TSBFileShareMode.ssmDenyWrite, ref inputStream);
							if (ec != 0) SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ec, SourceFileNames[I]);

							try
							{
								TarWriter.AddFile(inputStream, 
									SBStrUtils.__Global.SBExtractFileName(SourceFileNames[I]), SBUtils.__Global.UTCNow(), 0);
							}
							finally
							{
								FreeAndNil(ref inputStream);
							}
						}
						catch (Exception E)
						{
							// DefaultExceptionHandler decides whether the original exception
							// propagates; otherwise it is replaced by an error that names the
							// file.
							if(SBUtils.__Global.DefaultExceptionHandler(E))
								throw;
							else
								throw new EElPGPWriterException("Failed to open " + SourceFileNames[I]);
						}
					}
				}
			}
			finally
			{
				// The tar writer is flushed and freed even when adding an entry fails.
				TarWriter.Flush();
				FreeAndNil(ref TarWriter);
			}
			SBStreams.__Global.SetStreamPosition(result, 0);
			return result;
		}

		/// <summary>
		/// An adapter set by the caller takes precedence over the disk adapter created in the
		/// constructor.
		/// </summary>
		protected TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			return FFileSystemAdapter == null ? FDefaultFSAdapter : FFileSystemAdapter;
		}

		/// <summary>
		/// Lets typed variables use the object-typed FreeAndNil helper: the reference goes through
		/// an object variable, and whatever the helper leaves there is written back.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T) Temp;
		}


		/// <summary>
		/// Sets the defaults. A HashAlgorithm of 0 defers to the defaults in CreateStreamSequence
		/// and SelectSignatureHashAlgorithm.
		/// </summary>
		public TElPGPWriter(System.ComponentModel.Component AOwner) : base()
		{
			if(FAssembly == null)
				FAssembly = Assembly.GetCallingAssembly();
			FStreams = new TSBDisposableObjectList();
			FArmorHeaders = new TElStringList();
			FPassphrases = new TElStringList();
			FProtection = TSBPGPProtectionType.ptNormal;
			FHashAlgorithm = 0;
			FSymmetricKeyAlgorithm = 3;
			FSignBufferingMethod = TSBPGPSignBufferingMethod.sbmRewind;
			FHashingPool = new TElPGPHashingPool();
			FTempStream = null;
			FEncryptionType = TSBPGPEncryptionType.etPublicKey;
			FSignatures = new TSBDisposableObjectList();
			FUseNewFeatures = true;
			FUseOldPackets = false;
			FInputIsText = false;
			FTextCompatibilityMode = true;
			FUndefInputLength = false;
			FCompressionLevel = 9;
			FCompressionAlgorithm = 1;

			
			FFileSystemAdapter = null;
			
			FDefaultFSAdapter = new TElDiskFileSystemAdapter();
			
			FReadCache = new TElReadCachingStream();
			FWriteCache = new TElWriteCachingStream();
		}
		
		/// <summary>
		/// When this constructor chains to the other one, the caller seen there is this class's own
		/// assembly, so FAssembly is set again to this constructor's caller.
		/// </summary>
		public TElPGPWriter() : this(null)
		{
			FAssembly = Assembly.GetCallingAssembly();
		}

		/// <summary>
		/// Frees everything the writer created. The input, output and temporary stream fields are
		/// only cleared, since those streams belong to the caller or were already released by the
		/// operations.
		/// </summary>
		public override void Destroy()
		{
			this.ClearStreams();
			this.ClearSignatures();
			FreeAndNil(ref FSignatures);
			FreeAndNil(ref FHashingPool);
			FreeAndNil(ref FStreams);
			FreeAndNil(ref FArmorHeaders);
			FreeAndNil(ref FPassphrases);
			FreeAndNil(ref FDefaultFSAdapter);
			FreeAndNil(ref FReadCache);
			FreeAndNil(ref FWriteCache);			
			SBUtils.__Global.ReleaseString(ref FArmorBoundary);
			SBUtils.__Global.ReleaseString(ref FFilename);
			FInputStream = null;
			FOutputStream = null;
			FTempStream = null;
			// The file system adapter set by the caller belongs to the caller, so it is only
			// released here; the default adapter is freed above.
			FFileSystemAdapter = null;
			base.Destroy();
		}

		/// <summary>
		/// Opens the source for reading with writes denied and the destination exclusively. If the
		/// destination fails to open, the source is freed before the error is raised. Both streams
		/// are freed after Encrypt, also on failure.
		/// </summary>
		public void EncryptFile(string ASourceFile,	string ADestFile)
		{
			Stream InputStream = null;
			Stream OutputStream = null;
			TElCustomFileSystemAdapter fsa = CurrentFSAdapter();

			int ec = fsa.GetFileStream(ASourceFile, 
				1u /* source */, TSBFileShareMode.ssmDenyWrite, ref InputStream);
			if (ec != 0) SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ec, ASourceFile);
			ec = fsa.GetFileStream(ADestFile, 
				4u /* sink */, TSBFileShareMode.ssmExclusive, ref OutputStream);
			if (ec != 0)
			{
				FreeAndNil(ref InputStream);
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ec, ADestFile);
			}

			try
			{
				this.Encrypt(InputStream, OutputStream);
			}
			finally
			{
				FreeAndNil(ref InputStream);
				FreeAndNil(ref OutputStream);
			}
		}

		/// <summary>
		/// Same opening and cleanup as EncryptFile, around Sign; Detached is passed through.
		/// </summary>
		public void SignFile(string ASourceFile, string ADestFile, bool Detached = false)
		{
			Stream InputStream = null;
			Stream OutputStream = null;
			TElCustomFileSystemAdapter fsa = CurrentFSAdapter();
			
			int ec = fsa.GetFileStream(ASourceFile, 
				1u /* source */, TSBFileShareMode.ssmDenyWrite, 
				ref InputStream);
			if (ec != 0) SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ec, ASourceFile);
			ec = fsa.GetFileStream(ADestFile, 
				4u /* sink */, TSBFileShareMode.ssmExclusive, 
				ref OutputStream);
			if (ec != 0)
			{
				FreeAndNil(ref InputStream);
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ec, ADestFile);
			}

			try
			{
				this.Sign(InputStream, OutputStream, Detached);
			}
			finally
			{
				FreeAndNil(ref InputStream);
				FreeAndNil(ref OutputStream);
			}
		}

		/// <summary>
		/// Same opening and cleanup as EncryptFile, around EncryptAndSign.
		/// </summary>
		public void EncryptAndSignFile(	string ASourceFile, 
										string ADestFile)
		{
			Stream InputStream = null;
			Stream OutputStream = null;
			TElCustomFileSystemAdapter fsa = CurrentFSAdapter();

			int ec = fsa.GetFileStream(ASourceFile, 
				1u /* source */, TSBFileShareMode.ssmDenyWrite, 
				ref InputStream);
			if (ec != 0) SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ec, ASourceFile);
			ec = fsa.GetFileStream(ADestFile, 
				4u /* sink */, TSBFileShareMode.ssmExclusive, 
				ref OutputStream);
			if (ec != 0)
			{
				FreeAndNil(ref InputStream);
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ec, ADestFile);
			}

			try
			{
				this.EncryptAndSign(InputStream, OutputStream);
			}
			finally
			{
				FreeAndNil(ref InputStream);
				FreeAndNil(ref OutputStream);
			}
		}

		/// <summary>
		/// Same opening and cleanup as EncryptFile, around ClearTextSign.
		/// </summary>
		public void ClearTextSignFile(	string ASourceFile, 
										string ADestFile)
		{
			Stream InputStream = null;
			Stream OutputStream = null;
			TElCustomFileSystemAdapter fsa = CurrentFSAdapter();
			
			int ec = fsa.GetFileStream(ASourceFile, 
				1u /* source */, TSBFileShareMode.ssmDenyWrite, 
				ref InputStream);
			if (ec != 0) SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ec, ASourceFile);
			ec = fsa.GetFileStream(ADestFile, 
				4u /* sink */, TSBFileShareMode.ssmExclusive, 
				ref OutputStream);
			if (ec != 0)
			{
				FreeAndNil(ref InputStream);
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ec, ADestFile);
			}

			try
			{
				this.ClearTextSign(InputStream, OutputStream);
			}
			finally
			{
				FreeAndNil(ref InputStream);
				FreeAndNil(ref OutputStream);
			}
		}

		/// <summary>
		/// Builds the mask from envelope and encrypt, adds compression, integrity protection and
		/// armor as configured, sets the length StreamRead will consume, then builds and runs the
		/// chain. A blank ArmorBoundary becomes "PGP MESSAGE" and keeps that value afterwards.
		/// </summary>
		public void Encrypt(Stream ASourceStream, Stream ADestStream, long Count = 0)
		{
			uint Mask;
			SBUtils.__Global.CheckLicenseKey(11); 
			if (!SBUtils.__Global.SwSPackageIncluded(2)) throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (SBUtils.__Global.GetTimeLen() != 1u) 
			    SBPGPUtils.__Global.TickCounter();
			Mask = 1/* Envelope */ | 4 /* Encrypt */;

			if (FCompress)
				Mask |= 2; /* Compression */
			if (FUseNewFeatures)
				Mask |= 1024; /* Integrity protection */

			if (FArmor)
			{
				Mask |= 16; /* Armor */
				if ((SBStrUtils.__Global.StringTrim(FArmorBoundary) ?? "").Length == 0)
					FArmorBoundary = "PGP MESSAGE";
			}

			// A Count of 0 means the rest of the stream: size 1000 at position 200 gives
			// FBytesLeft 800. UndefInputLength gives -1 instead, so StreamRead reads until the
			// source runs out.
			if(Count == 0)
			{
				if(FUndefInputLength)
					FBytesLeft = -1;
				else
					FBytesLeft = SBStreams.__Global.StreamSize(ASourceStream) - SBStreams.__Global.StreamPosition(ASourceStream);
			}
			else
				FBytesLeft = Count;

			this.CreateStreamSequence(Mask);
			this.ProcessStreamSequence(ASourceStream, ADestStream);
		}

		/// <summary>
		/// Attached signing reads the input twice: the first pass hashes and signs, and the second
		/// writes the envelope with the signatures. Detached signing writes only the signatures.
		/// SigningKeys is required.
		/// </summary>
		public void Sign(
			Stream ASourceStream, 
			Stream ADestStream,
			bool Detached = false,
			long Count = 0)
		{
			SBUtils.__Global.CheckLicenseKey(11); 
			if (!SBUtils.__Global.SwSPackageIncluded(2)) throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if(FSigningKeys == null)
				throw new EElPGPWriterException("Keyring property is not assigned");
			if (SBUtils.__Global.GetTimeLen() != 1u) 
			    SBPGPUtils.__Global.TickCounter();
			try
			{
				if(!Detached)
				{
					Stream SourceStream;
					long SourceInitialPos;

					// With sbmBuffer the input is copied into a temporary stream while it is
					// hashed, and the second pass reads that copy; otherwise the source itself is
					// seeked back to where it started.
					if(FSignBufferingMethod == TSBPGPSignBufferingMethod.sbmBuffer)
					{
						SourceStream = CreateTemporaryStream();
						SourceInitialPos = SBStreams.__Global.StreamPosition(SourceStream);
					}
					else
					{
						SourceStream = null;
						SourceInitialPos = SBStreams.__Global.StreamPosition(ASourceStream);
					}
					
					this.CalculateHash(ASourceStream, SourceStream, Count);
					this.CalculateSignatures();

					Stream PostSource = (FSignBufferingMethod == TSBPGPSignBufferingMethod.sbmBuffer) ? SourceStream : ASourceStream;
					SBStreams.__Global.SetStreamPosition(PostSource, SourceInitialPos);

					// The length is measured on the stream the second pass reads, after it has
					// been rewound.
					if(Count == 0)
					{
						if(FUndefInputLength)
							FBytesLeft = -1;
						else
							FBytesLeft = SBStreams.__Global.StreamSize(PostSource) - SBStreams.__Global.StreamPosition(PostSource);
					}
					else
						FBytesLeft = Count;

					// Bit 8 makes the envelope carry the signatures just made; no encryption stage
					// is built.
					uint Mask = 1/* Envelope Mask*/ | 8 /* Sign Mask */;

					if (this.FCompress)
						Mask |= 2; /* Compression */

					if (this.FArmor) 
					{
						Mask |= 16; /* Armor */
						if ((SBStrUtils.__Global.StringTrim(FArmorBoundary) ?? "").Length == 0)
							FArmorBoundary = "PGP MESSAGE";
					}

					this.CreateStreamSequence(Mask);
					this.ProcessStreamSequence(PostSource, ADestStream);
				}
				else
				{
					// Detached signing needs at least one signature, since nothing else is
					// written.
					this.CalculateHash(ASourceStream, null, Count);
					this.CalculateSignatures();

					if(FSignatures.Count == 0)
						throw new EElPGPWriterException("No secret keys");
					
					// With armor, the serialized signatures are staged in a MemoryStream owned by
					// the writer and run through an armor-only chain under "PGP SIGNATURE";
					// without armor they go straight to the destination.
					if(FArmor)
					{
						if ((SBStrUtils.__Global.StringTrim(FArmorBoundary) ?? "").Length == 0)
							FArmorBoundary = "PGP SIGNATURE";

						this.CreateStreamSequence(16);
						
						FTempStream = new System.IO.MemoryStream();
						FDestroyTempStream = true;
						for(int I = 0; I <= FSignatures.Count - 1; I++)
							((TElPGPSignature)(FSignatures[I])).SaveToStream(FTempStream);

						SBStreams.__Global.SetStreamPosition(FTempStream, 0);
						FBytesLeft = SBStreams.__Global.StreamSize(FTempStream);
						
						this.ProcessStreamSequence(FTempStream, ADestStream);
					}
					else
					{
						for(int I = 0; I <= FSignatures.Count - 1; I++)
							((TElPGPSignature)(FSignatures[I])).SaveToStream(ADestStream);
					}
				}
			}
			finally
			{
				// A temporary stream owned by the writer is freed; one supplied by
				// OnTemporaryStream is emptied and rewound so its owner can reuse it. Signatures
				// are released after every call.
				if(FTempStream != null)
				{
					if(FDestroyTempStream)
					{
						FreeAndNil(ref FTempStream);
					}
					else
					{
						FTempStream.SetLength(0);
						FTempStream.Position = 0;
					}
				}
				this.ClearSignatures();
			}
		}

		/// <summary>
		/// Works like attached Sign, with an added encryption stage and integrity protection when
		/// UseNewFeatures is set. The length is computed once, before hashing, and passed to
		/// CalculateHash, so the hash and the envelope cover the same number of bytes.
		/// </summary>
		public void EncryptAndSign(
			Stream ASourceStream, 
			Stream ADestStream,
			long Count = 0)
		{
			SBUtils.__Global.CheckLicenseKey(11); 
			if (!SBUtils.__Global.SwSPackageIncluded(2)) throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if(FSigningKeys == null)
				throw new EElPGPWriterException("Keyring property is not assigned");
			if (SBUtils.__Global.GetTimeLen() != 1u) 
			    SBPGPUtils.__Global.TickCounter();
			if(Count == 0)
			{
				if(FUndefInputLength)
					FBytesLeft = -1;
				else
					FBytesLeft = SBStreams.__Global.StreamSize(ASourceStream) - SBStreams.__Global.StreamPosition(ASourceStream);
			}
			else
				FBytesLeft = Count;
			
			try
			{
				Stream SourceStream;
				long SourceInitialPos;
				
				if(FSignBufferingMethod == TSBPGPSignBufferingMethod.sbmBuffer)
				{
					SourceStream = CreateTemporaryStream();
					SourceInitialPos = SourceStream.Position;
				}
				else
				{
					SourceStream = null;
					SourceInitialPos = SBStreams.__Global.StreamPosition(ASourceStream);
				}
				
				this.CalculateHash(ASourceStream, SourceStream, FBytesLeft);
				this.CalculateSignatures();

				Stream PostSource = (FSignBufferingMethod == TSBPGPSignBufferingMethod.sbmBuffer) ? 
					SourceStream : ASourceStream;
				SBStreams.__Global.SetStreamPosition(PostSource, SourceInitialPos);

				uint Mask = 1/* Envelope Mask*/ | 8 /* Sign Mask */ | 4; /* Encrypt */
				if(FUseNewFeatures)
					Mask |= 1024; /* Integrity protection */
				if(FCompress) 
					Mask |= 2; /* Compression */
				if (FArmor)
				{
					Mask |= 16; /* Armor */
					if ((SBStrUtils.__Global.StringTrim(FArmorBoundary) ?? "").Length == 0)
						FArmorBoundary = "PGP MESSAGE";
				}
				this.CreateStreamSequence(Mask);
				this.ProcessStreamSequence(PostSource, ADestStream);
			}
			finally
			{
				if(FTempStream != null)
				{
					if(FDestroyTempStream)
					{
						FreeAndNil(ref FTempStream);
					}
					else
					{
						FTempStream.SetLength(0);
						FTempStream.Position = 0;
					}
				}
				this.ClearSignatures();
			}
		}

		/// <summary>
		/// Clear-text signing uses bit 32 alone, so the single signing stream from
		/// CreateStreamSequence does the hashing and signing itself; CalculateHash and
		/// CalculateSignatures are not called here.
		/// </summary>
		public void ClearTextSign(
			Stream ASourceStream, 
			Stream ADestStream,
			long Count = 0)
		{
			SBUtils.__Global.CheckLicenseKey(11); 
			if (!SBUtils.__Global.SwSPackageIncluded(2)) throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (SBUtils.__Global.GetTimeLen() != 1u) 
			    SBPGPUtils.__Global.TickCounter();
			if(Count == 0)
			{
				if(FUndefInputLength)
					FBytesLeft = -1;
				else
					FBytesLeft = SBStreams.__Global.StreamSize(ASourceStream) - SBStreams.__Global.StreamPosition(ASourceStream);
			}
			else
				FBytesLeft = Count;
				
			this.CreateStreamSequence(32);
			this.ProcessStreamSequence(ASourceStream, ADestStream);
		}

		/// <summary>
		/// Tars the inputs, then encrypts the archive into ADestStream or, when that is null, into
		/// ADestFileName opened through the adapter. Filename is set to the destination's name with
		/// a .tar extension and restored after Encrypt returns. ADestFileName is required even when
		/// a stream is given.
		/// </summary>
		public void EncryptFiles(
			TElStringList SourceFileNames, 
			ArrayList SourceStreams, 
			string ADestFileName, 
			Stream ADestStream)
		{
			Stream InputStream = null;
			TElCustomFileSystemAdapter fsa = CurrentFSAdapter();

			if(SBStrUtils.__Global.StringIsEmpty(ADestFileName))
				throw new EElPGPWriterException("The output stream must have some name");

			bool dispose;
			Stream InitialInputStream = PackFilesToTar(SourceFileNames, SourceStreams, out dispose);
			try
			{
				string os_fname;
				if (ADestStream != null)
				{
					InputStream = ADestStream;
					os_fname = ADestFileName;
				}
				else
				{
					int ec;
					ec = fsa.GetFileStream(ADestFileName, 
						4u /* sink */, TSBFileShareMode.ssmDenyWrite, 
						ref InputStream);
					if (ec != 0) SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ec, ADestFileName);

					os_fname = SBStrUtils.__Global.SBExtractFileName(ADestFileName);
				}
				try
				{
					string OriginalOutputFilename = FFilename;
					FFilename = SBStrUtils.__Global.ReplaceExt(os_fname, ".tar");
					Encrypt(InitialInputStream, InputStream);
					FFilename = OriginalOutputFilename;
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref os_fname);
					// Only a stream opened here is freed; a caller's ADestStream stays open.
					if (ADestStream == null)
					{
						FreeAndNil(ref InputStream);
					}
				}
			}
			finally
			{
				// The tar buffer is freed only when PackFilesToTar reported that the writer owns
				// it.
				if (dispose)
				{
					FreeAndNil(ref InitialInputStream);
				}
			}
		}


		/// <summary>
		/// Follows EncryptFiles but signs the archive with attached Sign. When ADestStream is null,
		/// the output file is created directly with FileStream in Create mode, which replaces any
		/// existing file, instead of going through the adapter.
		/// </summary>
		public void SignFiles(
			TElStringList SourceFileNames, 
			ArrayList SourceStreams, 
			string ADestFileName, 
			Stream ADestStream)
		{
			if(SBStrUtils.__Global.StringIsEmpty(ADestFileName))
				throw new EElPGPWriterException("The output stream must have some name");

			bool dispose;
			Stream InitialInputStream = PackFilesToTar(SourceFileNames, SourceStreams, out dispose);
			try
			{
				Stream OutputStream;
				string os_fname;
				if (ADestStream != null)
				{
					OutputStream = ADestStream;
					os_fname = ADestFileName;
				}
				else
				{
					OutputStream = new FileStream(ADestFileName, FileMode.Create); 
					os_fname = SBStrUtils.__Global.SBExtractFileName(ADestFileName);
				}
				try
				{
					string OriginalOutputFilename = FFilename;
					FFilename = SBStrUtils.__Global.ReplaceExt(os_fname, ".tar");
					Sign(InitialInputStream, OutputStream, false);
					FFilename = OriginalOutputFilename;
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref os_fname);
					if (ADestStream == null)
						FreeAndNil(ref OutputStream);
				}
			}
			finally
			{
				if (dispose)
				{
					FreeAndNil(ref InitialInputStream);
				}
			}
		}

		/// <summary>
		/// Follows SignFiles, with EncryptAndSign in place of Sign.
		/// </summary>
		public void EncryptAndSignFiles(
			TElStringList SourceFileNames, 
			ArrayList SourceStreams, 
			string ADestFileName, 
			Stream ADestStream)
		{
			if(SBStrUtils.__Global.StringIsEmpty(ADestFileName))
				throw new EElPGPWriterException("The output stream must have some name");

			bool dispose;
			Stream InitialInputStream = PackFilesToTar(SourceFileNames, SourceStreams, out dispose);
			try
			{
				Stream OutputStream;
				string os_fname;
				if (ADestStream != null)
				{
					OutputStream = ADestStream;
					os_fname = ADestFileName;
				}
				else
				{
					OutputStream = new FileStream(ADestFileName, FileMode.Create);
					os_fname = SBStrUtils.__Global.SBExtractFileName(ADestFileName);
				}
				try
				{
					string OriginalOutputFilename = FFilename;
					FFilename = SBStrUtils.__Global.ReplaceExt(os_fname, ".tar");
					EncryptAndSign(InitialInputStream, OutputStream);
					FFilename = OriginalOutputFilename;
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref os_fname);
					if (ADestStream == null)
						FreeAndNil(ref OutputStream);
				}
			}
			finally
			{
				if (dispose)
				{
					FreeAndNil(ref InitialInputStream);
				}
			}
		}


		/// <summary>
		/// Passed to the enveloping stream together with Filename.
		/// </summary>
		public System.DateTime Timestamp
		{
			get { return FTimestamp; }
			set { FTimestamp = value;}
		}

		public bool Armor
		{
			get { return FArmor; }
			set { FArmor = value;}
		}

		public TSBPGPEncryptionType EncryptionType
		{
			get { return FEncryptionType; }
			set { FEncryptionType = value;}
		}

		public bool Compress
		{
			get { return FCompress; }
			set { FCompress = value;}
		}

		/// <summary>
		/// Passed to the compressing stream, which is built only when Compress is on.
		/// </summary>
		public int CompressionAlgorithm
		{
			get { return FCompressionAlgorithm; }
			set { FCompressionAlgorithm = value;}
		}


		public int CompressionLevel
		{
			get { return FCompressionLevel; }
			set { this.SetCompressionLevel(value); }
		}

		/// <summary>
		/// A blank value is replaced during an operation with "PGP MESSAGE", or with "PGP
		/// SIGNATURE" for armored detached signatures, and the replacement stays set afterwards.
		/// </summary>
		public string ArmorBoundary
		{
			get { return FArmorBoundary; }
			set { FArmorBoundary = value;}
		}

		/// <summary>
		/// Assigned to the headers of the signing and armoring streams each time a chain is built.
		/// </summary>
		public TElStringList ArmorHeaders { get { return FArmorHeaders; } }

		/// <summary>
		/// EncryptFiles, SignFiles and EncryptAndSignFiles replace this with the tar name while
		/// they run.
		/// </summary>
		public string Filename
		{
			get { return FFilename; }
			set { FFilename = value;}
		}

		public TElPGPKeyring SigningKeys
		{
			get { return FSigningKeys; }
			set { this.SetSigningKeys(value);}
		}
		
		public TElPGPKeyring EncryptingKeys
		{
			get { return FEncryptingKeys; }
			set { this.SetEncryptingKeys(value);}
		}

		/// <summary>
		/// 0 leaves the choice to the per-key and default rules in SelectSignatureHashAlgorithm and
		/// CreateStreamSequence.
		/// </summary>
		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		/// <summary>
		/// Used only when EncryptionType is etPassphrase or etBoth.
		/// </summary>
		public TElStringList Passphrases { get { return FPassphrases; } }
		
		/// <summary>
		/// Returns the key's stored passphrase when it is already valid; otherwise it asks
		/// OnKeyPassphrase and succeeds unless the handler cancels. With no handler it fails.
		/// </summary>
		private bool PassphraseRequested(TElPGPCustomSecretKey Key, ref String Pass)
		{
			if(Key.PassphraseValid())
			{
				Pass = Key.Passphrase;
				return true;
			}

			if(FOnKeyPassphrase != null)
			{
				bool Cancel = false;
				FOnKeyPassphrase(this, Key, ref Pass, ref Cancel);
				return !Cancel;
			}

			return false;
		}

		/// <summary>
		/// Fills the fields both branches of CreateSignature share; the hash chosen here may be
		/// replaced when FHashingPool has no context for it.
		/// </summary>
		private void InitializeSignature(TElPGPSignature Signature, TElPGPCustomSecretKey Key)
		{
			Signature.UseOldPackets = FUseOldPackets;
			Signature.HashAlgorithm = this.SelectSignatureHashAlgorithm(Key);
			Signature.Version = 3; /* Constant by PGP specification */
			Signature.CreationTime = SBPGPUtils.__Global.UTCTime();
		}

		/// <summary>
		/// Signs the hashed input with one key; TextMode is 1 for text input and 0 for binary. A
		/// protected key loops: it gets a passphrase, tries to sign, and asks again when signing
		/// throws EElPGPUserException, while a refused or cancelled passphrase ends the loop in
		/// failure. On failure the signature is freed and an exception is thrown.
		/// </summary>
		private TElPGPSignature CreateSignature(TElPGPCustomSecretKey Key)
		{
			String Pass = null;
			byte TextMode;

			TElPGPSignature result = new TElPGPSignature();

			if(FInputIsText)
				TextMode = 0x01;
			else
				TextMode = 0x00;

			bool SignSuccess;
			int hashidx;
			
			if(Key.Protection != SBPGPConstants.TSBPGPProtectionType.ptNone)
			{
				while(true)
				{
					if(!PassphraseRequested(Key, ref Pass))
					{
						SignSuccess = false;
						break;
					}
					SignSuccess = true;
					try
					{
						Key.Passphrase = Pass;
						InitializeSignature(result, Key);

						// When the pool has no context for the chosen hash, the first context is
						// used and the signature's hash algorithm is rewritten to match it, so the
						// recorded algorithm agrees with the digest.
						hashidx = FHashingPool.GetContextByAlgorithm(result.HashAlgorithm);
						if (hashidx < 0)
						{
							hashidx = 0;
							result.HashAlgorithm = SBPGPUtils.__Global.TranslateMDAlgorithmToPGP(FHashingPool[0].Algorithm);
						}
						// The clone leaves the pool's context untouched for other keys that use
						// the same hash.
						TElHashFunction HashContext = FHashingPool[hashidx].Clone();
						Key.Sign(HashContext, result, TextMode);
					}
					catch(EElPGPUserException)
					{
						SignSuccess = false;
					}
					if(SignSuccess)
						break;
				}
				SBUtils.__Global.ReleaseString(ref Pass);
			}
			else
			{
				SignSuccess = true;
				try
				{
					InitializeSignature(result, Key);

					hashidx = FHashingPool.GetContextByAlgorithm(result.HashAlgorithm);
					if (hashidx < 0)
					{
						hashidx = 0;
						result.HashAlgorithm = SBPGPUtils.__Global.TranslateMDAlgorithmToPGP(FHashingPool[0].Algorithm);
					}
					TElHashFunction HashContext = FHashingPool[hashidx].Clone();
					Key.Sign(HashContext, result, TextMode);
				}
				catch(Exception E)
				{
					// Unprotected keys get no retry; DefaultExceptionHandler decides whether an
					// error propagates as it is or becomes the signing failure below.
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
					else
						SignSuccess = false;
				}
			}

			if(!SignSuccess)
			{
				FreeAndNil(ref result);
				throw new EElPGPWriterException("Signing failed (secret key mismatch/passphrase not provided?)");
			}

			return result;
		}
		
		/// <summary>
		/// Passed to the encrypting stream.
		/// </summary>
		public TSBPGPProtectionType Protection
		{
			get { return FProtection; }
			set { FProtection = value; }
		}

		/// <summary>
		/// 0 drops the encryption stage in CreateStreamSequence; the same value is also used as the
		/// passphrase algorithm.
		/// </summary>
		public int SymmetricKeyAlgorithm
		{
			get { return FSymmetricKeyAlgorithm; }
			set { FSymmetricKeyAlgorithm = value; }
		}

		/// <summary>
		/// sbmRewind, the default, seeks the source back for the second signing pass; sbmBuffer
		/// copies it into a temporary stream instead.
		/// </summary>
		public TSBPGPSignBufferingMethod SignBufferingMethod
		{
			get { return FSignBufferingMethod; }
			set { FSignBufferingMethod = value; }
		}

		/// <summary>
		/// Applied to every stage of the chain except armor and to each signature; it also changes
		/// the default hash in SelectSignatureHashAlgorithm.
		/// </summary>
		public bool UseOldPackets
		{
			get { return this.FUseOldPackets; }
			set { this.FUseOldPackets = value; }
		}

		/// <summary>
		/// Turns on integrity protection when encrypting and one-pass signatures in the envelope.
		/// </summary>
		public bool UseNewFeatures
		{
			get { return this.FUseNewFeatures; }
			set { FUseNewFeatures = value; }
		}

		/// <summary>
		/// Sets text mode on the envelope, on the hashing pool and on each signature.
		/// </summary>
		public bool InputIsText { get { return FInputIsText; } set { FInputIsText = value; } }

		/// <summary>
		/// Passed to the hashing pool as CompMode.
		/// </summary>
		public bool TextCompatibilityMode
		{
			get { return FTextCompatibilityMode; }
			set { FTextCompatibilityMode = value; }
		}

		/// <summary>
		/// Makes the length -1, so input is read until it runs out instead of by its measured size.
		/// </summary>
		public bool UndefInputLength { get { return FUndefInputLength; } set { FUndefInputLength = value; } }

		/// <summary>
		/// Copyright to be displayed on the self-extractable file's UI
		/// </summary>
		public string SFXCopyright
		{
			get { return FSFXCopyright; }
			set { FSFXCopyright = value; }
		}

		/// <summary>
		/// Enables writing self-extractable PGP output. Use <see cref="SFXTitle"/> and 
		/// <see cref="SFXCopyright"/> to add information to the self-extractable.
		/// </summary>
		[DefaultValue(false)]
		public bool SFXEnabled
		{
			get { return FSFXEnabled; }
			set { FSFXEnabled = value; }
		}

		/// <summary>
		/// Title to be displayed on the self-extractable file's UI
		/// </summary>
		public string SFXTitle
		{
			get { return FSFXTitle; }
			set { FSFXTitle = value; }
		}

		/// <summary>
		/// A file path for ssFile, or "base:entry" for ssResource; not read for ssStream.
		/// </summary>
		public string StubName
		{
			get { return FStubName; }
			set { FStubName = value; }
		}

		[DefaultValue(TSBPGPStubSource.ssStream)]
		public TSBPGPStubSource StubSource
		{
			get { return FStubSource; }
			set { FStubSource = value; }
		}
		
		// Specifies the OnGetStubStream event handler, which provides
		// the stream containing a template for the UI of a self-extractable
		// file archive.
		public event TSBPGPGetStubStreamEvent OnGetStubStream
		{
			add { FOnGetStubStream = (TSBPGPGetStubStreamEvent)Delegate.Combine(FOnGetStubStream, value); }
			remove { FOnGetStubStream = (TSBPGPGetStubStreamEvent)Delegate.Remove(FOnGetStubStream, value); }
		}

		// Occurs when a secret key is required, and the passphrase IS NOT provided
		public event TSBPGPKeyPassphraseEvent OnKeyPassphrase
		{
			add { FOnKeyPassphrase = (TSBPGPKeyPassphraseEvent)Delegate.Combine(FOnKeyPassphrase,
						value); }
			remove { FOnKeyPassphrase = (TSBPGPKeyPassphraseEvent)Delegate.Remove(FOnKeyPassphrase,
						value); }
		}

		// This event occurs periodically while the data is being processed and passes
		// the number of bytes processed so far and the total number of bytes to be processed.
		// This can serve to provide progress indication to the user based on the processed bytes.
		public event TSBPGPProgressEvent OnProgress
		{
			add { FOnProgress = (TSBPGPProgressEvent)Delegate.Combine(FOnProgress, value); }
			remove { FOnProgress = (TSBPGPProgressEvent)Delegate.Remove(FOnProgress, value); }
		}

		/// <summary>
		/// Consulted for buffers by CreateTemporaryStream, PackFilesToTar and the enveloping,
		/// compressing and encrypting streams; the handler's flag says whether the writer frees the
		/// stream it returns.
		/// </summary>
		public event TSBPGPTemporaryStreamEvent OnTemporaryStream
		{
			add { FOnTemporaryStream = (TSBPGPTemporaryStreamEvent)Delegate.Combine(FOnTemporaryStream, value); }
			remove { FOnTemporaryStream = (TSBPGPTemporaryStreamEvent)Delegate.Remove(FOnTemporaryStream, value); }
		}

		/// <summary>
		/// Affects only the entries that PackFilesToTar receives as streams.
		/// </summary>
		public bool PreserveFilePaths
		{
			get { return FPreserveFilePaths; }
			set { FPreserveFilePaths = value; }
		}

		/// <summary>
		/// Null falls back to the disk adapter; the writer never frees an adapter set here.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter { 
			get { return FFileSystemAdapter; }
			set { SetFileSystemAdapter(value); }
		}
		
		/// <summary>
		/// Only stores the reference; Destroy does not free the keyring.
		/// </summary>
		protected void SetSigningKeys(TElPGPKeyring Value)
		{
			if(FSigningKeys != Value)
			{
				FSigningKeys = Value;
			}
		}
		
		protected void SetEncryptingKeys(TElPGPKeyring Value)
		{
			if(FEncryptingKeys != Value)
			{
				FEncryptingKeys = Value;
			}	
		}

		protected void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}

		// variables

		protected bool FArmor;
		
		protected TElPGPKeyring FSigningKeys;
		
		protected TElPGPKeyring FEncryptingKeys;
		
		protected TSBPGPEncryptionType FEncryptionType;

		protected bool FCompress;

		protected int FCompressionAlgorithm;

		protected TSBPGPKeyPassphraseEvent FOnKeyPassphrase;
		
		protected TSBPGPProgressEvent FOnProgress;

		protected TSBPGPTemporaryStreamEvent FOnTemporaryStream;

		protected string FArmorBoundary;

		protected string FFilename;

		protected TElStringList FArmorHeaders;

		protected TElStringList FPassphrases;

		protected DateTime FTimestamp;

		protected TSBPGPProtectionType FProtection;
		
		protected string FSFXCopyright;

		protected bool FSFXEnabled;

		protected string FSFXTitle;

		protected string FStubName;

		protected TSBPGPStubSource FStubSource;

		protected TSBPGPGetStubStreamEvent FOnGetStubStream;

		/// <summary>
		/// Source of the current chain, which StreamRead uses for the progress position and size.
		/// </summary>
		protected Stream FInputStream;

		protected Stream FOutputStream;

		/// <summary>
		/// Temporary buffer of the current signing operation; FDestroyTempStream says whether the
		/// writer frees it or only empties it.
		/// </summary>
		protected Stream FTempStream;

		protected bool FDestroyTempStream;

		/// <summary>
		/// Set by StreamFinish, and stops the pumping loop in ProcessStreamSequence.
		/// </summary>
		protected bool FFinished;

		protected int FHashAlgorithm;

		protected int FSymmetricKeyAlgorithm;
		
		protected TSBPGPSignBufferingMethod FSignBufferingMethod;

		/// <summary>
		/// One hash context per signing algorithm, filled by CalculateHash and cloned by
		/// CreateSignature.
		/// </summary>
		protected TElPGPHashingPool FHashingPool;

		protected bool FUseNewFeatures;
		
		/// <summary>
		/// Bytes StreamRead still has to read; -1 means the length is unknown.
		/// </summary>
		protected long FBytesLeft;

		/// <summary>
		/// Bytes read so far, reported to OnProgress when the length is unknown.
		/// </summary>
		protected long FTotalRead;

		protected bool FInputIsText;

		protected bool FTextCompatibilityMode;

		protected bool FPreserveFilePaths;

		protected bool FUndefInputLength;

		/// <summary>
		/// Disk adapter created in the constructor and freed in Destroy.
		/// </summary>
		protected TElCustomFileSystemAdapter FDefaultFSAdapter;
		protected TElCustomFileSystemAdapter FFileSystemAdapter;

		/// <summary>
		/// Kept between 1 and 9 by SetCompressionLevel.
		/// </summary>
		private int FCompressionLevel;

		private bool FUseOldPackets;
    }
}
