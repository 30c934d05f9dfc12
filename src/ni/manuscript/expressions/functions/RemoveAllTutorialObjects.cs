/*
 * Calls TutorialManager.removeAllObjects(false) and completes in one call.
 */
using UnityEngine;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
	public class RemoveAllTutorialObjects : BinaryFunctionExpression {
        public RemoveAllTutorialObjects() : base("removeAllTutorialObjects") {}

        public override S.IManuscriptExpression create() {
            return new RemoveAllTutorialObjects();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            ni.game.tutorial.TutorialManager.removeAllObjects(false);
            return true;
        }
    }
}
