/*
 * Parses and evaluates XPath equality chains built from '=' and '!=' operators. CreateNode scans
 * the query outside quotes, parentheses and square brackets and hands each operand's text to
 * TElRelationalExprNode.CreateNode. It stores the operands and boxed short operator codes
 * alternately in m_listChields. When no operator is found, it returns the single relational node
 * itself. GetResBoolean evaluates the operands left to right through GetResult and compares each
 * adjacent pair under the operator between them, stopping at the first pair that fails, so its
 * result is true only when every pair holds. It frees each intermediate value once that value is
 * no longer needed.
 */
namespace SBXMLPath
{
	using System;
	using System.Runtime.InteropServices;
	
	using SBXMLCore;
	using SBUtils;
	using System.Collections;
	
 	//*****************************************************//
 	// class TElEqualityExprNode
 	[ComVisible(true)]     
 	public class TElEqualityExprNode : TElXPathNode
    {
        private const int xpntEqualityExprNode = 11;
        /// <summary>
        /// Operator codes stored between operands in m_listChields. GetResBoolean reads them back
        /// with a (short) cast, so they must stay short values.
        /// </summary>
        private const short st_Equal = 1;
        private const short st_NotEqual = 2;

        public TElEqualityExprNode(TElXPath XPath) : base(XPath)
        {
        	m_iNodeType = (int)xpntEqualityExprNode;
        }
        
        public override void Destroy()
        {
            // Children alternate operand node and boxed operator code, so only even indexes hold
            // nodes to destroy. Clear drops the codes.
            for(int i = 0; i < m_listChields.Count; i += 2)
            {
                DestroyNode(m_listChields[i] as TElXPathNode);
            }
            m_listChields.Clear();
            base.Destroy();
         }
         
        /// <summary>
        /// Returns null when any operand fails to parse, destroying the partly built equality node.
        /// For "a != b", the left copy ends before the '!' and trims to "a", and st_NotEqual is
        /// added. The scan then resumes after the '=', and the remaining " b" becomes the last
        /// operand "b".
        /// </summary>
        public static TElXPathNode CreateNode(String sQuery, TElXPath XPath)
        {
            int StrStart = 0;
            int SingleCommaPos = -1;
            int DoubleCommaPos = -1;
            int BracketLevel = 0;
            int IndexLevel = 0;
             
	        TElXPathNode Result = null;
            int i;
        
            for(i = 0; i <= __Global.ElLength(sQuery) - 1; i++)
    		{			
                
                // Inside a quoted literal, every character up to the matching closing quote is
                // skipped. This keeps an '=' in "'a=b'" from splitting the expression.
                if (SingleCommaPos != -1)
                {
    			    if (sQuery[i] == '\'') 
    			        SingleCommaPos = -1;
    			    continue;
                }
            
                if (DoubleCommaPos != -1)
                {
    			    if (sQuery[i] == '\"') 
    			        DoubleCommaPos = -1;
    			    continue;
                }
                
                switch (sQuery[i])
                {
                    case '\'': 
                        {
                     		SingleCommaPos = i; 
                     		break; 
                   		}
                    case '\"':
                        { 
                        	DoubleCommaPos = i;
                        	break; 
                   		}
                    // Bracket and parenthesis depths are tracked so an '=' inside a predicate or
                    // call, as in "x[@y=1]" or "f(a=b)", stays inside one operand.
                    case '[': 
                        { 
                        	IndexLevel++; 
                        	break; 
                   		}
                    case ']':
                        { 
                        	IndexLevel--; 
                        	break;
                   		}
                    case '(':
                        { 
                        	BracketLevel++; 
                        	break; 
                   		}
                    case ')':
                        { 
                        	BracketLevel--; 
                        	break; 
                   		}
                    case '=':
                        { 
                        	// An '=' splits only at depth zero, when it is not the last character,
                        	// and when it is not part of "<=" or ">=". The segment must also have
                        	// text before it: at least two characters, or exactly one that is not
                        	// '!'. So a leading "=" or "!=" is not taken as an operator.
                        	if (((i - StrStart + 1 > 2) || 
	    				         (i - StrStart + 1 <= 2) && (i - StrStart + 1 > 1) && (sQuery[i-1] != '!'))
	    				        && (i < sQuery.Length - 1) 
	    				        && ((sQuery[i-1] == '!') || ((sQuery[i-1] != '<') && (sQuery[i-1] != '>')))
	    				        && (BracketLevel == 0) && (IndexLevel == 0))
	    				        {
	    	   				        string StrExpr;
	    	   				        // For "!=" the copy takes one character fewer, leaving the '!'
	    	   				        // out of the left operand. The text is then trimmed at both
	    	   				        // ends.
	    	   				        if (sQuery[i-1] == '!')
	    	   				            StrExpr = CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, StrStart, i-1-StrStart)));
	    	   				        else
	    	   				            StrExpr = CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, StrStart, i-StrStart)));
	    	   				        
