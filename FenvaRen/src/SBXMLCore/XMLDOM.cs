/*
 * Provides the DOM node list, the named node map, character data and attribute nodes, and reads
 * and writes them through the document's parser. A node list holds no items. Each Length or
 * indexer call walks the children of its node again, or its whole subtree when deep, and filters
 * by namespace URI and local name, so it always reflects the current tree. The named node map is
 * an ArrayList of nodes keyed by qualified name or by namespace plus local name. It frees its
 * items when cleared and records each node's slot in fRelativeIndex. Character data and attributes
 * record a stream position and length while parsing, so their content can later be unloaded and
 * read back by seeking to that position. An attribute's value is never stored directly: it is
 * rebuilt from its text and entity-reference children.
 */
using System;
using System.Web;
using System.Runtime.InteropServices;
using System.Security;


using System.Collections;

using SBXMLDefs;
using SBStrUtils;
using SBUtils;

namespace SBXMLCore
{
	/// <summary>
	/// A filtered view over the children or descendants of one node. It has no storage of its own
	/// and recomputes every result on demand.
	/// </summary>
	[ComVisible(true)] 
public class TElXMLDOMNodeList : TSBDisposableBase
{
	/// <summary>
	/// NodeType value that marks an element; it is used when only elements are counted and to
	/// decide which children deep walks descend into.
	/// </summary>
	private const int ElementNode = 1;

	protected TElXMLDOMNode fNode;
	protected string fNamespaceURI;
	protected string fFilter;
	/// <summary>
	/// True when either the namespace or the name filter is something other than the "*" wildcard;
	/// when false, Filtering accepts every node without comparing strings.
	/// </summary>
	protected bool fFiltered;
	/// <summary>
	/// When false, only element children are counted or returned; when true, text and other node
	/// types are counted too.
	/// </summary>
	protected bool fAllNodes;
	protected bool fDeep;
	/// <summary>
	/// When true, Destroy frees fNode instead of only dropping the reference.
	/// </summary>
	protected bool fOwnNode;
	
	/// <summary>
	/// Each part matches on its own, and "*" matches anything. With namespace "*" and filter
	/// "item", a node matches whenever its LocalName is "item", whatever its NamespaceURI is.
	/// </summary>
	protected bool Filtering(TElXMLDOMNode n)
	{
		return fFiltered ? (((fNamespaceURI != "*") ? n.NamespaceURI == fNamespaceURI : true) 
			&& ((fFilter != "*") ? fFilter == n.LocalName : true)) : true;
	}
	
	/// <summary>
	/// Recomputed on every call by walking the children, so the cost grows with the number of
	/// children.
	/// </summary>
	protected int GetLength()
	{
		int Result = 0;
		if (!fDeep)
		{
			for (TElXMLDOMNode i = fNode.FirstChild; i != null; i = i.NextSibling)
			{
				if (((fAllNodes ? true : i.NodeType == ElementNode) ) && (Filtering(i)))
				{
					Result ++;
				}
			}

		}
		else
		{
			Result = GetDeepLength(fNode);
		}

		return Result;
	}
	
	/// <summary>
	/// Index counts down once for each matching child, and the child reached at zero is returned.
	/// An index past the end, or a negative one that never reaches zero, gives null and does not
	/// throw.
	/// </summary>
	protected TElXMLDOMNode GetItem(int Index)
	{
		TElXMLDOMNode Result = null;
		if (!fDeep)
		{
			for (TElXMLDOMNode i = fNode.FirstChild; i != null; i = i.NextSibling)
			{
				if (((fAllNodes ? true : i.NodeType == ElementNode) ) && (Filtering(i)))
				{
					if (Index == 0)
					{
						Result = i;
						return Result;
					}
					Index--;
				}
			}
		}
		else
		{
			Result = GetDeepItem(fNode, ref Index);
		}

		return Result;
	}
	
	/// <summary>
	/// Matches every direct child of any node type, with no namespace or name filter.
	/// </summary>
	public TElXMLDOMNodeList(TElXMLDOMNode aNode, bool aOwnNode = false) : 
		this(aNode, "*", "*", true, false, aOwnNode)
	{
	}
	
	/// <summary>
	/// Filters direct children by local name only; the namespace is left as the wildcard.
	/// </summary>
	public TElXMLDOMNodeList(TElXMLDOMNode aNode, string aFilter, bool aOwnNode = false) : 
		this(aNode, "*", aFilter, true, false, aOwnNode)
	{
	}
	
