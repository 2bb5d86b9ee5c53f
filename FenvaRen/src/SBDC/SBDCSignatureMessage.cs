/*
 * Defines a signature message, a batch message that holds other messages, a factory that rebuilds
 * messages from a node tree by their type string, an asynchronous state that bundles a batch with
 * a type, subtypes, user data and an optional nested state, and a collection of such states.
 * Saving walks down the tree. A collection writes each state, a state writes its batch under
 * RootMessage and its nested state under InnerState, and a batch writes each message as a
 * BatchElement child. Loading walks the same tree back, and the factory picks each message's class
 * from its MessageType value. Each message class keeps a singleton MetaClass that supplies its
 * type string and creates instances, and containers free the objects they own through Destroy and
 * FreeAndNil.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


using SBDCEnc;
using SBUtils;
using SBX509;
using SBX509Ext;
using SBConstants;
using SBStrUtils;
using SBStringList;


namespace SBDC
{
#region Interface TElDCSignatureMessage
/// <summary>
/// Message holding a signature type, signature bytes, signature parameters and a list of targets,
/// each stored as a named child node.
/// </summary>
[ComVisible(true)]
public class TElDCSignatureMessage : TElDCBaseMessage
{
	/// <summary>
	/// Targets list owned by the message; created in each constructor, freed in Destroy, and saved
	/// as repeated Target children under Targets.
	/// </summary>
	protected TElStringList FTargets;
	protected string FSignatureType;
	/// <summary>
	/// Signature bytes; start as an empty array, not null.
	/// </summary>
	protected byte[] FSignature;
	protected TElStringList FSignatureParams;

	/// <summary>
	/// Static entry that forwards to the MetaClass singleton, so the type string is defined in one
	/// place.
	/// </summary>
	protected internal static string GetMessageTypeID()
	{
        return TElDCSignatureMessage.MetaClass.fInstance.GetMessageTypeID();
	}

	/// <summary>
	/// The signature bytes are turned into text with BinaryToString, and CustomLoadFromNode reads
	/// them back with Base16DecodeString, so the two must agree on that text form.
	/// </summary>
	protected override void CustomSaveToNode(TElDCNode Node)
	{
		Node.AddNode("SigType", FSignatureType);
		Node.AddNode("SigValue", SBUtils.__Global.BinaryToString(FSignature));
		Node.AddNode("SigParams", FSignatureParams, "Param");
		Node.AddNode("Targets", FTargets, "Target");
	}

	/// <summary>
	/// Targets are cleared first so a reload does not keep entries from an earlier load; SigType
	/// and SigValue fall back to empty strings when absent.
	/// </summary>
	protected override void CustomLoadFromNode(TElDCNode Node)
	{
		FTargets.Clear();
		FSignatureType = Node.ReadString("SigType", "", false);
		FSignature = SBEncoding.__Global.Base16DecodeString(Node.ReadString("SigValue", "", false));
		Node.ReadStringList("SigParams", FSignatureParams, false);
		Node.ReadStringList("Targets", FTargets, false);
	}

	public TElDCSignatureMessage() : base()
	{
		FTargets = new TElStringList();
		FSignatureType = "";
		FSignature = SBUtils.__Global.EmptyArray();
		FSignatureParams = new TElStringList();
	}

	/// <summary>
	/// OrigMessage goes only to the base constructor; the signature fields get the same empty
	/// defaults as in the parameterless constructor.
	/// </summary>
	public TElDCSignatureMessage(TElDCBaseMessage OrigMessage) : base(OrigMessage)
	{
		FTargets = new TElStringList();
		FSignatureType = "";
		FSignature = SBUtils.__Global.EmptyArray();
		FSignatureParams = new TElStringList();
	}

	/// <summary>
	/// Both owned lists are freed through FreeAndNil, which leaves the fields null, before the base
	/// class releases its own state.
	/// </summary>
	public override void Destroy()
	{
		object TempObj = FTargets;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FTargets = (TElStringList)TempObj;

		TempObj = FSignatureParams;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FSignatureParams = (TElStringList)TempObj;

		base.Destroy();
	}

	/// <summary>
	/// A source that is not a signature message is rejected before anything changes. Otherwise the
	/// base fields are copied first, the lists are refilled through Assign, and the bytes are
	/// copied with CloneArray so the two messages never share one array.
	/// </summary>
	public override void Assign(TElDCBaseMessage Source)
	{
		if (!(Source is TElDCSignatureMessage))
			throw new EElDCMessageError("Bad object type");

		base.Assign(Source);
		FTargets.Assign((Source as TElDCSignatureMessage).Targets);
		FSignatureType = (Source as TElDCSignatureMessage).SignatureType;
		FSignature = SBUtils.__Global.CloneArray((Source as TElDCSignatureMessage).Signature);
		FSignatureParams.Assign((Source as TElDCSignatureMessage).SignatureParams);
	}

	/// <summary>
	/// Builds an empty instance and fills it through Assign, so the copy carries every field that
	/// Assign copies.
	/// </summary>
	public override TElDCBaseMessage Clone()
	{
		TElDCBaseMessage Result = (TElDCBaseMessage) new TElDCSignatureMessage();
		Result.Assign(this);
		return Result;
	}

	public TElStringList Targets
	{
		get
		{
			return FTargets;
		}
	}

	public string SignatureType
	{
		get
		{
			return FSignatureType;
		}
		set
		{
			FSignatureType = value;
		}
	}

	/// <summary>
	/// The setter stores the given array without copying it, so later changes to the caller's array
	/// show up in the message.
	/// </summary>
	public byte[] Signature
	{
		get
		{
			return FSignature;
		}
		set
		{
			FSignature = value;
		}
	}

	public TElStringList SignatureParams
	{
		get
		{
			return FSignatureParams;
		}
	}

	public override TElDCBaseMessage.MetaClass GetMetaClass()
	{
		return TElDCSignatureMessage.MetaClass.fInstance;
	}

	/// <summary>
	/// Per-type descriptor used by the factory: it gives the type string and the runtime type, and
	/// it creates new instances. The static constructor builds exactly one instance.
	/// </summary>
	public class MetaClass : TElDCBaseMessage.MetaClass
	{
		internal static readonly TElDCSignatureMessage.MetaClass fInstance;
        public MetaClass() : base() {}

		public static TElDCSignatureMessage.MetaClass Instance
		{
			get
			{
				return fInstance;
			}
		}

		public override Type ActualType
		{
			get
			{
				return typeof(TElDCSignatureMessage);
			}
		}

		static MetaClass()
		{
			fInstance = new TElDCSignatureMessage.MetaClass();
		}

		/// <summary>
		/// TElDCMessageFactory.CreateInstance compares this value, lower-cased, with the
		/// MessageType read from a node.
		/// </summary>
		protected internal override string GetMessageTypeID()
		{
			return "Message.Sig";
		}

		/// <summary>
		/// Lets the factory create this class through the base MetaClass without naming the type.
		/// </summary>
		public override object @new()
		{
			return new TElDCSignatureMessage();
		}

		public override object @new(TElDCBaseMessage OrigMessage)
		{
		    return new TElDCSignatureMessage(OrigMessage);
		}
	}
}
#endregion


#region Interface TElDCBatchMessage
/// <summary>
/// Message that contains an ordered list of other messages, of any registered type, and saves each
/// one as a child node.
/// </summary>
[ComVisible(true)]
public class TElDCBatchMessage : TElDCBaseMessage
{
	/// <summary>
	/// Holds the contained messages. Clear, Remove and Destroy call Free on them, so the batch owns
	/// whatever is in this list.
	/// </summary>
	protected ArrayList FMessages;

	protected internal static string GetMessageTypeID()
	{
		return TElDCBatchMessage.MetaClass.fInstance.GetMessageTypeID();
	}

	/// <summary>
	/// Each message is written to its own child named BatchElement, in list order; three messages
	/// give three BatchElement children at indexes 0 to 2.
	/// </summary>
	protected override void CustomSaveToNode(TElDCNode Node)
	{
		int I, C;

		C = FMessages.Count - 1;
		for (I = 0; I <= C; I++)
		{
			int TempInt1 = Node.AddNode();
			Node[TempInt1].Name = "BatchElement";
			(FMessages[I] as TElDCBaseMessage).SaveToNode(Node[TempInt1]);
		}
	}

	/// <summary>
	/// Clear first frees the current messages. A temporary factory rebuilds each message, and only
	/// children named exactly BatchElement are used. The comparison is case-sensitive, so other
	/// children are skipped. The finally block frees the factory even when CreateInstance throws,
	/// and any messages added before the exception stay in the list.
	/// </summary>
	protected override void CustomLoadFromNode(TElDCNode Node)
	{
		int I, C;

		Clear();
		I = 0;
        TElDCMessageFactory TempObj1 = new TElDCMessageFactory();
        try
        {
            {
                C = Node.NodeCount - 1;
                for (I = 0; I <= C; I++)
                    if (Node[I].Name == "BatchElement")
                    {
                        TElDCBaseMessage TempMessage;
                        TempMessage = TempObj1.CreateInstance(Node[I]);
                        FMessages.Add(TempMessage);
                    }
            }
        }
        finally
        {
            object TempObj = TempObj1;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            TempObj1 = (TElDCMessageFactory)TempObj;
        }
    }

	/// <summary>
	/// There is no range check, so an Index outside 0 to Count-1 raises the ArrayList exception.
	/// </summary>
	protected TElDCBaseMessage GetMessage(int Index)
	{
		return FMessages[Index] as TElDCBaseMessage;
	}

	protected int GetCount()
	{
		return FMessages.Count;
	}

	public TElDCBatchMessage() : base()
	{
		FMessages = new ArrayList();
	}

	/// <summary>
	/// The list starts empty; no messages are taken from OrigMessage.
	/// </summary>
	public TElDCBatchMessage(TElDCBaseMessage OrigMessage) : base(OrigMessage)
	{
		FMessages = new ArrayList();
	}

	/// <summary>
	/// Clear frees the contained messages before the list itself is freed and the base state is
	/// released.
	/// </summary>
	public override void Destroy()
	{
		Clear();
		object TempObj = FMessages;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FMessages = (ArrayList)TempObj;
		base.Destroy();
	}

	/// <summary>
	/// The type is checked before anything changes. The list is then refilled with a Clone of each
	/// source message, so the two batches never share message objects.
	/// </summary>
	public override void Assign(TElDCBaseMessage Source)
	{
		int I, C;

		if (!(Source is TElDCBatchMessage))
			throw new EElDCMessageError("Bad object type");

		base.Assign(Source);
		FMessages.Clear();
		C = (Source as TElDCBatchMessage).FMessages.Count - 1;
		for (I = 0; I <= C; I++)
            FMessages.Add(((Source as TElDCBatchMessage).FMessages[I] as TElDCBaseMessage)
                .Clone());
	}

	public override TElDCBaseMessage Clone()
	{
		TElDCBaseMessage Result = (TElDCBaseMessage) new TElDCBatchMessage();
		Result.Assign(this);
		return Result;
	}

	/// <summary>
	/// With CreateCopy false the batch stores Message itself and later frees it in Clear, Remove or
	/// Destroy, so the caller hands over ownership. With true it stores a clone and the caller
	/// keeps the original. Returns the index from ArrayList.Add, for example 0 for the first
	/// message.
	/// </summary>
	public int Add(TElDCBaseMessage Message, bool CreateCopy)
	{
        TElDCBaseMessage tempObj;
        if (CreateCopy)
        {
            tempObj = Message.Clone();
        }
        else
        {
            tempObj = Message;
        }
        return this.FMessages.Add(tempObj);
	}

	/// <summary>
	/// The message is freed before its slot is removed, and later messages then shift down by one
	/// index.
	/// </summary>
	public void Remove(int Index)
	{
        ((this.FMessages[Index] as TElDCBaseMessage)).Free();
		FMessages.RemoveAt(Index);
	}

	/// <summary>
	/// Frees every message and then empties the list; on an empty batch only the final Clear runs.
	/// </summary>
	public void Clear()
	{
		int I, C;

		C = FMessages.Count - 1;
		for (I = 0; I <= C; I++)
            ((FMessages[I] as TElDCBaseMessage)).Free();
        FMessages.Clear();
	}

	[IndexerName("Messages")]
	public TElDCBaseMessage this[int Index]
	{
		get
		{
			return GetMessage(Index);
		}
	}

	public int Count
	{
		get
		{
			return GetCount();
		}
	}

	public override TElDCBaseMessage.MetaClass GetMetaClass()
	{
		return TElDCBatchMessage.MetaClass.fInstance;
	}

	public class MetaClass : TElDCBaseMessage.MetaClass
	{
		internal static readonly TElDCBatchMessage.MetaClass fInstance;
        public MetaClass() : base() {}

		public static TElDCBatchMessage.MetaClass Instance
		{
			get
			{
				return fInstance;
			}
		}

		public override Type ActualType
		{
			get
			{
				return typeof(TElDCBatchMessage);
			}
		}

		static MetaClass()
		{
			fInstance = new TElDCBatchMessage.MetaClass();
		}

		protected internal override string GetMessageTypeID()
		{
			return "Message.Batch";
		}

		public override object @new()
		{
			return new TElDCBatchMessage();
		}

		public override object @new(TElDCBaseMessage OrigMessage)
		{
			return new TElDCBatchMessage(OrigMessage);
		}
	}
}
#endregion


#region Interface TElDCMessageFactory
/// <summary>
/// Turns a node tree or stream into the matching message object by looking up the node's
/// MessageType among registered MetaClass singletons.
/// </summary>
[ComVisible(true)]
public class TElDCMessageFactory : TSBDisposableBase
{
	/// <summary>
	/// MetaClass singletons in registration order; CreateInstance searches in this order and stops
	/// at the first match.
	/// </summary>
	protected ArrayList FRegisteredClasses;

	/// <summary>
	/// Registers the ten built-in message types, so every new factory recognizes them without
	/// further setup.
	/// </summary>
	protected void RegisterDefaultMessageClasses()
	{
		RegisterClass(TElDCBaseMessage.MetaClass.Instance);
		RegisterClass(TElDCOperationRequestMessage.MetaClass.Instance);
		RegisterClass(TElDCOperationResponseMessage.MetaClass.Instance);
		RegisterClass(TElDCBatchMessage.MetaClass.Instance);
		RegisterClass(TElDCMessageMDCMessage.MetaClass.Instance);
		RegisterClass(TElDCUnsupportedMessage.MetaClass.Instance);
		RegisterClass(TElDCErrorMessage.MetaClass.Instance);
		RegisterClass(TElDCDataMessage.MetaClass.Instance);
		RegisterClass(TElDCParametersMessage.MetaClass.Instance);
		RegisterClass(TElDCSignatureMessage.MetaClass.Instance);
	}

	/// <summary>
	/// The defaults are registered here, so later RegisterClass calls only append after them.
	/// </summary>
	public TElDCMessageFactory() : base()
	{
		FRegisteredClasses = new ArrayList();
		RegisterDefaultMessageClasses();
	}

	public override void Destroy()
	{
		object TempObj = FRegisteredClasses;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FRegisteredClasses = (ArrayList)TempObj;
		base.Destroy();
	}

	/// <summary>
	/// Parses Stream with the given Encoding into a temporary node, builds the message from it, and
	/// frees the node in finally even when parsing fails.
	/// </summary>
	public TElDCBaseMessage CreateInstance(Stream Stream, TElDCEncoding Encoding)
	{
		TElDCBaseMessage Result;
		TElDCNode Node;

		Node = new TElDCNode();
        try
        {
            Node.LoadFromStream(Stream, 0, Encoding);
            Result = CreateInstance(Node);
        }
        finally
        {
            object TempObj = Node;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            Node = (TElDCNode)TempObj;
        }
		return Result;
	}

	/// <summary>
	/// MessageType and each registered type string are lower-cased before comparing, so
	/// "message.SIG" matches "Message.Sig" and yields a loaded TElDCSignatureMessage. When nothing
	/// matches, the result is a new TElDCUnsupportedMessage that is not loaded from Node.
	/// </summary>
	public TElDCBaseMessage CreateInstance(TElDCNode Node)
	{
		string MsgType;
		int I, C;

		TElDCBaseMessage Result = null;
		MsgType = Node.ReadString("MessageType", "", true);
		C = FRegisteredClasses.Count - 1;
		for (I = 0; I <= C; I++)
		{
			TElDCBaseMessage.MetaClass Cls;
			Cls = FRegisteredClasses[I] as TElDCBaseMessage.MetaClass;
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Cls.GetMessageTypeID()), SBStrUtils.__Global.LowerCase(MsgType)) == 0)
			{
				Result = Cls.@new() as TElDCBaseMessage;
				Result.LoadFromNode(Node);
				break;
			}
		}
		if (Result == null)
			Result = (TElDCBaseMessage) new TElDCUnsupportedMessage();
		return Result;
	}

	/// <summary>
	/// Appends without checking for duplicates. Because the search takes the first match, a class
	/// registered with a type string already present is never chosen.
	/// </summary>
	public void RegisterClass(TElDCBaseMessage.MetaClass Cls)
	{
		FRegisteredClasses.Add(Cls);
	}
}
#endregion


#region Interface TElDCAsyncState
/// <summary>
/// Saveable state made of a message batch, a type, subtypes, a generator string, user data and an
/// optional nested state that this state may own.
/// </summary>
[ComVisible(true)]
public class TElDCAsyncState : TSBDisposableBase
{
	/// <summary>
	/// Messages carried by the state; saved under the RootMessage child.
	/// </summary>
	protected TElDCBatchMessage FMessages;
	protected string FStateType;
	protected TElStringList FStateSubtypes;
	protected string FGenerator;
	protected byte[] FUserData;
	/// <summary>
	/// Nested state. FReleaseInnerState says whether this object frees it in Destroy, Clear and
	/// LoadFromNode.
	/// </summary>
	protected TElDCAsyncState FInnerState;
	protected bool FReleaseInnerState;

	/// <summary>
	/// Copies the array, so callers can change their own array after setting UserData.
	/// </summary>
	protected void SetUserData(byte[] V)
	{
		FUserData = SBUtils.__Global.CloneArray(V);
	}

	/// <summary>
	/// Starts with a generic state type, an empty batch and no inner state, and owns nothing
	/// nested.
	/// </summary>
	public TElDCAsyncState() : base()
	{
		FMessages = new TElDCBatchMessage();
        FStateType = @"State.Generic";
		FGenerator = "SecureBlackbox 16.0.320.0 (.NET edition)";
		FStateSubtypes = new TElStringList();
		FUserData = SBUtils.__Global.EmptyArray();
		FInnerState = null;
		FReleaseInnerState = false;
	}

	/// <summary>
	/// Wraps an existing state. With ReleaseOnDestruction true, this state frees InnerState when it
	/// is destroyed or cleared, so the caller must not free it as well.
	/// </summary>
	public TElDCAsyncState(TElDCAsyncState InnerState, bool ReleaseOnDestruction) : this()
	{
		FInnerState = InnerState;
		FReleaseInnerState = ReleaseOnDestruction;
	}

	/// <summary>
	/// The nested state is freed only when this object owns it; a borrowed one is left to its
	/// owner.
	/// </summary>
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FStateType);
		SBUtils.__Global.ReleaseString(ref FGenerator);
		SBUtils.__Global.ReleaseArray(ref FUserData);

		object TempObj = FMessages;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FMessages = (TElDCBatchMessage)TempObj;

		TempObj = FStateSubtypes;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FStateSubtypes = (TElStringList)TempObj;
		if (FReleaseInnerState)
		{
			TempObj = FInnerState;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FInnerState = (TElDCAsyncState)TempObj;
		}
		base.Destroy();
	}

	/// <summary>
	/// Resets the fields, and the batch frees its messages. An owned inner state is freed and a
	/// borrowed one is only dropped; FReleaseInnerState keeps its value.
	/// </summary>
	public void Clear()
	{
        FStateType = "";
        FGenerator = "";
		FUserData = SBUtils.__Global.EmptyArray();
		FMessages.Clear();
		FStateSubtypes.Clear();
		if (FReleaseInnerState)
		{
			object TempObj = FInnerState;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FInnerState = (TElDCAsyncState)TempObj;
		}
		else
			FInnerState = null;
	}

	/// <summary>
	/// Deep copy: messages, subtypes and user data are copied and the inner state is cloned
	/// recursively. The result is marked as owning its inner state.
	/// </summary>
	public TElDCAsyncState Clone()
	{
		TElDCAsyncState Result;

		Result = new TElDCAsyncState();
		Result.FMessages.Assign(FMessages);
		Result.FStateType = FStateType;
		Result.FStateSubtypes.Assign(FStateSubtypes);
		Result.FGenerator = FGenerator;
		Result.FUserData = SBUtils.__Global.CloneArray(FUserData);
		if (FInnerState != null)
			Result.FInnerState = FInnerState.Clone();
		Result.FReleaseInnerState = true;
		return Result;
	}

	/// <summary>
	/// Clear runs first, so with CopyMessages false the batch ends empty instead of keeping old
	/// messages. A source inner state is copied into a new owned state with the same CopyMessages
	/// flag, level by level. Without one, this state keeps no inner state and owns nothing nested.
	/// </summary>
	public void Assign(TElDCAsyncState State, bool CopyMessages)
	{
		Clear();
		FStateType = State.FStateType;
		FStateSubtypes.Assign(State.FStateSubtypes);
		FGenerator = State.FGenerator;
		FUserData = SBUtils.__Global.CloneArray(State.FUserData);
		if (State.FInnerState != null)
		{
			if (FInnerState != null && FReleaseInnerState)
			{
				object TempObj = FInnerState;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FInnerState = (TElDCAsyncState)TempObj;
			}
			FInnerState = new TElDCAsyncState();
			FInnerState.Assign(State.FInnerState, CopyMessages);
			FReleaseInnerState = true;
		}
		else
			FReleaseInnerState = false;
		if (CopyMessages)
			FMessages.Assign(State.FMessages);
	}

	/// <summary>
	/// Writes the fields as children of Node but does not name Node, so the caller must set the
	/// name that LoadFromNode checks. The batch goes under RootMessage and an inner state under
	/// InnerState, recursively for deeper levels.
	/// </summary>
	public void SaveToNode(TElDCNode Node)
	{
		int Idx;

		if (SBUtils.__Global.GetTimeLen() != 1)
			__Global.TickCounter();
		Node.AddNode("Type", FStateType);
		Node.AddNode("Subtypes", FStateSubtypes, "Subtype");
		Node.AddNode("Generator", FGenerator);
		Node.AddNode("UserData", SBUtils.__Global.BinaryToString(FUserData));
		Idx = Node.AddNode();
		Node[Idx].Name = "RootMessage";
		FMessages.SaveToNode(Node[Idx]);
		if (FInnerState != null)
		{
			Idx = Node.AddNode();
			Node[Idx].Name = "InnerState";
			FInnerState.SaveToNode(Node[Idx]);
		}
	}

	/// <summary>
	/// The root node gets the name that LoadFromNode requires, so a stream written here can be read
	/// by LoadFromStream. The temporary node is freed in finally.
	/// </summary>
	public void SaveToStream(Stream Stream, TElDCEncoding Encoding)
	{
		TElDCNode TempNode;

		TempNode = new TElDCNode();
        try
        {
            TempNode.Name = "SecureBlackboxAsyncState";
            SaveToNode(TempNode);
            TempNode.SaveToStream(Stream, Encoding);
        }
        finally
        {
            object TempObj = TempNode;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            TempNode = (TElDCNode)TempObj;
        }
	}

	/// <summary>
	/// Rejects a node whose lower-cased name is not the expected state name, before anything
	/// changes. The fields replace current values, and StateType defaults to State.Generic when
	/// absent. Only the first RootMessage and the first InnerState child are used, and both are
	/// matched case-insensitively.
	/// </summary>
	public void LoadFromNode(TElDCNode Node)
	{
		int I, C;
 		object TempObj;

		if (SBUtils.__Global.GetTimeLen() != 1)
			__Global.TickCounter();
        if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node.Name), "secureblackboxasyncstate") != 0)
            throw new EElDCAsyncStateError("Bad asynchronous state format");
 		// An owned inner state is freed first so that a nested state found below can replace it.
 		if (FReleaseInnerState)
		{
			TempObj = FInnerState;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FInnerState = (TElDCAsyncState)TempObj;
		}
		FStateType = Node.ReadString("Type", "State.Generic", false);
		Node.ReadStringList("Subtypes", FStateSubtypes, false);
		FGenerator = Node.ReadString("Generator", "", false);
		FUserData = SBEncoding.__Global.Base16DecodeString(Node.ReadString("UserData", "", false));
		C = Node.NodeCount - 1;
		for (I = 0; I <= C; I++)
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node[I].Name), "rootmessage") == 0)
			{
				FMessages.LoadFromNode(Node[I]);
				break;
			}

		C = Node.NodeCount - 1;
		for (I = 0; I <= C; I++)
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node[I].Name), "innerstate") == 0)
			{
				// The child is named InnerState, which the name check in the recursive call would
				// reject. It is renamed for that call and its name restored afterwards, so the
				// tree is left as given.
				FInnerState = new TElDCAsyncState();
				FReleaseInnerState = true;
				string TempName = Node[I].Name;
				Node[I].Name = "SecureBlackboxAsyncState";
				FInnerState.LoadFromNode(Node[I]);
				Node[I].Name = TempName;
				break;
			}
	}

	/// <summary>
	/// Parses the stream into a temporary node, loads from it, and frees the node in finally, even
	/// when the name check throws.
	/// </summary>
	public void LoadFromStream(Stream Stream, TElDCEncoding Encoding)
	{
		TElDCNode TempNode;

		TempNode = new TElDCNode();
        try
        {
            TempNode.LoadFromStream(Stream, 0, Encoding);
            LoadFromNode(TempNode);
        }
        finally
        {
            object TempObj = TempNode;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            TempNode = (TElDCNode)TempObj;
        }
	}

	/// <summary>
	/// Case-insensitive, so "Foo" is found when the list holds "FOO"; returns false for an empty
	/// list.
	/// </summary>
	public bool SubtypePresent(string Subtype)
	{
		bool Result;
		int I, C;

		Result = false;
		C = FStateSubtypes.Count - 1;
		for (I = 0; I <= C; I++)
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(FStateSubtypes[I]), SBStrUtils.__Global.LowerCase(Subtype)) == 0)
			{
				Result = true;
				break;
			}
		return Result;
	}

	/// <summary>
	/// Compares exact runtime types, so a subclass of MsgType.ActualType does not match. Null
	/// entries are skipped through ?., and the first match wins.
	/// </summary>
	public TElDCBaseMessage FindMessageByType(TElDCBaseMessage.MetaClass MsgType)
	{
		int i, c;

		TElDCBaseMessage Result = null;
		c = Messages.Count - 1;
		for (i = 0; i <= c; i++)
			if (Messages[i]?.GetType() == MsgType.ActualType)
			{
				Result = Messages[i];
				break;
			}
		return Result;
	}

	/// <summary>
	/// Compares lower-cased names and returns the first message whose Name matches, or null when
	/// none does.
	/// </summary>
	public TElDCBaseMessage FindMessageByName(string Name)
	{
		int i, c;

		TElDCBaseMessage Result = null;
		c = Messages.Count - 1;
		for (i = 0; i <= c; i++)
			if (SBStrUtils.__Global.LowerCase(Messages[i].Name) == SBStrUtils.__Global.LowerCase(Name))
			{
				Result = Messages[i];
				break;
			}
		return Result;
	}

	public TElDCBatchMessage Messages
	{
		get
		{
			return FMessages;
		}
	}

	public string StateType
	{
		get
		{
			return FStateType;
		}
		set
		{
			FStateType = value;
		}
	}

	public TElStringList StateSubtypes
	{
		get
		{
			return FStateSubtypes;
		}
	}

	public byte[] UserData
	{
		get
		{
			return FUserData;
		}
		set
		{
			SetUserData(value);
		}
	}

	/// <summary>
	/// Read-only; it changes only through the constructor, Clear, Clone, Assign and LoadFromNode.
	/// </summary>
	public string Generator
	{
		get
		{
			return FGenerator;
		}
	}

	public TElDCAsyncState InnerState
	{
		get
		{
			return FInnerState;
		}
	}
}
#endregion


#region Interface TElDCAsyncStateCollection
/// <summary>
/// List of asynchronous states with collection-level user data, which can be saved to and loaded
/// from one node tree or stream.
/// </summary>
[ComVisible(true)]
public class TElDCAsyncStateCollection : TSBDisposableBase
{
	/// <summary>
	/// When true, Remove, Clear and Destroy free the states they drop; when false they only forget
	/// them.
	/// </summary>
	protected internal bool FOwnsObjects;
	protected internal ArrayList FStates;
	/// <summary>
	/// Collection-level user data, saved next to the states; SetUserData stores a copy.
	/// </summary>
	protected internal byte[] FUserData;

	protected internal TElDCAsyncState GetState(int Index)
	{
		return FStates[Index] as TElDCAsyncState;
	}

	protected internal int GetCount()
	{
		return FStates.Count;
	}

	protected internal void SetUserData(byte[] V)
	{
		FUserData = SBUtils.__Global.CloneArray(V);
	}

	public TElDCAsyncStateCollection(bool OwnsObjects) : base()
	{
		FOwnsObjects = OwnsObjects;
		FStates = new ArrayList();
	}

	public override void Destroy()
	{
		Clear();
		object TempObj = FStates;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FStates = (ArrayList)TempObj;
		base.Destroy();
	}

	/// <summary>
	/// With Clone true a deep copy is stored and the caller keeps State. With false State itself is
	/// stored, and when OwnsObjects is set the collection frees it later. Returns the new index.
	/// </summary>
	public int Add(TElDCAsyncState State, bool Clone)
	{
		TElDCAsyncState TempState;
		if (Clone)
			TempState = State.Clone();
		else
			TempState = State;
   		return FStates.Add(TempState);
	}

	/// <summary>
	/// The slot is removed before the state is freed, so the list never holds a freed state.
	/// </summary>
	public void Remove(int Index)
	{
		TElDCAsyncState State;

		State = FStates[Index] as TElDCAsyncState;
		FStates.RemoveAt(Index);
		if (FOwnsObjects)
		{
			object TempObj = State;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			State = (TElDCAsyncState)TempObj;
		}
	}

	/// <summary>
	/// Each state is freed only when the collection owns it; the list is emptied either way.
	/// </summary>
	public void Clear()
	{
		int I, C;

		if (FOwnsObjects)
		{
			C = FStates.Count - 1;
			for (I = 0; I <= C; I++)
            {
				object TempObj = (FStates[I] as TElDCAsyncState);
                SBUtils.__Global.FreeAndNil(ref TempObj);
            }
		}
		FStates.Clear();
	}

	/// <summary>
	/// Returns the index of the first state whose UserData has the same content, compared with
	/// CompareContent. Returns -1 when no state matches, which includes an empty collection.
	/// </summary>
	public int FindState(byte[] UserData)
	{
		int Result;
		int I, C;

		Result = -1;
		C = FStates.Count - 1;
		for (I = 0; I <= C; I++)
			if (SBUtils.__Global.CompareContent((FStates[I] as TElDCAsyncState).UserData, UserData))
			{
				Result = I;
				break;
			}
		return Result;
	}

	/// <summary>
	/// Names Node itself, then writes the type, the user data and a States child. Each state goes
	/// into a child with the name that the state's LoadFromNode checks, so it can be read back
	/// without renaming.
	/// </summary>
	public void SaveToNode(TElDCNode Node)
	{
		int I, C;
		int Idx;
		TElDCNode RootNode;

		Node.Name = "SecureBlackboxAsyncStateCollection";
		Node.AddNode("Type", "StateCollection.Generic");
		Node.AddNode("UserData", SBUtils.__Global.BinaryToString(FUserData));
		Idx = Node.AddNode();
		RootNode = Node[Idx];
		RootNode.Name = "States";
		C = FStates.Count - 1;
		for (I = 0; I <= C; I++)
		{
			Idx = RootNode.AddNode();
			RootNode[Idx].Name = "SecureBlackboxAsyncState";
			(FStates[I] as TElDCAsyncState).SaveToNode(RootNode[Idx]);
		}
	}

	public void SaveToStream(Stream Stream, TElDCEncoding Encoding)
	{
		TElDCNode TempNode;

		TempNode = new TElDCNode();
        try
        {
            TempNode.Name = "SecureBlackboxAsyncStateCollection";
            SaveToNode(TempNode);
            TempNode.SaveToStream(Stream, Encoding);
        }
        finally
        {
            object TempObj = TempNode;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            TempNode = (TElDCNode)TempObj;
        }
	}

	/// <summary>
	/// Checks the root name case-insensitively, reads the user data, and reads states only from the
	/// first States child. Loaded states are added after any already in the list.
	/// </summary>
	public void LoadFromNode(TElDCNode Node)
	{
		int I, J, C, C1;
		TElDCNode RootNode;
		TElDCAsyncState TempState;

		if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node.Name), "secureblackboxasyncstatecollection") != 0)
            throw new EElDCAsyncStateError("Bad asynchronous state format");
 		FUserData = SBEncoding.__Global.Base16DecodeString(Node.ReadString("UserData", "", false));
		C = Node.NodeCount - 1;
		for (I = 0; I <= C; I++)
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node[I].Name), "states") == 0)
			{
				RootNode = Node[I];
				C1 = RootNode.NodeCount - 1;
				for (J = 0; J <= C1; J++)
				{
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(RootNode[J].Name), "secureblackboxasyncstate") == 0)
					{
						TempState = new TElDCAsyncState();
                        try
                        {
                            TempState.LoadFromNode(RootNode[J]);
                            FStates.Add(TempState);
                        }
                        catch (Exception E)
                        {
                            // If the handler returns true the exception propagates. Otherwise the
                            // half-loaded state is freed and loading goes on with the next child,
                            // so one unreadable state is skipped.
                            if (SBUtils.__Global.DefaultExceptionHandler(E))
							    throw;

						    object TempObj = TempState;
						    SBUtils.__Global.FreeAndNil(ref TempObj);
						    TempState = (TElDCAsyncState)TempObj;
                        }
					}
				}
				break;
			}
	}

	/// <summary>
	/// The temporary node is freed in finally, including when LoadFromNode throws on a wrongly
	/// named root.
	/// </summary>
	public void LoadFromStream(Stream Stream, TElDCEncoding Encoding)
	{
		TElDCNode TempNode;

		TempNode = new TElDCNode();
        try
        {
            TempNode.LoadFromStream(Stream, 0, Encoding);
            LoadFromNode(TempNode);
        }
        finally
        {
            object TempObj = TempNode;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            TempNode = (TElDCNode)TempObj;
        }
	}

	public byte[] UserData
	{
		get
		{
			return FUserData;
		}
		set
		{
			SetUserData(value);
		}
	}

	[IndexerName("States")]
	public TElDCAsyncState this[int Index]
	{
		get
		{
			return GetState(Index);
		}
	}

	public int Count
	{
		get
		{
			return GetCount();
		}
	}
}

#endregion


#region EElDCMessageError Exception

/// <summary>
/// Error type raised in this code when Assign gets a source of the wrong class; each constructor
/// passes its arguments unchanged to the base constructor.
/// </summary>
[ComVisible(true)]
public class EElDCMessageError : ESecureBlackboxError
{
    public EElDCMessageError(string AMessage) : base(AMessage) {}

    public EElDCMessageError(int AErrorCode, string AMessage)
        : base(AErrorCode, AMessage) {}

    public EElDCMessageError(int AErrorCode, int ASupplErrorCode, string AMessage)
        : base(AErrorCode, ASupplErrorCode, AMessage) {}

    public EElDCMessageError(int AErrorCode, string AMessage,
        Exception InnerException)
        : base(AErrorCode, AMessage, InnerException) {}

    public EElDCMessageError(int AErrorCode, string AMessage,
        bool AInsertErrorCodeToMessage)
        : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

    public EElDCMessageError(int AErrorCode, string AMessageFormat, string Param1)
        : base(AErrorCode, AMessageFormat, Param1) {}

    public EElDCMessageError(int AErrorCode, string AMessageFormat, int Param1)
        : base(AErrorCode, AMessageFormat, Param1) {}

    public EElDCMessageError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2) {}

    public EElDCMessageError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2) {}

    public EElDCMessageError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2) {}

    public EElDCMessageError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2) {}

    public EElDCMessageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
        : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

    public EElDCMessageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
        : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

    public EElDCMessageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
        : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

    public EElDCMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

    public EElDCMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

    public EElDCMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

    public EElDCMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

    public EElDCMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
}
#endregion

}
