/*
 * Models the extensions an attribute certificate can carry and the structures that go inside them,
 * and moves each between objects and ASN.1 tag trees. TElACExtension is the common base. Its
 * static ExtractOID reads an extension's first field and CreateInstance maps that OID to a
 * subclass, so a caller can choose the class before LoadFromTag fills it. Three subclasses wrap a
 * PKIX certificate extension object and route OID, value and saving through it. The other classes
 * (proxy targets, attribute specs, clear attributes, AA controls, security categories, class
 * lists) each own their parts, free them in Destroy, and have paired LoadFromTag/SaveToTag
 * methods.
 */
using System.Runtime.InteropServices;
using SBASN1Tree;
using SBUtils;
using SBX509Ext;
using System;
using System.Collections;

namespace SBAttrCert
{
    /// <summary>
    /// Base class for attribute-certificate extensions. When FPKIXExtension is set, OID, value and
    /// encoding go to that wrapped object instead of the inherited fields.
    /// </summary>
    [ComVisible(true)]
    public class TElACExtension : TElCustomExtension
    {
        /// <summary>
        /// Wrapped certificate extension, set only by the PKIX-backed subclass constructors. It is
        /// owned here and freed in Destroy. When it is null, every accessor falls back to the base
        /// class.
        /// </summary>
        protected internal TElCustomExtension FPKIXExtension;

        protected internal bool GetIsPKIXExtension()
        {
            return FPKIXExtension != null;
        }

        /// <summary>
        /// Uses the wrapped object's OID when one exists. It falls back to the base OID when there
        /// is no wrapper, or when the wrapper's OID is null or empty. So a wrapper with no OID yet
        /// still reports the OID this class holds.
        /// </summary>
        protected internal override byte[] GetOID()
        {
            byte[] result = SBUtils.__Global.EmptyArray();
            if (FPKIXExtension != null)
            {
                result = FPKIXExtension.OID;
            }
            if (result == null || result.Length == 0)
            {
                result = base.GetOID();
            }
            return result;
        }

        /// <summary>
        /// Writes to both places so that GetOID agrees whichever branch it takes.
        /// </summary>
        protected internal override void SetOID(byte[] Value)
        {
            base.SetOID(Value);
            if (FPKIXExtension != null)
            {
                FPKIXExtension.OID = Value;
            }
        }

        /// <summary>
        /// With a wrapper, the value lives only in the wrapper and the base field is left
        /// untouched. GetValue below reads from the same place.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            if (FPKIXExtension != null)
            {
                FPKIXExtension.Value = Value;
            }
            else
            {
                base.SetValue(Value);
            }
        }

        protected internal override byte[] GetValue()
        {
            if (FPKIXExtension != null)
            {
                return FPKIXExtension.Value;
            }
            else
            {
                return base.GetValue();
            }
        }

        /// <summary>
        /// Sets non-critical through the property. Subclass constructors that set FCritical
        /// directly run after this and override it.
        /// </summary>
        public TElACExtension() : base()
        {
            Critical = false;
        }

        /// <summary>
        /// The field goes through an object-typed temporary because FreeAndNil takes a ref object.
        /// The field ends up null after the call.
        /// </summary>
        public override void Destroy()
        {
            if (FPKIXExtension != null)
            {
                object TempObj = FPKIXExtension;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FPKIXExtension = (TElCustomExtension)TempObj;
            }
            base.Destroy();
        }

