/*
 * Parses an XPath function call such as prefix:name(arg, arg) into a node whose children are the
 * parsed argument expressions, and evaluates that node by dispatching on the function's local name
 * to the core XPath function helpers. CreateNode splits the text inside the parentheses at
 * top-level commas and hands each piece to TElOrExprNode.CreateNode. GetResultLocal later
 * evaluates those children against a context node, converts their results through the *_func
 * helpers, and returns at most one typed value, selected by iType. Names it does not know go to
 * the owning XPath object's custom-function event. A separate comparer orders DOM nodes in
 * document order by comparing their chains of ancestors.
 */
using System;
using SBXMLCore;
using System.Collections;
namespace SBXMLPath
{

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElFunctionCallNode : TElXPathNode
    {
	    /// <summary>
	    /// Prefix holds the part before ':' in a qualified call and is empty otherwise. LocalPart
	    /// holds the name used for dispatch in GetResultLocal, so a prefix never changes which
	    /// function runs.
	    /// </summary>
	    private string Prefix;
	    private string LocalPart;

	    public TElFunctionCallNode(TElXPath XPath) : base(XPath)
	    {
		    m_iNodeType = 20;
		    Prefix = SBXMLDefs.__Global.EmptyXMLString;
		    LocalPart = SBXMLDefs.__Global.EmptyXMLString;
	    }

	    /// <summary>
	    /// Releases both name strings before handing over to the base class's Destroy.
	    /// </summary>
	    public override void Destroy()
	    {
		    SBUtils.__Global.ReleaseString(ref Prefix);
		    SBUtils.__Global.ReleaseString(ref LocalPart);
		    base.Destroy();
	    }

	    /// <summary>
	    /// FreeAndNil takes its argument as a ref object, and C# only binds a ref parameter to a
	    /// variable of exactly that type. The value therefore goes through an object temp, and
	    /// whatever is left in the temp is cast back into the caller's variable.
	    /// </summary>
	    private static void ReleaseObject<T>(ref T Obj) where T : class
	    {
		    object Temp = Obj;
		    SBUtils.__Global.FreeAndNil(ref Temp);
		    Obj = (T) Temp;
	    }

	    /// <summary>
	    /// Returns null whenever the text is not a function call, and returns a node whose children
	    /// are the argument expressions in source order. Example: for "concat('a,b', x)" LocalPart
	    /// is "concat" and the children are parsed from "'a,b'" and " x".
	    /// </summary>
	    public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
	    {
		    var _result = default( TElXPathNode);
		    string s = null;
		    string sNext = null;
		    string sValue = null;
		    TElXPathNode Temp = null;
		    _result = null;
		    try
		    {
			    // GetNCName returns the leading name and writes the unconsumed remainder back into
			    // sQuery, so from here on sQuery is the text after the name.
			    sValue = GetNCName(sQuery, ref sQuery);
			    if (__Global.ElLength(sValue) == 0)
			    {
				    return _result;
			    }
			    // Without a remainder there can be no argument list, so a bare name is rejected
			    // here.
			    if (__Global.ElLength(sQuery) == 0)
			    {
				    return _result;
			    }
			    // A colon means the first name was a prefix. The colon is dropped and the local
			    // name is read, and both that name and the text after it must be non-empty.
			    if (sQuery[0] == ':')
			    {
				    sQuery = __Global.XElCopy(sQuery, 1, __Global.ElLength(sQuery) - 1);
				    s = GetNCName(sQuery, ref sQuery);
				    if (__Global.ElLength(s) == 0 || __Global.ElLength(sQuery) == 0)
				    {
					    return _result;
				    }
			    }
			    else if (!(!(!(sValue == "comment") ? sValue == "text" : true) ? sValue == "processing-instruction" : true) ? sValue == "node" : true)
			    {
				    // The unprefixed names comment, text, processing-instruction and node are
				    // rejected here, so they stay node tests rather than function calls. A
				    // prefixed name skips this check.
				    return _result;
			    }
			    // The remainder must start with '(' and end with ')'. For example, "count(x" and
			    // "count(x)y" both fail here.
			    if (sQuery[0] == '(' ? !(sQuery[__Global.ElLength(sQuery) - 1] == ')') : true)
			    {
				    return _result;
			    }
			    // The node is created only after the syntax checks pass, so every later failure
			    // must destroy it before returning null.
			    _result = new TElFunctionCallNode(XPath);
			    // s is non-empty only after the colon branch, so its length tells the prefixed
			    // form from the plain one.
			    if (__Global.ElLength(s) > 0)
			    {
				    (_result as TElFunctionCallNode).Prefix = sValue;
				    (_result as TElFunctionCallNode).LocalPart = s;
			    }
			    else
			    {
				    (_result as TElFunctionCallNode).Prefix = "";
				    (_result as TElFunctionCallNode).LocalPart = sValue;
			    }
			    // Drops the outer parentheses (copying from index 1 for the length minus two),
			    // then the surrounding spaces. An empty result means a call with no arguments,
			    // such as "last()", which yields a node with no children.
			    sQuery = CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, 1, __Global.ElLength(sQuery) - 2)));
			    if (__Global.ElLength(sQuery) == 0)
			    {
				    return _result;
			    }
			    var i = default( int);
			    var LastMatch = default( int);
			    var InQuotes = default( int);
			    var InApostroph = default( int);
			    var nParen = default( int);
			    var nBrackets = default( int);
			    i = 0;
			    LastMatch = 0;
			    // InApostroph and InQuotes hold the index where an open string literal began, or
			    // -1 when outside one. Only whether they equal -1 is ever tested.
			    InApostroph = -1;
			    InQuotes = -1;
			    nBrackets = 0;
			    nParen = 0;
			    // Scans the argument text once and splits it at commas that are outside any string
			    // literal, parenthesis or bracket. This keeps "f(a, b)" or "[1,2]" whole inside a
			    // single argument.
			    while (true)
			    {
				    if (i > __Global.ElLength(sQuery) - 1)
				    {
					    break;
				    }
				    // Inside a literal only the matching closing mark is looked for, so a comma,
				    // or a '"' inside an apostrophe literal, is treated as plain text.
				    if (InApostroph != -1)
				    {
					    if (sQuery[i] == '\'')
					    {
						    InApostroph = -1;
					    }
				    }
				    else if (InQuotes != -1)
				    {
					    if (sQuery[i] == '"')
					    {
						    InQuotes = -1;
					    }
				    }
				    else
				    {
					    switch (sQuery[i])
					    {
						    case '\'':
							    InApostroph = i;
							    break;
						    case '(':
							    nParen++;
							    break;
						    case ')':
							    nParen--;
							    break;
						    case ',':
							    if (i == __Global.ElLength(sQuery))
							    {
								    DestroyNode(_result);
								    _result = null;
								    return _result;
							    }
							    // Only a top-level comma ends an argument. The text from LastMatch
							    // up to the comma becomes one child, and LastMatch then moves past
							    // the comma.
							    if (nParen == 0 ? nBrackets == 0 : false)
							    {
								    sNext = CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, LastMatch, i - LastMatch)));
								    Temp = TElOrExprNode.CreateNode(sNext, XPath);
								    // An argument that does not parse as an expression makes the
								    // whole call invalid, so the half-built node is freed.
								    if (Temp == null)
								    {
									    DestroyNode(_result);
									    _result = null;
									    return _result;
								    }
								    _result.m_listChields.Add(Temp);
								    LastMatch = i + 1;
							    }
							    break;
						    case '"':
							    InQuotes = i;
							    break;
						    case '[':
							    nBrackets++;
							    break;
						    case ']':
							    nBrackets--;
							    break;
					    }
				    }
				    i++;
			    }
			    // After the loop i equals the text length, so this copies the final argument after
			    // the last top-level comma. Unlike the earlier pieces, it is not passed through
			    // CutSpaceHead and CutSpaceTail.
			    sNext = __Global.XElCopy(sQuery, LastMatch, i - LastMatch);
			    if (__Global.ElLength(sNext) > 0)
			    {
				    Temp = TElOrExprNode.CreateNode(sNext, XPath);
			    }
			    else
			    {
				    Temp = null;
			    }
			    // An empty final segment, as in "f(a,)", fails the whole call as well.
			    if (Temp == null)
			    {
				    DestroyNode(_result);
				    _result = null;
				    return _result;
			    }
			    _result.m_listChields.Add(Temp);
		    }
		    finally
		    {
			    // The name strings are released on every exit path, including the early returns
			    // inside the try.
			    SBUtils.__Global.ReleaseString(ref s);
			    SBUtils.__Global.ReleaseString(ref sNext);
			    SBUtils.__Global.ReleaseString(ref sValue);
		    }
		    return _result;
	    }

	    /// <summary>
	    /// Evaluates the call against Context and returns the result through the ref parameters:
	    /// iType 0 fills List, 1 fills bBoolean, 2 fills nNumber and 3 fills sString. Arguments are
	    /// the children built by CreateNode, each evaluated by its own GetResult* method. Each
	    /// intermediate value is released once its helper has consumed it. Most cases with the
	    /// wrong number of arguments yield a NaN-flagged value of the function's type rather than
	    /// an error.
	    /// </summary>
	    public void GetResultLocal(SBXMLCore.TElXMLDOMNode Context, ArrayList InList, ref int iType, ref ArrayList List, ref TElBoolean bBoolean, ref TElNumber nNumber, ref TElString sString)
	    {
		    TElFunctionCallNode o = this;
		    var InIndex = default( int);
		    ArrayList I1List = default( ArrayList);
		    TElBoolean I1B = default( TElBoolean);
		    TElNumber I1N = default( TElNumber);
		    TElString I1S = default( TElString);
		    TElString I2S = default( TElString);
		    // Clearing every output first means only the output assigned by the chosen case is
		    // non-null on return.
		    List = null;
		    bBoolean = null;
		    nNumber = null;
		    sString = null;
		    // Dispatch uses LocalPart only, so "my:count" still runs count.
		    string FunctionName = LocalPart;
		    switch (FunctionName)
		    {
			    // last and position take no arguments and work on InList, the node list the caller
			    // passes in; last reuses count_func on that list.
			    case "last":
				    iType = 2;
				    nNumber = o.count_func(InList);
				    break;
			    case "position":
				    iType = 2;
				    nNumber = o.position_func(Context, InList);
				    break;
			    case "count":
				    iType = 2;
				    // count needs exactly one argument, evaluated as a node-set with Context as
				    // the only input node. Any other number of arguments gives NaN.
				    if (m_listChields.Count == 1)
				    {
					    {
						    var with_1 = new ArrayList();
						    with_1.Add(Context);
						    I1List = (m_listChields[0] as TElXPathNode).GetResultList(with_1);
						    ReleaseObject(ref with_1);
					    }
					    nNumber = o.count_func(I1List);
					    ReleaseObject(ref I1List);
				    }
				    else
				    {
					    nNumber = new TElNumber();
					    nNumber.m_bIsNaN = true;
				    }
				    break;
			    case "id":
				    iType = 0;
				    // With exactly one argument, the result type reported in InIndex (0 list, 1
				    // boolean, 2 number, 3 string) selects the id_func overload. With any other
				    // count, List stays null while iType is 0.
				    if (m_listChields.Count == 1)
				    {
					    {
						    var with_2 = new ArrayList();
						    try
						    {
							    with_2.Add(Context);
							    (m_listChields[0] as TElXPathNode).GetResult(Context, with_2, ref InIndex, ref I1List, ref I1B, ref I1N, ref I1S);
						    }
						    finally
						    {
							    ReleaseObject(ref with_2);
						    }
					    }
					    switch (InIndex)
					    {
						    case 0:
							    List = o.id_func(Context, I1List);
							    ReleaseObject(ref I1List);
							    break;
						    case 1:
							    List = o.id_func(Context, I1B);
							    ReleaseObject(ref I1B);
							    break;
						    case 2:
							    List = o.id_func(Context, I1N);
							    ReleaseObject(ref I1N);
							    break;
						    case 3:
							    List = o.id_func(Context, I1S);
							    ReleaseObject(ref I1S);
							    break;
					    }
				    }
				    break;
			    case "local-name":
				    iType = 3;
				    // With no argument the function applies to Context itself, passed as a
				    // one-node list. With one argument it applies to the node-set that argument
				    // yields, and with more arguments sString stays null.
				    if (m_listChields.Count == 0)
				    {
					    {
						    var with_3 = new ArrayList();
						    with_3.Add(Context);
						    sString = o.local_name_func(Context, with_3);
						    ReleaseObject(ref with_3);
					    }
				    }
				    else if (m_listChields.Count == 1)
				    {
					    {
						    var with_4 = new ArrayList();
						    try
						    {
							    with_4.Add(Context);
							    I1List = (m_listChields[0] as TElXPathNode).GetResultList(with_4);
							    try
							    {
								    sString = o.local_name_func(Context, I1List);
							    }
							    finally
							    {
								    ReleaseObject(ref I1List);
							    }
						    }
						    finally
						    {
							    ReleaseObject(ref with_4);
						    }
					    }
				    }
				    break;
			    case "namespace-uri":
				    iType = 3;
				    // Arguments are handled the same way as for local-name: none means Context,
				    // one means that argument's node-set.
				    if (m_listChields.Count == 0)
				    {
					    {
						    var with_5 = new ArrayList();
						    try
						    {
							    with_5.Add(Context);
							    sString = o.namespace_uri_func(Context, with_5);
						    }
						    finally
						    {
							    ReleaseObject(ref with_5);
						    }
					    }
				    }
				    else if (m_listChields.Count == 1)
				    {
					    {
						    var with_6 = new ArrayList();
						    try
						    {
							    with_6.Add(Context);
							    I1List = (m_listChields[0] as TElXPathNode).GetResultList(with_6);
							    try
							    {
								    sString = o.namespace_uri_func(Context, I1List);
							    }
							    finally
							    {
								    ReleaseObject(ref I1List);
							    }
						    }
						    finally
						    {
							    ReleaseObject(ref with_6);
						    }
					    }
				    }
				    break;
			    case "name":
				    iType = 3;
				    // Arguments are handled as for local-name: none means Context, one means that
				    // argument's node-set, and more leave sString null.
				    if (m_listChields.Count == 0)
				    {
					    {
						    var with_7 = new ArrayList();
						    try
						    {
							    with_7.Add(Context);
							    sString = o.name_func(Context, with_7);
						    }
						    finally
						    {
							    ReleaseObject(ref with_7);
						    }
					    }
				    }
				    else if (m_listChields.Count == 1)
				    {
					    {
						    var with_8 = new ArrayList();
						    try
						    {
							    with_8.Add(Context);
							    I1List = (m_listChields[0] as TElXPathNode).GetResultList(with_8);
							    sString = o.name_func(Context, I1List);
							    ReleaseObject(ref I1List);
						    }
						    finally
						    {
							    ReleaseObject(ref with_8);
						    }
					    }
				    }
				    break;
			    case "string":
				    iType = 3;
				    // Only the first argument is used, converted from whichever type it returned.
				    // A string result is copied into a new TElString so the argument's own object
				    // can be released. With no argument, Context itself is converted.
				    if (m_listChields.Count > 0)
				    {
					    {
						    var with_9 = new ArrayList();
						    try
						    {
							    with_9.Add(Context);
							    (m_listChields[0] as TElXPathNode).GetResult(Context, with_9, ref InIndex, ref I1List, ref I1B, ref I1N, ref I1S);
						    }
						    finally
						    {
							    ReleaseObject(ref with_9);
						    }
					    }
					    switch (InIndex)
					    {
						    case 0:
							    sString = o.string_func(I1List);
							    ReleaseObject(ref I1List);
							    break;
						    case 1:
							    sString = o.string_func(I1B);
							    ReleaseObject(ref I1B);
							    break;
						    case 2:
							    sString = o.string_func(I1N);
							    ReleaseObject(ref I1N);
							    break;
						    case 3:
							    sString = new TElString();
							    sString.m_bIsNaN = true;
							    if (I1S != null)
							    {
								    sString.m_sValue = I1S.m_sValue;
								    sString.m_bIsNaN = I1S.m_bIsNaN;
								    ReleaseObject(ref I1S);
							    }
							    break;
					    }
				    }
				    else
				    {
					    sString = o.string_func(Context);
				    }
				    break;
			    case "concat":
				    iType = 3;
				    // concat needs at least two arguments. Each child's string is collected when
				    // non-null and joined by concat_func, and the collected strings are freed
				    // afterwards.
				    if (m_listChields.Count > 1)
				    {
					    {
						    var with_10 = new ArrayList();
						    try
						    {
							    for (int j = 0; j < m_listChields.Count; j++)
							    {
								    TElString S1 = (m_listChields[j] as TElXPathNode).GetResultString(Context, InList);
								    if (S1 != null)
								    {
									    with_10.Add((m_listChields[j] as TElXPathNode).GetResultString(Context, InList));
								    }
							    }
							    sString = o.concat_func(with_10);
							    for (int j = 0; j < with_10.Count; j++)
							    {
								    (with_10[j] as TElString).Free();
							    }
						    }
						    finally
						    {
							    ReleaseObject(ref with_10);
						    }
					    }
				    }
				    else
				    {
					    sString = new TElString();
					    sString.m_bIsNaN = true;
				    }
				    break;
			    case "starts-with":
				    iType = 1;
				    // starts-with, contains, substring-before and substring-after all read their
				    // first two arguments as strings. Any extra arguments are ignored, and fewer
				    // than two give NaN.
				    if (m_listChields.Count > 1)
				    {
					    I1S = (m_listChields[0] as TElXPathNode).GetResultString(Context, List);
					    I2S = (m_listChields[1] as TElXPathNode).GetResultString(Context, List);
					    bBoolean = o.starts_with_func(I1S, I2S);
					    ReleaseObject(ref I1S);
					    ReleaseObject(ref I2S);
				    }
				    else
				    {
					    bBoolean = new TElBoolean();
					    bBoolean.m_bIsNaN = true;
				    }
				    break;
			    case "contains":
				    iType = 1;
				    if (m_listChields.Count > 1)
				    {
					    I1S = (m_listChields[0] as TElXPathNode).GetResultString(Context, List);
					    I2S = (m_listChields[1] as TElXPathNode).GetResultString(Context, List);
					    bBoolean = o.contains_func(I1S, I2S);
					    ReleaseObject(ref I1S);
					    ReleaseObject(ref I2S);
				    }
				    else
				    {
					    bBoolean = new TElBoolean();
					    bBoolean.m_bIsNaN = true;
				    }
				    break;
			    case "substring-before":
				    iType = 3;
				    if (m_listChields.Count > 1)
				    {
					    I1S = (m_listChields[0] as TElXPathNode).GetResultString(Context, List);
					    I2S = (m_listChields[1] as TElXPathNode).GetResultString(Context, List);
					    sString = o.substring_before_func(I1S, I2S);
					    ReleaseObject(ref I1S);
					    ReleaseObject(ref I2S);
				    }
				    else
				    {
					    sString = new TElString();
					    sString.m_bIsNaN = true;
				    }
				    break;
			    case "substring-after":
				    iType = 3;
				    if (m_listChields.Count > 1)
				    {
					    I1S = (m_listChields[0] as TElXPathNode).GetResultString(Context, List);
					    I2S = (m_listChields[1] as TElXPathNode).GetResultString(Context, List);
					    sString = o.substring_after_func(I1S, I2S);
					    ReleaseObject(ref I1S);
					    ReleaseObject(ref I2S);
				    }
				    else
				    {
					    sString = new TElString();
					    sString.m_bIsNaN = true;
				    }
				    break;
			    case "substring":
				    iType = 3;
				    // The third argument, the length, is optional; without it substring_func
				    // receives I2N as null.
				    if (m_listChields.Count > 1)
				    {
					    I1S = (m_listChields[0] as TElXPathNode).GetResultString(Context, List);
					    I1N = (m_listChields[1] as TElXPathNode).GetResultNumber(Context, List);
					    TElNumber I2N = null;
					    if (m_listChields.Count > 2)
					    {
						    I2N = (m_listChields[2] as TElXPathNode).GetResultNumber(Context, List);
					    }
					    sString = o.substring_func(I1S, I1N, I2N);
					    ReleaseObject(ref I1S);
					    ReleaseObject(ref I1N);
					    ReleaseObject(ref I2N);
				    }
				    else
				    {
					    sString = new TElString();
					    sString.m_bIsNaN = true;
				    }
				    break;
			    case "string-length":
				    iType = 2;
				    // string-length, like normalize-space below, falls back to the string value of
				    // Context when called without an argument.
				    if (m_listChields.Count > 0)
				    {
					    I1S = (m_listChields[0] as TElXPathNode).GetResultString(Context, List);
				    }
				    else
				    {
					    I1S = o.string_func(Context);
				    }
				    nNumber = o.string_length_func(Context, I1S);
				    ReleaseObject(ref I1S);
				    break;
			    case "normalize-space":
				    iType = 3;
				    if (m_listChields.Count > 0)
				    {
					    I1S = (m_listChields[0] as TElXPathNode).GetResultString(Context, List);
				    }
				    else
				    {
					    I1S = o.string_func(Context);
				    }
				    sString = o.normalize_space_func(Context, I1S);
				    ReleaseObject(ref I1S);
				    break;
			    case "translate":
				    iType = 3;
				    // translate needs three string arguments; a fourth or later argument is
				    // ignored.
				    if (m_listChields.Count > 2)
				    {
					    I1S = (m_listChields[0] as TElXPathNode).GetResultString(Context, List);
					    I2S = (m_listChields[1] as TElXPathNode).GetResultString(Context, List);
					    TElString I3S = (m_listChields[2] as TElXPathNode).GetResultString(Context, List);
					    sString = o.translate_func(I1S, I2S, I3S);
					    ReleaseObject(ref I1S);
					    ReleaseObject(ref I2S);
					    ReleaseObject(ref I3S);
				    }
				    else
				    {
					    sString = new TElString();
					    sString.m_bIsNaN = true;
				    }
				    break;
			    case "boolean":
				    iType = 1;
				    // A boolean argument is copied into a new object and other argument types go
				    // through boolean_func. Without an argument, Context is converted.
				    if (m_listChields.Count > 0)
				    {
					    {
						    var with_11 = new ArrayList();
						    with_11.Add(Context);
						    (m_listChields[0] as TElXPathNode).GetResult(Context, with_11, ref InIndex, ref I1List, ref I1B, ref I1N, ref I1S);
						    ReleaseObject(ref with_11);
					    }
					    switch (InIndex)
					    {
						    case 0:
							    bBoolean = o.boolean_func(I1List);
							    ReleaseObject(ref I1List);
							    break;
						    case 1:
							    bBoolean = new TElBoolean();
							    bBoolean.m_bIsNaN = true;
							    if (I1B != null)
							    {
								    bBoolean.m_bValue = I1B.m_bValue;
								    bBoolean.m_bIsNaN = I1B.m_bIsNaN;
								    ReleaseObject(ref I1B);
							    }
							    break;
						    case 2:
							    bBoolean = o.boolean_func(I1N);
							    ReleaseObject(ref I1N);
							    break;
						    case 3:
							    bBoolean = o.boolean_func(I1S);
							    ReleaseObject(ref I1S);
							    break;
					    }
				    }
				    else
				    {
					    bBoolean = o.boolean_func(Context);
				    }
				    break;
			    case "not":
				    iType = 1;
				    if (m_listChields.Count > 0)
				    {
					    // The child's boolean is negated in place and returned as this call's
					    // result, with its NaN flag left as the child set it.
					    bBoolean = (m_listChields[0] as TElXPathNode).GetResultBoolean(Context, InList);
					    bBoolean.m_bValue = !bBoolean.m_bValue;
				    }
				    else
				    {
					    bBoolean = new TElBoolean();
					    bBoolean.m_bIsNaN = true;
				    }
				    break;
			    case "true":
				    iType = 1;
				    bBoolean = o.true_func();
				    break;
			    case "false":
				    iType = 1;
				    bBoolean = o.false_func();
				    break;
			    case "lang":
				    iType = 1;
				    // lang tests Context against the string value of the first argument.
				    if (m_listChields.Count > 0)
				    {
					    I1S = (m_listChields[0] as TElXPathNode).GetResultString(Context, List);
					    bBoolean = o.lang_func(Context, I1S);
					    ReleaseObject(ref I1S);
				    }
				    else
				    {
					    bBoolean = new TElBoolean();
					    bBoolean.m_bIsNaN = true;
				    }
				    break;
			    case "number":
				    iType = 2;
				    // number mirrors boolean: a number argument is copied field by field into a
				    // new TElNumber (integer part, fraction, sign and NaN flag), and other types
				    // are converted by number_func.
				    if (m_listChields.Count > 0)
				    {
					    {
						    var with_12 = new ArrayList();
						    with_12.Add(Context);
						    (m_listChields[0] as TElXPathNode).GetResult(Context, with_12, ref InIndex, ref I1List, ref I1B, ref I1N, ref I1S);
						    ReleaseObject(ref with_12);
					    }
					    switch (InIndex)
					    {
						    case 0:
							    nNumber = o.number_func(I1List);
							    ReleaseObject(ref I1List);
							    break;
						    case 1:
							    nNumber = o.number_func(I1B);
							    ReleaseObject(ref I1B);
							    break;
						    case 2:
							    nNumber = new TElNumber();
							    nNumber.m_bIsNaN = true;
							    if (I1N != null)
							    {
								    nNumber.m_sInt = I1N.m_sInt;
								    nNumber.m_sFraction = I1N.m_sFraction;
								    nNumber.m_bIsNegatif = I1N.m_bIsNegatif;
								    nNumber.m_bIsNaN = I1N.m_bIsNaN;
								    ReleaseObject(ref I1N);
							    }
							    break;
						    case 3:
							    nNumber = o.number_func(I1S);
							    ReleaseObject(ref I1S);
							    break;
					    }
				    }
				    else
				    {
					    nNumber = o.number_func(Context);
				    }
				    break;
			    case "sum":
				    iType = 2;
				    // sum evaluates its first argument as a node-set from Context and totals it
				    // with sum_func.
				    if (m_listChields.Count > 0)
				    {
					    {
						    var with_13 = new ArrayList();
						    with_13.Add(Context);
						    I1List = (m_listChields[0] as TElXPathNode).GetResultList(with_13);
						    ReleaseObject(ref with_13);
					    }
					    nNumber = o.sum_func(I1List);
					    ReleaseObject(ref I1List);
				    }
				    else
				    {
					    nNumber = new TElNumber();
					    nNumber.m_bIsNaN = true;
				    }
				    break;
			    case "floor":
				    iType = 2;
				    // floor, ceiling and round read their first argument as a number; calling them
				    // with no argument gives NaN.
				    if (m_listChields.Count > 0)
				    {
					    I1N = (m_listChields[0] as TElXPathNode).GetResultNumber(Context, List);
					    nNumber = o.floor_func(I1N);
					    ReleaseObject(ref I1N);
				    }
				    else
				    {
					    nNumber = new TElNumber();
					    nNumber.m_bIsNaN = true;
				    }
				    break;
			    case "ceiling":
				    iType = 2;
				    if (m_listChields.Count > 0)
				    {
					    I1N = (m_listChields[0] as TElXPathNode).GetResultNumber(Context, List);
					    nNumber = o.ceiling_func(I1N);
					    ReleaseObject(ref I1N);
				    }
				    else
				    {
					    nNumber = new TElNumber();
					    nNumber.m_bIsNaN = true;
				    }
				    break;
			    case "round":
				    iType = 2;
				    if (m_listChields.Count > 0)
				    {
					    I1N = (m_listChields[0] as TElXPathNode).GetResultNumber(Context, List);
					    nNumber = o.round_func(I1N);
					    ReleaseObject(ref I1N);
				    }
				    else
				    {
					    nNumber = new TElNumber();
					    nNumber.m_bIsNaN = true;
				    }
				    break;
			    default:
				    // Unknown names go to the XPath object's custom-function event, which fills
				    // List and makes the result a node-set. With no handler set, iType keeps its
				    // incoming value and every output is null.
				    if (m_XPath.FOnCustomFunction != null)
				    {
					    iType = 0;
					    m_XPath.FOnCustomFunction.Invoke(this, FunctionName, ref List);
				    }
				    break;
		    }
		    // The ref here refers to the local variable, so the LocalPart field itself is
		    // untouched.
		    SBUtils.__Global.ReleaseString(ref FunctionName);
	    }
    }
    /// <summary>
    /// Orders DOM nodes in document order for sorting. Each node's chain of ancestors is built root
    /// first, the two chains are walked to the first position where they differ, and the nodes at
    /// that position decide the order.
    /// </summary>
    internal class TNodesSortFunc : IComparer
    {
	    /// <summary>
	    /// Example: the chains [doc, root, a] and [doc, root, b] first differ at i = 2; with
	    /// a.RelativeIndex 0 and b.RelativeIndex 2, the result is -1. An attribute's chain
	    /// continues through its OwnerElement, so an attribute sorts before the children of its
	    /// element.
	    /// </summary>
	    public int Compare(object Item1, object Item2)
	    {
		    int _result = 0;
		    ArrayList LParents = default( ArrayList);
		    ArrayList RParents = default( ArrayList);
		    object Temp = null;
		    var i = default( int);
		    var N = default( TElXMLDOMNode);
		    var N1 = default( TElXMLDOMNode);
		    N = (Item1 as TElXMLDOMNode);
		    N1 = (Item2 as TElXMLDOMNode);
		    // The same object compares equal without building any chains.
		    if ((object) N == (object) N1)
		    {
			    _result = 0;
			    return _result;
		    }
		    LParents = new ArrayList();
		    while (true)
		    {
			    if (N == null)
			    {
				    break;
			    }
			    LParents.Insert(0, N);
			    // Attributes are not reached through ParentNode, so NodeType 2 climbs via
			    // OwnerElement instead. A node that is its own parent ends the chain just as a
			    // null parent does.
			    if (N.NodeType == 2)
			    {
				    N = (N as TElXMLDOMAttr).OwnerElement;
			    }
			    else if ((object) N == (object) N.ParentNode)
			    {
				    N = null;
			    }
			    else
			    {
				    N = N.ParentNode;
			    }
		    }
		    RParents = new ArrayList();
		    while (true)
		    {
			    if (N1 == null)
			    {
				    break;
			    }
			    RParents.Insert(0, N1);
			    if (N1.NodeType == 2)
			    {
				    N1 = (N1 as TElXMLDOMAttr).OwnerElement;
			    }
			    else if ((object) N1 == (object) N1.ParentNode)
			    {
				    N1 = null;
			    }
			    else
			    {
				    N1 = N1.ParentNode;
			    }
		    }
		    i = 0;
		    while (true)
		    {
			    // The chains hold the same objects for as long as the nodes share ancestors; the
			    // comparison is by reference.
			    if (!(i < LParents.Count && i < RParents.Count && LParents[i] == RParents[i]))
			    {
				    break;
			    }
			    i++;
		    }
		    // i == 0 means the nodes have different roots. The only order given then is an
		    // attribute-rooted chain before a non-attribute one; otherwise the nodes compare
		    // equal.
		    if (i == 0)
		    {
			    if ((LParents[0] as TElXMLDOMNode).NodeType == 2 ? !((RParents[0] as TElXMLDOMNode).NodeType == 2) : false)
			    {
				    _result = -1;
			    }
			    else if ((RParents[0] as TElXMLDOMNode).NodeType == 2 ? !((LParents[0] as TElXMLDOMNode).NodeType == 2) : false)
			    {
				    _result = 1;
			    }
			    else
			    {
				    _result = 0;
			    }
		    }
		    else if (i == LParents.Count)
		    {
			    // The whole left chain is a prefix of the right one, so the left node is an
			    // ancestor of the right node and comes first.
			    _result = -1;
		    }
		    else if (i == RParents.Count)
		    {
			    // The right node is an ancestor of the left node, so the left node sorts after it.
			    _result = 1;
		    }
		    else if ((LParents[i] as TElXMLDOMNode).NodeType == 2 ? !((RParents[i] as TElXMLDOMNode).NodeType == 2) : false)
		    {
			    // At the first differing position, an attribute comes before a sibling that is not
			    // an attribute.
			    _result = -1;
		    }
		    else if ((LParents[i] as TElXMLDOMNode).NodeType != 2 ? (RParents[i] as TElXMLDOMNode).NodeType == 2 : false)
		    {
			    _result = 1;
		    }
		    else if ((LParents[i] as TElXMLDOMNode).NodeType == 2 ? (RParents[i] as TElXMLDOMNode).NodeType == 2 : false)
		    {
			    // Two attributes are ordered by RelativeIndex, the same way as two non-attribute
			    // nodes below.
			    _result = 0;
			    if ((LParents[i] as TElXMLDOMNode).RelativeIndex < (RParents[i] as TElXMLDOMNode).RelativeIndex)
			    {
				    _result = -1;
			    }
			    else if ((LParents[i] as TElXMLDOMNode).RelativeIndex > (RParents[i] as TElXMLDOMNode).RelativeIndex)
			    {
				    _result = 1;
			    }
		    }
		    else
		    {
			    _result = 0;
			    if ((LParents[i] as TElXMLDOMNode).RelativeIndex < (RParents[i] as TElXMLDOMNode).RelativeIndex)
			    {
				    _result = -1;
			    }
			    else if ((LParents[i] as TElXMLDOMNode).RelativeIndex > (RParents[i] as TElXMLDOMNode).RelativeIndex)
			    {
				    _result = 1;
			    }
		    }
		    // Both chains are freed through an object temp because FreeAndNil takes a ref object.
		    Temp = LParents;
		    SBUtils.__Global.FreeAndNil(ref Temp);
		    LParents = (ArrayList) Temp;
		    Temp = RParents;
		    SBUtils.__Global.FreeAndNil(ref Temp);
		    RParents = (ArrayList) Temp;
		    return _result;
	    }
    }
}
