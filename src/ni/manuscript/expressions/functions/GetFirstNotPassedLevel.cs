/*
 * Stores the level number returned by LogicHelper.getFirstNotPassedLevel in the result variable,
 * cast to float for setValue, and completes in one call.
 */
using UnityEngine;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class GetFirstNotPassedLevel : BinaryFunctionExpression {
        public GetFirstNotPassedLevel() : base("getFirstNotPassedLevel") {}

        public override S.IManuscriptExpression create() {
            return new GetFirstNotPassedLevel();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            S.VarExpression result = script.getVar(myResultVarName);
            result.setValue((float)ni.game.logic.LogicHelper.getFirstNotPassedLevel());
            return true;
        }
    }
}
