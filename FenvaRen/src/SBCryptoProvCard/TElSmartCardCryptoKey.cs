/*
 * Holds the shared state and helper logic for keys and other objects that live on a smart card, on
 * top of the generic crypto key and object types. Public components are cached as byte arrays: RSA
 * modulus and exponent, the DSA parameters, and an EC curve OID with its encoded point.
 * UpdateECDomainParameters decodes the stored point into separate X and Y coordinates.
 * RecalculatePublicKeyBlob rebuilds the encoded RSA public key from the cached modulus and
 * exponent. Equals and Matches compare this key with another one through GetKeyProp, taking an
 * RSA, DSA or EC branch by algorithm code, and Destroy releases every cached array.
 */
using System;
using System.Runtime.InteropServices;
using SBConstants;
using SBCryptoProv;
using SBECCommon;
using SBRSA;
using SBUtils;
using Array = System.Array;

namespace SBCryptoProvCard
{
    [ComVisible(true)]
    public abstract partial class TElSmartCardCryptoKey : TElCustomCryptoKey
    {
        /// <summary>
        /// Native handle of the card object; it is not read or written by the code in this class.
        /// </summary>
        protected internal IntPtr FHandle;
        protected internal byte[] FValue;
        /// <summary>
        /// The private and public key blobs are released in Destroy. FPublicKeyBlob is rebuilt by
        /// RecalculatePublicKeyBlob for the algorithm code 29697.
        /// </summary>
        protected internal byte[] FPrivateKeyBlob;
        protected internal byte[] FPublicKeyBlob;
        protected internal bool FRawPublicKey;
        /// <summary>
        /// The cached RSA modulus and exponent and DSA parameters are compared byte for byte in
        /// Equals and Matches. A null field counts as length 0 there.
        /// </summary>
        protected internal byte[] FRSAM;
        protected internal byte[] FRSAE;
        protected internal byte[] FDSAP;
        protected internal byte[] FDSAQ;
        protected internal byte[] FDSAG;
        protected internal byte[] FDSAY;
        protected internal int FAlgorithm;
        protected internal byte[] FIV;
        protected internal bool FDisposeTokenObject;
        protected internal bool FInMemoryPublicKey;
        protected internal byte[] FKeyID;
        protected internal byte[] FKeySubject;
        protected internal byte[] FCurveOID;
        /// <summary>
        /// FECQ is the encoded EC point. Its first byte decides the compression flags, and FECQX
        /// and FECQY receive its decoded coordinates in UpdateECDomainParameters.
        /// </summary>
        protected internal byte[] FECQ;
        protected internal byte[] FECD;
        /// <summary>
        /// Curve parameters that are reset and refilled from FCurveOID before a point is decoded;
        /// this object is freed in Destroy.
        /// </summary>
        protected internal TElECDomainParameters FECDomainParameters;
        protected internal bool FECCompressPoints;
        protected internal bool FECHybridPoints;
        protected internal byte[] FECQX;
        protected internal byte[] FECQY;
        protected internal TElSmartCardCryptoKeyContainer FKeyContainer;
        protected internal abstract int GetECKeyBits();

        [System.Security.SecuritySafeCritical]
        protected internal abstract void DropObject();

        [System.Security.SecuritySafeCritical]
        protected internal abstract TElCustomCryptoKey GetPublic();

        /// <summary>
        /// Returns OID as a complete DER object identifier (tag 6, one length byte, content). Input
        /// that already carries a matching header is only copied. For example, 06 03 followed by
        /// three bytes is cloned as is, while the bare three bytes become the same five-byte
        /// sequence. Input whose first byte is 6 and whose second byte equals the remaining length
        /// is always treated as already encoded.
        /// </summary>
        protected internal byte[] NormalizeCurveOID(byte[] OID)
        {
            byte[] result = null;

            // The header check needs at least 2 bytes and a length byte that equals exactly the
            // number of bytes after the header.
            if ((OID != null ? ((Array)OID).Length : 0) >= 2 && OID[0] == 6 && OID[1] == (OID != null ? ((Array)OID).Length : 0) - 2)
            {
                result = SBUtils.__Global.CloneArray(OID);
            }
            else
            {
                // Adds two bytes for the header. The length is stored in a single byte, and null
                // or empty input gets a length byte of 0.
                SBUtils.__Global.SetLength(ref result, (OID != null ? ((Array)OID).Length : 0) + 2);
                result[0] = 6;
                result[1] = (byte)(OID != null ? ((Array)OID).Length : 0);
                SBUtils.__Global.SBMove(OID, 0, result, 2, (OID != null ? ((Array)OID).Length : 0));
            }

            return result;
        }

