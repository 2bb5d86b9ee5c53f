/*
 * Holds certificates only in memory, in the inherited list. Add stores a clone of the given
 * certificate and Remove drops one by index, and both set FRebuildChains so chains are rebuilt.
 * Lookups by index take FSharedResource's read lock and changes take its write lock. Destroy frees
 * each stored certificate, then the list itself.
 */
using System;
using System.Runtime.InteropServices;
using SBPEM;
using SBPKCS10;
using SBSharedResource;
using SBUtils;
using SBStrUtils;
using SBCustomCertStorage;
using SBPKCS7;
using SBHashFunction;
using SBRSA;
using SBASN1;
using SBConstants;
using SBX509;


namespace SBCustomCertStorage
{
    [SBTypes.PopulateAsyncMethods(true)]
    [System.ComponentModel.ToolboxItem(true)]
    [ComVisible(true)]
    public class TElMemoryCertStorage : TElCustomCertStorage
    {
        public class MetaClass : TElCustomCertStorage.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public MetaClass() : base()
            {

            }

            new public static MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public override System.Type ActualType
            {
                get
                {
                    return typeof(TElMemoryCertStorage);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            new public object @new(System.ComponentModel.Component Owner)
            {
                return new TElMemoryCertStorage(Owner);
            }

            new public object @new()
            {
                return new TElMemoryCertStorage();
            }
        }

        /// <summary>
        /// Reads the count without taking FSharedResource.
        /// </summary>
        protected override int GetCount()
        {
            return FCertificateList.Count;
        }


        /// <summary>
        /// Gets a certificate.
        /// </summary>
        /// <param name="Index">The index of the certificate.
        /// </param>
        /// <returns>The certificate. If there is no certificate with specified index, 
        /// the function returns null.
        /// </returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override SBX509.TElX509Certificate GetCertificates(int Index)
        {
            // Any index outside 0 to Count - 1, negative ones included, yields null.
            FSharedResource.WaitToRead();
            try
            {
                if ((Index < 0) || (Index >= FCertificateList.Count))
                {
                    return null;
                }
                else
                {
                    return (FCertificateList[Index] as SBX509.TElX509Certificate);
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        public TElMemoryCertStorage(System.ComponentModel.Component Owner) :
            base(Owner)
        {
            FCertificateList = new TSBDisposableObjectList();
        }

        public TElMemoryCertStorage() : this(null)
        {
        }

        /// <summary>
        /// Each certificate is extracted from the list before it is freed, and the list is freed
        /// last. The tv variables exist because FreeAndNil takes an object by ref.
        /// </summary>
        public override void Destroy()
        {
            object tv0;
            object tv1;
            object tv2;
            while ((FCertificateList.Count) > 0)
            {
                tv0 = FCertificateList[0];
                FCertificateList.Extract(FCertificateList[0]);
                tv1
                    = tv0;
                SBUtils.__Global.FreeAndNil(ref tv1);
                tv0 = tv1;
            }

            tv2 = FCertificateList;
            SBUtils.__Global.FreeAndNil(ref tv2);
            FCertificateList = (TSBDisposableObjectList)tv2;

            base.Destroy();
        }

        public override void Add(SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey = true)
        {
            if (X509Certificate == null)
                return;

            SBUtils.__Global.CheckLicenseKey();
            FRebuildChains = true;

            // Here the clone is made inside the write lock, and the given certificate is never
            // stored itself.
            FSharedResource.WaitToWrite();
            try
            {
                TElX509Certificate Cert;

                Cert = new TElX509Certificate(null);
                X509Certificate.Clone(Cert, CopyPrivateKey);

                if (FCryptoProviderManager != null)
                    Cert.CryptoProviderManager = FCryptoProviderManager;

                FCertificateList.Add(Cert);
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// An index at or past Count leaves the list unchanged, but FRebuildChains is still set.
        /// </summary>
        public override void Remove(int Index)
        {
            SBUtils.__Global.CheckLicenseKey();
            FSharedResource.WaitToWrite();
            try
            {
                if (Index < FCertificateList.Count)
                {
                    FCertificateList.RemoveAt(Index);
                }

                FRebuildChains = true;
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Exposes the list object itself; access through it does not take FSharedResource.
        /// </summary>
        public TSBDisposableObjectList CertificateList
        {
            get
            {
                return FCertificateList;
            }
        }

        public override TElCustomCertStorage.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }
    }
}