        /// <summary>
        /// Expects a constructed tag 48 holding an OID (tag 6), an optional boolean (tag 1) and an
        /// octet string value (tag 4), in that order. The field index i advances only past fields
        /// that were read. With Count 2, fields 0 and 1 are OID and value. With Count 3, field 1 is
        /// the criticality flag and field 2 is the value. With Count 4 or more, it reads like Count
        /// 2 and ignores the extra fields. Any tag-id mismatch throws the format error.
        /// </summary>
        public virtual void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            if (!Tag.CheckType(48, true) || Tag.Count < 2)
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            int i = 0;
            TElASN1SimpleTag t = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(i));
            i += 1;
            if ((t.TagId) != 6)
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            byte[] OID = t.Content;
            // Only an exact count of three is read as carrying the critical flag. Otherwise
            // Critical keeps the value set by the constructor.
            if (Tag.Count == 3)
            {
                t = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(i));
                i += 1;
                if ((t.TagId) != 1)
                {
                    throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
                }
                Critical = SBASN1Tree.__Global.ASN1ReadBoolean(t);
            }
            t = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(i));
            i += 1;
            if ((t.TagId) != 4)
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            // The value is assigned before the OID. For a wrapped extension, both end up in the
            // wrapper through the overridden setters.
            Value = t.Content;
            this.OID = OID;
        }

        /// <summary>
        /// PKIX-backed extensions are encoded entirely by the wrapped certificate extension. All
        /// others use the inherited encoder.
        /// </summary>
        public override void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            if (FPKIXExtension != null)
            {
                FPKIXExtension.SaveToTag(Tag);
            }
            else
            {
                base.SaveToTag(Tag);
            }
        }

        /// <summary>
        /// Runs the same structure and first-field checks as LoadFromTag without building an
        /// object. A tag with the wrong shape throws here, before CreateInstance is reached.
        /// </summary>
        public static byte[] ExtractOID(TElASN1ConstrainedTag Tag)
        {
            if (!Tag.CheckType(48, true) || Tag.Count < 2)
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            TElASN1SimpleTag t = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0));
            if ((t.TagId) != 6)
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            byte[] OID = t.Content;
            return OID;
        }

        /// <summary>
        /// Each known OID maps to one subclass by byte comparison. Any other OID throws the format
        /// error instead of returning null, so the result is never null.
        /// </summary>
        public static TElACExtension CreateInstance(byte[] OID)
        {
            if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AUDIT_IDENTITY))
            {
                return new TElACAuditIdentityExtension();
            }
            else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_TARGET_INFORMATION))
            {
                return new TElACTargetInformationExtension();
            }
            else if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER))
            {
                return new TElACAuthorityKeyIdentifierExtension();
            }
            else if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS))
            {
                return new TElACAuthorityInformationAccessExtension();
            }
            else if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS))
            {
                return new TElACCRLDistributionPointsExtension();
            }
            else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_NO_REV_AVAIL))
            {
                return new TElNoRevocationExtension();
            }
            else
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
        }

        public TElCustomExtension PKIXExtension
        {
            get { return FPKIXExtension; }
        }

        public bool IsPKIXExtension
        {
            get { return GetIsPKIXExtension(); }
        }
    }

    /// <summary>
    /// Extension that only fixes its OID and marks itself critical. Its value is handled by the
    /// inherited fields.
    /// </summary>
    [ComVisible(true)]
    public class TElACAuditIdentityExtension : TElACExtension
    {
        public TElACAuditIdentityExtension() : base()
        {
            // Setting the fields directly skips SetOID. With no wrapper, the result is the same as
            // going through the setters.
            FCritical = true;
            FOID = (byte[])SBAttrCert.__Global.SB_OID_AC_AUDIT_IDENTITY;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }

    /// <summary>
    /// Extension whose value is the encoding of an owned TElACTargets object. Parsing happens when
    /// the value is set, and building happens when it is read.
    /// </summary>
    [ComVisible(true)]
    public class TElACTargetInformationExtension : TElACExtension
    {
        protected internal TElACTargets FTargets;

        /// <summary>
        /// A stored non-empty value takes priority and is returned as a copy. The encoding is built
        /// from FTargets only when no value is stored. Changes made to Targets after SetValue
        /// therefore do not show up here while FValue is non-empty.
        /// </summary>
        protected internal override byte[] GetValue()
        {
            if (FValue != null && FValue.Length > 0)
            {
                return SBUtils.__Global.CloneArray(FValue);
            }
            byte[] result = null;
            TElASN1ConstrainedTag TempTag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                FTargets.SaveToTag(TempTag);
                // SaveToBuffer runs twice with SetLength after each call. The first pass leaves
                // the needed size in i, the array is sized from it, and the second pass writes
                // into the sized array and trims it to the bytes written.
                int i = 0;
                TempTag.SaveToBuffer(ref result, ref i);
                SBUtils.__Global.SetLength(ref result, i);
                TempTag.SaveToBuffer(ref result, ref i);
                SBUtils.__Global.SetLength(ref result, i);
            }
            finally
            {
                object TempObj = TempTag;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                TempTag = (TElASN1ConstrainedTag)TempObj;
            }
            return result;
        }

        /// <summary>
        /// Stores the raw bytes first, then parses them into FTargets. A parse failure therefore
        /// throws after the bytes are already stored.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            base.SetValue(Value);
            TElASN1ConstrainedTag OuterTag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // The buffer must decode to exactly one top-level element, which must be
                // constructed. An undecodable buffer or any other element count goes through
                // RaiseInvalidExtensionError.
                if (OuterTag.LoadFromBuffer(Value))
                {
                    if (OuterTag.Count != 1)
                    {
                        RaiseInvalidExtensionError();
                    }
                    TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(OuterTag.GetField(0));
                    FTargets.LoadFromTag(Tag);
                }
                else
                {
                    RaiseInvalidExtensionError();
                }
            }
            finally
            {
                object TempObj = OuterTag;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                OuterTag = (TElASN1ConstrainedTag)TempObj;
            }
        }

        /// <summary>
        /// The targets object is created before any value can be set, because SetValue and GetValue
        /// both dereference FTargets.
        /// </summary>
        public TElACTargetInformationExtension() : base()
        {
            FTargets = new TElACTargets();
            FCritical = true;
            FOID = (byte[])__Global.SB_OID_AC_TARGET_INFORMATION;
        }

        public override void Destroy()
        {
            object TempObj = FTargets;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FTargets = (TElACTargets)TempObj;
            base.Destroy();
        }

        public TElACTargets Targets
        {
            get { return FTargets; }
        }
    }

    /// <summary>
    /// Backed by a wrapped authority key identifier certificate extension. From then on, OID, value
    /// and encoding all go through FPKIXExtension, and the base Destroy frees it.
    /// </summary>
    [ComVisible(true)]
    public class TElACAuthorityKeyIdentifierExtension : TElACExtension
    {
        public TElACAuthorityKeyIdentifierExtension() : base()
        {
            FPKIXExtension = new TElAuthorityKeyIdentifierExtension();
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }

    /// <summary>
    /// Wraps an authority information access certificate extension. Its behaviour comes entirely
    /// from the base delegation.
    /// </summary>
    [ComVisible(true)]
    public class TElACAuthorityInformationAccessExtension : TElACExtension
    {
        public TElACAuthorityInformationAccessExtension() : base()
        {
            FPKIXExtension = new TElAuthorityInformationAccessExtension();
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }

    /// <summary>
    /// Wraps a CRL distribution points certificate extension. Its behaviour comes entirely from the
    /// base delegation.
    /// </summary>
    [ComVisible(true)]
    public class TElACCRLDistributionPointsExtension : TElACExtension
    {
        public TElACCRLDistributionPointsExtension() : base()
        {
            FPKIXExtension = new TElCRLDistributionPointsExtension();
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }

    /// <summary>
    /// Extension marked non-critical whose value is an encoded empty tag 5, no matter what bytes
    /// were stored.
    /// </summary>
    [ComVisible(true)]
    public class TElNoRevocationExtension : TElACExtension
    {
        /// <summary>
        /// Builds a fresh tag 5 with empty content on each call and encodes it with the same
        /// two-pass sizing as the target-information value.
        /// </summary>
        protected internal override byte[] GetValue()
        {
            byte[] result = null;
            TElASN1SimpleTag t = TElASN1SimpleTag.CreateInstance();
            try
            {
                t.TagId = 5;
                t.Content = SBUtils.__Global.EmptyArray();
                int i = 0;
                t.SaveToBuffer(ref result, ref i);
                SBUtils.__Global.SetLength(ref result, i);
                t.SaveToBuffer(ref result, ref i);
                SBUtils.__Global.SetLength(ref result, i);
            }
            finally
            {
                object TempObj = t;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                t = (TElASN1SimpleTag)TempObj;
            }
            return result;
        }

        public TElNoRevocationExtension() : base()
        {
            FCritical = false;
            FOID = (byte[])__Global.SB_OID_AC_NO_REV_AVAIL;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }

    /// <summary>
    /// Ordered list of TElACTargets objects. The list owns every entry it holds and frees each one
    /// in Destroy.
    /// </summary>
    [ComVisible(true)]
    public class TElACProxyInfo : TSBDisposableBase
    {
        protected internal ArrayList FTargets;

        protected internal TElACTargets GetTarget(int Index)
        {
            if ((Index >= 0) && (Index < FTargets.Count))
            {
                return FTargets[Index] as TElACTargets;
            }
            else
            {
                return null;
            }
        }

        protected internal int GetTargetsCount()
        {
            return FTargets.Count;
        }

        public TElACProxyInfo() : base()
        {
            FTargets = new ArrayList();
        }

        public override void Destroy()
        {
            // Counted loop in do-while form. When Count is 0, stop1 is -1 and the body is skipped.
            // Otherwise stop1 is raised to Count and the loop runs for indexes 0 to Count - 1.
            int i1 = 0;
            int stop1 = FTargets.Count - 1;
            if (i1 <= stop1)
            {
                stop1++;
                do
                {
                    (FTargets[i1] as TElACTargets).Free();
                    i1 += 1;
                } while (!(i1 == stop1));
            }
            object TempObj = FTargets;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FTargets = (ArrayList)TempObj;
            base.Destroy();
        }

        /// <summary>
        /// Each field of the tag 48 sequence must be constructed and becomes one TElACTargets
        /// appended to the list. Entries already in the list are kept. If the third of five fields
        /// fails to load, the first two stay in the list, the failed object is freed, and the
        /// exception propagates.
        /// </summary>
        public void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            if (!Tag.CheckType(48, true))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            int i1 = Tag.Count - 1;
            int stop1 = 0;
            if (stop1 <= i1)
            {
                i1 = i1 + 1;
                do
                {
                    TElACTargets Targets = new TElACTargets();
                    try
                    {
                        Targets.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(stop1)));
                        FTargets.Add(Targets);
                    }
                    catch (System.Exception)
                    {
                        object TempObj = Targets;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        Targets = (TElACTargets)TempObj;
                        throw;
                    }
                    stop1 += 1;
                } while (!(stop1 == i1));
            }
        }

        /// <summary>
        /// Sets the tag id and appends one constructed child per entry, in list order. Any fields
        /// the tag already holds are not cleared.
        /// </summary>
        public void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = 48;
            int i1 = FTargets.Count - 1;
            int stop1 = 0;
            if (stop1 <= i1)
            {
                i1 = i1 + 1;
                do
                {
                    TElASN1ConstrainedTag Target = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                    (FTargets[stop1] as TElACTargets).SaveToTag(Target);
                    stop1 += 1;
                } while (!(stop1 == i1));
            }
        }

        /// <summary>
        /// Returns the ArrayList index of the added entry. The list takes ownership, so Destroy
        /// will free the object.
        /// </summary>
        public int AddTargets(TElACTargets Value)
        {
            return FTargets.Add(Value);
        }

        /// <summary>
        /// Indexes outside 0 to Count - 1 are ignored without an error.
        /// </summary>
        public void RemoveTargets(int Index)
        {
            if ((Index >= 0) && (Index < FTargets.Count))
            {
                FTargets.RemoveAt(Index);
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Targets")]
        public TElACTargets this[int Index]
        {
            get { return GetTarget(Index); }
        }

        public int TargetsCount
        {
            get { return GetTargetsCount(); }
        }
    }

    /// <summary>
    /// Ordered list of OIDs stored as raw byte arrays, read from and written to a sequence of
    /// simple tags.
    /// </summary>
    [ComVisible(true)]
    public class TElACAttrSpec : TSBDisposableBase
    {
        protected internal TElByteArrayList FOIDs;

        public TElACAttrSpec() : base()
        {
            FOIDs = new TElByteArrayList();
        }

        public override void Destroy()
        {
            object TempObj = FOIDs;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FOIDs = (TElByteArrayList)TempObj;
            base.Destroy();
        }

        /// <summary>
        /// Appends the content bytes of every child of the tag 48 sequence. Each child is read as a
        /// simple tag, and its tag id is not checked.
        /// </summary>
        public void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            if (!Tag.CheckType(48, true))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            int i1 = Tag.Count - 1;
            int stop1 = 0;
            if (stop1 <= i1)
            {
                i1 = i1 + 1;
                do
                {
                    TElASN1SimpleTag Attr = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(stop1));
                    FOIDs.Add(Attr.Content);
                    stop1 += 1;
                } while (!(stop1 == i1));
            }
        }

        /// <summary>
        /// Writes one primitive child per stored OID, in list order, after setting the sequence tag
        /// id.
        /// </summary>
        public void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = 48;
            int i1 = FOIDs.Count - 1;
            int stop1 = 0;
            if (stop1 <= i1)
            {
                i1 = i1 + 1;
                do
                {
                    TElASN1SimpleTag Attr = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
                    Attr.Content = FOIDs[stop1];
                    stop1 += 1;
                } while (!(stop1 == i1));
            }
        }

        public TElByteArrayList OIDs
        {
            get { return FOIDs; }
        }
    }

    /// <summary>
    /// Holds an issuer general name, a serial number as raw integer content bytes, and an owned
    /// list of TElACAttribute objects.
    /// </summary>
    [ComVisible(true)]
    public class TElACClearAttrs : TSBDisposableBase
    {
        protected internal SBX509Ext.TElGeneralName FACIssuer;
        protected internal byte[] FACSerial;
        protected internal ArrayList FAttrs;

        protected internal TElACAttribute GetAttribute(int Index)
        {
            if ((Index >= 0) && (Index < FAttrs.Count))
            {
                return FAttrs[Index] as TElACAttribute;
            }
            else
            {
                return null;
            }
        }

        protected internal int GetAttributeCount()
        {
            return FAttrs.Count;
        }

        /// <summary>
        /// Serial starts as an empty array and issuer as an empty general name, so both are
        /// non-null before any load.
        /// </summary>
        public TElACClearAttrs() : base()
        {
            FAttrs = new ArrayList();
            FACIssuer = new SBX509Ext.TElGeneralName();
            FACSerial = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy()
        {
            int i1 = FAttrs.Count - 1;
            int stop1 = 0;
            if (stop1 <= i1)
            {
                i1++;
                do
                {
                    (FAttrs[stop1] as TElACAttribute).Free();
                    stop1 += 1;
                } while (!(stop1 == i1));
            }
            object TempObj = FAttrs;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAttrs = (ArrayList)TempObj;
            TempObj = FACIssuer;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FACIssuer = (SBX509Ext.TElGeneralName)TempObj;
            base.Destroy();
        }

        /// <summary>
        /// Requires exactly three fields: the issuer general name, an integer serial (tag 2,
        /// primitive) and a constructed sequence of attributes. Attributes are appended, and a
        /// failed attribute is freed before the exception is rethrown. Attributes loaded before the
        /// failure stay in the list.
        /// </summary>
        public void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            if (!Tag.CheckType(48, true))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            if (Tag.Count != 3)
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            TElASN1ConstrainedTag T = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
            FACIssuer.LoadFromTag(T);
            TElASN1SimpleTag t = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(1));
            if (!t.CheckType(2, false))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            FACSerial = t.Content;
            T = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(2));
            if (!T.CheckType(48, true))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            int i1 = T.Count - 1;
            int stop1 = 0;
            if (stop1 <= i1)
            {
                i1 = i1 + 1;
                do
                {
                    TElASN1ConstrainedTag Attr = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(T.GetField(stop1));
                    TElACAttribute Attribute = new TElACAttribute();
                    try
                    {
                        Attribute.LoadFromTag(Attr);
                        FAttrs.Add(Attribute);
                    }
                    catch (System.Exception)
                    {
                        object TempObj = Attribute;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        Attribute = (TElACAttribute)TempObj;
                        throw;
                    }
                    stop1 += 1;
                } while (!(stop1 == i1));
            }
        }

        /// <summary>
        /// Writes the issuer and the serial in order. The attribute sequence is added only when at
        /// least one attribute exists, so an empty list produces a two-field tag.
        /// </summary>
        public void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = 48;
            TElASN1SimpleTag T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
            FACIssuer.SaveToTag(T);
            T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
            T.TagId = 2;
            T.Content = FACSerial;
            if (FAttrs.Count > 0)
            {
                TElASN1ConstrainedTag Attributes = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                Attributes.TagId = 48;
                int i1 = FAttrs.Count - 1;
                int stop1 = 0;
                if (stop1 <= i1)
                {
                    i1 = i1 + 1;
                    do
                    {
                        TElASN1ConstrainedTag Attr = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Attributes.GetField(Attributes.AddField(true)));
                        (FAttrs[stop1] as TElACAttribute).SaveToTag(Attr);
                        stop1 += 1;
                    } while (!(stop1 == i1));
                }
            }
        }

        /// <summary>
        /// Returns the new index. The list owns the attribute, and Destroy frees it.
        /// </summary>
        public int AddAttributes(TElACAttribute Value)
        {
            return FAttrs.Add(Value);
        }

        /// <summary>
        /// Indexes outside the list are ignored, as in TElACProxyInfo.RemoveTargets.
        /// </summary>
        public void RemoveAttribute(int Index)
        {
            if ((Index >= 0) && (Index < FAttrs.Count))
            {
                FAttrs.RemoveAt(Index);
            }
        }

        public SBX509Ext.TElGeneralName ACIssuer
        {
            get { return FACIssuer; }
        }
        public byte[] ACSerial
        {
            get { return FACSerial; }
            // Stores the given array reference as is.
            set { FACSerial = value; }
        }

        [System.Runtime.CompilerServices.IndexerName("Attributes")]
        public TElACAttribute this[int Index]
        {
            get { return GetAttribute(Index); }
        }

        public int AttributeCount
        {
            get { return GetAttributeCount(); }
        }
    }

    /// <summary>
    /// Attribute-authority controls: an optional path length, optional permitted and excluded
    /// attribute specs, and a required trailing permit flag.
    /// </summary>
    [ComVisible(true)]
    public class TElACAAControls : TSBDisposableBase
    {
        protected internal int FPathLenConstraint;
        protected internal TElACAttrSpec FPermittedAttrs;
        protected internal TElACAttrSpec FExcludedAttrs;
        protected internal bool FPermitSpecified;

        public TElACAAControls() : base()
        {
            // -1 means "no path length". SaveToTag writes the integer only for values of 0 or
            // more.
            FPathLenConstraint = -1;
            FPermitSpecified = true;
        }

        public override void Destroy()
        {
            object TempObj = FPermittedAttrs;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FPermittedAttrs = (TElACAttrSpec)TempObj;
            TempObj = FExcludedAttrs;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FExcludedAttrs = (TElACAttrSpec)TempObj;
            base.Destroy();
        }

        /// <summary>
        /// Accepts 1 to 4 fields. The last field is always read as the boolean flag, and each field
        /// before it is dispatched on its tag id. For example, fields [INTEGER 3, BOOLEAN false]
        /// give PathLenConstraint 3 and PermitSpecified false.
        /// </summary>
        public void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            if (!Tag.CheckType(48, true))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            if ((Tag.Count == 0) || (Tag.Count > 4))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            TElASN1SimpleTag T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.Count - 1));
            FPermitSpecified = SBASN1Tree.__Global.ASN1ReadBoolean(T);
            // The loop covers indexes 0 to Count - 2, which leaves out the trailing boolean
            // already read. When Count is 1, i1 is -1 and no optional field is parsed.
            int i1 = Tag.Count - 2;
            int stop1 = 0;
            if (stop1 <= i1)
            {
                i1 = i1 + 1;
                do
                {
                    // Tag 2 is the path length. 160 and 161 are the permitted and excluded specs.
                    // Any other tag id throws. A spec that fails to load is freed and its field
                    // reset to null before the rethrow.
                    switch (Tag.GetField(stop1).TagId)
                    {
                        case 2:
                            T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(stop1));
                            FPathLenConstraint = SBASN1Tree.__Global.ASN1ReadInteger(T);
                            break;
                        case 160:
                            FPermittedAttrs = new TElACAttrSpec();
                            try
                            {
                                FPermittedAttrs.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(stop1)));
                            }
                            catch (System.Exception)
                            {
                                object TempObj = FPermittedAttrs;
                                SBUtils.__Global.FreeAndNil(ref TempObj);
                                FPermittedAttrs = (TElACAttrSpec)TempObj;
                                throw;
                            }
                            break;
                        case 161:
                            FExcludedAttrs = new TElACAttrSpec();
                            try
                            {
                                FExcludedAttrs.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(stop1)));
                            }
                            catch (System.Exception)
                            {
                                object TempObj = FExcludedAttrs;
                                SBUtils.__Global.FreeAndNil(ref TempObj);
                                FExcludedAttrs = (TElACAttrSpec)TempObj;
                                throw;
                            }
                            break;
                        default:
                            throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
                    }
                    stop1 += 1;
                } while (!(stop1 == i1));
            }
        }

        /// <summary>
        /// Output order is path length, permitted, excluded, then the flag. This matches
        /// LoadFromTag, which expects the boolean last.
        /// </summary>
        public void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = 48;
            TElASN1SimpleTag T;
            if (FPathLenConstraint >= 0)
            {
                T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
                SBASN1Tree.__Global.ASN1WriteInteger(T, FPathLenConstraint);
            }
            if (FPermittedAttrs != null)
            {
                TElASN1ConstrainedTag CT = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                FPermittedAttrs.SaveToTag(CT);
            }
            if (FExcludedAttrs != null)
            {
                TElASN1ConstrainedTag CT = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                FExcludedAttrs.SaveToTag(CT);
            }
            T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
            SBASN1Tree.__Global.ASN1WriteBoolean(T, FPermitSpecified);
        }

        public int PathLenConstraint
        {
            get { return FPathLenConstraint; }
            set { FPathLenConstraint = value; }
        }

        /// <summary>
        /// An object assigned here becomes owned by this instance and is freed in Destroy. The same
        /// holds for ExcludedAttrs.
        /// </summary>
        public TElACAttrSpec PermittedAttrs
        {
            get { return FPermittedAttrs; }
            set { FPermittedAttrs = value; }
        }

        public TElACAttrSpec ExcludedAttrs
        {
            get { return FExcludedAttrs; }
            set { FExcludedAttrs = value; }
        }

        public bool PermitSpecified
        {
            get { return FPermitSpecified; }
            set { FPermitSpecified = value; }
        }
    }

    /// <summary>
    /// Security category with a type taken from a tag 128 primitive field, and a value kept either
    /// as raw content or as the full encoding of a constructed field.
    /// </summary>
    [ComVisible(true)]
    public class TElACSecurityCategory : TSBDisposableBase
    {
        protected internal byte[] FType;
        protected internal byte[] FValue;
        protected internal bool FSimpleValue;

        public TElACSecurityCategory() : base()
        {
            FType = SBUtils.__Global.EmptyArray();
            FValue = SBUtils.__Global.EmptyArray();
            FSimpleValue = true;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FType);
            SBUtils.__Global.ReleaseArray(ref FValue);
            base.Destroy();
        }

        /// <summary>
        /// Requires exactly two fields. The second may be primitive tag 129 or constructed tag 161,
        /// and FSimpleValue records which one was found.
        /// </summary>
        public void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            if (!Tag.CheckType(48, true))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            if (Tag.Count != 2)
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            TElASN1SimpleTag T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0));
            if (!T.CheckType(128, false))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            FType = T.Content;
            TElASN1CustomTag CT = Tag.GetField(1);
            if (!CT.CheckType(129, false) && !CT.CheckType(161, true))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            FSimpleValue = !CT.IsConstrained;
            // A constructed value is saved whole into FValue, header included, using the two-pass
            // sizing. A primitive value keeps only its content bytes.
            if (CT.IsConstrained)
            {
                int l = 0;
                ((TElASN1ConstrainedTag)CT).SaveToBuffer(ref FValue, 0, ref l);
                SBUtils.__Global.SetLength(ref FValue, l);
                ((TElASN1ConstrainedTag)CT).SaveToBuffer(ref FValue, 0, ref l);
                SBUtils.__Global.SetLength(ref FValue, l);
            }
            else
            {
                FValue = ((TElASN1SimpleTag)CT).Content;
            }
        }

        /// <summary>
        /// WriteHeader follows FSimpleValue. Simple values get a header written around their
        /// content. Constructed values were stored as a full encoding, so their bytes are emitted
        /// as they are.
        /// </summary>
        public void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = 48;
            TElASN1SimpleTag T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
            T.Content = FType;
            T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
            T.Content = FValue;
            T.WriteHeader = FSimpleValue;
        }

        public byte[] AType
        {
            get { return FType; }
            set { FType = value; }
        }

        public byte[] Value
        {
            get { return FValue; }
            set { FValue = value; }
        }

        public bool SimpleValue
        {
            get { return FSimpleValue; }
            set { FSimpleValue = value; }
        }
    }

    /// <summary>
    /// Class-list flags kept both as six booleans and as a bit string in FValue. Bits 0 to 5 map in
    /// order to Unmarked, Unclassified, Restricted, Confidential, Secret and TopSecret.
    /// </summary>
    [ComVisible(true)]
    public class TElACClassList : TSBDisposableBase
    {
        protected internal bool FUnmarked;
        protected internal bool FUnclassified;
        protected internal bool FRestricted;
        protected internal bool FConfidential;
        protected internal bool FSecret;
        protected internal bool FTopSecret;
        protected internal byte[] FValue;

        /// <summary>
        /// Bit 0 is the least significant bit of the last byte, and bit numbers rise toward the
        /// front of the array. With a one-byte FValue, index 5 gives i = 1 - 0 - 1 = 0 and mask 32.
        /// With two bytes, index 9 gives i = 0 and mask 2. FValue must be long enough for the
        /// index, or the array access throws.
        /// </summary>
        protected internal bool GetBit(int Index)
        {
            int i = FValue.Length - Index / 8 - 1;
            int j = Index % 8;
            return (FValue[i] & (1 << j)) != 0;
        }

        protected internal void SetBit(int Index, bool Value)
        {
            int i = FValue.Length - Index / 8 - 1;
            int j = Index % 8;
            if (Value)
            {
                FValue[i] = (byte)(FValue[i] | (1 << j));
            }
            else
            {
                FValue[i] = (byte)(FValue[i] & ~(1 << j));
            }
        }

        /// <summary>
        /// Unclassified starts set, and FValue gets one byte, which is enough for the six flag bits
        /// SaveToTag writes.
        /// </summary>
        public TElACClassList() : base()
        {
            FUnclassified = true;
            SBUtils.__Global.SetLength(ref FValue, 1);
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FValue);
            base.Destroy();
        }

        /// <summary>
        /// Requires a primitive tag 3, and the decoded bit string must be non-empty, or the format
        /// error is thrown. The six flags are then read from bits 0 to 5 of the decoded bytes.
        /// </summary>
        public void LoadFromTag(TElASN1SimpleTag Tag)
        {
            if (!Tag.CheckType(3, false))
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            FValue = __Global.ACReadBitString(Tag.Content);
            if (FValue == null || FValue.Length == 0)
            {
                throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
            }
            FUnmarked = GetBit(0);
            FUnclassified = GetBit(1);
            FRestricted = GetBit(2);
            FConfidential = GetBit(3);
            FSecret = GetBit(4);
            FTopSecret = GetBit(5);
        }

        /// <summary>
        /// The flags are written into FValue before encoding. Bits above 5 in FValue keep their
        /// loaded or assigned state. FValue must hold at least one byte at this point.
        /// </summary>
        public void SaveToTag(TElASN1SimpleTag Tag)
        {
            SetBit(0, FUnmarked);
            SetBit(1, FUnclassified);
            SetBit(2, FRestricted);
            SetBit(3, FConfidential);
            SetBit(4, FSecret);
            SetBit(5, FTopSecret);
            Tag.TagId = 3;
            Tag.Content = __Global.ACWriteBitString(FValue);
        }

        public bool Unmarked
        {
            get { return FUnmarked; }
            set { FUnmarked = value; }
        }
        public bool Unclassified
        {
            get { return FUnclassified; }
            set { FUnclassified = value; }
        }
        public bool Restricted
        {
            get { return FRestricted; }
            set { FRestricted = value; }
        }
        public bool Confidential
        {
            get { return FConfidential; }
            set { FConfidential = value; }
        }
        public bool Secret
        {
            get { return FSecret; }
            set { FSecret = value; }
        }
        public bool TopSecret
        {
            get { return FTopSecret; }
            set { FTopSecret = value; }
        }
        /// <summary>
        /// Replacing the array here changes what later flag loads read and where SaveToTag writes.
        /// The booleans themselves are not refreshed from it.
        /// </summary>
        public byte[] Value
        {
            get { return FValue; }
            set { FValue = value; }
        }
    }
}
