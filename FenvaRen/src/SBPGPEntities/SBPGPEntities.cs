using System;
using System.Runtime.InteropServices;
using SBPGPUtils;
using SBPGPExceptions;
using System.IO;
using SBUtils;

namespace SBPGPEntities
{
    //	===========================================================================
    // 		The global subroutines
    //	===========================================================================
	
    [ComVisible(true)]
    public class __Global
    {
        //	===========================================================================

        public const int SB_PGP_BLOCK_SIZE = 65536;
        public const int SB_PGP_PACKET_BLOCK_SIZE = 8192;
        /// <summary>
        /// 13 = 1+1+8+2+1 bytes, the fixed part of a packet block.
        /// </summary>
        public const int SB_PGP_PACKET_BLOCK_BASE_SIZE = 13; /* 1+1+8+2+1 */
        // Creates a PGP entity object of the given type.
        public static TElPGPEntity CreateEntity(byte PktType)
        {
            TElPGPEntity result;
            switch (PktType)
            {
                // Each tag maps to its entity class; secret key and secret subkey share one class,
                // as do public key and public subkey.
                case SBPGPDefs.__Global.SB_PGP_PACKET_PKE: result = new TElPGPPublicKeyEncryptedSessionKeyEntity(); break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_SIGNATURE: result = new TElPGPSignatureEntity();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_SKE: result = new TElPGPSymmetricKeyEncryptedSessionKeyEntity();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_ONE_PASS_SIGNATURE: result = new TElPGPOnePassSignatureEntity();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_SECRET_KEY: result = new TElPGPSecretKeyEntity();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_PUBLIC_KEY: result = new TElPGPPublicKeyEntity();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_SECRET_SUBKEY: result = new TElPGPSecretKeyEntity();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_COMPRESSED: result = new TElPGPCompressed();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_SYM_ENCRYPTED: result = new TElPGPSymmetricallyEncrypted();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_LITERAL: result = new TElPGPLiteral();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_TRUST: result = new TElPGPTrustEntity();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_USER_ID: result = new TElPGPUserIDEntity();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_PUBLIC_SUBKEY: result = new TElPGPPublicKeyEntity();break;
                case SBPGPDefs.__Global.SB_PGP_PACKET_USER_ATTRIBUTES: result = new TElPGPUserAttrEntity();break;
                // Tag 18 is read by the same class as symmetrically encrypted data.
                case 18: result = new TElPGPSymmetricallyEncrypted();break;
            // Unknown tags give null rather than an exception, so callers must check the result.
            default: result = null;break;
            }
            return result;
        }
        // Creates a PGP entity object and copies the state of the source entity
        public static TElPGPEntity CloneEntity(TElPGPEntity Entity)
        {
            // The clone gets the same class as the source by re-dispatching on its packet type;
            // Assign then throws if the new object does not accept the source, and a type that
            // CreateEntity does not know leaves null here, so Assign fails with a null reference.
            TElPGPEntity result = CreateEntity(Entity.FPacketType);
            result.Assign(Entity);
            return result;
        }

        public const short rrNoReason = 0;
        public const short rrKeySuperseded = 1;
        public const short rrKeyCompromised = 2;
        public const short rrKeyRetired = 3;
        public const short rrUserIDNotValid = 4;
    }

    [ComVisible(true)]
    public class Unit : __Global
    {
    }

    //	===========================================================================
    // 		The user-visible classes
    //	===========================================================================
    //	---------------------------------------------------------------------------
    //		TElPGPEntity class
    //	---------------------------------------------------------------------------
    // 	Defines the effective base class for all PGP entity objects.

    #region TElPGPEntity

    [ComVisible(true)]
    public partial class TElPGPEntity : TSBDisposableBase
    {
        // are two-byte packet titles supported
        protected internal bool FOldPacket;
        // entity type code
        protected internal byte FPacketType;
        // actual packet size as specified in the packet title or zero if the packet has undefined length
        protected internal Int32 FPacketSize;
        // the "main" entity buffer
        protected internal System.Byte[] FBuffer;
        // a service buffer used in Save function
        protected internal System.Byte[] FInternalBuffer;
        // are we currently saving to a stream or to a buffer
        protected internal bool FSavingToStream;
        // the stream used as input / output to the entity
        protected internal System.IO.Stream FStream;
        // a custom user data specified in the Load function
        protected internal Object FReadUserData;
        // a custom user data specified in the Save function
        protected internal Object FWriteUserData;
        // flags that affect the behavior of the current Save operation
        protected internal UInt32 FWriteFlags;
        // the read event handler
        protected internal TSBPGPReadEvent FOnRead;
        // the write event handler
        protected internal TSBPGPWriteEvent FOnWrite;
        // event handler that is called when the entity has finished reading its block
        protected internal TNotifyEvent FOnFinish;