	public TElXMLDOMNodeList(TElXMLDOMNode aNode, string aFilter, bool aAllNodes, bool aDeep, bool aOwnNode = false) : 
		this(aNode, "*", aFilter, aAllNodes, aDeep, aOwnNode)
	{
	}
	
	public TElXMLDOMNodeList(TElXMLDOMNode aNode, string aNSURI, string aFilter, bool aOwnNode = false) : 
		this(aNode, aNSURI, aFilter, true, false, aOwnNode)
	{
	}
	
	public TElXMLDOMNodeList(TElXMLDOMNode aNode, string aNSURI, string aFilter, bool aAllNodes, bool aDeep, bool aOwnNode = false)
	{
		fNode = aNode;
		fNamespaceURI = aNSURI;
		fFilter = aFilter;
		// For example, ("*", "*") leaves filtering off, while ("*", "a") or ("urn", "*") turns it
		// on.
		fFiltered = (!(fFilter != "*")) ? fNamespaceURI != "*" : true;
		fAllNodes = aAllNodes;
		fDeep = aDeep;
		fOwnNode = aOwnNode;
	}
	
	
	/// <summary>
	/// Only a list built with aOwnNode set frees its node; other lists only drop the reference,
	/// because the node belongs to the tree.
	/// </summary>
	public override void Destroy()
	{
		if (fOwnNode)
		{
			object tmpRef = fNode;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			fNode = (TElXMLDOMNode)tmpRef;
		}
		else
			fNode = null;

		SBUtils.__Global.ReleaseString(ref fFilter);
		SBUtils.__Global.ReleaseString(ref fNamespaceURI);

		base.Destroy();
	}
	
	/// <summary>
	/// Every access walks from the first child again, so a loop from 0 to Length-1 does quadratic
	/// work on large nodes.
	/// </summary>
	public TElXMLDOMNode this[int index] {get { return GetItem(index); }}

	[CLSCompliantAttribute(false)]
	[global::System.Runtime.CompilerServices.SpecialName]
	public TElXMLDOMNode get_ItemDefault(int index)
	{
		return GetItem(index);
	}

	public int Length { get { return GetLength(); } }
	
	/// <summary>
	/// Pre-order count that leaves out the starting node itself. A matching child is counted first.
	/// The walk then descends only into element children, whatever fAllNodes is, so text children
	/// can be counted but are never descended into.
	/// </summary>
	private int GetDeepLength(TElXMLDOMNode Node)
	{
		int Result = 0;
		for (TElXMLDOMNode i = Node.FirstChild; i != null; i = i.NextSibling)
		{
			if ((fAllNodes ? true : i.NodeType == ElementNode))
			{
				if ((Filtering(i)))
				{
					Result ++;
				}
			}
			if (i.NodeType == ElementNode)
			{
				Result += GetDeepLength(i);
			}
		}

		return Result;
	}


	/// <summary>
	/// Visits nodes in the same pre-order as GetDeepLength, so indexes agree with Length. Index is
	/// shared by ref across the recursion, so one counter spans the whole subtree. If the root has
	/// children A (with child B) and C, and there is no filter, indexes 0, 1 and 2 give A, B and C.
	/// A null from a subtree means it was used up, and the walk goes on to the next sibling.
	/// </summary>
	private TElXMLDOMNode GetDeepItem(TElXMLDOMNode Node, ref int Index)
	{
		TElXMLDOMNode Result = null;
		for (TElXMLDOMNode i = Node.FirstChild; i != null; i = i.NextSibling)
		{
			if ((fAllNodes ? true : i.NodeType == ElementNode))
			{
				if ((Filtering(i)))
				{
					if (Index == 0)
					{
						Result = i;
						return Result;
					}
					Index--;
				}
			}
			if (i.NodeType == ElementNode)
			{
				Result = GetDeepItem(i, ref Index);
				if (Result != null)
					return Result;
			}
		}

		return Result;
	}
}

	/// <summary>
	/// An ArrayList of DOM nodes owned by one document and one owner node. Set operations replace
	/// an item in place or append it, and store its position in fRelativeIndex.
	/// </summary>
	[ComVisible(true)] 
public class TElXMLDOMNamedNodeMap : System.Collections.ArrayList, IDisposable, IElDisposalTarget
{
	private const int AttributeNode = 2;

