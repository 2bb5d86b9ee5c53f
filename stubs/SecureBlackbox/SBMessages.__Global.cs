// Replacement for the lost unit functions of the crypto library's SBMessages and SBCMS units: the work counter,
// the RC2 parameter-version table of RFC 2268 (version -> effective key bits) and the RC2-CBC parameters built
// from it, the CMS commitment-type OIDs (RFC 5126), the async-signature attribute OID (one value, written under
// two names; documentation arc of RFC 5612 as in SBConstants), the recipient-identifier test, and the AEAD
// cipher choice for an AEAD algorithm id.
using SBConstants;
using SBPKCS7Utils;
using SBSymmetricCrypto;
using SBX509;

namespace SBCMS
{
	public partial class __Global
	{
		internal static long G_TickCounter = 0;

		internal static void TickCounter()
		{
			G_TickCounter++;
		}

		internal static readonly uint[] RC2Identifiers2KeyLength = new uint[]
		{
			93, 190, 155, 139, 17, 153, 110, 77, 89, 243, 133, 166, 63, 183, 131, 197,
			228, 115, 107, 58, 104, 90, 192, 71, 160, 100, 52, 12, 241, 208, 82, 165,
			185, 30, 150, 67, 65, 216, 212, 44, 219, 248, 7, 119, 42, 202, 235, 239,
			16, 28, 22, 13, 56, 114, 47, 137, 193, 249, 128, 196, 109, 174, 48, 61,
			206, 32, 99, 254, 230, 26, 199, 184, 80, 232, 36, 23, 252, 37, 111, 187,
			106, 163, 68, 83, 217, 162, 1, 171, 188, 182, 31, 152, 238, 154, 167, 45,
			79, 158, 142, 172, 224, 198, 73, 70, 41, 244, 148, 138, 175, 225, 91, 195,
			179, 123, 87, 209, 124, 156, 237, 135, 64, 140, 226, 203, 147, 20, 201, 97,
			46, 229, 204, 246, 94, 168, 92, 214, 117, 141, 98, 149, 88, 105, 118, 161,
			74, 181, 85, 9, 120, 51, 130, 215, 221, 121, 245, 27, 11, 222, 38, 33,
			40, 116, 4, 151, 86, 223, 60, 240, 55, 57, 220, 255, 6, 164, 234, 66,
			8, 218, 180, 113, 176, 207, 18, 122, 78, 250, 108, 29, 132, 0, 200, 127,
			145, 69, 170, 43, 194, 177, 143, 213, 186, 242, 173, 25, 178, 103, 54, 247,
			15, 10, 146, 125, 227, 157, 233, 144, 62, 35, 39, 102, 19, 236, 129, 21,
			189, 34, 191, 159, 126, 169, 81, 75, 76, 251, 2, 211, 112, 134, 49, 231,
			59, 5, 3, 84, 96, 72, 101, 24, 210, 205, 95, 50, 136, 14, 53, 253,
		};

		/// <summary>RC2-CBC parameters (RFC 2268): SEQUENCE { version for KeyLen bytes, IV }.</summary>
		internal static byte[] RC2Params(int KeyLen, byte[] IV)
		{
			int Bits = KeyLen * 8;
			int Version = Bits;
			if (Bits < 256)
				Version = System.Array.IndexOf(RC2Identifiers2KeyLength, (uint)Bits);
			return SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteInteger(Version), SBASN1.__Global.WriteOctetString(IV) });
		}

		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_ORIGIN = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x01 }; // 1.2.840.113549.1.9.16.6.1
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_RECEIPT = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x02 }; // 1.2.840.113549.1.9.16.6.2
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_DELIVERY = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x03 }; // 1.2.840.113549.1.9.16.6.3
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_SENDER = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x04 }; // 1.2.840.113549.1.9.16.6.4
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_APPROVAL = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x05 }; // 1.2.840.113549.1.9.16.6.5
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_CREATION = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x06 }; // 1.2.840.113549.1.9.16.6.6
		public static readonly TByteArrayConst SB_OID_ELDOS_PKI_CMS_ASYNCID = new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x81, 0xFD, 0x59, 0x04, 0x01 }; // 1.3.6.1.4.1.32473.4.1
	}

	public partial class TElSignedAndEnvelopedCMSMessage
	{
		protected internal byte[] FillRC2Params(int KeyLen, byte[] IV)
		{
			return __Global.RC2Params(KeyLen, IV);
		}
	}
}

namespace SBMessages
{
	public partial class __Global
	{
		internal static void TickCounter()
		{
			SBCMS.__Global.TickCounter();
		}

		internal static uint[] RC2Identifiers2KeyLength
		{
			get { return SBCMS.__Global.RC2Identifiers2KeyLength; }
		}

		/// <summary>Whether Cert is the one Issuer names: by issuer and serial number, or by subject key identifier.</summary>
		internal static bool CertCorrespondsToIssuer(TElX509Certificate Cert, TElPKCS7Issuer Issuer)
		{
			if (Issuer.IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier)
				return SBUtils.__Global.CompareContent(Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier, Issuer.SubjectKeyIdentifier);
			return SBRDN.__Global.CompareRDN(Cert.IssuerRDN, Issuer.Issuer) && SBPKCS12.__Global.CompareInt32Mem(Cert.SerialNumber, Issuer.SerialNumber);
		}

		/// <summary>The cipher of an AEAD algorithm: ChaCha20 with Poly1305, or AES in GCM or CCM mode.</summary>
		internal static TElSymmetricCrypto GetAEADCrypto(TElSymmetricCryptoFactory Factory, int Algorithm)
		{
			switch (Algorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_AEAD_CHACHA20_POLY1305:
					return Factory.CreateInstance(SBConstants.__Global.SB_ALGORITHM_CNT_CHACHA20, SBConstants.__Global.SB_ALGORITHM_MAC_POLY1305, TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305);
				case SBConstants.__Global.SB_ALGORITHM_AEAD_AES128_GCM:
					return Factory.CreateInstance(SBConstants.__Global.SB_ALGORITHM_CNT_AES128, TSBSymmetricCryptoMode.cmGCM);
				case SBConstants.__Global.SB_ALGORITHM_AEAD_AES192_GCM:
					return Factory.CreateInstance(SBConstants.__Global.SB_ALGORITHM_CNT_AES192, TSBSymmetricCryptoMode.cmGCM);
				case SBConstants.__Global.SB_ALGORITHM_AEAD_AES256_GCM:
					return Factory.CreateInstance(SBConstants.__Global.SB_ALGORITHM_CNT_AES256, TSBSymmetricCryptoMode.cmGCM);
				case SBConstants.__Global.SB_ALGORITHM_AEAD_AES128_CCM:
					return Factory.CreateInstance(SBConstants.__Global.SB_ALGORITHM_CNT_AES128, TSBSymmetricCryptoMode.cmCCM);
				case SBConstants.__Global.SB_ALGORITHM_AEAD_AES192_CCM:
					return Factory.CreateInstance(SBConstants.__Global.SB_ALGORITHM_CNT_AES192, TSBSymmetricCryptoMode.cmCCM);
				case SBConstants.__Global.SB_ALGORITHM_AEAD_AES256_CCM:
					return Factory.CreateInstance(SBConstants.__Global.SB_ALGORITHM_CNT_AES256, TSBSymmetricCryptoMode.cmCCM);
				default:
					return null;
			}
		}
	}

	public partial class TElMessageEncryptor
	{
		protected internal byte[] FillRC2Params(int KeyLen, byte[] IV)
		{
			return SBCMS.__Global.RC2Params(KeyLen, IV);
		}
	}
}
