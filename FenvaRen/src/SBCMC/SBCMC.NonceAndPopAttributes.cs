/*
 * Defines control attribute types on TElControlAttribute, each tied to an OID from SBConstants,
 * that turn one value into ASN.1 DER bytes and back. SaveToBuffer encodes the fields into a caller
 * buffer starting at StartIndex, and LoadFromBuffer parses a byte range back into the fields,
 * throwing EElCertificateRequestError when the layout does not match. Four types hold a single
 * octet string or integer. The two proof-of-possession types hold a SEQUENCE of nested objects,
 * which they pass to FreeAndNil in Destroy. A nested MetaClass singleton per type reports the
 * concrete type and builds a default instance, so code holding only the base metaclass can create
 * the matching attribute.
 */
using System;


namespace SBCMC
{
	/// <summary>
	/// Attribute whose value is one opaque byte array, encoded as a single OCTET STRING with no
	/// surrounding SEQUENCE.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDataReturnAttribute : TElControlAttribute
	{
		
		/// <summary>
		/// Starts as an empty array, so SaveToBuffer always has something to encode even before the
		/// property is set.
		/// </summary>
		private byte[] FDataReturn;
		
		/// <summary>
		/// The OID is what ties this class to its attribute type; the public OID property below
		/// only exposes this value.
		/// </summary>
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_DATA_RETURN;
		}
		
		private byte[] GetDataReturn()
		{
			return FDataReturn;
		}
		
		/// <summary>
		/// The incoming array is cloned, so later changes to the caller's array do not alter the
		/// stored value.
		/// </summary>
		private void SetDataReturn(byte[] Value)
		{
			FDataReturn = (byte[])(SBUtils.__Global.CloneArray(Value));
		}
		
		public TElDataReturnAttribute() : base()
		{
			FDataReturn = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// The byte array is released before the base Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FDataReturn);
			base.Destroy();
		}
		
