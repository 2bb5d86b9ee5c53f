#pragma warning disable
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using SBX509;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBCryptoProv;
using SBUtils;
using SBTypes;
using SBPublicKeyCrypto;
namespace SBAttrCert
{
	/// <summary>
	/// A holder for the attribute certificate information structure.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This class holds all the data for the 'AttributeCertificateInfo' structure as defined 
	/// in rfc3281, section 4.1. It exposes all the
	/// fields of the structure and may be used  to manipulate the structure. 
	/// </para>
	/// <para> Use the <see cref="SBAttrCert.TElAttributeCertificateInfo.LoadFromTag">LoadFromTag</see>
	/// method to parse the structure or <see cref="SBAttrCert.TElAttributeCertificateInfo.SaveToTag">SaveToTag</see>
	/// method to save it.</para>
	/// </remarks>
	/// 
	[ComVisible(true)]
	public class TElAttributeCertificateInfo : TSBDisposableBase
	{
		
		/// <summary>
		/// Structure version.
		/// </summary>
		protected internal int FVersion;
		protected internal TElACHolder FHolder;
		protected internal TElACIssuer FIssuer;
		protected internal TElAlgorithmIdentifier FSignature;
		/// <summary>
		/// This field represents the serial number of the certificate and is mandatory.
		/// </summary>
		protected internal byte[] FSerialNumber;
		protected internal TElACValidityPeriod FValidityPeriod;
		/// <summary>
		/// List of individual attribute objects.
		/// </summary>
		protected internal ArrayList FAttributes;
		protected internal byte[] FIssuerUniqueID;
		protected internal ArrayList FExtensions;
		
		protected internal TElACAttribute GetAttribute(int Index)
		{
			if (Index >= 0 && Index < this.FAttributes.Count)
				return this.FAttributes[Index] as TElACAttribute;
			return null;
		}

		protected internal int GetAttributeCount()
		{
			return this.FAttributes.Count;
		}

		protected internal TElACExtension GetExtension(int Index)
		{
			if (Index >= 0 && Index < this.FExtensions.Count)
				return this.FExtensions[Index] as TElACExtension;
			return null;
		}

		protected internal int GetExtensionCount()
		{
			return this.FExtensions.Count;
		}

		/// <summary>
		/// Creates and initializes a new instance of the SBAttrCert.TElAttributeCertificateInfo class.
		/// </summary>
		public TElAttributeCertificateInfo() : base()
		{
			this.FVersion = 1;
			this.FHolder = new TElACHolder();
			this.FIssuer = new TElACIssuer();
			this.FSignature = null;
			this.FSerialNumber = SBUtils.__Global.BytesOfString(new string(new char[] { (char)0 }));
			this.FValidityPeriod = new TElACValidityPeriod();
			this.FAttributes = new ArrayList();
			this.FIssuerUniqueID = SBUtils.__Global.EmptyArray();
			this.FExtensions = new ArrayList();
		}

