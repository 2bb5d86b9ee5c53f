/*
 * Builds and evaluates the parts of an XPath tree that handle bracketed predicates and the boolean
 * "or" and "and" operators. Parsing is a chain of static CreateNode calls: the predicate builder
 * cuts the query into top-level "[...]" groups and hands each body to the or-builder. The
 * or-builder splits on top-level "or" and passes each piece to the and-builder, which splits on
 * "and" and hands its pieces to the equality builder. In every builder here, a piece that fails to
 * parse destroys the partial node and makes the call return null. At evaluation time, GetResList
 * filters a node list through each predicate group in turn, and GetResBoolean folds child results
 * into one TElBoolean whose NaN flag marks an undecidable result.
 */
using System;
using System.Collections;
using SBXMLDefs;
using SBXMLCore;
using SBUtils;

namespace SBXMLPath
{
		/// <summary>
		/// Implementation of TElPredicateNode class.
		/// </summary>
		#region class TElPredicateNode
		[System.Runtime.InteropServices.ComVisible(true)]
		public class TElPredicateNode : TElXPathNode
		{
			#region properties
			#endregion

			#region constructors/destructors
				public TElPredicateNode(TElXPath XPath) : base (XPath)
				{
					// The type tag set here is what the evaluators' switch statements dispatch on,
					// so each subclass must set its own.
					m_iNodeType	=	(short)(XPathNodeType.ntPredicate);
				}
			#endregion

			#region methods
				#region public
					/// <summary>
					/// Returns a predicate node whose children are the parsed bodies of consecutive
					/// top-level bracket groups. It returns null if the text is not one or more
					/// whole groups, or if any body fails to parse.
					/// </summary>
					public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
					{
						String	sTmpStr		=	null;
						TElXPathNode	Result	=	null;
						TElXPathNode r;
						// A query shorter than two characters, or one that does not begin with
						// '[', is not a predicate and yields null.
						if (((__Global.ElLength(sQuery)) < 2) || (sQuery[0] != '['))
						{
							return Result;
						}
						// iQuotes1 and iQuotes2 hold the index of an open single or double quote,
						// or -1 when outside it; while either is set, brackets are not counted.
						Int32	iQuotes1	=	-1;
						Int32	iQuotes2	=	-1;
						Int32	iSkip	=	0;
						Int32	iTmpInd		=	0;
						// iSkip is the current bracket depth, and iTmpInd marks where the current
						// top-level group starts, which is the index of its opening '['.
						Int32	iEnd		=	__Global.ElLength(sQuery) - 1;
						Int32	iInd		=	0;
						if (iInd <= iEnd)
						{
							// iEnd becomes one past the last index, so the do-while, which tests
							// only after incrementing, visits every character once.
							iEnd++;
							do
							{
								// Inside a quoted literal, only the matching closing quote is
								// looked for, so "[@a=']']" keeps its depth of 1 across the quoted
								// bracket.
								if (iQuotes1 != -1)
								{
									if ((sQuery[iInd] == '\''))
									{
										iQuotes1	=	-1;
									}
								}
								else
									if (iQuotes2 != -1)
									{
										if ((sQuery[iInd] == '\"'))
										{
											iQuotes2	=	-1;
										}
									}
									else
										switch (sQuery[iInd])
										{
											case '\'':
												iQuotes1	=	iInd;
												break;
											case '\"':
												iQuotes2	=	iInd;
												break;
											case '[':
												iSkip++;
												break;
											case ']':
											{
												iSkip--;
												// Depth back to zero means a top-level group has
												// just closed.
												if ((iSkip == 0))
												{
													// The body taken is the text strictly between the
													// '[' at iTmpInd and the ']' at iInd, trimmed at
													// both ends. For "[a][b]" the first close is at
													// index 2, which gives "a"; the next group then
													// starts at index 3.
													sTmpStr		=	TElXPathNode.CutSpaceTail(TElXPathNode.CutSpaceHead((__Global.XElCopy(sQuery, (iTmpInd + 1), ((iInd - 1) - iTmpInd)))));
													TElXPathNode OrExprNode;
													OrExprNode	=	TElOrExprNode.CreateNode(sTmpStr, XPath);
													if (OrExprNode == null)
													{
														// One bad group voids the whole predicate, so the
														// groups already parsed are destroyed with it.
														TElXPathNode.DestroyNode(Result);
														Result		=	null;
														return Result;
													}
													if (Result == null)
													{
														// The predicate node is created only once the first
														// group has parsed.
														Result	=	new TElPredicateNode(XPath);
													}
													Result.m_listChields.Add(OrExprNode);
													// iTmpInd moves to the character just after the
													// closing bracket, where the next group's '[' must
													// begin.
													iTmpInd		=	iInd + 1;
												}
											}
											break;
										}
								iInd++;
							}
							while (!(iInd == iEnd));
						}
						// The last group must close exactly at the end of the text. "[a]x" leaves
						// iTmpInd at 3 against a length of 4, so the result is discarded and null
						// is returned.
						if (iTmpInd != (__Global.ElLength(sQuery)))
						{
							TElXPathNode.DestroyNode(Result);
							Result		=	null;
						}
						r = Result;
						SBUtils.__Global.ReleaseString(ref sTmpStr);
						return r;
					}

