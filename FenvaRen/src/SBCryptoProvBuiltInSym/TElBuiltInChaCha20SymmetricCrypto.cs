/*
 * Exposes raw ChaCha20, with no authentication tag, as a stream cipher in the built-in provider.
 * The nested MetaClass singleton answers capability queries and creates instances: algorithm 28708
 * with any MAC ID other than 29462, a 32-byte key and a 64-byte block. The static methods forward
 * to that singleton. Each EncryptStreamBlock or DecryptStreamBlock call passes the key, the nonce
 * and the Counter value to the ChaCha20 routines, and handles non-zero buffer offsets through
 * scratch copies.
 */
namespace SBCryptoProvBuiltInSym {
[System.Runtime.InteropServices.ComVisible(true)]
public class TElBuiltInChaCha20SymmetricCrypto : TElBuiltInSymmetricCrypto {

    /// <summary>
    /// Shared descriptor created once in the static constructor; it answers capability queries and
    /// builds instances.
    /// </summary>
    public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass {
        internal static readonly TElBuiltInChaCha20SymmetricCrypto.MetaClass fInstance;

        public MetaClass() {
        }

        public static TElBuiltInChaCha20SymmetricCrypto.MetaClass Instance {
            get { return fInstance; }
        }

        public override System.Type ActualType {
            get { return typeof(TElBuiltInChaCha20SymmetricCrypto); }
        }

        static MetaClass() {
            fInstance = new TElBuiltInChaCha20SymmetricCrypto.MetaClass();
        }

        protected internal override bool StreamCipher() {
            bool result;
            result = true;
            return result;
        }

        protected internal override bool IsAlgorithmSupported(int AlgID) {
            bool result;
            result = (AlgID == 28708);
            return result;
        }

        /// <summary>
        /// This is the complement of the AEAD class's check. With AlgID 28708 the pair is claimed
        /// here unless the MAC ID is 29462; for example, MAC 0 gives true and 29462 gives false.
        /// </summary>
        protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID) {
            bool result;
            result = ((AlgID == 28708) && (MacAlgID != 29462));
            return result;
        }

        /// <summary>
        /// Matches the same OID constant as the AEAD class.
        /// </summary>
        protected internal override bool IsAlgorithmSupported(byte[] AlgOID) {
            bool result;
            result = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CHACHA20_ELDOS);
            return result;
        }

