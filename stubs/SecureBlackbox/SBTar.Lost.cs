// Lost parts of the tar units: the record types of SBTar (the low-level reader/writer: a tar
// header as its raw fields, 257 base bytes + 88 ustar bytes, and the parsed entry), its Oct2Dec, the
// SBTarUtils unit functions and the SBTarEntities header classes (257-byte base header, 243-byte ustar
// tail: POSIX ustar layout).
using System;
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
