/*
 * Turns XPath expression text into a tree of nodes, one class per grammar level, and evaluates the
 * arithmetic ones. Parsing goes down by precedence. The additive parser splits on top-level '+'
 * and '-' and passes each piece to the multiplicative parser, which splits on '*', 'div' and 'mod'
 * and passes pieces to the unary parser; that parser strips one leading minus before calling the
 * union parser. The filter parser cuts off a primary expression and its predicates, and the
 * primary parser tries a variable, a parenthesized or-expression, a literal, a number and a
 * function call, in that order. The additive and multiplicative nodes store operands and boxed
 * short operator codes interleaved in m_listChields, with operands at even indices and codes at
 * odd ones. Evaluation pulls each operand through GetResult, converts it to a number, and stops at
 * the first NaN.
 */
namespace SBXMLPath
{
  /// <summary>
  /// Sum or difference of operands. Children alternate operand, operator code (1 for '+', 2 for
  /// '-'), operand, so "1 + 2 - 3" holds five entries.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public class TElAdditiveExprNode : TElXPathNode 
  {
    public TElAdditiveExprNode(TElXPath XPath) : base(XPath)
    {
      m_iNodeType =  TXPNT.xpntAdditiveExprNode;
    }
    public override void  Destroy()
    {
      // Only even indices hold nodes. The odd entries are short codes that DestroyNode must not
      // receive, hence the step of 2.
      for (int i = 0; i <= m_listChields.Count - 1; i+=2)
      {
        TElXPathNode.DestroyNode((TElXPathNode) m_listChields[i]);
      }
      m_listChields.Clear();
      base.Destroy();
    }
    /// <summary>
    /// Scans the text once and splits at each '+' or '-' that lies outside quotes, parentheses and
    /// brackets and has text before it since the last split. Each piece goes to
    /// TElMultiplicativeExprNode.CreateNode. With no split, that node is returned unwrapped. Any
    /// piece that fails to parse makes the whole result null, after the partly built node is
    /// destroyed.
    /// </summary>
    public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
    {
      TElXPathNode Temp;
      string sTemp = null;
      
      int iBuff = -1;
      int iBuffHQ = -1;
      int iBuffBrace = 0;
      int iBuffBracket = 0;
      
      TElXPathNode Result = null;
      
      
      int iBegin = 0;
      char Ch;
      int i;
      for (i = 0; i <= sQuery.Length - 1; i++)      
        {
        // Inside a single-quoted literal only the closing quote matters, so an operator inside a
        // string such as 'a+b' does not split the text.
        if (iBuff != -1)        
          {
          if (sQuery[i] == '\'')            
            iBuff = -1;
          
          
} else        
          if (iBuffHQ != -1)          
            {
            if (sQuery[i] == '"')              
              iBuffHQ = -1;
            
            
} else          
            {
            Ch = sQuery[i];
            switch (Ch) {
              case '\'' :
                iBuff = i;
                break;                            
              case '"' :
                iBuffHQ = i;
                break;
              case '(' :
                ++iBuffBrace;
                break;
              case ')' :
                --iBuffBrace;
                break;
              case '[' :
                ++iBuffBracket;
                break;
              case ']' :
                --iBuffBracket;
                break;
              case '+' :
              case '-' :

                // The i > iBegin test leaves an operator with nothing before it, such as the
                // leading '-' of "-5", for the unary parser. The depth-zero tests keep "f(1+2)"
                // and "a[1-1]" whole.
                if (((i - iBegin + 1) > 1) && (i < sQuery.Length) && (iBuffBrace == 0) && (iBuffBracket == 0))
                  {
                  // A '-' right after a name character is part of the name, so "a-b" stays one
                  // operand. It splits only after a space or ')', as in "a - b" or "(1)-2".
                  if ((sQuery[i] == '-') && (sQuery[i - 1] != ' ') && (sQuery[i - 1] != ')'))
                    continue;
                  
                  sTemp = CutSpaceTail(CutSpaceHead(__Global.XElCopy(sQuery, iBegin, i - iBegin)));
                  // An empty piece before a '-' means a unary minus follows another operator. In
                  // "5 - -3" the second '-' sees only " " since the split at index 2, so iBegin
                  // stays 3 and the last piece becomes "-3".
                  if ((sQuery[i] == '-') && (sTemp.Length == 0))
                    continue;
                  
                  if (Result == null)
                    Result = new TElAdditiveExprNode(XPath);
                  
                  Temp = TElMultiplicativeExprNode.CreateNode(sTemp, XPath);
                  if (Temp == null)
                    {
                    DestroyNode(Result);
                    Result = null;
                    return Result;
                    }
                    
                  // The operand goes in before its operator code, which keeps the codes at odd
                  // indices.
                  Result.m_listChields.Add(Temp);
                  if (sQuery[i] == '+')
                    Result.m_listChields.Add((short) 1);
                  else
                    Result.m_listChields.Add((short) 2);
                    
                  iBegin = i + 1;
                  }

                break;
            }
          }
        ;
        }        
      // After the loop i equals sQuery.Length, so the last piece runs from iBegin to the end. Only
      // its leading spaces are cut.
      sTemp = CutSpaceHead(__Global.XElCopy(sQuery, iBegin, i - iBegin));
      Temp = TElMultiplicativeExprNode.CreateNode(sTemp, XPath);
      if (Temp == null)
        {
        DestroyNode(Result);
        Result = null;
        return Result;
        }
  
      if (Result != null)
        Result.m_listChields.Add(Temp);
      else
        Result = Temp;
      
      SBUtils.__Global.ReleaseString(ref sTemp);
      return Result;
    }
  
    /// <summary>
    /// Evaluates operands left to right. GetResult reports the kind in iType: 0 is a node list, 1 a
    /// boolean and 3 a string, and number_func converts each of these; any other kind is taken as
    /// already in TmpNumber. Result starts as the first operand, and each later operand is added or
    /// subtracted according to the code before it. For "5 + 2 - 4" the children are 5, 1, 2, 2, 4,
    /// and the steps give 7, then 3.
    /// </summary>
    public TElNumber GetResNumber(SBXMLCore.TElXMLDOMNode Context, System.Collections.ArrayList List)
    {
      int iType = 0;
      System.Collections.ArrayList TmpList = null;
      TElBoolean TmpBool = null;
      TElNumber TmpNumber = null;
      TElString TmpStr = null;
      object Obj;
      TElNumber Result = new TElNumber();
      
      Result.m_bIsNaN = false;
      (m_listChields[0] as TElXPathNode).GetResult(Context, List, ref iType, ref TmpList, ref TmpBool, ref TmpNumber, ref TmpStr);

      if (iType == 0)
        TmpNumber = number_func(TmpList);
      else if (iType == 1)
        TmpNumber = number_func(TmpBool);
      else if (iType == 3)
        TmpNumber = number_func(TmpStr);

      if (TmpNumber.IsNaN())
        Result.m_bIsNaN = true;
      else
        Result.SetReal(TmpNumber.GetReal());
      
      // All four temporaries are released after each operand, whichever one GetResult filled.
      Obj = TmpList; SBUtils.__Global.FreeAndNil(ref Obj); TmpList = (System.Collections.ArrayList) Obj;
      Obj = TmpBool; SBUtils.__Global.FreeAndNil(ref Obj); TmpBool = (TElBoolean) Obj;
      Obj = TmpNumber; SBUtils.__Global.FreeAndNil(ref Obj); TmpNumber = (TElNumber) Obj;
      Obj = TmpStr; SBUtils.__Global.FreeAndNil(ref Obj); TmpStr = (TElString) Obj;
      
      if (Result.IsNaN())
        return Result;
        
      // i visits the odd indices that hold operator codes, and its operand sits at i + 1. The
      // bound Count - 2 keeps i + 1 in range; with five children i is 1, then 3.
      for (int i = 1; i <= m_listChields.Count - 2; i+=2)
        {
        (m_listChields[i + 1] as TElXPathNode).GetResult(Context, List, ref iType, ref TmpList, ref TmpBool, ref TmpNumber, ref TmpStr);
        if (iType == 0)
          TmpNumber = number_func(TmpList);
        else if (iType == 1)
          TmpNumber = number_func(TmpBool);
        else if (iType == 3)
          TmpNumber = number_func(TmpStr);
  
        // A NaN operand or an unknown code makes the whole result NaN, and the check after the
        // releases ends the loop.
        if (TmpNumber.IsNaN())
          Result.m_bIsNaN = true;
        else if ((short) m_listChields[i] == 1)
          Result.SetReal(Result.GetReal() + TmpNumber.GetReal());
        else if ((short) m_listChields[i] == 2)
          Result.SetReal(Result.GetReal() - TmpNumber.GetReal());
        else
          Result.m_bIsNaN = true;
          
        Obj = TmpList; SBUtils.__Global.FreeAndNil(ref Obj); TmpList = (System.Collections.ArrayList) Obj;
        Obj = TmpBool; SBUtils.__Global.FreeAndNil(ref Obj); TmpBool = (TElBoolean) Obj;
        Obj = TmpNumber; SBUtils.__Global.FreeAndNil(ref Obj); TmpNumber = (TElNumber) Obj;
        Obj = TmpStr; SBUtils.__Global.FreeAndNil(ref Obj); TmpStr = (TElString) Obj;
        if (Result.IsNaN())
          break;;
  
        }
      return Result;
    }
  }