        // true for asyncrhronous operaton
        protected internal bool FAsyncMode;

        // the state of a pull-based packet processor
        protected internal TSBPGPLoadState FLoadState;

        // how many bytes does the currently loaded part of the packet need to get completely read
        protected internal uint FBytesNeeded;

        // whether we are in the middle of body reading sequence - used in the BodyBytesNeeded property 
        protected internal bool FLoading;

        // indicates that undef length processing must be always enabled for the newly created packet.
        protected internal bool FForceUndefLenProcessing;

        protected internal virtual void BeforeLoad()
        {
            
        }

        protected internal virtual void BodyLoaded()
        {
        }

        // This implementation simply clears the internal output buffer but you must override 
        // it in the children classes if you want to Save the entity contents.
        protected internal virtual void BeforeSave()
        {
            // Zero clears the size from any previous save before a descendant refills the buffer.
            FPacketSize = 0;
            SBUtils.__Global.SetLength(ref FInternalBuffer, 0);
        }

        // The default implementation that handles the non-chunked entity data.
        // Override it in the children classes to enable chunked entity data processing.
        protected internal virtual int SaveBodyChunk(ref byte[] Buffer, int Size, ref bool Last)
        {
            int result;
            // Only when the pending data is larger than the caller's buffer is it split; the rest
            // is kept for the next call. Example: 10000 pending with Size 8192 returns 8192 and
            // keeps 1808, and the next call returns those 1808 with Last set.
            if ((FInternalBuffer != null ? FInternalBuffer.Length : 0) > Size)
            {
                SBUtils.__Global.SBMove(FInternalBuffer, 0, Buffer, 0, Size);
                byte[] TmpBuf = null;
                SBUtils.__Global.SetLength(ref TmpBuf, FInternalBuffer.Length - Size);
                SBUtils.__Global.SBMove(FInternalBuffer, Size, TmpBuf, 0, TmpBuf != null ? TmpBuf.Length : 0);
                FInternalBuffer = TmpBuf;
                result = Size;
                Last = false;
            }
            else
            {
                // Everything left fits, including the empty case, which returns 0 with Last set.
                result = FInternalBuffer != null ? FInternalBuffer.Length : 0;
                SBUtils.__Global.SBMove(FInternalBuffer, 0, Buffer, 0, result);
                SBUtils.__Global.SetLength(ref FInternalBuffer, 0);
                Last = true;
            }
            return result;
        }
        
        // The default implementation appends the chunk to the entity buffer.
        // Override it in the children classes to enable chunked entity data
        // processing.
        // The ALastChunk parameter indicates whether this chunk is the last one in the entity data.
        protected internal virtual void LoadBodyChunk(byte[] Buffer, bool ALastChunk = false)
        {
            // Chunks are appended in arrival order; BodyLoaded parses FBuffer only after the last
            // chunk, so descendants see the whole body at once.
            int OldLength = FBuffer != null ? FBuffer.Length : 0;
            int ChunkLength = Buffer != null ? Buffer.Length : 0;
            SBUtils.__Global.SetLength(ref FBuffer, OldLength + ChunkLength);
            SBUtils.__Global.SBMove(Buffer, 0, FBuffer, OldLength, ChunkLength);
            if (ALastChunk)
                BodyLoaded();
        }

        // Returns True if the type code passed is a valid type code of this entity.
        // This function should be overridden in the descendant classes if they are
        // used to read more than one packet type.
        protected internal virtual bool IsValidType(byte PacketType)
        {
            // The base class accepts no packet type; descendants list the tags they accept.
            return false;
        }

