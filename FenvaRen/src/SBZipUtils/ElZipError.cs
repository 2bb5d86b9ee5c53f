/*
 * Two exception types for the zip code: EElZipError derives from ESecureBlackboxError, and
 * EElZipFatalError derives from EElZipError. Neither adds fields or logic. Every constructor hands
 * its arguments straight to the base constructor with the same parameter list, so message
 * formatting and error-code storage are whatever ESecureBlackboxError does with them. The
 * constructor lists of the two classes match one for one, so a throw site can switch between them
 * without changing its arguments. Because the fatal type is a subclass, a catch clause for
 * EElZipError also catches EElZipFatalError, so a handler that treats fatal errors apart needs its
 * EElZipFatalError clause first.
 */
using System;
using SBUtils;
using SBStrUtils;
		
		namespace SBZipUtils
		{
		/// <summary>
		/// Carries an error code, plus a second code in the overloads that take ASupplErrorCode;
		/// the remaining arguments are either a plain message or a format string with up to four
		/// int or string parameters.
		/// </summary>
		internal class EElZipError : ESecureBlackboxError
		{
			/// <summary>
			/// In these overloads the int after AErrorCode is the supplementary code, so argument
			/// order picks the meaning: new EElZipError(c, s, "text") binds the plain-message
			/// overload with a supplementary code, while new EElZipError(c, "fmt", 5) binds the
			/// format overload with Param1 = 5.
			/// </summary>
			public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
				: 			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
				: 			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
				: 			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
				: 			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
			{
			}
			public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
				: 			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
			{
			}
			/// <summary>
			/// From here on there is no supplementary code, and the types and order of the
			/// parameters select the overload, e.g. (code, fmt, "a", 3) binds the string-then-int
			/// overload.
			/// </summary>
			public EElZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
			{
			}
			public EElZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
			{
			}
			public EElZipError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
			{
			}
			public EElZipError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipError(int AErrorCode, string AMessageFormat, int Param1)
				: 			base(AErrorCode, AMessageFormat, Param1)
			{
			}
			public EElZipError(int AErrorCode, string AMessageFormat, string Param1)
				: 			base(AErrorCode, AMessageFormat, Param1)
			{
			}
			/// <summary>
			/// Same shape as the format and inner-exception overloads but ending in a bool, which
			/// goes to the base constructor untouched.
			/// </summary>
			public EElZipError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
				: 			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
			{
			}
			public EElZipError(int AErrorCode, string AMessage, Exception InnerException)
				: 			base(AErrorCode, AMessage, InnerException)
			{
			}
			public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessage)
				: 			base(AErrorCode, ASupplErrorCode, AMessage)
			{
			}
			public EElZipError(int AErrorCode, string AMessage)
				: 			base(AErrorCode, AMessage)
			{
			}
			/// <summary>
			/// Message only, with no error code argument at all.
			/// </summary>
			public EElZipError(string AMessage)
				: 			base(AMessage)
			{
			}
		}
		
		/// <summary>
		/// Fatal variant whose constructors each forward to the EElZipError overload of identical
		/// signature; it adds nothing but its type, which is what lets a catch clause tell fatal
		/// failures apart.
		/// </summary>
		internal class EElZipFatalError : EElZipError
		{
			public EElZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
				: 			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
				: 			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
				: 			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
				: 			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
			{
			}
			public EElZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
				: 			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
				: 			base(AErrorCode, AMessageFormat, Param1, Param2)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessageFormat, int Param1)
				: 			base(AErrorCode, AMessageFormat, Param1)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessageFormat, string Param1)
				: 			base(AErrorCode, AMessageFormat, Param1)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
				: 			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessage, Exception InnerException)
				: 			base(AErrorCode, AMessage, InnerException)
			{
			}
			public EElZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessage)
				: 			base(AErrorCode, ASupplErrorCode, AMessage)
			{
			}
			public EElZipFatalError(int AErrorCode, string AMessage)
				: 			base(AErrorCode, AMessage)
			{
			}
			public EElZipFatalError(string AMessage)
				: 			base(AMessage)
			{
			}
		}
	}
