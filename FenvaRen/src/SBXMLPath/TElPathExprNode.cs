/*
 * Parses and evaluates a path expression, which is either a plain location path or a filter
 * expression optionally followed by a relative path. CreateNode tries the location-path parser
 * first and falls back to TElFilterExprNode, which also hands back the text it did not consume. A
 * leftover that starts with a slash becomes a TElRelativeLocationPathNode, stored as the second
 * child after the filter. GetResList then runs the filter and the relative path for each input
 * node and concatenates the results.
 */
using System.Collections.Generic;

namespace SBXMLPath
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPathExprNode : TElXPathNode
    {
        public TElPathExprNode(TElXPath XPath) : base(XPath)
        {
            m_iNodeType = (short)TXPathNodeType.xntPathExpr;
        }

        /// <summary>
        /// Returns the location-path node directly when the query parses as one. Otherwise, a
        /// filter with no leftover text is returned on its own rather than wrapped. A leftover that
        /// does not start with '/', or is just "/", gives null.
        /// </summary>
        public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
        {
            string sTail = null;
            TElXPathNode oRes = TElLocationPathNode.CreateNode(sQuery, XPath);
            if (oRes == null)
            {
                sTail = SBXMLDefs.__Global.EmptyXMLString;
                TElXPathNode oFilterNode = TElFilterExprNode.CreateNode(sQuery, ref sTail, XPath);
                if (oFilterNode != null)
                {
                    if (__Global.ElLength(sTail) == 0)
                    {
                        oRes = oFilterNode;
                    }
                    else
                    {
                        if (sTail[0] != '/' || __Global.ElLength(sTail) == 1)
                        {
                            oRes = null;
                        }
                        else
                        {
                            // Indexing sTail[1] assumes the tail is longer than one character. A
                            // tail of exactly "/" is rejected above.
                            if (sTail[1] == '/')
                                sTail = __Global.XElCopy(sTail, 1, __Global.ElLength(sTail) - 1);
                            else
                            {
                                // After a function call or any other filter, a single '/' is
                                // simply stripped, so "$x/a" becomes "a", the children of the
                                // filter's nodes. ("$x//a" keeps its second '/', which the
                                // relative path reads as descendant-or-self::node().)
                                sTail = __Global.XElCopy(sTail, 1, __Global.ElLength(sTail) - 1);
                            }

                            oRes = new TElPathExprNode(XPath);
                            oRes.m_listChields.Add(oFilterNode);
                            // The node then has exactly two children, the filter first and the
                            // relative path second, which is the layout GetResList reads through
                            // m_listChields[0] and [1]. A bad path after the slash discards the
                            // whole expression.
                            TElXPathNode oRelLocPathNode = TElRelativeLocationPathNode.CreateNode(sTail, XPath);
                            if (oRelLocPathNode == null)
                            {
                                TElXPathNode.DestroyNode(oRes);
                                oRes = null;
                            }
                            else
                                oRes.m_listChields.Add(oRelLocPathNode);
                        }
                    }
                }
            }

            SBUtils.__Global.ReleaseString(ref sTail);
            return oRes;
        }

        /// <summary>
        /// Each input node is evaluated on its own: the filter gets a one-element list, and the
        /// relative path starts from that filter's nodes. For inputs A and B, the result is A's
        /// path nodes followed by B's, with no sorting or removal of repeats here.
        /// </summary>
        public System.Collections.ArrayList GetResList(System.Collections.ArrayList List)
        {
            System.Collections.ArrayList oRes = new System.Collections.ArrayList();
            int nListInd = 0;
            while (nListInd <= List.Count - 1)
            {
                System.Collections.ArrayList oValList = new System.Collections.ArrayList();
                oValList.Add(List[nListInd]);
                System.Collections.ArrayList oFilterList = (this.m_listChields[0] as TElXPathNode).GetResultList(oValList);
                {
                    object value = oValList;
                    SBUtils.__Global.FreeAndNil(ref value);
                    oValList = value as System.Collections.ArrayList;
                }

                // A null from the filter frees what was gathered so far and makes the whole result
                // null; a null from the relative path below does the same.
                if (oFilterList == null)
                {
                    object value = oRes;
                    SBUtils.__Global.FreeAndNil(ref value);
                    oRes = value as System.Collections.ArrayList;
                    return oRes;
                }

                // When the filter yields no nodes for this input, the relative path is not run and
                // nothing is added.
                if (oFilterList.Count > 0)
                {
                    System.Collections.ArrayList oRelPathList = (this.m_listChields[1] as TElXPathNode).GetResultList(oFilterList);
                    {
                        object value = oFilterList;
                        SBUtils.__Global.FreeAndNil(ref value);
                        oFilterList = value as System.Collections.ArrayList;
                    }

                    if (oRelPathList == null)
                    {
                        object value = oRes;
                        SBUtils.__Global.FreeAndNil(ref value);
                        oRes = value as System.Collections.ArrayList;
                        return oRes;
                    }

                    for (int i = 0, loopTo = oRelPathList.Count - 1; i <= loopTo; i++)
                        oRes.Add(oRelPathList[i]);
                    {
                        object value = oRelPathList;
                        SBUtils.__Global.FreeAndNil(ref value);
                        oRelPathList = value as System.Collections.ArrayList;
                    }
                }
                else
                {
                    for (int i = 0, loopTo1 = oFilterList.Count - 1; i <= loopTo1; i++)
                        oRes.Add(oFilterList[i]);
                    {
                        object value = oFilterList;
                        SBUtils.__Global.FreeAndNil(ref value);
                        oFilterList = value as System.Collections.ArrayList;
                    }
                }

                nListInd += 1;
            }

            return oRes;
        }
    }
}