	/// <summary>
	/// Dispose routes through this helper; Destroy does the actual cleanup.
	/// </summary>
	private TElDisposalHelper FDisposalHelper;
	
	protected internal TElXMLDOMDocument fOwnerDocument;
	protected internal TElXMLDOMNode fOwnerNode;
	
	protected internal TElXMLDOMNamedNodeMap(TElXMLDOMDocument aOwnerDoc, TElXMLDOMNode aOwner) : base()
	{
		FDisposalHelper = new TElDisposalHelper();
		fOwnerDocument = aOwnerDoc;
		fOwnerNode = aOwner;
	}
	
	/// <summary>
	/// ArrayList throws on an index out of range; an entry that is not a node comes back as null.
	/// </summary>
	protected internal TElXMLDOMNode GetItem(int index)
	{
		return base[index] as TElXMLDOMNode;
	}
	
	protected internal void SetItem(int index, TElXMLDOMNode aItem)
	{
		base[index] = (object)aItem;
	}
	
	protected internal int GetLength()
	{
		return this.Count;
	}

	/// <summary>
	/// Frees all items through Clear, then drops the owner references.
	/// </summary>
	public virtual void Destroy()
	{
		Clear();

		fOwnerDocument = null;
		fOwnerNode = null;
	}

	public void Dispose()
	{
		FDisposalHelper.DisposeOfMe(this, true);
	}

	/// <summary>
	/// The map owns its items: each one is freed and its slot set to null before the underlying
	/// list is emptied.
	/// </summary>
	public override void Clear()
	{
		for (int i = 0, stop_ = this.Count - 1; i <= stop_; i++)
		{
			this[i].Free();
			this[i] = null;
		}

		base.Clear();
	}
	
	/// <summary>
	/// Linear search on the qualified NodeName (prefix:local). The first match wins, and null means
	/// no match.
	/// </summary>
	public TElXMLDOMNode GetNamedItem(string Name)
	{
		TElXMLDOMNode Result = null;
		for (int i = 0, stop_ = this.Count - 1; i <= stop_; i++)
		{
			if (this[i].NodeName == Name)
			{
				Result =  this[i];
				break;
			}
		}

		return Result;
	}
	
	/// <summary>
	/// Rejects a node from another document. An attribute that already belongs to a map is
	/// rejected, and otherwise it is marked as belonging to this one before the search. A node with
	/// the same NodeName is replaced in its slot and returned, with its fRelativeIndex reset to 0.
	/// Otherwise arg is appended and null is returned.
	/// </summary>
	public TElXMLDOMNode SetNamedItem(TElXMLDOMNode arg)
	{
		TElXMLDOMNode Result = null;

		if (arg.fOwnerDocument != fOwnerDocument)
		{
			throw new EXMLDOMWrongDocument(725049, "NamedNodeMap.SetNamedItem");
		}

		if (arg.NodeType == AttributeNode)
		{
			if ((arg as TElXMLDOMAttr).fAttrOwner != null)
				throw new EXMLDOMInUseAttribute(725051, "NamedNodeMap.SetNamedItem");
			else
				(arg as TElXMLDOMAttr).fAttrOwner = this;
		}

		for (int i = 0, stop_ = this.Count - 1; i <= stop_; i++)
		{
			if (this[i].NodeName == arg.NodeName)
			{
				Result = this[i];
				this[i] = arg;
				arg.fRelativeIndex = i;
				Result.fRelativeIndex = 0;
				return Result;
			}
		}

		// An appended node's index equals the count before the Add; in a map of two items it
		// becomes 2.
		arg.fRelativeIndex = this.Count;
		this.Add(arg);

		return Result;
	}
	
	/// <summary>
	/// Finds the first node whose NodeName matches, clears its parent link and returns it; the list
	/// itself is not changed here. Throws EXMLDOMNotFound when no node matches.
	/// </summary>
	public TElXMLDOMNode RemoveNamedItem(string Name)
	{
		for (int i = 0, stop_ = this.Count - 1; i <= stop_; i++)
		{
			if (this[i].NodeName == Name)
			{
				TElXMLDOMNode Result = this[i];
				Result.fParentNode = null;
				return Result;
			}
		}
		throw new EXMLDOMNotFound(725011, "NamedNodeMap.RemoveNamedItem");
	}
	
