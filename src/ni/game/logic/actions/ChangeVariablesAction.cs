/*
 * Action that parses a semicolon-separated "variables" string of simple operations into Set
 * operations on logic variables from Globals.MainLogic, and commits them in order each time its
 * conditions pass. Parsing happens once in loadFromJson: each piece is classified by operator and
 * split into a variable name and an operand. It then becomes an add, subtract, multiply or
 * assignment expression. Operands starting with $ refer to another logic variable that a rule
 * tracks; other operands become constant variables.
 */
using System;
using System.Collections.Generic;
using App.Collections;
using AppGlobals;
using Events;
using ni.serialization;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;

namespace ni.game.logic.actions
{
    using features;

    public class ChangeVariablesAction : ActionBase
    {
        private static readonly Str strRule = Str.create("rule");
        private static readonly Str strResult = Str.create("result");

        /// <summary>
        /// Factory signature shared by the create*Operation methods and passed into process.
        /// </summary>
        private delegate ICalcVarExpression OPDelegate(CalcVarBase varyResult, VariableExpression left,
            VariableExpression right);

        private string myVariablesString;
        private UnorderedList<CalcVarOperation> myExpressions = new UnorderedList<CalcVarOperation>(8);
        /// <summary>
        /// Collects the operand variables built during parsing: the rule-fed copy for $ operands,
        /// or the constant otherwise.
        /// </summary>
        public List<CalcVarBase> myVariables = new List<CalcVarBase>();

        public ChangeVariablesAction()
        {
        }

        public override ActionBase createInstance()
        {
            return new ChangeVariablesAction();
        }

        /// <summary>
        /// Example: "score+5" splits on '+' into ["score", "5"], the operand becomes a constant
        /// named score holding 5, and the stored Set writes score + 5 back into score. Only the
        /// first two pieces are used.
        /// </summary>
        private void process(string expression, char op, OPDelegate opDelegate)
        {
            LogicManager logicManager = Globals.MainLogic;
            CalcVarBase varyRule;
            string[] values = expression.Split(op);
            CalcVarBase vary1;
            if (values[1].StartsWith("$"))
            {
                // For a "$name" operand, a float named after the left-hand variable is seeded with
                // name's current value, and a rule recomputes it from name.
                vary1 = Globals.MainLogic.getVariable(Str.create(values[1].Substring(1)));
                varyRule = new CalcVarFloat(Str.create(values[0]), TypeConvert.asFloat(vary1.getValue()), 0f, string.Empty);
                CalcRule rule = logicManager.addRule(strRule, new CalcVarBase[] { vary1 }, varyRule);
                rule.delegateCalcFunction = () => { return TypeConvert.asFloat(vary1.getValue()); };
            }
            else
            {
                vary1 = CalcVarBase.createFromStringValue(Str.create(values[0]), values[1]);
                varyRule = vary1;
            }

            CalcVarBase result = CalcVarBase.createFromStringValue(strResult, "0");
            ICalcVarExpression exprRule =
                opDelegate(result, new VariableExpression(logicManager.getVariable(Str.create(values[0]))),
                    new VariableExpression(vary1));
            myExpressions.Add(new CalcVarOperation.Set(logicManager.getVariable(Str.create(values[0])), exprRule));
            myVariables.Add(varyRule);
        }

        private ICalcVarExpression createAddOperation(CalcVarBase varyResult, VariableExpression left,
            VariableExpression right)
        {
            return new AddExpression(varyResult, left, right);
        }

        private ICalcVarExpression createMinusOperation(CalcVarBase varyResult, VariableExpression left,
            VariableExpression right)
        {
            return new MinusExpression(varyResult, left, right);
        }

        private ICalcVarExpression createMulOperation(CalcVarBase varyResult, VariableExpression left,
            VariableExpression right)
        {
            return new MulExpression(varyResult, left, right);
        }

        private ICalcVarExpression createAssignmentOperation(CalcVarBase varyResult, VariableExpression left,
            VariableExpression right)
        {
            // Assignment drops the left operand and writes only the right operand's value.
            return new AssignmentExpression(varyResult, right);
        }

        private void processOperation(string expression)
        {
            // Order matters: '+' is tried first, and '-' only when there is no '=', so text with
            // both '-' and '=' goes to the '=' branch. Text with none of the four operators adds
            // nothing.
            if (expression.Contains("+"))
            {
                process(expression, '+', createAddOperation);
            }
            else if (expression.Contains("-") && !expression.Contains("="))
            {
                process(expression, '-', createMinusOperation);
            }
            else if (expression.Contains("="))
            {
                process(expression, '=', createAssignmentOperation);
            }
            else if (expression.Contains("*"))
            {
                process(expression, '*', createMulOperation);
            }
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myVariablesString = json.getString("variables", string.Empty);
            // An empty string splits into one empty piece, which matches no operator.
            string[] operations = myVariablesString.Split(';');
            foreach (string expression in operations)
            {
                processOperation(expression);
            }
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
        {
            if (checkAllConditions(entity))
            {
                // Commits run in the order the expressions appeared in the string; completion
                // below is synchronous whether or not conditions pass.
                var size = myExpressions.Count();
                for (int i = 0; i < size; i++)
                {
                    myExpressions.Get(i).commit();
                }
            }

            complete();
        }
    }
}
