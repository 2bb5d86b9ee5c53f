// Lost part of SBPIVKey (PIV card commands over PC/SC, NIST SP 800-73): selecting the PIV card
// application by its AID, reading the Card Holder Unique Identifier object, and taking the
// certificate and its CertInfo byte out of a certificate data object (53 { 70 cert, 71 info, FE lrc }).
using System;
using System.Security;

namespace SBPIVKey
{
	public partial class __Global
	{
		/// <summary>
		/// SELECT of the PIV card application, AID A0 00 00 03 08 00 00 10 00 (the version bytes
		/// left off, as the card accepts a right-truncated AID).
		/// </summary>
		[SecuritySafeCritical]
		public static uint PivSelectDefaultApplication(/* System.UIntPtr */ IntPtr hCard)
		{
			byte[] obuf = null;

			uint res = SBSCWin.__Global.SCTransmit(hCard,
				"\x00\xA4\x04\x00\x09\xA0\x00\x00\x03\x08\x00\x00\x10\x00\x00", ref obuf);

			SBUtils.__Global.ReleaseArray(ref obuf);

			return res;
		}

		/// <summary>
		/// Reads the Card Holder Unique Identifier data object (5FC102) as the card returns it.
		/// </summary>
		public static uint PivGetCHUID(/* System.UIntPtr */ IntPtr hCard, ref byte[] Data)
		{
			return PivGetObjectByID(hCard, PIV_OID_CHUID, ref Data);
		}

		/// <summary>
		/// Walks the TLVs inside the 53 template of a certificate object: the value of tag 70 goes
		/// to CertBuffer, the first byte of tag 71 (CertInfo, bit 0 = gzip-compressed) to InfoByte.
		/// </summary>
		internal static void ExtractX509CertBuffer(ref byte[] Buffer, ref byte InfoByte, ref byte[] CertBuffer)
		{
			int size = SBUtils.__Global.Length(Buffer);
			if (size < 2)
				return;

			int i = 0;
			++i;
			int len = (int)SBSCWin.__Global.SCGetDataLen(Buffer, i);
			i += SBSCWin.__Global.SCGetDataPos(Buffer, i);
			int e = System.Math.Min(i + len, size);

			while (i < e)
			{
				byte tag = Buffer[i];
				++i;
				if (i >= e)
					break;
				int len1 = (int)SBSCWin.__Global.SCGetDataLen(Buffer, i);
				int pos = i + SBSCWin.__Global.SCGetDataPos(Buffer, i);
				i = pos + len1;
				if (i > e)
					break;

				if (tag == 0x70)
				{
					SBUtils.__Global.SetLength(ref CertBuffer, len1);
					SBUtils.__Global.SBMove(Buffer, pos, CertBuffer, 0, len1);
				}
				else if (tag == 0x71 && len1 > 0)
					InfoByte = Buffer[pos];
			}
		}
	}
}
