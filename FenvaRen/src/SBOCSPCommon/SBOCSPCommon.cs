/*
 * Defines OCSP status, reason and error constants. Helpers convert revocation reasons between
 * bit-flag and ordinal form and strip an ASN.1 integer's leading zero byte. TElOCSPClass is a base
 * component holding requestor and signing settings; it owns a TElGeneralName for the requestor,
 * created in the constructor and freed in Destroy, but only references the signing certificate
 * storage. EElOCSPParseError and EElOCSPError both derive directly from ESecureBlackboxError, so
 * catching one does not catch the other.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace SBOCSPCommon
{
using SBConstants;
using SBRDN;
using SBX509Ext;
using SBUtils;

[ComVisible(true)]
public class Unit : __Global
{
    public Unit()
    {
    }
}

[ComVisible(true)]
public class __Global
{
    /// <summary>
    /// The ose* values are sequential codes from 0 to 6, not bit flags, so they are compared for
    /// equality rather than combined.
    /// </summary>
    public const short oseSuccessful = 0;
    public const short oseMalformedRequest = 1;
    public const short oseInternalError = 2;
    public const short oseTryLater = 3;
    public const short oseUnused1 = 4;
    public const short oseSigRequired = 5;
    public const short oseUnauthorized = 6;
    /// <summary>
    /// The cs* and rit* values are likewise small ordinal codes, each group starting at zero.
    /// </summary>
    public const short csGood = 0;
    public const short csRevoked = 1;
    public const short csUnknown = 2;
    public const short ritName = 0;
    public const short ritKeyHash = 1;
    /// <summary>
    /// Each SB_OCSP_ERROR_* value equals ERROR_FACILITY_OCSP plus ERROR_OCSP_PROTOCOL_ERROR_FLAG
    /// plus an offset from 1 to 10. Since 77824 + 2048 = 79872, SB_OCSP_ERROR_WRONG_DATA is 79872 +
    /// 3 = 79875; a new code keeps this layout only with an unused offset.
    /// </summary>
    public const int ERROR_FACILITY_OCSP = 77824;
    public const int ERROR_OCSP_PROTOCOL_ERROR_FLAG = 2048/* $00000800 */;
    public const int SB_OCSP_ERROR_NO_CERTIFICATES = 79873/* (ERROR_OCSP + 1) */;
    public const int SB_OCSP_ERROR_NO_ISSUER_CERTIFICATES = 79874/* (ERROR_OCSP + 2) */;
    public const int SB_OCSP_ERROR_WRONG_DATA = 79875/* (ERROR_OCSP + 3) */;
    public const int SB_OCSP_ERROR_NO_EVENT_HANDLER = 79876/* (ERROR_OCSP + 4) */;
    public const int SB_OCSP_ERROR_NO_PARAMETERS = 79877/* (ERROR_OCSP + 5) */;
    public const int SB_OCSP_ERROR_NO_REPLY = 79878/* (ERROR_OCSP + 6) */;
    public const int SB_OCSP_ERROR_WRONG_SIGNATURE = 79879/* (ERROR_OCSP + 7) */;
    public const int SB_OCSP_ERROR_UNSUPPORTED_ALGORITHM = 79880/* (ERROR_OCSP + 8) */;
    public const int SB_OCSP_ERROR_INVALID_RESPONSE = 79881/* (ERROR_OCSP + 9) */;
    public const int SB_OCSP_ERROR_WRONG_HTTP_REPLY = 79882/* (ERROR_OCSP + 10) */;
    /// <summary>
    /// StrToOID converts these OIDs once, when the type is initialized. SB_OCSP_OID_OCSP_RESPONSE
    /// and SB_OID_OCSP_RESPONSE come from the same string and so hold equal contents; the
    /// BASIC_RESPONSE and NONCE OIDs extend that string with .1 and .2.
    /// </summary>
    public static readonly SBConstants.TByteArrayConst SB_OCSP_OID_BASIC_RESPONSE = SBStrUtils.__Global.StrToOID("1.3.6.1.5.5.7.48.1.1");
    public static readonly SBConstants.TByteArrayConst SB_OCSP_OID_NONCE = SBStrUtils.__Global.StrToOID("1.3.6.1.5.5.7.48.1.2");
    public static readonly SBConstants.TByteArrayConst SB_OCSP_OID_OCSP_RESPONSE = SBStrUtils.__Global.StrToOID("1.3.6.1.5.5.7.48.1");
    public static readonly SBConstants.TByteArrayConst SB_OID_OCSP_RESPONSE = SBStrUtils.__Global.StrToOID("1.3.6.1.5.5.7.48.1");
    /// <summary>
    /// Converts a single-bit reason flag to its ordinal. For 1 through 64 and 256 through 1024 the
    /// result is the bit position: 16 is bit 4, so it returns 4. Bit 128 returns 0 rather than 7,
    /// and any other input also returns 0, including zero or a combination such as 3 (1 | 2).
    /// </summary>
    public static int ReasonFlagToEnum( int Value)
    {
        switch(Value)
        {
            case 1/* RFUnspecified */:
                return 0/* CRUnspecified */;
            case 2/* RFKeyCompromise */:
                return 1/* CRKeyCompromise */;
            case 4/* RFCACompromise */:
                return 2/* CRCACompromise */;
            case 8/* RFAffiliationChanged */:
                return 3/* CRAffiliationChanged */;
            case 16/* RFSuperseded */:
                return 4/* CRSuperseded */;
            case 32/* RFCessationOfOperation */:
                return 5/* CRCessationOfOperation */;
            case 64/* RFCertificateHold */:
                return 6/* CRCertificateHold */;
            case 128/* RFRemoveFromCRL */:
                return 0/* CRUnspecified */;
            case 256/* RFPrivilegeWithdrawn */:
                return 8/* CRPrivilegeWithdrawn */;
            case 512/* RFAACompromise */:
                return 9/* CRAACompromise */;
            case 1024/* RFNotPresent */:
                return 10/* CRNotPresent */;
        }
        return 0/* CRUnspecified */;
    }
    
    /// <summary>
    /// Reverses ReasonFlagToEnum: ordinals 0 to 6 and 8 to 10 become 1 shifted left by the ordinal,
    /// e.g. 4 gives 16. Ordinal 7, and any value outside 0 to 10, gives 1. The round trip is not
    /// exact for flag 128: it becomes 0, which maps back to 1.
    /// </summary>
    public static int EnumToReasonFlag( int Value)
    {
        switch(Value)
        {
            case 0/* crUnspecified */:
                return 1/* RFUnspecified */;
            case 1/* crKeyCompromise */:
                return 2/* RFKeyCompromise */;
            case 2/* crCACompromise */:
                return 4/* RFCACompromise */;
            case 3/* crAffiliationChanged */:
                return 8/* RFAffiliationChanged */;
            case 4/* crSuperseded */:
                return 16/* RFSuperseded */;
            case 5/* crCessationOfOperation */:
                return 32/* RFCessationOfOperation */;
            case 6/* crCertificateHold */:
                return 64/* RFCertificateHold */;
            case 7/* crRemoveFromCRL */:
                return 1/* RFUnspecified */;
            case 8/* crPrivilegeWithdrawn */:
                return 256/* RFPrivilegeWithdrawn */;
            case 9/* crAACompromise */:
                return 512/* RFAACompromise */;
            case 10/* crNotPresent */:
                return 1024/* RFNotPresent */;
        }
        return 1/* RFUnspecified */;
    }
    
    /// <summary>
    /// Drops one leading zero byte, the sign padding a positive ASN.1 integer carries when its top
    /// bit is set, so {0x00, 0x85} becomes {0x85}. Only the first byte is checked, so {0x00, 0x00,
    /// 0x05} becomes {0x00, 0x05}. A buffer that does not start with zero, including an empty or
    /// null one, goes through CloneArray instead.
    /// </summary>
    public static byte[] ReadAsnInteger( byte[] IntBuf)
    {
        byte[] Result = null;
        if (((IntBuf != null ? IntBuf.Length : 0) > 0) && (IntBuf[0] == 0))
        {
            SBUtils.Unit.SetLength(ref Result, (IntBuf != null ? IntBuf.Length : 0) - 1);
            // For the single byte {0x00} the target length is zero, so the copy is skipped and no
            // bytes are returned.
            if ((IntBuf != null ? IntBuf.Length : 0) > 1)
            {
                Array.Copy(IntBuf, 1, Result, 0, Result != null ? Result.Length : 0);
            }
        }
        else
        {
            Result = SBUtils.Unit.CloneArray(IntBuf);
        }

        return Result;
    }
}

