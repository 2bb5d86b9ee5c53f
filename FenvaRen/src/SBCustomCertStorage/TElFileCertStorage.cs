/*
 * Keeps certificates in one file, loading it lazily into the inherited list through
 * LoadFromBufferPKCS7 and writing it back through SaveToBufferPKCS7. Count, certificate lookup and
 * Validate load the file on first use. Reload discards the list and reads the file again.
 * SaveOptions decides when the list goes back to disk: bit 1 on Destroy, bit 2 before switching to
 * another file, and bit 4 after each Add, Remove or Clear. Adds, removes, clearing and lookups by
 * index take FSharedResource's write or read lock.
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
    [System.ComponentModel.ToolboxItem(true)]
    [SBTypes.PopulateAsyncMethods(true)]
    [ComVisible(true)]
    public class TElFileCertStorage : TElCustomCertStorage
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
                    return typeof(TElFileCertStorage);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            new public object @new(System.ComponentModel.Component Owner)
            {
                return new TElFileCertStorage(Owner);
            }

            new public object @new()
            {
                return new TElFileCertStorage();
            }
        }

        private string FFileName;

        private bool FLoaded;

        private TSBFileCertStorageAccessType FAccessType;

        private short FSaveOptions;

        /// <summary>
        /// With no file name it returns without marking the storage loaded, so each later lazy
        /// check calls it again. Otherwise the whole file is read into one buffer and parsed. If
        /// opening or parsing throws, FLoaded stays false and the exception propagates.
        /// </summary>
        protected void LoadFromFile()
        {
            if (SBStrUtils.__Global.StringIsEmpty(FFileName))
                return;

            if (!FLoaded)
            {
                System.IO.Stream FStream = null;
                byte[] Buffer = null;

                try
                {
                    FStream = new System.IO.FileStream(FFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read,
                        System.IO.FileShare.Read);
                    int Len = (int)(FStream.Length);
                    SBUtils.__Global.SetLength(ref Buffer, Len);
                    FStream.Read(Buffer, 0, Len);
                    LoadFromBufferPKCS7(Buffer);
                }
                finally
                {
                    if (FStream != null)
                        FStream.Close();
                }
            }

            FLoaded = true;
        }

        /// <summary>
        /// Empties the list from the front under the write lock; FLoaded is left as it is.
        /// </summary>
        protected void InternalClear()
        {
            FSharedResource.WaitToWrite();
            try
            {
                while (FCertificateList.Count > 0)
                {
                    object O = FCertificateList.Extract(FCertificateList[0]);
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// FLoaded is set before the write, so the empty list counts as the file's contents and the
        /// new file is not read back. On failure the handler may rethrow; otherwise
        /// EElCertStorageError is raised.
        /// </summary>
        protected void CreateEmptyStorage()
        {
            InternalClear();

            try
            {
                FLoaded = true;
                SaveToFile(FFileName);
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;

                throw new EElCertStorageError("Unable to mount file storage");
            }
        }

        /// <summary>
        /// Loads lazily, so the count includes the file's certificates.
        /// </summary>
        protected override int GetCount()
        {
            if (!FLoaded)
                LoadFromFile();
            return FCertificateList.Count;
        }

        /// <summary>
        /// Does nothing if the name is unchanged according to CompareStr.
        /// </summary>
        protected void SetFileName(string FileName)
        {
            if (SBUtils.__Global.CompareStr(FileName, FFileName) != 0)
            {
                // The bit 2 save must come before the list is cleared and the name changes;
                // otherwise the old file would be written empty, or its contents would go to the
                // new name.
                if (((((2 & FSaveOptions) == 2) && (FFileName ?? "").Length > 0)))
                    Save();

                InternalClear();
                FFileName = FileName;
                FLoaded = false;
                // A file that does not exist is created empty at once.
                if (!(System.IO.File.Exists(FileName)))
                    CreateEmptyStorage();

                // In immediate mode the new file is read now rather than on first use.
                if (TSBFileCertStorageAccessType.csatImmediate == FAccessType)
                    Reload();
            }
        }

        /// <summary>
        /// Switching to immediate mode loads at once if nothing is loaded yet; switching back to
        /// on-demand leaves the list alone.
        /// </summary>
        protected void SetAccessType(TSBFileCertStorageAccessType Value)
        {
            if (FAccessType != Value)
            {
                FAccessType = Value;
                if ((TSBFileCertStorageAccessType.csatImmediate == Value) && !(FLoaded))
                    LoadFromFile();
            }
        }

        /// <summary>
        /// Loads lazily; an index at or past Count yields null.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override SBX509.TElX509Certificate GetCertificates(int Index)
        {
            if (!FLoaded)
                LoadFromFile();

            FSharedResource.WaitToRead();
            try
            {
                if (Index < FCertificateList.Count)
                {
                    return FCertificateList[Index] as TElX509Certificate;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Starts unloaded in on-demand mode with SaveOptions 0, so nothing is saved automatically.
        /// </summary>
        public TElFileCertStorage(System.ComponentModel.Component Owner) :
            base(Owner)
        {
            FCertificateList = new TSBDisposableObjectList();
            FLoaded = false;
            FAccessType = TSBFileCertStorageAccessType.csatOnDemand;
            FSaveOptions = 0;
        }

        public TElFileCertStorage() : this(null)
        {
        }

        /// <summary>
        /// With SaveOptions bit 1, the list is written before its certificates are freed.
        /// </summary>
        public override void Destroy()
        {
            if ((1 & FSaveOptions) == 1)
                Save();

            FSharedResource.WaitToWrite();
            try
            {
                object O;

                while (FCertificateList.Count > 0)
                {
                    O = FCertificateList.Extract(FCertificateList[0])
                        as TElX509Certificate;

                    object tv0;

                    tv0 = O;
                    SBUtils.__Global.FreeAndNil(ref tv0);
                    O = (TElX509Certificate)tv0;
                }

                object tv1;

                tv1 = FCertificateList;
                SBUtils.__Global.FreeAndNil(ref tv1);
                FCertificateList = (TSBDisposableObjectList)tv1;
            }
            finally
            {
                FSharedResource.Done();
            }

            base.Destroy();
        }

        /// <summary>
        /// Reason and the invalid result are preset and returned as they are when loading leaves
        /// the storage unloaded, as it does with an empty file name; otherwise the base class
        /// validates.
        /// </summary>
        public override TSBCertificateValidity Validate
        (TElX509Certificate Certificate, ref int Reason,
        bool CheckCACertDates, System.DateTime ValidityMoment)
        {
            SBUtils.__Global.CheckLicenseKey();

            TSBCertificateValidity Result = TSBCertificateValidity.cvInvalid;
            Reason = 1;

            if (!FLoaded)
                LoadFromFile();

            if (!FLoaded)
                return Result;

            return base.Validate(Certificate, ref Reason, CheckCACertDates, ValidityMoment);
        }

        /// <summary>
        /// The private key is cloned here only when CopyPrivateKey is set. With bit 4 of
        /// SaveOptions, each change is written to the file at once.
        /// </summary>
        public override void Add(SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey = true)
        {
            if (X509Certificate == null)
                return;

            SBUtils.__Global.CheckLicenseKey();
            FRebuildChains = true;

            // The clone is built before the write lock, so the lock covers only the list
            // insertion.
            TElX509Certificate C = new TElX509Certificate(null);
            X509Certificate.Clone(C, CopyPrivateKey);

            if (FCryptoProviderManager != null)
                C.CryptoProviderManager = FCryptoProviderManager;

            FSharedResource.WaitToWrite();
            try
            {
                FCertificateList.Add(C);
            }
            finally
            {
                FSharedResource.Done();
            }

            if (4 == (FSaveOptions & 4))
                Save();
        }

        public override void Remove(int Index)
        {
            if (!FLoaded)
                LoadFromFile();

            // The read lock is dropped and a write lock taken, so another writer can run in
            // between. The index is rechecked after the upgrade.
            FSharedResource.WaitToRead();
            if (Index < FCertificateList.Count && Index >= 0)
            {
                FSharedResource.Done();
                FSharedResource.WaitToWrite();
                try
                {
                    if (Index < FCertificateList.Count && Index >= 0)
                    {
                        FCertificateList.RemoveAt(Index);
                        FRebuildChains = true;
                    }
                }
                finally
                {
                    FSharedResource.Done();
                }

                if (4 == (FSaveOptions & 4))
                    Save();
            }
            else
                FSharedResource.Done();
        }

        /// <summary>
        /// FLoaded is untouched, so with bit 4 set the file is overwritten with an empty list.
        /// </summary>
        public override void Clear()
        {
            InternalClear();

            if (4 == (FSaveOptions & 4))
                Save();
        }

        /// <summary>
        /// The buffer is sized in two passes: the first call, made with an empty buffer, reports
        /// the needed length in BLen, and the second call fills it. The file is written only if
        /// that second call succeeds, and FileMode.Create replaces any existing file.
        /// </summary>
        public void SaveToFile(string FileName)
        {
            byte[] Buffer = null;

            if ((FileName ?? "").Length == 0)
                return;

            int BLen = 0;
            SBUtils.__Global.SetLength(ref Buffer, BLen);
            SaveToBufferPKCS7(ref Buffer, ref BLen);
            SBUtils.__Global.SetLength(ref Buffer, BLen);
            if (SaveToBufferPKCS7(ref Buffer, ref BLen))
            {
                System.IO.Stream FStream = null;

                try
                {
                    SBUtils.__Global.SetLength(ref Buffer, BLen);
                    FStream = new System.IO.FileStream(FileName, System.IO.FileMode.Create
                        , System.IO.FileAccess.Write, System.IO.FileShare.None);
                    FStream.Write(Buffer, 0, Buffer != null ? Buffer.Length : 0);
                }
                finally
                {
                    if (FStream != null)
                        FStream.Close();
                }
            }
        }

        /// <summary>
        /// A loaded list is cleared and marked unloaded first, so the file is read fresh instead of
        /// being skipped by LoadFromFile.
        /// </summary>
        public void Reload()
        {
            SBUtils.__Global.CheckLicenseKey();

            if (FLoaded)
            {
                InternalClear();
                FLoaded = false;
            }

            LoadFromFile();
        }

        /// <summary>
        /// An unloaded storage is read first. If that read fails and the handler lets it pass, the
        /// storage is marked loaded anyway and the current list is written. With an empty file name
        /// nothing is written, because LoadFromFile leaves FLoaded false.
        /// </summary>
        public void Save()
        {
            try
            {
                if (!FLoaded)
                    LoadFromFile();
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                FLoaded = true;
            }

            if (FLoaded)
                SaveToFile(FFileName);
        }

        public string FileName
        {
            get
            {
                return FFileName;
            }
            set
            {
                SetFileName(value);
            }
        }

        public TSBFileCertStorageAccessType AccessType
        {
            get
            {
                return FAccessType;
            }
            set
            {
                SetAccessType(value);
            }
        }

        /// <summary>
        /// Bit 1 saves on Destroy, bit 2 saves before the file name changes, and bit 4 saves after
        /// each Add, Remove or Clear.
        /// </summary>
        public short SaveOptions
        {
            get
            {
                return FSaveOptions;
            }
            set
            {
                FSaveOptions = value;
            }
        }

        public override TElCustomCertStorage.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }
    }
}
