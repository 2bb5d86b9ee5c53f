/*
 * Talks to U2F security keys over HID. It keeps only FIDO devices from the HID device list, splits
 * each command payload into 64-byte packets tagged with a channel id, and writes them. It then
 * rebuilds the device's reply from an init packet and continuation packets. U2FHIDSendCmd carries
 * every exchange, while the Init, Message, Ping, Wink, Lock and Sync helpers each build one
 * command's payload and check its reply. U2FHIDInit runs on the broadcast channel and returns the
 * channel id taken from the reply, which the other helpers accept as CID. Failures are raised as
 * EElU2FHIDError or one of its subclasses.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SBHID;
using SBStrUtils;
using SBUtils;

namespace SBU2FHID
{
	/// <summary>
	/// Holds the protocol constants, message texts and static entry points. Every method here is
	/// static and keeps no state between calls, so each exchange depends only on the device and
	/// arguments passed in.
	/// </summary>
	[ComVisible(true)]
    public class __Global
	{
        // Error codes
        public const int ERROR_FACILITY_U2FHID = 155648;
        /// <summary>
        /// Each SB_U2FHID_ERROR code below is facility plus this flag plus a small index. For
        /// example, 155648 + 2048 + 1 = 157697 for DEVICE_NOT_OPEN, up to index 20 for
        /// DEVICE_REPORTED_ERROR.
        /// </summary>
        public const int ERROR_U2FHID_ERROR_FLAG = 2048;
        public const int SB_U2FHID_ERROR_DEVICE_NOT_OPEN = 157697;
        public const int SB_U2FHID_ERROR_TRANSACTION_ABORTED = 157698;
        public const int SB_U2FHID_ERROR_INVALID_INPUT_REPORT_SIZE = 157699;
        public const int SB_U2FHID_ERROR_INVALID_OUTPUT_REPORT_SIZE = 157700;
        public const int SB_U2FHID_ERROR_INVALID_DATA = 157701;
        public const int SB_U2FHID_ERROR_INPUT_DATA_TOO_LARGE = 157702;
        public const int SB_U2FHID_ERROR_OUTPUT_DATA_TOO_LARGE = 157703;
        public const int SB_U2FHID_ERROR_READ_FAILED = 157704;
        public const int SB_U2FHID_ERROR_WRITE_FAILED = 157705;
        public const int SB_U2FHID_ERROR_INVALID_CHANNEL_ID = 157706;
        public const int SB_U2FHID_ERROR_INVALID_SEQUENCE_NUMBER = 157707;
        public const int SB_U2FHID_ERROR_INVALID_COMMAND_RECEIVED = 157708;
        public const int SB_U2FHID_ERROR_ERROR_COMMAND_INVALID_DATA_RECEIVED = 157709;
        public const int SB_U2FHID_ERROR_INIT_COMMAND_INVALID_DATA_RECEIVED = 157710;
        public const int SB_U2FHID_ERROR_INIT_COMMAND_INVALID_NONCE_RECEIVED = 157711;
        public const int SB_U2FHID_ERROR_PING_COMMAND_INVALID_DATA_RECEIVED = 157712;
        public const int SB_U2FHID_ERROR_SYNC_COMMAND_INVALID_NONCE_RECEIVED = 157713;
        public const int SB_U2FHID_ERROR_WINK_COMMAND_UNEXPECTED_DATA_RECEIVED = 157714;
        public const int SB_U2FHID_ERROR_LOCK_COMMAND_UNEXPECTED_DATA_RECEIVED = 157715;
        public const int SB_U2FHID_ERROR_DEVICE_REPORTED_ERROR = 157716;

        /// <summary>
        /// U2FHIDEnumerateDevices keeps a device only when both its usage page and its usage equal
        /// these two values.
        /// </summary>
        public const ushort FIDO_USAGE_PAGE = 0xF1D0;
        public const ushort FIDO_USAGE_U2FHID = 0x01;
        public const ushort FIDO_USAGE_DATA_IN = 0x20;
        public const ushort FIDO_USAGE_DATA_OUT = 0x21;

        /// <summary>
        /// Bit tested in the CapFlags byte that U2FHIDInit returns from the device's reply.
        /// </summary>
        public const int U2FHID_CAPFLAG_WINK = 0x01;

        public const int U2FHID_IF_VERSION = 2;

        public const int U2FHID_TRANS_TIMEOUT = 3000;

        /// <summary>
        /// Error codes a device sends in the first payload byte of an ERROR reply.
        /// U2FHIDErrorCodeToMessage turns them into text, and U2FHIDSendCmd carries the raw byte in
        /// the protocol exception.
        /// </summary>
        public const int U2FHID_ERROR_NONE = 0x00;
        public const int U2FHID_ERROR_INVALID_CMD = 0x01;
        public const int U2FHID_ERROR_INVALID_PAR = 0x02;
        public const int U2FHID_ERROR_INVALID_LEN = 0x03;
        public const int U2FHID_ERROR_INVALID_SEQ = 0x04;
        public const int U2FHID_ERROR_MSG_TIMEOUT = 0x05;
        public const int U2FHID_ERROR_CHANNEL_BUSY = 0x06;
        public const int U2FHID_ERROR_LOCK_REQUIRED = 0x0A;
        public const int U2FHID_ERROR_SYNC_FAIL = 0x0B;
        public const int U2FHID_ERROR_OTHER = 0x7F;

        internal const string SU2FHIDDeviceNotOpened = "Device not opened";
        internal const string SU2FHIDTransactionAborted = "Transaction aborted";
        internal const string SU2FHIDInvalidInputReportSize = "Invalid input report size";
        internal const string SU2FHIDInvalidOutputReportSize = "Invalid output report size";
        internal const string SU2FHIDInvalidData = "Invalid data";
        internal const string SU2FHIDInputDataTooLarge = "Input data too large";
        internal const string SU2FHIDOutputDataTooLarge = "Output data too large";
        internal const string SU2FHIDReadFailed = "Failed to read data from a device";
        internal const string SU2FHIDWriteFailed = "Failed to write data to a device";
        internal const string SU2FHIDInvalidChannelId = "Invalid channel Id";
        internal const string SU2FHIDInvalidSequenceNumber = "Invalid sequence number";
        internal const string SU2FHIDInvalidCommandReceived = "Invalid command received";
        internal const string SU2FHIDErrorCommandInvalidDataReceived = "Invalid data received for error command";
        internal const string SU2FHIDInitCommandInvalidDataReceived = "Invalid data received for init command";
        internal const string SU2FHIDInitCommandInvalidNonceReceived = "Invalid nonce received for init command";
        internal const string SU2FHIDPingCommandInvalidDataReceived = "Invalid data received for ping command";
        internal const string SU2FHIDSyncCommandInvalidNonceReceived = "Invalid nonce received for sync command";
        internal const string SU2FHIDWinkCommandUnexpectedDataReceived = "Unexpected data received for wink command";
        internal const string SU2FHIDLockCommandUnexpectedDataReceived = "Unexpected data received for lock command";

        /// <summary>
        /// Texts for device-reported error codes, chosen by U2FHIDErrorCodeToMessage. The last
        /// entry is a prefix for codes it does not know.
        /// </summary>
        internal const string SU2FHIDErrorInvalidCommand = "The command in the request is invalid";
        internal const string SU2FHIDErrorInvalidParameters = "The parameter(s) in the request is invalid";
        internal const string SU2FHIDErrorInvalidLength = "The length field (BCNT) is invalid for the request";
        internal const string SU2FHIDErrorInvalidSequence = "The sequence does not match expected value";
        internal const string SU2FHIDErrorMessageTimeout = "The message has timed out";
        internal const string SU2FHIDErrorChannelBusy = "The device is busy for the requesting channel";
        internal const string SU2FHIDErrorLockRequired = "Command requires channel lock";
        internal const string SU2FHIDErrorSyncFailed = "SYNC command failed";
        internal const string SU2FHIDErrorOther = "Unspecified U2FHID error";
        internal const string SU2FHIDErrorCode = "U2FHID error, code: ";

        /// <summary>
        /// Payload size of one HID packet. U2FHIDSendCmd requires report lengths of at least 65
        /// because byte 0 of each buffer holds the report id ahead of these 64 bytes.
        /// </summary>
        internal const int U2FHID_RPT_SIZE = 64;

        /// <summary>
        /// Channel id for commands sent before a channel has been assigned. U2FHIDInit writes the
        /// same value as a literal.
        /// </summary>
        internal const UInt32 U2FHID_CID_BROADCAST = 0xffffffff;

        /// <summary>
        /// The top bit of packet byte 5 tells the two packet kinds apart: it is set for an init
        /// packet's command byte and clear for a continuation packet's sequence number.
        /// </summary>
        internal const int U2FHID_TYPE_MASK = 0x80;
        internal const int U2FHID_TYPE_INIT = 0x80;
        internal const int U2FHID_TYPE_CONT = 0x00;

        /// <summary>
        /// Command bytes carry the init-packet bit, so PING goes on the wire as 0x81 and ERROR as
        /// 0xBF. Vendor commands span 0xC0 to 0xFF.
        /// </summary>
        internal const int U2FHID_CMD_PING = U2FHID_TYPE_INIT | 0x01;
        internal const int U2FHID_CMD_MSG = U2FHID_TYPE_INIT | 0x03;
        internal const int U2FHID_CMD_LOCK = U2FHID_TYPE_INIT | 0x04;
        internal const int U2FHID_CMD_INIT = U2FHID_TYPE_INIT | 0x06;
        internal const int U2FHID_CMD_WINK = U2FHID_TYPE_INIT | 0x08;
        internal const int U2FHID_CMD_SYNC = U2FHID_TYPE_INIT | 0x3C;
        internal const int U2FHID_CMD_ERROR = U2FHID_TYPE_INIT | 0x3F;
        internal const int U2FHID_CMD_VENDOR_FIRST = U2FHID_TYPE_INIT | 0x40;
        internal const int U2FHID_CMD_VENDOR_LAST = U2FHID_TYPE_INIT | 0x7F;

        internal const int U2FHID_INIT_NONCE_SIZE = 8;

        /// <summary>
        /// Returns the HID device list with every entry removed whose usage page or usage does not
        /// match the FIDO U2F pair.
        /// </summary>
        public static TElHIDDeviceInfoList U2FHIDEnumerateDevices()
        {
            TElHIDDeviceInfoList Result;
            Result = SBHID.__Global.HIDEnumerateDevices();
            int I;
            {
                // Walks from the last index down, so each Delete shifts only entries already
                // visited and no entry is skipped.
                I = Result.Count - 1;
                while (I >= 0)
                {
                    TElHIDDeviceInfo Info = Result[I] as TElHIDDeviceInfo;
                    if (Info.UsagePage != FIDO_USAGE_PAGE || Info.Usage != FIDO_USAGE_U2FHID)
                        Result.Delete(I);
                    I--;
                }
            }

            return Result;
        }

        /// <summary>
        /// Opens a channel. It sends an 8-byte random nonce on the broadcast channel and returns
        /// the 4-byte big-endian channel id from reply bytes 8 to 11. The version and capability
        /// bytes come from reply bytes 12 to 16, which is why fewer than 17 reply bytes is an
        /// error.
        /// </summary>
        public static uint U2FHIDInit(TElHIDDevice Device, ref byte VersionInterface, ref byte VersionMajor, ref byte VersionMinor, ref byte VersionBuild, ref byte CapFlags)
        {
            uint Result;
            byte[] Nonce = null;
            SBUtils.__Global.SetLength(ref Nonce, 8);
            SBRandom.__Global.SBRndGenerate(ref Nonce, (Nonce != null ? Nonce.Length : 0));

            byte[] ReceivedData;
            // The broadcast channel is used here because the device has not yet assigned one to
            // this caller.
            ReceivedData = U2FHIDSendCmd(Device, 0xffffffff, U2FHID_CMD_INIT, Nonce, 0, (Nonce != null ? Nonce.Length : 0));
            if ((ReceivedData != null ? ReceivedData.Length : 0) < 17)
                throw new EElU2FHIDError(SB_U2FHID_ERROR_INIT_COMMAND_INVALID_DATA_RECEIVED, __Global.SU2FHIDInitCommandInvalidDataReceived);
            // Rejects a reply whose first 8 bytes differ from the nonce just sent, since that
            // reply answers a different INIT request.
            if (!SBUtils.__Global.CompareMem(Nonce, 0, ReceivedData, 0, 8))
                throw new EElU2FHIDError(SB_U2FHID_ERROR_INIT_COMMAND_INVALID_NONCE_RECEIVED, __Global.SU2FHIDInitCommandInvalidNonceReceived);
            Result = SBUtils.__Global.GetDWordBEFromByteArray(ReceivedData, 8);
            VersionInterface = ReceivedData[12];
            VersionMajor = ReceivedData[13];
            VersionMinor = ReceivedData[14];
            VersionBuild = ReceivedData[15];
            CapFlags = ReceivedData[16];

            return Result;
        }

        /// <summary>
        /// Performs one full request/response exchange and returns the reply payload, which may be
        /// empty. It checks its inputs, writes one init packet and as many continuation packets as
        /// the payload needs, skips incoming packets for other channels, and rebuilds the reply. An
        /// ERROR or SYNC reply to another command becomes an exception.
        /// </summary>
        public static byte[] U2FHIDSendCmd(TElHIDDevice Device, uint CID, byte Cmd, byte[] Data, int StartIndex, int Count)
        {
            byte[] Result = default(byte[]);
            byte[] Request = null;
            SBUtils.__Global.SetLength(ref Result, 0);
            if (Device == null)
                throw new EElU2FHIDError(SB_U2FHID_ERROR_DEVICE_NOT_OPEN, __Global.SU2FHIDDeviceNotOpened);
            // 65 bytes means one report-id byte plus a 64-byte packet. Shorter reports could not
            // hold the layout this method writes and reads.
            if (Device.Info.InputReportByteLength < 65)
                throw new EElU2FHIDError(SB_U2FHID_ERROR_INVALID_INPUT_REPORT_SIZE, __Global.SU2FHIDInvalidInputReportSize);
            if (Device.Info.OutputReportByteLength < 65)
                throw new EElU2FHIDError(SB_U2FHID_ERROR_INVALID_OUTPUT_REPORT_SIZE, __Global.SU2FHIDInvalidOutputReportSize);
            // Count must fit in Data from StartIndex onward. A null Data counts as length 0, so it
            // is accepted only with Count 0 and StartIndex 0 or more.
            if (Count > (Data != null ? Data.Length : 0) - StartIndex)
                throw new EElU2FHIDError(SB_U2FHID_ERROR_INVALID_DATA, __Global.SU2FHIDInvalidData);
            // 7609 = 57 bytes in the init packet + 128 continuation packets × 59 bytes. That is
            // the most a single transaction can carry, because sequence numbers run from 0 to 127.
            if (Count > 7609)
                throw new EElU2FHIDError(SB_U2FHID_ERROR_INPUT_DATA_TOO_LARGE, __Global.SU2FHIDInputDataTooLarge);

            SBUtils.__Global.SetLength(ref Request, (int)(Device.Info.InputReportByteLength));

            int Index = 0;
            int K = 0;
            int I = 0;
            // A do-while, so a zero-length payload still sends one init packet with length 0. For
            // Count 100, the init packet carries 57 bytes, and continuation packet 0 carries the
            // remaining 43.
            do {
                // Byte 0 is the report id, left at 0. Bytes 1 to 4 hold the channel id in
                // big-endian order.
                Request[0] = 0;
                SBUtils.__Global.GetByteArrayFromDWordBE(CID, Request, 1);
                if (Index == 0)
                {
                    Request[5] = Cmd;
                    // Bytes 6 and 7 hold the total payload length, not this packet's share, so the
                    // device knows how many continuation packets to expect.
                    SBUtils.__Global.GetByteArrayFromWordBE((ushort)(Count), Request, 6);
                    I = (int)(SBUtils.__Global.Min(Count - Index, 57));
                    SBUtils.__Global.SBMove(Data, StartIndex + Index, Request, 8, I);
                    // The same buffer is reused for every packet, so bytes after the data are
                    // zeroed to keep the previous packet's contents out of the padding.
                    if (8 + I < (Request != null ? Request.Length : 0))
                        SBUtils.__Global.ZeroMemory(Request, 8 + I, (Request != null ? Request.Length : 0) - 8 - I);
                } 
                else {
                    // Continuation packets put a sequence number in byte 5, counting from 0. Its
                    // top bit stays clear while K is 127 or less, which the 7609 limit guarantees.
                    Request[5] = (byte)(K);
                    K++;
                    I = (int)(SBUtils.__Global.Min(Count - Index, 59));
                    SBUtils.__Global.SBMove(Data, StartIndex + Index, Request, 6, I);
                    if (6 + I < (Request != null ? Request.Length : 0))
                        SBUtils.__Global.ZeroMemory(Request, 6 + I, (Request != null ? Request.Length : 0) - 6 - I);
                }

                Index += I;
                // A short write counts as failure, and the message includes the byte count the
                // device took.
                I = Device.Write(Request, 0, (Request != null ? Request.Length : 0));
                if (I != (Request != null ? Request.Length : 0))
                {
                    throw new EElU2FHIDError(SB_U2FHID_ERROR_WRITE_FAILED, "Failed to write data to a device " + SBStrUtils.__Global.IntToStr(I));
                }
            } while (!(Count <= Index));

            // The buffer is resized and reused for every incoming packet of the reply.
            SBUtils.__Global.SetLength(ref Request, (int)(Device.Info.OutputReportByteLength));
            // Packets addressed to other channels are read and dropped until one for this channel
            // arrives. This first matching packet is taken as the reply's init packet.
            while (true)
            {
                if (Device.Read(Request, 0, (Request != null ? Request.Length : 0)) != (Request != null ? Request.Length : 0))
                    throw new EElU2FHIDError(SB_U2FHID_ERROR_READ_FAILED, __Global.SU2FHIDReadFailed);

                if (SBUtils.__Global.GetDWordBEFromByteArray(Request, 1) == CID)
                    break;
            }

            // A command byte other than the one sent is an error. ERROR must carry exactly one
            // payload byte, the device's error code. SYNC means the transaction was aborted. Any
            // other value is rejected.
            if (Request[5] != Cmd)
            {
                if (Request[5] == U2FHID_CMD_ERROR)
                {
                    I = SBUtils.__Global.GetWordBEFromByteArray(Request, 6);
                    if (I != 1)
                        throw new EElU2FHIDError(SB_U2FHID_ERROR_ERROR_COMMAND_INVALID_DATA_RECEIVED, __Global.SU2FHIDErrorCommandInvalidDataReceived);
                    throw new EElU2FHIDProtocolError(SB_U2FHID_ERROR_DEVICE_REPORTED_ERROR, Request[8], U2FHIDErrorCodeToMessage(Request[8]));
                } 
                else if (Request[5] == U2FHID_CMD_SYNC)
                {
                    throw new EElU2FHIDTransactionAbortedError(SB_U2FHID_ERROR_TRANSACTION_ABORTED, __Global.SU2FHIDTransactionAborted);
                }
                else throw new EElU2FHIDError(SB_U2FHID_ERROR_INVALID_COMMAND_RECEIVED, __Global.SU2FHIDInvalidCommandReceived);
            }

            // The reply length comes from bytes 6 and 7 of the init packet and is bounded by the
            // same 7609-byte limit as requests.
            I = SBUtils.__Global.GetWordBEFromByteArray(Request, 6);
            if (I > 7609)
                throw new EElU2FHIDError(SB_U2FHID_ERROR_OUTPUT_DATA_TOO_LARGE, __Global.SU2FHIDOutputDataTooLarge);
            SBUtils.__Global.SetLength(ref Result, I);
            // J counts reply bytes filled so far. The init packet supplies up to 57 of them,
            // starting at offset 8.
            I = (int)(SBUtils.__Global.Min((Result != null ? Result.Length : 0), 57));
            SBUtils.__Global.SBMove(Request, 8, Result, 0, I);
            int J = I;
            K = 0;
            // Reads continuation packets until J reaches the declared length. With a reply length
            // of 100, one packet with sequence 0 supplies the last 43 bytes. Foreign-channel
            // packets are skipped without advancing K.
            while (true)
            {
                if ((Result != null ? Result.Length : 0) <= J)
                    break;
                if (Device.Read(Request, 0, (Request != null ? Request.Length : 0)) != (Request != null ? Request.Length : 0))
                    throw new EElU2FHIDError(SB_U2FHID_ERROR_READ_FAILED, __Global.SU2FHIDReadFailed);
                if (SBUtils.__Global.GetDWordBEFromByteArray(Request, 1) != CID)
                {
                    continue;
                }

                // Sequence numbers must arrive as 0, 1, 2 and so on. A gap or repeat aborts the
                // call, because the payload offsets would otherwise be wrong.
                if (Request[5] != K)
                {
                    throw new EElU2FHIDError(SB_U2FHID_ERROR_INVALID_SEQUENCE_NUMBER, __Global.SU2FHIDInvalidSequenceNumber);
                }
                else K++;

                I = (int)(SBUtils.__Global.Min((Result != null ? Result.Length : 0) - J, 59));
                SBUtils.__Global.SBMove(Request, 6, Result, J, I);
                J += I;
            }


            return Result;
        }

        /// <summary>
        /// Sends a MSG command and returns the raw reply payload without checking its content.
        /// </summary>
        public static byte[] U2FHIDMessage(TElHIDDevice Device, uint CID, byte[] Data, int StartIndex, int Count)
        {
            return U2FHIDSendCmd(Device, CID, U2FHID_CMD_MSG, Data, StartIndex, Count);
        }

        /// <summary>
        /// Sends Data as a PING and fails unless the device echoes the same bytes back.
        /// </summary>
        public static void U2FHIDPing(TElHIDDevice Device, uint CID, byte[] Data)
        {
            byte[] ReceivedData = U2FHIDSendCmd(Device, CID, U2FHID_CMD_PING, Data, 0, (Data != null ? Data.Length : 0));
            if (!SBUtils.__Global.CompareMem(Data, ReceivedData))
                throw new EElU2FHIDError(SB_U2FHID_ERROR_PING_COMMAND_INVALID_DATA_RECEIVED, __Global.SU2FHIDPingCommandInvalidDataReceived);
        }

        /// <summary>
        /// Sends WINK with no payload, and any reply data counts as an error.
        /// </summary>
        public static void U2FHIDWink(TElHIDDevice Device, uint CID)
        {
            byte[] ReceivedData = U2FHIDSendCmd(Device, CID, U2FHID_CMD_WINK, SBUtils.__Global.EmptyArray(), 0, 0);
            if ((ReceivedData != null ? ReceivedData.Length : 0) != 0)
                throw new EElU2FHIDError(SB_U2FHID_ERROR_WINK_COMMAND_UNEXPECTED_DATA_RECEIVED, __Global.SU2FHIDWinkCommandUnexpectedDataReceived);
        }

        /// <summary>
        /// LockTime is in milliseconds and is sent as whole seconds in a single byte, so 2500
        /// becomes 2. The reply must be empty.
        /// </summary>
        public static void U2FHIDLock(TElHIDDevice Device, uint CID, int LockTime)
        {
            byte[] Data = SBUtils.__Global.GetByteArrayFromByte((byte)(LockTime / 1000));
            byte[] ReceivedData = U2FHIDSendCmd(Device, CID, U2FHID_CMD_LOCK, Data, 0, (Data != null ? Data.Length : 0));
            if ((ReceivedData != null ? ReceivedData.Length : 0) != 0)
                throw new EElU2FHIDError(SB_U2FHID_ERROR_LOCK_COMMAND_UNEXPECTED_DATA_RECEIVED, __Global.SU2FHIDLockCommandUnexpectedDataReceived);
        }

        /// <summary>
        /// Sends a 1-byte random nonce and requires it echoed back. Because the command sent is
        /// SYNC, U2FHIDSendCmd matches the SYNC reply as a normal answer rather than raising the
        /// aborted-transaction exception.
        /// </summary>
        public static void U2FHIDSync(TElHIDDevice Device, uint CID)
        {
            byte[] Nonce = null;
            SBUtils.__Global.SetLength(ref Nonce, 1);
            SBRandom.__Global.SBRndGenerate(ref Nonce, (Nonce != null ? Nonce.Length : 0));
            byte[] ReceivedData = U2FHIDSendCmd(Device, CID, U2FHID_CMD_SYNC, Nonce, 0, (Nonce != null ? Nonce.Length : 0));
            if (!SBUtils.__Global.CompareMem(Nonce, ReceivedData))
                throw new EElU2FHIDError(SB_U2FHID_ERROR_SYNC_COMMAND_INVALID_NONCE_RECEIVED, __Global.SU2FHIDSyncCommandInvalidNonceReceived);
        }

        /// <summary>
        /// Maps a device error byte to text. Codes without a case, including U2FHID_ERROR_NONE,
        /// fall to the default branch, which appends the decimal value: code 0x10 gives "U2FHID
        /// error, code: 16".
        /// </summary>
        internal static string U2FHIDErrorCodeToMessage(byte Code)
        {
            string Result;
            switch (Code)
            {
                case U2FHID_ERROR_INVALID_CMD:
                    Result = SU2FHIDErrorInvalidCommand;
                    break;
                case U2FHID_ERROR_INVALID_PAR:
                    Result = SU2FHIDErrorInvalidParameters;
                    break;
                case U2FHID_ERROR_INVALID_LEN:
                    Result = SU2FHIDErrorInvalidLength;
                    break;
                case U2FHID_ERROR_INVALID_SEQ:
                    Result = SU2FHIDErrorInvalidSequence;
                    break;
                case U2FHID_ERROR_MSG_TIMEOUT:
                    Result = SU2FHIDErrorMessageTimeout;
                    break;
                case U2FHID_ERROR_CHANNEL_BUSY:
                    Result = SU2FHIDErrorChannelBusy;
                    break;
                case U2FHID_ERROR_LOCK_REQUIRED:
                    Result = SU2FHIDErrorLockRequired;
                    break;
                case U2FHID_ERROR_SYNC_FAIL:
                    Result = SU2FHIDErrorSyncFailed;
                    break;
                case U2FHID_ERROR_OTHER:
                    Result = SU2FHIDErrorOther;
                    break;
                default:
                    Result = SU2FHIDErrorCode + SBStrUtils.__Global.IntToStr((int)(Code));
                    break;
            }

            return Result;
        }
	}

    /// <summary>
    /// Adds no members. It exposes the same static members and constants under a second class name.
    /// </summary>
    [ComVisible(true)]
    public class Unit : __Global
	{
	}
    
    /// <summary>
    /// Base exception for every failure raised in this file. Each constructor only forwards its
    /// arguments to the matching ESecureBlackboxError constructor.
    /// </summary>
    [ComVisible(true)]
    public class EElU2FHIDError : ESecureBlackboxError
    {
		public EElU2FHIDError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessageFormat, int Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessageFormat, String Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElU2FHIDError(int AErrorCode, int ASupplErrorCode, String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElU2FHIDError(int AErrorCode, String AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public EElU2FHIDError(String AMessage)
			: base(AMessage)
		{
		}


    }

    /// <summary>
    /// Raised by U2FHIDSendCmd when a SYNC reply arrives for a different command, so callers can
    /// catch an aborted transaction apart from other U2F HID failures. Its constructors forward
    /// unchanged to EElU2FHIDError.
    /// </summary>
    [ComVisible(true)]
    public class EElU2FHIDTransactionAbortedError : EElU2FHIDError
    {
		public EElU2FHIDTransactionAbortedError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessageFormat, int Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessageFormat, String Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, int ASupplErrorCode, String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElU2FHIDTransactionAbortedError(int AErrorCode, String AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public EElU2FHIDTransactionAbortedError(String AMessage)
			: base(AMessage)
		{
		}


    }
}
