// Lost part of TElASN1StreamProcessor, written anew: the parser's tag handler. Constructed tags
// are opened on the stack and closed when the parser reports their end (asn1tEOC); a primitive
// tag is opened, its content handed to OnTagData, and closed. Stream content arrives through
// HandleASN1Data after the tag is reported, so such a tag is closed with the next parser event.
using System;
using SBASN1;

namespace SBASN1Tree
{
	public partial class TElASN1StreamProcessor
	{
		protected bool FSimpleTagOpen;

		protected void HandleASN1Tag(object Sender, short TagType, bool TagConstrained, uint Tag, long Size, byte[] Data, int BitRest, ref bool Valid)
		{
			if (FSimpleTagOpen)
			{
				FSimpleTagOpen = false;
				CloseCurrentTag();
			}

			if (TagType == SBASN1.__Global.asn1tEOC)
			{
				CloseCurrentTag();
				return;
			}

			long ContentStart = (Data != null) ? FCurrOffset - Size : FCurrOffset;
			int TagId = (TagType << 6) | (TagConstrained ? 32 : 0) | (int)((Tag < 31) ? Tag : 31);
			OpenChildTag(TagId, TagConstrained, ContentStart - FLastHeaderLen, Size + FLastHeaderLen, FLastHeaderUndefLen, FLastHeaderLen);
			if (TagConstrained)
				return;

			TElASN1TagInfo LInfo = FStack[FStack.Count - 1] as TElASN1TagInfo;
			if ((Size > 0) && (FInputStream != null) && (Data == null))
			{
				FSimpleTagOpen = true;
				return;
			}

			if ((Size > 0) && (FOnTagData != null) && !LInfo.FSkipContent && ((LInfo.FParent == null) || !LInfo.FParent.FSkipContent))
			{
				bool SkipRest = false;
				if (Data != null)
					FOnTagData(this, LInfo, Data, 0, (int)Size, ref SkipRest);
				else
					FOnTagData(this, LInfo, FBuffer, (int)(FInputOffset + ContentStart), (int)Size, ref SkipRest);
			}
			CloseCurrentTag();
		}
	}
}
