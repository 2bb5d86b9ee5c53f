/*
 * Runs one public key operation of an owning TElPublicKeyCrypto on a separate thread. The owner
 * constructor creates it suspended, so the operation, stream mode, streams and counts can be set
 * through the properties before it runs. Execute calls the matching Internal method on the owner
 * and records success, error text or a verification result in fields. It then calls the owner's
 * OnThreadTerminate so those fields can be read.
 */
using System;
using System.IO;

using SBThreading;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// This class is an internal threading helper.
	/// </summary>
	internal class TElPublicKeyCryptoWorkingThread : TElThread
	{
		/// <summary>
		/// No locking guards these fields, so their values are settled only once Execute has
		/// reached OnThreadTerminate.
		/// </summary>
		internal bool FSuccess;
		internal TElPublicKeyCrypto FOwner;
		internal TSBPublicKeyOperation FOperation;
    	internal System.IO.Stream FInStream;
		internal System.IO.Stream FOutStream;
		/// <summary>
		/// Used only for pkoVerifyDetached in stream mode, together with FSigCount.
		/// </summary>
		internal System.IO.Stream FSigStream;
		internal int FCount;
		internal int FSigCount;
		internal TSBPublicKeyVerificationResult FVerificationResult;
		internal bool FStreamInput;
		
		internal string FErrorMessage;
		
		/// <summary>
		/// Reports cancellation whenever the thread has been asked to terminate, so an operation
		/// that polls this handler can stop early.
		/// </summary>
		internal void ProgressHandler(long Total, long Current, object Data, ref bool Cancel)
		{
			Cancel = Terminated;
		}
		
		protected override void Execute()
		{
			// Both results are reset at the start so a reused thread does not report the outcome
			// of an earlier run.
			FSuccess = false;
			FErrorMessage = "";
			try
			{
				// With FStreamInput false, the owner's Internal methods are called with no
				// arguments. An operation outside the six handled values runs nothing, yet
				// FSuccess is still set.
				if (!FStreamInput)
				{
					if (FOperation == TSBPublicKeyOperation.pkoEncrypt)
					{
						FOwner.InternalEncrypt();
					}
					else
						if (FOperation == TSBPublicKeyOperation.pkoDecrypt)
					{
						FOwner.InternalDecrypt();
					}
					else
						if (FOperation == TSBPublicKeyOperation.pkoSign)
					{
						FOwner.InternalSign();
					}
					else
						if (FOperation == TSBPublicKeyOperation.pkoSignDetached)
					{
						FOwner.InternalSignDetached();
					}
					else
						if (FOperation == TSBPublicKeyOperation.pkoVerify)
					{
						FVerificationResult = FOwner.InternalVerify();
					}
					else
						if (FOperation == TSBPublicKeyOperation.pkoVerifyDetached)
					{
						FVerificationResult = FOwner.InternalVerifyDetached();
					}
				}
				else
					if (FOperation == TSBPublicKeyOperation.pkoEncrypt)
				{
					FOwner.InternalEncrypt(FInStream, FOutStream, FCount);
				}
				else
					if (FOperation == TSBPublicKeyOperation.pkoDecrypt)
				{
					FOwner.InternalDecrypt(FInStream, FOutStream, FCount);
				}
				else
					if (FOperation == TSBPublicKeyOperation.pkoSign)
				{
					FOwner.InternalSign(FInStream, FOutStream, FCount);
				}
				else
					if (FOperation == TSBPublicKeyOperation.pkoSignDetached)
				{
					FOwner.InternalSignDetached(FInStream, FOutStream, FCount);
				}
				else
					if (FOperation == TSBPublicKeyOperation.pkoVerify)
				{
					// Non-detached verify passes FOutStream as its second stream; detached verify
					// below uses FSigStream and FSigCount instead.
					FVerificationResult = FOwner.InternalVerify(FInStream, FOutStream, FCount);
				}
				else
					if (FOperation == TSBPublicKeyOperation.pkoVerifyDetached)
				{
					FVerificationResult = FOwner.InternalVerifyDetached(FInStream, FSigStream, FCount, FSigCount);
				}
				FSuccess = true;
			}
			catch (Exception E)
			{
                // When DefaultExceptionHandler returns true, the exception escapes Execute and
                // OnThreadTerminate is not called. Otherwise only the message is kept and FSuccess
                // stays false.
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                FErrorMessage = E.Message;
			}
			// Runs on the worker thread after success or a handled failure.
			FOwner.OnThreadTerminate(this);
		}
		
		#region Class standard methods

        #region MetaClass

        new public class MetaClass : TElThread.MetaClass
        {
            public MetaClass() : base() {}

            public static MetaClass Instance { get { return fInstance; } }

            static internal readonly MetaClass fInstance;

            #region override properties

            public override Type ActualType { get { return typeof(TElPublicKeyCryptoWorkingThread); } }

            #endregion

            #region override methods

            /// <summary>
            /// Lets generic TElThread code that works through metaclasses create this thread type.
            /// </summary>
            public override object @new(bool CreateSuspended) { return new TElPublicKeyCryptoWorkingThread(CreateSuspended); }

            #endregion

            #region new methods

            public object @new(TElPublicKeyCrypto Owner)  { return new TElPublicKeyCryptoWorkingThread(Owner); }

            #endregion

            #region constructor and destructor

            static MetaClass()
            {
                // Single shared metaclass instance, built once by the static constructor and
                // returned by Instance and GetMetaClass.
                fInstance = new MetaClass();
            }

            #endregion
        }

        #endregion

        #region constructor and destructor

        public TElPublicKeyCryptoWorkingThread(bool CreateSuspended) : base(CreateSuspended)
		{
			FOwner = null;
			FInStream = null;
			FOutStream = null;
			FSigStream = null;
			
			FStreamInput = false;
			FSuccess = false;
			FErrorMessage = "";
		}
		
		/// <summary>
		/// Chains to this(true), so a thread made this way does not run until it is started after
		/// its properties are set.
		/// </summary>
		public TElPublicKeyCryptoWorkingThread(TElPublicKeyCrypto Owner) : this(true)
		{
			FOwner = Owner;
		}

        #endregion

        #endregion

        #region Class specific properties

        public Stream InStream
        {
            get { return FInStream; }
            set { FInStream = value; }
        }

        public Stream OutStream
        {
            get { return FOutStream; }
            set { FOutStream = value; }
        }

        public Stream SigStream
        {
            get { return FSigStream; }
            set { FSigStream = value; }
        }

        public int Count
        {
            get { return FCount; }
            set { FCount = value; }
        }

        public int SigCount
        {
            get { return FSigCount; }
            set { FSigCount = value; }
        }

        public TSBPublicKeyOperation Operation
        {
            get { return FOperation; }
            set { FOperation = value; }
        }

        /// <summary>
        /// Meaningful only after a verify operation; other operations leave the previous value.
        /// </summary>
        public TSBPublicKeyVerificationResult VerificationResult { get { return FVerificationResult; } }

        public bool StreamInput
        {
            get { return FStreamInput; }
            set { FStreamInput = value; }
        }

        public string ErrorMessage { get { return FErrorMessage; } }

        public bool Success { get { return FSuccess; } }

        public override TElThread.MetaClass GetMetaClass() { return MetaClass.fInstance; }

        #endregion
    }
}
