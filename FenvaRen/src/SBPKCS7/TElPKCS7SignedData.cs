using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using System.Collections;
using System.ComponentModel;
using System.IO;

using SBUtils;
using SBASN1Tree;
using SBCustomCertStorage;
using SBCRLStorage;
using SBOCSPStorage;

namespace SBPKCS7
{
	/// <summary>
	/// Holds a signed data block: signers, attached certificates, CRLs and OCSP responses, and the
	/// signed content as a list of parts. It also caches the encoded certificates, the encoded CRLs
	/// and the bytes that enclose the content, so a later write can reuse them.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS7SignedData : TSBDisposableBase, IElPKCS7SignedDataCommon
	{
		/// <summary>
		/// These are the ASN.1 identifier bytes used below: 48 (0x30) is a universal constructed
		/// SEQUENCE, 6 is an OBJECT IDENTIFIER, 4 is an OCTET STRING, and 160 and 161 (0xA0 and
		/// 0xA1) are context-specific constructed tags [0] and [1].
		/// </summary>
		private const int SB_ASN1_SEQUENCE = 48;
		private const int SB_ASN1_OBJECT = 6;
		private const int SB_ASN1_OCTETSTRING = 4;
		private const int SB_ASN1_CTAG0 = 160;
		private const int SB_ASN1_CTAG1 = 161;

		internal int FVersion;
		internal ArrayList FSignerList; /* of TElPKCS7Signer */
		internal TElMemoryCertStorage FCertStorage;
		internal TElMemoryCRLStorage FCRLStorage;
		internal TElOCSPResponseStorage FOCSPStorage;
		/// <summary>
		/// The owning message is never assigned in this class. Every serialize and save method
		/// dereferences it, so it must be set before any of them is called.
		/// </summary>
		internal TElPKCS7Message FOwner;
		internal byte[] FEncodedCertificates;
		internal byte[] FEncodedCRLs;
		internal byte[] FEnvelopedContentPrefix;
		internal byte[] FEnvelopedContentPostfix;
		internal byte[] FContentType;
		/// <summary>
		/// Every entry is a TElASN1DataSource that this object owns. ClearContentParts frees each
		/// one, so a source passed in from outside is cloned, never stored directly.
		/// </summary>
		internal ArrayList FContentParts;
		/// <summary>
		/// These three fields are only valid while SerializeEnvelopedContent runs. The write-begin
		/// and write-end handlers fill the two offsets from the stream's position.
		/// </summary>
		internal MemoryStream FCurrContentSerializationStream;
		internal long FCurrContentSerializationStartOffset;
		internal long FCurrContentSerializationEndOffset;

		internal bool FIsMultipart;
		internal byte[] FRawMultipartContent;
		internal bool FPreserveCachedContent;
		internal bool FPreserveCachedElements;
		
		/// <summary>
		/// Stores a clone so that the caller keeps ownership of the source it passed in. Returns
		/// the index of the new part in the list.
		/// </summary>
		internal int AddContentPart(TElASN1DataSource DataSource)
		{
			TElASN1DataSource Part;

			Part = new TElASN1DataSource();
            DataSource.Clone(Part);

			return FContentParts.Add(Part);
		}

		internal int AddContentPart(byte[] Data)
		{
			TElASN1DataSource Part;

			Part = new TElASN1DataSource();
			Part.Init(Data);
			
			return FContentParts.Add(Part);
		}
		
		internal int AddContentPart(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1DataSource Part;

			Part = new TElASN1DataSource();
			Part.Init(Buffer, StartIndex, Size);
			
			return FContentParts.Add(Part);
		}

		/// <summary>
		/// Adds an empty content part to the data being signed.
		/// </summary>
		/// <returns>
		/// the index of the added part.
		/// </returns>
		public int AddContentPart()
		{
			return FContentParts.Add(new TElASN1DataSource());
		}

		internal TElMemoryCertStorage GetCertificates()
		{
			return this.FCertStorage;
		}

        TElMemoryCertStorage IElPKCS7SignedDataCommon.GetCertificates()
        {
            return this.GetCertificates();
        }

		internal TElMemoryCRLStorage GetCRLs()
		{
			return this.FCRLStorage;
		}

        TElMemoryCRLStorage IElPKCS7SignedDataCommon.GetCRLs()
        {
            return this.GetCRLs();
        }
		
		internal TElOCSPResponseStorage GetOCSPs()
		{
			return this.FOCSPStorage;
		}

        TElOCSPResponseStorage IElPKCS7SignedDataCommon.GetOCSPs()
        {
            return this.GetOCSPs();
        }

		internal byte[] GetEncodedCertificates()
		{
			return FEncodedCertificates;
		}

        byte[] IElPKCS7SignedDataCommon.GetEncodedCertificates()
        {
            return this.GetEncodedCertificates();
        }

		internal byte[] GetEncodedCRLs()
		{
			return FEncodedCRLs;
		}

        byte[] IElPKCS7SignedDataCommon.GetEncodedCRLs()
        {
            return this.GetEncodedCRLs();
        }

		internal byte[] GetEnvelopedContentPrefix()
		{
			return FEnvelopedContentPrefix;
		}

        byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPrefix()
        {
            return this.GetEnvelopedContentPrefix();
        }

		internal byte[] GetEnvelopedContentPostfix()
		{
			return FEnvelopedContentPostfix;
		}

        byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPostfix()
        {
            return this.GetEnvelopedContentPostfix();
        }

		internal int GetSignerCount()
		{
			return FSignerList.Count;
		}

        int IElPKCS7SignedDataCommon.GetSignerCount()
        {
            return this.GetSignerCount();
        }

		internal int GetContentPartCount()
		{
			return FContentParts.Count;
		}

		/// <summary>
		/// Concatenates all parts into one new array and releases each intermediate array. With no
		/// parts the result is an empty array, not null. Example: parts of 3 and 5 bytes give an
		/// 8-byte result.
		/// </summary>
		internal byte[] GetContent()
		{
			int Index;
			byte[] Result;
			
			Result = SBUtils.__Global.EmptyArray();
			for (Index = 0; Index <= ContentPartCount - 1; Index++) {
				byte[] tempArray = Result;
				Result = SBUtils.__Global.SBConcatArrays(Result, get_ContentParts(Index).ToBuffer());
				SBUtils.__Global.ReleaseArray(ref tempArray);
			}

			return Result;
		}

		/// <summary>
		/// Replaces every existing part with a single part that holds the given bytes.
		/// </summary>
		internal void SetContent(byte[] Value)
		{
			ClearContentParts();
			AddContentPart(Value);
		}

		/// <summary>
		/// With no parts, this creates an empty part first, so the getter always returns a source
		/// and reading DataSource can grow ContentPartCount from 0 to 1. Only part 0 is returned,
		/// even when there are several parts.
		/// </summary>
		internal TElASN1DataSource GetDataSource()
		{
			if (GetContentPartCount() == 0)
			{
				FContentParts.Add(new TElASN1DataSource());
			}

			return GetContentPart(0);
		}

		internal byte[] GetContentType()
		{
			return FContentType;
		}

        byte[] IElPKCS7SignedDataCommon.GetContentType()
        {
            return this.GetContentType();
        }

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not affect the content type.
		/// </summary>
		internal void SetContentType(byte[] V)
		{
			FContentType = SBUtils.__Global.CloneArray(V);
		}

        void IElPKCS7SignedDataCommon.SetContentType(byte[] V)
        {
            this.SetContentType(V);
        }

		/// <summary>
		/// Builds the [0] certificates element and the [1] CRLs element and caches both. When
		/// either cache is non-empty and PreserveCachedElements is set, both caches are kept as
		/// they are, even if the storages have changed.
		/// </summary>
		internal void SerializeCertsAndCRLs()
		{
			byte[] Buffer = null;
			int Size;
			TElASN1ConstrainedTag Tag;
			
			if ((FEncodedCertificates != null && SBUtils.__Global.GetLength(FEncodedCertificates) > 0 || 
			     FEncodedCRLs != null && SBUtils.__Global.GetLength(FEncodedCRLs) > 0) && 
			    FPreserveCachedElements)
				return;
			
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (FCertStorage.Count > 0)
				{
					FOwner.SaveCertificates(FCertStorage, Tag);
					
					// Changes the outer tag to [0] after SaveCertificates has filled it, so the
					// cached element carries the context tag rather than the tag set by that call.
					Tag.TagId = SB_ASN1_CTAG0;
					// Saves in two passes. The first pass, with Size 0, only reports the required
					// size. The buffer is then sized to that value and the second pass writes the
					// bytes.
					Size = 0;
					Tag.SaveToBuffer(ref Buffer, 0, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);
					Tag.SaveToBuffer(ref Buffer, 0, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);
					
					// Cloned because the same Buffer variable is reused for the CRL element below.
					FEncodedCertificates = SBUtils.__Global.CloneArray(Buffer);
				}
				else
					FEncodedCertificates = SBUtils.__Global.EmptyArray();

				// The tag object is reused for the CRLs, so the certificate fields must be removed
				// first.
				Tag.Clear();

				if (FCRLStorage.Count > 0 || FOCSPStorage.Count > 0)
				{
					// OCSP responses are written together with the CRLs inside the [1] element.
					// The [1] element is built when either CRLs or OCSP responses exist.
					FOwner.SaveCRLs(FCRLStorage, FOCSPStorage, Tag);
					
					Tag.TagId = SB_ASN1_CTAG1;
					Size = 0;
					Tag.SaveToBuffer(ref Buffer, 0, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);
					Tag.SaveToBuffer(ref Buffer, 0, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);

					FEncodedCRLs = SBUtils.__Global.CloneArray(Buffer);
				}
				else
					FEncodedCRLs = SBUtils.__Global.EmptyArray();
			}
			finally
			{
			    { Object TempObj = Tag; SBUtils.__Global.FreeAndNil(ref TempObj); Tag = (TElASN1ConstrainedTag)TempObj; }
			}
		}
		
