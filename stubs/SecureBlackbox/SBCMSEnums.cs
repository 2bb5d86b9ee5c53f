// Replacement for the missing small types of the crypto library's CMS and signing units: the BER tag class bits
// SBCMS composes tags from (universal 0x00, constructed 0x20, context-specific 0x80), the TSP client's event
// types, the certificate validator's host role, OCSP status codes (the responder's 0 good, 1 revoked,
// 2 unknown) and internal error, the DC error kinds, the CMC reason-flag reader (the inverse of the unit's
// WriteReasonFlags), Authenticode's little-endian word reader, its opus-info writer (the inverse of LoadOpusInfo) and the PE checksum's block update.
using System;
using System.IO;

namespace SBCMS
{
	public enum TSBBERTagClass
	{
		tcUniversal = 0x00,
		tcConstructed = 0x20,
		tcContext = 0x80
	}
}

namespace SBTSPClient
{
	public delegate void TSBTSPBeforeSignEvent(object Sender, SBMessages.TElMessageSigner Signer);

	public delegate void TSBTSPErrorEvent(object Sender, int ResultCode);

	public delegate void TSBTimestampNeededEvent(object Sender, Stream RequestStream, Stream ReplyStream, ref bool Succeeded);
}

namespace SBCertValidator
{
	public enum TSBHostRole
	{
		hrServer,
		hrClient,
		hrBoth
	}

	public static class TSBOCSPCertStatus
	{
		public const short csGood = 0;
		public const short csRevoked = 1;
		public const short csUnknown = 2;
	}

	public class EElValidationFailedInternalError : SBUtils.ESecureBlackboxError
	{
		public EElValidationFailedInternalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage, false)
		{
		}
	}
}

namespace SBDCDef
{
	public enum TSBDCErrorType
	{
		deNone,
		deBadState,
		deBadResponse,
		deOperationNotAuthenticated
	}
}

namespace SBCMC
{
	public partial class __Global
	{
		/// <summary>Reason flags from the content of a reasonFlags BIT STRING (unused-bits byte first).</summary>
		internal static int ReadReasonFlags(byte[] Content)
		{
			int Val = 0;
			int Len = (Content != null) ? Content.Length : 0;
			if (Len == 2)
				Val = Content[1];
			else if (Len > 2)
				Val = (Content[1] << 8) | Content[2];
			int Result = Val & ((1 << 10) | (1 << 9) | (1 << 8) | (1 << 7) | 1);
			for (int n = 1; n <= 6; n++)
			{
				if ((Val & (1 << (7 - n))) != 0)
					Result |= 1 << n;
			}
			return Result;
		}
	}
}

namespace SBAuthenticode
{
	public static partial class __Global
	{
		internal static uint BytesToUInt32(byte[] Buffer, int Index)
		{
			return (uint)(Buffer[Index] | (Buffer[Index + 1] << 8) | (Buffer[Index + 2] << 16) | (Buffer[Index + 3] << 24));
		}
	}
}

namespace SBAuthenticode
{
	public partial class TElAuthenticodeSignature
	{
		/// <summary>
		/// The SpcSpOpusInfo value LoadOpusInfo reads: SEQUENCE { [0] { [0] description }, [1] { [0] URL } }, each
		/// part only when set; the description in the UTF-16 form LoadOpusInfo decodes.
		/// </summary>
		protected internal byte[] FormatOpusInfo()
		{
			System.Collections.Generic.List<byte[]> Parts = new System.Collections.Generic.List<byte[]>();
			if (!string.IsNullOrEmpty(FDescription))
				Parts.Add(SBASN1.__Global.WritePrimitive(0xA0, SBASN1.__Global.WritePrimitive(0x80, System.Text.Encoding.Unicode.GetBytes(FDescription))));
			if (!string.IsNullOrEmpty(FURL))
				Parts.Add(SBASN1.__Global.WritePrimitive(0xA1, SBASN1.__Global.WritePrimitive(0x80, SBUtils.__Global.BytesOfString(FURL))));
			return SBASN1.__Global.WriteArraySequence(Parts.ToArray());
		}
	}
}

namespace SBAuthenticode
{
	public partial class TElAuthenticodeChecksum
	{
		/// <summary>
		/// Adds Size bytes of Buffer from Offset to the PE checksum: 16-bit little-endian words summed with the carry
		/// folded back; an odd last byte waits in FBuffer for the next call (or for Finish).
		/// </summary>
		public void Update(byte[] Buffer, int Offset, int Size)
		{
			int i = Offset;
			int End = Offset + Size;
			if (FBufferUsed && (i < End))
			{
				AddWord((uint)(FBuffer | (Buffer[i] << 8)));
				FBuffer = 0;
				FBufferUsed = false;
				i++;
			}
			for (; i + 1 < End; i += 2)
				AddWord((uint)(Buffer[i] | (Buffer[i + 1] << 8)));
			if (i < End)
			{
				FBuffer = Buffer[i];
				FBufferUsed = true;
			}
		}

		private void AddWord(uint Word)
		{
			FCurrent += Word;
			FCurrent = (FCurrent & 0xFFFF) + (FCurrent >> 16);
		}
	}
}
