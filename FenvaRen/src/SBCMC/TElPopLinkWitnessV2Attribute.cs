/*
 * Holds the KeyGenAlgID and MAC algorithm identifiers plus the witness bytes of a CMC pop link
 * witness V2 control attribute, and converts them to and from a DER SEQUENCE. SaveToBuffer emits
 * the two identifiers as constructed children in that order, then the witness as an OCTET STRING.
 * LoadFromBuffer validates the full three-child layout before creating new identifier objects and
 * taking the witness content. Identifier objects are held by reference and freed in Destroy, so
 * the attribute owns them.
 */
namespace SBCMC
{
    /// <summary>
    /// Contains values Pop Link Witness Attribute V2
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPopLinkWitnessV2Attribute : TElControlAttribute
    {
        // hidden class implementation:
        private SBAlgorithmIdentifier.TElAlgorithmIdentifier FKeyGenAlgID;
        private SBAlgorithmIdentifier.TElAlgorithmIdentifier FMacAlgID;
        private byte[] FWitness;

        protected override byte[] GetOID()
        {
            return (byte[])SBConstants.__Global.SB_CMC_OID_POP_LINK_WITNESS_V2;
        }


        private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetKeyGenAlgID()
        {
            return FKeyGenAlgID;
        }

        /// <summary>
        /// The identifier is stored by plain reference, and Destroy later frees it, so the caller
        /// must not free an object assigned here.
        /// </summary>
        private void SetKeyGenAlgID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
        {
            FKeyGenAlgID = Value;
        }

        private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetMacAlgID()
        {
            return FMacAlgID;
        }

        private void SetMacAlgID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
        {
            FMacAlgID = Value;
        }

        private byte[] GetWitness()
        {
            return FWitness;
        }

        private void SetWitness(byte[] Value)
        {
            // The witness is stored through CloneArray, while GetWitness returns the stored array
            // itself.
            FWitness = SBUtils.__Global.CloneArray(Value);
        }


        // new
        public TElPopLinkWitnessV2Attribute()
        {
            // Both identifiers start null; SaveToBuffer calls SaveToTag on them directly, so both
            // must be assigned before saving.
            FKeyGenAlgID = null;
            FMacAlgID = null;
            FWitness = SBUtils.__Global.EmptyArray();
        }


        public override void Destroy()
        {
            object iTempObject;
            // The null checks let Destroy run on an attribute whose identifiers were never set or
            // loaded.
            iTempObject = FKeyGenAlgID; if (FKeyGenAlgID != null) { SBUtils.__Global.FreeAndNil(ref iTempObject); FKeyGenAlgID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)iTempObject; }
            iTempObject = FMacAlgID; if (FMacAlgID != null) { SBUtils.__Global.FreeAndNil(ref iTempObject); FMacAlgID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)iTempObject; }
            base.Destroy();
        }


        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag value;
            SBASN1Tree.TElASN1ConstrainedTag tag;
            SBASN1Tree.TElASN1SimpleTag witness;
            bool retval;
            value = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                value.TagId = (int)(SBASN1.__Global.ASN1_SEQUENCE);
                // KeyGenAlgID goes first and MacAlgID second, each in its own constructed child;
                // LoadFromBuffer reads them back by these positions.
                tag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(value.GetField(value.AddField(true)));
                FKeyGenAlgID.SaveToTag(tag);

                tag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(value.GetField(value.AddField(true)));
                FMacAlgID.SaveToTag(tag);

                witness = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(value.GetField(value.AddField(false)));
                // With WriteHeader off, the field's output is the complete OCTET STRING encoding
                // of the witness as it is.
                witness.WriteHeader = false;
                witness.Content = SBASN1.__Global.WriteOctetString(FWitness);

                // Success and any Size change are decided by the tree's SaveToBuffer.
                retval = value.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                object iTempObject;
                iTempObject = value; SBUtils.__Global.FreeAndNil(ref iTempObject); value = (SBASN1Tree.TElASN1ConstrainedTag)iTempObject;
            } // finally

            return retval;
        }


        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag value;
            SBASN1Tree.TElASN1ConstrainedTag seq;
            SBASN1Tree.TElASN1ConstrainedTag algTag;
            SBASN1Tree.TElASN1SimpleTag witnessTag;
            object iTempObject;
            value = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!value.LoadFromBuffer(Buffer, StartIndex, Size))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if
                // Exactly one constructed top-level element is accepted; anything else throws
                // before any field is read.
                if (value.Count != 1 || !value.GetField(0).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                seq = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(value.GetField(0));
                // All children are type-checked up front, so no field changes unless the layout is
                // a SEQUENCE, a SEQUENCE and an OCTET STRING, in that order.
                if (seq.Count != 3 ||
                    !seq.GetField(0).CheckType(SBASN1.__Global.ASN1_SEQUENCE, true) ||
                    !seq.GetField(1).CheckType(SBASN1.__Global.ASN1_SEQUENCE, true) ||
                    !seq.GetField(2).CheckType(SBASN1.__Global.ASN1_OCTETSTRING, false))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                algTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(seq.GetField(0));
                // Identifier objects are created from the tags and take the place of the current
                // references.
                FKeyGenAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(algTag);

                algTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(seq.GetField(1));
                FMacAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(algTag);

                witnessTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(seq.GetField(2));
                // The witness keeps only the OCTET STRING content, the same form that SaveToBuffer
                // encodes.
                FWitness = witnessTag.Content;
            }
            finally
            {
                iTempObject = value; SBUtils.__Global.FreeAndNil(ref iTempObject); value = (SBASN1Tree.TElASN1ConstrainedTag)iTempObject;
            } // finally
        }



        // properties:

        public byte[] OID { get { return GetOID(); } }
        public SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyGenAlgID { get { return GetKeyGenAlgID(); } set { SetKeyGenAlgID(value); } }
        public SBAlgorithmIdentifier.TElAlgorithmIdentifier MacAlgID { get { return GetMacAlgID(); } set { SetMacAlgID(value); } }
        public byte[] Witness { get { return GetWitness(); } set { SetWitness(value); } }


        public override TElControlAttribute.MetaClass GetMetaClass() { return TElPopLinkWitnessV2Attribute.MetaClass.fInstance; }

        new public class MetaClass : TElControlAttribute.MetaClass
        {
            public MetaClass() : base() { }
            public static MetaClass Instance { get { return fInstance; } }
            public override System.Type ActualType { get { return typeof(TElPopLinkWitnessV2Attribute) ; } }

            internal static readonly MetaClass fInstance;
            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            /// <summary>
            /// Creates an attribute with null identifiers and an empty witness, which needs both
            /// identifiers set before saving.
            /// </summary>
            public override object @new() { return new TElPopLinkWitnessV2Attribute(); }

        } // MetaClass
    } // class
} // namespace
