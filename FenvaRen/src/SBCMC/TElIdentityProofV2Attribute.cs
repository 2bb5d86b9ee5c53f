/*
 * Holds the hash and MAC algorithm identifiers plus the witness bytes of a CMC identity proof V2
 * control attribute, and converts them to and from a DER SEQUENCE. SaveToBuffer writes the two
 * identifiers as nested constructed fields, followed by the witness as an OCTET STRING.
 * LoadFromBuffer demands exactly that three-element shape before reading any field. The
 * identifiers are held by reference and freed by Destroy, so the attribute owns whatever
 * identifier objects are assigned to it or created while loading.
 */
namespace SBCMC
{
    /// <summary>
    /// Contains values Identity Proof Attribute V2
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElIdentityProofV2Attribute : TElControlAttribute
    {
        // hidden class implementation:
        private SBAlgorithmIdentifier.TElAlgorithmIdentifier FHashAlgID;
        private SBAlgorithmIdentifier.TElAlgorithmIdentifier FMacAlgID;
        private byte[] FWitness;

        protected override byte[] GetOID()
        {
            return (byte[])SBConstants.__Global.SB_CMC_OID_IDENTITY_PROOF_V2;
        }


        private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetHashAlgID()
        {
            return FHashAlgID;
        }

        /// <summary>
        /// The identifier is stored by plain reference, not through CloneArray like the witness,
        /// and Destroy frees it, so assigning hands the object over to this attribute.
        /// </summary>
        private void SetHashAlgID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
        {
            FHashAlgID = Value;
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
        public TElIdentityProofV2Attribute()
        {
            // Both identifiers start null and must be assigned before SaveToBuffer, which calls
            // SaveToTag on them without a null check.
            FHashAlgID = null;
            FMacAlgID = null;
            FWitness = SBUtils.__Global.EmptyArray();
        }


        public override void Destroy()
        {
            object iTempObject;
            // Each identifier is freed only when set, since a fresh attribute still holds null.
            iTempObject = FHashAlgID; if (FHashAlgID != null) { SBUtils.__Global.FreeAndNil(ref iTempObject); FHashAlgID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)iTempObject; }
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
                // Each identifier writes itself into a new constructed child of the outer
                // SEQUENCE, hash first and MAC second, which is the order LoadFromBuffer expects.
                tag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(value.GetField(value.AddField(true)));
                FHashAlgID.SaveToTag(tag);

                tag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(value.GetField(value.AddField(true)));
                FMacAlgID.SaveToTag(tag);

                witness = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(value.GetField(value.AddField(false)));
                // The witness field receives the complete OCTET STRING encoding; with WriteHeader
                // off, that encoding is emitted as the field's bytes as they are.
                witness.WriteHeader = false;
                witness.Content = SBASN1.__Global.WriteOctetString(FWitness);

                // The boolean result and the Size handling come from the tree's SaveToBuffer.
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
                // The buffer must parse into exactly one top-level element, and that element must
                // be constructed.
                if (!value.LoadFromBuffer(Buffer, StartIndex, Size) || value.Count != 1)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if
                if (!value.GetField(0).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                seq = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(value.GetField(0));
                // Count and type of all three children are checked before any field is touched, so
                // a malformed value throws without changing the attribute.
                if (seq.Count != 3 ||
                    !seq.GetField(0).CheckType(SBASN1.__Global.ASN1_SEQUENCE, true) ||
                    !seq.GetField(1).CheckType(SBASN1.__Global.ASN1_SEQUENCE, true) ||
                    !seq.GetField(2).CheckType(SBASN1.__Global.ASN1_OCTETSTRING, false))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                algTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(seq.GetField(0));
                // New identifier objects are built from the tags and replace the current
                // references.
                FHashAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(algTag);

                algTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(seq.GetField(1));
                FMacAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(algTag);

                witnessTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(seq.GetField(2));
                // Only the OCTET STRING content is kept, which is the same form SaveToBuffer takes
                // from FWitness before encoding it.
                FWitness = witnessTag.Content;
            }
            finally
            {
                iTempObject = value; SBUtils.__Global.FreeAndNil(ref iTempObject); value = (SBASN1Tree.TElASN1ConstrainedTag)iTempObject;
            } // finally

        }



        // properties:

        public byte[] OID { get { return GetOID(); } }
        public SBAlgorithmIdentifier.TElAlgorithmIdentifier HashAlgID { get { return GetHashAlgID(); } set { SetHashAlgID(value); } }
        public SBAlgorithmIdentifier.TElAlgorithmIdentifier MacAlgID { get { return GetMacAlgID(); } set { SetMacAlgID(value); } }
        public byte[] Witness { get { return GetWitness(); } set { SetWitness(value); } }


        public override TElControlAttribute.MetaClass GetMetaClass() { return TElIdentityProofV2Attribute.MetaClass.fInstance; }

        new public class MetaClass : TElControlAttribute.MetaClass
        {
            public MetaClass() : base() { }
            public static MetaClass Instance { get { return fInstance; } }
            public override System.Type ActualType { get { return typeof(TElIdentityProofV2Attribute) ; } }

            internal static readonly MetaClass fInstance;
            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            /// <summary>
            /// Builds an attribute with null identifiers and an empty witness; both identifiers
            /// must be set before it can be saved.
            /// </summary>
            public override object @new() { return new TElIdentityProofV2Attribute(); }

        } // MetaClass
    } // class
} // namespace
