/*
 * Provides the shared base layer for archive code: a process-wide settings holder, an archive
 * error type, an abstract archive component, an abstract tree node for archive entries, and a
 * processing unit that pushes bytes to one output target. An archive object holds a work stream,
 * open and read-only flags, a progress handler chain and a root directory entry. Each directory
 * entry keeps its children in an untyped list and reads its name, sizes and dates through abstract
 * accessors that a concrete format supplies. Processing units can be chained, each handing its
 * output to the next unit's ProcessBlock, and a run is bracketed by InitializeProcessing and
 * FinalizeProcessing.
 */
namespace SBArcBase
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.InteropServices;

    using SBUtils;

    //
    // Special variables for internal purposes
    //
    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="__Global"]/*'/>
    [ComVisible(true)]
    public class __Global
    {
        internal const string SNoOutputHandler = "No output handler";

        /// <summary>
        /// Process-wide counter shared by every caller; it starts at 0 and, in this class, only
        /// TickCounter changes it.
        /// </summary>
        internal static long G_TickCounter = 0;

        /// <summary>
        /// Static, so one value holds for every archive in the process; it stays false until
        /// SetUseUTCTimeInNewEntries changes it.
        /// </summary>
        internal static bool UseUTCTimeInNewEntries = false;

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="__Global.TickCounter"]/*'/>
        public static void TickCounter()
        {
            // Adds one to the shared counter; the increment is a plain ++ with no locking around
            // it.
            G_TickCounter++;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="__Global.GetUseUTCTimeInNewEntries"]/*'/>
        public static bool GetUseUTCTimeInNewEntries()
        {
            return UseUTCTimeInNewEntries;
        }

        /// <summary>
        /// Changes the setting for all later readers in the process at once, not for one archive
        /// object.
        /// </summary>
        public static void SetUseUTCTimeInNewEntries(bool value)
        {
            UseUTCTimeInNewEntries = value;
        }
    }

    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="Unit"]/*'/>
    [ComVisible(true)]
    public class Unit : __Global
    {
        /// <summary>
        /// Adds no members; C# lets inherited static members be named through a derived class, so
        /// the members of __Global can also be reached as Unit members.
        /// </summary>
        public Unit()
            : base()
        {

        }
    }

    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="EElArcError"]/*'/>
    [ComVisible(true)]
    public class EElArcError : ESecureBlackboxError
    {
        /// <summary>
        /// Every constructor here passes its arguments unchanged to the matching
        /// ESecureBlackboxError constructor; the overloads only differ in whether a supplementary
        /// code is present and whether each parameter is an int or a string.
        /// </summary>
        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElArcError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        public EElArcError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElArcError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElArcError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElArcError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElArcError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElArcError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElArcError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElArcError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElArcError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        public EElArcError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }
        /// <summary>
        /// Argument types pick the meaning: (5, 7, "x") lands here with 7 as the supplementary
        /// code, while (5, "x", 7) goes to the overload that takes 7 as a format parameter.
        /// </summary>
        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        public EElArcError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }
        public EElArcError(string AMessage)
            : base(AMessage)
        {
        }

    }

    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElBaseArchive"]/*'/>
    [ToolboxItem(false)]
    [ComVisible(true)]
    public abstract class TElBaseArchive : TSBComponentBase
    {
        // Local variables
        protected Stream FWorkStream;
        /// <summary>
        /// The base class only initialises this flag; it never reads it.
        /// </summary>
        protected bool FOwnStream;
        /// <summary>
        /// Backs Opened; the base class only sets it false in the constructor, so Open and Close
        /// overrides must set and clear it for the property to report the real state.
        /// </summary>
        protected bool FOpened;
        /// <summary>
        /// Backs IsReadOnly; after the constructor the base never writes it, so the ReadOnly
        /// argument of Open(string, bool) reaches the property only if an override stores it here.
        /// </summary>
        protected bool FIsReadOnly;
        /// <summary>
        /// Delegate chain behind OnProgress; it is null while no handler is attached, so code that
        /// raises progress must check for null first.
        /// </summary>
        protected TSBProgressEvent caf;
        /// <summary>
        /// Root of the archive's entry tree; it is null until a subclass builds it, and Destroy
        /// sets it back to null.
        /// </summary>
        protected TElArchiveDirectoryEntry FDirectory;
        protected bool FDisposed;

        // public methods
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElBaseArchive.Create"]/*'/>
        public TElBaseArchive(TSBComponentBase AOwner)
        {
            // Starts closed, writable, with no stream, no progress handlers and no directory.
            FWorkStream = null;
            FOwnStream = false;
            FOpened = false;
            FIsReadOnly = false;
            caf = null;
            FDirectory = null;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElBaseArchive.Destroy"]/*'/>
        public override void Destroy()
        {
            // Only the references are dropped: this body neither closes FWorkStream nor destroys
            // FDirectory, and it does not look at FOwnStream.
            FWorkStream = null;
            FDirectory = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns the one shared MetaClass object; being virtual, a subclass can return its own
        /// metaclass instead.
        /// </summary>
        public virtual MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElBaseArchive.Open"]/*'/>
        public abstract void Open(string FileName, bool ReadOnly);
        /// <summary>
        /// Unlike the file-name overload, this one receives no ReadOnly flag.
        /// </summary>
        public abstract void Open(Stream Stream);

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElBaseArchive.Close"]/*'/>
        public abstract void Close();

        // published properties
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElBaseArchive.Opened"]/*'/>
        public bool Opened { get { return FOpened; } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElBaseArchive.IsReadOnly"]/*'/>
        public bool IsReadOnly { get { return FIsReadOnly; } }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElBaseArchive.OnProgress"]/*'/>
        public event TSBProgressEvent OnProgress { add { caf = (TSBProgressEvent)Delegate.Combine(caf, value); } remove { caf = (TSBProgressEvent)Delegate.Remove(caf, value); } }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElBaseArchive.MetaClass"]/*'/>
        public class MetaClass
        {
            /// <summary>
            /// Created once by the static constructor before first use and never replaced, so
            /// Instance and GetMetaClass always return the same object.
            /// </summary>
            internal static readonly MetaClass fInstance;

            public MetaClass()
            {
            }

            public static MetaClass Instance { get { return fInstance; } }
            public virtual Type ActualType { get { return typeof(TElBaseArchive); } }

            /// <summary>
            /// TElBaseArchive is abstract, so the base metaclass cannot build an instance; calling
            /// this always throws a plain Exception.
            /// </summary>
            public virtual object @new(TSBComponentBase AOwner)
            {
                throw new Exception("abstract method");
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }
        }
    }

    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry"]/*'/>
    [ComVisible(true)]
    public abstract class TElArchiveDirectoryEntry : TSBDisposableBase
    {
        // Local variables
        protected internal TElBaseArchive FOwner;
        /// <summary>
        /// Parent in the entry tree; null for a new entry and after Destroy. None of the list
        /// methods below sets it.
        /// </summary>
        protected internal TElArchiveDirectoryEntry FParent;
        /// <summary>
        /// Child entries as an untyped list; it accepts duplicates and any object, which is why
        /// reads cast with as.
        /// </summary>
        protected internal ArrayList FEntries;
        /// <summary>
        /// Backs IsDirectory; false for every new entry until SetIsDirectory or an override changes
        /// it.
        /// </summary>
        protected internal bool FIsDirectory;

        // getters/setters
        protected internal abstract ulong GetCompressedSize();
        protected internal abstract DateTime GetFileDateCreated();
        protected internal abstract DateTime GetFileDateModified();
        protected internal abstract DateTime GetFileDateAccessed();
        protected internal abstract string GetFileName();
        protected internal abstract ulong GetFileSize();
        protected internal abstract void SetCompressedSize(ulong Value);
        protected internal abstract void SetFileDateCreated(DateTime Value);
        protected internal abstract void SetFileDateModified(DateTime Value);
        protected internal abstract void SetFileDateAccessed(DateTime Value);
        protected internal abstract void SetFileName(string Value);
        protected internal abstract void SetFileSize(ulong Value);

        // linked lists support
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.InternalGetEntries"]/*'/>
        protected internal TElArchiveDirectoryEntry InternalGetEntries(int Index)
        {
            TElArchiveDirectoryEntry Result = default(TElArchiveDirectoryEntry);
            // Only the upper bound is checked: with Count 3, Index 3 gives null, but Index -1
            // reaches the ArrayList indexer, which throws ArgumentOutOfRangeException.
            if (Index < FEntries.Count)
            {
                // as gives null when the stored object is not a directory entry, so a null result
                // does not always mean the index was out of range.
                Result = FEntries[Index] as TElArchiveDirectoryEntry;
            }
            else
            {
                Result = null;
            }
            return Result;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.InternalRemoveEntry"]/*'/>
        protected internal bool InternalRemoveEntry(TElArchiveDirectoryEntry Entry)
        {
            bool Result = false;
            // The result is true whether or not Entry was in the list; ArrayList.Remove takes out
            // only the first matching item and does nothing when none matches.
            Result = true;
            FEntries.Remove(Entry);
            return Result;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.AddEntry"]/*'/>
        protected internal int AddEntry(TElArchiveDirectoryEntry Entry)
        {
            // Returns the zero-based position of the new item; the same entry can be added more
            // than once, and its FParent is not touched.
            return FEntries.Add(Entry);
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.ClearEntries"]/*'/>
        protected internal virtual void ClearEntries()
        {
            // Only the references are dropped; the child entries are not destroyed by this base
            // version.
            FEntries.Clear();
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.GetCount"]/*'/>
        protected internal int GetCount()
        {
            return FEntries.Count;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.GetIsDirectory"]/*'/>
        protected internal virtual bool GetIsDirectory()
        {
            return FIsDirectory;
        }

        protected internal virtual void SetIsDirectory(bool Value)
        {
            FIsDirectory = Value;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.TElArchiveDirectoryEntry"]/*'/>
        public TElArchiveDirectoryEntry()
            : this(null)
        {
        }

        /// <summary>
        /// Owner may be null, as the parameterless constructor passes it; the child list is always
        /// created, so the list methods find a list until Destroy runs.
        /// </summary>
        public TElArchiveDirectoryEntry(TElBaseArchive Owner)
        {
            FEntries = new ArrayList();
            FOwner = Owner;
            FParent = null;
            FIsDirectory = false;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.Destroy"]/*'/>
        public override void Destroy()
        {
            // Lets an override of ClearEntries release the children before the list itself is
            // released.
            if (FEntries.Count > 0)
            {
                ClearEntries();
            }

            // A ref argument must match the parameter type exactly, so the list goes through an
            // object variable, and whatever FreeAndNil leaves there is copied back into FEntries.
            object __ObjectToRelease = FEntries;
            SBUtils.__Global.FreeAndNil(ref (__ObjectToRelease));
            FEntries = (ArrayList)__ObjectToRelease;

            FOwner = null;
            FParent = null;
            base.Destroy();
        }

        // published properties
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.FileName"]/*'/>
        public string FileName { get { return GetFileName(); } set { SetFileName(value); } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.FileSize"]/*'/>
        public ulong FileSize { get { return GetFileSize(); } set { SetFileSize(value); } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.FileDateCreated"]/*'/>
        public DateTime FileDateCreated { get { return GetFileDateCreated(); } set { SetFileDateCreated(value); } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.FileDateModified"]/*'/>
        public DateTime FileDateModified { get { return GetFileDateModified(); } set { SetFileDateModified(value); } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.FileDateAccessed"]/*'/>
        public DateTime FileDateAccessed { get { return GetFileDateAccessed(); } set { SetFileDateAccessed(value); } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.CompressedSize"]/*'/>
        public ulong CompressedSize { get { return GetCompressedSize(); } set { SetCompressedSize(value); } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.IsDirectory"]/*'/>
        public bool IsDirectory { get { return GetIsDirectory(); } set { SetIsDirectory(value); } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArchiveDirectoryEntry.EntriesCount"]/*'/>
        public int EntriesCount { get { TElArchiveDirectoryEntry @this = this; return @this.GetCount(); } }
    }

    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit"]/*'/>
    [ComVisible(true)]
    public class TElArcProcessingUnit : TSBDisposableBase
    {
        // Local variables
        protected TSBArcWriteEvent FOutputEvent;
        /// <summary>
        /// Second choice of output target, used only when no downstream unit is set.
        /// </summary>
        protected Stream FOutputStream;
        /// <summary>
        /// Next unit in a chain; when set, it takes all output and the stream and event are
        /// ignored.
        /// </summary>
        protected TElArcProcessingUnit FOutputProcessingUnit;
        protected TSBArcReadEvent FOnRead;
        protected TSBArcWriteEvent FOnWrite;
        /// <summary>
        /// The base class only resets this in InitializeProcessing; advancing it is left to
        /// subclasses or callers through the property.
        /// </summary>
        protected ulong FProcessedData;
        /// <summary>
        /// Counts bytes handed on through DoOutputData since the last InitializeProcessing.
        /// </summary>
        protected ulong FWrittenData;
        /// <summary>
        /// True between InitializeProcessing and FinalizeProcessing.
        /// </summary>
        protected bool FProcessingInProgress;

        // protected methods
        //
        //   DoOutputData method
        //
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.DoOutputData"]/*'/>
        protected virtual void DoOutputData(byte[] Buffer, int Index, int Size)
        {
            // Each block goes to exactly one target, in a fixed priority: downstream unit, then
            // stream, then event. With none set the bytes go nowhere, but they are still counted
            // below.
            if (FOutputProcessingUnit != null)
            {
                // Size is passed by reference, so the downstream unit may change it, and the
                // changed value is what gets counted: hand on 100 bytes, the downstream unit sets
                // Size to 60, and WrittenData grows by 60.
                FOutputProcessingUnit.ProcessBlock(Buffer, Index, ref Size);
            }
            else if (FOutputStream != null)
            {
                FOutputStream.Write(Buffer, Index, Size);
            }
            else if (FOutputEvent != null)
            {
                FOutputEvent(this, Buffer, Index, Size);
            }
            // The int Size becomes a ulong here, so callers must pass zero or more; a negative
            // value cannot be represented as a byte count.
            FWrittenData += (ulong)(Size);
        }


        // public methods
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.Create"]/*'/>
        public TElArcProcessingUnit()
            : base()
        {
            FOutputEvent = null;
            FOutputStream = null;
            FOutputProcessingUnit = null;
            FProcessedData = 0;
            FWrittenData = 0;
            FProcessingInProgress = false;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.Destroy"]/*'/>
        public override void Destroy()
        {
            // Clears the stream and downstream links without closing or destroying them;
            // FOutputEvent is kept.
            FOutputStream = null;
            FOutputProcessingUnit = null;
            base.Destroy();
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.InitializeProcessing"]/*'/>
        public virtual void InitializeProcessing()
        {
            // Starts a run by putting both counters back to zero, so they count this run only.
            FProcessedData = 0;
            FWrittenData = 0;
            FProcessingInProgress = true;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.ProcessBlock"]/*'/>
        public virtual void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.FinalizeProcessing"]/*'/>
        public virtual void FinalizeProcessing()
        {
            // Ends the run without resetting the counters, so ProcessedData and WrittenData can
            // still be read afterwards; the base does not flush anything.
            FProcessingInProgress = false;
        }

        // published properties
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.OutputEvent"]/*'/>
        public TSBArcWriteEvent OutputEvent { get { return FOutputEvent; } set { FOutputEvent = value; } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.OutputStream"]/*'/>
        public Stream OutputStream { get { return FOutputStream; } set { FOutputStream = value; } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.OutputProcessingUnit"]/*'/>
        public TElArcProcessingUnit OutputProcessingUnit { get { return FOutputProcessingUnit; } set { FOutputProcessingUnit = value; } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.ProcessedData"]/*'/>
        public ulong ProcessedData { get { return FProcessedData; } set { FProcessedData = value; } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElArcProcessingUnit.WrittenData"]/*'/>
        public ulong WrittenData { get { return FWrittenData; } set { FWrittenData = value; } }
    }
}
