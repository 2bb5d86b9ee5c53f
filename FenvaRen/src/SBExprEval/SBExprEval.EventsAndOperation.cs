/*
 * Declares the expression evaluator's callback types for function calls and for reading and
 * setting variables, plus the COM-visible enum of its operators.
 */
using System;
using System.Runtime.InteropServices;

using SBConstants;
using SBTimer;
using SBUtils;

using SBConstants = SBConstants;
using SBTimer = SBTimer;
using SBUtils = SBUtils;


namespace SBExprEval
{
  /// <summary>
  /// The handler's returned object is the value of the call. Arguments carries the already supplied
  /// parameters.
  /// </summary>
  [ComVisible(true)]
  public delegate object TElExprFunctionCallEvent(object Sender, string ObjectName, string Name, object[] Arguments);

  [ComVisible(true)]
  public delegate object TElExprGetVariableEvent(object Sender, string ObjectName, string Name, object[] Index);

  /// <summary>
  /// Operators of the expression evaluator; Unknown marks the absence of an operator.
  /// </summary>
  [ComVisible(true)]
  public enum TElExprOperation
  {
    /// <summary>
    /// The members number from 0, so opEQ is 0, opStrCat is 15 and Unknown is 16.
    /// </summary>
    opEQ, opNotEqual,
    opGreaterEqual, opLessEqual, opGreater, opLess,
    opNot, opAnd, opOr,
    opUnaryMinus, opPlus, opSubtract, opMultiply, opDivide, opDiv,
    opStrCat, Unknown,
    /// <summary>
    /// opEqual is an alias with the same value as opEQ. Enum.ToString on 0 may return either name,
    /// so code should compare values, not names.
    /// </summary>
    opEqual = opEQ
  }

  [ComVisible(true)]
  public delegate void TElExprSetVariableEvent(object Sender, string ObjectName, string Name, object[] Index, object Value);
}
