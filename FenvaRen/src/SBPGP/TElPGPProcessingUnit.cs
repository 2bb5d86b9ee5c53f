/*
 * Drives one stage of OpenPGP message reading. Raw input is held in an input spool, and
 * CreateProcessingStream inspects its head to detect the encoding and the first packet tag, then
 * builds a matching TElPGPStream. That stream pulls bytes back through StreamRead and reports
 * completion through StreamFinish. FState moves from packets before the data, to the data, to
 * signature packets after it; signatures that follow the data are reported only when their count
 * reaches the number of one-pass packets collected. Callers drain FOutputSpool with Read, and
 * NFinalize settles leftover signatures and pumps the stream once input has ended.
 */
namespace SBPGP
{
    using System;
    using System.IO;
    using SBUtils;
    using SBPGPUtils;
    using SBPGPStreams;
    using SBPGPEntities;
    using SBPGPExceptions;
    using static SBUtils.__Global;
    using static SBPGPUtils.__Global;
    using static SBPGPEntities.__Global;

    /// <summary>
    /// A building block class for cryptographic components.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class TElPGPProcessingUnit : TSBDisposableBase
    {
	/// <summary>
	/// Both EncodingUnknown and EncodingUndefined make CreateProcessingStream run encoding
	/// detection; any other value is used as given.
	/// </summary>
	private const int EncodingUnknown = 0;
	private const int EncodingBinary = 1;
	private const int EncodingUndefined = 100;

	/// <summary>
	/// Packet tag values compared against the tag decoded from the first byte of the spooled input.
	/// </summary>
	private const byte PacketPublicKeyEncSessionKey = 1;
	private const byte PacketSignature = 2;
	private const byte PacketSymmetricKeyEncSessionKey = 3;
	private const byte PacketOnePassSignature = 4;
	private const byte PacketCompressed = 8;
	private const byte PacketEncryptedData = 9;
	private const byte PacketEnveloped = 11;

	protected internal TElPGPStream FStream;
	/// <summary>
	/// Input and output spools hold their valid bytes at the front, with FInputSpoolLen and
	/// FOutputSpoolLen giving the counts; bytes past those counts are not meaningful.
	/// </summary>
	protected internal byte[] FInputSpool;
	protected internal byte[] FOutputSpool;
	protected internal int FInputSpoolLen;
	protected internal int FOutputSpoolLen;
	protected internal int FInputEncoding;
	protected internal bool FFinished;
	protected internal bool FAtomic;
	/// <summary>
	/// Counts input bytes dropped before any stream saw them: leading bytes discarded by encoding
	/// detection, plus each 5-byte marker packet.
	/// </summary>
	protected internal long FSkippedLength;
	protected internal long FProcessedLength;
	protected internal TSBPGPNewStreamEvent FOnNewStream;
	protected internal TNotifyEvent FOnFinish;
	protected internal TSBPGPSignatureEntityEvent FOnSignature;
	protected internal TSBPGPHashAlgorithmEvent FOnHashAlgorithm;
	/// <summary>
	/// Starts at usPreSignaturePackets, switches to usData when a non-entity stream is created, and
	/// to usPostSignaturePackets when data ends while one-pass packets are pending.
	/// </summary>
	protected internal TSBPGPProcessingUnitState FState;
	protected internal TElPGPProcessingUnit FPrev;
	protected internal TSBPGPMemoryConsumptionStrategy FMemoryConsumptionStrategy;
	protected internal bool FIgnoreDataPacketLengths;
	
	/// <summary>
	/// Returns null whenever too little input is spooled to decide, so no stream exists yet;
	/// otherwise returns a stream already wired to this unit and started.
	/// </summary>
	protected internal TElPGPStream CreateProcessingStream()
	{
		int ofs = 0;
		bool atomic = false;
		TElPGPStream Result = null;

		if ((FInputEncoding == EncodingUnknown) || (FInputEncoding == EncodingUndefined))
		{
			// Detection needs at least 8 spooled bytes; below that nothing is consumed and null is
			// returned.
			if (FInputSpoolLen < 8)
			{
				return Result;
			}

			FInputEncoding = DetectMessageEncoding(FInputSpool, 0, (FInputSpool != null) ? (FInputSpoolLen) : (0), ref ofs);

			// A positive ofs is treated as leading bytes to discard, so the spool is shifted left
			// and the discarded count is added to FSkippedLength.
			if (ofs > 0)
			{
				SBMove(FInputSpool, ofs, FInputSpool, 0, FInputSpoolLen - ofs);
				FInputSpoolLen -= ofs;
				FSkippedLength += ofs;
			}
		}

		if (FInputEncoding == EncodingBinary)
        {
			byte packet;

			while (true)
			{
				if (FInputSpoolLen < 1)
				{
					return Result;
				}

				packet = FInputSpool[0];

				// The first byte of a packet must have bit 7 set; anything else is rejected as
				// invalid data.
				if ((packet & (byte)(0x80)) != (byte)(0x80))
				{
					throw new EElPGPInvalidDataException("Invalid data");
				}

				// With bit 6 set, the tag is the low 6 bits, e.g. 0xC1 gives 1. Otherwise it sits
				// in bits 5 to 2, e.g. 0x85 shifted right by 2 is 0x21, masked to 1.
				if ((packet & (byte)(0x40)) == (byte)(0x40))
				{
					packet &= (byte)(0x3f);
				}
				else
				{
					packet = (byte)(((uint)packet >> 2) & 0x0f);
				}

				// Marker packets are skipped whole as 5 bytes, and the loop re-reads the next tag.
				// If fewer than 5 bytes are spooled, null is returned and nothing is consumed.
				if (packet == 0x0a) // Marker packet
				{
					if (FInputSpoolLen >= 5)
					{
						SBMove(FInputSpool, 5, FInputSpool, 0, FInputSpoolLen - 5);
						FInputSpoolLen -= 5;
						FSkippedLength += 5;
					}
					else
					{
						return Result;
					}
				}
				else
				{
					break;
				}
			}

			switch (packet)
			{
				case (PacketPublicKeyEncSessionKey):
				case (PacketSymmetricKeyEncSessionKey):
				case (PacketEncryptedData):
				{
					Result = new TElPGPDecryptingStream();
					Result.IgnoreDataPacketLengthTag = FIgnoreDataPacketLengths;
					break;
				}
				case (PacketCompressed):
				{
					Result = new TElPGPDecompressingStream();
					Result.IgnoreDataPacketLengthTag = FIgnoreDataPacketLengths;
					break;
				}
				case (PacketSignature):
				{
					Result = new TElPGPEntityStream(PacketSignature);
					// Entity streams keep the current FAtomic, the enveloped case forces it on,
					// and the other cases start it off and leave it to the OnNewStream handler.
					atomic = FAtomic;
					break;
				}
				case (PacketOnePassSignature):
				{
					Result = new TElPGPEntityStream(PacketOnePassSignature);
					atomic = FAtomic;
					break;
				}
				case (PacketEnveloped):
				{
					Result = new TElPGPUnenvelopingStream();
					atomic = true;
					break;
				}
				default:
				{
					throw new EElPGPInvalidDataException("Unexpected packet");
				}
			} // switch
		} // if
		else
		{
			// A negative result yields no stream yet, zero selects the dearmoring stream, and a
			// positive result selects the clear-text verifying stream.
			ofs = IsCleartextMessage(FInputEncoding, FInputSpool, 0, FInputSpoolLen);

			if (ofs < 0)
			{
				return Result;
			}
			else if (ofs == 0)
			{
				Result = new TElPGPDearmoringStream();
				(Result as TElPGPDearmoringStream).InputEncoding = FInputEncoding;
			}
			else
			{
				Result = new TElPGPClearTextVerifyingStream();
				(Result as TElPGPClearTextVerifyingStream).InputEncoding = FInputEncoding;
			}
		}
		
		// Entity streams leave FState unchanged and raise no OnNewStream. Every other stream marks
		// the start of the data phase, and handlers may change atomic by reference before it is
		// stored.
		if (!(Result is TElPGPEntityStream))
		{
			FState = TSBPGPProcessingUnitState.usData;
			if (FOnNewStream != null)
				FOnNewStream(this, Result, ref atomic);	
		}

		FAtomic = atomic;

		// Handlers are attached before Process runs, so any read, write or finish it triggers
		// already reaches this unit.
		Result.OnRead += new TSBPGPReadEvent(StreamRead);
		Result.OnWrite += new TSBPGPWriteEvent(StreamWrite);
		Result.OnFinish += new TNotifyEvent(StreamFinish);

		Result.Process(null, null);
		return Result;
	}
	
	protected internal void StreamRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, 
		ref int Written, ref bool Last)
	{
		// Hands out up to MaxSize bytes from the front of the input spool and shifts the rest
		// down. For example, with 10 spooled and MaxSize 4, Written is 4 and 6 bytes remain at the
		// front.
		Written = (int)(Min(MaxSize, FInputSpoolLen));
		SBMove(FInputSpool, 0, Buffer, 0, Written);
		SBMove(FInputSpool, Written, FInputSpool, 0, FInputSpoolLen - Written);
		FInputSpoolLen -= Written;
		// Last tells the stream whether this unit has already been marked finished.
		Last = FFinished;
	}

