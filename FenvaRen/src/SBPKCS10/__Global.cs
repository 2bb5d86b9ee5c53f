/*
 * Holds the constants for the PKCS#10 unit: format codes for request data (unknown, DER, PEM),
 * option values, and the exception messages used internally. Unit inherits everything from
 * __Global, so each constant can be reached through either class name.
 */
using SBUtils;
using SBPKCS10;
namespace SBPKCS10
{
	#region Unit SBPKCS10
	
using SBASN1;

using SBASN1Tree;

using SBCustomCertStorage;

using SBRSA;



using SBStrUtils;

using SBX509;

using SBPEM;


using SBUtils;


using SBMD;
	
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		public __Global()
		{
		}
		public const int crfUnknown = 0;
		public const int crfDER = 1;
		public const int crfPEM = 2;
		/// <summary>
		/// The option values 1, 2 and 4 are distinct bits, so they can be combined with bitwise OR;
		/// for example, 1 | 4 gives 5.
		/// </summary>
		public const short croGenerateKeyIdentifier = 1;
		public const short croUseMSExtensionIdentifier = 2;
		public const short croAutoAdjustTagTypes = 4;
		
		
		internal const string SExceptionInvalidFormat = "Invalid PKCS10 data";
		
		internal const string SExceptionInvalidAlgorithm = "Invalid public key algorithm";
		
		internal const string SExceptionInvalidSignatureAlgorithm = "Invalid signature algorithm";
		
		internal const string SExceptionInvalidPEMData = "Invalid PEM data";
		
		internal const string SExceptionPrivateKeyNotAvailable = "Private key is not available";
	}
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
	
	#endregion
}
