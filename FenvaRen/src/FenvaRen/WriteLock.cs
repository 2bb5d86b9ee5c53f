using System;

namespace FenvaRen
{
    /// <summary>
    /// Holds a store's write lock until disposed; disposing saves the document if it was changed.
    /// </summary>
    internal class WriteLock : IDisposable
    {
        private ReaderWriterManager m_Rwm;

        public WriteLock(ReaderWriterManager rwm)
        {
            rwm.Lock(LockState.WriteLocked);
            m_Rwm = rwm;
        }

        public void Dispose()
        {
            ReaderWriterManager rwm = m_Rwm;
            m_Rwm = null;
            if (rwm != null)
                rwm.Unlock(LockState.WriteLocked);
        }
    }
}
