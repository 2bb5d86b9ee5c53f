/*
 * Evaluator that adds a fixed set of built-in functions and a local variable dictionary on top of
 * TElExpressionEvaluator. GetFunctionResult upper-cases the called name and sends DATEBEFORE,
 * DATEAFTER, DATEDIFF, STRINGCONTAINS, STRINGINDEXOF, TRUNC, ROUND and ABS to private handlers.
 * Any other non-empty name is passed on to the base class. GetVariableValue looks a name up in the
 * Variables dictionary first and asks the base class only when the name is absent. The dictionary
 * is created in the constructor and freed in Destroy, so Variables can be used only between those
 * two calls.
 */
using System;
using System.Runtime.InteropServices;

using System.ComponentModel;

using SBExprEval;


using SBDictionary;


using SBStrUtils;



namespace SBExprEval
{
    [ComVisibleAttribute(true)] [ToolboxItemAttribute(true)]
    public class TElBuiltinExpressionEvaluator : TElExpressionEvaluator
    {
        /// <summary>
        /// Variables owned by this evaluator. An entry found here wins over anything the base class
        /// would supply for the same name.
        /// </summary>
        private TElDictionary FVarList;

        /// <summary>
        /// Rounds its single argument with Math.Round's default midpoint-to-even rule, so 2.5 gives
        /// 2 and 3.5 gives 4, and returns an int. The argument is unboxed as double, so any other
        /// boxed type raises InvalidCastException.
        /// </summary>
        private object HandleRound(object[] Arguments)
        {
            if (Arguments == null || (Arguments.Length != 1))
            {
                throw new EElExprCalcError(null, "Wrong number of parameters, passed to %s", "Round");
            }

            return (int)Math.Round((double)Arguments[0]);
        }

        /// <summary>
        /// Drops the fractional part toward zero, so -2.7 gives -2, and returns an int. Like Round,
        /// it needs exactly one argument, and that argument must be a boxed double.
        /// </summary>
        private object HandleTrunc(object[] Arguments)
        {
            if (Arguments == null || (Arguments.Length != 1))
            {
                throw new EElExprCalcError(null, "Wrong number of parameters, passed to %s", "Trunc");
            }

            return (int)Math.Truncate((double)Arguments[0]);
        }

        private object HandleAbs(object[] Arguments)
        {
            if (Arguments == null || (Arguments.Length != 1))
            {
                throw new EElExprCalcError(null, "Wrong number of parameters, passed to %s", "Abs");
            }

            // Unlike Round and Trunc, the result stays a double, so Abs of -2.5 gives 2.5.
            return Math.Abs((double)Arguments[0]);
        }

        private object HandleDateBefore(object[] Arguments)
        {
            DateTime v1 = default(DateTime);
            DateTime v2 = default(DateTime);
            __Global.ExtractDateParams(Arguments, "DateBefore", ref v1, ref v2);
            return SBUtils.__Global.DateTimeBefore(v1, v2);
        }

        private object HandleDateAfter(object[] Arguments)
        {
            DateTime v1 = default(DateTime);
            DateTime v2 = default(DateTime);
            __Global.ExtractDateParams(Arguments, "DateAfter", ref v1, ref v2);
            return SBUtils.__Global.DateTimeAfter(v1, v2);
        }

        /// <summary>
        /// Always returns a non-negative TimeSpan, because the earlier value is subtracted from the
        /// later one. Swapping the two arguments therefore does not change the result.
        /// </summary>
        private object HandleDateDiff(object[] Arguments)
        {
            DateTime v1 = default(DateTime);
            DateTime v2 = default(DateTime);
            __Global.ExtractDateParams(Arguments, "DateDiff", ref v1, ref v2);
            if (v1 > v2)
            {
                return v1 - v2;
            }
            else
            {
                return v2 - v1;
            }
        }

        /// <summary>
        /// Needs at least two arguments and ignores any after the second. An argument that is not a
        /// string reaches StringIndexOf as null because of the as casts.
        /// </summary>
        private object HandleStringContains(object[] Arguments)
        {
            if (Arguments == null || (Arguments.Length < 2))
            {
                throw new EElExprCalcError(null, "Wrong number of parameters, passed to %s", "StringContains");
            }

            string S = Arguments[0] as string;
            string subS = (Arguments[1] as string);
            return (SBStrUtils.__Global.StringIndexOf(S, subS) >= 0);
        }

        private object HandleStringIndexOf(object[] Arguments)
        {
            if (Arguments == null || (Arguments.Length < 2))
            {
                throw new EElExprCalcError(null, "Wrong number of parameters, passed to %s", "StringIndexOf");
            }

            string S = Arguments[0] as string;
            string subS = (Arguments[1] as string);
            return SBStrUtils.__Global.StringIndexOf(S, subS) - 0;
        }

        /// <summary>
        /// Built-in names are matched before the base class is asked, so a base function with one
        /// of these names is never reached through this override. An empty name skips the base
        /// class and returns null.
        /// </summary>
        protected internal override object GetFunctionResult(string ObjectName, string Name, object[] Arguments)
        {
            TElBuiltinExpressionEvaluator __self = this;
            object ___Result = default(object);
            // Upper-casing makes the built-in names case-insensitive, so round, Round and ROUND
            // all reach HandleRound.
            string v1 = SBStrUtils.__Global.StringToUpper(Name);
            if (v1 == "DATEBEFORE") 	{
            ___Result = __self.HandleDateBefore(Arguments);
        }	else if (v1 == "DATEAFTER")
            	{
            		___Result = __self.HandleDateAfter(Arguments);
        		} else if (v1 == "DATEDIFF")
            		{
            			___Result = __self.HandleDateDiff(Arguments);
        			} else if (v1 == "STRINGCONTAINS")
            			{
            				___Result = __self.HandleStringContains(Arguments);
        				} else if (v1 == "STRINGINDEXOF")
            				{
            					___Result = __self.HandleStringIndexOf(Arguments);
        					} else if (v1 == "TRUNC")
            					{
            						___Result = __self.HandleTrunc(Arguments);
        						} else if (v1 == "ROUND")
            						{
            							___Result = __self.HandleRound(Arguments);
        							} else if (v1 == "ABS")
            							{
            								___Result = __self.HandleAbs(Arguments);
        								} else if (!SBStrUtils.__Global.StringIsEmpty(v1))
            								 {
            									 ___Result = base.GetFunctionResult(ObjectName, Name, Arguments);
        									 }
            return ___Result;
        }

        protected internal override object GetVariableValue(string ObjectName, string Name, object[] Index)
        {
            object ___Result = default(object);
            object val = null;
            // Only a name that is missing from the dictionary falls through to the base lookup.
            if (FVarList.TryGetValue(Name, ref val))
            {
                ___Result = val;
            }
            else
            {
                ___Result = base.GetVariableValue(ObjectName, Name, Index);
            }

            return ___Result;
        }

        public TElBuiltinExpressionEvaluator() : base()
        {
            FVarList = new TElDictionary();
        }

        /// <summary>
        /// Frees the dictionary before the base teardown. The field is then reassigned from the ref
        /// variable, so it holds whatever FreeAndNil leaves there.
        /// </summary>
        public override void Destroy()
        {
            object __obj = FVarList;
            SBUtils.__Global.FreeAndNil(
                ref __obj);
            FVarList = (TElDictionary)__obj;
            base.Destroy();
        }

        /// <summary>
        /// <para>The dictionary of variables available to expressions.</para>
        /// </summary>
        public TElDictionary Variables
        {
            get
            {
                return FVarList;
            }

        }

    }
}
