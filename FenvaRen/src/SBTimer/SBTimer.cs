/*
 * Runs a periodic callback on a dedicated low-priority background thread. TTimerThread loops in
 * Execute, waiting on an AutoResetEvent for Interval milliseconds, and raises its timer event when
 * a wait times out while the timer is still enabled; signalling the event ends a wait early
 * without a tick. TElTimer owns at most one TTimerThread, creates and starts it lazily on enable,
 * and forwards its ticks to its own OnTimer subscribers. Access to that thread object is guarded
 * by a shared read/write resource. With RecreateThreads set, disabling asks the worker to stop and
 * drops the reference, so the next enable starts a new thread.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using SBUtils;
using SBSharedResource;

namespace SBTimer
{
	[ToolboxItem(false)]
	[ComVisible(true)]
	public class TTimerThread : TSBDisposableBase
	{
		internal Thread FThread;
		internal AutoResetEvent FEvent;
		internal TNotifyEvent FOnTimer;
		internal TNotifyEvent FOnFinish;
		internal int FInterval;
		internal bool FTerminate;
		internal bool FEnabled;
		protected void DoTimer()
		{
			// Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
			// between the check and the call.
			TNotifyEvent handler = FOnTimer;
			if (handler != null)
				handler(this);
		}

		protected void SetInterval(int Interval)
		{
			FInterval = Interval;
		}

		protected void SetEnabled(bool Value)
		{
			// Disabling a running timer signals the event so a pending wait returns true and no
			// tick fires; enabling resets it so a leftover signal cannot cut the first wait short.
			if (!Value && FEnabled)
				FEvent.Set();

			if (Value)
				FEvent.Reset();

			FEnabled = Value;
		}

		protected bool GetEnabled()
		{
			return FEnabled;
		}

		public TTimerThread() : base()
		{
			// Created signalled, so the first wait would return at once without a tick unless the
			// event is reset first, as SetEnabled(true) does.
			FEvent = new AutoResetEvent(true);
			FInterval = 1000;
			FTerminate = false;
			FEnabled = false;
		}
		public override void Destroy()
		{
			FEnabled = false;
			base.Destroy();
			object tmpO = FEvent;
			SBUtils.__Global.FreeAndNil(ref tmpO);
			FEvent = (AutoResetEvent)tmpO;
		}
		
		/// <summary>
		/// Thread body, which checks TerminateNow on every pass. While disabled it sleeps 500 ms
		/// between checks, so an enable or a termination may take up to half a second to be seen.
		/// While enabled, each timed-out wait fires DoTimer; with Interval 1000 that is about once
		/// a second plus handler time. OnFinish runs on this worker thread.
		/// </summary>
		public void Execute()
		{
			while (true)
			{
				if (TerminateNow)
					break;
				
				if (FEnabled)
				{
					if (!TerminateNow)
					{
						// FEnabled is checked again after the wait so that disabling during the
						// wait suppresses the tick.
						if (!FEvent.WaitOne(FInterval, false) && FEnabled)
							DoTimer();
					}
					else
						break;
				}
				else
					Thread.Sleep(500);
			}
			
			if (FOnFinish != null)
				FOnFinish(this);
		}
		
		// Events & Properties
		public event TNotifyEvent OnTimer
		{
			add { FOnTimer = Delegate.Combine(FOnTimer, value) as TNotifyEvent; }
			remove { FOnTimer = Delegate.Remove(FOnTimer, value) as TNotifyEvent; }
		}

		public event TNotifyEvent OnFinish
		{
			add { FOnFinish = Delegate.Combine(FOnFinish, value) as TNotifyEvent; }
			remove { FOnFinish = Delegate.Remove(FOnFinish, value) as TNotifyEvent; }
		}
		
		public int Interval
		{
			get
			{
				return FInterval;
			}
			set
			{
				SetInterval(value);
			}
		}

		public bool TerminateNow
		{
			get
			{
				return FTerminate;
			}
			set
			{
				FTerminate = value;
			}
		}

		public Thread Thread
		{
			get
			{
				return FThread;
			}
			set
			{
				FThread = value;
			}
		}
		
		public bool Enabled
		{
			get
			{
				return GetEnabled();
			}
			set
			{
				SetEnabled(value);
			}
		}
	}		
	
	[ComVisible(true)]
	public class TElTimer : TSBControlBase
	{
		protected internal TNotifyEvent FOnTimer;
		protected internal int FInterval;
		protected internal TTimerThread FTimerThread;
		protected internal bool FRecreateThreads;
		protected internal TElSharedResource FTimerThreadCS;
		
		protected internal void SetInterval(int Value)
		{
			if (Value != FInterval)
			{
				FInterval = Value;
				FTimerThreadCS.WaitToWrite();
				try
				{
					if (FTimerThread != null)
						FTimerThread.Interval = Value;
				}
				finally
				{
					FTimerThreadCS.Done();
				}
			}
		}

		protected internal bool GetEnabled()
		{
			FTimerThreadCS.WaitToRead();
			try
			{
				if (FTimerThread != null)
					return FTimerThread.Enabled;
				else
					return false;
			}
			finally
			{
				FTimerThreadCS.Done();
			}
		}

		protected internal void SetEnabled(bool Value)
		{
			if (Value)
			{
				// Creates and starts the worker under its own lock; turning it on is a separate
				// locked step.
				CreateTimerIfNeeded();
				FTimerThreadCS.WaitToWrite();
				try
				{
					FTimerThread.Enabled = true;
				}
				finally
				{
					FTimerThreadCS.Done();
				}
			}
			else
			{
				FTimerThreadCS.WaitToWrite();
				try
				{
					if (FTimerThread != null)
					{
						FTimerThread.Enabled = false;
						// With RecreateThreads (true by default) the worker is terminated;
						// otherwise it stays alive in its sleep loop for reuse.
						if (FRecreateThreads)
						{
							KillTimer();
						}
					}
				}
				finally
				{
					FTimerThreadCS.Done();
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread and re-raises the tick with this control as sender.
		/// </summary>
		protected internal void HandleTimerEvent(object Sender)
		{
			if (FOnTimer != null)
				FOnTimer(this);
		}

		protected internal void CreateTimerIfNeeded()
		{
			FTimerThreadCS.WaitToWrite();
			try
			{
				if (FTimerThread == null)
				{
					FTimerThread = new TTimerThread();
					// Starts disabled, so the loop sits in its sleep branch until enabled.
					FTimerThread.Enabled = false;
					FTimerThread.FThread = new Thread(new ThreadStart(FTimerThread.Execute));
					FTimerThread.FThread.Priority = ThreadPriority.Lowest;
					// A zero Interval keeps the worker's 1000 ms default.
					if (FInterval != 0)
						FTimerThread.Interval = FInterval;
					FTimerThread.OnTimer += this.HandleTimerEvent;
					FTimerThread.FThread.Start();
				}
			}
			finally
			{
				FTimerThreadCS.Done();
			}
		}

		protected internal void KillTimer()
		{
			FTimerThreadCS.WaitToWrite();
			try
			{
				if (FTimerThread != null)
				{
					// The handler is detached first so no more ticks reach this control. The
					// worker leaves its loop on its next check, and it is not joined.
					FTimerThread.FOnTimer = null;
					FTimerThread.TerminateNow = true;
					FTimerThread = null;
				}
			}
			finally
			{
				FTimerThreadCS.Done();
			}
		}

		public TElTimer() : base()
		{
			FInterval = 1000;
			FRecreateThreads = true;
			FTimerThread = null;
			FTimerThreadCS = new TElSharedResource();
		}
		
		public override void Destroy()
		{
			// The worker is stopped before the lock is freed, because KillTimer needs that lock.
			if (FTimerThread != null)
				KillTimer();
			object tmpO = FTimerThreadCS;
			SBUtils.__Global.FreeAndNil(ref tmpO);
			FTimerThreadCS = (TElSharedResource)tmpO;
			base.Destroy();
		}
		
		public int Interval
		{
			get
			{
				return FInterval;
			}
			set
			{
				SetInterval(value);
			}
		}
		
		public bool Enabled
		{
			get
			{
				return GetEnabled();
			}
			set
			{
				SetEnabled(value);
			}
		}

		public bool RecreateThreads
		{
			get
			{
				return FRecreateThreads;
			}
			set
			{
				FRecreateThreads = value;
			}
		}

		// Events & Properties
		public event TNotifyEvent OnTimer
		{
			add { FOnTimer = Delegate.Combine(FOnTimer, value) as TNotifyEvent; }
			remove { FOnTimer = Delegate.Remove(FOnTimer, value) as TNotifyEvent; }
		}
	}		
}
