/*
 * Opens the tutorial fog screen through TutorialManager.openFogScreen and completes in the same
 * call.
 */
using UnityEngine;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
	public class OpenTransparentFogScreen : BaseFunctionExpression {
        public OpenTransparentFogScreen() : base("openTransparentFog") {}

        public override S.IManuscriptExpression create() {
            return new OpenTransparentFogScreen();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            ni.game.tutorial.TutorialManager.openFogScreen();
            return true;
        }
    }
}
