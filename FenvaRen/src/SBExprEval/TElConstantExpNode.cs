/*
 * Leaf node that holds a literal fixed at construction; GetValue returns that same value every
 * time without calling the evaluator.
 */
namespace SBExprEval
{
    class TElConstantExpNode : TElCustomExpNode
    {
        object FValue;

        public TElConstantExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, object aValue) : base(aEvaluator, BegPos, EndPos)
        {
            FValue = aValue;
        }

        public override object GetValue()
        {
            return FValue;
        }
    }
}