					/// <summary>
					/// Filters List in stages, one per child: the nodes kept by child k are the
					/// input to child k+1. For "[a][2]", the first stage keeps the nodes with an
					/// "a" child, and the second stage keeps the second of those. With no children,
					/// List itself is returned.
					/// </summary>
					public ArrayList GetResList(ArrayList List)
					{
						int iResType=0;
						TElString Str	=	null;
						TElNumber Num	=	null;
						TElBoolean Bool	=	null;
						ArrayList LocalResList	=	null;
						ArrayList TmpList		=	List;
						Int32	iInd	=	0;
						int iChildEnd = m_listChields.Count - 1;
						if (iInd <= iChildEnd)
						{
							iChildEnd++;
							do
							{
								// SrcList is the stage input. TmpList is replaced by a fresh
								// output list, and the caller's List is never passed to
								// FreeAndNil.
								ArrayList SrcList = TmpList;
								if ((TmpList != List))
								{
									object tempRefParam = TmpList;
									SBUtils.__Global.FreeAndNil(ref tempRefParam);
									TmpList		=	(ArrayList)(tempRefParam);
								}
								TmpList		=	new ArrayList();
								Int32	iLInd	=	0;
								Int32 iSrcEnd = SrcList.Count - 1;
								if (iLInd <= iSrcEnd)
								{
									iSrcEnd++;
									do
									{
										// Each source node is tested against the current child
										// alone, according to the child's type tag.
										switch (((m_listChields[iInd] as TElXPathNode).m_iNodeType))
										{
											// For path-like children, the path is run from a
											// one-node context list, and the node is kept when the
											// path finds at least one node.
											case (short)(XPathNodeType.ntLocationPath):
											case (short)(XPathNodeType.ntRelPath):
											case (short)(XPathNodeType.ntSelectStatement):
											case (short)(XPathNodeType.ntUnionExpr):
											case (short)(XPathNodeType.ntPathExpr):
											{
												ArrayList TmpLst	=	new ArrayList();
												TmpLst.Add(SrcList[iLInd]);
												ArrayList TmpRes	=	(m_listChields[iInd] as TElXPathNode).GetResultList(TmpLst);
												if (TmpRes != null)
												{
													if ((TmpRes.Count > 0))
													{
														TmpList.Add(SrcList[iLInd]);
													}
												}
												object tempRefParam = TmpRes;
												SBUtils.__Global.FreeAndNil(ref tempRefParam);
												TmpRes		=	(ArrayList)(tempRefParam);
												object tempRefParam4 = TmpLst;
												SBUtils.__Global.FreeAndNil(ref tempRefParam4);
												TmpLst		=	(ArrayList)(tempRefParam4);
											}
											break;
											// Function calls and variables report their kind
											// through iResType: 0 is a node list, 1 a boolean, 2 a
											// number and 3 a string, and each branch below reads
											// the matching out parameter.
											case (short)(XPathNodeType.ntVariableReference):
											case (short)(XPathNodeType.ntFunctionCall):
											{
												if (((m_listChields[iInd] as TElXPathNode).m_iNodeType) == (short)(XPathNodeType.ntFunctionCall))
												{
													(m_listChields[iInd] as TElFunctionCallNode).GetResult((SrcList[iLInd] as TElXMLDOMNode), SrcList, ref iResType , ref LocalResList , ref Bool , ref Num , ref Str );
												}
												else
												{
													(m_listChields[iInd] as TElVariableReferenceNode).GetResult((SrcList[iLInd] as TElXMLDOMNode), SrcList, ref iResType , ref LocalResList , ref Bool , ref Num , ref Str );
												}
												// A node-list result keeps the node when it is
												// non-empty, and the list is freed afterwards.
												if (iResType == 0)
												{
													if ((LocalResList != null) && (LocalResList.Count > 0))
													{
														TmpList.Add(SrcList[iLInd]);
													}
													if (LocalResList != null)
													{
														object tempRefParam = LocalResList;
														SBUtils.__Global.FreeAndNil(ref tempRefParam);
														LocalResList	=	(ArrayList)(tempRefParam);
													}
												}
												else
													if (iResType == 1)
													{
														// A boolean result keeps the node only when it is
														// present, not NaN and true.
														if (((Bool != null) && (!(Bool.IsNaN()))) && Bool.GetValue())
														{
															TmpList.Add(SrcList[iLInd]);
														}
														object tempRefParam = Bool;
														SBUtils.__Global.FreeAndNil(ref tempRefParam);
														Bool		=	(TElBoolean)(tempRefParam);
													}
													else
														if (iResType == 2)
														{
															// A whole-number result acts as a 1-based position.
															// For [2] over three nodes, only at iLInd = 1 does 2
															// - 1 equal iLInd, so only the second node is kept.
															// Values of 0 or below, or above Count, match
															// nothing.
															if (((Num != null) && (!(Num.m_bIsNaN))) && Num.IsInteger())
															{
																if (((SrcList.Count) > (Num.GetInteger() - 1)) && (!(((Num.GetInteger() - 1) < 0)) && (iLInd == (Num.GetInteger() - 1))))
																{
																	TmpList.Add(SrcList[(Num.GetInteger() - 1)]);
																}
															}
															object tempRefParam = Num;
															SBUtils.__Global.FreeAndNil(ref tempRefParam);
															Num		=	(TElNumber)(tempRefParam);
														}
														else
															if (iResType == 3)
															{
																// A string result keeps the node when the node's
																// NodeValue equals it exactly.
																if ((!(Str.IsNaN())) && (((SrcList[iLInd] as TElXMLDOMNode).NodeValue) == Str.GetValue()))
																{
																	TmpList.Add(SrcList[iLInd]);
																}
																object tempRefParam = Str;
																SBUtils.__Global.FreeAndNil(ref tempRefParam);
																Str		=	(TElString)(tempRefParam);
															}
											}
											break;
											// Numeric expressions use the same 1-based position
											// rule, so [1+1] selects the same node as [2]; NaN and
											// fractional values keep nothing.
											case (short)(XPathNodeType.ntNumberExpr):
											case (short)(XPathNodeType.ntPlus):
											case (short)(XPathNodeType.ntMinus):
											case (short)(XPathNodeType.ntNumber):
											{
												TElNumber TmpNum	=	(m_listChields[iInd] as TElXPathNode).GetResultNumber((SrcList[iLInd] as TElXMLDOMNode), SrcList);
												if (TmpNum != null)
												{
													if ((!(TmpNum.m_bIsNaN)) && TmpNum.IsInteger())
													{
														if (((SrcList.Count) > (TmpNum.GetInteger() - 1)) && (!(((TmpNum.GetInteger() - 1) < 0)) && (iLInd == (TmpNum.GetInteger() - 1))))
														{
															TmpList.Add(SrcList[(TmpNum.GetInteger() - 1)]);
														}
													}
												}
												object tempRefParam = TmpNum;
												SBUtils.__Global.FreeAndNil(ref tempRefParam);
												TmpNum		=	(TElNumber)(tempRefParam);
											}
											break;
											// Logical and comparison children keep the node when
											// they evaluate to true and not NaN.
											case (short)(XPathNodeType.ntAndExpr):
											case (short)(XPathNodeType.ntOrExpr):
											case (short)(XPathNodeType.ntEqualityExpr):
											case (short)(XPathNodeType.ntRelationalExpr):
											{
												TElBoolean TmpBool	=	(m_listChields[iInd] as TElXPathNode).GetResultBoolean((SrcList[iLInd] as TElXMLDOMNode), SrcList);
												if ((TmpBool != null) && (!(TmpBool.IsNaN())) && TmpBool.GetValue())
												{
													TmpList.Add(SrcList[iLInd]);
												}
												object tempRefParam = TmpBool;
												SBUtils.__Global.FreeAndNil(ref tempRefParam);
												TmpBool		=	(TElBoolean)(tempRefParam);
											}
											break;
											case (short)(XPathNodeType.ntLiteral):
											{
												// A bare literal is compared directly with the
												// node's NodeValue; no other evaluation is done.
												if (((SrcList[iLInd] as TElXMLDOMNode).NodeValue) == (m_listChields[iInd] as TElLiteralNode).sLiteral)
												{
													TmpList.Add(SrcList[iLInd]);
												}
											}
											break;
											default:
											{
												// Any other child type aborts filtering with an
												// exception, so no partial stage is returned.
												throw new EElXMLPathError(0x000B105A , "Invalid node type");
											}
										}
										iLInd++;
									}
									while (!(iLInd == iSrcEnd));
								}
								iInd++;
							}
							while (!(iInd == iChildEnd));
						}
						// This is the output of the last stage. It is a new list unless there were
						// no children.
						return TmpList;
					}
				#endregion
			#endregion
		} // end of class TElPredicateNode

