/*
 * Chooses CRL retrievers and keeps a CRL cache. Retriever factories register with TElCRLManager,
 * and FindCRLRetriever asks them in registration order whether they handle a name type and
 * location, taking a retriever from the first that does. The manager owns one TElCRLCacheStorage
 * for its whole life. UseCache changes both its own flag and the cache's Enabled flag, so the two
 * never disagree. PurgeExpiredCRLs drops cached CRLs whose NextUpdate has passed.
 */
namespace SBCRLStorage
{
	using SBUtils;
	using SBCRL;
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLRetriever']/*" />
	[ToolboxItem(false)]
	[SBTypes.PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public abstract class TElCustomCRLRetriever : TSBControlBase
	{
		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLRetriever']/method[@name='Supports']/*" />
		public abstract bool Supports(SBX509Ext.TSBGeneralName NameType, string Location);

		/// <summary>
		/// Attempts to retrieve a CRL by distribution point.
		/// </summary>
		public abstract TElAbstractCRL GetCRL(SBX509.TElX509Certificate ACertificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location);

        /// <summary>
        /// Protected, so only subclasses, which implement Supports and GetCRL, create instances.
        /// </summary>
        protected TElCustomCRLRetriever()
            : base()
        {
        }
	}

	/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLRetriever']/*" />
	[ComVisible(true)]
	public abstract class TElCustomCRLRetrieverFactory
	{
		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLRetriever']/method[@name='Supports']/*" />
		public abstract bool Supports(SBX509Ext.TSBGeneralName NameType, string Location);

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLRetrieverFactory']/method[@name='GetRetrieverInstance']/*" />
		public abstract TElCustomCRLRetriever GetRetrieverInstance(object Validator);

        protected TElCustomCRLRetrieverFactory()
        {
        }
	}

	/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLManager']/*" />
	[ComVisible(true)]
	public class TElCRLManager : TSBDisposableBase
	{
		/// <summary>
		/// Registered factories in registration order, which is also their priority in
		/// FindCRLRetriever; through RegisterCRLRetrieverFactory each appears at most once.
		/// </summary>
		private ArrayList FFactoryList;
		private TElCRLCacheStorage FCache;
		private bool FUseCache;

		private void SetUseCache(bool Value)
		{
			FUseCache = Value;
			// Disabling the cache also makes its Add return -1 and its FindMatchingCRLs and
			// FindFirst return nothing, because they check the same flag.
			FCache.Enabled = Value;
		}

		public TElCRLManager()
			: base()
		{
			FCache = new TElCRLCacheStorage();
			FFactoryList = new ArrayList();
			FUseCache = true;
		}

		public override void Destroy()
		{
            // The cache and the factory list are freed and their fields set to null before the
            // base class is torn down.
            object t1 = FCache;
            SBUtils.__Global.FreeAndNil(ref t1);
            FCache = (TElCRLCacheStorage)t1;

            t1 = FFactoryList;
            SBUtils.__Global.FreeAndNil(ref t1);
            FFactoryList = (ArrayList)t1;
			base.Destroy();
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLManager']/method[@name='PurgeExpiredCRLs']/*" />
		public void PurgeExpiredCRLs()
		{
            // The whole purge runs under one write lock, so no reader sees a partly purged cache.
            FCache.BeginWrite();
			
            try
            {
                int i = 0;
                // The index advances only when nothing is removed, because Remove shifts later
                // entries down. Example: with expired entries at 0 and 1 and a valid one at 2, i
                // stays 0 for two removals, then stops on the valid entry and moves on.
                while (i < FCache.Count)
                {
                    // NextUpdate is compared with local time now; a CRL whose NextUpdate equals
                    // now is kept.
                    if (FCache[i].NextUpdate < DateTime.Now)
                        FCache.Remove(i);
                    else
                        i++;
                }
            }
            finally
            {
                FCache.EndWrite();
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLManager']/method[@name='RegisterCRLRetrieverFactory']/*" />
		public void RegisterCRLRetrieverFactory(TElCustomCRLRetrieverFactory Factory)
		{
			// A repeat registration is ignored, so a factory is asked at most once per lookup.
			if (FFactoryList.IndexOf(Factory) < 0)
				FFactoryList.Add(Factory);
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLManager']/method[@name='UnregisterCRLRetrieverFactory']/*" />
		public void UnregisterCRLRetrieverFactory(TElCustomCRLRetrieverFactory Factory)
		{
			FFactoryList.Remove(Factory);
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLManager']/method[@name='FindCRLRetriever']/*" />
		public TElCustomCRLRetriever FindCRLRetriever(SBX509Ext.TSBGeneralName NameType, string Location, object Validator)
		{
			TElCustomCRLRetriever result = null;

			// The first factory whose Supports is true wins. The result is null when none matches,
			// including when the list is empty.
			for (int i = 0; i <= FFactoryList.Count - 1; i++)
			{
				TElCustomCRLRetrieverFactory factory = FFactoryList[i] as TElCustomCRLRetrieverFactory;
				if (factory.Supports(NameType, Location))
				{
					result = factory.GetRetrieverInstance(Validator);
					break;
				}
			}

			return result;
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLManager']/property[@name='CRLCache']/*" />
		public TElCRLCacheStorage CRLCache
		{
			get
			{
				return FCache;
			}
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLManager']/property[@name='UseCache']/*" />
		public bool UseCache
		{
			get
			{
				return FUseCache;
			}
			set
			{
                SetUseCache(value);
			}
		}
	}
}
