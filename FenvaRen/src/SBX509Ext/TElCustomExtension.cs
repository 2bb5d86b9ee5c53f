/*
 * Models X.509 certificate extensions as objects that hold an OID, a critical flag and the DER
 * bytes of the extension value, and turns the typed ones between those bytes and named fields.
 * Assigning Value runs the virtual SetValue. The base stores a copy after a virtual Clear resets
 * the fields, and then the subclass parses the bytes into its own fields. SaveToTag later writes
 * the OID, the flag and Value into an Extension SEQUENCE, and most typed subclasses return a fixed
 * OID from GetOID whatever was stored. Parse failures reported through RaiseInvalidExtensionError
 * throw only when Critical is already true, so Critical must be set before Value.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBX509;
using SBPKCS10;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBRDN;
using SBX509Ext;
using SBPEM;

namespace SBX509Ext
{
    /// <summary>
    /// Keeps the OID and Value as raw bytes with no parsing. Subclasses hook in through the virtual
    /// Clear, GetOID, SetOID, GetValue and SetValue that sit behind the public properties.
    /// </summary>
    [ComVisible(true)]	
	public class TElCustomExtension: TSBDisposableBase
	{
        /// <summary>
        /// Read by RaiseInvalidExtensionError at the moment a value is parsed, and by SaveToTag to
        /// decide whether a BOOLEAN is written.
        /// </summary>
        protected internal bool FCritical;

        protected internal byte[] FOID;

        /// <summary>
        /// The encoded inner value, that is, what SaveToTag puts inside the OCTET STRING, not the
        /// OCTET STRING itself.
        /// </summary>
        protected internal byte[] FValue;

        /// <summary>
        /// When true, SaveToTag writes the critical BOOLEAN as FALSE even for a non-critical
        /// extension. It is false by default, which omits the BOOLEAN.
        /// </summary>
        protected internal bool FSaveDefaultASN1Tags;

        /// <summary>
        /// Empties both the OID and the stored value. SetValue calls this before storing the new
        /// bytes. On TElCustomExtension itself and on TElNetscapeCertTypeExtension, whose OID is
        /// read from FOID, setting Value therefore also empties a previously set OID, so assign OID
        /// after Value there.
        /// </summary>
        protected internal virtual void Clear()
        {
            SBUtils.__Global.SetLength(ref FOID, 0);
            SBUtils.__Global.SetLength(ref FValue, 0);
        }

        /// <summary>
        /// Throws only for critical extensions. For a non-critical one the failed parse is accepted
        /// silently, and the typed fields keep whatever values they held when parsing stopped.
        /// </summary>
        protected internal void RaiseInvalidExtensionError()
        {
            TElCustomExtension Self = this;
            if (Self.Critical)
                throw new EElCertificateError("Unrecognized critical certificate extension");
        }

        protected internal virtual byte[] GetOID()
        {
            return FOID;
        }

        protected internal virtual void SetOID(byte[] Value)
        {
            FOID = (byte[])SBUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// Clear runs first through virtual dispatch, so a subclass's reset happens before the
        /// bytes are stored and before the subclass parses them once this call returns.
        /// </summary>
        protected internal virtual void SetValue(byte[] Value)
        {
            Clear();
            FValue = (byte[])SBUtils.__Global.CloneArray(Value);
        }

        protected internal virtual byte[] GetValue()
        {
            return FValue;
        }

        /// <summary>
        /// Starts with an empty OID and value and Critical false. Subclass Clear overrides are not
        /// run here, so subclass fields start at the language defaults.
        /// </summary>
        public TElCustomExtension() : base()
        {
            SBUtils.__Global.SetLength(ref FOID, 0);
            SBUtils.__Global.SetLength(ref FValue, 0);
            FSaveDefaultASN1Tags = false;
        }

        /// <summary>
        /// Releases the two byte arrays before the base teardown. Subclasses that own objects free
        /// them first and then call this.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArrays(ref FOID, ref FValue);
            base.Destroy();
        }

        /// <summary>
        /// Fills Tag as an Extension SEQUENCE of the OID, the optional critical BOOLEAN and an
        /// OCTET STRING wrapping Value. For example, a non-critical extension with
        /// SaveDefaultASN1Tags false gets two fields, while a critical one gets three, with BOOLEAN
        /// content 0xFF. OID and Value are read through the properties, so subclass overrides of
        /// GetOID and GetValue decide what is written.
        /// </summary>
        public virtual void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            TElCustomExtension Self = this;
            SBASN1Tree.TElASN1SimpleTag TempTag = default(SBASN1Tree.TElASN1SimpleTag);
            Tag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
            TempTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
            TempTag.TagId = Convert.ToByte(SBASN1.__Global.SB_ASN1_OBJECT);
            TempTag.Content = (byte[])Self.OID;
            // DER leaves out a BOOLEAN equal to its default FALSE. SaveDefaultASN1Tags forces it
            // out anyway, with content 0x00.
            if (Self.Critical || FSaveDefaultASN1Tags)
            {
                TempTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
                TempTag.TagId = Convert.ToByte(SBASN1.__Global.SB_ASN1_BOOLEAN);
                if (Self.Critical)
                    TempTag.Content = (byte[])SBUtils.__Global.GetByteArrayFromByte((byte)255);
                else
                    TempTag.Content = (byte[])SBUtils.__Global.GetByteArrayFromByte((byte)0);
            }

            TempTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
            TempTag.TagId = Convert.ToByte(SBASN1.__Global.SB_ASN1_OCTETSTRING);
            TempTag.Content = (byte[])SBUtils.__Global.CloneArray(Self.Value);
        }

        /// <summary>
        /// Copies Len bytes of Value from StartIndex straight into FOID, bypassing the virtual
        /// SetOID. On subclasses that override GetOID the copy is stored but never read back.
        /// </summary>
        public void SetOID2(byte[] Value, int StartIndex, int Len)
        {
            FOID = (byte[])SBUtils.__Global.CloneArray(Value,StartIndex,Len);
        }

        public bool Critical
        {
            get
            {
                return FCritical;
            }
            set
            {
                FCritical = value;
            }
        }

        /// <summary>
        /// Goes through the virtual GetOID and SetOID. On any subclass that overrides GetOID,
        /// writing this property does not change what reading returns.
        /// </summary>
        public byte[] OID
        {
            get
            {
                return GetOID();
            }
            set
            {
                SetOID(value);
            }
        }

        /// <summary>
        /// Setting it triggers the subclass parse. Reading returns the stored bytes, except on the
        /// authority key identifier class, which can rebuild them from its fields.
        /// </summary>
        public byte[] Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool SaveDefaultASN1Tags
        {
            get
            {
                return FSaveDefaultASN1Tags;
            }
            set
            {
                FSaveDefaultASN1Tags = value;
            }
        }
	}

    /// <summary>
    /// Authority key identifier: a SEQUENCE of optional [0] key id, [1] issuer GeneralNames and [2]
    /// serial. It is parsed in that order and rebuilt by GetValue when no encoded bytes are stored.
    /// </summary>
    [ComVisible(true)]	
	public class TElAuthorityKeyIdentifierExtension: TElCustomExtension
	{
        protected internal byte[] FKeyIdentifier;

        /// <summary>
        /// Owned by this object. Clear frees it and puts a new instance in its place, so a
        /// reference taken from AuthorityCertIssuer before Value is set no longer points at the
        /// live list afterwards.
        /// </summary>
        protected internal TElGeneralNames FAuthorityCertIssuer;

        protected internal byte[] FAuthorityCertSerial;

        /// <summary>
        /// Does not call base.Clear. base.SetValue overwrites FValue right after this, and GetOID
        /// returns a fixed OID anyway.
        /// </summary>
        protected internal override void Clear()
        {
            SBUtils.__Global.SetLength(ref FKeyIdentifier, 0);
            SBUtils.__Global.SetLength(ref FAuthorityCertSerial, 0);
            object TempObj = FAuthorityCertIssuer;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAuthorityCertIssuer = (TElGeneralNames)TempObj;
            FAuthorityCertIssuer = new TElGeneralNames();
        }

        protected internal override byte[] GetOID()
        {
            return (byte[])SBX509Ext.__Global.SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER;
        }

        /// <summary>
        /// Left empty so the fixed OID from GetOID cannot be replaced; the OID setter does nothing
        /// on this class.
        /// </summary>
        protected internal override void SetOID(byte[] Value)
        {
        }

        /// <summary>
        /// Value must decode to exactly one constructed SEQUENCE; any other shape goes to
        /// RaiseInvalidExtensionError. Index advances only on a match, so each field is looked for
        /// at the current position. For example, [0] followed by [2] reads the key id, finds no [1]
        /// at position 1 and reads the serial there. Any field that appears after one it should
        /// precede is not read.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            base.SetValue(Value);
            SBASN1Tree.TElASN1ConstrainedTag TempTag1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try 
            {
                if (TempTag1.LoadFromBuffer(Value) && (TempTag1.Count == 1) && TempTag1.GetField(0).CheckType((byte)SBASN1.__Global.SB_ASN1_SEQUENCE, true))
                {
                    SBASN1Tree.TElASN1ConstrainedTag Sequence = (SBASN1Tree.TElASN1ConstrainedTag)TempTag1.GetField(0);
                    int Index = 0;
                    // 0x80 is [0] IMPLICIT primitive, which carries the key id bytes directly as
                    // content.
                    if ((Index < Sequence.Count) && Sequence.GetField(Index).CheckType((byte)128, false))
                    {
                        FKeyIdentifier = (byte[])((SBASN1Tree.TElASN1SimpleTag)Sequence.GetField(Index)).Content;
                        Index = Index + 1;
                    }
                    else if ((Index < Sequence.Count) && Sequence.GetField(Index).CheckType((byte)160, true))
                    {
                        // A constructed [0] (0xA0) wrapping an OCTET STRING is also accepted.
                        // Index advances even when the inner OCTET STRING is missing, which leaves
                        // the key id unset.
                        SBASN1Tree.TElASN1ConstrainedTag KeyTag = (SBASN1Tree.TElASN1ConstrainedTag)Sequence.GetField(Index);
                        if (KeyTag.Count > 0 && KeyTag.GetField(0).CheckType((byte)SBASN1.__Global.SB_ASN1_OCTETSTRING, false))
                            FKeyIdentifier = (byte[])((SBASN1Tree.TElASN1SimpleTag)KeyTag.GetField(0)).Content;
                        Index = Index + 1;
                    }

                    // 0xA1 is [1] constructed; its children are loaded as GeneralNames into the
                    // issuer list.
                    if ((Index < Sequence.Count) && Sequence.GetField(Index).CheckType((byte)161, true))
                    {
                        FAuthorityCertIssuer.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)Sequence.GetField(Index), true);
                        Index = Index + 1;
                    }

                    // 0x82 is [2] IMPLICIT primitive, and its content bytes become the serial.
                    if ((Index < Sequence.Count) && Sequence.GetField(Index).CheckType((byte)130, false))
                        FAuthorityCertSerial = (byte[])SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)Sequence.GetField(Index)).Content);
                }
                else
                {
                    RaiseInvalidExtensionError();
                }
            }
            finally
            {
                object TempObj = TempTag1;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                TempTag1 = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
            }

        }

        protected internal override byte[] GetValue()
        {
            TElAuthorityKeyIdentifierExtension Self = this;
            byte[] Result = SBUtils.__Global.EmptyArray();
            // Value returns the stored encoding whenever one exists and builds a new one from the
            // fields only when it is empty. Setting KeyIdentifier or AuthorityCertSerial empties
            // the stored bytes, so the next Value is built from the fields. Changing the
            // AuthorityCertIssuer list does not change Value until the stored bytes are emptied.
            if (FValue != null && FValue.Length > 0)
            {
                Result = (byte[])SBUtils.__Global.CloneArray(FValue);
                return Result;
            }

            // Builds the encoding from the fields. Each field written becomes one TLV in TempList,
            // and WriteListSequence wraps them in the outer SEQUENCE.
            SBUtils.TElByteArrayList TempList = new SBUtils.TElByteArrayList();
            try 
            {
                byte[] OctetString = SBASN1.__Global.WriteOctetString(Self.KeyIdentifier);
                // Overwriting the first byte, the tag, with 0x80 turns the OCTET STRING into [0]
                // IMPLICIT and keeps the length bytes; for a 20-byte key id, 04 14 ... becomes 80
                // 14 .... This entry is added even when KeyIdentifier is empty.
                OctetString[0] = 128;
                TempList.Add(OctetString);
                // The issuer is written only when the list has names; an empty list produces no
                // [1] field.
                if (Self.AuthorityCertIssuer.Count > 0)
                {
                    SBASN1Tree.TElASN1ConstrainedTag TempIssuer = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                    try 
                    {
                        Self.AuthorityCertIssuer.SaveToTag(TempIssuer);
                        int Pos = 0;
                        TempIssuer.SaveToBuffer(ref OctetString, ref Pos);
                        SBUtils.__Global.SetLength(ref OctetString, Pos);
                        TempIssuer.SaveToBuffer(ref OctetString, ref Pos);
                        SBUtils.__Global.SetLength(ref OctetString, Pos);
                    }
                    finally
                    {
                        object TempObj = TempIssuer;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        TempIssuer = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
                    }

                    // Overwriting the outer tag byte written by SaveToTag with 0xA1 makes it an
                    // [1] constructed field with the same length bytes.
                    OctetString[0] = 161;
                    TempList.Add(OctetString);
                }

                // The serial goes in as primitive [2] (0x82) only when it is non-empty; null and
                // empty are treated alike.
                OctetString = (byte[])Self.AuthorityCertSerial;
                if (OctetString != null && OctetString.Length != 0)
                    TempList.Add(SBASN1.__Global.WritePrimitive(130, OctetString));
                Result = SBASN1.__Global.WriteListSequence(TempList);
            }
            finally
            {
                object TempObj = TempList;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                TempList = (SBUtils.TElByteArrayList)TempObj;
            }

            return Result;
        }

        /// <summary>
        /// Emptying FValue drops the stored encoding, so the next read of Value is rebuilt from the
        /// fields, including this new key id.
        /// </summary>
        protected internal void SetKeyIdentifier(byte[] V)
        {
            FKeyIdentifier = (byte[])SBUtils.__Global.CloneArray(V);
            SBUtils.__Global.SetLength(ref FValue, 0);
        }

        protected internal void SetAuthorityCertSerial(byte[] V)
        {
            FAuthorityCertSerial = (byte[])SBUtils.__Global.CloneArray(V);
            SBUtils.__Global.SetLength(ref FValue, 0);
        }

        /// <summary>
        /// Creates the issuer list up front because both SetValue and GetValue dereference it;
        /// Clear later replaces it.
        /// </summary>
        public TElAuthorityKeyIdentifierExtension() : base()
        {
            FAuthorityCertIssuer = new TElGeneralNames();
        }

        /// <summary>
        /// Frees the owned issuer list before the base releases the OID and value arrays.
        /// </summary>
        public override void Destroy()
        {
            object TempObj = FAuthorityCertIssuer;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAuthorityCertIssuer = (TElGeneralNames)TempObj;
            base.Destroy();
        }

        public byte[] KeyIdentifier
        {
            get
            {
                return FKeyIdentifier;
            }
            set
            {
                TElAuthorityKeyIdentifierExtension Self = this;
                Self.SetKeyIdentifier(value);
            }
        }

        /// <summary>
        /// Read-only reference: callers edit the list in place, and setting Value swaps in a new
        /// list object.
        /// </summary>
        public TElGeneralNames AuthorityCertIssuer
        {
            get
            {
                return FAuthorityCertIssuer;
            }
        }

        public byte[] AuthorityCertSerial
        {
            get
            {
                return FAuthorityCertSerial;
            }
            set
            {
                TElAuthorityKeyIdentifierExtension Self = this;
                Self.SetAuthorityCertSerial(value);
            }
        }
	}

    /// <summary>
    /// Subject key identifier: the value is a single OCTET STRING whose content is the key id.
    /// </summary>
    [ComVisible(true)]	
	public class TElSubjectKeyIdentifierExtension: TElCustomExtension
	{
        protected internal byte[] FKeyIdentifier;

        /// <summary>
        /// Resets only the key id and does not call base.Clear, so FOID and FValue stay until
        /// base.SetValue overwrites FValue.
        /// </summary>
        protected internal override void Clear()
        {
            SBUtils.__Global.SetLength(ref FKeyIdentifier, 0);
        }

        protected internal override byte[] GetOID()
        {
            return (byte[])SBX509Ext.__Global.SB_CERT_OID_SUBJECT_KEY_IDENTIFIER;
        }

        protected internal override void SetOID(byte[] Value)
        {
        }

        /// <summary>
        /// A buffer that decodes to anything other than one primitive OCTET STRING goes to
        /// RaiseInvalidExtensionError, and so does one that fails to decode. The return stops the
        /// decoded case from reaching the second call.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            TElSubjectKeyIdentifierExtension Self = this;
            base.SetValue(Value);
            SBASN1Tree.TElASN1ConstrainedTag TempTag1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try 
            {
                if (TempTag1.LoadFromBuffer(Value))
                {
                    if ((TempTag1.Count == 1) && TempTag1.GetField(0).CheckType((byte)SBASN1.__Global.SB_ASN1_OCTETSTRING, false))
                        Self.FKeyIdentifier = (byte[])((SBASN1Tree.TElASN1SimpleTag)TempTag1.GetField(0)).Content;
                    else
                        Self.RaiseInvalidExtensionError();
                    return;
                }

                Self.RaiseInvalidExtensionError();
            }
            finally
            {
                object TempObj = TempTag1;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                TempTag1 = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
            }

        }

        /// <summary>
        /// Unlike the authority class, this leaves FValue as it is, and GetValue is not overridden.
        /// Value and SaveToTag therefore keep using the last bytes assigned to Value, not this key
        /// id.
        /// </summary>
        protected internal void SetKeyIdentifier(byte[] V)
        {
            FKeyIdentifier = (byte[])SBUtils.__Global.CloneArray(V);
        }

        public byte[] KeyIdentifier
        {
            get
            {
                return FKeyIdentifier;
            }
            set
            {
                TElSubjectKeyIdentifierExtension Self = this;
                Self.SetKeyIdentifier(value);
            }
        }
	}

    /// <summary>
    /// Key usage: the value is a BIT STRING whose named bits map to the nine flags. The flags are
    /// read from Value but not written back into it, because GetValue is not overridden.
    /// </summary>
    [ComVisible(true)]	
	public class TElKeyUsageExtension: TElCustomExtension
	{
        protected internal bool FDigitalSignature;

        protected internal bool FNonRepudiation;

        protected internal bool FKeyEncipherment;

        protected internal bool FDataEncipherment;

        protected internal bool FKeyAgreement;

        protected internal bool FKeyCertSign;

        protected internal bool FCRLSign;

        protected internal bool FEncipherOnly;

        protected internal bool FDecipherOnly;

        /// <summary>
        /// Runs through base.SetValue, so every parse starts with all flags false and bits missing
        /// from a short BIT STRING stay false.
        /// </summary>
        protected internal override void Clear()
        {
            FDigitalSignature = false;
            FNonRepudiation = false;
            FKeyEncipherment = false;
            FDataEncipherment = false;
            FKeyAgreement = false;
            FKeyCertSign = false;
            FCRLSign = false;
            FEncipherOnly = false;
            FDecipherOnly = false;
        }

        protected internal override byte[] GetOID()
        {
            return (byte[])SBX509Ext.__Global.SB_CERT_OID_KEY_USAGE;
        }

        protected internal override void SetOID(byte[] Value)
        {
        }

        protected internal override void SetValue(byte[] Value)
        {
            TElKeyUsageExtension Self = this;
            byte[] FBuffer = default(byte[]);
            base.SetValue(Value);
            SBUtils.__Global.SetLength(ref FBuffer, 0);
            SBASN1Tree.TElASN1ConstrainedTag TempTag1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try 
            {
                if (TempTag1.LoadFromBuffer(Value))
                {
                    if ((TempTag1.Count == 1) && TempTag1.GetField(0).CheckType((byte)SBASN1.__Global.SB_ASN1_BITSTRING, false))
                    {
                        // Content byte 0 of a BIT STRING holds the count of unused bits, and named
                        // bits start at the high bit of byte 1. For example, content 05 A0 sets
                        // DigitalSignature (0x80) and KeyEncipherment (0x20).
                        FBuffer = (byte[])((SBASN1Tree.TElASN1SimpleTag)TempTag1.GetField(0)).Content;
                        int Length = FBuffer != null ? FBuffer.Length : 0;
                        // Content of length 1 has no bit bytes and leaves all flags false.
                        if (Length >= 2)
                        {
                            Self.FDigitalSignature = (FBuffer[1] & 128) == 128;
                            Self.FNonRepudiation = (FBuffer[1] & 64) == 64;
                            Self.FKeyEncipherment = (FBuffer[1] & 32) == 32;
                            Self.FDataEncipherment = (FBuffer[1] & 16) == 16;
                            Self.FKeyAgreement = (FBuffer[1] & 8) == 8;
                            Self.FKeyCertSign = (FBuffer[1] & 4) == 4;
                            Self.FCRLSign = (FBuffer[1] & 2) == 2;
                            Self.FEncipherOnly = (FBuffer[1] & 1) == 1;
                        }

                        // DecipherOnly is named bit 8, the high bit of byte 2, so it is read only
                        // when the string runs past eight bits.
                        if (Length >= 3)
                            Self.FDecipherOnly = (FBuffer[2] & 128) == 128;
                    }
                    else
                        Self.RaiseInvalidExtensionError();
                    return;
                }

                Self.RaiseInvalidExtensionError();
            }
            finally
            {
                object TempObj = TempTag1;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                TempTag1 = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
            }

        }

        public bool DigitalSignature
        {
            get
            {
                return FDigitalSignature;
            }
            set
            {
                FDigitalSignature = value;
            }
        }

        public bool NonRepudiation
        {
            get
            {
                return FNonRepudiation;
            }
            set
            {
                FNonRepudiation = value;
            }
        }

        public bool KeyEncipherment
        {
            get
            {
                return FKeyEncipherment;
            }
            set
            {
                FKeyEncipherment = value;
            }
        }

        public bool DataEncipherment
        {
            get
            {
                return FDataEncipherment;
            }
            set
            {
                FDataEncipherment = value;
            }
        }

        public bool KeyAgreement
        {
            get
            {
                return FKeyAgreement;
            }
            set
            {
                FKeyAgreement = value;
            }
        }

        public bool KeyCertSign
        {
            get
            {
                return FKeyCertSign;
            }
            set
            {
                FKeyCertSign = value;
            }
        }

        public bool CRLSign
        {
            get
            {
                return FCRLSign;
            }
            set
            {
                FCRLSign = value;
            }
        }

        public bool EncipherOnly
        {
            get
            {
                return FEncipherOnly;
            }
            set
            {
                FEncipherOnly = value;
            }
        }

        public bool DecipherOnly
        {
            get
            {
                return FDecipherOnly;
            }
            set
            {
                FDecipherOnly = value;
            }
        }
	}

    /// <summary>
    /// Private key usage period: a SEQUENCE of optional [0] notBefore and [1] notAfter, each
    /// holding GeneralizedTime text.
    /// </summary>
    [ComVisible(true)]	
	public class TElPrivateKeyUsagePeriodExtension: TElCustomExtension
	{
        protected internal System.DateTime FNotBefore;

        protected internal System.DateTime FNotAfter;

        /// <summary>
        /// Resets to MinValue and MaxValue so an absent bound keeps the extreme value. The
        /// constructor does not run this, so before the first Value both fields hold
        /// default(DateTime), which equals MinValue.
        /// </summary>
        protected internal override void Clear()
        {
            FNotBefore = System.DateTime.MinValue;
            FNotAfter = System.DateTime.MaxValue;
        }

        protected internal override byte[] GetOID()
        {
            return (byte[])SBX509Ext.__Global.SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD;
        }

        protected internal override void SetOID(byte[] Value)
        {
        }

        protected internal override void SetValue(byte[] Value)
        {
            TElPrivateKeyUsagePeriodExtension Self = this;
            base.SetValue(Value);
            SBASN1Tree.TElASN1ConstrainedTag TempTag1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try 
            {
                SBASN1Tree.TElASN1ConstrainedTag FPeriod = default(SBASN1Tree.TElASN1ConstrainedTag);
                int Index = 0;
                if (TempTag1.LoadFromBuffer(Value))
                {
                    if ((TempTag1.Count == 1) && TempTag1.GetField(0).CheckType((byte)SBASN1.__Global.SB_ASN1_SEQUENCE, true))
                    {
                        FPeriod = (SBASN1Tree.TElASN1ConstrainedTag)TempTag1.GetField(0);
                        // 0x80 and 0x81 are [0] and [1] IMPLICIT primitive, and their content
                        // bytes become a string for GeneralizedTimeToDateTime. notAfter is looked
                        // for at position 1 when notBefore matched, and at position 0 when it did
                        // not.
                        if ((Index < FPeriod.Count) && FPeriod.GetField(Index).CheckType((byte)128, false))
                        {
                            Self.FNotBefore = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)FPeriod.GetField(Index)).Content));
                            Index = Index + 1;
                        }

                        if ((Index < FPeriod.Count) && FPeriod.GetField(Index).CheckType((byte)129, false))
                            Self.FNotAfter = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)FPeriod.GetField(Index)).Content));
                    }
                    else
                        Self.RaiseInvalidExtensionError();
                    return;
                }

                Self.RaiseInvalidExtensionError();
            }
            finally
            {
                object TempObj = TempTag1;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                TempTag1 = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
            }

        }

        public System.DateTime NotBefore
        {
            get
            {
                return FNotBefore;
            }
            set
            {
                FNotBefore = value;
            }
        }

        public System.DateTime NotAfter
        {
            get
            {
                return FNotAfter;
            }
            set
            {
                FNotAfter = value;
            }
        }
	}

    /// <summary>
    /// Has no GetOID override, so its OID is whatever was stored in FOID through OID or SetOID2.
    /// </summary>
    [ComVisible(true)]	
	public class TElNetscapeCertTypeExtension: TElCustomExtension
	{
        protected internal int FCertType;

        /// <summary>
        /// Zeroes CertType before each parse. SetValue only ORs bits into it, so without this reset
        /// bits from an earlier value would remain.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            FCertType = 0;
        }

        protected internal override void SetValue(byte[] Value)
        {
            TElNetscapeCertTypeExtension Self = this;
            base.SetValue(Value);
            SBASN1Tree.TElASN1ConstrainedTag TempTag1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try 
            {
                if (TempTag1.LoadFromBuffer(Value))
                {
                    if ((TempTag1.Count == 1) && TempTag1.GetField(0).CheckType((byte)SBASN1.__Global.SB_ASN1_BITSTRING, false))
                    {
                        byte Value2 = 0;
                        byte[] Buffer = ((SBASN1Tree.TElASN1SimpleTag)TempTag1.GetField(0)).Content;
                        int BufferLength = Buffer != null ? Buffer.Length : 0;
                        // Byte 1 follows the unused-bit count; with no such byte, Value2 stays 0
                        // and no flag is set.
                        if (BufferLength > 1)
                            Value2 = Buffer[1];

                        // Bits map from the high bit down to flags 1, 2, 4, 8, 16, 32 and 64, and
                        // the 0x08 bit maps to no flag. For example, byte 0xC1 gives 1 | 2 | 64 =
                        // 67.
                        if ((Value2 & 128) == 128)
                            Self.CertType = Self.CertType | 1;

                        if ((Value2 & 64) == 64)
                            Self.CertType = Self.CertType | 2;

                        if ((Value2 & 32) == 32)
                            Self.CertType = Self.CertType | 4;

                        if ((Value2 & 16) == 16)
                            Self.CertType = Self.CertType | 8;

                        if ((Value2 & 4) == 4)
                            Self.CertType = Self.CertType | 16;

                        if ((Value2 & 2) == 2)
                            Self.CertType = Self.CertType | 32;

                        if ((Value2 & 1) == 1)
                            Self.CertType = Self.CertType | 64;
                    }
                    else
                        Self.RaiseInvalidExtensionError();
                    return;
                }

                Self.RaiseInvalidExtensionError();
            }
            finally
            {
                object TempObj = TempTag1;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                TempTag1 = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
            }

        }

        public int CertType
        {
            get
            {
                return FCertType;
            }
            set
            {
                FCertType = value;
            }
        }
	}

    /// <summary>
    /// An extension whose value is one ASN.1 string; the concrete subclass decides the OID through
    /// GetOID.
    /// </summary>
    [ComVisible(true)]	
	public class TElNetscapeString: TElCustomExtension
	{
        protected internal string FContent;

        protected internal override void Clear()
        {
            base.Clear();
            SBUtils.__Global.SetLength(ref FContent, 0);
        }

        /// <summary>
        /// Content changes only when the buffer holds exactly one primitive IA5String,
        /// VisibleString or PrintableString. A buffer that decodes to any other shape returns
        /// without calling RaiseInvalidExtensionError; only a buffer that fails to decode reaches
        /// it.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            TElNetscapeString Self = this;
            SBASN1Tree.TElASN1ConstrainedTag TempTag1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try 
            {
                if (TempTag1.LoadFromBuffer(Value))
                {
                    if ((TempTag1.Count == 1) && (!TempTag1.GetField(0).IsConstrained))
                    {
                        byte TagId = TempTag1.GetField(0).TagId;
                        if (TagId == SBASN1.__Global.SB_ASN1_IA5STRING || TagId == SBASN1.__Global.SB_ASN1_VISIBLESTRING || TagId == SBASN1.__Global.SB_ASN1_PRINTABLESTRING)
                            Self.FContent = SBASN1Tree.__Global.ASN1ReadString(((SBASN1Tree.TElASN1SimpleTag)TempTag1.GetField(0)).Content, TagId);
                    }
                    return;
                }

                Self.RaiseInvalidExtensionError();
            }
            finally
            {
                object TempObj = TempTag1;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                TempTag1 = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
            }

        }

        /// <summary>
        /// Chooses the OID by runtime type. The listed classes are siblings, so the order of the
        /// tests does not matter, and a plain TElNetscapeString matches none and returns an empty
        /// array.
        /// </summary>
        protected internal override byte[] GetOID()
        {
            byte[] Result = SBUtils.__Global.EmptyArray();
            if (this is TElNetscapeBaseURL)
                Result = (byte[])SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_BASE_URL;
            else if (this is TElNetscapeRevokeURL)
                Result = (byte[])SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_REVOKE_URL;
            else if (this is TElNetscapeCARevokeURL)
                Result = (byte[])SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_CA_REVOKE_URL;
            else if (this is TElNetscapeRenewalURL)
                Result = (byte[])SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_RENEWAL_URL;
            else if (this is TElNetscapeCAPolicy)
                Result = (byte[])SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_CA_POLICY;
            else if (this is TElNetscapeServerName)
                Result = (byte[])SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_SERVER_NAME;
            else if (this is TElNetscapeComment)
                Result = (byte[])SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_COMMENT;
            else if (this is TElCommonName)
                Result = (byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME;
            return Result;
        }

        public string Content
        {
            get
            {
                return FContent;
            }
            set
            {
                FContent = value;
            }
        }
	}

    /// <summary>
    /// The only accepted value is the NULL encoding produced by WriteNULL; any other bytes go to
    /// RaiseInvalidExtensionError.
    /// </summary>
    [ComVisible(true)]	
	public class TElOCSPNoCheckExtension: TElCustomExtension
	{
        /// <summary>
        /// Reference encoding built once in the constructor and compared against each new value.
        /// </summary>
        protected internal byte[] FNull;

        protected internal override void Clear()
        {
            base.Clear();
        }

        protected internal override void SetValue(byte[] Value)
        {
            TElOCSPNoCheckExtension Self = this;
            base.SetValue(Value);
            if (SBUtils.__Global.CompareArrays(Value, FNull) != 0)
                Self.RaiseInvalidExtensionError();
        }

        protected internal override byte[] GetOID()
        {
            return (byte[])SBX509Ext.__Global.SB_CERT_OID_OCSP_NO_CHECK;
        }

        public TElOCSPNoCheckExtension() : base()
        {
            FNull = (byte[])SBASN1.__Global.WriteNULL();
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FNull);
            base.Destroy();
        }
	}

    /// <summary>
    /// These empty subclasses carry no code of their own; each differs only in the OID that
    /// TElNetscapeString.GetOID returns for its type.
    /// </summary>
    [ComVisible(true)]	
	public class TElNetscapeBaseURL: TElNetscapeString
	{
	}

    [ComVisible(true)]	
	public class TElNetscapeRevokeURL: TElNetscapeString
	{
	}

    [ComVisible(true)]	
	public class TElNetscapeCARevokeURL: TElNetscapeString
	{
	}

    [ComVisible(true)]	
	public class TElNetscapeRenewalURL: TElNetscapeString
	{
	}

    [ComVisible(true)]	
	public class TElNetscapeCAPolicy: TElNetscapeString
	{
	}

    [ComVisible(true)]	
	public class TElNetscapeServerName: TElNetscapeString
	{
	}

    [ComVisible(true)]	
	public class TElNetscapeComment: TElNetscapeString
	{
	}

    [ComVisible(true)]	
	public class TElCommonName: TElNetscapeString
	{
	}

    /// <summary>
    /// A plain holder for an organization, notice numbers and explicit text, with no encoding or
    /// parsing of its own.
    /// </summary>
    [ComVisible(true)]	
	public class TElUserNotice: MarshalByRefObject, IDisposable, IElDisposalTarget
	{
        protected internal string FOrganization;

        protected internal int[] FNoticeNumbers;

        protected internal string FExplicitText;

        protected internal int GetNoticeNumbersCount()
        {
            return FNoticeNumbers != null ? FNoticeNumbers.Length : 0;
        }

        /// <summary>
        /// Resizes the array to Value entries; the indexer accepts only indices below this count.
        /// </summary>
        protected internal void SetNoticeNumbersCount(int Value)
        {
            SBUtils.__Global.SetLength(ref FNoticeNumbers, Value);
        }

        /// <summary>
        /// Only the upper bound is checked. A negative Index passes the check, and the array access
        /// then throws IndexOutOfRangeException.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public int GetNoticeNumbers(int Index)
        {
            int Result = default(int);
            if (Index >= GetNoticeNumbersCount())
                throw new EElCertificateError("List index out of bounds");

            Result = FNoticeNumbers[Index];
            return Result;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void SetNoticeNumbers(int Index, int Value)
        {
            if (Index >= GetNoticeNumbersCount())
                throw new EElCertificateError("List index out of bounds");

            FNoticeNumbers[Index] = Value;
        }

        /// <summary>
        /// Dispose passes this object to the helper instead of calling Destroy itself.
        /// </summary>
        protected internal SBUtils.TElDisposalHelper FDisposalHelper;

        public TElUserNotice() : base()
        {
            FDisposalHelper = new SBUtils.TElDisposalHelper();
        }

        /// <summary>
        /// Releases the two strings and the notice number array; this class has no base Destroy to
        /// chain to.
        /// </summary>
        public virtual void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FOrganization);
            SBUtils.__Global.ReleaseArray(ref FNoticeNumbers);
            SBUtils.__Global.ReleaseString(ref FExplicitText);
        }

        public void Dispose()
        {
            FDisposalHelper.DisposeOfMe(this, true);
        }

        public string Organization
        {
            get
            {
                return FOrganization;
            }
            set
            {
                FOrganization = value;
            }
        }

        /// <summary>
        /// Exposed under the name NoticeNumbers, and both directions go through the bounds-checked
        /// accessors.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("NoticeNumbers")]
        public int this[int Index]
        {
            get
            {
                TElUserNotice Self = this;
                return Self.GetNoticeNumbers(Index);
            }
            set
            {
                TElUserNotice Self = this;
                Self.SetNoticeNumbers(Index,value);
            }
        }

        public int NoticeNumbersCount
        {
            get
            {
                TElUserNotice Self = this;
                return Self.GetNoticeNumbersCount();
            }
            set
            {
                TElUserNotice Self = this;
                Self.SetNoticeNumbersCount(value);
            }
        }

        public string ExplicitText
        {
            get
            {
                return FExplicitText;
            }
            set
            {
                FExplicitText = value;
            }
        }
	}

    /// <summary>
    /// Pairs a CPS URI with a user notice. It owns the notice, which is created in the constructor
    /// and freed in Destroy, and exposes it read-only so callers fill it in place.
    /// </summary>
    [ComVisible(true)]	
	public class TElSinglePolicyQualifier: TSBDisposableBase
	{
        protected internal string FCPSURI;

        protected internal TElUserNotice FUserNotice;

        public TElSinglePolicyQualifier() : base()
        {
            FUserNotice = new TElUserNotice();
        }

        public override void Destroy()
        {
            object TempObj = FUserNotice;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FUserNotice = (TElUserNotice)TempObj;
            SBUtils.__Global.ReleaseString(ref FCPSURI);
            base.Destroy();
        }

        public string CPSURI
        {
            get
            {
                return FCPSURI;
            }
            set
            {
                FCPSURI = value;
            }
        }

        public TElUserNotice UserNotice
        {
            get
            {
                return FUserNotice;
            }
        }
	}
}
