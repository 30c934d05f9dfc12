/*
 * Evaluates conditions in insertion order and stops at the first failing check, so an empty block
 * passes. Conditions add themselves to myConditions from their constructor.
 */
using System.Collections.Generic;
using ni.utils.str;

namespace ni.game.logic.features
{
    public class ConditionBlock
    {
        public readonly List<Condition> myConditions = new List<Condition>();

        public bool checkAllConditions()
        {
            for (int i = 0; i < myConditions.Count; ++i)
            {
                Condition condition = myConditions[i];
                if (!condition.check())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
