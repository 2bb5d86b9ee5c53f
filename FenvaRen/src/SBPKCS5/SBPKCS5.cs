/*
 * Five exception types that declare nothing but constructors, so the type itself is all that tells
 * one error from another in a catch clause. Four of them sit under EElPKCS5Error, which derives
 * from SBUtils.ESecureBlackboxError. EElRouteOneOTPError derives from that same base directly, so
 * a handler for EElPKCS5Error does not catch it. Every class declares the same nineteen
 * constructor signatures, and each constructor passes its arguments unchanged to the base
 * constructor with the same parameters. What an error code, supplementary code or format parameter
 * means is therefore settled in the base class. C# does not inherit constructors, so a signature
 * added to or removed from one class has to be repeated in the others to keep them interchangeable
 * where they are constructed.
 */
using System;
using SBUtils;
using System.Runtime.InteropServices;

namespace SBPKCS5
{
    
    /// <summary>
    /// Root of the PKCS5 branch. A catch for this type also takes the four subclasses below. A try
    /// statement that must treat them differently has to list the subclass catch clauses first,
    /// because C# rejects a catch for a derived type placed after a catch for its base.
    /// ComVisible(true) exposes the class to COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class EElPKCS5Error : SBUtils.ESecureBlackboxError {		
		/// <summary>
		/// This is the only overload without an error code argument, and the message is passed
		/// through as given.
		/// </summary>
		public EElPKCS5Error(string AMessage) : base(AMessage) {}
		public EElPKCS5Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		/// <summary>
		/// Carries a causing exception. A literal null as the third argument does not compile,
		/// because it fits both this overload and the (int, string, string) format overload and
		/// neither is more specific. Cast the null to System.Exception or to string to pick one.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		/// <summary>
		/// A bool in third place selects this overload, e.g. (7, "text", true). Any effect of the
		/// flag on the message is decided by the base constructor.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		/// <summary>
		/// From here on, AMessageFormat takes the place of AMessage. The overloads differ only in
		/// the count, order and static types of the trailing parameters, so the arguments at the
		/// call site choose among them. For example, (7, "fmt", "a") binds here, while (7, "fmt",
		/// 5) binds to the next overload.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		/// <summary>
		/// Parameter order is part of the signature, so this and the next overload are distinct.
		/// Swapping the arguments, as in (7, "fmt", 5, "a") against (7, "fmt", "a", 5), silently
		/// selects the other overload instead of failing.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		/// <summary>
		/// Among the forms without a supplementary code, the three-parameter ones take a string or
		/// an int followed by two ints. A call such as (7, "fmt", "a", "b", "c") matches nothing in
		/// this class and fails to compile.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		/// <summary>
		/// The widest form, with four int parameters. No overload of this length accepts a string
		/// parameter.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		/// <summary>
		/// The overloads with ASupplErrorCode start here and are chosen by an int in second
		/// position. For example, (7, 2, "fmt", "a") binds here, while (7, "fmt", "a") binds to the
		/// form without a supplementary code.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		/// <summary>
		/// The supplementary-code forms stop at two format parameters. A call such as (7, 2, "fmt",
		/// 1, 2, 3) matches no overload, since the only six-argument form expects a string in
		/// second place.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <summary>
	/// Adds no members to EElPKCS5Error, so callers can tell it apart only through its type. As
	/// with every subclass here, its catch clause must come before one for EElPKCS5Error in the
	/// same try statement.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class EElPKCS5UnsupportedError : EElPKCS5Error {		
		/// <summary>
		/// The constructors below mirror the EElPKCS5Error overloads one for one. Overload
		/// resolution, including the null ambiguity on the InnerException form, behaves exactly as
		/// it does there.
		/// </summary>
		public EElPKCS5UnsupportedError(string AMessage) : base(AMessage) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <summary>
	/// A second subclass with no members of its own. A handler written for EElPKCS5UnsupportedError
	/// does not receive it, because the two are siblings and neither derives from the other.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class EElPKCS5InternalError : EElPKCS5Error {		
		/// <summary>
		/// Each constructor forwards to the EElPKCS5Error constructor with the same parameter list,
		/// which in turn forwards to SBUtils.ESecureBlackboxError.
		/// </summary>
		public EElPKCS5InternalError(string AMessage) : base(AMessage) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <summary>
	/// A third member-less subclass of EElPKCS5Error. Only catch clauses naming this type,
	/// EElPKCS5Error or a base of it will receive instances.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class EElPKCS5InvalidParameterError : EElPKCS5Error {		
		/// <summary>
		/// The overload set repeats the one in EElPKCS5Error, so a construction expression for any
		/// sibling compiles here unchanged once the type name is swapped.
		/// </summary>
		public EElPKCS5InvalidParameterError(string AMessage) : base(AMessage) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <summary>
	/// The fourth member-less subclass of EElPKCS5Error, distinguished from its siblings only by
	/// its type.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class EElPKCS5InvalidPasswordError : EElPKCS5Error {		
		/// <summary>
		/// As with the other subclasses, every constructor passes its arguments straight through to
		/// the matching EElPKCS5Error constructor, with no checks or changes of its own.
		/// </summary>
		public EElPKCS5InvalidPasswordError(string AMessage) : base(AMessage) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <summary>
	/// A sibling of EElPKCS5Error rather than a subclass, sharing only the
	/// SBUtils.ESecureBlackboxError base. A catch for EElPKCS5Error lets it pass, while a catch for
	/// ESecureBlackboxError takes both branches.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class EElRouteOneOTPError : SBUtils.ESecureBlackboxError {		
		/// <summary>
		/// These constructors forward directly to SBUtils.ESecureBlackboxError without going
		/// through EElPKCS5Error. The signature set matches the other classes, so calls can move
		/// between them by changing only the type name.
		/// </summary>
		public EElRouteOneOTPError(string AMessage) : base(AMessage) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElRouteOneOTPError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		/// <summary>
		/// InnerException reaches the shared base here without passing through EElPKCS5Error. The
		/// same null ambiguity against the (int, string, string) overload applies.
		/// </summary>
		public EElRouteOneOTPError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElRouteOneOTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		/// <summary>
		/// As in the other classes, an int in second position selects the supplementary-code
		/// overloads that follow.
		/// </summary>
		public EElRouteOneOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElRouteOneOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElRouteOneOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElRouteOneOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElRouteOneOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

}
