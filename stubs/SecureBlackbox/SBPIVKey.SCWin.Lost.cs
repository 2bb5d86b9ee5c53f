// Lost part of SBSCWin (PC/SC smart cards through winscard.dll) that the PIV card unit SBPIVKey and the
// card manager in SBU2FHID call: the APDU exchange SCTransmit (command given as a byte string, answer
// data without the status word, status 0 for 9000 or else the card's status word or the PC/SC error),
// the BER-TLV length reader SCGetDataLen beside SCGetDataPos, SCFailed, the reader listing
// SCListReaders and the reader state query SCGetReaderStatus. Everything goes through the winscard
// declarations of SBSCWin, so it fails at the first native call where winscard does not exist.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SBSCWin
{
	public partial class __Global
	{
		/// <summary>
		/// Room for the longest short-APDU answer: 256 data bytes and the two status bytes.
		/// </summary>
		internal const int SB_SC_MAX_RESPONSE_SIZE = SB_SC_MAX_PACKET_SIZE + 1 + 2;

		public static bool SCFailed(uint status)
		{
			return !SCSuccess(status);
		}

		/// <summary>
		/// Reads the BER length at Data[index]: one byte below 0x80, otherwise 0x8N followed by N
		/// big-endian length bytes (SCGetDataPos gives N + 1, the offset of the value).
		/// </summary>
		public static uint SCGetDataLen(byte[] Data, int index)
		{
			uint Result = Data[index];
			if ((Data[index] & SCARD_STATE_EXCLUSIVE) == SCARD_STATE_EXCLUSIVE)
			{
				int n = Data[index] & 0x0f;
				Result = 0;
				for (int k = 1; k <= n; k++)
					Result = (Result << 8) | Data[index + k];
			}
			return Result;
		} // SCGetDataLen

		/// <summary>
		/// Sends one command APDU, given as a string of byte values, to the card and collects the
		/// answer. When the card answers 61xx (more data waiting) the rest is fetched with GET
		/// RESPONSE and appended. Response receives the answer data without the status word. The
		/// result is SCARD_S_SUCCESS for status 9000, the card's status word (e.g. 0x6982, 0x63Cx)
		/// for any other status, or the PC/SC error code when the exchange itself fails.
		/// </summary>
		[System.Security.SecurityCritical]
		public static uint SCTransmit(IntPtr hCard, string Command, ref byte[] Response)
		{
			byte[] cmd = SBUtils.__Global.BytesOfString(Command);

			Response = SBUtils.__Global.EmptyArray();

			// The protocol the card was connected with selects the protocol control information.
			byte[] attr = new byte[4];
			uint attrLen = (uint)attr.Length;
			uint res = (uint)SCardGetAttrib(hCard, SCARD_ATTR_CURRENT_PROTOCOL_TYPE, attr, ref attrLen);
			if (!SCSuccess(res))
				return res;
			uint protocol = BitConverter.ToUInt32(attr, 0);
			SCARD_IO_REQUEST pci = (protocol == SCARD_PROTOCOL_T0) ? SCARD_PCI_T0 : SCARD_PCI_T1;

			byte[] rbuf = new byte[SB_SC_MAX_RESPONSE_SIZE];
			while (true)
			{
				uint rlen = (uint)rbuf.Length;
				unsafe
				{
					res = (uint)SCardTransmit(hCard, (IntPtr)(&pci), cmd, (uint)cmd.Length, IntPtr.Zero, rbuf, ref rlen);
				}
				if (!SCSuccess(res))
					return res;
				if (rlen < 2)
					return SCARD_F_COMM_ERROR;

				int dlen = (int)rlen - 2;
				int old = Response.Length;
				SBUtils.__Global.SetLength(ref Response, old + dlen);
				SBUtils.__Global.SBMove(rbuf, 0, Response, old, dlen);

				byte sw1 = rbuf[dlen];
				byte sw2 = rbuf[dlen + 1];
				if (sw1 == 0x61)
				{
					// GET RESPONSE for the sw2 bytes still waiting on the card
					cmd = new byte[] { 0x00, 0xC0, 0x00, 0x00, sw2 };
					continue;
				}

				uint sw = (uint)((sw1 << 8) | sw2);
				return (sw == SB_SC_OK) ? (uint)SCARD_S_SUCCESS : sw;
			}
		} // SCTransmit

		/// <summary>
		/// Fills Readers (created when null) with the names of the readers known to the resource
		/// manager. The multi-string comes in the character size the declaration is marshaled with.
		/// </summary>
		[System.Security.SecurityCritical]
		public static uint SCListReaders(IntPtr Ctx, ref SBStringList.TElStringList Readers)
		{
			if (Readers == null)
				Readers = new SBStringList.TElStringList();
			else
				Readers.Clear();

			uint len = 0;
			uint res = (uint)SCardListReaders(Ctx, IntPtr.Zero, null, ref len);
			if (!SCSuccess(res))
				return res;

			int charSize = Marshal.SystemDefaultCharSize;
			byte[] buf = new byte[len * charSize];
			res = (uint)SCardListReaders(Ctx, IntPtr.Zero, buf, ref len);
			if (!SCSuccess(res))
				return res;

			int byteCount = Math.Min((int)len * charSize, buf.Length);
			string all = (charSize == 2) ? Encoding.Unicode.GetString(buf, 0, byteCount) : Encoding.Default.GetString(buf, 0, byteCount);
			foreach (string name in all.Split('\0'))
			{
				if (name.Length > 0)
					Readers.Add(name);
			}
			return res;
		} // SCListReaders

		/// <summary>
		/// Reads the present state of the named reader into Reader without waiting (timeout 0,
		/// current state unaware), so SCIsCardInserted can test it afterwards.
		/// </summary>
		[System.Security.SecurityCritical]
		public static uint SCGetReaderStatus(IntPtr Ctx, string ReaderName, ref SCARD_READERSTATE Reader)
		{
			Reader.szReader = ReaderName;
			Reader.dwCurrentState = SCARD_STATE_UNAWARE;
			Reader.dwEventState = 0;
			if (Reader.rgbAtr == null)
				Reader.rgbAtr = new byte[SCARD_READERSTATE_ATTR_ARRAYSIZE];
			return (uint)SCardGetStatusChange(Ctx, 0, ref Reader, 1);
		} // SCGetReaderStatus
	}
}
