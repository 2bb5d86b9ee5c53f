/*
 * Reads and writes tar archives on a stream. The reader's constructor scans the whole stream once
 * through LoadLibrary. LoadLibrary calls ReadNextItem for each 512-byte header and records the
 * parsed header and the data offset of each entry in FTarContent. The indexer and ExtractToStream
 * then work from that list, seeking the shared stream to a recorded offset. The writer empties its
 * stream at construction, keeps owner and group ids, and Flush appends the zero blocks that end an
 * archive. Destroy on both classes releases the per-entry header byte arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using System.IO;

using SBUtils;
using SBTypes;
using SBStrUtils;

#pragma warning disable 1591, 0183, 1573

namespace SBTar
{
//----------------------------------------------------------------------------
// TElTarReaderLow                                                             
//----------------------------------------------------------------------------
[SBTypes.PopulateAsyncMethods(true)]
[System.Runtime.InteropServices.ComVisible(true)]
public class TElTarReaderLow : TSBDisposableBase
{
	
	//-- Var section -------------------------------------------------------------
	protected Stream FTarStream;
	
	/// <summary>
	/// One entry per header found, in stream order. FilePos holds the stream offset where the
	/// entry's data begins, taken from ReadNextItem's result.
	/// </summary>
	protected TElTarEntryLow[] FTarContent;
	
	//-- Function/Procedure section ----------------------------------------------
	protected int GetFilesCount()
	{
		// A null list counts as zero entries.
		TElTarEntryLow[] content = FTarContent;
		int result = content != null ? content.Length : 0;
		
		
		return result;
	}
	
	//-- Function/Procedure section ----------------------------------------------
	
	protected long ReadNextItem(ref TElTarEntryLow Item, bool MoveToNext)
	{
		byte[] Buffer = null;
		byte[] T = null;
		// The result stays -1 when any read comes up short, so a truncated archive gives -1. It is
		// 0 for an all-zero header, the end block. Otherwise it is the offset just past the
		// 512-byte header, where the entry's data starts.
		long result = -1;
		
		// The first 257 bytes of a header block hold the base fields that ByteToBaseHeader parses.
		SBUtils.__Global.SetLength(ref T, 257);
		int Count = FTarStream.Read(T, 0, 257);
		
		if (Count != 257)
			return result;
		
		__Global.ByteToBaseHeader(T, ref Item.Base);
		SBUtils.__Global.SetLength(ref Buffer, 257);
		SBUtils.__Global.FillChar(Buffer, 257, (byte)0, 0);
		
		// If the first 257 bytes are all zero, the block is taken as the end marker, and the
		// stream is left just after those bytes.
		if (SBUtils.__Global.CompareMem(T, Buffer))
		{
			result = 0;
			return result;
		}
		
		SBUtils.__Global.SetLength(ref Buffer, 5);
		Count = FTarStream.Read(Buffer, 0, 5);
		
		if (Count != 5)
			return result;
		
		// The five bytes are only peeked to test for the USTAR magic, so the stream seeks back and
		// the extended fields can be read from their start.
		FTarStream.Seek(-5L, SeekOrigin.Current);
		Item.HasUStar = false;
		
		// The match ignores case because the bytes are uppercased before the comparison.
		if (SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBUppercase(Buffer)) == "USTAR")
		{
			Item.HasUStar = true;
			SBUtils.__Global.SetLength(ref T, 88);
			Count = FTarStream.Read(T, 0, 88);
			
			if (Count != 88)
				return result;
			
			__Global.ByteToUStarHeader(T, ref Item.UStar);
		}
		
		// Skips the rest of the block: 257 + 255 = 512 without USTAR, and 257 + 88 + 167 = 512
		// with it. The position after this seek is the returned data offset.
		long val = 255;
		
		if (Item.HasUStar)
			val = val - 88;
		
		result = FTarStream.Seek(val, SeekOrigin.Current);
		// Size is an octal text field that is trimmed and converted. For example, a field reading
		// 1750 gives 1000 bytes.
		SBUtils.__Global.SetLength(ref T, Item.Base.Size != null ? Item.Base.Size.Length : 0);
		SBUtils.__Global.SBMove(Item.Base.Size, 0, T, 0, Item.Base.Size != null ? Item.Base.Size.Length : 0);
		string s = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(T));
		Item.FileSize = __Global.Oct2Dec(s);
		val = 0;
		
		// Data is padded to whole 512-byte blocks. For example, 1000 bytes skip (1000 + 511) / 512
		// * 512 = 1024 bytes, which leaves the stream on the next header.
		if (MoveToNext)
			val = ((Item.FileSize + 511) / 512) * 512;
		
		FTarStream.Seek(val, SeekOrigin.Current);
		
		
		return result;
	}
	
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public TElFileTarHeaderLow GetItemInfo(int FileIndex)
	{
		// Indices at or past the entry count raise EElTarErrorLow. The fields below are converted
		// from the stored raw header bytes on every call.
		if (FileIndex >= ((FTarContent != null) ? FTarContent.Length : 0))
			throw new EElTarErrorLow(string.Format("Out of TAR library index", FileIndex.ToString()));
		
		TElBaseTarHeaderLow B = FTarContent[FileIndex].Base;
		TElFileTarHeaderLow result;
		result.Name = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(B.Name)));
		result.Size = __Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(B.Size))));
		result.MTime = SBUtils.__Global.UnixTimeToDateTime(__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(B.MTime)))));
		// Link keeps the raw first byte of the header's link field, with no conversion.
		result.Link = B.Link[0];
		result.LinkName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(B.LinkName)));
		return result;
	}
	
	//-- Constructor/Destructor section ------------------------------------------
	public TElTarReaderLow(Stream TarStream)
	{
		// The whole archive is scanned during construction. The stream must therefore be readable
		// and seekable, and it must sit at the archive's first header.
		FTarStream = TarStream;
		FTarContent = new TElTarEntryLow[0];
		LoadLibrary();
	}
	
	//-- Function/Procedure section ----------------------------------------------
	
	public override void Destroy()
	{
		// The stream reference is only dropped here; the stream is not closed.
		FTarStream = null;
		
		for (int i = 0; i < ((FTarContent != null) ? FTarContent.Length : 0); i++)
		{
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.Name);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.Mode);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.UID);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.GID);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.Size);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.MTime);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.CheckSum);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.Link);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.LinkName);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].UStar.Magic);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].UStar.UName);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].UStar.GName);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].UStar.DevMajor);
			SBUtils.__Global.ReleaseArray(ref FTarContent[i].UStar.DevMinor);
		}
		
		SBUtils.__Global.SetLength(ref FTarContent, 0);
		base.Destroy();
	}
	
	//-- Function/Procedure section ----------------------------------------------
	public bool ExtractToStream(int Index, Stream Stream)
	{
		byte[] ExtractBuffer = null;
		
		if (Index >= ((FTarContent != null) ? FTarContent.Length : 0))
			throw new EElTarErrorLow(string.Format("Out of TAR library index", Index.ToString()));
		
		// FilePos is the data offset recorded by LoadLibrary, so extraction does not depend on
		// where earlier reads left the shared stream.
		long Position = FTarStream.Seek(FTarContent[Index].FilePos, SeekOrigin.Begin);
		
		if (Position != FTarContent[Index].FilePos)
			throw new EElTarErrorLow(string.Format("Out of TAR", FTarContent[Index].FilePos.ToString()));
		
		// Copies in 10240-byte chunks. For example, a 25000-byte entry goes out as 10240, 10240
		// and 4520 bytes.
		SBUtils.__Global.SetLength(ref ExtractBuffer, 10240);
		long Count = FTarContent[Index].FileSize;
		
		while (Count != 0)
		{
			int Readed;
			
			if (Count > 10240)
				Readed = 10240;
			else
				Readed = (int)Count;
			
			long TPosition = FTarStream.Read(ExtractBuffer, 0, Readed);
			
			if (Readed != TPosition)
				throw new EElTarErrorLow(string.Format("Error while reading file", "TAR"));
			
			// The write is checked by how far the target's Position moves, so the target stream
			// must report Position.
			TPosition = Stream.Position;
			Stream.Write(ExtractBuffer, 0, Readed);
			TPosition = Stream.Position - TPosition;
			
			if (Readed != TPosition)
				throw new EElTarErrorLow(string.Format("Error while writing file", ""));
			
			Count = Count - Readed;
		}
		
		
		return true;
	}
	
	public void LoadLibrary()
	{
		// Each pass appends a blank entry and fills it from the next header. The loop stops once
		// ReadNextItem returns 0 for the zero end block or -1 for a short read.
		SBUtils.__Global.SetLength(ref FTarContent, ((FTarContent != null) ? FTarContent.Length : 0) + 1);
		__Global.FillItem(ref FTarContent[((FTarContent != null) ? FTarContent.Length : 0) - 1]);
		FTarContent[((FTarContent != null) ? FTarContent.Length : 0) - 1].FilePos = ReadNextItem(ref FTarContent[((FTarContent != null) ? FTarContent.Length : 0) - 1], true);
		
		while (FTarContent[((FTarContent != null) ? FTarContent.Length : 0) - 1].FilePos > 0)
		{
			SBUtils.__Global.SetLength(ref FTarContent, ((FTarContent != null) ? FTarContent.Length : 0) + 1);
			__Global.FillItem(ref FTarContent[((FTarContent != null) ? FTarContent.Length : 0) - 1]);
			FTarContent[((FTarContent != null) ? FTarContent.Length : 0) - 1].FilePos = ReadNextItem(ref FTarContent[((FTarContent != null) ? FTarContent.Length : 0) - 1], true);
		}
		
		// Drops that final sentinel entry. For example, an empty stream gives one -1 entry, which
		// is then removed, leaving zero entries.
		SBUtils.__Global.SetLength(ref FTarContent, ((FTarContent != null) ? FTarContent.Length : 0) - 1);
		
		if (((FTarContent != null) ? FTarContent.Length : 0) > 0 && FTarContent[((FTarContent != null) ? FTarContent.Length : 0) - 1].FilePos == -1)
			throw new EElTarErrorLow(string.Format("Corrupted data", ""));
	}
	
	//-- Property section --------------------------------------------------------
	[System.Runtime.CompilerServices.IndexerName("Files")]
	public TElFileTarHeaderLow this[int Index]
	{
		get
		{
			return GetItemInfo(Index);
		}
	}
	
	public int FilesCount
	{
		get
		{
			return GetFilesCount();
		}
	}
}


//----------------------------------------------------------------------------
// TElTarWriterLow                                                             
//----------------------------------------------------------------------------
[SBTypes.PopulateAsyncMethods(true)]
[System.Runtime.InteropServices.ComVisible(true)]
public partial class TElTarWriterLow : TSBDisposableBase
{
	
	//-- Var section -------------------------------------------------------------
	protected Stream FTarStream;
	
	/// <summary>
	/// Backing field of the UID property.
	/// </summary>
	protected int FTarUID;
	
	/// <summary>
	/// Backing field of the GID property.
	/// </summary>
	protected int FTarGID;
	
	protected int FTarMode;
	
	/// <summary>
	/// Header record that FillItem sets to defaults at construction and that Destroy releases.
	/// </summary>
	protected TElTarEntryLow FTarItem;
	
	//-- Constructor/Destructor section ------------------------------------------

	public TElTarWriterLow(Stream TarStream)
	{
		__Global.FillItem(ref FTarItem);
		FTarStream = TarStream;
		// Any existing content of the stream is discarded, so the archive is always written from
		// offset zero.
		FTarStream.SetLength(0);
		FTarStream.Position = 0;
	}
	
	//-- Function/Procedure section ----------------------------------------------
	
	public override void Destroy()
	{
		FTarStream = null;
		SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Name);
		SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Mode);
		SBUtils.__Global.ReleaseArray(ref FTarItem.Base.UID);
		SBUtils.__Global.ReleaseArray(ref FTarItem.Base.GID);
		SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Size);
		SBUtils.__Global.ReleaseArray(ref FTarItem.Base.MTime);
		SBUtils.__Global.ReleaseArray(ref FTarItem.Base.CheckSum);
		SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Link);
		SBUtils.__Global.ReleaseArray(ref FTarItem.Base.LinkName);
		SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.Magic);
		SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.UName);
		SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.GName);
		SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.DevMajor);
		SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.DevMinor);
		base.Destroy();
	}
	
	//-- Function/Procedure section ----------------------------------------------
	
	public void Flush()
	{
		byte[] EOFArea = null;
		long Count = 0;
		
		// The 1024 zero bytes are two 512-byte zero blocks; the reader's ReadNextItem treats a
		// zero header as the end of the archive. Each call appends another 1024 bytes, so Flush
		// belongs after the last entry.
		SBUtils.__Global.SetLength(ref EOFArea, 1024);
		SBUtils.__Global.FillChar(EOFArea, 1024, (byte)0, 0);
		Count = FTarStream.Position;
		FTarStream.Write(EOFArea, 0, 1024);
		// Success is judged by how far the position moved, so a write that advances less than 1024
		// bytes raises EElTarErrorLow.
		Count = FTarStream.Position - Count;
		
		if (Count != 1024)
			throw new EElTarErrorLow(string.Format("Error while writing file", ""));
	}
	
	//-- Property section --------------------------------------------------------
	public int UID
	{
		get
		{
			return FTarUID;
		}
		set
		{
			FTarUID = value;
		}
	}
	
	public int GID
	{
		get
		{
			return FTarGID;
		}
		set
		{
			FTarGID = value;
		}
	}
}

}
