/*
 * Script command that closes the tutorial fog screen through TutorialManager and finishes in the
 * same call.
 */
using ni.game.tutorial;
using ni.utils.str;

namespace ni.manuscript.expressions.functions {
    public class CloseFogScreen : BaseFunctionExpression {
        public CloseFogScreen() : base("closeFogScreen") { }

        public override IManuscriptExpression create() {
            return new CloseFogScreen();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            TutorialManager.closeFogScreen();
            return true;
        }
    }
}
