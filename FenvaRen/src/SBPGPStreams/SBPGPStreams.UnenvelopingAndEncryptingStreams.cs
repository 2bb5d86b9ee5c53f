/*
 * Two PGP stream stages. TElPGPUnenvelopingStream runs a stream processor in async mode: it pulls
 * input through FInputFunc, skips marker packets, and turns the first literal packet into a
 * TElPGPLiteral whose header supplies Filename and Timestamp. Decoded bytes go to the optional
 * hashing pools and then to FOutputFunc. TElPGPEncryptingStream.Initialize first writes one
 * session-key packet per passphrase and per enabled encryption-capable key or subkey in the
 * keyring. It then writes the encrypted random prefix and starts an async symmetrically encrypted
 * entity. DataAvailable and ProcessBlock encrypt input chunks into the internal buffer, which that
 * entity drains through OnEntityRead until it finishes.
 */
using System;

namespace SBPGPStreams
{
  #region Used units
  using System.Runtime.InteropServices;
  using System.Collections;
  using SBPGPKeys;
  using SBPGPConstants;
  using SBPGPEntities;
  using SBPGPExceptions;
  using SBPGPMD;
  using SBPGPUtils;
  using SBUtils;
  using SBRandom;
  using SBStrUtils;
  using SBStringList;
  using SBSymmetricCrypto;
  using SBHashFunction;
  #endregion

  /// <summary>
  /// Reads one PGP literal-data envelope. Bytes handed to ProcessBlock are buffered, and FProcessor
  /// pulls them back through OnProcessorRead once DataAvailable is called.
  /// </summary>
  [ComVisible(true)]
  public class TElPGPUnenvelopingStream : TElPGPStream
  {
    /// <summary>
    /// Marker packets carry no data and are passed over without stopping processing.
    /// </summary>
    private const byte PGP_PT_MARKER = 10;
    private const byte PGP_PT_LITERAL = 11;

    protected internal string FFilename;
    protected internal System.DateTime FTimestamp;
    
    protected internal TElPGPLiteral FLiteral;
    
    protected internal TElPGPStreamProcessor FProcessor;
    
    /// <summary>
    /// Type of the most recent packet reported by the processor; OnProcessorPacketProcessed uses it
    /// to stop after the literal packet.
    /// </summary>
    protected internal byte FLastPacket;
    
    protected internal TNotifyEvent FOnInfo;
    
    protected internal TElPGPHashingPool FHashingPool;
    
    protected internal TElPGPHashingPool FTextHashingPool;
    
    /// <summary>
    /// A third pool fed the same decoded bytes as the other two; each pool is updated only when it
    /// is set.
    /// </summary>
    protected internal TElPGPHashingPool FBuggyTextHashingPool;
    
    /// <summary>
    /// Drops any literal left from a previous run, then wires the processor callbacks. In async
    /// mode, Process(null, null) only arms the processor; data is pulled later through
    /// OnProcessorRead when DataAvailable runs.
    /// </summary>
    protected override void Initialize()
    {
      object TempObject;
      TempObject = FLiteral;
      SBUtils.__Global.FreeAndNil(ref TempObject);
      FLiteral = (TElPGPLiteral) TempObject;
      
      FProcessor.OnRead += OnProcessorRead;
      FProcessor.OnWrite += OnProcessorWrite;
      FProcessor.OnPacket += OnProcessorPacket;
      FProcessor.OnFinish += OnProcessorFinish;
      FProcessor.OnPacketProcessed += OnProcessorPacketProcessed;
      
      FProcessor.AsyncMode = true;
      FProcessor.Process(null, null);
      
      // The packet marker and the byte counter are reset so a new run does not inherit the
      // previous stream's values.
      FLastPacket = 0;
      FProcessedLength = 0;
    }

    protected override void ProcessBlock(byte[] Buffer, int Index, int Size)
    {
      // Nothing is decoded here; bytes wait in the internal buffer until the processor asks for
      // them.
      WriteToInternalBuffer(Buffer, Index, Size);
    }

    /// <summary>
    /// Reached from OnProcessorFinish; frees the literal entity before raising FOnFinish, so
    /// handlers must read Filename and Timestamp from this stream rather than from the literal.
    /// </summary>
    protected override void NFinalize()
    {
      object TempObject;
      TempObject = FLiteral;
      SBUtils.__Global.FreeAndNil(ref TempObject);
      FLiteral = (TElPGPLiteral) TempObject;
      
      if (FOnFinish != null)
        FOnFinish(this);
    }
    
