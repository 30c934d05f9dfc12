/*
 * Tutorial-box expression that passes "faceTutorialBox" to its base and creates a FaceTutorialBox
 * as its message box; create returns a fresh instance.
 */
using hermes.ui;
using ni.manuscript.expressions;
using ni.manuscript.expressions.functions;

namespace hermes.manuscript
{
    public class OpenFaceTutorialBox : OpenTutorialBox
    {
        public OpenFaceTutorialBox() : base("faceTutorialBox")
        {

        }

        public override IManuscriptExpression create()
        {
            return new OpenFaceTutorialBox();
        }

        protected override void createMessageBox()
        {
            myMessageBox = ni.game.based.BaseObject.createObject<FaceTutorialBox>(null, true);
        }
    }
}