        protected internal void DoRead(ref byte[] Buffer, Int32 MaxSize, ref Int32 Written, ref bool Last)
        {
            byte[] tmpBuffer = null;
            try
            {
                Written = 0;
                if (AsyncMode)
                {
                    // Async mode makes a single handler call, which may return fewer bytes than
                    // MaxSize; the caller has to come back for more.
                    if (FOnRead != null)
                        FOnRead(this, FReadUserData, ref Buffer, MaxSize, ref Written, ref Last);
                    else
                        Last = true;
                }
                else
                    if (FOnRead != null)
                {
                    int Total = 0;
                    // Sync mode fills the caller's Buffer in a loop from a scratch buffer until
                    // the handler reports the last data or MaxSize bytes have arrived.
                    SBUtils.__Global.SetLength(ref tmpBuffer, MaxSize);
                    do
                    {
                        int Count = 0;
                        // Last is cleared before each call so a handler that never sets it keeps
                        // the loop reading until the buffer is full.
                        Last = false;
                        FOnRead(this, FReadUserData, ref tmpBuffer, MaxSize, ref Count, ref Last);
                        // Data is placed at offset Total, so Buffer must hold the original MaxSize
                        // bytes.
                        SBUtils.__Global.SBMove(tmpBuffer, 0, Buffer, Total, Count);
                        Total += Count;
                        MaxSize -= Count;
                        Written += Count;
                    } while (!(Last || MaxSize <= 0));
                }
                else
                    Last = true;
            }
            finally
            {
                // The scratch buffer is released even when the handler throws.
                SBUtils.__Global.ReleaseArray(ref tmpBuffer);
            }
        }
        protected internal void DoWrite(byte[] Buffer, Int32 Index, Int32 Size)
        {
            if (FOnWrite != null)
                FOnWrite(this, FWriteUserData, Buffer, Index, Size);
        }
        #region Constructors and destructors
        //	Initializes the object. Allocates buffers, sets the initial values
        //	of the object properties.
        //	Do not call/override this constructor in your successors
        public TElPGPEntity() : base()
        {
            FOldPacket = false;
            FWriteFlags = 0;
            FAsyncMode = false;
            FPacketType = 0;
            FForceUndefLenProcessing = false;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FBuffer);
            SBUtils.__Global.ReleaseArray(ref FInternalBuffer);
            FStream = null;
            FReadUserData = null;
            FWriteUserData = null;
            base.Destroy();
        }
        #endregion

        // Assigns the state properties of another PGP entity object
        public virtual void Assign(object Source)
        {
            // Only the shared packet state is copied here; the buffers are copied as arrays so the
            // two entities do not share them.
            if (!(Source is TElPGPEntity))
                throw new EElPGPInvalidTypeCastException("Invalid type cast");
            FOldPacket = (Source as TElPGPEntity).FOldPacket;
            FPacketType = (Source as TElPGPEntity).FPacketType;
            FPacketSize = (Source as TElPGPEntity).FPacketSize;
            FInternalBuffer = SBUtils.__Global.CloneArray((Source as TElPGPEntity).FInternalBuffer);
            FBuffer = SBUtils.__Global.CloneArray((Source as TElPGPEntity).FBuffer);
        }

        // Assigns the state of the current object to the target object
        public virtual void AssignTo(Object Dest)
        {
            if (!(Dest is TElPGPEntity))
                throw new EElPGPInvalidTypeCastException("Invalid type cast");
            (Dest as TElPGPEntity).Assign(this);
        }

        // Loads the contents of the stream supplied into this entity.
        // The stream is loaded from its current position.
        public virtual void LoadFromStream(System.IO.Stream Stream)
        {
            // The caller's read handler is replaced only for this load and restored in finally
            // even if Load throws.
            TSBPGPReadEvent SavedReadCallback = FOnRead;
            TElPGPStreamIO wrapStream = new TElPGPStreamIO(Stream);
            FOnRead = wrapStream.Read;
            try
            {
                Load(Stream, null);
            }
            finally
            {
                FOnRead = SavedReadCallback;
                object tempObject = wrapStream;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                wrapStream = (TElPGPStreamIO)(tempObject);
            }
        }

