
/*
 * Defines CMC control attributes, each a TElControlAttribute subclass that reports a fixed OID
 * through GetOID, encodes its value into a caller-supplied buffer in SaveToBuffer, and decodes it
 * in LoadFromBuffer. LoadFromBuffer throws EElCertificateRequestError when the input does not have
 * the expected shape. Three classes wrap one opaque byte string as an ASN.1 OCTET STRING. The
 * others build or walk a tree of TElASN1ConstrainedTag and TElASN1SimpleTag nodes, and each frees
 * that tree in a finally block. Each class has a nested MetaClass singleton whose ActualType and
 * @new let generic code create an attribute of the right type, and Destroy frees owned data before
 * base.Destroy.
 */
using System;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Xml.Schema;

using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBPKCS10;
using SBStrUtils;
using SBPEM;
using SBTypes;
using SBUtils;
using SBX509;
using SBRandom;
using SBHashFunction;
using SBAlgorithmIdentifier;
using SBX509Ext;
using SBRSA;
using SBDSA;
using SBSHA2;
using SBECDSA;
using SBMD;
using SBPKCS7Utils;
using SBPKCS7;
using SBRDN;
using SBSHA;
using SBStringList;
using SBRIPEMD;

#pragma warning disable 649

namespace SBCMC
{
	/// <summary>
	/// Carries RegInfo as an opaque byte string; the encoded value is a single OCTET STRING
	/// wrapping those bytes.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElRegistrationInformationAttribute : TElControlAttribute
	
	{
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_REG_INFO;
		}
	
		/// <summary>
		/// Starts as EmptyArray from the constructor and is replaced by the setter or by
		/// LoadFromBuffer.
		/// </summary>
		private byte[] FRegInfo;
		
		private byte[] GetRegInfo()
		{
			return this.FRegInfo;
		}
		
		/// <summary>
		/// Stores the CloneArray result rather than Value itself; LoadFromBuffer, by contrast,
		/// assigns the parsed array directly.
		/// </summary>
		private void SetRegInfo( byte[] Value )
		{
			this.FRegInfo = SBUtils.__Global.CloneArray( Value );
		}
		
		public TElRegistrationInformationAttribute() : base()
		{
			this.FRegInfo = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray( ref this.FRegInfo );
			base.Destroy();
		}
		
		/// <summary>
		/// Size is the room available on entry and the encoded length on exit. For example, if
		/// Encoded is 5 bytes and Size is 4, Size becomes 5 and false is returned with Buffer
		/// untouched, so the caller can grow the buffer and call again.
		/// </summary>
		public override bool SaveToBuffer( ref byte[] Buffer, int StartIndex, ref int Size )
		{
			bool Result = false;
			byte[] Encoded = null;
			Encoded = SBASN1.__Global.WriteOctetString( this.FRegInfo );
			try
			{
				// A null result from WriteOctetString counts as length 0, so it always fits and
				// writes nothing.
				if (  ( (Encoded == null) ? 0 : Encoded.Length )  >  Size )
				{
					Size = (Encoded == null) ? 0 : Encoded.Length;
					Result = false;
				}
				else
				{
					Size = (Encoded == null) ? 0 : Encoded.Length;
					Result = true;
					// Copies Size bytes into Buffer from StartIndex on, so Buffer must already
					// hold StartIndex plus the encoded length.
					SBUtils.__Global.SBMove( Encoded, 0, Buffer, StartIndex, Size );
				}
			}
			finally
			{
				// Runs on both branches, so the temporary encoding is released whether or not it
				// fit.
				SBUtils.__Global.ReleaseArray( ref Encoded );
			}
			return Result;
		}
		
