/*
 * Expression trees evaluated bottom-up. Each node owns a CalcVarBase result. Its calculate first
 * recalculates the operands through the base-class calculate, then writes its own result from the
 * operands' getResult values, so a parent reads its children only after they are refreshed.
 * VariableExpression is the leaf: it exposes an existing variable directly and has nothing to
 * compute. Reads through it therefore see the variable's value at the moment the tree is
 * calculated.
 */
using System;
using ni.utils.debug;
using ni.utils.math;

namespace ni.utils.calc
{
    /// <summary>
    /// Интерфейс выражения, используемого для выполнения операций
    /// </summary>
    public abstract class Expression : ICalcVarExpression
    {
        /// <summary>
        /// Returned by reference from getResult, so holders of it see every later recalculation.
        /// </summary>
        protected CalcVarBase myResult;

        public abstract void calculate();

        public Expression(CalcVarBase result)
        {
            myResult = result;
        }

        public CalcVarBase getResult()
        {
            return myResult;
        }
    }


    /// <summary>
    /// Унарная операция
    /// </summary>
    public abstract class UnaryExpression : Expression
    {
        protected ICalcVarExpression myOperand;

        public UnaryExpression(CalcVarBase result, ICalcVarExpression operand) : base(result)
        {
            myOperand = operand;
        }

        /// <summary>
        /// Subclasses call this before reading myOperand, so the operand's result is current.
        /// </summary>
        public override void calculate()
        {
            myOperand.calculate();
        }
    }


    /// <summary>
    /// выражение содержащее переменную
    /// </summary>
    public class VariableExpression : ICalcVarExpression
    {
        private CalcVarBase myVariable;

        public VariableExpression(CalcVarBase vary)
        {
            Guard.NullArgument(vary, "vary");
            myVariable = vary;
        }

        public CalcVarBase getResult()
        {
            return myVariable;
        }

        /// <summary>
        /// There is nothing to compute here; users of getResult read the variable's value live.
        /// </summary>
        public void calculate()
        {
        }
    }


    /// <summary>
    /// Присваивание
    /// </summary>
    public class AssignmentExpression : UnaryExpression
    {
        public AssignmentExpression(CalcVarBase result, ICalcVarExpression operand) : base(result, operand)
        {
        }

        public override void calculate()
        {
            base.calculate();
            // Copies the operand's value into this node's own result variable.
            myResult.setValue(myOperand.getResult().getValue());
        }
    }


    /// <summary>
    /// Бинарная операция
    /// </summary>
    public abstract class BinaryExpression : Expression
    {
        protected ICalcVarExpression myLeftOperand;
        protected ICalcVarExpression myRightOperand;

        public BinaryExpression(CalcVarBase result, ICalcVarExpression leftOperand, ICalcVarExpression rightOperand) : base(result)
        {
            myLeftOperand = leftOperand;
            myRightOperand = rightOperand;
        }

        public override void calculate()
        {
            myLeftOperand.calculate();
            myRightOperand.calculate();
        }
    }


    /// <summary>
    /// Сложение
    /// </summary>
    public class AddExpression : BinaryExpression
    {
        public AddExpression(CalcVarBase result, ICalcVarExpression leftOperand, ICalcVarExpression rightOperand) : base(result, leftOperand, rightOperand)
        {
        }

        public override void calculate()
        {
            base.calculate();
            // The result is reset to 0 and then built up with inc for each operand, so its
            // previous contents never leak in.
            myResult.setValue(0);
            myResult.inc(myLeftOperand.getResult().getValue());
            myResult.inc(myRightOperand.getResult().getValue());
        }
    }


    /// <summary>
    /// Умножение
    /// </summary>
    public class MulExpression : BinaryExpression
    {
        public MulExpression(CalcVarBase result, ICalcVarExpression leftOperand, ICalcVarExpression rightOperand) : base(result, leftOperand, rightOperand)
        {
        }

        public override void calculate()
        {
            base.calculate();
            // Starts from 0, applies inc with the left value and then mul with the right, so the
            // left operand seeds the result before the multiplication.
            myResult.setValue(0);
            myResult.inc(myLeftOperand.getResult().getValue());
            myResult.mul(myRightOperand.getResult().getValue());
        }
    }


    /// <summary>
    /// Вычитание
    /// </summary>
    public class MinusExpression : BinaryExpression
    {
        public MinusExpression(CalcVarBase result, ICalcVarExpression leftOperand, ICalcVarExpression rightOperand) : base(result, leftOperand, rightOperand)
        {
        }

        public override void calculate()
        {
            base.calculate();
            // The left value seeds the result from 0, then dec is applied with the right value.
            // Swapping the operands changes the result.
            myResult.setValue(0);
            myResult.inc(myLeftOperand.getResult().getValue());
            myResult.dec(myRightOperand.getResult().getValue());
        }
    }

    /// <summary>
    /// Значение переменной не должно быть ниже 0
    /// </summary>
    public class GuardNotNegativeExpression : UnaryExpression
    {
        public GuardNotNegativeExpression(CalcVarBase result, ICalcVarExpression operand) : base(result, operand)
        {
        }

        public override void calculate()
        {
            base.calculate();
            float operandValue = TypeConvert.asFloat(myOperand.getResult().getValue());
            // Values below zero become 0 and the rest pass through. For example, -3 gives 0, while
            // 0 and 4.5 are kept.
            if (operandValue.CompareTo(0) < 0)
            {
                myResult.setValue(0);
            }
            else
            {
                myResult.setValue(operandValue);
            }
        }
    }


    /// <summary>
    /// Значение переменной не должно быть выше
    /// </summary>
    public class GuardMaxValueExpression : BinaryExpression
    {
        public GuardMaxValueExpression(CalcVarBase result, ICalcVarExpression operand, ICalcVarExpression value) : base(result, operand, value)
        {
        }

        public override void calculate()
        {
            base.calculate();
            float operandValue = TypeConvert.asFloat(myLeftOperand.getResult().getValue());
            float valueValue = TypeConvert.asFloat(myRightOperand.getResult().getValue());

            // The left operand is the value and the right is the cap. With cap 10, 12 gives 10 and
            // 8 gives 8. A value equal to the cap takes the else branch and is kept unchanged.
            if (operandValue.CompareTo(valueValue) > 0)
            {
                myResult.setValue(valueValue);
            }
            else
            {
                myResult.setValue(operandValue);
            }
        }
    }
}