		#endregion
		/// <summary>
		/// Implementation of TElOrExprNode class.
		/// </summary>
		#region class TElOrExprNode
		[System.Runtime.InteropServices.ComVisible(true)]
		public class TElOrExprNode : TElXPathNode
		{
			#region properties
			#endregion

			#region constructors/destructors
				public TElOrExprNode(TElXPath XPath) : base (XPath)
				{
					m_iNodeType	=	(short)(XPathNodeType.ntOrExpr);
				}
			#endregion

			#region methods
				#region public
					/// <summary>
					/// Splits the text on each "or" token found outside quotes, parentheses and
					/// brackets, and parses each piece as an and-expression.
					/// </summary>
					public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
					{
						Int32	iLast	=	0;
						Int32	iQuotes1	=	-1;
						Int32	iQuotes2	=	-1;
						// iInBrace and iInBracket count open parentheses and brackets, so an "or"
						// inside "f(a or b)" or "[x or y]" is left for the nested parser.
						Int32	iInBrace	=	0;
						Int32	iInBracket	=	0;
						TElXPathNode	Result	=	null;
						Int32	iInd	=	0;
						char cCur;
						String sPart;
						TElXPathNode PartNode;
						while (true)
						{
							if (iInd > (__Global.ElLength(sQuery) - 1))
							{
								break;
							}
							if (iQuotes1 != -1)
							{
								if ((sQuery[iInd] == '\''))
								{
									iQuotes1	=	-1;
								}
							}
							else
								if (iQuotes2 != -1)
								{
									if ((sQuery[iInd] == '\"'))
									{
										iQuotes2	=	-1;
									}
								}
								else
								{
									cCur = sQuery[iInd];
									switch (cCur)
									{
										case '\'':
											iQuotes1	=	iInd;
											break;
										case '(':
											iInBrace++;
											break;
										case ')':
											iInBrace--;
											break;
										case '\"':
											iQuotes2	=	iInd;
											break;
										case '[':
											iInBracket++;
											break;
										case ']':
											iInBracket--;
											break;
										case 'o':
											// "or" counts as an operator only when at least two
											// characters lie between the segment start and the
											// 'o', 'r' follows, and a space or ')' comes before it
											// and a space or '(' after it. That boundary test
											// stops "for" or "color" from splitting. In "a or b",
											// the 'o' at index 2 qualifies: index 1 and index 4
											// are spaces.
											if ((((((iInd - iLast) + 1) > 2) && (iInd < ((__Global.ElLength(sQuery)) - 2))) && (sQuery[iInd + 1] == 'r') && ((sQuery[(iInd - 1)] == ' ') || (sQuery[(iInd - 1)] == ')')) && ((sQuery[iInd + 2] == ' ') || (sQuery[(iInd + 2)] == '('))) && (iInBrace == 0))
											{
												if (iInBracket == 0)
												{
													sPart		=	TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail((__Global.XElCopy(sQuery, iLast, (iInd - iLast)))));
													if (Result == null)
													{
														Result	=	new TElOrExprNode(XPath);
													}
													PartNode		=	TElAndExprNode.CreateNode(sPart, XPath);
													if (PartNode == null)
													{
														TElXPathNode.DestroyNode(Result);
														Result		=	null;
														return Result;
													}
													Result.m_listChields.Add(PartNode);
													// Jumping two places lands on the character after
													// "or", and continue skips the increment, so the
													// next segment starts there. In "a or b" it starts
													// at index 4 and becomes "b" once trimmed.
													iInd		=	iInd + 2;
													iLast		=	iInd;
													continue;
												}
											}
											break;
									}
								}
							iInd++;
						}
						// The text after the last operator, or the whole text if none was found,
						// becomes the final operand.
						sPart		=	TElXPathNode.CutSpaceHead((__Global.XElCopy(sQuery, iLast, (iInd - iLast))));
						PartNode		=	TElAndExprNode.CreateNode(sPart, XPath);
						if (PartNode == null)
						{
							TElXPathNode.DestroyNode(Result);
							Result		=	null;
							return Result;
						}
						if (Result != null)
						{
							Result.m_listChields.Add(PartNode);
						}
						else
						{
							// With no "or" present, the and-builder's node is returned unwrapped,
							// so callers may receive any lower-level node type.
							Result		=	PartNode;
						}
						TElXPathNode r1 = Result;
						SBUtils.__Global.ReleaseString(ref sPart);
						return r1;
					}

