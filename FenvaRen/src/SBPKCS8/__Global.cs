/*
 * Defines the PKCS8 error codes and message texts, and turns a code into an exception. The codes
 * are built on ERROR_FACILITY_PKCS8 (8960): OK is 0 and each error is 8960 plus 1 to 9, so
 * INVALID_FORMAT is 8960 + 2 = 8962. RaisePKCS8Error can convert the integer results returned by
 * the loading routines in this namespace into exceptions.
 */
namespace SBPKCS8 {
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Design;
using SBPublicKeyCrypto;
using SBConstants;
using SBMath;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBRSA;
using SBSHA;
using SBDSA;
using SBStrUtils;

	[ComVisible(true)]
  public class __Global {
	public const int ERROR_FACILITY_PKCS8 = 8960;

	public const int SB_PKCS8_ERROR_OK = 0;
	public const int SB_PKCS8_ERROR_INVALID_ASN_DATA = 8961;
	public const int SB_PKCS8_ERROR_INVALID_FORMAT = 8962;
	public const int SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM = 8963;
	public const int SB_PKCS8_ERROR_INVALID_PASSWORD = 8964;
	public const int SB_PKCS8_ERROR_INVALID_VERSION = 8965;
	public const int SB_PKCS8_ERROR_INVALID_PARAMETER = 8966;
	public const int SB_PKCS8_ERROR_UNKNOWN = 8967;
	public const int SB_PKCS8_ERROR_BUFFER_TOO_SMALL = 8968;
	public const int SB_PKCS8_ERROR_NO_PRIVATE_KEY = 8969;

	/// <summary>
	/// These texts are paired with codes in RaisePKCS8Error. sPKCS8Error carries a %d placeholder
	/// and is given the numeric code as its argument when a code has no text of its own.
	/// </summary>
	internal const string sInvalidASNData = "Invalid ASN.1 sequence";
	internal const string sInvalidFormat = "Invalid format";
	internal const string sInvalidVersion = "Invalid version";
	internal const string sUnsupportedAlgorithm = "Unsupported algorithm";
	internal const string sInvalidPassword = "Invalid password";
	internal const string sBufferTooSmall = "Buffer too small";
	internal const string sPKCS8Error = "PKCS8 error #%d";
	internal const string sInvalidParameter = "Invalid internal parameters";
	internal const string sUnknown = "Unknown error";

	/// <summary>
	/// Does nothing for 0 and throws EElPKCS8Error for any other value, so it can be called
	/// unconditionally after an operation. Each code with its own case gets its fixed message.
	/// NO_PRIVATE_KEY (8969) and any unlisted value fall to the default, so 8969 is thrown with the
	/// generic template and 8969 as its argument.
	/// </summary>
	public static void RaisePKCS8Error(int ErrorCode) { 
		if (ErrorCode != 0) { 
			switch (ErrorCode) { 
        case SB_PKCS8_ERROR_INVALID_ASN_DATA: 
          throw new EElPKCS8Error(ErrorCode, sInvalidASNData); 

        case SB_PKCS8_ERROR_INVALID_VERSION: 
          throw new EElPKCS8Error(ErrorCode, sInvalidVersion); 

        case SB_PKCS8_ERROR_INVALID_PASSWORD: 
          throw new EElPKCS8Error(ErrorCode, sInvalidPassword); 

        case SB_PKCS8_ERROR_BUFFER_TOO_SMALL: 
          throw new EElPKCS8Error(ErrorCode, sBufferTooSmall); 

        case SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM: 
          throw new EElPKCS8Error(ErrorCode, sUnsupportedAlgorithm); 

        case SB_PKCS8_ERROR_INVALID_FORMAT: 
          throw new EElPKCS8Error(ErrorCode, sInvalidFormat); 

        case SB_PKCS8_ERROR_INVALID_PARAMETER: 
          throw new EElPKCS8Error(ErrorCode, sInvalidParameter); 

        case SB_PKCS8_ERROR_UNKNOWN: 
          throw new EElPKCS8Error(ErrorCode, sUnknown); 

        default: { 
          throw new EElPKCS8Error(ErrorCode, sPKCS8Error, ErrorCode); 
        }
      }
    } 
  }
}
}