		/// <summary>
		/// Caches the encoded bytes that come before and after the raw content inside the
		/// content-info SEQUENCE, so the content itself can be streamed between them. With no
		/// content, the prefix holds the whole encoding and the postfix is empty.
		/// </summary>
		internal void SerializeEnvelopedContent()
		{
			byte[] Buffer = null, Buffer1 = null;
			TElASN1ConstrainedTag Tag;
			TElASN1ConstrainedTag InnerConstrainedTag;
			TElASN1SimpleTag InnerTag;
			
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = SB_ASN1_SEQUENCE;
				InnerTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				InnerTag.TagId = SB_ASN1_OBJECT;
				if (ContentType != null && SBUtils.__Global.GetLength(ContentType) > 0)
				{
					InnerTag.Content = SBUtils.__Global.CloneArray(ContentType);
				}
				else
				{
					// An absent or empty content type falls back to the plain data OID.
					InnerTag.Content = SBUtils.__Global.CloneArray(__Global.SB_OID_PKCS7_DATA);
				}

				if (DataSource.Size > 0)
				{
					// Implicit content places the bytes directly under [0]. Otherwise [0] wraps an
					// OCTET STRING, and the length of that wrapper can be indefinite.
					if (FOwner.UseImplicitContent)
					{
						InnerTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
						InnerTag.TagId = SB_ASN1_CTAG0;
						DataSource.CloneVirtual(InnerTag.DataSource);
					}
					else
					{
						InnerConstrainedTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
						InnerConstrainedTag.TagId = SB_ASN1_CTAG0;
						InnerConstrainedTag.UndefSize = FOwner.UseUndefSize;
						InnerTag = (TElASN1SimpleTag)InnerConstrainedTag.GetField(InnerConstrainedTag.AddField(false));
						InnerTag.TagId = SB_ASN1_OCTETSTRING;
						DataSource.CloneVirtual(InnerTag.DataSource);
					}
					
					// These handlers record the stream position just before and just after the
					// content bytes are written. SkipVirtualData leaves the content out of the
					// stream, so at the end the start offset equals the end offset.
					InnerTag.OnContentWriteBegin += new TNotifyEvent(HandleContentTagContentWriteBegin);
					InnerTag.OnContentWriteEnd += new TNotifyEvent(HandleContentTagContentWriteEnd);
					InnerTag.DataSource.SkipVirtualData = true;

					Tag.UndefSize = FOwner.UseUndefSize;
					
					FCurrContentSerializationStartOffset = 0;
					FCurrContentSerializationEndOffset = 0;
					FCurrContentSerializationStream = new MemoryStream();
					try
					{
						Tag.SaveToStream(FCurrContentSerializationStream);
						// The prefix is stream bytes 0 up to the start offset, and the postfix is
						// the bytes from the end offset to the end of the stream. Example: a
						// 40-byte stream with both offsets at 15 gives a 15-byte prefix and a
						// 25-byte postfix.
						SBUtils.__Global.SetLength(ref Buffer, (int) FCurrContentSerializationStartOffset);
						FCurrContentSerializationStream.Position = 0;
						FCurrContentSerializationStream.Read(Buffer, 0, (Buffer != null)? SBUtils.__Global.GetLength(Buffer) : 0);
						SBUtils.__Global.SetLength(ref Buffer1, (int) (FCurrContentSerializationStream.Length - FCurrContentSerializationEndOffset));
						FCurrContentSerializationStream.Position = FCurrContentSerializationEndOffset;
						FCurrContentSerializationStream.Read(Buffer1, 0, (Buffer1 != null)? SBUtils.__Global.GetLength(Buffer1) : 0);
						FEnvelopedContentPrefix = SBUtils.__Global.CloneArray(Buffer);
						FEnvelopedContentPostfix = SBUtils.__Global.CloneArray(Buffer1);
					}
					finally
					{
					    { Object TempObj = FCurrContentSerializationStream; SBUtils.__Global.FreeAndNil(ref TempObj); FCurrContentSerializationStream = (MemoryStream)TempObj; }
					}
				}
				else
				{	
					Tag.UndefSize = FOwner.UseUndefSize;
					
					int transitionVar = 0;
					// This is the same two-pass sizing as in SerializeCertsAndCRLs: the first pass
					// measures, the second pass writes.
					Tag.SaveToBuffer(ref Buffer, 0, ref transitionVar);
					SBUtils.__Global.SetLength(ref Buffer, transitionVar);
					Tag.SaveToBuffer(ref Buffer, 0, ref transitionVar);
					SBUtils.__Global.SetLength(ref Buffer, transitionVar);
					FEnvelopedContentPrefix = SBUtils.__Global.CloneArray(Buffer);
					FEnvelopedContentPostfix = SBUtils.__Global.EmptyArray();
				}
			}
			finally
			{
			    { Object TempObj = Tag; SBUtils.__Global.FreeAndNil(ref TempObj); Tag = (TElASN1ConstrainedTag)TempObj; }
			}
		}

		/// <summary>
		/// This handler is valid only while SerializeEnvelopedContent is writing to the temporary
		/// stream. At any other time the stream field is null.
		/// </summary>
		internal void HandleContentTagContentWriteBegin(object Sender)
		{
			this.FCurrContentSerializationStartOffset = this.FCurrContentSerializationStream.Position;
		}

		internal void HandleContentTagContentWriteEnd(object Sender)
		{
			this.FCurrContentSerializationEndOffset = this.FCurrContentSerializationStream.Position;
		}

		/// <summary>
		/// Gets the signer with the specific index.
		/// <para>For internal use only.
		/// </para>
		/// </summary>
		/// <param name="Index">
		/// the index of the signer.
		/// </param>
		/// <returns>
		/// the signer object.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElPKCS7Signer GetSigner(int Index)
		{
			return FSignerList[Index] as TElPKCS7Signer;
		}

		/// <summary>
		/// Gets the content data source at specified index.
		/// </summary>
		/// <param name="Index">
		/// the index of the part to retrieve.
		/// </param>
		/// <returns>
		/// the data source.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElASN1DataSource GetContentPart(int Index)
		{
			return FContentParts[Index] as TElASN1DataSource;
		}

		/// <summary>
		/// Initializes the instance of the class.
		/// </summary>
		public TElPKCS7SignedData()
		{
			FCertStorage = new TElMemoryCertStorage((Component)null);
			FCRLStorage = new TElMemoryCRLStorage();
			FOCSPStorage = new TElOCSPResponseStorage();
			FSignerList = new ArrayList();
			this.FContentParts = new ArrayList();
			FIsMultipart = false;
			SBUtils.__Global.SetLength(ref FRawMultipartContent, 0);
			FPreserveCachedContent = false;
			FPreserveCachedElements = false;
		}

		/// <summary>
		/// Destroys the class instance.
		/// </summary>
		public override void Destroy()
		{
			// Frees the content parts and the storages, then frees each signer before removing it
			// from the list. Signers are owned by this object, just like the parts.
			ClearContentParts();
			{ Object TempObj = FContentParts; SBUtils.__Global.FreeAndNil(ref TempObj); FContentParts = (ArrayList)TempObj; }
			{ Object TempObj = FCertStorage; SBUtils.__Global.FreeAndNil(ref TempObj); FCertStorage = (TElMemoryCertStorage)TempObj; }
			{ Object TempObj = FCRLStorage; SBUtils.__Global.FreeAndNil(ref TempObj); FCRLStorage = (TElMemoryCRLStorage)TempObj; }
			{ Object TempObj = FOCSPStorage; SBUtils.__Global.FreeAndNil(ref TempObj); FOCSPStorage = (TElOCSPResponseStorage)TempObj; }

			while (FSignerList.Count > 0)
			{
				((TElPKCS7Signer)FSignerList[0]).Free();
				FSignerList.RemoveAt(0);
			}
			{ Object TempObj = FSignerList; SBUtils.__Global.FreeAndNil(ref TempObj); FSignerList = (ArrayList)TempObj; }
			SBUtils.__Global.ReleaseArrays(ref FEncodedCertificates, ref FEncodedCRLs, ref FEnvelopedContentPrefix, ref FEnvelopedContentPostfix, ref FContentType, ref FRawMultipartContent);

			base.Destroy();
		}
		
		/// <summary>
		/// Clears all content parts being signed.
		/// </summary>
		public void ClearContentParts()
		{
			int Index;
		
			for (Index = 0; Index <= FContentParts.Count - 1; Index++)
				((TElASN1DataSource)FContentParts[Index]).Free();

			FContentParts.Clear();
		}

		/// <summary>
		/// Adds a single signer to the data being signed.
		/// </summary>
		/// <returns>
		/// the index of the added signer.
		/// </returns>
		public int AddSigner()
		{
			return FSignerList.Add(new TElPKCS7Signer());
		}

		/// <summary>
		/// Removes the signer with the specified index.
		/// </summary>
		/// <param name="Index">
		/// the index of the signer to remove.
		/// </param>
		/// <returns>
		/// true if successful; false otherwise.
		/// </returns>
		public bool RemoveSigner(int Index)
		{
			bool Result;
			
			// Only the upper bound is checked, so a negative index is not turned into a false
			// result.
			if (Index < FSignerList.Count)
			{
				((TElPKCS7Signer)FSignerList[Index]).Free();
				FSignerList.RemoveAt(Index);
				Result = true;
			}
			else
			{
				Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Saves the signed data block to the specified buffer.
		/// </summary>
		/// <param name="Buffer">
		/// the buffer to save the data block to. 
		/// </param>
		/// <param name="StartIndex">
		/// the index within the buffer to start saving the block at.
		/// </param>
		/// <param name="Size">
		/// the buffer size available for saving the block to.
		/// </param>
		/// <returns>
		/// true if successful; false otherwise.
		/// </returns>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
		    // Writes only the first field that SaveSignedData produces. If that call adds nothing,
		    // the result is false and Size is left unchanged.
		    bool Result = false;
			byte[] LBuffer = null;
			TElASN1ConstrainedTag Tag;

			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FOwner.SaveSignedData(Tag);

				if (Tag.Count > 0)
				{
					// On entry, Size must hold the space available from StartIndex onward. The
					// encoding goes into a scratch buffer of that size and is copied into the
					// caller's buffer only on success. On return, Size holds the number of bytes
					// written.
					SBUtils.__Global.SetLength(ref LBuffer, Size);

					Result = Tag.GetField(0).SaveToBuffer(ref LBuffer, ref Size);

					if (Result)
						SBUtils.__Global.SBMove(LBuffer, 0, Buffer, StartIndex, Size);

					SBUtils.__Global.ReleaseArray(ref LBuffer);
				}
			}
			finally
			{
			    { Object TempObj = Tag; SBUtils.__Global.FreeAndNil(ref TempObj); Tag = (TElASN1ConstrainedTag)TempObj; }
			}

			return Result;
		}
		
		/// <summary>
		/// Saves the signed data block to the specified stream.
		/// </summary>
		/// <param name="Stream">
		/// the stream to save the block to.
		/// </param>
		public void SaveToStream(Stream Stream)
		{
			TElASN1ConstrainedTag Tag;
			
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FOwner.SaveSignedData(Tag);

				if (Tag.Count > 0)
				{
					Tag.GetField(0).SaveToStream(Stream);
				}
			}
			finally
			{
			    { Object TempObj = Tag; SBUtils.__Global.FreeAndNil(ref TempObj); Tag = (TElASN1ConstrainedTag)TempObj; }
			}
		}
		
		/// <summary>
		/// Performs the necessary preprocessing before storing the signed data object.
		/// </summary>
		/// <param name="SerializeContent">
		/// whether to save the content.
		/// </param>
		/// <param name="SerializeCertsAndCrls">
		/// whether to save the certificates and CRLs.
		/// </param>
		public void PreSerialize(bool SerializeContent, bool SerializeCertsAndCrls)
		{
			// Certificates and CRLs are serialized before the content.
			if (SerializeCertsAndCrls)
				SerializeCertsAndCRLs();
			if (SerializeContent)
				SerializeEnvelopedContent();
		}
		
		/// <summary>
		/// The version of the signed data.
		/// </summary>
		public int Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}

		/// <summary>
		/// Gets the signer with the specified index.
		/// </summary>
		[IndexerName("Signers")]
		public TElPKCS7Signer this[int Index]
		{
			get { return GetSigner(Index); }
		}

        /// <summary>
		/// Gets the content data source at specified index.
		/// </summary>
		/// <param name="Index">
		/// the index of the part to retrieve.
		/// </param>
		/// <returns>
		/// the data source.
		/// </returns>
        public TElASN1DataSource get_ContentParts(int Index)
        {
            return GetContentPart(Index);
        }

		/// <summary>
		/// The number of signers added to the data being signed.
		/// </summary>
		public int SignerCount
		{
			get { return GetSignerCount(); }
		}

		/// <summary>
		/// The certificates attached to the signed data object.
		/// </summary>
		public TElMemoryCertStorage Certificates
		{
			get { return this.GetCertificates(); }
		}

		/// <summary>
		/// The CRLs attached to the signed data object.
		/// </summary>
		public TElMemoryCRLStorage CRLs
		{
			get { return this.GetCRLs(); }
		}

	  /// <summary>
		/// The OCSPs attached to the signed data object.
		/// </summary>
		public TElOCSPResponseStorage OCSPs
		{
			get { return this.GetOCSPs(); }
		}

		/// <summary>
		/// The content to be signed.
		/// </summary>
		public byte[] Content
		{
			get { return GetContent(); }
			set { SetContent(value); }
		}

		/// <summary>
		/// The content type of the signed data.
		/// </summary>
		public byte[] ContentType
		{
			get { return GetContentType(); }
			set { SetContentType(value); }
		}

		/// <summary>
		/// The number of content parts being signed.
		/// </summary>
		public int ContentPartCount
		{
			get { return GetContentPartCount(); }
		}

		/// <summary>
		/// Gives access to the data source object that is signed.
		/// </summary>
		/// <remarks>
		/// Signed content with zero length is supported as well.
		/// </remarks>
		public TElASN1DataSource DataSource
		{
			get { return GetDataSource(); }
		}

		/// <summary>
		/// The attached certificates (serialized as ASN.1 CONST/TAG child).
		/// </summary>
		public byte[] EncodedCertificates
		{
			get { return GetEncodedCertificates(); }
		}

		/// <summary>
		/// The attached CRLs (serialized as ASN.1 CONST/TAG child).
		/// </summary>
		public byte[] EncodedCRLs
		{
			get { return GetEncodedCRLs(); }
		}

		/// <summary>
		/// The cached content prefix serialized as BER/DER data.
		/// <para>For internal use only.
		/// </para>
		/// </summary>
		public byte[] EnvelopedContentPrefix
		{
			get { return GetEnvelopedContentPrefix(); }
		}

		/// <summary>
		/// The cached content postfix serialized as BER/DER data.
		/// <para>For internal use only.
		/// </para>
		/// </summary>
		public byte[] EnvelopedContentPostfix
		{
			get { return GetEnvelopedContentPostfix(); }
		}

		/// <summary>
		/// Whether the data block is multipart.
		/// </summary>
		public bool IsMultipart
		{
			get { return FIsMultipart; }
		}

		/// <summary>
		/// The raw multipart content.
		/// </summary>
		public byte[] RawMultipartContent
		{
			get { return FRawMultipartContent; }
		}

		/// <summary>
		/// Whether to preserve the cached content with the content set.
		/// </summary>
		public bool PreserveCachedContent
		{
			get { return FPreserveCachedContent; }
			set { FPreserveCachedContent = value; }
		}

		/// <summary>
		/// Whether to preserve the cached certificates and CRLs with the certificate and CRL storages content set.
		/// </summary>
		/// <remarks>
		/// If this property is set to true and cached certificates or CRLs are present,
		/// they are not serialized again.
		/// </remarks>
		public bool PreserveCachedElements
		{
			get { return FPreserveCachedElements; }
			set { FPreserveCachedElements = value; }
		}
    }
}
