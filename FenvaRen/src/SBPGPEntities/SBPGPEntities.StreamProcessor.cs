/*
 * Parses a sequence of OpenPGP packets from a caller-supplied byte source and hands each packet to
 * an entity chosen by the OnPacket handler. TElPGPStreamProcessor reads the one-byte packet header
 * and derives the tag from it. It then asks OnPacket for an entity and lets that entity load
 * itself through OnEntityRead, which first replays the buffered header byte and then pulls further
 * bytes from OnRead; decoded output flows back through OnEntityWrite to OnWrite. In synchronous
 * mode Process loops packet by packet until input ends or a handler stops it; in async mode the
 * caller sets AsyncMode, calls Process once to reset state, then calls DataAvailable whenever
 * input arrives. The two packet classes strip their leading fields before forwarding the body, and
 * TElPGPStreamIO adapts a Stream to the read and write callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;

using SBPGPPacket;
using SBPGPExceptions;
using SBUtils;

namespace SBPGPEntities
{
#region Packets

	/// <summary>
	/// Represents an OpenPGP Symmetrically Encrypted Data packet
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPSymmetricallyEncrypted : TElPGPStreamingEntity
	{
		/// <summary>
		/// True when the packet carries the integrity-protected tag; kept in step with FPacketType
		/// by SetIntegrityProtected and LoadHeader.
		/// </summary>
		private bool FIntegrityProtected;

		/// <summary>
		/// Taken from the first buffered byte of an integrity-protected packet by LoadHeader; left
		/// unchanged when the plain tag is read.
		/// </summary>
		private byte FVersion;

		protected internal override bool IsValidType(byte PacketType)
		{
			// Accepts both the plain and the integrity-protected tag, so one class reads either
			// packet kind.
			return (PacketType == SBPGPPacket.__Global.PGP_PACKET_TAG_SYMMETRICALLY_ENCRYPTED)  || (PacketType == SBPGPPacket.__Global.PGP_PACKET_TAG_SYMMETRICALLY_ENCRYPTED_INTEGRITY_PROTECTED);
		}

		/// <summary>
		/// Builds the fixed body prefix for output: one byte of value 1 for the integrity-protected
		/// form, nothing for the plain form. The byte written is the constant 1, not the Version
		/// property.
		/// </summary>
		protected internal override void SaveDeterminedPart()
		{
			if (FIntegrityProtected)
			{
				SBUtils.__Global.SetLength(ref FBuffer, 1);
				FBuffer[0] = 1;
			}
			else
			{
				SBUtils.__Global.SetLength(ref FBuffer, 0);
			}
		}

		/// <summary>
		/// Switches the packet tag together with the flag so the tag written and the prefix from
		/// SaveDeterminedPart agree.
		/// </summary>
		protected internal void SetIntegrityProtected(Boolean Value)
		{
			if (Value)
			{
				FPacketType = SBPGPPacket.__Global.PGP_PACKET_TAG_SYMMETRICALLY_ENCRYPTED_INTEGRITY_PROTECTED;
			}
			else
			{
				FPacketType = SBPGPPacket.__Global.PGP_PACKET_TAG_SYMMETRICALLY_ENCRYPTED;
			}
			FIntegrityProtected = Value;
		}

		/// <summary>
		/// Consumes the bytes already gathered in FBuffer. For the integrity-protected tag it
		/// returns false on an empty buffer; otherwise byte 0 becomes FVersion, the rest shifts
		/// down and goes out through DoWrite. Example: 5 buffered bytes 01 xx xx xx xx give Version
		/// 1 and write the 4 following bytes. The plain tag forwards the whole buffer unchanged.
		/// The buffer is emptied before OnHeaderProcessed fires, so the handler sees no leftover
		/// data.
		/// </summary>
		protected internal override bool LoadHeader()
		{
			// The flag follows the tag read from input, overriding whatever was set before
			// loading.
			FIntegrityProtected = (SBPGPPacket.__Global.PGP_PACKET_TAG_SYMMETRICALLY_ENCRYPTED_INTEGRITY_PROTECTED >= 0) && (FPacketType == SBPGPPacket.__Global.PGP_PACKET_TAG_SYMMETRICALLY_ENCRYPTED_INTEGRITY_PROTECTED);
			bool result;
			if (FIntegrityProtected)
			{
				if ((FBuffer == null ? 0 : ((System.Array)FBuffer).Length) < 1)
				{
					result = false;
					return result;
				}
				FVersion = (byte)(FBuffer[0]);
				SBUtils.__Global.SBMove(FBuffer, 1, FBuffer, 0, (FBuffer == null ? 0 : ((System.Array)FBuffer).Length) - 1);
				SBUtils.__Global.SetLength(ref FBuffer, (FBuffer == null ? 0 : ((System.Array)FBuffer).Length) - 1);
			}
			result = true;
			DoWrite(FWriteUserData, FBuffer, 0, (FBuffer == null ? 0 : ((System.Array)FBuffer).Length));
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			if (FOnHeaderProcessed != null)
			{
				FOnHeaderProcessed(this);
			}
			return result;
		}

		public TElPGPSymmetricallyEncrypted() : base()
		{
			FPacketType = SBPGPPacket.__Global.PGP_PACKET_TAG_SYMMETRICALLY_ENCRYPTED;
			FIntegrityProtected = false;
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// Copies tag and flag after the base copy; Version is not copied here.
		/// </summary>
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPSymmetricallyEncrypted))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FPacketType = (Source as TElPGPSymmetricallyEncrypted).FPacketType;
			FIntegrityProtected = (Source as TElPGPSymmetricallyEncrypted).FIntegrityProtected;
		}
		
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPSymmetricallyEncrypted))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPSymmetricallyEncrypted).Assign(this);
		}
		
		public bool IntegrityProtected
		{
			get
			{
				return this.FIntegrityProtected;
			}
			set
			{
				SetIntegrityProtected(value);
			}
		}

		public byte Version
		{
			get
			{
				return this.FVersion;
			}
			set
			{
				this.FVersion = value;
			}
		}
		
	}


	/// <summary>
	/// Represents the OpenPGP Compressed Data packet
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPCompressed : TElPGPStreamingEntity
	{
		/// <summary>
		/// Compression algorithm id kept as the single body prefix byte; the constructor defaults
		/// it to the ZIP constant.
		/// </summary>
		protected internal byte FAlgorithm;

		protected internal override bool IsValidType(byte PacketType)
		{
			return (SBPGPPacket.__Global.PGP_PACKET_TAG_COMPRESSED >= 0) && (PacketType == SBPGPPacket.__Global.PGP_PACKET_TAG_COMPRESSED);
		}

		/// <summary>
		/// Output body prefix is exactly the one algorithm byte.
		/// </summary>
		protected internal override void SaveDeterminedPart()
		{
			SBUtils.__Global.SetLength(ref FBuffer, 1);
			FBuffer[0] = FAlgorithm;
		}

		/// <summary>
		/// Returns false while nothing is buffered; otherwise byte 0 becomes FAlgorithm and bytes 1
		/// to the end go to DoWrite. Example: buffer 01 AA BB sets Algorithm to 1 and writes the 2
		/// bytes AA BB.
		/// </summary>
		protected internal override bool LoadHeader()
		{
			bool result;
			if ((FBuffer == null ? 0 : ((System.Array)FBuffer).Length) < 1)
			{
				result = false;
			}
			else
			{
				int TempSize;
				TempSize = (FBuffer == null ? 0 : ((System.Array)FBuffer).Length);
				FAlgorithm = (byte)(FBuffer[0]);
				result = true;
				DoWrite(FWriteUserData, FBuffer, 1, TempSize - 1);
				SBUtils.__Global.SetLength(ref FBuffer, 0);
				if (FOnHeaderProcessed != null)
				{
					FOnHeaderProcessed(this);
				}
			}
			return result;
		}

		public TElPGPCompressed() : base()
		{
			FPacketType = SBPGPPacket.__Global.PGP_PACKET_TAG_COMPRESSED;
			FAlgorithm = SBPGPPacket.__Global.PGP_COMPRESS_ALGORITHM_ZIP;
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);
		}
		
		public override void AssignTo(object Dest)
		{
			base.AssignTo(Dest);
		}
		
		public byte Algorithm
		{
			get
			{
				return this.FAlgorithm;
			}
			set
			{
				this.FAlgorithm = value;
			}
		}
	}
#endregion

#region Stream processor

	/// <summary>
	/// Represents an OpenPGP Packet Stream Processor
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElPGPStreamProcessor : TSBDisposableBase
	{
		/// <summary>
		/// Handler that maps a packet tag to the entity that will load it, or sets Stop to end
		/// processing.
		/// </summary>
		internal TSBPGPPacketEvent FOnPacket;

		/// <summary>
		/// Entity loading the current packet; in async mode it spans several DataAvailable calls
		/// until OnEntityFinish.
		/// </summary>
		internal TElPGPEntity FCurrentEntity;

		/// <summary>
		/// Sync-mode pending input holding the packet header byte, so OnEntityRead hands it to the
		/// entity before further source bytes.
		/// </summary>
		internal byte[] FBuffer;

		internal TSBPGPReadEvent FOnRead;

		internal TSBPGPWriteEvent FOnWrite;

		internal TNotifyEvent FOnFinish;

		internal TSBPGPPacketProcessedEvent FOnPacketProcessed;

		internal object FReadUserData;

		internal object FWriteUserData;

		/// <summary>
		/// Set once the source reports its last byte or a handler ends processing; exposed as
		/// Empty.
		/// </summary>
		internal bool FLast;

		internal bool FAsyncMode;

		/// <summary>
		/// Async parsing state: lsHeader expects a new header byte, lsChunk routes input to
		/// FCurrentEntity.
		/// </summary>
		internal TSBPGPLoadState FLoadState;

		/// <summary>
		/// Async-mode counterpart of FBuffer, holding header bytes not yet delivered to the entity.
		/// </summary>
		internal byte[] FHeaderBytes;

		/// <summary>
		/// True when FCurrentEntity is a stub created here, so OnEntityFinish must free it.
		/// </summary>
		internal bool FDestroyCurrentEntity;


		/// <summary>
		/// Read callback used by ProcessStream, with UserData being the Stream. Last is only set
		/// here, never cleared; it turns true when Position reaches Length, which needs a stream
		/// supporting both properties.
		/// </summary>
		internal void OnStreamRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, 
			ref int Written, ref bool Last)
		{
			Written = (UserData as Stream).Read(Buffer, 0, MaxSize);
			if ((UserData as Stream).Position == (UserData as Stream).Length)
			{
				Last = true;
			}
		}

		/// <summary>
		/// In async mode one OnRead call is made and its results passed straight back. In sync mode
		/// OnRead is called repeatedly into a temporary buffer, each chunk appended to Buffer at
		/// the running offset, until the handler reports Last or MaxSize bytes have arrived.
		/// Example: MaxSize 10 with chunks of 4, 4 and 2 ends with Written 10 after three calls.
		/// Without a handler no bytes are returned and Last is set. FLast mirrors the final Last.
		/// </summary>
		protected void DoRead(ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			byte[] BackBuf = null;

			try
			{
				if (FAsyncMode)
				{
					if (FOnRead != null)
					{
						FOnRead(this, FReadUserData, ref Buffer, MaxSize, ref Written, ref Last);
					}
					else
					{
						Last = true;
					}
				}
				else
				{
					int OurWritten;
					Written = 0;
					if (FOnRead != null)
					{
						OurWritten = 0;
						SBUtils.__Global.SetLength(ref BackBuf, MaxSize);
						do
						{
							int lw = 0;
							// Cleared before each call since handlers such as OnStreamRead only
							// ever set it.
							Last = false;
							FOnRead(this, FReadUserData, ref BackBuf, MaxSize, ref lw, ref Last);
							SBUtils.__Global.SBMove(BackBuf, 0, Buffer, OurWritten, lw);
							MaxSize -= lw;
							OurWritten += lw;
							Written += lw;
						}
						while (!((Last || MaxSize <= 0)));
					}
					else
					{
						Last = true;
					}
				}

				FLast = Last;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref BackBuf);
			}
		}

		protected virtual TElPGPEntity CreateEntity(int PacketType, ref bool Stop)
		{
			TElPGPEntity result; 
			result = null;
			if (FOnPacket != null)
			{
				FOnPacket(this, (byte)PacketType, ref result, ref Stop);
			}
			return result;
		}


		/// <summary>
		/// Read callback given to entities. Pending header bytes are served first so the entity
		/// sees the packet from its first byte. In async mode one call returns either header bytes
		/// or source bytes, never both; in sync mode the rest of the request is topped up from
		/// DoRead. Example in sync mode: FBuffer holds 1 header byte and MaxSize is 8, so 1 byte is
		/// copied and DoRead is asked for the other 7.
		/// </summary>
		protected void OnEntityRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			byte[] BackBuf = null;

			try
			{
				if (FAsyncMode)
				{
					// Cleared so that serving header bytes never signals end of input.
					Last = false;

					if ((FHeaderBytes == null ? 0 : ((System.Array)FHeaderBytes).Length) > 0)
					{
						Written = (int)SBUtils.__Global.Min((FHeaderBytes == null ? 0 : ((System.Array)FHeaderBytes).Length), MaxSize);
						SBUtils.__Global.SBMove(FHeaderBytes, 0, Buffer, 0, Written);
						// Remaining header bytes shift to the front and the array shrinks by the
						// amount delivered.
						SBUtils.__Global.SBMove(FHeaderBytes, Written, FHeaderBytes, 0, (FHeaderBytes == null ? 0 : ((System.Array)FHeaderBytes).Length) - Written);
						SBUtils.__Global.SetLength(ref FHeaderBytes, (FHeaderBytes == null ? 0 : ((System.Array)FHeaderBytes).Length) - Written);
					}
					else
					{
						DoRead(ref Buffer, MaxSize, ref Written, ref Last);
					}
				}
				else
				{
					Written = 0;
					//takes data from FBuffer
					if ((FBuffer == null ? 0 : ((System.Array)FBuffer).Length) > 0)
					{
						Written = (int)SBUtils.__Global.Min(MaxSize, (FBuffer == null ? 0 : ((System.Array)FBuffer).Length));
						SBUtils.__Global.SBMove(FBuffer, 0, Buffer, 0, Written);
						SBUtils.__Global.SBMove(FBuffer, Written, FBuffer, 0, (FBuffer == null ? 0 : ((System.Array)FBuffer).Length) - Written);
						SBUtils.__Global.SetLength(ref FBuffer, (FBuffer == null ? 0 : ((System.Array)FBuffer).Length) - Written);
						MaxSize -= Written;
					}

					//reads remainings from stream
					if (MaxSize > 0)
					{
						int ReadWritten;

						ReadWritten = 0;
						SBUtils.__Global.SetLength(ref BackBuf, MaxSize);
						DoRead(ref BackBuf, MaxSize, ref ReadWritten, ref Last);
						// DoRead filled BackBuf from index 0, so its bytes are appended after the
						// header bytes already copied.
						SBUtils.__Global.SBMove(BackBuf, 0, Buffer, Written, ReadWritten);
						Written += ReadWritten;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref BackBuf);
			}
		}

		/// <summary>
		/// Forwards entity output to OnWrite with the processor as sender and its own write user
		/// data, ignoring the entity's Sender and UserData.
		/// </summary>
		protected void OnEntityWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			if (FOnWrite != null)
			{
				FOnWrite(this, FWriteUserData, Buffer, Index, Size);
			}
		}


		/// <summary>
		/// Async completion of one packet. OnPacketProcessed may clear SkippedPup, which ends
		/// processing by setting FLast. The entity's handlers are then detached so it no longer
		/// calls into this processor, state returns to lsHeader for the next header byte, a stub is
		/// freed, and OnFinish fires only if input or a handler has ended processing.
		/// </summary>
		protected void OnEntityFinish(object Sender)
		{
			Boolean SkippedPup;

			SkippedPup = true;
			if (FOnPacketProcessed != null)
			{
				FOnPacketProcessed(this, FCurrentEntity, ref SkippedPup);
			}
			if (!SkippedPup)
			{
				FLast = true;
			}

			if (FCurrentEntity != null)
			{
				FCurrentEntity.OnRead -= OnEntityRead;
				FCurrentEntity.OnWrite -= OnEntityWrite;
				FCurrentEntity.OnFinish -= OnEntityFinish;
			}

			FLoadState = TSBPGPLoadState.lsHeader;
			if (FDestroyCurrentEntity)
			{
				object Local1 = FCurrentEntity;
				SBUtils.__Global.FreeAndNil(ref Local1);
				FCurrentEntity = (TElPGPEntity)(Local1);
			}

			if (FLast && FOnFinish != null)
			{
				FOnFinish(this);
			}
		}
		
		public TElPGPStreamProcessor() : base()
		{
			FAsyncMode = false;
			FDestroyCurrentEntity = false;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FHeaderBytes);
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			base.Destroy();
		}
		
		/// <summary>
		/// Shares the source's OnPacket, OnRead and OnWrite handlers, current entity and user data,
		/// and copies its pending buffer bytes. Async mode, load state, FHeaderBytes, OnFinish and
		/// OnPacketProcessed keep their current values.
		/// </summary>
		public virtual void Assign(object Source)
		{
			if (!(Source is TElPGPStreamProcessor))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FOnPacket = (Source as TElPGPStreamProcessor).FOnPacket;
			FCurrentEntity = (Source as TElPGPStreamProcessor).FCurrentEntity;
			SBUtils.__Global.SetLength(ref FBuffer, (((Source as TElPGPStreamProcessor).FBuffer) == null) ? 0 : ((System.Array)(Source as TElPGPStreamProcessor).FBuffer).Length);
			if ((FBuffer == null ? 0 : ((System.Array)FBuffer).Length) > 0)
			{
				SBUtils.__Global.SBMove((Source as TElPGPStreamProcessor).FBuffer, 0, FBuffer, 0, (FBuffer == null ? 0 : ((System.Array)FBuffer).Length));
			}
			FOnRead = (Source as TElPGPStreamProcessor).FOnRead;
			FOnWrite = (Source as TElPGPStreamProcessor).FOnWrite;
			FReadUserData = (Source as TElPGPStreamProcessor).FReadUserData;
			FWriteUserData = (Source as TElPGPStreamProcessor).FWriteUserData;
			FLast = (Source as TElPGPStreamProcessor).FLast;
		}
		
		public virtual void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPStreamProcessor))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPStreamProcessor).Assign(this);
		}
		
		/// <summary>
		/// Stores the user data passed to OnRead and OnWrite. In async mode it only resets to
		/// header state and returns, leaving parsing to DataAvailable; in sync mode it loops over
		/// packets until an exit condition is met.
		/// </summary>
		public void Process(object AReadUserData, object AWriteUserData)
		{
			byte[] BackBuf;

			BackBuf = null;
			try
			{
				FReadUserData = AReadUserData;
				FWriteUserData = AWriteUserData;

				if (FAsyncMode)
				{
					FLoadState = TSBPGPLoadState.lsHeader;
					SBUtils.__Global.SetLength(ref FHeaderBytes, 0);
				}
				else
				{
					byte PacketType;
					Boolean Stop;

					FLast = false;
					while (true)
					{
						int Written = 0;
						bool Last = false;
						TElPGPEntity entity;

						// Holds just the header byte, which OnEntityRead later replays to the
						// entity.
						SBUtils.__Global.SetLength(ref FBuffer, 1);

						SBUtils.__Global.SetLength(ref BackBuf, 1);
						DoRead(ref BackBuf, 1, ref Written, ref Last);
						FBuffer[0] = BackBuf[0];

						// A read that yields no byte, or whose byte ends the input, is rejected.
						if ((Written != 1) || Last)
						{
							throw new EElPGPInvalidPacketException("Invalid PGP packet");
						}

						// Bit 7 must be set in every packet header byte.
						if ((FBuffer[0] & 0x80) != 0x80)
						{
							throw new EElPGPInvalidPacketException("Invalid PGP packet");
						}

						// Both top bits set mark the new format, where the low six bits are the
						// tag. Example: 0xC2 gives tag 2.
						if ((FBuffer[0] & 0xC0) == 0xC0)
						{
							PacketType = (byte)(FBuffer[0] & 0x3F);
							Stop = false;
							entity = CreateEntity(PacketType, ref Stop);
							if (Stop)
							{
								break;
							}
							if (entity == null)
							{
								// No entity claimed the tag, so SkipPacket receives the header
								// byte; it can set Last.
								SkipPacket(FBuffer[0], ref Last);
							}
							else
							{
								// Handlers are attached only for the duration of Load, so the
								// entity reads through this processor's buffer and source.
								entity.OnRead += OnEntityRead;
								entity.OnWrite += OnEntityWrite;
								entity.Load(null, null);
								entity.OnRead -= OnEntityRead;
								entity.OnWrite -= OnEntityWrite;
							}
						}
						else
						{
							// Old format keeps the tag in bits 5 to 2 and the length type in the
							// low two bits. Example: 0xA3 masks to 0x23, which shifted right by 2
							// gives tag 8.
							PacketType = (byte)((FBuffer[0] & 0x3F) >> 2);
							Stop = false;
							entity = CreateEntity(PacketType, ref Stop);
							if (Stop)
							{
								break;
							}
							if (entity == null)
							{
								SkipPacket(FBuffer[0], ref Last);
							}
							else
							{
								entity.OnRead += OnEntityRead;
								entity.OnWrite += OnEntityWrite;
								entity.Load(null, null);
								entity.OnRead -= OnEntityRead;
								entity.OnWrite -= OnEntityWrite;
							}
						}

						// OnPacketProcessed may clear SkippedPup to stop after this packet; entity
						// is null for skipped packets.
						bool SkippedPup = true;
						if (FOnPacketProcessed != null)
						{
							FOnPacketProcessed(this, entity, ref SkippedPup);
						}
						if (Last)
						{
							FLast = true;
						}
						// Loop ends when input is exhausted, FLast was set by a handler (for
						// example through Empty), or SkippedPup was cleared.
						if (Last || FLast || !SkippedPup)
						{
							break;
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref BackBuf);
			}
		}

		/// <summary>
		/// Temporarily routes OnRead to OnStreamRead with the stream as read user data; the finally
		/// restores the caller's handler even if parsing throws. Write user data is null.
		/// </summary>
		public void ProcessStream(Stream Stream)
		{
			TSBPGPReadEvent SavedRead;

			SavedRead = FOnRead;
			FOnRead = OnStreamRead;
			try
			{
				Process(Stream, null);
			}
			finally
			{
				FOnRead = SavedRead;
			}
		}

		//do only read 1 byte when available and call data available of the appropriate handler
		public void DataAvailable()
		{
			// Async step driven by the caller: in lsHeader state it reads one header byte and
			// starts an entity; in lsChunk state it forwards to FCurrentEntity. Returns at once
			// when AsyncMode is off.
			int Written = 0;
			byte[] BackBuf = null;

			if (!FAsyncMode)
			{
				return;
			}

			try
			{
				if (FLoadState == TSBPGPLoadState.lsHeader)
				{
					byte PacketType;
					Boolean Stop;
					TElPGPEntity entity;

					SBUtils.__Global.SetLength(ref FHeaderBytes, 1);

					bool Last = false;
					SBUtils.__Global.SetLength(ref BackBuf, 1);
					DoRead(ref BackBuf, 1, ref Written, ref Last);
					FHeaderBytes[0] = BackBuf[0];
					FLast = Last;

					// An empty read that is also last ends the whole stream through OnFinish; an
					// empty read that is not last just waits for the next call.
					if ((Written == 0) && (FLast && FOnFinish != null))
					{
						FOnFinish(this);
					}

					if (Written == 0)
					{
						return;
					}

					if ((FHeaderBytes[0] & 0x80) != 0x80)
					{
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					}

					if ((FHeaderBytes[0] & 0xC0) == 0xC0)
					{
						PacketType = (byte)(FHeaderBytes[0] & 0x3F);

						Stop = false;
						entity = CreateEntity(PacketType, ref Stop);
						if (Stop)
						{
							return;
						}

						// Unclaimed tags get a stub entity, which accepts any tag; it is owned
						// here and freed in OnEntityFinish.
						if (entity == null)
						{
							entity = new TElPGPStubEntity();
							FDestroyCurrentEntity = true;
						}
						else
						{
							FDestroyCurrentEntity = false;
						}

						entity.OnRead += OnEntityRead;
						entity.OnWrite += OnEntityWrite;
						entity.OnFinish += OnEntityFinish;
						entity.AsyncMode = true;

						FCurrentEntity = entity;

						// State is set before Load because if Load finishes the packet before
						// returning, OnEntityFinish resets it to lsHeader, and setting it
						// afterwards would overwrite that reset.
						FLoadState = TSBPGPLoadState.lsChunk;

						entity.Load(null, null);
					}
					else
					{
						// Same old-format tag decoding as in Process.
						PacketType = (byte)((FHeaderBytes[0] & 0x3F) >> 2);

						Stop = false;
						entity = CreateEntity(PacketType, ref Stop);
						if (Stop)
						{
							return;
						}

						if (entity == null)
						{
							entity = new TElPGPStubEntity();
							FDestroyCurrentEntity = true;
						}
						else
						{
							FDestroyCurrentEntity = false;
						}

						entity.OnRead += OnEntityRead;
						entity.OnWrite += OnEntityWrite;
						entity.OnFinish += OnEntityFinish;
						entity.AsyncMode = true;

						FCurrentEntity = entity;

						FLoadState = TSBPGPLoadState.lsChunk;

						entity.Load(null, null);
					}
				}
				else
				if (FCurrentEntity != null)
				{
					// In lsChunk state further input belongs to the entity loading the current
					// packet.
					FCurrentEntity.DataAvailable();
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref BackBuf);
			}
		}
		
		/// <summary>
		/// Handlers accumulate through Delegate.Combine; with several handlers the ref arguments
		/// pass through each in turn and the last one's values stand.
		/// </summary>
		public event TSBPGPReadEvent OnRead
		{
			add
			{
				FOnRead = Delegate.Combine(FOnRead, value) as TSBPGPReadEvent;
			}
			remove
			{
				FOnRead = Delegate.Remove(FOnRead, value) as TSBPGPReadEvent;
			}
		}
		
		public event TSBPGPWriteEvent OnWrite
		{
			add
			{
				FOnWrite = Delegate.Combine(FOnWrite, value) as TSBPGPWriteEvent;
			}
			remove
			{
				FOnWrite = Delegate.Remove(FOnWrite, value) as TSBPGPWriteEvent;
			}
		}

		public event TSBPGPPacketEvent OnPacket
		{
			add
			{
				FOnPacket = Delegate.Combine(FOnPacket, value) as TSBPGPPacketEvent;
			}
			remove
			{
				FOnPacket = Delegate.Remove(FOnPacket, value) as TSBPGPPacketEvent;
			}
		}

		public event TSBPGPPacketProcessedEvent OnPacketProcessed
		{
			add
			{
				FOnPacketProcessed = Delegate.Combine(FOnPacketProcessed, value) as TSBPGPPacketProcessedEvent;
			}
			remove
			{
				FOnPacketProcessed = Delegate.Remove(FOnPacketProcessed, value) as TSBPGPPacketProcessedEvent;
			}
		}

		public event TNotifyEvent OnFinish
		{
			add
			{
				FOnFinish = Delegate.Combine(FOnFinish, value) as TNotifyEvent;
			}
			remove
			{
				FOnFinish = Delegate.Remove(FOnFinish, value) as TNotifyEvent;
			}
		}

		public TElPGPEntity CurrentEntity
		{
			get
			{
				return FCurrentEntity;
			}
		}

		/// <summary>
		/// Reflects FLast; Process clears it on entry, so setting it true from a handler during
		/// Process ends the loop after the current packet.
		/// </summary>
		public bool Empty
		{
			get
			{
				return FLast;
			}
			set
			{
				FLast = value;
			}
		}

		/// <summary>
		/// Must be chosen before Process, which only resets the state belonging to the mode active
		/// at that moment.
		/// </summary>
		public bool AsyncMode
		{
			get
			{
				return FAsyncMode;
			}
			set
			{
				FAsyncMode = value;
			}
		}

		public object ReadUserData
		{
			get
			{
				return FReadUserData;
			}
		}

		public object WriteUserData
		{
			get
			{
				return FWriteUserData;
			}
		}
	}
	

#endregion
	
#region stub entity
	/// <summary>
	/// Represents the OpenPGP Stub entity
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPStubEntity : TElPGPEntity
	{
		/// <summary>
		/// Accepts every tag, so it can stand in for any packet no OnPacket handler claimed.
		/// </summary>
		protected internal override bool IsValidType(byte PacketType)
		{
			return true;
		}
		
		public TElPGPStubEntity()
			: base()
		{
		}
	}
	#endregion

#region PGP Stream I/O Classes
	/// <summary>
	/// Stream IO Class.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPStreamIO : TSBDisposableBase
	{
		private Stream FStream; //* Holds a reference to the stream.
		
		/// <summary>
		/// Creates a new TElPGPStreamIO instance.
		/// </summary>
		/// 
		/// <param name="Strm">The stream to which this class instance should be connected.</param>
		public TElPGPStreamIO(Stream Strm = null)
		{
			this.FStream = Strm;
		}
		
		public override void Destroy()
		{
			// Only the reference is cleared; the stream is neither closed nor disposed here.
			this.FStream = null;
			base.Destroy();
		}
		
		/// <summary>
		/// This method is intended as an OnRead event handler.
		/// </summary>
		/// 
		/// <param name="Sender">The sender of the event.</param>
		/// <param name="UserData">User data</param>
		/// <param name="Buffer">A buffer to read into.</param>
		/// <param name="MaxSize">Maximum number of bytes to read.</param>
		/// <param name="Written">Number of bytes actually read.</param>
		/// <param name="Last">true, if no more data is available.</param>
		public void Read(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			// Last is recomputed on each call from Position and Length; with no stream set,
			// EElPGPStreamException is raised instead of reading.
			if (FStream != null)
			{
				Written = FStream.Read(Buffer, 0, MaxSize);
				Last = FStream.Position == FStream.Length;
			}
			else
			{
				throw new EElPGPStreamException("Invalid parameter");
			}
		}
		
		/// <summary>
		/// This method is intended as an OnWrite event handler.
		/// </summary>
		/// 
		/// <param name="Sender">The sender of the event.</param>
		/// <param name="UserData">User data</param>
		/// <param name="Buffer">A buffer with data to be written to the stream.</param>
		/// <param name="Index">First byte of the buffer to be written.</param>
		/// <param name="Size">Number of bytes to be written.</param>
		public void Write(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			// Writes the given slice straight to the stream; with no stream set the same exception
			// as in Read is raised.
			if (FStream != null)
			{
				FStream.Write(Buffer, Index, Size);
			}
			else
			{
				throw new EElPGPStreamException("Invalid parameter");
			}
		}
		
		/// <summary>
		/// This property is intended to specify the stream with which the object operates.
		/// </summary>
		public Stream Stream
		{
			get
			{
				return FStream;
			}
			set
			{
				FStream = value;
			}
		}
	}
	#endregion
}
