/*
 * Generates key material on a separate thread for an owning TElPublicKeyMaterial. Through the
 * owner constructor it is created suspended, so Bits and, for DSA, QBits can be set first. Execute
 * calls the owner's InternalGenerate, keeps the success flag or error text, and then calls the
 * owner's OnThreadTerminate.
 */
using System;

using SBThreading;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// This class is an internal threading helper.
	/// </summary>
	internal class TElPublicKeyMaterialWorkingThread : TElThread
	{
		internal bool FSuccess;
		internal int FBits;
		/// <summary>
		/// Zero means no separate Q size; only a DSA owner with a non-zero value gets the two-size
		/// generate call.
		/// </summary>
		internal int FQBits;
	
		
		internal TElPublicKeyMaterial FOwner;
		internal string FErrorMessage;
		
		/// <summary>
		/// Signals cancel once termination is requested, so a generator polling this handler can
		/// stop.
		/// </summary>
		internal void ProgressHandler(long Total, long Current, object Data, ref bool Cancel)
		{
			Cancel = Terminated;
		}
		
		protected override void Execute()
		{
			FSuccess = false;
			try
			{
				// Example: a DSA owner with Bits 2048 and QBits 256 calls InternalGenerate(2048,
				// 256); with QBits 0 it calls InternalGenerate(2048), the same as every other key
				// type.
				if ((FOwner is TElDSAKeyMaterial) && (FQBits != 0))
				{
					((TElDSAKeyMaterial)(FOwner)).InternalGenerate(FBits, FQBits);
				}
				else
				{
					FOwner.InternalGenerate(FBits);
				}
				FSuccess = true;
			}
			catch (Exception E)
			{
                // A true result rethrows and skips OnThreadTerminate; otherwise the message is
                // kept and FSuccess stays false. FErrorMessage is not cleared at the start of
                // Execute, unlike FSuccess.
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                FErrorMessage = E.Message;
			}
			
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

            public override Type ActualType { get { return typeof(TElPublicKeyMaterialWorkingThread); } }

            #endregion

            #region override methods

            public override object @new(bool CreateSuspended) { return new TElPublicKeyMaterialWorkingThread(CreateSuspended); }

            #endregion

            #region new methods

            public object @new(TElPublicKeyMaterial Owner)  { return new TElPublicKeyMaterialWorkingThread(Owner); }

            #endregion

            #region constructor and destructor

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            #endregion
        }

        #endregion

        #region constructor and destructor

        public TElPublicKeyMaterialWorkingThread(bool CreateSuspended) : base(CreateSuspended)
		{
			FSuccess = false;
			FBits = 0;
			FQBits = 0;
			
			FErrorMessage = "";
			FOwner = null;
		}
		
		/// <summary>
		/// Always suspended, so Bits and QBits can be set before the thread runs.
		/// </summary>
		public TElPublicKeyMaterialWorkingThread(TElPublicKeyMaterial Owner) : this(true)
		{
			FOwner = Owner;
		}

        #endregion

        #endregion

        #region Class specific properties

        public bool Success { get { return FSuccess; } }

        public int Bits
        {
            get { return FBits; }
            set { FBits = value; }
        }

        public int QBits
        {
            get { return FQBits; }
            set { FQBits = value; }
        }

        public string ErrorMessage { get { return FErrorMessage; } }

        public override TElThread.MetaClass GetMetaClass() { return MetaClass.fInstance; }

        #endregion
    }
}
