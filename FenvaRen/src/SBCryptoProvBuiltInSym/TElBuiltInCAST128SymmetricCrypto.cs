/*
 * Supplies CAST-128 on 8-byte blocks to the built-in symmetric crypto framework, with a nested
 * MetaClass singleton for capability queries and creation. The metaclass, and the static
 * forwarders that delegate to it, recognise one integer ID and one OID and report a 16-byte key
 * and 8-byte block. Constructors fix those sizes, and SetKeyMaterial checks the key before the
 * base class stores it. Either ExpandKey override builds the single schedule in FKey, which
 * EncryptBlock8 and DecryptBlock8 both read, so expansion must have run before any block is
 * processed.
 */
using System;
using SBMath;
using SBRandom;
using SBUtils;
using SBAlgorithmIdentifier;
using SBPKCS5;
using System.Web;
using SBStrUtils;
using SBConstants;
using SBASN1Tree;


namespace SBCryptoProvBuiltInSym {
  internal class TElBuiltInCAST128SymmetricCrypto : TElBuiltInSymmetricCrypto
  {
    // standard .NET metaclass support
    public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
    {
      // singleton
      internal static readonly SBCryptoProvBuiltInSym.TElBuiltInCAST128SymmetricCrypto.MetaClass fInstance = 
        new SBCryptoProvBuiltInSym.TElBuiltInCAST128SymmetricCrypto.MetaClass();
      
      /// <summary>
      /// Returns the one shared instance held in fInstance.
      /// </summary>
      public static SBCryptoProvBuiltInSym.TElBuiltInCAST128SymmetricCrypto.MetaClass Instance { get { return fInstance; } }
      
      public MetaClass()
      {
      }

      public override Type ActualType  // in actual type
      {
        get 
        {
          return typeof(SBCryptoProvBuiltInSym.TElBuiltInCAST128SymmetricCrypto);
        }
      }

      /// <summary>
      /// Only the integer ID 28691 returns true; any other value returns false.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(int AlgID)  // in actual type
      {
        bool result;
        if (AlgID == 28691)
            result = true;
        else
            result = false;
        return result;
      }

      /// <summary>
      /// MacAlgID is not read; the result is the same as the one-argument overload.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)  // in actual type
      {
        bool result;
        if (AlgID == 28691)
            result = true;
        else
            result = false;
        return result;
      }

      /// <summary>
      /// The only OID accepted is SB_OID_CAST5_CBC, checked through CompareContent.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(Byte[] AlgOID)  // in actual type
      {
        return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAST5_CBC);
      }

      /// <summary>
      /// Arguments are ignored: every ID, supported or not, yields a 16-byte key and an 8-byte
      /// block.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)  // in actual type
      {
        KeyLen = 16;
        BlockLen = 8;
      }

      /// <summary>
      /// The OID is not examined; the same fixed 16 and 8 are written back.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(Byte[] OID, ref int KeyLen, ref int BlockLen)  // in actual type
      {
        KeyLen = 16;
        BlockLen = 8;
      }

      /// <summary>
      /// Each factory overload forwards to the matching constructor and so throws the same errors
      /// for a bad ID, OID or mode.
      /// </summary>
      public override object @new(int AlgID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode)
      {
        return new SBCryptoProvBuiltInSym.TElBuiltInCAST128SymmetricCrypto(AlgID, Mode);
      }

      public override object @new(Byte[] AlgOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode)
      {
        return new SBCryptoProvBuiltInSym.TElBuiltInCAST128SymmetricCrypto(AlgOID, Mode);
      }

