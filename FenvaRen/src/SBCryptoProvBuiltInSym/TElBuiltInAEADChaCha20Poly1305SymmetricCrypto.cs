/*
 * Wraps ChaCha20-Poly1305 authenticated encryption as a stream cipher in the built-in symmetric
 * provider. The nested MetaClass singleton answers capability queries and builds instances:
 * algorithm 28708 paired with MAC 29462, a 32-byte key and a 16-byte block. The static methods
 * forward to that singleton. An instance holds the associated data, the Poly1305 mode and a
 * 16-byte tag. Each EncryptStreamBlock call produces ciphertext and overwrites the tag, while
 * DecryptStreamBlock checks the data against the tag set beforehand and throws on mismatch, so
 * AAD, and for decryption Tag, must be set before data is processed.
 */
namespace SBCryptoProvBuiltInSym {
[System.Runtime.InteropServices.ComVisible(true)]
public class TElBuiltInAEADChaCha20Poly1305SymmetricCrypto : TElBuiltInSymmetricCrypto {
    /// <summary>
    /// Authentication tag buffer, starting as 16 zero bytes. AEADEncrypt writes it through its ref
    /// parameter, and AEADDecrypt reads it as the expected tag.
    /// </summary>
    protected byte[] FTag = new byte[16];

    /// <summary>
    /// Class-level descriptor with one shared instance, created in the static constructor. It
    /// reports what this algorithm supports and acts as the factory for new instances.
    /// </summary>
    public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass {
        internal static readonly TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass fInstance;

        public MetaClass() {
        }

        public static TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass Instance {
            get { return fInstance; }
        }

        public override System.Type ActualType {
            get { return typeof(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto); }
        }

        static MetaClass() {
            fInstance = new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass();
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
        /// Accepts only the exact pair 28708/29462. The plain ChaCha20 class accepts 28708 with any
        /// other MAC ID, so the MAC ID decides between the two classes.
        /// </summary>
        protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID) {
            bool result;
            result = ((AlgID == 28708) && (MacAlgID == 29462));
            return result;
        }

        /// <summary>
        /// Both this class and the plain ChaCha20 class match the same OID constant.
        /// </summary>
        protected internal override bool IsAlgorithmSupported(byte[] AlgOID) {
            bool result;
            result = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CHACHA20_ELDOS);
            return result;
        }

        /// <summary>
        /// Gives a fixed answer whatever the ID: a 32-byte key and a 16-byte block, the same values
        /// the constructors put into FKeySize and FBlockSize.
        /// </summary>
        protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen) {
            KeyLen = 32;
            BlockLen = 16;
        }

        protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen) {
            KeyLen = 32;
            BlockLen = 16;
        }

        /// <summary>
        /// The three factories map one-to-one onto the three constructors, and none of them checks
        /// the ID or OID it passes on.
        /// </summary>
        public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode) {
            object result;
            result = new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(AlgID, Mode);
            return result;
        }

        public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode) {
            object result;
            result = new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(AlgOID, Mode);
            return result;
        }

        public override object @new(TSBBuiltInSymmetricCryptoMode Mode) {
            object result;
            result = new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(Mode);
            return result;
        }
    } /*class TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass*/

    /// <summary>
    /// Associated data that every AEAD call authenticates but does not encrypt. It starts as an
    /// empty array from the constructor and is released in Destroy.
    /// </summary>
    protected byte[] FAAD;
    /// <summary>
    /// Passed unchanged to every AEAD call, and set through the Poly1305Mode property.
    /// </summary>
    protected SBPoly1305.TSBPoly1305Mode FPoly1305Mode;

    /// <summary>
    /// Returns the stored array itself, so a caller that edits it changes the AAD used by later
    /// calls.
    /// </summary>
    protected byte[] GetAAD() {
        return FAAD;
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.GetAAD*/

    /// <summary>
    /// The new value takes effect from the next EncryptStreamBlock or DecryptStreamBlock call on.
    /// </summary>
    protected void SetAAD(byte[] Value) {
        FAAD = SBUtils.__Global.CloneArray(Value);
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.SetAAD*/

    /// <summary>
    /// Hands out a fresh 16-byte array filled element by element, so callers never receive FTag
    /// itself.
    /// </summary>
    protected byte[] GetTag() {
        byte[] result = new byte[16];
        int i;
        i = 0;
        while (i <= 15) {
            result[i] = FTag[i];
            i++;
        }
        return result;
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.GetTag*/

    /// <summary>
    /// Copies exactly the first 16 bytes. A shorter array throws IndexOutOfRangeException, null
    /// throws NullReferenceException, and longer input is cut to 16. Set it before decrypting,
    /// since DecryptStreamBlock checks against FTag.
    /// </summary>
    protected void SetTag(byte[] Value) {
        int i;
        i = 0;
        while (i <= 15) {
            FTag[i] = Value[i];
            i++;
        }
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.SetTag*/

    /// <summary>
    /// Rejects any key whose value is not exactly 32 bytes, counting a null value as length 0,
    /// before the base class stores it. For example, a 16-byte key throws error 88070.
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
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.SetKeyMaterial*/

    /// <summary>
    /// Takes one of two paths. With both offsets zero, the array returned by AEADEncrypt replaces
    /// the caller's OutBuffer reference outright. Otherwise Size bytes starting at Index go to a
    /// scratch array, and the output is copied into the existing OutBuffer at OutIndex, which must
    /// then already hold OutIndex + Size bytes. Either way FTag is overwritten with the new tag.
    /// </summary>
    protected override void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size) {
        byte[] Temp1 = default(byte[]);
        byte[] OutBuf1 = default(byte[]);
        try {
            // Example: Index 5, OutIndex 0 and Size 10 take bytes 5..14 of Buffer and write output
            // bytes 0..9 of OutBuffer, leaving the rest of OutBuffer as it was.
            if ((Index != 0) || (OutIndex != 0)) {
                SBUtils.__Global.SetLength(ref Temp1, Size);
                SBUtils.__Global.SetLength(ref OutBuf1, Size);
                SBUtils.__Global.SBMove(Buffer, Index, Temp1, 0, Size);
                OutBuf1 = SBChaCha20.__Global.AEADEncrypt(FKeyMaterial.Value, FNonce, Temp1, Size, FAAD, FPoly1305Mode, ref FTag);
                SBUtils.__Global.SBMove(OutBuf1, 0, OutBuffer, OutIndex, Size);
            }
            else
            {
                OutBuffer = SBChaCha20.__Global.AEADEncrypt(FKeyMaterial.Value, FNonce, Buffer, Size, FAAD, FPoly1305Mode, ref FTag);
            }
        }
        finally {
            // The scratch arrays are released on every exit, including when the cipher call
            // throws.
            SBUtils.__Global.ReleaseArrays(ref Temp1, ref OutBuf1);
        }
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.EncryptStreamBlock*/

    /// <summary>
    /// Uses the same two offset paths as EncryptStreamBlock, but verifies against FTag; a false
    /// result from AEADDecrypt becomes error 88074.
    /// </summary>
    protected override void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size) {
        byte[] Temp1 = default(byte[]);
        byte[] OutBuf1 = default(byte[]);
        try {
            if ((Index != 0) || (OutIndex != 0)) {
                SBUtils.__Global.SetLength(ref Temp1, Size);
                SBUtils.__Global.SetLength(ref OutBuf1, Size);
                SBUtils.__Global.SBMove(Buffer, Index, Temp1, 0, Size);
                if (SBChaCha20.__Global.AEADDecrypt(FKeyMaterial.Value, FNonce, Temp1, Size, FAAD, FTag, FPoly1305Mode, ref OutBuf1)) {
                    // Output reaches the caller's buffer only after the tag check has passed; on
                    // failure this path leaves OutBuffer's old contents in place.
                    SBUtils.__Global.SBMove(OutBuf1, 0, OutBuffer, OutIndex, Size);
                }
                else
                {
                    throw new EElSymmetricCryptoError(88074, "Decryption failed");
                }
            }
            else
            {
                // The zero-offset path applies the same check: a failed verification throws error
                // 88074.
                if (!SBChaCha20.__Global.AEADDecrypt(FKeyMaterial.Value, FNonce, Buffer, Size, FAAD, FTag, FPoly1305Mode, ref OutBuffer)) {
                    throw new EElSymmetricCryptoError(88074, "Decryption failed");
                }
            }
        }
        finally {
            SBUtils.__Global.ReleaseArrays(ref Temp1, ref OutBuf1);
        }
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.DecryptStreamBlock*/

    /// <summary>
    /// No key schedule is needed because the raw key is handed to each AEAD call directly, so both
    /// expansion hooks are empty.
    /// </summary>
    protected override void ExpandKeyForEncryption() {
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.ExpandKeyForEncryption*/

    protected override void ExpandKeyForDecryption() {
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.ExpandKeyForDecryption*/

    /// <summary>
    /// These static wrappers forward to the MetaClass singleton, so capabilities can be queried
    /// without an instance.
    /// </summary>
    protected internal static bool StreamCipher() {
        bool result;
        result = TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.fInstance.StreamCipher();
        return result;
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.StreamCipher@.26*/

    protected internal static bool IsAlgorithmSupported(int AlgID) {
        bool result;
        result = TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
        return result;
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.IsAlgorithmSupported@.27*/

    protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID) {
        bool result;
        result = TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
        return result;
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.IsAlgorithmSupported@.28*/

    protected internal static bool IsAlgorithmSupported(byte[] AlgOID) {
        bool result;
        result = TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
        return result;
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.IsAlgorithmSupported@.29*/

    protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen) {
        TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.GetDefaultKeyAndBlockLengths@.30*/

    protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen) {
        TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
    } /*TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.GetDefaultKeyAndBlockLengths@.31*/

    /// <summary>
    /// The AlgID argument is not read. Every constructor sets the same 32-byte key size and 16-byte
    /// block size, an empty AAD and the default Poly1305 mode.
    /// </summary>
    public TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        : base(Mode) {
        FMode = Mode;
        FKeySize = 32;
        FBlockSize = 16;
        FAAD = SBUtils.__Global.EmptyArray();
        FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
    }

    public TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        : base(Mode) {
        FMode = Mode;
        FKeySize = 32;
        FBlockSize = 16;
        FAAD = SBUtils.__Global.EmptyArray();
        FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
    }

    public TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        : base(Mode) {
        FMode = Mode;
        FKeySize = 32;
        FBlockSize = 16;
        FAAD = SBUtils.__Global.EmptyArray();
        FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
    }

    /// <summary>
    /// Releases the AAD buffer before the base class tears down the rest.
    /// </summary>
    public override void Destroy() {
        SBUtils.__Global.ReleaseArray(ref FAAD);
        base.Destroy();
    }

    public byte[] AAD {
        get {
            TElBuiltInAEADChaCha20Poly1305SymmetricCrypto __self = this;
            return __self.GetAAD();
        }
        set {
            TElBuiltInAEADChaCha20Poly1305SymmetricCrypto __self = this;
            __self.SetAAD(value);
        }
    }

    /// <summary>
    /// Reads and writes go through GetTag and SetTag, so each direction copies 16 bytes.
    /// </summary>
    public byte[] Tag {
        get {
            TElBuiltInAEADChaCha20Poly1305SymmetricCrypto __self = this;
            return __self.GetTag();
        }
        set {
            TElBuiltInAEADChaCha20Poly1305SymmetricCrypto __self = this;
            __self.SetTag(value);
        }
    }

    public SBPoly1305.TSBPoly1305Mode Poly1305Mode {
        get { return FPoly1305Mode; }
        set { FPoly1305Mode = value; }
    }

    /// <summary>
    /// Returns the shared singleton, so all instances report one descriptor.
    /// </summary>
    public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() {
        return TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.fInstance;
    }
}} /*namespace*/
