/*
 * Adapts the Camellia block cipher from SBCamellia to the built-in symmetric crypto framework. It
 * supplies key material checks, key schedule expansion and in-place 16-byte block transforms for
 * the base class to call. A constructor chooses key and block sizes from a numeric algorithm id or
 * an OID and rejects anything unknown; on the OID path it also rejects any mode other than default
 * or CBC. The nested MetaClass singleton answers support and default-length queries and creates
 * instances, and the outer static methods forward to it. FKey holds the expanded key: whichever
 * expansion method ran last fills it, and both block methods read it.
 */
using System;
using SBSymmetricCrypto;
using SBCryptoProv;
using SBUtils;
using SBASN1Tree;
using SBConstants;
using SBStrUtils;
using SBCamellia;

namespace SBCryptoProvBuiltInSym
{
    // Built-in Camellia symmetric crypto class.
    internal class TElBuiltInCamelliaSymmetricCrypto : TElBuiltInSymmetricCrypto
    {
        /// <summary>
        /// Error codes handed to EElSymmetricCryptoError when key material, the cipher mode or the
        /// algorithm is rejected.
        /// </summary>
        private const int SB_ERROR_INVALID_KEY = 88070;
        private const int SB_ERROR_INVALID_CRYPTO_MODE = 88076;
        private const int SB_ERROR_NO_SUCH_ALGORITHM = 88081;
        /// <summary>
        /// Numeric algorithm ids recognised by the numeric constructor and the MetaClass checks.
        /// The CBC id leaves the key size unset, while the other three fix it at 16, 24 or 32
        /// bytes.
        /// </summary>
        private const int SB_ALGORITHM_CNT_CAMELLIA128_CBC = 28690;
        private const int SB_ALGORITHM_CNT_CAMELLIA128 = 28697;
        private const int SB_ALGORITHM_CNT_CAMELLIA192 = 28698;
        private const int SB_ALGORITHM_CNT_CAMELLIA256 = 28699;
        private const int SB_CAMELLIA_BLOCK_SIZE = 16;

        /// <summary>
        /// Validates key material before the base class takes it. A null array counts as length 0,
        /// so a null or empty IV passes, as does a 16-byte one, while a null key value fails. For
        /// example, a 20-byte key, or a 16-byte key with an 8-byte IV, throws SB_ERROR_INVALID_KEY,
        /// and the base call is never reached.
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
        /// Transforms one block, held as four 32-bit words, in place using the expanded key. The
        /// final flag is true only when FKeySize is 24 or 32, so the 128-bit id and the CBC id
        /// (whose FKeySize is 0) both pass false.
        /// </summary>
        protected override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
        {
            SBCamellia.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey, FKeySize > 16);
        }

