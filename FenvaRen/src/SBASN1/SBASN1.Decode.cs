// Lost part of TElASN1Parser, written anew: DecodeField reads one element header (and the content
// of a primitive element) and reports it through the parser's events. Constructed elements are
// entered: their children follow as separate fields, and the end of each constructed element
// (the end-of-contents octets, or the end of a definite length) is reported as a tag of type
// asn1tEOC when RaiseOnEOC is set.
using System;
using System.Collections.Generic;

namespace SBASN1
{
    public partial class TElASN1Parser
    {
        // End offsets (in FReadSize terms) of the open constructed elements; -1 for indefinite length.
        protected List<long> FTagEnds = new List<long>();

        protected int DecodeField(bool ReadData)
        {
            bool Valid = true;
            if (FCurrDepth == 0)
                FTagEnds.Clear();

            if ((FTagEnds.Count > 0) && (FTagEnds[FTagEnds.Count - 1] >= 0) && (FReadSize >= FTagEnds[FTagEnds.Count - 1]))
            {
                if (FReadSize > FTagEnds[FTagEnds.Count - 1])
                    throw new EElASN1ReadError(__Global.ERROR_ASN1_INVALID_LENGTH_VALUE, "Invalid ASN1 sequence");
                FTagEnds.RemoveAt(FTagEnds.Count - 1);
                FCurrDepth--;
                if (FRaiseOnEOC)
                    DoTag((short)__Global.asn1tEOC, false, 0, 0, null, 0, ref Valid);
                return 0;
            }

            if ((FMaxDataLength > 0) && (FReadSize >= FMaxDataLength) && (FCurrDepth == 0))
                return -1;

            byte B = 0;
            if (DoReadByte(ref B) < 1)
            {
                if (FCurrDepth > 0)
                    throw new EElASN1ReadError(__Global.ERROR_ASN1_UNEXPECTED_STREAM_END, "Invalid ASN1 sequence");
                return -1;
            }
            FReadSize++;
            int HeaderLen = 1;

            uint TagNum = (uint)(B & 31);
            if (TagNum == 31)
            {
                TagNum = 0;
                byte N;
                do
                {
                    N = asn1ReadByte();
                    HeaderLen++;
                    if (HeaderLen > __Global.asn1MaxTagSize)
                        throw new EElASN1Error(514, "Tag size too large");
                    TagNum = (TagNum << 7) | (uint)(N & 127);
                }
                while ((N & 128) != 0);
            }

            byte L = asn1ReadByte();
            HeaderLen++;
            bool UndefLen = false;
            long Size = 0;
            if (L == 128)
                UndefLen = true;
            else if (L < 128)
                Size = L;
            else
            {
                int Count = L & 127;
                if (Count > 8)
                    throw new EElASN1ReadError(__Global.ERROR_ASN1_INVALID_LENGTH_VALUE, "Invalid ASN1 sequence");
                for (int i = 0; i < Count; i++)
                {
                    Size = (Size << 8) | asn1ReadByte();
                    HeaderLen++;
                }
                if (Size < 0)
                    throw new EElASN1ReadError(__Global.ERROR_ASN1_INVALID_LENGTH_VALUE, "Invalid ASN1 sequence");
            }

            bool Constrained = (B & 32) != 0;

            // End-of-contents octets close the innermost indefinite-length element.
            if ((B == 0) && (Size == 0) && !UndefLen)
            {
                if ((FTagEnds.Count > 0) && (FTagEnds[FTagEnds.Count - 1] < 0))
                {
                    FTagEnds.RemoveAt(FTagEnds.Count - 1);
                    FCurrDepth--;
                    if (FRaiseOnEOC)
                        DoTag((short)__Global.asn1tEOC, false, 0, 0, null, 0, ref Valid);
                    return HeaderLen;
                }
                if (FCurrDepth == 0)
                    return -1;
                throw new EElASN1ReadError(__Global.ERROR_ASN1_INVALID_STRUCTURE, "Invalid ASN1 sequence");
            }

            if (UndefLen && !Constrained)
                throw new EElASN1ReadError(__Global.ERROR_ASN1_INVALID_LENGTH_VALUE, "Invalid ASN1 sequence");

            if (!UndefLen)
            {
                if ((FMaxDataLength > 0) && (FReadSize + Size > FMaxDataLength))
                    throw new EElASN1ReadError(__Global.ERROR_ASN1_INVALID_LENGTH_VALUE, "Invalid ASN1 sequence");
                for (int i = 0; i < FTagEnds.Count; i++)
                    if ((FTagEnds[i] >= 0) && (FReadSize + Size > FTagEnds[i]))
                        throw new EElASN1ReadError(__Global.ERROR_ASN1_INVALID_LENGTH_VALUE, "Invalid ASN1 sequence");
            }

            if (FOnTagHeader != null)
                FOnTagHeader(this, B, Size, HeaderLen, UndefLen);

            short TagType = (short)(B >> 6);
            if (Constrained)
            {
                if (FCurrDepth >= __Global.SB_MAX_ASN1_DEPTH)
                    throw new EElASN1Error(__Global.ERROR_ASN1_TAG_DEPTH_OVER_LIMIT, __Global.SMaxDepthExceeded);
                FTagEnds.Add(UndefLen ? -1 : FReadSize + Size);
                FCurrDepth++;
                DoTag(TagType, true, TagNum, Size, null, 0, ref Valid);
                return HeaderLen;
            }

            if (FAsyncDataMode || !ReadData || ((FMaxSimpleTagLength > 0) && (Size > FMaxSimpleTagLength)))
            {
                // The content is not handed over with the tag: the handler refers to it where it
                // lies, or receives it through OnData when it asks for it in OnDataAvailable.
                bool ReturnData = false;
                object UserData = null;
                if (FOnDataAvailable != null)
                    FOnDataAvailable(this, B, Size, ref ReturnData, ref UserData);
                DoTag(TagType, false, TagNum, Size, null, 0, ref Valid);
                long Rest = Size;
                if (ReturnData && (FOnData != null))
                {
                    AdjustDataBufferIfNeeded();
                    bool SkipRest = false;
                    while ((Rest > 0) && !SkipRest)
                    {
                        int Chunk = (int)Math.Min(Rest, (long)FIntBufData.Length);
                        asn1Read(ref FIntBufData, Chunk);
                        Rest -= Chunk;
                        FOnData(this, UserData, FIntBufData, 0, Chunk, ref SkipRest);
                    }
                }
                if (Rest > 0)
                    asn1Skip(ref Rest);
                if (ReturnData && (FOnDataCompleted != null))
                    FOnDataCompleted(this, UserData);
                return HeaderLen + (int)Math.Min(Size, int.MaxValue - HeaderLen);
            }

            byte[] Data = new byte[Size];
            if (Size > 0)
                asn1Read(ref Data, (int)Size);
            DoTag(TagType, false, TagNum, Size, Data, 0, ref Valid);
            return HeaderLen + (int)Size;
        }
    }
}
