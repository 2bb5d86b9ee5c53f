/*
 * Defines the exception raised for errors in the EdMath module, derived from the library's general
 * secure-error exception. Every constructor forwards its arguments unchanged to the matching base
 * constructor and adds no state or logic of its own, so message building and error-code handling
 * come entirely from the base class.
 */
namespace SBEdMath
{
using System;
using ArrayElementType = System.Byte;

using SBUtils;


/* EElEdError - describes exception related to errors in EdMath module. */
[System.Runtime.InteropServices.ComVisibleAttribute(true)]public class EElEdError : SBUtils.ESecureBlackboxError
{
    
    /// <summary>
    /// Message-only form, for raising an EdMath error that carries no numeric code.
    /// </summary>
    public EElEdError(string AMessage):base(AMessage)
    {
    }

    public EElEdError(int AErrorCode, string AMessage):base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// ASupplErrorCode travels with AErrorCode as a second code, so a caller can report a more
    /// specific cause under the same main error code.
    /// </summary>
    public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessage):base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Keeps the causing exception as the inner exception, so a lower-level failure stays available
    /// when it is rethrown as an EdMath error.
    /// </summary>
    public EElEdError(int AErrorCode, string AMessage, System.Exception InnerException):base(AErrorCode, AMessage, InnerException)
    {
    }

        /// <summary>
        /// The flag is only passed on to the base class, which decides whether the error code is
        /// written into the message text.
        /// </summary>
        public EElEdError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

        /// <summary>
        /// From here on each overload takes a format string plus typed parameters and passes them
        /// straight through, so the parameters' count, types and order must match what the format
        /// string expects.
        /// </summary>
        public EElEdError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

        public EElEdError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

        public EElEdError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

        public EElEdError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

        public EElEdError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

        public EElEdError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

        public EElEdError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

        public EElEdError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

        public EElEdError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

        /// <summary>
        /// These overloads combine the supplementary code with format parameters; the argument
        /// order is code, supplementary code, format, then parameters.
        /// </summary>
        public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

        public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

        public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

        public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

        public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
}

} // namespace SBEdMath