		/// <summary>
		/// Destroys an instance of the SBAttrCert.TElAttributeCertificateInfo class.
		/// </summary>
		public override void Destroy()
		{
			// Owned attributes and extensions are freed one by one before their lists, because
			// freeing the list alone would leave the items undisposed.
			int i = this.FAttributes.Count - 1;
			int attrIdx = 0; if (attrIdx <= i) { i += 1;
			do
			{
				(this.FAttributes[attrIdx] as TElACAttribute).Free();
				attrIdx++;
			} while (i != attrIdx); }
			i = this.FExtensions.Count - 1;
			int extIdx = 0; if (extIdx <= i) { i += 1;
			do
			{
				(this.FExtensions[extIdx] as TElACExtension).Free();
				extIdx++;
			} while (i != extIdx); }
			object tempAttributes = this.FAttributes;
			SBUtils.__Global.FreeAndNil(ref tempAttributes);
			this.FAttributes = (ArrayList)tempAttributes;
			object tempExtensions = this.FExtensions;
			SBUtils.__Global.FreeAndNil(ref tempExtensions);
			this.FExtensions = (ArrayList)tempExtensions;
			object tempHolder = this.FHolder;
			SBUtils.__Global.FreeAndNil(ref tempHolder);
			this.FHolder = (TElACHolder)tempHolder;
			object tempIssuer = this.FIssuer;
			SBUtils.__Global.FreeAndNil(ref tempIssuer);
			this.FIssuer = (TElACIssuer)tempIssuer;
			object tempValidityPeriod = this.FValidityPeriod;
			SBUtils.__Global.FreeAndNil(ref tempValidityPeriod);
			this.FValidityPeriod = (TElACValidityPeriod)tempValidityPeriod;
			// FSignature may still be null if nothing was loaded or assigned; FreeAndNil is handed
			// that null as is.
			object tempSignature = this.FSignature;
			SBUtils.__Global.FreeAndNil(ref tempSignature);
			this.FSignature = (TElAlgorithmIdentifier)tempSignature;
			SBUtils.__Global.ReleaseArray(ref this.FIssuerUniqueID);
			base.Destroy();
		}

		
		/// <summary>
		/// Loads the certificate info from given ASN.1 tree.
		/// </summary>
		/// <param name="Tag">
		/// The tag containing the attribute certificate info.
		/// </param>
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			// Expects a SEQUENCE (tag 48) with at least seven children: version, holder, issuer,
			// signature, serial, validity, attributes. Fields after the seventh are optional.
			if (!Tag.CheckType(48, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			if (Tag.Count < 7)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			foreach (TElACAttribute oldAttr in this.FAttributes)
				oldAttr.Free();
			this.FAttributes.Clear();
			foreach (TElACExtension oldExt in this.FExtensions)
				oldExt.Free();
			this.FExtensions.Clear();
			this.FIssuerUniqueID = SBUtils.__Global.EmptyArray();
			TElASN1SimpleTag aSN1Tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0));
			this.FVersion = SBASN1Tree.__Global.ASN1ReadInteger(aSN1Tag);
			// Only version value 1 is accepted; any other value is rejected as a format error.
			if (this.FVersion != 1)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			TElASN1ConstrainedTag aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1));
			this.FHolder.LoadFromTag(aSN1Tag1);
			aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(2));
			this.FIssuer.LoadFromTag(aSN1Tag1);
			aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(3));
			this.FSignature = TElAlgorithmIdentifier.CreateFromTag(aSN1Tag1);
			aSN1Tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(4));
			// The serial number keeps the raw INTEGER content bytes, with no conversion to a
			// number, so leading zero bytes survive a save and reload.
			this.FSerialNumber = aSN1Tag.Content;
			aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(5));
			this.FValidityPeriod.LoadFromTag(aSN1Tag1);
			aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(6));
			// An empty attributes sequence loads without error here, but SaveToTag later refuses
			// to write a certificate with no attributes.
			int i = aSN1Tag1.Count - 1;
			int attrIdx = 0; if (attrIdx <= i) { i += 1;
			do
			{
				TElASN1ConstrainedTag aSN1Tag4 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(aSN1Tag1.GetField(attrIdx));
				byte[] attrType = TElACAttribute.ExtractOID(aSN1Tag4);
				if (attrType == null || attrType.Length == 0)
					throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
				// The attribute class is picked by its OID; an attribute that fails to parse is
				// freed before the exception is rethrown, so the list only ever holds fully loaded
				// items.
				TElACAttribute attr = TElACAttribute.CreateInstance(attrType);
				SBUtils.__Global.ReleaseArray(ref attrType);
				try
				{
					attr.LoadFromTag(aSN1Tag4);
					this.FAttributes.Add(attr);
				}
				catch (Exception)
				{
					object tempAttr = attr;
					SBUtils.__Global.FreeAndNil(ref tempAttr);
					attr = (TElACAttribute)tempAttr;
					throw;
				}
				attrIdx++;
			} while (i != attrIdx); }
			i = Tag.Count - 1;
			// Optional trailing fields are told apart by tag id: 3 (BIT STRING) is the issuer
			// unique ID and 48 (SEQUENCE) is the extensions list. Any other tag is skipped
			// silently.
			int fieldIdx = 7; if (fieldIdx <= i) { i += 1;
			do
			{
				if (Tag.GetField(fieldIdx).TagId == 3)
				{
					aSN1Tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(fieldIdx));
					this.FIssuerUniqueID = __Global.ACReadBitString(aSN1Tag.Content);
				}
				else if (Tag.GetField(fieldIdx).TagId == 48)
				{
					aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(fieldIdx));
					int j = aSN1Tag1.Count - 1;
					int extIdx = 0; if (extIdx <= j) { j += 1;
					do
					{
						TElASN1ConstrainedTag aSN1Tag3 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(aSN1Tag1.GetField(extIdx));
						byte[] extType = TElACExtension.ExtractOID(aSN1Tag3);
						if (extType == null || extType.Length == 0)
							throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
						// Same ownership rule as for attributes: an extension that fails to parse
						// is freed and never added to the list.
						TElACExtension ext = TElACExtension.CreateInstance(extType);
						SBUtils.__Global.ReleaseArray(ref extType);
						try
						{
							ext.LoadFromTag(aSN1Tag3);
							this.FExtensions.Add(ext);
						}
						catch (Exception)
						{
							object tempExt = ext;
							SBUtils.__Global.FreeAndNil(ref tempExt);
							ext = (TElACExtension)tempExt;
							throw;
						}
						extIdx++;
					} while (j != extIdx); }
				}
				fieldIdx++;
			} while (i != fieldIdx); }
		}

		/// <summary>
		/// Saves the attribute certificate info to ASN.1 tag.
		/// </summary>
		/// <remarks>
		/// Use this method to generate the 'AttributeCertificateInfo' blob to sign
		/// with the attribute certificate issuer's private key.
		/// </remarks>
		/// 
		/// <param name="Tag">The tag in which the attribute certificate info will be saved.</param>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			
			// The field order written here must match the order LoadFromTag reads, or the saved
			// structure will not parse back.
			Tag.TagId = 48;
			TElASN1SimpleTag aSN1Tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			SBASN1Tree.__Global.ASN1WriteInteger(aSN1Tag, this.FVersion);
			TElASN1ConstrainedTag aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			this.FHolder.SaveToTag(aSN1Tag1);
			aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			this.FIssuer.SaveToTag(aSN1Tag1);
			aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			// FSignature has to be set before saving; after the constructor alone it is null.
			this.FSignature.SaveToTag(aSN1Tag1);
			aSN1Tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			// Tag 2 marks the serial as an ASN.1 INTEGER; its content is written as stored,
			// without normalisation.
			aSN1Tag.TagId = 2;
			aSN1Tag.Content = this.FSerialNumber;
			aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			this.FValidityPeriod.SaveToTag(aSN1Tag1);
			// At least one attribute is required; with an empty list an error is thrown after the
			// earlier fields have already been added to Tag.
			if (this.FAttributes.Count > 0)
			{
				aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
				aSN1Tag1.TagId = 48;
				int i = this.FAttributes.Count - 1;
				int attrIdx = 0; if (attrIdx <= i) { i += 1;
				do
				{
					TElASN1ConstrainedTag aSN1Tag2 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(aSN1Tag1.GetField(aSN1Tag1.AddField(true)));
					(this.FAttributes[attrIdx] as TElACAttribute).SaveToTag(aSN1Tag2);
					attrIdx++;
				} while (i != attrIdx); }
			}
			else
				throw new EElAttrCertificateError(37378, "Mandatory certificate field is missing");
			// The issuer unique ID is only written when it is non-empty, so a null or empty array
			// leaves the field out.
			if (this.FIssuerUniqueID != null && this.FIssuerUniqueID.Length > 0)
			{
				aSN1Tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
				aSN1Tag.TagId = 3;
				aSN1Tag.Content = __Global.ACWriteBitString(this.FIssuerUniqueID);
			}
			if (this.FExtensions.Count > 0)
			{
				aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
				aSN1Tag1.TagId = 48;
				int i = this.FExtensions.Count - 1;
				int extIdx = 0; if (extIdx <= i) { i += 1;
				do
				{
					TElASN1ConstrainedTag aSN1Tag3 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(aSN1Tag1.GetField(aSN1Tag1.AddField(true)));
					(this.FExtensions[extIdx] as TElACExtension).SaveToTag(aSN1Tag3);
					extIdx++;
				} while (i != extIdx); }
			}
		}

		/// <summary>
		/// Adds attribute to the certificate.
		/// </summary>
		/// <returns>Index of the attribute in the list.</returns>
		public int AddAttribute(TElACAttribute Value)
		{
			// The list stores the caller's object itself, and Destroy later frees every entry, so
			// the info object takes ownership of it.
			return this.FAttributes.Add(Value);
		}

		public void RemoveAttribute(int Index)
		{
			// Out-of-range indexes are ignored. The removed attribute is not freed, so ownership
			// returns to the caller.
			if (Index >= 0 && Index < this.FAttributes.Count)
				this.FAttributes.RemoveAt(Index);
		}

		public int AddExtension(TElACExtension Value)
		{
			return this.FExtensions.Add(Value);
		}

		/// <summary>
		/// As with attributes, the removed extension is not freed and an invalid index does
		/// nothing.
		/// </summary>
		public void RemoveExtension(int Index)
		{
			if (Index >= 0 && Index < this.FExtensions.Count)
				this.FExtensions.RemoveAt(Index);
		}

		public int Version
		{
			get
			{
				return this.FVersion;
			}
			
			set
			{
				this.FVersion = value;
			}
		}
		
		public TElACHolder Holder
		{
			get
			{
				return this.FHolder;
			}
		}
		
		public TElACIssuer Issuer
		{
			get
			{
				return this.FIssuer;
			}
		}
		
		public TElAlgorithmIdentifier Signature
		{
			get
			{
				return this.FSignature;
			}
			
			set
			{
				this.FSignature = value;
			}
		}
		
		public byte[] SerialNumber
		{
			get
			{
				return this.FSerialNumber;
			}
			
			set
			{
				this.FSerialNumber = value;
			}
		}
		
		public TElACValidityPeriod ValidityPeriod
		{
			get
			{
				return this.FValidityPeriod;
			}
		}
		
		public byte[] IssuerUniqueID
		{
			get
			{
				return this.FIssuerUniqueID;
			}
			
			set
			{
				this.FIssuerUniqueID = value;
			}
		}
		
		[IndexerName("Attributes")]
		public TElACAttribute this[int Index]
		{
			get
			{
				return this.GetAttribute(Index);
			}
		}
		
		public int AttributeCount
		{
			get
			{
				return this.GetAttributeCount();
			}
		}

		/// <summary>
		/// Indexed accessor for extensions; an out-of-range index returns null instead of throwing.
		/// </summary>
		[SpecialName]
		public TElACExtension get_Extensions(int Index)
		{
			return this.GetExtension(Index);
		}
		
		public int ExtensionCount
		{
			get
			{
				return this.GetExtensionCount();
			}
		}
	}
}


