/*
 * Defines a tar exception and two subclasses, one for fatal failures and one for cancelled
 * operations, each with the same constructor set. Every constructor has an empty body and passes
 * its arguments unchanged to the base constructor with the same parameter list, so the only thing
 * these classes add is their type. Because both subclasses derive from EElTarError, a catch clause
 * for EElTarError also receives fatal and cancellation errors.
 */
using System;
using SBUtils;

namespace SBTarUtils
{
    /// <summary>
    /// Message text, codes and inner exception are handled entirely by the base class; nothing here
    /// stores or formats them.
    /// </summary>
    internal class EElTarError : ESecureBlackboxError
    {
        /// <summary>
        /// C# chooses among these overloads by argument types, so a call whose fourth argument is
        /// an int binds to the next constructor instead of this one.
        /// </summary>
        public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Same shape as above, but with an int first parameter and a string second.
        /// </summary>
        public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Supplementary-code form with both parameters as int.
        /// </summary>
        public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// A null fourth argument binds here rather than to the int overload above, since null
        /// cannot convert to int.
        /// </summary>
        public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Overloads without a supplementary code start here; this one takes four int parameters.
        /// </summary>
        public EElTarError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElTarError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <summary>
        /// Differs from the constructor above only in its first parameter being a string.
        /// </summary>
        public EElTarError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <summary>
        /// For two trailing parameters, the four string/int combinations each have their own
        /// overload, so any mix resolves without a cast.
        /// </summary>
        public EElTarError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// A single int parameter; passing a string picks the overload below.
        /// </summary>
        public EElTarError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTarError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Takes a finished message rather than a format; the flag is forwarded to the base
        /// unchanged.
        /// </summary>
        public EElTarError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// Passes the caught exception to the base, so a lower-level failure can be rethrown as
        /// this type.
        /// </summary>
        public EElTarError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        /// <summary>
        /// With a supplementary code and plain message text but no format parameters.
        /// </summary>
        public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// A call such as (5, "text") binds here; adding a third string argument selects the format
        /// overload above instead.
        /// </summary>
        public EElTarError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Message-only form, with no error code.
        /// </summary>
        public EElTarError(string AMessage) : base(AMessage)
        {
        }
    }

    /// <summary>
    /// Adds nothing but its type; a catch for it must precede any catch for EElTarError, since the
    /// compiler rejects a derived-type catch placed after its base.
    /// </summary>
    internal class EElTarFatalError : EElTarError
    {
        /// <summary>
        /// Forwards to the EElTarError constructor with the same parameters, which forwards in turn
        /// to its base.
        /// </summary>
        public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Overload resolution follows the same rules as in EElTarError: argument types alone
        /// choose the constructor.
        /// </summary>
        public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Overloads without a supplementary code start here, mirroring the parent list one for
        /// one.
        /// </summary>
        public EElTarFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElTarFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElTarFatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElTarFatalError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarFatalError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarFatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarFatalError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTarFatalError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Forwards the flag unchanged through EElTarError to its base.
        /// </summary>
        public EElTarFatalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// Keeps the wrapped exception by passing it down the same chain.
        /// </summary>
        public EElTarFatalError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElTarFatalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Message-only form, with no error code.
        /// </summary>
        public EElTarFatalError(string AMessage) : base(AMessage)
        {
        }
    }

    /// <summary>
    /// EElTarOperationCancelledError is thrown when the operation is cancelled by user.
    /// </summary>
    internal class EElTarOperationCancelledError : EElTarError
    {
        /// <summary>
        /// Like the fatal type, this adds only its type, so its catch clause must also come before
        /// one for EElTarError.
        /// </summary>
        public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Overloads without a supplementary code start here; each still forwards straight to
        /// EElTarError.
        /// </summary>
        public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Forwards the flag unchanged through EElTarError to its base.
        /// </summary>
        public EElTarOperationCancelledError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// Wraps an underlying exception by forwarding it down the same chain.
        /// </summary>
        public EElTarOperationCancelledError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// A call such as (5, "text") binds here.
        /// </summary>
        public EElTarOperationCancelledError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Message-only form, with no error code.
        /// </summary>
        public EElTarOperationCancelledError(string AMessage) : base(AMessage)
        {
        }
    }
}
