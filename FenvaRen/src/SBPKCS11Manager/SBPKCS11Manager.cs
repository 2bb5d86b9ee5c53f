/*
 * Mirrors PKCS#11 token objects as managed classes. Each object keeps its object handle and the
 * owning manager, whose module and session are used for every attribute query. LoadProperties on
 * the base class reads the object size and the common attributes. Each subclass override calls the
 * base first and then reads its own attributes, so a key object passes through base, key and
 * specific levels in that order. The Read*Attribute helpers keep a default value when the token
 * reports error code 18 and let every other PKCS#11 error propagate. TElPKCS11ConsumerManager
 * forwards slot and session callbacks to the owning manager.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using SBUtils;
using SBX509;
using SBPKCS11;
using SBPKCS11Base;
using SBPublicKeyCrypto;
using SBTypes;
using SBConstants;
using SBASN1;
using SBASN1Tree;

namespace SBPKCS11Manager
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class TElPKCS11ManagerObject : TSBDisposableBase
    {

        /// <summary>
        /// This handle is passed with the owner's session handle to C_GetObjectSize and to every
        /// attribute read.
        /// </summary>
        protected internal uint FHandle;

        /// <summary>
        /// Holds the size reported by C_GetObjectSize, or UInt32.MaxValue when that query raised a
        /// PKCS#11 error.
        /// </summary>
        protected internal uint FHwSize = 0;


        /// <summary>
        /// Starts as an empty array, and ReadBinaryAttribute also leaves it empty when the ID
        /// attribute is absent, so it is not null after loading.
        /// </summary>
        protected internal byte[] FID = SBUtils.__Global.EmptyArray();


        protected internal string FLabel_ = "";

        protected internal bool FModifiable;

        protected internal bool FPrivate_;

        protected internal bool FToken;

        /// <summary>
        /// Set only by the constructor, which rejects null. LoadProperties relies on this through
        /// FOwner.FModule and FOwner.FSession.
        /// </summary>
        protected internal TElPKCS11Manager FOwner = null;

        [System.Security.SecuritySafeCritical]
        protected internal virtual void LoadProperties()
        {
            try
            {
                // A failed size query does not stop loading. The size becomes UInt32.MaxValue, and
                // only error code 130 is rethrown, which stops before any attribute is read.
                SBPKCS11Base.__Global.PKCS11CheckError(FOwner.FModule.HLib, 23, SBPKCS11Base.__Global.C_GetObjectSize(FOwner.FModule.HLib, FOwner.FSession.Handle, FHandle, ref FHwSize));
            }
            catch (SBPKCS11Base.EElPKCS11Error E)
            {
                FHwSize = UInt32.MaxValue;
                if (E.ErrorCode == 130)
                {
                    throw;
                }
            }
            // The common attributes are read after the size, with these defaults: empty ID, empty
            // label, modifiable true, private false and token false.
            ReadBinaryAttribute((uint)(CKA.CKA_ID), out FID);

            ReadStringAttribute((uint)(CKA.CKA_LABEL), "", out FLabel_);

            ReadBoolAttribute((uint)(CKA.CKA_MODIFIABLE), true, out FModifiable);
            ReadBoolAttribute((uint)(CKA.CKA_PRIVATE), false, out FPrivate_);
            ReadBoolAttribute((uint)(CKA.CKA_TOKEN), false, out FToken);
        }

        [System.Security.SecuritySafeCritical]
        protected internal bool ReadStringAttribute(uint AttributeType, string DefValue, out string Value)
        {
            byte[] V = null;
            bool _31_result = false;
            // The default is assigned before the query, so it remains in place when the attribute
            // is reported absent.
            Value = DefValue;
            try
            {
                V = FOwner.GetObjectAttribute(FOwner.FSession.Handle, FHandle, AttributeType);
                // The raw attribute bytes are decoded as UTF-8. An empty value gives an empty
                // string and still counts as a successful read.
                Value = System.Text.UTF8Encoding.UTF8.GetString(V, 0, SBUtils.__Global.Length(V));
                _31_result = true;
            }
            catch (SBPKCS11Base.EElPKCS11Error E)
            {
                // Only error code 18 is absorbed, and it makes the method return false with the
                // default kept. Any other PKCS#11 error leaves the method before V is released.
                if (E.ErrorCode != 18)
                {
                    throw;
                }
            }
            SBUtils.__Global.ReleaseArray(ref V);
            return _31_result;
        }

        [System.Security.SecuritySafeCritical]
        protected internal bool ReadBinaryAttribute(uint AttributeType, out byte[] Value)
        {
            bool _26_result = false;
            // An absent attribute yields an empty array rather than null, and the return value is
            // false.
            Value = SBUtils.__Global.EmptyArray();
            try
            {
                Value = FOwner.GetObjectAttribute(FOwner.FSession.Handle, FHandle, AttributeType);
                _26_result = true;
            }
            catch (SBPKCS11Base.EElPKCS11Error E)
            {
                if (E.ErrorCode != 18)
                {
                    throw;
                }
            }
            return _26_result;
        }

        [System.Security.SecuritySafeCritical]
        protected internal bool ReadBoolAttribute(uint AttributeType, bool DefValue, out bool Value)
        {
            byte[] V = null;
            bool _24_result = false;
            Value = DefValue;
            try
            {
                try
                {
                    V = FOwner.GetObjectAttribute(FOwner.FSession.Handle, FHandle, AttributeType);
                    // The value is accepted only when it is exactly one byte, and any nonzero byte
                    // means true. {0x01} gives true and {0x00} gives false. A two-byte or empty
                    // value keeps the default and returns false.
                    if (SBUtils.__Global.Length(V) == 1)
                    {
                        Value = V[0] != ((byte)(0));
                        _24_result = true;
                    }
                }
                catch (SBPKCS11Base.EElPKCS11Error E)
                {
                    if (E.ErrorCode != 18)
                    {
                        throw;
                    }
                }
            }
            finally
            {
                // The finally block releases V on every path, including rethrown errors.
                SBUtils.__Global.ReleaseArray(ref V);
            }
            return _24_result;
        }

        /// <summary>
        /// Rejects a null owner at construction, so every later attribute read has a manager to
        /// query.
        /// </summary>
        public TElPKCS11ManagerObject(TElPKCS11Manager Owner) : base()
        {
            if (Owner == null)
            {
                throw new SBPKCS11Base.EElPKCS11Error("An owning ElPKCS11Manager for the object must be specified");
            }
            FOwner = Owner;
        }

        /// <summary>
        /// Releases the ID array before the base class tears down the object.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FID);
            base.Destroy();
        }

        public uint Handle
        {
            get
            {
                return FHandle;
            }
        }

        /// <summary>
        /// UInt32.MaxValue here means the size query failed.
        /// </summary>
        public uint HWSize
        {
            get
            {
                return FHwSize;
            }
        }

        public byte[] ID
        {
            get
            {
                return FID;
            }
        }

        /// <summary>
        /// The setter changes only this cached value; nothing in it writes to the token. The same
        /// holds for Modifiable, Private_ and Token.
        /// </summary>
        public string Label_
        {
            get
            {
                return FLabel_;
            }
            set
            {
                FLabel_ = value;
            }
        }

        public bool Modifiable
        {
            get
            {
                return FModifiable;
            }
            set
            {
                FModifiable = value;
            }
        }

        public bool Private_
        {
            get
            {
                return FPrivate_;
            }
            set
            {
                FPrivate_ = value;
            }
        }

        public bool Token
        {
            get
            {
                return FToken;
            }
            set
            {
                FToken = value;
            }
        }
    }

    /// <summary>
    /// A data object: after the common attributes, it reads the application string, object ID bytes
    /// and value bytes.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKCS11ManagerDataObject : TElPKCS11ManagerObject
    {

        protected internal string FApplication;

        protected internal byte[] FOID;


        protected internal byte[] FValue;

        /// <summary>
        /// The application defaults to an empty string, and the two byte fields default to empty
        /// arrays when their attributes are absent.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override void LoadProperties()
        {
            base.LoadProperties();
            ReadStringAttribute((uint)(CKA.CKA_APPLICATION), "", out FApplication);

            ReadBinaryAttribute((uint)(CKA.CKA_OBJECT_ID), out FOID);

            ReadBinaryAttribute((uint)(CKA.CKA_VALUE), out FValue);
        }

        /// <summary>
        /// The OID and Value setters go through CloneArray instead of storing the caller's
        /// reference directly.
        /// </summary>
        protected internal void SetOID(byte[] V)
        {
            FOID = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetValue(byte[] V)
        {
            FValue = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// Releases both byte fields, then lets the base release the ID.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArrays(ref FOID, ref FValue);
            base.Destroy();
        }

        public string Application
        {
            get
            {
                return FApplication;
            }
            set
            {
                FApplication = value;
            }
        }

        public byte[] OID
        {
            get
            {
                return FOID;
            }
            set
            {
                SetOID(value);
            }
        }

        public byte[] Value
        {
            get
            {
                return FValue;
            }
            set
            {
                SetValue(value);
            }
        }

        public TElPKCS11ManagerDataObject(TElPKCS11Manager Owner) : base(Owner)
        {
        }
    }

    /// <summary>
    /// A certificate object: which attributes are read depends on the certificate type found in
    /// CKA_CERTIFICATE_TYPE.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKCS11ManagerCertificateObject : TElPKCS11ManagerObject
    {



        /// <summary>
        /// These three attribute-certificate fields are filled only for the pctAttribute type.
        /// </summary>
        protected internal byte[] FACAttrTypes;


        protected internal byte[] FACIssuer;


        protected internal byte[] FACOwner;

        protected internal TElPKCS11CertificateCategory FCategory;

        protected internal TElPKCS11CertificateType FCertificateType;


        protected internal byte[] FIssuer;


        protected internal byte[] FSerialNumber;


        protected internal byte[] FSubject;

        protected internal bool FTrusted;

        protected internal string FURL;

        protected internal DateTime FValidFrom;

        protected internal DateTime FValidTo;


        protected internal byte[] FValue;

        [System.Security.SecuritySafeCritical]
        protected internal override void LoadProperties()
        {

            base.LoadProperties();
            
            uint certType;
            // An absent type attribute gives 0. Any value not listed in the switch leaves
            // FCertificateType as it was before this load.
            ReadIntAttribute((uint)(CKA.CKA_CERTIFICATE_TYPE), 0, out certType);
            switch (certType)
            {
                case (uint)(CKC.CKC_X_509):
                    FCertificateType = TElPKCS11CertificateType.pctX509;
                    break;
                case (uint)(CKC.CKC_X_509_ATTR_CERT):
                    FCertificateType = TElPKCS11CertificateType.pctAttribute;
                    break;
                case (uint)(CKC.CKC_WTLS):
                    FCertificateType = TElPKCS11CertificateType.pctWTLS;
                    break;
                // The raw value 0x80000000 is mapped to pctVendorDefined.
                case 0x80000000:
                    FCertificateType = TElPKCS11CertificateType.pctVendorDefined;
                    break;
            }

            uint category;
            ReadIntAttribute((uint)(CKA.CKA_CERTIFICATE_CATEGORY), 0, out category);
            // The integer is cast to the enum without a range check, so an unknown category number
            // is stored as it stands.
            FCategory = (TElPKCS11CertificateCategory)(category);

            ReadBoolAttribute((uint)(CKA.CKA_TRUSTED), false, out FTrusted);

            // The start and end dates go through ReadDateAttribute, whose decoding and default are
            // defined elsewhere in the class.
            ReadDateAttribute((uint)(CKA.CKA_START_DATE), out FValidFrom);

            ReadDateAttribute((uint)(CKA.CKA_END_DATE), out FValidTo);
            
            // These fields are reset to empty before the type-specific reads, so a type that skips
            // an attribute ends up with an empty value instead of a stale or null one.
            FSubject = SBUtils.__Global.EmptyArray();
            FIssuer = SBUtils.__Global.EmptyArray();
            FValue = SBUtils.__Global.EmptyArray();
            FSerialNumber = SBUtils.__Global.EmptyArray();
            FURL = "";
            // X.509 and WTLS certificates share the subject, issuer, value and URL reads.
            if ((FCertificateType == TElPKCS11CertificateType.pctX509) || (FCertificateType == TElPKCS11CertificateType.pctWTLS))
            {
                ReadBinaryAttribute((uint)(CKA.CKA_SUBJECT), out FSubject);
                ReadBinaryAttribute((uint)(CKA.CKA_ISSUER), out FIssuer);
                ReadBinaryAttribute((uint)(CKA.CKA_VALUE), out FValue);

                // Attribute 137 is read as the URL string, empty if absent.
                ReadStringAttribute(137, "", out FURL);
            }
            // The serial number applies to both X.509 and attribute certificate types, unlike the
            // subject, issuer and value group above.
            if ((FCertificateType == TElPKCS11CertificateType.pctX509) || (FCertificateType == TElPKCS11CertificateType.pctAttribute))
            {
                ReadBinaryAttribute((uint)(CKA.CKA_SERIAL_NUMBER), out FSerialNumber);
            }
            // The value, AC owner, issuer and attribute types are read for the attribute certificate
            // type. For other types the AC fields are left untouched, so they may still be null.
            if (FCertificateType == TElPKCS11CertificateType.pctAttribute)
            {
                ReadBinaryAttribute((uint)(CKA.CKA_VALUE), out FValue);
                ReadBinaryAttribute((uint)(CKA.CKA_OWNER), out FACOwner);
                ReadBinaryAttribute((uint)(CKA.CKA_AC_ISSUER), out FACIssuer);
                ReadBinaryAttribute((uint)(CKA.CKA_ATTR_TYPES), out FACAttrTypes);
            }
        }

        /// <summary>
        /// Each setter stores the result of CloneArray rather than the caller's array reference.
        /// </summary>
        protected internal void SetACAttrTypes(byte[] V)
        {
            FACAttrTypes = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetACIssuer(byte[] V)
        {
            FACIssuer = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetACOwner(byte[] V)
        {
            FACOwner = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetIssuer(byte[] V)
        {
            FIssuer = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetSerialNumber(byte[] V)
        {
            FSerialNumber = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetSubject(byte[] V)
        {
            FSubject = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetValue(byte[] V)
        {
            FValue = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// Releases every byte field, including AC fields that may never have been filled, and then
        /// the base ID.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArrays(ref FACAttrTypes, ref FACIssuer, ref FACOwner, ref FIssuer, ref FSerialNumber, ref FSubject, ref FValue);
            base.Destroy();
        }

        public byte[] ACAttrTypes
        {
            get
            {
                return FACAttrTypes;
            }
            set
            {
                SetACAttrTypes(value);
            }
        }

        public byte[] ACIssuer
        {
            get
            {
                return FACIssuer;
            }
            set
            {
                SetACIssuer(value);
            }
        }

        public byte[] ACOwner
        {
            get
            {
                return FACOwner;
            }
            set
            {
                SetACOwner(value);
            }
        }

        public TElPKCS11CertificateCategory Category
        {
            get
            {
                return FCategory;
            }
            set
            {
                FCategory = value;
            }
        }

        /// <summary>
        /// Changing the type does not reread any attributes. LoadProperties decides which fields to
        /// read only from the token's type attribute.
        /// </summary>
        public TElPKCS11CertificateType CertificateType
        {
            get
            {
                return FCertificateType;
            }
            set
            {
                FCertificateType = value;
            }
        }

        public byte[] Issuer
        {
            get
            {
                return FIssuer;
            }
            set
            {
                SetIssuer(value);
            }
        }

        public byte[] SerialNumber
        {
            get
            {
                return FSerialNumber;
            }
            set
            {
                SetSerialNumber(value);
            }
        }

        public byte[] Subject
        {
            get
            {
                return FSubject;
            }
            set
            {
                SetSubject(value);
            }
        }

        public bool Trusted
        {
            get
            {
                return FTrusted;
            }
            set
            {
                FTrusted = value;
            }
        }

        public DateTime ValidFrom
        {
            get
            {
                return FValidFrom;
            }
            set
            {
                FValidFrom = value;
            }
        }

        public DateTime ValidTo
        {
            get
            {
                return FValidTo;
            }
            set
            {
                FValidTo = value;
            }
        }

        public string URL
        {
            get
            {
                return FURL;
            }
            set
            {
                FURL = value;
            }
        }

        public byte[] Value
        {
            get
            {
                return FValue;
            }
            set
            {
                SetValue(value);
            }
        }

        public TElPKCS11ManagerCertificateObject(TElPKCS11Manager Owner) : base(Owner)
        {
        }
    }
    /// <summary>
    /// Common base for keys: it adds the start and end dates to the shared attributes.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKCS11ManagerKeyObject : TElPKCS11ManagerObject
    {

        protected internal DateTime FValidFrom;

        protected internal DateTime FValidTo;

        /// <summary>
        /// The base attributes are read first, then the dates, so a subclass calling this one gets
        /// all three layers in order.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override void LoadProperties()
        {

            base.LoadProperties();
            ReadDateAttribute((uint)(CKA.CKA_START_DATE), out FValidFrom);

            ReadDateAttribute((uint)(CKA.CKA_END_DATE), out FValidTo);
        }

        public DateTime ValidFrom
        {
            get
            {
                return FValidFrom;
            }
            set
            {
                FValidFrom = value;
            }
        }

        public DateTime ValidTo
        {
            get
            {
                return FValidTo;
            }
            set
            {
                FValidTo = value;
            }
        }

        public TElPKCS11ManagerKeyObject(TElPKCS11Manager Owner) : base(Owner)
        {
        }
    }

    /// <summary>
    /// A public key object: the usage flags all default to false when absent, and the subject
    /// defaults to an empty array.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKCS11ManagerPublicKeyObject : TElPKCS11ManagerKeyObject
    {

        protected internal bool FEncrypt;

        protected internal byte[] FSubject;

        protected internal bool FTrusted;

        protected internal bool FVerify;

        protected internal bool FVerifyRecover;

        protected internal bool FWrap;

        /// <summary>
        /// Runs after the key-level dates have been loaded.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override void LoadProperties()
        {

            base.LoadProperties();
            ReadBoolAttribute((uint)(CKA.CKA_ENCRYPT), false, out FEncrypt);
            ReadBinaryAttribute((uint)(CKA.CKA_SUBJECT), out FSubject);
            ReadBoolAttribute((uint)(CKA.CKA_TRUSTED), false, out FTrusted);
            ReadBoolAttribute((uint)(CKA.CKA_VERIFY), false, out FVerify);
            ReadBoolAttribute((uint)(CKA.CKA_VERIFY_RECOVER), false, out FVerifyRecover);
            ReadBoolAttribute((uint)(CKA.CKA_WRAP), false, out FWrap);
        }

        protected internal void SetSubject(byte[] V)
        {
            FSubject = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// Releases the subject, then chains to the base to release the ID.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FSubject);
            base.Destroy();
        }

        public bool Encrypt
        {
            get
            {
                return FEncrypt;
            }
            set
            {
                FEncrypt = value;
            }
        }

        public byte[] Subject
        {
            get
            {
                return FSubject;
            }
            set
            {
                SetSubject(value);
            }
        }

        public bool Trusted
        {
            get
            {
                return FTrusted;
            }
            set
            {
                FTrusted = value;
            }
        }

        public bool Verify
        {
            get
            {
                return FVerify;
            }
            set
            {
                FVerify = value;
            }
        }

        public bool VerifyRecover
        {
            get
            {
                return FVerifyRecover;
            }
            set
            {
                FVerifyRecover = value;
            }
        }

        public bool Wrap
        {
            get
            {
                return FWrap;
            }
            set
            {
                FWrap = value;
            }
        }

        public TElPKCS11ManagerPublicKeyObject(TElPKCS11Manager Owner) : base(Owner)
        {
        }
    }

    /// <summary>
    /// A private key object: it reads the authentication, decrypt, extractable, sensitive, sign,
    /// sign-recover and unwrap flags, plus the subject.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKCS11ManagerPrivateKeyObject : TElPKCS11ManagerKeyObject
    {

        protected internal bool FAlwaysAuthenticate;

        protected internal bool FDecrypt;

        protected internal bool FExtractable;

        protected internal bool FSensitive;

        protected internal bool FSign;

        protected internal bool FSignRecover;

        protected internal byte[] FSubject;

        protected internal bool FUnwrap;

        /// <summary>
        /// Each flag defaults to false when the token reports the attribute absent. Other PKCS#11
        /// errors stop the load partway, leaving earlier fields already set.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override void LoadProperties()
        {

            base.LoadProperties();
            
            ReadBoolAttribute((uint)(CKA.CKA_ALWAYS_AUTHENTICATE), false, out FAlwaysAuthenticate);
            
            ReadBoolAttribute((uint)(CKA.CKA_DECRYPT), false, out FDecrypt);
            
            ReadBoolAttribute((uint)(CKA.CKA_EXTRACTABLE), false, out FExtractable);
            
            ReadBoolAttribute((uint)(CKA.CKA_SENSITIVE), false, out FSensitive);
            
            ReadBoolAttribute((uint)(CKA.CKA_SIGN), false, out FSign);
            
            ReadBoolAttribute((uint)(CKA.CKA_SIGN_RECOVER), false, out FSignRecover);

            ReadBinaryAttribute((uint)(CKA.CKA_SUBJECT), out FSubject);
            
            ReadBoolAttribute((uint)(CKA.CKA_UNWRAP), false, out FUnwrap);
        }

        protected internal void SetSubject(byte[] V)
        {
            FSubject = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// Releases the subject, then chains to the base to release the ID.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FSubject);
            base.Destroy();
        }

        public bool AlwaysAuthenticate
        {
            get
            {
                return FAlwaysAuthenticate;
            }
            set
            {
                FAlwaysAuthenticate = value;
            }
        }

        public bool Decrypt
        {
            get
            {
                return FDecrypt;
            }
            set
            {
                FDecrypt = value;
            }
        }

        public bool Extractable
        {
            get
            {
                return FExtractable;
            }
            set
            {
                FExtractable = value;
            }
        }

        public bool Sensitive
        {
            get
            {
                return FSensitive;
            }
            set
            {
                FSensitive = value;
            }
        }

        public bool Sign
        {
            get
            {
                return FSign;
            }
            set
            {
                FSign = value;
            }
        }

        public bool SignRecover
        {
            get
            {
                return FSignRecover;
            }
            set
            {
                FSignRecover = value;
            }
        }

        public byte[] Subject
        {
            get
            {
                return FSubject;
            }
            set
            {
                SetSubject(value);
            }
        }

        public bool Unwrap
        {
            get
            {
                return FUnwrap;
            }
            set
            {
                FUnwrap = value;
            }
        }

        public TElPKCS11ManagerPrivateKeyObject(TElPKCS11Manager Owner) : base(Owner)
        {
        }
    }

    /// <summary>
    /// A secret key object: it reads eight usage flags and has no subject field, so it adds no byte
    /// arrays for Destroy to release.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKCS11ManagerSecretKeyObject : TElPKCS11ManagerKeyObject
    {
        protected internal bool FDecrypt;


        protected internal bool FEncrypt;


        protected internal bool FExtractable;

        protected internal bool FSensitive;


        protected internal bool FSign;


        protected internal bool FUnwrap;


        protected internal bool FVerify;

        protected internal bool FWrap;

        /// <summary>
        /// The order of the flag reads has no dependencies among them. Each absent attribute leaves
        /// false.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override void LoadProperties()
        {

                base.LoadProperties();
                ReadBoolAttribute((uint)(CKA.CKA_DECRYPT), false, out FDecrypt);
                ReadBoolAttribute((uint)(CKA.CKA_ENCRYPT), false, out FEncrypt);
                ReadBoolAttribute((uint)(CKA.CKA_EXTRACTABLE), false, out FExtractable);
                ReadBoolAttribute((uint)(CKA.CKA_SENSITIVE), false, out FSensitive);
                ReadBoolAttribute((uint)(CKA.CKA_SIGN), false, out FSign);
                ReadBoolAttribute((uint)(CKA.CKA_WRAP), false, out FWrap);
                ReadBoolAttribute((uint)(CKA.CKA_UNWRAP), false, out FUnwrap);
                ReadBoolAttribute((uint)(CKA.CKA_VERIFY), false, out FVerify);
            
        }


        public bool Decrypt
        {
            get
            {
                return FDecrypt;
            }
            set
            {
                FDecrypt = value;
            }
        }


        public bool Encrypt
        {
            get
            {
                return FEncrypt;
            }
            set
            {
                FEncrypt = value;
            }
        }


        public bool Extractable
        {
            get
            {
                return FExtractable;
            }
            set
            {
                FExtractable = value;
            }
        }


        public bool Sensitive
        {
            get
            {
                return FSensitive;
            }
            set
            {
                FSensitive = value;
            }
        }


        public bool Sign
        {
            get
            {
                return FSign;
            }
            set
            {
                FSign = value;
            }
        }


        public bool Unwrap
        {
            get
            {
                return FUnwrap;
            }
            set
            {
                FUnwrap = value;
            }
        }


        public bool Verify
        {
            get
            {
                return FVerify;
            }
            set
            {
                FVerify = value;
            }
        }


        public bool Wrap
        {
            get
            {
                return FWrap;
            }
            set
            {
                FWrap = value;
            }
        }


        public TElPKCS11ManagerSecretKeyObject(TElPKCS11Manager Owner) : base(Owner)
        {
        }

    }

	/// <summary>
	/// Receives slot and session callbacks from the PKCS#11 layer and forwards them to the owning
	/// manager. FOwner must be assigned before any callback arrives.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPKCS11ConsumerManager : TElPKCS11Consumer
	{
		protected internal TElPKCS11Manager FOwner = null;

		/// <summary>
		/// Clears the manager's object list before refreshing it, so the list is rebuilt from
		/// scratch rather than appended to.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override void RescanContents(TElPKCS11SessionInfo Session)
		{
			FOwner.ClearObjects();
			FOwner.RefreshObjects();
		}

		/// <summary>
		/// Updates are ignored here; only a rescan reloads the objects.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override void UpdateContents(TElPKCS11SessionInfo Session)
		{
		}

		/// <summary>
		/// Closing every session on the slot is handled by closing the manager's single session.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override void CloseAllSessions(TElPKCS11SlotInfo Slot)
		{
			FOwner.CloseSession();
		}

		/// <summary>
		/// The manager's result is passed back unchanged as the notification return code.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override uint HandleNotification(uint hSession, uint aEvent)
		{
			return FOwner.HandleNotification(hSession, aEvent);
		}

		/// <summary>
		/// Always returns an empty array as this consumer's identifier.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override byte[] GetUniqueID()
		{
			return SBUtils.__Global.EmptyArray();
		}
	}
}
