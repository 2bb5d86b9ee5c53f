/*
 * An ASN.1 parser that never reads a stream itself: every byte comes from the OnRead handler and
 * every skip goes through OnSkip, and bytes read or skipped are added to FReadSize. Parse
 * repeatedly calls DecodeField, which is defined in another part of this partial class.
 * TElASN1ParserFactory keeps a pool of parsers guarded by a shared-resource lock and uses each
 * parser's FBusy flag to hand out and take back instances. Releasing a parser calls Reset, which
 * detaches every handler, so a reused parser starts with no handlers attached. TTypeEqu holds
 * private copies of two tag byte arrays.
 */
using System;
using System.Collections;

using SBStrUtils;
using SBConstants;
using SBRandom;
using SBUtils;
using SBSharedResource;

namespace SBASN1
{

    [System.Runtime.InteropServices.ComVisible(true)] public partial class TElASN1Parser : TSBDisposableBase 
    {
        /// <summary>
        /// Handler that supplies input bytes. It receives a buffer and a requested size, and sets
        /// the size to the number of bytes it actually delivered.
        /// </summary>
        protected internal 	 TSBASN1ReadEvent FOnRead;
        protected internal 	 TSBASN1TagEvent FOnTag;
        protected internal 	 TSBASN1TagHeaderEvent FOnTagHeader;
        protected internal 	 TSBASN1SkipEvent FOnSkip;
        protected internal 	 TSBASN1DataAvailableEvent FOnDataAvailable;
        protected internal 	 TSBASN1DataEvent FOnData;
        protected internal 	 TSBASN1DataCompletedEvent FOnDataCompleted;
        /// <summary>
        /// Running count of bytes consumed through asn1Read, asn1ReadByte and asn1Skip. Reset
        /// clears it.
        /// </summary>
        protected internal 	 long FReadSize;
        protected internal 	 bool FRaiseOnEOC;
        protected internal 	 long FMaxDataLength;
        protected internal 	 int FMaxSimpleTagLength;
        /// <summary>
        /// Nesting depth, cleared by Parse and Reset. In SingleLoad mode, Parse stops once it
        /// returns to 0.
        /// </summary>
        protected internal 	 int FCurrDepth;
        protected internal 	 byte[] FIntBufLongTag;
        /// <summary>
        /// Pool ownership flag. Only TElASN1ParserFactory sets or clears it, inside its lock.
        /// </summary>
        protected internal 	 bool FAsyncDataMode;
        protected internal 	 bool FBusy;
        /// <summary>
        /// One-byte scratch buffer that asn1ReadByte and DoReadByte share, so neither allocates per
        /// byte.
        /// </summary>
        protected internal 	 byte[] FIntBufByte;
        protected internal 	 byte[] FIntBufLen;
        /// <summary>
        /// Block buffer that AdjustDataBufferIfNeeded keeps at FDataBlockSize bytes.
        /// </summary>
        protected internal 	 byte[] FIntBufData;
        protected internal 	 int FDataBlockSize;
        protected internal 	 bool FSingleLoad;

        /// <summary>
        /// Reads exactly Size bytes into Data or throws error 513. FReadSize grows only after a
        /// complete read.
        /// </summary>
        protected void asn1Read(ref byte[] Data, int Size, int FromIndex = 0) {
            int R = Size;
            this.DoRead(ref Data, ref R);
            if (R != Size)
                throw new EElASN1ReadError(513, "Invalid ASN1 sequence");

            this.FReadSize += R;
        }

        /// <summary>
        /// Same contract as asn1Read for a single byte, using the shared FIntBufByte buffer.
        /// </summary>
        protected byte asn1ReadByte() {
            int R = 1;
            this.DoRead(ref this.FIntBufByte, ref R);
            if (R != 1)
                throw new EElASN1ReadError(513, "Invalid ASN1 sequence");

            byte result = this.FIntBufByte[0];
            this.FReadSize += R;
            return result;
        }

        /// <summary>
        /// Fills Data from index Size-1 down to 0, so the stream's first byte lands last. For
        /// example, the stream 01 02 becomes Data = {02, 01}. Data must hold at least Size bytes.
        /// </summary>
        protected void ReadRevertBytes(ref byte[] Data, int Size) {
            int Cntr;

            Cntr = Size - 1;
            while (Size > 0) {
                Data[Cntr] = this.asn1ReadByte();
                Size--;
                Cntr--;
            };
        }

        /// <summary>
        /// Decodes a run of bytes in which a set high bit means another byte follows and the low 7
        /// bits carry payload. The payload bits are first packed left-aligned into TmpTag. A second
        /// pass shifts them right-aligned into RealTag with the least significant byte first, and
        /// high-order zero bytes are then trimmed from TagSize. Worked example: input 81 00 packs
        /// to TmpTag {02, 00} with Offset 2, and yields Tag[0]=0x80 (value 128) with TagSize 1.
        /// Error 514 is thrown when the output would exceed MaxTagSize bytes.
        /// </summary>
        protected void ReadRepackedBits(byte[] Tag, ref int TagSize, int MaxTagSize, bool Revert = true) {
            byte[] RealTag;
            byte[] Buf = new byte[1];
            int TmpTagSize = 1;
            byte[] TmpTag = new byte[MaxTagSize];
            int Index = 0;
            // Offset is the count of low bits still free in TmpTag[Index]. Starting at 8 makes the
            // first byte take the else branch, which sets Offset to 1.
            byte Offset = 8;
            byte Byte;
            do {
                Buf = new byte[1];
                this.asn1Read(ref Buf, 1);
                Byte = Buf[0];
                if (Offset <= 7) {
                    // Merges this byte's top payload bits into the low free bits of the current
                    // byte, then moves to the next byte.
                    TmpTag[Index] = (byte)(TmpTag[Index] | (byte)((Byte & 127) >> (7 - Offset)));
                    TmpTagSize++;
                    Index++;
                    if (TmpTagSize > MaxTagSize)
                        throw new EElASN1Error(514, "Tag size too large");

                    Offset++;
                }
                else {
                    Offset -= 7;
                };
                // Places the remaining payload bits left-aligned in the current byte. When Offset
                // is 8 the cast yields 0, and the next input byte overwrites it.
                TmpTag[Index] = (byte)((Byte & 127) << Offset);
            }
            while ((Byte & 128) != 0);
            // When Revert is false, results are built in a scratch array and only TagSize bytes
            // are copied into Tag afterwards. When it is true, Tag is written directly.
            if (!Revert) {
                RealTag = new byte[MaxTagSize];
            }
            else {
                RealTag = Tag;
            };
            int TmpIndex = 0, LoopEnd, N;
            TagSize = 1;
            LoopEnd = TmpTagSize + 1;
            if (LoopEnd > 1)
                for (N = 1; ; ) {
                    {
                        if (TagSize > MaxTagSize)
                            throw new EElASN1Error(514, "Tag size too large");

                        // Right-aligns by combining the high bits of TmpTag[Index] with the low
                        // bits of the byte before it, walking TmpTag backwards.
                        RealTag[TmpIndex] = (byte)(TmpTag[Index] >> Offset);
                        if (N < TmpTagSize) {
                            Index--;
                            RealTag[TmpIndex] = (byte)(RealTag[TmpIndex] | (byte)(TmpTag[Index] << (8 - Offset)));
                        };
                        TagSize = TagSize + 1;
                        TmpIndex++;
                    };
                    N++;
                    if (N == LoopEnd)
                        break;
                };
            // TagSize was incremented once past the last written byte, so undo that before
            // trimming leading zero bytes from the top.
            TmpIndex--;
            TagSize = TagSize - 1;
            while (RealTag[TmpIndex] == 0) {
                TmpIndex--;
                TagSize = TagSize - 1;
            };
            if (!Revert) {
                SBUtils.__Global.SBMove(RealTag, 0, Tag, 0, TagSize);
            };
            SBUtils.__Global.ReleaseArray(ref TmpTag);
            SBUtils.__Global.ReleaseArray(ref Buf);
        }

        /// <summary>
        /// With no handler attached, Size is left as requested.
        /// </summary>
        protected void DoRead(ref byte[] Buffer, ref int Size) {
            if (FOnRead != null) {
                FOnRead(this, Buffer, ref Size);
            }
        }

        /// <summary>
        /// Unlike asn1ReadByte, this neither throws on a short read nor adds to FReadSize. The
        /// caller checks the returned count, and B is assigned only when it is positive.
        /// </summary>
        protected int DoReadByte(ref byte B) {
            int S = 1;
            if (FOnRead != null) {
                FOnRead(this, FIntBufByte, ref S);
            };
            if (S > 0) {
                B = FIntBufByte[0];
            };
            return S;
        }

        /// <summary>
        /// Valid is passed by reference so handlers can change it. With no handler it keeps the
        /// caller's value.
        /// </summary>
        protected void
    DoTag(short TagType, bool TagConstrained, uint Tag, long Size, byte[] Data, int BitRest, ref bool Valid)
        {
            if (FOnTag != null)
            {
                FOnTag(this, TagType, TagConstrained, Tag, Size, Data, BitRest, ref Valid);
            }
        }

        /// <summary>
        /// The skip handler lowers Count if it skipped fewer bytes, and any mismatch throws 513.
        /// FReadSize grows by the requested amount.
        /// </summary>
        protected void asn1Skip(ref long Count) {
            long R = Count;
            if (FOnSkip != null) {
                FOnSkip(this, ref Count);
            };
            if (R != Count)
                throw new EElASN1ReadError(513, "Invalid ASN1 sequence");

            FReadSize += R;
        }

        /// <summary>
        /// A null buffer counts as length 0, so the first call always allocates FDataBlockSize
        /// bytes.
        /// </summary>
        protected void AdjustDataBufferIfNeeded() {
            if (0 + (FIntBufData != null ? FIntBufData.Length : 0) != FDataBlockSize) {
                SBUtils.__Global.SetLength(ref FIntBufData, FDataBlockSize);
            }
        }

        /// <summary>
        /// Fixed scratch sizes are 4 bytes for long tags, 1 for single bytes and 8 for lengths.
        /// Data is read in 64 KiB blocks by default.
        /// </summary>
        public TElASN1Parser() {
            SBUtils.__Global.SetLength(ref FIntBufLongTag, 4);
            SBUtils.__Global.SetLength(ref FIntBufByte, 1);
            SBUtils.__Global.SetLength(ref FIntBufLen, 8);
            FAsyncDataMode = false;
            FIntBufData = SBUtils.__Global.EmptyArray();
            FDataBlockSize = 65536;
            FBusy = false;
            FSingleLoad = false;
        }

        public override void Destroy() {
            SBUtils.__Global.ReleaseArray(ref FIntBufLongTag);
            SBUtils.__Global.ReleaseArray(ref FIntBufByte);
            SBUtils.__Global.ReleaseArray(ref FIntBufLen);
            SBUtils.__Global.ReleaseArray(ref FIntBufData);
            base.Destroy();
        }

        /// <summary>
        /// Clears counters and options and detaches all handlers. MaxDataLength and DataBlockSize
        /// keep their values.
        /// </summary>
        public void Reset() {
            FReadSize = 0;
            FRaiseOnEOC = false;
            FMaxSimpleTagLength = 0;
            FAsyncDataMode = false;
            FSingleLoad = false;
            FOnRead = null;
            FOnTag = null;
            FOnTagHeader = null;
            FOnSkip = null;
            FOnDataAvailable = null;
            FOnData = null;
            FOnDataCompleted = null;
            FMaxSimpleTagLength = 0;
            FCurrDepth = 0;
        }

        /// <summary>
        /// Without SingleLoad, fields are decoded until DecodeField returns a negative value. With
        /// SingleLoad, decoding also stops after any call that leaves FCurrDepth at 0.
        /// </summary>
        public void Parse() {
            this.FCurrDepth = 0;
            if (!FSingleLoad) do { } while (!(DecodeField(true) < 0));
            else while ((DecodeField(true) >= 0) && (FCurrDepth != 0));
        }

        public bool RaiseOnEOC {
            get {
                return FRaiseOnEOC;
            }
            set {
                FRaiseOnEOC = value;
            }
        }
        public long MaxDataLength {
            get {
                return FMaxDataLength;
            }
            set {
                FMaxDataLength = value;
            }
        }
        public int MaxSimpleTagLength {
            get {
                return FMaxSimpleTagLength;
            }
            set {
                FMaxSimpleTagLength = value;
            }
        }
        public bool AsyncDataMode {
            get {
                return FAsyncDataMode;
            }
            set {
                FAsyncDataMode = value;
            }
        }
        public int CurrDepth {
            get {
                return FCurrDepth;
            }
        }
        /// <summary>
        /// Handlers are combined into one multicast delegate. For ref parameters such as Size, each
        /// handler sees the value left by the one before it.
        /// </summary>
        public event TSBASN1ReadEvent OnRead {
            add {
                FOnRead = (TSBASN1ReadEvent)Delegate.Combine(FOnRead, value);
            }
            remove {
                FOnRead = (TSBASN1ReadEvent)Delegate.Remove(FOnRead, value);
            }
        }
    
        public event TSBASN1TagEvent OnTag {
            add {
                FOnTag = (TSBASN1TagEvent)Delegate.Combine(FOnTag, value);
            }
            remove {
                FOnTag = (TSBASN1TagEvent)Delegate.Remove(FOnTag, value);
            }
        }
    
        public event TSBASN1TagHeaderEvent OnTagHeader {
            add {
                FOnTagHeader = (TSBASN1TagHeaderEvent)Delegate.Combine(FOnTagHeader, value);
            }
            remove {
                FOnTagHeader = (TSBASN1TagHeaderEvent)Delegate.Remove(FOnTagHeader, value);
            }
        }
    
        public event TSBASN1SkipEvent OnSkip {
            add {
                FOnSkip = (TSBASN1SkipEvent)Delegate.Combine(FOnSkip, value);
            }
            remove {
                FOnSkip = (TSBASN1SkipEvent)Delegate.Remove(FOnSkip, value);
             }
        }
    
        public event TSBASN1DataAvailableEvent OnDataAvailable {
            add {
                FOnDataAvailable = (TSBASN1DataAvailableEvent)Delegate.Combine(FOnDataAvailable, value);
            }
            remove {
                FOnDataAvailable = (TSBASN1DataAvailableEvent)Delegate.Remove(FOnDataAvailable, value);
            }
        }
    
        public event TSBASN1DataEvent OnData {
            add {
                FOnData = (TSBASN1DataEvent)Delegate.Combine(FOnData, value);
            }
            remove {
               FOnData = (TSBASN1DataEvent)Delegate.Remove(FOnData, value);
            }
        }
    
        public event TSBASN1DataCompletedEvent OnDataCompleted {
            add {
                FOnDataCompleted = (TSBASN1DataCompletedEvent)Delegate.Combine(FOnDataCompleted, value);
            }
            remove {
                FOnDataCompleted = (TSBASN1DataCompletedEvent)Delegate.Remove(FOnDataCompleted, value);
            }
        }
        /// <summary>
        /// A new value takes effect the next time AdjustDataBufferIfNeeded runs.
        /// </summary>
        public int DataBlockSize {
            get {
                return FDataBlockSize;
            }
            set {
                FDataBlockSize = value;
            }
        }
    
        public bool SingleLoad {
            get {
                return FSingleLoad;
            }
            set {
                FSingleLoad = value;
            }
        }
        public virtual MetaClass GetMetaClass() {
            return MetaClass.Instance;
        }
    
        public class MetaClass {
            internal static readonly MetaClass fInstance;
            public MetaClass() : base() {
            }
            
            static MetaClass() {
                fInstance = new MetaClass();
            }
            public static MetaClass Instance {
                get {
                    return fInstance;
                }
            }
            public virtual Type ActualType {
                get {
                    return typeof(TElASN1Parser);
                }
            }
            public Object @new() {
                return new TElASN1Parser();
            }
        }
    
    }

