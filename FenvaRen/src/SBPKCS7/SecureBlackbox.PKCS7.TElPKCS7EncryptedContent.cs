using System;
using System.Runtime.InteropServices;
using System.Collections;

using SBConstants;
using SBUtils;
using SBCustomCertStorage;
using SBASN1Tree;
using SBX509;
using SBPKCS7Utils;
using SBPKCS12;
using SBRDN;
using SBSharedResource;
using SBPKCS10;
using SBHashFunction;
using SBRandom;
using SBPublicKeyCrypto;

using System.ComponentModel;

namespace SBPKCS7
{
	/// <summary>
	/// Represents an encrypted content.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS7EncryptedContent : SBUtils.TSBDisposableBase
	{
		internal byte[] FContentType;
		internal byte[] FContentEncryptionAlgorithm;
		internal byte[] FContentEncryptionAlgorithmParams;
		internal bool FUseImplicitContentEncoding;
		internal ArrayList FEncryptedContentParts;
		
		/// <summary>
		/// The incoming data source is cloned into a new one that this content owns and later
		/// frees, so the caller keeps its own instance.
		/// </summary>
		internal int AddContentPart(TElASN1DataSource DataSource)
		{
			TElASN1DataSource newContentPart = new TElASN1DataSource();
			DataSource.Clone(newContentPart);
			return FEncryptedContentParts.Add(newContentPart);
		}		
		
		internal int AddContentPart(byte[] Value)
		{
			TElASN1DataSource newContentPart = new TElASN1DataSource();
			newContentPart.Init(Value);
			return FEncryptedContentParts.Add(newContentPart);
		}
		
		/// <summary>
		/// Adds a new encrypted content part to the content and returns its index.
		/// </summary>
		public int AddContentPart()
		{
			TElASN1DataSource newContentPart = new TElASN1DataSource();
			return FEncryptedContentParts.Add(newContentPart);
		}
		
		/// <summary>
		/// Returns the count of encrypted content parts in this encrypted content.
		/// </summary>
		internal int GetEncryptedContentPartCount()
		{
			return FEncryptedContentParts.Count;
		}
		
		/// <summary>
		/// Returns encrypted content, if present.
		/// </summary>
		internal byte[] GetEncryptedContent()
		{
			//Return the content, if there is any	
			byte[] Result = SBUtils.__Global.EmptyArray();

			// Joins every part in index order into one new buffer; with no parts the result is an
			// empty array. Each join allocates again, so the cost grows with the number of parts.
			int parts = FEncryptedContentParts.Count;
			for (int index = 0; index < parts; index++)
				Result = SBUtils.__Global.SBConcatArrays(Result, (FEncryptedContentParts[index] as TElASN1DataSource).ToBuffer());
			return Result;
		}

		internal void SetEncryptedContent(byte[] Value)
		{
			// Replacing the content frees every existing part first, leaving exactly one part that
			// holds the new value.
			ClearContentParts();
			AddContentPart(Value);
		}
		
		internal TElASN1DataSource GetDataSource()
		{
			// Reading DataSource on empty content adds an empty part, so a getter can change
			// EncryptedContentPartCount from 0 to 1.
			if (GetEncryptedContentPartCount() == 0)
				FEncryptedContentParts.Add(new TElASN1DataSource());

			return GetEncryptedContentPart(0);
		}
		
		internal void SetContentType(byte[] V)
		{
			FContentType = SBUtils.__Global.CloneArray(V);
		}
		
		internal void SetContentEncryptionAlgorithm(byte[] V)
		{
			FContentEncryptionAlgorithm = SBUtils.__Global.CloneArray(V);
		}
		
		internal void SetContentEncryptionAlgorithmParams(byte[] V)
		{
			FContentEncryptionAlgorithmParams = SBUtils.__Global.CloneArray(V);
		}
		
		/// <summary>
		/// Returns an encrypted content part.
		/// </summary>
		/// <param name="Index">Part index.</param>
		/// <returns>The content part.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElASN1DataSource GetEncryptedContentPart(int Index)
		{
			// Index is not checked here; an index outside 0 to Count-1 throws from ArrayList.
			return FEncryptedContentParts[Index] as TElASN1DataSource;
		}
		
		public TElPKCS7EncryptedContent()
		{
			FEncryptedContentParts = new ArrayList();			
			UseImplicitContentEncoding = false;
		}
		
		public override void Destroy()
		{
			// Parts must be freed before the list itself is released; freeing only the list would
			// leave the data sources undisposed.
			ClearContentParts();

			object tmp0 = FEncryptedContentParts; SBUtils.__Global.FreeAndNil(ref tmp0); FEncryptedContentParts = (ArrayList)tmp0;

			SBUtils.__Global.ReleaseArrays(ref FContentType, ref FContentEncryptionAlgorithm, ref FContentEncryptionAlgorithmParams);

			base.Destroy();
		}

		/// <summary>
		/// Removes all encrypted content parts.
		/// </summary>
		public void ClearContentParts()
		{
			// Every stored part is owned by this object and freed here, so references handed out
			// by the indexer or DataSource become invalid after clearing.
			int parts = FEncryptedContentParts.Count;
			for (int index = 0; index < parts; index++)
				(FEncryptedContentParts[index] as TElASN1DataSource).Free();

			FEncryptedContentParts.Clear();
		}
		
		/// <summary>
		/// Stores or retrieves the content OID.
		/// </summary>
		public byte[] ContentType
		{
			get { return FContentType; }
			set { SetContentType(value); }
		}
		
		/// <summary>
		/// Stores or retrieves content encryption algorithm.
		/// </summary>
		public byte[] ContentEncryptionAlgorithm
		{
			get { return FContentEncryptionAlgorithm; }
			set { SetContentEncryptionAlgorithm(value); }
		}
		
		
		/// <summary>
		/// Stores or retrieves content encryption algorithm params.
		/// </summary>
		public byte[] ContentEncryptionAlgorithmParams
		{
			get { return FContentEncryptionAlgorithmParams; }
			set { SetContentEncryptionAlgorithmParams(value); }
		}
		
		/// <summary>
		/// Stores or retrieves implicit content bytes.
		/// </summary>
		public byte[] EncryptedContent
		{
			// Each get builds a new joined buffer, so changes to the returned array do not reach
			// the parts.
			get { return GetEncryptedContent(); }
			// Setting collapses any number of parts into a single part.
			set { SetEncryptedContent(value); }
		}

		///<summary>
		///Retrieves an encrypted content part.
		///</summary>
		///<param name="Index">The part index.</param>
		///<returns>The encrypted content part.</returns>
		[System.Runtime.CompilerServices.IndexerName("EncryptedContentParts")]
		public TElASN1DataSource this[int Index]
		{
			get { return GetEncryptedContentPart(Index); }
		}
		
		///<summary>
		///Stores number of encrypted content parts.
		///</summary>
		public int EncryptedContentPartCount
		{
			get { return GetEncryptedContentPartCount(); }
		}
		
		///<summary>
		///Contains a content data source for inspection.
		///</summary>
		public TElASN1DataSource DataSource
		{
			get { return GetDataSource(); }
		}
		
		/// <summary>
		/// Allows using implicit encoding for encoding of this encrypted content.
		/// </summary>
		public bool UseImplicitContentEncoding
		{
			get { return FUseImplicitContentEncoding; }
			set { FUseImplicitContentEncoding = value; }
		}
	}
}
