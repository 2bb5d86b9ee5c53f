/*
 * COM-visible delegate types for ASN.1 parsing callbacks. The event delegates report tag headers,
 * tags and data chunks, or ask for reads and skips. Their ref parameters are the way a handler
 * answers the caller: whether to return data, skip the rest, how many bytes were read, how many to
 * skip, or whether a tag is valid. The asn1t delegates take byte arrays for reading, writing and
 * per-tag callbacks.
 */
using System.Runtime.InteropServices;

namespace SBASN1
{
    [ComVisible(true)]
    public delegate void TSBASN1DataAvailableEvent(object Sender, byte TagID, long DataLen, ref bool ReturnData, ref object UserData);

    [ComVisible(true)]
    public delegate void TSBASN1DataCompletedEvent(object Sender, object UserData);

    /// <summary>
    /// The handler should use only Buffer from StartIndex for Count bytes, not the whole array.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBASN1DataEvent(object Sender, object UserData, byte[] Buffer, int StartIndex, int Count, ref bool SkipRest);

    [ComVisible(true)]
    public delegate void TSBASN1ReadEvent(object Sender, byte[] Buffer, ref int Size);

    [ComVisible(true)]
    public delegate void TSBASN1SkipEvent(object Sender, ref long Count);

    [ComVisible(true)]
    public delegate void TSBASN1TagEvent(object Sender, short TagType, bool TagConstrained, uint Tag, long Size, byte[] Data, int BitRest, ref bool Valid);

    [ComVisible(true)]
    public delegate void TSBASN1TagHeaderEvent(object Sender, byte TagID, long TagLen, int HeaderLen, bool UndefLen);

    [ComVisible(true)]
    public delegate bool asn1tCallBackFunc(byte[] Stream, short TagType, bool TagConstrained, byte[] Tag, int TagSize, int Size, byte[] Data, int BitRest);

    [ComVisible(true)]
    public delegate int asn1tReadFunc(byte[] Stream, byte[] Data, int Size);

    /// <summary>
    /// FromIndex is optional with a default of 0, so invocations may omit it.
    /// </summary>
    [ComVisible(true)]
    public delegate void asn1tWriteFunc(byte[] Stream, byte[] Data, int Size, int FromIndex = 0);
}
