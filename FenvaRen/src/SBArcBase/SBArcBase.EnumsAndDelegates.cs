/*
 * Archive read and write callbacks plus a replace mode for existing files.
 */
using System.Runtime.InteropServices;

namespace SBArcBase
{
    /// <summary>
    /// Buffer is passed by ref so a handler may supply a different array; Written and Last report
    /// what it filled.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBArcReadEvent(object Sender, ref byte[] Buffer, int Index, ref int Written, ref bool Last);

    [ComVisible(true)]
    public enum TSBArcReplaceMode
    {
        armAlways = 0,
        armNever = 1,
        armNewer = 2,
        armReportError = 3
    }

    /// <summary>
    /// The handler receives Size bytes from Index in Buffer.
    /// </summary>
    [ComVisible(true)]
    public delegate void TSBArcWriteEvent(object Sender, byte[] Buffer, int Index, int Size);
}
