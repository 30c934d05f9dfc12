/*
 * Destroys the entity held in the script variable named by myVar1 through
 * EntityUtils.destroyEntity. A value that is not an entity becomes null through the as cast and is
 * passed on unchanged. The expression always completes in one call.
 */
using UnityEngine;

using D = Events;
using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class DestroyExpressionMA : BinaryFunctionExpression {
        public DestroyExpressionMA() : base("destroyMA") {}

        public override S.IManuscriptExpression create() {
            return new DestroyExpressionMA();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            S.VarExpression v1 = script.getVar(myVar1);
            D.Entity e = v1.getValueAsObject() as D.Entity;

            ni.utils.EntityUtils.destroyEntity(e);
            return true;
        }
    }
}
