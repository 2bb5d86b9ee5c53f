/*
 * Holds flag constants for certificate lookup and an issuer test used in X.509 chain building,
 * plus two exception types for storage errors. IsIssuerCertificate first checks the names. The
 * subject certificate's issuer name and the candidate issuer's subject name must have the same
 * attribute count, and every issuer-name value must be found among the candidate's values for the
 * same OID. Only then, and only in strict mode, does it compare key identifiers. Unit inherits
 * CustomCertStorage, so its constants and static method can be reached through either class name.
 */
using System;
using System.Runtime.InteropServices;
namespace SBCustomCertStorage
{
using SBConstants;
using SBRDN;
using SBX509;
using SBUtils;
using SBStrUtils;
using SBX509Ext;
[ComVisible(true)]
public class Unit : CustomCertStorage
{
    public Unit()
    {
    }
}

/// <summary>
/// Has no fields or instance methods of its own; it groups the option constants and the static
/// IsIssuerCertificate.
/// </summary>
[ComVisible(true)]
public class CustomCertStorage
{
    internal const string SNoSignedData = "No signed data found";
    internal const string SUnableToMountStorage = "Unable to mount file storage";
    /// <summary>
    /// The lc* values are distinct powers of two, so several can be OR-ed into one mask: lcIssuer |
    /// lcSubject | lcSerialNumber is 1 + 2 + 1024 = 1027, and ANDing the mask with any one of them
    /// recovers that bit.
    /// </summary>
    public const short lcIssuer = 1;
    public const short lcSubject = 2;
    public const short lcValidity = 4;
    public const short lcPublicKeyAlgorithm = 8;
    public const short lcSignatureAlgorithm = 16;
    public const short lcPublicKeySize = 32;
    public const short lcAuthorityKeyIdentifier = 64;
    public const short lcSubjectKeyIdentifier = 128;
    public const short lcKeyUsage = 256;
    public const short lcEmail = 512;
    public const short lcSerialNumber = 1024;
    public const short lcPublicKeyHash = 2048;
    public const short lcCertificateHash = 4096;
    /// <summary>
    /// The lo*, dlo*, kulo* and cso* values are separate flag groups that reuse the same numbers.
    /// For example, 1 is loExactMatch, dloBefore, kuloMatchAll and csoStrictChainBuilding, so a
    /// value means something only in the group it belongs to.
    /// </summary>
    public const short loExactMatch = 1;
    public const short loMatchAll = 2;
    public const short loCompareRDNAsStrings = 4;
    public const short dloBefore = 1;
    public const short dloAfter = 2;
    public const short dloBetween = 4;
    public const short kuloMatchAll = 1;
    public const short csoStrictChainBuilding = 1;
    public const short csoIgnoreInvalidCertificates = 2;
    /// <summary>
    /// Unlike the other groups, the fcso* flags are int rather than short; they are still powers of
    /// two and combine the same way, e.g. fcsoSaveOnDestroy | fcsoSaveOnChange = 5.
    /// </summary>
    public const int fcsoSaveOnDestroy = 1;
    public const int fcsoSaveOnFilenameChange = 2;
    public const int fcsoSaveOnChange = 4;
    /// <summary>
    /// Both OIDs are built by casting a dotted string to TByteArrayConst; PKCS7Data is PKCS7OID
    /// with one more arc, .1, appended.
    /// </summary>
    internal static readonly SBConstants.TByteArrayConst PKCS7OID = (SBConstants.TByteArrayConst)"1.2.840.113549.1.7";
    internal static readonly SBConstants.TByteArrayConst PKCS7Data = (SBConstants.TByteArrayConst)"1.2.840.113549.1.7.1";
    /// <summary>
    /// Returns true when Issuer matches Subject by name, and in strict mode also by key identifier.
    /// The name comparison ignores attribute order: Subject's issuer name CN=A, O=B matches
    /// Issuer's subject name O=B, CN=A, because both counts are 2 and each value is found under its
    /// own OID.
    /// </summary>
    public static bool IsIssuerCertificate( TElX509Certificate Subject,  TElX509Certificate Issuer,  bool StrictChainBuilding)
    {
        bool Result = false;
        TElRelativeDistinguishedName IssuerRDN = Subject.IssuerRDN;
        TElRelativeDistinguishedName SubjectRDN = Issuer.SubjectRDN;
        // Unequal attribute counts reject the pair before anything is allocated, so an extra
        // attribute on either side fails the match.
        if (IssuerRDN.Count != SubjectRDN.Count)
        {
            return Result;
        }

        TElByteArrayList SubjectValues = new TElByteArrayList();
        try
        {
            // Starts true, so two empty names (both counts zero) skip the loop and count as a name
            // match.
            Result = true;
            for (int i = 0; i < IssuerRDN.Count; i++)
            {
                // SubjectValues receives the candidate issuer's values for the i-th OID of
                // Subject's issuer name. IndexOf then looks for the exact value among them, so a
                // matching value stored under a different OID does not count.
                SubjectRDN.GetValuesByOID(IssuerRDN.get_OIDs(i), SubjectValues);
                if (SubjectValues.IndexOf(IssuerRDN[i]) == -1)
                {
                    Result = false;
                    break;
                }
            }

        }
        finally
        {
            // The list goes through an object local because a ref argument must have exactly the
            // parameter's type; the cast back stores whatever FreeAndNil left there. Because this
            // runs in finally, the list is freed even if GetValuesByOID throws.
            object _TmpSubjectValues = SubjectValues;
            SBUtils.Unit.FreeAndNil(ref _TmpSubjectValues);
            SubjectValues = (TElByteArrayList)_TmpSubjectValues;
        }

        if (!Result)
        {
            return Result;
        }

        // Without strict chain building, a name match alone decides the result.
        if (!StrictChainBuilding)
        {
            return Result;
        }

        // Key identifiers are compared only when bit 2 is set in Issuer's Extensions.Included and
        // bit 1 in Subject's; if either bit is clear, the name match stands. When both are set, a
        // name match still returns false unless Issuer's subject key identifier equals Subject's
        // authority key identifier in content.
        if (((2 & Issuer.Extensions.Included) == 2) && ((1 & Subject.Extensions.Included) == 1))
        {
            Result = SBUtils.Unit.CompareContent(Issuer.Extensions.SubjectKeyIdentifier.KeyIdentifier, Subject.Extensions.AuthorityKeyIdentifier.KeyIdentifier);
        }

        return Result;
    }
}

/// <summary>
/// Every constructor passes its arguments unchanged to ESecureBlackboxError, so error codes and
/// Param1 to Param4 formatting are left to that base.
/// </summary>
[ComVisible(true)]
public class EElCertStorageError : SBUtils.ESecureBlackboxError
{
    public EElCertStorageError( string AMessage)
    : base(AMessage)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessage)
    : base(AErrorCode, AMessage)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  int ASupplErrorCode,  string AMessage)
    : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessage,  System.Exception InnerException)
    : base(AErrorCode, AMessage, InnerException)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessage,  bool AInsertErrorCodeToMessage)
    : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessageFormat,  string Param1)
    : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessageFormat,  int Param1)
    : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessageFormat,  string Param1,  int Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessageFormat,  int Param1,  string Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessageFormat,  string Param1,  string Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessageFormat,  string Param1,  int Param2,  int Param3)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2,  int Param3)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2,  int Param3,  int Param4)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  string Param1)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1,  int Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1,  string Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCertStorageError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  string Param1,  string Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
}

/// <summary>
/// Derives from EElCertStorageError, so a handler that catches EElCertStorageError also receives
/// it; its constructors forward the same argument shapes to that base.
/// </summary>
[ComVisible(true)]
public class EElDuplicateCertError : EElCertStorageError
{
    public EElDuplicateCertError( string AMessage)
    : base(AMessage)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessage)
    : base(AErrorCode, AMessage)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  int ASupplErrorCode,  string AMessage)
    : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessage,  System.Exception InnerException)
    : base(AErrorCode, AMessage, InnerException)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessage,  bool AInsertErrorCodeToMessage)
    : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessageFormat,  string Param1)
    : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessageFormat,  int Param1)
    : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessageFormat,  string Param1,  int Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessageFormat,  int Param1,  string Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessageFormat,  string Param1,  string Param2)
    : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessageFormat,  string Param1,  int Param2,  int Param3)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2,  int Param3)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  string AMessageFormat,  int Param1,  int Param2,  int Param3,  int Param4)
    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  string Param1)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1,  int Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  int Param1,  string Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDuplicateCertError( int AErrorCode,  int ASupplErrorCode,  string AMessageFormat,  string Param1,  string Param2)
    : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
}

}
