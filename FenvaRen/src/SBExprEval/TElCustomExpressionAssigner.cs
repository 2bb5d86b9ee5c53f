/*
 * Parses and runs one statement: either "variable = expression" or a bare function call, ended by
 * a space, a semicolon or the end of the text. InternalPrepare builds the expression tree into
 * FRoot, and for an assignment it keeps the target in FVariable. Execute evaluates FRoot and hands
 * the value to that target. When TElCustomExpressionAssigners creates the assigner through
 * SetText, the assigner parses the list's shared text at the list's cursor. It then forwards every
 * function call, variable read and variable write to that list; without a list, the base evaluator
 * handles them.
 */
using System;
using System.Runtime.InteropServices;

using System.ComponentModel;

using SBExprEval;


using SBUtils;


using SBStrUtils;



namespace SBExprEval
{
    [ComVisibleAttribute(true)] [ToolboxItemAttribute(false)]
    public class TElCustomExpressionAssigner : TElExpressionEvaluator
    {
        /// <summary>
        /// Assignment target. It is null when the statement is a bare function call, and that
        /// call's result is then discarded.
        /// </summary>
        private TElVariableExpNode FVariable;
        /// <summary>
        /// Owning list, set only by SetText. While it is non-null, it receives all function and
        /// variable callbacks.
        /// </summary>
        private TElCustomExpressionAssigners FParent;

        /// <summary>
        /// Parses one statement starting at CurrPos and leaves CurrPos just past its terminator,
        /// which lets the list walk a text holding several statements. Every malformed case throws
        /// EElExprParsingError. For "x = 1; y = 2" read from 0, the '=' at index 2 is consumed and
        /// the right side is parsed from index 4. If parsing stops at the ';' at index 5, CurrPos
        /// ends at 6.
        /// </summary>
        protected internal void InternalPrepare(ref int CurrPos)
        {
            TElCustomExpressionAssigner __self = this;
            TElCustomExpressionEvaluator.SkipSpace(FExpression, ref CurrPos);
            // TokPos keeps the start of the current token, so an error message reports where the
            // bad token began.
            int TokPos = CurrPos;
            TElCustomExpNode RN = __self.ExtractNamedNode(FExpression, ref CurrPos);
            if (RN != null)
            {
                if (RN is TElVariableExpNode)
                {
                    FVariable = RN as TElVariableExpNode;
                    TElCustomExpressionEvaluator.SkipSpace(FExpression, ref CurrPos);
                    // The length check comes first, so a name at the very end of the text reports
                    // a missing assignment instead of indexing past the string.
                    if (CurrPos >= FExpression.Length || FExpression[CurrPos] != '=')
                    {
                        throw new EElExprParsingError(null, "%s expected but \"%s\" found", "Assignment", TElCustomExpressionEvaluator.ExtractLiteralOrOperation(FExpression, ref CurrPos), CurrPos);
                    }

                    CurrPos++;
                    TElCustomExpressionEvaluator.SkipSpace(FExpression, ref CurrPos);
                    TokPos = CurrPos;
                    FRoot = __self.Parse(FExpression, ref CurrPos, " ;", 100);
                    if (FRoot == null)
                    {
                        throw new EElExprParsingError(null, "%s expected but \"%s\" found", "Expression", TElCustomExpressionEvaluator.ExtractLiteralOrOperation(FExpression, ref TokPos), TokPos);
                    }

                }
                else
                if (RN is TElFunctionExpNode)
                {
                    FVariable = null;
                    FRoot = RN;
                }
                else
                {
                    throw new EElExprParsingError(null, "%s expected but \"%s\" found", "Variable or function", TElCustomExpressionEvaluator.ExtractLiteralOrOperation(FExpression, ref TokPos), TokPos);
                }

                TElCustomExpressionEvaluator.SkipSpace(FExpression, ref CurrPos);
                if (!TElCustomExpressionEvaluator.EOL(FExpression, CurrPos, " ;"))
                {
                    throw new EElExprParsingError(null, "%s expected but \"%s\" found", "Semicolon", TElCustomExpressionEvaluator.ExtractLiteralOrOperation(FExpression, ref CurrPos), CurrPos);
                }

                // Steps over the terminator so the next statement starts after it.
                CurrPos++;
            }
            else
            {
                throw new EElExprParsingError(null, "%s expected but \"%s\" found", "Variable or function", TElCustomExpressionEvaluator.ExtractLiteralOrOperation(FExpression, ref TokPos), TokPos);
            }

        }

        /// <summary>
        /// Clearing FRoot makes the next Execute parse the new text again.
        /// </summary>
        protected internal override void SetExpression(string Value)
        {
            FExpression = Value;
            FRoot = null;
            FVariable = null;
        }

        /// <summary>
        /// Parses from position 0. Text after the first statement's terminator is not examined.
        /// </summary>
        protected internal override void Prepare()
        {
            TElCustomExpressionAssigner __self = this;
            int InternalPos = 0;
            __self.InternalPrepare(ref InternalPos);
        }

        /// <summary>
        /// FExpression must hold the whole shared text while parsing, because CurrPos is an offset
        /// into it. Afterwards it is narrowed to the slice that was consumed. For "a=1;b=2" read
        /// from 0, if parsing stops at the ';' at index 3, the first assigner keeps "a=1;".
        /// </summary>
        protected internal virtual void SetText(TElCustomExpressionAssigners Parent, string Value, ref int CurrPos)
        {
            TElCustomExpressionAssigner __self = this;
            FParent = Parent;
            int OldPos = CurrPos;
            FExpression = Value;
            __self.InternalPrepare(ref CurrPos);
            FExpression = SBStrUtils.__Global.StringSubstring(Value, OldPos, CurrPos - OldPos);
        }

        protected internal override object GetFunctionResult(string ObjectName, string Name, object[] Arguments)
        {
            object ___Result = default(object);
            if (FParent != null)
            {
                ___Result = FParent.GetFunctionResult(ObjectName, Name, Arguments);
            }
            else
            {
                ___Result = base.GetFunctionResult(ObjectName, Name, Arguments);
            }

            return ___Result;
        }

        protected internal override object GetVariableValue(string ObjectName, string Name, object[] Index)
        {
            object ___Result = default(object);
            if (FParent != null)
            {
                ___Result = FParent.GetVariableValue(ObjectName, Name, Index);
            }
            else
            {
                ___Result = base.GetVariableValue(ObjectName, Name, Index);
            }

            return ___Result;
        }

        protected internal override void SetVariableValue(string ObjectName, string Name, object[] Index, object Value)
        {
            if (FParent != null)
            {
                FParent.SetVariableValue(ObjectName, Name, Index, Value);
            }
            else
            {
                base.SetVariableValue(ObjectName, Name, Index, Value);
            }

        }

        public TElCustomExpressionAssigner(SBUtils.TSBComponentBase Owner) : base(Owner)
        {
        }

        public TElCustomExpressionAssigner() : base()
        {
        }

        /// <summary>
        /// <para>This method executes the assigner. Read "Assigner Expressions Syntax" section for more details on every assigner type.</para>
        /// </summary>
        public void Execute()
        {
            // Parsing waits until the first Execute when no tree exists yet, so a parse error
            // surfaces here.
            if (FRoot == null)
            {
                Prepare();
            }

            if (FRoot != null)
            {
                object computedValue = FRoot.GetValue();
                if (FVariable != null)
                {
                    FVariable.SetValue(computedValue);
                }

            }

        }
    }
}
