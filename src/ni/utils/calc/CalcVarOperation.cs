/*
 * Actions applied to a variable when a tag is committed. Each operation pairs a target variable
 * with an expression. At commit time it recalculates the expression and applies the result: Set
 * assigns it and Increment passes it to inc. Rollback does nothing unless a subclass overrides it,
 * as Increment does.
 */
using ni.utils.math;
using ni.utils.str;
using ni.utils.debug;

namespace ni.utils.calc
{
    /// <summary>
    /// Действие, которое производится над переменной
    /// </summary>
    public abstract class CalcVarOperation
    {
        protected CalcVarBase myVariable;
        protected ICalcVarExpression myValue;
        
        public abstract string getOp();
        public abstract void commit();

        public CalcVarOperation(CalcVarBase variable, ICalcVarExpression value)
        {
            this.myVariable = variable;
            this.myValue = value;

        }

        public Str getVarName()
        {
            return this.myVariable.getName();
        }

        /// <summary>
        /// Recalculates the expression on every call, so the float returned reflects the operand
        /// values at that moment.
        /// </summary>
        public float getVarValue()
        {
            myValue.calculate();
            return TypeConvert.asFloat(myValue.getResult().getValue());
        }

        public virtual void rollback()
        {
        }


        /// <summary>
        /// Добавление
        /// </summary>
        public class Increment : CalcVarOperation
        {
            public Increment(CalcVarBase variable, ICalcVarExpression value) : base(variable, value)
            {
            }

            public override void commit()
            {
                myValue.calculate();
                myVariable.inc(myValue.getResult().getValue());
            }

            /// <summary>
            /// This recalculates instead of remembering the committed amount. It exactly undoes
            /// commit only if the expression's operands have not changed in between.
            /// </summary>
            public override void rollback()
            {
                myValue.calculate();
                myVariable.dec(myValue.getResult().getValue());
            }

            public override string getOp()
            {
                return "inc";
            }
        }
        

        /// <summary>
        /// Установка значения
        /// </summary>
        public class Set : CalcVarOperation
        {
            public Set(CalcVarBase variable, ICalcVarExpression value) : base(variable, value)
            {
            }

            /// <summary>
            /// Set keeps the base no-op rollback, so rolling back a tag leaves set values in place.
            /// </summary>
            public override void commit()
            {
                myValue.calculate();
                myVariable.setValue(myValue.getResult().getValue());
            }

            public override string getOp()
            {
                return "set";
            }
        }
    }
}
