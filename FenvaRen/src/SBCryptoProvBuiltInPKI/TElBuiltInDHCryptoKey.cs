/*
 * Holds a Diffie-Hellman key for a built-in crypto provider as byte arrays for the prime P,
 * generator G, secret X, public value Y and a peer's Y, plus flags that say whether a public or a
 * secret part is present. Generate fills P, G, X and Y through big-integer arithmetic. The import
 * methods parse a nested tag structure (version 0, a P/G pair, then Y or X), and the export
 * methods write that same shape back. SetKeyProp is the only path that recomputes both flags from
 * which arrays are non-empty. Equals and Matches read the other key only through GetKeyProp.
 */
using System;
using SBUtils;

namespace SBCryptoProvBuiltInPKI
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElBuiltInDHCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
        /// <summary>
        /// Returned by GetAlgorithm; Equals and Matches compare it against the other key's
        /// Algorithm before looking at any key material.
        /// </summary>
        private const int AlgorithmDH = 29703;
        /// <summary>
        /// Error codes passed to the exceptions thrown below; callers may tell failures apart by
        /// them.
        /// </summary>
        private const int ErrorMethodNotImplemented = 88068;
        private const int ErrorInvalidKeyMaterial = 88070;
        private const int ErrorOutputBufferTooSmall = 88080;

        /// <summary>
        /// P and G form the group, X is the secret exponent and Y is G^X mod P when Generate made
        /// the key; FPeerY is filled only through the peer-Y key property and is emptied by
        /// Generate, Reset and ResetPartial.
        /// </summary>
        internal byte[] FP;
        internal byte[] FG;
        internal byte[] FX;
        internal byte[] FY;
        internal byte[] FPeerY;
        /// <summary>
        /// Set directly by Generate, the imports, ClearSecret and the resets, and recomputed from
        /// array lengths by SetKeyProp.
        /// </summary>
        internal bool FSecretKey;
        internal bool FPublicKey;
        /// <summary>
        /// When true and P and G are both present, Generate keeps the group and draws only a new
        /// key pair in it.
        /// </summary>
        internal bool FPreserveGroupParams;

        protected override bool GetIsPublic()
        {
            return FPublicKey;
        }

        protected override bool GetIsSecret()
        {
            return FSecretKey;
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

        protected override int GetAlgorithm()
        {
            return AlgorithmDH;
        }

        protected override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
        {
            return null;
        }

        /// <summary>
        /// The key size is the bit length of the prime P.
        /// </summary>
        protected override int GetBits()
        {
            return SBCryptoProvBuiltInPKI.__Global.GetBitLength(FP);
        }

        /// <summary>
        /// Always throws; Generate in this class calls neither this nor
        /// ExternalGenerationSupported.
        /// </summary>
        protected void ExternalGenerate(int Bits, ref byte[] P, ref byte[] G, ref byte[] X, ref byte[] Y)
        {
            throw new SBUtils.ESecureBlackboxError(ErrorMethodNotImplemented, "Method not implemented for the active platform: TElBuiltInDHCryptoKey.ExternalGenerate()");
        }

        protected bool ExternalGenerationSupported()
        {
            return false;
        }

        /// <summary>
        /// Reset leaves every array empty and every flag false, so a new key is neither public nor
        /// secret until it is generated, imported or given properties.
        /// </summary>
        public TElBuiltInDHCryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
        {
            Reset();
        }

        /// <summary>
        /// Releases the generator, secret, public and peer arrays through ReleaseArray before the
        /// base class finishes its teardown.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FG);
            SBUtils.__Global.ReleaseArray(ref FX);
            SBUtils.__Global.ReleaseArray(ref FY);
            SBUtils.__Global.ReleaseArray(ref FPeerY);
            base.Destroy();
        }

        public override void Reset()
        {
            // Base state is cleared first, then each array is set to length zero and all three
            // flags are cleared, including the group-preserving flag.
            base.Reset();
            SBUtils.__Global.SetLength(ref FP, 0);
            SBUtils.__Global.SetLength(ref FG, 0);
            SBUtils.__Global.SetLength(ref FY, 0);
            SBUtils.__Global.SetLength(ref FPeerY, 0);
            SBUtils.__Global.SetLength(ref FX, 0);
            FPublicKey = false;
            FSecretKey = false;
            FPreserveGroupParams = false;
        }

        /// <summary>
        /// Unlike Reset, this keeps P, G and FPreserveGroupParams, so a following Generate with
        /// preservation on can reuse the same group.
        /// </summary>
        public void ResetPartial()
        {
            SBUtils.__Global.SetLength(ref FY, 0);
            SBUtils.__Global.SetLength(ref FPeerY, 0);
            SBUtils.__Global.SetLength(ref FX, 0);
            FPublicKey = false;
            FSecretKey = false;
        }

        /// <summary>
        /// Params are applied first. With PreserveGroupParams set and a group already present, only
        /// a new key pair is drawn in that group; otherwise a new Bits-long prime P with generator
        /// 2 is made as well. The secret X is random below P and Y = G^X mod P.
        /// </summary>
        public override void Generate(int Bits, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            // Each parameter goes through SetKeyProp, so Params may carry P, G or the preserve
            // flag, and these settle whether KeepGroup holds below.
            if (Params != null)
            {
                for (int i = 0; i < Params.Count; i++)
                    SetKeyProp(Params.get_OIDs(i), Params[i]);
            }
            // The limit is checked only when a provider is attached and its maximum is positive,
            // and it is checked against the requested Bits even when the existing group is kept.
            if ((FCryptoProvider != null) && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
            bool KeepGroup = FPreserveGroupParams && (SBUtils.__Global.Length(FP) > 0) && (SBUtils.__Global.Length(FG) > 0);
            SBMath.TLInt P, G, X, R, Y;
            SBMath.__Global.LCreate(out P);
            SBMath.__Global.LCreate(out G);
            SBMath.__Global.LCreate(out X);
            SBMath.__Global.LCreate(out R);
            SBMath.__Global.LCreate(out Y);
            try
            {
                if (KeepGroup)
                {
                    SBUtils.__Global.PointerToLInt(ref P, FP);
                    SBUtils.__Global.PointerToLInt(ref G, FG);
                }
                else
                {
                    // Bits >> 5 counts 32-bit units, because each unit becomes 4 bytes below; for
                    // example, 2048 bits gives 64 units and a 256-byte P, while 1000 bits gives 31
                    // units and 992 bits.
                    SBMath.__Global.LGenPrime(P, Bits >> 5, false, null, null, false);
                    SBMath.__Global.LInit(ref G, "2");
                }
                // R gets as many units as P and is reduced mod P to give X, so X never reaches P.
                SBMath.__Global.LGenerate(ref R, P.Length);
                SBMath.__Global.LMod(R, P, ref X);
                // Y = G^X mod P is computed before anything is written to the fields.
                SBMath.__Global.LMModPower(G, X, P, ref Y, null, null, false);
                // Each array is sized to 4 bytes per unit before LIntToPointer fills it; a 64-unit
                // P becomes 256 bytes.
                SBUtils.__Global.SetLength(ref FP, P.Length * 4);
                SBUtils.__Global.SetLength(ref FG, G.Length * 4);
                SBUtils.__Global.SetLength(ref FX, X.Length * 4);
                SBUtils.__Global.SetLength(ref FY, Y.Length * 4);
                SBUtils.__Global.LIntToPointer(P, ref FP);
                SBUtils.__Global.LIntToPointer(G, ref FG);
                SBUtils.__Global.LIntToPointer(X, ref FX);
                SBUtils.__Global.LIntToPointer(Y, ref FY);
                // A stored peer value belongs to the old key pair, so it is dropped once a new
                // pair exists.
                SBUtils.__Global.SetLength(ref FPeerY, 0);
                FPublicKey = true;
                FSecretKey = true;
            }
            finally
            {
                // The five temporaries are destroyed in the finally block, so they are freed even
                // when prime search or exponentiation throws.
                SBMath.__Global.LDestroy(ref P);
                SBMath.__Global.LDestroy(ref G);
                SBMath.__Global.LDestroy(ref X);
                SBMath.__Global.LDestroy(ref R);
                SBMath.__Global.LDestroy(ref Y);
            }
        }

        public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            Tag = new SBASN1Tree.TElASN1ConstrainedTag();
            try
            {
                // Any buffer that fails to parse, or any layout that differs from the one checked
                // next, ends in the same invalid-key-material error.
                if (Tag.LoadFromBuffer(Buffer, StartIndex, Size))
                {
                    // The buffer must hold exactly one top-level element: constrained tag 48 whose
                    // fields are a simple tag-2 version, a constrained tag-48 group and a simple
                    // tag-2 public value.
                    if ((Tag.Count == 1) && (Tag.GetField(0).CheckType(48, true)) && ((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0).CheckType(2, false) && ((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1).CheckType(48, true) && ((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(2).CheckType(2, false))
                    {
                        // Only version 0 is accepted, which is the value ExportPublic writes.
                        if (SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0))) != 0)
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorInvalidKeyMaterial, "Invalid key material");
                        }

                        SBASN1Tree.TElASN1ConstrainedTag DHParams;
                        DHParams = (SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1);
                        // The group must hold exactly two simple tag-2 fields, read in order as P
                        // and then G.
                        if ((DHParams.Count != 2) || !DHParams.GetField(0).CheckType(2, false) || !DHParams.GetField(1).CheckType(2, false))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorInvalidKeyMaterial, "Invalid key material");
                        }

                        FP = ((SBASN1Tree.TElASN1SimpleTag)DHParams.GetField(0)).Content;
                        FG = ((SBASN1Tree.TElASN1SimpleTag)DHParams.GetField(1)).Content;
                        FY = ((SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(2)).Content;
                        // Only the public flag is set here; any existing X and the secret flag are
                        // left as they were.
                        FPublicKey = true;
                    }
                    else
                    {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorInvalidKeyMaterial, "Invalid key material");
                    }
                }
                else
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorInvalidKeyMaterial, "Invalid key material");
                }
            }
            finally
            {
                object TempObj = Tag;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
            }
        }

        public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            
            // The standard-format parameter defaults to false, so without it the buffer is taken
            // as raw X bytes rather than the tag structure.
            if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
            {
                Tag = new SBASN1Tree.TElASN1ConstrainedTag();
                try
                {
                    if (Tag.LoadFromBuffer(Buffer, StartIndex, Size))
                    {
                        // Uses the same layout checks as ImportPublic, except that the third field
                        // is read as X.
                        if ((Tag.Count == 1) && (Tag.GetField(0).CheckType(48, true)) && ((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0).CheckType(2, false) && ((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1).CheckType(48, true) && ((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(2).CheckType(2, false))
                        {
                            if (SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0))) != 0)
                            {
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorInvalidKeyMaterial, "Invalid key material");
                            }

                            SBASN1Tree.TElASN1ConstrainedTag DHParams;
                            DHParams = (SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1);
                            if ((DHParams.Count != 2) || !DHParams.GetField(0).CheckType(2, false) || !DHParams.GetField(1).CheckType(2, false))
                            {
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorInvalidKeyMaterial, "Invalid key material");
                            }

                            FP = ((SBASN1Tree.TElASN1SimpleTag)DHParams.GetField(0)).Content;
                            FG = ((SBASN1Tree.TElASN1SimpleTag)DHParams.GetField(1)).Content;
                            FX = ((SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0)).GetField(2)).Content;
                            // Only X, P and G are set here; Y is neither read nor derived, and the
                            // public flag is left as it was.
                            FSecretKey = true;
                        }
                        else
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorInvalidKeyMaterial, "Invalid key material");
                        }
                    }
                    else
                    {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorInvalidKeyMaterial, "Invalid key material");
                    }
                }
                finally
                {
                    object TempObj = Tag;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
                }
            }
            else
            {
                // Raw form: Size bytes starting at StartIndex become X exactly as given.
                SBUtils.__Global.SetLength(ref FX, Size);
                SBUtils.__Global.SBMove(Buffer, StartIndex, FX, 0, (FX == null) ? 0 : ((System.Array)FX).Length);
                FSecretKey = true;
            }
        }

        public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag DHTag;
            SBASN1Tree.TElASN1SimpleTag ElemTag;
            
            // A Size of zero is a size query: the caller gets a buffer estimate and nothing is
            // written. For example, a 256-byte P, 1-byte G and 256-byte Y give 561.
            if (Size == 0)
            {
                Size = (((FP == null) ? 0 : ((System.Array)FP).Length) + ((FG == null) ? 0 : ((System.Array)FG).Length)) + ((FY == null) ? 0 : ((System.Array)FY).Length) + 48;
                return;
            }

            Tag = new SBASN1Tree.TElASN1ConstrainedTag();
            try
            {
                // Writes the same layout that ImportPublic accepts: version 0, then a nested P/G
                // pair, then Y.
                Tag.TagId = 48;

                ElemTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
                ElemTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)0);
                ElemTag.TagId = 2;

                // Passing true to AddField creates a constrained child, which holds P and G as two
                // simple fields.
                DHTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
                DHTag.TagId = 48;

                ElemTag = (SBASN1Tree.TElASN1SimpleTag)DHTag.GetField(DHTag.AddField(false));
                ElemTag.Content = FP;
                ElemTag.TagId = 2;

                ElemTag = (SBASN1Tree.TElASN1SimpleTag)DHTag.GetField(DHTag.AddField(false));
                ElemTag.Content = FG;
                ElemTag.TagId = 2;

                ElemTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
                ElemTag.Content = FY;
                ElemTag.TagId = 2;

                // SaveToBuffer writes the encoding and updates Size.
                Tag.SaveToBuffer(ref Buffer, ref Size);
            }
            finally
            {
                object TempObj = Tag;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
            }
        }

        public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag, DHTag;
            SBASN1Tree.TElASN1SimpleTag ElemTag;
            
            // In the standard format the output mirrors ExportPublic, with X in place of Y, and it
            // round-trips through ImportSecret given the same parameter.
            if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
            {
                // This is the same size query as in ExportPublic, with X counted instead of Y,
                // plus 48 bytes.
                if (Size == 0)
                {
                    Size = (((FP == null) ? 0 : ((System.Array)FP).Length) + ((FG == null) ? 0 : ((System.Array)FG).Length)) + ((FX == null) ? 0 : ((System.Array)FX).Length) + 48;
                    return;
                }
                
                Tag = new SBASN1Tree.TElASN1ConstrainedTag();
                try
                {
                    Tag.TagId = 48;

                    /* add version */
                    ElemTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
                    ElemTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)0);
                    ElemTag.TagId = 2;

                    DHTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
                    DHTag.TagId = 48;

                    ElemTag = (SBASN1Tree.TElASN1SimpleTag)DHTag.GetField(DHTag.AddField(false));
                    ElemTag.Content = FP;
                    ElemTag.TagId = 2;

                    ElemTag = (SBASN1Tree.TElASN1SimpleTag)DHTag.GetField(DHTag.AddField(false));
                    ElemTag.Content = FG;
                    ElemTag.TagId = 2;

                    ElemTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
                    ElemTag.Content = FX;
                    ElemTag.TagId = 2;

                    Tag.SaveToBuffer(ref Buffer, ref Size);
                }
                finally
                {
                    object TempObj = Tag;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
                }
            }
            else
            if (Size == 0)
            {
                // Raw form with Size zero reports the length of X and writes nothing.
                Size = (FX == null) ? 0 : ((System.Array)FX).Length;
            }
            else
            if (Size < ((FX == null) ? 0 : ((System.Array)FX).Length))
            {
                // A nonzero Size smaller than X is rejected before any byte is copied.
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(ErrorOutputBufferTooSmall, "Buffer too small");
            }
            else
            {
                // Size is reset to the exact length of X, so the caller learns how many bytes were
                // written at StartIndex.
                Size = (FX == null) ? 0 : ((System.Array)FX).Length;
                SBUtils.__Global.SBMove(FX, 0, Buffer, StartIndex, Size);
            }
        }

        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null)
        {
            // Every array is passed through CloneArray and all three flags are carried over,
            // including the peer value and the preserve setting.
            TElBuiltInDHCryptoKey Result = new TElBuiltInDHCryptoKey(FCryptoProvider);
            Result.FP = SBUtils.__Global.CloneArray(FP);
            Result.FG = SBUtils.__Global.CloneArray(FG);
            Result.FX = SBUtils.__Global.CloneArray(FX);
            Result.FY = SBUtils.__Global.CloneArray(FY);
            Result.FPeerY = SBUtils.__Global.CloneArray(FPeerY);
            Result.FPublicKey = FPublicKey;
            Result.FSecretKey = FSecretKey;
            Result.FPreserveGroupParams = FPreserveGroupParams;
            return Result;
        }

        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null)
        {
            // Built from a full Clone, then the secret is emptied, so P, G, Y and the peer value
            // remain.
            TElBuiltInDHCryptoKey Result = Clone(Params) as TElBuiltInDHCryptoKey;
            Result.FX = SBUtils.__Global.EmptyArray();
            Result.FSecretKey = false;
            return Result;
        }

        public override void ClearPublic()
        {
            // Clearing the public part runs a full Reset, which also removes X, the group and the
            // preserve flag.
            Reset();
        }

        public override void ClearSecret()
        {
            // Only X and the secret flag change; the group, Y and the peer value stay.
            FX = SBUtils.__Global.EmptyArray();
            FSecretKey = false;
        }

        public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
        {
            byte[] Result = default;
            // Property IDs are matched by content, and each DH array is returned through
            // CloneArray.
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_P))
            {
                Result = SBUtils.__Global.CloneArray(FP);
            }
            else
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_G))
            {
                Result = SBUtils.__Global.CloneArray(FG);
            }
            else
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_X))
            {
                Result = SBUtils.__Global.CloneArray(FX);
            }
            else
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_Y))
            {
                Result = SBUtils.__Global.CloneArray(FY);
            }
            else
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y))
            {
                Result = SBUtils.__Global.CloneArray(FPeerY);
            }
            else
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS))
            {
                // The boolean is returned as a buffer, the same form GetBoolFromBuffer reads in
                // SetKeyProp.
                Result = SBCryptoProvUtils.__Global.GetBufferFromBool(FPreserveGroupParams);
            }
            else
            {
                // Default is passed on only here; for the DH properties above it is never
                // consulted.
                Result = base.GetKeyProp(PropID, Default);
            }
            return Result;
        }

        public override void SetKeyProp(byte[] PropID, byte[] Value)
        {
            // Each DH property replaces its field with a CloneArray of Value; any other ID goes to
            // the base class, and the flags below are recomputed in either case.
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_P))
            {
                FP = SBUtils.__Global.CloneArray(Value);
            }
            else
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_G))
            {
                FG = SBUtils.__Global.CloneArray(Value);
            }
            else
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_X))
            {
                FX = SBUtils.__Global.CloneArray(Value);
            }
            else
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_Y))
            {
                FY = SBUtils.__Global.CloneArray(Value);
            }
            else
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y))
            {
                FPeerY = SBUtils.__Global.CloneArray(Value);
            }
            else
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS))
            {
                // A buffer that cannot be read as a boolean falls back to false.
                FPreserveGroupParams = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
            }
            else
            {
                base.SetKeyProp(PropID, Value);
            }

            TElBuiltInDHCryptoKey _self;
            _self = this;
            // Public needs a non-empty P and G plus either Y or the peer value. For example,
            // setting only P, G and the peer value makes the key public.
            _self.FPublicKey = ((FP == null) ? 0 : ((System.Array)FP).Length) > 0 && ((FG == null) ? 0 : ((System.Array)FG).Length) > 0 && (((FY == null) ? 0 : ((System.Array)FY).Length) > 0 || ((FPeerY == null) ? 0 : ((System.Array)FPeerY).Length) > 0);

            _self = this;
            // Secret needs the public condition plus either X or the peer value, so the P, G and
            // peer-value example above also counts as secret.
            _self.FSecretKey = FPublicKey && (((FX == null) ? 0 : ((System.Array)FX).Length) > 0 || ((FPeerY == null) ? 0 : ((System.Array)FPeerY).Length) > 0);
        }

        public override bool Equals(SBCryptoProv.TElCustomCryptoKey Source, bool PublicOnly, SBCryptoProv.TElCPParameters Params = null)
        {
            bool Result = default;
            byte[] Buf = default;

            TElBuiltInDHCryptoKey dh = this;
            try
            {
                Result = false;
                // Keys of other algorithms are unequal at once, before any property is fetched
                // from Source.
                if (dh.Algorithm != Source.Algorithm)
                {
                    return Result;
                }

                Result = true;
                Buf = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_P, null);
                // Lengths must match before bytes are compared, so the same number encoded with an
                // extra leading zero byte (257 bytes against 256) is treated as different.
                Result =
                    Result && ((FP == null) ? 0 : ((System.Array)FP).Length) == ((Buf == null) ? 0 : ((System.Array)Buf).Length) &&
                    SBUtils.__Global.CompareMem(FP, 0, Buf, 0, (FP == null) ? 0 : ((System.Array)FP).Length);

                Buf = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_G, null);
                Result =
                    Result && ((FG == null) ? 0 : ((System.Array)FG).Length) == ((Buf == null) ? 0 : ((System.Array)Buf).Length) &&
                    SBUtils.__Global.CompareMem(FG, 0, Buf, 0, (FG == null) ? 0 : ((System.Array)FG).Length);

                // Y is compared along with P and G, so two keys in one group with different key
                // pairs are unequal here, though Matches would accept them.
                Buf = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_Y, null);
                Result =
                    Result && ((FY == null) ? 0 : ((System.Array)FY).Length) == ((Buf == null) ? 0 : ((System.Array)Buf).Length) &&
                    SBUtils.__Global.CompareMem(FY, 0, Buf, 0, (FY == null) ? 0 : ((System.Array)FY).Length);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }

            return Result;
        }

        /// <summary>
        /// Checks only that the other key uses the same algorithm and an identical P and G byte
        /// sequence; Y and X are not compared.
        /// </summary>
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters Params = null)
        {
            bool Result = default;
            byte[] Buf = default;

            TElBuiltInDHCryptoKey dh = this;

            try
            {
                Result = false;
                if (dh.Algorithm != Source.Algorithm)
                {
                    return Result;
                }

                Result = true;
                Buf = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_P, null);
                Result =
                    Result && ((FP == null) ? 0 : ((System.Array)FP).Length) == ((Buf == null) ? 0 : ((System.Array)Buf).Length) &&
                    SBUtils.__Global.CompareMem(FP, 0, Buf, 0, (FP == null) ? 0 : ((System.Array)FP).Length);

                Buf = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_G, null);
                Result =
                    Result && ((FG == null) ? 0 : ((System.Array)FG).Length) == ((Buf == null) ? 0 : ((System.Array)Buf).Length) &&
                    SBUtils.__Global.CompareMem(FG, 0, Buf, 0, (FG == null) ? 0 : ((System.Array)FG).Length);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }

            return Result;
        }

        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        /// <summary>
        /// Factory type that lets the provider create this key class by reference instead of by
        /// name.
        /// </summary>
        public class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public MetaClass() : base()
            {
            }

            public new static MetaClass Instance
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
                    return typeof(TElBuiltInDHCryptoKey);
                }
            }

            /// <summary>
            /// The single shared instance is built once in the static constructor, and both
            /// GetMetaClass and Instance hand it out.
            /// </summary>
            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            /// <summary>
            /// Creates a key bound to the given provider; the key starts in the empty state set by
            /// Reset.
            /// </summary>
            public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElBuiltInDHCryptoKey(CryptoProvider);
            }
        }
    }
}
