/*
 * Enters the manager's read lock when built and leaves it on Dispose, for use in a using block.
 */
using System;

namespace FenvaRen
{
    /// <summary>
    /// Holds a store's read lock until disposed.
    /// </summary>
    internal class ReadLock : IDisposable
    {
        private ReaderWriterManager m_Rwm;

        public ReadLock(ReaderWriterManager rwm)
        {
            rwm.Lock(LockState.ReadLocked);
            m_Rwm = rwm;
        }

        public void Dispose()
        {
            if (m_Rwm != null)
                m_Rwm.Unlock(LockState.ReadLocked);
            // Clearing the field makes a second Dispose do nothing.
            m_Rwm = null;
        }
    }
}
