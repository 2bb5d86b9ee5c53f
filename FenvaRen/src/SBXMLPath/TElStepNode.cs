/*
 * Represents one location step, made of an axis, a node test and an optional predicate, and
 * evaluates it against a list of context nodes. CreateNode first handles the shorthands ".", ".."
 * and the empty step. Otherwise it reads an "axis::" or "@" prefix, then a name, "*", "prefix:*",
 * "prefix:name" or a node-type test such as text(). Any text from the first '[' on goes to
 * TElPredicateNode, stored as the only child. GetResList reads the axis, test type and name fields
 * to gather axis nodes per context node, drop those failing the test, and apply the predicate.
 */
using System;
using System.Collections.Generic;

namespace SBXMLPath
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElStepNode : TElXPathNode
    {
        /// <summary>
        /// Numeric DOM node types that ProcessType uses to keep only element, text,
        /// processing-instruction or comment nodes.
        /// </summary>
        private const int ElementNodeType = 1;
        private const int TextNodeType = 3;
        private const int ProcessingInstructionNodeType = 7;
        private const int CommentNodeType = 8;

        /// <summary>
        /// The axis as a TXPathAxis value; GetResList switches on it to pick the axis_ helper that
        /// gathers nodes.
        /// </summary>
        private Int16 m_nAxis = 0;
        /// <summary>
        /// The kind of node test as a TXPathNodeTestType value; GetResList switches on it after the
        /// axis nodes are collected.
        /// </summary>
        private Int16 m_nNodeTestType = 0;
        /// <summary>
        /// For a name test, the namespace prefix, or empty when none was written. For
        /// processing-instruction('literal') it holds the literal instead.
        /// </summary>
        private string m_sNodeTestNamePrefix = null;
        /// <summary>
        /// For a name test, the local name to match, or "*" for any name.
        /// </summary>
        private string m_sNodeTestNameLocalName = null;
        /// <summary>
        /// Defaults to self::node(), which keeps the context node unchanged; CreateNode overwrites
        /// the fields it parses.
        /// </summary>
        public TElStepNode(TElXPath XPath) : base(XPath)
        {
            m_iNodeType = (Int16)TXPathNodeType.xntStep;
            m_nAxis = (short)TXPathAxis.axSelf;
            m_nNodeTestType = (short)TXPathNodeTestType.tsNode;
            m_sNodeTestNamePrefix = SBXMLDefs.__Global.EmptyXMLString;
            m_sNodeTestNameLocalName = SBXMLDefs.__Global.EmptyXMLString;
        }

        /// <summary>
        /// Releases the two name strings before the base class cleanup runs.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref m_sNodeTestNamePrefix);
            SBUtils.__Global.ReleaseString(ref m_sNodeTestNameLocalName);
            base.Destroy();
        }

        /// <summary>
        /// Returns null when the step can't be read, destroying any node created so far. The
        /// finally block releases the working strings on every exit, including those early returns.
        /// </summary>
        public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
        {
            string sQueryStep = default;
            string sAxisName = null;
            string sStepRemainder = null;
            string sNodeTest = null;
            string sNodeName = null;
            string sPrefix = null;
            TElXPathNode oRes;
            try
            {
                sQuery = CutSpaceHead(sQuery);
                sQuery = CutSpaceTail(sQuery);
                sQueryStep = sQuery;
                // The abbreviated steps are matched only after trimming. "." is self::node() and
                // ".." is parent::node(). An empty step, which the relative-path parser produces
                // for the middle of "a//b", is descendant-or-self::node(). None of these three
                // takes a predicate.
                if (sQueryStep == ".")
                {
                    oRes = new TElStepNode(XPath);
                    (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axSelf;
                    (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsNode;
                    (oRes as TElStepNode).m_sNodeTestNamePrefix = "";
                    (oRes as TElStepNode).m_sNodeTestNameLocalName = "";
                }
                else if (sQueryStep == "..")
                {
                    oRes = new TElStepNode(XPath);
                    (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axParent;
                    (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsNode;
                    (oRes as TElStepNode).m_sNodeTestNamePrefix = "";
                    (oRes as TElStepNode).m_sNodeTestNameLocalName = "";
                }
                else if (sQueryStep == "")
                {
                    oRes = new TElStepNode(XPath);
                    (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axDescendantOrSelf;
                    (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsNode;
                    (oRes as TElStepNode).m_sNodeTestNamePrefix = "";
                    (oRes as TElStepNode).m_sNodeTestNameLocalName = "";
                }
                else
                {
                    // Looks for an axis written as "name::". The scan stops at the first ':'
                    // whether or not a second one follows, and at the first '[', so a colon inside
                    // a predicate is never taken for an axis separator. For "child::x[1]" the axis
                    // is "child" and the step continues as "x[1]". For "p:x" the single colon ends
                    // the scan with no axis, leaving the prefix for the name test below.
                    sAxisName = "";
                    // The bound is taken before sQueryStep is shortened, but the loop breaks right
                    // after rewriting it, so the old bound is never used on the shorter string.
                    int nStepLength = __Global.ElLength(sQueryStep) - 1;
                    for (int i = 0; i <= nStepLength; i++)
                    {
                        if (sQueryStep[i] == ':')
                        {
                            if (i < __Global.ElLength(sQueryStep) - 1 && sQueryStep[i + 1] == ':')
                            {
                                sAxisName = CutSpaceTail(__Global.XElCopy(sQueryStep, 0, i - 0));
                                sQueryStep = CutSpaceHead(__Global.XElCopy(sQueryStep, i + 2, __Global.ElLength(sQueryStep) - (i + 1 + 1)));
                            }

                            break;
                        }

                        if (sQueryStep[i] == '[')
                            break;
                    }

                    oRes = new TElStepNode(XPath);
                    // Axis names must match exactly, in lower case, after trailing spaces are cut.
                    // Any other name frees the node and returns null.
                    if (__Global.ElLength(sAxisName) > 0)
                    {
                        if (sAxisName == "ancestor")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axAncestor;
                        else if (sAxisName == "ancestor-or-self")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axAncestorOrSelf;
                        else if (sAxisName == "attribute")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axAttribute;
                        else if (sAxisName == "child")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axChild;
                        else if (sAxisName == "descendant")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axDescendant;
                        else if (sAxisName == "descendant-or-self")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axDescendantOrSelf;
                        else if (sAxisName == "following")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axFollowing;
                        else if (sAxisName == "following-sibling")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axFollowingSibling;
                        else if (sAxisName == "namespace")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axNamespace;
                        else if (sAxisName == "parent")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axParent;
                        else if (sAxisName == "preceding")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axPreceding;
                        else if (sAxisName == "preceding-sibling")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axPrecedingSibling;
                        else if (sAxisName == "self")
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axSelf;
                        else
                        {
                            object value = oRes;
                            SBUtils.__Global.FreeAndNil(ref value);
                            oRes = value as TElXPathNode;
                            return oRes;
                        }
                    }
                    else
                    {
                        // With no explicit axis, a leading '@' selects the attribute axis and is
                        // stripped together with any spaces after it. Everything else uses the
                        // child axis.
                        if (sQueryStep[0] == '@')
                        {
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axAttribute;
                            sQueryStep = CutSpaceHead(__Global.XElCopy(sQueryStep, 1, __Global.ElLength(sQueryStep) - 1));
                        }
                        else
                            (oRes as TElStepNode).m_nAxis = (short)TXPathAxis.axChild;
                    }

                    // Splits the node test from the predicate at the first '[', and sQueryStep
                    // keeps the text from '[' onwards for TElPredicateNode. For "x [1]" the test
                    // is "x" and the rest is "[1]". If no '[' is found, or only spaces precede it,
                    // the whole remaining text becomes the node test and no predicate is parsed.
                    sNodeTest = "";
                    int nTestLength = __Global.ElLength(sQueryStep) - 1;
                    for (int i = 0; i <= nTestLength; i++)
                    {
                        if (sQueryStep[i] == ('['))
                        {
                            sNodeTest = CutSpaceTail(__Global.XElCopy(sQueryStep, 0, i - 0));
                            sQueryStep = __Global.XElCopy(sQueryStep, i, __Global.ElLength(sQueryStep) - (i - 0));
                            break;
                        }
                    }

                    if (__Global.ElLength(sNodeTest) == 0)
                    {
                        sNodeTest = sQueryStep;
                        sQueryStep = "";
                    }

                    // A bare "*" is a name test with an empty prefix, which GetResList treats as
                    // any element, or any node on the attribute and namespace axes.
                    if (sNodeTest == "*")
                    {
                        (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsName;
                        (oRes as TElStepNode).m_sNodeTestNamePrefix = "";
                        (oRes as TElStepNode).m_sNodeTestNameLocalName = "*";
                    }
                    else
                    {
                        // GetNCName splits off the leading name and leaves the rest in
                        // sStepRemainder. The first character of that rest selects the test:
                        // nothing left means a plain name, '(' a node-type test, and ':' a
                        // prefixed name. Anything else is rejected.
                        sNodeName = TElXPathNode.GetNCName(sNodeTest, ref sStepRemainder);
                        sStepRemainder = CutSpaceHead(sStepRemainder);
                        if (__Global.ElLength(sNodeName) == 0)
                        {
                            TElXPathNode.DestroyNode(oRes);
                            oRes = null;
                            return oRes;
                        }

                        if (__Global.ElLength(sStepRemainder) == 0)
                        {
                            (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsName;
                            (oRes as TElStepNode).m_sNodeTestNamePrefix = "";
                            (oRes as TElStepNode).m_sNodeTestNameLocalName = sNodeName;
                        }
                        else if (sStepRemainder[0] == '(')
                        {
                            // Only a remainder that ends in ')' is read as a node-type test. Empty
                            // or whitespace-only parentheses accept comment, text, node and
                            // processing-instruction, and any other name is rejected.
                            if (sStepRemainder[__Global.ElLength(sStepRemainder) - 1] == ')')
                            {
                                if (__Global.ElLength(sStepRemainder) == 2 || TElXPathNode.IsSpace(__Global.XElCopy(sStepRemainder, 1, __Global.ElLength(sStepRemainder) - 2)))
                                {
                                    if (sNodeName == "comment")
                                    {
                                        (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsComment;
                                        (oRes as TElStepNode).m_sNodeTestNamePrefix = "";
                                        (oRes as TElStepNode).m_sNodeTestNameLocalName = "";
                                    }
                                    else if (sNodeName == "text")
                                    {
                                        (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsText;
                                        (oRes as TElStepNode).m_sNodeTestNamePrefix = "";
                                        (oRes as TElStepNode).m_sNodeTestNameLocalName = "";
                                    }
                                    else if (sNodeName == "node")
                                    {
                                        (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsNode;
                                        (oRes as TElStepNode).m_sNodeTestNamePrefix = "";
                                        (oRes as TElStepNode).m_sNodeTestNameLocalName = "";
                                    }
                                    else if (sNodeName == "processing-instruction")
                                    {
                                        (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsProcessingSemicolon;
                                        (oRes as TElStepNode).m_sNodeTestNamePrefix = "";
                                        (oRes as TElStepNode).m_sNodeTestNameLocalName = "";
                                    }
                                    else
                                    {
                                        TElXPathNode.DestroyNode(oRes);
                                        oRes = null;
                                        return oRes;
                                    }
                                }
                                else if (sNodeName == "processing-instruction")
                                {
                                    // With an argument, only processing-instruction is accepted.
                                    // The opening parenthesis is dropped first so GetLiteral
                                    // starts at the argument, which must be a non-empty literal
                                    // with only ")" left after it. For
                                    // processing-instruction('x'), x is stored in the prefix
                                    // field.
                                    sStepRemainder = __Global.XElCopy(sStepRemainder, 1, __Global.ElLength(sStepRemainder) - 1);
                                    if (TElXPathNode.GetLiteral(sStepRemainder, ref sStepRemainder, ref sPrefix) && __Global.ElLength(sPrefix) > 0 && sStepRemainder == ")")
                                    {
                                        (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsProcessingSemicolon;
                                        (oRes as TElStepNode).m_sNodeTestNamePrefix = sPrefix;
                                        (oRes as TElStepNode).m_sNodeTestNameLocalName = "";
                                    }
                                    else
                                    {
                                        TElXPathNode.DestroyNode(oRes);
                                        oRes = null;
                                        return oRes;
                                    }
                                }
                                else
                                {
                                    TElXPathNode.DestroyNode(oRes);
                                    oRes = null;
                                    return oRes;
                                }
                            }
                        }
                        else if (sStepRemainder[0] == ':')
                        {
                            // ":*" keeps the name as the prefix and matches any local name in that
                            // namespace.
                            if (sStepRemainder == ":*")
                            {
                                (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsName;
                                (oRes as TElStepNode).m_sNodeTestNamePrefix = sNodeName;
                                (oRes as TElStepNode).m_sNodeTestNameLocalName = "*";
                            }
                            else
                            {
                                // For "p:x", the text after the colon is read as a second NCName.
                                // sPrefix here receives that local part, "x", while sNodeName "p"
                                // becomes the prefix. An empty local part rejects the step.
                                sPrefix = TElXPathNode.GetNCName(__Global.XElCopy(sStepRemainder, 1, __Global.ElLength(sStepRemainder) - 1), ref sStepRemainder);
                                if (__Global.ElLength(sPrefix) > 0)
                                {
                                    (oRes as TElStepNode).m_nNodeTestType = (short)TXPathNodeTestType.tsName;
                                    (oRes as TElStepNode).m_sNodeTestNamePrefix = sNodeName;
                                    (oRes as TElStepNode).m_sNodeTestNameLocalName = sPrefix;
                                }
                                else
                                {
                                    TElXPathNode.DestroyNode(oRes);
                                    oRes = null;
                                    return oRes;
                                }
                            }
                        }
                        else
                        {
                            TElXPathNode.DestroyNode(oRes);
                            oRes = null;
                            return oRes;
                        }
                    }

                    // The text split off at the first '[' is parsed as predicates, and a failure
                    // there discards the whole step.
                    if (__Global.ElLength(sQueryStep) > 0)
                    {
                        TElXPathNode oPredExprNode = TElPredicateNode.CreateNode(sQueryStep, XPath);
                        if (oPredExprNode == null)
                        {
                            TElXPathNode.DestroyNode(oRes);
                            oRes = null;
                            return oRes;
                        }

                        oRes.m_listChields.Add(oPredExprNode);
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref sQueryStep);
                SBUtils.__Global.ReleaseString(ref sAxisName);
                SBUtils.__Global.ReleaseString(ref sStepRemainder);
                SBUtils.__Global.ReleaseString(ref sNodeTest);
                SBUtils.__Global.ReleaseString(ref sNodeName);
                SBUtils.__Global.ReleaseString(ref sPrefix);
            }

            return oRes;
        }

        /// <summary>
        /// Handles each context node separately. Its axis nodes are collected into oAxisList,
        /// filtered by the node test, passed through the predicate and appended to oRes, and then
        /// oAxisList is emptied for the next node. The predicate therefore sees one context node's
        /// axis nodes at a time, never the combined result. A node reached from two context nodes
        /// is appended twice, since no repeats are removed here.
        /// </summary>
        public System.Collections.ArrayList GetResList(System.Collections.ArrayList List)
        {
            System.Collections.ArrayList oRes = new System.Collections.ArrayList();
            System.Collections.ArrayList oAxisList = new System.Collections.ArrayList();
            System.Collections.ArrayList oPredRes = null;
            object value;
            int i;
            try
            {
                int nListCount = List.Count - 1;
                for (int nListInd = 0; nListInd <= nListCount; nListInd++)
                {
                    SBXMLCore.TElXMLDOMNode oNode = List[nListInd] as SBXMLCore.TElXMLDOMNode;
                    switch (m_nAxis)
                    {
                        case (int)TXPathAxis.axAncestor:
                            {
                                axis_ancestor(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axAncestorOrSelf:
                            {
                                axis_ancestor_or_self(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axAttribute:
                            {
                                axis_attribute(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axChild:
                            {
                                axis_child(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axDescendant:
                            {
                                axis_descendant(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axDescendantOrSelf:
                            {
                                axis_descendant_or_self(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axFollowing:
                            {
                                axis_following(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axFollowingSibling:
                            {
                                axis_following_sibling(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axNamespace:
                            {
                                axis_namespace(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axParent:
                            {
                                axis_parent(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axPreceding:
                            {
                                axis_preceding(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axPrecedingSibling:
                            {
                                axis_preceding_sibling(oNode, oAxisList);
                                break;
                            }

                        case (int)TXPathAxis.axSelf:
                            {
                                axis_self(oNode, oAxisList);
                                break;
                            }

                        // An axis value that matches no case stops the loop at once and returns
                        // the nodes gathered from earlier context nodes.
                        default:
                            {
                                return oRes;
                            }
                    }

                    switch (m_nNodeTestType)
                    {
                        case (int)TXPathNodeTestType.tsName:
                            {
                                // A name test takes one of three paths: a prefix with "*", a
                                // prefix with a local name, or a plain local name. A bare "*"
                                // skips all name checks and only filters by node type.
                                if (__Global.ElLength(m_sNodeTestNamePrefix) != 0 || m_sNodeTestNameLocalName != "*")
                                {
                                    if (__Global.ElLength(m_sNodeTestNamePrefix) != 0)
                                    {
                                        if (m_sNodeTestNameLocalName == "*")
                                        {
                                            // Each removal loop advances i only when the node is
                                            // kept, because RemoveAt shifts the following nodes
                                            // down into position i.
                                            i = 0;
                                            while (true)
                                            {
                                                if (i >= oAxisList.Count)
                                                    break;
                                                // A node stays only when its NamespaceURI equals the
                                                // URI that m_XPath.FindNamespace returns for the
                                                // step's prefix. The lookup is repeated for every
                                                // node.
                                                if ((oAxisList[i] as SBXMLCore.TElXMLDOMNode).NamespaceURI != m_XPath.FindNamespace(m_sNodeTestNamePrefix))
                                                    oAxisList.RemoveAt(i);
                                                else
                                                    i += 1;
                                            }

                                            // "prefix:*" also keeps only element nodes, except on
                                            // the attribute or namespace axis. An
                                            // explicit name needs no type filter because the local
                                            // name already has to match.
                                            if (m_nAxis != (int)TXPathAxis.axAttribute && m_nAxis != (int)TXPathAxis.axNamespace)
                                                ProcessType(ElementNodeType, oAxisList);
                                        }
                                        else
                                        {
                                            i = 0;
                                            while (true)
                                            {
                                                if (i >= oAxisList.Count)
                                                    break;
                                                // Both the namespace URI and the local name must
                                                // match, so "p:x" keeps a node named x only in the
                                                // namespace that p resolves to.
                                                if ((oAxisList[i] as SBXMLCore.TElXMLDOMNode).NamespaceURI != m_XPath.FindNamespace(m_sNodeTestNamePrefix) || (oAxisList[i] as SBXMLCore.TElXMLDOMNode).LocalName != m_sNodeTestNameLocalName)
                                                    oAxisList.RemoveAt(i);
                                                else
                                                    i += 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        i = 0;
                                        while (true)
                                        {
                                            if (i >= oAxisList.Count)
                                                break;
                                            // An unprefixed name is checked against the namespace
                                            // that FindNamespace returns for the empty prefix, as
                                            // well as against the local name.
                                            if ((oAxisList[i] as SBXMLCore.TElXMLDOMNode).NamespaceURI != m_XPath.FindNamespace("") || (oAxisList[i] as SBXMLCore.TElXMLDOMNode).LocalName != m_sNodeTestNameLocalName)
                                                oAxisList.RemoveAt(i);
                                            else
                                                i += 1;
                                        }
                                    }
                                }
                                else if (m_sNodeTestNameLocalName == "*")
                                {
                                    // The same element-only rule as for "prefix:*" applies here.
                                    // On the attribute and namespace axes, every node gathered is
                                    // kept.
                                    if (m_nAxis != (int)TXPathAxis.axAttribute && m_nAxis != (int)TXPathAxis.axNamespace)
                                        ProcessType(ElementNodeType, oAxisList);
                                }

                                break;
                            }

                        case (int)TXPathNodeTestType.tsComment:
                            {
                                // The comment(), text() and processing-instruction() tests filter
                                // only by node type, through ProcessType.
                                ProcessType(CommentNodeType, oAxisList);
                                break;
                            }

                        case (int)TXPathNodeTestType.tsText:
                            {
                                ProcessType(TextNodeType, oAxisList);
                                break;
                            }

                        case (int)TXPathNodeTestType.tsProcessingSemicolon:
                            {
                                ProcessType(ProcessingInstructionNodeType, oAxisList);
                                break;
                            }

                        // node() keeps every node the axis produced.
                        case (int)TXPathNodeTestType.tsNode:
                            {
                                break;
                            }
                    }

                    // An axis list that the test has left empty adds nothing and skips the
                    // predicate.
                    if (oAxisList.Count > 0)
                    {
                        if (m_listChields.Count > 0)
                        {
                            // Only the first child is used as the predicate node. oAxisList is
                            // cleared straight after, before the result is checked, so it is empty
                            // for the next context node on every path.
                            oPredRes = (m_listChields[0] as TElPredicateNode).GetResList(oAxisList);
                            oAxisList.Clear();
                            // A null from the predicate frees the nodes gathered so far and makes
                            // the whole step return null.
                            if (oPredRes == null)
                            {
                                value = oRes;
                                SBUtils.__Global.FreeAndNil(ref value);
                                oRes = value as System.Collections.ArrayList;
                                return oRes;
                            }

                            for (i = 0; i <= oPredRes.Count - 1; i++)
                                oRes.Add(oPredRes[i]);
                            value = oPredRes;
                            SBUtils.__Global.FreeAndNil(ref value);
                            oPredRes = value as System.Collections.ArrayList;
                        }
                        else
                        {
                            for (i = 0; i <= oAxisList.Count - 1; i++)
                                oRes.Add(oAxisList[i]);
                            oAxisList.Clear();
                        }
                    }
                }
            }
            finally
            {
                // oAxisList is freed on every exit, including the early returns inside the loop.
                value = oAxisList;
                SBUtils.__Global.FreeAndNil(ref value);
                oAxisList = value as System.Collections.ArrayList;
            }

            return oRes;
        }
    }
}
