/*
 * Gives every entity that has a RendererReference the tutorial darken colouring. It then sets
 * TutorialManager.isDarkenMode and fires DarkenEvent(true) so listeners learn of the change, and
 * completes in one call. RemoveDarkenAllObjects reverses these steps.
 */
using UnityEngine;

using AppGlobals;

using B = App.Caching;
using C = App.Data;
using D = Events;
using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class DarkenAllObjects : BaseFunctionExpression {
        public DarkenAllObjects() : base("darkenAllObjects") {}

        public override S.IManuscriptExpression create() {
            return new DarkenAllObjects();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            var views = Globals.Text.GetGroup(Globals.Text.AllOf(new System.Type[]{typeof(C.RendererReference)}).GetMatcher());
            for(int i = 0; i < views.Count(); i++) {
                // GetTail of each group entry is treated as the entity to darken.
                var entity = (D.Entity)views.Get(i).GetTail();

                ni.game.tutorial.TutorialManager.setDarkenHSBA(entity);
            }

            // The flag and the event come after every entity has been darkened, so a listener sees
            // the finished state.
            ni.game.tutorial.TutorialManager.isDarkenMode = true;
            Globals.Events.fireEvent<DarkenEvent>(new DarkenEvent(true));

            return true;
        }
    }
}
