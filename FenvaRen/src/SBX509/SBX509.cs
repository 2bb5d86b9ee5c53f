/*
 * Detects a key buffer's format, keeps an X.509 certificate's distinguished-name, public-key-info
 * and TBS parts, builds and checks certificate chains, and sets up S/MIME signing.
 * DetectKeyFileFormat loads the buffer into one temporary certificate with each loader in turn and
 * returns a code for the first loader that succeeds. TElX509CertificateChain keeps its own clones
 * of added certificates, ordered from the first certificate towards its issuers, and Validate
 * walks that order and checks each certificate against the next one. TElSMIMEMessageSigner signs
 * nothing itself: each Sign call builds a plain TElMessageSigner, copies its settings and two
 * authenticated attributes into it, delegates, then frees it.
 */
using System;
using System.ComponentModel;
namespace SBX509
{
		public partial class TElX509Certificate : SBUtils.TSBControlBase
		{
			public partial class MetaClass
			{
				/// <summary>
				/// Tries the loaders in a fixed order: PEM (2), PVK (4), PFX (3), PKCS8 DER (6),
				/// NET (5), then the plain LoadKeyFromBuffer (1), and returns 0 when none succeeds.
				/// One temporary certificate is reused for every attempt and freed before
				/// returning.
				/// </summary>
				public virtual int DetectKeyFileFormat(byte[] Buffer, int Index, int Size, string Password)
				{
					int result = 0 /* Unknown */;
					// The certificate exists only to test the loaders; it is never handed to the
					// caller, and the finally block below frees it on every path, including the
					// early returns.
					TElX509Certificate cert = new TElX509Certificate(null);
					try
					{
						bool fail = false;
						// The loop body runs once; a break jumps straight to the cleanup and the
						// final return of result.
						do
						{
							try
							{
								int res = cert.LoadKeyFromBufferPEM(Buffer, Index, Size, Password);
								// Any non-zero code other than 7426 is turned into an exception.
								// The catch below absorbs it, unless DefaultExceptionHandler
								// returns true, so control falls through to the next format.
								if (res != 0 && res != 7426)
								{
									SBPEM.Unit.RaisePEMError(res);
								}
								// Code 7426 is counted as a PEM match just like 0, so the method
								// returns 2 without trying the other formats.
								if ((res == 7426) || (res == 0))
								{
									result = 2 /* PEM */;
									return result;
								}
							}
							catch (Exception E)
							{
								// DefaultExceptionHandler decides for every stage whether an
								// exception is rethrown to the caller or ignored so detection goes
								// on.
								if (SBUtils.Unit.DefaultExceptionHandler(E))
								{
									throw;
								}
							}
							if (fail)
							{
								break;
							}
							try
							{
								// Same pattern as the PEM step, with code 20482 also accepted as a
								// PVK match that returns 4.
								int res = cert.LoadKeyFromBufferPVK(Buffer, Index, Size, Password);
								if (res != 0 && res != 20482)
								{
									Unit.RaiseX509Error(res);
								}
								if ((res == 20482) || (res == 0))
								{
									result = 4 /* PVK */;
									return result;
								}
							}
							catch (Exception E)
							{
								if (SBUtils.Unit.DefaultExceptionHandler(E))
								{
									throw;
								}
							}
							if (fail)
							{
								break;
							}
							try
							{
								// Like the PEM step, except that a match needs code 7955 or a
								// private key on the certificate after loading. A plain 0 without
								// a private key does not return 3.
								int res = cert.LoadFromBufferPFX(Buffer, Index, Size, Password);
								if (res != 0 && res != 7955)
								{
									SBPKCS12.Unit.RaisePKCS12Error(res);
								}
								// PrivateKeyExists is read from the shared certificate, so a key
								// left on it by an earlier attempt also counts here.
								if ((res == 7955) || cert.PrivateKeyExists)
								{
									result = 3 /* PFX */;
									return result;
								}
							}
							catch (Exception E)
							{
								if (SBUtils.Unit.DefaultExceptionHandler(E))
								{
									throw;
								}
							}
							if (fail)
							{
								break;
							}
							try
							{
								// PKCS8 DER is accepted on code 8964 or on a loaded private key
								// and returns 6.
								int res = cert.LoadKeyFromBufferPKCS8(Buffer, Index, Size, Password);
								if (res != 0 && res != 8964)
								{
									SBPKCS8.Unit.RaisePKCS8Error(res);
								}
								if ((res == 8964) || cert.PrivateKeyExists)
								{
									result = 6 /* PKCS8_DER */;
									return result;
								}
							}
							catch (Exception E)
							{
								if (SBUtils.Unit.DefaultExceptionHandler(E))
								{
									throw;
								}
							}
							if (fail)
							{
								break;
							}
							try
							{
								// The NET loader's codes go through the PKCS8 error helper and use
								// the same 8964 value; a match returns 5.
								int res = cert.LoadKeyFromBufferNET(Buffer, Index, Size, Password);
								if (res != 0 && res != 8964)
								{
									SBPKCS8.Unit.RaisePKCS8Error(res);
								}
								if ((res == 8964) || cert.PrivateKeyExists)
								{
									result = 5 /* NET */;
									return result;
								}
							}
							catch (Exception E)
							{
								if (SBUtils.Unit.DefaultExceptionHandler(E))
								{
									throw;
								}
							}
							if (fail)
							{
								break;
							}
							try
							{
								// Last resort: if this loader does not throw, the buffer is
								// reported as 1 with no further check of what was loaded.
								cert.LoadKeyFromBuffer(Buffer, Index, Size);
								result = 1 /* Cert */;
								return result;
							}
							catch (Exception E)
							{
								if (SBUtils.Unit.DefaultExceptionHandler(E))
								{
									throw;
								}
							}
						} while (false);
					}
					catch (Exception E)
					{
						// Exceptions raised outside the single stages follow the same rule:
						// rethrown only when the handler says so, otherwise the method returns
						// result as it stands.
						if (SBUtils.Unit.DefaultExceptionHandler(E))
						{
							throw;
						}
					}
					finally
					{
						// FreeAndNil takes a ref object, so the certificate goes through a local
						// variable.
						object certObj = cert;
						SBUtils.Unit.FreeAndNil(ref certObj);
					}
					// Reached only when no stage returned early, so result is still 0 unless the
					// outer handler swallowed a later exception.
					return result;
				}
			}

		}

