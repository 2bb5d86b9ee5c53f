/*
 * Writes a single-entry gzip archive from data staged by Add, which copies a file or stream into
 * the in-memory FInputStream and fills FAttributes. Compress chooses the output: a caller stream,
 * a file opened through the file-system adapter, or the reader's own FWorkStream. Every path then
 * runs InternalCompress, which works in three steps. InternalBeginCompression gets the source
 * stream, builds one compressing unit and writes the header. InternalUpdateCompression is called
 * repeatedly, feeding 64 KiB blocks through FBuffer until FProcessed reaches FFileSize.
 * InternalFinishCompression writes the CRC32 and size trailer, after which the output is truncated
 * at its current position.
 */
using SBArcBase;
using SBCustomFSAdapter;
using SBStreams;
using SBStrUtils;
using SBUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SBArcGZip
{
	/// <summary>
	/// Writes .gz archives
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[System.ComponentModel.ToolboxItem(true)]
	[ComVisible(true)]
	public class TElGZipWriter : TElGZipReader
	{
		public class MetaClass : TElGZipReader.MetaClass
		{
			internal static readonly MetaClass fInstance;

			public MetaClass()
				: base()
			{
			}

			public static MetaClass Instance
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
					return typeof(TElGZipWriter);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new(SBUtils.TSBComponentBase AOwner)
			{
				object result;
				result = new TElGZipWriter(AOwner);
				return @result;
			}

			public object @new()
			{
				object result;
				result = new TElGZipWriter();
				return @result;
			}
		}

		/// <summary>
		/// Byte count to compress, set by Add. It drives the loop in InternalCompress and is
		/// lowered to FProcessed if the source ends early.
		/// </summary>
		protected internal long FFileSize;

		/// <summary>
		/// In-memory copy made by Add. DoCompressionStreamNeeded prefers it over the event, and
		/// Close frees it.
		/// </summary>
		protected internal System.IO.Stream FInputStream;

		/// <summary>
		/// True when output goes to the reader's FWorkStream: InternalCompress then rewinds to
		/// offset 0, and Compress(string) leaves the stream open.
		/// </summary>
		protected internal bool FSameArchive;

		/// <summary>
		/// Set by Compress only for the duration of one compression.
		/// </summary>
		protected internal System.IO.Stream FOutputStream;

		protected internal bool FOwnOutputStream;

		/// <summary>
		/// Position of archive in output stream
		/// </summary>
		protected internal ulong FOutputStreamBeginOffset;

		// gzip parameters

		/// <summary>
		/// Sets compression level
		/// </summary>
		protected internal uint FCompressionLevel;

		/// <summary>
		/// Source read block by block during compression; it is either FInputStream or a stream
		/// supplied by OnCompressionStreamNeeded.
		/// </summary>
		protected internal System.IO.Stream FCompressionStream;

		/// <summary>
		/// InternalFinishCompression closes and frees FCompressionStream only when this is true;
		/// DoCompressionStreamNeeded sets it false in both of its branches.
		/// </summary>
		protected internal bool FOwnCompressionStream;

		/// <summary>
		/// Must be in 0..250 when compression starts, otherwise CreateCompressionProcessingUnits
		/// throws.
		/// </summary>
		protected internal uint FWorkFactor;

		protected internal TSBGZipCompressionStreamNeededEvent FOnCompressionStreamNeeded;

		/// <summary>
		/// Returns "NTFS" whatever ADisk is, so Add(string) always reaches the branch that stores
		/// file-system code 11.
		/// </summary>
		private string GetFileSystemName(string ADisk)
		{
			return "NTFS";
		}

		/// <summary>
		/// Rebuilds FProcessingUnits as a list holding one TElGZipCompressingUnit that writes
		/// straight to FOutputStream. The unit is initialized before any data is fed to it.
		/// </summary>
		protected internal void CreateCompressionProcessingUnits()
		{
			ClearProcessingUnits();
			// Level is validated here rather than in the setter, so a level of 0 or 10 fails only
			// when compression starts.
			if ((FCompressionLevel < 1) || (FCompressionLevel > 9))
			{
				throw new EElGZipError("Invalid compression level");
			}
			if ((FWorkFactor < 0) || (FWorkFactor > 250))
			{
				throw new EElGZipError("Invalid work factor");
			}
			{
				// With stop 0 this loop adds exactly one empty slot, which the next line fills.
				int i = 0;
				int stop = 0;
				if (i <= stop)
				{
					do
					{
						FProcessingUnits.Add(null);
						i++;
					} while (i != stop + 1);
				}
			}
			FProcessingUnits[0] = new TElGZipCompressingUnit();
			((TElGZipCompressingUnit)FProcessingUnits[0]).OutputStream = FOutputStream;
			((TElGZipCompressingUnit)FProcessingUnits[0]).CompressionLevel = FCompressionLevel;
			int stop2 = FProcessingUnits.Count - 1;
			{
				int i = 0;
				if (i <= stop2)
				{
					do
					{
						((TElGZipCompressingUnit)FProcessingUnits[i]).InitializeProcessing();
						i++;
					} while (i != stop2 + 1);
				}
			}
		}


		/// <summary>
		/// The source must be obtained before anything is written, so a missing source throws while
		/// the output is still untouched. The units are then built and the gzip header is written.
		/// </summary>
		protected internal void InternalBeginCompression()
		{
			byte[] hdr = new byte[0];
			byte[] bytes = new byte[0];
			DoCompressionStreamNeeded(ref FCompressionStream);
			if (FCompressionStream == null)
			{
				throw new EElGZipError("No input for compression");
			}
			CreateCompressionProcessingUnits();
			try
			{
				// Fixed 10-byte gzip header: magic bytes 31 and 139, method 8 (deflate), the flag
				// byte, a 4-byte modification time in Unix seconds, extra flags and the OS code.
				SBUtils.__Global.SetLength(ref hdr, 10);
				hdr[0] = 31;
				hdr[1] = 139;
				hdr[2] = 8;
				hdr[3] = FAttributes.Flag;
				bytes = __Global.DecToBytes((long)(SBUtils.__Global.DateTimeToUnixTime(FAttributes.ModifyTime)), 4);
				SBUtils.__Global.SBMove(bytes, 0, hdr, 4, 4);
				hdr[8] = FAttributes.ExtraFlag;
				hdr[9] = FAttributes.FileSystemCode;
				// Optional fields are appended in gzip order: extra, name, comment, header CRC.
				// Each one grows hdr by its size; for example, the name "a.txt" turns 10 bytes
				// into 16 (5 bytes plus a terminating 0).
				if (FAttributes.HasExtra)
				{
					// Extra field is a 2-byte length followed by the data; a null ExtraField
					// writes length 0 and no data.
					int extraLength = (FAttributes.ExtraField != null) ? FAttributes.ExtraField.Length : 0;
					SBUtils.__Global.SetLength(ref hdr, ((hdr == null) ? 0 : hdr.Length) + 2);
					bytes = __Global.DecToBytes((long)extraLength, 2);
					hdr[hdr.Length - 2] = bytes[0];
					hdr[hdr.Length - 1] = bytes[1];
					SBUtils.__Global.SetLength(ref hdr, hdr.Length + extraLength);
					SBUtils.__Global.SBMove(FAttributes.ExtraField, 0, hdr, hdr.Length - extraLength, extraLength);
				}
				if (FAttributes.HasName)
				{
					// Name is stored zero-terminated after any extra field.
					bytes = FilenameToBytes(FAttributes.FileName);
					int nameLength = (bytes != null) ? bytes.Length : 0;
					SBUtils.__Global.SetLength(ref hdr, ((hdr == null) ? 0 : hdr.Length) + nameLength);
					SBUtils.__Global.SBMove(bytes, 0, hdr, hdr.Length - nameLength, nameLength);
					SBUtils.__Global.SetLength(ref hdr, (int)(((hdr == null) ? 0 : hdr.Length) + 1));
					hdr[((hdr == null) ? 0 : (hdr.Length - 1))] = 0;
				}
				if (FAttributes.HasComment)
				{
					// Comment is encoded with the same FilenameToBytes conversion and is also
					// zero-terminated.
					bytes = FilenameToBytes(FAttributes.Comment);
					int commentLength = (bytes != null) ? bytes.Length : 0;
					SBUtils.__Global.SetLength(ref hdr, ((hdr == null) ? 0 : hdr.Length) + commentLength);
					SBUtils.__Global.SBMove(bytes, 0, hdr, hdr.Length - commentLength, commentLength);
					SBUtils.__Global.SetLength(ref hdr, (int)(((hdr == null) ? 0 : hdr.Length) + 1));
					hdr[((hdr == null) ? 0 : (hdr.Length - 1))] = 0;
				}
				if (FAttributes.HasCRC)
				{
					// Grows hdr by exactly 2 bytes (Length - 1 + 1 + 1 + 1), and the next lines
					// place CRC16 in those last two bytes.
					SBUtils.__Global.SetLength(ref hdr, (((hdr == null) ? 0 : (hdr.Length - 1)) + 1) + 1 + 1);
					bytes = __Global.DecToBytes((long)FAttributes.CRC16, 2);
					SBUtils.__Global.SBMove(bytes, 0, hdr, (((hdr == null) ? 0 : (hdr.Length - 1)) + 1) - 2, 2);
				}
				// Header goes out at the current output position, before any compressed data.
				FOutputStream.Write(hdr, 0, (hdr == null) ? 0 : (hdr.Length - 1) + 1);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref hdr);
				SBUtils.__Global.ReleaseArray(ref bytes);
			}
			// Resets the counter so the update loop and progress start from 0.
			FProcessed = 0;
		}

		/// <summary>
		/// Reads at most one 64 KiB block, clipped to the bytes still left: with FFileSize 100000
		/// and 65536 done, this reads 34464. If Read returns 0 early, the size is trimmed to the
		/// bytes already read, so the caller's loop ends.
		/// </summary>
		protected internal void InternalUpdateCompression()
		{
			bool cancel = false;
			int bytesRead = 0;
			bytesRead = 65536;
			if (FFileSize - (long)FProcessed < bytesRead)
			{
				bytesRead = (int)(FFileSize - (long)FProcessed);
			}
			// Read may return fewer bytes than requested; only the returned count is compressed
			// and added to FProcessed.
			bytesRead = FCompressionStream.Read(FBuffer, 0, bytesRead);
			if (bytesRead == 0)
			{
				FFileSize = (long)FProcessed;
			}
			((TElGZipCompressingUnit)FProcessingUnits[0]).ProcessBlock(FBuffer, 0, ref bytesRead);
			FProcessed = (ulong)((long)FProcessed + bytesRead);
			// A handler that sets cancel makes this throw. InternalCompress still finalizes in its
			// finally block, but skips the truncation.
			DoProgress(FProcessed, (ulong)FFileSize, ref cancel);
			if (cancel)
			{
				throw new EElGZipOperationCancelledError("Synchronous operation has been cancelled");
			}

		}

		/// <summary>
		/// Finalizes every unit, takes the compressed size from the last unit and the CRC32 from
		/// the first. With the single unit built here, both come from the same object.
		/// </summary>
		protected internal void InternalFinishCompression()
		{
			int stop = FProcessingUnits.Count;
			{
				int i = 0;
				if (i <= stop - 1)
				{
					do
					{
						((TElGZipCompressingUnit)FProcessingUnits[i]).FinalizeProcessing();
						i++;
					} while (i != stop);
				}
			}
			FCompressedSize = (long)((TElGZipCompressingUnit)FProcessingUnits[stop - 1]).WrittenData;
			FAttributes.CRC32 = ((TElGZipCompressingUnit)FProcessingUnits[0]).CRC32;
			byte[] buf = new byte[0];

			try
			{
				// 8-byte gzip trailer: the 4-byte CRC32 of the uncompressed data, then
				// FAttributes.FileSize in 4 bytes.
				buf = __Global.DecToBytes((long)(FAttributes.CRC32), 4);
				FOutputStream.Write(buf, 0, (buf == null) ? 0 : (buf.Length - 1) + 1);
				buf = __Global.DecToBytes(FAttributes.FileSize, 4);
				FOutputStream.Write(buf, 0, (buf == null) ? 0 : (buf.Length - 1) + 1);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
			}
			// Units are cleared before the source is released, so a later compression starts from
			// an empty list.
			ClearProcessingUnits();
			if (FOwnCompressionStream && (FCompressionStream != null))
			{
				FCompressionStream.Close();
				object hlp = FCompressionStream;
				SBUtils.__Global.FreeAndNil(ref hlp);
				FCompressionStream = (System.IO.Stream)hlp;
			}
		}

		/// <summary>
		/// License check, then a 64 KiB work buffer that InternalUpdateCompression reads into.
		/// </summary>
		protected internal void InternalCompress()
		{
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded(6))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			SBUtils.__Global.SetLength(ref FBuffer, 65536);
			// Rewriting the archive overwrites the work stream from offset 0; any other output
			// keeps its existing bytes, and the start offset is remembered.
			if (FSameArchive)
			{
				FOutputStreamBeginOffset = 0;
				FOutputStream.Seek(0, System.IO.SeekOrigin.Begin);
			}
			else
			{
				FOutputStreamBeginOffset = (ulong)FOutputStream.Position;
			}
			InternalBeginCompression();
			try
			{
				// With FFileSize 0 the loop body never runs, and only a header and trailer are
				// written.
				while ((FFileSize >= 0) && (FProcessed < (ulong)FFileSize))
				{
					InternalUpdateCompression();
				}
			}
			finally
			{
				// Runs in finally, so the trailer is written and the units are cleared even when
				// an update throws.
				InternalFinishCompression();
			}
			// Cuts off anything after the trailer, such as leftover bytes of a longer archive that
			// was rewritten in place.
			FOutputStream.SetLength(FOutputStream.Position);
		}

		/// <summary>
		/// Chooses the source by precedence: FInputStream, rewound to 0, otherwise the
		/// OnCompressionStreamNeeded handler. If neither applies, Stream stays null.
		/// </summary>
		protected internal void DoCompressionStreamNeeded(ref System.IO.Stream Stream)
		{
			TElCustomFileSystemAdapter adapter = CurrentFSAdapter();
			Stream = null;
			if (FInputStream != null)
			{
				FOwnCompressionStream = false;
				Stream = FInputStream;
				Stream.Position = 0;
			}
			else if (FOnCompressionStreamNeeded != null)
			{
				FOwnCompressionStream = false;
				FOnCompressionStreamNeeded(this, ref Stream);
			}
		}

		/// <summary>
		/// Creates and initializes an instance of TElGZipWriter
		/// </summary>
		/// <param name="AOwner">
		/// a TElGZipWriter's owner
		/// </param>
		public TElGZipWriter(SBUtils.TSBComponentBase AOwner)
			: base(AOwner)
		{
			// Defaults: compression level 6 and work factor 30, both inside the ranges
			// CreateCompressionProcessingUnits accepts.
			FNewArchive = false;
			FInputStream = null;
			FOutputStream = null;
			FOwnOutputStream = false;
			FCompressionStream = null;
			FOwnCompressionStream = false;
			FOnCompressionStreamNeeded = null;
			FFileSize = 0;
			FCompressionLevel = 6;
			FWorkFactor = 30;

		}

		/// <summary>
		/// Creates and initializes an instance of TElGZipWriter
		/// </summary>
		public TElGZipWriter()
			: this(null)
		{
		}

		public override void Destroy()
		{
			// Drops the references without closing the streams.
			FOutputStream = null;
			FCompressionStream = null;
			base.Destroy();
		}

		/// <summary>
		/// Prepare component to creation (compression) of new archive
		/// </summary>
		public void CreateArchive()
		{
			// Marks a fresh, opened archive with empty attributes. For such an archive, Compress
			// refuses a null destination or the work stream.
			SBUtils.__Global.CheckLicenseKey(11);
			if (!SBUtils.__Global.SwSPackageIncluded(6))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				SBArcBase.__Global.TickCounter();
			}
			FNewArchive = true;
			FOpened = true;
			FOwnOutputStream = false;
			FInputStream = null;
			FOutputStream = null;
			FAttributes = new TElGZipFileAttributes();
		}

		/// <summary>
		/// Opens the specified gzip archive and reads the archive attributes.
		/// </summary>
		/// <param name="FileName">
		/// Specified the name of the archive to open.
		/// </param>
		/// <param name="ReadOnly">
		/// When True - opens archive as read-only, False - opens archive as read-write archive
		/// </param>
		public override void Open(string FileName, bool ReadOnly)
		{
			// After the base open, clears any earlier input reference so FInputStream no longer
			// points at previously staged data.
			base.Open(FileName, ReadOnly);
			FInputStream = null;
		}

		/// <summary>
		/// Opens the gzip archive and reads the archive attributes from the stream.
		/// detects if archive is read-only depending on stream properties.
		/// </summary>
		/// <param name="Stream">
		/// Stream containing the gzip archive
		/// </param>
		public override void Open(System.IO.Stream Stream)
		{
			base.Open(Stream);
			FInputStream = null;
		}

		/// <summary>
		/// Specifies a file to compress
		/// </summary>
		/// <param name="FileName">
		/// File to compress
		/// </param>
		public bool Add(string FileName)
		{
			// If data is already staged or an archive is open, the user is asked with default
			// 4097. 4097 returns false unchanged, 4098 throws, 4099 replaces the staged data, and
			// any other value throws.
			bool result = false;
			int code = 0;
			System.IO.Stream fileStream = new System.IO.MemoryStream();
			object tmp = null;
			if ((FInputStream != null) || (FWorkStream != null))
			{
				code = 4097;
				DoUserActionNeeded(4101, (string)("Archive already contain a file"), ref code);
				if (code == 4098)
				{
					throw new EElGZipError((string)("Archive already contain a file"));
				}
				else if (code == 4097)
				{
					return result;
				}
				else if (code != 4099)
				{
					throw new EElGZipError((string)("Invalid action requested"));
				}
			}
			// The whole file is copied into memory; the file stream is freed in finally, and a
			// nonzero adapter code raises an adapter error after that.
			TElCustomFileSystemAdapter adapter = CurrentFSAdapter();
			if (adapter.FileExists(FileName))
			{
				try
				{
					code = adapter.GetFileStream(FileName, 1, TSBFileShareMode.ssmDenyWrite, ref fileStream);
					if (code == 0)
					{
						FInputStream = new System.IO.MemoryStream();
						SBStreams.__Global.CopyStream(fileStream, FInputStream, 0, fileStream.Length, true);
						FInputStream.Position = 0;
					}
				}
				finally
				{
					tmp = fileStream;
					SBUtils.__Global.FreeAndNil(ref tmp);
					fileStream = (System.IO.Stream)tmp;
				}
				if (code != 0)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(code, FileName);
				}
				// Only the modification time is taken from the entry information; a failed lookup
				// throws "Invalid path".
				TElVFSEntryInformation entryInfo = new TElVFSEntryInformation();

				try
				{
					if (adapter.GetEntryInformation(FileName, entryInfo) != 0)
					{
						throw new EElGZipError((string)("Invalid path"));
					}
					FAttributes.ModifyTime = entryInfo.DateModified;
				}
				finally
				{
					tmp = entryInfo;
					SBUtils.__Global.FreeAndNil(ref tmp);
					entryInfo = (TElVFSEntryInformation)tmp;
				}
				// Only the last path component is stored. If it is empty, HasName keeps its
				// earlier value.
				if (SBStrUtils.__Global.PathLastComponent(FileName) != "")
				{
					FAttributes.FileName = SBStrUtils.__Global.PathLastComponent(FileName);
					FAttributes.HasName = true;
				}
				FAttributes.FileSize = FInputStream.Length;
				string fileSystemName = GetFileSystemName(SBStrUtils.__Global.ZipPathFirstComponent(FileName));
				if ((fileSystemName == "FAT") || (fileSystemName == "FAT32"))
				{
					FAttributes.FileSystemCode = 0;
				}
				else if (fileSystemName == "NTFS")
				{
					FAttributes.FileSystemCode = 11;
				}
				else
				{
					FAttributes.FileSystemCode = 255;
				}
				// FFileSize and FAttributes.FileSize both equal the copied length, so the loop
				// bound and the trailer size agree.
				FFileSize = FInputStream.Length;
			}
			else
			{
				throw new EElGZipError((string)("Invalid path"));
			}
			return true;
		}


		/// <summary>
		/// Specifies a stream to compress
		/// </summary>
		/// <param name="Stream">
		/// Stream to compress
		/// </param>
		/// <param name="FileName">
		/// Original filename, to be stored in the gz archive
		/// </param>
		public bool Add(System.IO.Stream Stream, string FileName = "")
		{
			// Same replace prompt as the file overload. The stream's data is copied into memory,
			// so the caller keeps ownership of Stream.
			bool result = false;
			if ((FInputStream != null) || (FWorkStream != null))
			{
				int action = 4097;
				DoUserActionNeeded(4101, (string)("Archive already contain a file"), ref action);
				if (action == 4098)
				{
					throw new EElGZipError((string)("Archive already contain a file"));
				}
				else if (action == 4097)
				{
					return result;
				}
				else if (action != 4099)
				{
					throw new EElGZipError((string)("Invalid action requested"));
				}
			}
			FInputStream = new System.IO.MemoryStream();
			SBStreams.__Global.CopyStream(Stream, FInputStream, 0, Stream.Length, true);
			FInputStream.Position = 0;
			if (SBStrUtils.__Global.PathLastComponent(FileName) != "")
			{
				FAttributes.FileName = SBStrUtils.__Global.PathLastComponent(FileName);
				FAttributes.HasName = true;
			}
			FAttributes.FileSize = FInputStream.Length;
			// OS code is fixed at 11, and ModifyTime is not touched, so it keeps whatever value
			// FAttributes already had.
			FAttributes.FileSystemCode = 11;
			FFileSize = FInputStream.Length;
			// This returns true on success, like the file overload.
			return true;
		}

		/// <summary>
		/// Compresses data to stream. 
		/// </summary>
		/// <param name="Destination">
		/// Destination stream for compressed data
		/// </param>
		public virtual void Compress(System.IO.Stream Destination)
		{
			// A null Destination, or the reader's own work stream, means "rewrite in place", which
			// needs an opened archive that is not new. Any other stream is written at its current
			// position and is never closed here.
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				SBArcBase.__Global.TickCounter();
			}
			if ((Destination == null) || (FWorkStream == Destination))
			{
				if (!FOpened)
				{
					throw new EElGZipFatalError((string)("Archive is not opened"));
				}
				if (NewArchive)
				{
					throw new EElGZipFatalError((string)("For the new archive must be specified file or stream"));
				}
				FSameArchive = true;
				FOutputStream = FWorkStream;
			}
			else
			{
				FSameArchive = false;
				FOutputStream = Destination;
				FOwnOutputStream = false;
			}
			try
			{
				InternalCompress();
			}
			finally
			{
				FOutputStream = null;
			}
		}

		/// <summary>
		/// Compresses data to a file. 
		/// </summary>
		/// <param name="Destination">
		/// File name of the destination
		/// </param>
		public virtual void Compress(string Destination)
		{
			// action starts at 0, so if an existing file is reported and the handler leaves it
			// unchanged, the call throws "Invalid action requested". Only 4097 goes on to
			// overwrite.
			int action = 0;
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				SBArcBase.__Global.TickCounter();
			}
			TElCustomFileSystemAdapter adapter = CurrentFSAdapter();
			if (String.IsNullOrEmpty(Destination))
			{
				if (!FOpened)
				{
					throw new EElGZipFatalError((string)("Archive is not opened"));
				}
				if (NewArchive)
				{
					throw new EElGZipFatalError((string)("For the new archive must be specified file or stream"));
				}
				FSameArchive = true;
				FOutputStream = FWorkStream;
			}
			else
			{
				FSameArchive = false;
				if (adapter.FileExists(Destination))
				{
					DoUserActionNeeded(4098, (string)("File already exists"), ref action);
					if (action == 4098)
					{
						throw new EElGZipFatalError((string)("File already exists"));
					}
					else if (action != 4097)
					{
						throw new EElGZipFatalError((string)("Invalid action requested"));
					}
				}
				// The destination is opened exclusively through the adapter, and this writer owns
				// it.
				action = adapter.GetFileStream(Destination, 4, TSBFileShareMode.ssmExclusive, ref FOutputStream);
				if (action != 0)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(action, Destination);
				}
				FOwnOutputStream = true;
			}
			try
			{
				InternalCompress();
			}
			finally
			{
				// Only a file opened here is closed and freed; in in-place mode the work stream
				// stays open.
				if (!FSameArchive)
				{
					FOutputStream.Close();
					object hlp = FOutputStream;
					SBUtils.__Global.FreeAndNil(ref hlp);
					FOutputStream = (System.IO.Stream)hlp;
				}
			}
		}

		/// <summary>
		/// Compresses data to the same archive. 
		/// </summary>
		public virtual void Compress()
		{
			Compress((System.IO.Stream)null);
		}

		/// <summary>
		/// Frees the staged copy after the base close, so a later Add starts without the replace
		/// prompt for FInputStream.
		/// </summary>
		public override void Close()
		{
			base.Close();
			FNewArchive = false;
			if (FInputStream != null)
			{
				object hlp = FInputStream;
				SBUtils.__Global.FreeAndNil(ref hlp);
				FInputStream = (System.IO.Stream)hlp;
			}
		}

		/// <summary>
		/// Tells you if archive is a new archive, without data.
		/// </summary>
		public bool NewArchive
		{
			get
			{
				return FNewArchive;
			}
		}

		/// <summary>
		/// Length of the data being compressed
		/// </summary>
		public long FileSize
		{
			get
			{
				return FFileSize;
			}
		}

		/// <summary>
		/// Specifies a compression level
		/// </summary>
		public uint CompressionLevel
		{
			get
			{
				return FCompressionLevel;
			}
			set
			{
				// Not validated here; a value outside 1..9 fails when compression starts.
				FCompressionLevel = value;
			}
		}

		/// <summary>
		/// Specifies a work factor to be used for compression. 
		/// </summary>
		public uint WorkFactor
		{
			get
			{
				return FWorkFactor;
			}
			set
			{
				// Not validated here; the 0..250 range is checked when compression starts.
				FWorkFactor = value;
			}
		}


		// Events


		/// <summary>
		/// Raised when data compression stream is needed
		/// </summary>
		public event TSBGZipCompressionStreamNeededEvent OnCompressionStreamNeeded
		{
			add
			{
				// Handlers are combined into one delegate. DoCompressionStreamNeeded calls it only
				// when no Add has staged data.
				FOnCompressionStreamNeeded = (TSBGZipCompressionStreamNeededEvent)Delegate.Combine(FOnCompressionStreamNeeded, value);
			}
			remove
			{
				FOnCompressionStreamNeeded = (TSBGZipCompressionStreamNeededEvent)Delegate.Remove(FOnCompressionStreamNeeded, value);
			}
		}

		/// <summary>
		/// [Read Only] Allows obtaining the TElArchive metaclass information.
		/// </summary>
		public override SBArcBase.TElBaseArchive.MetaClass GetMetaClass()
		{
			return TElGZipWriter.MetaClass.fInstance;
		}
	}
}
