/*
 * Defines certificate retrievers and the manager that picks one for a location. Factories register
 * with TElCertificateRetrieverManager. FindCertificateRetrieverByLocation asks them in
 * registration order and gets a retriever from the first whose SupportsLocation accepts the name
 * type and location. TElFileCertificateRetriever accepts every location and leaves the fetching to
 * its OnCertificateNeeded handlers. One process-wide manager is shared through __Global: the first
 * AddRef creates it, and it is freed when matching Release calls bring its use count back to zero.
 */
namespace SBCertRetriever
{
	using System;
	using System.Collections;
    using System.ComponentModel;
	using System.Runtime.InteropServices;
	using SBUtils;
	using SBStrUtils;
	using SBX509;
	using SBX509Ext;
	using SBTypes;

	/// <summary>
	/// Empty class that inherits __Global, so its constants and static methods are also reachable
	/// as Unit.
	/// </summary>
	[ComVisible(true)]
	public class Unit : SBCertRetriever.__Global
	{
	}

	/// <include file="CertRetriever.xml" path="doc/class[@name='TElCustomCertificateRetriever']/*" />
	[SBTypes.PopulateAsyncMethods(true)]
	[ComVisible(true)]
	[ToolboxItem(false)]
	public abstract class TElCustomCertificateRetriever : SBUtils.TSBControlBase
    {

        /// <include file="CertRetriever.xml" path="doc/class[@name='TElCustomCertificateRetriever']/method[@name='SupportsLocation']/*" />
        public abstract bool SupportsLocation(TSBGeneralName NameType, string URI);
		/// <include file="CertRetriever.xml" path="doc/class[@name='TElCustomCertificateRetriever']/method[@name='RetrieveCertificate']/*" />
		public abstract TElX509Certificate RetrieveCertificate(TElX509Certificate Certificate, TSBGeneralName NameType, 

            string URL);

        public TElCustomCertificateRetriever(TSBComponentBase Owner) : 
            base()
        {
        }

        public TElCustomCertificateRetriever() : this(null)
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
	
	/// <include file="CertRetriever.xml" path="doc/class[@name='TElFileCertificateRetriever']/*" />
	[ComVisible(true)]
	[ToolboxItem(true)]
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElFileCertificateRetriever : TElCustomCertificateRetriever
    {

		protected TSBCertificateRetrievalEvent FOnCertificateNeeded;
        /// <include file="CertRetriever.xml" path="doc/class[@name='TElCustomCertificateRetriever']/method[@name='RetrieveCertificate']/*" />
        public override TElX509Certificate RetrieveCertificate(TElX509Certificate Certificate, TSBGeneralName NameType, 

            string URL)
        {
            // The result starts null, and the handlers fill it through the ref parameter.
            TElX509Certificate result = default(TElX509Certificate);
            
			// With no handler subscribed, no certificate is found and null is returned.
			if (FOnCertificateNeeded == null)
            {
			    result = null;
                return result;
            }
			
            // With several handlers, each runs in subscription order on the same ref result, so a
            // later handler sees and can overwrite what an earlier one set.
            FOnCertificateNeeded(this, Certificate, NameType, URL, ref result);
            
            return result;
        }        

		/// <include file="CertRetriever.xml" path="doc/class[@name='TElCustomCertificateRetriever']/method[@name='SupportsLocation']/*" />
		public override bool SupportsLocation(TSBGeneralName NameType, string URI)
		{
          // Claims every name type and location. Whether a certificate comes back is left to the
          // event handlers, which may leave it null.
          return true;
		}
        
		/// <include file="CertRetriever.xml" path="doc/class[@name='TElFileCertificateRetriever']/event[@name='OnCertificateNeeded']/*" />
		public event TSBCertificateRetrievalEvent OnCertificateNeeded
        {
			add
			{
                // Removing the last handler leaves the field null, which RetrieveCertificate
                // treats as having no handler.
                FOnCertificateNeeded = Delegate.Combine(FOnCertificateNeeded, value) as TSBCertificateRetrievalEvent; 
			}
			remove
			{
                FOnCertificateNeeded = Delegate.Remove(FOnCertificateNeeded, value) as TSBCertificateRetrievalEvent; 
			}
		}
	
        public TElFileCertificateRetriever(TSBComponentBase Owner)
            : base(Owner)
        {
        }

        public TElFileCertificateRetriever()
        {
        }
    }

	/// <include file="CertRetriever.xml" path="doc/class[@name='TElCustomCertificateRetrieverFactory']/*" />
	[ComVisible(true)]
	public abstract class TElCustomCertificateRetrieverFactory
    {
		/// <include file="CertRetriever.xml" path="doc/class[@name='TElCustomCertificateRetriever']/method[@name='SupportsLocation']/*" />
		public abstract bool SupportsLocation(TSBGeneralName NameType, string URI);
		/// <include file="CertRetriever.xml" path="doc/class[@name='TElCustomCertificateRetrieverFactory']/method[@name='GetClientInstance']/*" />
            public abstract TElCustomCertificateRetriever GetClientInstance(object Validator);