		/// <summary>
		/// Stores a X.500 Distinguished Name fields.
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(true)]
		public struct TName
		{
			/// <summary>
			/// DN Country.
			/// </summary>
			public string Country;
			/// <summary>
			/// DN State or Province.
			/// </summary>
			public string StateOrProvince;
			/// <summary>
			/// DN Locality.
			/// </summary>
			public string Locality;
			/// <summary>
			/// DN Organization.
			/// </summary>
			public string Organization;
			/// <summary>
			/// DN OrganizationUnit.
			/// </summary>
			public string OrganizationUnit;
			/// <summary>
			/// DN CommonName.
			/// </summary>
			public string CommonName;
			/// <summary>
			/// DN EMail.
			/// </summary>
			public string EMailAddress;

			/// <summary>
			/// Releases the reserved resources.
			/// </summary>
			public void Release()
			{
				// Each name field is passed by reference to ReleaseString, so every field of this
				// struct instance is released.
				SBUtils.Unit.ReleaseString(ref Country);
				SBUtils.Unit.ReleaseString(ref StateOrProvince);
				SBUtils.Unit.ReleaseString(ref Locality);
				SBUtils.Unit.ReleaseString(ref Organization);
				SBUtils.Unit.ReleaseString(ref OrganizationUnit);
				SBUtils.Unit.ReleaseString(ref CommonName);
				SBUtils.Unit.ReleaseString(ref EMailAddress);

			}

		}

		/// <summary>
		/// Represents the "SubjectPublicKeyInfo" field of a X.509 Certificate.
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(true)]
		public class TElSubjectPublicKeyInfo : SBUtils.TSBDisposableBase
		{
			/// <summary>
			/// Owned by this object: Destroy and Clear free it, and a null value makes
			/// PublicKeyAlgorithm report 32767.
			/// </summary>
			internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FAlgorithm;
			internal byte[] FRawData;
			internal byte[] FFullData;

			internal SBAlgorithmIdentifier.TElAlgorithmIdentifier GetPublicKeyAlgorithmIdentifier()
			{
				return FAlgorithm;
			}

			/// <summary>
			/// Reads the algorithm code from the identifier, or returns 32767 when no identifier is
			/// set, for example right after construction or Clear.
			/// </summary>
			internal int GetPublicKeyAlgorithm()
			{
				int result;
				if (FAlgorithm != null)
				{
					result = FAlgorithm.Algorithm;
				}
				else
				{
					result = 32767;
				}
				return result;
			}

			internal byte[] GetRawData()
			{
				return FRawData;
			}

			/// <summary>
			/// Starts with no algorithm identifier, so PublicKeyAlgorithm returns 32767 until one
			/// is assigned.
			/// </summary>
			public TElSubjectPublicKeyInfo()
			{
				FAlgorithm = null;
			}

			/// <summary>
			/// Destroys an instance of the TElSubjectPublicKeyInfo class.
			/// </summary>
			public override void Destroy()
			{
				// The field is set again from the local after FreeAndNil, so it holds whatever
				// FreeAndNil left in the reference rather than the freed object.
				if (FAlgorithm != null)
				{
					object alg = FAlgorithm;
					SBUtils.Unit.FreeAndNil(ref alg);
					FAlgorithm = alg as SBAlgorithmIdentifier.TElAlgorithmIdentifier;
				}
				base.Destroy();
			}


			/// <summary>
			/// Resets the TElSubjectPublicKeyInfo Information to default values. 
			/// </summary>
			public void Clear()
			{
				// Frees only the algorithm identifier; FRawData and FFullData are left as they
				// are.
				if (FAlgorithm != null)
				{
					object alg = FAlgorithm;
					SBUtils.Unit.FreeAndNil(ref alg);
					FAlgorithm = alg as SBAlgorithmIdentifier.TElAlgorithmIdentifier;
				}
			}

			/// <summary>
			/// Public key algorithm.
			/// </summary>
			public SBAlgorithmIdentifier.TElAlgorithmIdentifier PublicKeyAlgorithmIdentifier
			{
				get { return GetPublicKeyAlgorithmIdentifier(); }
			}

			/// <summary>
			/// Public key algorithm.
			/// </summary>
			public int PublicKeyAlgorithm
			{
				get { return GetPublicKeyAlgorithm(); }
			}

			/// <summary>
			/// Data of public key.
			/// </summary>
			public byte[] RawData
			{
				get { return GetRawData(); }
			}

		}

		/// <summary>
		/// Represents the "TBSCertificate" field of a X.509 Certificate.
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(true)]
		public class TElTBSCertificate : SBUtils.TSBDisposableBase
		{
			internal byte FVersion;
			internal byte[] FSerialNumber;
			internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FSignatureIdentifier;
			internal TValidity FValidity;
			internal SBStringList.TElStringList FIssuer;
			internal SBStringList.TElStringList FSubject;
			internal TElSubjectPublicKeyInfo FSubjectPublicKeyInfo;
			internal byte[] FIssuerUniqueID;
			internal byte[] FSubjectUniqueID;

			/// <summary>
			/// Stores a clone, so later changes to the caller's array do not change the serial
			/// number. IssuerUniqueID and SubjectUniqueID follow the same rule.
			/// </summary>
			internal void SetSerialNumber(byte[] V)
			{
				FSerialNumber = SBUtils.Unit.CloneArray(V);
			}

			internal void SetIssuerUniqueID(byte[] V)
			{
				FIssuerUniqueID = SBUtils.Unit.CloneArray(V);
			}

			internal void SetSubjectUniqueID(byte[] V)
			{
				FSubjectUniqueID = SBUtils.Unit.CloneArray(V);
			}

			/// <summary>
			/// The issuer and subject lists and the public key info are created here and kept for
			/// the object's life. Clear only empties them; Destroy frees them. The signature
			/// identifier starts as null.
			/// </summary>
			public TElTBSCertificate()
			{
				FIssuer = new SBStringList.TElStringList();
				FSubject = new SBStringList.TElStringList();
				FSubjectPublicKeyInfo = new TElSubjectPublicKeyInfo();
				FSignatureIdentifier = null;
				FVersion = 3;
			}

			/// <summary>
			/// Destroys an instance of the TElTBSCertificate class.
			/// </summary>
			public override void Destroy()
			{
				// Each owned object goes through FreeAndNil via a local variable and the field is
				// set again from it. The signature identifier is freed only when one was assigned.
				object obj = FIssuer;
				SBUtils.Unit.FreeAndNil(ref obj);
				FIssuer = obj as SBStringList.TElStringList;
				obj = FSubject;
				SBUtils.Unit.FreeAndNil(ref obj);
				FSubject = obj as SBStringList.TElStringList;
				obj = FSubjectPublicKeyInfo;
				SBUtils.Unit.FreeAndNil(ref obj);
				FSubjectPublicKeyInfo = obj as TElSubjectPublicKeyInfo;
				if (FSignatureIdentifier != null)
				{
					obj = FSignatureIdentifier;
					SBUtils.Unit.FreeAndNil(ref obj);
					FSignatureIdentifier = obj as SBAlgorithmIdentifier.TElAlgorithmIdentifier;
				}
				base.Destroy();
			}


			/// <summary>
			/// Resets the TBS structure to default values.
			/// </summary>
			public void Clear()
			{
				// Resets to the constructor's state without recreating the owned objects. The
				// lists and public key info are emptied in place, so references taken from Issuer,
				// Subject or SubjectPublicKeyInfo stay usable. Validity is not reset.
				FIssuer.Clear();
				FSubject.Clear();
				FVersion = 3;
				// Serial number and unique IDs become zero-length arrays, not null.
				SBUtils.Unit.SetLength(ref FSerialNumber, 0);
				if (FSignatureIdentifier != null)
				{
					object obj = FSignatureIdentifier;
					SBUtils.Unit.FreeAndNil(ref obj);
					FSignatureIdentifier = obj as SBAlgorithmIdentifier.TElAlgorithmIdentifier;
				}
				FSubjectPublicKeyInfo.Clear();
				SBUtils.Unit.SetLength(ref FIssuerUniqueID, 0);
				SBUtils.Unit.SetLength(ref FSubjectUniqueID, 0);
			}

			/// <summary>
			/// X.509 Version used for constructing the TBS structure.
			/// </summary>
			public byte Version
			{
				get { return FVersion; }
				set { FVersion = value; }
			}

			/// <summary>
			/// Serial number of the certificate.
			/// </summary>
			public byte[] SerialNumber
			{
				get { return FSerialNumber; }
				set { SetSerialNumber(value); }
			}

			/// <summary>
			/// Signature algorithm identifier.
			/// </summary>
			public SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureIdentifier
			{
				get { return FSignatureIdentifier; }
			}

			/// <summary>
			/// Issuer's RDN.
			/// </summary>
			public SBStringList.TElStringList Issuer
			{
				get { return FIssuer; }
			}

			/// <summary>
			/// Subject's RDN.
			/// </summary>
			public SBStringList.TElStringList Subject
			{
				get { return FSubject; }
			}

			/// <summary>
			/// Public Key information.
			/// </summary>
			public TElSubjectPublicKeyInfo SubjectPublicKeyInfo
			{
				get { return FSubjectPublicKeyInfo; }
			}

			/// <summary>
			/// Issuer unique ID.
			/// </summary>
			public byte[] IssuerUniqueID
			{
				get { return FIssuerUniqueID; }
				set { SetIssuerUniqueID(value); }
			}

			/// <summary>
			/// Subject unique Id.
			/// </summary>
			public byte[] SubjectUniqueID
			{
				get { return FSubjectUniqueID; }
				set { SetSubjectUniqueID(value); }
			}

			/// <summary>
			/// Validity range.
			/// </summary>
			public TValidity Validity
			{
				get { return FValidity; }
				set { FValidity = value; }
			}
		}

		[SBTypes.PopulateAsyncMethods(true)]
		[ToolboxItem(true)]
		[System.Runtime.InteropServices.ComVisible(true)]
		public class TElX509CertificateChain : SBUtils.TSBControlBase
		{
			/// <summary>
			/// Holds clones of added certificates, owned by the chain; index 0 is the first
			/// certificate added and each later entry is the issuer of the one before it.
			/// </summary>
			protected System.Collections.ArrayList FCertificates;

			protected int GetCount()
			{
				return FCertificates.Count;
			}

			/// <summary>
			/// Adds a clone rather than the caller's object and sets its FChain back-reference, so
			/// the caller keeps ownership of the original. No RDN check is done here.
			/// </summary>
			protected internal void DoAdd(TElX509Certificate Certificate)
			{
				TElX509Certificate cert = new TElX509Certificate(null);
				Certificate.Clone(cert, true);
				cert.FChain = this;
				FCertificates.Add(cert);
			}

			/// <summary>
			/// A chain counts as complete only when it is non-empty and its last certificate is
			/// self-signed; an empty chain is incomplete.
			/// </summary>
			protected internal bool GetComplete()
			{
				return (Count > 0) && (this[Count - 1].SelfSigned);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public TElX509Certificate GetCertificate(int Index)
			{
				return FCertificates[Index] as TElX509Certificate;
			}

			public TElX509CertificateChain(SBUtils.TSBComponentBase Owner)
			{
				FCertificates = new System.Collections.ArrayList();
			}

			public TElX509CertificateChain() : this(null)
			{
			}

			/// <summary>
			/// Destroys an instance of the TElX509CertificateChain class
			/// </summary>
			public override void Destroy()
			{
				// Frees the clones from the last to the first, removing each entry before freeing
				// the list itself.
				while (FCertificates.Count > 0)
				{
					object cert = FCertificates[FCertificates.Count - 1] as TElX509Certificate;
					SBUtils.Unit.FreeAndNil(ref cert);
					FCertificates.RemoveAt(FCertificates.Count - 1);
				}
				object list = FCertificates;
				SBUtils.Unit.FreeAndNil(ref list);
				FCertificates = list as System.Collections.ArrayList;
				base.Destroy();
			}

			/// <summary>
			/// Adds a certificate to the chain.
			/// </summary>
			/// <param name="Certificate">
			/// Certificate to add to the chain.
			/// </param>
			public bool Add(TElX509Certificate Certificate)
			{
				// Returns false for null. A certificate is appended only when the chain is empty
				// or its SubjectRDN matches the IssuerRDN of the current last certificate.
				if (Certificate == null)
				{
					return false;
				}
				if (FCertificates.Count > 0)
				{
                    TElX509Certificate prevCert = FCertificates[FCertificates.Count - 1] as TElX509Certificate;
                    // Example: with a leaf whose issuer is CA1 already in the chain, adding CA1's
                    // certificate succeeds; adding any other subject returns false and the chain
                    // stays unchanged.
                    bool res = SBRDN.Unit.CompareRDN(prevCert.IssuerRDN, Certificate.SubjectRDN);
                    if (!res)
                    {
                        return res;
                    }
				}
                DoAdd(Certificate);
				return true;
			}

			/// <summary>
			/// Validates all certificates contained in the chain.
			/// </summary>
			/// <returns>
			/// cvOk - chain is OK<br />
			/// cvInvalid - chain has problems<br />
			/// cvSelfSigned - chain constructed successfully but root certificate is self-signed.
			/// </returns>
			public TSBCertificateValidity Validate(ref int Reason, System.DateTime ValidityMoment)
			{
				return Validate(ref Reason, false, ValidityMoment);
			}

			/// <summary>
			/// Validates all certificates contained in the chain.
			/// </summary>
			/// <returns>
			/// cvOk - chain is OK<br />
			/// cvInvalid - chain has problems<br />
			/// cvSelfSigned - chain constructed successfully but root certificate is self-signed.
			/// </returns>
			public TSBCertificateValidity Validate(ref int Reason, bool CheckCACertDates, System.DateTime ValidityMoment)
			{
				// Reason is a bit set: 4 means not yet valid, 8 means expired, 16 means a
				// signature check failed, and 32 stays set only while no check has cleared it.
				// Only the first certificate's dates are checked unless CheckCACertDates is true.
				TSBCertificateValidity result = TSBCertificateValidity.cvOk;
				// On an empty chain the loop never runs, so the method returns cvOk with Reason
				// still 32.
				Reason = 32;
				// A moment whose OLE Automation date is 0 is replaced by the current UTC time.
				double vm = ValidityMoment.ToOADate();
				if (vm == 0d)
				{
					vm = SBUtils.Unit.DateTimeUtcNow().ToOADate();
				}
				int i = 0;
				int last_i = FCertificates.Count - 1;
				while (i <= last_i)
				{
					TElX509Certificate x509C = FCertificates[i] as TElX509Certificate;
					// Both date checks run before the early return, so one certificate can set
					// both 4 and 8.
					if (CheckCACertDates || (i == 0))
					{
						if (x509C.ValidFrom.ToOADate() > vm)
						{
							Reason = Reason | 4;
							result = TSBCertificateValidity.cvInvalid;
						}
						if (x509C.ValidTo.ToOADate() < vm)
						{
							Reason = Reason | 8;
							result = TSBCertificateValidity.cvInvalid;
						}
					}
					// A date failure stops the walk at once: bit 32 is cleared and later
					// certificates are not checked.
					if (result == TSBCertificateValidity.cvInvalid)
					{
						Reason = Reason & ~32;
						return result;
					}

					// Every entry except the last is checked against the following entry as its
					// issuing CA.
					if (i < FCertificates.Count - 1)
					{
						TElX509Certificate caCert = FCertificates[i + 1] as TElX509Certificate;
						// Example with two certificates where the leaf's dates and signature are
						// fine: bits 16 and 32 are cleared, so Reason becomes 0. The self-signed
						// root then gives cvSelfSigned rather than cvOk.
						if (x509C.ValidateWithCA(caCert))
						{
							Reason = Reason & ~16;
							Reason = Reason & ~32;
							result = TSBCertificateValidity.cvOk;
						}
						else
						{
							Reason = Reason | 16;
							Reason = Reason & ~32;
							result = TSBCertificateValidity.cvInvalid;
							return result;
						}
					}
					else
					{
						// If the last certificate is not self-signed, nothing more is checked and
						// it keeps the result from the earlier steps. For a single certificate
						// with good dates, that is cvOk with Reason still 32.
						if (x509C.SelfSigned)
						{
							if (result != TSBCertificateValidity.cvInvalid)
							{
								result = TSBCertificateValidity.cvSelfSigned;
							}
							Reason = Reason & ~32;
							// The self-signed last certificate is checked against itself; a
							// failure gives cvInvalid with bit 16, and the walk ends anyway
							// because it is the last entry.
							if (!x509C.Validate())
							{
								result = TSBCertificateValidity.cvInvalid;
								Reason = Reason | 16;
							}
						}
					}
					i++;

				}
				// Possible results are cvOk, cvSelfSigned when the last entry is self-signed and
				// validates, or cvInvalid from the last self-signed entry failing its own check.
				return result;
			}

			/// <summary>
			/// Contains certificate in the specified position.
			/// </summary>
			[System.Runtime.CompilerServices.IndexerName("Certificates")]
			public TElX509Certificate this[int Index]
			{
				get { return GetCertificate(Index); }
			}

			/// <summary>
			/// Shows whether the chain is complete.
			/// </summary>
			public bool Complete
			{
				get { return GetComplete(); }
			}

			/// <summary>
			/// Contains the number of certificates in the chain.
			/// </summary>
			public int Count
			{
				get { return GetCount(); }
			}

		}

		[ToolboxItem(false)]
		[System.Runtime.InteropServices.ComVisible(true)]
		public class TElBaseCertStorage : SBUtils.TSBControlBase
		{
			/// <summary>
			/// Lets storage classes append a clone through DoAdd, which skips the issuer/subject
			/// RDN match that Add enforces.
			/// </summary>
			protected internal void AddToChain(TElX509CertificateChain Chain, TElX509Certificate Certificate)
			{
				Chain.DoAdd(Certificate);
			}

		}


}

