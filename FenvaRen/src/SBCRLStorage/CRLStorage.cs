/*
 * Stores CRLs and finds the ones that apply to a certificate. TElCustomCRLStorage defines indexed
 * access and Begin/End read and write brackets, which do nothing unless overridden.
 * TElMemoryCRLStorage keeps CRLs in a list guarded by a shared resource; it owns a clone of each
 * CRL it adds and frees CRLs when they are removed. TElCRLCacheStorage adds replace-if-newer
 * storing and an on/off switch. Searches either walk the storage directly (FindMatchingCRLs) or
 * hand it to a TElCRLLookup, whose FLastIndex holds the position between FindFirst and FindNext.
 * The methods that loop over entries wrap the loop in the matching Begin/End pair inside
 * try/finally.
 */
namespace SBCRLStorage
{
	using SBUtils;
	using SBSharedResource;
	using SBCRL;
	using SBX509;
	using SBX509Ext;
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
    using SBRDN;

	/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/*" />
	[ToolboxItem(false)]
	[ComVisible(true)]
	public abstract class TElCustomCRLStorage : TSBControlBase
	{
		/// <summary>
		/// Bit tested in a distribution point's Included mask. When it is set, FindMatchingCRLs
		/// matches the CRL's IDP names against the point's Name; otherwise it matches them against
		/// the point's CRLIssuer. Example: Included 3 gives 3 &amp; 1 = 1, so Name is used.
		/// </summary>
		private const int DistributionPointFullNameFlag = 1;

		/// <summary>
		/// Checked by FindMatchingCRLs, FindFirst and the cache's Add. When it is false they act as
		/// if the storage were empty.
		/// </summary>
		protected bool FEnabled;
		protected abstract int GetCount();

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='GetCRL']/*" />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract TElAbstractCRL GetCRL(int Index);

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='Add']/*" />
		public abstract int Add(TElAbstractCRL CRL);

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='Remove']/*" />
		public abstract void Remove(int Index);

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='Clear']/*" />
		public abstract void Clear();

        /// <summary>
        /// Finds the index of given CRL.
        /// </summary>
		public abstract int IndexOf(TElAbstractCRL Crl);

		public TElCustomCRLStorage()
			: base()
		{
			// Every storage starts enabled; only TElCRLCacheStorage exposes a setter for the flag.
			FEnabled = true;
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='BeginRead']/*" />
		public virtual void BeginRead()
		{
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='EndRead']/*" />
		public virtual void EndRead()
		{
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='BeginWrite']/*" />
		public virtual void BeginWrite()
		{
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='EndWrite']/*" />
		public virtual void EndWrite()
		{
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='FindMatchingCRLs']/*" />
		public void FindMatchingCRLs(TElX509Certificate Certificate, TElDistributionPoint DistributionPoint, ArrayList List)
		{
            // A disabled storage leaves List untouched.
            if (!FEnabled)
                return;

            // One read lock covers the whole scan, so entries cannot shift between reading Count
            // and indexing.
            BeginRead();

            try
            {
                for (int i = 0; i <= Count - 1; i++)
                {
                    TElAbstractCRL crl = this[i];
                    bool ok = false;

                    // Candidates are picked by issuer in one of two ways. If the point names a CRL
                    // issuer, the CRL's issuer must equal the first directory name among those
                    // names, and the CRL must carry an issuing distribution point extension.
                    // Otherwise the CRL's issuer must equal the certificate's issuer.
                    if (DistributionPoint.CRLIssuer != null && DistributionPoint.CRLIssuer.Count > 0)
                    {
                        // FindNameByType gives -1 when CRLIssuer holds no directory name, and then
                        // the point matches no CRL.
                        int idx = DistributionPoint.CRLIssuer.FindNameByType(TSBGeneralName.gnDirectoryName, 0);
                        ok = (idx != -1) && SBRDN.__Global.CompareRDN(crl.Issuer, DistributionPoint.CRLIssuer[idx].DirectoryName) &&
                            crl.Extensions.IssuingDistributionPoint != null;
                    }
                    else
                        ok = SBRDN.__Global.CompareRDN(Certificate.IssuerRDN, crl.Issuer);

                    if (ok)
                    {
                        // When the IDP extension is missing, covers only attribute certificates,
                        // or lists no distribution point names, the result of the issuer check
                        // stands unchanged.
                        if (crl.Extensions.IssuingDistributionPoint != null && !crl.Extensions.IssuingDistributionPoint.OnlyContainsAttributeCerts)
                        {
                            // With the full-name bit set, the IDP names must share at least one
                            // general name with the point's Name; without it, they must share one
                            // with the point's CRLIssuer. Example: Included 0 gives 0 & 1 = 0, so
                            // the second branch runs.
                            if (crl.Extensions.IssuingDistributionPoint.DistributionPoint.Count > 0 
                                &&	(DistributionPoint.Included & DistributionPointFullNameFlag)
                                == DistributionPointFullNameFlag)
                                ok = crl.Extensions.IssuingDistributionPoint.DistributionPoint.HasCommon(DistributionPoint.Name);
                            else if (crl.Extensions.IssuingDistributionPoint.DistributionPoint.Count > 0
                                && !((DistributionPoint.Included & DistributionPointFullNameFlag) == DistributionPointFullNameFlag))
                                ok = crl.Extensions.IssuingDistributionPoint.DistributionPoint.HasCommon(DistributionPoint.CRLIssuer);
                        }
                    }

                    if (ok)
                    {
                        // The storage's own CRL objects are appended, not copies. A memory storage
                        // frees them on Remove or Clear.
                        List.Add(crl);
                    }
                }
            }
            finally 
            {
                EndRead();
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='FindFirst']/*" />
		public int FindFirst(TElCRLLookup Lookup)
		{
			if (!FEnabled)
            {
                int result = -1;
                return result;
            }

			// Restarts the search from the beginning. A disabled storage returns -1 without
			// touching Lookup.
			Lookup.FLastIndex = -1;
			return FindNext(Lookup);
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='FindNext']/*" />
		public int FindNext(TElCRLLookup Lookup)
		{
			// The lookup does the matching and keeps its place in FLastIndex. Unlike FindFirst,
			// this does not check FEnabled.
			return Lookup.FindNext(this);
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/method[@name='ExportTo']/*" />
		public void ExportTo(TElCustomCRLStorage Storage)
		{
			// The source's read lock is held for the whole copy. The target's Add does its own
			// locking, and a memory target stores clones.
			BeginRead();

            try
            {
                for (int i = 0; i <= Count - 1; i++)
                    Storage.Add(this[i]);
            }
            finally
            {
                EndRead();
            }
		}

		/// <summary>
		/// Other .NET languages see this indexer under the name CRLs.
		/// </summary>
		[IndexerName("CRLs")]
		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/property[@name='CRLs']/*" />
		public TElAbstractCRL this[int Index]
		{
			get
			{
				return GetCRL(Index);
			}
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/property[@name='Count']/*" />
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
	}

	/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLLookup']/*" />
	[ToolboxItem(false)]
	[ComVisible(true)]
	public class TElCRLLookup : TSBControlBase
	{
		protected internal int FCriteria;
		protected internal short FOptions;

		protected internal TElRelativeDistinguishedName FIssuerRDN;
		protected internal TElGeneralName FDistributionPoint;

		protected internal byte[] FNumber;
		protected internal int FReasons;
		protected internal byte[] FAuthorityKeyIdentifier;
		protected internal byte[] FBaseCRLNumber;
		/// <summary>
		/// Index of the last match; -1 means the next search starts at the beginning. It is reset
		/// by the constructor, FindFirst and SetCriteria.
		/// </summary>
		protected internal int FLastIndex;

		protected internal virtual int FindNext(TElCustomCRLStorage Storage)
		{
			// The base lookup never matches, so FindFirst and FindNext return -1 unless a subclass
			// overrides this.
			return -1;
		}

		protected internal void SetCriteria(int Value)
		{
			FCriteria = Value;
			// Changing the criteria drops the saved position, so the next FindNext starts over.
			FLastIndex = -1;
		}

		protected internal void SetNumber(byte[] V)
		{
			// Keeps the array returned by CloneArray rather than the argument itself; the other
			// two byte-array setters do the same.
			FNumber = SBUtils.__Global.CloneArray(V);
		}

		protected internal void SetAuthorityKeyIdentifier(byte[] V)
		{
			FAuthorityKeyIdentifier = SBUtils.__Global.CloneArray(V);
		}

		protected internal void SetBaseCRLNumber(byte[] V)
		{
			FBaseCRLNumber = SBUtils.__Global.CloneArray(V);
		}

		public TElCRLLookup(System.ComponentModel.Component AOwner)
		{
			FLastIndex = -1;
			// IssuerRDN is created here and freed in Destroy. The property has no setter, so
			// callers fill in this object. FDistributionPoint is not set here and stays null
			// unless a subclass assigns it.
			FIssuerRDN = new TElRelativeDistinguishedName();
		}

        public TElCRLLookup()
            : this(null)
        {
        }

        public override void Destroy()
        {
            object t1 = FIssuerRDN;
            SBUtils.__Global.FreeAndNil(ref t1);
            FIssuerRDN = (TElRelativeDistinguishedName)t1;
            base.Destroy();
        }

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLLookup']/property[@name='IssuerRDN']/*" />
		public TElRelativeDistinguishedName IssuerRDN
		{
            get
            {
                return FIssuerRDN;
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLLookup']/property[@name='DistributionPoint']/*" />
		public TElGeneralName DistributionPoint
		{
            get
            {
                return FDistributionPoint;
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLLookup']/property[@name='Number']/*" />
		public byte[] Number
		{
            get
            {
                return FNumber;
            }
            set
            {
                this.SetNumber(value);
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLLookup']/property[@name='Reasons']/*" />
		public int Reasons
		{
            get
            {
                return FReasons;
            }
            set
            {
                FReasons = value;
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLLookup']/property[@name='AuthorityKeyIdentifier']/*" />
		public byte[] AuthorityKeyIdentifier
		{
            get
            {
                return FAuthorityKeyIdentifier;
            }
            set
            {
                this.SetAuthorityKeyIdentifier(value);
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLLookup']/property[@name='BaseCRLNumber']/*" />
		public byte[] BaseCRLNumber
		{
            get
            {
                return FBaseCRLNumber;
            }
            set
            {
                this.SetBaseCRLNumber(value);
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLLookup']/property[@name='Criteria']/*" />
		public int Criteria
		{
            get
            {
                return FCriteria;
            }
            set
            {
                this.SetCriteria(value);
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLLookup']/property[@name='Options']/*" />
		public short Options
		{
            get
            {
                return FOptions;
            }
            set
            {
                FOptions = value;
            }
		}
	}

	/// <include file="CRLStorage.xml" path="doc/class[@name='TElCustomCRLStorage']/*" />
	[ToolboxItem(true)]
	[ComVisible(true)]
	public class TElMemoryCRLStorage : TElCustomCRLStorage
	{
		/// <summary>
		/// Reader/writer guard behind BeginRead through EndWrite; Done ends either kind of access.
		/// </summary>
		protected TElSharedResource FSharedResource;
		/// <summary>
		/// Holds the CRL clones made by Add; Remove, Clear and Destroy free them.
		/// </summary>
		protected ArrayList FList;

		protected override int GetCount()
		{
			return FList.Count;
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElMemoryCRLStorage']/method[@name='GetCRL']/*" />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override TElAbstractCRL GetCRL(int Index)
		{
			// An Index outside 0..Count-1 throws from ArrayList.
			return (FList[Index] as TElAbstractCRL);
		}

		public TElMemoryCRLStorage()
			: base()
		{
			FList = new ArrayList();
			FSharedResource = new TElSharedResource();
		}

		public override void Destroy()
		{
			// Clear frees every CRL and needs FSharedResource for its write lock, so it must run
			// before the list and the lock are freed.
			Clear();

            object t1 = FList;
            SBUtils.__Global.FreeAndNil(ref t1);
            FList = (System.Collections.ArrayList)t1;

            t1 = FSharedResource;
            SBUtils.__Global.FreeAndNil(ref t1);
            FSharedResource = (TElSharedResource)t1;
			base.Destroy();
		}

		public override void BeginRead()
		{
			FSharedResource.WaitToRead();
		}

		public override void EndRead()
		{
			FSharedResource.Done();
		}

		public override void BeginWrite()
		{
			FSharedResource.WaitToWrite();
		}

		public override void EndWrite()
		{
			FSharedResource.Done();
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElMemoryCRLStorage']/method[@name='Add']/*" />
		public override int Add(TElAbstractCRL CRL)
		{
            int result = default(int);
			if (CRL == null)
            {
                return result;
            }
			// The clone is made before the lock is taken. The storage keeps only its copy, and the
			// caller still owns the original.
			TElAbstractCRL localCrl = CRL.Clone();
            try
            {
                BeginWrite();
                try
                {
                    result = FList.Add(localCrl);
                }
                finally
                {
                    EndWrite();
                }
            }
            catch (Exception)
            {
                // If the lock or the list add throws, the clone is freed and the exception is
                // rethrown.
                object t1 = localCrl;
                SBUtils.__Global.FreeAndNil(ref t1);
                localCrl = (TElAbstractCRL)t1;
                throw;
            }
            return result;
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElMemoryCRLStorage']/method[@name='Remove']/*" />
		public override void Remove(int Index)
		{
			BeginWrite();

            try
            {
                (FList[Index] as TElAbstractCRL).Free();
                // The CRL is freed first, while it is still reachable by Index, and both steps
                // happen under the write lock.
                FList.RemoveAt(Index);
            }
            finally
            {
                EndWrite();
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElMemoryCRLStorage']/method[@name='Clear']/*" />
		public override void Clear()
		{
			BeginWrite();

            try
            {
                // Each CRL is freed before the list is emptied.
                for (int i = 0; i <= FList.Count - 1; i++)
                    (FList[i] as TElAbstractCRL).Free();
                FList.Clear();
            }
            finally
            {
                EndWrite();
            }
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElMemoryCRLStorage']/method[@name='IndexOf']/*" />
		public override int IndexOf(TElAbstractCRL Crl)
		{
            int result = -1;
			
            // Takes the same lock as BeginRead. Returns the first index for which SameCRL(Crl,
            // true) holds, or -1 when none does.
            FSharedResource.WaitToRead();
			try
            {
                for (int i = 0; i <= Count - 1; i++)
                {
                    if (this[i].SameCRL(Crl, true))
                    {
                        result = i;
                        break;
                    }
                }
            }
            finally 
            {
                FSharedResource.Done();
            }
            return result;
		}
	}

    /// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLCacheStorage']/*" />
	[ToolboxItem(false)]
	[ComVisible(true)]
	public class TElCRLCacheStorage : TElMemoryCRLStorage
	{
		/// <summary>
		/// Keeps at most one entry for each CRL, as judged by SameCRL(…, false), and prefers the
		/// one with the later NextUpdate.
		/// </summary>
		public override int Add(TElAbstractCRL CRL)
		{
            // A disabled cache stores nothing and returns -1.
            if (!FEnabled)
            {
                int result = -1;
                return result;
            }

            int crlIndex = -1;
            int setPos = -1;

            BeginWrite();

            try
            {
                for (int i = 0; i <= Count - 1; i++)
                {
                    TElAbstractCRL src = this[i];

                    if (src.SameCRL(CRL, false))
                    {
                        // The entry is replaced only when the new CRL is strictly newer. Example:
                        // cached NextUpdate on day 10 and new on day 12: the old entry is freed, a
                        // clone of the new one goes into the same index, and the other entries
                        // keep their positions. With the new one on day 10 or earlier, the cache
                        // is unchanged and the existing index is returned.
                        if (src.NextUpdate < CRL.NextUpdate)
                        {
                            // The entry leaves the list before it is freed, so the list never
                            // holds a freed object.
                            FList.RemoveAt(i);

                            object t1 = src;
                            SBUtils.__Global.FreeAndNil(ref t1);
                            src = (TElAbstractCRL)t1;

                            TElAbstractCRL dest = CRL.Clone();

                            FList.Insert(i, dest);
                            setPos = i;
                        }

                        crlIndex = i;
                        break;
                    }
                }

                // With no match, a clone is appended and its index, Count - 1, is returned.
                if (crlIndex == -1)
                {
                    TElAbstractCRL dest_inner = CRL.Clone();
                    FList.Add(dest_inner);
                    setPos = FList.Count - 1;
                }
                else
                    setPos = crlIndex;
            }
            finally
            {
                EndWrite();
            }

			// When the cache is enabled, this is the index of the entry for this CRL, whether it
			// was added, replaced or kept.
			return setPos;
		}

		/// <include file="CRLStorage.xml" path="doc/class[@name='TElCRLCacheStorage']/property[@name='Enabled']/*" />
		public bool Enabled
		{
            get
            {
                return FEnabled;
            }
            set
            {
                // Turning the cache off keeps existing entries. FindMatchingCRLs and FindFirst no
                // longer find them, but Count and the indexer still reach them.
                FEnabled = value;
            }
		}
	}
}
