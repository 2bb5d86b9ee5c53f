/*
 * Defines the exception type the Punycode routines throw, a public, COM-visible subclass of
 * ESecureBlackboxError. In this unit the internal codecs pass one of the SB_PUNYCODE codes with a
 * fixed text to the code-and-message constructor. Every constructor forwards its arguments
 * unchanged to the base constructor with the same parameters, so storing the codes and building
 * the message happen there.
 */
using SBUtils;
using System;
using System.Runtime.InteropServices;

namespace SBPunycode
{
	
	/// <summary>
	/// COM-visible, so the exception type is exposed to COM clients as well as to .NET callers.
	/// </summary>
	[ComVisible(true)]
	public class EElPunycodeError : ESecureBlackboxError
	{
		
		public EElPunycodeError(string AMessage) : base(AMessage)
		{
		}
		
		/// <summary>
		/// The form used by the codecs in this unit: an SB_PUNYCODE code and a message text.
		/// </summary>
		public EElPunycodeError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// (1, 2, "x") binds here with 2 as supplementary code; (1, "x", 2) binds to the int format
		/// form.
		/// </summary>
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Passes the underlying exception to the base with the code and message.
		/// </summary>
		public EElPunycodeError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// A bool third argument picks this form; a string there picks the format form below.
		/// </summary>
		public EElPunycodeError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// The format forms hand AMessageFormat and its one to four values to the base overload of
		/// the same signature.
		/// </summary>
		public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
