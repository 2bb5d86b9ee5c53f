// Replacement for lost private members of the crypto library's TElX509Certificate (SBX509 unit): reading a name
// into an RDN, and the password key derivation and triple-DES CBC decryption that LoadKeyFromBufferPKCS15 uses
// (PBKDF2 with HMAC-SHA1, and DES-EDE3-CBC through BouncyCastle's engine).
using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using SBASN1Tree;

namespace SBX509
{
	public partial class TElX509Certificate
	{
		private void LoadRDN(TElASN1CustomTag Tag, SBRDN.TElRelativeDistinguishedName RDN)
		{
			RDN.LoadFromTag(TElASN1CustomTag.AsConstrainedTag(Tag));
		}

		private static void PVK_DeriveKey15(string Password, byte[] Salt, int Rounds, int KeyLength, ref byte[] Key)
		{
			Pkcs5S2ParametersGenerator Generator = new Pkcs5S2ParametersGenerator();
			Generator.Init(System.Text.Encoding.UTF8.GetBytes(Password ?? ""), Salt, Rounds);
			Key = ((KeyParameter)Generator.GenerateDerivedParameters("DESEDE", KeyLength * 8)).GetKey();
		}

		/// <summary>
		/// Decrypts InSize bytes of InBuf from InIndex with DES-EDE3-CBC into OutBuf at OutIndex; with Padding the
		/// PKCS #5 padding is removed. Returns the number of plain bytes.
		/// </summary>
		private static int EDE_CBC_Decrypt(byte[] Key, byte[] IV, byte[] InBuf, int InIndex, int InSize, ref byte[] OutBuf, int OutIndex, bool Padding)
		{
			CbcBlockCipher Cipher = new CbcBlockCipher(new DesEdeEngine());
			Cipher.Init(false, new ParametersWithIV(new DesEdeParameters(Key), IV, 0, 8));
			byte[] Plain = new byte[InSize];
			for (int i = 0; i + 8 <= InSize; i += 8)
				Cipher.ProcessBlock(InBuf, InIndex + i, Plain, i);
			int Len = InSize - (InSize % 8);
			if (Padding && (Len > 0))
			{
				int Pad = Plain[Len - 1];
				if ((Pad < 1) || (Pad > 8))
					return 0;
				Len -= Pad;
			}
			if ((OutBuf == null) || (OutBuf.Length < OutIndex + Len))
				Array.Resize(ref OutBuf, OutIndex + Len);
			SBUtils.__Global.SBMove(Plain, 0, OutBuf, OutIndex, Len);
			return Len;
		}
	}
}

namespace SBX509
{
	public partial class TElX509Certificate
	{
		/// <summary>The CryptoAPI certificate context the key material carries, zero when there is none.</summary>
		protected internal System.IntPtr GetCertHandle()
		{
			return (FKeyMaterial != null) ? FKeyMaterial.CertHandle : System.IntPtr.Zero;
		}
	}
}

namespace SBX509Ex
{
	public partial class TElX509CertificateEx
	{
		/// <summary>
		/// Starts generating the certificate's key pair in the background (RSA or DSA); EndGenerate finishes the
		/// certificate once AsyncOperationFinished is true.
		/// </summary>
		public void BeginGenerate(int Algorithm, int DWordsInEncryptKey)
		{
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			SetupAlgorithmIdentifiers(Algorithm);
			if (!AlgorithmsCorrespond(FGenSigningKeyAlgorithm, FGenSignatureAlgorithm))
				throw new SBX509.EElX509Error("Signature algorithm mismatch");
			int Bits = DWordsInEncryptKey * 32;
			if ((FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier) || (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier) || (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier))
				FGenerationToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginRSAGeneration(Bits);
			else if (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
				FGenerationToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginDSAGeneration(Bits);
			else
				throw new SBX509.EElX509Error("Invalid public key algorithm");
		}
	}
}