	protected internal void StreamFinish(object Sender)
	{
		TElPGPEntity Entity;
		object Obj;

		// Each finished stream adds its own processed count, so ProcessedLength sums over every
		// stream this unit has used.
		FProcessedLength += FStream.ProcessedLength;

		// Before the data, a signature packet is reported at once and freed, while a one-pass
		// packet is kept until its matching trailing signature arrives.
		if (FState == TSBPGPProcessingUnitState.usPreSignaturePackets)
		{
			if (!(Sender is TElPGPEntityStream))
				throw new EElPGPInternalException(
					String.Format("Internal exception {0}", 2));
			
			try
			{
				// The entity is cloned so it outlives the stream that produced it, which is freed
				// below.
				Entity = CloneEntity((Sender as TElPGPEntityStream).Entity);
			}
			catch (Exception E)
			{	
				// If DefaultExceptionHandler returns true, the original exception is rethrown;
				// otherwise it is replaced by a numbered internal exception.
				if (DefaultExceptionHandler(E))
				{	
					throw;
				}

				throw new EElPGPInternalException(
					String.Format("Internal exception {0}", 3));
			}

			if (Entity is TElPGPOnePassSignatureEntity)
			{
				FOnePassPackets.Add(Entity);
				if (FOnHashAlgorithm != null)
					FOnHashAlgorithm(this, 
						(Entity as TElPGPOnePassSignatureEntity).HashAlgorithm,
						(Entity as TElPGPOnePassSignatureEntity).SignatureClass);
			}
			else
			{
				if (Entity is TElPGPSignatureEntity)
				{
					if (FOnHashAlgorithm != null)
						FOnHashAlgorithm(this, 
							(Entity as TElPGPSignatureEntity).HashAlgorithm,
							(Entity as TElPGPSignatureEntity).SignatureClass);
					if (FOnSignature != null)
						FOnSignature(this, Entity as TElPGPSignatureEntity);
					// The clone is freed as soon as the handlers return, so OnSignature handlers
					// must not keep the entity.
					Obj = Entity;
					FreeAndNil(ref Obj);
					Entity = (TElPGPEntity)Obj;
				}
				else
				{
					Obj = Entity;
					FreeAndNil(ref Obj);
					Entity = (TElPGPEntity)Obj;
					// unexpected
					throw new EElPGPStreamException("Unexpected packet");
				}
			}

			// Freeing the finished entity stream leaves FStream null for the next packet.
			Obj = FStream;
			FreeAndNil(ref Obj);
			FStream = (TElPGPStream)Obj;
		}
		else if (FState == TSBPGPProcessingUnitState.usPostSignaturePackets)
		{
			if (!(Sender is TElPGPEntityStream))
				throw new EElPGPInternalException(
					String.Format("Internal exception {0}", 4));
			
			try
			{
				Entity = CloneEntity((Sender as TElPGPEntityStream).Entity);
			}
			catch (Exception E)
			{	
				if (DefaultExceptionHandler(E))
				{	
					throw;
				}

				throw new EElPGPInternalException(
					String.Format("Internal exception {0}", 5));
			}

			if (Entity is TElPGPSignatureEntity)
			{
				FSigPackets.Add(Entity);
			}
			else
			{
				Obj = Entity;
				FreeAndNil(ref Obj);
				Entity = (TElPGPEntity)Obj;
				// unexpected
				throw new EElPGPStreamException("Unexpected packet");
			}

			// For example, with two one-pass packets collected, the first trailing signature only
			// gets stored; the second makes the counts equal, so both are reported, the lists are
			// cleared and the unit finishes.
			if (FOnePassPackets.Count == FSigPackets.Count)
			{
				if (FOnSignature != null)
				{
					for (int i = 0; i < FSigPackets.Count; i++)
						FOnSignature(this, FSigPackets[i] as TElPGPSignatureEntity);
				}
				ClearSignaturePackets();

				FFinished = true;
				if (FOnFinish != null)
					FOnFinish(this);
			}
			
			Obj = FStream;
			FreeAndNil(ref Obj);
			FStream = (TElPGPStream)Obj;
		}
		else if (FState == TSBPGPProcessingUnitState.usData)
		{
			// With no pending one-pass packets, the end of the data ends the whole unit. Otherwise
			// the data stream is dropped and trailing signature packets are expected next.
			if (FOnePassPackets.Count == 0)
			{
				FFinished = true;
				if (FOnFinish != null)
					FOnFinish(this);
			}
			else
			{
				Obj = FStream;
				FreeAndNil(ref Obj);
				FStream = (TElPGPStream)Obj;
				FState = TSBPGPProcessingUnitState.usPostSignaturePackets;
			}		
		}
	}
	
