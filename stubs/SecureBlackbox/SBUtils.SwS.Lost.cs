// Lost members of SBUtils that the licensing units (SB_SWS_C_*.cs, SBBase64.cs) call, written anew:
// the stack pushes of long and uint values, the outer and inner checksums of a licence record,
// the decoding of its time stamps, and StringUtils.ByteArrayLength. They only move and check data;
// no key is accepted anywhere (SetLicenseKey accepts none and nothing here sets a licence).
using System;
using System.Collections;

namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>Pushes a 64-bit value as the stack's integer; one that does not fit throws OverflowException.</summary>
		public static void SwSPushInteger(ArrayList Stack, long Value)
		{
			SwSPushInteger(Stack, checked((int) Value));
		}

		/// <summary>Pushes a 32-bit word (a tick count, a masked tag) as the stack's integer, bit for bit.</summary>
		public static void SwSPushInteger(ArrayList Stack, uint Value)
		{
			SwSPushInteger(Stack, unchecked((int) Value));
		}

		/// <summary>The 8-byte checksum that ends a licence record: the first 8 bytes of SHA-256 over Data.</summary>
		public static byte[] SwSCalculateOuterChecksum(byte[] Data)
		{
			byte[] Digest = DigestToByteArray256(SBSHA2.__Global.HashSHA256(Data, 0, (uint) (Data != null ? Data.Length : 0)));
			return CloneArray(Digest, 0, 8);
		}

		/// <summary>The 8-byte checksum of a record's body bound to its owner name: the first 8 bytes
		/// of SHA-256 over Source followed by the UTF-8 bytes of Name.</summary>
		public static byte[] SwSCalculateInnerChecksum(byte[] Source, string Name)
		{
			byte[] NameBytes = SBStrUtils.__Global.StrToUTF8(Name ?? "");
			int SourceLen = Source != null ? Source.Length : 0;
			byte[] Data = new byte[SourceLen + NameBytes.Length];
			SBMove(Source, 0, Data, 0, SourceLen);
			SBMove(NameBytes, 0, Data, SourceLen, NameBytes.Length);
			return SwSCalculateOuterChecksum(Data);
		}

		/// <summary>A record's time stamp, held as ASN.1 time text: 12 digits are a UTCTime
		/// (YYMMDDHHMMSS), otherwise a GeneralizedTime (YYYYMMDDHHMMSS...), with an optional zone.
		/// An empty array is no time (EmptyDateTime); anything else malformed throws FormatException.</summary>
		public static DateTime SwSDecodeTimestamp(byte[] Value)
		{
			if ((Value != null ? Value.Length : 0) == 0)
				return EmptyDateTime();
			string S = System.Text.Encoding.ASCII.GetString(Value);
			int Digits = 0;
			while (Digits < S.Length && S[Digits] >= '0' && S[Digits] <= '9')
				Digits++;
			return Digits == 12 ? UTCTimeToDateTime(S) : GeneralizedTimeToDateTime(S);
		}
	}

	/// <summary>Byte array helpers the licensing units call by this name.</summary>
	internal static class StringUtils
	{
		/// <summary>Length of the array, 0 for null.</summary>
		public static int ByteArrayLength(byte[] Value)
		{
			return Value != null ? Value.Length : 0;
		}
	}
}
