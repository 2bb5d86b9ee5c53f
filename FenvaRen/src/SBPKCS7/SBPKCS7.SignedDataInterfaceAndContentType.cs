/*
 * Declares the common COM-visible interface of PKCS#7 signed-data objects and the enum of PKCS#7
 * content types. The interface exposes each value both as a Get or Set method and as a property,
 * so an implementer has to provide both forms.
 */
using System;
using System.Runtime.InteropServices;
using SBCustomCertStorage;
using SBCRLStorage;
using SBOCSPStorage;

namespace SBPKCS7
{
	[ComVisible(true)]
	public interface IElPKCS7SignedDataCommon
	{
		byte[] GetContentType();
		void SetContentType(byte[] V);
		/// <summary>
		/// Takes an index, and SignerCount gives the count that bounds it.
		/// </summary>
		TElPKCS7Signer GetSigner(int Index);
		int GetSignerCount();
		TElMemoryCertStorage GetCertificates();
		TElMemoryCRLStorage GetCRLs();
		TElOCSPResponseStorage GetOCSPs();
		byte[] GetEncodedCertificates();
		byte[] GetEncodedCRLs();
		byte[] GetEnvelopedContentPrefix();
		byte[] GetEnvelopedContentPostfix();
		/// <summary>
		/// Two independent flags choose whether content is serialized and whether certificates and
		/// CRLs are serialized.
		/// </summary>
		void PreSerialize(bool SerializeContent, bool SerializeCertsAndCrls);

		byte[] ContentType { get; set; }
		int SignerCount { get; }
		TElMemoryCertStorage Certificates { get; }
		TElMemoryCRLStorage CRLs { get; }
		TElOCSPResponseStorage OCSPs { get; }
		byte[] EncodedCertificates { get; }
		byte[] EncodedCRLs { get; }
		byte[] EnvelopedContentPrefix { get; }
		byte[] EnvelopedContentPostfix { get; }
	}

	[ComVisible(true)]
	public enum TSBPKCS7ContentType : int
	{
		/// <summary>
		/// ctData is 0, the default of this enum.
		/// </summary>
		ctData = 0,
		ctSignedData = 1,
		ctEnvelopedData = 2,
		ctSignedAndEnvelopedData = 3,
		ctDigestedData = 4,
		ctEncryptedData = 5,
		ctAuthenticatedData = 6,
		ctCompressedData = 7,
		ctTimestampedData = 8,
		ctAuthEnvelopedData = 9,
		/// <summary>
		/// ctUnknown comes last at 10, after every named content type.
		/// </summary>
		ctUnknown = 10
	}
}
