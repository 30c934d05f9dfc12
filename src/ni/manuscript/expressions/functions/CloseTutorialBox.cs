/*
 * Script command that removes the current tutorial balloon through TutorialManager and finishes in
 * the same call.
 */
using ni.game.tutorial;

namespace ni.manuscript.expressions.functions {
    public class CloseTutorialBox : BaseFunctionExpression {
        public CloseTutorialBox() : base("closeTutorialBox") { }

        public override IManuscriptExpression create() {
            return new CloseTutorialBox();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            TutorialManager.removeBalloon();
            return true;
        }
    }
}
