using System;
using System.Collections.Generic;

namespace FenvaRen
{
    /// <summary>
    /// TempFileStreams that are closed, and so deleted, together.
    /// </summary>
    public class TempFileStreamList : List<TempFileStream>, IDisposable
    {
        public void Dispose()
        {
            foreach (TempFileStream stream in this)
                stream.Dispose();
            Clear();
        }
    }
}
