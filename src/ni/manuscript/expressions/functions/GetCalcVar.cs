/*
 * Reads the name of a calc variable from the script variable myCalcVar and looks it up, first in
 * MainLogic and then in ModeLogic. The value is converted with TypeConvert.asFloat and stored in
 * the result variable, and the expression completes in one call.
 */
using ni.utils.str;
using ni.utils.calc;

using UnityEngine;

using AppGlobals;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class GetCalcVar : BinaryFunctionExpression {
        private string myCalcVar;

        public GetCalcVar() : base("getCalcVar") {}

        public override S.IManuscriptExpression create() {
            return new GetCalcVar();
        }

        public override S.IManuscriptExpression clone() {
            GetCalcVar v = (GetCalcVar) base.clone();
            v.myCalcVar = myCalcVar;

            return v;
        }

        public override void serialize(U.JsonSerializer serializer) {
            base.serialize(serializer);
            // calcvar is always written, even when empty.
            serializer.add("calcvar", myCalcVar);
        }

        public override void unSerialize(U.JsonSerializer serializer) {
            myCalcVar = serializer.getString("calcvar", string.Empty);
            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            // myCalcVar names a script variable, and that variable's value is the calc variable's
            // name.
            S.VarExpression v1 = script.getVar(myCalcVar);
            var v = ni.utils.str.Str.create(v1.getValue());
            CalcVarBase calc = Globals.MainLogic.getVariable(v);
            // When both logics define the name, the MainLogic variable is used.
            if(calc == null) calc = Globals.ModeLogic.getVariable(v);
            S.VarExpression result = script.getVar(myResultVarName);
            result.setValue(ni.utils.math.TypeConvert.asFloat(calc.getValue()));
            return true;
        }
    }
}
