/*
 * An exception type for the ECIES crypto unit that adds no state or behaviour of its own. Every
 * constructor passes its arguments unchanged to the matching ESecureBlackboxError constructor. The
 * overloads differ only in whether a supplementary error code is given and in the mix of int and
 * string values that fill the message format.
 */
using System;
using SBUtils;
using System.Runtime.InteropServices;

namespace SBECIESCrypto {
	[ComVisible(true)]
	public class EElECIESCryptoError : ESecureBlackboxError
	{
		/// <summary>
		/// These five overloads take a supplementary error code after the main code and one or two
		/// format parameters, as int or string.
		/// </summary>
		public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		/// <summary>
		/// From here on, the overloads take no supplementary code and accept up to four format
		/// parameters in the int and string combinations listed.
		/// </summary>
		public EElECIESCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		
		public EElECIESCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public EElECIESCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public EElECIESCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElECIESCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElECIESCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElECIESCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElECIESCryptoError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1) {}
		
		public EElECIESCryptoError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1) {}
		
		/// <summary>
		/// The flag is passed straight to the base class, which decides whether the error code is
		/// inserted into the message.
		/// </summary>
		public EElECIESCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		
		/// <summary>
		/// Keeps the causing exception as the inner exception, so callers can trace the original
		/// failure.
		/// </summary>
		public EElECIESCryptoError(int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException) {}

		public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) {}

		public EElECIESCryptoError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage) {}

		/// <summary>
		/// The only overload without an error code; the base class supplies whatever code it uses
		/// for this case.
		/// </summary>
		public EElECIESCryptoError(string AMessage)
			: base(AMessage) {}
	}
}
