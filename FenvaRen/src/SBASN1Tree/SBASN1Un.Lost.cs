// Lost functions of SBASN1Tree, written anew.
using System;

namespace SBASN1Tree
{
	public partial class __Global
	{
		/// <summary>
		/// Encodes an identifier octet and a definite length (short form below 128, long form
		/// otherwise).
		/// </summary>
		public static byte[] ASN1WriteTagAndLength(byte Tag, long Len)
		{
			int LenBytes = 0;
			for (long T = Len; T > 0; T >>= 8)
				LenBytes++;
			byte[] Result = new byte[(Len < 128) ? 2 : 2 + LenBytes];
			Result[0] = Tag;
			if (Len < 128)
				Result[1] = (byte)Len;
			else
			{
				Result[1] = (byte)(0x80 | LenBytes);
				for (int i = 0; i < LenBytes; i++)
					Result[1 + LenBytes - i] = (byte)(Len >> (8 * i));
			}
			return Result;
		}

		/// <summary>
		/// Reads the content of an INTEGER tag (two's complement, big-endian) as an int; for a
		/// constrained (explicitly tagged) value the inner tag is read.
		/// </summary>
		public static int ASN1ReadInteger(TElASN1CustomTag Tag)
		{
			if (Tag.IsConstrained)
				return ASN1ReadInteger(TElASN1CustomTag.AsConstrainedTag(Tag).GetField(0));
			byte[] Content = TElASN1CustomTag.AsSimpleTag(Tag).Content;
			int Len = (Content != null) ? Content.Length : 0;
			if (Len == 0)
				return 0;
			int Result = ((Content[0] & 0x80) != 0) ? -1 : 0;
			for (int i = 0; i < Len; i++)
				Result = (Result << 8) | Content[i];
			return Result;
		}
	}

	public partial class TElASN1CustomTag
	{
		/// <summary>
		/// Encodes the tag (as SaveToStream writes it) into Buffer at StartIndex. When Size, the
		/// room given, is too small, nothing is written, Size gets the length needed and false is
		/// returned, so callers measure first and then save.
		/// </summary>
		protected internal bool SaveThroughStream(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			System.IO.MemoryStream Stream = new System.IO.MemoryStream();
			SaveToStream(Stream);
			int Needed = (int)Stream.Length;
			if (Size < Needed || ((Buffer != null) ? Buffer.Length : 0) < StartIndex + Needed)
			{
				Size = Needed;
				return false;
			}
			Stream.Position = 0;
			Stream.Read(Buffer, StartIndex, Needed);
			Size = Needed;
			return true;
		}

		/// <summary>Identifier octet and definite length of this tag for Len content bytes.</summary>
		protected internal byte[] ComposeHeader(long Len)
		{
			return __Global.ASN1WriteTagAndLength(FTagId, Len);
		}
	}

	public partial class TElASN1ConstrainedTag
	{
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			return SaveThroughStream(ref Buffer, StartIndex, ref Size);
		}
	}

	public partial class TElASN1SimpleTag
	{
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			return SaveThroughStream(ref Buffer, StartIndex, ref Size);
		}
	}
}
