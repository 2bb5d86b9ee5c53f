namespace SBCryptoProvBuiltInSym
{
    using System.Runtime.InteropServices;
    [ComVisible(true)]
    public class __Global
    {
        public static readonly ulong[] GCM_REM_BITS = new ulong[16] { 0uL, 2026619832316723200uL, 4053239664633446400uL, 2621094983129628672uL, 8106479329266892800uL, 7827256152369922048uL, 5242189966259257344uL, 6115888293969133568uL, 16212958658533785600uL, 18239578490850508800uL, 15654512304739844096uL, 14222367623236026368uL, 10484379932518514688uL, 10205156755621543936uL, 12231776587938267136uL, 13105474915648143360uL };
        public const int SYMMETRIC_BLOCK_SIZE = 16384;
        public const TSBBuiltInSymmetricCryptoMode SYMMETRIC_DEFAULT_MODE = TSBBuiltInSymmetricCryptoMode.cmCBC;
        /// <summary>
        /// Counts how many right shifts it takes to bring A down to zero, which is the position of
        /// its highest set bit. For example, A = 5 (binary 101) loops three times and returns 3,
        /// and A = 8 returns 4. Zero or any negative A skips the loop and returns 0.
        /// </summary>
        internal static int BitCount(long A)
        {
            int Count = 0;
            while (A > 0)
            {
                A >>= 1;
                Count++;
            }
            return Count;
        }

        /// <summary>
        /// Copies Src to Dest with the 24-bit big-endian counter in the last three bytes increased
        /// by one, wrapping within those bytes (the CCM counter block).
        /// </summary>
        internal static void CCMInc24(ref byte[] Src, ref byte[] Dest)
        {
            // Works on a copy, so Src itself is never changed and Dest receives a new array.
            byte[] Result = SBUtils.__Global.CloneArray(Src);
            // The increment starts at the last byte and carries leftward only while a byte wraps
            // to zero. For example, a tail of 00 00 FF becomes 00 01 00, and FF FF FF becomes 00
            // 00 00 without touching the fourth-from-last byte.
            for (int i = Result.Length - 1; i >= Result.Length - 3; i--)
            {
                Result[i]++;
                if (Result[i] != 0)
                    break;
            }
            Dest = Result;
        }
    }

    [ComVisible(true)]
    public class Unit : __Global { }

    #region Symmetric keys
    [ComVisible(true)]
    public class TElBuiltInSymmetricCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
        /// <summary>
        /// The algorithm identifier that GetAlgorithm reports. It is set from an OID in the
        /// constructor, from the first two blob bytes on import, by ChangeAlgorithm, and by Clone.
        /// Export stores only its low 16 bits.
        /// </summary>
        internal int FAlgorithm;

        /* 
        ** protected methods
        */

        protected override int GetAlgorithm()
        {
            return FAlgorithm;
        }


        /// <summary>
        /// A symmetric key reports itself as both public and secret, which matches the secret
        /// import and export paths reusing the public blob format.
        /// </summary>
        protected override bool GetIsPublic()
        {
            return true;
        }


        protected override bool GetIsSecret()
        {
            return true;
        }


        protected override bool GetIsExportable()
        {
            return true;
        }


        protected override bool GetIsPersistent()
        {
            return false;
        }


        protected override bool GetIsValid()
        {
            return true;
        }


        /// <summary>
        /// The key lives only in memory: it is not persistent and has no container.
        /// </summary>
        protected override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
        {
            return null;
        }


        protected override int GetBits()
        {
            // The key size in bits is the byte length of Value times eight, so a 16-byte value
            // gives 128.
            return SBUtils.__Global.Length(Value) << 3;
        }

        /* 
        ** Constructors and destructors
        */

        public TElBuiltInSymmetricCryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
        {
            FAlgorithm = 0;
        }


        public TElBuiltInSymmetricCryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider, byte[] AlgOID, byte[] AlgParams) : base(CryptoProvider)
        {
            // Only the IV output of the parameter extraction is used; the value returned through a
            // is discarded.
            int a = 0;
            byte[] b = null;

            FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
            // IV is replaced only when extraction succeeds; otherwise it keeps whatever the base
            // constructor left.
            if (SBCryptoProvUtils.__Global.ExtractSymmetricCipherParams(AlgOID, AlgParams, ref a, ref b))
                IV = b;
        }


        public override void Generate(int Bits, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            byte[] key = null;

            // Bits must be a whole number of bytes. For example, 128 yields 16 random bytes, while
            // 100 is rejected before anything is generated. Params and the progress arguments are
            // not used.
            if (Bits % 8 != 0)
                throw new EElSymmetricCryptoError(88100, "Invalid input block size");
            SBUtils.__Global.SetLength(ref key, Bits >> 3);
            SBRandom.__Global.SBRndGenerate(key, 0, Bits >> 3);
            Value = key;
        }


        public virtual void GenerateIV(int Bits)
        {
            byte[] iv = null;

            // Uses the same whole-byte rule as Generate, but stores the random bytes as IV and
            // leaves Value untouched.
            if (Bits % 8 != 0)
                throw new EElSymmetricCryptoError(88100, "Invalid input block size");
            SBUtils.__Global.SetLength(ref iv, Bits >> 3);
            SBRandom.__Global.SBRndGenerate(iv, 0, Bits >> 3);
            this.IV = iv;
        }


        /// <summary>
        /// A symmetric key has one representation, so secret import and export share the public
        /// blob format.
        /// </summary>
        /// <summary>
        /// Reads the blob ExportPublic writes: algorithm, key and IV, each length-prefixed, then
        /// the SHA-256 digest of everything before it, which must match.
        /// </summary>
        public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
        {
            int skl, vl;
            byte[] Hash = null;

            try
            {
                // 38 is the fixed overhead: 2 algorithm bytes, 2 key-length bytes, 2 IV-length
                // bytes and a 32-byte digest. For example, a 16-byte key with a 16-byte IV makes a
                // 70-byte blob, with the IV length at offsets 20-21 and the digest at offsets
                // 38-69.
                if (Size < 38)
                    throw new EElSymmetricCryptoError(88070, "Bad key material");
                skl = (Buffer[StartIndex + 2] << 8) | Buffer[StartIndex + 3];
                // This check comes before the IV length is read, so that offsets 4+skl and 5+skl
                // lie inside Size.
                if (Size < 38 + skl)
                    throw new EElSymmetricCryptoError(88070, "Bad key material");
                vl = (Buffer[StartIndex + 4 + skl] << 8) | Buffer[StartIndex + 5 + skl];
                // The blob must be exactly the declared length; trailing bytes are rejected as
                // well as missing ones.
                if (Size != 38 + skl + vl)
                    throw new EElSymmetricCryptoError(88070, "Bad key material");
                Hash = SBUtils.__Global.DigestToByteArray256(SBSHA2.__Global.HashSHA256(Buffer, StartIndex, (uint)(Size - 32)));
                if (!SBUtils.__Global.CompareMem(Hash, 0, Buffer, StartIndex + 6 + skl + vl, 32))
                    throw new EElSymmetricCryptoError(88070, "Bad key material");
                // Fields are assigned only after the digest matches, so a rejected blob leaves the
                // key's existing algorithm, value and IV as they were.
                FAlgorithm = (Buffer[StartIndex] << 8) | Buffer[StartIndex + 1];
                Value = SBUtils.__Global.CloneArray(Buffer, StartIndex + 4, skl);
                IV = SBUtils.__Global.CloneArray(Buffer, StartIndex + 6 + skl, vl);
            }
            finally
            {
                // The temporary digest is released whether the import succeeds or throws.
                SBUtils.__Global.ReleaseArray(ref Hash);
            }
        }


        public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
        {
            ImportPublic(Buffer, StartIndex, Size, Params);
        }


        public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
        {
            int skl, vl;
            byte[] Hash = null;

            try
            {
                // Calling with Size == 0 is a size query: Size receives the required length and
                // nothing is written. Any other Size that is too small throws instead.
                if (Size < 38 + SBUtils.__Global.Length(Value) + SBUtils.__Global.Length(IV))
                {
                    if (Size == 0)
                    {
                        Size = 38 + SBUtils.__Global.Length(Value) + SBUtils.__Global.Length(IV);
                        return;
                    }
                    else
                        throw new EElSymmetricCryptoError(88080, "Buffer too small");
                }

                // On success Size is reset to the exact blob length, even when the caller's buffer
                // was larger.
                Size = 38 + SBUtils.__Global.Length(Value) + SBUtils.__Global.Length(IV);

                skl = SBUtils.__Global.Length(Value);
                vl = SBUtils.__Global.Length(IV);

                // Key type
                Buffer[StartIndex + 0] = (byte)(FAlgorithm >> 8);
                Buffer[StartIndex + 1] = (byte)(FAlgorithm & 0xFF);

                // Key length
                Buffer[StartIndex + 2] = (byte)(skl >> 8);
                Buffer[StartIndex + 3] = (byte)(skl & 0xFF);

                // Key
                SBUtils.__Global.SBMove(Value, 0, Buffer, StartIndex + 4, skl);

                // IV length
                Buffer[StartIndex + 4 + skl] = (byte)(vl >> 8);
                Buffer[StartIndex + 5 + skl] = (byte)(vl & 0xFF);

                // IV
                SBUtils.__Global.SBMove(FIV, 0, Buffer, StartIndex + 6 + skl, vl);

                // Key blob hash
                Hash = SBUtils.__Global.DigestToByteArray256(SBSHA2.__Global.HashSHA256(Buffer, StartIndex, (uint)(Size - 32)));
                SBUtils.__Global.SBMove(Hash, 0, Buffer, StartIndex + 6 + skl + vl, 32);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Hash);
            }
        }


        public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
        {
            ExportPublic(ref Buffer, StartIndex, ref Size, Params);
        }


        public override void ChangeAlgorithm(int Algorithm)
        {
            FAlgorithm = Algorithm;
        }


        public override void Reset()
        {
            // After the base reset, the mode goes to ECB and both IV and value are emptied, which
            // also makes GetBits return 0.
            base.Reset();
            FMode = (int)TSBBuiltInSymmetricCryptoMode.cmECB;
            SBUtils.__Global.SetLength(ref FIV, 0);
            SBUtils.__Global.SetLength(ref FValue, 0);
        }


        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null)
        {
            SBCryptoProv.TElCustomCryptoKey ClonedKey;

            // Cloning works only when this key belongs to the built-in provider.
            if (!(FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88084, "Unsupported crypto provider");
            // The clone takes algorithm, mode, IV and value from this key; it is built with the
            // one-argument constructor and the algorithm is copied over afterwards.
            ClonedKey = new TElBuiltInSymmetricCryptoKey(FCryptoProvider);
            (ClonedKey as TElBuiltInSymmetricCryptoKey).FAlgorithm = FAlgorithm;
            (ClonedKey as TElBuiltInSymmetricCryptoKey).Mode = FMode;
            (ClonedKey as TElBuiltInSymmetricCryptoKey).IV = FIV;
            (ClonedKey as TElBuiltInSymmetricCryptoKey).Value = FValue;

            return ClonedKey;
        }


        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null)
        {
            // With no private half, the public clone is the same full copy as Clone.
            return Clone(Params);
        }


        /// <summary>
        /// Has nothing to do here; in this class only Reset empties the value and IV.
        /// </summary>
        public override void ClearPublic()
        {
        }


        public override void ClearSecret()
        {
        }


        public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
        {
            return base.GetKeyProp(PropID, Default);
        }


        public override void SetKeyProp(byte[] PropID, byte[] Value)
        {
            base.SetKeyProp(PropID, Value);
        }


        /// <summary>
        /// PublicOnly and Params do not change the outcome. A different algorithm returns false
        /// straight away. Otherwise the value, then the IV, must match in both length and bytes.
        /// </summary>
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey Source, bool PublicOnly, SBCryptoProv.TElCPParameters Params = null)
        {
            byte[] SourceKeyValue = null;
            bool result = false;

            SBUtils.__Global.SetLength(ref SourceKeyValue, 0);

            // The do/while(false) block gives the algorithm check a break that jumps straight to
            // the common exit.
            do
            {
                // Algorithm
                if (Algorithm != Source.Algorithm)
                    break;
                result = true;

                // Value
                SourceKeyValue = (Source as TElBuiltInSymmetricCryptoKey).Value;
                // The length test runs before CompareMem, so unequal lengths return false without
                // comparing any bytes.
                result = result && (SBUtils.__Global.Length(SourceKeyValue) == SBUtils.__Global.Length(FValue)) && SBUtils.__Global.CompareMem(FValue, 0, SourceKeyValue, 0, SBUtils.__Global.Length(FValue));

                // IV
                SourceKeyValue = (Source as TElBuiltInSymmetricCryptoKey).IV;
                result = result && (SBUtils.__Global.Length(SourceKeyValue) == SBUtils.__Global.Length(FIV)) && SBUtils.__Global.CompareMem(FIV, 0, SourceKeyValue, 0, SBUtils.__Global.Length(FIV));

            } while (false);


            SBUtils.__Global.ReleaseArray(ref SourceKeyValue);
            return result;
        }


        /// <summary>
        /// Uses the same test as Equals: algorithm, then value and IV by length and content.
        /// </summary>
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters Params = null)
        {
            byte[] SourceKeyValue = null;
            bool result = false;

            SBUtils.__Global.SetLength(ref SourceKeyValue, 0);
            do
            {
                // Algorithm
                if (Algorithm != Source.Algorithm)
                    break;
                result = true;

                // Value
                SourceKeyValue = (Source as TElBuiltInSymmetricCryptoKey).Value;
                result = result && (SBUtils.__Global.Length(SourceKeyValue) == SBUtils.__Global.Length(FValue)) && SBUtils.__Global.CompareMem(FValue, 0, SourceKeyValue, 0, SBUtils.__Global.Length(FValue));

                // IV
                SourceKeyValue = (Source as TElBuiltInSymmetricCryptoKey).IV;
                result = result && (SBUtils.__Global.Length(SourceKeyValue) == SBUtils.__Global.Length(FIV)) && SBUtils.__Global.CompareMem(FIV, 0, SourceKeyValue, 0, SBUtils.__Global.Length(FIV));

            } while (false);

            SBUtils.__Global.ReleaseArray(ref SourceKeyValue);
            return result;
        }


        /// <summary>
        /// Returns the single shared metaclass instance created by the MetaClass static
        /// constructor.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }


        new public class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
            new public static MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }


            public override System.Type ActualType
            {
                get
                {
                    return typeof(TElBuiltInSymmetricCryptoKey);
                }
            }


            internal static readonly MetaClass fInstance;

            /// <summary>
            /// Builds the shared instance once, before Instance or fInstance is first used.
            /// </summary>
            static MetaClass()
            {
                fInstance = new MetaClass();
            }


            public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElBuiltInSymmetricCryptoKey(CryptoProvider);
            }


            /// <summary>
            /// The OID-based factory: the algorithm comes from AlgOID and the IV from AlgParams,
            /// through the three-argument constructor.
            /// </summary>
            public object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider, byte[] AlgOID, byte[] AlgParams)
            {
                return new TElBuiltInSymmetricCryptoKey(CryptoProvider, AlgOID, AlgParams);
            }
        }
    }
    #endregion


}
