/*
 * Builds and evaluates the location-path part of a parsed XPath query tree.
 * TElLocationPathNode.CreateNode trims the query, then sends text starting with '/' to
 * TElAbsoluteLocationPathNode and anything else to TElRelativeLocationPathNode. Both end up
 * holding one TElStepNode child per step. At evaluation, each step's GetResList takes the previous
 * step's node list and returns the next one, and intermediate lists are freed as they are
 * replaced. The absolute form starts from the root reached from the first input node, and the
 * relative form starts from the caller's list. A null from any step makes the whole path null.
 */
using System;
using System.Collections.Generic;

namespace SBXMLPath
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElLocationPathNode : TElXPathNode
    {
        /// <summary>
        /// Returns null for a query that is empty or all spaces. Only the first character picks the
        /// kind of path, so "/a" and "//a" both go to the absolute parser.
        /// </summary>
        public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
        {
            sQuery = CutSpaceTail(CutSpaceHead(sQuery));
            TElXPathNode oRes = null;
            if (__Global.ElLength(sQuery) == 0)
            {
                return oRes;
            }

            if (sQuery[0] == '/')
                oRes = TElAbsoluteLocationPathNode.CreateNode(sQuery, XPath);
            else
                oRes = TElRelativeLocationPathNode.CreateNode(sQuery, XPath);
            return oRes;
        }

        public TElLocationPathNode(TElXPath XPath) : base(XPath)
        {
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElAbsoluteLocationPathNode : TElXPathNode
    {
        public TElAbsoluteLocationPathNode(TElXPath XPath) : base(XPath)
        {
            m_iNodeType = (Int16)TXPathNodeType.xntAbsoluteLocationPath;
        }

        /// <summary>
        /// Rewrites the absolute query as a relative one and reuses the relative parser. A leading
        /// "//" becomes descendant-or-self::node() followed by the text from the second slash on,
        /// so "//a" turns into "descendant-or-self::node()/a". A single leading "/" is dropped, so
        /// "/a/b" turns into "a/b". A lone "/" leaves nothing and is read as ".", which selects the
        /// root itself.
        /// </summary>
        public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
        {
            sQuery = CutSpaceHead(sQuery);
            TElXPathNode oRes = null;
            if (__Global.ElLength(sQuery) > 1 && sQuery[1] == '/')
                sQuery = "descendant-or-self::node()" + __Global.XElCopy(sQuery, 1, __Global.ElLength(sQuery) - 1);
            else
                sQuery = __Global.XElCopy(sQuery, 1, __Global.ElLength(sQuery) - 1);
            if (sQuery == "")
                sQuery = ".";
            TElXPathNode oRelLocPathNode = TElRelativeLocationPathNode.CreateNode(sQuery, XPath);
            if (oRelLocPathNode != null)
            {
                // The parsed steps are moved into a new absolute node. The temporary node's list
                // is cleared before DestroyNode, so the moved steps are no longer listed under the
                // discarded node.
                oRes = new TElAbsoluteLocationPathNode(XPath);
                for (int i = 0, loopTo = oRelLocPathNode.m_listChields.Count - 1; i <= loopTo; i++)
                    oRes.m_listChields.Add(oRelLocPathNode.m_listChields[i]);
                oRelLocPathNode.m_listChields.Clear();
                TElXPathNode.DestroyNode(oRelLocPathNode);
            }

            return oRes;
        }

        /// <summary>
        /// Returns null for an empty input list. Only List[0] is used: the root is found by walking
        /// ParentNode up from it, so the first step always starts from a one-element list holding
        /// that root, however many nodes were passed.
        /// </summary>
        public System.Collections.ArrayList GetResList(System.Collections.ArrayList List)
        {
            System.Collections.ArrayList oTmpRes = null;
            if (List.Count == 0)
                return oTmpRes;
            System.Collections.ArrayList oTmpList = new System.Collections.ArrayList();
            SBXMLCore.TElXMLDOMNode oCurNode = List[0] as SBXMLCore.TElXMLDOMNode;
            while (oCurNode.ParentNode != null)
                oCurNode = oCurNode.ParentNode;
            oTmpList.Add(oCurNode);
            oTmpRes = null;
            System.Collections.ArrayList oRes = oTmpList;
            int i = 0;
            while (true)
            {
                if (i > m_listChields.Count - 1)
                    break;
                // Every list handed to a step is freed once the step returns, including the
                // root-only list built above. The caller's List is never passed to a step and is
                // left alone.
                System.Collections.ArrayList oStepResList = oRes;
                oRes = (m_listChields[i] as TElStepNode).GetResList(oStepResList);
                {
                    object value = oStepResList;
                    SBUtils.__Global.FreeAndNil(ref value);
                    oStepResList = value as System.Collections.ArrayList;
                }

                // A step that returns null ends the evaluation, and because oTmpRes is still null
                // here, the caller gets null.
                if (oRes == null)
                    return oTmpRes;
                i += 1;
            }

            return oRes;
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElRelativeLocationPathNode : TElXPathNode
    {
        public TElRelativeLocationPathNode(TElXPath XPath) : base(XPath)
        {
            m_iNodeType = (Int16)TXPathNodeType.xntRelativeLocationPath;
        }

        /// <summary>
        /// Splits the query at each '/' outside quotes, parentheses and square brackets, and makes
        /// one TElStepNode per piece. For "a[b/c]/d" the '/' inside the brackets is skipped, giving
        /// the steps "a[b/c]" and "d". An empty piece between two slashes, as in "a//b", is still
        /// passed on, and TElStepNode reads it as descendant-or-self::node().
        /// </summary>
        public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
        {
            int nQuote1 = -1;
            int nQuote2 = -1;
            int nRectBrace = 0;
            int nBrace = 0;
            int nCurntChPos = 0;
            int i = 0;
            sQuery = CutSpaceTail(sQuery);
            TElXPathNode oRes = new TElRelativeLocationPathNode(XPath);
            for (i = 0; i <= __Global.ElLength(sQuery) - 1; i++)
            {
                // Inside a quoted literal, each character is skipped until the matching quote, so
                // a '/', '[' or '(' inside a string never counts. Only whether the field is -1
                // matters, not the position stored in it.
                if (nQuote1 != -1)
                {
                    if (sQuery[i] == '\'')
                        nQuote1 = -1;
                    continue;
                }

                if (nQuote2 != -1)
                {
                    if (sQuery[i] == '"')
                        nQuote2 = -1;
                    continue;
                }

                switch (sQuery[i])
                {
                    case '\'':
                        {
                            nQuote1 = i;
                            break;
                        }

                    case '"':
                        {
                            nQuote2 = i;
                            break;
                        }

                    case '[':
                        {
                            nRectBrace = nRectBrace + 1;
                            break;
                        }

                    case ']':
                        {
                            nRectBrace = nRectBrace - 1;
                            break;
                        }

                    case '(':
                        {
                            nBrace = nBrace + 1;
                            break;
                        }

                    case ')':
                        {
                            nBrace = nBrace - 1;
                            break;
                        }

                    case '/':
                        {
                            if (i == __Global.ElLength(sQuery))
                            {
                                object value = oRes;
                                SBUtils.__Global.FreeAndNil(ref value);
                                oRes = value as TElXPathNode;
                                return oRes;
                            }

                            if (nBrace == 0 && nRectBrace == 0)
                            {
                                // The piece runs from just after the previous split point up to,
                                // but not including, this slash.
                                string sStepNode = __Global.XElCopy(sQuery, nCurntChPos, i - nCurntChPos);
                                TElXPathNode oStepNode = TElStepNode.CreateNode(sStepNode, XPath);
                                // One unreadable step makes the whole path unreadable, so the
                                // partly built node is destroyed and null is returned.
                                if (oStepNode == null)
                                {
                                    TElXPathNode.DestroyNode(oRes);
                                    oRes = null;
                                    return oRes;
                                }

                                oRes.m_listChields.Add(oStepNode);
                                nCurntChPos = i + 1;
                            }

                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }

            // process last node
            string sLastStepNode = __Global.XElCopy(sQuery, nCurntChPos, i - nCurntChPos);
            // After the loop, i equals the query length, so the piece above is everything after
            // the last split slash. An empty last piece, such as the one a trailing slash in "a/"
            // leaves, fails the whole path.
            TElXPathNode oLastStepNode = null;
            if (__Global.ElLength(sLastStepNode) > 0)
                oLastStepNode = TElStepNode.CreateNode(sLastStepNode, XPath);
            else
                oLastStepNode = null;
            if (oLastStepNode == null)
            {
                TElXPathNode.DestroyNode(oRes);
                oRes = null;
                return oRes;
            }

            oRes.m_listChields.Add(oLastStepNode);
            SBUtils.__Global.ReleaseString(ref sLastStepNode);
            return oRes;
        }

        /// <summary>
        /// Feeds the caller's List to the first step and each step's result to the next.
        /// Intermediate lists are freed after use, but List is not, because it belongs to the
        /// caller. A step returning null makes the whole result null, and with no steps List itself
        /// is returned.
        /// </summary>
        public System.Collections.ArrayList GetResList(System.Collections.ArrayList List)
        {
            System.Collections.ArrayList oRes = null;
            System.Collections.ArrayList oExtList = List;
            for (int i = 0, loopTo = m_listChields.Count - 1; i <= loopTo; i++)
            {
                System.Collections.ArrayList oPrevStepList = oExtList;
                oExtList = (m_listChields[i] as TElStepNode).GetResList(oPrevStepList);
                if (oPrevStepList != List)
                {
                    {
                        object value = oPrevStepList;
                        SBUtils.__Global.FreeAndNil(ref value);
                        oPrevStepList = value as System.Collections.ArrayList;
                    }
                }

                if (oExtList == null)
                    return oRes;
            }

            return oExtList;
        }
    }
}
