/*
 * Holds the settings a DC client uses for authenticated requests: whether to use them, which
 * signature handler to use, a hash algorithm identifier, a certificate storage, and whether to
 * attach certificates. It owns a built-in PKCS#1 handler, created in the constructor and freed in
 * Destroy, which GetAppropriateSignatureHandler returns while no custom handler is assigned. The
 * certificate storage and any custom handler are only referenced, and Destroy does not free them.
 */
using SBDC;
using SBHashFunction;
using SBUtils;
using SBCustomCertStorage;

namespace SBDCSec
{
	[System.Runtime.InteropServices.ComVisible(true)]public class TElDCSecurityParameters : SBUtils.TSBDisposableBase
	{
		protected internal bool FUseAuthenticatedRequests;
		protected internal TElDCClientRequestSignatureHandler FSignatureHandler;
		protected internal TElDCClientPKCS1RequestSignatureHandler FInternalSignatureHandler;
		protected internal int FHashAlgorithm;
		protected internal SBCustomCertStorage.TElMemoryCertStorage FCertStorage;
		protected internal bool FIncludeCertificates;
		
		public TElDCSecurityParameters() : base()
		{
			FInternalSignatureHandler = new TElDCClientPKCS1RequestSignatureHandler();
			FUseAuthenticatedRequests = false;
			// Defaults: unauthenticated requests, this hash algorithm identifier, and certificates
			// included.
			FHashAlgorithm = 28932;
			FIncludeCertificates = true;
		}

		public override void  Destroy()
		{
			object TempObj = FInternalSignatureHandler;
			FInternalSignatureHandler = null;
			SBUtils.Unit.FreeAndNil(ref TempObj);
			FInternalSignatureHandler = (TElDCClientPKCS1RequestSignatureHandler) TempObj;
			base.Destroy();
		}

		/// <summary>
		/// A custom handler takes precedence, and assigning null to SignatureHandler brings back
		/// the built-in one.
		/// </summary>
		public TElDCClientRequestSignatureHandler GetAppropriateSignatureHandler()
		{
			TElDCClientRequestSignatureHandler Result;
			if (FSignatureHandler != null)
			{
				Result = FSignatureHandler;
			}
			else
			{
				Result = FInternalSignatureHandler;
			}
			return Result;
		}

		public bool UseAuthenticatedRequests
		{
			get
			{
				return FUseAuthenticatedRequests;
			}
			set
			{
				FUseAuthenticatedRequests = value;
			}
		}

		public TElDCClientRequestSignatureHandler SignatureHandler
		{
			get
			{
				return FSignatureHandler;
			}
			set
			{
				FSignatureHandler = value;
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		public SBCustomCertStorage.TElMemoryCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				FCertStorage = value;
			}
		}

		public bool IncludeCertificates
		{
			get
			{
				return FIncludeCertificates;
			}
			set
			{
				FIncludeCertificates = value;
			}
		}
	}
}
