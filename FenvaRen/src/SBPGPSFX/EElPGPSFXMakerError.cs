/*
 * Defines an exception type derived from ESecureBlackboxError that adds no state of its own. Every
 * constructor passes its arguments unchanged and in the same order to the matching base
 * constructor. The overloads differ in whether a supplementary error code comes second and in the
 * Int32 or string types of up to four parameters. The overload that runs is chosen at compile time
 * from the static types of the arguments.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using SBUtils;
using SBPublicKeyCrypto;
using SBPGPKeys;

namespace SBPGPSFX
{
    /// <summary>
    /// ComVisible(true) makes this public class visible to COM clients.
    /// </summary>
    [ComVisible(true)]
    public class EElPGPSFXMakerError : ESecureBlackboxError
    {

        /// <summary>
        /// Any substitution of Param1 and Param2 into AMessageFormat happens in the base
        /// constructor, not here.
        /// </summary>
        public EElPGPSFXMakerError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
        {}
        /// <summary>
        /// A call such as new EElPGPSFXMakerError(1, 2, "fmt", 7) binds here, because no other
        /// four-argument overload takes (Int32, Int32, string, Int32).
        /// </summary>
        public EElPGPSFXMakerError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
        {}
        /// <summary>
        /// This is the only overload that takes four format parameters, and all four are Int32.
        /// </summary>
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4): base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2, Int32 Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2) 
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2): base(AErrorCode, AMessageFormat, Param1, Param2) 
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2) 
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2): base(AErrorCode, AMessageFormat, Param1, Param2) 
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessageFormat, Int32 Param1): base(AErrorCode, AMessageFormat, Param1) 
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessageFormat, string Param1): base(AErrorCode, AMessageFormat, Param1) 
        {}
        /// <summary>
        /// Passing true or false as the third argument selects this overload over the string and
        /// Int32 ones.
        /// </summary>
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {}

        /// <summary>
        /// A bare null third argument matches both this overload and the (Int32, string, string)
        /// one, so such a call needs a cast to compile.
        /// </summary>
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessage, System.Exception InnerException): base(AErrorCode, AMessage, InnerException) 
        {}
        /// <summary>
        /// Argument order separates this from the string-second forms: (5, 3, "msg") binds here,
        /// while (5, "msg", 3) binds to the (Int32, string, Int32) overload.
        /// </summary>
        public EElPGPSFXMakerError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessage): base(AErrorCode, ASupplErrorCode, AMessage) 
        {}
        public EElPGPSFXMakerError(Int32 AErrorCode, string AMessage): base(AErrorCode, AMessage) 
        {}
        /// <summary>
        /// This is the only overload that takes no error code.
        /// </summary>
        public EElPGPSFXMakerError(string AMessage): base(AMessage) 
        {}
    }
}
