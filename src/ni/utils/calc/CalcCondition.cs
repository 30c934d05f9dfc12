/*
 * Conditions that compare a calc variable with a stored value, plus an OR group. Each comparison
 * class converts both the stored value and the variable's current value to float and tests one
 * relation. Its operator string goes to BinaryCalcCondition and is the same key
 * CalcConditionFabric.create uses to rebuild it. OrCondition holds child conditions, forwards
 * listening to each one, and passes if any child passes. It serializes the children as a nested
 * array, which unSerialize rebuilds through the factory.
 */
using System;
using System.Collections.Generic;
using ni.game.logic;
using ni.utils.math;
using ni.serialization;

namespace ni.utils.calc
{
    /// <summary>
    /// Равно
    /// </summary>
    public class EqualCalcCondition : BinaryCalcCondition
    {
        /// <summary>
        /// The full constructor binds a variable and a value. CalcConditionFabric.create uses the
        /// short form, and OrCondition.unSerialize then calls unSerialize on the result.
        /// </summary>
        public EqualCalcCondition(LogicManager logicManager, CalcVarBase var, IComparable value) : base(logicManager, var, value, "=")
        {
        }

        public EqualCalcCondition(LogicManager logicManager) : base(logicManager, "=")
        {
        }

        public override bool check()
        {
            float value = TypeConvert.asFloat(getValue());
            float variableValue = TypeConvert.asFloat(getCalcVar().getValue());
            // Compares the two floats exactly, with no tolerance.
            return value.CompareTo(variableValue) == 0;
        }
    }

    /// <summary>
    /// Меньше
    /// </summary>
    public class LessCalcCondition : BinaryCalcCondition
    {
        public LessCalcCondition(LogicManager logicManager, CalcVarBase var, IComparable value) : base(logicManager, var, value, "<")
        {
        }

        public LessCalcCondition(LogicManager logicManager) : base(logicManager, "<")
        {
        }

        public override bool check()
        {
            float value = TypeConvert.asFloat(getValue());
            float variableValue = TypeConvert.asFloat(getCalcVar().getValue());
            // The stored value is on the left, so CompareTo > 0 means the variable is below it.
            // For example, value 5 and variable 3 give 5.CompareTo(3) = 1, which is true.
            return value.CompareTo(variableValue) > 0;
        }
    }

    /// <summary>
    /// Меньше или равно
    /// </summary>
    public class LessOrEqualCalcCondition : BinaryCalcCondition
    {
        public LessOrEqualCalcCondition(LogicManager logicManager, CalcVarBase var, IComparable value) : base(logicManager, var, value, "<=")
        {
        }

        public LessOrEqualCalcCondition(LogicManager logicManager) : base(logicManager, "<=")
        {
        }

        public override bool check()
        {
            float value = TypeConvert.asFloat(getValue());
            float variableValue = TypeConvert.asFloat(getCalcVar().getValue());
            // Passes when the variable is at or below the stored value. Value 5 with variable 5
            // gives 0, which is true.
            return value.CompareTo(variableValue) >= 0;
        }
    }

    /// <summary>
    /// Больше
    /// </summary>
    public class MoreCalcCondition : BinaryCalcCondition
    {
        public MoreCalcCondition(LogicManager logicManager, CalcVarBase var, IComparable value) : base(logicManager, var, value, ">")
        {
        }

        public MoreCalcCondition(LogicManager logicManager) : base(logicManager, ">")
        {
        }

        public override bool check()
        {
            float value = TypeConvert.asFloat(getValue());
            float variableValue = TypeConvert.asFloat(getCalcVar().getValue());
            // Passes when the variable is above the stored value. Value 5 with variable 7 gives
            // -1, which is true.
            return value.CompareTo(variableValue) < 0;
        }
    }

    /// <summary>
    /// Больше или равно
    /// </summary>
    public class MoreOrEqualCalcCondition : BinaryCalcCondition
    {
        public MoreOrEqualCalcCondition(LogicManager logicManager, CalcVarBase var, IComparable value) : base(logicManager, var, value, ">=")
        {
        }