        /// <summary>
        /// Refreshes the domain parameters from FCurveOID and then splits FECQ into its X and Y
        /// coordinates. The curve must be set first, because the point is decoded against these
        /// parameters.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void UpdateECDomainParameters()
        {
            // Clears any previous curve, so that an empty FCurveOID leaves the parameters in their
            // reset state.
            FECDomainParameters.Reset();

            if ((FCurveOID != null ? ((Array)FCurveOID).Length : 0) > 0)
            {
                FECDomainParameters.CurveOID = FCurveOID;
            }

            if ((FECQ != null ? ((Array)FECQ).Length : 0) > 0)
            {
                int Len1 = 0;
                int Len2 = 0;
                // The leading byte of the encoded point is saved before decoding, because the
                // format flags are set from it afterwards.
                byte B = FECQ[0];
                // This first pass learns the sizes Len1 and Len2 for the coordinate buffers. The
                // second pass, after the buffers are resized, fills them.
                SBECCommon.__Global.BufferToPoint(FECQ, FECDomainParameters, ref FECQX, ref Len1, ref FECQY, ref Len2);
                if (Len1 == 0 || Len2 == 0)
                {
                    // When the point cannot be decoded, the method returns early. The coordinate
                    // buffers and both compression flags are then left unchanged.
                    return;
                }

                SBUtils.__Global.SetLength(ref FECQX, Len1);
                SBUtils.__Global.SetLength(ref FECQY, Len2);
                SBECCommon.__Global.BufferToPoint(FECQ, FECDomainParameters, ref FECQX, ref Len1, ref FECQY, ref Len2);
                // The buffers are trimmed again to the lengths reported by the filling pass.
                SBUtils.__Global.SetLength(ref FECQX, Len1);
                SBUtils.__Global.SetLength(ref FECQY, Len2);
                // Leading byte 2 or 3 marks a compressed point, and 6 or 7 a hybrid one. Any other
                // byte, such as 4 for an uncompressed point, clears both flags.
                if (B == 2 || B == 3)
                {
                    FECCompressPoints = true;
                }
                else if (B == 6 || B == 7)
                {
                    FECCompressPoints = true;
                    FECHybridPoints = true;
                }
                else
                {
                    FECCompressPoints = false;
                    FECHybridPoints = false;
                }
            }
        }

        /// <summary>
        /// Replaces the modulus and exponent with whatever __Global.TrimParam returns for each of
        /// them.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void TrimRSAParams()
        {
            FRSAM = __Global.TrimParam(FRSAM);
            FRSAE = __Global.TrimParam(FRSAE);
        }

        /// <summary>
        /// Applies __Global.TrimParam in the same way to the four DSA values P, Q, G and Y.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void TrimDSAParams()
        {
            FDSAP = __Global.TrimParam(FDSAP);
            FDSAQ = __Global.TrimParam(FDSAQ);
            FDSAG = __Global.TrimParam(FDSAG);
            FDSAY = __Global.TrimParam(FDSAY);
        }

