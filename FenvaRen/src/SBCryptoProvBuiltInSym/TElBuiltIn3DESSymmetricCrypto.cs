/*
 * Supplies triple-DES on 8-byte blocks to the built-in symmetric crypto framework, with a nested
 * MetaClass singleton that answers capability queries and builds instances. A caller can ask the
 * metaclass, or the static forwarders that delegate to it, whether an integer ID or OID is
 * handled, then create an object through @new, which runs a constructor that fixes block size 8
 * and key size 24. SetKeyMaterial checks the key before the base class stores it. The ExpandKey
 * overrides read that stored key, split it into three 8-byte parts and fill FKey1..FKey3. Both
 * block methods read those three fields, so an expansion must have run before any block is
 * processed.
 */
using System;
using System.Web;
using SBMath;
using SBRandom;
using SBUtils;
using SBAlgorithmIdentifier;
using SBPKCS5;
using SBStrUtils;
using SBConstants;
using SBASN1Tree;


namespace SBCryptoProvBuiltInSym {
  internal class TElBuiltIn3DESSymmetricCrypto : TElBuiltInSymmetricCrypto {
    // standard .NET metaclass support
    public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
    {
      // singleton
      internal static readonly SBCryptoProvBuiltInSym.TElBuiltIn3DESSymmetricCrypto.MetaClass fInstance = 
        new SBCryptoProvBuiltInSym.TElBuiltIn3DESSymmetricCrypto.MetaClass();
      
      /// <summary>
      /// Returns the one shared instance held in fInstance; every call gets the same object.
      /// </summary>
      public static SBCryptoProvBuiltInSym.TElBuiltIn3DESSymmetricCrypto.MetaClass Instance { get { return fInstance; } }
      
      public MetaClass()
      {
      }

      public override Type ActualType  // in actual type
      {
        get 
        {
          return typeof(SBCryptoProvBuiltInSym.TElBuiltIn3DESSymmetricCrypto);
        }
      }

      /// <summary>
      /// Only the integer ID 28675 returns true; any other value, including zero or a negative
      /// number, returns false.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(int AlgID)  // in actual type
      {
        bool result;
        if (AlgID == 28675)
            result = true;
        else
            result = false;
        return result;
      }

      /// <summary>
      /// MacAlgID is never read, so the answer depends on AlgID alone and matches the one-argument
      /// overload.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)  // in actual type
      {
        bool result;
        if (AlgID == 28675)
            result = true;
        else
            result = false;
        return result;
      }

      /// <summary>
      /// The only OID accepted here is SB_OID_DES_EDE3_CBC, checked through CompareContent; no
      /// other mode is advertised by OID.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(Byte[] AlgOID)  // in actual type
      {
        return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_DES_EDE3_CBC);
      }

      /// <summary>
      /// Both arguments are ignored: every ID, even one IsAlgorithmSupported rejects, yields a
      /// 24-byte key and an 8-byte block.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)  // in actual type
      {
        KeyLen = 24;
        BlockLen = 8;
      }

      /// <summary>
      /// Like the ID overload, the OID is not examined and the same fixed 24 and 8 are written
      /// back.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(Byte[] OID, ref int KeyLen, ref int BlockLen)  // in actual type
      {
        KeyLen = 24;
        BlockLen = 8;
      }

      /// <summary>
      /// Each factory overload forwards to the matching constructor, so it throws the same errors
      /// for an unsupported ID, OID or mode.
      /// </summary>
      public override object @new(int AlgID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode)
      {
        return new SBCryptoProvBuiltInSym.TElBuiltIn3DESSymmetricCrypto(AlgID, Mode);
      }

      public override object @new(Byte[] AlgOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode)
      {
        return new SBCryptoProvBuiltInSym.TElBuiltIn3DESSymmetricCrypto(AlgOID, Mode);
      }