        public MoreOrEqualCalcCondition(LogicManager logicManager) : base(logicManager, ">=")
        {
        }

        public override bool check()
        {
            float value = TypeConvert.asFloat(getValue());
            float variableValue = TypeConvert.asFloat(getCalcVar().getValue());
            // Passes when the variable is at or above the stored value.
            return value.CompareTo(variableValue) <= 0;
        }
    }

    /// <summary>
    /// Не равно
    /// </summary>
    public class NotEqualCalcCondition : BinaryCalcCondition
    {
        public NotEqualCalcCondition(LogicManager logicManager, CalcVarBase var, IComparable value) : base(logicManager, var, value, "<>")
        {
        }

        public NotEqualCalcCondition(LogicManager logicManager) : base(logicManager, "<>")
        {
        }

        public override bool check()
        {
            float value = TypeConvert.asFloat(getValue());
            float variableValue = TypeConvert.asFloat(getCalcVar().getValue());
            // This is the negation of the exact equality used by EqualCalcCondition.
            return !(value.CompareTo(variableValue) == 0);
        }
    }

    /// <summary>
    /// ИЛИ
    /// </summary>
    public class OrCondition : ICalcCondition, ISerializable
    {
        /// <summary>
        /// Held only so unSerialize can pass it to the factory when rebuilding children.
        /// </summary>
        LogicManager myLogicManager;

        List<ICalcCondition> myConditions = new List<ICalcCondition>();

        public OrCondition(LogicManager logicManager)
        {
            myLogicManager = logicManager;
        }

        public void addCondition(ICalcCondition condition)
        {
            myConditions.Add(condition);
        }

        public string getOp()
        {
            return "OR";
        }

        /// <summary>
        /// An OR group has no single variable or value, so this and getValue return null. Callers
        /// that treat it like a binary condition must handle that.
        /// </summary>
        public CalcVarBase getCalcVar()
        {
            return null;
        }

        public IComparable getValue()
        {
            return null;
        }

        /// <summary>
        /// Every child gets the same delegate, so a change to any variable watched by any child
        /// reaches this one callback.
        /// </summary>
        public void startListen(DelegateVarChanged varChanged)
        {
            for (int i = 0; i < myConditions.Count; i++)
            {
                myConditions[i].startListen(varChanged);
            }
        }

        public void stopListen()
        {
            for (int i = 0; i < myConditions.Count; i++)
            {
                myConditions[i].stopListen();
            }
        }

        /// <summary>
        /// Stops at the first child that passes. With no children the group never passes.
        /// </summary>
        public bool check()
        {
            for (int i = 0; i < myConditions.Count; i++)
            {
                if (myConditions[i].check())
                {
                    return true;
                }
            }
            return false;
        }

        public void serialize(JsonSerializer serializer)
        {
            // Writes op OR and a conditions array, the shape that unSerialize and the factory read
            // back.
            serializer.add("op", "OR");
            JsonSerializer.Array children = serializer.addArray("conditions");
            for (int i = 0; i < myConditions.Count; i++)
            {
                myConditions[i].serialize(children.addItem());
            }
        }

        public void unSerialize(JsonSerializer serializer)
        {
            // If the array is missing, the group is left as it is. Otherwise the children are
            // appended to any already present rather than replacing them.
            JsonSerializer.Array children = serializer.getArray("conditions");
            if (children != null)
            {
                for (int i = 0; i < children.size(); i++)
                {
                    JsonSerializer child = children.getItem(i);
                    // Each child's op selects its class. An unsupported op makes the factory
                    // throw, and the children read before it stay added.
                    ICalcCondition condition = CalcConditionFabric.create(myLogicManager, child.getString("op"));
                    condition.unSerialize(child);
                    this.addCondition(condition);

                }
            }
        }
    }
}
