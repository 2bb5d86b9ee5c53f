/*
 * Parses the identification of an OCSP responder and the per-certificate status entries of an OCSP
 * response from ASN.1 trees, then checks whether a given certificate or PKCS#7 signer is the
 * subject of an entry. TElOCSPResponderID holds a relative distinguished name and a SHA-1 key
 * hash. TElOCSPSingleResponse.LoadFromTag fills the entry's fields from a parsed sequence, and
 * read-only properties expose them. CertMatches and SignerMatches recompute the issuer hashes with
 * the stored hash algorithm, so LoadFromTag has to run before either of them.
 */
using System;
using SBUtils;
using SBASN1Tree;
using SBRDN;
using SBPKCS7;
using SBPKCS7Utils;
using SBCRL;
using SBX509;
using SBCustomCertStorage;
using SBConstants;
using SBOCSPCommon;

namespace SBOCSPClient
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElOCSPResponderID : TSBDisposableBase
	{
		protected internal TElRelativeDistinguishedName FName;
		protected internal byte[] FSHA1KeyHash;

		protected internal void SetSHA1KeyHash(byte[] V)
		{
			FSHA1KeyHash = SBUtils.__Global.CloneArray(V);
		}

		public TElOCSPResponderID() : base()
		{
			FName = new TElRelativeDistinguishedName();
		}

		public override void Destroy()
		{
			// The ref parameter is typed object, so the field goes through a local and is then
			// assigned back from it.
			object temp = FName; SBUtils.__Global.FreeAndNil(ref temp); FName = (TElRelativeDistinguishedName)temp;
			base.Destroy();
		}

		public void Clear()
		{
			// The existing Name object is emptied in place rather than replaced, so callers
			// holding the Name reference still see the current name.
			FSHA1KeyHash = SBUtils.__Global.EmptyArray();
			FName.Clear();
		}

		public TElRelativeDistinguishedName Name
		{
			get
			{
				return FName;
			}
		}

		public byte[] SHA1KeyHash
		{
			get
			{
				return FSHA1KeyHash;
			}
			set
			{
				SetSHA1KeyHash(value);
			}
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElOCSPSingleResponse : TSBDisposableBase
	{
		private int FHashAlgorithm;
		private byte[] FIssuerNameHash;
		private byte[] FIssuerKeyHash;
		private byte[] FSerialNumber;
		private short FCertStatus;
		private DateTime FThisUpdate;
		private DateTime FNextUpdate;
		private DateTime FRevocationTime;
		private int FRevocationReasons;

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FIssuerNameHash);
			SBUtils.__Global.ReleaseArray(ref FIssuerKeyHash);
			SBUtils.__Global.ReleaseArray(ref FSerialNumber);
			base.Destroy();
		}

		/// <summary>
		/// Throws EElOCSPError when the sequence does not have the expected shape; fields assigned
		/// before the failing check keep their new values.
		/// </summary>
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			const byte SB_ASN1_INTEGER = 0x02;
			const byte SB_ASN1_OCTETSTRING = 0x04;
			const byte SB_ASN1_GENERALIZEDTIME = 0x18;
			const byte SB_ASN1_SEQUENCE = 0x30;
			const byte SB_ASN1_CONSTRUCTED = 0x20;
			const byte SB_ASN1_CONTEXT_SPECIFIC = 0x80;
			const short SB_OCSP_CERT_STATUS_GOOD = 0;
			const short SB_OCSP_CERT_STATUS_REVOKED = 1;
			const short SB_OCSP_CERT_STATUS_UNKNOWN = 2;

			byte[] AlgorithmOID = null;
			byte[] AlgorithmParams = null;
			TElASN1ConstrainedTag curr;
			int t;

			if (Tag.TagId != (int)SB_ASN1_SEQUENCE)
				throw new EElOCSPError("Invalid single OCSP response");

			if ((Tag.Count < 3) || (!Tag.GetField(0).CheckType((int)SB_ASN1_SEQUENCE, true)) ||
				(!Tag.GetField(2).CheckType((int)SB_ASN1_GENERALIZEDTIME, false)))
				throw new EElOCSPError("Invalid single OCSP response");

			curr = (TElASN1ConstrainedTag)Tag.GetField(0);
			// The certificate identifier must hold exactly four children: algorithm, issuer name
			// hash, issuer key hash and serial number.
			if (curr.Count != 4)
				throw new EElOCSPError("Invalid single OCSP response");
			if ((!curr.GetField(0).CheckType((int)SB_ASN1_SEQUENCE, true)) ||
				(!curr.GetField(1).CheckType((int)SB_ASN1_OCTETSTRING, false)) ||
				(!curr.GetField(2).CheckType((int)SB_ASN1_OCTETSTRING, false)) ||
				(!curr.GetField(3).CheckType((int)SB_ASN1_INTEGER, false)))
				throw new EElOCSPError("Invalid single OCSP response");

			if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier((TElASN1ConstrainedTag)curr.GetField(0), ref AlgorithmOID, ref AlgorithmParams, false) != 0)
				throw new EElOCSPError("Invalid single OCSP response");
			// The hash algorithm is kept so the matching methods can recompute hashes with the
			// same algorithm the responder used.
			FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(AlgorithmOID);
			FIssuerNameHash = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(curr.GetField(1)).Content;
			FIssuerKeyHash = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(curr.GetField(2)).Content;
			FSerialNumber = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(curr.GetField(3)).Content;

			// A primitive context tag marks the certificate as good and a constructed [1] tag
			// marks it as revoked; any other tag, such as [2], leaves the status unknown.
			FCertStatus = SB_OCSP_CERT_STATUS_UNKNOWN;
			if (Tag.GetField(1).CheckType((int)SB_ASN1_CONTEXT_SPECIFIC, false))
			{
				FCertStatus = SB_OCSP_CERT_STATUS_GOOD;
			}
			else if (Tag.GetField(1).CheckType((int)SB_ASN1_CONTEXT_SPECIFIC | (int)SB_ASN1_CONSTRUCTED | 1, true))
			{
				FCertStatus = SB_OCSP_CERT_STATUS_REVOKED;

				curr = (TElASN1ConstrainedTag)Tag.GetField(1);
				if (curr.Count < 1)
					throw new EElOCSPError("Invalid single OCSP response");
				// If the first child is not a GeneralizedTime, FRevocationTime keeps whatever
				// value it had before.
				if (curr.GetField(0).CheckType((int)SB_ASN1_GENERALIZEDTIME, false))
					FRevocationTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(curr.GetField(0)).Content));

				FRevocationReasons = 0;
				// A reason is read only when it sits in a constructed context tag with exactly one
				// primitive child; otherwise the reasons stay 0.
				if ((curr.Count > 1) && (curr.GetField(1).CheckType((int)SB_ASN1_CONTEXT_SPECIFIC | (int)SB_ASN1_CONSTRUCTED, true)))
				{
					curr = (TElASN1ConstrainedTag)curr.GetField(1);
					if ((curr.Count == 1) && (!(curr.GetField(0).IsConstrained)))
					{
						t = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1CustomTag)curr.GetField(0));
						int RevReason = 0;
						// Bits 0x400 to 0x80 pass through unchanged, bits 0x40 to 0x02 are
						// mirrored into 0x02 to 0x40, and bit 0x01 is dropped. For example, t =
						// 0x22 yields 0x04 | 0x40 = 0x44.
						if ((t & 0x400) == 0x400)
						{
							RevReason = RevReason | 0x400;
						}
						if ((t & 0x200) == 0x200)
						{
							RevReason = RevReason | 0x200;
						}
						if ((t & 0x100) == 0x100)
						{
							RevReason = RevReason | 0x100;
						}
						if ((t & 0x80) == 0x80)
						{
							RevReason = RevReason | 0x80;
						}
						if ((t & 0x40) == 0x40)
						{
							RevReason = RevReason | 0x02;
						}
						if ((t & 0x20) == 0x20)
						{
							RevReason = RevReason | 0x04;
						}
						if ((t & 0x10) == 0x10)
						{
							RevReason = RevReason | 0x08;
						}
						if ((t & 0x08) == 0x08)
						{
							RevReason = RevReason | 0x10;
						}
						if ((t & 0x04) == 0x04)
						{
							RevReason = RevReason | 0x20;
						}
						if ((t & 0x02) == 0x02)
						{
							RevReason = RevReason | 0x40;
						}
						FRevocationReasons = RevReason;
					}
				}
			}

			// This repeats the thisUpdate type check made at the top of the method.
			if (!Tag.GetField(2).CheckType((int)SB_ASN1_GENERALIZEDTIME, false))
				throw new EElOCSPError("Invalid single OCSP response");
			FThisUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(2)).Content));

			int k = 3;
			// The OLE Automation zero date marks a missing nextUpdate.
			FNextUpdate = DateTime.FromOADate(0);
			// Only the element at index 3 is examined, and only when it is a constructed [0] tag
			// holding a single GeneralizedTime; later elements are ignored.
			if ((k < Tag.Count) && (Tag.GetField(k).CheckType((int)(SB_ASN1_CONTEXT_SPECIFIC | SB_ASN1_CONSTRUCTED), true)))
			{
				curr = (TElASN1ConstrainedTag)Tag.GetField(k);
				if ((curr.Count == 1) && (curr.GetField(0).CheckType((int)SB_ASN1_GENERALIZEDTIME, false)))
					FNextUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(curr.GetField(0)).Content));
			}
		}

		/// <summary>
		/// The name hash and the serial number must both match. The key hash is compared only when
		/// Issuer is given, so without it a certificate from a different key with the same issuer
		/// name still matches. If an exception occurs and DefaultExceptionHandler returns false,
		/// the method returns false.
		/// </summary>
		public bool CertMatches(TElX509Certificate Cert, TElX509Certificate Issuer = null)
		{
			byte[] IssuerNameHash = null;
			byte[] IssuerKeyHash = null;
			bool result = false;
			try
			{
				__Global.GetOCSPCertID(Cert, Issuer, (int)(FHashAlgorithm), ref IssuerNameHash, ref IssuerKeyHash);
				// The double negation is the same as requiring CompareContent to return true.
				if (!(!SBUtils.__Global.CompareContent(IssuerNameHash, FIssuerNameHash)) &&
					SBX509.__Global.SerialNumberCorresponds(Cert, FSerialNumber))
				{
					if (Issuer != null)
					{
						result = SBUtils.__Global.CompareContent(IssuerKeyHash, FIssuerKeyHash);
					}
					else
					{
						result = true;
					}
				}
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
			}

			return result;
		}

		/// <summary>
		/// Works like CertMatches, but compares the signer's serial number byte for byte with the
		/// stored one instead of calling SerialNumberCorresponds.
		/// </summary>
		public bool SignerMatches(TElPKCS7Issuer Signer, TElX509Certificate Issuer = null)
		{
			byte[] IssuerNameHash = null;
			byte[] IssuerKeyHash = null;
			bool result = false;
			try
			{
				__Global.GetOCSPCertID(Signer, Issuer, (int)(FHashAlgorithm), ref IssuerNameHash, ref IssuerKeyHash);
				if (!(!SBUtils.__Global.CompareContent(IssuerNameHash, FIssuerNameHash)) &&
					SBUtils.__Global.CompareContent(Signer.SerialNumber, FSerialNumber))
				{
					if (Issuer != null)
					{
						result = SBUtils.__Global.CompareContent(IssuerKeyHash, FIssuerKeyHash);
					}
					else
					{
						result = true;
					}
				}
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
			}

			return result;
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
		}

		public byte[] IssuerNameHash
		{
			get
			{
				return FIssuerNameHash;
			}
		}

		public byte[] IssuerKeyHash
		{
			get
			{
				return FIssuerKeyHash;
			}
		}

		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
		}

		/// <summary>
		/// 0 means good, 1 revoked, 2 unknown, as assigned in LoadFromTag.
		/// </summary>
		public short CertStatus
		{
			get
			{
				return FCertStatus;
			}
		}

		public DateTime ThisUpdate
		{
			get
			{
				return FThisUpdate;
			}
		}

		public DateTime NextUpdate
		{
			get
			{
				return FNextUpdate;
			}
		}

		public DateTime RevocationTime
		{
			get
			{
				return FRevocationTime;
			}
		}

		/// <summary>
		/// Holds the remapped bitmask built in LoadFromTag, or 0 when the entry gave no reason.
		/// </summary>
		public int RevocationReasons
		{
			get
			{
				return FRevocationReasons;
			}
		}
	}
}
