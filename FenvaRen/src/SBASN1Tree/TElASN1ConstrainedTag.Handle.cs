// Lost part of TElASN1ConstrainedTag, written anew: the parser's tag handler that builds the tree.
// Every constructed element the parser enters becomes a constrained child of the innermost open
// tag (kept on FStack) until the parser reports its end (a tag of type asn1tEOC).
using System;

namespace SBASN1Tree
{
  public partial class TElASN1ConstrainedTag
  {
    protected internal void HandleASN1Tag(object Sender, short TagType, bool TagConstrained, uint Tag, long Size, byte[] Data, int BitRest, ref bool Valid)
    {
      // Positions are counted from the start of the document: the root buffer, or the stream.
      long Pos = FCurrBufferIndex + ((FInputStream == null) ? FRootBufferOffset : 0);

      if (TagType == SBASN1.__Global.asn1tEOC)
      {
        TElASN1ConstrainedTag Closed = StackGetLastEntry();
        if (Closed.FUndefSize)
        {
          Closed.FTagSize = Pos - Closed.FTagOffset;
          Closed.FTagContentSize = Closed.FTagSize - Closed.FTagHeaderSize - 2;
        }
        StackRemoveLastEntry();
        if (FSingleLoad && StackIsEmpty())
        {
          FDataProcessed = true;
          FSizeLeft = 0;
        }
        return;
      }

      TElASN1ConstrainedTag Parent = StackIsEmpty() ? this : StackGetLastEntry();
      int Index = Parent.InternalAddField(TagConstrained);
      TElASN1CustomTag Child = Parent.GetField(Index);

      // The content was already read when it came with the tag.
      long ContentStart = (Data != null) ? Pos - Size : Pos;
      Child.TagId = (byte)((TagType << 6) | (TagConstrained ? 32 : 0) | (int)((Tag < 31) ? Tag : 31));
      Child.FTagHeaderSize = FLastHeaderLen;
      Child.FTagOffset = ContentStart - FLastHeaderLen;
      Child.FTagContentSize = Size;
      Child.FTagSize = Size + FLastHeaderLen;
      Child.FDepth = (short)(FDepth + (FStack == null ? 0 : FStack.Count) + 1);
      Child.FReadOnly = FReadOnly;
      Child.FRootTag = (FRootTag != null) ? FRootTag : this;

      if (TagConstrained)
      {
        TElASN1ConstrainedTag CT = (TElASN1ConstrainedTag)Child;
        CT.FUndefSize = FLastUndefLen;
        CT.FCopyBuffers = FCopyBuffers;
        CT.FMaxSimpleTagLength = FMaxSimpleTagLength;
        StackAddEntry(CT);
        return;
      }

      TElASN1SimpleTag ST = (TElASN1SimpleTag)Child;
      if ((Data != null) || (Size == 0))
        ST.FDataSource.Init((Data != null) ? Data : new byte[0]);
      else if (FInputStream != null)
        ST.FDataSource.Init(FInputStream, ContentStart, Size);
      else
        ST.FDataSource.Init((TElASN1ConstrainedTag)Child.FRootTag, ContentStart, Size);

      if (FSingleLoad && StackIsEmpty())
      {
        FDataProcessed = true;
        FSizeLeft = 0;
      }
    }
  }
}
