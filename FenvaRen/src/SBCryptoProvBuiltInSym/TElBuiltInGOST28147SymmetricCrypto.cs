/*
 * Runs the GOST 28147-89 block cipher inside the built-in symmetric provider, with optional key
 * meshing. The nested MetaClass singleton matches algorithm 28707 or the GOST OID and reports key
 * and block sizes taken from TElGOST; the static methods forward to it. An instance owns a TElGOST
 * engine set to ECB, which ExpandKeyForEncryption and ExpandKeyForDecryption reload with the
 * current key and IV. EncryptBlock8 and DecryptBlock8 then transform one block of two 32-bit words
 * per call. ParamSet and SBoxes load substitution tables into the engine, and with UseKeyMeshing
 * on in cmCFB8 mode the key is re-derived every 128 blocks.
 */
namespace SBCryptoProvBuiltInSym {
[System.Runtime.InteropServices.ComVisible(true)]
public partial class TElBuiltInGOST28147SymmetricCrypto : TElBuiltInSymmetricCrypto {

    /// <summary>
    /// Shared descriptor created once in the static constructor; it answers capability queries and
    /// builds instances.
    /// </summary>
    public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass {
        internal static readonly TElBuiltInGOST28147SymmetricCrypto.MetaClass fInstance;

        public MetaClass() {
        }

        public static TElBuiltInGOST28147SymmetricCrypto.MetaClass Instance {
            get { return fInstance; }
        }

        public override System.Type ActualType {
            get { return typeof(TElBuiltInGOST28147SymmetricCrypto); }
        }

        static MetaClass() {
            fInstance = new TElBuiltInGOST28147SymmetricCrypto.MetaClass();
        }

        protected internal override bool IsAlgorithmSupported(int AlgID) {
            bool result;
            result = (AlgID == 28707);
            return result;
        }

        /// <summary>
        /// The MAC ID is not consulted; only AlgID decides.
        /// </summary>
        protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID) {
            bool result;
            result = (AlgID == 28707);
            return result;
        }

        protected internal override bool IsAlgorithmSupported(byte[] AlgOID) {
            bool result;
            result = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_GOST_28147_1989);
            return result;
        }