/// <summary>
/// Every constructor passes its arguments unchanged to ESecureBlackboxError, so error codes and
/// Param1 to Param4 formatting are left to that base.
/// </summary>
[ComVisible(true)]
public class EElOCSPParseError : SBUtils.ESecureBlackboxError
{
    public EElOCSPParseError( string AMessage)
    : base(AMessage)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessage)
    : base(AErrorCode, AMessage)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  int ASupplErrorCode,  string AMessage)
    : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessage,  System.Exception InnerException)
    : base(AErrorCode, AMessage, InnerException)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessage,  bool AInsertErrorCodeToMessage)
    : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessageFormat,  string Param1)
    : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessageFormat,  int Param1)
    : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessageFormat,  string Param1,  int Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessageFormat,  int Param1,  string Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessageFormat,  string Param1,  string Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessageFormat,  string Param1,  int Param2,  int Param3)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2,  int Param3)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2,  int Param3,  int Param4)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  string Param1)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1,  int Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1,  string Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPParseError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  string Param1,  string Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
}

/// <summary>
/// ToolboxItem(false) keeps this class off the designer toolbox; it holds the requestor name, the
/// certificate-inclusion switch, the signing storage and the certificate-needed event.
/// </summary>
[ToolboxItem(false)]
[ComVisible(true)]
public class TElOCSPClass : SBUtils.TSBControlBase
{
    /// <summary>
    /// These fields are protected, so derived classes can read and change them directly without
    /// going through the properties below.
    /// </summary>
    protected bool FIncludeCertificates;
    protected TElGeneralName FRequestorName;
    protected SBCustomCertStorage.TElCustomCertStorage FSigningCertStorage;
    protected TSBOCSPCertificateNeededEvent FOnCertificateNeeded;
    