    /// <summary>
    /// Read callback for the processor. Written stays at whatever the processor passed when
    /// FInputFunc is unset, and FProcessedLength counts every byte handed over.
    /// </summary>
    protected internal void OnProcessorRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written,
      ref bool Last)
    {
      if (FInputFunc != null)
        Written = FInputFunc(ref Buffer, MaxSize, ref Last);
      FProcessedLength += Written;
    }
    
    /// <summary>
    /// The hashing pools are updated before the data goes to FOutputFunc, so a signature check that
    /// reads the pools sees exactly the bytes that were output.
    /// </summary>
    protected internal void OnProcessorWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
    {
      if (FHashingPool != null)
        FHashingPool.Update(Buffer, Index, Size);
      
      if (FTextHashingPool != null)
        FTextHashingPool.Update(Buffer, Index, Size);
      
      if (FBuggyTextHashingPool != null)
        FBuggyTextHashingPool.Update(Buffer, Index, Size);
      
      if (FOutputFunc != null)
        FOutputFunc(Buffer, Index, Size);
    }
    
    /// <summary>
    /// Decides per packet: a literal packet gets a fresh TElPGPLiteral as the entity to fill, a
    /// marker is ignored, and any other type sets Stop.
    /// </summary>
    protected internal void OnProcessorPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
    {
      FLastPacket = PacketType;
      switch (PacketType)
      {
        case PGP_PT_MARKER:
          break;
        case PGP_PT_LITERAL:
          FLiteral = new TElPGPLiteral();
          // When FIgnoreDataPacketLengthTag is set, the literal is processed as if its length were
          // undefined.
          FLiteral.ForceUndefLenProcessing = FIgnoreDataPacketLengthTag;
          FLiteral.OnHeaderProcessed += OnEntityHeaderProcessed;
          
          Entity = FLiteral;
          
          break;
        default:
          Stop = true;
          break;
      }
    }
    
    protected internal void OnProcessorFinish(object Sender)
    {
      NFinalize();
    }
    
    protected internal void OnProcessorPacketProcessed(object Sender, TElPGPEntity Entity, ref bool Continue)
    {
      // Continue becomes false right after a literal packet, so no trailing packets are processed;
      // after a marker it stays true.
      Continue = !(FLastPacket == PGP_PT_LITERAL);
    }
    
    /// <summary>
    /// Fires once the literal header is parsed, before its body arrives, so OnInfo handlers can see
    /// the file name and timestamp ahead of the data.
    /// </summary>
    protected internal void OnEntityHeaderProcessed(object Sender)
    {
      FFilename = FLiteral.Filename;
      FTimestamp = FLiteral.Timestamp;
      
      if (FOnInfo != null)
        FOnInfo(this);
    }

    public TElPGPUnenvelopingStream()
    {
      FLiteral = null;
      
      FProcessor = new TElPGPStreamProcessor();
    }
    
    /// <summary>
    /// Frees the processor and any live literal and releases the file name string before the base
    /// teardown.
    /// </summary>
    public override void Destroy()
    {
      object TempObject;
      TempObject = FProcessor;
      SBUtils.__Global.FreeAndNil(ref TempObject);
      FProcessor = (TElPGPStreamProcessor) TempObject;
      
      TempObject = FLiteral;
      SBUtils.__Global.FreeAndNil(ref TempObject);
      FLiteral = (TElPGPLiteral) TempObject;
      
      SBUtils.__Global.ReleaseString(ref FFilename);
      
      base.Destroy();
    }

    public override void DataAvailable()
    {
      FProcessor.DataAvailable();
    }

    /// <summary>
    /// True when there is no processor, no current entity, or the current entity has zero bytes
    /// left. For example, an entity with BytesLeft 512 gives false.
    /// </summary>
    public bool DataCompleted()
    {
      return !(FProcessor != null && FProcessor.CurrentEntity != null && FProcessor.CurrentEntity.BytesLeft != 0);
    }

    public string Filename
    {
      get {
        return FFilename;
      }
    }
    
    public System.DateTime Timestamp
    {
      get {
        return FTimestamp;
      }
      set {
        FTimestamp = value;
      }
    }
    
    public TElPGPHashingPool HashingPool
    {
      get {
        return FHashingPool;
      }
      set {
        FHashingPool = value;
      }
    }
    
    public TElPGPHashingPool TextHashingPool
    {
      get {
        return FTextHashingPool;
      }
      set {
        FTextHashingPool = value;
      }
    }
    
    public TElPGPHashingPool BuggyTextHashingPool
    {
      get {
        return FBuggyTextHashingPool;
      }
      set {
        FBuggyTextHashingPool = value;
      }
    }
    
    public event TNotifyEvent OnInfo
    {
      add {
          FOnInfo = (TNotifyEvent) (System.Delegate.Combine(FOnInfo, value) as TNotifyEvent);
      }
      remove {
          FOnInfo = (TNotifyEvent) (System.Delegate.Remove(FOnInfo, value) as TNotifyEvent);
      }
    }
    