		/// <summary>
		/// Parses only the Size bytes starting at StartIndex as one simple ASN.1 value; TagId
		/// receives its tag.
		/// </summary>
		public override void LoadFromBuffer( byte[] Buffer, int StartIndex, int Size )
		{
			int TagId = 0;
			byte[] TmpBuffer = SBASN1Tree.__Global.ASN1ReadSimpleValue( SBStrUtils.__Global.SBCopy( Buffer, StartIndex, Size ), ref TagId );
			// Tag 4 is the universal OCTET STRING tag; a value with empty content is rejected as
			// well as any other tag.
			if (  ( (TmpBuffer == null) ? 0 : TmpBuffer.Length )  == 0 || TagId != 4 )
			{
				throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
			}
			else
			{
				this.FRegInfo = TmpBuffer;
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public byte[] RegInfo
		{
			get
			{
				return GetRegInfo();
			}
			set
			{
				SetRegInfo( value );
			}
		}

		/// <summary>
		/// Returns the shared singleton, so every instance of this class reports the same MetaClass
		/// object.
		/// </summary>
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElRegistrationInformationAttribute.MetaClass.Instance;
		}
		
		/// <summary>
		/// Nested factory type; fInstance is built once per class and exposed through Instance.
		/// </summary>
		public class MetaClass : TElControlAttribute.MetaClass
		
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			
			public MetaClass() : base()
			{
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElRegistrationInformationAttribute);
				}
			}

			/// <summary>
			/// Builds an attribute with the default constructor, so the value starts out empty
			/// until loaded or assigned.
			/// </summary>
			public override object @new()
			{
				return new TElRegistrationInformationAttribute();
			}
		}
	}
	
	/// <summary>
	/// Same encoding as the registration-information attribute: ResponseInfo is written and read as
	/// one OCTET STRING, under a different OID.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElResponseInformationAttribute : TElControlAttribute
	
	{
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_RESPONSE_INFO;
		}
	
		private byte[] FResponseInfo;
		
		private byte[] GetResponseInfo()
		{
			return this.FResponseInfo;
		}
		
		/// <summary>
		/// Stores the CloneArray result; LoadFromBuffer assigns its parsed array without that call.
		/// </summary>
		private void SetResponseInfo( byte[] Value )
		{
			this.FResponseInfo = SBUtils.__Global.CloneArray( Value );
		}
		
		public TElResponseInformationAttribute() : base()
		{
			this.FResponseInfo = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray( ref this.FResponseInfo );
			base.Destroy();
		}
		
		/// <summary>
		/// Follows the size-negotiation contract: returns false and the needed length in Size when
		/// the buffer is too small.
		/// </summary>
		public override bool SaveToBuffer( ref byte[] Buffer, int StartIndex, ref int Size )
		{
			bool Result = false;
			byte[] Encoded = null;
			Encoded = SBASN1.__Global.WriteOctetString( this.FResponseInfo );
			try
			{
				if (  ( (Encoded == null) ? 0 : Encoded.Length )  >  Size )
				{
					Size = (Encoded == null) ? 0 : Encoded.Length;
					Result = false;
				}
				else
				{
					Size = (Encoded == null) ? 0 : Encoded.Length;
					Result = true;
					SBUtils.__Global.SBMove( Encoded, 0, Buffer, StartIndex, Size );
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray( ref Encoded );
			}
			return Result;
		}
		
		/// <summary>
		/// Accepts only a non-empty value with tag 4; anything else throws.
		/// </summary>
		public override void LoadFromBuffer( byte[] Buffer, int StartIndex, int Size )
		{
			int TagId = 0;
			byte[] TmpBuffer = SBASN1Tree.__Global.ASN1ReadSimpleValue( SBStrUtils.__Global.SBCopy( Buffer, StartIndex, Size ), ref TagId );
			if (  ( (TmpBuffer == null) ? 0 : TmpBuffer.Length )  == 0 || TagId != 4 )
			{
				throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
			}
			else
			{
				this.FResponseInfo = TmpBuffer;
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public byte[] ResponseInfo
		{
			get
			{
				return GetResponseInfo();
			}
			set
			{
				SetResponseInfo( value );
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElResponseInformationAttribute.MetaClass.Instance;
		}
		
		public class MetaClass : TElControlAttribute.MetaClass
		
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			
			public MetaClass() : base()
			{
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElResponseInformationAttribute);
				}
			}

			public override object @new()
			{
				return new TElResponseInformationAttribute();
			}
		}
	}
	
	/// <summary>
	/// Same single-OCTET STRING encoding again, holding QueryPending bytes under its own OID.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElQueryPendingAttribute : TElControlAttribute
	
	{
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_QUERY_PENDING;
		}
	
		private byte[] FQueryPending;
		
		private byte[] GetQueryPending()
		{
			return this.FQueryPending;
		}
		
		private void SetQueryPending( byte[] Value )
		{
			this.FQueryPending = SBUtils.__Global.CloneArray( Value );
		}
		
		public TElQueryPendingAttribute() : base()
		{
			this.FQueryPending = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray( ref this.FQueryPending );
			base.Destroy();
		}
		
		/// <summary>
		/// Writes nothing and returns false when the encoded length exceeds Size; Size always ends
		/// up holding that length.
		/// </summary>
		public override bool SaveToBuffer( ref byte[] Buffer, int StartIndex, ref int Size )
		{
			bool Result = false;
			byte[] Encoded = null;
			Encoded = SBASN1.__Global.WriteOctetString( this.FQueryPending );
			try
			{
				if (  ( (Encoded == null) ? 0 : Encoded.Length )  >  Size )
				{
					Size = (Encoded == null) ? 0 : Encoded.Length;
					Result = false;
				}
				else
				{
					Size = (Encoded == null) ? 0 : Encoded.Length;
					Result = true;
					SBUtils.__Global.SBMove( Encoded, 0, Buffer, StartIndex, Size );
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray( ref Encoded );
			}
			return Result;
		}
		
		/// <summary>
		/// An empty OCTET STRING is rejected here as well as a non-OCTET STRING tag.
		/// </summary>
		public override void LoadFromBuffer( byte[] Buffer, int StartIndex, int Size )
		{
			int TagId = 0;
			byte[] TmpBuffer = SBASN1Tree.__Global.ASN1ReadSimpleValue( SBStrUtils.__Global.SBCopy( Buffer, StartIndex, Size ), ref TagId );
			if (  ( (TmpBuffer == null) ? 0 : TmpBuffer.Length )  == 0 || TagId != 4 )
			{
				throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
			}
			else
			{
				this.FQueryPending = TmpBuffer;
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public byte[] QueryPending
		{
			get
			{
				return GetQueryPending();
			}
			set
			{
				SetQueryPending( value );
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElQueryPendingAttribute.MetaClass.Instance;
		}
		
		public class MetaClass : TElControlAttribute.MetaClass
		
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			
			public MetaClass() : base()
			{
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElQueryPendingAttribute);
				}
			}

			public override object @new()
			{
				return new TElQueryPendingAttribute();
			}
		}
	}
	
	/// <summary>
	/// Encodes a SEQUENCE of the issuer GeneralName followed by an INTEGER serial number.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElConfirmCertAcceptanceAttribute : TElControlAttribute
	
	{
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_CONFIRM_CERT_ACCEPTANCE;
		}
	
		/// <summary>
		/// Null until assigned or loaded, and freed in Destroy.
		/// </summary>
		private SBX509Ext.TElGeneralName FIssuerName;
		
		private SBX509Ext.TElGeneralName GetIssuerName()
		{
			return this.FIssuerName;
		}
		
		private void SetIssuerName( SBX509Ext.TElGeneralName Value )
		{
			this.FIssuerName = Value;
		}
		
		/// <summary>
		/// Held as an int, so only serial numbers that fit in 32 bits pass through this attribute.
		/// </summary>
		private int FSerialNumber;
		
		private int GetSerialNumber()
		{
			return this.FSerialNumber;
		}
		
		private void SetSerialNumber( int Value )
		{
			this.FSerialNumber = Value;
		}
		
		public TElConfirmCertAcceptanceAttribute() : base()
		{
			this.FIssuerName = null;
			this.FSerialNumber = 0;
		}
		
		/// <summary>
		/// FreeAndNil takes an object by ref, and C# ref arguments must match the parameter type
		/// exactly, so the field goes through a temporary and is written back, ending as null.
		/// </summary>
		public override void Destroy()
		{
			if ( null != this.FIssuerName )
			{
				object TempObj = this.FIssuerName;
				SBUtils.__Global.FreeAndNil( ref TempObj );
				this.FIssuerName = (SBX509Ext.TElGeneralName) TempObj;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Builds a temporary tag tree, lets it serialize with the same ref Size contract, and
		/// frees it in finally.
		/// </summary>
		public override bool SaveToBuffer( ref byte[] Buffer, int StartIndex, ref int Size )
		{
			bool Result = false;
			SBASN1Tree.TElASN1ConstrainedTag ConstraintTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				ConstraintTag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
				// AddField(false) adds a simple (non-constructed) child; its index is passed
				// straight to GetField.
				SBASN1Tree.TElASN1SimpleTag SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag( ConstraintTag.GetField( ConstraintTag.AddField( false ) ) );
				// IssuerName must be assigned before saving, since it is dereferenced here.
				this.FIssuerName.SaveToTag( SimpleTag );
				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag( ConstraintTag.GetField( ConstraintTag.AddField( false ) ) );
				SBASN1Tree.__Global.ASN1WriteInteger( SimpleTag, this.FSerialNumber );
				Result = ConstraintTag.SaveToBuffer( ref Buffer, StartIndex, ref Size );
			}
			finally
			{
				object TempObj = ConstraintTag;
				SBUtils.__Global.FreeAndNil( ref TempObj );
				ConstraintTag = (SBASN1Tree.TElASN1ConstrainedTag) TempObj;
			}
			return Result;
		}
		
		/// <summary>
		/// The buffer must parse as exactly one top-level constructed element, a SEQUENCE of two
		/// fields whose second is an INTEGER; each failed check throws the same error.
		/// </summary>
		public override void LoadFromBuffer( byte[] Buffer, int StartIndex, int Size )
		{
			SBASN1Tree.TElASN1ConstrainedTag ConstraintTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (  !ConstraintTag.LoadFromBuffer( Buffer, StartIndex, Size )  )
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				else
				{
					// Checking the count before GetField(0) keeps an empty parse from reaching the
					// field lookup.
					if (  1 != ConstraintTag.Count || !ConstraintTag.GetField( 0 ).IsConstrained  )
					{
						throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
					}
					else
					{
						SBASN1Tree.TElASN1ConstrainedTag SourceTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag( ConstraintTag.GetField( 0 ) );
						if (  !SourceTag.CheckType( SBASN1.__Global.SB_ASN1_SEQUENCE, true ) || 2 != SourceTag.Count || !SourceTag.GetField( 1 ).CheckType( SBASN1.__Global.SB_ASN1_INTEGER, false )  )
						{
							throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
						}
						else
						{
							// A new GeneralName is created on each load and replaces the field; if
							// LoadFromTag fails, the exception leaves it assigned but partly
							// filled.
							this.FIssuerName = new SBX509Ext.TElGeneralName();
							if (  !this.FIssuerName.LoadFromTag( SourceTag.GetField( 0 ) )  )
							{
								throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
							}
							else
							{
								// Runs only after the name loaded, so a bad name leaves
								// SerialNumber unchanged.
								this.FSerialNumber = SBASN1Tree.__Global.ASN1ReadInteger( SBASN1Tree.TElASN1CustomTag.AsSimpleTag( SourceTag.GetField( 1 ) ) );
							}
						}
					}
				}
			}
			finally
			{
				object TempObj = ConstraintTag;
				SBUtils.__Global.FreeAndNil( ref TempObj );
				ConstraintTag = (SBASN1Tree.TElASN1ConstrainedTag) TempObj;
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public SBX509Ext.TElGeneralName IssuerName
		{
			get
			{
				return GetIssuerName();
			}
			set
			{
				SetIssuerName( value );
			}
		}

		public int SerialNumber
		{
			get
			{
				return GetSerialNumber();
			}
			set
			{
				SetSerialNumber( value );
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElConfirmCertAcceptanceAttribute.MetaClass.Instance;
		}
		
		public class MetaClass : TElControlAttribute.MetaClass
		
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			
			public MetaClass() : base()
			{
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElConfirmCertAcceptanceAttribute);
				}
			}

			public override object @new()
			{
				return new TElConfirmCertAcceptanceAttribute();
			}
		}
	}
	
	/// <summary>
	/// Encodes a SEQUENCE of an INTEGER sequence number, an AlgorithmIdentifier for the hash, and a
	/// SEQUENCE of OCTET STRING anchor hashes.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPublishTrustAnchorsAttribute : TElControlAttribute
	
	{
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_TRUSTED_ANCHORS;
		}
	
		private int FSeqNumber;
		
		private int GetSeqNumber()
		{
			return this.FSeqNumber;
		}
		
		private void SetSeqNumber( int Value )
		{
			this.FSeqNumber = Value;
		}
		
		/// <summary>
		/// Null until assigned or loaded; SaveToBuffer needs it set, and Destroy frees it.
		/// </summary>
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier FHashAlgorithm;
		
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetHashAlgorithm()
		{
			return this.FHashAlgorithm;
		}
		
		private void SetHashAlgorithm( SBAlgorithmIdentifier.TElAlgorithmIdentifier Value )
		{
			this.FHashAlgorithm = Value;
		}
		
		/// <summary>
		/// Held by reference: the setter stores the caller's array, and LoadFromBuffer fills each
		/// slot with the parsed tag content.
		/// </summary>
		private byte[][] FAnchorHashes;
		
		private byte[][] GetAnchorHashes()
		{
			return this.FAnchorHashes;
		}
		
		private void SetAnchorHashes( byte[][] Value )
		{
			this.FAnchorHashes = Value;
		}
		
		public TElPublishTrustAnchorsAttribute() : base()
		{
			this.FSeqNumber = 0;
			this.FHashAlgorithm = null;
			// Starts as a zero-length array, so saving without assigning hashes produces an empty
			// inner SEQUENCE.
			SBUtils.__Global.SetLength( ref this.FAnchorHashes, 0 );
		}
		
		public override void Destroy()
		{
			if ( null != this.FHashAlgorithm )
			{
				object TempObj = this.FHashAlgorithm;
				SBUtils.__Global.FreeAndNil( ref TempObj );
				this.FHashAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier) TempObj;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Field order matters: the INTEGER first, then the algorithm identifier, then the hash
		/// SEQUENCE, matching the indexes that LoadFromBuffer checks.
		/// </summary>
		public override bool SaveToBuffer( ref byte[] Buffer, int StartIndex, ref int Size )
		{
			bool Result = false;
			SBASN1Tree.TElASN1ConstrainedTag ConstraintTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				ConstraintTag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
				SBASN1Tree.TElASN1SimpleTag SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag( ConstraintTag.GetField( ConstraintTag.AddField( false ) ) );
				SBASN1Tree.__Global.ASN1WriteInteger( SimpleTag, this.FSeqNumber );
				// AddField(true) adds a constructed child that the algorithm identifier fills with
				// its own encoding.
				SBASN1Tree.TElASN1ConstrainedTag RecipientTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag( ConstraintTag.GetField( ConstraintTag.AddField( true ) ) );
				this.FHashAlgorithm.SaveToTag( RecipientTag );
				RecipientTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag( ConstraintTag.GetField( ConstraintTag.AddField( true ) ) );
				RecipientTag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
				int i = 0;
				// The loop bound is the last index. The guard skips an empty array, and adding one
				// turns it into an exclusive end for the do-while: with 2 hashes, stop1 goes from
				// 1 to 2 and i runs over 0 and 1.
				int stop1 =  ( (this.FAnchorHashes == null) ? 0 : this.FAnchorHashes.Length )  - 1;
				if (  ( i <= stop1 )  )
				{
					stop1 = stop1 + 1;
					do
					{
						SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag( RecipientTag.GetField( RecipientTag.AddField( false ) ) );
						// Content receives a complete OCTET STRING encoding from WriteOctetString,
						// so the tag's own header is switched off to avoid wrapping it twice.
						SimpleTag.WriteHeader = false;
						SimpleTag.Content = SBASN1.__Global.WriteOctetString( this.FAnchorHashes[i] );
						i = i + 1;
					}
					while (  i != stop1 );
				}
				// The tree's SaveToBuffer supplies the result and updates Size the same way as the
				// other attributes.
				Result = ConstraintTag.SaveToBuffer( ref Buffer, StartIndex, ref Size );
			}
			finally
			{
				object TempObj = ConstraintTag;
				SBUtils.__Global.FreeAndNil( ref TempObj );
				ConstraintTag = (SBASN1Tree.TElASN1ConstrainedTag) TempObj;
			}
			return Result;
		}
		
		/// <summary>
		/// Expects one top-level SEQUENCE of exactly three fields; only field 0 (INTEGER) and field
		/// 2 (SEQUENCE) are type-checked here, and field 1 is handed to CreateFromTag.
		/// </summary>
		public override void LoadFromBuffer( byte[] Buffer, int StartIndex, int Size )
		{
			SBASN1Tree.TElASN1ConstrainedTag ConstraintTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (  !(  ConstraintTag.LoadFromBuffer( Buffer, StartIndex, Size ) && 1 == ConstraintTag.Count  )  )
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				else
				{
					SBASN1Tree.TElASN1ConstrainedTag SourceTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag( ConstraintTag.GetField( 0 ) );
					if (  !SourceTag.CheckType( SBASN1.__Global.SB_ASN1_SEQUENCE, true ) || 3 != SourceTag.Count || !SourceTag.GetField( 0 ).CheckType( SBASN1.__Global.SB_ASN1_INTEGER, false ) || !SourceTag.GetField( 2 ).CheckType( SBASN1.__Global.SB_ASN1_SEQUENCE, true )  )
					{
						throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
					}
					else
					{
						this.FSeqNumber = SBASN1Tree.__Global.ASN1ReadInteger( SBASN1Tree.TElASN1CustomTag.AsSimpleTag( SourceTag.GetField( 0 ) ) );
						// Replaces FHashAlgorithm with a new object without freeing the previous
						// one.
						this.FHashAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag( SBASN1Tree.TElASN1CustomTag.AsConstrainedTag( SourceTag.GetField( 1 ) ) );
						SBASN1Tree.TElASN1ConstrainedTag HashSequence = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag( SourceTag.GetField( 2 ) );
						// The array is sized before the loop, so a non-OCTET STRING entry throws
						// with the array already resized and only partly filled.
						SBUtils.__Global.SetLength( ref this.FAnchorHashes, HashSequence.Count );
						int i = 0;
						int stop2 =  HashSequence.Count  - 1;
						if (  ( i <= stop2 )  )
						{
							stop2 = stop2 + 1;
							do
							{
								SBASN1Tree.TElASN1SimpleTag SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag( HashSequence.GetField( i ) );
								if (  !SimpleTag.CheckType( SBASN1.__Global.SB_ASN1_OCTETSTRING, false )  )
								{
									throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
								}
								else
								{
									// Stores the tag's raw content bytes, so the hash is kept
									// without its OCTET STRING header.
									this.FAnchorHashes[i] = SimpleTag.Content;
								}
								i = i + 1;
							}
							while (  i != stop2 );
						}
					}
				}
			}
			finally
			{
				object TempObj = ConstraintTag;
				SBUtils.__Global.FreeAndNil( ref TempObj );
				ConstraintTag = (SBASN1Tree.TElASN1ConstrainedTag) TempObj;
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public int SeqNumber
		{
			get
			{
				return GetSeqNumber();
			}
			set
			{
				SetSeqNumber( value );
			}
		}

		public SBAlgorithmIdentifier.TElAlgorithmIdentifier HashAlgorithm
		{
			get
			{
				return GetHashAlgorithm();
			}
			set
			{
				SetHashAlgorithm( value );
			}
		}

		public byte[][] AnchorHashes
		{
			get
			{
				return GetAnchorHashes();
			}
			set
			{
				SetAnchorHashes( value );
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElPublishTrustAnchorsAttribute.MetaClass.Instance;
		}
		
		public class MetaClass : TElControlAttribute.MetaClass
		
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			
			public MetaClass() : base()
			{
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElPublishTrustAnchorsAttribute);
				}
			}

			public override object @new()
			{
				return new TElPublishTrustAnchorsAttribute();
			}
		}
	}
	
	/// <summary>
	/// Encodes AuthPublish as a single bare INTEGER, with no SEQUENCE around it.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElAuthenticatedDataAttribute : TElControlAttribute
	
	{
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_AUTH_DATA;
		}
	
		private int FAuthPublish;
		
		private int GetAuthPublish()
		{
			return this.FAuthPublish;
		}
		
		private void SetAuthPublish( int Value )
		{
			this.FAuthPublish = Value;
		}
		
		public TElAuthenticatedDataAttribute() : base()
		{
			this.FAuthPublish = 0;
		}
		
		/// <summary>
		/// Returns from inside try; the finally block still frees the temporary tag after
		/// SaveToBuffer's result is taken.
		/// </summary>
		public override bool SaveToBuffer( ref byte[] Buffer, int StartIndex, ref int Size )
		{
			SBASN1Tree.TElASN1SimpleTag SimpleTag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
			try
			{
				SBASN1Tree.__Global.ASN1WriteInteger( SimpleTag, this.FAuthPublish );
				return SimpleTag.SaveToBuffer( ref Buffer, StartIndex, ref Size );
			}
			finally
			{
				object TempObj = SimpleTag;
				SBUtils.__Global.FreeAndNil( ref TempObj );
				SimpleTag = (SBASN1Tree.TElASN1SimpleTag) TempObj;
			}
		}
		
		/// <summary>
		/// Loading parses into a container tag and requires exactly one top-level element, which
		/// must be an INTEGER.
		/// </summary>
		public override void LoadFromBuffer( byte[] Buffer, int StartIndex, int Size )
		{
			SBASN1Tree.TElASN1ConstrainedTag ConstraintTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (  !(  ConstraintTag.LoadFromBuffer( Buffer, StartIndex, Size ) && 1 == ConstraintTag.Count  )  )
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				else
				{
					SBASN1Tree.TElASN1SimpleTag SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag( ConstraintTag.GetField( 0 ) );
					if (  !SimpleTag.CheckType( SBASN1.__Global.SB_ASN1_INTEGER, false )  )
					{
						throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
					}
					else
					{
						// ASN1ReadInteger yields an int, so only values in that range load
						// faithfully.
						this.FAuthPublish = SBASN1Tree.__Global.ASN1ReadInteger( SimpleTag );
					}
				}
			}
			finally
			{
				object TempObj = ConstraintTag;
				SBUtils.__Global.FreeAndNil( ref TempObj );
				ConstraintTag = (SBASN1Tree.TElASN1ConstrainedTag) TempObj;
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public int AuthPublish
		{
			get
			{
				return GetAuthPublish();
			}
			set
			{
				SetAuthPublish( value );
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElAuthenticatedDataAttribute.MetaClass.Instance;
		}
		
		public class MetaClass : TElControlAttribute.MetaClass
		
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			
			public MetaClass() : base()
			{
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElAuthenticatedDataAttribute);
				}
			}

			public override object @new()
			{
				return new TElAuthenticatedDataAttribute();
			}
		}
	}
	
	/// <summary>
	/// Encodes BodyPartList as a SEQUENCE of INTEGER, one element per list entry, in order.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElBatchRequestsAttribute : TElControlAttribute
	
	{
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_BATCH_REQUESTS;
		}
	
		/// <summary>
		/// Starts as a zero-length array, which saves as an empty SEQUENCE.
		/// </summary>
		private int[] FBodyPartList;
		
		private int[] GetBodyPartList()
		{
			return this.FBodyPartList;
		}
		
		/// <summary>
		/// Stores the CloneArray result of Value rather than the caller's array.
		/// </summary>
		private void SetBodyPartList( int[] Value )
		{
			this.FBodyPartList = SBUtils.__Global.CloneArray( Value );
		}
		
		public TElBatchRequestsAttribute() : base()
		{
			SBUtils.__Global.SetLength( ref this.FBodyPartList, 0 );
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray( ref this.FBodyPartList );
			base.Destroy();
		}
		
		public override bool SaveToBuffer( ref byte[] Buffer, int StartIndex, ref int Size )
		{
			bool Result = false;
			SBASN1Tree.TElASN1ConstrainedTag ConstraintTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				ConstraintTag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
				int i = 0;
				// Uses the same last-index loop form as the trust-anchor hashes: for 3 entries,
				// stop3 goes from 2 to 3 and i runs over 0, 1 and 2; a null or empty list adds no
				// fields.
				int stop3 =  ( (this.FBodyPartList == null) ? 0 : this.FBodyPartList.Length )  - 1;
				if (  ( i <= stop3 )  )
				{
					stop3 = stop3 + 1;
					do
					{
						SBASN1Tree.TElASN1SimpleTag SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag( ConstraintTag.GetField( ConstraintTag.AddField( false ) ) );
						SBASN1Tree.__Global.ASN1WriteInteger( SimpleTag, this.FBodyPartList[i] );
						i = i + 1;
					}
					while (  i != stop3 );
				}
				Result = ConstraintTag.SaveToBuffer( ref Buffer, StartIndex, ref Size );
			}
			finally
			{
				object TempObj = ConstraintTag;
				SBUtils.__Global.FreeAndNil( ref TempObj );
				ConstraintTag = (SBASN1Tree.TElASN1ConstrainedTag) TempObj;
			}
			return Result;
		}
		
		/// <summary>
		/// Requires one top-level SEQUENCE whose every element is an INTEGER; the list length
		/// follows the element count, so an empty SEQUENCE gives an empty list.
		/// </summary>
		public override void LoadFromBuffer( byte[] Buffer, int StartIndex, int Size )
		{
			SBASN1Tree.TElASN1ConstrainedTag ConstraintTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (  !(  ConstraintTag.LoadFromBuffer( Buffer, StartIndex, Size ) && 1 == ConstraintTag.Count  )  )
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				else
				{
					SBASN1Tree.TElASN1ConstrainedTag SourceTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag( ConstraintTag.GetField( 0 ) );
					if (  !SourceTag.CheckType( SBASN1.__Global.SB_ASN1_SEQUENCE, true )  )
					{
						throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
					}
					else
					{
						// The array is resized before any element is checked, so a non-INTEGER
						// element throws with the list already resized and only partly filled.
						SBUtils.__Global.SetLength( ref this.FBodyPartList, SourceTag.Count );
						int i = 0;
						int stop4 =  SourceTag.Count  - 1;
						if (  ( i <= stop4 )  )
						{
							stop4 = stop4 + 1;
							do
							{
								SBASN1Tree.TElASN1SimpleTag SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag( SourceTag.GetField( i ) );
								if (  !SimpleTag.CheckType( SBASN1.__Global.SB_ASN1_INTEGER, false )  )
								{
									throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
								}
								else
								{
									this.FBodyPartList[i] = SBASN1Tree.__Global.ASN1ReadInteger( SimpleTag );
								}
								i = i + 1;
							}
							while (  i != stop4 );
						}
					}
				}
			}
			finally
			{
				object TempObj = ConstraintTag;
				SBUtils.__Global.FreeAndNil( ref TempObj );
				ConstraintTag = (SBASN1Tree.TElASN1ConstrainedTag) TempObj;
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public int[] BodyPartList
		{
			get
			{
				return GetBodyPartList();
			}
			set
			{
				SetBodyPartList( value );
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElBatchRequestsAttribute.MetaClass.Instance;
		}
		
		public class MetaClass : TElControlAttribute.MetaClass
		
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			
			public MetaClass() : base()
			{
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElBatchRequestsAttribute);
				}
			}

			public override object @new()
			{
				return new TElBatchRequestsAttribute();
			}
		}
	}
}
