/*
 * Keeps an ordered list of assigners parsed from a single text of semicolon-separated statements
 * and runs them in that order. Setting Text frees the previous assigners, then creates one
 * TElCustomExpressionAssigner per statement. Each new assigner parses from a shared cursor and is
 * linked back to this list. Those assigners call the virtual GetFunctionResult, GetVariableValue
 * and SetVariableValue here, which by default return null or do nothing. TElExpressionAssigners
 * overrides them to call its OnFunctionCall, OnGetVariable and OnSetVariable handlers when those
 * are set.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using System.ComponentModel;

using SBExprEval;


using SBUtils;


using SBStrUtils;



namespace SBExprEval
{
    [ComVisibleAttribute(true)] [ToolboxItemAttribute(false)]
    public class TElCustomExpressionAssigners : TSBComponentBase
    {
        /// <summary>
        /// Owned list. Clean frees each entry, and Destroy frees the list itself.
        /// </summary>
        private ArrayList FAssigners = new ArrayList();
        private string FText;
        /// <summary>
        /// Copied into each assigner when Text is parsed, so a later change affects only the next
        /// parse.
        /// </summary>
        protected internal bool FTreatEmptyAsFalse = true;

        public TElCustomExpressionAssigners(SBUtils.TSBComponentBase Owner)
        {
        }

        public TElCustomExpressionAssigners() : this(null)
        {
        }

        private int GetCount()
        {
            return FAssigners.Count;
        }

        /// <summary>
        /// Frees every assigner and empties the list. With no entries the loop body never runs,
        /// because the upper bound is -1. With three entries the bound becomes 3 and i visits 0, 1
        /// and 2.
        /// </summary>
        protected internal void Clean()
        {
            int v1 = FAssigners.Count - 1;
            int i = 0;
            if (i <= v1)
            {
            v1++;
            do {
            
                    (FAssigners[i] as TElCustomExpressionAssigner).Free();
                    FAssigners[i] = null;
                i++;
            } while(i != v1);
        }

            FAssigners.Clear();
        }

        protected internal virtual void SetText(string Value)
        {
            TElCustomExpressionAssigners __self = this;
            // Old assigners are freed and FText is updated before parsing. If a statement then
            // fails to parse, the exception propagates with the new text's earlier statements
            // already in the list.
            Clean();
            FText = Value;
            int pos = 0;
            for (; ; )
            {
                TElCustomExpressionAssigner RA = new TElCustomExpressionAssigner();
                TElCustomExpressionEvaluator.SkipSpace(Value, ref pos);
                RA.TreatEmptyAsFalse = FTreatEmptyAsFalse;
                // Once only whitespace remains, the unused assigner is freed and parsing stops, so
                // an empty text yields zero assigners.
                if (TElCustomExpressionEvaluator.EOL(Value, pos, SBStrUtils.__Global.EmptyString))
                {
                    RA.Free();
                    break;
                }

                // Advances pos past the statement and its terminator, ready for the next round.
                RA.SetText(this, Value, ref pos);
                FAssigners.Add(RA);
            }

        }

        protected internal virtual object GetFunctionResult(string ObjectName, string Name, object[] Arguments)
        {
            return null;
        }

        protected internal virtual object GetVariableValue(string ObjectName, string Name, object[] Index)
        {
            return null;
        }

        protected internal virtual void SetVariableValue(string ObjectName, string Name, object[] Index, object Value)
        {
        }

        public override void Destroy()
        {
            TElCustomExpressionAssigners __self = this;
            Clean();
            object __obj = FAssigners;
            SBUtils.__Global.FreeAndNil(
                ref __obj);
            FAssigners = (System.Collections.ArrayList)__obj;
            base.Destroy();
        }

        /// <summary>
        /// <para>Executes assigners one by one.</para>
        /// </summary>
        public void Execute()
        {
            // Runs the assigners in text order; an empty list does nothing, and an exception from
            // one assigner stops all the ones after it.
            int v4 = FAssigners.Count - 1;
            int i = 0;
            if (i <= v4)
            {
            v4++;
            do {
            
                    (FAssigners[i] as TElCustomExpressionAssigner).Execute();
                i++;
            } while(i != v4);
        }
        }

        /// <summary>
        /// <para>Use Count to get the number of assigners in the assignlist. Different assigners in the list are separated by semicolons.</para>
        /// </summary>
        public int Count
        {
            get
            {
                TElCustomExpressionAssigners __self = this;
                return __self.GetCount();
            }

        }

        /// <summary>
        /// <para>The string containing the expression. Different assigners in the assignlist expression are separated by semicolons. Each assigner is the variable name and expression, separated by equals sign.</para>
        /// </summary>
        public string Text
        {
            get
            {
                return FText;
            }

            // Assigning re-parses at once, so a syntax error is thrown from this setter.
            set
            {
                SetText(value);
            }
            
        }

        /// <summary>
        /// <para>Specifies whether empty string should be treated as False by logical operators or not.</para>
        /// </summary>
        public bool TreatEmptyAsFalse
        {
            get
            {
                return FTreatEmptyAsFalse;
            }

            set
            {
                FTreatEmptyAsFalse = value;
            }
            
        }

    }
}