	/// <summary>
	/// Product, quotient or remainder of operands. The layout is the same as the additive node,
	/// with code 1 for '*', 2 for 'div' and 3 for 'mod'.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElMultiplicativeExprNode : TElXPathNode 
	{
    public TElMultiplicativeExprNode(TElXPath XPath) : base(XPath)
    {
      m_iNodeType = TXPNT.xpntMultiplicativeExprNode;
    }

    public override void Destroy()
    {
      // Nodes are at even indices and short operator codes at odd ones, so only every second entry
      // is destroyed.
      for (int i = 0; i <= m_listChields.Count - 1; i+=2)
      {
        TElXPathNode.DestroyNode((TElXPathNode) m_listChields[i]);
      }
      m_listChields.Clear();
      base.Destroy();
    }
    
    /// <summary>
    /// Splits at top-level '*' and at the words 'div' and 'mod', passing each piece to
    /// TElUnaryExprNode.CreateNode. A single piece is returned unwrapped, and any failed piece
    /// yields null after the partial node is destroyed.
    /// </summary>
    public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
    {
      string sTemp = null;
      
      int iBuff = -1;
      int iBuffHQ = -1;
      int iBuffBrace = 0;
      int iBuffBracket = 0;

      TElXPathNode Result = null;
      TElXPathNode NewChild;
      
      
      int iBegin = 0;      
      char Ch;
      int i;
      for (i = 0; i <= sQuery.Length - 1; i++)      
        {
        if (iBuff != -1)        
          {
          if (sQuery[i] == '\'')            
            iBuff = -1;
        } else if (iBuffHQ != -1) {
          if (sQuery[i] == '"')
            iBuffHQ = -1;
        } else {
          Ch = sQuery[i];
          switch (Ch) {
            case '\'':
              iBuff = i;
              break;              
            case '"':
              iBuffHQ = i;
              break;              
            case '(':
              ++iBuffBrace;
              break;
            case ')':
              --iBuffBrace;
              break;
            case '[':
              ++iBuffBracket;
              break;
            case ']':
              --iBuffBracket;
              break;
            // 'd' and 'm' start the checks for the keywords 'div' and 'mod'.
            case 'd':
            case 'm':
            case '*':
                    if ((iBuffBrace == 0) && (iBuffBracket == 0))
                    {
                        // A '*' splits when text precedes it since the last split. A keyword
                        // splits only when all of these hold: at least two characters precede it
                        // since then, the character before it is a space or ')', the letters spell
                        // 'mod' or 'div', and the next character is a space or '('. So "x mod 2"
                        // splits, but "model" and "xdiv 2" do not. The i < Length - 3 test keeps i
                        // + 3 inside the string.
                        if (((sQuery[i] == '*') && ((i - iBegin + 1) > 1) && (i < sQuery.Length)) || (((i - iBegin + 1) > 2) && ((sQuery[i - 1] == ' ') || (sQuery[i - 1] == ')')) && (i < sQuery.Length - 3) && ((sQuery[i + 3] == ' ') || (sQuery[i + 3] == '(')) && (((sQuery[i] == 'm') && (sQuery[i + 1] == 'o') && (sQuery[i + 2] == 'd')) || ((sQuery[i] == 'd') && (sQuery[i + 1] == 'i') && (sQuery[i + 2] == 'v')))))
                        {
                            sTemp = CutSpaceTail(CutSpaceHead(__Global.XElCopy(sQuery, iBegin, i - iBegin)));
                            if (sQuery[i] == '*')
                            {
                                if (sTemp.Length == 0 || sTemp[sTemp.Length - 1] == '@' || sTemp[sTemp.Length - 1] == '(' || sTemp[sTemp.Length - 1] == '[' || sTemp[sTemp.Length - 1] == '/' || (sTemp.Length > 1 && sTemp[sTemp.Length - 1] == ':' && sTemp[sTemp.Length - 1 - 1] == ':'))
                                    continue;
                            }

                            if (Result == null)
                                Result = new TElMultiplicativeExprNode(XPath);
                            NewChild = TElUnaryExprNode.CreateNode(sTemp, XPath);

                            if (NewChild == null)
                            {
                                DestroyNode(Result);
                                Result = null;
                                return Result;
                            }
                            Result.m_listChields.Add(NewChild);
                            if (sQuery[i] == '*')
                                Result.m_listChields.Add((short)1);
                            else if (sQuery[i] == 'd')
                                Result.m_listChields.Add((short)2);
                            else
                                Result.m_listChields.Add((short)3);

                            // A keyword spans three characters, so i moves to its last letter and
                            // the loop increment steps past it. For "6 div 2" the 'd' is at index
                            // 2, i becomes 4, iBegin becomes 5, and the final piece is " 2".
                            if (sQuery[i] != '*')
                                i += 2;
                            iBegin = i + 1;
                        }
                    }
                    break;
            }
          }
        ;
        }        
        // As in the additive parser, the final piece is the rest of the text with only leading
        // spaces cut.
        sTemp = CutSpaceHead(__Global.XElCopy(sQuery, iBegin, i - iBegin));
        NewChild = TElUnaryExprNode.CreateNode(sTemp, XPath);
        if (NewChild == null)
          {
          DestroyNode(Result);
          Result = null;
          return Result;
          }
          
        if (Result != null)
          {
          Result.m_listChields.Add(NewChild);
          } else
          Result = NewChild;
  
        SBUtils.__Global.ReleaseString(ref sTemp);
        return Result;
    }
    
    /// <summary>
    /// Runs the same left-to-right loop as the additive node, with multiplication, division and
    /// remainder, and stops at the first NaN.
    /// </summary>
    public TElNumber GetResNumber(SBXMLCore.TElXMLDOMNode Context, System.Collections.ArrayList List)
    {
      int iType = 0;
      System.Collections.ArrayList TmpList = null;
      TElBoolean TmpBool = null;
      TElNumber TmpNumber = null;
      TElString TmpStr = null;
      object Obj;
    
      TElNumber Result = new TElNumber();
      
      Result.m_bIsNaN = false;
      (m_listChields[0] as TElXPathNode).GetResult(Context, List, ref iType, ref TmpList, ref TmpBool, ref TmpNumber, ref TmpStr);

      if (iType == 0)
        TmpNumber = number_func(TmpList);
      else if (iType == 1)
        TmpNumber = number_func(TmpBool);
      else if (iType == 3)
        TmpNumber = number_func(TmpStr);

      if (TmpNumber.IsNaN())
        Result.m_bIsNaN = true;
      else
        Result.SetReal(TmpNumber.GetReal());
        
      Obj = TmpList; SBUtils.__Global.FreeAndNil(ref Obj); TmpList = (System.Collections.ArrayList) Obj;
      Obj = TmpBool; SBUtils.__Global.FreeAndNil(ref Obj); TmpBool = (TElBoolean) Obj;
      Obj = TmpNumber; SBUtils.__Global.FreeAndNil(ref Obj); TmpNumber = (TElNumber) Obj;
      Obj = TmpStr; SBUtils.__Global.FreeAndNil(ref Obj); TmpStr = (TElString) Obj;
        
      if (Result.IsNaN())
        return Result;
        
      for (int i = 1; i <= m_listChields.Count - 2; i+=2)
        {
        (m_listChields[i + 1] as TElXPathNode).GetResult(Context, List, ref iType, ref TmpList, ref TmpBool, ref TmpNumber, ref TmpStr);
        if (iType == 0)
          TmpNumber = number_func(TmpList);
        else if (iType == 1)
          TmpNumber = number_func(TmpBool);
        else if (iType == 3)
          TmpNumber = number_func(TmpStr);
  
        if (TmpNumber.IsNaN())
          Result.m_bIsNaN = true;
        else if ((short) m_listChields[i] == 1)
          Result.SetReal(Result.GetReal() * TmpNumber.GetReal());
        else if ((short) m_listChields[i] == 2) {
          // A zero divisor gives NaN instead of dividing.
          if (TmpNumber.GetReal() == 0) {
            Result.m_bIsNaN = true;
          } else {
          Result.SetReal(Result.GetReal() / TmpNumber.GetReal());
          }
        } else if ((short) m_listChields[i] == 3) {
          // 'mod' works on GetInteger of both sides and stores the remainder back as a real, so 7
          // mod 3 gives 7 % 3 = 1. A zero integer divisor gives NaN.
          if (TmpNumber.GetInteger() == 0) {
            Result.m_bIsNaN = true;
          } else {
            Result.SetReal(Result.GetInteger() % TmpNumber.GetInteger());
          }
        } else
          Result.m_bIsNaN = true;
          
        Obj = TmpList; SBUtils.__Global.FreeAndNil(ref Obj); TmpList = (System.Collections.ArrayList) Obj;
        Obj = TmpBool; SBUtils.__Global.FreeAndNil(ref Obj); TmpBool = (TElBoolean) Obj;
        Obj = TmpNumber; SBUtils.__Global.FreeAndNil(ref Obj); TmpNumber = (TElNumber) Obj;
        Obj = TmpStr; SBUtils.__Global.FreeAndNil(ref Obj); TmpStr = (TElString) Obj;
        if (Result.IsNaN())
          break;
        }
      return Result;
    }
  }

