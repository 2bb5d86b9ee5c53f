/*
 * Defines the exception type for key blob errors in this namespace and an empty COM-visible Unit
 * class deriving from __Global. Each constructor of the exception passes its arguments unchanged
 * to the matching ESecureBlackboxError constructor and adds no state or logic. Message text,
 * formatting and error-code handling therefore belong wholly to the base type.
 */
namespace SBMSKeyBlob
{
using System;
using SBConstants;
using SBUtils;

#pragma warning disable 1591

[System.Runtime.InteropServices.ComVisible(true)]
public class Unit : __Global {
}

/// <summary>
/// Declares only constructors, so catching this type separates this namespace's errors by type
/// alone; int codes such as the SB_MSKEYBLOB_ERROR_* constants can be passed as AErrorCode.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class EElMSKeyBlobError : ESecureBlackboxError {
    /// <summary>
    /// These overloads mirror the base class forms: message only, code plus message, and code plus
    /// supplementary code plus message.
    /// </summary>
    public EElMSKeyBlobError(string AMessage) : base(AMessage) { }
    public EElMSKeyBlobError(int AErrorCode, string AMessage) : base((int) AErrorCode, (string) AMessage) { }
    public EElMSKeyBlobError(int AErrorCode, int ASupplErrorCode, string AMessage) : base((int) AErrorCode, (int) ASupplErrorCode, (string) AMessage) { }
    /// <summary>
    /// Keeps InnerException, so the wrapped cause travels with the error.
    /// </summary>
    public EElMSKeyBlobError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
    public EElMSKeyBlobError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
    /// <summary>
    /// From here on, the overloads take a format string and up to four int or string parameters,
    /// forwarded to the base exactly as given.
    /// </summary>
    public EElMSKeyBlobError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
    public EElMSKeyBlobError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
    public EElMSKeyBlobError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElMSKeyBlobError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElMSKeyBlobError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElMSKeyBlobError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElMSKeyBlobError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
    public EElMSKeyBlobError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
    public EElMSKeyBlobError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
    /// <summary>
    /// These use the same format-and-parameter forms and also carry a supplementary error code.
    /// </summary>
    public EElMSKeyBlobError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
    public EElMSKeyBlobError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
    public EElMSKeyBlobError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    public EElMSKeyBlobError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    public EElMSKeyBlobError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
}
}
