/*
 * Function-call node: every GetValue gathers the parameters and asks the owning evaluator's
 * GetFunctionResult, so the function runs again on each evaluation.
 */
namespace SBExprEval
{
    class TElFunctionExpNode : TElParametrizedExpNode
    {
        public override object GetValue()
        {
            TElFunctionExpNode __self = this;
            return FEvaluator.GetFunctionResult(__self.ObjectName, __self.Name, __self.GetParameters());
        }

        public TElFunctionExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, string FullName) : base(aEvaluator, BegPos, EndPos, FullName)
        {
        }
    }
}
