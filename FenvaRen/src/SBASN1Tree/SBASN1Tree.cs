/*
 * COM-visible enums and delegates for an ASN.1 stream processor. Data can come from a buffer,
 * stream, virtual source or reference. Handlers are called at tag begin (can skip), for each data
 * chunk (can skip the rest), at tag end, and for tag paths, where they set a TSBASN1TagPathAction.
 * Virtual sources fill data on request.
 */
using System.Runtime.InteropServices;

namespace SBASN1Tree
{
    [ComVisible(true)]
    public enum TSBASN1DataSourceType
    {
        dstBuffer = 0,
        dstStream = 1,
        dstVirtual = 2,
        dstReference = 3
    }

    [ComVisible(true)]
    public enum TSBASN1DisplayFormat
    {
        adfDefault = 0
    }

    [ComVisible(true)]
    public enum TSBASN1StreamAccess
    {
        saStoreStream = 0
    }

    [ComVisible(true)]
    public delegate void TSBASN1StreamProcessorTagBeginEvent(object Sender, TElASN1TagInfo TagInfo, ref bool Skip);

    [ComVisible(true)]
    public delegate void TSBASN1StreamProcessorTagDataEvent(object Sender, TElASN1TagInfo TagInfo, byte[] Buffer, int StartIndex, int Count, ref bool SkipRest);

    [ComVisible(true)]
    public delegate void TSBASN1StreamProcessorTagEndEvent(object Sender, TElASN1TagInfo TagInfo);

    [ComVisible(true)]
    public enum TSBASN1TagPathAction
    {
        /// <summary>
        /// tpaContinue is 0, so an Action the handler leaves unchanged from default means continue.
        /// </summary>
        tpaContinue = 0,
        tpaSkip = 1,
        tpaTerminate = 2
    }

    [ComVisible(true)]
    public delegate void TSBASN1TagPathHandler(object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action);

    /// <summary>
    /// StartIndex is a long, so a virtual source may exceed the int range, while each request
    /// writes at most MaxSize bytes from Offset and reports the count in Read.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBASN1VirtualDataNeededEvent(object Sender, long StartIndex, byte[] Buffer, int Offset, int MaxSize, ref int Read);
}
