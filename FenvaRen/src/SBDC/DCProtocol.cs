/*
 * Defines a family of protocol messages that turn into a TElDCNode tree and, through a
 * TElDCEncoding, into a stream. TElDCBaseMessage writes and reads the shared fields: type string,
 * random ID, name, parameter list and an optional nested original message. It then calls the
 * virtual CustomSaveToNode/CustomLoadFromNode hooks, which each subclass overrides for its own
 * fields. Each class pairs with a nested MetaClass singleton that gives its type string and can
 * construct instances, and GetMetaClass is overridden in every subclass so serialization uses the
 * runtime type's string. Loading checks that the stored type string matches the receiving object,
 * and Assign refuses sources of another type.
 */
using System;
using System.IO;
using SBUtils;

using SBDCEnc;
using SBRDN;
using SBCustomCertStorage;
using SBX509;


namespace SBDC
{
	#region TElDCBaseMessage

	/// <summary>
	/// Root of the message hierarchy. It owns FPars and FOriginalMessage and frees both in Destroy;
	/// subclasses add fields, extend the save/load hooks, Assign and Clone, and supply their own
	/// MetaClass.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDCBaseMessage : TSBDisposableBase
	{
		/// <summary>
		/// Message ID. InitializeMessage sets a fresh random value, Assign copies it verbatim, and
		/// LoadFromNode overwrites it.
		/// </summary>
		protected string FID;
		/// <summary>
		/// Parameter list, saved as child items named Par. It is created in InitializeMessage,
		/// filled in place by Assign and load, and freed in Destroy.
		/// </summary>
		protected TElRelativeDistinguishedName FPars;
		protected string FName;
		/// <summary>
		/// Nested copy of the message this one relates to. The constructor, Assign and LoadFromNode
		/// each store a new object rather than the caller's instance, which is why Destroy may free
		/// it.
		/// </summary>
		protected TElDCBaseMessage FOriginalMessage;

		/// <summary>
		/// Fills FID from 16 random bytes turned into a string by BinaryToString, the same
		/// conversion the subclasses use for their binary fields.
		/// </summary>
		protected void GenerateID()
		{
			byte[] buf = null;
			SBUtils.__Global.SetLength(ref buf, 16);
			SBRandom.__Global.SBRndGenerate(buf, 0, buf == null ? 0 : buf.Length);
			FID = SBUtils.__Global.BinaryToString(buf);
		}

		/// <summary>
		/// Static counterpart of GetMetaClass().GetMessageTypeID(). Each subclass hides it with a
		/// version bound to its own MetaClass, so a call through a class name gives that class's
		/// string; code holding a base reference should use GetMetaClass instead.
		/// </summary>
		protected internal static string GetMessageTypeID()
		{
			return MetaClass.fInstance.GetMessageTypeID();
		}

		/// <summary>
		/// Hook called last in SaveToNode, after the base fields are written, so subclass entries
		/// are appended to the same node.
		/// </summary>
		protected virtual void CustomSaveToNode(TElDCNode Node)

		{
		}

		/// <summary>
		/// Hook called last in LoadFromNode, once the base fields and any original message have
		/// been read.
		/// </summary>
		protected virtual void CustomLoadFromNode(TElDCNode Node)
		{
		}

		#region Construction & Destruction

		/// <summary>
		/// InitializeMessage is virtual and runs inside this base constructor, so an override such
		/// as the one in TElDCOperationResponseMessage executes before the subclass constructor
		/// body.
		/// </summary>
		public TElDCBaseMessage()
			: base()
		{
			this.InitializeMessage();
		}

		/// <summary>
		/// OrigMessage must not be null because it is cloned at once. The clone is kept, not the
		/// argument, so the caller still owns its instance.
		/// </summary>
		public TElDCBaseMessage(TElDCBaseMessage OrigMessage)
			: base()
		{
			this.InitializeMessage();
			this.FOriginalMessage = ((TElDCBaseMessage)OrigMessage.Clone());
		}

		/// <summary>
		/// FreeAndNil takes a ref object, so each field goes through a temporary and is cast back,
		/// leaving the field null afterwards.
		/// </summary>
		public override void Destroy()
		{
			object tempObject0 = this.FPars;
			SBUtils.__Global.FreeAndNil(ref tempObject0);
			this.FPars = ((TElRelativeDistinguishedName)tempObject0);
			object tempObject1 = this.FOriginalMessage;
			SBUtils.__Global.FreeAndNil(ref tempObject1);
			this.FOriginalMessage = ((TElDCBaseMessage)tempObject1);
			base.Destroy();
		}
		#endregion

		#region Common methods

		/// <summary>
		/// Deep copy of the base fields. The ID is copied unchanged, so the copy carries the same
		/// ID; Clone(true) gives a new one. FPars is filled in place and must already exist on both
		/// objects. The original message is cloned again rather than shared.
		/// </summary>
		public virtual void Assign(TElDCBaseMessage Source)
		{
			this.FID = Source.FID;
			this.FPars.Assign(Source.FPars);
			this.FName = Source.FName;
			if (Source.FOriginalMessage != null)
			{
				this.FOriginalMessage = ((TElDCBaseMessage)Source.FOriginalMessage.Clone());
			}
			else
			{
				this.FOriginalMessage = null;
			}
		}

		/// <summary>
		/// Sets defaults for a new message: empty name, new empty parameter list and a random ID.
		/// An override must call this first, as TElDCOperationResponseMessage does.
		/// </summary>
		public virtual void InitializeMessage()
		{
			this.FName = SBStrUtils.__Global.EmptyString;
			this.FPars = new TElRelativeDistinguishedName();
			this.GenerateID();
			this.FOriginalMessage = null;
		}

		/// <summary>
		/// Builds a plain TElDCBaseMessage. Each subclass overrides this to construct its own type
		/// before Assign, so the copy keeps the runtime type and the extra fields; Clone(bool)
		/// depends on that.
		/// </summary>
		public virtual TElDCBaseMessage Clone()
		{
			TElDCBaseMessage result;
			TElDCBaseMessage res = new TElDCBaseMessage();
			res.Assign(this);
			result = res;
			return result;
		}

		/// <summary>
		/// With RegenerateID true, the copy gets a new random ID, so it can be sent as a separate
		/// message.
		/// </summary>
		public TElDCBaseMessage Clone(bool RegenerateID)
		{
			TElDCBaseMessage result;
			// The virtual Clone keeps the runtime type but copies the old ID; GenerateID then
			// replaces it.
			TElDCBaseMessage res = this.Clone();
			if (RegenerateID)
			{
				res.GenerateID();
			}
			result = res;
			return result;
		}

		/// <summary>
		/// Writes entries in a fixed order: the runtime class's type string, then ID, name and
		/// parameters. Next comes an OriginalMessage child, written only when a nested message
		/// exists, and last the subclass fields via CustomSaveToNode.
		/// </summary>
		public void SaveToNode(TElDCNode Node)
		{
			Node.AddNode("MessageType", this.GetMetaClass().GetMessageTypeID());
			Node.AddNode("MessageID", this.FID);
			Node.AddNode("Name", this.FName);
			Node.AddNode("Pars", this.FPars, "Par");
			if (this.FOriginalMessage != null)
			{
				// AddNode returns the index of the new child, which the nested message then fills
				// through its own SaveToNode, recursively.
				int n = Node.AddNode("OriginalMessage", "");
				this.FOriginalMessage.SaveToNode(Node[n]);
			}
			this.CustomSaveToNode(Node);
		}

		/// <summary>
		/// Loads into an existing object of the right class. The caller must pick that class
		/// beforehand, for example through TElDCMessageFactory, because a stored type string other
		/// than this object's makes the method throw.
		/// </summary>
		public void LoadFromNode(TElDCNode Node)
		{
			string msgType = Node.ReadString("MessageType", "", true);
			if (msgType != this.GetMetaClass().GetMessageTypeID())
			{
				throw new EElDCMessageError("Unsupported message type");
			}
			this.FID = Node.ReadString("MessageID", "", false);
			this.FName = Node.ReadString("Name", "", false);
			// Cleared first so the stored parameters replace, rather than add to, any already
			// present.
			this.FPars.Clear();
			Node.ReadRDN("Pars", this.FPars, false);
			// The existing original message is freed before the scan, so a node without an
			// OriginalMessage child leaves the property null.
			object tempObject0 = this.FOriginalMessage;
			SBUtils.__Global.FreeAndNil(ref tempObject0);
			this.FOriginalMessage = ((TElDCBaseMessage)tempObject0);

			// Walks children j = 0 .. NodeCount-1, with the bound moved one past the end for the
			// do-while. With no children the loop is skipped. For example, NodeCount 3 gives i =
			// 3, and j takes 0, 1 and 2.
			int i = Node.NodeCount - 1;
			int j = 0;
			if (j <= i)
			{
				i++;
				do
				{
					// The comparison is in lower case, so the child matches regardless of case.
					// The break below means only the first match is used.
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node[j].Name), "originalmessage") == 0)
					{
						// The nested message may be of any class, so the factory is handed the
						// child node and returns the message. The factory is freed in finally even
						// when CreateInstance throws.
						TElDCMessageFactory fct = new TElDCMessageFactory();
						try
						{
							this.FOriginalMessage = fct.CreateInstance(Node[j]);
						}
						finally
						{
							tempObject0 = fct;
							SBUtils.__Global.FreeAndNil(ref tempObject0);
							fct = ((TElDCMessageFactory)tempObject0);
						}

						
						break;
					}
					j++;
				}
				while (j != i);
			}
			this.CustomLoadFromNode(Node);
		}

		/// <summary>
		/// Builds a temporary node tree and names its root only when RootNodeName is non-empty. It
		/// serializes the message into the tree and hands it to the encoding; the tree is freed in
		/// finally on every path.
		/// </summary>
		public void SaveToStream(Stream Stream, TElDCEncoding Encoding, string RootNodeName)
		{
			TElDCNode n = new TElDCNode();
			try
			{
				if (RootNodeName != null && RootNodeName.Length > 0)
				{
					n.Name = RootNodeName;
				}
				this.SaveToNode(n);
				// A null Encoding falls back to the default one. If there is none,
				// EElDCMessageError is raised, after the tree has already been built.
				if (Encoding == null)
				{
					Encoding = SBDCEnc.__Global.GetDefaultDCEncoding();
				}
				if (Encoding == null)
				{
					throw new EElDCMessageError("Encoding object not found");
				}
				Encoding.Encode(n, Stream);
			}
			finally
			{
				object tempObject0 = n;
				SBUtils.__Global.FreeAndNil(ref tempObject0);
				n = ((TElDCNode)tempObject0);
			}
		}

		/// <summary>
		/// Reverse of SaveToStream. The encoding decodes the stream into a temporary tree, with
		/// Count passed to Decode unchanged, then LoadFromNode fills this object and fails if the
		/// stored type differs.
		/// </summary>
		public void LoadFromStream(Stream Stream, TElDCEncoding Encoding, int Count = 0)
		{
			TElDCNode n = new TElDCNode();
			try
			{
				if (Encoding == null)
				{
					Encoding = SBDCEnc.__Global.GetDefaultDCEncoding();
				}
				if (Encoding == null)
				{
					throw new EElDCMessageError("Encoding object not found");
				}
				Encoding.Decode(n, Stream, Count);
				this.LoadFromNode(n);
			}
			finally
			{
				object tempObject0 = n;
				SBUtils.__Global.FreeAndNil(ref tempObject0);
				n = ((TElDCNode)tempObject0);
			}
		}
		#endregion

		#region Public properties

		public string ID
		{
			get
			{
				return this.FID;
			}
			set
			{
				this.FID = value;
			}
		}

		public string Name
		{
			get
			{
				return this.FName;
			}
			set
			{
				this.FName = value;
			}
		}

		/// <summary>
		/// Read-only. The returned object belongs to the message and is freed by Destroy, so
		/// callers edit it in place and must not free it.
		/// </summary>
		public TElRelativeDistinguishedName Pars
		{
			get
			{
				return this.FPars;
			}
		}

		/// <summary>
		/// The message's own copy; destroying or reloading this message frees it, so holders of the
		/// reference must not keep it past that.
		/// </summary>
		public TElDCBaseMessage OriginalMessage
		{
			get
			{
				return this.FOriginalMessage;
			}
		}
		#endregion

		/// <summary>
		/// Each subclass overrides this to return its MetaClass singleton, which is how SaveToNode
		/// and LoadFromNode get the runtime class's type string.
		/// </summary>
		public virtual TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCBaseMessage.MetaClass.fInstance;
		}

		#region MetaClass

		/// <summary>
		/// Per-class descriptor: one shared instance per message class, giving the class's Type,
		/// its type string and constructors. The subclass descriptors derive from this one and
		/// override its virtual members.
		/// </summary>
		public class MetaClass
		{
			internal static readonly TElDCBaseMessage.MetaClass fInstance;

			public MetaClass()
			{
			}

			public static TElDCBaseMessage.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual System.Type ActualType
			{
				get
				{
					return typeof(TElDCBaseMessage);
				}
			}

			/// <summary>
			/// A static constructor runs before any use of fInstance, so Instance and GetMetaClass
			/// never return null.
			/// </summary>
			static MetaClass()
			{
				// initialization
				fInstance = new TElDCBaseMessage.MetaClass();
			}

			/// <summary>
			/// Written as MessageType and compared on load. Each class returns its own distinct
			/// string so that check can tell messages apart.
			/// </summary>
			protected internal virtual string GetMessageTypeID()
			{
				return "Message.Base";
			}

			/// <summary>
			/// Lets code holding only a MetaClass create a message of the matching class. The
			/// result comes back as object and needs a cast.
			/// </summary>
			public virtual object @new()
			{
				return new TElDCBaseMessage();
			}

			public virtual object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCBaseMessage(OrigMessage);
			}
		}

		#endregion

	}
	#endregion

	#region TElDCUnsupportedMessage

	/// <summary>
	/// Message with no fields beyond the base ones, told apart only by its type string.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDCUnsupportedMessage : TElDCBaseMessage
	{

		protected new internal static string GetMessageTypeID()
		{
			return MetaClass.fInstance.GetMessageTypeID();
		}

		protected override void CustomSaveToNode(TElDCNode Node)
		{
		}

		protected override void CustomLoadFromNode(TElDCNode Node)
		{
		}

		#region Construction & destruction


		public TElDCUnsupportedMessage()
			: base()
		{
		}

		public TElDCUnsupportedMessage(TElDCBaseMessage OrigMessage)
			: base(OrigMessage)
		{
		}
		#endregion

		#region Common methods

		/// <summary>
		/// Throws EElDCMessageError for null or for any source that is not a
		/// TElDCUnsupportedMessage, before anything is copied.
		/// </summary>
		public override void Assign(TElDCBaseMessage Source)
		{
			if (!(Source as TElDCUnsupportedMessage != null))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
		}

		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage result;
			TElDCBaseMessage res = new TElDCUnsupportedMessage();
			res.Assign(this);
			result = res;
			return result;
		}
		#endregion

		public override TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCUnsupportedMessage.MetaClass.fInstance;
		}

		#region MetaClass

		/// <summary>
		/// Hides the base MetaClass name, so TElDCUnsupportedMessage.MetaClass and GetMetaClass
		/// refer to this descriptor and its type string.
		/// </summary>
		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			internal new static readonly TElDCUnsupportedMessage.MetaClass fInstance;

			public MetaClass()
			{
			}

			public new static TElDCUnsupportedMessage.MetaClass Instance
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
					return typeof(TElDCUnsupportedMessage);
				}
			}

			static MetaClass()
			{
				// initialization
				fInstance = new TElDCUnsupportedMessage.MetaClass();
			}

			protected internal override string GetMessageTypeID()
			{
				return "Message.Unsupported";
			}

			public override object @new()
			{
				return new TElDCUnsupportedMessage();
			}

			public override object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCUnsupportedMessage(OrigMessage);
			}
		}

		#endregion

	}
	#endregion

	#region TElDCMessageMDCMessage

	/// <summary>
	/// Message carrying a target ID and an MDC byte array, both written after the base fields.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDCMessageMDCMessage : TElDCBaseMessage
	{
		protected string FTargetID;
		/// <summary>
		/// Saved through BinaryToString and read back through Base16DecodeString, so a save/load
		/// round trip relies on the two agreeing.
		/// </summary>
		protected byte[] FMDC;

		protected new internal static string GetMessageTypeID()
		{
			return MetaClass.fInstance.GetMessageTypeID();
		}

		protected override void CustomSaveToNode(TElDCNode Node)
		{
			Node.AddNode("Target", this.FTargetID);
			Node.AddNode("MDC", SBUtils.__Global.BinaryToString(this.FMDC));
		}

		protected override void CustomLoadFromNode(TElDCNode Node)
		{
			this.FTargetID = Node.ReadString("Target", "", false);
			// A missing Target reads as an empty string.
			this.FMDC = SBEncoding.__Global.Base16DecodeString(Node.ReadString("MDC", "", false));
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not reach the message. The MDC
		/// getter, by contrast, returns the stored array itself.
		/// </summary>
		protected void SetMDC(byte[] Value)
		{
			this.FMDC = SBUtils.__Global.CloneArray(Value);
		}

		#region Construction & destruction


		/// <summary>
		/// Both constructors set an empty array and an empty string, so a new message has values to
		/// write.
		/// </summary>
		public TElDCMessageMDCMessage()
			: base()
		{
			this.FMDC = SBUtils.__Global.EmptyArray();
			this.FTargetID = "";
		}

		public TElDCMessageMDCMessage(TElDCBaseMessage OrigMessage)
			: base(OrigMessage)
		{
			this.FMDC = SBUtils.__Global.EmptyArray();
			this.FTargetID = "";
		}
		#endregion

		#region Public methods

		/// <summary>
		/// The type check comes first, so the casts below cannot yield null. The array is cloned so
		/// the two messages do not share it.
		/// </summary>
		public override void Assign(TElDCBaseMessage Source)
		{
			if (!(Source as TElDCMessageMDCMessage != null))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
			this.FTargetID = (Source as TElDCMessageMDCMessage).FTargetID;
			this.FMDC = SBUtils.__Global.CloneArray((Source as TElDCMessageMDCMessage).FMDC);
		}

		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage result;
			TElDCBaseMessage res = new TElDCMessageMDCMessage();
			res.Assign(this);
			result = res;
			return result;
		}
		#endregion

		#region Public properties

		public string TargetID
		{
			get
			{
				return this.FTargetID;
			}
			set
			{
				this.FTargetID = value;
			}
		}

		public byte[] MDC
		{
			get
			{
				return this.FMDC;
			}
			set
			{
				this.SetMDC(value);
			}
		}
		#endregion

		public override TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCMessageMDCMessage.MetaClass.fInstance;
		}

		#region MetaClass

		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			internal new static readonly TElDCMessageMDCMessage.MetaClass fInstance;

			public MetaClass()
			{
			}

			public new static TElDCMessageMDCMessage.MetaClass Instance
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
					return typeof(TElDCMessageMDCMessage);
				}
			}

			static MetaClass()
			{
				// initialization
				fInstance = new TElDCMessageMDCMessage.MetaClass();
			}

			protected internal override string GetMessageTypeID()
			{
				return "Message.MDC";
			}

			public override object @new()
			{
				return new TElDCMessageMDCMessage();
			}

			public override object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCMessageMDCMessage(OrigMessage);
			}
		}

		#endregion

	}
	#endregion

	#region TElDCErrorMessage

	/// <summary>
	/// Message carrying an integer code and an error text.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDCErrorMessage : TElDCBaseMessage
	{
		protected int FCode;
		protected string FErrorMessage;

		protected new internal static string GetMessageTypeID()
		{
			return MetaClass.fInstance.GetMessageTypeID();
		}

		protected override void CustomSaveToNode(TElDCNode Node)
		{
			Node.AddNode("Code", this.FCode);
			Node.AddNode("ErrorMessage", this.FErrorMessage);
		}

		/// <summary>
		/// A missing Code reads as 0 and a missing ErrorMessage as an empty string.
		/// </summary>
		protected override void CustomLoadFromNode(TElDCNode Node)
		{
			this.FCode = Node.ReadInteger("Code", 0, false);
			this.FErrorMessage = Node.ReadString("ErrorMessage", "", false);
		}

		#region Construction & destruction


		public TElDCErrorMessage()
			: base()
		{
			this.FCode = 0;
			this.FErrorMessage = SBStrUtils.__Global.EmptyString;
		}

		public TElDCErrorMessage(TElDCBaseMessage OrigMessage)
			: base(OrigMessage)
		{
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Rejects sources of another class, then copies the code and text after the base fields.
		/// </summary>
		public override void Assign(TElDCBaseMessage Source)
		{
			if (!(Source as TElDCErrorMessage != null))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
			this.FCode = (Source as TElDCErrorMessage).FCode;
			this.FErrorMessage = (Source as TElDCErrorMessage).FErrorMessage;
		}

		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage result;
			TElDCBaseMessage res = new TElDCErrorMessage();
			res.Assign(this);
			result = res;
			return result;
		}
		#endregion

		#region Public properties

		public int Code
		{
			get
			{
				return this.FCode;
			}
			set
			{
				this.FCode = value;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return this.FErrorMessage;
			}
			set
			{
				this.FErrorMessage = value;
			}
		}
		#endregion

		public override TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCErrorMessage.MetaClass.fInstance;
		}

		#region MetaClass

		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			internal new static readonly TElDCErrorMessage.MetaClass fInstance;

			public MetaClass()
			{
			}

			public new static TElDCErrorMessage.MetaClass Instance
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
					return typeof(TElDCErrorMessage);
				}
			}

			static MetaClass()
			{
				// initialization
				fInstance = new TElDCErrorMessage.MetaClass();
			}

			protected internal override string GetMessageTypeID()
			{
				return "Message.Error";
			}

			public override object @new()
			{
				return new TElDCErrorMessage();
			}

			public override object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCErrorMessage(OrigMessage);
			}
		}

		#endregion

	}
	#endregion

	#region TElDCOperationRequestMessage

	/// <summary>
	/// Request for an operation: its input bytes, hash algorithm bytes, which certificates to
	/// return, signing certificate details and a transaction ID.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDCOperationRequestMessage : TElDCBaseMessage
	{
		protected TSBDCOperation FOperation;
		protected string FOperationID;
		protected byte[] FSource;
		protected byte[] FHashAlgorithm;
		protected TSBDCRequestedCertificatesOption FRequestedCertificates;
		/// <summary>
		/// Owned by the message: created by both constructors, filled in place by Assign and load,
		/// and freed in Destroy.
		/// </summary>
		protected TElRelativeDistinguishedName FSigningCertInfo;
		protected string FTransactionID;

		protected new internal static string GetMessageTypeID()
		{
			return MetaClass.fInstance.GetMessageTypeID();
		}

		/// <summary>
		/// Enum fields go through OperationTypeToStr and RequestedCertificatesToStr and byte arrays
		/// through BinaryToString. SigningCertInfo entries become children named Element.
		/// </summary>
		protected override void CustomSaveToNode(TElDCNode Node)
		{
			Node.AddNode("Operation", __Global.OperationTypeToStr(this.FOperation));
			Node.AddNode("OperationID", this.FOperationID);
			Node.AddNode("Source", SBUtils.__Global.BinaryToString(this.FSource));
			Node.AddNode("HashAlgorithm", SBUtils.__Global.BinaryToString(this.FHashAlgorithm));
			Node.AddNode("RequestedCerts", __Global.RequestedCertificatesToStr(this.FRequestedCertificates));
			Node.AddNode("SigningCertInfo", this.FSigningCertInfo, "Element");
			Node.AddNode("TrID", this.FTransactionID);
		}

		protected override void CustomLoadFromNode(TElDCNode Node)
		{
			// Missing entries fall back to defaults: Operation to Unknown and RequestedCerts to
			// None. A node without RequestedCerts therefore loads whatever
			// StrToRequestedCertificates gives for None, not the rcoSigningOnly that the
			// constructors set.
			string tmpStr = Node.ReadString("Operation", "Unknown", false);
			this.FOperation = __Global.StrToOperationType(tmpStr);
			this.FOperationID = Node.ReadString("OperationID", "", false);
			tmpStr = Node.ReadString("Source", "", false);
			this.FSource = SBEncoding.__Global.Base16DecodeString(tmpStr);
			tmpStr = Node.ReadString("HashAlgorithm", "", false);
			this.FHashAlgorithm = SBEncoding.__Global.Base16DecodeString(tmpStr);
			this.FRequestedCertificates = __Global.StrToRequestedCertificates(Node.ReadString("RequestedCerts", "None", false));
			Node.ReadRDN("SigningCertInfo", this.FSigningCertInfo, false);
			this.FTransactionID = Node.ReadString("TrID", "", false);
		}

		/// <summary>
		/// Both setters store a copy of the caller's array; the getters return the stored array
		/// itself.
		/// </summary>
		protected void SetSource(byte[] V)
		{
			this.FSource = SBUtils.__Global.CloneArray(V);
		}

		protected void SetHashAlgorithm(byte[] V)
		{
			this.FHashAlgorithm = SBUtils.__Global.CloneArray(V);
		}

		#region Construction & destruction

		public TElDCOperationRequestMessage()
			: base()
		{
			this.FOperation = TSBDCOperation.dcUnknown;
			this.FOperationID = SBStrUtils.__Global.EmptyString;
			this.FSource = SBUtils.__Global.EmptyArray();
			this.FHashAlgorithm = SBUtils.__Global.EmptyArray();
			this.FRequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
			this.FSigningCertInfo = new TElRelativeDistinguishedName();
			this.FTransactionID = "";
		}

		public TElDCOperationRequestMessage(TElDCBaseMessage OrigMessage)
			: base(OrigMessage)
		{
			this.FOperation = TSBDCOperation.dcUnknown;
			this.FSource = SBUtils.__Global.EmptyArray();
			this.FHashAlgorithm = SBUtils.__Global.EmptyArray();
			this.FRequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
			this.FSigningCertInfo = new TElRelativeDistinguishedName();
			this.FTransactionID = "";
		}

		/// <summary>
		/// Strings and arrays go to ReleaseString/ReleaseArrays and the RDN is freed. Only then
		/// does the base release its own fields.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref this.FOperationID);
			SBUtils.__Global.ReleaseArrays(ref this.FSource, ref this.FHashAlgorithm);
			SBUtils.__Global.ReleaseString(ref this.FTransactionID);
			object tempObject0 = this.FSigningCertInfo;
			SBUtils.__Global.FreeAndNil(ref tempObject0);
			this.FSigningCertInfo = ((TElRelativeDistinguishedName)tempObject0);
			base.Destroy();
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Copies every request field after the base ones. Arrays are cloned, and SigningCertInfo
		/// is filled in place, so it must exist on this object.
		/// </summary>
		public override void Assign(TElDCBaseMessage Source)
		{
			if (!(Source as TElDCOperationRequestMessage != null))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
			this.FOperation = (Source as TElDCOperationRequestMessage).FOperation;
			this.FOperationID = (Source as TElDCOperationRequestMessage).FOperationID;
			this.FSource = SBUtils.__Global.CloneArray((Source as TElDCOperationRequestMessage).FSource);
			this.FHashAlgorithm = SBUtils.__Global.CloneArray((Source as TElDCOperationRequestMessage).FHashAlgorithm);
			this.FRequestedCertificates = (Source as TElDCOperationRequestMessage).FRequestedCertificates;
			this.FSigningCertInfo.Assign((Source as TElDCOperationRequestMessage).FSigningCertInfo);
			this.FTransactionID = (Source as TElDCOperationRequestMessage).FTransactionID;
		}

		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage result;
			TElDCBaseMessage res = new TElDCOperationRequestMessage();
			res.Assign(this);
			result = res;
			return result;
		}
		#endregion

		#region Public properties

		public TSBDCOperation Operation
		{
			get
			{
				return this.FOperation;
			}
			set
			{
				this.FOperation = value;
			}
		}

		public string OperationID
		{
			get
			{
				return this.FOperationID;
			}
			set
			{
				this.FOperationID = value;
			}
		}

		public byte[] Source
		{
			get
			{
				return this.FSource;
			}
			set
			{
				this.SetSource(value);
			}
		}

		public byte[] HashAlgorithm
		{
			get
			{
				return this.FHashAlgorithm;
			}
			set
			{
				this.SetHashAlgorithm(value);
			}
		}

		public TSBDCRequestedCertificatesOption RequestedCertificates
		{
			get
			{
				return this.FRequestedCertificates;
			}
			set
			{
				this.FRequestedCertificates = value;
			}
		}

		public TElRelativeDistinguishedName SigningCertInfo
		{
			get
			{
				return this.FSigningCertInfo;
			}
		}

		public string TransactionID
		{
			get
			{
				return this.FTransactionID;
			}
			set
			{
				this.FTransactionID = value;
			}
		}
		#endregion

		public override TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCOperationRequestMessage.MetaClass.fInstance;
		}

		#region MetaClass

		/// <summary>
		/// Descriptor for operation requests; the string it returns is checked when a request is
		/// loaded.
		/// </summary>
		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			internal new static readonly TElDCOperationRequestMessage.MetaClass fInstance;

			public MetaClass()
			{
			}

			public new static TElDCOperationRequestMessage.MetaClass Instance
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
					return typeof(TElDCOperationRequestMessage);
				}
			}

			static MetaClass()
			{
				// initialization
				fInstance = new TElDCOperationRequestMessage.MetaClass();
			}

			protected internal override string GetMessageTypeID()
			{
				return "Message.OperationRequest";
			}

			public override object @new()
			{
				return new TElDCOperationRequestMessage();
			}

			public override object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCOperationRequestMessage(OrigMessage);
			}
		}

		#endregion

	}
	#endregion

	#region TElDCOperationResponseMessage

	/// <summary>
	/// Response to an operation, holding the operation kind, its result bytes and a key list.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDCOperationResponseMessage : TElDCBaseMessage
	{

		protected TSBDCOperation FOperation;
		protected byte[] FOperationResult;
		/// <summary>
		/// Created in the InitializeMessage override rather than the constructors, whose bodies are
		/// empty. Because the base constructor calls InitializeMessage, the list exists before any
		/// Assign or load.
		/// </summary>
		protected TElRelativeDistinguishedName FKeysRDN;

		protected new internal static string GetMessageTypeID()
		{
			return MetaClass.fInstance.GetMessageTypeID();
		}

		protected override void CustomSaveToNode(TElDCNode Node)
		{
			Node.AddNode("Operation", __Global.OperationTypeToStr(this.FOperation));
			Node.AddNode("OperationResult", SBUtils.__Global.BinaryToString(this.FOperationResult));
			// Key entries are saved as children named Key.
			Node.AddNode("Keys", this.FKeysRDN, "Key");
		}

		/// <summary>
		/// Keys are cleared before reading, so the loaded list replaces the current one. A missing
		/// Operation reads as Unknown.
		/// </summary>
		protected override void CustomLoadFromNode(TElDCNode Node)
		{
			string tmpStr = Node.ReadString("Operation", "Unknown", false);
			this.FOperation = __Global.StrToOperationType(tmpStr);
			tmpStr = Node.ReadString("OperationResult", "", false);
			this.FOperationResult = SBEncoding.__Global.Base16DecodeString(tmpStr);
			this.FKeysRDN.Clear();
			Node.ReadRDN("Keys", this.FKeysRDN, false);
		}

		protected void SetOperationResult(byte[] V)
		{
			this.FOperationResult = SBUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// Releases the result array and frees the key list before the base frees the shared
		/// fields.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref this.FOperationResult);
			object tempObject0 = this.FKeysRDN;
			SBUtils.__Global.FreeAndNil(ref tempObject0);
			this.FKeysRDN = ((TElRelativeDistinguishedName)tempObject0);
			base.Destroy();
		}

		/// <summary>
		/// Runs from the base constructor. base.InitializeMessage comes first so the shared fields
		/// are set up before these.
		/// </summary>
		public override void InitializeMessage()
		{
			base.InitializeMessage();
			this.FKeysRDN = new TElRelativeDistinguishedName();
			this.FOperation = TSBDCOperation.dcUnknown;
			this.FOperationResult = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// After the type check, the result bytes are cloned and KeysRDN is filled in place from
		/// the source's list.
		/// </summary>
		public override void Assign(TElDCBaseMessage Source)
		{
			if (!(Source as TElDCOperationResponseMessage != null))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
			this.FOperation = (Source as TElDCOperationResponseMessage).FOperation;
			this.FOperationResult = SBUtils.__Global.CloneArray((Source as TElDCOperationResponseMessage).FOperationResult);
			this.FKeysRDN.Assign((Source as TElDCOperationResponseMessage).FKeysRDN);
		}

		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage result;
			TElDCBaseMessage res = new TElDCOperationResponseMessage();
			res.Assign(this);
			result = res;
			return result;
		}

		public TSBDCOperation Operation
		{
			get
			{
				return this.FOperation;
			}
			set
			{
				this.FOperation = value;
			}
		}

		public byte[] OperationResult
		{
			get
			{
				return this.FOperationResult;
			}
			set
			{
				this.SetOperationResult(value);
			}
		}

		public TElRelativeDistinguishedName KeysRDN
		{
			get
			{
				return this.FKeysRDN;
			}
		}

		public override TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCOperationResponseMessage.MetaClass.fInstance;
		}

		public TElDCOperationResponseMessage()
			: base()
		{
		}

		public TElDCOperationResponseMessage(TElDCBaseMessage OrigMessage)
			: base(OrigMessage)
		{
		}

		#region MetaClass

		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			internal new static readonly TElDCOperationResponseMessage.MetaClass fInstance;

			public MetaClass()
			{
			}

			public new static TElDCOperationResponseMessage.MetaClass Instance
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
					return typeof(TElDCOperationResponseMessage);
				}
			}

			static MetaClass()
			{
				// initialization
				fInstance = new TElDCOperationResponseMessage.MetaClass();
			}

			protected internal override string GetMessageTypeID()
			{
				return "Message.OperationResponse";
			}

			public override object @new()
			{
				return new TElDCOperationResponseMessage();
			}

			public override object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCOperationResponseMessage(OrigMessage);
			}
		}

		#endregion

	}
	#endregion

	#region TElDCDataMessage

	/// <summary>
	/// Message carrying a byte array and an ID naming that data.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDCDataMessage : TElDCBaseMessage
	{
		protected byte[] FData;
		protected string FDataID;

		protected new internal static string GetMessageTypeID()
		{
			return MetaClass.fInstance.GetMessageTypeID();
		}

		protected override void CustomSaveToNode(TElDCNode Node)
		{
			Node.AddNode("Data", SBUtils.__Global.BinaryToString(this.FData));
			Node.AddNode("DataID", this.FDataID);
		}

		protected override void CustomLoadFromNode(TElDCNode Node)
		{
			this.FData = SBEncoding.__Global.Base16DecodeString(Node.ReadString("Data", "", false));
			this.FDataID = Node.ReadString("DataID", "", false);
		}

		/// <summary>
		/// Stores a copy of the caller's array; the Data getter returns the stored array itself.
		/// </summary>
		protected void SetData(byte[] Value)
		{
			this.FData = SBUtils.__Global.CloneArray(Value);
		}

		#region Construction & destruction



		public TElDCDataMessage()
			: base()
		{
			this.FData = SBUtils.__Global.EmptyArray();
			this.FDataID = "";
		}

		public TElDCDataMessage(TElDCBaseMessage OrigMessage)
			: base(OrigMessage)
		{
			this.FData = SBUtils.__Global.EmptyArray();
			this.FDataID = "";
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Rejects sources of another class, then clones the data so the two messages do not share
		/// it.
		/// </summary>
		public override void Assign(TElDCBaseMessage Source)
		{
			if (!(Source as TElDCDataMessage != null))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
			this.FData = SBUtils.__Global.CloneArray((Source as TElDCDataMessage).FData);
			this.FDataID = (Source as TElDCDataMessage).FDataID;
		}

		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage result;
			TElDCBaseMessage res = new TElDCDataMessage();
			res.Assign(this);
			result = res;
			return result;
		}
		#endregion

		#region Public properties

		public string DataID
		{
			get
			{
				return this.FDataID;
			}
			set
			{
				this.FDataID = value;
			}
		}

		public byte[] Data
		{
			get
			{
				return this.FData;
			}
			set
			{
				this.SetData(value);
			}
		}
		#endregion

		public override TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCDataMessage.MetaClass.fInstance;
		}

		#region MetaClass

		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			internal new static readonly TElDCDataMessage.MetaClass fInstance;

			public MetaClass()
			{
			}

			public new static TElDCDataMessage.MetaClass Instance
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
					return typeof(TElDCDataMessage);
				}
			}

			static MetaClass()
			{
				// initialization
				fInstance = new TElDCDataMessage.MetaClass();
			}

			protected internal override string GetMessageTypeID()
			{
				return "Message.Data";
			}

			public override object @new()
			{
				return new TElDCDataMessage();
			}

			public override object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCDataMessage(OrigMessage);
			}
		}

		#endregion

	}
	#endregion

	#region TElDCParametersMessage

	/// <summary>
	/// Message whose content is only the base fields, mainly the inherited Pars list; both hooks
	/// add nothing.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDCParametersMessage : TElDCBaseMessage
	{
		
		protected new internal static string GetMessageTypeID()
		{
			return MetaClass.fInstance.GetMessageTypeID();
		}

		protected override void CustomSaveToNode(TElDCNode Node)
		{
		}

		protected override void CustomLoadFromNode(TElDCNode Node)
		{
		}
		#region Construction & destruction



		public TElDCParametersMessage()
			: base()
		{
		}

		public TElDCParametersMessage(TElDCBaseMessage OrigMessage)
			: base(OrigMessage)
		{
		}

		/// <summary>
		/// Only defers to the base, which frees FPars and any original message.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}
		#endregion

		#region Common methods

		public override void Assign(TElDCBaseMessage Source)
		{
			if (!(Source as TElDCParametersMessage != null))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
		}

		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage result;
			TElDCBaseMessage res = new TElDCParametersMessage();
			res.Assign(this);
			result = res;
			return result;
		}
		#endregion

		public override TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCParametersMessage.MetaClass.fInstance;
		}

		#region MetaClass

		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			internal new static readonly TElDCParametersMessage.MetaClass fInstance;

			public MetaClass()
			{
			}

			public new static TElDCParametersMessage.MetaClass Instance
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
					return typeof(TElDCParametersMessage);
				}
			}

			static MetaClass()
			{
				// initialization
				fInstance = new TElDCParametersMessage.MetaClass();
			}

			/// <summary>
			/// Type string for parameter messages, written on save and compared on load.
			/// </summary>
			protected internal override string GetMessageTypeID()
			{
				return "Message.Pars";
			}

			public override object @new()
			{
				return new TElDCParametersMessage();
			}

			public override object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCParametersMessage(OrigMessage);
			}
		}

		#endregion

	}
	#endregion
}