	/// <summary>
	/// Both the namespace URI and the local name must match exactly; null means no match.
	/// </summary>
	public TElXMLDOMNode GetNamedItemNS(string aNSURI, string aName)
	{
		TElXMLDOMNode Result = null;
		for (int i = 0, stop_ = this.Count - 1; i <= stop_; i++)
		{
			if ((this[i].NamespaceURI == aNSURI) && (this[i].LocalName == aName))
			{
				Result =  this[i];
				break;
			}
		}

		return Result;
	}
	
	/// <summary>
	/// Same ownership and document checks, and the same replace-or-append result, as SetNamedItem,
	/// but matching uses the namespace rule below.
	/// </summary>
	public TElXMLDOMNode SetNamedItemNS(TElXMLDOMNode arg)
	{
		TElXMLDOMNode Result = null;
		if (arg.fOwnerDocument != fOwnerDocument)
		{
			throw new EXMLDOMWrongDocument(725049, "NamedNodeMap.SetNamedItemNS");
		}

		if (arg.NodeType == AttributeNode)
		{
			if ((arg as TElXMLDOMAttr).fAttrOwner != null)
				throw new EXMLDOMInUseAttribute(725051, "NamedNodeMap.SetNamedItemNS");
			else
				(arg as TElXMLDOMAttr).fAttrOwner = this;
		}

		for (int i = 0, stop_ = this.Count - 1; i <= stop_; i++)
		{
			// A slot matches when the local names are equal and either the namespace URIs are
			// equal and non-empty, or the prefixes are equal. For example, an existing a:x in
			// "urn" is replaced by b:x in "urn", and p:x with no namespace is replaced by another
			// p:x.
			if (( (this[i].NamespaceURI == arg.NamespaceURI) && (!string.IsNullOrEmpty(arg.NamespaceURI)) || (this[i].Prefix == arg.Prefix))
				&& (this[i].LocalName == arg.LocalName))
			{
				Result = this[i];
				this[i] = arg;
				arg.fRelativeIndex = i;
				Result.fRelativeIndex = 0;
				return Result;
			}
		}
		
		arg.fRelativeIndex = this.Count;
		this.Add(arg);

		return Result;
	}

	/// <summary>
	/// Matches on namespace URI and local name, and otherwise behaves like RemoveNamedItem.
	/// </summary>
	public TElXMLDOMNode RemoveNamedItemNS(string aNSURI, string aName)
	{
		for (int i = 0, stop_ = this.Count - 1; i <= stop_; i++)
		{
			if ((this[i].NamespaceURI == aNSURI) && (this[i].LocalName == aName))
			{
				TElXMLDOMNode Result = this[i];
				Result.fParentNode = null;
				return Result;
			}
		}
		throw new EXMLDOMNotFound(725011, "NamedNodeMap.RemoveNamedItemNS");
	}
	
	public TElXMLDOMNode this[int index] { get { return GetItem(index); } set { SetItem(index, value); } }

	[CLSCompliantAttribute(false)]
	[global::System.Runtime.CompilerServices.SpecialName]
	public TElXMLDOMNode get_ItemDefault(int index)
	{
		return GetItem(index);
	}

	[CLSCompliantAttribute(false)]
	[global::System.Runtime.CompilerServices.SpecialName]
	public void set_ItemDefault(int index, TElXMLDOMNode value)
	{
		SetItem(index, value);
	}


	public int Length { get { return GetLength(); } }
}

	/// <summary>
	/// Base for text-like nodes: it keeps the text in fNodeValue and uses fLoaded to tell whether
	/// that text is in memory or must be read again from the stream.
	/// </summary>
	[ComVisible(true)] 
public abstract class TElXMLDOMCharacterData : TElXMLDOMNode
{
	protected internal string fNodeValue;
	protected internal bool fLoaded;
	
	/// <summary>
	/// The bit mask that UnloadData must fully contain before this node drops its text.
	/// </summary>
	protected internal abstract short GetDelayLoadModeType();
	protected internal override bool GetLoaded()
	{
		return fLoaded;
	}

	protected internal override string GetNodeValue()
	{
		return fNodeValue;
	}
	
	protected internal override void SetNodeValue(string aValue)
	{
		fNodeValue = aValue;
	}
	
	protected internal TElXMLDOMCharacterData(TElXMLDOMDocument aOwner)
		: base(aOwner)
	{
		fNodeValue = SBXMLDefs.__Global.EmptyXMLString;
		fLoaded = true;
	}
	
