/*
 * Maps an operator string from serialized data to a new, unfilled condition of the matching class,
 * which the caller then fills with unSerialize.
 */
using System;
using ni.game.logic;

namespace ni.utils.calc
{    
    public static class CalcConditionFabric
    {
        public static ICalcCondition create(LogicManager logicManager, string op)
        {
            switch (op)
            {
                case "AND":
                    return new AndCondition(logicManager);
                case "OR":
                    return new OrCondition(logicManager);
                case "=":
                    return new EqualCalcCondition(logicManager);
                case "<>":
                    return new NotEqualCalcCondition(logicManager);
                case ">=":
                    return new MoreOrEqualCalcCondition(logicManager);
                case "<=":
                    return new LessOrEqualCalcCondition(logicManager);
                case ">":
                    return new MoreCalcCondition(logicManager);
                case "<":
                    return new LessCalcCondition(logicManager);
            }

            // Matching is exact and case-sensitive. Any other string, including null, ends here.
            throw new ArgumentException(op + " not supported");
        }
    }
}
