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
		/// <summary>Identifier octet and definite length of this tag for Len content bytes.</summary>
		protected internal byte[] ComposeHeader(long Len)
		{
			return __Global.ASN1WriteTagAndLength(FTagId, Len);
		}
	}
}