	/// <summary>
	/// Bit 4 of Mode decides whether the text is stored or only skipped over while its span is
	/// recorded. On reload without that bit, nothing is read and true is returned; with it, the
	/// parser seeks back to fPosInStream. On a first parse, the current parser position is recorded
	/// instead.
	/// </summary>
	protected internal override bool ParseFromStream(short Mode, bool aReload)
	{
		string str1 = null;

		bool Result = false;
		if (aReload)
		{
			if ((Mode & 4) != 4)
			{
				Result = true;
				return Result;
			}
			Parser().sPos = fPosInStream;
			Parser().NextChar();
		} 
		else
			fPosInStream = (int)Parser().LastPos;

        try
        {
			if ((Mode & 4) == 4)
			{
			 
				// Inside an attribute, the text ends at the attribute's own quote, so the GetUntil
				// argument is chosen from the parent's Quote. Any other quote character is a
				// syntax error.
				if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
				{
				
					 if ((fParentNode as TElXMLDOMAttr).Quote == '\"')
						 str1 = Parser().GetUntil(1 << 18);
					 else
						 if ((fParentNode as TElXMLDOMAttr).Quote == '\'')
						     str1 = Parser().GetUntil(1 << 19);
						 else
						     throw new EXMLDOMSyntax(725053, "TElXMLDOMCharacterData: invalid attribute quote");
				}
				else
					str1 = Parser().GetUntil(1 << 17);
				// An empty read leaves the node as it was and returns false, which ends the
				// attribute's child loop.
				if (str1 != "")
				{
					fNodeValue = str1;
					fLenInStream = (int)(Parser().LastPos - fPosInStream);
					fLoaded = true;
					Result = true;
				}
			}
			else
			{
				if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
				{
					if ((fParentNode as TElXMLDOMAttr).Quote == '\"')
						Parser().GetUntilSkip(1 << 18);
					else
						if ((fParentNode as TElXMLDOMAttr).Quote == '\'')
						   Parser().GetUntilSkip(1 << 19);
					    else
							throw new EXMLDOMSyntax(725053, "TElXMLDOMCharacterData: invalid attribute quote");
                }
				else
					Parser().GetUntilSkip(1 << 17);

				fLenInStream = (int)(Parser().LastPos - fPosInStream);

				fLoaded = false;
				// Skip mode succeeds only if at least one character was consumed.
				Result = fLenInStream > 0;
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseString(ref str1);
		}
		return Result;
	}
	
	/// <summary>
	/// For any method other than 0, text directly under the document is not written. Unloaded text
	/// is reloaded with mode 7, which includes bit 4, only for this write. Afterwards it is cleared
	/// again so the node's memory state stays as it was.
	/// </summary>
	protected internal override void InternalSaveToStream(short aMethod)
	{
		if ((aMethod != 0) && (fParentNode is TElXMLDOMDocument))
			return;
		bool WasLoaded = false;
		if (!fLoaded)
		{
			ReloadData(7);
			WasLoaded = true;		        
		}
		NormalizaAndSaveTextToStream(fNodeValue, aMethod);

		if (WasLoaded)
		{
			fNodeValue = "";
			fLoaded = false;
		}
	}
	
	/// <summary>
	/// A null value counts as length 0.
	/// </summary>
	protected internal int GetLength()
	{
		return (fNodeValue == null) ? 0 : fNodeValue.Length;
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref fNodeValue);

		base.Destroy();
	}
	
	/// <summary>
	/// Text is dropped only when DataToUnload contains every bit of this node's delay-load type.
	/// </summary>
	public override void UnloadData(short DataToUnload)
	{
		base.UnloadData(DataToUnload);

		if ((DataToUnload & GetDelayLoadModeType()) == GetDelayLoadModeType())
		{
			fNodeValue = "";
			fLoaded = false;
		}
	}
	
	/// <summary>
	/// Only an offset past the end is rejected; len is passed on to StringSubstring unchecked.
	/// </summary>
	public string SubstringData(int ofs, int len)
	{
		if (ofs > Length)
		{
			throw new EXMLDOMIndexSize(725054, "CharacterData.SubstringData");
		}
		return SBStrUtils.__Global.StringSubstring(fNodeValue, ofs + 0, len);
	}
	
	public void AppendData(string arg)
	{
		fNodeValue += arg;
	}
	
