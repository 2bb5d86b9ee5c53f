/*
 * Implements multi-byte East Asian charsets assembled from the sub-charsets held in FCharsets,
 * plus shared constants and GB-18030 range tables. The EUC class picks one sub-charset for each
 * character from its first byte, and slots 2 and up carry a one-byte prefix. The ISO-2022 class
 * keeps designation and shift state across calls, writing or consuming escape strings so that
 * FActive, FNextActive and FGroups follow the byte stream. Characters must therefore be processed
 * in stream order. TPlShiftJISCode remaps row/cell pairs from a JIS 0208 base.
 */
using System;

namespace SBChSCJK
{
	using SBChSConvBase;

	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class __Global
	{
		/// <summary>
		/// Forces the static initializer of __Global to run, so static fields from all its partial
		/// parts are set before use. The runtime runs it only once, so repeat calls do nothing
		/// more.
		/// </summary>
		public static void Initialize()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(__Global).TypeHandle);
		}

		public const string SShiftJIS = "Japanese (Shift-JIS)";
		public const string SEUC_JP = "Japanese (EUC)";
		public const string SISO_2022_JP = "Japanese (ISO-2022-JP)";
		public const string SISO_2022_JP_1 = "Japanese (ISO-2022-JP-1)";
		public const string SISO_2022_JP_2 = "Japanese (ISO-2022-JP-2)";
		public const string SGBK = "Chinese Simplified (GBK/GB2312)";
		public const string SHZ_GB_2312 = "Chinese Simplified (HZ-GB2312)";
		public const string SGB_18030 = "Chinese Simplified (GB-18030)";
		public const string SISO_2022_CN = "Chinese Simplified (ISO-2022-CN)";
		public const string SISO_2022_CN_EXT = "Chinese Simplified (ISO-2022-CN-EXT)";
		public const string SBigFiveHKSCS = "Chinese Traditional (Big5 HKSCS)";
		public const string SCP950 = "Chinese Traditional (Windows-950)";
		public const string SEUC_TW = "Chinese Traditional (EUC-TW)";
		public const string SCP949 = "Korean (CP949)";
		public const string SJohab = "Korean (Johab)";
		public const string SEUC_KR = "Korean (EUC)";
		public const string SISO_2022_KR = "Korean (ISO-2022-KR)";

		/// <summary>
		/// Four-byte GB-18030 sequences: per-byte start value and number of values, e.g. the first
		/// byte runs 0x81..0xE3 (0x63 values) and the second 0x30..0x39 (0x0A values).
		/// </summary>
		public static readonly int[] GB_18030_Bases = new int[] { 0x81, 0x30, 0x81, 0x30 };
		public static readonly int[] GB_18030_Ranges = new int[] { 0x63, 0x0A, 0x7E, 0x0A };
		internal static ushort[] GB_18030_Raw_Ranges;
		internal static ushort[] GB_18030_Uni_Ranges;
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
}
namespace SBChSCJK
{
	using SBChSConvBase;

