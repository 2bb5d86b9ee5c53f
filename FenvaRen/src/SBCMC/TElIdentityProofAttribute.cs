/*
 * Holds a CMC identity proof value as raw bytes and converts it to and from a DER OCTET STRING.
 * SaveToBuffer encodes the bytes, copies them into the caller's buffer only when Size is large
 * enough, and always reports the needed length back through Size. LoadFromBuffer decodes one
 * simple value and keeps its content.
 */
namespace SBCMC
{
    /// <summary>
    /// Contains values Identity Proof Attribute
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElIdentityProofAttribute : TElControlAttribute
    {
        // hidden class implementation:
        private byte[] FIdentifyProof;

        protected override byte[] GetOID()
        {
            return (byte[])SBConstants.__Global.SB_CMC_OID_IDENTITY_PROOF;
        }


        private byte[] GetIdentifyProof()
        {
            return FIdentifyProof;
        }

        private void SetIdentityProof(byte[] Value)
        {
            // The value is stored through CloneArray, while the getter hands back the stored array
            // itself.
            FIdentifyProof = SBUtils.__Global.CloneArray(Value);
        }


        // new

        public TElIdentityProofAttribute()
        {
            FIdentifyProof = SBUtils.__Global.EmptyArray();
        }


        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FIdentifyProof);

            base.Destroy();
        }


        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            byte[] val;
            bool retval;
            val = SBASN1.__Global.WriteOctetString(FIdentifyProof);
            try
            {
                // When the encoding does not fit, Size is raised to the required length and
                // nothing is copied, so the caller can retry. For example, with a 22-byte encoding
                // and Size 16, the result is false and Size becomes 22. With Size 32, the bytes
                // are copied at StartIndex and Size becomes 22.
                if (val.Length > Size)
                {
                    Size = val.Length;
                    retval = false;
                }
                else
                {
                    Size = val.Length;
                    retval = true;
                    SBUtils.__Global.SBMove(val, 0, Buffer, StartIndex, Size);
                } // if
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref val);
            } // finally

            return retval;
        }


        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            int type = 0;
            byte[] val;
            // Only the Size bytes from StartIndex are decoded. The content must be a non-empty
            // OCTET STRING, so a value saved while the proof is empty is rejected on load.
            val = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref type);
            if (val == null || val.Length == 0 || type != SBASN1.__Global.ASN1_OCTETSTRING)
            {

                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            } // if

            FIdentifyProof = val;
        }



        public byte[] OID { get { return GetOID(); } }
        public byte[] IdentifyProof { get { return GetIdentifyProof(); } set { SetIdentityProof(value); } }


        public override TElControlAttribute.MetaClass GetMetaClass() { return TElIdentityProofAttribute.MetaClass.fInstance; }

        new public class MetaClass : TElControlAttribute.MetaClass
        {
            public MetaClass() : base() { }
            public static MetaClass Instance { get { return fInstance; } }
            public override System.Type ActualType { get { return typeof(TElIdentityProofAttribute) ; } }

            internal static readonly MetaClass fInstance;
            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            public override object @new() { return new TElIdentityProofAttribute(); }

        } // MetaClass
    } // class
} // namespace