	/// <summary>
	/// Negation. It wraps a single operand when the text starts with '-'.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElUnaryExprNode : TElXPathNode 
	{
    public TElUnaryExprNode(TElXPath XPath) : base(XPath) {
        m_iNodeType = TXPNT.xpntUnaryExprNode;
    }

    /// <summary>
    /// Strips one leading '-' and the spaces after it, then parses the rest with
    /// TElUnionExprNode.CreateNode, so "- 3" becomes a unary node around the node for "3". Without
    /// a '-', the union node is returned unwrapped. Empty text or a failed inner parse returns
    /// null.
    /// </summary>
    public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
    {
      TElXPathNode Result = null;
      if (sQuery.Length == 0)
        return Result;

      if (sQuery[0] == '-')
        {
        TElXPathNode Temp = TElUnionExprNode.CreateNode(CutSpaceHead(__Global.XElCopy(sQuery, 1, sQuery.Length - 1)), XPath);
        if (Temp != null)
          {
          Result = new TElUnaryExprNode(XPath); 
          Result.m_listChields.Add(Temp);
          }
        } else
        Result = TElUnionExprNode.CreateNode(sQuery, XPath);
      
      return Result;
    }
    
    /// <summary>
    /// Evaluates the single child as a number and flips its sign flag rather than its digits.
    /// Returns null when there is no child or the child yields no number.
    /// </summary>
    public TElNumber GetResNumber(SBXMLCore.TElXMLDOMNode Context, System.Collections.ArrayList List)
    {
        TElNumber Result = null;
        
        if (m_listChields.Count > 0)
        {
            Result = (m_listChields[0] as TElXPathNode).GetResultNumber(Context, List);
            if (Result != null)
                Result.m_bIsNegatif = !Result.m_bIsNegatif;
        }

        return Result;
    }
  }