	protected internal void ClearSignaturePackets()
	{
		// Each entity is freed before its list is cleared, because the lists own the cloned
		// entities.
		for (int i = 0; i < FOnePassPackets.Count; i++)
			((TElPGPEntity)FOnePassPackets[i]).Free();
		FOnePassPackets.Clear();
		
		for (int i = 0; i < FSigPackets.Count; i++)
			((TElPGPEntity)FSigPackets[i]).Free();
		FSigPackets.Clear();
	}

	/// <summary>
	/// Creates an instance of the TElPGPProcessingUnit class.
	/// </summary>
	public TElPGPProcessingUnit() : base()
	{
		FStream = null;
		FFinished = false;
		FAtomic = false;
		// The unit begins by expecting packets that come before the data, with the encoding
		// undetermined so the first stream creation runs detection.
		FState = TSBPGPProcessingUnitState.usPreSignaturePackets;
		FOnePassPackets = new TSBDisposableObjectList();
		FSigPackets = new TSBDisposableObjectList();
		FInputSpoolLen = 0;
		FOutputSpoolLen = 0;
		FSkippedLength = 0;
		FProcessedLength = 0;
		FInputEncoding = EncodingUndefined;
		FMemoryConsumptionStrategy = TSBPGPMemoryConsumptionStrategy.mcsGreedy;
	}

