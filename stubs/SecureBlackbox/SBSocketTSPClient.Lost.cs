// Lost member of SBSocketTSPClient, written anew: TElSocketTSPClient.Timestamp, a time-stamp
// request over the TCP-based transport of RFC 3161 section 3.3. Each message on the connection is
// a 4-byte big-endian length (of the flag and value), a 1-byte flag and the value; the request
// goes as tsaMsg, the answer comes as finalMsgRep (or partialMsgRep), pollRep asks the client to
// poll again after the given number of seconds, negPollRep and errorMsgRep end the exchange.
using System;
using SBTSPCommon;

namespace SBSocketTSPClient
{
	public partial class TElSocketTSPClient
	{
		internal const byte tsaMsg = 0;
		internal const byte pollRep = 1;
		internal const byte pollReq = 2;
		internal const byte negPollRep = 3;
		internal const byte partialMsgRep = 4;
		internal const byte finalMsgRep = 5;
		internal const byte errorMsgRep = 6;

		public override int Timestamp(byte[] HashedData, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS)
		{
			byte[] Request = null;
			byte[] Reply = null;
			ServerResult = 0;
			FailureInfo = 0;
			ReplyCMS = SBUtils.Unit.EmptyArray();
			FErrorMessage = "";
			int Result;
			if (FHashAlgorithm == 0 || (FAddress != null ? FAddress.Length : 0) == 0)
			{
				Result = SBTSPCommon.Unit.SB_TSP_ERROR_NO_PARAMETERS;
				this.DoTSPError(Result);
				return Result;
			}
			Result = this.CreateRequest(HashedData, ref Request);
			if (Result != 0)
			{
				this.DoTSPError(Result);
				return Result;
			}
			this.PrepareSocket();
			FSocket.Address = FAddress;
			FSocket.Port = FPort;
			int ErrCode = FSocket.Connect(FSocketTimeout);
			if (ErrCode != 0)
			{
				FErrorMessage = "Connection to " + FAddress + ":" + FPort.ToString() + " failed (error " + ErrCode.ToString() + ")";
				Result = SBTSPCommon.Unit.SB_TSP_ERROR_NO_REPLY;
				this.DoTSPError(Result);
				return Result;
			}
			try
			{
				byte Flag = tsaMsg;
				byte[] Value = Request;
				while (Reply == null)
				{
					if (!this.SendMessage(Flag, Value) || !this.ReceiveMessage(ref Flag, ref Value))
						break;
					if (Flag == finalMsgRep)
						Reply = Value;
					else if (Flag == partialMsgRep && Value.Length > 8)
						// next polling reference, time to check back, then the response to the one request sent
						Reply = SBUtils.Unit.CloneArray(Value, 8, Value.Length - 8);
					else if (Flag == pollRep && Value.Length >= 8)
					{
						// the polling reference is sent back once the time to check back (seconds) has passed
						uint CheckBack = SBUtils.Unit.GetDWordBEFromByteArray(Value, 4);
						System.Threading.Thread.Sleep((int) Math.Min(CheckBack, (uint) (int.MaxValue / 1000)) * 1000);
						Flag = pollReq;
						Value = SBUtils.Unit.CloneArray(Value, 0, 4);
					}
					else
					{
						if (Flag == errorMsgRep)
							FErrorMessage = System.Text.Encoding.UTF8.GetString(Value);
						else
							FErrorMessage = "Unexpected time-stamp transport message " + Flag.ToString();
						break;
					}
				}
			}
			finally
			{
				FSocket.Close(true);
				SBUtils.Unit.ReleaseArray(ref Request);
			}
			if ((Reply != null ? Reply.Length : 0) == 0)
			{
				Result = Reply == null ? SBTSPCommon.Unit.SB_TSP_ERROR_NO_REPLY : SBTSPCommon.Unit.SB_TSP_ERROR_WRONG_DATA;
				this.DoTSPError(Result);
				return Result;
			}
			Result = this.ProcessReply(Reply, out ServerResult, out FailureInfo, out ReplyCMS);
			if (Result == 0)
			{
				return this.MatchTSPRequirements(HashedData);
			}
			this.DoTSPError(Result);
			return Result;
		}

		/// <summary>Sends one transport message (length, flag, value); false if the socket failed.</summary>
		internal bool SendMessage(byte Flag, byte[] Value)
		{
			int Len = Value != null ? Value.Length : 0;
			byte[] Msg = new byte[Len + 5];
			SBUtils.Unit.GetByteArrayFromDWordBE((uint) (Len + 1), Msg, 0);
			Msg[4] = Flag;
			SBUtils.Unit.SBMove(Value, 0, Msg, 5, Len);
			int Start = 0;
			while (Start < Msg.Length)
			{
				int Sent = 0;
				int ErrCode = FSocket.Send(Msg, Start, Msg.Length - Start, ref Sent);
				if (ErrCode != 0)
				{
					FErrorMessage = "Sending to the time-stamp server failed (error " + ErrCode.ToString() + ")";
					return false;
				}
				Start += Sent;
			}
			return true;
		}

		/// <summary>Reads one transport message; false if the socket failed, timed out or closed first.</summary>
		internal bool ReceiveMessage(ref byte Flag, ref byte[] Value)
		{
			byte[] Header = new byte[5];
			if (!this.ReceiveExact(Header))
				return false;
			uint Size = SBUtils.Unit.GetDWordBEFromByteArray(Header, 0);
			if (Size < 1 || Size > int.MaxValue)
			{
				FErrorMessage = "Invalid time-stamp transport message length " + Size.ToString();
				return false;
			}
			Flag = Header[4];
			Value = new byte[Size - 1];
			return this.ReceiveExact(Value);
		}

		internal bool ReceiveExact(byte[] Data)
		{
			int Done = 0;
			byte[] Chunk = null;
			while (Done < Data.Length)
			{
				if (!FSocket.CanReceive(FSocketTimeout > 0 ? FSocketTimeout : -1))
				{
					FErrorMessage = "No reply from the time-stamp server";
					return false;
				}
				SBUtils.Unit.SetLength(ref Chunk, Data.Length - Done);
				int Received = 0;
				int ErrCode = FSocket.Receive(ref Chunk, Data.Length - Done, ref Received);
				if (ErrCode != 0 || Received == 0)
				{
					FErrorMessage = ErrCode != 0 ? "Receiving from the time-stamp server failed (error " + ErrCode.ToString() + ")" : "The time-stamp server closed the connection";
					return false;
				}
				SBUtils.Unit.SBMove(Chunk, 0, Data, Done, Received);
				Done += Received;
			}
			return true;
		}
	}
}
