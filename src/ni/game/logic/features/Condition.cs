/*
 * A single gate that joins the given ConditionBlock in its constructor; checkAllConditions
 * evaluates that whole block, not only this condition.
 */
using App.Collections;
using ni.utils.str;

namespace ni.game.logic.features
{
    public class Condition
    {
        private bool context;
        public readonly BoolCallback check;

        private readonly ConditionBlock myConditionBlock;

        public Str type;

        public Condition(ConditionBlock conditionBlock, BoolCallback checkDelegate = null)
        {
            myConditionBlock = conditionBlock;
            myConditionBlock.myConditions.Add(this);
            if (checkDelegate != null)
            {
                check = checkDelegate;
            }
            else
            {
                // With no delegate, check returns context, which is true only while this
                // instance's own checkAllConditions runs. Such a condition therefore passes only
                // when it triggered the evaluation.
                check = delegate { return context; };
            }
        }

        public bool checkAllConditions()
        {
            context = true;
            bool result = myConditionBlock.checkAllConditions();
            context = false;
            return result;
        }
    }
}