        // Saves the contents of this entity to the stream supplied.
        // The stream is saved to its current position.
        public virtual void SaveToStream(System.IO.Stream Stream)
        {
            TElPGPStreamIO wrapStream = new TElPGPStreamIO(Stream);
            // Like LoadFromStream, the write handler is swapped only for this save and restored
            // afterwards.
            TSBPGPWriteEvent SavedWriteCallback = FOnWrite;
            FOnWrite = wrapStream.Write;
            try
            {
                Save(Stream, null);
            }
            finally
            {
                FOnWrite = SavedWriteCallback;
                object tempObject = wrapStream;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                wrapStream = (TElPGPStreamIO)(tempObject);
            }
        }

        // Flags that affect the behavior of the current Save operation
        public UInt32 WriteFlags
        {
	        get { return FWriteFlags; }
            set { FWriteFlags = value; }
        }
        // True for asyncrhronous operaton
        public bool AsyncMode
        {
	        get { return FAsyncMode; }
            set { FAsyncMode = value; }
        }
        // Specifies the packet tag
        public byte PacketType
        {
	        get { return FPacketType; }
        }
        
        // How much data (in bytes) is needed to finish processing the current chunk of the PGP stream.
        // The value may be zero - simply ignore the event in that case.
        public uint BytesLeft
        {
	        get { return FBytesNeeded; }
        }
        #region "Packet properties"
        // Specifies whether or not the entity or its stream subentity handling
        // should use old (two-byte) packet titles.
        public bool OldPacket
        {
            get { return FOldPacket; }
            set { FOldPacket = value; }
        }

        // Specifies whether or not packet with undefined length are allowed to be loaded
        // or saved.
        public bool ForceUndefLenProcessing
        {
            get { return FForceUndefLenProcessing; }
            set { FForceUndefLenProcessing = value; }
        }
        #endregion

        #region "Event handlers"
        // Specifies the read event handler for the entity.
        public event TSBPGPReadEvent OnRead
        {
             // Handlers are combined, so adding one keeps handlers added before it.
             add {FOnRead = Delegate.Combine(FOnRead, value) as TSBPGPReadEvent; }
             remove {FOnRead = Delegate.Remove(FOnRead, value) as TSBPGPReadEvent; }
        }

        // Specifies the write event handler for the entity.
        public event TSBPGPWriteEvent OnWrite
        {
             add {FOnWrite = Delegate.Combine(FOnWrite, value) as TSBPGPWriteEvent; }
             remove {FOnWrite = Delegate.Remove(FOnWrite, value) as TSBPGPWriteEvent; }
        }

