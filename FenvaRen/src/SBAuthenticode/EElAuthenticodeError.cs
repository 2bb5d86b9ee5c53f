/*
 * Defines the Authenticode-specific exception type as a thin subclass of ESecureBlackboxError, so
 * errors from this area can be told apart from the library's other errors by type. Each
 * constructor forwards its arguments unchanged to the base constructor with the same parameter
 * list and adds no fields or logic, so any message formatting and error-code handling happen in
 * the base class.
 */
using SBUtils;
using System;
using System.Security.Cryptography.X509Certificates;

namespace SBAuthenticode
{
	/// <summary>
	/// Declared internal, so code outside this assembly can name only the base type when catching
	/// it.
	/// </summary>
	internal class EElAuthenticodeError : ESecureBlackboxError
	{
		/// <summary>
		/// Overloads taking ASupplErrorCode carry a second code next to AErrorCode, and the rest
		/// take only the main code. Within each group the overloads differ only in how many format
		/// arguments follow AMessageFormat and whether each one is an int or a string.
		/// </summary>
		public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElAuthenticodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElAuthenticodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElAuthenticodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElAuthenticodeError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAuthenticodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAuthenticodeError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAuthenticodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAuthenticodeError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElAuthenticodeError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// AInsertErrorCodeToMessage is passed through untouched; whether the code is added to
		/// AMessage is up to the base constructor.
		/// </summary>
		public EElAuthenticodeError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// The only overload that takes a cause; InnerException goes to the base together with the
		/// code and message.
		/// </summary>
		public EElAuthenticodeError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElAuthenticodeError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// The only overload that takes no error code at all.
		/// </summary>
		public EElAuthenticodeError(string AMessage) : base(AMessage)
		{
		}
	}
}
