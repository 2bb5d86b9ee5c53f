/*
 * Holds one object for each built-in certificate extension type plus an ordered list of further
 * TElCustomExtension objects, and owns all of them. The constructor creates every built-in object
 * and the empty list. ClearExtensions resets their contents while keeping the same objects, and
 * Destroy frees them all before the base class runs. The extra list is grown, shrunk, indexed and
 * pruned through OtherCount, the OtherExtensions indexer and RemoveOther, and each entry removed
 * along those paths is freed. Included is a plain integer field that ClearExtensions resets to
 * zero.
 */
using System;
using System.Collections;
using SBUtils;

namespace SBX509Ext
{
	/// <summary>
	/// Implements a container for the certificate extensions.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]public class TElCertificateExtensions : TSBDisposableBase
	{
		/// <summary>
		/// Each built-in extension field is filled by the constructor and freed by Destroy.
		/// Properties with setters replace the object, and Destroy then frees whichever object the
		/// field holds at that moment, so an assigned object passes into this container's
		/// ownership.
		/// </summary>
		protected internal TElAuthorityKeyIdentifierExtension FAuthorityKeyIdentifier;
		protected internal TElSubjectKeyIdentifierExtension FSubjectKeyIdentifier;
		protected internal TElKeyUsageExtension FKeyUsage;
		protected internal TElPrivateKeyUsagePeriodExtension FPrivateKeyUsagePeriod;
		protected internal TElCertificatePoliciesExtension FCertificatePolicies;
		protected internal TElPolicyMappingsExtension FPolicyMappings;
		protected internal TElAlternativeNameExtension FSubjectAlternativeName;
		protected internal TElAlternativeNameExtension FIssuerAlternativeName;
		protected internal TElBasicConstraintsExtension FBasicConstraints;
		protected internal TElNameConstraintsExtension FNameConstraints;
		protected internal TElPolicyConstraintsExtension FPolicyConstraints;
		protected internal TElExtendedKeyUsageExtension FExtendedKeyUsage;
		protected internal TElCRLDistributionPointsExtension FCRLDistributionPoints;
		protected internal TElAuthorityInformationAccessExtension FAuthorityInformationAccess;
		protected internal TElNetscapeCertTypeExtension FNetscapeCertType;
		protected internal TElNetscapeComment FNetscapeComment;
		protected internal TElNetscapeCAPolicy FNetscapeCAPolicy;
		protected internal TElNetscapeCARevokeURL FNetscapeCARevokeURL;
		protected internal TElNetscapeRevokeURL FNetscapeRevokeURL;
		protected internal TElNetscapeServerName FNetscapeServerName;
		protected internal TElNetscapeBaseURL FNetscapeBaseURL;
		protected internal TElNetscapeRenewalURL FNetscapeRenewalURL;
		protected internal TElCommonName FCommonName;
		protected internal TElSubjectDirectoryAttributesExtension FSubjectDirectoryAttributes;
		protected internal TElOCSPNoCheckExtension FOCSPNoCheck;
		/// <summary>
		/// Bit set backing Included. Nothing in this class interprets its bits, and ClearExtensions
		/// sets it back to 0.
		/// </summary>
		protected internal int FIncluded;
		/// <summary>
		/// Extensions without a dedicated field. Each element is a TElCustomExtension owned by this
		/// container and freed when it is removed.
		/// </summary>
		protected internal System.Collections.ArrayList FOtherList;
		
		/// <summary>
		/// Empties FOtherList from the front, detaching each entry before freeing it so the list
		/// never holds a freed object. An empty list leaves the loop at once, and the list itself
		/// stays allocated.
		/// </summary>
		protected internal void  ClearOtherList()
		{
			while (true)
			{
				if (!(FOtherList.Count > 0))
					break;
				var T = FOtherList[0] as TElCustomExtension;
				FOtherList.RemoveAt(0);
				// FreeAndNil takes its argument by ref as object, and C# requires a ref argument
				// to match the parameter type exactly. That is why the value goes through an
				// object variable and is cast back.
				object obj = T;
				SBUtils.__Global.FreeAndNil(ref obj);
				T = (TElCustomExtension)obj;
			}
		}
		
		protected internal int GetOtherCount()
		{
			return this.FOtherList.Count;
		}
		
		/// <summary>
		/// Resizes the extra list to exactly Value entries. Shrinking frees entries from the end,
		/// so lower indexes keep their objects: with 3 entries and Value 1, index 2 and then index
		/// 1 are freed. Growing appends fresh TElCustomExtension objects: going from 3 to 5 adds
		/// two, at indexes 3 and 4. An equal Value changes nothing.
		/// </summary>
		protected internal void  SetOtherCount(int Value)
		{
			if (Value < this.FOtherList.Count)
			{
				while (true)
				{
					if (!(this.FOtherList.Count > Value))
						break;
					var T = FOtherList[FOtherList.Count - 1] as TElCustomExtension;
					FOtherList.RemoveAt(FOtherList.Count - 1);
					object obj = T;
					SBUtils.__Global.FreeAndNil(ref obj);
					T = (TElCustomExtension)obj;
				}
			}
			else if (Value > this.FOtherList.Count)
			{
				while (true)
				{
					if (!(this.FOtherList.Count < Value))
						break;
					this.FOtherList.Add(new TElCustomExtension());
				}
			}
		}
		
		/// <summary>
		/// Returns the entry at Index. ArrayList throws ArgumentOutOfRangeException for an index
		/// outside 0..Count-1, and the as cast gives null only if a stored element is not a
		/// TElCustomExtension.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElCustomExtension GetOtherExtensions(int Index)
		{
			return FOtherList[Index] as TElCustomExtension;
		}
		
		/// <summary>
		/// Creates and initializes an instance of
		/// TElCertificateExtension.
		/// </summary>
		public TElCertificateExtensions() : base()
		{
			// Every built-in object exists from construction on, so the getters, ClearExtensions
			// and Destroy use them without null checks.
			FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierExtension();
			FSubjectKeyIdentifier = new TElSubjectKeyIdentifierExtension();
			FKeyUsage = new TElKeyUsageExtension();
			FPrivateKeyUsagePeriod = new TElPrivateKeyUsagePeriodExtension();
			// The subject and issuer alternative-name objects share one class and differ only in
			// the flag passed here: false for the subject, true for the issuer.
			FSubjectAlternativeName = new TElAlternativeNameExtension(false);
			FIssuerAlternativeName = new TElAlternativeNameExtension(true);
			FBasicConstraints = new TElBasicConstraintsExtension();
			FExtendedKeyUsage = new TElExtendedKeyUsageExtension();
			FPolicyMappings = new TElPolicyMappingsExtension();
			FNameConstraints = new TElNameConstraintsExtension();
			FPolicyConstraints = new TElPolicyConstraintsExtension();
			FCertificatePolicies = new TElCertificatePoliciesExtension();
			FCRLDistributionPoints = new TElCRLDistributionPointsExtension();
			FAuthorityInformationAccess = new TElAuthorityInformationAccessExtension();
			FNetscapeCertType = new TElNetscapeCertTypeExtension();
			FNetscapeCAPolicy = new TElNetscapeCAPolicy();
			FNetscapeCARevokeURL = new TElNetscapeCARevokeURL();
			FNetscapeRevokeURL = new TElNetscapeRevokeURL();
			FNetscapeServerName = new TElNetscapeServerName();
			FNetscapeBaseURL = new TElNetscapeBaseURL();
			FNetscapeRenewalURL = new TElNetscapeRenewalURL();
			FNetscapeComment = new TElNetscapeComment();
			FCommonName = new TElCommonName();
			FSubjectDirectoryAttributes = new TElSubjectDirectoryAttributesExtension();
			FOCSPNoCheck = new TElOCSPNoCheckExtension();
			
			// The extra list starts empty, so OtherCount is 0 until entries are added through its
			// setter.
			FOtherList = new System.Collections.ArrayList();
		}
		
		/// <summary>
		/// Frees memory occupied by this instance of the
		/// TElCertificateExtension class.
		/// </summary>
		public override void  Destroy()
		{
			// Each block passes a field through FreeAndNil and stores the result back. This
			// releases the object held at this moment, including one assigned through a property
			// setter.
			object obj = FAuthorityKeyIdentifier;
			SBUtils.__Global.FreeAndNil(ref obj);
			FAuthorityKeyIdentifier = (TElAuthorityKeyIdentifierExtension)obj;
			obj = FKeyUsage;
			SBUtils.__Global.FreeAndNil(ref obj);
			FKeyUsage = (TElKeyUsageExtension)obj;
			obj = FPrivateKeyUsagePeriod;
			SBUtils.__Global.FreeAndNil(ref obj);
			FPrivateKeyUsagePeriod = (TElPrivateKeyUsagePeriodExtension)obj;
			obj = FSubjectAlternativeName;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSubjectAlternativeName = (TElAlternativeNameExtension)obj;
			obj = FIssuerAlternativeName;
			SBUtils.__Global.FreeAndNil(ref obj);
			FIssuerAlternativeName = (TElAlternativeNameExtension)obj;
			obj = FBasicConstraints;
			SBUtils.__Global.FreeAndNil(ref obj);
			FBasicConstraints = (TElBasicConstraintsExtension)obj;
			obj = FExtendedKeyUsage;
			SBUtils.__Global.FreeAndNil(ref obj);
			FExtendedKeyUsage = (TElExtendedKeyUsageExtension)obj;
			obj = FPolicyMappings;
			SBUtils.__Global.FreeAndNil(ref obj);
			FPolicyMappings = (TElPolicyMappingsExtension)obj;
			obj = FNameConstraints;
			SBUtils.__Global.FreeAndNil(ref obj);
			FNameConstraints = (TElNameConstraintsExtension)obj;
			obj = FPolicyConstraints;
			SBUtils.__Global.FreeAndNil(ref obj);
			FPolicyConstraints = (TElPolicyConstraintsExtension)obj;
			obj = FSubjectKeyIdentifier;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSubjectKeyIdentifier = (TElSubjectKeyIdentifierExtension)obj;
			obj = FCertificatePolicies;
			SBUtils.__Global.FreeAndNil(ref obj);
			FCertificatePolicies = (TElCertificatePoliciesExtension)obj;
			obj = FCRLDistributionPoints;
			SBUtils.__Global.FreeAndNil(ref obj);
			FCRLDistributionPoints = (TElCRLDistributionPointsExtension)obj;
			obj = FAuthorityInformationAccess;
			SBUtils.__Global.FreeAndNil(ref obj);
			FAuthorityInformationAccess = (TElAuthorityInformationAccessExtension)obj;
			obj = FOCSPNoCheck;
			SBUtils.__Global.FreeAndNil(ref obj);
			FOCSPNoCheck = (TElOCSPNoCheckExtension)obj;
			obj = FNetscapeCertType;
			SBUtils.__Global.FreeAndNil(ref obj);
			FNetscapeCertType = (TElNetscapeCertTypeExtension)obj;
			obj = FNetscapeCAPolicy;
			SBUtils.__Global.FreeAndNil(ref obj);
			FNetscapeCAPolicy = (TElNetscapeCAPolicy)obj;
			obj = FNetscapeCARevokeURL;
			SBUtils.__Global.FreeAndNil(ref obj);
			FNetscapeCARevokeURL = (TElNetscapeCARevokeURL)obj;
			obj = FNetscapeRevokeURL;
			SBUtils.__Global.FreeAndNil(ref obj);
			FNetscapeRevokeURL = (TElNetscapeRevokeURL)obj;
			obj = FNetscapeServerName;
			SBUtils.__Global.FreeAndNil(ref obj);
			FNetscapeServerName = (TElNetscapeServerName)obj;
			obj = FNetscapeBaseURL;
			SBUtils.__Global.FreeAndNil(ref obj);
			FNetscapeBaseURL = (TElNetscapeBaseURL)obj;
			obj = FNetscapeRenewalURL;
			SBUtils.__Global.FreeAndNil(ref obj);
			FNetscapeRenewalURL = (TElNetscapeRenewalURL)obj;
			obj = FNetscapeComment;
			SBUtils.__Global.FreeAndNil(ref obj);
			FNetscapeComment = (TElNetscapeComment)obj;
			obj = FCommonName;
			SBUtils.__Global.FreeAndNil(ref obj);
			FCommonName = (TElCommonName)obj;
			obj = FSubjectDirectoryAttributes;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSubjectDirectoryAttributes = (TElSubjectDirectoryAttributesExtension)obj;
			// ClearOtherList frees every extra entry first; only after that is the emptied list
			// itself freed.
			ClearOtherList();
			obj = FOtherList;
			SBUtils.__Global.FreeAndNil(ref obj);
			FOtherList = (System.Collections.ArrayList)obj;
			
			// Base teardown runs last, after every owned object has been released.
			base.Destroy();
		}
		
		/// <summary>
		/// Removes an item from the Certificate Extension object.
		/// </summary>
		/// <param name="Index">Index of item to be removed.</param>
		public bool RemoveOther(int Index)
		{		
			// Frees the entry and returns true when Index is below Count, and returns false
			// otherwise. With 2 entries, Index 1 removes the last one and Index 2 returns false.
			// The check has no lower bound, so a negative Index reaches the ArrayList lookup,
			// which throws ArgumentOutOfRangeException.
			bool result;
			if (Index < FOtherList.Count)
			{
				(FOtherList[Index] as TElCustomExtension).Free();
				// Entries after Index shift down by one, so indexes saved earlier for those
				// entries point one place too far after this call.
				FOtherList.RemoveAt(Index);
				result = true;
			}
			else
				result = false;
			return result;
		}
		
		/// <summary>
		/// Allows to clear all certificate extensions.
		/// </summary>
		public void ClearExtensions()
		{
			// Resets the contents of each built-in object through its Clear while keeping the same
			// instances, so references taken from the getters stay valid. The extra entries, by
			// contrast, are freed and dropped.
			FAuthorityKeyIdentifier.Clear();
			FSubjectKeyIdentifier.Clear();
			FKeyUsage.Clear();
			FPrivateKeyUsagePeriod.Clear();
			FCertificatePolicies.Clear();
			FPolicyMappings.Clear();
			FSubjectAlternativeName.Clear();
			FIssuerAlternativeName.Clear();
			FBasicConstraints.Clear();
			FNameConstraints.Clear();
			FPolicyConstraints.Clear();
			FExtendedKeyUsage.Clear();
			FCRLDistributionPoints.Clear();
			FAuthorityInformationAccess.Clear();
			FNetscapeCertType.Clear();
			FNetscapeComment.Clear();
			FNetscapeCAPolicy.Clear();
			FNetscapeCARevokeURL.Clear();
			FNetscapeRevokeURL.Clear();
			FNetscapeServerName.Clear();
			FNetscapeBaseURL.Clear();
			FNetscapeRenewalURL.Clear();
			FCommonName.Clear();
			FSubjectDirectoryAttributes.Clear();
			FOCSPNoCheck.Clear();
			
			ClearOtherList();
			
			// Included is zeroed together with the contents, so a cleared container has no flags
			// set.
			FIncluded = 0;
		}
		
		/// <summary>
		/// AuthorityKeyIdentifier extension object.
		/// </summary>
		public TElAuthorityKeyIdentifierExtension AuthorityKeyIdentifier
		{
			// Read-only: the object created in the constructor is kept for the container's
			// lifetime, and callers change it in place.
			get
			{
				return FAuthorityKeyIdentifier;
			}
			
		}
		
		/// <summary>
		/// SubjectKeyIdentifier extension object.
		/// </summary>
		public TElSubjectKeyIdentifierExtension SubjectKeyIdentifier
		{
			get
			{
				return FSubjectKeyIdentifier;
			}
			
		}
		
		/// <summary>
		/// KeyUsage extension object.
		/// </summary>
		public TElKeyUsageExtension KeyUsage
		{
			get
			{
				return FKeyUsage;
			}
			
			set
			{
				// The new object is used from here on by ClearExtensions and is the one Destroy
				// frees.
				FKeyUsage = value;
			}
			
		}
		
		/// <summary>
		/// PrivateKeyUsagePeriod extension object.
		/// </summary>
		public TElPrivateKeyUsagePeriodExtension PrivateKeyUsagePeriod
		{
			get
			{
				return FPrivateKeyUsagePeriod;
			}
			
			set
			{
				FPrivateKeyUsagePeriod = value;
			}
			
		}
		
		/// <summary>
		/// CertificatePolicies extension object.
		/// </summary>
		public TElCertificatePoliciesExtension CertificatePolicies
		{
			get
			{
				return FCertificatePolicies;
			}
			
		}
		
		/// <summary>
		/// PolicyMappings extension object.
		/// </summary>
		public TElPolicyMappingsExtension PolicyMappings
		{
			get
			{
				return FPolicyMappings;
			}
			
			set
			{
				FPolicyMappings = value;
			}
			
		}
		
		/// <summary>
		/// SubjectAlternateName extension object.
		/// </summary>
		public TElAlternativeNameExtension SubjectAlternativeName
		{
			get
			{
				return FSubjectAlternativeName;
			}
			
			set
			{
				FSubjectAlternativeName = value;
			}
			
		}
		
		/// <summary>
		/// IssuerAlternateName extension object.
		/// </summary>
		public TElAlternativeNameExtension IssuerAlternativeName
		{
			get
			{
				return FIssuerAlternativeName;
			}
			
			set
			{
				FIssuerAlternativeName = value;
			}
			
		}
		
		/// <summary>
		/// BasicConstraints extension object.
		/// </summary>
		public TElBasicConstraintsExtension BasicConstraints
		{
			get
			{
				return FBasicConstraints;
			}
			
			set
			{
				FBasicConstraints = value;
			}
			
		}
		
		/// <summary>
		/// NameConstraints extension object.
		/// </summary>
		public TElNameConstraintsExtension NameConstraints
		{
			get
			{
				return FNameConstraints;
			}
			
		}
		
		/// <summary>
		/// PolicyConstraints extension object.
		/// </summary>
		public TElPolicyConstraintsExtension PolicyConstraints
		{
			get
			{
				return FPolicyConstraints;
			}
			
			set
			{
				FPolicyConstraints = value;
			}
			
		}
		
		/// <summary>
		/// ExtendedKeyUsage extension object.
		/// </summary>
		public TElExtendedKeyUsageExtension ExtendedKeyUsage
		{
			get
			{
				return FExtendedKeyUsage;
			}
			
		}
		
		/// <summary>
		/// CRLDistributionPoints extension object.
		/// </summary>
		public TElCRLDistributionPointsExtension CRLDistributionPoints
		{
			get
			{
				return FCRLDistributionPoints;
			}
			
		}
		
		/// <summary>
		/// AuthorityInformationAccess extension object.
		/// </summary>
		public TElAuthorityInformationAccessExtension AuthorityInformationAccess
		{
			get
			{
				return FAuthorityInformationAccess;
			}
			
		}
		
		/// <summary>
		/// NetscapeCertType extension object.
		/// </summary>
		public TElNetscapeCertTypeExtension NetscapeCertType
		{
			get
			{
				return FNetscapeCertType;
			}
			
			set
			{
				FNetscapeCertType = value;
			}
			
		}
		
		/// <summary>
		/// NetscapeComment extension object.
		/// </summary>
		public TElNetscapeComment NetscapeComment
		{
			get
			{
				return FNetscapeComment;
			}
			
			set
			{
				FNetscapeComment = value;
			}
			
		}
		
		/// <summary>
		/// NetscapeBaseURL extension object.
		/// </summary>
		public TElNetscapeBaseURL NetscapeBaseURL
		{
			get
			{
				return FNetscapeBaseURL;
			}
			
			set
			{
				FNetscapeBaseURL = value;
			}
			
		}
		
		/// <summary>
		/// NetscapeRevokeURL extension object.
		/// </summary>
		public TElNetscapeRevokeURL NetscapeRevokeURL
		{
			get
			{
				return FNetscapeRevokeURL;
			}
			
			set
			{
				FNetscapeRevokeURL = value;
			}
			
		}
		
		/// <summary>
		/// NetscapeCARevokeURL extension object.
		/// </summary>
		public TElNetscapeCARevokeURL NetscapeCARevokeURL
		{
			get
			{
				return FNetscapeCARevokeURL;
			}
			
			set
			{
				FNetscapeCARevokeURL = value;
			}
			
		}
		
		/// <summary>
		/// NetscapeRenewalRL extension object.
		/// </summary>
		public TElNetscapeRenewalURL NetscapeRenewalURL
		{
			get
			{
				return FNetscapeRenewalURL;
			}
			
			set
			{
				FNetscapeRenewalURL = value;
			}
			
		}
		
		/// <summary>
		/// NetscapeCAPolicy extension object.
		/// </summary>
		public TElNetscapeCAPolicy NetscapeCAPolicy
		{
			get
			{
				return FNetscapeCAPolicy;
			}
			
			set
			{
				FNetscapeCAPolicy = value;
			}
			
		}
		
		/// <summary>
		/// NetscapeServerName extension object.
		/// </summary>
		public TElNetscapeServerName NetscapeServerName
		{
			get
			{
				return FNetscapeServerName;
			}
			
			set
			{
				FNetscapeServerName = value;
			}
			
		}
		
		/// <summary>
		/// CommonName extension object.
		/// </summary>
		public TElCommonName CommonName
		{
			get
			{
				return FCommonName;
			}
			
			set
			{
				FCommonName = value;
			}
			
		}
		
		/// <summary>
		/// SubjectDirectoryAttributes extension object.
		/// </summary>
		public TElSubjectDirectoryAttributesExtension SubjectDirectoryAttributes
		{
			get
			{
				return FSubjectDirectoryAttributes;
			}
			
		}
		
		/// <summary>
		/// OCSPNoCheck extension object.
		/// </summary>
		public TElOCSPNoCheckExtension OCSPNoCheck
		{
			get
			{
				return FOCSPNoCheck;
			}
			
		}
		
		/// <summary>
		/// Allows to enumerate unknown certificate extensions.
		/// </summary>
		/// <param name="Index">Index of the extension.</param>
		[System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
		public TElCustomExtension this[int Index]
		{
			// Exposed under the name OtherExtensions through IndexerName. It forwards to
			// GetOtherExtensions, so the same bounds behaviour applies.
			get
			{
				return GetOtherExtensions(Index);
			}
			
		}
		
		/// <summary>
		/// The number of the unknown certificate extensions.
		/// </summary>
		public int OtherCount
		{
			get
			{
				return GetOtherCount();
			}
			
			// Setting the count creates or frees entries through SetOtherCount rather than just
			// recording a number.
			set
			{
				SetOtherCount(value);
			}
			
		}
		
		/// <summary>
		/// A bitwise-OR combination of built-in extensions that must be examined
		/// during the certificate validation (if the extension is present). 
		/// </summary>
		public int Included
		{
			get
			{
				return FIncluded;
			}
			
			set
			{
				// Stored as given, with no check of which bits are set.
				FIncluded = value;
			}
			
		}
	}
}