					/// <summary>
					/// Evaluates the operands against Context and returns true if any operand is
					/// truthy. A missing or NaN operand result sets NaN, and the loop stops before
					/// the next operand. Operands after a true one are still evaluated.
					/// </summary>
					public TElBoolean GetResBoolean(TElXMLDOMNode Context, ArrayList List)
					{
						int iResType = 0;
						TElBoolean	Result		=	new TElBoolean();
						// False is the identity for "or", so with no true operand the result stays
						// false.
						Result.m_bValue	=	false;
						Result.m_bIsNaN	=	false;
						Int32	iInd	=	0;
						int iChildEnd = m_listChields.Count - 1;
						if (iInd <= iChildEnd)
						{
							iChildEnd++;
							do
							{
								if (Result.IsNaN())
								{
									break;
								}
								ArrayList LocalResList	=	null;
								TElBoolean	TmpBool		=	null;
								TElNumber	TmpNum		=	null;
								TElString	TmpStr		=	null;
								switch (((m_listChields[iInd] as TElXPathNode).m_iNodeType))
								{
									case (short)(XPathNodeType.ntLocationPath):
									case (short)(XPathNodeType.ntSelectStatement):
									case (short)(XPathNodeType.ntUnionExpr):
									case (short)(XPathNodeType.ntPathExpr):
									{
										iResType		=	0;
										ArrayList TmpList	=	new ArrayList();
										try
										{
											TmpList.Add(Context);
											LocalResList	=	(m_listChields[iInd] as TElXPathNode).GetResultList(TmpList);
										}
										finally
										{
											object tempRefParam = TmpList;
											SBUtils.__Global.FreeAndNil(ref tempRefParam);
											TmpList		=	(ArrayList)(tempRefParam);
										}
									}
									break;
									case (short)(XPathNodeType.ntNumberExpr):
									case (short)(XPathNodeType.ntPlus):
									case (short)(XPathNodeType.ntMinus):
									// Number operands also get a one-item context list, whereas
									// logical, literal, variable and function operands receive the
									// caller's List.
									case (short)(XPathNodeType.ntNumber):
									{
										iResType		=	2;
										ArrayList TmpList	=	new ArrayList();
										TmpList.Add(Context);
										TmpNum		=	(m_listChields[iInd] as TElXPathNode).GetResultNumber(Context, TmpList);
										object tempRefParam = TmpList;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										TmpList		=	(ArrayList)(tempRefParam);
									}
									break;
									case (short)(XPathNodeType.ntAndExpr):
									case (short)(XPathNodeType.ntOrExpr):
									case (short)(XPathNodeType.ntEqualityExpr):
									case (short)(XPathNodeType.ntRelationalExpr):
									{
										iResType		=	1;
										TmpBool		=	(m_listChields[iInd] as TElXPathNode).GetResultBoolean(Context, List);
									}
									break;
									case (short)(XPathNodeType.ntLiteral):
									{
										iResType		=	3;
										TmpStr		=	(m_listChields[iInd] as TElLiteralNode).GetResultString(Context, List);
									}
									break;
									case (short)(XPathNodeType.ntVariableReference):
									{
										(m_listChields[iInd] as TElVariableReferenceNode).GetResult(Context, List, ref iResType , ref LocalResList , ref TmpBool , ref TmpNum , ref TmpStr );
									}
									break;
									case (short)(XPathNodeType.ntFunctionCall):
									{
										(m_listChields[iInd] as TElFunctionCallNode).GetResult(Context, List, ref iResType , ref LocalResList , ref TmpBool , ref TmpNum , ref TmpStr );
									}
									break;
									default:
									{
										throw new EElXMLPathError(0x000B105A , "Invalid node type");
									}
								}
								switch (iResType)
								{
									case 2:
									{
										if ((TmpNum != null) && (!(TmpNum.m_bIsNaN)))
										{
											// A number is truthy when it is non-zero, so 0
											// contributes false and 0.5 contributes true.
											if ((TmpNum.GetReal() != 0))
											{
												Result.m_bValue	=	true;
											}
										}
										else
										{
											Result.m_bIsNaN	=	true;
										}
										object tempRefParam = TmpNum;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										TmpNum		=	(TElNumber)(tempRefParam);
									}
									break;
									case 1:
									{
										if ((TmpBool != null) && (!(TmpBool.IsNaN())))
										{
											if (TmpBool.GetValue())
											{
												Result.m_bValue	=	true;
											}
										}
										else
										{
											Result.m_bIsNaN	=	true;
										}
										object tempRefParam = TmpBool;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										TmpBool		=	(TElBoolean)(tempRefParam);
									}
									break;
									case 0:
									{
										// A node list is truthy when it is non-empty; a null list
										// is treated as undecidable.
										if (LocalResList != null)
										{
											if ((LocalResList.Count > 0))
											{
												Result.m_bValue	=	true;
											}
										}
										else
										{
											Result.m_bIsNaN	=	true;
										}
										object tempRefParam = LocalResList;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										LocalResList	=	(ArrayList)(tempRefParam);
									}
									break;
									case 3:
									{
										if ((TmpStr != null) && (!(TmpStr.m_bIsNaN)))
										{
											// A string is truthy when it has at least one
											// character.
											if (((__Global.ElLength(TmpStr.GetValue())) > 0))
											{
												Result.m_bValue	=	true;
											}
										}
										else
										{
											Result.m_bIsNaN		=	false;
										}
										object tempRefParam = TmpStr;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										TmpStr		=	(TElString)(tempRefParam);
									}
									break;
								}
								iInd++;
							}
							while (!(iInd == iChildEnd));
						}
						return Result;
					}
				#endregion
			#endregion
		} // end of class TElOrExprNode

		#endregion
		/// <summary>
		/// Implementation of TElAndExprNode class.
		/// </summary>
		#region class TElAndExprNode
		[System.Runtime.InteropServices.ComVisible(true)]
		public class TElAndExprNode : TElXPathNode
		{
			#region properties
			#endregion

			#region constructors/destructors
				public TElAndExprNode(TElXPath XPath) : base (XPath)
				{
					m_iNodeType	=	(short)(XPathNodeType.ntAndExpr);
				}
			#endregion

			#region methods
				#region public
					/// <summary>
					/// Same scan as the or-builder, but it splits on "and" tokens outside quotes,
					/// parentheses and brackets, and parses each piece with
					/// TElEqualityExprNode.CreateNode.
					/// </summary>
					public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
					{
						Int32	iLast	=	0;
						Int32	iQuotes1	=	-1;
						Int32	iQuotes2	=	-1;
						Int32	iInBrace	=	0;
						Int32	iInBracket	=	0;
						TElXPathNode	Result	=	null;
						Int32	iInd	=	0;
						char cCur;
						String sPart;
						TElXPathNode PartNode;
						while (true)
						{
							if (iInd > (__Global.ElLength(sQuery) - 1))
							{
								break;
							}
							if (iQuotes1 != -1)
							{
								if ((sQuery[iInd] == '\''))
								{
									iQuotes1	=	-1;
								}
							}
							else
								if (iQuotes2 != -1)
								{
									if ((sQuery[iInd] == '\"'))
									{
										iQuotes2	=	-1;
									}
								}
								else
								{
									cCur = sQuery[iInd];
									switch (cCur)
									{
										case '\'':
											iQuotes1	=	iInd;
											break;
										case '(':
											iInBrace++;
											break;
										case ')':
											iInBrace--;
											break;
										case '\"':
											iQuotes2	=	iInd;
											break;
										case '[':
											iInBracket++;
											break;
										case ']':
											iInBracket--;
											break;
										case 'a':
											// "and" qualifies only when 'n' and 'd' follow the
											// 'a', a space or ')' comes before it, and a space or
											// '(' comes after the 'd'. This rejects "band" or
											// "android". In "a and b", the 'a' at index 2
											// qualifies: index 1 and index 5 are spaces.
											if ((((((iInd - iLast) + 1) > 2) && (iInd < ((__Global.ElLength(sQuery)) - 2))) && (sQuery[iInd + 1] == 'n') && (sQuery[iInd + 2] == 'd') && ((sQuery[(iInd - 1)] == ' ') || (sQuery[(iInd - 1)] == ')')) && ((sQuery[iInd + 3] == ' ') || (sQuery[(iInd + 3)] == '('))) && (iInBrace == 0))
											{
												if (iInBracket == 0)
												{
													sPart		=	TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail((__Global.XElCopy(sQuery, iLast, (iInd - iLast)))));
													if (Result == null)
													{
														Result	=	new TElAndExprNode(XPath);
													}
													PartNode		=	TElEqualityExprNode.CreateNode(sPart, XPath);
													if (PartNode == null)
													{
														TElXPathNode.DestroyNode(Result);
														Result		=	null;
														return Result;
													}
													Result.m_listChields.Add(PartNode);
													// Three places past the 'a' is the character after
													// "and", where the next operand's text begins. The
													// loop resumes there without the usual increment.
													iInd		=	iInd + 3;
													iLast		=	iInd;
													continue;
												}
											}
											break;
									}
								}
							iInd++;
						}
						// The trailing text becomes the final operand. Only its leading spaces are
						// cut here.
						sPart		=	TElXPathNode.CutSpaceHead((__Global.XElCopy(sQuery, iLast, (iInd - iLast))));
						PartNode		=	TElEqualityExprNode.CreateNode(sPart, XPath);
						if (PartNode == null)
						{
							TElXPathNode.DestroyNode(Result);
							Result		=	null;
							return Result;
						}
						if (Result != null)
						{
							Result.m_listChields.Add(PartNode);
						}
						else
						{
							Result		=	PartNode;
						}
						TElXPathNode r1 = Result;
						SBUtils.__Global.ReleaseString(ref sPart);
						return r1;
					}

					/// <summary>
					/// Evaluates the operands and returns false as soon as any operand is falsy,
					/// though later operands are still evaluated. A missing or NaN operand result
					/// makes the result NaN and stops the loop before the next operand.
					/// </summary>
					public TElBoolean GetResBoolean(TElXMLDOMNode Context, ArrayList List)
					{
						int iResType = 0;
						TElBoolean	Result		=	new TElBoolean();
						// True is the identity for "and", so an expression whose operands are all
						// truthy stays true.
						Result.m_bValue	=	true;
						Result.m_bIsNaN	=	false;
						Int32	iInd	=	0;
						int iChildEnd = m_listChields.Count - 1;
						if (iInd <= iChildEnd)
						{
							iChildEnd++;
							do
							{
								if (Result.IsNaN())
								{
									break;
								}
								ArrayList LocalResList	=	null;
								TElBoolean	TmpBool		=	null;
								TElNumber	TmpNum		=	null;
								TElString	TmpStr		=	null;
								switch (((m_listChields[iInd] as TElXPathNode).m_iNodeType))
								{
									case (short)(XPathNodeType.ntLocationPath):
									case (short)(XPathNodeType.ntSelectStatement):
									case (short)(XPathNodeType.ntUnionExpr):
									case (short)(XPathNodeType.ntPathExpr):
									{
										iResType		=	0;
										ArrayList TmpList	=	new ArrayList();
										TmpList.Add(Context);
										LocalResList	=	(m_listChields[iInd] as TElXPathNode).GetResultList(TmpList);
										object tempRefParam = TmpList;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										TmpList		=	(ArrayList)(tempRefParam);
									}
									break;
									case (short)(XPathNodeType.ntNumberExpr):
									case (short)(XPathNodeType.ntPlus):
									case (short)(XPathNodeType.ntMinus):
									case (short)(XPathNodeType.ntNumber):
									{
										iResType		=	2;
										ArrayList TmpList	=	new ArrayList();
										TmpList.Add(Context);
										TmpNum		=	(m_listChields[iInd] as TElXPathNode).GetResultNumber(Context, TmpList);
										object tempRefParam = TmpList;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										TmpList		=	(ArrayList)(tempRefParam);
									}
									break;
									case (short)(XPathNodeType.ntAndExpr):
									case (short)(XPathNodeType.ntOrExpr):
									case (short)(XPathNodeType.ntEqualityExpr):
									case (short)(XPathNodeType.ntRelationalExpr):
									{
										iResType		=	1;
										TmpBool		=	(m_listChields[iInd] as TElXPathNode).GetResultBoolean(Context, List);
									}
									break;
									case (short)(XPathNodeType.ntLiteral):
									{
										iResType		=	3;
										TmpStr		=	(m_listChields[iInd] as TElLiteralNode).GetResultString(Context, List);
									}
									break;
									case (short)(XPathNodeType.ntVariableReference):
									{
										(m_listChields[iInd] as TElVariableReferenceNode).GetResult(Context, List, ref iResType , ref LocalResList , ref TmpBool , ref TmpNum , ref TmpStr );
									}
									break;
									case (short)(XPathNodeType.ntFunctionCall):
									{
										(m_listChields[iInd] as TElFunctionCallNode).GetResult(Context, List, ref iResType , ref LocalResList , ref TmpBool , ref TmpNum , ref TmpStr );
									}
									break;
									default:
									{
										throw new EElXMLPathError(0x000B105A , "Invalid node type");
									}
								}
								switch (iResType)
								{
									case 2:
									{
										if ((TmpNum != null) && (!(TmpNum.m_bIsNaN)))
										{
											// Zero is the only falsy number here; any other
											// non-NaN value leaves the result unchanged.
											if ((TmpNum.GetReal() == 0))
											{
												Result.m_bValue	=	false;
											}
										}
										else
										{
											Result.m_bIsNaN	=	true;
										}
										object tempRefParam = TmpNum;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										TmpNum		=	(TElNumber)(tempRefParam);
									}
									break;
									case 1:
									{
										if ((TmpBool != null) && (!(TmpBool.IsNaN())))
										{
											if (!(TmpBool.GetValue()))
											{
												Result.m_bValue	=	false;
											}
										}
										else
										{
											Result.m_bIsNaN	=	true;
										}
										object tempRefParam = TmpBool;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										TmpBool		=	(TElBoolean)(tempRefParam);
									}
									break;
									case 0:
									{
										if (LocalResList != null)
										{
											// An empty node list is falsy and a non-empty one
											// leaves the result as it is; a null list means NaN.
											if ((LocalResList.Count == 0))
											{
												Result.m_bValue	=	false;
											}
										}
										else
										{
											Result.m_bIsNaN	=	true;
										}
										object tempRefParam = LocalResList;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										LocalResList	=	(ArrayList)(tempRefParam);
									}
									break;
									case 3:
									{
										if ((TmpStr != null) && (!(TmpStr.IsNaN())))
										{
											// An empty string is falsy, so "x and ''" is false
											// whatever x is.
											if (((__Global.ElLength(TmpStr.GetValue())) == 0))
											{
												Result.m_bValue	=	false;
											}
										}
										else
										{
											Result.m_bIsNaN	=	true;
										}
										object tempRefParam = TmpStr;
										SBUtils.__Global.FreeAndNil(ref tempRefParam);
										TmpStr		=	(TElString)(tempRefParam);
									}
									break;
								}
								iInd++;
							}
							while (!(iInd == iChildEnd));
						}
						return Result;
					}
				#endregion
			#endregion
		} // end of class TElAndExprNode

		#endregion
}