		/// <summary>
		/// Example: a 3-byte value encodes as tag 04, length 03 and the three bytes, 5 bytes in
		/// all. With Size 4 the call returns false and sets Size to 5; with Size 8 it copies 5
		/// bytes and sets Size to 5.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] tmpBuf = (byte[])(null);
			bool Result;
			try
			{
				tmpBuf = SBASN1.__Global.WriteOctetString(FDataReturn);
				if ((tmpBuf != null ? ((System.Array)tmpBuf).Length : 0) > Size)
				{
					Size = tmpBuf != null ? ((System.Array)tmpBuf).Length : 0;
					Result = false;
				}
				else
				{
					Size = tmpBuf != null ? ((System.Array)tmpBuf).Length : 0;
					Result = true;
					// Size bytes of Buffer are written, starting at StartIndex. When the encoding is
					// larger than the incoming Size, nothing is copied, Size is set to the length
					// needed and false is returned, so a caller can allocate and call again.
					SBUtils.__Global.SBMove(tmpBuf, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
				// The temporary encoding is released on both the success and the too-small path,
				// and also if encoding throws.
				SBUtils.__Global.ReleaseArray(ref tmpBuf);
			}
			return Result;
		}
		
		/// <summary>
		/// Only the Size bytes from StartIndex are copied out first, so the reader sees this
		/// attribute's bytes and nothing after them.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			int tag = 0;
			byte[] content = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref tag);
			// Tag 4 is the ASN.1 OCTET STRING tag. An empty octet string is rejected as well as
			// any other tag, so a loaded value always has at least one byte.
			if (((content != null ? ((System.Array)content).Length : 0) == 0) || (tag != 4))
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			FDataReturn = (byte[])(content);
		}
		
		/// <summary>
		/// Returns the shared singleton of this class's own MetaClass rather than the base one, so
		/// callers can recover the concrete type from any instance.
		/// </summary>
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElDataReturnAttribute.MetaClass.fInstance;
		}
		
		/// <summary>
		/// Declared with new so it hides the base nested MetaClass. The static fInstance is created
		/// once by the static constructor and shared by every instance.
		/// </summary>
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			
			internal static readonly TElDataReturnAttribute.MetaClass fInstance;
			
			public static TElDataReturnAttribute.MetaClass Instance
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
					return typeof(TElDataReturnAttribute);
				}
			}
			
			/// <summary>
			/// Builds a fresh attribute in its default state, with an empty value, through the
			/// public parameterless constructor.
			/// </summary>
			public override System.Object @new()
			{
				return new TElDataReturnAttribute();
			}
			
			static MetaClass()
			{
				fInstance = new TElDataReturnAttribute.MetaClass();
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		
		public byte[] DataReturn
		{
			get
			{
				return GetDataReturn();
			}
			
			set
			{
				SetDataReturn(value);
			}
		}
	}

	/// <summary>
	/// Attribute whose value is a single ASN.1 INTEGER, the transaction id, which defaults to 0.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElTransactionIdentifierAttribute : TElControlAttribute
	{
		
		private int FTransactionId;
		
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_TRANSACTION_ID;
		}
		
		private int GetTransactionId()
		{
			return FTransactionId;
		}
		
		private void SetTransactionId(int Value)
		{
			FTransactionId = Value;
		}
		
		public TElTransactionIdentifierAttribute() : base()
		{
			FTransactionId = 0;
		}
		
		/// <summary>
		/// The integer is written into a temporary simple tag. That tag's own SaveToBuffer receives
		/// Buffer, StartIndex and Size, so it decides the size outcome and the return value.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			SBASN1Tree.TElASN1SimpleTag tag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
			try
			{
				SBASN1Tree.__Global.ASN1WriteInteger(tag, FTransactionId);
				return tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tagObj = tag;
				// The temporary tag is passed to FreeAndNil in finally, even when writing throws.
				SBUtils.__Global.FreeAndNil(ref tagObj);
			}
		}
		
		/// <summary>
		/// The range is parsed as a list of top-level elements. It must hold exactly one element,
		/// and that element must be an INTEGER (tag 2).
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// A parse failure and an element count other than one both end in the same
				// exception, so callers cannot tell them apart.
				if ((tag.LoadFromBuffer(Buffer, StartIndex, Size) == false) || (tag.Count != 1))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				SBASN1Tree.TElASN1SimpleTag istag = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(0);
				if (istag.CheckType(2, false) == false)
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				// The field is set only after both checks pass, so a rejected input leaves the
				// previous id in place.
				FTransactionId = SBASN1Tree.__Global.ASN1ReadInteger(istag);
			}
			finally
			{
				object tagObj = tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
			}
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElTransactionIdentifierAttribute.MetaClass.fInstance;
		}
		
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			
			internal static readonly TElTransactionIdentifierAttribute.MetaClass fInstance;
			
			public static TElTransactionIdentifierAttribute.MetaClass Instance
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
					return typeof(TElTransactionIdentifierAttribute);
				}
			}
			
			public override System.Object @new()
			{
				return new TElTransactionIdentifierAttribute();
			}
			
			static MetaClass()
			{
				fInstance = new TElTransactionIdentifierAttribute.MetaClass();
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		
		public int TransactionId
		{
			get
			{
				return GetTransactionId();
			}
			
			set
			{
				SetTransactionId(value);
			}
		}
	}

	/// <summary>
	/// Attribute carrying the sender's nonce as one OCTET STRING. Save and load follow the same
	/// steps as the data-return attribute, under the sender-nonce OID.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElSenderNonceAttribute : TElControlAttribute
	{
		
		private byte[] FNonce;
		
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_SENDER_NONCE;
		}
		
		private byte[] GetNonce()
		{
			return FNonce;
		}
		
		/// <summary>
		/// The nonce is cloned on assignment, so the caller may reuse or clear its own array
		/// afterwards.
		/// </summary>
		private void SetNonce(byte[] Value)
		{
			FNonce = (byte[])(SBUtils.__Global.CloneArray(Value));
		}
		
		public TElSenderNonceAttribute() : base()
		{
			FNonce = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FNonce);
			base.Destroy();
		}
		
		/// <summary>
		/// Same size negotiation as in the data-return attribute: if Size is too small, Size is set
		/// to the encoded length and nothing is copied.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] tmpBuf = (byte[])(null);
			bool Result;
			try
			{
				tmpBuf = SBASN1.__Global.WriteOctetString(FNonce);
				if ((tmpBuf != null ? ((System.Array)tmpBuf).Length : 0) > Size)
				{
					Size = tmpBuf != null ? ((System.Array)tmpBuf).Length : 0;
					Result = false;
				}
				else
				{
					Size = tmpBuf != null ? ((System.Array)tmpBuf).Length : 0;
					Result = true;
					SBUtils.__Global.SBMove(tmpBuf, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmpBuf);
			}
			return Result;
		}
		
		/// <summary>
		/// The range must decode to a non-empty OCTET STRING (tag 4), or the call throws and FNonce
		/// keeps its earlier value.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			int tag = 0;
			byte[] content = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref tag);
			if (((content != null ? ((System.Array)content).Length : 0) == 0) || (tag != 4))
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			FNonce = (byte[])(content);
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElSenderNonceAttribute.MetaClass.fInstance;
		}
		
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			
			internal static readonly TElSenderNonceAttribute.MetaClass fInstance;
			
			public static TElSenderNonceAttribute.MetaClass Instance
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
					return typeof(TElSenderNonceAttribute);
				}
			}
			
			public override System.Object @new()
			{
				return new TElSenderNonceAttribute();
			}
			
			static MetaClass()
			{
				fInstance = new TElSenderNonceAttribute.MetaClass();
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		
		public byte[] Nonce
		{
			get
			{
				return GetNonce();
			}
			
			set
			{
				SetNonce(value);
			}
		}
	}

	/// <summary>
	/// Counterpart of the sender-nonce attribute under the recipient-nonce OID, with the same
	/// encoding and the same checks on load.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElRecipientNonceAttribute : TElControlAttribute
	{
		
		private byte[] FNonce;
		
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_RECIPIENT_NONCE;
		}
		
		private byte[] GetNonce()
		{
			return FNonce;
		}
		
		private void SetNonce(byte[] Value)
		{
			FNonce = (byte[])(SBUtils.__Global.CloneArray(Value));
		}
		
		public TElRecipientNonceAttribute() : base()
		{
			FNonce = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FNonce);
			base.Destroy();
		}
		
		/// <summary>
		/// The octet string encoding is built in full before the length check, so a too-small call
		/// still pays for the encoding.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] tmpBuf = (byte[])(null);
			bool Result;
			try
			{
				tmpBuf = SBASN1.__Global.WriteOctetString(FNonce);
				if ((tmpBuf != null ? ((System.Array)tmpBuf).Length : 0) > Size)
				{
					Size = tmpBuf != null ? ((System.Array)tmpBuf).Length : 0;
					Result = false;
				}
				else
				{
					Size = tmpBuf != null ? ((System.Array)tmpBuf).Length : 0;
					Result = true;
					SBUtils.__Global.SBMove(tmpBuf, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmpBuf);
			}
			return Result;
		}
		
		/// <summary>
		/// Empty content or a tag other than 4 throws before FNonce is touched.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			int tag = 0;
			byte[] content = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref tag);
			if (((content != null ? ((System.Array)content).Length : 0) == 0) || (tag != 4))
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			FNonce = (byte[])(content);
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElRecipientNonceAttribute.MetaClass.fInstance;
		}
		
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			
			internal static readonly TElRecipientNonceAttribute.MetaClass fInstance;
			
			public static TElRecipientNonceAttribute.MetaClass Instance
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
					return typeof(TElRecipientNonceAttribute);
				}
			}
			
			public override System.Object @new()
			{
				return new TElRecipientNonceAttribute();
			}
			
			static MetaClass()
			{
				fInstance = new TElRecipientNonceAttribute.MetaClass();
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		
		public byte[] Nonce
		{
			get
			{
				return GetNonce();
			}
			
			set
			{
				SetNonce(value);
			}
		}
	}

	/// <summary>
	/// Attribute holding a SEQUENCE of five parts in fixed order: tagged request, content info, POP
	/// algorithm id, witness algorithm id and witness octet string.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElEncryptedPopAttribute : TElControlAttribute
	{
		
		/// <summary>
		/// The four object fields start as null. SaveToBuffer calls SaveToTag on each of them, so
		/// all four must be set before saving or a NullReferenceException results.
		/// </summary>
		private TElTaggedRequest FRequest;
		
		private TElContentInfo FCMS;
		
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier FPOPAlgID;
		
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier FWitnessAlgID;
		
		private byte[] FWitness;
		
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_ENCRYPTED_POP;
		}
		
		private TElTaggedRequest GetRequest()
		{
			return FRequest;
		}
		
		/// <summary>
		/// The object setters store the reference as given, with no copy. Destroy later passes
		/// these objects to FreeAndNil, so the attribute takes ownership of anything assigned here.
		/// </summary>
		private void SetRequest(TElTaggedRequest Value)
		{
			FRequest = Value;
		}
		
		private TElContentInfo GetCMS()
		{
			return FCMS;
		}
		
		private void SetCMS(TElContentInfo Value)
		{
			FCMS = Value;
		}
		
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetPOPAlgID()
		{
			return FPOPAlgID;
		}
		
		private void SetPOPAlgID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
		{
			FPOPAlgID = Value;
		}
		
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetWitnessAlgID()
		{
			return FWitnessAlgID;
		}
		
		private void SetWitnessAlgID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
		{
			FWitnessAlgID = Value;
		}
		
		private byte[] GetWitness()
		{
			return FWitness;
		}
		
		/// <summary>
		/// Unlike the object fields, the witness bytes are cloned on assignment.
		/// </summary>
		private void SetWitness(byte[] Value)
		{
			FWitness = (byte[])(SBUtils.__Global.CloneArray(Value));
		}
		
		public TElEncryptedPopAttribute() : base()
		{
			FRequest = (TElTaggedRequest)(null);
			FCMS = (TElContentInfo)(null);
			FPOPAlgID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)(null);
			FWitnessAlgID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)(null);
			FWitness = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Each owned object is passed to FreeAndNil only when present, and the field is then set
		/// to null, so a second Destroy finds nothing left to release.
		/// </summary>
		public override void Destroy()
		{
			object obj;
			if (FRequest != null)
			{
				obj = FRequest;
				SBUtils.__Global.FreeAndNil(ref obj);
				FRequest = null;
			}
			if (FCMS != null)
			{
				obj = FCMS;
				SBUtils.__Global.FreeAndNil(ref obj);
				FCMS = null;
			}
			if (FPOPAlgID != null)
			{
				obj = FPOPAlgID;
				SBUtils.__Global.FreeAndNil(ref obj);
				FPOPAlgID = null;
			}
			if (FWitnessAlgID != null)
			{
				obj = FWitnessAlgID;
				SBUtils.__Global.FreeAndNil(ref obj);
				FWitnessAlgID = null;
			}
			base.Destroy();
		}
		
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Tag id 48 (0x30) is the constructed SEQUENCE tag. The order of the five AddField
				// calls fixes the field order that LoadFromBuffer expects by index.
				tag.TagId = 48;
				SBASN1Tree.TElASN1ConstrainedTag requestTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				FRequest.SaveToTag(requestTag);
				SBASN1Tree.TElASN1ConstrainedTag CMSTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				FCMS.SaveToTag(CMSTag);
				SBASN1Tree.TElASN1ConstrainedTag POPTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				FPOPAlgID.SaveToTag(POPTag);
				SBASN1Tree.TElASN1ConstrainedTag WitnessAlgIDTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				FWitnessAlgID.SaveToTag(WitnessAlgIDTag);
				// The witness is added as a simple tag with WriteHeader off, and its Content is
				// set to a complete OCTET STRING encoding, so the header and length come from
				// WriteOctetString instead of being written twice.
				SBASN1Tree.TElASN1SimpleTag WitnessTag = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(tag.AddField(false));
				WitnessTag.WriteHeader = false;
				WitnessTag.Content = (byte[])(SBASN1.__Global.WriteOctetString(FWitness));
				return tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tagObj = tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
			}
		}
		
		/// <summary>
		/// The outer parse must yield exactly one constructed element, the SEQUENCE. Its five
		/// children are then read by position.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if ((tag.LoadFromBuffer(Buffer, StartIndex, Size) == false) || ((tag.Count != 1) || (tag.GetField(0).IsConstrained == false)))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				SBASN1Tree.TElASN1ConstrainedTag dtag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0);
				// Children 2 and 3 must be SEQUENCEs (algorithm identifiers) and child 4 an OCTET
				// STRING. Children 0 and 1 are not type-checked here and are cast straight to
				// constructed tags.
				if ((dtag.Count != 5) || ((dtag.GetField(2).CheckType(48, true) == false) || ((dtag.GetField(3).CheckType(48, true) == false) || (dtag.GetField(4).CheckType(4, false) == false))))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				SBASN1Tree.TElASN1ConstrainedTag itag = (SBASN1Tree.TElASN1ConstrainedTag)dtag.GetField(0);
				// New request and content-info objects are created and loaded from their child
				// tags, in the same order that SaveToBuffer wrote them.
				FRequest = new TElTaggedRequest();
				FRequest.LoadFromTag(itag);
				itag = (SBASN1Tree.TElASN1ConstrainedTag)dtag.GetField(1);
				FCMS = new TElContentInfo();
				FCMS.LoadFromTag(itag);
				itag = (SBASN1Tree.TElASN1ConstrainedTag)dtag.GetField(2);
				// CreateFromTag builds the algorithm identifier objects, which then belong to this
				// attribute and are released in Destroy.
				FPOPAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(itag);
				itag = (SBASN1Tree.TElASN1ConstrainedTag)dtag.GetField(3);
				FWitnessAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(itag);
				SBASN1Tree.TElASN1SimpleTag wtag = (SBASN1Tree.TElASN1SimpleTag)dtag.GetField(4);
				FWitness = wtag.Content;
			}
			finally
			{
				object tagObj = tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
			}
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElEncryptedPopAttribute.MetaClass.fInstance;
		}
		
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			
			internal static readonly TElEncryptedPopAttribute.MetaClass fInstance;
			
			public static TElEncryptedPopAttribute.MetaClass Instance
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
					return typeof(TElEncryptedPopAttribute);
				}
			}
			
			public override System.Object @new()
			{
				return new TElEncryptedPopAttribute();
			}
			
			static MetaClass()
			{
				fInstance = new TElEncryptedPopAttribute.MetaClass();
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		
		public TElTaggedRequest Request
		{
			get
			{
				return GetRequest();
			}
			
			set
			{
				SetRequest(value);
			}
		}
		
		public TElContentInfo CMS
		{
			get
			{
				return GetCMS();
			}
			
			set
			{
				SetCMS(value);
			}
		}
		
		public SBAlgorithmIdentifier.TElAlgorithmIdentifier POPAlgID
		{
			get
			{
				return GetPOPAlgID();
			}
			
			set
			{
				SetPOPAlgID(value);
			}
		}
		
		public SBAlgorithmIdentifier.TElAlgorithmIdentifier WitnessAlgID
		{
			get
			{
				return GetWitnessAlgID();
			}
			
			set
			{
				SetWitnessAlgID(value);
			}
		}
		
		public byte[] Witness
		{
			get
			{
				return GetWitness();
			}
			
			set
			{
				SetWitness(value);
			}
		}
	}

	/// <summary>
	/// Attribute holding a SEQUENCE of three parts: an INTEGER body part id, a POP algorithm
	/// identifier and the POP value as an OCTET STRING.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDecryptedPopAttribute : TElControlAttribute
	{
		
		private int FBodyPartId;
		
		/// <summary>
		/// Null until set or loaded. SaveToBuffer calls SaveToTag on it, so it must be assigned
		/// before saving.
		/// </summary>
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier FPOPAlgID;
		
		private byte[] FPOP;
		
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_DECRYPTED_POP;
		}
		
		private int GetBodyPartId()
		{
			return FBodyPartId;
		}
		
		private void SetBodyPartId(int Value)
		{
			FBodyPartId = Value;
		}
		
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetPOPAlgID()
		{
			return FPOPAlgID;
		}
		
		private void SetPOPAlgID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
		{
			FPOPAlgID = Value;
		}
		
		private byte[] GetPOP()
		{
			return FPOP;
		}
		
		private void SetPOP(byte[] Value)
		{
			FPOP = (byte[])(SBUtils.__Global.CloneArray(Value));
		}
		
		public TElDecryptedPopAttribute() : base()
		{
			FBodyPartId = 0;
			FPOPAlgID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)(null);
			FPOP = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Only the algorithm identifier is passed to FreeAndNil, and the field is then set to
		/// null. The body part id and the POP bytes hold no objects.
		/// </summary>
		public override void Destroy()
		{
			if (FPOPAlgID != null)
			{
				object obj = FPOPAlgID;
				SBUtils.__Global.FreeAndNil(ref obj);
				FPOPAlgID = null;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// The children are written in a fixed order, integer then algorithm id then octet string,
		/// and LoadFromBuffer reads them back by the same indexes.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				tag.TagId = 48;
				SBASN1Tree.TElASN1SimpleTag istag = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(tag.AddField(false));
				SBASN1Tree.__Global.ASN1WriteInteger(istag, FBodyPartId);
				SBASN1Tree.TElASN1ConstrainedTag POPTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				FPOPAlgID.SaveToTag(POPTag);
				// As with the witness in the encrypted-POP attribute, the header is turned off
				// because Content already holds a full OCTET STRING encoding.
				istag = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(tag.AddField(false));
				istag.WriteHeader = false;
				istag.Content = (byte[])(SBASN1.__Global.WriteOctetString(FPOP));
				return tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tagObj = tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
			}
		}
		
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// The parsed range must contain a single constructed element; anything else,
				// including a failed parse, throws.
				if ((tag.LoadFromBuffer(Buffer, StartIndex, Size) == false) || ((tag.Count != 1) || (tag.GetField(0).IsConstrained == false)))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				SBASN1Tree.TElASN1ConstrainedTag dtag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0);
				// The element needs exactly three children: child 0 must be an INTEGER (tag 2) and
				// child 2 an OCTET STRING (tag 4). Child 1 is cast to a constructed tag without a
				// type check.
				if ((dtag.Count != 3) || ((dtag.GetField(0).CheckType(2, false) == false) || (dtag.GetField(2).CheckType(4, false) == false)))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				SBASN1Tree.TElASN1SimpleTag stag = (SBASN1Tree.TElASN1SimpleTag)dtag.GetField(0);
				FBodyPartId = SBASN1Tree.__Global.ASN1ReadInteger(stag);
				SBASN1Tree.TElASN1ConstrainedTag itag = (SBASN1Tree.TElASN1ConstrainedTag)dtag.GetField(1);
				// The identifier created here is owned by the attribute and released in Destroy.
				FPOPAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(itag);
				stag = (SBASN1Tree.TElASN1SimpleTag)dtag.GetField(2);
				FPOP = stag.Content;
			}
			finally
			{
				object tagObj = tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
			}
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElDecryptedPopAttribute.MetaClass.fInstance;
		}
		
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			
			internal static readonly TElDecryptedPopAttribute.MetaClass fInstance;
			
			public static TElDecryptedPopAttribute.MetaClass Instance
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
					return typeof(TElDecryptedPopAttribute);
				}
			}
			
			public override System.Object @new()
			{
				return new TElDecryptedPopAttribute();
			}
			
			static MetaClass()
			{
				fInstance = new TElDecryptedPopAttribute.MetaClass();
			}
		}
		
		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		
		public int BodyPartId
		{
			get
			{
				return GetBodyPartId();
			}
			
			set
			{
				SetBodyPartId(value);
			}
		}
		
		/// <summary>
		/// The setter stores the reference without copying, and Destroy passes it to FreeAndNil, so
		/// an assigned identifier should not be released elsewhere.
		/// </summary>
		public SBAlgorithmIdentifier.TElAlgorithmIdentifier POPAlgID
		{
			get
			{
				return GetPOPAlgID();
			}
			
			set
			{
				SetPOPAlgID(value);
			}
		}
		
		public byte[] POP
		{
			get
			{
				return GetPOP();
			}
			
			set
			{
				SetPOP(value);
			}
		}
	}
}
