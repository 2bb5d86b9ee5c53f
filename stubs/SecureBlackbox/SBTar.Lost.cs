// Lost parts of the tar units: the record types of SBTar (the low-level reader/writer: a tar
// header as its raw fields, 257 base bytes + 88 ustar bytes, and the parsed entry), its Oct2Dec, the
// low-level writer's AddFile (one regular-file entry: ustar header, data, zero padding to 512 bytes), the
// SBTarUtils unit functions and the SBTarEntities header classes (257-byte base header, 243-byte ustar
// tail: POSIX ustar layout).
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;

namespace SBTar
{
	/// <summary>The tar base header as raw fields (name 100, mode 8, uid 8, gid 8, size 12, mtime 12, chksum 8, typeflag 1, linkname 100).</summary>
	[ComVisible(true)]
	public struct TElBaseTarHeaderLow
	{
		public byte[] Name;
		public byte[] Mode;
		public byte[] UID;
		public byte[] GID;
		public byte[] Size;
		public byte[] MTime;
		public byte[] CheckSum;
		public byte[] Link;
		public byte[] LinkName;
	}

	/// <summary>The ustar fields that follow (magic and version 8, uname 32, gname 32, devmajor 8, devminor 8).</summary>
	[ComVisible(true)]
	public struct TElUStarTarHeaderLow
	{
		public byte[] Magic;
		public byte[] UName;
		public byte[] GName;
		public byte[] DevMajor;
		public byte[] DevMinor;
	}

	[ComVisible(true)]
	public struct TElTarEntryLow
	{
		public TElBaseTarHeaderLow Base;
		public TElUStarTarHeaderLow UStar;
		public bool HasUStar;
		public long FileSize;
		/// <summary>Offset of the entry's data in the archive (0: end marker, -1: short read).</summary>
		public long FilePos;
	}

	/// <summary>An entry as GetItemInfo gives it.</summary>
	[ComVisible(true)]
	public struct TElFileTarHeaderLow
	{
		public string Name;
		public long Size;
		public DateTime MTime;
		public byte Link;
		public string LinkName;
	}

	public partial class TElTarWriterLow
	{
		/// <summary>
		/// Appends one regular file: a 512-byte header, the bytes of Stream from its current position
		/// to its end, and zero padding to a whole 512-byte block. FileName is stored with '/' as
		/// separator and may take the whole 100-byte name field; FileTime is the modification time in
		/// UTC (written as Unix seconds). Attributes are DOS-style file attributes: read-only (bit 1)
		/// gives mode 0444, anything else 0644. The numeric fields are zero-padded octal ended by a NUL
		/// (the checksum: 6 digits, NUL, space), the magic is the GNU "ustar  " + NUL, owner and group
		/// are UID and GID. Flush writes the end marker after the last entry.
		/// </summary>
		public void AddFile(Stream Stream, string FileName, DateTime FileTime, int Attributes)
		{
			byte[] NameBytes = SBUtils.__Global.BytesOfString((FileName ?? "").Replace('\\', '/'));
			if (NameBytes.Length == 0 || NameBytes.Length > 100)
				throw new EElTarErrorLow(string.Format(__Global.SErrorCreateFile, FileName));
			long Size = Stream.Length - Stream.Position;
			// 11 octal digits hold sizes below 8 GiB.
			if (Size > 0x1FFFFFFFFL)
				throw new EElTarErrorLow(string.Format(__Global.SErrorWrite, FileName));
			long MTime = SBUtils.__Global.DateTimeToUnixTime(FileTime);
			if (MTime < 0)
				MTime = 0;
			FTarMode = ((Attributes & 1) != 0) ? 0x124 /* 0444 */ : 0x1A4 /* 0644 */;

			FTarItem = new TElTarEntryLow();
			__Global.FillItem(ref FTarItem);
			SBUtils.__Global.SBMove(NameBytes, 0, FTarItem.Base.Name, 0, NameBytes.Length);
			SetOctField(FTarItem.Base.Mode, FTarMode);
			SetOctField(FTarItem.Base.UID, FTarUID);
			SetOctField(FTarItem.Base.GID, FTarGID);
			SetOctField(FTarItem.Base.Size, Size);
			SetOctField(FTarItem.Base.MTime, MTime);
			FTarItem.Base.Link[0] = (byte)'0';
			SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString("ustar  \0"), 0, FTarItem.UStar.Magic, 0, 8);
			FTarItem.HasUStar = true;
			FTarItem.FileSize = Size;

