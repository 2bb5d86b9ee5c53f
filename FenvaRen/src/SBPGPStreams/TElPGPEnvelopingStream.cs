/*
 * Wraps plain input in a PGP literal data packet, with signature packets around it. Initialize
 * builds a fresh TElPGPLiteral wired to this stream's callbacks and writes the stored signatures
 * first, as one-pass packets or as full signatures. DataAvailable starts the literal's save in
 * state 0, then in state 1 reads input chunks into FBuffer. ProcessBlock drives the literal until
 * FBuffer is empty; the literal pulls bytes through OnEntityRead and sends output through
 * OnEntityWrite. When the literal finishes, OnEntityFinish frees it and, in one-pass mode, writes
 * the full signatures after the literal.
 */
using System;
using SBUtils;
using System.Collections;
using System.IO;
using SBPGPEntities;
using SBPGPKeys;
using SBPGPExceptions;
using SBPGPConstants;

namespace SBPGPStreams
{

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPEnvelopingStream : TElPGPStream
	{
		protected string FFilename;
		protected DateTime FTimestamp;
		
		/// <summary>
		/// Recreated by each Initialize and freed by NFinalize and Destroy.
		/// </summary>
		protected TElPGPLiteral FLiteral;
		/// <summary>
		/// Holds copies made by AddSignature, which this stream frees in RemoveSignature and
		/// ClearSignatures.
		/// </summary>
		protected ArrayList FSignatures;
		protected bool FUseOnePassSignatures;
		protected bool FTextMode;
		
		protected override void Initialize()
		{
			TElPGPEnvelopingStream self; self = this;
			object _tmp0 = (object)(FLiteral);
			// Any literal left from an earlier run is freed before a new one is created.
			SBUtils.__Global.FreeAndNil(ref _tmp0);
			FLiteral = (TElPGPLiteral)_tmp0;
			
			FLiteral = new TElPGPLiteral();
			FLiteral.OldPacket = FUseOldPackets;
			FLiteral.OnRead += new TSBPGPReadEvent(OnEntityRead);
			FLiteral.OnWrite += new TSBPGPWriteEvent(OnEntityWrite);
			FLiteral.OnFinish += new TNotifyEvent(OnEntityFinish);
			FLiteral.OnTemporaryStream += new TSBPGPTemporaryStreamEvent(OnEntityTempStream);
			
			// A null or empty name is replaced by _CONSOLE, and the field keeps that value
			// afterward.
			if (FFilename == null || FFilename.Length == 0)
				FFilename = "_CONSOLE";
			
			FLiteral.Filename = FFilename;
			FLiteral.Timestamp = FTimestamp;
			FLiteral.TextMode = FTextMode;
			
			FLiteral.AsyncMode = true;
			FLiteral.OldPacket = self.UseOldPackets;
			FLiteral.WriteFixedLength = self.UseOldPackets;
			FState = 0;
			// Signature data always comes before the literal: one-pass packets in one-pass mode,
			// full signatures otherwise.
			if (FUseOnePassSignatures)
				self.FlushOnePassSignaturePackets();
			else
				self.FlushSignaturePackets();
		}
		
		/// <summary>
		/// Each literal DataAvailable call pulls bytes from FBuffer through OnEntityRead, so the
		/// loop runs until everything appended here has been consumed.
		/// </summary>
		protected override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
			TElPGPEnvelopingStream self; self = this;
			self.WriteToInternalBuffer(Buffer, Index, Size);
			while (SBUtils.__Global.Length(FBuffer) > 0)
			{
				FLiteral.DataAvailable();
			}
		}

		protected override void NFinalize()
		{
			TElPGPEnvelopingStream self; self = this;
			object _tmp1 = (object)(FLiteral);
			SBUtils.__Global.FreeAndNil(ref _tmp1);
			FLiteral = (TElPGPLiteral)_tmp1;
			// In one-pass mode, the full signatures follow the literal, pairing with the one-pass
			// packets written by Initialize.
			if (FUseOnePassSignatures)
				self.FlushSignaturePackets();
		}

