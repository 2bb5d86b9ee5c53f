// Replacement for the lost declarations of the crypto library's SBPGP unit (the PGP reader, writer and
// their processing units): event types, option enums, lists, the caching streams between the
// writer's stream chain and its source and destination, and the processing unit's input side
// (Write, the encoding and clear-signed message detection, the output collector). Written from the
// callers in SBPGP.
using System;
using System.IO;
using System.Text;
using SBPGPEntities;
using SBPGPStreams;
using SBUtils;

namespace SBPGP
{
	public delegate void TSBPGPArmoredEvent(object Sender, string Boundary, SBStringList.TElStringList Headers);
	public delegate void TSBPGPCompressedEvent(object Sender);
	public delegate void TSBPGPEncryptedEvent(object Sender, byte[][] KeyIDs, bool IntegrityProtected, bool PassphraseUsed);
	public delegate void TSBPGPSignedEvent(object Sender, byte[][] KeyIDs, SBPGPUtils.TSBPGPSignatureType SignatureType);
	public delegate void TSBPGPCreateOutputStreamEvent(object Sender, string Filename, DateTime TimeStamp, ref Stream Stream, ref bool FreeOnExit);
	public delegate void TSBPGPRequestOutputFileEvent(object Sender, string Filename, DateTime TimeStamp, ref string OutputFile);
	public delegate void TSBPGPFileExtractionStartEvent(object Sender, string Filename, DateTime TimeStamp);
	public delegate void TSBPGPMultipleFilesFoundEvent(object Sender, string TarFilename, ref bool ExtractMultipleFiles);
	public delegate void TSBPGPProgressEvent(object Sender, long Processed, long Total, ref bool Cancel);
	public delegate void TSBPGPGetStubStreamEvent(object Sender, out Stream Stream, out bool FreeStream);
	public delegate void TSBPGPNewStreamEvent(object Sender, TElPGPStream Stream, ref bool Atomic);
	public delegate void TSBPGPSignatureEntityEvent(object Sender, TElPGPSignatureEntity Entity);
	public delegate void TSBPGPHashAlgorithmEvent(object Sender, int HashAlgorithm, int SignatureClass);

	public enum TSBPGPProcessingUnitState
	{
		usPreSignaturePackets,
		usData,
		usPostSignaturePackets
	}

	// Whether the writer hashes data it signs from a buffer or reads the source again.
	public enum TSBPGPSignBufferingMethod
	{
		sbmBuffer,
		sbmRewind
	}

	public enum TSBPGPEncryptionType
	{
		etPublicKey,
		etPassphrase,
		etBoth
	}

	// Where the self-decrypting archive stub comes from.
	public enum TSBPGPStubSource
	{
		ssResource,
		ssFile,
		ssStream
	}

	// Reads the writer's source in blocks of 64 KiB.
	public class TElReadCachingStream
	{
		private Stream FStream;
		private byte[] FCache = new byte[65536];
		private int FCacheStart;
		private int FCacheEnd;

		public Stream Stream
		{
			get { return FStream; }
			set { FStream = value; FCacheStart = 0; FCacheEnd = 0; }
		}

		public int Read(byte[] Buffer, int Offset, int Count)
		{
			int Done = 0;
			while (Done < Count)
			{
				if (FCacheStart == FCacheEnd)
				{
					FCacheStart = 0;
					FCacheEnd = (FStream == null) ? 0 : FStream.Read(FCache, 0, FCache.Length);
					if (FCacheEnd == 0)
						break;
				}
				int N = Math.Min(Count - Done, FCacheEnd - FCacheStart);
				System.Buffer.BlockCopy(FCache, FCacheStart, Buffer, Offset + Done, N);
				FCacheStart += N;
				Done += N;
			}
			return Done;
		}
	}

	// Collects the writer's output and writes it to the destination in blocks of 64 KiB.
	public class TElWriteCachingStream
	{
		private Stream FStream;
		private MemoryStream FCache = new MemoryStream();

		public Stream Stream
		{
			get { return FStream; }
			set { FStream = value; FCache.SetLength(0); }
		}

		public void Write(byte[] Buffer, int Offset, int Count)
		{
			FCache.Write(Buffer, Offset, Count);
			if (FCache.Length >= 65536)
				Flush();
		}

		public void Flush()
		{
			if ((FStream != null) && (FCache.Length > 0))
				FStream.Write(FCache.GetBuffer(), 0, (int)FCache.Length);
			FCache.SetLength(0);
		}
	}

	public partial class TElPGPReader
	{
		private TSBDisposableObjectList FSignatures;
	}

	public partial class TElPGPWriter
	{
		private TSBDisposableObjectList FStreams;
		private TSBDisposableObjectList FSignatures;
	}

	public partial class TElPGPProcessingUnit
	{
		protected internal TSBDisposableObjectList FOnePassPackets;
		protected internal TSBDisposableObjectList FSigPackets;

