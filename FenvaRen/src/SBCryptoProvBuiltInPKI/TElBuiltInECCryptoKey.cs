/*
 * Holds an elliptic-curve key for the built-in provider. The curve lives in a
 * TElECDomainParameters object, the public point in the coordinate arrays FQX and FQY plus a
 * cached encoding FQ, and the private scalar in FD. Params passed to Generate and to the imports,
 * and the values the imports parse, go through SetKeyProp. SetKeyProp keeps the FPublicKey and
 * FSecretKey flags in step with the arrays and drops FQ when a coordinate changes, and GetKeyProp
 * refills FQ on demand. Standard-format import and export wrap the point or the private key
 * structure in a SEQUENCE next to an encoded algorithm identifier. Buffer sizes are mostly found
 * in two passes: a call with zero size reports the length, and a second call fills the buffer.
 */
namespace SBCryptoProvBuiltInPKI
{
    using System;
    using SBUtils;
    using SBConstants;
    using SBASN1Tree;
    using SBECCommon;
    using SBCryptoProv;
    using SBAlgorithmIdentifier;
    using SBCryptoProvBuiltIn;
    using SBCryptoProvUtils;
    using SBECDSA;
    using SBStrUtils;
    using static SBUtils.__Global;
    using static SBConstants.__Global;
    using static SBASN1Tree.__Global;
    using static SBCryptoProv.__Global;
    using static SBCryptoProvUtils.__Global;
    using static SBECCommon.__Global;
    using static SBECDSA.__Global;
    using static SBStrUtils.__Global;

    /// <summary>
    /// FPublicKey and FSecretKey record which halves of the key are present. IsPublic and IsSecret
    /// also need the domain parameters to pass Check, so a key whose curve is incomplete reports
    /// neither, even when its arrays are filled.
    /// </summary>
    internal class TElBuiltInECCryptoKey : TElBuiltInCryptoKey
    {
        /// <summary>
        /// Codes compared against FDomainParameters.FieldType, Field and Curve. ALGORITHM_CNT_EC is
        /// the value GetAlgorithm reports, and Equals and Matches compare it first.
        /// </summary>
        private const int ECF_PRIME = 24577;
        private const int ECF_CHARACTERISTIC_TWO_BASIS = 24578;
        private const int ECF_CUSTOM = 24832;
        private const int ECC_EXPLICIT = 25088;
        private const int ALGORITHM_CNT_EC = 29701;
        /// <summary>
        /// ASN.1 tag bytes: universal SEQUENCE, INTEGER, BIT STRING and OCTET STRING, and 0xA1 for
        /// the context-specific constructed tag [1]. In the private key structure built by
        /// ExportSecret, that [1] tag carries the public point.
        /// </summary>
        private const byte ASN1_SEQUENCE = 0x30;
        private const byte ASN1_INTEGER = 0x02;
        private const byte ASN1_BIT_STRING = 0x03;
        private const byte ASN1_OCTET_STRING = 0x04;
        private const byte ASN1_CONTEXT_CONSTRUCTED_1 = 0xA1;

        /// <summary>
        /// Set by Generate, or by SetKeyProp once both coordinates are non-empty. Cleared by Reset
        /// and ClearPublic.
        /// </summary>
        internal bool FPublicKey;
        internal bool FSecretKey;
        /// <summary>
        /// Public point coordinates. PointToBuffer right-aligns them to the field size, so leading
        /// zero bytes may be present or absent.
        /// </summary>
        internal byte[] FQX;
        internal byte[] FQY;
        /// <summary>
        /// Cached encoded point returned as is by GetKeyProp(Q). SetKeyProp(Q) fills it with the
        /// caller's bytes, and GetKeyProp fills it after encoding. SetKeyProp(QX/QY) and Generate
        /// empty it.
        /// </summary>
        internal byte[] FQ;
        /// <summary>
        /// Private scalar. SetKeyProp(D) sets FSecretKey only when it is non-empty.
        /// </summary>
        internal byte[] FD;
        internal TElECDomainParameters FDomainParameters;
        /// <summary>
        /// Choose the point form PointToBuffer writes for the Q and BP properties. SetKeyProp(Q)
        /// resets them from the prefix byte of the imported point.
        /// </summary>
        internal bool FCompressPoints;
        internal bool FHybridPoints;
        /// <summary>
        /// Set from an algorithm identifier by ImportECParameters. At most one of FImplicitCurve
        /// and FSpecifiedCurve is true, and ExportECParameters passes them on with the same
        /// exclusivity.
        /// </summary>
        internal bool FImplicitCurve;
        internal bool FSpecifiedCurve;
        /// <summary>
        /// When set, GetIsValid also runs ValidateKey over the scalar and both coordinates.
        /// </summary>
        internal bool FStrictKeyValidation;
        internal int FHashAlgorithm;

        /// <summary>
        /// Encodes the point (X, Y) the SEC 1 way: 0x04 || X || Y, or 0x02/0x03 || X when
        /// Compress is set, or 0x06/0x07 || X || Y when Hybrid is set (the low bit of the prefix is
        /// the low bit of Y). X and Y are written at the field-element size of DomainParams. When
        /// Size is below the encoded length, only Size is set to that length.
        /// </summary>
        internal static void PointToBuffer(byte[] X, byte[] Y, TElECDomainParameters DomainParams, ref byte[] Buffer, ref int Size, bool Compress, bool Hybrid)
        {
            // Field bits rounded up to whole bytes. For example, 256 bits gives 32 and 521 bits
            // gives (521 + 7) >> 3 = 66.
            int ElSize = (DomainParams.FieldBits + 7) >> 3;
            // On a 256-bit field the compressed form needs 1 + 32 = 33 bytes and the other two
            // forms need 1 + 64 = 65.
            int Needed = Compress ? ElSize + 1 : (ElSize << 1) + 1;
            // A null or short Buffer also takes this path. A caller can pass Size 0 to learn the
            // length, allocate, and call again, as GetKeyProp and ExportECParameters' base-point
            // lookup do.
            if ((Size < Needed) || (Buffer == null) || (Buffer.Length < Needed))
            {
                Size = Needed;
                return;
            }
            // Only the last byte of Y decides the parity, which is the low byte of a right-aligned
            // coordinate. A null or empty Y counts as even, so the prefix becomes 2 or 6.
            int YLen = (Y == null) ? 0 : Y.Length;
            bool YOdd = (YLen > 0) && ((Y[YLen - 1] & 1) != 0);
            // Compress is tested first, so when both flags are set the compressed prefix 2 or 3 is
            // written and only X follows.
            if (Compress)
                Buffer[0] = (byte)(YOdd ? 3 : 2);
            else if (Hybrid)
                Buffer[0] = (byte)(YOdd ? 7 : 6);
            else
                Buffer[0] = 4;
            // X always goes right after the prefix byte. Y is appended at 1 + ElSize only in the
            // uncompressed and hybrid forms.
            WriteFieldElement(X, Buffer, 1, ElSize);
            if (!Compress)
                WriteFieldElement(Y, Buffer, 1 + ElSize, ElSize);
            // After a successful write, Size holds the bytes used, which equals the length the
            // query pass reported.
            Size = Needed;
        }

