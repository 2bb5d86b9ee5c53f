using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

namespace SBThreading
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Blocks only the calling thread for the given time.
		/// </summary>
		public static void Sleep(Int32 Milliseconds)
		{
			Thread.Sleep(Milliseconds);
		}
	} /* class __Global */


	[ComVisible(true)]
	public class Unit : __Global
	{
	} /* class Unit */

	/// <summary>
	/// Implements a workitem scheduled for execution on its own thread
	/// </summary>
	[ComVisible(true)]
	public class TElThread
	{
		private bool FFreeOnTerminate;
		private volatile bool FExecuted;
		private volatile bool FTerminated;
		private Thread FThread;
		private ThreadPriority FPriority;


		/// <summary>
		/// Executes underlying method
		/// </summary>
		private void ThreadFunc()
		{
			// FExecuted is set before Execute runs, so it reads true even when Execute throws.
			try
			{
				if (!Terminated) {
					try
					{
						FExecuted = true;
						Execute();
					}
					catch (Exception E)
					{
						// An exception is rethrown only when the default handler returns true;
						// otherwise it is swallowed and the thread still reaches Abort.
						if (SBUtils.__Global.DefaultExceptionHandler(E))
							throw;
					}
				}
				FThread.Abort();
			}
			finally
			{
			}
		}

		private void SetPriority(ThreadPriority Value)
		{
			// Before the thread exists, the priority is only stored in FPriority.
			if (FThread != null)
				FThread.Priority = Value;
			
			FPriority = Value;

		}

		protected bool GetTerminated()
		{
			bool Result = FTerminated;
			// Also reports true once the underlying thread has been aborted or an abort is
			// pending, even if Terminate was never called.
			if (!Result)
				Result = FThread.ThreadState == System.Threading.ThreadState.Aborted || FThread.ThreadState == System.Threading.ThreadState.AbortRequested;
			return Result;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TElThread"/> class.
		/// </summary>
		/// <param name="CreateSuspended">if set to <c>true</c>, the thread execution will be suspended.</param>
		public TElThread(bool CreateSuspended)
		{
			FTerminated = false;
			FExecuted = false;
			FPriority = ThreadPriority.Normal;
			FThread = new Thread(new ThreadStart(ThreadFunc));
			// With CreateSuspended false the thread starts immediately, and ThreadFunc may run
			// Execute at once.
			if (!CreateSuspended)
				FThread.Start();
		}

		public void Resume()
		{
			// A suspended-created thread has never started, so it needs Start; Thread.Resume
			// applies only to a thread already running.
			if (FThread.ThreadState == System.Threading.ThreadState.Unstarted)
			{
				FThread.Start();
			}
			else
			{
				FThread.Resume();
			}
		}

		public void Terminate()
		{
			// Only sets a flag; Execute must poll Terminated to stop early.
			FTerminated = true;
		}

		public class MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();
		    
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
		    
			public virtual System.Type ActualType
			{
				get
				{
					return typeof(TElThread);
				}
			}
			public virtual object @new(bool CreateSuspended) { return new TElThread(CreateSuspended);}
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		/// <summary>
		/// Waits for execution to complete
		/// </summary>
		public void WaitFor()
		{
			FThread.Join();
		}

		/// <summary>
		/// Gets or sets a value indicating whether the thread should be destroyed automatically after execution is complete.
		/// </summary>
		/// <value><c>true</c> if the thread should be destroyed automatically after execution is complete.</value>
		public bool FreeOnTerminate
		{
			get
			{
				return FFreeOnTerminate;
			}
			set
			{
				FFreeOnTerminate = value;
			}
		}

		public bool Terminated
		{ get 
		  {
			  return GetTerminated();
		  } 
		 }

		public ThreadPriority Priority 
		{ get 
		  {
			  return FPriority;
		  } 
		  set 
		  {
			  SetPriority(value);
		  }
		}


		public bool Executed
		{ get 
		  {
			  return FExecuted;
		  } 
		}

		/// <summary>
		/// Performs underlying work item execution
		/// </summary>
		protected virtual void Execute()
		{
		}

		/// <summary>
		/// Runs the method directly on the calling thread.
		/// </summary>
		protected void Synchronize(TThreadMethod AMethod)
		{
			AMethod();
		}

	} /* class TElThread */

	[ComVisible(true)]
	public class TElCriticalSection
	{
		object FObj;

		public TElCriticalSection() 
		{
			FObj = new Object();
		}

		/// <summary>
		/// Acquire and Release must be paired on the same thread; Monitor.Exit throws
		/// SynchronizationLockException otherwise.
		/// </summary>
		public void Acquire()
		{
			Monitor.Enter(FObj);
		}
		
		public void Release()
		{
			Monitor.Exit(FObj);
		}
	}
}