        /// <summary>
        /// Returns 64 here, versus 16 in the AEAD class, and both the ID and OID overloads answer
        /// the same way for any input.
        /// </summary>
        protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen) {
            KeyLen = 32;
            BlockLen = 64;
        }

        protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen) {
            KeyLen = 32;
            BlockLen = 64;
        }

        /// <summary>
        /// Each factory maps onto the constructor with the same parameters, without checking the ID
        /// or OID.
        /// </summary>
        public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode) {
            object result;
            result = new TElBuiltInChaCha20SymmetricCrypto(AlgID, Mode);
            return result;
        }

        public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode) {
            object result;
            result = new TElBuiltInChaCha20SymmetricCrypto(AlgOID, Mode);
            return result;
        }

        public override object @new(TSBBuiltInSymmetricCryptoMode Mode) {
            object result;
            result = new TElBuiltInChaCha20SymmetricCrypto(Mode);
            return result;
        }
    } /*class TElBuiltInChaCha20SymmetricCrypto.MetaClass*/

    /// <summary>
    /// Starting block counter handed to every ChaCha20 call. It is set to 0 by the constructors and
    /// changed only through the Counter property, so calls with the same key and nonce start from
    /// the same counter unless the caller moves it.
    /// </summary>
    protected uint FCounter;

    /// <summary>
    /// Rejects key values that are not exactly 32 bytes, counting null as 0, with error 88070
    /// before the base class stores the key.
    /// </summary>
    protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material) {
        var tmpForCtrl0 = Material.Value;
        int tmpLen0;
        if (tmpForCtrl0 != null) {
            tmpLen0 = tmpForCtrl0.Length;
        }
        else
        {
            tmpLen0 = 0;
        }
        if (tmpLen0 != 32) {
            throw new EElSymmetricCryptoError(88070, "Invalid key material");
        }
        base.SetKeyMaterial(Material);
    } /*TElBuiltInChaCha20SymmetricCrypto.SetKeyMaterial*/

    /// <summary>
    /// With both offsets zero, the returned array replaces OutBuffer. Otherwise Size bytes from
    /// Index are copied to a scratch array, encrypted, and copied into the existing OutBuffer at
    /// OutIndex. For example, Index 3, OutIndex 8 and Size 4 read Buffer[3..6] and write
    /// OutBuffer[8..11].
    /// </summary>
    protected override void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size) {
        byte[] Temp1 = default(byte[]);
        byte[] OutBuf1 = default(byte[]);
        try {
            if ((Index != 0) || (OutIndex != 0)) {
                SBUtils.__Global.SetLength(ref Temp1, Size);
                SBUtils.__Global.SetLength(ref OutBuf1, Size);
                SBUtils.__Global.SBMove(Buffer, Index, Temp1, 0, Size);
                OutBuf1 = SBChaCha20.__Global.ChaCha20Encrypt(FKeyMaterial.Value, FNonce, FCounter, Temp1, Size);
                SBUtils.__Global.SBMove(OutBuf1, 0, OutBuffer, OutIndex, Size);
            }
            else
            {
                OutBuffer = SBChaCha20.__Global.ChaCha20Encrypt(FKeyMaterial.Value, FNonce, FCounter, Buffer, Size);
            }
        }
        finally {
            // The scratch arrays are released on every exit, including when the cipher call
            // throws.
            SBUtils.__Global.ReleaseArrays(ref Temp1, ref OutBuf1);
        }
    } /*TElBuiltInChaCha20SymmetricCrypto.EncryptStreamBlock*/

    /// <summary>
    /// Uses the same layout as EncryptStreamBlock but calls ChaCha20Decrypt. With no tag involved,
    /// this path has no failure of its own to report.
    /// </summary>
    protected override void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size) {
        byte[] Temp1 = default(byte[]);
        byte[] OutBuf1 = default(byte[]);
        try {
            if ((Index != 0) || (OutIndex != 0)) {
                SBUtils.__Global.SetLength(ref Temp1, Size);
                SBUtils.__Global.SetLength(ref OutBuf1, Size);
                SBUtils.__Global.SBMove(Buffer, Index, Temp1, 0, Size);
                OutBuf1 = SBChaCha20.__Global.ChaCha20Decrypt(FKeyMaterial.Value, FNonce, FCounter, Temp1, Size);
                SBUtils.__Global.SBMove(OutBuf1, 0, OutBuffer, OutIndex, Size);
            }
            else
            {
                OutBuffer = SBChaCha20.__Global.ChaCha20Decrypt(FKeyMaterial.Value, FNonce, FCounter, Buffer, Size);
            }
        }
        finally {
            SBUtils.__Global.ReleaseArrays(ref Temp1, ref OutBuf1);
        }
    } /*TElBuiltInChaCha20SymmetricCrypto.DecryptStreamBlock*/

    /// <summary>
    /// ChaCha20 takes the raw key on each call, so there is no schedule to prepare for either
    /// direction.
    /// </summary>
    protected override void ExpandKeyForEncryption() {
    } /*TElBuiltInChaCha20SymmetricCrypto.ExpandKeyForEncryption*/

    protected override void ExpandKeyForDecryption() {
    } /*TElBuiltInChaCha20SymmetricCrypto.ExpandKeyForDecryption*/

    /// <summary>
    /// These static wrappers forward to the MetaClass singleton, so callers can query capabilities
    /// without an instance.
    /// </summary>
    protected internal static bool StreamCipher() {
        bool result;
        result = TElBuiltInChaCha20SymmetricCrypto.MetaClass.fInstance.StreamCipher();
        return result;
    } /*TElBuiltInChaCha20SymmetricCrypto.StreamCipher@.20*/

    protected internal static bool IsAlgorithmSupported(int AlgID) {
        bool result;
        result = TElBuiltInChaCha20SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
        return result;
    } /*TElBuiltInChaCha20SymmetricCrypto.IsAlgorithmSupported@.21*/

    protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID) {
        bool result;
        result = TElBuiltInChaCha20SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
        return result;
    } /*TElBuiltInChaCha20SymmetricCrypto.IsAlgorithmSupported@.22*/

    protected internal static bool IsAlgorithmSupported(byte[] AlgOID) {
        bool result;
        result = TElBuiltInChaCha20SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
        return result;
    } /*TElBuiltInChaCha20SymmetricCrypto.IsAlgorithmSupported@.23*/

    protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen) {
        TElBuiltInChaCha20SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
    } /*TElBuiltInChaCha20SymmetricCrypto.GetDefaultKeyAndBlockLengths@.24*/

    protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen) {
        TElBuiltInChaCha20SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
    } /*TElBuiltInChaCha20SymmetricCrypto.GetDefaultKeyAndBlockLengths@.25*/

    /// <summary>
    /// The AlgID and AlgOID arguments are not read. Each constructor sets a 32-byte key size, a
    /// 64-byte block size and counter 0.
    /// </summary>
    public TElBuiltInChaCha20SymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        : base(Mode) {
        FMode = Mode;
        FKeySize = 32;
        FBlockSize = 64;
        FCounter = 0;
    }

    public TElBuiltInChaCha20SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        : base(Mode) {
        FMode = Mode;
        FKeySize = 32;
        FBlockSize = 64;
        FCounter = 0;
    }

    public TElBuiltInChaCha20SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        : base(Mode) {
        FMode = Mode;
        FKeySize = 32;
        FBlockSize = 64;
        FCounter = 0;
    }

    /// <summary>
    /// A new value takes effect on the next block call; this class does not advance the counter
    /// itself.
    /// </summary>
    public uint Counter {
        get { return FCounter; }
        set { FCounter = value; }
    }

    /// <summary>
    /// Returns the shared singleton.
    /// </summary>
    public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() {
        return TElBuiltInChaCha20SymmetricCrypto.MetaClass.fInstance;
    }
}} /*namespace*/