	/// <summary>
	/// The text is split at ofs and arg is placed between the parts; "abc" with ofs 1 and "X" gives
	/// "aXbc".
	/// </summary>
	public void InsertData(int ofs, string arg)
	{
		if ((ofs > Length) || (Length < 0))
		{
			throw new EXMLDOMIndexSize(725054, "CharacterData.InsertData");
		}

		fNodeValue = SBStrUtils.__Global.StringSubstring(fNodeValue, 0, ofs)
			+ arg + SBStrUtils.__Global.StringSubstring(fNodeValue, ofs);
	}
	
	/// <summary>
	/// Keeps the text before ofs and the text from ofs+len on; "abcdef" with ofs 2 and len 2 gives
	/// "abef".
	/// </summary>
	public void DeleteData(int ofs, int len)
	{
		if (ofs > Length)
		{
			throw new EXMLDOMIndexSize(725054, "CharacterData.DeleteData");
		}

		fNodeValue = SBStrUtils.__Global.StringSubstring(fNodeValue, 0, ofs)
			+ SBStrUtils.__Global.StringSubstring(fNodeValue, ofs + len, Length);
	}
	
	/// <summary>
	/// Deletes, then inserts at the same offset, so the offset is checked twice against two
	/// different lengths.
	/// </summary>
	public void ReplaceData(int ofs, int len, string arg)
	{
		DeleteData(ofs, len);
		InsertData(ofs, arg);
	}
	
	public string Data { get { return GetNodeValue(); } }
	
	public int Length { get { return GetLength(); } }
}

	/// <summary>
	/// Attribute node whose value lives in child text and entity-reference nodes. It keeps its own
	/// name parts, its quote character and the map it belongs to.
	/// </summary>
	[ComVisible(true)] 
public class TElXMLDOMAttr : TElXMLDOMNode
{
	private const int ElementNode = 1;
	private const int AttributeNode = 2;
	private const int EntityReferenceNode = 5;

	protected internal string fNamespaceURI;
	protected internal string fNodeName;
	protected internal string fPrefix;
	protected internal TElXMLDOMNode fFirstChild;
	protected internal TElXMLDOMNode fLastChild;
	protected internal TElXMLDOMNodeList fChildNodes;
	/// <summary>
	/// The map this attribute belongs to. Set by SetNamedItem or SetNamedItemNS, and while it is
	/// set, adding the attribute to any map is refused.
	/// </summary>
	protected internal TElXMLDOMNamedNodeMap fAttrOwner;
	/// <summary>
	/// Read by child text nodes to find where the value ends; also written back on save for methods
	/// 0 and 5.
	/// </summary>
	protected internal char fQuote;
	/// <summary>
	/// Set when the value is assigned through SetNodeValue; saving with method 0 or 5 then writes
	/// the children with method 2.
	/// </summary>
	protected internal bool fSpecified;
	
	protected internal override int GetNodeType()
	{
		return AttributeNode;
	}

	protected internal override string GetLocalName()
	{
		return fNodeName;
	}
	
	/// <summary>
	/// Joins prefix and local name with a colon, for example "p" and "a" give "p:a"; with an empty
	/// prefix only the local name is returned.
	/// </summary>
	protected internal override string GetNodeName()
	{
		return SBStrUtils.__Global.StringIsEmpty(fPrefix) ? fNodeName : (fPrefix + ":" + fNodeName);
	}
	
	protected internal override string GetPrefix()
	{
		return fPrefix;
	}

	protected internal override string GetNamespaceURI()
	{
		return fNamespaceURI;
	}
	
	protected internal override TElXMLDOMNode GetFirstChild()
	{
		return fFirstChild;
	}
	
	protected internal override TElXMLDOMNode GetLastChild()
	{
		return fLastChild;
	}
	
	protected internal override void SetFirstChild(TElXMLDOMNode Node)
	{
		fFirstChild = Node;
	}
	
	protected internal override void SetLastChild(TElXMLDOMNode Node)
	{
		fLastChild = Node;
	}
	
	protected internal override void ClearChilds()
	{
		base.ClearChilds();
		fFirstChild = null;
		fLastChild = null;
	}
	
	/// <summary>
	/// Created on first use as an unfiltered, shallow list. It does not own this attribute and is
	/// freed in Destroy.
	/// </summary>
	protected internal override TElXMLDOMNodeList GetChildNodes()
	{
		if (fChildNodes == null)
		{
			fChildNodes = new TElXMLDOMNodeList((TElXMLDOMNode)this);
		}
		return fChildNodes;
	}
	
