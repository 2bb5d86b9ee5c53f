// Lost parts of SBChSCJK, written anew: charset registration, and the GB 18030 four-byte range
// tables (pairs of Unicode and linear four-byte index starts of each run that maps linearly),
// derived from the platform's GB 18030 encoding (code page 54936).
using System;

namespace SBChSCJK
{
	using SBChSConvBase;

	public partial class __Global
	{
		public static void RegisterCharset(TPlCharset.MetaClass CharsetClass)
		{
			SBChSConvBase.__Global.RegisterCharset(CharsetClass);
		}
	}

	public partial class TPlGB_18030Code
	{
		/// <summary>Index of the last range whose start is at or below Value, or -1.</summary>
		protected static int GetRegion(int Value, ushort[] Ranges)
		{
			int Result = -1;
			for (int i = 0; i < ((Ranges != null) ? Ranges.Length : 0); i++)
			{
				if (Ranges[i] > Value)
					break;
				Result = i;
			}
			return Result;
		}

		/// <summary>Fills the range tables once; later calls keep them.</summary>
		protected void LoadResources(bool NoInit)
		{
			lock (typeof(TPlGB_18030Code))
			{
				if (__Global.GB_18030_Uni_Ranges != null && __Global.GB_18030_Uni_Ranges.Length > 0)
					return;
				System.Text.Encoding Gb = System.Text.Encoding.GetEncoding(54936);
				System.Collections.Generic.List<ushort> Uni = new System.Collections.Generic.List<ushort>();
				System.Collections.Generic.List<ushort> Raw = new System.Collections.Generic.List<ushort>();
				int PrevChar = -2, PrevIndex = -2;
				for (int c = 0x80; c <= 0xFFFF; c++)
				{
					if (c >= 0xD800 && c <= 0xDFFF)
						continue;
					byte[] B = Gb.GetBytes(new string((char)c, 1));
					if (B.Length != 4)
						continue;
					int Index = (((B[0] - 0x81) * 10 + (B[1] - 0x30)) * 126 + (B[2] - 0x81)) * 10 + (B[3] - 0x30);
					if (c != PrevChar + 1 || Index != PrevIndex + 1)
					{
						Uni.Add((ushort)c);
						Raw.Add((ushort)Index);
					}
					PrevChar = c;
					PrevIndex = Index;
				}
				__Global.GB_18030_Raw_Ranges = Raw.ToArray();
				__Global.GB_18030_Uni_Ranges = Uni.ToArray();
			}
		}
	}
}
