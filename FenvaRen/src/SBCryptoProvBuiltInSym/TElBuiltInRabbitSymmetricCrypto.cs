using System;
using SBRabbit;
using SBConstants;
using SBUtils;
using SBCryptoProv;

namespace SBCryptoProvBuiltInSym
{
  /// <summary>
  /// Built-in implementation of the symmetric cipher, specialized for the Rabbit algorithm.
  /// </summary>
  internal class TElBuiltInRabbitSymmetricCrypto : TElBuiltInSymmetricCrypto
  {
    protected Rabbit_Context FContext;

    protected override void SetKeyMaterial(TElCustomCryptoKey Material)
    {
      // Rabbit takes exactly a 16-byte key; anything else is rejected before the cipher state is
      // touched.
      if ((Material.Value == null) || (Material.Value.Length != 16))
        throw new EElSymmetricCryptoError(88070, "Invalid key material");

      // The IV is optional: null or empty means key-only setup, otherwise it must be exactly 8
      // bytes.
      if ((Material.IV != null) && (Material.IV.Length != 0) && (Material.IV.Length != 8))
        throw new EElSymmetricCryptoError(88070, "Invalid key material");

      // Key setup must run before IV setup, because Rabbit_IVInit derives its state from the keyed
      // context.
      SBRabbit.__Global.Rabbit_Init(ref FContext, Material.Value);

      // With no IV the context stays in its key-only state, so the same key always gives the same
      // keystream.
      if ((Material.IV != null) && (Material.IV.Length != 0))
        SBRabbit.__Global.Rabbit_IVInit(ref FContext, Material.IV);
      
      // The base call runs only after both checks pass, so an invalid key leaves the stored
      // material unchanged.
      base.SetKeyMaterial(Material);
    }

    /// <summary>
    /// Rabbit is a stream cipher, so each 16-byte "block" is XORed with the next 16 keystream bytes
    /// and the context advances on every call.
    /// </summary>
    protected override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
    {
      byte[] InputBlock = null;
      byte[] OutputBlock = null;

      SBUtils.Unit.SetLength(ref InputBlock, 16);
      SBUtils.Unit.SetLength(ref OutputBlock, 16);

      UIntsToBlock16(B0, B1, B2, B3, InputBlock);

      // The context is passed by ref because each call moves the keystream forward; blocks must be
      // processed in stream order.
      SBRabbit.__Global.Rabbit_Cipher(ref FContext, InputBlock, ref OutputBlock);

      BlockToUints16(OutputBlock, ref B0, ref B1, ref B2, ref B3);

      // Temporary buffers are released every call so the plaintext and keystream output do not
      // linger.
      SBUtils.Unit.ReleaseArray(ref InputBlock);
      SBUtils.Unit.ReleaseArray(ref OutputBlock);
    }

    /// <summary>
    /// Decryption matches encryption exactly: XORing the same keystream twice gives back the input,
    /// so both sides must start from the same key and IV.
    /// </summary>
    protected override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
    {
      byte[] InputBlock = null;
      byte[] OutputBlock = null;

      SBUtils.Unit.SetLength(ref InputBlock, 16);
      SBUtils.Unit.SetLength(ref OutputBlock, 16);

      UIntsToBlock16(B0, B1, B2, B3, InputBlock);

      SBRabbit.__Global.Rabbit_Cipher(ref FContext, InputBlock, ref OutputBlock);

      BlockToUints16(OutputBlock, ref B0, ref B1, ref B2, ref B3);

      SBUtils.Unit.ReleaseArray(ref InputBlock);
      SBUtils.Unit.ReleaseArray(ref OutputBlock);
    }

    /// <summary>
    /// Rabbit has no key schedule kept outside the context; all setup happens in SetKeyMaterial.
    /// </summary>
    protected override void ExpandKeyForEncryption()
    {
    }

    protected override void ExpandKeyForDecryption()
    {
    }

    /// <summary>
    /// If set to <c>true</c>, the specified algorithm is supported.
    /// </summary>
    protected internal static bool IsAlgorithmSupported(int AlgID)
    {
      return MetaClass.fInstance.IsAlgorithmSupported(AlgID);
    }

    /// <summary>
    /// If set to <c>true</c>, the specified algorithm is supported.
    /// </summary>
    protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
    {
      return MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
    }

    /// <summary>
    /// If set to <c>true</c>, the specified algorithm is supported.
    /// </summary>
    protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
    {
      return MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
    }

    /// <summary>
    /// Retrieves the default key and block size for a given algorithm.
    /// </summary>
    protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
    {
      MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
    }