        // Writes V right-aligned in ElSize bytes at Offset: leading zero bytes of V beyond ElSize
        // are skipped, a shorter V is padded with zeros on the left.
        private static void WriteFieldElement(byte[] V, byte[] Buffer, int Offset, int ElSize)
        {
            int Len = (V == null) ? 0 : V.Length;
            int Start = 0;
            // Zero bytes are skipped only while V is still longer than ElSize. With ElSize 2, V =
            // 00 AB CD gives Start 1 and copies AB CD.
            while ((Len - Start > ElSize) && (V[Start] == 0))
                Start++;
            // If V is still longer than ElSize, the copy takes only its last ElSize bytes. For
            // example, V = 01 AB CD with ElSize 2 writes AB CD.
            int Count = Math.Min(Len - Start, ElSize);
            // Left padding for a short V. For example, V = AB with ElSize 3 gives Count 1, writes
            // two zeros, and puts AB at Offset + 2.
            for (int I = 0; I < ElSize - Count; I++)
                Buffer[Offset + I] = 0;
            Array.Copy(V, Len - Count, Buffer, Offset + ElSize - Count, Count);
        }
        /// <summary>
        /// The domain parameter object must exist before Reset runs, because Reset calls
        /// FDomainParameters.Reset.
        /// </summary>
        public TElBuiltInECCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
        {
            FDomainParameters = new TElECDomainParameters();
            Reset();
        }

        new public class MetaClass : TElBuiltInCryptoKey.MetaClass
        {
            internal static readonly TElBuiltInECCryptoKey.MetaClass fInstance;

            public MetaClass()
            {
            }

            public static TElBuiltInECCryptoKey.MetaClass Instance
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
                    return typeof(TElBuiltInECCryptoKey);
                }

            }

            static MetaClass()
            {
                fInstance = new TElBuiltInECCryptoKey.MetaClass();
            }

