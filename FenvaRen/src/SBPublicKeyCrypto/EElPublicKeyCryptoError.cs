/*
 * Defines two exception types for public key operations that add no state or logic of their own.
 * Every constructor passes its arguments unchanged to the base constructor with the same parameter
 * list, so message formatting and error-code handling come entirely from ESecureBlackboxError.
 * EElPublicKeyCryptoAsyncError derives from EElPublicKeyCryptoError and repeats the same
 * constructor set. A catch block for EElPublicKeyCryptoError therefore also catches the
 * asynchronous variant, while a catch for the async type alone lets synchronous errors pass.
 */
using System;
using System.Runtime.InteropServices;

using SBUtils;
using Unit = SBPublicKeyCrypto;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// The exception raised by public key cryptographic operations.
	/// </summary>
	[ComVisible(true)]
	public class EElPublicKeyCryptoError : ESecureBlackboxError
	{
		/// <summary>
		/// Message-only form; it passes just the text, leaving any error code to the base
		/// constructor's own handling.
		/// </summary>
		public EElPublicKeyCryptoError(string AMessage) : base(AMessage)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{ }
		
		/// <summary>
		/// ASupplErrorCode carries a second code beside AErrorCode, and both go to the base in that
		/// order; swapping them at a call site still compiles but stores the wrong values.
		/// </summary>
		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{ }
		
		/// <summary>
		/// Use this form when rethrowing a lower-level failure, so the caught exception is passed
		/// on with the new code and message instead of being dropped.
		/// </summary>
		public EElPublicKeyCryptoError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{ }
		
		/// <summary>
		/// AInsertErrorCodeToMessage is only forwarded; whether and how the code appears in the
		/// text is decided by the base class.
		/// </summary>
		public EElPublicKeyCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{ }
		
		/// <summary>
		/// The Param overloads take a format string plus typed arguments, and each string/int
		/// combination is a separate overload matching a base constructor. Adding a new argument
		/// pattern means adding it here and in EElPublicKeyCryptoAsyncError to keep both sets
		/// aligned.
		/// </summary>
		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{ }

		/// <summary>
		/// These forms combine the supplementary code with a format string; the argument order is
		/// code, supplementary code, format, then parameters.
		/// </summary>
		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }
	}
	
	
	/// <summary>
	/// The public key cryptographic exception for operations run in the non-blocking mode.
	/// </summary>
	[ComVisible(true)]
	public class EElPublicKeyCryptoAsyncError : EElPublicKeyCryptoError
	{
		/// <summary>
		/// Each constructor here forwards to the EElPublicKeyCryptoError constructor with the same
		/// signature, which in turn forwards to the base, so the two classes accept exactly the
		/// same argument lists.
		/// </summary>
		public EElPublicKeyCryptoAsyncError(string AMessage) : base(AMessage)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{ }

		public EElPublicKeyCryptoAsyncError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{ }

		/// <summary>
		/// These mirror the parent's supplementary-code format overloads one for one; keep the two
		/// lists in step when either changes.
		/// </summary>
		public EElPublicKeyCryptoAsyncError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }
		
		public EElPublicKeyCryptoAsyncError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }
	}
}