        /// <summary>
        /// Calls the same SBCamellia routine as EncryptBlock16. The only thing that differs between
        /// the two directions here is the schedule that ExpandKeyForDecryption wrote into FKey.
        /// </summary>
        protected override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
        {
            SBCamellia.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey, FKeySize > 16);
        }

        /// <summary>
        /// Builds the encryption schedule from FKeyMaterial.Value and replaces FKey with it, so key
        /// material must already be set when this runs.
        /// </summary>
        protected override void ExpandKeyForEncryption()
        {
            SBCamellia.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, out FKey);
        }

        /// <summary>
        /// Replaces FKey with the decryption schedule built from the same key bytes; DecryptBlock16
        /// depends on this having run after any encryption expansion.
        /// </summary>
        protected override void ExpandKeyForDecryption()
        {
            SBCamellia.__Global.ExpandKeyForDecryption(FKeyMaterial.Value, out FKey);
        }

        /// <summary>
        /// These static members hide the base versions and forward every query to the MetaClass
        /// singleton, so they give the same answers as the MetaClass methods below.
        /// </summary>
        protected internal static new bool IsAlgorithmSupported(int AlgID)
        {
            return TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
        }

        protected internal static new bool IsAlgorithmSupported(int AlgID, int MacAlgID)
        {
            return TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
        }

        protected internal static new bool IsAlgorithmSupported(byte[] AlgOID)
        {
            return TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
        }

        protected internal static new void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
        }

        protected internal static new void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
        }

        /// <summary>
        /// Sets sizes from a numeric id. The CBC id fixes only the block size and leaves FKeySize
        /// at 0, while the three size-specific ids set 16, 24 or 32 bytes. Mode goes to the base
        /// unchecked on this path, and any other id reaches the final throw.
        /// </summary>
        public TElBuiltInCamelliaSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base (Mode)
        {
            if (AlgID == SB_ALGORITHM_CNT_CAMELLIA128_CBC) 
            {
                FKeySize = 0;
                FBlockSize = SB_CAMELLIA_BLOCK_SIZE;
                return;
            }
            else
                if (AlgID == SB_ALGORITHM_CNT_CAMELLIA128) 
                {
                    FBlockSize = SB_CAMELLIA_BLOCK_SIZE;
                    FKeySize = 16;
                    return;
                }
                else
                    if (AlgID == SB_ALGORITHM_CNT_CAMELLIA192) 
                    {
                        FBlockSize = SB_CAMELLIA_BLOCK_SIZE;
                        FKeySize = 24;
                        return;
                    }
                    else
                        if (AlgID == SB_ALGORITHM_CNT_CAMELLIA256) 
                        {
                            FBlockSize = SB_CAMELLIA_BLOCK_SIZE;
                            FKeySize = 32;
                            return;
                        }
            throw new EElSymmetricCryptoError(SB_ERROR_NO_SUCH_ALGORITHM, @"Unsupported algorithm ({0})", AlgID);
        }

        /// <summary>
        /// Compares the OID by content against the three Camellia CBC OIDs. A match checks the
        /// mode, keeps the caller's array in FOID and fixes the key size; an unrecognised OID
        /// throws with its text form in the message.
        /// </summary>
        public TElBuiltInCamelliaSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base (AlgOID, Mode)
        {
            if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC)) 
            {
                // Only default or CBC mode is allowed; any other mode throws before FOID or the
                // sizes are assigned.
                switch (Mode)
                {
                    case TSBBuiltInSymmetricCryptoMode.cmDefault:
                        case TSBBuiltInSymmetricCryptoMode.cmCBC:
                        break;
                    default:
                        throw new EElSymmetricCryptoError(SB_ERROR_INVALID_CRYPTO_MODE, @"Invalid cipher mode of operation");
                }
                FOID = AlgOID;
                FBlockSize = SB_CAMELLIA_BLOCK_SIZE;
                FKeySize = 16;
                return;
            }
            else
                if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC)) 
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
                    FBlockSize = SB_CAMELLIA_BLOCK_SIZE;
                    FKeySize = 24;
                    return;
                }
                else
                    if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC)) 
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
                        FBlockSize = SB_CAMELLIA_BLOCK_SIZE;
                        FKeySize = 32;
                        return;
                    }
            throw new EElSymmetricCryptoError(SB_ERROR_NO_SUCH_ALGORITHM, @"Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
        }

        /// <summary>
        /// The parameterless form delegates with the CBC id, so FKeySize starts at 0 and the flag
        /// passed to the block routine is false.
        /// </summary>
        public TElBuiltInCamelliaSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this (SB_ALGORITHM_CNT_CAMELLIA128_CBC, Mode)
        {
        }

        /// <summary>
        /// Describes this class through the base MetaClass interface: the concrete type, support
        /// checks, default lengths and factory methods, all usable without constructing a cipher
        /// object.
        /// </summary>
        public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
        {
            /// <summary>
            /// The single shared descriptor, created once by the static constructor and returned by
            /// Instance, GetMetaClass and the outer static forwarders.
            /// </summary>
            internal static readonly TElBuiltInCamelliaSymmetricCrypto.MetaClass fInstance;
            
            public MetaClass() : base()
            {
            }
            
            public new static TElBuiltInCamelliaSymmetricCrypto.MetaClass Instance
            {
                get { return TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance; }
            }
            
            public override Type ActualType
            {
                get { return typeof(TElBuiltInCamelliaSymmetricCrypto); }
            }
            
            static MetaClass()
            {
                TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance = new TElBuiltInCamelliaSymmetricCrypto.MetaClass();
            }
            
            /// <summary>
            /// Returns true exactly for the four ids that the numeric constructor accepts.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(int AlgID)
            {
                if (((((AlgID == SB_ALGORITHM_CNT_CAMELLIA128_CBC)|| (AlgID == SB_ALGORITHM_CNT_CAMELLIA128))|| (AlgID == SB_ALGORITHM_CNT_CAMELLIA192))|| (AlgID == SB_ALGORITHM_CNT_CAMELLIA256)))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// MacAlgID is never consulted, so the answer depends on AlgID alone.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
            {
                if (((((AlgID == SB_ALGORITHM_CNT_CAMELLIA128_CBC)|| (AlgID == SB_ALGORITHM_CNT_CAMELLIA128))|| (AlgID == SB_ALGORITHM_CNT_CAMELLIA192))|| (AlgID == SB_ALGORITHM_CNT_CAMELLIA256)))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// OIDs are compared by byte content, so a separate array holding the same bytes still
            /// matches.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
            {
                if (!((SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC)|| SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC))|| SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC)))
                    return false;
                else
                    return true;
            }

            /// <summary>
            /// KeyLen is 16, 24 or 32 for the size-specific ids and 0 for everything else,
            /// including the CBC id. BlockLen is set to 16 in every case, even for an unsupported
            /// id.
            /// </summary>
            protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
            {
                if (AlgID == SB_ALGORITHM_CNT_CAMELLIA128) 
                {
                    KeyLen = 16;
                }
                else
                    if (AlgID == SB_ALGORITHM_CNT_CAMELLIA192) 
                    {
                        KeyLen = 24;
                    }
                    else
                        if (AlgID == SB_ALGORITHM_CNT_CAMELLIA256) 
                        {
                            KeyLen = 32;
                        }
                        else
                        {
                            KeyLen = 0;
                        }
                BlockLen = 16;
            }

            /// <summary>
            /// Maps each Camellia CBC OID to its key length. An unrecognised OID gives KeyLen 0 but
            /// still BlockLen 16.
            /// </summary>
            protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
            {
                if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC)) 
                {
                    KeyLen = 16;
                }
                else
                    if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC)) 
                    {
                        KeyLen = 24;
                    }
                    else
                        if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC)) 
                        {
                            KeyLen = 32;
                        }
                        else
                        {
                            KeyLen = 0;
                        }
                BlockLen = 16;
            }

            /// <summary>
            /// The factory methods forward to the matching constructors, so they throw the same
            /// errors for unknown ids, unknown OIDs or rejected modes.
            /// </summary>
            public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInCamelliaSymmetricCrypto(AlgID, Mode);
            }
            
            public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInCamelliaSymmetricCrypto(AlgOID, Mode);
            }
            
            public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInCamelliaSymmetricCrypto(Mode);
            }
        }

        /// <summary>
        /// Expanded key schedule, replaced by whichever ExpandKey method ran last and read by both
        /// block methods.
        /// </summary>
        protected TSBCamelliaExpandedKey FKey;

        /// <summary>
        /// Returns the shared singleton rather than a new descriptor.
        /// </summary>
        public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance;
        }





    }

}
