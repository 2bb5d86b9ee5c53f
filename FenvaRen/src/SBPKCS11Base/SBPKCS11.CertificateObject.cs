/*
 * Wraps PKCS#11 certificate objects on a token as three classes: a generic certificate, an X.509
 * certificate and a WTLS certificate, each adding attributes to the one before. Every getter works
 * in one of two ways. If FUseCachedProperties is clear, it reads the attribute live through
 * TElPKCS11Utils, using FModule, the session handle and FHandle. If it is set, it returns a field
 * that ReadProperties filled earlier. FCompatibleMode makes several getters skip the token and
 * return fixed defaults. Each ReadProperties override calls the base one first, and each Destroy
 * releases its own fields before calling the base. A nested MetaClass singleton per class reports
 * the concrete type and creates new instances.
 */
namespace SBPKCS11Base
{
	using System;

	using t_arr_string = System.String[];
	using t_arr_obj = System.Object[];
	using t_arr_ldbl = System.Double[];
	using t_arr_lint = System.Int64[];
	using t_arr_int = System.Int32[];
	using t_arr_sht = System.Int16[];
	using t_arr_byte = System.Byte[];
	using t_arr_bool = System.Boolean[];
	using t_arr_f_str = System.String[];
	using t_arr_f_obj = System.Object[];
	using t_arr_f_ldbl = System.Double[];
	using t_arr_f_lint = System.Int64[];
	using t_arr_f_int = System.Int32[];
	using t_arr_f_sht = System.Int16[];
	using t_arr_f_byte = System.Byte[];
	using t_arr_f_bool = System.Boolean[];
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Holds the attributes shared by every certificate kind and is the base that the X.509 and
    /// WTLS wrappers extend.
    /// </summary>
    [ComVisible(true)]
	public class TElPKCS11CertificateObject : TElPKCS11Object
	{
        /// <summary>
        /// Cache filled by ReadProperties, returned by the getters only while FUseCachedProperties
        /// is set. Until ReadProperties runs, the checksum stays null and the dates keep DateTime's
        /// default value.
        /// </summary>
        protected internal int FPropCertType = 0;
        protected internal bool FPropTrusted = false;
        protected internal TSBPKCS11CertCategory FPropCertCategory;
        protected internal byte[] FPropChecksum = null;
        protected internal System.DateTime FPropStartDate;
        protected internal System.DateTime FPropEndDate;

        /// <summary>
        /// Marks the wrapped object as a certificate. The subclasses set the same class value with
        /// their own object type, so all three report the certificate class.
        /// </summary>
        [SecuritySafeCritical]
        protected internal override void Init()
		{
			FObjectType = TSBPKCS11ObjectType.otCertificate;
			FObjectClass = (uint)TSBPKCS11ObjectClass.ocCertificate;
		}

        [SecuritySafeCritical]
        protected internal override void Load()
		{
			base.Load();
		}

		/// <summary>
		/// Returns the singleton metaclass, the same object that GetMetaClass returns through
		/// fInstance.
		/// </summary>
		protected internal override TElPKCS11Object.MetaClass GetClassType()
		{
			return TElPKCS11CertificateObject.MetaClass.Instance;
		}

        /// <summary>
        /// In live mode the certificate type attribute is read on every call, with 0 as the
        /// fallback, and the unsigned result is cast to int. In cached mode the value stored by the
        /// last ReadProperties is returned. FCompatibleMode has no effect on this attribute.
        /// </summary>
        [SecuritySafeCritical]
        protected internal int GetCertType()
		{
			int Result;
			if (!FUseCachedProperties)
			{
				Result = (int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atCertificateType, 0);
			}
			else
				Result = FPropCertType;
			return Result;
		}

        /// <summary>
        /// The raw category number maps as in ReadProperties: 1 gives ccTokenUser, 2 gives
        /// ccAuthority, 3 gives ccOtherEntity, and anything else, including the fallback 0, gives
        /// ccUnspecified. For example, a token value of 2 yields ccAuthority. In compatible mode
        /// the token is not queried and ccUnspecified is returned.
        /// </summary>
        [SecuritySafeCritical]
        protected internal TSBPKCS11CertCategory GetCertCategory()
		{
			TSBPKCS11CertCategory Result;
			if (!FUseCachedProperties)
			{
				if (!FCompatibleMode)
				{
					switch ((int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atCertificateCategory, 0))
					{
						case 1:
							Result = TSBPKCS11CertCategory.ccTokenUser;
							break;
						case 2:
							Result = TSBPKCS11CertCategory.ccAuthority;
							break;
						case 3:
							Result = TSBPKCS11CertCategory.ccOtherEntity;
							break;
						default:
							Result = TSBPKCS11CertCategory.ccUnspecified;
							break;
					}
				}
				else
					Result = TSBPKCS11CertCategory.ccUnspecified;
			}
			else
				Result = FPropCertCategory;
			return Result;
		}

