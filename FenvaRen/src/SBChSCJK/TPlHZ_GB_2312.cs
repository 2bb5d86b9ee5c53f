/*
 * Encodes and decodes HZ-GB-2312 text, which switches between ASCII and GB_2312 with the escapes
 * "~{" (aet) and "~}" (aeu). In ASCII mode a literal tilde is written as "~~" (aev). FActive holds
 * the current mode and is changed by both encoding and decoding, so one instance carries one mode
 * across calls in either direction. The decoders consume tilde escapes themselves, including "~"
 * before a line break, and hand every other byte sequence to the active subcharset.
 */
using System;
using System.IO;
using SBChSConvBase;
using SBConstants;
using SBStrUtils;
using SBUtils;
namespace SBChSCJK
{
	/// <summary>
	/// <p>The TPlHZ_GB_2312 class represents 
	/// the HZ-GB-2312   encoding.</p>
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlHZ_GB_2312 : TPlMixedCharset
	{
		/// <summary>
		/// Either FCharsets[0] (ASCII) or FCharsets[1] (GB_2312); the switching logic compares it
		/// by reference.
		/// </summary>
		protected internal TPlCharset FActive;
		private static readonly byte[] aet;
		private static readonly byte[] aeu;
		private static readonly byte[] aev;
		private static readonly TPlCharset.MetaClass[] aew;
		
		static TPlHZ_GB_2312()
		{
			aet = new byte[]{0x007E, 0x007B};
			aeu = new byte[]{0x007E, 0x007D};
			aev = new byte[]{0x007E, 0x007E};
			// Order matters: index 0 is the ASCII mode and index 1 the GB_2312 mode that FActive
			// switches between.
			aew = new TPlCharset.MetaClass[]{TPlASCII.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance};
			SBChSConvBase.__Global.RegisterCharset(TPlHZ_GB_2312.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			return aew[Index];
		}
		
		protected internal override int GetCharsetsCount()
		{
			return 2;
		}
		
		protected internal override string GetAliases()
		{
			return "hz-gb-2312,hz-gb_2312,hz_gb_2312,hz,52936";
		}
		
		public TPlHZ_GB_2312()
		{
			// Output always starts in ASCII mode, also with the Shift constructor. The NoInit
			// constructor has no subcharsets and leaves FActive unset.
			FActive = FCharsets[0];
		}
		
		public TPlHZ_GB_2312(bool NoInit) : base(NoInit)
		{
		}
		
		public TPlHZ_GB_2312(int Shift) : base(Shift)
		{
			FActive = FCharsets[0];
		}
		
		public override string GetCategory()
		{
			return "Chinese";
		}
		
		public override string GetDescription()
		{
			return "Chinese Simplified (HZ-GB2312)";
		}
		
		public override int ConvertFromUCS(uint Char)
		{
			int a;
			a = 0;
			// There are only two modes, so a character the active one cannot take flips to the
			// other mode and writes its 2-byte escape first. For example, a GB_2312 character
			// right after ASCII returns 2 plus that character's byte count.
			if (!FActive.CanConvert(Char))
			{
				if (FActive == FCharsets[0])
				{
					FActive = FCharsets[1];
					a += (int) WriteString(aet);
				}
				else
				{
					FActive = FCharsets[0];
					a += (int) WriteString(aeu);
				}
			}
			// A tilde is doubled only in ASCII mode, so the decoder will not read it as the start
			// of an escape.
			if ((Char == 0x007E) && (FActive == FCharsets[0]))
				a += (int) WriteString(aev);
			else
				a += FActive.ConvertFromUCS(Char);
			return a;
		}
		
		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			bool ValidChar;
			int a;
			int Byte;
			ValidChar = false;
			Char = 0xFFFD;
			a = 0;
			Byte = Buffer.GetByte(Stream, ref ValidChar);
			if (ValidChar)
			{
				if (Byte == 0x007E)
				{
					Byte = Buffer.GetByte(Stream, ref ValidChar);
					if (ValidChar)
					{
						// A recognized escape reports 2 bytes and sets Char to 0xFFFF when it
						// produces no character; "~~" produces a tilde instead.
						if ((Byte == 0x000D) || (Byte == 0x000A) || (Byte == 0x007E) || (Byte == 0x007B) || (Byte == 0x007D))
						{
							a = 2;
							Char = 0xFFFF;
							switch (Byte)
							{
								case 0x000D:
									// After "~" and CR, a following LF is consumed too; any other
									// byte is pushed back.
									Byte = Buffer.GetByte(Stream, ref ValidChar);
									if (ValidChar && (Byte != 0x000A))
										Buffer.ReturnByte();
									break;

								case 0x007E:
									Char = 0x007E;
									break;

								default:
									switch (Byte)
									{
										case 0x007B:
											FActive = FCharsets[1];
											break;

										case 0x007D:
											FActive = FCharsets[0];
											break;
									}
									break;
							}
						}
						else
							Buffer.ReturnByte();
					}
				}
				// Pushes back the first byte (any non-escape second byte was already pushed back
				// above), so the active subcharset reads the sequence from its start.
				if (a == 0)
				{
					Buffer.ReturnByte();
					a = FActive.ConvertToUCS(Stream, out Char);
				}
			}
			return a;
		}
		
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			int a;
			byte Byte;

			if (Count > 0)
			{
				a = 0;
				Char = 0xFFFD;
				Byte = Buffer[Offset];
				// A tilde that is the last byte of the buffer is not treated as an escape here; it
				// goes to the active subcharset.
				if ((Byte == 0x007E) && (Count > 1))
				{
					Byte = Buffer[Offset + 1];
					if ((Byte == 0x000D) || (Byte == 0x000A) || (Byte == 0x007E) || (Byte == 0x007B) || (Byte == 0x007D))
					{
						a = 2;
						Char = 0xFFFF;
						switch (Byte)
						{
							case 0x000D:
								if (Count > 2)
								{
									Byte = Buffer[Offset + 2];
									// "~" followed by CR LF counts as three bytes.
									if (Byte == 0x000A)
										a++;
								}
								else
									if (!IsLastChunk)
								{
									Char = 0xFFFD;
									a = 0;
								}
								break;

							case 0x007E:
								Char = 0x007E;
								break;

							default:
								switch (Byte)
								{
									case 0x007B:
										FActive = FCharsets[1];
										break;

									case 0x007D:
										FActive = FCharsets[0];
										break;
								}
								break;
						}
					}
				}
				if (a == 0)
					a = FActive.ConvertBufferToUCS(Buffer, Offset, Count, IsLastChunk, out Char);
			}
			else
			{
				Char = 0xFFFD;
				a = 0;
			}
			return a;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlHZ_GB_2312.MetaClass.fInstance;
		}

		public new class MetaClass : TPlMixedCharset.MetaClass
		{
			internal static readonly TPlHZ_GB_2312.MetaClass fInstance;
			
			public MetaClass()
			{
			}
			
			public static TPlHZ_GB_2312.MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get { return typeof(TPlHZ_GB_2312); } }

			static MetaClass()
			{
				fInstance = new TPlHZ_GB_2312.MetaClass();
			}

			public override object @new()
			{
				return new TPlHZ_GB_2312();
			}

			public override object @new(bool NoInit)
			{
				return new TPlHZ_GB_2312(NoInit);
			}

			public override object @new(int Shift)
			{
				return new TPlHZ_GB_2312(Shift);
			}
		}
	}
}