namespace SBAttrCert
{
	/// <summary>
	/// A class that enables validation of the attribute certificates.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The primary purpose of this class is validating the attribute certificates by checking their 
	/// signature. To validate a certificate, first load it using the 
	/// <see cref="SBAttrCert.TElAttributeCertificate.LoadFromFile">LoadFromFile</see>
	/// / <see cref="SBAttrCert.TElAttributeCertificate.LoadFromStream">
	/// LoadFromStream</see> method. After a successful load, the certificate is initalized and the 
	/// <see cref="SBAttrCert.TElAttributeCertificate.Validate">Validate</see> method may be used to 
	/// verify the certificate signature.
	/// </para>
	/// <para>
	/// The class also exposes <see cref="SBAttrCert.TElAttributeCertificate.CertInfo">CertInfo</see> and 
	/// <see cref="SBAttrCert.TElAttributeCertificate.SignatureAlg">SignatureAlg</see>
	/// properties, which contain substructures of the attribute certificate.
	/// </para>
	/// </remarks>
	[ToolboxItem(true)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElAttributeCertificate : TSBControlBase
	{
		
		/// <summary>
		/// Crypto provider this certificate will use for cryptographic operations.
		/// </summary>
		protected internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// Crypto provider manager the certificate will use for cryptographic operations.
		/// </summary>
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal TElAttributeCertificateInfo FCertInfo;
		protected internal TElAlgorithmIdentifier FSignatureAlg;
		protected internal byte[] FSignatureValue;
		protected internal byte[] FData;
		
		/// <summary>
		/// Input must be a wrapper tag with exactly one child, a SEQUENCE of three elements:
		/// certificate info, signature algorithm and signature BIT STRING.
		/// </summary>
		protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			
			SBUtils.__Global.CheckLicenseKey();
			if (Tag.Count != 1)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			Tag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
			if (!Tag.CheckType(48, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			if (Tag.Count != 3)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			TElASN1ConstrainedTag aSN1Tag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
			this.FCertInfo.LoadFromTag(aSN1Tag);
			int sPos = 0;
			// The first SaveToBuffer call uses the empty buffer to get the encoded size into sPos;
			// the second writes the bytes. FData then holds the exact info encoding that the
			// signature covers.
			aSN1Tag.SaveToBuffer(ref this.FData, 0, ref sPos);
			SBUtils.__Global.SetLength(ref this.FData,sPos);
			aSN1Tag.SaveToBuffer(ref this.FData, 0, ref sPos);
			SBUtils.__Global.SetLength(ref this.FData,sPos);
			aSN1Tag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1));
			// FSignatureAlg is kept for callers only; Validate checks against the signature
			// algorithm stored inside CertInfo.
			this.FSignatureAlg = TElAlgorithmIdentifier.CreateFromTag(aSN1Tag);
			TElASN1SimpleTag aSN1Tag1 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(2));
			if (!aSN1Tag1.CheckType(3, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			this.FSignatureValue = __Global.ACReadBitString(aSN1Tag1.Content);
		}

		/// <summary>
		/// Creates and initializes an instance of the SBAttrCert.TElAttributeCertificate class.
		/// </summary>
		public TElAttributeCertificate() : base()
		{
			this.FCertInfo = new TElAttributeCertificateInfo();
			this.FSignatureAlg = null;
			this.FSignatureValue = SBUtils.__Global.EmptyArray();
			this.FCryptoProviderManager = null;
			this.FCryptoProvider = null;
		}

		/// <summary>
		/// Destroys an instance of the SBAttrCert.TElAttributeCertificate class.
		/// </summary>
		public override void Destroy()
		{
			object tempCertInfo = this.FCertInfo;
			SBUtils.__Global.FreeAndNil(ref tempCertInfo);
			this.FCertInfo = (TElAttributeCertificateInfo)tempCertInfo;
			object tempSignatureAlg = this.FSignatureAlg;
			SBUtils.__Global.FreeAndNil(ref tempSignatureAlg);
			this.FSignatureAlg = (TElAlgorithmIdentifier)tempSignatureAlg;
			SBUtils.__Global.ReleaseArray(ref this.FSignatureValue);
			base.Destroy();
		}


		/// <summary>
		/// Loads the attribute certificate from stream.
		/// </summary>
		/// <param name="Strm">
		/// The stream from which the certificate will be read.
		/// </param>
		/// <exception cref="EElAttrCertificateError">
		/// The specified data cannot be read as an attribute certificate.
		/// </exception>
		public void LoadFromStream(Stream Strm)
		{
			// The temporary tree is always freed, even when parsing throws; the parsed values are
			// kept in this object's fields.
			TElASN1ConstrainedTag aSN1Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				aSN1Tag.LoadFromStream(Strm, 0);
				this.LoadFromTag(aSN1Tag);
			}
			finally
			{
				object tempTag = aSN1Tag;
				SBUtils.__Global.FreeAndNil(ref tempTag);
				aSN1Tag = (TElASN1ConstrainedTag)tempTag;
			}
		}

		/// <summary>
		/// Loads the attribute certificate from file.
		/// </summary>
		/// <param name="Filename">
		/// The name of the file to open.
		/// </param>
		/// <exception cref="EElAttrCertificateError">
		/// The specified data cannot be read as an attribute certificate.
		/// </exception>
		public void LoadFromFile(string Filename)
		{
			// The file is opened for reading and other readers are still allowed. It is closed
			// even when loading fails.
			FileStream AFile = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
		
			try
			{
				this.LoadFromStream(AFile);
			}
			finally
			{
				AFile.Close();
				object tempFile = AFile;
				SBUtils.__Global.FreeAndNil(ref tempFile);
				AFile = (FileStream)tempFile;
			}
		}

		/// <summary>
		/// Validates the attribute certificate.
		/// </summary>
		/// <param name="IssuerCert">
		/// The certificate of the issuer of the attribute certificate to be validated.
		/// </param>
		/// <returns>
		/// Returns True if the attribute certificate is valid, or False otherwise.
		/// </returns>
		public bool Validate(TElX509Certificate IssuerCert)
		{
			bool result = false;
			SBUtils.__Global.CheckLicenseKey();
			try
			{
				// Without a signature algorithm in the info, the result is false and no crypto
				// object is created.
				if (this.FCertInfo.FSignature == null)
					return result;
				TElPublicKeyCryptoFactory factory = new TElPublicKeyCryptoFactory(this.FCryptoProviderManager, this.FCryptoProvider);
				TElPublicKeyCrypto Crypto;
				try
				{
					// The factory is only needed to build the crypto object, so it is freed right
					// after that, whether creation succeeds or not.
					Crypto = factory.CreateInstance(this.FCertInfo.FSignature.Algorithm);
				}
				finally
				{
					object tempFactory = factory;
					SBUtils.__Global.FreeAndNil(ref tempFactory);
					factory = (TElPublicKeyCryptoFactory)tempFactory;
				}
				try
				{
					Crypto.KeyMaterial = IssuerCert.KeyMaterial;
					Crypto.LoadParameters(this.FCertInfo.FSignature);
					// InputIsHash is false because FData is the raw encoded info, so the crypto
					// object hashes it itself during verification.
					Crypto.InputIsHash = false;
					// Verification succeeds only when VerifyDetached returns 0; any other code
					// makes the result false.
					result = Crypto.VerifyDetached(this.FData, 0, this.FData != null ? this.FData.Length : 0, this.FSignatureValue, 0, 
					this.FSignatureValue != null ? this.FSignatureValue.Length : 0) == 0;
				}
				finally
				{
					object tempCrypto = Crypto;
					SBUtils.__Global.FreeAndNil(ref tempCrypto);
					Crypto = (TElPublicKeyCrypto)tempCrypto;
				}
			}
			catch (Exception E)
			{
				// Exceptions are either passed on or turned into a false result, depending on the
				// global default handler.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Specifies the crypto provider this certificate will use for cryptographic operations.
		/// </summary>
		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return this.FCryptoProvider;
			}
			
			set
			{
				this.FCryptoProvider = value;
			}
		}
		
		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return this.FCryptoProviderManager;
			}
			
			set
			{
				this.FCryptoProviderManager = value;
			}
		}
		
		/// <summary>
		/// Holds the exact encoded certificate info bytes set by the last load; it is null before
		/// any load.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return this.FData;
			}
		}
		
		public TElAttributeCertificateInfo CertInfo
		{
			get
			{
				return this.FCertInfo;
			}
		}
		
		public TElAlgorithmIdentifier SignatureAlg
		{
			get
			{
				return this.FSignatureAlg;
			}
		}
		
		public byte[] SignatureValue
		{
			get
			{
				return this.FSignatureValue;
			}
		}
	}
}
