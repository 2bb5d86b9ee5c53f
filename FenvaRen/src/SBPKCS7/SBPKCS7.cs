/*
 * Models three PKCS#7 structures: enveloped data, compressed data and a signer entry. Enveloped
 * data keeps a list of recipients along with originator certificates, CRLs and unprotected
 * attributes, and saving it goes through the owning message's SaveEnvelopedData. Compressed data
 * stores its content as an ordered list of data sources that are joined together on read. The
 * signer keeps algorithm identifiers, attributes and a cached encoding of its authenticated
 * attributes. Each class creates the objects it owns in its constructor and frees them in Destroy,
 * and its byte-array setters pass the value through CloneArray.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace SBPKCS7
{

	[ComVisible(true)]
	public class TElPKCS7EnvelopedData : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Recipients owned by this object; Clear, RemoveRecipient and Destroy free each entry as
		/// they take it out of the list.
		/// </summary>
		internal System.Collections.ArrayList FRecipientList;
		internal TElPKCS7EncryptedContent FEncryptedContent;
		internal SBCustomCertStorage.TElMemoryCertStorage FOriginatorCertificates;
		internal SBCRLStorage.TElMemoryCRLStorage FOriginatorCRLs;
		internal SBPKCS7Utils.TElPKCS7Attributes FUnprotectedAttributes;
		internal int FVersion;
		/// <summary>
		/// Owning message, used only by SaveToBuffer through SaveEnvelopedData; the constructor
		/// leaves it unset, so it has to be assigned before saving.
		/// </summary>
		internal TElPKCS7Message FOwner;
		internal int GetRecipientCount()
		{
			return FRecipientList.Count;
		}

		/// <summary>
		/// Each recipient is removed from the front of the list before it is freed, so the list
		/// never holds a freed object. The encrypted content and the version are left as they are.
		/// </summary>
		internal void Clear()
		{
			TElPKCS7Recipient recipient;
			while (FRecipientList.Count > 0)
			{
				recipient = (FRecipientList[0] as TElPKCS7Recipient);
				FRecipientList.RemoveAt(0);
				object TempObj = recipient;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				recipient = (TElPKCS7Recipient)(TempObj);
			}
			FOriginatorCertificates.Clear();
			FOriginatorCRLs.Clear();
			FUnprotectedAttributes.Count = 0;
		}

		/// <summary>
		/// Only the upper bound is checked. An index at or past the count gives null; for example,
		/// with two recipients, index 2 returns null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElPKCS7Recipient GetRecipient(int Index)
		{
			TElPKCS7Recipient __result;
			if (Index < FRecipientList.Count)
				__result = (FRecipientList[Index] as TElPKCS7Recipient);
			else
				__result = null;
			return __result;
		}

		/// <summary>
		/// Builds every owned container. The owner stays null and the version stays 0 until they
		/// are set from elsewhere.
		/// </summary>
		public TElPKCS7EnvelopedData()
		{
			FEncryptedContent = new TElPKCS7EncryptedContent();
			FRecipientList = new System.Collections.ArrayList();
			FOriginatorCertificates = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
			FOriginatorCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			FUnprotectedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
		}

		/// <summary>
		/// Clear runs first so each recipient is freed before the list that holds it; every other
		/// owned object is then freed and its field nulled, and the base class is destroyed last.
		/// </summary>
		public override void Destroy()
		{
			this.Clear();
			{
				object TempObj = FRecipientList;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FRecipientList = (System.Collections.ArrayList)(TempObj);
			}

			{
				object TempObj1 = FEncryptedContent;
				SBUtils.__Global.FreeAndNil(ref TempObj1);
				FEncryptedContent = (TElPKCS7EncryptedContent)(TempObj1);
			}

			{
				object TempObj2 = FOriginatorCertificates;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				FOriginatorCertificates = (SBCustomCertStorage.TElMemoryCertStorage)(TempObj2);
			}

			{
				object TempObj3 = FOriginatorCRLs;
				SBUtils.__Global.FreeAndNil(ref TempObj3);
				FOriginatorCRLs = (SBCRLStorage.TElMemoryCRLStorage)(TempObj3);
			}

			{
				object TempObj4 = FUnprotectedAttributes;
				SBUtils.__Global.FreeAndNil(ref TempObj4);
				FUnprotectedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)(TempObj4);
			}

			base.Destroy();
		}

		/// <summary>
		/// Returns the new recipient's position in the list as given by ArrayList.Add, so the
		/// caller can then reach and fill it through the Recipients indexer.
		/// </summary>
		public int AddRecipient()
		{
			return FRecipientList.Add(new TElPKCS7Recipient());
		}

		/// <summary>
		/// Uses the same bounds rule as GetRecipient. On success the recipients after Index each
		/// move down one place, and the method returns true.
		/// </summary>
		public bool RemoveRecipient(int Index)
		{
			TElPKCS7Recipient recipient;
			bool __result;
			if (Index < FRecipientList.Count)
			{
				recipient = (FRecipientList[Index] as TElPKCS7Recipient);
				FRecipientList.RemoveAt(Index);
				object TempObj = recipient;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				recipient = (TElPKCS7Recipient)(TempObj);
				__result = true;
			}
			else
			{
				__result = false;
			}
			return __result;
		}

		/// <summary>
		/// Size goes in as the space to use and is passed by reference to the first field's
		/// SaveToBuffer, which can change it. The bytes are copied into Buffer at StartIndex only
		/// when that call reports success. The temporary tag is freed in the finally block even if
		/// saving throws.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] RequiredBuffer = null;
			bool __result = false;
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FOwner.SaveEnvelopedData(Tag);
				// If the owner writes nothing into the tag, the method returns false and leaves
				// Size and Buffer untouched.
				if (Tag.Count > 0)
				{
					SBUtils.__Global.SetLength(ref RequiredBuffer, Size);
					__result = Tag.GetField(0).SaveToBuffer(ref RequiredBuffer, ref Size);
					if (__result)
						SBUtils.__Global.SBMove(RequiredBuffer, 0, Buffer, StartIndex, Size);
					// The scratch array is released whether or not the copy happened.
					SBUtils.__Global.ReleaseArray(ref RequiredBuffer);
				}
			}
			finally
			{
				object TempObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)(TempObj);
			}
			return __result;
		}

		public int Version
		{
			get
			{
				return FVersion;
			}

			set
			{
				FVersion = value;
			}
		}

		[IndexerName("Recipients")]
		public TElPKCS7Recipient this[int Index]
		{
			get
			{
				TElPKCS7EnvelopedData __inst = this;
				return __inst.GetRecipient(Index);
			}
		}

		public int RecipientCount
		{
			get
			{
				TElPKCS7EnvelopedData __inst = this;
				return __inst.GetRecipientCount();
			}
		}

		public TElPKCS7EncryptedContent EncryptedContent
		{
			get
			{
				return FEncryptedContent;
			}
		}

		public SBCustomCertStorage.TElMemoryCertStorage OriginatorCertificates
		{
			get
			{
				return FOriginatorCertificates;
			}
		}

		public SBCRLStorage.TElMemoryCRLStorage OriginatorCRLs
		{
			get
			{
				return FOriginatorCRLs;
			}
		}

		public SBPKCS7Utils.TElPKCS7Attributes UnprotectedAttributes
		{
			get
			{
				return FUnprotectedAttributes;
			}
		}
	}


	[ComVisible(true)]
	public class TElPKCS7CompressedData : SBUtils.TSBDisposableBase
	{
		internal int FVersion;
		internal byte[] FContentType;
		/// <summary>
		/// Content parts in order; GetCompressedContent joins them front to back, and
		/// ClearContentParts frees each one.
		/// </summary>
		internal System.Collections.ArrayList FCompressedContentParts;
		/// <summary>
		/// Defaults to 65536. In this class it is only stored and exposed.
		/// </summary>
		internal int FFragmentSize;
		internal TElPKCS7Message FOwner;
		/// <summary>
		/// The incoming source is cloned into a new data source that this object owns, and the
		/// index of the new part is returned.
		/// </summary>
		internal int AddContentPart(SBASN1Tree.TElASN1DataSource DataSource)
		{
			SBASN1Tree.TElASN1DataSource OurDataSource = new SBASN1Tree.TElASN1DataSource();
			DataSource.Clone(OurDataSource);
			return FCompressedContentParts.Add(OurDataSource);
		}

		/// <summary>
		/// Wraps the bytes in a new data source appended as the last part, and returns its index.
		/// </summary>
		internal int AddContentPart(byte[] Value)
		{
			SBASN1Tree.TElASN1DataSource DataSource = new SBASN1Tree.TElASN1DataSource();
			DataSource.Init(Value);
			return FCompressedContentParts.Add(DataSource);
		}

		/// <summary>
		/// Counted loop from 0 to Count-1 that frees each part. It is skipped when the list is
		/// empty, and the list is cleared afterwards.
		/// </summary>
		internal void ClearContentParts()
		{
			int Index = FCompressedContentParts.Count - 1;
			{
				int __stop2 = Index;
				int Index1 = 0;
				if (Index1 <= __stop2)
				{
					__stop2++;
					do
					{
						(FCompressedContentParts[Index1] as SBASN1Tree.TElASN1DataSource).Free();
						Index1++;
					}
					while (!(Index1 == __stop2));
				}
			}
			FCompressedContentParts.Clear();
		}

		internal int GetCompressedContentPartCount()
		{
			return FCompressedContentParts.Count;
		}

		/// <summary>
		/// Concatenates every part in order. For example, parts of 3 and 5 bytes give an 8-byte
		/// array, and no parts give an empty array. Each step builds a new combined array.
		/// </summary>
		internal byte[] GetCompressedContent()
		{
			byte[] __result = SBUtils.__Global.EmptyArray();
			{
				int __stop3 = FCompressedContentParts.Count - 1;
				int i = 0;
				if (i <= __stop3)
				{
					__stop3++;
					do
					{
						__result = SBUtils.__Global.SBConcatArrays(__result, (FCompressedContentParts[i] as SBASN1Tree.TElASN1DataSource).ToBuffer());
						i++;
					}
					while (!(i == __stop3));
				}
			}
			return __result;
		}

		/// <summary>
		/// Frees all existing parts and leaves exactly one part holding Value.
		/// </summary>
		internal void SetCompressedContent(byte[] Value)
		{
			TElPKCS7CompressedData __inst = this;
			__inst.ClearContentParts();
			__inst.AddContentPart(Value);
		}

		/// <summary>
		/// Guarantees that part 0 exists. The first call on an empty list adds a blank data source,
		/// so callers always get something to fill.
		/// </summary>
		internal SBASN1Tree.TElASN1DataSource GetDataSource()
		{
			TElPKCS7CompressedData __inst = this;
			if (__inst.GetCompressedContentPartCount() == 0)
				FCompressedContentParts.Add(new SBASN1Tree.TElASN1DataSource());
			return __inst.GetCompressedContentPart(0);
		}

		internal void SetContentType(byte[] V)
		{
			FContentType = SBUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// Both bounds are checked here; a negative or too-large index returns null.
		/// </summary>
		internal SBASN1Tree.TElASN1DataSource GetCompressedContentPart(int Index)
		{
			SBASN1Tree.TElASN1DataSource __result;
			if ((Index >= 0) && (Index < FCompressedContentParts.Count))
				__result = (FCompressedContentParts[Index] as SBASN1Tree.TElASN1DataSource);
			else
				__result = null;
			return __result;
		}

		public TElPKCS7CompressedData()
		{
			FVersion = 0;
			FContentType = SBUtils.__Global.EmptyArray();
			FCompressedContentParts = new System.Collections.ArrayList();
			FFragmentSize = 65536;
			FOwner = null;
		}

		public override void Destroy()
		{
			this.ClearContentParts();
			{
				object TempObj = FCompressedContentParts;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FCompressedContentParts = (System.Collections.ArrayList)(TempObj);
			}

			SBUtils.__Global.ReleaseArray(ref FContentType);
			base.Destroy();
		}

		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			return false;
		}

		public int Version
		{
			get
			{
				return FVersion;
			}

			set
			{
				FVersion = value;
			}
		}

		public byte[] ContentType
		{
			get
			{
				return FContentType;
			}

			set
			{
				TElPKCS7CompressedData __inst = this;
				__inst.SetContentType(value);
			}
		}

		public byte[] CompressedContent
		{
			get
			{
				TElPKCS7CompressedData __inst = this;
				return __inst.GetCompressedContent();
			}

			set
			{
				TElPKCS7CompressedData __inst = this;
				__inst.SetCompressedContent(value);
			}
		}

		[IndexerName("CompressedContentParts")]
		public SBASN1Tree.TElASN1DataSource this[int Index]
		{
			get
			{
				TElPKCS7CompressedData __inst = this;
				return __inst.GetCompressedContentPart(Index);
			}
		}

		public int CompressedContentPartCount
		{
			get
			{
				TElPKCS7CompressedData __inst = this;
				return __inst.GetCompressedContentPartCount();
			}
		}

		public int FragmentSize
		{
			get
			{
				return FFragmentSize;
			}

			set
			{
				FFragmentSize = value;
			}
		}

		/// <summary>
		/// Reading this property can add a part, because it goes through GetDataSource.
		/// </summary>
		public SBASN1Tree.TElASN1DataSource DataSource
		{
			get
			{
				TElPKCS7CompressedData __inst = this;
				return __inst.GetDataSource();
			}
		}
	}


	[ComVisible(true)]
	public class TElPKCS7Signer : SBUtils.TSBDisposableBase
	{
		internal int FVersion;
		internal byte[] FDigestAlgorithm;
		internal byte[] FDigestAlgorithmParams;
		internal byte[] FDigestEncryptionAlgorithm;
		internal byte[] FDigestEncryptionAlgorithmParams;
		internal byte[] FEncryptedDigest;
		/// <summary>
		/// Cached encoding of the authenticated attributes. A null or empty array means
		/// GetAuthenticatedAttributesPlain encodes them again.
		/// </summary>
		internal byte[] FAuthenticatedAttributesPlain;
		internal byte[] FContent;
		internal byte[] FEncodedValue;
		internal SBPKCS7Utils.TElPKCS7Attributes FAuthenticatedAttributes;
		internal SBPKCS7Utils.TElPKCS7Attributes FUnauthenticatedAttributes;
		internal SBPKCS7Utils.TElPKCS7Issuer FIssuer;
		internal byte[] FArchivalEncodedValue;
		/// <summary>
		/// True after construction and after Reset. Assign copies it; nothing else here reads it.
		/// </summary>
		internal bool FWriteNullInDigestEncryptionAlgID;
		/// <summary>
		/// Returns a CloneArray copy of the cache when the cache is not empty. Otherwise it encodes
		/// FAuthenticatedAttributes into a temporary tag, passing 49 to SaveAttributes, stores the
		/// bytes in the cache and returns a copy. The tag is freed in the finally block.
		/// </summary>
		protected byte[] GetAuthenticatedAttributesPlain()
		{
			byte[] __result;
			int FAuthenticatedAttributesPlainLength = (FAuthenticatedAttributesPlain != null) ? (FAuthenticatedAttributesPlain.Length) : (0);
			if (FAuthenticatedAttributesPlainLength > 0)
				__result = SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
			else
			{
				SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					SBPKCS7Utils.__Global.SaveAttributes(Tag, FAuthenticatedAttributes, 49);
					// The first SaveToBuffer runs with an empty array and Size 0. The array is
					// then resized to whatever Size holds, and the second call writes into it, so
					// this relies on the first call leaving the needed length in Size.
					int Size = 0;
					SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, Size);
					Tag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref Size);
					SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, Size);
					Tag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref Size);
				}
				finally
				{
					object TempObj = Tag;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag)(TempObj);
				}
				// The caller gets its own copy, so changing it does not touch the cache.
				__result = SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
			}
			return __result;
		}

		protected void SetDigestAlgorithm(byte[] V)
		{
			FDigestAlgorithm = SBUtils.__Global.CloneArray(V);
		}

		protected void SetDigestAlgorithmParams(byte[] V)
		{
			FDigestAlgorithmParams = SBUtils.__Global.CloneArray(V);
		}

		protected void SetDigestEncryptionAlgorithm(byte[] V)
		{
			FDigestEncryptionAlgorithm = SBUtils.__Global.CloneArray(V);
		}

		protected void SetDigestEncryptionAlgorithmParams(byte[] V)
		{
			FDigestEncryptionAlgorithmParams = SBUtils.__Global.CloneArray(V);
		}

		protected void SetEncryptedDigest(byte[] V)
		{
			FEncryptedDigest = SBUtils.__Global.CloneArray(V);
		}

		public TElPKCS7Signer()
		{
			FAuthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FUnauthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FIssuer = new SBPKCS7Utils.TElPKCS7Issuer();
			FWriteNullInDigestEncryptionAlgID = true;
		}

		public override void Destroy()
		{
			{
				object TempObj = FAuthenticatedAttributes;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FAuthenticatedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)(TempObj);
			}

			{
				object TempObj1 = FUnauthenticatedAttributes;
				SBUtils.__Global.FreeAndNil(ref TempObj1);
				FUnauthenticatedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)(TempObj1);
			}

			{
				object TempObj2 = FIssuer;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				FIssuer = (SBPKCS7Utils.TElPKCS7Issuer)(TempObj2);
			}

			SBUtils.__Global.ReleaseArrays(ref FDigestAlgorithm, ref FDigestAlgorithmParams, 
				ref FDigestEncryptionAlgorithm, ref FDigestEncryptionAlgorithmParams, 
				ref FEncryptedDigest, ref FAuthenticatedAttributesPlain, ref FContent, ref FEncodedValue, 
				ref FArchivalEncodedValue);
			base.Destroy();
		}

		/// <summary>
		/// Same as passing false: the attributes keep their current order.
		/// </summary>
		public void RecalculateAuthenticatedAttributes()
		{
			TElPKCS7Signer __inst = this;
			__inst.RecalculateAuthenticatedAttributes(false);
		}

		/// <summary>
		/// With Reorder, the attributes are sorted before encoding. Emptying the cache forces
		/// GetAuthenticatedAttributesPlain to encode again; its return value is dropped, because
		/// only the refilled cache matters. Call this after changing AuthenticatedAttributes, or
		/// the stale encoding stays in use.
		/// </summary>
		public void RecalculateAuthenticatedAttributes(bool Reorder)
		{
			TElPKCS7Signer __inst = this;
			if (Reorder)
				FAuthenticatedAttributes.SortLexicographically();
			SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
			__inst.GetAuthenticatedAttributesPlain();
		}

		/// <summary>
		/// Encodes this signer into a temporary tag with SaveSignerInfo, then feeds that same tag
		/// and this signer to ProcessSignerInfo. The tag is freed even if either step throws.
		/// </summary>
		public void Recalculate()
		{
			SBASN1Tree.TElASN1ConstrainedTag SignedInfo = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				__Global.SaveSignerInfo(SignedInfo, this);
				__Global.ProcessSignerInfo(SignedInfo, this);
			}
			finally
			{
				object TempObj = SignedInfo;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				SignedInfo = (SBASN1Tree.TElASN1ConstrainedTag)(TempObj);
			}
		}

		/// <summary>
		/// Sets each byte-array field to an empty array, whereas the constructor leaves those
		/// fields null. It clears both attribute sets, resets the issuer and sets the null flag
		/// back to true.
		/// </summary>
		public void Reset()
		{
			FVersion = 0;
			FIssuer.Reset();
			FDigestAlgorithm = SBUtils.__Global.EmptyArray();
			FDigestAlgorithmParams = SBUtils.__Global.EmptyArray();
			FAuthenticatedAttributes.Clear();
			FUnauthenticatedAttributes.Clear();
			FDigestEncryptionAlgorithm = SBUtils.__Global.EmptyArray();
			FDigestEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
			FEncryptedDigest = SBUtils.__Global.EmptyArray();
			FAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
			FContent = SBUtils.__Global.EmptyArray();
			FEncodedValue = SBUtils.__Global.EmptyArray();
			FArchivalEncodedValue = SBUtils.__Global.EmptyArray();
			FWriteNullInDigestEncryptionAlgID = true;
		}

		/// <summary>
		/// Source must not be null. Byte arrays go through CloneArray, attribute sets are copied
		/// from Source into this signer's own collections, and the issuer is assigned, so this
		/// signer keeps its own containers.
		/// </summary>
		public void Assign(TElPKCS7Signer Source)
		{
			FVersion = Source.FVersion;
			FIssuer.Assign(Source.FIssuer);
			FDigestAlgorithm = SBUtils.__Global.CloneArray(Source.FDigestAlgorithm);
			FDigestAlgorithmParams = SBUtils.__Global.CloneArray(Source.FDigestAlgorithmParams);
			Source.FAuthenticatedAttributes.Copy(FAuthenticatedAttributes);
			Source.FUnauthenticatedAttributes.Copy(FUnauthenticatedAttributes);
			FDigestEncryptionAlgorithm = SBUtils.__Global.CloneArray(Source.FDigestEncryptionAlgorithm);
			FDigestEncryptionAlgorithmParams = SBUtils.__Global.CloneArray(Source.FDigestEncryptionAlgorithmParams);
			FEncryptedDigest = SBUtils.__Global.CloneArray(Source.FEncryptedDigest);
			FAuthenticatedAttributesPlain = SBUtils.__Global.CloneArray(Source.FAuthenticatedAttributesPlain);
			FContent = SBUtils.__Global.CloneArray(Source.FContent);
			FEncodedValue = SBUtils.__Global.CloneArray(Source.FEncodedValue);
			FArchivalEncodedValue = SBUtils.__Global.CloneArray(Source.FArchivalEncodedValue);
			FWriteNullInDigestEncryptionAlgID = Source.FWriteNullInDigestEncryptionAlgID;
		}

		public int Version
		{
			get
			{
				return FVersion;
			}

			set
			{
				FVersion = value;
			}
		}

		public SBPKCS7Utils.TElPKCS7Issuer Issuer
		{
			get
			{
				return FIssuer;
			}
		}

		public byte[] DigestAlgorithm
		{
			get
			{
				return FDigestAlgorithm;
			}

			set
			{
				TElPKCS7Signer __inst = this;
				__inst.SetDigestAlgorithm(value);
			}
		}

		public byte[] DigestAlgorithmParams
		{
			get
			{
				return FDigestAlgorithmParams;
			}

			set
			{
				TElPKCS7Signer __inst = this;
				__inst.SetDigestAlgorithmParams(value);
			}
		}

		public byte[] DigestEncryptionAlgorithm
		{
			get
			{
				return FDigestEncryptionAlgorithm;
			}

			set
			{
				TElPKCS7Signer __inst = this;
				__inst.SetDigestEncryptionAlgorithm(value);
			}
		}

		public byte[] DigestEncryptionAlgorithmParams
		{
			get
			{
				return FDigestEncryptionAlgorithmParams;
			}

			set
			{
				TElPKCS7Signer __inst = this;
				__inst.SetDigestEncryptionAlgorithmParams(value);
			}
		}

		public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes
		{
			get
			{
				return FAuthenticatedAttributes;
			}
		}

		public SBPKCS7Utils.TElPKCS7Attributes UnauthenticatedAttributes
		{
			get
			{
				return FUnauthenticatedAttributes;
			}
		}

		public byte[] EncryptedDigest
		{
			get
			{
				return FEncryptedDigest;
			}

			set
			{
				TElPKCS7Signer __inst = this;
				__inst.SetEncryptedDigest(value);
			}
		}

		/// <summary>
		/// Each read returns a fresh CloneArray copy and encodes the attributes first when the
		/// cache is empty.
		/// </summary>
		public byte[] AuthenticatedAttributesPlain
		{
			get
			{
				TElPKCS7Signer __inst = this;
				return __inst.GetAuthenticatedAttributesPlain();
			}
		}

		/// <summary>
		/// The getter returns the field itself, so changes a caller makes to the array change this
		/// signer's state.
		/// </summary>
		public byte[] Content
		{
			get
			{
				return FContent;
			}
		}

		/// <summary>
		/// Returns the stored array directly, with no copy.
		/// </summary>
		public byte[] EncodedValue
		{
			get
			{
				return FEncodedValue;
			}
		}

		/// <summary>
		/// Returns the stored array directly, with no copy; Reset sets it to an empty array.
		/// </summary>
		public byte[] ArchivalEncodedValue
		{
			get
			{
				return FArchivalEncodedValue;
			}
		}
	}
}
