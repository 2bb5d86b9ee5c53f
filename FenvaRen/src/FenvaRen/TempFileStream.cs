using System.IO;

namespace FenvaRen
{
    /// <summary>
    /// A stream over a new file in the temp folder, deleted when the stream is closed. ObjName is
    /// the name the content goes by, e.g. its entry in an archive.
    /// </summary>
    public class TempFileStream : FileStream
    {
        public TempFileStream(string strObjName, FileShare share, int bufferSize)
            : base(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, share, bufferSize, FileOptions.DeleteOnClose)
        {
            ObjName = strObjName;
        }

        public string ObjName { get; private set; }
    }
}
