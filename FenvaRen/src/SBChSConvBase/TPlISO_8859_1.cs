/*
 * Registers ISO-8859-1 as a named charset built on the ASCII converter and adds two threading
 * helpers: a lock object based on Monitor, and a background thread that keeps invoking subscribed
 * handlers. Activate starts the collector thread. Dispose stops it and waits for it, and TimeOut
 * restarts it when the timeout shrinks.
 */
using System;
using System.Collections.Generic;

namespace SBChSConvBase
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlISO_8859_1 : TPlASCII
	{
		/// <summary>
		/// Runs when the type is first used. Reading MetaClass.Instance first runs that class's
		/// static constructor, so the singleton registered is never null.
		/// </summary>
		static TPlISO_8859_1()
		{
			__Global.RegisterCharset(MetaClass.Instance);
		}

		/// <summary>
		/// Comma-separated names under which this charset is known.
		/// </summary>
		protected internal override string GetAliases()
		{
			return
				"iso-8859-1,CP819,IBM819,iso_8859-1,iso_8859-1:1987," +
				"iso8859-1,iso-ir-100,latin1,l1,csISOLatin1," +
				"x-ansi,28591";
		}

		public override string GetCategory()
		{
			return "Western European";
		}

		public override string GetDescription()
		{
			return "Western European (ISO-8859-1)";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlISO_8859_1()
			: base()
		{
		}

		public TPlISO_8859_1(int Shift)
			: base(Shift)
		{
		}

		public TPlISO_8859_1(bool NoInit)
			: base(NoInit)
		{
		}

		public new class MetaClass : TPlASCII.MetaClass
		{
			internal static readonly MetaClass fInstance;
			public MetaClass()
				: base()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TPlISO_8859_1);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlISO_8859_1();
			}

			public override object @new(int Shift)
			{
				return new TPlISO_8859_1(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlISO_8859_1(NoInit);
			}
		}
	}

}

namespace SBChSConvBase
{

	/// <summary>
	/// Locks through Monitor on the instance itself. Enter and Leave must be paired on the same
	/// thread, and that thread may enter again while holding the lock.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TCriticalSection
	{
		public TCriticalSection()
			: base()
		{
		}

		public void Enter()
		{
			System.Threading.Monitor.Enter(this);
		}

		public void Leave()
		{
			System.Threading.Monitor.Exit(this);
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TResourceGarbageCollector : IDisposable
	{
		protected System.DateTime fZeroSystemTime;
		protected TOnResourceGarbageCollector fOnResourceGarbageCollector;
		protected System.Threading.Thread fGarbageThread;
		protected uint fTimeout;
		protected bool fTerminated;

		/// <summary>
		/// Calls each handler with the collector as its argument, repeating until fTerminated is
		/// set and checking the flag between handlers. An exception ends the thread only if
		/// DefaultExceptionHandler returns true; otherwise the loop goes on.
		/// </summary>
		protected void ThreadProc()
		{
			while (true)
			{
				if (fTerminated)
				{
					break;
				}
				try
				{
					Delegate[] handlers = fOnResourceGarbageCollector.GetInvocationList();
					int count = 0;
					if (handlers != null)
					{
						count = handlers.Length;
					}
					for (int index = 0; index < count; index++)
					{
						handlers[index].DynamicInvoke(new object[] { this });
						if (fTerminated)
						{
							break;
						}
					}
				}
				catch (System.Exception ex)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(ex))
					{
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Sets the stop flag and resumes a suspended thread so it can see the flag. It then waits
		/// for the thread to end and clears both the thread and the flag, so Activate can start a
		/// fresh thread.
		/// </summary>
		public void Dispose()
		{
			if (fGarbageThread != null)
			{
				fTerminated = true;
				if (fGarbageThread.IsAlive)
				{
					if ((fGarbageThread.ThreadState & System.Threading.ThreadState.Suspended) != 0)
					{
						fGarbageThread.Resume();
					}
					fGarbageThread.Join();
				}
				object thread = fGarbageThread;
				SBUtils.__Global.FreeAndNil(ref thread);
				fGarbageThread = (System.Threading.Thread)thread;
				fTerminated = false;
			}
		}

		public TResourceGarbageCollector()
			: base()
		{
			fTimeout = 1020000;
			fZeroSystemTime = System.DateTime.Now;
		}

		/// <summary>
		/// Does nothing while the timeout is 0. Otherwise it starts a worker at lowest priority, or
		/// resumes a suspended one.
		/// </summary>
		public void Activate()
		{
			if (fTimeout <= 0)
			{
				return;
			}
			if (fGarbageThread == null)
			{
				fGarbageThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.ThreadProc));
				fGarbageThread.Priority = System.Threading.ThreadPriority.Lowest;
				fGarbageThread.Start();
			}
			else
			{
				if ((fGarbageThread.ThreadState & System.Threading.ThreadState.Suspended) != 0)
				{
					fGarbageThread.Resume();
				}
			}
		}

		public event TOnResourceGarbageCollector OnResourceGarbageCollector
		{
			add
			{
				fOnResourceGarbageCollector = Delegate.Combine(fOnResourceGarbageCollector, value) as TOnResourceGarbageCollector;
			}

			remove
			{
				fOnResourceGarbageCollector = Delegate.Remove(fOnResourceGarbageCollector, value) as TOnResourceGarbageCollector;
			}
		}

		public uint TimeOut
		{
			get
			{
				return fTimeout;
			}
			// A value of 0 stops the thread, and a smaller value restarts it, for example going
			// from 1020000 to 60000. A larger value, or no thread, only stores the value.
			set
			{
				uint oldTimeout = fTimeout;
				fTimeout = value;
				if (fGarbageThread != null)
				{
					if (fTimeout == 0)
					{
						Dispose();
					}
					else if (fTimeout < oldTimeout)
					{
						Dispose();
						Activate();
					}
				}
			}
		}
	}

}