	/// <summary>
	/// Destroys an instance of the TElPGPProcessingUnit class.
	/// </summary>
	public override void Destroy()
	{
		object Obj;

		if (FStream != null)
		{
			Obj = FStream;
			FreeAndNil(ref Obj);
			FStream = (TElPGPStream)Obj;
		}

		// Signature lists are emptied and their entities freed before the lists themselves are
		// freed.
		ClearSignaturePackets();
		Obj = FOnePassPackets;
		FreeAndNil(ref Obj);
		FOnePassPackets = (TSBDisposableObjectList)Obj;
		Obj = FSigPackets;
		FreeAndNil(ref Obj);
		FSigPackets = (TSBDisposableObjectList)Obj;

        ReleaseArray(ref FInputSpool);
        ReleaseArray(ref FOutputSpool);
		// FPrev is only dereferenced here, not freed, since this unit does not own it.
		FPrev = null;
		
		base.Destroy();
	}

	/// <summary>
	/// Reads as much data from the underlying PGP stream buffer as it's possible.
	/// </summary>
	/// <param name="Buffer">A pointer to dynamic array that will be filled with data.</param>
	/// <param name="Size">Specifies maximum amount of data to read.</param>
	/// <returns>Number of bytes actually read.</returns>
	public int Read(ref byte[] Buffer, int Size)
	{
		int I;
		
		// Returns 0 when the output spool is empty; otherwise moves up to Size bytes to the caller
		// and shifts the rest to the front.
		I = (int)(Min(Size, FOutputSpoolLen));
		SBMove(FOutputSpool, 0, Buffer, 0, I);
		SBMove(FOutputSpool, I, FOutputSpool, 0, FOutputSpoolLen - I);
		FOutputSpoolLen -= I;
		
		return I;
	}

