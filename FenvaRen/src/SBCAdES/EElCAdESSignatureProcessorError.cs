/*
 * Defines the exception type raised for CAdES signature processing errors. Each constructor passes
 * its arguments unchanged to the ESecureBlackboxError constructor of the same shape. The class
 * adds no fields or behaviour of its own and differs from its base only by type, so callers can
 * catch these errors separately from other errors that derive from the same base.
 */
using System;
using SBASN1Tree;
using SBPKCS7Utils;
using SBCMS;
using SBCAdES;
using SBUtils;
using SBTSPClient;
using SBPKCS7;
using SBX509;

namespace SBCAdES
{
    /// <summary>
    /// ComVisible(true) exposes the class and its public constructors to COM clients.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class EElCAdESSignatureProcessorError : SBUtils.ESecureBlackboxError
    {
        /// <summary>
        /// The first five overloads take a supplementary error code beside the main one, then a
        /// message format and one or two string or int arguments for it.
        /// </summary>
        public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        /// <summary>
        /// From here on, the overloads up to the single-string one omit the supplementary code and
        /// take a format with one to four arguments. Each mix of int and string positions compiles
        /// only because the base declares an overload with the same shape.
        /// </summary>
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4): base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, int Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, int Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, string Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, int Param1): base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, string Param1): base(AErrorCode, AMessageFormat, Param1)
        {
        }
        /// <summary>
        /// AInsertErrorCodeToMessage is passed through as is; whether the code ends up in the text
        /// is decided by the base class.
        /// </summary>
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        /// <summary>
        /// Passes the causing exception to the base so the error can be chained.
        /// </summary>
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessage, System.Exception InnerException): base(AErrorCode, AMessage, InnerException)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessage): base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        public EElCAdESSignatureProcessorError(int AErrorCode, string AMessage): base(AErrorCode, AMessage)
        {
        }
        /// <summary>
        /// The only overload that takes no error code.
        /// </summary>
        public EElCAdESSignatureProcessorError(string AMessage): base(AMessage)
        {
        }
    }
}
