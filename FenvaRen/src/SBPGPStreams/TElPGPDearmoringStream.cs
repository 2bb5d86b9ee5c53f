/*
 * Strips PGP ASCII armor from a byte stream. DataAvailable reads input, converts it to UTF-8 when
 * InputEncoding is not 2, and passes it to ProcessBlock, where FState selects the work. In state
 * 0, bytes build up in FBuffer until ReadArmorHeader finds the header block, stores the boundary
 * text and header lines, and hands the remaining bytes to ProcessArmorData. States 2 and 3 send
 * data straight to ProcessArmorData, and state 4 collects the closing line in FSpool for
 * CheckArmorTail. With MultiPart set, bytes after a closing line go back through Initialize and
 * state 0 so the next armored block is read; state 255 marks completion.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBEncoding;
using SBCRC;
using SBConstants;
using SBPGPUtils;
using SBPGPConstants;
using SBPGPExceptions;
using SBStringList;

namespace SBPGPStreams
{

	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElPGPDearmoringStream : TElPGPStream
	{
		protected internal byte FLastChar;
		/// <summary>
		/// Base64 decoding state, reinitialized by Initialize for each armored block.
		/// </summary>
		protected internal TSBBase64Context FContext;
		protected internal string FHeader;
		
		/// <summary>
		/// Header lines of the current block, filled by ReadArmorHeader; this object owns the list
		/// and frees it in Destroy.
		/// </summary>
		protected internal TElStringList FHeaders;
		/// <summary>
		/// Collects bytes in state 4 until a whole closing line is present, since that line can
		/// arrive over several calls.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// Holds raw input not yet converted to UTF-8 when FInputEncoding is not 2; unconverted
		/// bytes stay here for the next read.
		/// </summary>
		protected internal byte[] FUnicodeSpool;
		protected internal uint FCRC;
		/// <summary>
		/// Byte count DataAvailable requests from ReadFromInput: 65536 after Initialize, the
		/// missing count while a closing line is incomplete, and 0 after NFinalize.
		/// </summary>
		protected internal uint FBytesNeeded;
		
		protected internal TNotifyEvent FOnInfo;
		protected internal bool FMultiPart;
		protected internal int FInputEncoding;
		/// <summary>
		/// Bytes per input character, used to scale FProcessedLength when the counted bytes are
		/// converted ones.
		/// </summary>
		protected internal int FASCIICharSize;
		
		
		/// <summary>
		/// Grows FSpool by Size and copies the new bytes into the added space; for example, a
		/// 3-byte spool plus Size 4 becomes 7 bytes, with the new data at offsets 3 to 6.
		/// </summary>
		protected internal void WriteToSpoolBuffer(byte[] Buffer, int Index, int Size)
		{
			SBUtils.__Global.SetLength(ref FSpool, (SBUtils.__Global.Length(FSpool) + Size));
			SBUtils.__Global.SBMove(Buffer, Index, FSpool, SBUtils.__Global.Length(FSpool) - Size, Size);
		}
		
		/// <summary>
		/// Resets parsing to state 0 for a new armored block but leaves FBuffer alone, because the
		/// multipart path fills FBuffer with the next block's bytes just before calling this.
		/// </summary>
		protected override void Initialize()
		{
			SBUtils.__Global.SetLength(ref FSpool, 0);
			SBUtils.__Global.SetLength(ref FUnicodeSpool, 0);
			FCRC = 11994318;
			
			FState = 0;
			SBUtils.__Global.SetLength(ref FHeader, 0);
			FHeaders.Clear();
			
			// Computed from the current FInputEncoding, so a changed InputEncoding applies from
			// the next Initialize.
			FASCIICharSize = SBPGPUtils.__Global.BytesInEncoding(FInputEncoding);
			
			FBytesNeeded = 65536;
			SBEncoding.__Global.B64InitializeDecoding(ref FContext);
		}

		protected override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
			TElPGPDearmoringStream self; self = this;
			switch (FState)
			{
				case 0: 
					// The header must be parsed as a whole, so input is buffered until
					// ReadArmorHeader succeeds; FBuffer then starts at the line break that ends
					// the header and is passed to ProcessArmorData.
					self.WriteToInternalBuffer(Buffer, Index, Size);
					if (self.ReadArmorHeader())
					{
						FState = 2;
						FLastChar = 0;
						self.ProcessArmorData(FBuffer, 0, SBUtils.__Global.Length(FBuffer));
					}
					break;
				case 2: 
				case 3: 
					self.ProcessArmorData(Buffer, Index, Size);
					break;
				case 4: 
					self.WriteToSpoolBuffer(Buffer, Index, Size);
					if (self.CheckArmorTail(FSpool))
					{
						if (!FMultiPart)
						{
							NFinalize();
							if (FOnFinish != null)
								FOnFinish(this);
						}
						else
						{
							SBUtils.__Global.SetLength(ref FBuffer, 0);
							// Bytes after the closing line are copied into FBuffer before
							// Initialize empties FSpool; the call with no new data then runs state
							// 0 on those leftovers to look for the next header.
							Size = self.GetArmorTailLength(FSpool);
							self.WriteToInternalBuffer(FSpool, Size, SBUtils.__Global.Length(FSpool) - Size);
							Initialize();
							ProcessBlock(null, 0, 0);
						}
					}
					break;
			}
		}
		
		/// <summary>
		/// State 255 matches no case in ProcessBlock, so later input is ignored, and DataAvailable
		/// treats it as a clean end; FBytesNeeded 0 makes later reads request nothing.
		/// </summary>
		protected override void NFinalize()
		{
			FState = 255;
			FBytesNeeded = 0;
		}
		
		/// <summary>
		/// Single-part input with FInputEncoding 2 by default, which DataAvailable passes to
		/// ProcessBlock without conversion.
		/// </summary>
		public TElPGPDearmoringStream() : base()
		{
			FHeaders = new TElStringList();
			
			FMultiPart = false;
			FInputEncoding = 2;
			FASCIICharSize = 1;
		}
		
		public override void Destroy()
		{
			object _tmp0 = (object)(FHeaders);
			SBUtils.__Global.FreeAndNil(ref _tmp0);
			FHeaders = (TElStringList)_tmp0;
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FUnicodeSpool);
			SBUtils.__Global.ReleaseString(ref FHeader);
			base.Destroy();
		}

		/// <summary>
		/// Reads up to FBytesNeeded bytes, converts them when needed, and feeds ProcessBlock. At
		/// end of input, the stream may only be in state 255, or in state 0 with MultiPart set,
		/// meaning no further block had started; otherwise it throws.
		/// </summary>
		public override void DataAvailable()
		{
			TElPGPDearmoringStream self; self = this;
			byte[] Buf = null;
			
			try
			{
				bool EOF = false;
				SBUtils.__Global.SetLength(ref Buf, (int) FBytesNeeded);
				int Count = self.ReadFromInput(ref Buf, (int) FBytesNeeded, ref EOF);
				SBUtils.__Global.SetLength(ref Buf, Count);
				
				if (FInputEncoding == 2)
					this.ProcessBlock(Buf, 0, Count);
				else
				{
					// Raw bytes are appended to FUnicodeSpool so that input left unconverted by an
					// earlier read is processed together with the new bytes.
					int Size = SBUtils.__Global.Length(FUnicodeSpool);
					SBUtils.__Global.SetLength(ref FUnicodeSpool, Size + Count);
					SBUtils.__Global.SBMove(Buf, 0, FUnicodeSpool, Size, Count);
					Size = SBUtils.__Global.Length(FUnicodeSpool);
					Count = 0;
					
					// The first call runs with Count 0, and Buf is resized to the Count it
					// reports; the second call fills that buffer. Size ends as the number of spool
					// bytes consumed.
					SBPGPUtils.__Global.UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref Size, Buf, 0, ref Count);
					SBUtils.__Global.SetLength(ref Buf, Count);
					
					SBPGPUtils.__Global.UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref Size, Buf, 0, ref Count);
					SBUtils.__Global.SetLength(ref Buf, Count);
					
					// Unconsumed spool bytes move to the front, and the spool shrinks to just
					// those bytes.
					if (Size < SBUtils.__Global.Length(FUnicodeSpool))
						SBUtils.__Global.SBMove(FUnicodeSpool, Size, FUnicodeSpool, 0, SBUtils.__Global.Length(FUnicodeSpool) - Size);
					
					SBUtils.__Global.SetLength(ref FUnicodeSpool, SBUtils.__Global.Length(FUnicodeSpool) - Size);
					
					this.ProcessBlock(Buf, 0, Count);
				}
				
				if (EOF)
				{
					if (FState != 255 && !(FState == 0 && FMultiPart == true))
					{
						throw new EElPGPDearmoringStreamException("Unexpected end of data");
					}
					
					NFinalize();
					if (FOnFinish != null)
						FOnFinish(this);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}

		/// <summary>
		/// Text between BEGIN_LINE and the closing dashes of the header line, as stored by
		/// ReadArmorHeader.
		/// </summary>
		public string Boundary
		{
			get
			{
				return FHeader;
			}
		}

		public TElStringList Headers
		{
			get
			{
				return FHeaders;
			}
		}

		public bool MultiPart
		{
			get
			{
				return FMultiPart;
			}
			set
			{
				FMultiPart = value;
			}
		}

		public int InputEncoding
		{
			get
			{
				return FInputEncoding;
			}
			set
			{
				FInputEncoding = value;
			}
		}

		/// <summary>
		/// Raised by ReadArmorHeader after Boundary and Headers are filled, so handlers can read
		/// both.
		/// </summary>
		public event TNotifyEvent OnInfo
		{
			add
			{
				FOnInfo = (TNotifyEvent) System.Delegate.Combine(FOnInfo, value);
			}
			remove
			{
				FOnInfo = (TNotifyEvent) System.Delegate.Remove(FOnInfo, value);
			}
		}
	
	
	
		public new class MetaClass : TElPGPStream.MetaClass
		{
			internal static readonly TElPGPDearmoringStream.MetaClass fInstance;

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
					return typeof(TElPGPDearmoringStream);
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElPGPDearmoringStream.MetaClass();
			}
			public object @new()
			{
				return new TElPGPDearmoringStream();
			}
		}
		
		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return TElPGPDearmoringStream.MetaClass.fInstance;
		}
		
		/// <summary>
		/// Returns false while FBuffer lacks a complete header block. On success it fills FHeader
		/// and FHeaders and trims FBuffer so it starts at the blank line that ends the headers.
		/// </summary>
		private bool ReadArmorHeader()
		{
			bool result = false;
			byte[] Spool = null;
			byte[] Line = null;
			try
			{
				bool GotTrailer = false;
				int TrailerEnd = 0;
				bool FirstHeader = false;
				int x = 0;
				byte ch;
				// Leading tabs, line feeds, carriage returns and spaces are dropped, and their
				// length, scaled to input characters, is added to FProcessedLength.
				while (x < SBUtils.__Global.Length(FBuffer) && (FBuffer[x] == 9 || FBuffer[x] == 10 || FBuffer[x] == 13 || FBuffer[x] == 32))
					x++;
				
				if (x > 0)
				{
					SBUtils.__Global.SBMove(FBuffer, x, FBuffer, 0, SBUtils.__Global.Length(FBuffer) - x);
					SBUtils.__Global.SetLength(ref FBuffer, SBUtils.__Global.Length(FBuffer) - x);
					FProcessedLength += x * FASCIICharSize;
				}
				
				int BufSize = SBUtils.__Global.Length(FBuffer);
				// Under five bytes cannot hold the opening dashes, so false asks for more input.
				if (BufSize < 5)
					return result;
				bool hyphenZone;
				hyphenZone = false;
				x = 0;
				// First pass: two CR CR LF sequences with only whitespace between them; TrailerEnd
				// marks the first sequence, and FirstHeader records that one was seen.
				while (x < BufSize - 2)
				{
					ch = FBuffer[x];
					if (ch != 9 && ch != 10 && ch != 13 && ch != 32)
						hyphenZone = false;
					if (FBuffer[x] == 13 && FBuffer[x + 1] == 13 && FBuffer[x + 2] == 10)
					{
						if (hyphenZone)
						{
							GotTrailer = true;
							break;
						}
						hyphenZone = true;
						FirstHeader = true;
						TrailerEnd = x;
						x += 2;
					}
					x++;
				}
				if (!GotTrailer)
				{
					// Second pass: two CR LF or LF CR pairs with only whitespace between them.
					hyphenZone = false;
					x = 0;
					while (x < BufSize - 1)
					{
						ch = FBuffer[x];
						if (ch != 9 && ch != 10 && ch != 13 && ch != 32)
							hyphenZone = false;
						ch = FBuffer[x];
						if ((ch == 13 || ch == 10) && ((ch = FBuffer[x + 1]) == 13 || ch == 10) && FBuffer[x] != FBuffer[x + 1])
						{
							if (hyphenZone)
							{
								GotTrailer = true;
								break;
							}
							hyphenZone = true;
							TrailerEnd = x;
							x++;
						}
						x++;
					}
				}
				if (!GotTrailer && !FirstHeader)
				{
					// Third pass, run only if no CR CR LF appeared: two identical CR or LF bytes
					// with only whitespace between them.
					hyphenZone = false;
					x = 0;
					while (x < BufSize)
					{
						ch = FBuffer[x];
						if (ch != 9 && ch != 10 && ch != 13 && ch != 32)
							hyphenZone = false;
						if (FBuffer[x] == 13 || FBuffer[x] == 10)
						{
							if (hyphenZone && FBuffer[TrailerEnd] == FBuffer[x])
							{
								GotTrailer = true;
								break;
							}
							hyphenZone = true;
							TrailerEnd = x;
						}
						x++;
					}
				}
				if (!GotTrailer)
				{
					// Without a blank line, input that already fails to start with five dashes, or
					// has grown past 4096 bytes, is rejected; otherwise the method waits for more
					// data.
					if (BufSize > 5 && !SBUtils.__Global.CompareMem(FBuffer, 0, SBConstants.__Global.FiveDashesByteArray, 0, 5) || BufSize > 4096)
						throw new EElPGPDearmoringStreamException("Invalid header line");
					
					return result;
				}
				// Spool takes the header text before TrailerEnd, minus its opening five dashes;
				// the next five dashes end the header line.
				SBUtils.__Global.SetLength(ref Spool, TrailerEnd);
				SBUtils.__Global.SBMove(FBuffer, 0, Spool, 0, TrailerEnd);
				SBUtils.__Global.SBMove(Spool, 5, Spool, 0, SBUtils.__Global.Length(Spool) - 5);
				SBUtils.__Global.SetLength(ref Spool, SBUtils.__Global.Length(Spool) - 5);
				x = SBStrUtils.__Global.SBPos(SBConstants.__Global.FiveDashesByteArray, Spool, 0);
				if (x < 0)
					throw new EElPGPDearmoringStreamException("Invalid header line");
				
				FHeader = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Spool, 0, x));
				Spool = SBStrUtils.__Global.SBCopy(Spool, x + 5, SBUtils.__Global.Length(Spool));
				
				if (!SBStrUtils.__Global.StringStartsWith(FHeader, SBUtils.__Global.StringOfBytes(SBPGPConstants.__Global.BEGIN_LINE)))
					throw new EElPGPDearmoringStreamException("Invalid header line");
				
				FHeader = SBStrUtils.__Global.StringSubstring(FHeader, SBUtils.__Global.ConstLength(SBPGPConstants.__Global.BEGIN_LINE) + 0);
				int i = 0;
				// Splits the remaining header text on CR and LF into FHeaders, skipping empty
				// gaps. If nothing follows the last break, an empty string is added last.
				int Remaining = SBUtils.__Global.Length(Spool);
				while (true)
				{
					if (Remaining > 0 && (Spool[i] == 13 || Spool[i] == 10))
					{
						i++;
						Remaining--;
					}
					else
					{
						int LineStart = i;
						while (Remaining > 0 && Spool[i] != 13 && Spool[i] != 10)
						{
							i++;
							Remaining--;
						}
						Line = SBStrUtils.__Global.SBCopy(Spool, LineStart, i - LineStart);
						FHeaders.Add(SBStrUtils.__Global.UTF8ToStr(Line));
						
						if (Remaining <= 0)
						{
							break;
						}
					}
				}
				// FBuffer keeps the bytes from TrailerEnd on, so the blank line reaches
				// ProcessArmorData first.
				FProcessedLength += SBPGPUtils.__Global.SizeOfMessageInEncoding(FInputEncoding, FBuffer, 0, TrailerEnd);
				SBUtils.__Global.SBMove(FBuffer, TrailerEnd, FBuffer, 0, SBUtils.__Global.Length(FBuffer) - TrailerEnd);
				SBUtils.__Global.SetLength(ref FBuffer, SBUtils.__Global.Length(FBuffer) - TrailerEnd);
				if (FOnInfo != null)
					FOnInfo(this);
				result = true;
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Spool);
				SBUtils.__Global.ReleaseArray(ref Line);
			}
		}

		/// <summary>
		/// Expects Buf to start with five dashes, then scans for the next hyphen. For "-----END PGP
		/// MESSAGE-----\r\n" (27 bytes), the scan stops with Size 7, so the result is true and
		/// FProcessedLength grows by 27 - 7 + 5 = 25 characters.
		/// </summary>
		private bool CheckArmorTail(byte[] Buf)
		{
			int Size = SBUtils.__Global.Length(Buf);
			int BufSize = Size;
			bool result = false;
			if (Size < 5)
			{
				// Sets FBytesNeeded to the shortfall, so the next read asks only for the missing
				// bytes.
				FBytesNeeded = (uint) (5 - Size);
				return result;
			}
			if (!SBUtils.__Global.CompareMem(Buf, 0, SBConstants.__Global.FiveDashesByteArray, 0, 5))
				throw new EElPGPDearmoringStreamException("Unexpected character");
			int BufIndex = 0;
			BufIndex += 5;
			Size -= 5;
			while (Size > 0 && Buf[BufIndex] != 45)
			{
				BufIndex++;
				Size--;
			}
			if (Size == 0)
				FBytesNeeded = 5;
			else if (Size >= 5)
			{
				if (!SBUtils.__Global.CompareMem(Buf, 0, SBConstants.__Global.FiveDashesByteArray, 0, 5))
					throw new EElPGPDearmoringStreamException("Unexpected character");
				
				result = true;
				FProcessedLength += (BufSize - Size + 5) * FASCIICharSize;
			}
			else
				FBytesNeeded = (uint) (5 - Size);
			return result;
		}

		/// <summary>
		/// Measures the closing line the same way as CheckArmorTail, throwing instead of waiting;
		/// the example above returns 5 + 15 + 5 = 25.
		/// </summary>
		private int GetArmorTailLength(byte[] Buf)
		{
			int result = 0;
			int Size = SBUtils.__Global.Length(Buf);
			if (Size < 5)
				throw new EElPGPDearmoringStreamException("Unexpected character");
			if (!SBUtils.__Global.CompareMem(Buf, 0, SBConstants.__Global.FiveDashesByteArray, 0, 5))
				throw new EElPGPDearmoringStreamException("Unexpected character");
			int BufIndex = 0;
			BufIndex += 5;
			Size -= 5;
			result += 5;
			while (Size > 0 && Buf[BufIndex] != 45)
			{
				BufIndex++;
				Size--;
				result++;
			}
			if (Size == 0)
				throw new EElPGPDearmoringStreamException("Unexpected character");
			
			if (Size >= 5)
			{
				if (!SBUtils.__Global.CompareMem(Buf, 0, SBConstants.__Global.FiveDashesByteArray, 0, 5))
					throw new EElPGPDearmoringStreamException("Unexpected character");
				result += 5;
			}
			else
				throw new EElPGPDearmoringStreamException("Unexpected character");
			return result;
		}
	}
}