    public void NFinalize()
	{
		MemoryStream TmpStream;
		
		// When input ends in the trailing-signature phase with bytes still spooled, those bytes
		// are parsed directly as signature packets.
		if ((FInputSpoolLen > 0) && (FState == TSBPGPProcessingUnitState.usPostSignaturePackets))
		{
			TmpStream = new MemoryStream(); 
			TmpStream.Write(FInputSpool, 0, FInputSpoolLen);
			TmpStream.Position = 0;
			TElPGPSignatureEntity Entity = new TElPGPSignatureEntity();
			try
			{
				// One entity is reused for every load, and a clone of it is stored each time. For
				// example, with three one-pass packets and one signature already collected, two
				// more are loaded.
				while (FSigPackets.Count < FOnePassPackets.Count)
				{
					Entity.LoadFromStream(TmpStream);
					TElPGPSignatureEntity newEntity = 
						CloneEntity(Entity) as TElPGPSignatureEntity;
					FSigPackets.Add(newEntity);
				}
			}
			catch (Exception E)
			{	
				// A failure while loading becomes an invalid-signature error unless
				// DefaultExceptionHandler asks for the original exception to be rethrown.
				if (DefaultExceptionHandler(E))
				{	
					throw;
				}

				throw new EElPGPVerifyingStreamException("Invalid signature");
			}
			finally
			{
				object Obj = Entity;
				FreeAndNil(ref Obj);
				Entity = (TElPGPSignatureEntity)Obj;
				Obj = TmpStream;
				FreeAndNil(ref Obj);
				TmpStream = (MemoryStream)Obj;
			}
		}

		// All collected signatures are reported here, whether or not their count matched the
		// one-pass packets, and then freed.
		if (FOnSignature != null)
		{
			for (int i = 0; i < FSigPackets.Count; i++)
				FOnSignature(this, FSigPackets[i] as TElPGPSignatureEntity);
		}
		ClearSignaturePackets();

		if ((!FFinished) && (FStream != null))
		{
			// Keeps asking the stream to process until a round adds nothing to the output spool;
			// that round marks the unit finished and raises OnFinish.
			while (true)
			{
				int newOuterSize = FOutputSpoolLen;
				if (FStream != null)
				{
					FStream.DataAvailable();
				}
				if (newOuterSize == FOutputSpoolLen)
				{
					FFinished = true;
					if (FOnFinish != null)
					{
						FOnFinish(this);
					}

					// An enveloped stream must report its data as complete when input ends;
					// otherwise the message is treated as truncated.
					if ((FStream is TElPGPUnenvelopingStream) &&
						(!(Stream as TElPGPUnenvelopingStream).DataCompleted()))
					{
						throw new EElPGPReaderException("Unexpected end of data");
					}

					break;
				}
				// The loop also stops when the output spool is empty or the stream has been
				// released during the round.
				if ((FOutputSpoolLen == 0) || (FStream == null))
				{
					break;
				}
			}
		}
	}

	
	/// <summary>
	/// Whether the stream is atomic. 
	/// </summary>
	public bool Atomic
	{
		get
		{
			return FAtomic;
		}
	}
	