	    	   				        // The equality node is only created at the first operator
	    	   				        // found, which is why operator-free text yields the relational
	    	   				        // node directly.
	    	   				        if (Result == null)
	        	  				        Result = new TElEqualityExprNode(XPath);
	        	  				        
	        	  				    TElXPathNode PathNode = TElRelationalExprNode.CreateNode(StrExpr, XPath);
	        	  				    if (PathNode == null)
	        	  				    {
        				     	        DestroyNode(Result);
        				     	        Result = null;
	        	  				        return Result;
	        	  				    }
	        	  				        
	        	  				    // The left operand is added before its operator code, keeping
	        	  				    // operands at even indexes and codes at odd ones.
	        	  				    Result.m_listChields.Add(PathNode);
	        	  				     
                                    if (sQuery[i-1] == '!')
                                        Result.m_listChields.Add(st_NotEqual);
                                    else
                                        Result.m_listChields.Add(st_Equal);
	        	  				        
	        	  				    // The next operand starts just after this '='.
	        	  				    StrStart = i + 1;
	        	  				}
                        	break; 
                   		}
                }						
            }
            
			// After the loop, i equals the query length, so this copies everything after the last
			// operator. Only leading spaces are trimmed here.
			String StrExpr1 = CutSpaceHead(__Global.XElCopy(sQuery, StrStart, i-StrStart));

  		    TElXPathNode PathNode1 = TElRelationalExprNode.CreateNode(StrExpr1, XPath);
  		    if (PathNode1 == null)
  		    {
 	     	    DestroyNode(Result);
 	     	    Result = null;
  		        return Result;
  		    }
  		        
  		    // With no operator seen, the lone relational node is returned unwrapped.
  		    if (Result != null)
  		        Result.m_listChields.Add(PathNode1);
  		    else
  		       Result = PathNode1;

            SBUtils.__Global.ReleaseString(ref StrExpr1);
            
            return Result;
        }

        /// <summary>
        /// GetResult reports its value kind as 0 node set, 1 boolean, 2 number or 3 string, filling
        /// the matching slot. The result starts true and not NaN, so zero operator pairs give true.
        /// For "a = b != c", a is compared with b and, only if that holds, b is compared with c;
        /// the outcome of the first comparison is not itself compared with c.
        /// </summary>
        public TElBoolean GetResBoolean(TElXMLDOMNode Context, ArrayList List)
        {
            TElEqualityExprNode self = this;
            TElBoolean Result = new TElBoolean();
	        Result.m_bValue = true;
            Result.m_bIsNaN = false;
            
       		int PrevType = 0; ArrayList PrevList = null; TElBoolean PrevBool = null; TElNumber PrevNumber = null; TElString PrevStr = null;
    		int CurType = 0; ArrayList CurList = null; TElBoolean CurBool = null; TElNumber CurNumber = null; TElString CurStr = null;
     		
     	    (m_listChields[0] as TElXPathNode). GetResult(Context, List, ref PrevType, ref PrevList, ref PrevBool, ref PrevNumber, ref PrevStr);
     	    
     	    int i = 1;
         	// i always points at an operator code, and its right operand sits at i+1. The
         	// condition ends evaluation at the first failed pair.
         	while ( (i <= m_listChields.Count - 2) && (Result.m_bValue == true) )
         	{
            		(m_listChields[i+1] as TElXPathNode). GetResult(Context, List, ref CurType, ref CurList, ref CurBool, ref CurNumber, ref CurStr);
            		// Each branch below computes the equality outcome for this pair. A "!=" is
            		// applied afterwards by inverting it, and bAny, true only for '=', is the
            		// outcome that ends a node-set scan early.
            		Result.m_bValue = false;
            		bool bAny = (short)m_listChields[i] == st_Equal;
 	   	
   			        if (PrevType == 0)
      			    {
                		if (CurType == 0)
                		{
                			// Two node sets compare equal if some pair of string values matches.
                			// For "!=", whose outcome is inverted below, the scan instead stops at
                			// the first pair that differs, so it holds if some pair differs. Empty
                			// sets make both false. The same any-pair rule is used for a set against
                			// a number or a string below.
                			Result.m_bValue = !bAny;
                		    for(int i1 = 0; i1 <= PrevList.Count - 1; i1++)
                		    {
                		    	TElString NodeStr1 = self. string_func(PrevList[i1] as TElXMLDOMNode);
                		    	for(int j1 = 0; j1 <= CurList.Count - 1; j1++)
                		    	{
                		    	    TElString NodeStr2 = self. string_func(CurList[j1] as TElXMLDOMNode);
                		    	    if (NodeStr1.GetValue() == NodeStr2.GetValue())
                		    	        Result.m_bValue = true;
                		    	    else
                		    	        Result.m_bValue = false;
                		    	    FreeAndNil(ref NodeStr2);
                		    	    	    
                		    	    if (Result.m_bValue == bAny)
                		    	        break;
                		    	}
                		    	FreeAndNil(ref NodeStr1);

                		    	if (Result.m_bValue == bAny)
                		    	    break;
                		    }
                		}
                		else if (CurType == 1)
                		{
                			// Node set against boolean: the result defaults to false from above.
                			// An empty set equals a false or NaN boolean. Otherwise each node's
                			// boolean is compared, and the scan stops at the first mismatch, so
                			// the test holds only when every node matches; no bAny early exit is
                			// used here.
                			if ((PrevList.Count == 0) && ((CurBool.IsNaN() == true) || (CurBool.GetValue() == false)))
                			    Result.m_bValue = true;
                		    for(int i1 = 0; i1 <= PrevList.Count - 1; i1++)
                		    {
                		    	PrevBool = self. boolean_func(PrevList[i1] as TElXMLDOMNode); 
                		    	if ((PrevBool.IsNaN() == false) && (CurBool.IsNaN() == false) && (PrevBool.GetValue() == CurBool.GetValue()))
                		    	    Result.m_bValue = true;
                		    	else
                		    	    Result.m_bValue = false;
                		    	    
                		    	FreeAndNil(ref PrevBool);
                		    	
                		    	if (!Result.m_bValue)
                		    	    break;
                		    }
                		}
                		else if (CurType == 2)
                		{
                			// An empty node set counts as equal to zero or NaN; otherwise
                			// some node's number must match. NaN never equals anything.
                			Result.m_bValue = !bAny;
                			// For "!=" against 0 with an empty set, this gives true, which the
                			// inversion below turns into false.
                			if ((PrevList.Count == 0) && ((CurNumber.IsNaN() == true) || (CurNumber.GetReal() == 0)))
                			    Result.m_bValue = true;
                		    for(int i1 = 0; i1 <= PrevList.Count - 1; i1++)
                		    {
                		    	PrevNumber = self. number_func(PrevList[i1] as TElXMLDOMNode);
                		    	if ((PrevNumber.IsNaN() == false) && (CurNumber.IsNaN() == false) && (PrevNumber.GetReal() == CurNumber.GetReal()))
                		    	    Result.m_bValue = true;
                		    	else
                		    	    Result.m_bValue = false;
                		    	    
                		    	FreeAndNil(ref PrevNumber);
                		    	
                		    	if (Result.m_bValue == bAny)
                		    	    break;
                		    }
                		}
                		else if (CurType == 3)
                		{
                			Result.m_bValue = !bAny;
                			// An empty set equals a NaN, null or zero-length string. Otherwise
                			// some node's string value must equal the string.
                			if ((PrevList.Count == 0) && ((CurStr.IsNaN() == true) || (CurStr.GetValue() == null) || (CurStr.GetValue().Length == 0)))
                			    Result.m_bValue = true;
                		    for(int i1 = 0; i1 <= PrevList.Count - 1; i1++)
                		    {
                		    	PrevStr = self. string_func(PrevList[i1] as TElXMLDOMNode); 
                		    	if ((PrevStr.IsNaN() == false) && (CurStr.IsNaN() == false) && (PrevStr.GetValue() == CurStr.GetValue()))
                		    	    Result.m_bValue = true;
                		    	else
                		    	    Result.m_bValue = false;
                		    	    
                		    	FreeAndNil(ref PrevStr);
                		    	
                		    	if (Result.m_bValue == bAny)
                		    	    break;
                		    }
                		}
                 	}
        	   	else if (PrevType == 1)
                    {
                		if (CurType == 0)
                		{
                			// Same rule as the set-against-boolean case above with the sides
                			// swapped: every node's boolean must match.
                			if ((CurList.Count == 0) && ((PrevBool.IsNaN() == true) || (PrevBool.GetValue() == false)))
                			    Result.m_bValue = true;
                		    for(int j1 = 0; j1 <= CurList.Count - 1; j1++)
                		    {
                		    	CurBool = self. boolean_func(CurList[j1] as TElXMLDOMNode);
                		    	if ((PrevBool.IsNaN() == false) && (CurBool.IsNaN() == false) && (PrevBool.GetValue() == CurBool.GetValue()))
                		    	    Result.m_bValue = true;
                		    	else
                		    	    Result.m_bValue = false;
                		    	    
                		    	FreeAndNil(ref CurBool);

                		    	if (!Result.m_bValue)
                		    	    break;
                		    }
                		}
                     	else
                		{
                    		// Boolean against number or string: the right value is converted with
                    		// boolean_func, while a boolean on the right is used as is. The
                    		// converted boolean is freed at once. CurType still names the original
                    		// value, which is what moves into the Prev slots later.
                    		if (CurType == 2)
                    		    CurBool = self. boolean_func(CurNumber);
                    		else if (CurType == 3)
                    		    CurBool = self. boolean_func(CurStr);
                    		    
                    		if ((PrevBool.IsNaN() == false) && (CurBool.IsNaN() == false) && (PrevBool.GetValue() == CurBool.GetValue()))
                    		    Result.m_bValue = true;
                    		else
                    		    Result.m_bValue = false;
                    		    
                    		if (  ((CurType == 2) || (CurType == 3)) && (CurBool != null) )
                    		    FreeAndNil(ref CurBool);
                        }
                    }
                    else if (PrevType == 2)
                    {
                		if (CurType == 0)
                		{
                			// Number against node set, with the same any-node rule and empty-set
                			// handling as the set-against-number case.
                			Result.m_bValue = !bAny;
                			if ((CurList.Count == 0) && ((PrevNumber.IsNaN() == true) || (PrevNumber.GetReal() == 0)))
                			    Result.m_bValue = true;
                		    for(int j1 = 0; j1 <= CurList.Count - 1; j1++)
                		    {
                		    	CurNumber = self. number_func(CurList[j1] as TElXMLDOMNode); 
                		    	if ((PrevNumber.IsNaN() == false) && (CurNumber.IsNaN() == false) && (PrevNumber.GetReal() == CurNumber.GetReal()))
                		    	    Result.m_bValue = true;
                		    	else
                		    	    Result.m_bValue = false;
                		    	    
                		    	FreeAndNil(ref CurNumber); 

                		    	if (Result.m_bValue == bAny)
                		    	    break;
                		    }
                		}
                		else if (CurType == 1)
                		{
                		    // Number against boolean compares as booleans. The converted value in
                		    // the PrevBool slot is freed here, and PrevNumber is freed later
                		    // because PrevType stays 2.
                		    PrevBool = self. boolean_func(PrevNumber); 
                		    if ((PrevBool.IsNaN() == false) && (CurBool.IsNaN() == false) && (PrevBool.GetValue() == CurBool.GetValue()))
                		    	Result.m_bValue = true;
                		    else
                		    	Result.m_bValue = false;
                		    	    
                		    FreeAndNil(ref PrevBool); 
                		}
                		else
                		{
                		    // Number against number or string compares numerically, converting
                		    // only a string. NaN on either side makes the pair unequal.
                		    if (CurType == 3)
                		    	CurNumber = self. number_func(CurStr);
                    		    
                		    if ((PrevNumber.IsNaN() == false) && (CurNumber.IsNaN() == false) && (PrevNumber.GetReal() == CurNumber.GetReal()))
                		    	Result.m_bValue = true;
                		    else
                		    	Result.m_bValue = false;
                		    	    
                		    if ((CurType == 3) && (CurNumber != null))
                		    	FreeAndNil(ref CurNumber);
                		}
                    }
                    else if (PrevType == 3)
                    {
                    	if (CurType == 0)
                		{
                			Result.m_bValue = !bAny;
                			// An empty set equals a NaN, null or zero-length string on the left.
                			// Otherwise some node's string value must match.
                			if ((CurList.Count == 0) && ((PrevStr.IsNaN() == true) || (PrevStr.GetValue() == null) || (PrevStr.GetValue().Length == 0)))
                			    Result.m_bValue = true;
                		    for(int j1 = 0; j1 <= CurList.Count - 1; j1++)
                		    {
                		    	CurStr = self. string_func(CurList[j1] as TElXMLDOMNode); 
                		    	if ((PrevStr.IsNaN() == false) && (CurStr.IsNaN() == false) && (PrevStr.GetValue() == CurStr.GetValue()))
                		    	    Result.m_bValue = true;
                		    	else
                		    	    Result.m_bValue = false;
                		    	    
                		    	FreeAndNil(ref CurStr);

                		    	if (Result.m_bValue == bAny)
                		    	    break;
                		    }
                		}
                		else if (CurType == 1)
                		{
                		    // String against boolean converts the string with boolean_func. The
                		    // temporary is freed here, and PrevStr itself is released later.
                		    PrevBool = self. boolean_func(PrevStr); 
                		    if ((PrevBool.IsNaN() == false) && (CurBool.IsNaN() == false) && (PrevBool.GetValue() == CurBool.GetValue()))
                		    	Result.m_bValue = true;
                		    else
                		    	Result.m_bValue = false;
                		    	    
                		    FreeAndNil(ref PrevBool); 
                		}
                		else if (CurType == 2)
                		{
                		    // String against number converts the string with number_func and
                		    // compares real values.
                		    PrevNumber = self. number_func(PrevStr);
                    		    
                		    if ((PrevNumber.IsNaN() == false) && (CurNumber.IsNaN() == false) && (PrevNumber.GetReal() == CurNumber.GetReal()))
                		    	Result.m_bValue = true;
                		    else
                		    	Result.m_bValue = false;
                		    	    
                   		    FreeAndNil(ref PrevNumber); 
                		}
                		else if (CurType == 3)
                		{
                			// Two strings compare by value; NaN on either side makes them unequal.
                			if ((PrevStr.IsNaN() == false) && (CurStr.IsNaN() == false) && (PrevStr.GetValue() == CurStr.GetValue()))
                			    Result.m_bValue = true;
                		    else
                		    	Result.m_bValue = false;
                		}
                    }

                    // The operator code is read again here to apply "!=" by inverting the equality
                    // outcome.
                    if ((short)m_listChields[i] == st_NotEqual)
                        Result.m_bValue = !Result.m_bValue;
                        
                    // The left value has served its only pair, so it is released by its kind.
                    if (PrevType == 0)
                        FreeAndNil(ref PrevList);
                    else if (PrevType == 1)
                        FreeAndNil(ref PrevBool);
                    else if (PrevType == 2)
                        FreeAndNil(ref PrevNumber);
                    else if (PrevType == 3)
                        FreeAndNil(ref PrevStr);
                        
                    // On success, the right value becomes the left value of the next pair.
                    // Ownership moves with it, so it is not freed here.
                    if (Result.m_bValue == true)
                    {
                    	PrevType = CurType;
                    	PrevList = CurList;
            	  		PrevBool = CurBool;
               	  		PrevNumber = CurNumber;
               	  		PrevStr = CurStr;
               	  		i += 2;
               	  	}
                    else
                    {
                        // On failure, the right value is freed too and evaluation ends with false.
                        if (CurType == 0)
                            FreeAndNil(ref CurList);
                        else if (CurType == 1)
                            FreeAndNil(ref CurBool);
                        else if (CurType == 2)
                            FreeAndNil(ref CurNumber);
                        else if (CurType == 3)
                            FreeAndNil(ref CurStr);
                        break;
                    }
            }
        
            // All four slots are passed, so whichever one holds the last left value is released
            // without checking PrevType.
            FreeAndNil(ref PrevList);
            FreeAndNil(ref PrevBool);
            FreeAndNil(ref PrevNumber);
            FreeAndNil(ref PrevStr);
        
	        return Result;
  	    }

        /// <summary>
        /// Lets typed references go through the library's object-typed by-ref call. The reference
        /// goes out through an object local, and whatever the call leaves there is cast back, with
        /// any value that is not a T becoming null.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object Temp = Obj;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Obj = Temp as T;
        }
    }		
    // end of TElEqualityExprNode class
}