        /// <summary>
        /// The sizes come from the TElGOST class itself, so both overloads follow whatever that
        /// engine reports.
        /// </summary>
        protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen) {
            KeyLen = SBGOST2814789.TElGOST.MetaClass.Instance.KeySize();
            BlockLen = SBGOST2814789.TElGOST.MetaClass.Instance.BlockSize();
        }

        protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen) {
            KeyLen = SBGOST2814789.TElGOST.MetaClass.Instance.KeySize();
            BlockLen = SBGOST2814789.TElGOST.MetaClass.Instance.BlockSize();
        }

        /// <summary>
        /// Each factory forwards to the matching constructor, which throws error 88081 for an
        /// unsupported ID or OID.
        /// </summary>
        public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode) {
            object result;
            result = new TElBuiltInGOST28147SymmetricCrypto(AlgID, Mode);
            return result;
        }

        public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode) {
            object result;
            result = new TElBuiltInGOST28147SymmetricCrypto(AlgOID, Mode);
            return result;
        }

        public override object @new(TSBBuiltInSymmetricCryptoMode Mode) {
            object result;
            result = new TElBuiltInGOST28147SymmetricCrypto(Mode);
            return result;
        }
    } /*class TElBuiltInGOST28147SymmetricCrypto.MetaClass*/

    /// <summary>
    /// Engine created by the ID and OID constructors, reset and rekeyed by InitializeCipher, and
    /// freed in Destroy.
    /// </summary>
    protected SBGOST2814789.TElGOST fGOST;
    /// <summary>
    /// Number of blocks handled since the last key load or mesh; it is counted only while
    /// FUseKeyMeshing is set.
    /// </summary>
    protected int FProcessedBlocks;
    /// <summary>
    /// Off by default in both the ID and OID constructors.
    /// </summary>
    protected bool FUseKeyMeshing;

    /// <summary>
    /// The IV must be absent or 8 bytes long, with null counting as 0, and the key length must
    /// equal TElGOST's key size. For example, a 16-byte IV throws 88070 before the key is checked.
    /// </summary>
    protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material) {
        var tmpForCtrl0 = Material.IV;
        int tmpLen0;
        if (tmpForCtrl0 != null) {
            tmpLen0 = tmpForCtrl0.Length;
        }
        else
        {
            tmpLen0 = 0;
        }
        bool tmpCondRes0;
        switch (tmpLen0) {
            case 0:
            case 8:
            {
                tmpCondRes0 = true;
                break;
            }
            default: {
                tmpCondRes0 = false;
                break;
            }
        }
        if (!tmpCondRes0) {
            throw new EElSymmetricCryptoError(88070, "Invalid key material");
        }
        var tmpForCtrl1 = Material.Value;
        int tmpLen1;
        if (tmpForCtrl1 != null) {
            tmpLen1 = tmpForCtrl1.Length;
        }
        else
        {
            tmpLen1 = 0;
        }
        if (tmpLen1 != SBGOST2814789.TElGOST.MetaClass.Instance.KeySize()) {
            throw new EElSymmetricCryptoError(88070, "Invalid key material");
        }
        base.SetKeyMaterial(Material);
    } /*TElBuiltInGOST28147SymmetricCrypto.SetKeyMaterial*/

    // The CryptoPro key meshing constant C of RFC 4357, 2.3.2.
    private static readonly byte[] KeyMeshingConstant = new byte[] {
        0x69, 0x00, 0x72, 0x22, 0x64, 0xC9, 0x04, 0x23, 0x8D, 0x3A, 0xDB, 0x96, 0x46, 0xE9, 0x2A, 0xC4,
        0x18, 0xFE, 0xAC, 0x94, 0x00, 0xED, 0x07, 0x12, 0xC0, 0x86, 0xDC, 0xC2, 0xEF, 0x4C, 0xA9, 0x2B
    };

    /// <summary>
    /// CryptoPro key meshing (RFC 4357, 2.3.2): the new key is the meshing constant decrypted
    /// in ECB mode under the current key, and the feedback register (B0, B1) is then encrypted
    /// once under the new key.
    /// </summary>
    protected void DoKeyMeshing(ref uint B0, ref uint B1) {
        // The loop walks the 32-byte constant in four 8-byte pieces. At I = 0, 8, 16 and 24 it
        // reads two little-endian words, decrypts them with the current key, and writes them to
        // the same offsets of NewKey.
        byte[] NewKey = new byte[32];
        for (int I = 0; I < 32; I += 8) {
            uint N1 = ReadUInt32LE(KeyMeshingConstant, I);
            uint N2 = ReadUInt32LE(KeyMeshingConstant, I + 4);
            fGOST.DecryptBlock(ref N1, ref N2);
            WriteUInt32LE(N1, NewKey, I);
            WriteUInt32LE(N2, NewKey, I + 4);
        }
        // The engine's key changes only after all four pieces exist, because every piece has to be
        // decrypted under the old key.
        fGOST.Key = NewKey;
        SBUtils.__Global.ReleaseArray(ref NewKey);
        // The feedback register is encrypted in place under the new key through the ref
        // parameters, before the caller's own transform of the block.
        fGOST.EncryptBlock(ref B0, ref B1);
    } /*TElBuiltInGOST28147SymmetricCrypto.DoKeyMeshing*/

    /// <summary>
    /// Reads a little-endian word: bytes 01 02 03 04 at Index give 0x04030201.
    /// </summary>
    private static uint ReadUInt32LE(byte[] Buf, int Index) {
        return (uint)(Buf[Index] | (Buf[Index + 1] << 8) | (Buf[Index + 2] << 16) | (Buf[Index + 3] << 24));
    }

    /// <summary>
    /// Writes the inverse of ReadUInt32LE: 0x04030201 is stored as bytes 01 02 03 04 starting at
    /// Index.
    /// </summary>
    private static void WriteUInt32LE(uint Value, byte[] Buf, int Index) {
        Buf[Index] = (byte)Value;
        Buf[Index + 1] = (byte)(Value >> 8);
        Buf[Index + 2] = (byte)(Value >> 16);
        Buf[Index + 3] = (byte)(Value >> 24);
    }

    /// <summary>
    /// With meshing on, a block that arrives after 128 counted blocks triggers meshing first, and
    /// counting then restarts at 1 for this block. So blocks 1-128 use the loaded key, block 129
    /// the first meshed key, and block 257 the second. In any mode other than cmCFB8 the counter
    /// only grows and no meshing takes place.
    /// </summary>
    protected override void EncryptBlock8(ref uint B0, ref uint B1) {
        TElBuiltInGOST28147SymmetricCrypto __self = this;
        if (FUseKeyMeshing) {
            if ((FProcessedBlocks == 128) && (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8)) {
                __self.DoKeyMeshing(ref B0, ref B1);
                FProcessedBlocks = 0;
            }
            FProcessedBlocks = FProcessedBlocks + 1;
        }
        fGOST.EncryptBlock(ref B0, ref B1);
    } /*TElBuiltInGOST28147SymmetricCrypto.EncryptBlock8*/

    /// <summary>
    /// Uses the same counting and meshing as EncryptBlock8, so both directions change keys on the
    /// same block number; the block is then run through the engine's decryption.
    /// </summary>
    protected override void DecryptBlock8(ref uint B0, ref uint B1) {
        TElBuiltInGOST28147SymmetricCrypto __self = this;
        if (FUseKeyMeshing) {
            if ((FProcessedBlocks == 128) && (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8)) {
                __self.DoKeyMeshing(ref B0, ref B1);
                FProcessedBlocks = 0;
            }
            FProcessedBlocks = FProcessedBlocks + 1;
        }
        fGOST.DecryptBlock(ref B0, ref B1);
    } /*TElBuiltInGOST28147SymmetricCrypto.DecryptBlock8*/

    /// <summary>
    /// Reloads the engine with the current key material and restarts the meshing count, so meshing
    /// begins again from the loaded key.
    /// </summary>
    protected override void ExpandKeyForEncryption() {
        TElBuiltInGOST28147SymmetricCrypto __self = this;
        __self.InitializeCipher();
        FProcessedBlocks = 0;
    } /*TElBuiltInGOST28147SymmetricCrypto.ExpandKeyForEncryption*/

    /// <summary>
    /// Matches ExpandKeyForEncryption: the same engine reload and count reset.
    /// </summary>
    protected override void ExpandKeyForDecryption() {
        TElBuiltInGOST28147SymmetricCrypto __self = this;
        __self.InitializeCipher();
        FProcessedBlocks = 0;
    } /*TElBuiltInGOST28147SymmetricCrypto.ExpandKeyForDecryption*/

    /// <summary>
    /// These static wrappers forward to the MetaClass singleton, so capabilities can be queried
    /// without an instance.
    /// </summary>
    protected internal static bool IsAlgorithmSupported(int AlgID) {
        bool result;
        result = TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
        return result;
    } /*TElBuiltInGOST28147SymmetricCrypto.IsAlgorithmSupported@.15*/

    protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID) {
        bool result;
        result = TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
        return result;
    } /*TElBuiltInGOST28147SymmetricCrypto.IsAlgorithmSupported@.16*/

    protected internal static bool IsAlgorithmSupported(byte[] AlgOID) {
        bool result;
        result = TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
        return result;
    } /*TElBuiltInGOST28147SymmetricCrypto.IsAlgorithmSupported@.17*/

    protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen) {
        TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
    } /*TElBuiltInGOST28147SymmetricCrypto.GetDefaultKeyAndBlockLengths@.18*/

    protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen) {
        TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
    } /*TElBuiltInGOST28147SymmetricCrypto.GetDefaultKeyAndBlockLengths@.19*/

    /// <summary>
    /// Reuses an existing engine through Reset instead of allocating a new one. ECB is set so the
    /// engine transforms single blocks without chaining of its own.
    /// </summary>
    protected void InitializeCipher() {
        if (fGOST != null) {
            fGOST.Reset();
        }
        else
        {
            fGOST = new SBGOST2814789.TElGOST();
        }
        fGOST.Mode = SBGOST2814789.TSBGOSTMode.gmECB;
        fGOST.Key = FKeyMaterial.Value;
        fGOST.IV = FKeyMaterial.IV;
    } /*TElBuiltInGOST28147SymmetricCrypto.InitializeCipher*/

    /// <summary>
    /// Needs the engine to exist, otherwise it throws 88074. Each of the five recognised
    /// parameter-set OIDs selects a fixed string that MakeSubstBlock turns into substitution
    /// tables. Any other OID throws 88077 before Init, leaving the engine's tables as they were.
    /// </summary>
    protected void SetParamSet(byte[] Value) {
        if (fGOST == null) {
            throw new EElSymmetricCryptoError(88074, "Invalid context");
        }
        string out_tmpSct0;
        if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_TEST)) {
            out_tmpSct0 = "4CDE389C2989EFB6FFEB56C55EC29B029875613B113F896003970C798AA1D55DE210AD43375DB38EB42C77E7CD46CAFAD66A201F70F41EA4AB03F22165B844D8";
        }
        else
        {
            if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A)) {
                out_tmpSct0 = "93EEB31B67475ADA3E6A1D2F292C9C9588BD8170BA31D2AC1FD3F06E70890B08A5C0E78642F245C2E65B2943FCA43459CB0FC8F104787F37DD15AEBD519666E4";
            }
            else
            {
                if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_B)) {
                    out_tmpSct0 = "80E7285041C57324B200C2AB1AADF6BE349B94985D265D1305D1AEC79CB2BB3129731C7AE75A4142A38C07D9CFFFDF06DB346A6F686E80FD7619E985FE4835EC";
                }
                else
                {
                    if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_C)) {
                        out_tmpSct0 = "10838CA7B126D994C750BB602D0101859B4548DAD49D5EE205FA122FF2A8240E483B97FC5E7233368FC9C651ECD7E5BBA96E6A4D7AEFF019661CAFC333B47D78";
                    }
                    else
                    {
                        if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_D)) {
                            out_tmpSct0 = "FB110831C6C5C00A23BE8F66A40C93F86CFAD21F4FE725EB5E60AE90025DBB2477A671DC9DD23A83E84B64C5D084574915994CB7BA33E9AD897FFD523128167E";
                        }
                        else
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
                        }
                    }
                }
            }
        }
        fGOST.Init(SBGOST2814789.TElGOST.MetaClass.Instance.MakeSubstBlock(out_tmpSct0));
    } /*TElBuiltInGOST28147SymmetricCrypto.SetParamSet*/

    /// <summary>
    /// Accepts raw tables of exactly 128 bytes, counting null as 0, and passes them as a byte
    /// string to MakeSubstBlock. For example, 64 bytes throws 88077.
    /// </summary>
    protected void SetSBoxes(byte[] Value) {
        var tmpForCtrl0 = Value;
        int tmpLen0;
        if (tmpForCtrl0 != null) {
            tmpLen0 = tmpForCtrl0.Length;
        }
        else
        {
            tmpLen0 = 0;
        }
        if (tmpLen0 != 128) {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
        }
        fGOST.Init(SBGOST2814789.TElGOST.MetaClass.Instance.MakeSubstBlock(SBUtils.__Global.StringOfBytes(Value)));
    } /*TElBuiltInGOST28147SymmetricCrypto.SetSBoxes*/

    /// <summary>
    /// FreeAndNil needs an object-typed ref, so the engine goes through a temporary and the nulled
    /// result is written back.
    /// </summary>
    public override void Destroy() {
        if (fGOST != null) {
            object tmpRef0 = fGOST;
            SBUtils.__Global.FreeAndNil(ref tmpRef0);
            fGOST = (SBGOST2814789.TElGOST)tmpRef0;
        }
        base.Destroy();
    }

    /// <summary>
    /// Only ID 28707 is accepted; any other ID throws 88081 with the ID in the message.
    /// </summary>
    public TElBuiltInGOST28147SymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        : base(Mode) {
        if (AlgID == 28707) {
            fGOST = new SBGOST2814789.TElGOST();
            FBlockSize = SBGOST2814789.TElGOST.MetaClass.Instance.BlockSize();
            FKeySize = SBGOST2814789.TElGOST.MetaClass.Instance.KeySize();
            FUseKeyMeshing = false;
        }
        else
        {
            throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
        }
    }

    /// <summary>
    /// The OID must match the GOST 28147-89 constant, and it is kept in FOID. A mismatch throws
    /// 88081 with the OID in text form.
    /// </summary>
    public TElBuiltInGOST28147SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        : base(Mode) {
        if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_GOST_28147_1989)) {
            fGOST = new SBGOST2814789.TElGOST();
            FOID = AlgOID;
            FBlockSize = SBGOST2814789.TElGOST.MetaClass.Instance.BlockSize();
            FKeySize = SBGOST2814789.TElGOST.MetaClass.Instance.KeySize();
            FUseKeyMeshing = false;
        }
        else
        {
            throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
        }
    }

    /// <summary>
    /// Delegates to the ID constructor with 28707, the one ID it accepts.
    /// </summary>
    public TElBuiltInGOST28147SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        : this(28707, Mode) {
    }

    /// <summary>
    /// Write-only property that applies to the current engine immediately.
    /// </summary>
    public byte[] ParamSet {
        set {
            TElBuiltInGOST28147SymmetricCrypto __self = this;
            __self.SetParamSet(value);
        }
    }

    public byte[] SBoxes {
        set {
            TElBuiltInGOST28147SymmetricCrypto __self = this;
            __self.SetSBoxes(value);
        }
    }

    /// <summary>
    /// Read by EncryptBlock8 and DecryptBlock8 on every block, but it has effect only in cmCFB8
    /// mode.
    /// </summary>
    public bool UseKeyMeshing {
        get { return FUseKeyMeshing; }
        set { FUseKeyMeshing = value; }
    }

    /// <summary>
    /// Returns the shared singleton.
    /// </summary>
    public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() {
        return TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance;
    }
}} /*namespace*/
