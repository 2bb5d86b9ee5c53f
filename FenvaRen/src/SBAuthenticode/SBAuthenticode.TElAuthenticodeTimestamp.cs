/*
 * Represents one timestamp attached to an Authenticode signature and decides whether it is valid.
 * LoadLegacy reads an older countersignature and LoadTrusted reads a time-stamp token; the owner
 * calls one of them, and each fills the same fields. Both record the digest the timestamp claims
 * and recompute it from the signature bytes it should cover. A mismatch marks the timestamp
 * corrupted; otherwise a cryptographic check sets the validity. FindSigningCertificate then links
 * the signer's issuer and serial number to a certificate, and Remove hands removal back to the
 * owning signature.
 */
using System;
using SBAlgorithmIdentifier;
using SBASN1;
using SBASN1Tree;
using SBCMS;
using SBConstants;
using SBCustomCertStorage;
using SBPKCS7;
using SBPKCS7Utils;
using SBPKICommon;
using SBRDN;
using SBStrUtils;
using SBTSPCommon;
using SBTSPServer;
using SBUtils;
using SBX509;

namespace SBAuthenticode
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElAuthenticodeTimestamp : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Digest recomputed here from the bytes the timestamp should cover; it is compared with
		/// FSignatureDigest.
		/// </summary>
		protected internal byte[] FActualDigest;
		protected internal object FData;
		protected internal TElAuthenticodeSignature FOwner;
		protected internal byte[] FSignatureDigest;
		/// <summary>
		/// Hash algorithm constant; FSignatureDigestOID is derived from it in both load methods.
		/// </summary>
		protected internal int FSignatureDigestAlgorithm;
		protected internal byte[] FSignatureDigestOID;
		protected internal TElPKCS7Issuer FSigner;
		protected internal TElX509Certificate FSigningCertificate;
		protected internal DateTime FSigningTime;
		protected internal TSBAuthenticodeTimestampType FType;
		/// <summary>
		/// Stays acvUnknown until LoadLegacy or LoadTrusted runs.
		/// </summary>
		protected internal TSBAuthenticodeValidity FValidity;
		
		/// <summary>
		/// Does nothing if a certificate is already linked or no signer was read. Otherwise it
		/// takes the first certificate whose issuer RDN and serial number both match the signer. An
		/// empty storage is skipped.
		/// </summary>
		protected internal void FindSigningCertificate(TElCustomCertStorage Certificates)
		{
			if (FSigningCertificate == null && FSigner != null)
			{
				int i = Certificates.Count - 1;
				int j = 0;
				if (j <= i)
				{
					// Incrementing i turns it into an exclusive bound, so the do-while visits
					// indices 0 to Count-1.
					i++;
					do 
					{
						TElX509Certificate cert = Certificates[j];
						if (SBRDN.__Global.CompareRDN(cert.IssuerRDN, FSigner.Issuer) && SBUtils.__Global.CompareContent(cert.SerialNumber, FSigner.SerialNumber))
						{
							FSigningCertificate = cert;
							return;
						}
						j++;
					} while (j != i);
				}
			}
		}
		
		/// <summary>
		/// ASignatureDigest is the data the countersignature vouches for. It is hashed with the
		/// countersignature's own digest algorithm and compared with its message digest before any
		/// signature check runs.
		/// </summary>
		protected internal void LoadLegacy(TElCMSSignature ACountersignature, byte[] ASignatureDigest)
		{
			FSignatureDigest = SBUtils.__Global.CloneArray(ACountersignature.MessageDigest);
			FSignatureDigestAlgorithm = ACountersignature.DigestAlgorithm;
			FSignatureDigestOID = SBConstants.__Global.GetOIDByHashAlgorithm(FSignatureDigestAlgorithm);
			FSigningTime = ACountersignature.SigningTime;
			FSigner = new TElPKCS7Issuer();
			FSigner.Assign(ACountersignature.Signer);
			FActualDigest = __Global.HashBuffer(FSignatureDigestAlgorithm, ASignatureDigest);
			if (!SBUtils.__Global.CompareContent(FActualDigest, FSignatureDigest))
			{
				// The signer and time are already recorded, so callers can still inspect a
				// corrupted timestamp.
				FValidity = TSBAuthenticodeValidity.acvCorrupted;
				return ;
			}
			// The check runs first with AuthenticodeMode off and, if the result is not valid,
			// again with it on. Only exceptions from the first attempt are turned into
			// csvGeneralFailure, unless DefaultExceptionHandler asks for a rethrow.
			ACountersignature.AuthenticodeMode = false;
			TSBCMSSignatureValidity v;
			try
			{
				v = ACountersignature.Validate();
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw ;
				}
				v = SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure;
			}
			if (v != SBPKICommon.TSBCMSSignatureValidity.csvValid)
			{
				ACountersignature.AuthenticodeMode = true;
				v = ACountersignature.Validate();
			}
			switch (v)
			{
				case SBPKICommon.TSBCMSSignatureValidity.csvValid: 
					FValidity = TSBAuthenticodeValidity.acvValid;
					break;
				
				case SBPKICommon.TSBCMSSignatureValidity.csvInvalid: 
					FValidity = TSBAuthenticodeValidity.acvInvalid;
					break;
				
				case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound: 
					FValidity = TSBAuthenticodeValidity.acvNoSigner;
					break;
				
				// Any other result, including csvGeneralFailure, is reported as corrupted.
				default: 
					FValidity = TSBAuthenticodeValidity.acvCorrupted;
					break;
				
			}
		}
		
		/// <summary>
		/// The token's hashed data must equal the hash of the outer signature's encrypted digest.
		/// Only the first token signature supplies the signer. Certificates in the token are copied
		/// into LocalCertificates when that storage is given, even if validation failed, but not
		/// after a digest mismatch.
		/// </summary>
		protected internal void LoadTrusted(TElCMSSignature Signature, byte[] Data, TElCustomCertStorage LocalCertificates)
		{
			TElCMSTimestamp token = new TElCMSTimestamp(Signature, Data);
			object tokenObj;
			try
			{
				FSignatureDigest = SBUtils.__Global.CloneArray(token.Info.HashedData);
				FSignatureDigestAlgorithm = token.Info.HashAlgorithm;
				FSignatureDigestOID = SBConstants.__Global.GetOIDByHashAlgorithm(FSignatureDigestAlgorithm);
				FSigningTime = token.Info.Time;
				if (token.SignatureCount != 0)
				{
					FSigner = new TElPKCS7Issuer();
					FSigner.Assign(token[0].Signer);
				}
				FActualDigest = __Global.HashBuffer(FSignatureDigestAlgorithm, Signature.EncryptedDigest);
				if (!SBUtils.__Global.CompareContent(FActualDigest, FSignatureDigest))
				{
					FValidity = TSBAuthenticodeValidity.acvCorrupted;
					return ;
				}
				if (token.Validate())
				{
					FValidity = TSBAuthenticodeValidity.acvValid;
				}
				else
				{
					FValidity = TSBAuthenticodeValidity.acvInvalid;
				}
				if (LocalCertificates != null)
				{
					int i = token.Certificates.Count - 1;
					int j = 0;
					if (j <= i)
					{
						i++;
						do 
						{
							TElX509Certificate cert = token.Certificates[j];
							if (!LocalCertificates.Contains(cert))
							{
								int ind = LocalCertificates.Count;
								LocalCertificates.Add(cert, false);
								// Re-reads the certificate from the storage at its new index, so
								// the tag and FSigningCertificate refer to the storage's entry.
								cert = LocalCertificates[ind];
								cert.Tag = 13398;
								if (FSigningCertificate == null && FSigner != null && SBRDN.__Global.CompareRDN(cert.IssuerRDN, FSigner.Issuer) && SBUtils.__Global.CompareContent(cert.SerialNumber, FSigner.SerialNumber))
								{
									FSigningCertificate = cert;
								}
							}
							j++;
						} while (j != i);
					}
					// Covers a signer certificate that was already in LocalCertificates and so was
					// not matched in the copy loop.
					FindSigningCertificate(LocalCertificates);
				}
			}
			finally
			{
				tokenObj = token;
				// The token is freed on every path, including the early return and any exception.
				SBUtils.__Global.FreeAndNil(ref tokenObj);
			}
		}
		
		public TElAuthenticodeTimestamp(TElAuthenticodeSignature AOwner, TSBAuthenticodeTimestampType AType) : base()
		{
			FOwner = AOwner;
			FActualDigest = SBUtils.__Global.EmptyArray();
			FSignatureDigest = SBUtils.__Global.EmptyArray();
			FSignatureDigestAlgorithm = 0;
			FSignatureDigestOID = SBUtils.__Global.EmptyArray();
			FSigner = null;
			FSigningCertificate = null;
			FSigningTime = SBUtils.__Global.EmptyDateTime();
			FType = AType;
			FValidity = TSBAuthenticodeValidity.acvUnknown;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FActualDigest);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigest);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigestOID);
			object signerObj = FSigner;
			SBUtils.__Global.FreeAndNil(ref signerObj);
			FSigner = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Delegates to the owner; it does nothing when there is no owner.
		/// </summary>
		public void  Remove()
		{
			if (FOwner != null)
			{
				FOwner.RemoveTimestamp();
			}
		}
		
		public byte[] ActualDigest
		{
			get
			{
				return FActualDigest;
			}
			
		}
		
		public TElPKCS7Issuer Signer
		{
			get
			{
				return FSigner;
			}
			
		}
		
		public byte[] SignatureDigest
		{
			get
			{
				return FSignatureDigest;
			}
			
		}
		
		public int SignatureDigestAlgorithm
		{
			get
			{
				return FSignatureDigestAlgorithm;
			}
			
		}
		
		public byte[] SignatureDigestOID
		{
			get
			{
				return FSignatureDigestOID;
			}
			
		}
		
		public SBX509.TElX509Certificate SigningCertificate
		{
			get
			{
				return FSigningCertificate;
			}
			
		}
		
		public DateTime SigningTime
		{
			get
			{
				return FSigningTime;
			}
			
		}
		
		public TSBAuthenticodeTimestampType TimestampType
		{
			get
			{
				return FType;
			}
			
		}
		
		public TSBAuthenticodeValidity Validity
		{
			get
			{
				return FValidity;
			}
			
		}
	}
}
