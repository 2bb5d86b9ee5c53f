/*
 * Declares a three-level set of U2F exceptions: EElU2FError derives from ESecureBlackboxError, and
 * EElU2FProtocolError and EElU2FJSAPIError both derive from EElU2FError. Every constructor in the
 * three classes passes its arguments, unchanged and in order, to the base constructor with the
 * same signature, and adds no state or logic of its own. The signatures match level by level, so
 * an overload must exist in EElU2FError before either subclass can forward to it. Code elsewhere
 * in this document raises EElU2FError with a numeric code, a format string such as "Index out of
 * bounds ({0})." and an int argument.
 */
using System;

using System.Runtime.InteropServices;

using SBUtils;

namespace SBU2FCommon
{
	/// <summary>
	/// Unit adds no members of its own to __Global.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	} /* Unit */

	/// <summary>
	/// Catching this type also catches both subtypes declared below, because each of them derives
	/// from it.
	/// </summary>
	[ComVisible(true)]
	public class EElU2FError : ESecureBlackboxError
	{
		/// <summary>
		/// Overloads that take ASupplErrorCode carry a second code beside AErrorCode. Each mix of
		/// string and int parameters is a separate overload, so every combination binds to a
		/// matching signature without conversion.
		/// </summary>
		public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Overloads without a supplementary code accept up to four int parameters, while mixes of
		/// string and int parameters stop at three.
		/// </summary>
		public EElU2FError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElU2FError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// These overloads take a finished message instead of a format: one takes a flag named for
		/// inserting the error code, one takes an inner exception, and one takes a supplementary
		/// code.
		/// </summary>
		public EElU2FError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElU2FError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElU2FError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Message-only overload, which passes no error code to the base.
		/// </summary>
		public EElU2FError(string AMessage) : base(AMessage)
		{
		}
	} /* EElU2FError */

	/// <summary>
	/// Subtype of EElU2FError that callers can catch on its own. It mirrors every EElU2FError
	/// overload one for one.
	/// </summary>
	[ComVisible(true)]
	public class EElU2FProtocolError : EElU2FError
	{
		/// <summary>
		/// Forwards to the EElU2FError overload with the same parameters, and that overload
		/// forwards in turn to ESecureBlackboxError.
		/// </summary>
		public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// The int-only format overloads keep the same upper limit of four parameters as the parent
		/// class.
		/// </summary>
		public EElU2FProtocolError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElU2FProtocolError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FProtocolError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FProtocolError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FProtocolError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FProtocolError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FProtocolError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FProtocolError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FProtocolError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Finished-message overloads, forwarded unchanged just like the format-based ones above.
		/// </summary>
		public EElU2FProtocolError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElU2FProtocolError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElU2FProtocolError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Message-only overload, the final one in this type's set.
		/// </summary>
		public EElU2FProtocolError(string AMessage) : base(AMessage)
		{
		}
	} /* EElU2FProtocolError */

	/// <summary>
	/// Second subtype of EElU2FError with the same overload set, so a handler can tell it apart
	/// from EElU2FProtocolError by type alone.
	/// </summary>
	[ComVisible(true)]
	public class EElU2FJSAPIError : EElU2FError
	{
		/// <summary>
		/// Each constructor here forwards to the same-signature overload of EElU2FError, which
		/// forwards to ESecureBlackboxError.
		/// </summary>
		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Same four-int limit as in the parent class for formats without a supplementary code.
		/// </summary>
		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Keeps the inner exception chain intact by passing it unchanged to the base.
		/// </summary>
		public EElU2FJSAPIError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElU2FJSAPIError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Message-only overload, the final one in this type's set.
		/// </summary>
		public EElU2FJSAPIError(string AMessage) : base(AMessage)
		{
		}
	} /* EElU2FJSAPIError */

} /* namespace SBU2FCommon */