	/// <summary>
	/// Slot 0 of FCharsets takes bytes below 128 and slot 1 takes other unprefixed bytes. Slot 2
	/// follows a 142 prefix and slot 3 a 143 prefix, and each is used only when FCount includes it.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlCustomEUCCharset : TPlMixedCharset
	{
		protected internal virtual int ConvertFromUCSBy(int Index, uint Char)
		{
			return FCharsets[Index].ConvertFromUCS(Char);
		}

		protected internal virtual int ConvertToUCSBy(int Index, System.IO.Stream Stream, out uint Char)
		{
			return FCharsets[Index].ConvertToUCS(Stream, out Char);
		}

		protected internal virtual int ConvertBufferToUCSBy(int Index, byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			return FCharsets[Index].ConvertBufferToUCS(Buffer, Offset, Count, IsLastChunk, out Char);
		}

		/// <summary>
		/// Returns 0 for slots 0 and 1 and 128 for any later slot. For example, Index 3 gives 128.
		/// </summary>
		protected internal override int GetCharsetShift(int Index)
		{
			int result;
			if (Index < 2)
			{
				result = 0;
			}
			else
			{
				result = 128;
			}
			return result;
		}

		public TPlCustomEUCCharset()
			: base()
		{
		}

		public TPlCustomEUCCharset(bool NoInit)
			: base(NoInit)
		{
		}

		public TPlCustomEUCCharset(int Shift)
			: base(Shift)
		{
		}

		/// <summary>
		/// Uses the first slot, in order, that can convert Char. An ASCII sub-charset is skipped
		/// for Char above 127. A prefix goes before slot 2 (142) and before any later slot (143).
		/// The result is the prefix count plus the sub-charset's result, so a slot-3 hit writing 2
		/// bytes returns 3. It is -1 when no slot accepts Char.
		/// </summary>
		public override int ConvertFromUCS(uint Char)
		{
			byte[] prefix = new byte[1];
			int index = 0;
			int result = -1;
			while (index < FCount)
			{
				if (FCharsets[index].CanConvert(Char))
				{
					if ((Char > 127) && (FCharsets[index] is TPlASCII))
					{
						index = index + 1;
						continue;
					}
					result = 0;
					if (index == 2)
					{
						prefix[0] = 142;
					}
					else if (index > 2)
					{
						prefix[0] = 143;
					}
					else
					{
						prefix[0] = 0;
					}
					if (prefix[0] != 0)
					{
						this.Buffer.Put(prefix, 0, 1);
						result = result + 1;
					}
					result = result + ConvertFromUCSBy(index, Char);
					break;
				}
				index = index + 1;
			}
			return result;
		}

		/// <summary>
		/// Reads one byte to choose the slot. A byte below 128 or an unprefixed high byte is pushed
		/// back, so the slot reads the whole character. A 143 or 142 prefix stays consumed, and one
		/// is added on success or the byte is pushed back on failure. If there is no byte, the
		/// result is Char 65533 (U+FFFD) and 0.
		/// </summary>
		public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
		{
			bool success = false;
			int first = this.Buffer.GetByte(Stream, ref success);
			int result;
			if (success)
			{
				if (first < 128)
				{
					this.Buffer.ReturnByte();
					result = ConvertToUCSBy(0, Stream, out Char);
				}
				else if ((FCount > 3) ? first == 143 : false)
				{
					result = ConvertToUCSBy(3, Stream, out Char);
					if (result > 0)
					{
						result = result + 1;
					}
					else
					{
						this.Buffer.ReturnByte();
					}
				}
				else if ((FCount > 2) ? first == 142 : false)
				{
					result = ConvertToUCSBy(2, Stream, out Char);
					if (result > 0)
					{
						result = result + 1;
					}
					else
					{
						this.Buffer.ReturnByte();
					}
				}
				else
				{
					this.Buffer.ReturnByte();
					result = ConvertToUCSBy(1, Stream, out Char);
				}
			}
			else
			{
				Char = 65533;
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Does the same dispatch on an array. Passing Offset + 1 and Count - 1 skips the prefix,
		/// so no push-back is needed. For example, 143 plus two bytes decoded by slot 3 returns 3.
		/// Count 0 gives Char 65533 and 0.
		/// </summary>
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			int result = 0;
			if (Count > 0)
			{
				byte first = Buffer[Offset];
				if (first < 128)
				{
					result = ConvertBufferToUCSBy(0, Buffer, Offset, Count, IsLastChunk, out Char);
				}
				else if ((FCount > 3) ? first == 143 : false)
				{
					result = ConvertBufferToUCSBy(3, Buffer, Offset + 1, Count - 1, IsLastChunk, out Char);
					if (result > 0)
					{
						result = result + 1;
					}
				}
				else if ((FCount > 2) ? first == 142 : false)
				{
					result = ConvertBufferToUCSBy(2, Buffer, Offset + 1, Count - 1, IsLastChunk, out Char);
					if (result > 0)
					{
						result = result + 1;
					}
				}
				else
				{
					result = ConvertBufferToUCSBy(1, Buffer, Offset, Count, IsLastChunk, out Char);
				}
			}
			else
			{
				Char = 65533;
				result = 0;
			}
			return result;
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public new class MetaClass : TPlMixedCharset.MetaClass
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

			public override Type ActualType
			{
				get
				{
					return typeof(TPlCustomEUCCharset);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlCustomEUCCharset();
			}

			public override object @new(bool NoInit)
			{
				return new TPlCustomEUCCharset(NoInit);
			}

			public override object @new(int Shift)
			{
				return new TPlCustomEUCCharset(Shift);
			}
		}
	}

	/// <summary>
	/// Each sub-charset belongs to a group and is selected into it by its designation string. A
	/// group becomes current through its locking shift string, or for one character through its
	/// single shift string. Subclasses supply these strings and the group mapping.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlCustomISO_2022Charset : TPlMixedCharset
	{
		/// <summary>
		/// Current sub-charset. It is set to null by WriteLineEnd, which forces the next
		/// ConvertFromUCS to search every slot.
		/// </summary>
		protected internal TPlCharset FActive;
		protected internal int FActiveIndex;
		/// <summary>
		/// Current group. It is -1 when a designation went into a group that has a shift or
		/// single-shift string, so the group check that follows always writes a shift.
		/// </summary>
		protected internal int FActiveGroup;
		protected internal int FGroupsCount;
		/// <summary>
		/// Charset for the next decoded character. It differs from FActive only right after a
		/// single shift.
		/// </summary>
		protected internal TPlCharset FNextActive;
		/// <summary>
		/// Charset designated into each group. With 16 slots, every group index must stay below 16.
		/// </summary>
		protected internal TPlCharset[] FGroups = new TPlCharset[16];

		/// <summary>
		/// Empty by default. An empty string marks a slot that InitGroups places into its group
		/// without a designation.
		/// </summary>
		protected internal virtual byte[] GetCharsetDesignationString(int Index)
		{
			return SBUtils.__Global.EmptyArray();
		}

		protected internal virtual int GetCharsetGroup(int Index)
		{
			SBChSConvBase.__Global.AbstractError(GetType().Name, "GetCharsetGroup");
			return -1;
		}

		protected internal virtual int GetGroupsCount()
		{
			return 0;
		}

		protected internal virtual byte[] GetGroupShiftString(int GroupIndex)
		{
			SBChSConvBase.__Global.AbstractError(GetType().Name, "GetGroupShiftString");
			return SBUtils.__Global.EmptyArray();
		}

		protected internal virtual byte[] GetGroupSingleShiftString(int GroupIndex)
		{
			return SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Clears the groups, then gives each group the first slot with no designation string. For
		/// example, if slots 0 and 1 share group 0 and only slot 1 has a designation, group 0
		/// starts with slot 0.
		/// </summary>
		protected internal void InitGroups()
		{
			for (int group = 0; group < FGroupsCount; group++)
			{
				FGroups[group] = null;
			}
			for (int index = 0; index < FCount; index++)
			{
				byte[] designation = GetCharsetDesignationString(index);
				int length = designation != null ? designation.Length : 0;
				if ((length == 0) ? FGroups[GetCharsetGroup(index)] == null : false)
				{
					FGroups[GetCharsetGroup(index)] = FCharsets[index];
				}
			}
		}

		protected internal override void Reset()
		{
			base.Reset();
			FActive = FCharsets[0];
			FNextActive = FActive;
		}

		/// <summary>
		/// Rebuilding the groups makes each line write its designations again instead of relying on
		/// earlier lines.
		/// </summary>
		protected internal override uint WriteLineBegin()
		{
			InitGroups();
			return base.WriteLineBegin();
		}

		/// <summary>
		/// Writes group 0's shift string so the line ends in group 0. Clearing FActive sends the
		/// next character through the full search.
		/// </summary>
		protected internal override uint WriteLineEnd()
		{
			byte[] shift = null;
			if (FActiveGroup != 0)
			{
				shift = GetGroupShiftString(0);
				WriteString(SBUtils.__Global.AnsiStringOfBytes(shift));
				FActiveGroup = 0;
				FActiveIndex = 0;
				FActive = null;
			}
			uint result = base.WriteLineEnd();
			SBUtils.__Global.ReleaseArray(ref shift);
			return result;
		}

		/// <summary>
		/// The virtual getters run during construction, before a subclass constructor body, so
		/// overrides must not rely on that subclass's fields.
		/// </summary>
		public TPlCustomISO_2022Charset()
			: base()
		{
			FGroupsCount = GetGroupsCount();
			InitGroups();
			FActiveGroup = 0;
			FActiveIndex = -1;
			FActive = FCharsets[0];
			FNextActive = FActive;
		}

		public TPlCustomISO_2022Charset(bool NoInit)
			: base(NoInit)
		{
		}

		public TPlCustomISO_2022Charset(int Shift)
			: base(Shift)
		{
		}

		/// <summary>
		/// Keeps FActive if it can encode Char, otherwise takes the first slot that can. A
		/// designation is written when the charset is not yet in its group. The group counts as
		/// shifted in only if it has neither shift string. If the group is still not current, a
		/// single shift is written when it is the group's only string, with state unchanged;
		/// otherwise a locking shift is written. For example, a 3-byte designation, a 1-byte shift
		/// and 2 character bytes give 6. The result is -1 if no slot fits.
		/// </summary>
		public override int ConvertFromUCS(uint Char)
		{
			byte[] sequence = null;
			byte[] singleShift = null;
			int group = FActiveGroup;
			int index = FActiveIndex;
			TPlCharset charset;
			if ((FActive != null) && (FActiveGroup >= 0) ? FActive.CanConvert(Char) : false)
			{
				charset = FActive;
			}
			else
			{
				index = 0;
				charset = null;
				while (index < FCount)
				{
					if (FCharsets[index].CanConvert(Char))
					{
						group = GetCharsetGroup(index);
						charset = FCharsets[index];
						break;
					}
					index = index + 1;
				}
			}
			int result;
			if (charset != null)
			{
				result = 0;
				if (FGroups[group] != charset)
				{
					sequence = GetCharsetDesignationString(index);
					WriteString(SBUtils.__Global.AnsiStringOfBytes(sequence));
					FActive = charset;
					byte[] groupShift = GetGroupShiftString(group);
					bool lockingGroup;
					if ((groupShift != null ? groupShift.Length : 0) == 0)
					{
						byte[] groupSingleShift = GetGroupSingleShiftString(group);
						lockingGroup = (groupSingleShift != null ? groupSingleShift.Length : 0) == 0;
					}
					else
					{
						lockingGroup = false;
					}
					if (lockingGroup)
					{
						FActiveGroup = group;
					}
					else
					{
						FActiveGroup = -1;
					}
					FActiveIndex = index;
					FGroups[group] = charset;
					result = result + (sequence != null ? sequence.Length : 0);
				}
				if (group != FActiveGroup)
				{
					singleShift = GetGroupSingleShiftString(group);
					sequence = GetGroupShiftString(group);
					int sequenceLength = sequence != null ? sequence.Length : 0;
					int singleShiftLength = singleShift != null ? singleShift.Length : 0;
					if ((sequenceLength == 0) && (singleShiftLength > 0))
					{
						WriteString(SBUtils.__Global.AnsiStringOfBytes(singleShift));
						result = result + singleShiftLength;
					}
					else
					{
						WriteString(SBUtils.__Global.AnsiStringOfBytes(sequence));
						FActive = charset;
						FActiveGroup = group;
						FActiveIndex = index;
						FGroups[group] = charset;
						result = result + sequenceLength;
					}
				}
				result = result + charset.ConvertFromUCS(Char);
			}
			else
			{
				result = -1;
			}
			SBUtils.__Global.ReleaseArrays(ref sequence, ref singleShift);
			return result;
		}

		/// <summary>
		/// Checks the designations first, then each group's locking shift and single shift. A match
		/// updates the state, sets Char to 65535 (no character produced) and returns the length.
		/// Otherwise FNextActive decodes one character and then reverts to FActive, so a single
		/// shift covers only that character.
		/// </summary>
		public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
		{
			byte[] sequence = null;
			int index = 0;
			int result = 0;
			Char = 65533;
			while (index < FCount)
			{
				sequence = GetCharsetDesignationString(index);
				if (this.Buffer.CheckString(Stream, SBUtils.__Global.AnsiStringOfBytes(sequence), 0))
				{
					FGroups[GetCharsetGroup(index)] = FCharsets[index];
					FActive = FCharsets[index];
					FNextActive = FActive;
					Char = 65535;
					result = sequence != null ? sequence.Length : 0;
					break;
				}
				index = index + 1;
			}
			if (result == 0)
			{
				index = 0;
				while (index < FGroupsCount)
				{
					sequence = GetGroupShiftString(index);
					if (this.Buffer.CheckString(Stream, SBUtils.__Global.AnsiStringOfBytes(sequence), 0))
					{
						Char = 65535;
						FActive = FGroups[index] ?? FActive;
						FNextActive = FActive;
						result = sequence != null ? sequence.Length : 0;
						break;
					}
					sequence = GetGroupSingleShiftString(index);
					if (this.Buffer.CheckString(Stream, SBUtils.__Global.AnsiStringOfBytes(sequence), 0))
					{
						Char = 65535;
						FNextActive = FGroups[index] ?? FActive;
						result = sequence != null ? sequence.Length : 0;
						break;
					}
					index = index + 1;
				}
			}
			if (result == 0)
			{
				result = FNextActive.ConvertToUCS(Stream, out Char);
				if (FNextActive != FActive)
				{
					FNextActive = FActive;
				}
			}
			SBUtils.__Global.ReleaseArray(ref sequence);
			return result;
		}

		/// <summary>
		/// Works the same way on an array. A sequence longer than Count is not matched, and an
		/// empty sequence never matches.
		/// </summary>
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			byte[] sequence = null;
			int result = 0;
			Char = 65533;
			int index = 0;
			while (index < FCount)
			{
				sequence = GetCharsetDesignationString(index);
				int length = sequence != null ? sequence.Length : 0;
				if ((length <= Count) ? StrEqBufPart(sequence, Buffer, Offset) : false)
				{
					FGroups[GetCharsetGroup(index)] = FCharsets[index];
					FActive = FCharsets[index];
					FNextActive = FActive;
					Char = 65535;
					result = length;
					break;
				}
				index = index + 1;
			}
			if (result == 0)
			{
				index = 0;
				while (index < FGroupsCount)
				{
					sequence = GetGroupShiftString(index);
					int shiftLength = sequence != null ? sequence.Length : 0;
					if ((shiftLength <= Count) ? StrEqBufPart(sequence, Buffer, Offset) : false)
					{
						Char = 65535;
						FActive = FGroups[index] ?? FActive;
						FNextActive = FActive;
						result = shiftLength;
						break;
					}
					sequence = GetGroupSingleShiftString(index);
					int singleShiftLength = sequence != null ? sequence.Length : 0;
					if ((singleShiftLength <= Count) ? StrEqBufPart(sequence, Buffer, Offset) : false)
					{
						Char = 65535;
						FNextActive = FGroups[index] ?? FActive;
						result = singleShiftLength;
						break;
					}
					index = index + 1;
				}
			}
			if (result == 0)
			{
				result = FNextActive.ConvertBufferToUCS(Buffer, Offset, Count, IsLastChunk, out Char);
				if (FNextActive != FActive)
				{
					FNextActive = FActive;
				}
			}
			SBUtils.__Global.ReleaseArray(ref sequence);
			return result;
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		/// <summary>
		/// Returns true when Buffer at Offset starts with all of Str, and false for a null or empty
		/// Str. The caller keeps Offset + Str.Length within Buffer.
		/// </summary>
		private bool StrEqBufPart(byte[] Str, byte[] Buffer, int Offset)
		{
			bool result = false;
			int length = Str != null ? Str.Length : 0;
			if (length <= 0)
			{
				return result;
			}
			int index = 0;
			while ((index <= length - 1) && (Str[index] == Buffer[Offset + index]))
			{
				index = index + 1;
			}
			if (index == length)
			{
				result = true;
			}
			return result;
		}

		public new class MetaClass : TPlMixedCharset.MetaClass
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

			public override Type ActualType
			{
				get
				{
					return typeof(TPlCustomISO_2022Charset);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlCustomISO_2022Charset();
			}

			public override object @new(bool NoInit)
			{
				return new TPlCustomISO_2022Charset(NoInit);
			}

			public override object @new(int Shift)
			{
				return new TPlCustomISO_2022Charset(Shift);
			}
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlShiftJISCode : TPlConvertingCharset
	{
		/// <summary>
		/// Rows C1 - 33 pair up, and the odd row's cells follow 94 even-row cells. The lead byte is
		/// row/2 + 129, or + 193 from row/2 = 31. The trail byte is cell + 64, or cell + 65 from
		/// cell 63, which skips 127. For example, C1 = 48, C2 = 33 gives 136, 159.
		/// </summary>
		protected internal override void ConvertFrom(ref int C1, ref int C2)
		{
			int row = C1 - 33;
			int cell = (row & 1) * 94 + (C2 - 33);
			row = row >> 1;
			if (row < 31)
			{
				C1 = row + 129;
			}
			else
			{
				C1 = row + 193;
			}
			if (cell < 63)
			{
				C2 = cell + 64;
			}
			else
			{
				C2 = cell + 65;
			}
		}

		protected internal override TPlCharset.MetaClass GetBaseCharsetClass()
		{
			return csJIS_0208.TPlJIS_0208.MetaClass.Instance;
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlShiftJISCode()
			: base()
		{
		}

		public TPlShiftJISCode(int Shift)
			: base(Shift)
		{
		}

		public TPlShiftJISCode(bool NoInit)
			: base(NoInit)
		{
		}

		public new class MetaClass : TPlConvertingCharset.MetaClass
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

			public override Type ActualType
			{
				get
				{
					return typeof(TPlShiftJISCode);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlShiftJISCode();
			}

			public override object @new(int Shift)
			{
				return new TPlShiftJISCode(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlShiftJISCode(NoInit);
			}
		}
	}
}
