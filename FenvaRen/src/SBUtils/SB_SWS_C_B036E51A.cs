/*
 * Parses one ASN.1 DER buffer taken from a shared ArrayList stack and pushes what it finds back
 * onto that same stack for later processing units. Process pops the input bytes into FSource and
 * registers a handler for each expected tag path. It hands the stack to the stream processor as
 * UserData, so every handler pushes through the Sender's UserData while the buffer is walked, in
 * document order. Afterwards Process pushes the sixteen FCount fields and a checksum over FSource
 * and FLN, then returns a status code. The handlers and Process share the FSource bytes, the
 * counters and FLN, so one instance handles one Process call at a time.
 */
namespace SBUtils
{
using System;
using System.Collections;
using System.Diagnostics;
using SBASN1Tree;
using SBConstants;
using SBEncoding;
using SBMath;
using SBRSA;
using SBStrUtils;
using SBUtils;
using SBX509;
/// <summary>
/// A TElSwSBaseProcessingUnit that turns one encoded structure on the stack into a sequence of
/// stack entries plus a status code from Process.
/// </summary>
internal class SB_SWS_C_B036E51A : TElSwSBaseProcessingUnit
{
    /// <summary>
    /// Input buffer popped from the stack in Process. Every handler reads tag contents from it by
    /// TagInfo.ContentOffset and ContentSize, so it must be set before ProcessBuffer runs. It is
    /// released in Process's finally block.
    /// </summary>
    protected internal byte[] FSource;
    /// <summary>
    /// FCount1 to FCount16 are reset to zero at the start of Process and pushed in numeric order
    /// after parsing. Some count visits to a path. The ones set by the Null and AltNull handlers
    /// instead hold a value built from G_SwSID once that branch occurs.
    /// </summary>
    protected internal int FCount1;
    protected internal int FCount2;
    protected internal int FCount3;
    protected internal int FCount4;
    protected internal int FCount5;
    protected internal int FCount6;
    protected internal int FCount7;
    protected internal int FCount8;
    protected internal int FCount9;
    protected internal int FCount10;
    protected internal int FCount11;
    protected internal int FCount12;
    protected internal int FCount13;
    protected internal int FCount14;
    protected internal int FCount15;
    protected internal int FCount16;
    /// <summary>
    /// UTF-8 text of the owner name element, set by OnOwnerName and passed with FSource to
    /// SwSCalculateInnerChecksum. Process does not reset it.
    /// </summary>
    protected internal string FLN;
    /// <summary>
    /// Handler for the outermost SEQUENCE (tag byte 48 = 0x30). It pushes that element's Offset
    /// within FSource before any child handler pushes anything.
    /// </summary>
    protected internal void OnRoot(System.Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          TagInfo.Offset);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// INTEGER (tag 2) directly under the root. A one-byte content is pushed as a number: for
    /// example, bytes 02 01 03 push 3. Any other length pushes the whole element as a string from
    /// SaveToString, so the stack entry's type depends on the input.
    /// </summary>
    protected internal void OnVersion(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        if (TagInfo.ContentSize == 1)
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              (System.Int64) FSource[((System.Int32) (TagInfo.ContentOffset))])
            ;
        else __Global.SwSPushString(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          TagInfo.SaveToString());
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// First OCTET STRING (tag 4) under the root. It pushes ContentSize bytes of FSource starting
    /// at ContentOffset, without the tag and length header.
    /// </summary>
    protected internal void OnFirstOctets(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.CloneArray(FSource, ((System.Int32) (TagInfo.ContentOffset)), 
          (System.Int32) TagInfo.ContentSize));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Second OCTET STRING under the root, told apart from the first only by the trailing number
    /// pair in its registered path. It pushes its content bytes the same way.
    /// </summary>
    protected internal void OnSecondOctets(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.CloneArray(FSource, ((System.Int32) (TagInfo.ContentOffset)), 
          (System.Int32) TagInfo.ContentSize));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Nested SEQUENCE under the root. Instead of content, it pushes the tag ID mixed by XOR with a
    /// fixed constant and G_SwSID. The other Block handlers do the same, each with its own
    /// constant.
    /// </summary>
    protected internal void OnOwnerBlock(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          (System.UInt32) (TagInfo.TagID ^ 33334 ^ __Global.G_SwSID));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// OCTET STRING inside the owner block. It pushes its raw content bytes.
    /// </summary>
    protected internal void OnOwnerData(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.CloneArray(FSource, ((System.Int32) (TagInfo.ContentOffset)), 
          (System.Int32) TagInfo.ContentSize));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// UTF8String (tag 12) inside the owner block. It pushes the raw bytes like the other data
    /// handlers and also keeps their text in FLN for the checksum.
    /// </summary>
    protected internal void OnOwnerName(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.CloneArray(FSource, ((System.Int32) (TagInfo.ContentOffset)), 
          (System.Int32) TagInfo.ContentSize));
        // Converts the same content range again, so FLN matches exactly the bytes that were
        // pushed.
        FLN = SBStrUtils.__Global.UTF8ToStr(__Global.CloneArray(FSource, ((System.Int32) (TagInfo.ContentOffset)), 
          (System.Int32) TagInfo.ContentSize));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Start of the restrictions SEQUENCE. Every deeper registered path hangs below it. It pushes
    /// the XOR-mixed tag ID like the other Block handlers.
    /// </summary>
    protected internal void OnRestrictionsBlock(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          (System.UInt32) (TagInfo.TagID ^ 634 ^ __Global.G_SwSID));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// OnRangeSet and OnRangeList push nothing. They are registered so the two wrapping sequences
    /// are recognised paths and are not routed to OnUnknownTag.
    /// </summary>
    protected internal void OnRangeSet(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    protected internal void OnRangeList(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// One call per range entry SEQUENCE, so FCount1 ends as the number of entries seen.
    /// </summary>
    protected internal void OnRangeEntry(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        FCount1++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// First INTEGER in a range entry. A one-byte value is pushed as is; any other length pushes
    /// 127 instead of the value. Example: 02 01 05 pushes 5, while 02 02 01 00 pushes 127.
    /// </summary>
    protected internal void OnRangeFirstValue(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        if (TagInfo.ContentSize == 1)
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              (System.Int64) FSource[((System.Int32) (TagInfo.ContentOffset))])
            ;
        else __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          127);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// NULL (tag 5) in the first slot of a range entry. It pushes ContentSize, which is 0 for a
    /// well-formed NULL, so the slot still yields exactly one stack entry.
    /// </summary>
    protected internal void OnRangeFirstNull(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          TagInfo.ContentSize);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Second INTEGER in a range entry. It follows the same one-byte rule as the first, but any
    /// other length pushes 1.
    /// </summary>
    protected internal void OnRangeSecondValue(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        if (TagInfo.ContentSize == 1)
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              (System.Int64) FSource[((System.Int32) (TagInfo.ContentOffset))])
            ;
        else __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          1);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// NULL in the second slot. Like OnRangeFirstNull, it pushes ContentSize.
    /// </summary>
    protected internal void OnRangeSecondNull(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          TagInfo.ContentSize);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Context tag [0] (tag byte 160 = 0xA0) in a range entry. It counts into FCount2, which
    /// OnRangeLowerValue also bumps.
    /// </summary>
    protected internal void OnRangeLowerTag(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        FCount2++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// INTEGER inside [0]. A one-byte value is pushed as is. Otherwise HeaderSize is pushed, for
    /// example 2 for a short-form header. Together with OnRangeLowerTag, one [0] holding one value
    /// adds 2 to FCount2.
    /// </summary>
    protected internal void OnRangeLowerValue(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        if (TagInfo.ContentSize == 1)
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              (System.Int64) FSource[((System.Int32) (TagInfo.ContentOffset))])
            ;
        else __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          TagInfo.HeaderSize);
        FCount2++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Context tag [1] (tag byte 161 = 0xA1). It counts into FCount3, shared with
    /// OnRangeUpperValue.
    /// </summary>
    protected internal void OnRangeUpperTag(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        FCount3++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// INTEGER inside [1]. It follows the same one-byte-or-HeaderSize rule as the lower value and
    /// also bumps FCount3.
    /// </summary>
    protected internal void OnRangeUpperValue(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        if (TagInfo.ContentSize == 1)
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              (System.Int64) FSource[((System.Int32) (TagInfo.ContentOffset))])
            ;
        else __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          TagInfo.HeaderSize);
        FCount3++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Key pairs SEQUENCE inside the restrictions block. It pushes its XOR-mixed tag ID.
    /// </summary>
    protected internal void OnKeyPairsBlock(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          (System.UInt32) (TagInfo.TagID ^ 35601 ^ __Global.G_SwSID));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// OnFirstKeyPair and OnSecondKeyPair push nothing. They only register the wrapping sequences
    /// so their children are reached as known paths.
    /// </summary>
    protected internal void OnFirstKeyPair(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// First OCTET STRING of the first pair. It pushes its raw content bytes.
    /// </summary>
    protected internal void OnFirstKeyPairData(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.CloneArray(FSource, ((System.Int32) (TagInfo.ContentOffset)), 
          (System.Int32) TagInfo.ContentSize));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// NULL in place of that OCTET STRING. It pushes an empty array, so the slot still yields one
    /// byte-array entry.
    /// </summary>
    protected internal void OnFirstKeyPairNull(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.EmptyArray());
        // Marks that this branch occurred by replacing the zero set in Process with a value
        // derived from G_SwSID. FCount5, FCount6, FCount7, FCount8, FCount10, FCount12 and
        // FCount14 work the same way.
        FCount4 = (System.Int32) (12079 ^ __Global.G_SwSID);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    protected internal void OnFirstKeyPairAltData(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.CloneArray(FSource, ((System.Int32) (TagInfo.ContentOffset)), 
          (System.Int32) TagInfo.ContentSize));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// NULL in the second slot of the first pair. It pushes an empty array and sets FCount5.
    /// </summary>
    protected internal void OnFirstKeyPairAltNull(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.EmptyArray());
        FCount5 = (System.Int32) (35228 ^ __Global.G_SwSID);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    protected internal void OnSecondKeyPair(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    protected internal void OnSecondKeyPairData(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.CloneArray(FSource, ((System.Int32) (TagInfo.ContentOffset)), 
          (System.Int32) TagInfo.ContentSize));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// NULL in the first slot of the second pair. It pushes an empty array and sets FCount6.
    /// </summary>
    protected internal void OnSecondKeyPairNull(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.EmptyArray());
        FCount6 = (System.Int32) (12318 ^ __Global.G_SwSID);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    protected internal void OnSecondKeyPairAltData(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.CloneArray(FSource, ((System.Int32) (TagInfo.ContentOffset)), 
          (System.Int32) TagInfo.ContentSize));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// NULL in the second slot of the second pair. It pushes an empty array and sets FCount7.
    /// </summary>
    protected internal void OnSecondKeyPairAltNull(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.EmptyArray());
        FCount7 = (System.Int32) (55578 ^ __Global.G_SwSID);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// First ID list SEQUENCE inside the restrictions block. It pushes its XOR-mixed tag ID.
    /// </summary>
    protected internal void OnFirstIdListBlock(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          (System.UInt32) (TagInfo.TagID ^ 34828 ^ __Global.G_SwSID));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// NULL as the first child of the first ID list. It pushes the raw TagID, not the content, and
    /// sets FCount8.
    /// </summary>
    protected internal void OnFirstIdListNull(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          TagInfo.TagID);
        FCount8 = (System.Int32) (61448 ^ __Global.G_SwSID);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Each entry SEQUENCE of the first ID list adds 1 to FCount9.
    /// </summary>
    protected internal void OnFirstIdListEntry(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        FCount9++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// INTEGER in an entry. A one-byte value is pushed as is, and any other length pushes 0. It
    /// also bumps FCount9, so a list of three one-value entries leaves FCount9 at 6.
    /// </summary>
    protected internal void OnFirstIdListValue(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        if (TagInfo.ContentSize == 1)
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              (System.Int64) FSource[((System.Int32) (TagInfo.ContentOffset))])
            ;
        else __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          0);
        FCount9++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// NULL as the second child of the first ID list. It pushes TagID and sets FCount10.
    /// </summary>
    protected internal void OnFirstIdListAltNull(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          TagInfo.TagID);
        FCount10 = (System.Int32) (44663 ^ __Global.G_SwSID);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// FCount11 counts entries and values of the alternate sequence in the first ID list, the same
    /// way FCount9 does for the first sequence.
    /// </summary>
    protected internal void OnFirstIdListAltEntry(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        FCount11++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    protected internal void OnFirstIdListAltValue(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        if (TagInfo.ContentSize == 1)
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              (System.Int64) FSource[((System.Int32) (TagInfo.ContentOffset))])
            ;
        else __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          0);
        FCount11++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Second ID list SEQUENCE. It mirrors the first, using FCount12 for the NULL flag, FCount13
    /// for the counts and its own XOR constant.
    /// </summary>
    protected internal void OnSecondIdListBlock(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          (System.UInt32) (TagInfo.TagID ^ 37153 ^ __Global.G_SwSID));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    protected internal void OnSecondIdListNull(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          TagInfo.TagID);
        FCount12 = (System.Int32) (32256 ^ __Global.G_SwSID);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Each entry SEQUENCE of the second ID list adds 1 to FCount13.
    /// </summary>
    protected internal void OnSecondIdListEntry(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        FCount13++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// INTEGER in an entry of the second ID list. It pushes a one-byte value or 0, and bumps
    /// FCount13.
    /// </summary>
    protected internal void OnSecondIdListValue(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        if (TagInfo.ContentSize == 1)
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              (System.Int64) FSource[((System.Int32) (TagInfo.ContentOffset))])
            ;
        else __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          0);
        FCount13++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// NULL as the second child of the second ID list. It pushes TagID and sets FCount14.
    /// </summary>
    protected internal void OnSecondIdListAltNull(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          TagInfo.TagID);
        FCount14 = (System.Int32) (13328 ^ __Global.G_SwSID);
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// FCount15 counts entries and values of the alternate sequence in the second ID list.
    /// </summary>
    protected internal void OnSecondIdListAltEntry(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        FCount15++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    protected internal void OnSecondIdListAltValue(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        if (TagInfo.ContentSize == 1)
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              (System.Int64) FSource[((System.Int32) (TagInfo.ContentOffset))])
            ;
        else __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          0);
        FCount15++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Extra SEQUENCE, the last block inside the restrictions block. It pushes its XOR-mixed tag
    /// ID.
    /// </summary>
    protected internal void OnExtraBlock(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          (System.UInt32) (TagInfo.TagID ^ 39863 ^ __Global.G_SwSID));
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// OCTET STRING in the extra block. It pushes its content bytes and counts into FCount16.
    /// </summary>
    protected internal void OnExtraData(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        __Global.SwSPushByteArray(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
          __Global.CloneArray(FSource, ((System.Int32) (TagInfo.ContentOffset)), 
          (System.Int32) TagInfo.ContentSize));
        FCount16++;
        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Called for any element whose path is not registered.
    /// </summary>
    protected internal void OnUnknownTag(System.Object Sender, TElASN1TagPath Path, 
      TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
    {
        // A constructed element pushes one entry, its Offset. A primitive one pushes two, TagID
        // then Size. The number of stack entries therefore depends on the input's shape.
        if (TagInfo.Constrained)
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              TagInfo.Offset);
        else 
        {
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              TagInfo.TagID);
            __Global.SwSPushInteger(((SBASN1Tree.TElASN1SmartStreamProcessor) (Sender)).UserData as System.Collections.ArrayList, 
              TagInfo.Size);
        }

        Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
    }

    /// <summary>
    /// Returns 7 when ProcessBuffer gives a positive result, 43 otherwise, and 20 if anything
    /// throws. The stack receives entries only on the paths that reach them before an exception.
    /// </summary>
    public override int Process(System.Collections.ArrayList Stack)
    {
        int Result;
        try
        {
            // All counters are cleared so that values from an earlier call on the same instance do
            // not leak into this one.
            FCount1 = 0;
            FCount2 = 0;
            FCount3 = 0;
            FCount4 = 0;
            FCount5 = 0;
            FCount6 = 0;
            FCount7 = 0;
            FCount8 = 0;
            FCount9 = 0;
            FCount10 = 0;
            FCount11 = 0;
            FCount12 = 0;
            FCount13 = 0;
            FCount14 = 0;
            FCount15 = 0;
            FCount16 = 0;
            SBASN1Tree.TElASN1SmartStreamProcessor ASN1SmartStreamProcessor_A;
            // A new processor per call. It is freed in the inner finally even when parsing throws.
            ASN1SmartStreamProcessor_A = new SBASN1Tree.TElASN1SmartStreamProcessor();
            try
            {
                // Each path is a colon-separated chain from the root down, one group per level. A
                // group starts with the tag byte (48 SEQUENCE, 2 INTEGER, 4 OCTET STRING, 5 NULL,
                // 12 UTF8String, 160/161 context [0]/[1]) and a constructed flag. The trailing
                // number pair is what separates otherwise equal siblings, such as the two OCTET
                // STRINGs below.
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnRoot));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:2,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnVersion));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:4,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstOctets));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:4,false,2,2", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondOctets));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,3,3", new SBASN1Tree.TSBASN1TagPathHandler(OnOwnerBlock));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,3,3:4,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnOwnerData));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,3,3:12,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnOwnerName));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4", new SBASN1Tree.TSBASN1TagPathHandler(OnRestrictionsBlock));
                // Everything from here down to the extra data path hangs under the fourth-level
                // "48,true,4,4" restrictions block. Changing that group moves the whole subtree.
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeSet));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0:48,true,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeList));
                // The range entry group ends in "0,15" rather than a single repeated number. The
                // value paths inside [0] and [1] end in "0,255", and the ID list values end in
                // "0,65535".
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0:48,true,0,0:48,true,0,15", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeEntry));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0:48,true,0,0:48,true,0,15:2,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeFirstValue));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0:48,true,0,0:48,true,0,15:5,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeFirstNull));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0:48,true,0,0:48,true,0,15:2,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeSecondValue));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0:48,true,0,0:48,true,0,15:5,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeSecondNull));
                // A range entry may hold either the [0]/[1] tagged form or the plain INTEGER/NULL
                // form above. Both are registered, so either layout is accepted.
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0:48,true,0,0:48,true,0,15:160,true,2,2", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeLowerTag));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0:48,true,0,0:48,true,0,15:160,true,2,2:2,false,0,255", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeLowerValue));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0:48,true,0,0:48,true,0,15:161,true,2,3", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeUpperTag));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,0,0:48,true,0,0:48,true,0,15:161,true,2,3:2,false,0,255", new SBASN1Tree.TSBASN1TagPathHandler(OnRangeUpperValue));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnKeyPairsBlock));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1:48,true,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstKeyPair));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1:48,true,0,0:4,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstKeyPairData));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1:48,true,0,0:5,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstKeyPairNull));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1:48,true,0,0:4,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstKeyPairAltData));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1:48,true,0,0:5,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstKeyPairAltNull));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1:48,true,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondKeyPair));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1:48,true,1,1:4,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondKeyPairData));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1:48,true,1,1:5,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondKeyPairNull));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1:48,true,1,1:4,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondKeyPairAltData));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,1,1:48,true,1,1:5,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondKeyPairAltNull));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,2,2", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstIdListBlock));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,2,2:5,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstIdListNull));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,2,2:48,true,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstIdListEntry));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,2,2:48,true,0,0:2,false,0,65535", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstIdListValue));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,2,2:5,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstIdListAltNull));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,2,2:48,true,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstIdListAltEntry));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,2,2:48,true,1,1:2,false,0,65535", new SBASN1Tree.TSBASN1TagPathHandler(OnFirstIdListAltValue));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,3,3", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondIdListBlock));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,3,3:5,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondIdListNull));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,3,3:48,true,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondIdListEntry));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,3,3:48,true,0,0:2,false,0,65535", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondIdListValue));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,3,3:5,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondIdListAltNull));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,3,3:48,true,1,1", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondIdListAltEntry));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,3,3:48,true,1,1:2,false,0,65535", new SBASN1Tree.TSBASN1TagPathHandler(OnSecondIdListAltValue));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,4,4", new SBASN1Tree.TSBASN1TagPathHandler(OnExtraBlock));
                ASN1SmartStreamProcessor_A.AddKnownPath("48,true,0,0:48,true,4,4:48,true,4,4:4,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(OnExtraData));
                // Paths not listed above reach OnUnknownTag through OnUnknownPath instead of being
                // skipped silently.
                ASN1SmartStreamProcessor_A.OnUnknownPath += new SBASN1Tree.TSBASN1TagPathHandler(OnUnknownTag);
                ASN1SmartStreamProcessor_A.TolerateUnknownPaths = true;
                // Pops the input before anything is pushed, so the buffer must be the top stack
                // entry when Process is called.
                FSource = __Global.SwSPopByteArray(Stack);
                // Must be set before ProcessBuffer, because every handler finds the stack only
                // through the Sender's UserData.
                ASN1SmartStreamProcessor_A.UserData = Stack;
                // The tick count is pushed ahead of all handler output, so it sits below
                // everything parsing adds.
                __Global.SwSPushInteger(Stack, __Global.GetTickCount());
                // A null FSource is passed with length 0 instead of reading Length from it.
                Result = ASN1SmartStreamProcessor_A.ProcessBuffer(FSource, 0, 
                  (FSource == null)?0:((System.Array) (FSource)).Length, true);
                // The counters go on in numeric order after all handler output, so FCount16 ends
                // just below the checksum.
                __Global.SwSPushInteger(Stack, FCount1);
                __Global.SwSPushInteger(Stack, FCount2);
                __Global.SwSPushInteger(Stack, FCount3);
                __Global.SwSPushInteger(Stack, FCount4);
                __Global.SwSPushInteger(Stack, FCount5);
                __Global.SwSPushInteger(Stack, FCount6);
                __Global.SwSPushInteger(Stack, FCount7);
                __Global.SwSPushInteger(Stack, FCount8);
                __Global.SwSPushInteger(Stack, FCount9);
                __Global.SwSPushInteger(Stack, FCount10);
                __Global.SwSPushInteger(Stack, FCount11);
                __Global.SwSPushInteger(Stack, FCount12);
                __Global.SwSPushInteger(Stack, FCount13);
                __Global.SwSPushInteger(Stack, FCount14);
                __Global.SwSPushInteger(Stack, FCount15);
                __Global.SwSPushInteger(Stack, FCount16);
                // The checksum is pushed last, on top of the stack. It is computed before the
                // finally block releases FSource.
                __Global.SwSPushByteArray(Stack, __Global.SwSCalculateInnerChecksum(FSource, FLN));
                // Collapses the parser's result into one of two fixed codes. Callers see 7 or 43,
                // never the raw value.
                if (Result > 0)
                    Result = 7;
                else Result = 43;
            }
            finally
            {
                // FreeAndNil takes a ref object, so the processor goes through a temporary and the
                // nulled value is copied back.
                System.Object __TempObj0 = ASN1SmartStreamProcessor_A;
                __Global.FreeAndNil(ref __TempObj0);
                ASN1SmartStreamProcessor_A = (SBASN1Tree.TElASN1SmartStreamProcessor)__TempObj0;
                // Released here even on failure, so FSource must not be read after Process
                // returns.
                __Global.ReleaseArray(ref FSource);
            }

        }
        catch (System.Exception)
        {
            // Any exception, including one from the inner finally, gives 20. Entries pushed before
            // the throw stay on the stack.
            Result = 20;
        }

        return Result;
    }

    /// <summary>
    /// Returns the shared MetaClass instance, not a new one per call.
    /// </summary>
    public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    /// <summary>
    /// Factory descriptor for this unit. Callers holding only the base MetaClass can learn the
    /// concrete type and create instances.
    /// </summary>
    public new class MetaClass : TElSwSBaseProcessingUnit.MetaClass
    {
        /// <summary>
        /// Created once in the static constructor and returned by both Instance and GetMetaClass.
        /// </summary>
        internal static readonly MetaClass fInstance;
        public MetaClass() : base()
        {
        }

        public static MetaClass Instance
        {
            get
            {
                return fInstance;
            }
        
        }
        /// <summary>
        /// Reports the concrete unit type this metaclass produces.
        /// </summary>
        public override System.Type ActualType
        {
            get
            {
                return typeof(SB_SWS_C_B036E51A);
            }
        
        }
        /// <summary>
        /// Runs before the first use of MetaClass, so fInstance is set by the time Instance or
        /// GetMetaClass is read.
        /// </summary>
        static MetaClass()
        {
            fInstance = new MetaClass();
        }

        /// <summary>
        /// Each call builds a fresh unit with its own FSource, counters and FLN, so separate units
        /// do not share parse state.
        /// </summary>
        public override System.Object @new()
        {
            return new SB_SWS_C_B036E51A();
        }

    } // !MetaClass

}
} // !SBUtils