        protected TElCustomCertificateRetrieverFactory()
        {
        }
    }

	/// <include file="CertRetriever.xml" path="doc/class[@name='TElCertificateRetrieverManager']/*" />
	[ComVisible(true)]
	public class TElCertificateRetrieverManager : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Factories in registration order, which is also their lookup priority;
		/// RegisterCertificateRetrieverFactory adds each at most once.
		/// </summary>
		private ArrayList FFactoryList;

        public TElCertificateRetrieverManager()
		{
			FFactoryList = new ArrayList();
		}	

		public override void Destroy()
		{
            object t1 = FFactoryList;
            SBUtils.__Global.FreeAndNil(ref t1);
            FFactoryList = (System.Collections.ArrayList)t1;
			base.Destroy();
		}

		/// <include file="CertRetriever.xml" path="doc/class[@name='TElCertificateRetrieverManager']/method[@name='FindCertificateRetrieverByLocation']/*" />
		public TElCustomCertificateRetriever FindCertificateRetrieverByLocation(TSBGeneralName NameType,
			string Location, object Validator)
		{
			TElCustomCertificateRetriever result = null;

			// The first accepting factory wins. The result is null when none accepts, including
			// when the list is empty.
			for (int i = 0; i <= FFactoryList.Count - 1; i++)
			{
				TElCustomCertificateRetrieverFactory factory = FFactoryList[i] as TElCustomCertificateRetrieverFactory;
				if (factory.SupportsLocation(NameType, Location))
				{
					result = factory.GetClientInstance(Validator);
					break;
				}
			}

			return result;
		}

		/// <include file="CertRetriever.xml" path="doc/class[@name='TElCertificateRetrieverManager']/method[@name='RegisterCertificateRetrieverFactory']/*" />
		public void RegisterCertificateRetrieverFactory(
							TElCustomCertificateRetrieverFactory Factory)
		{
			// A repeat registration is ignored.
			if (FFactoryList.IndexOf(Factory) < 0)
				FFactoryList.Add(Factory);
		}
		
		/// <include file="CertRetriever.xml" path="doc/class[@name='TElCertificateRetrieverManager']/method[@name='UnregisterCertificateRetrieverFactory']/*" />
		public void UnregisterCertificateRetrieverFactory(
							TElCustomCertificateRetrieverFactory Factory)
		{
			FFactoryList.Remove(Factory);
		}
	}

	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Error codes are built from these parts. Example: 0x1B805 = 0x1B000 + 0x800 + 0x5, so
		/// NO_PARAMETERS is facility plus error flag plus code 5, and NO_REPLY is code 6.
		/// </summary>
		public const int ERROR_FACILITY_CERT_RETRIEVER = 0x1B000;
		public const int ERROR_CERT_RETRIEVER_ERROR_FLAG = 0x800;

		public const int SB_CERT_RETRIEVER_ERROR_NO_PARAMETERS = 0x1B805;
		
		public const int SB_CERT_RETRIEVER_ERROR_NO_REPLY = 0x1B806;

        /// <summary>
        /// The shared manager is created on first use and counted. Each AddRef must be matched by
        /// one Release; the manager is freed when the count returns to zero. Creation and the count
        /// share one lock with Release.
        /// </summary>
        public static TElCertificateRetrieverManager CertificateRetrieverManagerAddRef()
		{
			// Creation and the count increment happen under one lock, so two first callers cannot
			// both create a manager.
			lock (CertificateRetrieverManagerUseLock)
			{
			if (CertificateRetrieverManager == null)
				CertificateRetrieverManager = new TElCertificateRetrieverManager();

			CertificateRetrieverManagerUseCount++;

            return CertificateRetrieverManager;
			}
		}

        public static void CertificateRetrieverManagerRelease()
		{
			lock (CertificateRetrieverManagerUseLock)
			{
			// Example: two AddRef calls bring the count to 2. The first Release leaves 1; the
			// second reaches 0, frees the manager and sets the field to null, so a later AddRef
			// creates a new one.
			CertificateRetrieverManagerUseCount--;

            if (CertificateRetrieverManagerUseCount == 0)
            {
                object t1 = CertificateRetrieverManager;
                SBUtils.__Global.FreeAndNil(ref t1);
                CertificateRetrieverManager = (TElCertificateRetrieverManager)t1;
            }
			}
		}

		/// <summary>
		/// The shared instance: null before the first AddRef and again after the last Release.
		/// </summary>
		internal static TElCertificateRetrieverManager CertificateRetrieverManager = null;
		internal static int CertificateRetrieverManagerUseCount = 0;
		private static readonly object CertificateRetrieverManagerUseLock = new object();
    }
}