	protected internal TElXMLDOMAttr(TElXMLDOMDocument aOwner)
		: base(aOwner)
	{
		fNodeName = SBXMLDefs.__Global.EmptyXMLString;
		fPrefix = SBXMLDefs.__Global.EmptyXMLString;
		fNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
		fQuote = '\"';
		fSpecified = false;
		fFirstChild = null;
		fLastChild = null;
		fChildNodes = null;
	}
	
	/// <summary>
	/// Reads the name token, '=' and the opening quote. On a first parse it then builds the
	/// children until the matching closing quote, and on reload it hands the children to
	/// ReloadChildrenFromStream. Returns false only when no name token is present.
	/// </summary>
	protected internal override bool ParseFromStream(short Mode, bool aReload)
	{
		string str1 = null;

		bool Result = false;
		if (aReload)
		{
			Parser().sPos = fPosInStream;
			Parser().NextChar();
		} else
			fPosInStream = (int)Parser().LastPos;
        try
        {
			if (!Parser().GetNMtok(ref str1))
				return Result;
			// A bare "xmlns" is stored as the prefix with an empty local name; any other token is
			// split into prefix and local name.
			if (str1 == "xmlns")
			{
				fPrefix = str1;
				fNodeName = "";
			}
			else
			{
				fPrefix = __Global.XMLGetPrefix(str1);
				fNodeName = __Global.XMLGetLocalName(str1);
			}
			Parser().SkipBlank();
			if (!Parser().CheckFor("=", false))
				Parser().RaiseExc("TElXMLDOMAttr: missing '='");
			Parser().SkipBlank();
			if ((Parser().Last != '\'') && (Parser().Last != '\"'))
				Parser().RaiseExc("TElXMLDOMAttr: quotes expected");
			// Remembered so the loop below, and the child text nodes, stop at the same quote
			// character that opened the value.
			fQuote = Parser().Last;
			Parser().NextChar();
			if (aReload)
				ReloadChildrenFromStream(Mode);
			else
			{
				while (true)
				{
					if (Parser().sEOF())
						Parser().RaiseExc("TElXMLDOMAttr: premature end of stream");

					if (Parser().CheckFor(fQuote.ToString(), false))
						break;
					TElXMLDOMNode ch;
					if (!Parser().CheckFor("&", true))
					{
						ch = fOwnerDocument.CreateTextNode("");
						// The child is attached before it parses, because
						// CharacterData.ParseFromStream looks at its parent attribute's Quote to
						// know where the text ends.
						AppendChild(ch);

						// Text is always parsed with mode 7, so it is kept in memory, whatever
						// Mode the caller passed; a failed parse ends the value.
						if (!ch.SafeParseFromStream(7, false)) 
							break;
					}
					else
					{
						ch = fOwnerDocument.CreateEntityReference(" ");
						AppendChild(ch);

						if (!ch.SafeParseFromStream(Mode, false)) break;
					}
				}
			}
			Parser().SkipBlank();
			// The recorded span covers the name, the value and any trailing blanks, so a reload
			// can start again from fPosInStream.
			fLenInStream = (int)(Parser().LastPos - fPosInStream);
			Result = true;
		}
		finally
		{
			SBUtils.__Global.ReleaseString(ref str1);
		}

		return Result;
	}
	
	/// <summary>
	/// Writes the name as prefix:name, or as whichever part is non-empty. Methods 0 and 5 keep the
	/// original quote character, and all other methods always write double quotes around the value.
	/// </summary>
	protected internal override void InternalSaveToStream(short aMethod)
	{
		if (!SBStrUtils.__Global.StringIsEmpty(fNodeName) && (!SBStrUtils.__Global.StringIsEmpty(fPrefix)))
		{
			Parser().Write(fPrefix);
			Parser().Write(':');
			Parser().Write(fNodeName);
		}
		else
		{
			if (!SBStrUtils.__Global.StringIsEmpty(fPrefix))
				Parser().Write(fPrefix);

			if (!SBStrUtils.__Global.StringIsEmpty(fNodeName))
				Parser().Write(fNodeName);
		}

		if ((aMethod == 0) || (aMethod == 5))
		{
			Parser().Write('=');
			Parser().Write(fQuote);
		}
		else
			Parser().Write("=\"");

		for (TElXMLDOMNode i = fFirstChild; i != null; i = i.NextSibling)
		{
			if (fSpecified && ((aMethod == 0) || (aMethod == 5)))
				i.SafeSaveToStream(2); // overriden behavior for Attr
			else
				i.SafeSaveToStream(aMethod);
		}
		if ((aMethod == 0) || (aMethod == 5))
		{
			Parser().Write(fQuote);
		}
		else
			Parser().Write('"');
	}
	