        /// <summary>
        /// Rebuilds FPublicKeyBlob from FRSAM and FRSAE with the RSA encryption OID. RawPublicKey
        /// is passed to the encoder. Any algorithm code other than 29697 leaves the blob untouched.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void RecalculatePublicKeyBlob(bool RawPublicKey)
        {
            if (FAlgorithm == 29697)
            {
                int Len = 0;
                // The sizing pass starts with Len 0 and always asks for the non-raw form. Its
                // return value is ignored; only the length it writes to Len is used.
                SBRSA.__Global.EncodePublicKey(FRSAM, FRSAE, ((byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION), ref FPublicKeyBlob, ref Len, false);
                SBUtils.__Global.SetLength(ref FPublicKeyBlob, Len);
                // The real encoding pass writes into the buffer that was just sized. A false
                // return raises error 88094.
                if (!SBRSA.__Global.EncodePublicKey(FRSAM, FRSAE, ((byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION), ref FPublicKeyBlob, ref Len, RawPublicKey))
                {
                    throw new EElCryptoKeyError(88094, "Primitive operation failed");
                }

                // Shrinks the blob to the exact length the encoder reports.
                SBUtils.__Global.SetLength(ref FPublicKeyBlob, Len);
            }
        }

        /// <summary>
        /// Calls Reset before anything is freed. It then frees the EC domain parameters and
        /// releases all cached arrays, and base.Destroy runs last.
        /// </summary>
        public override void Destroy()
        {
            Reset();
            // FreeAndNil takes an object by reference, so the typed field goes through a
            // temporary. The result is then written back into FECDomainParameters.
            object TempObject0 = FECDomainParameters;
            SBUtils.__Global.FreeAndNil(ref TempObject0);
            FECDomainParameters = (TElECDomainParameters)TempObject0;
            SBUtils.__Global.ReleaseArrays(ref FPrivateKeyBlob, ref FPublicKeyBlob, ref FRSAM, ref FRSAE, ref FDSAP, ref FDSAQ, ref FDSAG, ref FDSAY);
            SBUtils.__Global.ReleaseArrays(ref FIV, ref FKeyID, ref FKeySubject, ref FCurveOID, ref FECQ, ref FECD, ref FValue);
            base.Destroy();
        }

        /// <summary>
        /// Checks that Source holds the same key, including the private part: for RSA the private
        /// exponent D, and for DSA the private value X. These are read through GetKeyProp on both
        /// keys, because no field caches them.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
        {
            TElSmartCardCryptoKey Self = this;
            byte[] Q1 = SBUtils.__Global.EmptyArray();
            byte[] Q2 = SBUtils.__Global.EmptyArray();

            bool result = false;

            // Keys with different algorithm codes are never equal, and no further checks are made.
            if (Self.Algorithm != Source.Algorithm)
            {
                return result;
            }

            result = true;

            // Raises an error instead of returning false when either key is a secret key that
            // cannot be exported. This check runs before any comparison.
            if ((Source.IsSecret && !Source.IsExportable) || (Self.IsSecret && !Self.IsExportable))
            {
                throw new EElSmartCardCryptoProviderError(88107, "Failed to export secret key");
            }

            if (Self.Algorithm == 29697)
            {
                // The MGF algorithm and key format properties are compared by content.
                result = result && SBUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null), Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null)) && SBUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null), Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
                // The comparison pattern is equal lengths, then equal bytes over that length, with
                // null counting as length 0. Once result is false, the && chain skips the later
                // byte comparisons, although GetKeyProp is still called for each property.
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FRSAM != null ? ((Array)FRSAM).Length : 0) && SBUtils.__Global.CompareMem(FRSAM, 0, Q1, 0, (FRSAM != null ? ((Array)FRSAM).Length : 0)));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FRSAE != null ? ((Array)FRSAE).Length : 0) && SBUtils.__Global.CompareMem(FRSAE, 0, Q1, 0, (FRSAE != null ? ((Array)FRSAE).Length : 0)));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
                Q2 = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (Q2 != null ? ((Array)Q2).Length : 0) && SBUtils.__Global.CompareMem(Q2, 0, Q1, 0, (Q2 != null ? ((Array)Q2).Length : 0)));
            }
            else if (Self.Algorithm == 29698)
            {
                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FDSAP != null ? ((Array)FDSAP).Length : 0) && SBUtils.__Global.CompareMem(FDSAP, 0, Q1, 0, (FDSAP != null ? ((Array)FDSAP).Length : 0)));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FDSAQ != null ? ((Array)FDSAQ).Length : 0) && SBUtils.__Global.CompareMem(FDSAQ, 0, Q1, 0, (FDSAQ != null ? ((Array)FDSAQ).Length : 0)));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FDSAG != null ? ((Array)FDSAG).Length : 0) && SBUtils.__Global.CompareMem(FDSAG, 0, Q1, 0, (FDSAG != null ? ((Array)FDSAG).Length : 0)));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
                Q2 = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (Q2 != null ? ((Array)Q2).Length : 0) && SBUtils.__Global.CompareMem(Q2, 0, Q1, 0, (Q2 != null ? ((Array)Q2).Length : 0)));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FDSAY != null ? ((Array)FDSAY).Length : 0) && SBUtils.__Global.CompareMem(FDSAY, 0, Q1, 0, (FDSAY != null ? ((Array)FDSAY).Length : 0)));
            }
            else if (FAlgorithm == 29701 || FAlgorithm == 29702)
            {
                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, null);
                result = SBUtils.__Global.CompareContent(FCurveOID, Q1);

                if (result)
                {
                    Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
                    if ((Q1 != null ? ((Array)Q1).Length : 0) > 0 && (FECQ != null ? ((Array)FECQ).Length : 0) > 0)
                    {
                        result = SBUtils.__Global.CompareContent(Q1, FECQ);
                    }
                }
            }
            else
            {
                // An algorithm code outside the handled ones is reported as not equal.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Public-only counterpart of Equals. It compares the same properties except the private
        /// RSA D and DSA X, and it does not check exportability, so it never raises the export
        /// error.
        /// </summary>
        public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
        {
            TElSmartCardCryptoKey Self = this;
            bool result = false;
            byte[] Q1 = SBUtils.__Global.EmptyArray();

            if (Self.Algorithm != Source.Algorithm)
            {
                return result;
            }

            result = true;

            // The RSA branch compares the MGF algorithm and the key format by content, then the
            // modulus and the exponent.
            if (Self.Algorithm == 29697)
            {
                result = result && SBUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null), Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null)) && SBUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null), Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FRSAM != null ? ((Array)FRSAM).Length : 0) && SBUtils.__Global.CompareMem(FRSAM, 0, Q1, 0, (FRSAM != null ? ((Array)FRSAM).Length : 0)));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FRSAE != null ? ((Array)FRSAE).Length : 0) && SBUtils.__Global.CompareMem(FRSAE, 0, Q1, 0, (FRSAE != null ? ((Array)FRSAE).Length : 0)));
            }
            else if (Self.Algorithm == 29698)
            {
                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FDSAP != null ? ((Array)FDSAP).Length : 0) && SBUtils.__Global.CompareMem(FDSAP, 0, Q1, 0, (FDSAP != null ? ((Array)FDSAP).Length : 0)));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FDSAQ != null ? ((Array)FDSAQ).Length : 0) && SBUtils.__Global.CompareMem(FDSAQ, 0, Q1, 0, (FDSAQ != null ? ((Array)FDSAQ).Length : 0)));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FDSAG != null ? ((Array)FDSAG).Length : 0) && SBUtils.__Global.CompareMem(FDSAG, 0, Q1, 0, (FDSAG != null ? ((Array)FDSAG).Length : 0)));

                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
                result = result && ((Q1 != null ? ((Array)Q1).Length : 0) == (FDSAY != null ? ((Array)FDSAY).Length : 0) && SBUtils.__Global.CompareMem(FDSAY, 0, Q1, 0, (FDSAY != null ? ((Array)FDSAY).Length : 0)));
            }
            else if (FAlgorithm == 29701 || FAlgorithm == 29702)
            {
                Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, null);
                result = SBUtils.__Global.CompareContent(FCurveOID, Q1);

                if (result)
                {
                    Q1 = Source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
                    if ((Q1 != null ? ((Array)Q1).Length : 0) > 0 && (FECQ != null ? ((Array)FECQ).Length : 0) > 0)
                    {
                        result = SBUtils.__Global.CompareContent(Q1, FECQ);
                    }
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns the single shared MetaClass instance rather than a new object.
        /// </summary>
        public override TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        /// <summary>
        /// Class descriptor for the card key type. Its instance is created once, in the static
        /// constructor.
        /// </summary>
        new public class MetaClass : TElCustomCryptoKey.MetaClass
        {
            public override Type ActualType { get { return typeof(TElSmartCardCryptoKey); } }

            public override object @new(TElCustomCryptoProvider CryptoProvider)
            {
                // Builds an instance through reflection, passing the provider as the single
                // constructor argument.
                return Activator.CreateInstance(typeof(TElSmartCardCryptoKey), CryptoProvider);
            }

            internal static readonly MetaClass fInstance;
            public MetaClass()
                : base()
            {
            }

            public static new MetaClass Instance { get { return fInstance; } }
            static MetaClass()
            {
                fInstance = new MetaClass();
            }
        }
    }

    /// <summary>
    /// Base for card objects that are not keys. It carries a key identifier and a native handle,
    /// and its state goes back to defaults through Reset.
    /// </summary>
    [ComVisible(true)]
    public abstract class TElSmartCardCryptoObject : TElCustomCryptoObject
    {
        protected internal byte[] FKeyID;
        protected internal IntPtr FHandle;

        [System.Security.SecuritySafeCritical]
        protected internal abstract void DropObject();

        /// <summary>
        /// Stores the container that owns this object; the value is not checked.
        /// </summary>
        protected internal void SetKeyContainer(TElCustomCryptoKeyContainer Container)
        {
            FKeyContainer = Container;
        }

        public TElSmartCardCryptoObject(TElCustomCryptoProvider CryptoProvider)
            : base(CryptoProvider)
        {
            // Reset runs right after the base constructor, so a new object starts from its default
            // state.
            Reset();
        }

        public override void Clear()
        {
            // Clearing an object is the same as resetting it.
            Reset();
        }

        /// <summary>
        /// Returns the single descriptor instance, created once in the static constructor of the
        /// nested MetaClass.
        /// </summary>
        public override TElCustomCryptoObject.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        new public class MetaClass : TElCustomCryptoObject.MetaClass
        {
            public override Type ActualType { get { return typeof(TElSmartCardCryptoObject); } }

            public override object @new(TElCustomCryptoProvider CryptoProvider)
            {
                // Uses reflection to call the constructor that takes a crypto provider.
                return Activator.CreateInstance(typeof(TElSmartCardCryptoObject), CryptoProvider);
            }

            internal static readonly MetaClass fInstance;
            public MetaClass()
                : base()
            {
            }

            public static new MetaClass Instance { get { return fInstance; } }
            static MetaClass()
            {
                fInstance = new MetaClass();
            }
        }
    }

}