    [System.Runtime.InteropServices.ComVisible(true)] public class TElASN1ParserFactory : TSBDisposableBase 
    {
        /// <summary>
        /// Every parser this factory has created, busy or idle. FCS guards both the list and each
        /// parser's FBusy flag.
        /// </summary>
        protected ArrayList FList;
        protected TElSharedResource FCS;
        public TElASN1ParserFactory() {
            FCS = new TElSharedResource();
            FList = new ArrayList();
        }

        /// <summary>
        /// Clear runs without ForceDestruction, so busy parsers are not disposed, but they are
        /// removed from the list.
        /// </summary>
        public override void Destroy() {
            this.Clear();
            object Tmp = this.FCS;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            this.FCS = (TElSharedResource)Tmp;
            Tmp = this.FList;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            this.FList = (ArrayList)Tmp;
            base.Destroy();
        }

        /// <summary>
        /// Marks the chosen parser busy while still holding the lock, so two callers can never
        /// receive the same instance. When no idle parser exists, a new one is created and added.
        /// </summary>
        public TElASN1Parser GetASN1Parser() {
            TElASN1Parser result = null;
            int I;
            FCS.WaitToWrite();
            try {
                for (I = 0; I < FList.Count; I++) {
                    if (!(FList[I] as TElASN1Parser).FBusy) {
                        result = FList[I] as TElASN1Parser;
                        result.FBusy = true;
                        break;
                    };
                };
                if (result == null) {
                    result = new TElASN1Parser();
                    result.FBusy = true;
                    FList.Add(result);
                };
            }
            finally {
                FCS.Done();
            };
            return result;
        }

        /// <summary>
        /// A null or idle parser returns silently before any locking. A busy parser that is not in
        /// this pool throws 520. On success the parser is reset and marked idle, and the caller's
        /// reference is set to null.
        /// </summary>
        public void ReleaseASN1Parser(ref TElASN1Parser Parser) {
            bool Found = false;
            int I;
            if (Parser == null)
                return;
            if (!Parser.FBusy)
                return;
            FCS.WaitToWrite();
            try {
                for(I = 0; I < FList.Count; I++)
                    if (FList[I] == Parser) {
                        Parser.Reset();
                        Parser.FBusy = false;
                        Found = true;
                        break;
                    };
            }
            finally {
                FCS.Done();
            };
            if (!Found)
                throw new EElASN1Error(520, "Object not found in the pool");

            Parser = null;
        }

        public void Clear(bool ForceDestruction = false) {
            FCS.WaitToWrite();
            try {
                try {
                    for (int I1 = 0; I1 < FList.Count; I1++) {
                        // Busy parsers are disposed only when ForceDestruction is true. Either way
                        // the list is emptied, so a later release of a parser that was dropped
                        // here throws 520.
                        if ((FList[I1] as TElASN1Parser).FBusy ? ForceDestruction : true) {
                            (FList[I1] as TElASN1Parser).Dispose();
                        };
                    };
                }
                finally {
                    FList.Clear();
                };
            }
            finally {
                FCS.Done();
            };
        }

    }

    class TTypeEqu 
    {
        public byte[] Tag1;
        public byte[] Tag2;
        public int TagSize1;
        public int TagSize2;
        /// <summary>
        /// Allocates arrays of exactly aTagSize1 and aTagSize2 bytes and fills each from offset 0
        /// of the given tag arrays.
        /// </summary>
        public TTypeEqu(short aTagType1, byte[] aTag1, int aTagSize1, short aTagType2, byte[] aTag2, int aTagSize2) {
            this.TagSize1 = aTagSize1;
            this.TagSize2 = aTagSize2;
            this.Tag1 = new byte[aTagSize1];
            this.Tag2 = new byte[aTagSize2];
            SBUtils.__Global.SBMove(aTag1, 0, this.Tag1, 0, aTagSize1);
            SBUtils.__Global.SBMove(aTag2, 0, this.Tag2, 0, aTagSize2);
        }

    }
}
