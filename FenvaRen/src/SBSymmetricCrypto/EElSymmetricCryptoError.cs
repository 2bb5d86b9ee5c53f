/*
 * Defines the exception type for errors in symmetric cryptography code, derived from
 * ESecureBlackboxError. Every constructor hands its arguments unchanged to the base constructor
 * with the same parameter list and adds no state or logic of its own. Error codes, supplementary
 * codes, message formatting and inner exceptions therefore all behave as ESecureBlackboxError
 * defines them. The overloads only let callers choose how many format parameters to pass and of
 * which kinds.
 */
using System.Runtime.InteropServices;
using System;
using SBUtils;
namespace SBSymmetricCrypto
{
/// <summary>
/// ComVisible(true) exposes this exception class to COM, so its public constructors are part of the
/// COM-visible surface.
/// </summary>
[ComVisible(true)]
public class EElSymmetricCryptoError : ESecureBlackboxError
{
    /// <summary>
    /// This is the message-only form, with no error code supplied.
    /// </summary>
    public EElSymmetricCryptoError(String AMessage)
                : 
            base(AMessage)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessage)
                : 
            base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// ASupplErrorCode is passed to the base together with AErrorCode, so a second, more specific
    /// code can go with the main one. The later overloads that take both codes pair them the same
    /// way.
    /// </summary>
    public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage)
                : 
            base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Passing InnerException on keeps the original failure reachable when this error is raised in
    /// its place.
    /// </summary>
    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessage, Exception InnerException)
                : 
            base(AErrorCode, AMessage, InnerException)
    {
    }

    /// <summary>
    /// The Boolean goes straight to the base, which decides whether the code is written into the
    /// message text.
    /// </summary>
    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage)
                : 
            base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// From here on the string argument is a format, and Param1 to Param4 fill it in the order
    /// given. The overloads differ only in whether each parameter is a String or an Int32, and that
    /// choice selects the matching base overload at compile time.
    /// </summary>
    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, String Param1)
                : 
            base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, Int32 Param1)
                : 
            base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2)
                : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2)
                : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2)
                : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2)
                : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3)
                : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3)
                : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3
, Int32 Param4)
                : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    /// <summary>
    /// Note the argument order: both codes come first, then the format, then its parameters.
    /// </summary>
    public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1)
                : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1)
                : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2)
                : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2)
                : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
                : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
}
}