	/// <summary>
	/// A primary expression followed by predicates, such as "$x[1]". Nodes made by CreateNode hold
	/// exactly two children: the primary first, then the predicate.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElFilterExprNode : TElXPathNode
  {
    public TElFilterExprNode(TElXPath XPath) : base(XPath) 
    {
      m_iNodeType = TXPNT.xpntFilterExprNode;
    }

    /// <summary>
    /// Reads up to the first '/' outside quotes, parentheses and brackets, and returns the rest,
    /// from that '/' on, through sQueryTail. Text before the first top-level '[' is the primary
    /// expression, and everything from that '[' to the split point goes whole to
    /// TElPredicateNode.CreateNode. For "$x[1]/a", sPathExpr is "$x", sPredicates is "[1]" and
    /// sQueryTail is "/a". With no predicates, the primary node is returned unwrapped.
    /// </summary>
    public static TElXPathNode CreateNode(string sQuery, ref string sQueryTail, TElXPath XPath)
    {
      string sPathExpr = null;
      string sPredicates = null;
      TElXPathNode PE;
      try {
      int iBuff = -1;
      int iBuffHQ = -1;
      int iBuffBrace = 0;
      int iBuffBracket = 0;
      char Ch;
      int i;
      for (i = 0; i <= sQuery.Length - 1; i++)      
        {
        if (iBuff != -1)        
          {
          if (sQuery[i] == '\'')            
            iBuff = -1;

        } else if (iBuffHQ != -1) {
          if (sQuery[i] == '"')            
            iBuffHQ = -1;

        } else {
          Ch = sQuery[i];
          // The slash test needs both depths at zero, so a '/' inside "[a/b]" or "f(a/b)" does not
          // end the expression.
          if ((Ch == '/') && (iBuffBrace == 0) && (iBuffBracket == 0))
            break;
          switch (Ch) {
            case '\'' :
              iBuff = i;
              break;              
            case '"' :
              iBuffHQ = i;
              break;
            case '(' :
              ++iBuffBrace;
              break;
            case ')' :
              --iBuffBrace;
              break;
            case ']' :
              --iBuffBracket;
              break;
            case '[' :
              ++iBuffBracket;
              // Only the first top-level '[' marks where the primary ends; any later ones belong
              // to the predicate text.
              if ((iBuffBrace == 0) && (iBuffBracket == 1) && (__Global.ElLength(sPathExpr) == 0))
                sPathExpr = CutSpaceTail(__Global.XElCopy(sQuery, 0, i - 0));
              break;
            default:;
            break;
            }
          }        
        ;
        }
      
      // Unbalanced parentheses or brackets fail the parse and clear sQueryTail.
      if ((iBuffBrace == 0) && (iBuffBracket == 0))
        {
        sQueryTail = __Global.XElCopy(sQuery, i, sQuery.Length - (i - 0));
          // Only trailing spaces were cut from sPathExpr, so its length is still an index into
          // sQuery at which the predicate text, after any spaces, begins.
          if (__Global.ElLength(sPathExpr) == 0)
            sPathExpr = CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, 0, i - 0)));
          else 
            sPredicates = CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, sPathExpr.Length + 0, i - sPathExpr.Length)));
        } else 
        {
            PE = (null as TElXPathNode);
          sQueryTail = "";
            return PE;
        }
        
        TElXPathNode Temp = TElPrimaryExprNode.CreateNode(sPathExpr, XPath);
        if (Temp == null) 
        {
            PE = (null as TElXPathNode);
          sQueryTail = "";
            return PE;
        }
          
        if (__Global.ElLength(sPredicates) == 0)
        {
            PE = Temp;
            return PE;
        }
          
        PE = new TElFilterExprNode(XPath);
        PE.m_listChields.Add(Temp);
      
        if (__Global.ElLength(sPredicates) > 0)
        {
            Temp = TElPredicateNode.CreateNode(sPredicates, XPath);
            if (Temp == null)
            {
                DestroyNode(PE);
                PE = (null as TElXPathNode);
                return PE;
            }
            PE.m_listChields.Add(Temp);
        }
      }
      finally{
          // Runs on every return path, including the early null returns.
          SBUtils.__Global.ReleaseString(ref sPathExpr);
          SBUtils.__Global.ReleaseString(ref sPredicates);
      }
      return PE;
    }
  
    /// <summary>
    /// Handles each context node in turn. The primary child is evaluated on a one-node list, and a
    /// non-empty result is then filtered by the predicate child. Results are appended in context
    /// order with no duplicate removal. If either child returns null, evaluation stops and the
    /// collected list is released through FreeAndNil before it is returned.
    /// </summary>
    public System.Collections.ArrayList GetResList(System.Collections.ArrayList List)
    {
      object Obj;
      System.Collections.ArrayList Result = new System.Collections.ArrayList();
      for (int i = 0; i <= List.Count - 1; i++)
        {
        System.Collections.ArrayList NewList = new System.Collections.ArrayList();
        NewList.Add(List[i]);
        System.Collections.ArrayList TmpList = (m_listChields[0] as TElXPathNode).GetResultList(NewList);
        
          Obj = NewList; SBUtils.__Global.FreeAndNil(ref Obj); NewList = (System.Collections.ArrayList) Obj;
          if (TmpList == null)
          {
              Obj = Result; SBUtils.__Global.FreeAndNil(ref Obj); Result = (System.Collections.ArrayList) Obj;
              return Result;
          }

          if (TmpList.Count > 0)
          {
              System.Collections.ArrayList FPredicateContent = (m_listChields[1] as TElXPathNode).GetResultList(TmpList);
              Obj = TmpList; SBUtils.__Global.FreeAndNil(ref Obj); TmpList = (System.Collections.ArrayList) Obj;
              if (FPredicateContent == null)
              {
                  Obj = Result; SBUtils.__Global.FreeAndNil(ref Obj); Result = (System.Collections.ArrayList) Obj;
                  return Result;
              }

              for (int j = 0; j <= FPredicateContent.Count - 1; j++)
                  Result.Add(FPredicateContent[j]);

              Obj = FPredicateContent; SBUtils.__Global.FreeAndNil(ref Obj); FPredicateContent = (System.Collections.ArrayList) Obj;
          }
          else
          {
              // An empty primary result adds nothing; its list is still released.
              for (int j = 0; j <= TmpList.Count - 1; j++)
                  Result.Add(TmpList[j]);

              Obj = TmpList; SBUtils.__Global.FreeAndNil(ref Obj); TmpList = (System.Collections.ArrayList) Obj;
          }
        }
      return Result;
    }
  }

	/// <summary>
	/// Chooses the node type for a primary expression. CreateNode never returns an instance of this
	/// class itself.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPrimaryExprNode : TElXPathNode
  {
    public TElPrimaryExprNode(TElXPath XPath) : base (XPath)
    {
    }

    /// <summary>
    /// Trims the text and tries the parsers in a fixed order: a '$' variable; text wrapped in '('
    /// and ')', parsed as an or-expression without the outer pair; a quoted literal; a number; and
    /// finally a function call. The first parser that returns a node wins, so a function call is
    /// tried only after the literal and number parsers reject the text.
    /// </summary>
    public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
    {
      TElXPathNode Result = null;
      
      if (sQuery.Length == 0)
        return Result;
        
      sQuery = CutSpaceHead(CutSpaceTail(sQuery));

      Result = TElVariableReferenceNode.CreateNode(sQuery, XPath);
      if (Result == null)
        {
        if ((sQuery[0] == '(') && (sQuery[sQuery.Length - 1] == ')'))
          {
          Result = TElOrExprNode.CreateNode(CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, 1, sQuery.Length - 2))), XPath);
          if (Result == null)
            return Result;
          
          } else
          {
          Result = TElLiteralNode.CreateNode(sQuery, XPath);
          if (Result == null)
            {
            Result = TElNumberNode.CreateNode(sQuery, XPath);
            if (Result == null)
              Result = TElFunctionCallNode.CreateNode(sQuery, XPath);
            }
          }
        }
      
      return Result;
    }
  }

	/// <summary>
	/// Variable reference "$name" or "$prefix:name", resolved by name through m_XPath when
	/// evaluated.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElVariableReferenceNode : TElXPathNode
  {
    private string Prefix;
    private string LocalPart; 
    
    public TElVariableReferenceNode(TElXPath XPath) : base(XPath) 
    {
        m_iNodeType = TXPNT.xpntVariableReferenceNode;
        Prefix = SBXMLDefs.__Global.EmptyXMLString;
        LocalPart = SBXMLDefs.__Global.EmptyXMLString;
    }

    public override void Destroy() {
      SBUtils.__Global.ReleaseString(ref Prefix);
      SBUtils.__Global.ReleaseString(ref LocalPart);
      base.Destroy();
    }
  
    /// <summary>
    /// The text must start with '$'. The first name comes from GetNCName, which also updates sQuery
    /// through its ref parameter. If sQuery is then non-empty, it must start with ':' followed by a
    /// second name; the first name then becomes the prefix and the second the local part. Otherwise
    /// the single name is the local part and the prefix is empty.
    /// </summary>
    public static TElXPathNode CreateNode(string sQuery, TElXPath XPath) {
      string sTemp = null;
      TElXPathNode Result = null;
      
      if (sQuery.Length == 0)
        return Result;
      
      if (sQuery[0] != '$')
        return Result;
      
      string Pref = GetNCName(sQuery, ref sQuery);
      if (__Global.ElLength(Pref) == 0)
        return Result;
      
      if (__Global.ElLength(sQuery) > 0)
        {
        if (sQuery[0] != ':')
          return Result;
      
        sTemp = GetNCName(__Global.XElCopy(sQuery, 1, sQuery.Length - 1), ref sQuery);
        if (__Global.ElLength(sTemp) == 0)
          return Result;
      
        Result = new TElVariableReferenceNode(XPath);
        ((TElVariableReferenceNode) Result).Prefix = Pref;
        ((TElVariableReferenceNode) Result).LocalPart = sTemp;
        } else
        {
        Result = new TElVariableReferenceNode(XPath);
        ((TElVariableReferenceNode) Result).Prefix = "";
        ((TElVariableReferenceNode) Result).LocalPart = Pref;
        }
      
      SBUtils.__Global.ReleaseString(ref Pref);
      SBUtils.__Global.ReleaseString(ref sTemp);
      return Result;
    }
  
  /// <summary>
  /// Looks up "prefix:local", or just "local" when the prefix is empty, via GetVariableValue. It
  /// reports the value with the iType codes the arithmetic nodes read: 0 node list, 1 boolean, 2
  /// number, 3 string. All outputs are reset first, so an unknown variable leaves iType at -1 and
  /// every output null. A found value comes back as a new object with its fields copied, and a node
  /// set's items are copied into a new ArrayList.
  /// </summary>
  public void GetResultLocal(SBXMLCore.TElXMLDOMNode Context, System.Collections.ArrayList InList, ref int iType, ref System.Collections.ArrayList List, ref TElBoolean bBoolean, ref TElNumber nNumber, ref TElString sString)
    {
    string sQName = null;
    if (Prefix.Length > 0)
      sQName = Prefix + ":";
      
    sQName += LocalPart;
    object Var = m_XPath.GetVariableValue(sQName);
    
    iType = -1;
    List = null;
    bBoolean = null;
    nNumber = null;
    sString = null;
    
    if (Var == null)
      return;
      
    // Types are matched exactly with GetType(), so a value of a derived type matches no branch and
    // iType stays -1.
    if (Var.GetType() == typeof(SBXMLCore.TElXMLNodeSet))
      {
      iType = 0;
      List = new System.Collections.ArrayList();
      for (int i = 0; i <= (Var as SBXMLCore.TElXMLNodeSet).Count - 1; i++)
        List.Add((Var as SBXMLCore.TElXMLNodeSet)[i]);
      
      } else if (Var.GetType() == typeof(TElBoolean))
      {
      iType = 1;
      bBoolean = new TElBoolean();
      bBoolean.m_bValue = (Var as TElBoolean).m_bValue;
      bBoolean.m_bIsNaN = (Var as TElBoolean).m_bIsNaN;
      }
    else if (Var.GetType() == typeof(TElNumber))
      {
      iType = 2;
      nNumber = new TElNumber();
      nNumber.m_sInt = (Var as TElNumber).m_sInt;
      nNumber.m_sFraction = (Var as TElNumber).m_sFraction;
      nNumber.m_bIsNaN = (Var as TElNumber).m_bIsNaN;
      nNumber.m_bIsNegatif = (Var as TElNumber).m_bIsNegatif;
      }
    else if (Var.GetType() == typeof(TElString))
      {
      iType = 3;
      sString = new TElString();
      sString.m_sValue = (Var as TElString).m_sValue;
      sString.m_bIsNaN = (Var as TElString).m_bIsNaN;
      }

    SBUtils.__Global.ReleaseString(ref sQName);
    }
  }

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElLiteralNode : TElXPathNode
  {
    internal string sLiteral;
    
    public TElLiteralNode(TElXPath XPath) : base(XPath) 
    {
        m_iNodeType = TXPNT.xpntLiteralNode;
        sLiteral = SBXMLDefs.__Global.EmptyXMLString;
    }

    public override void Destroy() {
      SBUtils.__Global.ReleaseString(ref sLiteral);
      base.Destroy();
    }

    /// <summary>
    /// Trims the text and lets GetLiteral read one literal into sTemp. GetLiteral also updates
    /// sQuery, and the node is made only when nothing is left, so any text after the literal
    /// rejects it.
    /// </summary>
    public static TElXPathNode CreateNode(string sQuery, TElXPath XPath) {
      string sTemp = null;
      TElXPathNode Result = null;
      
      sQuery = CutSpaceHead(CutSpaceTail(sQuery));
      
      if (!GetLiteral(sQuery, ref sQuery, ref sTemp))
        return Result;
      
      if (sQuery.Length != 0)
        return Result;
      
      Result = new TElLiteralNode(XPath);
      ((TElLiteralNode) Result).sLiteral = sTemp;
      
      SBUtils.__Global.ReleaseString(ref sTemp);
      return Result;
    }
  }

	/// <summary>
	/// Numeric constant stored as separate strings of integer digits and fraction digits.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElNumberNode : TElXPathNode
  {
    internal TElNumber Number;
    
    public TElNumberNode(TElXPath XPath) : base(XPath) 
    {
      m_iNodeType = TXPNT.xpntNumberNode;
      Number = new TElNumber();
    }

    public override void Destroy() {
      object Obj = Number;
      SBUtils.__Global.FreeAndNil(ref Obj);
      Number = (TElNumber) Obj;
      base.Destroy();
    }

    /// <summary>
    /// Accepts only digits with at most one '.'. A sign, a space, any other character, a second
    /// point or a trailing point returns null. When the point is reached, the digits read so far
    /// become the integer part: "3.14" gives "3" and "14", ".5" gives "" and "5", and "12" gives
    /// "12" and "".
    /// </summary>
    public static TElXPathNode CreateNode(string sQuery, TElXPath XPath) {
      bool bPointFinded = false;
      string sTmpStr1 = "";
      string sTmpStr2 = "";
      TElXPathNode Result = null;

      if (sQuery.Length == 0)
        return Result;
      
      for (int i = 0; i <= sQuery.Length - 1; i++)      
        {
        if (sQuery[i] == '.')
          {

          if (bPointFinded)
            return Result;
          
          bPointFinded = true;
          sTmpStr1 = sTmpStr2;
          sTmpStr2 = "";

          } else if (IsDigit(sQuery[i]))
          sTmpStr2 += new string(sQuery[i], 1);
        else 
          return Result;
        }              
      
      if ((bPointFinded && (sTmpStr2.Length == 0)))
        return Result;
        
      if (!bPointFinded)
        {
        sTmpStr1 = sTmpStr2;
        sTmpStr2 = "";
        }

      Result = new TElNumberNode(XPath);
      ((TElNumberNode) Result).Number.m_sInt = sTmpStr1;
      ((TElNumberNode) Result).Number.m_sFraction = sTmpStr2;
      ((TElNumberNode) Result).Number.m_bIsNaN = false;
      
      SBUtils.__Global.ReleaseString(ref sTmpStr1);
      SBUtils.__Global.ReleaseString(ref sTmpStr2);
      return Result;
    }
      
    /// <summary>
    /// Returns a new TElNumber with the fields copied, so the caller can change or free it without
    /// altering the stored constant.
    /// </summary>
    public TElNumber GetResNumber()
    {
    TElNumber Result = new TElNumber();
    Result.m_sInt = Number.m_sInt;
    Result.m_sFraction = Number.m_sFraction;
    Result.m_bIsNaN = Number.m_bIsNaN;
    Result.m_bIsNegatif = Number.m_bIsNegatif;
    return Result;
    }
  }
}
