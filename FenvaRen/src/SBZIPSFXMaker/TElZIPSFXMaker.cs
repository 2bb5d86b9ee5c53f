using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using SBUtils;
using SBConstants;

namespace SBZIPSFXMaker
{
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElZIPSFXMaker :  SBUtils.TSBDisposableBase
	{
		internal bool FCancelled;
		internal string FCopyright;
		internal long FDataStartPosition;
		internal SBZIPSFXMaker.TImageNtHeaders FHeader;
		internal long FHeaderPosition;
		internal long FSectionStartPosition;
		internal System.IO.Stream FOutput;
		internal System.IO.Stream FStub;
		internal string FTitle;
		internal SBUtils.TSBProgressEvent FOnProgress;
		/// <summary>
		/// Rounds Value up to a multiple of AlignTo, so Align(1000, 512) gives 1024 and exact
		/// multiples stay unchanged. AlignTo must be nonzero.
		/// </summary>
		internal uint Align(uint Value, uint AlignTo)
		{
			return (Value + (AlignTo - 1))/AlignTo*AlignTo;
		}

		internal void WriteData(System.IO.Stream Stream)
		{
			string SFX;
			string Copyright;
			byte Length;
			byte[] Tmp;
			try
			{
				if ((FTitle == null) || (FTitle.Length == 0))
				{
					if ((FCopyright == null) || (FCopyright.Length == 0))
					{
						SFX = "SecureBlackbox ZIP Self-Extractable file";
						Copyright = "Copyright (c) 2017 Example Vendor, inc.";
					}
					else
					{
						SFX = FTitle;
						Copyright = FCopyright;
					}
				}
				else
				{
					SFX = FTitle;
					Copyright = FCopyright;
				}

				// The setters cap lengths at 255, so the character count fits in this one byte.
				Length = (byte)((byte)(SFX != null ? SFX.Length : 0));
				FOutput.WriteByte(Length);
				if (Length > 0) {
					Tmp = System.Text.Encoding.Unicode.GetBytes(SFX);
					FOutput.Write(Tmp, 0, (System.Int32)((System.Array)Tmp).Length);
				}

				Length = (byte)((byte)(Copyright != null ? Copyright.Length : 0));
				FOutput.WriteByte(Length);
				if (Length > 0) {
					Tmp = System.Text.Encoding.Unicode.GetBytes(Copyright);
					FOutput.Write(Tmp, 0, (System.Int32)((System.Array)Tmp).Length);
				}
			}
			finally
			{
				Tmp = null;
			}
		}

		/// <summary>
		/// Rejects values over 255 characters so WriteData can store the length in one byte; null
		/// counts as length 0 and is accepted.
		/// </summary>
		internal void SetCopyright(string Value)
		{
			if ((Value != null ? Value.Length : 0) > 255)
			{
				throw new SBZIPSFXMaker.EElZIPSFXMakerError((System.Int32)13562, "Copyright could not be more than 255 characters length");
			}
			FCopyright = Value;
		}

		internal void SetTitle(string Value)
		{
			if ((Value != null ? Value.Length : 0) > 255)
			{
				throw new SBZIPSFXMaker.EElZIPSFXMakerError((System.Int32)13561, "Title could not be more than 255 characters length");
			}
			FTitle = Value;
		}

		/// <summary>
		/// The handler may set FCancelled, and the flag is returned, so true means stop. Only the
		/// constructor clears the flag.
		/// </summary>
		protected virtual bool DoProgress(System.Int64 Total, System.Int64 Current)
		{
			if (FOnProgress != null)
			{
				FOnProgress(this, Total, Current, ref FCancelled);
			}
			return FCancelled;
		}

		public TElZIPSFXMaker(System.IO.Stream AStub, System.IO.Stream AOutput)
		{
			FCancelled = false;
			FStub = AStub;
			FOutput = AOutput;
			FHeader = new SBZIPSFXMaker.TImageNtHeaders();
		}

		/// <summary>
		/// Returns false if cancelled before or between the header checks, and true once the stub
		/// has been copied. Progress uses the stub length as the total and advances by each header
		/// size as it is read.
		/// </summary>
		public bool Execute()
		{
			bool Result = false;
			if (FCancelled)
			{
				return Result;
			}
			if (FStub == null)
			{
				throw new SBZIPSFXMaker.EElZIPSFXMakerError((System.Int32)13553, "No stub stream specified");
			}
			FStub.Position = checked((System.Int64)0);
			System.Int64 Total = FStub.Length;
			System.Int64 Current = checked((System.Int64)0);
			if (DoProgress(Total, Current))
			{
				return Result;
			}
			SBZIPSFXMaker.TImageDosHeader DosHeader = new SBZIPSFXMaker.TImageDosHeader();
			DosHeader.Load(FStub);
			Current = checked(Current + SBZIPSFXMaker.TImageDosHeader.Size);
			if (DosHeader.e_magic != 23117)
			{
				throw new SBZIPSFXMaker.EElZIPSFXMakerError((System.Int32)13554, "Invalid DOS signature value: 0x{0:X4} (expected 'MZ' - $5A4D)", (System.Int32)DosHeader.e_magic);
			}
			if (DoProgress(Total, Current))
			{
				return Result;
			}
			// _lfanew gives the offset of the NT headers, so the gap spans from the end of the DOS
			// header to there. The seek happens only if the stub is long enough, while Current
			// advances either way.
			System.UInt32 Gap = (uint)checked(DosHeader._lfanew - SBZIPSFXMaker.TImageDosHeader.Size);
			if ((FStub.Position + checked((System.Int64)Gap)) <= FStub.Length)
			{
				FStub.Position = FStub.Position + checked((System.Int64)Gap);
			}
			Current = checked(Current + Gap);
			if (DoProgress(Total, Current))
			{
				return Result;
			}
			FHeader.Load(FStub);
			Current = checked(Current + SBZIPSFXMaker.TImageNtHeaders.Size);
			if (FHeader.Signature != 17744)
			{
				throw new SBZIPSFXMaker.EElZIPSFXMakerError((System.Int32)13555, "Invalid PE signature value: 0x{0:X8} (expected 'PE\\0\\0' - $00004550)", (System.Int32)FHeader.Signature);
			}
			if (FHeader.FileHeader.Machine != 332)
			{
				throw new SBZIPSFXMaker.EElZIPSFXMakerError((System.Int32)13556, "Invalid machine specifier: 0x{0:X4} (expected x86 - $014C)", (System.Int32)FHeader.FileHeader.Machine);
			}
			// Bit 2 must be set and bits 4096 and 8192 must be clear, matching the EXE, DLL and
			// driver wording of the message.
			if ((FHeader.FileHeader.Characteristics & 2) == 0 || (FHeader.FileHeader.Characteristics & (System.UInt16)(System.UInt16)(4096 | 8192)) != 0)
			{
				throw new SBZIPSFXMaker.EElZIPSFXMakerError((System.Int32)13557, "Invalid characteristics: 0x{0:X4} (either EXE bit is not set or DLL or driver bits are set)", (System.Int32)FHeader.FileHeader.Characteristics);
			}
			if (FHeader.OptionalHeader.Magic != 267)
			{
				throw new SBZIPSFXMaker.EElZIPSFXMakerError((System.Int32)13558, "Invalid optional signature value: 0x{0:X4} (expected PE32 - $010B)", (System.Int32)FHeader.OptionalHeader.Magic);
			}
			if ((FHeader.OptionalHeader.Subsystem != 2) && (FHeader.OptionalHeader.Subsystem != 3))
			{
				throw new SBZIPSFXMaker.EElZIPSFXMakerError((System.Int32)13559, "Invalid subsystem specifier: 0x{0:X4} (expected Win32 GUI = 2 or Win32 Console = 3)", (System.Int32)FHeader.OptionalHeader.Subsystem);
			}
			if (FHeader.FileHeader.NumberOfSections == checked((System.UInt16)0))
			{
				throw new SBZIPSFXMaker.EElZIPSFXMakerError((System.Int32)13560, "There must be at least one section defined");
			}
			try
			{
				// Rewinds because header loading moved the position, so the whole stub, headers
				// included, is copied from its first byte.
				FStub.Position = checked((System.Int64)0);
				SBStreams.__Global.CopyStream(FStub, FOutput, FStub.Length);
			}
			catch(System.Exception)
			{
				throw;
			}
			return true;
		}

		public string Copyright
		{
			get
			{
				return FCopyright;
			}
			set
			{
				this.SetCopyright(value);
			}
		}

		public string Title
		{
			get
			{
				return FTitle;
			}
			set
			{
				this.SetTitle(value);
			}
		}

		public event SBUtils.TSBProgressEvent OnProgress
		{
			add
			{
				FOnProgress = (TSBProgressEvent)System.Delegate.Combine(FOnProgress, value);
			}
			remove
			{
				FOnProgress = (TSBProgressEvent)System.Delegate.Remove(FOnProgress, value);
			}
		}
		/// <summary>
		/// Returns whole seconds since the Unix epoch by subtracting OLE Automation dates, which
		/// count in days, and multiplying by 86400. One day after the epoch gives 86400; dates
		/// before it fail the checked uint conversion.
		/// </summary>
		private uint cad(System.DateTime DateTime)
		{
			return checked((uint)System.Math.Round((DateTime.ToOADate() - (new System.DateTime((System.Int32)1970, (System.Int32)1, (System.Int32)1)).ToOADate()) * 86400));
		}
	}
}
