using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using System.ComponentModel;

using SBExprEval;


using SBUtils;



namespace SBExprEval
{
    [ComVisibleAttribute(true)] [ToolboxItemAttribute(false)]
    public class TElExpressionAssigners : TElCustomExpressionAssigners
    {
        private TElExprFunctionCallEvent FOnFunctionCall;
        private TElExprGetVariableEvent FOnGetVariable;
        private TElExprSetVariableEvent FOnSetVariable;

        public TElExpressionAssigners(SBUtils.TSBComponentBase Owner) : base(Owner)
        {
        }

        public TElExpressionAssigners() : base()
        {
        }

        protected internal override object GetFunctionResult(string ObjectName, string Name, object[] Arguments)
        {
            object ___Result = default(object);
            if (FOnFunctionCall != null)
            {
                // When several handlers are attached to the event, only the last handler's return
                // value is used.
                ___Result = FOnFunctionCall(this, ObjectName, Name, Arguments);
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
            if (FOnGetVariable != null)
            {
                // A handler replaces the base lookup completely, so returning null makes the
                // variable read as null.
                ___Result = FOnGetVariable(this, ObjectName, Name, Index);
            }
            else
            {
                ___Result = base.GetVariableValue(ObjectName, Name, Index);
            }

            return ___Result;
        }

        protected internal override void SetVariableValue(string ObjectName, string Name, object[] Index, object Value)
        {
            if (FOnSetVariable != null)
            {
                // When a set handler is attached, the base write is skipped entirely.
                FOnSetVariable(this, ObjectName, Name, Index, Value);
            }
            else
            {
                base.SetVariableValue(ObjectName, Name, Index, Value);
            }

        }

        /// <summary>
        /// <para>Occurs when a function is evaluated by the parser.</para>
        /// <para>Event handlers should process the function according to their own needs.</para>
        /// </summary>
        public event TElExprFunctionCallEvent OnFunctionCall
        {
            add
            {
                FOnFunctionCall = (TElExprFunctionCallEvent)Delegate.Combine(FOnFunctionCall, value);
            }

            remove
            {
                FOnFunctionCall = (TElExprFunctionCallEvent)Delegate.Remove(FOnFunctionCall, value);
            }

        }

        /// <summary>
        /// <para>Occurs before adding when a variable is parsed by the expression parser.</para>
        /// <para>Event handlers should process process the variable getting according to their own needs.</para>
        /// </summary>
        public event TElExprGetVariableEvent OnGetVariable
        {
            add
            {
                FOnGetVariable = (TElExprGetVariableEvent)Delegate.Combine(FOnGetVariable, value);
            }

            remove
            {
                FOnGetVariable = (TElExprGetVariableEvent)Delegate.Remove(FOnGetVariable, value);
            }

        }

        /// <summary>
        /// <para>Occurs before adding when a variable is parsed by the expression parser.</para>
        /// <para>Event handlers should process process the variable setting according to their own needs.</para>
        /// </summary>
        public event TElExprSetVariableEvent OnSetVariable
        {
            add
            {
                FOnSetVariable = (TElExprSetVariableEvent)Delegate.Combine(FOnSetVariable, value);
            }

            remove
            {
                FOnSetVariable = (TElExprSetVariableEvent)Delegate.Remove(FOnSetVariable, value);
            }

        }

    }
}