namespace SBSMIMESignatures
{
	#region Interface Part

	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Message-level result codes defined by this unit.
		/// </summary>
		public const int SB_MESSAGE_ERROR_INVALID_MESSAGE_DIGEST = 8272;
		public const int SB_MESSAGE_WARNING_OMITTED_MESSAGE_DIGEST = 8273;

		public __Global()
		{
		}

		/// <summary>
		/// DES-EDE3-CBC algorithm identifier.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst OID_DES_EDE3_CBC = (SBConstants.TByteArrayConst)new byte[] {42, 134, 72, 134, 247, 13, 3, 7};
		/// <summary>
		/// RC2-CBC algorithm identifier.
		/// </summary>
		internal static SBConstants.TByteArrayConst OID_RC2_CBC = (SBConstants.TByteArrayConst)new byte[] {42, 134, 72, 134, 247, 13, 3, 2};
		/// <summary>
		/// <c>Content-Type</c> OID.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst OID_CONTENT_TYPE = (SBConstants.TByteArrayConst)new byte[] {42, 134, 72, 134, 247, 13, 1, 9, 3};
		/// <summary>
		/// <c>signingTime</c> OID.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst OID_SIGNING_TIME = (SBConstants.TByteArrayConst)new byte[] {42, 134, 72, 134, 247, 13, 1, 9, 5};
		/// <summary>
		/// <c>messageDigest</c> OID.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst OID_MESSAGE_DIGEST = (SBConstants.TByteArrayConst)new byte[] {42, 134, 72, 134, 247, 13, 1, 9, 4};
		/// <summary>
		/// S/MIME capabilities OID.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst OID_SMIME_CAPABILITIES = (SBConstants.TByteArrayConst)new byte[] {42, 134, 72, 134, 247, 13, 1, 9, 15};
		/// <summary>
		/// DES-CBC algorithm identifier.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst OID_DES_CBC = (SBConstants.TByteArrayConst)new byte[] {43, 14, 3, 2, 7};
	}

	/// <summary>
	/// The <c>SBSMIMESignatures</c> unit implements an S/MIME signing class.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}

	#endregion

	#region Implementation Part

	/// <summary>
	/// Performs S/MIME multipart signing operation.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElSMIMEMessageSigner : SBMessages.TElMessageSigner
	{
		/// <summary>
		/// Copies this signer's settings into the signer that does the work. Bits 1 and 16 are
		/// always added to SigningOptions. An empty SigningTime is replaced by the current UTC
		/// time. Any authenticated attributes the target signer had are replaced by exactly two:
		/// content type and S/MIME capabilities.
		/// </summary>
		protected void UpdateSigner(SBMessages.TElMessageSigner Signer)
		{
			Signer.HashAlgorithm = HashAlgorithm;
			Signer.CertStorage = CertStorage;
			// The caller's SigningOptions are kept and only ORed with 1 and 16; bit 32 is decided
			// below from the year.
			Signer.SigningOptions = (short)(SigningOptions | 1 | 16);
			if (SBUtils.Unit.IsEmptyDateTime(SigningTime))
			{
				Signer.SigningTime = SBUtils.Unit.DateTimeUtcNow();
			}
			else
			{
				Signer.SigningTime = SigningTime;
			}
			// Example: a signing time in 2049 clears bit 32, while one in 2050 or later sets it,
			// whatever the caller passed.
			if (SBUtils.Unit.DateTimeGetYear(Signer.SigningTime) < 2050)
			{
				Signer.SigningOptions = (short)(Signer.SigningOptions & ~32);
			}
			else
			{
				Signer.SigningOptions = (short)(Signer.SigningOptions | 32);
			}
			// Setting Count to 2 sizes the attribute list before its two slots are filled by
			// index.
			Signer.AuthenticatedAttributes.Count = 2;
			SBPKCS7Utils.TElPKCS7Attributes attrs = Signer.AuthenticatedAttributes;
			attrs[0] = (byte[])Unit.OID_CONTENT_TYPE;
			// The content-type value is built by hand as tag byte 6, a one-byte length, then the
			// PKCS7 data OID. The single-byte length holds only while that OID is shorter than 128
			// bytes.
			byte[] Buffer = SBUtils.Unit.GetByteArrayFromByte(6);
			byte[] lenBuf = SBUtils.Unit.GetByteArrayFromByte((byte)SBUtils.Unit.ConstLength(SBConstants.Unit.SB_OID_PKCS7_DATA));
			attrs.get_Values(0).Add(SBUtils.Unit.SBConcatArrays(Buffer, lenBuf, (byte[])SBConstants.Unit.SB_OID_PKCS7_DATA));
			SBUtils.Unit.ReleaseArray<byte>(ref Buffer);
			SBUtils.Unit.ReleaseArray<byte>(ref lenBuf);
			attrs[1] = (byte[])Unit.OID_SMIME_CAPABILITIES;
			// Builds the capabilities value as a SEQUENCE of SEQUENCEs. Each inner one holds an
			// algorithm OID, in this order: DES-EDE3, RC2, AES-128, AES-192, AES-256, RC2 again,
			// DES, then the SHA1 RSA OID. The two RC2 entries carry an extra INTEGER.
			var signCap = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				signCap.TagId = SBASN1.Unit.SB_ASN1_SEQUENCE;
				SBASN1Tree.TElASN1ConstrainedTag alg = signCap.GetField(signCap.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				alg.TagId = SBASN1.Unit.SB_ASN1_SEQUENCE;
				SBASN1Tree.TElASN1CustomTag t = alg.GetField(alg.AddField(false)) as SBASN1Tree.TElASN1CustomTag;
				t.TagId = SBASN1.Unit.SB_ASN1_OBJECT;
				((SBASN1Tree.TElASN1SimpleTag)t).Content = (byte[])Unit.OID_DES_EDE3_CBC;
				alg = signCap.GetField(signCap.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				alg.TagId = SBASN1.Unit.SB_ASN1_SEQUENCE;
				t = alg.GetField(alg.AddField(false)) as SBASN1Tree.TElASN1CustomTag;
				t.TagId = SBASN1.Unit.SB_ASN1_OBJECT;
				((SBASN1Tree.TElASN1SimpleTag)t).Content = (byte[])Unit.OID_RC2_CBC;
				// This RC2 entry's INTEGER content is the two bytes from this string literal; the
				// later RC2 entry uses the single byte 64.
				t = alg.GetField(alg.AddField(false)) as SBASN1Tree.TElASN1CustomTag;
				t.TagId = SBASN1.Unit.SB_ASN1_INTEGER;
				((SBASN1Tree.TElASN1SimpleTag)t).Content = SBUtils.Unit.BytesOfString("\0\u0080");
				alg = signCap.GetField(signCap.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				alg.TagId = SBASN1.Unit.SB_ASN1_SEQUENCE;
				t = alg.GetField(alg.AddField(false)) as SBASN1Tree.TElASN1CustomTag;
				t.TagId = SBASN1.Unit.SB_ASN1_OBJECT;
				((SBASN1Tree.TElASN1SimpleTag)t).Content = (byte[])SBConstants.Unit.SB_OID_AES128_CBC;
				alg = signCap.GetField(signCap.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				alg.TagId = SBASN1.Unit.SB_ASN1_SEQUENCE;
				t = alg.GetField(alg.AddField(false)) as SBASN1Tree.TElASN1CustomTag;
				t.TagId = SBASN1.Unit.SB_ASN1_OBJECT;
				((SBASN1Tree.TElASN1SimpleTag)t).Content = (byte[])SBConstants.Unit.SB_OID_AES192_CBC;
				alg = signCap.GetField(signCap.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				alg.TagId = SBASN1.Unit.SB_ASN1_SEQUENCE;
				t = alg.GetField(alg.AddField(false)) as SBASN1Tree.TElASN1CustomTag;
				t.TagId = SBASN1.Unit.SB_ASN1_OBJECT;
				((SBASN1Tree.TElASN1SimpleTag)t).Content = (byte[])SBConstants.Unit.SB_OID_AES256_CBC;
				alg = signCap.GetField(signCap.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				alg.TagId = SBASN1.Unit.SB_ASN1_SEQUENCE;
				t = alg.GetField(alg.AddField(false)) as SBASN1Tree.TElASN1CustomTag;
				t.TagId = SBASN1.Unit.SB_ASN1_OBJECT;
				((SBASN1Tree.TElASN1SimpleTag)t).Content = (byte[])Unit.OID_RC2_CBC;
				t = alg.GetField(alg.AddField(false)) as SBASN1Tree.TElASN1CustomTag;
				t.TagId = SBASN1.Unit.SB_ASN1_INTEGER;
				((SBASN1Tree.TElASN1SimpleTag)t).Content = SBUtils.Unit.GetByteArrayFromByte(64);
				alg = signCap.GetField(signCap.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				alg.TagId = SBASN1.Unit.SB_ASN1_SEQUENCE;
				t = alg.GetField(alg.AddField(false)) as SBASN1Tree.TElASN1CustomTag;
				t.TagId = SBASN1.Unit.SB_ASN1_OBJECT;
				((SBASN1Tree.TElASN1SimpleTag)t).Content = (byte[])Unit.OID_DES_CBC;
				alg = signCap.GetField(signCap.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				alg.TagId = SBASN1.Unit.SB_ASN1_SEQUENCE;
				t = alg.GetField(alg.AddField(false)) as SBASN1Tree.TElASN1CustomTag;
				t.TagId = SBASN1.Unit.SB_ASN1_OBJECT;
				((SBASN1Tree.TElASN1SimpleTag)t).Content = (byte[])SBConstants.Unit.SB_OID_SHA1_RSA;
				// The tree is saved twice. The first call runs with an empty buffer, the buffer is
				// resized to len, and the second call fills it before the final trim to len.
				int len = 0;
				Buffer = SBUtils.Unit.EmptyArray<byte>();
				signCap.SaveToBuffer(ref Buffer, ref len);
				SBUtils.Unit.SetLength<byte>(ref Buffer, len);
				signCap.SaveToBuffer(ref Buffer, ref len);
				SBUtils.Unit.SetLength<byte>(ref Buffer, len);
				attrs.get_Values(1).Add(Buffer);
				SBUtils.Unit.ReleaseArray(ref Buffer);
			}
			finally
			{
				// The ASN.1 tree is freed in finally even if building it throws; the encoded bytes
				// were already added to the attribute.
				object tag = signCap;
				SBUtils.Unit.FreeAndNil(ref tag);
			}
		}

		/// <summary>
		/// Signs the buffer.
		/// </summary>
		/// <param name="InBuffer">
		/// The buffer to sign.
		/// </param>
		/// <param name="OutBuffer">
		/// The output (signed) buffer.
		/// </param>
		/// <param name="OutSize">
		/// The size of the output buffer.
		/// </param>
		/// <param name="Detached">
		/// Specifies whether to produce a detached signature.
		/// </param>
		/// <returns>
		/// 0 if successful, an error code otherwise.
		/// </returns>
		public override int Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool Detached = false)
		{
			// A fresh plain signer is built for each call, so this object's own attributes are
			// never changed. It is freed in finally, after Sign returns or throws.
			var s = new SBMessages.TElMessageSigner((System.ComponentModel.Component)null);
			try
			{
				UpdateSigner(s);
				return s.Sign(InBuffer, ref OutBuffer, ref OutSize, Detached);
			}
			finally
			{
				object signer = s;
				SBUtils.Unit.FreeAndNil(ref signer);
			}
		}

		/// <summary>
		/// Signs the data from InStream and outputs the result to OutStream.
		/// </summary>
		/// <param name="InStream">
		/// The input stream where the data to be signed is read from.
		/// </param>
		/// <param name="OutStream">
		/// The output stream to write the signed data to.
		/// </param>
		/// <param name="Detached">
		/// Specifies whether to produce a detached signature.
		/// </param>
		/// <param name="InCount">
		/// The amount of data to read from the input stream. If zero (default), the whole stream is read.
		/// </param>
		/// <returns>
		/// 0 if successful, an error code otherwise.
		/// </returns>
		public override int Sign(System.IO.Stream InStream, System.IO.Stream OutStream, bool Detached = false, long InCount = 0)
		{
			// Stream version of the same flow: configure a temporary signer through UpdateSigner,
			// delegate with InCount, and free the signer afterwards.
			var s = new SBMessages.TElMessageSigner((System.ComponentModel.Component)null);
			try
			{
				UpdateSigner(s);
				return s.Sign(InStream, OutStream, Detached, InCount);
			}
			finally
			{
				object signer = s;
				SBUtils.Unit.FreeAndNil(ref signer);
			}
		}

		public TElSMIMEMessageSigner(System.ComponentModel.Component AOwner)
			: base(AOwner)
		{
		}
						
		public TElSMIMEMessageSigner() : base()
		{
		}
		
	}

	#endregion
}
