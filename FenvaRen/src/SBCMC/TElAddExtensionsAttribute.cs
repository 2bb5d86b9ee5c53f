/*
 * Holds one CMC control attribute: an integer PKI data reference, a list of integer cert
 * references and a set of certificate extensions. It converts that attribute to and from DER
 * bytes. SaveToBuffer first serializes the extension collection with an extension writer. It then
 * builds a three-element SEQUENCE (INTEGER, SEQUENCE of INTEGER, extension bytes) and saves it to
 * the caller's buffer. LoadFromBuffer walks the same shape, checks each element's tag, throws
 * EElCertificateRequestError on the first mismatch and refills the fields in place. The extension
 * collection is created in the constructor, used by both directions, exposed through Extensions
 * and freed by Destroy.
 */
namespace SBCMC
{
    /// <summary>
    /// AddExtensions attribute of the request.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElAddExtensionsAttribute : TElControlAttribute
    {
        // hidden class implementation:
        private int FPKIDataReference;

        /// <summary>
        /// Cert reference numbers written as the second element of the sequence; SaveToBuffer
        /// treats a null array the same as an empty one.
        /// </summary>
        private int[] FCertReferences;

        /// <summary>
        /// Extension collection created by the constructor and freed by Destroy; SaveToBuffer reads
        /// it, and LoadFromBuffer clears and refills this same instance.
        /// </summary>
        private SBX509Ext.TElCertificateExtensions FExtensions;

        protected override byte[] GetOID()
        {
            // Identifies this attribute type by the CMC add-extensions object identifier constant.
            return (byte[])SBConstants.__Global.SB_CMC_OID_ADD_EXTENSIONS;
        }


        private int GetPKIDataReference()
        {
            return FPKIDataReference;
        }

        private void SetPKIDataReference(int Value)
        {
            FPKIDataReference = Value;
        }

        private int[] GetCertReferences()
        {
            return FCertReferences;
        }

        private void SetCertReferences(int[] Value)
        {
            // The incoming array is stored through CloneArray, while the getter returns the stored
            // array itself.
            FCertReferences = SBUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// Only a getter exists, so callers change extensions by editing the returned collection,
        /// which SaveToBuffer then encodes.
        /// </summary>
        private SBX509Ext.TElCertificateExtensions GetCertificateExtensions()
        {
            return FExtensions;
        }





        // new

        public TElAddExtensionsAttribute()
        {
            FPKIDataReference = 0;
            SBUtils.__Global.SetLength(ref FCertReferences, 0);
            // The collection must exist before any save or load, since both use it without a null
            // check.
            FExtensions = new SBX509Ext.TElCertificateExtensions();
        }


        public override void Destroy()
        {
            object iTempObject;
            // FreeAndNil takes an object by ref, so the field goes through an object temporary and
            // the cast writes the cleared reference back.
            iTempObject = FExtensions; SBUtils.__Global.FreeAndNil(ref iTempObject); FExtensions = (SBX509Ext.TElCertificateExtensions)iTempObject;
            base.Destroy();
        }


        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            SBX509Ext.TElExtensionWriter writer;
            byte[] exts;
            object iTempObject;
            // Extensions are encoded first into exts so that their bytes can become the third
            // element of the sequence below; the writer is freed even if encoding throws.
            writer = new SBX509Ext.TElExtensionWriter(FExtensions, false);
            try
            {
                exts = writer.WriteExtensions();
            }
            finally
            {
                iTempObject = writer; SBUtils.__Global.FreeAndNil(ref iTempObject); writer = (SBX509Ext.TElExtensionWriter)iTempObject;
            } // finally

            SBASN1Tree.TElASN1ConstrainedTag value;
            SBASN1Tree.TElASN1SimpleTag tag;
            SBASN1Tree.TElASN1ConstrainedTag certRefsTag;
            int i;
            int i__1;
            bool retval;
            value = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // First element: the PKI data reference as an INTEGER.
                value.TagId = (int)(SBASN1.__Global.ASN1_SEQUENCE);
                tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(value.GetField(value.AddField(false)));
                SBASN1Tree.__Global.ASN1WriteInteger(tag, FPKIDataReference);

                // Second element: a nested SEQUENCE holding one INTEGER per cert reference, in
                // array order.
                certRefsTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(value.GetField(value.AddField(true)));
                certRefsTag.TagId = (int)(SBASN1.__Global.ASN1_SEQUENCE);
                // Upper loop bound. For a null or empty array it is -1, so the loop adds nothing
                // and an empty SEQUENCE is written. With references {4, 7} it is 1, and two
                // INTEGER children are written.
                i__1 = ((FCertReferences != null) ? FCertReferences.Length : 0) - 1;
                for (i = 0; i <= i__1; ++i)
                {
                    tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(certRefsTag.GetField(certRefsTag.AddField(false)));
                    SBASN1Tree.__Global.ASN1WriteInteger(tag, FCertReferences[i]);
                } // for

                tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(value.GetField(value.AddField(false)));
                // Third element: with WriteHeader off, the extension bytes already encoded by the
                // writer serve as this field's output as they are, instead of getting a further
                // tag.
                tag.WriteHeader = false;
                tag.Content = exts; SBUtils.__Global.ReleaseArray(ref exts);

                // The result and any Size update come from the tree's own SaveToBuffer; this
                // method adds no size check of its own.
                retval = value.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                // The tree is freed whether saving succeeded or threw.
                iTempObject = value; SBUtils.__Global.FreeAndNil(ref iTempObject); value = (SBASN1Tree.TElASN1ConstrainedTag)iTempObject;
            } // finally

            return retval;
        }


        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag value;
            SBASN1Tree.TElASN1ConstrainedTag seq;
            SBASN1Tree.TElASN1SimpleTag tag;
            SBASN1Tree.TElASN1ConstrainedTag cref;
            int i;
            int i__1;
            SBX509Ext.TElExtensionReader reader;
            SBASN1Tree.TElASN1ConstrainedTag extTag;
            byte[] oidBuf;
            int pos;
            bool isCritical;
            byte[] data;
            object iTempObject;
            value = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // The buffer slice is parsed as a tree. The attribute value must be its first
                // element, which is checked to be constructed before it is cast.
                if (!value.LoadFromBuffer(Buffer, StartIndex, Size))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if
                if (!value.GetField(0).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                seq = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(value.GetField(0));
                // Exactly three children are required: the reference INTEGER, the cert references
                // SEQUENCE and the extensions SEQUENCE.
                if (!seq.CheckType(SBASN1.__Global.ASN1_SEQUENCE, true) || seq.Count != 3)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(seq.GetField(0));
                if (!tag.CheckType(SBASN1.__Global.ASN1_INTEGER, false))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                // Fields are overwritten as they are read. An exception from a later check
                // therefore leaves this reference, and possibly the cert references, already
                // changed.
                FPKIDataReference = SBASN1Tree.__Global.ASN1ReadInteger(tag);
                if (!seq.GetField(1).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                cref = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(seq.GetField(1));
                if (!cref.CheckType(SBASN1.__Global.ASN1_SEQUENCE, true))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                // The array is sized to the child count before reading, so an empty SEQUENCE
                // yields an empty array. A non-INTEGER child aborts the load with the array partly
                // filled.
                SBUtils.__Global.SetLength(ref FCertReferences, cref.Count);
                i__1 = cref.Count - 1;
                for (i = 0; i <= i__1; ++i)
                {
                    tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(cref.GetField(i));
                    if (!tag.CheckType(SBASN1.__Global.ASN1_INTEGER, false))
                    {
                        throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                    } // if

                    FCertReferences[i] = SBASN1Tree.__Global.ASN1ReadInteger(tag);
                } // for

                if (!seq.GetField(2).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                cref = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(seq.GetField(2));
                if (!cref.CheckType(SBASN1.__Global.ASN1_SEQUENCE, true))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                } // if

                // Old extensions are cleared so that the loaded set replaces the previous one
                // rather than joining it.
                FExtensions.ClearExtensions();
                reader = new SBX509Ext.TElExtensionReader(FExtensions, false);
                try
                {
                    i__1 = cref.Count - 1;
                    for (i = 0; i <= i__1; ++i)
                    {
                        if (!cref.GetField(i).IsConstrained)
                        {
                            throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                        } // if

                        // Each extension must be a SEQUENCE whose first child is a primitive
                        // OBJECT IDENTIFIER; its content bytes become the extension OID.
                        extTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(cref.GetField(i));
                        if (!extTag.CheckType(SBASN1.__Global.ASN1_SEQUENCE, true))
                        {
                            throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                        } // if
                        if (extTag.GetField(0).IsConstrained)
                        {
                            throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                        } // if

                        tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(extTag.GetField(0));
                        if (!tag.CheckType(SBASN1.__Global.ASN1_OBJECT, false))
                        {
                            throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                        } // if

                        oidBuf = tag.Content;
                        try
                        {
                            // The critical flag is optional: pos starts at the second child and
                            // advances only when that child is a BOOLEAN. For example, children
                            // (OID, BOOLEAN TRUE, OCTET STRING) give isCritical true and the value
                            // at pos 2. Children (OID, OCTET STRING) give false and the value at
                            // pos 1.
                            pos = 1;
                            if (extTag.GetField(pos).IsConstrained)
                            {
                                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                            } // if
                            tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(extTag.GetField(pos));

                            if (tag.CheckType(SBASN1.__Global.ASN1_BOOLEAN, false))
                            {
                                isCritical = SBASN1Tree.__Global.ASN1ReadBoolean(tag);
                                ++pos;
                            }
                            else
                            {
                                isCritical = false;
                            } // if

                            if (extTag.GetField(pos).IsConstrained)
                            {
                                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                            } // if
                            tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(extTag.GetField(pos));

                            // The extension value must be an OCTET STRING, and its content rather
                            // than its full encoding goes to the reader.
                            if (!tag.CheckType(SBASN1.__Global.ASN1_OCTETSTRING, false))
                            {
                                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                            } // if

                            data = tag.Content;
                            try
                            {
                                // The reader adds the parsed extension to FExtensions, the
                                // collection it was created with.
                                reader.ParseExtension(oidBuf, isCritical, data);
                            }
                            finally
                            {
                                SBUtils.__Global.ReleaseArray(ref data);
                            } // finally
                        }
                        finally
                        {
                            SBUtils.__Global.ReleaseArray(ref oidBuf);
                        } // finally
                    } // for
                }
                finally
                {
                    // Reader and tree are both freed on every path, including the corruption
                    // exceptions thrown above.
                    iTempObject = reader; SBUtils.__Global.FreeAndNil(ref iTempObject); reader = (SBX509Ext.TElExtensionReader)iTempObject;
                } // finally
            }
            finally
            {
                iTempObject = value; SBUtils.__Global.FreeAndNil(ref iTempObject); value = (SBASN1Tree.TElASN1ConstrainedTag)iTempObject;
            } // finally
        }



        // properties:

        public byte[] OID { get { return GetOID(); } }
        public int PKIDataReference { get { return GetPKIDataReference(); } set { SetPKIDataReference(value); } }
        /// <summary>
        /// The getter returns the stored array; the setter goes through SetCertReferences.
        /// </summary>
        public int[] CertReferences { get { return GetCertReferences(); } set { SetCertReferences(value); } }
        public SBX509Ext.TElCertificateExtensions Extensions { get { return GetCertificateExtensions(); } }


        /// <summary>
        /// Returns the descriptor for this class, created once by the MetaClass static constructor.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass() { return TElAddExtensionsAttribute.MetaClass.fInstance; }

        new public class MetaClass : TElControlAttribute.MetaClass
        {
            public MetaClass() : base() { }
            public static MetaClass Instance { get { return fInstance; } }
            public override System.Type ActualType { get { return typeof(TElAddExtensionsAttribute) ; } }

            internal static readonly MetaClass fInstance;
            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            /// <summary>
            /// Builds a fresh attribute with reference zero, no cert references and an empty
            /// extension collection.
            /// </summary>
            public override object @new() { return new TElAddExtensionsAttribute(); }

        } // MetaClass
    } // class
} // namespace