	/// <summary>
	/// Joins the child values and expands entity references. The five named entities become their
	/// characters, a numeric name becomes the character with that code, and any other name is
	/// written back as &amp;name;. Text "a", entity "amp" and text "b" give "a&amp;b", and a
	/// reference named "65" gives "A".
	/// </summary>
	protected internal override string GetNodeValue()
	{
		string Result = "";
		if (fFirstChild == null)
		{
			return Result;
		}
		string str1 = null;
		string str2 = null;
        try
        {
			for (TElXMLDOMNode i = fFirstChild; i != null; i = i.NextSibling)
			{
				if (i.NodeType == EntityReferenceNode)
				{
					str1 = i.NodeValue;
					if (str1 == "apos")
						str2 = "'";
					else if (str1 == "amp")
						str2 = "&";
					else if (str1 == "lt")
						str2 = "<";
					else if (str1 == "gt")
						str2 = ">";
					else if (str1 == "quot")
						str2 = "\"";
					else if (SBStrUtils.__Global.StrToIntDef(str1, -1) >= 0)
						str2 = ((System.Char)((System.Int16)(System.Convert.ToInt32(System.Convert.ToString(SBStrUtils.__Global.StrToInt(str1)))))).ToString();
					else
						str2 = "&" + str1 + ';';
					Result += str2;
				}
				else
					Result += i.NodeValue;
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseString(ref str1); SBUtils.__Global.ReleaseString(ref str2);
		}

		return Result;
	}
	
	protected internal override void SetNodeValue(string aValue)
	{
		// Setting the value marks it as specified and replaces all children with a single text
		// node: later children are removed from the end, then the first is swapped.
		fSpecified = true;

		TElXMLDOMNode e = new TElXMLDOMText(fOwnerDocument);
		(e as TElXMLDOMText).fNodeValue = aValue;

		if (fFirstChild != null)
		{
			while (fLastChild != fFirstChild)
				RemoveChild(fLastChild);
			ReplaceChild(e, fFirstChild);
		}
		else
			AppendChild(e);
	}
	
	/// <summary>
	/// Returns null when the attribute is in no map, or when the map's owner node is not an
	/// element.
	/// </summary>
	protected internal TElXMLDOMElement GetOwnerElement()
	{
		TElXMLDOMElement Result = null;
		if (fAttrOwner == null)
			return Result;
		TElXMLDOMNode tmpVar = fAttrOwner.fOwnerNode;
		if (!(tmpVar.NodeType == ElementNode))
			return Result;
		return tmpVar as TElXMLDOMElement;
	}

	/// <summary>
	/// Frees the lazily built child list and drops the map reference before the base cleanup.
	/// </summary>
	public override void Destroy()
	{
		if (fChildNodes != null)
		{
			object tmpRef = fChildNodes;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			fChildNodes = (TElXMLDOMNodeList)tmpRef;
		}
		fAttrOwner = null;
		SBUtils.__Global.ReleaseString(ref fNamespaceURI); SBUtils.__Global.ReleaseString(ref fPrefix); SBUtils.__Global.ReleaseString(ref fNodeName);

		base.Destroy();
	}
	
	/// <summary>
	/// Copies the name parts, the quote and the specified flag but not fAttrOwner, so the clone can
	/// be added to a map. Children are copied only when Deep is set.
	/// </summary>
	public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
	{
		TElXMLDOMNode Result = new TElXMLDOMAttr(aCloneOwner);
		(Result as TElXMLDOMAttr).fPrefix = fPrefix;
		(Result as TElXMLDOMAttr).fNodeName = fNodeName;
		(Result as TElXMLDOMAttr).fNamespaceURI = fNamespaceURI;
		(Result as TElXMLDOMAttr).fQuote = fQuote;
		(Result as TElXMLDOMAttr).fSpecified = fSpecified;
		if (Deep)
		{
			CloneChildren(Result, aCloneOwner);
		}
		return Result;
	}
	
	public char Quote { get { return fQuote; } set { fQuote = value; }}
	
	public string Value { get { return GetNodeValue(); } set { SetNodeValue(value); }}
	
	public TElXMLDOMElement OwnerElement { get { return GetOwnerElement(); } }
}
}
