/*
 * Defines the exception type for failures while processing DC requests and responses. It derives
 * from ESecureBlackboxError and adds no state or behavior of its own. Every constructor passes its
 * arguments unchanged, in the same order, to the base constructor with the matching parameter
 * list, so the base class alone decides how the message, error code and supplementary code are
 * stored. The request factory in this document throws it with a TSBDCErrorType value cast to int
 * and a fixed message. It does so for a bad async state, a failed authentication check and errors
 * reported by the server.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBDCEnc;

using System.Runtime.InteropServices;	
namespace SBDCDef
{
        ////////////////////////////////////////////////////////////////////////////////
        //  EElDCProcessingError
        ////////////////////////////////////////////////////////////////////////////////
        [ComVisible(true)]
        public class EElDCProcessingError
            : ESecureBlackboxError
        {
            
            /// <summary>
            /// Message-only form: no error code is supplied here, so the code is left to the base
            /// class.
            /// </summary>
            public EElDCProcessingError(string AMessage) : 
                    base(AMessage)
            {
            }

            public EElDCProcessingError(int AErrorCode, string AMessage) : 
                    base(AErrorCode, AMessage)
            {
            }

            /// <summary>
            /// ASupplErrorCode is forwarded as a second, separate code next to AErrorCode.
            /// </summary>
            public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
                    base(AErrorCode, ASupplErrorCode, AMessage)
            {
            }

            /// <summary>
            /// Hands the causing exception to the base constructor together with the code and
            /// message.
            /// </summary>
            public EElDCProcessingError(int AErrorCode, string AMessage, Exception InnerException) : 
                    base(AErrorCode, AMessage, InnerException)
            {
            }

            /// <summary>
            /// The flag is forwarded as is, and the base constructor decides whether the code is
            /// written into the message.
            /// </summary>
            public EElDCProcessingError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
                    base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
            {
            }

            /// <summary>
            /// The AMessageFormat overloads differ only in the number and types of the values that
            /// follow the format. Each combination maps one-to-one onto a base overload. Argument
            /// order matters, because (string, int) and (int, string) select different
            /// constructors.
            /// </summary>
            public EElDCProcessingError(int AErrorCode, string AMessageFormat, string Param1) : 
                    base(AErrorCode, AMessageFormat, Param1)
            {
            }

            public EElDCProcessingError(int AErrorCode, string AMessageFormat, int Param1) : 
                    base(AErrorCode, AMessageFormat, Param1)
            {
            }

            public EElDCProcessingError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
                    base(AErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElDCProcessingError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
                    base(AErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElDCProcessingError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
                    base(AErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElDCProcessingError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
                    base(AErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            /// <summary>
            /// The three-value and four-value forms follow the same one-to-one mapping onto the
            /// base overloads.
            /// </summary>
            public EElDCProcessingError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
                    base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
            {
            }

            public EElDCProcessingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
                    base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
            {
            }

            public EElDCProcessingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, 
                    int Param4) : 
                    base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
            {
            }

            /// <summary>
            /// Same pattern as the format overloads above, with ASupplErrorCode placed directly
            /// after AErrorCode.
            /// </summary>
            public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
                    base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
            {
            }

            public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
                    base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
            {
            }

            public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
                    base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
                    base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
                    base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
            {
            }
        }
}
