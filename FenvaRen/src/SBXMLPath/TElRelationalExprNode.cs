/*
 * Parses and evaluates XPath relational chains built from '<', '>', '<=' and '>='. CreateNode
 * splits the query at top-level operators, parses each operand with
 * TElAdditiveExprNode.CreateNode, and stores operands and boxed short operator codes alternately
 * in m_listChields. When no operator is found, it returns the single additive node unwrapped.
 * GetResBoolean evaluates the operands left to right with GetResult and turns every compared value
 * into a number. It requires each adjacent pair to satisfy its operator and stops at the first
 * that fails. A value that passes is handed on as the left side of the next pair, and the rest are
 * freed as soon as their pair is decided.
 */
namespace SBXMLPath
{
	using System;
	using System.Runtime.InteropServices;
	
	using SBXMLCore;
	using SBUtils;
	using System.Collections;
	
 	//*****************************************************//
 	// class TElRelationalExprNode
 	[ComVisible(true)]     
 	public class TElRelationalExprNode : TElXPathNode
    {
        private const int xpntRelationalExprNode = 12;
        /// <summary>
        /// Operator codes placed between operands. They are read back with a (short) cast, so they
        /// must stay short values.
        /// </summary>
        private const short st_Less = 1;
        private const short st_Great = 2;
        private const short st_LessEq = 3;
        private const short st_GreatEq = 4;
        /// <summary>
        /// Value kinds reported by GetResult; each one selects which of the List, Bool, Number or
        /// Str slots is filled.
        /// </summary>
        private const int ptList = 0;
        private const int ptBoolean = 1;
        private const int ptNumber = 2;
        private const int ptString = 3;

        public TElRelationalExprNode(TElXPath XPath) : base(XPath)
        {
            m_iNodeType = (int)xpntRelationalExprNode;
        }
        
        public override void Destroy()
        {
            // Children alternate operand node and boxed operator code, so only even indexes hold
            // nodes to destroy.
            for(int i = 0; i < m_listChields.Count; i += 2)
            {
                DestroyNode(m_listChields[i] as TElXPathNode);
            }
            m_listChields.Clear();
            base.Destroy();
        }
        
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
                
                // While inside a quoted literal, characters up to the closing quote are skipped,
                // so operators inside strings never split.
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
                    case '<':
                    case '>':
                        { 
                        	// A '<' or '>' splits only at bracket and parenthesis depth zero, and
                        	// only when the segment has at least one character before it. An
                        	// operator at the very start of a segment is left in the operand text.
                        	if ((i - StrStart + 1 > 1) && ((i < sQuery.Length - 1) || 
                        	    (sQuery[i+1] != '=')) && (BracketLevel == 0) && (IndexLevel == 0))
	    				    {
	    				        // The left operand is the text from StrStart up to the operator,
	    				        // trimmed at both ends.
	    				        string StrExpr = CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, StrStart, i-StrStart)));
	    				        
	    				        if (Result == null)
	        	  				    Result = new TElRelationalExprNode(XPath);

	        	  				TElXPathNode PathNode = TElAdditiveExprNode.CreateNode(StrExpr, XPath);
	        	  				if (PathNode == null)
	        	  				{
        			     	        DestroyNode(Result);
        			     	        Result = null;
	        	  				    return Result;
	        	  				}
	        	  				    
	        	  				Result.m_listChields.Add(PathNode);
	        	  				    
		        	  			// A following '=' selects st_LessEq or st_GreatEq, and i steps
		        	  			// onto that '='.
		        	  			if (sQuery[i+1] == '=')
		        	  			{
		        	  			    if (sQuery[i] == '>')
		           				         Result.m_listChields.Add(st_GreatEq);
		        	  			    else
		           				        Result.m_listChields.Add(st_LessEq);

		        	  			    i++;
		        	  			}
		        	  			else if (sQuery[i] == '>')
		          				    Result.m_listChields.Add(st_Great);
		        	  			else
		           				    Result.m_listChields.Add(st_Less);
		        	  				    