		// Takes input: it is spooled, the processing stream is made once enough of it is there
		// to tell the format, and the stream then reads the spool.
		public void Write(byte[] Buffer, int Index, int Size)
		{
			if (FInputSpool == null)
				FInputSpool = new byte[0];
			if (FInputSpool.Length < FInputSpoolLen + Size)
				Array.Resize(ref FInputSpool, Math.Max(FInputSpoolLen + Size, 2 * FInputSpool.Length));
			SBUtils.__Global.SBMove(Buffer, Index, FInputSpool, FInputSpoolLen, Size);
			FInputSpoolLen += Size;
			if (FStream == null)
				FStream = CreateProcessingStream();
			while ((FStream != null) && (FInputSpoolLen > 0))
			{
				int Before = FInputSpoolLen;
				FStream.DataAvailable();
				if (FInputSpoolLen == Before)
					break;
			}
		}

		// The processing stream's output is collected for Read.
		protected internal void StreamWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			if (FOutputSpool == null)
				FOutputSpool = new byte[0];
			if (FOutputSpool.Length < FOutputSpoolLen + Size)
				Array.Resize(ref FOutputSpool, Math.Max(FOutputSpoolLen + Size, 2 * FOutputSpool.Length));
			SBUtils.__Global.SBMove(Buffer, Index, FOutputSpool, FOutputSpoolLen, Size);
			FOutputSpoolLen += Size;
		}

		// Binary (1) when the first byte is a packet tag; otherwise the text encoding (2 UTF-8,
		// 3/4 UTF-16 LE/BE, 5/6 UTF-32 LE/BE) from a byte order mark, which Offset skips, or from
		// where the zero bytes of ASCII text fall.
		protected internal int DetectMessageEncoding(byte[] Buffer, int Index, int Size, ref int Offset)
		{
			Offset = 0;
			if ((Buffer[Index] & 0x80) != 0)
			{
				if ((Size >= 3) && (Buffer[Index] == 0xEF) && (Buffer[Index + 1] == 0xBB) && (Buffer[Index + 2] == 0xBF))
				{
					Offset = 3;
					return 2;
				}
				if ((Size >= 4) && (Buffer[Index] == 0xFF) && (Buffer[Index + 1] == 0xFE) && (Buffer[Index + 2] == 0) && (Buffer[Index + 3] == 0))
				{
					Offset = 4;
					return 5;
				}
				if ((Size >= 2) && (Buffer[Index] == 0xFF) && (Buffer[Index + 1] == 0xFE))
				{
					Offset = 2;
					return 3;
				}
				if ((Size >= 2) && (Buffer[Index] == 0xFE) && (Buffer[Index + 1] == 0xFF))
				{
					Offset = 2;
					return 4;
				}
				return 1;
			}
			if ((Size >= 4) && (Buffer[Index] == 0) && (Buffer[Index + 1] == 0) && (Buffer[Index + 2] == 0xFE) && (Buffer[Index + 3] == 0xFF))
			{
				Offset = 4;
				return 6;
			}
			if ((Size >= 4) && (Buffer[Index] == 0) && (Buffer[Index + 1] == 0) && (Buffer[Index + 2] == 0))
				return 6;
			if ((Size >= 4) && (Buffer[Index + 1] == 0) && (Buffer[Index + 2] == 0) && (Buffer[Index + 3] == 0))
				return 5;
			if ((Size >= 2) && (Buffer[Index] == 0))
				return 4;
			if ((Size >= 2) && (Buffer[Index + 1] == 0))
				return 3;
			return 2;
		}

		// 1 for a clear-signed message, 0 for other armor, -1 while the first armor line has not
		// fully arrived.
		protected internal int IsCleartextMessage(int InputEncoding, byte[] Buffer, int Index, int Size)
		{
			Encoding Enc;
			switch (InputEncoding)
			{
				case 3: Enc = new UnicodeEncoding(false, false); break;
				case 4: Enc = new UnicodeEncoding(true, false); break;
				case 5: Enc = new UTF32Encoding(false, false); break;
				case 6: Enc = new UTF32Encoding(true, false); break;
				default: Enc = new UTF8Encoding(false); break;
			}
			string Text = Enc.GetString(Buffer, Index, Size);
			int Begin = Text.IndexOf("-----BEGIN PGP ", StringComparison.Ordinal);
			if (Begin < 0)
				return (Text.Length < 4096) ? -1 : 0;
			int LineEnd = Text.IndexOfAny(new char[] { '\r', '\n' }, Begin);
			if (LineEnd < 0)
				return -1;
			return Text.Substring(Begin, LineEnd - Begin).Trim() == "-----BEGIN PGP SIGNED MESSAGE-----" ? 1 : 0;
		}
	}
}