      public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode)
      {
        return new SBCryptoProvBuiltInSym.TElBuiltInCAST128SymmetricCrypto(Mode);
      }
    }

    // static methods
    protected internal new static bool IsAlgorithmSupported(int AlgID) { return MetaClass.Instance.IsAlgorithmSupported(AlgID); }

    /// <summary>
    /// These statics hide the base class statics and delegate to the singleton, so both routes
    /// answer alike.
    /// </summary>
    protected internal new static bool IsAlgorithmSupported(int AlgID, int MacAlgID) { return MetaClass.Instance.IsAlgorithmSupported(AlgID, MacAlgID); }

    protected internal new static bool IsAlgorithmSupported(Byte[] AlgOID) { return MetaClass.Instance.IsAlgorithmSupported(AlgOID); }

    protected internal new static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen) { MetaClass.Instance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen); }

    protected internal new static void GetDefaultKeyAndBlockLengths(Byte[] OID, ref int KeyLen, ref int BlockLen) { MetaClass.Instance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen); }
    /// <summary>
    /// The expanded key schedule, assigned by ExpandKey through an out parameter; it is null until
    /// an expansion runs.
    /// </summary>
    protected UInt32[] FKey;
        /// <summary>
        /// An IV must be null, empty or exactly 8 bytes, and the key exactly 16 bytes; for example
        /// a 5-byte key throws 88070 even though its length is nonzero.
        /// </summary>
        protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material) {
        if (Material.IV == null || (((System.Array)(Material.IV)).Length == 0) || (((System.Array)(Material.IV)).Length == 8)) {
        }
        else
            throw new EElSymmetricCryptoError(88070, "Invalid key material");
        if (Material.Value == null || ((System.Array)(Material.Value)).Length != 16)
            throw new EElSymmetricCryptoError(88070, "Invalid key material");
        base.SetKeyMaterial(Material);
      }

        /// <summary>
        /// Transforms one 64-bit block, given as two 32-bit halves, in place with FKey.
        /// </summary>
        protected override void EncryptBlock8(ref UInt32 B0, ref UInt32 B1) {
            SBCAST128.__Global.Encrypt16(ref B0, ref B1, ref this.FKey);
        }

        /// <summary>
        /// Unlike the DES classes, decryption has its own routine, so the same schedule serves both
        /// directions.
        /// </summary>
        protected override void DecryptBlock8(ref UInt32 B0, ref UInt32 B1) {
            SBCAST128.__Global.Decrypt16(ref B0, ref B1, ref this.FKey);
        }

      /// <summary>
      /// Both ExpandKey overrides make the identical call, since direction is chosen by the block
      /// routine rather than the schedule.
      /// </summary>
      protected override void ExpandKeyForEncryption()
      {
          SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
      }

      protected override void ExpandKeyForDecryption()
      {
          SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
      }

      /// <summary>
      /// Only ID 28691 passes; it sets block size 8 and key size 16, and any other ID throws 88081
      /// with the number in the message.
      /// </summary>
      public TElBuiltInCAST128SymmetricCrypto(int AlgID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
      {
        if (AlgID == 28691)
        {
          FBlockSize = 8;
          FKeySize = 16;
        }
        else
          throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);

      }


      /// <summary>
      /// The OID is checked first, so an unknown OID throws 88081 with its text form even when Mode
      /// is also bad. A matching OID then needs Mode cmDefault or cmCBC, or 88076 is thrown, and is
      /// kept in FOID.
      /// </summary>
      public TElBuiltInCAST128SymmetricCrypto(Byte[] AlgOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
      {
        if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAST5_CBC))
        {
          switch (Mode)
          {
            case TSBBuiltInSymmetricCryptoMode.cmDefault:
            case TSBBuiltInSymmetricCryptoMode.cmCBC:
              {
                break;
              }

            default:
              {
                throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
              }
          }	// switch

          FOID = AlgOID;
          FBlockSize = 8;
          FKeySize = 16;
        }
        else
          throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));

      }


      /// <summary>
      /// Chains to the ID constructor with 28691.
      /// </summary>
      public TElBuiltInCAST128SymmetricCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28691, Mode)
      {
      }


      /// <summary>
      /// Returns the same singleton that MetaClass.Instance exposes.
      /// </summary>
      public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() {
        return TElBuiltInCAST128SymmetricCrypto.MetaClass.fInstance;
      }
    }  // TElBuiltInCAST128SymmetricCrypto
}
