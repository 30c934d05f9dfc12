/*
 * Manuscript expression "+" that reads two variables as floats and writes their sum to the result
 * variable; for example, 2 and 3.5 give 5.5. It always returns true, so it completes in a single
 * execute call.
 */
using UnityEngine;

namespace ni.manuscript.expressions {
    public class AdditionExpression : BinaryFunctionExpression {
        public AdditionExpression() : base("+") {
        }

        #region IManuscriptExpression implementation
        public override IManuscriptExpression create() {
            return new AdditionExpression();
        }
        public override bool execute(Manuscript script, float deltaTime) {
            VarExpression firstVar = script.getVar(myVar1);
            VarExpression secondVar = script.getVar(myVar2);
            VarExpression varResult = script.getVar(myResultVarName);

            varResult.setValue(firstVar.getValueAsFloat() + secondVar.getValueAsFloat());

            return true;
        }
        #endregion
    }
}