	        	  				// i moves past the operator, and a further '=' right after the new
	        	  				// position is skipped as well. Setting StrStart to i and stepping
	        	  				// back once lets the loop increment land on the right operand's
	        	  				// first character. For "a<=b": i goes from 1 to 2 on the '=', then
	        	  				// to 3. StrStart becomes 3, and the next pass reads 'b'.
	        	  				i++;
	        	  				if ((i < sQuery.Length - 1) && (sQuery[i+1] == '='))
		    	  			        i++;
		    	  			        
 	   				        	StrStart = i;
 	   				        	i--;
	    				     }
                        	break; 
                   		}					
                }						
            }
            // The rest of the text after the last operator forms the final operand. Only leading
            // spaces are trimmed here.
            String StrExpr1 = CutSpaceHead(__Global.XElCopy(sQuery, StrStart, i-StrStart));

  		    TElXPathNode PathNode1 = TElAdditiveExprNode.CreateNode(StrExpr1, XPath);
  		    if (PathNode1 == null)
  		    {
 	     	    DestroyNode(Result);
 	     	    Result = null;
  		        return Result;
  		    }
  		        
  		    // Without any operator, the additive node is returned as the result itself.
  		    if (Result != null)
  		        Result.m_listChields.Add(PathNode1);
  		    else
  		       Result = PathNode1;

            SBUtils.__Global.ReleaseString(ref StrExpr1);
            
            return Result;
        }

        /// <summary>
        /// The result starts true, so zero pairs give true. Adjacent operands are compared pairwise
        /// and all comparisons are numeric. For "1 &lt; 2 &lt; 3" both pairs hold and it returns
        /// true. For "3 &lt; 2 &lt; 1" it stops after the first pair with false.
        /// </summary>
        public TElBoolean GetResBoolean(TElXMLDOMNode Context, ArrayList List)
        {
            TElRelationalExprNode self = this;
            TElBoolean Result = new TElBoolean();
	        Result.m_bValue = true;
            Result.m_bIsNaN = false;
            
       		int PrevType = 0; ArrayList PrevList = null; TElBoolean PrevBool = null; TElNumber PrevNumber = null; TElString PrevStr = null;
    		int CurType = 0; ArrayList CurList = null; TElBoolean CurBool = null; TElNumber CurNumber = null; TElString CurStr = null;

     	    (m_listChields[0] as TElXPathNode). GetResult(Context, List, ref PrevType, ref PrevList, ref PrevBool, ref PrevNumber, ref PrevStr);
     	    
     	    int i = 1;
         	// This loop test has no result check; a failing pair leaves through the break below.
         	while (i <= m_listChields.Count - 2)
         	{
            	(m_listChields[i+1] as TElXPathNode). GetResult(Context, List, ref CurType, ref CurList, ref CurBool, ref CurNumber, ref CurStr);
   				
   				// When node sets are involved, the comparison holds if any node of one side satisfies
   				// the operator against any node of the other. The inner break leaves true, and the
   				// outer check then stops the scan.
   				if (PrevType == (int)ptList)
				{
				    if (CurType == (int)ptList)
				    {
				        // Two node sets give false unless some pair of node numbers satisfies the
				        // operator, and empty sets give false. For {1,5} > {3}, the pair (1,3)
				        // fails and (5,3) holds, so the result is true.
				        Result.m_bValue = false;
				        for(int i1 = 0; i1 <= PrevList.Count - 1; i1++)
				        {
		    				for(int j1 = 0; j1 <= CurList.Count - 1; j1++)
				            {
				            	PrevNumber = self. number_func(PrevList[i1] as TElXMLDOMNode);
		    					CurNumber = self. number_func(CurList[j1] as TElXMLDOMNode);
				                
				                // Both temporaries are freed before moving to the next pair, because the
				                // normal free at the end of the loop body is skipped on this path.
				                if ((PrevNumber.IsNaN() == true) || (CurNumber.IsNaN() == true))
				                {
    		    					FreeAndNil(ref PrevNumber);
   		        					FreeAndNil(ref CurNumber);
       	       	                    
           	   		            Result.m_bValue = false;
				                    continue;
				                }
				                
				                // The operator code at i picks the comparison, always on the real
				                // values from GetReal.
				                if (((short)m_listChields[i] == st_Great))
				                    Result.m_bValue = PrevNumber.GetReal() > CurNumber.GetReal();
				                else if (((short)m_listChields[i] == st_GreatEq))
				                    Result.m_bValue = PrevNumber.GetReal() >= CurNumber.GetReal();
				                else if (((short)m_listChields[i] == st_Less))
				                    Result.m_bValue = PrevNumber.GetReal() < CurNumber.GetReal();
				                else if (((short)m_listChields[i] == st_LessEq))
				                    Result.m_bValue = PrevNumber.GetReal() <= CurNumber.GetReal();
        		    					
    		    				FreeAndNil(ref PrevNumber);
   		        				FreeAndNil(ref CurNumber);
				                
				                if (Result.m_bValue) break;
   		        			}

				            if (Result.m_bValue) break;
				        }
				    }
				    else
				    {
				    	// A node set against a scalar converts a boolean or string to a number
				    	// once, before the scan; a number is used as is. NaN on either side makes
				    	// that node fail.
				    	if (CurType == (int)ptBoolean)
				    	    CurNumber = self. number_func(CurBool);
				    	else if (CurType == (int)ptString)
				    	    CurNumber = self. number_func(CurStr);
				    	    
				        Result.m_bValue = false;
				        for(int i1 = 0; i1 <= PrevList.Count - 1; i1++)
		    			{
				    		PrevNumber = self. number_func(PrevList[i1] as TElXMLDOMNode); 
   		    				    
				            if ((PrevNumber.IsNaN() == true) || (CurNumber.IsNaN() == true))
				            {
    		    				FreeAndNil(ref PrevNumber);
       	       	                    
       	   		                Result.m_bValue = false;
				                continue;
				            }
				                
				            if (((short)m_listChields[i] == st_Great))
				                Result.m_bValue = PrevNumber.GetReal() > CurNumber.GetReal();
				            else if (((short)m_listChields[i] == st_GreatEq))
				                Result.m_bValue = PrevNumber.GetReal() >= CurNumber.GetReal();
				            else if (((short)m_listChields[i] == st_Less))
				                Result.m_bValue = PrevNumber.GetReal() < CurNumber.GetReal();
				            else if (((short)m_listChields[i] == st_LessEq))
				                Result.m_bValue = PrevNumber.GetReal() <= CurNumber.GetReal();
       		    				    
    		    			FreeAndNil(ref PrevNumber);
				            
				            if (Result.m_bValue) break;
				        }
					   
						// Only a converted number is freed here. An original number stays in
						// CurNumber for the hand-off below.
						if ((CurType == (int)ptBoolean) || (CurType == (int)ptString))
			               	FreeAndNil(ref CurNumber);
				    }
				}
				else
				{
				    // A boolean or string on the left is converted to a number here, so every
				    // branch below compares numbers.
				    if (PrevType == (int)ptBoolean)
				        PrevNumber = self. number_func(PrevBool);
				    else if (PrevType == (int)ptString)
				        PrevNumber = self. number_func(PrevStr);
				        
			        if (CurType == (int)ptList)
			        {
				        Result.m_bValue = false;
				        for(int j1 = 0; j1 <= CurList.Count - 1; j1++)
		    			{
		    				CurNumber = self. number_func(CurList[j1] as TElXMLDOMNode); 
		    				    
				            // Scalar against node set: true as soon as one node's number satisfies
				            // the operator; NaN on either side skips that node.
				            if ((PrevNumber.IsNaN() == true) || (CurNumber.IsNaN() == true))
				            {
        			            Result.m_bValue = false;
								FreeAndNil(ref CurNumber);
	                            
        		                continue;
	                        }
				                
				            if (((short)m_listChields[i] == st_Great))
				                Result.m_bValue = PrevNumber.GetReal() > CurNumber.GetReal();
				            else if (((short)m_listChields[i] == st_GreatEq))
				                Result.m_bValue = PrevNumber.GetReal() >= CurNumber.GetReal();
				            else if (((short)m_listChields[i] == st_Less))
				                Result.m_bValue = PrevNumber.GetReal() < CurNumber.GetReal();
				            else if (((short)m_listChields[i] == st_LessEq))
				                Result.m_bValue = PrevNumber.GetReal() <= CurNumber.GetReal();
       		    				    
    		    			FreeAndNil(ref CurNumber);
				            
				            if (Result.m_bValue) break;
				        }
				    }
				    else
				    {
						if (CurType == (int)ptBoolean)
				    	    CurNumber = self. number_func(CurBool);
				    	else if (CurType == (int)ptString)
				    	    CurNumber = self. number_func(CurStr);
    		    				    
			            // Two scalars compare once, and NaN on either side gives false.
			            if ((PrevNumber.IsNaN() == true) || (CurNumber.IsNaN() == true))
				            Result.m_bValue = false;
			            else
			            {
				            if (((short)m_listChields[i] == st_Great))
				                Result.m_bValue = PrevNumber.GetReal() > CurNumber.GetReal();
				            else if (((short)m_listChields[i] == st_GreatEq))
				                Result.m_bValue = PrevNumber.GetReal() >= CurNumber.GetReal();
				            else if (((short)m_listChields[i] == st_Less))
				                Result.m_bValue = PrevNumber.GetReal() < CurNumber.GetReal();
				            else if (((short)m_listChields[i] == st_LessEq))
				                Result.m_bValue = PrevNumber.GetReal() <= CurNumber.GetReal();
			            }
				            
						if ((CurType == (int)ptBoolean) || (CurType == (int)ptString))
			               	FreeAndNil(ref CurNumber);
				    }
				    
				    // The converted left number is freed. When PrevType is number, PrevNumber is
				    // the original and is released below with the rest of the left value.
				    if ((PrevType == (int)ptBoolean) || (PrevType == (int)ptString))
				        FreeAndNil(ref PrevNumber);
    		    }
            	
                // The left value has served its only pair and is released by its kind.
                if (PrevType == (int)ptList)
                    FreeAndNil(ref PrevList);
                else if (PrevType == (int)ptBoolean)
                    FreeAndNil(ref PrevBool);
                else if (PrevType == (int)ptNumber)
                    FreeAndNil(ref PrevNumber);
                else if (PrevType == (int)ptString)
                    FreeAndNil(ref PrevStr);
                    
                // On success, the right value and its ownership become the left side of the next
                // operator.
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
                    // On failure, the right value is freed and the chain ends with false.
                    if (CurType == (int)ptList)
                        FreeAndNil(ref CurList);
                    else if (CurType == (int)ptBoolean)
                        FreeAndNil(ref CurBool);
                    else if (CurType == (int)ptNumber)
                        FreeAndNil(ref CurNumber);
                    else if (CurType == (int)ptString)
                        FreeAndNil(ref CurStr);
                    break;
                }
            }
        
            // All four slots are passed, so whichever one holds the last surviving left value is
            // released.
            FreeAndNil(ref PrevList);
            FreeAndNil(ref PrevBool);
            FreeAndNil(ref PrevNumber);
            FreeAndNil(ref PrevStr);
            
	        return Result;
  	    }

        /// <summary>
        /// Passes a typed reference through the library's object-typed by-ref call and casts back
        /// whatever it leaves, giving null for anything that is not a T.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object Temp = Obj;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Obj = Temp as T;
        }
    }		
    // end of TElRelationalExprNode class
}
