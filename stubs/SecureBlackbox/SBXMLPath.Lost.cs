// Lost type codes of SBXMLPath (the XPath evaluator). Every expression node keeps its kind in
// m_iNodeType; the code names one set of values several ways (XPathNodeType.xpat*/nt*, TXPathNodeType.xnt*,
// TXPNT.xpnt*, and the literals 11, 12 and 20 its equality, relational and function-call nodes set).
using System.Runtime.InteropServices;

namespace SBXMLPath
{
	[ComVisible(true)]
	public static class XPathNodeType
	{
		public const short xpatIllegal = 0;
		public const short xpatAbsoluteLocationPath = 1;
		public const short xpatRelativeLocationPath = 2;
		public const short xpatStep = 3;
		public const short xpatLiteral = 4;
		public const short xpatNumber = 5;
		public const short xpatVariableReference = 6;
		public const short xpatOrExpr = 9;
		public const short xpatAndExpr = 10;
		public const short xpatEqualityExpr = 11;
		public const short xpatRelationalExpr = 12;
		public const short xpatAdditiveExpr = 13;
		public const short xpatMultiplicativeExpr = 14;
		public const short xpatUnaryExpr = 15;
		public const short xpatUnionExpr = 16;
		public const short xpatPathExpr = 17;
		public const short xpatFilterExpr = 18;
		public const short xpatPredicate = 19;
		public const short xpatFunctionCall = 20;

		public const short ntLocationPath = xpatAbsoluteLocationPath;
		public const short ntRelPath = xpatRelativeLocationPath;
		public const short ntLiteral = xpatLiteral;
		public const short ntNumber = xpatNumber;
		public const short ntVariableReference = xpatVariableReference;
		public const short ntOrExpr = xpatOrExpr;
		public const short ntAndExpr = xpatAndExpr;
		public const short ntEqualityExpr = xpatEqualityExpr;
		public const short ntRelationalExpr = xpatRelationalExpr;
		public const short ntPlus = xpatAdditiveExpr;
		public const short ntMinus = xpatMultiplicativeExpr;
		public const short ntNumberExpr = xpatUnaryExpr;
		public const short ntUnionExpr = xpatUnionExpr;
		public const short ntPathExpr = xpatPathExpr;
		public const short ntSelectStatement = xpatFilterExpr;
		public const short ntPredicate = xpatPredicate;
		public const short ntFunctionCall = xpatFunctionCall;
	}

	[ComVisible(true)]
	public enum TXPathNodeType
	{
		xntAbsoluteLocationPath = XPathNodeType.xpatAbsoluteLocationPath,
		xntRelativeLocationPath = XPathNodeType.xpatRelativeLocationPath,
		xntStep = XPathNodeType.xpatStep,
		xntUnionExpr = XPathNodeType.xpatUnionExpr,
		xntPathExpr = XPathNodeType.xpatPathExpr,
		xntFunctionCall = XPathNodeType.xpatFunctionCall
	}

	[ComVisible(true)]
	public static class TXPNT
	{
		public const short xpntLiteralNode = XPathNodeType.xpatLiteral;
		public const short xpntNumberNode = XPathNodeType.xpatNumber;
		public const short xpntVariableReferenceNode = XPathNodeType.xpatVariableReference;
		public const short xpntAdditiveExprNode = XPathNodeType.xpatAdditiveExpr;
		public const short xpntMultiplicativeExprNode = XPathNodeType.xpatMultiplicativeExpr;
		public const short xpntUnaryExprNode = XPathNodeType.xpatUnaryExpr;
		public const short xpntFilterExprNode = XPathNodeType.xpatFilterExpr;
	}

	/// <summary>The thirteen XPath 1.0 axes.</summary>
	[ComVisible(true)]
	public enum TXPathAxis
	{
		axAncestor = 0,
		axAncestorOrSelf,
		axAttribute,
		axChild,
		axDescendant,
		axDescendantOrSelf,
		axFollowing,
		axFollowingSibling,
		axNamespace,
		axParent,
		axPreceding,
		axPrecedingSibling,
		axSelf
	}

	/// <summary>Node tests: a name test, or comment(), text(), processing-instruction(), node().</summary>
	[ComVisible(true)]
	public enum TXPathNodeTestType
	{
		tsName = 0,
		tsComment,
		tsText,
		tsProcessingSemicolon,
		tsNode
	}
}