	/// <summary>
	/// Whether the processing unit is finished. 
	/// </summary>
	public bool Finished
	{
		get
		{
			return FFinished;
		}
	}

	/// <summary>
	/// The current stream in the processing unit. 
	/// </summary>
	public TElPGPStream Stream
	{
		get
		{
			return FStream;
		}
	}
	
	/// <summary>
	/// Used to create chains of processing units. 
	/// </summary>
	public TElPGPProcessingUnit Prev
	{
		get
		{
			return FPrev;
		}
	}

	/// <summary>
	/// The number of garbage bytes omitted from the source stream. 
	/// </summary>
	public long SkippedLength
	{
		get
		{
			return FSkippedLength;
		}
	}

	/// <summary>
	/// The number of bytes read from the source stream. 
	/// </summary>
	public long ProcessedLength
	{
		get
		{
			return FProcessedLength;
		}
	}
	
	/// <summary>
	/// Encoding of the source stream data. 
	/// </summary>
	public int InputEncoding
	{
		get
		{
			return FInputEncoding;
		}

		// Setting a value other than EncodingUnknown or EncodingUndefined before the first stream
		// is created makes CreateProcessingStream skip detection.
		set
		{
			FInputEncoding = value;
		}
	}

	/// <summary>
	/// Whether the packet data inside the stream will be processed in the "loose" mode. 
	/// </summary>
	public bool IgnoreDataPacketLengths
	{
		get
		{
			return FIgnoreDataPacketLengths;
		}

		// Copied into IgnoreDataPacketLengthTag of each decrypting or decompressing stream when it
		// is created.
		set
		{
			FIgnoreDataPacketLengths = value;
		}
	}
	
	/// <summary>
	/// Occurs when an underlying stream is created. 
	/// </summary>
	public event TSBPGPNewStreamEvent OnNewStream
	{
		add
		{
			// Event accessors combine and remove delegates, so several handlers can be attached to
			// each event.
			FOnNewStream = (TSBPGPNewStreamEvent)Delegate.Combine(FOnNewStream, value);
		}

		remove
		{
			FOnNewStream = (TSBPGPNewStreamEvent)Delegate.Remove(FOnNewStream, value);
		}
	}
	
	/// <summary>
	/// Occurs when processing is complete. 
	/// </summary>
	public event TNotifyEvent OnFinish
	{
		add
		{
			FOnFinish = (TNotifyEvent)Delegate.Combine(FOnFinish, value);
		}

		remove
		{
			FOnFinish = (TNotifyEvent)Delegate.Remove(FOnFinish, value);
		}
	}
	
	/// <summary>
	/// Occurs when a signature packet is available. 
	/// </summary>
	public event TSBPGPSignatureEntityEvent OnSignature
	{
		add
		{
			FOnSignature = (TSBPGPSignatureEntityEvent)Delegate.Combine(FOnSignature, value);
		}

		remove
		{
			FOnSignature = (TSBPGPSignatureEntityEvent)Delegate.Remove(FOnSignature, value);
		}
	}
	
	/// <summary>
	/// Occurs when a hash algorithm is needed. 
	/// </summary>
	public event TSBPGPHashAlgorithmEvent OnHashAlgorithm
	{
		add
		{
			FOnHashAlgorithm = (TSBPGPHashAlgorithmEvent)Delegate.Combine(FOnHashAlgorithm, value);
		}

		remove
		{
			FOnHashAlgorithm = (TSBPGPHashAlgorithmEvent)Delegate.Remove(FOnHashAlgorithm, value);
		}
	}
    }
}