    /// <summary>
    /// Retrieves the default key and block size for a given algorithm.
    /// </summary>
    protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
    {
      MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
    }

    /// <summary>
    /// Instantiates a new TElBuiltInRabbitSymmetricCrypto class and initializes it with provided values.
    /// </summary>
    /// <param name="AlgID">The algorithm ID (see TSBSymmetricAlg) of the algorithm to use.</param>
    /// <param name="Mode">The value (<see cref="T:SBCrypto.TSBBuiltInSymmetricCryptoMode"/>) that indicates the mode of operation to be used in conjunction with a block cipher.</param>
    public TElBuiltInRabbitSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
    {
      // Only algorithm ID 28705 is accepted; every other ID fails here, before any size is set.
      if (AlgID != 28705)
        throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);

      FBlockSize = 16;
      FKeySize = 16;
      CreateContext();
    }

    /// <summary>
    /// Instantiates a new TElBuiltInRabbitSymmetricCrypto class and initializes it with provided values.
    /// </summary>
    /// <param name="AlgOID">The OID of the algorithm to use.</param>
    /// <param name="Mode">The value (<see cref="T:SBCrypto.TSBBuiltInSymmetricCryptoMode"/>) that indicates the mode of operation to be used in conjunction with the block cipher.</param>
    public TElBuiltInRabbitSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
    {
      if (SBUtils.Unit.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RABBIT))
      {
        // With the Rabbit OID, only the default and CBC modes are allowed; any other mode throws.
        switch (Mode)
        {
          case TSBBuiltInSymmetricCryptoMode.cmDefault:
          case TSBBuiltInSymmetricCryptoMode.cmCBC:
            break;
          default:
            throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
        }

        // The OID is stored only after the mode check passes.
        FOID = AlgOID;

        FBlockSize = 16;
        FKeySize = 16;
        CreateContext();
      }
      else
        throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
    }

    /// <summary>
    /// Instantiates a new TElBuiltInRabbitSymmetricCrypto class with default algorithm parameters.
    /// </summary>
    /// <param name="Mode">The value (<see cref="T:SBCrypto.TSBBuiltInSymmetricCryptoMode"/>) that indicates the mode of operation to be used in conjunction with the block cipher.</param>
    public TElBuiltInRabbitSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28705, Mode)
    {
      // Both context instances, with 8-word X, C and K arrays, are allocated by the chained
      // constructor through CreateContext.
    }

    private void CreateContext()
    {
      FContext = new Rabbit_Context();
      FContext.Rabbit = new Rabbit_Instance();
      FContext.Rabbit.X = new uint[8];
      FContext.Rabbit.C = new uint[8];
      FContext.Rabbit.K = new uint[8];
      FContext.Rabbit_Master = new Rabbit_Instance();
      FContext.Rabbit_Master.X = new uint[8];
      FContext.Rabbit_Master.C = new uint[8];
      FContext.Rabbit_Master.K = new uint[8];
    }

    public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
    {
      return MetaClass.fInstance;
    }

    new public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
    {

      /// <summary>
      /// One shared metaclass instance serves the static IsAlgorithmSupported and
      /// GetDefaultKeyAndBlockLengths helpers.
      /// </summary>
      internal new static readonly MetaClass fInstance = new MetaClass();

      public MetaClass() : base() { }

      public static new MetaClass Instance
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
          return typeof(TElBuiltInRabbitSymmetricCrypto);
        }
      }

      /// <summary>
      /// If set to <c>true</c>, the specified algorithm is supported.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(int AlgID)
      {
        return (AlgID == 28705);
      }

      /// <summary>
      /// If set to <c>true</c>, the specified algorithm is supported.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
      {
        // The MAC algorithm ID is ignored; support depends on the cipher ID alone.
        return (AlgID == 28705);
      }

      /// <summary>
      /// If set to <c>true</c>, the specified algorithm is supported.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
      {
        return SBUtils.Unit.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RABBIT);
      }

      /// <summary>
      /// Retrieves the default key and block size for a given algorithm.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
      {
        // These values are returned whatever the algorithm ID, so they match the 16-byte key and
        // block this class enforces.
        KeyLen = 16;
        BlockLen = 16;
      }

      /// <summary>
      /// Retrieves the default key and block size for a given algorithm.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
      {
        KeyLen = 16;
        BlockLen = 16;
      }

      public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
      {
        return new TElBuiltInRabbitSymmetricCrypto(AlgID, Mode);
      }

      public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
      {
        return new TElBuiltInRabbitSymmetricCrypto(AlgOID, Mode);
      }

      public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
      {
        return new TElBuiltInRabbitSymmetricCrypto(Mode);
      }
    }
  }
}
