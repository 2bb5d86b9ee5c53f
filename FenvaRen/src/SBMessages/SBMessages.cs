/*
 * Defines the message-layer exception types: a general error and a user-cancellation subtype.
 * Neither adds fields or logic, and every constructor passes its arguments unchanged to the
 * matching base constructor. Because the cancellation type derives from the general one, a catch
 * for the general error also catches cancellations. Handlers that must tell them apart have to
 * place the cancellation catch first, which the compiler enforces. Both types carry matching
 * constructor sets, so any argument shape used to build the general error can also build a
 * cancellation.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using Microsoft.Win32;

using SBUtils;
using SBConstants;
using SBX509;
using SBPKCS7;
using SBRDN;
using SBRandom;
using SBStrUtils;
using SBHashFunction;
using SBCustomCertStorage;
using SBASN1Tree;
using SBTSPClient;


#pragma warning disable 429, 618, 219, 162
using HttpUtility = System.Web.HttpUtility;

namespace SBMessages
{
    /// <summary>
    /// The class is internal, so its public constructors are reachable only from within this
    /// assembly. Its overloads combine an error code, an optional supplementary code, a message or
    /// format string, and up to four int or string format arguments.
    /// </summary>
    internal class EElMessageError : ESecureBlackboxError
    {
        public EElMessageError(string AMessage) : base(AMessage)
        {
        }
        public EElMessageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }
        /// <summary>
        /// A call such as new EElMessageError(1, 2, "text") binds here, because the two leading
        /// ints select this supplementary-code overload. By contrast, (1, "fmt", 2) selects the
        /// format overload that takes one int argument.
        /// </summary>
        public EElMessageError(int AErrorCode, int ASupplErrorCode, string AMessage) :
            base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        /// <summary>
        /// Hands the caught lower-level exception to the base constructor as InnerException rather
        /// than discarding it.
        /// </summary>
        public EElMessageError(int AErrorCode, string AMessage, Exception InnerException) :
            base(AErrorCode, AMessage, InnerException)
        {
        }
        /// <summary>
        /// Overload resolution separates this from the format overload with one int argument only
        /// by the third argument's type. Passing true lands here, but passing 1 lands in the format
        /// overload, so the flag must be a real bool.
        /// </summary>
        public EElMessageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
            base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        /// <summary>
        /// Format overloads start here: the message is a format string, and it reaches the base
        /// together with its arguments. Argument order decides the overload, so (code, fmt, string,
        /// int) and (code, fmt, int, string) are distinct.
        /// </summary>
        public EElMessageError(int AErrorCode, string AMessageFormat, string Param1) :
            base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElMessageError(int AErrorCode, string AMessageFormat, int Param1) :
            base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElMessageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElMessageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElMessageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        /// <summary>
        /// From here on, a supplementary code sits between the main code and the format string.
        /// With (int, int, string, string), the second int is the supplementary code, not a format
        /// argument.
        /// </summary>
        public EElMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
    /// <summary>
    /// Signals cancellation as its own type, so callers can catch it separately. It inherits from
    /// EElMessageError, so handlers written for that type still receive cancellations. Its
    /// overloads mirror the base class one for one.
    /// </summary>
    internal class EElMessageUserCancelledError : SBMessages.EElMessageError
    {
        public EElMessageUserCancelledError(string AMessage) : base(AMessage)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, int ASupplErrorCode,
            string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessage, Exception InnerException) :
            base(AErrorCode, AMessage, InnerException)
        {
        }
        /// <summary>
        /// As in the base class, only a bool third argument selects this overload; an int third
        /// argument goes to the single-int format overload instead.
        /// </summary>
        public EElMessageUserCancelledError(int AErrorCode, string AMessage,
            bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessageFormat, string Param1) :
            base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessageFormat, int Param1) :
            base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
            int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        /// <summary>
        /// The supplementary-code overloads begin here, in the same order as in EElMessageError.
        /// The second int is always the supplementary code.
        /// </summary>
        public EElMessageUserCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
            int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElMessageUserCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
            string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        /// <summary>
        /// This is the last mirrored overload, taking both codes plus two string format arguments.
        /// Any overload added to EElMessageError needs a matching one here for the same argument
        /// shape to be usable when raising a cancellation.
        /// </summary>
        public EElMessageUserCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
            string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
