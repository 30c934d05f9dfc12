/*
 * Adds a number to a named game calculation variable and stores the sum both back into that
 * variable and into the script's result variable. The calc variable is found by indirection. A
 * script variable holds its name, looked up first in the main logic and then in the mode logic.
 * The amount comes from the first operand.
 */
using AppGlobals;
using ni.manuscript;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;

namespace ni.manuscript.expressions.functions {
    public class AddCalcVar : BinaryFunctionExpression {
        /// <summary>
        /// Name of a script variable whose value is the calc variable's name, not the calc variable
        /// itself.
        /// </summary>
        private string myCalcVar;

        public AddCalcVar() : base("addCalcVar") { }

        public override IManuscriptExpression create() {
            return new AddCalcVar();
        }

        public override IManuscriptExpression clone() {
            var res = (AddCalcVar)base.clone();
            res.myCalcVar = myCalcVar;
            return res;
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            
            serializer.add("calcvar", myCalcVar);
        }

        public override void unSerialize(JsonSerializer serializer) {
            myCalcVar = serializer.getString("calcvar", string.Empty);
            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            var calcVarName = script.getVar(myCalcVar);
            var name = Str.create(calcVarName.getValue());
            
            // Main logic wins when both hold a variable with this name; the mode logic is
            // consulted only if the main lookup returns null.
            var calcVar = Globals.MainLogic.getVariable(name);
            if (calcVar == null) {
                    calcVar = Globals.ModeLogic.getVariable(name);
            }

            var forAdd = script.getVar(myVar1);
            // Example: calc variable value "3" and operand value 2 give 5, which goes to both the
            // result variable and the calc variable.
            var newValue = TypeConvert.asFloat(calcVar.getValue()) + forAdd.getValueAsFloat();
            
            var varResult = script.getVar(myResultVarName);
            varResult.setValue(newValue);

            // ReSharper disable once PossibleNullReferenceException
            calcVar.setValue(newValue);

            return true;
        }
    }
}