    public override TElPGPStream.MetaClass GetMetaClass()
    {
      return MetaClass.fInstance;
    }
    
    public new class MetaClass : TElPGPStream.MetaClass
    {
      internal static readonly MetaClass fInstance;

      public MetaClass() : base()
      {
      }
      
      public static new MetaClass Instance
      {
        get {
          return fInstance;
        }
      }
      
      public override System.Type ActualType
      {
        get {
          return typeof(TElPGPUnenvelopingStream);
        }
      }

      static MetaClass()
      {
        fInstance = new MetaClass();
      }

      public object @new()
      {
        return new TElPGPUnenvelopingStream();
      }
    }
  }

  /// <summary>
  /// Encrypts input into an OpenPGP message for the keyring's keys and/or the listed passphrases.
  /// Call order is Initialize (packet headers), then repeated DataAvailable until the entity
  /// finishes.
  /// </summary>
  [ComVisible(true)]
  public class TElPGPEncryptingStream : TElPGPStream
  {
    private const int S2K_SIMPLE = 0;
    private const int S2K_SALTED = 1;
    private const int S2K_ITERATED_SALTED = 3;
    /// <summary>
    /// Written into the iterated-and-salted S2K specifier's Count when protection is ptHigh.
    /// </summary>
    private const int S2K_ITERATION_COUNT = 96;
    private const int PGP_HASH_SHA1 = 2;
    private const int DEFAULT_SYMMETRIC_ALGORITHM = 3;
    private const int SHA1_DIGEST_SIZE = 20;
    /// <summary>
    /// FState moves from 0 to STATE_INITIALIZED at the end of Initialize and to STATE_FINISHED in
    /// OnEntityFinish; DataAvailable does nothing once the state is finished.
    /// </summary>
    private const int STATE_INITIALIZED = 1;
    private const int STATE_FINISHED = 255;
    
    protected internal TElPGPKeyring FKeyring;
    
    protected internal TElStringList FPassphrases;
    
    protected internal TElPGPSymmetricallyEncrypted FSymEnc;
    
    /// <summary>
    /// Holds each chunk read in DataAvailable; it is allocated at 65536 bytes, the same size
    /// DataAvailable requests.
    /// </summary>
    protected internal byte[] FReadBuffer;
    
    protected internal bool FIntegrityProtected;
    
    protected internal int FAlgorithm;
    
    protected internal int FPassphraseAlgorithm;
    
    protected internal TSBPGPProtectionType FProtection;
    
    protected internal TElSymmetricCrypto FEncryptionCrypto;
    
    protected internal TElHashFunction FHashFunction;
    
    /// <summary>
    /// Throws before anything is written when there is neither a keyring nor a passphrase. It
    /// throws again later if no session-key packet came out, for example when a keyring's keys are
    /// all disabled or cannot encrypt and there are no passphrases.
    /// </summary>
    protected override void Initialize()
    {
      TElPGPEncryptingStream _ = this;
      byte[] SessionKey = null;
      byte[] TempArray = null;
      byte[] Salt = null;
      int EntitiesCount = 0;
      
      //1 Initialize the structures
      
      if (FKeyring == null && FPassphrases.Count == 0)
      {
        throw new EElPGPEncryptionStreamException("No suitable OpenPGP public key for encryption found");
      }
      
      try
      {
        
      // With exactly one passphrase and no keyring, the session key is derived from the passphrase
      // itself. With two passphrases and no keyring, a random session key is encrypted separately
      // under each.
      bool SymmetricOnly = (FPassphrases.Count == 1) && (FKeyring == null);
      
      SBRandom.__Global.SBRndSeedTime();
      
      // ptInvalid falls back to ptLow, the simple unsalted S2K; the constructor's default is
      // ptNormal.
      if (FProtection == SBPGPConstants.TSBPGPProtectionType.ptInvalid)
        FProtection = SBPGPConstants.TSBPGPProtectionType.ptLow;
      
      int KeySize;
      if (!SymmetricOnly)
      {
        KeySize = SBPGPUtils.__Global.SKGetKeySize(FAlgorithm);
        SBUtils.__Global.SetLength(ref SessionKey, KeySize);
        SBRandom.__Global.SBRndGenerate(ref SessionKey, KeySize);
      }
      
      FState = 0;
      for (int i = 0; i < FPassphrases.Count; i++)
      {
        var key = new TElPGPSymmetricKeyEncryptedSessionKeyEntity();
        
        key.OldPacket = FUseOldPackets;
        key.SymmetricAlgorithm = SymmetricOnly ? FAlgorithm : FPassphraseAlgorithm;
        // ptNormal and ptHigh each draw a fresh 8-byte salt per passphrase, so two passphrases
        // never share a salt unless the generator repeats.
        switch (FProtection)
        {
          case TSBPGPProtectionType.ptLow:
            key.S2K.S2KType = S2K_SIMPLE;
            key.S2K.HashAlgorithm = PGP_HASH_SHA1;
            break;
          case TSBPGPProtectionType.ptNormal:
            key.S2K.S2KType = S2K_SALTED;
            SBUtils.__Global.SetLength(ref Salt, 8);
            SBRandom.__Global.SBRndGenerate(Salt, 0, 8);
            key.S2K.Salt = SBUtils.__Global.CloneArray(Salt);
            break;
          case TSBPGPProtectionType.ptHigh:
            key.S2K.S2KType = S2K_ITERATED_SALTED;
            SBUtils.__Global.SetLength(ref Salt, 8);
            SBRandom.__Global.SBRndGenerate(Salt, 0, 8);
            key.S2K.Salt = SBUtils.__Global.CloneArray(Salt);
            key.S2K.Count = S2K_ITERATION_COUNT;
            break;
        }
        
        // Applied after the switch, so every S2K specifier uses SHA-1 whichever protection level
        // was chosen.
        key.S2K.HashAlgorithm = PGP_HASH_SHA1;
        
        if (SymmetricOnly)
        {
          // In the symmetric-only case the packet carries no encrypted key, and the session key is
          // the passphrase-derived key sized for FAlgorithm.
          key.EncryptedKey = SBUtils.__Global.EmptyArray();
          SessionKey = key.S2K.GetSymmetricKey(FPassphrases[0], SBPGPUtils.__Global.SKGetKeySize(FAlgorithm));
        }
        else
        {
          TempArray = key.S2K.GetSymmetricKey(FPassphrases[i], SBPGPUtils.__Global.SKGetKeySize(FPassphraseAlgorithm));
          key.EncryptedKey = _.EncryptSessionKeyWithPassphrase(SessionKey, TempArray);
          // The passphrase-derived key is zeroed as soon as it has wrapped the session key.
          SBUtils.__Global.FillChar(TempArray, TempArray != null ? ((System.Array) TempArray).Length : 0, (byte) 0, 0);
        }
        
        // Each session-key packet is saved synchronously, and its bytes go straight to the output
        // through OnEntityWrite, ahead of the encrypted data.
        key.OnWrite += OnEntityWrite;
        key.AsyncMode = false;
        try
          {
            key.Save(null, null);
          }
          finally
          {
            object TempObject;
            TempObject = key;
            SBUtils.__Global.FreeAndNil(ref TempObject);

            key = (TElPGPSymmetricKeyEncryptedSessionKeyEntity) TempObject;
          }
        
        EntitiesCount ++;
      }
      
      if (!SymmetricOnly && FKeyring != null)
      {
        // Builds the value encrypted to each public key as the algorithm byte, then the session
        // key, then a two-byte checksum. A 16-byte key gives 19 bytes.
        SBUtils.__Global.SetLength(ref TempArray, ((System.Array) SessionKey).Length + 3);
        
        TempArray[0] = (byte)FAlgorithm;
        SBUtils.__Global.SBMove(SessionKey, 0, TempArray, 1, ((System.Array) SessionKey).Length);
        
        // The checksum is the sum of the key bytes modulo 65536, stored high byte first. For a
        // byte sum of 0x1234, the last two bytes are 0x12 and 0x34.
        ushort num_order = 0;
        for (int i = 0; i < ((System.Array) SessionKey).Length; i++)
          num_order = (ushort) (num_order + ((ushort) SessionKey[i]));
        
        TempArray[((System.Array) TempArray).Length - 2] = (byte)((uint) num_order >> 8);
        TempArray[((System.Array) TempArray).Length - 1] = (byte)(num_order & 255);
        
        var pks = new System.Collections.ArrayList();
        
        try
          {
            // Walks every public key in the keyring. CollectEncryptionKeys clears pks each time,
            // so each pass writes one packet per enabled encryption-capable primary key or subkey
            // of that key only.
            for (int j = 0; j < FKeyring.PublicCount; j++)
            {
              _.CollectEncryptionKeys(FKeyring[j], pks);
              
              for (int i = 0; i < pks.Count; i++)
              {
                var pk = pks[i] as TElPGPCustomPublicKey;
                var key = new TElPGPPublicKeyEncryptedSessionKeyEntity();
                
                key.OldPacket = FUseOldPackets;
                key.KeyID = pk.KeyID();
                key.PublicKeyAlgorithm = pk.PublicKeyAlgorithm;
                key.EncryptedKey = _.EncryptSessionKey(TempArray, pk);
                
                key.OnWrite += OnEntityWrite;
                key.AsyncMode = false;
                try
                  {
                    key.Save(null, null);
                  }
                  finally
                  {
                    object TempObject2;
                    TempObject2 = key;
                    SBUtils.__Global.FreeAndNil(ref TempObject2);

                    key = (TElPGPPublicKeyEncryptedSessionKeyEntity) TempObject2;
                  }
                
                EntitiesCount ++;
              }
            }
          }
          finally
          {
            object TempObject3;
            TempObject3 = pks;
            SBUtils.__Global.FreeAndNil(ref TempObject3);

            pks = (System.Collections.ArrayList) TempObject3;
          }
      }
      
      if (EntitiesCount == 0)
      {
        throw new EElPGPEncryptionStreamException("No suitable OpenPGP public key for encryption found");
      }

      int BlockSize = SBPGPUtils.__Global.SKGetBlockSize(FAlgorithm);
      SBUtils.__Global.SetLength(ref TempArray, BlockSize);
      SBUtils.__Global.FillChar(TempArray, TempArray != null ? ((System.Array) TempArray).Length : 0, (byte) 0, 0);
      
      if (FEncryptionCrypto != null)
        SBPGPUtils.__Global.SymmetricFinalize(ref FEncryptionCrypto);
      // The cipher is (re)created with the session key and an all-zero IV of one block.
      SBPGPUtils.__Global.SymmetricInitialize(FAlgorithm, ref FEncryptionCrypto, SessionKey, TempArray);
      
      // The session key is wiped once the cipher holds it; SessionKey is then reused as the output
      // buffer for the prefix.
      SBUtils.__Global.FillChar(SessionKey, SessionKey != null ? ((System.Array) SessionKey).Length : 0, (byte) 0, 0);

      // The random prefix is one block of random bytes followed by a repeat of its last two bytes.
      // With an 8-byte block, bytes 8 and 9 copy bytes 6 and 7, which lets a reader check the key
      // quickly.
      SBRandom.__Global.SBRndGenerate(ref TempArray, BlockSize);
      
      SBUtils.__Global.SetLength(ref TempArray, BlockSize + 2);
      
      TempArray[BlockSize] = TempArray[BlockSize - 2];
      TempArray[BlockSize + 1] = TempArray[BlockSize - 1];
      
      int Len;
      // PGP quick check bytes
      if (!FIntegrityProtected)
      {
        // Without integrity protection, the whole prefix is encrypted in one call, then the IV is
        // reset to ciphertext bytes 2 onward, one block long, and encryption restarts. With an
        // 8-byte block that is ciphertext bytes 2 to 9.
        Len = BlockSize + 2;
        SBUtils.__Global.SetLength(ref SessionKey, Len);
        FEncryptionCrypto.Encrypt(TempArray, 0, BlockSize + 2, ref SessionKey, 0, ref Len);
        FEncryptionCrypto.KeyMaterial.IV = SBStrUtils.__Global.SBCopy(SessionKey, 2, BlockSize);
        FEncryptionCrypto.InitializeEncryption();
      }
      else
      {
        // With integrity protection the cipher keeps running across the prefix and data without a
        // reset, and the SHA-1 hash for the modification detection code starts with the plain
        // prefix.
        FEncryptionCrypto.InitializeEncryption();
        Len = BlockSize + 2;
        SBUtils.__Global.SetLength(ref SessionKey, Len);
        FEncryptionCrypto.EncryptUpdate(TempArray, 0, BlockSize + 2, ref SessionKey, 0, ref Len);
        
        if (FHashFunction != null)
          SBPGPMD.__Global.MDFinalize(ref FHashFunction);
        SBPGPMD.__Global.MDInitialize(ref FHashFunction, PGP_HASH_SHA1);
        FHashFunction.Update(TempArray, 0, BlockSize + 2);
      }

      // The encrypted prefix is buffered first so that the symmetrically encrypted entity reads it
      // before any message data.
      _.WriteToInternalBuffer(SessionKey, 0, Len);
      
      object TempObject4;
      TempObject4 = FSymEnc;
      SBUtils.__Global.FreeAndNil(ref TempObject4);
      FSymEnc = (TElPGPSymmetricallyEncrypted) TempObject4;
      
      // The entity runs in async mode: Save here only starts it, and it later pulls ciphertext
      // through OnEntityRead and emits packet bytes through OnEntityWrite.
      FSymEnc = new TElPGPSymmetricallyEncrypted();
      FSymEnc.OldPacket = FUseOldPackets;
      FSymEnc.OnRead += OnEntityRead;
      FSymEnc.OnWrite += OnEntityWrite;
      FSymEnc.OnFinish += OnEntityFinish;
      FSymEnc.OnTemporaryStream += OnEntityTempStream;
      FSymEnc.IntegrityProtected = FIntegrityProtected;
      FSymEnc.AsyncMode = true;

      FSymEnc.OldPacket = _.UseOldPackets;
      // With old-style packets the entity also writes a fixed length.
      FSymEnc.WriteFixedLength = _.UseOldPackets;
      FSymEnc.Save(null, null);

      FState = STATE_INITIALIZED;
      
      }
      finally
      {
        SBUtils.__Global.ReleaseArrays(ref SessionKey, ref TempArray);
      }
    }

    /// <summary>
    /// Encrypts one input chunk, hashing the plaintext first when integrity is on. It buffers the
    /// ciphertext and then calls FSymEnc.DataAvailable repeatedly while FBuffer still holds bytes
    /// and FSymEnc is still set.
    /// </summary>
    protected override void ProcessBlock(byte[] Buffer, int Index, int Size)
    {
      TElPGPEncryptingStream _ = this;
      int Length = Size;
      
      // FTempBuffer only grows, so a later small chunk reuses the larger buffer.
      if (FTempBufferSize < Length)
      {
        SBUtils.__Global.SetLength(ref FTempBuffer, Length);
        FTempBufferSize = (uint) (Length);
      }
      if (FIntegrityProtected)
        FHashFunction.Update(Buffer, 0, Size);
      FEncryptionCrypto.EncryptUpdate(Buffer, 0, Size, ref FTempBuffer, 0, ref Length);
      
      _.WriteToInternalBuffer(FTempBuffer, 0, Length);
      
      // On the last chunk with integrity on, the hash trailer is encrypted and buffered right
      // after the data.
      if ((FLastChunk) && (FIntegrityProtected))
        _.FlushMDC();
      
      if (FSymEnc != null)
        do
        {
          FSymEnc.DataAvailable();
        }
        while (!(!(FBuffer != null && ((System.Array) FBuffer).Length > 0) || FSymEnc == null)) ;
    }

    /// <summary>
    /// Frees the encrypted-data entity; OnEntityFinish calls it when the entity signals completion.
    /// </summary>
    protected override void NFinalize()
    {
      object TempObject;
      TempObject = FSymEnc;
      SBUtils.__Global.FreeAndNil(ref TempObject);
      FSymEnc = (TElPGPSymmetricallyEncrypted) TempObject;
    }
    
    /// <summary>
    /// Hashes the two header bytes of the trailing modification-detection packet, then finalizes a
    /// clone so FHashFunction itself stays live. It writes that header plus at most 20 digest
    /// bytes, 22 bytes in all, through the same cipher stream, then pumps FSymEnc until the buffer
    /// is empty.
    /// </summary>
    protected internal void FlushMDC()
    {
      TElPGPEncryptingStream _ = this;
      byte[] Hash = null;
      byte[] Buffer = null;
      byte[] LocBuf = null;
      
      try
      {
        SBUtils.__Global.SetLength(ref Hash, SHA1_DIGEST_SIZE + 2);
        SBUtils.__Global.SetLength(ref Buffer, SHA1_DIGEST_SIZE + 2);
        
        SBUtils.__Global.SetLength(ref LocBuf, 0);
        Hash[0] = 211;
        Hash[1] = 20;
        
        FHashFunction.Update(Hash, 0, 2);
        
        TElHashFunction LocHashFunction = FHashFunction.Clone();
        LocBuf = SBPGPMD.__Global.MDFinalize(ref LocHashFunction);
        
        SBUtils.__Global.SBMove(LocBuf, 0, Hash, 2, (int) (SHA1_DIGEST_SIZE <= ((System.Array) LocBuf).Length ? SHA1_DIGEST_SIZE : ((System.Array) LocBuf).Length));
        
        FHashFunction.Update(Hash, 0, 2);
        
        int Length = ((System.Array) Buffer).Length;
        FEncryptionCrypto.EncryptUpdate(Hash, 0, ((System.Array) Hash).Length, ref Buffer, 0, ref Length);
        _.WriteToInternalBuffer(Buffer, 0, Length);
        
        while (true)
        {
          if (!(FBuffer != null && ((System.Array) FBuffer).Length > 0)) break;
          FSymEnc.DataAvailable();
        }
      }
      finally
      {
        SBUtils.__Global.ReleaseArrays(ref Hash, ref Buffer, ref LocBuf);
      }
    }

    /// <summary>
    /// Hands the entity up to MaxSize bytes from the front of FBuffer and shifts the rest down.
    /// With 100 buffered and MaxSize 64, Written is 64, 36 bytes remain and Last is false; Last
    /// takes FLastChunk only once the buffer is empty.
    /// </summary>
    protected internal void OnEntityRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written,
      ref bool Last)
    {
      Written = (int) SBUtils.__Global.Min((long) (FBuffer != null ? ((System.Array) FBuffer).Length : 0), (long) MaxSize);
      SBUtils.__Global.SBMove(FBuffer, 0, Buffer, 0, Written);
      SBUtils.__Global.SBMove(FBuffer, Written, FBuffer, 0, (FBuffer != null ? ((System.Array)
        FBuffer).Length : 0) - Written);
      SBUtils.__Global.SetLength(ref FBuffer, (FBuffer != null ? ((System.Array) FBuffer).Length : 0) - Written);
      if (FBuffer == null || ((System.Array) FBuffer).Length == 0)
      {
        Last = FLastChunk;
      }
      else
      {
        Last = false;
      }
    }
    
    /// <summary>
    /// Every packet byte, from session-key packets and from the encrypted-data entity, leaves
    /// through WriteToOutput.
    /// </summary>
    protected internal void OnEntityWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
    {
      TElPGPEncryptingStream _ = this;
      _.WriteToOutput(Buffer, Index, Size);
    }
    
    /// <summary>
    /// Sets the finished state before freeing the entity, so later DataAvailable calls read
    /// nothing. It then notifies FOnFinish and lets FPassTo pull any output.
    /// </summary>
    protected internal void OnEntityFinish(object Sender)
    {
      FState = STATE_FINISHED;
      NFinalize();
      
      if (FOnFinish != null)
        FOnFinish(this);
      if (FPassTo != null)
        FPassTo.DataAvailable();
    }
    
    protected internal void SetKeyring(TElPGPKeyring Value)
    {
      FKeyring = Value;
    }

    /// <summary>
    /// Defaults: integrity protection off, ptNormal protection, and the same symmetric algorithm
    /// for data and passphrase wrapping.
    /// </summary>
    public TElPGPEncryptingStream()
    {
      FPassphrases = new TElStringList();
      FSymEnc = null;
      FIntegrityProtected = false;
      FAlgorithm = DEFAULT_SYMMETRIC_ALGORITHM;
      FPassphraseAlgorithm = DEFAULT_SYMMETRIC_ALGORITHM;
      FProtection = SBPGPConstants.TSBPGPProtectionType.ptNormal;
      FHashFunction = null;
      FEncryptionCrypto = null;
      
      SBUtils.__Global.SetLength(ref FReadBuffer, 65536);
    }

    /// <summary>
    /// Finalizes the cipher and hash and frees the entity and passphrase list. The keyring
    /// reference is only cleared, not freed.
    /// </summary>
    public override void Destroy()
    {
      if (FEncryptionCrypto != null)
        SBPGPUtils.__Global.SymmetricFinalize(ref FEncryptionCrypto);
      
      if (FHashFunction != null)
        SBPGPMD.__Global.MDFinalize(ref FHashFunction);
      
      object TempObject;
      TempObject = FSymEnc;
      SBUtils.__Global.FreeAndNil(ref TempObject);
      FSymEnc = (TElPGPSymmetricallyEncrypted) TempObject;
      
      TempObject = FPassphrases;
      SBUtils.__Global.FreeAndNil(ref TempObject);
      FPassphrases = (TElStringList) TempObject;
      SBUtils.__Global.ReleaseArray(ref FReadBuffer);
      FKeyring = null;

      base.Destroy();
    }
    
    /// <summary>
    /// Reads up to 65536 bytes, records whether that was the last chunk, and encrypts it; a
    /// zero-byte read still reaches ProcessBlock so the last-chunk flag is acted on.
    /// </summary>
    public override void DataAvailable()
    {
      TElPGPEncryptingStream _ = this;
      bool Last = false;
      if (FState != STATE_FINISHED)
      {
        int ReadSize = _.ReadFromInput(ref FReadBuffer, 65536, ref Last);
        FLastChunk = Last;
        ProcessBlock(FReadBuffer, 0, ReadSize);
      }
    }
    
    public TElPGPKeyring Keyring
    {
      get {
        return FKeyring;
      }
      set {
        TElPGPEncryptingStream _ = this;
        _.SetKeyring(value);
      }
    }
    
    public TElStringList Passphrases
    {
      get {
        return FPassphrases;
      }
    }
    
    public bool IntegrityProtected
    {
      get {
        return FIntegrityProtected;
      }
      set {
        FIntegrityProtected = value;
      }
    }
    
    public int Algorithm
    {
      get {
        return FAlgorithm;
      }
      set {
        FAlgorithm = value;
      }
    }
    
    public int PassphraseAlgorithm
    {
      get {
        return FPassphraseAlgorithm;
      }
      set {
        FPassphraseAlgorithm = value;
      }
    }
    
    public SBPGPConstants.TSBPGPProtectionType Protection
    {
      get {
        return FProtection;
      }
      set {
        FProtection = value;
      }
    }
    
    public override TElPGPStream.MetaClass GetMetaClass()
    {
      return MetaClass.fInstance;
    }
    
    /// <summary>
    /// Encrypts one algorithm byte followed by the session key under the passphrase-derived key
    /// with an all-zero IV. A 16-byte session key yields 17 bytes. When no cipher is created,
    /// Result stays null.
    /// </summary>
    private byte[] EncryptSessionKeyWithPassphrase(byte[] SessionKey, byte[] PassphraseKey)
    {
      byte[] TempBuf = null;
      TElSymmetricCrypto Crypto = null;
      byte[] IV = null;
      int Size;
      byte[] Result = default(byte[]);
      
      try
      {
        SBUtils.__Global.SetLength(ref IV, SBPGPUtils.__Global.SKGetBlockSize(FPassphraseAlgorithm));
        SBUtils.__Global.FillChar(IV, IV != null ? ((System.Array) IV).Length : 0, (byte) 0, 0);
        
        SBPGPUtils.__Global.SymmetricInitialize(FPassphraseAlgorithm, ref Crypto, PassphraseKey, IV);
        
        if (Crypto != null)
        {
          SBUtils.__Global.SetLength(ref TempBuf, (SessionKey != null ? ((System.Array) SessionKey).Length : 0) + 1);
          TempBuf[0] = (byte)FAlgorithm;
          SBUtils.__Global.SBMove(SessionKey, 0, TempBuf, 1, (TempBuf != null ? ((System.Array) TempBuf).Length : 0) - 1);
          
          Size = (TempBuf != null ? ((System.Array) TempBuf).Length : 0);
          SBUtils.__Global.SetLength(ref Result, Size);
          Crypto.Encrypt(TempBuf, 0, TempBuf != null ? ((System.Array) TempBuf).Length : 0, ref Result, 0, ref Size);
        
          SBPGPUtils.__Global.SymmetricFinalize(ref Crypto);
        }
        else
          Size = 0;
      }
      finally
      {
        SBUtils.__Global.ReleaseArrays(ref TempBuf, ref IV);
      }
      
      return Result;
    }
    
    private SBPGPUtils.TSBPGPEncryptedSymmetricKey EncryptSessionKey(byte[] SessionKey, TElPGPCustomPublicKey Key)
    {
      return Key.Encrypt(SessionKey);
    }
    
    private TElPGPCustomPublicKey FindEncryptionKey(TElPGPPublicKey Key)
    {
      if (SBPGPUtils.__Global.IsPublicKeyEncryptionAlgorithm(Key.PublicKeyAlgorithm) && Key.Enabled)
      {
        return Key;
      }
      else
      {
        TElPGPCustomPublicKey result = null;
        for (int i = 0; i < Key.SubkeyCount; i++)
          if (SBPGPUtils.__Global.IsPublicKeyEncryptionAlgorithm(Key[i].PublicKeyAlgorithm) && Key[i].Enabled)
          {
            result = Key[i];
            break;
          }
        return result;
      }
    }
    
    /// <summary>
    /// Clears List, then adds the primary key and each subkey that is enabled and uses a public-key
    /// encryption algorithm, in that order.
    /// </summary>
    private void CollectEncryptionKeys(TElPGPPublicKey Key, ArrayList List)
    {
      List.Clear();
      
      if (SBPGPUtils.__Global.IsPublicKeyEncryptionAlgorithm(Key.PublicKeyAlgorithm) && Key.Enabled)
        List.Add(Key);
      for (int i = 0; i < Key.SubkeyCount; i++)
        if (SBPGPUtils.__Global.IsPublicKeyEncryptionAlgorithm(Key[i].PublicKeyAlgorithm) && Key[i].Enabled)
          List.Add(Key[i]);
    }
    
    public new class MetaClass : TElPGPStream.MetaClass
    {
      internal static readonly MetaClass fInstance;

      public MetaClass() : base()
      {
      }
      
      public static new MetaClass Instance
      {
        get {
          return fInstance;
        }
      }
      
      public override System.Type ActualType
      {
        get {
          return typeof(TElPGPEncryptingStream);
        }
      }

      static MetaClass()
      {
        fInstance = new MetaClass();
      }

      public object @new()
      {
        return new TElPGPEncryptingStream();
      }
    }
  }
}