        /// <summary>
        /// In compatible mode the token is never queried and false is returned, so callers cannot
        /// tell that case from an attribute that is false or absent.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool GetTrusted()
		{
			bool Result;
			if (!FUseCachedProperties)
			{
				if (!FCompatibleMode)
				{
					Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atTrusted, false);
				}
				else
					Result = false;
			}
			else
				Result = FPropTrusted;
			return Result;
		}
        /// <summary>
        /// Writes straight to the token and does not update FPropTrusted, so with cached properties
        /// on, Trusted keeps returning the old value until ReadProperties runs again. In compatible
        /// mode the call does nothing and raises no error.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void SetTrusted(bool Value)
		{
			if (!FCompatibleMode)
			{
				TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atTrusted, Value);
			}
		}

        /// <summary>
        /// Live reads and compatible mode fall back to an empty array. Cached mode returns
        /// FPropChecksum as stored, which is null if ReadProperties has not run.
        /// </summary>
        [SecuritySafeCritical]
        protected internal byte[] GetChecksum()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				if (!FCompatibleMode)
				{
					Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atCheckValue, SBUtils.__Global.EmptyArray());
				}
				else
					Result = SBUtils.__Global.EmptyArray();
			}
			else
				Result = FPropChecksum;
			return Result;
		}

        /// <summary>
        /// The zero OLE Automation date, 30 December 1899 at midnight, stands for "no date", both
        /// as the read fallback and in compatible mode. A missing date therefore shows up as that
        /// value, not as DateTime.MinValue, except in cached mode before ReadProperties.
        /// </summary>
        [SecuritySafeCritical]
        protected internal System.DateTime GetStartDate()
		{
			System.DateTime Result;
			if (!FUseCachedProperties)
			{
				if (!FCompatibleMode)
				{
					Result = TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atStartDate, System.DateTime.FromOADate(0));
				}
				else
					Result = System.DateTime.FromOADate(0);
			}
			else
				Result = FPropStartDate;
			return Result;
		}
        /// <summary>
        /// Like SetTrusted, this writes only to the token, leaves FPropStartDate as it is and is
        /// skipped without error in compatible mode.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void SetStartDate(System.DateTime Value)
		{
			if (!FCompatibleMode)
			{
				TElPKCS11Utils.SetDateAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atStartDate, Value);
			}
		}

        /// <summary>
        /// Applies the same fallback and compatible-mode rule as GetStartDate, to the end date
        /// attribute.
        /// </summary>
        [SecuritySafeCritical]
        protected internal System.DateTime GetEndDate()
		{
			System.DateTime Result;
			if (!FUseCachedProperties)
			{
				if (!FCompatibleMode)
				{
					Result = TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atEndDate, System.DateTime.FromOADate(0));
				}
				else
					Result = System.DateTime.FromOADate(0);
			}
			else
				Result = FPropEndDate;
			return Result;
		}
        /// <summary>
        /// Mirrors SetStartDate for the end date: it writes to the token only, does not update the
        /// cache and has no effect in compatible mode.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void SetEndDate(System.DateTime Value)
		{
			if (!FCompatibleMode)
			{
				TElPKCS11Utils.SetDateAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atEndDate, Value);
			}
		}

		/// <summary>
		/// Releases the cached checksum, then hands over to the base teardown. The derived Destroy
		/// overrides release their own fields first and then reach this one.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FPropChecksum);
			base.Destroy();
		}

        /// <summary>
        /// Reads the base properties first, then the certificate type in every mode. In compatible
        /// mode the remaining fields get the same defaults the live getters return there, so cached
        /// and live reads agree in both modes.
        /// </summary>
        [SecuritySafeCritical]
        public override void ReadProperties()
		{
			base.ReadProperties();
			FPropCertType = (int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atCertificateType, 0);
			if (!FCompatibleMode)
			{
				FPropTrusted = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atTrusted, false);
				// Uses the same 1/2/3 mapping as GetCertCategory, so the two switches must be
				// changed together.
				switch ((int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atCertificateCategory, 0))
				{
					case 1:
						FPropCertCategory = TSBPKCS11CertCategory.ccTokenUser;
						break;
					case 2:
						FPropCertCategory = TSBPKCS11CertCategory.ccAuthority;
						break;
					case 3:
						FPropCertCategory = TSBPKCS11CertCategory.ccOtherEntity;
						break;
					default:
						FPropCertCategory = TSBPKCS11CertCategory.ccUnspecified;
						break;
				}
				FPropChecksum = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atCheckValue, SBUtils.__Global.EmptyArray());
				FPropStartDate = TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atStartDate, System.DateTime.FromOADate(0));
				FPropEndDate = TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atEndDate, System.DateTime.FromOADate(0));
			}
			else
			{
				FPropCertCategory = TSBPKCS11CertCategory.ccUnspecified;
				FPropTrusted = false;
				FPropChecksum = SBUtils.__Global.EmptyArray();
				FPropStartDate = System.DateTime.FromOADate(0);
				FPropEndDate = System.DateTime.FromOADate(0);
			}
        }

        /// <summary>
        /// Read-only; the type is exposed only as the raw number stored on the token.
        /// </summary>
        public int CertType
		{
			[SecuritySafeCritical]
			get { return GetCertType(); }
		}
		/// <summary>
		/// Setting goes through SetTrusted, so it reaches the token at once and does not change the
		/// cache.
		/// </summary>
		public bool Trusted
		{
			[SecuritySafeCritical]
			get { return GetTrusted(); }
			[SecuritySafeCritical]
			set { SetTrusted(value); }
		}
		public TSBPKCS11CertCategory CertCategory
		{
			[SecuritySafeCritical]
			get { return GetCertCategory(); }
		}
		public byte[] Checksum
		{
			[SecuritySafeCritical]
			get { return GetChecksum(); }
		}
		public System.DateTime StartDate
		{
			[SecuritySafeCritical]
			get { return GetStartDate(); }
			[SecuritySafeCritical]
			set { SetStartDate(value); }
		}
		public System.DateTime EndDate
		{
			[SecuritySafeCritical]
			get { return GetEndDate(); }
			[SecuritySafeCritical]
			set { SetEndDate(value); }
		}

		public override TElPKCS11Object.MetaClass GetMetaClass()
		{
			return TElPKCS11CertificateObject.MetaClass.fInstance;
		}

		/// <summary>
		/// Factory for this class. The single instance built in the static constructor reports the
		/// concrete type and creates wrappers, either with no arguments or bound to a module,
		/// session, slot, handle, mode and crypto provider.
		/// </summary>
		public class MetaClass : TElPKCS11Object.MetaClass
		{
			internal static readonly TElPKCS11CertificateObject.MetaClass fInstance;

			static MetaClass()
			{
				fInstance = new TElPKCS11CertificateObject.MetaClass();
			}
			public static TElPKCS11CertificateObject.MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get { return typeof(TElPKCS11CertificateObject); }
			}

			public override System.Object @new()
			{
				return new TElPKCS11CertificateObject();
			}

			/// <summary>
			/// Passes every argument unchanged to the binding constructor.
			/// </summary>
			public override System.Object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPKCS11CertificateObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
			}
		}

		public TElPKCS11CertificateObject() : base()
        {
        }

		/// <summary>
		/// Hands all arguments to the base constructor; this class adds no setup of its own.
		/// </summary>
		public TElPKCS11CertificateObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
        {
        }
    }

	/// <summary>
	/// Adds subject, key ID, issuer, serial number, encoded value, URL, both key hashes and the
	/// security domain to the common certificate attributes.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS11X509CertificateObject : TElPKCS11CertificateObject
	{
		/// <summary>
		/// Cached copies of the X.509 attributes, filled by ReadProperties. They start null and are
		/// returned only while FUseCachedProperties is set.
		/// </summary>
		protected internal byte[] FPropSubject = null;
		protected internal byte[] FPropKeyID = null;
		protected internal byte[] FPropIssuer = null;
		protected internal byte[] FPropSerialNumber = null;
		protected internal byte[] FPropValue = null;
		protected internal string FPropURL = null;
		protected internal byte[] FPropSubjectPublicKeyHash = null;
		protected internal byte[] FPropIssuerPublicKeyHash = null;
		protected internal TSBPKCS11MIDPSecurityDomain FPropMIDPSecurityDomain;
		/// <summary>
		/// Uses the same certificate class as the base, with the X.509 object type.
		/// </summary>
		[SecuritySafeCritical]
		protected internal override void Init()
		{
			FObjectType = TSBPKCS11ObjectType.otX509Certificate;
			FObjectClass = (uint)TSBPKCS11ObjectClass.ocCertificate;
		}

        [SecuritySafeCritical]
        protected internal override void Load()
		{
			base.Load();
		}

		protected internal override TElPKCS11Object.MetaClass GetClassType()
		{
			return TElPKCS11X509CertificateObject.MetaClass.Instance;
		}

		/// <summary>
		/// Subject, key ID, issuer, serial number and value are read the same way in both modes.
		/// Only the URL, the two key hashes and the security domain depend on FCompatibleMode.
		/// </summary>
		[SecuritySafeCritical]
		protected internal byte[] GetSubject()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atSubject, SBUtils.__Global.EmptyArray());
			}
			else
				Result = FPropSubject;
			return Result;
		}
		[SecuritySafeCritical]
		protected internal byte[] GetKeyID()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atId, SBUtils.__Global.EmptyArray());
			}
			else
				Result = FPropKeyID;
			return Result;
		}
        /// <summary>
        /// Writes the raw bytes to the token without checking FCompatibleMode, unlike the trust and
        /// date setters, and leaves FPropKeyID unchanged.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void SetKeyID(byte[] Value)
		{
			TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atId, Value);
		}

        [SecuritySafeCritical]
        protected internal byte[] GetIssuer()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atIssuer, SBUtils.__Global.EmptyArray());
			}
			else
				Result = FPropIssuer;
			return Result;
		}
		/// <summary>
		/// Follows the SetKeyID pattern for the issuer attribute: a direct token write with no
		/// cache update.
		/// </summary>
		[SecuritySafeCritical]
		protected internal void SetIssuer(byte[] Value)
		{
			TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atIssuer, Value);
		}

		[SecuritySafeCritical]
		protected internal byte[] GetSerialNumber()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atSerialNumber, SBUtils.__Global.EmptyArray());
			}
			else
				Result = FPropSerialNumber;
			return Result;
		}
        /// <summary>
        /// Follows the SetKeyID pattern for the serial number attribute.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void SetSerialNumber(byte[] Value)
		{
			TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atSerialNumber, Value);
		}

        /// <summary>
        /// Named GetCertValue and reached through the Value property; it returns the value
        /// attribute bytes, or an empty array on a live read of a missing attribute.
        /// </summary>
        [SecuritySafeCritical]
        protected internal byte[] GetCertValue()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atValue, SBUtils.__Global.EmptyArray());
			}
			else
				Result = FPropValue;
			return Result;
		}

        /// <summary>
        /// Decodes the attribute bytes as UTF-8, so a missing attribute, read as an empty array,
        /// gives an empty string. Compatible mode returns "" without asking the token. Cached mode
        /// returns FPropURL, which is null before ReadProperties.
        /// </summary>
        [SecuritySafeCritical]
        protected internal string GetURL()
		{
			string Result;
			if (!FUseCachedProperties)
			{
				if (!FCompatibleMode)
				{
					Result = SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atURL, SBUtils.__Global.EmptyArray()));
				}
				else
					Result = "";
			}
			else
				Result = FPropURL;
			return Result;
		}

		/// <summary>
		/// Returns an empty array in compatible mode and when a live read finds no attribute.
		/// GetIssuerPublicKeyHash below follows the same rule.
		/// </summary>
		[SecuritySafeCritical]
		protected internal byte[] GetSubjectPublicKeyHash()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				if (!FCompatibleMode)
				{
					Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atHashOfSubjectPublicKey, SBUtils.__Global.EmptyArray());
				}
				else
					Result = SBUtils.__Global.EmptyArray();
			}
			else
				Result = FPropSubjectPublicKeyHash;
			return Result;
		}

		[SecuritySafeCritical]
		protected internal byte[] GetIssuerPublicKeyHash()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				if (!FCompatibleMode)
				{
					Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atHashOfIssuerPublicKey, SBUtils.__Global.EmptyArray());
				}
				else
					Result = SBUtils.__Global.EmptyArray();
			}
			else
				Result = FPropIssuerPublicKeyHash;
			return Result;
		}

		/// <summary>
		/// Takes the attribute id from an SBPKCS11Defs constant, whereas the other attributes here
		/// use TSBPKCS11AttributeType values.
		/// </summary>
		[SecuritySafeCritical]
		protected internal TSBPKCS11MIDPSecurityDomain GetMIDPSecurityDomain()
		{
			TSBPKCS11MIDPSecurityDomain Result;
			if (!FUseCachedProperties)
			{
				if (!FCompatibleMode)
				{
					// This reads the security domain attribute as an unsigned long,
					// and maps 1, 2 and 3 to manufacturer, operator and third party. Every other
					// value becomes unspecified.
					switch ((int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, SBPKCS11Defs.__Global.CKA_JAVA_MIDP_SECURITY_DOMAIN, 0))
					{
						case 1:
							Result = TSBPKCS11MIDPSecurityDomain.msdManufacturer;
							break;
						case 2:
							Result = TSBPKCS11MIDPSecurityDomain.msdOperator;
							break;
						case 3:
							Result = TSBPKCS11MIDPSecurityDomain.msdThirdParty;
							break;
						default:
							Result = TSBPKCS11MIDPSecurityDomain.msdUnspecified;
							break;
					}

				}
				else
					Result = TSBPKCS11MIDPSecurityDomain.msdUnspecified;
			}
			else
				Result = FPropMIDPSecurityDomain;
			return Result;
		}

		/// <summary>
		/// Releases every cached byte array and blanks the URL, then the base Destroy releases the
		/// checksum.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FPropSubject, ref FPropKeyID, ref FPropIssuer, ref FPropSerialNumber, ref FPropValue, ref FPropSubjectPublicKeyHash, ref FPropIssuerPublicKeyHash);
			FPropURL = "";
			base.Destroy();
		}

        /// <summary>
        /// Runs the base read first so the common cache is filled. It then reads the five X.509
        /// attributes that are read in every mode, and finally the ones that depend on the mode.
        /// </summary>
        [SecuritySafeCritical]
        public override void ReadProperties()
        {
			base.ReadProperties();
			FPropSubject = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atSubject, SBUtils.__Global.EmptyArray());
			FPropKeyID = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atId, SBUtils.__Global.EmptyArray());
			FPropIssuer = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atIssuer, SBUtils.__Global.EmptyArray());
			FPropSerialNumber = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atSerialNumber, SBUtils.__Global.EmptyArray());
			FPropValue = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atValue, SBUtils.__Global.EmptyArray());
			if (!FCompatibleMode)
			{
				// Decodes the URL exactly as GetURL does, so cached and live reads give the same
				// text.
				FPropURL = SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atURL, SBUtils.__Global.EmptyArray()));
				FPropSubjectPublicKeyHash = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atHashOfSubjectPublicKey, SBUtils.__Global.EmptyArray());
				FPropIssuerPublicKeyHash = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atHashOfIssuerPublicKey, SBUtils.__Global.EmptyArray());
				// Uses the same mapping as GetMIDPSecurityDomain, so the two switches must be
				// changed together.
				switch ((int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle, SBPKCS11Defs.__Global.CKA_JAVA_MIDP_SECURITY_DOMAIN, 0))
				{
					case 1:
						FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdManufacturer;
						break;
					case 2:
						FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdOperator;
						break;
					case 3:
						FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdThirdParty;
						break;
					default:
						FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdUnspecified;
						break;
				}
			}
			else
			{
				// These compatible-mode defaults match what the live getters return in that mode.
				FPropURL = "";
				FPropSubjectPublicKeyHash = SBUtils.__Global.EmptyArray();
				FPropIssuerPublicKeyHash = SBUtils.__Global.EmptyArray();
				FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdUnspecified;
			}
		}

		/// <summary>
		/// Read-only; the subject has no setter here, unlike the issuer.
		/// </summary>
		public byte[] Subject
		{
			[SecuritySafeCritical]
			get { return GetSubject(); }
		}
		public byte[] KeyID
		{
			[SecuritySafeCritical]
			get { return GetKeyID(); }
			[SecuritySafeCritical]
			set { SetKeyID(value); }
		}
		public byte[] Issuer
		{
			[SecuritySafeCritical]
			get { return GetIssuer(); }
			[SecuritySafeCritical]
			set { SetIssuer(value); }
		}
		public byte[] SerialNumber
		{
			[SecuritySafeCritical]
			get { return GetSerialNumber(); }
			[SecuritySafeCritical]
			set { SetSerialNumber(value); }
		}
		/// <summary>
		/// Exposes the encoded certificate bytes read-only, through GetCertValue.
		/// </summary>
		public byte[] Value
		{
			[SecuritySafeCritical]
			get { return GetCertValue(); }
		}
		public string URL
		{
			[SecuritySafeCritical]
			get { return GetURL(); }
		}
		public byte[] SubjectPublicKeyHash
		{
			[SecuritySafeCritical]
			get { return GetSubjectPublicKeyHash(); }
		}
		public byte[] IssuerPublicKeyHash
		{
			[SecuritySafeCritical]
			get { return GetIssuerPublicKeyHash(); }
		}
		public TSBPKCS11MIDPSecurityDomain MIDPSecurityDomain
		{
			[SecuritySafeCritical]
			get { return GetMIDPSecurityDomain(); }
		}

		public override TElPKCS11Object.MetaClass GetMetaClass()
		{
			return TElPKCS11X509CertificateObject.MetaClass.fInstance;
		}

		/// <summary>
		/// Factory for X.509 wrappers. It overrides the reported type and both creation methods of
		/// the generic certificate metaclass.
		/// </summary>
		public class MetaClass : TElPKCS11CertificateObject.MetaClass
		{
			internal static readonly TElPKCS11X509CertificateObject.MetaClass fInstance;

			static MetaClass()
			{
				fInstance = new TElPKCS11X509CertificateObject.MetaClass();
			}

			public static TElPKCS11X509CertificateObject.MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElPKCS11X509CertificateObject);
				}
			}

			public override System.Object @new()
			{
				return new TElPKCS11X509CertificateObject();
			}

			public override System.Object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPKCS11X509CertificateObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
			}
		}

		public TElPKCS11X509CertificateObject() : base()
        {
        }

		public TElPKCS11X509CertificateObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
        {
        }
    }

	/// <summary>
	/// Reads subject, issuer, value, URL and both key hashes. Unlike the X.509 wrapper, it never
	/// checks FCompatibleMode for any of them.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS11WTLSCertificateObject : TElPKCS11CertificateObject
	{
		/// <summary>
		/// Cached copies filled by ReadProperties. They start null and are returned only while
		/// FUseCachedProperties is set.
		/// </summary>
		protected internal byte[] FPropSubject = null;
		protected internal byte[] FPropIssuer = null;
		protected internal byte[] FPropValue = null;
		protected internal string FPropURL = null;
		protected internal byte[] FPropSubjectPublicKeyHash = null;
		protected internal byte[] FPropIssuerPublicKeyHash = null;

		/// <summary>
		/// Uses the same certificate class, with the WTLS object type.
		/// </summary>
		[SecuritySafeCritical]
		protected internal override void Init()
        {
			FObjectType = TSBPKCS11ObjectType.otWTLSCertificate;
			FObjectClass = (uint)TSBPKCS11ObjectClass.ocCertificate;
		}

        [SecuritySafeCritical]
        protected internal override void Load()
		{
			base.Load();
		}

		protected internal override TElPKCS11Object.MetaClass GetClassType()
		{
			return TElPKCS11WTLSCertificateObject.MetaClass.Instance;
		}

		[SecuritySafeCritical]
		protected internal byte[] GetSubject()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atSubject, SBUtils.__Global.EmptyArray());
			}
			else
				Result = FPropSubject;
			return Result;
		}

		[SecuritySafeCritical]
		protected internal byte[] GetIssuer()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atIssuer, SBUtils.__Global.EmptyArray());
			}
			else
				Result = FPropIssuer;
			return Result;
		}
        /// <summary>
        /// Writes the issuer bytes to the token with no mode check and leaves FPropIssuer
        /// unchanged.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void SetIssuer(byte[] Value)
		{
			TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atIssuer, Value);
		}

        [SecuritySafeCritical]
        protected internal byte[] GetValue()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atValue, SBUtils.__Global.EmptyArray());

			}
			else
				Result = FPropValue;
			return Result;
		}

		/// <summary>
		/// Decodes the URL bytes as UTF-8. Unlike the X.509 getter, it queries the token even in
		/// compatible mode.
		/// </summary>
		[SecuritySafeCritical]
		protected internal string GetURL()
		{
			string Result;
			if (!FUseCachedProperties)
			{
				Result = SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atURL, SBUtils.__Global.EmptyArray()));
			}
			else
				Result = FPropURL;
			return Result;
		}

		/// <summary>
		/// Reads from the token in every mode, with an empty-array fallback. GetIssuerPublicKeyHash
		/// below behaves the same way.
		/// </summary>
		[SecuritySafeCritical]
		protected internal byte[] GetSubjectPublicKeyHash()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atHashOfSubjectPublicKey, SBUtils.__Global.EmptyArray());

			}
			else
				Result = FPropSubjectPublicKeyHash;
			return Result;
		}

		[SecuritySafeCritical]
		protected internal byte[] GetIssuerPublicKeyHash()
		{
			byte[] Result;
			if (!FUseCachedProperties)
			{
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atHashOfIssuerPublicKey, SBUtils.__Global.EmptyArray());
			}
			else
				Result = FPropIssuerPublicKeyHash;
			return Result;
		}

		/// <summary>
		/// Releases the WTLS byte arrays and blanks the URL, then the base Destroy releases the
		/// checksum.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FPropSubject, ref FPropIssuer, ref FPropValue, ref FPropSubjectPublicKeyHash, ref FPropIssuerPublicKeyHash);
			FPropURL = "";
			base.Destroy();
		}

        /// <summary>
        /// After the base read, reads every WTLS attribute straight from the token with an
        /// empty-array fallback. There is no compatible-mode branch.
        /// </summary>
        [SecuritySafeCritical]
        public override void ReadProperties()
        {
			base.ReadProperties();
			FPropSubject = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atSubject, SBUtils.__Global.EmptyArray());
			FPropIssuer = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atIssuer, SBUtils.__Global.EmptyArray());
			FPropValue = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atValue, SBUtils.__Global.EmptyArray());
			FPropURL = SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atURL, SBUtils.__Global.EmptyArray()));
			FPropSubjectPublicKeyHash = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atHashOfSubjectPublicKey, SBUtils.__Global.EmptyArray());
			FPropIssuerPublicKeyHash = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)TSBPKCS11AttributeType.atHashOfIssuerPublicKey, SBUtils.__Global.EmptyArray());
		}

		public byte[] Subject
		{
			[SecuritySafeCritical]
			get { return GetSubject(); }
		}
		/// <summary>
		/// The issuer is the only writable WTLS attribute; the write goes straight to the token
		/// through SetIssuer.
		/// </summary>
		public byte[] Issuer
		{
			[SecuritySafeCritical]
			get { return GetIssuer(); }
			[SecuritySafeCritical]
			set { SetIssuer(value); }
		}
		public byte[] Value
		{
			[SecuritySafeCritical]
			get { return GetValue(); }
		}
		public string URL
		{
			[SecuritySafeCritical]
			get { return GetURL(); }
		}
		public byte[] SubjectPublicKeyHash
		{
			[SecuritySafeCritical]
			get { return GetSubjectPublicKeyHash(); }
		}
		public byte[] IssuerPublicKeyHash
		{
			[SecuritySafeCritical]
			get { return GetIssuerPublicKeyHash(); }
		}

		public override TElPKCS11Object.MetaClass GetMetaClass()
		{
			return TElPKCS11WTLSCertificateObject.MetaClass.fInstance;
		}

		/// <summary>
		/// Factory for WTLS wrappers, built the same way as the X.509 one with its own singleton
		/// and type.
		/// </summary>
		public class MetaClass : TElPKCS11CertificateObject.MetaClass
		{
			internal static readonly TElPKCS11WTLSCertificateObject.MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new TElPKCS11WTLSCertificateObject.MetaClass();
			}

			public static TElPKCS11WTLSCertificateObject.MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElPKCS11WTLSCertificateObject);
				}
			}

			public override System.Object @new()
			{
				return new TElPKCS11WTLSCertificateObject();
			}

			public override System.Object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPKCS11WTLSCertificateObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
			}
		}

		public TElPKCS11WTLSCertificateObject() : base()
        {
        }

		/// <summary>
		/// Hands all arguments to the base constructor; the WTLS wrapper adds no setup of its own.
		/// </summary>
		public TElPKCS11WTLSCertificateObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
        {
        }
    }
}
