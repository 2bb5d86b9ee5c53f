/*
 * Adapts the Serpent block cipher from SBSerpent to the built-in symmetric crypto framework. It
 * provides key material checks, expansion of the key into a two-dimensional word table, and
 * 16-byte block transforms with separate encrypt and decrypt routines. The constructors choose key
 * and block sizes from a numeric id or an OID, and the OID path accepts only default or CBC mode.
 * Both expansion methods build the same table from the stored key bytes, so the direction is set
 * only by which block method is called. The nested MetaClass singleton answers support and
 * default-length queries and creates instances, and the outer static methods forward to it.
 */
using System;
using SBSymmetricCrypto;
using SBCryptoProv;
using SBUtils;
using SBASN1Tree;
using SBConstants;
using SBStrUtils;
using SBSerpent;

namespace SBCryptoProvBuiltInSym
{
    // Built-in Serpent symmetric crypto class.
    internal class TElBuiltInSerpentSymmetricCrypto : TElBuiltInSymmetricCrypto
    {
        /// <summary>
        /// Error codes handed to EElSymmetricCryptoError when key material, the cipher mode or the
        /// algorithm is rejected.
        /// </summary>
        private const int SB_ERROR_INVALID_KEY = 88070;
        private const int SB_ERROR_INVALID_CRYPTO_MODE = 88076;
        private const int SB_ERROR_NO_SUCH_ALGORITHM = 88081;
        /// <summary>
        /// Numeric algorithm ids. The CBC id leaves FKeySize at 0, while the other three fix it at
        /// 16, 24 or 32 bytes.
        /// </summary>
        private const int SB_ALGORITHM_CNT_SERPENT128_CBC = 28693;
        private const int SB_ALGORITHM_CNT_SERPENT128 = 28700;
        private const int SB_ALGORITHM_CNT_SERPENT192 = 28701;
        private const int SB_ALGORITHM_CNT_SERPENT256 = 28702;
        private const int SB_SERPENT_BLOCK_SIZE = 16;

        /// <summary>
        /// The IV must be null, empty or 16 bytes long, and the key value must be 16, 24 or 32
        /// bytes, with a null value counting as 0 and failing. For example, a 32-byte key with a
        /// null IV reaches the base call, while a 24-byte key with an 8-byte IV throws
        /// SB_ERROR_INVALID_KEY.
        /// </summary>
        protected override void SetKeyMaterial(TElCustomCryptoKey Material)
        {
            if (!(((Material.IV!= null ? Material.IV.Length :  0)  == 0)|| ((Material.IV!= null ? Material.IV.Length :  0)  == 16)))
                throw new EElSymmetricCryptoError(SB_ERROR_INVALID_KEY, @"Invalid key material");
            if (!(((Material.Value!= null ? Material.Value.Length :  0)  == 16)|| ((Material.Value!= null ? Material.Value.Length :  0)  == 24)|| ((Material.Value!= null ? Material.Value.Length :  0)  == 32)))
                throw new EElSymmetricCryptoError(SB_ERROR_INVALID_KEY, @"Invalid key material");
            base.SetKeyMaterial(Material);
        }

        /// <summary>
        /// Encrypts four 32-bit words in place using the key table in FKey. Decryption calls a
        /// distinct SBSerpent routine on the same table, so a single expansion serves both
        /// directions.
        /// </summary>
        protected override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
        {
            SBSerpent.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey);
        }

        protected override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
        {
            SBSerpent.__Global.DecryptBlock(ref B0, ref B1, ref B2, ref B3, FKey);
        }

        /// <summary>
        /// Runs SBSerpent.ExpandKey on FKeyMaterial.Value and passes FKey by ref so the routine can
        /// fill or replace the table. Key material must be set before this runs.
        /// </summary>
        protected override void ExpandKeyForEncryption()
        {
            SBSerpent.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
        }

        /// <summary>
        /// Identical to the encryption expansion, because the decrypt routine consumes the same
        /// table.
        /// </summary>
        protected override void ExpandKeyForDecryption()
        {
            SBSerpent.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
        }

        /// <summary>
        /// These static members hide the base versions and forward each query to the MetaClass
        /// singleton.
        /// </summary>
        protected internal static new bool IsAlgorithmSupported(int AlgID)
        {
            return TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
        }