        // Called when the entity has finished reading its block.
        public event TNotifyEvent OnFinish
        {
             add {FOnFinish = Delegate.Combine(FOnFinish, value) as TNotifyEvent; }
             remove {FOnFinish = Delegate.Remove(FOnFinish, value) as TNotifyEvent; }
        }
        #endregion
    }
    #endregion

    //	---------------------------------------------------------------------------
    //		TElPGPSecretKeyEntity class
    //	---------------------------------------------------------------------------
    // 	Implements an entity that handles secret key packets.

    #region TElPGPSecretKeyEntity



    [ComVisible(true)]
    public class TElPGPSecretKeyEntity : TElPGPPublicKeyEntity
    {

        // the S2K usage
        protected internal byte FS2KUsage;

        // the symmetric encryption algorithm
        protected internal byte FSymmetricAlgorithm;

        // the string-to-key structure
        protected internal TElPGPS2K FS2K;

        // the IV value
        protected internal System.Byte[] FIV;

        // the encrypted secret key data
        protected internal System.Byte[] FEncryptedKey;
    
        protected internal override bool IsValidType(byte PacketType)
        {
            return PacketType == SBPGPDefs.__Global.SB_PGP_PACKET_SECRET_KEY || PacketType == SBPGPDefs.__Global.SB_PGP_PACKET_SECRET_SUBKEY;
        }

        /// <summary>
        /// Layout after the public key fields: usage byte, then for the SHA1 or checksum usages the
        /// cipher byte and the S2K block; then an IV of the cipher's block size; the rest is the
        /// encrypted key.
        /// </summary>
        protected internal override void BodyLoaded()
        {
            Int32 i;
            Int32 Size;
            Size = FBuffer != null ? FBuffer.Length : 0;
            i = 0;
            LoadPublicKeyFields(ref i, ref Size);

            // At least the usage byte must remain after the public key fields.
            if (Size < 1)
                throw new EElPGPInvalidPacketException("Invalid PGP packet");
            FS2KUsage = FBuffer[i];
            ++i;
            --Size;

            if (FS2KUsage == SBPGPDefs.__Global.SB_PGP_CA_ENCRYPT_SHA1 || FS2KUsage == SBPGPDefs.__Global.SB_PGP_CA_ENCRYPT_CKSUM)
            {
                if (Size < 1)
                    throw new EElPGPInvalidPacketException("Invalid PGP packet");
                FSymmetricAlgorithm = FBuffer[i];

                ++i;
                --Size;
                // Size is decremented by the length Load returns, which is taken as the number of
                // bytes it consumed.
                int s2kLen = FS2K.Load(FBuffer, i);
                i += s2kLen;
                Size -= s2kLen;
            }
            else
            {
                // Any other value in the usage byte is itself the cipher id, so usage is stored as
                // 0.
                FSymmetricAlgorithm = FS2KUsage;
                FS2KUsage = 0;
            }

            int blockSize = SBPGPUtils.__Global.SKGetBlockSize(FSymmetricAlgorithm);

            // The packet must be long enough to hold a whole IV; a block size of 0 means no IV.
            if (Size < blockSize)
                throw new EElPGPInvalidPacketException("Invalid PGP packet");
            
            SBUtils.__Global.SetLength(ref FIV, blockSize);
            if (blockSize > 0)
                SBUtils.__Global.SBMove(FBuffer, i, FIV, 0, blockSize);
            i += blockSize;
            Size -= blockSize;

            // All remaining bytes, possibly none, form the encrypted key.
            SBUtils.__Global.SetLength(ref FEncryptedKey, Size);
            SBUtils.__Global.SBMove(FBuffer, i, FEncryptedKey, 0, Size);
        }

        /// <summary>
        /// Writes the fields in the order BodyLoaded reads them, after the public key fields.
        /// </summary>
        protected internal override void BeforeSave()
        {
            System.Byte[] S2KData = null;
            int Size;

            // save public key fields first.
            SavePublicKeyFields();

            Size = FInternalBuffer != null ? FInternalBuffer.Length : 0;
            SBUtils.__Global.SetLength(ref S2KData, 0);

            // fieldsLength covers IV, key and the cipher byte; the SHA1 and checksum usages add
            // one usage byte plus the S2K data.
            int fieldsLength = (FIV != null ? FIV.Length : 0) + (FEncryptedKey != null ? FEncryptedKey.Length : 0) + 1/* sym alg */;
            if (FS2KUsage == SBPGPDefs.__Global.SB_PGP_CA_ENCRYPT_SHA1 || FS2KUsage == SBPGPDefs.__Global.SB_PGP_CA_ENCRYPT_CKSUM)
            {
                S2KData = FS2K.Save();
                int s2kLength = S2KData != null ? S2KData.Length : 0;

                SBUtils.__Global.SetLength(ref FInternalBuffer, Size + fieldsLength + s2kLength + 1 /* usage */);
                
                FInternalBuffer[Size] = FS2KUsage;
                FInternalBuffer[Size + 1] = FSymmetricAlgorithm;
                Size += 2;
                SBUtils.__Global.SBMove(S2KData, 0, FInternalBuffer, Size, s2kLength);
                Size += s2kLength;
                SBUtils.__Global.ReleaseArray(ref S2KData);
            }
            else
            {
                // For other usages only the cipher byte is written, so on loading it is read back
                // as the usage byte.
                SBUtils.__Global.SetLength(ref FInternalBuffer, Size + fieldsLength);

                FInternalBuffer[Size] = FSymmetricAlgorithm;
                Size++;
            }

            if (FIV != null && FIV.Length > 0)
            {
                SBUtils.__Global.SBMove(FIV, 0, FInternalBuffer, Size, FIV.Length);
                Size += FIV.Length;
            }

            SBUtils.__Global.SBMove(FEncryptedKey, 0,
               FInternalBuffer, Size, FEncryptedKey != null ? FEncryptedKey.Length : 0);
        }

        protected internal void SetEncryptedKey(byte[] EncKey)
        {
            // Copies are stored so later changes to the caller's array do not alter the entity.
            FEncryptedKey = SBUtils.__Global.CloneArray(EncKey);
        }
        protected internal void SetIV(byte[] IV)
        {
            FIV =  SBUtils.__Global.CloneArray(IV);
        }
        #region Constructors and destructors
        public TElPGPSecretKeyEntity() : base()
        {
            FPacketType = SBPGPDefs.__Global.SB_PGP_PACKET_SECRET_KEY;
            // A new entity defaults to cipher id 3.
            FSymmetricAlgorithm = 3;
            FS2K = new TElPGPS2K();
        }

        
        /// <summary>
        /// This constructor leaves FSymmetricAlgorithm at 0 rather than 3.
        /// </summary>
        public TElPGPSecretKeyEntity(bool Subkey) : base()
        {
            if (Subkey)
                FPacketType = SBPGPDefs.__Global.SB_PGP_PACKET_SECRET_SUBKEY;
            else
                FPacketType = SBPGPDefs.__Global.SB_PGP_PACKET_SECRET_KEY;
            FS2K = new TElPGPS2K();
        }
        

        public override void Destroy()
        {
            object tempObject = FS2K;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FS2K = (TElPGPS2K)(tempObject);
            SBUtils.__Global.ReleaseArray(ref FIV);
            SBUtils.__Global.ReleaseArray(ref FEncryptedKey);
            base.Destroy();
        }
        #endregion

        // Assigns the state of another secret key object to the current object.
        public override void Assign(object Source)
        {
            // base.Assign runs before the type check, so a source of the wrong type throws only
            // after some fields have already been copied.
            base.Assign(Source);
            if (!(Source is TElPGPSecretKeyEntity))
                throw new EElPGPInvalidTypeCastException("Invalid type cast");

            SBUtils.__Global.SetLength(ref FIV, (Source as TElPGPSecretKeyEntity).FIV != null ? (Source as TElPGPSecretKeyEntity).FIV.Length : 0);
            SBUtils.__Global.SBMove((Source as TElPGPSecretKeyEntity).FIV, 0,
                FIV, 0, (Source as TElPGPSecretKeyEntity).FIV != null ? (Source as TElPGPSecretKeyEntity).FIV.Length : 0);
            SBUtils.__Global.SetLength(ref FEncryptedKey, (Source as TElPGPSecretKeyEntity).FEncryptedKey != null ? (Source as TElPGPSecretKeyEntity).FEncryptedKey.Length : 0);
            SBUtils.__Global.SBMove((Source as TElPGPSecretKeyEntity).FEncryptedKey, 0,
                FEncryptedKey, 0, (Source as TElPGPSecretKeyEntity).FEncryptedKey != null ? (Source as TElPGPSecretKeyEntity).FEncryptedKey.Length : 0);
            FS2KUsage = (Source as TElPGPSecretKeyEntity).FS2KUsage;
            FSymmetricAlgorithm = (Source as TElPGPSecretKeyEntity).FSymmetricAlgorithm;
            // The S2K state is copied into this entity's own object instead of sharing the
            // source's.
            FS2K.Assign((Source as TElPGPSecretKeyEntity).FS2K);
        }

        // Assigns the state of the current secret key object to another object
        public override void AssignTo(Object Dest)
        {
            if (!(Dest is TElPGPSecretKeyEntity))
                throw new EElPGPInvalidTypeCastException("Invalid type cast");
            (Dest as TElPGPSecretKeyEntity).Assign(this);
        }

        public byte SymmetricAlgorithm 
        {
            get { return FSymmetricAlgorithm; }
            set { FSymmetricAlgorithm = value; }
        }
        public TElPGPS2K S2K
        {
	        get { return FS2K; }
            // The setter stores the given object itself without copying it, and Destroy frees
            // whatever object is held here.
            set { FS2K = value; }
        }
        public byte S2KUsage
        {
	        get { return FS2KUsage; }
            set { FS2KUsage = value; }
        }

        // IV used for encryption
        public byte[] IV
        {
	        get { return FIV; }
            set { SetIV(value); }
        }

        // Encrypted key
        public byte[] EncryptedKey
        {
	        get { return FEncryptedKey; }
            set { SetEncryptedKey(value); }
        }
    }
    #endregion
}
