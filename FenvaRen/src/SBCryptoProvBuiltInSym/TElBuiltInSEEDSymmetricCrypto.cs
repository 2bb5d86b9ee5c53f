/*
 * Adapts the SEED block cipher from SBSeed to the built-in symmetric crypto framework, using one
 * 16-byte key size and 16-byte blocks. SetKeyMaterial writes the raw key bytes into FKey, and each
 * block call passes those bytes to SBSeed together with a direction flag; no schedule is kept, so
 * both expansion methods are empty. The constructors accept one numeric id or the SEED OID, and
 * the OID form allows only default or CBC mode. The nested MetaClass singleton answers support and
 * length queries and creates instances, and the outer static methods forward to it.
 */
using System;
using SBSymmetricCrypto;
using SBCryptoProv;
using SBUtils;
using SBASN1Tree;
using SBConstants;
using SBStrUtils;
using SBSeed;

namespace SBCryptoProvBuiltInSym
{
    // Built-in SEED symmetric crypto class.
    internal class TElBuiltInSEEDSymmetricCrypto : TElBuiltInSymmetricCrypto
    {
        /// <summary>
        /// Error codes handed to EElSymmetricCryptoError when key material, the cipher mode or the
        /// algorithm is rejected.
        /// </summary>
        private const int SB_ERROR_INVALID_KEY = 88070;
        private const int SB_ERROR_INVALID_CRYPTO_MODE = 88076;
        private const int SB_ERROR_NO_SUCH_ALGORITHM = 88081;
        /// <summary>
        /// The only numeric algorithm id this class accepts.
        /// </summary>
        private const int SB_ALGORITHM_CNT_SEED = 28704;
        private const int SB_SEED_BLOCK_SIZE = 16;

        /// <summary>
        /// Accepts only a 16-byte key value; a null value counts as length 0 and throws. The IV is
        /// not checked here. The 16 key bytes are written into FKey at offset 0 before the base
        /// call, and FKey is the array both block methods read.
        /// </summary>
        protected override void SetKeyMaterial(TElCustomCryptoKey Material)
        {
            if ((Material.Value!= null ? Material.Value.Length :  0)  != 16)
                throw new EElSymmetricCryptoError(SB_ERROR_INVALID_KEY, @"Invalid key material");
            SBUtils.__Global.SBMove(Material.Value, 0, FKey, 0, 16);
            base.SetKeyMaterial(Material);
        }

        /// <summary>
        /// Processes four 32-bit words in place with the raw key in FKey. The last argument is 0
        /// here and 1 in DecryptBlock16, which is the only difference between the two directions.
        /// </summary>
        protected override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
        {
            SBSeed.__Global.SeedCoding(ref B0, ref B1, ref B2, ref B3, FKey, 0);
        }

        protected override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
        {
            SBSeed.__Global.SeedCoding(ref B0, ref B1, ref B2, ref B3, FKey, 1);
        }

        /// <summary>
        /// Empty because SeedCoding receives the raw key on every block; this class stores no
        /// expanded schedule for either direction.
        /// </summary>
        protected override void ExpandKeyForEncryption()
        {
        }

        protected override void ExpandKeyForDecryption()
        {
        }

        /// <summary>
        /// These static members hide the base versions and delegate every query to the MetaClass
        /// singleton.
        /// </summary>
        protected internal static new bool IsAlgorithmSupported(int AlgID)
        {
            return TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
        }

        protected internal static new bool IsAlgorithmSupported(int AlgID, int MacAlgID)
        {
            return TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
        }

        protected internal static new bool IsAlgorithmSupported(byte[] AlgOID)
        {
            return TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
        }

        protected internal static new void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
        }