		/// <summary>
		/// Moves up to MaxSize bytes from the front of FBuffer. With 100 buffered and MaxSize 64,
		/// the first call gives 64 with Last false; the next gives 36 and empties FBuffer, so Last
		/// becomes FLastChunk.
		/// </summary>
		protected void OnEntityRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			Written = (int) SBUtils.__Global.Min(SBUtils.__Global.Length(FBuffer), MaxSize);
			SBUtils.__Global.SetLength(ref Buffer, Written);
			SBUtils.__Global.SBMove(FBuffer, 0, Buffer, 0, Written);
			SBUtils.__Global.SBMove(FBuffer, Written, FBuffer, 0, SBUtils.__Global.Length(FBuffer) - Written);
			SBUtils.__Global.SetLength(ref FBuffer, SBUtils.__Global.Length(FBuffer) - Written);
			if (SBUtils.__Global.Length(FBuffer) == 0)
				Last = FLastChunk;
			else
				Last = false;
		}

		protected void OnEntityWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			TElPGPEnvelopingStream self; self = this;
			self.WriteToOutput(Buffer, Index, Size);
		}

		/// <summary>
		/// State 255 is set first, which stops DataAvailable from calling this again. NFinalize
		/// writes any trailing signatures before FOnFinish, and FPassTo is notified last.
		/// </summary>
		protected void OnEntityFinish(object Sender)
		{
			
			FState = 255;
			NFinalize();
			if (FOnFinish != null)
				FOnFinish(this);
			
			if (FPassTo != null)
				FPassTo.DataAvailable();
		}

		/// <summary>
		/// Serializes every signature in list order into memory and writes the result as one block;
		/// an empty list writes zero bytes.
		/// </summary>
		protected void FlushSignaturePackets()
		{
			byte[] RawData = null;
			MemoryStream Stream = new MemoryStream();
			try
			{
				{
					int LastIndex = FSignatures.Count - 1;
					int i = 0;
					if (i <= LastIndex)
					{
						do
						{
							((TElPGPSignature)FSignatures[i]).SaveToStream(Stream);
							i += 1;
						}
						while (!(i == LastIndex + 1));
					}
				}
				SBUtils.__Global.SetLength(ref RawData, (int) Stream.Length);
				
				Stream.Position = 0;
				Stream.Read(RawData, 0, SBUtils.__Global.Length(RawData));
				
				this.WriteToOutput(RawData, 0, SBUtils.__Global.Length(RawData));
			}
			finally
			{
				object _tmp2 = (object)(Stream);
				SBUtils.__Global.FreeAndNil(ref _tmp2);
				Stream = (MemoryStream)_tmp2;
				SBUtils.__Global.ReleaseArray(ref RawData);
			}
		}

		/// <summary>
		/// Writes in reverse list order; notlast is false only for index 0, which is written last.
		/// For three signatures, indices 2, 1 and 0 get true, true and false.
		/// </summary>
		protected void FlushOnePassSignaturePackets()
		{
			byte[] RawData = null;

			MemoryStream Stream = new MemoryStream();

			try
			{
				{
					int FirstIndex = 0;
					int i = FSignatures.Count - 1;
					if (i >= FirstIndex)
					{
					    do
						{
							bool notlast = !(i == 0);
							((TElPGPSignature)FSignatures[i]).SaveOnePassToStream(Stream, notlast);
							i -= 1;
						}
						while (!(i == FirstIndex - 1));
					}
				}
				
				SBUtils.__Global.SetLength(ref RawData, (int) Stream.Length);
				
				Stream.Position = 0;
				Stream.Read(RawData, 0, SBUtils.__Global.Length(RawData));
				
				this.WriteToOutput(RawData, 0, SBUtils.__Global.Length(RawData));
			}
			finally
			{
				object _tmp3 = (object)(Stream);
				SBUtils.__Global.FreeAndNil(ref _tmp3);
				Stream = (MemoryStream)_tmp3;

				SBUtils.__Global.ReleaseArray(ref RawData);
			}
		}

		protected int GetSignatureCount()
		{
			return FSignatures.Count;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElPGPSignature GetSignatures(int Index)
		{
			if (Index < 0 || Index >= FSignatures.Count)
				throw new EElPGPException("Index out of bounds");
			
			TElPGPSignature result = (TElPGPSignature) FSignatures[Index];
			return result;
		}
		public TElPGPEnvelopingStream() : base()
		{
			FLiteral = null;
			FSignatures = new ArrayList();
			FUseOnePassSignatures = false;
			FTextMode = false;
		}
		
		public override void Destroy()
		{
			TElPGPEnvelopingStream self; self = this;
			
			object _tmp4 = (object)(FLiteral);
			SBUtils.__Global.FreeAndNil(ref _tmp4);
			FLiteral = (TElPGPLiteral)_tmp4;
			self.ClearSignatures();
			_tmp4 = (object)(FSignatures);
			SBUtils.__Global.FreeAndNil(ref _tmp4);
			FSignatures = (ArrayList)_tmp4;
			SBUtils.__Global.ReleaseString(ref FFilename);
			base.Destroy();
		}

		public override void DataAvailable()
		{
			TElPGPEnvelopingStream self; self = this;
			byte[] Buf = null;
			
			bool EOF = false;
			try
			{
				if (FState == 0)
				{
					// The first call only starts the literal's save and reads no input.
					FLiteral.Save(null, null);
					FState = 1;
				}
				else if (FState == 1)
				{
					SBUtils.__Global.SetLength(ref Buf, 65536);
					int count = self.ReadFromInput(ref Buf, 65536, ref EOF);
					FLastChunk = EOF;
					// At end of input with no new bytes, the literal gets one more call to see
					// Last; if it did not finish, finishing is forced.
					if (FLastChunk && count == 0)
					{
						FLiteral.DataAvailable();
						if (FState != 255)
							self.OnEntityFinish(FLiteral);
					}
					ProcessBlock(Buf, 0, count);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}

		/// <summary>
		/// Stores a copy made by Assign, so the caller keeps its own object; returns the copy's
		/// index.
		/// </summary>
		public int AddSignature(TElPGPSignature Signature)
		{
			int result = 0;
			TElPGPSignature Sig = new TElPGPSignature();
			Sig.Assign(Signature);
			result = FSignatures.Add(Sig);
			Sig = null;
			return result;
		}
		
		public void RemoveSignature(int Index)
		{
			if (Index < 0 || Index >= FSignatures.Count)
				throw new EElPGPException("Index out of bounds");
			
			((TElPGPSignature)FSignatures[Index]).Free();
			FSignatures.RemoveAt(Index);
		}
		
		public void ClearSignatures()
		{
			{
				int LastIndex = FSignatures.Count - 1;
				int i = 0;
				if (i <= LastIndex)
				{
					do
					{
						((TElPGPSignature) FSignatures[i]).Free();
						i += 1;
					}
					while (!(i == LastIndex + 1));
				}
			}
			FSignatures.Clear();
		}

		public string Filename
		{
			get
			{
				return FFilename;
			}
			set
			{
				FFilename = value;
			}
		}

		public DateTime Timestamp
		{
			get
			{
				return FTimestamp;
			}
			set
			{
				FTimestamp = value;
			}
		}

		public bool TextMode
		{
			get
			{
				return FTextMode;
			}
			set
			{
				FTextMode = value;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Signatures")]
		public TElPGPSignature this[int Index]
		{
			get
			{
				TElPGPEnvelopingStream self; self = this;
				return self.GetSignatures(Index);
			}
		}

		public int SignatureCount
		{
			get
			{
				TElPGPEnvelopingStream self; self = this;
				return self.GetSignatureCount();
			}
		}

		public bool UseOnePassSignatures
		{
			get
			{
				return FUseOnePassSignatures;
			}
			set
			{
				FUseOnePassSignatures = value;
			}
		}

		public new class MetaClass : TElPGPStream.MetaClass
		{
			internal static readonly TElPGPEnvelopingStream.MetaClass fInstance;

			public MetaClass()
			{
			}

			public static new MetaClass Instance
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
					return typeof(TElPGPEnvelopingStream);
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElPGPEnvelopingStream.MetaClass();
			}
			public object @new()
			{
				return new TElPGPEnvelopingStream();
			}
		}
		
		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return TElPGPEnvelopingStream.MetaClass.fInstance;
		}
	}
}
