/*
 * Wraps an LZMA encoder and decoder behind callback-driven streams. For compression, call
 * InitializeCompression, then Compress, then FinalizeCompression. For decompression, call
 * InitializeDecompression, then Decompress once per input chunk, then FinalizeDecompression. Both
 * sides keep all their state in a caller-owned TLzmaContext passed by ref, including the
 * allocator, the encoder or decoder state and the header buffer. On compression the caller's
 * input, output and progress delegates are wrapped in stream objects whose Read, Write and
 * Progress slots point at the adapter methods here. Decoding fills a reusable output buffer, hands
 * each filled span to the caller's output delegate, and raises nonzero statuses as exceptions.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using System.DirectoryServices.AccountManagement;
using System.Management;
using System.Xml.XPath;
using System.Data.SqlClient;

namespace SBLzma
{
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class __Global
	{
		/// <summary>
		/// Length of the header buffer on both sides: the first ZIP_HEADER_SIZE bytes are a prefix
		/// and the rest holds encoder property bytes.
		/// </summary>
		public const System.Int32 LZMA_PROPS_BUFFER_SIZE = 12;
		internal const System.String SCompressionFailed = "Compression failed, error returned {0}";
		internal const System.String SDecompressionFailed = "Decompression failed, error returned {0}";
		/// <summary>
		/// Bytes of prefix ahead of the property bytes; the byte at LZMA_HEADER_SIZE_OFFSET holds
		/// the property length, which Decode2 uses to find where compressed data starts.
		/// </summary>
		internal const System.Int32 ZIP_HEADER_SIZE = 4;
		internal const System.Int32 LZMA_HEADER_SIZE_OFFSET = 2;
		internal const System.Int32 IN_BUF_SIZE = 65536;
		/// <summary>
		/// Capacity of the decoder output buffer, so each OutputFunc call in Decode2 receives at
		/// most this many bytes.
		/// </summary>
		internal const System.Int32 OUT_BUF_SIZE = 262144;
		/// <summary>
		/// Builds the encoder side of the context and must run before Compress. The three delegates
		/// are stored in fresh stream objects whose adapter slots route encoder reads, writes and
		/// progress back to the caller.
		/// </summary>
		public static void InitializeCompression(ref SBLzma.TLzmaContext Context, System.Int32 CompressionLevel, System.UInt64 FileSize, SBLzma.TSBLzmaOutputFunc OutputFunc, SBLzma.TSBLzmaInputFunc InputFunc, SBLzma.TSBLzmaProgressFunc DoProgressFunc)
		{
			// The shared default allocator is used only when the caller has not set one, so a
			// custom allocator is kept.
			if (Context.alloc == null)
			{
				Context.alloc = SBLzmaCommon.__Global.g_Alloc;
			}
			// Out-of-range levels fall back to 5, so both 0 and 12 compress at level 5.
			if ((CompressionLevel < 1) || (CompressionLevel > 9))
			{
				CompressionLevel = unchecked((System.Int32)5);
			}
			Context.level = CompressionLevel;
			Context.inStream = new SBLzma.TElFileSeqInStream();
			Context.outStream = new SBLzma.TElFileOutStream();
			Context.progress = new SBLzma.TElFileCompressProgress();
			SBLzma.__Global.FileSeqInStream_CreateVTable(Context.inStream, InputFunc);
			SBLzma.__Global.FileOutStream_CreateVTable(Context.outStream, OutputFunc);
			SBLzma.__Global.FileProgress_CreateVTable(Context.progress, DoProgressFunc);
			// The total is kept on the progress object so CompressionProgress can pass it as the
			// total on every callback.
			Context.progress.unpackedSize = FileSize;
			// Creates the encoder, applies the level, and builds Context.header and headerSize,
			// which Compress writes ahead of the data.
			SBLzma.__Global.EncodeInit(ref Context);
		}

		/// <summary>
		/// Writes the prebuilt header through the output delegate, then lets the encoder pull all
		/// input and push all output through the wrapped streams. A short header write gives status
		/// 9 without encoding; any nonzero status becomes an exception carrying the number.
		/// </summary>
		public static void Compress(ref SBLzma.TLzmaContext Context)
		{
			System.UInt32 Status = default(System.UInt32);
			if (Context.outStream.Write(Context.outStream, Context.header, Context.headerSize) != Context.headerSize)
			{
				Status = unchecked((System.UInt32)9);
			}
			else
			{
				Status = unchecked((System.UInt32)SBLzmaEnc.__Global.LzmaEnc_Encode(Context.enc, Context.outStream, Context.inStream, Context.progress, Context.alloc, Context.alloc));
			}
			if (Status != 0)
			{
				throw new System.Exception(String.Format(SCompressionFailed, Status.ToString()));
			}
		}

		/// <summary>
		/// Releases the encoder with the same allocator it was created with; call this after
		/// Compress.
		/// </summary>
		public static void FinalizeCompression(ref SBLzma.TLzmaContext Context)
		{
			System.Threading.Thread.Sleep(100);
			SBLzmaEnc.__Global.LzmaEnc_Destroy(Context.enc, Context.alloc, Context.alloc);
		}

		/// <summary>
		/// Only records the expected unpacked size; UInt64.MaxValue marks it as unknown. Decoder
		/// state is created on the first Decompress call.
		/// </summary>
		public static void InitializeDecompression(ref SBLzma.TLzmaContext Context, System.UInt64 FileSize)
		{
			if (Context.alloc == null)
			{
				Context.alloc = SBLzmaCommon.__Global.g_Alloc;
			}
			Context.unpackedSize = FileSize;
		}

		/// <summary>
		/// Feeds one chunk of compressed input. The first chunk after initialization must begin
		/// with the header so Decode2 can set up the decoder.
		/// </summary>
		public static void Decompress(ref SBLzma.TLzmaContext Context, byte[] InBuffer, System.UInt32 InSize, SBLzma.TSBLzmaOutputFunc OutputFunc)
		{
			System.Int32 Result = SBLzma.__Global.Decode2(ref Context, InBuffer, InSize, OutputFunc);
			if (Result != 0)
			{
				throw new System.Exception(String.Format(SDecompressionFailed, Result.ToString()));
			}
		}

		/// <summary>
		/// Frees the decoder state and output buffer and clears decodeInitialized, so the next
		/// Decompress on this context reads a header again.
		/// </summary>
		public static void FinalizeDecompression(ref SBLzma.TLzmaContext Context)
		{
			SBLzmaDec.__Global.LzmaDec_Free(Context.state, Context.alloc);
			SBUtils.__Global.ReleaseArray(ref Context.OutBuffer);
			Context.decodeInitialized = false;
		}

		/// <summary>
		/// Copies the whole header from the start of the first chunk into Context.header, and the
		/// bytes after the prefix into a temporary array. It then sizes the decoder state from the
		/// first 5 of those property bytes and returns the allocation status, where 0 means
		/// success.
		/// </summary>
		internal static System.Int32 DecodeInit(ref SBLzma.TLzmaContext Context, byte[] InBuffer)
		{
			byte[] Header = null;
			System.Int32 Result = 0;
			SBUtils.__Global.SetLength(ref Context.header, SBLzma.__Global.LZMA_PROPS_BUFFER_SIZE);
			Context.state = new SBLzmaDec.TElLzmaDec();
			SBLzmaDec.__Global.LzmaDec_Construct(Context.state);
			SBUtils.__Global.SetLength(ref Header, SBLzma.__Global.LZMA_PROPS_BUFFER_SIZE);
			// Skips the prefix: with a 4-byte prefix and a 12-byte buffer, this copies input bytes
			// 4..11 into Header[0..7].
			SBUtils.__Global.SBMove(InBuffer, 0 + SBLzma.__Global.ZIP_HEADER_SIZE, Header, 0, SBLzma.__Global.LZMA_PROPS_BUFFER_SIZE - SBLzma.__Global.ZIP_HEADER_SIZE);
			SBUtils.__Global.SBMove(InBuffer, 0, Context.header, 0, SBLzma.__Global.LZMA_PROPS_BUFFER_SIZE);
			Result = SBLzmaDec.__Global.LzmaDec_Allocate(Context.state, Header, 5, Context.alloc);
			SBUtils.__Global.ReleaseArray(ref Header);
			if (Result != 0)
			{
				return Result;
			}
			return Result;
		}

		/// <summary>
		/// Decodes InBuffer between InPos and InSize in passes. Each pass decodes into OutBuffer
		/// from offset 0 and hands the produced bytes to OutputFunc. It returns 0 when the input is
		/// used up or the known size is reached, and the decoder's code on failure. It returns 1
		/// when a pass makes no progress while a size is known, or before the end mark is seen.
		/// </summary>
		internal static System.Int32 Decode2(ref SBLzma.TLzmaContext Context, byte[] InBuffer, System.UInt32 InSize, SBLzma.TSBLzmaOutputFunc OutputFunc)
		{
			SBLzmaDec.TSBLzmaStatus Status = default(SBLzmaDec.TSBLzmaStatus);
			System.UInt32 InPos = 0;
			System.UInt32 OutPos = 0;
			System.Int32 WinStatus = default(System.Int32);
			// Runs on the first call only. Later calls start at InPos 0, so each chunk after the
			// first is read as pure compressed data.
			if (!Context.decodeInitialized)
			{
				WinStatus = SBLzma.__Global.DecodeInit(ref Context, InBuffer);
				if (WinStatus != 0)
				{
					return WinStatus;
				}
				// Only a known size lets the loop cap output per pass and stop when the count
				// reaches zero.
				if (Context.unpackedSize != System.UInt64.MaxValue)
				{
					Context.thereIsSize = true;
				}
				else
				{
					Context.thereIsSize = false;
				}
				SBLzmaDec.__Global.LzmaDec_Init(Context.state);
				// Data starts after the prefix plus the property length held in header byte 2; for
				// example, if that byte is 5, decoding starts at offset 9.
				InPos = (System.UInt32)SBLzma.__Global.ZIP_HEADER_SIZE + Context.header[LZMA_HEADER_SIZE_OFFSET];
				SBUtils.__Global.SetLength(ref Context.OutBuffer, SBLzma.__Global.OUT_BUF_SIZE);
				Context.decodeInitialized = true;
			}
			for (;;)
			{
				if (InPos == InSize)
				{
					return WinStatus;
				}
				System.UInt32 InSizeCur = checked((System.UInt32)(InSize - InPos));
				System.UInt32 OutSizeCur = checked((System.UInt32)(SBLzma.__Global.OUT_BUF_SIZE - OutPos));
				SBLzmaDec.TSBLzmaFinishMode FinishMode = SBLzmaDec.TSBLzmaFinishMode.LZMA_FINISH_ANY;
				// When the remaining known size fits in the buffer, output is capped to it and the
				// decoder is told to finish exactly there. With 1000 bytes left, OutSizeCur
				// becomes 1000 instead of 262144.
				if (Context.thereIsSize && OutSizeCur > Context.unpackedSize)
				{
					OutSizeCur = checked((System.UInt32)Context.unpackedSize);
					FinishMode = SBLzmaDec.TSBLzmaFinishMode.LZMA_FINISH_END;
				}
				// On return, InSizeCur and OutSizeCur hold the input consumed and the output
				// produced in this pass.
				WinStatus = SBLzmaDec.__Global.LzmaDec_DecodeToBuf(Context.state, Context.OutBuffer, OutPos, ref OutSizeCur, InBuffer, InPos, ref InSizeCur, FinishMode, ref Status);
				InPos = InPos + InSizeCur;
				OutPos = (uint)(OutPos + OutSizeCur);
				Context.unpackedSize = Context.unpackedSize - OutSizeCur;
				OutPos = 0;
				if (WinStatus != 0)
				{
					break;
				}
				// A pass that neither consumes nor produces anything ends the loop; it counts as
				// success only with an unknown size and the end mark seen.
				if ((InSizeCur == 0) && (OutSizeCur == 0))
				{
					if (Context.thereIsSize || Status != SBLzmaDec.TSBLzmaStatus.LZMA_STATUS_FINISHED_WITH_MARK)
					{
						WinStatus = 1;
					}
					break;
				}
				OutputFunc(Context.OutBuffer, 0, checked((System.Int32)OutSizeCur));
				// Stops once the known size has been fully produced, even if input remains.
				if (Context.thereIsSize && Context.unpackedSize == 0)
				{
					break;
				}
			}
			return WinStatus;
		}

		/// <summary>
		/// Adapter the encoder calls to pull input. It reads up to size bytes into buf at bufPos
		/// through the caller's delegate and writes the count back into size. A negative count
		/// returns 8 with size 0; otherwise it returns 0.
		/// </summary>
		internal static System.Int32 FileSeqInStream_Read(object pp, byte[] buf, System.UInt32 bufPos, ref System.UInt32 size)
		{
			SBLzma.TElFileSeqInStream p = pp as SBLzma.TElFileSeqInStream;
			System.Int32 Count = default(System.Int32);
			Count = p.FileRead(buf, (System.Int32)bufPos, checked((System.Int32)size));
			size = 0;
			if (Count < 0)
			{
				Count = 8;
			}
			else
			{
				size = checked((System.UInt32)Count);
				Count = 0;
			}
			return Count;
		}

		internal static void FileSeqInStream_CreateVTable(SBLzma.TElFileSeqInStream p, SBLzma.TSBLzmaInputFunc InputFunc)
		{
			p.Read = new SBLzmaCommon.TRead(SBLzma.__Global.FileSeqInStream_Read);
			p.FileRead = new SBLzma.TSBLzmaInputFunc(InputFunc);
		}

		/// <summary>
		/// Hands all size bytes from the start of data to the caller's delegate and reports all of
		/// them as written. The header length check in Compress therefore passes whenever the
		/// delegate returns normally.
		/// </summary>
		internal static System.UInt32 FileOutStream_Write(object pp, byte[] data, System.UInt32 size)
		{
			SBLzma.TElFileOutStream p = pp as SBLzma.TElFileOutStream;
			p.FileWrite(data, 0, checked((System.Int32)size));
			return size;
		}

		internal static void FileOutStream_CreateVTable(SBLzma.TElFileOutStream p, SBLzma.TSBLzmaOutputFunc OutputFunc)
		{
			p.Write = new SBLzmaCommon.TWrite(SBLzma.__Global.FileOutStream_Write);
			p.FileWrite = new SBLzma.TSBLzmaOutputFunc(OutputFunc);
		}

		/// <summary>
		/// Reports bytes read so far against the total stored at initialization, and outSize is not
		/// passed on. If the caller sets Cancelled, this returns 10; otherwise it returns 0.
		/// </summary>
		internal static System.Int32 CompressionProgress(object pp, System.UInt64 inSize, System.UInt64 outSize)
		{
			bool Cancelled = false;
			SBLzma.TElFileCompressProgress p = pp as SBLzma.TElFileCompressProgress;
			p.progress(inSize, p.unpackedSize, ref Cancelled);
			return Cancelled ? 10 : 0;
		}

		internal static void FileProgress_CreateVTable(SBLzma.TElFileCompressProgress p, SBLzma.TSBLzmaProgressFunc DoProgressFunc)
		{
			p.Progress = new SBLzmaCommon.TProgress(SBLzma.__Global.CompressionProgress);
			p.progress = new SBLzma.TSBLzmaProgressFunc(DoProgressFunc);
		}

		/// <summary>
		/// Creates the encoder, returning 2 if that fails, then sets the level on fresh properties.
		/// It builds Context.header as a 4-byte prefix followed by the encoded properties. On
		/// success, headerSize is the property length plus 4, which is the number of bytes Compress
		/// writes first.
		/// </summary>
		internal static System.Int32 EncodeInit(ref SBLzma.TLzmaContext Context)
		{
			byte[] NewContext = null;
			System.Int32 Result = default(System.Int32);
			Context.enc = SBLzmaEnc.__Global.LzmaEnc_Create(Context.alloc);
			if (Context.enc == null)
			{
				Result = 2;
				return Result;
			}
			SBUtils.__Global.SetLength(ref Context.header, SBLzma.__Global.LZMA_PROPS_BUFFER_SIZE);
			Context.props = new SBLzmaEnc.TElLzmaEncProps();
			SBLzmaEnc.__Global.LzmaEncProps_Init(Context.props);
			Context.props.level = Context.level;
			Result = SBLzmaEnc.__Global.LzmaEnc_SetProps(Context.enc, Context.props);
			// headerSize goes in as the buffer capacity and comes back from
			// LzmaEnc_WriteProperties as the property byte count.
			Context.headerSize = unchecked((System.UInt32)SBLzma.__Global.LZMA_PROPS_BUFFER_SIZE);
			SBUtils.__Global.SetLength(ref NewContext, SBLzma.__Global.LZMA_PROPS_BUFFER_SIZE);
			Result = SBLzmaEnc.__Global.LzmaEnc_WriteProperties(Context.enc, NewContext, ref Context.headerSize);
			SBUtils.__Global.SBMove(NewContext, 0, Context.header, SBLzma.__Global.ZIP_HEADER_SIZE, checked((System.Int32)Context.headerSize));
			SBUtils.__Global.ReleaseArray(ref NewContext);
			if (Result != 0)
			{
				return Result;
			}
			// Prefix layout: two fixed bytes, then the property length as a little-endian 16-bit
			// value at offsets 2 and 3. Decode2 reads it back from offset 2.
			Context.header[0] = unchecked((System.Byte)0x0F);
			Context.header[1] = unchecked((System.Byte)0x0A);
			Context.header[SBLzma.__Global.LZMA_HEADER_SIZE_OFFSET] = unchecked((System.Byte)Context.headerSize);
			Context.header[3] = unchecked((System.Byte)(Context.headerSize >> (System.Byte)8));
			Context.headerSize = checked((System.UInt32)(Context.headerSize + SBLzma.__Global.ZIP_HEADER_SIZE));
			return Result;
		}
	}

	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElFileSeqInStream :  SBLzmaCommon.ISeqInStream
	{
		internal SBLzma.TSBLzmaInputFunc FileRead;
	}


	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElFileInStream :  SBLzmaCommon.ISeekInStream
	{
		internal SBLzma.TSBLzmaInputFunc FileRead;
	}


	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElFileOutStream :  SBLzmaCommon.ISeqOutStream
	{
		internal SBLzma.TSBLzmaOutputFunc FileWrite;
	}


	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElFileCompressProgress :  SBLzmaCommon.ICompressProgress
	{
		internal SBLzma.TSBLzmaProgressFunc progress;
		/// <summary>
		/// Total passed to every progress callback, taken from the FileSize given to
		/// InitializeCompression.
		/// </summary>
		internal System.UInt64 unpackedSize;
	}


	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class Unit : SBLzma.__Global{}
}
