/*
 * Destroys the BaseObject held in the script variable named by myVar1. A value that is not a
 * BaseObject gives null through the as cast and is ignored. The expression always completes in one
 * call.
 */
using UnityEngine;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class DestroyExpression : BinaryFunctionExpression {
        public DestroyExpression() : base("destroy") {}

        public override S.IManuscriptExpression create() {
            return new DestroyExpression();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            S.VarExpression v1 = script.getVar(myVar1);
            ni.game.based.BaseObject obj = v1.getValueAsObject() as ni.game.based.BaseObject;
            if(obj != null) obj.destroy();
            return true;
        }
    }
}