        protected internal static new void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
        }

        /// <summary>
        /// Only the SEED id is accepted, and both key and block size are fixed at 16 bytes. The
        /// mode is not validated on this path; any other id throws.
        /// </summary>
        public TElBuiltInSEEDSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base (Mode)
        {
            if (AlgID == SB_ALGORITHM_CNT_SEED) 
            {
                FBlockSize = SB_SEED_BLOCK_SIZE;
                FKeySize = 16;
                
                return;
            }

            else
                throw new EElSymmetricCryptoError(SB_ERROR_NO_SUCH_ALGORITHM, @"Unsupported algorithm ({0})", AlgID);
        }

        /// <summary>
        /// Accepts only the SEED OID, compared by content, and only in default or CBC mode. FOID
        /// keeps the caller's array; any other OID throws with its text form.
        /// </summary>
        public TElBuiltInSEEDSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base (AlgOID, Mode)
        {
            if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SEED)) 
            {
                switch (Mode)
                {
                    case TSBBuiltInSymmetricCryptoMode.cmDefault:
                        case TSBBuiltInSymmetricCryptoMode.cmCBC:
                        break;
                    default:
                        throw new EElSymmetricCryptoError(SB_ERROR_INVALID_CRYPTO_MODE, @"Invalid cipher mode of operation");
                }
                FOID = AlgOID;
                FBlockSize = SB_SEED_BLOCK_SIZE;
                
                FKeySize = 16;
            }

            else
                throw new EElSymmetricCryptoError(SB_ERROR_NO_SUCH_ALGORITHM, @"Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
        }

        /// <summary>
        /// Delegates with the SEED id, then sets FKey to a fresh zeroed 16-byte array.
        /// </summary>
        public TElBuiltInSEEDSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this (SB_ALGORITHM_CNT_SEED, Mode)
        {
            FKey = new byte[16];
        }

        /// <summary>
        /// Describes this class through the base MetaClass interface: the concrete type, support
        /// checks, default lengths and factory methods.
        /// </summary>
        public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
        {
            /// <summary>
            /// The single shared descriptor, created once in the static constructor and returned by
            /// Instance, GetMetaClass and the static forwarders.
            /// </summary>
            internal static readonly TElBuiltInSEEDSymmetricCrypto.MetaClass fInstance;
            
            public MetaClass() : base()
            {
            }
            
            public new static TElBuiltInSEEDSymmetricCrypto.MetaClass Instance
            {
                get { return TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance; }
            }
            
            public override Type ActualType
            {
                get { return typeof(TElBuiltInSEEDSymmetricCrypto); }
            }
            
            static MetaClass()
            {
                TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance = new TElBuiltInSEEDSymmetricCrypto.MetaClass();
            }
            
            protected internal override bool IsAlgorithmSupported(int AlgID)
            {
                if (AlgID == SB_ALGORITHM_CNT_SEED) 
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// MacAlgID plays no part; only the SEED id returns true.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
            {
                if (AlgID == SB_ALGORITHM_CNT_SEED) 
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// OIDs are compared by byte content, not by array reference.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
            {
                return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SEED);
            }

            /// <summary>
            /// AlgID is not inspected, so 16 and 16 come back for any id, supported or not.
            /// </summary>
            protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
            {
                KeyLen = 16;
                BlockLen = 16;
            }

            /// <summary>
            /// The OID is not inspected either, so every input yields a 16-byte key and a 16-byte
            /// block.
            /// </summary>
            protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
            {
                KeyLen = 16;
                BlockLen = 16;
            }

            /// <summary>
            /// The factory methods forward to the constructors and therefore raise the same errors
            /// for unsupported ids, OIDs or modes.
            /// </summary>
            public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInSEEDSymmetricCrypto(AlgID, Mode);
            }
            
            public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInSEEDSymmetricCrypto(AlgOID, Mode);
            }
            
            public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInSEEDSymmetricCrypto(Mode);
            }
        }

        /// <summary>
        /// Raw 16-byte key, written by SetKeyMaterial and read directly by both block methods.
        /// </summary>
        protected byte[] FKey = new byte[16];

        /// <summary>
        /// Returns the shared singleton descriptor.
        /// </summary>
        public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance;
        }





    }

}
