using System;
using System.Collections;



namespace SBUtils
{
#region Exceptions
#region ElCertificateError
    [global::System.Runtime.InteropServices.ComVisible(true)]
    public class EElCertificateError : ESecureBlackboxError
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AMessage">The message.</param>
            public EElCertificateError(String AMessage)
                : base(AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            public EElCertificateError(int AErrorCode, String AMessage)
                : base(AErrorCode, AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessage">The message.</param>
            public EElCertificateError(int AErrorCode, int ASupplErrorCode, String AMessage)
                : base(AErrorCode, ASupplErrorCode, AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            /// <param name="InnerException">The inner exception.</param>
            public EElCertificateError(int AErrorCode, String AMessage, Exception InnerException)
                : base(AErrorCode, AMessage, InnerException)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            /// <param name="AInsertErrorCodeToMessage">If set to <c>true</c> [A insert error code to message].</param>
            public EElCertificateError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage)
                : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElCertificateError(int AErrorCode, String AMessageFormat, String Param1)
                : base(AErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElCertificateError(int AErrorCode, String AMessageFormat, int Param1)
                : base(AErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElCertificateError(int AErrorCode, String AMessageFormat, String Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElCertificateError(int AErrorCode, String AMessageFormat, int Param1, String Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElCertificateError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElCertificateError(int AErrorCode, String AMessageFormat, String Param1, String Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            public EElCertificateError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            public EElCertificateError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            /// <param name="Param4">The param4.</param>
            public EElCertificateError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElCertificateError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElCertificateError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElCertificateError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElCertificateError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElCertificateError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElCertificateError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }
        }

#endregion ElCertificateError
#region ElOIDError

        /// <summary>
        /// Object ID error.
        /// </summary>
        [global::System.Runtime.InteropServices.ComVisible(true)]
        public class EElOIDError : ESecureBlackboxError
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AMessage">The message.</param>
            public EElOIDError(String AMessage)
                : base(AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            public EElOIDError(int AErrorCode, String AMessage)
                : base(AErrorCode, AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessage">The message.</param>
            public EElOIDError(int AErrorCode, int ASupplErrorCode, String AMessage)
                : base(AErrorCode, ASupplErrorCode, AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            /// <param name="InnerException">The inner exception.</param>
            public EElOIDError(int AErrorCode, String AMessage, Exception InnerException)
                : base(AErrorCode, AMessage, InnerException)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            /// <param name="AInsertErrorCodeToMessage">If set to <c>true</c> [A insert error code to message].</param>
            public EElOIDError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage)
                : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElOIDError(int AErrorCode, String AMessageFormat, String Param1)
                : base(AErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElOIDError(int AErrorCode, String AMessageFormat, int Param1)
                : base(AErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOIDError(int AErrorCode, String AMessageFormat, String Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOIDError(int AErrorCode, String AMessageFormat, int Param1, String Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOIDError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOIDError(int AErrorCode, String AMessageFormat, String Param1, String Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            public EElOIDError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            public EElOIDError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            /// <param name="Param4">The param4.</param>
            public EElOIDError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElOIDError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElOIDError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOIDError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOIDError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOIDError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOIDError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }
        }

#endregion ElOIDError
#region ElUnicodeError

        /// <summary>
        /// Unicode error.
        /// </summary>
        [global::System.Runtime.InteropServices.ComVisible(true)]
        public class EElUnicodeError : ESecureBlackboxError
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AMessage">The message.</param>
            public EElUnicodeError(String AMessage)
                : base(AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            public EElUnicodeError(int AErrorCode, String AMessage)
                : base(AErrorCode, AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessage">The message.</param>
            public EElUnicodeError(int AErrorCode, int ASupplErrorCode, String AMessage)
                : base(AErrorCode, ASupplErrorCode, AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            /// <param name="InnerException">The inner exception.</param>
            public EElUnicodeError(int AErrorCode, String AMessage, Exception InnerException)
                : base(AErrorCode, AMessage, InnerException)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            /// <param name="AInsertErrorCodeToMessage">If set to <c>true</c> [A insert error code to message].</param>
            public EElUnicodeError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage)
                : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElUnicodeError(int AErrorCode, String AMessageFormat, String Param1)
                : base(AErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElUnicodeError(int AErrorCode, String AMessageFormat, int Param1)
                : base(AErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElUnicodeError(int AErrorCode, String AMessageFormat, String Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElUnicodeError(int AErrorCode, String AMessageFormat, int Param1, String Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElUnicodeError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElUnicodeError(int AErrorCode, String AMessageFormat, String Param1, String Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            public EElUnicodeError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            public EElUnicodeError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            /// <param name="Param4">The param4.</param>
            public EElUnicodeError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElUnicodeError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElUnicodeError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElUnicodeError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElUnicodeError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElUnicodeError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElUnicodeError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }
        }

#endregion ElUnicodeError

#region ElOperationCancelledError

        /// <summary>
        /// Operation Cancelled exception.
        /// </summary>
        [global::System.Runtime.InteropServices.ComVisible(true)]
        public class EElOperationCancelledError : ESecureBlackboxError
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AMessage">The message.</param>
            public EElOperationCancelledError(String AMessage)
                : base(AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessage)
                : base(AErrorCode, AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessage">The message.</param>
            public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, String AMessage)
                : base(AErrorCode, ASupplErrorCode, AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            /// <param name="InnerException">The inner exception.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessage, Exception InnerException)
                : base(AErrorCode, AMessage, InnerException)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            /// <param name="AInsertErrorCodeToMessage">If set to <c>true</c> [A insert error code to message].</param>
            public EElOperationCancelledError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage)
                : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessageFormat, String Param1)
                : base(AErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessageFormat, int Param1)
                : base(AErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessageFormat, String Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessageFormat, int Param1, String Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessageFormat, String Param1, String Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            /// <param name="Param4">The param4.</param>
            public EElOperationCancelledError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElOperationCancelledError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }
        }

#endregion ElOperationCancelledError

#region ElNotImplementedError

        /// <summary>
        /// Unimplemented piece of code exception.
        /// </summary>
        [global::System.Runtime.InteropServices.ComVisible(true)]
        public class EElNotImplementedError : ESecureBlackboxError
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AMessage">The message.</param>
            public EElNotImplementedError(String AMessage)
                : base(AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            public EElNotImplementedError(int AErrorCode, String AMessage)
                : base(AErrorCode, AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessage">The message.</param>
            public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, String AMessage)
                : base(AErrorCode, ASupplErrorCode, AMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            /// <param name="InnerException">The inner exception.</param>
            public EElNotImplementedError(int AErrorCode, String AMessage, Exception InnerException)
                : base(AErrorCode, AMessage, InnerException)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessage">The message.</param>
            /// <param name="AInsertErrorCodeToMessage">If set to <c>true</c> [A insert error code to message].</param>
            public EElNotImplementedError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage)
                : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElNotImplementedError(int AErrorCode, String AMessageFormat, String Param1)
                : base(AErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElNotImplementedError(int AErrorCode, String AMessageFormat, int Param1)
                : base(AErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElNotImplementedError(int AErrorCode, String AMessageFormat, String Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElNotImplementedError(int AErrorCode, String AMessageFormat, int Param1, String Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElNotImplementedError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElNotImplementedError(int AErrorCode, String AMessageFormat, String Param1, String Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            public EElNotImplementedError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            public EElNotImplementedError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            /// <param name="Param3">The param3.</param>
            /// <param name="Param4">The param4.</param>
            public EElNotImplementedError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="EElNotImplementedError"/> class.
            /// </summary>
            /// <param name="AErrorCode">The A error code.</param>
            /// <param name="ASupplErrorCode">The A suppl error code.</param>
            /// <param name="AMessageFormat">The A message format.</param>
            /// <param name="Param1">The param1.</param>
            /// <param name="Param2">The param2.</param>
            public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
                {
                }
        }

#endregion ElNotImplementedError
#region EConvertError

        /// <summary>
        /// Conversion error.
        /// </summary>
        [global::System.Runtime.InteropServices.ComVisible(true)]
        public class EConvertError : Exception
        {
            public EConvertError(System.Runtime.Serialization.SerializationInfo info,
                               System.Runtime.Serialization.StreamingContext context)
                : base(info, context) { }

            public EConvertError(string message, Exception innerException)
                : base(message, innerException) { }

            public EConvertError(string message)
                : base(message) { }

            public EConvertError() { }
        }

#endregion EConvertError

#region ESecureBlackboxError
#endregion ESecureBlackboxError
#endregion Exceptions
#region Unit Scripts

#region TSBObjectTree
#endregion TSBObjectTree
#region TSBObjectList

    [global::System.Runtime.InteropServices.ComVisible(true)]
    public class TSBObjectList : ArrayList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TSBObjectList"/> class.
        /// </summary>
        public TSBObjectList()
        {
        }

        /// <summary>
        /// Extracts the specified item.
        /// </summary>
        /// <param name="Item">The item.</param>
        /// <returns>Item, if the list contains Item; nil otherwise.</returns>
        public object Extract(object Item)
        {
            object Result = null;
            int Index = this.IndexOf(Item);
            if (Index >= 0)
            {
                Result = Item;
                this.RemoveAt(Index);
            }
            return Result;
        }
    }

#endregion TSBObjectList
#region TElSet

    [global::System.Runtime.InteropServices.ComVisible(true)]
    public partial class TElSet : TSBDisposableBase
    {
        /// <summary>
        /// Элементы.
        /// </summary>
        protected ArrayList FElements;
        /// <summary>
        /// Получает элемент множества по его индексу.
        /// </summary>
        /// <param name="Index">Индекс элемента.</param>
        /// <returns>Элемент множества.</returns>
        protected Object GetElement(int Index)
        {
            return FElements[Index];
        }
        /// <summary>
        /// Получает количество элементов в множестве.
        /// </summary>
        /// <returns>Количество элементов в множестве.</returns>
        protected int GetCount()
        {
            return FElements.Count;
        }
        /// <summary>
        /// Вспомогательная функция, сравнивающая два элемента множества.
        /// </summary>
        /// <param name="ObjA">Первый элемент.</param>
        /// <param name="ObjB">Второй элемент.</param>
        /// <returns>True, если элементы равны.</returns>
        protected bool Compare(object ObjA, object ObjB)
        {
            try
            {
                // Any integral or decimal ObjA is compared through CompareIntegers, which converts
                // both sides to decimal. Boxed 1 (int) and 1L (long) then count as equal, where
                // IComparable.CompareTo would throw on the type mismatch. The test is on ObjA
                // only, so a numeric stored element matched against a non-numeric ObjB goes to
                // Convert.ToDecimal and may throw there.
                if (ObjA is byte || ObjA is decimal || ObjA is short || ObjA is int || ObjA is long || ObjA is sbyte || ObjA is ushort || ObjA is uint || ObjA is ulong) return this.CompareIntegers(ObjA, ObjB);
                else if (ObjA is IComparable) return ((IComparable)ObjA).CompareTo(ObjB) == 0;
                else return ObjA == ObjB;
            }
            catch (Exception E)
            {
                // The handler decides: a true result rethrows the original exception with its
                // stack preserved. Otherwise the failed comparison, such as a char compared to a
                // string through IComparable, counts as "not equal" and the set scan continues.
                if (__Global.DefaultExceptionHandler(E)) throw;
                else return false;
            };
        }
        /// <summary>
        /// Сравнивает два целых числа (даже если один является подклассом System.TypeCode.)
        /// </summary>
        /// <param name="ObjA">Первое число.</param>
        /// <param name="ObjB">Второе число.</param>
        /// <returns>True, если числа равны, в противно случае - False.</returns>
        protected bool CompareIntegers(object ObjA, object ObjB)
        {
            // Convert.ToDecimal widens every integral type, ulong included, without losing value,
            // so 999999999999999999L and a decimal of the same value compare equal. For a
            // non-numeric ObjB such as a char, the conversion throws, and Compare catches it.
            object LObjA = Convert.ToDecimal(ObjA);
            object LObjB = Convert.ToDecimal(ObjB);
            // Both operands are decimal here, so CompareTo cannot fail on a type mismatch.
            return ((IComparable)(LObjA)).CompareTo(LObjB) == 0;
        }

        /// <summary>
        /// Constructs an empty set.
        /// </summary>
        public TElSet()
            : base()
        {
            FElements = new ArrayList();
        }

        /// <summary>
        /// Constructs a set filled with values from the array Value.
        /// </summary>
        /// <param name="Elems">Array to the fill the set with.</param>
        public TElSet(object[] Elems)
            : base()
        {
            FElements = new ArrayList();
            for (int _I = 0; _I <= ((Elems != null) ? Elems.Length : 0) - 1; _I++)
            {
                FElements.Add(Elems[_I]);
            }
        }

        /// <summary>
        /// Включает элемент в множество.
        /// </summary>
        /// <param name="Obj">Добавляемый элемент.</param>
        /// <returns>Индекс добавленного элемента (если добавлялся).</returns>
        public int Include(Object Obj)
        {
            // -1 means "not found yet". After the scan it also means the element has to be
            // appended.
            int Result = -1;
            for (int _I = 0; _I <= FElements.Count - 1; _I++)
            {
                try
                {
                    // Elements are compared with the stored value as ObjA. The numeric branch in
                    // Compare therefore depends on the type of the existing element, not on the
                    // type of Obj.
                    if (this.Compare(FElements[_I], Obj))
                    {
                        Result = _I;
                        break;
                    }
                }
                catch (Exception E)
                {
                    // An exception that the handler does not ask to rethrow is swallowed. That
                    // element is then treated as unequal, and the scan moves on to the next one.
                    if (__Global.DefaultExceptionHandler(E)) throw;
                };
            }
            // A duplicate returns the index of the existing element and adds nothing. A new
            // element returns its position from ArrayList.Add, which is the old Count. Including 2
            // into [1,2,3] returns 1; including 4 returns 3.
            if (Result == -1)
                Result = FElements.Add(Obj);
            return Result;
        }

        /// <summary>
        /// Исключает элемент из множеста.
        /// </summary>
        /// <param name="Index">Индекс исключаемого элемента.</param>
        public void ExcludeAt(int Index)
        {
            FElements.RemoveAt(Index);
        }

        /// <summary>
        /// Исключает элемент из множества.
        /// </summary>
        /// <param name="Obj">Исключаемый элемент.</param>
        public void Exclude(Object Obj)
        {
            // Only the first matching element is removed. The loop stops right after RemoveAt, so
            // the index shift that RemoveAt causes never affects the iteration.
            for (int _I = 0; _I <= FElements.Count - 1; _I++)
            {
                try
                {
                    // If no element matches, the set stays unchanged and nothing is raised.
                    if (this.Compare(FElements[_I], Obj))
                    {
                        FElements.RemoveAt(_I);
                        break;
                    }
                }
                catch (Exception E)
                {
                    if (__Global.DefaultExceptionHandler(E)) throw;
                };
            }
        }

        /// <summary>
        /// Исключает все элементы из множества.
        /// </summary>
        public void Clear()
        {
            FElements.Clear();
        }

        /// <summary>
        /// Проверяет содержится ли элемент в множестве.
        /// </summary>
        /// <param name="Obj">Проверяемый элемент</param>
        /// <returns>True, если элемент содержится в множестве.</returns>
        public bool Included(Object Obj)
        {
            bool Result = false;
            for (int _I = 0; _I <= FElements.Count - 1; _I++)
            {
                try
                {
                    // The assignment inside the condition is intended. Result keeps the outcome of
                    // the last comparison, and the loop stops at the first match. When a
                    // comparison throws and the exception is swallowed, Result keeps its previous
                    // value, which is false, because a true value would already have ended the
                    // loop.
                    if (Result = this.Compare(FElements[_I], Obj))
                        break;
                }
                catch (Exception E)
                {
                    if (__Global.DefaultExceptionHandler(E)) throw;
                };
            }
            return Result;
        }

        /// <summary>
        /// Проверяет, содержит ли множество такие же элементы, как другое множество, независимо от порядка (то есть, равны ли множества).
        /// </summary>
        /// <param name="Dest">Проверяемое множество.</param>
        /// <returns>True, если множество содержит такие же элементы.</returns>
        public bool Equals(TElSet Dest)
        {
            bool Result = false;
            // Equality is checked as containment both ways, so order and repeated entries make no
            // difference. [1,2,2] equals [2,1]. Two empty sets are equal.
            for (int _I = 0; _I <= this.Count - 1; _I++)
            {
                // Dest must not be null. A null Dest fails on its first use inside the loop, or on
                // Dest.Count when this set is empty.
                if (!Dest.Included(this[_I]))
                    return Result;
            }
            for (int _I = 0; _I <= Dest.Count - 1; _I++)
            {
                if (!this.Included(Dest[_I]))
                    return Result;
            }
            return true;
        }

        /// <summary>
        /// Проверяет, содержит ли множество такие же элементы, как список значений, независимо от порядка (то есть, равны ли множество списку).
        /// </summary>
        /// <param name="Dest">Проверяемый список.</param>
        /// <returns>True, если множество содержит такие же элементы.</returns>
        public bool Equals(object[] Dest)
        {
            // The array is wrapped in a temporary set so the two-way containment check can be
            // reused. A null array becomes an empty set.
            TElSet D = new TElSet(Dest);
            try
            {
                return this.Equals(D);
            }
            finally
            {
                // FreeAndNil takes an object by ref, so the set goes through an object temporary
                // and is cast back. The temporary set is released even when Equals throws.
                object __temp = D;
                __Global.FreeAndNil(ref __temp);
                D = (TElSet)__temp;
            };
        }

        /// <summary>
        /// The format is elements separated by ", " inside brackets. An empty set prints "[]", and
        /// [1,2,3] prints "[1, 2, 3]". A null element throws NullReferenceException on ToString.
        /// </summary>
        public override string ToString()
        {
            string Result = "[";
            // The loop stops at Count - 2 so that the last element gets no trailing separator.
            for (int _I = 0; _I <= this.Count - 2; _I++)
            {
                Result = Result + this[_I].ToString() + ", ";
            }
            // This guard stops an empty set from indexing element -1.
            if (this.Count > 0)
                Result = Result + this[this.Count - 1].ToString();
            return Result + "]";
        }

        public void Test()
        {
            // Typed arrays such as int[] and char[] reach the System.Array conversion, not the
            // object[] one.
            TElSet A = new int[] { (int)(1), (int)(2), (int)(3) };
            TElSet B = new char[] { (char)('c'), (char)('d'), (char)('e') };
            // The union keeps the order of A and appends only those elements of B that A does not
            // already contain.
            TElSet C = A + B;
            Console.WriteLine("A=" + A.ToString() + "\r\n" + "B=" + B.ToString() + "\r\n" + "C=" + C.ToString());
            C = A + new object[] { (char)('P'), (char)('Q'), (char)('R') };
            Console.WriteLine("C=" + C.ToString());
            Console.WriteLine("1 in C=" + (TElSet.op_In((int)(1), C) ? "True" : "False"));
            Console.WriteLine("2 in C=" + (TElSet.op_In((int)(2), C) ? "True" : "False"));
            Console.WriteLine("Q in C=" + (TElSet.op_In('Q', C) ? "True" : "False"));
            Console.WriteLine("X in C=" + (TElSet.op_In('X', C) ? "True" : "False"));
            Console.WriteLine("0 in C=" + (TElSet.op_In((int)(0), C) ? "True" : "False"));
            Console.WriteLine("A = B=" + ((A == B) ? "True" : "False"));
            Console.WriteLine("A = A=" + ((A == A) ? "True" : "False"));
            C = new int[] { (int)(1), (int)(2), (int)(3) };
            Console.WriteLine("A = C=" + ((A == C) ? "True" : "False"));
            // An object[] right-hand side uses the == overload that takes a list. It wraps the
            // list in a temporary set.
            Console.WriteLine("A = [1,2,3]=" + ((A == new object[] { (int)(1), (int)(2), (int)(3) }) ? "True" : "False"));
            Console.WriteLine("A = []=" + ((A == new object[] { }) ? "True" : "False"));
            C = new int[] { (int)(2), (int)(3) };
            B = A - C;
            Console.WriteLine("B=" + B.ToString());
            B = A - new object[] { (int)(3) };
            Console.WriteLine("B=" + B.ToString());
            // The long elements are matched against int probes through the decimal path. This
            // shows that 1 (int) is found in a set of longs.
            A = new long[] { (long)(1), (long)(2), (long)(3), (long)(999999999999999999) };
            Console.WriteLine("A=" + A.ToString());
            Console.WriteLine("1 in A=" + (TElSet.op_In((int)(1), A) ? "True" : "False"));
            Console.WriteLine("2 in A=" + (TElSet.op_In((int)(2), A) ? "True" : "False"));
            Console.WriteLine("99999999999 in A=" + (TElSet.op_In((long)(99999999999), A) ? "True" : "False"));
            Console.WriteLine("999999999999999999 in A=" + (TElSet.op_In((long)(999999999999999999), A) ? "True" : "False"));
        }

        /// <summary>
        /// Each call makes a new set. Elements are added exactly as given, so duplicates in the
        /// array are not removed at construction.
        /// </summary>
        public static implicit operator TElSet(object[] Value)
        {
            return new TElSet(Value);
        }

        /// <summary>
        /// Every element of the array is boxed into an object[] through GetValue, so any
        /// one-dimensional array can become a set. A null array gives an empty set.
        /// </summary>
        public static implicit operator TElSet(System.Array Value)
        {
            object[] Elems = null;
            __Global.SetLength(ref Elems, (Value != null) ? Value.Length : 0);
            for (int _I = 0; _I <= ((Value != null) ? Value.Length : 0) - 1; _I++)
            {
                // Array.GetValue(int) needs a one-dimensional array. A multidimensional array
                // throws here.
                Elems[_I] = Value.GetValue(_I);
            }
            return new TElSet(Elems);
        }


        /// <summary>
        /// Объединяет два множетва.
        /// </summary>
        /// <param name="Left">Первое множество.</param>
        /// <param name="Right">Второе множество.</param>
        /// <returns>Новое множество, содержащее результат объединения.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Corresponds to the function in the original code.")]
        public static TElSet operator +(TElSet Left, TElSet Right)
        {
            object[] NewElems = null;
            // The buffer is sized for the worst case, where no element of Right is already in
            // Left. It is trimmed to J afterwards. With Left=[1,2] and Right=[2,3], the buffer
            // starts at 4 and is trimmed to 3, giving [1,2,3].
            __Global.SetLength(ref NewElems, Left.Count + Right.Count);
            for (int _I = 0; _I <= Left.Count - 1; _I++)
            {
                NewElems[_I] = Left[_I];
            }
            int J = Left.Count;
            for (int _I = 0; _I <= Right.Count - 1; _I++)
            {
                // Membership is checked only against Left, not against elements of Right already
                // appended. A Right that holds duplicates of its own can therefore produce a set
                // with repeated entries.
                if (!Left.Included(Right[_I]))
                {
                    NewElems[J] = Right[_I];
                    J = J + 1;
                }
            }
            // J is the number of slots actually filled. Trimming to J keeps unused null slots out
            // of the new set.
            __Global.SetLength(ref NewElems, J);
            return new TElSet(NewElems);
        }

        /// <summary>
        /// Объединяет множетво со списком значений.
        /// </summary>
        /// <param name="Left">Множество.</param>
        /// <param name="Right">Список значений.</param>
        /// <returns>Новое множество, содержащее результат объединения.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Corresponds to the function in the original code.")]
        public static TElSet operator +(TElSet Left, object[] Right)
        {
            object[] NewElems = null;
            // A null list counts as empty, so the result is a copy of Left.
            __Global.SetLength(ref NewElems, Left.Count + ((Right != null) ? Right.Length : 0));
            for (int _I = 0; _I <= Left.Count - 1; _I++)
            {
                NewElems[_I] = Left[_I];
            }
            int J = Left.Count;
            for (int _I = 0; _I <= ((Right != null) ? Right.Length : 0) - 1; _I++)
            {
                if (!Left.Included(Right[_I]))
                {
                    NewElems[J] = Right[_I];
                    J = J + 1;
                }
            }
            __Global.SetLength(ref NewElems, J);
            return new TElSet(NewElems);
        }

        /// <summary>
        /// Объединяет список значений со множеством.
        /// </summary>
        /// <param name="Left">Список значений.</param>
        /// <param name="Right">Множество.</param>
        /// <returns>Новое множество, содержащее результат объединения.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Corresponds to the function in the original code.")]
        public static TElSet operator +(object[] Left, TElSet Right)
        {
            object[] NewElems = null;
            // Right's elements come first here, then the new elements from Left. Their relative
            // order therefore differs from the other overloads.
            __Global.SetLength(ref NewElems, ((Left != null) ? Left.Length : 0) + Right.Count);
            for (int _I = 0; _I <= Right.Count - 1; _I++)
            {
                NewElems[_I] = Right[_I];
            }
            int J = Right.Count;
            for (int _I = 0; _I <= ((Left != null) ? Left.Length : 0) - 1; _I++)
            {
                if (!Right.Included(Left[_I]))
                {
                    NewElems[J] = Left[_I];
                    J = J + 1;
                }
            }
            __Global.SetLength(ref NewElems, J);
            return new TElSet(NewElems);
        }

        /// <summary>
        /// Вычитает одно множество из другого.
        /// </summary>
        /// <param name="Left">Множество, из которого производится отнимание.</param>
        /// <param name="Right">Множество, которое отнимается.</param>
        /// <returns>Новое множество, содержащее результат вычитания.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Corresponds to the function in the original code.")]
        public static TElSet operator -(TElSet Left, TElSet Right)
        {
            // The result is built with Include, so it also drops duplicates that Left itself may
            // hold. [1,2,3] minus [2,3] gives [1].
            TElSet Result = new TElSet();
            for (int _I = 0; _I <= Left.Count - 1; _I++)
            {
                if (!Right.Included(Left[_I]))
                    Result.Include(Left[_I]);
            }
            return Result;
        }

        /// <summary>
        /// Вычитает список значений из множества.
        /// </summary>
        /// <param name="Left">Множество.</param>
        /// <param name="Right">Список значений.</param>
        /// <returns>Новое множество, содержащее результат вычитания.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Corresponds to the function in the original code.")]
        public static TElSet operator -(TElSet Left, object[] Right)
        {
            // The list becomes a temporary set, which is released in finally even when the
            // subtraction throws. A null list removes nothing.
            TElSet R = new TElSet(Right);
            try
            {
                return Left - R;
            }
            finally
            {
                object __temp = R;
                __Global.FreeAndNil(ref __temp);
                R = (TElSet)__temp;
            };
        }

        /// <summary>
        /// Перемножает два множетва.
        /// </summary>
        /// <param name="Left">Первое множество.</param>
        /// <param name="Right">Второе множество.</param>
        /// <returns>Новое множество, содержащее результат перемножения.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Corresponds to the function in the original code.")]
        public static TElSet operator *(TElSet Left, TElSet Right)
        {
            object[] NewElems = null;
            int I = 0;
            // The array starts empty and grows by one slot for each match, so an intersection with
            // no common elements gives an empty set rather than a null array.
            __Global.SetLength(ref NewElems, 0);
            for (int _I = 0; _I <= Left.Count - 1; _I++)
            {
                // Each element of Left is kept if Right contains it, so the result follows Left's
                // order. [1,2,3] * [3,2] gives [2,3].
                if (Right.Included(Left[_I]))
                {
                    __Global.SetLength(ref NewElems, I + 1);
                    NewElems[I] = Left[_I];
                    I = I + 1;
                }
            }
            return new TElSet(NewElems);
        }

        /// <summary>
        /// Проверяет вхождение элемента во множество.
        /// </summary>
        /// <param name="Left">Проверяемый элемент.</param>
        /// <param name="Right">Множество.</param>
        /// <returns>True, если элемент входит в множество.</returns>
        public static bool op_In(Object Left, TElSet Right)
        {
            return Right.Included(Left);
        }

        /// <summary>
        /// Определяет равенство двух множеств (то есть они должны содержать одни и те же элементы, независимо от порядка).
        /// </summary>
        /// <param name="Left">Первое множество.</param>
        /// <param name="Right">Второе множество.</param>
        /// <returns>True, если множества равны.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Corresponds to the function in the original code.")]
        public static bool operator ==(TElSet Left, TElSet Right)
        {
            // A null Left throws NullReferenceException, so comparing a set variable to null with
            // == cannot be used as a null test. Cast to object or use ReferenceEquals for that.
            return Left.Equals(Right);
        }

        /// <summary>
        /// Определяет равенство двух множества списку (то есть они должны содержать одни и те же элементы, независимо от порядка).
        /// </summary>
        /// <param name="Left">Множество.</param>
        /// <param name="Right">Список.</param>
        /// <returns>True, если множества равны.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Corresponds to the function in the original code.")]
        public static bool operator ==(TElSet Left, object[] Right)
        {
            return Left.Equals(Right);
        }

        /// <summary>
        /// Определяет неравенство двух множеств (то есть они не должны содержать одни и те же элементы, независимо от порядка).
        /// </summary>
        /// <param name="Left">Первое множество.</param>
        /// <param name="Right">Второе множество.</param>
        /// <returns>True, если множества не равны.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Corresponds to the function in the original code.")]
        public static bool operator !=(TElSet Left, TElSet Right)
        {
            return !Left.Equals(Right);
        }

        /// <summary>
        /// Определяет неравенство двух множества списку (то есть они не должны содержать одни и те же элементы, независимо от порядка).
        /// </summary>
        /// <param name="Left">Множество.</param>
        /// <param name="Right">Список.</param>
        /// <returns>True, если множества не равны.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Corresponds to the function in the original code.")]
        public static bool operator !=(TElSet Left, object[] Right)
        {
            return !Left.Equals(Right);
        }

        /// <summary>
        /// Элемент по индексу.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Elements")]
        public Object this[int Index]
        {
            get
            {
                return this.GetElement(Index);
            }
        }

        /// <summary>
        /// Количество элементов в множестве.
        /// </summary>
        public int Count
        {
            get
            {
                return this.GetCount();
            }
        }
    }

#endregion TElSet
#region TMessageSender
#endregion TMessageSender
#endregion Unit Scripts
#region Old routines
#region ExceptionHandlers
    [global::System.Runtime.InteropServices.ComVisible(true)]
    public class TElCustomExceptionHandler
    {
        public virtual bool HandleException(Exception Exception)
        {
            // The base handler asks for every exception to be rethrown. Set operations that
            // consult a handler of this kind never swallow a comparison failure.
            return true;
        }

    }

    [global::System.Runtime.InteropServices.ComVisible(true)]
    public class TElStandardExceptionHandler : TElCustomExceptionHandler
    {
        public override bool HandleException(Exception Exception)
        {
            // Only these runtime failures and the two listed library error types are reported as
            // needing a rethrow. Every other exception counts as handled, and callers such as
            // TElSet comparisons then go on.
            return Exception is NullReferenceException || Exception is AccessViolationException || Exception is StackOverflowException || Exception is OutOfMemoryException || Exception is System.Runtime.InteropServices.COMException || Exception is EElNonCatchableError || Exception is EElLicenseError;
        }

    }

    [global::System.Runtime.InteropServices.ComVisible(true)]
    public class TElDebugExceptionHandler : TElStandardExceptionHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TElDebugExceptionHandler"/> class.
        /// </summary>
        public TElDebugExceptionHandler()
            : base()
        {
            // Output goes to standard error until Destination is changed.
            FDestination = TSBTraceDestination.tdDefault;
        }

        protected TSBTraceDestination FDestination;
        public override bool HandleException(Exception Exception)
        {
            // The rethrow decision comes only from the standard handler. Tracing never changes the
            // result.
            bool Result = base.HandleException(Exception);
            string Status;
            if (Result)
                Status = "Re-throwable ";
            else
                Status = "Handled ";
            // The message carries the verdict, the type name, the message and the stack trace, so
            // the log line shows whether the caller went on or rethrew.
            Status = Status + "exception of type " + Exception.GetType().Name + ": " + Exception.Message + "\r\n" + "Stack: " + Exception.StackTrace;
            switch (FDestination)
            {
                // The debugger and file destinations write nothing, yet the result is still
                // returned.
                case TSBTraceDestination.tdDebugger:
                    break;
                case TSBTraceDestination.tdFile:
                    break;
                case TSBTraceDestination.tdConsole:
                    Console.WriteLine(Status);
                    break;
                case TSBTraceDestination.tdDefault:
                // tdDefault and any value outside the enumeration both write to standard error.
                default:
                    Console.Error.WriteLine(Status);
                    break;
            }
            return Result;
        }

        public TSBTraceDestination Destination
        {
            get
            {
                return FDestination;
            }
            set
            {
                FDestination = value;
            }
        }
    }

#endregion ExceptionHandlers
#endregion Old routines

    
}
