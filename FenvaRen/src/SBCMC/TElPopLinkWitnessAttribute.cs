/*
 * Holds a CMC pop link witness as raw bytes and converts it to and from a DER OCTET STRING.
 * SaveToBuffer copies the encoding into the caller's buffer only if it fits in Size, and reports
 * the needed length either way. LoadFromBuffer keeps the content of a single decoded OCTET STRING.
 */
namespace SBCMC
{
    /// <summary>
    /// Contains values Pop Link Witness Attribute
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPopLinkWitnessAttribute : TElControlAttribute
    {
        // hidden class implementation:
        private byte[] FPopLinkWitness;

        protected override byte[] GetOID()
        {
            return (byte[])SBConstants.__Global.SB_CMC_OID_POP_LINK_WITNESS;
        }


        private byte[] GetPopLinkWitness()
        {
            return FPopLinkWitness;
        }

        private void SetPopLinkWitness(byte[] Value)
        {
            // The witness is stored through CloneArray, while the getter returns the stored array
            // itself.
            FPopLinkWitness = SBUtils.__Global.CloneArray(Value);
        }

        // new

        public TElPopLinkWitnessAttribute()
        {
            FPopLinkWitness = SBUtils.__Global.EmptyArray();
        }


        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FPopLinkWitness);

            base.Destroy();
        }


        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            byte[] val;
            bool retval;
            val = SBASN1.__Global.WriteOctetString(FPopLinkWitness);
            try
            {
                // If the encoding is longer than Size, only Size is updated and false is returned,
                // so the caller can enlarge the buffer and call again. For example, with an
                // encoding of 10 bytes and Size 8, the result is false and Size becomes 10. With
                // Size 12, the 10 bytes are copied at StartIndex.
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
            // Decodes only the Size bytes from StartIndex. A null or empty content, or any type
            // other than OCTET STRING, is rejected, which includes a witness saved while empty.
            val = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref type);
            if (val == null || val.Length == 0 || type != SBASN1.__Global.ASN1_OCTETSTRING)
            {

                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            } // if

            FPopLinkWitness = val;
        }



        public byte[] OID { get { return GetOID(); } }
        public byte[] PopLinkWitness { get { return GetPopLinkWitness(); } set { SetPopLinkWitness(value); } }


        /// <summary>
        /// Returns the descriptor created once by the MetaClass static constructor.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass() { return TElPopLinkWitnessAttribute.MetaClass.fInstance; }

        new public class MetaClass : TElControlAttribute.MetaClass
        {
            public MetaClass() : base() { }
            public static MetaClass Instance { get { return fInstance; } }
            public override System.Type ActualType { get { return typeof(TElPopLinkWitnessAttribute) ; } }

            internal static readonly MetaClass fInstance;
            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            public override object @new() { return new TElPopLinkWitnessAttribute(); }

        } // MetaClass
    } // class
} // namespace
