/*
 * Defines the exception type for errors raised by this JWT library. Every constructor only
 * forwards its arguments unchanged to the matching constructor of SBUtils.ESecureBlackboxError, so
 * message formatting and code storage happen in that base class. The overloads differ in whether a
 * supplementary code is given and in how many string or int values accompany the message format.
 */
using System;
using System.Runtime.InteropServices;
namespace SBJWCrypto
{
	
	/// <summary>
	/// JWT Library exception.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElJWCryptoError : SBUtils.ESecureBlackboxError
	{
		/// <summary>
		/// Overloads with ASupplErrorCode pass a second code next to AErrorCode. The order of
		/// string and int parameters picks which base overload receives each value, so a caller
		/// chooses the overload by the types of the values it has.
		/// </summary>
		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
	

		/// <summary>
		/// Without a supplementary code, up to four int values or a mix of string and int values
		/// can go with AMessageFormat.
		/// </summary>
		public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }


		public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
	 
		public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		
		/// <summary>
		/// The bool is handed to the base constructor as-is, and no format values are passed with
		/// AMessage.
		/// </summary>
		public EElJWCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

		/// <summary>
		/// Forwards the caught exception to the base constructor so the earlier failure stays
		/// linked to this error.
		/// </summary>
		public EElJWCryptoError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

		public EElJWCryptoError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

		/// <summary>
		/// This overload passes only the message and supplies no error code to the base.
		/// </summary>
		public EElJWCryptoError(string AMessage) : base(AMessage) { }
		

	}
}
