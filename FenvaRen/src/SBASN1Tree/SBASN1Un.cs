/*
 * Provides the shared constants and static helpers for the ASN.1 tag tree: identifier-byte values,
 * exception message texts, and routines that fill a TElASN1SimpleTag with INTEGER or BOOLEAN
 * content, decode string contents by tag type, and convert between tag IDs and display names.
 * Readers such as ASN1ReadSimpleValue and UnformatAttributeValue parse the input into a temporary
 * TElASN1ConstrainedTag, take its first element and then free the tree. Writers set TagId and
 * Content on a tag the caller owns. Encoded bytes are taken from a tag by a sizing call to
 * SaveToBuffer followed by a writing call. The static limits and flags, and the lazily created
 * tag-info factory, are shared by every caller of the parsers.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using SBUtils;


namespace SBASN1Tree
{
	#pragma warning disable 1591

	[ComVisible(true)]
	public partial class __Global
	{
	
		/// <summary>
        /// Global property defining the maximum tree depth the parsers can handle.
        /// </summary>
		public static int G_MaxASN1TreeDepth = 256;
        /// <summary>
        /// Global property defining the maximum buffer length the parsers can handle.
        /// </summary>
		public static int G_MaxASN1BufferLength = 33554432;
        /// <summary>
        /// Global flag defining whether the parsers should create a copy of the buffer they load from.
        /// </summary>
		public static bool G_ASN1CopyBuffers = false;
        /// <summary>
        /// Global flag defining whether strict type checks are enabled. If this flag is enabled, TypeCastErrors will be
        /// triggered when performing invalid explicit typecasts, otherwise no action will be taken.
        /// </summary>
		public static bool G_StrictTypeChecksEnabled = true;
		/// <summary>
		/// Holds the shared factory returned by ASN1TagInfoFactory; it stays null until the first
		/// call to that method creates and registers it, so reach it through that method rather
		/// than through this field.
		/// </summary>
		internal static TElASN1TagInfoFactory G_ASN1TagInfoFactory = null;

        /// <summary>
        /// Message texts passed to the library's ASN.1 exceptions; for example,
        /// SMaxBufferLengthExceeded goes with code 518 when a load range is longer than
        /// G_MaxASN1BufferLength, and SCantModifyReadOnlyTag goes with code 525 in
        /// CheckNotReadOnly.
        /// </summary>
        internal const string SEndOfStream = "End of stream reached";
        internal const string SMaxTreeDepthExceeded = "Max ASN.1 tree depth exceeded";
        internal const string SMaxBufferLengthExceeded = "Max ASN.1 buffer length exceeded";
        internal const string SUnsupportedOperationRead = "Unsupported operation: read";
        internal const string SInvalidASN1SimpleTagExpected = "Invalid ASN.1 record: simple tag expected, constrained found";
        internal const string SInvalidASN1ConstrainedTagExpected = "Invalid ASN.1 record: constrained tag expected, simple found";
        internal const string SStackIsEmpty = "Undefined length tag stack is empty";
        internal const string SInvalidASN1InconsistentStructure = "Inconsistent ASN.1 structure";
        internal const string SUnknownPath = "Unknown/disallowed ASN.1 path";
        internal const string SProcessingTerminated = "Processing terminated";
        internal const string SUnsupportedPathFormat = "Unsupported path format";
        internal const string SCantReturnAsyncDataInOnePassMode = "Cannot return data asynchronously in one-pass mode";
        internal const string SCantModifyReadOnlyTag = "Cannot modify a read-only tag";
		

        internal const int SB_ASN1SP_TMP_BUFFER_LENGTH  =  16384;
        /// <summary>
        /// Equals long.MaxValue, 2^63 − 1, the largest value a signed 64-bit length or offset can
        /// hold.
        /// </summary>
        internal const long SB_ASN1_MAXINT64  =  9223372036854775807L;
        /// <summary>
        /// Universal-class tag numbers; each value is the whole identifier byte, so it can be
        /// compared directly with TagId.
        /// </summary>
        public const int SB_ASN1_BOOLEAN  =  1;
        public const int SB_ASN1_INTEGER  =  2;
        public const int SB_ASN1_BITSTRING  =  3;
        public const int SB_ASN1_OCTETSTRING  =  4;
        public const int SB_ASN1_NULL  =  5;
        public const int SB_ASN1_OBJECT  =  6;
        public const int SB_ASN1_REAL  =  9;
        public const int SB_ASN1_ENUMERATED  =  10;
        public const int SB_ASN1_UTF8STRING  =  12;
        public const int SB_ASN1_NUMERICSTR  =  18;
        public const int SB_ASN1_PRINTABLESTRING  =  19;
        public const int SB_ASN1_T61STRING  =  20;
        /// <summary>
        /// Shares the value 20 with SB_ASN1_T61STRING, so the switch in GetTagDisplayName has one
        /// case for both and reports "T61STRING".
        /// </summary>
        public const int SB_ASN1_TELETEXSTRING  =  20;
        public const int SB_ASN1_VIDEOTEXSTRING  =  21;
        public const int SB_ASN1_IA5STRING  =  22;
        public const int SB_ASN1_UTCTIME  =  23;
        public const int SB_ASN1_GENERALIZEDTIME  =  24;
        public const int SB_ASN1_GRAPHICSTRING  =  25;
        public const int SB_ASN1_VISIBLESTRING  =  26;
        public const int SB_ASN1_GENERALSTRING  =  27;
        public const int SB_ASN1_UNIVERSALSTRING  =  28;
        public const int SB_ASN1_BMPSTRING  =  30;
        /// <summary>
        /// These identifier bytes include the constructed bit: 48 is 0x30, universal tag 16 plus
        /// SB_ASN1_CONSTRAINED_FLAG (32), and SET is 17 plus 32.
        /// </summary>
        public const int SB_ASN1_SEQUENCE  =  48;
        public const int SB_ASN1_SET  =  49;
        /// <summary>
        /// Context-specific identifiers: the _PRIMITIVE form is 128 plus the tag number, and the
        /// constructed form adds SB_ASN1_CONSTRAINED_FLAG, so [3] is 131 when primitive and 163
        /// when constructed.
        /// </summary>
        public const int SB_ASN1_A0_PRIMITIVE  =  128;
        public const int SB_ASN1_A0  =  160;
        public const int SB_ASN1_A1_PRIMITIVE  =  129;
        public const int SB_ASN1_A1  =  161;
        public const int SB_ASN1_A2_PRIMITIVE  =  130;
        public const int SB_ASN1_A2  =  162;
        public const int SB_ASN1_A3_PRIMITIVE  =  131;
        public const int SB_ASN1_A3  =  163;
        public const int SB_ASN1_A4_PRIMITIVE  =  132;
        public const int SB_ASN1_A4  =  164;
        public const int SB_ASN1_A5_PRIMITIVE  =  133;
        public const int SB_ASN1_A5  =  165;
        public const int SB_ASN1_A6_PRIMITIVE  =  134;
        public const int SB_ASN1_A6  =  166;
        public const int SB_ASN1_A7_PRIMITIVE  =  135;
        public const int SB_ASN1_A7  =  167;
        public const int SB_ASN1_A8_PRIMITIVE  =  136;
        public const int SB_ASN1_A8  =  168;
        public const int SB_ASN1_A9_PRIMITIVE  =  137;
        public const int SB_ASN1_A9  =  169;
        /// <summary>
        /// Bit 0x20 of the identifier byte; TElASN1CustomTag.TagNum masks the identifier with 31,
        /// which drops this bit and the class bits above it.
        /// </summary>
        public const int SB_ASN1_CONSTRAINED_FLAG  =  32;
        
        /// <summary>
		/// Helpfunction: Write content for ASN1 tag
		/// </summary>
		/// <param name="Tag">
		/// A <see cref="TElASN1SimpleTag" />
		/// </param>
		/// <param name="Buffer">
		/// A <see cref="System.Byte[]" />
		/// </param>
		public static void asymWriteInteger(TElASN1SimpleTag Tag, byte[] Buffer)
		{
			
			// Copies Buffer into a new INTEGER content, prepending a zero byte when the first byte
			// has its top bit set so the value reads as non-negative; for example 80 01 becomes 00
			// 80 01, while 7F 01 is copied unchanged. Buffer must hold at least one byte, because
			// Buffer[0] is read before any length is checked.
			byte[] Data = default(byte[]);
            try 
            {
            	if (Buffer[0] >= SB_ASN1_A0_PRIMITIVE)
            	{
					// One extra slot at index 0 holds the zero sign byte, and the input is moved
					// in starting at index 1.
					Data = new byte[( Buffer?.Length ?? 0) + 1];
					Data[0] = 0;
					SBUtils.__Global.SBMove(Buffer, 0, Data, 1, ( Buffer?.Length ?? 0));
				}
				else
				{
					Data = new byte[( Buffer?.Length ?? 0)];
					SBUtils.__Global.SBMove(Buffer, 0, Data, 0, ( Buffer?.Length ?? 0));
				}
				
				// TagId is overwritten with INTEGER whatever the tag held before, so this turns
				// any simple tag into an INTEGER.
				Tag.TagId = SB_ASN1_INTEGER;
				Tag.Content = Data;
			}
			finally
			{
				// The finally block releases the local array whether or not the copy or the
				// property assignments throw.
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
		
		/// <summary>
		/// Helpfunction: Write content for ASN1 tag
		/// </summary>
		/// <param name="Tag">
		/// A <see cref="TElASN1SimpleTag" />
		/// </param>
		/// <param name="Value">
		/// A <see cref="System.Int32" />
		/// </param>
		public static void ASN1WriteInteger(TElASN1SimpleTag Tag, int Value)
		{
			// Builds the shortest INTEGER content for a 32-bit value: zero becomes the single byte
			// 00; otherwise four bytes are filled and leading zero bytes are trimmed, keeping one
			// zero wherever the next byte has its top bit set.
			byte[] vB = null;

            Tag.TagId = SB_ASN1_INTEGER;
			if (0 == Value)
            {
				SBUtils.__Global.SetLength(ref vB, 1);
                vB[0] = 0;
			}
			else
            {
                int nLeaderZero = 0;
                int nLen = 4;
                // Casting to uint makes every negative Value exceed 0x7FFFFFFF, so such values get
                // a five-byte buffer with a zero byte reserved at index 0 and the four value bytes
                // written from index 1.
                if ((uint)Value > 0x7FFFFFFF)
                {
                    nLen = 5;
                    nLeaderZero = 1;
                }

				SBUtils.__Global.SetLength(ref vB, nLen);
                if (1 == nLeaderZero)
                {
                    vB[0] = 0;
                }

                SBUtils.__Global.GetBytes32((uint)Value, ref vB, nLeaderZero);
                // i advances past zero bytes starting at the first value byte; Value is non-zero
                // on this path, so some byte stops the loop before nLen.
                int i = nLeaderZero;
                while (i < nLen)
                {
                    if (vB[0 + i] != 0)
                    {
                        break;
                    }

                    i++;
                }

                // A first kept byte of 0x80 or more would read as a sign bit, so the zero byte
                // just before it is kept. For example, the buffer 00 00 00 80 stops the loop at i
                // = 3, steps back to 2 and gives the content 00 80, while 00 00 01 00 stops at i =
                // 2 and gives 01 00.
                if (vB[0 + i] >= 0x80)
                {
                    i--;
                }

                // Trims only when bytes beyond the reserved slot were skipped; CloneArray then
                // takes the nLen − i bytes from index i on.
                if (i > nLeaderZero)
                {
                    byte[] vB1 = vB;
                    vB = SBUtils.__Global.CloneArray(vB1, i, nLen - i);
					SBUtils.__Global.ReleaseArray(ref vB1);
                }
            }


            // Content is assigned before the local array is released.
            Tag.Content = vB;
			SBUtils.__Global.ReleaseArray(ref vB);
		}
		
		/// <summary>
		/// Helpfunction: Write content for ASN1 tag
		/// </summary>
		/// <param name="Tag">
		/// A <see cref="TElASN1SimpleTag" />
		/// </param>
		/// <param name="Value">
		/// A <see cref="System.Int64" />
		/// </param>
		public static void ASN1WriteInteger64(TElASN1SimpleTag Tag, long Value)
		{
			// Uses the same trimming scheme as ASN1WriteInteger over an 8-byte buffer, again
			// encoding zero as the single byte 00.
			byte[] vB = null;

            Tag.TagId = SB_ASN1_INTEGER;
			if (0 == Value)
            {
				SBUtils.__Global.SetLength(ref vB, 1);
                vB[0] = 0;
			}
			else
            {
                int nLeaderZero = 0;
                int nLen = 8;
                // The reserved leading zero depends on bits 56 to 63: a top byte above 0x80 gives
                // a 9-byte buffer with the value written from index 1, and any other top byte,
                // including exactly 0x80, keeps the 8-byte buffer.
                if ((((Value >> 56) & 0xFF) > 0x80))
                {
                    nLen = 9;
                    nLeaderZero = 1;
                }

                vB = new byte[nLen];
                if (1 == nLeaderZero)
                {
                    vB[0] = 0;
                }

                SBUtils.__Global.GetBytes64(Value, ref vB, 0 + nLeaderZero);
                int i = nLeaderZero;
                while (i < nLen)
                {
                    if (vB[0 + i] != 0)
                    {
                        break;
                    }

                    i++;
                }

                // As in the 32-bit version, stepping back keeps one zero byte in front of a first
                // byte of 0x80 or more, so the trimmed content still reads as non-negative.
                if (vB[0 + i] >= 0x80)
                {
                    i--;
                }

                if (i > nLeaderZero)
                {
                    byte[] vB1 = vB;
                    vB = SBUtils.__Global.CloneArray(vB1, i, nLen - i);
					SBUtils.__Global.ReleaseArray(ref vB1);
                }
            }


            Tag.Content = vB;
			SBUtils.__Global.ReleaseArray(ref vB);
		}
		
		/// <summary>
		/// Helpfunction: Load ASN1 simple tag content
		/// </summary>
		/// <param name="Data">
		/// A <see cref="System.Byte[]"/>
		/// </param>
		/// <param name="TagID">
		/// A <see cref="System.Int32"/>
		/// </param>
		public static byte[] ASN1ReadSimpleValue(byte[] Data, ref int TagID)
		{
			// TagID and the result start as 0 and an empty array, so a parse failure, an empty
			// buffer, more than one element or a constructed first element all return these
			// defaults.
			TagID = 0;
			byte[] result = SBUtils.__Global.EmptyArray();

            // Data is parsed as the element list of a temporary constrained tag, so it must hold a
            // complete encoding of one tag, header included.
            TElASN1ConstrainedTag Sequence  =  TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (Sequence.LoadFromBuffer(Data))
                {
                    // There must be exactly one element and it must be primitive; for example, the
                    // encoding 02 01 05 yields the content 05 and TagID 2, while two tags back to
                    // back yield the defaults.
                    if ((Sequence.Count == 1) && (!Sequence.GetField(0).IsConstrained))
                    {
                        result = ((TElASN1SimpleTag)Sequence.GetField(0)).Content;
						TagID = Sequence.GetField(0).TagId;
                    }
                }
            }
            finally
            {
                // FreeAndNil takes a ref object, so the tag passes through an object local and is
                // cast back; because this is in finally, the temporary tree is freed even when
                // loading throws.
                object o = Sequence; SBUtils.__Global.FreeAndNil(ref o); Sequence = (TElASN1ConstrainedTag)o;
            }
            return result;
		}
		
		/// <summary>
		/// Helpfunction: Load ASN1  boolean
		/// </summary>
		/// <param name="Tag">
		/// A <see cref="TElASN1SimpleTag" />
		/// </param>
		/// <returns>
		/// A <see cref="System.Boolean" />
		/// </returns>
		public static bool ASN1ReadBoolean(TElASN1SimpleTag Tag)
		{
			// Returns true only for content of exactly one byte equal to 0xFF; empty, null or
			// longer content, or any other byte such as 01, gives false.
			byte[] vB = Tag.Content;
			bool result = (( vB?.Length ?? 0) == 1) && (vB[0] == 0xFF);
			SBUtils.__Global.ReleaseArray(ref vB);
			return result;
		}
		
		/// <summary>
		/// Helpfunction: Write content for ASN1 tag
		/// </summary>
		/// <param name="Tag">
		/// A <see cref="TElASN1SimpleTag" />
		/// </param>
		/// <param name="Value">
		/// A <see cref="System.Boolean" />
		/// </param>
		public static void ASN1WriteBoolean(TElASN1SimpleTag Tag, bool Value)
		{
			// Sets TagId to BOOLEAN and the content to the single byte FF for true or 00 for
			// false, the same pair that ASN1ReadBoolean reads back.
			Tag.TagId = SB_ASN1_BOOLEAN;
			byte[] vB;
			if (Value)
            {
                vB = SBUtils.__Global.GetByteArrayFromByte(0xFF);
            } else
            {
                vB = SBUtils.__Global.GetByteArrayFromByte(0x00);
            }

            Tag.Content = vB;
			SBUtils.__Global.ReleaseArray(ref vB);
		}
		
		/// <summary>
		/// Helpfunction: Load string content in the specified encoding
		/// </summary>
		/// <param name="Data">
		/// A <see cref="System.Byte[]" />
		/// </param>
		/// <param name="TagId">
		/// A <see cref="System.Int32" />
		/// </param>
		/// <returns>
		/// A <see cref="System.String" />
		/// </returns>
		public static string ASN1ReadString(byte[] Data, int TagId)
		{
            // aux starts as an empty array and is reassigned only in the BMP and UNIVERSAL
            // branches.
            byte[] aux = SBUtils.__Global.EmptyArray();
			string result;
			// Chooses the decoder by TagId: the four character-restricted types and any unlisted
			// tag go through StringOfBytes, UTF8STRING goes through UTF-8, and BMP and UNIVERSAL
			// strings go through UTF-16 and UTF-32 with byte-order-mark handling.
			switch (TagId)
			{
				case SB_ASN1_NUMERICSTR:
				case SB_ASN1_PRINTABLESTRING:
				case SB_ASN1_IA5STRING:
				case SB_ASN1_VISIBLESTRING:
					result  =  SBUtils.__Global.StringOfBytes(Data);
					break;
				case SB_ASN1_UTF8STRING:
					result  =  System.Text.Encoding.UTF8.GetString(Data, 0, ( Data?.Length ?? 0));
					break;
				case SB_ASN1_BMPSTRING:
					aux  =  Data;
					// A leading FE FF is a big-endian byte-order mark and FF FE a little-endian
					// one; either mark is skipped by starting at index 2. Without a mark the data
					// is read as big-endian UTF-16, so 00 41 gives "A".
					if ((( aux?.Length ?? 0) >= 2) && (aux[0] == 0xFE) && (aux[1] == 0xFF))
					{
						result  =  System.Text.Encoding.BigEndianUnicode.GetString(aux, 2, ( aux?.Length ?? 0) - 2);
					}
					else
						if ((( aux?.Length ?? 0) >= 2) && (aux[0] == 0xFF) && (aux[1] == 0xFE))
						{
							result  =  System.Text.Encoding.Unicode.GetString(aux, 2, ( aux?.Length ?? 0) - 2);
						}
						else
						{
							result  =  System.Text.Encoding.BigEndianUnicode.GetString(aux, 0, ( aux?.Length ?? 0));
						}
					break;
				case SB_ASN1_UNIVERSALSTRING:
					// Unless the data opens with the little-endian UTF-32 mark FF FE 00 00, a
					// clone is passed by ref through SwapBigEndianDWords before the little-endian
					// UTF32 decoder reads it; Data itself is not handed to the swap.
					if (( Data?.Length ?? 0) < 4 || Data[0] != 0xFF || Data[1] != 0xFE || Data[2] != 0 || Data[3] != 0)
					{
						aux  =  SBUtils.__Global.CloneArray(Data);
						SBUtils.__Global.SwapBigEndianDWords(ref aux);
					}
					else
					{
						aux  =  Data;
					}
					
					result  =  System.Text.Encoding.UTF32.GetString(aux, 0, ( aux?.Length ?? 0));
					// A mark that survives decoding shows up as U+FEFF at index 0 and is removed,
					// so the marked little-endian form and the swapped form give the same text.
					if (result?.Length > 0 && result[0] == '\uFEFF')
					{
						result  =  SBStrUtils.__Global.StringRemove(result, 0, 1);
					}
					break;
				default:
					result  =  SBUtils.__Global.StringOfBytes(Data);
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Helpfunction: Encode the attribute value as an ASN1 tag with the specified tag ID
		/// </summary>
		/// <param name="TagID">
		/// A <see cref="System.Int32" />
		/// </param>
		/// <param name="Value">
		/// A <see cref="System.Byte[]" />
		/// </param>
		/// <returns>
		/// A <see cref="System.Byte[]" />
		/// </returns>
		public static byte[] FormatAttributeValue(int TagID, byte[] Value)
		{
			// Wraps Value in a fresh simple tag with the given identifier and returns its full
			// encoding, header included. The cast to byte keeps only the low 8 bits of TagID, so
			// 0x104 would be stored as 0x04.
			TElASN1SimpleTag Tag = TElASN1SimpleTag.CreateInstance();
            Tag.TagId = (byte) TagID;
            Tag.Content = Value;
            // Sizing happens in two passes: SaveToBuffer is first called with tagSize 0 to learn
            // the needed length, the array is resized to that length and the call is repeated to
            // write the bytes, and then the array is cut to the size reported.
            int tagSize = 0;
            byte[] result = default(byte[]);
            SBUtils.__Global.SetLength(ref result, tagSize);
            Tag.SaveToBuffer(ref result, ref tagSize);
            SBUtils.__Global.SetLength(ref result, tagSize);
            Tag.SaveToBuffer(ref result, ref tagSize);
            SBUtils.__Global.SetLength(ref result, tagSize);
            return result;
		}
		
		/// <summary>
		/// Helpfunction: Decode the attribute value, returning the content and tag ID of its first tag
		/// </summary>
		/// <param name="Value">
		/// A <see cref="System.Byte[]" />
		/// </param>
		/// <param name="TagID">
		/// A <see cref="System.Int32" />
		/// </param>
		/// <returns>
		/// A <see cref="System.Byte[]" />
		/// </returns>
		public static byte[] UnformatAttributeValue(byte[] Value, out int TagID)
		{
			// Reverses FormatAttributeValue: Value is parsed as the element list of a temporary
			// constrained tag, and the first element's content is returned without its header,
			// with that element's identifier in TagID.
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
            int tagSize;
            byte[] result = default(byte[]);
            try
            {
                if (Tag.LoadFromBuffer(Value))
                {
                    // Elements after the first are ignored; when there are none, or when parsing
                    // fails, the caller gets a copy of Value and TagID 0.
                    if (Tag.Count > 0)
                    {
						tagSize = 0;
						// Turning off WriteHeader makes SaveToBuffer emit only the element's
						// content. This changes only the temporary tree, which is freed below, and
						// sizing then uses the same zero-length first pass as
						// FormatAttributeValue.
						Tag.GetField(0).WriteHeader = false;
						SBUtils.__Global.SetLength(ref result, tagSize);
                        Tag.GetField(0).SaveToBuffer(ref result, ref tagSize);
                        SBUtils.__Global.SetLength(ref result, tagSize);
                        Tag.GetField(0).SaveToBuffer(ref result, ref tagSize);
                        SBUtils.__Global.SetLength(ref result, tagSize);
                        TagID = Tag.GetField(0).TagId;
                    }
                    else
                    {
                        result = SBUtils.__Global.CloneArray(Value);
                        TagID = 0;
                    }
                }
                else
                {
                    result = SBUtils.__Global.CloneArray(Value);
                    TagID = 0;
                }
            }
            finally
            {
				// Freeing in finally releases the temporary tree whether parsing succeeds, fails
				// or throws.
				object o = Tag; SBUtils.__Global.FreeAndNil(ref o); Tag = (TElASN1ConstrainedTag) o;
            }
            return result;
		}
        /// <summary>
        /// Helpfunction: Return displayname for ASN1 tag
        /// </summary>
        /// <param name="TagID">
        /// A <see cref="System.Int32" />
        /// </param>
        /// <returns>
        /// A <see cref="System.String" />
        /// </returns>
        public static string GetTagDisplayName(int TagID)
        {
			// Maps an identifier to a readable name: universal tags get their type name, primitive
			// and constructed context tags 0 to 9 share "cont [ n ]", −1 gives "*", and any other
			// value is shown in brackets as two hex digits from IntToHex.
			string result = default(string);
			switch (TagID)
            {
				case SB_ASN1_BOOLEAN:
					result  =  "BOOLEAN" ; 
					break;
				case SB_ASN1_INTEGER:
					result  =  "INTEGER" ; 
					break;
				case SB_ASN1_BITSTRING:
					result  =  "BIT STRING";	 
					break;
				case SB_ASN1_OCTETSTRING:
					result  =  "OCTET STRING"; 
					break;
				case SB_ASN1_NULL:
					result  =  "NULL"  ; 
					break;
				case SB_ASN1_OBJECT:
					result  =  "OBJECT" ; 
					break;
				case SB_ASN1_REAL:
					result  =  "REAL" ; 
					break;
				case SB_ASN1_ENUMERATED:
					result  =  "ENUMERATED" ; 
					break;
				case SB_ASN1_UTF8STRING:
					result  =  "UTF8STRING" ; 
					break;
				case SB_ASN1_NUMERICSTR:
					result  =  "NUMERICSTRING" ; 
					break;
				case SB_ASN1_PRINTABLESTRING:
					result  =  "PRINTABLESTRING" ; 
					break;
				case SB_ASN1_T61STRING:
					result  =  "T61STRING" ; 
					break;
				case SB_ASN1_VIDEOTEXSTRING:
					result  =  "VIDEOTEXSTRING" ; 
					break;
				case SB_ASN1_IA5STRING:
					result  =  "IA5STRING" ; 
					break;
				case SB_ASN1_UTCTIME:
					result  =  "UTCTIME" ; 
					break;
				case SB_ASN1_GENERALIZEDTIME:
					result  =  "GENERALIZEDTIME" ; 
					break;
				case SB_ASN1_GRAPHICSTRING:
					result  =  "GRAPHICSTRING" ; 
					break;
				case SB_ASN1_VISIBLESTRING:
					result  =  "VISIBLESTRING" ; 
					break;
				case SB_ASN1_GENERALSTRING:
					result  =  "GENERALSTRING" ; 
					break;
				case SB_ASN1_UNIVERSALSTRING:
					result  =  "UNIVERSALSTRING" ; 
					break;
				case SB_ASN1_BMPSTRING:
					result  =  "BMPSTRING" ; 
					break;
				case SB_ASN1_SEQUENCE:
					result  =  "SEQUENCE" ; 
					break;
				case SB_ASN1_SET:
					result  =  "SET" ; 
					break;
				case SB_ASN1_A0_PRIMITIVE:
				case SB_ASN1_A0:
					result  =  "cont [ 0 ]"; 
					break;
				case SB_ASN1_A1_PRIMITIVE:
				case SB_ASN1_A1:
					result  =  "cont [ 1 ]"; 
					break;
				case SB_ASN1_A2_PRIMITIVE:
				case SB_ASN1_A2:
					result  =  "cont [ 2 ]"; 
					break;
				case SB_ASN1_A3_PRIMITIVE:
				case SB_ASN1_A3:
					result  =  "cont [ 3 ]"; 
					break;
				case SB_ASN1_A4_PRIMITIVE:
				case SB_ASN1_A4:
					result  =  "cont [ 4 ]"; 
					break;
				case SB_ASN1_A5_PRIMITIVE:
				case SB_ASN1_A5:
					result  =  "cont [ 5 ]" ; 
					break;
				case SB_ASN1_A6_PRIMITIVE:
				case SB_ASN1_A6:
					result  =  "cont [ 6 ]" ; 
					break;
				case SB_ASN1_A7_PRIMITIVE:
				case SB_ASN1_A7:
					result  =  "cont [ 7 ]" ; 
					break;
				case SB_ASN1_A8_PRIMITIVE:
				case SB_ASN1_A8:
					result  =  "cont [ 8 ]" ; 
					break;
				case SB_ASN1_A9_PRIMITIVE:
				case SB_ASN1_A9:
					result  =  "cont [ 9 ]" ; 
					break;
				default:
					if ((TagID == -1))
					{
						result  =  "*"  ; 
					}
					else
					{
						result  =  "[" + SBUtils.__Global.IntToHex(TagID, 2) + "]" ; 
					}
					break;
			}
			return result;
        }

		/// <summary>
		/// Helpfunction: Return tag ID by display name
		/// </summary>
		/// <param name="Name">
		/// A <see cref="System.String" />
		/// </param>
		/// <returns>
		/// A <see cref="System.Int32" />
		/// </returns>
		public static int GetTagByDisplayName(string Name)
		{
			// Inverts GetTagDisplayName by testing the names one after another in order, and
			// unmatched names give −1. The "cont [ n ]" names map only to the constructed form, so
			// 128 becomes "cont [ 0 ]" and then 160; the bracketed hex names and "*" are not
			// parsed back.
			int result;
			if (SBStrUtils.__Global.StringEquals(Name, "BOOLEAN"))
				result  =  SB_ASN1_BOOLEAN;
			else
				if (SBStrUtils.__Global.StringEquals(Name, "INTEGER"))
					result  =  SB_ASN1_INTEGER;
				else
					if (SBStrUtils.__Global.StringEquals(Name, "BIT STRING"))
						result  =  SB_ASN1_BITSTRING;
					else
						if (SBStrUtils.__Global.StringEquals(Name, "OCTET STRING"))
							result  =  SB_ASN1_OCTETSTRING;
						else
							if (SBStrUtils.__Global.StringEquals(Name, "NULL"))
								result  =  SB_ASN1_NULL;
							else
								if (SBStrUtils.__Global.StringEquals(Name, "OBJECT"))
									result  =  SB_ASN1_OBJECT;
								else
									if (SBStrUtils.__Global.StringEquals(Name, "REAL"))
										result  =  SB_ASN1_REAL;
									else
										if (SBStrUtils.__Global.StringEquals(Name, "ENUMERATED"))
											result  =  SB_ASN1_ENUMERATED;
										else
											if (SBStrUtils.__Global.StringEquals(Name, "UTF8STRING"))
												result  =  SB_ASN1_UTF8STRING;
											else
												if (SBStrUtils.__Global.StringEquals(Name, "NUMERICSTRING"))
													result  =  SB_ASN1_NUMERICSTR;
												else
													if (SBStrUtils.__Global.StringEquals(Name, "PRINTABLESTRING"))
														result  =  SB_ASN1_PRINTABLESTRING;
													else
														if (SBStrUtils.__Global.StringEquals(Name, "T61STRING"))
															result  =  SB_ASN1_T61STRING;
														else
															if (SBStrUtils.__Global.StringEquals(Name, "VIDEOTEXSTRING"))
																result  =  SB_ASN1_VIDEOTEXSTRING;
															else
																if (SBStrUtils.__Global.StringEquals(Name, "IA5STRING"))
																	result  =  SB_ASN1_IA5STRING;
																else
																	if (SBStrUtils.__Global.StringEquals(Name, "UTCTIME"))
																		result  =  SB_ASN1_UTCTIME;
																	else
																		if (SBStrUtils.__Global.StringEquals(Name, "GENERALIZEDTIME"))
																			result  =  SB_ASN1_GENERALIZEDTIME;
																		else
																			if (SBStrUtils.__Global.StringEquals(Name, "GRAPHICSTRING"))
																				result  =  SB_ASN1_GRAPHICSTRING;
																			else
																				if (SBStrUtils.__Global.StringEquals(Name, "VISIBLESTRING"))
																					result  =  SB_ASN1_VISIBLESTRING;
																				else
																					if (SBStrUtils.__Global.StringEquals(Name, "GENERALSTRING"))
																						result  =  SB_ASN1_GENERALSTRING;
																					else
																						if (SBStrUtils.__Global.StringEquals(Name, "UNIVERSALSTRING"))
																							result  =  SB_ASN1_UNIVERSALSTRING;
																						else
																							if (SBStrUtils.__Global.StringEquals(Name, "BMPSTRING"))
																								result  =  SB_ASN1_BMPSTRING;
																							else
																								if (SBStrUtils.__Global.StringEquals(Name, "SEQUENCE"))
																									result  =  SB_ASN1_SEQUENCE;
																								else
																									if (SBStrUtils.__Global.StringEquals(Name, "SET"))
																										result  =  SB_ASN1_SET;
																									else
																										if (SBStrUtils.__Global.StringEquals(Name, "cont [ 0 ]"))
																											result  =  SB_ASN1_A0;
																										else
																											if (SBStrUtils.__Global.StringEquals(Name, "cont [ 1 ]"))
																												result  =  SB_ASN1_A1;
																											else
																												if (SBStrUtils.__Global.StringEquals(Name, "cont [ 2 ]"))
																													result  =  SB_ASN1_A2;
																												else
																													if (SBStrUtils.__Global.StringEquals(Name, "cont [ 3 ]"))
																														result  =  SB_ASN1_A3;
																													else
																														if (SBStrUtils.__Global.StringEquals(Name, "cont [ 4 ]"))
																															result  =  SB_ASN1_A4;
																														else
																															if (SBStrUtils.__Global.StringEquals(Name, "cont [ 5 ]"))
																																result  =  SB_ASN1_A5;
																															else
																																if (SBStrUtils.__Global.StringEquals(Name, "cont [ 6 ]"))
																																	result  =  SB_ASN1_A6;
																																else
																																	if (SBStrUtils.__Global.StringEquals(Name, "cont [ 7 ]"))
																																		result  =  SB_ASN1_A7;
																																	else
																																		if (SBStrUtils.__Global.StringEquals(Name, "cont [ 8 ]"))
																																			result  =  SB_ASN1_A8;
																																		else
																																			if (SBStrUtils.__Global.StringEquals(Name, "cont [ 9 ]"))
																																				result  =  SB_ASN1_A9;
																																			else
																																				result  =  -1;
			// −1 is the same value that GetTagDisplayName turns into "*".
			return result;
		}
		
		/// <summary>
		/// Helpfunction: Return the global TagInfo factory, creating it on first use
		/// </summary>
		/// <returns>
		/// A <see cref="TElASN1TagInfoFactory" />
		/// </returns>
		public static TElASN1TagInfoFactory ASN1TagInfoFactory()
		{
			// Uses double-checked creation: the unlocked test skips the global lock once the
			// factory exists, and the second test inside the lock stops two threads that both saw
			// null from each creating a factory.
			if (G_ASN1TagInfoFactory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try 
				{
					if (G_ASN1TagInfoFactory == null)
					{
						G_ASN1TagInfoFactory = new TElASN1TagInfoFactory();
						// Registration hands the instance to the library's global-object list;
						// since it runs under the lock, it happens once for each factory created.
						SBUtils.__Global.RegisterGlobalObject(G_ASN1TagInfoFactory);
					}
				}
				finally
				{
					// The lock is released in finally, so an exception in the constructor or in
					// registration does not leave the global lock held.
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			
			return G_ASN1TagInfoFactory;
		}
	}

	/// <summary>
	/// Unit has no members of its own; as a subclass of __Global it exposes the same constants and
	/// static helpers under another name, for example Unit.SB_ASN1_INTEGER.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	}

	#pragma warning restore 1591
}
