/*
 * Parses and evaluates the top-level union of path expressions joined by '|'. CreateNode splits
 * the query at each '|' outside quotes, parentheses and square brackets, and builds a
 * TElPathExprNode for each part. With a single part, that node is returned directly, so a
 * TElUnionExprNode is created only when at least one '|' split the text. GetResList evaluates
 * every part on the same input list, merges the results, sorts them with TNodesSortFunc and drops
 * repeated nodes.
 */
using System;

namespace SBXMLPath
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElUnionExprNode : TElXPathNode
    {
        public TElUnionExprNode(TElXPath XPath) : base(XPath)
        {
            m_iNodeType = (short)TXPathNodeType.xntUnionExpr;
        }

        public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
        {
            TElXPathNode oRes = null;
            int nQuote1 = -1;
            int nQuote2 = -1;
            int nBrace = 0;
            int nRectBrace = 0;
            int nCurntChPos = 0;
            int nLength = 0;
            char nCurChar = '\0';
            TElXPathNode oNode = null;

            sQuery = CutSpaceHead(CutSpaceTail(sQuery));
            nLength = __Global.ElLength(sQuery) - 1;
            // Quote tracking works as in the relative-path parser: while a quote is open,
            // characters are skipped until the same quote closes it, so a '|' inside a string
            // literal never splits. The depth counters track '(' and '['.
            for (int i = 0; i <= nLength; i++)
            {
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

                nCurChar = sQuery[i];
                switch (nCurChar)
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

                    case '|':
                        {
                            if (i == __Global.ElLength(sQuery))
                                return null;
                            if (nBrace == 0 && nRectBrace == 0)
                            {
                                // Each part runs from the previous split point up to this '|' and
                                // is trimmed before parsing. For "a | b[x|y]", the first '|' gives
                                // "a", while the one inside the brackets is skipped. A part that
                                // fails to parse destroys the union built so far and returns null.
                                oNode = TElPathExprNode.CreateNode(CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, nCurntChPos, i - nCurntChPos))), XPath);
                                if (oNode != null)
                                {
                                    if (oRes == null)
                                        oRes = new TElUnionExprNode(XPath);
                                    oRes.m_listChields.Add(oNode);
                                    nCurntChPos = i + 1;
                                }
                                else
                                {
                                    TElXPathNode.DestroyNode(oRes);
                                    oRes = null;
                                    return oRes;
                                }
                            }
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
                }
            }

            // process last node
            if (__Global.ElLength(CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, nCurntChPos, __Global.ElLength(sQuery) - (nCurntChPos - 0))))) == 0)
            {
                // An empty or blank last part, as in "a|", makes the whole union null.
                TElXPathNode.DestroyNode(oRes);
                oRes = null;
                return oRes;
            }

            oNode = TElPathExprNode.CreateNode(CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, nCurntChPos, __Global.ElLength(sQuery) - (nCurntChPos - 0)))), XPath);
            // If no split happened, oRes is still null and the single path expression is returned
            // as is, or null if it failed.
            if (oRes != null)
            {
                if (oNode != null)
                {
                    oRes.m_listChields.Add(oNode);
                }
                else
                {
                    TElXPathNode.DestroyNode(oRes);
                    oRes = null;
                }
            }
            else
                oRes = oNode;
            return oRes;
        }

        /// <summary>
        /// Each child gets the same input List, which is not freed here. Each child's result is
        /// copied into oRes and then freed. A null result from any child frees oRes and makes the
        /// whole union null.
        /// </summary>
        public System.Collections.ArrayList GetResList(System.Collections.ArrayList List)
        {
            System.Collections.ArrayList oRes = new System.Collections.ArrayList();
            System.Collections.ArrayList oExprRes = null;
            int i = 0, j = 0;
            object value;
            for (i = 0; i <= m_listChields.Count - 1; i++)
            {
                oExprRes = (m_listChields[i] as TElXPathNode).GetResultList(List);
                if (oExprRes == null)
                {
                    value = oRes;
                    SBUtils.__Global.FreeAndNil(ref value);
                    oRes = value as System.Collections.ArrayList;
                    return oRes;
                }

                for (j = 0; j <= oExprRes.Count - 1; j++)
                    oRes.Add(oExprRes[j]);

                value = oExprRes;
                SBUtils.__Global.FreeAndNil(ref value);
                oExprRes = value as System.Collections.ArrayList;
            }

            // Sorting with TNodesSortFunc is what lets the loop below drop repeats. That loop
            // compares each node by reference with the one last kept and removes it when they are
            // the same object, so only adjacent repeats go. A sorted list A, A, B becomes A, B.
            TNodesSortFunc oCompFunc = new TNodesSortFunc();
            oRes.Sort(oCompFunc);
            object oLastNode = null;
            i = 0;
            while (i < oRes.Count)
            {
                if (oRes[i] == oLastNode)
                    oRes.RemoveAt(i);
                else
                {
                    oLastNode = oRes[i];
                    i += 1;
                }
            }

            return oRes;
        }
    }
}
