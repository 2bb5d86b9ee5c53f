/*
 * Provides the shared base for nodes of a parsed XPath expression tree. It carries the
 * query-parsing helpers, the axis walks over the XML DOM, the XPath core function library, and the
 * dispatch that evaluates a node according to its type code. Evaluation starts in GetResult,
 * GetResultList, GetResultNumber, GetResultBoolean or GetResultString. Each switches on
 * m_iNodeType and casts this node to the matching subclass, or hands off to one of the others and
 * converts the value it gets back. Typed values travel as TElNumber, TElString and TElBoolean
 * objects that carry an m_bIsNaN flag. Temporary lists and values are released with FreeAndNil
 * once their contents have been copied or converted.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

using SBUtils;
using SBXMLDefs;

namespace SBXMLPath
{

/// <summary>
/// Base node of the expression tree. It owns its child nodes, which Destroy releases, and it routes
/// evaluation by the m_iNodeType code rather than by virtual overrides, so every subclass must
/// match the cast chosen for its type code.
/// </summary>
[ComVisible(true)]
public class TElXPathNode : TSBDisposableBase {
	
	/// <summary>
	/// Owning query object; Destroy clears it but does not free it.
	/// </summary>
	protected internal TElXPath m_XPath;
	/// <summary>
	/// One of the XPathNodeType codes; it selects the branch taken in every GetResult method. It
	/// starts as xpatIllegal, which GetResult rejects with an exception.
	/// </summary>
	protected internal short m_iNodeType;
	/// <summary>
	/// Child nodes owned by this node; Destroy frees each one before freeing the list itself.
	/// </summary>
	protected internal ArrayList m_listChields;
	
	#region Constructors and Destructors
	public TElXPathNode(TElXPath XPath) {
		m_XPath = XPath;
		m_iNodeType = XPathNodeType.xpatIllegal;
		m_listChields = new ArrayList();
	}
	
	/// <summary>
	/// Frees children first, then the list, and calls the base last, so no child outlives the list
	/// that holds it.
	/// </summary>
	override public void Destroy() {
		int i = 0;
		while (i < m_listChields.Count) {
			DestroyNode(m_listChields[i] as TElXPathNode);
			i++;
		}
		
		object tempObject = m_listChields;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		m_listChields = (ArrayList) tempObject;
		m_XPath = null;
		base.Destroy();
	}
	
	#endregion
	
	#region Static methods
	/// <summary>
	/// Reads an XML NCName from the start of sQuery and returns it, placing everything after it in
	/// sQueryTail. The first character must be a letter or underscore; after that letters, digits,
	/// '.', '-', '_', combining and extender characters are accepted. ':' is not accepted, so
	/// "foo:bar" gives "foo" with tail ":bar". On empty input sQueryTail is left unchanged.
	/// </summary>
	protected internal static string GetNCName(string sQuery, ref string sQueryTail) {
		string result = "";
		
		if (__Global.ElLength(sQuery) == 0) {
			return result;
		}
		
		if (IsLetter(sQuery[0]) || sQuery[0] == '_') {
			result += new String(sQuery[0], 1);
		} else {
			sQueryTail = sQuery;
			return result;
		}
		
		int i = __Global.ElLength(sQuery) - 1;
		for (int count = 1; count <= i; count++) {
			if (IsLetter(sQuery[count]) || IsDigit(sQuery[count]) || 
				sQuery[count] == '.' || 
				sQuery[count] == '-' || 
				sQuery[count] == '_' || 
				IsCombiningChar(sQuery[count]) || 
				IsExtender(sQuery[count])) {
				result += new String(sQuery[count], 1);
			}
			else {
				break;
			}
		}
		
		// XElCopy takes a zero-based start and a length, so this keeps everything after the
		// consumed name.
		sQueryTail = __Global.XElCopy(sQuery, __Global.ElLength(result) + 0, __Global.ElLength(sQuery) - __Global.ElLength(result));
		return result;
	}
	
	/// <summary>
	/// Parses a quoted literal after any leading whitespace. It returns true with the text between
	/// matching quotes in sLiteral and the trimmed remainder in sQueryTail. For input "'ab' = x" it
	/// gives literal "ab" and tail "= x". It returns false, leaving sQueryTail unchanged, when the
	/// text starts without a quote or has no closing quote.
	/// </summary>
	protected internal static bool GetLiteral(string sQuery, ref string sQueryTail, ref string sLiteral) {
		sQuery = CutSpaceHead(sQuery);
		
		sLiteral = "";
		bool result = false;
		
		// A literal needs at least an opening and a closing quote, so anything shorter fails at
		// once.
		if (__Global.ElLength(sQuery) < 2) {
			return result;
		}
		
		char quoteChar;
		if (sQuery[0] == '\'') {
			quoteChar = '\'';
		} else if (sQuery[0] == '"') {
			quoteChar = '"';
		} else {
			// A zero character marks "not a literal" and skips the scan below.
			quoteChar = (char) 0;
		}
		
		if (quoteChar != 0) {
			int i = __Global.ElLength(sQuery) - 1;
			for (int count = 1; count <= i; count++) {
				// Only the same quote character closes the literal, so "it's" inside double quotes
				// stays intact.
				if (sQuery[count] == quoteChar) {
					sLiteral = __Global.XElCopy(sQuery, 1, count - 1);
					sQueryTail = CutSpaceHead(__Global.XElCopy(sQuery, __Global.ElLength(sLiteral) + 2, __Global.ElLength(sQuery) - __Global.ElLength(sLiteral) + 2));
					result = true;
					break;
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Strips leading XML blank characters, as defined by isXMLblank; an all-blank or empty string
	/// becomes "".
	/// </summary>
	protected internal static string CutSpaceHead(string sQuery) {
		string result;
		if (__Global.ElLength(sQuery) == 0) {
			result = ""; 
			return result;
		}
		
		int i = __Global.ElLength(sQuery) - 1;
		for (int count = 0; count <= i; count++) {
			if (!IsWhitespaceChar(sQuery[count])) {
				result = __Global.XElCopy(sQuery, count, __Global.ElLength(sQuery) - (count - (0)));
				return result;
			}
		}
		
		return "";
	}
	
	/// <summary>
	/// Strips trailing XML blank characters by scanning back from the end; an all-blank or empty
	/// string becomes "".
	/// </summary>
	protected internal static string CutSpaceTail(string sQuery) {
		string result;
		if (__Global.ElLength(sQuery) == 0) {
			result = "";
			return result;
		}
		
		for (int count = __Global.ElLength(sQuery) - 1; count >= (0); count--) {
			if (!IsWhitespaceChar(sQuery[count])) {
				result = __Global.XElCopy(sQuery, 0, count + 1);
				return result;
			}
		}
		
		return "";
	}
	
	/// <summary>
	/// Only the plain space character counts here, not tabs or line breaks; an empty string returns
	/// true.
	/// </summary>
	protected internal static bool IsSpace(string sQuery) {
		bool result = true;
		
		int i = __Global.ElLength(sQuery) - 1;
		for (int count = 0; count <= i; count++) {
			if (sQuery[count] != ' ') 
			{
				result = false;
				return result;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// The character-class helpers below delegate to the XML character tables in SBXMLCore;
	/// GetNCName and normalize_space_func rely on them.
	/// </summary>
	protected internal static bool IsWhitespaceChar(char ch) {
	    return SBXMLCore.__Global.isXMLblank(ch);
	}
	
	/// <summary>
	/// A letter in the XML sense is a base character or an ideographic one.
	/// </summary>
	protected internal static bool IsLetter(char ch) {
	    return IsBaseChar(ch) || IsIdeographic(ch);
	}
	
	protected internal static bool IsBaseChar(char ch) {
	    return SBXMLCore.__Global.isXMLBaseChar(ch);
	}

	protected internal static bool IsIdeographic(char ch) {
	    return SBXMLCore.__Global.isXMLIdeographic(ch);
	}

	protected internal static bool IsDigit(char ch) {
	    return SBXMLCore.__Global.isXMLDigit(ch);
	}

	protected internal static bool IsCombiningChar(char ch) {
	    return SBXMLCore.__Global.isXMLCombining(ch);
	}
	
	protected internal static bool IsExtender(char ch) {
	    return SBXMLCore.__Global.isXMLExtender(ch);
	}
	
	/// <summary>
	/// Has an empty body, so calls to it have no effect.
	/// </summary>
	protected internal static void Log(string sQuery, bool Res) {
	}
	#endregion
	
	#region Axis methods
	/// <summary>
	/// Collects the elements within scope of the namespace declaration NSNode. It adds Node and
	/// recurses into its children in document order. It prunes any subtree whose root carries an
	/// attribute with the same prefix and local name, unless that root is the declaration's own
	/// owner element. NSNode must be an attribute, because it is cast to TElXMLDOMAttr.
	/// </summary>
	protected internal void SelectNSParentsStartFrom(SBXMLCore.TElXMLDOMNode NSNode, SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		
		if (Node.Attributes != null) {
			int i = Node.Attributes.Length - 1;
			for (int count = 0; count <= i; count++) {
				if ( Node.Attributes[count].Prefix == NSNode.Prefix && Node.Attributes[count].LocalName == NSNode.LocalName && 
					((NSNode as SBXMLCore.TElXMLDOMAttr).OwnerElement != Node)) 
				{
					return;
				}
			}
		}
		
		List.Add(Node);
		for (SBXMLCore.TElXMLDOMNode Child = Node.FirstChild; Child != null; Child = Child.NextSibling) {
			SelectNSParentsStartFrom(NSNode, Child, List);
		}
		
	}
	
	/// <summary>
	/// Ancestors from the nearest outward. An attribute's first ancestor is its owner element, not
	/// a parent node.
	/// </summary>
	protected internal void axis_ancestor(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		if (Node == null) {
			return;
		}
		
		if (Node.NodeType != SBXMLCore.TXMLNodeType.ntAttribute) {
			// A node that is its own parent is treated as the top of the tree; this guard keeps
			// the walk from looping forever.
			if (Node.ParentNode != Node) {
				axis_ancestor_or_self(Node.ParentNode, List);
			}
		} else {
			axis_ancestor_or_self( (Node as SBXMLCore.TElXMLDOMAttr).OwnerElement, List );
		}
	}
	
	/// <summary>
	/// Adds Node, then climbs through owner elements or parents until the parent is null or the
	/// node is its own parent, giving the nearest-first order.
	/// </summary>
	protected internal void axis_ancestor_or_self(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		if (Node == null) {
			return;
		}
		
		List.Add(Node);
		if (Node.NodeType == SBXMLCore.TXMLNodeType.ntAttribute) {
			axis_ancestor_or_self( (Node as SBXMLCore.TElXMLDOMAttr).OwnerElement, List );
		} else if ( ((Node.ParentNode != Node) && Node.ParentNode != null) ) {
			axis_ancestor_or_self(Node.ParentNode, List);
		}
	}
	
	/// <summary>
	/// Adds attributes in their stored order, skipping those with the "xmlns" prefix, because
	/// namespace declarations belong to the namespace axis.
	/// </summary>
	protected internal void axis_attribute(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		if (Node != null && Node.Attributes != null) {
			int i = Node.Attributes.Length - 1;
			for (int count = 0; count <= i; count++) {
				if (Node.Attributes[count].Prefix != "xmlns") {
					List.Add(Node.Attributes[count]);
				}
			}
		}
	}
	
	/// <summary>
	/// Direct children only, in document order; a null node adds nothing.
	/// </summary>
	protected internal void axis_child(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		if (Node == null) {
			return;
		}
		
		for (SBXMLCore.TElXMLDOMNode Child = Node.FirstChild; Child != null; Child = Child.NextSibling) {
			List.Add(Child);
		}
	}
	
	/// <summary>
	/// Preorder walk of every child's subtree, excluding Node itself, which yields document order.
	/// </summary>
	protected internal void axis_descendant(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		if (Node == null) {
			return;
		}
		
		for ( SBXMLCore.TElXMLDOMNode Child = Node.FirstChild; Child != null; Child = Child.NextSibling ) {
			axis_descendant_or_self(Child, List);
		}
	}

	/// <summary>
	/// Preorder: a node is added before its descendants, so the list stays in document order.
	/// </summary>
	protected internal void axis_descendant_or_self(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		if (Node == null) {
			return;
		}
		
		List.Add(Node);
		for ( SBXMLCore.TElXMLDOMNode Child = Node.FirstChild; Child != null; Child = Child.NextSibling ) {
			axis_descendant_or_self(Child, List);
		}
	}

	/// <summary>
	/// Collects every node after Node in document order, excluding its descendants. TempList holds
	/// the ancestor chain with the root first and Node last. Walking that chain from Node upward,
	/// it adds the subtrees of each chain member's following siblings. For root R with children
	/// A(B, C) and D, the chain for B is [R, A, B]: C's subtree is added first, then D's.
	/// </summary>
	protected internal void axis_following(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		ArrayList TempList = new ArrayList();

		SBXMLCore.TElXMLDOMNode NextNode = Node.ParentNode;
		// Inserting at index 0 builds the chain so that the root ends up at index 0 and Node at
		// the end.
		TempList.Insert(0, Node);
		while ( NextNode != null ) {
			TempList.Insert(0, NextNode );
			if (NextNode == NextNode.ParentNode) {
				NextNode = null;
			} else {
				NextNode = NextNode.ParentNode;
			}
		}
		
		// Starting at Count - 2 makes TempList[count + 1] begin at Node itself; the root has no
		// siblings to visit.
		for (int count = TempList.Count - 2; count >= (0); count--) {
			SBXMLCore.TElXMLDOMNode TempNode = ((TempList[count + 1] as SBXMLCore.TElXMLDOMNode)).NextSibling;
			while (TempNode != null) {
				axis_descendant_or_self(TempNode, List);
				TempNode = TempNode.NextSibling;
			}
		}

		object tempObject = TempList;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		TempList = (ArrayList) tempObject;
	}

	/// <summary>
	/// Following siblings, nearest first, which is document order. Node must not be null.
	/// </summary>
	protected internal void axis_following_sibling(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		SBXMLCore.TElXMLDOMNode NextNode = Node;

		while (NextNode.NextSibling != null) {
			NextNode = NextNode.NextSibling;
			List.Add( NextNode );
		}
	}
	
	/// <summary>
	/// Collects the namespace declarations in scope. It walks from Node up through parent nodes,
	/// taking attributes with the "xmlns" prefix or an unprefixed local name "xmlns". A declaration
	/// whose prefix and local name already appear in List is skipped, so the one nearest to Node
	/// wins. The dedupe also checks anything List held on entry.
	/// </summary>
	protected internal void axis_namespace(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		SBXMLCore.TElXMLDOMNode NextNode = Node;
	
		while (NextNode != null) {
			// Nodes without an attribute collection contribute nothing; the walk just moves up to
			// the parent.
			if (NextNode.Attributes == null) {
				if ( NextNode == NextNode.ParentNode ) {
					NextNode = null;
				} else {
					NextNode = NextNode.ParentNode;
				}
			} else {
				int i = NextNode.Attributes.Length - 1;
				for (int count = 0; count <= i; count++) {
					if (NextNode.Attributes[count].Prefix == "xmlns" || (NextNode.Attributes[count].Prefix == null || NextNode.Attributes[count].Prefix.Length == 0) && NextNode.Attributes[count].LocalName == "xmlns") {
						bool found = false;
						int i1 = List.Count - 1;
						for (int count1 = 0; count1 <= i1; count1++) {
							if (NextNode.Attributes[count].Prefix == (List[count1] as SBXMLCore.TElXMLDOMNode).Prefix && NextNode.Attributes[count].LocalName == (List[count1] as SBXMLCore.TElXMLDOMNode).LocalName) {
								found = true;
								break;
							}
						}

						if (!found) {
							List.Add(NextNode.Attributes[count]);
						}
					}
				}

				if ( NextNode == NextNode.ParentNode ) {
					NextNode = null;
				} else {
					NextNode = NextNode.ParentNode;
				}
			}
		}

		{
			// After the walk, if no collected entry has the "xmlns" prefix with an empty local
			// name, the document's XmlNS node is appended. Node must therefore belong to a
			// TElXMLDOMDocument.
			bool found = false;
			int i = List.Count - 1;
			for (int count = 0; count <= i; count++) {
				if ( (List[count] as SBXMLCore.TElXMLDOMNode).Prefix == "xmlns" && ((List[count] as SBXMLCore.TElXMLDOMNode).LocalName == null || (List[count] as SBXMLCore.TElXMLDOMNode).LocalName.Length == 0) ) {
					found = true;
					break;
				}
			}

			if (!found) {
				List.Add((Node.OwnerDocument as SBXMLCore.TElXMLDOMDocument).XmlNS);
			}
		}
	}

	/// <summary>
	/// For a namespace declaration, the "parents" are all the elements within its scope, gathered
	/// from its owner element, or from the document if it has none. Any other attribute adds
	/// nothing. A non-attribute node adds its ParentNode when one exists.
	/// </summary>
	protected internal void axis_parent(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
	    if (Node.NodeType == SBXMLCore.TXMLNodeType.ntAttribute) {
			if ( Node.Prefix == "xmlns" || (Node.Prefix == null || Node.Prefix.Length == 0) && Node.LocalName == "xmlns" ) {
				if ((Node as SBXMLCore.TElXMLDOMAttr).OwnerElement != null) {
					SelectNSParentsStartFrom(Node, (Node as SBXMLCore.TElXMLDOMAttr).OwnerElement, List);
				} else {
					SelectNSParentsStartFrom(Node, Node.OwnerDocument, List);
				}
			}
		} else if ( Node.ParentNode != null ) {
			List.Add(Node.ParentNode);
		}
	}

	/// <summary>
	/// Collects every node before Node in document order, excluding its ancestors. It builds the
	/// same root-first ancestor chain as axis_following. At each level it adds the subtrees of the
	/// children that come before the next chain member. For root R with children A(B, C) and D(E),
	/// preceding of E gives A, B, C; R and D are skipped as ancestors.
	/// </summary>
	protected internal void axis_preceding(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		ArrayList TempList = new ArrayList();

		SBXMLCore.TElXMLDOMNode NextNode = Node.ParentNode;
		TempList.Insert(0, Node);
		while (NextNode != null) {
			TempList.Insert(0, NextNode);

			if (NextNode == NextNode.ParentNode) {
				NextNode = null;
			} else {
				NextNode = NextNode.ParentNode;
			}
		}
		
		int i = TempList.Count - 2;
		for (int count = 0; count <= i; count++) {
			SBXMLCore.TElXMLDOMNode TempNode = (TempList[count] as SBXMLCore.TElXMLDOMNode).FirstChild;
			// Stopping at TempList[count + 1] keeps the ancestor itself, and anything after it,
			// out of the result.
			while (TempNode != null && (TempNode != TempList[count + 1])) {
				axis_descendant_or_self(TempNode, List);
				TempNode = TempNode.NextSibling;
			}
		}

		object tempObject = TempList;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		TempList = (ArrayList) tempObject;
	}

	/// <summary>
	/// Preceding siblings, nearest first, so the list is in reverse document order. Node must not
	/// be null.
	/// </summary>
	protected internal void axis_preceding_sibling(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		SBXMLCore.TElXMLDOMNode NextNode = Node;
		while (NextNode.PreviousSibling != null) {
			NextNode = NextNode.PreviousSibling;
			List.Add( NextNode );
		}
	}

	protected internal void axis_self(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		if (Node != null) {
			List.Add(Node);
		}
	}
	
	/// <summary>
	/// Filters List in place to nodes of the given type. The index advances only when a node is
	/// kept, so removing an item never skips the one that shifts into its place.
	/// </summary>
	protected internal void ProcessType(int NodeType, ArrayList List) {
		int count = 0;
		
		while (count < List.Count) {
			if ( (List[count] as SBXMLCore.TElXMLDOMNode).NodeType != NodeType ) {
				List.RemoveAt(count);
			} else {
				count++;
			}
		}
	}
	#endregion

	#region XPath functions
	/// <summary>
	/// Returns the list size as a number, or NaN for a null list.
	/// </summary>
	protected internal TElNumber last_func(ArrayList List) {
		TElNumber result = new TElNumber();
		if (List != null) {
			result.m_bIsNaN = false;
			result.SetReal((double) List.Count);
		} else {
			result.m_bIsNaN = true;
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns the 1-based position of Node in List, found by reference; the third element gives 3.
	/// It returns NaN if the list is null or Node is not in it.
	/// </summary>
	protected internal TElNumber position_func(SBXMLCore.TElXMLDOMNode Node, ArrayList List) {
		TElNumber result = new TElNumber();
		result.m_bIsNaN = true;
		
		if (List == null) {
			return result;
		}
		
		int i = List.Count - 1;
		for (int count = 0; count <= i; count++) {
			if (List[count] == Node) {
				result.SetReal((double) count + 1);
				result.m_bIsNaN = false;
				return result;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Same result as last_func: the list size, or NaN for a null list.
	/// </summary>
	protected internal TElNumber count_func(ArrayList List) {
		TElNumber result = new TElNumber();
		result.m_bIsNaN = true;
		if (List == null) {
			return result;
		}
		
		if (List != null) {
			result.m_bIsNaN = false;
			result.SetReal((double) List.Count);
		} else {
			result.m_bIsNaN = true;
		}
		
		return result;
	}
	
	/// <summary>
	/// Converts the number to its string form and looks up elements by that id; the temporary
	/// string is freed afterwards.
	/// </summary>
	protected internal ArrayList id_func(SBXMLCore.TElXMLDOMNode Context, TElNumber Value) {
		ArrayList result = null;
		TElString StringValue = string_func(Value);
		
		if (StringValue != null) {
			result = id_func(Context, StringValue);
			
			object tempObject = StringValue;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			StringValue = (TElString) tempObject;
		}
		
		return result;
	}
	
	/// <summary>
	/// Converts the boolean to its string form with string_func and delegates to the string lookup.
	/// </summary>
	protected internal ArrayList id_func(SBXMLCore.TElXMLDOMNode Context, TElBoolean Value) {
		ArrayList result = null;
		TElString StringValue = string_func(Value);
		
		if (StringValue != null) {
			result = id_func(Context, StringValue);
			
			object tempObject = StringValue;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			StringValue = (TElString) tempObject;
		}
		
		return result;
	}
	
	/// <summary>
	/// Scans every node in the owner document in document order. It picks elements that have an
	/// attribute named exactly "id", "Id" or "ID" whose value equals the whole argument string,
	/// with no token splitting and case-sensitive comparison. Each element is added at most once,
	/// because of the break, so the result stays in document order.
	/// </summary>
	protected internal ArrayList id_func(SBXMLCore.TElXMLDOMNode Context, TElString Value) {
		ArrayList result = new ArrayList();
		ArrayList Elements = new ArrayList();
		
		axis_descendant_or_self( Context.OwnerDocument, Elements );
		
		int i = Elements.Count - 1;
		for (int count = 0; count <= i; count++) {
			if ( (Elements[count] as SBXMLCore.TElXMLDOMNode).Attributes != null ) {
				int i1 = (Elements[count] as SBXMLCore.TElXMLDOMNode).Attributes.Length - 1;
				for (int count1 = 0; count1 <= i1; count1++) {
					SBXMLCore.TElXMLDOMNode Node = (Elements[count] as SBXMLCore.TElXMLDOMNode).Attributes[count1];
					
					if ( (Node.NodeName == "id" || Node.NodeName == "Id" || Node.NodeName == "ID") && Node.NodeValue == Value.GetValue() ) {
						result.Add(Elements[count]);
						break;
					}
				}
			}
		}
		
		object tempObject = Elements;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		Elements = (ArrayList) tempObject;
		return result;
	}
	
	/// <summary>
	/// Runs the id lookup for each node in Value, using the node's string value, and joins the
	/// results. A null from any item frees the partial result and returns null. The joined list is
	/// sorted with TNodesSortFunc; duplicates are not removed.
	/// </summary>
	protected internal ArrayList id_func(SBXMLCore.TElXMLDOMNode Context, ArrayList Value) {
		ArrayList result = new ArrayList();
		
		int i = Value.Count - 1;
		for (int count = 0; count <= i; count++) {
			ArrayList TempList = id_func(Context, Value[count] as SBXMLCore.TElXMLDOMNode);
			if (TempList == null) {
				
				object tempObject = result;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				result = (ArrayList) tempObject;
				return result;
			}
			
			int i1 = TempList.Count - 1;
			for (int count1 = 0; count1 <= i1; count1++) {
				result.Add(TempList[count1]);
			}
			
			object tempObject1 = TempList;
			SBUtils.__Global.FreeAndNil(ref tempObject1);
			TempList = (ArrayList) tempObject1;
		}
		
		// Each partial result is in document order, but their concatenation is not, hence the
		// sort.
		result.Sort(new TNodesSortFunc());
		return result;
	}
	
	protected internal ArrayList id_func(SBXMLCore.TElXMLDOMNode Context, SBXMLCore.TElXMLDOMNode Value) {
		ArrayList result = null;
		TElString StringValue = string_func(Value);

		if (StringValue != null) {
			result = id_func(Context, StringValue);

			object tempObject = StringValue;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			StringValue = (TElString) tempObject;
		}

		return result;
	}

	/// <summary>
	/// Uses the first node of List, or Context when List is empty. List must not be null.
	/// </summary>
	protected internal TElString local_name_func(SBXMLCore.TElXMLDOMNode Context, ArrayList List) {
		TElString result = new TElString();
		result.m_bIsNaN = false;

		if (List.Count > 0) {
			result.m_sValue = (List[0] as SBXMLCore.TElXMLDOMNode).LocalName;
		} else {
			result.m_sValue = Context.LocalName;
		}

		return result;
	}
	
	/// <summary>
	/// Namespace URI of the first listed node, or of Context for an empty list; the result is never
	/// NaN.
	/// </summary>
	protected internal TElString namespace_uri_func(SBXMLCore.TElXMLDOMNode Context, ArrayList List) {
		TElString result = new TElString();
		result.m_bIsNaN = false;
		
		if (List.Count > 0) {
			result.m_sValue = (List[0] as SBXMLCore.TElXMLDOMNode).NamespaceURI;
		} else {
			result.m_sValue = Context.NamespaceURI;
		}
		
		return result;
	}
	
	/// <summary>
	/// Qualified node name, taken from the first listed node or from Context, with the same
	/// fallback as local_name_func.
	/// </summary>
	protected internal TElString name_func(SBXMLCore.TElXMLDOMNode Context, ArrayList List) {
		TElString result = new TElString();
		result.m_bIsNaN = false;
		
		if (List.Count > 0) {
			result.m_sValue = (List[0] as SBXMLCore.TElXMLDOMNode).NodeName;
		} else {
			result.m_sValue = Context.NodeName;
		}
		
		return result;
	}
	
	/// <summary>
	/// Builds the string form from the number's sign flag, integer digits and fraction digits. Zero
	/// gives "0"; a missing integer part is written as "0". For example, negative with no integer
	/// digits and fraction "5" gives "-0.5". A NaN input yields a NaN string with no value set.
	/// </summary>
	protected internal TElString string_func(TElNumber Value) {
		TElString result = new TElString();
		result.m_bIsNaN = Value.IsNaN();
		if (result.m_bIsNaN) {
			return result;
		}
		
		if (Value.GetReal() == 0.0) {
			result.m_sValue = "0";   
		} else {
			if (Value.m_bIsNegatif == true) {
				result.m_sValue = "-";
			}
			
			if (__Global.ElLength(Value.m_sInt) == 0) {
				result.m_sValue = result.m_sValue + "0";  
			} else {
				result.m_sValue = result.m_sValue + Value.m_sInt;
			}
			
			if (__Global.ElLength(Value.m_sFraction) != 0) {
				result.m_sValue = result.m_sValue + "." + Value.m_sFraction;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Picks from SBConstants.BooleanStrings, index 1 for true and 0 for false, and copies the NaN
	/// flag over.
	/// </summary>
	protected internal TElString string_func(TElBoolean Value) {
		TElString result = new TElString();
		result.m_sValue = SBConstants.__Global.BooleanStrings[Value.GetValue() ? 1 : 0];
		result.m_bIsNaN = Value.IsNaN();
		return result;
	}
	
	/// <summary>
	/// An element has no node value; its string value is the text of all its descendants.
	/// </summary>
	protected internal TElString string_func(SBXMLCore.TElXMLDOMNode Value) {
		TElString result = new TElString();
		result.m_sValue = (Value is SBXMLCore.TElXMLDOMElement) ? (Value as SBXMLCore.TElXMLDOMElement).TextContent : Value.NodeValue;
		result.m_bIsNaN = false;
		
		return result;
	}
	
	/// <summary>
	/// Returns the string value of the first node in the list. An empty list gives "false".
	/// </summary>
	protected internal TElString string_func(ArrayList Value) {
		
		TElString result = new TElString();
		if (Value.Count > 0) {
			TElString NodeStr = string_func(Value[0]  as SBXMLCore.TElXMLDOMNode);
			result.m_sValue = NodeStr.m_sValue;
			// The temporary string is freed only after its value has been copied into the result.
			NodeStr.Free();
		} else {
			result.m_sValue = "false";
		}
		
		result.m_bIsNaN = false;
		return result;
	}
	
	/// <summary>
	/// Joins the strings in order. Every item must be a TElString. The first NaN item marks the
	/// result NaN and stops the join.
	/// </summary>
	protected internal TElString concat_func(ArrayList List) {
		TElString result = new TElString();
		result.m_bIsNaN = false;
		
		int i = List.Count - 1;
		for (int count = 0; count <= i; count++) {
			if ((List[count] as TElString).IsNaN()) {
				result.m_bIsNaN = true;
				return result;
			}
			
			result.m_sValue = result.m_sValue + (List[count] as TElString).m_sValue;
		}
		
		return result;
	}

	/// <summary>
	/// Compares the leading part of sValue1, as long as sValue2, with sValue2, so ("abc", "ab")
	/// gives true. A NaN argument gives false rather than a NaN result.
	/// </summary>
	protected internal TElBoolean starts_with_func(TElString sValue1, TElString sValue2) {
		TElBoolean result = new TElBoolean();
		result.m_bIsNaN = false;
		result.m_bValue = false;
		
		if (!sValue1.IsNaN() && !sValue2.IsNaN()) {
			result.m_bValue = __Global.XElCopy(sValue1.m_sValue, 0, __Global.ElLength(sValue2.m_sValue)) == sValue2.m_sValue;
		}

		return result;
	}
	
	/// <summary>
	/// XElPos takes the needle first and the haystack second; any non-negative position counts as
	/// found. A NaN argument gives false.
	/// </summary>
	protected internal TElBoolean contains_func(TElString sValue1, TElString sValue2) {
		TElBoolean result = new TElBoolean();
		result.m_bIsNaN = false;
		result.m_bValue = false;

		if (!sValue1.IsNaN() && !sValue2.IsNaN()) {
			result.m_bValue = __Global.XElPos(sValue2.GetValue(), sValue1.GetValue()) >= 0;
		}

		return result;
	}
	
	/// <summary>
	/// Returns the part of sValue1 before the first occurrence of sValue2. For ("1999/04/01", "/")
	/// the position is 4, so it returns "1999". If there is no match, or an argument is NaN, the
	/// result is not NaN and its value is left unset.
	/// </summary>
	protected internal TElString substring_before_func(TElString sValue1, TElString sValue2) {
		TElString result = new TElString();
		result.m_bIsNaN = false;
		
		if (sValue1.IsNaN() || sValue2.IsNaN()) {
			return result;
		}
		
		int pos = __Global.XElPos(sValue2.GetValue(), sValue1.GetValue());
		if (pos >= 0) {
			result.m_sValue = __Global.XElCopy(sValue1.GetValue(), 0, pos - (0));
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns what follows the first occurrence of sValue2. The length works out to len(s1) - pos
	/// - len(s2). For ("1999/04/01", "/"): pos 4, start 5, length 10 - 4 - 1 = 5, giving "04/01".
	/// If there is no match, the value is left unset.
	/// </summary>
	protected internal TElString substring_after_func(TElString sValue1, TElString sValue2) {
		TElString result = new TElString();
		result.m_bIsNaN = false;
		
		if (sValue1.IsNaN() || sValue2.IsNaN()) {
			return result;
		}
		
		int pos = __Global.XElPos(sValue2.GetValue(), sValue1.GetValue());
		if (pos >= 0) {
			result.m_sValue = __Global.XElCopy(sValue1.GetValue(), pos + __Global.ElLength(sValue2.GetValue()), __Global.ElLength(sValue1.GetValue()) - (pos + 1 + __Global.ElLength(sValue2.GetValue())) + 1);
		}
		
		return result;
	}
	
	/// <summary>
	/// XPath positions are 1-based, so the rounded start is reduced by one before the zero-based
	/// copy. For ("12345", 2, 3) the copy starts at index 1 with length 3, giving "234". A missing
	/// or NaN length copies through to the end. A NaN string or start returns an empty, non-NaN
	/// result.
	/// </summary>
	protected internal TElString substring_func(TElString sValue, TElNumber nValue1, TElNumber nValue2) {
		TElString result = new TElString();
		result.m_bIsNaN = false;

		if (sValue.IsNaN() || nValue1.IsNaN()) {
			return result;
		}

		TElNumber a = round_func(nValue1);
		TElNumber b = nValue2 != null ? round_func(nValue2) : null;

		if (b == null || b != null && b.IsNaN()) {
			result.m_sValue = __Global.XElCopy(sValue.m_sValue, a.GetInteger() - 1, __Global.ElLength(sValue.m_sValue) - (a.GetInteger() - 1));
		} else {
			result.m_sValue = __Global.XElCopy(sValue.m_sValue, a.GetInteger() - 1, b.GetInteger());
		}
		
		// Both rounded temporaries are freed; b may be null here.
		object tempObject = a;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		a = (TElNumber) tempObject;
		tempObject = b;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		b = (TElNumber) tempObject;
		
		return result;
	}
	
	/// <summary>
	/// A null or NaN argument measures the context node's NodeValue instead of the argument.
	/// </summary>
	protected internal TElNumber string_length_func(SBXMLCore.TElXMLDOMNode Context, TElString sValue) {
		TElNumber result = new TElNumber();
		result.m_bIsNaN = false;

		if (sValue == null || sValue.m_bIsNaN) {
			result.SetReal(__Global.ElLength(Context.NodeValue));
		} else {
			result.SetReal(__Global.ElLength(sValue.m_sValue));
		}
		
		return result;
	}
	
	/// <summary>
	/// Trims both ends, then collapses each run of XML blanks to a single space, so "  a \t b "
	/// becomes "a b". A null or NaN argument uses the context node's NodeValue.
	/// </summary>
	protected internal TElString normalize_space_func(SBXMLCore.TElXMLDOMNode Context, TElString sValue) {
		TElString result = new TElString();
		result.m_bIsNaN = false;

		string str;
		if (sValue == null || sValue.m_bIsNaN) {
			str = CutSpaceHead(CutSpaceTail(Context.NodeValue));
		} else {
			str = CutSpaceHead(CutSpaceTail(sValue.m_sValue));
		}
		
		bool flag = false;
		StringBuilder sb = new StringBuilder();
		int i = __Global.ElLength(str) - 1;
		for (int count = 0; count <= i; count++) {
			// flag records that a space was just written, so any further blanks in the same run
			// are dropped.
			if (IsWhitespaceChar(str[count])) {
				if (!flag) {
					sb.Append(' ');
					flag = true;
				}
			} else {
				flag = false;
				sb.Append(str[count]);
			}
		}
		
		result.m_sValue = sb.ToString();
		SBUtils.__Global.ReleaseString(ref str);
		
		return result;
	}
	
	/// <summary>
	/// Maps each character of sValue1 through sValue2 to sValue3. It replaces the character when
	/// its first match in sValue2 has a counterpart in sValue3, drops it when the match lies beyond
	/// sValue3's length, and keeps it when there is no match. Thus ("--aaa--", "abc-", "ABC") gives
	/// "AAA". NaN flags are not consulted.
	/// </summary>
	protected internal TElString translate_func(TElString sValue1, TElString sValue2, TElString sValue3) {
		TElString result = new TElString();
		result.m_bIsNaN = false;
		
		int i = __Global.ElLength(sValue1.m_sValue) - 1;
		for (int count = 0; count <= i; count++) {
			bool flag = false;
			int i1 = __Global.ElLength(sValue2.m_sValue) - 1;
			for (int count1 = 0; count1 <= i1; count1++) {
				if (sValue1.m_sValue[count] == sValue2.m_sValue[count1]) {
					if (count1 <= __Global.ElLength(sValue3.m_sValue) - 1) {
						result.m_sValue = result.m_sValue + new String(sValue3.m_sValue[count1], 1);
					}
					
					flag = true;
					break;
				}
			}
			
			if (!flag) {
				result.m_sValue = result.m_sValue + new String(sValue1.m_sValue[count], 1);
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Any non-zero number is true; the NaN flag is copied over rather than forcing false.
	/// </summary>
	protected internal TElBoolean boolean_func(TElNumber Value) {
		TElBoolean result = new TElBoolean();
		result.m_bValue = Value.GetReal() != 0.0;
		result.m_bIsNaN = Value.IsNaN();
		return result;
	}
	
	/// <summary>
	/// A string is true when its value is non-empty, with its NaN flag carried along.
	/// </summary>
	protected internal TElBoolean boolean_func(TElString Value) {
		TElBoolean result = new TElBoolean();
		result.m_bValue = __Global.ElLength(Value.GetValue()) > 0;
		result.m_bIsNaN = Value.IsNaN();
		return result;
	}

	/// <summary>
	/// Tests the node's NodeValue, not the element text that string_func uses for elements.
	/// </summary>
	protected internal TElBoolean boolean_func(SBXMLCore.TElXMLDOMNode Value) {
		TElBoolean result = new TElBoolean();
		result.m_bValue = __Global.ElLength(Value.NodeValue) > 0;
		result.m_bIsNaN = false;
		return result;
	}
	
	/// <summary>
	/// A node set is true exactly when it is non-empty.
	/// </summary>
	protected internal TElBoolean boolean_func(ArrayList Value) {
		TElBoolean result = new TElBoolean();
		result.m_bValue = Value.Count != 0;
		result.m_bIsNaN = false;
		return result;
	}
	
	protected internal TElBoolean true_func() {
		TElBoolean result = new TElBoolean();
		result.m_bValue = true;
		result.m_bIsNaN = false;
		return result;
	}
	
	protected internal TElBoolean false_func() {
		TElBoolean result = new TElBoolean();
		result.m_bValue = false;
		result.m_bIsNaN = false;
		return result;
	}
	
	/// <summary>
	/// Looks for an attribute named "xml:lang" on Context, then on its parent only, and compares
	/// the value for exact, case-sensitive equality. A match found on Context decides the result
	/// without looking at the parent.
	/// </summary>
	protected internal TElBoolean lang_func(SBXMLCore.TElXMLDOMNode Context, TElString sValue) {
		TElBoolean result = new TElBoolean();
		result.m_bIsNaN = false;

		result.m_bValue = false;
		if (Context.Attributes != null) {
			int i = Context.Attributes.Length - 1;
			for (int count = 0; count <= i; count++) {
				if (Context.Attributes[count].NodeName == "xml:lang") {
					result.m_bValue = Context.Attributes[count].NodeValue == sValue.GetValue();
					return result;
				}
			}
		}

		if ( Context.ParentNode != null && Context.ParentNode.Attributes != null) {
			int i = Context.ParentNode.Attributes.Length - 1;
			for (int count = 0; count <= i; count++) {
				if ( Context.ParentNode.Attributes[count].NodeName == "xml:lang" ) {
					result.m_bValue = Context.ParentNode.Attributes[count].NodeValue == sValue.GetValue();
					return result;
				}
			}
		}

		return result;
	}
	
	/// <summary>
	/// Builds 1 or 0 directly as digit strings with an empty fraction, keeping the boolean's NaN
	/// flag.
	/// </summary>
	protected internal TElNumber number_func(TElBoolean Value) {
		TElNumber result = new TElNumber();
		result.m_sFraction = "";

		if (Value.GetValue()) {
			result.m_sInt = "1";
		} else {
			result.m_sInt = "0";
		}
		
		result.m_bIsNaN = Value.IsNaN();
		return result;
	}
	
	/// <summary>
	/// Trims the string, then treats an empty string as 0 rather than NaN. It removes one leading
	/// '-' and records it in m_bIsNegatif, then parses the rest with TElNumberNode.CreateNode. A
	/// null node from the parse makes the result NaN; otherwise the integer and fraction digits are
	/// copied and the temporary node is freed.
	/// </summary>
	protected internal TElNumber number_func(TElString Value) {
		TElNumber result = new TElNumber();
		result.m_bIsNaN = Value.m_bIsNaN;
		if (result.m_bIsNaN) {
			return result;
		}

		string str = CutSpaceTail(CutSpaceHead(Value.GetValue()));
	
		if (str == null || str.Length == 0) {
			result.m_sInt = "0";
			return result;
		}
		
		if (str[0] == '-') {
			result.m_bIsNegatif = true;
			str = __Global.XElCopy(str, 1, __Global.ElLength(str) - 1);
		}
		
		TElXPathNode Node = TElNumberNode.CreateNode(str, null);
		if (Node == null) {
			result.m_bIsNaN = true;
		} else {
			result.m_sInt = (Node as TElNumberNode).Number.m_sInt;
			result.m_sFraction = (Node as TElNumberNode).Number.m_sFraction;
			
			object tempObject = Node;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			Node = (TElXPathNode) tempObject;
		}
		
		SBUtils.__Global.ReleaseString(ref str);

		return result;
	}
	
	/// <summary>
	/// Converts through the node's string value, then frees the temporary string.
	/// </summary>
	protected internal TElNumber number_func(SBXMLCore.TElXMLDOMNode Value) {
		TElString TempStr = string_func(Value);
		TElNumber result = number_func(TempStr);
		
		object tempObject = TempStr;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		TempStr = (TElString) tempObject;
		return result;
	}
	
	/// <summary>
	/// Uses the string value of the first node, or the string_func result for an empty list, then
	/// parses it as a number.
	/// </summary>
	protected internal TElNumber number_func(ArrayList Value) {
		TElString TempStr = string_func(Value);
		TElNumber result = number_func(TempStr);
		
		object tempObject = TempStr;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		TempStr = (TElString) tempObject;
		return result;
	}
	
	/// <summary>
	/// Sums the numeric value of each item, which must be a DOM node. The first item that does not
	/// parse makes the whole sum NaN and stops the loop.
	/// </summary>
	protected internal TElNumber sum_func(ArrayList List) {
		TElNumber result = new TElNumber();
		result.m_bIsNaN = false;
		result.SetReal(0.0);
		
		int i = List.Count - 1;
		for (int count = 0; count <= i; count++) {
			TElNumber TempNumber = number_func(List[count] as SBXMLCore.TElXMLDOMNode);
			if (TempNumber.m_bIsNaN) {
				result.m_bIsNaN = true;
				
				object tempObject = TempNumber;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				TempNumber = (TElNumber) tempObject;
				return result;
			}
			
			result.SetReal(result.GetReal() + TempNumber.GetReal());
			
			object tempObject1 = TempNumber;
			SBUtils.__Global.FreeAndNil(ref tempObject1);
			TempNumber = (TElNumber) tempObject1;
		}
		
		return result;
	}
	
	/// <summary>
	/// Integers pass through unchanged. A negative non-integer goes to one below GetInteger, and a
	/// positive one goes to GetInteger.
	/// </summary>
	protected internal TElNumber floor_func(TElNumber nValue) {
		TElNumber result = new TElNumber();
		result.m_bIsNaN = nValue.m_bIsNaN;

		if (result.m_bIsNaN) {
			return result;
		}

		if (nValue.IsInteger()) {
			result.SetReal(nValue.GetReal());
		} else if (nValue.m_bIsNegatif) {
			result.SetReal(nValue.GetInteger() - 1);
		} else {
			result.SetReal(nValue.GetInteger());
		}
		
		return result;
	}
	
	/// <summary>
	/// Mirror of floor_func: a negative non-integer keeps GetInteger, and a positive one goes one
	/// above it.
	/// </summary>
	protected internal TElNumber ceiling_func(TElNumber nValue) {
		TElNumber result = new TElNumber();
		result.m_bIsNaN = nValue.m_bIsNaN;

		if (result.m_bIsNaN) {
			return result;
		}
		
		if (nValue.IsInteger()) {
			result.SetReal(nValue.GetReal());
		} else if (nValue.m_bIsNegatif) {
			result.SetReal(nValue.GetInteger());
		} else {
			result.SetReal(nValue.GetInteger() + 1);
		}
			
		return result;
	}
	
	/// <summary>
	/// Rounds against GetInteger. For non-negative values, a value at GetInteger + 0.5 or above
	/// goes up by one. For negative values, one at GetInteger - 0.5 or above stays at GetInteger,
	/// and anything lower goes one below.
	/// </summary>
	protected internal TElNumber round_func(TElNumber nValue) {
		TElNumber result = new TElNumber();
		result.m_bIsNaN = nValue.m_bIsNaN;

		if (result.m_bIsNaN) {
			return result;
		}
		
		if (!nValue.m_bIsNegatif) {
			if (nValue.GetReal() < (nValue.GetInteger() + 0.5)) {
				result.SetReal(nValue.GetInteger());
			} else {
				result.SetReal(nValue.GetInteger() + 1);
			}
		} else {
			if (nValue.GetReal() >= nValue.GetInteger() - 0.5) {
				result.SetReal(nValue.GetInteger());
			} else {
				result.SetReal(nValue.GetInteger() - 1);
			}
		}

		return result;
	}
	#endregion
	
	#region Virtual methods
	
	/// <summary>
	/// Frees the node if present; the caller's own reference is not cleared, because only the local
	/// parameter is reset.
	/// </summary>
	public static void DestroyNode(TElXPathNode Node) {
		if (Node != null) {
			object tempObject = Node;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			Node = (TElXPathNode) tempObject;
		}
	}
	
	/// <summary>
	/// Evaluates node-set expressions against the context list by casting to the subclass for this
	/// type code. Types not listed return null.
	/// </summary>
	public ArrayList GetResultList(ArrayList List) {
		int iType = 0;
		ArrayList Result = null;
		
		switch (m_iNodeType) {
			case XPathNodeType.xpatUnionExpr: 
				Result = (this as TElUnionExprNode).GetResList(List);
				break;
			case XPathNodeType.xpatPathExpr: 
				Result = (this as TElPathExprNode).GetResList(List);
				break;
			case XPathNodeType.xpatFilterExpr: 
				Result = (this as TElFilterExprNode).GetResList(List);
				break;
			case XPathNodeType.xpatAbsoluteLocationPath: 
				Result = (this as TElAbsoluteLocationPathNode).GetResList(List);
				break;
			case XPathNodeType.xpatRelativeLocationPath: 
				Result = (this as TElRelativeLocationPathNode).GetResList(List);
				break;
			case XPathNodeType.xpatPredicate: 
				Result = (this as TElPredicateNode).GetResList(List);
				break;
			// For a function call, List[0] serves as the context node, so List must hold at least
			// one element. Only the node-set result is kept; any boolean, number or string the
			// call produced is freed.
			case XPathNodeType.xpatFunctionCall: 
			{
				TElString StathString = null;
				TElBoolean BoolValue = null;
				TElNumber DoubleValue = null;
				
				(this as TElFunctionCallNode).GetResult(List[0] as SBXMLCore.TElXMLDOMNode, List, ref iType, ref Result, ref BoolValue, ref DoubleValue, ref StathString);
				
				object tempObject = BoolValue;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				BoolValue = (TElBoolean) tempObject;
				tempObject = DoubleValue;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				DoubleValue = (TElNumber) tempObject;
				tempObject = StathString;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				StathString = (TElString) tempObject;
				break;
			}
		}
		
		return Result;
	}
	
	/// <summary>
	/// Number-typed nodes are evaluated directly. The other expression types go through GetResult
	/// and are converted by the type code it reports: 0 for a node set, 1 for a boolean, 2 for a
	/// number, 3 for a string. Variable references and unknown types give NaN here.
	/// </summary>
	public TElNumber GetResultNumber(SBXMLCore.TElXMLDOMNode Context, ArrayList List) {
		int iType = 0;
		TElNumber Result;
		
		switch (m_iNodeType) {
			case XPathNodeType.xpatAdditiveExpr: 
				Result = (this as TElAdditiveExprNode).GetResNumber(Context, List);
				break;
			case XPathNodeType.xpatMultiplicativeExpr: 
				Result = (this as TElMultiplicativeExprNode).GetResNumber(Context, List);
				break;
			case XPathNodeType.xpatUnaryExpr: 
				Result = (this as TElUnaryExprNode).GetResNumber(Context, List);
				break;
			case XPathNodeType.xpatNumber: 
				Result = (this as TElNumberNode).GetResNumber();
				break;
			case XPathNodeType.xpatUnionExpr:
			case XPathNodeType.xpatPathExpr:
			case XPathNodeType.xpatFilterExpr:
			case XPathNodeType.xpatAbsoluteLocationPath:
			case XPathNodeType.xpatRelativeLocationPath:
			case XPathNodeType.xpatPredicate:
			case XPathNodeType.xpatOrExpr:
			case XPathNodeType.xpatAndExpr:
			case XPathNodeType.xpatEqualityExpr:
			case XPathNodeType.xpatRelationalExpr:
			case XPathNodeType.xpatLiteral:
			case XPathNodeType.xpatFunctionCall:
			{
				Result = null;
				TElString StathString = null;
				TElBoolean BoolValue = null;
				ArrayList NodeList = null;
				
				// Result is passed as the number output, so when GetResult reports type 2 the
				// number is already in place and no branch below needs to handle it.
				GetResult(Context, List, ref iType, ref NodeList, ref BoolValue, ref Result, ref StathString);
				
				if (iType == 0) {
					if (NodeList != null) {
						Result = number_func(NodeList);
						
						object tempObject = NodeList;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						NodeList = (ArrayList) tempObject;
					} else {
						Result = new TElNumber();
						Result.m_bIsNaN = true;
					}
				} else if (iType == 1) {
					if (BoolValue != null) {
						Result = number_func(BoolValue);
						
						object tempObject = BoolValue;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						BoolValue = (TElBoolean) tempObject;
					} else {
						Result = new TElNumber();
						Result.m_bIsNaN = true;
					}
				} else if (iType == 3) {
					if (StathString != null) {
						Result = number_func(StathString);
						
						object tempObject = StathString;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						StathString = (TElString) tempObject;
					} else {
						Result = new TElNumber();
						Result.m_bIsNaN = true;
					}
				}
				
				// A missing value of any kind ends as NaN, so callers always receive an object.
				if (Result == null) {
					Result = new TElNumber();
					Result.m_bIsNaN = true;
				}
				
				break;
			}
			default:
				Result = new TElNumber();
				Result.m_bIsNaN = true;
				break;
		}
		
		return Result;
	}
	
	/// <summary>
	/// Boolean-typed nodes are evaluated directly; everything else goes through GetResult and is
	/// converted with boolean_func. Because Result is passed as the boolean output, type 1 needs no
	/// conversion.
	/// </summary>
	public TElBoolean GetResultBoolean(SBXMLCore.TElXMLDOMNode Context, ArrayList List) {
		int iType = 0;
		
		TElBoolean Result;
		switch (m_iNodeType) {
			case XPathNodeType.xpatOrExpr: 
				Result = (this as TElOrExprNode).GetResBoolean(Context, List);
				break;
			case XPathNodeType.xpatAndExpr: 
				Result = (this as TElAndExprNode).GetResBoolean(Context, List);
				break;
			case XPathNodeType.xpatEqualityExpr: 
				Result = (this as TElEqualityExprNode).GetResBoolean(Context, List);
				break;
			case XPathNodeType.xpatRelationalExpr: 
				Result = (this as TElRelationalExprNode).GetResBoolean(Context, List);
				break;
			case XPathNodeType.xpatUnionExpr:
			case XPathNodeType.xpatPathExpr:
			case XPathNodeType.xpatFilterExpr:
			case XPathNodeType.xpatAbsoluteLocationPath:
			case XPathNodeType.xpatRelativeLocationPath:
			case XPathNodeType.xpatPredicate:
			case XPathNodeType.xpatAdditiveExpr:
			case XPathNodeType.xpatMultiplicativeExpr:
			case XPathNodeType.xpatUnaryExpr:
			case XPathNodeType.xpatLiteral:
			case XPathNodeType.xpatNumber:
			case XPathNodeType.xpatFunctionCall:
			{
				ArrayList NodeList = null;
				Result = null;
				
				TElNumber Number = null;
				TElString str = null;
				GetResult(Context, List, ref iType, ref NodeList, ref Result, ref Number, ref str);
				
				if (iType == 0) {
					if (NodeList != null) {
						Result = boolean_func(NodeList);
						
						object tempObject = NodeList;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						NodeList = (ArrayList) tempObject;
					} else {
						// A node-set expression that produced no list becomes a NaN boolean rather
						// than false.
						Result = new TElBoolean();
						Result.m_bIsNaN = true;
					}
				} else if (iType == 2) {
					if (Number != null) {
						Result = boolean_func(Number);
						
						object tempObject = Number;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						Number = (TElNumber) tempObject;
					} else {
						Result = new TElBoolean();
						Result.m_bIsNaN = true;
					}
				} else if (iType == 3) {
					if (str != null) {
						Result = boolean_func(str);
						
						object tempObject = str;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						str = (TElString) tempObject;
					} else {
						Result = new TElBoolean();
						Result.m_bIsNaN = true;
					}
				}
				
				if (Result == null) {
					Result = new TElBoolean();
					Result.m_bIsNaN = true;
				}
				break;
			}
			default:
				Result = new TElBoolean();
				Result.m_bIsNaN = true;
				break;
		}
		
		return Result;
	}
	
	/// <summary>
	/// A literal returns its text directly; other expressions go through GetResult and are
	/// converted with string_func. Because Result is passed as the string output, type 3 needs no
	/// conversion.
	/// </summary>
	public TElString GetResultString(SBXMLCore.TElXMLDOMNode Context, ArrayList List) {
		int iType = 0;
	
		TElString Result;
		switch (m_iNodeType) {
			case XPathNodeType.xpatLiteral: 
				Result = new TElString();
				Result.m_bIsNaN = false;
				// Convert.ToString turns a null literal into an empty string instead of leaving a
				// null value.
				Result.m_sValue = Convert.ToString((this as TElLiteralNode).sLiteral);
				break;
			case XPathNodeType.xpatUnionExpr:
			case XPathNodeType.xpatPathExpr:
			case XPathNodeType.xpatFilterExpr:
			case XPathNodeType.xpatAbsoluteLocationPath:
			case XPathNodeType.xpatRelativeLocationPath:
			case XPathNodeType.xpatPredicate:
			case XPathNodeType.xpatOrExpr:
			case XPathNodeType.xpatAndExpr:
			case XPathNodeType.xpatEqualityExpr:
			case XPathNodeType.xpatRelationalExpr:
			case XPathNodeType.xpatAdditiveExpr:
			case XPathNodeType.xpatMultiplicativeExpr:
			case XPathNodeType.xpatUnaryExpr:
			case XPathNodeType.xpatNumber:
			case XPathNodeType.xpatFunctionCall:
			{
				Result = null;
				TElNumber Number = null;
				TElBoolean BoolValue = null;
				ArrayList NodeList = null;
				
				GetResult(Context, List, ref iType, ref NodeList, ref BoolValue, ref Number, ref Result);
				
				if (iType == 0) {
					if (NodeList != null) {
						Result = string_func(NodeList);
						
						object tempObject = NodeList;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						NodeList = (ArrayList) tempObject;
					} else {
						Result = new TElString();
						Result.m_bIsNaN = true;
					}
				} else if (iType == 1) {
					if (BoolValue != null) {
						Result = string_func(BoolValue);
						
						object tempObject = BoolValue;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						BoolValue = (TElBoolean) tempObject;
					} else {
						Result = new TElString();
						Result.m_bIsNaN = true;
					}
				} else if (iType == 2) {
					if (Number != null) {
						Result = string_func(Number);
						
						object tempObject = Number;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						Number = (TElNumber) tempObject;
					} else {
						Result = new TElString();
						Result.m_bIsNaN = true;
					}
				}
				
				if (Result == null) {
					Result = new TElString();
					Result.m_bIsNaN = true;
				}
				
				break;
			}
			default:
				Result = new TElString();
				Result.m_bIsNaN = true;
				break;
		}
		
		return Result;
	}
	
	/// <summary>
	/// Evaluates this node and reports which output holds the value. iType is 0 for List, 1 for
	/// Boolean, 2 for Number and 3 for sString. All outputs start as null and iType as -1, so an
	/// unset output can be told apart. This method and the GetResultNumber, Boolean and String
	/// methods call one another. The recursion ends because each typed method handles its own node
	/// types without calling back.
	/// </summary>
	public void GetResult(SBXMLCore.TElXMLDOMNode Context, ArrayList InList, ref int iType, ref ArrayList List, ref TElBoolean Boolean, ref TElNumber Number, ref TElString sString) {
		List = null;
		Boolean = null;
		Number = null;
		sString = null;
		iType = -1;

		switch (m_iNodeType) {
			case XPathNodeType.xpatOrExpr:
			case XPathNodeType.xpatAndExpr:
			case XPathNodeType.xpatEqualityExpr:
			case XPathNodeType.xpatRelationalExpr:
			{
				iType = 1;
				// The boolean-expression nodes receive the input list.
				Boolean = GetResultBoolean(Context, InList);
				break;
			}
			case XPathNodeType.xpatAdditiveExpr: 
			case XPathNodeType.xpatMultiplicativeExpr: 
			case XPathNodeType.xpatUnaryExpr: 
			case XPathNodeType.xpatNumber: 
			{
				iType = 2;
				Number = GetResultNumber(Context, InList);
				break;
			}
			case XPathNodeType.xpatLiteral: 
			{
				iType = 3;
				// List was cleared to null above, so the literal branch receives no input list;
				// GetResultString returns literal text without reading it.
				sString = GetResultString(Context, List);
				break;
			}
			case XPathNodeType.xpatFunctionCall: 
			{
				(this as TElFunctionCallNode).GetResultLocal(Context, InList, ref iType, ref List, ref Boolean, ref Number, ref sString);
				break;
			}
			case XPathNodeType.xpatUnionExpr:
			case XPathNodeType.xpatPathExpr:
			case XPathNodeType.xpatPredicate:
			case XPathNodeType.xpatFilterExpr:
			case XPathNodeType.xpatAbsoluteLocationPath:
			case XPathNodeType.xpatRelativeLocationPath: 
			{
				// Path-like expressions are evaluated with the context node as the only input, in
				// a temporary list that is freed once GetResultList returns.
				iType = 0;
				ArrayList TempInList = new ArrayList();
				TempInList.Add(Context);
				List = GetResultList( TempInList );
				
				object tempObject = TempInList;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				TempInList = (ArrayList) tempObject;
				break;
			}
			case XPathNodeType.xpatVariableReference: 
			{
				(this as TElVariableReferenceNode).GetResultLocal(Context, InList, ref iType, ref List, ref Boolean, ref Number, ref sString);
				break;
			}
			default: 
			{
				// Any type code not listed, xpatIllegal included, is reported as an error rather
				// than yielding an empty value.
				throw new EElXMLPathError(725082, "Invalid node type");
			}
		}
	}
	#endregion
}
}