			// The checksum is the sum of all header bytes, taken with the checksum field as 8 spaces.
			for (int i = 0; i < FTarItem.Base.CheckSum.Length; i++)
				FTarItem.Base.CheckSum[i] = (byte)' ';
			byte[] Header = new byte[512];
			SBUtils.__Global.SBMove(__Global.BaseHeaderToByte(FTarItem.Base), 0, Header, 0, __Global.BaseSize);
			SBUtils.__Global.SBMove(__Global.UStarHeaderToByte(FTarItem.UStar), 0, Header, __Global.BaseSize, __Global.UStarSize);
			long Sum = 0;
			for (int i = 0; i < Header.Length; i++)
				Sum += Header[i];
			SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(__Global.Dec2Oct(Sum, 6).Replace(' ', '0') + "\0 "), 0, FTarItem.Base.CheckSum, 0, 8);
			SBUtils.__Global.SBMove(FTarItem.Base.CheckSum, 0, Header, 148, 8);

			WriteChecked(Header, 512);
			FTarItem.FilePos = FTarStream.Position;

			byte[] Buffer = new byte[__Global.TAR_BUFFER_SIZE];
			long Left = Size;
			while (Left > 0)
			{
				int Count = (int)Math.Min(Left, Buffer.Length);
				int Read = Stream.Read(Buffer, 0, Count);
				if (Read <= 0)
					throw new EElTarErrorLow(string.Format(__Global.SErrorRead, FileName));
				WriteChecked(Buffer, Read);
				Left -= Read;
			}
			int Pad = (int)((512 - Size % 512) % 512);
			if (Pad > 0)
				WriteChecked(new byte[Pad], Pad);
		}

		/// <summary>Value as zero-padded octal filling the field but its last byte, which stays NUL.</summary>
		private static void SetOctField(byte[] Field, long Value)
		{
			string S = __Global.Dec2Oct(Value, Field.Length - 1).Replace(' ', '0');
			SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(S), 0, Field, 0, Field.Length - 1);
			Field[Field.Length - 1] = 0;
		}

		/// <summary>Writes and checks the write through the change in Position, as Flush does.</summary>
		private void WriteChecked(byte[] Buffer, int Count)
		{
			long Before = FTarStream.Position;
			FTarStream.Write(Buffer, 0, Count);
			if (FTarStream.Position - Before != Count)
				throw new EElTarErrorLow(string.Format(__Global.SErrorWrite, ""));
		}
	}

	public partial class __Global
	{
		/// <summary>An octal number as text ("" gives 0); stops at the first character that is not an octal digit.</summary>
		internal static long Oct2Dec(string Oct)
		{
			return SBTarUtils.__Global.Oct2Dec(Oct);
		}
	}
}

namespace SBTarUtils
{
	[ComVisible(true)]
	public class __Global
	{
		public static long Oct2Dec(string Oct)
		{
			long Result = 0;
			if (Oct == null)
				return Result;
			foreach (char C in Oct)
			{
				if (C < '0' || C > '7')
					break;
				Result = Result * 8 + (C - '0');
			}
			return Result;
		}

		/// <summary>Dec in octal, left-padded with '0' to Len digits.</summary>
		public static string Dec2Oct(long Dec, int Len)
		{
			return Convert.ToString(Dec, 8).PadLeft(Len, '0');
		}

		/// <summary>The array without its trailing zero bytes.</summary>
		public static byte[] TruncArray(byte[] B)
		{
			int I = (B == null ? 0 : B.Length) - 1;
			while (I >= 0 && B[I] == 0)
				I--;
			return SBUtils.__Global.CloneArray(B ?? new byte[0], 0, I + 1);
		}
	}

	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}