    protected void SetSigningCertStorage( SBCustomCertStorage.TElCustomCertStorage Value)
    {
        FSigningCertStorage = Value;
    }
    
    /// <summary>
    /// Creates the RequestorName instance that this object owns and frees in Destroy; the
    /// parameterless constructor chains here with a null Owner.
    /// </summary>
    public TElOCSPClass(TSBComponentBase Owner)
    {
        FRequestorName = new TElGeneralName();
    }
    
    public TElOCSPClass() : this(null)
    {
    }
    
    /// <summary>
    /// Frees the owned requestor name but only clears the signing storage reference, so the storage
    /// object stays alive for whoever assigned it; base.Destroy runs last.
    /// </summary>
    public override void Destroy()
    {
        object _TmpFRequestorName = FRequestorName;
        SBUtils.Unit.FreeAndNil(ref _TmpFRequestorName);
        FRequestorName = (TElGeneralName)_TmpFRequestorName;
        FSigningCertStorage = null;
        base.Destroy();
    }
    
    /// <summary>
    /// Read-only: callers change the requestor name by editing the returned object in place, and
    /// that instance stays the same until Destroy.
    /// </summary>
    public TElGeneralName RequestorName
    {
        get
        {
            return FRequestorName;
        }
    }
    
    public bool IncludeCertificates
    {
        get
        {
            return FIncludeCertificates;
        }

        set
        {
            FIncludeCertificates = value;
        }
    }
    
    public SBCustomCertStorage.TElCustomCertStorage SigningCertStorage
    {
        get
        {
            return FSigningCertStorage;
        }

        // The setter goes through SetSigningCertStorage, which only stores the reference and takes
        // no ownership of the storage.
        set
        {
            TElOCSPClass Self = this;
            Self.SetSigningCertStorage(value);
        }
    }
    
    public event TSBOCSPCertificateNeededEvent OnCertificateNeeded
    {
        // Handlers accumulate through Delegate.Combine, so a handler added twice runs twice until
        // it is removed twice.
        add
        {
            FOnCertificateNeeded = (TSBOCSPCertificateNeededEvent)Delegate.Combine(FOnCertificateNeeded, value);
        }

        remove
        {
            FOnCertificateNeeded = (TSBOCSPCertificateNeededEvent)Delegate.Remove(FOnCertificateNeeded, value);
        }
    }
}

/// <summary>
/// Sits beside EElOCSPParseError under ESecureBlackboxError rather than deriving from it; its
/// constructors forward their arguments unchanged to that base.
/// </summary>
[ComVisible(true)]
public class EElOCSPError : SBUtils.ESecureBlackboxError
{
    public EElOCSPError( string AMessage)
    : base(AMessage)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessage)
    : base(AErrorCode, AMessage)
    {
    }
    
    public EElOCSPError( int AErrorCode,  int ASupplErrorCode,  string AMessage)
    : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessage,  System.Exception InnerException)
    : base(AErrorCode, AMessage, InnerException)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessage,  bool AInsertErrorCodeToMessage)
    : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessageFormat,  string Param1)
    : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessageFormat,  int Param1)
    : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessageFormat,  string Param1,  int Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessageFormat,  int Param1,  string Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessageFormat,  string Param1,  string Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessageFormat,  string Param1,  int Param2,  int Param3)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2,  int Param3)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElOCSPError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2,  int Param3,  int Param4)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }
    
    public EElOCSPError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  string Param1)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElOCSPError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElOCSPError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1,  int Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1,  string Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElOCSPError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  string Param1,  string Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
}

}
