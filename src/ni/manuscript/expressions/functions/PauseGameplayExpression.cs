/*
 * Passes the boolean value of the script variable myVar1 to GameTime.SetPaused and completes in
 * one call.
 */
using UnityEngine;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class PauseGameplayExpression : BinaryFunctionExpression {
        public PauseGameplayExpression() : base("pauseGameplay") {}

        public override S.IManuscriptExpression create() {
            return new PauseGameplayExpression();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            S.VarExpression v1 = script.getVar(myVar1);
            EditorFactories.GameTime.SetPaused(v1.getValueAsBool());
            return true;
        }
    }
}
