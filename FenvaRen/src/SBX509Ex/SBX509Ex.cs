/*
 * Holds the fixed English message texts for X.509 error cases, such as a missing private key, an
 * unknown or mismatched algorithm, an oversized serial number, or certificate generation that has
 * not begun. Unit derives from __Global and adds nothing.
 */
using System.Runtime.InteropServices;
namespace SBX509Ex
{
	[ComVisible(true)]
	public class __Global
	{
		internal const string SPrivateKeyNotFound = "Private key not found";
		internal const string SUnknownAlgorithm = "Unknown algorithm";
		internal const string SInvalidPointer = "Invalid pointer";
		internal const string SInvalidRequestSignature = "Invalid request signature";
		internal const string SPublicKeyTooLong = "Public key is too long";
		internal const string SInvalidPublicKeyAlgorithm = "Invalid public key algorithm";
		internal const string SInternalError = "Internal Error. Please contact SecureBlackbox support for details.";
		/// <summary>
		/// The text itself gives the 20-byte limit and names SetLongSerialNumber as the way to
		/// override the check.
		/// </summary>
		internal const string SSerialTooLong = "Serial number too long (longer than 20 bytes). Use SetLongSerialNumber method to override the check.";
		internal const string SCertIsNotBeingGenerated = "Certificate is not being generated (use BeginGenerate() method)";
		internal const string SInvalidSignatureAlgorithm = "Invalid signature algorithm";
		internal const string SSignatureAlgorithmMismatch = "Signature algorithm mismatch";
	}
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}
