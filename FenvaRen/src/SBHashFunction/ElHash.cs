/*
 * Defines two exception types for hash-function errors, each a thin layer over
 * ESecureBlackboxError. EElHashFunctionError mirrors a set of base constructor overloads, and
 * EElHashFunctionUnsupportedError derives from it and repeats the same set of signatures. Every
 * constructor hands its arguments straight to its base in the same order and adds no fields or
 * logic. Message text, error codes and any inner exception are therefore handled entirely by
 * ESecureBlackboxError.
 */
using System;
using System.Runtime.InteropServices;

using SBUtils;

namespace SBHashFunction
{
	/// <summary>
	/// ComVisible(true) marks the type as visible to COM interop as well as to .NET callers.
	/// </summary>
	[ComVisible(true)]
	public class EElHashFunctionError: ESecureBlackboxError
	{
		/// <summary>
		/// The message-only form supplies no error code, so any code value comes from the base for
		/// this overload.
		/// </summary>
		public EElHashFunctionError(String AMessage) : base(AMessage) {}

		public EElHashFunctionError(Int32 AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}

		/// <summary>
		/// ASupplErrorCode goes in second position, between the primary code and the message.
		/// Swapping the two Int32 arguments still compiles but gives them each other's roles.
		/// </summary>
		public EElHashFunctionError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) {}

		public EElHashFunctionError(Int32 AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}

		/// <summary>
		/// AInsertErrorCodeToMessage is only forwarded; the base decides how it affects the final
		/// message text.
		/// </summary>
		public EElHashFunctionError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		/// <summary>
		/// The overloads from here take a format string plus typed parameters. The static types of
		/// the arguments pick the overload, so an Int32 where a String was meant selects a
		/// different overload rather than being converted.
		/// </summary>
		public EElHashFunctionError(Int32 AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {}

		public EElHashFunctionError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1) {}

		/// <summary>
		/// String and Int32 parameters appear in both orders, here and in the next overload. The
		/// order at the call site picks the overload and is kept when the arguments are passed to
		/// the base.
		/// </summary>
		public EElHashFunctionError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElHashFunctionError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElHashFunctionError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		/// <summary>
		/// The supplementary-code variants with format parameters cover fewer combinations than the
		/// plain-code set. For example, there is no String-then-Int32 form, so such a call will not
		/// compile against this type.
		/// </summary>
		public EElHashFunctionError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElHashFunctionError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElHashFunctionError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <summary>
	/// Derives from EElHashFunctionError rather than straight from ESecureBlackboxError. Handlers
	/// can therefore catch the unsupported case on its own or together with the other hash-function
	/// errors.
	/// </summary>
	[ComVisible(true)]
	public class EElHashFunctionUnsupportedError: EElHashFunctionError
	{
		/// <summary>
		/// Each overload below repeats a parent signature and forwards to it, because C#
		/// constructors are not inherited. Removing one makes that argument combination unavailable
		/// on this type.
		/// </summary>
		public EElHashFunctionUnsupportedError(String AMessage) : base(AMessage) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}

		/// <summary>
		/// As in the parent, the three- and four-parameter forms take only a String followed by
		/// Int32s, or Int32s alone.
		/// </summary>
		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		/// <summary>
		/// This type has the same supplementary-code gap as its parent: there is no
		/// String-then-Int32 overload here either.
		/// </summary>
		public EElHashFunctionUnsupportedError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElHashFunctionUnsupportedError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
}
