namespace SBLzmaCommon
{
	using System;
	using System.Runtime.InteropServices;
	using SBThreading;
	
	/// <summary>
	/// Thread that runs one supplied function with one parameter object, for the multithreaded
	/// match finder.
	/// </summary>
	[ComVisible(true)]
	public class TElLZFindThread : TElThread
	{
		
		// === Class Variable Declarations ===
		
		private object FParams;
		private THREAD_FUNC_TYPE FThreadFunc;
		
		// === Constructor Declaration ===
		
		public TElLZFindThread(THREAD_FUNC_TYPE ThreadFunc, object Params1, bool CreateSuspended) : base(true)
		{
			// The base is created suspended and the thread started only here, after the function
			// and its parameter are stored, so Execute sees them even when CreateSuspended is false.
			FThreadFunc = ThreadFunc;
			FParams = Params1;
			if (!CreateSuspended)
				Resume();
		}
		
		// === Method Declaration ===
		
		protected override void Execute()
		{
			// A null function here throws on the worker thread.
			FThreadFunc(FParams);
		}

		// === Method Declaration ===

		public override TElThread.MetaClass GetMetaClass()
		{
			// Returns the shared singleton rather than a new descriptor.
			return TElLZFindThread.MetaClass.fInstance;
		}
		
		/// <summary>
		/// Type descriptor used to build this thread kind through a factory call.
		/// </summary>
		public class MetaClass : TElThread.MetaClass
		{
			
			// === Class Variable Declarations ===
			
			internal static readonly TElLZFindThread.MetaClass fInstance = null;
			
			// === Method Declaration ===
			
			public object @new(THREAD_FUNC_TYPE ThreadFunc, object Params1, bool CreateSuspended)
			{
				// Has the same effect as calling the public constructor directly.
				return new TElLZFindThread(ThreadFunc, Params1, CreateSuspended);
			}
			
			public MetaClass()
			{
			}
			
			// === Property Declaration : Instance ===
			
			public static TElLZFindThread.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			// === Property Declaration : ActualType ===
			
			public override Type ActualType
			{
				get
				{
					return typeof(TElLZFindThread);
				}
			}
			
			// === Class Constructor Declaration ===
			
			static MetaClass()
			{
				// The singleton is created once, in the static constructor, before Instance is
				// first read.
				fInstance = new TElLZFindThread.MetaClass();
			}
		}
	}
	
}
