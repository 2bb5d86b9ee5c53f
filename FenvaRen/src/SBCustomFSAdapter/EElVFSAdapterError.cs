/*
 * Declares the exception type for virtual file system adapter failures. It adds no state or
 * behavior of its own. Each constructor passes its arguments unchanged to the ESecureBlackboxError
 * constructor with the same parameter list, so message building and error-code storage happen in
 * the base class.
 */
using System;
using System.Security.Permissions;
using SBUtils;

namespace SBCustomFSAdapter
{
	/// <summary>
	/// The ComVisible(true) attribute exposes this exception type to COM clients, as it does for
	/// the other types in this namespace.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElVFSAdapterError : ESecureBlackboxError
	{
		/// <summary>
		/// This is the message-only form and the only overload that takes no error code.
		/// </summary>
		public EElVFSAdapterError(String AMessage) : base(AMessage) {}
		public EElVFSAdapterError(Int32 AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}
		/// <summary>
		/// ASupplErrorCode is a second code carried next to AErrorCode. Every overload that takes
		/// it keeps the same argument order: main code, supplementary code, then message or format.
		/// </summary>
		public EElVFSAdapterError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		/// <summary>
		/// Passes the causing exception to the base constructor together with the code and message.
		/// </summary>
		public EElVFSAdapterError(Int32 AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElVFSAdapterError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		/// <summary>
		/// The following overloads take a format string followed by one to four String or Int32
		/// parameters. C# picks the overload from the static argument types, so (code, fmt, "x", 5)
		/// binds to the String, Int32 form and (code, fmt, 5, "x") binds to the Int32, String form.
		/// </summary>
		public EElVFSAdapterError(Int32 AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElVFSAdapterError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElVFSAdapterError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElVFSAdapterError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElVFSAdapterError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElVFSAdapterError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElVFSAdapterError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElVFSAdapterError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElVFSAdapterError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		/// <summary>
		/// These are the same parameter-bearing forms as above, with the supplementary code
		/// inserted after AErrorCode.
		/// </summary>
		public EElVFSAdapterError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElVFSAdapterError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElVFSAdapterError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElVFSAdapterError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElVFSAdapterError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
}
