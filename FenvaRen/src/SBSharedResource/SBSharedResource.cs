/*
 * Provides two thread-coordination objects: TElSemaphore, a counting semaphore built from a lock
 * object, a manual-reset event and a counter, and TElSharedResource, a reader/writer lock that can
 * be switched off through Enabled. WaitToRead or WaitToWrite must be followed by Done on the same
 * thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

namespace SBSharedResource
{
	using SBUtils;

	/// <summary>
	/// SharedResource unit for SecureBlackbox.
	/// </summary>
	[ComVisible(true)]
	public class __Global
	{
	} /* class __Global */


	[ComVisible(true)]
	public class Unit : __Global
	{
	} /* class Unit */

	[ComVisible(true)]
	public class TElSemaphore : TSBDisposableBase
	{
		private Object FCS;
		private ManualResetEvent FEvent;
		private int FCount;

		public TElSemaphore()
		{
			FCS = new Object();
			FEvent = new ManualResetEvent(false);
			FCount = 0;
		}

		
		/// <summary>
		/// The temporary Object is needed because FreeAndNil takes a ref Object, and a typed field
		/// cannot be passed there.
		/// </summary>
		public override void Destroy()
		{
			Object tmp1 = FEvent;
			SBUtils.__Global.FreeAndNil(ref tmp1);
			FEvent = (ManualResetEvent)tmp1;
			SBUtils.__Global.FreeAndNil(ref FCS);
			base.Destroy();
		}

		/// <summary>
		/// The event is manual-reset, so one Set can wake several waiters; each rechecks FCount
		/// under the lock, and only those that find it positive take a unit. With FCount 1 and two
		/// waiters, the first drops it to 0 and resets the event, while the second loops back to
		/// WaitOne.
		/// </summary>
		public void Wait()
		{
			while (true)
			{
				FEvent.WaitOne();
				Monitor.Enter(FCS);
				try
				{
					if (FCount > 0)
					{
						FCount--;
						if (FCount == 0)
							FEvent.Reset();
						break;
					}
				}
				finally
				{
					Monitor.Exit(FCS);
				}
			}
		}

		public void Release(Int32 Count)
		{
			Monitor.Enter(FCS);
			try
			{
				FCount += Count;
				if (FCount > 0)
					FEvent.Set();
			}
			finally
			{
				Monitor.Exit(FCS);
			}

		}

		public int Count
		{ get 
		  {
			  return FCount;
		  } 
		}
	}

	[ComVisible(true)]
	public class TElSharedResource : TSBDisposableBase
	{
		public TElSharedResource()
		{
			FSynchronizer = new ReaderWriterLock();
			FEnabled = true;
		}

		public override void Destroy()
		{
			Object tmp1 = FSynchronizer;
			SBUtils.__Global.FreeAndNil(ref tmp1);
			FSynchronizer = (ReaderWriterLock)tmp1;
			base.Destroy();
		}

		public void WaitToRead()
		{
			if (!Enabled)
				return;
			FSynchronizer.AcquireReaderLock(int.MaxValue);
			// FAction records the mode last taken, so Done knows which lock to release.
			FAction = 1;
		}

		public void WaitToWrite()
		{
			if (!Enabled)
				return;
			try
			{
				FSynchronizer.AcquireWriterLock(int.MaxValue);
			}
			catch (OutOfMemoryException)
			{
				Thread.CurrentThread.Abort();
			}
			catch (Exception )
			{
				throw;
			}
			FAction = 2;
		}

		private int FAction;
		private bool FEnabled;
		private ReaderWriterLock FSynchronizer;
		
		/// <summary>
		/// Enabled must have the same value here as at the wait, otherwise the lock stays held.
		/// </summary>
		public void Done()
		{
			if (!Enabled)
				return;
			if (FAction == 1)
				FSynchronizer.ReleaseReaderLock();
			else if (FAction == 2)
				FSynchronizer.ReleaseWriterLock();
		}

		public bool Enabled
		{
			get
			{
				return FEnabled;
			}
			set
			{
				FEnabled = value;
			}
		}
	} /* class TElSharedResource */
}
