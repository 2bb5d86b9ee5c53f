// Lost member of SBArcTar.TElTarWriter: InternalCompressEntry, which CompressEntries calls for each
// entry not yet in the archive.
using System;
using System.IO;

namespace SBArcTar
{
	public partial class TElTarWriter
	{
		/// <summary>
		/// Appends one new entry to the temp stream: its header, its data through the processing
		/// unit, and the zero padding to a whole 512-byte block.
		/// </summary>
		protected internal void InternalCompressEntry(TElTarArchiveDirectoryEntry Entry)
		{
			bool DoCompress = true;
			if (!Entry.Process)
				return;
			DoCompressionStart(Entry, ref DoCompress);
			if (!DoCompress)
			{
				Entry.Process = false;
				FOverallProcessed += Entry.FileSize;
				return;
			}

			long HeaderPos = FOutputTempStream.Position;
			if (!Entry.IsDirectory)
				InternalBeginCompression(Entry);
			if (!Entry.SaveHeaderToStream(FOutputTempStream))
				throw new SBTarUtils.EElTarError("Error while writing file");
			if (!Entry.IsDirectory)
			{
				ulong Last = ulong.MaxValue;
				while (FProcessed < Entry.FileSize && FProcessed != Last)
				{
					Last = FProcessed;
					InternalUpdateCompression(Entry);
				}
				InternalFinishCompression(Entry);
				FOverallProcessed += Entry.FileSize;
			}
			int Pad = (int)((512 - FOutputTempStream.Position % 512) % 512);
			if (Pad > 0)
				FOutputTempStream.Write(new byte[Pad], 0, Pad);
			Entry.LocalHeaderOffset = HeaderPos;
			Entry.FAlreadyCompressed = true;
			FEntryCounter++;
			DoCompressionFinished(Entry);
		}
	}
}
