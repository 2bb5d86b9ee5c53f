// Lost shared pieces of the archivers (SBArcBase, SBArcCommon, the tar front-end): header-field
// helpers, the operation kinds of OnUserActionNeeded (their numbers as the gzip reader passes them), file
// open modes (the bits TElDiskFileSystemAdapter.FileOpen tests), the archiver package kind, the tar
// stream processor that TElTarReader drives, and TElTarWriter.InternalCompressEntry.
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;

namespace SBArcCommon
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>A little-endian number from its bytes (gzip header fields).</summary>
		public static long BytesToDec(byte[] B)
		{
			long Result = 0;
			for (int i = (B == null ? 0 : B.Length) - 1; i >= 0; i--)
				Result = (Result << 8) | B[i];
			return Result;
		}

		/// <summary>The array without its trailing zero bytes.</summary>
		public static byte[] TruncArray(byte[] B)
		{
			return SBTarUtils.__Global.TruncArray(B);
		}
	}
}

namespace SBArcBase
{
	[ComVisible(true)]
	public enum TSBArchiveOperationKind
	{
		aokExtractFail = 4097,
		aokFileExists = 4098,
		aokFileCreateFail = 4099
	}
}

namespace SBCustomFSAdapter
{
	/// <summary>Open-mode bits of GetFileStream.</summary>
	[ComVisible(true)]
	[Flags]
	public enum TSBFileAccessMode : uint
	{
		fmOpenRead = 1,
		fmOpenWrite = 2,
		fmOpenReadWrite = 3,
		fmCreate = 4
	}

	/// <summary>The same open-mode bits as the tar front-end names them.</summary>
	[ComVisible(true)]
	public enum TSBFileAccessKind : uint
	{
		saReadOnly = 1,
		saCreation = 4
	}
}

namespace SBUtils
{
	/// <summary>Package numbers of SwSPackageIncluded (the archivers ask for 6).</summary>
	[ComVisible(true)]
	public enum TSBPackageKind
	{
		pkArchiver = 6
	}
}

namespace SBTarEntities
{
	[ComVisible(true)]
	public delegate void TSBTarArchiveErrorEvent(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue);

	[ComVisible(true)]
	public delegate void TSBTarFileHeaderLoadedEvent(object Sender, TElTarFileHeader Header);

	/// <summary>
	/// Walks a tar stream one 512-byte header at a time: each DataAvailable reads the next header,
	/// reports it, and skips the entry's data (padded to 512). A zero block or the stream's end
	/// finishes; a bad checksum goes to OnArchiveError, which decides whether to go on.
	/// </summary>
	[ComVisible(true)]
	public class TElTarProcessor : TSBDisposableBase
	{
		protected Stream FStream;
		protected bool FProcessed;

		public event TSBTarFileHeaderLoadedEvent OnTarFileHeaderLoaded;
		public event TSBTarArchiveErrorEvent OnArchiveError;

		public void Process(Stream AStream)
		{
			FStream = AStream;
			FProcessed = false;
		}

		protected void ArchiveError(int ErrorCode, string Message)
		{
			bool TryContinue = false;
			if (OnArchiveError != null)
				OnArchiveError(this, ErrorCode, Message, ref TryContinue);
			if (!TryContinue)
				throw new SBTarUtils.EElTarError(Message);
		}

		public void DataAvailable()
		{
			if (FProcessed)
				return;
			long Offset = FStream.Position;
			byte[] Block = new byte[512];
			int Done = 0;
			while (Done < 512)
			{
				int N = FStream.Read(Block, Done, 512 - Done);
				if (N <= 0)
					break;
				Done += N;
			}
			if (Done == 0 || Array.TrueForAll(Block, b => b == 0))
			{
				FProcessed = true;
				return;
			}
			if (Done < 512)
			{
				FProcessed = true;
				ArchiveError(__Global.TAR_ERROR_HEADERSIZE_CORRUPTED, "Invalid header size");
				return;
			}

			TElTarFileHeader Header = new TElTarFileHeader();
			try
			{
				Header.Base.LoadFromBuffer(Block);
				if (SBUtils.__Global.StringOfBytes(SBUtils.__Global.CloneArray(Block, 257, 5)).ToLowerInvariant() == "ustar")
				{
					Header.HasUStar = true;
					Header.UStar = new TElUStarTarHeader();
					Header.UStar.LoadFromBuffer(SBUtils.__Global.CloneArray(Block, 257, 243));
				}
				long Stored = SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.Base.CheckSum))));
				if (Stored != Header.CalculateCheckSum())
					ArchiveError(__Global.TAR_ERROR_CHECKSUM_CORRUPTED, "Invalid header checksum");
				Header.LocalHeaderOffset = Offset;
				Header.FileSize = SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.Base.Size))));
				if (OnTarFileHeaderLoaded != null)
					OnTarFileHeaderLoaded(this, Header);
				FStream.Seek(((Header.FileSize + 511) / 512) * 512, SeekOrigin.Current);
			}
			finally
			{
				object Ref = Header;
				SBUtils.__Global.FreeAndNil(ref Ref);
			}
		}

		public bool Processed
		{
			get { return FProcessed; }
		}
	}
}