namespace SBTarEntities
{
	/// <summary>Shared by the two header classes: fixed-size fields laid out one after another.</summary>
	[ComVisible(true)]
	public class TElTarHeaderFields : TSBDisposableBase
	{
		protected byte[][] FFields;
		protected int[] FSizes;

		protected TElTarHeaderFields(int[] Sizes) : base()
		{
			FSizes = Sizes;
			FFields = new byte[Sizes.Length][];
			for (int i = 0; i < Sizes.Length; i++)
				FFields[i] = new byte[Sizes[i]];
		}

		/// <summary>The field is set to a copy of Value, cut or zero-padded to the field's size.</summary>
		protected void SetField(int Index, byte[] Value)
		{
			byte[] F = new byte[FSizes[Index]];
			if (Value != null)
				SBUtils.__Global.SBMove(Value, 0, F, 0, Math.Min(Value.Length, F.Length));
			FFields[Index] = F;
		}

		public void LoadFromBuffer(byte[] Buffer)
		{
			int Pos = 0;
			for (int i = 0; i < FSizes.Length; i++)
			{
				byte[] F = new byte[FSizes[i]];
				int N = Math.Max(0, Math.Min(F.Length, (Buffer == null ? 0 : Buffer.Length) - Pos));
				if (N > 0)
					SBUtils.__Global.SBMove(Buffer, Pos, F, 0, N);
				FFields[i] = F;
				Pos += FSizes[i];
			}
		}

		public byte[] SaveToBuffer()
		{
			int Total = 0;
			foreach (int S in FSizes)
				Total += S;
			byte[] Result = new byte[Total];
			int Pos = 0;
			for (int i = 0; i < FSizes.Length; i++)
			{
				SBUtils.__Global.SBMove(FFields[i], 0, Result, Pos, FSizes[i]);
				Pos += FSizes[i];
			}
			return Result;
		}

		public void Assign(TElTarHeaderFields Source)
		{
			for (int i = 0; i < FSizes.Length; i++)
				SetField(i, Source.FFields[i]);
		}
	}

	[ComVisible(true)]
	public class TElBaseTarHeader : TElTarHeaderFields
	{
		public TElBaseTarHeader() : base(new int[] { 100, 8, 8, 8, 12, 12, 8, 1, 100 })
		{
		}

		public byte[] Name { get { return FFields[0]; } set { SetField(0, value); } }
		public byte[] Mode { get { return FFields[1]; } set { SetField(1, value); } }
		public byte[] UID { get { return FFields[2]; } set { SetField(2, value); } }
		public byte[] GID { get { return FFields[3]; } set { SetField(3, value); } }
		public byte[] Size { get { return FFields[4]; } set { SetField(4, value); } }
		public byte[] MTime { get { return FFields[5]; } set { SetField(5, value); } }
		public byte[] CheckSum { get { return FFields[6]; } set { SetField(6, value); } }
		public byte[] TypeFlag { get { return FFields[7]; } set { SetField(7, value); } }
		public byte[] LinkName { get { return FFields[8]; } set { SetField(8, value); } }
	}

	[ComVisible(true)]
	public class TElUStarTarHeader : TElTarHeaderFields
	{
		public TElUStarTarHeader() : base(new int[] { 8, 32, 32, 8, 8, 155 })
		{
		}

		/// <summary>Magic and version together ("ustar\0" "00", or the GNU "ustar  \0").</summary>
		public byte[] Magic { get { return FFields[0]; } set { SetField(0, value); } }
		public byte[] UName { get { return FFields[1]; } set { SetField(1, value); } }
		public byte[] GName { get { return FFields[2]; } set { SetField(2, value); } }
		public byte[] DevMajor { get { return FFields[3]; } set { SetField(3, value); } }
		public byte[] DevMinor { get { return FFields[4]; } set { SetField(4, value); } }
		public byte[] Prefix { get { return FFields[5]; } set { SetField(5, value); } }
	}
}
