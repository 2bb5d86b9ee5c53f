/*
 * Converts characters between Unicode code points and byte encodings. A base charset writes its
 * output bytes into an attached conversion buffer. Table charsets load a conversion table once per
 * resource ID into a global hashtable shared by all instances, then map code points through it.
 * Mixed charsets try a list of inner charsets in order, and converting charsets wrap a base
 * charset and remap the two-byte pairs it reads or writes. Each class has a nested MetaClass
 * singleton that acts as its factory (the @new overloads) and policy holder, and the buffer must
 * be attached before any method that writes output is called.
 */
using System;
using System.IO;

namespace SBChSConvBase
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class TPlCharset: IPlCharset
    {
        /// <summary>
        /// Target for every byte this charset writes; set through SetBuffer, so composite charsets
        /// can hand the same buffer to their inner charsets.
        /// </summary>
        internal IPlConvBuffer fBuffer;
        /// <summary>
        /// Added to each byte value written by WriteString and by the table mappings; mixed
        /// charsets add their own Shift on top of each inner charset's shift.
        /// </summary>
        internal int fShift;

        /// <summary>
        /// Virtual so that mixed and converting charsets can pass the same buffer to their inner
        /// charsets; the Buffer property setter also routes through here.
        /// </summary>
        protected internal virtual void SetBuffer(IPlConvBuffer Value)
        {
            fBuffer = Value;
        }
        /// <summary>
        /// The interface members forward to the protected virtual ones, so subclass overrides also
        /// take effect when the object is used through IPlCharset.
        /// </summary>
        void IPlCharset.SetBuffer(IPlConvBuffer Value)
        {
            SetBuffer( Value);
        }

        /// <summary>
        /// Comma-separated alias list whose first entry becomes the name in GetName; empty here, so
        /// GetResID falls back to the "@:" form.
        /// </summary>
        protected internal virtual string GetAliases()
        {
            return "";
        }

        string IPlCharset.GetAliases()
        {
            return GetAliases();
        }

#pragma warning disable 108
        /// <summary>
        /// Subclasses can override this to pick another replacement code point; WriteDefaultChar
        /// encodes whatever it returns.
        /// </summary>
        protected internal virtual uint GetDefaultChar()
#pragma warning restore 108
        {
            return 63; // '?';
        }
#pragma warning disable 108
        uint IPlCharset.GetDefaultChar()
#pragma warning restore 108
        {
            return GetDefaultChar();
        }

#pragma warning disable 108
        /// <summary>
        /// Clears the attached buffer with the argument false; does nothing when no buffer is
        /// attached.
        /// </summary>
        protected internal virtual void Reset()
#pragma warning restore 108
        {
            TPlCharset UnnamedParam = this;
            {
                if (UnnamedParam.Buffer != null)
                    UnnamedParam.Buffer.Clear(false);
            }
        }
#pragma warning disable 108
        void IPlCharset.Reset()
#pragma warning restore 108
        {
            Reset();
        }

        /// <summary>
        /// No-op here; TPlTableCharset overrides it to drop its cached table.
        /// </summary>
        protected internal virtual void FinalizeCharset()
        {
        }

        /// <summary>
        /// Builds the key used both to find the embedded resource and to cache the conversion
        /// table. For example, TPlASCII's aliases give the name "us-ascii", so the key is
        /// "us-ascii:TPlASCII"; a charset with no aliases gets "@:" plus its class name.
        /// </summary>
        protected internal string GetResID()
        {
            TPlCharset UnnamedParam = this;
            {
                string S;

                S = GetName();
                if ( S != null && S.Length > 0)
                    S = S + ":" + UnnamedParam.GetType().Name;
                else
                    S = "@:" + UnnamedParam.GetType().Name;
                return S;
            }
        }

#pragma warning disable 108
        /// <summary>
        /// Encodes the default character with this charset's own ConvertFromUCS, so the result is
        /// that method's byte count; a -1 failure cast to uint becomes 4294967295.
        /// </summary>
        protected internal virtual uint WriteDefaultChar()
#pragma warning restore 108
        {
            return (uint)ConvertFromUCS( GetDefaultChar());
        }
#pragma warning disable 108
        uint IPlCharset.WriteDefaultChar()
#pragma warning restore 108
        {
            return WriteDefaultChar();
        }

#pragma warning disable 108
        /// <summary>
        /// The header and line hooks return the number of bytes they wrote; the base class writes
        /// none.
        /// </summary>
        protected internal virtual uint WriteFileHeader()
#pragma warning restore 108
        {
            return 0;
        }
#pragma warning disable 108
        uint IPlCharset.WriteFileHeader()
#pragma warning restore 108
        {
            return WriteFileHeader();
        }

        protected internal virtual uint WriteLineBegin()
        {
            return 0;
        }

        uint IPlCharset.WriteLineBegin()
        {
            return WriteLineBegin();
        }

        protected internal virtual uint WriteLineEnd()
        {
            return 0;
        }

        uint IPlCharset.WriteLineEnd()
        {
            return WriteLineEnd();
        }

        /// <summary>
        /// Writes Str one byte at a time, adding fShift to each byte, and returns the input length.
        /// A null or empty Str returns 0 without touching Buffer. The byte cast wraps, so 0xF0 with
        /// a shift of 0x20 gives 0x110, which is written as 0x10.
        /// </summary>
        protected internal uint WriteString(byte[] Str)
        {
            TPlCharset UnnamedParam = this;
            {
                byte[] C;
                uint Result;

                C = new byte[1];
                Result = Str != null ? (uint)Str.Length : 0;
                if ( Result > 0)
                {
                    int I = 0, I_ = ( int) ( Result - 1);
                    if ( I <= I_)
                        do
                        {
                            C[0 + 0] = (byte)( Str[ I + 0] + UnnamedParam.fShift);
                            UnnamedParam.Buffer.Put(C, 0, 1);
                            I++;
                        }
                        while (! ( I == I_ + 1));
                }
                return Result;
            }
        }
        uint IPlCharset.WriteString(byte[] Str)
        {
            return WriteString( Str);
        }

        public partial class MetaClass
        {
            /// <summary>
            /// Singleton created by the static constructor; the static helpers on the outer class
            /// delegate to it.
            /// </summary>
            internal static readonly TPlCharset.MetaClass fInstance;
            public MetaClass()
            {
            }

            public static TPlCharset.MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            /// <summary>
            /// Each derived MetaClass overrides this to report the charset type it creates.
            /// </summary>
            public virtual Type ActualType
            {
                get
                {
                    return typeof(TPlCharset);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            /// <summary>
            /// Creates the shared table cache lazily with double-checked locking. The lock is taken
            /// on the TPlTableCharset metaclass singleton because the hashtable itself may still be
            /// null and cannot be locked.
            /// </summary>
            protected internal virtual System.Collections.Hashtable GetConversionTablesHashTable()
            {
                if (__Global.ConversionTablesHashTable == null)
                {
                    System.Threading.Monitor.Enter(TPlTableCharset.MetaClass.Instance);
                    try
                    {
                        // The second check under the lock stops two threads that both passed the
                        // first check from each creating a table and overwriting the other's.
                        if (__Global.ConversionTablesHashTable == null)
                            __Global.ConversionTablesHashTable = new System.Collections.Hashtable();
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(TPlTableCharset.MetaClass.Instance);
                    }
                }
                return __Global.ConversionTablesHashTable;
            }

            /// <summary>
            /// False for the base class; the table and mixed metaclasses return true, and
            /// GetConversionTable loads resource data only when this is true.
            /// </summary>
            protected internal virtual bool AllowSerializationData()
            {
                return false;
            }

            /// <summary>
            /// Factory overloads that mixed and converting charsets use to build their inner
            /// charsets from a metaclass; each derived metaclass overrides them to construct its
            /// own type.
            /// </summary>
            public virtual object @new()
            {
                return new TPlCharset();
            }

            public virtual object @new(int Shift)
            {
                return new TPlCharset(Shift);
            }

            public virtual object @new(bool NoInit)
            {
                return new TPlCharset(NoInit);
            }
        }

        /// <summary>
        /// The setter goes through SetBuffer, so assigning an inner charset's Buffer also reaches
        /// that charset's own inner charsets.
        /// </summary>
        protected internal IPlConvBuffer Buffer
        {
            get
            {
                return fBuffer;
            }
            set
            {
                SetBuffer(value);
            }
        }

        #region Methods

        /// <summary>
        /// The static helpers call the singleton, so they use the base MetaClass behaviour even
        /// when called from a subclass context.
        /// </summary>
        protected internal static System.Collections.Hashtable GetConversionTablesHashTable()
        {
            return MetaClass.fInstance.GetConversionTablesHashTable();
        }

        protected internal static bool AllowSerializationData()
        {
            return MetaClass.fInstance.AllowSerializationData();
        }

        protected internal static int IntegerFromBytes(byte[] B, int iOffset)
        {
            return MetaClass.fInstance.IntegerFromBytes(B, iOffset);
        }

        public TPlCharset()
        {
        }

        /// <summary>
        /// Chains to the default constructor first, then stores the shift.
        /// </summary>
        public TPlCharset(int Shift)
            : this()
        {
            fShift = Shift;
        }

        public TPlCharset(bool NoInit)
        {
        }

        /// <summary>
        /// The base accepts every code point; subclasses narrow this to what their tables or inner
        /// charsets can encode.
        /// </summary>
        public virtual bool CanConvert(uint Char)
        {
            return true;
        }

        /// <summary>
        /// Subclasses must override; the base passes the class and method name to
        /// __Global.AbstractError and returns 0 if that call returns.
        /// </summary>
        public virtual int ConvertFromUCS(uint Char)
        {
            TPlCharset UnnamedParam = this;
            {
                __Global.AbstractError(UnnamedParam.GetType().Name, "ConvertFromUCS");
                return 0;
            }
        }

        /// <summary>
        /// Char is set to U+FFFD, the Unicode replacement character, before the error call so the
        /// out parameter is always assigned.
        /// </summary>
        public virtual int ConvertToUCS(System.IO.Stream Stream, out uint Char)
        {
            TPlCharset UnnamedParam = this;
            {
                Char = 0xFFFD;
                __Global.AbstractError(UnnamedParam.GetType().Name, "ConvertToUCS");
                return 0;
            }
        }

        /// <summary>
        /// Callers treat the result as the number of source bytes consumed, with 0 or less meaning
        /// no character was decoded, and Char as the decoded code point.
        /// </summary>
        public virtual int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
        {
            TPlCharset UnnamedParam = this;
            {
                Char = 0xFFFD;
                __Global.AbstractError(UnnamedParam.GetType().Name, "ConvertBufferToUCS");
                return 0;
            }
        }

        /// <summary>
        /// Decodes characters until the source is used up, the decoder consumes nothing, or the
        /// destination is full. DstCount is the destination capacity on entry and the number of
        /// UTF-16 units written on return; the result is the number of source bytes consumed.
        /// </summary>
        public int ConvertBufferToUTF16(byte[] SrcBuffer, int SrcOffset, int SrcCount, bool IsLastChunk, ref char[] DstBuffer, int DstOffset, ref int DstCount)
        {
            int Result;
            int C, N;
            uint UC;

            Result = 0;
            // An empty source writes nothing and reports 0 units.
            if(SrcCount <= 0)
            {
                DstCount = 0;
                return Result;
            }
            N = 0;
            while (true)
            {
                if (SrcCount <= 0)
                    break;
                // Each call decodes one character from the bytes still left, with SrcOffset and
                // SrcCount advanced by what it consumed.
                C = ConvertBufferToUCS( SrcBuffer, SrcOffset, SrcCount, IsLastChunk, out UC);
                // Stops when the decoder consumes nothing, so bytes it cannot use yet remain
                // uncounted in the result.
                if ( C <= 0)
                    break;
                Result = Result + C;
                SrcOffset = SrcOffset + C;
                SrcCount = SrcCount - C;
                // A decoded 0xFFFF consumes its bytes but writes no output unit.
                if ( UC != 0xFFFF)
                {
                    // Values beyond U+10FFFF are written as '?' (0x3F).
                    if ( UC > 0x10FFFF)
                        UC = 0x3F;
                    if ( UC > 0xFFFF)
                    { // surrogate pair
                        // A pair is written only when both units fit. Otherwise the loop stops,
                        // and the source bytes for this character are not counted in the result.
                        if ( N + 2 > DstCount)
                        {
                          Result = Result - C;
                          break;
                        }
                         (UC) = (uint)( UC - 0x10000);
                        // Worked example: U+1F600 minus 0x10000 is 0xF600; 0xF600 >> 10 is 0x3D,
                        // giving the high unit 0xD83D, and 0xF600 & 0x3FF is 0x200, giving the low
                        // unit 0xDE00.
                        DstBuffer[ DstOffset + 0] = (char)(short)( ( UC >> 10) & 0x3FF | 0xD800);
                        DstBuffer[ DstOffset + 1] = (char)(short)( UC & 0x3FF | 0xDC00);
                        DstOffset = DstOffset + 2;
                        N = N + 2;
                    }
                    else
                    {
                        // A code point up to 0xFFFF needs one free destination slot.
                        if ( N + 1 > DstCount)
                        {
                          // Taking C back out of the result means a caller that advances its
                          // source by the result will feed these bytes again on its next call.
                          Result = Result - C;
                          break;
                        }
                        DstBuffer[ DstOffset + 0] = (char)(short)UC;
                        DstOffset++;
                        N++;
                    }
                }
            }  
            DstCount = N;
            return Result;
        }

        /// <summary>
        /// Subclasses must override; the base reports the call through __Global.AbstractError and
        /// returns an empty string.
        /// </summary>
        public virtual string GetCategory()
        {
            TPlCharset UnnamedParam = this;
            {
                __Global.AbstractError(UnnamedParam.GetType().Name, "GetCategory");
                return "";
            }
        }

        public virtual string GetDescription()
        {
            return "";
        }

        /// <summary>
        /// Takes the first alias before the first comma, or the whole alias string if it has none.
        /// For example, "us-ascii,ansi_x3.4-1968,..." gives "us-ascii".
        /// </summary>
        public virtual string GetName()
        {
            string Result;
            int I;

            Result = GetAliases();
            I = SBStrUtils.__Global.StringIndexOf(Result, ',');
            if (I >= 0)
                Result = SBStrUtils.__Global.StringSubstring(Result, 0, I - 0);
            return Result;
        }

        /// <summary>
        /// Each subclass overrides this to return its own singleton; TPlTableCharset code casts the
        /// result to its own MetaClass type.
        /// </summary>
        public virtual MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        #endregion Methods
    }
}
namespace SBChSConvBase
{
    /// <summary>
    /// One page of a conversion table. In the code below only PriorPageIndex and PriorPageChar are
    /// read, by TPlTableCharset.ConvertFromUCS.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public struct TPlConversionPage
    {
        public ushort[] Chars;
        public byte[] HiBytes;
        public System.Collections.BitArray Prefixes;
        public byte CharsLoIndex;
        public byte CharsHiIndex;
        /// <summary>
        /// ConvertFromUCS follows PriorPageIndex from a character's page toward page 0 and emits
        /// PriorPageChar at each step as an earlier byte of a multi-byte sequence.
        /// </summary>
        public byte PriorPageIndex;
        public byte PriorPageChar;
        public TPlConversionPage(ushort[] aChars, byte[] aHiBytes, System.Collections.BitArray aPrefixes, byte aCharsLoIndex, byte aCharsHiIndex, byte aPriorPageIndex, byte aPriorPageChar)
        {
            Chars = aChars;
            HiBytes = aHiBytes;
            Prefixes = aPrefixes;
            CharsLoIndex = aCharsLoIndex;
            CharsHiIndex = aCharsHiIndex;
            PriorPageIndex = aPriorPageIndex;
            PriorPageChar = aPriorPageChar;
        }
    }
}
namespace SBChSConvBase
{
    /// <summary>
    /// Conversion table shared through the global cache; copies of the struct share the same Pages
    /// and ToSingleByte arrays.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public struct TPlConversionTable
    {
        /// <summary>
        /// Code points up to this value are written directly as the byte Char + fShift.
        /// </summary>
        public int MaxDirectMapped;
        public int PagesCount;
        public TPlConversionPage[] Pages;
        /// <summary>
        /// The reverse-mapping fields are left out of serialization; the TPlTableCharset
        /// constructor calls GenerateBackTable when BackItemsCount is 0 and Pages is set.
        /// </summary>
        [NonSerialized]
        public uint BackItemsCount;
        [NonSerialized]
        public byte[] ToSingleByte;
        public TPlConversionTable( int aMaxDirectMapped, int aPagesCount, TPlConversionPage[] aPages, uint aBackItemsCount, byte[] aToSingleByte)
        {
            MaxDirectMapped = aMaxDirectMapped;
            PagesCount = aPagesCount;
            Pages = aPages;
            BackItemsCount = aBackItemsCount;
            ToSingleByte = aToSingleByte;
        }
    }
}
namespace SBChSConvBase
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class TPlTableCharset: TPlCharset
    {
        /// <summary>
        /// Per-instance copy of the table struct; its arrays are the same objects that are held in
        /// the cache.
        /// </summary>
        private TPlConversionTable fTable;
        /// <summary>
        /// Looks the table up in the shared cache without locking. On a miss it locks the cache,
        /// checks again, reads the resource stream named by GetResID, falls back to
        /// GetConversionTableFromEncoding when no stream exists, and caches the result under the
        /// same key.
        /// </summary>
        protected TPlConversionTable GetConversionTableFromResource()
        {
            TPlTableCharset UnnamedParam = this;
            {
                // Ensures the global hashtable exists before it is indexed and locked below; the
                // returned reference is ignored because the global field is read directly.
                UnnamedParam.GetMetaClass().GetConversionTablesHashTable();
                string ResID;
                object ht1;
                Stream resStr;
                System.Resources.ResourceManager resman;
                {
                    ResID = UnnamedParam.GetResID();
                    // Hashtable's indexer returns null for a missing key, which marks a cache
                    // miss.
                    ht1 = __Global.ConversionTablesHashTable[ResID];
                    if ( ht1 == null)
                    {
                        System.Threading.Monitor.Enter(__Global.ConversionTablesHashTable);
                        try
                        {
                            // Another thread may have loaded the table between the unlocked read
                            // and taking the lock.
                            ht1 = __Global.ConversionTablesHashTable[ResID];
                            if ( ht1 == null)
                            {
                                resman = new System.Resources.ResourceManager("EldoS.SecureBlackbox.Unicode", System.Reflection.Assembly.GetExecutingAssembly() );
                                try
                                {
                                    resStr = resman.GetObject( ResID) as Stream;
                                }
                                catch (Exception  ex)
                                {
                                    if ( SBUtils.__Global.DefaultExceptionHandler(ex))
                                        throw;
                                    // Mend: the charset resources were not recovered, so a missing
                                    // resource falls to the table of the .NET encoding below.
                                    resStr = null;
                                }
                                if (resStr == null)
                                {
                                    ht1 = UnnamedParam.GetConversionTableFromEncoding();
                                    // A nil table from the fallback means there is no data for
                                    // this charset, so the error carries the resource key and
                                    // nothing is cached.
                                    if (TPlTableCharset.MetaClass.Instance.IsEqualConversionTables((TPlConversionTable)ht1, __Global.cNilConvTable))
                                        throw new SBUtils.ESecureBlackboxError(145410, "Charset ID: \"" + ResID + "\" not defined in resource");
                                    __Global.ConversionTablesHashTable.Add( ResID, ht1);
                                    return (TPlConversionTable)ht1;
                                }
                                // Rewinds the stream before its length is checked and it is
                                // parsed.
                                resStr.Position = 0;
                                // An empty resource returns the nil table without caching it, so
                                // every later call repeats the lookup.
                                if ( resStr.Length == 0)
                                    return __Global.cNilConvTable;
                                else
                                {
                                    // Hashtable.Add throws on a duplicate key; the recheck under
                                    // the same lock that FinalizeCharset takes keeps the key
                                    // absent at this point.
                                    ht1 = TPlTableCharset.MetaClass.Instance.MakeConversionTableFromStream( resStr);
                                    __Global.ConversionTablesHashTable.Add( ResID, ht1);
                                }
                            }
                            return (TPlConversionTable)ht1;
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(__Global.ConversionTablesHashTable);
                        }
                    }
                    else
                        return (TPlConversionTable)ht1;
                }
            }
        }
        
        /// <summary>
        /// Never loads anything: returns the cached table for this charset, or the nil table when
        /// the cache does not exist yet or has no entry.
        /// </summary>
        protected TPlConversionTable GetConversionTableFromCache()
        {
            TPlTableCharset UnnamedParam = this;
            {
                object H;
                string S;
                {
                    if ( __Global.ConversionTablesHashTable == null)
                        return __Global.cNilConvTable;
                    S = UnnamedParam.GetResID();
                    H = __Global.ConversionTablesHashTable[ S];
                    if ( H == null)
                        return __Global.cNilConvTable;
                    else
                        return (TPlConversionTable)H;
                }
            }
        }

        protected internal static bool AllowSerializationData()
        {
            return ((MetaClass)(MetaClass.fInstance)).AllowSerializationData();
        }

        protected internal static TPlConversionTable MakeConversionTableFromStream(Stream Stream)
        {
            return ((MetaClass)(MetaClass.fInstance)).MakeConversionTableFromStream( Stream);
        }

        protected internal static bool IsEqualConversionTables(TPlConversionTable Tab1, TPlConversionTable Tab2)
        {
            return ((MetaClass)(MetaClass.fInstance)).IsEqualConversionTables( Tab1, Tab2);
        }

        /// <summary>
        /// The base returns an empty array; TPlASCII overrides this to return its own extra data.
        /// </summary>
        protected internal virtual byte[] GetAdditionalFromUCS()
        {
            byte[] Result = default(byte[]);
            SBUtils.__Global.SetLength(ref Result, 0);
            return Result;
        }

        /// <summary>
        /// Loads from resources only when this charset's metaclass allows serialization data;
        /// otherwise the charset stays on the nil table.
        /// </summary>
        protected internal virtual TPlConversionTable GetConversionTable()
        {
            TPlTableCharset UnnamedParam = this;
            {
                if (((MetaClass)(UnnamedParam.GetMetaClass())).AllowSerializationData())
                    return UnnamedParam.GetConversionTableFromResource();
                else
                    return __Global.cNilConvTable;
            }
        }

        /// <summary>
        /// Removes this charset's table from the shared cache under the cache lock and resets
        /// fTable to the nil table. Other live instances keep their own copies, and the next normal
        /// constructor reloads the table.
        /// </summary>
        protected internal override void FinalizeCharset()
        {
            TPlTableCharset UnnamedParam = this;
            {
                if ( __Global.ConversionTablesHashTable == null)
                    return;
                System.Threading.Monitor.Enter(__Global.ConversionTablesHashTable);
                try
                {
                    __Global.ConversionTablesHashTable.Remove( UnnamedParam.GetResID());
                    UnnamedParam.fTable = __Global.cNilConvTable;
                }
                finally
                {
                    System.Threading.Monitor.Exit(__Global.ConversionTablesHashTable);
                }
            }
        }

        /// <summary>
        /// Loads the table on construction only while fTable still equals the nil table, then
        /// builds the reverse mapping if the loaded table lacks one.
        /// </summary>
        public TPlTableCharset()
        {
            TPlTableCharset UnnamedParam = this;
            {
                if (!((MetaClass)(UnnamedParam.GetMetaClass())).IsEqualConversionTables( UnnamedParam.fTable, __Global.cNilConvTable))
                    return;
                UnnamedParam.fTable = UnnamedParam.GetConversionTable();
                // With no table found, the reverse mapping is not built and fTable stays nil.
                if ( ((MetaClass)(UnnamedParam.GetMetaClass())).IsEqualConversionTables( UnnamedParam.fTable, __Global.cNilConvTable))
                    return;
                if ( UnnamedParam.fTable.BackItemsCount == 0 && UnnamedParam.fTable.Pages != null)
                    UnnamedParam.GenerateBackTable();
            }
        }

        /// <summary>
        /// The shift is stored after this() has loaded the table, so it affects only the byte
        /// values written, not which table is used.
        /// </summary>
        public TPlTableCharset(int Shift)
            : this()
        {
            fShift = Shift;
        }

        /// <summary>
        /// With NoInit true no table is taken; with false, only a table already in the cache is
        /// used, and the nil table otherwise.
        /// </summary>
        public TPlTableCharset(bool NoInit)
            : base(NoInit)
        {
            TPlTableCharset UnnamedParam = this;
            {
                if (!NoInit)
                    UnnamedParam.fTable = UnnamedParam.GetConversionTableFromCache();
            }
        }

        /// <summary>
        /// Directly mapped code points are convertible only when Char + fShift lands in 0..255; for
        /// example, with MaxDirectMapped 127 and fShift 0, Char 65 gives true. Other code points
        /// below BackItemsCount are convertible when their ToSingleByte entry is non-zero.
        /// </summary>
        public override bool CanConvert(uint Char)
        {
            TPlTableCharset UnnamedParam = this;
            {
                bool Result;

                Result = Char < UnnamedParam.fTable.BackItemsCount || Char <= UnnamedParam.fTable.MaxDirectMapped;
                if (Result)
                {
                    if ( Char <= UnnamedParam.fTable.MaxDirectMapped)
                        Result = (Int32)(Char + UnnamedParam.fShift) >= 0 && (Int32)(Char + UnnamedParam.fShift) <= 255;
                    else
                    {
                        if ( UnnamedParam.fTable.PagesCount < 2)
                            Result = UnnamedParam.fTable.ToSingleByte[ (int)Char] != 0;
                        else
                            Result = UnnamedParam.fTable.ToSingleByte[ (int)(Char * 2 + 0)] > 0 || UnnamedParam.fTable.ToSingleByte[ (int)(Char * 2 + 1)] > 0;
                    }
                }
                return Result;
            }
        }

        /// <summary>
        /// Writes the encoding of one code point into Buffer and returns the number of bytes
        /// written, or -1 when the code point has no mapping.
        /// </summary>
        public override int ConvertFromUCS(uint Char)
        {
            TPlTableCharset UnnamedParam = this;
            {
                byte[] B = null;
                byte[] Stack = null;
                int Result = 0;

                SBUtils.__Global.SetLength(ref B, 1);
                SBUtils.__Global.SetLength(ref Stack, 32);
                // Code point 0 is always written directly, even when MaxDirectMapped excludes it.
                if (Char == 0 || Char <= UnnamedParam.fTable.MaxDirectMapped)
                {
                    Result = 1;
                    B[0] = (byte)( Char + UnnamedParam.fShift);
                    UnnamedParam.Buffer.Put(B, 0, 1);
                }
                else
                {
                    if ( Char < UnnamedParam.fTable.BackItemsCount)
                    {
                        Result = -1;
                        // Single-page table: ToSingleByte maps the code point straight to one
                        // byte, and 0 means unmapped.
                        if ( UnnamedParam.fTable.PagesCount < 2)
                        {
                            B[0] = UnnamedParam.fTable.ToSingleByte[ (int)Char];
                            if ( B[0] != 0)
                            {
                                Result = 1;
                                B[0] = (byte)( B[0] + (byte)UnnamedParam.fShift);
                                UnnamedParam.Buffer.Put(B, 0, 1);
                            }
                        }
                        else
                        {
                            // Multi-page table: the loop pushes bytes from last to first into the
                            // end of Stack, which holds at most 32 bytes. For example, entries
                            // (page 3, 0x41), where page 3 has PriorPageIndex 0 and PriorPageChar
                            // 0x81 and page 0 has both 0, push 0x41 and then 0x81 and write 0x81
                            // 0x41 in that order.
                            int CharNdx = UnnamedParam.fTable.ToSingleByte[ (int)(Char * 2 + 0)];
                            B[0] = UnnamedParam.fTable.ToSingleByte[ (int)(Char * 2 + 1)];
                            Result = 0;
                            while ( CharNdx > 0 || B[0] > 0)
                            {
                                Result++;
                                Stack[32 - (int)Result] = (byte)( B[0] + UnnamedParam.fShift);
                                var unnamed = UnnamedParam.fTable.Pages[ CharNdx];
                                B[0] = unnamed.PriorPageChar;
                                CharNdx = unnamed.PriorPageIndex;
                            }
                            // Nothing pushed means both ToSingleByte entries were 0, so the code
                            // point is unmapped.
                            if ( Result > 0)
                                UnnamedParam.Buffer.Put(Stack, (int)(32 - Result), (int)Result);
                            else
                                Result = -1;
                        }
                    }
                    else
                        Result = -1;
                }
                // Both temporary arrays are released on every path before returning.
                SBUtils.__Global.ReleaseArray(ref B);
                SBUtils.__Global.ReleaseArray(ref Stack);
                return Result;
            }
        }

        public partial class MetaClass
            : TPlCharset.MetaClass
        {
            /// <summary>
            /// Hides the base singleton, so each metaclass level has its own instance.
            /// </summary>
            internal new static readonly MetaClass fInstance;
            public MetaClass()
            {
            }

            public static new TPlTableCharset.MetaClass Instance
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
                    return typeof(TPlTableCharset);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            /// <summary>
            /// True, so table charsets load their data from resources in GetConversionTable.
            /// </summary>
            protected internal override bool AllowSerializationData()
            {
                return true;
            }

            /// <summary>
            /// Arrays are compared by reference, not by content; the nil-table checks depend on
            /// this, so a table with equal but separate arrays does not count as nil.
            /// </summary>
            protected internal virtual bool IsEqualConversionTables(TPlConversionTable Tab1, TPlConversionTable Tab2)
            {
                return Tab1.MaxDirectMapped == Tab2.MaxDirectMapped
                    && Tab1.PagesCount == Tab2.PagesCount
                    && Tab1.Pages == Tab2.Pages
                    && Tab1.BackItemsCount == Tab2.BackItemsCount
                    && Tab1.ToSingleByte == Tab2.ToSingleByte;
            }

            public override object @new()
            {
                return new TPlTableCharset();
            }

            public override object @new(int Shift)
            {
                return new TPlTableCharset(Shift);
            }

            public override object @new(bool NoInit)
            {
                return new TPlTableCharset(NoInit);
            }
        }

        /// <summary>
        /// Returning the table metaclass lets GetConversionTable and the constructor cast it to
        /// TPlTableCharset.MetaClass.
        /// </summary>
        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlTableCharset.MetaClass.fInstance;
        }
    }
}
namespace SBChSConvBase
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlMixedCharset: TPlCharset
    {
        /// <summary>
        /// Fixed room for 16 inner charsets; FCount tells how many are in use.
        /// </summary>
        protected internal TPlCharset[] FCharsets = new TPlCharset[16];
        protected internal int FCount;
        /// <summary>
        /// The hooks below describe the inner charsets; the base returns a count of 0, so a plain
        /// TPlMixedCharset has no inner charsets.
        /// </summary>
        protected internal virtual TPlCharset.MetaClass GetCharsetClass(int Index)
        {
            return null;
        }

        protected internal virtual int GetCharsetsCount()
        {
            return 0;
        }

        protected internal virtual int GetCharsetShift(int Index)
        {
            return 0;
        }

        /// <summary>
        /// Every inner charset gets the same buffer, so their output lands in one stream.
        /// </summary>
        protected internal override void SetBuffer(IPlConvBuffer Value)
        {
            base.SetBuffer( Value);
            int I = 0, I_ = FCount - 1;
            if ( I <= I_)
                do
                {
                    FCharsets[ I].Buffer = Value;
                    I++;
                }
                while (! ( I == I_ + 1));
        }

        protected internal static bool AllowSerializationData()
        {
            return ((MetaClass)(MetaClass.fInstance)).AllowSerializationData();
        }

        /// <summary>
        /// The virtual hooks run during construction, before any constructor body of a derived
        /// class, so overrides must not rely on fields that a derived constructor sets.
        /// </summary>
        public TPlMixedCharset()
        {
            FCount = GetCharsetsCount();
            int I = 0, I_ = FCount - 1;
            if ( I <= I_)
                do
                {
                    // Each inner charset is created through its metaclass factory with its own
                    // shift.
                    FCharsets[ I] = GetCharsetClass( I).@new( GetCharsetShift( I)) as TPlCharset;
                    I++;
                }
                while (! ( I == I_ + 1));
        }

        /// <summary>
        /// Adds Shift on top of each inner charset's own shift; for example, an inner shift of 0x80
        /// with Shift 0x10 becomes 0x90.
        /// </summary>
        public TPlMixedCharset(int Shift)
            : this()
        {
            fShift = Shift;
            int I = 0, I_ = FCount - 1;
            if ( I <= I_)
                do
                {
                    FCharsets[ I].fShift = FCharsets[ I].fShift + Shift;
                    I++;
                }
                while (! ( I == I_ + 1));
        }

        /// <summary>
        /// No inner charsets are created, so FCount stays 0.
        /// </summary>
        public TPlMixedCharset(bool NoInit)
            : base(NoInit)
        {
        }

        /// <summary>
        /// True as soon as any inner charset can convert the code point; false when there are none.
        /// </summary>
        public override bool CanConvert(uint Char)
        {
            TPlMixedCharset UnnamedParam = this;
            {
                int I;
                bool Result;

                I = 0;
                Result = false;
                while (true)
                {
                    if (! ( I < UnnamedParam.FCount && !Result))
                        break;
                    Result = UnnamedParam.FCharsets[ I].CanConvert(Char);
                    I++;
                }
                return Result;
            }
        }

        /// <summary>
        /// The first inner charset that can convert the code point writes it. ASCII inner charsets
        /// are passed over for code points above 127 even when they report them convertible, so
        /// such a character goes to a later charset. The result is 0 when none takes it.
        /// </summary>
        public override int ConvertFromUCS(uint Char)
        {
            TPlMixedCharset UnnamedParam = this;
            {
                int I, Result;

                I = 0;
                Result = 0;
                while (true)
                {
                    if ( I >= UnnamedParam.FCount)
                        break;
                    if ( UnnamedParam.FCharsets[ I].CanConvert(Char))
                    {
                        if ( Char > 127 && UnnamedParam.FCharsets[ I] is TPlASCII)
                            I++;
                        else
                        {
                            Result = UnnamedParam.FCharsets[ I].ConvertFromUCS( Char);
                            break;
                        }
                    }
                    else
                        I++;
                }
                return Result;
            }
        }
        /// <summary>
        /// Tries each inner charset on the same stream and stops at the first that consumes bytes
        /// and yields something other than U+FFFD. If none succeeds, the last attempt's result and
        /// Char are returned.
        /// </summary>
        public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
        {
            TPlMixedCharset UnnamedParam = this;
            {
                int I, Result;

                I = 0;
                Result = 0;
                Char = 0xFFFD;
                while (true)
                {
                    if ( I >= UnnamedParam.FCount)
                        break;
                    Result = UnnamedParam.FCharsets[ I].ConvertToUCS( Stream, out Char);
                    if ( Result > 0 && Char != 0xFFFD)
                        break;
                    I++;
                }
                return Result;
            }
        }

        /// <summary>
        /// Same order and stopping rule as ConvertToUCS, applied to the byte buffer; every inner
        /// charset sees the same Offset and Count.
        /// </summary>
        public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
        {
            TPlMixedCharset UnnamedParam = this;
            {
                int I, Result;

                I = 0;
                Result = 0;
                Char = 0xFFFD;
                while (true)
                {
                    if ( I >= UnnamedParam.FCount)
                        break;
                    Result = UnnamedParam.FCharsets[ I].ConvertBufferToUCS( Buffer, Offset, Count, IsLastChunk, out Char);
                    if ( Result > 0 && Char != 0xFFFD)
                        break;
                    I++;
                }
                return Result;
            }
        }

        public class MetaClass
            : TPlCharset.MetaClass
        {
            internal new static readonly MetaClass fInstance;

            public MetaClass()
            {
            }

            public static new TPlMixedCharset.MetaClass Instance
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
                    return typeof(TPlMixedCharset);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            protected internal override bool AllowSerializationData()
            {
                return true;
            }

            public override object @new()
            {
                return new TPlMixedCharset();
            }

            public override object @new(int Shift)
            {
                return new TPlMixedCharset(Shift);
            }

            public override object @new(bool NoInit)
            {
                return new TPlMixedCharset(NoInit);
            }
        }

        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlMixedCharset.MetaClass.fInstance;
        }
    }
}
namespace SBChSConvBase
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlConvertingCharset: TPlCharset
    {
        /// <summary>
        /// Inner charset that does the actual encoding and decoding; this class only remaps
        /// two-byte pairs before or after it.
        /// </summary>
        protected internal TPlCharset fBase;
        /// <summary>
        /// ConvertFrom and ConvertTo remap a byte pair in place; a negative value in either marks
        /// the pair as unconvertible.
        /// </summary>
        protected internal virtual void ConvertFrom(ref int C1, ref int C2)
        {
            TPlConvertingCharset UnnamedParam = this;
            {
                __Global.AbstractError(UnnamedParam.GetType().Name, "ConvertFrom");
            }
        }

        protected internal virtual void ConvertTo(ref int C1, ref int C2)
        {
            TPlConvertingCharset UnnamedParam = this;
            {
                __Global.AbstractError(UnnamedParam.GetType().Name, "ConvertTo");
            }
        }

        protected internal virtual TPlCharset.MetaClass GetBaseCharsetClass()
        {
            TPlConvertingCharset UnnamedParam = this;
            {
                __Global.AbstractError(UnnamedParam.GetType().Name, "GetBaseCharsetClass");
                return null;
            }
        }

        /// <summary>
        /// Assigning through fBase.Buffer also reaches any inner charsets that the base charset
        /// has.
        /// </summary>
        protected internal override void SetBuffer(IPlConvBuffer Value)
        {
            base.SetBuffer( Value);
            fBase.Buffer = Value;
        }

        /// <summary>
        /// The base charset comes from the GetBaseCharsetClass hook, which derived classes must
        /// override because it is called from this constructor.
        /// </summary>
        public TPlConvertingCharset()
        {
            fBase = GetBaseCharsetClass().@new() as TPlCharset;
        }

        public TPlConvertingCharset(int Shift)
            : this()
        {
            fShift = Shift;
        }

        public TPlConvertingCharset(bool NoInit)
            : base(NoInit)
        {
        }

        public override bool CanConvert(uint Char)
        {
            return fBase.CanConvert( Char);
        }
        /// <summary>
        /// Only two-byte results are remapped: the two bytes just written are taken back, converted
        /// with ConvertFrom and written again. Other results pass through unchanged. When the remap
        /// fails the bytes are already taken back, so nothing of the character stays in the buffer
        /// and -1 is returned.
        /// </summary>
        public override int ConvertFromUCS(uint Char)
        {
            TPlConvertingCharset UnnamedParam = this;
            {
                int C1, C2;
                int Result;

                Result = fBase.ConvertFromUCS( Char);
                if ( Result == 2)
                {
                    // The last byte written is taken back first, so C2 is read before C1.
                    C2 = UnnamedParam.fBuffer.RevokeByte();
                    C1 = UnnamedParam.fBuffer.RevokeByte();
                    ConvertFrom( ref C1, ref C2);
                    if ((C1 < 0) || (C2 < 0))
                        Result = -1;
                    else
                    {
                        UnnamedParam.fBuffer.PutByte((byte)C1);
                        UnnamedParam.fBuffer.PutByte((byte)C2);
                    }
                }
                return Result;
            }
        }
        /// <summary>
        /// Reads two bytes, remaps them with ConvertTo, returns the remapped pair to the buffer and
        /// lets the base charset decode it. On any failure the original two bytes are put back and
        /// 0 is returned; a single available byte is put back alone.
        /// </summary>
        public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
        {
            TPlConvertingCharset UnnamedParam = this;
            {
                int C1, C2;
                int T1, T2;
                int Result;
                bool Success = false;

                Result = 0;
                Char = 0xFFFD;
                C1 = UnnamedParam.Buffer.GetByte(Stream, ref Success);
                if (Success)
                {
                    C2 = UnnamedParam.Buffer.GetByte(Stream, ref Success);
                    if (Success)
                    {
                        T1 = C1;
                        T2 = C2;
                        ConvertTo( ref T1, ref T2);
                        if ((T1 < 0) || (T2 < 0))
                            Char = 0xFFFD;
                        else
                        {
                            // The remapped pair is returned T2 first, mirroring the C2-then-C1
                            // order used below to restore the originals.
                            UnnamedParam.Buffer.ReturnByte((byte)T2);
                            UnnamedParam.Buffer.ReturnByte((byte)T1);
                            Result = fBase.ConvertToUCS( Stream, out Char);
                            // When the base fails, the two remapped bytes are read out again so
                            // that only the originals are put back below.
                            if ( Char == 0xFFFD)
                            {
                                T1 = UnnamedParam.Buffer.GetByte(Stream, ref Success);
                                T2 = UnnamedParam.Buffer.GetByte(Stream, ref Success);
                            }
                        }
                        if ( Char == 0xFFFD)
                        {
                            Result = 0;
                            UnnamedParam.Buffer.ReturnByte((byte)C2);
                            UnnamedParam.Buffer.ReturnByte((byte)C1);
                        }
                    }
                    else
                        UnnamedParam.Buffer.ReturnByte();
                }
                return Result;
            }
        }
        /// <summary>
        /// Needs at least two bytes. The pair is remapped with ConvertTo and decoded by the base as
        /// a complete two-byte chunk, and any result other than exactly 2 bytes consumed is treated
        /// as a failure returning 0 and U+FFFD.
        /// </summary>
        public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
        {
            TPlConvertingCharset UnnamedParam = this;
            {
                int C1;
                int C2;
                int Result;
                byte[] B = new byte [2];

                if ( Count > 1)
                {
                    C1 = Buffer[ Offset + 0];
                    C2 = Buffer[ Offset + 1];
                    ConvertTo( ref C1, ref C2);
                    if ((C1 < 0) || (C2 < 0))
                    {
                        Result = 0;
                        Char = 0xFFFD;
                    }
                    else
                    {
                        B[0] = (byte)C1;
                        B[1] = (byte)C2;
                        Result = UnnamedParam.fBase.ConvertBufferToUCS( B, 0, 2, true, out Char);
                        if ( Result != 2)
                        {
                            Result = 0;
                            Char = 0xFFFD;
                        }
                    }
                }
                else
                {
                    Char = 0xFFFD;
                    Result = 0;
                }
                return Result;
            }
        }

        public class MetaClass
            : TPlCharset.MetaClass
        {
            internal new static readonly MetaClass fInstance;

            public MetaClass()
            {
            }

            public static new TPlConvertingCharset.MetaClass Instance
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
                    return typeof(TPlConvertingCharset);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            public override object @new()
            {
                return new TPlConvertingCharset();
            }

            public override object @new(int Shift)
            {
                return new TPlConvertingCharset(Shift);
            }

            public override object @new(bool NoInit)
            {
                return new TPlConvertingCharset(NoInit);
            }
        }

        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlConvertingCharset.MetaClass.fInstance;
        }
    }
}
namespace SBChSConvBase
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlASCII: TPlTableCharset
    {
        /// <summary>
        /// Registers the ASCII metaclass with __Global.RegisterCharset; a static constructor runs
        /// once, before the first instance is created or a static member is used.
        /// </summary>
        static TPlASCII()
        {
            __Global.RegisterCharset(MetaClass.Instance);
        }

        protected internal override string GetAliases()
        {
            // The first alias, "us-ascii", becomes GetName, which makes the resource and cache key
            // "us-ascii:TPlASCII".
            return "us-ascii,ansi_x3.4-1968,ANSI_X3.4-1986,ISO_646.irv:1991,ASCII,ISO646-US,us,IBM367,cp367,csASCII,iso-ir-6,20127";
        }

        /// <summary>
        /// Returns the shared ASCII array from __Global in place of the empty base array.
        /// </summary>
        protected internal override byte[] GetAdditionalFromUCS()
        {
            return (byte[])__Global.ASCIIAdditionalFromUCS;
        }

        public override string GetCategory()
        {
            return "United States";
        }

        public override string GetDescription()
        {
            return "US-ASCII (7 bit)";
        }

        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlASCII.MetaClass.fInstance;
        }

        public TPlASCII()
        {
        }

        public TPlASCII(int Shift)
            : base(Shift)
        {
        }

        public TPlASCII(bool NoInit)
            : base(NoInit)
        {
        }

        /// <summary>
        /// Inherits AllowSerializationData true from the table metaclass, so ASCII instances load
        /// their table from resources.
        /// </summary>
        public class MetaClass
            : TPlTableCharset.MetaClass
        {
            internal new static readonly MetaClass fInstance;
            public MetaClass()
            {
            }

            public static new TPlASCII.MetaClass Instance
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
                    return typeof(TPlASCII);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            public override object @new()
            {
                return new TPlASCII();
            }

            public override object @new(int Shift)
            {
                return new TPlASCII(Shift);
            }

            public override object @new(bool NoInit)
            {
                return new TPlASCII(NoInit);
            }
        }
    }
}
