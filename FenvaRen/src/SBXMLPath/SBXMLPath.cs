using System;
using System.Collections;
using System.Runtime.InteropServices;
using SBStrUtils;
using SBUtils;
using SBXMLCore;

namespace SBXMLPath
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		/* E x p r e s s i o n   N o d e   T y p e s */

		public const short pntUnknown = 1; // Incorrect or unknown node type
		public const short pntUnionExpr = 2; // Union expression ( | )
		public const short pntPathExpr = 3; // Path expression
		public const short pntFilterExpr = 4; // Filter expression
		public const short pntAbsoluteLocationPath = 5; // Absolute location path without first step
		public const short pntRelativeLocationPath = 6; // Relative location path
		public const short pntStep = 7; // Single location path step
		public const short pntPredicate = 8; // Location step predicate
		public const short pntOrExpr = 9; // OR expression
		public const short pntAndExpr = 10; // AND expression
		public const short pntEqualityExpr = 11; // Equality expression (= || !=)
		public const short pntRelationalExpr = 12; // Relational expression ( <= || >= || < || > )
		public const short pntAdditiveExpr = 13; // Additive expression (+ || -)
		public const short pntMultiplicativeExpr = 14; // Multiplicative expression (* || div || mod)
		public const short pntUnaryExpr = 15; // Unary (-) expression
		public const short pntPrimaryExpr = 16; // Primary (could be expression list) expression
		public const short pntVariableReference = 17; // Variable reference
		public const short pntLiteral = 18; // Literal
		public const short pntNumber = 19; // Number (integer or fixed point)
		public const short pntFunctionCall = 20; // Function call

		/* L o c a t i o n   P a t h   O p e r a t o r s   T y p e s */

		public const short atAncestor = 1;
		public const short atAncestor_or_self = 2;
		public const short atAttribute = 3; // Used in abbreviated notation
		public const short atChild = 4;
		public const short atDescendant = 5;
		public const short atDescendant_or_self = 6; // Used in abbreviated notation
		public const short atFollowing = 7;
		public const short atFollowing_sibling = 8;
		public const short atNamespace = 9;
		public const short atParent = 10; // Used in abbreviated notation
		public const short atPreceding = 11;
		public const short atPreceding_sibling = 12;
		public const short atSelf = 13; // Used in abbreviated notation

		/* N o d e   T e s t   T y p e s */

		public const short ntNameTest = 1;
		public const short ntNodeTypeComent = 2;
		public const short ntNodeTypeText = 3;
		public const short ntNodeTypeProcessingInstruction = 4;
		public const short ntNodeTypeNode = 5;

		/* E q u a l i t y   E x p r e s s i o n   T y p e s */

		public const short eetEqual = 1;
		public const short eetUnequal = 2;

		/* R e l a t i o n a l   E x p r e s s i o n   T y p e s */

		public const short retLess = 1;
		public const short retAdvance = 2;
		public const short retLessOrEqual = 3;
		public const short retAdvanceOrEqual = 4;

		/* A d d i t i o n   E x p r e s s i o n   T y p e s */

		public const short aetAdd = 1;
		public const short retSub = 2;

		/* M u l t i p l i c a t i o n   E x p r e s s i o n   T y p e s */

		public const short metMul = 1;
		public const short metDiv = 2;
		public const short metMod = 3;

		/* S t a n d a r t   E r r o r   S t r i n g s */

		internal const string SXMLIncorrectValue = "Incorrect value";

		internal const string SXMLInvalidNodeType = "Invalid node type";

		/* L o c a l   S t r i n g   H a n d l i n g   R o u t i n e s */

		internal static int XElPos(string SubStr, string Str)
		{
			return SBStrUtils.__Global.StringIndexOf(Str, SubStr);
		}  /* XElPos */

		/// <summary>
		/// A null string counts as length 0, so callers can test strings that were never assigned.
		/// </summary>
		internal static int ElLength(string Str)
		{
			int Result;
			if (Str == null)
			{
				Result = 0;
			}
			else
			{
				Result = Str.Length;
			}
			return Result;
		}  /* ElLength */


		internal static string XElCopy(string Str, int iStart, int iLength)
		{
			return SBStrUtils.__Global.StringSubstring(Str, iStart, iLength);
		}  /* XElCopy */

		/// <summary>
		/// Strings are immutable, so the string is rebuilt and the caller's reference is replaced.
		/// </summary>
		internal static void XElSetChar(ref string Str, int iPos, char Value)
		{
			Str = Str.Remove(iPos, 1).Insert(iPos, new string(Value, 1));
		}  /* XElSetChar */

		public __Global()
		{
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}

	/// <summary>
	/// Parses an XPath query into an expression tree and evaluates it from one context node.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElXPath : TSBDisposableBase
	{
		protected internal SBXMLCore.TElXMLNamespaceMap m_NSList;
		protected internal TElXMLVarMap m_VarMap;
		protected internal TSBXPathCustomFunctionEvent FOnCustomFunction;

		/* P R O T E C T E D   R O U T I N E S */

		protected internal TElXPathNode SyntacticAnalyser(string XPathQuery)
		{
			TElXPathNode Result;
			int iQuote1;
			int iQuote2;
			int iIndex;
			int iEnd;
			Result = null;
			iQuote1 = -1;
			iQuote2 = -1;
			// An empty or null query gives iEnd = -1, which skips the scan entirely.
			iEnd = __Global.ElLength(XPathQuery) - 1;
			iIndex = 0;
			if (iIndex <= iEnd)
			{
				// The bound is moved one past the last index because the do-while test runs after
				// the increment.
				iEnd++;
				do
				{
					if (iQuote1 != -1)
					{
						/* Processed strictly within quotes */
						if (XPathQuery[iIndex] == '\'')
						{
							iQuote1 = -1;
						}
					}
					else
					{
						if (iQuote2 != -1)
						{
							/* Processed strictly within double quotes */
							if (XPathQuery[iIndex] == '\"')
							{
								iQuote2 = -1;
							}
						}
						else
						{
							/* Not within quotes */
							if (XPathQuery[iIndex] == '\'')
							{
								iQuote1 = iIndex;
							}
							else
							{
								if (XPathQuery[iIndex] == '\"')
								{
									iQuote2 = iIndex;
								}
								else
								{
									if ((XPathQuery[iIndex] == '\t') || (XPathQuery[iIndex] == '\r') || (XPathQuery[iIndex] == '\n'))
									{
										__Global.XElSetChar(ref XPathQuery, iIndex, ' ');
									}
								}
							}
						}
					}
					iIndex = iIndex + 1;
				} while (iIndex != iEnd);
			}

			try
			{
				Result = TElUnionExprNode.CreateNode(XPathQuery, this);
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
			}
			return Result;
		}  /* SyntacticAnalyser */

		/// <summary>
		/// Evaluation starts from a list that holds only ContextNode. That list is freed in all
		/// cases, while the returned list belongs to the caller.
		/// </summary>
		protected internal ArrayList LexicalAnalyser(TElXPathNode XPathTree, TElXMLDOMNode ContextNode)
		{
			ArrayList Nodes;
			Nodes = new ArrayList();
			try
			{
				Nodes.Add(ContextNode);
				return XPathTree.GetResultList(Nodes);
			}
			finally
			{
				object __tmp_0 = Nodes;
				SBUtils.__Global.FreeAndNil(ref __tmp_0);
				Nodes = (ArrayList)__tmp_0;
			}
		}  /* LexicalAnalyser */

		/// <summary>
		/// Returns an empty string when no namespace map was supplied.
		/// </summary>
		protected internal string FindNamespace(string sNodeTestNamePrefix)
		{
			string Result;
			Result = "";
			if (m_NSList != null)
			{
				Result = m_NSList.FindNamespace(sNodeTestNamePrefix);
			}
			return Result;
		}  /* FindNamespace */

		/// <summary>
		/// Returns null when no variable map was supplied or the name is unknown. The map keeps
		/// ownership of the value, so the caller must not dispose it.
		/// </summary>
		protected internal object GetVariableValue(string VarName)
		{
			object Result;
			Result = null;
			if (m_VarMap != null)
			{
				Result = m_VarMap.GetValue(VarName);
			}
			return Result;
		}  /* GetVariableValue */


		/// <summary>
		/// Matches are appended to List, which is never cleared here. A failed parse adds nothing.
		/// </summary>
		public void ProcessQuery(string XPathQuery, TElXMLNodeSet List, TElXMLDOMNode Node, SBXMLCore.TElXMLNamespaceMap NSList, TElXMLVarMap VarMap = null)
		{
			TElXPath __With_1 = this;
			
			// These references stay on the instance until the next query or Destroy. The maps are
			// only referenced here and never freed by this class.
			m_NSList = NSList;
			m_VarMap = VarMap;
			ArrayList AddList;
			AddList = null;
			TElXPathNode XPathTree = __With_1.SyntacticAnalyser(XPathQuery);
			if (XPathTree != null)
			{
				AddList = __With_1.LexicalAnalyser(XPathTree, Node);
			}
			// The tree is released before the results are copied. The collected nodes are document
			// nodes, not tree nodes, so they stay valid.
			TElXPathNode.DestroyNode(XPathTree);
			if (AddList != null)
			{
				int iIndex;
				int Last_31;
				Last_31 = AddList.Count - 1;
				iIndex = 0;
				if (iIndex <= Last_31)
				{
					Last_31++;
					do
					{
						List.Add(AddList[iIndex] as TElXMLDOMNode);
						iIndex++;
					} while (iIndex != Last_31);
				}
				object __tmp_2 = AddList;
				SBUtils.__Global.FreeAndNil(ref __tmp_2);
				AddList = (ArrayList)__tmp_2;
			}
		}  /* ProcessQuery */


		/* E v e n t s */

		public event TSBXPathCustomFunctionEvent OnCustomFunction
		{
			add
			{
				FOnCustomFunction = Delegate.Combine(FOnCustomFunction, value) as TSBXPathCustomFunctionEvent;
			}
			remove
			{
				FOnCustomFunction = Delegate.Remove(FOnCustomFunction, value) as TSBXPathCustomFunctionEvent;
			}
		}


		public TElXPath()
		{
		}

		public override void Destroy()
		{
			m_NSList = null;
			m_VarMap = null;
			base.Destroy();
		}
	}

	/// <summary>
	/// The number is held as decimal digit strings plus a sign flag. A new instance is NaN until a
	/// value is set.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElNumber : TSBDisposableBase
	{
		
		internal string m_sInt;
		internal string m_sFraction;
		internal bool m_bIsNaN;
		internal bool m_bIsNegatif;

		public TElNumber()
		{
			m_sInt = SBXMLDefs.__Global.EmptyXMLString;
			m_sFraction = SBXMLDefs.__Global.EmptyXMLString;
			m_bIsNaN = true;
			m_bIsNegatif = false;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref m_sInt);
			SBUtils.__Global.ReleaseString(ref m_sFraction);
			base.Destroy();
		}

		public bool IsNaN()
		{
			return m_bIsNaN;
		}

		/// <summary>
		/// True when there is no fractional part or it is exactly "0"; "00" is not treated as an
		/// integer.
		/// </summary>
		public bool IsInteger()
		{
			return __Global.ElLength(m_sFraction) != 0 ? m_sFraction == "0" : true;
		}

		/// <summary>
		/// The fraction is dropped, not rounded, so -3.7 gives -3.
		/// </summary>
		public int GetInteger()
		{
			int Result;
			if (__Global.ElLength(m_sInt) > 0)
			{
				Result = SBStrUtils.__Global.StrToInt(m_sInt);
				if (m_bIsNegatif)
				{
					Result = -Result;
				}
			}
			else
			{
				Result = 0;
			}
			return Result;
		}

		/// <summary>
		/// The fraction digits are scaled down one decimal place per digit. For example, int "3"
		/// and fraction "25" give 25/10/10 = 0.25, then 3.25, then -3.25 if negative. Leading zeros
		/// still count, so "05" gives 0.05.
		/// </summary>
		public double GetReal()
		{
			double Result;
			int iIndex;
			int Last_63;
			Result = 0;
			if (__Global.ElLength(m_sFraction) > 0)
			{
				Result = Double.Parse(m_sFraction, System.Globalization.CultureInfo.InvariantCulture);
				Last_63 = __Global.ElLength(m_sFraction) - 1;
				iIndex = 0;
				if (iIndex <= Last_63)
				{
					Last_63++;
					do
					{
						Result /= 10;
						iIndex++;
					} while (iIndex != Last_63);
				}
			}
			if (__Global.ElLength(m_sInt) > 0)
			{
				Result += Double.Parse(m_sInt, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (m_bIsNegatif)
			{
				Result = -Result;
			}
			return Result;
		}

		/// <summary>
		/// The sign is removed first so that only digits are split. The fixed-point text follows the
		/// current culture, which is why both '.' and ',' are accepted as separators. For example,
		/// 2.5 becomes int "2" and fraction "5", and 1E-06 becomes int "0" and fraction "000001".
		/// </summary>
		public void SetReal(double Value)
		{
			long k;
			m_bIsNegatif = Value < 0;
			if (m_bIsNegatif)
			{
				Value *= -1;
			}
			m_sInt = Value.ToString("0." + new string('#', 339));
			k = __Global.XElPos(".", m_sInt);
			if (k < 0)
			{
				k = __Global.XElPos(",", m_sInt);
			}
			if (!(k < 0))
			{
				m_sFraction = __Global.XElCopy(m_sInt, (int)(k + 1), (int)(__Global.ElLength(m_sInt) - k - 1));
				m_sInt = __Global.XElCopy(m_sInt, 0, (int)(k - 0));
			}
			else
			{
				// Whole values get an empty fraction, which IsInteger treats as an integer.
				m_sFraction = "";
			}
		}

	}

	/// <summary>
	/// This value is NaN until AddBoolean sets it.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElBoolean : TSBDisposableBase
	{
		
		internal bool m_bValue;
		internal bool m_bIsNaN;

		public TElBoolean()
		{
			m_bIsNaN = true;
			m_bValue = false;
		}

		public bool IsNaN()
		{
			return m_bIsNaN;
		}

		public bool GetValue()
		{
			return m_bValue;
		}

	}

	/// <summary>
	/// This value is NaN until AddString sets it.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElString : TSBDisposableBase
	{
		
		internal string m_sValue;
		internal bool m_bIsNaN;

		public TElString()
		{
			m_bIsNaN = true;
			m_sValue = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref m_sValue);
			base.Destroy();
		}


		public bool IsNaN()
		{
			return m_bIsNaN;
		}

		public string GetValue()
		{
			return m_sValue;
		}

	}

	/// <summary>
	/// Names and values are parallel lists with matching indexes. The map owns its values and
	/// disposes them on replace, Delete and Clear.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElXMLVarMap : TSBDisposableBase
	{
		protected internal ArrayList FNames;
		protected internal ArrayList FValues;

		public TElXMLVarMap()
		{
			this.FNames = new ArrayList();
			this.FValues = new ArrayList();
		}

		public override void Destroy()
		{
			// Values are disposed through Clear before the lists are freed.
			TElXMLVarMap __With_1 = this;
			
			__With_1.Clear();
			object __tmp_0 = FNames;
			SBUtils.__Global.FreeAndNil(ref __tmp_0);
			FNames = (ArrayList)__tmp_0;
			__tmp_0 = FValues;
			SBUtils.__Global.FreeAndNil(ref __tmp_0);
			FValues = (ArrayList)__tmp_0;
			base.Destroy();
		} /* Destroy */

		/* raises EElXMLPathError */

		public void Add(string VarName, object Value)
		{
			if (
				(Value == null) ||
				!(
					(Value is TElXMLNodeSet) ||
					(Value is TElBoolean) ||
					(Value is TElNumber) ||
					(Value is TElString)
				)
			)
			{
				throw new SBXMLDefs.EElXMLPathError(725083, __Global.SXMLIncorrectValue);
			}
			int iIndex;
			int Last_212;
			Last_212 = FNames.Count - 1;
			iIndex = 0;
			if (iIndex <= Last_212)
			{
				Last_212++;
				do
				{
					if ((FNames[iIndex] as string) == VarName)
					{
						if (FValues[iIndex] is IDisposable)
						{
							(FValues[iIndex] as IDisposable).Dispose();
						}
						FValues[iIndex] = Value;
						return;
					}
					iIndex++;
				} while (iIndex != Last_212);
			}
			FNames.Add(VarName);
			FValues.Add(Value);
		}  /* Add */

		public void AddNodeList(string VarName, TElXMLNodeSet Value)
		{
			TElXMLVarMap __With_1 = this;
			
			__With_1.Add(VarName, Value);
		}

		public void AddBoolean(string VarName, bool Value)
		{
			TElXMLVarMap __With_1 = this;
			
			TElBoolean BoolValue;
			BoolValue = new TElBoolean();
			BoolValue.m_bValue = Value;
			BoolValue.m_bIsNaN = false;
			__With_1.Add(VarName, BoolValue);
		}

		public void AddNumber(string VarName, double Value)
		{
			TElXMLVarMap __With_1 = this;
			
			TElNumber NumberValue;
			NumberValue = new TElNumber();
			NumberValue.SetReal(Value);
			NumberValue.m_bIsNaN = false;
			__With_1.Add(VarName, NumberValue);
		}

		public void AddString(string VarName, string Value)
		{
			TElXMLVarMap __With_1 = this;
			
			TElString StringValue;
			StringValue = new TElString();
			StringValue.m_sValue = Value;
			StringValue.m_bIsNaN = false;
			__With_1.Add(VarName, StringValue);
		}

		public void Clear()
		{
			int iIndex;
			int Last_44;
			Last_44 = FValues.Count - 1;
			iIndex = 0;
			if (iIndex <= Last_44)
			{
				Last_44++;
				do
				{
					if (FValues[iIndex] is IDisposable)
					{
						(FValues[iIndex] as IDisposable).Dispose();
					}
					FValues[iIndex] = null;
					iIndex++;
				} while (iIndex != Last_44);
			}
			FValues.Clear();
			FNames.Clear();
		}  /* Clear */

		/// <summary>
		/// Removes the first matching name only; an unknown name is ignored. The value is disposed
		/// before both lists are shrunk, which keeps their indexes aligned.
		/// </summary>
		public void Delete(string VarName)
		{
			int iIndex;
			int Last_22;
			Last_22 = FNames.Count - 1;
			iIndex = 0;
			if (iIndex <= Last_22)
			{
				Last_22++;
				do
				{
					if ((FNames[iIndex] as string) == VarName)
					{
						if (FValues[iIndex] is IDisposable)
						{
							(FValues[iIndex] as IDisposable).Dispose();
						}
						// The loop breaks right after removal, so the stale loop bound is never
						// used.
						FValues.RemoveAt(iIndex);
						FNames.RemoveAt(iIndex);
						break;
					}
					iIndex++;
				} while (iIndex != Last_22);
			}
		}  /* Delete */

		public object GetValue(string VarName)
		{
			object Result;
			int iIndex;
			int Last_22;
			Result = null;
			Last_22 = FNames.Count - 1;
			iIndex = 0;
			if (iIndex <= Last_22)
			{
				Last_22++;
				do
				{
					if ((FNames[iIndex] as string) == VarName)
					{
						Result = FValues[iIndex];
						break;
					}
					iIndex++;
				} while (iIndex != Last_22);
			}
			return Result;
		}  /* GetValue */

	}

}

#pragma warning restore 1591