      public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode)
      {
        return new SBCryptoProvBuiltInSym.TElBuiltIn3DESSymmetricCrypto(Mode);
      }
    }

    // static methods
    protected internal new static bool IsAlgorithmSupported(int AlgID) { return MetaClass.Instance.IsAlgorithmSupported(AlgID); }

    /// <summary>
    /// These statics hide the base class statics with new and delegate to the singleton, so
    /// class-level and metaclass queries give the same answers.
    /// </summary>
    protected internal new static bool IsAlgorithmSupported(int AlgID, int MacAlgID) { return MetaClass.Instance.IsAlgorithmSupported(AlgID, MacAlgID); }

    protected internal new static bool IsAlgorithmSupported(Byte[] AlgOID) { return MetaClass.Instance.IsAlgorithmSupported(AlgOID); }

    protected internal new static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen) { MetaClass.Instance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen); }

    protected internal new static void GetDefaultKeyAndBlockLengths(Byte[] OID, ref int KeyLen, ref int BlockLen) { MetaClass.Instance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen); }
    /// <summary>
    /// Expanded DES schedules used in order by the EDE routine; they stay null until one of the
    /// ExpandKey methods has run.
    /// </summary>
    protected UInt32[] FKey1;
    protected UInt32[] FKey2;
    protected UInt32[] FKey3;
        /// <summary>
        /// An IV must be null, empty or exactly 8 bytes, and the key exactly 24 bytes; a 16-byte
        /// key or a 12-byte IV throws 88070 before the base class receives the material.
        /// </summary>
        protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material) {
        if (Material.IV == null || (((System.Array)(Material.IV)).Length == 0) || (((System.Array)(Material.IV)).Length == 8)) {
        }
        else
            throw new EElSymmetricCryptoError(88070, "Invalid key material");
        if (Material.Value == null || ((System.Array)(Material.Value)).Length != 24)
            throw new EElSymmetricCryptoError(88070, "Invalid key material");
        base.SetKeyMaterial(Material);
      }

        /// <summary>
        /// The 64-bit block arrives as two 32-bit halves and is transformed in place with FKey1,
        /// FKey2 and FKey3 in that order.
        /// </summary>
        protected override void EncryptBlock8(ref UInt32 B0, ref UInt32 B1) {
            SBDES.__Global.EncryptEDE(ref B0, ref B1, this.FKey1, this.FKey2, this.FKey3);
        }

        /// <summary>
        /// This is the same EncryptEDE call as encryption; the direction comes from
        /// ExpandKeyForDecryption, which loads reversed, inverted schedules.
        /// </summary>
        protected override void DecryptBlock8(ref UInt32 B0, ref UInt32 B1) {
            SBDES.__Global.EncryptEDE(ref B0, ref B1, this.FKey1, this.FKey2, this.FKey3);
        }

        /// <summary>
        /// Key bytes 0-7, 8-15 and 16-23 get encrypt, decrypt and encrypt schedules, so a block is
        /// encrypted with part one, decrypted with part two, then encrypted with part three.
        /// </summary>
        protected override void ExpandKeyForEncryption()
      {
          Byte[] Key1 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 0, 8);
          Byte[] Key2 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 8, 8);
          Byte[] Key3 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 16, 8);
          SBDES.__Global.ExpandKeyForEncryption(Key1, ref FKey1);
          SBDES.__Global.ExpandKeyForDecryption(Key2, ref FKey2);
          SBDES.__Global.ExpandKeyForEncryption(Key3, ref FKey3);
      }

      /// <summary>
      /// The schedules mirror ExpandKeyForEncryption: FKey1 holds part three for decryption, FKey2
      /// part two for encryption and FKey3 part one for decryption. The EDE routine therefore
      /// undoes part three first and part one last.
      /// </summary>
      protected override void ExpandKeyForDecryption()
      {
          Byte[] Key1 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 0, 8);
          Byte[] Key2 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 8, 8);
          Byte[] Key3 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 16, 8);
          SBDES.__Global.ExpandKeyForDecryption(Key3, ref FKey1);
          SBDES.__Global.ExpandKeyForEncryption(Key2, ref FKey2);
          SBDES.__Global.ExpandKeyForDecryption(Key1, ref FKey3);
      }

      /// <summary>
      /// Only ID 28675 passes; it sets block size 8 and key size 24, and any other ID throws 88081
      /// with the number in the message.
      /// </summary>
      public TElBuiltIn3DESSymmetricCrypto(int AlgID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
      {
        if (AlgID == 28675)
        {
          FBlockSize = 8;
          FKeySize = 24;
        }
        else
          throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);

      }

      /// <summary>
      /// The base is always built with cmCBC. The OID is checked first, so an unknown OID throws
      /// 88081 with its text form even when Mode is also bad. A matching OID then needs Mode
      /// cmDefault or cmCBC, or 88076 is thrown, and is kept in FOID.
      /// </summary>
      public TElBuiltIn3DESSymmetricCrypto(Byte[] AlgOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(TSBBuiltInSymmetricCryptoMode.cmCBC)
      {
        if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_DES_EDE3_CBC))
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
          FKeySize = 24;
        }
        else
          throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));

      }


      /// <summary>
      /// Chains to the ID constructor with 28675, so only the mode handling of that constructor
      /// applies.
      /// </summary>
      public TElBuiltIn3DESSymmetricCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28675, Mode)
      {
      }


      /// <summary>
      /// Returns the same singleton that MetaClass.Instance exposes.
      /// </summary>
      public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() {
        return TElBuiltIn3DESSymmetricCrypto.MetaClass.fInstance;
      }
  }  // TElBuiltIn3DESSymmetricCrypto
}
