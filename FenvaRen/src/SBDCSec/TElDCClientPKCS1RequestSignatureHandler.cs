/*
 * Produces PKCS#1 RSA signatures over a precomputed hash for DC client requests. SignHash picks
 * the first certificate in the security parameters' storage that has a private key and configures
 * an RSA crypto object with its key material and the configured hash algorithm. OnBeforeSign
 * subscribers may adjust that object before signing. After signing, SignHash can append the
 * signing certificate and the other stored certificates to SigParams as name=value text. GetName
 * reports "pkcs1", the same text as SB_DC_SIGTYPE_PKCS1, and EElDCSigningError is raised when no
 * certificate with a private key is available.
 */
using System;
using SBDC;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBRSA;
using SBStrUtils;
using SBUtils;

namespace SBDCSec
{
	[System.Runtime.InteropServices.ComVisible(true)]public class TElDCClientPKCS1RequestSignatureHandler : TElDCClientRequestSignatureHandler
	{
		/// <summary>
		/// Delegate backing OnBeforeSign; null while nobody has subscribed.
		/// </summary>
		protected TSBDCBeforePKCS1SignEvent FOnBeforeSign;
		
		public TElDCClientPKCS1RequestSignatureHandler() : base()
		{
		}

		/// <summary>
		/// A null Hash is passed to the signer as zero length. The method throws EElDCSigningError
		/// when the storage is null or holds no certificate with a private key, and the returned
		/// array is trimmed to the length the second signing call reports.
		/// </summary>
		public override byte[] SignHash(byte[] Hash, TElDCParameters Pars, SBStringList.TElStringList SigParams)
		{
			byte[] Result = null;
			SBX509.TElX509Certificate Cert;
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto Pubcrypto;
			int ResLength;
			if (Pars.SecurityParameters.CertStorage == null)
			{
				throw new EElDCSigningError("No signing certificate found");
			}
			Cert = null;
			int LastIndex = Pars.SecurityParameters.CertStorage.Count - 1;
			// The first match wins, so the storage order decides which of several key-bearing
			// certificates signs.
			for (int i = 0; i <= LastIndex; i++)
			{
				if (Pars.SecurityParameters.CertStorage[i].PrivateKeyExists)
				{
					Cert = Pars.SecurityParameters.CertStorage[i];
					break;
				}
			}
			if (Cert == null)
			{
				throw new EElDCSigningError("No signing certificate found");
			}
			Pubcrypto = new TElRSAPublicKeyCrypto();
			try
			{
				// All settings are applied before OnBeforeSign fires, so a subscriber sees the
				// final configuration and can override any of it.
				Pubcrypto.InputIsHash = true;
				Pubcrypto.HashAlgorithm = Pars.SecurityParameters.HashAlgorithm;
				Pubcrypto.UseAlgorithmPrefix = true;
				Pubcrypto.KeyMaterial = Cert.KeyMaterial;
				if (FOnBeforeSign != null)
				{
					FOnBeforeSign(this, Pubcrypto);
				}
				// Two-pass sizing: the first call, made with a null buffer and ResLength 0,
				// obtains the needed size. Result is then resized, the second call fills it, and
				// the last SetLength trims Result to the length actually written.
				ResLength = 0;
				Pubcrypto.SignDetached(Hash, 0, (Hash != null) ? Hash.Length : 0, ref Result, 0, ref ResLength);
				SBUtils.Unit.SetLength(ref Result, ResLength);
				Pubcrypto.SignDetached(Hash, 0, (Hash != null) ? Hash.Length : 0, ref Result, 0, ref ResLength);
				SBUtils.Unit.SetLength(ref Result, ResLength);
				// Certificates are written as text by BinaryToString under the names
				// SigningCertificate and OtherCertificate, matching the SB_DC_SIGPARAM constants.
				if (Pars.SecurityParameters.IncludeCertificates)
				{
					SigParams.Add("SigningCertificate=" + SBUtils.__Global.BinaryToString(Cert.CertificateBinary, 0, Cert.CertificateSize));
					LastIndex = Pars.SecurityParameters.CertStorage.Count - 1;
					for (int i = 0; i <= LastIndex; i++)
					{
						// Every storage entry that Equals does not match to the signing
						// certificate becomes an OtherCertificate entry, including entries without
						// a private key.
						if (!Pars.SecurityParameters.CertStorage[i].Equals(Cert))
						{
							SigParams.Add("OtherCertificate=" + SBUtils.__Global.BinaryToString(Pars.SecurityParameters.CertStorage[i].CertificateBinary, 0, Pars.SecurityParameters.CertStorage[i].CertificateSize));
						}
					}
				}
			}
			finally
			{
				// Runs whether signing succeeds or throws. The value passes through an object
				// variable because FreeAndNil takes an object by reference.
				object TempObj = Pubcrypto;
				Pubcrypto = null;
				SBUtils.Unit.FreeAndNil(ref TempObj);
				Pubcrypto = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto) TempObj;
			}
			return Result;
		}

		public override string GetName()
		{
			return "pkcs1";
		}

		/// <summary>
		/// Combine and Remove let several handlers subscribe, and they run in the order they were
		/// added.
		/// </summary>
		public event TSBDCBeforePKCS1SignEvent OnBeforeSign
		{
			add
			{
				FOnBeforeSign = (TSBDCBeforePKCS1SignEvent) System.Delegate.Combine((System.Delegate) FOnBeforeSign, (System.Delegate) value);
			}
			remove
			{
				FOnBeforeSign = (TSBDCBeforePKCS1SignEvent) System.Delegate.Remove((System.Delegate) FOnBeforeSign, (System.Delegate) value);
			}
		}
	}

	/// <summary>
	/// Every constructor forwards its arguments unchanged to ESecureBlackboxError.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]public class EElDCSigningError : SBUtils.ESecureBlackboxError
	{
		public EElDCSigningError(string AMessage) : base(AMessage)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElDCSigningError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
