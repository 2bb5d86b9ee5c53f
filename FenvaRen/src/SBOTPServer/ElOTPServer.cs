/*
 * Holds one-time-password user records, the TElHOTPUser and TElTOTPUser variants, and moves them
 * to and from XML. Each user writes its fields as child elements of a USER element, with a Type
 * attribute set to its metaclass name. When loading, the storage reads that attribute and asks its
 * factory for the matching metaclass. It then builds that subclass and lets it read its own
 * fields. The storage owns the users in its list: it clones what callers add and frees entries on
 * Remove, Clear and Destroy. TElOTPServer keeps only a storage reference and a Delta value here.
 */
using System;
using SBXMLCore;
using System.IO;
using System.ComponentModel;
using SBUtils;
using SBOTPCommon;
using SBStrUtils;
using SBTypes;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBOTPServer
{
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElOTPUser : TSBDisposableBase
	{
		protected internal string FUserID;
		protected internal byte[] FKeySecret;
		protected internal int FPasswordLen;

		/// <summary>
		/// Accepts only a node named USER, in any case, and unlike the subclasses does not check
		/// the Type attribute. Children are matched by upper-cased name, so their order and case do
		/// not matter. Unknown children are ignored, and a repeated element overwrites the earlier
		/// value.
		/// </summary>
		protected internal virtual void LoadFromXML(TElXMLDOMNode Node)
		{
			int I;
			TElXMLDOMNode CurNode;
			if (!StringEquals(StringToUpper(Node.NodeName), "USER"))
				return;
			if (Node.HasChildNodes())
			{
				for (I = 0; I <= Node.ChildNodes.Length - 1; I++)
				{
					CurNode = Node.ChildNodes[I];
					// An exception from one child goes to DefaultExceptionHandler and is rethrown
					// only if that returns true. Otherwise the loop moves on, and the field keeps
					// its previous value.
					try
					{
						if (StringEquals(StringToUpper(CurNode.NodeName), "USERID"))
							FUserID = (CurNode as TElXMLDOMElement).TextContent;
						if (StringEquals(StringToUpper(CurNode.NodeName), "KEYSECRET"))
							FKeySecret = BytesOfString((CurNode as TElXMLDOMElement).TextContent);
						// StrToInt throws on non-numeric text, so a bad PasswordLen ends up in the
						// catch below.
						if (StringEquals(StringToUpper(CurNode.NodeName), "PASSWORDLEN"))
							FPasswordLen = StrToInt((CurNode as TElXMLDOMElement).TextContent);
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E)) 
							throw;
					}
				}
			}
		}

		/// <summary>
		/// The element names are written in mixed case; they still round-trip because LoadFromXML
		/// compares upper-cased names. The Type attribute comes from the virtual GetMetaClass, so
		/// it names the runtime class.
		/// </summary>
		protected internal virtual void SaveToXML(TElXMLDOMNode Node)
		{
			TElXMLDOMNode fxNode;
			(Node as TElXMLDOMElement).SetAttribute("Type", GetMetaClass().GetName());
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("UserID"));
			(fxNode as TElXMLDOMElement).TextContent = FUserID;
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("KeySecret"));
			(fxNode as TElXMLDOMElement).TextContent = StringOfBytes(FKeySecret);
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("PasswordLen"));
			(fxNode as TElXMLDOMElement).TextContent = IntToStr(FPasswordLen);
		}

		/// <summary>
		/// Returns the stored array itself, whereas the setter passes its value through CloneArray.
		/// </summary>
		protected byte[] GetKeySecret()
		{
			return FKeySecret;
		}

		protected void SetKeySecret(byte[] Value)
		{
			FKeySecret = CloneArray(Value);
		}

		/// <summary>
		/// Static, so it always reports this class's metaclass name; each subclass hides it with
		/// its own static GetName.
		/// </summary>
		protected internal static string GetName()
		{
			return MetaClass.fInstance.GetName();
		}

		public TElOTPUser() : base()
		{
			FUserID = EmptyString;
			FPasswordLen = 0;
			SetLength(ref FKeySecret, 0);
		}
	
		public override void Destroy()
		{
			ReleaseArray(ref FKeySecret);
			base.Destroy();
		}

		/// <summary>
		/// Copies the three base fields without checking the type of Source; a null Source throws
		/// on the first field access.
		/// </summary>
		public virtual void Assign(TElOTPUser Source)
		{
			FUserID = Source.FUserID;
			FPasswordLen = Source.FPasswordLen;
			FKeySecret = CloneArray(Source.FKeySecret);
		}
	
		public virtual void Clear()
		{
			FUserID = EmptyString;
			FKeySecret = EmptyArray();
			FPasswordLen = 0;
		}
	
		/// <summary>
		/// Works only on a subclass that overrides CreateInstance, because the base version throws.
		/// </summary>
		public virtual TElOTPUser Clone()
		{
			TElOTPUser Result;
			Result = CreateInstance();
			Result.Assign(this);
			return Result;
		}
	
		public virtual TElOTPUser CreateInstance()
		{
			throw new EElOTPError("Not implemented");
		}
	
		/// <summary>
		/// Only the document's first child is handed to LoadFromXML. The document is freed in the
		/// finally block, even if parsing fails.
		/// </summary>
		public void LoadFromStream(System.IO.Stream Stream)
		{
			TElXMLDOMDocument Doc;
			Doc = new TElXMLDOMDocument();
			try
			{
				Doc.LoadFromStream(Stream);
				LoadFromXML(Doc.ChildNodes[0]);
			}
			finally
			{
				object txVarOperator1;
				txVarOperator1 = Doc;
				// FreeAndNil takes its argument as a ref object, so the document goes through an
				// object temporary and is cast back.
				FreeAndNil(ref txVarOperator1);
				Doc = (TElXMLDOMDocument)txVarOperator1;
			}
		}
	
		public void SaveToStream(System.IO.Stream Stream)
		{
			TElXMLDOMDocument Doc;
			TElXMLDOMNode Node;
			Doc = new TElXMLDOMDocument();
			try
			{
				Node = Doc.AppendChild(Doc.CreateElement("USER"));
				SaveToXML(Node);
				Doc.SaveToStream(Stream);
			}
			finally
			{
				object txVarOperator1;
				txVarOperator1 = Doc;
				FreeAndNil(ref txVarOperator1);
				Doc = (TElXMLDOMDocument)txVarOperator1;
			}
		}
	
		public string UserID
		{
			get { return FUserID; }
			set { FUserID = value; }
		}
	
		public byte[] KeySecret
		{
			get { return GetKeySecret(); }
			set { SetKeySecret(value); }
		}
	
		public int PasswordLen
		{
			get { return FPasswordLen; }
			set { FPasswordLen = value; }
		}
	
		/// <summary>
		/// Subclasses override this, so the Type attribute, IndexOf and the factory lookup all see
		/// the runtime class rather than the declared one.
		/// </summary>
		public virtual MetaClass GetMetaClass() { return MetaClass.fInstance; }

		public class MetaClass
		{
			internal static readonly MetaClass fInstance = new TElOTPUser.MetaClass();
			public static MetaClass Instance { get { return fInstance; } }
			
			public virtual Type ActualType { get { return typeof(TElOTPUser); } }

			protected internal virtual string GetName()
	{
		return "OTPUser";
	}

			public virtual object @new()
			{
				return new TElOTPUser();
			}
		}

	}

	[ComVisible(true)]
	public class TElHOTPUser : TElOTPUser
	{
		/// <summary>
		/// -1 after construction and Clear, and also when the Counter text does not parse on load.
		/// </summary>
		protected internal int FCounter;

		/// <summary>
		/// Also requires the Type attribute to equal "HOTPUser"; any other value leaves the whole
		/// object unchanged. StrToIntDef turns bad PasswordLen text into 0 and bad Counter text
		/// into -1 instead of throwing.
		/// </summary>
		protected internal override void LoadFromXML(TElXMLDOMNode Node)
		{
			int I;
			TElXMLDOMNode CurNode;
			if (!StringEquals(StringToUpper(Node.NodeName), "USER"))
				return;
			// GetMetaClass is declared with the base metaclass type, hence the cast to this
			// class's nested MetaClass.
			if (((Node as TElXMLDOMElement).GetAttribute("Type") != ((MetaClass)(GetMetaClass())).GetName()))
				return;
			if (Node.HasChildNodes())
			{
				for (I = 0; I <= Node.ChildNodes.Length - 1; I++)
				{
					CurNode = Node.ChildNodes[I];
					try
					{
						if (StringEquals(StringToUpper(CurNode.NodeName), "USERID"))
							FUserID = (CurNode as TElXMLDOMElement).TextContent;
						if (StringEquals(StringToUpper(CurNode.NodeName), "KEYSECRET"))
							FKeySecret = BytesOfString((CurNode as TElXMLDOMElement).TextContent);
						if (StringEquals(StringToUpper(CurNode.NodeName), "PASSWORDLEN"))
							FPasswordLen = StrToIntDef((CurNode as TElXMLDOMElement).TextContent, 0);
						if (StringEquals(StringToUpper(CurNode.NodeName), "COUNTER"))
							FCounter = StrToIntDef((CurNode as TElXMLDOMElement).TextContent, -1);
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E)) 
							throw;
					}
				}
			}
		}

		protected internal override void SaveToXML(TElXMLDOMNode Node)
		{
			TElXMLDOMNode fxNode;
			(Node as TElXMLDOMElement).SetAttribute("Type", ((MetaClass)(GetMetaClass())).GetName());
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("UserID"));
			(fxNode as TElXMLDOMElement).TextContent = FUserID;
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("KeySecret"));
			(fxNode as TElXMLDOMElement).TextContent = StringOfBytes(FKeySecret);
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("PasswordLen"));
			(fxNode as TElXMLDOMElement).TextContent = IntToStr(FPasswordLen);
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("Counter"));
			(fxNode as TElXMLDOMElement).TextContent = IntToStr(FCounter);
		}

		protected internal static string GetName()
		{
			return MetaClass.fInstance.GetName();
		}

		public TElHOTPUser() : base()
		{
			FCounter = -1;
		}
	
		public override void Destroy()
		{
			base.Destroy();
		}
	
		/// <summary>
		/// Rejects a source of another class before copying anything, so a failed call leaves this
		/// object untouched.
		/// </summary>
		public override void Assign(TElOTPUser Source)
		{
			if (!(Source is TElHOTPUser))
				throw new EElCertificateError("Invalid type cast");
			base.Assign(Source);
			FCounter = (Source as TElHOTPUser).FCounter;
		}
	
		public override void Clear()
		{
			base.Clear();
			FCounter = -1;
		}

		/// <summary>
		/// Returns a default TElHOTPUser; Clone then fills it through Assign.
		/// </summary>
		public override TElOTPUser CreateInstance()
		{
			TElOTPUser Result;
			Result = new TElHOTPUser();
			return Result;
		}
	
		public int Counter
		{
			get { return FCounter; }
			set { FCounter = value; }
		}
	
		public class MetaClass : TElOTPUser.MetaClass
		{
			internal static readonly MetaClass fInstance = new TElHOTPUser.MetaClass();
			public new static MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get { return typeof(TElHOTPUser); } }

			protected internal override string GetName()
	{
		return "HOTPUser";
	}

			public override object @new()
			{
				return new TElHOTPUser();
			}
		}

		public override TElOTPUser.MetaClass GetMetaClass() { return MetaClass.fInstance; }

	}

	[ComVisible(true)]
	public class TElTOTPUser : TElOTPUser
	{
		protected internal int FTimeInterval;
		/// <summary>
		/// An integer code; the constructor and Clear both reset it to 29441, and TimeInterval to
		/// 30.
		/// </summary>
		protected internal int FHashAlgorithm;

		/// <summary>
		/// Loads only when the Type attribute equals "TOTPUser". Every numeric field uses StrToInt,
		/// so bad text goes to the per-child catch and leaves that field at its prior value, unlike
		/// the TElHOTPUser defaults.
		/// </summary>
		protected internal override void LoadFromXML(TElXMLDOMNode Node)
		{
			int I;
			TElXMLDOMNode CurNode;
			if (!StringEquals(StringToUpper(Node.NodeName), "USER"))
				return;
			if (((Node as TElXMLDOMElement).GetAttribute("Type") != ((MetaClass)(GetMetaClass())).GetName()))
				return;
			if (Node.HasChildNodes())
			{
				for (I = 0; I <= Node.ChildNodes.Length - 1; I++)
				{
					CurNode = Node.ChildNodes[I];
					try
					{
						if (StringEquals(StringToUpper(CurNode.NodeName), "USERID"))
							FUserID = (CurNode as TElXMLDOMElement).TextContent;
						if (StringEquals(StringToUpper(CurNode.NodeName), "KEYSECRET"))
							FKeySecret = BytesOfString((CurNode as TElXMLDOMElement).TextContent);
						if (StringEquals(StringToUpper(CurNode.NodeName), "PASSWORDLEN"))
							FPasswordLen = StrToInt((CurNode as TElXMLDOMElement).TextContent);
						if (StringEquals(StringToUpper(CurNode.NodeName), "TIMEINTERVAL"))
							FTimeInterval = StrToInt((CurNode as TElXMLDOMElement).TextContent);
						if (StringEquals(StringToUpper(CurNode.NodeName), "HASHALGORITHM"))
							FHashAlgorithm = StrToInt((CurNode as TElXMLDOMElement).TextContent);
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E)) 
							throw;
					}
				}
			}
		}

		protected internal override void SaveToXML(TElXMLDOMNode Node)
		{
			TElXMLDOMNode fxNode;
			(Node as TElXMLDOMElement).SetAttribute("Type", ((MetaClass)(GetMetaClass())).GetName());
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("UserID"));
			(fxNode as TElXMLDOMElement).TextContent = FUserID;
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("KeySecret"));
			(fxNode as TElXMLDOMElement).TextContent = StringOfBytes(FKeySecret);
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("PasswordLen"));
			(fxNode as TElXMLDOMElement).TextContent = IntToStr(FPasswordLen);
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("TimeInterval"));
			(fxNode as TElXMLDOMElement).TextContent = IntToStr(FTimeInterval);
			fxNode = Node.AppendChild(Node.OwnerDocument.CreateElement("HashAlgorithm"));
			(fxNode as TElXMLDOMElement).TextContent = IntToStr(FHashAlgorithm);
		}

		protected internal static string GetName()
		{
			return MetaClass.fInstance.GetName();
		}

		public TElTOTPUser() : base()
		{
			FHashAlgorithm = 29441;
			FTimeInterval = 30;
		}
	
		public override void Destroy()
		{
			base.Destroy();
		}
	
		/// <summary>
		/// Rejects a source of another class first, then copies the base fields and the two
		/// TElTOTPUser settings.
		/// </summary>
		public override void Assign(TElOTPUser Source)
		{
			if (!(Source is TElTOTPUser))
				throw new EElCertificateError("Invalid type cast");
			base.Assign(Source);
			FHashAlgorithm = (Source as TElTOTPUser).FHashAlgorithm;
			FTimeInterval = (Source as TElTOTPUser).FTimeInterval;
		}
	
		public override void Clear()
		{
			base.Clear();
			FHashAlgorithm = 29441;
			FTimeInterval = 30;
		}

		public override TElOTPUser CreateInstance()
		{
			TElOTPUser Result;
			Result = new TElTOTPUser();
			return Result;
		}
	
		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}
	
		public int TimeInterval
		{
			get { return FTimeInterval; }
			set { FTimeInterval = value; }
		}
	
		public class MetaClass : TElOTPUser.MetaClass
		{
			internal static readonly MetaClass fInstance = new TElTOTPUser.MetaClass();
			public new static MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get { return typeof(TElTOTPUser); } }
			
			protected internal override string GetName()
	{
		return "TOTPUser";
	}

			public override object @new()
			{
				return new TElTOTPUser();
			}
		}

		public override TElOTPUser.MetaClass GetMetaClass() { return MetaClass.fInstance; }

	}

	/// <summary>
	/// Maps Type attribute strings to user metaclasses; the constructor registers TElHOTPUser
	/// first, then TElTOTPUser.
	/// </summary>
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElOTPUserFactory : TSBDisposableBase
	{
		private ArrayList FRegisteredClasses;

		private void RegisterDefaultClasses()
		{
			TElOTPUserFactory This = this;
			This.RegisterClass(TElHOTPUser.MetaClass.Instance);
			This.RegisterClass(TElTOTPUser.MetaClass.Instance);
		}

		private TElOTPUser.MetaClass GetRegisteredClass(int Index)
		{
			// The index goes straight to ArrayList, so an out-of-range index throws.
			return FRegisteredClasses[Index] as TElOTPUser.MetaClass;
		}

		private int GetRegisteredClassCount()
		{
			return FRegisteredClasses.Count;
		}

		public TElOTPUserFactory() : base()
		{
			TElOTPUserFactory This = this;
			FRegisteredClasses = new ArrayList();
			This.RegisterDefaultClasses();
		}
	
		/// <summary>
		/// Appends without checking for duplicates; CreateInstance returns the first match, so a
		/// later entry with an existing name is never used.
		/// </summary>
		public void RegisterClass(TElOTPUser.MetaClass cls)
		{
			FRegisteredClasses.Add(cls);
		}
	
		/// <summary>
		/// A linear search with an exact, case-sensitive comparison against each metaclass GetName.
		/// For "TOTPUser", the second default entry matches and a new TElTOTPUser is returned. An
		/// unregistered name, including "OTPUser" by default, returns null.
		/// </summary>
		public TElOTPUser CreateInstance(string Name)
		{
			TElOTPUser Result;
			int I;
			
			Result = null;
			for (I = 0; I <= FRegisteredClasses.Count - 1; I++)
			{
				if ((FRegisteredClasses[I] as TElOTPUser.MetaClass).GetName() == Name)
				{
					Result = (FRegisteredClasses[I] as TElOTPUser.MetaClass).@new() as TElOTPUser;
					break;
				}
			}
			return Result;
		}
	
		[IndexerName("RegisteredClasses")]
		public TElOTPUser.MetaClass this[int Index] { get { return GetRegisteredClass(Index); } }
	
		public int RegisteredClassCount { get { return GetRegisteredClassCount(); } }
	}

	[ToolboxItem(false)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElOTPUserStorage : TSBControlBase
	{
		/// <summary>
		/// Owns every TElOTPUser it holds; entries are freed when removed.
		/// </summary>
		private ArrayList FList;
		private TElOTPUserFactory FOTPUserFactory;

		protected int GetCount()
		{
			try
			{
				return FList.Count;
			}
			finally
			{
			}
		}

		/// <summary>
		/// Returns the stored object, not a copy, and null for any Index at or above Count. A
		/// negative Index reaches ArrayList and throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElOTPUser GetUser(int Index)
		{
			try
			{
				if (Index < FList.Count)
					return FList[Index] as TElOTPUser;
				else
					return null;
			}
			finally
			{
			}
		}

		public TElOTPUserStorage() : base()
		{
			FList = new ArrayList();
			FOTPUserFactory = new TElOTPUserFactory();
		}

		public override void Destroy()
		{
			TElOTPUserStorage This = this;
			// Clear frees each user before the list itself is released.
			This.Clear();
			object txVarOperator0;
			txVarOperator0 = FList;
			FreeAndNil(ref txVarOperator0);
			FList = (ArrayList)txVarOperator0;
			txVarOperator0 = FOTPUserFactory;
			FreeAndNil(ref txVarOperator0);
			FOTPUserFactory = (TElOTPUserFactory)txVarOperator0;
			base.Destroy();
		}
	
		/// <summary>
		/// A null user is ignored. A clone is stored, so the caller keeps and still owns its own
		/// object. Adding a plain TElOTPUser throws, because its Clone relies on CreateInstance.
		/// Duplicates are not checked here; IndexOf can be used for that.
		/// </summary>
		public void Add(TElOTPUser User)
		{
			if (User == null) 
				return;
			FList.Add(User.Clone());
		}
	
		/// <summary>
		/// An Index at or above Count is silently ignored. The entry is taken out of the list
		/// before it is freed, so the list never holds a freed object.
		/// </summary>
		public void Remove(int Index)
		{
			TElOTPUser User;
			
			if (Index < FList.Count)
			{
				User = FList[Index] as TElOTPUser;
				FList.RemoveAt(Index);
				if (User != null) 
				{
					object txVarOperator1;
					txVarOperator1 = User;
					FreeAndNil(ref txVarOperator1);
					User = (TElOTPUser)txVarOperator1;
				}
				
			}
		}
	
		public void Clear()
		{
			TElOTPUser User;
			
			// Always takes the first entry until the list is empty, freeing each one after
			// unlinking it.
			while (FList.Count > 0)
			{
				User = FList[0] as TElOTPUser;
				FList.RemoveAt(0);
				if (User != null) 
				{
					object txVarOperator1;
					txVarOperator1 = User;
					FreeAndNil(ref txVarOperator1);
					User = (TElOTPUser)txVarOperator1;
				}
				
			}
		}
	
		/// <summary>
		/// A match needs both the same UserID (case-sensitive) and the same metaclass name. So a
		/// TElHOTPUser and a TElTOTPUser with the same ID count as different users. Returns -1 when
		/// nothing matches; a null User throws.
		/// </summary>
		public int IndexOf(TElOTPUser User)
		{
			int Result;
			int I;
			string MyUserID;
			string MyClassName;
			
			TElOTPUserStorage This = this;
			Result = -1;
			MyUserID = User.FUserID;
			MyClassName = User.GetMetaClass().GetName();
			for (I = 0; I <= This.Count - 1; I++)
				if (((FList[I] as TElOTPUser).FUserID == MyUserID) && (((FList[I] as TElOTPUser).GetMetaClass().GetName() == MyClassName)))
				{
					Result = I;
					break;
				}
			return Result;
		}
	
		public void SaveToStream(System.IO.Stream Stream)
		{
			TElXMLDOMDocument Doc;
			TElXMLDOMNode Node;
			int I;
			Doc = new TElXMLDOMDocument();
			try
			{
				for (I = 0; I <= FList.Count - 1; I++)
				{
					// Every user becomes its own USER element, directly under the document, as a
					// sibling of the others.
					Node = Doc.AppendChild(Doc.CreateElement("USER"));
					(FList[I] as TElOTPUser).SaveToXML(Node);
				}
				Doc.SaveToStream(Stream);
			}
			finally
			{
				object txVarOperator2;
				txVarOperator2 = Doc;
				FreeAndNil(ref txVarOperator2);
				Doc = (TElXMLDOMDocument)txVarOperator2;
			}
		}
	
		/// <summary>
		/// Appends to the current list without clearing it. Top-level nodes not named USER, and
		/// USER nodes whose Type names no registered class, are skipped silently.
		/// </summary>
		public void LoadFromStream(System.IO.Stream Stream)
		{
			TElXMLDOMDocument Doc;
			int I;
			TElXMLDOMNode Node;
			string Kind;
			TElOTPUser User;
			Doc = new TElXMLDOMDocument();
			try
			{
				Doc.LoadFromStream(Stream);
				for (I = 0; I <= Doc.ChildNodes.Length - 1; I++)
				{
					Node = Doc.ChildNodes[I];
					if (StringEquals(StringToUpper(Node.NodeName), "USER"))
					{
						Kind = (Node as TElXMLDOMElement).GetAttribute("Type");
						User = FOTPUserFactory.CreateInstance(Kind);
						if (User != null)
						{
							// LoadFromXML checks the Type attribute again. The new user is added
							// directly rather than cloned, since the storage already owns it.
							User.LoadFromXML(Node);
							FList.Add(User);
						}
					}
				}
			}
			finally
			{
				object txVarOperator3;
				txVarOperator3 = Doc;
				FreeAndNil(ref txVarOperator3);
				Doc = (TElXMLDOMDocument)txVarOperator3;
			}
		}
	
		[IndexerName("Users")]
		public TElOTPUser this[int Index] { get { return GetUser(Index); }}
	
		public int Count { get { return GetCount(); } }
	}

	/// <summary>
	/// Holds a reference to a user storage and a Delta value; nothing in this class frees the
	/// storage, which remains the caller's to manage.
	/// </summary>
	[ToolboxItem(false)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElOTPServer : TElOTPClass
	{
		protected int FDelta;
		protected TElOTPUserStorage FOTPUserStorage;

		/// <summary>
		/// Only swaps the reference; the previous storage is neither freed nor otherwise touched.
		/// </summary>
		protected void SetOTPUserStorage(TElOTPUserStorage Value)
		{
			if (Value != FOTPUserStorage)
			{
				FOTPUserStorage = Value;
			}
		}

		public TElOTPServer(TElOTPUserStorage OTPUserStorage) : base(null)
		{
			FDelta = 0;
			FOTPUserStorage = OTPUserStorage;
		}
	
		public override void Destroy()
		{
			base.Destroy();
		}
			
		public int Delta 
		{
			get { return FDelta; }
			set { FDelta = value; }
		}

		public TElOTPUserStorage OTPUserStorage
		{
			get { return FOTPUserStorage; }
			set { SetOTPUserStorage(value); }
		}
	
		public virtual MetaClass GetMetaClass() { return MetaClass.fInstance; }

		/// <summary>
		/// Lets code build a server through its metaclass, passing the storage to the constructor.
		/// </summary>
		public class MetaClass
		{
			internal static readonly MetaClass fInstance = new TElOTPServer.MetaClass();
			public static MetaClass Instance { get { return fInstance; } }
			
			public virtual Type ActualType { get { return typeof(TElOTPServer); } }

			public virtual object @new(TElOTPUserStorage OTPUserStorage)
			{
				return new TElOTPServer(OTPUserStorage);
			}
		}
	}
}
