/*
 * Holds settings for a remote signing operation: certificate index, whether the hash is computed
 * externally, the signature type, and the ECDSA curve or DSA Q size. The curve can be set either
 * as a constant or as an OID. Each setter looks up the other form and recomputes the field size,
 * so the three curve values stay consistent unless ECDSAFieldBits is written directly.
 */
using System.Runtime.InteropServices;
using SBUtils;
using SBECCommon;

namespace SBPublicKeyCrypto {
    /// <summary>
    /// Constructor defaults are certificate index 0, the rstPKCS1 signature type, curve 0 with an
    /// empty OID, zero sizes, and no external hashing.
    /// </summary>
    [ComVisible(true)]
    public class TElRemoteSigningParams : TSBDisposableBase
    {
        protected int FCertificateIndex;

        protected bool FExternalHashCalculation;

        protected TSBRemoteSignatureType FSignatureType;

        protected int FECDSACurve;

        protected byte[] FECDSACurveOID;

        protected int FECDSAFieldBits;

        protected int FDSAQBits;

        /// <summary>
        /// Derives FECDSAFieldBits from FECDSACurve through a temporary domain parameter object,
        /// which is freed in finally even if assigning the curve throws.
        /// </summary>
        protected void SetupECDSACurveParameters()
        {
            TElECDomainParameters DomainParams = new TElECDomainParameters();
            try
            {
                DomainParams.Curve = FECDSACurve;
                FECDSAFieldBits = (int)DomainParams.FieldBits;
            }
            finally
            {
                object TempObj_9 = DomainParams;
                SBUtils.__Global.FreeAndNil(ref TempObj_9);
                DomainParams = (TElECDomainParameters)TempObj_9;
            }
        }

        protected void SetECDSACurve(int Value)
        {
            // Setting the same curve again returns early, skipping the OID lookup and the
            // field-size recomputation.
            if (FECDSACurve == Value)
                return;
            FECDSACurve = Value;
            FECDSACurveOID = SBECCommon.__Global.GetOIDByCurve(FECDSACurve);
            SetupECDSACurveParameters();

        }

        protected void SetECDSACurveOID(byte[] Value)
        {
            // Uses a content comparison, so an equal array with a different reference also returns
            // early. The value is cloned, so later changes to the caller's array do not affect the
            // stored OID.
            if (SBUtils.__Global.CompareContent(FECDSACurveOID, Value))
                return;
            FECDSACurveOID = SBUtils.__Global.CloneArray(Value);
            // The curve constant is looked up from the OID, and the field bits are then
            // recalculated for that curve.
            FECDSACurve = SBECCommon.__Global.GetCurveByOID(FECDSACurveOID);
            SetupECDSACurveParameters();

        }

        public TElRemoteSigningParams() : base()
        {
            FCertificateIndex = 0;
            FECDSACurve = 0;
            FECDSACurveOID = SBUtils.__Global.EmptyArray();
            FECDSAFieldBits = 0;
            FDSAQBits = 0;
            FExternalHashCalculation = false;
            FSignatureType = TSBRemoteSignatureType.rstPKCS1;
        }

        public override void Destroy()
        {
            // Releases the OID buffer before base cleanup.
            SBUtils.__Global.ReleaseArray(ref FECDSACurveOID);
            base.Destroy();
        }        

        public int CertificateIndex
        {
            get
            {
                return FCertificateIndex;
            }
            set
            {
                FCertificateIndex = value;
            }
        }

        public bool ExternalHashCalculation
        {
            get
            {
                return FExternalHashCalculation;
            }
            set
            {
                FExternalHashCalculation = value;
            }
        }

        public TSBRemoteSignatureType SignatureType
        {
            get
            {
                return FSignatureType;
            }
            set
            {
                FSignatureType = value;
            }
        }

        public int ECDSACurve
        {
            get
            {
                return FECDSACurve;
            }
            set
            {
                SetECDSACurve(value);
            }
        }

        public byte[] ECDSACurveOID
        {
            get
            {
                // Returns the stored array itself, so changing its contents bypasses
                // SetECDSACurveOID and leaves FECDSACurve and FECDSAFieldBits unchanged.
                return FECDSACurveOID;
            }
            set
            {
                SetECDSACurveOID(value);
            }
        }

        public int ECDSAFieldBits
        {
            get
            {
                return FECDSAFieldBits;
            }
            set
            {
                // A direct write is overwritten the next time the curve or its OID changes.
                FECDSAFieldBits = value;
            }
        }

        public int DSAQBits
        {
            get
            {
                return FDSAQBits;
            }
            set
            {
                FDSAQBits = value;
            }
        }
    }
}