            public override object @new(TElCustomCryptoProvider CryptoProvider)
            {
                return new TElBuiltInECCryptoKey(CryptoProvider);
            }
        }

        public override TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return TElBuiltInECCryptoKey.MetaClass.fInstance;
        }

        /// <summary>
        /// FreeAndNil takes a ref object, and a typed field cannot be passed as that ref. The field
        /// is therefore moved through a temporary object variable and then assigned back from it.
        /// </summary>
        override public void Destroy()
        {
            object __tmpD;

            __tmpD = FDomainParameters;
            SBUtils.__Global.FreeAndNil(ref __tmpD);
            FDomainParameters = (TElECDomainParameters)__tmpD;
            SBUtils.__Global.ReleaseArray(ref FQX);
            SBUtils.__Global.ReleaseArray(ref FQY);
            SBUtils.__Global.ReleaseArray(ref FQ);
            SBUtils.__Global.ReleaseArray(ref FD);
            base.Destroy();
        }

        /// <summary>
        /// FQ, the point-format flags, the hash algorithm and strict validation are left as they
        /// are. GetKeyProp returns FQ only while both coordinates are non-empty, so a stale cache
        /// is not handed out after the reset.
        /// </summary>
        override public void Reset()
        {
            base.Reset();
            FPublicKey = false;
            FSecretKey = false;
            FDomainParameters.Reset();
            SBUtils.__Global.SetLength(ref FD, 0);
            SBUtils.__Global.SetLength(ref FQX, 0);
            SBUtils.__Global.SetLength(ref FQY, 0);
            FImplicitCurve = false;
            FSpecifiedCurve = false;
        }

        /// <summary>
        /// Used by Generate before generating, and by GetIsPublic, GetIsSecret and GetIsValid on
        /// every query.
        /// </summary>
        internal bool CheckDomainParameters()
        {
            return FDomainParameters.Check();
        }

        /// <summary>
        /// Params are applied through SetKeyProp before anything else, so a caller can pick the
        /// curve or its explicit parameters in the same call. The flags are cleared before the
        /// domain check, so a failed check or a failed generation leaves the key marked empty.
        /// </summary>
        override public void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            int XLen = 0;
            int YLen = 0;
            int i;
            bool ExternalGeneration;
            int LastIndex;

            if (Params != null)
            {
                LastIndex = Params.Count - 1;
                for (i = 0; i <= LastIndex; i++)
                {
                    SetKeyProp(Params.get_OIDs(i), Params[i]);
                }

            }

            FPublicKey = false;
            FSecretKey = false;
            if (!CheckDomainParameters())
                throw new EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");
            // Platform generation is used only with a built-in provider whose options ask for it.
            // If the platform does not support it, rollback must be allowed for the built-in
            // GenerateEx to take over; with rollback off, the external path is still chosen.
            ExternalGeneration = ((FCryptoProvider is TElBuiltInCryptoProvider) && ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (ExternalGenerationSupported() || !((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration));
            int DLen = 0;
            if (ExternalGeneration)
            {
                // First pass with all lengths at zero. Its return value is ignored, and only the
                // lengths it reports are used to size the arrays.
                ExternalGenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P, FDomainParameters.Curve, FDomainParameters.CurveOID, FDomainParameters.FieldType, FDomainParameters.Field, ref FD, ref DLen, ref FQX, ref XLen, ref FQY, ref YLen);
            }
            else
            {
                GenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P, FDomainParameters.FieldType, FDomainParameters.Field, ref FD, ref DLen, ref FQX, ref XLen, ref FQY, ref YLen);
            }
            // The scalar and coordinates are sized from the first pass before the second call
            // writes into them.
            SBUtils.__Global.SetLength(ref FD, DLen);
            SBUtils.__Global.SetLength(ref FQX, XLen);
            SBUtils.__Global.SetLength(ref FQY, YLen);
            if (ExternalGeneration)
            {
                // The second pass must succeed. Its lengths then trim the arrays to the bytes
                // actually produced.
                if (!ExternalGenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P, FDomainParameters.Curve, FDomainParameters.CurveOID, FDomainParameters.FieldType, FDomainParameters.Field, ref FD, ref DLen, ref FQX, ref XLen, ref FQY, ref YLen))
                    throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
            }
            else
            {
                if (!GenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P, FDomainParameters.FieldType, FDomainParameters.Field, ref FD, ref DLen, ref FQX, ref XLen, ref FQY, ref YLen))
                    throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
            }
            SBUtils.__Global.SetLength(ref FD, DLen);
            SBUtils.__Global.SetLength(ref FQX, XLen);
            SBUtils.__Global.SetLength(ref FQY, YLen);
            // The new coordinates make any cached encoding stale. The next GetKeyProp(Q) rebuilds
            // it with the current point-format flags.
            SBUtils.__Global.SetLength(ref FQ, 0);
            FPublicKey = true;
            FSecretKey = true;
        }

        override public void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
        {
            byte[] Point = null;
            int i;
            int LastIndex;

            try
            {
                if (Params != null)
                {
                    LastIndex = Params.Count - 1;
                    for (i = 0; i <= LastIndex; i++)
                    {
                        SetKeyProp(Params.get_OIDs(i), Params[i]);
                    }

                }

                // Only the public half is cleared. A secret scalar imported earlier stays, as do
                // the domain parameters until the algorithm identifier replaces them.
                ClearPublic();
                if (GetBoolParameter(Params, SB_KEYPROP_STD_FORMAT, false)) 
                {
                    // Standard form: exactly one top-level SEQUENCE holding an
                    // algorithm-identifier SEQUENCE and an OCTET STRING. ExportPublic writes the
                    // same shape. Any other layout raises 88070.
                    TElASN1ConstrainedTag ASN1 = new TElASN1ConstrainedTag();
                    try
                    {
                        if (!ASN1.LoadFromBuffer(Buffer, StartIndex, Size))
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        if (((ASN1.Count != 1) || (!(ASN1.GetField(0).CheckType(ASN1_SEQUENCE, true))) || ((TElASN1ConstrainedTag)(ASN1.GetField(0))).Count != 2 || (!(((TElASN1ConstrainedTag)(ASN1.GetField(0))).GetField(0).CheckType(ASN1_SEQUENCE, true))) || (!(((TElASN1ConstrainedTag)(ASN1.GetField(0))).GetField(1).CheckType(ASN1_OCTET_STRING, false)))))
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        Point = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)(ASN1.GetField(0))).GetField(1)).Content;
                        TElECAlgorithmIdentifier AI = new TElECAlgorithmIdentifier();
                        try
                        {
                            // The curve is imported before the point, because SetKeyProp(Q)
                            // decodes the point with FDomainParameters. Decoding first would use
                            // whatever curve was set before.
                            AI.LoadFromTag((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ASN1.GetField(0))).GetField(0)));
                            ImportECParameters(AI);
                        }
                        finally
                        {
                            object __tmpD = AI;
                            SBUtils.__Global.FreeAndNil(ref __tmpD);
                            AI = (TElECAlgorithmIdentifier)__tmpD;
                        }
                    }
                    finally
                    {
                        object __tmpD2 = ASN1;
                        SBUtils.__Global.FreeAndNil(ref __tmpD2);
                        ASN1 = (TElASN1ConstrainedTag)__tmpD2;
                    }

                    SetKeyProp(SB_KEYPROP_EC_Q, Point);
                }
                else
                {
                    // Raw form: the Size bytes at StartIndex must be the encoded point itself,
                    // starting with its prefix byte, since SetKeyProp(Q) reads the first byte to
                    // set the point-format flags.
                    SBUtils.__Global.SetLength(ref Point, Size);
                    SBUtils.__Global.SBMove(Buffer, StartIndex, Point, 0, Size);
                    SetKeyProp(SB_KEYPROP_EC_Q, Point);
                }
            }
            finally
            {
                ReleaseArray(ref Point);
            }
        }

        override public void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
        {
            byte[] Point = null;
            byte[] Key = null;
            int i;
            int LastIndex;
            bool StandardKeyFormat;
            TElASN1ConstrainedTag ASN1;
            TElECAlgorithmIdentifier AI;
            TElASN1ConstrainedTag X962;
            int I;

            if (Params != null)
            {
                LastIndex = Params.Count - 1;
                for (i = 0; i <= LastIndex; i++)
                {
                    SetKeyProp(Params.get_OIDs(i), Params[i]);
                }

            }

            // The public half is kept. It is replaced only if the private key structure carries a
            // [1] tag with a point.
            ClearSecret();
            StandardKeyFormat = GetBoolParameter(Params, SB_KEYPROP_STD_FORMAT, false);
            try
            {
                if (StandardKeyFormat)
                {
                    // Same outer shape as in ImportPublic: an algorithm identifier and an OCTET
                    // STRING. Here the OCTET STRING holds the encoded private key structure parsed
                    // below. Wrapper errors raise EElBuiltInCryptoProviderError, and errors in the
                    // inner structure raise EElCryptoKeyError, both with code 88070.
                    ASN1 = new TElASN1ConstrainedTag();
                    try
                    {
                        if (!ASN1.LoadFromBuffer(Buffer, StartIndex, Size))
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        if (((ASN1.Count != 1) || (!(ASN1.GetField(0).CheckType(ASN1_SEQUENCE, true))) || ((TElASN1ConstrainedTag)(ASN1.GetField(0))).Count != 2 || (!(((TElASN1ConstrainedTag)(ASN1.GetField(0))).GetField(0).CheckType(ASN1_SEQUENCE, true))) || (!(((TElASN1ConstrainedTag)(ASN1.GetField(0))).GetField(1).CheckType(ASN1_OCTET_STRING, false)))))
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        Key = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)(ASN1.GetField(0))).GetField(1)).Content;
                        AI = new TElECAlgorithmIdentifier();
                        try
                        {
                            AI.LoadFromTag((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(ASN1.GetField(0))).GetField(0)));
                            ImportECParameters(AI);
                        }
                        finally
                        {
                            object __tmpD = AI;
                            SBUtils.__Global.FreeAndNil(ref __tmpD);
                            AI = (TElECAlgorithmIdentifier)__tmpD;
                        }
                    }
                    finally
                    {
                        object __tmpD2 = ASN1;
                        SBUtils.__Global.FreeAndNil(ref __tmpD2);
                        ASN1 = (TElASN1ConstrainedTag)__tmpD2;
                    }

                }
                else
                    Key = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
                // Both forms arrive here with Key holding a SEQUENCE that must start with an
                // INTEGER and an OCTET STRING. Further fields are optional.
                X962 = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    if (!X962.LoadFromBuffer(Key))
                        throw new EElCryptoKeyError(88070, "Invalid secret key");
                    if ((X962.Count != 1) || (!(X962.GetField(0).IsConstrained)))
                        throw new EElCryptoKeyError(88070, "Invalid secret key");
                    TElASN1CustomTag Field = X962.GetField(0);
                    if (!(Field is TElASN1ConstrainedTag))
                        throw new EElCryptoKeyError(88070, "Invalid secret key");
                    TElASN1ConstrainedTag Sequence = (TElASN1ConstrainedTag)Field;

                    if ((!Sequence.CheckType(ASN1_SEQUENCE, true)) || (Sequence.Count < 2) || (!(Sequence.GetField(0).CheckType(ASN1_INTEGER, false))) || (!(Sequence.GetField(1).CheckType(ASN1_OCTET_STRING, false))))
                        throw new EElCryptoKeyError(88070, "Invalid secret key");
                    // The leading INTEGER is a version number, and only the value 1 is accepted.
                    I = ASN1ReadInteger((TElASN1SimpleTag)(Sequence.GetField(0)));
                    if (I != 1)
                        throw new EElCryptoKeyError(88070, "Invalid secret key");
                    // The OCTET STRING content is the private scalar. It is stored through
                    // SetKeyProp so the scalar follows the same path as a directly set property.
                    Key = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)(Sequence.GetField(1))).Content);
                    SetKeyProp(SB_KEYPROP_EC_D, Key);
                    FSecretKey = true;
                    // Optional fields are scanned from index 2. Only the first [1] tag is used,
                    // and the loop stops after it, so other tags such as [0] are skipped and do
                    // not change the curve.
                    if (Sequence.Count > 2)
                    {
                        LastIndex = Sequence.Count - 1;
                        for (I = 2; I <= LastIndex; I++)
                        {
                            if (Sequence.GetField(I).CheckType(ASN1_CONTEXT_CONSTRUCTED_1, true))
                            {
                                Field = Sequence.GetField(I);
                                if (!(Field is TElASN1ConstrainedTag))
                                    throw new EElCryptoKeyError(88070, "Invalid secret key");
                                Sequence = (TElASN1ConstrainedTag)Field;
                                // The [1] tag must start with a BIT STRING. Its content begins
                                // with the zero byte ExportSecret writes before the point.
                                if (!(Sequence.GetField(0).CheckType(ASN1_BIT_STRING, false)))
                                    throw new EElCryptoKeyError(88070, "Invalid secret key");
                                // Leading zero bytes are trimmed before SetKeyProp(Q). That call
                                // reads the first remaining byte as the point prefix, for example
                                // 04 for an uncompressed point.
                                Point = TrimLeadingZeros(((TElASN1SimpleTag)(Sequence.GetField(0))).Content);
                                SetKeyProp(SB_KEYPROP_EC_Q, Point);
                                FPublicKey = ((int)((FQX == null ? 0 : FQX.Length)) > 0 && (int)((FQY == null ? 0 : FQY.Length)) > 0);
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    object __tmpD4 = X962;
                    SBUtils.__Global.FreeAndNil(ref __tmpD4);
                    X962 = (TElASN1ConstrainedTag)__tmpD4;
                }
            }
            finally
            {
                ReleaseArray(ref Point);
                ReleaseArray(ref Key);
            }
        }

        override public void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
        {
            byte[] key = null;
            TElASN1ConstrainedTag X509;

            try
            {
                // Without a public point, Size becomes 0 and nothing is written, whatever format
                // was asked for.
                if (!FPublicKey)
                {
                    Size = 0;
                    
                }
                else if (GetBoolParameter(Params, SB_KEYPROP_STD_FORMAT, false)) 
                {
                    key = GetKeyProp(SB_KEYPROP_EC_Q);
                    // Size 0 is a query, and the answer is an estimate: the encoded algorithm
                    // identifier length plus the point length plus 32 bytes of slack for the
                    // surrounding headers. For example, a 65-byte point and a 20-byte identifier
                    // give 117.
                    if (Size == 0)
                    {
                        Size = EstimateECParametersSize();
                        Size += (int)((key == null ? 0 : key.Length));
                        Size += 32;
                    }
                    else
                    {
                        // SaveECParameters returns a finished encoding of the identifier.
                        // WriteHeader false makes the tag emit those bytes as they are instead of
                        // wrapping them in another header.
                        byte[] AI = SaveECParameters();
                        X509 = new TElASN1ConstrainedTag();
                        try
                        {
                            X509.TagId = ASN1_SEQUENCE;
                            TElASN1SimpleTag Field = (TElASN1SimpleTag)(X509.GetField(X509.AddField(false)));
                            Field.Content = AI;
                            Field.WriteHeader = false;
                            Field = (TElASN1SimpleTag)(X509.GetField(X509.AddField(false)));
                            Field.TagId = ASN1_OCTET_STRING;
                            Field.Content = key;
                            // SaveToBuffer receives the caller's Size as the space available. A
                            // false result is reported as a too-small buffer.
                            if (!X509.SaveToBuffer(ref Buffer, ref Size))
                                throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        }
                        finally
                        {
                            object __tmpD2 = X509;
                            SBUtils.__Global.FreeAndNil(ref __tmpD2);
                            X509 = (TElASN1ConstrainedTag)__tmpD2;
                        }
                    }
                }
                else
                {
                    // Raw form writes the encoded point alone, taken from GetKeyProp so that the
                    // FQ cache or the current point-format flags decide its bytes. With a 65-byte
                    // point and Size 64, only Size changes to 65 and nothing is copied.
                    key = GetKeyProp(SB_KEYPROP_EC_Q);
                    if (((int)((key == null ? 0 : key.Length))) > Size)
                    {
                        Size = (int)((key == null ? 0 : key.Length));
                        
                    }
                    else
                    {
                        Size = (int)((key == null ? 0 : key.Length));
                        SBUtils.__Global.SBMove(key, 0, Buffer, StartIndex, Size);
                    }
                }
            }
            finally
            {
                ReleaseArray(ref key);
            }
            
        }

        override public void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
        {
            byte[] Zero = null;
            bool StdFormat;
            byte[] Priv;
            byte[] Pub;
            TElASN1ConstrainedTag ASN1;
            TElASN1ConstrainedTag Tag;
            int offset;
            byte[] AI;
            TElASN1ConstrainedTag X509;
            TElASN1SimpleTag F1;

            // Without a secret scalar, Size becomes 0 and nothing is written.
            if (!FSecretKey)
            {
                Size = 0;
                
            }
            else
            {
                StdFormat = GetBoolParameter(Params, SB_KEYPROP_STD_FORMAT, false);
                Priv = GetKeyProp(SB_KEYPROP_EC_D);
                Pub = GetKeyProp(SB_KEYPROP_EC_Q);
                // The BIT STRING content is a zero unused-bits byte followed by the point. A
                // 65-byte point gives 66 bytes, and with no public point it is the single zero
                // byte.
                SBUtils.__Global.SetLength(ref Zero, (int)((Pub == null ? 0 : Pub.Length)) + 1);
                Zero[0] = 0;
                SBUtils.__Global.SBMove(Pub, 0, Zero, 1, (int)((Pub == null ? 0 : Pub.Length)));
                try
                {
                    ASN1 = TElASN1ConstrainedTag.CreateInstance();
                    try
                    {
                        // Builds SEQUENCE { INTEGER 1, OCTET STRING scalar, [1] { BIT STRING point
                        // } }, the shape ImportSecret parses. The [1] part is written even when no
                        // public point exists.
                        ASN1.AddField(true);
                        Tag = (TElASN1ConstrainedTag)(ASN1.GetField(0));
                        Tag.TagId = ASN1_SEQUENCE;
                        Tag.AddField(false);
                        ASN1WriteInteger((TElASN1SimpleTag)(Tag.GetField(0)), 1);
                        Tag.AddField(false);
                        Tag.GetField(1).TagId = ASN1_OCTET_STRING;
                        ((TElASN1SimpleTag)(Tag.GetField(1))).Content = CloneArray(Priv);
                        Tag.AddField(true);
                        Tag.GetField(2).TagId = ASN1_CONTEXT_CONSTRUCTED_1;
                        Tag = (TElASN1ConstrainedTag)(Tag.GetField(2));
                        Tag.AddField(false);
                        Tag.GetField(0).TagId = ASN1_BIT_STRING;
                        ((TElASN1SimpleTag)(Tag.GetField(0))).Content = Zero;
                        if (StdFormat)
                        {
                            // Pub is reused to hold the encoded private key structure. The first
                            // save with offset 0 reports the length, Pub is sized to it, and the
                            // second save writes it and trims Pub to the bytes used.
                            offset = 0;
                            ASN1.GetField(0).SaveToBuffer(ref Pub, ref offset);
                            SBUtils.__Global.SetLength(ref Pub, offset);
                            ASN1.GetField(0).SaveToBuffer(ref Pub, ref offset);
                            SBUtils.__Global.SetLength(ref Pub, offset);
                            // Size 0 is a query, answered as in ExportPublic: the identifier size
                            // plus the inner structure length plus 32.
                            if (Size == 0)
                            {
                                Size = EstimateECParametersSize();
                                Size += (int)((Pub == null ? 0 : Pub.Length));
                                Size += 32;
                            }
                            else
                            {
                                // The wrapper matches ExportPublic's: a pre-encoded identifier
                                // written without a header, then an OCTET STRING, which here holds
                                // the private key structure.
                                AI = SaveECParameters();
                                X509 = new TElASN1ConstrainedTag();
                                try
                                {
                                    X509.TagId = ASN1_SEQUENCE;
                                    F1 = (TElASN1SimpleTag)(X509.GetField(X509.AddField(false)));
                                    F1.Content = AI;
                                    F1.WriteHeader = false;
                                    F1 = (TElASN1SimpleTag)(X509.GetField(X509.AddField(false)));
                                    F1.TagId = ASN1_OCTET_STRING;
                                    F1.Content = Pub;
                                    if (!X509.SaveToBuffer(ref Buffer, ref Size))
                                        throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                                }
                                finally
                                {
                                    object __tmpD2 = X509;
                                    SBUtils.__Global.FreeAndNil(ref __tmpD2);
                                    X509 = (TElASN1ConstrainedTag)__tmpD2;
                                }
                            }
                        }
                        else
                        {
                            // Raw form encodes into a scratch array of the caller's Size and
                            // copies it to Buffer at StartIndex only when the save succeeds.
                            SBUtils.__Global.SetLength(ref Pub, Size);
                            if (ASN1.GetField(0).SaveToBuffer(ref Pub, ref Size))
                                SBUtils.__Global.SBMove(Pub, 0, Buffer, StartIndex, Size);
                            else if (Buffer != null)
                                throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        }
                    }
                    finally
                    {
                        object __tmpD = ASN1;
                        SBUtils.__Global.FreeAndNil(ref __tmpD);
                        ASN1 = (TElASN1ConstrainedTag)__tmpD;
                    }
                }
                finally
                {
                    ReleaseArray(ref Zero);
                    ReleaseArray(ref Priv);
                }
            }
        }

        override public TElCustomCryptoKey Clone(TElCPParameters Params = null)
        {
            // The copy is created on the same provider, and its constructor has already reset its
            // domain parameters before the fields below are filled.
            TElBuiltInECCryptoKey Copy = new TElBuiltInECCryptoKey(FCryptoProvider);
            Copy.FPublicKey = FPublicKey;
            Copy.FSecretKey = FSecretKey;
            // A curve OID is copied whenever present. The explicit parameters are copied only for
            // an explicit curve with no OID.
            if ((int)((FDomainParameters.CurveOID == null ? 0 : FDomainParameters.CurveOID.Length)) > 0)
            {
                Copy.FDomainParameters.CurveOID = SBUtils.__Global.CloneArray(FDomainParameters.CurveOID);
            }

            if ((FDomainParameters.Curve == ECC_EXPLICIT) && ((int)((FDomainParameters.CurveOID == null ? 0 : FDomainParameters.CurveOID.Length)) == 0))
            {
                Copy.FDomainParameters.Field = FDomainParameters.Field;
                Copy.FDomainParameters.FieldType = FDomainParameters.FieldType;
                // A prime field carries P, and any other field type carries M and K1 to K4. This
                // follows the same split that ExportECParameters and ImportECParameters use.
                if (FDomainParameters.FieldType == ECF_PRIME)
                    Copy.FDomainParameters.P = SBUtils.__Global.CloneArray(FDomainParameters.P);
                else
                {
                    Copy.FDomainParameters.M = FDomainParameters.M;
                    Copy.FDomainParameters.K1 = FDomainParameters.K1;
                    Copy.FDomainParameters.K2 = FDomainParameters.K2;
                    Copy.FDomainParameters.K3 = FDomainParameters.K3;
                    Copy.FDomainParameters.K4 = FDomainParameters.K4;
                }
                Copy.FDomainParameters.A = SBUtils.__Global.CloneArray(FDomainParameters.A);
                Copy.FDomainParameters.B = SBUtils.__Global.CloneArray(FDomainParameters.B);
                Copy.FDomainParameters.N = SBUtils.__Global.CloneArray(FDomainParameters.N);
                Copy.FDomainParameters.X = SBUtils.__Global.CloneArray(FDomainParameters.X);
                Copy.FDomainParameters.Y = SBUtils.__Global.CloneArray(FDomainParameters.Y);
                Copy.FDomainParameters.H = FDomainParameters.H;
                Copy.FDomainParameters.Seed = SBUtils.__Global.CloneArray(FDomainParameters.Seed);
            }
            Copy.FQX = SBUtils.__Global.CloneArray(FQX);
            Copy.FQY = SBUtils.__Global.CloneArray(FQY);
            // FQ is copied, so the clone's Q property returns the same bytes as the source for as
            // long as the cache is filled.
            Copy.FQ = SBUtils.__Global.CloneArray(FQ);
            Copy.FD = SBUtils.__Global.CloneArray(FD);
            Copy.FStrictKeyValidation = FStrictKeyValidation;
            Copy.FHashAlgorithm = FHashAlgorithm;
            Copy.FImplicitCurve = FImplicitCurve;
            Copy.FSpecifiedCurve = FSpecifiedCurve;
            return Copy;
        }

        /// <summary>
        /// Built on a full Clone, after which the secret flag is dropped and the scalar replaced
        /// with an empty array. The copy keeps the curve and public point.
        /// </summary>
        override public TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
        {
            TElCustomCryptoKey Result = Clone(Params);
            ((TElBuiltInECCryptoKey)Result).FSecretKey = false;
            ((TElBuiltInECCryptoKey)Result).FD = SBUtils.__Global.EmptyArray();
            return Result;
        }

        /// <summary>
        /// FQ is not emptied here. GetKeyProp(Q) checks both coordinates before using the cache,
        /// and the next SetKeyProp of QX, QY or Q replaces it.
        /// </summary>
        override public void ClearPublic()
        {
            FPublicKey = false;
            SBUtils.__Global.SetLength(ref FQX, 0);
            SBUtils.__Global.SetLength(ref FQY, 0);
        }

        override public void ClearSecret()
        {
            FSecretKey = false;
            SBUtils.__Global.SetLength(ref FD, 0);
        }

        /// <summary>
        /// A point alone is not enough. The curve must also pass Check, so a key imported without
        /// its curve reports false.
        /// </summary>
        protected override bool GetIsPublic()
        {
            return FPublicKey && (CheckDomainParameters());
        }

        protected override bool GetIsSecret()
        {
            return FSecretKey && (CheckDomainParameters());
        }

        public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
        {
            // Result starts as a copy of Default, or empty. Branches that find nothing to return,
            // such as an empty P or an unknown field type, therefore hand back Default.
            byte[] Result = (Default == null || Default.Length == 0) ? SBUtils.__Global.EmptyArray() : SBUtils.__Global.CloneArray(Default);
            int I;

            if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_CURVE))
                Result = SBUtils.__Global.CloneArray(FDomainParameters.CurveOID);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_CURVE_INT))
                Result = GetBufferFromInteger(FDomainParameters.Curve);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_FIELD))
            {
                // Only the custom field code has an OID. Any other Field value returns Default,
                // and the integer form is available through EC_FIELD_INT.
                if (FDomainParameters.Field == ECF_CUSTOM)
                    Result = (byte[])(SB_OID_FLD_CUSTOM);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_FIELD_INT))
                Result = GetBufferFromInteger(FDomainParameters.Field);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_FIELD_BITS))
                Result = GetBufferFromInteger(FDomainParameters.FieldBits);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_SUBGROUP_BITS))
                Result = GetBufferFromInteger(FDomainParameters.SubgroupBits);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_FIELD_TYPE))
            {
                // Prime and binary fields map to their field-type OIDs. Any other code returns
                // Default.
                if (FDomainParameters.FieldType == ECF_PRIME)
                    Result = (byte[])(SB_OID_FLD_TYPE_FP);
                else if (FDomainParameters.FieldType == ECF_CHARACTERISTIC_TWO_BASIS)
                    Result = (byte[])(SB_OID_FLD_TYPE_F2M);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_FIELD_TYPE_INT))
                Result = GetBufferFromInteger(FDomainParameters.FieldType);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_H))
                Result = GetBufferFromInteger(FDomainParameters.H);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_K1))
                Result = GetBufferFromInteger(FDomainParameters.K1);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_K2))
                Result = GetBufferFromInteger(FDomainParameters.K2);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_K3))
                Result = GetBufferFromInteger(FDomainParameters.K3);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_K4))
                Result = GetBufferFromInteger(FDomainParameters.K4);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_M))
                Result = GetBufferFromInteger(FDomainParameters.M);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_P))
            {
                if ((int)((FDomainParameters.P == null ? 0 : FDomainParameters.P.Length)) > 0)
                    Result = SBUtils.__Global.CloneArray(FDomainParameters.P);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_A))
            {
                if ((int)((FDomainParameters.A == null ? 0 : FDomainParameters.A.Length)) > 0)
                    Result = SBUtils.__Global.CloneArray(FDomainParameters.A);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_B))
            {
                if ((int)((FDomainParameters.B == null ? 0 : FDomainParameters.B.Length)) > 0)
                    Result = SBUtils.__Global.CloneArray(FDomainParameters.B);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_N))
            {
                if ((int)((FDomainParameters.N == null ? 0 : FDomainParameters.N.Length)) > 0)
                    Result = SBUtils.__Global.CloneArray(FDomainParameters.N);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_X))
            {
                if ((int)((FDomainParameters.X == null ? 0 : FDomainParameters.X.Length)) > 0)
                    Result = SBUtils.__Global.CloneArray(FDomainParameters.X);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_Y))
            {
                if ((int)((FDomainParameters.Y == null ? 0 : FDomainParameters.Y.Length)) > 0)
                    Result = SBUtils.__Global.CloneArray(FDomainParameters.Y);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_BP))
            {
                if (((int)((FDomainParameters.X == null ? 0 : FDomainParameters.X.Length)) > 0) && ((int)((FDomainParameters.Y == null ? 0 : FDomainParameters.Y.Length)) > 0))
                {
                    I = 0;
                    PointToBuffer(FDomainParameters.X, FDomainParameters.Y, FDomainParameters, ref Result, ref I, FCompressPoints, FHybridPoints);
                    if (I == 0)
                        return Result;
                    SBUtils.__Global.SetLength(ref Result, I);
                    PointToBuffer(FDomainParameters.X, FDomainParameters.Y, FDomainParameters, ref Result, ref I, FCompressPoints, FHybridPoints);
                    SBUtils.__Global.SetLength(ref Result, I);
                }
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_QX))
            {
                // The coordinates and the scalar are reported only while their presence flag is
                // set. A cleared key yields Default even if an array still holds bytes.
                if (FPublicKey && ((int)((FQX == null ? 0 : FQX.Length)) > 0))
                    Result = SBUtils.__Global.CloneArray(FQX);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_QY))
            {
                if (FPublicKey && ((int)((FQY == null ? 0 : FQY.Length)) > 0))
                    Result = SBUtils.__Global.CloneArray(FQY);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_Q))
            {
                if (FPublicKey && ((int)((FQX == null ? 0 : FQX.Length)) > 0) && ((int)((FQY == null ? 0 : FQY.Length)) > 0))
                {
                    // The cache wins over the format flags. A point imported in compressed form is
                    // returned in exactly those bytes until a coordinate changes.
                    if ((int)((FQ == null ? 0 : FQ.Length)) > 0)
                    {
                        SBUtils.__Global.SetLength(ref Result, (int)((FQ == null ? 0 : FQ.Length)));
                        SBUtils.__Global.SBMove(FQ, 0, Result, 0, (int)((FQ == null ? 0 : FQ.Length)));
                        return Result;
                    }
                    // With no cache, the point is encoded in two passes as for the base point. The
                    // result is stored in FQ so later calls return it directly.
                    I = 0;
                    PointToBuffer(FQX, FQY, FDomainParameters, ref Result, ref I, FCompressPoints, FHybridPoints);
                    if (I == 0)
                        return Result;
                    SBUtils.__Global.SetLength(ref Result, I);
                    PointToBuffer(FQX, FQY, FDomainParameters, ref Result, ref I, FCompressPoints, FHybridPoints);
                    SBUtils.__Global.SetLength(ref Result, I);
                    SBUtils.__Global.SetLength(ref FQ, I);
                    SBUtils.__Global.SBMove(Result, 0, FQ, 0, I);
                }
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_SEED))
                Result = SBUtils.__Global.CloneArray(FDomainParameters.Seed);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_D))
            {
                if (FSecretKey && ((int)((FD == null ? 0 : FD.Length)) > 0))
                    Result = SBUtils.__Global.CloneArray(FD);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_COMPRESS_POINTS))
                Result = GetBufferFromBool(FCompressPoints);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_HYBRID_POINTS))
                Result = GetBufferFromBool(FHybridPoints);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
                Result = GetOIDByHashAlgorithm(FHashAlgorithm);
            else
                Result = base.GetKeyProp(PropID, Default);
            return Result;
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
            // A key with neither half present is valid once the curve passes Check. Each half that
            // is present must have its arrays non-empty.
            bool result = CheckDomainParameters();
            if (result)
            {
                if (FPublicKey)
                {
                    result = result && ((int)((FQX == null ? 0 : FQX.Length)) > 0);
                    result = result && ((int)((FQY == null ? 0 : FQY.Length)) > 0);
                }
                if (FSecretKey)
                {
                    result = result && ((int)((FD == null ? 0 : FD.Length)) > 0);
                }
                // Strict mode adds a full check of the scalar and coordinates against the curve.
                // Without it, only the lengths are tested.
                if (result && FStrictKeyValidation)
                    result = result && (SBECCommon.__Global.ValidateKey(FDomainParameters, FD, FQX, FQY));
            }
            return result;
        }

        protected override int GetAlgorithm()
        {
            return ALGORITHM_CNT_EC;
        }

        protected override TElCustomCryptoKeyContainer GetKeyContainer()
        {
            return null;
        }

        /// <summary>
        /// Reports the subgroup size from the domain parameters, not the field size.
        /// </summary>
        protected override int GetBits()
        {
            return FDomainParameters.SubgroupBits;
        }

        /// <summary>
        /// Returns a new identifier that the caller must free, as EstimateECParametersSize and
        /// SaveECParameters do. A field type other than prime or binary raises 88070 before
        /// anything else is filled.
        /// </summary>
        protected TElECAlgorithmIdentifier ExportECParameters()
        {
            TElECAlgorithmIdentifier Result = new TElECAlgorithmIdentifier();
            Result.CompressPoints = FCompressPoints;
            Result.HybridPoints = FHybridPoints;
            Result.FieldType = FDomainParameters.FieldType;
            if (Result.FieldType == ECF_PRIME)
                Result.P = FDomainParameters.P;
            else if (Result.FieldType == ECF_CHARACTERISTIC_TWO_BASIS)
            {
                Result.M = FDomainParameters.M;
                Result.K1 = FDomainParameters.K1;
                Result.K2 = FDomainParameters.K2;
                Result.K3 = FDomainParameters.K3;
                Result.K4 = FDomainParameters.K4;
            }
            else
                throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");

            Result.Curve = FDomainParameters.CurveOID;
            // The encoded base point comes from the BP property. It follows the current compress
            // and hybrid flags and is empty when either base coordinate is missing.
            byte[] A = GetKeyProp((byte[])(SB_KEYPROP_EC_BP), SBUtils.__Global.EmptyArray());
            Result.Base = A;
            Result.X = FDomainParameters.X;
            Result.Y = FDomainParameters.Y;
            
            Result.A = FDomainParameters.A;
            Result.B = FDomainParameters.B;
            Result.N = FDomainParameters.N;
            Result.H = (int)(FDomainParameters.H);
            Result.Seed = FDomainParameters.Seed;
            
            // Implicit takes precedence over specified. When neither is set, the identifier
            // describes a named curve through the OID in Result.Curve.
            if (FImplicitCurve)
            {
                Result.ImplicitCurve = true;
                Result.SpecifiedCurve = false;
            }
            else if (FSpecifiedCurve)
            {
                Result.SpecifiedCurve = true;
                Result.ImplicitCurve = false;
            }
            else
            {
                Result.ImplicitCurve = false;
                Result.SpecifiedCurve = false;
            }

            Result.HashAlgorithm = FHashAlgorithm;
            return Result;
        }

        /// <summary>
        /// The hash algorithm is taken in every case. An implicit curve changes nothing else and
        /// keeps whatever parameters were already set.
        /// </summary>
        protected void ImportECParameters(TElECAlgorithmIdentifier AI)
        {
            FImplicitCurve = false;
            FSpecifiedCurve = false;
            FHashAlgorithm = AI.HashAlgorithm;
            if (AI.ImplicitCurve)
            {
                FImplicitCurve = true;
            }
            else if (AI.SpecifiedCurve)
            {
                // Explicit case: the point-format flags and the field are set before
                // SetKeyProp(BP). BufferToPoint decodes the base point with the field just stored,
                // so reversing the order would decode with the old field.
                FSpecifiedCurve = true;
                FCompressPoints = AI.CompressPoints;
                FHybridPoints = AI.HybridPoints;
                FDomainParameters.FieldType = AI.FieldType;
                if (AI.FieldType == ECF_PRIME)
                    FDomainParameters.P = AI.P;
                else if (AI.FieldType == ECF_CHARACTERISTIC_TWO_BASIS)
                {
                    FDomainParameters.M = AI.M;
                    FDomainParameters.K1 = AI.K1;
                    FDomainParameters.K2 = AI.K2;
                    FDomainParameters.K3 = AI.K3;
                    FDomainParameters.K4 = AI.K4;
                }
                else
                    throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");

                FDomainParameters.N = AI.N;
                FDomainParameters.H = AI.H;
                
                FDomainParameters.A = AI.A;
                FDomainParameters.B = AI.B;

                SetKeyProp(SB_KEYPROP_EC_BP, AI.Base);
                FDomainParameters.Seed = AI.Seed;
            }
            else
                FDomainParameters.CurveOID = AI.Curve;
        }

        /// <summary>
        /// Dispatches on the property ID. Unknown IDs go to the base class. The field and
        /// field-type OIDs must be one of the known values, or 88069 is raised.
        /// </summary>
        public override void SetKeyProp(byte[] PropID, byte[] Value)
        {
            byte[] X = null;
            byte[] Y = null;
            int XLen;
            int YLen;

            if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_CURVE))
                FDomainParameters.CurveOID = Value;
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_CURVE_INT))
                FDomainParameters.Curve = GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_FIELD))
            {
                if (SBUtils.__Global.CompareContent(Value, SB_OID_FLD_CUSTOM))
                    FDomainParameters.Field = ECF_CUSTOM;
                else
                    throw new EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_FIELD_INT))
                FDomainParameters.Field = GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_FIELD_TYPE))
            {
                if (SBUtils.__Global.CompareContent(Value, SB_OID_FLD_TYPE_FP))
                    FDomainParameters.FieldType = ECF_PRIME;
                else if (SBUtils.__Global.CompareContent(Value, SB_OID_FLD_TYPE_F2M))
                    FDomainParameters.FieldType = ECF_CHARACTERISTIC_TWO_BASIS;
                else
                    throw new EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_FIELD_TYPE_INT))
                FDomainParameters.FieldType = GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_P))
                FDomainParameters.P = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_M))
                FDomainParameters.M = GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_K1))
                FDomainParameters.K1 = GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_K2))
                FDomainParameters.K2 = GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_K3))
                FDomainParameters.K3 = GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_K4))
                FDomainParameters.K4 = GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_A))
                FDomainParameters.A = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_B))
                FDomainParameters.B = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_N))
                FDomainParameters.N = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_H))
                FDomainParameters.H = GetIntegerPropFromBuffer(Value, 0);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_X))
                FDomainParameters.X = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_Y))
                FDomainParameters.Y = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_SEED))
                FDomainParameters.Seed = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_BP))
            {
                // The base point is decoded in two passes. The first pass with zero lengths
                // reports the coordinate sizes, and a zero for either means the value could not be
                // decoded, which raises 88069.
                XLen = 0;
                YLen = 0;
                SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref X, ref XLen, ref Y, ref YLen);
                if ((XLen == 0) || (YLen == 0))
                    throw new EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})", UTF8ToStr(SB_KEYPROP_EC_BP));
                SBUtils.__Global.SetLength(ref X, XLen);
                SBUtils.__Global.SetLength(ref Y, YLen);
                SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref X, ref XLen, ref Y, ref YLen);
                SBUtils.__Global.SetLength(ref X, XLen);
                SBUtils.__Global.SetLength(ref Y, YLen);
                FDomainParameters.X = X;
                FDomainParameters.Y = Y;
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_QX))
            {
                // Setting one coordinate drops the cache. The key becomes public only once the
                // other coordinate is also non-empty, so QX alone leaves FPublicKey false.
                FQX = SBUtils.__Global.CloneArray(Value);
                SBUtils.__Global.SetLength(ref FQ, 0);
                FPublicKey = ((int)((FQX == null ? 0 : FQX.Length)) > 0 && (int)((FQY == null ? 0 : FQY.Length)) > 0);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_QY))
            {
                FQY = SBUtils.__Global.CloneArray(Value);
                SBUtils.__Global.SetLength(ref FQ, 0);
                FPublicKey = ((int)((FQX == null ? 0 : FQX.Length)) > 0 && (int)((FQY == null ? 0 : FQY.Length)) > 0);
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_Q))
            {
                XLen = 0;
                YLen = 0;
                // An empty value returns early and leaves the current point, cache and flags
                // unchanged.
                if ((int)((Value == null ? 0 : Value.Length)) < 1)
                    return;
                byte firstbyte = Value[0];
                // Decoded in two passes as for the base point, using the current domain
                // parameters. The curve must therefore be set before the point.
                SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref FQX, ref XLen, ref FQY, ref YLen);
                if ((XLen == 0) || (YLen == 0))
                    throw new EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})", UTF8ToStr(SB_KEYPROP_EC_Q));
                SBUtils.__Global.SetLength(ref FQX, XLen);
                SBUtils.__Global.SetLength(ref FQY, YLen);
                SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref FQX, ref XLen, ref FQY, ref YLen);
                SBUtils.__Global.SetLength(ref FQX, XLen);
                SBUtils.__Global.SetLength(ref FQY, YLen);
                FPublicKey = ((int)((FQX == null ? 0 : FQX.Length)) > 0 && (int)((FQY == null ? 0 : FQY.Length)) > 0);
                // The caller's bytes become the cache, so GetKeyProp(Q) returns them verbatim,
                // including a compressed or hybrid form.
                SBUtils.__Global.SetLength(ref FQ, (int)((Value == null ? 0 : Value.Length)));
                SBUtils.__Global.SBMove(Value, 0, FQ, 0, (int)((Value == null ? 0 : Value.Length)));
                // The prefix picks the format flags. 02 or 03 sets compress and leaves hybrid as
                // it was, 06 or 07 sets both, and any other prefix such as 04 clears both.
                if (((((firstbyte) == 2) && ((firstbyte) >= 0)) || (((firstbyte) == 3) && ((firstbyte) >= 0))))
                {
                    FCompressPoints = true;
                }
                else if (((((firstbyte) == 6) && ((firstbyte) >= 0)) || (((firstbyte) == 7) && ((firstbyte) >= 0))))
                {
                    FCompressPoints = true;
                    FHybridPoints = true;
                }
                else
                {
                    FCompressPoints = false;
                    FHybridPoints = false;
                }
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_D))
            {
                // The secret flag follows the length, so an empty value clears the secret half.
                FD = SBUtils.__Global.CloneArray(Value);
                FSecretKey = (int)((FD == null ? 0 : FD.Length)) > 0;
            }
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_COMPRESS_POINTS))
                FCompressPoints = GetBoolFromBuffer(Value, false);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_EC_HYBRID_POINTS))
                FHybridPoints = GetBoolFromBuffer(Value, false);
            else if (SBUtils.__Global.CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
                FHashAlgorithm = GetHashAlgorithmByOID(Value);
            else
                base.SetKeyProp(PropID, Value);
            SBUtils.__Global.ReleaseArray(ref X);
            SBUtils.__Global.ReleaseArray(ref Y);
        }

        protected int EstimateECParametersSize()
        {
            // Builds a temporary identifier from the current state, measures its encoding, and
            // frees it. ExportPublic and ExportSecret add this size to their Size-0 estimates.
            TElECAlgorithmIdentifier AI = ExportECParameters();
            try
            {
                // A size query: SaveToBuffer with no buffer reports the encoded size.
                byte[] Buf = null;
                int Size = 0;
                AI.SaveToBuffer(ref Buf, ref Size);
                return Size;
            }
            finally
            {
                object __tmpD = AI;
                SBUtils.__Global.FreeAndNil(ref __tmpD);
                AI = (TElECAlgorithmIdentifier)__tmpD;
            }
        }

        protected byte[] SaveECParameters()
        {
            // Two-pass encode of the identifier. The first call reports the length in i, the array
            // is sized to it, and the second call writes and trims to the bytes used.
            TElECAlgorithmIdentifier AI = ExportECParameters();
            try
            {
                int i = 0;
                byte[] Result = null;
                AI.SaveToBuffer(ref Result, ref i);
                SBUtils.__Global.SetLength(ref Result, i);
                AI.SaveToBuffer(ref Result, ref i);
                SBUtils.__Global.SetLength(ref Result, i);
                return Result;
            }
            finally
            {
                object __tmpD2 = AI;
                SBUtils.__Global.FreeAndNil(ref __tmpD2);
                AI = (TElECAlgorithmIdentifier)__tmpD2;
            }
        }

        override public bool AsyncOperationFinished()
        {
            return false;
        }

        /// <summary>
        /// Compares algorithm, curve number, each explicit domain value, the scalar and both
        /// coordinates; each pair must match in length and content. The scalar is left out when
        /// PublicOnly is set, so a public key equals its own key pair.
        /// </summary>
        override public bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
        {
            byte[] Prop = null;
            bool result;

            try
            {
                result = false;
                // Keys of a different algorithm never compare equal, and the remaining checks are
                // skipped.
                if (Algorithm != Source.Algorithm)
                    return result;
                
                // Each own value is read straight from a field, while Source's comes through
                // GetKeyProp. When Source is this class, its coordinates and scalar read as empty
                // while its matching flag is off.
                result = SBUtils.__Global.CompareContent(GetKeyProp(SB_KEYPROP_EC_CURVE_INT), Source.GetKeyProp(SB_KEYPROP_EC_CURVE_INT));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_P);
                result = result && ((int)((FDomainParameters.P == null ? 0 : FDomainParameters.P.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.P, 0, Prop, 0, (int)((FDomainParameters.P == null ? 0 : FDomainParameters.P.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_A);
                result = result && ((int)((FDomainParameters.A == null ? 0 : FDomainParameters.A.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.A, 0, Prop, 0, (int)((FDomainParameters.A == null ? 0 : FDomainParameters.A.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_B);
                result = result && ((int)((FDomainParameters.B == null ? 0 : FDomainParameters.B.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.B, 0, Prop, 0, (int)((FDomainParameters.B == null ? 0 : FDomainParameters.B.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_N);
                result = result && ((int)((FDomainParameters.N == null ? 0 : FDomainParameters.N.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.N, 0, Prop, 0, (int)((FDomainParameters.N == null ? 0 : FDomainParameters.N.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_X);
                result = result && ((int)((FDomainParameters.X == null ? 0 : FDomainParameters.X.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.X, 0, Prop, 0, (int)((FDomainParameters.X == null ? 0 : FDomainParameters.X.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_Y);
                result = result && ((int)((FDomainParameters.Y == null ? 0 : FDomainParameters.Y.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.Y, 0, Prop, 0, (int)((FDomainParameters.Y == null ? 0 : FDomainParameters.Y.Length))));
                // Source returns an empty scalar when it has no secret, so unless PublicOnly is set
                // this matches only when both keys lack one or both hold the same value.
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_D);
                result = result && (PublicOnly || ((int)((FD == null ? 0 : FD.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FD, 0, Prop, 0, (int)((FD == null ? 0 : FD.Length)))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_QX);
                result = result && ((int)((FQX == null ? 0 : FQX.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FQX, 0, Prop, 0, (int)((FQX == null ? 0 : FQX.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_QY);
                result = result && ((int)((FQY == null ? 0 : FQY.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FQY, 0, Prop, 0, (int)((FQY == null ? 0 : FQY.Length))));
            }
            finally
            {
                ReleaseArray(ref Prop);
            }
            return result;
        }

        /// <summary>
        /// The same comparison as Equals with the scalar always left out. A public key therefore
        /// matches its own key pair, and two keys match only when the curve and the public point
        /// agree.
        /// </summary>
        override public bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
        {
            byte[] Prop = null;
            bool result;

            try
            {
                result = false;
                if (Algorithm != Source.Algorithm)
                    return result;
                
                result = SBUtils.__Global.CompareContent(GetKeyProp(SB_KEYPROP_EC_CURVE_INT), Source.GetKeyProp(SB_KEYPROP_EC_CURVE_INT));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_P);
                result = result && ((int)((FDomainParameters.P == null ? 0 : FDomainParameters.P.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.P, 0, Prop, 0, (int)((FDomainParameters.P == null ? 0 : FDomainParameters.P.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_A);
                result = result && ((int)((FDomainParameters.A == null ? 0 : FDomainParameters.A.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.A, 0, Prop, 0, (int)((FDomainParameters.A == null ? 0 : FDomainParameters.A.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_B);
                result = result && ((int)((FDomainParameters.B == null ? 0 : FDomainParameters.B.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.B, 0, Prop, 0, (int)((FDomainParameters.B == null ? 0 : FDomainParameters.B.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_N);
                result = result && ((int)((FDomainParameters.N == null ? 0 : FDomainParameters.N.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.N, 0, Prop, 0, (int)((FDomainParameters.N == null ? 0 : FDomainParameters.N.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_X);
                result = result && ((int)((FDomainParameters.X == null ? 0 : FDomainParameters.X.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.X, 0, Prop, 0, (int)((FDomainParameters.X == null ? 0 : FDomainParameters.X.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_Y);
                result = result && ((int)((FDomainParameters.Y == null ? 0 : FDomainParameters.Y.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FDomainParameters.Y, 0, Prop, 0, (int)((FDomainParameters.Y == null ? 0 : FDomainParameters.Y.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_QX);
                result = result && ((int)((FQX == null ? 0 : FQX.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FQX, 0, Prop, 0, (int)((FQX == null ? 0 : FQX.Length))));
                Prop = Source.GetKeyProp(SB_KEYPROP_EC_QY);
                result = result && ((int)((FQY == null ? 0 : FQY.Length)) == (int)((Prop == null ? 0 : Prop.Length))) && (SBUtils.__Global.CompareMem(FQY, 0, Prop, 0, (int)((FQY == null ? 0 : FQY.Length))));
            }
            finally
            {
                ReleaseArray(ref Prop);
            }
            return result;
        }
    }
}
