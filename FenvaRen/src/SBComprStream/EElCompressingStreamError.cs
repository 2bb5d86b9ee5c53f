/*
 * Defines a distinct exception type, derived from ESecureBlackboxError, that callers can catch
 * apart from its base. It carries an error code, an optional supplementary code, and either a
 * message or a message format with up to four int or string values. Each constructor passes its
 * arguments, unchanged and in the same order, to the base constructor with the same parameter
 * list, so storing and formatting happen in the base class.
 */
using SBUtils;
using System;

namespace SBComprStream
{	
	/// <summary>
	/// Internal, so only code in this assembly can construct it; code outside can handle it only
	/// through a public base type.
	/// </summary>
	internal class EElCompressingStreamError : ESecureBlackboxError
	{		
		public EElCompressingStreamError(string AMessage) : base(AMessage)
		{
		}
		
		/// <summary>
		/// Plain code-and-message form; a message with no code goes to the constructor above.
		/// </summary>
		public EElCompressingStreamError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Overloads are picked by argument types: (1, 2, "x") binds here, while (1, "x", 2) binds
		/// to the format form that takes one int value.
		/// </summary>
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Hands the causing exception to the base together with the code and message.
		/// </summary>
		public EElCompressingStreamError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// A bool third argument selects this form; a string third argument selects the format form
		/// below.
		/// </summary>
		public EElCompressingStreamError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// From here on AMessageFormat goes, with one to four values, to the base overload with
		/// identical types; nothing is checked or formatted here.
		/// </summary>
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// These forms combine the supplementary code with a format and one or two values.
		/// </summary>
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