        protected internal static new bool IsAlgorithmSupported(int AlgID, int MacAlgID)
        {
            return TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
        }

        protected internal static new bool IsAlgorithmSupported(byte[] AlgOID)
        {
            return TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
        }

        protected internal static new void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
        }

        protected internal static new void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
        }

        /// <summary>
        /// Sets sizes from a numeric id. The CBC id gives FKeySize 0 with a 16-byte block, and the
        /// size-specific ids give 16, 24 or 32. The mode is not checked on this path, and any other
        /// id throws.
        /// </summary>
        public TElBuiltInSerpentSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base (Mode)
        {
            if (AlgID == SB_ALGORITHM_CNT_SERPENT128_CBC) 
            {
                FKeySize = 0;
                FBlockSize = SB_SERPENT_BLOCK_SIZE;
                return;
            }
            else
                if (AlgID == SB_ALGORITHM_CNT_SERPENT128) 
                {
                    FKeySize = 16;
                    FBlockSize = SB_SERPENT_BLOCK_SIZE;
                    return;
                }
                else
                    if (AlgID == SB_ALGORITHM_CNT_SERPENT192) 
                    {
                        FKeySize = 24;
                        FBlockSize = SB_SERPENT_BLOCK_SIZE;
                        return;
                    }
                    else
                        if (AlgID == SB_ALGORITHM_CNT_SERPENT256) 
                        {
                            FKeySize = 32;
                            FBlockSize = SB_SERPENT_BLOCK_SIZE;
                            return;
                        }
            throw new EElSymmetricCryptoError(SB_ERROR_NO_SUCH_ALGORITHM, @"Unsupported algorithm ({0})", AlgID);
        }

        /// <summary>
        /// Compares the OID by content against the three Serpent CBC OIDs. A match accepts only
        /// default or CBC mode and fixes the key size at 16, 24 or 32; anything else throws with
        /// the OID's text form.
        /// </summary>
        public TElBuiltInSerpentSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base (AlgOID, Mode)
        {
            if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT128_CBC)) 
            {
                switch (Mode)
                {
                    case TSBBuiltInSymmetricCryptoMode.cmDefault:
                        case TSBBuiltInSymmetricCryptoMode.cmCBC:
                        break;
                    default:
                        throw new EElSymmetricCryptoError(SB_ERROR_INVALID_CRYPTO_MODE, @"Invalid cipher mode of operation");
                }
                FKeySize = 16;
                FBlockSize = SB_SERPENT_BLOCK_SIZE;
                return;
            }
            else
                if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT192_CBC)) 
                {
                    switch (Mode)
                    {
                        case TSBBuiltInSymmetricCryptoMode.cmDefault:
                            case TSBBuiltInSymmetricCryptoMode.cmCBC:
                            break;
                        default:
                            throw new EElSymmetricCryptoError(SB_ERROR_INVALID_CRYPTO_MODE, @"Invalid cipher mode of operation");
                    }
                    FKeySize = 24;
                    FBlockSize = SB_SERPENT_BLOCK_SIZE;
                    return;
                }
                else
                    if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT256_CBC)) 
                    {
                        switch (Mode)
                        {
                            case TSBBuiltInSymmetricCryptoMode.cmDefault:
                                case TSBBuiltInSymmetricCryptoMode.cmCBC:
                                break;
                            default:
                                throw new EElSymmetricCryptoError(SB_ERROR_INVALID_CRYPTO_MODE, @"Invalid cipher mode of operation");
                        }
                        FKeySize = 32;
                        FBlockSize = SB_SERPENT_BLOCK_SIZE;
                        return;
                    }
            throw new EElSymmetricCryptoError(SB_ERROR_NO_SUCH_ALGORITHM, @"Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
        }

        /// <summary>
        /// Defaults to the 128-bit size-specific id rather than the CBC id, so FKeySize starts at
        /// 16.
        /// </summary>
        public TElBuiltInSerpentSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this (SB_ALGORITHM_CNT_SERPENT128, Mode)
        {
        }

        /// <summary>
        /// Describes this class through the base MetaClass interface: the concrete type, support
        /// checks, default lengths and factory methods.
        /// </summary>
        public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
        {
            /// <summary>
            /// The single shared descriptor, created once by the static constructor and returned by
            /// Instance, GetMetaClass and the static forwarders.
            /// </summary>
            internal static readonly TElBuiltInSerpentSymmetricCrypto.MetaClass fInstance;
            
            public MetaClass() : base()
            {
            }
            
            public new static TElBuiltInSerpentSymmetricCrypto.MetaClass Instance
            {
                get { return TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance; }
            }
            
            public override Type ActualType
            {
                get { return typeof(TElBuiltInSerpentSymmetricCrypto); }
            }
            
            static MetaClass()
            {
                TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance = new TElBuiltInSerpentSymmetricCrypto.MetaClass();
            }
            
            /// <summary>
            /// Returns true for exactly the four ids that the numeric constructor accepts.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(int AlgID)
            {
                if (((((AlgID == SB_ALGORITHM_CNT_SERPENT128_CBC)|| (AlgID == SB_ALGORITHM_CNT_SERPENT128))|| (AlgID == SB_ALGORITHM_CNT_SERPENT192))|| (AlgID == SB_ALGORITHM_CNT_SERPENT256)))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// MacAlgID is ignored, so the result depends only on AlgID.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
            {
                if (((((AlgID == SB_ALGORITHM_CNT_SERPENT128_CBC)|| (AlgID == SB_ALGORITHM_CNT_SERPENT128))|| (AlgID == SB_ALGORITHM_CNT_SERPENT192))|| (AlgID == SB_ALGORITHM_CNT_SERPENT256)))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// OIDs are matched by byte content against the three Serpent CBC OIDs.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
            {
                if (!((SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT128_CBC)|| SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT192_CBC))|| SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT256_CBC)))
                    return false;
                else
                    return true;
            }

            /// <summary>
            /// The size-specific ids give KeyLen 16, 24 or 32 with BlockLen 16. The CBC id gives
            /// KeyLen 0 but BlockLen 16, and any unsupported id gives 0 for both, so a zero
            /// BlockLen marks an id that is not supported.
            /// </summary>
            protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
            {
                switch (AlgID)
                {
                    case SB_ALGORITHM_CNT_SERPENT128:
                        KeyLen = 16;
                        BlockLen = 16;
                        break;
                    case SB_ALGORITHM_CNT_SERPENT192:
                        KeyLen = 24;
                        BlockLen = 16;
                        break;
                    case SB_ALGORITHM_CNT_SERPENT256:
                        KeyLen = 32;
                        BlockLen = 16;
                        break;
                    default:
                    
                        KeyLen = 0;
                        if (AlgID == SB_ALGORITHM_CNT_SERPENT128_CBC) 
                        {
                            BlockLen = 16;
                        }
                        else
                        {
                            BlockLen = 0;
                        }
                        break;
                }
            }

            /// <summary>
            /// Each CBC OID maps to its key length with BlockLen 16; an unrecognised OID gives 0
            /// for both values.
            /// </summary>
            protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
            {
                if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SERPENT128_CBC)) 
                {
                    KeyLen = 16;
                    BlockLen = 16;
                }
                else
                    if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SERPENT192_CBC)) 
                    {
                        KeyLen = 24;
                        BlockLen = 16;
                    }
                    else
                        if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SERPENT256_CBC)) 
                        {
                            KeyLen = 32;
                            BlockLen = 16;
                        }
                        else
                        {
                            KeyLen = 0;
                            BlockLen = 0;
                        }
            }

            /// <summary>
            /// The factory methods forward to the constructors and so throw the same errors for
            /// unknown ids, unknown OIDs or rejected modes.
            /// </summary>
            public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInSerpentSymmetricCrypto(AlgID, Mode);
            }
            
            public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInSerpentSymmetricCrypto(AlgOID, Mode);
            }
            
            public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInSerpentSymmetricCrypto(Mode);
            }
        }

        /// <summary>
        /// Expanded Serpent key table, produced by ExpandKey and read by both block methods.
        /// </summary>
        protected UInt32[,] FKey;

        /// <summary>
        /// Returns the shared singleton rather than creating a new descriptor.
        /// </summary>
        public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance;
        }





    }

}
